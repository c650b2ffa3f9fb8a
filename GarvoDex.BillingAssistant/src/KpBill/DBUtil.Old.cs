/*
 * Hands bill, customer, product and category work to one data-sync object fetched in the
 * constructor, and every public method except GetBillIsZDY forwards its arguments and out counters
 * unchanged to that object. The constructor must run first, because it obtains the sync through
 * DataSyncFactory and loads the sync's BillType list from the account book's ExtendField1.
 * GetBillIsZDY stands apart: it classifies the connected version string without touching the sync
 * object.
 */
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.KP.Entities;
using System;
using System.Data;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public class DBUtil
    {
        /// <summary>
        /// Set only in the constructor and shared by every forwarding method, so all calls on one
        /// DBUtil go through the same sync object and the same BillType list.
        /// </summary>
        private BaseDataSync baseSync;
        public DBUtil() {

            baseSync = DataSyncFactory<DataSyncZDY>.Instance;
            baseSync = DataSyncFactory<DataSyncZDY>.Instance;
            // The comma-separated codes become the bill-type array, so "A,B" gives {"A","B"}.
            // ExtendField1 must not be null, or Split throws and the constructor fails.
            baseSync.BillType = Portal.gc.AccounBook.ExtendField1.Split(',');

        }
        /// <summary>
        /// Returns true for the 汽配 versions, for 自定义 and for any string not listed. Every named 辉煌,
        /// 分销, 工贸, 财贸 and 千方百剂 version returns false. The constructor does not consult this result.
        /// </summary>
        public bool GetBillIsZDY()
        {
            bool flag = false;
            string versionnum = ConnectionInfo.getVersionString();
            // Matching is exact and case-sensitive. "辉煌II12.8+" returns false, while an unlisted
            // "辉煌II12.9" falls through to default and returns true.
            switch (versionnum)
            {

                case "辉煌II12.0":
                case "辉煌II12.51":
                case "辉煌II12.6":
                case "辉煌II12.7":
                case "辉煌II12.0+":
                case "辉煌II12.51+":
                case "辉煌II12.6+":
                case "辉煌II12.7+":
                case "辉煌II12.8":
                case "辉煌II12.8+":
                case "辉煌Online12.0":
                case "辉煌Online12.6":
                case "辉煌Online12.7":
                case "辉煌Online12.8":
                case "辉煌普及12.0":
                case "辉煌普及12.51":
                case "辉煌普及12.6":
                case "辉煌普及12.7":
                case "辉煌普及12.8":
                    flag = false;
                    break;
                case "分销V3-9.72":
                case "分销A8-9.72":
                    flag = false;
                    break;
                case "分销V3-9.8":
                case "分销A8-9.8":
                case "分销V3-9.81":
                case "分销A8-9.81":
                case "分销V3-9.82":
                case "分销A8-9.82":
                case "分销V1-1.11":
                case "分销V1-1.2":
                    flag = false;
                    break;
                case "分销A8-9.83":
                case "分销A8-9.84":
                case "分销V3-9.83":
                case "分销V3-9.84":
                case "分销V1-1.3":
                case "分销V1-1.4":
                    flag = false;
                    break;
                case "工贸T3-16.5":
                case "工贸T3-17.0":
                case "工贸T3-17.5":
                case "工贸T8-16.5":
                case "工贸T8-17.0":
                case "工贸T8-17.5":
                case "工贸T9-16.5":
                case "工贸T9-17.0":
                case "工贸T9-17.5":
                case "财贸普及16.5":
                case "财贸普及17.0":
                case "财贸普及17.5":
                case "财贸II16.5":
                case "财贸II17.0":
                case "财贸II17.5":

                case "财贸II16.5+":
                case "财贸II17.0+":
                case "财贸II17.5+":
                case "财贸Net16.5":
                case "财贸Net17.0":
                case "财贸Net17.5":
                    flag = false;
                    break;
                case "千方百剂医药管理8.23":
                case "千方百剂医药管理8.25":
                case "千方百剂医药管理9.0":
                case "千方百剂医疗器械8.23":
                case "千方百剂医疗器械8.25":
                    flag = false;
                    break;
                case "千方百剂医疗器械9.0":
                    flag = false;
                    break;
                case "汽配普及V4.1":
                case "汽配1S-V4.1":
                case "汽配2S-V4.1":
                case "汽配3S-V4.1":
                    flag = true;
                    break;
                 case "自定义":
                    flag = true;
                    break;

                // Any unrecognised or empty version string is treated the same as 自定义.
                default:
                    flag = true;
                    break;
            }

            return flag;
        }
        public DataTable GetBillData(BillImportPara billImportPara)
        {
            // The table comes straight from the sync object, with no filtering or reshaping here.
            return baseSync.GetBillData(billImportPara);
        }

        /// <param name="billImportPara">包含启用年度信息的zpp</param>
        public void SynchroBill(BillImportPara billImportPara, System.ComponentModel.BackgroundWorker worker, out int totalbillNum, out int insertbillNum, out int modifybillNum, out int totalSumNum, out int insertSumNum)
        {
            // The sync fills all five counters, and the worker is passed on unchanged.
            baseSync.SynchroBill(billImportPara, worker, out totalbillNum, out insertbillNum, out modifybillNum, out totalSumNum, out insertSumNum);

        }
        /// <summary>
        /// 获取往来单位信息
        /// </summary>
        public DataTable GetGjpCustomer()
        {
            return baseSync.GetGjpCustomer();
        }
        public DataTable GetSType()
        {
            return baseSync.GetSType();
        }

        public void SynchroCustomer(System.ComponentModel.BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            // The sync sets the three counters, and the worker goes through untouched.
            baseSync.SynchroCustomer(worker, out totalNum, out insertNum, out modifyNum);
        }

        public void SynchroCustomerWithDifference(System.ComponentModel.BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            // Same signature and counters as SynchroCustomer; which records count as different is
            // decided entirely by the sync.
            baseSync.SynchroCustomerWithDifference(worker, out totalNum, out insertNum, out modifyNum);

        }

        /// <summary>
        /// 商品自动添加
        /// </summary>
        public void SynchroProduct(System.ComponentModel.BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            // The sync supplies the three counters, and no work is done here before or after the
            // call.
            baseSync.SynchroProduct(worker, out totalNum, out insertNum, out modifyNum);
        }

        /// <summary>
        /// 同步差异商品
        /// </summary>
        public void SynchroProductWithDifference(System.ComponentModel.BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            // Mirrors SynchroProduct; which products count as different is decided by the sync.
            baseSync.SynchroProductWithDifference(worker, out totalNum, out insertNum, out modifyNum);
        }

    
        public void ReWriteGjp(string SaleNo, string InvoiceNo, string InvoiceCode, string InvoiceDate, string billType)
        {
            // The invoice number, code and date are passed as strings for the sale SaleNo,
            // together with billType. No parsing or validation happens here, so a bad date string
            // reaches the sync as given.
            baseSync.ReWriteGjp(SaleNo, InvoiceNo, InvoiceCode, InvoiceDate, billType);
        }
        public DataTable GetProductCategory()
        {
            return baseSync.GetProductCategory();
        }

        public void SynExcelBill(DataTable dt, string selectPath, System.ComponentModel.BackgroundWorker worker, out int billNum, out int insertbillNum, out int failbillNum, out int totalNum, out int insertNum, out int modifyNum, out DataTable newdt)
        {
            // The sync produces newdt alongside the six counters, and selectPath and the input
            // table go through unchanged.
            baseSync.SynExcelBill(dt, selectPath, worker, out billNum, out insertbillNum, out failbillNum, out totalNum, out insertNum, out modifyNum,out newdt);
        }
    }
}

/*
 * Picks one data synchronization implementation based on the connection's version string, then
 * forwards every billing, customer, product and Excel operation to it. The constructor makes that
 * choice once. For some version families it also tags the chosen object with a sub-version. It
 * then copies the account book's comma-separated bill types onto it, so the object is ready only
 * after construction finishes. GetBillIsZDY repeats the same version switch on its own and reports
 * whether the version falls into the branches that choose DataSyncZDY. Every other public method
 * is a one-line pass-through, so results, out counts and exceptions come from the selected
 * implementation.
 */
using GarvoDex.BillingAssistant.UI.Settings;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Net.Http;
using System.Windows.Forms;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// The version string is read once, at construction, so the forwarding methods keep using the
    /// implementation chosen then, while GetBillIsZDY reads the string again on each call.
    /// </summary>
    public class DBUtil
    {
        /// <summary>
        /// Assigned in every branch of the constructor's switch, default included; every forwarding
        /// method below calls through it.
        /// </summary>
        BaseDataSync baseSync;

        public DBUtil()
        {
            // Matching is exact and case-sensitive, so a label with a trailing space or an
            // unlisted version suffix falls through to default and gets DataSyncZDY.
            string versionString = ConnectionInfo.getVersionString();
            switch (versionString)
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
                    // All of these labels, with or without the plus suffix, share one
                    // implementation, and strVer is not set here, so it keeps whatever value the
                    // instance already holds.
                    baseSync = DataSyncFactory<DataSyncHH>.Instance;
                    break;
                case "分销V3-9.72":
                case "分销A8-9.72":
                    baseSync = DataSyncFactory<DataSyncFX>.Instance;
                    // The DataSyncFX labels are split into three groups that differ only in the
                    // strVer they assign: 9.72 here, 9.8 for the next group including V1-1.11 and
                    // V1-1.2, and 9.83 for the 9.83/9.84 and V1-1.3/V1-1.4 labels.
                    baseSync.strVer = "9.72";
                    break;
                case "分销V3-9.8":
                case "分销A8-9.8":
                case "分销V3-9.81":
                case "分销A8-9.81":
                case "分销V3-9.82":
                case "分销A8-9.82":
                case "分销V1-1.11":
                case "分销V1-1.2":
                    baseSync = DataSyncFactory<DataSyncFX>.Instance;
                    baseSync.strVer = "9.8";
                    break;
                case "分销A8-9.83":
                case "分销A8-9.84":
                case "分销V3-9.83": 
                case "分销V3-9.84":
                case "分销V1-1.3":
                case "分销V1-1.4":
                    baseSync = DataSyncFactory<DataSyncFX>.Instance;
                    baseSync.strVer = "9.83";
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
                    // This group leaves strVer untouched, like the DataSyncHH group.
                    baseSync = DataSyncFactory<DataSyncCM>.Instance;
                    break;
                case "千方百剂医药管理8.23":
                case "千方百剂医药管理8.25":
                case "千方百剂医药管理9.0":
                case "千方百剂医疗器械8.23":
                case "千方百剂医疗器械8.25":
                    baseSync = DataSyncFactory<DataSyncQF>.Instance;
                    // The DataSyncQF labels are split by strVer: YY9.0 for these five labels,
                    // including the 8.23 and 8.25 ones, and QX9.0 for the single label below.
                    baseSync.strVer = "YY9.0";
                    break;
                case "千方百剂医疗器械9.0":
                    baseSync = DataSyncFactory<DataSyncQF>.Instance;
                    baseSync.strVer = "QX9.0";
                    
                    break;
                case "汽配普及V4.1":
                case "汽配1S-V4.1":
                case "汽配2S-V4.1":
                case "汽配3S-V4.1":
                    // This gives the same result as the default branch; the labels are listed
                    // explicitly and match the group for which GetBillIsZDY returns true.
                    baseSync = DataSyncFactory<DataSyncZDY>.Instance;
                    break;
                case "自定义":
                default:
                    baseSync = DataSyncFactory<DataSyncZDY>.Instance;
                    break;
            }
            // Runs after the switch, so the bill types land on whichever implementation was
            // chosen; for example, "A,B" becomes two entries, and "A,,B" becomes three with an
            // empty middle entry.
            baseSync.BillType = Portal.gc.AccounBook.ExtendField1.Split(new char[] { ',' });
        }
        /// <summary>
        /// Returns true when the current version string maps to the DataSyncZDY branches of the
        /// constructor, and false for every other family.
        /// </summary>
        public bool GetBillIsZDY()
        {
            bool IsCustomized = false;
            // Reads the version string again instead of inspecting baseSync, so if the label
            // changes after construction, this answer can disagree with the implementation this
            // instance actually uses.
            string versionString = ConnectionInfo.getVersionString();
            switch (versionString)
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
                    IsCustomized = false;
                    break;
                case "分销V3-9.72":
                case "分销A8-9.72":
                    IsCustomized = false;
                    break;
                case "分销V3-9.8":
                case "分销A8-9.8":
                case "分销V3-9.81":
                case "分销A8-9.81":
                case "分销V3-9.82":
                case "分销A8-9.82":
                case "分销V1-1.11":
                case "分销V1-1.2":
                    IsCustomized = false;
                    break;
                case "分销A8-9.83":
                case "分销A8-9.84":
                case "分销V3-9.83":
                case "分销V3-9.84":
                case "分销V1-1.3":
                case "分销V1-1.4":
                    IsCustomized = false;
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
                    IsCustomized = false;
                    break;
                case "千方百剂医药管理8.23":
                case "千方百剂医药管理8.25":
                case "千方百剂医药管理9.0":
                case "千方百剂医疗器械8.23":
                case "千方百剂医疗器械8.25":
                    IsCustomized = false;
                    break;
                case "千方百剂医疗器械9.0":
                    IsCustomized = false;
                    break;
                case "汽配普及V4.1":
                case "汽配1S-V4.1":
                case "汽配2S-V4.1":
                case "汽配3S-V4.1":
                    // True only here and in default, which are exactly the labels for which the
                    // constructor picks DataSyncZDY; adding a label to one switch without adding
                    // it to the other breaks that match.
                    IsCustomized = true;
                    break;
                case "自定义":
                default:
                    IsCustomized = true;
                    break;
            }
            return IsCustomized;
        }
        /// <summary>
        /// Returns whatever table the selected implementation builds from billImportPara; no
        /// filtering or copying is done here.
        /// </summary>
        public DataTable GetBillData(BillImportPara billImportPara)
        {
            return baseSync.GetBillData(billImportPara);
        }

        /// <summary>
        /// The worker and parameters are handed on unchanged, and all five out counts are assigned
        /// by the selected implementation's SynchroBill.
        /// </summary>
        public void SynchroBill(BillImportPara billImportPara, System.ComponentModel.BackgroundWorker worker, out int totalbillNum, out int insertbillNum, out int modifybillNum, out int totalSumNum, out int insertSumNum)
        {
            baseSync.SynchroBill(billImportPara, worker, out totalbillNum, out insertbillNum, out modifybillNum, out totalSumNum, out insertSumNum);
        }

        /// <summary>
        /// Returns the selected implementation's table unchanged.
        /// </summary>
        public DataTable GetGjpCustomer()
        {
            return baseSync.GetGjpCustomer();
        }
        public DataTable GetSType()
        {
            return baseSync.GetSType();
        }
        /// <summary>
        /// The three out counts come straight from the implementation's SynchroCustomer.
        /// </summary>
        public void SynchroCustomer(System.ComponentModel.BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            baseSync.SynchroCustomer(worker, out totalNum, out insertNum, out modifyNum);
        }

        /// <summary>
        /// Same signature as SynchroCustomer, but calls the implementation's
        /// SynchroCustomerWithDifference, so any difference in behavior lies there.
        /// </summary>
        public void SynchroCustomerWithDifference(System.ComponentModel.BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            baseSync.SynchroCustomerWithDifference(worker, out totalNum, out insertNum, out modifyNum);
        }

        /// <summary>
        /// Forwards to the implementation's SynchroProduct; the counts are set there.
        /// </summary>
        public void SynchroProduct(System.ComponentModel.BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            baseSync.SynchroProduct(worker, out totalNum, out insertNum, out modifyNum);
        }
        
        /// <summary>
        /// Calls the implementation's SynchroProductWithDifference, the product counterpart of
        /// SynchroCustomerWithDifference.
        /// </summary>
        public void SynchroProductWithDifference(System.ComponentModel.BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            baseSync.SynchroProductWithDifference(worker, out totalNum, out insertNum, out modifyNum);
        }

        /// <summary>
        /// The sale number, invoice number, invoice code, invoice date and bill type are passed on
        /// in the same order and are not parsed or checked here.
        /// </summary>
        public void ReWriteGjp(string SaleNo,string InvoiceNo,string InvoiceCode,string InvoiceDate,string billType)
        {
            baseSync.ReWriteGjp(SaleNo, InvoiceNo, InvoiceCode, InvoiceDate, billType);
        }

        /// <summary>
        /// Returns the selected implementation's product category table as is.
        /// </summary>
        public System.Data.DataTable GetProductCategory()
        {
            return baseSync.GetProductCategory();
        }

        /// <summary>
        /// The table and the selected path go to the implementation together; besides the six
        /// counts, newdt is also assigned there, so callers receive both the counts and that table
        /// from this one call.
        /// </summary>
        public void SynExcelBill(System.Data.DataTable dt, string selectPath, System.ComponentModel.BackgroundWorker worker, out int billNum, out int insertbillNum, out int failbillNum, out int totalNum, out int insertNum, out int modifyNum,out DataTable newdt)
        {
            baseSync.SynExcelBill(dt, selectPath, worker, out billNum, out insertbillNum, out failbillNum, out totalNum, out insertNum, out modifyNum,out newdt);
        }
    }
}

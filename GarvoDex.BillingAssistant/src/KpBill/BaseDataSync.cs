using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using GarvoDex.BillingAssistant.UI.Settings;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// Base of the ERP readers (DataSyncCM/FX/HH/QF/QP/ZDY): runs the account book's SQL templates on
    /// the ERP database (the `sqlserver` connection) and holds the bill types and ERP version.
    /// </summary>
    public abstract class BaseDataSync
    {
        /// <summary>The account book's bill types (AccounBook.ExtendField1 split at ',').</summary>
        public string[] BillType = new string[0];
        /// <summary>The ERP version within one backend ("9.72", "9.8", "9.83", "YY9.0", "QX9.0").</summary>
        public string strVer = string.Empty;

        protected DataSet ExecQuery(string sql)
        {
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(ConnectionInfo.getConnString()))
            using (SqlDataAdapter da = new SqlDataAdapter(sql, conn))
            {
                da.SelectCommand.CommandTimeout = 0;
                da.Fill(ds);
            }
            if (ds.Tables.Count == 0) ds.Tables.Add();
            return ds;
        }

        protected void ExecOperation(string sql)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionInfo.getConnString()))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();
            }
        }

        public abstract DataTable GetBillData(BillImportPara billImportPara);
        public abstract void SynchroBill(BillImportPara billImportPara, BackgroundWorker worker, out int totalbillNum, out int insertbillNum, out int modifybillNum, out int totalSumNum, out int insertSumNum);
        public abstract void SynchroBillRelation(DataRow[] drs, string vchCode, string billId, out int totalNum, out int insertNum, out decimal totalQty, out decimal totalAmount);
        public abstract void SynExcelBill(DataTable dt, string SynExcelBill, BackgroundWorker worker, out int billNum, out int insertbillNum, out int failbillNum, out int totalNum, out int insertNum, out int failNum, out DataTable newdt);
        public abstract DataTable GetGjpCustomer();
        public abstract void SynchroCustomer(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum);
        public abstract void SynchroProduct(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum);
        public abstract DataTable GetProductCategory();
        public abstract void ReWriteGjp(string SaleNo, string InvoiceNo, string InvoiceCode, string InvoiceDate, string billType);

        /// <summary>Branches (分支机构) of the ERP; only the custom templates (SQLH1_1) have them.</summary>
        public virtual DataTable GetSType()
        {
            return null;
        }

        /// <summary>Incremental sync needs the custom templates' watermark; other ERPs sync all customers.</summary>
        public virtual void SynchroCustomerWithDifference(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            SynchroCustomer(worker, out totalNum, out insertNum, out modifyNum);
        }

        public virtual void SynchroProductWithDifference(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            SynchroProduct(worker, out totalNum, out insertNum, out modifyNum);
        }
    }

    /// <summary>The conditions of a bill import (FrmImportData) passed to the DataSync classes.</summary>
    public class BillImportPara
    {
        /// <summary>The chosen bill types, comma-separated (names from AccounBook.ExtendField1).</summary>
        public string BillType { get; set; }
        public string DateFrom { get; set; }
        public string DateTo { get; set; }
        /// <summary>Customer name filter.</summary>
        public string Customer { get; set; }
        /// <summary>Bill number filter.</summary>
        public string BillFrom { get; set; }
        /// <summary>Branch (GetSType TypeId).</summary>
        public string StypeID { get; set; }
        /// <summary>摘要 filter.</summary>
        public string Comment { get; set; }
        /// <summary>备注 filter.</summary>
        public string Explain { get; set; }
        /// <summary>"未开票", "已开票" or anything else for all.</summary>
        public string KpStatus { get; set; }
        /// <summary>The IDs of the chosen bills (GetBillData column ID); null for all.</summary>
        public List<string> BillIDList { get; set; }
        /// <summary>The numbers of the chosen bills (GetBillData column 单据编号).</summary>
        public List<string> BillSaleNoList { get; set; }
    }

    /// <summary>One shared instance per DataSync class.</summary>
    public static class DataSyncFactory<T> where T : BaseDataSync, new()
    {
        static T instance;
        public static T Instance
        {
            get { return instance ?? (instance = new T()); }
        }
    }
}

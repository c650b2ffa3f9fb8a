/*
 * Pulls bills, customers, products and product categories from an accounting database through SQL
 * templates held on Portal.gc.AccounBook, and mirrors them into local bill, bill-line, customer
 * and product records through the BLLFactory business objects. It also imports bills from an Excel
 * table and writes invoice data back to the source. For a database import, BuilderSql picks and
 * fills a header query from the selected bill types, GetBillData lists the candidate bills, and
 * SynchroBill stores the chosen ones. SynchroBill calls SynchroCustomerWithBill for each source
 * row and SynchroBillRelation for the lines, which calls SynchroProductWithBill for each line. The
 * Excel path, SynExcelBill, goes through SynExcelCustomerWithBill and SynExcelProductWithBill and
 * writes a per-row result text into the sheet itself. GenerateId supplies the ID of every new
 * local record, and BuilderSql fills the BillType array that the other import methods read
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.UI;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.BillingAssistant.UI.Other;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// ExecQuery, ExecOperation, strVer and BillType are not declared in this class, so they come
    /// from BaseDataSync. Every column name read from a result set below, such as Billcode, btype,
    /// btypeid, totalMoney, usercode or FullName, must be produced by the configured SQL templates,
    /// or the indexers throw.
    /// </summary>
    public class DataSyncFX : BaseDataSync
    {
        string billtype = string.Empty;

        #region DataSyncFX
        /// <summary>
        /// DataSyncFX 构造
        /// </summary>
        public DataSyncFX()
        {

        }
        #endregion

        #region 构建SQL查询语句 - BuilderSql
        /// <summary>
        /// Builds the bill-header query for the types selected in billImportPara.BillType. The
        /// checks run in a fixed priority order: BillType[1] first, then [4], then [5], and
        /// otherwise a combined voucher-code query. Only the first match counts, so a selection
        /// that holds [1] and [4] uses only SQLA2_1. The date range, bill number and customer are
        /// escaped by SqlLiteral before they go into the template.
        /// </summary>
        private string BuilderSql(BillImportPara billImportPara)
        {
            #region 原自动
            // BillType is refilled from the account book's ExtendField1 on every call, and
            // GetBillData and SynchroBill read it after calling this method. The list must have at
            // least six comma-separated entries, because indexes 0 to 5 are read below.
            BillType = Portal.gc.AccounBook.ExtendField1.Split(',');
            string vchCode = "-1";
            string[] newbilltype = null;
            List<string> sourceBillItems = null;
            // sourceBillItems stays null when BillType is empty, and every branch below calls
            // IndexOf on it, so callers must pass at least one selected type.
            if (!string.IsNullOrEmpty(billImportPara.BillType))
            {
                newbilltype = billImportPara.BillType.Split(',');
                sourceBillItems = new List<string>(newbilltype);
            }
            string SQLA = string.Empty;
            // The three template branches take the same four values as {0}..{3}: date from, date
            // to, bill number and customer.
            if (sourceBillItems.IndexOf(BillType[1]) > -1)
            {
                string[] strTypes = billImportPara.BillType.Split(',');
                SQLA = string.Format(Portal.gc.AccounBook.SQLA2_1, SqlLiteral(billImportPara.DateFrom), SqlLiteral(billImportPara.DateTo), 
                    SqlLiteral(billImportPara.BillFrom), SqlLiteral(billImportPara.Customer));
            }
            else if (sourceBillItems.IndexOf(BillType[4]) > -1)//配送
            {
                SQLA = string.Format(Portal.gc.AccounBook.SQLA5_1, SqlLiteral(billImportPara.DateFrom), SqlLiteral(billImportPara.DateTo), 
                    SqlLiteral(billImportPara.BillFrom), SqlLiteral(billImportPara.Customer));
            }
            else if (sourceBillItems.IndexOf(BillType[5]) > -1)//联销
            {
                SQLA = string.Format(Portal.gc.AccounBook.SQLA6_1, SqlLiteral(billImportPara.DateFrom), SqlLiteral(billImportPara.DateTo), 
                    SqlLiteral(billImportPara.BillFrom), SqlLiteral(billImportPara.Customer));
            }
            else
            {
                // vchCode starts as "-1", and each selected type adds its code to the string.
                // Selecting [0] and [3] gives "11", then "1145". Selecting only [2] gives "-1305",
                // which the Replace below turns into "305". Selecting none leaves "-1".
                if (sourceBillItems.IndexOf(BillType[0]) > -1) vchCode = "11";
                if (sourceBillItems.IndexOf(BillType[2]) > -1) vchCode += "305";
                if (sourceBillItems.IndexOf(BillType[3]) > -1) vchCode += "45";
                // Removing "-1" drops the starting marker once any code has been added. The empty
                // check then restores "-1" when nothing was selected, so the template always gets
                // a non-empty {0}.
                vchCode = vchCode.Replace("-1", "");
                if (string.IsNullOrEmpty(vchCode)) vchCode = "-1";

                // SQLA1_1 takes the voucher-code string as {0} and shifts the four filter values
                // to {1}..{4}.
                SQLA = string.Format(Portal.gc.AccounBook.SQLA1_1, vchCode, SqlLiteral(billImportPara.DateFrom), 
                    SqlLiteral(billImportPara.DateTo), SqlLiteral(billImportPara.BillFrom), SqlLiteral(billImportPara.Customer));
            } 
            #endregion

            return SQLA;
        }

        /// <summary>
        /// Doubles each single quote in a string value, so "a'b" becomes "a''b" and stays one
        /// literal inside a quoted template placeholder. Values that are not strings, such as dates
        /// or null, come back unchanged, and string.Format renders them with their default
        /// formatting.
        /// </summary>
        private static object SqlLiteral(object value)
        {
            string text = value as string;
            return text == null ? value : text.Replace("'", "''");
        }
        #endregion

        #region 获得单据列表 - GetBillData
        /// <summary>
        /// Lists the source bills matching the filter that have not been imported yet, as a
        /// seven-column display table. The query comes from BuilderSql, which must run first here
        /// because it also refills BillType. Each row's customer is resolved to a local customer,
        /// and the matching amount column is chosen for the display.
        /// </summary>
        public override DataTable GetBillData(BillImportPara billImportPara)
        {
            string sql = BuilderSql(billImportPara);

            DataSet dataSet = ExecQuery(sql);
            DataTable sourceDt = dataSet.Tables[0];

            // Display columns in order: bill number, invoice name, unit full name, amount, time,
            // summary and remark. The Rows.Add calls below fill them by position, not by name.
            string sa = "单据编号"; string sb = "开票名称"; string sc = "单位全名"; string sd = "金额"; string se = "时间"; string sf = "摘要"; string sg = "备注";
            DataTable targetDt = DataTableHelper.CreateTable(string.Format("{0},{1},{2},{3},{4},{5},{6}", sa, sb, sc, sd, se, sf, sg));

            string[] newbilltype = billImportPara.BillType.Split(',');
            List<string> sourceBillItems = new List<string>(newbilltype);

            // This condition picks the result layout that uses btypeid and TaxTotalMoney: type [4]
            // or [5] selected without type [1], which matches the SQLA5_1 or SQLA6_1 branch of
            // BuilderSql. When strVer is exactly "9.72" or "9.8", that result may lack comment and
            // explain. Both columns are added with an empty default so the LIKE filter below can
            // still run.
            if ((strVer.Equals("9.72") || strVer.Equals("9.8")) && (sourceBillItems.IndexOf(BillType[4]) > -1 || sourceBillItems.IndexOf(BillType[5]) > -1)&& sourceBillItems.IndexOf(BillType[1]) < 0)
            {
                if (!sourceDt.Columns.Contains("comment"))
                {
                    DataColumn dc = new DataColumn("comment", typeof(string));
                    dc.DefaultValue = "";
                    sourceDt.Columns.Add(dc);
                }
                if (!sourceDt.Columns.Contains("explain"))
                {
                    DataColumn dc = new DataColumn("explain", typeof(string));
                    dc.DefaultValue = "";
                    sourceDt.Columns.Add(dc);
                }
            }
            //新增根据备注和摘要查询
            string str = "comment like '%" + billImportPara.Comment?.Replace("'", "''") + "%' AND explain like '%" + billImportPara.Explain?.Replace("'", "''") + "%'";
             // Together with the comment and explain LIKE filter built just above, this excludes
             // every bill number already stored locally. A selection is then shown only while its
             // SaleNo is absent from the local bill table. Each SaleNo is wrapped in quotes to
             // form the NOT IN list, for example "Billcode NOT IN ('A1','B2')". The clause is
             // added only when at least one bill exists, because an empty IN list would not parse.
             List<GarvoDex_BillInfo> listbillInfo = BLLFactory<GarvoDex_Bill>.Instance.GetAll();
             string SaleNos = string.Join(",", listbillInfo.Select(o => "'" + o.SaleNo + "'"));
            if (listbillInfo.Count>0)
            {
                str = str + " AND Billcode NOT IN (" + SaleNos + ")";
            }
            
            // DataTable.Select evaluates the combined filter in memory on the query result.
            // Filtering by comment, explain and already-imported numbers happens here, not in SQL.
            DataRow[] newdrs = sourceDt.Select(str);
            
            foreach (DataRow dr in newdrs)
            {
                // ds starts as the raw customer id so that the unit column still shows something
                // when no local customer can be found or created.
                string ds = ((sourceBillItems.IndexOf(BillType[4]) > -1 || sourceBillItems.IndexOf(BillType[5]) > -1)&& sourceBillItems.IndexOf(BillType[1]) < 0) ?
                    Convert.ToString(dr["btypeid"]) : Convert.ToString(dr["btype"]);
                string dt = "";
                // An existing local customer is matched by its type id first. Only when none
                // exists does SynchroCustomerWithBill query the source and insert the customer, or
                // update it when a customer with that code is already stored. The same id
                // expression as above decides whether btypeid or btype is used.
                GarvoDex_CustomerInfo info = BLLFactory<GarvoDex_Customer>.Instance.FindByTypeId(((sourceBillItems.IndexOf(BillType[4]) > -1 || sourceBillItems.IndexOf(BillType[5]) > -1) &&sourceBillItems.IndexOf(BillType[1]) < 0 ) ? Convert.ToString(dr["btypeid"]) : Convert.ToString(dr["btype"]));
                if (info == null) info = SynchroCustomerWithBill(((sourceBillItems.IndexOf(BillType[4]) > -1 || sourceBillItems.IndexOf(BillType[5]) > -1) && sourceBillItems.IndexOf(BillType[1]) < 0) ? Convert.ToString(dr["btypeid"]) : Convert.ToString(dr["btype"]));
                if (info != null)
                {
                    // With a customer found, the invoice name column gets the local Name and the
                    // unit column gets ExtendField1, which the customer sync methods fill with the
                    // source full name.
                    dt = info.Name;
                    ds = info.ExtendField1;
                }

                // Rows whose billtype equals 45 have totalMoney negated in the source table before
                // it is copied. A value of 200 shows as -200. The TaxTotalMoney column used by the
                // other layout is not changed.
                if (Convert.ToInt32(dr["billtype"]) == 45) dr["totalMoney"] = -Convert.ToDecimal(dr["totalMoney"]);

                // In this version-specific layout, the summary and remark columns are written as
                // empty strings instead of being read from the row.
                if ((strVer.Equals("9.72") || strVer.Equals("9.8")) && (sourceBillItems.IndexOf(BillType[4]) > -1 || sourceBillItems.IndexOf(BillType[5]) > -1)&& sourceBillItems.IndexOf(BillType[1]) < 0)
                {
                    targetDt.Rows.Add(dr["Billcode"], dt, ds, ((sourceBillItems.IndexOf(BillType[4]) > -1 || sourceBillItems.IndexOf(BillType[5]) > -1)&& sourceBillItems.IndexOf(BillType[1]) < 0) ? dr["TaxTotalMoney"] : dr["totalMoney"],
                    dr["billDate"], "", "");
                }
                else
                    targetDt.Rows.Add(dr["Billcode"], dt, ds, ((sourceBillItems.IndexOf(BillType[4]) > -1 || sourceBillItems.IndexOf(BillType[5]) > -1)&& sourceBillItems.IndexOf(BillType[1]) < 0) ? dr["TaxTotalMoney"] : dr["totalMoney"],
                    dr["billDate"], dr["comment"], dr["explain"]);
            }
            return targetDt;
        }
        #endregion

        #region 单据同步 - SynchroBill
        /// <summary>
        /// <para> 销售单同步 </para>
        /// </summary>
        /// <param name="worker"> BackgroundWorker </param>
        /// <param name="totalbillNum"></param>
        /// <param name="insertbillNum"></param>
        /// <param name="modifybillNum"></param>
        /// <param name="totalSumNum"></param>
        /// <param name="insertSumNum"></param>
        public override void SynchroBill(BillImportPara billImportPara, BackgroundWorker worker, out int totalbillNum, out int insertbillNum, out int modifybillNum, out int totalSumNum, out int insertSumNum)
        {
            // Imports the bills whose numbers are listed in billImportPara.BillSaleNoList,
            // inserting new local bills and rebuilding local bills that still have Status 0. It
            // reports progress through the worker. When the method returns, totalbillNum holds
            // only the bills actually written.
            string sql = BuilderSql(billImportPara);
            DataSet ds = ExecQuery(sql);
            // An explain column with an empty default is added when the query lacks one, because
            // ExtendField5 is read from it for every stored bill.
            if (!ds.Tables[0].Columns.Contains("explain"))
            {
                DataColumn dc = new DataColumn("explain", typeof(string));
                dc.DefaultValue = "";
                ds.Tables[0].Columns.Add(dc);
            }

            DataView resultDV = new DataView(ds.Tables[0]);
            // The distinct count of the "单据编号" column is only an estimate used for the progress
            // scale. The query result must therefore carry both that column and Billcode, which
            // the loop reads.
            DataTable billinfoDt = resultDV.ToTable(true, "单据编号");
            totalbillNum = billinfoDt.Rows.Count;

            double t = 1;

            #region 循环单据... ...
            DataTableReader dtr = ds.CreateDataReader();
            GarvoDex_BillInfo billInfo = null;
            int insertbillNum_ = 0, modifybillNum_ = 0, j = 1, totalSumNum_ = 0, insertSumNum_ = 0;
            decimal totalQty = 0.0M, totalAmount = 0.0M;
            totalSumNum = insertSumNum = 0;
            string[] newbilltype = billImportPara.BillType.Split(',');
            List<string> sourceBillItems = new List<string>(newbilltype);
            while (dtr.Read())
            {
                // Rows whose Billcode the user did not pick are skipped before any work is done. j
                // is not advanced for them, so progress counts only the processed rows.
                if (billImportPara.BillSaleNoList.Contains(dtr["Billcode"].ToString()) == false) continue;
                // The customer is synced from the source for every processed row, even when the
                // bill already exists and is later left unchanged.
                GarvoDex_CustomerInfo cInfo = SynchroCustomerWithBill(((sourceBillItems.IndexOf(BillType[4]) > -1 || sourceBillItems.IndexOf(BillType[5]) > -1) && (sourceBillItems.IndexOf(BillType[1]) < 0)) ? Convert.ToString(dtr["btypeid"]) : Convert.ToString(dtr["btype"]));
                billInfo = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(dtr["Billcode"].ToString());
                // A null lookup means the bill number is new locally. The header is then filled
                // with customer details, placeholder "-" values and line totals before the insert.
                if (billInfo == null)
                {
                    billInfo = new GarvoDex_BillInfo();
                    billInfo.ID = GenerateId();

                    billInfo.SaleNo = dtr["Billcode"].ToString();
                    billInfo.Status = 0;
                    billInfo.Type = "-";
                    billInfo.BtypeId = ((sourceBillItems.IndexOf(BillType[4]) > -1 || sourceBillItems.IndexOf(BillType[5]) > -1) && (sourceBillItems.IndexOf(BillType[1]) < 0)) ? Convert.ToString(dtr["btypeid"]) : Convert.ToString(dtr["btype"]);
                    if (cInfo != null)
                    {
                        billInfo.CustomerName = cInfo.Name;
                        billInfo.CustomerInfo = cInfo.Address;
                        billInfo.CustomerDutyNo = cInfo.DutyNo;
                        billInfo.CustomerBank = cInfo.BankAccount;
                        billInfo.ExtendField1 = cInfo.ExtendField1;
                    }
                    billInfo.Payee = "-";
                    billInfo.Reviewer = "-";
                    billInfo.CreateTime = DateTime.Now;
                    // SynchroBillRelation expects "BillnumberId,BillType" in one comma-separated
                    // string, for example "1024,11". It splits the string to choose the line query
                    // and returns the quantity and amount totals that are stored on the header.
                    SynchroBillRelation(null, dtr["BillnumberId"].ToString() + "," + dtr["BillType"].ToString(), billInfo.ID, out totalSumNum_, out insertSumNum_, out totalQty, out totalAmount);

                    billInfo.ExtendField2 = totalQty.ToString();
                    billInfo.ExtendField3 = totalAmount.ToString();
                    billInfo.ExtendField5 = dtr["explain"].ToString();
                    // ExtendField12 keeps the bill time as text, read from a column named "时间",
                    // which the header query must also return.
                    billInfo.ExtendField12 = dtr["时间"].ToString();
                    BLLFactory<GarvoDex_Bill>.Instance.Insert(billInfo);
                    insertbillNum_++;
                    totalSumNum += totalSumNum_; insertSumNum += insertSumNum_;
                }
                else
                {
                    //未修改 - 删除重新采集
                    if (billInfo.Status == 0)
                    {
                        // This branch runs only for a local bill that still has Status 0. Bills in
                        // any other status are left unchanged and are counted as neither inserted
                        // nor modified.
                        billInfo.SaleNo = dtr["Billcode"].ToString();
                        billInfo.Status = 0;
                        billInfo.Type = "-";
                        billInfo.BtypeId = ((sourceBillItems.IndexOf(BillType[4]) > -1 || sourceBillItems.IndexOf(BillType[5]) > -1) && (sourceBillItems.IndexOf(BillType[1]) < 0)) ? Convert.ToString(dtr["btypeid"]) : Convert.ToString(dtr["btype"]);
                        if (cInfo != null)
                        {
                            billInfo.CustomerName = cInfo.Name;
                            billInfo.CustomerInfo = cInfo.Address;
                            billInfo.CustomerDutyNo = cInfo.DutyNo;
                            billInfo.CustomerBank = cInfo.BankAccount;
                            billInfo.ExtendField1 = cInfo.ExtendField1;
                        }
                        billInfo.Payee = "-";
                        billInfo.Reviewer = "-";
                        billInfo.CreateTime = DateTime.Now;

                        // The old lines of this bill are deleted before SynchroBillRelation
                        // inserts the current ones. Without the delete, each re-import would add a
                        // second copy of every line.
                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID = '{0}' ", billInfo.ID));
                        SynchroBillRelation(null, dtr["BillnumberId"].ToString() + "," + dtr["BillType"].ToString(), billInfo.ID, out totalSumNum_, out insertSumNum_, out totalQty, out totalAmount);
                        billInfo.ExtendField2 = totalQty.ToString();
                        billInfo.ExtendField3 = totalAmount.ToString();
                        billInfo.ExtendField5 = dtr["explain"].ToString();
                        billInfo.ExtendField12 = dtr["时间"].ToString();
                        BLLFactory<GarvoDex_Bill>.Instance.Update(billInfo, billInfo.ID);
                        modifybillNum_++;
                        totalSumNum += totalSumNum_; insertSumNum += insertSumNum_;
                    }
                }
                // t is the percentage for one bill. With 4 bills, t is 25 and the reported values
                // are 25, 50, 75 and 100. Because totalbillNum counts distinct numbers in the
                // whole result, including rows skipped above, the bar can stop short of 100.
                if (totalbillNum > 0) t = 100 * (1 / (double)totalbillNum);
                int intPBValue = Convert.ToInt32(t * j);
                worker.ReportProgress(intPBValue);

                j++;
            }
            // totalbillNum is overwritten with the number of bills actually written, so the caller
            // receives inserts plus rebuilds, not the query count.
            totalbillNum = insertbillNum_ + modifybillNum_;
            insertbillNum = insertbillNum_;
            modifybillNum = modifybillNum_;
            #endregion
        }
        #endregion

        #region 单据明细数据同步 - SynchroBillRelation
        /// <summary>
        /// Loads the detail lines of one source bill and inserts them under billId. It returns the
        /// row count, the number of lines stored, and the summed quantity and tax-inclusive amount.
        /// </summary>
        public override void SynchroBillRelation(DataRow[] drs, string vchCode, string billId,
            out int totalNum, out int insertNum, out decimal totalQty, out decimal totalAmount)
        {
            totalQty = 0;
            totalAmount = 0;
            totalNum = 0;
            insertNum = 0;
            // The key string is expected to hold two parts. Any other shape leaves BillNumberId as
            // "0" and vchCode1 empty, which goes to the default case with an empty query.
            string[] filds = vchCode.Split(',');
            string BillNumberId = "0"; string vchCode1 = "";
            if (filds.Length == 2)
            {
                BillNumberId = filds[0];
                vchCode1 = filds[1];
            }
            string sql = string.Empty;
            // The bill type code picks the line query. Codes 160 and 6 call Web_StatDraftQuery
            // with fixed table names and query types, and the others use account-book templates
            // with the bill number as {0}. Codes 162 and 207 share SQLA5_2.
            switch (vchCode1)
            {
                case "11":
                    sql = string.Format(Portal.gc.AccounBook.SQLA1_2, BillNumberId);
                    break;
                case "160":
                    sql = string.Format("exec Web_StatDraftQuery @chvBillNumberID={0},@chvTableName=N'SaleGoodsExchangeBill',@chrQueryType=N'4'", BillNumberId);
                    break;
                case "6":
                    sql = string.Format("exec Web_StatDraftQuery @chvBillNumberID={0},@chvTableName=N'BuyBackBill',@chrQueryType=N'3'", BillNumberId);
                    break;
                case "305":
                    sql = string.Format(Portal.gc.AccounBook.SQLA3_2, BillNumberId);
                    break;
                case "45":
                    sql = string.Format(Portal.gc.AccounBook.SQLA4_2, BillNumberId);
                    break;
                case "162":
                case "207":
                    sql = string.Format(Portal.gc.AccounBook.SQLA5_2, BillNumberId);
                    break;
                case "405":
                    sql = string.Format(Portal.gc.AccounBook.SQLA6_2, BillNumberId);
                    break;
                default:
                    break;
            }
            DataSet ds = ExecQuery(sql);
            // totalNum counts every source line, including lines skipped later for lack of a
            // product, so it can be greater than insertNum.
            totalNum = ds.Tables[0].Rows.Count;

            DataTableReader dtr = ds.CreateDataReader();
            GarvoDex_BillRelationInfo billRelation = null;
            int j = 1;
            while (dtr.Read())
            {
                // The product is synced from the source before the line is built, so the line can
                // copy the local code, names, unit, tax code and tax rate.
                GarvoDex_ProductInfo pInfo = SynchroProductWithBill(dtr["typeid"].ToString());

                billRelation = new GarvoDex_BillRelationInfo();
                billRelation.ID = GenerateId();
                billRelation.BillID = billId;
                if (pInfo != null)
                {
                    #region 商品借贷方替换商品全名、规格、单位...
                    billRelation.ProductCode = pInfo.Code;
                    billRelation.ProductName = pInfo.Name.Replace(",", "");
                    billRelation.ProductSku = pInfo.Sku.Replace(",", "");
                    billRelation.ExtendField4 = pInfo.ExtendField4;
                    billRelation.ProductUnit = pInfo.Unit;
                    billRelation.ProductDutyCode = pInfo.DutyCode;
                    billRelation.ExtendField1 = pInfo.ExtendField1.Replace(",", "");
                    billRelation.ExtendField3 = pInfo.ExtendField3;
                    // The tax rate is read from the product's ExtendField5 as a whole percentage,
                    // with any "%" removed. "13%" gives 13. An empty or missing value gives 0.
                    // Text that is not a whole number makes Convert.ToInt32 throw.
                    billRelation.DutyPercent = string.IsNullOrEmpty(pInfo.ExtendField5) ? 0 : 
                        (string.IsNullOrEmpty(pInfo.ExtendField5.Replace("%", "")) ? 0 : Convert.ToInt32(pInfo.ExtendField5.Replace("%", ""))); 
                    #endregion
                }
                else
                {
                    // A line whose product cannot be found in the source is not stored. The
                    // continue also skips the j increment, so SortV and insertNum count only
                    // stored lines.
                    continue;//如果需要过滤的话
                }
                billRelation.PtypeId = dtr["typeid"].ToString();
                // For bill type codes 6 and 45, quantity and tax-inclusive amount are stored
                // negated: a quantity of 5 becomes -5. The unit price keeps its sign. The totals
                // below therefore add these lines as negative values.
                if (vchCode1.Equals("6") || vchCode1.Equals("45"))
                {
                    billRelation.ProductNum = -Convert.ToDecimal(dtr["Qty"]);
                }
                else
                {
                    billRelation.ProductNum = Convert.ToDecimal(dtr["Qty"]);
                }
                billRelation.PriceInDuty = Convert.ToDecimal(dtr["TaxPrice"]);
                if (vchCode1.Equals("6") || vchCode1.Equals("45"))
                {
                    billRelation.AmountInDuty = -Convert.ToDecimal(dtr["TaxTotal"]);
                }
                else
                {
                    billRelation.AmountInDuty = Convert.ToDecimal(dtr["TaxTotal"]);
                }
                billRelation.CreateTime = DateTime.Now;
                billRelation.ExtendField7 = pInfo.ExtendField7;
                billRelation.ExtendField8 = pInfo.ExtendField9;

                
                billRelation.SortV = j;
                // A zero tax-inclusive price marks the line with ExtendField5 = "1". The line is
                // still stored and counted.
                if (billRelation.PriceInDuty == 0)
                {
                    
                    billRelation.ExtendField5 = "1";
                }

                totalQty += billRelation.ProductNum;
                totalAmount += billRelation.AmountInDuty;
                //换算
                {
                    // Splits the tax-inclusive values with rate = DutyPercent / 100. At 13% with
                    // an amount of 113 and a price of 11.3, rate1 is 1.13, so DutyNum = 113 / 1.13
                    // * 0.13 = 13, AmountNoDuty = 100 and PriceNoDuty = 10. Results are rounded to
                    // 15 decimal places.
                    if (billRelation.DutyPercent > 0)
                    {
                        decimal rate = (Convert.ToDecimal(billRelation.DutyPercent) / 100);
                        decimal rate1 = 1 + rate;
                        billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                        billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                        billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                    }
                    else
                    {
                        // With no positive rate, the divisor is 1 and the multiplier 0. The tax is
                        // then 0, and the tax-free price and amount equal the tax-inclusive ones.
                        decimal rate = 0;
                        decimal rate1 = 1 + rate;
                        billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                        billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                        billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                    }
                }

                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billRelation);
                j++;
            }
            // j started at 1 and was advanced once per stored line, so j - 1 is the number of
            // lines inserted.
            insertNum = j - 1;
        }
        #endregion

        #region GenerateId 产生id
        /// <summary>
        /// 产生id
        /// </summary>
        /// <returns></returns>
        private string GenerateId()
        {
            // Multiplies (byte + 1) over all 16 bytes of a new Guid into a long, using default
            // unchecked arithmetic that wraps on overflow. It subtracts DateTime.Now.Ticks and
            // formats the difference as lowercase hexadecimal with no prefix. The same ID string
            // is used for new bills, lines, customers and products.
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
            {
                i *= ((int)b + 1);
            }
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }
        #endregion

        #region 单据供应商查询、更新 - SynchroCustomerWithBill
        /// <summary>
        /// <para> 单据供应商查询、更新 </para>
        /// </summary>
        /// <param name="btypeid"></param>
        /// <returns></returns>
        private GarvoDex_CustomerInfo SynchroCustomerWithBill(string btypeid)
        {
            // Loads one source customer by its type id through SQLB1_2 and merges it into the
            // local customer table, matching on usercode. It returns the stored or updated
            // customer, or null when the query returns no row.
            PageGlobal pg = new PageGlobal();
            GlobalParameter gp = pg.GetGlobalParameter();

            string sql = string.Format(Portal.gc.AccounBook.SQLB1_2, btypeid);
            DataSet ds = ExecQuery(sql);

            DataTableReader dtr = ds.CreateDataReader();
            GarvoDex_CustomerInfo customerInfo = null;
            // Only the first returned row is used. An empty result skips the merge and returns
            // null, and callers then leave the customer fields unset.
            if (dtr.Read())
            {
                customerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(dtr["usercode"].ToString());
                if (customerInfo == null)
                {
                    customerInfo = new GarvoDex_CustomerInfo();
                    customerInfo.ID = GenerateId();
                    customerInfo.TypeId = dtr["typeid"].ToString();
                    customerInfo.Code = dtr["usercode"].ToString();
                    customerInfo.Name = dtr["fullname"].ToString();
                    customerInfo.SimpleN = dtr["pycode"].ToString();
                    customerInfo.DutyNo = dtr["TaxNumber"].ToString();
                    // The address combines TelAndAddress and tel1 with two spaces and trims the
                    // ends. "Road 1" with an empty tel1 gives "Road 1", and two empty values give
                    // "". The bank field is built the same way.
                    customerInfo.Address = (dtr["TelAndAddress"].ToString() + "  " + dtr["tel1"].ToString()).Trim();
                    customerInfo.BankAccount = (dtr["BankName"].ToString() + "  " + dtr["BankAndAcount"].ToString()).Trim();
                    customerInfo.ExtendField1 = dtr["fullname"].ToString();
                    customerInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Insert(customerInfo);
                }
                else
                {
                    customerInfo.TypeId = dtr["typeid"].ToString(); ;
                    customerInfo.Code = dtr["usercode"].ToString();
                    customerInfo.SimpleN = dtr["pycode"].ToString();
                    // For an existing customer, tax number, address, bank and name are overwritten
                    // only when the global flag FlagEnableSyscCustomer is "1". Type id, code,
                    // short name, ExtendField1 and CreateTime are always refreshed.
                    if (gp.FlagEnableSyscCustomer.Equals("1"))//同步客户资料
                    {
                        customerInfo.DutyNo = dtr["TaxNumber"].ToString();
                        customerInfo.Address = (dtr["TelAndAddress"].ToString() + "  " + dtr["tel1"].ToString()).Trim();
                        customerInfo.BankAccount = (dtr["BankName"].ToString() + "  " + dtr["BankAndAcount"].ToString()).Trim();
                        customerInfo.Name = dtr["fullname"].ToString();
                    }
                    customerInfo.ExtendField1 = dtr["fullname"].ToString();
                    customerInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Update(customerInfo, customerInfo.ID);
                }
            }
            return customerInfo;
        }
        #endregion

        #region 单据商品查询、更新 - SynchroProductWithBill
        /// <summary>
        /// <para> 单据商品查询、更新 </para>
        /// </summary>
        /// <param name="ptypeid"></param>
        /// <returns></returns>
        private GarvoDex_ProductInfo SynchroProductWithBill(string ptypeid)
        {
            // Loads one source product by type id through SQLC1_2 and merges it into the local
            // product table, matching on UserCode. It returns the stored or updated product, or
            // null when the query returns no row. SynchroBillRelation then skips the line.
            PageGlobal pg = new PageGlobal();
            GlobalParameter gp = pg.GetGlobalParameter();

            string sql = string.Format(Portal.gc.AccounBook.SQLC1_2, ptypeid);
            DataSet ds = ExecQuery(sql);

            DataTableReader dtr = ds.CreateDataReader();
            GarvoDex_ProductInfo productInfo = null;
            if (dtr.Read())
            {
                productInfo = BLLFactory<GarvoDex_Product>.Instance.FindByCode(dtr["UserCode"].ToString());
                // Commas are removed from full name, spec and type before any length check, so the
                // byte limits below apply to the stripped text.
                string fullname = dtr["FullName"].ToString().Replace(",", "");
                string stand = dtr["Standard"].ToString().Replace(",", "");
                string stype = dtr["Type"].ToString().Replace(",", "");
                if (productInfo == null)
                {
                    productInfo = new GarvoDex_ProductInfo();
                    productInfo.ID = GenerateId();
                    productInfo.TypeId = dtr["typeid"].ToString();
                    productInfo.Code = dtr["UserCode"].ToString();
                    // Names are cut by byte count in Encoding.Default: to 86 bytes when
                    // gp.SystemType contains the literal tested here, otherwise to 100. In a code
                    // page with two bytes per Chinese character, a 60-character name is 120 bytes
                    // and is cut to fit. ExtendField1 keeps the full stripped name.
                    productInfo.Name = gp.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(fullname) > 86 ? TextUnit.CutByteString(fullname, 86) : fullname) : (System.Text.Encoding.Default.GetByteCount(fullname) > 100 ? TextUnit.CutByteString(fullname, 100) : fullname);
                    productInfo.SimpleN = dtr["PyCode"].ToString();
                    productInfo.Sku = System.Text.Encoding.Default.GetByteCount(stand) > 40 ? TextUnit.CutByteString(stand, 40) : stand;
                    productInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(stype) > 40 ? TextUnit.CutByteString(stype, 40) : stype;
                    productInfo.Unit = dtr["Unit1"].ToString();
                    productInfo.ExtendField1 = fullname;
                    productInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Insert(productInfo);
                }
                else
                {
                    productInfo.TypeId = dtr["typeid"].ToString(); ;
                    productInfo.Code = dtr["UserCode"].ToString();
                    productInfo.ExtendField1 = fullname;
                    // For an existing product, the name, spec and type are overwritten only when
                    // their own global flags are "1". Code, type id, short name, unit,
                    // ExtendField1 and CreateTime are always refreshed.
                    if (gp.FlagEnableSyncProductName.Equals("1"))
                    {
                        productInfo.Name = gp.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(fullname) > 86 ? TextUnit.CutByteString(fullname, 86) : fullname) : (System.Text.Encoding.Default.GetByteCount(fullname) > 100 ? TextUnit.CutByteString(fullname, 100) : fullname);
                    }
                    productInfo.SimpleN = dtr["PyCode"].ToString();
                    if (gp.FlagEnableSyncSku.Equals("1"))
                    {
                        productInfo.Sku = System.Text.Encoding.Default.GetByteCount(stand) > 40 ? TextUnit.CutByteString(stand, 40) : stand;
                    }
                    if (gp.FlagEnableSyncType.Equals("1"))
                    {
                        productInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(stype) > 40 ? TextUnit.CutByteString(stype, 40) : stype;
                    }
                    productInfo.Unit = dtr["Unit1"].ToString();
                    productInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Update(productInfo, productInfo.ID);
                }
            }
            return productInfo;
        }
        #endregion

        #region Excel销售单同步 - SynExcelBill
        /// <summary>
        /// Imports bills from an Excel table grouped by "单据编号" and writes a result text for each
        /// row into the "导入结果信息" column of that same table. newdt and dt refer to one DataTable
        /// throughout. All lines of a bill are handled together: one failing line marks every row
        /// of that bill as failed and removes the lines written for it.
        /// </summary>
        public override void SynExcelBill(DataTable dt, string SynExcelBill, BackgroundWorker worker, out
            int billNum, out int insertbillNum, out int failbillNum, out int totalNum, out int insertNum, out 
            int failNum, out DataTable newdt)
        {
            newdt = dt;
            int insertbillNum_ = 0, failbillNum_ = 0;
            // The result column is added to the caller's table in place, because newdt is the same
            // object as dt.
            if (!newdt.Columns.Contains("导入结果信息"))
                newdt.Columns.Add("导入结果信息", System.Type.GetType("System.String"));
            //必填项不为空
            for (int i = 0; i < newdt.Rows.Count; i++)
            {
                // Rows without a bill number are marked and counted here first. They still join
                // the grouping below under an empty number, and the selection for that group can
                // later overwrite their text.
                if (string.IsNullOrEmpty(newdt.Rows[i]["单据编号"].ToString()))
                {
                    newdt.Rows[i]["导入结果信息"] = "导入失败：必填项单据编号为空";
                    failbillNum_ = failbillNum_ + 1;
                }
            }
            // billNum is the number of distinct bill numbers, an empty one included, and totalNum
            // is the number of Excel rows. Progress is scaled by rows, so t = 100 / totalNum: 50
            // rows give 2% per stored line.
            DataView resultDV = new DataView(dt);
            DataTable billinfoDt = resultDV.ToTable(true, "单据编号");
            billNum = billinfoDt.Rows.Count;//需要导入的单据张数
            totalNum = dt.Rows.Count;//需要导入的商品数量
            double t = 1;//进度条

            if (totalNum > 0) t = 100 * (1 / (double)totalNum);

            #region 循环单据... ...
            GarvoDex_BillInfo billInfo = null;
            int insertNum_ = 0, m = 0;
            for (int i = 0; i < billinfoDt.Rows.Count; i++)//excel中的多张小票
            {
                PageGlobal pg = new PageGlobal();
                GlobalParameter gp = pg.GetGlobalParameter();
                string res = "";
                newdt = dt;
                if (!newdt.Columns.Contains("导入结果信息"))
                    newdt.Columns.Add("导入结果信息", System.Type.GetType("System.String"));
                // Quotes in the bill number are doubled so that a number such as "A'1" still forms
                // a valid filter literal for DataTable.Select.
                DataRow[] rows = dt.Select("单据编号 ='" + billinfoDt.Rows[i]["单据编号"]?.ToString()?.Replace("'", "''") + "'");//excel中的某小票
                if (rows == null || rows.Length == 0) continue;

                // Only the first row of a bill is checked for a customer code. A missing code
                // marks every row of the bill and skips it without adding to failbillNum_.
                if (string.IsNullOrEmpty(rows[0]["客户编码*"].ToString()))
                {
                    for (int j1 = 0; j1 < rows.Length; j1++)//失败
                    {
                        int index = newdt.Rows.IndexOf(rows[j1]);
                        newdt.Rows[index]["导入结果信息"] = "导入失败：必填项信息为空,";
                    }
                    continue;
                }
                //供应商...
                GarvoDex_CustomerInfo cInfo = SynExcelCustomerWithBill(rows[0]["客户编码*"].ToString(), rows);
                
                // Bills are matched on the trimmed-free value from the sheet. A null result goes
                // to the insert branch, and an existing bill goes to the branch that rewrites its
                // lines.
                billInfo = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(billinfoDt.Rows[i]["单据编号"].ToString());
                if (billInfo == null)
                {
                    #region 销售单不存在 ... 新增
                    billInfo = new GarvoDex_BillInfo();//表中的一张小票
                    billInfo.ID = GenerateId();
                    billInfo.SaleNo = rows[0]["单据编号"].ToString().Trim();
                    billInfo.Status = 0;
                    billInfo.Type = "-";
                    // BtypeId is taken from the synced customer. Customers created from Excel get
                    // an empty TypeId in SynExcelCustomerWithBill, so those bills carry an empty
                    // BtypeId.
                    billInfo.BtypeId = cInfo.TypeId;
                    if (cInfo != null)
                    {
                        billInfo.CustomerName = cInfo.Name;
                        billInfo.CustomerInfo = cInfo.Address;
                        billInfo.CustomerDutyNo = cInfo.DutyNo;
                        billInfo.CustomerBank = cInfo.BankAccount;
                        billInfo.ExtendField1 = cInfo.ExtendField1;
                    }
                    billInfo.Payee = "-";
                    billInfo.Reviewer = "-";
                    billInfo.CreateTime = DateTime.Now;
                    decimal totalQty = 0.0M, totalAmount = 0.0M;

                    GarvoDex_BillRelationInfo billRelation = null;
                    totalQty = 0.0M; totalAmount = 0.0M;
                    // flag is never changed in this branch, so every row that passes the
                    // required-field check takes the insert path.
                    int flag = 0;
                    for (int j = 0; j < rows.Length; j++)//循环一张小票中的每条商品的操作
                    {
                        int index = newdt.Rows.IndexOf(rows[j]);
                        // Product code, quantity, tax-inclusive amount and tax rate are required.
                        // A row missing any of them is counted in m and sets res, which later
                        // fails the whole bill.
                        if ((string.IsNullOrEmpty(rows[j]["商品编码*"].ToString()) || string.IsNullOrEmpty(rows[j]["商品数量*"].ToString()) || string.IsNullOrEmpty(rows[j]["含税金额*"].ToString())) || string.IsNullOrEmpty(rows[j]["税率*（整数）"].ToString()))
                        {
                            m = m + 1;
                            res = "导入失败：必填项信息为空,";
                            newdt.Rows[index]["导入结果信息"] = "导入失败：必填项信息为空,";
                        }
                        else
                        {
                            try
                            {
                                // The product is created or refreshed from this row before the
                                // line is built, so pInfo can supply a fallback tax code and
                                // ExtendField7 and ExtendField9.
                                GarvoDex_ProductInfo pInfo = SynExcelProductWithBill(rows[j]["商品编码*"].ToString(), rows[j]);
                                if (flag == 0 || pInfo == null)
                                {
                                    
                                        billRelation = new GarvoDex_BillRelationInfo();
                                        billRelation.ID = GenerateId();
                                        billRelation.BillID = billInfo.ID;
                                        billRelation.ProductCode = Convert.ToString(rows[j]["商品编码*"]);
                                        billRelation.PtypeId = "";
                                        billRelation.ProductName = Convert.ToString(rows[j]["商品全名"]).Replace(",", "");
                                        billRelation.ExtendField1 = Convert.ToString(rows[j]["商品全名"]).Replace(",", "");
                                        billRelation.ProductSku = Convert.ToString(rows[j]["规格"]).Replace(",", "");
                                        billRelation.ExtendField4 = Convert.ToString(rows[j]["型号"]).Replace(",", "");
                                        billRelation.ProductUnit = Convert.ToString(rows[j]["基本单位"]);
                                        billRelation.ProductUnit = Convert.ToString(rows[j]["基本单位"]);

                                        billRelation.ProductNum = Convert.ToDecimal(rows[j]["商品数量*"]);
                                        // An empty price cell gives 0, and the check below then
                                        // derives the price from amount / quantity. An amount of
                                        // 226 for a quantity of 2 gives 113. If amount or quantity
                                        // is 0, the price stays 0.
                                        billRelation.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(rows[j]["含税单价"])) ? 0.0M : Convert.ToDecimal(rows[j]["含税单价"]);
                                        billRelation.AmountInDuty = Convert.ToDecimal(rows[j]["含税金额*"]);
                                        billRelation.DutyPercent = Convert.ToInt32(rows[j]["税率*（整数）"]);
                                        billRelation.ExtendField3 = Convert.ToString(rows[j]["税收编码名称"]);//增加导入税收编码名称
                                        // The tax code and its name come from the sheet when both
                                        // cells are filled. If either is empty, both are taken
                                        // from the product record.
                                        billRelation.ProductDutyCode = Convert.ToString(rows[j]["税收编码"]);//如果excel里有税库编码则导入，无则根据商品隐射自动从数据库里取
                                        if (string.IsNullOrEmpty(billRelation.ProductDutyCode) || string.IsNullOrEmpty(billRelation.ExtendField3))
                                        {
                                            billRelation.ProductDutyCode = pInfo.DutyCode;
                                            billRelation.ExtendField3 = pInfo.ExtendField3;
                                        }
                                    

                                    //若含税单价为0则按金额/数量计算含税单价
                                    if (billRelation.AmountInDuty != 0 && billRelation.ProductNum != 0 && billRelation.PriceInDuty == 0)
                                        billRelation.PriceInDuty = billRelation.AmountInDuty / billRelation.ProductNum;
                                    billRelation.CreateTime = DateTime.Now;
                                    billRelation.ExtendField7 = pInfo.ExtendField7;
                                    billRelation.ExtendField8 = pInfo.ExtendField9;

                                    // insertNum_ is not reset per bill, so SortV keeps counting
                                    // across the whole import instead of restarting for each bill.
                                    billRelation.SortV = insertNum_;
                                    if (billRelation.PriceInDuty == 0)
                                    {

                                        // On this path a zero price sets ExtendField5 = "1" on the
                                        // bill header. The update paths below set it on the line.
                                        billInfo.ExtendField5 = "1";
                                    }

                                    totalQty += billRelation.ProductNum;
                                    totalAmount += billRelation.AmountInDuty;
                                    //换算
                                    {
                                        if (billRelation.DutyPercent > 0)
                                        {
                                            decimal rate = (Convert.ToDecimal(billRelation.DutyPercent) / 100);
                                            decimal rate1 = 1 + rate;
                                            billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                                            billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                                            billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                                        }
                                        else
                                        {
                                            decimal rate = 0;
                                            decimal rate1 = 1 + rate;
                                            billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                                            billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                                            billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                                        }
                                    }
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billRelation);
                                }
                                else
                                {
                                    billRelation = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(billInfo.ID, Convert.ToString(rows[j]["商品编码*"]));
                                    billRelation.PtypeId = "";
                                    billRelation.ProductCode = pInfo.Code;
                                    billRelation.ProductName = pInfo.Name.Replace(",", "");
                                    billRelation.ProductSku = pInfo.Sku.Replace(",", "");
                                    billRelation.ExtendField4 = pInfo.ExtendField4;
                                    billRelation.ProductUnit = pInfo.Unit;
                                    billRelation.ExtendField1 = pInfo.ExtendField1.Replace(",", "");
                                    billRelation.ProductDutyCode = pInfo.DutyCode;
                                    billRelation.ExtendField3 = pInfo.ExtendField3;
                                    billRelation.ProductNum = Convert.ToDecimal(rows[j]["商品数量*"]);
                                    billRelation.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(rows[j]["含税单价"])) ? 0.0M : Convert.ToDecimal(rows[j]["含税单价"]);
                                    billRelation.AmountInDuty = Convert.ToDecimal(rows[j]["含税金额*"]);
                                    billRelation.DutyPercent = Convert.ToInt32(rows[j]["税率*（整数）"]);
                                    //若含税单价为0则按金额/数量计算含税单价
                                    if (billRelation.AmountInDuty != 0 && billRelation.ProductNum != 0 && billRelation.PriceInDuty == 0)
                                        billRelation.PriceInDuty = billRelation.AmountInDuty / billRelation.ProductNum;
                                    billInfo.CreateTime = DateTime.Now;
                                    billInfo.ExtendField7 = pInfo.ExtendField7;
                                    billInfo.ExtendField8 = pInfo.ExtendField9;

                                    billRelation.SortV = insertNum_;
                                    if (billRelation.PriceInDuty == 0)
                                    {

                                        billRelation.ExtendField5 = "1";
                                    }

                                    totalQty += billRelation.ProductNum;
                                    totalAmount += billRelation.AmountInDuty;
                                    //换算
                                    {
                                        if (billRelation.DutyPercent > 0)
                                        {
                                            decimal rate = (Convert.ToDecimal(billRelation.DutyPercent) / 100);
                                            decimal rate1 = 1 + rate;
                                            billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                                            billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                                            billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                                        }
                                        else
                                        {
                                            decimal rate = 0;
                                            decimal rate1 = 1 + rate;
                                            billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                                            billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                                            billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                                        }
                                    }
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(billRelation, billInfo.ID);
                                }
                                // Progress and the success text are written only after the line
                                // has been stored. A later failure of another row in the same bill
                                // still replaces this text.
                                insertNum_++;
                                int intPBValue = Convert.ToInt32(t * insertNum_);
                                worker.ReportProgress(intPBValue);
                                newdt.Rows[index]["导入结果信息"] = "导入成功";
                            }
                            catch (Exception e1)
                            {
                                // Any exception from conversion, lookup or storage fails the bill
                                // through res. When a line object already exists, its product name
                                // goes into the message.
                                res = "导入失败：商品" + billRelation?.ProductName + "信息有误";
                                newdt.Rows[index]["导入结果信息"] = "导入失败：商品信息有误";
                            }
                        }
                    }
                    // With any failure recorded, the bill is counted once as failed, every row
                    // gets the last failure text, and the lines already inserted for this bill ID
                    // are deleted. The header is never inserted.
                    if (!string.IsNullOrEmpty(res))
                    {
                        failbillNum_ = failbillNum_ + 1;
                        for (int ik = 0; ik < rows.Length; ik++)//失败
                        {
                            int index1 = newdt.Rows.IndexOf(rows[ik]);
                            newdt.Rows[index1]["导入结果信息"] = res;
                        }
                        BLLFactory<GarvoDex_BillRelation>.Instance.Delete(billInfo.ID);
                    }
                    else
                    {
                        billInfo.ExtendField2 = totalQty.ToString();
                        billInfo.ExtendField3 = totalAmount.ToString();
                        // The header is inserted only after all of its lines succeed, with the
                        // summed quantity and amount stored as text.
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(billInfo);
                        insertbillNum_++;
                    }
                    #endregion
                }
                else
                {
                    #region 已经存在
                    billInfo.Type = billInfo.Type + i.ToString();//导入批次
                    billInfo.ID = billInfo.ID;
                    billInfo.SaleNo = rows[0]["单据编号"].ToString().Trim();
                    billInfo.Status = 0;
                    billInfo.Type = "-";
                    billInfo.BtypeId = cInfo.TypeId;
                    if (cInfo != null)
                    {
                        billInfo.CustomerName = cInfo.Name;
                        billInfo.CustomerInfo = cInfo.Address;
                        billInfo.CustomerDutyNo = cInfo.DutyNo;
                        billInfo.CustomerBank = cInfo.BankAccount;
                        billInfo.ExtendField1 = cInfo.ExtendField1;
                    }
                    billInfo.Payee = "-";
                    billInfo.Reviewer = "-";
                    billInfo.CreateTime = DateTime.Now;
                    decimal totalQty = 0.0M, totalAmount = 0.0M;

                    GarvoDex_BillRelationInfo billRelation = null;
                    // i2 stays 1, so a product lookup that returns non-null takes the update path.
                    // SynExcelProductWithBill creates a product when none exists, so each valid
                    // row here goes to the update branch.
                    int i2 = 1;
                    for (int j = 0; j < rows.Length; j++)//循环一张小票中的每条商品的操作
                    {
                        int index = newdt.Rows.IndexOf(rows[j]);
                        if ((string.IsNullOrEmpty(rows[j]["商品编码*"].ToString()) || string.IsNullOrEmpty(rows[j]["商品数量*"].ToString()) || string.IsNullOrEmpty(rows[j]["含税金额*"].ToString())) || string.IsNullOrEmpty(rows[j]["税率*（整数）"].ToString()))
                        {
                            m = m + 1;
                            res = "导入失败：必填项信息为空,";
                            newdt.Rows[index]["导入结果信息"] = "导入失败：必填项信息为空,";
                        }
                        else
                        {
                            try
                            {
                                GarvoDex_ProductInfo pInfo = SynExcelProductWithBill(rows[j]["商品编码*"].ToString(), rows[j]);
                                if (i2 == 0 || pInfo == null)
                                {
                                   
                                        billRelation = new GarvoDex_BillRelationInfo();
                                        billRelation.ID = GenerateId();
                                        billRelation.BillID = billInfo.ID;
                                        billRelation.ProductCode = Convert.ToString(rows[j]["商品编码*"]);
                                        billRelation.PtypeId = "";
                                        billRelation.ProductName = Convert.ToString(rows[j]["商品全名"]).Replace(",", "");
                                        billRelation.ExtendField1 = Convert.ToString(rows[j]["商品全名"]).Replace(",", "");
                                        billRelation.ProductSku = Convert.ToString(rows[j]["规格"]).Replace(",", "");
                                        billRelation.ExtendField4 = Convert.ToString(rows[j]["型号"]).Replace(",", "");
                                        billRelation.ProductUnit = Convert.ToString(rows[j]["基本单位"]);
                                        billRelation.ProductUnit = Convert.ToString(rows[j]["基本单位"]);

                                        billRelation.ProductNum = Convert.ToDecimal(rows[j]["商品数量*"]);
                                        billRelation.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(rows[j]["含税单价"])) ? 0.0M : Convert.ToDecimal(rows[j]["含税单价"]);
                                        billRelation.AmountInDuty = Convert.ToDecimal(rows[j]["含税金额*"]);
                                        billRelation.DutyPercent = Convert.ToInt32(rows[j]["税率*（整数）"]);
                                        billRelation.ExtendField3 = Convert.ToString(rows[j]["税收编码名称"]);
                                        billRelation.ProductDutyCode = Convert.ToString(rows[j]["税收编码"]);
                                        if (string.IsNullOrEmpty(billRelation.ProductDutyCode) || string.IsNullOrEmpty(billRelation.ExtendField3))
                                        {
                                            billRelation.ProductDutyCode = pInfo.DutyCode;
                                            billRelation.ExtendField3 = pInfo.ExtendField3;
                                        }

                                        //若含税单价为0则按金额/数量计算含税单价
                                        if (billRelation.AmountInDuty != 0 && billRelation.ProductNum != 0 && billRelation.PriceInDuty == 0)
                                            billRelation.PriceInDuty = billRelation.AmountInDuty / billRelation.ProductNum;
                                        billRelation.CreateTime = DateTime.Now;
                                        billRelation.ExtendField7 = pInfo.ExtendField7;
                                        billRelation.ExtendField8 = pInfo.ExtendField9;
                                        billRelation.SortV = insertNum_;

                                        if (billRelation.PriceInDuty == 0)
                                        {

                                            billInfo.ExtendField5 = "1";
                                        }

                                        totalQty += billRelation.ProductNum;
                                        totalAmount += billRelation.AmountInDuty;
                                        //换算
                                        {
                                            if (billRelation.DutyPercent > 0)
                                            {
                                                decimal rate = (Convert.ToDecimal(billRelation.DutyPercent) / 100);
                                                decimal rate1 = 1 + rate;
                                                billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                                                billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                                                billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                                            }
                                            else
                                            {
                                                decimal rate = 0;
                                                decimal rate1 = 1 + rate;
                                                billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                                                billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                                                billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                                            }
                                        }
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billRelation);
                                }
                                else
                                {
                                    // The existing line is looked up by bill ID and Excel product
                                    // code, and its product fields are replaced with the local
                                    // product's data. The lookup must find a line; otherwise
                                    // setting its fields throws and the catch fails the bill.
                                    billRelation = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(billInfo.ID, Convert.ToString(rows[j]["商品编码*"]));
                                    billRelation.PtypeId = "";
                                    billRelation.ProductCode = pInfo.Code;
                                    billRelation.ProductName = pInfo.Name.Replace(",", "");
                                    billRelation.ProductSku = pInfo.Sku.Replace(",", "");
                                    billRelation.ExtendField4 = pInfo.ExtendField4;
                                    billRelation.ProductUnit = pInfo.Unit;
                                    billRelation.ExtendField1 = pInfo.ExtendField1.Replace(",", "");
                                    billRelation.ProductDutyCode = pInfo.DutyCode;
                                    billRelation.ExtendField3 = pInfo.ExtendField3;
                                    billRelation.ProductNum = Convert.ToDecimal(rows[j]["商品数量*"]);
                                    billRelation.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(rows[j]["含税单价"])) ? 0.0M : Convert.ToDecimal(rows[j]["含税单价"]);
                                    billRelation.AmountInDuty = Convert.ToDecimal(rows[j]["含税金额*"]);
                                    billRelation.DutyPercent = Convert.ToInt32(rows[j]["税率*（整数）"]);
                                    //若含税单价为0则按金额/数量计算含税单价
                                    if (billRelation.AmountInDuty != 0 && billRelation.ProductNum != 0 && billRelation.PriceInDuty == 0)
                                        billRelation.PriceInDuty = billRelation.AmountInDuty / billRelation.ProductNum;
                                    billInfo.CreateTime = DateTime.Now;
                                    billInfo.ExtendField7 = pInfo.ExtendField7;
                                    billInfo.ExtendField8 = pInfo.ExtendField9;
                                    billRelation.SortV = insertNum_;

                                    if (billRelation.PriceInDuty == 0)
                                    {

                                        billRelation.ExtendField5 = "1";
                                    }

                                    totalQty += billRelation.ProductNum;
                                    totalAmount += billRelation.AmountInDuty;
                                    //换算
                                    {
                                        if (billRelation.DutyPercent > 0)
                                        {
                                            decimal rate = (Convert.ToDecimal(billRelation.DutyPercent) / 100);
                                            decimal rate1 = 1 + rate;
                                            billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                                            billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                                            billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                                        }
                                        else
                                        {
                                            decimal rate = 0;
                                            decimal rate1 = 1 + rate;
                                            billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                                            billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                                            billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                                        }
                                    }
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(billRelation, billInfo.ID);
                                }
                                insertNum_++;
                                int intPBValue = Convert.ToInt32(t * insertNum_);
                                worker.ReportProgress(intPBValue);
                                newdt.Rows[index]["导入结果信息"] = "导入成功";
                            }
                            catch (Exception e1)
                            {
                                res = "导入失败：商品" + billRelation?.ProductName + "信息有误";
                                newdt.Rows[index]["导入结果信息"] = "导入失败：商品信息有误";
                            }
                        }
                    }
                    // A failure here also removes this existing bill's stored lines through
                    // Delete(billInfo.ID). The header stays in place but is not updated.
                    if (!string.IsNullOrEmpty(res))
                    {
                        failbillNum_ = failbillNum_ + 1;
                        for (int ik = 0; ik < rows.Length; ik++)//失败
                        {
                            int index1 = newdt.Rows.IndexOf(rows[ik]);
                            newdt.Rows[index1]["导入结果信息"] = res;
                        }
                        BLLFactory<GarvoDex_BillRelation>.Instance.Delete(billInfo.ID);
                    }
                    else
                    {
                        billInfo.ExtendField2 = totalQty.ToString();
                        billInfo.ExtendField3 = totalAmount.ToString();
                        // The header is rewritten with the new totals. This path does not add to
                        // insertbillNum_.
                        BLLFactory<GarvoDex_Bill>.Instance.Update(billInfo, billInfo.ID);
                    }

                    #endregion
                }

            }
            #endregion

            // insertNum counts stored lines across all bills. failNum counts only rows that failed
            // the required-field check, not rows that threw, and failbillNum also includes rows
            // counted in the first pass for an empty bill number.
            insertNum = insertNum_;//实际导入货品数
            failNum = m;
            insertbillNum = insertbillNum_;//实际导入单据张数
            failbillNum = failbillNum_;
        }
        #endregion

        #region 验证Excel明细表并保存 - SynExcelBillRelation
        /// <summary>
        /// 验证Excel明细表并保存
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="dr2"></param>
        /// <param name="billId"></param>
        /// <param name="totalQty"></param>
        /// <param name="totalAmount"></param>
        /// <param name="newdt"></param>
        /// <param name="dt"></param>
        /// <param name="errmsg"></param>
        private void SynExcelBillRelation(int flag, DataRow[] dr2, string billId,
            out decimal totalQty, out decimal totalAmount, out DataTable newdt, DataTable dt, out string errmsg)
        {
            // Checks and stores the lines of one Excel bill. It uses the same required-field
            // checks, price derivation and tax split as SynExcelBill and reports failures through
            // errmsg and the result column. flag 0 inserts new lines, and any other flag updates
            // the lines found by bill ID and product code.
            PageGlobal pg = new PageGlobal();
            GlobalParameter gp = pg.GetGlobalParameter();
            errmsg= "";
            newdt = dt;
            if (!newdt.Columns.Contains("导入结果信息"))
                newdt.Columns.Add("导入结果信息", System.Type.GetType("System.String"));
            GarvoDex_BillRelationInfo billRelation = null;
            totalQty = 0;
            totalAmount = 0;
            // insertNum starts at 1 and advances only on the update path, so inserted lines all
            // take the current value as SortV.
            int insertNum = 1;
            for (int i = 0; i < dr2.Length; i++)
            {
                int index = newdt.Rows.IndexOf(dr2[i]);
                if ((string.IsNullOrEmpty(dr2[i]["商品编码*"].ToString()) || string.IsNullOrEmpty(dr2[i]["商品数量*"].ToString()) || string.IsNullOrEmpty(dr2[i]["含税金额*"].ToString())) || string.IsNullOrEmpty(dr2[i]["税率*（整数）"].ToString()))
                {
                    errmsg = "导入失败：必填项信息为空,";
                    newdt.Rows[index]["导入结果信息"] = "导入失败：必填项信息为空,";
                }
                else
                {
                    try
                    {
                        GarvoDex_ProductInfo pInfo = SynExcelProductWithBill(dr2[i]["商品编码*"].ToString(), dr2[i]);
                        // Unlike SynExcelBill, the insert path here stores the sheet's tax code
                        // and name as given and does not fall back to the product's values.
                        if (flag == 0 || pInfo == null)
                        {
                           
                                billRelation = new GarvoDex_BillRelationInfo();
                                billRelation.ID = GenerateId();
                                billRelation.BillID = billId;
                                billRelation.ProductCode = Convert.ToString(dr2[i]["商品编码*"]);
                                billRelation.PtypeId = "";
                                billRelation.ProductName = Convert.ToString(dr2[i]["商品全名"]).Replace(",", "");
                                billRelation.ExtendField1 = Convert.ToString(dr2[i]["商品全名"]).Replace(",", "");
                                billRelation.ProductSku = Convert.ToString(dr2[i]["规格"]).Replace(",", "");
                                billRelation.ExtendField4 = Convert.ToString(dr2[i]["型号"]).Replace(",", "");
                                billRelation.ProductUnit = Convert.ToString(dr2[i]["基本单位"]);
                                billRelation.ProductUnit = Convert.ToString(dr2[i]["基本单位"]);

                                billRelation.ProductNum = Convert.ToDecimal(dr2[i]["商品数量*"]);
                                billRelation.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr2[i]["含税单价"])) ? 0.0M : Convert.ToDecimal(dr2[i]["含税单价"]);
                                billRelation.AmountInDuty = Convert.ToDecimal(dr2[i]["含税金额*"]);
                                billRelation.DutyPercent = Convert.ToInt32(dr2[i]["税率*（整数）"]);
                                billRelation.ExtendField3 = Convert.ToString(dr2[i]["税收编码名称"]);//增加导入税收编码名称
                                billRelation.ProductDutyCode = Convert.ToString(dr2[i]["税收编码"]);//如果excel里有税库编码则导入
                            

                            //若含税单价为0则按金额/数量计算含税单价
                            if (billRelation.AmountInDuty != 0 && billRelation.ProductNum != 0 && billRelation.PriceInDuty == 0)
                                billRelation.PriceInDuty = billRelation.AmountInDuty / billRelation.ProductNum;
                            billRelation.CreateTime = DateTime.Now;
                            billRelation.ExtendField7 = pInfo.ExtendField7;
                            billRelation.ExtendField8 = pInfo.ExtendField9;

                            billRelation.SortV = insertNum;
                            if (billRelation.PriceInDuty == 0)
                            {

                                billRelation.ExtendField5 = "1";
                            }

                            totalQty += billRelation.ProductNum;
                            totalAmount += billRelation.AmountInDuty;
                            //换算
                            {
                                if (billRelation.DutyPercent > 0)
                                {
                                    decimal rate = (Convert.ToDecimal(billRelation.DutyPercent) / 100);
                                    decimal rate1 = 1 + rate;
                                    billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                                    billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                                    billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                                }
                                else
                                {
                                    decimal rate = 0;
                                    decimal rate1 = 1 + rate;
                                    billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                                    billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                                    billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                                }
                            }

                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billRelation);
                        }
                        else
                        {
                            // The update writes back by the line's own ID, and the line's product
                            // fields are replaced with the local product's data.
                            billRelation = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(billId, Convert.ToString(dr2[i]["商品编码*"]));
                            billRelation.PtypeId = "";
                            billRelation.ProductCode = pInfo.Code;
                            billRelation.ProductName = pInfo.Name.Replace(",", "");
                            billRelation.ProductSku = pInfo.Sku.Replace(",", "");
                            billRelation.ExtendField4 = pInfo.ExtendField4;
                            billRelation.ProductUnit = pInfo.Unit;
                            billRelation.ExtendField1 = pInfo.ExtendField1.Replace(",", "");
                            billRelation.ProductDutyCode = pInfo.DutyCode;
                            billRelation.ExtendField3 = pInfo.ExtendField3;
                            billRelation.ProductNum = Convert.ToDecimal(dr2[i]["商品数量*"]);
                            billRelation.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr2[i]["含税单价"])) ? 0.0M : Convert.ToDecimal(dr2[i]["含税单价"]);
                            billRelation.AmountInDuty = Convert.ToDecimal(dr2[i]["含税金额*"]);
                            billRelation.DutyPercent = Convert.ToInt32(dr2[i]["税率*（整数）"]);
                            //若含税单价为0则按金额/数量计算含税单价
                            if (billRelation.AmountInDuty != 0 && billRelation.ProductNum != 0 && billRelation.PriceInDuty == 0)
                                billRelation.PriceInDuty = billRelation.AmountInDuty / billRelation.ProductNum;
                            billRelation.CreateTime = DateTime.Now;
                            billRelation.ExtendField7 = pInfo.ExtendField7;
                            billRelation.ExtendField8 = pInfo.ExtendField9;

                            billRelation.SortV = insertNum;
                            if (billRelation.PriceInDuty == 0)
                            {

                                billRelation.ExtendField5 = "1";
                            }

                            totalQty += billRelation.ProductNum;
                            totalAmount += billRelation.AmountInDuty;
                            //换算
                            {
                                if (billRelation.DutyPercent > 0)
                                {
                                    decimal rate = (Convert.ToDecimal(billRelation.DutyPercent) / 100);
                                    decimal rate1 = 1 + rate;
                                    billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                                    billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                                    billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                                }
                                else
                                {
                                    decimal rate = 0;
                                    decimal rate1 = 1 + rate;
                                    billRelation.DutyNum = Math.Round(billRelation.AmountInDuty / rate1 * rate, 15);
                                    billRelation.PriceNoDuty = Math.Round(billRelation.PriceInDuty / rate1, 15);
                                    billRelation.AmountNoDuty = Math.Round(billRelation.AmountInDuty / rate1, 15);
                                }
                            }

                            BLLFactory<GarvoDex_BillRelation>.Instance.Update(billRelation, billRelation.ID);
                            insertNum++;
                        }
                        newdt.Rows[index]["导入结果信息"] = "导入成功";
                    }
                    catch (Exception e1)
                    {
                        errmsg = "导入失败：商品" + billRelation?.ProductName + "信息有误";
                        newdt.Rows[index]["导入结果信息"] = "导入失败：商品信息有误";
                    }
                }
            }
        }
        #endregion

        #region 通过Excel中商品编码，插入商品表 - SynExcelProductWithBill
        /// <summary>
        /// 通过Excel中商品编码，插入商品表
        /// </summary>
        /// <param name="productCode"></param>
        /// <param name="dataRow"></param>
        /// <returns></returns>
        private GarvoDex_ProductInfo SynExcelProductWithBill(string productCode, DataRow dataRow)
        {
            // Finds a local product by the Excel product code, or creates one from the row. It
            // then applies the sheet's tax code when the system knows it.
            PageGlobal pg = new PageGlobal();
            GlobalParameter gp = pg.GetGlobalParameter();
            GarvoDex_ProductInfo productInfo = BLLFactory<GarvoDex_Product>.Instance.FindByCode(productCode);

            string fullname = dataRow["商品全名"].ToString().Replace(",", "");
            string stand = dataRow["规格"].ToString().Replace(",", "");
            string stype = dataRow["型号"].ToString().Replace(",", "");

            // The customer info read here supplies IsCPYEnterprise, which decides how tax codes
            // starting with Portal.gc.CPYStr are stored.
            PageSaleInformation ps = new PageSaleInformation();
            DataCustomerInfo dc = ps.GetCustomerInfo();

            if (productInfo == null)
            {
                productInfo = new GarvoDex_ProductInfo();
                productInfo.ID = GenerateId();
                productInfo.TypeId = "";
                productInfo.Code = dataRow["商品编码*"].ToString();
                productInfo.Name = gp.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(fullname) > 86 ? TextUnit.CutByteString(fullname, 86) : fullname) : (System.Text.Encoding.Default.GetByteCount(fullname) > 100 ? TextUnit.CutByteString(fullname, 100) : fullname);
                productInfo.Sku = System.Text.Encoding.Default.GetByteCount(stand) > 40 ? TextUnit.CutByteString(stand, 40) : stand;
                productInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(stype) > 40 ? TextUnit.CutByteString(stype, 40) : stype;
                productInfo.Unit = dataRow["基本单位"].ToString();
                productInfo.ExtendField1 = fullname;//全称必须在备注2中显示
                productInfo.CreateTime = DateTime.Now;
                //按照系统匹配税收编码
                string dCode = dataRow["税收编码"].ToString();//商品编码需要税下编码
                // A tax code is applied only when it is non-empty and Portal.gc.getDutyCodeName
                // returns a name for it. An unknown code leaves the product's tax fields
                // unchanged.
                if (!string.IsNullOrEmpty(dCode))
                {
                    string dName = Portal.gc.getDutyCodeName(dCode);
                    if (!string.IsNullOrEmpty(dName))
                    {
                        // When the enterprise flag is not "1" and the code starts with CPYStr, the
                        // fixed code and name given on these lines are stored instead of the
                        // sheet's code.
                        if (dc.IsCPYEnterprise != "1" && dCode.StartsWith(Portal.gc.CPYStr))
                        {
                            productInfo.DutyCode = "1070101990000000000";//系统其他石油制品
                            productInfo.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            productInfo.DutyCode = dCode;
                            productInfo.ExtendField3 = dName;
                        }
                    }
                }
                BLLFactory<GarvoDex_Product>.Instance.Insert(productInfo);
            }
            else
            {
                // In this branch the changes are made on the returned object only. Nothing here
                // calls Update, so callers see the refreshed values but the product table keeps
                // its previous ones.
                productInfo.TypeId = "";
                productInfo.Code = dataRow["商品编码*"].ToString();
                if (!string.IsNullOrEmpty(dataRow["商品全名"].ToString()))
                {
                    productInfo.ExtendField1 = dataRow["商品全名"].ToString().Replace(",", "");
                    productInfo.Name = gp.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(fullname) > 86 ? TextUnit.CutByteString(fullname, 86) : fullname) : (System.Text.Encoding.Default.GetByteCount(fullname) > 100 ? TextUnit.CutByteString(fullname, 100) : fullname);
                }
                if (gp.FlagEnableSyncSku.Equals("1"))
                {
                    productInfo.Sku = System.Text.Encoding.Default.GetByteCount(stand) > 40 ? TextUnit.CutByteString(stand, 40) : stand;
                }
                if (gp.FlagEnableSyncType.Equals("1"))
                {
                    productInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(stype) > 40 ? TextUnit.CutByteString(stype, 40) : stype;
                }
                if (!string.IsNullOrEmpty(dataRow["基本单位"].ToString())) productInfo.Unit = dataRow["基本单位"].ToString();
                productInfo.CreateTime = DateTime.Now;
                //按照系统匹配税收编码
                string dCode = dataRow["税收编码"].ToString();//商品编码需要税下编码
                if (!string.IsNullOrEmpty(dCode))
                {
                    string dName = Portal.gc.getDutyCodeName(dCode);
                    if (!string.IsNullOrEmpty(dName))
                    {
                        if (dc.IsCPYEnterprise != "1" && dCode.StartsWith(Portal.gc.CPYStr))
                        {
                            productInfo.DutyCode = "1070101990000000000";//系统其他石油制品
                            productInfo.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            productInfo.DutyCode = dCode;
                            productInfo.ExtendField3 = dName;
                        }
                    }
                }
            }
            return productInfo;
        }
        #endregion

        #region 通过Excel中客户编码 查询更新客户表 - SynExcelCustomerWithBill
        /// <summary>
        /// <para> 客户同步 </para>
        /// </summary>
        /// <param name="dr"> DataRow </param>
        /// <returns></returns>
        private GarvoDex_CustomerInfo SynExcelCustomerWithBill(string UserCode, DataRow[] dr)
        {
            // Finds a local customer by code, or creates one from the first row of the bill. A new
            // customer gets an empty TypeId and short name, and its details come from the sheet.
            PageGlobal pg = new PageGlobal();
            GlobalParameter gp = pg.GetGlobalParameter();

            GarvoDex_CustomerInfo customerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(UserCode);
            if (customerInfo == null)
            {
                string res = "";
                customerInfo = new GarvoDex_CustomerInfo();
                customerInfo.ID = GenerateId();
                customerInfo.TypeId = "";
                customerInfo.Code = dr[0]["客户编码*"].ToString();
                customerInfo.Name = dr[0]["客户全名"].ToString();
                customerInfo.SimpleN = "";
                customerInfo.DutyNo = dr[0]["税号"].ToString();
                customerInfo.Address = dr[0]["地址电话"].ToString();
                customerInfo.BankAccount = dr[0]["银行账号"].ToString();
                customerInfo.ExtendField1 = dr[0]["客户全名"].ToString();
                customerInfo.CreateTime = DateTime.Now;
                BLLFactory<GarvoDex_Customer>.Instance.Insert(customerInfo);
            }
            else
            {
                customerInfo.TypeId = "";
                customerInfo.Code = dr[0]["客户编码*"].ToString();
                customerInfo.ExtendField1 = dr[0]["客户全名"].ToString();
                customerInfo.SimpleN = "";
                // For an existing customer, tax number, address and bank are replaced only by
                // non-empty cells. As with products, these changes stay on the returned object,
                // because this branch makes no Update call.
                if (!string.IsNullOrEmpty(dr[0]["税号"].ToString())) customerInfo.DutyNo = dr[0]["税号"].ToString();
                if (!string.IsNullOrEmpty(dr[0]["地址电话"].ToString()))  customerInfo.Address = dr[0]["地址电话"].ToString();
                if (!string.IsNullOrEmpty(dr[0]["银行账号"].ToString())) customerInfo.BankAccount = dr[0]["银行账号"].ToString();
                customerInfo.CreateTime = DateTime.Now;
            }
            return customerInfo;
        }
        #endregion

        #region GetGjpCustomer 获取客户信息
        /// <summary>
        /// 获取客户信息
        /// </summary>
        /// <returns></returns>
        public override DataTable GetGjpCustomer()
        {
            // Copies every source customer from SQLB1_1 into a four-column table of full name,
            // type id, code and pinyin code, filled by position.
            string sa = "单位全名"; string sb = "TypeID"; string sc = "单位编码"; string sd = "单位拼音码";
            DataTable targetDt = DataTableHelper.CreateTable(string.Format("{0},{1},{2},{3}", sa, sb, sc, sd));

            string strOleSql = string.Empty;
            strOleSql = Portal.gc.AccounBook.SQLB1_1;
            DataSet ds = ExecQuery(strOleSql);

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                targetDt.Rows.Add(dr["fullname"].ToString(), dr["typeid"].ToString(), dr["usercode"].ToString(), dr["pycode"].ToString());
            }

            return targetDt;
        }
        #endregion

        #region SynchroCustomer 同步客户信息
        /// <summary>
        /// 同步客户信息
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="totalNum"></param>
        /// <param name="insertNum"></param>
        /// <param name="modifyNum"></param>
        public override void SynchroCustomer(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            // Merges every source customer from SQLB1_1 into the local table by usercode. Missing
            // customers are inserted and found ones updated, under the same FlagEnableSyscCustomer
            // rule as SynchroCustomerWithBill.
            PageGlobal pg = new PageGlobal();
            GlobalParameter gp = pg.GetGlobalParameter();

            string strOleSql = string.Empty;
            strOleSql = Portal.gc.AccounBook.SQLB1_1;
            DataSet ds = ExecQuery(strOleSql);
            totalNum = ds.Tables[0].Rows.Count;
            double t = 1;
            // t is the percentage per customer: 200 customers give 0.5, and the progress after row
            // j is Convert.ToInt32(0.5 * j).
            if (totalNum > 0) t = 100 * (1 / (double)totalNum);

            #region 开始循环客户... ...
            DataTableReader dtr = ds.CreateDataReader();
            GarvoDex_CustomerInfo customerInfo = null;
            int insertNum_ = 0, modifyNum_ = 0, j = 1;
            while (dtr.Read())
            {
                customerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(dtr["usercode"].ToString());
                if (customerInfo == null)
                {
                    customerInfo = new GarvoDex_CustomerInfo();
                    customerInfo.ID = GenerateId();
                    customerInfo.TypeId = dtr["typeid"].ToString();
                    customerInfo.Code = dtr["usercode"].ToString();
                    customerInfo.Name = dtr["fullname"].ToString();
                    customerInfo.SimpleN = dtr["pycode"].ToString();
                    customerInfo.DutyNo = dtr["TaxNumber"].ToString();
                    customerInfo.Address = (dtr["TelAndAddress"].ToString() + "  " + dtr["tel1"].ToString()).Trim();
                    customerInfo.BankAccount = (dtr["BankName"].ToString() + "  " + dtr["BankAndAcount"].ToString()).Trim();
                    customerInfo.ExtendField1 = dtr["fullname"].ToString();
                    customerInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Insert(customerInfo);
                    insertNum_++;
                }
                else
                {
                    customerInfo.TypeId = dtr["typeid"].ToString(); //20190522更新typeid
                    customerInfo.Code = dtr["usercode"].ToString(); //20190522更新usercode
                    customerInfo.SimpleN = dtr["pycode"].ToString();//20190522更新pycode
                    // Without the flag set to "1", an existing customer keeps its local name, tax
                    // number, address and bank. Only the identifying fields and ExtendField1
                    // follow the source.
                    if (gp.FlagEnableSyscCustomer.Equals("1"))//同步客户资料
                    {
                        customerInfo.DutyNo = dtr["TaxNumber"].ToString();
                        customerInfo.Address = (dtr["TelAndAddress"].ToString() + "  " + dtr["tel1"].ToString()).Trim();
                        customerInfo.BankAccount = (dtr["BankName"].ToString() + "  " + dtr["BankAndAcount"].ToString()).Trim();
                        customerInfo.Name = dtr["fullname"].ToString();
                    }
                    customerInfo.ExtendField1 = dtr["fullname"].ToString();
                    customerInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Update(customerInfo, customerInfo.ID);
                    modifyNum_++;
                }
                int intPBValue = Convert.ToInt32(t * j);
                worker.ReportProgress(intPBValue);

                j = j + 1;
            }
            insertNum = insertNum_;
            modifyNum = modifyNum_;
            #endregion
        }
        #endregion

        #region 获取系统商品列表 - SynchroProduct
        /// <summary>
        /// 商品同步
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="totalNum"></param>
        /// <param name="insertNum"></param>
        /// <param name="modifyNum"></param>
        public override void SynchroProduct(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            // Merges every source product from SQLC1_1 into the local table by UserCode. It
            // applies the same comma stripping, byte limits and per-field flags as
            // SynchroProductWithBill, and counts inserts and updates separately.
            PageGlobal pg = new PageGlobal();
            GlobalParameter gp = pg.GetGlobalParameter();

            string strOleSql = string.Empty;
            strOleSql = Portal.gc.AccounBook.SQLC1_1;
            DataSet ds = ExecQuery(strOleSql);
            totalNum = ds.Tables[0].Rows.Count;
            double t = 1;
            if (totalNum > 0) t = 100 * (1 / (double)totalNum);

            #region 开始循环商品... ...
            DataTableReader dtr = ds.CreateDataReader();
            GarvoDex_ProductInfo productInfo = null;
            int insertNum_ = 0, modifyNum_ = 0, j = 1;
            while (dtr.Read())
            {
                productInfo = BLLFactory<GarvoDex_Product>.Instance.FindByCode(dtr["UserCode"].ToString());
                string fullname = dtr["FullName"].ToString().Replace(",", "");
                string stand = dtr["Standard"].ToString().Replace(",", "");
                string stype = dtr["Type"].ToString().Replace(",", "");
                if (productInfo == null)
                {
                    productInfo = new GarvoDex_ProductInfo();
                    productInfo.ID = GenerateId();
                    productInfo.TypeId = dtr["typeid"].ToString();
                    productInfo.Code = dtr["UserCode"].ToString();
                    productInfo.Name = gp.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(fullname) > 86 ? TextUnit.CutByteString(fullname, 86) : fullname) : (System.Text.Encoding.Default.GetByteCount(fullname) > 100 ? TextUnit.CutByteString(fullname, 100) : fullname);
                    productInfo.SimpleN =dtr["PyCode"].ToString();
                    productInfo.Sku = System.Text.Encoding.Default.GetByteCount(stand) > 40 ? TextUnit.CutByteString(stand, 40) : stand;
                    productInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(stype) > 40 ? TextUnit.CutByteString(stype, 40) : stype;
                    productInfo.Unit = dtr["Unit1"].ToString();
                    productInfo.ExtendField1 = fullname;
                    productInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Insert(productInfo);
                    insertNum_++;
                }
                else
                {
                    productInfo.TypeId = dtr["typeid"].ToString(); ;
                    productInfo.Code = dtr["UserCode"].ToString();
                    productInfo.ExtendField1 = fullname;
                    if (gp.FlagEnableSyncProductName.Equals("1"))
                    {
                        productInfo.Name = gp.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(fullname) > 86 ? TextUnit.CutByteString(fullname, 86) : fullname) : (System.Text.Encoding.Default.GetByteCount(fullname) > 100 ? TextUnit.CutByteString(fullname, 100) : fullname);
                    }
                    productInfo.SimpleN = dtr["PyCode"].ToString();
                    if (gp.FlagEnableSyncSku.Equals("1"))
                    {
                        productInfo.Sku = System.Text.Encoding.Default.GetByteCount(stand) > 40 ? TextUnit.CutByteString(stand, 40) : stand;
                    }
                    if (gp.FlagEnableSyncType.Equals("1"))
                    {
                        productInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(stype) > 40 ? TextUnit.CutByteString(stype, 40) : stype;
                    }
                    productInfo.Unit = dtr["Unit1"].ToString();
                    productInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Update(productInfo, productInfo.ID);
                    modifyNum_++;
                }
                int intPBValue = Convert.ToInt32(t * j);
                worker.ReportProgress(intPBValue);

                j = j + 1;
            }
            insertNum = insertNum_;
            modifyNum = modifyNum_;
            #endregion
        }
        #endregion

        #region GetProductCategory 获取商品类别信息
        /// <summary>
        /// 获取商品类别信息
        /// </summary>
        /// <returns></returns>
        public override DataTable GetProductCategory()
        {
            // Returns the first table of the category query as it is, so its columns are whatever
            // SQLD1_1 selects.
            string strOleSql = Portal.gc.AccounBook.SQLD1_1;
            DataSet ds = ExecQuery(strOleSql);
            return ds.Tables[0];
        }
        #endregion

        #region 回写单据 - ReWriteGjp
        /// <summary>
        /// Writes invoice number, code and date back to the source bill through the SQLF1_1
        /// template. The five values fill {0} to {4} in the order sale number, invoice number,
        /// invoice code, invoice date and bill type, with quotes doubled by SqlLiteral.
        /// </summary>
        public override void ReWriteGjp(string SaleNo, string InvoiceNo, string InvoiceCode, string InvoiceDate, string billType)
        {
            string sql = string.Format(Portal.gc.AccounBook.SQLF1_1, SqlLiteral(SaleNo), SqlLiteral(InvoiceNo), SqlLiteral(InvoiceCode), SqlLiteral(InvoiceDate), SqlLiteral(billType));

            ExecOperation(sql);
        }
        #endregion

    }
}

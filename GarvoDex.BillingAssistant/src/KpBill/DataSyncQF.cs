/*
 * Copies bills, customers and products from an accounting database into the local invoicing
 * tables, and imports bills from a spreadsheet-shaped DataTable into the same tables. Source
 * queries come from SQL templates on Portal.gc.AccounBook and run through ExecQuery. Each result
 * row is matched to a local record by code or sale number, then inserted or updated through
 * BLLFactory. BuilderSql stores the selected bill type in the billtype field, and GetBillData,
 * SynchroBill and SynchroCustomerWithBill read that field, so BuilderSql has to run first in each
 * of those paths. SynchroBill calls SynchroCustomerWithBill and SynchroBillRelation, which calls
 * SynchroProductWithBill for each detail line; SynExcelBill follows the same shape with
 * SynExcelCustomerWithBill and SynExcelProductWithBill, and ReWriteGjp writes invoice data back to
 * the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using GarvoDex.BillingAssistant;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.UI.KpBill;
using System.ComponentModel;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.BillingAssistant.UI.Other;
using WHC.Framework.ControlUtil;
using WHC.Framework.Commons;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// Implements the sync operations as overrides of BaseDataSync, using its ExecQuery,
    /// ExecOperation, BillType and strVer members. The progress passed to
    /// BackgroundWorker.ReportProgress is a percentage of a row count, computed as 100 divided by
    /// the count and multiplied by the number of items handled so far.
    /// </summary>
    public class DataSyncQF : BaseDataSync
    {
        /// <summary>
        /// Holds the first item of BillImportPara.BillType, as stored by BuilderSql. It keeps its
        /// value between calls, and the column choices and customer key below branch on whether it
        /// equals BillType[8] or BillType[3].
        /// </summary>
        private string billtype = string.Empty;
        public DataSyncQF() : base()
        { }
        
        /// <summary>
        /// Turns the import parameters into one source query. The matched bill type picks the table
        /// and kind codes for SQLA1_1 placeholders {1} and {4}; the escaped customer and the date
        /// range fill {0}, {2} and {3}. A type that matches none of the branches keeps the defaults
        /// "-1" and "0".
        /// </summary>
        private string BuilderSql(BillImportPara billImportPara)
        {
            // Reset on every call so that an empty BillType does not reuse the value left by the
            // previous call.
            billtype = "";
            if (!string.IsNullOrEmpty(billImportPara.BillType))
            {
                // Only the first comma-separated item counts, so a BillType of "X,Y" selects the
                // branch for "X".
                string[] arr = billImportPara.BillType.Split(',');
                billtype = arr[0];
            }

            string billTable = "-1";
            string vchKind = "0";
            // BillType[0] and BillType[1] share table code 11 and differ only in the kind code, 0
            // versus 1.
            if (billtype.Equals(this.BillType[0]))
            {
                billTable = "11";
                vchKind = "0";
            }
            else if (billtype.Equals(this.BillType[1]))
            {
                billTable = "11";
                vchKind = "1";
            }
            else if (billtype.Equals(this.BillType[6]))
            {
                billTable = "704";
                vchKind = "0";
            }
            else if (billtype.Equals(this.BillType[3]))
            {
                billTable = "45";
                vchKind = "0";
            }
            // The SQLA1_1 text is built for every type. For BillType[8] it is then replaced, so
            // that type ignores the table and kind codes.
            string sql = string.Format(Portal.gc.AccounBook.SQLA1_1,
                                                                                                            EscapeQuote(billImportPara.Customer),
                                                                                                            billTable,
                                                                                                            EscapeQuote(billImportPara.DateFrom),
                                                                                                            EscapeQuote(billImportPara.DateTo),
                                                                                                            vchKind); 
            // SQLA9_1 takes only three placeholders: customer, date from and date to.
            if (billtype.Equals(this.BillType[8]))
            {
                sql = string.Format(Portal.gc.AccounBook.SQLA9_1,
                                                                                                          EscapeQuote(billImportPara.Customer),
                                                                                                          EscapeQuote(billImportPara.DateFrom),
                                                                                                          EscapeQuote(billImportPara.DateTo)); 
            }
            return sql;
        }

        /// <summary>
        /// Builds a preview of source bills that are not yet stored locally. Source rows are
        /// filtered by comment and explain substrings, and by excluding every BillCode already
        /// saved as a local SaleNo. Each surviving row is then resolved to a customer and copied
        /// into seven fixed columns of a new table named Datas.
        /// </summary>
        public override DataTable GetBillData(BillImportPara billImportPara)
        {
            string sql = BuilderSql(billImportPara);

            // BuilderSql runs first because it also sets billtype, which every branch below reads.
            DataSet ds = ExecQuery(sql);
            DataTable sourcedt = ds.Tables[0];
            // The result is a new table, so the source rows are never handed to the caller
            // directly.
            DataTable dt = new DataTable("Datas");

            DataColumn dc = null;
            dc = dt.Columns.Add("单据编号", Type.GetType("System.String")); //0
            dc = dt.Columns.Add("开票名称", Type.GetType("System.String")); //1
            dc = dt.Columns.Add("单位全名", Type.GetType("System.String")); //2
            // The amount column is typed decimal. The string values assigned to it later are
            // converted to decimal when they are stored.
            dc = dt.Columns.Add("金额", Type.GetType("System.Decimal")); //3
            dc = dt.Columns.Add("时间", Type.GetType("System.String"));// 4
            dc = dt.Columns.Add("摘要", Type.GetType("System.String"));// 5
            dc = dt.Columns.Add("备注", Type.GetType("System.String"));// 6 
            // Only BillType[8] queries can lack an explain column here. Adding one with an empty
            // default keeps the explain LIKE filter below a valid expression.
            if (billtype.Equals(this.BillType[8]))
            {
                if (!sourcedt.Columns.Contains("explain"))
                {
                    DataColumn explain = new DataColumn("explain", typeof(string));
                    explain.DefaultValue = "";
                    sourcedt.Columns.Add(explain);
                }
            }
            // This is DataTable filter syntax, where a quote is also escaped by doubling it. With
            // an empty Comment and an empty Explain, each pattern reduces to '%%'.
            string query= "comment like '%" + EscapeQuote(billImportPara.Comment) + "%' AND explain like '%" + EscapeQuote(billImportPara.Explain) +"%'";
            // Every locally stored bill is loaded so its sale number can be excluded. For example,
            // stored SaleNos A1 and B2 produce the clause BillCode NOT IN ('A1','B2').
            List<GarvoDex_BillInfo> localdt = BLLFactory<GarvoDex_Bill>.Instance.GetAll();
            string ids = string.Join(",", localdt.Select(o => "'"+EscapeQuote(o.SaleNo)+"'"));
            // The clause is added only when at least one local bill exists, because an empty list
            // would leave NOT IN () in the expression.
            if (localdt.Count>0)
            {
                query = query + " AND BillCode NOT IN ("+ids+")";
            }
            
            // The result holds references to rows of sourcedt, so changes made to those rows below
            // act on the source table itself.
            DataRow[] drs = sourcedt.Select(query);
            // A non-blank BillFrom replaces the result with a plain BillCode substring match over
            // the whole source table. In that case the comment, explain and already-imported
            // conditions above do not apply.
            if (!string.IsNullOrEmpty(billImportPara.BillFrom))
            {
                if (billImportPara.BillFrom.Trim().Length > 0)
                {  
                    drs =sourcedt.Select("BillCode  like '%" + EscapeQuote(billImportPara.BillFrom.Trim()) + "%'"); 
                }
            }
            // Each selected source row becomes one output row. The customer lookups below run one
            // query per row.
            foreach (DataRow dr in drs)
            {
                string brec = "";
                // For BillType[8] with the strVer value tested here, the counterparty reference is
                // read from billindex by BillID. If several rows come back, the last BRec wins. If
                // none come back, brec stays empty and the row's btypeid is used instead.
                if (billtype.Equals(this.BillType[8]) && strVer== "QX9.0")
                {
                    string sqlIndex = string.Format("select BRec from billindex where billId={0} ", dr["BillID"]);
                    DataSet myDs = ExecQuery(sqlIndex);
                    DataTableReader r = myDs.CreateDataReader();                     
                    while (r.Read())
                    {
                        brec =Convert.ToString( r["BRec"]);
                    }
                }

                // The row is built unattached and is added to dt only after every column is set.
                DataRow dtRow = dt.NewRow(); 
                dtRow["单据编号"] = Convert.ToString(dr["BillCode"]);
                // Starts with the raw reference, brec or btypeid. It is overwritten with the local
                // customer's ExtendField1 only when a customer is found or synced below.
                dtRow["单位全名"] = billtype.Equals(this.BillType[8]) ? (string.IsNullOrEmpty(brec) ? Convert.ToString(dr["btypeid"]) : brec) : Convert.ToString(dr["brec"]);

                // The btype lookup uses the same key as the line above: rec when a brec is known,
                // otherwise typeid for BillType[8]; other types use the row's brec column.
                DataSet returnDs1 = billtype.Equals(this.BillType[8]) ? (!string.IsNullOrEmpty(brec) ? ExecQuery("select * from btype where rec='" + EscapeQuote(brec) + "'") : ExecQuery("select * from btype where typeid='" + EscapeQuote(Convert.ToString(dr["btypeid"])) + "'")) : ExecQuery("select * from btype where rec='" + EscapeQuote(dr["brec"].ToString()) + "'");

                DataTableReader r1 = returnDs1.CreateDataReader();
                // Only the first btype match is used. With no match, the invoice name stays empty
                // and the company column keeps the raw reference.
                if (r1.Read())
                {

                    // A local customer is matched by TypeID first. The heavier
                    // SynchroCustomerWithBill, which inserts or updates the local customer, runs
                    // only when none is found, and it can still return null when the source has no
                    // matching record.
                    GarvoDex_CustomerInfo info = BLLFactory<GarvoDex_Customer>.Instance.FindByTypeId(Convert.ToString(r1["TypeID"]));
                    if (info == null) info = SynchroCustomerWithBill(billtype.Equals(this.BillType[8]) ? (string.IsNullOrEmpty(brec) ? Convert.ToString(dr["btypeid"]) : brec) : Convert.ToString(dr["brec"]));
                    if (info != null)
                    {
                        dtRow["开票名称"] = info.Name;
                        dtRow["单位全名"] = info.ExtendField1;
                    }

                }
                // For BillType[3] the sign of TotalMoney is flipped in the source row before
                // copying, so 150 becomes -150.
                if (billtype.Equals(this.BillType[3])) dr["TotalMoney"] = -Convert.ToDecimal(dr["TotalMoney"]);
                // BillType[8] rows report InvoiceTotal and leave the remark empty. Other types
                // report TotalMoney and their explain text.
                dtRow["金额"] = billtype.Equals(this.BillType[8]) ? Convert.ToString(dr["InvoiceTotal"]) : Convert.ToString(dr["TotalMoney"]);
                dtRow["时间"] = Convert.ToString(dr["BillDate"]);
                dtRow["摘要"] = Convert.ToString(dr["Comment"]);
                dtRow["备注"] = billtype.Equals(this.BillType[8]) ? "" : Convert.ToString(dr["explain"]);


                dt.Rows.Add(dtRow);
            }     

            return dt;
        }


        /// <summary>
        /// Saves the bills the user selected. The full source query runs again, but only rows whose
        /// BillCode appears in BillSaleNoList are processed. For each such row the customer is
        /// synced, the bill header is inserted or, while its Status is still 0, refreshed, and its
        /// detail lines are rebuilt by SynchroBillRelation. The out values report bills inserted
        /// and modified, plus the detail-line totals summed over those bills.
        /// </summary>
        public override void SynchroBill(BillImportPara billImportPara, BackgroundWorker worker, out int totalbillNum, out int insertbillNum, out int modifybillNum, out int totalSumNum, out int insertSumNum)
        {
            // BuilderSql must run before the loop, because it sets billtype, which the brec logic
            // and SynchroCustomerWithBill read.
            string sql = BuilderSql(billImportPara);
          

            DataSet ds = ExecQuery(sql);
            // The explain column is added when missing so that ExtendField5 can read r["explain"]
            // for every bill type.
            if (!ds.Tables[0].Columns.Contains("explain"))
            {
                DataColumn explain = new DataColumn("explain", typeof(string));
                explain.DefaultValue = "";
                ds.Tables[0].Columns.Add(explain);
            }
         

            // The progress step starts at 1 percent per bill and changes once a processed bill
            // reports its detail lines.
            double intervalV = 1;


            // The reader walks the first table of ds, the same table the explain column was added
            // to.
            DataTableReader r = ds.CreateDataReader();
            GarvoDex_BillInfo info = null;
            int insertbillsqlNum = 0;
            int modifybillsqlNum = 0;
            int progressBarindex = 1;

            int totalSum, insertSum;
            // The summed counters start at zero. totalSum and insertSum are out targets that
            // SynchroBillRelation overwrites for each bill it handles.
            insertSumNum=totalSumNum= totalSum = insertSum = 0;
            decimal totalqty, totalamt;
            totalqty = totalamt = 0;
            while (r.Read())
            {
                // Rows not in the selection are skipped and do not advance the progress index.
                if (billImportPara.BillSaleNoList.Contains(r["BillCode"].ToString()))
                {
                    string brec = "";
                    // The counterparty lookup here works the same way as the one in GetBillData,
                    // so both paths resolve the same customer key for a given bill.
                    if (billtype.Equals(this.BillType[8]) && strVer == "QX9.0")
                    {
                        string sqlIndex = string.Format("select BRec from billindex where billId={0} ", r["BillID"]);
                        DataSet myDs = ExecQuery(sqlIndex);
                        DataTableReader dr = myDs.CreateDataReader();
                       
                        while (dr.Read())
                        {
                            brec = Convert.ToString(dr["BRec"]);
                        }
                    }
                    // The customer is synced before the bill lookup, so the local customer is
                    // refreshed even when the bill's Status later blocks the header update.
                    GarvoDex_CustomerInfo cusinfo = SynchroCustomerWithBill(billtype.Equals(this.BillType[8]) ? (string.IsNullOrEmpty(brec) ? Convert.ToString(r["btypeid"]) : brec) : Convert.ToString(r["brec"]));

                    // Bills are matched by sale number alone. A new bill gets a fresh ID from
                    // GenerateId and the placeholder "-" for Type, Payee and Reviewer.
                    info = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(r["BillCode"].ToString());
                    if (info == null)
                    {
                        info = new GarvoDex_BillInfo();
                        info.ID = GenerateId();
                        info.SaleNo = r["BillCode"].ToString();
                        info.Status = 0;
                        info.Type = "-";
                        if (cusinfo != null)
                        {
                            info.BtypeId = cusinfo.TypeId;
                            info.CustomerName = cusinfo.Name;
                            info.CustomerInfo = cusinfo.Address;
                            info.CustomerDutyNo = cusinfo.DutyNo;
                            info.CustomerBank = cusinfo.BankAccount;
                            info.ExtendField1 = cusinfo.ExtendField1;
                        }
                        info.Payee = "-";
                        info.Reviewer = "-";
                        info.CreateTime = DateTime.Now;
                        // The detail key is passed as "BillId,billtype", for example "1023,11".
                        // SynchroBillRelation splits it back into FID and vchkind. Its quantity
                        // and amount totals become ExtendField2 and ExtendField3.
                        SynchroBillRelation(null, r["BillId"].ToString() + "," + r["billtype"].ToString(), info.ID, out totalSum, out insertSum,out totalqty,out totalamt);
                        
                        info.ExtendField2 = totalqty.ToString();
                        info.ExtendField3 = totalamt.ToString();
                        info.ExtendField5 = r["explain"].ToString();
                        // The bill query template must return a column named 时间 for this read to
                        // work.
                        info.ExtendField12 = r["时间"].ToString();
                        // The header is inserted after its lines, and those lines already carry
                        // info.ID as their BillID.
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(info);
                        insertbillsqlNum++;
                        totalSumNum += totalSum; insertSumNum += insertSum;
                    }
                    else
                    {
                        // An existing bill is refreshed only while its Status is 0. Any other
                        // status leaves the stored bill and its lines untouched, changes neither
                        // bill counter, and leaves totalSum at the previous bill's value.
                        if( info.Status == 0)
                        { 
                        info.SaleNo = r["BillCode"].ToString();
                        info.Status = 0;
                        info.Type = "-";
                        if (cusinfo != null)
                        {
                            info.BtypeId = cusinfo.TypeId;
                            info.CustomerName = cusinfo.Name;
                            info.CustomerInfo = cusinfo.Address;
                            info.CustomerDutyNo = cusinfo.DutyNo;
                            info.CustomerBank = cusinfo.BankAccount;
                            info.ExtendField1 = cusinfo.ExtendField1;
                        }
                        info.Payee = "-";
                        info.Reviewer = "-";
                        info.CreateTime = DateTime.Now;

                        // The old detail lines are deleted first, so running the sync again on the
                        // same bill replaces its lines instead of adding a second set.
                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID = '{0}' ", info.ID));

                        SynchroBillRelation(null, r["BillId"].ToString() + "," + r["billtype"].ToString(), info.ID, out totalSum, out insertSum, out totalqty, out totalamt);
                        info.ExtendField2 =totalqty.ToString();
                        info.ExtendField3 = totalamt.ToString();
                        info.ExtendField5 = r["explain"].ToString();
                        info.ExtendField12 = r["时间"].ToString();
                        // The ID is unchanged, so existing relation rows and the new ones both
                        // point at this header.
                        BLLFactory<GarvoDex_Bill>.Instance.Update(info, info.ID);
                        modifybillsqlNum++;
                        totalSumNum += totalSum; insertSumNum += insertSum;
                            }
                    }

                    // The step is 100 divided by the number of detail lines in the bill just
                    // handled, and it is multiplied by the number of processed bills. For example,
                    // when a bill has 4 lines the step is 25, so the third processed bill reports
                    // 75.
                    if (totalSum > 0) intervalV = 100 * (1 / (double)totalSum);

                    int nowValue = Convert.ToInt32(intervalV * progressBarindex);
                    worker.ReportProgress(nowValue);


                    progressBarindex++;
                }
            }

            // totalbillNum counts only bills that were inserted or modified, not every selected
            // bill.
            totalbillNum = insertbillsqlNum + modifybillsqlNum;
            insertbillNum = insertbillsqlNum;
            modifybillNum = modifybillsqlNum;


        }

        /// <summary>
        /// Builds a hexadecimal ID from a new Guid and the clock. Each of the Guid's 16 bytes
        /// contributes a factor of byte+1, so a zero byte multiplies by 1 instead of zeroing the
        /// product. In C#'s default unchecked context, the long product wraps on overflow.
        /// DateTime.Now.Ticks is then subtracted and the result is formatted with {0:x}: a value of
        /// 255 prints as "ff", and a negative result prints as its 16-digit two's-complement hex.
        /// </summary>
        private string GenerateId()
        {
            long i = 1;
            byte[] btGuid = Guid.NewGuid().ToByteArray();
            foreach (byte j in btGuid)
            {
                i *= ((int)j + 1);
            }
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted literal, either in SQL text or
        /// in a DataTable filter; for example, a'b becomes a''b. Values are first turned into text
        /// with Convert.ToString, so non-string arguments such as DataRow cells are accepted.
        /// </summary>
        private static string EscapeQuote(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Reads the detail lines of one source bill and inserts a local relation row for each line
        /// whose product can be synced. vchCode must have the form "id,kind"; any other shape
        /// leaves FID at "0" and the kind empty. Kinds 11 and 45 share SQLA1_2, kind 6 runs the
        /// Gp_OpenBill procedure, and 704 and 408 each use their own template. totalNum counts
        /// every returned line, insertNum only the inserted ones.
        /// </summary>
        public override void SynchroBillRelation(DataRow[] drs, string vchCode, string billId, out int totalNum, out int insertNum,out decimal totalQty, out decimal totalAmount)
        {
            totalQty = 0;
            totalAmount = 0;
          
            totalNum = 0;
            insertNum = 0;

              string[] arrvchcode = vchCode.Split(',');
                string FID = "0";
                string vchkind = "";
                // Exactly two parts are required. "1023" alone or "1023,11,x" keeps the defaults.
                if (arrvchcode.Length == 2)
                {
                    FID = arrvchcode[0];
                    vchkind = arrvchcode[1];
                }

                string sql = string.Empty;

                switch (vchkind)
                {
                    case "11":
                    case "45":
                        sql = string.Format(Portal.gc.AccounBook.SQLA1_2, FID, vchkind);
                        break;
                    case "6":
                        sql = string.Format("exec Gp_OpenBill {0},{1},'BuyBill',0", FID, vchkind);
                        break;
                    case "704":
                        sql = string.Format(Portal.gc.AccounBook.SQLA7_2, FID,vchkind);
                        break;
                    case "408":
                        sql = string.Format(Portal.gc.AccounBook.SQLA9_2, FID, vchkind);
                        break;
                }   

                // Only the first result table is read, for both the count and the rows.
                DataSet myDs = ExecQuery(sql);
                // The count is taken before any line is skipped, so it can exceed insertNum.
                totalNum = myDs.Tables[0].Rows.Count;

                DataTableReader r = myDs.CreateDataReader();
                GarvoDex_BillRelationInfo info = null;
                int sortN = 1;
                while (r.Read())
                {
                    // The product is synced first. When the source has no product for the ptypeid,
                    // the call returns null and the line is skipped by the continue below, without
                    // using up a SortV number.
                    GarvoDex_ProductInfo pinfo = SynchroProductWithBill(r["ptypeid"].ToString());

                    info = new GarvoDex_BillRelationInfo();
                     // Every relation row gets its own generated ID and points to the header
                     // through billId.
                     info.ID = GenerateId();
                    info.BillID = billId;
                    if (pinfo != null)
                    {
                        info.ProductCode = pinfo.Code;
                        info.ProductName = pinfo.Name.Replace(",", "");
                        info.ProductSku = pinfo.Sku.Replace(",", "");
                        info.ProductUnit = pinfo.Unit;
                        info.ProductDutyCode = pinfo.DutyCode;
                        info.ExtendField1 = pinfo.ExtendField1.Replace(",", "");
                        info.ExtendField3 = pinfo.ExtendField3;
                        info.ExtendField4 = pinfo.ExtendField4;
                        // The tax rate is stored on the product as text such as "13%". The percent
                        // sign is stripped and the rest parsed, so "13%" gives 13, while empty
                        // text or a bare "%" gives 0.
                        info.DutyPercent = string.IsNullOrEmpty(pinfo.ExtendField5) ? 0 : (string.IsNullOrEmpty(pinfo.ExtendField5.Replace("%", "")) ? 0 : Convert.ToInt32(pinfo.ExtendField5.Replace("%", "")));
                    }
                    else continue;

                    info.PtypeId = r["ptypeid"].ToString();
                    // Kinds 6 and 45 store the quantity negated, so Qty 5 becomes -5. Kind 408
                    // uses InvoiceQty, and the other kinds use Qty unchanged.
                    info.ProductNum = (vchkind == "6" ||vchkind == "45"?-Convert.ToDecimal(r["Qty"]): (vchkind == "408" ? Convert.ToDecimal(r["InvoiceQty"]) : Convert.ToDecimal(r["Qty"])));
                    // For kind 408 the price is derived as InvoiceTotal divided by InvoiceQty, so
                    // 250 over 10 gives 25. Other kinds take HanTaxPrice, which is not negated
                    // even when the quantity and amount are.
                    info.PriceInDuty = vchkind.Equals("408") ? Convert.ToDecimal(r["InvoiceTotal"])/ Convert.ToDecimal(r["InvoiceQty"]) : Convert.ToDecimal(r["HanTaxPrice"]);
                    // The amount follows the same sign rule as the quantity, so the signs of kind
                    // 6 and 45 lines stay consistent.
                    info.AmountInDuty = (vchkind == "6" || vchkind == "45" ? -Convert.ToDecimal(r["HanTaxTotal"]) : (vchkind == "408" ? Convert.ToDecimal(r["InvoiceTotal"]) : Convert.ToDecimal(r["HanTaxTotal"])));

                    if (info.PriceInDuty == 0) info.ExtendField5 = "1";//价格为0
                    info.CreateTime = DateTime.Now;
                    info.ExtendField7 = pinfo.ExtendField7;
                    info.ExtendField8 = pinfo.ExtendField9;
                    // SortV numbers only the lines that reach this point, starting at 1.
                    info.SortV = sortN;

                    // The totals add up the already signed values, so kind 6 and 45 bills give
                    // negative totals.
                    totalQty += info.ProductNum;
                    totalAmount += info.AmountInDuty;

                    // Tax-exclusive values are backed out of the tax-inclusive ones. With
                    // DutyPercent 13, percent is 1.13, so an amount of 113 gives AmountNoDuty 100
                    // and DutyNum 13, and a price of 11.3 gives PriceNoDuty 10. All results are
                    // rounded to 15 decimal places.
                    if (info.DutyPercent > 0)
                    {
                        decimal decPercent = Convert.ToDecimal(info.DutyPercent) / 100;
                        decimal percent = 1 + decPercent;
                        info.DutyNum = Math.Round(((decimal)info.AmountInDuty / percent) * decPercent, 15);
                        info.PriceNoDuty = Math.Round(((decimal)info.PriceInDuty / percent), 15);
                        info.AmountNoDuty = Math.Round(((decimal)info.AmountInDuty / percent), 15);
                    }
                    else
                    {
                        // A rate of zero or below divides by 1, so DutyNum is 0 and the no-duty
                        // price and amount equal the tax-inclusive ones.
                        decimal decPercent = 0;
                        decimal percent = 1 + decPercent;
                        info.DutyNum = Math.Round(((decimal)info.AmountInDuty / percent) * decPercent, 15);
                        info.PriceNoDuty = Math.Round(((decimal)info.PriceInDuty / percent), 15);
                        info.AmountNoDuty = Math.Round(((decimal)info.AmountInDuty / percent), 15);

                    }
                    // Each line is inserted on its own, so lines saved before a failing line stay
                    // stored.
                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(info);

                    sortN++;
                }
            // sortN started at 1 and rose once per inserted line, so subtracting 1 gives the
            // inserted count.
            insertNum = sortN - 1;
        }
        /// <summary>
        /// Looks up the source customer for a bill reference and mirrors it into the local customer
        /// table. It returns the local record, or null when the source has no match. For
        /// BillType[8] outside the tested strVer, the reference is matched against typeid;
        /// otherwise it is matched against rec.
        /// </summary>
        private GarvoDex_CustomerInfo SynchroCustomerWithBill(string brec)
        {
            // The global parameters supply FlagEnableSyscCustomer, which decides how much of an
            // existing customer is overwritten.
            GlobalParameter gp = new PageGlobal().GetGlobalParameter();


            string sql= "";
            // The where clause is appended to the SQLB1_2 text, so that template must end where a
            // where clause can follow.
            if (billtype.Equals(this.BillType[8])&&strVer != "QX9.0") sql = string.Format(Portal.gc.AccounBook.SQLB1_2 + " where typeid='{0}'", EscapeQuote(brec));
            else sql = string.Format(Portal.gc.AccounBook.SQLB1_2 + "  where rec='{0}'",  EscapeQuote(brec));
              
            DataSet myDs = ExecQuery(sql);
            DataTableReader r = myDs.CreateDataReader();
            GarvoDex_CustomerInfo info = null;
            // Only the first source row is used when the reference matches several.
            if (r.Read())
            {
                // The local match uses usercode, not the reference used for the source query.
                info = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(r["usercode"].ToString());
                if (info == null)
                {
                    info = new GarvoDex_CustomerInfo();
                    info.ID = GenerateId();
                    info.TypeId = r["typeid"].ToString();
                    info.Code = r["usercode"].ToString();
                    info.Name = r["fullname"].ToString();
                    info.SimpleN = r["PYZJM"].ToString();
                    info.DutyNo = r["TaxNumber"].ToString();
                    // Address and phone are joined with two spaces and then trimmed. "A" and ""
                    // give "A"; "A" and "B" give "A  B".
                    info.Address = (r["Address"].ToString() + "  " + r["LinkPhone"].ToString()).Trim();
                    info.BankAccount = (r["Bank"].ToString() + "  " + r["Account"].ToString()).Trim();
                    info.ExtendField1 = r["fullname"].ToString();
                    info.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Insert(info);
                }
                else
                {
                    info.TypeId = r["typeid"].ToString();
                    info.Code = r["usercode"].ToString();
                    info.SimpleN = r["PYZJM"].ToString();
                    // Without the flag, an existing customer keeps its stored tax number, address,
                    // bank and display name; the code, TypeId and pinyin code are always
                    // refreshed.
                    if (gp.FlagEnableSyscCustomer.Equals("1"))
                    {
                        info.DutyNo = r["TaxNumber"].ToString();
                        info.Address = (r["Address"].ToString() + "  " + r["LinkPhone"].ToString()).Trim();
                        info.BankAccount = (r["Bank"].ToString() + "  " + r["Account"].ToString()).Trim();
                        info.Name = r["fullname"].ToString();
                    }
                    // ExtendField1 keeps the source full name even when the flag leaves Name
                    // unchanged. GetBillData shows this value as the company name.
                    info.ExtendField1 = r["fullname"].ToString();
                    info.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Update(info, info.ID);
                }
            }
            return info;
        }

        /// <summary>
        /// Applies the same match-then-insert-or-update pattern to one product, using SQLC1_2 with
        /// the ptypeid as placeholder {0}. Commas are removed from the text fields, which are then
        /// cut to a byte budget measured in Encoding.Default: names to 86 bytes when SystemType
        /// contains the marker text tested, 100 bytes otherwise, and spec and type to 40. On
        /// update, name, spec and type are overwritten only when their Sync flags are "1". Returns
        /// null when the source has no such product.
        /// </summary>
        private GarvoDex_ProductInfo SynchroProductWithBill(string ptypeid)
        {
            GlobalParameter gp = new PageGlobal().GetGlobalParameter();


            string sql = string.Format(Portal.gc.AccounBook.SQLC1_2,   ptypeid);
            DataSet myDs = ExecQuery(sql);
            DataTableReader r = myDs.CreateDataReader();
            GarvoDex_ProductInfo info = null;
            // With no source row the method returns null, and SynchroBillRelation skips the line.
            if (r.Read())
            {
                info = BLLFactory<GarvoDex_Product>.Instance.FindByCode(r["UserCode"].ToString());
                // The comma-free forms are computed once and reused by both the insert and the
                // update branch.
                string name = r["FullName"].ToString().Replace(",", "");
                string standard = r["Standard"].ToString().Replace(",", "");
                string type= r["Type"].ToString().Replace(",", "");
                if (info == null)
                {
                    info = new GarvoDex_ProductInfo();
                    info.ID = GenerateId();
                    info.TypeId = r["typeid"].ToString();
                    info.Code = r["UserCode"].ToString();
                    // Truncation counts bytes, not characters. If Encoding.Default uses two bytes
                    // per Chinese character, a 50-character name is 100 bytes: it passes the
                    // 100-byte limit but is cut under the 86-byte one.
                    info.Name = gp.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86) : name) : (Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                    info.SimpleN = r["Namepy"].ToString();
                    info.Sku = Encoding.Default.GetByteCount(standard) > 40 ? TextUnit.CutByteString(standard, 40) : standard;
                    info.ExtendField4 = Encoding.Default.GetByteCount(type) > 40 ? TextUnit.CutByteString(type, 40) : type;
                    info.Unit = r["Unit1"].ToString();
                    // ExtendField1 holds the full comma-free name, while Name may be truncated.
                    info.ExtendField1 = name;
                    info.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Insert(info);
                }
                else
                {
                    info.TypeId =r["typeid"].ToString();
                    info.Code = r["UserCode"].ToString();
                    info.ExtendField1 = name;
                    // Unit and pinyin code are refreshed on every update. Name, spec and type
                    // change only under their own flags.
                    if (gp.FlagEnableSyncProductName.Equals("1"))
                    {
                        info.Name = gp.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86) : name) : (Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                    }

                    info.SimpleN = r["Namepy"].ToString();
                    if (gp.FlagEnableSyncSku.Equals("1"))
                    {
                        info.Sku = Encoding.Default.GetByteCount(standard) > 40 ? TextUnit.CutByteString(standard, 40) : standard;
                    }
                    if (gp.FlagEnableSyncType.Equals("1"))
                    {
                        info.ExtendField4 = Encoding.Default.GetByteCount(type) > 40 ? TextUnit.CutByteString(type, 40) : type;
                    }
                    info.Unit = r["Unit1"].ToString();
                    info.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Update(info, info.ID);
                }

            }

            return info;
        }
        /// <summary>
        /// Imports bills from a spreadsheet-shaped table in which each row is a detail line,
        /// grouped by 单据编号. Outcomes are written to a 导入结果信息 column of that same table. For each
        /// distinct bill number, the customer is resolved from the first row, the lines are
        /// validated and stored, and when every line succeeds the header is inserted or updated
        /// with the summed quantity and amount.
        /// </summary>
        public override void SynExcelBill(DataTable dt,string SynExcelBill, BackgroundWorker worker, out int billNum, out int insertbillNum, out int failbillNum, out int totalNum, out int insertNum, out int failNum, out DataTable newdt)
        {
            // newdt refers to dt, not a copy, so the result column and messages are added to the
            // caller's table.
            newdt = dt;
            if (!newdt.Columns.Contains("导入结果信息"))
                newdt.Columns.Add("导入结果信息", Type.GetType("System.String"));

            DataView dv = new DataView(dt);
            // ToTable with distinct set to true yields one row per distinct bill number.
            DataTable dtr = dv.ToTable(true, new string[] { "单据编号" });

            // billNum counts distinct bill numbers, while totalNum counts detail rows.
            billNum =  dtr.Rows.Count;
              totalNum = dt.Rows.Count;

              double intervalV = 1;
              // Progress advances per stored line. With 200 rows each success adds 0.5, so after
              // 10 lines the reported value is 5.
              if (totalNum > 0) intervalV = 100 * (1 / (double)totalNum);


            GarvoDex_BillInfo info = null;
             
            int insertbillNumInt = 0;
            int failbillNumInt = 0;
            int progressBarindex = 1;

            // Rows with a blank bill number are only marked here. Each such row adds one to the
            // failed-bill count.
            for (int i = 0; i < newdt.Rows.Count; i++)
            {
                if (string.IsNullOrEmpty(newdt.Rows[i]["单据编号"].ToString()))
                {
                    newdt.Rows[i]["导入结果信息"] = "导入失败：必填项单据编号为空";
                    failbillNumInt++;
                    continue;
                }
            }

            int insertNumInt = 0;
            int failNumInt = 0;
            for (int k = 0; k < dtr.Rows.Count; k++)
            {
                GlobalParameter gp = new PageGlobal().GetGlobalParameter();
                string strerrmsg = "";

                // dtn also refers to dt, so row indexes from dtn and writes to newdt address the
                // same rows.
                DataTable dtn = dt;
                if (!dtn.Columns.Contains("导入结果信息"))
                    dtn.Columns.Add("导入结果信息", Type.GetType("System.String"));
                // Collects every row that shares this bill number, with quotes in the number
                // escaped for the filter literal.
                DataRow[] dr = dt.Select("单据编号 ='" + EscapeQuote(dtr.Rows[k]["单据编号"]) + "'");
                if (dr == null || dr.Length==0)
                {
                    continue;
                }
                // The customer code is read from the bill's first row only. If it is blank, every
                // row of the bill is marked and the bill is skipped without changing the
                // failed-bill count.
                if (string.IsNullOrEmpty(dr[0]["客户编码*"].ToString()))
                {
                    for (int j = 0; j < dr.Length; j++)
                    {
                        int rn = dtn.Rows.IndexOf(dr[j]);
                        newdt.Rows[rn]["导入结果信息"] = "导入失败：必填项信息为空,";
                    }
                    continue;
                }

                // The customer record comes back already inserted when it is new. When it exists,
                // sheet cells that are blank leave the stored fields unchanged.
                GarvoDex_CustomerInfo cusinfo = SynExcelCustomerWithBill(dr[0]["客户编码*"].ToString(),dr); //客户信息

                info = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(dtr.Rows[k]["单据编号"].ToString());

                // For a new bill, the header fields are filled now, but the header is saved only
                // after all its lines succeed.
                if (info == null)
                {
                    info = new GarvoDex_BillInfo();
                    info.ID = GenerateId();
                    // The sale number is trimmed when stored, although the lookup above used the
                    // untrimmed value.
                    info.SaleNo = dr[0]["单据编号"].ToString().Trim();
                    info.Status = 0;
                    info.Type = "-";
                    info.BtypeId = cusinfo.TypeId;
                    if (cusinfo != null)
                    {
                        info.CustomerName = cusinfo.Name;
                        info.CustomerInfo = cusinfo.Address;
                        info.CustomerDutyNo = cusinfo.DutyNo;
                        info.CustomerBank = cusinfo.BankAccount;
                        info.ExtendField1 = cusinfo.ExtendField1;
                    }
                    info.Payee = "-";
                    info.Reviewer = "-";
                    info.CreateTime = DateTime.Now;
                    GarvoDex_BillRelationInfo brinfo = null;

                         decimal sumqty = 0;
                        decimal sumamt = 0;
                        // sortn stays 0 throughout this branch, so every line takes the first path
                        // and creates a new relation row.
                        int sortn = 0;
                        for (int j = 0; j < dr.Length; j++)
                        {
                            int rn = dtn.Rows.IndexOf(dr[j]);
                            // All four starred columns must be non-empty. A missing one marks the
                            // row, sets the message for the whole bill, and counts one failed
                            // line.
                            if (string.IsNullOrEmpty(dr[j]["商品编码*"].ToString()) || string.IsNullOrEmpty(dr[j]["商品数量*"].ToString()) || string.IsNullOrEmpty(dr[j]["含税金额*"].ToString()) || string.IsNullOrEmpty(dr[j]["税率*（整数）"].ToString()))
                            {
                            failNumInt++;
                            strerrmsg = "导入失败：必填项信息为空,";
                                newdt.Rows[rn]["导入结果信息"] = "导入失败：必填项信息为空,";
                                continue;
                            }

                            try
                            {
                                // SynExcelProductWithBill returns a product in both of its
                                // branches, inserting a new one when the code is unknown.
                                GarvoDex_ProductInfo pinfo = SynExcelProductWithBill(dr[j]["商品编码*"].ToString(), dr[j]);
                                if (sortn == 0 || pinfo == null)
                                {
                                    brinfo = new GarvoDex_BillRelationInfo();
                                    brinfo.ID = GenerateId();
                                    brinfo.BillID = info.ID;
                                    brinfo.PtypeId = "";
                                    brinfo.ProductCode = Convert.ToString(dr[j]["商品编码*"]);
                                    brinfo.ProductName = Convert.ToString(dr[j]["商品全名"]).Replace(",", "");
                                    brinfo.ExtendField1 = Convert.ToString(dr[j]["商品全名"]).Replace(",", "");
                                    brinfo.ProductSku = Convert.ToString(dr[j]["规格"]).Replace(",", "");
                                    brinfo.ExtendField4= Convert.ToString(dr[j]["型号"]).Replace(",", "");
                                    brinfo.ProductUnit = Convert.ToString(dr[j]["基本单位"]);
                                    brinfo.ProductUnit= Convert.ToString(dr[j]["基本单位"]);
                                    brinfo.ProductNum = Convert.ToDecimal(dr[j]["商品数量*"]);
                                    brinfo.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr[j]["含税单价"])) ? 0 : Convert.ToDecimal(dr[j]["含税单价"]);
                                    brinfo.AmountInDuty = Convert.ToDecimal(dr[j]["含税金额*"]);
                                    brinfo.DutyPercent = Convert.ToInt32(dr[j]["税率*（整数）"]);
                                    brinfo.ExtendField3 = Convert.ToString(dr[j]["税收编码名称"]);
                                    brinfo.ProductDutyCode = Convert.ToString(dr[j]["税收编码"]);
                                    // The sheet's tax code and tax category name are kept only as
                                    // a pair. If either is blank, both are taken from the product
                                    // record.
                                    if (string.IsNullOrEmpty(brinfo.ProductDutyCode) || string.IsNullOrEmpty(brinfo.ExtendField3))
                                    {
                                        brinfo.ProductDutyCode = pinfo.DutyCode;
                                        brinfo.ExtendField3 = pinfo.ExtendField3;
                                    }
                                    // A blank or zero unit price is derived from amount and
                                    // quantity, so 226 over 2 gives 113. A zero amount or zero
                                    // quantity leaves the price at 0.
                                    if (brinfo.AmountInDuty != decimal.Zero && brinfo.ProductNum != decimal.Zero && brinfo.PriceInDuty == decimal.Zero)
                                        brinfo.PriceInDuty = brinfo.AmountInDuty / brinfo.ProductNum;
                                    brinfo.CreateTime = DateTime.Now;
                                    brinfo.ExtendField7 = pinfo.ExtendField7;
                                    brinfo.ExtendField8 = pinfo.ExtendField9;
                                    // SortV uses insertNumInt, the running count of stored lines
                                    // across the whole import. Numbering therefore continues from
                                    // one bill to the next instead of restarting.
                                    brinfo.SortV = insertNumInt;

                                // In this branch the zero-price flag is set on the bill header
                                // rather than on the line.
                                if (brinfo.PriceInDuty == 0)
                                {
                                    info.ExtendField5 = "1";//价格为0 
                                }
                                sumqty += brinfo.ProductNum;
                                sumamt += brinfo.AmountInDuty;
                                    // This is the same inclusive-to-exclusive split as in
                                    // SynchroBillRelation: 113 at 13 percent gives 100 and 13.
                                    if (brinfo.DutyPercent > 0)
                                    {
                                        decimal decPercent = Convert.ToDecimal(brinfo.DutyPercent) / 100;
                                        decimal percent = 1 + decPercent;
                                        brinfo.DutyNum = Math.Round(((decimal)brinfo.AmountInDuty / percent) * decPercent, 15);
                                        brinfo.PriceNoDuty = Math.Round(((decimal)brinfo.PriceInDuty / percent), 15);
                                        brinfo.AmountNoDuty = Math.Round(((decimal)brinfo.AmountInDuty / percent), 15);
                                    }
                                    else
                                    {
                                    decimal decPercent = 0;
                                        decimal percent = 1 + decPercent;
                                        brinfo.DutyNum = Math.Round(((decimal)brinfo.AmountInDuty / percent) * decPercent, 15);
                                        brinfo.PriceNoDuty = Math.Round(((decimal)brinfo.PriceInDuty / percent), 15);
                                        brinfo.AmountNoDuty = Math.Round(((decimal)brinfo.AmountInDuty / percent), 15);

                                    }
                                    // The line is stored before the header. If the bill later
                                    // fails, the relation delete call below runs with the header's
                                    // ID.
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(brinfo);


                                }
                                else
                                {
                                    // The update path loads the stored relation row by bill ID and
                                    // product code, and overwrites it with the product record's
                                    // data and the sheet's numbers.
                                    brinfo = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(info.ID, Convert.ToString(dr[j]["商品编码*"]));
                                    
                                    brinfo.PtypeId = "";
                                    brinfo.ProductCode = pinfo.Code;
                                    brinfo.ProductName = pinfo.Name.Replace(",", "");
                                    brinfo.ProductSku = pinfo.Sku.Replace(",", "");
                                    brinfo.ExtendField4 = pinfo.ExtendField4;
                                    brinfo.ProductUnit = pinfo.Unit;
                                    brinfo.ExtendField1 = pinfo.ExtendField1.Replace(",", "");
                                    brinfo.ProductDutyCode = pinfo.DutyCode;
                                    brinfo.ExtendField3 = pinfo.ExtendField3;

                                    brinfo.ProductNum = Convert.ToDecimal(dr[j]["商品数量*"]);
                                    brinfo.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr[j]["含税单价"])) ? 0 : Convert.ToDecimal(dr[j]["含税单价"]);
                                    brinfo.AmountInDuty = Convert.ToDecimal(dr[j]["含税金额*"]);
                                    brinfo.DutyPercent = Convert.ToInt32(dr[j]["税率*（整数）"]);
                                   
                                    if (brinfo.AmountInDuty != decimal.Zero && brinfo.ProductNum != decimal.Zero && brinfo.PriceInDuty == decimal.Zero)
                                        brinfo.PriceInDuty = brinfo.AmountInDuty / brinfo.ProductNum;
                                    info.CreateTime = DateTime.Now;
                                    info.ExtendField7 = pinfo.ExtendField7;
                                    info.ExtendField8 = pinfo.ExtendField9 ;
                                    brinfo.SortV = insertNumInt;
                                    if (brinfo.PriceInDuty == 0)
                                    {
                                        brinfo.ExtendField5 = "1";//价格为0 
                                    }
                                    sumqty += brinfo.ProductNum;
                                    sumamt += brinfo.AmountInDuty;
                                    if (brinfo.DutyPercent > 0)
                                    {
                                        decimal decPercent = Convert.ToDecimal(brinfo.DutyPercent) / 100;
                                        decimal percent = 1 + decPercent;
                                        brinfo.DutyNum = Math.Round(((decimal)brinfo.AmountInDuty / percent) * decPercent, 15);
                                        brinfo.PriceNoDuty = Math.Round(((decimal)brinfo.PriceInDuty / percent), 15);
                                        brinfo.AmountNoDuty = Math.Round(((decimal)brinfo.AmountInDuty / percent), 15);
                                    }
                                    else
                                    {
                                        decimal decPercent = 0;
                                        decimal percent = 1 + decPercent;
                                        brinfo.DutyNum = Math.Round(((decimal)brinfo.AmountInDuty / percent) * decPercent, 15);
                                        brinfo.PriceNoDuty = Math.Round(((decimal)brinfo.PriceInDuty / percent), 15);
                                        brinfo.AmountNoDuty = Math.Round(((decimal)brinfo.AmountInDuty / percent), 15);

                                    }
                                BLLFactory<GarvoDex_BillRelation>.Instance.Update(brinfo, info.ID);
                                }
                                // Only lines that reach this point advance insertNumInt and the
                                // progress bar. Failed lines leave both unchanged.
                                insertNumInt++;
                                int nowValue = Convert.ToInt32(intervalV * insertNumInt);
                                worker.ReportProgress(nowValue);

                                newdt.Rows[rn]["导入结果信息"] = "导入成功";
                              
                            }
                            catch (Exception e)
                            {
                            // A conversion or lookup error marks this row and sets the bill-level
                            // message, so the whole bill is treated as failed below.
                            strerrmsg = "导入失败：商品" + brinfo.ProductName + "信息有误"; 
                                newdt.Rows[rn]["导入结果信息"] = "导入失败：商品信息有误"; 
                            }
                        }

                    // Any line failure fails the whole bill. Every row of the bill gets the last
                    // recorded message, which replaces earlier 导入成功 marks, and the header is not
                    // inserted.
                    if (!string.IsNullOrEmpty(strerrmsg))
                    {
                        failbillNumInt++;
                        for (int j = 0; j < dr.Length; j++)
                        {
                            int rn = dtn.Rows.IndexOf(dr[j]);
                            newdt.Rows[rn]["导入结果信息"] = strerrmsg;
                        }
                        BLLFactory<GarvoDex_BillRelation>.Instance.Delete((object)info.ID);
                    }
                    else
                    {
                        // The header totals are sums of the stored quantities and amounts. Lines
                        // of 2 and 3 units at 226 and 339 give "5" and "565".
                        info.ExtendField2 = sumqty.ToString();
                        info.ExtendField3 = sumamt.ToString();
                        
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(info);
                        insertbillNumInt++;
                    }
                }
                else
                {
                    // For an existing bill, the header is refreshed from the first row and the
                    // customer, and its lines go through the update path.
                    info.Type = info.Type + k.ToString();
                    info.SaleNo = dr[0]["单据编号"].ToString().Trim();
                    info.Status = 0;
                    info.Type = "-";
                    info.BtypeId = cusinfo.TypeId;
                    if (cusinfo != null)
                    {
                        info.CustomerName = cusinfo.Name;
                        info.CustomerInfo = cusinfo.Address;
                        info.CustomerDutyNo = cusinfo.DutyNo;
                        info.CustomerBank = cusinfo.BankAccount;
                        info.ExtendField1 = cusinfo.ExtendField1;
                    }
                    info.Payee = "-";
                    info.Reviewer = "-";
                    info.CreateTime = DateTime.Now;
                    GarvoDex_BillRelationInfo brinfo = null;

                         decimal sumqty = 0;
                        decimal sumamt = 0;
                        // Here sortn is 1 and the product lookup returns a record, so lines take
                        // the update path, which reads the stored relation row by bill ID and
                        // product code.
                        int sortn = 1;
                        for (int j = 0; j < dr.Length; j++)
                        {
                            int rn = dtn.Rows.IndexOf(dr[j]);
                            // The required-field check is the same as for new bills, and it also
                            // fails the whole bill.
                            if (string.IsNullOrEmpty(dr[j]["商品编码*"].ToString())|| string.IsNullOrEmpty(dr[j]["商品数量*"].ToString())|| string.IsNullOrEmpty(dr[j]["含税金额*"].ToString())|| string.IsNullOrEmpty(dr[j]["税率*（整数）"].ToString()))
                            {
                                failNumInt++;
                                strerrmsg = "导入失败：必填项信息为空,";
                                newdt.Rows[rn]["导入结果信息"] = "导入失败：必填项信息为空,";
                                continue;
                            }

                            try
                            {


                                string maxProductCode = BLLFactory<GarvoDex_Product>.Instance.FindMaxByTypeId();
 
                            GarvoDex_ProductInfo pinfo = SynExcelProductWithBill(dr[j]["商品编码*"].ToString(), dr[j]);
                                if (sortn == 0 || pinfo == null)
                                {
                                    brinfo = new GarvoDex_BillRelationInfo();
                                    brinfo.ID = GenerateId();
                                    brinfo.BillID = info.ID;
                                    brinfo.PtypeId = "";
                                    brinfo.ProductCode = Convert.ToString(dr[j]["商品编码*"]);
                                    brinfo.ProductName = Convert.ToString(dr[j]["商品全名"]).Replace(",", "");
                                    brinfo.ExtendField1 = Convert.ToString(dr[j]["商品全名"]).Replace(",", "");
                                    brinfo.ProductSku = Convert.ToString(dr[j]["规格"]).Replace(",", "");
                                    brinfo.ExtendField4 = Convert.ToString(dr[j]["型号"]).Replace(",", "");
                                    brinfo.ProductUnit = Convert.ToString(dr[j]["基本单位"]);
                                    brinfo.ProductUnit = Convert.ToString(dr[j]["基本单位"]);
                                brinfo.ProductNum = Convert.ToDecimal(dr[j]["商品数量*"]);
                                brinfo.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr[j]["含税单价"])) ? 0 : Convert.ToDecimal(dr[j]["含税单价"]);
                                brinfo.AmountInDuty = Convert.ToDecimal(dr[j]["含税金额*"]);
                                brinfo.DutyPercent = Convert.ToInt32(dr[j]["税率*（整数）"]);
                                brinfo.ExtendField3 = Convert.ToString(dr[j]["税收编码名称"]);
                                brinfo.ProductDutyCode = Convert.ToString(dr[j]["税收编码"]);
                                if (string.IsNullOrEmpty(brinfo.ProductDutyCode) || string.IsNullOrEmpty(brinfo.ExtendField3))
                                {
                                    brinfo.ProductDutyCode = pinfo.DutyCode;
                                    brinfo.ExtendField3 = pinfo.ExtendField3;
                                }

                                if (brinfo.AmountInDuty != decimal.Zero && brinfo.ProductNum != decimal.Zero && brinfo.PriceInDuty == decimal.Zero)
                                    brinfo.PriceInDuty = brinfo.AmountInDuty / brinfo.ProductNum;
                                brinfo.CreateTime = DateTime.Now;
                                    brinfo.ExtendField7 = pinfo.ExtendField7;
                                    brinfo.ExtendField8 = pinfo.ExtendField9;
                                brinfo.SortV = insertNumInt;


                                if (brinfo.PriceInDuty == 0)
                                {
                                    info.ExtendField5 = "1";//价格为0 
                                }

                                sumqty += brinfo.ProductNum;
                                sumamt += brinfo.AmountInDuty;

                                if (brinfo.DutyPercent > 0)
                                {
                                    decimal decPercent = Convert.ToDecimal(brinfo.DutyPercent) / 100;
                                    decimal percent = 1 + decPercent;
                                    brinfo.DutyNum = Math.Round(((decimal)brinfo.AmountInDuty / percent) * decPercent, 15);
                                    brinfo.PriceNoDuty = Math.Round(((decimal)brinfo.PriceInDuty / percent), 15);
                                    brinfo.AmountNoDuty = Math.Round(((decimal)brinfo.AmountInDuty / percent), 15);
                                }
                                else
                                {
                                    decimal decPercent = 0;
                                    decimal percent = 1 + decPercent;
                                    brinfo.DutyNum = Math.Round(((decimal)brinfo.AmountInDuty / percent) * decPercent, 15);
                                    brinfo.PriceNoDuty = Math.Round(((decimal)brinfo.PriceInDuty / percent), 15);
                                    brinfo.AmountNoDuty = Math.Round(((decimal)brinfo.AmountInDuty / percent), 15);

                                }
                                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(brinfo);
                            }
                            else
                            {
                                // This path requires that a relation row for the same bill and
                                // product code already exists from an earlier import.
                                brinfo = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(info.ID, Convert.ToString(dr[j]["商品编码*"]));
                                
                                brinfo.PtypeId = "";
                                brinfo.ProductCode = pinfo.Code;
                                brinfo.ProductName = pinfo.Name.Replace(",", "");
                                brinfo.ProductSku = pinfo.Sku.Replace(",", "");
                                brinfo.ExtendField4 = pinfo.ExtendField4;
                                brinfo.ProductUnit = pinfo.Unit;
                                brinfo.ExtendField1 = pinfo.ExtendField1.Replace(",", "");
                                brinfo.ProductDutyCode = pinfo.DutyCode;
                                brinfo.ExtendField3 = pinfo.ExtendField3;
                                brinfo.ProductNum = Convert.ToDecimal(dr[j]["商品数量*"]);
                                brinfo.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr[j]["含税单价"])) ? 0 : Convert.ToDecimal(dr[j]["含税单价"]);
                                brinfo.AmountInDuty = Convert.ToDecimal(dr[j]["含税金额*"]);
                                brinfo.DutyPercent = Convert.ToInt32(dr[j]["税率*（整数）"]);
                              
                                if (brinfo.AmountInDuty != decimal.Zero && brinfo.ProductNum != decimal.Zero && brinfo.PriceInDuty == decimal.Zero)
                                    brinfo.PriceInDuty = brinfo.AmountInDuty / brinfo.ProductNum;
                                info.CreateTime = DateTime.Now;
                                info.ExtendField7 = pinfo.ExtendField7;
                                info.ExtendField8 = pinfo.ExtendField9;
                                // SortV again comes from the import-wide counter, so updated lines
                                // are renumbered by their position in this run.
                                brinfo.SortV = insertNumInt;
                                if (brinfo.PriceInDuty == 0)
                                {
                                    brinfo.ExtendField5 = "1";//价格为0 
                                }
                                sumqty += brinfo.ProductNum;
                                sumamt += brinfo.AmountInDuty;
                                if (brinfo.DutyPercent > 0)
                                {
                                    decimal decPercent = Convert.ToDecimal(brinfo.DutyPercent) / 100;
                                    decimal percent = 1 + decPercent;
                                    brinfo.DutyNum = Math.Round(((decimal)brinfo.AmountInDuty / percent) * decPercent, 15);
                                    brinfo.PriceNoDuty = Math.Round(((decimal)brinfo.PriceInDuty / percent), 15);
                                    brinfo.AmountNoDuty = Math.Round(((decimal)brinfo.AmountInDuty / percent), 15);
                                }
                                else
                                {
                                    decimal decPercent = 0;
                                    decimal percent = 1 + decPercent;
                                    brinfo.DutyNum = Math.Round(((decimal)brinfo.AmountInDuty / percent) * decPercent, 15);
                                    brinfo.PriceNoDuty = Math.Round(((decimal)brinfo.PriceInDuty / percent), 15);
                                    brinfo.AmountNoDuty = Math.Round(((decimal)brinfo.AmountInDuty / percent), 15);

                                }
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(brinfo, info.ID);
                                }
                                // Progress and the stored-line count move together, as in the
                                // new-bill branch.
                                insertNumInt++;
                                int nowValue = Convert.ToInt32(intervalV * insertNumInt);
                                worker.ReportProgress(nowValue);

                                newdt.Rows[rn]["导入结果信息"] = "导入成功";
                            }
                            catch (Exception e)
                            {
                            strerrmsg = "导入失败：商品" + brinfo.ProductName + "信息有误"; 
                                newdt.Rows[rn]["导入结果信息"] = "导入失败：商品信息有误"; 
                            }
                        }

                    // A failed existing bill has its header left as it was, and its rows all carry
                    // the bill-level message.
                    if (!string.IsNullOrEmpty(strerrmsg))
                    {
                        failbillNumInt++;
                        for (int j = 0; j < dr.Length; j++)
                        {
                            int rn = dtn.Rows.IndexOf(dr[j]);
                            newdt.Rows[rn]["导入结果信息"] = strerrmsg;
                        }
                        BLLFactory<GarvoDex_BillRelation>.Instance.Delete((object)info.ID);
                    }
                    else
                    {
                        info.ExtendField2 = sumqty.ToString();
                        info.ExtendField3 = sumamt.ToString();
                        // Update is used instead of Insert because the header already exists under
                        // info.ID.
                        BLLFactory<GarvoDex_Bill>.Instance.Update(info, info.ID);
                    }
                }
            }
            // Line counts and bill counts come from separate counters: lines stored and failed,
            // versus bills inserted and failed.
            insertNum = insertNumInt;
            failNum = failNumInt;

            insertbillNum = insertbillNumInt;
            failbillNum = failbillNumInt;
        }



        /// <summary>
        /// Stores one bill's spreadsheet lines against billId and writes each row's outcome into
        /// newdt, which is again the same table as dt. A flag of 0 inserts every line as a new
        /// relation row; any other flag updates the stored row for the same bill and product code.
        /// errmsg keeps the last failure message and stays empty when every row passes.
        /// </summary>
        private void  SynExcelBillRelation(int flag, DataRow[] dr2, string billId, out decimal totalQty, out decimal totalAmount,out DataTable newdt, DataTable dt,out string errmsg)
        {
            GlobalParameter gp = new PageGlobal().GetGlobalParameter();
            errmsg = "";
            newdt = dt;
            if (!newdt.Columns.Contains("导入结果信息"))
                newdt.Columns.Add("导入结果信息", Type.GetType("System.String"));

            GarvoDex_BillRelationInfo info = null;
            totalQty = 0;
            totalAmount = 0;
            // With flag 0, sortn never advances, so every inserted line gets SortV 1. In the
            // update path, lines get 1, 2, 3 in the order they succeed.
            int sortn = 1;
            for (int j = 0; j < dr2.Length; j++)
            {
                // The rows in dr2 must belong to dt. Otherwise IndexOf returns -1 and the result
                // write for that row fails.
                int rn = newdt.Rows.IndexOf(dr2[j]);
                if (string.IsNullOrEmpty(dr2[j]["商品编码*"].ToString()) || string.IsNullOrEmpty(dr2[j]["商品数量*"].ToString()) || string.IsNullOrEmpty(dr2[j]["含税金额*"].ToString()) || string.IsNullOrEmpty(dr2[j]["税率*（整数）"].ToString()))
                {
                    // A missing required field records the message but does not stop the remaining
                    // rows from being processed.
                    errmsg = "导入失败：必填项信息为空,";
                    newdt.Rows[rn]["导入结果信息"] = "导入失败：必填项信息为空,";
                    continue;
                }

                try
                {
                    GarvoDex_ProductInfo pinfo = SynExcelProductWithBill(dr2[j]["商品编码*"].ToString(), dr2[j]);
                    // The branch depends only on the flag, because the product lookup returns a
                    // record in both of its branches.
                    if (flag == 0 || pinfo == null)
                    {
                        info = new GarvoDex_BillRelationInfo();
                        info.ID = GenerateId();
                        info.BillID = billId;
                        info.PtypeId = "";
                        info.ProductCode = Convert.ToString(dr2[j]["商品编码*"]);
                        info.ProductName = Convert.ToString(dr2[j]["商品全名"]).Replace(",", "");
                        info.ExtendField1 = Convert.ToString(dr2[j]["商品全名"]).Replace(",", "");
                        info.ProductSku = Convert.ToString(dr2[j]["规格"]).Replace(",", "");
                        info.ExtendField4 = Convert.ToString(dr2[j]["型号"]).Replace(",", "");
                        info.ProductUnit = Convert.ToString(dr2[j]["基本单位"]);
                        info.ProductUnit = Convert.ToString(dr2[j]["基本单位"]);
                        info.ProductNum = Convert.ToDecimal(dr2[j]["商品数量*"]);
                        info.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr2[j]["含税单价"])) ? 0 : Convert.ToDecimal(dr2[j]["含税单价"]);
                        info.AmountInDuty = Convert.ToDecimal(dr2[j]["含税金额*"]);
                        info.DutyPercent = Convert.ToInt32(dr2[j]["税率*（整数）"]);
                        info.ExtendField3 = Convert.ToString(dr2[j]["税收编码名称"]);
                        info.ProductDutyCode = Convert.ToString(dr2[j]["税收编码"]);
                        // This applies the same price derivation as SynExcelBill: 226 over 2 gives
                        // 113 when the unit price is blank or zero.
                        if (info.AmountInDuty != decimal.Zero && info.ProductNum != decimal.Zero && info.PriceInDuty == decimal.Zero)
                            info.PriceInDuty = info.AmountInDuty / info.ProductNum;
                        info.CreateTime = DateTime.Now;
                        info.ExtendField7 = pinfo.ExtendField7;
                        info.ExtendField8 = pinfo.ExtendField9;
                        info.SortV = sortn;
                        if (info.PriceInDuty == 0)
                        { 
                            info.ExtendField5 = "1";
                        }

                        totalQty += info.ProductNum;
                        totalAmount += info.AmountInDuty;
                        if (info.DutyPercent > 0)
                        {
                            decimal decPercent = Convert.ToDecimal(info.DutyPercent) / 100;
                            decimal percent = 1 + decPercent;
                            info.DutyNum = Math.Round(((decimal)info.AmountInDuty / percent) * decPercent, 15);
                            info.PriceNoDuty = Math.Round(((decimal)info.PriceInDuty / percent), 15);
                            info.AmountNoDuty = Math.Round(((decimal)info.AmountInDuty / percent), 15);
                        }
                        else
                        {
                            decimal decPercent = 0;
                            decimal percent = 1 + decPercent;
                            info.DutyNum = Math.Round(((decimal)info.AmountInDuty / percent) * decPercent, 15);
                            info.PriceNoDuty = Math.Round(((decimal)info.PriceInDuty / percent), 15);
                            info.AmountNoDuty = Math.Round(((decimal)info.AmountInDuty / percent), 15);
                        }
                        BLLFactory<GarvoDex_BillRelation>.Instance.Insert(info);
                    }
                    else
                    {
                        // The stored line is found by bill ID plus product code, so the sheet must
                        // not list the same product twice for one bill.
                        info = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(billId, Convert.ToString(dr2[j]["商品编码*"]));
 
                        info.PtypeId = "";
                        info.ProductCode = pinfo.Code;
                        info.ProductName = pinfo.Name.Replace(",", "");
                        info.ProductSku = pinfo.Sku.Replace(",", "");
                        info.ExtendField4 = pinfo.ExtendField4;
                        info.ProductUnit = pinfo.Unit;
                        info.ExtendField1 = pinfo.ExtendField1.Replace(",", "");
                        info.ProductDutyCode = pinfo.DutyCode;
                        info.ExtendField3 = pinfo.ExtendField3;

                        info.ProductNum = Convert.ToDecimal(dr2[j]["商品数量*"]);
                        info.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr2[j]["含税单价"])) ? 0 : Convert.ToDecimal(dr2[j]["含税单价"]);
                        info.AmountInDuty = Convert.ToDecimal(dr2[j]["含税金额*"]);
                        info.DutyPercent = Convert.ToInt32(dr2[j]["税率*（整数）"]);
                      
                        if (info.AmountInDuty != decimal.Zero && info.ProductNum != decimal.Zero && info.PriceInDuty == decimal.Zero)
                            info.PriceInDuty = info.AmountInDuty / info.ProductNum;
                        info.CreateTime = DateTime.Now;
                        info.ExtendField7 = pinfo.ExtendField7;
                        info.ExtendField8 = pinfo.ExtendField9;
                        info.SortV = sortn;
                        if (info.PriceInDuty == 0)
                        {
                            info.ExtendField5 = "1";

                        }
                        totalQty += info.ProductNum;
                        totalAmount += info.AmountInDuty;
                        if (info.DutyPercent > 0)
                        {
                            decimal decPercent = Convert.ToDecimal(info.DutyPercent) / 100;
                            decimal percent = 1 + decPercent;
                            info.DutyNum = Math.Round(((decimal)info.AmountInDuty / percent) * decPercent, 15);
                            info.PriceNoDuty = Math.Round(((decimal)info.PriceInDuty / percent), 15);
                            info.AmountNoDuty = Math.Round(((decimal)info.AmountInDuty / percent), 15);
                        }
                        else
                        {
                            decimal decPercent = 0;
                            decimal percent = 1 + decPercent;
                            info.DutyNum = Math.Round(((decimal)info.AmountInDuty / percent) * decPercent, 15);
                            info.PriceNoDuty = Math.Round(((decimal)info.PriceInDuty / percent), 15);
                            info.AmountNoDuty = Math.Round(((decimal)info.AmountInDuty / percent), 15);
                        }
                        BLLFactory<GarvoDex_BillRelation>.Instance.Update(info, info.ID);
                        sortn++;
                    }
                    // Success is recorded per row, and a later failure on another row does not
                    // overwrite it here.
                    newdt.Rows[rn]["导入结果信息"] = "导入成功";
                }
                catch (Exception e)
                {
                    errmsg ="导入失败：商品" +info.ProductName+ "信息有误"; 
                    newdt.Rows[rn]["导入结果信息"] = "导入失败：商品信息有误"; 
                }
            }
        }

        /// <summary>
        /// Resolves a spreadsheet product by code and inserts a new local product when none exists,
        /// so the result is never null. Name, spec and type use the same byte limits as
        /// SynchroProductWithBill. On an existing product, blank name or unit cells keep the stored
        /// values, and spec and type follow the Sync flags. The tax code and name change only when
        /// the row gives a code and Portal.gc.getDutyCodeName returns a name for it.
        /// </summary>
        private GarvoDex_ProductInfo SynExcelProductWithBill(string productCode,DataRow dataRow)
        {
            GlobalParameter gp = new PageGlobal().GetGlobalParameter();           
            GarvoDex_ProductInfo info = BLLFactory<GarvoDex_Product>.Instance.FindByCode(productCode);
            // Commas are stripped before the byte count, so the limits apply to the stored text.
            string productname = dataRow["商品全名"].ToString().Replace(",", "");
            string standard = dataRow["规格"].ToString().Replace(",", "");
            string type = dataRow["型号"].ToString().Replace(",", "");
            PageSaleInformation saleknow = new PageSaleInformation();
            // The customer info supplies IsCPYEnterprise, which decides the tax-code substitution
            // below.
            DataCustomerInfo customerinfo = saleknow.GetCustomerInfo();
            if (info == null)
            {
                info = new GarvoDex_ProductInfo();
                info.ID = GenerateId();
                info.TypeId = "";
                info.Code = dataRow["商品编码*"].ToString();
                info.Name = gp.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(productname) > 86 ? TextUnit.CutByteString(productname, 86) : productname) : (Encoding.Default.GetByteCount(productname) > 100 ? TextUnit.CutByteString(productname, 100) : productname);
                info.Sku = Encoding.Default.GetByteCount(standard) > 40 ? TextUnit.CutByteString(standard, 40) : standard;
                info.ExtendField4 = Encoding.Default.GetByteCount(type) > 40 ? TextUnit.CutByteString(type, 40) : type;
                info.Unit = dataRow["基本单位"].ToString();
                info.ExtendField1 = productname;
                info.CreateTime = DateTime.Now;

                // A blank tax code leaves DutyCode and ExtendField3 unset on a new product, and
                // unchanged on an existing one.
                string TaxTypeNo = dataRow["税收编码"].ToString();
                if (!string.IsNullOrEmpty(TaxTypeNo))
                {
                    string name = Portal.gc.getDutyCodeName(TaxTypeNo);
                        if (!string.IsNullOrEmpty(name))
                        {
                        // When IsCPYEnterprise is not "1", a tax code that starts with
                        // Portal.gc.CPYStr is replaced by a fixed code and category name.
                        // Otherwise the sheet's code and the looked-up name are kept.
                        if (customerinfo.IsCPYEnterprise != "1" && TaxTypeNo.StartsWith(Portal.gc.CPYStr))
                        {

                            info.DutyCode = "1070101990000000000";
                            info.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            info.DutyCode = TaxTypeNo;
                            info.ExtendField3 = name;
                        }
                        }
                }
                BLLFactory<GarvoDex_Product>.Instance.Insert(info);
            }
            else
            {
                info.TypeId = "";
                info.Code = dataRow["商品编码*"].ToString();
                // A blank name cell keeps the stored name and ExtendField1.
                if (!string.IsNullOrEmpty(dataRow["商品全名"].ToString()))
                {
                    info.ExtendField1 = dataRow["商品全名"].ToString().Replace(",", "");
                    info.Name = gp.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(productname) > 86 ? TextUnit.CutByteString(productname, 86) : productname) : (Encoding.Default.GetByteCount(productname) > 100 ? TextUnit.CutByteString(productname, 100) : productname);
                }
                if (gp.FlagEnableSyncSku.Equals("1"))
                {
                    info.Sku = Encoding.Default.GetByteCount(standard) > 40 ? TextUnit.CutByteString(standard, 40) : standard;
                }
                if (gp.FlagEnableSyncType.Equals("1"))
                {
                    info.ExtendField4 = Encoding.Default.GetByteCount(type) > 40 ? TextUnit.CutByteString(type, 40) : type;
                }
                // The unit is overwritten only by a non-blank cell.
                if (!string.IsNullOrEmpty(dataRow["基本单位"].ToString()))
                    info.Unit = dataRow["基本单位"].ToString();
                info.CreateTime = DateTime.Now;

                string TaxTypeNo = dataRow["税收编码"].ToString();
                if (!string.IsNullOrEmpty(TaxTypeNo))
                {
                    string name = Portal.gc.getDutyCodeName(TaxTypeNo);
                    if (!string.IsNullOrEmpty(name))
                    {
                        if (customerinfo.IsCPYEnterprise != "1" && TaxTypeNo.StartsWith(Portal.gc.CPYStr))
                        {

                            info.DutyCode = "1070101990000000000";
                            info.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            info.DutyCode = TaxTypeNo;
                            info.ExtendField3 = name;
                        }
                    }
                }
            }
           
                return info;
        }

        /// <summary>
        /// Resolves the customer by code, using the bill's first row for every other field. A new
        /// customer is inserted with the sheet's name, tax number, address-phone and bank cells. An
        /// existing one has ExtendField1 replaced by the sheet name, TypeId and SimpleN set to
        /// empty, and tax number, address and bank replaced only by non-blank cells.
        /// </summary>
        private GarvoDex_CustomerInfo SynExcelCustomerWithBill(string UserCode, DataRow[] dr)
        {
            GlobalParameter gp = new PageGlobal().GetGlobalParameter();
            string maxTypeId = BLLFactory<GarvoDex_Customer>.Instance.FindMaxByTypeId();
            GarvoDex_CustomerInfo info = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(UserCode);

            if (info == null)
            {
                info = new GarvoDex_CustomerInfo();//新增一个客户不扩展基本属性
                info.ID = GenerateId();
                //新增客户TypeId为空串
                info.TypeId = "";
                // The code is taken from the same first-row cell that SynExcelBill checked for
                // blank before calling here.
                info.Code = dr[0]["客户编码*"].ToString();

                info.Name = dr[0]["客户全名"].ToString();
                info.SimpleN = "";
                info.DutyNo = dr[0]["税号"].ToString();
                info.Address = dr[0]["地址电话"].ToString();
                info.BankAccount = dr[0]["银行账号"].ToString();
                info.ExtendField1 = dr[0]["客户全名"].ToString();
                info.CreateTime = DateTime.Now;
                BLLFactory<GarvoDex_Customer>.Instance.Insert(info);
            }
            else
            {  
                info.TypeId = "";
                info.Code = dr[0]["客户编码*"].ToString();
                info.ExtendField1 = dr[0]["客户全名"].ToString();
                info.SimpleN = "";
                // Blank cells keep the stored values, so a sheet without tax details does not
                // erase earlier data.
                if (!string.IsNullOrEmpty(dr[0]["税号"].ToString()))
                    info.DutyNo = dr[0]["税号"].ToString();
                if (!string.IsNullOrEmpty(dr[0]["地址电话"].ToString()))
                    info.Address = dr[0]["地址电话"].ToString();
                if (!string.IsNullOrEmpty(dr[0]["银行账号"].ToString()))
                    info.BankAccount = dr[0]["银行账号"].ToString();
                info.CreateTime = DateTime.Now;
            }

            return info;
        }
        /// <summary>
        /// Lists every source customer from SQLB1_1 in a four-column table: full name, TypeID, code
        /// and pinyin code.
        /// </summary>
        public override DataTable GetGjpCustomer()
        {
            string strfullname = "单位全名";
            string strtypeid = "TypeID";
            string strusercode = "单位编码";
            string strpyzjm = "单位拼音码";
            // CreateTable receives the column names as one comma-separated string, so none of
            // these names may contain a comma.
            DataTable dtReturn = DataTableHelper.CreateTable(string.Format("{0},{1},{2},{3}", strfullname, strtypeid, strusercode, strpyzjm));

            string kpName = string.Empty;

            string sql = Portal.gc.AccounBook.SQLB1_1;
            DataSet myDs = ExecQuery(sql);
            DataTableReader r = myDs.CreateDataReader();
            // Each source row adds one output row. The source order is kept, and no local table is
            // touched.
            while (r.Read())
            {
                DataRow dr = dtReturn.NewRow();
                dr[strfullname] = r["fullname"].ToString();
                dr[strtypeid] = r["typeid"].ToString();
                dr[strusercode] = r["usercode"].ToString();
                dr[strpyzjm] = r["PYZJM"].ToString();
                dtReturn.Rows.Add(dr);
            };

            return dtReturn;
        }
        
        /// <summary>
        /// Mirrors every source customer from SQLB1_1 into the local table and counts inserts and
        /// updates. Customers are matched by usercode, and FlagEnableSyscCustomer applies the same
        /// overwrite rule as in SynchroCustomerWithBill. With 50 customers, each step is 2 percent
        /// and the last one reports 100.
        /// </summary>
        public override void SynchroCustomer(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            GlobalParameter gp = new PageGlobal().GetGlobalParameter();


            string kpName = string.Empty;
           
            string sql = Portal.gc.AccounBook.SQLB1_1;
            DataSet myDs = ExecQuery(sql);


            totalNum = myDs.Tables[0].Rows.Count;
            double intervalV = 1;
            // With no rows the loop never runs, and the step keeps its default of 1.
            if (totalNum > 0) intervalV = 100 * (1 / (double)totalNum);

            DataTableReader r = myDs.CreateDataReader();
            GarvoDex_CustomerInfo info = null;
            int insertCusNum=0;
            int modifyCusNum = 0;
            int progressBarindex = 1;
            while (r.Read())
            {
                // Matching by usercode means two source rows with the same code update one local
                // record, and both count as handled.
                info = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(r["usercode"].ToString());
                if (info == null)
                {
                    info = new GarvoDex_CustomerInfo();
                    info.ID = GenerateId();
                    info.TypeId = r["typeid"].ToString();
                    info.Code = r["usercode"].ToString();
                    info.Name = r["fullname"].ToString();
                    info.SimpleN = r["PYZJM"].ToString();
                    info.DutyNo = r["TaxNumber"].ToString();
                    // Address and phone are combined with two spaces and trimmed, giving the same
                    // format that SynchroCustomerWithBill stores.
                    info.Address = (r["Address"].ToString() + "  " + r["LinkPhone"].ToString()).Trim();
                    info.BankAccount = (r["Bank"].ToString() + "  " + r["Account"].ToString()).Trim();
                    info.CreateTime = DateTime.Now;
                    info.ExtendField1 = r["fullname"].ToString();
                    BLLFactory<GarvoDex_Customer>.Instance.Insert(info);
                    insertCusNum++;
                }
                else
                {
                    info.TypeId = r["typeid"].ToString();
                    info.Code = r["usercode"].ToString();
                    info.ExtendField1 = r["fullname"].ToString();
                    info.SimpleN = r["PYZJM"].ToString();
                    if (gp.FlagEnableSyscCustomer.Equals("1"))
                    {
                        info.DutyNo = r["TaxNumber"].ToString();
                        info.Address = (r["Address"].ToString() + "  " + r["LinkPhone"].ToString()).Trim();
                        info.BankAccount = (r["Bank"].ToString() + "  " + r["Account"].ToString()).Trim();
                        info.Name = r["fullname"].ToString();
                    }
                    info.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Update(info, info.ID);
                    modifyCusNum++;
                }

                // Progress is reported after each customer, whether it was inserted or updated.
                int nowValue = Convert.ToInt32(intervalV * progressBarindex);
                worker.ReportProgress(nowValue);


                progressBarindex++;
            }

            insertNum = insertCusNum;
            modifyNum = modifyCusNum;
        }


        /// <summary>
        /// Mirrors every source product from SQLC1_1, using the same comma removal, byte truncation
        /// and Sync flags as SynchroProductWithBill, and counts inserts and updates. With 3
        /// products the step is about 33.33; Convert.ToInt32 rounds the reports to 33, 67 and 100.
        /// </summary>
        public override void SynchroProduct(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            GlobalParameter gp = new PageGlobal().GetGlobalParameter();

  
            string kpName = string.Empty;

            string sql =Portal.gc.AccounBook.SQLC1_1;
            DataSet myDs = ExecQuery(sql);

            totalNum = myDs.Tables[0].Rows.Count;
            double intervalV = 1;
            if (totalNum > 0) intervalV = 100 * (1 / (double)totalNum);

            DataTableReader r = myDs.CreateDataReader();
            GarvoDex_ProductInfo info = null;
            int insertProNum = 0;
            int modifyProNum = 0;
            int progressBarindex = 1;
            while (r.Read())
            {
                // Products are matched by UserCode, and the typeid from the source is copied onto
                // the local record in both branches.
                info = BLLFactory<GarvoDex_Product>.Instance.FindByCode(r["UserCode"].ToString());
                string name = r["FullName"].ToString().Replace(",", "");
                string standard = r["Standard"].ToString().Replace(",", "");
                string type = r["Type"].ToString().Replace(",", "");
                if (info == null)
                {
                    info = new GarvoDex_ProductInfo();
                    info.ID = GenerateId();
                    info.TypeId = r["typeid"].ToString();
                    info.Code = r["UserCode"].ToString();
                    info.Name = gp.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86) : name) : (Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                    info.SimpleN = r["Namepy"].ToString();
                    info.Sku =Encoding.Default.GetByteCount(standard) > 40 ? TextUnit.CutByteString(standard, 40) : standard;
                    info.ExtendField4 = Encoding.Default.GetByteCount(type) > 40 ? TextUnit.CutByteString(type, 40) : type;
                    info.Unit = r["Unit1"].ToString();
                    info.ExtendField1 = name;
                    info.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Insert(info);
                    insertProNum++;
                }
                else
                {
                    info.TypeId = r["typeid"].ToString();
                    info.Code = r["UserCode"].ToString();
                    info.ExtendField1 = name;
                    // Without the flag, an existing product's display name stays as stored, while
                    // ExtendField1 always receives the new comma-free name.
                    if (gp.FlagEnableSyncProductName.Equals("1"))
                    {
                        info.Name = gp.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86) : name) : (Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                    }
                    info.SimpleN = r["Namepy"].ToString();
                    if (gp.FlagEnableSyncSku.Equals("1"))
                    {
                        info.Sku = Encoding.Default.GetByteCount(standard) > 40 ? TextUnit.CutByteString(standard, 40) : standard;
                    }
                    if (gp.FlagEnableSyncType.Equals("1"))
                    {
                        info.ExtendField4 = Encoding.Default.GetByteCount(type) > 40 ? TextUnit.CutByteString(type, 40) : type;
                    }
                    info.Unit = r["Unit1"].ToString();
                    info.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Update(info, info.ID);
                    modifyProNum++;
                }

                int nowValue = Convert.ToInt32(intervalV * progressBarindex);
                worker.ReportProgress(nowValue);


                progressBarindex++;
            }
            insertNum = insertProNum;
            modifyNum = modifyProNum;
        }
        /// <summary>
        /// Returns the first result table of SQLD1_1 unchanged, with whatever column names that
        /// template produces.
        /// </summary>
        public override DataTable GetProductCategory()
        {
  
            string sql = Portal.gc.AccounBook.SQLD1_1;
            DataSet myDs = ExecQuery(sql);

            return myDs.Tables[0];
        }
        /// <summary>
        /// Writes the invoice number, code and date back to the source database for a sale number
        /// and bill type. SQLF1_1 is filled with placeholders {0} to {4} in that order, each value
        /// with its quotes doubled, and runs through ExecOperation without reading a result.
        /// </summary>
        public override void ReWriteGjp(string SaleNo, string InvoiceNo, string InvoiceCode, string InvoiceDate, string billType)
        {
            string sql = string.Format(Portal.gc.AccounBook.SQLF1_1, EscapeQuote(SaleNo), EscapeQuote(InvoiceNo), EscapeQuote(InvoiceCode), EscapeQuote(InvoiceDate), EscapeQuote(billType));

            ExecOperation(sql);
        }  
    }
}

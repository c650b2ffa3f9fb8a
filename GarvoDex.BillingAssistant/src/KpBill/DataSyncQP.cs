/*
 * Copies bills, their detail lines, customers and products from an external accounting database or
 * an Excel sheet into the local stores reached through BLLFactory. Database queries are built from
 * templates on Portal.gc.AccounBook: BuilderSql picks the bill query, GetBillData turns its result
 * into a preview table, and SynchroBill inserts or refreshes the chosen bills. For each bill it
 * first syncs the customer, then the detail lines, and each detail line syncs its product. The
 * Excel path groups sheet rows by bill number and writes a result message into every row. Counts
 * return through out parameters and progress goes to a BackgroundWorker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using WHC.Framework.Commons;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.BillingAssistant.UI.Other;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// /单据同步类
    /// </summary>
    public class DataSyncQP : BaseDataSync
    {
        /// <summary>
        /// 单据类型
        /// </summary>
        private string billtype = string.Empty;

        /// <summary>
        /// The constructor does no setup. Each public method reads its own global parameters and
        /// runs its own queries on every call.
        /// </summary>
        public DataSyncQP()
        {
        }

        /// <summary>
        /// 构造SQL语句
        /// </summary>
        /// <param name="billImportPara"></param>
        /// <returns></returns>
        private string BuilderSql(BillImportPara billImportPara)
        {
            // str collects bill type codes for the combined-query branch. Its start value "-1" is
            // stripped later and put back when no code was added, so the SQLA1_1 template never
            // receives an empty code list.
            string str = "-1";
            string[] ary = null;
            List<string> ls = null;
            if (!string.IsNullOrEmpty(billImportPara.BillType))
            {
                // BillType is a comma-separated list of selected type names. Each part is matched
                // by exact string, through IndexOf, against entries of the base class BillType
                // array.
                ary = billImportPara.BillType.Split(',');
                ls = new List<string>(ary);
            }
            string statement = string.Empty;
            // The branches are checked in priority order. A selection containing BillType[1] uses
            // SQLA2_1 whatever else is selected. Next, BillType[4] uses SQLA5_1. Only when neither
            // is selected are types 0, 2 and 3 merged into one SQLA1_1 query. For example, a
            // selection of BillType[1] and BillType[0] runs only SQLA2_1.
            if (ls.IndexOf(BillType[1]) > -1)
            {
                string[] BillTypearray = billImportPara.BillType.Split(',');
                //查询可入库、入库单
                statement = string.Format(Portal.gc.AccounBook.SQLA2_1, new object[] { EscapeSqlText(billImportPara.DateFrom), EscapeSqlText(billImportPara.DateTo), EscapeSqlText(billImportPara.BillFrom), EscapeSqlText(billImportPara.Customer) });
            }
            else if (ls.IndexOf(BillType[4]) > -1)
            {
                // string.Format fills the template's {n} placeholders by position, so they must
                // follow this argument order: date from, date to, bill source, customer. Every
                // argument first passes through EscapeSqlText so quotes inside user text cannot
                // end a literal.
                statement = string.Format(Portal.gc.AccounBook.SQLA5_1, new object[] { EscapeSqlText(billImportPara.DateFrom), EscapeSqlText(billImportPara.DateTo), EscapeSqlText(billImportPara.BillFrom), EscapeSqlText(billImportPara.Customer)});
            }
            else
            {
                //sale
                if (ls.IndexOf(BillType[0]) > -1)
                    str = "11";
                //305入库单
                if (ls.IndexOf(BillType[2]) > -1)
                    str += "305";
                //退货单
                if (ls.IndexOf(BillType[3]) > -1)
                    str += "45";
                // Worked example: BillType[2] alone gives "-1" + "305" = "-1305", and removing
                // "-1" leaves "305". BillType[0] and BillType[2] give "11" + "305" = "11305",
                // because the "11" assignment already replaced the start value. BillType[3] alone
                // gives "-145", which becomes "45". Nothing selected leaves "-1", which becomes
                // empty and is set back to "-1" below.
                str = str.Replace("-1", "");
                if (string.IsNullOrEmpty(str))
                    str = "-1";
                // SQLA1_1 takes the code string as {0}, which shifts the date, source and customer
                // values to {1} through {4}. The code string is built here only from fixed digits,
                // so it is passed without escaping.
                statement = string.Format(Portal.gc.AccounBook.SQLA1_1, new object[] { str, EscapeSqlText(billImportPara.DateFrom), EscapeSqlText(billImportPara.DateTo), EscapeSqlText(billImportPara.BillFrom), EscapeSqlText(billImportPara.Customer)  });
            }
            // Returns the statement as text. GetBillData and SynchroBill both pass it to
            // ExecQuery, so the preview and the sync read the same rows for the same parameters.
            return statement;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static object EscapeSqlText(object value)
        {
            // Only string values are changed: each single quote is doubled, which is how an SQL
            // text literal holds a quote, so a'b becomes a''b. A non-string value, including null,
            // is returned as given and left for string.Format to render.
            string text = value as string;
            return text == null ? value : text.Replace("'", "''");
        }

        /// <summary>
        /// 获取单据数据
        /// </summary>
        /// <param name="billImportPara"></param>
        /// <returns></returns>
        public override DataTable GetBillData(BillImportPara billImportPara)
        {
            // GetBillData runs the bill query, then reshapes and filters the first result table
            // into the preview table defined below. The only store it can write to is the customer
            // store, through SynchroCustomerWithBill.
            string sql = BuilderSql(billImportPara);
            DataSet ds = ExecQuery(sql);
            DataTable tblData = ds.Tables[0];

            //过滤多余数据，创建一个对应页面数据源的格式Table
            string Property1 = "单据编号";
            string Property2 = "单位全名";
            string Property5 = "金额";
            string Property7 = "时间";
            string Property8 = "摘要";
            string Property9 = "备注";
            // The preview columns are created in this order: bill number, unit full name, amount,
            // time, summary, remark. Each Rows.Add below must pass its values in the same order.
            DataTable newTblData = DataTableHelper.CreateTable(string.Format("{0},{1},{2},{3},{4},{5}", Property1, Property2, Property5, Property7, Property8, Property9));
            string[] BillTypearray = billImportPara.BillType.Split(',');
            List<string> BillTypels = new List<string>(BillTypearray);
            // This test, where the selection has BillType[4] but not BillType[1], is the SQLA5_1
            // case from BuilderSql. When that result lacks a comment column, one with an empty
            // default is added. This lets the comment LIKE filter and the row reads below run
            // without a missing-column error.
            if (BillTypels.IndexOf(BillType[4]) > -1 && BillTypels.IndexOf(BillType[1]) < 0)
            {
                // The column is added only when absent, so a result that already has comment is
                // not changed.
                if (!tblData.Columns.Contains("comment"))
                {
                    DataColumn dc = new DataColumn("comment", typeof(System.String));
                    dc.DefaultValue = "";
                    tblData.Columns.Add(dc);
                }
                
            }

            //通过设置及以前所选条件进行过滤
             string filterstring = "comment like '%" + (billImportPara.Comment ?? "").Replace("'", "''") + "%' AND explain like '%" + (billImportPara.Explain ?? "").Replace("'", "''") + "%'";

            //过滤已存在数据
            List<GarvoDex_BillInfo> ls = BLLFactory<GarvoDex_Bill>.Instance.GetAll();
            // strSaleNo quotes every stored SaleNo with its quotes doubled and joins them with
            // commas, for example 'A1','B''2'; a null SaleNo becomes ''. Together with the comment
            // and explain LIKE filter built above, this excludes rows whose bill number was
            // already imported. A null Comment or Explain in the parameters is treated as empty
            // text, leaving only the % wildcards.
            string strSaleNo = string.Join(",", ls.Select(o => ("'" + (o.SaleNo ?? "").Replace("'", "''") + "'")));
            // When the local store holds no bills, the NOT IN clause is left out, so the filter
            // expression never contains an empty IN list.
            if (ls.Count > 0)
            {
                filterstring = filterstring + " AND BillCode NOT IN (" + strSaleNo + ")";
            }
            // DataTable.Select evaluates the filter in memory on the query result, not in the
            // database. The LIKE patterns of the form %text% keep rows whose comment and explain
            // contain the user's text.
            DataRow[] foundRows = tblData.Select(filterstring);

            foreach (DataRow r in foundRows)
            {
                // The same test as above picks the unit key column: btypeid in the SQLA5_1 case,
                // btype otherwise. Property3 starts as that raw key. It is replaced by the
                // customer name when a local customer is found by FindByTypeId, or is created or
                // refreshed by SynchroCustomerWithBill.
                string Property3 = Convert.ToString(!(BillTypels.IndexOf(BillType[4]) <= -1 || BillTypels.IndexOf(BillType[1]) >= 0) ? Convert.ToString(r["btypeid"]) : Convert.ToString(r["btype"]));
                GarvoDex_CustomerInfo ent = BLLFactory<GarvoDex_Customer>.Instance.FindByTypeId(!(BillTypels.IndexOf(BillType[4]) <= -1 || BillTypels.IndexOf(BillType[1]) >= 0) ? Convert.ToString(r["btypeid"]) : Convert.ToString(r["btype"]));
                if (ent == null)
                    ent = SynchroCustomerWithBill(!(BillTypels.IndexOf(BillType[4]) <= -1 || BillTypels.IndexOf(BillType[1]) >= 0) ? Convert.ToString(r["btypeid"]) : Convert.ToString(r["btype"]));
                if (ent != null)
                {
                    Property3 = ent.Name;
                }
                // Rows with billtype 45, marked in the source as return bills, get totalMoney
                // negated in the result table so they show as negative amounts. The SQLA5_1 case
                // reads TaxTotalMoney instead, and this negation does not touch that column.
                if (Convert.ToInt32(r["billtype"]) == 45) //退货单
                    r["totalMoney"] = -Convert.ToDecimal(r["totalMoney"]);
                // In the SQLA5_1 case the summary cell is written empty, because that result only
                // has the added default comment column. Otherwise it takes the row's comment. The
                // amount comes from TaxTotalMoney in the SQLA5_1 case and from totalMoney
                // otherwise.
                if (BillTypels.IndexOf(BillType[4]) > -1 && BillTypels.IndexOf(BillType[1]) < 0)
                    newTblData.Rows.Add(r["Billcode"], Property3, !(BillTypels.IndexOf(BillType[4]) <= -1 || BillTypels.IndexOf(BillType[1]) >= 0) ? r["TaxTotalMoney"] : r["totalMoney"], r["billDate"], "", r["explain"]);
                else
                    newTblData.Rows.Add(r["Billcode"], Property3, !(BillTypels.IndexOf(BillType[4]) <= -1 || BillTypels.IndexOf(BillType[1]) >= 0) ? r["TaxTotalMoney"] : r["totalMoney"], r["billDate"], r["comment"], r["explain"]);
            }
            // Preview rows follow the order of foundRows, which is the order of the query result.
            return newTblData;
        }

        /// <summary>
        /// 同步单据
        /// </summary>
        /// <param name="billImportPara"></param>
        /// <param name="worker"></param>
        public override void SynchroBill(BillImportPara billImportPara, System.ComponentModel.BackgroundWorker worker, out int totalbillNum, out int insertbillNum, out int modifybillNum, out int totalSumNum, out int insertSumNum)
        {

            GlobalParameter g = new PageGlobal().GetGlobalParameter();
            // SynchroBill rebuilds the same query as GetBillData, so BillImportPara must carry the
            // same filters used for the preview. Only rows whose Billcode appears in
            // BillSaleNoList are written.
            string sql = BuilderSql(billImportPara);
            DataSet ds = ExecQuery(sql);
            // An explain column with an empty default is added when absent, because every
            // processed row reads explain into the bill's ExtendField5.
            if (!ds.Tables[0].Columns.Contains("explain"))
            {
                DataColumn dc = new DataColumn("explain", typeof(System.String));
                dc.DefaultValue = "";
                ds.Tables[0].Columns.Add(dc);
            }
            totalSumNum = insertSumNum = 0;
            double Precent = 1;
            // DataTableReader walks the first result table row by row. The loop below reads
            // columns by name from the current row.
            DataTableReader dr = ds.CreateDataReader();
            GarvoDex_BillInfo ent = null;
            int insertbillnum = 0;
            int modifybillnum = 0;
            // a counts the processed bills, starting at 1, and drives the progress value.
            int a = 1;
            int totalsum = 0;
            int insertsum = 0;
            decimal totalQty = 0;
            decimal totalAmount = 0;

            string[] BillTypearray = billImportPara.BillType.Split(',');
            List<string> BillTypels = new List<string>(BillTypearray);
            while (dr.Read())
            {
                // BillSaleNoList holds the bill numbers chosen for import. Rows not in it are
                // skipped and do not advance the progress counter.
                if (billImportPara.BillSaleNoList.Contains(dr["Billcode"].ToString()))
                {
                    // The customer is synced before the bill is looked up. As a result, the local
                    // customer is created or refreshed even when the bill itself is then left
                    // unchanged. cust is null when the source query returns no unit for the key,
                    // and in that case the bill's customer fields stay unset.
                    GarvoDex_CustomerInfo cust = SynchroCustomerWithBill(!(BillTypels.IndexOf(BillType[4]) <= -1 || BillTypels.IndexOf(BillType[1]) >= 0) ? Convert.ToString(dr["btypeid"]) : Convert.ToString(dr["btype"]));
                    // Bills are matched by a SaleNo equal to the source Billcode. No match inserts
                    // a new bill with Status 0. A match is rewritten only while its Status is 0.
                    ent = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(dr["Billcode"].ToString());
                    if (ent == null)
                    {
                        ent = new GarvoDex_BillInfo();
                        ent.ID = GenerateId();
                        ent.SaleNo = dr["Billcode"].ToString();
                        ent.Status = 0;
                        ent.Type = "-";
                        ent.BtypeId = !(BillTypels.IndexOf(BillType[4]) <= -1 || BillTypels.IndexOf(BillType[1]) >= 0) ? Convert.ToString(dr["btypeid"]) : Convert.ToString(dr["btype"]);
                        if (cust != null)
                        {
                            ent.CustomerName = cust.Name;
                            ent.CustomerInfo = cust.Address;
                            ent.CustomerDutyNo = cust.DutyNo;
                            ent.CustomerBank = cust.BankAccount;
                            ent.ExtendField1 = cust.ExtendField1;
                        }
                        ent.Payee = "-";
                        ent.Reviewer = "-";
                        ent.CreateTime = DateTime.Now;
                        // Detail lines are written first under the new bill ID. They are keyed by
                        // a "BillnumberId,BillType" pair that SynchroBillRelation splits again.
                        // The quantity and amount totals it returns are stored as strings in
                        // ExtendField2 and ExtendField3 before the bill row itself is inserted.
                        SynchroBillRelation(null, dr["BillnumberId"].ToString() + "," + dr["BillType"].ToString(), ent.ID, out totalsum, out insertsum, out totalQty, out totalAmount);
                        ent.ExtendField2 = totalQty.ToString();
                        ent.ExtendField3 = totalAmount.ToString();
                        ent.ExtendField5 = dr["explain"].ToString();
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(ent);
                        insertbillnum++;
                        // totalsum and insertsum hold only the current bill's detail counts and
                        // are added to the run totals here.
                        totalSumNum += totalsum; insertSumNum += insertsum;
                    }
                    else
                    {
                        //修改单据，只修改单据未开的单据
                        if (ent.Status == 0)
                        {
                            // Only bills with Status 0 reach this point. A bill with any other
                            // status keeps its header and details unchanged and counts neither as
                            // inserted nor as modified.
                            ent.SaleNo = dr["Billcode"].ToString();
                            ent.Status = 0;
                            ent.Type = "-";
                            ent.BtypeId = !(BillTypels.IndexOf(BillType[4]) <= -1 || BillTypels.IndexOf(BillType[1]) >= 0) ? Convert.ToString(dr["btypeid"]) : Convert.ToString(dr["btype"]);
                            if (cust != null)
                            {
                                ent.CustomerName = cust.Name;
                                ent.CustomerInfo = cust.Address;
                                ent.CustomerDutyNo = cust.DutyNo;
                                ent.CustomerBank = cust.BankAccount;
                                ent.ExtendField1 = cust.ExtendField1;
                            }
                            ent.Payee = "-";
                            ent.Reviewer = "-";
                            ent.CreateTime = DateTime.Now;
                            // Existing detail rows of this bill are deleted by a BillID condition
                            // before the details are read again. This makes a refresh replace the
                            // detail set instead of adding to it. ent.ID comes from the local
                            // store.
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID = '{0}' ", ent.ID));
                            SynchroBillRelation(null, dr["BillnumberId"].ToString() + "," + dr["BillType"].ToString(), ent.ID, out totalsum, out insertsum, out totalQty, out totalAmount);
                            ent.ExtendField2 = totalQty.ToString();
                            ent.ExtendField3 = totalAmount.ToString();
                            ent.ExtendField5 = dr["Explain"].ToString();
                            BLLFactory<GarvoDex_Bill>.Instance.Update(ent, ent.ID);
                            modifybillnum++;
                            totalSumNum += totalsum; insertSumNum += insertsum;
                        }
                    }
                    // 提示进度
                    if (totalsum > 0)
                        Precent = 100 * (1.0 / totalsum);
                    // Precent is 100 divided by the detail count of the latest synced bill,
                    // multiplied by the bill counter a. For example, a latest bill with 4 details
                    // gives Precent 25, and the second processed bill reports 50. When totalsum is
                    // 0, Precent keeps its previous value.
                    int currentSpeed = Convert.ToInt32(Precent * a);
                    worker.ReportProgress(currentSpeed);
                    a++;
                }
            }
            // The total bill count is inserted plus modified, so bills left unchanged because of a
            // non-zero Status are not counted.
            totalbillNum = insertbillnum + modifybillnum;
            insertbillNum = insertbillnum;
            modifybillNum = modifybillnum;
        }

        /// <summary>
        /// 生成ID
        /// </summary>
        /// <returns></returns>
        private string GenerateId()
        {
            // GenerateId multiplies (b + 1) over the 16 bytes of a new Guid, so no factor is zero.
            // The Int64 product wraps on overflow in C#'s default unchecked context. The current
            // DateTime.Now.Ticks is then subtracted and the result formatted as lowercase hex. A
            // negative value prints in its 16-digit two's-complement form.
            Int64 ret = 1;
            //根据guid产生的byte值累乘
            foreach (byte b in System.Guid.NewGuid().ToByteArray())
            {
                // Worked example of the loop: bytes 0, 1 and 2 alone would give 1 * 2 * 3 = 6, so
                // a zero byte leaves the product unchanged.
                ret *= (b + 1);
            }
            //减去当前时间刻度
            return string.Format("{0:x}", ret - DateTime.Now.Ticks);
        }

        /// <summary>
        /// 同步开票明细表数据
        /// </summary>
        /// <param name="drs"></param>
        /// <param name="vchCode"></param>
        /// <returns></returns>
        public override void SynchroBillRelation(DataRow[] drs, string vchCode, string billId, out int totalNum, out int insertNum, out decimal totalQty, out decimal totalAmount)
        {
            // All four out values are set before any query, so the caller gets zeros for a bill
            // with no detail rows.
            totalQty = 0;
            totalAmount = 0;
            totalNum = 0;
            insertNum = 0;

            //保存明细记录
            string[] Aary = vchCode.Split(',');
            // vchCode is expected in the form BillnumberId,BillType. Anything that does not split
            // into exactly two parts keeps Billnumberid "0" and an empty type. An empty type
            // matches no case below and leaves sql empty.
            string Billnumberid = "0";
            string Bcytype = "";
            if (Aary.Length == 2)
            {
                Billnumberid = Aary[0];
                Bcytype = Aary[1];
            }
            string sql = string.Empty;
            // Each bill type code picks its detail query. Codes 11, 305 and 45 use the SQLA1_2,
            // SQLA3_2 and SQLA4_2 templates, 162 and 207 share SQLA5_2, and 160 and 6 call a
            // stored procedure with a fixed table name and query type. The bill number is inserted
            // as given, without quotes.
            switch (Bcytype)
            {
                case "11":
                    sql = string.Format(Portal.gc.AccounBook.SQLA1_2, Billnumberid);
                    break;
                case "160":
                    sql = string.Format("exec Web_StatDraftQuery @chvBillNumberID={0},@chvTableName=N'SaleGoodsExchangeBill',@chrQueryType=N'4'", Billnumberid);
                    break;
                case "6":
                    sql = string.Format("exec Web_StatDraftQuery @chvBillNumberID={0},@chvTableName=N'BuyBackBill',@chrQueryType=N'3'", Billnumberid);
                    break;
                case "162":
                    sql = string.Format(Portal.gc.AccounBook.SQLA5_2, Billnumberid);
                    break;
                case "207":
                    sql = string.Format(Portal.gc.AccounBook.SQLA5_2, Billnumberid);
                    break;
                case "305":
                    sql = string.Format(Portal.gc.AccounBook.SQLA3_2, Billnumberid);
                    break;
                case "45":
                    sql = string.Format(Portal.gc.AccounBook.SQLA4_2, Billnumberid);
                    break;
            }
            DataSet ds = ExecQuery(sql);
            // totalNum counts every detail row returned, including rows later skipped because no
            // product could be synced.
            totalNum = ds.Tables[0].Rows.Count;
            DataTableReader dr = ds.CreateDataReader();
            GarvoDex_BillRelationInfo ent = null;
            int inserti = 1;
            while (dr.Read())
            {
                // Each detail row first syncs its product by typeid through
                // SynchroProductWithBill. A null result skips the row through continue before
                // inserti is advanced, so nothing is written for it.
                GarvoDex_ProductInfo pro = SynchroProductWithBill(dr["typeid"].ToString());
                
                    ent = new GarvoDex_BillRelationInfo();
                    ent.ID = GenerateId();
                    ent.BillID = billId;
                    if (pro != null)
                    {
                        ent.ProductCode = pro.Code;
                        // Commas are removed from the product name, sku and ExtendField1 copied
                        // into the detail row.
                        ent.ProductName = pro.Name.Replace(",", "");
                        ent.ProductSku = pro.Sku.Replace(",", "");
                        ent.ProductUnit = pro.Unit;
                        ent.ProductDutyCode = pro.DutyCode;
                        ent.ExtendField1 = pro.ExtendField1.Replace(",", "");
                        ent.ExtendField3 = pro.ExtendField3;
                        ent.ExtendField4 = pro.ExtendField4;
                        // DutyPercent parses the product's ExtendField5 after removing %. For
                        // example, "13%" gives 13, and an empty value or "%" alone gives 0.
                        // Convert.ToInt32 throws on any other non-numeric text.
                        ent.DutyPercent = string.IsNullOrEmpty(pro.ExtendField5) ? 0 : string.IsNullOrEmpty(pro.ExtendField5.Replace("%", "")) ? 0 : Convert.ToInt32(pro.ExtendField5.Replace("%", ""));
                    }
                    else
                    {
                        continue;
                    }
                    ent.PtypeId = dr["typeid"].ToString();
                    // Types 6 and 45 store quantity and tax-inclusive amount negated, so those
                    // bills add negative values to totalQty and totalAmount. Other types keep the
                    // source signs.
                    if (Bcytype.Equals("6") || Bcytype.Equals("45"))
                        ent.ProductNum = -Convert.ToDecimal(dr["Qty"]);
                    else
                        //数量取正数
                        ent.ProductNum = Convert.ToDecimal(dr["Qty"]);
                    ent.PriceInDuty = Convert.ToDecimal(dr["TaxPrice"]);
                    if (Bcytype.Equals("6") || Bcytype.Equals("45"))
                        ent.AmountInDuty = -Convert.ToDecimal(dr["TaxTotal"]);
                    else
                        ent.AmountInDuty = Convert.ToDecimal(dr["TaxTotal"]);
                    // A zero tax-inclusive price sets ExtendField5 to "1" on the detail row.
                    if (ent.PriceInDuty == 0)
                        ent.ExtendField5 = "1";
                    ent.CreateTime = DateTime.Now;
                    ent.ExtendField7 = pro.ExtendField7;
                    ent.ExtendField8 = pro.ExtendField9;
                    // SortV numbers the inserted rows 1, 2, 3 in source order. Skipped rows never
                    // reach inserti++, so the numbering has no gaps.
                    ent.SortV = inserti;
                    totalQty += ent.ProductNum;
                    totalAmount += ent.AmountInDuty;
                    //是否折扣
                    if (ent.DutyPercent > 0)//有折扣
                    {
                        // With a positive rate, the inclusive amount is split. For 13 percent and
                        // AmountInDuty 113, RateDuty is 1.13, AmountNoDuty is 113 / 1.13 = 100 and
                        // DutyNum is 100 * 0.13 = 13. A price of 11.3 gives PriceNoDuty 10. All
                        // results are rounded to 15 decimal places.
                        decimal RadixDuty = Convert.ToDecimal(ent.DutyPercent) / 100;
                        decimal RateDuty = 1 + RadixDuty;
                        ent.DutyNum = Math.Round((ent.AmountInDuty / RateDuty) * RadixDuty, 15);
                        ent.PriceNoDuty = Math.Round((ent.PriceInDuty / RateDuty), 15);
                        ent.AmountNoDuty = Math.Round((ent.AmountInDuty / RateDuty), 15);
                    }
                    else
                    {
                        // With a zero or negative rate, the divisor is 1 and the tax factor is 0.
                        // DutyNum is therefore 0, and the no-tax price and amount equal the
                        // inclusive ones.
                        decimal DutyBH = 0;
                        decimal RateDuty = 1 + DutyBH;
                        ent.DutyNum = Math.Round((ent.AmountInDuty / RateDuty) * DutyBH, 15);
                        ent.PriceNoDuty = Math.Round((ent.PriceInDuty / RateDuty), 15);
                        ent.AmountNoDuty = Math.Round((ent.AmountInDuty / RateDuty), 15);
                    }
                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(ent);
                    inserti++;
                
            }
            // insertNum is the number of inserted detail rows, because inserti started at 1.
            insertNum = inserti - 1;
        }

        /// <summary>
        /// 同步购方单位
        /// </summary>
        /// <param name="btypeid"></param>
        /// <returns></returns>
        private GarvoDex_CustomerInfo SynchroCustomerWithBill(string btypeid)
        {
            // Global parameters are read on each call. FlagEnableSyscCustomer decides which fields
            // of an existing customer are refreshed.
            GlobalParameter g = new PageGlobal().GetGlobalParameter();
            //根据单据的Btypeid找出购方单位信息
            string sql = string.Format(Portal.gc.AccounBook.SQLB1_2, btypeid);
            // The SQLB1_2 template receives btypeid without escaping. Only the first returned row
            // is used.
            DataSet ds = ExecQuery(sql);
            DataTableReader dr = ds.CreateDataReader();
            GarvoDex_CustomerInfo ent = null;
            if (dr.Read())
            {
                // Local customers are matched by a Code equal to the source usercode, not by the
                // key passed in.
                ent = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(dr["usercode"].ToString());
                if (ent == null)
                {
                    ent = new GarvoDex_CustomerInfo();
                    ent.ID = GenerateId();
                    ent.TypeId = dr["typeid"].ToString();
                    ent.Code = dr["usercode"].ToString();
                    ent.Name = dr["fullname"].ToString();
                    ent.SimpleN = dr["pycode"].ToString();
                    ent.DutyNo = dr["TaxNumber"].ToString();
                    // Address joins TelAndAddress and tel1 with two spaces and then trims, so an
                    // empty tel1 leaves no trailing spaces. BankAccount joins BankName and
                    // BankAndAcount in the same way.
                    ent.Address = (dr["TelAndAddress"].ToString() + "  " + dr["tel1"].ToString()).Trim();
                    ent.BankAccount = (dr["BankName"].ToString() + "  " + dr["BankAndAcount"].ToString()).Trim();
                    ent.ExtendField1 = dr["fullname"].ToString();
                    ent.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Insert(ent);
                }
                else
                {
                    // For an existing customer, typeid, code, pinyin code, ExtendField1 and
                    // CreateTime are always refreshed. Tax number, address, bank and name are
                    // refreshed only when FlagEnableSyscCustomer is "1"; otherwise the local
                    // values are kept.
                    ent.TypeId = dr["typeid"].ToString();
                    ent.Code = dr["usercode"].ToString();
                    ent.SimpleN = dr["pycode"].ToString();
                    if (g.FlagEnableSyscCustomer.Equals("1"))
                    {
                        ent.DutyNo = dr["TaxNumber"].ToString();
                        ent.Address = (dr["TelAndAddress"].ToString() + "  " + dr["tel1"].ToString()).Trim();
                        ent.BankAccount = (dr["BankName"].ToString() + "  " + dr["BankAndAcount"].ToString()).Trim();
                        ent.Name = dr["fullname"].ToString();
                    }
                    ent.ExtendField1 = dr["fullname"].ToString();
                    ent.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Update(ent, ent.ID);
                }
            }
            // Returns null when the source query returns no row, and no local record is touched in
            // that case.
            return ent;
        }

        /// <summary>
        /// 同步商品档案
        /// </summary>
        /// <param name="ptypeid"></param>
        private GarvoDex_ProductInfo SynchroProductWithBill(string ptypeid)
        {
            GlobalParameter g = new PageGlobal().GetGlobalParameter();
            //根据单据的ptypeid找出产品信息
            string sql = string.Format(Portal.gc.AccounBook.SQLC1_2, ptypeid);
            // Products follow the same insert-or-update pattern as customers. They are matched
            // locally by a Code equal to the source UserCode. The SQLC1_2 template receives
            // ptypeid unescaped, and only the first row is read.
            DataSet ds = ExecQuery(sql);
            DataTableReader dr = ds.CreateDataReader();
            GarvoDex_ProductInfo ent = null;
            if (dr.Read())
            {
                ent = BLLFactory<GarvoDex_Product>.Instance.FindByCode(dr["UserCode"].ToString());
                // Commas are stripped from full name, standard and type before any use, so the
                // product texts stored from this path contain no commas.
                string FullName = dr["FullName"].ToString().Replace(",", "");
                string Standard = dr["Standard"].ToString().Replace(",", "");
                string ExtendField4 = dr["Type"].ToString().Replace(",", "");
                if (ent == null)
                {
                    ent = new GarvoDex_ProductInfo();
                    ent.ID = GenerateId();
                    ent.TypeId = dr["typeid"].ToString();
                    ent.Code = dr["UserCode"].ToString();
                    // The name limit, measured in Encoding.Default bytes, is 86 when SystemType
                    // contains the fixed marker string and 100 otherwise. Longer names go through
                    // TextUnit.CutByteString with that limit. ExtendField1 keeps the whole
                    // comma-free name.
                    ent.Name = g.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(FullName) > 86 ? TextUnit.CutByteString(FullName, 86) : FullName) : (Encoding.Default.GetByteCount(FullName) > 100 ? TextUnit.CutByteString(FullName, 100) : FullName);
                    ent.SimpleN = dr["PyCode"].ToString();
                    // Sku and ExtendField4 use a 40-byte limit, measured the same way.
                    ent.Sku = Encoding.Default.GetByteCount(Standard) > 40 ? TextUnit.CutByteString(Standard, 40) : Standard;
                    ent.ExtendField4 = Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                    ent.Unit = dr["Unit1"].ToString();
                    ent.ExtendField1 = FullName;
                    ent.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Insert(ent);
                }
                else
                {
                    // For an existing product, ExtendField1, code, typeid, SimpleN, unit and
                    // CreateTime are always refreshed. Name, sku and ExtendField4 change only when
                    // their own flags are "1".
                    ent.TypeId = dr["typeid"].ToString();
                    ent.Code = dr["UserCode"].ToString();
                    ent.ExtendField1 = FullName;
                    if (g.FlagEnableSyncProductName.Equals("1"))
                    {
                        ent.Name = g.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(FullName) > 86 ? TextUnit.CutByteString(FullName, 86) : FullName) : (Encoding.Default.GetByteCount(FullName) > 100 ? TextUnit.CutByteString(FullName, 100) : FullName);
                    }
                    // SimpleN here reads the Namepy column of the SQLC1_2 result, while a new
                    // product reads PyCode.
                    ent.SimpleN = dr["Namepy"].ToString();
                    if (g.FlagEnableSyncSku.Equals("1"))
                    {
                        ent.Sku = Encoding.Default.GetByteCount(Standard) > 40 ? TextUnit.CutByteString(Standard, 40) : Standard;
                    }
                    if (g.FlagEnableSyncType.Equals("1"))
                    {
                        ent.ExtendField4 = Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                    }
                    ent.Unit = dr["Unit1"].ToString();
                    ent.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Update(ent, ent.ID);
                }
            }
            // Returns null when SQLC1_2 yields no row. SynchroBillRelation then skips that detail
            // line.
            return ent;
        }

        #region Excel同步单据
        /// <summary>
        /// 同步excel单据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="worker"></param>
        public override void SynExcelBill(DataTable dt, string SynExcelBill, System.ComponentModel.BackgroundWorker worker, out int billNum, out int insertbillNum, out int failbillNum, out int totalNum, out int insertNum, out int failNum, out DataTable newdt)
        {
            // newdt refers to the same DataTable object as dt. Result messages written through
            // newdt therefore land on the caller's rows, and newdt.Rows.IndexOf(dr[t]) finds rows
            // that were selected from dt.
            newdt = dt;
            if (!newdt.Columns.Contains("导入结果信息"))
                newdt.Columns.Add("导入结果信息", Type.GetType("System.String"));

            //由于excel中明细的一行就是一条记录包括了单据信息，先过滤重复的单号，用于得到单据总数
            DataView dataView = new DataView(dt);
            // ToTable with true keeps the distinct 单据编号 values, giving one row per bill. billNum
            // counts bills, while totalNum counts sheet rows.
            DataTable tblData = dataView.ToTable(true, "单据编号");
            
            //用于得到要保存的总共数
            billNum = tblData.Rows.Count;

            //用于得到记录数
            totalNum = dt.Rows.Count;

            //增加进度条百分比 
            double Precent = 1;
            // Precent is the share of one sheet row. For 8 rows it is 12.5, so after 3 saved rows
            // the worker gets Convert.ToInt32(37.5) = 38.
            if (totalNum > 0)
                Precent = 100 * (1.0 / totalNum);

            GarvoDex_BillInfo ent = null;
            int insertbillnum = 0;
            int failbillnum = 0;
            //保存成功的数量，同时用作商品保存顺序
            int insertnum = 0;
            //保存失败的数量
            int failnum = 0;

            //判断excel文件里的必填信息是否为空
            for (int i = 0; i < newdt.Rows.Count; i++)
            {
                // A first pass marks every row with an empty bill number and adds one to the
                // failed bill count for each such row.
                if (string.IsNullOrEmpty(newdt.Rows[i]["单据编号"].ToString()))
                {
                    newdt.Rows[i]["导入结果信息"] = "导入失败：必填项单据编号为空";
                    failbillnum++;
                }
            }

            for (int i = 0; i < tblData.Rows.Count;i++ )
            { 
                string err = "";

                GlobalParameter g = new PageGlobal().GetGlobalParameter();

                newdt = dt;
                if (!newdt.Columns.Contains("导入结果信息"))
                    newdt.Columns.Add("导入结果信息", Type.GetType("System.String"));

                //从excel源数据中取出档案表相对应的数据
                DataRow[] dr = dt.Select("单据编号 ='" + Convert.ToString(tblData.Rows[i]["单据编号"]).Replace("'", "''") + "'");
                // The current bill's rows are selected by exact bill number, with quotes doubled
                // inside the filter literal. When nothing matches, the bill is skipped.
                if (dr == null || dr.Length == 0)
                    continue;
          
                //判断从excel中取出的相对应的必填数据是否为空
                if (string.IsNullOrEmpty(dr[0]["客户编码*"].ToString()))
                {
                    // When a bill's first row lacks 客户编码*, every row of that bill gets the failure
                    // message and the bill is skipped without touching any store. It is not added
                    // to failbillnum.
                    for (int t = 0; t < dr.Length; t++)
                    {
                        int newrow1 = newdt.Rows.IndexOf(dr[t]);
                        newdt.Rows[newrow1]["导入结果信息"] = "导入失败：必填项信息为空,";
                    }
                    continue;
                }

                //执行操作数据库
                GarvoDex_CustomerInfo cust = SynExcelCustomerWithBill(dr[0]["客户编码*"].ToString(), dr);

                // The customer was already resolved from the first row by
                // SynExcelCustomerWithBill. The bill is matched by SaleNo. A new bill is built in
                // memory and inserted only after all its rows succeed; an existing bill is updated
                // at the end.
                ent = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(tblData.Rows[i]["单据编号"].ToString());

                if (ent == null)
                {
                    ent = new GarvoDex_BillInfo();
                    ent.ID = GenerateId();
                    ent.SaleNo = dr[0]["单据编号"].ToString().Trim();
                    ent.Status = 0;
                    ent.Type = "-";
                    ent.BtypeId = cust.TypeId;
                    if (cust != null)
                    {
                        ent.CustomerName = cust.Name;
                        ent.CustomerInfo = cust.Address;
                        ent.CustomerDutyNo = cust.DutyNo;
                        ent.CustomerBank = cust.BankAccount;
                        ent.ExtendField1 = cust.ExtendField1;
                    }
                    ent.Payee = "-";
                    ent.Reviewer = "-";
                    ent.CreateTime = DateTime.Now;

                    decimal ExtendField2 = 0;
                    decimal ExtendField3 = 0;

                    GarvoDex_BillRelationInfo item = null;
                    ExtendField2 = 0;
                    ExtendField3 = 0;

                    //商品的循环
                    int i4 = 0;
                   
                    // Every sheet row of the bill is checked for four required fields: product
                    // code, quantity, tax-inclusive amount and integer tax rate. An empty field
                    // adds to failnum, sets err and marks that row. The loop continues, so every
                    // row gets its own message.
                    for (int t = 0; t < dr.Length; t++)
                    {
                        int newrow = newdt.Rows.IndexOf(dr[t]);

                        //判断必填信息是否为空
                        if (dr[t]["商品编码*"].ToString() == "" || dr[t]["商品数量*"].ToString() == "" || dr[t]["含税金额*"].ToString() == "" || dr[t]["税率*（整数）"].ToString() == "")
                        {
                            failnum++;
                            err = "导入失败：必填项信息为空,";
                            newdt.Rows[newrow]["导入结果信息"] = "导入失败：必填项信息为空,";
                        }
                        else
                        {
                            try
                            {
                                // SynExcelProductWithBill resolves or creates the product by code
                                // from this row before the detail is built.
                                GarvoDex_ProductInfo pro = SynExcelProductWithBill(dr[t]["商品编码*"].ToString(), dr[t]);
                                if (i4 == 0 || pro == null)
                                {
                                    // This detail takes name, sku, model and unit straight from
                                    // the sheet, with commas removed. Tax code and tax code name
                                    // also come from the sheet unless either is empty; in that
                                    // case both are taken from the product.
                                    item = new GarvoDex_BillRelationInfo();
                                    item.ID = GenerateId();
                                    item.BillID = ent.ID;
                                    item.PtypeId = "";
                                    item.ProductCode = Convert.ToString(dr[t]["商品编码*"]);
                                    item.ProductName = Convert.ToString(dr[t]["商品全名"]).Replace(",", "");
                                    item.ExtendField1 = Convert.ToString(dr[t]["商品全名"]).Replace(",", "");
                                    item.ProductSku = Convert.ToString(dr[t]["规格"]).Replace(",", "");
                                    item.ExtendField4 = Convert.ToString(dr[t]["型号"]).Replace(",", "");
                                    item.ProductUnit = Convert.ToString(dr[t]["基本单位"]);
                                    item.ProductUnit = Convert.ToString(dr[t]["基本单位"]);
                                    item.ProductNum = Convert.ToDecimal(dr[t]["商品数量*"]);
                                    item.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr[t]["含税单价"])) ? 0 : Convert.ToDecimal(dr[t]["含税单价"]);
                                    item.AmountInDuty = Convert.ToDecimal(dr[t]["含税金额*"]);
                                    item.DutyPercent = Convert.ToInt32(dr[t]["税率*（整数）"]);
                                    item.ExtendField3 = Convert.ToString(dr[t]["税收编码名称"]);
                                    item.ProductDutyCode = Convert.ToString(dr[t]["税收编码"]);
                                    if (string.IsNullOrEmpty(item.ProductDutyCode) || string.IsNullOrEmpty(item.ExtendField3))
                                    {
                                        item.ProductDutyCode = pro.DutyCode;
                                        item.ExtendField3 = pro.ExtendField3;
                                    }
                                    // A missing unit price is derived from amount divided by
                                    // quantity, so amount 226 and quantity 2 give 113. A zero
                                    // amount or quantity leaves the price at 0.
                                    if (item.AmountInDuty != 0 && item.ProductNum != 0 && item.PriceInDuty == 0)
                                        item.PriceInDuty = item.AmountInDuty / item.ProductNum;
                                    item.CreateTime = DateTime.Now;
                                    item.ExtendField7 = pro.ExtendField7;
                                    item.ExtendField8 = pro.ExtendField9;
                                    // SortV uses insertnum, the count of rows saved so far across
                                    // all bills in this import, so the numbering continues from
                                    // bill to bill.
                                    item.SortV = insertnum;
                                    // A zero price after that step sets the bill's ExtendField5 to
                                    // "1".
                                    if (item.PriceInDuty == 0)
                                        ent.ExtendField5 = "1";
                                    ExtendField2 += item.ProductNum;
                                    ExtendField3 += item.AmountInDuty;
                                    //是否折扣 
                                    if (item.DutyPercent > 0)//有折扣
                                    {
                                        // This is the same split as in SynchroBillRelation. For
                                        // example, rate 9 and amount 109 give RateDuty 1.09,
                                        // AmountNoDuty 100 and DutyNum 9.
                                        decimal RadixDuty = Convert.ToDecimal(item.DutyPercent) / 100;
                                        decimal RateDuty = 1 + RadixDuty;
                                        item.DutyNum = Math.Round((item.AmountInDuty / RateDuty) * RadixDuty, 15);
                                        item.PriceNoDuty = Math.Round((item.PriceInDuty / RateDuty), 15);
                                        item.AmountNoDuty = Math.Round((item.AmountInDuty / RateDuty), 15);
                                    }
                                    else
                                    {
                                        decimal DutyBH = 0;
                                        decimal RateDuty = 1 + DutyBH;
                                        item.DutyNum = Math.Round((item.AmountInDuty / RateDuty) * DutyBH, 15);
                                        item.PriceNoDuty = Math.Round((item.PriceInDuty / RateDuty), 15);
                                        item.AmountNoDuty = Math.Round((item.AmountInDuty / RateDuty), 15);
                                    }
                                    // Each detail row is inserted immediately, before the bill row
                                    // exists. A bill with any failed row therefore needs the
                                    // cleanup below.
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(item);
                                }
                                else
                                {
                                    // This branch fetches the stored detail by bill ID and product
                                    // code. It overwrites that detail from the product and the
                                    // sheet and then updates it using the bill ID.
                                    item = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(ent.ID, Convert.ToString(dr[t]["商品编码*"]));
                                    item.PtypeId = "";
                                    item.ProductCode = pro.Code;
                                    item.ProductName = pro.Name.Replace(",", "");
                                    item.ProductSku = pro.Sku.Replace(",", "");
                                    item.ExtendField4 = pro.ExtendField4;
                                    item.ProductUnit = pro.Unit;
                                    item.ExtendField1 = pro.ExtendField1.Replace(",", "");
                                    item.ProductDutyCode = pro.DutyCode;
                                    item.ExtendField3 = pro.ExtendField3;
                                    item.ProductNum = Convert.ToDecimal(dr[t]["商品数量*"]);
                                    item.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr[t]["含税单价"])) ? 0 : Convert.ToDecimal(dr[t]["含税单价"]);
                                    item.AmountInDuty = Convert.ToDecimal(dr[t]["含税金额*"]);
                                    item.DutyPercent = Convert.ToInt32(dr[t]["税率*（整数）"]);
                                    if (item.AmountInDuty != 0 && item.ProductNum != 0 && item.PriceInDuty == 0)
                                        item.PriceInDuty = item.AmountInDuty / item.ProductNum;
                                    ent.CreateTime = DateTime.Now;
                                    ent.ExtendField7 = pro.ExtendField7;
                                    ent.ExtendField8 = pro.ExtendField9;
                                    item.SortV = insertnum;
                                    if (item.PriceInDuty == 0)
                                        item.ExtendField5 = "1";
                                    ExtendField2 += item.ProductNum;
                                    ExtendField3 += item.AmountInDuty;
                                    //是否折扣 
                                    if (item.DutyPercent > 0)//有折扣
                                    {
                                        decimal RadixDuty = Convert.ToDecimal(item.DutyPercent) / 100;
                                        decimal RateDuty = 1 + RadixDuty;
                                        item.DutyNum = Math.Round((item.AmountInDuty / RateDuty) * RadixDuty, 15);
                                        item.PriceNoDuty = Math.Round((item.PriceInDuty / RateDuty), 15);
                                        item.AmountNoDuty = Math.Round((item.AmountInDuty / RateDuty), 15);
                                    }
                                    else
                                    {
                                        decimal DutyBH = 0;
                                        decimal RateDuty = 1 + DutyBH;
                                        item.DutyNum = Math.Round((item.AmountInDuty / RateDuty) * DutyBH, 15);
                                        item.PriceNoDuty = Math.Round((item.PriceInDuty / RateDuty), 15);
                                        item.AmountNoDuty = Math.Round((item.AmountInDuty / RateDuty), 15);
                                    }
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(item, ent.ID);
                                }
                                // insertnum and the progress value advance only for rows saved
                                // without an exception, and those rows are marked as imported.
                                insertnum++;
                                // 提示进度
                                int currentSpeed = Convert.ToInt32(Precent * insertnum);
                                worker.ReportProgress(currentSpeed);
                                newdt.Rows[newrow]["导入结果信息"] = "导入成功";
                            }
                            catch (Exception)
                            {
                                // Any exception while converting or saving a row sets err,
                                // including the product name of the last built detail if there is
                                // one, and marks the row. These rows are not added to failnum.
                                err = "导入失败：商品" + (item != null ? item.ProductName : "") + "信息有误";
                                newdt.Rows[newrow]["导入结果信息"] = "导入失败：商品信息有误";
                                continue;
                            }
                        }
                    }

                    //excel数据有一点错误则跳入下个单据
                    if (!string.IsNullOrEmpty(err))
                    {
                        // If any row of the bill failed, every row of that bill is overwritten
                        // with the last err, including rows already marked as imported. The failed
                        // bill count goes up, and Delete is called on the relation store with the
                        // bill ID. The bill row itself is not written.
                        failbillnum++;
                        //将错误单据行下面商品明细行全部标注上错误
                        for (int t = 0; t < dr.Length; t++)
                        {
                            //得到excel表dr[t] 所对应的新生成的newdt的行号
                            int newt = newdt.Rows.IndexOf(dr[t]);
                            newdt.Rows[newt]["导入结果信息"] = err;
                        }
                        BLLFactory<GarvoDex_BillRelation>.Instance.Delete(ent.ID);
                        continue;
                    }
                    // The quantity and tax-inclusive amount totals over the saved rows go into
                    // ExtendField2 and ExtendField3 as strings. The bill is then inserted and
                    // counted.
                    ent.ExtendField2 = ExtendField2.ToString();
                    ent.ExtendField3 = ExtendField3.ToString();
                    BLLFactory<GarvoDex_Bill>.Instance.Insert(ent);
                    insertbillnum++;
                }
                else
                {
                    ent.Type = ent.Type + i.ToString();
                    ent.ID = ent.ID;
                    // An existing bill keeps its ID and gets Status 0 again. Its customer fields
                    // are replaced from the resolved customer.
                    ent.SaleNo = dr[0]["单据编号"].ToString().Trim();
                    ent.Status = 0;
                    ent.Type = "-";
                    ent.BtypeId = cust.TypeId;
                    if (cust != null)
                    {
                        ent.CustomerName = cust.Name;
                        ent.CustomerInfo = cust.Address;
                        ent.CustomerDutyNo = cust.DutyNo;
                        ent.CustomerBank = cust.BankAccount;
                        ent.ExtendField1 = cust.ExtendField1;
                    }
                    ent.Payee = "-";
                    ent.Reviewer = "-";
                    ent.CreateTime = DateTime.Now;

                    decimal ExtendField2 = 0;
                    decimal ExtendField3 = 0;
                    GarvoDex_BillRelationInfo item = null;

                    //判断excel文件里的基础数据是否正确
                    int index1 = 1;
                    // Rows of an existing bill take the update branch when their product resolves,
                    // fetching the stored detail by bill ID and product code. Otherwise a new
                    // detail is inserted from the sheet values.
                    for (int t = 0; t < dr.Length; t++)
                    {
                        int newt = newdt.Rows.IndexOf(dr[t]);
                        if (dr[t]["商品编码*"].ToString() == "" || dr[t]["商品数量*"].ToString() == "" || dr[t]["含税金额*"].ToString() == "" || dr[t]["税率*（整数）"].ToString() == "" )
                        {
                            failnum++;
                            err = "导入失败：必填项信息为空,";
                            newdt.Rows[newt]["导入结果信息"] = "导入失败：必填项信息为空,";
                        }
                        else
                        {
                            try
                            {
                                string maxIndex = BLLFactory<GarvoDex_Product>.Instance.FindMaxByTypeId();
                                GarvoDex_ProductInfo pro = SynExcelProductWithBill(dr[t]["商品编码*"].ToString(), dr[t]);
                                if (index1 == 0 || pro == null)
                                {
                                    item = new GarvoDex_BillRelationInfo();
                                    item.ID = GenerateId();
                                    item.BillID = ent.ID;
                                    item.PtypeId = "";
                                    item.ProductCode = Convert.ToString(dr[t]["商品编码*"]);
                                    item.ProductName = Convert.ToString(dr[t]["商品全名"]).Replace(",", "");
                                    item.ExtendField1 = Convert.ToString(dr[t]["商品全名"]).Replace(",", "");
                                    item.ProductSku = Convert.ToString(dr[t]["规格"]).Replace(",", "");
                                    item.ExtendField4 = Convert.ToString(dr[t]["型号"]).Replace(",", "");
                                    item.ProductUnit = Convert.ToString(dr[t]["基本单位"]);
                                    item.ProductUnit = Convert.ToString(dr[t]["基本单位"]);
                                    item.ProductNum = Convert.ToDecimal(dr[t]["商品数量*"]);
                                    item.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr[t]["含税单价"])) ? 0 : Convert.ToDecimal(dr[t]["含税单价"]);
                                    item.AmountInDuty = Convert.ToDecimal(dr[t]["含税金额*"]);
                                    item.DutyPercent = Convert.ToInt32(dr[t]["税率*（整数）"]);
                                    item.ExtendField3 = Convert.ToString(dr[t]["税收编码名称"]);
                                    item.ProductDutyCode = Convert.ToString(dr[t]["税收编码"]);
                                    if (string.IsNullOrEmpty(item.ProductDutyCode) || string.IsNullOrEmpty(item.ExtendField3))
                                    {
                                        item.ProductDutyCode = pro.DutyCode;
                                        item.ExtendField3 = pro.ExtendField3;
                                    }
                                    if (item.AmountInDuty != 0 && item.ProductNum != 0 && item.PriceInDuty == 0)
                                        item.PriceInDuty = item.AmountInDuty / item.ProductNum;
                                    item.CreateTime = DateTime.Now;
                                    item.ExtendField7 = pro.ExtendField7;
                                    item.ExtendField8 = pro.ExtendField9;
                                    item.SortV = insertnum;
                                    if (item.PriceInDuty == 0)
                                        ent.ExtendField5 = "1";
                                    ExtendField2 += item.ProductNum;
                                    ExtendField3 += item.AmountInDuty;
                                    //是否折扣
                                    if (item.DutyPercent > 0)//有折扣
                                    {
                                        decimal RadixDuty = Convert.ToDecimal(item.DutyPercent) / 100;
                                        decimal RateDuty = 1 + RadixDuty;
                                        item.DutyNum = Math.Round((item.AmountInDuty / RateDuty) * RadixDuty, 15);
                                        item.PriceNoDuty = Math.Round((item.PriceInDuty / RateDuty), 15);
                                        item.AmountNoDuty = Math.Round((item.AmountInDuty / RateDuty), 15);
                                    }
                                    else
                                    {
                                        decimal DutyBH = 0;
                                        decimal RateDuty = 1 + DutyBH;
                                        item.DutyNum = Math.Round((item.AmountInDuty / RateDuty) * DutyBH, 15);
                                        item.PriceNoDuty = Math.Round((item.PriceInDuty / RateDuty), 15);
                                        item.AmountNoDuty = Math.Round((item.AmountInDuty / RateDuty), 15);
                                    }
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(item);
                                }
                                else
                                {
                                    item = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(ent.ID, Convert.ToString(dr[t]["商品编码*"]));
                                    item.PtypeId = "";
                                    item.ProductCode = pro.Code;
                                    item.ProductName = pro.Name.Replace(",", "");
                                    item.ProductSku = pro.Sku.Replace(",", "");
                                    item.ExtendField4 = pro.ExtendField4;
                                    item.ProductUnit = pro.Unit;
                                    item.ExtendField1 = pro.ExtendField1.Replace(",", "");
                                    item.ProductDutyCode = pro.DutyCode;
                                    item.ExtendField3 = pro.ExtendField3;
                                    item.ProductNum = Convert.ToDecimal(dr[t]["商品数量*"]);
                                    item.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr[t]["含税单价"])) ? 0 : Convert.ToDecimal(dr[t]["含税单价"]);
                                    item.AmountInDuty = Convert.ToDecimal(dr[t]["含税金额*"]);
                                    item.DutyPercent = Convert.ToInt32(dr[t]["税率*（整数）"]);
                                    if (item.AmountInDuty != 0 && item.ProductNum != 0 && item.PriceInDuty == 0)
                                        item.PriceInDuty = item.AmountInDuty / item.ProductNum;
                                    ent.CreateTime = DateTime.Now;
                                    ent.ExtendField7 = pro.ExtendField7;
                                    ent.ExtendField8 = pro.ExtendField9;
                                    item.SortV = insertnum;
                                    if (item.PriceInDuty == 0)
                                        item.ExtendField5 = "1";
                                    ExtendField2 += item.ProductNum;
                                    ExtendField3 += item.AmountInDuty;
                                    //是否折扣
                                    if (item.DutyPercent > 0)//有折扣
                                    {
                                        decimal RadixDuty = Convert.ToDecimal(item.DutyPercent) / 100;
                                        decimal RateDuty = 1 + RadixDuty;
                                        item.DutyNum = Math.Round((item.AmountInDuty / RateDuty) * RadixDuty, 15);
                                        item.PriceNoDuty = Math.Round((item.PriceInDuty / RateDuty), 15);
                                        item.AmountNoDuty = Math.Round((item.AmountInDuty / RateDuty), 15);
                                    }
                                    else
                                    {
                                        decimal DutyBH = 0;
                                        decimal RateDuty = 1 + DutyBH;
                                        item.DutyNum = Math.Round((item.AmountInDuty / RateDuty) * DutyBH, 15);
                                        item.PriceNoDuty = Math.Round((item.PriceInDuty / RateDuty), 15);
                                        item.AmountNoDuty = Math.Round((item.AmountInDuty / RateDuty), 15);
                                    }
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(item, ent.ID);
                                }
                                insertnum++;
                                // 提示进度
                                int currentSpeed = Convert.ToInt32(Precent * insertnum);
                                worker.ReportProgress(currentSpeed);
                                newdt.Rows[newt]["导入结果信息"] = "导入成功";
                            }
                            catch (Exception)
                            {
                                err = "导入失败：商品" + (item != null ? item.ProductName : "") + "信息有误";
                                newdt.Rows[newt]["导入结果信息"] = "导入失败：商品信息有误";
                                continue;
                            }
                        }
                    }

                    // Failure handling matches the new-bill case. On success the totals are stored
                    // and the existing bill is updated instead of inserted, so it is not counted
                    // in insertbillnum.
                    if (!string.IsNullOrEmpty(err))
                    {
                        failbillnum++;
                        //将错误单据行下面商品明细行全部标注上错误
                        for (int t = 0; t < dr.Length; t++)
                        {
                            //得到excel表dr[t] 所对应的新生成的newdt的行号
                            int newt = newdt.Rows.IndexOf(dr[t]);
                            newdt.Rows[newt]["导入结果信息"] = err;
                        }
                        BLLFactory<GarvoDex_BillRelation>.Instance.Delete(ent.ID);
                        continue;
                    }
                    ent.ExtendField2 = ExtendField2.ToString();
                    ent.ExtendField3 = ExtendField3.ToString();

                    BLLFactory<GarvoDex_Bill>.Instance.Update(ent, ent.ID);
                }
            }
            // The bill counters report inserted and failed bills; updated existing bills appear in
            // neither. The row counters report saved rows and rows with empty required fields.
            insertNum = insertnum;
            failNum = failnum;
            insertbillNum = insertbillnum;
            failbillNum = failbillnum;   
        }

        /// <summary>
        /// 同步开票明细表数据（Excel）
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="dr2"></param>
        /// <returns></returns>
        private void SynExcelBillRelation(int flag, DataRow[] dr2, string billId,  out decimal totalQty, out decimal totalAmount, out DataTable newdt, DataTable dt,out string errmsg)
        {
            GlobalParameter g = new PageGlobal().GetGlobalParameter();

            // Builds or updates the detail rows of one bill from its sheet rows. It returns the
            // quantity and amount totals and the last error message. newdt is dt itself, and the
            // result column is added when missing.
            errmsg = "";
            newdt = dt;
            if (!newdt.Columns.Contains("导入结果信息"))
                newdt.Columns.Add("导入结果信息", Type.GetType("System.String"));
            GarvoDex_BillRelationInfo ent = null;
            totalQty = 0;
            totalAmount = 0;
            int inserti = 1;

            //判断excel文件里的基础数据是否正确
            for (int t = 0; t < dr2.Length; t++)
            {
                int newt = newdt.Rows.IndexOf(dr2[t]);
                    //判断必填信息是否为空
                    if (dr2[t]["商品编码*"].ToString() == "" || dr2[t]["商品数量*"].ToString() == "" || dr2[t]["含税金额*"].ToString() == "" || dr2[t]["税率*（整数）"].ToString() == "" )
                    {
                        errmsg = "导入失败：必填项信息为空,";
                        newdt.Rows[newt]["导入结果信息"] = "导入失败：必填项信息为空,";
                    }
                    else
                    {
                        try
                        {
                            string maxIndex = BLLFactory<GarvoDex_Product>.Instance.FindMaxByTypeId();
                            GarvoDex_ProductInfo pro = SynExcelProductWithBill(dr2[t]["商品编码*"].ToString(), dr2[t]);
                            // flag 0, or a product that could not be resolved, inserts a new
                            // detail from the sheet values. Otherwise the stored detail found by
                            // bill ID and product code is overwritten from the product and the
                            // sheet.
                            if (flag == 0 || pro == null)//单据中新增的商品
                            {
                                ent = new GarvoDex_BillRelationInfo();
                                ent.ID = GenerateId();
                                ent.BillID = billId;
                                ent.PtypeId = "";
                                ent.ProductCode = Convert.ToString(dr2[t]["商品编码*"]);
                                ent.ProductName = Convert.ToString(dr2[t]["商品全名"]).Replace(",", "");
                                ent.ExtendField1 = Convert.ToString(dr2[t]["商品全名"]).Replace(",", "");
                                ent.ProductSku = Convert.ToString(dr2[t]["规格"]).Replace(",", "");
                                ent.ExtendField4 = Convert.ToString(dr2[t]["型号"]).Replace(",", "");
                                ent.ProductUnit = Convert.ToString(dr2[t]["基本单位"]);
                                ent.ProductUnit = Convert.ToString(dr2[t]["基本单位"]);
                                ent.ProductNum = Convert.ToDecimal(dr2[t]["商品数量*"]);
                                ent.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr2[t]["含税单价"])) ? 0 : Convert.ToDecimal(dr2[t]["含税单价"]);
                                ent.AmountInDuty = Convert.ToDecimal(dr2[t]["含税金额*"]);
                                ent.DutyPercent = Convert.ToInt32(dr2[t]["税率*（整数）"]);
                                ent.ExtendField3 = Convert.ToString(dr2[t]["税收编码名称"]);
                                ent.ProductDutyCode = Convert.ToString(dr2[t]["税收编码"]);
                                if (ent.AmountInDuty != 0 && ent.ProductNum != 0 && ent.PriceInDuty == 0)
                                    ent.PriceInDuty = ent.AmountInDuty / ent.ProductNum;
                                ent.CreateTime = DateTime.Now;
                                ent.ExtendField7 = pro.ExtendField7;
                                ent.ExtendField8 = pro.ExtendField9;
                                // SortV here is inserti, which advances only in the update branch.
                                ent.SortV = inserti;
                                if (ent.PriceInDuty == 0)
                                    ent.ExtendField5 = "1";
                                totalQty += ent.ProductNum;
                                totalAmount += ent.AmountInDuty;
                                //是否折扣
                                if (ent.DutyPercent > 0)//有折扣
                                {
                                    decimal RadixDuty = Convert.ToDecimal(ent.DutyPercent) / 100;
                                    decimal RateDuty = 1 + RadixDuty;
                                    ent.DutyNum = Math.Round((ent.AmountInDuty / RateDuty) * RadixDuty, 15);
                                    ent.PriceNoDuty = Math.Round((ent.PriceInDuty / RateDuty), 15);
                                    ent.AmountNoDuty = Math.Round((ent.AmountInDuty / RateDuty), 15);
                                }
                                else
                                {
                                    decimal DutyBH = 0;
                                    decimal RateDuty = 1 + DutyBH;
                                    ent.DutyNum = Math.Round((ent.AmountInDuty / RateDuty) * DutyBH, 15);
                                    ent.PriceNoDuty = Math.Round((ent.PriceInDuty / RateDuty), 15);
                                    ent.AmountNoDuty = Math.Round((ent.AmountInDuty / RateDuty), 15);
                                }
                                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(ent);
  
                            }
                            else //单据中原有商品
                            {
                                //数据库中存在这个分录编号的记录，更新现有纪录
                                ent = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(billId, Convert.ToString(dr2[t]["商品编码*"]));
                                ent.PtypeId = "";
                                ent.ProductCode = pro.Code;
                                ent.ProductName = pro.Name.Replace(",","");
                                ent.ProductSku = pro.Sku.Replace(",", "");
                                ent.ExtendField4 = pro.ExtendField4;
                                ent.ProductUnit = pro.Unit;
                                ent.ExtendField1 = pro.ExtendField1.Replace(",", "");
                                ent.ProductDutyCode = pro.DutyCode;
                                ent.ExtendField3 = pro.ExtendField3;
                                ent.ProductNum = Convert.ToDecimal(dr2[t]["商品数量*"]);
                                ent.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr2[t]["含税单价"])) ? 0 : Convert.ToDecimal(dr2[t]["含税单价"]);
                                ent.AmountInDuty = Convert.ToDecimal(dr2[t]["含税金额*"]);
                                ent.DutyPercent = Convert.ToInt32(dr2[t]["税率*（整数）"]);
                                if (ent.AmountInDuty != 0 && ent.ProductNum != 0 && ent.PriceInDuty == 0)
                                    ent.PriceInDuty = ent.AmountInDuty / ent.ProductNum;
                                ent.CreateTime = DateTime.Now;
                                ent.ExtendField7 = pro.ExtendField7;
                                ent.ExtendField8 = pro.ExtendField9;
                                ent.SortV = inserti;
                                if (ent.PriceInDuty == 0)
                                    ent.ExtendField5 = "1";
                                totalQty += ent.ProductNum;
                                totalAmount += ent.AmountInDuty;
                                //是否折扣 
                                if (ent.DutyPercent > 0)//有折扣
                                {
                                    decimal RadixDuty = Convert.ToDecimal(ent.DutyPercent) / 100;
                                    decimal RateDuty = 1 + RadixDuty;
                                    ent.DutyNum = Math.Round((ent.AmountInDuty / RateDuty) * RadixDuty, 15);
                                    ent.PriceNoDuty = Math.Round((ent.PriceInDuty / RateDuty), 15);
                                    ent.AmountNoDuty = Math.Round((ent.AmountInDuty / RateDuty), 15);
                                }
                                else
                                {
                                    decimal DutyBH = 0;
                                    decimal RateDuty = 1 + DutyBH;
                                    ent.DutyNum = Math.Round((ent.AmountInDuty / RateDuty) * DutyBH, 15);
                                    ent.PriceNoDuty = Math.Round((ent.PriceInDuty / RateDuty), 15);
                                    ent.AmountNoDuty = Math.Round((ent.AmountInDuty / RateDuty), 15);
                                }
                                BLLFactory<GarvoDex_BillRelation>.Instance.Update(ent, ent.ID);
                                inserti++;
                            }
                                
                            newdt.Rows[newt]["导入结果信息"] = "导入成功";
                        }
                        catch (Exception)
                        {
                            // An exception records the product name of the last detail, if any, in
                            // errmsg and marks the row; the loop then goes on to the next row.
                            errmsg = "导入失败：商品" + (ent != null ? ent.ProductName : "") + "信息有误";
                            newdt.Rows[newt]["导入结果信息"] = "导入失败：商品信息有误";
                            continue;
                        }
                    }
            }
            
        }

        /// <summary>
        /// 同步商品档案(Excel)
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        private GarvoDex_ProductInfo SynExcelProductWithBill(string productCode,DataRow dataRow)
        {
            GlobalParameter g = new PageGlobal().GetGlobalParameter();

            //找到ProductInfo表最大的TypeId
            string maxIndex = BLLFactory<GarvoDex_Product>.Instance.FindMaxByTypeId();
            // Looks up the product by the given code. Name, sku and model from the sheet row have
            // their commas stripped first.
            GarvoDex_ProductInfo ent = BLLFactory<GarvoDex_Product>.Instance.FindByCode(productCode);
            string Name = dataRow["商品全名"].ToString().Replace(",", "");
            string Sku = dataRow["规格"].ToString().Replace(",", "");
            string ExtendField4 = dataRow["型号"].ToString().Replace(",", "");

            // The customer information read here decides whether the fixed tax-code substitution
            // below applies.
            DataCustomerInfo cusInfo = new PageSaleInformation().GetCustomerInfo();
            if (ent == null)
            {
                ent = new GarvoDex_ProductInfo();
                ent.ID = GenerateId();
                // A new product gets an empty TypeId and the same byte limits as products from the
                // database: 86 or 100 bytes for the name, 40 for sku and model.
                ent.TypeId = "";
                ent.Code = dataRow["商品编码*"].ToString();
                ent.Name = g.SystemType.Contains("百旺") ? ((Encoding.Default.GetByteCount(Name) > 86) ? TextUnit.CutByteString(Name, 86) : Name) : ((Encoding.Default.GetByteCount(Name) > 100) ? TextUnit.CutByteString(Name, 100) : Name);
                ent.Sku = Encoding.Default.GetByteCount(Sku) > 40 ? TextUnit.CutByteString(Sku, 40) : Sku;
                ent.ExtendField4 = Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                ent.Unit = dataRow["基本单位"].ToString();
                ent.ExtendField1 = Name;
                ent.CreateTime = DateTime.Now;
                string DutyCode = dataRow["税收编码"].ToString();
                // A tax code is applied only when it is non-empty and Portal.gc.getDutyCodeName
                // returns a name for it. Otherwise DutyCode and ExtendField3 stay unset.
                if (!string.IsNullOrEmpty(DutyCode))
                {
                    string DutyName = Portal.gc.getDutyCodeName(DutyCode);
                    if (!string.IsNullOrEmpty(DutyName))
                    {
                        // When IsCPYEnterprise is not "1" and the code begins with
                        // Portal.gc.CPYStr, a fixed code and its fixed name replace the sheet
                        // values. Otherwise the sheet code and its looked-up name are stored.
                        if (cusInfo.IsCPYEnterprise != "1" && DutyCode.StartsWith(Portal.gc.CPYStr))
                        {
                            ent.DutyCode = "1070101990000000000";
                            ent.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            ent.DutyCode = DutyCode;
                            ent.ExtendField3 = DutyName;
                        }
                    }
                }
                BLLFactory<GarvoDex_Product>.Instance.Insert(ent);
            }
            else
            {
                // For an existing product, the changes are applied to the returned object. Name
                // and ExtendField1 change only when 商品全名 is non-empty, sku and model only when
                // their flags are "1", and unit only when it is non-empty. The tax code follows
                // the same rules as above.
                ent.TypeId = "";
                ent.Code = dataRow["商品编码*"].ToString();
                if (!string.IsNullOrEmpty(dataRow["商品全名"].ToString()))
                {
                    ent.ExtendField1 = dataRow["商品全名"].ToString().Replace(",", "");
                    ent.Name = g.SystemType.Contains("百旺") ? ((Encoding.Default.GetByteCount(Name) > 86) ? TextUnit.CutByteString(Name, 86) : Name) : ((Encoding.Default.GetByteCount(Name) > 100) ? TextUnit.CutByteString(Name, 100) : Name);
                }
                if (g.FlagEnableSyncSku.Equals("1"))
                {
                    ent.Sku = Encoding.Default.GetByteCount(Sku) > 40 ? TextUnit.CutByteString(Sku, 40) : Sku;
                }
                if(g.FlagEnableSyncType.Equals("1"))
                {
                    ent.ExtendField4 = Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                }
                if (!string.IsNullOrEmpty(dataRow["基本单位"].ToString()))
                    ent.Unit = dataRow["基本单位"].ToString();

                ent.CreateTime = DateTime.Now;
                string DutyCode = dataRow["税收编码"].ToString();
                if (!string.IsNullOrEmpty(DutyCode))
                {
                    string DutyName = Portal.gc.getDutyCodeName(DutyCode);
                    if (!string.IsNullOrEmpty(DutyName))
                    {
                        if (cusInfo.IsCPYEnterprise != "1" && DutyCode.StartsWith(Portal.gc.CPYStr))
                        {
                            ent.DutyCode = "1070101990000000000";
                            ent.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            ent.DutyCode = DutyCode;
                            ent.ExtendField3 = DutyName;
                        }
                    }
                }
            }
            // Callers read DutyCode, ExtendField3, ExtendField7 and ExtendField9 from the returned
            // object.
            return ent;
        }

        /// <summary>
        /// 同步购方单位(Excel)
        /// </summary>
        /// <param name="UserCode"></param>
        /// <returns></returns>
        private GarvoDex_CustomerInfo SynExcelCustomerWithBill(string UserCode,DataRow[] dr)
        {
            GlobalParameter g = new PageGlobal().GetGlobalParameter();
            string maxIndex = BLLFactory<GarvoDex_Customer>.Instance.FindMaxByTypeId();
            // Matches by the customer code. Only the first sheet row of the bill is read.
            GarvoDex_CustomerInfo ent = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(UserCode);
            if (ent == null)
            {
                // A new customer takes full name, tax number, address and phone, and bank account
                // straight from the sheet. It gets an empty TypeId and SimpleN and is inserted.
                ent = new GarvoDex_CustomerInfo();
                ent.ID = GenerateId();
                ent.TypeId = "";
                ent.Code = dr[0]["客户编码*"].ToString();
                ent.Name = dr[0]["客户全名"].ToString();
                ent.SimpleN = "";
                ent.DutyNo = dr[0]["税号"].ToString() ; 
                ent.Address = dr[0]["地址电话"].ToString(); 
                ent.BankAccount = dr[0]["银行账号"].ToString() ;
                ent.ExtendField1 = dr[0]["客户全名"].ToString();
                ent.CreateTime = DateTime.Now;
                BLLFactory<GarvoDex_Customer>.Instance.Insert(ent);
            }
            else
            {                   
                // For an existing customer, tax number, address and bank are replaced only by
                // non-empty sheet values. Code, ExtendField1, TypeId and SimpleN are always set,
                // and the stored name is left as it is.
                ent.TypeId = "";
                ent.Code = dr[0]["客户编码*"].ToString(); 
                ent.ExtendField1 = dr[0]["客户全名"].ToString();
                ent.SimpleN = "";
                if(!string.IsNullOrEmpty(dr[0]["税号"].ToString()))
                    ent.DutyNo = dr[0]["税号"].ToString();
                if (!string.IsNullOrEmpty(dr[0]["地址电话"].ToString()))
                    ent.Address = dr[0]["地址电话"].ToString();
                if (!string.IsNullOrEmpty(dr[0]["银行账号"].ToString()))
                    ent.BankAccount = dr[0]["银行账号"].ToString();
                ent.CreateTime = DateTime.Now;
            }
            return ent;
        }

        #endregion

        #region 单位同步
        public override DataTable GetGjpCustomer()
        {
            string Property1 = "单位全名";
            string Property2 = "TypeID";
            string Property3 = "单位编码";
            string Property4 = "单位拼音码";
            // Copies every row of the SQLB1_1 result into a four-column table of full name,
            // typeid, code and pinyin code, in that column order.
            DataTable tblData = DataTableHelper.CreateTable(string.Format("{0},{1},{2},{3}", Property1, Property2, Property3, Property4));
            string statement = string.Empty;
            string sql = Portal.gc.AccounBook.SQLB1_1;
            DataSet ds = ExecQuery(sql);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                tblData.Rows.Add(dr["fullname"].ToString(), dr["typeid"].ToString(), dr["usercode"].ToString(), dr["pycode"].ToString());
            }
            return tblData;
        }
        #endregion


        #region 商品同步
        /// <summary>
        /// 同步单位(供应商)
        /// </summary>
        /// <param name="worker"></param>
        public override void SynchroCustomer(System.ComponentModel.BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            GlobalParameter g = new PageGlobal().GetGlobalParameter();
            string sql = string.Empty;
            sql = Portal.gc.AccounBook.SQLB1_1;
            // SynchroCustomer reads all units through SQLB1_1 and applies the same
            // insert-or-update rules as SynchroCustomerWithBill. totalNum is the row count.
            DataSet ds = ExecQuery(sql);
            totalNum = ds.Tables[0].Rows.Count;
            double Precent = 1;
            // Progress example: 200 units give Precent 0.5, so the third row reports
            // Convert.ToInt32(1.5) = 2 under round-half-to-even.
            if (totalNum > 0)
                Precent = 100 * (1.0 / totalNum);
            DataTableReader dr = ds.CreateDataReader();
            GarvoDex_CustomerInfo ent = null;
            int insertnum = 0;
            int modifynum = 0;
            int a = 1;
            while (dr.Read())
            {
                // Matching is by usercode. Every row is either inserted or updated, so insertNum
                // plus modifyNum equals totalNum.
                ent = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(dr["usercode"].ToString());
                if (ent == null)
                {
                    ent = new GarvoDex_CustomerInfo();
                    ent.ID = GenerateId();
                    ent.TypeId = dr["typeid"].ToString();
                    ent.Code = dr["usercode"].ToString();
                    ent.Name = dr["fullname"].ToString();
                    ent.SimpleN = dr["pycode"].ToString();
                    ent.DutyNo = dr["TaxNumber"].ToString();
                    ent.Address = (dr["TelAndAddress"].ToString() + "  " + dr["tel1"].ToString()).Trim();
                    ent.BankAccount = (dr["BankName"].ToString() + "  " + dr["BankAndAcount"].ToString()).Trim();
                    ent.ExtendField1 = dr["fullname"].ToString();
                    ent.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Insert(ent);
                    insertnum++;
                }
                else
                {
                    ent.TypeId = dr["typeid"].ToString();
                    ent.Code = dr["usercode"].ToString();
                    ent.SimpleN = dr["pycode"].ToString();
                    // Tax number, address, bank and name are overwritten only when
                    // FlagEnableSyscCustomer is "1". ExtendField1 always takes the source full
                    // name.
                    if (g.FlagEnableSyscCustomer.Equals("1"))
                    {
                        ent.DutyNo = dr["TaxNumber"].ToString();
                        ent.Address = (dr["TelAndAddress"].ToString() + "  " + dr["tel1"].ToString()).Trim();
                        ent.BankAccount = (dr["BankName"].ToString() + "  " + dr["BankAndAcount"].ToString()).Trim();
                        ent.Name = dr["fullname"].ToString();
                    }
                    ent.ExtendField1 = dr["fullname"].ToString();
                    ent.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Update(ent, ent.ID);
                    modifynum++;
                }
                int currentSpeed = Convert.ToInt32(Precent * a);
                worker.ReportProgress(currentSpeed);
                a++;
            }
            insertNum = insertnum;
            modifyNum = modifynum;
        }

        /// <summary>
        /// 同步商品档案
        /// </summary>
        /// <param name="worker"></param>
        public override void SynchroProduct(System.ComponentModel.BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            GlobalParameter g = new PageGlobal().GetGlobalParameter();
            string sql = string.Empty;
            sql = Portal.gc.AccounBook.SQLC1_1;
            // SynchroProduct applies the rules of SynchroProductWithBill to every row of SQLC1_1,
            // with the same byte limits and flag-gated fields. Here an existing product's SimpleN
            // comes from PyCode.
            DataSet ds = ExecQuery(sql);
            totalNum = ds.Tables[0].Rows.Count;
            double Precent = 1;
            if (totalNum > 0)
                Precent = 100 * (1.0 / totalNum);
            DataTableReader dr = ds.CreateDataReader();
            GarvoDex_ProductInfo ent = null;
            int insertnum = 0;
            int modifynum = 0;
            int a = 1;
            while (dr.Read())
            {
                
                ent = BLLFactory<GarvoDex_Product>.Instance.FindByCode(dr["UserCode"].ToString());
                string FullName = dr["FullName"].ToString().Replace(",", "");
                string Standard = dr["Standard"].ToString().Replace(",", "");
                string ExtendField4 = dr["Type"].ToString().Replace(",", "");
                if (ent == null)
                {
                    ent = new GarvoDex_ProductInfo();
                    ent.ID = GenerateId();
                    ent.TypeId = dr["typeid"].ToString();
                    ent.Code = dr["UserCode"].ToString();
                    // The name limit is 86 bytes when SystemType contains the marker string and
                    // 100 otherwise; sku and ExtendField4 are capped at 40 bytes.
                    ent.Name = g.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(FullName) > 86 ? TextUnit.CutByteString(FullName, 86) : FullName) : (Encoding.Default.GetByteCount(FullName) > 100 ? TextUnit.CutByteString(FullName, 100) : FullName);
                    ent.SimpleN = dr["PyCode"].ToString();
                    ent.Sku = Encoding.Default.GetByteCount(Standard) > 40 ? TextUnit.CutByteString(Standard, 40) : Standard;
                    ent.ExtendField4 = Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                    ent.Unit = dr["Unit1"].ToString();
                    ent.ExtendField1 = FullName;
                    ent.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Insert(ent);
                    insertnum++;
                }
                else
                {
                    ent.TypeId = dr["typeid"].ToString();
                    ent.Code = dr["UserCode"].ToString();
                    ent.ExtendField1 = FullName;
                    if (g.FlagEnableSyncProductName.Equals("1"))
                    {
                        ent.Name = g.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(FullName) > 86 ? TextUnit.CutByteString(FullName, 86) : FullName) : (Encoding.Default.GetByteCount(FullName) > 100 ? TextUnit.CutByteString(FullName, 100) : FullName);
                    }
                    if (g.FlagEnableSyncSku.Equals("1"))
                    {
                        ent.Sku = Encoding.Default.GetByteCount(Standard) > 40 ? TextUnit.CutByteString(Standard, 40) : Standard;
                    }
                    if (g.FlagEnableSyncType.Equals("1"))
                    {
                        ent.ExtendField4 = Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                    }
                    ent.SimpleN = dr["PyCode"].ToString();
                    ent.Unit = dr["Unit1"].ToString();
                    ent.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Update(ent, ent.ID);
                    modifynum++;
                }
                int currentSpeed = Convert.ToInt32(Precent * a);
                worker.ReportProgress(currentSpeed);
                a++;
            }
            insertNum = insertnum;
            modifyNum = modifynum;
        }


        public override DataTable GetProductCategory()
        {
            // Returns the first result table of SQLD1_1 as ExecQuery gives it, without reshaping.
            string sql = Portal.gc.AccounBook.SQLD1_1;
            DataSet ds = ExecQuery(sql);
            return ds.Tables[0];
        }
        #endregion

        #region 更新开票状态
        /// <summary>
        /// 将开票结果写入库存
        /// </summary>
        /// <param name="SaleNo"></param>
        /// <param name="InvoiceNo"></param>
        /// <param name="InvoiceCode"></param>
        /// <param name="InvoiceDate"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public override void ReWriteGjp(string SaleNo, string InvoiceNo, string InvoiceCode, string InvoiceDate,string billType)
        {
            // All five values are escaped and placed into SQLF1_1 in this order: sale number,
            // invoice number, invoice code, invoice date, bill type. ExecOperation runs the
            // statement, and no result is read back.
            string sql = string.Format(Portal.gc.AccounBook.SQLF1_1, EscapeSqlText(SaleNo), EscapeSqlText(InvoiceNo), EscapeSqlText(InvoiceCode), EscapeSqlText(InvoiceDate), EscapeSqlText(billType));
            ExecOperation(sql);
        }
        #endregion

    }
}

/*
 * Copies sales documents, customers and products from the source database reached through
 * ExecQuery into this application's own bill, bill-detail, customer and product tables, and can
 * also import bills from a spreadsheet-shaped DataTable. Source reads use SQL templates held on
 * Portal.gc.AccounBook and filled by string.Format, and local writes go through BLLFactory
 * business objects. The billtype field is shared state: BuilderSql sets it from the request, and
 * GetBillData, SynchroBill and SynchroBillRelation branch on it afterwards, so BuilderSql has to
 * run first for the type to be right. Bill sync pulls in each bill's customer and products as it
 * goes, while SynchroCustomer and SynchroProduct sync the full lists and report progress through a
 * BackgroundWorker.
 */
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Other;
using GarvoDex.BillingAssistant.UI.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// 好软系统数据处理
    /// </summary>
    public class DataSyncHH : BaseDataSync
    {
        /// <summary>
        /// First comma-separated entry of the requested bill type. BuilderSql sets it, and
        /// GetBillData, SynchroBill and SynchroBillRelation read it to pick queries, column names
        /// and sign handling. It keeps its last value between calls, so a caller that skips
        /// BuilderSql works with the previous request's type.
        /// </summary>
        private string billtype = string.Empty;

        public DataSyncHH()
        {
        }

        /// <summary>
        /// sql语句
        /// </summary>
        /// <param name="billImportPara"></param>
        /// <returns></returns>
        private string BuilderSql(BillImportPara billImportPara)
        {
            // Cleared first so that a request with no bill type compares as an empty string and
            // falls through to the default parameters, instead of keeping the type from an earlier
            // call.
            billtype = "";
            if (!string.IsNullOrEmpty(billImportPara.BillType))
            {
                // Only the first entry is used: a BillType of "A,B" sets billtype to "A".
                string[] serStr = billImportPara.BillType.Split(',');
                billtype = serStr[0];
            }
            // Default parameter pair. It also serves BillType[0] and any type the chain below does
            // not match, and it fills the last two placeholders of SQLA1_1.
            string par1 = "11";
            string par2 = "2";
            if (billtype.Equals(BillType[0]))
            {
                par1 = "11";
                par2 = "2";
            }
            else if (billtype.Equals(BillType[1]))
            {
                par1 = "11";
                par2 = "1";
            }
            else if (billtype.Equals(BillType[3]))
            {
                // BillType[3] is the reversal type. Here it only changes the parameter pair; the
                // sign of amounts and quantities is flipped later, in GetBillData and
                // SynchroBillRelation.
                par1 = "45";
                par2 = "2";
            }

            // The optional filters become SQL fragments that are appended to the template; an
            // empty string adds no condition.
            string billfrom = "";
            if (!string.IsNullOrEmpty(billImportPara.BillFrom))
            {
                // Substring match on a.Number. The fragment writes its own quotes doubled, so each
                // single quote in the input is written four times to stay at the same quoting
                // level; for example, O'K becomes O''''K.
                billfrom = string.Format(" AND a.Number LIKE ''%{0}%'' ", billImportPara.BillFrom.Replace("'", "''''"));
            }
            string customer = "";
            if (!string.IsNullOrEmpty(billImportPara.Customer))
            {
                // Prefix match on BtypeID, with the same quadrupled-quote escaping as the
                // bill-number filter.
                customer = string.Format(" AND BtypeID LIKE ''{0}%'' ", billImportPara.Customer.Replace("'", "''''"));
            }
            // Placeholders in SQLA1_1: {0} and {1} are the date range, {2} the customer fragment,
            // {3} the bill-number fragment, and {4} and {5} the parameter pair chosen above.
            string sql = string.Format(Portal.gc.AccounBook.SQLA1_1, billImportPara.DateFrom, billImportPara.DateTo, customer, billfrom, par1, par2);
            // BillType[2] and BillType[4] discard the query built above and use their own
            // templates. These take the customer code first and then the two dates, and carry no
            // bill-number filter.
            if (billtype.Equals(BillType[2]))
            {
                // With no customer given, the fixed code "00000" is passed in the customer
                // position.
                string cust = "00000";
                if (!string.IsNullOrEmpty(billImportPara.Customer))
                {
                    cust = billImportPara.Customer;
                }
                sql = string.Format(Portal.gc.AccounBook.SQLA3_1, cust, billImportPara.DateFrom, billImportPara.DateTo);
            }
            if (billtype.Equals(BillType[4]))
            {
                string cust = "00000";
                if (!string.IsNullOrEmpty(billImportPara.Customer))
                {
                    cust = billImportPara.Customer;
                }
                sql = string.Format(Portal.gc.AccounBook.SQLA5_1, cust, billImportPara.DateFrom, billImportPara.DateTo);
            }
            return sql;
        }

        /// <summary>
        /// 根据查询条件 获取符合条件的单据
        /// </summary>
        /// <param name="billImportPara"></param>
        /// <returns></returns>
        public override DataTable GetBillData(BillImportPara billImportPara)
        {
            // BuilderSql runs first because it also sets billtype, which every branch below reads.
            string sql = BuilderSql(billImportPara);
            DataSet ds = ExecQuery(sql);
            // Only the first result table of the query is used.
            DataTable dt = ds.Tables[0];

            // The output table has fixed Chinese column names: bill number, invoice name, unit
            // full name, amount (the only decimal column), time, summary and remark.
            DataTable dataTable = new DataTable("Datas");
            DataColumn myDataColumn = null;
            myDataColumn = dataTable.Columns.Add("单据编号", System.Type.GetType("System.String"));
            myDataColumn = dataTable.Columns.Add("开票名称", System.Type.GetType("System.String"));
            myDataColumn = dataTable.Columns.Add("单位全名", System.Type.GetType("System.String"));
            myDataColumn = dataTable.Columns.Add("金额", System.Type.GetType("System.Decimal"));
            myDataColumn = dataTable.Columns.Add("时间", System.Type.GetType("System.String"));
            myDataColumn = dataTable.Columns.Add("摘要", System.Type.GetType("System.String"));
            myDataColumn = dataTable.Columns.Add("备注", System.Type.GetType("System.String"));

            // For BillType[2] the query may return no summary or comment column. Empty-string
            // columns are added so that the filter expression built below, which names both, can
            // be evaluated.
            if (billtype.Equals(BillType[2]))
            {
                if (!dt.Columns.Contains("summary"))
                {
                    DataColumn summaryDataColumn = new DataColumn("summary", typeof(System.String));
                    summaryDataColumn.DefaultValue = "";
                    dt.Columns.Add(summaryDataColumn);
                }

                if (!dt.Columns.Contains("comment"))
                {
                    DataColumn commentDataColumn = new DataColumn("comment", typeof(System.String));
                    commentDataColumn.DefaultValue = "";
                    dt.Columns.Add(commentDataColumn);
                }
            }

            // Filter expression for DataTable.Select: a substring match of summary against Comment
            // and of comment against Explain, with quotes doubled for the expression syntax. A
            // null input becomes empty and gives the pattern '%%'.
            string selstr = "summary like '%" + (billImportPara.Comment ?? "").Replace("'", "''") + "%' AND comment like '%" + (billImportPara.Explain ?? "").Replace("'", "''") + "%'";
            // Every bill already stored locally is loaded so its number can be excluded from the
            // list. With stored bills A1 and B2, the expression gains AND number NOT IN
            // ('A1','B2').
            List<GarvoDex_BillInfo> billList = BLLFactory<GarvoDex_Bill>.Instance.GetAll();
            string allnos = string.Join(",", billList.Select(o => "'" + o.SaleNo + "'"));
            // The NOT IN clause is added only when at least one bill exists, because an empty list
            // would leave NOT IN () in the expression. BillType[4] matches on InNumber instead of
            // number.
            if (billList.Count > 0)
                selstr += billtype.Equals(BillType[4]) ? " AND InNumber NOT IN (" + allnos + ")" : " AND number NOT IN (" + allnos + ")";
            DataRow[] drs = dt.Select(selstr);
            foreach (DataRow dr in drs)
            {
                DataRow row = dataTable.NewRow();
                // BillType[4] rows carry their number in InNumber and their date in VchDate; all
                // other types use number and date.
                row["单据编号"] = billtype.Equals(BillType[4]) ? Convert.ToString(dr["InNumber"]) : Convert.ToString(dr["number"]);
                row["单位全名"] = Convert.ToString(dr["btypeid"]);
                // Customer lookup by type ID. When the customer is missing locally it is pulled
                // from the source database. If that also finds nothing, the invoice name stays
                // empty and the unit full name keeps the raw btypeid.
                var customerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByTypeId(Convert.ToString(dr["btypeid"]));
                if (customerInfo == null) customerInfo = SynchroCustomerWithBill(Convert.ToString(dr["btypeid"]));
                if (customerInfo != null)
                {
                    row["开票名称"] = customerInfo.Name;
                    row["单位全名"] = customerInfo.ExtendField1;
                }
                // The negated amount is written back into the source row, so the amount shown for
                // each reversal row is negative.
                if (billtype.Equals(BillType[3])) dr["total"] = -Convert.ToDecimal(dr["total"]); //红冲
                row["金额"] = Convert.ToString(dr["total"]);
                row["时间"] = billtype.Equals(BillType[4]) ? Convert.ToString(dr["VchDate"]) : Convert.ToString(dr["date"]);
                // BillType[2] rows always show an empty summary and remark, even when the query
                // supplied values for them.
                if (!billtype.Equals(BillType[2]))
                {
                    row["摘要"] = Convert.ToString(dr["summary"]);
                    row["备注"] = Convert.ToString(dr["comment"]);
                }
                else
                {
                    row["摘要"] = string.Empty;
                    row["备注"] = string.Empty;
                }
                dataTable.Rows.Add(row);
            }


            return dataTable;
        }

        /// <summary>
        /// 同步单据
        /// </summary>
        /// <param name="billImportPara"></param>
        /// <param name="totalbillNum"></param>
        /// <param name="insertbillNum"></param>
        /// <param name="modifybillNum"></param>
        /// <param name="totalSumNum"></param>
        /// <param name="insertSumNum"></param>
        public override void SynchroBill(BillImportPara billImportPara, BackgroundWorker worker, out int totalbillNum, out int insertbillNum, out int modifybillNum, out int totalSumNum, out int insertSumNum)
        {
            // Builds the same query as GetBillData, so the rows read here are the ones GetBillData
            // starts from before its local filtering.
            string sql = BuilderSql(billImportPara);

            DataSet ds = ExecQuery(sql);

            // ExtendField5 is later read from the comment column, so that column is added empty
            // when the query does not return it.
            if (!ds.Tables[0].Columns.Contains("comment"))
            {
                DataColumn commentDataColumn = new DataColumn("comment", typeof(System.String));
                commentDataColumn.DefaultValue = "";
                ds.Tables[0].Columns.Add(commentDataColumn);
            }

            totalSumNum = insertSumNum = 0;
            // pers is the progress step in percent and is recomputed from the detail-row count of
            // the most recent bill. columnnum counts the selected bills processed so far and
            // starts at 1.
            double pers = 1;
            DataTableReader reader = ds.CreateDataReader();
            GarvoDex_BillInfo item = null;
            int insbillnum = 0; int modbillnum = 0; int columnnum = 1; int totalcolnum = 0; int inscolnum = 0;
            decimal totalQty = 0; decimal totalAmount = 0;
            while (reader.Read())
            {
                // Only rows whose bill number is in BillSaleNoList are imported. All other rows
                // are read and ignored, and they produce no progress report.
                if (billImportPara.BillSaleNoList.Contains(billtype.Equals(BillType[4]) ? Convert.ToString(reader["InNumber"]) : Convert.ToString(reader["number"])))   //选择需要导入的单据
                {
                    //获取客户信息
                    GarvoDex_CustomerInfo customerInfo = SynchroCustomerWithBill(reader["BTypeId"].ToString());

                    //检索是否有已导入数据
                    item = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(billtype.Equals(BillType[4]) ? Convert.ToString(reader["InNumber"]) : Convert.ToString(reader["number"]));
                    // No local bill has this number yet, so a new bill is built with Status 0 and
                    // "-" placeholders for type, payee and reviewer. Its detail rows are written
                    // before the bill itself is inserted.
                    if (item == null)
                    {
                        item = new GarvoDex_BillInfo();
                        item.ID = GenerateId();
                        item.SaleNo = billtype.Equals(BillType[4]) ? Convert.ToString(reader["InNumber"]) : Convert.ToString(reader["number"]);
                        item.Status = 0;
                        item.Type = "-";
                        item.BtypeId = reader["BTypeId"].ToString();
                        // When the customer cannot be found in the source either, the customer
                        // fields stay unset and the bill is still inserted.
                        if (customerInfo != null)
                        {
                            item.CustomerName = customerInfo.Name;
                            item.CustomerInfo = customerInfo.Address;
                            item.CustomerDutyNo = customerInfo.DutyNo;
                            item.CustomerBank = customerInfo.BankAccount;
                            item.ExtendField1 = customerInfo.ExtendField1;    //客户全名拼接
                        }
                        item.Payee = "-";
                        item.Reviewer = "-";
                        item.CreateTime = DateTime.Now;
                        //同步单据关系                        
                        if (billtype.Equals(BillType[4]))
                            SynchroBillRelation(null, reader["invoicecode"].ToString(), item.ID, out totalcolnum, out inscolnum, out totalQty, out totalAmount);
                        else
                            SynchroBillRelation(null, reader["vchCode"].ToString(), item.ID, out totalcolnum, out inscolnum, out totalQty, out totalAmount);
                        // The totals come from SynchroBillRelation and are stored as strings. For
                        // reversal bills both totals are negative.
                        item.ExtendField2 = totalQty.ToString();
                        item.ExtendField3 = totalAmount.ToString();
                        item.ExtendField5 = reader["comment"].ToString();
                        // Reads a column named 时间 from the query result. The reader throws on a
                        // column name it lacks, so every template BuilderSql can choose needs to
                        // return it.
                        item.ExtendField12 = reader["时间"].ToString();
                        //检索完毕，如果没有 那么添加
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(item);
                        insbillnum++;
                        // The detail-row counts accumulate over all bills imported in this run.
                        totalSumNum += totalcolnum; insertSumNum += inscolnum;
                    }
                    else
                    {
                        //存在同名的单据了 根据状态判断(已经录入的不可修改)
                        if (item.Status == 0)
                        {
                            // Only bills still at Status 0 are refreshed. Any other status leaves
                            // the stored bill and its details untouched and counts as neither
                            // inserted nor modified, though progress is still reported.
                            item.SaleNo = billtype.Equals(BillType[4]) ? Convert.ToString(reader["InNumber"]) : Convert.ToString(reader["number"]);
                            item.Status = 0;
                            item.Type = "-";
                            item.BtypeId = reader["BTypeId"].ToString();
                            if (customerInfo != null)
                            {
                                item.CustomerName = customerInfo.Name;
                                item.CustomerInfo = customerInfo.Address;
                                item.CustomerDutyNo = customerInfo.DutyNo;
                                item.CustomerBank = customerInfo.BankAccount;
                                item.ExtendField1 = customerInfo.ExtendField1;
                            }
                            item.Payee = "-";
                            item.Reviewer = "-";
                            // CreateTime is reset to the current time on every refresh, not only
                            // at first import.
                            item.CreateTime = DateTime.Now;
                            // The bill's old detail rows are removed before rebuilding.
                            // SynchroBillRelation always inserts fresh rows with new IDs, so
                            // keeping the old ones would duplicate every line.
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID = '{0}' ", item.ID));
                            //同步单据关系                            
                            if (billtype.Equals(BillType[4]))
                                SynchroBillRelation(null, reader["invoicecode"].ToString(), item.ID, out totalcolnum, out inscolnum, out totalQty, out totalAmount);
                            else
                                SynchroBillRelation(null, reader["vchCode"].ToString(), item.ID, out totalcolnum, out inscolnum, out totalQty, out totalAmount);
                            item.ExtendField2 = totalQty.ToString();
                            item.ExtendField3 = totalAmount.ToString();
                            item.ExtendField5 = reader["comment"].ToString();
                            item.ExtendField12 = reader["时间"].ToString();
                            // The bill is updated in place under its existing ID, so references to
                            // it stay valid.
                            BLLFactory<GarvoDex_Bill>.Instance.Update(item, item.ID);
                            modbillnum++;
                            totalSumNum += totalcolnum; insertSumNum += inscolnum;
                        }

                    }
                    // The step is 100 divided by the last bill's detail-row count, and it is
                    // multiplied by the number of selected bills processed. With 4 detail rows
                    // pers is 25, and the third bill reports 75. A bill with no detail rows keeps
                    // the previous step, which starts at 1.
                    if (totalcolnum > 0) pers = 100 * (1.0 / totalcolnum);  //百分比计算
                    int percent = Convert.ToInt32(pers * columnnum);
                    // ReportProgress throws InvalidOperationException unless the worker has
                    // WorkerReportsProgress set, so callers have to enable it.
                    worker.ReportProgress(percent);
                    columnnum++;
                }

            }

            // Bills skipped because of a non-zero status are absent from all three counts.
            totalbillNum = insbillnum + modbillnum;
            insertbillNum = insbillnum;
            modifybillNum = modbillnum;
        }

        /// <summary>
        /// 同步关系表
        /// </summary>
        /// <param name="drs"></param>
        /// <param name="vchCode"></param>
        /// <param name="billId"></param>
        /// <param name="totalNum"></param>
        /// <param name="insertNum"></param>
        public override void SynchroBillRelation(DataRow[] drs, string vchCode, string billId, out int totalNum, out int insertNum, out decimal totalQty, out decimal totalAmount)
        {
            // The outputs are cleared first so every out parameter is assigned even when the query
            // returns no rows.
            totalQty = 0;
            totalAmount = 0;

            totalNum = 0;
            insertNum = 0;
            // Document type passed to SQLA1_2. BillType[2] and BillType[1] get their own values;
            // every other type, including an empty billtype, gets DlySale.
            string vchType = "DlySale";
            if (billtype.Equals(BillType[2]))
            {
                vchType = "DlyRetail";

            }
            else if (billtype.Equals(BillType[1]))
            {
                vchType = "BakDly";
            }
            string sql = string.Format(Portal.gc.AccounBook.SQLA1_2, vchCode, vchType);
            // BillType[4] uses SQLA5_2, which takes only the document code, so vchType is not
            // passed.
            if (billtype.Equals(BillType[4])) sql = string.Format(Portal.gc.AccounBook.SQLA5_2, vchCode);
            DataSet ds = ExecQuery(sql);
            // totalNum counts every returned row, including rows later skipped because they have
            // no product.
            totalNum = ds.Tables[0].Rows.Count;
            DataTableReader reader = ds.CreateDataReader();
            GarvoDex_BillRelationInfo item = null;
            int columnnum = 1;
            while (reader.Read())
            {
                // Each detail row first syncs its product from the source database. A row whose
                // product cannot be found there is skipped entirely.
                GarvoDex_ProductInfo productInfo = SynchroProductWithBill(reader["ptypeid"].ToString());
                item = new GarvoDex_BillRelationInfo();//创建新对象
                item.ID = GenerateId();
                item.BillID = billId;
                if (productInfo != null)
                {
                    item.ProductCode = productInfo.Code;
                    item.ProductName = productInfo.Name.Replace(",", "");
                    item.ProductSku = productInfo.Sku.Replace(",", ""); //过滤系统的逗号 杜绝分割数据使错位
                    item.ProductUnit = productInfo.Unit;
                    item.ProductDutyCode = productInfo.DutyCode;
                    item.ExtendField1 = productInfo.ExtendField1.Replace(",", "");//原始的全名 杜绝数据错位
                    item.ExtendField3 = productInfo.ExtendField3;//税收编码全名
                    item.ExtendField4 = productInfo.ExtendField4;//产品型号
                    // Tax rate taken from ExtendField5 as an integer percent with any % removed:
                    // "13%" gives 13, and empty text or "%" alone gives 0. Other non-numeric text
                    // makes Convert.ToInt32 throw.
                    item.DutyPercent = string.IsNullOrEmpty(productInfo.ExtendField5) ? 0 : string.IsNullOrEmpty(productInfo.ExtendField5.Replace("%", "")) ? 0 : Convert.ToInt32(productInfo.ExtendField5.Replace("%", ""));
                }
                else
                {
                    // Skipped rows do not advance columnnum. As a result, SortV stays consecutive
                    // across the inserted rows and insertNum counts inserted rows only.
                    continue;
                }
                item.PtypeId = reader["ptypeid"].ToString();
                // For reversal bills, quantity and tax-included amount are negated, while the unit
                // price keeps its sign.
                if (billtype.Equals(BillType[3])) item.ProductNum = -Convert.ToDecimal(reader["qty"]);   //红冲
                else item.ProductNum = Convert.ToDecimal(reader["qty"]);
                item.PriceInDuty = Convert.ToDecimal(reader["hantaxprice"]);
                if (billtype.Equals(BillType[3])) item.AmountInDuty = -Convert.ToDecimal(reader["hantaxtotal"]);//红冲  
                else item.AmountInDuty = Convert.ToDecimal(reader["hantaxtotal"]);
                // The price is compared exactly with zero; any non-zero price, however small,
                // leaves ExtendField5 unset.
                if (item.PriceInDuty == 0.0m) item.ExtendField5 = "1";//单价为零 挂折扣
                item.CreateTime = DateTime.Now;
                // Product ExtendField7 and ExtendField9 are copied to the detail's ExtendField7
                // and ExtendField8 respectively.
                item.ExtendField7 = productInfo.ExtendField7;
                item.ExtendField8 = productInfo.ExtendField9;
                item.SortV = columnnum;
                totalQty += item.ProductNum;
                totalAmount += item.AmountInDuty;
                // Prices and amounts here include tax and are split by dividing by 1 plus the
                // rate. With an amount of 113 at 13%, de is 1.13, AmountNoDuty is 100 and DutyNum
                // is 113 / 1.13 * 0.13 = 13. Each result is rounded to 15 decimals.
                if (item.DutyPercent > 0)
                {
                    decimal dutyPer = Convert.ToDecimal(item.DutyPercent) / 100;
                    decimal de = 1 + dutyPer;
                    item.DutyNum = Math.Round(item.AmountInDuty / de * dutyPer, 15);  //精确到小数15位
                    item.PriceNoDuty = Math.Round(item.PriceInDuty / de, 15);
                    item.AmountNoDuty = Math.Round(item.AmountInDuty / de, 15);
                }
                else
                {
                    // Zero and negative rates take this branch. Here de is 1, so DutyNum is 0 and
                    // the no-tax price and amount equal the tax-included ones.
                    decimal dutyPer = 0 / 100m;
                    decimal de = 1 + dutyPer;
                    item.DutyNum = Math.Round(item.AmountInDuty / de * dutyPer, 15);
                    item.PriceNoDuty = Math.Round(item.PriceInDuty / de, 15);
                    item.AmountNoDuty = Math.Round(item.AmountInDuty / de, 15);
                }
                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(item);//插入关系表

                columnnum++;
            }
            // columnnum started at 1 and rose once per inserted row, so this is the number of rows
            // inserted. For example, five returned rows with one unknown product give totalNum 5
            // and insertNum 4.
            insertNum = columnnum - 1;

        }
        /// <summary>
        /// 生成客户信息
        /// </summary>
        /// <param name="btypeid"></param>
        /// <returns></returns>
        private GarvoDex_CustomerInfo SynchroCustomerWithBill(string btypeid)
        {
            // Global settings are read on every call. FlagEnableSyscCustomer decides below whether
            // an existing customer's name and tax details are overwritten.
            GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
            //检索和生成客户相关信息
            string sql = string.Format(Portal.gc.AccounBook.SQLB1_2, btypeid);
            // SQLB1_2 is formatted with the btypeid and only its first returned row is used. With
            // no row, the method returns null without touching local data.
            DataSet ds = ExecQuery(sql);
            DataTableReader reader = ds.CreateDataReader();
            GarvoDex_CustomerInfo item = null;
            if (reader.Read())
            {
                //检索是否有已导入数据
                item = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(reader["busercode"].ToString());
                // The local match is by busercode, not by btypeid, so a source customer whose type
                // ID changed still maps to the same local record and has its TypeId refreshed.
                if (item == null)
                {
                    item = new GarvoDex_CustomerInfo();
                    item.ID = GenerateId();
                    item.TypeId = reader["btypeid"].ToString();
                    item.Code = reader["busercode"].ToString();
                    item.Name = reader["bfullname"].ToString();
                    item.SimpleN = reader["bnamepy"].ToString();
                    item.DutyNo = reader["TaxNumber"].ToString();
                    // Area and TelAndAddress are joined with two spaces and trimmed, so an empty
                    // Area leaves just the second text, and two empty values give an empty string.
                    item.Address = (reader["Area"].ToString() + "  " + reader["TelAndAddress"].ToString()).Trim();
                    // Bank name and account are combined the same way as the address.
                    item.BankAccount = (reader["BankAndAcount"].ToString() + "  " + reader["BankAccounts"].ToString()).Trim();
                    item.ExtendField1 = reader["bfullname"].ToString();    //客户全名拼接
                    item.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Insert(item);
                }
                else
                {
                    // Type ID, code and pinyin are always refreshed, and ExtendField1 always takes
                    // the source full name, even when Name is kept unchanged.
                    item.TypeId = reader["btypeid"].ToString();
                    item.Code = reader["busercode"].ToString();
                    item.SimpleN = reader["bnamepy"].ToString();

                    //客户名称与税号及基他信息是否必须同步
                    if (globalParameter.FlagEnableSyscCustomer.Equals("1"))
                    {
                        // Tax number, address, bank account and name are overwritten only when the
                        // flag equals "1"; any other value keeps the locally edited values.
                        item.DutyNo = reader["TaxNumber"].ToString();
                        item.Address = (reader["Area"].ToString() + "  " + reader["TelAndAddress"].ToString()).Trim();
                        item.BankAccount = (reader["BankAndAcount"].ToString() + "  " + reader["BankAccounts"].ToString()).Trim();
                        item.Name = reader["bfullname"].ToString();
                    }

                    item.ExtendField1 = reader["bfullname"].ToString();    //客户全名拼接
                    item.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Update(item, item.ID);
                }
            }

            return item;
        }

        /// <summary>
        /// 生成一个唯一ID
        /// </summary>
        /// <returns></returns>
        private string GenerateId()
        {
            // Multiplies (byte + 1) over the 16 bytes of a new Guid, so no factor is zero, then
            // subtracts the current tick count and formats the result in lower-case hex. Sixteen
            // factors of up to 256 exceed the range of long; under unchecked arithmetic the
            // product wraps, and a negative result prints as its two's-complement hex.
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
                i *= ((int)b + 1);
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }

        /// <summary>
        /// 生成商品信息
        /// </summary>
        /// <param name="ptypeId"></param>
        /// <returns></returns>
        private GarvoDex_ProductInfo SynchroProductWithBill(string ptypeid)
        {
            // Works like SynchroCustomerWithBill, but for products. It reads one source row from
            // SQLC1_2 by ptypeid, matches it locally by pusercode, and inserts it when new or
            // updates it otherwise. It returns null when the source has no row.
            GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
            string sql = string.Format(Portal.gc.AccounBook.SQLC1_2, ptypeid);
            DataSet ds = ExecQuery(sql);
            DataTableReader reader = ds.CreateDataReader();
            GarvoDex_ProductInfo item = null;
            if (reader.Read())
            {
                //检索是否有已导入数据
                item = BLLFactory<GarvoDex_Product>.Instance.FindByCode(reader["pusercode"].ToString());
                string pfullname = reader["pfullname"].ToString().Replace(",", "");//过滤原始数据中的逗号
                string stand = reader["Standard"].ToString().Replace(",", "");//过滤原始数据中的逗号
                string type = reader["Type"].ToString().Replace(",", "");//过滤原始数据中的逗号

                if (item == null)
                {
                    item = new GarvoDex_ProductInfo();
                    item.ID = GenerateId();
                    item.TypeId = reader["ptypeid"].ToString();
                    item.Code = reader["pusercode"].ToString();
                    // Name is cut by byte count under Encoding.Default: to 86 bytes when
                    // SystemType contains the string tested here, otherwise to 100 bytes. The full
                    // text is kept in ExtendField1. With a double-byte code page, 50 Chinese
                    // characters already make 100 bytes.
                    item.Name = globalParameter.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(pfullname) > 86 ? TextUnit.CutByteString(pfullname, 86) : pfullname) : (Encoding.Default.GetByteCount(pfullname) > 100 ? TextUnit.CutByteString(pfullname, 100) : pfullname);
                    item.SimpleN = reader["pnamepy"].ToString();
                    // Sku and the Type text in ExtendField4 are limited to 40 bytes in the same
                    // way.
                    item.Sku = Encoding.Default.GetByteCount(stand) > 40 ? TextUnit.CutByteString(stand, 40) : stand;
                    item.ExtendField4 = Encoding.Default.GetByteCount(type) > 40 ? TextUnit.CutByteString(type, 40) : type;
                    item.Unit = reader["Unit1"].ToString();
                    item.CreateTime = DateTime.Now;
                    item.ExtendField1 = pfullname;    //全名
                    BLLFactory<GarvoDex_Product>.Instance.Insert(item);
                }
                else
                {
                    // For an existing product, type ID, code, full name, pinyin and unit are
                    // always refreshed. Name, SKU and Type are refreshed only when their own flags
                    // equal "1", and the duty code is never touched here.
                    item.TypeId = reader["ptypeid"].ToString();
                    item.Code = reader["pusercode"].ToString();
                    item.ExtendField1 = pfullname;    //全名
                    //是否同步名称
                    if (globalParameter.FlagEnableSyncProductName.Equals("1"))
                    {
                        item.Name = globalParameter.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(pfullname) > 86 ? TextUnit.CutByteString(pfullname, 86) : pfullname) : (Encoding.Default.GetByteCount(pfullname) > 100 ? TextUnit.CutByteString(pfullname, 100) : pfullname);
                    }
                    item.SimpleN = reader["pnamepy"].ToString();

                    //是否同步规格
                    if (globalParameter.FlagEnableSyncSku.Equals("1"))
                    {
                        item.Sku = Encoding.Default.GetByteCount(stand) > 40 ? TextUnit.CutByteString(stand, 40) : stand;
                    }

                    //是否同步型号
                    if (globalParameter.FlagEnableSyncType.Equals("1"))
                    {
                        item.ExtendField4 = Encoding.Default.GetByteCount(type) > 40 ? TextUnit.CutByteString(type, 40) : type;
                    }

                    item.Unit = reader["Unit1"].ToString();
                    item.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Update(item, item.ID);
                }
            }

            return item;
        }

        /// <summary>
        /// 从Excel导入单据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="SynExcelBill"></param>
        /// <param name="worker"></param>
        /// <param name="billNum"></param>
        /// <param name="insertbillNum"></param>
        /// <param name="failbillNum"></param>
        /// <param name="totalNum"></param>
        /// <param name="insertNum"></param>
        /// <param name="failNum"></param>
        /// <param name="newdt"></param>
        public override void SynExcelBill(DataTable dt, string SynExcelBill, BackgroundWorker worker, out int billNum, out int insertbillNum, out int failbillNum, out int totalNum, out int insertNum, out int failNum, out DataTable newdt)
        {
            // newdt is the same object as dt, so the per-row result messages are written into the
            // caller's table. The result column is added only when it is missing.
            newdt = dt;
            if (!newdt.Columns.Contains("导入结果信息")) newdt.Columns.Add("导入结果信息", System.Type.GetType("System.String"));
            string errmsg;
            DataView view = new DataView(dt);
            // The distinct bill numbers drive the main loop: billNum counts them and totalNum
            // counts all rows. pers is the progress step per row; for example, 40 rows give 100 /
            // 40 = 2.5.
            DataTable billDataTable = view.ToTable(true, new string[] { "单据编号" });
            billNum = billDataTable.Rows.Count;
            totalNum = dt.Rows.Count;
            double pers = 1;
            if (totalNum > 0) pers = 100 * (1.0 / totalNum);
            GarvoDex_BillInfo item = null;
            int insbillnum = 0;
            int failbillnum = 0;
            for (int rowIndex = 0; rowIndex < newdt.Rows.Count; rowIndex++)
            {
                // Rows without a bill number are marked failed up front, and each such row adds
                // one to failbillnum.
                if (string.IsNullOrEmpty(newdt.Rows[rowIndex]["单据编号"].ToString()))
                {
                    newdt.Rows[rowIndex]["导入结果信息"] = "导入失败：必填项单据编号为空";
                    failbillnum++;
                }
            }
            int insnum = 0;
            int failnum = 0;
            for (int billIndex = 0; billIndex < billDataTable.Rows.Count; billIndex++)
            {
                // Settings are reread for each bill, and errmsg is cleared so that one failing
                // bill does not mark the next.
                GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
                errmsg = "";
                newdt = dt;
                if (!newdt.Columns.Contains("导入结果信息")) newdt.Columns.Add("导入结果信息", System.Type.GetType("System.String"));
                // All rows that share this bill number are gathered; the number is quote-doubled
                // for the filter syntax.
                DataRow[] drs = dt.Select("单据编号 ='" + billDataTable.Rows[billIndex]["单据编号"].ToString().Replace("'", "''") + "'");
                if (drs == null || drs.Length == 0) continue;

                //客户编码为空 整张单据不导入
                if (string.IsNullOrEmpty(drs[0]["客户编码*"].ToString()))
                {
                    // Only the first row's customer code is checked. When it is empty, every row
                    // of the bill is marked failed and the bill is skipped without adding to
                    // failbillnum.
                    for (int j = 0; j < drs.Length; j++)
                    {
                        int index = newdt.Rows.IndexOf(drs[j]);
                        newdt.Rows[index]["导入结果信息"] = "导入失败：必填项信息为空,";
                    }
                    continue;
                }

                // The customer is created or refreshed from the first row of the bill; customer
                // columns on later rows are ignored.
                GarvoDex_CustomerInfo customerInfo = SynExcelCustomerWithBill(drs[0]["客户编码*"].ToString(), drs);
                //检索是否有已导入数据
                item = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(billDataTable.Rows[billIndex]["单据编号"].ToString());
                // For a bill number not yet stored, detail rows are inserted one by one, and the
                // bill header is inserted only if no row failed.
                if (item == null)
                {
                    item = new GarvoDex_BillInfo();
                    item.ID = GenerateId();
                    item.SaleNo = drs[0]["单据编号"].ToString().Trim();
                    item.Status = 0;
                    item.Type = "-";
                    item.BtypeId = customerInfo.TypeId;
                    if (customerInfo != null)
                    {
                        item.CustomerName = customerInfo.Name;
                        item.CustomerInfo = customerInfo.Address;
                        item.CustomerDutyNo = customerInfo.DutyNo;
                        item.CustomerBank = customerInfo.BankAccount;
                        item.ExtendField1 = customerInfo.ExtendField1;    //客户全名拼接
                    }
                    item.Payee = "-";
                    item.Reviewer = "-";
                    item.CreateTime = DateTime.Now;
                    decimal totalQty = 0;
                    decimal totalAmount = 0;
                    GarvoDex_BillRelationInfo relationInfo = null;
                    for (int j = 0; j < drs.Length; j++)
                    {
                        int index = newdt.Rows.IndexOf(drs[j]);
                        // A row that lacks product code, quantity, tax-included amount or tax rate
                        // is counted in failnum and sets errmsg, which later fails the whole bill.
                        if (string.IsNullOrEmpty(drs[j]["商品编码*"].ToString()) || string.IsNullOrEmpty(drs[j]["商品数量*"].ToString()) || string.IsNullOrEmpty(drs[j]["含税金额*"].ToString()) || string.IsNullOrEmpty(drs[j]["税率*（整数）"].ToString()))
                        {
                            failnum++;
                            errmsg = "导入失败：必填项信息为空,";
                            newdt.Rows[index]["导入结果信息"] = "导入失败：必填项信息为空,";
                        }
                        else
                        {
                            try
                            {
                                // The product master is created or refreshed from this row before
                                // the detail is built. Any exception from here on, such as a
                                // non-numeric quantity or rate, is handled by the catch below.
                                GarvoDex_ProductInfo productInfo = SynExcelProductWithBill(drs[j]["商品编码*"].ToString(), drs[j]);
                                relationInfo = new GarvoDex_BillRelationInfo();
                                relationInfo.ID = GenerateId();
                                relationInfo.BillID = item.ID;
                                relationInfo.PtypeId = "";
                                relationInfo.ProductCode = Convert.ToString(drs[j]["商品编码*"]);
                                relationInfo.ProductName = Convert.ToString(drs[j]["商品全名"]).Replace(",", "");
                                relationInfo.ExtendField1 = Convert.ToString(drs[j]["商品全名"]).Replace(",", "");
                                relationInfo.ProductSku = Convert.ToString(drs[j]["规格"]).Replace(",", "");
                                relationInfo.ExtendField4 = Convert.ToString(drs[j]["型号"]).Replace(",", "");
                                relationInfo.ProductUnit = Convert.ToString(drs[j]["基本单位"]);
                                relationInfo.ProductNum = Convert.ToDecimal(drs[j]["商品数量*"]);
                                // The unit price is optional: a blank price reads as 0 and is
                                // derived below.
                                relationInfo.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(drs[j]["含税单价"])) ? 0 : Convert.ToDecimal(drs[j]["含税单价"]);
                                relationInfo.AmountInDuty = Convert.ToDecimal(drs[j]["含税金额*"]);
                                relationInfo.DutyPercent = Convert.ToInt32(drs[j]["税率*（整数）"]);
                                relationInfo.ExtendField3 = Convert.ToString(drs[j]["税收编码名称"]);
                                relationInfo.ProductDutyCode = Convert.ToString(drs[j]["税收编码"]);
                                // If either the duty code or its name is blank in the row, both
                                // are taken from the product master, so the pair always comes from
                                // one source.
                                if (string.IsNullOrEmpty(relationInfo.ProductDutyCode) || string.IsNullOrEmpty(relationInfo.ExtendField3))
                                {
                                    relationInfo.ProductDutyCode = productInfo.DutyCode;
                                    relationInfo.ExtendField3 = productInfo.ExtendField3;
                                }
                                // A missing price is derived as amount divided by quantity, so 226
                                // for 2 units gives 113. A zero amount or a zero quantity leaves
                                // the price at 0.
                                if (relationInfo.AmountInDuty != 0 && relationInfo.ProductNum != 0 && relationInfo.PriceInDuty == 0) relationInfo.PriceInDuty = relationInfo.AmountInDuty / relationInfo.ProductNum;
                                relationInfo.CreateTime = DateTime.Now;
                                relationInfo.ExtendField7 = productInfo.ExtendField7;
                                relationInfo.ExtendField8 = productInfo.ExtendField9;
                                // SortV is the running count of rows inserted across the whole
                                // import rather than per bill, so details sort in import order.
                                relationInfo.SortV = insnum;
                                // A detail still priced at zero flags the bill header, not the
                                // detail, through ExtendField5.
                                if (relationInfo.PriceInDuty == 0) item.ExtendField5 = "1";
                                totalQty += relationInfo.ProductNum;
                                totalAmount += relationInfo.AmountInDuty;
                                // The tax split is the same as in SynchroBillRelation: an amount
                                // of 226 at 13% gives AmountNoDuty 200 and DutyNum 26.
                                if (relationInfo.DutyPercent > 0)
                                {
                                    decimal dutyPer = Convert.ToDecimal(relationInfo.DutyPercent) / 100;
                                    decimal de = 1 + dutyPer;
                                    relationInfo.DutyNum = Math.Round(relationInfo.AmountInDuty / de * dutyPer, 15);
                                    relationInfo.PriceNoDuty = Math.Round(relationInfo.PriceInDuty / de, 15);
                                    relationInfo.AmountNoDuty = Math.Round(relationInfo.AmountInDuty / de, 15);
                                }
                                else
                                {
                                    decimal dutyPer = 0 / 100m;
                                    decimal de = 1 + dutyPer;
                                    relationInfo.DutyNum = Math.Round(relationInfo.AmountInDuty / de * dutyPer, 15);
                                    relationInfo.PriceNoDuty = Math.Round(relationInfo.PriceInDuty / de, 15);
                                    relationInfo.AmountNoDuty = Math.Round(relationInfo.AmountInDuty / de, 15);
                                }
                                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(relationInfo);//插入关系表
                                insnum++;
                                // Progress is reported per successfully inserted row; with pers at
                                // 2.5, the tenth row reports 25.
                                int percent = Convert.ToInt32(pers * insnum);
                                worker.ReportProgress(percent);
                                newdt.Rows[index]["导入结果信息"] = "导入成功";
                            }
                            catch (Exception)
                            {
                                // The bill-level message names the product held in relationInfo,
                                // or none when no detail object exists yet. The row itself gets a
                                // generic product-error message.
                                errmsg = "导入失败：商品" + (relationInfo == null ? string.Empty : relationInfo.ProductName) + "信息有误";
                                newdt.Rows[index]["导入结果信息"] = "导入失败：商品信息有误";
                            }
                        }
                    }
                    // Any error fails the whole bill. Every row's message is overwritten with
                    // errmsg, including rows that were inserted; the relation layer's Delete is
                    // called with the bill ID; and the bill header is not inserted.
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        failbillnum++;
                        for (int j = 0; j < drs.Length; j++)
                        {
                            int index = newdt.Rows.IndexOf(drs[j]);
                            newdt.Rows[index]["导入结果信息"] = errmsg;
                        }
                        BLLFactory<GarvoDex_BillRelation>.Instance.Delete(item.ID);
                    }
                    else
                    {
                        // On success the totals are stored as strings on the header before it is
                        // inserted, and the bill counts as inserted.
                        item.ExtendField2 = totalQty.ToString();
                        item.ExtendField3 = totalAmount.ToString();
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(item);
                        insbillnum++;
                    }
                }
                else
                {
                    // For a bill number already stored, the header is refreshed from the sheet
                    // whatever its Status, and details are handled row by row as below.
                    item.SaleNo = drs[0]["单据编号"].ToString().Trim();
                    item.Status = 0;
                    item.Type = "-";
                    item.BtypeId = customerInfo.TypeId;
                    if (customerInfo != null)
                    {
                        item.CustomerName = customerInfo.Name;
                        item.CustomerInfo = customerInfo.Address;
                        item.CustomerDutyNo = customerInfo.DutyNo;
                        item.CustomerBank = customerInfo.BankAccount;
                        item.ExtendField1 = customerInfo.ExtendField1;
                    }
                    item.Payee = "-";
                    item.Reviewer = "-";
                    item.CreateTime = DateTime.Now;
                    decimal totalQty = 0;
                    decimal totalAmount = 0;
                    GarvoDex_BillRelationInfo relationInfo = null;
                    for (int j = 0; j < drs.Length; j++)
                    {
                        int index = newdt.Rows.IndexOf(drs[j]);
                        if (string.IsNullOrEmpty(drs[j]["商品编码*"].ToString()) || string.IsNullOrEmpty(drs[j]["商品数量*"].ToString()) || string.IsNullOrEmpty(drs[j]["含税金额*"].ToString()) || string.IsNullOrEmpty(drs[j]["税率*（整数）"].ToString()))
                        {
                            failnum++;
                            errmsg = "导入失败：必填项信息为空,";
                            newdt.Rows[index]["导入结果信息"] = "导入失败：必填项信息为空,";
                        }
                        else
                        {
                            try
                            {
                                string maxTypeId = BLLFactory<GarvoDex_Product>.Instance.FindMaxByTypeId();
                                GarvoDex_ProductInfo productInfo = SynExcelProductWithBill(drs[j]["商品编码*"].ToString(), drs[j]);
                                if (productInfo == null)
                                {
                                    relationInfo = new GarvoDex_BillRelationInfo();
                                    relationInfo.ID = GenerateId();
                                    relationInfo.BillID = item.ID;
                                    relationInfo.PtypeId = "";
                                    relationInfo.ProductCode = Convert.ToString(drs[j]["商品编码*"]);
                                    relationInfo.ProductName = Convert.ToString(drs[j]["商品全名"]).Replace(",", "");
                                    relationInfo.ExtendField1 = Convert.ToString(drs[j]["商品全名"]).Replace(",", "");
                                    relationInfo.ProductSku = Convert.ToString(drs[j]["规格"]).Replace(",", "");
                                    relationInfo.ExtendField4 = Convert.ToString(drs[j]["型号"]).Replace(",", "");
                                    relationInfo.ProductUnit = Convert.ToString(drs[j]["基本单位"]);
                                    relationInfo.ProductNum = Convert.ToDecimal(drs[j]["商品数量*"]);
                                    relationInfo.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(drs[j]["含税单价"])) ? 0 : Convert.ToDecimal(drs[j]["含税单价"]);
                                    relationInfo.AmountInDuty = Convert.ToDecimal(drs[j]["含税金额*"]);
                                    relationInfo.DutyPercent = Convert.ToInt32(drs[j]["税率*（整数）"]);
                                    relationInfo.ExtendField3 = Convert.ToString(drs[j]["税收编码名称"]);
                                    relationInfo.ProductDutyCode = Convert.ToString(drs[j]["税收编码"]);
                                    if (string.IsNullOrEmpty(relationInfo.ProductDutyCode) || string.IsNullOrEmpty(relationInfo.ExtendField3))
                                    {
                                        relationInfo.ProductDutyCode = productInfo.DutyCode;
                                        relationInfo.ExtendField3 = productInfo.ExtendField3;
                                    }
                                    if (relationInfo.AmountInDuty != 0 && relationInfo.ProductNum != 0 && relationInfo.PriceInDuty == 0) relationInfo.PriceInDuty = relationInfo.AmountInDuty / relationInfo.ProductNum;
                                    relationInfo.CreateTime = DateTime.Now;
                                    relationInfo.ExtendField7 = productInfo.ExtendField7;
                                    relationInfo.ExtendField8 = productInfo.ExtendField9;
                                    relationInfo.SortV = insnum;
                                    if (relationInfo.PriceInDuty == 0) item.ExtendField5 = "1";
                                    totalQty += relationInfo.ProductNum;
                                    totalAmount += relationInfo.AmountInDuty;
                                    if (relationInfo.DutyPercent > 0)
                                    {
                                        decimal dutyPer = Convert.ToDecimal(relationInfo.DutyPercent) / 100;
                                        decimal de = 1 + dutyPer;
                                        relationInfo.DutyNum = Math.Round(relationInfo.AmountInDuty / de * dutyPer, 15);
                                        relationInfo.PriceNoDuty = Math.Round(relationInfo.PriceInDuty / de, 15);
                                        relationInfo.AmountNoDuty = Math.Round(relationInfo.AmountInDuty / de, 15);
                                    }
                                    else
                                    {
                                        decimal dutyPer = 0 / 100m;
                                        decimal de = 1 + dutyPer;
                                        relationInfo.DutyNum = Math.Round(relationInfo.AmountInDuty / de * dutyPer, 15);
                                        relationInfo.PriceNoDuty = Math.Round(relationInfo.PriceInDuty / de, 15);
                                        relationInfo.AmountNoDuty = Math.Round(relationInfo.AmountInDuty / de, 15);
                                    }
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(relationInfo);
                                }
                                else
                                {
                                    // The stored detail is found by bill ID and product code. Text
                                    // fields come from the product master, while quantity, price,
                                    // amount and rate come from the row.
                                    relationInfo = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(item.ID, Convert.ToString(drs[j]["商品编码*"]));
                                    relationInfo.PtypeId = "";
                                    relationInfo.ProductCode = productInfo.Code;
                                    relationInfo.ProductName = productInfo.Name.Replace(",", "");
                                    relationInfo.ProductSku = productInfo.Sku.Replace(",", "");
                                    relationInfo.ExtendField4 = productInfo.ExtendField4;
                                    relationInfo.ProductUnit = productInfo.Unit;
                                    relationInfo.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                                    relationInfo.ProductDutyCode = productInfo.DutyCode;
                                    relationInfo.ExtendField3 = productInfo.ExtendField3;
                                    relationInfo.ProductNum = Convert.ToDecimal(drs[j]["商品数量*"]);
                                    relationInfo.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(drs[j]["含税单价"])) ? 0 : Convert.ToDecimal(drs[j]["含税单价"]);
                                    relationInfo.AmountInDuty = Convert.ToDecimal(drs[j]["含税金额*"]);
                                    relationInfo.DutyPercent = Convert.ToInt32(drs[j]["税率*（整数）"]);
                                    if (relationInfo.AmountInDuty != 0 && relationInfo.ProductNum != 0 && relationInfo.PriceInDuty == 0) relationInfo.PriceInDuty = relationInfo.AmountInDuty / relationInfo.ProductNum;
                                    // In this branch, creation time and ExtendField7 and
                                    // ExtendField8 are written to the bill header rather than to
                                    // the detail.
                                    item.CreateTime = DateTime.Now;
                                    item.ExtendField7 = productInfo.ExtendField7;
                                    item.ExtendField8 = productInfo.ExtendField9;
                                    relationInfo.SortV = insnum;
                                    // A zero price flags this detail through its own ExtendField5.
                                    if (relationInfo.PriceInDuty == 0) relationInfo.ExtendField5 = "1";
                                    totalQty += relationInfo.ProductNum;
                                    totalAmount += relationInfo.AmountInDuty;
                                    if (relationInfo.DutyPercent > 0)
                                    {
                                        decimal dutyPer = Convert.ToDecimal(relationInfo.DutyPercent) / 100;
                                        decimal de = 1 + dutyPer;
                                        relationInfo.DutyNum = Math.Round(relationInfo.AmountInDuty / de * dutyPer, 15);
                                        relationInfo.PriceNoDuty = Math.Round(relationInfo.PriceInDuty / de, 15);
                                        relationInfo.AmountNoDuty = Math.Round(relationInfo.AmountInDuty / de, 15);
                                    }
                                    else
                                    {
                                        decimal dutyPer = 0 / 100m;
                                        decimal de = 1 + dutyPer;
                                        relationInfo.DutyNum = Math.Round(relationInfo.AmountInDuty / de * dutyPer, 15);
                                        relationInfo.PriceNoDuty = Math.Round(relationInfo.PriceInDuty / de, 15);
                                        relationInfo.AmountNoDuty = Math.Round(relationInfo.AmountInDuty / de, 15);
                                    }
                                    // The detail is updated under the bill's ID, and its totals
                                    // feed the header below.
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(relationInfo, item.ID);
                                }
                                insnum++;
                                int percent = Convert.ToInt32(pers * insnum);
                                worker.ReportProgress(percent);
                                newdt.Rows[index]["导入结果信息"] = "导入成功";
                            }
                            catch (Exception)
                            {
                                errmsg = "导入失败：商品" + (relationInfo == null ? string.Empty : relationInfo.ProductName) + "信息有误";
                                newdt.Rows[index]["导入结果信息"] = "导入失败：商品信息有误";
                            }
                        }
                    }
                    // Failure handling matches the new-bill case, except that the existing header
                    // is not deleted. On success the header is updated with the new totals and is
                    // not counted in insertbillNum.
                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        failbillnum++;
                        for (int j = 0; j < drs.Length; j++)
                        {
                            int index = newdt.Rows.IndexOf(drs[j]);
                            newdt.Rows[index]["导入结果信息"] = errmsg;
                        }
                        BLLFactory<GarvoDex_BillRelation>.Instance.Delete(item.ID);
                    }
                    else
                    {
                        item.ExtendField2 = totalQty.ToString();
                        item.ExtendField3 = totalAmount.ToString();
                        BLLFactory<GarvoDex_Bill>.Instance.Update(item, item.ID);
                    }
                }
            }
            // insertNum and failNum count detail rows. insertbillNum counts only bills created in
            // this run, and failbillNum counts both blank-number rows and failed bills.
            insertNum = insnum;
            failNum = failnum;
            insertbillNum = insbillnum;
            failbillNum = failbillnum;
        }

        /// <summary>
        /// 从Excel同步单据明细
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="dr2"></param>
        /// <param name="billId"></param>
        /// <param name="totalQty"></param>
        /// <param name="totalAmount"></param>
        /// <param name="newdt"></param>
        /// <param name="dt"></param>
        /// <param name="errmsg"></param>
        private void SynExcelBillRelation(int flag, DataRow[] dr2, string billId, out decimal totalQty, out decimal totalAmount, out DataTable newdt, DataTable dt, out string errmsg)
        {
            // Imports the detail rows of one bill from the same sheet columns that SynExcelBill
            // reads. Flag 0 forces new detail rows; any other value updates the stored detail
            // matched by bill ID and product code. Outcomes go to the shared table and to errmsg,
            // and no progress is reported.
            GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
            errmsg = "";
            newdt = dt;
            if (!newdt.Columns.Contains("导入结果信息")) newdt.Columns.Add("导入结果信息", System.Type.GetType("System.String"));
            GarvoDex_BillRelationInfo item = null;
            totalQty = 0;
            totalAmount = 0;
            // columnnum starts at 1 and advances only after an update, so each inserted detail
            // takes the current value as its SortV.
            int columnnum = 1;
            for (int j = 0; j < dr2.Length; j++)
            {
                int index = newdt.Rows.IndexOf(dr2[j]);
                if (string.IsNullOrEmpty(dr2[j]["商品编码*"].ToString()) || string.IsNullOrEmpty(dr2[j]["商品数量*"].ToString()) || string.IsNullOrEmpty(dr2[j]["含税金额*"].ToString()) || string.IsNullOrEmpty(dr2[j]["税率*（整数）"].ToString()))
                {
                    errmsg = "导入失败：必填项信息为空,";
                    newdt.Rows[index]["导入结果信息"] = "导入失败：必填项信息为空,";
                }
                else
                {
                    try
                    {
                        string maxTypeId = BLLFactory<GarvoDex_Product>.Instance.FindMaxByTypeId();
                        GarvoDex_ProductInfo productInfo = SynExcelProductWithBill(dr2[j]["商品编码*"].ToString(), dr2[j]);
                        // A new detail is built when flag is 0 or when no product object came
                        // back; otherwise the stored detail is updated.
                        if (flag == 0 || productInfo == null)
                        {
                            item = new GarvoDex_BillRelationInfo();
                            item.ID = GenerateId();
                            item.BillID = billId;
                            item.PtypeId = "";
                            item.ProductCode = Convert.ToString(dr2[j]["商品编码*"]);
                            item.ProductName = Convert.ToString(dr2[j]["商品全名"]).Replace(",", "");
                            item.ExtendField1 = Convert.ToString(dr2[j]["商品全名"]).Replace(",", "");
                            item.ProductSku = Convert.ToString(dr2[j]["规格"]).Replace(",", "");
                            item.ExtendField4 = Convert.ToString(dr2[j]["型号"]).Replace(",", "");
                            item.ProductUnit = Convert.ToString(dr2[j]["基本单位"]);
                            item.ProductNum = Convert.ToDecimal(dr2[j]["商品数量*"]);
                            item.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr2[j]["含税单价"])) ? 0 : Convert.ToDecimal(dr2[j]["含税单价"]);
                            item.AmountInDuty = Convert.ToDecimal(dr2[j]["含税金额*"]);
                            item.DutyPercent = Convert.ToInt32(dr2[j]["税率*（整数）"]);
                            item.ExtendField3 = Convert.ToString(dr2[j]["税收编码名称"]);
                            item.ProductDutyCode = Convert.ToString(dr2[j]["税收编码"]);
                            // A missing price is derived as amount over quantity when both are
                            // non-zero, as in SynExcelBill.
                            if (item.AmountInDuty != 0 && item.ProductNum != 0 && item.PriceInDuty == 0) item.PriceInDuty = item.AmountInDuty / item.ProductNum;
                            item.CreateTime = DateTime.Now;
                            // Product ExtendField7 and ExtendField9 go to the detail's
                            // ExtendField7 and ExtendField8.
                            item.ExtendField7 = productInfo.ExtendField7;
                            item.ExtendField8 = productInfo.ExtendField9;
                            item.SortV = columnnum;
                            if (item.PriceInDuty == 0) item.ExtendField5 = "1";
                            totalQty += item.ProductNum;
                            totalAmount += item.AmountInDuty;
                            if (item.DutyPercent > 0)
                            {
                                decimal dutyPer = Convert.ToDecimal(item.DutyPercent) / 100;
                                decimal de = 1 + dutyPer;
                                item.DutyNum = Math.Round(item.AmountInDuty / de * dutyPer, 15);
                                item.PriceNoDuty = Math.Round(item.PriceInDuty / de, 15);
                                item.AmountNoDuty = Math.Round(item.AmountInDuty / de, 15);
                            }
                            else
                            {
                                decimal dutyPer = 0 / 100m;
                                decimal de = 1 + dutyPer;
                                item.DutyNum = Math.Round(item.AmountInDuty / de * dutyPer, 15);
                                item.PriceNoDuty = Math.Round(item.PriceInDuty / de, 15);
                                item.AmountNoDuty = Math.Round(item.AmountInDuty / de, 15);
                            }
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(item);
                        }
                        else
                        {
                            // In the update path, text fields come from the product master and the
                            // figures from the row.
                            item = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(billId, Convert.ToString(dr2[j]["商品编码*"]));
                            item.PtypeId = "";
                            item.ProductCode = productInfo.Code;
                            item.ProductName = productInfo.Name.Replace(",", "");
                            item.ProductSku = productInfo.Sku.Replace(",", "");
                            item.ExtendField4 = productInfo.ExtendField4;
                            item.ProductUnit = productInfo.Unit;
                            item.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                            item.ProductDutyCode = productInfo.DutyCode;
                            item.ExtendField3 = productInfo.ExtendField3;
                            item.ProductNum = Convert.ToDecimal(dr2[j]["商品数量*"]);
                            item.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr2[j]["含税单价"])) ? 0 : Convert.ToDecimal(dr2[j]["含税单价"]);
                            item.AmountInDuty = Convert.ToDecimal(dr2[j]["含税金额*"]);
                            item.DutyPercent = Convert.ToInt32(dr2[j]["税率*（整数）"]);
                            if (item.AmountInDuty != 0 && item.ProductNum != 0 && item.PriceInDuty == 0) item.PriceInDuty = item.AmountInDuty / item.ProductNum;
                            item.CreateTime = DateTime.Now;
                            item.ExtendField7 = productInfo.ExtendField7;
                            item.ExtendField8 = productInfo.ExtendField9;
                            item.SortV = columnnum;
                            if (item.PriceInDuty == 0) item.ExtendField5 = "1";
                            totalQty += item.ProductNum;
                            totalAmount += item.AmountInDuty;
                            if (item.DutyPercent > 0)
                            {
                                decimal dutyPer = Convert.ToDecimal(item.DutyPercent) / 100;
                                decimal de = 1 + dutyPer;
                                item.DutyNum = Math.Round(item.AmountInDuty / de * dutyPer, 15);
                                item.PriceNoDuty = Math.Round(item.PriceInDuty / de, 15);
                                item.AmountNoDuty = Math.Round(item.AmountInDuty / de, 15);
                            }
                            else
                            {
                                decimal dutyPer = 0 / 100m;
                                decimal de = 1 + dutyPer;
                                item.DutyNum = Math.Round(item.AmountInDuty / de * dutyPer, 15);
                                item.PriceNoDuty = Math.Round(item.PriceInDuty / de, 15);
                                item.AmountNoDuty = Math.Round(item.AmountInDuty / de, 15);
                            }
                            BLLFactory<GarvoDex_BillRelation>.Instance.Update(item, item.ID);
                            columnnum++;
                        }
                        // The success message is written after either path completes without an
                        // exception.
                        newdt.Rows[index]["导入结果信息"] = "导入成功";
                    }
                    catch (Exception)
                    {
                        // The bill-level message names the product of the current detail object,
                        // if any; the row gets a generic product-error message.
                        errmsg = "导入失败：商品" + (item == null ? string.Empty : item.ProductName) + "信息有误";
                        newdt.Rows[index]["导入结果信息"] = "导入失败：商品信息有误";
                    }
                }
            }
        }

        /// <summary>
        /// 生成商品信息
        /// </summary>
        /// <param name="productCode"></param>
        /// <param name="dataRow"></param>
        /// <returns></returns>
        private GarvoDex_ProductInfo SynExcelProductWithBill(string productCode, DataRow dataRow)
        {
            // Finds a product by the sheet's code and creates or refreshes it from the row's name,
            // spec, model, unit and duty code. The object returned is the one the detail builders
            // read duty codes and extension fields from.
            GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
            string maxTypeId = BLLFactory<GarvoDex_Product>.Instance.FindMaxByTypeId();
            GarvoDex_ProductInfo item = BLLFactory<GarvoDex_Product>.Instance.FindByCode(productCode);
            string pfullname = dataRow["商品全名"].ToString().Replace(",", "");//过滤原始数据中的逗号
            string stand = dataRow["规格"].ToString().Replace(",", "");//过滤原始数据中的逗号
            string type = dataRow["型号"].ToString().Replace(",", "");//过滤原始数据中的逗号
            // Customer info from PageSaleInformation decides below whether duty codes starting
            // with Portal.gc.CPYStr are accepted as given.
            PageSaleInformation psi = new PageSaleInformation();
            DataCustomerInfo cuInfo = psi.GetCustomerInfo();
            if (item == null)
            {

                item = new GarvoDex_ProductInfo();
                item.ID = GenerateId();
                // Products from the sheet have no source type ID, so TypeId is left blank.
                item.TypeId = "";
                item.Code = dataRow["商品编码*"].ToString();
                item.Name = globalParameter.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(pfullname) > 86 ? TextUnit.CutByteString(pfullname, 86) : pfullname) : (Encoding.Default.GetByteCount(pfullname) > 100 ? TextUnit.CutByteString(pfullname, 100) : pfullname);
                item.Sku = Encoding.Default.GetByteCount(stand) > 40 ? TextUnit.CutByteString(stand, 40) : stand;
                item.ExtendField4 = Encoding.Default.GetByteCount(type) > 40 ? TextUnit.CutByteString(type, 40) : type;

                item.Unit = dataRow["基本单位"].ToString();
                item.ExtendField1 = pfullname;    //全名
                item.CreateTime = DateTime.Now;
                //加入税收编码
                string dutycode = dataRow["税收编码"].ToString();
                // A duty code is kept only when it is non-empty and Portal.gc.getDutyCodeName
                // returns a name for it; otherwise DutyCode and ExtendField3 stay unset.
                if (!string.IsNullOrEmpty(dutycode))
                {
                    string dutycodename = Portal.gc.getDutyCodeName(dutycode);
                    if (!string.IsNullOrEmpty(dutycodename))
                    {
                        // When IsCPYEnterprise is not "1" and the code starts with CPYStr, a fixed
                        // duty code and name are stored in place of the sheet's code.
                        if (cuInfo.IsCPYEnterprise != "1" && dutycode.StartsWith(Portal.gc.CPYStr))
                        {
                            item.DutyCode = "1070101990000000000";
                            item.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            item.DutyCode = dutycode;
                            item.ExtendField3 = dutycodename;
                        }
                    }
                }
                BLLFactory<GarvoDex_Product>.Instance.Insert(item);
            }
            else
            {
                // For an existing product, TypeId is cleared either way. Name and full name change
                // only when the sheet gives a full name, with the name truncated as for new
                // products. SKU and Type follow their flags, and the unit changes only when given.
                item.TypeId = "";
                item.Code = dataRow["商品编码*"].ToString();
                if (!string.IsNullOrEmpty(dataRow["商品全名"].ToString()))
                {
                    item.ExtendField1 = dataRow["商品全名"].ToString().Replace(",", "");    //全名
                    item.Name = globalParameter.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(pfullname) > 86 ? TextUnit.CutByteString(pfullname, 86) : pfullname) : (Encoding.Default.GetByteCount(pfullname) > 100 ? TextUnit.CutByteString(pfullname, 100) : pfullname);
                }
                //是否同步规格
                if (globalParameter.FlagEnableSyncSku.Equals("1"))
                {
                    item.Sku = Encoding.Default.GetByteCount(stand) > 40 ? TextUnit.CutByteString(stand, 40) : stand;
                }

                //是否同步型号
                if (globalParameter.FlagEnableSyncType.Equals("1"))
                {
                    item.ExtendField4 = Encoding.Default.GetByteCount(type) > 40 ? TextUnit.CutByteString(type, 40) : type;
                }
                if (!string.IsNullOrEmpty(dataRow["基本单位"].ToString()))
                    item.Unit = dataRow["基本单位"].ToString();
                item.CreateTime = DateTime.Now;
                //加入税收编码
                string dutycode = dataRow["税收编码"].ToString();
                // Duty-code handling is the same as for a new product.
                if (!string.IsNullOrEmpty(dutycode))
                {
                    string dutycodename = Portal.gc.getDutyCodeName(dutycode);
                    if (!string.IsNullOrEmpty(dutycodename))
                    {
                        if (cuInfo.IsCPYEnterprise != "1" && dutycode.StartsWith(Portal.gc.CPYStr))
                        {
                            item.DutyCode = "1070101990000000000";
                            item.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            item.DutyCode = dutycode;
                            item.ExtendField3 = dutycodename;
                        }
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// 生成客户信息
        /// </summary>
        /// <param name="UserCode"></param>
        /// <param name="dr"></param>
        /// <returns></returns>
        private GarvoDex_CustomerInfo SynExcelCustomerWithBill(string UserCode, DataRow[] dr)
        {
            // Matches the customer by the sheet code and takes every field from the first row of
            // the bill. A new customer is inserted with a blank TypeId and pinyin.
            GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
            GarvoDex_CustomerInfo item = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(UserCode);
            if (item == null)
            {
                item = new GarvoDex_CustomerInfo();
                item.ID = GenerateId();
                item.TypeId = "";
                item.Code = dr[0]["客户编码*"].ToString();
                item.Name = dr[0]["客户全名"].ToString();
                item.SimpleN = "";
                item.DutyNo = dr[0]["税号"].ToString();
                item.Address = dr[0]["地址电话"].ToString();
                item.BankAccount = dr[0]["银行账号"].ToString();
                item.ExtendField1 = dr[0]["客户全名"].ToString();    //客户全名拼接
                item.CreateTime = DateTime.Now;
                BLLFactory<GarvoDex_Customer>.Instance.Insert(item);
            }
            else
            {

                // For an existing customer, tax number, address and bank account change only when
                // the sheet gives a value. Code and full name are always reset, TypeId and pinyin
                // are cleared, and Name is left unchanged.
                item.TypeId = "";
                item.Code = dr[0]["客户编码*"].ToString();
                item.ExtendField1 = dr[0]["客户全名"].ToString();    //客户全名拼接
                item.SimpleN = "";

                if (!string.IsNullOrEmpty(dr[0]["税号"].ToString()))
                    item.DutyNo = dr[0]["税号"].ToString();
                if (!string.IsNullOrEmpty(dr[0]["地址电话"].ToString()))
                    item.Address = dr[0]["地址电话"].ToString();
                if (!string.IsNullOrEmpty(dr[0]["银行账号"].ToString()))
                    item.BankAccount = dr[0]["银行账号"].ToString();
                item.CreateTime = DateTime.Now;
            }

            return item;
        }

        /// <summary>
        /// 获取管家婆系统的客户数据集
        /// </summary>
        /// <returns></returns>
        public override DataTable GetGjpCustomer()
        {
            // The column names are kept in locals so that the header built by
            // DataTableHelper.CreateTable from the comma-joined list stays in step with the row
            // assignments below.
            string btypeName = "单位全名";//客户名称
            string btypeid = "TypeID";//客户类型
            string useCode = "单位编码";
            string pinYin = "单位拼音码";
            DataTable temp = DataTableHelper.CreateTable(string.Format("{0},{1},{2},{3}", btypeName, btypeid, useCode, pinYin));

            // Runs the same SQLB1_1 query as SynchroCustomer, copies four fields per customer into
            // the new table, and writes nothing locally.
            string strSql = Portal.gc.AccounBook.SQLB1_1;
            DataSet ds = ExecQuery(strSql);
            DataTableReader reader = ds.CreateDataReader();
            while (reader.Read())
            {
                DataRow newRow = temp.NewRow();
                newRow[btypeName] = reader["bfullname"].ToString();
                newRow[btypeid] = reader["btypeid"].ToString();
                newRow[useCode] = reader["busercode"].ToString();
                newRow[pinYin] = reader["bnamepy"].ToString();
                temp.Rows.Add(newRow);
            }

            return temp;
        }

        /// <summary>
        /// 同步客户
        /// </summary>
        /// <param name="totalNum"></param>
        /// <param name="insertNum"></param>
        /// <param name="modifyNum"></param>
        public override void SynchroCustomer(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            // Full customer sync from SQLB1_1, with the same field mapping and overwrite rules as
            // SynchroCustomerWithBill and one progress report per source row.
            GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
            string strSql = Portal.gc.AccounBook.SQLB1_1;
            DataSet ds = ExecQuery(strSql);
            totalNum = ds.Tables[0].Rows.Count;
            double pers = 1;
            // Step per row: with 200 customers pers is 0.5. Row 37 gives 18.5, which
            // Convert.ToInt32 rounds to the even value 18, and the last row reaches 100.
            if (totalNum > 0) pers = 100 * (1.0 / totalNum);
            DataTableReader reader = ds.CreateDataReader();
            GarvoDex_CustomerInfo item = null;
            int ins = 0; int mod = 0; int num = 1;
            while (reader.Read())
            {
                // Customers are matched by busercode; a match is updated and counted in modifyNum,
                // while a miss is inserted and counted in insertNum.
                item = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(reader["busercode"].ToString());
                if (item == null)
                {
                    item = new GarvoDex_CustomerInfo();
                    item.ID = GenerateId();
                    item.TypeId = reader["btypeid"].ToString();
                    item.Code = reader["busercode"].ToString();
                    item.Name = reader["bfullname"].ToString();
                    item.SimpleN = reader["bnamepy"].ToString();
                    item.DutyNo = reader["TaxNumber"].ToString();
                    item.Address = (reader["Area"].ToString() + "  " + reader["TelAndAddress"].ToString()).Trim();
                    item.BankAccount = (reader["BankAndAcount"].ToString() + "  " + reader["BankAccounts"].ToString()).Trim();
                    item.ExtendField1 = reader["bfullname"].ToString();    //客户全名拼接
                    item.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Insert(item);
                    ins++;
                }
                else
                {
                    item.TypeId = reader["btypeid"].ToString();
                    item.Code = reader["busercode"].ToString();
                    item.SimpleN = reader["bnamepy"].ToString();

                    //客户名称与税号及基他信息是否必须同步
                    if (globalParameter.FlagEnableSyscCustomer.Equals("1"))
                    {
                        item.DutyNo = reader["TaxNumber"].ToString();
                        item.Address = (reader["Area"].ToString() + "  " + reader["TelAndAddress"].ToString()).Trim();
                        item.BankAccount = (reader["BankAndAcount"].ToString() + "  " + reader["BankAccounts"].ToString()).Trim();
                        item.Name = reader["bfullname"].ToString();
                    }

                    item.ExtendField1 = reader["bfullname"].ToString();    //客户全名拼接
                    item.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Update(item, item.ID);
                    mod++;
                }

                int percent = Convert.ToInt32(pers * num);
                worker.ReportProgress(percent);
                num++;
            }
            // totalNum was set from the source row count before the loop, so it counts rows read,
            // not records written.
            insertNum = ins;
            modifyNum = mod;
        }

        /// <summary>
        /// 同步产品
        /// </summary>
        /// <param name="totalNum"></param>
        /// <param name="insertNum"></param>
        /// <param name="modifyNum"></param>
        public override void SynchroProduct(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            // Full product sync from SQLC1_1 with the same truncation, flag and field rules as
            // SynchroProductWithBill, except that the full name is read from FullName rather than
            // pfullname.
            GlobalParameter globalParameter = new PageGlobal().GetGlobalParameter();
            string maxTypeId = string.Empty;
            string strSql = Portal.gc.AccounBook.SQLC1_1;
            DataSet ds = ExecQuery(strSql);
            totalNum = ds.Tables[0].Rows.Count;
            double pers = 1;
            // Progress step per row, computed as in SynchroCustomer.
            if (totalNum > 0) pers = 100 * (1.0 / totalNum);
            DataTableReader reader = ds.CreateDataReader();
            GarvoDex_ProductInfo item = null;
            int ins = 0; int mod = 0; int num = 1;
            while (reader.Read())
            {
                // Products are matched by pusercode; a match is updated and counted in modifyNum,
                // while a miss is inserted and counted in insertNum.
                item = BLLFactory<GarvoDex_Product>.Instance.FindByCode(reader["pusercode"].ToString());
                string pfullname = reader["FullName"].ToString().Replace(",", "");//过滤原始数据中的逗号
                string stand = reader["Standard"].ToString().Replace(",", "");//过滤原始数据中的逗号
                string type = reader["Type"].ToString().Replace(",", "");//过滤原始数据中的逗号

                if (item == null)
                {
                    item = new GarvoDex_ProductInfo();
                    item.ID = GenerateId();
                    item.TypeId = reader["ptypeid"].ToString();
                    item.Code = reader["pusercode"].ToString();
                    item.Name = globalParameter.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(pfullname) > 86 ? TextUnit.CutByteString(pfullname, 86) : pfullname) : (Encoding.Default.GetByteCount(pfullname) > 100 ? TextUnit.CutByteString(pfullname, 100) : pfullname);
                    item.SimpleN = reader["pnamepy"].ToString();
                    item.Sku = Encoding.Default.GetByteCount(stand) > 40 ? TextUnit.CutByteString(stand, 40) : stand;
                    item.ExtendField4 = Encoding.Default.GetByteCount(type) > 40 ? TextUnit.CutByteString(type, 40) : type;
                    item.Unit = reader["Unit1"].ToString();
                    item.CreateTime = DateTime.Now;
                    item.ExtendField1 = pfullname;    //全名
                    BLLFactory<GarvoDex_Product>.Instance.Insert(item);
                    ins++;
                }
                else
                {
                    item.TypeId = reader["ptypeid"].ToString();
                    item.Code = reader["pusercode"].ToString();
                    item.ExtendField1 = pfullname;    //全名
                    //是否同步名称
                    if (globalParameter.FlagEnableSyncProductName.Equals("1"))
                    {
                        item.Name = globalParameter.SystemType.Contains("百旺") ? (Encoding.Default.GetByteCount(pfullname) > 86 ? TextUnit.CutByteString(pfullname, 86) : pfullname) : (Encoding.Default.GetByteCount(pfullname) > 100 ? TextUnit.CutByteString(pfullname, 100) : pfullname);
                    }
                    item.SimpleN = reader["pnamepy"].ToString();

                    //是否同步规格
                    if (globalParameter.FlagEnableSyncSku.Equals("1"))
                    {
                        item.Sku = Encoding.Default.GetByteCount(stand) > 40 ? TextUnit.CutByteString(stand, 40) : stand;
                    }

                    //是否同步型号
                    if (globalParameter.FlagEnableSyncType.Equals("1"))
                    {
                        item.ExtendField4 = Encoding.Default.GetByteCount(type) > 40 ? TextUnit.CutByteString(type, 40) : type;
                    }

                    item.Unit = reader["Unit1"].ToString();
                    item.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Update(item, item.ID);
                    mod++;
                }

                int percent = Convert.ToInt32(pers * num);
                worker.ReportProgress(percent);
                num++;
            }
            insertNum = ins;
            modifyNum = mod;
        }

        /// <summary>
        /// 获取商品的分类列表
        /// </summary>
        /// <returns></returns>
        public override DataTable GetProductCategory()
        {
            // Returns the first table of SQLD1_1 exactly as the source returns it, with no column
            // mapping.
            string strSql = Portal.gc.AccounBook.SQLD1_1;
            DataSet ds = ExecQuery(strSql);
            return ds.Tables[0];
        }

        /// <summary>
        /// 回写管家婆数据单据类型 [开票状态标志 单据类型 110录入 111录入打印 115开票中 120录入并审核 130录入并审核完成 140超过税控库存/额度]
        /// </summary>
        /// <param name="saleNo"></param>
        /// <param name="InvoiceNo"></param>
        /// <param name="InvoiceCode"></param>
        /// <param name="InvoiceDate"></param>
        public override void ReWriteGjp(string SaleNo, string InvoiceNo, string InvoiceCode, string InvoiceDate, string billType)
        {
            // Fills SQLF1_1 with the sale number, invoice number, invoice code, invoice date and
            // bill type in that order and passes the statement to ExecOperation.
            string sql = string.Format(Portal.gc.AccounBook.SQLF1_1, SaleNo, InvoiceNo, InvoiceCode, InvoiceDate, billType);
            ExecOperation(sql);
        }
    }
}

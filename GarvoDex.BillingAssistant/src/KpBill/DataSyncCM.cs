/*
 * Reads bill headers, detail lines, customers and products from an accounting database through
 * formatted SQL and copies them into the local invoice tables, and it can also import the same
 * kind of data from a DataTable whose rows are bill lines. BuilderSql turns a BillImportPara into
 * the header query. GetBillData uses that query to build a preview that hides numbers already
 * stored as bills, and SynchroBill uses it to create or refresh the selected headers through
 * SynchroCustomerWithBill and SynchroBillRelation, which calls SynchroProductWithBill for each
 * detail row. SynExcelBill groups imported rows by 单据编号 and writes headers and lines through
 * SynExcelCustomerWithBill and SynExcelProductWithBill. The billtype field is set by BuilderSql
 * and read later in the same call, so BuilderSql has to run first, and the long loops report
 * progress through the BackgroundWorker they are given.
 */
namespace GarvoDex.BillingAssistant.UI.KpBill
{
    using GarvoDex.BillingAssistant;
    using GarvoDex.BillingAssistant.BLL;
    using GarvoDex.BillingAssistant.Entity;
    using GarvoDex.BillingAssistant.UI.Other;
    using GarvoDex.BillingAssistant.UI.Settings;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using WHC.Framework.ControlUtil;
    using WHC.Framework.Commons;

    /// <summary>
    /// 自动开票通接口业务逻辑类
    /// </summary>
    public class DataSyncCM : BaseDataSync
    {
        public DataSyncCM() { }

        /// <summary>
        /// Holds the text before the first comma of BillImportPara.BillType, as stored by the most
        /// recent BuilderSql call on this instance. GetBillData and SynchroBill read it after
        /// calling BuilderSql to choose the name column, the amount column and whether amounts are
        /// negated, so any reading of it must come after that call.
        /// </summary>
        private string billtype = String.Empty;

        #region 自动对接账套功能

        /// <summary>
        /// Chooses the header query for the requested bill type. It maps billtype to a ptype/ctype
        /// pair and formats SQLA1_1 with them; for BillType[7] that result is replaced by SQLA8_1.
        /// Example: a BillType of "T,U" where T equals BillType[1] gives ptype 11 and ctype 1, and
        /// those two values go into placeholders {1} and {5}.
        /// </summary>
        private String BuilderSql(BillImportPara billImportPara)
        {
            // Reset on each call so that a type from an earlier call cannot carry over when
            // BillType is empty this time.
            billtype = "";
            string ptype;
            string ctype;
            if (!String.IsNullOrEmpty(billImportPara.BillType))
            {
                // Only the first element is kept, so "A,B,C" yields "A". A value with no comma is
                // used as it stands.
                String[] listss = billImportPara.BillType.Split(',');
                billtype = listss[0];
            }

            // These defaults (ptype -1, ctype 3) stay when billtype matches none of indices 0, 1,
            // 3 and 4. This covers BillType[2], [5], [6] and any unknown value; BillType[7] also
            // gets these defaults, but its query is replaced further down.
            ptype = "-1";
            ctype = "3";

            // Only indices 0, 1, 3 and 4 change the pair. The ptype values 11, 45 and 260000 are
            // the same codes that SynchroBillRelation switches on when it loads detail lines.
            if (billtype.Equals(BillType[0]))
            {
                ptype = "11";
                ctype = "3";
            }
            else if (billtype.Equals(BillType[1]))
            {
                ptype = "11";
                ctype = "1";
            }
            else if (billtype.Equals(BillType[3]))
            {
                ptype = "45";
                ctype = "3";
            }
            else if (billtype.Equals(BillType[4]))
            {
                ptype = "260000";
                ctype = "3";
            }

            // Placeholder order for SQLA1_1 is {0} customer, {1} ptype, {2} BillFrom, {3}
            // DateFrom, {4} DateTo, {5} ctype. The values go in as plain text, so the format
            // string alone decides any quoting around them.
            string sql = string.Format(Portal.gc.AccounBook.SQLA1_1,
               billImportPara.Customer,
               ptype, billImportPara.BillFrom,
               billImportPara.DateFrom,
               billImportPara.DateTo,
               ctype);

            // For BillType[7] the query above is discarded and SQLA8_1 is used instead. Its
            // argument order differs: {0} customer, {1} DateFrom, {2} DateTo, {3} BillFrom, and it
            // takes neither ptype nor ctype.
            if (billtype.Equals(BillType[7]))
                sql = string.Format(Portal.gc.AccounBook.SQLA8_1,
                billImportPara.Customer,
                billImportPara.DateFrom,
                billImportPara.DateTo,
                billImportPara.BillFrom);

            // Callers run the returned text through ExecQuery and read only the first table of the
            // result.
            return sql;
        }

        /// <summary>
        /// 获取单据数据
        /// </summary>
        /// <returns></returns>
        public override DataTable GetBillData(BillImportPara billImportPara)
        {
            // BuilderSql must run before billtype is read in the loop below; it sets the field for
            // the rest of this call.
            string sql = BuilderSql(billImportPara);
            DataSet dataSet = ExecQuery(sql);
            // Only the first table is read; any further result sets returned by the query are
            // ignored.
            DataTable dtBill = dataSet.Tables[0];
            // Preview table returned to the caller, with seven columns: document number, invoice
            // name, unit full name, amount (decimal), time, summary and remark. Both 摘要 and 备注
            // receive the Summary value.
            DataTable dataBill = new DataTable("Datas");
            DataColumn dataColumn = null;
            dataColumn = dataBill.Columns.Add("单据编号", Type.GetType("System.String"));
            dataColumn = dataBill.Columns.Add("开票名称", Type.GetType("System.String"));//具体显示的备选开票名称
            dataColumn = dataBill.Columns.Add("单位全名", Type.GetType("System.String"));//账套中提取的备选开票名称
            dataColumn = dataBill.Columns.Add("金额", Type.GetType("System.Decimal"));
            dataColumn = dataBill.Columns.Add("时间", Type.GetType("System.String"));
            dataColumn = dataBill.Columns.Add("摘要", Type.GetType("System.String"));//编号,产地,说明
            dataColumn = dataBill.Columns.Add("备注", Type.GetType("System.String"));

            //过滤已开票单据
            List<GarvoDex_BillInfo> billList = BLLFactory<GarvoDex_Bill>.Instance.GetAll(null);
            // Filter string for DataTable.Select. Summary must contain Comment and also contain
            // Explain as substrings; both values are pasted in between % wildcards.
            String currFilter = "Summary like '%" + billImportPara.Comment + "%' AND Summary like '%" + billImportPara.Explain + "%'";
            // The NOT IN clause is appended only when at least one local bill exists.
            if (billList.Count > 0)
            {
                // Every stored bill contributes its SaleNo in quotes. For example, stored numbers
                // A1 and B2 add "Number NOT IN ('A1','B2')", so any document that already has a
                // local header drops out of the preview.
                string saleNoStr = string.Join(",", billList.Select(o => "'" + o.SaleNo + "'"));
                currFilter += " AND Number NOT IN (" + saleNoStr + ")";
            }
            // Applies the combined filter to the raw result; the rows are copied in the order
            // Select returns them.
            DataRow[] foundRows = dtBill.Select(currFilter);
            foreach (DataRow dr in foundRows)
            {
                // One preview row is built for each row that passed the filter.
                DataRow dr2 = dataBill.NewRow();
                dr2["单据编号"] = Convert.ToString(dr["Number"]);
                // This is a fallback name until a local customer is found: BillType[7] shows the
                // raw BTypeID, and other types show bFullName from the query.
                dr2["单位全名"] = billtype.Equals(BillType[7]) ? Convert.ToString(dr["BTypeID"]) : Convert.ToString(dr["bFullName"]);
                // Looks for a local customer by type id first. Only on a miss is
                // SynchroCustomerWithBill called, which queries the accounting data and inserts or
                // updates a local customer, so building a preview can write customer rows.
                GarvoDex_CustomerInfo customerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByTypeId(Convert.ToString(dr["BTypeID"]));
                if (customerInfo == null)
                {
                    customerInfo = SynchroCustomerWithBill(Convert.ToString(dr["BTypeID"]));
                }

                // When no customer is found, 开票名称 stays empty and 单位全名 keeps the fallback set
                // above.
                if (customerInfo != null)
                {
                    dr2["开票名称"] = customerInfo.Name;
                    dr2["单位全名"] = customerInfo.ExtendField1;
                }
                // The amount source depends on which columns the query returned: total for types
                // other than [7], InvoiceTotal for BillType[7], and dtotal otherwise. A
                // BillType[7] result that lacks InvoiceTotal also falls through to dtotal.
                if (dtBill.Columns.Contains("total") && !billtype.Equals(BillType[7]))
                {
                    if (billtype.Equals(BillType[3]))
                    {
                        // For BillType[3] the amount is negated in the source row before it is
                        // copied, so total 250 appears as -250. This writes into dtBill itself,
                        // not only into the preview row.
                        dr["total"] = -1 * Convert.ToDecimal(dr["total"]);
                    }
                    dr2["金额"] = Convert.ToString(dr["total"]);
                }
                else if (dtBill.Columns.Contains("InvoiceTotal") && billtype.Equals(BillType[7]))
                {
                    dr2["金额"] = Convert.ToString(dr["InvoiceTotal"]);
                }
                else
                {
                    // The same negation for BillType[3] applies on the dtotal path, e.g. dtotal 80
                    // becomes -80.
                    if (billtype.Equals(BillType[3]))
                    {
                        dr["dtotal"] = -1 * Convert.ToDecimal(dr["dtotal"]);
                    }
                    dr2["金额"] = Convert.ToString(dr["dtotal"]);
                }
                // Date is copied as text, in whatever form Convert.ToString produces for the
                // column's type.
                dr2["时间"] = Convert.ToString(dr["Date"]);
                dr2["摘要"] = Convert.ToString(dr["Summary"]);
                dr2["备注"] = Convert.ToString(dr["Summary"]);
                // Rows are added in filter order; an empty filter result returns a table that has
                // the columns but no rows.
                dataBill.Rows.Add(dr2);
            }
            return dataBill;

        }

        /// <summary>
        /// 执行自动对接
        /// </summary>
        public override void SynchroBill(BillImportPara billImportPara, BackgroundWorker worker,
            out int totalbillNum, out int insertbillNum, out int modifybillNum, out int totalSumNum, out int insertSumNum)
        {
            // Re-runs the same header query as the preview, so the BillImportPara has to select
            // the same documents. Only documents that appear in this result and in BillSaleNoList
            // are synced.
            string sql = BuilderSql(billImportPara);
            // Only the first table of this DataSet is read, through the reader created below.
            DataSet dataSet = ExecQuery(sql);

            //给表添加摘要
            if (!dataSet.Tables[0].Columns.Contains("Summary"))
            {
                // Adds an empty Summary column when the query has none, so reader["Summary"] below
                // resolves for every row. Its default value "" fills the rows that already exist.
                DataColumn dc = new DataColumn("Summary", typeof(string));
                dc.DefaultValue = "";
                dataSet.Tables[0].Columns.Add(dc);
            }

            //计算进度条
            double cent = 1;

            // A DataTableReader from a DataSet starts on the first table, and NextResult is never
            // called, so only that table is read.
            DataTableReader reader = dataSet.CreateDataReader();
            GarvoDex_BillInfo billInfo = null;
            // BillNum counts newly inserted headers and ModifyNum counts refreshed ones; together
            // they make up totalbillNum.
            int BillNum = 0;
            int ModifyNum = 0;
            // PercentNum counts the selected rows processed so far, starting at 1, and is
            // multiplied by cent for each progress report.
            int PercentNum = 1;
            // totalSumNum adds up the detail rows the accounting data returned for each processed
            // bill, and insertSumNum adds up the lines actually inserted; the two can differ when
            // a row has no resolvable product.
            totalSumNum = 0;
            insertSumNum = 0;
            // These receive SynchroBillRelation's out values for the current bill. They keep their
            // old values when a bill is skipped because its Status is not 0.
            int billSumNum = 0, billInsertNum = 0;
            decimal totalQty = 0;
            decimal totalAmount = 0;
            while (reader.Read())
            {
                // Only document numbers the caller placed in BillSaleNoList are synced. Other rows
                // are skipped and produce no progress report.
                if (billImportPara.BillSaleNoList.Contains(reader["Number"].ToString()))
                {
                    // Customer sync runs for every selected row, whether its header is new or
                    // existing, and may insert or update a local customer. A null result leaves
                    // the customer fields of the header unset.
                    GarvoDex_CustomerInfo customerInfo = SynchroCustomerWithBill(reader["BTypeID"].ToString());
                    // The lookup by SaleNo decides what happens next: null leads to insert, Status
                    // 0 leads to refresh, and any other status leaves the stored header and its
                    // lines untouched.
                    billInfo = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(reader["Number"].ToString());
                    if (billInfo == null)
                    {
                        //开票主单
                        billInfo = new GarvoDex_BillInfo();
                        // A new ID comes from GenerateId. Status 0 keeps the header eligible for
                        // the refresh branch on a later run.
                        billInfo.ID = GenerateId();
                        billInfo.SaleNo = reader["Number"].ToString();
                        billInfo.Status = 0;
                        billInfo.Type = "-";
                        // BtypeId keeps the accounting type id taken from the row, which is the
                        // key GetBillData uses to look up the customer.
                        billInfo.BtypeId = reader["BTypeID"].ToString();
                        if (customerInfo != null)
                        {
                            billInfo.CustomerName = customerInfo.Name;
                            billInfo.CustomerInfo = customerInfo.Address;
                            billInfo.CustomerDutyNo = customerInfo.DutyNo;
                            billInfo.CustomerBank = customerInfo.BankAccount;
                            billInfo.ExtendField1 = customerInfo.ExtendField1;
                        }
                        // Payee, Reviewer and Type are filled with "-" on both the insert and the
                        // refresh path.
                        billInfo.Payee = "-";
                        billInfo.Reviewer = "-";
                        billInfo.CreateTime = DateTime.Now;

                        //插入开票子单
                        if (billtype.Equals(BillType[1]))
                            SynchroBillRelation(null, reader["VchCode"].ToString() + ",12", billInfo.ID,
                           out billSumNum, out billInsertNum, out totalQty, out totalAmount);
                        else
                            SynchroBillRelation(null, reader["VchCode"].ToString() + "," + reader["VchType"].ToString(), billInfo.ID,
                        out billSumNum, out billInsertNum, out totalQty, out totalAmount);

                        // The call above passes "VchCode,type": for BillType[1] the type is forced
                        // to 12, otherwise the row's own VchType is used, e.g. "1050,12".
                        // SynchroBillRelation splits this string to pick its detail query. Its
                        // quantity and amount totals are then stored as text in ExtendField2 and
                        // ExtendField3.
                        billInfo.ExtendField2 = totalQty.ToString();
                        billInfo.ExtendField3 = totalAmount.ToString();
                        // ExtendField5 takes Summary, which is always present because of the
                        // column added above. ExtendField12 needs a column named 时间 in the query
                        // result, and no such fallback column is added for it.
                        billInfo.ExtendField5 = reader["Summary"].ToString();//摘要
                        billInfo.ExtendField12 = reader["时间"].ToString();//时间
                        //保存开票主单
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(billInfo);
                        // Headers are counted only after Insert returns; an exception from Insert
                        // leaves this method before any count or progress report.
                        BillNum++;
                        totalSumNum += billSumNum; insertSumNum += billInsertNum;
                    }
                    else
                    {
                        // Only headers still at Status 0 are rebuilt. Any other status keeps the
                        // stored header and its detail lines exactly as they are.
                        if (billInfo.Status == 0)
                        {
                            //开票主单
                            billInfo.SaleNo = reader["Number"].ToString();
                            // Status stays 0 on refresh, so the same header can be rebuilt again
                            // by a later run.
                            billInfo.Status = 0;
                            billInfo.Type = "-";
                            billInfo.BtypeId = reader["BTypeID"].ToString();
                            if (customerInfo != null)
                            {
                                billInfo.CustomerName = customerInfo.Name;
                                billInfo.CustomerInfo = customerInfo.Address;
                                billInfo.CustomerDutyNo = customerInfo.DutyNo;
                                billInfo.CustomerBank = customerInfo.BankAccount;
                                billInfo.ExtendField1 = customerInfo.ExtendField1;
                            }
                            billInfo.Payee = "-";
                            billInfo.Reviewer = "-";
                            // CreateTime is reset to the refresh time, so it no longer shows when
                            // the header was first created.
                            billInfo.CreateTime = DateTime.Now;

                            //清空所有开票子单
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(
                                    string.Format(" BillID = '{0}' ", billInfo.ID));

                            //插入开票子单
                            if (billtype.Equals(BillType[1]))
                                SynchroBillRelation(null, reader["VchCode"].ToString() + ",12", billInfo.ID,
                               out billSumNum, out billInsertNum, out totalQty, out totalAmount);
                            else
                                SynchroBillRelation(null, reader["VchCode"].ToString() + "," + reader["VchType"].ToString(), billInfo.ID,
                            out billSumNum, out billInsertNum, out totalQty, out totalAmount);

                            // These totals cover only the lines just re-inserted, because all
                            // earlier lines for this BillID were deleted before
                            // SynchroBillRelation ran. Without that delete, the old and new lines
                            // would sit side by side and be counted twice on the next refresh.
                            billInfo.ExtendField2 = totalQty.ToString();
                            billInfo.ExtendField3 = totalAmount.ToString();
                            billInfo.ExtendField5 = reader["Summary"].ToString();//摘要
                            billInfo.ExtendField12 = reader["时间"].ToString();//时间
                            //保存开票主单
                            BLLFactory<GarvoDex_Bill>.Instance.Update(billInfo, billInfo.ID);
                            // Refreshed headers count toward modifybillNum and totalbillNum but
                            // not toward insertbillNum.
                            ModifyNum++;
                            totalSumNum += billSumNum; insertSumNum += billInsertNum;
                        }
                    }

                    // cent is the percentage for each step, recomputed from the current bill's
                    // detail count: 4 lines give 25. A count of 0 keeps the previous cent, whose
                    // starting value is 1.
                    if (billSumNum > 0)
                        cent = (double)100 * ((double)1 / (double)billSumNum);

                    // The reported value is cent times the number of selected rows processed so
                    // far, e.g. cent 25 on the third selected row reports 75. Convert.ToInt32
                    // rounds half to even.
                    int percentNum = Convert.ToInt32((double)cent * PercentNum);
                    worker.ReportProgress(percentNum);
                    PercentNum++;
                }
            }

            // totalbillNum is inserted plus refreshed headers; headers left alone because their
            // Status is not 0 are counted in neither.
            totalbillNum = BillNum + ModifyNum;
            insertbillNum = BillNum;
            modifybillNum = ModifyNum;
        }

        public override void SynExcelBill(DataTable dt, string SynExcelBill, BackgroundWorker worker,
            out int billNum, out int insertbillNum, out int failbillNum, out int totalNum, out int insertNum, out int failNum, out DataTable newdt)
        {
            // Imports bills from a table in which each row is one detail line and rows sharing a
            // 单据编号 form one document. newdt refers to the same DataTable as dt, so the result
            // column is added to the caller's table and every per-row message is written into it.
            newdt = dt;
            // The result column 导入结果信息 is created only once; a table reused from an earlier run
            // keeps the column and its old messages until they are overwritten.
            if (!newdt.Columns.Contains("导入结果信息"))
                newdt.Columns.Add("导入结果信息", Type.GetType("System.String"));
            // ToTable(true, ...) keeps the distinct document numbers. Rows numbered A, A, B, B, B
            // give billNum 2 and totalNum 5, and each distinct number is processed as one header.
            DataView dv = new DataView(dt);
            DataTable dtBill = dv.ToTable(true, new string[] { "单据编号" });
            billNum = dtBill.Rows.Count;
            totalNum = dt.Rows.Count;
            // cent is the percentage for each imported detail line: 5 rows give 20. With no rows
            // it stays 1.
            double cent = 1;
            if (totalNum > 0)
                cent = (double)100 * ((double)1 / (double)totalNum);
            int insertbill = 0;
            int insertbillRel = 0;
            int failbill = 0;
            int PercentNum = 1;

            // First pass: rows with an empty document number are marked as failed and each one
            // adds to failbill.
            for (int a = 0; a < newdt.Rows.Count; a++)
            {
                if (string.IsNullOrEmpty(newdt.Rows[a]["单据编号"].ToString()))
                {
                    newdt.Rows[a]["导入结果信息"] = "导入失败：必填项单据编号为空";
                    failbill++;
                }
            }
            // failNum counts detail rows rejected for an empty required field. Rows that fail
            // inside the try blocks are not added to it.
            failNum = 0;
            GarvoDex_BillInfo billInfo = null;

            string Flag;
            PageGlobal PageProductManager = new PageGlobal();
            GlobalParameter gp = PageProductManager.GetGlobalParameter();
            //检查订货人信息是否有为空
            for (int i = 0; i < dtBill.Rows.Count; i++)
            {
                // Flag collects the failure text for the current document. If it is non-empty when
                // the group ends, the whole document fails.
                Flag = "";
                newdt = dt;
                if (!newdt.Columns.Contains("导入结果信息"))
                    newdt.Columns.Add("导入结果信息", Type.GetType("System.String"));
                // Gets every row of the current document; the number is placed inside single
                // quotes, as in 单据编号 ='A1'.
                DataRow[] foundRows = dt.Select("单据编号 ='" + dtBill.Rows[i]["单据编号"] + "'");
                if (foundRows == null || foundRows.Length == 0)
                    continue;
                //检查订货人信息是否为空
                if (string.IsNullOrEmpty(foundRows[0]["客户编码*"].ToString()))
                {
                    // An empty 客户编码* on the group's first row marks every row of the group as
                    // failed. No header or line is written, and failbill does not change for this
                    // case.
                    for (int n = 0; n < foundRows.Length; n++)
                    {
                        int index = newdt.Rows.IndexOf(foundRows[n]);
                        newdt.Rows[index]["导入结果信息"] = "导入失败：必填项信息为空,";
                    }
                }
                //订货人信息不为空
                else
                {
                    // The customer is found or created from the group's first row only. For an
                    // existing customer, SynExcelCustomerWithBill changes fields in memory and
                    // does not call Update.
                    GarvoDex_CustomerInfo customerInfo = SynExcelCustomerWithBill(foundRows[0]["客户编码*"].ToString(), foundRows);
                    // An existing header with this SaleNo sends the group to the refresh branch
                    // further down; otherwise a new header is built and inserted only if every row
                    // succeeds.
                    billInfo = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(dtBill.Rows[i]["单据编号"].ToString());

                    if (billInfo == null)
                    {
                        //开票主单
                        billInfo = new GarvoDex_BillInfo();
                        billInfo.ID = GenerateId();
                        // SaleNo is trimmed, while the FindBySaleNo lookup above used the
                        // untrimmed number.
                        billInfo.SaleNo = foundRows[0]["单据编号"].ToString().Trim();
                        billInfo.Status = 0;
                        billInfo.Type = "-";
                        // BtypeId comes from the customer record; for customers created by
                        // SynExcelCustomerWithBill, TypeId is set to an empty string.
                        billInfo.BtypeId = customerInfo.TypeId;
                        if (customerInfo != null)
                        {
                            billInfo.CustomerName = customerInfo.Name;
                            billInfo.CustomerInfo = customerInfo.Address;
                            billInfo.CustomerDutyNo = customerInfo.DutyNo;
                            billInfo.CustomerBank = customerInfo.BankAccount;
                            billInfo.ExtendField1 = customerInfo.ExtendField1;
                        }
                        billInfo.Payee = "-";
                        billInfo.Reviewer = "-";
                        billInfo.CreateTime = DateTime.Now;
                        decimal totalQty = 0;
                        decimal totalAmount = 0;

                        //插入开票子单
                        GarvoDex_BillRelationInfo BillRelationInfo = null;

                        totalQty = 0;
                        totalAmount = 0;
                        // indexFlag stays 0 in this branch, so every valid row takes the insert
                        // path below. The FindByID/Update path cannot run here.
                        int indexFlag = 0;

                        // Each row of the group becomes one detail line. A row that fails is
                        // skipped, but it still fails the whole document through Flag.
                        for (int j = 0; j < foundRows.Length; j++)
                        {
                            // index is the row's position in the caller's table and is used to
                            // write that row's result message.
                            int index = newdt.Rows.IndexOf(foundRows[j]);
                            //开票信息中的数量，单位，含税金额，税率是必填项。
                            if (string.IsNullOrEmpty(foundRows[j]["商品编码*"].ToString()) ||
                                string.IsNullOrEmpty(foundRows[j]["商品数量*"].ToString()) ||
                                string.IsNullOrEmpty(foundRows[j]["含税金额*"].ToString()) ||
                                string.IsNullOrEmpty(foundRows[j]["税率*（整数）"].ToString()))
                            {
                                // The required columns are 商品编码*, 商品数量*, 含税金额* and 税率*（整数）; an
                                // empty value in any of them fails the row.
                                failNum++;
                                Flag = "导入失败：必填项信息为空,";
                                newdt.Rows[index]["导入结果信息"] = "导入失败：必填项信息为空,";
                            }
                            else
                            {
                                try
                                {
                                    // The product is looked up by 商品编码*, and a new one is
                                    // inserted. SynExcelProductWithBill returns a product in both
                                    // of its branches, so productInfo is never null here.
                                    GarvoDex_ProductInfo productInfo = SynExcelProductWithBill(foundRows[j]["商品编码*"].ToString(), foundRows[j]);
                                    if (indexFlag == 0 || productInfo == null)
                                    {
                                        // A new line tied to this header. Name, spec and model
                                        // have commas removed; the sheet's full name goes into
                                        // both ProductName and ExtendField1.
                                        BillRelationInfo = new GarvoDex_BillRelationInfo();
                                        BillRelationInfo.ID = GenerateId();
                                        BillRelationInfo.BillID = billInfo.ID;
                                        BillRelationInfo.PtypeId = "";
                                        BillRelationInfo.ProductCode = Convert.ToString(foundRows[j]["商品编码*"]);
                                        BillRelationInfo.ProductName = Convert.ToString(foundRows[j]["商品全名"]).Replace(",", "");
                                        BillRelationInfo.ExtendField1 = Convert.ToString(foundRows[j]["商品全名"]).Replace(",", "");
                                        BillRelationInfo.ProductSku = Convert.ToString(foundRows[j]["规格"]).Replace(",", "");
                                        BillRelationInfo.ExtendField4 = Convert.ToString(foundRows[j]["型号"]).Replace(",", "");
                                        BillRelationInfo.ProductUnit = Convert.ToString(foundRows[j]["基本单位"]);
                                        BillRelationInfo.ProductUnit = Convert.ToString(foundRows[j]["基本单位"]);
                                        BillRelationInfo.ProductNum = Convert.ToDecimal(foundRows[j]["商品数量*"]);
                                        // An empty 含税单价 becomes 0, and the price is then derived
                                        // below from amount and quantity.
                                        BillRelationInfo.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(foundRows[j]["含税单价"])) ? 0 : Convert.ToDecimal(foundRows[j]["含税单价"]);
                                        BillRelationInfo.AmountInDuty = Convert.ToDecimal(foundRows[j]["含税金额*"]);
                                        // Convert.ToInt32 on the tax-rate text throws for values
                                        // such as "13.5"; the catch then marks the row, and the
                                        // whole document fails.
                                        BillRelationInfo.DutyPercent = Convert.ToInt32(foundRows[j]["税率*（整数）"]);
                                        BillRelationInfo.ExtendField3 = Convert.ToString(foundRows[j]["税收编码名称"]);
                                        BillRelationInfo.ProductDutyCode = Convert.ToString(foundRows[j]["税收编码"]);

                                        // The sheet's tax code and tax-code name are kept only
                                        // when both are present. If either one is empty, both are
                                        // taken from the product record.
                                        if (string.IsNullOrEmpty(BillRelationInfo.ProductDutyCode) ||
                                            string.IsNullOrEmpty(BillRelationInfo.ExtendField3))
                                        {
                                            BillRelationInfo.ProductDutyCode = productInfo.DutyCode;
                                            BillRelationInfo.ExtendField3 = productInfo.ExtendField3;
                                        }

                                        // Price fallback: amount 113 with quantity 2 and no price
                                        // gives 56.5. If the quantity or the amount is 0, the
                                        // price stays 0.
                                        if (BillRelationInfo.AmountInDuty != 0 && BillRelationInfo.ProductNum != 0 && BillRelationInfo.PriceInDuty == 0)
                                            BillRelationInfo.PriceInDuty = BillRelationInfo.AmountInDuty / BillRelationInfo.ProductNum;

                                        BillRelationInfo.CreateTime = DateTime.Now;
                                        BillRelationInfo.ExtendField7 = productInfo.ExtendField7;
                                        BillRelationInfo.ExtendField8 = productInfo.ExtendField9;
                                        // SortV is the running count of lines written so far
                                        // across the whole import, not the line's position within
                                        // this document. A zero price then sets ExtendField5 to
                                        // "1" on the header in this path.
                                        BillRelationInfo.SortV = insertbillRel;
                                        //税价为零，则弹出消息提示框
                                        if (BillRelationInfo.PriceInDuty == 0)
                                            billInfo.ExtendField5 = "1";

                                        //计算数量和金额
                                        totalQty = totalQty + BillRelationInfo.ProductNum;
                                        // Quantity and tax-inclusive amount add up for the header,
                                        // which stores them as text only if the document succeeds.
                                        totalAmount = totalAmount + BillRelationInfo.AmountInDuty;
                                        //计算其他列
                                        if (BillRelationInfo.DutyPercent > 0)
                                        {
                                            // Splits tax out of the gross amount. A rate of 13
                                            // gives _duty 0.13 and _num 1.13, so amount 113 gives
                                            // DutyNum 13 and AmountNoDuty 100, and price 56.5
                                            // gives PriceNoDuty 50, each rounded to 15 decimals.
                                            decimal _duty = Convert.ToDecimal(((Decimal)BillRelationInfo.DutyPercent) / 100);
                                            decimal _num = 1 + _duty;
                                            BillRelationInfo.DutyNum = Math.Round(BillRelationInfo.AmountInDuty / _num * _duty, 15);
                                            BillRelationInfo.PriceNoDuty = Math.Round(BillRelationInfo.PriceInDuty / _num, 15);
                                            BillRelationInfo.AmountNoDuty = Math.Round(BillRelationInfo.AmountInDuty / _num, 15);
                                        }
                                        else
                                        {
                                            // A rate of 0 or below gives _num 1, so DutyNum is 0
                                            // and the net values equal the gross ones: amount 100
                                            // gives AmountNoDuty 100.
                                            decimal _duty = 0;
                                            decimal _num = 1 + _duty;
                                            BillRelationInfo.DutyNum = Math.Round(BillRelationInfo.AmountInDuty / _num * _duty, 15);
                                            BillRelationInfo.PriceNoDuty = Math.Round(BillRelationInfo.PriceInDuty / _num, 15);
                                            BillRelationInfo.AmountNoDuty = Math.Round(BillRelationInfo.AmountInDuty / _num, 15);
                                        }
                                        // Lines are inserted immediately. If a later row of the
                                        // same document fails, the Delete with the header id after
                                        // the loop removes them.
                                        BLLFactory<GarvoDex_BillRelation>.Instance.Insert(BillRelationInfo);
                                    }
                                    else
                                    {
                                        // Update path: fetches the stored line by header id and
                                        // product code, then overwrites its product fields from
                                        // the product record instead of from the sheet.
                                        BillRelationInfo = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(billInfo.ID, Convert.ToString(foundRows[j]["商品编码*"]));
                                        BillRelationInfo.PtypeId = "";
                                        BillRelationInfo.ProductCode = productInfo.Code;
                                        BillRelationInfo.ProductName = productInfo.Name.Replace(",", "");
                                        BillRelationInfo.ProductSku = productInfo.Sku.Replace(",", "");
                                        BillRelationInfo.ExtendField4 = productInfo.ExtendField4;
                                        BillRelationInfo.ProductUnit = productInfo.Unit;
                                        BillRelationInfo.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                                        BillRelationInfo.ProductDutyCode = productInfo.DutyCode;
                                        BillRelationInfo.ExtendField3 = productInfo.ExtendField3;
                                        // Quantity, price, amount and rate still come from the
                                        // sheet row, with the same price fallback as in the insert
                                        // path.
                                        BillRelationInfo.ProductNum = Convert.ToDecimal(foundRows[j]["商品数量*"]);
                                        BillRelationInfo.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(foundRows[j]["含税单价"])) ? 0 : Convert.ToDecimal(foundRows[j]["含税单价"]);
                                        BillRelationInfo.AmountInDuty = Convert.ToDecimal(foundRows[j]["含税金额*"]);
                                        BillRelationInfo.DutyPercent = Convert.ToInt32(foundRows[j]["税率*（整数）"]);
                                        if (BillRelationInfo.AmountInDuty != 0 && BillRelationInfo.ProductNum != 0 && BillRelationInfo.PriceInDuty == 0)
                                            BillRelationInfo.PriceInDuty = BillRelationInfo.AmountInDuty / BillRelationInfo.ProductNum;

                                        // In this path, CreateTime and ExtendField7/8 are written
                                        // to the header rather than to the line, and a zero price
                                        // marks the line's ExtendField5.
                                        billInfo.CreateTime = DateTime.Now;
                                        billInfo.ExtendField7 = productInfo.ExtendField7;
                                        billInfo.ExtendField8 = productInfo.ExtendField9;
                                        BillRelationInfo.SortV = insertbillRel;
                                        //税价为零，则弹出消息提示框
                                        if (BillRelationInfo.PriceInDuty == 0)
                                            BillRelationInfo.ExtendField5 = "1";
                                        //计算数量和金额
                                        totalQty = totalQty + BillRelationInfo.ProductNum;
                                        totalAmount = totalAmount + BillRelationInfo.AmountInDuty;
                                        //计算其他列
                                        if (BillRelationInfo.DutyPercent > 0)
                                        {
                                            decimal _duty = Convert.ToDecimal(((Decimal)BillRelationInfo.DutyPercent) / 100);
                                            decimal _num = 1 + _duty;
                                            BillRelationInfo.DutyNum = Math.Round(BillRelationInfo.AmountInDuty / _num * _duty, 15);
                                            BillRelationInfo.PriceNoDuty = Math.Round(BillRelationInfo.PriceInDuty / _num, 15);
                                            BillRelationInfo.AmountNoDuty = Math.Round(BillRelationInfo.AmountInDuty / _num, 15);
                                        }
                                        else
                                        {
                                            decimal _duty = 0;
                                            decimal _num = 1 + _duty;
                                            BillRelationInfo.DutyNum = Math.Round(BillRelationInfo.AmountInDuty / _num * _duty, 15);
                                            BillRelationInfo.PriceNoDuty = Math.Round(BillRelationInfo.PriceInDuty / _num, 15);
                                            BillRelationInfo.AmountNoDuty = Math.Round(BillRelationInfo.AmountInDuty / _num, 15);
                                        }
                                        BLLFactory<GarvoDex_BillRelation>.Instance.Update(BillRelationInfo, billInfo.ID);
                                    }

                                    // insertbillRel counts every successful line across all
                                    // documents and drives progress: cent 20 on the third line
                                    // reports 60.
                                    insertbillRel++;
                                    int percentNum = Convert.ToInt32((double)cent * insertbillRel);
                                    worker.ReportProgress(percentNum);
                                    // A success message written here can later be replaced by Flag
                                    // if another row of the same document fails.
                                    newdt.Rows[index]["导入结果信息"] = "导入成功";
                                }
                                catch (Exception ex)
                                {
                                    // Any exception, including conversion errors, fails the row
                                    // and the document. The message uses the product name of
                                    // whatever line the variable last held, or none if no line has
                                    // been built yet in this group.
                                    Flag = "导入失败：" + "商品" + (BillRelationInfo == null ? "" : BillRelationInfo.ProductName) + "信息有误";
                                    newdt.Rows[index]["导入结果信息"] = "导入失败：商品信息有误";
                                }
                            }
                        }

                        // A non-empty Flag rejects the whole document. Every row gets the message,
                        // the lines written above are removed through Delete with the header id,
                        // and the header is never inserted.
                        if (!string.IsNullOrEmpty(Flag))
                        {
                            failbill++;
                            for (int n = 0; n < foundRows.Length; n++)
                            {
                                int index = newdt.Rows.IndexOf(foundRows[n]);
                                newdt.Rows[index]["导入结果信息"] = Flag;
                            }
                            // The continue skips the header insert, so a failed document leaves no
                            // header behind.
                            BLLFactory<GarvoDex_BillRelation>.Instance.Delete(billInfo.ID);
                            continue;
                        }
                        else
                        {
                            //保存开票主单
                            billInfo.ExtendField2 = totalQty.ToString();
                            // Header totals are stored as text, quantity in ExtendField2 and
                            // amount in ExtendField3, and the header is inserted only after all of
                            // its rows have passed.
                            billInfo.ExtendField3 = totalAmount.ToString();
                            BLLFactory<GarvoDex_Bill>.Instance.Insert(billInfo);
                            // insertbill counts inserted headers only; refreshed headers are not
                            // added to insertbillNum.
                            insertbill++;
                        }
                    }
                    else
                    {
                        // Refresh of a header already stored under this number. It keeps its ID,
                        // is rewritten from the first row and the customer, and its Status goes
                        // back to 0 no matter what it was.
                        billInfo.Type = billInfo.Type + i.ToString();
                        billInfo.ID = billInfo.ID;
                        billInfo.SaleNo = foundRows[0]["单据编号"].ToString().Trim();
                        billInfo.Status = 0;
                        billInfo.Type = "-";
                        // As in the insert branch, BtypeId takes the customer's TypeId.
                        billInfo.BtypeId = customerInfo.TypeId;
                        if (customerInfo != null)
                        {
                            billInfo.CustomerName = customerInfo.Name;
                            billInfo.CustomerInfo = customerInfo.Address;
                            billInfo.CustomerDutyNo = customerInfo.DutyNo;
                            billInfo.CustomerBank = customerInfo.BankAccount;
                            billInfo.ExtendField1 = customerInfo.ExtendField1;
                        }
                        billInfo.Payee = "-";
                        billInfo.Reviewer = "-";
                        billInfo.CreateTime = DateTime.Now;
                        decimal totalQty = 0;
                        decimal totalAmount = 0;

                        //插入开票子单
                        GarvoDex_BillRelationInfo BillRelationInfo = null;


                        // indexFlag is 1 here, and SynExcelProductWithBill always returns a
                        // product, so every valid row takes the FindByID/Update path rather than
                        // inserting a new line.
                        int indexFlag = 1;
                        for (int j = 0; j < foundRows.Length; j++)
                        {
                            int index = newdt.Rows.IndexOf(foundRows[j]);
                            //开票信息中的数量，单位，含税金额，税率是必填项。
                            if (string.IsNullOrEmpty(foundRows[j]["商品编码*"].ToString()) ||
                                string.IsNullOrEmpty(foundRows[j]["商品数量*"].ToString()) ||
                                string.IsNullOrEmpty(foundRows[j]["含税金额*"].ToString()) ||
                                string.IsNullOrEmpty(foundRows[j]["税率*（整数）"].ToString()))
                            {
                                failNum++;
                                Flag = "导入失败：必填项信息为空,";
                                newdt.Rows[index]["导入结果信息"] = "导入失败：必填项信息为空,";
                            }
                            else
                            {
                                try
                                {
                                    string maxcode = BLLFactory<GarvoDex_Product>.Instance.FindMaxByTypeId();
                                    GarvoDex_ProductInfo productInfo = SynExcelProductWithBill(foundRows[j]["商品编码*"].ToString(), foundRows[j]);
                                    // With indexFlag fixed at 1, this insert branch would run only
                                    // for a null product, which SynExcelProductWithBill does not
                                    // return.
                                    if (indexFlag == 0 || productInfo == null)
                                    {
                                        BillRelationInfo = new GarvoDex_BillRelationInfo();
                                        BillRelationInfo.ID = GenerateId();
                                        BillRelationInfo.BillID = billInfo.ID;
                                        BillRelationInfo.PtypeId = "";
                                        BillRelationInfo.ProductCode = Convert.ToString(foundRows[j]["商品编码*"]);
                                        BillRelationInfo.ProductName = Convert.ToString(foundRows[j]["商品全名"]).Replace(",", "");
                                        BillRelationInfo.ExtendField1 = Convert.ToString(foundRows[j]["商品全名"]).Replace(",", "");
                                        BillRelationInfo.ProductSku = Convert.ToString(foundRows[j]["规格"]).Replace(",", "");
                                        BillRelationInfo.ExtendField4 = Convert.ToString(foundRows[j]["型号"]).Replace(",", "");
                                        BillRelationInfo.ProductUnit = Convert.ToString(foundRows[j]["基本单位"]);
                                        BillRelationInfo.ProductUnit = Convert.ToString(foundRows[j]["基本单位"]);
                                        BillRelationInfo.ProductNum = Convert.ToDecimal(foundRows[j]["商品数量*"]);
                                        BillRelationInfo.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(foundRows[j]["含税单价"])) ? 0 : Convert.ToDecimal(foundRows[j]["含税单价"]);
                                        BillRelationInfo.AmountInDuty = Convert.ToDecimal(foundRows[j]["含税金额*"]);
                                        BillRelationInfo.DutyPercent = Convert.ToInt32(foundRows[j]["税率*（整数）"]);
                                        BillRelationInfo.ExtendField3 = Convert.ToString(foundRows[j]["税收编码名称"]);
                                        BillRelationInfo.ProductDutyCode = Convert.ToString(foundRows[j]["税收编码"]);

                                        if (string.IsNullOrEmpty(BillRelationInfo.ProductDutyCode) ||
                                            string.IsNullOrEmpty(BillRelationInfo.ExtendField3))
                                        {
                                            BillRelationInfo.ProductDutyCode = productInfo.DutyCode;
                                            BillRelationInfo.ExtendField3 = productInfo.ExtendField3;
                                        }

                                        if (BillRelationInfo.AmountInDuty != 0 && BillRelationInfo.ProductNum != 0 && BillRelationInfo.PriceInDuty == 0)
                                            BillRelationInfo.PriceInDuty = BillRelationInfo.AmountInDuty / BillRelationInfo.ProductNum;

                                        BillRelationInfo.CreateTime = DateTime.Now;
                                        BillRelationInfo.ExtendField7 = productInfo.ExtendField7;
                                        BillRelationInfo.ExtendField8 = productInfo.ExtendField9;
                                        BillRelationInfo.SortV = insertbillRel;
                                        //税价为零，则弹出消息提示框
                                        if (BillRelationInfo.PriceInDuty == 0)
                                            billInfo.ExtendField5 = "1";
                                        //计算数量和金额
                                        totalQty = totalQty + BillRelationInfo.ProductNum;
                                        totalAmount = totalAmount + BillRelationInfo.AmountInDuty;
                                        //计算其他列
                                        if (BillRelationInfo.DutyPercent > 0)
                                        {
                                            decimal _duty = Convert.ToDecimal(((Decimal)BillRelationInfo.DutyPercent) / 100);
                                            decimal _num = 1 + _duty;
                                            BillRelationInfo.DutyNum = Math.Round(BillRelationInfo.AmountInDuty / _num * _duty, 15);
                                            BillRelationInfo.PriceNoDuty = Math.Round(BillRelationInfo.PriceInDuty / _num, 15);
                                            BillRelationInfo.AmountNoDuty = Math.Round(BillRelationInfo.AmountInDuty / _num, 15);
                                        }
                                        else
                                        {
                                            decimal _duty = 0;
                                            decimal _num = 1 + _duty;
                                            BillRelationInfo.DutyNum = Math.Round(BillRelationInfo.AmountInDuty / _num * _duty, 15);
                                            BillRelationInfo.PriceNoDuty = Math.Round(BillRelationInfo.PriceInDuty / _num, 15);
                                            BillRelationInfo.AmountNoDuty = Math.Round(BillRelationInfo.AmountInDuty / _num, 15);
                                        }
                                        BLLFactory<GarvoDex_BillRelation>.Instance.Insert(BillRelationInfo);
                                    }
                                    else
                                    {
                                        // Updates the stored line for this header and product code
                                        // in place. Lines already stored for products that are
                                        // absent from the sheet stay under the header.
                                        BillRelationInfo = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(billInfo.ID, Convert.ToString(foundRows[j]["商品编码*"]));
                                        BillRelationInfo.PtypeId = "";
                                        BillRelationInfo.ProductCode = productInfo.Code;
                                        BillRelationInfo.ProductName = productInfo.Name.Replace(",", "");
                                        BillRelationInfo.ProductSku = productInfo.Sku.Replace(",", "");
                                        BillRelationInfo.ExtendField4 = productInfo.ExtendField4;
                                        BillRelationInfo.ProductUnit = productInfo.Unit;
                                        BillRelationInfo.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                                        BillRelationInfo.ProductDutyCode = productInfo.DutyCode;
                                        BillRelationInfo.ExtendField3 = productInfo.ExtendField3;
                                        BillRelationInfo.ProductNum = Convert.ToDecimal(foundRows[j]["商品数量*"]);
                                        BillRelationInfo.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(foundRows[j]["含税单价"])) ? 0 : Convert.ToDecimal(foundRows[j]["含税单价"]);
                                        BillRelationInfo.AmountInDuty = Convert.ToDecimal(foundRows[j]["含税金额*"]);
                                        BillRelationInfo.DutyPercent = Convert.ToInt32(foundRows[j]["税率*（整数）"]);
                                        if (BillRelationInfo.AmountInDuty != 0 && BillRelationInfo.ProductNum != 0 && BillRelationInfo.PriceInDuty == 0)
                                            BillRelationInfo.PriceInDuty = BillRelationInfo.AmountInDuty / BillRelationInfo.ProductNum;

                                        // As in the first branch, CreateTime and ExtendField7/8 go
                                        // on the header here, and a zero price marks the line.
                                        billInfo.CreateTime = DateTime.Now;
                                        billInfo.ExtendField7 = productInfo.ExtendField7;
                                        billInfo.ExtendField8 = productInfo.ExtendField9;
                                        BillRelationInfo.SortV = insertbillRel;
                                        //税价为零，则弹出消息提示框
                                        if (BillRelationInfo.PriceInDuty == 0)
                                            BillRelationInfo.ExtendField5 = "1";
                                        //计算数量和金额
                                        totalQty = totalQty + BillRelationInfo.ProductNum;
                                        totalAmount = totalAmount + BillRelationInfo.AmountInDuty;
                                        //计算其他列
                                        if (BillRelationInfo.DutyPercent > 0)
                                        {
                                            decimal _duty = Convert.ToDecimal(((Decimal)BillRelationInfo.DutyPercent) / 100);
                                            decimal _num = 1 + _duty;
                                            BillRelationInfo.DutyNum = Math.Round(BillRelationInfo.AmountInDuty / _num * _duty, 15);
                                            BillRelationInfo.PriceNoDuty = Math.Round(BillRelationInfo.PriceInDuty / _num, 15);
                                            BillRelationInfo.AmountNoDuty = Math.Round(BillRelationInfo.AmountInDuty / _num, 15);
                                        }
                                        else
                                        {
                                            decimal _duty = 0;
                                            decimal _num = 1 + _duty;
                                            BillRelationInfo.DutyNum = Math.Round(BillRelationInfo.AmountInDuty / _num * _duty, 15);
                                            BillRelationInfo.PriceNoDuty = Math.Round(BillRelationInfo.PriceInDuty / _num, 15);
                                            BillRelationInfo.AmountNoDuty = Math.Round(BillRelationInfo.AmountInDuty / _num, 15);
                                        }
                                        BLLFactory<GarvoDex_BillRelation>.Instance.Update(BillRelationInfo, billInfo.ID);
                                    }

                                    // The shared counter keeps growing across both branches, so
                                    // progress and SortV carry on from one document to the next.
                                    insertbillRel++;
                                    int percentNum = Convert.ToInt32((double)cent * insertbillRel);
                                    worker.ReportProgress(percentNum);
                                    newdt.Rows[index]["导入结果信息"] = "导入成功";
                                }
                                catch (Exception ex)
                                {
                                    Flag = "导入失败：" + "商品" + (BillRelationInfo == null ? "" : BillRelationInfo.ProductName) + "信息有误";
                                    newdt.Rows[index]["导入结果信息"] = "导入失败：商品信息有误";
                                }
                            }
                        }

                        // On failure, every row of the group gets Flag, the Delete with the header
                        // id is called, and the header update is skipped. The header itself stays
                        // stored.
                        if (!string.IsNullOrEmpty(Flag))
                        {
                            failbill++;
                            for (int n = 0; n < foundRows.Length; n++)
                            {
                                int index = newdt.Rows.IndexOf(foundRows[n]);
                                newdt.Rows[index]["导入结果信息"] = Flag;
                            }
                            //开票信息有误，删除子表数据
                            BLLFactory<GarvoDex_BillRelation>.Instance.Delete(billInfo.ID);
                            continue;
                        }
                        else
                        {
                            //保存开票主单
                            billInfo.ExtendField2 = totalQty.ToString();
                            billInfo.ExtendField3 = totalAmount.ToString();
                            // A refreshed header is saved with Update and is not counted in
                            // insertbill.
                            BLLFactory<GarvoDex_Bill>.Instance.Update(billInfo, billInfo.ID);
                        }

                    }
                }
            }
            // insertNum counts successful lines, insertbillNum counts new headers, and failbillNum
            // counts failed documents plus rows that had an empty number.
            insertNum = insertbillRel;
            insertbillNum = insertbill;
            failbillNum = failbill;

        }

        /// <summary>
        /// Builds an ID from a new Guid. It multiplies (byte + 1) over all 16 Guid bytes in long
        /// arithmetic, which wraps on overflow in the default unchecked context, subtracts the
        /// current tick count and formats the result as lowercase hex. A negative result prints as
        /// the 16-digit two's-complement hex.
        /// </summary>
        private string GenerateId()
        {
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
            {
                i *= ((int)b + 1);
            }
            // The {0:x} format gives lowercase hexadecimal without leading zeros.
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }

        /// <summary>
        /// 插入开票单据
        /// </summary>
        /// <param name="billId"></param>
        /// <param name="totalQty"></param>
        /// <param name="totalAmount"></param>
        private void SynExcelBillRelation(int flag, DataRow[] dr2, string billId, out decimal totalQty, out decimal totalAmount, out DataTable newdt, DataTable dt, out string errmsg)
        {
            // Writes one group of rows as lines under billId, as the inline loops in SynExcelBill
            // do. It sums quantity and amount into its out values and reports the last failure
            // through errmsg rather than through counters.
            PageGlobal PageProductManager = new PageGlobal();
            GlobalParameter gp = PageProductManager.GetGlobalParameter();

            // newdt is the same table as dt, so the result messages land in the caller's rows.
            errmsg = "";
            newdt = dt;
            if (!newdt.Columns.Contains("导入结果信息"))
                newdt.Columns.Add("导入结果信息", Type.GetType("System.String"));
            //插入开票子单
            GarvoDex_BillRelationInfo BillRelationInfo = null;
            totalQty = 0;
            totalAmount = 0;

            // indexFlag starts at 1 and is used as SortV. It only increases after an update, so
            // inserted lines all take its current value.
            int indexFlag = 1; for (int i = 0; i < dr2.Length; i++)
            {
                int index = newdt.Rows.IndexOf(dr2[i]);
                //开票信息中的数量，单位，含税金额，税率是必填项。
                if (string.IsNullOrEmpty(dr2[i]["商品编码*"].ToString()) ||
                    string.IsNullOrEmpty(dr2[i]["商品数量*"].ToString()) ||
                    string.IsNullOrEmpty(dr2[i]["含税金额*"].ToString()) ||
                    string.IsNullOrEmpty(dr2[i]["税率*（整数）"].ToString()))
                {
                    // errmsg keeps only the latest failure text. No lines are deleted in this
                    // helper.
                    errmsg = "导入失败：必填项信息为空,";
                    newdt.Rows[index]["导入结果信息"] = "导入失败：必填项信息为空,";
                }
                else
                {
                    try
                    {
                        GarvoDex_ProductInfo productInfo = SynExcelProductWithBill(dr2[i]["商品编码*"].ToString(), dr2[i]);
                        // flag 0 sends every valid row to the insert path. Otherwise the stored
                        // line is fetched by billId and product code and then updated.
                        if (flag == 0 || productInfo == null)
                        {
                            BillRelationInfo = new GarvoDex_BillRelationInfo();
                            BillRelationInfo.ID = GenerateId();
                            BillRelationInfo.BillID = billId;
                            BillRelationInfo.PtypeId = "";
                            BillRelationInfo.ProductCode = Convert.ToString(dr2[i]["商品编码*"]);
                            BillRelationInfo.ProductName = Convert.ToString(dr2[i]["商品全名"]).Replace(",", "");
                            BillRelationInfo.ExtendField1 = Convert.ToString(dr2[i]["商品全名"]).Replace(",", "");
                            BillRelationInfo.ProductSku = Convert.ToString(dr2[i]["规格"]).Replace(",", "");
                            BillRelationInfo.ExtendField4 = Convert.ToString(dr2[i]["型号"]).Replace(",", "");
                            BillRelationInfo.ProductUnit = Convert.ToString(dr2[i]["基本单位"]);
                            BillRelationInfo.ProductUnit = Convert.ToString(dr2[i]["基本单位"]);
                            BillRelationInfo.ProductNum = Convert.ToDecimal(dr2[i]["商品数量*"]);
                            BillRelationInfo.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr2[i]["含税单价"])) ? 0 : Convert.ToDecimal(dr2[i]["含税单价"]);
                            BillRelationInfo.AmountInDuty = Convert.ToDecimal(dr2[i]["含税金额*"]);
                            BillRelationInfo.DutyPercent = Convert.ToInt32(dr2[i]["税率*（整数）"]);
                            BillRelationInfo.ExtendField3 = Convert.ToString(dr2[i]["税收编码名称"]);
                            BillRelationInfo.ProductDutyCode = Convert.ToString(dr2[i]["税收编码"]);

                            // Unlike SynExcelBill, this insert path does not fill an empty tax
                            // code from the product record. The price fallback works the same way:
                            // amount 90 and quantity 3 give 30.
                            if (BillRelationInfo.AmountInDuty != 0 && BillRelationInfo.ProductNum != 0 && BillRelationInfo.PriceInDuty == 0)
                                BillRelationInfo.PriceInDuty = BillRelationInfo.AmountInDuty / BillRelationInfo.ProductNum;

                            BillRelationInfo.CreateTime = DateTime.Now;
                            BillRelationInfo.ExtendField7 = productInfo.ExtendField7;
                            BillRelationInfo.ExtendField8 = productInfo.ExtendField9;
                            // SortV takes indexFlag, not a running count across the import.
                            BillRelationInfo.SortV = indexFlag;
                            //税价为零，则弹出消息提示框
                            if (BillRelationInfo.PriceInDuty == 0)
                                BillRelationInfo.ExtendField5 = "1";

                            //计算数量和金额
                            totalQty = totalQty + BillRelationInfo.ProductNum;
                            totalAmount = totalAmount + BillRelationInfo.AmountInDuty;
                            //计算其他列
                            if (BillRelationInfo.DutyPercent > 0)
                            {
                                decimal _duty = Convert.ToDecimal(((Decimal)BillRelationInfo.DutyPercent) / 100);
                                decimal _num = 1 + _duty;
                                BillRelationInfo.DutyNum = Math.Round(BillRelationInfo.AmountInDuty / _num * _duty, 15);
                                BillRelationInfo.PriceNoDuty = Math.Round(BillRelationInfo.PriceInDuty / _num, 15);
                                BillRelationInfo.AmountNoDuty = Math.Round(BillRelationInfo.AmountInDuty / _num, 15);
                            }
                            else
                            {
                                decimal _duty = 0;
                                decimal _num = 1 + _duty;
                                BillRelationInfo.DutyNum = Math.Round(BillRelationInfo.AmountInDuty / _num * _duty, 15);
                                BillRelationInfo.PriceNoDuty = Math.Round(BillRelationInfo.PriceInDuty / _num, 15);
                                BillRelationInfo.AmountNoDuty = Math.Round(BillRelationInfo.AmountInDuty / _num, 15);
                            }
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(BillRelationInfo);
                        }
                        else
                        {
                            // Here the line is updated through its own ID, which the Update call
                            // below passes.
                            BillRelationInfo = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(billId, Convert.ToString(dr2[i]["商品编码*"]));
                            BillRelationInfo.PtypeId = "";
                            BillRelationInfo.ProductCode = productInfo.Code;
                            BillRelationInfo.ProductName = productInfo.Name.Replace(",", "");
                            BillRelationInfo.ProductSku = productInfo.Sku.Replace(",", "");
                            BillRelationInfo.ExtendField4 = productInfo.ExtendField4;
                            BillRelationInfo.ProductUnit = productInfo.Unit;
                            BillRelationInfo.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                            BillRelationInfo.ProductDutyCode = productInfo.DutyCode;
                            BillRelationInfo.ExtendField3 = productInfo.ExtendField3;
                            BillRelationInfo.ProductNum = Convert.ToDecimal(dr2[i]["商品数量*"]);
                            BillRelationInfo.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr2[i]["含税单价"])) ? 0 : Convert.ToDecimal(dr2[i]["含税单价"]);
                            BillRelationInfo.AmountInDuty = Convert.ToDecimal(dr2[i]["含税金额*"]);
                            BillRelationInfo.DutyPercent = Convert.ToInt32(dr2[i]["税率*（整数）"]);
                            if (BillRelationInfo.AmountInDuty != 0 && BillRelationInfo.ProductNum != 0 && BillRelationInfo.PriceInDuty == 0)
                                BillRelationInfo.PriceInDuty = BillRelationInfo.AmountInDuty / BillRelationInfo.ProductNum;


                            BillRelationInfo.CreateTime = DateTime.Now;
                            BillRelationInfo.ExtendField7 = productInfo.ExtendField7;
                            BillRelationInfo.ExtendField8 = productInfo.ExtendField9;
                            BillRelationInfo.SortV = indexFlag;
                            //税价为零，则弹出消息提示框
                            if (BillRelationInfo.PriceInDuty == 0)
                                BillRelationInfo.ExtendField5 = "1";
                            //计算数量和金额
                            totalQty = totalQty + BillRelationInfo.ProductNum;
                            totalAmount = totalAmount + BillRelationInfo.AmountInDuty;
                            //计算其他列
                            if (BillRelationInfo.DutyPercent > 0)
                            {
                                decimal _duty = Convert.ToDecimal(((Decimal)BillRelationInfo.DutyPercent) / 100);
                                decimal _num = 1 + _duty;
                                BillRelationInfo.DutyNum = Math.Round(BillRelationInfo.AmountInDuty / _num * _duty, 15);
                                BillRelationInfo.PriceNoDuty = Math.Round(BillRelationInfo.PriceInDuty / _num, 15);
                                BillRelationInfo.AmountNoDuty = Math.Round(BillRelationInfo.AmountInDuty / _num, 15);
                            }
                            else
                            {
                                decimal _duty = 0;
                                decimal _num = 1 + _duty;
                                BillRelationInfo.DutyNum = Math.Round(BillRelationInfo.AmountInDuty / _num * _duty, 15);
                                BillRelationInfo.PriceNoDuty = Math.Round(BillRelationInfo.PriceInDuty / _num, 15);
                                BillRelationInfo.AmountNoDuty = Math.Round(BillRelationInfo.AmountInDuty / _num, 15);
                            }
                            BLLFactory<GarvoDex_BillRelation>.Instance.Update(BillRelationInfo, BillRelationInfo.ID);
                            indexFlag++;

                        }
                        // The row is marked successful once its line is saved; a later failure in
                        // the group does not change this message.
                        newdt.Rows[index]["导入结果信息"] = "导入成功";
                    }
                    catch (Exception ex)
                    {
                        // As in SynExcelBill, the message uses the name of the line variable's
                        // most recent value.
                        errmsg = "导入失败：" + "商品" + (BillRelationInfo == null ? "" : BillRelationInfo.ProductName) + "信息有误";
                        newdt.Rows[index]["导入结果信息"] = "导入失败：商品信息有误";
                    }
                }
            }
        }

        /// <summary>
        /// Finds a product by code or creates one from the sheet row. New products are inserted
        /// with the name trimmed by byte count (86 bytes when SystemType contains 百旺, otherwise
        /// 100) and spec and model trimmed to 40 bytes. For an existing product, sheet values
        /// replace name and unit only when non-empty, and spec and model only when their flags are
        /// "1". The object is changed in memory without Update. The method never returns null.
        /// </summary>
        private GarvoDex_ProductInfo SynExcelProductWithBill(String productCode, DataRow dataRow)
        {
            PageGlobal PageGlobal = new PageGlobal();
            GlobalParameter gp = PageGlobal.GetGlobalParameter();
            // The lookup is by code only; the sheet's name does not take part in matching.
            var productInfo = BLLFactory<GarvoDex_Product>.Instance.FindByCode(productCode);
            string Name = dataRow["商品全名"].ToString().Replace(",", "");
            string Sku = dataRow["规格"].ToString().Replace(",", "");
            string Type = dataRow["型号"].ToString().Replace(",", "");
            // Customer settings are read once here. IsCPYEnterprise decides whether tax codes that
            // start with CPYStr are accepted as given.
            DataCustomerInfo customerInfoa = new PageSaleInformation().GetCustomerInfo();

            // A code that has no local product creates and inserts one.
            if (productInfo == null)
            {
                productInfo = new GarvoDex_ProductInfo();
                productInfo.ID = GenerateId();
                productInfo.TypeId = "";
                productInfo.Code = dataRow["商品编码*"].ToString();
                //注这里要区分税务版本号--百旺航天，乐易税友
                productInfo.Name = gp.SystemType.Contains("百旺") ? Encoding.Default.GetByteCount(Name) > 86 ? TextUnit.CutByteString(Name, 86) : Name : Encoding.Default.GetByteCount(Name) > 100 ? TextUnit.CutByteString(Name, 100) : Name;
                productInfo.Sku = Encoding.Default.GetByteCount(Sku) > 40 ? TextUnit.CutByteString(Sku, 40) : Sku;
                productInfo.ExtendField4 = Encoding.Default.GetByteCount(Type) > 40 ? TextUnit.CutByteString(Type, 40) : Type;
                productInfo.Unit = dataRow["基本单位"].ToString();
                // ExtendField1 keeps the full comma-free name, while Name may be shortened.
                productInfo.ExtendField1 = Name;
                productInfo.CreateTime = DateTime.Now;

                // A tax code from the sheet is applied only when getDutyCodeName returns a
                // non-empty name for it. Otherwise DutyCode and ExtendField3 remain unset on a new
                // product.
                string sql_DutyNo = dataRow["税收编码"].ToString();
                if (!string.IsNullOrEmpty(sql_DutyNo))
                {
                    string dutyname = Portal.gc.getDutyCodeName(sql_DutyNo);//税收编码名称
                    if (!string.IsNullOrEmpty(dutyname))
                    {
                        // For a customer whose IsCPYEnterprise is not "1", any code starting with
                        // CPYStr is replaced by the fixed code and name below; otherwise the
                        // sheet's code and its looked-up name are used.
                        if (customerInfoa.IsCPYEnterprise != "1" && sql_DutyNo.StartsWith(Portal.gc.CPYStr))
                        {
                            productInfo.DutyCode = "1070101990000000000";
                            productInfo.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            productInfo.DutyCode = sql_DutyNo;
                            productInfo.ExtendField3 = dutyname;
                        }
                    }
                }
                BLLFactory<GarvoDex_Product>.Instance.Insert(productInfo);
            }
            else
            {
                // Existing product: TypeId and Code are rewritten every time, and the remaining
                // fields change only under the conditions below.
                productInfo.TypeId = "";
                productInfo.Code = dataRow["商品编码*"].ToString();
                // Name and ExtendField1 change only when the sheet gives a non-empty name, using
                // the same byte limits as for new products.
                if (!string.IsNullOrEmpty(dataRow["商品全名"].ToString()))
                {
                    productInfo.ExtendField1 = dataRow["商品全名"].ToString().Replace(",", "");
                    productInfo.Name = gp.SystemType.Contains("百旺") ? Encoding.Default.GetByteCount(Name) > 86 ? TextUnit.CutByteString(Name, 86) : Name : Encoding.Default.GetByteCount(Name) > 100 ? TextUnit.CutByteString(Name, 100) : Name;
                }
                // Spec and model are replaced only when FlagEnableSyncSku and FlagEnableSyncType
                // are "1".
                if (gp.FlagEnableSyncSku.Equals("1"))
                {
                    productInfo.Sku = Encoding.Default.GetByteCount(Sku) > 40 ? TextUnit.CutByteString(Sku, 40) : Sku;
                }
                if (gp.FlagEnableSyncType.Equals("1"))
                {
                    productInfo.ExtendField4 = Encoding.Default.GetByteCount(Type) > 40 ? TextUnit.CutByteString(Type, 40) : Type;
                }
                // Unit is replaced only when the sheet's 基本单位 is non-empty.
                if (!string.IsNullOrEmpty(dataRow["基本单位"].ToString()))
                {
                    productInfo.Unit = dataRow["基本单位"].ToString();
                }
                productInfo.CreateTime = DateTime.Now;

                string sql_DutyNo = dataRow["税收编码"].ToString();
                if (!string.IsNullOrEmpty(sql_DutyNo))
                {
                    string dutyname = Portal.gc.getDutyCodeName(sql_DutyNo);//税收编码名称
                    if (!string.IsNullOrEmpty(dutyname))
                    {
                        if (customerInfoa.IsCPYEnterprise != "1" && sql_DutyNo.StartsWith(Portal.gc.CPYStr))
                        {
                            productInfo.DutyCode = "1070101990000000000";
                            productInfo.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            productInfo.DutyCode = sql_DutyNo;
                            productInfo.ExtendField3 = dutyname;
                        }
                    }
                }
            }
            // The returned product may hold changes that were never written to storage, since the
            // else branch ends without an Update call.
            return productInfo;
        }

        /// <summary>
        /// Finds a customer by 客户编码* or creates one from the group's first row. A new customer is
        /// inserted with name, tax number, address/phone and bank taken from the sheet.
        /// </summary>
        private GarvoDex_CustomerInfo SynExcelCustomerWithBill(String UserCode, DataRow[] dr)
        {
            PageGlobal PageProductManager = new PageGlobal();
            GlobalParameter gp = PageProductManager.GetGlobalParameter();
            // The match is on the code only; the sheet's other customer columns are not used for
            // matching.
            var customerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(UserCode);

            if (customerInfo == null)
            {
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
                // Existing customer: ExtendField1 takes the sheet's full name, while Name is left
                // as stored. Tax number, address and bank change only when the sheet cell is
                // non-empty, and no Update call is made here.
                customerInfo.TypeId = "";
                customerInfo.Code = dr[0]["客户编码*"].ToString();
                customerInfo.ExtendField1 = dr[0]["客户全名"].ToString();
                customerInfo.SimpleN = "";
                if (!string.IsNullOrEmpty(dr[0]["税号"].ToString()))
                    customerInfo.DutyNo = dr[0]["税号"].ToString();
                if (!string.IsNullOrEmpty(dr[0]["地址电话"].ToString()))
                    customerInfo.Address = dr[0]["地址电话"].ToString();
                if (!string.IsNullOrEmpty(dr[0]["银行账号"].ToString()))
                    customerInfo.BankAccount = dr[0]["银行账号"].ToString();
                customerInfo.CreateTime = DateTime.Now;
            }

            // Always returns a customer, either the one found or the one just inserted.
            return customerInfo;
        }
        /// <summary>
        /// 插入开票单据
        /// </summary>
        /// <param name="drs"></param>
        /// <param name="billId"></param>
        /// <param name="totalNum"></param>
        /// <param name="insertNum"></param>
        /// <param name="totalQty"></param>
        /// <param name="totalAmount"></param>
        public override void SynchroBillRelation(DataRow[] drs, string vchCode, string billId,
            out int totalNum, out int insertNum, out decimal totalQty, out decimal totalAmount)
        {
            // Loads the detail rows of one document and inserts one local line per row whose
            // product can be resolved. vchCode is "id,type": "1050,45" gives strid 1050 and
            // strcode 45. Any other shape leaves strid "0" and strcode empty, and the query text
            // then stays empty.
            totalQty = 0;
            totalAmount = 0;
            // A string with no comma or with more than one comma gives a length other than 2, so
            // the defaults are used.
            string[] codes = vchCode.Split(',');
            string strid = "0";
            string strcode = "";
            if (codes.Length == 2)
            {
                strid = codes[0];
                strcode = codes[1];
            }
            string sql = string.Empty;

            // Type codes select the query: 11 uses SQLA1_2, 12 uses SQLA2_2, 45 uses a
            // stored-procedure call with fixed arguments, 81 uses SQLA8_2 and 260000 uses SQLA5_2.
            // Each one takes the id as {0}.
            switch (strcode)
            {
                case "11":
                    sql = string.Format(Portal.gc.AccounBook.SQLA1_2,strid);
                    break;
                case "12":
                    sql = string.Format(Portal.gc.AccounBook.SQLA2_2, strid);
                    break;
                case "45":
                    sql = string.Format("exec P_Bill_LoadBillSaleBackDly 0,{0},N'00001'", strid);
                    break;
                case "81":
                    sql = string.Format(Portal.gc.AccounBook.SQLA8_2, strid);
                    break;
                case "260000":
                    sql = string.Format(Portal.gc.AccounBook.SQLA5_2, strid);
                    break;
            }
            // The query runs even when no case matched and sql is still empty.
            DataSet dataSet = ExecQuery(sql);

            // totalNum counts every row returned, including rows later skipped because they have
            // no product; insertNum counts only the lines inserted.
            totalNum = dataSet.Tables[0].Rows.Count;

            DataTableReader reader = dataSet.CreateDataReader();
            GarvoDex_BillRelationInfo billRelationInfo = null;
            // BillRelationNum starts at 1 so that it can serve as the 1-based SortV of the next
            // inserted line.
            int BillRelationNum = 1;
            while (reader.Read())
            {
                // Each row's ptypeid is synced into the local product table first. A row whose
                // product the accounting data does not return is skipped, and no line is written
                // for it.
                var productInfo = SynchroProductWithBill(reader["ptypeid"].ToString());

                billRelationInfo = new GarvoDex_BillRelationInfo();
                billRelationInfo.ID = GenerateId();
                billRelationInfo.BillID = billId;
                if (productInfo != null)
                {
                    billRelationInfo.ProductCode = productInfo.Code;
                    billRelationInfo.ProductName = productInfo.Name.Replace(",", "");
                    billRelationInfo.ProductSku = productInfo.Sku.Replace(",", "");
                    billRelationInfo.ExtendField4 = productInfo.ExtendField4;
                    billRelationInfo.ProductUnit = productInfo.Unit;
                    billRelationInfo.ProductDutyCode = productInfo.DutyCode;
                    billRelationInfo.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                    billRelationInfo.ExtendField3 = productInfo.ExtendField3;
                    // The tax rate comes from the product's ExtendField5 with any "%" removed:
                    // "13%" gives 13, and an empty value gives 0.
                    billRelationInfo.DutyPercent =
                        string.IsNullOrEmpty(productInfo.ExtendField5) ? 0 :
                        (string.IsNullOrEmpty(productInfo.ExtendField5.Replace("%", "")) ? 0 : Convert.ToInt32(productInfo.ExtendField5.Replace("%", "")));

                    billRelationInfo.ExtendField7 = productInfo.ExtendField7;
                    billRelationInfo.ExtendField8 = productInfo.ExtendField9;
                }
                else
                {
                    // A skipped row does not advance BillRelationNum, so SortV values stay
                    // consecutive.
                    continue;
                }

                billRelationInfo.PtypeId = reader["ptypeid"].ToString();
                // 6 and 45 negate Qty, so 3 becomes -3; 81 reads InvoiceQty; every other type
                // reads Qty unchanged.
                if (strcode.Equals("6") || strcode.Equals("45"))
                    billRelationInfo.ProductNum = -Convert.ToDecimal(reader["Qty"]);
                else if (strcode.Equals("81"))
                    billRelationInfo.ProductNum = Convert.ToDecimal(reader["InvoiceQty"]);
                else
                    billRelationInfo.ProductNum = Convert.ToDecimal(reader["Qty"]);

                // 81 reads InvoicePrice and every other type reads TaxPrice; the price is never
                // negated.
                if (strcode.Equals("81"))
                    billRelationInfo.PriceInDuty = Convert.ToDecimal(reader["InvoicePrice"]);
                else
                    billRelationInfo.PriceInDuty = Convert.ToDecimal(reader["TaxPrice"]);

                // The amount follows the quantity's rule: 6 and 45 negate Tax_Total, and 81 reads
                // Invoicetotal.
                if (strcode.Equals("6") || strcode.Equals("45"))
                    billRelationInfo.AmountInDuty = -Convert.ToDecimal(reader["Tax_Total"]);
                else if (strcode.Equals("81"))
                    billRelationInfo.AmountInDuty = Convert.ToDecimal(reader["Invoicetotal"]);
                else
                    billRelationInfo.AmountInDuty = Convert.ToDecimal(reader["Tax_Total"]);

                billRelationInfo.CreateTime = DateTime.Now;
                // SortV is the line's 1-based position among the lines inserted for this document.
                // A zero price then sets the line's ExtendField5 to "1".
                billRelationInfo.SortV = BillRelationNum;
                //税价为零，则弹出消息提示框
                if (billRelationInfo.PriceInDuty == 0)
                    billRelationInfo.ExtendField5 = "1";

                //计算数量和金额
                totalQty = totalQty + billRelationInfo.ProductNum;
                // These totals include negated values, so a return document adds up to negative
                // quantity and amount.
                totalAmount = totalAmount + billRelationInfo.AmountInDuty;

                //计算其他列
                if (billRelationInfo.DutyPercent > 0)
                {
                    // Negative amounts split in the same way: -113 at rate 13 gives DutyNum -13
                    // and AmountNoDuty -100.
                    decimal _duty = Convert.ToDecimal(((decimal)billRelationInfo.DutyPercent) / 100);
                    decimal _num = 1 + _duty;
                    billRelationInfo.DutyNum = Math.Round(billRelationInfo.AmountInDuty / _num * _duty, 15);
                    billRelationInfo.PriceNoDuty = Math.Round(billRelationInfo.PriceInDuty / _num, 15);
                    billRelationInfo.AmountNoDuty = Math.Round(billRelationInfo.AmountInDuty / _num, 15);

                }
                else
                {
                    // A rate of 0 or below makes tax 0, and the net values equal the gross ones.
                    decimal _duty = 0;
                    decimal _num = 1 + _duty;
                    billRelationInfo.DutyNum = Math.Round(billRelationInfo.AmountInDuty / _num * _duty, 15);
                    billRelationInfo.PriceNoDuty = Math.Round(billRelationInfo.PriceInDuty / _num, 15);
                    billRelationInfo.AmountNoDuty = Math.Round(billRelationInfo.AmountInDuty / _num, 15);
                }
                // Each line is inserted as soon as it is built, and nothing here removes earlier
                // lines for the same billId.
                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billRelationInfo);
                BillRelationNum++;
            }
            // BillRelationNum started at 1, so subtracting 1 gives the number of lines inserted.
            insertNum = BillRelationNum - 1;
        }

        /// <summary>
        /// 获取开票客户信息
        /// </summary>
        /// <param name="btypeid"></param>
        /// <returns></returns>
        private GarvoDex_CustomerInfo SynchroCustomerWithBill(string btypeid)
        {
            // Reads one customer by type id through SQLB1_2 and matches the first returned row to
            // a local customer by usercode. A new customer is inserted with all fields. An
            // existing one is updated, with tax number, address, bank and Name overwritten only
            // when FlagEnableSyscCustomer is "1". Returns null when the query returns no row.
            PageGlobal PageProductManager = new PageGlobal();
            GlobalParameter gp = PageProductManager.GetGlobalParameter();

            string sql_bill = string.Format(Portal.gc.AccounBook.SQLB1_2,
                   btypeid);
            DataSet dataSetBill = ExecQuery(sql_bill);

            DataTableReader readerBill = dataSetBill.CreateDataReader();
            GarvoDex_CustomerInfo customerInfo = null;
            // Only the first row is used; any further rows are ignored.
            if (readerBill.Read())
            {
                customerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(readerBill["usercode"].ToString());

                if (customerInfo == null)
                {
                    customerInfo = new GarvoDex_CustomerInfo();
                    customerInfo.ID = GenerateId();
                    customerInfo.TypeId = readerBill["typeid"].ToString();
                    customerInfo.Code = readerBill["usercode"].ToString();
                    customerInfo.Name = readerBill["fullname"].ToString();
                    customerInfo.SimpleN = readerBill["namepy"].ToString();
                    customerInfo.DutyNo = readerBill["TaxNumber"].ToString();
                    // Joins the two values with two spaces and trims: "A" and "B" give "A  B", and
                    // "A" with an empty area gives "A".
                    customerInfo.Address = (readerBill["TelAndAddress"].ToString() + "  " + readerBill["area"].ToString()).Trim();
                    // The bank text is joined the same way from BankAndAcount and BankAcount.
                    customerInfo.BankAccount = (readerBill["BankAndAcount"].ToString() + "  " + readerBill["BankAcount"].ToString()).Trim();
                    customerInfo.ExtendField1 = readerBill["fullname"].ToString();
                    customerInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Insert(customerInfo);
                }
                else
                {
                    // TypeId, code and pinyin are refreshed on every call, whatever the flag says.
                    customerInfo.TypeId = readerBill["typeid"].ToString();
                    customerInfo.Code = readerBill["usercode"].ToString();
                    customerInfo.SimpleN = readerBill["namepy"].ToString();
                    if (gp.FlagEnableSyscCustomer.Equals("1"))
                    {
                        customerInfo.DutyNo = readerBill["TaxNumber"].ToString();
                        customerInfo.Address = (readerBill["TelAndAddress"].ToString() + "  " + readerBill["area"].ToString()).Trim();
                        customerInfo.BankAccount = (readerBill["BankAndAcount"].ToString() + "  " + readerBill["BankAcount"].ToString()).Trim();
                        customerInfo.Name = readerBill["fullname"].ToString();
                    }
                    // ExtendField1 always receives the accounting full name, even when Name is
                    // left unchanged.
                    customerInfo.ExtendField1 = readerBill["fullname"].ToString();
                    customerInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Update(customerInfo, customerInfo.ID);
                }
            }
            // GetBillData and SynchroBill both treat null as "no customer" and leave the customer
            // fields empty.
            return customerInfo;
        }

        /// <summary>
        /// 获取开票商品信息
        /// </summary>
        /// <param name="ptypeid"></param>
        /// <returns></returns>
        private GarvoDex_ProductInfo SynchroProductWithBill(string ptypeid)
        {
            // Reads one product by type id through SQLC1_2 and matches the first returned row to a
            // local product by UserCode. A new product is inserted with its name, spec and model
            // trimmed by byte count. An existing one is updated, with name, spec and model
            // overwritten only when their flags are "1". Returns null when no row comes back, and
            // SynchroBillRelation then skips that detail row.
            PageGlobal PageProductManager = new PageGlobal();
            GlobalParameter gp = PageProductManager.GetGlobalParameter();

            string sql_product = string.Format(Portal.gc.AccounBook.SQLC1_2,
                  ptypeid);
            DataSet dataSetProduct = ExecQuery(sql_product);
            DataTableReader readerProduct = dataSetProduct.CreateDataReader();
            GarvoDex_ProductInfo productInfo = null;
            if (readerProduct.Read())
            {
                productInfo = BLLFactory<GarvoDex_Product>.Instance.FindByCode(readerProduct["UserCode"].ToString());
                // Commas are removed from name, spec and model before they are stored or measured.
                string Name = readerProduct["FullName"].ToString().Replace(",", "");
                string Sku = readerProduct["Standard"].ToString().Replace(",", "");
                string Type = readerProduct["Type"].ToString().Replace(",", "");
                if (productInfo == null)
                {
                    productInfo = new GarvoDex_ProductInfo();
                    productInfo.ID = GenerateId();
                    productInfo.TypeId = readerProduct["typeid"].ToString();
                    productInfo.Code = readerProduct["UserCode"].ToString();
                    // Name limit is 86 bytes when SystemType contains 百旺 and 100 bytes otherwise,
                    // measured with Encoding.Default and cut by TextUnit.CutByteString.
                    productInfo.Name = gp.SystemType.Contains("百旺") ? Encoding.Default.GetByteCount(Name) > 86 ? TextUnit.CutByteString(Name, 86) : Name
                        : Encoding.Default.GetByteCount(Name) > 100 ? TextUnit.CutByteString(Name, 100) : Name;
                    productInfo.SimpleN = readerProduct["Namepy"].ToString();
                    productInfo.Sku = Encoding.Default.GetByteCount(Sku) > 40 ? TextUnit.CutByteString(Sku, 40) : Sku;
                    productInfo.ExtendField4 = Encoding.Default.GetByteCount(Type) > 40 ? TextUnit.CutByteString(Type, 40) : Type;
                    productInfo.Unit = readerProduct["UnitName"].ToString();
                    productInfo.ExtendField1 = Name;
                    productInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Insert(productInfo);
                }
                else
                {
                    productInfo.TypeId = readerProduct["typeid"].ToString();
                    productInfo.Code = readerProduct["UserCode"].ToString();
                    productInfo.ExtendField1 = Name;
                    // Name changes only when FlagEnableSyncProductName is "1"; ExtendField1,
                    // pinyin and unit are refreshed on every call.
                    if (gp.FlagEnableSyncProductName.Equals("1"))
                    {
                        productInfo.Name = gp.SystemType.Contains("百旺") ? Encoding.Default.GetByteCount(Name) > 86 ? TextUnit.CutByteString(Name, 86) : Name
                        : Encoding.Default.GetByteCount(Name) > 100 ? TextUnit.CutByteString(Name, 100) : Name;
                    }
                    productInfo.SimpleN = readerProduct["Namepy"].ToString();
                    if (gp.FlagEnableSyncSku.Equals("1"))
                    {
                        productInfo.Sku = Encoding.Default.GetByteCount(Sku) > 40 ? TextUnit.CutByteString(Sku, 40) : Sku;
                    }
                    if (gp.FlagEnableSyncType.Equals("1"))
                    {
                        productInfo.ExtendField4 = Encoding.Default.GetByteCount(Type) > 40 ? TextUnit.CutByteString(Type, 40) : Type;
                    }
                    // Unit is overwritten even when the accounting value is empty, unlike the
                    // spreadsheet import, which keeps a non-empty unit.
                    productInfo.Unit = readerProduct["UnitName"].ToString();
                    productInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Update(productInfo, productInfo.ID);
                }
            }
            return productInfo;
        }

        /// <summary>
        /// 获取客户资料(管家婆)
        /// </summary>
        /// <returns></returns>
        public override DataTable GetGjpCustomer()
        {
            // Builds a four-column table of full name, TypeID, code and pinyin from every row that
            // SQLB1_1 returns. Values are copied as text, and nothing is written to the local
            // tables.
            string strFullName = "单位全名";
            string strTypeID = "TypeID";
            string strUserCode = "单位编码";
            string strNamepy = "单位拼音码";

            // DataTableHelper.CreateTable receives the column names as one comma-separated string.
            DataTable dataCustomer = DataTableHelper.CreateTable(string.Format("{0},{1},{2},{3}",
               strFullName, strTypeID, strUserCode, strNamepy));

            string buyerName = string.Empty;
            string sqlBillInfo = Portal.gc.AccounBook.SQLB1_1;
            DataSet dataSetBillInfo = ExecQuery(sqlBillInfo);
            DataTableReader readerBillInfo = dataSetBillInfo.CreateDataReader();
            // Rows keep the order the query returns them in.
            while (readerBillInfo.Read())
            {
                DataRow dataRow = dataCustomer.NewRow();
                dataRow[strFullName] = readerBillInfo["fullname"].ToString();
                dataRow[strTypeID] = readerBillInfo["typeid"].ToString();
                dataRow[strUserCode] = readerBillInfo["usercode"].ToString();
                dataRow[strNamepy] = readerBillInfo["namepy"].ToString();
                dataCustomer.Rows.Add(dataRow);
            }
            return dataCustomer;
        }
        /// <summary>
        /// 客户数据同步
        /// </summary>
        /// <param name="worker"></param>
        /// <returns></returns>
        public override void SynchroCustomer(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            // Syncs every customer that SQLB1_1 returns: unknown usercodes are inserted and known
            // ones updated. Tax number, address, bank and Name are overwritten only when
            // FlagEnableSyscCustomer is "1". totalNum is the row count, and insertNum plus
            // modifyNum equals it.
            PageGlobal PageGlobal = new PageGlobal();
            GlobalParameter gp = PageGlobal.GetGlobalParameter();

            string buyerName = string.Empty;
            string sqlBillInfo = Portal.gc.AccounBook.SQLB1_1;
            DataSet dataSetBillInfo = ExecQuery(sqlBillInfo);
            totalNum = dataSetBillInfo.Tables[0].Rows.Count;
            // cent is the percentage for each customer. With 200 customers it is 0.5, so row 1
            // reports 0 (0.5 rounds to even) and row 3 reports 2.
            double cent = 1;
            if (totalNum > 0)
                cent = (double)100 * ((double)1 / (double)totalNum);

            DataTableReader readerBillInfo = dataSetBillInfo.CreateDataReader();
            GarvoDex_CustomerInfo customerInfo = null;
            int custNum = 0;
            int modNum = 0;
            int PercentNum = 1;
            while (readerBillInfo.Read())
            {
                customerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(readerBillInfo["usercode"].ToString());

                if (customerInfo == null)
                {
                    customerInfo = new GarvoDex_CustomerInfo();
                    customerInfo.ID = GenerateId();
                    customerInfo.TypeId = readerBillInfo["typeid"].ToString();
                    customerInfo.Code = readerBillInfo["usercode"].ToString();
                    customerInfo.Name = readerBillInfo["fullname"].ToString();
                    customerInfo.SimpleN = readerBillInfo["namepy"].ToString();
                    customerInfo.DutyNo = readerBillInfo["TaxNumber"].ToString();
                    // Address is TelAndAddress and area joined with two spaces and trimmed, as in
                    // SynchroCustomerWithBill.
                    customerInfo.Address = (readerBillInfo["TelAndAddress"].ToString() + "  " + readerBillInfo["area"].ToString()).Trim();
                    customerInfo.BankAccount = (readerBillInfo["BankAndAcount"].ToString() + "  " + readerBillInfo["BankAcount"].ToString()).Trim();
                    customerInfo.ExtendField1 = readerBillInfo["fullname"].ToString();
                    customerInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Insert(customerInfo);
                    custNum++;
                }
                else
                {
                    customerInfo.TypeId = readerBillInfo["typeid"].ToString();
                    customerInfo.Code = readerBillInfo["usercode"].ToString();
                    customerInfo.SimpleN = readerBillInfo["namepy"].ToString();
                    // Without the flag, an existing customer keeps its stored tax number, address,
                    // bank and name, and only code, type id, pinyin and ExtendField1 are
                    // refreshed.
                    if (gp.FlagEnableSyscCustomer.Equals("1"))
                    {
                        customerInfo.DutyNo = readerBillInfo["TaxNumber"].ToString();
                        customerInfo.Address = (readerBillInfo["TelAndAddress"].ToString() + "  " + readerBillInfo["area"].ToString()).Trim();
                        customerInfo.BankAccount = (readerBillInfo["BankAndAcount"].ToString() + "  " + readerBillInfo["BankAcount"].ToString()).Trim();
                        customerInfo.Name = readerBillInfo["fullname"].ToString();
                    }
                    customerInfo.ExtendField1 = readerBillInfo["fullname"].ToString();
                    customerInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Customer>.Instance.Update(customerInfo, customerInfo.ID);
                    modNum++;
                }

                // The final row reports cent times totalNum, which is 100 up to rounding.
                int percentNum = Convert.ToInt32((double)cent * PercentNum);
                worker.ReportProgress(percentNum);
                PercentNum++;
            }

            // Every row ends in exactly one of the two branches, so the two counts always add up
            // to totalNum.
            insertNum = custNum;
            modifyNum = modNum;
        }

        /// <summary>
        /// 产品数据同步
        /// </summary>
        /// <param name="worker"></param>
        /// <returns></returns>
        public override void SynchroProduct(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            // Syncs every product that SQLC1_1 returns: unknown UserCodes are inserted with
            // trimmed name, spec and model, and known ones are updated. Name, spec and model
            // change only when their flags are "1". Progress is reported once per product.
            PageGlobal PageGlobal = new PageGlobal();
            GlobalParameter gp = PageGlobal.GetGlobalParameter();

            string buyerName = string.Empty;
            string sqlProductInfo = Portal.gc.AccounBook.SQLC1_1;
            DataSet dataSetProductInfo = ExecQuery(sqlProductInfo);
            // totalNum is the raw row count and sets the size of each progress step.
            totalNum = dataSetProductInfo.Tables[0].Rows.Count;

            double cent = 1;
            if (totalNum > 0)
                cent = (double)100 * ((double)1 / (double)totalNum);

            DataTableReader readerProductInfo = dataSetProductInfo.CreateDataReader();
            GarvoDex_ProductInfo productInfo = null;
            int prodNum = 0;
            int modNum = 0;
            int PercentNum = 1;
            while (readerProductInfo.Read())
            {
                productInfo = BLLFactory<GarvoDex_Product>.Instance.FindByCode(readerProductInfo["UserCode"].ToString());
                // Commas are removed before any byte-length check, so the limits apply to the
                // cleaned text.
                string Name = readerProductInfo["FullName"].ToString().Replace(",", "");
                string Sku = readerProductInfo["Standard"].ToString().Replace(",", "");
                string Type = readerProductInfo["Type"].ToString().Replace(",", "");
                // A code with no local product is inserted and counted in insertNum.
                if (productInfo == null)
                {
                    productInfo = new GarvoDex_ProductInfo();
                    productInfo.ID = GenerateId();
                    productInfo.TypeId = readerProductInfo["typeid"].ToString();
                    productInfo.Code = readerProductInfo["UserCode"].ToString();
                    productInfo.Name = gp.SystemType.Contains("百旺") ? Encoding.Default.GetByteCount(Name) > 86 ? TextUnit.CutByteString(Name, 86) : Name
                        : Encoding.Default.GetByteCount(Name) > 100 ? TextUnit.CutByteString(Name, 100) : Name;
                    productInfo.SimpleN = readerProductInfo["Namepy"].ToString();
                    productInfo.Sku = Encoding.Default.GetByteCount(Sku) > 40 ? TextUnit.CutByteString(Sku, 40) : Sku;
                    productInfo.ExtendField4 = Encoding.Default.GetByteCount(Type) > 40 ? TextUnit.CutByteString(Type, 40) : Type;
                    productInfo.Unit = readerProductInfo["UnitName"].ToString();
                    productInfo.ExtendField1 = Name;
                    productInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Insert(productInfo);
                    prodNum++;
                }
                else
                {
                    productInfo.TypeId = readerProductInfo["typeid"].ToString();
                    productInfo.Code = readerProductInfo["UserCode"].ToString();
                    productInfo.ExtendField1 = Name;
                    // The same three flags as in SynchroProductWithBill decide whether the
                    // accounting values overwrite name, spec and model.
                    if (gp.FlagEnableSyncProductName.Equals("1"))
                    {
                        productInfo.Name = gp.SystemType.Contains("百旺") ? Encoding.Default.GetByteCount(Name) > 86 ? TextUnit.CutByteString(Name, 86) : Name
                        : Encoding.Default.GetByteCount(Name) > 100 ? TextUnit.CutByteString(Name, 100) : Name;
                    }
                    if (gp.FlagEnableSyncSku.Equals("1"))
                    {
                        productInfo.Sku = Encoding.Default.GetByteCount(Sku) > 40 ? TextUnit.CutByteString(Sku, 40) : Sku;
                    }
                    if (gp.FlagEnableSyncType.Equals("1"))
                    {
                        productInfo.ExtendField4 = Encoding.Default.GetByteCount(Type) > 40 ? TextUnit.CutByteString(Type, 40) : Type;
                    }

                    productInfo.SimpleN = readerProductInfo["Namepy"].ToString();
                    productInfo.Unit = readerProductInfo["UnitName"].ToString();
                    productInfo.CreateTime = DateTime.Now;
                    BLLFactory<GarvoDex_Product>.Instance.Update(productInfo, productInfo.ID);
                    modNum++;
                }
                // With 4 products, cent is 25 and the reports are 25, 50, 75 and 100.
                int percentNum = Convert.ToInt32((double)cent * PercentNum);
                worker.ReportProgress(percentNum);
                PercentNum++;
            }

            // As with customers, inserted plus modified equals totalNum.
            insertNum = prodNum;
            modifyNum = modNum;
        }



        /// <summary>
        /// 获取商品类别(管家婆)
        /// </summary>
        public override DataTable GetProductCategory()
        {
            // Returns the first table of SQLD1_1's result directly, without copying or renaming
            // its columns.
            string sqlBillInfo = Portal.gc.AccounBook.SQLD1_1;
            DataSet dataSetBillInfo = ExecQuery(sqlBillInfo);
            return dataSetBillInfo.Tables[0];
        }

        /// <summary>
        /// 写回开票信息
        /// </summary>
        /// <param name="InvoiceCode">发票代码【必填项】</param>
        /// <param name="SaleNo">销售单号【必填项】</param>
        /// <param name="InvoiceNo">发票号码【必填项】</param>
        /// <param name="InvoiceDate">开票日期【必填项】</param>
        public override void ReWriteGjp(string SaleNo, string InvoiceNo, string InvoiceCode, string InvoiceDate, string billType)
        {
            // The placeholders follow the signature order: {0} SaleNo, {1} InvoiceNo, {2}
            // InvoiceCode, {3} InvoiceDate, {4} billType. This differs from the order in which the
            // param tags above are listed.
            string sql = string.Format(Portal.gc.AccounBook.SQLF1_1, SaleNo, InvoiceNo, InvoiceCode, InvoiceDate, billType);
            // ExecOperation is used instead of ExecQuery because no result table is read back.
            ExecOperation(sql);
        }

        #endregion
    }
}

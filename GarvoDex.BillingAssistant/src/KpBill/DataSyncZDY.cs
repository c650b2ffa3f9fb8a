/*
 * Copies sales bills, customers and products from an accounting database into local records, using
 * the SQL templates held on Portal.gc.AccounBook, and also loads bills from a spreadsheet table.
 * BuilderSql joins the header templates of the chosen bill types. GetBillData lists headers not
 * yet imported. SynchroBill also runs a detail query keyed on the header IDs and writes one bill
 * with its lines per header row. Lines get their customer and product from SynchroCustomerWithBill
 * and SynchroProductWithBill, which upsert local master data first. Full and incremental master
 * syncs match on Rec or code, and the incremental ones save the highest UpdateTag only after all
 * rows.
 */
using DevExpress.XtraEditors.Controls;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.AccountBook;
using GarvoDex.BillingAssistant.UI.Other;
using GarvoDex.BillingAssistant.UI.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;
using System.ComponentModel;
using ExtensionHelper;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// Relies on the inherited ExecQuery, ExecOperation and BillType. Every method that takes a
    /// BackgroundWorker calls ReportProgress with a whole percentage, and that call throws unless
    /// the worker has WorkerReportsProgress set. Row values are always read by the Chinese column
    /// names the SQL templates return, so renaming a column in a template breaks the matching read
    /// here.
    /// </summary>
    public class DataSyncZDY : BaseDataSync
    {
        /// <summary>
        /// Starts as an empty string. When it equals BillType[3], GetBillData, SynchroBill and
        /// SynchroBillRelation negate quantities and tax-inclusive amounts before storing them.
        /// </summary>
        private string billtype = string.Empty;
        public DataSyncZDY()
        {
           
        }

        /// <summary>
        /// 根据条件生成SQL语句
        /// </summary>
        /// <param name="billImportPara">导入条件</param>
        /// <returns></returns>
        private string BuilderSql(BillImportPara billImportPara)
        {
            //处理单据类型
            string[] strBillTypeArray = new string[0];
            // BillType is a comma-separated list of type names. A null or empty value leaves the
            // array empty, so the loop adds no SQL and the method ends with the no-type error
            // below.
            if (!string.IsNullOrEmpty(billImportPara.BillType))
            {
                strBillTypeArray = billImportPara.BillType.Split(',');
            }

            //单据ID

            string BillIDSql = "";
            if (billImportPara.BillIDList != null)
            {
                for (int iBillIDNum = 0; iBillIDNum < billImportPara.BillIDList.Count; iBillIDNum++)
                {
                    // Each ID is wrapped in single quotes, with its own quotes doubled. For
                    // example, IDs A1 and B'2 build 'A1','B''2', once the trailing comma is
                    // trimmed on the next line.
                    BillIDSql = BillIDSql + "'" + EscapeSqlLiteral(billImportPara.BillIDList[iBillIDNum]) + "',";
                }
            }
            BillIDSql = BillIDSql.TrimEnd(',');

            // Placeholders for every SQLAn_1 template: {0} DateFrom, {1} DateTo, {2} BillFrom, {3}
            // Customer, {4} StypeID, {5} Comment, {6} Explain. All templates receive the same
            // seven escaped values, and a template may ignore any of them.
            object[] filterArgs =
            {
                EscapeSqlLiteral(billImportPara.DateFrom), EscapeSqlLiteral(billImportPara.DateTo), EscapeSqlLiteral(billImportPara.BillFrom),
                EscapeSqlLiteral(billImportPara.Customer), EscapeSqlLiteral(billImportPara.StypeID), EscapeSqlLiteral(billImportPara.Comment),
                EscapeSqlLiteral(billImportPara.Explain)
            };

            string sqlresult = "";
            string UnionALLString = "";

            // Each selected name is trimmed and matched against BillType[0] to BillType[9], whose
            // header templates are SQLA1_1 to SQLA10_1 in the same order. So "X, Y" still matches
            // type Y, and a name matching no entry adds nothing.
            foreach (string s in strBillTypeArray)
            {
                if (s.Trim().Equals(BillType[0]))
                {
                    // An empty template is skipped with continue. That also skips setting the
                    // separator at the end of the loop, so when the first chosen types have no
                    // template, the first real template still gets no leading union all.
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA1_1))
                        continue;
                    sqlresult += UnionALLString + string.Format(Portal.gc.AccounBook.SQLA1_1, filterArgs);
                }
                if (s.Trim().Equals(BillType[1]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA2_1))
                        continue;
                    sqlresult += UnionALLString + string.Format(Portal.gc.AccounBook.SQLA2_1, filterArgs);
                }
                if (s.Trim().Equals(BillType[2]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA3_1))
                        continue;
                    sqlresult += UnionALLString + string.Format(Portal.gc.AccounBook.SQLA3_1, filterArgs);
                }
                if (s.Trim().Equals(BillType[3]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA4_1))
                        continue;
                    sqlresult += UnionALLString + string.Format(Portal.gc.AccounBook.SQLA4_1, filterArgs);
                }
                if (s.Trim().Equals(BillType[4]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA5_1))
                        continue;
                    sqlresult += UnionALLString + string.Format(Portal.gc.AccounBook.SQLA5_1, filterArgs);
                }
                if (s.Trim().Equals(BillType[5]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA6_1))
                        continue;
                    sqlresult += UnionALLString + string.Format(Portal.gc.AccounBook.SQLA6_1, filterArgs);
                }
                if (s.Trim().Equals(BillType[6]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA7_1))
                        continue;
                    sqlresult += UnionALLString + string.Format(Portal.gc.AccounBook.SQLA7_1, filterArgs);
                }
                if (s.Trim().Equals(BillType[7]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA8_1))
                        continue;
                    sqlresult += UnionALLString + string.Format(Portal.gc.AccounBook.SQLA8_1, filterArgs);
                }
                if (s.Trim().Equals(BillType[8]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA9_1))
                        continue;
                    sqlresult += UnionALLString + string.Format(Portal.gc.AccounBook.SQLA9_1, filterArgs);
                }
                if (s.Trim().Equals(BillType[9]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA10_1))
                        continue;
                    sqlresult += UnionALLString + string.Format(Portal.gc.AccounBook.SQLA10_1, filterArgs);
                }

                // From the second appended template onward each piece is prefixed with union all.
                // Types A and B therefore give "<A> union all <B>", and the column lists of all
                // templates must line up for the union to run.
                if (sqlresult.Length > 0)
                    UnionALLString = " union all ";
            }

            // A null return tells GetBillData and SynchroBill that nothing was selected. The error
            // message is shown from here, before either caller sees the null.
            if (string.IsNullOrWhiteSpace(sqlresult))
            {
                MessageDxUtil.ShowError("没有选中的单据类型");
                return null;
            }

            // Wrapping the union as derived table bb lets one ID filter cover all bill types at
            // once. When BillIDList is given, every header template must expose a 单据ID column.
            sqlresult = "select *  from  ( " + sqlresult + " ) bb ";

            if (billImportPara.BillIDList != null)
            {
                // Example: BillIDList 10 and 11 gives "select *  from  ( ... ) bb  where 单据ID  IN
                // ('10','11')".
                sqlresult += string.Format(" where 单据ID  IN ({0}) ", BillIDSql);
            }

            return sqlresult;
        }

        /// <summary>
        /// 根据条件获取单据数据
        /// </summary>
        /// <param name="billImportPara">导入条件</param>
        /// <returns></returns>
        public override System.Data.DataTable GetBillData(BillImportPara billImportPara)
        {
            string sql = BuilderSql(billImportPara);
            if (string.IsNullOrWhiteSpace(sql))
            {
                return null;
            }

            // Only the first result table is used. The loop below reads 单位系统编码, 单据ID, 单据编号, 金额,
            // 时间, 摘要 and 备注 by name, so the header templates must return those columns.
            DataSet ds = ExecQuery(sql);
            DataTable odr = ds.Tables[0];
            string orderbyAndWhereSqlZdy = "";

            // The output table has ID followed by these seven columns. Rows.Add below fills them
            // by position, so a change to this list needs the same change there.
            string fieldListZdy = "单据编号" + "," + "开票名称" + "," + "单位全名" + ","
                     + "金额" + "," + "时间" + ","+"摘要"+","+"备注";

            var newOrders = DataTableHelper.CreateTable("ID"+","+fieldListZdy);

            //开票标记==0，未开票 
            string whereSqlZdy = "摘要 like '%" + EscapeSqlLiteral(billImportPara.Comment) + "%' AND 备注 like '%" + EscapeSqlLiteral(billImportPara.Explain) + "%'";
            // The filter is a DataTable expression evaluated in memory, not SQL. LIKE with % on
            // both sides keeps rows whose 摘要 and 备注 contain the given text, and an empty Comment
            // or Explain gives '%%', which places no limit on that text. The 开票标记 test is added
            // only when the source returned that column. Other KpStatus values, or a missing
            // column, keep both invoiced and uninvoiced rows.
            switch (billImportPara.KpStatus)
            {
                case "未开票":
                    if (odr.Columns.Contains("开票标记"))
                        whereSqlZdy += " AND 开票标记=0";
                    break;
                case "已开票":
                    if (odr.Columns.Contains("开票标记"))
                        whereSqlZdy += " AND 开票标记=1";
                    break;
                default:
                    break;
            }
            orderbyAndWhereSqlZdy = whereSqlZdy;

            //筛选重复数据
            List<GarvoDex_BillInfo> billInfoList = BLLFactory<BLL.GarvoDex_Bill>.Instance.GetAll();
            // Sale numbers already stored locally are quoted into a list for NOT IN, so bills
            // imported before are hidden. The clause is appended only when at least one local bill
            // exists.
            string saleNoStr = string.Join(",", billInfoList.Select(o => "'" + EscapeSqlLiteral(o.SaleNo) + "'"));
            if (billInfoList.Count > 0)
            {
                orderbyAndWhereSqlZdy = orderbyAndWhereSqlZdy + " AND 单据编号 NOT IN (" + saleNoStr + ")";
            }
            // Example: Comment A, empty Explain, KpStatus 未开票 and local bills S1 and S2 give: 摘要
            // like '%A%' AND 备注 like '%%' AND 开票标记=0 AND 单据编号 NOT IN ('S1','S2').
            DataRow[] draZdy = odr.Select(orderbyAndWhereSqlZdy);

            foreach (DataRow dr in draZdy)
            {
                // customerCode starts as the source system code and keeps that value when no
                // customer is found. In that case the 单位全名 column shows the code and 开票名称 stays
                // empty.
                string customerCode = Convert.ToString(dr["单位系统编码"]);
                string customerName = "";

                //1.首先根据客户系统唯一编码到客户匹配表中查找对应的客户信息
                GarvoDex_CustomerInfo customer = BLLFactory<BLL.GarvoDex_Customer>.Instance.FindByTypeId(Convert.ToString(dr["单位系统编码"]));

                //2.如果没找到,则根据客户系统唯一编码到数据库客户单位表中找
                if (customer == null)
                {
                    // Falls back to the source database. That call also inserts or updates the
                    // local customer, so merely listing bills can change local customer data.
                    customer = SynchroCustomerWithBill(Convert.ToString(dr["单位系统编码"]));
                }

                //3.如果找到则赋值
                if (customer != null)
                {
                    // In Rows.Add, customerName fills 开票名称 and customerCode fills 单位全名.
                    // SynchroCustomerWithBill copies 单位全名 from the source into ExtendField1.
                    customerCode = customer.ExtendField1;
                    customerName = customer.Name;
                }

                // The negation writes back into 金额 of the source row itself, because dr belongs to
                // odr, so the formatted amount below is the negated one.
                if (billtype.Equals(BillType[3]))
                {
                    dr["金额"] = -Convert.ToDecimal(dr["金额"]);
                }

                string fzjg = string.Empty;
                if (dr.Table.Columns.Contains("分支机构"))
                {
                    fzjg = dr["分支机构"].ToString();
                }

                // 金额 goes in as text formatted with N2, which rounds to two decimals and adds
                // group separators for the current culture. For example, 12345.678 becomes
                // 12,345.68 under a comma-grouping culture.
                newOrders.Rows.Add(dr["单据ID"],dr["单据编号"], customerName, customerCode, Convert.ToDecimal(dr["金额"]).ToString("N2"),
                    dr["时间"], dr["摘要"], dr["备注"]);

            }

            return newOrders;
        }

        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="billImportPara">导入条件</param>
        /// <param name="worker">后台进程</param>
        public override void SynchroBill(BillImportPara billImportPara, BackgroundWorker worker, out int totalbillNum, out int insertbillNum, out int modifybillNum, out int totalSumNum, out int insertSumNum)
        {
            // Runs the same header query as GetBillData, but without its in-memory 摘要, 备注, 开票标记
            // and already-imported filters. Every returned header is therefore synced, and
            // existing bills are matched by sale number below.
            string sql = BuilderSql(billImportPara);
            if (string.IsNullOrWhiteSpace(sql))
            {
                totalbillNum = 0;
                insertbillNum = 0;
                modifybillNum = 0;
                totalSumNum = 0;
                insertSumNum = 0;
                return;
            }

            string[] strSplitArray = new string[0];

            //执行Sql语句获得DataSet
            DataSet ds = ExecQuery(sql);

            // Every bill header later copies 备注 into ExtendField5, so the column is added with an
            // empty default when the template lacks it. The default also fills the rows already in
            // the table, and the reader created later sees the new column.
            if (!ds.Tables[0].Columns.Contains("备注"))
            {
                DataColumn addc = new DataColumn("备注", typeof(string));
                addc.DefaultValue = "";
                ds.Tables[0].Columns.Add(addc);
            }

            

            //遍历DataSet生成用户需要计算的明细sql
            DataTable dt = ds.Tables[0];
            // The RowFilter of this view is reassigned for each bill type below. ToTable then
            // copies only the rows that match the current filter.
            DataView dtView = dt.DefaultView;

            //获取基础数据DataTable
            string[] col_srr = { "类型名称" };
            // The distinct 类型名称 values decide which detail templates run. A type chosen in
            // BillImportPara that returns no header rows produces no detail query.
            DataTable dtNewTable = dtView.ToTable(true, col_srr);

            strSplitArray = dtNewTable.AsEnumerable().Select(d => d.Field<string>("类型名称").ToString()).ToArray();
            Dictionary<string, string> billTypeDict = new Dictionary<string, string>();

            foreach (string s in strSplitArray)
            {
                // A type name outside BillType aborts the whole sync before anything is written,
                // with all five counters set to zero.
                if (!BillType.Contains(s))
                {
                    MessageDxUtil.ShowError(string.Format("单据类型{0}不存在", s));
                    totalbillNum = 0;
                    insertbillNum = 0;
                    modifybillNum = 0;
                    totalSumNum = 0;
                    insertSumNum = 0;
                    return;
                }
                string detailSql = "";
                // Quotes are stripped so the name can sit inside the quoted RowFilter literal. The
                // dictionary key keeps the name exactly as returned.
                string tempStr = s.Replace("'", "");
                dtView.RowFilter = string.Format("类型名称 = '{0}'", tempStr.Trim());
                DataTable dtresult = dtView.ToTable();
                foreach (DataRow drr in dtresult.Rows)
                {
                    // Collects this type's header IDs as a quoted list. For example, IDs 10 and 11
                    // give '10','11', which becomes {0} of the type's detail template.
                    detailSql += "'" + drr["单据ID"]?.ToString() + "',";
                }
                detailSql = detailSql.TrimEnd(',');
                // Add throws on a duplicate key, but the names come from a distinct projection, so
                // each occurs once.
                billTypeDict.Add(s, detailSql);
            }

            //获取Sql语句
            string sqlresult = string.Empty;
            // Detail templates SQLA1_2 to SQLA10_2 follow the BillType order, and each gets the
            // quoted ID list of its type as {0}. A template is added only when it is non-empty,
            // and each addition is followed by a separator that is trimmed after the loop.
            foreach (KeyValuePair<string, string> kvp in billTypeDict)
            {
                string tempStr = kvp.Key.Replace("'", "");
                if (tempStr.Trim().Equals(BillType[0]))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA1_2))
                    {
                        sqlresult += string.Format(Portal.gc.AccounBook.SQLA1_2, kvp.Value);
                        sqlresult += " union all ";
                    }
                }
                if (tempStr.Trim().Equals(BillType[1]))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA2_2))
                    {
                        sqlresult += string.Format(Portal.gc.AccounBook.SQLA2_2, kvp.Value);
                        sqlresult += " union all ";
                    }
                }
                // From the third type on, a match means BillType[i] starts with the key. A key
                // that is a prefix of several type names therefore adds each of their detail
                // templates, while the first two types need an exact match.
                if (BillType[2].StartsWith(tempStr))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA3_2))
                    {
                        sqlresult += string.Format(Portal.gc.AccounBook.SQLA3_2, kvp.Value);
                        sqlresult += " union all ";
                    }
                }
                if (BillType[3].StartsWith(tempStr))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA4_2))
                    {
                        sqlresult += string.Format(Portal.gc.AccounBook.SQLA4_2, kvp.Value);
                        sqlresult += " union all ";
                    }
                }
                if (BillType[4].StartsWith(tempStr))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA5_2))
                    {
                        sqlresult += string.Format(Portal.gc.AccounBook.SQLA5_2, kvp.Value);
                        sqlresult += " union all ";
                    }
                }
                if (BillType[5].StartsWith(tempStr))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA6_2))
                    {
                        sqlresult += string.Format(Portal.gc.AccounBook.SQLA6_2, kvp.Value);
                        sqlresult += " union all ";
                    }
                }
                if (BillType[6].StartsWith(tempStr))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA7_2))
                    {
                        sqlresult += string.Format(Portal.gc.AccounBook.SQLA7_2, kvp.Value);
                        sqlresult += " union all ";
                    }
                }
                if (BillType[7].StartsWith(tempStr))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA8_2))
                    {
                        sqlresult += string.Format(Portal.gc.AccounBook.SQLA8_2, kvp.Value);
                        sqlresult += " union all ";
                    }
                }
                if (BillType[8].StartsWith(tempStr))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA9_2))
                    {
                        sqlresult += string.Format(Portal.gc.AccounBook.SQLA9_2, kvp.Value);
                        sqlresult += " union all ";
                    }
                }
                if (BillType[9].StartsWith(tempStr))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA10_2))
                    {
                        sqlresult += string.Format(Portal.gc.AccounBook.SQLA10_2, kvp.Value);
                        sqlresult += " union all ";
                    }
                }
            }
            // The separator " union all " is 11 characters long, so this removes exactly the last
            // one. For example, "<A> union all " becomes "<A>".
            if (sqlresult.EndsWith("union all "))
            {
                sqlresult = sqlresult.Substring(0, sqlresult.Length - 11);
            }
            if (string.IsNullOrWhiteSpace(sqlresult))
            {
                totalbillNum = 0;
                insertbillNum = 0;
                modifybillNum = 0;
                totalSumNum = 0;
                insertSumNum = 0;
                return;
            }
            // Only the first table of the detail result is used. Each detail row must carry 单据ID,
            // because lines are matched to their header by that value below.
            DataSet detailDataSet = ExecQuery(sqlresult);      //获得明细DataTable

            DataView dtViewbillNum = new DataView(ds.Tables[0]);                       //用于计算导入多少张单据的DatatView 统计DataTable的行数

            // totalbillNum counts distinct 单据编号, so several header rows with the same number count
            // as one bill.
            DataTable dtNewTablebillNum = dtViewbillNum.ToTable(true, new string[] { "单据编号" });

            totalbillNum = dtNewTablebillNum.Rows.Count;

            //进度条
            double portion = 1;
            // Progress is measured over detail lines, not bills. portion is the percentage per
            // line: 8 lines give 12.5, and after 3 lines Convert.ToInt32(37.5) reports 38, since
            // it rounds halves to even. With no lines, portion stays 1.
            totalSumNum = detailDataSet.Tables[0].Rows.Count;
                        
            if (totalSumNum > 0)
                portion = 100 * (double)(1 / (double)totalSumNum);     //计算进度

            // The reader walks the header rows in their order. readerExists is used on it because
            // optional columns such as 分支机构 and 经手人 depend on the template.
            DataTableReader drbillNum = ds.CreateDataReader();             //用于计算导入多少张单据
            GarvoDex_BillInfo info = null;
            // insert and modify count bills. insertbillNumTemp counts lines written in the whole
            // run and also drives progress and the fallback sort order.
            int insert = 0;
            int modify = 0;
            int insertbillNumTemp = 0;
            while (drbillNum.Read())
            {
                // The per-bill quantity and amount totals restart at zero for each header row.
                // They are stored as ExtendField2 and ExtendField3 of the bill.
                decimal billExtendField2 =0;        //单据主表数量
                decimal billExtendField3 = 0;      //单据主表金额 在这里对单据主表金额置为0
                var detailSelectDataTable = detailDataSet.Tables[0];
                DataView view = detailSelectDataTable.DefaultView;
                // The shared detail view is filtered to this header's 单据ID, and ToTable copies
                // those lines, so newTable holds just this bill's detail rows.
                view.RowFilter = string.Format("单据ID = '{0}'", drbillNum["单据ID"]);
                DataTable newTable = view.ToTable();

                // The customer is re-synced from the source for every header row. A header whose
                // customer cannot be found stops the whole sync with an exception, and bills
                // written before it stay stored.
                GarvoDex_CustomerInfo info111 = SynchroCustomerWithBill(Convert.ToString(drbillNum["单位系统编码"]));
                if (info111 == null)
                {
                    throw new ArgumentNullException("单位系统编码:" + Convert.ToString(drbillNum["单位系统编码"]), "往来单位为空");
                }

                // Bills are matched by sale number. With no local bill a new one is created. An
                // existing bill is rebuilt only when its Status is 0. Any other status leaves it
                // untouched and counted neither as inserted nor modified.
                info = BLLFactory<BLL.GarvoDex_Bill>.Instance.FindBySaleNo(drbillNum["单据编号"].ToString());

                if (info == null)            //说明表中没有这个单据 (跟进单据编号判断)
                {
                    // A new bill starts with Status 0 and Type "-". The customer's name, address,
                    // phone, tax number, bank, account and full name are stored on the bill
                    // itself.
                    info = new GarvoDex_BillInfo();
                    info.ID = GenerateId();
                    info.SaleNo = drbillNum["单据编号"].ToString();
                    info.Status = 0;
                    info.Type = "-";
                    info.BtypeId = Convert.ToString(drbillNum["单位系统编码"]);
                    if (info111 != null)
                    {
                        info.CustomerName = info111.Name;
                        info.CustomerInfo = info111.Address;
                        info.CustomerTelephone = info111.Telephone;
                        info.CustomerDutyNo = info111.DutyNo;
                        info.CustomerBankName = info111.BankName;
                        info.CustomerBank = info111.BankAccount;
                        info.ExtendField1 = info111.ExtendField1;
                    }
                    info.Payee = "";
                    info.Reviewer = "";
                    info.CreateTime = DateTime.Now ;
                    GarvoDex_BillRelationInfo relationInfo = null;
                    
                    foreach (DataRow dr in newTable.Rows)
                    {
                        // Resolving the product also inserts or updates the local product from the
                        // source. A null result, when the source has no such product, drops the
                        // line, which then adds to neither totals nor progress.
                        GarvoDex_ProductInfo productInfo = SynchroProductWithBill(dr["商品系统编码"].ToString());

                        relationInfo = new GarvoDex_BillRelationInfo();
                        relationInfo.ID = GenerateId();
                        relationInfo.BillID = info.ID;
                        if (productInfo != null)
                        {
                            //商品税收编码信息
                            IDictionary<string, object> productConfig = GetKHSPKpInfo(info111.ID, productInfo.ID);

                            // Settings for this customer and product can replace the invoice name,
                            // spec, model, tax code and name, rate and two flags. They apply only
                            // when KPName is non-blank, and they change only the in-memory
                            // product; this method never writes them back to the product record.
                            if (productConfig != null)
                            {
                                string ProductNameKP = productConfig.GetValue<string>("KPName");

                                if (!string.IsNullOrWhiteSpace(ProductNameKP))
                                {

                                    productInfo.Name=ProductNameKP;

                                    productInfo.Sku = productConfig.GetValue<string>("ProductSku", "");
                                    productInfo.ExtendField4 = productConfig.GetValue<string>("ProductType", "");
                                    productInfo.DutyCode = productConfig.GetValue<string>("ProductDutyCode", "");
                                    productInfo.ExtendField3 = productConfig.GetValue<string>("ProductDutyCodename", "");

                                    // The rate text defaults to "0" and is later parsed into
                                    // DutyPercent. IsGift and IsCPY are stored as integer text in
                                    // ExtendField7 and ExtendField9.
                                    productInfo.ExtendField5 = productConfig.GetValue<string>("DutyPercent", "0");
                                    productInfo.ExtendField7 = productConfig.GetValue<int>("IsGift", 0).ToString();
                                    productInfo.ExtendField9 = productConfig.GetValue<int>("IsCPY", 0).ToString();
                                }
                            }


                            relationInfo.ProductCode = productInfo.Code;

                            // Commas are stripped from the name, spec and full name, so A,B is
                            // stored as AB.
                            relationInfo.ProductName = productInfo.Name.Replace(",", "");
                            relationInfo.ProductSku = productInfo.Sku.Replace(",", "");

                            // The unit on the detail row wins when that column exists and is
                            // non-empty. Otherwise the product's base unit is used.
                            if (newTable.Columns.Contains("商品单位") && !string.IsNullOrEmpty(dr["商品单位"].ToString()))
                            {
                                relationInfo.ProductUnit = dr["商品单位"].ToString();
                            }
                            else
                            {
                                relationInfo.ProductUnit = productInfo.Unit;
                            }

                            relationInfo.ProductDutyCode = productInfo.DutyCode;
                            relationInfo.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                            relationInfo.ExtendField3 = productInfo.ExtendField3;
                            relationInfo.ExtendField4 = productInfo.ExtendField4;

                            // The rate text loses any % sign and any decimal part. "13%" gives 13
                            // and "9.5" gives 9. Empty text, or a bare "%", gives 0.
                            // Convert.ToInt32 throws on any other non-numeric text.
                            relationInfo.DutyPercent = string.IsNullOrEmpty(productInfo.ExtendField5) ? 0 : (string.IsNullOrEmpty(productInfo.ExtendField5.Replace("%", "")) ? 0 :
                                                                          System.Convert.ToInt32(productInfo.ExtendField5.Replace("%", "").Split('.')[0]));


                            relationInfo.ExtendField6 = productInfo.ExtendField6;
                            relationInfo.ExtendField7 = productInfo.ExtendField7;
                            // The line's ExtendField7 and ExtendField8 take the product's
                            // ExtendField7 and ExtendField9. These hold the IsGift and IsCPY
                            // values when the customer setting applied.
                            relationInfo.ExtendField8 = productInfo.ExtendField9;
                        }
                        else
                        {
                            continue; //当商品编码不存在时调过产品匹配表,不再导入数据
                        }
                        relationInfo.PtypeId = dr["商品系统编码"].ToString();
                        // When billtype equals BillType[3], quantity and amount are both negated,
                        // so unit prices derived by dividing one by the other stay positive.
                        if (billtype.Equals(BillType[3]))
                            relationInfo.ProductNum = -Convert.ToDecimal(dr["商品数量"]);
                        else
                            relationInfo.ProductNum = Convert.ToDecimal(dr["商品数量"]);
                        // Zero-quantity lines are dropped here, before the divisions by ProductNum
                        // below.
                        if (relationInfo.ProductNum == 0)
                        {
                            continue;
                        }

                        // Formatting as N15 and parsing back rounds the source price to 15
                        // decimals, with group separators read in the current culture. The value
                        // only decides the zero-price flag, because PriceInDuty is recomputed from
                        // the amount below.
                        relationInfo.PriceInDuty = decimal.Parse(Convert.ToDecimal(dr["含税单价"]).ToString("N15"));
                        if (billtype.Equals(BillType[3]))
                            relationInfo.AmountInDuty = -decimal.Parse(Convert.ToDecimal(dr["含税金额"]).ToString("N2"));
                        else
                            relationInfo.AmountInDuty = decimal.Parse(Convert.ToDecimal(dr["含税金额"]).ToString("N2"));
                        // ExtendField5 = "1" marks a line whose source unit price was zero. It is
                        // set before the price is recomputed from the amount.
                        if (relationInfo.PriceInDuty == 0)
                            relationInfo.ExtendField5 = "1";
                        relationInfo.CreateTime = DateTime.Now;

                        // The sort order comes from 商品顺序 when that column exists. Otherwise it is
                        // the count of lines written so far in this whole sync, which keeps rising
                        // across bills.
                        if (dr.Table.Columns.Contains("商品顺序"))
                        {
                            relationInfo.SortV = Convert.ToInt32(dr["商品顺序"]);
                        }
                        else
                        {
                            relationInfo.SortV = insertbillNumTemp;
                        }

                        billExtendField2 += relationInfo.ProductNum;

                        // The bill total adds the amount already rounded to two decimals by the N2
                        // step, so the header total equals the sum of the stored line amounts.
                        billExtendField3 += relationInfo.AmountInDuty;
                        // Tax split for a rate r: the amount A, rounded to 2 places away from
                        // zero, gives AmountNoDuty = A/(1+r/100) and DutyNum = A/(1+r/100)·r/100,
                        // each kept to 15 decimals. For example, A=113.00 and r=13 give 100 and
                        // 13. With quantity 4, PriceNoDuty is 25 and PriceInDuty is 28.25.
                        if (relationInfo.DutyPercent > 0)
                        {
                            decimal taxRatio = Convert.ToDecimal(relationInfo.DutyPercent) / 100;
                            decimal taxRatioResult = 1 + taxRatio;
                            relationInfo.DutyNum = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult * taxRatio, 15);
                            relationInfo.AmountNoDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult, 15);
                            relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);

                            relationInfo.PriceInDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / relationInfo.ProductNum, 15);
                            relationInfo.AmountInDuty = Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            // With no positive rate the ratio is zero. DutyNum becomes 0 and the
                            // tax-free values equal the tax-inclusive ones: A=50 with quantity 4
                            // gives AmountNoDuty 50 and both prices 12.5. Negative rates also land
                            // here.
                            decimal taxRatio = 0;
                            decimal taxRatioResult = 1 + taxRatio;
                            relationInfo.DutyNum = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult * taxRatio, 15);
                            relationInfo.AmountNoDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult, 15);
                            relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);

                            relationInfo.PriceInDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / relationInfo.ProductNum, 15);
                            relationInfo.AmountInDuty = Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                        }
                        // Lines are inserted one at a time as they are built. An exception partway
                        // through leaves the earlier lines of a new bill stored without their
                        // header row.
                        BLLFactory<BLL.GarvoDex_BillRelation>.Instance.Insert(relationInfo);
                        insertbillNumTemp++;

                        #region  计算进度条
                        int progress = Convert.ToInt32(portion * insertbillNumTemp);
                        worker.ReportProgress(progress);      //异步连接进度条
                        #endregion
                    }
                    // Totals are stored as decimal text. The header is inserted only after all its
                    // lines, so a new bill row appears after its lines.
                    info.ExtendField2 = billExtendField2.ToString();
                    info.ExtendField3 = billExtendField3.ToString();
                    // 备注 always exists here because it was added above when missing. 时间 is stored
                    // in its text form.
                    info.ExtendField5 = drbillNum["备注"].ToString();

                    info.ExtendField12 = drbillNum["时间"].ToString();

                    // 分支机构名称 and 分支机构 are optional source columns stored in ExtendField9 and
                    // ExtendField10, and each becomes empty text when absent. ExtendField13 is set
                    // only when 经手人 exists.
                    if (readerExists(drbillNum, "分支机构名称"))
                    {
                        info.ExtendField9 = drbillNum["分支机构名称"].ToString();
                    }
                    else
                    {
                        info.ExtendField9 = "";
                    }
                    if (readerExists(drbillNum, "分支机构"))
                    {
                        info.ExtendField10 = drbillNum["分支机构"].ToString();
                    }
                    else
                    {
                        info.ExtendField10 = "";
                    }

                    if (readerExists(drbillNum, "经手人"))
                    {
                        info.ExtendField13 = drbillNum["经手人"].ToString();
                    }
                    // ExtendField14 records the logged-in user who imported the bill. The rebuild
                    // branch below leaves it unchanged.
                    info.ExtendField14 = Portal.gc.UserName;
                    BLLFactory<BLL.GarvoDex_Bill>.Instance.Insert(info);

                    insert++;
                }
                else //说明表中存在这个单据 (跟进单据的ID判断是不是在单据表中并且是不是只保存(Status = '0')) 不用判断是因为在复核完成后再次进入此页面的时，如果系统状态和保存状态不一致导致无法修改。
                {
                    // Only bills still at Status 0 are rebuilt. The header fields are overwritten
                    // from the source, and all existing lines are deleted and then re-created from
                    // the current detail rows.
                    if (info.Status == 0)
                    {
                        info.SaleNo = drbillNum["单据编号"].ToString();
                        info.Status = 0;
                        info.Type = "-";
                        info.BtypeId = Convert.ToString(drbillNum["单位系统编码"]);
                        if (info111 != null)
                        {
                            info.CustomerName = info111.Name;
                            info.CustomerInfo = info111.Address;
                            info.CustomerTelephone = info111.Telephone;
                            info.CustomerDutyNo = info111.DutyNo;
                            info.CustomerBankName = info111.BankName;
                            info.CustomerBank = info111.BankAccount;
                            info.ExtendField1 = info111.ExtendField1;
                        }
                        info.Payee = "";
                        info.Reviewer = "";
                        // Deleting by BillID before re-inserting keeps a re-synced bill from
                        // doubling its lines.
                        BLLFactory<BLL.GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID = '{0}' ", info.ID));


                        // Uses the same line mapping as new bills, except that the
                        // customer-specific product setting is not applied.
                        foreach (DataRow dr in newTable.Rows)
                        {
                            GarvoDex_ProductInfo productInfo = SynchroProductWithBill(dr["商品系统编码"].ToString());
                            GarvoDex_BillRelationInfo relationInfo = null;
                            relationInfo = new GarvoDex_BillRelationInfo();
                            relationInfo.ID = GenerateId();
                            relationInfo.BillID = info.ID;
                            if (productInfo != null)
                            {
                                relationInfo.ProductCode = productInfo.Code;

                               

                                relationInfo.ProductName = productInfo.Name.Replace(",", "");
                                relationInfo.ProductSku = productInfo.Sku.Replace(",", "");
                                if (newTable.Columns.Contains("商品单位") && !string.IsNullOrEmpty(dr["商品单位"].ToString()))
                                {
                                    relationInfo.ProductUnit = dr["商品单位"].ToString();
                                }
                                else
                                {
                                    relationInfo.ProductUnit = productInfo.Unit;
                                }
                                relationInfo.ProductDutyCode = productInfo.DutyCode;
                                relationInfo.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                                relationInfo.ExtendField3 = productInfo.ExtendField3;
                                relationInfo.ExtendField4 = productInfo.ExtendField4;
                                relationInfo.DutyPercent = string.IsNullOrEmpty(productInfo.ExtendField5) ? 0 : (string.IsNullOrEmpty(productInfo.ExtendField5.Replace("%", "")) ? 0 :
                               System.Convert.ToInt32(productInfo.ExtendField5.Replace("%", "").Split('.')[0]));
                                relationInfo.ExtendField6 = productInfo.ExtendField6;
                                relationInfo.ExtendField7 = productInfo.ExtendField7;
                                relationInfo.ExtendField8 = productInfo.ExtendField9;
                            }
                            else
                            {
                                continue; //当商品编码不存在时调过产品匹配表,不再导入数据
                            }
                            relationInfo.PtypeId = dr["商品系统编码"].ToString();
                            // The negation for BillType[3] matches the new-bill branch, so a
                            // rebuilt bill keeps the same signs as a newly created one.
                            if (billtype.Equals(BillType[3]))
                                relationInfo.ProductNum = -Convert.ToDecimal(dr["商品数量"]);
                            else
                                relationInfo.ProductNum = Convert.ToDecimal(dr["商品数量"]);
                            if (relationInfo.ProductNum == 0)
                            {
                                continue;
                            }

                            relationInfo.PriceInDuty = decimal.Parse(Convert.ToDecimal(dr["含税单价"]).ToString("N15"));
                            if (billtype.Equals(BillType[3]))
                                relationInfo.AmountInDuty = -decimal.Parse(Convert.ToDecimal(dr["含税金额"]).ToString("N2"));
                            else
                                relationInfo.AmountInDuty = decimal.Parse(Convert.ToDecimal(dr["含税金额"]).ToString("N2"));
                            if (relationInfo.PriceInDuty == 0)
                                relationInfo.ExtendField5 = "1";
                            relationInfo.CreateTime = DateTime.Now;

                            if (dr.Table.Columns.Contains("商品顺序"))
                            {
                                relationInfo.SortV = Convert.ToInt32(dr["商品顺序"]);
                            }
                            else
                            {
                                relationInfo.SortV = insertbillNumTemp;
                            }

                            billExtendField2 += relationInfo.ProductNum;
                            billExtendField3 += relationInfo.AmountInDuty;
                            // Same split as the new-bill branch. After negation, A=-113.00 at r=13
                            // gives AmountNoDuty -100 and DutyNum -13. With quantity -4, both unit
                            // prices stay positive at 25 and 28.25.
                            if (relationInfo.DutyPercent > 0)
                            {
                                decimal taxRatio = Convert.ToDecimal(relationInfo.DutyPercent) / 100;
                                decimal taxRatioResult = 1 + taxRatio;
                                relationInfo.DutyNum = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult * taxRatio, 15);
                                relationInfo.AmountNoDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult, 15);
                                relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);

                                relationInfo.PriceInDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / relationInfo.ProductNum, 15);
                                relationInfo.AmountInDuty = Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                decimal taxRatio = 0;
                                decimal taxRatioResult = 1 + taxRatio;
                                relationInfo.DutyNum = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult * taxRatio, 15);
                                relationInfo.AmountNoDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult, 15);
                                relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);

                                relationInfo.PriceInDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / relationInfo.ProductNum, 15);
                                relationInfo.AmountInDuty = Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                            }
                            BLLFactory<BLL.GarvoDex_BillRelation>.Instance.Insert(relationInfo);                       
                            insertbillNumTemp++;
                            
                            #region  计算进度条
                            int progress = Convert.ToInt32(portion * insertbillNumTemp);
                            worker.ReportProgress(progress);      //异步连接进度条
                            #endregion
                        }
                        // The header is updated after its lines and counted as modified.
                        // CreateTime and ExtendField14 keep their stored values.
                        info.ExtendField2 = billExtendField2.ToString();
                        info.ExtendField3 = billExtendField3.ToString();
                        info.ExtendField5 = drbillNum["备注"].ToString();
                        info.ExtendField12 = drbillNum["时间"].ToString();
                        if (readerExists(drbillNum, "分支机构名称"))
                        {
                            info.ExtendField9 = drbillNum["分支机构名称"].ToString();
                        }
                        else
                        {
                            info.ExtendField9 = "";
                        }
                        if (readerExists(drbillNum, "分支机构"))
                        {
                            info.ExtendField10 = drbillNum["分支机构"].ToString();
                        }
                        else
                        {
                            info.ExtendField10 = "";
                        }
                        if (readerExists(drbillNum, "经手人"))
                        {
                            info.ExtendField13 = drbillNum["经手人"].ToString();
                        }
                        BLLFactory<BLL.GarvoDex_Bill>.Instance.Update(info, info.ID);
                        modify++;
                    }
                }
            }
            // insertSumNum counts lines written for both new and rebuilt bills. Bills skipped for
            // a nonzero Status count in totalbillNum but in neither insertbillNum nor
            // modifybillNum.
            insertbillNum = insert;
            modifybillNum = modify;
            insertSumNum = insertbillNumTemp;
        }

        /// <summary>
        /// 生成Guid校验码
        /// </summary>
        /// <returns>Guid校验码</returns>
        private string GenerateId()
        {
            // Builds the ID from a new Guid. It multiplies each of the 16 bytes plus one, wrapping
            // within 64 bits under C#'s default unchecked arithmetic. It then subtracts the
            // current tick count and writes the result as lowercase hex. A negative result prints
            // in its 16-digit two's-complement form. Uniqueness rests on the Guid bytes and the
            // clock; the ID is not checked against stored IDs.
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
                i *= ((int)b + 1);
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }
        /// <summary>
        /// 将单据明细插入进去
        /// </summary>
        /// <param name="drs"></param>
        /// <param name="vchCode"></param>
        /// <param name="billId"></param>
        ///<param name="totalNum"></param>
        ///<param name="insertNum"></param>
        ///<param name="totalQty"></param>
        ///<param name="totalAmount"></param>
        public override void SynchroBillRelation(System.Data.DataRow[] drs, string vchCode, string billId,
            out int totalNum, out int insertNum, out decimal totalQty, out decimal totalAmount)
        {
            // Writes the given detail rows as lines of billId and returns counts and totals
            // through the out parameters. totalNum counts every row, and insertNum counts only the
            // rows written.
            totalQty = 0;
            totalAmount = 0;
            totalNum = 0;
            insertNum = 0;
            totalNum = drs.Count();
            GarvoDex_BillRelationInfo relationInfo = null;
            int insert = 0;
            foreach (DataRow dr in drs)
            {
                // Product lookup inserts or updates the local product, as in SynchroBill. The
                // customer-specific product setting is not consulted here, and an unresolved
                // product skips the row.
                GarvoDex_ProductInfo productInfo = SynchroProductWithBill(dr["商品系统编码"].ToString());
                relationInfo = new GarvoDex_BillRelationInfo();
                relationInfo.ID = GenerateId();
                relationInfo.BillID = billId;
                if (productInfo != null)
                {
                    relationInfo.ProductCode = productInfo.Code;
                    relationInfo.ProductName = productInfo.Name.Replace(",", "");
                    relationInfo.ProductSku = productInfo.Sku.Replace(",", "");
                    if (dr.Table.Columns.Contains("商品单位") && !string.IsNullOrEmpty(dr["商品单位"].ToString()))
                    {
                        relationInfo.ProductUnit = dr["商品单位"].ToString();
                    }
                    else
                    {
                        relationInfo.ProductUnit = productInfo.Unit;
                    }
                    relationInfo.ProductDutyCode = productInfo.DutyCode;
                    relationInfo.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                    relationInfo.ExtendField3 = productInfo.ExtendField3;
                    relationInfo.ExtendField4 = productInfo.ExtendField4;
                    relationInfo.DutyPercent = string.IsNullOrEmpty(productInfo.ExtendField5) ? 0 : (string.IsNullOrEmpty(productInfo.ExtendField5.Replace("%", "")) ? 0 :
                  System.Convert.ToInt32(productInfo.ExtendField5.Replace("%", "").Split('.')[0]));
                    relationInfo.ExtendField6 = productInfo.ExtendField6;
                    relationInfo.ExtendField7 = productInfo.ExtendField7;
                    relationInfo.ExtendField8 = productInfo.ExtendField9;
                }
                else
                {
                    continue; //当商品编码不存在时调过产品匹配表,不再导入数据
                }
                relationInfo.PtypeId = dr["商品系统编码"].ToString();
                // The sign rule for BillType[3] is the same as in SynchroBill.
                if (billtype.Equals(BillType[3]))
                    relationInfo.ProductNum = -Convert.ToDecimal(dr["商品数量"]);
                else
                    relationInfo.ProductNum = Convert.ToDecimal(dr["商品数量"]);
                if (relationInfo.ProductNum == 0)
                {
                    continue;
                }

                relationInfo.PriceInDuty = decimal.Parse(Convert.ToDecimal(dr["含税单价"]).ToString("N15"));
                if (billtype.Equals(BillType[3]))
                    relationInfo.AmountInDuty = -decimal.Parse(Convert.ToDecimal(dr["含税金额"]).ToString("N2"));
                else
                    relationInfo.AmountInDuty = decimal.Parse(Convert.ToDecimal(dr["含税金额"]).ToString("N2"));
                if (relationInfo.PriceInDuty == 0)
                    relationInfo.ExtendField5 = "1";
                relationInfo.CreateTime = DateTime.Now;

                if (dr.Table.Columns.Contains("商品顺序"))
                {
                    relationInfo.SortV = Convert.ToInt32(dr["商品顺序"]);
                }
                else
                {
                    // Without 商品顺序, the sort value is the number of lines written so far in this
                    // call, starting at 0.
                    relationInfo.SortV = insert;
                }
                // Totals take the amount as rounded to two places by the N2 step, and negated when
                // billtype matches BillType[3].
                totalQty += relationInfo.ProductNum;
                totalAmount += relationInfo.AmountInDuty;
                // Here the split uses the amount without a second rounding and leaves PriceInDuty
                // as read from the source. For example, A=226 at r=13 gives AmountNoDuty 200 and
                // DutyNum 26, and with quantity 2, PriceNoDuty is 100. Zero-quantity rows were
                // skipped above.
                if (relationInfo.DutyPercent > 0)
                {
                    decimal taxRatio = Convert.ToDecimal(relationInfo.DutyPercent) / 100;
                    decimal taxRatioResult = 1 + taxRatio;
                    relationInfo.DutyNum = Math.Round(relationInfo.AmountInDuty / taxRatioResult * taxRatio, 15);
                    relationInfo.AmountNoDuty = Math.Round(relationInfo.AmountInDuty / taxRatioResult, 15);
                    relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);
                }
                else
                {
                    decimal taxRatio = 0;
                    decimal taxRatioResult = 1 + taxRatio;
                    relationInfo.DutyNum = Math.Round(relationInfo.AmountInDuty / taxRatioResult * taxRatio, 15);
                    relationInfo.AmountNoDuty = Math.Round(relationInfo.AmountInDuty / taxRatioResult, 15);
                    relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);
                }
                BLLFactory<BLL.GarvoDex_BillRelation>.Instance.Insert(relationInfo);
                insert++;
            }
            insertNum = insert;
        }

        /// <summary>
        /// 同步客户数据
        /// </summary>
        /// <param name="btypeid">单位系统编码</param>
        private GarvoDex_CustomerInfo SynchroCustomerWithBill(string btypeid)
        {
            // Fetches one source customer with SQLB1_2, where {0} is btypeid, inserts or updates
            // it locally and returns the local record. It returns null when the query yields no
            // row. Only the first row is read.
            var pageGlobalControl = new PageGlobal();
            GlobalParameter mGlobal = pageGlobalControl.GetGlobalParameter();

            #region 插入或修改客户数据
            GarvoDex_CustomerInfo info = null;

            string sql = string.Format(Portal.gc.AccounBook.SQLB1_2, btypeid);
            DataSet ds = ExecQuery(sql);
            DataTableReader rdr = ds.CreateDataReader();
            info = null;

            // The alias map links entity property names to source column names. SetValue uses it
            // to fill ExtendField2 only when a mapped column is present.
            Dictionary<string, string> ColumnNameAlias = BLLFactory<GarvoDex_Customer>.Instance.GetColumnNameAlias();

            // With a Rec column in the result, the local match is by Rec. Otherwise it is by 单位编码.
            // The two branches otherwise set the same fields.
            if (readerExists(rdr, "Rec"))
            {
                if (rdr.Read())
                {
                    info = BLLFactory<GarvoDex_Customer>.Instance.FindByCloname("Rec", rdr["Rec"].ToString());
                    if (info == null)
                    {
                        info = new GarvoDex_CustomerInfo();
                        info.ID = GenerateId();
                        // Rec must convert to Int32. A new customer takes every field from the
                        // source, whatever the sync flags say.
                        info.Rec = Convert.ToInt32(rdr["Rec"]);
                        info.TypeId = rdr["单位系统编码"].ToString();
                        info.Code = rdr["单位编码"].ToString();
                        info.Name = rdr["客户开票名称"].ToString();
                        info.SimpleN = rdr["单位拼音码"].ToString();
                        info.DutyNo = rdr["税号"].ToString();
                        info.Address = rdr["地址"].ToString();
                        info.Telephone = rdr["电话"].ToString();
                        info.BankName = rdr["开户银行"].ToString();
                        info.BankAccount = rdr["银行账号"].ToString();
                        info.ExtendField1 = rdr["单位全名"].ToString();

                        info.CreateTime = System.DateTime.Now;


                        // Filled only when the alias map names a column for ExtendField2 and the
                        // query returned it. Otherwise the field keeps its default.
                        SetValue("ExtendField2", ref info, rdr, ColumnNameAlias);

                        

                        BLLFactory<BLL.GarvoDex_Customer>.Instance.Insert(info);

                    }
                    else
                    {
                        // TypeId always takes 单位系统编码. FlagEnableSyncBbaseinfo "1" refreshes the
                        // code, pinyin and full name. FlagEnableSyscCustomer "1" refreshes the
                        // invoice name and the tax, address, phone and bank fields. Any other flag
                        // value keeps those local values.
                        info.TypeId = rdr["单位系统编码"].ToString();

                        if (mGlobal.FlagEnableSyncBbaseinfo.Equals("1"))
                        {
                            info.Code = rdr["单位编码"].ToString();

                            info.SimpleN = rdr["单位拼音码"].ToString();

                            info.ExtendField1 = rdr["单位全名"].ToString();
                        }
                        if (mGlobal.FlagEnableSyscCustomer.Equals("1"))
                        {
                            info.DutyNo = rdr["税号"].ToString();
                            info.Address = rdr["地址"].ToString();
                            info.Telephone = rdr["电话"].ToString();
                            info.BankName = rdr["开户银行"].ToString();
                            info.BankAccount = rdr["银行账号"].ToString();
                            info.Name = rdr["客户开票名称"].ToString();
                        }

                        // ExtendField2 is refreshed on every update, whatever the two flags say.
                        SetValue("ExtendField2", ref info, rdr, ColumnNameAlias);

                        BLLFactory<BLL.GarvoDex_Customer>.Instance.Update(info, info.ID);
                    }
                }

            }
            else
            {
                // This branch matches by 单位编码, so source units sharing a code map to the same
                // local customer.
                if (rdr.Read())
                {
                    info = BLLFactory<BLL.GarvoDex_Customer>.Instance.FindByCode(rdr["单位编码"].ToString());
                    if (info == null)
                    {
                        info = new GarvoDex_CustomerInfo();
                        info.ID = GenerateId();
                        info.TypeId = rdr["单位系统编码"].ToString();
                        info.Code = rdr["单位编码"].ToString();
                        info.Name = rdr["客户开票名称"].ToString();
                        info.SimpleN = rdr["单位拼音码"].ToString();

                        info.DutyNo = rdr["税号"].ToString();
                        info.Address = rdr["地址"].ToString();
                        info.Telephone = rdr["电话"].ToString();
                        info.BankName = rdr["开户银行"].ToString();
                        info.BankAccount = rdr["银行账号"].ToString();
                        info.ExtendField1 = rdr["单位全名"].ToString();

                        info.CreateTime = System.DateTime.Now;


                        SetValue("ExtendField2", ref info, rdr, ColumnNameAlias);

                        BLLFactory<BLL.GarvoDex_Customer>.Instance.Insert(info);
                    }
                    else
                    {
                        info.TypeId = rdr["单位系统编码"].ToString();

                        if (mGlobal.FlagEnableSyncBbaseinfo.Equals("1"))
                        {
                            info.Code = rdr["单位编码"].ToString();

                            info.SimpleN = rdr["单位拼音码"].ToString();

                            info.ExtendField1 = rdr["单位全名"].ToString();

                        }
                        if (mGlobal.FlagEnableSyscCustomer.Equals("1"))
                        {
                            info.DutyNo = rdr["税号"].ToString();
                            info.Address = rdr["地址"].ToString();
                            info.Telephone = rdr["电话"].ToString();
                            info.BankName = rdr["开户银行"].ToString();
                            info.BankAccount = rdr["银行账号"].ToString();
                            info.Name = rdr["客户开票名称"].ToString();
                        }

                        SetValue("ExtendField2", ref info, rdr, ColumnNameAlias);

                        BLLFactory<BLL.GarvoDex_Customer>.Instance.Update(info, info.ID);
                    }
                }
            }

            #endregion
            return info;
        }
        /// <summary>
        /// Reads the settings row for one local customer and product ID pair, with single quotes
        /// doubled. Any exception, including a database error, returns null, which SynchroBill
        /// treats as having no setting.
        /// </summary>
        private IDictionary<string, object> GetKHSPKpInfo(string Cid, string Pid)
        {
            try
            {
                var sql = string.Format("SELECT * FROM GarvoDex_C_PKPinfoRation WHERE Cid='{0}' AND Pid='{1}' ",
                    (Cid ?? string.Empty).Replace("'", "''"), (Pid ?? string.Empty).Replace("'", "''"));
                var mParaHash = DbHelper.GetIHashObject(sql);
                return mParaHash;
            }
            catch
            {
                return null;
            }


        }


        /// <summary>
        /// 同步商品数据
        /// </summary>
        private GarvoDex_ProductInfo SynchroProductWithBill(string ptypeid)
        {
            // Fetches one source product with SQLC1_2, where {0} is ptypeid, inserts or updates it
            // locally and returns it. It returns null when no row comes back. The match is by Rec
            // when that column exists, otherwise by 商品编码.
            var pageGlobalControl = new PageGlobal();
            GlobalParameter mGlobal = pageGlobalControl.GetGlobalParameter();

            #region 插入或修改商品数据
            GarvoDex_ProductInfo info = null;
            string sql = string.Format(Portal.gc.AccounBook.SQLC1_2, ptypeid);
            DataSet ds = ExecQuery(sql);
            DataTableReader rdr = ds.CreateDataReader();
            info = null;

            // The alias map supplies the source columns for DutyCode and ExtendField5.
            // ExtendField5 is the rate text that SynchroBill later parses into DutyPercent.
            Dictionary<string, string> ColumnNameAlias = BLLFactory<GarvoDex_Product>.Instance.GetColumnNameAlias();

            if (readerExists(rdr, "Rec"))
            {
                if (rdr.Read())
                {

                    info = BLLFactory<GarvoDex_Product>.Instance.FindByCloname("Rec", rdr["Rec"].ToString());

                    // Commas are removed from the invoice name, full name, spec and model before
                    // storing, so 10,20 is stored as 1020.
                    string proName = rdr["商品开票名称"].ToString().Replace(",", "");
                    string proFullName = rdr["商品全名"].ToString().Replace(",", "");
                    string proGg = rdr["规格"].ToString().Replace(",", "");
                    string proXh = rdr["型号"].ToString().Replace(",", "");
                    if (info == null)
                    {
                        info = new GarvoDex_ProductInfo();
                        info.ID = GenerateId();
                        info.Rec = Convert.ToInt32(rdr["Rec"]);
                        info.TypeId = rdr["商品系统编码"].ToString();
                        info.Code = rdr["商品编码"].ToString();

                        // Names are limited by their byte count in Encoding.Default: 86 bytes when
                        // mGlobal.SystemType contains the given text, and 100 otherwise, using
                        // CutByteString. On a code page with two bytes per Chinese character, a
                        // 60-character name counts 120 bytes and is cut. Shorter names pass
                        // unchanged.
                        info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName
                            : System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                                    info.SimpleN = rdr["商品拼音码"].ToString();
                                    // Spec and model are limited to 40 bytes in the same way.
                                    info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;
                                    info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;
                                    info.Unit = rdr["基本单位"].ToString();
                        info.ExtendField1 = proFullName;

                        info.CreateTime = System.DateTime.Now;

                        info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;

                        // 分类编号 is kept in ExtendField6. DutyCode and ExtendField5 come through the
                        // alias map and keep their defaults when no mapped column is returned.
                        info.ExtendField6 = rdr["分类编号"].ToString();

                        SetValue("DutyCode", ref info, rdr, ColumnNameAlias);
                        SetValue("ExtendField5", ref info, rdr, ColumnNameAlias);
                        
                        BLLFactory<BLL.GarvoDex_Product>.Instance.Insert(info);
                        
                    }
                    else
                    {
                        // An update always refreshes TypeId. FlagEnableSyncPbaseinfo covers code,
                        // full name, unit, category and pinyin, while the name, spec and model
                        // each have their own flag, with the same byte limits as for inserts.
                        // DutyCode and ExtendField5 follow the alias map every time.
                        info.TypeId = rdr["商品系统编码"].ToString();

                        if (mGlobal.FlagEnableSyncPbaseinfo.Equals("1"))
                        {
                            info.Code = rdr["商品编码"].ToString();
                            info.ExtendField1 = proFullName;
                            info.Unit = rdr["基本单位"].ToString();
                            info.ExtendField6 = rdr["分类编号"].ToString();
                            info.SimpleN = rdr["商品拼音码"].ToString();
                        }
                        // Each flag is compared with the text "1", so any other value, including
                        // empty text, keeps the local value.
                        if (mGlobal.FlagEnableSyncProductName.Equals("1"))
                        {
                            info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName
                                : System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                        }
                        if (mGlobal.FlagEnableSyncSku.Equals("1"))
                        {
                            info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;

                        }
                        if (mGlobal.FlagEnableSyncType.Equals("1"))
                        {
                            info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;
                        }

                        SetValue("DutyCode", ref info, rdr, ColumnNameAlias);
                        SetValue("ExtendField5", ref info, rdr, ColumnNameAlias);

                        BLLFactory<BLL.GarvoDex_Product>.Instance.Update(info, info.ID);
                        
                    }
                }
            }
            else
            {
                if (rdr.Read())
                {


                    // The code branch mirrors the Rec branch. Source products sharing a 商品编码
                    // resolve to one local product, whose fields take the values from the last
                    // such row processed.
                    info = BLLFactory<GarvoDex_Product>.Instance.FindByCode(rdr["商品编码"].ToString());
                    string proName = rdr["商品开票名称"].ToString().Replace(",", "");
                    string proFullName = rdr["商品全名"].ToString().Replace(",", "");
                    string proGg = rdr["规格"].ToString().Replace(",", "");
                    string proXh = rdr["型号"].ToString().Replace(",", "");
                    if (info == null)
                    {
                        info = new GarvoDex_ProductInfo();
                        info.ID = GenerateId();
                        info.TypeId = rdr["商品系统编码"].ToString();
                        info.Code = rdr["商品编码"].ToString();
                        info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName
                            : System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                        info.SimpleN = rdr["商品拼音码"].ToString();
                        info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;
                        info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;
                        info.Unit = rdr["基本单位"].ToString();
                        info.ExtendField1 = proFullName;
                        info.CreateTime = System.DateTime.Now;
                        info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;
                        info.ExtendField6 = rdr["分类编号"].ToString();
                        SetValue("DutyCode", ref info, rdr, ColumnNameAlias);
                        SetValue("ExtendField5", ref info, rdr, ColumnNameAlias);

                        BLLFactory<GarvoDex_Product>.Instance.Insert(info);
                       
                    }
                    else
                    {
                        info.TypeId = rdr["商品系统编码"].ToString();

                        if (mGlobal.FlagEnableSyncPbaseinfo.Equals("1"))
                        {
                            info.Code = rdr["商品编码"].ToString();
                            info.ExtendField1 = proFullName;
                            info.Unit = rdr["基本单位"].ToString();
                            info.ExtendField6 = rdr["分类编号"].ToString();
                            info.SimpleN = rdr["商品拼音码"].ToString();
                        }
                        if (mGlobal.FlagEnableSyncProductName.Equals("1"))
                        {
                            info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName
                                : System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                        }
                        if (mGlobal.FlagEnableSyncSku.Equals("1"))
                        {
                            info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;
                        }
                        if (mGlobal.FlagEnableSyncType.Equals("1"))
                        {
                            info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;
                        }

                        SetValue("DutyCode", ref info, rdr, ColumnNameAlias);
                        SetValue("ExtendField5", ref info, rdr, ColumnNameAlias);

                      
                        BLLFactory<GarvoDex_Product>.Instance.Update(info, info.ID);
                      
                    }
                }
            }

            #endregion
            return info;
        }

        public override void SynExcelBill(DataTable dt, string SynExcelBill, BackgroundWorker worker, out int billNum, out int insertbillNum, out int failbillNum,
            out int totalNum, out int insertNum, out int failNum, out DataTable newdt)
        {
            // newdt is the same object as dt, so the result messages are written into the caller's
            // table and returned through the out parameter.
            newdt = dt;
            int insertbillNumTemp = 0;   //成功导入的单据数量
            int failbillNumTemp = 0;      //失败的单据数量
            int failNumTemp = 0;          //失败的明细数量
            #region 导入明细表

            // The result column is added when missing, or cleared when present, so messages from a
            // previous run don't remain. Rows of a bill that succeeds get 导入成功 at the end.
            if (!newdt.Columns.Contains("导入结果信息"))
                newdt.Columns.Add("导入结果信息", System.Type.GetType("System.String"));
            else
            {
                for (int i = 0; i < newdt.Rows.Count; i++)
                {
                    newdt.Rows[i]["导入结果信息"] = "";
                }

            }
            #endregion

            #region 导入单据主表

            // Bills are processed once per distinct 单据编号. totalNum counts every sheet row and is
            // the base for per-line progress.
            DataView dtViewBillNum = new DataView(dt);                       //用于计算导入多少张单据的DatatView 统计DataTable的行数
            
            DataTable dtNewTableBillNum = dtViewBillNum.ToTable(true, new string[] { "单据编号" });
            // The distinct list includes a blank number when some rows lack one; that value is
            // handled as one failed bill below.
            billNum = dtNewTableBillNum.Rows.Count;                         //获得单据的数量
            totalNum = dt.Rows.Count;                                       //获得单据明细的数量

            //进度条
            double portion = 1;
            if (totalNum > 0)
                portion = 100 * (double)(1 / (double)totalNum);     //计算进度


            decimal taxRatioResult = 0;                         //含税计算金额
            int insert = 0;
            int insertNumTemp = 0;
            

            GarvoDex_BillInfo info = null;


            for (int lineNum = 0; lineNum < dtNewTableBillNum.Rows.Count; lineNum++)
            {
                var pageGlobalControl = new PageGlobal();
                GlobalParameter mGlobal = pageGlobalControl.GetGlobalParameter();
                // failureLog is reset for each bill. Any non-empty value after the line loop fails
                // the whole bill.
                string failureLog = "";
                // All sheet rows with this number are handled together as one bill, and their
                // order in the sheet gives the line order.
                DataRow[] rowsSaleBill = dt.Select("单据编号 ='" + dtNewTableBillNum.Rows[lineNum]["单据编号"]?.ToString().Replace("'", "''") + "'");

                string DNo = dtNewTableBillNum.Rows[lineNum]["单据编号"].ToString();

                // A blank bill number marks each of its rows as failed, counts one failed bill,
                // and counts all those rows as failed lines.
                if (dtNewTableBillNum.Rows[lineNum]["单据编号"] == DBNull.Value || string.IsNullOrWhiteSpace(dtNewTableBillNum.Rows[lineNum]["单据编号"].ToString()))
                {
                    for (int dr1Line = 0; dr1Line < rowsSaleBill.Length; dr1Line++)
                    {
                        // IndexOf locates the row in newdt. This works because newdt is dt and the
                        // selected rows belong to that table.
                        int rowNum = newdt.Rows.IndexOf(rowsSaleBill[dr1Line]);
                        newdt.Rows[rowNum]["导入结果信息"] = "导入失败：必填项单据编号为空";
                        failNumTemp++;
                    }
                    failbillNumTemp++;
                    continue;
                }

                if (rowsSaleBill == null || rowsSaleBill.Length == 0)
                {
                    continue;

                }

                // Only the first row's customer code is checked and used. A blank code fails the
                // bill and writes a message on that first row only, but counts all its rows as
                // failed lines.
                if (string.IsNullOrEmpty(rowsSaleBill[0]["客户编码*"].ToString()) )    //客户编码为空
                {
                    int rowNum = newdt.Rows.IndexOf(rowsSaleBill[0]);
                    newdt.Rows[rowNum]["导入结果信息"] = "导入失败：客户编码为空,";
                    failbillNumTemp++;
                    failNumTemp += rowsSaleBill.Length;
                    continue;
                }
                GarvoDex_CustomerInfo customerInfo = null;
               // The customer is inserted or updated from the first row's columns, by code, before
               // the bill is looked up, so this happens even if the bill fails later.
               customerInfo = SynExcelCustomerWithBill(rowsSaleBill[0]["客户编码*"].ToString(), rowsSaleBill);  //往单据表中插入/修改数据获取这个客户信息


                // An existing bill with the same number is rewritten below and its Status reset to
                // 0. Unlike SynchroBill, this does not depend on its current Status.
                info = BLLFactory<BLL.GarvoDex_Bill>.Instance.FindBySaleNo(dtNewTableBillNum.Rows[lineNum]["单据编号"].ToString());
                if (info == null)            //说明表中没有这个单据 (跟进单据编号判断)
                {
                    info = new GarvoDex_BillInfo();
                    info.ID = GenerateId();
                    info.SaleNo = rowsSaleBill[0]["单据编号"].ToString().Trim();
                    info.Status = 0;
                    info.Type = "-";
                    info.BtypeId = customerInfo.TypeId;
                    if (customerInfo != null)
                    {
                        info.CustomerName = customerInfo.Name;
                        info.CustomerInfo = customerInfo.Address;
                        info.CustomerTelephone = customerInfo.Telephone;
                        info.CustomerDutyNo = customerInfo.DutyNo;
                        info.CustomerBankName = customerInfo.BankName;
                        info.CustomerBank = customerInfo.BankAccount;
                        info.ExtendField1 = customerInfo.ExtendField1;
                    }
                    info.Payee = "";
                    info.Reviewer = "";
                    info.CreateTime = DateTime.Now;

                    decimal newBillSaleAmount = 0;                  //单据主表金额
                    decimal newBillQty = 0;                         //单据主表数量
                    GarvoDex_BillRelationInfo relationInfo = null;


                    newBillSaleAmount = 0;
                    newBillQty = 0;
                    // insertProductNum stays 0 for a new bill. Every line therefore takes the
                    // first branch below and is built from sheet values, even when a local product
                    // exists.
                    int insertProductNum = 0;


                    for (int lineNo = 0; lineNo < rowsSaleBill.Length; lineNo++)
                    {
                        int rowNum = newdt.Rows.IndexOf(rowsSaleBill[lineNo]);


                        // The required columns are product code, quantity, tax-inclusive amount
                        // and integer rate. A blank one marks the row and fails the whole bill
                        // through failureLog, while later rows are still processed.
                        if (string.IsNullOrEmpty(rowsSaleBill[lineNo]["商品编码*"].ToString()) ||
                            string.IsNullOrEmpty(rowsSaleBill[lineNo]["商品数量*"].ToString()) || string.IsNullOrEmpty(rowsSaleBill[lineNo]["含税金额*"].ToString())
                            || string.IsNullOrEmpty(rowsSaleBill[lineNo]["税率*（整数）"].ToString())) //如果必转项为空(商品编码/商品数量，含税金额)进行文本备注
                        {
                            failureLog = "导入失败：必填项信息为空,";
                            newdt.Rows[rowNum]["导入结果信息"] = "导入失败：必填项信息为空,";
                            continue;
                        }

                        try                                                                          //因为商品编码和对应的商品编码名称要保持一致因此导入数据库时用直接读取进行操作
                        {
                            // Each line first inserts or updates the local product from the sheet.
                            // This happens even if the bill later fails, so product data can
                            // change without the bill being stored.
                            GarvoDex_ProductInfo productInfo = SynExcelProductWithBill(rowsSaleBill[lineNo]["商品编码*"].ToString(), rowsSaleBill[lineNo]);
                            
                            if (insertProductNum == 0 || productInfo == null)
                            {
                                relationInfo = new GarvoDex_BillRelationInfo();
                                relationInfo.ID = GenerateId();
                                relationInfo.BillID = info.ID;
                                relationInfo.PtypeId = "";
                                relationInfo.ProductCode = System.Convert.ToString(rowsSaleBill[lineNo]["商品编码*"]);
                                relationInfo.ProductName = System.Convert.ToString(rowsSaleBill[lineNo]["商品全名"]).Replace(",", "");
                                relationInfo.ExtendField1 = System.Convert.ToString(rowsSaleBill[lineNo]["商品全名"]).Replace(",", "");
                                relationInfo.ProductSku = System.Convert.ToString(rowsSaleBill[lineNo]["规格"]).Replace(",", "");
                                relationInfo.ExtendField4=System.Convert.ToString(rowsSaleBill[lineNo]["型号"]).Replace(",", "");
                                relationInfo.ProductUnit = System.Convert.ToString(rowsSaleBill[lineNo]["基本单位"]);
                                relationInfo.ProductUnit = System.Convert.ToString(rowsSaleBill[lineNo]["基本单位"]);
                                relationInfo.ProductNum = System.Convert.ToDecimal(rowsSaleBill[lineNo]["商品数量*"]);
                                // A blank unit price reads as 0. If amount and quantity are both
                                // nonzero, it then becomes amount divided by quantity, so 113 over
                                // 4 gives 28.25.
                                relationInfo.PriceInDuty = string.IsNullOrEmpty(System.Convert.ToString(rowsSaleBill[lineNo]["含税单价"])) == true ? 0 : System.Convert.ToDecimal(rowsSaleBill[lineNo]["含税单价"]);
                                relationInfo.AmountInDuty = System.Convert.ToDecimal(rowsSaleBill[lineNo]["含税金额*"]);
                                relationInfo.DutyPercent = System.Convert.ToInt32(rowsSaleBill[lineNo]["税率*（整数）"]);
                                relationInfo.ExtendField3 = System.Convert.ToString(rowsSaleBill[lineNo]["税收编码名称"]);
                                relationInfo.ProductDutyCode = System.Convert.ToString(rowsSaleBill[lineNo]["税收编码"]);
                                // When the sheet lacks either the tax code or its name, both are
                                // taken from the product, so the code and name stay a pair.
                                if(string.IsNullOrEmpty(relationInfo.ProductDutyCode)|| string.IsNullOrEmpty(relationInfo.ExtendField3))
                                {
                                    relationInfo.ProductDutyCode = productInfo.DutyCode;
                                    relationInfo.ExtendField3 = productInfo.ExtendField3;
                                }
                                if (relationInfo.AmountInDuty != 0 && relationInfo.ProductNum != 0 && relationInfo.PriceInDuty == 0)
                                    relationInfo.PriceInDuty = relationInfo.AmountInDuty / relationInfo.ProductNum;
                                relationInfo.CreateTime = DateTime.Now;
                                relationInfo.ExtendField7 = productInfo.ExtendField7;
                                relationInfo.ExtendField8 = productInfo.ExtendField9;
                                // SortV numbers the lines of this bill from 1 in sheet order,
                                // counting the rows that failed validation as well.
                                relationInfo.SortV = lineNo + 1;
                                // A zero price flags ExtendField5 on the line.
                                if (relationInfo.PriceInDuty == 0)
                                    relationInfo.ExtendField5 = "1";
                                newBillQty += relationInfo.ProductNum;
                                newBillSaleAmount += relationInfo.AmountInDuty;
                                // Same split as SynchroBill. Amount 56.5, quantity 5 and rate 13
                                // give PriceInDuty 11.3, AmountNoDuty 50, DutyNum 6.5 and
                                // PriceNoDuty 10. A zero quantity throws in the division and is
                                // reported by the catch below as a product error.
                                if (relationInfo.DutyPercent > 0)
                                {
                                    decimal taxRatio = Convert.ToDecimal(relationInfo.DutyPercent) / 100;
                                    taxRatioResult =1+ taxRatio;
                                    relationInfo.PriceInDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / relationInfo.ProductNum, 15);
                                    relationInfo.DutyNum = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult * taxRatio, 15);
                                    relationInfo.AmountNoDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult, 15);
                                    relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);
                                    relationInfo.AmountInDuty = Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero);

                                }
                                else
                                {
                                    decimal taxRatio = 0;
                                    taxRatioResult =1+ taxRatio;
                                    relationInfo.PriceInDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / relationInfo.ProductNum, 15);
                                    relationInfo.DutyNum = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult * taxRatio, 15);
                                    relationInfo.AmountNoDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult, 15);
                                    relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);
                                    relationInfo.AmountInDuty = Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                                }
                                BLLFactory<BLL.GarvoDex_BillRelation>.Instance.Insert(relationInfo);
                            }
                            else
                            {
                                relationInfo = new GarvoDex_BillRelationInfo();
                                relationInfo = BLLFactory<BLL.GarvoDex_BillRelation>.Instance.FindByID(info.ID, System.Convert.ToString(rowsSaleBill[lineNo]["商品编码*"]));
                                relationInfo.PtypeId = "";
                                relationInfo.ProductCode = productInfo.Code;
                                relationInfo.ProductName = productInfo.Name.Replace(",", "");
                                relationInfo.ProductSku = productInfo.Sku.Replace(",", "");
                                relationInfo.ExtendField4 = productInfo.ExtendField4;
                                relationInfo.ProductUnit = productInfo.Unit;
                                relationInfo.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                                relationInfo.ProductDutyCode = productInfo.DutyCode;
                                relationInfo.ExtendField3 = productInfo.ExtendField3;
                                relationInfo.ProductNum = System.Convert.ToDecimal(rowsSaleBill[lineNo]["商品数量*"]);
                                relationInfo.PriceInDuty = string.IsNullOrEmpty(System.Convert.ToString(rowsSaleBill[lineNo]["含税单价"])) == true ? 0 : System.Convert.ToDecimal(rowsSaleBill[lineNo]["含税单价"]);
                                relationInfo.AmountInDuty = System.Convert.ToDecimal(rowsSaleBill[lineNo]["含税金额*"]);
                                relationInfo.DutyPercent = System.Convert.ToInt32(rowsSaleBill[lineNo]["税率*（整数）"]);
                                if (relationInfo.AmountInDuty != 0 && relationInfo.ProductNum != 0 && relationInfo.PriceInDuty == 0)
                                    relationInfo.PriceInDuty = relationInfo.AmountInDuty / relationInfo.ProductNum;
                                info.CreateTime = DateTime.Now;
                                info.ExtendField7 = productInfo.ExtendField7;
                                info.ExtendField8 = productInfo.ExtendField9;
                                relationInfo.SortV = lineNo + 1;
                                if (relationInfo.PriceInDuty == 0)
                                    relationInfo.ExtendField5 = "1";
                                newBillQty += relationInfo.ProductNum;
                                newBillSaleAmount += relationInfo.AmountInDuty;
                                if (relationInfo.DutyPercent > 0)
                                {
                                    decimal taxRatio = Convert.ToDecimal(relationInfo.DutyPercent)/100;
                                    taxRatioResult =1+ taxRatio;
                                    relationInfo.PriceInDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / relationInfo.ProductNum, 15);
                                    relationInfo.DutyNum = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult * taxRatio, 15);
                                    relationInfo.AmountNoDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult, 15);
                                    relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);
                                    relationInfo.AmountInDuty = Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero);

                                }
                                else
                                {
                                    decimal taxRatio = 0;
                                    taxRatioResult =1+ taxRatio;
                                    relationInfo.PriceInDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / relationInfo.ProductNum, 15);
                                    relationInfo.DutyNum = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult * taxRatio, 15);
                                    relationInfo.AmountNoDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult, 15);
                                    relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);
                                    relationInfo.AmountInDuty = Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                                }
                                BLLFactory<BLL.GarvoDex_BillRelation>.Instance.Update(relationInfo, info.ID);
                            }
                            // Progress counts the lines that passed validation and did not throw.
                            // For example, 20 sheet rows give 5 percent per line.
                            insertNumTemp++;
                            #region 进度条
                            int progress = Convert.ToInt32(portion * insertNumTemp);
                            worker.ReportProgress(progress);      //异步连接进度条
                            #endregion
                        }
                        catch (Exception)
                        {
                            // Any exception while building or saving a line fails that row, naming
                            // the ProductName of relationInfo when it is set, and fails the bill
                            // through failureLog.
                            failureLog = "导入失败：商品" + relationInfo?.ProductName + "信息有误";
                            newdt.Rows[rowNum]["导入结果信息"] = failureLog;
                            continue;
                        }

                    }

                    // A failed new bill is never inserted, and the lines already saved are
                    // deleted by its bill ID. All its rows count as failed lines,
                    // including those that succeeded.
                    if (!string.IsNullOrEmpty(failureLog))
                    {
                        failbillNumTemp++;
                        failNumTemp += rowsSaleBill.Length;
                        BLLFactory<BLL.GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID = '{0}' ", info.ID));
                    }
                    else
                    {
                        // Only when every line succeeded are all rows marked 导入成功. The header is
                        // then inserted after its lines, with totals and the importing user.
                        for (int dr1Line = 0; dr1Line < rowsSaleBill.Length; dr1Line++)
                        {
                            int rowNum = newdt.Rows.IndexOf(rowsSaleBill[dr1Line]);
                            newdt.Rows[rowNum]["导入结果信息"] = "导入成功";
                        }
                        info.ExtendField2 = newBillQty.ToString();
                        info.ExtendField3 = newBillSaleAmount.ToString();
                        info.ExtendField14 = Portal.gc.UserName;
                        BLLFactory<BLL.GarvoDex_Bill>.Instance.Insert(info);
                        insert++;
                    }
                }
                else                            //说明表中存在(因为仅对保存好的数据进行修改因此要先确定数据是不是确定无误的或者只保存状态的)
                {
                    // For an existing bill, the header fields and customer data are overwritten
                    // and Status is reset to 0. The ID is kept so the bill's stored lines can be
                    // found.
                    info.Type = info.Type + lineNum.ToString();
                    info.ID = info.ID;
                    info.SaleNo = rowsSaleBill[0]["单据编号"].ToString().Trim();
                    info.Status = 0;
                    info.Type = "-";
                    info.BtypeId = customerInfo.TypeId;
                    if (customerInfo != null)
                    {
                        info.CustomerName = customerInfo.Name;
                        info.CustomerInfo = customerInfo.Address;
                        info.CustomerTelephone = customerInfo.Telephone;
                        info.CustomerDutyNo = customerInfo.DutyNo;
                        info.CustomerBankName = customerInfo.BankName;
                        info.CustomerBank = customerInfo.BankAccount;
                        info.ExtendField1 = customerInfo.ExtendField1;
                    }
                    info.Payee = "";
                    info.Reviewer = "";
                    info.CreateTime = DateTime.Now;

                    decimal newBillSaleAmount = 0;                  //单据主表金额
                    decimal newBillQty = 0;                         //单据主表数量
                    GarvoDex_BillRelationInfo relationInfo = null;

                    newBillSaleAmount = 0;
                    newBillQty = 0;
                    // insertProductNum is 1 here, so whether a line is created or refreshed
                    // depends only on whether its product resolves.
                    int insertProductNum = 1;


                    for (int lineNo = 0; lineNo < rowsSaleBill.Length; lineNo++)
                    {
                        int rowNum = newdt.Rows.IndexOf(rowsSaleBill[lineNo]);
                        if (string.IsNullOrEmpty(rowsSaleBill[lineNo]["商品编码*"].ToString()) || string.IsNullOrEmpty(rowsSaleBill[lineNo]["商品数量*"].ToString()) || string.IsNullOrEmpty(rowsSaleBill[lineNo]["含税金额*"].ToString())
                            || string.IsNullOrEmpty(rowsSaleBill[lineNo]["税率*（整数）"].ToString())) //如果必转项为空(商品编码/商品数量，含税金额)进行文本备注
                        {
                            failureLog = "导入失败：必填项信息为空,";
                            newdt.Rows[rowNum]["导入结果信息"] = "导入失败：必填项信息为空,";
                            continue;

                        }

                        try                                                                          //因为商品编码和对应的商品编码名称要保持一致因此导入数据库时用直接读取进行操作
                        {
                            string maxPtypeId = BLLFactory<GarvoDex_Product>.Instance.FindMaxByTypeId();

                            // The product is inserted or updated from this sheet row before the
                            // line is touched, as for new bills.
                            GarvoDex_ProductInfo productInfo = SynExcelProductWithBill(rowsSaleBill[lineNo]["商品编码*"].ToString(), rowsSaleBill[lineNo]);
                            if (insertProductNum == 0 || productInfo == null)
                            {
                                relationInfo = new GarvoDex_BillRelationInfo();
                                relationInfo.ID = GenerateId();
                                relationInfo.BillID = info.ID;
                                relationInfo.PtypeId = "";
                                relationInfo.ProductCode = System.Convert.ToString(rowsSaleBill[lineNo]["商品编码*"]);
                                relationInfo.ProductName = System.Convert.ToString(rowsSaleBill[lineNo]["商品全名"]).Replace(",", "");
                                relationInfo.ExtendField1 = System.Convert.ToString(rowsSaleBill[lineNo]["商品全名"]).Replace(",", "");
                                relationInfo.ProductSku = System.Convert.ToString(rowsSaleBill[lineNo]["规格"]).Replace(",", "");
                                relationInfo.ExtendField4 = System.Convert.ToString(rowsSaleBill[lineNo]["型号"]).Replace(",", "");
                                relationInfo.ProductUnit = System.Convert.ToString(rowsSaleBill[lineNo]["基本单位"]);
                                relationInfo.ProductUnit = System.Convert.ToString(rowsSaleBill[lineNo]["基本单位"]);
                                relationInfo.ProductNum = System.Convert.ToDecimal(rowsSaleBill[lineNo]["商品数量*"]);
                                relationInfo.PriceInDuty = string.IsNullOrEmpty(System.Convert.ToString(rowsSaleBill[lineNo]["含税单价"])) == true ? 0 : System.Convert.ToDecimal(rowsSaleBill[lineNo]["含税单价"]);
                                relationInfo.AmountInDuty = System.Convert.ToDecimal(rowsSaleBill[lineNo]["含税金额*"]);
                                relationInfo.DutyPercent = System.Convert.ToInt32(rowsSaleBill[lineNo]["税率*（整数）"]);
                                relationInfo.ExtendField3 = System.Convert.ToString(rowsSaleBill[lineNo]["税收编码名称"]);
                                relationInfo.ProductDutyCode = System.Convert.ToString(rowsSaleBill[lineNo]["税收编码"]);
                                if (string.IsNullOrEmpty(relationInfo.ProductDutyCode) || string.IsNullOrEmpty(relationInfo.ExtendField3))
                                {
                                    relationInfo.ProductDutyCode = productInfo.DutyCode;
                                    relationInfo.ExtendField3 = productInfo.ExtendField3;
                                }
                                if (relationInfo.AmountInDuty != 0 && relationInfo.ProductNum != 0 && relationInfo.PriceInDuty == 0)
                                    relationInfo.PriceInDuty = relationInfo.AmountInDuty / relationInfo.ProductNum;
                                relationInfo.CreateTime = DateTime.Now;
                                relationInfo.ExtendField7 = productInfo.ExtendField7;
                                relationInfo.ExtendField8 = productInfo.ExtendField9;
                                // In this branch SortV is the running count of lines processed in
                                // the whole import, not the line's position within the bill.
                                relationInfo.SortV = insertNumTemp;
                                if (relationInfo.PriceInDuty == 0)
                                    relationInfo.ExtendField5 = "1";
                                newBillQty += relationInfo.ProductNum;
                                newBillSaleAmount += relationInfo.AmountInDuty;
                                if (relationInfo.DutyPercent > 0)
                                {
                                    decimal taxRatio = Convert.ToDecimal(relationInfo.DutyPercent) / 100;
                                    taxRatioResult =1+ taxRatio;
                                    relationInfo.PriceInDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / relationInfo.ProductNum, 15);
                                    relationInfo.DutyNum = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult * taxRatio, 15);
                                    relationInfo.AmountNoDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult, 15);
                                    relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);
                                    relationInfo.AmountInDuty = Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero);

                                }
                                else
                                {
                                    decimal taxRatio = 0;
                                    taxRatioResult =1+ taxRatio;
                                    relationInfo.PriceInDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / relationInfo.ProductNum, 15);
                                    relationInfo.DutyNum = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult * taxRatio, 15);
                                    relationInfo.AmountNoDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult, 15);
                                    relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);
                                    relationInfo.AmountInDuty = Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                                }
                                BLLFactory<BLL.GarvoDex_BillRelation>.Instance.Insert(relationInfo);
                            }
                            else
                            {
                                relationInfo = new GarvoDex_BillRelationInfo();
                                // The stored line is found by bill ID and product code. The same
                                // code appearing twice in one bill refreshes one line twice, and
                                // stored lines whose code is no longer on the sheet remain.
                                relationInfo = BLLFactory<BLL.GarvoDex_BillRelation>.Instance.FindByID(info.ID, System.Convert.ToString(rowsSaleBill[lineNo]["商品编码*"]));
                                relationInfo.PtypeId = "";
                                relationInfo.ProductCode = productInfo.Code;
                                relationInfo.ProductName = productInfo.Name.Replace(",", "");
                                relationInfo.ProductSku = productInfo.Sku.Replace(",", "");
                                relationInfo.ExtendField4 = productInfo.ExtendField4;
                                relationInfo.ProductUnit = productInfo.Unit;
                                relationInfo.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                                relationInfo.ProductDutyCode = productInfo.DutyCode;
                                relationInfo.ExtendField3 = productInfo.ExtendField3;
                                relationInfo.ProductNum = System.Convert.ToDecimal(rowsSaleBill[lineNo]["商品数量*"]);
                                relationInfo.PriceInDuty = string.IsNullOrEmpty(System.Convert.ToString(rowsSaleBill[lineNo]["含税单价"])) == true ? 0 : System.Convert.ToDecimal(rowsSaleBill[lineNo]["含税单价"]);
                                relationInfo.AmountInDuty = System.Convert.ToDecimal(rowsSaleBill[lineNo]["含税金额*"]);
                                relationInfo.DutyPercent = System.Convert.ToInt32(rowsSaleBill[lineNo]["税率*（整数）"]);
                                if (relationInfo.AmountInDuty != 0 && relationInfo.ProductNum != 0 && relationInfo.PriceInDuty == 0)
                                    relationInfo.PriceInDuty = relationInfo.AmountInDuty / relationInfo.ProductNum;
                                // Here CreateTime goes to the header, and the product's
                                // ExtendField7 and ExtendField9 go to the line's ExtendField7
                                // and ExtendField8.
                                info.CreateTime = DateTime.Now;
                                relationInfo.ExtendField7 = productInfo.ExtendField7;
                                relationInfo.ExtendField8 = productInfo.ExtendField9;
                                relationInfo.SortV = insertNumTemp;
                                if (relationInfo.PriceInDuty == 0)
                                    relationInfo.ExtendField5 = "1";
                                // Totals add the amount as read from the sheet, before the
                                // two-decimal rounding at the end of the split.
                                newBillQty += relationInfo.ProductNum;
                                newBillSaleAmount += relationInfo.AmountInDuty;
                                if (relationInfo.DutyPercent > 0)
                                {
                                    decimal taxRatio = Convert.ToDecimal(relationInfo.DutyPercent)/100;
                                    taxRatioResult =1+ taxRatio;
                                    relationInfo.PriceInDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / relationInfo.ProductNum, 15);
                                    relationInfo.DutyNum = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult * taxRatio, 15);
                                    relationInfo.AmountNoDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult, 15);
                                    relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);
                                    relationInfo.AmountInDuty = Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero);

                                }
                                else
                                {
                                    decimal taxRatio = 0;
                                    taxRatioResult =1+ taxRatio;
                                    relationInfo.PriceInDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / relationInfo.ProductNum, 15);
                                    relationInfo.DutyNum = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult * taxRatio, 15);
                                    relationInfo.AmountNoDuty = Math.Round(Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero) / taxRatioResult, 15);
                                    relationInfo.PriceNoDuty = Math.Round(relationInfo.AmountNoDuty / relationInfo.ProductNum, 15);
                                    relationInfo.AmountInDuty = Math.Round(relationInfo.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                                }
                                BLLFactory<BLL.GarvoDex_BillRelation>.Instance.Update(relationInfo, relationInfo.ID);
                            }
                            insertNumTemp++;
                            #region 进度条
                            int progress = Convert.ToInt32(portion * insertNumTemp);
                            worker.ReportProgress(progress);      //异步连接进度条
                            #endregion
                        }
                        catch (Exception)
                        {
                            failureLog = "导入失败：商品" + relationInfo?.ProductName + "信息有误";
                            newdt.Rows[rowNum]["导入结果信息"] = failureLog;
                            continue;
                        }
                    }

                    // A failed existing bill calls Delete with its ID, and its header is neither
                    // updated nor counted as inserted.
                    if (!string.IsNullOrEmpty(failureLog))
                    {
                        failbillNumTemp++;
                        failNumTemp += rowsSaleBill.Length;
                        BLLFactory<BLL.GarvoDex_BillRelation>.Instance.Delete(info.ID);
                    }
                    else
                    {
                        for (int dr1Line = 0; dr1Line < rowsSaleBill.Length; dr1Line++)
                        {
                            int rowNum = newdt.Rows.IndexOf(rowsSaleBill[dr1Line]);
                            newdt.Rows[rowNum]["导入结果信息"] = "导入成功";
                        }
                        info.ExtendField2 = newBillQty.ToString();
                        info.ExtendField3 = newBillSaleAmount.ToString();
                        // A rewritten bill still counts in insertbillNum.
                        BLLFactory<BLL.GarvoDex_Bill>.Instance.Update(info, info.ID);
                        insert++;
                    }
                }                                                                                      //数据查重判断结束条件

            }
            // All rows of a failed bill count as failed, so insertNum is the number of rows
            // belonging to bills that were stored.
            insertNum = totalNum - failNumTemp;
            failNum = failNumTemp;
            insertbillNum = insert;
            failbillNum = failbillNumTemp;
            #endregion
        }
        /// <summary>
        /// 计算并导入单据明细表
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="dr2"></param>
        /// <param name="billId"></param>
        private void SynExcelBillRelation(int flag, DataRow[] dr2, string billId, out decimal totalQty, out decimal totalAmount, out DataTable newdt, DataTable dt, out string errmsg)
        {
            // Writes sheet rows dr2 as lines of billId, marking each row's result in dt and
            // returning totals and the last error text in errmsg. flag 0 forces new lines built
            // from sheet values. Any other flag refreshes the stored line whenever the product
            // resolves.
            var pageGlobalControl = new PageGlobal();
            GlobalParameter mGlobal = pageGlobalControl.GetGlobalParameter();
            errmsg = "";
            newdt = dt;
            if (!newdt.Columns.Contains("导入结果信息")) newdt.Columns.Add("导入结果信息", System.Type.GetType("System.String"));
            GarvoDex_BillRelationInfo relationInfo = null;
            totalQty = 0;
            totalAmount = 0;


            decimal taxRatioResult = 0;
            // insert starts at 1 and grows only for successful lines, so SortV numbers the
            // successful lines from 1.
            int insert = 1;
            for (int lineNo = 0; lineNo < dr2.Length; lineNo++)
            {
                int rowNum = newdt.Rows.IndexOf(dr2[lineNo]);


                // A blank required column sets errmsg and skips that row without stopping the
                // others.
                if (string.IsNullOrEmpty(dr2[lineNo]["商品编码*"].ToString()) || string.IsNullOrEmpty(dr2[lineNo]["商品数量*"].ToString()) || string.IsNullOrEmpty(dr2[lineNo]["含税金额*"].ToString())
                    || string.IsNullOrEmpty(dr2[lineNo]["税率*（整数）"].ToString())) //如果必转项为空(商品编码/商品数量，含税金额)进行文本备注
                {
                    errmsg = "导入失败：必填项信息为空,";
                    newdt.Rows[rowNum]["导入结果信息"] = "导入失败：必填项信息为空,";
                    continue;

                }

                try                                                                          //因为商品编码和对应的商品编码名称要保持一致因此导入数据库时用直接读取进行操作
                {
                    string maxPtypeId = BLLFactory<GarvoDex_Product>.Instance.FindMaxByTypeId();

                    GarvoDex_ProductInfo productInfo = SynExcelProductWithBill(dr2[lineNo]["商品编码*"].ToString(), dr2[lineNo]);
                    // The product is inserted or updated from the row first. With a non-zero flag,
                    // a resolved product leads to the update path below.
                    if (flag == 0 || productInfo == null)
                    {
                        relationInfo = new GarvoDex_BillRelationInfo();
                        relationInfo.ID = GenerateId();
                        relationInfo.BillID = billId;
                        relationInfo.PtypeId = "";
                        relationInfo.ProductCode = System.Convert.ToString(dr2[lineNo]["商品编码*"]);
                        relationInfo.ProductName = System.Convert.ToString(dr2[lineNo]["商品全名"]).Replace(",", "");
                        relationInfo.ExtendField1 = System.Convert.ToString(dr2[lineNo]["商品全名"]).Replace(",", "");
                        relationInfo.ProductSku = System.Convert.ToString(dr2[lineNo]["规格"]).Replace(",", "");
                        relationInfo.ExtendField4 = System.Convert.ToString(dr2[lineNo]["型号"]).Replace(",", "");
                        relationInfo.ProductUnit = System.Convert.ToString(dr2[lineNo]["基本单位"]);
                        relationInfo.ProductUnit = System.Convert.ToString(dr2[lineNo]["基本单位"]);
                        relationInfo.ProductNum = System.Convert.ToDecimal(dr2[lineNo]["商品数量*"]);
                        relationInfo.PriceInDuty = string.IsNullOrEmpty(System.Convert.ToString(dr2[lineNo]["含税单价"])) == true ? 0 : System.Convert.ToDecimal(dr2[lineNo]["含税单价"]);
                        relationInfo.AmountInDuty = System.Convert.ToDecimal(dr2[lineNo]["含税金额*"]);
                        relationInfo.DutyPercent = System.Convert.ToInt32(dr2[lineNo]["税率*（整数）"]);
                        relationInfo.ExtendField3 = System.Convert.ToString(dr2[lineNo]["税收编码名称"]);
                        relationInfo.ProductDutyCode = System.Convert.ToString(dr2[lineNo]["税收编码"]);
                        if (string.IsNullOrEmpty(relationInfo.ProductDutyCode) || string.IsNullOrEmpty(relationInfo.ExtendField3))
                        {
                            relationInfo.ProductDutyCode = productInfo.DutyCode;
                            relationInfo.ExtendField3 = productInfo.ExtendField3;
                        }
                        if (relationInfo.AmountInDuty != 0 && relationInfo.ProductNum != 0 && relationInfo.PriceInDuty == 0)
                            relationInfo.PriceInDuty = relationInfo.AmountInDuty / relationInfo.ProductNum;
                        relationInfo.CreateTime = DateTime.Now;
                        relationInfo.ExtendField7 = productInfo.ExtendField7;
                        relationInfo.ExtendField8 = productInfo.ExtendField9;
                        relationInfo.SortV = insert;
                        if (relationInfo.PriceInDuty == 0)
                            relationInfo.ExtendField5 = "1";
                        totalQty += relationInfo.ProductNum;
                        totalAmount += relationInfo.AmountInDuty;
                        // This split keeps the computed unit price and does not round the amount
                        // to two decimals first. Price 11.3, amount 56.5 and rate 13 give
                        // PriceNoDuty 10, AmountNoDuty 50 and DutyNum 6.5.
                        if (relationInfo.DutyPercent > 0)
                        {
                            decimal taxRatio = Convert.ToDecimal(relationInfo.DutyPercent) / 100;
                            taxRatioResult =1+ taxRatio;
                            relationInfo.DutyNum = Math.Round(relationInfo.AmountInDuty / taxRatioResult * taxRatio, 15);   //税额
                            relationInfo.PriceNoDuty = Math.Round(relationInfo.PriceInDuty / taxRatioResult, 15);        //不含税单价
                            relationInfo.AmountNoDuty = Math.Round(relationInfo.AmountInDuty / taxRatioResult, 15);       //不含税金额
                        }
                        else
                        {
                            decimal taxRatio = 0;
                            taxRatioResult =1+ taxRatio;
                            relationInfo.DutyNum = Math.Round(relationInfo.AmountInDuty / taxRatioResult * taxRatio, 15);   //税额
                            relationInfo.PriceNoDuty = Math.Round(relationInfo.PriceInDuty / taxRatioResult, 15);        //不含税单价
                            relationInfo.AmountNoDuty = Math.Round(relationInfo.AmountInDuty / taxRatioResult, 15);       //不含税金额

                        }
                        BLLFactory<BLL.GarvoDex_BillRelation>.Instance.Insert(relationInfo);
                    }
                    else
                    {
                        relationInfo = new GarvoDex_BillRelationInfo();
                        // The line to refresh is found by bill ID and product code. Here Update is
                        // keyed by the line's own ID.
                        relationInfo = BLLFactory<BLL.GarvoDex_BillRelation>.Instance.FindByID(billId, System.Convert.ToString(dr2[lineNo]["商品编码*"]));
                        relationInfo.PtypeId = "";
                        relationInfo.ProductCode = productInfo.Code;
                        relationInfo.ProductName = productInfo.Name.Replace(",", "");
                        relationInfo.ProductSku = productInfo.Sku.Replace(",", "");
                        relationInfo.ExtendField4 = productInfo.ExtendField4;
                        relationInfo.ProductUnit = productInfo.Unit;
                        relationInfo.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                        relationInfo.ProductDutyCode = productInfo.DutyCode;
                        relationInfo.ExtendField3 = productInfo.ExtendField3;
                        relationInfo.ProductNum = System.Convert.ToDecimal(dr2[lineNo]["商品数量*"]);
                        relationInfo.PriceInDuty = string.IsNullOrEmpty(System.Convert.ToString(dr2[lineNo]["含税单价"])) == true ? 0 : System.Convert.ToDecimal(dr2[lineNo]["含税单价"]);
                        relationInfo.AmountInDuty = System.Convert.ToDecimal(dr2[lineNo]["含税金额*"]);
                        relationInfo.DutyPercent = System.Convert.ToInt32(dr2[lineNo]["税率*（整数）"]);
                        if (relationInfo.AmountInDuty != 0 && relationInfo.ProductNum != 0 && relationInfo.PriceInDuty == 0)
                            relationInfo.PriceInDuty = relationInfo.AmountInDuty / relationInfo.ProductNum;

                        relationInfo.CreateTime = DateTime.Now;
                        relationInfo.ExtendField7 = productInfo.ExtendField7;
                        relationInfo.ExtendField8 = productInfo.ExtendField9;
                        relationInfo.SortV = insert;
                        if (relationInfo.PriceInDuty == 0)
                            relationInfo.ExtendField5 = "1";
                        totalQty += relationInfo.ProductNum;
                        totalAmount += relationInfo.AmountInDuty;
                        if (relationInfo.DutyPercent > 0)
                        {
                            decimal taxRatio = Convert.ToDecimal(relationInfo.DutyPercent) / 100;
                            taxRatioResult =1+ taxRatio;
                            relationInfo.DutyNum = Math.Round(relationInfo.AmountInDuty / taxRatioResult * taxRatio, 15);   //税额
                            relationInfo.PriceNoDuty = Math.Round(relationInfo.PriceInDuty / taxRatioResult, 15);        //不含税单价
                            relationInfo.AmountNoDuty = Math.Round(relationInfo.AmountInDuty / taxRatioResult, 15);       //不含税金额
                        }
                        else
                        {
                            decimal taxRatio = 0;
                            taxRatioResult =1+ taxRatio;
                            relationInfo.DutyNum = Math.Round(relationInfo.AmountInDuty / taxRatioResult * taxRatio, 15);   //税额
                            relationInfo.PriceNoDuty = Math.Round(relationInfo.PriceInDuty / taxRatioResult, 15);        //不含税单价
                            relationInfo.AmountNoDuty = Math.Round(relationInfo.AmountInDuty / taxRatioResult, 15);       //不含税金额

                        }
                        BLLFactory<BLL.GarvoDex_BillRelation>.Instance.Update(relationInfo, relationInfo.ID);
                    }
                    insert++;
                    // The result is recorded per row, so a call can end with some rows marked
                    // successful and others failed.
                    newdt.Rows[rowNum]["导入结果信息"] = "导入成功";
                }
                catch (Exception)
                {
                    errmsg = "导入失败：商品" + relationInfo?.ProductName + "信息有误";
                    newdt.Rows[rowNum]["导入结果信息"] = "导入失败：商品信息有误";
                    continue;
                }
            }


        }

        /// <summary>
        /// 同步商品数据
        /// </summary>
        private GarvoDex_ProductInfo SynExcelProductWithBill(string productCode, DataRow dataRow)
        {
            // Inserts or updates a local product by the sheet's product code and returns the found
            // or new record. A new product gets an empty TypeId.
            GlobalParameter mGlobal = new PageGlobal().GetGlobalParameter();
            GarvoDex_ProductInfo info = BLLFactory<GarvoDex_Product>.Instance.FindByCode(productCode);
            string proName = dataRow["商品全名"].ToString().Replace(",", "");
            string proGg = dataRow["规格"].ToString().Replace(",", "");
            string proXh = dataRow["型号"].ToString().Replace(",", "");
            // IsCPYEnterprise from this customer information is read below whenever a sheet tax
            // code starts with Portal.gc.CPYStr.
            DataCustomerInfo getCustomerInfo = new PageSaleInformation().GetCustomerInfo();
            if (info == null)
            {
                info = new GarvoDex_ProductInfo();
                info.ID = GenerateId();
                info.TypeId = "";
                info.Code = dataRow["商品编码*"].ToString();
                // The name is cut to 86 or 100 bytes and the spec to 40 bytes, as in the database
                // sync. Here the name comes from 商品全名, and a new product's model is stored without
                // cutting.
                info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName
                    : System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;
                info.Unit = dataRow["基本单位"].ToString();
                info.ExtendField1 = proName;
                info.CreateTime = System.DateTime.Now;
                info.ExtendField4 = proXh;
                // A sheet tax code is stored only when Portal.gc.getDutyCodeName returns a name
                // for it. A blank or unknown code leaves DutyCode and ExtendField3 as they are.
                string dutyCode = dataRow["税收编码"].ToString();
                if (!string.IsNullOrEmpty(dutyCode))
                {
                    string dutyCodeName = Portal.gc.getDutyCodeName(dutyCode);
                    if (!string.IsNullOrEmpty(dutyCodeName))
                    {
                        //不是成品油企业并且商品编码开头是成品油
                        if (getCustomerInfo.IsCPYEnterprise != "1" && dutyCode.StartsWith(Portal.gc.CPYStr))
                        {
                            // When IsCPYEnterprise is not "1" and the code starts with
                            // Portal.gc.CPYStr, a fixed code and name replace the sheet's values.
                            info.DutyCode = "1070101990000000000";
                            info.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            info.DutyCode = dutyCode;
                            info.ExtendField3 = dutyCodeName;
                        }
                    }
                }

                BLLFactory<GarvoDex_Product>.Instance.Insert(info);
            }
            else
            {
                // An update overwrites fields only with non-blank sheet values. The exceptions are
                // TypeId, which is cleared, and Code, which is always rewritten.
                info.TypeId = "";
                info.Code = dataRow["商品编码*"].ToString();

                if (!string.IsNullOrEmpty(dataRow["商品全名"].ToString()))
                {
                    info.ExtendField1 = dataRow["商品全名"].ToString().Replace(",", "");
                    info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName
                        : System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                }
                if (!string.IsNullOrEmpty(dataRow["规格"].ToString()))
                {
                    info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;
                }
                if (!string.IsNullOrEmpty(dataRow["基本单位"].ToString())) info.Unit = dataRow["基本单位"].ToString();

                if (!string.IsNullOrEmpty(dataRow["型号"].ToString()))
                {
                    info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;
                }
                string dutyCode = dataRow["税收编码"].ToString();
                if (!string.IsNullOrEmpty(dutyCode))
                {
                    string dutyCodeName = Portal.gc.getDutyCodeName(dutyCode);
                    if (!string.IsNullOrEmpty(dutyCodeName))
                    {
                        //不是成品油企业并且商品编码开头是成品油
                        if (getCustomerInfo.IsCPYEnterprise != "1" &&
                            dutyCode.StartsWith(Portal.gc.CPYStr))
                        {
                            info.DutyCode = "1070101990000000000";
                            info.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            info.DutyCode = dutyCode;
                            info.ExtendField3 = dutyCodeName;
                        }
                    }
                }

            }
            return info;
        }


        /// <summary>
        /// 从EXCEL同步客户数据
        /// </summary>
        /// <param name="UserCode">客户编码</param>
        /// <param name="dr">单据行</param>
        private GarvoDex_CustomerInfo SynExcelCustomerWithBill(string UserCode, DataRow[] dr)
        {
            var pageGlobalControl = new PageGlobal();
            GlobalParameter mGlobal = pageGlobalControl.GetGlobalParameter();
            // Inserts or updates the customer by code, using the first row of the bill.
            string ptypeIdMax = BLLFactory<GarvoDex_Customer>.Instance.FindMaxByTypeId();
            GarvoDex_CustomerInfo info = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(UserCode);

            if (info == null)
            {
                info = new GarvoDex_CustomerInfo();
                info.ID = GenerateId();
                Random r1 = new Random();
                // A new customer's TypeId is the code followed by a random non-negative integer,
                // so code C01 and draw 12345 give C0112345. Random is created anew on each call
                // and seeded from the clock.
                info.TypeId = UserCode + r1.Next().ToString();
                info.Code = UserCode;
                info.Name = dr[0]["客户全名"].ToString();
                info.SimpleN = "";
                info.DutyNo = dr[0]["税号"].ToString();
                info.Address = dr[0]["地址"].ToString();
                info.Telephone = dr[0]["电话"].ToString();
                info.BankName = dr[0]["开户银行"].ToString();
                info.BankAccount = dr[0]["银行账号"].ToString();
                info.ExtendField1 = dr[0]["客户全名"].ToString();
                info.CreateTime = System.DateTime.Now;
                BLLFactory<GarvoDex_Customer>.Instance.Insert(info);
            }
            else
            {
                // An existing customer gets a TypeId only when it has none.
                if (string.IsNullOrEmpty(info.TypeId))
                {
                    Random r1 = new Random();
                    info.TypeId = UserCode + r1.Next().ToString();
                }
                // The full name, telephone and bank name always take the sheet value, even when it
                // is blank. The tax number, address and account change only when the sheet has a
                // value, and Name is not changed.
                info.ExtendField1 = dr[0]["客户全名"].ToString();
                info.SimpleN = "";
                if (!string.IsNullOrEmpty(dr[0]["税号"].ToString())) info.DutyNo = dr[0]["税号"].ToString();
                if (!string.IsNullOrEmpty(dr[0]["地址"].ToString())) info.Address = dr[0]["地址"].ToString();

                info.Telephone = dr[0]["电话"].ToString();
                info.BankName = dr[0]["开户银行"].ToString();

                if (!string.IsNullOrEmpty(dr[0]["银行账号"].ToString())) info.BankAccount = dr[0]["银行账号"].ToString();

                BLLFactory<GarvoDex_Customer>.Instance.Update(info, info.ID);
            }
            return info;
        }



        /// <summary>
        /// 获取单位
        /// </summary>
        /// <returns></returns>
        public override DataTable GetGjpCustomer()
        {
            string fullName = "单位全名";
            string typeId = "TypeID";
            string code = "单位编码";
            string jyhm = "单位拼音码";
            // Copies the SQLB1_1 rows into four columns. TypeID holds 单位系统编码, which
            // SynchroCustomerWithBill uses as its lookup value.
            DataTable dataTable = DataTableHelper.CreateTable(string.Format("{0},{1},{2},{3}", fullName, typeId, code, jyhm));
            string opr = string.Empty;
            string STR_SELECT_ALL_SQL = Portal.gc.AccounBook.SQLB1_1;
            DataSet ds = ExecQuery(STR_SELECT_ALL_SQL);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                dataTable.Rows.Add(new object[] { dr["单位全名"].ToString(), dr["单位系统编码"].ToString(), dr["单位编码"].ToString(), dr["单位拼音码"].ToString() });
            }
            return dataTable;
        }

        /// <summary>
        /// 获取书库名称
        /// </summary>
        /// <returns></returns>
        public override DataTable GetSType()
        {
            string FullName = "FullName";
            string TypeId = "TypeId";
            // Returns FullName and TypeId from every row of SQLH1_1 as text.
            DataTable dataTable = DataTableHelper.CreateTable(string.Format("{0},{1}", FullName, TypeId));
            string opr = string.Empty;
            string STR_SELECT_ALL_SQL = Portal.gc.AccounBook.SQLH1_1;
            DataSet ds = ExecQuery(STR_SELECT_ALL_SQL);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                dataTable.Rows.Add(new object[] { dr["FullName"].ToString(), dr["TypeId"].ToString() });
            }
            return dataTable;
        }
        /// <summary>
        /// 从账套同步客户数据
        /// </summary>
        /// <param name="worker"></param>
        public override void SynchroCustomer(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            var pageGlobalControl = new PageGlobal();
            GlobalParameter mGlobal = pageGlobalControl.GetGlobalParameter();
            string STR_SELECT_ALL_SQL = string.Empty;

            #region 插入或修改客户数据
            // Full customer sync: every row of SQLB1_1 is inserted or updated with the same field
            // and flag rules as SynchroCustomerWithBill, and no watermark is read or written.
            STR_SELECT_ALL_SQL = Portal.gc.AccounBook.SQLB1_1;
            DataSet temds = ExecQuery(STR_SELECT_ALL_SQL);

           

            totalNum = temds.Tables[0].Rows.Count;

            // Progress advances per source row. With 200 rows, portion is 0.5, so row 3 reports
            // Convert.ToInt32(1.5) = 2, since halves round to even.
            double portion = 1;
            if (totalNum > 0)
                portion = 100 * (double)(1 / (double)totalNum);

            DataTableReader rdr = temds.CreateDataReader();
            GarvoDex_CustomerInfo info = null;
            int insert = 0;
            int modify = 0;
            int j = 1;

            Dictionary<string, string> ColumnNameAlias = BLLFactory<GarvoDex_Customer>.Instance.GetColumnNameAlias();
            // Rec is checked once on the result schema, and the answer picks the matching key for
            // every row.
            bool hasRec = readerExists(rdr, "Rec");
            if (hasRec)
            {
                while (rdr.Read())
                {
                    // FindByCloname looks up the local customer by its Rec value. No match inserts
                    // a new customer, and a match updates it.
                    info = BLLFactory<GarvoDex_Customer>.Instance.FindByCloname("Rec", rdr["Rec"].ToString());
                    if (info == null)
                    {
                        info = new GarvoDex_CustomerInfo();
                        info.ID = GenerateId();
                        info.Rec = Convert.ToInt32(rdr["Rec"]);
                        info.TypeId = rdr["单位系统编码"].ToString();
                        info.Code = rdr["单位编码"].ToString();
                        info.Name = rdr["客户开票名称"].ToString();
                        info.SimpleN = rdr["单位拼音码"].ToString();
                        info.DutyNo = rdr["税号"].ToString();
                        info.Address = rdr["地址"].ToString();
                        info.Telephone = rdr["电话"].ToString();
                        info.BankName = rdr["开户银行"].ToString();
                        info.BankAccount = rdr["银行账号"].ToString();
                        info.ExtendField1 = rdr["单位全名"].ToString();

                        SetValue("ExtendField2", ref info, rdr, ColumnNameAlias);

                        info.CreateTime = System.DateTime.Now;

                        BLLFactory<BLL.GarvoDex_Customer>.Instance.Insert(info);
                        insert++;
                    }
                    else
                    {
                        // TypeId is always refreshed, and the two flags gate the other fields as
                        // in SynchroCustomerWithBill.
                        info.TypeId = rdr["单位系统编码"].ToString();
                        if (mGlobal.FlagEnableSyncBbaseinfo.Equals("1"))
                        {
                            info.Code = rdr["单位编码"].ToString();

                            info.SimpleN = rdr["单位拼音码"].ToString();

                            info.ExtendField1 = rdr["单位全名"].ToString();
                        }
                        if (mGlobal.FlagEnableSyscCustomer.Equals("1"))
                        {
                            info.DutyNo = rdr["税号"].ToString();
                            info.Address = rdr["地址"].ToString();
                            info.Telephone = rdr["电话"].ToString();
                            info.BankName = rdr["开户银行"].ToString();
                            if (readerExists(rdr, "银行账号")) Console.WriteLine(rdr["银行账号"].ToString());
                            info.BankAccount = rdr["银行账号"].ToString();
                            info.Name = rdr["客户开票名称"].ToString();

                            // In this Rec branch ExtendField2 is refreshed only under
                            // FlagEnableSyscCustomer, while the code branch below refreshes it on
                            // every update.
                            SetValue("ExtendField2", ref info, rdr, ColumnNameAlias);

                           
                        }

                        BLLFactory<BLL.GarvoDex_Customer>.Instance.Update(info, info.ID);
                        modify++;
                    }
                    int progress = Convert.ToInt32(portion * j);
                    worker.ReportProgress(progress);      //异步连接进度条
                    j++;
                }
            }
            else
            {
                while (rdr.Read())
                {
                    // Without Rec, the match is by 单位编码, so source rows sharing a code update the
                    // same local customer in turn.
                    info = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(rdr["单位编码"].ToString());
                    if (info == null)
                    {
                        info = new GarvoDex_CustomerInfo();
                        info.ID = GenerateId();
                        info.TypeId = rdr["单位系统编码"].ToString();
                        info.Code = rdr["单位编码"].ToString();
                        info.Name = rdr["客户开票名称"].ToString();
                        info.SimpleN = rdr["单位拼音码"].ToString();

                        info.DutyNo = rdr["税号"].ToString();
                        info.Address = rdr["地址"].ToString();
                        info.Telephone = rdr["电话"].ToString();
                        info.BankName = rdr["开户银行"].ToString();
                        info.BankAccount = rdr["银行账号"].ToString();
                        info.ExtendField1 = rdr["单位全名"].ToString();
                        info.CreateTime = System.DateTime.Now;

                        SetValue("ExtendField2", ref info, rdr, ColumnNameAlias);

                        BLLFactory<GarvoDex_Customer>.Instance.Insert(info);
                        insert++;
                    }
                    else
                    {
                        info.TypeId = rdr["单位系统编码"].ToString();
                        if (mGlobal.FlagEnableSyncBbaseinfo.Equals("1"))
                        {
                            info.Code = rdr["单位编码"].ToString();

                            info.SimpleN = rdr["单位拼音码"].ToString();

                            info.ExtendField1 = rdr["单位全名"].ToString();

                        }
                        if (mGlobal.FlagEnableSyscCustomer.Equals("1"))
                        {
                            info.DutyNo = rdr["税号"].ToString();
                            info.Address = rdr["地址"].ToString();
                            info.Telephone = rdr["电话"].ToString();
                            info.BankName = rdr["开户银行"].ToString();
                            info.BankAccount = rdr["银行账号"].ToString();
                            info.Name = rdr["客户开票名称"].ToString();
                        }

                        SetValue("ExtendField2", ref info, rdr, ColumnNameAlias);

                        BLLFactory<BLL.GarvoDex_Customer>.Instance.Update(info, info.ID);
                        modify++;
                    }
                    int progress = Convert.ToInt32(portion * j);
                    worker.ReportProgress(progress);      //异步连接进度条
                    j++;
                }
            }
            #endregion

            insertNum = insert;
            modifyNum = modify;
        }
        /// <summary>
        /// 从帐套同步商品数据
        /// </summary>
        public override void SynchroProduct(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            var pageGlobalControl = new PageGlobal();
            GlobalParameter mGlobal = pageGlobalControl.GetGlobalParameter();

            string STR_SELECT_ALL_SQL = string.Empty;

            #region 插入或修改商品数据

            // Full product sync over SQLC1_1, with the same name, spec and model byte limits and
            // the same flags as SynchroProductWithBill.
            STR_SELECT_ALL_SQL = Portal.gc.AccounBook.SQLC1_1;

            DataSet temds = ExecQuery(STR_SELECT_ALL_SQL);

            totalNum = temds.Tables[0].Rows.Count;

            double portion = 1;
            if (totalNum > 0)
                portion = 100 * (double)(1 / (double)totalNum);

            DataTableReader rdr = temds.CreateDataReader();
            int fieldsCount = rdr.FieldCount;

            GarvoDex_ProductInfo info = null;
            int insert = 0;
            int modify = 0;
            int j = 1;

            Dictionary<string, string> ColumnNameAlias = BLLFactory<GarvoDex_Product>.Instance.GetColumnNameAlias();

            // Rec is checked once and picks the key for every row: Rec when present, otherwise
            // 商品编码.
            bool hasRec = readerExists(rdr, "Rec");
            if (hasRec)
            {
                while (rdr.Read())
                {
                    info = BLLFactory<GarvoDex_Product>.Instance.FindByCloname("Rec", rdr["Rec"].ToString());
                    // Commas are removed before storing, and the invoice name, spec and model are
                    // then cut to their byte limits.
                    string proName = rdr["商品开票名称"].ToString().Replace(",", "");
                    string proFullName = rdr["商品全名"].ToString().Replace(",", "");
                    string proGg = rdr["规格"].ToString().Replace(",", "");
                    string proXh = rdr["型号"].ToString().Replace(",", "");
                    if (info == null)
                    {
                        info = new GarvoDex_ProductInfo();
                        info.ID = GenerateId();
                        info.Rec = Convert.ToInt32(rdr["Rec"]);
                        info.TypeId = rdr["商品系统编码"].ToString();
                        info.Code = rdr["商品编码"].ToString();
                        // The name limit is 86 bytes when SystemType contains the given text, and
                        // 100 bytes otherwise.
                        info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName
                        : System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                        info.SimpleN = rdr["商品拼音码"].ToString();
                        info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;
                        info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;
                        info.Unit = rdr["基本单位"].ToString();
                        info.ExtendField1 = proFullName;
                        info.CreateTime = System.DateTime.Now;
                        info.ExtendField6 = rdr["分类编号"].ToString();

                        SetValue("DutyCode", ref info, rdr, ColumnNameAlias);
                        SetValue("ExtendField5", ref info, rdr, ColumnNameAlias);

                        BLLFactory<BLL.GarvoDex_Product>.Instance.Insert(info);
                        insert++;
                    }
                    else
                    {
                        // On update TypeId always changes, while the other fields follow their
                        // flags. DutyCode and ExtendField5 come through the alias map every time.
                        info.TypeId = rdr["商品系统编码"].ToString();

                        if (mGlobal.FlagEnableSyncPbaseinfo.Equals("1"))
                        {
                            info.Code = rdr["商品编码"].ToString();
                            info.ExtendField1 = proFullName;
                            info.Unit = rdr["基本单位"].ToString();
                            info.ExtendField6 = rdr["分类编号"].ToString();
                            info.SimpleN = rdr["商品拼音码"].ToString();
                        }
                        if (mGlobal.FlagEnableSyncProductName.Equals("1"))
                        {
                            info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName : System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                        }
                        if (mGlobal.FlagEnableSyncSku.Equals("1"))
                        {
                            info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;

                        }
                        if (mGlobal.FlagEnableSyncType.Equals("1"))
                        {
                            info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;
                        }

                        SetValue("DutyCode", ref info, rdr, ColumnNameAlias);
                        SetValue("ExtendField5", ref info, rdr, ColumnNameAlias);

                        BLLFactory<BLL.GarvoDex_Product>.Instance.Update(info, info.ID);
                        modify++;
                    }
                    int progress = Convert.ToInt32(portion * j);
                    worker.ReportProgress(progress);      //异步连接进度条
                    j++;
                }
            }
            else
            {
                while (rdr.Read())
                {
                    // Without Rec, the match is by 商品编码, so rows sharing a code update one local
                    // product.
                    info = BLLFactory<GarvoDex_Product>.Instance.FindByCode(rdr["商品编码"].ToString());
                    string proName = rdr["商品开票名称"].ToString().Replace(",", "");
                    string proFullName = rdr["商品全名"].ToString().Replace(",", "");
                    string proGg = rdr["规格"].ToString().Replace(",", "");
                    string proXh = rdr["型号"].ToString().Replace(",", "");
                    if (info == null)
                    {
                        info = new GarvoDex_ProductInfo();
                        info.ID = GenerateId();
                        info.TypeId = rdr["商品系统编码"].ToString();
                        info.Code = rdr["商品编码"].ToString();
                        info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName
                            : System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                        info.SimpleN = rdr["商品拼音码"].ToString();
                        info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;
                        info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;
                        info.Unit = rdr["基本单位"].ToString();
                        info.ExtendField1 = proFullName;
                        info.CreateTime = System.DateTime.Now;
                        info.ExtendField6 = rdr["分类编号"].ToString();

                        SetValue("DutyCode", ref info, rdr, ColumnNameAlias);
                        SetValue("ExtendField5", ref info, rdr, ColumnNameAlias);

                        BLLFactory<GarvoDex_Product>.Instance.Insert(info);
                        insert++;
                    }
                    else
                    {
                        info.TypeId = rdr["商品系统编码"].ToString();

                        if (mGlobal.FlagEnableSyncPbaseinfo.Equals("1"))
                        {
                            info.Code = rdr["商品编码"].ToString();
                            info.ExtendField1 = proFullName;
                            info.Unit = rdr["基本单位"].ToString();
                            info.ExtendField6 = rdr["分类编号"].ToString();
                            info.SimpleN = rdr["商品拼音码"].ToString();
                        }
                        if (mGlobal.FlagEnableSyncProductName.Equals("1"))
                        {
                            info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName : System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                        }
                        if (mGlobal.FlagEnableSyncSku.Equals("1"))
                        {
                            info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;
                        }
                        if (mGlobal.FlagEnableSyncType.Equals("1"))
                        {
                            info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;

                        }

                        SetValue("DutyCode", ref info, rdr, ColumnNameAlias);
                        SetValue("ExtendField5", ref info, rdr, ColumnNameAlias);

                        BLLFactory<BLL.GarvoDex_Product>.Instance.Update(info, info.ID);
                        modify++;
                    }
                    int progress = Convert.ToInt32(portion * j);
                    worker.ReportProgress(progress);      //异步连接进度条
                    j++;
                }
            }

            #endregion
            insertNum = insert;
            modifyNum = modify;
        }

        /// <summary>
        /// 获取商品分类编码
        /// </summary>
        /// <returns></returns>
        public override DataTable GetProductCategory()
        {
            // Returns the first result table of SQLD1_1 unchanged.
            string STR_SELECT_ALL_SQL = Portal.gc.AccounBook.SQLD1_1;
            DataSet ds = ExecQuery(STR_SELECT_ALL_SQL);
            return ds.Tables[0];
        }
        /// <summary>
        /// 回写（发票号、发票代码、开票日期）
        /// </summary>
        public override void ReWriteGjp(string SaleNo, string InvoiceNo, string InvoiceCode, string InvoiceDate, string billType)
        {
            // SQLF1_1 receives {0} sale number, {1} invoice number, {2} invoice code, {3} invoice
            // date and {4} bill type, each with its quotes doubled. The statement is run through
            // ExecOperation.
            string STR_SELECT_ALL_SQL = string.Format(Portal.gc.AccounBook.SQLF1_1, EscapeSqlLiteral(SaleNo), EscapeSqlLiteral(InvoiceNo),
                EscapeSqlLiteral(InvoiceCode), EscapeSqlLiteral(InvoiceDate), EscapeSqlLiteral(billType));
            ExecOperation(STR_SELECT_ALL_SQL);
        }



        /// <summary>
        /// 文本值中的单引号按SQL字符串常量规则转义，其他类型原样返回
        /// </summary>
        private static object EscapeSqlLiteral(object value)
        {
            // Strings get each single quote doubled, so AB'C becomes AB''C. Null and non-string
            // values pass through unchanged, and string.Format renders a null as empty text.
            string text = value as string;
            return text == null ? value : text.Replace("'", "''");
        }

        public static bool readerExists(DataTableReader dr, string columnName)
        {
            // Returns true when the reader's schema lists a column with this name. The check does
            // not move the reader, so it works before the first Read.
            dr.GetSchemaTable().DefaultView.RowFilter = "ColumnName= '" + columnName + "'";
            return (dr.GetSchemaTable().DefaultView.Count > 0);
        }

        /// <summary>
        /// 按字段别名把读取器中的值写入实体属性
        /// </summary>
        private static void SetValue<T>(string propname, ref T info, DataTableReader rdr, Dictionary<string, string> columnNameAlias)
        {
            // Does nothing when the property has no alias or when the aliased column is absent, so
            // templates may leave out optional columns.
            if (!columnNameAlias.ContainsKey(propname))
                return;
            string columnName = columnNameAlias[propname];
            if (readerExists(rdr, columnName))
            {
                // The property is found by name on the static type T. A missing or read-only
                // property is skipped.
                PropertyInfo property = typeof(T).GetProperty(propname);
                if (property != null && property.CanWrite)
                {
                    // The value is always written as text, so the property must take a string. The
                    // reader must already be positioned on a row by Read.
                    property.SetValue(info, rdr[columnName].ToString(), null);
                }
            }
        }


        /// <summary>
        /// 同步客户数据增量修改
        /// </summary>
        /// <param name="worker"></param>
        /// <param name="totalNum"></param>
        /// <param name="insertNum"></param>
        /// <param name="modifyNum"></param>
        public override void SynchroCustomerWithDifference(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            var pageGlobalControl = new PageGlobal();
            GlobalParameter mGlobal = pageGlobalControl.GetGlobalParameter();
            // Incremental customer sync. The stored MaxFlagCustomer watermark fills {0} of
            // SQLG1_2, and the highest UpdateTag seen among the returned rows becomes the new
            // watermark.
            AccountBookManage accountBookManage = Portal.gc.GetUseAccountBook();
            string maxFlagNum = accountBookManage.MaxFlagCustomer;

            string STR_SELECT_ALL_SQL = string.Empty;

            #region 插入或修改客户数据
            // Rows are inserted or updated with the same Rec or code matching and flag rules as
            // SynchroCustomer. Only the source query and the watermark differ.
            STR_SELECT_ALL_SQL = String.Format(Portal.gc.AccounBook.SQLG1_2, maxFlagNum);
            DataSet temds = ExecQuery(STR_SELECT_ALL_SQL);

            totalNum = temds.Tables[0].Rows.Count;
            double portion = 1;
            if (totalNum > 0)
                portion = 100 * (double)(1 / (double)totalNum);

            DataTableReader rdr = temds.CreateDataReader();
            GarvoDex_CustomerInfo info = null;
            int insert = 0;
            int modify = 0;
            int j = 1;
            Dictionary<string, string> ColumnNameAlias = BLLFactory<GarvoDex_Customer>.Instance.GetColumnNameAlias();

            bool hasRec = readerExists(rdr, "Rec");
            if (hasRec)
            {
                while (rdr.Read())
                {
                    info = BLLFactory<GarvoDex_Customer>.Instance.FindByCloname("Rec", rdr["Rec"].ToString());
                    if (info == null)
                    {
                        info = new GarvoDex_CustomerInfo();
                        info.ID = GenerateId();
                        info.Rec = Convert.ToInt32(rdr["Rec"]);
                        info.TypeId = rdr["单位系统编码"].ToString();
                        info.Code = rdr["单位编码"].ToString();
                        info.Name = rdr["客户开票名称"].ToString();
                        info.SimpleN = rdr["单位拼音码"].ToString();
                        info.DutyNo = rdr["税号"].ToString();
                        info.Address = rdr["地址"].ToString();
                        info.Telephone = rdr["电话"].ToString();
                        info.BankName = rdr["开户银行"].ToString();
                        info.BankAccount = rdr["银行账号"].ToString();
                        info.ExtendField1 = rdr["单位全名"].ToString();
                        info.CreateTime = System.DateTime.Now;
                        // UpdateTag and the watermark are compared as Int32. Non-numeric text, or
                        // a value beyond Int32, makes int.Parse throw and ends the sync before the
                        // watermark is saved.
                        string UpdateTag = rdr["UpdateTag"].ToString();

                        SetValue("ExtendField2", ref info, rdr, ColumnNameAlias);

                        BLLFactory<BLL.GarvoDex_Customer>.Instance.Insert(info);
                        // For example, a stored value of 120 and tags 121, 125 and 123 leave
                        // maxFlagNum at 125.
                        if (int.Parse(UpdateTag) > int.Parse(maxFlagNum))
                        {
                            maxFlagNum = UpdateTag;
                        }
                        insert++;
                    }
                    else
                    {
                        info.TypeId = rdr["单位系统编码"].ToString();
                        if (mGlobal.FlagEnableSyncBbaseinfo.Equals("1"))
                        {
                            info.Code = rdr["单位编码"].ToString();

                            info.SimpleN = rdr["单位拼音码"].ToString();

                            info.ExtendField1 = rdr["单位全名"].ToString();
                        }
                        if (mGlobal.FlagEnableSyscCustomer.Equals("1"))
                        {
                            info.DutyNo = rdr["税号"].ToString();
                            info.Address = rdr["地址"].ToString();
                            info.Telephone = rdr["电话"].ToString();
                            info.BankName = rdr["开户银行"].ToString();
                            info.BankAccount = rdr["银行账号"].ToString();
                            info.Name = rdr["客户开票名称"].ToString();
                        }
                        string UpdateTag = rdr["UpdateTag"].ToString();

                        SetValue("ExtendField2", ref info, rdr, ColumnNameAlias);


                        BLLFactory<BLL.GarvoDex_Customer>.Instance.Update(info, info.ID);
                        if (int.Parse(UpdateTag) > int.Parse(maxFlagNum))
                        {
                            maxFlagNum = UpdateTag;
                        }
                        modify++;
                    }

                    int progress = Convert.ToInt32(portion * j);
                    worker.ReportProgress(progress);      //异步连接进度条
                    j++;


                }
            }
            else
            {
                // The code branch tracks the watermark the same way, reading UpdateTag before the
                // insert or update.
                while (rdr.Read())
                {
                    info = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(rdr["单位编码"].ToString());
                    if (info == null)
                    {
                        info = new GarvoDex_CustomerInfo();
                        info.ID = GenerateId();
                        info.TypeId = rdr["单位系统编码"].ToString();
                        info.Code = rdr["单位编码"].ToString();
                        info.Name = rdr["客户开票名称"].ToString();
                        info.SimpleN = rdr["单位拼音码"].ToString();

                        info.DutyNo = rdr["税号"].ToString();
                        info.Address = rdr["地址"].ToString();
                        info.Telephone = rdr["电话"].ToString();
                        info.BankName = rdr["开户银行"].ToString();
                        info.BankAccount = rdr["银行账号"].ToString();
                        info.ExtendField1 = rdr["单位全名"].ToString();
                        info.CreateTime = System.DateTime.Now;
                        string UpdateTag = rdr["UpdateTag"].ToString();

                        SetValue("ExtendField2", ref info, rdr, ColumnNameAlias);

                        BLLFactory<GarvoDex_Customer>.Instance.Insert(info);
                        if (int.Parse(UpdateTag) > int.Parse(maxFlagNum))
                        {
                            maxFlagNum = UpdateTag;
                        }
                        insert++;
                    }
                    else
                    {
                        info.TypeId = rdr["单位系统编码"].ToString();
                        if (mGlobal.FlagEnableSyncBbaseinfo.Equals("1"))
                        {
                            info.Code = rdr["单位编码"].ToString();

                            info.SimpleN = rdr["单位拼音码"].ToString();

                            info.ExtendField1 = rdr["单位全名"].ToString();

                        }
                        if (mGlobal.FlagEnableSyscCustomer.Equals("1"))
                        {
                            info.DutyNo = rdr["税号"].ToString();
                            info.Address = rdr["地址"].ToString();
                            info.Telephone = rdr["电话"].ToString();
                            info.BankName = rdr["开户银行"].ToString();
                            info.BankAccount = rdr["银行账号"].ToString();
                            info.Name = rdr["客户开票名称"].ToString();
                        }
                        string UpdateTag = rdr["UpdateTag"].ToString();

                        SetValue("ExtendField2", ref info, rdr, ColumnNameAlias);

                        BLLFactory<BLL.GarvoDex_Customer>.Instance.Update(info, info.ID);
                        if (int.Parse(UpdateTag) > int.Parse(maxFlagNum))
                        {
                            maxFlagNum = UpdateTag;
                        }
                        modify++;
                    }

                    int progress = Convert.ToInt32(portion * j);
                    worker.ReportProgress(progress);      //异步连接进度条
                    j++;

                }
            }
            #endregion

            // The watermark is saved once, after every row is written, and only if it moved. The
            // product watermark is passed back unchanged. If the loop throws, the next run starts
            // from the old value and updates the rows already written again.
            if (!maxFlagNum.Equals(accountBookManage.MaxFlagCustomer))
            {
                Portal.gc.UpdateAccountMaxFlag(maxFlagNum, accountBookManage.MaxFlagProduct);
            }

            insertNum = insert;
            modifyNum = modify;
        }


        /// <summary>
        /// 从帐套同步商品数据增量修改
        /// </summary>
        public override void SynchroProductWithDifference(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            var pageGlobalControl = new PageGlobal();
            GlobalParameter mGlobal = pageGlobalControl.GetGlobalParameter();
            // Same scheme for products: MaxFlagProduct is the starting watermark.
            AccountBookManage accountBookManage = Portal.gc.GetUseAccountBook();
            string maxFlagNum = accountBookManage.MaxFlagProduct;

            string STR_SELECT_ALL_SQL = string.Empty;

            #region 插入或修改商品数据

            // The stored product watermark fills {0} of SQLG1_1, so only rows the template selects
            // relative to it are returned.
            STR_SELECT_ALL_SQL = String.Format(Portal.gc.AccounBook.SQLG1_1, maxFlagNum);

            DataSet temds = ExecQuery(STR_SELECT_ALL_SQL);

            totalNum = temds.Tables[0].Rows.Count;
            double portion = 1;
            if (totalNum > 0)
                portion = 100 * (double)(1 / (double)totalNum);

            DataTableReader rdr = temds.CreateDataReader();
            GarvoDex_ProductInfo info = null;
            Dictionary<string, string> ColumnNameAlias = BLLFactory<GarvoDex_Product>.Instance.GetColumnNameAlias();
            int insert = 0;
            int modify = 0;
            int j = 1;

            bool hasRec = readerExists(rdr, "Rec");
            if (hasRec)
            {
                while (rdr.Read())
                {
                    info = BLLFactory<GarvoDex_Product>.Instance.FindByCloname("Rec", rdr["Rec"].ToString());
                    string proName = rdr["商品开票名称"].ToString().Replace(",", "");
                    string proFullName = rdr["商品全名"].ToString().Replace(",", "");
                    string proGg = rdr["规格"].ToString().Replace(",", "");
                    string proXh = rdr["型号"].ToString().Replace(",", "");

                    if (info == null)
                    {
                        info = new GarvoDex_ProductInfo();
                        info.ID = GenerateId();
                        info.Rec = Convert.ToInt32(rdr["Rec"]);
                        info.TypeId = rdr["商品系统编码"].ToString();
                        info.Code = rdr["商品编码"].ToString();
                        info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName
                            : System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                        info.SimpleN = rdr["商品拼音码"].ToString();
                        info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;
                        info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;
                        info.Unit = rdr["基本单位"].ToString();
                        info.ExtendField1 = proFullName;
                        info.CreateTime = System.DateTime.Now;
                        info.ExtendField6 = rdr["分类编号"].ToString();

                        SetValue("DutyCode", ref info, rdr, ColumnNameAlias);
                        SetValue("ExtendField5", ref info, rdr, ColumnNameAlias);

                        BLLFactory<BLL.GarvoDex_Product>.Instance.Insert(info);
                        // UpdateTag is read after the insert, so a failed insert throws before the
                        // watermark can move.
                        string UpdateTag = rdr["UpdateTag"].ToString();
                        if (int.Parse(UpdateTag) > int.Parse(maxFlagNum))
                        {
                            maxFlagNum = UpdateTag;
                        }
                        insert++;
                    }
                    else
                    {
                        info.TypeId = rdr["商品系统编码"].ToString();


                        if (mGlobal.FlagEnableSyncPbaseinfo.Equals("1"))
                        {
                            info.Code = rdr["商品编码"].ToString();
                            info.ExtendField1 = proFullName;
                            info.Unit = rdr["基本单位"].ToString();
                            info.ExtendField6 = rdr["分类编号"].ToString();
                            info.SimpleN = rdr["商品拼音码"].ToString();
                        }
                        if (mGlobal.FlagEnableSyncProductName.Equals("1"))
                        {
                            info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName :
                                System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                        }
                        if (mGlobal.FlagEnableSyncSku.Equals("1"))
                        {
                            info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;
                        }
                        if (mGlobal.FlagEnableSyncType.Equals("1"))
                        {
                            info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;
                        }

                        SetValue("DutyCode", ref info, rdr, ColumnNameAlias);
                        SetValue("ExtendField5", ref info, rdr, ColumnNameAlias);

                        BLLFactory<BLL.GarvoDex_Product>.Instance.Update(info, info.ID);
                        string UpdateTag = rdr["UpdateTag"].ToString();
                        if (int.Parse(UpdateTag) > int.Parse(maxFlagNum))
                        {
                            maxFlagNum = UpdateTag;
                        }
                        modify++;
                    }
                    int progress = Convert.ToInt32(portion * j);
                    worker.ReportProgress(progress);      //异步连接进度条
                    j++;
                }
            }
            else
            {
                while (rdr.Read())
                {
                    // Without Rec, products are matched by 商品编码, and the watermark rule is the
                    // same as in the Rec branch.
                    info = BLLFactory<GarvoDex_Product>.Instance.FindByCode(rdr["商品编码"].ToString());
                    string proName = rdr["商品开票名称"].ToString().Replace(",", "");
                    string proFullName = rdr["商品全名"].ToString().Replace(",", "");
                    string proGg = rdr["规格"].ToString().Replace(",", "");
                    string proXh = rdr["型号"].ToString().Replace(",", "");

                    if (info == null)
                    {
                        info = new GarvoDex_ProductInfo();
                        info.ID = GenerateId();
                        info.TypeId = rdr["商品系统编码"].ToString();
                        info.Code = rdr["商品编码"].ToString();
                        info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName
                            : System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                        info.SimpleN = rdr["商品拼音码"].ToString();
                        info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;
                        info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;
                        info.Unit = rdr["基本单位"].ToString();
                        info.ExtendField1 = proFullName;
                        info.CreateTime = System.DateTime.Now;
                        info.ExtendField6 = rdr["分类编号"].ToString();

                        SetValue("DutyCode", ref info, rdr, ColumnNameAlias);
                        SetValue("ExtendField5", ref info, rdr, ColumnNameAlias);

                        BLLFactory<GarvoDex_Product>.Instance.Insert(info);
                        string UpdateTag = rdr["UpdateTag"].ToString();
                        if (int.Parse(UpdateTag) > int.Parse(maxFlagNum))
                        {
                            maxFlagNum = UpdateTag;
                        }
                        insert++;
                    }
                    else
                    {
                        info.TypeId = rdr["商品系统编码"].ToString();


                        if (mGlobal.FlagEnableSyncPbaseinfo.Equals("1"))
                        {
                            info.Code = rdr["商品编码"].ToString();
                            info.ExtendField1 = proFullName;
                            info.Unit = rdr["基本单位"].ToString();
                            info.ExtendField6 = rdr["分类编号"].ToString();
                            info.SimpleN = rdr["商品拼音码"].ToString();
                        }
                        if (mGlobal.FlagEnableSyncProductName.Equals("1"))
                        {
                            info.Name = mGlobal.SystemType.Contains("百旺") ? System.Text.Encoding.Default.GetByteCount(proName) > 86 ? proName.CutByteString(86) : proName :
                                System.Text.Encoding.Default.GetByteCount(proName) > 100 ? proName.CutByteString(100) : proName;
                        }
                        if (mGlobal.FlagEnableSyncSku.Equals("1"))
                        {
                            info.Sku = System.Text.Encoding.Default.GetByteCount(proGg) > 40 ? proGg.CutByteString(40) : proGg;
                        }
                        if (mGlobal.FlagEnableSyncType.Equals("1"))
                        {
                            info.ExtendField4 = System.Text.Encoding.Default.GetByteCount(proXh) > 40 ? proXh.CutByteString(40) : proXh;
                        }

                        SetValue("DutyCode", ref info, rdr, ColumnNameAlias);
                        SetValue("ExtendField5", ref info, rdr, ColumnNameAlias);

                        BLLFactory<BLL.GarvoDex_Product>.Instance.Update(info, info.ID);
                        string UpdateTag = rdr["UpdateTag"].ToString();
                        if (int.Parse(UpdateTag) > int.Parse(maxFlagNum))
                        {
                            maxFlagNum = UpdateTag;
                        }
                        modify++;
                    }
                    int progress = Convert.ToInt32(portion * j);
                    worker.ReportProgress(progress);      //异步连接进度条
                    j++;
                }
            }


            #endregion
            // UpdateAccountMaxFlag takes the customer watermark first and the product watermark
            // second. The stored customer value is passed through unchanged.
            if (!maxFlagNum.Equals(accountBookManage.MaxFlagProduct))
            {
                Portal.gc.UpdateAccountMaxFlag(accountBookManage.MaxFlagCustomer, maxFlagNum);
            }
            insertNum = insert;
            modifyNum = modify;
        }
    }

}

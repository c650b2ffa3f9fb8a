using ExtensionHelper;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.AccountBook;
using GarvoDex.BillingAssistant.UI.Other;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.KP;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// 第三方账表数据同步类
    /// </summary>
    public class DataSyncZDY : BaseDataSync
    {
        /// <summary>
        /// 单据种类
        /// </summary>
        private string billtype = string.Empty;
        /// <summary>
        /// 构造函数
        /// </summary>
        public DataSyncZDY()
        { 

        }
        /// <summary>
        /// Returns the header query for the bill types named in billImportPara.BillType, or null
        /// after showing an error when none of them yields SQL. Each name is trimmed and compared
        /// with BillType[0] to BillType[9], and the matching SQLAn_1 template is formatted with
        /// seven arguments: {0} DateFrom, {1} DateTo, {2} BillFrom, {3} Customer, {4} StypeID, {5}
        /// Comment and {6} Explain. The pieces are joined with " union all " and wrapped as a
        /// derived table named bb, so every template must return the same column list.
        /// </summary>
        private string BuilderSql(BillImportPara billImportPara)
        {
            // An empty or null BillType leaves this array empty, so the loop adds nothing and the
            // method ends in the error branch below.
            string[] types = new string[] { };
            if (!string.IsNullOrEmpty(billImportPara.BillType))
            {
                // Split keeps the spaces around each name: "A, B" gives "A" and " B", and the loop
                // trims each one before comparing it with BillType.
                types = billImportPara.BillType.Split(',');
            }
            string ids = "";
            if (billImportPara.BillIDList != null)
            {
                // Builds a comma list of quoted IDs; IDs 7 and 9 give "'7','9'" once the trailing
                // comma is trimmed. Each ID passes through Convert.ToString and EscapeSql, so a
                // quote inside an ID is doubled instead of closing the literal.
                for (int i = 0; i < billImportPara.BillIDList.Count; i++)
                {
                    ids += "'" + EscapeSql(Convert.ToString(billImportPara.BillIDList[i])) + "',";
                }
            }
            ids = ids.TrimEnd(',');
            string comment = EscapeSql(billImportPara.Comment);
            string explain = EscapeSql(billImportPara.Explain);
            // The order of this array fixes the placeholder numbers every SQLAn_1 template relies
            // on. EscapeSqlArg doubles quotes only in string values and passes dates, numbers and
            // null through untouched, so string.Format renders them with its own formatting, and a
            // null argument renders as empty text.
            object[] formatArgs = new object[] { EscapeSqlArg(billImportPara.DateFrom), EscapeSqlArg(billImportPara.DateTo), EscapeSqlArg(billImportPara.BillFrom), EscapeSqlArg(billImportPara.Customer), EscapeSqlArg(billImportPara.StypeID), comment, explain };
            string sql = "";
            string union = "";
            // union starts empty so the first template added has no separator before it; it
            // becomes " union all " at the end of each pass that is not cut short by continue,
            // e.g. types A and B with templates tA and tB give "tA union all tB".
            foreach (var tp in types)
            {
                // The ten checks are separate ifs, not else-ifs, so each name is tested against
                // every BillType entry. A continue on an empty template skips the remaining checks
                // for that name and leaves union as it was.
                if (tp.Trim().Equals(BillType[0]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA1_1))
                    {
                        continue;
                    }
                    sql += union + string.Format(Portal.gc.AccounBook.SQLA1_1, formatArgs);
                }
                if (tp.Trim().Equals(BillType[1]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA2_1))
                    {
                        continue;
                    }
                    sql += union + string.Format(Portal.gc.AccounBook.SQLA2_1, formatArgs);
                }
                if (tp.Trim().Equals(BillType[2]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA3_1))
                    {
                        continue;
                    }
                    sql += union + string.Format(Portal.gc.AccounBook.SQLA3_1, formatArgs);
                }
                if (tp.Trim().Equals(BillType[3]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA4_1))
                    {
                        continue;
                    }
                    sql += union + string.Format(Portal.gc.AccounBook.SQLA4_1, formatArgs);
                }
                if (tp.Trim().Equals(BillType[4]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA5_1))
                    {
                        continue;
                    }
                    sql += union + string.Format(Portal.gc.AccounBook.SQLA5_1, formatArgs);
                }
                if (tp.Trim().Equals(BillType[5]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA6_1))
                    {
                        continue;
                    }
                    sql += union + string.Format(Portal.gc.AccounBook.SQLA6_1, formatArgs);
                }
                if (tp.Trim().Equals(BillType[6]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA7_1))
                    {
                        continue;
                    }
                    sql += union + string.Format(Portal.gc.AccounBook.SQLA7_1, formatArgs);
                }
                if (tp.Trim().Equals(BillType[7]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA8_1))
                    {
                        continue;
                    }
                    sql += union + string.Format(Portal.gc.AccounBook.SQLA8_1, formatArgs);
                }
                if (tp.Trim().Equals(BillType[8]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA9_1))
                    {
                        continue;
                    }
                    sql += union + string.Format(Portal.gc.AccounBook.SQLA9_1, formatArgs);
                }
                if (tp.Trim().Equals(BillType[9]))
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA10_1))
                    {
                        continue;
                    }
                    sql += union + string.Format(Portal.gc.AccounBook.SQLA10_1, formatArgs);
                }
                union = " union all ";
            }
            // The test is on the text, not on a count: sql stays blank when every named type
            // either matched no BillType entry or had an empty template. GetBillData and
            // SynchroBill both treat the null return as nothing to do.
            if (string.IsNullOrWhiteSpace(sql))
            {
                MessageDxUtil.ShowError("没有选中的单据类型");
                return null;
            }
            // Wrapping the union in a derived table lets the ID filter below refer to one 单据ID
            // column for every row, whichever template produced it; each template therefore has to
            // return a column of that name.
            sql = "select *  from  ( " + sql +" ) bb ";
            // The ID filter is added whenever BillIDList is non-null, using the list built above;
            // a null list returns every bill the date, customer and type arguments let through.
            if (billImportPara.BillIDList != null)
            {
                sql += string.Format(" where 单据ID  IN ({0}) ", ids);
            }
            return sql;
        }
        /// <summary>
        /// 获取指定条件下账表的单据
        /// </summary>
        /// <param name="billImportPara">查询参数</param>
        /// <returns></returns> 
        public override DataTable GetBillData(BillImportPara billImportPara) 
        {
            // Lists source bills not yet imported locally, shaped for display: the query comes
            // from BuilderSql, the result is filtered in memory, and each remaining row gets its
            // customer resolved. A null query returns null before anything is run.
            string sql = BuilderSql(billImportPara);
            if (string.IsNullOrWhiteSpace(sql))
            {
                return null;
            }
            // Only the first result table is read; the union query yields a single table.
            DataSet ds = ExecQuery(sql);
            DataTable dataTable = ds.Tables[0];

            //需要显示的列
            string billno = "单据编号";
            // These names are both the output column names and, where they match, the names read
            // from the query result.
            string customerName = "开票名称";
            string customerCode = "单位全名";
            string amount = "金额";
            string time = "时间";
            string comment = "摘要";
            string explain = "备注";

            // CreateTable takes a comma-separated column list; the eight names fix the order in
            // which values are added for each row below, with ID first.
            DataTable dtReturn = DataTableHelper.CreateTable(string.Format("{0},{1},{2},{3},{4},{5},{6},{7}",
                "ID",
                    billno,
                    customerName,
                    customerCode,
                    amount,
                    time,
                    comment,
                    explain
                   ));

            // This is a DataTable.Select expression, not SQL sent to the server, but doubling a
            // quote is also how that expression syntax escapes one. A null Comment or Explain
            // becomes empty text, giving '%%', which places no limit on that column's text.
            string filterTxt = "摘要 like '%" + EscapeSql(billImportPara.Comment) + "%' AND 备注 like '%" + EscapeSql(billImportPara.Explain) + "%'";
            // KpStatus narrows by 开票标记 only when the query returned that column; any other
            // KpStatus value, or a result without the column, keeps invoiced and uninvoiced bills
            // alike.
            switch (billImportPara.KpStatus)
            {
                case "未开票":
                    if (dataTable.Columns.Contains("开票标记"))
                        filterTxt += " AND 开票标记=0";
                    break;
                case "已开票":
                    if (dataTable.Columns.Contains("开票标记"))
                        filterTxt += " AND 开票标记=1";
                    break;
                default:
                    break;
            }

            //检验单号是否已经读取
            List<GarvoDex_BillInfo> list = BLLFactory<GarvoDex_Bill>.Instance.GetAll();
            // Quotes every SaleNo from the local bill list, e.g. "'S1','S2'"; the list comes from
            // GetAll on each call, so every bill stored locally is excluded regardless of its
            // status.
            string saleNos = string.Join(",", list.Select(o => "'" + o.SaleNo + "'"));

            // The NOT IN clause is added only when at least one local bill exists, so no empty
            // list is written into the filter.
            if (list.Count > 0)
            {
                filterTxt += " AND " + billno + " NOT IN (" + saleNos + ")";
            }

            // Select applies the combined filter to the whole result and returns references to
            // rows of dataTable itself, so any change made to a row below edits that table rather
            // than a copy.
            DataRow[] rows = dataTable.Select(filterTxt);
            foreach (DataRow row in rows)
            {
                // customerNo starts as the raw 单位系统编码 and customerN as empty; both stay that way
                // when no customer can be found or created, so the row is still listed, with a
                // blank name.
                string customerNo = Convert.ToString(row["单位系统编码"]);
                string customerN = "";
                // Looks locally by TypeId first and only queries the source through
                // SynchroCustomerWithBill when that misses; the fallback also inserts or updates
                // the local customer as a side effect of listing.
                GarvoDex_CustomerInfo entity = BLLFactory<GarvoDex_Customer>.Instance.FindByTypeId(Convert.ToString(row["单位系统编码"]));
                if (entity == null)
                    entity = SynchroCustomerWithBill(Convert.ToString(row["单位系统编码"]));
                if (entity != null)
                {
                    // The output 开票名称 column receives the local Name and the 单位全名 column receives
                    // ExtendField1, which SynchroCustomerWithBill fills from the source 单位全名.
                    customerNo = entity.ExtendField1;
                    customerN = entity.Name;
                }

                //红票记录退货，作为正数统计到统计表
                if (billtype.Equals(BillType[3]))
                {
                    row["金额"] = -Convert.ToDecimal(row["金额"]);
                }

                String branchId = string.Empty;
                if (row.Table.Columns.Contains("分支机构"))
                {
                    branchId = row["分支机构"].ToString();
                }
                // The amount is written as N2 text, e.g. 1234.5 becomes "1,234.50" in a culture
                // that groups with commas, so the value added for 金额 is a string rather than a
                // number.
                dtReturn.Rows.Add(new object[] { 
                    row["单据ID"],  row["单据编号"], customerN, customerNo, Convert.ToDecimal(row["金额"]).ToString("N2"),row["时间"],row["摘要"],row["备注"]
                });
            }

            // Only rows that passed every filter reach the returned table; the raw query result is
            // not returned.
            return dtReturn;
        }
        /// <summary>
        /// 同步销货单据
        /// </summary>
        /// <param name="billImportPara">同步参数</param>
        /// <param name="worker">后台工具</param>
        /// <param name="totalbillNum">账表单据总数</param>
        /// <param name="insertbillNum">成功的数量</param>
        /// <param name="modifybillNum">修改的数量</param>
        /// <param name="totalSumNum">涉及到的账表商品总数量</param>
        /// <param name="insertSumNum">成功的商品统计数量</param>
        public override void SynchroBill(BillImportPara billImportPara, BackgroundWorker worker, 
            out int totalbillNum,out int insertbillNum,out int modifybillNum,out int totalSumNum,out int insertSumNum)
        {
            // Imports the bills selected by billImportPara in two queries: headers through
            // BuilderSql, then lines through the SQLAn_2 templates formatted with the header IDs
            // grouped by type. A header whose number is not stored locally becomes a new bill with
            // its lines; one stored with Status 0 has its lines replaced and header refreshed; any
            // other status is left alone. All five counters are set to 0 on each early exit.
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
            string[] T_types = new string[] { };

            //按单据种类,查询符合的单据集合
            DataSet ds = ExecQuery(sql);
            //增加备注列，用于存放导入源单据备注字段
            if (!ds.Tables[0].Columns.Contains("备注"))
            {
                // Adds 备注 with an empty default when the templates did not return it, so the
                // header loop can read that column on every row without checking for it.
                DataColumn dcBZ = new DataColumn("备注",typeof(string));
                dcBZ.DefaultValue = "";
                ds.Tables[0].Columns.Add(dcBZ);
            }
            DataTable dt = ds.Tables[0];
            DataView dv = dt.DefaultView;
            // Distinct 类型名称 values in the header result decide which detail templates run, so
            // every SQLAn_1 template must return a 类型名称 column.
            DataTable dt2 = dv.ToTable(true, new string[] { "类型名称" });
            T_types = dt2.AsEnumerable().Select(d => d.Field<string>("类型名称").ToString()).ToArray<string>();
            DataTableReader dr = ds.CreateDataReader();
            Dictionary<string, string> columnTypeBillID = new Dictionary<string, string>();
            foreach (string typeName in T_types)
            {
                // A type name missing from BillType stops the import before any local write, after
                // an error message; the headers already read are dropped.
                if (!BillType.Contains(typeName))
                {
                    MessageDxUtil.ShowError(string.Format("单据类型{0}不存在", typeName));
                    totalbillNum = 0;
                    insertbillNum = 0;
                    modifybillNum = 0;
                    totalSumNum = 0;
                    insertSumNum = 0;
                    return;
                }
                string ids1 = "";
                string str_billtype1 = typeName.Replace("'", "");
                // Quotes are removed from the name before it goes into the RowFilter text. The
                // filter is set on dt.DefaultView and is still set after this loop, which is why
                // the bill count further down uses a new DataView.
                dv.RowFilter = string.Format("类型名称 = '{0}'", str_billtype1.Trim());
                DataTable dt3 = dv.ToTable();
                foreach (DataRow row in dt3.Rows)
                {
                    // Builds this type's quoted, escaped ID list, e.g. "'101','102'", which
                    // becomes the {0} argument of the type's SQLAn_2 template.
                    ids1 = ids1 + "'" + EscapeSql(row["单据ID"]?.ToString()) + "',";
                }
                ids1 = ids1.TrimEnd(',');
                // Keys cannot repeat here because T_types came from a distinct projection of 类型名称.
                columnTypeBillID.Add(typeName, ids1);
            }
            string tmpsqlB = string.Empty;
            //循环语句
            foreach (KeyValuePair<string, string> kvp in columnTypeBillID)
            {
                //单据内容
                string str_billtype2 = kvp.Key.Replace("'", "");
                // Each matched type whose SQLAn_2 template is non-empty adds its detail query
                // followed by " union all "; a matched type with an empty template adds nothing,
                // so its bills get no lines. BillType[0] and BillType[1] are matched by equality.
                if (str_billtype2.Trim().Equals(BillType[0]))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA1_2))
                    {
                        tmpsqlB += string.Format(Portal.gc.AccounBook.SQLA1_2, kvp.Value);
                        tmpsqlB += " union all ";
                    }
                }
                if (str_billtype2.Trim().Equals(BillType[1]))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA2_2))
                    {
                        tmpsqlB += string.Format(Portal.gc.AccounBook.SQLA2_2, kvp.Value);
                        tmpsqlB += " union all ";
                    }
                }
                // From BillType[2] on, the test is BillType[i].StartsWith(name): a type name
                // matches every entry that begins with it, so one name can run several detail
                // templates, each with the same ID list.
                if (BillType[2].StartsWith(str_billtype2))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA3_2))
                    {
                        tmpsqlB += string.Format(Portal.gc.AccounBook.SQLA3_2, kvp.Value);
                        tmpsqlB += " union all ";
                    }
                }
                if (BillType[3].StartsWith(str_billtype2))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA4_2))
                    {
                        tmpsqlB += string.Format(Portal.gc.AccounBook.SQLA4_2, kvp.Value);
                        tmpsqlB += " union all ";
                    }
                }
                if (BillType[4].StartsWith(str_billtype2))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA5_2))
                    {
                        tmpsqlB += string.Format(Portal.gc.AccounBook.SQLA5_2, kvp.Value);
                        tmpsqlB += " union all ";
                    }
                }

                if (BillType[5].StartsWith(str_billtype2))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA6_2))
                    {
                        tmpsqlB += string.Format(Portal.gc.AccounBook.SQLA6_2, kvp.Value);
                        tmpsqlB += " union all ";
                    }
                }

                if (BillType[6].StartsWith(str_billtype2))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA7_2))
                    {
                        tmpsqlB += string.Format(Portal.gc.AccounBook.SQLA7_2, kvp.Value);
                        tmpsqlB += " union all ";
                    }
                }

                if (BillType[7].StartsWith(str_billtype2))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA8_2))
                    {
                        tmpsqlB += string.Format(Portal.gc.AccounBook.SQLA8_2, kvp.Value);
                        tmpsqlB += " union all ";
                    }
                }

                if (BillType[8].StartsWith(str_billtype2))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA9_2))
                    {
                        tmpsqlB += string.Format(Portal.gc.AccounBook.SQLA9_2, kvp.Value);
                        tmpsqlB += " union all ";
                    }
                }
                if (BillType[9].StartsWith(str_billtype2))
                {
                    if (!string.IsNullOrEmpty(Portal.gc.AccounBook.SQLA10_2))
                    {
                        tmpsqlB += string.Format(Portal.gc.AccounBook.SQLA10_2, kvp.Value);
                        tmpsqlB += " union all ";
                    }
                }
            }
            // " union all " is 11 characters, so cutting 11 from the end removes the final
            // separator with its leading space, although EndsWith checks the text without that
            // space.
            if (tmpsqlB.EndsWith("union all "))
            {
                tmpsqlB = tmpsqlB.Substring(0, tmpsqlB.Length - 11);
            }
            // Every detail template's rows land in one table, which the header loop below filters
            // by 单据ID for each bill.
            DataSet ds1 = ExecQuery(tmpsqlB);
            // A fresh view over the header table ignores the type filter still set on
            // dt.DefaultView, so the distinct 单据编号 count covers all headers.
            DataView dv1 = new DataView(ds.Tables[0]);
            //按销售单号汇总出单据的数量,单据数量
            DataTable dt1 = dv1.ToTable(true, new string[] { "单据编号" });
            // totalbillNum counts distinct bill numbers, while the loop below visits every header
            // row in the result.
            totalbillNum = dt1.Rows.Count;
            //更新进度条
            double step = 1;
            totalSumNum = ds1.Tables[0].Rows.Count;
            //单据商品数量,商品数量
            if (totalSumNum > 0)
                step = 100 * (1 / (double)totalSumNum);
            // Walks the header table row by row in result order; each row is one pass of the
            // import loop.
            DataTableReader dr1 = ds.CreateDataReader();
            GarvoDex_BillInfo entityLocal = null;
            //总记录数
            int T_insertbillNum = 0;
            int T_modifybillNum = 0;
            int billNum = 1;//单据序号
            // Counts lines inserted across all bills of this run; it drives progress, becomes
            // insertSumNum and is the SortV fallback, so fallback sort values keep rising from one
            // bill to the next instead of restarting at 0.
            int userCountTotal = 0;//商品记录总数
            //导入销售单据信息
            while (dr1.Read())
            {
                // Per-bill totals, reset for each header row; they sum the quantities and
                // two-decimal amounts of the lines that are actually inserted.
                decimal T_Qty = 0;
                decimal T_Amt = 0;
                //销售单据明细
                var filter = "单据ID = '" + dr1["单据ID"] + "'";
                DataTable dt4 = ds1.Tables[0];
                DataView dv2 = dt4.DefaultView;
                dv2.RowFilter = filter;
                DataTable dt3 = dv2.ToTable();
                //客户档案信息
                GarvoDex_CustomerInfo customerInfo = SynchroCustomerWithBill(Convert.ToString(dr1["单位系统编码"]));
                if (customerInfo == null)
                {
                    throw new ArgumentNullException("单位系统编码:" + Convert.ToString(dr1["单位系统编码"]), "往来单位为空");
                }
                //销售单据信息
                entityLocal = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(dr1["单据编号"].ToString());
                if (entityLocal == null)
                {
                    entityLocal = new GarvoDex_BillInfo();
                    entityLocal.ID = GenerateId();
                    entityLocal.SaleNo = dr1["单据编号"].ToString();
                    // New bills start at Status 0, the status the update branch requires before it
                    // will rewrite a bill on a later import.
                    entityLocal.Status = 0;
                    entityLocal.Type = "-";
                    entityLocal.BtypeId = Convert.ToString(dr1["单位系统编码"]);
                    if (customerInfo != null)
                    {
                        entityLocal.CustomerName = customerInfo.Name;
                        entityLocal.CustomerInfo = customerInfo.Address;
                        entityLocal.CustomerTelephone = customerInfo.Telephone;
                        entityLocal.CustomerDutyNo = customerInfo.DutyNo;
                        entityLocal.CustomerBankName = customerInfo.BankName;
                        entityLocal.CustomerBank = customerInfo.BankAccount;
                        entityLocal.ExtendField1 = customerInfo.ExtendField1;
                    }
                    entityLocal.Payee = "";
                    entityLocal.Reviewer = "";
                    entityLocal.CreateTime = DateTime.Now;
                    GarvoDex_BillRelationInfo entityLocalRelation = null;
                    // Each detail row becomes one line; a row whose product cannot be found or
                    // created, or whose quantity is zero, is skipped without being counted or
                    // reported as progress.
                    foreach (DataRow dr2 in dt3.Rows)
                    {
                        // Re-reads the product from the source and upserts it locally; null comes
                        // back when the product query yields no row.
                        GarvoDex_ProductInfo productInfo = SynchroProductWithBill(dr2["商品系统编码"].ToString());//根据产品ID查询当前产品信息
                        entityLocalRelation = new GarvoDex_BillRelationInfo();
                        entityLocalRelation.ID = GenerateId();
                        entityLocalRelation.BillID = entityLocal.ID;
                        if (productInfo != null)
                        {
                            // When the per-customer-and-product settings row has a non-blank
                            // KPName, it replaces the name, sku, type, tax code, tax code name,
                            // rate and two flag fields on productInfo. productInfo was already
                            // stored by SynchroProductWithBill and is not saved again here, so
                            // these values shape only the line being built.
                            var kv = GetKHSPKpInfo(customerInfo.ID, productInfo.ID);
                            if (kv != null)
                            {
                                var kpname = kv.GetValue<string>("KPName");
                                if (!string.IsNullOrWhiteSpace(kpname))
                                {
                                    productInfo.Name = kpname;
                                    productInfo.Sku = kv.GetValue<string>("ProductSku", "");
                                    productInfo.ExtendField4 = kv.GetValue<string>("ProductType", "");
                                    productInfo.DutyCode = kv.GetValue<string>("ProductDutyCode", "");
                                    productInfo.ExtendField3 = kv.GetValue<string>("ProductDutyCodename", "");
                                    productInfo.ExtendField5 = kv.GetValue<string>("DutyPercent", "0");
                                    productInfo.ExtendField7 = kv.GetValue<int>("IsGift", 0).ToString();
                                    productInfo.ExtendField9 = kv.GetValue<int>("IsCPY", 0).ToString();
                                }
                            }
                            entityLocalRelation.ProductCode = productInfo.Code;
                            entityLocalRelation.ProductName = productInfo.Name.Replace(",", "");
                            entityLocalRelation.ProductSku = productInfo.Sku.Replace(",", "");
                            // The unit from the detail row wins when that column exists and is
                            // non-empty; otherwise the product's base unit is used.
                            if (dr2.Table.Columns.Contains("商品单位") && !string.IsNullOrEmpty(dr2["商品单位"].ToString()))
                                entityLocalRelation.ProductUnit = dr2["商品单位"].ToString();
                            else
                                entityLocalRelation.ProductUnit = productInfo.Unit;
                            entityLocalRelation.ProductDutyCode = productInfo.DutyCode;
                            entityLocalRelation.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                            entityLocalRelation.ExtendField3 = productInfo.ExtendField3;
                            entityLocalRelation.ExtendField4 = productInfo.ExtendField4;
                            // ExtendField5 holds the rate as text, with or without a percent sign:
                            // "13%" and "13" both give 13, empty text or a lone "%" gives 0, and
                            // any other non-numeric text makes Convert.ToInt32 throw, which ends
                            // the import.
                            entityLocalRelation.DutyPercent = (string.IsNullOrEmpty(productInfo.ExtendField5))
                                ? 0
                                : (string.IsNullOrEmpty(productInfo.ExtendField5.Replace("%", ""))
                                      ? 0
                                      : Convert.ToInt32(productInfo.ExtendField5.Replace("%", "")));
                            entityLocalRelation.ExtendField6 = productInfo.ExtendField6;
                            entityLocalRelation.ExtendField7 = productInfo.ExtendField7;
                            entityLocalRelation.ExtendField8 = productInfo.ExtendField9;
                        }
                        else
                        {
                            continue;
                        }

                        // PtypeId keeps the source product key, which SynExcelBill leaves empty
                        // for lines from an imported table.
                        entityLocalRelation.PtypeId = dr2["商品系统编码"].ToString();
                        if (billtype.Equals(BillType[3]))
                            entityLocalRelation.ProductNum = -Convert.ToDecimal(dr2["商品数量"]);
                        else

                            entityLocalRelation.ProductNum = Convert.ToDecimal(dr2["商品数量"]);

                        //数量为0的商品行不导入
                        if (entityLocalRelation.ProductNum == 0)
                        {
                            continue;
                        }

                        // The unit price is rounded to 15 decimals by formatting with N15 and
                        // parsing back; decimal.Parse's default style accepts the group separators
                        // N15 inserts, e.g. "1,234.500000000000000". This price is replaced
                        // further down by one derived from the amount, but the zero test for a
                        // gift line reads it first.
                        entityLocalRelation.PriceInDuty = Decimal.Parse(Convert.ToDecimal(dr2["含税单价"]).ToString("N15"));

                        if (billtype.Equals(BillType[3]))
                            entityLocalRelation.AmountInDuty = -Decimal.Parse(Convert.ToDecimal(dr2["含税金额"]).ToString("N2"));
                        else
                            entityLocalRelation.AmountInDuty = Decimal.Parse(Convert.ToDecimal(dr2["含税金额"]).ToString("N2"));
                        if (entityLocalRelation.PriceInDuty == 0)
                            entityLocalRelation.ExtendField5 = "1";//1=赠送行
                        entityLocalRelation.CreateTime = DateTime.Now;
                        // 商品顺序, when a template returns it, sets the line order; otherwise the
                        // run-wide count of inserted lines is used, starting at 0.
                        if (dr2.Table.Columns.Contains("商品顺序"))
                        { 
                            entityLocalRelation.SortV = Convert.ToInt32(dr2["商品顺序"]);
                        }
                        else
                        {
                            entityLocalRelation.SortV = userCountTotal;
                        }
                        // Totals are added before the rounding below, but the amount already has
                        // two decimals from the N2 step, so that rounding leaves it unchanged and
                        // the totals agree with the stored lines.
                        T_Qty = T_Qty + entityLocalRelation.ProductNum;
                        T_Amt = T_Amt + entityLocalRelation.AmountInDuty;
                        // Splits the tax-inclusive amount at the product rate: with 13 percent, an
                        // amount of 113.00 and quantity 2, dv0 is 1.13, DutyNum 13, AmountNoDuty
                        // 100, PriceNoDuty 50 and PriceInDuty 56.5. Each figure is rounded to 15
                        // decimals on its own, so DutyNum plus AmountNoDuty can differ from the
                        // amount in the last places.
                        if (entityLocalRelation.DutyPercent > 0)
                        {
                            var dp = Convert.ToDecimal(entityLocalRelation.DutyPercent) / 100;
                            var dv0 = 1 + dp;
                            entityLocalRelation.DutyNum = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0 * dp, 15);
                            entityLocalRelation.AmountNoDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0, 15);
                            entityLocalRelation.PriceNoDuty = Math.Round(entityLocalRelation.AmountNoDuty / entityLocalRelation.ProductNum, 15);
                            entityLocalRelation.PriceInDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / entityLocalRelation.ProductNum, 15);
                            entityLocalRelation.AmountInDuty = Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            // A zero or negative rate takes this branch with dp 0: DutyNum is 0,
                            // AmountNoDuty equals the rounded amount, and both prices are amount
                            // over quantity, e.g. 10.00 over 3 gives 3.333333333333333. Quantity
                            // cannot be 0 here because such rows were skipped above.
                            var dp = 0M;
                            var dv0 = 1 + dp;
                            entityLocalRelation.DutyNum = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0 * dp, 15);
                            entityLocalRelation.AmountNoDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0, 15);
                            entityLocalRelation.PriceNoDuty = Math.Round(entityLocalRelation.AmountNoDuty / entityLocalRelation.ProductNum, 15);
                            entityLocalRelation.PriceInDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / entityLocalRelation.ProductNum, 15);
                            entityLocalRelation.AmountInDuty = Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                        }
                        //销售单据和商品关系表
                        BLLFactory<GarvoDex_BillRelation>.Instance.Insert(entityLocalRelation);
                        // Counted only after the insert, so skipped rows do not move the progress
                        // bar; the lines are written one by one before their bill header, which is
                        // inserted after this loop.
                        userCountTotal++;

                        //更新进度条
                        int ProcessPercent = Convert.ToInt32(step * userCountTotal);
                        worker.ReportProgress(ProcessPercent);
                    }
                    // The quantity and amount totals are stored as text in ExtendField2 and
                    // ExtendField3, using the current culture's number format.
                    entityLocal.ExtendField2 = T_Qty.ToString();
                    entityLocal.ExtendField3 = T_Amt.ToString();
                    // 备注 is always present by now because of the column added earlier; 时间 has to
                    // come from the header template.
                    entityLocal.ExtendField5 = dr1["备注"].ToString();
                    entityLocal.ExtendField12 = dr1["时间"].ToString();

                    // Branch name and branch key become empty when the header query lacks those
                    // columns; 经手人 has no else, so ExtendField13 is not assigned on a new bill
                    // without that column.
                    if (readerExists(dr1, "分支机构名称"))
                    {
                        entityLocal.ExtendField9 = dr1["分支机构名称"].ToString();
                    }
                    else
                    {
                        entityLocal.ExtendField9 = "";
                    }

                    if (readerExists(dr1, "分支机构"))
                    {
                        entityLocal.ExtendField10 = dr1["分支机构"].ToString();
                    }
                    else
                    {
                        entityLocal.ExtendField10 = "";
                    }

                    if (readerExists(dr1, "经手人"))
                    {
                        entityLocal.ExtendField13 = dr1["经手人"].ToString();
                    }

                    // The current user is recorded in ExtendField14 only here; the update branch
                    // leaves the stored value.
                    entityLocal.ExtendField14 = Portal.gc.UserName;
                    //保存销售单据
                    BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_Bill>.Instance.Insert(entityLocal);
                    // Counts new bills; each header is saved after all of its lines.
                    T_insertbillNum++;
                }
                else
                {
                    // Only bills still at Status 0 are refreshed; a bill in any other status is
                    // neither changed nor counted, and its detail rows are not read.
                    if (entityLocal.Status == 0)//若单据状态为未开,则更新单据
                    {
                        entityLocal.SaleNo = dr1["单据编号"].ToString();
                        entityLocal.Status = 0;
                        entityLocal.Type = "-";
                        entityLocal.BtypeId = Convert.ToString(dr1["单位系统编码"]);
                        if (customerInfo != null)
                        {
                            entityLocal.CustomerName = customerInfo.Name;
                            entityLocal.CustomerInfo = customerInfo.Address;
                            entityLocal.CustomerTelephone = customerInfo.Telephone;
                            entityLocal.CustomerDutyNo = customerInfo.DutyNo;
                            entityLocal.CustomerBankName = customerInfo.BankName;
                            entityLocal.CustomerBank = customerInfo.BankAccount;
                            entityLocal.ExtendField1 = customerInfo.ExtendField1;
                        }
                        entityLocal.Payee = "";
                        entityLocal.Reviewer = "";
                        //先清空原来单据对应的所有商品行
                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID = '{0}' ", entityLocal.ID));
                        GarvoDex_BillRelationInfo entityLocalRelation = null;
                        foreach (DataRow dr2 in dt3.Rows)
                        {
                            // Product fields in this branch are copied from
                            // SynchroProductWithBill's result as it stands; the per-customer
                            // settings read in the insert branch are not consulted here.
                            GarvoDex_ProductInfo productInfo = SynchroProductWithBill(dr2["商品系统编码"].ToString());//根据产品ID查询当前产品信息
                            entityLocalRelation = null;
                            entityLocalRelation = new GarvoDex_BillRelationInfo();
                            entityLocalRelation.ID = GenerateId();
                            entityLocalRelation.BillID = entityLocal.ID;
                            if (productInfo != null)
                            {
                                entityLocalRelation.ProductCode = productInfo.Code;
                                entityLocalRelation.ProductName = productInfo.Name.Replace(",", "");
                                entityLocalRelation.ProductSku = productInfo.Sku.Replace(",", "");
                                //商品单位优先采用源头单据商品单位，若商品单位为空再采用插入商品时的基本单位
                                if (dr2.Table.Columns.Contains("商品单位") && !string.IsNullOrEmpty(dr2["商品单位"].ToString()))
                                    entityLocalRelation.ProductUnit = dr2["商品单位"].ToString();
                                else
                                    entityLocalRelation.ProductUnit = productInfo.Unit;
                                entityLocalRelation.ProductDutyCode = productInfo.DutyCode;
                                entityLocalRelation.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                                entityLocalRelation.ExtendField3 = productInfo.ExtendField3;
                                entityLocalRelation.ExtendField4 = productInfo.ExtendField4;
                                entityLocalRelation.DutyPercent = (string.IsNullOrEmpty(productInfo.ExtendField5))
                                    ? 0
                                    : (string.IsNullOrEmpty(productInfo.ExtendField5.Replace("%", ""))
                                          ? 0
                                          : Convert.ToInt32(productInfo.ExtendField5.Replace("%", "")));
                                entityLocalRelation.ExtendField6 = productInfo.ExtendField6;
                                entityLocalRelation.ExtendField7 = productInfo.ExtendField7;
                                entityLocalRelation.ExtendField8 = productInfo.ExtendField9;
                            }
                            else
                            {
                                continue;
                            }


                            entityLocalRelation.PtypeId = dr2["商品系统编码"].ToString();
                            if (billtype.Equals(BillType[3]))
                                entityLocalRelation.ProductNum = -Convert.ToDecimal(dr2["商品数量"]);
                            else
                                entityLocalRelation.ProductNum = Convert.ToDecimal(dr2["商品数量"]);

                            //数量为0的商品行不导入
                            if (entityLocalRelation.ProductNum == 0)
                            {
                                continue;
                            }

                            // Same rounding as the insert branch: N15 price for the gift test, an
                            // N2 amount, then the rate split that recomputes both prices from the
                            // amount.
                            entityLocalRelation.PriceInDuty = Decimal.Parse(Convert.ToDecimal(dr2["含税单价"]).ToString("N15"));
                            if (billtype.Equals(BillType[3]))
                                entityLocalRelation.AmountInDuty = -Decimal.Parse(Convert.ToDecimal(dr2["含税金额"]).ToString("N2"));
                            else
                                entityLocalRelation.AmountInDuty = Decimal.Parse(Convert.ToDecimal(dr2["含税金额"]).ToString("N2"));
                            if (entityLocalRelation.PriceInDuty == 0)
                                entityLocalRelation.ExtendField5 = "1";//1=赠送行
                            entityLocalRelation.CreateTime = DateTime.Now;
                            if (dr2.Table.Columns.Contains("商品顺序"))
                            {
                                entityLocalRelation.SortV = Convert.ToInt32(dr2["商品顺序"]);
                            }
                            else
                            {
                                // The SortV fallback continues the run-wide count, so it keeps
                                // growing across updated and new bills alike.
                                entityLocalRelation.SortV = userCountTotal;
                            }
                            T_Qty = T_Qty + entityLocalRelation.ProductNum;
                            T_Amt = T_Amt + entityLocalRelation.AmountInDuty;
                            // Same rate split as the insert branch; with 13 percent an amount of
                            // 226.00 over quantity 4 gives DutyNum 26, AmountNoDuty 200,
                            // PriceNoDuty 50 and PriceInDuty 56.5.
                            if (entityLocalRelation.DutyPercent > 0)
                            {
                                var dp = Convert.ToDecimal(entityLocalRelation.DutyPercent) / 100;
                                var dv0 = 1 + dp;
                                entityLocalRelation.DutyNum = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0 * dp, 15);
                                entityLocalRelation.AmountNoDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0, 15);
                                entityLocalRelation.PriceNoDuty = Math.Round(entityLocalRelation.AmountNoDuty / entityLocalRelation.ProductNum, 15);
                                entityLocalRelation.PriceInDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / entityLocalRelation.ProductNum, 15);
                                entityLocalRelation.AmountInDuty = Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                var dp = 0M;
                                var dv0 = 1 + dp;
                                entityLocalRelation.DutyNum = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0 * dp, 15);
                                entityLocalRelation.AmountNoDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0, 15);
                                entityLocalRelation.PriceNoDuty = Math.Round(entityLocalRelation.AmountNoDuty / entityLocalRelation.ProductNum, 15);
                                entityLocalRelation.PriceInDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / entityLocalRelation.ProductNum, 15);
                                entityLocalRelation.AmountInDuty = Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                            }
                            //销售单据和商品关系表
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(entityLocalRelation);
                            // Lines of updated bills count toward insertSumNum and progress
                            // exactly as lines of new bills do.
                            userCountTotal++;
                            //更新进度条
                            int ProcessPercent = Convert.ToInt32(step * userCountTotal);
                            worker.ReportProgress(ProcessPercent);
                        }
                        // Totals are taken from the freshly inserted lines and replace whatever
                        // the bill held before.
                        entityLocal.ExtendField2 = T_Qty.ToString();
                        entityLocal.ExtendField3 = T_Amt.ToString();
                        entityLocal.ExtendField5 = dr1["备注"].ToString();
                        entityLocal.ExtendField12 = dr1["时间"].ToString();
                        if (readerExists(dr1, "分支机构名称"))
                        {
                            entityLocal.ExtendField9 = dr1["分支机构名称"].ToString();
                        }
                        else
                        {
                            entityLocal.ExtendField9 = "";
                        }

                        if (readerExists(dr1, "分支机构"))
                        {
                            entityLocal.ExtendField10 = dr1["分支机构"].ToString();
                        }
                        else
                        {
                            entityLocal.ExtendField10 = "";
                        }

                        // Without a 经手人 column the previously stored ExtendField13 is kept.
                        if (readerExists(dr1, "经手人"))
                        {
                            entityLocal.ExtendField13 = dr1["经手人"].ToString();
                        }
                        //保存销售单据
                        BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_Bill>.Instance.Update(entityLocal, entityLocal.ID);
                        // A bill counts as modified only when the Status 0 update ran.
                        T_modifybillNum++;
                    }
                }
            }
            // insertSumNum counts lines from new and updated bills together; totalSumNum counted
            // every detail row, including rows later skipped or belonging to bills left unchanged.
            insertbillNum = T_insertbillNum;
            modifybillNum = T_modifybillNum;
            insertSumNum = userCountTotal;

        }
        /// <summary>
        /// 生成id
        /// </summary>
        /// <returns></returns>
        private string GenerateId()
        {
            // Multiplies (byte + 1) over the 16 bytes of a new GUID into a long, subtracts the
            // current tick count and writes the result as lowercase hex without leading zeros.
            // Every factor is at least 1, so the product is never 0; 16 factors of up to 256
            // exceed 64 bits and, under unchecked arithmetic, wrap. A negative result prints in
            // 64-bit two's complement, e.g. -1 gives "ffffffffffffffff", so an ID is at most 16
            // characters long.
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
            {
                i *= ((int)b + 1);
            }
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }
        /// <summary>
        /// 指定销售单查询已选择的产品同步到销售单产品明细表
        /// </summary>
        /// <param name="drs">选中的商品行</param>
        /// <param name="billId">销售单据ID</param>
        public override void SynchroBillRelation(DataRow[] drs, string vchCode, string billId,
            out int totalNum, out int insertNum, out decimal totalQty, out decimal totalAmount)
        {
            // Adds lines to an existing local bill from rows chosen by the caller, with the same
            // product lookup, unit choice, rate parsing and zero-quantity skip as SynchroBill.
            // totalNum is the number of rows passed in, insertNum the lines inserted, and the
            // quantity and amount totals cover only inserted lines.
            totalQty = 0;
            totalAmount = 0;
            totalNum = 0;
            insertNum = 0;
            // Count() is LINQ over the array, so a null array throws here before any row is read.
            totalNum = drs.Count();
            GarvoDex_BillRelationInfo entityLocal = null;
            int userCountTotal = 0;//商品记录总数
            //导入销售单据信息
            foreach (DataRow dr2 in drs)
            {
                GarvoDex_ProductInfo productInfo = SynchroProductWithBill(dr2["商品系统编码"].ToString());//根据产品ID查询当前产品信息
                #region 根据单位ID和商品ID 设置商品的含税价
                entityLocal = new GarvoDex_BillRelationInfo();
                entityLocal.ID = GenerateId();
                entityLocal.BillID = billId;
                // The new line object is built before this test, so a row whose product cannot be
                // found is dropped without being inserted or counted.
                if (productInfo == null)
                {
                    continue;
                }
                else
                {
                    entityLocal.ProductCode = productInfo.Code;
                    entityLocal.ProductName = productInfo.Name.Replace(",", "");
                    entityLocal.ProductSku = productInfo.Sku.Replace(",", "");
                    //商品单位优先采用源头单据商品单位，若商品单位为空再采用插入商品时的基本单位
                    if (dr2.Table.Columns.Contains("商品单位") && !string.IsNullOrEmpty(dr2["商品单位"].ToString()))
                        entityLocal.ProductUnit = dr2["商品单位"].ToString();
                    else
                        entityLocal.ProductUnit = productInfo.Unit;
                    entityLocal.ProductDutyCode = productInfo.DutyCode;
                    entityLocal.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                    entityLocal.ExtendField3 = productInfo.ExtendField3;
                    entityLocal.ExtendField4 = productInfo.ExtendField4;
                    entityLocal.DutyPercent = (string.IsNullOrEmpty(productInfo.ExtendField5))
                        ? 0
                        : (string.IsNullOrEmpty(productInfo.ExtendField5.Replace("%", ""))
                              ? 0
                              : Convert.ToInt32(productInfo.ExtendField5.Replace("%", "")));
                    entityLocal.ExtendField6 = productInfo.ExtendField6;
                    entityLocal.ExtendField7 = productInfo.ExtendField7;
                    entityLocal.ExtendField8 = productInfo.ExtendField9;
                }


                entityLocal.PtypeId = dr2["商品系统编码"].ToString();
                if (billtype.Equals(BillType[3]))
                    entityLocal.ProductNum = -Convert.ToDecimal(dr2["商品数量"]);
                else
                    entityLocal.ProductNum = Convert.ToDecimal(dr2["商品数量"]);

                //数量为0的商品行不导入
                if (entityLocal.ProductNum == 0)
                {
                    continue;
                }

                // Unlike SynchroBill, the unit price here stays the N15 value from the row and the
                // amount is not rounded again; only the tax-free figures are derived below.
                entityLocal.PriceInDuty = Decimal.Parse(Convert.ToDecimal(dr2["含税单价"]).ToString("N15"));
                if (billtype.Equals(BillType[3]))
                    entityLocal.AmountInDuty = -Decimal.Parse(Convert.ToDecimal(dr2["含税金额"]).ToString("N2"));
                else
                    entityLocal.AmountInDuty = Decimal.Parse(Convert.ToDecimal(dr2["含税金额"]).ToString("N2"));
                if (entityLocal.PriceInDuty == 0)
                    entityLocal.ExtendField5 = "1";//1=赠送行
                entityLocal.CreateTime = DateTime.Now;
                if (dr2.Table.Columns.Contains("商品顺序"))
                {
                    entityLocal.SortV = Convert.ToInt32(dr2["商品顺序"]);
                }
                else
                {
                    // The fallback sort order is the number of lines inserted so far in this call,
                    // starting at 0.
                    entityLocal.SortV = userCountTotal;
                }
                totalQty = totalQty + entityLocal.ProductNum;
                totalAmount = totalAmount + entityLocal.AmountInDuty;

                // With 13 percent, an amount of 113.00 and quantity 4, DutyNum is 13, AmountNoDuty
                // 100 and PriceNoDuty 25, while PriceInDuty keeps the row's own value.
                if (entityLocal.DutyPercent > 0)
                {
                    var dp = Convert.ToDecimal(entityLocal.DutyPercent) / 100;
                    var dv0 = 1 + dp;
                    entityLocal.DutyNum = Math.Round(entityLocal.AmountInDuty / dv0 * dp, 15);
                    entityLocal.AmountNoDuty = Math.Round(entityLocal.AmountInDuty / dv0, 15);
                    entityLocal.PriceNoDuty = Math.Round(entityLocal.AmountNoDuty / entityLocal.ProductNum, 15);
                }
                else
                {
                    var dp = 0M;
                    var dv0 = 1 + dp;
                    entityLocal.DutyNum = Math.Round(entityLocal.AmountInDuty / dv0 * dp, 15);
                    entityLocal.AmountNoDuty = Math.Round(entityLocal.AmountInDuty / dv0, 15);
                    entityLocal.PriceNoDuty = Math.Round(entityLocal.AmountNoDuty / entityLocal.ProductNum, 15);
                }
                //销售单据和商品关系表
                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(entityLocal);
                userCountTotal++;
                #endregion


            }
            // insertNum can be lower than totalNum by the rows skipped for a missing product or a
            // zero quantity.
            insertNum = userCountTotal;
        }
        /// <summary>
        /// 根据往来单位ID查询账表单位信息，本地不存在则插入，存在则按设置更新
        /// </summary>
        /// <param name="btypeid">往来单位ID</param>
        /// <returns>返回单位信息</returns>
        private GarvoDex_CustomerInfo SynchroCustomerWithBill(string btypeid)
        {
            // Fetches one customer with the SQLB1_2 template, {0} being the key, and upserts it
            // locally. The local match is on Rec when the result has that column and on 单位编码
            // otherwise, using only the first result row. Returns null when the query yields no
            // row, otherwise the inserted or updated record.
            PageGlobal wt = new PageGlobal();
            // The flags read below come from a GlobalParameter fetched on each call, separate from
            // Portal.gc, which supplies the template.
            GlobalParameter gc = wt.GetGlobalParameter();
            string s = String.Format(Portal.gc.AccounBook.SQLB1_2, btypeid);//单位信息
            DataSet DS = ExecQuery(s);
            DataTableReader dr = DS.CreateDataReader();
            GarvoDex_CustomerInfo T_BaseCustomerInfo = null;
            // readerExists inspects the result's schema, so the choice between Rec and code
            // matching is made before any row is read and holds even for an empty result.
            if (readerExists(dr, "Rec"))
            {
                if (dr.Read())
                {
                    T_BaseCustomerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByCloname("Rec", dr["Rec"].ToString());
                    if (T_BaseCustomerInfo == null)
                    {
                        // A new customer takes its invoice name from 客户开票名称 and keeps 单位全名 in
                        // ExtendField1, the value GetBillData shows in its full-name column.
                        T_BaseCustomerInfo = new GarvoDex_CustomerInfo();
                        T_BaseCustomerInfo.ID = GenerateId();
                        T_BaseCustomerInfo.Rec = Convert.ToInt32(dr["Rec"]);
                        //联动
                        T_BaseCustomerInfo.TypeId = dr["单位系统编码"].ToString();
                        T_BaseCustomerInfo.Code = dr["单位编码"].ToString();
                        T_BaseCustomerInfo.Name = dr["客户开票名称"].ToString();
                        T_BaseCustomerInfo.SimpleN = dr["单位拼音码"].ToString();
                        T_BaseCustomerInfo.DutyNo = dr["税号"].ToString();
                        T_BaseCustomerInfo.Address = dr["地址"].ToString();
                        T_BaseCustomerInfo.Telephone = dr["电话"].ToString();
                        T_BaseCustomerInfo.BankName = dr["开户银行"].ToString();
                        T_BaseCustomerInfo.BankAccount = dr["银行账号"].ToString();
                        T_BaseCustomerInfo.ExtendField1 = dr["单位全名"].ToString();
                        T_BaseCustomerInfo.CreateTime = DateTime.Now;
                        BLLFactory<GarvoDex_Customer>.Instance.Insert(T_BaseCustomerInfo);
                    }
                    else
                    {
                        // For an existing customer TypeId is always refreshed; code, pinyin and
                        // full name change only when FlagEnableSyncBbaseinfo is "1", and tax,
                        // address, phone, bank and invoice name only when FlagEnableSyscCustomer
                        // is "1". Update runs even when neither flag is set.
                        T_BaseCustomerInfo.TypeId = dr["单位系统编码"].ToString();
                        if (gc.FlagEnableSyncBbaseinfo.Equals("1"))
                        {
                            T_BaseCustomerInfo.Code = dr["单位编码"].ToString();
                            T_BaseCustomerInfo.SimpleN = dr["单位拼音码"].ToString();
                            T_BaseCustomerInfo.ExtendField1 = dr["单位全名"].ToString();
                        }
                        if (gc.FlagEnableSyscCustomer.Equals("1"))
                        {
                            T_BaseCustomerInfo.DutyNo = dr["税号"].ToString();
                            T_BaseCustomerInfo.Address = dr["地址"].ToString();
                            T_BaseCustomerInfo.Telephone = dr["电话"].ToString();
                            T_BaseCustomerInfo.BankName = dr["开户银行"].ToString();
                            T_BaseCustomerInfo.BankAccount = dr["银行账号"].ToString();
                            T_BaseCustomerInfo.Name = dr["客户开票名称"].ToString();
                        }
                        BLLFactory<GarvoDex_Customer>.Instance.Update(T_BaseCustomerInfo, T_BaseCustomerInfo.ID);
                    }
                }
            }
            else
            {
                // Without a Rec column the match is on 单位编码, and a newly created record gets no
                // Rec value.
                if (dr.Read())
                {
                    T_BaseCustomerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(dr["单位编码"].ToString());
                    if (T_BaseCustomerInfo == null)
                    {
                        T_BaseCustomerInfo = new GarvoDex_CustomerInfo();
                        T_BaseCustomerInfo.ID = GenerateId();
                        //联动
                        T_BaseCustomerInfo.TypeId = dr["单位系统编码"].ToString();
                        T_BaseCustomerInfo.Code = dr["单位编码"].ToString();
                        T_BaseCustomerInfo.Name = dr["客户开票名称"].ToString();
                        T_BaseCustomerInfo.SimpleN = dr["单位拼音码"].ToString();
                        T_BaseCustomerInfo.DutyNo = dr["税号"].ToString();
                        T_BaseCustomerInfo.Address = dr["地址"].ToString();
                        T_BaseCustomerInfo.Telephone = dr["电话"].ToString();
                        T_BaseCustomerInfo.BankName = dr["开户银行"].ToString();
                        T_BaseCustomerInfo.BankAccount = dr["银行账号"].ToString();
                        T_BaseCustomerInfo.ExtendField1 = dr["单位全名"].ToString();
                        T_BaseCustomerInfo.CreateTime = DateTime.Now;
                        BLLFactory<GarvoDex_Customer>.Instance.Insert(T_BaseCustomerInfo);
                    }
                    else
                    {
                        // Same flag rules as the Rec branch above; only the way the local record
                        // was found differs.
                        T_BaseCustomerInfo.TypeId = dr["单位系统编码"].ToString();
                        if (gc.FlagEnableSyncBbaseinfo.Equals("1"))
                        {
                            T_BaseCustomerInfo.Code = dr["单位编码"].ToString();
                            T_BaseCustomerInfo.SimpleN = dr["单位拼音码"].ToString();
                            T_BaseCustomerInfo.ExtendField1 = dr["单位全名"].ToString();
                        }
                        if (gc.FlagEnableSyscCustomer.Equals("1"))
                        {
                            T_BaseCustomerInfo.DutyNo = dr["税号"].ToString();
                            T_BaseCustomerInfo.Address = dr["地址"].ToString();
                            T_BaseCustomerInfo.Telephone = dr["电话"].ToString();
                            T_BaseCustomerInfo.BankName = dr["开户银行"].ToString();
                            T_BaseCustomerInfo.BankAccount = dr["银行账号"].ToString();
                            T_BaseCustomerInfo.Name = dr["客户开票名称"].ToString();
                        }
                        BLLFactory<GarvoDex_Customer>.Instance.Update(T_BaseCustomerInfo, T_BaseCustomerInfo.ID);
                    }
                }
            }
            return T_BaseCustomerInfo;
        }
        /// <summary>
        /// Reads the per-customer-and-product settings row for Cid and Pid from
        /// GarvoDex_C_PKPinfoRation, with quotes in both values doubled. Any exception from the
        /// query is caught and turned into null, which the caller in SynchroBill treats the same as
        /// having no settings.
        /// </summary>
        private IDictionary<string, object> GetKHSPKpInfo(string Cid, string Pid)
        {
            try
            {
                string sql = string.Format("SELECT * FROM GarvoDex_C_PKPinfoRation WHERE Cid='{0}' AND Pid='{1}' ", EscapeSql(Cid), EscapeSql(Pid));
                var rtn = DataSync.DbHelper.GetIHashObject(sql);
                return rtn;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 根据商品ID查询账表商品信息，本地不存在则插入，存在则按设置更新
        /// </summary>
        /// <param name="ptypeid">商品ID</param>
        /// <returns>返回商品信息</returns>
        private GarvoDex_ProductInfo SynchroProductWithBill(string ptypeid)
        {
            // Fetches one product with the SQLC1_2 template, {0} being the key, and upserts it
            // locally, matching on Rec when returned and on 商品编码 otherwise, from the first row
            // only. Returns null when no row comes back.
            PageGlobal wt = new PageGlobal();
            GlobalParameter gc = wt.GetGlobalParameter();
            string s = String.Format(Portal.gc.AccounBook.SQLC1_2, ptypeid);
            DataSet DS = ExecQuery(s);
            DataTableReader dr = DS.CreateDataReader();
            //产品基本信息更新
            GarvoDex_ProductInfo T_BaseProduct = null;
            if (readerExists(dr, "Rec"))
            {
                if (dr.Read())
                {
                    T_BaseProduct = BLLFactory<GarvoDex_Product>.Instance.FindByCloname("Rec", dr["Rec"].ToString());
                    // Commas are removed from the name, full name, sku and model before anything
                    // is stored, and the byte caps below are measured on the comma-free text.
                    string name = dr["商品开票名称"].ToString().Replace(",", "");
                    string ExtendField1 = dr["商品全名"].ToString().Replace(",", "");
                    string sku = dr["规格"].ToString().Replace(",", "");
                    string ExtendField4 = dr["型号"].ToString().Replace(",", "");
                    if (T_BaseProduct == null)
                    {
                        T_BaseProduct = new GarvoDex_ProductInfo();
                        T_BaseProduct.ID = GenerateId();
                        T_BaseProduct.Rec = Convert.ToInt32(dr["Rec"]);
                        T_BaseProduct.TypeId = dr["商品系统编码"].ToString();
                        T_BaseProduct.Code = dr["商品编码"].ToString();
                        // The name is capped at 86 bytes when SystemType contains the checked
                        // marker text and at 100 bytes otherwise; sku and model are capped at 40.
                        // Lengths are byte counts in Encoding.Default, so a 45-character name of
                        // two-byte characters counts 90 bytes: it is cut under the first cap and
                        // kept whole under the second.
                        T_BaseProduct.Name = gc.SystemType.Contains("百旺")?(System.Text.Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86):name) : (System.Text.Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                        T_BaseProduct.SimpleN = dr["商品拼音码"].ToString();
                        T_BaseProduct.Sku = System.Text.Encoding.Default.GetByteCount(sku) > 40 ? TextUnit.CutByteString(sku, 40) : sku;
                        T_BaseProduct.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        T_BaseProduct.Unit = dr["基本单位"].ToString();
                        T_BaseProduct.ExtendField1 = ExtendField1;
                        T_BaseProduct.CreateTime = DateTime.Now;
                        T_BaseProduct.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        T_BaseProduct.ExtendField6 = dr["分类编号"].ToString();
                        BLLFactory<GarvoDex_Product>.Instance.Insert(T_BaseProduct);
                    }
                    else
                    {
                        // For an existing product TypeId is always refreshed; code, full name,
                        // unit, category and pinyin follow FlagEnableSyncPbaseinfo, name follows
                        // FlagEnableSyncProductName, sku FlagEnableSyncSku and model
                        // FlagEnableSyncType, each enabled by "1". Update runs whatever the flags
                        // say.
                        T_BaseProduct.TypeId = dr["商品系统编码"].ToString();
                        if (gc.FlagEnableSyncPbaseinfo.Equals("1"))
                        {
                            T_BaseProduct.Code = dr["商品编码"].ToString();
                            T_BaseProduct.ExtendField1 = ExtendField1;
                            T_BaseProduct.Unit = dr["基本单位"].ToString();
                            T_BaseProduct.ExtendField6 = dr["分类编号"].ToString();
                            T_BaseProduct.SimpleN = dr["商品拼音码"].ToString();
                        }
                        if (gc.FlagEnableSyncProductName.Equals("1"))
                        {
                            T_BaseProduct.Name = gc.SystemType.Contains("百旺")?(System.Text.Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86):name) : (System.Text.Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                        }
                        if (gc.FlagEnableSyncSku.Equals("1"))
                        {
                            T_BaseProduct.Sku = System.Text.Encoding.Default.GetByteCount(sku) > 40 ? TextUnit.CutByteString(sku, 40) : sku;
                        }
                        if (gc.FlagEnableSyncType.Equals("1"))
                        {
                            T_BaseProduct.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        }
                        BLLFactory<GarvoDex_Product>.Instance.Update(T_BaseProduct, T_BaseProduct.ID);
                    }
                }
            }
            else
            {
                if (dr.Read())
                {
                    // Code-based matching when the result has no Rec column; a product created
                    // here gets no Rec value.
                    T_BaseProduct = BLLFactory<GarvoDex_Product>.Instance.FindByCode(dr["商品编码"].ToString());
                    string name = dr["商品开票名称"].ToString().Replace(",", "");
                    string ExtendField1 = dr["商品全名"].ToString().Replace(",", "");
                    string sku = dr["规格"].ToString().Replace(",", "");
                    string ExtendField4 = dr["型号"].ToString().Replace(",", "");

                    if (T_BaseProduct == null)
                    {
                        T_BaseProduct = new GarvoDex_ProductInfo();
                        T_BaseProduct.ID = GenerateId();
                        T_BaseProduct.TypeId = dr["商品系统编码"].ToString();
                        T_BaseProduct.Code = dr["商品编码"].ToString();
                        T_BaseProduct.Name = gc.SystemType.Contains("百旺")?(System.Text.Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86):name) : (System.Text.Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                        T_BaseProduct.SimpleN = dr["商品拼音码"].ToString();
                        T_BaseProduct.Sku = System.Text.Encoding.Default.GetByteCount(sku) > 40 ? TextUnit.CutByteString(sku, 40) : sku;
                        T_BaseProduct.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        T_BaseProduct.Unit = dr["基本单位"].ToString();
                        T_BaseProduct.ExtendField1 = ExtendField1;
                        T_BaseProduct.CreateTime = DateTime.Now;
                        T_BaseProduct.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        T_BaseProduct.ExtendField6 = dr["分类编号"].ToString();
                        BLLFactory<GarvoDex_Product>.Instance.Insert(T_BaseProduct);
                    }
                    else
                    {
                        // Same per-field flags and byte caps as the Rec branch; only the lookup
                        // differs.
                        T_BaseProduct.TypeId = dr["商品系统编码"].ToString();
                        if (gc.FlagEnableSyncPbaseinfo.Equals("1"))
                        {
                            T_BaseProduct.Code = dr["商品编码"].ToString();
                            T_BaseProduct.ExtendField1 = ExtendField1;
                            T_BaseProduct.Unit = dr["基本单位"].ToString();
                            T_BaseProduct.ExtendField6 = dr["分类编号"].ToString();
                            T_BaseProduct.SimpleN = dr["商品拼音码"].ToString();
                        }
                        if (gc.FlagEnableSyncProductName.Equals("1"))
                        {
                            T_BaseProduct.Name = gc.SystemType.Contains("百旺")?(System.Text.Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86):name) : (System.Text.Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);

                        }
                        if (gc.FlagEnableSyncSku.Equals("1"))
                        {
                            T_BaseProduct.Sku = System.Text.Encoding.Default.GetByteCount(sku) > 40 ? TextUnit.CutByteString(sku, 40) : sku;
                        }
                        if (gc.FlagEnableSyncType.Equals("1"))
                        {
                            T_BaseProduct.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        }
                        BLLFactory<GarvoDex_Product>.Instance.Update(T_BaseProduct, T_BaseProduct.ID);
                    }
                }
            }
            return T_BaseProduct;
        }

        public override void SynExcelBill(DataTable dt, string SynExcelBill, BackgroundWorker worker,
            out int billNum, out int insertbillNum, out int failbillNum,
            out int totalNum, out int insertNum, out int failNum, out DataTable newdt)
        {
            // Imports bills from a caller-filled table, one bill per distinct 单据编号, and writes a
            // result message for each row into 导入结果信息. newdt refers to the same table as dt, so
            // that column and its messages land in the caller's table. A bill is kept only when
            // every one of its rows imports; otherwise its lines are removed and all its rows
            // count as failed.
            newdt = dt;
            int T_insertbillNum = 0;
            int T_failbillNum = 0;
            int userCountTotal = 1;
            var tail = "";
            //导入结果信息
            if (!newdt.Columns.Contains("导入结果信息"))
                newdt.Columns.Add("导入结果信息", Type.GetType("System.String"));
            else
            {
                for (int h = 0; h < newdt.Rows.Count; h++)
                {
                    newdt.Rows[h]["导入结果信息"] = "";
                }
            }
            DataView dv = new DataView(dt);
            //按销售单号汇总出单据的数量
            DataTable dt2 = dv.ToTable(true, new string[] { "单据编号" });

            // billNum counts distinct bill numbers, an empty one included, and totalNum counts all
            // rows; step is the progress percent per row, e.g. 8 rows give 12.5.
            billNum = dt2.Rows.Count;
            totalNum = dt.Rows.Count;
            //更新进度条
            double step = 1;
            if (totalNum > 0)
                step = 100 * (1 / (double)totalNum);
            int processCount = 0;//进度条计数器
            // Qty counts failed rows; at the end insertNum is totalNum minus Qty, e.g. 10 rows
            // with one failed 3-row bill give 7 inserted and 3 failed.
            int Qty = 0;//失败条数统计
            GarvoDex_BillInfo entityLocalSaleBillsInfo = null;
            //导入销售单据信息
            for (int k = 0; k < dt2.Rows.Count; k++)
            {
                GlobalParameter gc = new PageGlobal().GetGlobalParameter();
                // tail is cleared for each bill, so a failure in one bill does not carry over to
                // the next.
                tail = "";
                //销售单据明细
                DataRow[] drlist = dt.Select("单据编号 ='" + dt2.Rows[k]["单据编号"].ToString() + "'");
                string T_SaleNo = dt2.Rows[k]["单据编号"].ToString();
                GarvoDex_CustomerInfo customerInfo;
                // A null or blank bill number fails every row selected for it with the
                // required-field message and counts as one failed bill.
                if (dt2.Rows[k]["单据编号"] == System.DBNull.Value || string.IsNullOrWhiteSpace(dt2.Rows[k]["单据编号"].ToString()))
                {
                    for (int Rowi = 0; Rowi < drlist.Length; Rowi++)
                    {
                        //结果集
                        int tmp_index = newdt.Rows.IndexOf(drlist[Rowi]);
                        newdt.Rows[tmp_index]["导入结果信息"] = "导入失败：必填项单据编号为空";
                        Qty++;
                    }
                    T_failbillNum++;
                    continue;
                }
                // When the Select returns no rows the bill is passed over without being counted as
                // inserted or failed.
                if (drlist == null || drlist.Length == 0)
                {
                    continue;
                }
                // Only the bill's first row is checked for 客户编码* and only that row receives the
                // message, but all of the bill's rows are added to the failure count.
                if (string.IsNullOrEmpty(drlist[0]["客户编码*"].ToString()))
                {
                    //结果集
                    int tmp_index = newdt.Rows.IndexOf(drlist[0]);
                    newdt.Rows[tmp_index]["导入结果信息"] = "导入失败：客户编码为空,";
                    T_failbillNum++;
                    Qty = Qty + drlist.Length;
                    continue;
                }
                else
                {
                    // The customer comes from the bill's first row; SynExcelCustomerWithBill
                    // returns the existing record matched by 客户编码* or a newly inserted one.
                    customerInfo = SynExcelCustomerWithBill(drlist[0]["客户编码*"].ToString(), drlist);
                }
                // An existing local bill with this number sends the rows down the update path
                // further below, whatever its Status.
                entityLocalSaleBillsInfo = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(dt2.Rows[k]["单据编号"].ToString());
                if (entityLocalSaleBillsInfo == null)
                {
                    entityLocalSaleBillsInfo = new GarvoDex_BillInfo();
                    entityLocalSaleBillsInfo.ID = GenerateId();
                    entityLocalSaleBillsInfo.SaleNo = drlist[0]["单据编号"].ToString().Trim();
                    entityLocalSaleBillsInfo.Status = 0;
                    entityLocalSaleBillsInfo.Type = "-";
                    entityLocalSaleBillsInfo.BtypeId = customerInfo.TypeId;
                    if (customerInfo != null)
                    {
                        entityLocalSaleBillsInfo.CustomerName = customerInfo.Name;
                        entityLocalSaleBillsInfo.CustomerInfo = customerInfo.Address;
                        entityLocalSaleBillsInfo.CustomerTelephone = customerInfo.Telephone;
                        entityLocalSaleBillsInfo.CustomerDutyNo = customerInfo.DutyNo;
                        entityLocalSaleBillsInfo.CustomerBankName = customerInfo.BankName;
                        entityLocalSaleBillsInfo.CustomerBank = customerInfo.BankAccount;
                        entityLocalSaleBillsInfo.ExtendField1 = customerInfo.ExtendField1;
                    }
                    entityLocalSaleBillsInfo.Payee = "";
                    entityLocalSaleBillsInfo.Reviewer = "";
                    entityLocalSaleBillsInfo.CreateTime = DateTime.Now;
                    decimal T_Qty = 0;
                    decimal T_Amt = 0;

                    GarvoDex_BillRelationInfo entityLocalRelation = null;

                    // A row missing any of the four required values is marked and skipped; setting
                    // tail makes the whole bill fail after the loop, but the loop goes on so later
                    // rows still get their own messages.
                    for (int i = 0; i < drlist.Length; i++)
                    {
                        //结果集
                        int tmp_index = newdt.Rows.IndexOf(drlist[i]);
                        if (string.IsNullOrEmpty(drlist[i]["商品编码*"].ToString()) ||
                            string.IsNullOrEmpty(drlist[i]["商品数量*"].ToString()) ||
                            string.IsNullOrEmpty(drlist[i]["含税金额*"].ToString())||
                            string.IsNullOrEmpty(drlist[i]["税率*（整数）"].ToString()))
                        {
                            tail = "导入失败：必填项信息为空,";
                            newdt.Rows[tmp_index]["导入结果信息"] = "导入失败：必填项信息为空,";
                            continue;
                        }
                        try
                        {
                            // The product is upserted from the row, while the line takes its name,
                            // sku, model and unit from the row itself; the tax code and its name
                            // fall back to the product's values when either is missing in the row.
                            GarvoDex_ProductInfo productInfo = SynExcelProductWithBill(drlist[i]["商品编码*"].ToString(), drlist[i]);
                            //商品明细
                            entityLocalRelation = new GarvoDex_BillRelationInfo();

                            entityLocalRelation.ID = GenerateId();
                            entityLocalRelation.BillID = entityLocalSaleBillsInfo.ID;
                            entityLocalRelation.PtypeId = "";
                            entityLocalRelation.ProductCode = Convert.ToString(drlist[i]["商品编码*"]);
                            entityLocalRelation.ProductName = Convert.ToString(drlist[i]["商品全名"]).Replace(",", "");
                            entityLocalRelation.ExtendField1 = Convert.ToString(drlist[i]["商品全名"]).Replace(",", "");
                            entityLocalRelation.ProductSku = Convert.ToString(drlist[i]["规格"]).Replace(",", "");
                            entityLocalRelation.ExtendField4 = Convert.ToString(drlist[i]["型号"]).Replace(",", "");
                            entityLocalRelation.ProductUnit = Convert.ToString(drlist[i]["基本单位"]);
                            entityLocalRelation.ProductUnit = Convert.ToString(drlist[i]["基本单位"]);
                            entityLocalRelation.ProductNum = Convert.ToDecimal(drlist[i]["商品数量*"]);
                            // A blank 含税单价 counts as 0; a zero price with non-zero amount and
                            // quantity is then set to amount over quantity, e.g. 100 over 4 gives
                            // 25, so only a zero amount or quantity leaves the line marked as a
                            // gift.
                            entityLocalRelation.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(drlist[i]["含税单价"])) ? 0 : Convert.ToDecimal(drlist[i]["含税单价"]);
                            entityLocalRelation.AmountInDuty = Convert.ToDecimal(drlist[i]["含税金额*"]);
                            // 税率*（整数） must hold an integer; text such as "13%" makes
                            // Convert.ToInt32 throw, and the catch below turns that into a failed
                            // row.
                            entityLocalRelation.DutyPercent = Convert.ToInt32(drlist[i]["税率*（整数）"]);
                            entityLocalRelation.ExtendField3 = Convert.ToString(drlist[i]["税收编码名称"]);
                            entityLocalRelation.ProductDutyCode = Convert.ToString(drlist[i]["税收编码"]);
                            if (string.IsNullOrEmpty(entityLocalRelation.ProductDutyCode) || string.IsNullOrEmpty(entityLocalRelation.ExtendField3))
                            {
                                entityLocalRelation.ProductDutyCode = productInfo.DutyCode;
                                entityLocalRelation.ExtendField3 = productInfo.ExtendField3;
                            }
                            if (entityLocalRelation.AmountInDuty != 0 && entityLocalRelation.ProductNum != 0 && entityLocalRelation.PriceInDuty == 0)
                                entityLocalRelation.PriceInDuty = entityLocalRelation.AmountInDuty / entityLocalRelation.ProductNum;
                            entityLocalRelation.CreateTime = DateTime.Now;
                            entityLocalRelation.ExtendField7 = productInfo.ExtendField7;
                            entityLocalRelation.ExtendField8 = productInfo.ExtendField9;
                            // Sort order is the row's 1-based position among this bill's rows.
                            entityLocalRelation.SortV = i + 1;
                            if (entityLocalRelation.PriceInDuty == 0)
                                entityLocalRelation.ExtendField5 = "1";//1=赠送行
                            T_Qty = T_Qty + entityLocalRelation.ProductNum;
                            T_Amt = T_Amt + entityLocalRelation.AmountInDuty;

                            // Same split as the source import: the price is recomputed as the
                            // two-decimal amount over quantity, so a zero quantity throws a
                            // divide-by-zero here and the row fails through the catch. With 13
                            // percent, amount 113 and quantity 2 the line gets DutyNum 13,
                            // AmountNoDuty 100, PriceNoDuty 50 and PriceInDuty 56.5.
                            if (entityLocalRelation.DutyPercent > 0)//有税
                            {
                                var dp = Convert.ToDecimal(entityLocalRelation.DutyPercent) / 100;
                                var dv0 = 1 + dp;

                                entityLocalRelation.PriceInDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / entityLocalRelation.ProductNum, 15);
                                entityLocalRelation.DutyNum = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0 * dp, 15);
                                entityLocalRelation.AmountNoDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0, 15);
                                entityLocalRelation.PriceNoDuty = Math.Round(entityLocalRelation.AmountNoDuty / entityLocalRelation.ProductNum, 15);
                                entityLocalRelation.AmountInDuty = Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                var dp = 0M;
                                var dv0 = 1 + dp;
                                entityLocalRelation.PriceInDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / entityLocalRelation.ProductNum, 15);
                                entityLocalRelation.DutyNum = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0 * dp, 15);
                                entityLocalRelation.AmountNoDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0, 15);
                                entityLocalRelation.PriceNoDuty = Math.Round(entityLocalRelation.AmountNoDuty / entityLocalRelation.ProductNum, 15);
                                entityLocalRelation.AmountInDuty = Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                            }
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(entityLocalRelation);
                            processCount++;
                            //更新进度条
                            int ProcessPercent = Convert.ToInt32(step * processCount);
                            // Progress counts only lines that reached the insert, so a bill with
                            // failed rows leaves the bar short of 100.
                            worker.ReportProgress(ProcessPercent);
                        }
                        catch (Exception)
                        {
                            // Any exception while building or saving the line, such as unreadable
                            // numbers or a zero quantity, marks this row with a message naming the
                            // product of entityLocalRelation, or none when it is null, and makes
                            // the bill fail.
                            tail = "导入失败：商品" + entityLocalRelation?.ProductName + "信息有误";
                            newdt.Rows[tmp_index]["导入结果信息"] = tail;
                            continue;
                        }
                    }

                    // On failure the header was never inserted, and lines already inserted for it
                    // are deleted by BillID; all of the bill's rows count in Qty, and the rows
                    // that did import keep an empty message.
                    if (!string.IsNullOrEmpty(tail))//导入不成功，删除已导入商品数据
                    {
                        T_failbillNum++;
                        Qty = Qty + drlist.Length;
                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID = '{0}' ", entityLocalSaleBillsInfo.ID));
                    }
                    else//导入成功，修改本次导入的记录数和销售额
                    {
                        //导入结果信息
                        for (int Rows = 0; Rows < drlist.Length; Rows++)
                        {
                            //结果集
                            int tmp_index = newdt.Rows.IndexOf(drlist[Rows]);
                            // On success every row of the bill is marked, then the header is
                            // inserted with its totals and the current user.
                            newdt.Rows[tmp_index]["导入结果信息"] = "导入成功";
                        }
                        entityLocalSaleBillsInfo.ExtendField2 = T_Qty.ToString();
                        entityLocalSaleBillsInfo.ExtendField3 = T_Amt.ToString();
                        entityLocalSaleBillsInfo.ExtendField14 = Portal.gc.UserName;
                        //保存销售单据
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(entityLocalSaleBillsInfo);
                        T_insertbillNum++;
                    }

                }
                else
                {
                    //销售单据基础信息
                    entityLocalSaleBillsInfo.Type = entityLocalSaleBillsInfo.Type + k.ToString();
                    entityLocalSaleBillsInfo.ID = entityLocalSaleBillsInfo.ID;
                    entityLocalSaleBillsInfo.SaleNo = drlist[0]["单据编号"].ToString().Trim();
                    entityLocalSaleBillsInfo.Status = 0;
                    entityLocalSaleBillsInfo.Type = "-";
                    entityLocalSaleBillsInfo.BtypeId = customerInfo.TypeId;
                    if (customerInfo != null)
                    {
                        entityLocalSaleBillsInfo.CustomerName = customerInfo.Name;
                        entityLocalSaleBillsInfo.CustomerInfo = customerInfo.Address;
                        entityLocalSaleBillsInfo.CustomerTelephone = customerInfo.Telephone;
                        entityLocalSaleBillsInfo.CustomerDutyNo = customerInfo.DutyNo;
                        entityLocalSaleBillsInfo.CustomerBankName = customerInfo.BankName;
                        entityLocalSaleBillsInfo.CustomerBank = customerInfo.BankAccount;
                        entityLocalSaleBillsInfo.ExtendField1 = customerInfo.ExtendField1;
                    }
                    entityLocalSaleBillsInfo.Payee = "";
                    entityLocalSaleBillsInfo.Reviewer = "";
                    entityLocalSaleBillsInfo.CreateTime = DateTime.Now;
                    decimal T_Qty = 0;
                    decimal T_Amt = 0;

                    GarvoDex_BillRelationInfo entityLocalRelation = null;

                    for (int i = 0; i < drlist.Length; i++)
                    {
                        //结果集
                        int tmp_index = newdt.Rows.IndexOf(drlist[i]);
                        if (string.IsNullOrEmpty(drlist[i]["商品编码*"].ToString()) ||
                            string.IsNullOrEmpty(drlist[i]["商品数量*"].ToString()) ||
                            string.IsNullOrEmpty(drlist[i]["含税金额*"].ToString()) ||
                            string.IsNullOrEmpty(drlist[i]["税率*（整数）"].ToString()))
                        {
                            tail = "导入失败：必填项信息为空,";
                            newdt.Rows[tmp_index]["导入结果信息"] = "导入失败：必填项信息为空,";
                            continue;
                        }
                        try
                        {
                            string T_Bclass = BLLFactory<GarvoDex_Product>.Instance.FindMaxByTypeId();
                            GarvoDex_ProductInfo productInfo = SynExcelProductWithBill(drlist[i]["商品编码*"].ToString(), drlist[i]);
                            //查询销售单据明细
                            entityLocalRelation = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(entityLocalSaleBillsInfo.ID, Convert.ToString(drlist[i]["商品编码*"]));
                            entityLocalRelation.PtypeId = "";
                            entityLocalRelation.ProductCode = productInfo.Code;
                            entityLocalRelation.ProductName = productInfo.Name.Replace(",", "");
                            entityLocalRelation.ProductSku = productInfo.Sku.Replace(",", "");
                            entityLocalRelation.ExtendField4 = productInfo.ExtendField4;
                            entityLocalRelation.ProductUnit = productInfo.Unit;
                            entityLocalRelation.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                            entityLocalRelation.ProductDutyCode = productInfo.DutyCode;
                            entityLocalRelation.ExtendField3 = productInfo.ExtendField3;
                            entityLocalRelation.ProductNum = Convert.ToDecimal(drlist[i]["商品数量*"]);
                            entityLocalRelation.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(drlist[i]["含税单价"])) ? 0 : Convert.ToDecimal(drlist[i]["含税单价"]);
                            entityLocalRelation.AmountInDuty = Convert.ToDecimal(drlist[i]["含税金额*"]);
                            entityLocalRelation.DutyPercent = Convert.ToInt32(drlist[i]["税率*（整数）"]);
                            if (entityLocalRelation.AmountInDuty != 0 && entityLocalRelation.ProductNum != 0 && entityLocalRelation.PriceInDuty == 0)
                                entityLocalRelation.PriceInDuty = entityLocalRelation.AmountInDuty / entityLocalRelation.ProductNum;
                            entityLocalSaleBillsInfo.CreateTime = DateTime.Now;
                            entityLocalRelation.ExtendField7 = productInfo.ExtendField7;
                            entityLocalRelation.ExtendField8 = productInfo.ExtendField9;
                            // Sort order here is the run-wide count of lines written so far, not
                            // the row's position within the bill.
                            entityLocalRelation.SortV = processCount;
                            if (entityLocalRelation.PriceInDuty == 0)
                                entityLocalRelation.ExtendField5 = "1";//1=赠送行
                            T_Qty = T_Qty + entityLocalRelation.ProductNum;
                            T_Amt = T_Amt + entityLocalRelation.AmountInDuty;
                            if (entityLocalRelation.DutyPercent > 0)//有税
                            {
                                var dp = Convert.ToDecimal(entityLocalRelation.DutyPercent) / 100;
                                var dv0 = 1 + dp;
                                // Same price and tax split as the insert path, including the
                                // divide-by-zero on a zero quantity that the catch turns into a
                                // failed row.
                                entityLocalRelation.PriceInDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / entityLocalRelation.ProductNum, 15);
                                entityLocalRelation.DutyNum = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0 * dp, 15);
                                entityLocalRelation.AmountNoDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0, 15);
                                entityLocalRelation.PriceNoDuty = Math.Round(entityLocalRelation.AmountNoDuty / entityLocalRelation.ProductNum, 15);
                                entityLocalRelation.AmountInDuty = Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                var dp = 0M;
                                var dv0 = 1 + dp;
                                entityLocalRelation.PriceInDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / entityLocalRelation.ProductNum, 15);
                                entityLocalRelation.DutyNum = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0 * dp, 15);
                                entityLocalRelation.AmountNoDuty = Math.Round(Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero) / dv0, 15);
                                entityLocalRelation.PriceNoDuty = Math.Round(entityLocalRelation.AmountNoDuty / entityLocalRelation.ProductNum, 15);
                                entityLocalRelation.AmountInDuty = Math.Round(entityLocalRelation.AmountInDuty, 2, MidpointRounding.AwayFromZero);
                            }
                            BLLFactory<GarvoDex_BillRelation>.Instance.Update(entityLocalRelation, entityLocalRelation.ID);
                            processCount++;
                            //更新进度条
                            int ProcessPercent = Convert.ToInt32(step * processCount);
                            worker.ReportProgress(ProcessPercent);
                        }
                        catch (Exception)
                        {
                            tail = "导入失败：商品" + entityLocalRelation?.ProductName + "信息有误";
                            newdt.Rows[tmp_index]["导入结果信息"] = tail;
                            continue;
                        }
                    }

                    // Failure counts the bill and all its rows as failed and calls Delete on the
                    // line table with the bill's ID; the header is not updated and keeps its
                    // earlier values.
                    if (!string.IsNullOrEmpty(tail))//导入不成功，删除已导入商品数据
                    {
                        T_failbillNum++;
                        Qty = Qty + drlist.Length;
                        BLLFactory<GarvoDex_BillRelation>.Instance.Delete(entityLocalSaleBillsInfo.ID);
                    }
                    else//导入成功，修改本次导入的记录数和销售额
                    {
                        for (int Rows = 0; Rows < drlist.Length; Rows++)
                        {
                            //结果集
                            int tmp_index = newdt.Rows.IndexOf(drlist[Rows]);
                            newdt.Rows[tmp_index]["导入结果信息"] = "导入成功";
                        }
                        entityLocalSaleBillsInfo.ExtendField2 = T_Qty.ToString();
                        entityLocalSaleBillsInfo.ExtendField3 = T_Amt.ToString();
                        //更新销售单据
                        BLLFactory<GarvoDex_Bill>.Instance.Update(entityLocalSaleBillsInfo, entityLocalSaleBillsInfo.ID);
                        // Successful updates are counted together with new bills in insertbillNum.
                        T_insertbillNum++;
                    }
                }

            }

            // Counts are derived only now, so insertNum includes rows of bills skipped for an
            // empty selection, which are never added to Qty.
            insertNum = totalNum - Qty;
            failNum = Qty;
            insertbillNum = T_insertbillNum;
            failbillNum = T_failbillNum;

        }
        /// <summary>
        /// Excel导入按单据添加商品明细
        /// </summary>
        /// <param name="flag">为0时新增商品明细，否则更新已有商品明细</param>
        /// <param name="dr2">单据的商品行</param>
        /// <param name="billId">销售单据的主键</param>
        /// <param name="totalQty">合计数量</param>
        /// <param name="totalAmount">合计金额</param>
        /// <param name="newdt">导入返回的结果集</param>
        /// <param name="dt">导入的数据</param>
        /// <param name="errmsg">错误信息</param>
        private void SynExcelBillRelation(int flag, DataRow[] dr2, string billId,
            out decimal totalQty, out decimal totalAmount, out DataTable newdt, DataTable dt, out string errmsg)
        {
            // Writes the lines of one bill from imported rows: flag 0 inserts new lines, any other
            // flag updates the stored line found by bill ID and product code. errmsg keeps the
            // message of the last failed row and stays empty when all succeed. Unlike
            // SynExcelBill, prices are not recomputed from the amount; PriceNoDuty is PriceInDuty
            // divided by one plus the rate.
            GlobalParameter gc = new PageGlobal().GetGlobalParameter();
            errmsg = "";
            //在导入数据的基础上增加一个列，用于输出导入结果信息
            newdt = dt;
            // The result column is added when missing but not cleared, so messages from earlier
            // runs remain on rows this call does not mark.
            if (!newdt.Columns.Contains("导入结果信息"))
                newdt.Columns.Add("导入结果信息", Type.GetType("System.String"));
            GarvoDex_BillRelationInfo entityLocal = null;
            totalQty = 0;
            totalAmount = 0;
            // Sort order starts at 1 and advances only on success, so failed rows leave no gap in
            // the numbering.
            int userCountTotal = 1;
            for (int i = 0; i < dr2.Length; i++)
            {
                //结果集
                int tmp_index = newdt.Rows.IndexOf(dr2[i]);
                if (string.IsNullOrEmpty(dr2[i]["商品编码*"].ToString()) ||
                    string.IsNullOrEmpty(dr2[i]["商品数量*"].ToString()) ||
                    string.IsNullOrEmpty(dr2[i]["含税金额*"].ToString()) ||
                    string.IsNullOrEmpty(dr2[i]["税率*（整数）"].ToString()))
                {
                    errmsg = "导入失败：必填项信息为空,";
                    newdt.Rows[tmp_index]["导入结果信息"] = "导入失败：必填项信息为空,";
                    continue;
                }
                try
                {
                    string T_Bclass = BLLFactory<GarvoDex_Product>.Instance.FindMaxByTypeId();
                    GarvoDex_ProductInfo productInfo = SynExcelProductWithBill(dr2[i]["商品编码*"].ToString(), dr2[i]);
                    //商品明细
                    if (flag == 0 || productInfo == null)
                    {
                        entityLocal = new GarvoDex_BillRelationInfo();
                        entityLocal.ID = GenerateId();
                        entityLocal.BillID = billId;
                        entityLocal.PtypeId = "";
                        entityLocal.ProductCode = Convert.ToString(dr2[i]["商品编码*"]);
                        entityLocal.ProductName = Convert.ToString(dr2[i]["商品全名"]).Replace(",", "");
                        entityLocal.ExtendField1 = Convert.ToString(dr2[i]["商品全名"]).Replace(",", "");
                        entityLocal.ProductSku = Convert.ToString(dr2[i]["规格"]).Replace(",", "");
                        entityLocal.ExtendField4 = Convert.ToString(dr2[i]["型号"]).Replace(",", "");
                        entityLocal.ProductUnit = Convert.ToString(dr2[i]["基本单位"]);
                        entityLocal.ProductUnit = Convert.ToString(dr2[i]["基本单位"]);
                        entityLocal.ProductNum = Convert.ToDecimal(dr2[i]["商品数量*"]);
                        entityLocal.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr2[i]["含税单价"])) ? 0 : Convert.ToDecimal(dr2[i]["含税单价"]);
                        entityLocal.AmountInDuty = Convert.ToDecimal(dr2[i]["含税金额*"]);
                        entityLocal.DutyPercent = Convert.ToInt32(dr2[i]["税率*（整数）"]);
                        entityLocal.ExtendField3 = Convert.ToString(dr2[i]["税收编码名称"]);
                        entityLocal.ProductDutyCode = Convert.ToString(dr2[i]["税收编码"]);
                        if (string.IsNullOrEmpty(entityLocal.ProductDutyCode) || string.IsNullOrEmpty(entityLocal.ExtendField3))
                        {
                            entityLocal.ProductDutyCode = productInfo.DutyCode;
                            entityLocal.ExtendField3 = productInfo.ExtendField3;
                        }
                        if (entityLocal.AmountInDuty != 0 && entityLocal.ProductNum != 0 && entityLocal.PriceInDuty == 0)
                            entityLocal.PriceInDuty = entityLocal.AmountInDuty / entityLocal.ProductNum;
                        entityLocal.CreateTime = DateTime.Now;
                        entityLocal.ExtendField7 = productInfo.ExtendField7;
                        entityLocal.ExtendField8 = productInfo.ExtendField9;
                        entityLocal.SortV = userCountTotal;
                        if (entityLocal.PriceInDuty == 0)
                            entityLocal.ExtendField5 = "1";//1=赠送行
                        // Totals are added before the insert, so a row whose insert throws is
                        // still included in totalQty and totalAmount.
                        totalQty = totalQty + entityLocal.ProductNum;
                        totalAmount = totalAmount + entityLocal.AmountInDuty;
                        if (entityLocal.DutyPercent > 0)
                        {
                            var dp = Convert.ToDecimal(entityLocal.DutyPercent) / 100;
                            var dv0 = 1 + dp;
                            // With 13 percent, price 56.5 and amount 113: DutyNum 13, PriceNoDuty
                            // 50 and AmountNoDuty 100; the amount and price keep the values read
                            // from the row.
                            entityLocal.DutyNum = Math.Round(entityLocal.AmountInDuty / dv0 * dp, 15);
                            entityLocal.PriceNoDuty = Math.Round(entityLocal.PriceInDuty / dv0, 15);
                            entityLocal.AmountNoDuty = Math.Round(entityLocal.AmountInDuty / dv0, 15);
                        }
                        else
                        {
                            var dp = 0M;
                            var dv0 = 1 + dp;
                            entityLocal.DutyNum = Math.Round(entityLocal.AmountInDuty / dv0 * dp, 15);
                            entityLocal.PriceNoDuty = Math.Round(entityLocal.PriceInDuty / dv0, 15);
                            entityLocal.AmountNoDuty = Math.Round(entityLocal.AmountInDuty / dv0, 15);
                        }
                        BLLFactory<GarvoDex_BillRelation>.Instance.Insert(entityLocal);
                    }
                    else
                    {
                        // Update path: the line is found by bill ID and product code, and its
                        // descriptive fields come from the upserted product instead of the row.
                        entityLocal = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(billId, Convert.ToString(dr2[i]["商品编码*"]));
                        entityLocal.PtypeId = "";
                        entityLocal.ProductCode = productInfo.Code;
                        entityLocal.ProductName = productInfo.Name.Replace(",", "");
                        entityLocal.ProductSku = productInfo.Sku.Replace(",", "");
                        entityLocal.ExtendField4 = productInfo.ExtendField4;
                        entityLocal.ProductUnit = productInfo.Unit;
                        entityLocal.ExtendField1 = productInfo.ExtendField1.Replace(",", "");
                        entityLocal.ProductDutyCode = productInfo.DutyCode;
                        entityLocal.ExtendField3 = productInfo.ExtendField3;
                        entityLocal.ProductNum = Convert.ToDecimal(dr2[i]["商品数量*"]);
                        entityLocal.PriceInDuty = string.IsNullOrEmpty(Convert.ToString(dr2[i]["含税单价"])) ? 0 : Convert.ToDecimal(dr2[i]["含税单价"]);
                        entityLocal.AmountInDuty = Convert.ToDecimal(dr2[i]["含税金额*"]);
                        entityLocal.DutyPercent = Convert.ToInt32(dr2[i]["税率*（整数）"]);
                        if (entityLocal.AmountInDuty != 0 && entityLocal.ProductNum != 0 && entityLocal.PriceInDuty == 0)
                            entityLocal.PriceInDuty = entityLocal.AmountInDuty / entityLocal.ProductNum;
                        entityLocal.CreateTime = DateTime.Now;
                        entityLocal.ExtendField7 = productInfo.ExtendField7;
                        entityLocal.ExtendField8 = productInfo.ExtendField9;
                        entityLocal.SortV = userCountTotal;
                        if (entityLocal.PriceInDuty == 0)
                            entityLocal.ExtendField5 = "1";//1=赠送行
                        totalQty = totalQty + entityLocal.ProductNum;
                        totalAmount = totalAmount + entityLocal.AmountInDuty;
                        if (entityLocal.DutyPercent > 0)
                        {
                            var dp = Convert.ToDecimal(entityLocal.DutyPercent) / 100;
                            var dv0 = 1 + dp;
                            entityLocal.DutyNum = Math.Round(entityLocal.AmountInDuty / dv0 * dp, 15);
                            entityLocal.PriceNoDuty = Math.Round(entityLocal.PriceInDuty / dv0, 15);
                            entityLocal.AmountNoDuty = Math.Round(entityLocal.AmountInDuty / dv0, 15);
                        }
                        else
                        {
                            var dp = 0M;
                            var dv0 = 1 + dp;
                            entityLocal.DutyNum = Math.Round(entityLocal.AmountInDuty / dv0 * dp, 15);
                            entityLocal.PriceNoDuty = Math.Round(entityLocal.PriceInDuty / dv0, 15);
                            entityLocal.AmountNoDuty = Math.Round(entityLocal.AmountInDuty / dv0, 15);
                        }
                        BLLFactory<GarvoDex_BillRelation>.Instance.Update(entityLocal, entityLocal.ID);
                    }
                    userCountTotal++;
                    // Each successful row gets the success message at once; failed rows get a
                    // fixed message while errmsg names the product.
                    newdt.Rows[tmp_index]["导入结果信息"] = "导入成功";
                }
                catch (Exception)
                {
                    errmsg = "导入失败：商品" + entityLocal?.ProductName + "信息有误";
                    newdt.Rows[tmp_index]["导入结果信息"] = "导入失败：商品信息有误";
                    continue;
                }
            }

        }

        /// <summary>
        /// 根据商品编码查询本地商品信息，不存在则按导入行插入，存在则用导入行信息更新返回的对象
        /// </summary>
        /// <param name="productCode">商品编码</param>
        /// <param name="dataRow">导入的商品行</param>
        /// <returns>返回商品信息</returns>
        private GarvoDex_ProductInfo SynExcelProductWithBill(string productCode, DataRow dataRow)
        {
            // Finds the local product by code and either inserts a new one built from the row or
            // changes the found object from the row's non-empty values. The changed object is
            // returned without an Update call, so those changes are not stored by this method.
            // TypeId is cleared to empty in both cases.
            PageGlobal wt = new PageGlobal();
            GlobalParameter gc = wt.GetGlobalParameter();
            //查询商品信息
            GarvoDex_ProductInfo productInfo = BLLFactory<GarvoDex_Product>.Instance.FindByCode(productCode);
            //过滤商品全名、规格、型号中的","
            string name_NS = dataRow["商品全名"].ToString().Replace(",", "");
            string sku_NS = dataRow["规格"].ToString().Replace(",", "");
            string modelno_NS = dataRow["型号"].ToString().Replace(",", "");
            // Read before the branch; only its IsCPYEnterprise value is used, in the tax code rule
            // below.
            GarvoDex.BillingAssistant.UI.Settings.DataCustomerInfo g = new GarvoDex.BillingAssistant.UI.Settings.PageSaleInformation().GetCustomerInfo();
            if (productInfo == null)
            {
                productInfo = new GarvoDex_ProductInfo();
                productInfo.ID = GenerateId();
                productInfo.TypeId = "";
                productInfo.Code = dataRow["商品编码*"].ToString();
                // The name cap matches the other sync paths: 86 bytes with the checked SystemType
                // marker, 100 otherwise; the sku is capped at 40 bytes, while the model is stored
                // uncapped and ExtendField1 keeps the full comma-free name.
                productInfo.Name = gc.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(name_NS) > 86 ? TextUnit.CutByteString(name_NS, 86) : name_NS) : (System.Text.Encoding.Default.GetByteCount(name_NS) > 100 ? TextUnit.CutByteString(name_NS, 100) : name_NS);
                productInfo.Sku = System.Text.Encoding.Default.GetByteCount(sku_NS) > 40 ? TextUnit.CutByteString(sku_NS, 40) : sku_NS;
                productInfo.Unit = dataRow["基本单位"].ToString();
                productInfo.ExtendField1 = name_NS;
                productInfo.CreateTime = DateTime.Now;
                productInfo.ExtendField4 = modelno_NS;
                // A tax code is taken only when getDutyCodeName returns a name for it; an unknown
                // code leaves DutyCode and ExtendField3 unset. When IsCPYEnterprise is not "1" and
                // the code starts with Portal.gc.CPYStr, a fixed code and name are stored in place
                // of the row's.
                string T_P_DutyCode = dataRow["税收编码"].ToString();
                if (!string.IsNullOrEmpty(T_P_DutyCode))
                {
                    string T_P_DutyCodeName = Portal.gc.getDutyCodeName(T_P_DutyCode);
                    if (!string.IsNullOrEmpty(T_P_DutyCodeName))
                    {
                        if (g.IsCPYEnterprise != "1" && T_P_DutyCode.StartsWith(Portal.gc.CPYStr))
                        {
                            productInfo.DutyCode = "1070101990000000000";
                            productInfo.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            productInfo.DutyCode = T_P_DutyCode;
                            productInfo.ExtendField3 = T_P_DutyCodeName;
                        }
                    }
                }
                BLLFactory<GarvoDex_Product>.Instance.Insert(productInfo);
            }
            else
            {
                // For an existing product, name and full name, sku, unit and model are overwritten
                // only by non-empty row values, so blank cells keep the current data; here the
                // model is capped at 40 bytes, and the tax code rule matches the insert branch.
                productInfo.TypeId = "";
                productInfo.Code = dataRow["商品编码*"].ToString();
                if (!string.IsNullOrEmpty(dataRow["商品全名"].ToString()))
                {
                    productInfo.ExtendField1 = dataRow["商品全名"].ToString().Replace(",", "");
                    productInfo.Name = gc.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(name_NS) > 86 ? TextUnit.CutByteString(name_NS, 86) : name_NS) : (System.Text.Encoding.Default.GetByteCount(name_NS) > 100 ? TextUnit.CutByteString(name_NS, 100) : name_NS);
                }
                if (!string.IsNullOrEmpty(dataRow["规格"].ToString()))
                {
                    productInfo.Sku = System.Text.Encoding.Default.GetByteCount(sku_NS) > 40 ? TextUnit.CutByteString(sku_NS, 40) : sku_NS;
                }
                if (!string.IsNullOrEmpty(dataRow["基本单位"].ToString()))
                    productInfo.Unit = dataRow["基本单位"].ToString();
                if (!string.IsNullOrEmpty(dataRow["型号"].ToString()))
                {
                    productInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(modelno_NS) > 40 ? TextUnit.CutByteString(modelno_NS, 40) : modelno_NS;
                }
                string T_P_DutyCode = dataRow["税收编码"].ToString();
                if (!string.IsNullOrEmpty(T_P_DutyCode))
                {
                    string T_P_DutyCodeName = Portal.gc.getDutyCodeName(T_P_DutyCode);
                    if (!string.IsNullOrEmpty(T_P_DutyCodeName))
                    {
                        if (g.IsCPYEnterprise != "1" && T_P_DutyCode.StartsWith(Portal.gc.CPYStr))
                        {
                            productInfo.DutyCode = "1070101990000000000";
                            productInfo.ExtendField3 = "其他石油制品";
                        }
                        else
                        {
                            productInfo.DutyCode = T_P_DutyCode;
                            productInfo.ExtendField3 = T_P_DutyCodeName;

                        }
                    }
                }
            }

            return productInfo;
        }
        /// <summary>
        /// 根据客户编码查询本地单位信息，不存在则按导入行插入，存在则用导入行信息更新返回的对象
        /// </summary>
        /// <param name="UserCode">客户编码</param>
        /// <param name="dr">导入的单据行</param>
        /// <returns>返回单位信息</returns>
        private GarvoDex_CustomerInfo SynExcelCustomerWithBill(string UserCode, DataRow[] dr)
        {
            // Finds a local customer by UserCode; a new one is built from the bill's first row and
            // inserted, with 客户全名 as both Name and ExtendField1 and an empty TypeId and pinyin. An
            // existing one is changed in memory from that row and returned without an Update call.
            PageGlobal wt = new PageGlobal();
            GlobalParameter gc = wt.GetGlobalParameter();
            string T_B_UserID = BLLFactory<GarvoDex_Customer>.Instance.FindMaxByTypeId(); ;

            var T_BaseCustomerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(UserCode);
            if (T_BaseCustomerInfo == null)
            {
                T_BaseCustomerInfo = new GarvoDex_CustomerInfo();
                T_BaseCustomerInfo.ID = GenerateId();
                T_BaseCustomerInfo.TypeId = "";
                T_BaseCustomerInfo.Code = dr[0]["客户编码*"].ToString();
                T_BaseCustomerInfo.Name = dr[0]["客户全名"].ToString();
                T_BaseCustomerInfo.SimpleN = "";
                T_BaseCustomerInfo.DutyNo = dr[0]["税号"].ToString();
                T_BaseCustomerInfo.Address = dr[0]["地址"].ToString();
                T_BaseCustomerInfo.Telephone = dr[0]["电话"].ToString();
                T_BaseCustomerInfo.BankName = dr[0]["开户银行"].ToString();
                T_BaseCustomerInfo.BankAccount = dr[0]["银行账号"].ToString();
                T_BaseCustomerInfo.ExtendField1 = dr[0]["客户全名"].ToString();
                T_BaseCustomerInfo.CreateTime = DateTime.Now;
                BLLFactory<GarvoDex_Customer>.Instance.Insert(T_BaseCustomerInfo);
            }
            else
            {
                T_BaseCustomerInfo.TypeId = "";
                T_BaseCustomerInfo.Code = dr[0]["客户编码*"].ToString();
                T_BaseCustomerInfo.ExtendField1 = dr[0]["客户全名"].ToString();
                T_BaseCustomerInfo.SimpleN = "";
                // Tax number, address and bank account change only when the row has a value;
                // telephone and bank name are always overwritten, blank cells included. Name is
                // not changed, only ExtendField1.
                if (!string.IsNullOrEmpty(dr[0]["税号"].ToString())) T_BaseCustomerInfo.DutyNo = dr[0]["税号"].ToString();
                if (!string.IsNullOrEmpty(dr[0]["地址"].ToString())) T_BaseCustomerInfo.Address = dr[0]["地址"].ToString();
                T_BaseCustomerInfo.Telephone = dr[0]["电话"].ToString();
                T_BaseCustomerInfo.BankName = dr[0]["开户银行"].ToString();
                if (!string.IsNullOrEmpty(dr[0]["银行账号"].ToString())) T_BaseCustomerInfo.BankAccount = dr[0]["银行账号"].ToString();
            }

            return T_BaseCustomerInfo;
        }

        /// <summary>
        /// 获取往来单位
        /// </summary>
        /// <returns></returns>
        public override DataTable GetGjpCustomer()
        {
            //往来单位列
            string customerName = "单位全名";
            // Lists every customer from the SQLB1_1 template as four text columns, with 单位系统编码
            // returned under the name TypeID; DBNull values become empty strings through ToString.
            string customerCode = "TypeID";
            string customerBh = "单位编码";
            string customerPyz = "单位拼音码";
            DataTable dtReturn = DataTableHelper.CreateTable(string.Format("{0},{1},{2},{3}",
                customerName, customerCode, customerBh, customerPyz
               ));

            string sourceStr = string.Empty;
            string sql = Portal.gc.AccounBook.SQLB1_1;
            DataSet ds = ExecQuery(sql);
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                dtReturn.Rows.Add(new object[] { 
                    row["单位全名"].ToString(), 
                    row["单位系统编码"].ToString(), 
                    row["单位编码"].ToString(), 
                    row["单位拼音码"].ToString() 
                });
            }

            return dtReturn;
        }
        /// <summary>
        /// 获取销售类型
        /// </summary>
        /// <returns></returns>
        public override DataTable GetSType()
        {
            //销售类型列
            string typeName = "FullName";
            // Lists sale types from the SQLH1_1 template, which must return columns named FullName
            // and TypeId.
            string typeCode = "TypeId";

            DataTable dtReturn = DataTableHelper.CreateTable(string.Format("{0},{1}",
                typeName, typeCode
               ));

            string sourceStr = string.Empty;
            string sql = Portal.gc.AccounBook.SQLH1_1;
            DataSet ds = ExecQuery(sql);
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                dtReturn.Rows.Add(new object[] { 
                    row["FullName"].ToString(), 
                    row["TypeId"].ToString()
                });
            }

            return dtReturn;
        }

        /// <summary>
        /// 同步往来单位
        /// </summary>
        /// <param name="worker">后台具</param>
        /// <param name="totalNum">总数</param>
        /// <param name="insertNum">插入数</param>
        /// <param name="modifyNum">更新数</param>
        public override void SynchroCustomer(BackgroundWorker worker, out int totalNum,
            out int insertNum, out int modifyNum)
        {
            //全局配置
            PageGlobal wt = new PageGlobal();
            // Full customer sync: every row of SQLB1_1 is upserted with the same matching and flag
            // rules as SynchroCustomerWithBill, and each row counts as either inserted or
            // modified, so the two counts add up to totalNum when the loop completes.
            GlobalParameter gc = wt.GetGlobalParameter();
            string sql = string.Empty;
            sql = Portal.gc.AccounBook.SQLB1_1;
            DataSet ds = ExecQuery(sql);
            totalNum = ds.Tables[0].Rows.Count;
            //更新进度条
            double step = 1;
            if (totalNum > 0)
                step = 100 * (1 / (double)totalNum);
            DataTableReader dr = ds.CreateDataReader();
            //单位基本信息当前值
            GarvoDex_CustomerInfo T_BaseCustomerInfo = null;
            //分别记录插入和修改的个数
            int insertNum2 = 0;
            int modifyNum2 = 0;
            //进度条记数器
            int totalNum2 = 1;
            //是否存在Rec字段；
            if (readerExists(dr, "Rec"))
            {
                // The progress counter starts at 1, so the report after the first row already
                // includes it: with 4 rows step is 25 and the reports are 25, 50, 75 and 100.
                while (dr.Read())
                {

                    T_BaseCustomerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByCloname("Rec", dr["Rec"].ToString());
                    if (T_BaseCustomerInfo == null)
                    {
                        T_BaseCustomerInfo = new GarvoDex_CustomerInfo();
                        T_BaseCustomerInfo.ID = GenerateId();
                        T_BaseCustomerInfo.Rec = Convert.ToInt32(dr["Rec"]);
                        //联动
                        T_BaseCustomerInfo.TypeId = dr["单位系统编码"].ToString();
                        T_BaseCustomerInfo.Code = dr["单位编码"].ToString();
                        T_BaseCustomerInfo.Name = dr["客户开票名称"].ToString();
                        T_BaseCustomerInfo.SimpleN = dr["单位拼音码"].ToString();
                        T_BaseCustomerInfo.DutyNo = dr["税号"].ToString();
                        T_BaseCustomerInfo.Address = dr["地址"].ToString();
                        T_BaseCustomerInfo.Telephone = dr["电话"].ToString();
                        T_BaseCustomerInfo.BankName = dr["开户银行"].ToString();
                        T_BaseCustomerInfo.BankAccount = dr["银行账号"].ToString();

                        T_BaseCustomerInfo.ExtendField1 = dr["单位全名"].ToString();
                        T_BaseCustomerInfo.CreateTime = DateTime.Now;
                        BLLFactory<GarvoDex_Customer>.Instance.Insert(T_BaseCustomerInfo);
                        insertNum2 = insertNum2 + 1;
                    }
                    else
                    {
                        // TypeId is refreshed on every existing customer; the two flags below
                        // decide which other fields follow the source.
                        T_BaseCustomerInfo.TypeId = dr["单位系统编码"].ToString();
                        if (gc.FlagEnableSyncBbaseinfo.Equals("1"))
                        {
                            T_BaseCustomerInfo.Code = dr["单位编码"].ToString();
                            T_BaseCustomerInfo.SimpleN = dr["单位拼音码"].ToString();
                            T_BaseCustomerInfo.ExtendField1 = dr["单位全名"].ToString();
                        }
                        if (gc.FlagEnableSyscCustomer.Equals("1"))
                        {
                            T_BaseCustomerInfo.DutyNo = dr["税号"].ToString();
                            T_BaseCustomerInfo.Address = dr["地址"].ToString();
                            T_BaseCustomerInfo.Telephone = dr["电话"].ToString();
                            T_BaseCustomerInfo.BankName = dr["开户银行"].ToString();
                            if (readerExists(dr, "银行账号"))
                                Console.WriteLine(dr["银行账号"].ToString());
                            T_BaseCustomerInfo.BankAccount = dr["银行账号"].ToString();
                            T_BaseCustomerInfo.Name = dr["客户开票名称"].ToString();
                        }
                        BLLFactory<GarvoDex_Customer>.Instance.Update(T_BaseCustomerInfo, T_BaseCustomerInfo.ID);
                        modifyNum2 = modifyNum2 + 1;
                    }
                    //更新进度条
                    int ProcessPercent = Convert.ToInt32(step * totalNum2);
                    worker.ReportProgress(ProcessPercent);
                    totalNum2 = totalNum2 + 1;//进度条计数器加一
                }
            }
            else
            {
                // Code-based matching when the result has no Rec column; customers created here
                // get no Rec value.
                while (dr.Read())
                {
                    T_BaseCustomerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(dr["单位编码"].ToString());
                    if (T_BaseCustomerInfo == null)
                    {
                        T_BaseCustomerInfo = new GarvoDex_CustomerInfo();
                        T_BaseCustomerInfo.ID = GenerateId();
                        //联动
                        T_BaseCustomerInfo.TypeId = dr["单位系统编码"].ToString();
                        T_BaseCustomerInfo.Code = dr["单位编码"].ToString();
                        T_BaseCustomerInfo.Name = dr["客户开票名称"].ToString();
                        T_BaseCustomerInfo.SimpleN = dr["单位拼音码"].ToString();
                        T_BaseCustomerInfo.DutyNo = dr["税号"].ToString();
                        T_BaseCustomerInfo.Address = dr["地址"].ToString();
                        T_BaseCustomerInfo.Telephone = dr["电话"].ToString();
                        T_BaseCustomerInfo.BankName = dr["开户银行"].ToString();
                        T_BaseCustomerInfo.BankAccount = dr["银行账号"].ToString();
                        T_BaseCustomerInfo.ExtendField1 = dr["单位全名"].ToString();
                        T_BaseCustomerInfo.CreateTime = DateTime.Now;
                        BLLFactory<GarvoDex_Customer>.Instance.Insert(T_BaseCustomerInfo);
                        insertNum2 = insertNum2 + 1;
                    }
                    else
                    {
                        T_BaseCustomerInfo.TypeId = dr["单位系统编码"].ToString();
                        if (gc.FlagEnableSyncBbaseinfo.Equals("1"))
                        {
                            T_BaseCustomerInfo.Code = dr["单位编码"].ToString();
                            T_BaseCustomerInfo.SimpleN = dr["单位拼音码"].ToString();
                            T_BaseCustomerInfo.ExtendField1 = dr["单位全名"].ToString();
                        }
                        if (gc.FlagEnableSyscCustomer.Equals("1"))
                        {
                            T_BaseCustomerInfo.DutyNo = dr["税号"].ToString();
                            T_BaseCustomerInfo.Address = dr["地址"].ToString();
                            T_BaseCustomerInfo.Telephone = dr["电话"].ToString();
                            T_BaseCustomerInfo.BankName = dr["开户银行"].ToString();
                            T_BaseCustomerInfo.BankAccount = dr["银行账号"].ToString();
                            T_BaseCustomerInfo.Name = dr["客户开票名称"].ToString();
                        }
                        BLLFactory<GarvoDex_Customer>.Instance.Update(T_BaseCustomerInfo, T_BaseCustomerInfo.ID);
                        modifyNum2 = modifyNum2 + 1;
                    }
                    //更新进度条
                    int ProcessPercent = Convert.ToInt32(step * totalNum2);
                    worker.ReportProgress(ProcessPercent);
                    totalNum2 = totalNum2 + 1;//进度条计数器加一
                }
            }
            insertNum = insertNum2;
            modifyNum = modifyNum2;
        }
        /// <summary>
        /// 同步开票商品
        /// </summary>
        /// <param name="worker">后台具</param>
        /// <param name="totalNum">总数</param>
        /// <param name="insertNum">插入数</param>
        /// <param name="modifyNum">更新数</param>
        public override void SynchroProduct(BackgroundWorker worker, out int totalNum,
            out int insertNum, out int modifyNum)
        {
            //全局配置
            PageGlobal wt = new PageGlobal();
            // Full product sync over SQLC1_1 with the same matching, byte caps and per-field flags
            // as SynchroProductWithBill, counting inserts and updates and reporting progress after
            // each row.
            GlobalParameter gc = wt.GetGlobalParameter();
            string sql = string.Empty;
            sql = Portal.gc.AccounBook.SQLC1_1;
            DataSet ds = ExecQuery(sql);
            totalNum = ds.Tables[0].Rows.Count;
            //更新进度条
            double step = 1;
            if (totalNum > 0)
                step = 100 * (1 / (double)totalNum);
            DataTableReader dr = ds.CreateDataReader();
            int fieldCount = dr.FieldCount;
            //产品基本信息当前值
            GarvoDex_ProductInfo T_BaseProductInfo = null;
            //分别记录插入和修改的个数
            int insertNum2 = 0;
            int modifyNum2 = 0;
            //进度条记数器
            int totalNum2 = 1;
            //是否存在Rec字段；
            if (readerExists(dr, "Rec"))
            {
                // The Rec test above decides the matching rule once for the whole result, not per
                // row.
                while (dr.Read())
                {
                    T_BaseProductInfo = BLLFactory<GarvoDex_Product>.Instance.FindByCloname("Rec", dr["Rec"].ToString());
                    string name = dr["商品开票名称"].ToString().Replace(",", "");
                    string ExtendField1 = dr["商品全名"].ToString().Replace(",", "");

                    string sku = dr["规格"].ToString().Replace(",", "");
                    string ExtendField4 = dr["型号"].ToString().Replace(",", "");
                    if (T_BaseProductInfo == null)
                    {
                        T_BaseProductInfo = new GarvoDex_ProductInfo();
                        T_BaseProductInfo.ID = GenerateId();
                        T_BaseProductInfo.Rec = Convert.ToInt32(dr["Rec"]);
                        T_BaseProductInfo.TypeId = dr["商品系统编码"].ToString();
                        T_BaseProductInfo.Code = dr["商品编码"].ToString();
                        // Name capped at 86 or 100 bytes depending on the SystemType marker, sku
                        // and model at 40, all measured in Encoding.Default bytes after commas are
                        // removed.
                        T_BaseProductInfo.Name = gc.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86) : name) : (System.Text.Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                        T_BaseProductInfo.SimpleN = dr["商品拼音码"].ToString();
                        T_BaseProductInfo.Sku = System.Text.Encoding.Default.GetByteCount(sku) > 40 ? TextUnit.CutByteString(sku, 40) : sku;
                        T_BaseProductInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        //联动
                        T_BaseProductInfo.Unit = dr["基本单位"].ToString();
                        T_BaseProductInfo.ExtendField1 = ExtendField1;

                        T_BaseProductInfo.CreateTime = DateTime.Now;
                        T_BaseProductInfo.ExtendField6 = dr["分类编号"].ToString();
                        BLLFactory<GarvoDex_Product>.Instance.Insert(T_BaseProductInfo);
                        insertNum2 = insertNum2 + 1;
                    }
                    else
                    {
                        // Existing products always get TypeId refreshed; each group of fields
                        // below follows its own "1" flag.
                        T_BaseProductInfo.TypeId = dr["商品系统编码"].ToString();
                        if (gc.FlagEnableSyncPbaseinfo.Equals("1"))
                        {
                            T_BaseProductInfo.Code = dr["商品编码"].ToString();
                            T_BaseProductInfo.ExtendField1 = ExtendField1;
                            T_BaseProductInfo.Unit = dr["基本单位"].ToString();
                            T_BaseProductInfo.ExtendField6 = dr["分类编号"].ToString();
                            T_BaseProductInfo.SimpleN = dr["商品拼音码"].ToString();
                        }
                        if (gc.FlagEnableSyncProductName.Equals("1"))
                        {
                            T_BaseProductInfo.Name = gc.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86) : name) : (System.Text.Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                        }
                        if (gc.FlagEnableSyncSku.Equals("1"))
                        {
                            T_BaseProductInfo.Sku = System.Text.Encoding.Default.GetByteCount(sku) > 40 ? TextUnit.CutByteString(sku, 40) : sku;
                        }
                        if (gc.FlagEnableSyncType.Equals("1"))
                        {
                            T_BaseProductInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        }

                        BLLFactory<GarvoDex_Product>.Instance.Update(T_BaseProductInfo, T_BaseProductInfo.ID);
                        modifyNum2 = modifyNum2 + 1;
                    }
                    //更新进度条
                    int ProcessPercent = Convert.ToInt32(step * totalNum2);
                    worker.ReportProgress(ProcessPercent);
                    totalNum2 = totalNum2 + 1;//进度条计数器加一

                }
            }
            else
            {
                // Code-based matching when the result has no Rec column, with the same caps and
                // flags as the Rec branch.
                while (dr.Read())
                {
                    T_BaseProductInfo = BLLFactory<GarvoDex_Product>.Instance.FindByCode(dr["商品编码"].ToString());
                    string name = dr["商品开票名称"].ToString().Replace(",", "");
                    string ExtendField1 = dr["商品全名"].ToString().Replace(",", "");

                    string sku = dr["规格"].ToString().Replace(",", "");
                    string ExtendField4 = dr["型号"].ToString().Replace(",", "");

                    if (T_BaseProductInfo == null)
                    {
                        T_BaseProductInfo = new GarvoDex_ProductInfo();
                        T_BaseProductInfo.ID = GenerateId();
                        T_BaseProductInfo.TypeId = dr["商品系统编码"].ToString();
                        T_BaseProductInfo.Code = dr["商品编码"].ToString();
                        T_BaseProductInfo.Name = gc.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86) : name) : (System.Text.Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                        T_BaseProductInfo.SimpleN = dr["商品拼音码"].ToString();
                        T_BaseProductInfo.Sku = System.Text.Encoding.Default.GetByteCount(sku) > 40 ? TextUnit.CutByteString(sku, 40) : sku;
                        T_BaseProductInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        //联动
                        T_BaseProductInfo.Unit = dr["基本单位"].ToString();
                        T_BaseProductInfo.ExtendField1 =ExtendField1;
                        T_BaseProductInfo.CreateTime = DateTime.Now;
                        T_BaseProductInfo.ExtendField6 = dr["分类编号"].ToString();
                        BLLFactory<GarvoDex_Product>.Instance.Insert(T_BaseProductInfo);
                        insertNum2 = insertNum2 + 1;
                    }
                    else
                    {
                        T_BaseProductInfo.TypeId = dr["商品系统编码"].ToString();
                        if (gc.FlagEnableSyncPbaseinfo.Equals("1"))
                        {
                            T_BaseProductInfo.Code = dr["商品编码"].ToString();
                            T_BaseProductInfo.ExtendField1 = ExtendField1;
                            T_BaseProductInfo.Unit = dr["基本单位"].ToString();
                            T_BaseProductInfo.ExtendField6 = dr["分类编号"].ToString();
                            T_BaseProductInfo.SimpleN = dr["商品拼音码"].ToString();
                        }
                        if (gc.FlagEnableSyncProductName.Equals("1"))
                        {
                            T_BaseProductInfo.Name = gc.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86) : name) : (System.Text.Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                        }
                        if (gc.FlagEnableSyncSku.Equals("1"))
                        {
                            T_BaseProductInfo.Sku = System.Text.Encoding.Default.GetByteCount(sku) > 40 ? TextUnit.CutByteString(sku, 40) : sku;
                        }
                        if (gc.FlagEnableSyncType.Equals("1"))
                        {
                            T_BaseProductInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        }
                        BLLFactory<GarvoDex_Product>.Instance.Update(T_BaseProductInfo, T_BaseProductInfo.ID);
                        modifyNum2 = modifyNum2 + 1;
                    }
                    //更新进度条
                    int ProcessPercent = Convert.ToInt32(step * totalNum2);
                    worker.ReportProgress(ProcessPercent);
                    totalNum2 = totalNum2 + 1;//进度条计数器加一

                }
            }
            insertNum = insertNum2;
            modifyNum = modifyNum2;
            
        }
        /// <summary>
        /// 获取商品分类
        /// </summary>
        /// <returns>商品分类数据</returns>
        public override DataTable GetProductCategory()
        {
            // Returns the first result table of SQLD1_1 unchanged, with whatever columns the
            // template yields.
            string sql = Portal.gc.AccounBook.SQLD1_1;
            DataSet ds = ExecQuery(sql);
            return ds.Tables[0];
        }

        /// <summary>
        /// 导入回写操作，将发票号、发票代码和开票时间回写到账表单据
        /// </summary>
        /// <param name="SaleNo">单据号</param>
        /// <param name="InvoiceNo">发票号</param>
        /// <param name="InvoiceCode">发票代码</param>
        /// <param name="InvoiceDate">开票时间</param>
        /// <param name="billType">单据类型</param>
        public override void ReWriteGjp(string SaleNo, string InvoiceNo, string InvoiceCode, 
            string InvoiceDate, string billType)
        {

            // Writes invoice number, code and date back to the source bill through the SQLF1_1
            // template: {0} bill number, {1} invoice number, {2} invoice code, {3} invoice date
            // and {4} bill type, each with quotes doubled. Nothing is read back.
            string sql0 = string.Format(Portal.gc.AccounBook.SQLF1_1, EscapeSql(SaleNo), 
                EscapeSql(InvoiceNo), EscapeSql(InvoiceCode), EscapeSql(InvoiceDate), EscapeSql(billType));
            ExecOperation(sql0);

        }
        /// <summary>
        /// 判断列是否存在
        /// </summary>
        /// <param name="dr">DataTableReader</param>
        /// <param name="columnName">列名</param>
        /// <returns></returns>
        public static bool readerExists(DataTableReader dr, string columnName)
        {
            // Filters the reader's schema table on ColumnName and reports whether an entry
            // matches, e.g. "Rec". It looks at schema, not data, so it answers before Read and for
            // an empty result. The column name is placed in the filter as is.
            dr.GetSchemaTable().DefaultView.RowFilter = "ColumnName= '" + columnName + "'";
            return (dr.GetSchemaTable().DefaultView.Count > 0);
        }
        /// <summary>
        /// 转义字符串中的单引号
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns>转义后的值</returns>
        private static string EscapeSql(string value)
        {
            // Doubles every single quote, e.g. A'B becomes A''B, so the value stays inside a
            // quoted SQL literal; null stays null, and concatenation or string.Format then renders
            // it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// 转义格式化参数中字符串值的单引号，其他类型原样返回
        /// </summary>
        /// <param name="value">原始值</param>
        /// <returns>转义后的值</returns>
        private static object EscapeSqlArg(object value)
        {
            // Only strings are escaped; DateTime, numeric and null arguments pass through
            // unchanged, so string.Format still applies their own formatting inside the templates.
            string text = value as string;
            return text == null ? value : EscapeSql(text);
        }
        /// <summary>
        /// 根据时间戳同步往来单位
        /// </summary>
        /// <param name="worker">后台具</param>
        /// <param name="totalNum">总数</param>
        /// <param name="insertNum">插入数</param>
        /// <param name="modifyNum">更新数</param>
        public override void SynchroCustomerWithDifference(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            //全局配置
            PageGlobal wt = new PageGlobal();
            // Incremental customer sync: SQLG1_2 is formatted with the stored MaxFlagCustomer and
            // its rows are upserted like SynchroCustomer. Each row's UpdateTag is compared as an
            // integer and the largest becomes the new flag, e.g. stored 100 with rows tagged 105
            // and 103 gives 105.
            GlobalParameter gc = wt.GetGlobalParameter();
            AccountBookManage AB = Portal.gc.GetUseAccountBook();
            string maxFlag = AB.MaxFlagCustomer;
            string sql = string.Empty;
            sql = string.Format(Portal.gc.AccounBook.SQLG1_2, maxFlag);
            DataSet ds = ExecQuery(sql);
            totalNum = ds.Tables[0].Rows.Count;
            //更新进度条
            double step = 1;
            if (totalNum > 0)
                step = 100 * (1 / (double)totalNum);
            DataTableReader dr = ds.CreateDataReader();
            //单位基本信息当前值
            GarvoDex_CustomerInfo T_BaseCustomerInfo = null;
            //分别记录插入和修改的个数
            int insertNum2 = 0;
            int modifyNum2 = 0;
            //进度条记数器
            int totalNum2 = 1;
            //是否存在Rec字段；
            if (readerExists(dr, "Rec"))
            {
                while (dr.Read())
                {

                    T_BaseCustomerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByCloname("Rec", dr["Rec"].ToString());
                    if (T_BaseCustomerInfo == null)
                    {
                        T_BaseCustomerInfo = new GarvoDex_CustomerInfo();
                        T_BaseCustomerInfo.ID = GenerateId();
                        T_BaseCustomerInfo.Rec = Convert.ToInt32(dr["Rec"]);
                        //联动
                        T_BaseCustomerInfo.TypeId = dr["单位系统编码"].ToString();
                        T_BaseCustomerInfo.Code = dr["单位编码"].ToString();
                        T_BaseCustomerInfo.Name = dr["客户开票名称"].ToString();
                        T_BaseCustomerInfo.SimpleN = dr["单位拼音码"].ToString();
                        T_BaseCustomerInfo.DutyNo = dr["税号"].ToString();
                        T_BaseCustomerInfo.Address = dr["地址"].ToString();
                        T_BaseCustomerInfo.Telephone = dr["电话"].ToString();
                        T_BaseCustomerInfo.BankName = dr["开户银行"].ToString();
                        T_BaseCustomerInfo.BankAccount = dr["银行账号"].ToString();

                        T_BaseCustomerInfo.ExtendField1 = dr["单位全名"].ToString();
                        T_BaseCustomerInfo.CreateTime = DateTime.Now;

                        // UpdateTag and the current flag must both parse as int; text that does
                        // not throws FormatException, which stops the sync before the flag is
                        // saved.
                        string UpdateTag = dr["UpdateTag"].ToString();
                        BLLFactory<GarvoDex_Customer>.Instance.Insert(T_BaseCustomerInfo);
                        // The flag only moves upward: a row tagged lower than the current maximum
                        // leaves it unchanged.
                        if (int.Parse(UpdateTag) > int.Parse(maxFlag))
                        {
                            maxFlag = UpdateTag;
                        }
                        insertNum2 = insertNum2 + 1;
                    }
                    else
                    {
                        T_BaseCustomerInfo.TypeId = dr["单位系统编码"].ToString();
                        if (gc.FlagEnableSyncBbaseinfo.Equals("1"))
                        {
                            T_BaseCustomerInfo.Code = dr["单位编码"].ToString();
                            T_BaseCustomerInfo.SimpleN = dr["单位拼音码"].ToString();
                            T_BaseCustomerInfo.ExtendField1 = dr["单位全名"].ToString();
                        }
                        if (gc.FlagEnableSyscCustomer.Equals("1"))
                        {
                            T_BaseCustomerInfo.DutyNo = dr["税号"].ToString();
                            T_BaseCustomerInfo.Address = dr["地址"].ToString();
                            T_BaseCustomerInfo.Telephone = dr["电话"].ToString();
                            T_BaseCustomerInfo.BankName = dr["开户银行"].ToString();
                            T_BaseCustomerInfo.BankAccount = dr["银行账号"].ToString();
                            T_BaseCustomerInfo.Name = dr["客户开票名称"].ToString();
                        }
                        string UpdateTag = dr["UpdateTag"].ToString();
                        BLLFactory<GarvoDex_Customer>.Instance.Update(T_BaseCustomerInfo, T_BaseCustomerInfo.ID);
                        if (int.Parse(UpdateTag) > int.Parse(maxFlag))
                        {
                            maxFlag = UpdateTag;
                        }
                        modifyNum2 = modifyNum2 + 1;
                    }
                    //更新进度条
                    int ProcessPercent = Convert.ToInt32(step * totalNum2);
                    worker.ReportProgress(ProcessPercent);
                    totalNum2 = totalNum2 + 1;//进度条计数器加一
                }
            }
            else
            {
                // Code-based matching when the result has no Rec column; UpdateTag is tracked in
                // the same way.
                while (dr.Read())
                {
                    T_BaseCustomerInfo = BLLFactory<GarvoDex_Customer>.Instance.FindByCode(dr["单位编码"].ToString());
                    if (T_BaseCustomerInfo == null)
                    {
                        T_BaseCustomerInfo = new GarvoDex_CustomerInfo();
                        T_BaseCustomerInfo.ID = GenerateId();
                        //联动
                        T_BaseCustomerInfo.TypeId = dr["单位系统编码"].ToString();
                        T_BaseCustomerInfo.Code = dr["单位编码"].ToString();
                        T_BaseCustomerInfo.Name = dr["客户开票名称"].ToString();
                        T_BaseCustomerInfo.SimpleN = dr["单位拼音码"].ToString();
                        T_BaseCustomerInfo.DutyNo = dr["税号"].ToString();
                        T_BaseCustomerInfo.Address = dr["地址"].ToString();
                        T_BaseCustomerInfo.Telephone = dr["电话"].ToString();
                        T_BaseCustomerInfo.BankName = dr["开户银行"].ToString();
                        T_BaseCustomerInfo.BankAccount = dr["银行账号"].ToString();
                        T_BaseCustomerInfo.ExtendField1 = dr["单位全名"].ToString();
                        T_BaseCustomerInfo.CreateTime = DateTime.Now;
                        string UpdateTag = dr["UpdateTag"].ToString();
                        BLLFactory<GarvoDex_Customer>.Instance.Insert(T_BaseCustomerInfo);
                        if (int.Parse(UpdateTag) > int.Parse(maxFlag))
                        {
                            maxFlag = UpdateTag;
                        }
                        insertNum2 = insertNum2 + 1;
                    }
                    else
                    {
                        T_BaseCustomerInfo.TypeId = dr["单位系统编码"].ToString();
                        if (gc.FlagEnableSyncBbaseinfo.Equals("1"))
                        {
                            T_BaseCustomerInfo.Code = dr["单位编码"].ToString();
                            T_BaseCustomerInfo.SimpleN = dr["单位拼音码"].ToString();
                            T_BaseCustomerInfo.ExtendField1 = dr["单位全名"].ToString();
                        }
                        if (gc.FlagEnableSyscCustomer.Equals("1"))
                        {
                            T_BaseCustomerInfo.DutyNo = dr["税号"].ToString();
                            T_BaseCustomerInfo.Address = dr["地址"].ToString();
                            T_BaseCustomerInfo.Telephone = dr["电话"].ToString();
                            T_BaseCustomerInfo.BankName = dr["开户银行"].ToString();
                            T_BaseCustomerInfo.BankAccount = dr["银行账号"].ToString();
                            T_BaseCustomerInfo.Name = dr["客户开票名称"].ToString();
                        }
                        string UpdateTag = dr["UpdateTag"].ToString();
                        BLLFactory<GarvoDex_Customer>.Instance.Update(T_BaseCustomerInfo, T_BaseCustomerInfo.ID);
                        if (int.Parse(UpdateTag) > int.Parse(maxFlag))
                        {
                            maxFlag = UpdateTag;
                        }
                        modifyNum2 = modifyNum2 + 1;
                    }
                    //更新进度条
                    int ProcessPercent = Convert.ToInt32(step * totalNum2);
                    worker.ReportProgress(ProcessPercent);
                    totalNum2 = totalNum2 + 1;//进度条计数器加一
                }

            }
            // The flag is written only when it changed, with the product flag passed through
            // unchanged; because the write comes after the loop, an exception part way through
            // leaves the stored flag as it was.
            if (!maxFlag.Equals(AB.MaxFlagCustomer))
            {
                Portal.gc.UpdateAccountMaxFlag(maxFlag, AB.MaxFlagProduct);
            }
            insertNum = insertNum2;
            modifyNum = modifyNum2;

        }
        /// <summary>
        /// 根据时间戳同步商品
        /// </summary>
        /// <param name="worker">后台具</param>
        /// <param name="totalNum">总数</param>
        /// <param name="insertNum">插入数</param>
        /// <param name="modifyNum">更新数</param>
        public override void SynchroProductWithDifference(BackgroundWorker worker, out int totalNum, out int insertNum, out int modifyNum)
        {
            //全局配置
            PageGlobal wt = new PageGlobal();
            // Incremental product sync: SQLG1_1 is formatted with the stored MaxFlagProduct and
            // rows are upserted with the same caps and flags as SynchroProduct, while the largest
            // UpdateTag seen, compared as an integer, becomes the new product flag.
            GlobalParameter gc = wt.GetGlobalParameter();
            AccountBookManage AB = Portal.gc.GetUseAccountBook();
            string maxFlag = AB.MaxFlagProduct;
            string sql = string.Empty;
            sql = string.Format(Portal.gc.AccounBook.SQLG1_1, maxFlag);
            DataSet ds = ExecQuery(sql);
            totalNum = ds.Tables[0].Rows.Count;
            //更新进度条
            double step = 1;
            if (totalNum > 0)
                step = 100 * (1 / (double)totalNum);
            DataTableReader dr = ds.CreateDataReader();
            //产品基本信息当前值
            GarvoDex_ProductInfo T_BaseProductInfo = null;
            //分别记录插入和修改的个数
            int insertNum2 = 0;
            int modifyNum2 = 0;
            //进度条记数器
            int totalNum2 = 1;
            //是否存在Rec字段；
            if (readerExists(dr, "Rec"))
            {
                while (dr.Read())
                {
                    T_BaseProductInfo = BLLFactory<GarvoDex_Product>.Instance.FindByCloname("Rec", dr["Rec"].ToString());
                    string name = dr["商品开票名称"].ToString().Replace(",", "");
                    string ExtendField1 = dr["商品全名"].ToString().Replace(",", "");

                    string sku = dr["规格"].ToString().Replace(",", "");
                    string ExtendField4 = dr["型号"].ToString().Replace(",", "");
                    if (T_BaseProductInfo == null)
                    {
                        T_BaseProductInfo = new GarvoDex_ProductInfo();
                        T_BaseProductInfo.ID = GenerateId();
                        T_BaseProductInfo.Rec = Convert.ToInt32(dr["Rec"]);
                        T_BaseProductInfo.TypeId = dr["商品系统编码"].ToString();
                        T_BaseProductInfo.Code = dr["商品编码"].ToString();
                        T_BaseProductInfo.Name = gc.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86) : name) : (System.Text.Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                        T_BaseProductInfo.SimpleN = dr["商品拼音码"].ToString();
                        T_BaseProductInfo.Sku = System.Text.Encoding.Default.GetByteCount(sku) > 40 ? TextUnit.CutByteString(sku, 40) : sku;
                        T_BaseProductInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        //联动
                        T_BaseProductInfo.Unit = dr["基本单位"].ToString();
                        T_BaseProductInfo.ExtendField1 = ExtendField1;
                        T_BaseProductInfo.CreateTime = DateTime.Now;
                        T_BaseProductInfo.ExtendField6 = dr["分类编号"].ToString();
                        string UpdateTag = dr["UpdateTag"].ToString();
                        BLLFactory<GarvoDex_Product>.Instance.Insert(T_BaseProductInfo);
                        // The comparison is numeric, so "99" does not outrank "105"; both values
                        // must parse as int or the sync stops with FormatException.
                        if (int.Parse(UpdateTag) > int.Parse(maxFlag))
                        {
                            maxFlag = UpdateTag;
                        }
                        insertNum2 = insertNum2 + 1;
                    }
                    else
                    {
                        T_BaseProductInfo.TypeId = dr["商品系统编码"].ToString();
                        if (gc.FlagEnableSyncPbaseinfo.Equals("1"))
                        {
                            T_BaseProductInfo.Code = dr["商品编码"].ToString();
                            T_BaseProductInfo.ExtendField1 = ExtendField1;
                            T_BaseProductInfo.Unit = dr["基本单位"].ToString();
                            T_BaseProductInfo.ExtendField6 = dr["分类编号"].ToString();
                            T_BaseProductInfo.SimpleN = dr["商品拼音码"].ToString();
                        }
                        if (gc.FlagEnableSyncProductName.Equals("1"))
                        {
                            T_BaseProductInfo.Name = gc.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86) : name) : (System.Text.Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                        }
                        if (gc.FlagEnableSyncSku.Equals("1"))
                        {
                            T_BaseProductInfo.Sku = System.Text.Encoding.Default.GetByteCount(sku) > 40 ? TextUnit.CutByteString(sku, 40) : sku;
                        }
                        if (gc.FlagEnableSyncType.Equals("1"))
                        {
                            T_BaseProductInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        }
                        string UpdateTag = dr["UpdateTag"].ToString();
                        BLLFactory<GarvoDex_Product>.Instance.Update(T_BaseProductInfo, T_BaseProductInfo.ID);
                        if (int.Parse(UpdateTag) > int.Parse(maxFlag))
                        {
                            maxFlag = UpdateTag;
                        }
                        modifyNum2 = modifyNum2 + 1;
                    }
                    //更新进度条
                    int ProcessPercent = Convert.ToInt32(step * totalNum2);
                    worker.ReportProgress(ProcessPercent);
                    totalNum2 = totalNum2 + 1;//进度条计数器加一

                }
            }
            else
            {
                // Code-based matching when the result has no Rec column, with UpdateTag tracked as
                // in the Rec branch.
                while (dr.Read())
                {
                    T_BaseProductInfo = BLLFactory<GarvoDex_Product>.Instance.FindByCode(dr["商品编码"].ToString());
                    string name = dr["商品开票名称"].ToString().Replace(",", "");
                    string ExtendField1 = dr["商品全名"].ToString().Replace(",", "");

                    string sku = dr["规格"].ToString().Replace(",", "");
                    string ExtendField4 = dr["型号"].ToString().Replace(",", "");

                    if (T_BaseProductInfo == null)
                    {
                        T_BaseProductInfo = new GarvoDex_ProductInfo();
                        T_BaseProductInfo.ID = GenerateId();
                        T_BaseProductInfo.TypeId = dr["商品系统编码"].ToString();
                        T_BaseProductInfo.Code = dr["商品编码"].ToString();
                        T_BaseProductInfo.Name = gc.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86) : name) : (System.Text.Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                        T_BaseProductInfo.SimpleN = dr["商品拼音码"].ToString();
                        T_BaseProductInfo.Sku = System.Text.Encoding.Default.GetByteCount(sku) > 40 ? TextUnit.CutByteString(sku, 40) : sku;
                        T_BaseProductInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        //联动
                        T_BaseProductInfo.Unit = dr["基本单位"].ToString();
                        T_BaseProductInfo.ExtendField1 = ExtendField1;
                        T_BaseProductInfo.CreateTime = DateTime.Now;
                        T_BaseProductInfo.ExtendField6 = dr["分类编号"].ToString();
                        string UpdateTag = dr["UpdateTag"].ToString();
                        BLLFactory<GarvoDex_Product>.Instance.Insert(T_BaseProductInfo);
                        if (int.Parse(UpdateTag) > int.Parse(maxFlag))
                        {
                            maxFlag = UpdateTag;
                        }
                        insertNum2 = insertNum2 + 1;
                    }
                    else
                    {
                        T_BaseProductInfo.TypeId = dr["商品系统编码"].ToString();
                        if (gc.FlagEnableSyncPbaseinfo.Equals("1"))
                        {
                            T_BaseProductInfo.Code = dr["商品编码"].ToString();
                            T_BaseProductInfo.ExtendField1 = ExtendField1;
                            T_BaseProductInfo.Unit = dr["基本单位"].ToString();
                            T_BaseProductInfo.ExtendField6 = dr["分类编号"].ToString();
                            T_BaseProductInfo.SimpleN = dr["商品拼音码"].ToString();
                        }
                        if (gc.FlagEnableSyncProductName.Equals("1"))
                        {
                            T_BaseProductInfo.Name = gc.SystemType.Contains("百旺") ? (System.Text.Encoding.Default.GetByteCount(name) > 86 ? TextUnit.CutByteString(name, 86) : name) : (System.Text.Encoding.Default.GetByteCount(name) > 100 ? TextUnit.CutByteString(name, 100) : name);
                        }
                        if (gc.FlagEnableSyncSku.Equals("1"))
                        {
                            T_BaseProductInfo.Sku = System.Text.Encoding.Default.GetByteCount(sku) > 40 ? TextUnit.CutByteString(sku, 40) : sku;
                        }
                        if (gc.FlagEnableSyncType.Equals("1"))
                        {
                            T_BaseProductInfo.ExtendField4 = System.Text.Encoding.Default.GetByteCount(ExtendField4) > 40 ? TextUnit.CutByteString(ExtendField4, 40) : ExtendField4;
                        }
                        string UpdateTag = dr["UpdateTag"].ToString();
                        BLLFactory<GarvoDex_Product>.Instance.Update(T_BaseProductInfo, T_BaseProductInfo.ID);
                        if (int.Parse(UpdateTag) > int.Parse(maxFlag))
                        {
                            maxFlag = UpdateTag;
                        }
                        modifyNum2 = modifyNum2 + 1;
                    }
                    //更新进度条
                    int ProcessPercent = Convert.ToInt32(step * totalNum2);
                    worker.ReportProgress(ProcessPercent);
                    totalNum2 = totalNum2 + 1;//进度条计数器加一

                }
            }
            if (!maxFlag.Equals(AB.MaxFlagProduct))
            {
                // Argument order is customer flag first, product flag second, so the stored
                // customer flag is passed back unchanged.
                Portal.gc.UpdateAccountMaxFlag(AB.MaxFlagCustomer, maxFlag);
            }
            insertNum = insertNum2;
            modifyNum = modifyNum2;
        }
    }
}

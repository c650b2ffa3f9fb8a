/*
 * Backs the bill form's toolbar: refreshing footer totals on the bill grid, filling blank fields
 * on open bills and their line items from customer and product records, checking and exporting
 * bills, and searching bills through a find dialog. SyncData and SyncOrderData share the line-item
 * fill rules, and SyncOrderData also takes a fallback tax rate. Both change only blank or unset
 * fields and save a record only when something changed. The search and SyncData both append the
 * form's sqlcondition string to a Status in (0,1) filter.
 */
namespace GarvoDex.BillingAssistant.UI.KpBill
{
    using DevExpress.Data;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraGrid.Columns;
    using DevExpress.XtraGrid.Views.Base;
    using DevExpress.XtraGrid.Views.Grid;
    using GarvoDex.BillingAssistant.BLL;
    using GarvoDex.BillingAssistant.DxUI;
    using GarvoDex.BillingAssistant.Entity;
    using GarvoDex.BillingAssistant.Invoice.InvoiceInterface;
    using GarvoDex.BillingAssistant.TaxModel.Common;
    using GarvoDex.BillingAssistant.TaxModel.Company;
    using GarvoDex.BillingAssistant.TaxModel.Input.GetKPFPXXPL;
    using GarvoDex.BillingAssistant.TaxModel.Output.GetFPSTATE;
    using GarvoDex.BillingAssistant.TaxModel.Output.GetInvoice;
    using GarvoDex.BillingAssistant.UI.KpBill.Bills;
    using GarvoDex.BillingAssistant.UI.Settings;
    using GarvoDex.BillingAssistant.WebSvcTest.NingBoKp;
    using GarvoDex.KP;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using WHC.Framework.BaseUI;
    using WHC.Framework.Commons;
    using WHC.Framework.ControlUtil;
    using WHC.Pager.Entity;
    using WHC.Pager.WinControl;

    public partial class FrmBill01 : BaseDock, IDelay
    {
        #region 金额求和

        /// <summary>
        /// Rebuilds the footer summaries on five columns of the bill grid. With no checked rows it
        /// uses the grid's own Count or Sum over all rows. With checked rows it switches each item
        /// to Custom, tagged 1 to 5, so the value comes from the grid's custom-summary calculation,
        /// which can tell the columns apart by those tags.
        /// </summary>
        private void CreateSummary()
        {
            // Read first because every column below picks its summary type from whether this list
            // is empty.
            var checkRowList = winGridView2.GetCheckedRows();//获得当前选中行号 然后返回改行的实体对象
            GridView view = this.winGridView2.gridView1;
            // A view with no columns is left alone; within it each named column is looked up
            // directly, so that column must exist.
            if (view != null && view.Columns.Count > 0)
            {
                //清空原先的所有Summary
                view.GroupSummary.Clear();
                //设置显示尾注及footer
                view.OptionsView.ColumnAutoWidth = false;
                // Group footers stay visible even when collapsed, and the main footer is turned on
                // so the column summaries below have somewhere to show.
                view.OptionsView.GroupFooterShowMode = GroupFooterShowMode.VisibleAlways;
                view.OptionsView.ShowFooter = true;
                view.OptionsView.ShowGroupedColumns = true;
                view.OptionsView.ShowGroupPanel = false;

                //简码
                GridColumn column1 = view.Columns["ProductCode"];
                // Each column's summaries are cleared first, so repeated calls replace the old
                // item instead of adding another.
                column1.Summary.Clear();
                // A Count item whose format has no placeholder shows only the label text and no
                // number.
                if (checkRowList.Count == 0)
                    column1.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "ProductCode", "合计：") });
                else
                    column1.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "ProductCode", "合计：{0:N4}", 1) });

                //数量
                GridColumn column2 = view.Columns["ProductNum"];
                // N4 shows four decimals, e.g. a total of 12.5 appears as 12.5000.
                column2.Summary.Clear();
                if (checkRowList.Count == 0)
                    column2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ProductNum", "总数量：{0:N4}") });
                else
                    column2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "ProductNum", "总数量：{0:N4}", 2) });

                column2.GetBestWidth();

                //不含税金额
                GridColumn column3 = view.Columns["AmountNoDuty"];
                column3.Summary.Clear();
                // C2 formats as currency with two decimals in the current culture.
                if (checkRowList.Count == 0)
                    column3.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "AmountNoDuty", "不含税：{0:C2}") });
                else
                    column3.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "AmountNoDuty", "不含税：{0:C2}", 3) });

                column3.GetBestWidth();

                //含税金额
                GridColumn column4 = view.Columns["AmountInDuty"];
                column4.Summary.Clear();
                if (checkRowList.Count == 0)
                    column4.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "AmountInDuty", "含税：{0:C2}") });
                else
                    column4.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "AmountInDuty", "含税：{0:C2}", 4) });

                column4.GetBestWidth();

                //税额
                GridColumn column5 = view.Columns["DutyNum"];
                column5.Summary.Clear();
                // The tax total uses plain N2, so unlike the two amount columns it carries no
                // currency symbol.
                if (checkRowList.Count == 0)
                    column5.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "DutyNum", "税额：{0:N2}") });
                else
                    column5.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "DutyNum", "税额：{0:N2}", 5) });

                column5.GetBestWidth();
            }
        }
        #endregion

        #region  同步订单数据
        /// <summary>
        /// Blank fields are filled in the database first, and only then is the grid rebound, so the
        /// refreshed rows show the new values.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            SyncData();
            BindMDData();
        }
        /// <summary>
        /// Walks open bills (Status 0 or 1) and fills only blank fields from the matching customer
        /// and product records, so anything already entered on a bill or line item is kept.
        /// </summary>
        private void SyncData()
        {
            // The extra sqlcondition text is placed straight after the status test, so it must
            // begin with its own connector such as "and".
            string ck = string.Format(" Status in (0,1) {0} ", sqlcondition);
            var datasourceBill = BLLFactory<GarvoDex_Bill>.Instance.Find(ck);
            foreach (var info in datasourceBill)
            {
                // The customer is found through the bill's BtypeId; if there is no match, the
                // header fields are skipped, but the line items below are still processed.
                var customerinfo = BLLFactory<GarvoDex_Customer>.Instance.FindByTypeId(info.BtypeId);
                if (customerinfo != null)
                {
                    // Set by any field that gets filled, so a bill with nothing blank causes no
                    // database write.
                    bool isUpdated = false;
                    //客户名称
                    if (string.IsNullOrEmpty(info.CustomerName.Trim()))
                    {
                        info.CustomerName = customerinfo.Name;
                        isUpdated = true;
                    }
                    //客户税号
                    if (string.IsNullOrEmpty(info.CustomerDutyNo.Trim()))
                    {
                        info.CustomerDutyNo = customerinfo.DutyNo;
                        isUpdated = true;
                    }
                    //客户地址
                    if (string.IsNullOrEmpty(info.CustomerInfo.Trim()))
                    {
                        // Address, phone and bank values are trimmed before copying, while name
                        // and tax number are copied as they are.
                        info.CustomerInfo = customerinfo.Address.Trim();
                        isUpdated = true;
                    }
                    //客户电话
                    if (string.IsNullOrEmpty(info.CustomerTelephone.Trim()))
                    {
                        info.CustomerTelephone = customerinfo.Telephone.Trim();
                        isUpdated = true;
                    }
                    //客户银行
                    if (string.IsNullOrEmpty(info.CustomerBankName.Trim()))
                    {
                        info.CustomerBankName = customerinfo.BankName.Trim();
                        isUpdated = true;
                    }
                    if (string.IsNullOrEmpty(info.CustomerBank.Trim()))
                    {
                        info.CustomerBank = customerinfo.BankAccount.Trim();
                        isUpdated = true;
                    }
                    if (isUpdated)
                        BLLFactory<GarvoDex_Bill>.Instance.Update(info, info.ID);
                }
                // The bill ID is quoted into the filter, so each line item belonging to this bill
                // is loaded.
                string lsk = string.Format(" BillID='{0}'", info.ID);
                var datasourceBillRelation = BLLFactory<GarvoDex_BillRelation>.Instance.Find(lsk);
                foreach (var z in datasourceBillRelation)
                {
                    // The product is matched by the line's own ProductCode, and a line with no
                    // matching product is left unchanged.
                    var datasourceProduct = BLLFactory<GarvoDex_Product>.Instance.FindByCode(z.ProductCode);
                    if (datasourceProduct != null)
                    {
                        bool isUpdated = false;
                        //明细简码
                        if (string.IsNullOrEmpty(z.ProductCode.Trim()))
                        {
                            z.ProductCode = datasourceProduct.Code;
                            isUpdated = true;
                        }

                        //明细名称
                        if (string.IsNullOrEmpty(z.ProductName.Trim()))
                        {
                            z.ProductName = datasourceProduct.Name;
                            isUpdated = true;
                        }
                        //明细简称
                        if (string.IsNullOrEmpty(z.ExtendField1.Trim()))
                        {
                            // Commas are stripped from the short name, SKU and spec as they are
                            // copied, e.g. "A,B" becomes "AB".
                            z.ExtendField1 = datasourceProduct.ExtendField1.Replace(",", "");
                            isUpdated = true;
                        }

                        //明细SKU
                        if (string.IsNullOrEmpty(z.ProductSku.Trim()))
                        {
                            z.ProductSku = datasourceProduct.Sku.Replace(",", "");
                            isUpdated = true;
                        }
                        //明细规格
                        if (string.IsNullOrEmpty(z.ExtendField4.Trim()))
                        {
                            z.ExtendField4 = datasourceProduct.ExtendField4.Replace(",", "");
                            isUpdated = true;
                        }
                        //明细单位
                        if (string.IsNullOrEmpty(z.ProductUnit.Trim()))
                        {
                            z.ProductUnit = datasourceProduct.Unit;
                            isUpdated = true;
                        }
                        //明细税编
                        if (string.IsNullOrEmpty(z.ProductDutyCode.Trim()))
                        {
                            // Filling the tax code also copies ExtendField3, so the line's code
                            // and that flag come from the same product.
                            z.ProductDutyCode = datasourceProduct.DutyCode;
                            z.ExtendField3 = datasourceProduct.ExtendField3;
                            isUpdated = true;
                        }
                        //优惠政策标识
                        if (string.IsNullOrEmpty(z.ExtendField3.Trim()))
                        {
                            // Covers lines that already had a tax code but still had ExtendField3
                            // blank.
                            z.ExtendField3 = datasourceProduct.ExtendField3;
                            isUpdated = true;
                        }

                        //免税类型
                        if (z.ExtendField7 != "1")
                        {
                            // The flag only ever moves to "1": a line that has it is skipped, and
                            // a product without "1" changes nothing.
                            if (datasourceProduct.ExtendField7.Equals("1"))
                            {
                                z.ExtendField7 = datasourceProduct.ExtendField7.Equals("1") == true ? "1" : "";
                                isUpdated = true;
                            }
                        }
                        //税率

                        if (z.DutyPercent <= 0)
                        {
                            // Only the whole-number part of the product's rate text is kept, e.g.
                            // "13.00%" becomes "13.00", then "13", then 13; a blank rate gives 0.
                            z.DutyPercent = string.IsNullOrEmpty(datasourceProduct.ExtendField5) ? 0 : Convert.ToInt32(datasourceProduct.ExtendField5.Replace("%", "").Split('.')[0]);
                            if (z.DutyPercent > 0)
                            {
                                // The stored amounts are treated as tax-inclusive and split apart.
                                // At 13% and AmountInDuty 113, d2 is 0.13 and d3 is 1.13, which
                                // gives DutyNum 13 and AmountNoDuty 100. Rounding to 15 places
                                // keeps nearly full decimal precision.
                                decimal d2 = Convert.ToDecimal(z.DutyPercent) / 100;
                                decimal d3 = 1 + d2;
                                z.DutyNum = Math.Round(z.AmountInDuty / d3 * d2, 15);
                                z.PriceNoDuty = Math.Round(z.PriceInDuty / (d3), 15);
                                z.AmountNoDuty = Math.Round(z.AmountInDuty / (d3), 15);

                            }
                            else
                            {
                                // At a zero rate, tax becomes 0 and both the untaxed price and the
                                // untaxed amount equal their tax-inclusive values.
                                decimal d2 = 0.00m;
                                decimal d3 = 1 + d2;
                                z.DutyNum = Math.Round(z.AmountInDuty / d3 * d2, 15);
                                z.PriceNoDuty = Math.Round(z.PriceInDuty / (d3), 15);
                                z.AmountNoDuty = Math.Round(z.AmountInDuty / (d3), 15);
                            }
                            isUpdated = true;
                        }

                        //优惠政策运用
                        if (z.ExtendField8 != "1")
                        {
                            // The product's ExtendField9 is copied into the line's ExtendField8;
                            // like ExtendField7 above, it is only ever set to "1".
                            if (datasourceProduct.ExtendField9.Equals("1"))
                            {
                                z.ExtendField8 = datasourceProduct.ExtendField9.Equals("1") == true ? "1" : "";
                                isUpdated = true;
                            }
                        }

                        // A line item is written back only when at least one of the checks above
                        // changed it.
                        if (isUpdated)
                        {
                            BLLFactory<GarvoDex_BillRelation>.Instance.Update(z, z.ID);

                        }

                    }
                }

            }

        }

        /// <summary>
        /// Applies SyncData's line-item rules to the single bill given by ID, with one addition.
        /// When the product's rate is zero and the line's ExtendField7 is not "1", the rate passed
        /// in as duty is used instead. Bill header fields are not touched.
        /// </summary>
        void SyncOrderData(string ID, int duty)
        {
            var billinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(ID);
            string lsk = string.Format(" BillID='{0}'", ID);
            var datasourceBillRelation = BLLFactory<GarvoDex_BillRelation>.Instance.Find(lsk);
            var globalParameter = new PageGlobal().GetGlobalParameter();
            foreach (var z in datasourceBillRelation)
            {
                var datasourceProduct = BLLFactory<GarvoDex_Product>.Instance.FindByCode(z.ProductCode);
                if (datasourceProduct != null)
                {
                    bool isUpdated = false;
                    //明细简码
                    if (string.IsNullOrEmpty(z.ProductCode.Trim()))
                    {
                        z.ProductCode = datasourceProduct.Code;
                        isUpdated = true;
                    }

                    //明细名称
                    if (string.IsNullOrEmpty(z.ProductName.Trim()))
                    {
                        z.ProductName = datasourceProduct.Name;
                        isUpdated = true;
                    }
                    //明细简称
                    if (string.IsNullOrEmpty(z.ExtendField1.Trim()))
                    {
                        z.ExtendField1 = datasourceProduct.ExtendField1.Replace(",", "");
                        isUpdated = true;
                    }
                    //明细规格SKU
                    if (string.IsNullOrEmpty(z.ProductSku.Trim()))
                    {
                        z.ProductSku = datasourceProduct.Sku.Replace(",", "");
                        isUpdated = true;
                    }
                    //明细单位
                    if (string.IsNullOrEmpty(z.ProductUnit.Trim()))
                    {
                        z.ProductUnit = datasourceProduct.Unit;
                        isUpdated = true;
                    }
                    //明细税编
                    if (string.IsNullOrEmpty(z.ProductDutyCode.Trim()))
                    {
                        z.ProductDutyCode = datasourceProduct.DutyCode;
                        z.ExtendField3 = datasourceProduct.ExtendField3;
                        isUpdated = true;
                    }

                    //优惠政策标识
                    if (string.IsNullOrEmpty(z.ExtendField3.Trim()))
                    {
                        z.ExtendField3 = datasourceProduct.ExtendField3;
                        isUpdated = true;
                    }

                    //免税类型
                    if (z.ExtendField7 != "1")
                    {
                        if (datasourceProduct.ExtendField7.Equals("1"))
                        {
                            z.ExtendField7 = datasourceProduct.ExtendField7.Equals("1") == true ? "1" : "";
                            isUpdated = true;
                        }
                    }

                    //税率
                    if (z.DutyPercent <= 0)
                    {
                        // The rate is parsed the same way as in SyncData: the text before the
                        // first dot, with any percent sign removed.
                        z.DutyPercent = string.IsNullOrEmpty(datasourceProduct.ExtendField5) ? 0 : Convert.ToInt32(datasourceProduct.ExtendField5.Replace("%", "").Split('.')[0]);
                        if (z.DutyPercent > 0)
                        {
                            decimal d2 = Convert.ToDecimal(z.DutyPercent) / 100;
                            decimal d3 = 1 + d2;
                            z.DutyNum = Math.Round(z.AmountInDuty / d3 * d2, 15);
                            z.PriceNoDuty = Math.Round(z.PriceInDuty / (d3), 15);
                            z.AmountNoDuty = Math.Round(z.AmountInDuty / (d3), 15);
                        }
                        else if (z.DutyPercent == 0 && z.ExtendField7 != "1")
                        {
                            // Fallback rate, e.g. duty 6 with AmountInDuty 106 gives DutyNum 6 and
                            // AmountNoDuty 100.
                            z.DutyPercent = duty;
                            decimal d2 = Convert.ToDecimal(z.DutyPercent) / 100;
                            decimal d3 = 1 + d2;
                            z.DutyNum = Math.Round(z.AmountInDuty / d3 * d2, 15);
                            z.PriceNoDuty = Math.Round(z.PriceInDuty / (d3), 15);
                            z.AmountNoDuty = Math.Round(z.AmountInDuty / (d3), 15);
                        }
                        else
                        {
                            // Reached when the product rate is zero and the line's ExtendField7 is
                            // "1", so the line is kept tax-free.
                            decimal d2 = 0.00m;
                            decimal d3 = 1 + d2;
                            z.DutyNum = Math.Round(z.AmountInDuty / d3 * d2, 15);
                            z.PriceNoDuty = Math.Round(z.PriceInDuty / (d3), 15);
                            z.AmountNoDuty = Math.Round(z.AmountInDuty / (d3), 15);
                        }
                        isUpdated = true;
                    }
                    //优惠政策运用
                    if (z.ExtendField8 != "1")
                    {
                        if (datasourceProduct.ExtendField9.Equals("1"))
                        {
                            z.ExtendField8 = datasourceProduct.ExtendField9.Equals("1") == true ? "1" : "";
                            isUpdated = true;
                        }
                    }

                    if (isUpdated)
                        BLLFactory<GarvoDex_BillRelation>.Instance.Update(z, z.ID);
                }
            }
        }
        #endregion

        #region 数据查询，同步，浏览

        //开票前审核，通过后导出
        void verifyExportBill(int btype, int type)
        {
            // Exporting and rebinding happen only if verification passes; on failure nothing is
            // exported and the grid is not refreshed.
            if (doVerifyBill(btype))
            {
                doExportBill(btype, type);
                BindData();
            }
        }

        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            // The three export buttons differ only in btype (0, 1 or 2), and all of them pass type
            // 0.
            verifyExportBill(0, 0);
        }

        private void toolStripButton6_Click(object sender, EventArgs e)
        {
            verifyExportBill(1, 0);
        }

        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            verifyExportBill(2, 0);
        }

        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            // The invoice-number label and box are hidden, since this search does not filter on
            // them.
            var find = new FrmBillFind();
            find.label3.Visible = false;
            find.txtInvoiceNo.Visible = false;
            if (find.ShowDialog() == DialogResult.OK)
            {
                // Single quotes are doubled because these values are placed inside quoted SQL LIKE
                // literals.
                string saleNo = find.txtSaleNo.Text.Trim().Replace("'", "''");
                string CustomerName = find.txtCustomerName.Text.Trim().Replace("'", "''");
                string type = find.comboBox1.Text;
                string start = find.Dstart.Value.ToString("yyyy-MM-dd");
                string end = find.DEnd.Value.ToString("yyyy-MM-dd");
                string stype = find.txtSType.EditValue.ToString();
                var sqlstr = "";
                if (type.Equals("销售退货单"))
                {
                    // ExtendField3 holds a number as text: blank is treated as 0, a negative value
                    // marks a return bill, and any other choice in the combo adds no sign filter.
                    sqlstr = string.Format(@" and  CAST( coalesce(NULLIF(ExtendField3,''),'0') AS NUMERIC(10,2)) < 0");
                }
                else if (type.Equals("销售单"))
                {
                    sqlstr = string.Format(@" and CAST( coalesce(NULLIF(ExtendField3,''),'0') AS NUMERIC(10,2)) >= 0");
                }
                // A bill whose ExtendField12 is not a valid date is given the start date instead,
                // so it always falls inside the range.
                string lsk = string.Format(@" Status in (0,1) {5} and SaleNo like '%{0}%' and CustomerName like '%{1}%' and (case when ISDATE(ExtendField12)=1 then ExtendField12  else '{3}' end) between '{3}' and '{4}' {2}  ", saleNo, CustomerName, sqlstr, start, end, sqlcondition);
                // The in-memory OrderBy that follows is a stable sort, so bills with the same
                // SaleNo keep the CreateTime-descending order from this query.
                var datasource = BLLFactory<GarvoDex_Bill>.Instance.Find(lsk, "order by SaleNo  Desc,CreateTime Desc");
                //升序排，若有相同的则进行降序排（根据创建时间）
                datasource = datasource.OrderBy(a => a.SaleNo).ToList();
                if (!string.IsNullOrEmpty(stype))
                {
                    // ExtendField10 holds comma-separated IDs; each one is paired with its bill ID
                    // so any of them can match.
                    var StypeIDs = datasource.Select(o => new { ID = o.ID, StypeIDs = o.ExtendField10.Split(',').ToList() }).ToList();
                    List<tempclass> list1 = new List<tempclass>();
                    foreach (var q in StypeIDs)
                    {
                        foreach (var k in q.StypeIDs)
                        {
                            var itemList = new tempclass()
                            {
                                ID = q.ID,
                                StypeID = k
                            };
                            list1.Add(itemList);
                        }
                    }
                    // Quotes and spaces are removed from the chosen types, e.g. "'A', 'B'" becomes
                    // A and B. A bill with ExtendField10 "B,C" would then be kept.
                    var ssList = stype.Split(',').Select(o => o.Replace("'", "").Replace(" ", "")).ToList();
                    var idList = list1.Where(o => ssList.Contains(o.StypeID)).Select(o => o.ID).ToList();
                    // A bill is kept if at least one of its IDs is among the chosen types; an
                    // empty selection skips this filter.
                    datasource = datasource.Where(o => idList.Contains(o.ID)).ToList();
                }
                // The grid gets a new data source, so styling, details and column states are
                // applied again afterwards.
                winGridView1.DataSource = datasource;
                setgridView1Style();
                BindDetail();

                setWinGridView1ColumnsStatus();
            }
        }

        #endregion

        #region 定时器刷新数据

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The tick only disables the timer, so after firing once it stays off until something
            // re-enables it.
            timer1.Enabled = false;
        }
        #endregion
    }
}

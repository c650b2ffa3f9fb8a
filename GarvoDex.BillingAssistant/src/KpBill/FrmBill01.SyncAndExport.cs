/*
 * Keeps bills and their detail lines filled in from customer and product master data, sets the
 * footer totals on the detail grid, and routes the toolbar buttons to sync, verify/export and
 * search. SyncData walks the bills with status 0 or 1 that also match the shared sqlcondition
 * filter. For each, it fills blank customer fields from the customer found by BtypeId, then fills
 * blank detail fields from the product found by code and recomputes the tax split when a line's
 * rate is not positive. A record is written back only when one of its fields changed.
 * SyncOrderData does the same detail work for one bill, with a fallback rate from the caller.
 * Export buttons pass through verifyExportBill, and the search button builds a WHERE clause from a
 * dialog and then filters the result in memory by stype IDs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.KpBill;
using GarvoDex.BillingAssistant.BLL;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using WHC.Pager.WinControl;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.KP;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : BaseDock,IDelay
    {

        #region 销售单 明细的合计方法
        /// <summary>
        /// 销售单 明细的合计方法
        /// </summary>
        private void CreateSummary()
        {
            // The number of checked rows picks the footer mode for every column below. With none
            // checked, built-in Count/Sum items total all rows. With some checked, Custom items
            // are used; DevExpress fills their values through the view's CustomSummaryCalculate
            // event, and the tags 1 to 5 let that event tell the five columns apart.
            var ls = winGridView2.GetCheckedRows();
            var view = winGridView2.gridView1;
            // Once any column exists, the five columns looked up below are expected to be present,
            // since each lookup result is used without a null check.
            if (view != null && view.Columns.Count > 0)
            {
                // Clearing first lets this method be called again when the checked rows change
                // without stacking duplicate summary items.
                view.GroupSummary.Clear();
                view.OptionsView.ColumnAutoWidth = false;
                view.OptionsView.GroupFooterShowMode = GroupFooterShowMode.VisibleAlways; ;
                view.OptionsView.ShowFooter = true;
                view.OptionsView.ShowGroupedColumns = true;
                view.OptionsView.ShowGroupPanel = false;
                var cfee = view.Columns["ProductCode"];
                // Each column's own summaries are also cleared before adding, for the same reason.
                cfee.Summary.Clear();
                // The Count item's format has no placeholder, so without checked rows only the
                // label shows. The Custom item shows its value with four decimals.
                if (ls.Count == 0)
                    cfee.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new DevExpress.XtraGrid.GridColumnSummaryItem(SummaryItemType.Count, "ProductCode", "合计：") });
                else
                    cfee.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new DevExpress.XtraGrid.GridColumnSummaryItem(SummaryItemType.Custom, "ProductCode", "合计：{0:N4}",1) });
                var cfeeqty = view.Columns["ProductNum"];
                cfeeqty.Summary.Clear();
                if (ls.Count == 0)
                    cfeeqty.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new DevExpress.XtraGrid.GridColumnSummaryItem(SummaryItemType.Sum, "ProductNum", "总数量：{0:N4}") });
                else
                    cfeeqty.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new DevExpress.XtraGrid.GridColumnSummaryItem(SummaryItemType.Custom, "ProductNum", "总数量：{0:N4}",2) });
                cfeeqty.GetBestWidth();

                var cfeemoney = view.Columns["AmountNoDuty"];
                cfeemoney.Summary.Clear();
                // AmountNoDuty and AmountInDuty use currency format with two decimals, while
                // ProductNum uses N4 and DutyNum uses N2.
                if (ls.Count == 0)
                cfeemoney.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new DevExpress.XtraGrid.GridColumnSummaryItem(SummaryItemType.Sum, "AmountNoDuty", "不含税：{0:C2}") });
                else
                    cfeemoney.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new DevExpress.XtraGrid.GridColumnSummaryItem(SummaryItemType.Custom, "AmountNoDuty", "不含税：{0:C2}",3) });
                cfeemoney.GetBestWidth();


                var AmountInDuty = view.Columns["AmountInDuty"];
                AmountInDuty.Summary.Clear();
                if (ls.Count == 0)
                    AmountInDuty.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new DevExpress.XtraGrid.GridColumnSummaryItem(SummaryItemType.Sum, "AmountInDuty", "含税：{0:C2}") });
                else
                    AmountInDuty.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new DevExpress.XtraGrid.GridColumnSummaryItem(SummaryItemType.Custom, "AmountInDuty", "含税：{0:C2}", 4) });
                AmountInDuty.GetBestWidth();


                var DutyNum = view.Columns["DutyNum"];
                DutyNum.Summary.Clear();
                if (ls.Count == 0)
                    DutyNum.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new DevExpress.XtraGrid.GridColumnSummaryItem(SummaryItemType.Sum, "DutyNum", "税额：{0:N2}") });
                else
                    DutyNum.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] { new DevExpress.XtraGrid.GridColumnSummaryItem(SummaryItemType.Custom, "DutyNum", "税额：{0:N2}",5) });
                DutyNum.GetBestWidth();
            }
        }
        #endregion


        #region 主列表同步数据
        /// <summary>
        /// Syncing runs before rebinding so the grid reloads the values SyncData has just written.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            SyncData();
            BindMDData();
        }

        /// <summary>
        /// 发票数据同步
        /// </summary>
        private void SyncData()
        {
            // sqlcondition is inserted raw after the status filter, so it must be empty or begin
            // with a connector such as "and" for the clause to stay valid.
            string  strWhere = string.Format(" Status in (0,1) {0} ", sqlcondition);
            var bills = BLLFactory<GarvoDex_Bill>.Instance.Find(strWhere);
            foreach (GarvoDex_BillInfo infoBill in bills)
            {
                //更新订单客户信息
                    var customer = BLLFactory<GarvoDex_Customer>.Instance.FindByTypeId(infoBill.BtypeId);
                // With no customer for BtypeId, the customer fill is skipped, but the bill's
                // detail lines are still synced below.
                if (customer != null)
                {
                    bool iscus = false;
                    // Each field is trimmed before the blank test, so whitespace-only counts as
                    // blank. Fields that already hold text are never overwritten. The trims
                    // require these bill fields to be non-null.
                    if (string.IsNullOrEmpty(infoBill.CustomerName.Trim()))
                    {
                        infoBill.CustomerName = customer.Name;
                        iscus = true;
                    }

                    if (string.IsNullOrEmpty(infoBill.CustomerDutyNo.Trim()))
                    {
                        infoBill.CustomerDutyNo = customer.DutyNo;
                        iscus = true;
                    }

                    if (string.IsNullOrEmpty(infoBill.CustomerInfo.Trim()))
                    {
                        // Address, Telephone, BankName and BankAccount are trimmed when copied,
                        // while Name and DutyNo are copied as they are.
                        infoBill.CustomerInfo = customer.Address.Trim();
                        iscus = true;
                    }
                    if (string.IsNullOrEmpty(infoBill.CustomerTelephone.Trim()))
                    {
                        infoBill.CustomerTelephone = customer.Telephone.Trim();
                        iscus = true;
                    }

                    if (string.IsNullOrEmpty(infoBill.CustomerBankName.Trim()))
                    {
                        infoBill.CustomerBankName = customer.BankName.Trim();
                        iscus = true;
                    }
                    if (string.IsNullOrEmpty(infoBill.CustomerBank.Trim()))
                    {
                        infoBill.CustomerBank = customer.BankAccount.Trim();
                        iscus = true;
                    }

                    // At most one Update per bill, and only when at least one customer field was
                    // filled.
                    if (iscus)
                        BLLFactory<GarvoDex_Bill>.Instance.Update(infoBill, infoBill.ID);
                }

                //同步数据
                string strWheredetail = string.Format(" BillID='{0}'", infoBill.ID);
                // Detail lines are linked to the bill through BillID.
                var listDetail = BLLFactory<GarvoDex_BillRelation>.Instance.Find(strWheredetail);
                foreach (GarvoDex_BillRelationInfo dtInfo in listDetail)
                {
                    // The product is looked up through the line's own ProductCode, so the
                    // blank-code branch below fills a code only when FindByCode returns a product
                    // for a blank code.
                    var info = BLLFactory<GarvoDex_Product>.Instance.FindByCode(dtInfo.ProductCode);
                    
                    if (info != null)
                    {
                        bool isupdate = false;
                        if (string.IsNullOrEmpty(dtInfo.ProductCode.Trim()))
                        {
                            dtInfo.ProductCode = info.Code;
                            isupdate = true;
                        }
                        if (string.IsNullOrEmpty(dtInfo.ProductName.Trim()))
                        {
                            dtInfo.ProductName = info.Name;
                            isupdate = true;
                        }
                        if (string.IsNullOrEmpty(dtInfo.ProductSku.Trim()))
                        {
                            // Commas are stripped from the copied Sku, ExtendField4 and
                            // ExtendField1 values.
                            dtInfo.ProductSku = info.Sku.Replace(",", "");
                            isupdate = true;
                        }

                        if (string.IsNullOrEmpty(dtInfo.ExtendField4.Trim()))
                        {
                            dtInfo.ExtendField4 = info.ExtendField4.Replace(",", "");
                            isupdate = true;
                        }

                        if (string.IsNullOrEmpty(dtInfo.ProductDutyCode.Trim()))
                        {
                            // Filling the duty code also replaces ExtendField3 with the product's
                            // value, even when the line already had one.
                            dtInfo.ProductDutyCode = info.DutyCode;
                            dtInfo.ExtendField3 = info.ExtendField3;
                            isupdate = true;
                        }

                        if (string.IsNullOrEmpty(dtInfo.ExtendField3.Trim()))
                        {
                            dtInfo.ExtendField3 = info.ExtendField3;
                            isupdate = true;
                        }
                        
                        if (string.IsNullOrEmpty(dtInfo.ExtendField1.Trim()))
                        {
                            dtInfo.ExtendField1 = info.ExtendField1.Replace(",", "");
                            isupdate = true;
                        }
                        if (string.IsNullOrEmpty(dtInfo.ProductUnit.Trim()))
                        {
                            dtInfo.ProductUnit = info.Unit;
                            isupdate = true;
                        }
                       

                        // A non-positive rate means the line has no tax split yet. The in-duty
                        // amount and price are treated as tax-inclusive and split by the rate.
                        // Example: rate 13, AmountInDuty 113, PriceInDuty 11.3 gives qis 0.13 and
                        // w 1.13, so DutyNum is 113 / 1.13 × 0.13 = 13, AmountNoDuty is 100 and
                        // PriceNoDuty is 10, each rounded to 15 decimals.
                        if (dtInfo.DutyPercent<=0)
                        {
                            // The product's ExtendField5 holds the rate as an integer string. A
                            // blank value gives 0, and any non-integer text makes Convert.ToInt32
                            // throw.
                            dtInfo.DutyPercent = string.IsNullOrEmpty(info.ExtendField5)?0: Convert.ToInt32(info.ExtendField5);
                            if (dtInfo.DutyPercent > 0)
                            {
                                decimal qis = Convert.ToDecimal(dtInfo.DutyPercent) / 100;

                                decimal w = 1 + qis;

                                dtInfo.DutyNum = Math.Round(dtInfo.AmountInDuty / w * qis, 15);

                                dtInfo.PriceNoDuty = Math.Round(dtInfo.PriceInDuty / w, 15);

                                dtInfo.AmountNoDuty = Math.Round(dtInfo.AmountInDuty / w, 15);
                            }
                            else
                            {
                                // With a zero rate, qis is 0 and w is 1, so DutyNum becomes 0 and
                                // the no-duty price and amount equal the in-duty ones. DutyPercent
                                // stays 0, so each later sync takes this path and writes the line
                                // again.
                                decimal qis = 0 / 100;

                                decimal w = 1 + qis;

                                dtInfo.DutyNum = Math.Round(dtInfo.AmountInDuty / w * qis, 15);

                                dtInfo.PriceNoDuty = Math.Round(dtInfo.PriceInDuty / w, 15);

                                dtInfo.AmountNoDuty = Math.Round(dtInfo.AmountInDuty / w, 15);
                            }

                            isupdate = true;
                        }

                        // The flag is only ever raised to "1" from the product and never cleared
                        // here. The product's ExtendField7 must be non-null for Equals.
                        if (dtInfo.ExtendField7 != "1" && info.ExtendField7.Equals("1"))
                        {
                            dtInfo.ExtendField7 = info.ExtendField7.Equals("1") ? "1" : "";
                            isupdate = true;
                        }

                        // ExtendField8 on the line mirrors the product's ExtendField9 in the same
                        // raise-only way.
                        if (dtInfo.ExtendField8 != "1" && info.ExtendField9.Equals("1"))
                        {
                            dtInfo.ExtendField8 = info.ExtendField9.Equals("1") ? "1" : "";
                            isupdate = true;
                        }

                        if (isupdate)
                            BLLFactory<GarvoDex_BillRelation>.Instance.Update(dtInfo, dtInfo.ID);
                    }
                }
            }
        }

        /// <summary>
        /// 发票预览的数据同步
        /// </summary>
        private void SyncOrderData(string ID,int duty)
        {
            var infoBill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(ID);

            //同步数据
            string strWheredetail = string.Format(" BillID='{0}'", ID);
            // Only the detail lines are synced here. The bill header and customer fields are left
            // as they are.
            var listDetail = BLLFactory<GarvoDex_BillRelation>.Instance.Find(strWheredetail);
            PageGlobal pageGlobal = new PageGlobal();
            GlobalParameter setting = pageGlobal.GetGlobalParameter();
                foreach (GarvoDex_BillRelationInfo dtInfo in listDetail)
                {
                    // The steps below match SyncData, except that ExtendField4 is not copied and
                    // the rate step takes a fallback from the duty argument.
                    var info = BLLFactory<GarvoDex_Product>.Instance.FindByCode(dtInfo.ProductCode);
                    if (info != null)
                    {
                        bool isupdate = false;
                        if (string.IsNullOrEmpty(dtInfo.ProductCode.Trim()))
                        {
                            dtInfo.ProductCode = info.Code;
                            isupdate = true;
                        }
                        if (string.IsNullOrEmpty(dtInfo.ProductName.Trim()))
                        {
                            dtInfo.ProductName = info.Name;
                            isupdate = true;
                        }

                        if (string.IsNullOrEmpty(dtInfo.ExtendField1.Trim()))
                        {
                            dtInfo.ExtendField1 = info.ExtendField1.Replace(",", "");
                            
                            isupdate = true;
                        }
                        if (string.IsNullOrEmpty(dtInfo.ProductSku.Trim()))
                        {
                            dtInfo.ProductSku = info.Sku.Replace(",", "");
                            isupdate = true;
                        }
                        if (string.IsNullOrEmpty(dtInfo.ProductUnit.Trim()))
                        {
                            dtInfo.ProductUnit = info.Unit;
                            isupdate = true;
                        }

                        if (string.IsNullOrEmpty(dtInfo.ProductDutyCode.Trim()))
                        {
                            dtInfo.ProductDutyCode = info.DutyCode;
                            dtInfo.ExtendField3 = info.ExtendField3;
                            isupdate = true;
                        }

                        if (string.IsNullOrEmpty(dtInfo.ExtendField3.Trim()))
                        {
                            dtInfo.ExtendField3 = info.ExtendField3;
                            isupdate = true;
                        }

                        // The flag is copied before the rate step on purpose: once it is "1", the
                        // caller's fallback rate is skipped and the line gets a zero-rate split.
                        if (dtInfo.ExtendField7 != "1" && info.ExtendField7.Equals("1"))
                        {
                            dtInfo.ExtendField7 = info.ExtendField7.Equals("1") ? "1" : "";
                            isupdate = true;
                        }

                    // Three cases. A positive product rate is used directly. A zero rate on an
                    // unflagged line takes the caller's duty, e.g. duty 6 with AmountInDuty 106
                    // gives DutyNum 6 and AmountNoDuty 100. Anything else, including a flagged
                    // line or a negative product rate, gets the zero split with DutyPercent left
                    // as it is.
                    if (dtInfo.DutyPercent <= 0)
                    {
                        dtInfo.DutyPercent = string.IsNullOrEmpty(info.ExtendField5) ? 0 : Convert.ToInt32(info.ExtendField5);

                        //自动分配税率
                        
                        if (dtInfo.DutyPercent > 0)
                        {
                            decimal qis = Convert.ToDecimal(dtInfo.DutyPercent) / 100;

                            decimal w = 1 + qis;

                            dtInfo.DutyNum = Math.Round(dtInfo.AmountInDuty / w * qis, 15);

                            dtInfo.PriceNoDuty = Math.Round(dtInfo.PriceInDuty / w, 15);

                            dtInfo.AmountNoDuty = Math.Round(dtInfo.AmountInDuty / w, 15);
                        }
                        else if (dtInfo.DutyPercent == 0 && dtInfo.ExtendField7!="1")
                        {
                            dtInfo.DutyPercent = duty;

                            decimal qis = Convert.ToDecimal(dtInfo.DutyPercent) / 100;

                            decimal w = 1 + qis;

                            dtInfo.DutyNum = Math.Round(dtInfo.AmountInDuty / w * qis, 15);

                            dtInfo.PriceNoDuty = Math.Round(dtInfo.PriceInDuty / w, 15);

                            dtInfo.AmountNoDuty = Math.Round(dtInfo.AmountInDuty / w, 15);
                        }
                        else
                        {
                            decimal qis = 0 / 100;

                            decimal w = 1 + qis;

                            dtInfo.DutyNum = Math.Round(dtInfo.AmountInDuty / w * qis, 15);

                            dtInfo.PriceNoDuty = Math.Round(dtInfo.PriceInDuty / w, 15);

                            dtInfo.AmountNoDuty = Math.Round(dtInfo.AmountInDuty / w, 15);
                        }

                        isupdate = true;
                    }

                    // As in SyncData, ExtendField8 is raised from the product's ExtendField9, and
                    // the line is saved once if any step changed it.
                    if (dtInfo.ExtendField8 != "1" && info.ExtendField9.Equals("1"))
                        {
                            dtInfo.ExtendField8 = info.ExtendField9.Equals("1") ? "1" : "";
                            isupdate = true;
                        }

                        if (isupdate)
                        {
                            BLLFactory<GarvoDex_BillRelation>.Instance.Update(dtInfo, dtInfo.ID);
                           
                        }

                    }
                }
            
                   

        }

        #endregion

        /// <summary>
        /// Export runs only if doVerifyBill approves the given btype. The list is rebound
        /// afterwards so it reflects what the export changed. The three buttons below pass btype 0,
        /// 1 and 2, always with type 0.
        /// </summary>
        private void verifyExportBill(int btype, int type)
        {
            if (doVerifyBill(btype))
            {
                doExportBill(btype, type);
                BindData();
            }
        }

        #region 预览
        /// <summary>
        /// The button under the preview region uses btype 0.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            verifyExportBill(0,0);
        }
        #endregion

        private void toolStripButton6_Click(object sender, EventArgs e)
        {
            verifyExportBill(1, 0);
        }

        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            verifyExportBill(2, 0);
        }

        /// <summary>
        /// The search dialog's invoice-number label and box are hidden because this search does not
        /// filter on them.
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            FrmBillFind find = new FrmBillFind();
            find.label3.Visible = false;
            find.txtInvoiceNo.Visible = false;
            if (find.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string billNo = find.txtSaleNo.Text.Trim();
                string customName = find.txtCustomerName.Text.Trim();
                string type = find.comboBox1.Text;
                string begin = find.Dstart.Value.ToString("yyyy-MM-dd");
                string end = find.DEnd.Value.ToString("yyyy-MM-dd");
                // txtSType.EditValue must be non-null, since ToString is called on it directly.
                string stype = find.txtSType.EditValue.ToString();
                string cond = "";
                // The return/sale choice tests the sign of ExtendField3: negative means return,
                // zero or above means sale. NULLIF plus coalesce turn a blank value into 0, so
                // blank rows count as sales. Any other choice adds no condition.
                if (type.Equals("销售退货单"))
                {
                    cond = string.Format(" and  CAST( coalesce(NULLIF(ExtendField3,''),'0') AS NUMERIC(10,2)) < 0");

                }
                else if (type.Equals("销售单"))
                {
                    cond = string.Format(" and CAST( coalesce(NULLIF(ExtendField3,''),'0') AS NUMERIC(10,2)) >= 0");
                }


                // Placeholders: {5} shared filter, {0} sale number, {1} customer name, {2}
                // return/sale condition, {3} and {4} the date range. Single quotes in the typed
                // text are doubled. A row whose ExtendField12 is not a date is given the start
                // date instead, so it always falls inside the range.
                string strWhere = string.Format(" Status in (0,1) {5} and SaleNo like '%{0}%' and CustomerName like '%{1}%' and (case when ISDATE(ExtendField12)=1 then ExtendField12  else '{3}' end) between '{3}' and '{4}' {2}  ",
                    billNo.Replace("'", "''"), customName.Replace("'", "''"), cond,begin,end, sqlcondition);
                // The server orders by SaleNo descending, then the list is re-sorted ascending in
                // memory. LINQ OrderBy is stable, so rows with the same SaleNo keep their
                // CreateTime-descending order.
                var list = BLLFactory<GarvoDex_Bill>.Instance.Find(strWhere, "order by SaleNo  Desc,CreateTime Desc");
                list = list.OrderBy(a => a.SaleNo).ToList();
                if (!string.IsNullOrEmpty(stype))
                {
                    // ExtendField10 holds a comma-separated list of stype IDs. Each bill is
                    // expanded into one (ID, StypeID) pair per entry, so "3,5" gives two pairs for
                    // that bill.
                    var temp = list.Select(o => new { ID = o.ID, StypeIDs = o.ExtendField10.Split(',').ToList() }).ToList();

                    var tempList = new List<tempclass>();
                    foreach (var v in temp)
                    {
                        foreach (string sid in v.StypeIDs)
                        {
                            tempclass mclass = new tempclass();
                            mclass.ID = v.ID;
                            mclass.StypeID = sid;
                            tempList.Add(mclass);
                        }
                    }

                    // Quotes and spaces are stripped from the chosen IDs, so "'3', '7'" becomes 3
                    // and 7, and a bill with ExtendField10 "3,5" matches through 3.
                    var typeId = stype.Split(',').Select(o => o.Replace("'", "").Replace(" ", "")).ToList();//拆分字符 
                    var ids = tempList.Where(o => typeId.Contains(o.StypeID)).Select(o => o.ID).ToList();//取出对应的值

                    // A bill is kept when any of its stype IDs is among the chosen ones.
                    list = list.Where(o => ids.Contains(o.ID)).ToList();//最终的绑定到列表
                }
                // The results replace the main list, then styling, detail binding and column
                // states are reapplied for the new data source.
                winGridView1.DataSource = list;
                setgridView1Style();
                BindDetail();
                setWinGridView1ColumnsStatus();
            }
        }

        /// <summary>
        /// The timer switches itself off on its first tick, so each start produces a single tick.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;
        }
    }
}

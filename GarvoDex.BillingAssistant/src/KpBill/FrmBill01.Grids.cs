/*
 * Drives the two grids of a bill screen: a head grid of bills (winGridView1) and a detail grid
 * (winGridView2) showing the line items of whichever bill is focused in the head grid. Moving
 * focus in the head grid runs BindDetail, which reloads the lines, the invoice amount box and the
 * detail layout. The edit handlers check the user's right to change another user's bill, open an
 * edit dialog, rebind, and then put focus back on the previously focused rows. Display-text and
 * row-style handlers format numbers, dates and flags and tint suspect rows. Footer summaries count
 * and total the checked rows, falling back to all rows when nothing is checked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.KP;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using WHC.Pager.WinControl;
using WHC.Framework.BaseUI;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : BaseDock, IDelay
    {
        #region winGridView1

        /// <summary>
        /// Opens the focused bill for editing. The user named "admin" and users holding the
        /// Limit_Other_Othersmod right may edit any bill; anyone else may edit only a bill whose
        /// ExtendField14 display text exactly matches their user name, since the comparison is
        /// case-sensitive.
        /// </summary>
        void winGridView1_OnEditSelected(object sender, EventArgs e)
        {
            if (!Portal.gc.UserName.Equals("admin"))
            {
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                {
                    var billSender = winGridView1.gridView1.GetFocusedRowCellDisplayText("ExtendField14");
                    if (!Portal.gc.UserName.Equals(billSender))
                    {
                        MessageDxUtil.ShowWarning("你没有权限修改他人单据");
                        return;
                    }
                }
            }

            // Collects every bill ID in the grid's current display order for the dialog's IDList,
            // and records where the focused bill sits in that order so focus can be restored after
            // rebinding. If the focused ID is not found, focusindex stays 0 and focus returns to
            // the first row.
            var selectedId = winGridView1.gridView1.GetFocusedRowCellDisplayText("ID");
            var ids = new List<string>();
            var focusindex = 0;
            for (int i = 0; i < winGridView1.gridView1.RowCount; i++)
            {
                string cellvlue = winGridView1.GridView1.GetRowCellDisplayText(i, "ID");
                ids.Add(cellvlue);
                if (selectedId == cellvlue)
                {
                    focusindex = i;
                }
            }
            if (!string.IsNullOrEmpty(selectedId))
            {
                var dlg = new FrmEditGarvoDex_Bill();
                dlg.ID = selectedId;
                dlg.IDList = ids;
                // Rebinds whenever the dialog reports a save, so the list already reflects saves
                // made before the dialog closes.
                dlg.OnDataSaved += dlg_OnDataSaved;
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    BindData();
                    //重新定位到修改后的结果
                    this.winGridView1.gridView1.MoveNextPage();
                    this.winGridView1.gridView1.MoveNextPage();
                    this.winGridView1.gridView1.MoveFirst();
                    this.winGridView1.gridView1.MoveBy(focusindex);
                    this.winGridView1.gridView1.FocusedRowHandle = focusindex;
                    this.winGridView1.gridView1.Focus();
                }
            }
        }

        void dlg_OnDataSaved(object sender, EventArgs e)
        {
            BindData();
        }
        #endregion

        #region winGridView2
        /// <summary>
        /// Edits the focused detail line. The ownership check reads ExtendField14 from the focused
        /// head-grid row, which is the bill the detail lines belong to, and applies the same admin
        /// and Limit_Other_Othersmod exemptions as the head-grid edit.
        /// </summary>
        void winGridViewPager2_OnEditSelected(object sender, EventArgs e)
        {
            if (!Portal.gc.UserName.Equals("admin"))
            {
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                {
                    var billSender = winGridView1.gridView1.GetFocusedRowCellDisplayText("ExtendField14");
                    if (!Portal.gc.UserName.Equals(billSender))
                    {
                        MessageDxUtil.ShowWarning("你没有权限修改他人单据");
                        return;
                    }
                }
            }

            // Both focus positions are captured before the dialog opens, because the rebinding
            // afterwards resets them.
            var selectedIndex2 = winGridView2.gridView1.FocusedRowHandle; 
            string selectedId = winGridView2.gridView1.GetFocusedRowCellDisplayText("ID");
            int selectedIndexHead= winGridView1.gridView1.FocusedRowHandle;
            if (!string.IsNullOrEmpty(selectedId))
            {
                var dlg = new FrmEditGarvoDex_BillRelation();
                dlg.ID = selectedId;
                if (DialogResult.OK == dlg.ShowDialog())
                {

                    // Only the detail lines are reloaded. The head grid keeps its data, and its
                    // focus is then reset to the saved row before the detail focus is restored by
                    // the same rewind-and-step sequence.
                    BindDetail();

                    this.winGridView1.gridView1.MoveNextPage();
                    this.winGridView1.gridView1.MoveNextPage();
                    this.winGridView1.gridView1.MoveFirst();
                    this.winGridView1.gridView1.MoveBy(selectedIndexHead);
                    this.winGridView1.gridView1.FocusedRowHandle = selectedIndexHead;
                    this.winGridView1.gridView1.Focus();

                    this.winGridView2.gridView1.MoveNextPage();
                    this.winGridView2.gridView1.MoveNextPage();
                    this.winGridView2.gridView1.MoveFirst();
                    this.winGridView2.gridView1.MoveBy(selectedIndex2);
                    this.winGridView2.gridView1.FocusedRowHandle = selectedIndex2;
                    this.winGridView2.gridView1.Focus();
                }
            }
        }

        void dlg_OnDataSaved2(object sender, EventArgs e)
        {
            BindDetail();
        }
        #endregion

        /// <summary>
        /// Keeps the detail grid in step with the head grid: every change of focused bill reloads
        /// its lines.
        /// </summary>
        void gridView1_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            BindDetail();
        }

        void gridView2_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {

        }

        /// <summary>
        /// Loads the line items of the focused bill into the detail grid. It sets the print title
        /// and the visible column list, queries the lines by BillID ordered by SortV, fills the
        /// invoice amount box from the bill itself, and finally applies the saved or default
        /// layout.
        /// </summary>
        void BindDetail()
        {
            string billId = winGridView1.gridView1.GetFocusedRowCellDisplayText("ID");
            winGridView2.PrintTitle = Portal.gc.gAppUnit + " -- " + string.Format("单据[{0}]的商品列表", billId);
            DataCustomerInfo ci = new PageSaleInformation().GetCustomerInfo();
            // The customer flag decides the column set. When IsCPYEnterprise is "1", ExtendField8
            // is added as the last column, and its value "1" is shown as a fixed label by
            // gridView2_CustomColumnDisplayText.
            if (ci.IsCPYEnterprise == "1")
            {
                winGridView2.DisplayColumns = "ProductCode,ProductName,ExtendField1,ProductSku,ExtendField4,ProductUnit,ProductNum,PriceNoDuty,AmountNoDuty,PriceInDuty,DutyPercent,DutyNum,AmountInDuty,ExtendField3,ProductDutyCode,ExtendField5,ExtendField7,ExtendField8";
            }
            else
            {
                winGridView2.DisplayColumns = "ProductCode,ProductName,ExtendField1,ProductSku,ExtendField4,ProductUnit,ProductNum,PriceNoDuty,AmountNoDuty,PriceInDuty,DutyPercent,DutyNum,AmountInDuty,ExtendField3,ProductDutyCode,ExtendField5,ExtendField7";                
            }


            winGridView2.ColumnNameAlias = BLLFactory<GarvoDex_BillRelation>.Instance.GetColumnNameAlias();
            // Single quotes in the ID are doubled so the value stays inside the quoted literal,
            // for example ID A'1 becomes " BillID='A''1'".
            string strWhere = string.Format(" BillID='{0}'", (billId ?? string.Empty).Replace("'", "''"));
            string orderBy = "order by SortV asc";
            List<GarvoDex_BillRelationInfo> list = new List<GarvoDex_BillRelationInfo>();
            // With no focused bill, the ID is empty, so no query runs and the detail grid is bound
            // to an empty list.
            if (!string.IsNullOrEmpty(billId))
            {
                list = BLLFactory<GarvoDex_BillRelation>.Instance.Find(strWhere, orderBy);
            }
            winGridView2.DataSource = list;
            // Looked up even when billId is empty. The invoice amount box is only changed when a
            // bill is found, so otherwise it keeps its previous text.
            var garvodex_billinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(billId);
            if (garvodex_billinfo != null)
            {
                txtInvoiceAmount.Text = garvodex_billinfo.ExtendField3.ToString().ToDecimal().ToString("g0");
            }
            setgridView2Style();
            
        }

        /// <summary>
        /// Makes the listed detail columns read-only in the grid. Columns not named here, such as
        /// ProductCode, ExtendField4, AmountInDuty, ProductDutyCode and ExtendField7, keep whatever
        /// edit setting they already have.
        /// </summary>
        private void setwinGridView2ColumnsStatus()
        {
            this.winGridView2.gridView1.Columns["AmountNoDuty"].OptionsColumn.AllowEdit = false;
            this.winGridView2.gridView1.Columns["PriceInDuty"].OptionsColumn.AllowEdit = false;
            this.winGridView2.gridView1.Columns["PriceNoDuty"].OptionsColumn.AllowEdit = false;
            this.winGridView2.gridView1.Columns["ProductName"].OptionsColumn.AllowEdit = false;
            this.winGridView2.gridView1.Columns["ExtendField1"].OptionsColumn.AllowEdit = false;
            this.winGridView2.gridView1.Columns["ProductSku"].OptionsColumn.AllowEdit = false;
            this.winGridView2.gridView1.Columns["ProductUnit"].OptionsColumn.AllowEdit = false;
            this.winGridView2.gridView1.Columns["ProductNum"].OptionsColumn.AllowEdit = false;
            this.winGridView2.gridView1.Columns["DutyPercent"].OptionsColumn.AllowEdit = false;
            this.winGridView2.gridView1.Columns["DutyNum"].OptionsColumn.AllowEdit = false;
            this.winGridView2.gridView1.Columns["ExtendField3"].OptionsColumn.AllowEdit = false;
            this.winGridView2.gridView1.Columns["ExtendField5"].OptionsColumn.AllowEdit = false;
        }

        /// <summary>
        /// Formats head-grid cells for display only; the underlying values are not changed.
        /// </summary>
        private void gridView1_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            string strfield = e.Column.FieldName;
            if (e.Column.ColumnType == typeof(DateTime))//处理时间日期的显示
            {
                if (e.Value != null)
                {
                    // DBNull is tested first, so Convert.ToDateTime never sees it. Dates on or
                    // before 1 January 1900 are shown blank, treating them as unset, and other
                    // dates are shown to the minute.
                    if (e.Value == DBNull.Value || Convert.ToDateTime(e.Value) <= Convert.ToDateTime("1900-1-1"))
                    {
                        e.DisplayText = "";
                    }
                    else
                    {
                        e.DisplayText = Convert.ToDateTime(e.Value).ToString("yyyy-MM-dd HH:mm");
                    }
                }
            }
            else if (strfield == "Status")
            {
                if (e.Value != null)
                {
                    // Status values "0" and "1" both get the same fixed label; any other status
                    // keeps the grid's default text.
                    if (e.Value.ToString().Equals("0") || e.Value.ToString().Equals("1"))
                        e.DisplayText = "待处理";
                }
            }
            else if (strfield == "ExtendField2")
            {
                if (e.Value != null)
                {
                    // These amounts are shown in "g0" general format. SummaryCalculateField2Sum
                    // later parses this display text back into decimals.
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
            else if (strfield == "ExtendField3")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
        }

        /// <summary>
        /// Tints a head-grid row's CustomerDutyNo cell when it has no value. Convert.ToString turns
        /// null into an empty string, so null and "" are both flagged.
        /// </summary>
        void gridView1_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            if (e.Column.FieldName == "CustomerDutyNo")
            {
                var cv = this.winGridView1.gridView1.GetRowCellValue(e.RowHandle, "CustomerDutyNo");
                string realvalue = Convert.ToString(cv);
                if (string.IsNullOrEmpty(realvalue))
                {
                    e.Appearance.BackColor = Color.LightPink;
                    e.Appearance.BackColor2 = Color.LightCyan;
                } 
            }
        }

        /// <summary>
        /// Formats detail-grid cells: the six quantity, price and amount fields use "g0" general
        /// format, and the three flag fields map the value "1" to a fixed label.
        /// </summary>
        void gridView2_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            string strfield = e.Column.FieldName;
            if (strfield == "ProductNum")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
            else if (strfield == "PriceNoDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
            else if (strfield == "AmountNoDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
            else if (strfield == "PriceInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
            else if (strfield == "DutyNum")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
            else if (strfield == "AmountInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }
            }
            else if (strfield == "ExtendField5")
            {
                if (e.Value != null)
                {
                    // ExtendField5 always gets one of two labels, while ExtendField7 and
                    // ExtendField8 below show a label for "1" and stay blank otherwise.
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "赠品";
                    else e.DisplayText = "非赠品";
                }
            }
            else if (strfield == "ExtendField7")
            {
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "免税";
                    else e.DisplayText = "";
                }
            }
            else if (strfield == "ExtendField8")
            {
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "成品油";
                    else e.DisplayText = "";
                }
            }
        }

        /// <summary>
        /// A layout file at billrelationPath, when present, takes priority and restores the saved
        /// column layout. Only without it are the default widths applied and the footer summary
        /// rebuilt by CreateSummary.
        /// </summary>
        private void setgridView2Style()
        {if (File.Exists(billrelationPath))
            {
                this.winGridView2.gridView1.RestoreLayoutFromXml(billrelationPath);
            }
            else
            {
                GridView gridView1=winGridView2.gridView1;
                // Widths are set only once the grid has both columns and rows, so binding an empty
                // list leaves the widths unchanged. ProductName is set twice, and the later value
                // of 150 is the one that remains.
                if (gridView1.Columns.Count > 0 && gridView1.RowCount > 0)
                {
                    SetGridColumWidth(gridView1, "CheckSelection", 30);
                    SetGridColumWidth(gridView1, "AmountInDuty", 100);
                    SetGridColumWidth(gridView1, "AmountNoDuty", 100);
                    SetGridColumWidth(gridView1, "PriceInDuty", 60);
                    SetGridColumWidth(gridView1, "PriceNoDuty", 80);
                    SetGridColumWidth(gridView1, "ProductName", 100);
                    SetGridColumWidth(gridView1, "ExtendField1", 150);
                    SetGridColumWidth(gridView1, "ProductSku", 60);
                    SetGridColumWidth(gridView1, "ExtendField4", 60);            
                    SetGridColumWidth(gridView1, "ProductUnit", 60);
                    SetGridColumWidth(gridView1, "ProductNum", 100);
                    SetGridColumWidth(gridView1, "DutyPercent", 40);
                    SetGridColumWidth(gridView1, "DutyNum", 60);
                    SetGridColumWidth(gridView1, "ExtendField3", 100);
                    SetGridColumWidth(gridView1, "ExtendField5", 60);
                    SetGridColumWidth(gridView1, "ProductName", 150); 
                }
                CreateSummary();
            }
      }

        private void gridView2_DataSourceChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Looks the column up by its exact field name and then by the upper-case name. If neither
        /// exists, nothing changes and no error is raised.
        /// </summary>
        private void SetGridColumWidth(GridView gridView1, string columnName, int width)
        {
            GridColumn gridColumn = gridView1.Columns.ColumnByFieldName(columnName);
            if (gridColumn != null)
            {
                gridColumn.Width = width;
            }
            else
            {
                gridColumn = gridView1.Columns.ColumnByFieldName(columnName.ToUpper());
                if (gridColumn != null)
                {
                    gridColumn.Width = width;
                }
            }
        }

        /// <summary>
        /// Uses the same exact-then-upper-case lookup as SetGridColumWidth, but sets visibility
        /// instead of width.
        /// </summary>
        private void SetGridColumVisible(GridView gridView1, string columnName, bool visible)
        {
            GridColumn gridColumn = gridView1.Columns.ColumnByFieldName(columnName);
            if (gridColumn != null)
            {
                gridColumn.Visible = visible;
            }
            else
            {
                gridColumn = gridView1.Columns.ColumnByFieldName(columnName.ToUpper());
                if (gridColumn != null)
                {
                    gridColumn.Visible = visible;
                }
            }
        }

        /// <summary>
        /// Runs for each detail cell and tints the row when its price times quantity does not match
        /// its amount. The check is done for both the tax-inclusive and tax-exclusive pairs, each
        /// rounded half away from zero to 2 decimals. For example, 3.333 × 3 = 9.999 rounds to
        /// 10.00, which matches an amount of 10.00, but an amount of 9.99 tints the cell. A null
        /// cell value converts to 0.
        /// </summary>
        void gridView2_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            try
            {
                #region 商品金额校验
                decimal dcPriceInDuty = Convert.ToDecimal(winGridView2.gridView1.GetRowCellValue(e.RowHandle, "PriceInDuty"));
                decimal dcAmountInDuty = Convert.ToDecimal(winGridView2.gridView1.GetRowCellValue(e.RowHandle, "AmountInDuty"));
                decimal dcProductNum = Convert.ToDecimal(winGridView2.gridView1.GetRowCellValue(e.RowHandle, "ProductNum"));
                decimal dcPriceNoDuty = Convert.ToDecimal(winGridView2.gridView1.GetRowCellValue(e.RowHandle, "PriceNoDuty"));
                decimal dcAmountNoDuty = Convert.ToDecimal(winGridView2.gridView1.GetRowCellValue(e.RowHandle, "AmountNoDuty"));
                Color rgb = Color.White;
                if (Math.Round(dcPriceInDuty * dcProductNum,2,MidpointRounding.AwayFromZero)!= Math.Round(dcAmountInDuty,2,MidpointRounding.AwayFromZero)||Math.Round(dcPriceNoDuty * dcProductNum,2,MidpointRounding.AwayFromZero)!=Math.Round(dcAmountNoDuty,2,MidpointRounding.AwayFromZero))
                {
                    e.Appearance.BackColor = Color.LightPink;
                    e.Appearance.BackColor2 = Color.LightCyan;
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Rebuilds the head footer on every checkbox change, because the summary items switch
        /// between built-in and custom depending on whether any row is checked.
        /// </summary>
        private void winGridView1_OnCheckBoxSelectionChanged(object sender, EventArgs e)
        {
            CreateHeadSummary();
        }

        private void winGridView2_OnCheckBoxSelectionChanged(object sender, EventArgs e)
        {
            CreateSummary();
        }

        /// <summary>
        /// Custom summaries are produced only at the Finalize stage, from the grids' checked rows
        /// rather than from the per-row calculation stream. The summary item's Tag selects the
        /// value: 1 gives the row count, 2 the ExtendField2 total and 3 the ExtendField3 total.
        /// These are the tags that CreateHeadSummary assigns.
        /// </summary>
        private void gridView1_CustomSummaryCalculate(object sender, CustomSummaryEventArgs e)
        {
            GridView gridView1 = sender as GridView;
            int id = Convert.ToInt32((e.Item as GridSummaryItem).Tag);
            string strField = (e.Item as GridSummaryItem).FieldName;
            int i = e.RowHandle;
            if (e.SummaryProcess == CustomSummaryProcess.Start)
            {

            }
            if (e.SummaryProcess == CustomSummaryProcess.Calculate)
            {
                
            }
            if (e.SummaryProcess == CustomSummaryProcess.Finalize)
            {
                switch (id)
                {
                    case 1:
                        e.TotalValue = SummaryCalculateStatusCount(1);//合计
                        break;
                    case 2:
                        e.TotalValue = SummaryCalculateField2Sum("ExtendField2");
                        break;
                    case 3:
                        e.TotalValue = SummaryCalculateField2Sum("ExtendField3");//invoiceAmount:total 总开具金额
                        break;
                }
            }
        }

        /// <summary>
        /// Works the same way for the detail grid: tag 1 gives the line count, and tags 2 to 5 give
        /// the totals of ProductNum, AmountNoDuty, AmountInDuty and DutyNum over the checked lines.
        /// </summary>
        private void gridView2_CustomSummaryCalculate(object sender, CustomSummaryEventArgs e)
        {
            GridView gridView1 = sender as GridView;
            int id = Convert.ToInt32((e.Item as GridSummaryItem).Tag);
            string strField = (e.Item as GridSummaryItem).FieldName;
            int i = e.RowHandle;
            if (e.SummaryProcess == CustomSummaryProcess.Start)
            {

            }
            if (e.SummaryProcess == CustomSummaryProcess.Calculate)
            {
                
            }
            if (e.SummaryProcess == CustomSummaryProcess.Finalize)
            {
                switch (id)
                {
                    case 1:
                        e.TotalValue = SummaryCalculateStatusCount(2);//合计
                        break;
                    case 2:
                        e.TotalValue = SummaryCalculateField2Sum("ProductNum");
                        break;
                    case 3:
                        e.TotalValue = SummaryCalculateField2Sum("AmountNoDuty");
                        break;
                    case 4:
                        e.TotalValue = SummaryCalculateField2Sum("AmountInDuty");
                        break;
                    case 5:
                        e.TotalValue = SummaryCalculateField2Sum("DutyNum");
                        break;
                }
            }
        }

        /// <summary>
        /// Counts the checked rows of the chosen grid, or all of its rows when none are checked.
        /// For example, 3 checked out of 50 gives 3, and none checked gives 50. Type 1 selects the
        /// head grid; any other value selects the detail grid.
        /// </summary>
        private int SummaryCalculateStatusCount(int type)//合计行：单据条数
        {
            int count = 0;
            if (type == 1)//单据管理界面
            {
                count = winGridView1.GetCheckedRows().Count;
                if (count == 0)
                {
                    count = winGridView1.gridView1.RowCount;
                }
            }
            else//商品列表界面
            {
                count = winGridView2.GetCheckedRows().Count;
                if (count == 0)
                {
                    count = winGridView2.gridView1.RowCount;
                }
            }
            return count;
        }
        /// <summary>
        /// Totals a field over the checked rows of the grid that owns it, so it returns 0 when
        /// nothing is checked or the field name is not listed. It sums the cells' display text, so
        /// each cell's formatted text must parse as a decimal under the current culture.
        /// </summary>
        private decimal SummaryCalculateField2Sum(string sumtext)
        {
            decimal sumamount = 0;
            List<int> Rows = new List<int>();
            switch (sumtext)
            {
                case "ExtendField2"://单据管理界面
                    Rows = winGridView1.GetCheckedRows();
                    foreach (var rowdata in Rows)
                    {
                        string strresult = this.winGridView1.GridView1.GetRowCellDisplayText(rowdata, "ExtendField2");
                        sumamount += Convert.ToDecimal(strresult);
                    }
                    break;
                case "ExtendField3":
                    Rows = winGridView1.GetCheckedRows();
                    foreach (var rowdata in Rows)
                    {
                        string strresult = this.winGridView1.GridView1.GetRowCellDisplayText(rowdata, "ExtendField3");
                        sumamount += Convert.ToDecimal(strresult);
                    }
                    break;
                case "ProductNum"://商品列表界面
                    Rows = winGridView2.GetCheckedRows();
                    foreach (var rowdata in Rows)
                    {
                        string strresult = this.winGridView2.GridView1.GetRowCellDisplayText(rowdata, "ProductNum");
                        sumamount += Convert.ToDecimal(strresult);
                    }
                    break;
                case "AmountNoDuty":
                    Rows = winGridView2.GetCheckedRows();
                    foreach (var rowdata in Rows)
                    {
                        string strresult = this.winGridView2.GridView1.GetRowCellDisplayText(rowdata, "AmountNoDuty");
                        sumamount += Convert.ToDecimal(strresult);
                    }
                    break;
                case "AmountInDuty":
                    Rows = winGridView2.GetCheckedRows();
                    foreach (var rowdata in Rows)
                    {
                        string strresult = this.winGridView2.GridView1.GetRowCellDisplayText(rowdata, "AmountInDuty");
                        sumamount += Convert.ToDecimal(strresult);
                    }
                    break;
                case "DutyNum":
                    Rows = winGridView2.GetCheckedRows();
                    foreach (var rowdata in Rows)
                    {
                        string strresult = this.winGridView2.GridView1.GetRowCellDisplayText(rowdata, "DutyNum");
                        sumamount += Convert.ToDecimal(strresult);
                    }
                    break;
            }
            return sumamount;
        }

        /// <summary>
        /// Gives the same result as SummaryCalculateField2Sum("ExtendField3"): the ExtendField3
        /// total over the checked head rows.
        /// </summary>
        private decimal SummaryCalculateField3Sum()
        {
            decimal sumamount = 0.0M;
            var Rows = winGridView1.GetCheckedRows();
            foreach (var rowdata in Rows)
            {
                string strresult = this.winGridView1.GridView1.GetRowCellDisplayText(rowdata, "ExtendField3");
                sumamount += Convert.ToDecimal(strresult);
            }
            return sumamount;
        }

        /// <summary>
        /// Rebuilds the head grid's footer. Both the Status and SaleNo columns get a custom item
        /// with tag 1: the Status column shows only a fixed caption, because its format has no {0},
        /// while the SaleNo column shows the count.
        /// </summary>
        private void CreateHeadSummary()//创建表头栏
        {
            List<int> rowcount = winGridView1.GetCheckedRows();
            GridView gridView1 = winGridView1.gridView1;
            if (gridView1 != null && gridView1.Columns.Count > 0)
            {
                gridView1.GroupSummary.Clear();
                gridView1.OptionsView.ColumnAutoWidth = false;
                gridView1.OptionsView.GroupFooterShowMode = GroupFooterShowMode.VisibleAlways;
                gridView1.OptionsView.ShowFooter = true;
                gridView1.OptionsView.ShowGroupedColumns = true;
                gridView1.OptionsView.ShowGroupPanel = false;
                
                GridColumn sumColumn = gridView1.Columns["Status"];
                sumColumn.Summary.Clear();
                sumColumn.Summary.AddRange(new GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "Status", "合计：", 1) });//记录数

                GridColumn sumColumn2 = gridView1.Columns["SaleNo"];
                sumColumn2.Summary.Clear();
                sumColumn2.Summary.AddRange(new GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "Status", "记录数：{0}", 1) });

                GridColumn sumColumn1 = gridView1.Columns["CustomerDutyNo"];
                sumColumn1.Summary.Clear();
                // With nothing checked, the built-in Sum totals every row. Once any row is
                // checked, custom items with tags 2 and 3 are used instead, so
                // gridView1_CustomSummaryCalculate totals only the checked rows. N4 shows four
                // decimal places, and C2 shows currency in the current culture.
                if (rowcount.Count == 0)
                    sumColumn1.Summary.AddRange(new GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ExtendField2", "总数量：{0:N4}") });
                else
                    sumColumn1.Summary.AddRange(new GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "ExtendField2", "总数量：{0:N4}", 2) });
                GridColumn sumColumn3 = gridView1.Columns["CustomerInfo"];
                sumColumn3.Summary.Clear();
                if (rowcount.Count == 0)
                    sumColumn3.Summary.AddRange(new GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ExtendField3", "总金额：{0:C2}") });
                else
                    sumColumn3.Summary.AddRange(new GridSummaryItem[] { new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "ExtendField3", "总金额：{0:C2}", 3) });
            }
        }
    }
}

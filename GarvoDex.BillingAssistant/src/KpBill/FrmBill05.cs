/*
 * Shows a two-level invoicing report: a top grid of per-product summary rows
 * (BillRelationStatisticsInfo) and a bottom grid of the invoice rows (BillStatisticsInfo) behind
 * whichever summary row has focus. Loading, the refresh button and the query dialog fill the top
 * grid and then call BindDetail, which reads the focused row's ProductCode and ProductUnit to
 * fetch the detail list. The shared condtion field carries the date filter from the query dialog
 * into later detail loads, and BindData clears it again. Each grid's layout is restored from its
 * own XML file if one exists, or else built in code, and both context menus save both layouts. A
 * restore routine resets selected invoices in the database according to a prefix code stored in
 * ExtendField4.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.AccountBook;
using GarvoDex.BillingAssistant.UI.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using GarvoDex.KP;
using System.Management;
using System.Drawing.Printing;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill05 : BaseDock
    {
        /// <summary>
        /// Single cached form shared by every caller of Instance().
        /// </summary>
        private static FrmBill05 instance;

        /// <summary>
        /// Returns the cached form, building a new one when none exists yet or the old one was
        /// disposed after being closed. The new form is set up as a borderless, non-top-level child
        /// that fills its container.
        /// </summary>
        public static FrmBill05 Instance()
        {
            if (instance == null || instance.IsDisposed)
            {
                instance = new FrmBill05() { Visible = true, Dock = DockStyle.Fill, FormBorderStyle = FormBorderStyle.None, TopLevel = false, };
            }
            return instance;
        }
        /// <summary>
        /// Date filter text built by the query dialog handler and reused by BindDetail; BindData
        /// resets it to empty, so a refresh drops any earlier query filter.
        /// </summary>
        string condtion = "";
        /// <summary>
        /// Layout file for the top grid (winGridView1). The file name begins with the text from
        /// ConnectionInfo.getconfigString(), so each configuration keeps its own layout file under
        /// the config folder.
        /// </summary>
        public static string billPath = Application.StartupPath + "\\\\config\\" + ConnectionInfo.getconfigString() + "FrmBill05_GarvoDex_Bill.xml";
        /// <summary>
        /// Layout file for the bottom grid (winGridView2), built the same way as billPath.
        /// </summary>
        public static string billrelationPath = Application.StartupPath + "\\\\config\\" + ConnectionInfo.getconfigString() + "FrmBill05_GarvoDex_BillRelation.xml";

        /// <summary>
        /// Wires the grids after the designer code has run, so values set here replace the
        /// designer's (the splitter moves from 204 to 1000, for example).
        /// </summary>
        public FrmBill05()
        {
            InitializeComponent();
            // One-second timer; its Tick handler switches it off, so it fires only once.
            timer1.Enabled = true;
            timer1.Interval = 1000;
            splitContainerControl1.SplitterPosition = 1000;
            // Only the top grid gets check boxes; the restore handler and the custom summaries
            // read its checked rows.
            winGridView1.ShowCheckBox = true;
            winGridView1.BestFitColumnWith = false;
            // Each grid gets its own context menu; both menus hold a single item that saves the
            // layouts of both grids.
            winGridView1.AppendedMenu = UpRmenu;
            winGridView1.gridView1.DataSourceChanged += new EventHandler(gridView1_DataSourceChanged);
            // Moving focus in the top grid reloads the bottom grid through BindDetail.
            winGridView1.gridView1.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(gridView1_FocusedRowChanged);
            winGridView1.gridView1.CustomColumnDisplayText += gridView1_CustomColumnDisplayText;
            // Custom summary totals are worked out by the handler below, which reads the top
            // grid's checked rows.
            winGridView1.gridView1.CustomSummaryCalculate += new DevExpress.Data.CustomSummaryEventHandler(gridView1_CustomSummaryCalculate);
            winGridView1.gridView1.ColumnWidthChanged += gridView1_ColumnWidthChanged;
            winGridView2.BestFitColumnWith = false;
            winGridView2.AppendedMenu = DownRmenu;
            winGridView2.gridView1.DataSourceChanged += new EventHandler(gridView2_DataSourceChanged);
            winGridView2.gridView1.CustomColumnDisplayText += gridView2_CustomColumnDisplayText;
            winGridView2.gridView1.RowCellStyle += gridView2_RowCellStyle;
            winGridView2.gridView1.ColumnWidthChanged += gridView2_ColumnWidthChanged;
        }

        private void gridView2_ColumnWidthChanged(object sender, DevExpress.XtraGrid.Views.Base.ColumnEventArgs e)
        {
        }
        /// <summary>
        /// Hides the refresh and query buttons from users who lack the matching permission. The
        /// user named "admin" skips both checks and always sees both buttons.
        /// </summary>
        private void LimitRun()
        {
            if (!Portal.gc.UserName.Equals("admin"))
            {
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_KPreport_Refresh)) this.toolStripButton1.Visible = false;
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_KPreport_queryBill)) this.toolStripButton2.Visible = false;
            }
        }
        /// <summary>
        /// Permissions are applied before the first data load, so hidden buttons are already gone
        /// when the grids fill.
        /// </summary>
        private void FrmBill05_Load(object sender, EventArgs e)
        {
            LimitRun();
            BindMDData();
        }

        private void gridView1_ColumnWidthChanged(object sender, DevExpress.XtraGrid.Views.Base.ColumnEventArgs e)
        {
        }

        /// <summary>
        /// Loads both grids. BindData already ends by calling BindDetail, so the detail grid is
        /// bound twice on this path.
        /// </summary>
        public void BindMDData()
        {
            BindData();
            BindDetail();
        }

        /// <summary>
        /// Locks the listed top-grid columns against editing and pins the check-box column to the
        /// left edge. Each name is read through the column indexer, so every one of those columns
        /// must be present in the bound data.
        /// </summary>
        private void setWinGridView1ColumnsStatus()
        {

            winGridView1.gridView1.Columns["Status"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["SaleNo"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["Type"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CustomerName"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CustomerDutyNo"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CustomerInfo"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CustomerTelephone"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CustomerBankName"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CustomerBank"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["Payee"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["Reviewer"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["ExtendField5"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["ExtendField9"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["ExtendField11"].OptionsColumn.AllowEdit = false;

            winGridView1.gridView1.Columns["CheckMarkSelection"].Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Left;
        }

        /// <summary>
        /// 绑定左边数据
        /// </summary>
        public void BindData()
        {
            // Loads the summary rows with no product filter. Any failure shows the error text and
            // then opens the account book management dialog modally, so the user can fix the
            // configuration before carrying on.
            try
            {
                condtion = "";
                // Salesperson filter: empty for "admin" or for users with the
                // Limit_Other_Othersquery permission, who see every salesperson's rows; otherwise
                // the current user name, so other users see only their own rows.
                string saleperson = (Portal.gc.UserName.Equals("admin") || Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersquery)) ? "" : Portal.gc.UserName;
                // Passing null as the filter item asks for every product's summary row, limited
                // only by the salesperson.
                List<BillRelationStatisticsInfo> list = BLLFactory<GarvoDex_BillRelation>.Instance.GetBillRelationInfo(null, saleperson);

                winGridView1.ColumnNameAlias = BLLFactory<GarvoDex_BillRelation>.Instance.GetColumnNameAlias();
                winGridView1.DataSource = list;
                winGridView1.PrintTitle = Portal.gc.gAppUnit + " -- 开票汇总表";


                setgridView1Style();

                // The detail grid follows the row that has focus after the new data source is
                // bound.
                BindDetail();
            }
            catch (Exception ex)
            {
                MessageDxUtil.ShowError("系统错误：" + ex.Message + "\r\n请检查系统配置是否正确。");
                FrmAccountBookManage frmAccountBooK = new FrmAccountBookManage();
                frmAccountBooK.ShowDialog();
            }

        }

        /// <summary>
        /// Each change of focused summary row reloads the matching invoice rows.
        /// </summary>
        private void gridView1_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            BindDetail();
        }

        /// <summary>
        /// Fills the bottom grid with the invoices for the focused summary row. The key is the pair
        /// ProductCode plus ProductUnit, read as display text. If either part is empty, for example
        /// when the top grid has no rows, the bottom grid is bound to an empty list and so cleared.
        /// The column aliases are set again before every bind.
        /// </summary>
        private void BindDetail()
        {
            string productCode = this.winGridView1.gridView1.GetFocusedRowCellDisplayText("ProductCode");
            string productUnit = this.winGridView1.gridView1.GetFocusedRowCellDisplayText("ProductUnit");
            winGridView2.ColumnNameAlias = BLLFactory<GarvoDex_Bill>.Instance.GetColumnNameAlias();
            List<BillStatisticsInfo> list = new List<BillStatisticsInfo>();
            // Both key parts must be non-empty before any database query runs.
            if (!string.IsNullOrEmpty(productCode) && !string.IsNullOrEmpty(productUnit))
            {
                string saleperson = (Portal.gc.UserName.Equals("admin") || Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersquery)) ? "" : Portal.gc.UserName;

                // The {2} placeholder is left unformatted here and passed on inside the condition
                // string, next to the {0} and {1} placeholders that the query dialog may have put
                // into condtion.
                string condtion2 = condtion;
                if (!string.IsNullOrEmpty(saleperson))
                {
                    // Single quotes in the user name are doubled so they stay inside the SQL
                    // literal; for example O'Neil becomes O''Neil.
                    condtion2 = condtion + " and {2}='" + saleperson.Replace("'", "''") + "'";
                }
                list = BLLFactory<GarvoDex_Bill>.Instance.GetBillInfo(productCode, productUnit, condtion2);
            }

            // Styling runs after binding because setgridView2Style needs the new columns and row
            // count to decide whether to set widths.
            winGridView2.DataSource = list;
            setgridView2Style();
        }

        /// <summary>
        /// Rewrites the cell text of the top grid only; the underlying values are unchanged. Cells
        /// whose value is null keep the grid's default text.
        /// </summary>
        private void gridView1_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            string columnName = e.Column.FieldName;
            // The five numeric columns all take the same path: the value's text is converted with
            // ToDecimal(0) and written back with the general "g0" format.
            if (columnName == "SumProductNum")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal(0).ToString("g0");
                }
            }
            else if (columnName == "PriceNoDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal(0).ToString("g0");
                }
            }
            else if (columnName == "AvgPriceInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal(0).ToString("g0");
                }
            }
            else if (columnName == "SumDutyNum")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal(0).ToString("g0");
                }
            }
            else if (columnName == "SumAmountInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal(0).ToString("g0");
                }
            }
            else if (columnName == "ExtendField5")
            {
                // Flag columns hold "1" for set; any other non-null value counts as not set.
                // ExtendField5 gets one of two labels, while ExtendField7 and ExtendField8 show a
                // label only for "1" and a blank otherwise.
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "赠品";
                    else e.DisplayText = "非赠品";
                }
            }
            else if (columnName == "ExtendField7")
            {
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "免税";
                    else e.DisplayText = "";
                }
            }
            else if (columnName == "ExtendField8")
            {
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "成品油";
                    else e.DisplayText = "";
                }
            }
        }
        /// <summary>
        /// Display rules for the bottom grid. Date columns are matched by their type, not their
        /// name, so every DateTime column gets this treatment. The numeric and flag columns mirror
        /// the top grid, under the detail field names.
        /// </summary>
        private void gridView2_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            string columnName = e.Column.FieldName;
            if (e.Column.ColumnType == typeof(DateTime))
            {
                if (e.Value != null)
                {
                    // DBNull and dates on or before the fixed floor in the code show as blank.
                    // DBNull is tested first, because Convert.ToDateTime would throw on it. Any
                    // later date shows with minutes but no seconds.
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
            else if (columnName == "ProductNum")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal(0).ToString("g0");
                }
            }
            else if (columnName == "PriceInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal(0).ToString("g0");
                }
            }
            else if (columnName == "AmountInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal(0).ToString("g0");
                }
            }
            else if (columnName == "DetailExtendField5")
            {
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "赠品";
                    else e.DisplayText = "非赠品";
                }
            }
            else if (columnName == "DetailExtendField7")
            {
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "免税";
                    else e.DisplayText = "";
                }
            }
            else if (columnName == "DetailExtendField8")
            {
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1")) e.DisplayText = "成品油";
                    else e.DisplayText = "";
                }
            }
        }

        /// <summary>
        /// Styles the top grid. A saved layout file takes priority over everything set in code;
        /// only when no file exists are the footer summaries and default widths applied.
        /// </summary>
        private void setgridView1Style()
        {
            if (File.Exists(billPath))
            {
                winGridView1.gridView1.RestoreLayoutFromXml(billPath);
            }
            else
            {
                // Summaries are built before the width check, so a grid with no rows still gets
                // its footer.
                CreateHeadSummary();
                GridView gridView1 = winGridView1.gridView1;
                // Widths are set only when the grid has both columns and rows; an empty result
                // keeps the grid's own widths.
                if (gridView1.Columns.Count > 0 && gridView1.RowCount > 0)
                {

                    SetGridColumWidth(gridView1, "SumAmountInDuty", 120);
                    SetGridColumWidth(gridView1, "AmountNoDuty", 100);
                    SetGridColumWidth(gridView1, "AvgPriceInDuty", 120);
                    SetGridColumWidth(gridView1, "PriceNoDuty", 100);
                    SetGridColumWidth(gridView1, "ProductName", 150);
                    SetGridColumWidth(gridView1, "ExtendField1", 150);
                    SetGridColumWidth(gridView1, "ProductSku", 60);
                    SetGridColumWidth(gridView1, "ExtendField4", 60);
                    SetGridColumWidth(gridView1, "ProductUnit", 60);
                    SetGridColumWidth(gridView1, "SumProductNum", 120);
                    SetGridColumWidth(gridView1, "DutyPercent", 40);
                    SetGridColumWidth(gridView1, "SumDutyNum", 120);
                    SetGridColumWidth(gridView1, "ExtendField3", 100);
                    SetGridColumWidth(gridView1, "ExtendField7", 60);
                    SetGridColumWidth(gridView1, "ExtendField9", 60);
                    SetGridColumWidth(gridView1, "ProductName", 150);
                }
            }
        }

        private void gridView1_DataSourceChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Styles the bottom grid, following the same rules as setgridView1Style: a saved layout
        /// file wins, and otherwise summaries and default widths are set in code.
        /// </summary>
        private void setgridView2Style()
        {
            if (File.Exists(billrelationPath))
            {

                winGridView2.gridView1.RestoreLayoutFromXml(billrelationPath);
            }
            else
            {
                // Built before the width check, so even an empty detail list gets its footer.
                CreateSummary();
                GridView gridView2 = winGridView2.gridView1;
                if (gridView2.Columns.Count > 0 && gridView2.RowCount > 0)
                {
                    SetGridColumWidth(gridView2, "SaleNo", 150);
                    SetGridColumWidth(gridView2, "PriceInDuty", 60);
                    SetGridColumWidth(gridView2, "AmountNoDuty", 150);
                    SetGridColumWidth(gridView2, "ProductName", 150);
                    SetGridColumWidth(gridView2, "ExtendField1", 150);
                    SetGridColumWidth(gridView2, "ExtendField2", 150);
                    SetGridColumWidth(gridView2, "ExtendField3", 150);
                    SetGridColumWidth(gridView2, "ProductSku", 60);
                    SetGridColumWidth(gridView2, "ExtendField4", 60);
                    SetGridColumWidth(gridView2, "ProductUnit", 60);
                    SetGridColumWidth(gridView2, "ProductNum", 120);
                    SetGridColumWidth(gridView2, "DutyPercent", 50);
                }
            }
        }


        private void gridView2_DataSourceChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Sets a column's width, first by its exact field name and then by the upper-case form;
        /// for example "ProductName" is tried again as "PRODUCTNAME". A column missing in both
        /// forms is skipped without error.
        /// </summary>
        private void SetGridColumWidth(GridView gridView1, string columnName, int width)
        {
            GridColumn column = gridView1.Columns.ColumnByFieldName(columnName);
            if (column != null)
            {
                column.Width = width;
            }
            else
            {
                column = gridView1.Columns.ColumnByFieldName(columnName.ToUpper());
                if (column != null)
                {
                    column.Width = width;
                }
            }
        }

        private void gridView2_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {

        }

        /// <summary>
        /// Turns on the top grid's footer and replaces the footer items on four columns: a count on
        /// ProductCode, and sums on SumProductNum (four decimals), SumAmountInDuty (currency, two
        /// decimals) and SumDutyNum (two decimals). It does nothing when the grid has no columns.
        /// </summary>
        private void CreateHeadSummary()
        {
            GridView gridview = winGridView1.gridView1; 
            if (gridview != null && gridview.Columns.Count > 0)
            {
                // Clears old group summaries, and each column's Summary.Clear() below clears its
                // old footer items, so repeated calls never stack duplicate footers.
                gridview.GroupSummary.Clear();

                decimal guids2 = 0.00M;

                for (int rowHandle = 0; rowHandle < gridview.RowCount; rowHandle++)
                {
                    guids2 += System.Math.Round(System.Convert.ToDecimal(gridview.GetRowCellValue(rowHandle, "SumDutyNum")), 2, MidpointRounding.AwayFromZero);
                }

                gridview.OptionsView.ColumnAutoWidth = false;
                gridview.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleAlways;
                gridview.OptionsView.ShowFooter = true;
                gridview.OptionsView.ShowGroupedColumns = true;
                gridview.OptionsView.ShowGroupPanel = false;

                // Each column is read through the indexer, so ProductCode, SumProductNum,
                // SumAmountInDuty and SumDutyNum must all exist in the bound data.
                DevExpress.XtraGrid.Columns.GridColumn gridColumn1 = gridview.Columns["ProductCode"];
                gridColumn1.Summary.Clear();
                gridColumn1.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "ProductCode", "合计：") });

                DevExpress.XtraGrid.Columns.GridColumn gridColumn2 = gridview.Columns["SumProductNum"];
                gridColumn2.Summary.Clear();
                gridColumn2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "SumProductNum", "{0:N4}") });
                 gridColumn2.GetBestWidth();

                DevExpress.XtraGrid.Columns.GridColumn gridColumn3 = gridview.Columns["SumAmountInDuty"];
                gridColumn3.Summary.Clear();
                gridColumn3.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "SumAmountInDuty", "{0:C2}") });
                gridColumn3.GetBestWidth();

                DevExpress.XtraGrid.Columns.GridColumn gridColumn4 = gridview.Columns["SumDutyNum"];
                gridColumn4.Summary.Clear();
                gridColumn4.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "SumDutyNum", "{0:N2}") });
                gridColumn4.GetBestWidth();
            }
        }
        /// <summary>
        /// Sets up the bottom grid's footer. SaleNo shows a record count. ProductNum and
        /// AmountInDuty show plain sums when the bottom grid has no checked rows; when it has some,
        /// they switch to custom summaries tagged 2 and 3, which gridView1_CustomSummaryCalculate
        /// resolves.
        /// </summary>
        private void CreateSummary()
        {
            // The checked-row list is read once, at build time, so the choice between plain and
            // custom sums holds until the next call.
            List<int> list = winGridView2.GetCheckedRows();
            GridView gridview = winGridView2.gridView1;
            if (gridview != null && gridview.Columns.Count > 0)
            {
                gridview.GroupSummary.Clear();
                gridview.OptionsView.ColumnAutoWidth = false;
                gridview.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleAlways;
                gridview.OptionsView.ShowFooter = true;
                gridview.OptionsView.ShowGroupedColumns = true;
                gridview.OptionsView.ShowGroupPanel = false;

                // The tag value 1 is stored on this count item but does not change how a Count
                // summary is worked out.
                DevExpress.XtraGrid.Columns.GridColumn gridColumn1 = gridview.Columns["SaleNo"];
                gridColumn1.Summary.Clear();
                gridColumn1.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "SaleNo", "记录数：{0}", 1) });

                DevExpress.XtraGrid.Columns.GridColumn gridColumn2 = gridview.Columns["ProductNum"];
                gridColumn2.Summary.Clear();
                // The tags 2 and 3 passed here are the keys that the custom summary handler
                // switches on.
                if (list.Count == 0)
                    gridColumn2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "ProductNum", "{0:N4}") });
                else
                    gridColumn2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "ProductNum", "{0:N4}", 2) });

                DevExpress.XtraGrid.Columns.GridColumn gridColumn3 = gridview.Columns["AmountInDuty"];
                gridColumn3.Summary.Clear();
                if (list.Count == 0)
                    gridColumn3.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "AmountInDuty", "{0:C2}") });
                else
                    gridColumn3.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "AmountInDuty", "{0:C2}", 3) });

            }
        }

        /// <summary>
        /// Runs once, about a second after the form is built, and its only effect is to stop the
        /// timer.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;
        }

        /// <summary>
        /// Refresh: reloads the summary grid without a filter and then the detail grid.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            this.BindMDData();
        }

        /// <summary>
        /// Restores the invoices behind the chosen top-grid rows. Checked rows are used first; with
        /// none checked, only the first selected row is used; with neither, nothing happens. For
        /// each row, the ID cell is looked up as an invoice, and its ExtendField4 decides the
        /// steps. An empty field resets the invoice itself. A prefix of "H," lists IDs to reset
        /// before this invoice is deleted. "C,", "F," and "S," name a main invoice to reset after
        /// every invoice sharing that code is deleted.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {

            // The checked-row list is extended in place when falling back to the selected row.
            List<int> list = winGridView1.GetCheckedRows();
            if (list.Count == 0)
            {
                if (this.winGridView1.gridView1.GetSelectedRows().Length != 0)
                {
                    int rowIndex = this.winGridView1.gridView1.GetSelectedRows()[0];
                    list.Add(rowIndex);
                }
                else
                {
                    return;
                }
            }
            try
            {               
                    // IDs that find no invoice are skipped without any message.
                    foreach (int rowIndex in list)
                    {
                        string id = this.winGridView1.GridView1.GetRowCellDisplayText(rowIndex, "ID");
                    GarvoDex_BillInfo item = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);

                    if (item != null)
                    {
                        if (!string.IsNullOrEmpty(item.ExtendField4))
                        {
                            // Example: "H,a1,b2" yields "a1,b2" after Substring(2), then the IDs
                            // a1 and b2. Each of those invoices is set to Status 0 and Type '-',
                            // and its relation rows lose their tax figures. After that, the
                            // current invoice and its relation rows are deleted. This branch asks
                            // for no confirmation.
                            if (item.ExtendField4.StartsWith("H,"))
                            {
                                string guids = item.ExtendField4.Substring(2);
                                string[] ids = guids.Split(',');
                                foreach (string id1 in ids)
                                {
                                    string cmdText = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", id1.Replace("'", "''"));
                                    BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, cmdText);

                                    cmdText = string.Format("Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{0}'", id1.Replace("'", "''"));
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, cmdText);
                                }
                                // Deletion comes after the listed invoices are reset, and the
                                // relation rows are removed by BillID once their invoice is gone.
                                BLLFactory<GarvoDex_Bill>.Instance.Delete(id);
                                BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", id.Replace("'", "''")));
                            }
                            else if (item.ExtendField4.StartsWith("C,"))
                            {
                                // Needs the user's confirmation. Answering No skips only this
                                // invoice, and the loop continues with the next row.
                                if (MessageDxUtil.ShowYesNoAndWarning("该操作将还原主单据并删除拆分后的所有单据，您确定是否继续？") == DialogResult.Yes)
                                {
                                    // Example: "C,m7" gives m7 as the main invoice. Every invoice
                                    // whose ExtendField4 equals the whole text "C,m7", the current
                                    // one included, is deleted along with its relation rows. Then
                                    // m7 is reset.
                                    string idmain = item.ExtendField4.Substring(2);
                                    List<GarvoDex_BillInfo> items = BLLFactory<GarvoDex_Bill>.Instance.Find(string.Format(" ExtendField4='{0}'", item.ExtendField4.Replace("'", "''")));
                                    foreach (GarvoDex_BillInfo item1 in items)
                                    {
                                        BLLFactory<GarvoDex_Bill>.Instance.Delete(item1.ID);
                                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", item1.ID.Replace("'", "''")));
                                    }
                                    string cmdText = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", idmain.Replace("'", "''"));
                                    BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, cmdText);
                                    cmdText = string.Format("Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{0}'", idmain.Replace("'", "''"));
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, cmdText);
                                }
                            }
                            else if (item.ExtendField4.StartsWith("F,"))
                            {
                                // Same steps as the "C," case, under a different confirmation
                                // prompt: the invoices sharing this ExtendField4 are deleted and
                                // the main invoice named after the prefix is reset.
                                if (MessageDxUtil.ShowYesNoAndWarning("该操作将还原主单据并删除分摊后的所有单据，您确定是否继续？") == DialogResult.Yes)
                                {
                                    string idmain = item.ExtendField4.Substring(2);
                                    List<GarvoDex_BillInfo> items = BLLFactory<GarvoDex_Bill>.Instance.Find(string.Format(" ExtendField4='{0}'", item.ExtendField4.Replace("'", "''")));
                                    foreach (GarvoDex_BillInfo item1 in items)
                                    {
                                        BLLFactory<GarvoDex_Bill>.Instance.Delete(item1.ID);
                                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", item1.ID.Replace("'", "''")));
                                    }
                                    string cmdText = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", idmain.Replace("'", "''"));
                                    BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, cmdText);
                                    cmdText = string.Format("Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{0}'", idmain.Replace("'", "''"));
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, cmdText);
                                }

                            }
                            else if (item.ExtendField4.StartsWith("S,"))
                            {
                                // Same steps as the "C," case, under its own confirmation prompt.
                                if (MessageDxUtil.ShowYesNoAndWarning("该操作将还原主单据并删除商品删除后的所有单据，您确定是否继续？") == DialogResult.Yes)
                                {
                                    string idmain = item.ExtendField4.Substring(2);
                                    List<GarvoDex_BillInfo> items = BLLFactory<GarvoDex_Bill>.Instance.Find(string.Format(" ExtendField4='{0}'", item.ExtendField4.Replace("'", "''")));
                                    foreach (GarvoDex_BillInfo item1 in items)
                                    {
                                        BLLFactory<GarvoDex_Bill>.Instance.Delete(item1.ID);
                                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", item1.ID.Replace("'", "''")));
                                    }
                                    string cmdText = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", idmain.Replace("'", "''"));
                                    BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, cmdText);
                                    cmdText = string.Format("Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{0}'", idmain.Replace("'", "''"));
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, cmdText);
                                }
                            }
                        }
                        else
                        {
                            // A plain invoice is reset in place. As in the cases above, its
                            // no-tax price and amount are copied from the tax-inclusive values.
                            string cmdText = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", id.Replace("'", "''"));
                            BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, cmdText);
                            cmdText = string.Format("Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{0}'", id.Replace("'", "''"));
                            BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, cmdText);
                        }

                    }
                }
                // The success message is shown even when every confirmation was refused. BindData
                // then reloads both grids, clearing any query filter.
                MessageDxUtil.ShowTips("单据还原成功。");
                this.BindData();
            }
            catch (Exception ex)
            {
                // Any exception stops the loop at that row. It is logged and its message shown,
                // and no reload follows.
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }





        /// <summary>
        /// Rebuilds the top grid's footer so that it reflects the current check-box selection.
        /// </summary>
        private void winGridView1_OnCheckBoxSelectionChanged(object sender, EventArgs e)
        {
            CreateHeadSummary();
        }
        /// <summary>
        /// 底部自定义计算方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridView1_CustomSummaryCalculate(object sender, DevExpress.Data.CustomSummaryEventArgs e)
        {
            GridView gridview = sender as GridView;
            // The Tag of the summary item chooses the rule at Finalize. Tags 1, 2 and 3 match the
            // items built in CreateSummary; any other tag leaves the total as the grid computed
            // it.
            int tag = Convert.ToInt32((e.Item as DevExpress.XtraGrid.GridSummaryItem).Tag);
            string fieldName = (e.Item as DevExpress.XtraGrid.GridSummaryItem).FieldName;
            int rowHandle = e.RowHandle;

            if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Start)
            {
            }
            if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Calculate)
            {

            }
            if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Finalize)
            {
                switch (tag)
                {
                    case 1:
                        e.TotalValue = SummaryCalculateStatusCount();
                        break;
                    case 2:
                        e.TotalValue = SummaryCalculateField2Sum();
                        break;
                    case 3:
                        e.TotalValue = SummaryCalculateField3Sum();
                        break;
                }
            }

        }

        /// <summary>
        /// Count for tag 1: the number of checked rows in the top grid, or all of its rows when
        /// none are checked. Example: 3 checked out of 20 gives 3; none checked gives 20.
        /// </summary>
        private int SummaryCalculateStatusCount()
        {
            int counts = winGridView1.GetCheckedRows().Count;
            if (counts == 0)
            {
                counts = winGridView1.gridView1.RowCount;
            }
            return counts;
        }

        /// <summary>
        /// Total for tag 2: adds the ExtendField2 display text of each checked top-grid row.
        /// Example: "1.5" and "2" give 3.5. With no rows checked the total is 0. Text that
        /// Convert.ToDecimal cannot parse, an empty string among them, throws a FormatException.
        /// </summary>
        private decimal SummaryCalculateField2Sum()
        {
            decimal totalSum = 0;
            List<int> list = winGridView1.GetCheckedRows();
            foreach (int index in list)
            {
                string value = this.winGridView1.GridView1.GetRowCellDisplayText(index, "ExtendField2");
                totalSum += Convert.ToDecimal(value);
            }
            return totalSum;
        }
        /// <summary>
        /// Total for tag 3: the same rule as for tag 2, applied to ExtendField3.
        /// </summary>
        private decimal SummaryCalculateField3Sum()
        {
            decimal totalSum = 0.0M;
            List<int> list = winGridView1.GetCheckedRows();
            foreach (int index in list)
            {
                string value = this.winGridView1.GridView1.GetRowCellDisplayText(index, "ExtendField3");
                totalSum += Convert.ToDecimal(value);
            }
            return totalSum;
        }

        /// <summary>
        /// Private holders that pair an ID with one related ID (tempclass) or with a list of them
        /// (tempclass2).
        /// </summary>
        private class tempclass
        {
            public string ID { get; set; }
            public string StypeID { get; set; }
        }

        private class tempclass2
        {
            public string ID { get; set; }
            public List<string> StypeIDs { get; set; }
        }

        private void 单据查询ToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void 关联单据查询ToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Query: opens the product search dialog and, on OK, reloads both grids with the filter it
        /// returns. Product code, name, spec, type and the three flag boxes go into a filter item.
        /// The two date ranges become the condtion text, which BindDetail later reuses.
        /// </summary>
        private void toolStripButton2_Click_1(object sender, EventArgs e)
        {
            FrmProductFind frmProductFind = new FrmProductFind();
            if (frmProductFind.ShowDialog() == DialogResult.OK)
            {
                GarvoDex_BillRelationInfo item1 = new GarvoDex_BillRelationInfo();
                item1.ProductCode = frmProductFind.txtProductCode.Text.Trim();
                item1.ProductName = frmProductFind.txtProductName.Text.Trim();
                item1.ProductSku = frmProductFind.txtProductSku.Text.Trim();
                item1.ExtendField4 = frmProductFind.txtProductType.Text.Trim();


                // Flag boxes are stored as "1" for checked and "0" for unchecked, the same values
                // the display handlers test for "1".
                item1.ExtendField8 = frmProductFind.checkCPY.Checked ? "1" : "0";
                item1.ExtendField7 = frmProductFind.checkDutyFree.Checked ? "1" : "0";
                item1.ExtendField5 = frmProductFind.checkIsGift.Checked ? "1" : "0";

                // Dates are formatted as yyyy-MM-dd text and compared as text inside the
                // condition.
                string dstart1 = frmProductFind.BillDstart.Value.ToString("yyyy-MM-dd");
                string dend1 = frmProductFind.BillDend.Value.ToString("yyyy-MM-dd");

                string dstart2 = frmProductFind.KPDstart.Value.ToString("yyyy-MM-dd");
                // One day is added to the second range's end. Because the test is "<=" against
                // midnight, this takes in times on the chosen last day; for example, an end of the
                // 10th becomes "<= the 11th".
                string dend2 = frmProductFind.KPDend.Value.AddDays(1).ToString("yyyy-MM-dd");

                // The condition is rebuilt from scratch here, so earlier query filters do not pile
                // up. Placeholder {0} carries the first date range and {1} the second.
                condtion = "";
                if (!string.IsNullOrEmpty(dstart1)) condtion = condtion + " and {0}>='" + dstart1 + "'";
                if (!string.IsNullOrEmpty(dend1)) condtion = condtion + " and {0}<='" + dend1 + "'";

                if (!string.IsNullOrEmpty(dstart2)) condtion = condtion + " and {1}>='" + dstart2 + "'";
                if (!string.IsNullOrEmpty(dend2)) condtion = condtion + " and {1}<='" + dend2 + "'";

                // The same condition text goes to the summary query here, and through the condtion
                // field to the detail query in BindDetail.
                item1.sqlcondition = condtion;

                // Same salesperson rule as in BindData: empty for "admin" or for users with the
                // Othersquery permission, otherwise the current user name.
                string saleperson = (Portal.gc.UserName.Equals("admin") || Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersquery)) ? "" : Portal.gc.UserName;

                // Unlike BindData, the filled filter item is passed, so only matching products are
                // returned.
                List<BillRelationStatisticsInfo> list = BLLFactory<GarvoDex_BillRelation>.Instance.GetBillRelationInfo(item1, saleperson);
                winGridView1.ColumnNameAlias = BLLFactory<GarvoDex_BillRelation>.Instance.GetColumnNameAlias();
                winGridView1.DataSource = list;
                winGridView1.PrintTitle = Portal.gc.gAppUnit + " -- 开票汇总表";
                setgridView1Style();
                BindDetail();
            }
        }

        /// <summary>
        /// Menu item of the bottom grid's context menu. It writes the current layouts of both grids
        /// to their files, and from then on setgridView1Style and setgridView2Style restore those
        /// files instead of applying the defaults in code.
        /// </summary>
        private void 保存列配置ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            winGridView1.gridView1.SaveLayoutToXml(billPath);
            winGridView2.gridView1.SaveLayoutToXml(billrelationPath);
        }

        /// <summary>
        /// Menu item of the top grid's context menu, with the same effect: both grids' layouts are
        /// saved to their files.
        /// </summary>
        private void 保存列配置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            winGridView1.gridView1.SaveLayoutToXml(billPath);
            winGridView2.gridView1.SaveLayoutToXml(billrelationPath);
        }

    }
}

/*
 * Lists the bills whose Status is 3 in the upper grid (winGridView1) and the lines of the focused
 * bill in the lower grid (winGridView2), and can put selected bills back to Status 0. On Load,
 * LimitRun hides toolbar buttons and may set sqlcondition, and only then does BindMDData query, so
 * every bill query carries that extra condition. BindData binds the bills, locks columns, applies
 * the saved layout or default summaries and widths, then calls BindDetail. BindDetail runs again
 * on every focus change. The layout files at billPath and billrelationPath, once saved from either
 * context menu, replace the default summaries and widths on every later bind. Footer totals come
 * from custom summary items tagged 1 to 3, computed over the checked rows.
 */
using System;
using System.Reflection;
using System.Web;
using DevExpress.XtraEditors;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.Properties;
using GarvoDex.BillingAssistant.UI.AccountBook;
using GarvoDex.BillingAssistant.UI.Other;
using GarvoDex.BillingAssistant.UI.Settings;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using WHC.Pager.WinControl;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using Newtonsoft.Json.Linq;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill04 : BaseDock
    {

        #region 自定义方法

        /// <summary>
        /// Cached form returned by Instance(); it stays null until the first call and is replaced
        /// once the cached form has been disposed.
        /// </summary>
        private static FrmBill04 instance;

        /// <summary>
        /// Returns the same form while it is alive; otherwise it builds a new one that is
        /// borderless, not top-level and filling its parent, so it can be hosted inside another
        /// control instead of opening as its own window.
        /// </summary>
        public static FrmBill04 Instance()
        {
            if (instance == null || instance.IsDisposed)
            {
                instance = new FrmBill04
                {
                    Visible = true,
                    Dock = DockStyle.Fill,
                    FormBorderStyle = FormBorderStyle.None,
                    TopLevel = false
                };
            }
            return instance;
        }

        /// <summary>
        /// The event wiring below must come after InitializeComponent, because the grids, menus and
        /// timer only exist once it has run.
        /// </summary>
        public FrmBill04()
        {
            InitializeComponent();


            //定义定时器
            timer1.Enabled = true;
            // Ticks every 1000 ms, but timer1_Tick switches the timer off, so the handler runs at
            // most once each time the timer is enabled.
            timer1.Interval = 1000;

            #region 初始化窗体

            // Replaces the designer's 204 with a much larger position, so the first panel, which
            // holds winGridView1, takes most of the split.
            splitContainerControl1.SplitterPosition = 1000;


            // Check boxes let several bills be picked; the restore button and the footer summaries
            // read them through GetCheckedRows.
            winGridView1.ShowCheckBox = true;
            winGridView1.BestFitColumnWith = false;
            // Adds the column-layout save item from UpRmenu to the upper grid's context menu.
            winGridView1.AppendedMenu = this.UpRmenu; //插入列配置右键

            // The DataSourceChanged handler is empty, so nothing runs when a new list is bound.
            winGridView1.gridView1.DataSourceChanged += new EventHandler(gridView1_DataSourceChanged);
            //主证焦点变化后重画子表
            winGridView1.gridView1.FocusedRowChanged +=
                new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(gridView1_FocusedRowChanged);
            // Rewrites the shown text for date, Status, ExtendField2 and ExtendField3 cells; the
            // stored values stay unchanged.
            winGridView1.gridView1.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(gridView1_CustomColumnDisplayText);
            // Fills in the summary items that CreateHeadSummary creates with type Custom, choosing
            // the calculation from each item's Tag (1, 2 or 3).
            winGridView1.gridView1.CustomSummaryCalculate +=
                new DevExpress.Data.CustomSummaryEventHandler(gridView1_CustomSummaryCalculate);

            // The lower grid has no check boxes; its AppendedMenu below adds the same kind of
            // layout save item from DownRmenu.
            winGridView2.BestFitColumnWith = false;
            winGridView2.AppendedMenu = this.DownRmenu; //插入列配置右键
            winGridView2.gridView1.DataSourceChanged += new EventHandler(gridView2_DataSourceChanged);
            // Number and flag columns of the line grid get their display text here; the
            // RowCellStyle handler wired next is empty.
            winGridView2.gridView1.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(gridView2_CustomColumnDisplayText);
            winGridView2.gridView1.RowCellStyle +=
                new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(gridView2_RowCellStyle);
            #endregion
        }

        void gridView2_ColumnWidthChanged(object sender, DevExpress.XtraGrid.Views.Base.ColumnEventArgs e)
        {
        }

        //限制
        void LimitRun()
        {
            // Every restriction below applies only when Portal.gc.UserName is not exactly "admin";
            // the comparison is case-sensitive.
            if (!Portal.gc.UserName.Equals("admin"))
            {
                // Without this limit, sqlcondition gets an extra ExtendField14 condition built
                // from Portal.gc.UserName. It begins with " and", so it can be appended straight
                // after the Status=3 filter in BindData and in the bill search.
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersquery))
                {
                    sqlcondition = " and ExtendField14='" + SqlSafe(Portal.gc.UserName) + " '";
                }
                // Each missing limit hides one toolbar button: refresh, the query drop-down, or
                // restore. A hidden button cannot be clicked, so its handler is never reached from
                // the toolbar.
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_uselessbill_FPRefresh))
                {
                    toolStripButton1.Visible = false;
                }
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_uselessbill_queryBill))
                {
                    toolStripButton3.Visible = false;
                }
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_uselessbill_restoreBill))
                {
                    toolStripButton2.Visible = false;
                }
            }
        }

        /// <summary>
        /// LimitRun must run before BindMDData, so that sqlcondition is already set when the first
        /// query is built.
        /// </summary>
        void FrmBill04_Load(object sender, System.EventArgs e)
        {
            LimitRun();
            BindMDData();
        }


        #region 宽度监听并保存

        void gridView1_ColumnWidthChanged(object sender, DevExpress.XtraGrid.Views.Base.ColumnEventArgs e)
        {
        }

        #endregion

        #region 绑定数据

        /// <summary>
        /// 绑定数据
        /// </summary>
        public void BindMDData()
        {
            // BindData already ends with BindDetail, so the call that follows loads the focused
            // bill's lines a second time.
            BindData();
            BindDetail();
        }

        /// <summary>
        /// Makes the listed bill columns read-only in the grid and pins the check-mark column to
        /// the left. The columns are looked up by field name, so if any of them is missing the
        /// method throws; inside BindData that lands in its catch block.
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
            // Keeps the CheckMarkSelection column at the left edge while the other columns scroll
            // sideways.
            winGridView1.gridView1.Columns["CheckMarkSelection"].Fixed =FixedStyle.Left;
            winGridView1.gridView1.Columns["ExtendField5"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["ExtendField6"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["ExtendField7"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["ExtendField8"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["ExtendField9"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["ExtendField11"].OptionsColumn.AllowEdit = false;
        }

        /// <summary>
        /// 绑定数据
        /// </summary>
        public void BindData()
        {
            // Any failure while loading (connection, missing column, query) is caught below. The
            // user sees the message and then gets the account-book dialog.
            try
            {
                //非管理员只能显示自己的单据
                string FristColumns = "Status,SaleNo,ExtendField9,Type,ExtendField12,ExtendField13,CustomerName,ExtendField1,CustomerDutyNo,CustomerInfo,CustomerTelephone,CustomerBankName,CustomerBank,ExtendField2,ExtendField3,ExtendField5,ExtendField6,ExtendField8,ExtendField7,Payee,Reviewer,ExtendField11";
                // This query is used only to find out whether AccountBook has a SQLH1_1 column;
                // the bills themselves are read later through Find.
                string sql = "select * from AccountBook order by ID";
                var dt = new DataSet();

                // 2015/12/1 更新之后，考虑旧版本升级数据，，读取旧数据时出现错误问题
                String selectStr = "";
                if (AssemblyVersion >= Version)
                {
                    selectStr = Resources.PathAccess_V2;
                }
                else
                {
                    selectStr = Resources.PathAccess;
                }

                // Uses the resource string chosen above as the OLE DB connection string.
                OleDbHelper dbhelper = new OleDbHelper(selectStr);
                dt = dbhelper.ExecuteDataSet(sql);
                // ExtendField9 stays in the list only when AccountBook has a SQLH1_1 column and
                // Portal.gc.AccounBook.SQLH1_1 is not empty. The other two paths set the same list
                // with ExtendField9 left out.
                if (!dt.Tables[0].Columns.Contains("SQLH1_1"))
                {
                    FristColumns = "Status,SaleNo,Type,ExtendField12,ExtendField13,CustomerName,ExtendField1,CustomerDutyNo,CustomerInfo,CustomerTelephone,CustomerBankName,CustomerBank,ExtendField2,ExtendField3,ExtendField5,ExtendField6,ExtendField8,ExtendField7,Payee,Reviewer,ExtendField11";
                }
                else
                {
                    if (String.IsNullOrEmpty(Portal.gc.AccounBook.SQLH1_1))
                    {
                        FristColumns = "Status,SaleNo,Type,ExtendField12,ExtendField13,CustomerName,ExtendField1,CustomerDutyNo,CustomerInfo,CustomerTelephone,CustomerBankName,CustomerBank,ExtendField2,ExtendField3,ExtendField5,ExtendField6,ExtendField8,ExtendField7,Payee,Reviewer,ExtendField11";
                    }
                }
                


                // ExtendField14 is always added last, whichever list was chosen; it is the field
                // LimitRun filters on and the restore button checks.
                FristColumns += ",ExtendField14";

                // A comma-separated list of the field names the grid shows, in the order given.
                winGridView1.DisplayColumns = FristColumns;
                winGridView1.ColumnNameAlias = BLLFactory<GarvoDex_Bill>.Instance.GetColumnNameAlias();


                // The leading space matters because sqlcondition is either empty or starts with "
                // and". Admins and holders of the query limit therefore get every bill with Status
                // 3.
                string where = " Status=3 "+sqlcondition;//不显示废票

                List<GarvoDex_BillInfo> list = BLLFactory<GarvoDex_Bill>.Instance.Find(where);
                winGridView1.DataSource = list;
                winGridView1.PrintTitle = Portal.gc.gAppUnit + " -- 已废置发票列表";
                // Runs after DataSource is set, because it looks columns up by name on the grid
                // that was just bound.
                setWinGridView1ColumnsStatus();//设置当前列表单元格状态
                // Applies the saved layout if there is one; otherwise it sets up summaries and
                // default widths. BindDetail then refreshes the lines for whichever row got focus.
                setgridView1Style();
                BindDetail();
            }
            catch (Exception e)
            {
                // The list is not reloaded after the dialog closes; the user has to refresh to try
                // again.
                MessageDxUtil.ShowError("系统错误："+e.Message+"\r\n请检查系统配置是否正确。");
                FrmAccountBookManage fab = new FrmAccountBookManage();
                fab.ShowDialog();
            }
        }

        /// <summary>
        /// 焦点行发生变化后，重新生成明细
        /// </summary>
        void gridView1_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // Each move of the focused bill reloads the line grid for that bill.
            BindDetail();
        }

        /// <summary>
        /// Loads the lines of the focused bill into winGridView2. It reads the ID display text of
        /// the focused row, so when no row has focus billId is empty, no query runs and an empty
        /// list clears the grid.
        /// </summary>
        private void BindDetail()
        {
            //根据单据ID查找单据详細
            string billId = winGridView1.gridView1.GetFocusedRowCellDisplayText("ID");
            winGridView2.PrintTitle = Portal.gc.gAppUnit + " -- " + string.Format("单据[{0}]的商品列表", billId);
            // When IsCPYEnterprise is "1", ExtendField8 is added to the line columns.
            // gridView2_CustomColumnDisplayText gives it a label wherever its value is "1".
            DataCustomerInfo dataCustomerInfo = new PageSaleInformation().GetCustomerInfo();
            if(dataCustomerInfo.IsCPYEnterprise=="1")
            {
                winGridView2.DisplayColumns =
                "ProductCode,ProductName,ExtendField1,ProductSku,ExtendField4,ProductUnit,ProductNum,PriceNoDuty,AmountNoDuty,PriceInDuty,DutyPercent,DutyNum,AmountInDuty,ExtendField3,ProductDutyCode,ExtendField5,ExtendField7,ExtendField8,ExtendField11";
            }
            else
            {
                winGridView2.DisplayColumns =
                "ProductCode,ProductName,ExtendField1,ProductSku,ExtendField4,ProductUnit,ProductNum,PriceNoDuty,AmountNoDuty,PriceInDuty,DutyPercent,DutyNum,AmountInDuty,ExtendField3,ProductDutyCode,ExtendField5,ExtendField7,ExtendField11";
            }
            winGridView2.ColumnNameAlias = BLLFactory<GarvoDex_BillRelation>.Instance.GetColumnNameAlias();

            // The condition is built before the empty check, but it is only used when billId has
            // text. Single quotes in the ID are doubled by SqlSafe, and the rows come back ordered
            // by SortV.
            string where = string.Format(" BillID='{0}'", SqlSafe(billId));
            string orderby = "order by SortV asc";
            List<GarvoDex_BillRelationInfo> list = new List<GarvoDex_BillRelationInfo>();
            // An empty ID skips the query, and the new empty list is still bound so stale lines
            // disappear.
            if (!string.IsNullOrEmpty(billId))
            {
                list = BLLFactory<GarvoDex_BillRelation>.Instance.Find(where, orderby);
            }
            winGridView2.DataSource = list;
            // Styling runs after binding, because CreateSummary and the width defaults need the
            // bound columns and row count.
            setgridView2Style();
        }

        /// <summary>
        /// Formats bill cells for display only. DateTime columns show nothing for DBNull or any
        /// value on or before 1900-1-1, and "yyyy-MM-dd HH:mm" otherwise, so seconds are dropped.
        /// Status 3 gets a text label, and ExtendField2 and ExtendField3 are reformatted as
        /// decimals.
        /// </summary>
        private void gridView1_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            string name = e.Column.FieldName;
            if (e.Column.ColumnType == typeof(DateTime))
            {
                if (e.Value != null)
                {
                    // The 1900-1-1 cut-off is parsed with Convert.ToDateTime each time a date cell
                    // is drawn. Values at or before it are treated as empty placeholders.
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
            else if (name == "Status")
            {
                // Only the value "3" is replaced; any other status keeps the grid's default text.
                if (e.Value != null)
                    if (e.Value.ToString().Equals("3"))
                        e.DisplayText = "已废置";

            } else if (name == "ExtendField2")
            {
                if (e.Value != null)
                {
                    // The text is converted with the ToDecimal extension and printed with the
                    // general "g0" format; a null value keeps the default text.
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }

            }
            else if (name == "ExtendField3")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }

            }
        }
        /// <summary>
        /// Formats line cells for display only. The six price, amount, quantity and tax columns are
        /// re-printed as decimals in "g0". ExtendField5 always gets one of two labels when it is
        /// not null. ExtendField7 and ExtendField8 get a label only for "1" and are blank
        /// otherwise.
        /// </summary>
        private void gridView2_CustomColumnDisplayText(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventArgs e)
        {
            string name = e.Column.FieldName;
            if (name == "ProductNum")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }

            }
            else if (name == "PriceNoDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }

            }
            else if (name == "AmountNoDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }

            }
            else if (name == "PriceInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }

            }
            else if (name == "DutyNum")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }

            }
            else if (name == "AmountInDuty")
            {
                if (e.Value != null)
                {
                    e.DisplayText = e.Value.ToString().ToDecimal().ToString("g0");
                }

            }
            else if (name == "ExtendField5")
            {
                // Any non-null value other than "1", including an empty string, gets the second
                // label, so this column is never blank for a value.
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1"))
                        e.DisplayText = "赠品";
                    else
                    {
                        e.DisplayText = "非赠品";
                    }
                }
            }
            else if (name == "ExtendField7")
            {
                if (e.Value != null)
                {
                    // Unlike ExtendField5, any value other than "1" shows as blank here and in
                    // ExtendField8.
                    if (e.Value.ToString().Equals("1"))
                        e.DisplayText = "免税";
                    else
                    {
                        e.DisplayText = "";
                    }
                }
            }
            else if (name == "ExtendField8")
            {
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1"))
                        e.DisplayText = "成品油";
                    else
                    {
                        e.DisplayText = "";
                    }
                }
            }
        }
        #endregion

        #region 格式居中与汇总行

        //读取所有的列宽与列排序
        private void setgridView1Style()
        {
            // Once a layout has been saved to billPath, it is restored instead. CreateHeadSummary
            // and the default widths are then skipped on every bind.
            if (File.Exists(billPath))
            {
                winGridView1.gridView1.RestoreLayoutFromXml(billPath);
            }
            else
            {
                // The summaries are built first; the widths below only apply when there are
                // columns and at least one row.
                CreateHeadSummary();
                //表格样式
                var gridView1 = winGridView1.gridView1;
                // With an empty result the default widths are not applied, and they are not
                // applied later unless the list is bound again.
                if (gridView1.Columns.Count > 0 && gridView1.RowCount > 0)
                {
                    SetGridColumWidth(gridView1, "Status", 60);
                    SetGridColumWidth(gridView1, "SaleNo", 150);
                    SetGridColumWidth(gridView1, "Type", 60);
                    SetGridColumWidth(gridView1, "CustomerName", 150);
                    SetGridColumWidth(gridView1, "ExtendField1", 150);
                    SetGridColumWidth(gridView1, "CustomerDutyNo", 60);
                    SetGridColumWidth(gridView1, "CustomerInfo", 60);
                    SetGridColumWidth(gridView1, "CustomerBank", 60);
                    SetGridColumWidth(gridView1, "ExtendField6", 90);
                    SetGridColumWidth(gridView1, "ExtendField7", 100);
                    SetGridColumWidth(gridView1, "ExtendField8", 90);
                    SetGridColumWidth(gridView1, "ExtendField9", 100);
                    SetGridColumWidth(gridView1, "Payee", 50);
                    SetGridColumWidth(gridView1, "Reviewer", 50);
                }
            }
        }

        void gridView1_DataSourceChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Same rule as setgridView1Style for the line grid: the layout saved at billrelationPath
        /// wins, otherwise CreateSummary runs and default widths are set when there are rows.
        /// </summary>
        private void setgridView2Style()
        {
            if (File.Exists(billrelationPath))
            {
                winGridView2.gridView1.RestoreLayoutFromXml(billrelationPath);
            }
            else
            {
                CreateSummary();
                var gridView2 = winGridView2.gridView1;
                if (gridView2.Columns.Count > 0 && gridView2.RowCount > 0)
                {
                    SetGridColumWidth(gridView2, "AmountInDuty", 150);
                    SetGridColumWidth(gridView2, "PriceInDuty", 60);
                    SetGridColumWidth(gridView2, "AmountNoDuty", 150);
                    SetGridColumWidth(gridView2, "ProductName", 150);
                    SetGridColumWidth(gridView2, "ExtendField1", 150);
                    SetGridColumWidth(gridView2, "ProductSku", 60);
                    SetGridColumWidth(gridView2, "ExtendField4", 60);
                    SetGridColumWidth(gridView2, "ProductUnit", 60);
                    SetGridColumWidth(gridView2, "ProductNum", 120);
                    SetGridColumWidth(gridView2, "DutyPercent", 50);
                }
            }
        }

        void gridView2_DataSourceChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Sets a column width by field name. If the exact name is not found, it tries the
        /// upper-case form ("ProductName" becomes "PRODUCTNAME"). If neither exists, nothing
        /// changes, so a missing column is never an error here.
        /// </summary>
        private void SetGridColumWidth(DevExpress.XtraGrid.Views.Grid.GridView gridView1, string columnName, int width)
        {
            GridColumn gc = gridView1.Columns.ColumnByFieldName(columnName);
            if (gc != null)
            {
                gc.Width = width;
            }
            else
            {
                gc = gridView1.Columns.ColumnByFieldName(columnName.ToUpper());
                if (gc != null)
                {
                    gc.Width = width;
                }
            }
        }

        void gridView2_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {


        }

        /// <summary>
        /// Builds the bill grid footer. The count under SaleNo is always a Custom item (Tag 1).
        /// ExtendField2 and ExtendField3 use the grid's own Sum when no rows are checked, and
        /// Custom items with Tags 2 and 3 when some are. It runs again on every check-box change,
        /// so the footer switches between all rows and checked rows.
        /// </summary>
        private void CreateHeadSummary()
        {
            // Read first so that the choice between Sum and Custom below reflects the current
            // check boxes.
            List<int> checkIndex = winGridView1.GetCheckedRows();
            var gridView = winGridView1.gridView1;
            if (gridView != null && gridView.Columns.Count > 0)
            {

                gridView.GroupSummary.Clear();
                // Clearing every column's summaries first keeps repeated calls from adding
                // duplicate footer items.
                foreach (GridColumn c in gridView.Columns) c.Summary.Clear();
                gridView.OptionsView.ColumnAutoWidth = false;
                gridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleAlways;
                gridView.OptionsView.ShowFooter = true;
                gridView.OptionsView.ShowGroupedColumns = true;
                gridView.OptionsView.ShowGroupPanel = false;
                //将合计显示在一列中
                DevExpress.XtraGrid.Columns.GridColumn column = gridView.Columns["SaleNo"];
                column.Summary.Clear();
                // The item sits under SaleNo but names Status as its field; its value comes from
                // SummaryCalculateStatusCount through Tag 1.
                column.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[]{
                     new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom,"Status","记录数：{0}",1)
                });
                DevExpress.XtraGrid.Columns.GridColumn column2 = gridView.Columns["ExtendField2"];
                column2.Summary.Clear();
                // Example: with no rows checked, the footer shows the Sum of ExtendField2 over all
                // rows. With two checked rows showing 3 and 5, the Custom item gets 8 from
                // SummaryCalculateField2Sum.
                if (checkIndex.Count == 0)
                    column2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[]{
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum,"ExtendField2","总数量：{0:N4}")
                });
                else
                    column2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[]{
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom,"ExtendField2","总数量：{0:N4}",2)
                });
                DevExpress.XtraGrid.Columns.GridColumn column3 = gridView.Columns["ExtendField3"];
                column3.Summary.Clear();
                if (checkIndex.Count == 0)
                    column3.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[]{
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum,"ExtendField3","总金额：{0:C2}")
                });
                else
                    column3.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[]{
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom,"ExtendField3","总金额：{0:C2}",3)
                });
            }
        }

        /// <summary>
        /// Builds the line grid footer: a count under ProductCode, and Sum items for ProductNum,
        /// AmountNoDuty, DutyNum and AmountInDuty. Unlike CreateHeadSummary it has no custom items,
        /// so it always covers every line in the grid.
        /// </summary>
        private void CreateSummary()
        {
            var gridView = winGridView2.gridView1;
            if (gridView != null && gridView.Columns.Count > 0)
            {
                gridView.GroupSummary.Clear();
                // Clears all existing items so that repeated binds do not stack duplicate footers.
                foreach (GridColumn c in gridView.Columns) c.Summary.Clear();
                decimal totalNum = 0.00m;
                for (int i = 0; i < gridView.RowCount; i++)
                {
                    totalNum += Math.Round(Convert.ToDecimal(gridView.GetRowCellValue(i, "DutyNum")),2, MidpointRounding.AwayFromZero);
                }
                gridView.OptionsView.ColumnAutoWidth = false;
                gridView.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleAlways;
                gridView.OptionsView.ShowFooter = true;
                gridView.OptionsView.ShowGroupedColumns = true;
                gridView.OptionsView.ShowGroupPanel = false;
                // Needs ProductCode, ProductNum, AmountNoDuty, DutyNum and AmountInDuty columns,
                // because each one is used directly after the lookup.
                DevExpress.XtraGrid.Columns.GridColumn column = gridView.Columns["ProductCode"];
                column.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[]{
                     new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count,"ProductCode","记录数：{0}")
                });
                DevExpress.XtraGrid.Columns.GridColumn column2 = gridView.Columns["ProductNum"];
                column2.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[]{
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum,"ProductNum","总数量：{0:N4}")
                });
                DevExpress.XtraGrid.Columns.GridColumn column3 = gridView.Columns["AmountNoDuty"];
                column3.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[]{
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum,"AmountNoDuty","不含税总金额：{0:C2}")
                });
                DevExpress.XtraGrid.Columns.GridColumn column4 = gridView.Columns["DutyNum"];
                column4.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[]{
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum,"DutyNum","总税额：{0:N2}")
                });
                DevExpress.XtraGrid.Columns.GridColumn column5 = gridView.Columns["AmountInDuty"];
                column5.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[]{
                    new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum,"AmountInDuty","总金额：{0:C2}")
                });
            }
        }

        #endregion

        #region 动作

        /// <summary>
        /// Turning itself off makes the timer fire once after it is enabled.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;
        }

        //刷新
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // Reloads with only the Status=3 filter and sqlcondition, so any search result shown
            // is replaced.
            BindMDData();
        }

        //还原
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            // Uses the checked rows; if none are checked, it uses the first selected row instead.
            // With neither, it returns without a message.
            List<int> checkIndex = winGridView1.GetCheckedRows();
            if (checkIndex.Count == 0)//如果没有选中任何行，就默认选中上次操作行
            {
                if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                    return;
                else
                {
                    int temprow = winGridView1.gridView1.GetSelectedRows()[0];
                    checkIndex.Add(temprow);
                }
            }

            try
            {
                // A user who is not "admin" and lacks the Othersmod limit may restore only rows
                // whose ExtendField14 text equals their name. The first row that fails shows a
                // warning and leaves the method; rows handled before it are already restored, and
                // no reload or success message follows.
                bool isLimit = !Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod);
                foreach (var rowIndex in checkIndex)
                {
                    if (isLimit)
                    {
                        if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(rowIndex, "ExtendField14")))
                        {
                            MessageDxUtil.ShowWarning("你没有权限操作他人单据");
                            return;
                        }
                    }
                    // Each row's ID is read from its display text, and the bill is loaded again. A
                    // bill that is not found is skipped without notice.
                    string BillId = winGridView1.GridView1.GetRowCellDisplayText(rowIndex, "ID");

                    GarvoDex_BillInfo billInfoObj = BLLFactory<GarvoDex_Bill>.Instance.FindByID(BillId);
                    if (billInfoObj != null)
                    {
                        //该单据为拆分的单据，查找带拆分的主单据信息
                        if (!String.IsNullOrEmpty(billInfoObj.ExtendField4))
                        {
                            if (billInfoObj.ExtendField4.StartsWith("H,"))
                            {
                                // After "H," comes a comma list of bill IDs; "H,a,b" gives "a" and
                                // "b". Each listed bill goes back to Status 0 with Type '-', and
                                // its lines have tax zeroed and tax-free figures copied from
                                // tax-inclusive ones. The current bill and its lines are then
                                // deleted. No confirmation is asked.
                                String temp = billInfoObj.ExtendField4.Substring(2);
                                String[] tempds=temp.Split(',');
                                foreach(var d in tempds)
                                {
                                   // The ID is placed inside quotes in the SQL text after SqlSafe
                                   // doubles any single quotes in it.
                                   string sql1= "Update GarvoDex_Bill set Status=0,Type='-' where id='"+ SqlSafe(d) +"'";
                                    BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text,sql1);
                                   sql1 = "Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='"+ SqlSafe(d) +"'";
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(System.Data.CommandType.Text, sql1);
                                }
                                BLLFactory<GarvoDex_Bill>.Instance.Delete(BillId);
                                BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(" BillID='" + SqlSafe(BillId) + "'");
                            }
                            else if (billInfoObj.ExtendField4.StartsWith("C,"))
                            {
                                // Answering No leaves this bill untouched. The loop still goes on,
                                // and the success message is still shown afterwards.
                                if (MessageDxUtil.ShowYesNoAndWarning("该操作将还原主单据并删除拆分后的所有单据，您确定是否继续？") == DialogResult.Yes)
                                {
                                    String temp = billInfoObj.ExtendField4.Substring(2);
                                    // The bill after the prefix is the one to restore, as in
                                    // "C,123" gives "123". Every bill whose ExtendField4 equals
                                    // the full text, including the current one, is deleted with
                                    // its lines first, and then bill "123" is restored.
                                    List<GarvoDex_BillInfo> list = BLLFactory<GarvoDex_Bill>.Instance.Find(string.Format(" ExtendField4='{0}'", SqlSafe(billInfoObj.ExtendField4)));
                                    foreach (GarvoDex_BillInfo billInfo in list)
                                    {                                        
                                        BLLFactory<GarvoDex_Bill>.Instance.Delete(billInfo.ID);
                                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", SqlSafe(billInfo.ID)));
                                    }
                                    string sql2 = "Update GarvoDex_Bill set Status=0,Type='-' where id='" + SqlSafe(temp) + "'";
                                    BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, sql2);
                                    sql2 = "Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='" + SqlSafe(temp) + "'";
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(System.Data.CommandType.Text, sql2);
                                }
                            }
                            else if (billInfoObj.ExtendField4.StartsWith("F,"))
                            {
                                // Same steps as the "C," branch, with its own confirmation text.
                                // All bills sharing this ExtendField4 are deleted, then the bill
                                // named after "F," is restored.
                                if (MessageDxUtil.ShowYesNoAndWarning("该操作将还原主单据并删除分摊后的所有单据，您确定是否继续？") == DialogResult.Yes)
                                {
                                    String temp = billInfoObj.ExtendField4.Substring(2);
                                    List<GarvoDex_BillInfo> list = BLLFactory<GarvoDex_Bill>.Instance.Find(string.Format(" ExtendField4='{0}'", SqlSafe(billInfoObj.ExtendField4)));
                                    foreach (GarvoDex_BillInfo billInfo in list)
                                    {
                                        BLLFactory<GarvoDex_Bill>.Instance.Delete(billInfo.ID);
                                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", SqlSafe(billInfo.ID)));
                                    }
                                    string sql3 = "Update GarvoDex_Bill set Status=0,Type='-' where id='" + SqlSafe(temp) + "'";
                                    BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, sql3);
                                    sql3 = "Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='" + SqlSafe(temp) + "'";
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(System.Data.CommandType.Text, sql3);
                                }
                            }
                            else if (billInfoObj.ExtendField4.StartsWith("S,"))
                            {
                                // Same steps again for the "S," prefix: delete every bill with
                                // this ExtendField4 and its lines, then restore the bill named
                                // after the prefix.
                                if (MessageDxUtil.ShowYesNoAndWarning("该操作将还原主单据并删除商品删除后的所有单据，您确定是否继续？") == DialogResult.Yes)
                                {
                                    String temp = billInfoObj.ExtendField4.Substring(2);
                                    List<GarvoDex_BillInfo> list = BLLFactory<GarvoDex_Bill>.Instance.Find(string.Format(" ExtendField4='{0}'", SqlSafe(billInfoObj.ExtendField4)));
                                    foreach (GarvoDex_BillInfo billInfo in list)
                                    {
                                        BLLFactory<GarvoDex_Bill>.Instance.Delete(billInfo.ID);
                                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", SqlSafe(billInfo.ID)));
                                    }
                                    string sql4 = "Update GarvoDex_Bill set Status=0,Type='-' where id='" + SqlSafe(temp) + "'";
                                    BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, sql4);
                                    sql4 = "Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='" + SqlSafe(temp) + "'";
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(System.Data.CommandType.Text, sql4);
                                }
                            }
                        }
                        else
                        {
                            // A bill with no ExtendField4 is restored in place. Its lines get tax
                            // set to 0 and, as in the branches above, take the tax-inclusive
                            // figures as the tax-free ones.
                            string sql = "Update GarvoDex_Bill set Status=0,Type='-' where id='" + SqlSafe(BillId) + "'";
                            BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, sql);
                            sql = "Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='" + SqlSafe(BillId) + "'";
                            BLLFactory<GarvoDex_BillRelation>.Instance.Update(System.Data.CommandType.Text, sql);
                        }
                    }
                }
                // Shown once, after all rows. BindData then reloads, and bills set to Status 0
                // drop out of this list.
                MessageDxUtil.ShowTips("单据还原成功。");
                BindData();
            }
            catch (Exception ex)
            {
                // The error is logged and shown. Updates and deletes already made for earlier rows
                // are not undone here.
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        //查询
        private void toolStripButton3_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rebuilding the summaries makes the footer switch between whole-grid sums and checked-row
        /// totals.
        /// </summary>
        void winGridView1_OnCheckBoxSelectionChanged(object sender, EventArgs e)
        {
            CreateHeadSummary();
        }

        /// <summary>
        /// Does its work only in the Finalize step, choosing the total by the summary item's Tag.
        /// Convert.ToInt32 turns a null Tag into 0, which matches no case, so such an item keeps
        /// the grid's own value.
        /// </summary>
        void gridView1_CustomSummaryCalculate(object sender, DevExpress.Data.CustomSummaryEventArgs e)
        {
            var view = sender as DevExpress.XtraGrid.Views.Grid.GridView;
            int tag = Convert.ToInt32((e.Item as DevExpress.XtraGrid.GridSummaryItem).Tag);
            string displayColumn = (e.Item as DevExpress.XtraGrid.GridSummaryItem).FieldName;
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
                        {
                            e.TotalValue = SummaryCalculateStatusCount();
                            break;
                        }
                    case 2:
                        {
                            e.TotalValue = SummaryCalculateField2Sum();
                            break;
                        }
                    case 3:
                        {
                            e.TotalValue = SummaryCalculateField3Sum();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// 账表列表显示的记录数，如果未选中，就显示全部记录数，有选中，就显示选中部分
        /// </summary>
        /// <returns></returns>
        private int SummaryCalculateStatusCount()
        {
            // Example: with 4 rows checked the count is 4; with none checked it is the grid's
            // RowCount.
            int rowCount = winGridView1.GetCheckedRows().Count;
            if (rowCount == 0)
            {
                rowCount = winGridView1.gridView1.RowCount;
            }
            return rowCount;
        }

        /// <summary>
        /// Adds the ExtendField2 display text of the checked rows, so it uses the "g0" text from
        /// gridView1_CustomColumnDisplayText. Every checked row's text must parse as a decimal in
        /// the current culture. With no checked rows it returns 0, but CreateHeadSummary uses Sum
        /// in that case.
        /// </summary>
        private decimal SummaryCalculateField2Sum()
        {
            decimal sumTotal = 0M;
            //记录查询出来的主单据的所有列表，即：选中单据列表集合

            List<int> checkIndex = winGridView1.GetCheckedRows();
            foreach (var rowIndex in checkIndex)
            {
                string val = winGridView1.GridView1.GetRowCellDisplayText(rowIndex, "ExtendField2");
                sumTotal += Convert.ToDecimal(val);
            }

            return sumTotal;
        }

        /// <summary>
        /// Same as SummaryCalculateField2Sum but for ExtendField3; the footer shows the result with
        /// the "C2" currency format.
        /// </summary>
        private decimal SummaryCalculateField3Sum()
        {
            decimal sumCount = 0.0M;
            //记录查询出来的主单据的所有列表，即：选中单据列表集合
            List<int> checkIndex = winGridView1.GetCheckedRows();
            foreach (var rowIndex in checkIndex)
            {
                string val = winGridView1.GridView1.GetRowCellDisplayText(rowIndex, "ExtendField3");
                sumCount += Convert.ToDecimal(val);
            }
            return sumCount;
        }
        #endregion

        #endregion

        #region 重要变量

        /// <summary>
        /// Extra filter added to every bill query. It stays empty unless LimitRun sets it, and any
        /// value put here must begin with " and" to join the Status condition.
        /// </summary>
        String sqlcondition = "";
        /// <summary>
        /// 列配置表文件
        /// </summary>
        public static string billPath = Application.StartupPath + "\\\\config\\" + ConnectionInfo.getconfigString() + "FrmBill04_GarvoDex_Bill.xml";
        /// <summary>
        /// Both layout paths combine the startup folder, a config subfolder and the
        /// ConnectionInfo.getconfigString() prefix, so each prefix keeps its own pair of files.
        /// Both files are always written together.
        /// </summary>
        public static string billrelationPath = Application.StartupPath + "\\\\config\\" + ConnectionInfo.getconfigString() + "FrmBill04_GarvoDex_BillRelation.xml";

        /// <summary>
        /// 获取当前程序集的版本，进而与低版本间做区分,比如:2612
        /// </summary>
        private static decimal AssemblyVersion = Convert.ToDecimal(Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", ""));
        /// <summary>
        /// 与账套文件区分大小的版本
        /// </summary>
        private static decimal Version = 4800m;

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlSafe(string value)
        {
            // Doubles each single quote, so "a'b" becomes "a''b"; null is returned as null. The
            // dates and sqlcondition in this form are placed into SQL without passing through
            // here.
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        /// <summary>
        /// Opens the bill search with label2 and comboBox1 hidden, then finds bills with Status 3
        /// and sqlcondition. SaleNo, CustomerName and ExtendField6 use contains matching; empty
        /// text matches any value. ExtendField12 must fall between the two dates, and a value
        /// ISDATE rejects is replaced by the start date, so such rows always pass. An optional
        /// SType list then filters the result in memory.
        /// </summary>
        private void 单据查询ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FrmBillFind frmBillFind = new FrmBillFind();
            frmBillFind.label2.Visible = false;
            frmBillFind.comboBox1.Visible = false;
            if (frmBillFind.ShowDialog() == DialogResult.OK)
            {
                // Trimmed, so text made only of spaces acts like an empty filter.
                string tempSaleno = frmBillFind.txtSaleNo.Text.Trim();
                string tempCustomerName = frmBillFind.txtCustomerName.Text.Trim();
                string tempInvoiceNo = frmBillFind.txtInvoiceNo.Text.Trim();
                string tempSType = frmBillFind.txtSType.EditValue.ToString();
                string tempDStart = frmBillFind.Dstart.Value.ToString("yyyy-MM-dd");
                string tempDEnd = frmBillFind.DEnd.Value.ToString("yyyy-MM-dd");
                string where = string.Format(" Status=3 and SaleNo like '%{0}%' and CustomerName like '%{1}%'  and ExtendField6 like '%{2}%' ", SqlSafe(tempSaleno), SqlSafe(tempCustomerName), SqlSafe(tempInvoiceNo));
                where += string.Format(" and  (case when ISDATE(ExtendField12)=1 then ExtendField12 else '{0}' end) between '{0}' and '{1}' {2} ", tempDStart, tempDEnd, sqlcondition);
                List<GarvoDex_BillInfo> list = BLLFactory<GarvoDex_Bill>.Instance.Find(where);
                // Keeps bills whose comma-separated ExtendField10 shares an ID with the chosen
                // types. Example: ExtendField10 "2,5" and tempSType "'5', '7'" give ttt ["5","7"];
                // "5" matches, so the bill stays.
                if (!string.IsNullOrEmpty(tempSType))
                {
                    var tmplist = list.Select(o => new tempclass2 { ID = o.ID, StypeIDs = o.ExtendField10.Split(',').ToList() }).ToList();
                    List<tempclass> tlist = new List<tempclass>();
                    foreach (var tc in tmplist)
                    {
                        foreach (var o in tc.StypeIDs)
                        {
                            tempclass tempobj = new tempclass();
                            tempobj.ID = tc.ID;
                            tempobj.StypeID = o;
                            tlist.Add(tempobj);
                        }
                    }
                    // Quotes and spaces are stripped so that "'5', '7'" compares as plain "5" and
                    // "7" against the split ExtendField10 values.
                    var ttt = tempSType.Split(',').Select(o => o.Replace("'", "").Replace(" ", "")).ToList();
                    var spIDlist = tlist.Where(o => ttt.Contains(o.StypeID)).Select(o => o.ID).ToList();
                    list = list.Where(o => spIDlist.Contains(o.ID)).ToList();
                }

                // Shows the filtered list with the saved or default layout, then reloads the lines
                // for the row that gets focus.
                winGridView1.DataSource = list;
                setgridView1Style();
                BindDetail();
            }
        }


        #region 类
        /// <summary>
        /// One pair of bill ID and type ID, built in the search so that a bill with several types
        /// gives several pairs.
        /// </summary>
        private class tempclass
        {
            public string ID { get; set; }
            public string StypeID { get; set; }
        }

        /// <summary>
        /// A bill ID with its ExtendField10 already split on commas, the first step before pairs
        /// are made.
        /// </summary>
        private class tempclass2
        {
            public string ID { get; set; }
            public List<string> StypeIDs { get; set; }
        }
        #endregion
        /// <summary>
        /// Searches related bills by the entered key through KptSearchIDUntil.getRelateIDBySaleNo
        /// with 3 as its second argument. The result replaces the grid list without the Status or
        /// sqlcondition filters used elsewhere here.
        /// </summary>
        private void 关联单据查询ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FrmBillFindRelateByFullID frbrFullID = new FrmBillFindRelateByFullID();

            if (frbrFullID.ShowDialog() == DialogResult.OK)
            {
                String tempSaleno = frbrFullID.txtSaleNo.Text.Trim(); //关键词
                KptSearchIDUntil searchUntil = new KptSearchIDUntil();
                // The result is bound directly, then the bill layout and the line grid for the
                // focused bill are refreshed.
                List<GarvoDex_BillInfo> list= searchUntil.getRelateIDBySaleNo(tempSaleno, 3);

                winGridView1.DataSource = list;

                setgridView1Style();
                BindDetail();
            }
        }

        private void DownRmenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {


        }

        private void UpRmenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        /// <summary>
        /// Saves the current layouts of both grids. From then on setgridView1Style and
        /// setgridView2Style restore these files instead of applying summaries and default widths.
        /// </summary>
        private void 保存列配置ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            winGridView1.gridView1.SaveLayoutToXml(billPath);
            winGridView2.gridView1.SaveLayoutToXml(billrelationPath);
        }

        /// <summary>
        /// Does the same as the lower grid's menu item: both layouts are saved no matter which grid
        /// the menu was opened from.
        /// </summary>
        private void 保存列配置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            winGridView1.gridView1.SaveLayoutToXml(billPath);
            winGridView2.gridView1.SaveLayoutToXml(billrelationPath);
        }
    }
}

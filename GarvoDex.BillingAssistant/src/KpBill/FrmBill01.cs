/*
 * Drives a docked, embedded form for pending invoicing orders with two linked grids. The upper
 * grid lists orders whose Status is 0 or 1, and the lower grid lists the goods lines of the
 * focused order. BindData runs on load: it picks the visible order columns from the account-book
 * table, reads the orders, applies the column layout and then refills the detail grid. Before
 * that, RefreshToolButton and LimitRun decide which toolbar buttons and export menu items are
 * visible. LimitRun also fills the sqlcondition field, which narrows the order query. A single
 * cached instance is handed out by Instance and recreated after it is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using DevExpress.XtraBars;
using WHC.Pager.WinControl;
using GarvoDex.BillingAssistant.UI.Settings;
using Newtonsoft.Json;
using GarvoDex.KP;
using System.Threading;
using System.IO;
using System.Web;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid;
using System.Linq;
using GarvoDex.BillingAssistant.UI.SplashScreen;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// Description: FrmBill01 的摘要说明。
    /// </summary>
    public partial class FrmBill01 : BaseDock, IDelay
    {
        public int billtype { get; set; }
        public List<string> Billlist { get; set; }
        public int KpSoftCategory { get; set; }
        #region 用于new一个FrmBill01
        public static NewMainForm main;

        private static string folder;
        private static string folder2;
        private static string folder3;
        #endregion

        /// <summary>
        /// Static handles to this form's order and detail grids, set in the constructor so other
        /// code can reach them without the instance; each new FrmBill01 overwrites them with its
        /// own grids.
        /// </summary>
        public static WinGridView fill01winGridView1;
        public static WinGridView fill01winGridView2;
        private ShowBar myProcessBar;

        #region 界面控件
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButton3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton toolStripButton5;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripButton toolStripButton7;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripDropDownButton toolStripButton8;
        private System.Windows.Forms.ToolStripMenuItem 按商品行数拆分ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 按发票限额拆分ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 按税率拆分订单ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 按成品油拆分ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 自由拆分ToolStripMenuItem;
        private System.Windows.Forms.Label label1;
        private DevExpress.XtraEditors.DropDownButton BalanceSharing;
        private System.Windows.Forms.GroupBox groupBox1;
        private DevExpress.XtraBars.PopupMenu popupMenu1;
        private DevExpress.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem QuantitySharing;
        private DevExpress.XtraBars.BarButtonItem NumberSharing;
        private DevExpress.XtraBars.BarButtonItem DesTotalSharing;
        private DevExpress.XtraBars.PopupMenu popupMenu2;
        private DevExpress.XtraBars.BarButtonItem DeleteDirectly;
        private DevExpress.XtraBars.BarButtonItem DeleteHold;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label2;
        public DevExpress.XtraEditors.DropDownButton dropDownButton1;
        private System.Windows.Forms.TextBox txtInvoiceAmount;
        public DevExpress.XtraEditors.DropDownButton dropDownBtnDelete;
        private DevExpress.XtraBars.BarButtonItem barButtonItem2;
        private DevExpress.XtraBars.BarButtonItem barButtonItem3;
        private DevExpress.XtraBars.BarButtonItem barButtonItem4;
        private System.Windows.Forms.ToolStripDropDownButton toolStripButton2;
        private System.Windows.Forms.ToolStripDropDownButton toolStripButton6;
        private System.Windows.Forms.ToolStripDropDownButton toolStripButton4;
        private System.Windows.Forms.ToolStripButton toolStripButton9;
        private System.Windows.Forms.ToolStripButton toolStripButton14;
        private System.Windows.Forms.ToolStripButton toolStripButton10;
        private System.Windows.Forms.ToolStripButton toolStripButton11;
        private System.Windows.Forms.ToolStripButton toolStripButton15;
        private System.Windows.Forms.ToolStripButton toolStripButton12;
        private DevExpress.XtraBars.WinRTLiveTiles.WinRTLiveTileManager winRTLiveTileManager1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        public WHC.Pager.WinControl.WinGridView winGridView1;
        public WHC.Pager.WinControl.WinGridView winGridView2;
        private System.Windows.Forms.ToolStripMenuItem 按所选明细拆分ToolStripMenuItem;
        private DevExpress.XtraEditors.SimpleButton btnBatch;
        private System.Windows.Forms.ToolStripMenuItem 导出XML文件ToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 导出Excel文件ToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 导出XML文件ToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 导出Excel文件ToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem 导出Excel文件ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导出XML文件ToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripButton13;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ContextMenuStrip UpRmenu;
        private System.Windows.Forms.ToolStripMenuItem 保存列配置ToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip DownRmenu;
        private System.Windows.Forms.ToolStripMenuItem 保存列配置ToolStripMenuItem1;
        private System.Windows.Forms.ToolStripButton toolStripButton16;
        private System.Windows.Forms.ToolStripButton toolStripButton17;
        private System.Windows.Forms.ToolStripButton toolStripButton18;
        private System.Windows.Forms.ToolStripButton toolStripButton19;
        private System.Windows.Forms.ToolStripButton toolStripButton20;
        private System.Windows.Forms.ToolStripButton toolStripButton21;
        #endregion

        #region 静态化开票实例
        /// <summary>
        /// The cached form returned by Instance; it is replaced only when it is null or disposed,
        /// so closing the form lets the next call build a fresh one.
        /// </summary>
        private static FrmBill01 instance;

        public static FrmBill01 Instance()
        {
            // A disposed form can't be shown again, so the IsDisposed test makes the next call
            // build and configure a new instance instead of returning the dead one.
            if (instance == null || instance.IsDisposed)
            {
                instance = new FrmBill01();

                instance.Visible = true;
                instance.Dock = DockStyle.Fill;
                instance.FormBorderStyle = FormBorderStyle.None;
                // TopLevel must be false before a Form can be added as a child control, which lets
                // the fill-docked, borderless instance sit inside a host container.
                instance.TopLevel = false;
                
            }
            return instance;
        }
        #endregion
        /// <summary>
        /// 全局开票拆分显示下划线框逻辑变量
        /// </summary>
        public int SplitNo = 0;
        #region 延时
        /// <summary>
        /// Waits without blocking the UI thread by spinning and pumping the message queue with
        /// Application.DoEvents until the tick difference reaches the requested time. For example,
        /// Delay(500) started at tick 10000 returns on the first check at or after tick 10500.
        /// Other events, including clicks on this form, can run during the wait.
        /// </summary>
        public void Delay(int milliSecond)
        {
            int StartTick = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - StartTick) < milliSecond)
            {
                Application.DoEvents();
            }
        }
        #endregion
        #region 筛选条件(限制查看单据权限)
        /// <summary>
        /// Extra SQL appended verbatim after " Status in (0,1)" in BindData. It stays empty for
        /// admin and for users with the others-query permission. Otherwise LimitRun sets it, which
        /// is why it starts with " and". LimitRun must run before BindData for the filter to take
        /// effect.
        /// </summary>
        string sqlcondition = "";

        #endregion
        
        #region 构造函数
        public FrmBill01()
        {
            InitializeComponent();
            fill01winGridView1 = winGridView1;
            fill01winGridView2 = winGridView2;

            timer1.Enabled = true;
            timer1.Interval = 1000;           
            //界面初始赋值          
            splitContainerControl1.SplitterPosition = Convert.ToInt32(splitContainerControl1.Size.Height * 0.45);
            panel2.Height = 35;
            // panel2 is pinned at 35 pixels and panel1 takes the rest of groupBox4. For example, a
            // 400-pixel group box leaves 365 for panel1.
            panel1.Height = groupBox4.Height - panel2.Height;

            #region 订单列表设置
            winGridView1.ShowCheckBox = true;
            winGridView1.BestFitColumnWith = false;
            winGridView1.gridView1.OptionsCustomization.AllowQuickHideColumns = false;
            // Wires the order-grid events, including the custom summary and display-text handlers,
            // before any data is bound, so the first BindData already raises them.
            winGridView1.gridView1.DataSourceChanged += new EventHandler(gridView1_DataSourceChanged);
            winGridView1.gridView1.FocusedRowChanged += new FocusedRowChangedEventHandler(gridView1_FocusedRowChanged);
            winGridView1.gridView1.ColumnWidthChanged += new ColumnEventHandler(gridView1_ColumnWidthChanged);
            winGridView1.gridView1.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(gridView1_CustomColumnDisplayText);
            winGridView1.OnEditSelected += new EventHandler(winGridView1_OnEditSelected);
            winGridView1.gridView1.CustomSummaryCalculate += new DevExpress.Data.CustomSummaryEventHandler(gridView1_CustomSummaryCalculate);
            winGridView1.gridView1.Layout += new EventHandler(gridView1_Layout);
            winGridView1.AppendedMenu = this.UpRmenu;
            #endregion

            #region 发票列表设置
            winGridView2.ShowCheckBox = true;
            winGridView2.BestFitColumnWith = false;
            // The detail grid is made non-editable and read-only here, while its checkbox column
            // and multi-row selection stay enabled below so lines can still be picked for split
            // and delete actions.
            this.winGridView2.GridView1.OptionsBehavior.Editable = false;
            this.winGridView2.GridView1.OptionsBehavior.ReadOnly = true;
            winGridView2.OnStartExport += new EventHandler(winGridView2_OnStartExport);
            winGridView2.OnEditSelected += new EventHandler(winGridViewPager2_OnEditSelected);
            winGridView2.OnRefresh += new EventHandler(winGridView2_OnRefresh);
            winGridView2.ShowLineNumber = true;
            winGridView2.AppendedMenu = this.DownRmenu;      
            #endregion
            this.winGridView2.GridView1.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Click;
           
            this.winGridView2.GridView1.OptionsSelection.EnableAppearanceFocusedRow = true;
            this.winGridView2.GridView1.OptionsSelection.MultiSelect = true;
            this.winGridView2.GridView1.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.RowSelect;
            this.winGridView2.GridView1.EditingValue = false;

            #region 设置明细表格式化条件

            winGridView2.gridView1.DataSourceChanged += new EventHandler(gridView2_DataSourceChanged);
            winGridView2.gridView1.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(gridView2_CustomColumnDisplayText);
            winGridView2.gridView1.RowCellStyle += new RowCellStyleEventHandler(gridView2_RowCellStyle);
            winGridView2.gridView1.ColumnWidthChanged += new ColumnEventHandler(gridView2_ColumnWidthChanged);
            winGridView2.gridView1.Layout += new EventHandler(gridView2_Layout);
            winGridView2.gridView1.CustomSummaryCalculate += new DevExpress.Data.CustomSummaryEventHandler(gridView2_CustomSummaryCalculate);

            #endregion
        }
        #endregion

        /// <summary>
        /// Reads the Status of row handle 2, not of the row being drawn. When that value isn't "0",
        /// it adds a new light-blue format condition on the SaleNo column, so each such call
        /// appends one more condition to FormatConditions.
        /// </summary>
        private void gridView1_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            object o = winGridView1.gridView1.GetRowCellValue(2, "Status");
            string sStatus = o.ToString().Trim();
            DevExpress.XtraGrid.StyleFormatCondition condition = null;
            if (sStatus != "0")
            {
                condition = new DevExpress.XtraGrid.StyleFormatCondition(DevExpress.XtraGrid.FormatConditionEnum.GreaterOrEqual, winGridView1.gridView1.Columns["SaleNo"], null, sStatus != "0");
                condition.Appearance.BackColor = Color.LightSkyBlue;
                condition.Appearance.BackColor2 = Color.LightCyan;
                this.winGridView1.gridView1.FormatConditions.Add(condition);
            }
        }

        /// <summary>
        /// Attached to the order grid's Layout event in the constructor; the handler does no work.
        /// </summary>
        void gridView1_Layout(object sender, EventArgs e)
        {
        }
        void gridView2_Layout(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Attached to the order grid's ColumnWidthChanged event in the constructor; the body is
        /// empty, so width changes are not saved from here.
        /// </summary>
        void gridView1_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {
        }
        void gridView2_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {
        }

        /// <summary>
        /// 设置发票列表样式
        /// </summary>
        private void setgridView1Style()
        {
            // A saved layout file at billPath takes priority and is restored whole. In that case
            // neither the fixed widths nor CreateHeadSummary below are applied.
            if (System.IO.File.Exists(FrmBill01.billPath))
            {
                winGridView1.gridView1.RestoreLayoutFromXml(FrmBill01.billPath);
            }
            else
            {
                GridView view = winGridView1.gridView1;

                //多个发票时，设置列显示宽度
                if (view.Columns.Count > 0 && view.RowCount > 0)
                {
                    SetGridColumWidth(view, "CheckMarkSelection", 30);
                    SetGridColumWidth(view, "Status", 60);
                    SetGridColumWidth(view, "SaleNo", 130);
                    SetGridColumWidth(view, "ExtendField9", 100);
                    SetGridColumWidth(view, "Type", 60);
                    SetGridColumWidth(view, "CustomerName", 150);
                    SetGridColumWidth(view, "ExtendField1", 150);
                    SetGridColumWidth(view, "CustomerDutyNo", 200);
                    SetGridColumWidth(view, "CustomerInfo", 200);
                    SetGridColumWidth(view, "CustomerBank", 100);
                    SetGridColumWidth(view, "ExtendField3", 60);
                    SetGridColumWidth(view, "ExtendField2", 60);
                    SetGridColumWidth(view, "ExtendField5", 120);
                    SetGridColumWidth(view, "Payee", 50);
                    SetGridColumWidth(view, "Reviewer", 50);
                }
                CreateHeadSummary();
            }
        }

        void gridView1_DataSourceChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// 删除保存的列位置和宽度配置
        /// </summary>
        /// <param name="dgvMain">订单列表或发票详细表</param>
        /// <returns></returns>
        public static bool DeleteDataGridViewStyle(System.Windows.Forms.DataGridView dgvMain)
        {

            // The file name is built from the owning form's Name and the grid's Name. For example,
            // a form "FrmBill01" and a grid "dgvMain" give "FrmBill01_dgvMain.xml".
            string PersonFile = dgvMain.FindForm().Name;

            // The escaped literal yields two backslashes before "config" and one after, appended
            // directly to the startup path.
            string kpBillXml = Application.StartupPath + "\\\\config\\";
            string xmlFile = kpBillXml + PersonFile + "_" + dgvMain.Name + ".xml";

            // Returns true only when a saved file existed and was deleted; a missing file returns
            // false and changes nothing.
            if (File.Exists(xmlFile))
            {
                File.Delete(xmlFile);
                return true;
            }
            else
            {
                return false;
            }
        }

        void winGridView2_OnRefresh(object sender, EventArgs e)
        {
            // Refreshing the detail grid reloads only the goods lines through BindDetail; the
            // order list above is left as it is.
            BindDetail();
        }


        #region 导出操作
        void winGridView2_OnStartExport(object sender, EventArgs e)
        {
            //文件标题显示的订单ID为winGridView1 所选的订单
            string focusbillID = winGridView1.gridView1.GetFocusedRowCellDisplayText("ID");
            // With no focused order, the export title, columns and data are left unchanged.
            if (!string.IsNullOrEmpty(focusbillID))
            {
                winGridView2.PrintTitle = Portal.gc.gAppUnit + " -- " + string.Format("单据[{0}]的商品列表", focusbillID);
                winGridView2.DisplayColumns = "ProductCode,ProductName,ExtendField1,ProductSku,ExtendField4,ProductUnit,ProductNum,PriceNoDuty,AmountNoDuty,PriceInDuty,DutyPercent,DutyNum,AmountInDuty,ExtendField3,ProductDutyCode,ExtendField5,ExtendField7,ExtendField9";
                winGridView2.ColumnNameAlias = BLLFactory<GarvoDex_BillRelation>.Instance.GetColumnNameAlias();

                //导出发票列的条件
                string sqlCondition = string.Format(" BillID='{0}'", focusbillID.Replace("'", "''"));
                // AllToExport is filled from the database by BillID rather than from the grid's
                // current page, so the export holds every goods line of the focused order.
                winGridView2.AllToExport = BLLFactory<GarvoDex_BillRelation>.Instance.FindToDataTable(sqlCondition, null);
            }
        }
        #endregion
        #region 重设页大小
        /// <summary>
        /// Changing the detail page size rebinds through BindDetail, the same path the grid refresh
        /// uses.
        /// </summary>
        void winGridView2_OnPageChanged(object sender, EventArgs e)
        {
            BindDetail();
        }
        #endregion


        #region org 限制查看单据权限
        void LimitRun()
        {
            // The account named "admin" skips every check, so its query stays unfiltered and no
            // button is hidden here.
            if (!Portal.gc.UserName.Equals("admin"))
            {
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersquery))
                    sqlcondition = string.Format(" and ExtendField14='{0} '", Portal.gc.UserName.Replace("'", "''"));

                //待处理单据禁用按钮区 
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_ExportBill))
                    toolStripButton13.Visible = false;              
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_FPRefresh))
                    toolStripButton1.Visible = false;
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_queryBill))
                    toolStripButton3.Visible = false;
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_MergeBill))
                    toolStripButton7.Visible = false;
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_Mergesplit))
                    toolStripButton8.Visible = false;
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_FPexport))
                {
                    // The three buttons in each group are switched together, matching the groups
                    // that RefreshToolButton toggles for export, copy and print.
                    toolStripButton2.Visible = false;
                    toolStripButton6.Visible = false;
                    toolStripButton4.Visible = false;
                }
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_FPKP))
                {
                    toolStripButton9.Visible = false;
                    toolStripButton14.Visible = false;
                    toolStripButton10.Visible = false;
                }
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_FPprint))
                {
                    toolStripButton11.Visible = false;
                    toolStripButton15.Visible = false;
                    toolStripButton12.Visible = false;
                }
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_FPDel))
                    toolStripButton5.Visible = false;
            }
        }
        #endregion

        #region 窗体加载

        void FrmBill01_Load(object sender, EventArgs e)
        {

            Dictionary<string, string> sysParams = AisinoInvoiceCopy.sysPrmams;
            // The order matters. RefreshToolButton first sets visibility from the settings,
            // LimitRun then hides the buttons the user lacks permission for and sets sqlcondition,
            // and only then does BindData query the orders with that filter.
            RefreshToolButton();
            LimitRun();
            BindData();

        }



        #endregion

        /// <summary>
        /// 刷新待处理单据工具栏按钮
        /// </summary>
        public void RefreshToolButton()
        {
            // Every rule below reads this global settings object. The code compares its flags to
            // the literal strings "0" and "1", and matches SystemType by substring.
            GarvoDex.BillingAssistant.UI.Settings.GlobalParameter dic = new GarvoDex.BillingAssistant.UI.Settings.PageGlobal().GetGlobalParameter();
            // All managed buttons are first reset to visible, so each call starts from the same
            // state. The later rules then only decide what to hide, and a later rule overrides an
            // earlier one for the same button.
            toolStripButton2.Visible = true;
            toolStripButton6.Visible = true;
            toolStripButton4.Visible = true;
            toolStripButton9.Visible = true;
            toolStripButton14.Visible = true;
            toolStripButton10.Visible = true;
            toolStripButton11.Visible = true;
            toolStripButton12.Visible = true;
            toolStripButton15.Visible = true;
            toolStripButton16.Visible = true;
            toolStripButton17.Visible = true;
            toolStripButton18.Visible = true;
            toolStripButton19.Visible = true;
            toolStripButton20.Visible = true;
            toolStripButton21.Visible = true;
            if (dic.ExportMode.Equals("0"))
            {
                toolStripButton2.Visible = false;
                toolStripButton6.Visible = false;
                toolStripButton4.Visible = false;
            }
            else
            {
                toolStripButton2.Visible = true;
                toolStripButton6.Visible = true;
                toolStripButton4.Visible = true;
            }

            // The XML export items in all three drop-downs follow ExportXml here. For a system
            // type without the marker string tested below, flagYPZS overrides this choice.
            if (dic.ExportXml.Equals("1"))
            {
                导出XML文件ToolStripMenuItem.Visible = true;
                导出XML文件ToolStripMenuItem1.Visible = true;
                导出XML文件ToolStripMenuItem2.Visible = true;
            }
            else
            {
                导出XML文件ToolStripMenuItem.Visible = false;
                导出XML文件ToolStripMenuItem1.Visible = false;
                导出XML文件ToolStripMenuItem2.Visible = false;
            }
            if (dic.ExportExcel.Equals("1"))
            {
                导出Excel文件ToolStripMenuItem.Visible = true;
                导出Excel文件ToolStripMenuItem1.Visible = true;
                导出Excel文件ToolStripMenuItem2.Visible = true;
            }
            else
            {
                导出Excel文件ToolStripMenuItem.Visible = false;
                导出Excel文件ToolStripMenuItem1.Visible = false;
                导出Excel文件ToolStripMenuItem2.Visible = false;
            }

            // Excel export is hidden for a system type containing this marker when the version is
            // exactly "2.0", even if ExportExcel is "1".
            if (dic.SystemType.Contains("航天") && dic.SystemVersion.Equals("2.0"))
            {
                导出Excel文件ToolStripMenuItem.Visible = false;
                导出Excel文件ToolStripMenuItem1.Visible = false;
                导出Excel文件ToolStripMenuItem2.Visible = false;
            }
            // CopyMode "0" hides the three copy buttons and all three separators. The next rule
            // then sets separators 7 and 8 again, so their final state comes from the print rule.
            if (dic.CopyMode.Equals("0"))
            {
                toolStripButton9.Visible = false;
                toolStripButton14.Visible = false;
                toolStripButton10.Visible = false;
                this.toolStripSeparator6.Visible = false;
                this.toolStripSeparator7.Visible = false;
                this.toolStripSeparator8.Visible = false;
            }
            else
            {
                this.toolStripSeparator6.Visible = true;
                this.toolStripSeparator7.Visible = true;
                this.toolStripSeparator8.Visible = true;
                toolStripButton9.Visible = true;
                toolStripButton14.Visible = true;
                toolStripButton10.Visible = true;

            }
            // The print buttons are shown only when both CopyMode and CopyModeCopyPrint differ
            // from "0". For example, CopyMode "1" with CopyModeCopyPrint "0" shows the copy
            // buttons but hides the print buttons.
            if (dic.CopyMode.Equals("0") || dic.CopyModeCopyPrint.Equals("0"))
            {
                this.toolStripSeparator7.Visible = false;
                this.toolStripSeparator8.Visible = false;
                toolStripButton11.Visible = false;
                toolStripButton15.Visible = false;
                toolStripButton12.Visible = false;
            }
            else
            {
                this.toolStripSeparator7.Visible = true;
                this.toolStripSeparator8.Visible = true;
                toolStripButton11.Visible = true;
                toolStripButton15.Visible = true;
                toolStripButton12.Visible = true;
            }

            // For a system type without the marker, buttons 10 and 12 are always hidden. The XML
            // items then follow the inverse of flagYPZS. For example, ExportXml "0" with flagYPZS
            // "0" still ends with the XML items visible.
            if (!dic.SystemType.Contains("航天"))
            {
                toolStripButton10.Visible = false;
                toolStripButton12.Visible = false;
                if (dic.flagYPZS.Equals("1"))
                {
                    导出XML文件ToolStripMenuItem.Visible = false;
                    导出XML文件ToolStripMenuItem1.Visible = false;
                    导出XML文件ToolStripMenuItem2.Visible = false;
                }
                else
                {
                    导出XML文件ToolStripMenuItem.Visible = true;
                    导出XML文件ToolStripMenuItem1.Visible = true;
                    导出XML文件ToolStripMenuItem2.Visible = true;
                }
            }
            PageSaleInformation page = new PageSaleInformation();
            var entity = page.GetCustomerInfo();
            // The split-by-refined-oil menu item is shown only when the sale information marks the
            // enterprise with exactly "1".
            按成品油拆分ToolStripMenuItem.Visible = entity.IsCPYEnterprise == "1";
            //数电票界面调整
            if (dic.SystemType.Contains("数电票(全电票)"))
            {
                toolStripButton2.Visible = false;
                toolStripButton6.Visible = false;
                toolStripButton4.Visible = false;
                toolStripButton9.Visible = false;
                toolStripButton14.Visible = false;
                toolStripButton10.Visible = false;
                toolStripButton11.Visible = false;
                toolStripButton12.Visible = false;
                toolStripButton15.Visible = false;
                toolStripButton18.Visible = false;
                toolStripButton19.Visible = false;
                toolStripButton20.Visible = false;
                toolStripButton21.Visible = false;
            }
            //凯盈开票调整
            else if (dic.SystemType.Contains("凯盈云开票"))
            {
                toolStripButton2.Visible = false;
                toolStripButton6.Visible = false;
                toolStripButton4.Visible = false;
                toolStripButton9.Visible = false;
                toolStripButton14.Visible = false;
                toolStripButton10.Visible = false;
                toolStripButton11.Visible = false;
                toolStripButton12.Visible = false;
                toolStripButton15.Visible = false;
                toolStripButton16.Visible = false;
                toolStripButton17.Visible = false;
            }
            else
            {
                toolStripButton16.Visible = false;
                toolStripButton17.Visible = false;
            }

        }

        /// <summary>
        /// Public entry point that reloads the order list and its detail through BindData.
        /// </summary>
        public void BindMDData()
        {

            BindData();
        }

        /// <summary>
        /// Makes the listed order columns read-only and pins the checkbox column to the left. It
        /// reads columns by name, so it runs in BindData only after DataSource has been assigned
        /// and the grid holds its columns.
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
            //银行
            winGridView1.gridView1.Columns["CustomerBankName"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CustomerBank"].OptionsColumn.AllowEdit = false;//银行账号
            winGridView1.gridView1.Columns["ExtendField3"].OptionsColumn.AllowEdit = false;//金额合计
            winGridView1.gridView1.Columns["ExtendField9"].OptionsColumn.AllowEdit = false;//单据金额
            winGridView1.gridView1.Columns["ExtendField2"].OptionsColumn.AllowEdit = false;//金额合计(不含税)
            winGridView1.gridView1.Columns["ExtendField5"].OptionsColumn.AllowEdit = false;//税额合计
            winGridView1.gridView1.Columns["Payee"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["Reviewer"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CheckMarkSelection"].Fixed = FixedStyle.Left;
        }

        #region 额外add1
        public void BindData()
        {
            try
            {
                //获取账本 更改为 对应账本的列显示
                string columns = "Status,SaleNo,ExtendField9,Type,ExtendField12,ExtendField13,CustomerName,ExtendField1,CustomerDutyNo,CustomerInfo,CustomerTelephone,CustomerBankName,CustomerBank,ExtendField2,ExtendField3,ExtendField5,Payee,Reviewer";
                // The AccountBook table is read only to check whether it has an SQLH1_1 column;
                // the rows themselves are not used here.
                string sql = "select * from AccountBook order by ID";
                System.Data.DataSet ds = new DataSet();
                string fileName = "";
                // AssemblyVersion and Version decide which resource path names the database file.
                // An assembly at or above the threshold version opens the V2 file.
                if (AssemblyVersion >= Version)
                {
                    fileName = GarvoDex.BillingAssistant.Properties.Resources.PathAccess_V2;
                }
                else
                {
                    fileName = GarvoDex.BillingAssistant.Properties.Resources.PathAccess;
                }
                OleDbHelper helper = new OleDbHelper(fileName);
                ds = helper.ExecuteDataSet(sql);
                // ExtendField9 is dropped from the displayed columns when the account-book table
                // has no SQLH1_1 column, or when the current account book leaves SQLH1_1 empty.
                // Otherwise the default list with ExtendField9 is kept.
                if (!ds.Tables[0].Columns.Contains("SQLH1_1"))
                {
                    columns = "Status,SaleNo,Type,ExtendField12,ExtendField13,CustomerName,ExtendField1,CustomerDutyNo,CustomerInfo,CustomerTelephone,CustomerBankName,CustomerBank,ExtendField2,ExtendField3,ExtendField5,Payee,Reviewer";
                }
                else
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLH1_1))
                    {
                        columns = "Status,SaleNo,Type,ExtendField12,ExtendField13,CustomerName,ExtendField1,CustomerDutyNo,CustomerInfo,CustomerTelephone,CustomerBankName,CustomerBank,ExtendField2,ExtendField3,ExtendField5,Payee,Reviewer";
                    }
                }
                // ExtendField14, the column that LimitRun filters on, is appended to whichever
                // column list was chosen.
                columns += (",ExtendField14");
                winGridView1.DisplayColumns = columns;
                winGridView1.ColumnNameAlias = BLLFactory<GarvoDex_Bill>.Instance.GetColumnNameAlias();
                // Orders with Status 0 or 1 are loaded, plus the permission filter, newest SaleNo
                // first and then newest CreateTime. For example, a restricted user "bob" gives "
                // Status in (0,1)  and ExtendField14='bob '".
                string sqlCondition = " Status in (0,1) " + sqlcondition;
                List<GarvoDex_BillInfo> list = BLLFactory<GarvoDex_Bill>.Instance.Find(sqlCondition, "order by SaleNo  Desc,CreateTime Desc", null);
                winGridView1.DataSource = list;
                winGridView1.PrintTitle = Portal.gc.gAppUnit + " -- 待处理发票列表";
                // Column locks and layout are applied after the list is bound, because both look
                // up grid columns by name. BindDetail then refills the lower grid for the newly
                // focused order, and the invoice amount box is cleared.
                setWinGridView1ColumnsStatus();
                setgridView1Style();
                BindDetail();
                txtInvoiceAmount.Text = "";
            }
            catch (Exception Ex)
            {
                // Any failure while loading, such as an unreachable database file, ends the splash
                // screen with the default skin, shows the error, and then opens the account book
                // management dialog modally so the configuration can be corrected.
                SplashScreen.Splasher.Status = "正在进入系统...";
                Thread.Sleep(100);
                UserLookAndFeel.Default.SetSkinStyle("Office 2010 Blue");
                SplashScreen.Splasher.Status = "初始化完毕...";
                Thread.Sleep(50);
                SplashScreen.Splasher.Close();
                MessageDxUtil.ShowError("系统错误：" + Ex.Message + "\r\n请检查系统配置是否正确。");
                GarvoDex.BillingAssistant.UI.AccountBook.FrmAccountBookManage frmA = new GarvoDex.BillingAssistant.UI.AccountBook.FrmAccountBookManage();
                frmA.ShowDialog();             
            }
        }
        #endregion
    }

  
}

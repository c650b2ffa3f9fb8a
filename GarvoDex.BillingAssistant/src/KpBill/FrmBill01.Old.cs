/*
 * Lists pending sales bills (status 0 or 1) in the upper grid and the focused bill's item lines in
 * the lower grid, inside a form that is hosted by a container instead of being shown as a
 * top-level window. On load, RefreshToolButton first sets toolbar buttons and export menu items
 * from the global parameters and the invoicing system type. LimitRun then hides more buttons by
 * user permission and may restrict the bill query to the current user. BindData then queries the
 * bills, applies the saved or default column layout, and refreshes the detail grid through
 * BindDetail. The lower grid's export reuses the focused upper row's ID to fetch that bill's item
 * lines, and static fields hold the grids of the most recently constructed instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using WHC.TestProject.BLL;
using WHC.TestProject.Model;
using WHC.TestProject.UI;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using WHC.Pager.Entity;
using WHC.Pager.WinControl;
using GarvoDex.BillingAssistant.Model;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.KP;
using GarvoDex.BillingAssistant.UI.SplashScreen;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using GarvoDex.BillingAssistant.Entity;
using System.Drawing;
using WHC.Framework.EntLib;
using DevExpress.XtraEditors;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;
using DevExpress.XtraGrid;
using GarvoDex.BillingAssistant.UI.Settings;
using DevExpress.LookAndFeel;
using GarvoDex.BillingAssistant.UI.AccountBook;
using System.IO;
using online.whir;
using System.Threading;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : BaseDock, IDelay
    {
        public static NewMainForm main;
        static string folder = "";

        static string folder2 = "";
        static string folder3 = "";

        /// <summary>
        /// Assigned in the constructor from this instance's grids, so these static references
        /// always point at the grids of the last FrmBill01 that was constructed.
        /// </summary>
        public static WinGridView fill01winGridView1;
        public static WinGridView fill01winGridView2;
        ShowBar myProcessBar=null;
        private static FrmBill01 instance = null;
        /// <summary>
        /// Extra SQL filter that BindData appends after the status condition. It stays empty unless
        /// LimitRun narrows it for a non-admin user who lacks the others-query permission.
        /// </summary>
        string sqlcondition = "";

        public int SplitNo = 0;

        private PanelControl panelControl1;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton1;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripButton3;
        private ToolStripSeparator toolStripSeparator2;
        private SplitContainerControl splitContainerControl1;
        private GroupBox groupBox3;
        private GroupBox groupBox4;
        private System.Windows.Forms.Timer timer1;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton toolStripButton5;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripButton toolStripButton7;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripDropDownButton toolStripButton8;
        private ToolStripMenuItem 按商品行数拆分ToolStripMenuItem;
        private ToolStripMenuItem 按发票限额拆分ToolStripMenuItem;
        private ToolStripMenuItem 按税率拆分订单ToolStripMenuItem;
        private ToolStripMenuItem 按成品油拆分ToolStripMenuItem;
        private ToolStripMenuItem 自由拆分ToolStripMenuItem;
        private System.Windows.Forms.Label label1;
        private DevExpress.XtraEditors.DropDownButton BalanceSharing;
        private GroupBox groupBox1;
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
        private ToolStripDropDownButton toolStripButton2;
        private ToolStripDropDownButton toolStripButton6;
        private ToolStripDropDownButton toolStripButton4;
        private ToolStripButton toolStripButton9;
        private ToolStripButton toolStripButton14;
        private ToolStripButton toolStripButton10;
        private ToolStripButton toolStripButton11;
        private ToolStripButton toolStripButton15;
        private ToolStripButton toolStripButton12;
        private DevExpress.XtraBars.WinRTLiveTiles.WinRTLiveTileManager winRTLiveTileManager1;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripSeparator toolStripSeparator8;
        private SimpleButton simpleButton1;
        public WinGridView winGridView1;
        public WinGridView winGridView2;
        private ToolStripMenuItem 按所选明细拆分ToolStripMenuItem;
        private SimpleButton btnBatch;
        private ToolStripMenuItem 导出XML文件ToolStripMenuItem1;
        private ToolStripMenuItem 导出Excel文件ToolStripMenuItem1;
        private ToolStripMenuItem 导出XML文件ToolStripMenuItem2;
        private ToolStripMenuItem 导出Excel文件ToolStripMenuItem2;
        private ToolStripMenuItem 导出Excel文件ToolStripMenuItem;
        private ToolStripMenuItem 导出XML文件ToolStripMenuItem;
        private ToolStripButton toolStripButton13;
        private ToolStripSeparator toolStripSeparator9;
        private ContextMenuStrip UpRmenu;
        private ToolStripMenuItem 保存列配置ToolStripMenuItem;
        private ContextMenuStrip DownRmenu;
        private ToolStripMenuItem 保存列配置ToolStripMenuItem1;
        private ToolStripButton toolStripButton16;
        private ToolStripButton toolStripButton17;
        private ToolStripButton toolStripButton18;
        private ToolStripButton toolStripButton19;
        private ToolStripButton toolStripButton20;
        private ToolStripButton toolStripButton21;
        private System.ComponentModel.IContainer components = null;

        public int billtype { get; set; }
        public List<String> Billlist { get; set; }
        public int KpSoftCategory { get; set; }
        public static FrmBill01 Instance()
        {
            // Creates a new form only when none exists or the previous one was disposed, so
            // repeated calls return the same live form. TopLevel is false so the form can be
            // embedded as a child control, filling its host with no border.
            if (instance == null || instance.IsDisposed)
                instance = new FrmBill01
                {
                    Visible = true,
                    Dock = DockStyle.Fill,
                    FormBorderStyle = FormBorderStyle.None,
                    TopLevel = false//说明非顶级窗口
                };
            return instance;
        }

        /// <summary>
        /// 延时
        /// </summary>
        /// <param name="milliSecond">要延时的毫秒数</param>
        public void Delay(int milliSecond)
        {
            // Busy-waits by comparing elapsed TickCount milliseconds against the requested delay,
            // calling Application.DoEvents on every pass so the UI keeps painting and handling
            // input. For example, Delay(500) returns after about half a second, and a zero or
            // negative argument returns at once.
            int start = Environment.TickCount;
            while (Math.Abs(Environment.TickCount - start) < milliSecond)
            {
                //让系统处理消息（这里相当于穿开系统对消息的控制）
                Application.DoEvents();
            }
        }

        public FrmBill01()
        {
            InitializeComponent();
            // These static copies are refreshed on every construction, so a form created through
            // Instance replaces the grids seen by any earlier reference.
            fill01winGridView1 = winGridView1;
            fill01winGridView2 = winGridView2;

            // A one-second timer is started as soon as the form is built, before it is loaded or
            // shown.
            timer1.Enabled = true;
            timer1.Interval = 1000;

            // Gives the upper part of the splitter 45% of the current container height, so a
            // 600-pixel-high container puts the splitter at 270.
            splitContainerControl1.SplitterPosition = Convert.ToInt32(splitContainerControl1.Size.Height*0.45);
            panel2.Height = 35;
            // Panel1 takes whatever groupBox4 has left after the fixed 35-pixel panel2. For
            // example, a 400-pixel group box leaves 365 pixels.
            panel1.Height = groupBox4.Height - panel2.Height;

            // The upper grid shows check boxes for selecting bills and does not auto-fit widths,
            // so widths come from setgridView1Style or a saved layout. The Layout and
            // ColumnWidthChanged handlers are subscribed but currently do nothing.
            winGridView1.ShowCheckBox = true;
            winGridView1.BestFitColumnWith = false;
            winGridView1.gridView1.OptionsCustomization.AllowQuickHideColumns = false;
            winGridView1.gridView1.DataSourceChanged += gridView1_DataSourceChanged;
            winGridView1.gridView1.FocusedRowChanged += gridView1_FocusedRowChanged;
            winGridView1.gridView1.ColumnWidthChanged += gridView1_ColumnWidthChanged;
            winGridView1.gridView1.CustomColumnDisplayText += gridView1_CustomColumnDisplayText;
            winGridView1.OnEditSelected += winGridView1_OnEditSelected;
            winGridView1.gridView1.CustomSummaryCalculate += gridView1_CustomSummaryCalculate;
            winGridView1.gridView1.Layout += gridView1_Layout;
            winGridView1.AppendedMenu = UpRmenu;

            // The lower item grid is read-only and allows whole-row multi-selection. Its refresh
            // event rebinds the details, and its export event builds the export table for the
            // focused bill.
            winGridView2.ShowCheckBox = true;
            winGridView2.BestFitColumnWith = false;
            winGridView2.GridView1.OptionsBehavior.Editable = false;
            winGridView2.GridView1.OptionsBehavior.ReadOnly = true;
            winGridView2.OnStartExport += winGridView2_OnStartExport;
            winGridView2.OnEditSelected += winGridViewPager2_OnEditSelected;
            winGridView2.OnRefresh += winGridView2_OnRefresh;
            winGridView2.ShowLineNumber = true;
            winGridView2.AppendedMenu = DownRmenu;
            winGridView2.GridView1.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Click;
            winGridView2.GridView1.OptionsSelection.EnableAppearanceFocusedRow = true;
            winGridView2.GridView1.OptionsSelection.MultiSelect = true;
            winGridView2.GridView1.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.RowSelect;
            winGridView2.GridView1.EditingValue = false;

            winGridView2.gridView1.DataSourceChanged += gridView2_DataSourceChanged;
            winGridView2.gridView1.CustomColumnDisplayText += gridView2_CustomColumnDisplayText;
            winGridView2.gridView1.RowCellStyle += gridView2_RowCellStyle;
            winGridView2.gridView1.ColumnWidthChanged += gridView2_ColumnWidthChanged;
            winGridView2.gridView1.Layout += gridView2_Layout;
            winGridView2.gridView1.CustomSummaryCalculate += gridView2_CustomSummaryCalculate;
        }

        private void gridView1_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // Reads the Status of row handle 2 and, when it is not "0", adds a SaleNo format
            // condition painted light sky blue fading to light cyan. This handler is not
            // subscribed in the constructor.
            string status = winGridView1.gridView1.GetRowCellValue(2, "Status").ToString().Trim();
            StyleFormatCondition style = null;
            if (status != "0")
            {
                style = new StyleFormatCondition(DevExpress.XtraGrid.FormatConditionEnum.GreaterOrEqual, winGridView1.gridView1.Columns["SaleNo"], null, status != "0");
                style.Appearance.BackColor = Color.LightSkyBlue;
                style.Appearance.BackColor2 = Color.LightCyan;
                winGridView1.gridView1.FormatConditions.Add(style);
            }
        }

        private void gridView1_Layout(object sender, EventArgs e)
        {
        }

        private void gridView2_Layout(object sender, EventArgs e)
        {
        }

        private void gridView1_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {
        }

        private void gridView2_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {
        }

        void setgridView1Style()
        {
            // A saved layout file at billPath takes priority: it is restored and the method
            // returns early, so neither the default widths nor CreateHeadSummary are applied in
            // that case.
            if (File.Exists(billPath))
            {
                winGridView1.gridView1.RestoreLayoutFromXml(billPath);
                return;
            }

            GridView gridView = winGridView1.gridView1;
            // Default widths, in pixels, are applied only when the grid already has both columns
            // and rows. An empty bill list keeps the grid's own widths.
            if (gridView.Columns.Count > 0 && gridView.RowCount > 0)
            {
                //设置列宽大小
                SetGridColumWidth(gridView, "CheckMarkSelection", 30);
                SetGridColumWidth(gridView, "Status", 60);
                SetGridColumWidth(gridView, "SaleNo", 130);
                SetGridColumWidth(gridView, "ExtendField9", 100);
                SetGridColumWidth(gridView, "Type", 60);
                SetGridColumWidth(gridView, "CustomerName", 150);
                SetGridColumWidth(gridView, "ExtendField1", 150);
                SetGridColumWidth(gridView, "CustomerDutyNo", 200);
                SetGridColumWidth(gridView, "CustomerInfo", 200);
                SetGridColumWidth(gridView, "CustomerBank", 100);
                SetGridColumWidth(gridView, "ExtendField3", 60);
                SetGridColumWidth(gridView, "ExtendField2", 60);
                SetGridColumWidth(gridView, "ExtendField5", 120);
                SetGridColumWidth(gridView, "Payee", 50);
                SetGridColumWidth(gridView, "Reviewer", 50);
            } 
          
            
            // Runs whenever no saved layout file exists, even when the widths above were skipped
            // because the grid had no rows.
            CreateHeadSummary();
        }

        private void gridView1_DataSourceChanged(object sender, EventArgs e)
        {
        }

        public static bool DeleteDataGridViewStyle(DataGridView dgvMain)
        {
            // Builds the layout file name from the startup folder's config subfolder, the owning
            // form's name and the grid's name. The method returns true only when such a file
            // existed and was deleted, and false when there was nothing to delete.
            string pFormName = dgvMain.FindForm().Name;
            string curPath = System.Windows.Forms.Application.StartupPath;
            string configDoc = curPath + "\\\\config\\";
            string fileName = configDoc + pFormName + "_" + dgvMain.Name + ".xml";
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
                return true;
            }
            else
            {
                return false;
            }
        }

        private void winGridView2_OnRefresh(object sender, EventArgs e)
        {
            // A refresh request on the lower grid rebuilds the item lines from the focused bill.
            BindDetail();
        }

        private void winGridView2_OnStartExport(object sender, EventArgs e)
        {
            // The bill shown in the lower grid is the focused row of the upper grid. When that row
            // has no ID, nothing is prepared and the export gets whatever AllToExport held before.
            string BillID = winGridView1.gridView1.GetFocusedRowCellDisplayText("ID");
            if (!string.IsNullOrEmpty(BillID))
            {
                winGridView2.PrintTitle = Portal.gc.gAppUnit + " -- " + string.Format("单据[{0}]的商品列表", BillID);
                winGridView2.DisplayColumns = "ProductCode,ProductName,ExtendField1,ProductSku,ExtendField4,ProductUnit,ProductNum,PriceNoDuty,AmountNoDuty,PriceInDuty,DutyPercent,DutyNum,AmountInDuty,ExtendField3,ProductDutyCode,ExtendField5,ExtendField7,ExtendField9";
                winGridView2.ColumnNameAlias = BLLFactory<GarvoDex_BillRelation>.Instance.GetColumnNameAlias();
                // Single quotes in the ID are doubled before it is placed in the filter text, so
                // an ID of A'1 becomes BillID='A''1'.
                string condition = string.Format(" BillID='{0}'", BillID.Replace("'", "''"));
                // The export uses every item line of the bill fetched fresh from the relation
                // table, not just the rows currently shown in the grid.
                winGridView2.AllToExport = BLLFactory<GarvoDex_BillRelation>.Instance.FindToDataTable(condition, null);
            }
        }

        private void winGridView2_OnPageChanged(object sender, EventArgs e)
        {
            BindDetail();
        }

        private void LimitRun()
        {

            // The user named admin skips every permission check, keeping all buttons and seeing
            // every user's bills.
            if (!Portal.gc.UserName.Equals("admin"))
            {

                // Without the others-query permission, the bill query is limited to rows whose
                // ExtendField14 holds the current user name, with single quotes doubled.
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersquery))
                    sqlcondition = string.Format(" and ExtendField14='{0} '", Portal.gc.UserName.Replace("'", "''"));
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_ExportBill)) toolStripButton13.Visible = false;
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_FPRefresh)) toolStripButton1.Visible = false;
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_queryBill)) toolStripButton3.Visible = false;
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_MergeBill)) toolStripButton7.Visible = false;
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_Mergesplit)) toolStripButton8.Visible = false;
                // Each permission controls a group of three buttons together, in the same groups
                // that RefreshToolButton shows or hides by settings.
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_FPexport))
                {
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
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_FPDel)) toolStripButton5.Visible = false;
            }
        }
        private void FrmBill01_Load(object sender, EventArgs e)
        {


            var s = AisinoInvoiceCopy.sysPrmams;

            // The order matters. RefreshToolButton first makes its buttons visible and then
            // applies the settings, so running it after LimitRun would re-show buttons that
            // permissions had hidden.
            RefreshToolButton();

            LimitRun();

            // Binding happens last, so the query sees any user filter that LimitRun placed in
            // sqlcondition.
            BindData();
        }

        public void RefreshToolButton()
        {
           // Settings are read again on every call, so this method can be called after the
           // settings change to re-apply visibility without reloading the form.
           GlobalParameter info =  new PageGlobal().GetGlobalParameter();

           // Resets the setting-driven buttons to visible before applying the rules below. Buttons
           // 18 to 21 are not reset here, but every branch of the final system-type test sets
           // them.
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
            
            // An ExportMode of "0" hides the three export buttons, and any other value shows them.
            if (info.ExportMode.Equals("0"))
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
            // XML and Excel items are each toggled on three menus together. Rules further down can
            // still override these results.
            if (info.ExportXml.Equals("1"))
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
            if (info.ExportExcel.Equals("1"))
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
            // Excel export stays hidden for a system type containing 航天 at SystemVersion 2.0, even
            // when ExportExcel is "1".
            if (info.SystemType.Contains("航天") && info.SystemVersion.Equals("2.0"))
            {
                导出Excel文件ToolStripMenuItem.Visible = false;
                导出Excel文件ToolStripMenuItem1.Visible = false;
                导出Excel文件ToolStripMenuItem2.Visible = false;
            }
            // A CopyMode of "0" hides the copy buttons 9, 14 and 10 along with all three
            // separators.
            if (info.CopyMode.Equals("0"))
            {
                toolStripButton9.Visible = false;
                toolStripButton14.Visible = false;
                toolStripButton10.Visible = false;
                toolStripSeparator6.Visible = false;
                toolStripSeparator7.Visible = false;
                toolStripSeparator8.Visible = false;
            }
            else
            {

                toolStripSeparator6.Visible = true;
                toolStripSeparator7.Visible = true;
                toolStripSeparator8.Visible = true;
                toolStripButton9.Visible = true;
                toolStripButton14.Visible = true;
                toolStripButton10.Visible = true;
            }
            // Print buttons need both CopyMode and CopyModeCopyPrint to be other than "0". For
            // example, CopyMode "1" with CopyModeCopyPrint "0" shows the copy buttons and
            // separator 6, but this block then hides separators 7 and 8 and the print buttons.
            if (info.CopyMode.Equals("0") || info.CopyModeCopyPrint.Equals("0"))
            {
                toolStripSeparator7.Visible = false;
                toolStripSeparator8.Visible = false;
                toolStripButton11.Visible = false;
                toolStripButton15.Visible = false;
                toolStripButton12.Visible = false;
            }
            else
            {

                toolStripSeparator7.Visible = true;
                toolStripSeparator8.Visible = true;
                toolStripButton11.Visible = true;
                toolStripButton15.Visible = true;
                toolStripButton12.Visible = true;
            }
            // System types without 航天 always lose buttons 10 and 12. Their XML items follow
            // flagYPZS instead of the earlier ExportXml setting: "1" hides them and any other
            // value shows them.
            if (!info.SystemType.Contains("航天"))
            {
                toolStripButton10.Visible = false;
                toolStripButton12.Visible = false;
                if (info.flagYPZS.Equals("1"))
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

            PageSaleInformation info2 = new PageSaleInformation();
            SelectFromUITxt info3 = info2.GetCustomerInfo();
            // The split-by-refined-oil menu item appears only when the customer information has
            // IsCPYEnterprise set to "1".
            按成品油拆分ToolStripMenuItem.Visible = info3.IsCPYEnterprise == "1";

            // This last three-way test on the system type overrides the earlier rules. The first
            // type hides every export, copy and print button and buttons 18 to 21.
            if (info.SystemType.Contains("数电票(全电票)"))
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
            else if (info.SystemType.Contains("凯盈云开票"))
            {
                // This system type hides the export, copy and print buttons and 16 and 17, and it
                // is the only case that shows buttons 18 to 21.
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
                toolStripButton18.Visible = true;
                toolStripButton19.Visible = true;
                toolStripButton20.Visible = true;
                toolStripButton21.Visible = true;
            }
            else
  {
                // Every other system type keeps the earlier results for the export, copy and print
                // buttons but hides 16 to 21.
                toolStripButton16.Visible = false;
                toolStripButton17.Visible = false;
                toolStripButton18.Visible = false;
                toolStripButton19.Visible = false;
                toolStripButton20.Visible = false;
                toolStripButton21.Visible = false;
            }
        }

        public void BindMDData()
        {
            // Public entry point that reloads both grids through the same path as form load,
            // without re-running the button or permission rules.
            BindData();
        }

        void setWinGridView1ColumnsStatus()
        {
            // Columns are looked up by name, so each of these must be present in the grid after
            // binding or the indexer yields no column to configure. Pinning the check-mark column
            // on the left keeps the selection boxes visible while scrolling sideways.
            winGridView1.gridView1.Columns["Status"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["SaleNo"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["Type"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CustomerName"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CustomerDutyNo"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CustomerInfo"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CustomerTelephone"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CustomerBankName"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CustomerBank"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["ExtendField3"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["ExtendField9"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["ExtendField2"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["ExtendField5"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["Payee"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["Reviewer"].OptionsColumn.AllowEdit = false;
            winGridView1.gridView1.Columns["CheckMarkSelection"].Fixed = FixedStyle.Left;
        }

        public void BindData()
        {
            try
            {
                // Default visible column list. ExtendField9 is removed below when the account book
                // does not support it.
                string visibleColumns = "Status,SaleNo,ExtendField9,Type,ExtendField12,ExtendField13,CustomerName,ExtendField1,CustomerDutyNo,CustomerInfo,CustomerTelephone,CustomerBankName,CustomerBank,ExtendField2,ExtendField3,ExtendField5,Payee,Reviewer";
                string sql = "select * from AccountBook order by ID";
                DataSet dataSet = new DataSet();
                string path = "";
                // The database path resource depends on comparing AssemblyVersion with Version:
                // the V2 path is used when AssemblyVersion is the same or newer.
                if (AssemblyVersion >= Version)
                {
                    path = Properties.Resources.PathAccess_V2;
                }
                else
                {
                    path = Properties.Resources.PathAccess;
                }
                OleDbHelper oleDbHelper = new OleDbHelper(path);
                dataSet = oleDbHelper.ExecuteDataSet(sql);
                //check sqlh1,1
                if (!dataSet.Tables[0].Columns.Contains("SQLH1_1"))
                {
                    visibleColumns = "Status,SaleNo,Type,ExtendField12,ExtendField13,CustomerName,ExtendField1,CustomerDutyNo,CustomerInfo,CustomerTelephone,CustomerBankName,CustomerBank,ExtendField2,ExtendField3,ExtendField5,Payee,Reviewer";

                }
                else
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLH1_1))
                    {
                        visibleColumns = "Status,SaleNo,Type,ExtendField12,ExtendField13,CustomerName,ExtendField1,CustomerDutyNo,CustomerInfo,CustomerTelephone,CustomerBankName,CustomerBank,ExtendField2,ExtendField3,ExtendField5,Payee,Reviewer";
                    }
                }
                // ExtendField14, the column that LimitRun filters on, is always displayed
                // whichever list was chosen.
                visibleColumns = visibleColumns + ",ExtendField14";
                winGridView1.DisplayColumns = visibleColumns;
                winGridView1.ColumnNameAlias = BLLFactory<GarvoDex_Bill>.Instance.GetColumnNameAlias();
                // Only bills with status 0 or 1 are listed, and a user filter from LimitRun may
                // follow. The list is sorted newest SaleNo first, with CreateTime breaking ties in
                // descending order.
                string condition = " Status in (0,1) " + sqlcondition;
                List<GarvoDex_BillInfo> list = BLLFactory<GarvoDex_Bill>.Instance.Find(condition, "order by SaleNo  Desc,CreateTime Desc", null);
                winGridView1.DataSource = list;
                winGridView1.PrintTitle = Portal.gc.gAppUnit + " -- " + "待处理发票列表";
                setWinGridView1ColumnsStatus();
                // Layout is applied after the data is bound, because the default widths require
                // rows and the restored layout needs the columns to exist. BindDetail then
                // refreshes the item grid for the newly focused bill.
                setgridView1Style();
                BindDetail();
                txtInvoiceAmount.Text = "";
            }
            catch (Exception ex)
            {
                // Any failure while reading the account book or loading bills lands here. The
                // splash screen is finished and closed and the default skin is set, then the error
                // is shown and the account book management dialog opens modally so the
                // configuration can be corrected.
                Splasher.Status = "正在进入系统...";
                Thread.Sleep(100);

                UserLookAndFeel.Default.SetSkinStyle("Office 2010 Blue");
                Splasher.Status = "初始化完毕...";
                Thread.Sleep(50);
                Splasher.Close();
                MessageDxUtil.ShowError("系统错误：" + ex.Message + "\r\n请检查系统配置是否正确。");

                FrmAccountBookManage frm = new FrmAccountBookManage();
                frm.ShowDialog();
            }
        }

    }


}

/*
 * Shows bills in status 2 or 4 in a master grid and the item lines of the focused bill in a detail
 * grid. From there the user can poll pending bills, search, void, restore, write invoice data back
 * to related documents, and export one bill's lines to an Excel template. On load, LimitRun sets
 * the owner filter in sqlcondition and hides buttons the user may not use. Then BindMDData polls
 * through FlushDataStatus and rebinds through BindData, which ends by calling BindDetail. The
 * status and search queries append sqlcondition, so LimitRun has to run before the first query for
 * that filter to apply. Grid layouts are restored from and saved to per-connection XML files, and
 * the master footer totals switch between all rows and checked rows as check boxes change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WHC.Framework.ControlUtil;
using WHC.Pager.WinControl;
using WHC.Framework.Commons;
using BLL = GarvoDex.BillingAssistant.BLL;
using WHC.Framework.BaseUI;
using System.IO;
using System.Reflection;
using GarvoDex.BillingAssistant.Entity;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager;
using Newtonsoft.Json.Linq;
using System.Data;
using GarvoDex.BillingAssistant.UI.AccountBook;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.HPSF;
using NPOI.HSSF.Util;
using ExtensionHelper;
using NPOI.XSSF.UserModel;
using Newtonsoft.Json;
namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill03 : BaseDock
    {
        /// <summary>
        /// Holds the form that Instance() hands out. It is replaced only after the previous form
        /// has been disposed, so every caller gets the same live form.
        /// </summary>
        private static FrmBill03 instance;

        /// <summary>
        /// Layout files are named per connection config, so each account book keeps its own grid
        /// layout.
        /// </summary>
        public static string billPath = System.Windows.Forms.Application.StartupPath + "\\\\config\\"+Settings.ConnectionInfo.getconfigString() + "FrmBill03_GarvoDex_Bill.xml";//单据表
        public static string billrelationPath = System.Windows.Forms.Application.StartupPath + "\\\\config\\" +Settings.ConnectionInfo.getconfigString()+"FrmBill03_GarvoDex_BillRelation.xml";//发票行单据
        private static decimal AssemblyVersion = Convert.ToDecimal(Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", ""));
        /// <summary>
        /// Threshold for AssemblyVersion in BindData: at or above this value the V2 path resource
        /// is used, and below it the older resource is used.
        /// </summary>
        private static decimal Version = 4800;
        /// <summary>
        /// Returns a borderless form that is not top-level and fills its container, so it can be
        /// hosted as a child control inside a dock panel.
        /// </summary>
        public static FrmBill03 Instance()
        {
            // A single instance is reused until it is disposed, so reopening the screen keeps its
            // state.
            if (instance == null || instance.IsDisposed)
                instance = new FrmBill03() { Visible = true, Dock = DockStyle.Fill, FormBorderStyle = FormBorderStyle.None, TopLevel = false };
            return instance;
        }

        /// <summary>
        /// WHERE fragment that is appended to the status and search queries. It stays empty for
        /// admin and for users who may view others' bills. LimitRun fills it otherwise, so the
        /// owner filter only applies to queries that run after LimitRun.
        /// </summary>
        string sqlcondition = "";

        /// <summary>
        /// All grid events are wired here in code. The master grid gets check boxes, focus,
        /// display-text, custom-summary and edit handlers. The detail grid gets display-text and
        /// cell-style handlers. Each grid also receives its own right-click menu.
        /// </summary>
        public FrmBill03()
        {
            InitializeComponent();

            // timer1_Tick only switches the timer off, so the timer ticks once, about a second
            // after construction, and does nothing else.
            timer1.Enabled = true;
            timer1.Interval = 1000;
            splitContainerControl1.SplitterPosition = 1000;
            winGridView1.ShowCheckBox = true;
            winGridView1.BestFitColumnWith = false;
            winGridView1.gridView1.DataSourceChanged += new EventHandler(gridView1_DataSourceChanged);
            winGridView1.gridView1.FocusedRowChanged += new FocusedRowChangedEventHandler(gridView1_FocusedRowChanged);
            winGridView1.gridView1.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(gridView1_CustomColumnDisplayText);
            winGridView1.gridView1.CustomSummaryCalculate += new DevExpress.Data.CustomSummaryEventHandler(gridView1_CustomSummaryCalculate);
            winGridView1.gridView1.ColumnWidthChanged += new ColumnEventHandler(gridView1_ColumnWidthChanged);
            winGridView1.gridView1.Layout += new EventHandler(gridView1_Layout);
            winGridView1.OnEditSelected += new EventHandler(winGridView1_OnEditSelected);
            winGridView1.AppendedMenu = UpRmenu;

            winGridView2.BestFitColumnWith = false;
            winGridView2.gridView1.DataSourceChanged += new EventHandler(gridView2_DataSourceChanged);
            winGridView2.gridView1.CustomColumnDisplayText += new CustomColumnDisplayTextEventHandler(gridView2_CustomColumnDisplayText);
            winGridView2.gridView1.RowCellStyle += new RowCellStyleEventHandler(gridView2_RowCellStyle);
            winGridView2.gridView1.ColumnWidthChanged += new ColumnEventHandler(gridView2_ColumnWidthChanged);
            winGridView2.gridView1.Layout += new EventHandler(gridView2_Layout);
            winGridView2.AppendedMenu = DownRmenu;
        }

        /// <summary>
        /// Collects the IDs of all visible rows in display order so the edit dialog can step
        /// through them. It also records the focused row's position in currentindex so focus can
        /// return there after the rebind. If the same ID appears on several rows, the last match
        /// wins. An empty focused ID opens no dialog.
        /// </summary>
        private void winGridView1_OnEditSelected(object sender, EventArgs e)
        {
            string id = winGridView1.gridView1.GetFocusedRowCellDisplayText("ID");
            List<string> idlist = new List<string>();
            int currentindex = 0;
            for (int i = 0; i < winGridView1.gridView1.RowCount; i++)
            {
                String tID = winGridView1.GridView1.GetRowCellDisplayText(i, "ID");
                idlist.Add(tID);
                if (id == tID)
                {
                    currentindex = i;
                }
            }




            if (!string.IsNullOrEmpty(id))
            {
                FrmEditGarvoDex_Bill frm = new FrmEditGarvoDex_Bill();
                frm.ID = id;
                frm.IDList = idlist;
                // Each time the dialog raises OnDataSaved the list is rebound, even while the
                // dialog stays open. An OK result then rebinds once more below.
                frm.OnDataSaved += new EventHandler(dlg_OnDataSaved);
                if (DialogResult.OK == frm.ShowDialog())
                {
                    BindData();
                    // Paging forward twice and then returning to the start makes the rebound rows
                    // available before the focus moves back to the row that was edited.
                    winGridView1.gridView1.MoveNextPage();
                    winGridView1.gridView1.MoveNextPage();
                    winGridView1.gridView1.MoveFirst();
                    // MoveBy steps currentindex rows down from the first row, and FocusedRowHandle
                    // then pins that same index. For example, editing the fourth row (index 3)
                    // puts focus back on index 3. That is the same bill only while the rebound
                    // order is unchanged.
                    winGridView1.gridView1.MoveBy(currentindex);
                    winGridView1.gridView1.FocusedRowHandle = currentindex;
                    winGridView1.gridView1.Focus();

                }
            }
        }
        /// <summary>
        /// Rebinds the whole list, which also reloads the detail grid for whichever row then has
        /// focus.
        /// </summary>
        void dlg_OnDataSaved(object sender, EventArgs e)
        {
            BindData();
        }

        void gridView1_Layout(object sender, EventArgs e)
        {

        }

        void gridView2_Layout(object sender, EventArgs e)
        {

        }

        void gridView2_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {


        }

        void gridView1_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {

        }

        /// <summary>
        /// Only the user named admin skips every check here. Any other user has each toolbar button
        /// hidden when the matching permission is missing, and buttons are never shown again here.
        /// The export button for e-invoices is set separately by RefreshToolButton, which runs for
        /// every user, admin included.
        /// </summary>
        void LimitRun()
        {
            //权限
            if (!Portal.gc.UserName.Equals("admin"))
            {
                // A user without the view-others permission gets a filter on ExtendField14. This
                // fragment is appended to every list query in this form. The value inside the
                // quotes has a trailing space after the user name.
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersquery)) sqlcondition = string.Format(" and ExtendField14='{0} ' ", Portal.gc.UserName.Replace("'", "''"));
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_solvedbill_FPRefresh))
                {
                    this.toolStripButton1.Visible = false;
                }

                if (!Portal.gc.GetLimit(OperatorLimit.Limit_solvedbill_queryBill))
                {
                    this.toolStripButton3.Visible = false;
                }

                if (!Portal.gc.GetLimit(OperatorLimit.Limit_solvedbill_restoreBill))
                {
                    this.toolStripButton4.Visible = false;
                }

                if (!Portal.gc.GetLimit(OperatorLimit.Limit_solvedbill_uselessBill))
                {
                    this.toolStripButton2.Visible = false;
                }
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_solvedbill_RWFP))
                {
                    this.toolStripButton6.Visible = false;
                }
            }
            RefreshToolButton();
        }

        /// <summary>
        /// Shows the e-invoice detail export button only when the saved global SystemType text
        /// contains the 数电票(全电票) name, and hides it otherwise. With no saved global parameter, the
        /// button keeps whatever visibility it already had.
        /// </summary>
        public void RefreshToolButton()
        {
            Settings.PageGlobal pg = new Settings.PageGlobal();
            Settings.GlobalParameter gp = pg.GetGlobalParameter();
            if (gp != null)
            {
                if (!gp.SystemType.Contains("数电票(全电票)"))
                {
                    this.toolStripButton13.Visible = false;
                }
                else
                {
                    this.toolStripButton13.Visible = true;
                }
            }
        }
        /// <summary>
        /// Permissions run first, so sqlcondition already holds the owner filter when BindMDData
        /// polls and loads.
        /// </summary>
        private void FrmBill03_Load(object sender, EventArgs e)
        {
            LimitRun();
            BindMDData();
        }

        //对开票但是未收到发票信息的数据查询金税状态 4->处理中 且包含凯盈云流水号的  
        //首先根据不同的流水号获取信息  再根据获取的信息更新数据库对应的单据信息状态
        public void FlushDataStatus()
        {
            // isdzbz starts true and is cleared by the first code-3 reply, which stops later
            // replies in the same call from opening more boxes.
            bool isdzbz = true;
            // Only rows in status 4 whose ExtendField6 still holds the serial-number marker are
            // polled. Once the service returns code 0, ExtendField6 is overwritten with the
            // invoice number, which drops the row from later polls.
            string strWhereList = " Status in(4) and  ExtendField6 like '凯盈云流水号:%'" + sqlcondition;
            // Pending bills are read newest ExtendField11 first, under the same owner filter as
            // the visible list.
            List<GarvoDex_BillInfo> list = BLLFactory<BLL.GarvoDex_Bill>.Instance.Find(strWhereList, "order by ExtendField11 Desc");
            foreach (var item in list)
            {
                // The serial number is whatever follows "流水号:". The offset of 4 is the length of
                // that marker, so "凯盈云流水号:ABC" yields "ABC".
                int qsh = item.ExtendField6.IndexOf("流水号:");
                // The WHERE clause above only returns values containing the marker, so IndexOf
                // finds it here and does not return -1.
                string qshkyyls = item.ExtendField6.Remove(0, qsh + 4);
                // Each pending bill is queried on its own with the extracted serial number and the
                // argument 1. A reply with any nonzero code other than 3 leaves the bill as it
                // was, with no message, so it is polled again on the next refresh.
                var obj = DORVOTIX_TaxDishManager.KPapi.KYYRequest.KyyLXRequestApi(qshkyyls, 1);
                // On success the row moves to status 2 and stores the invoice number, code and
                // time in ExtendField6, 7 and 8, which are the fields the write-back later sends
                // on.
                if (obj.code == 0)
                {
                    item.Status = 2;
                    item.ExtendField6 = obj.Fphm;
                    item.ExtendField7 = obj.Fpdm;
                    item.ExtendField8 = obj.InvoiceTime;

                    // Each successful bill is saved right away. If a later bill throws, the bills
                    // saved before it keep their new status, because there is no catch in this
                    // method and the exception reaches the caller.
                    BLLFactory<BLL.GarvoDex_Bill>.Instance.Update(item, item.ID);
                }
                else
                {
                    //code=3 时只提示一次失败信息
                    if (isdzbz && obj.code == 3)
                    {
                        isdzbz = false;
                        MessageBox.Show(obj.Msg);
                    }
                }

            }
        }

        /// <summary>
        /// 绑定数据信息
        /// </summary>
        public void BindMDData()
        {
            // Polling runs before binding, so bills that finished since the last load already show
            // their new status and invoice number in the list.
            FlushDataStatus();
            BindData();
        }
        /// <summary>
        /// 设置网格显示效果
        /// </summary>
        private void setWinGridView1ColumnsStatus()
        {
            this.winGridView1.gridView1.Columns["Status"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["SaleNo"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["Type"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["CustomerName"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["CustomerDutyNo"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["CustomerInfo"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["CustomerTelephone"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["CustomerBankName"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["CustomerBank"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["Payee"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["Reviewer"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["CheckMarkSelection"].Fixed = DevExpress.XtraGrid.Columns.FixedStyle.Left;
            this.winGridView1.gridView1.Columns["ExtendField5"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["ExtendField6"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["ExtendField7"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["ExtendField8"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["ExtendField9"].OptionsColumn.AllowEdit = false;
            this.winGridView1.gridView1.Columns["ExtendField11"].OptionsColumn.AllowEdit = false;
        }
        /// <summary>
        /// 绑定数据
        /// </summary>
        public void BindData()
        {
            try
            {
                // The three column lists are comma-separated field names that differ only in
                // whether ExtendField9 is included. ExtendField14 is appended to whichever list is
                // chosen.
                string displaycolumn = "Status,SaleNo,ExtendField9,Type,ExtendField12,ExtendField13,CustomerName,ExtendField1,CustomerDutyNo,CustomerInfo,CustomerTelephone,CustomerBankName,CustomerBank,ExtendField2,ExtendField3,ExtendField5,ExtendField6,ExtendField8,ExtendField7,Payee,Reviewer,ExtendField11";
                // The AccountBook table is read from the local access database only so its column
                // set can be checked for SQLH1_1. Its rows are not used.
                string sql = "select * from AccountBook order by ID";
                DataSet ds = new DataSet();

                string PathAccess = "";

                if (AssemblyVersion >= Version)
                {
                    PathAccess = Properties.Resources.PathAccess_V2;
                }
                else
                {
                    PathAccess = Properties.Resources.PathAccess;
                }
               


                OleDbHelper olehelper = new OleDbHelper(PathAccess);
                ds = olehelper.ExecuteDataSet(sql);
                // The ExtendField9 column is shown only when the account-book table has the
                // SQLH1_1 column and the current book has a value for it.
                if (!ds.Tables[0].Columns.Contains("SQLH1_1"))
                {
                    displaycolumn = "Status,SaleNo,Type,ExtendField12,ExtendField13,CustomerName,ExtendField1,CustomerDutyNo,CustomerInfo,CustomerTelephone,CustomerBankName,CustomerBank,ExtendField2,ExtendField3,ExtendField5,ExtendField6,ExtendField8,ExtendField7,Payee,Reviewer,ExtendField11";

                }
                else
                {
                    if (string.IsNullOrEmpty(Portal.gc.AccounBook.SQLH1_1))
                    {
                        displaycolumn = "Status,SaleNo,Type,ExtendField12,ExtendField13,CustomerName,ExtendField1,CustomerDutyNo,CustomerInfo,CustomerTelephone,CustomerBankName,CustomerBank,ExtendField2,ExtendField3,ExtendField5,ExtendField6,ExtendField8,ExtendField7,Payee,Reviewer,ExtendField11";

                    }
                }
                // ExtendField14 is the owner field. LimitRun filters on it, and the void, restore
                // and write-back handlers compare it with the user name.
                displaycolumn = displaycolumn + ",ExtendField14";
                winGridView1.DisplayColumns = displaycolumn;
                winGridView1.ColumnNameAlias = BLLFactory<BLL.GarvoDex_Bill>.Instance.GetColumnNameAlias();

                // Only statuses 2 and 4 are listed, newest ExtendField11 first, with the owner
                // filter appended.
                string strWhereList = " Status  in(2,4) " + sqlcondition;
                var list = BLLFactory<BLL.GarvoDex_Bill>.Instance.Find(strWhereList, "order by ExtendField11 Desc");
                winGridView1.DataSource = list;
                winGridView1.PrintTitle = Portal.gc.gAppUnit + " -- " + "已导出发票列表";
                // Column locks, layout and footers are applied after the data source is set.
                // BindDetail then reloads the detail grid for whichever row received focus.
                setWinGridView1ColumnsStatus();
                setgridView1Style();
                BindDetail();

            }
            catch (Exception ex)
            {
                // Any failure while loading, including a bad account-book connection, opens the
                // account-book manager so the connection can be fixed.
                MessageDxUtil.ShowError("系统错误：" + ex.Message + "\r\n" + "请检查系统配置是否正确。");
                // 链接账套数据库
                FrmAccountBookManage frmAccountBookManage = new FrmAccountBookManage();
                frmAccountBookManage.ShowDialog();
            }

        }
        void gridView1_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            BindDetail();
        }

        /// <summary>
        /// 绑定开票明细
        /// </summary>
        private void BindDetail()
        {
            string masterid = winGridView1.gridView1.GetFocusedRowCellDisplayText("ID");
            winGridView2.PrintTitle = Portal.gc.gAppUnit + " -- " + string.Format("单据[{0}]的商品列表", masterid);

            // ExtendField8 appears in the detail grid only when the customer setting
            // IsCPYEnterprise is "1". It is the flag column that gridView2_CustomColumnDisplayText
            // labels 成品油.
            Settings.PageSaleInformation pdcInfo = new Settings.PageSaleInformation();
            Settings.DataCustomerInfo cfinfo = pdcInfo.GetCustomerInfo();
            if (cfinfo.IsCPYEnterprise == "1")
            {
                winGridView2.DisplayColumns = "ProductCode,ProductName,ExtendField1,ProductSku,ExtendField4,ProductUnit,ProductNum,PriceNoDuty,AmountNoDuty,PriceInDuty,DutyPercent,DutyNum,AmountInDuty,ExtendField3,ProductDutyCode,ExtendField5,ExtendField7,ExtendField8";
            }
            else
            {
                winGridView2.DisplayColumns = "ProductCode,ProductName,ExtendField1,ProductSku,ExtendField4,ProductUnit,ProductNum,PriceNoDuty,AmountNoDuty,PriceInDuty,DutyPercent,DutyNum,AmountInDuty,ExtendField3,ProductDutyCode,ExtendField5,ExtendField7";

            }
            winGridView2.ColumnNameAlias = BLLFactory<BLL.GarvoDex_BillRelation>.Instance.GetColumnNameAlias();
            // An empty ID yields an empty detail list without querying the database.
            string strWhereList = string.Format(" BillID='{0}'", masterid.Replace("'", "''"));
            string orderByExpression = "order by SortV asc";
            var detaillist = new List<GarvoDex_BillRelationInfo>();
            if (!string.IsNullOrEmpty(masterid))
            {
                detaillist = BLLFactory<BLL.GarvoDex_BillRelation>.Instance.Find(strWhereList, orderByExpression);
            }
            winGridView2.DataSource = detaillist;
            setgridView2Style();
        }

        /// <summary>
        /// Changes only the displayed text, never the bound values. Date columns are handled first,
        /// and every other column falls through to the per-name cases below.
        /// </summary>
        void gridView1_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {

            var columnName = e.Column.FieldName;

            if (e.Column.ColumnType == typeof(DateTime))
            {
                if (e.Value != null)
                {
                    // Dates on or before 1900-01-01 are treated as empty and shown blank.
                    if (e.Value == DBNull.Value || Convert.ToDateTime(e.Value) <= Convert.ToDateTime("1900-1-1"))
                    {
                        e.DisplayText = "";
                    }
                    else
                    {
                        // Non-empty dates are shown to the minute, so seconds are dropped from the
                        // display.
                        e.DisplayText = Convert.ToDateTime(e.Value).ToString("yyyy-MM-dd HH:mm");
                    }
                }
            }
            else//状态status 字段区分是否已导出和处理中  2->已导出   100->已导出   4->处理中
            {
                if (columnName == "Status")
                {
                    if (e.Value != null)
                    {
                        // Codes other than 2, 100 and 4 keep their raw text, because none of these
                        // branches sets DisplayText for them.
                        if (e.Value.ToString().Equals("2"))
                            e.DisplayText = "已导出";
                        if (e.Value.ToString().Equals("100"))
                            e.DisplayText = "已导出";
                        if (e.Value.ToString().Equals("4"))
                            e.DisplayText = "处理中";
                    }
                }
                else if (columnName == "ExtendField2")
                {
                    if (e.Value != null)
                    {
                        // ExtendField2 and ExtendField3 are the quantity and amount columns that
                        // the footer totals. Their display text, produced here, is what
                        // SummaryCalculateField2Sum and SummaryCalculateField3Sum read back and
                        // parse.
                        e.DisplayText = e.Value.ToString().ToDecimal(0).ToString("g0");
                    }
                }
                else if (columnName == "ExtendField3")
                {
                    if (e.Value != null)
                    {
                        e.DisplayText = e.Value.ToString().ToDecimal(0).ToString("g0");
                    }
                }
            }
        }

        /// <summary>
        /// Reformats the numeric detail columns with the same decimal conversion and "g0" format as
        /// the master grid. For the flag columns, "1" means set. ExtendField5 shows 非赠品 for any
        /// other value, while ExtendField7 and ExtendField8 go blank.
        /// </summary>
        void gridView2_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            var columnName = e.Column.FieldName;
            if (columnName == "ProductNum")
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
            else if (columnName == "AmountNoDuty")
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
            else if (columnName == "DutyNum")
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
            else if (columnName == "ExtendField5")
            {
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1"))
                        e.DisplayText = "赠品";
                    else
                        e.DisplayText = "非赠品";
                }
            }
            else if (columnName == "ExtendField7")
            {
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1"))
                        e.DisplayText = "免税";
                    else
                        e.DisplayText = "";
                }
            }
            else if (columnName == "ExtendField8")
            {
                if (e.Value != null)
                {
                    if (e.Value.ToString().Equals("1"))
                        e.DisplayText = "成品油";
                    else
                        e.DisplayText = "";
                }
            }
        }

        /// <summary>
        /// gridView的样式
        /// </summary>
        private void setgridView1Style()
        {
            // A saved layout file replaces the default widths and footer summaries, because the
            // summaries are only built when no layout file exists.
            if (File.Exists(billPath))
            {                        
                winGridView1.gridView1.RestoreLayoutFromXml(billPath);
            }
            else
            {
                GridView gridView1 = winGridView1.gridView1;
                // The default widths are applied only when the grid already has both columns and
                // rows, so an empty first load keeps the grid's own widths.
                if (gridView1.Columns.Count > 0 && gridView1.RowCount > 0)
                {
                    // Every column starts at 100 pixels and the named ones are then overridden. A
                    // name that is not in the grid is skipped by SetGridColumWidth rather than
                    // causing an error.
                    foreach (GridColumn col in gridView1.Columns)
                    {
                        col.Width = 100;
                    }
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
                // Footer summaries are rebuilt whenever the grid has columns, even with no rows,
                // unlike the widths above.
                CreateHeadSummary();
            }
        }
        void gridView1_DataSourceChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// gridView的样式
        /// </summary>
        private void setgridView2Style()
        {
            // Uses the same scheme as the master grid with its own layout file. Without a saved
            // file, only the named widths are set and the footer comes from CreateSummary.
            if (File.Exists(billrelationPath))
            {
                winGridView2.gridView1.RestoreLayoutFromXml(billrelationPath);
            }
            else
            {
                GridView gridView1 = winGridView2.gridView1;
                if (gridView1.Columns.Count > 0 && gridView1.RowCount > 0)
                {

                    SetGridColumWidth(gridView1, "AmountInDuty", 150);
                    SetGridColumWidth(gridView1, "PriceInDuty", 60);
                    SetGridColumWidth(gridView1, "AmountNoDuty", 150);
                    SetGridColumWidth(gridView1, "ProductName", 150);
                    SetGridColumWidth(gridView1, "ExtendField1", 150);
                    SetGridColumWidth(gridView1, "ProductSku", 60);
                    SetGridColumWidth(gridView1, "ExtendField4", 60);
                    SetGridColumWidth(gridView1, "ProductUnit", 60);
                    SetGridColumWidth(gridView1, "ProductNum", 120);
                    SetGridColumWidth(gridView1, "DutyPercent", 50);
                }
                CreateSummary();
            }

        }
        void gridView2_DataSourceChanged(object sender, EventArgs e)
        {
        }

        private void SetGridColumWidth(GridView gridView1, string columnName, int width)
        {
            // Looks the column up by field name. If neither the given name nor its upper-case form
            // exists, the call changes nothing.
            GridColumn gridColumn = gridView1.Columns.ColumnByFieldName(columnName);
            if (gridColumn != null)
            {
                gridColumn.Width = width;
            }
            else
            {
                // This fallback tries the field name in upper case for data sources whose column
                // names are upper case.
                gridColumn = gridView1.Columns.ColumnByFieldName(columnName.ToUpper());
                if (gridColumn != null)
                {
                    gridColumn.Width = width;
                }
            }
        }

        /// <summary>
        /// gridView2列样式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void gridView2_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
        }
        /// <summary>
        /// 生成主单列的统计信息
        /// </summary>
        private void CreateHeadSummary()
        {
            // Rebuilds the master footer from scratch. All group and column summaries are cleared
            // first, so repeated calls, such as one on every check-box change, do not stack items.
            var checklist = winGridView1.GetCheckedRows();//选中的多个单据
            GridView gridView1 = winGridView1.gridView1;
            if (gridView1 != null && gridView1.Columns.Count > 0)
            {
                gridView1.GroupSummary.Clear();
                foreach (GridColumn c in gridView1.Columns) c.Summary.Clear();
                gridView1.OptionsView.ColumnAutoWidth = false;
                gridView1.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleAlways;
                gridView1.OptionsView.ShowFooter = true;
                gridView1.OptionsView.ShowGroupedColumns = true;
                gridView1.OptionsView.ShowGroupPanel = false;

                // 总数量：N4、总金额：C2

                GridColumn gridColumn1 = gridView1.Columns["SaleNo"];
                gridColumn1.Summary.Clear();
                gridColumn1.Summary.AddRange(new GridSummaryItem[]{
                    new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "Status", "记录数：{0}",1)});
                GridColumn gridColumn2 = gridView1.Columns["ExtendField2"];
                gridColumn2.Summary.Clear();
                // With no rows checked, the footer uses the built-in sum over all rows. Otherwise
                // it uses a custom summary whose Tag is 2 or 3, which
                // gridView1_CustomSummaryCalculate resolves to the sum over checked rows only.
                if (checklist.Count == 0)
                    gridColumn2.Summary.AddRange(new GridSummaryItem[]{
                        new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum,  "ExtendField2", "总数量：{0:N4}")});
                else
                    gridColumn2.Summary.AddRange(new GridSummaryItem[]{
                        new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "ExtendField2", "总数量：{0:N4}",2)});
                GridColumn gridColumn3 = gridView1.Columns["ExtendField3"];
                gridColumn3.Summary.Clear();
                if (checklist.Count == 0)
                    gridColumn3.Summary.AddRange(new GridSummaryItem[]{
                        new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum,  "ExtendField3", "总金额：{0:C2}")});
                else
                    gridColumn3.Summary.AddRange(new GridSummaryItem[]{
                        new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Custom, "ExtendField3", "总金额：{0:C2}",3)});
            }
        }
        /// <summary>
        /// 生成明细列的统计信息
        /// </summary>
        private void CreateSummary()
        {
            // Detail footers use only built-in summaries: a count under ProductCode, and sums of
            // quantity, net amount, tax and gross amount over every detail row of the focused
            // bill.
            GridView gridView1 = winGridView2.gridView1;
            if (gridView1 != null && gridView1.Columns.Count > 0)
            {
                gridView1.GroupSummary.Clear();
                foreach (GridColumn c in gridView1.Columns) c.Summary.Clear();

                decimal totalmoneny = 0.00M;
                for (int i = 0; i < gridView1.RowCount; i++)
                {
                    // This computed total is not used by any summary below.
                    totalmoneny = totalmoneny + Math.Round(Convert.ToDecimal(gridView1.GetRowCellValue(i, "DutyNum")), 2, MidpointRounding.AwayFromZero);
                }
                gridView1.OptionsView.ColumnAutoWidth = false;
                gridView1.OptionsView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.VisibleAlways;
                gridView1.OptionsView.ShowFooter = true;
                gridView1.OptionsView.ShowGroupedColumns = true;
                gridView1.OptionsView.ShowGroupPanel = false;

                GridColumn gridColumn1 = gridView1.Columns["ProductCode"];
                gridColumn1.Summary.AddRange(new GridSummaryItem[]{
                    new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "ProductCode", "记录数：{0}")
                   });

                GridColumn gridColumn2 = gridView1.Columns["ProductNum"];
                gridColumn2.Summary.AddRange(new GridSummaryItem[]{
                    new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum,  "ProductNum", "总数量：{0:N4}")
                });
                GridColumn gridColumn4 = gridView1.Columns["AmountNoDuty"];
                gridColumn4.Summary.AddRange(new GridSummaryItem[]{
                    new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum,  "AmountNoDuty", "不含税总金额：{0:C2}")
                });

                GridColumn gridColumn5 = gridView1.Columns["DutyNum"];
                gridColumn5.Summary.AddRange(new GridSummaryItem[]{
                    new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "DutyNum", "总税额：{0:N2}")
                });

                GridColumn gridColumn6 = gridView1.Columns["AmountInDuty"];
                gridColumn6.Summary.AddRange(new GridSummaryItem[]{
                    new GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Sum, "AmountInDuty", "总金额：{0:C2}")
                });
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Enabled = false;
        }

        /// <summary>
        /// Refresh follows the same path as the first load: poll pending bills, then rebind the
        /// list and its detail.
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            BindMDData();

        }

        private void toolStripButton3_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Voids the checked rows, or the first selected row when none are checked. With neither,
        /// it returns before doing anything. Unlike restore, voiding asks for no confirmation.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            var checklist = winGridView1.GetCheckedRows();//选中的多个单据
            if (checklist.Count == 0)
            {
                if (winGridView1.gridView1.GetSelectedRows().Length > 0)
                {
                    var n = winGridView1.gridView1.GetSelectedRows()[0];//选中的具体哪一个单据
                    checklist.Add(n);
                }
                else
                {
                    return;
                }

            }
            try
            {
                // Only admin or a holder of the modify-others permission may act on rows owned by
                // other users. The first row owned by someone else stops the loop, but rows
                // updated before it stay updated.
                bool ischk = !Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod);
                foreach (int index in checklist)
                {
                    if (ischk)
                    {
                        if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(index, "ExtendField14")))
                        {
                            MessageDxUtil.ShowWarning("你没有权限操作他人单据");
                            // Returning here also skips BindData, so bills voided before the stop
                            // stay visible in the grid until the next refresh.
                            return;
                        }
                    }
                    string id = winGridView1.GridView1.GetRowCellDisplayText(index, "ID");
                    // Status 3 takes the bill out of this list, because the list shows only
                    // statuses 2 and 4.
                    string sql = string.Format("Update GarvoDex_Bill set Status=3 where id='{0}'", id.Replace("'", "''"));

                    // Each bill gets its own statement. If one throws, the bills before it remain
                    // voided, and the catch logs and shows the error without rebinding.
                    BLLFactory<BLL.GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);
                }
                MessageDxUtil.ShowTips("单据废置成功。");
                BindData();
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }

        }

        /// <summary>
        /// Uses the same selection and ownership rules as voiding, but asks for confirmation before
        /// changing anything. Answering no leaves every bill untouched.
        /// </summary>
        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            var checklist = winGridView1.GetCheckedRows();//选中的多个单据
            if (checklist.Count == 0)
            {
                if (winGridView1.gridView1.GetSelectedRows().Length > 0)
                {
                    var n = winGridView1.gridView1.GetSelectedRows()[0];//选中的具体哪一个单据
                    checklist.Add(n);
                }
                else
                {
                    return;
                }

            }
            try
            {
                if (MessageDxUtil.ShowYesNoAndWarning("该操作将还原所选单据，您确定是否继续？") == DialogResult.Yes)
                {
                    bool ischk = !Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod);
                    foreach (int index in checklist)
                    {
                        if (ischk)
                        {
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(index, "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限操作他人单据");
                                // As with voiding, stopping here skips the rebind, so bills
                                // already restored remain listed until the next refresh.
                                return;
                            }
                        }
                        string id = winGridView1.GridView1.GetRowCellDisplayText(index, "ID");
                        // Restoring sets status 0 and resets Type to "-", which returns the bill
                        // to the unexported state outside this list.
                        string sql = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", id.Replace("'", "''"));

                        BLLFactory<BLL.GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);
                    }
                    MessageDxUtil.ShowTips("单据还原成功！");
                    BindData();
                }
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Checking or unchecking rows rebuilds the master footer, so the totals switch between all
        /// rows and the checked set.
        /// </summary>
        private void winGridView1_OnCheckBoxSelectionChanged(object sender, EventArgs e)
        {


            CreateHeadSummary();
        }
        void gridView1_CustomSummaryCalculate(object sender, DevExpress.Data.CustomSummaryEventArgs e)
        {
            GridView view = sender as GridView;

            // Each custom summary is matched by its Tag: 1 is the record count, 2 is the
            // ExtendField2 sum, and 3 is the ExtendField3 sum. The values are computed once, in
            // the Finalize step.
            int tag = Convert.ToInt32((e.Item as GridSummaryItem).Tag);
            string FieldName = (e.Item as GridSummaryItem).FieldName;
            int index = e.RowHandle;

            if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Start)
            {
            }

            if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Calculate)
            {
            }

            if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Finalize)
            {

                // A tag other than 1, 2 or 3 leaves TotalValue unset for that item.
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

        private int SummaryCalculateStatusCount()
        {
            // With no rows checked, the count falls back to all visible rows.
            int idcount = winGridView1.GetCheckedRows().Count;
            if (idcount == 0)
            {
                idcount = winGridView1.gridView1.RowCount;
            }
            return idcount;
        }

        /// <summary>
        /// Sums ExtendField2 over the checked rows only. For example, checked rows showing 2 and
        /// 3.5 give 5.5. CreateHeadSummary attaches this custom item only while at least one row is
        /// checked.
        /// </summary>
        private decimal SummaryCalculateField2Sum()
        {
            decimal totalmoneny = 0.00M;
            var checklist = winGridView1.GetCheckedRows();
            foreach (int index in checklist)
            {
                string money = winGridView1.GridView1.GetRowCellDisplayText(index, "ExtendField2");
                // Sums are taken from display text. That text is produced by the "g0" formatting
                // in CustomColumnDisplayText, so it still parses as a decimal.
                totalmoneny = totalmoneny + Convert.ToDecimal(money);
            }
            return totalmoneny;
        }
        /// <summary>
        /// Works like SummaryCalculateField2Sum on the ExtendField3 amount column. For example,
        /// checked amounts 100 and 20.5 give 120.5, which the footer then shows as currency with
        /// two decimals.
        /// </summary>
        private decimal SummaryCalculateField3Sum()
        {
            decimal totalmoneny = 0.0M;
            var checklist = winGridView1.GetCheckedRows();
            foreach (int index in checklist)
            {
                string money = winGridView1.GridView1.GetRowCellDisplayText(index, "ExtendField3");
                totalmoneny = totalmoneny + Convert.ToDecimal(money);
            }
            return totalmoneny;
        }


        /// <summary>
        /// Runs a search over statuses 2 and 4 from the find dialog. Sale number and customer name
        /// are substring matches, the invoice-number match on ExtendField6 is added only when one
        /// is entered, and the date range applies to ExtendField12. The product-type filter is
        /// applied afterwards to the returned list in memory.
        /// </summary>
        private void 单据查询ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FrmBillFind frmBillFind = new FrmBillFind();
            frmBillFind.label2.Visible = false;
            frmBillFind.comboBox1.Visible = false;
            if (frmBillFind.ShowDialog() == DialogResult.OK)
            {
                // Quotes in the typed text are doubled so they stay inside the LIKE literals.
                string txtSaleNo = frmBillFind.txtSaleNo.Text.Trim().Replace("'", "''");
                string txtCustomerName = frmBillFind.txtCustomerName.Text.Trim().Replace("'", "''");
                string txtInvoiceNo = frmBillFind.txtInvoiceNo.Text.Trim().Replace("'", "''");
                // The selected product-type IDs arrive as a comma-separated string that may
                // contain quotes and spaces; line 909 strips both before matching.
                string stypeCondition = frmBillFind.txtSType.EditValue.ToString();
                // Both dates use the yyyy-MM-dd form so they compare in date order as text.
                // BETWEEN includes both ends.
                string dstart = frmBillFind.Dstart.Value.ToString("yyyy-MM-dd");
                string dend = frmBillFind.DEnd.Value.ToString("yyyy-MM-dd");

                string strWhereList = string.Empty;

                if (string.IsNullOrEmpty(txtInvoiceNo))
                {
                    strWhereList = string.Format(" Status  in(2,4) and SaleNo like '%{0}%' and CustomerName like '%{1}%'", txtSaleNo, txtCustomerName);
                }
                else
                {
                    strWhereList = string.Format(" Status in(2,4) and SaleNo like '%{0}%' and CustomerName like '%{1}%'  and ExtendField6 like '%{2}%' ", txtSaleNo, txtCustomerName, txtInvoiceNo);

                }
                // A row with a non-date ExtendField12 is compared as if it held the start date, so
                // it always passes the date range.
                strWhereList += string.Format(" and  (case when ISDATE(ExtendField12)=1 then ExtendField12 else '{0}' end) between '{0}' and '{1}'  {2}  ", dstart, dend, sqlcondition);
                var list = BLLFactory<BLL.GarvoDex_Bill>.Instance.Find(strWhereList, "order by ExtendField11 Desc");
                //商品类型查询
                if (!string.IsNullOrEmpty(stypeCondition))
                {


                    // ExtendField10 holds comma-separated type IDs. A bill is kept when any of its
                    // IDs is in the selected set. A null ExtendField10 would throw here.
                    var temp = list.Select(o => new tempclass2()
                    {
                        ID = o.ID,
                        StypeIDs = o.ExtendField10.Split(',').ToList()
                    }).ToList();

                    // Flattens each bill into one pair per type ID. For example, a bill whose
                    // ExtendField10 is "a,b" yields two pairs, (ID, a) and (ID, b).
                    var temp1 = new List<tempclass>();
                    foreach (var item in temp)
                    {
                        foreach (var tteim in item.StypeIDs)
                        {
                            tempclass tmp = new tempclass();
                            tmp.ID = item.ID;
                            tmp.StypeID = tteim;
                            temp1.Add(tmp);
                        }
                    }

                    // The selected IDs lose quotes and spaces before matching. For example, "'a',
                    // 'b'" becomes a and b, which are then matched exactly against the stored type
                    // IDs.
                    var idlist = stypeCondition.Split(',').Select(o => o.Replace("'", "").Replace(" ", "")).ToList();
                    var ids = temp1.Where(o => idlist.Contains(o.StypeID)).Select(o => o.ID).ToList();
                    list = list.Where(o => ids.Contains(o.ID)).ToList();
                }

                // Search results replace the grid's data source directly. A later refresh or save
                // goes through BindData and returns to the full list.
                winGridView1.DataSource = list;
                setgridView1Style();
                BindDetail();
                setWinGridView1ColumnsStatus();
            }
        }
        /// <summary>
        /// 关联单据查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 关联单据查询ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The related-bill lookup is handed to KptSearchIDUntil with the trimmed sale number
            // and the argument 2, and its result becomes the master data source.
            FrmBillFindRelateByFullID frmBillFind = new FrmBillFindRelateByFullID();
            if (frmBillFind.ShowDialog() == DialogResult.OK)
            {
                string saleNo = frmBillFind.txtSaleNo.Text.Trim();
                Other.KptSearchIDUntil kptSearchIDUntil = new Other.KptSearchIDUntil();
                var list = kptSearchIDUntil.getRelateIDBySaleNo(saleNo, 2);
                winGridView1.DataSource = list;
                setgridView1Style();
                BindDetail();
                setWinGridView1ColumnsStatus();
            }
        }
        /// <summary>
        /// 回写单据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toolStripButton6_Click(object sender, EventArgs e)
        {
            // Write-back works only on checked rows. Unlike void and restore, a row that is merely
            // selected is not used.
            var checklist = winGridView1.GetCheckedRows();//选中的多个单据
            if (checklist.Count == 0)
                return;
            if (MessageDxUtil.ShowYesNoAndWarning("该操作将开票信息回写到管家婆，您确定是否继续？") == DialogResult.Yes)
            {
                if (checklist != null)
                {
                    DBUtil dBUtil = new DBUtil();
                    Other.KptSearchIDUntil kptSearchIDUntil = new Other.KptSearchIDUntil();
                    bool ischk = !Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod);
                    foreach (int index in checklist)
                    {
                        if (ischk)
                        {
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(index, "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限操作他人单据");
                                return;
                            }
                        }
                        string id = winGridView1.GridView1.GetRowCellDisplayText(index, "ID");

                        // The bill is reloaded from the database by ID, so the invoice number,
                        // code and time sent on are the stored values, not the grid's display
                        // text.
                        var bean = BLLFactory<BLL.GarvoDex_Bill>.Instance.FindByID(id);
                        if (bean != null)
                        {
                            var list = kptSearchIDUntil.getRelateIDBySaleNoForFront(bean.SaleNo);

                            // Only related documents with an empty ExtendField4 are written back.
                            // Each one receives this bill's invoice number, code and time.
                            var onlyfront = list.Where(o => o.ExtendField4 == "");
                            foreach (var item in onlyfront)
                            {
                                // The invoice type goes to the accounting system as a code: 普通发票
                                // is "0", 专用发票 is "1", and every other type is "2".
                                dBUtil.ReWriteGjp(item.SaleNo, bean.ExtendField6, bean.ExtendField7, bean.ExtendField8, bean.Type == "普通发票" ? "0" : (bean.Type == "专用发票" ? "1" : "2"));
                            }
                        }
                    }
                    // The success tip appears after the loop whether or not any related document
                    // was written. An ownership stop returns before it, and with no catch here an
                    // exception goes to the caller.
                    MessageDxUtil.ShowTips("回写成功！");
                }
            }
        }

        /// <summary>
        /// Both menu items save both grids' current layouts. setgridView1Style and
        /// setgridView2Style then restore these files on later binds in place of the default widths
        /// and summaries.
        /// </summary>
        private void 保存列配置ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            winGridView1.gridView1.SaveLayoutToXml(billPath);
            winGridView2.gridView1.SaveLayoutToXml(billrelationPath);
        }

        private void 保存列配置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            winGridView1.gridView1.SaveLayoutToXml(billPath);
            winGridView2.gridView1.SaveLayoutToXml(billrelationPath);
        }

        private void toolStripButton13_Click(object sender, EventArgs e)
        {
            try
            {
                var checklist = winGridView1.GetCheckedRows();
                // The export uses the first selected row, and the checked rows are ignored. If
                // nothing is selected, indexing [0] throws, and the catch below reports the error.
                var index = winGridView1.gridView1.GetSelectedRows()[0];
                string masterid = winGridView1.GridView1.GetRowCellDisplayText(index, "ID");
                string strWhereList = string.Format(" BillID = '{0}' ", masterid.Replace("'", "''"));
                string orderByExpression = "order by SortV asc";
                var detaillist = BLLFactory<BLL.GarvoDex_BillRelation>.Instance.Find(strWhereList, orderByExpression);
                // The export returns a message in every case, so the tip box shows the success
                // text, the settings prompt, the failure text or an exception message.
                string strerr = CreateFpBillDataToExcel(detaillist);
                if (strerr != null)
                {
                    MessageDxUtil.ShowTips(strerr);
                }
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// This fills the e-invoice item import template with the given lines and saves the result
        /// under Log. It returns a message to show the user: a success text, a settings prompt, or
        /// an exception message.
        /// </summary>
        public string CreateFpBillDataToExcel(List<GarvoDex_BillRelationInfo> list)
        {
            string result = "导出失败";
            bool isCreateSuccessful = false;
            // The file name carries a second-resolution timestamp, so two exports within the same
            // second write to the same path and the second one replaces the first with
            // FileMode.Create.
            string fileName = System.Windows.Forms.Application.StartupPath + @"\\Log\数电票(全电票)明细" + string.Format("{0:yyyyMMddHHmmss}", DateTime.Now) + ".xlsx";
            try
            {
                Settings.PageGlobal pageGlobal = new Settings.PageGlobal();
                Settings.GlobalParameter globalParameter = pageGlobal.GetGlobalParameter();
                if (globalParameter == null)
                {
                    result = "请先设置系统参数。";
                    return result;
                }

                // The template is read from the application base directory and opened read-only.
                // The filled workbook is written to a separate file under Log, so the template
                // file is never overwritten.
                string sTemp = AppDomain.CurrentDomain.BaseDirectory + "全电票发票开具项目信息导入模板.xlsx";
                using (FileStream fileStream = new FileStream(sTemp, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    XSSFWorkbook workbook = new XSSFWorkbook(fileStream);
                    XSSFSheet sheet = (XSSFSheet)workbook.GetSheetAt(0);
                    {

                        // Rows are written from zero-based index 4, which is the fifth sheet row,
                        // so the template's header rows above it are left untouched. Example:
                        // three items fill indices 4, 5 and 6, and i ends at 7.
                        int fisrtRow = 4;
                        int i = fisrtRow;
                        foreach (var item in list)
                        {


                            // create new column cell and assign the value
                            string sProductsku = "";
                            // The spec text depends on two global flags. With both on, it is
                            // ProductSku followed by ExtendField4. With only the sku flag on, it
                            // is ProductSku alone. With only the type flag on, it is ExtendField4
                            // alone. With neither on, it is empty. Line breaks are stripped from
                            // both parts in every case.
                            if (!string.IsNullOrEmpty(globalParameter.FlagExportProductSku) && !globalParameter.FlagExportProductSku.Equals("0"))
                            {
                                if (!string.IsNullOrEmpty(globalParameter.FlagExportProductType) && !globalParameter.FlagExportProductType.Equals("0"))
                                {
                                    if (string.IsNullOrEmpty(item.ProductSku))
                                    {
                                        if (string.IsNullOrEmpty(item.ExtendField4))
                                        {
                                            sProductsku = "";
                                        }
                                        else
                                        {
                                            sProductsku = item.ExtendField4.Trim().Replace("\r", "").Replace("\n", "");
                                        }
                                    }
                                    else
                                    {
                                        if (string.IsNullOrEmpty(item.ExtendField4))
                                        {
                                            sProductsku = item.ProductSku.Trim().Replace("\r", "").Replace("\n", "");
                                        }
                                        else
                                        {
                                            // The two parts are joined with no separator. For
                                            // example, sku A1 and type B2 give A1B2.
                                            sProductsku = item.ProductSku.Trim().Replace("\r", "").Replace("\n", "") + item.ExtendField4.Trim().Replace("\r", "").Replace("\n", "");
                                        }
                                    }
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(item.ProductSku))
                                    {
                                        sProductsku = "";
                                    }
                                    else
                                    {
                                        sProductsku = item.ProductSku.Trim().Replace("\r", "").Replace("\n", "");
                                    }
                                }
                            }
                            else
                            {
                                if (!string.IsNullOrEmpty(globalParameter.FlagExportProductType) && !globalParameter.FlagExportProductType.Equals("0"))
                                {


                                    if (string.IsNullOrEmpty(item.ExtendField4))
                                    {
                                        sProductsku = "";
                                    }
                                    else
                                    {
                                        sProductsku = item.ExtendField4.Trim().Replace("\r", "").Replace("\n", "");
                                    }
                                }
                                else
                                {
                                    sProductsku =  string.Empty;
                                }
                            }

                            // The combined spec is cut to the configured length after
                            // concatenation, so a long ProductSku can push ExtendField4 out of the
                            // result entirely.
                            sProductsku = sProductsku.InsusSubstring(Settings.globalSetting.ProductGGXHlenth);
                            // Columns is the zero-based column index and goes up once per template
                            // column: 0 name, 1 tax code, 2 spec, 3 unit, 4 quantity, 5 unit
                            // price, 6 amount, 7 rate.
                            int Columns = 0;
                            // An existing template row and its cells are reused, so their style
                            // and type are kept; missing rows or cells are created.
                            IRow currentRow = sheet.GetRow(i) ?? sheet.CreateRow(i);
                            ICell cell = currentRow.GetCell(Columns) ?? currentRow.CreateCell(Columns);
                            cell.CellStyle = currentRow.GetCell(Columns).CellStyle;
                            cell.SetCellType(currentRow.GetCell(Columns).CellType);
                            // The product name is cut to the configured name length with the same
                            // InsusSubstring helper that limits the spec text.
                            cell.SetCellValue(ExtensionHelper.ExtensionClass.InsusSubstring(item.ProductName, Settings.globalSetting.ProductNamelenth));

                            Columns = Columns + 1;
                            cell = currentRow.GetCell(Columns) ?? currentRow.CreateCell(Columns);
                            cell.CellStyle = currentRow.GetCell(Columns).CellStyle;
                            cell.SetCellType(currentRow.GetCell(Columns).CellType);
                            cell.SetCellValue(item.ProductDutyCode);
                            Columns = Columns + 1;
                            cell = currentRow.GetCell(Columns) ?? currentRow.CreateCell(Columns);
                            cell.CellStyle = currentRow.GetCell(Columns).CellStyle;
                            cell.SetCellType(currentRow.GetCell(Columns).CellType);
                            cell.SetCellValue(sProductsku);

                            Columns = Columns + 1;
                            cell = currentRow.GetCell(Columns) ?? currentRow.CreateCell(Columns);
                            cell.CellStyle = currentRow.GetCell(Columns).CellStyle;
                            cell.SetCellType(currentRow.GetCell(Columns).CellType);
                            cell.SetCellValue(item.ProductUnit);

                            Columns = Columns + 1;
                            cell = currentRow.GetCell(Columns) ?? currentRow.CreateCell(Columns);
                            cell.CellStyle = currentRow.GetCell(Columns).CellStyle;
                            cell.SetCellType(currentRow.GetCell(Columns).CellType);//"数量",
                            // Quantity and unit price are rounded to 13 places after conversion to
                            // double. Amount is rounded to 2 places, the same precision as the
                            // footer currency format.
                            cell.SetCellValue(Math.Round((double)item.ProductNum,13));

                            Columns = Columns + 1;
                            cell = currentRow.GetCell(Columns) ?? currentRow.CreateCell(Columns);
                            cell.CellStyle = currentRow.GetCell(Columns).CellStyle;
                            cell.SetCellType(currentRow.GetCell(Columns).CellType);
                            cell.SetCellValue(Math.Round((double)item.PriceInDuty, 13));//"单价",

                            Columns = Columns + 1;
                            cell = currentRow.GetCell(Columns) ?? currentRow.CreateCell(Columns);
                            cell.CellStyle = currentRow.GetCell(Columns).CellStyle;
                            cell.SetCellType(currentRow.GetCell(Columns).CellType);//"金额",
                            cell.SetCellValue(Math.Round((double)item.AmountInDuty, 2));

                            Columns = Columns + 1;
                            cell = currentRow.GetCell(Columns) ?? currentRow.CreateCell(Columns);
                            cell.CellStyle = currentRow.GetCell(Columns).CellStyle;
                            cell.SetCellType(currentRow.GetCell(Columns).CellType);//"税率",
                            // DutyPercent is stored as a whole percentage, and the sheet takes a
                            // fraction: 13 becomes 0.13.
                            cell.SetCellValue((double)(item.DutyPercent * 0.01M));

                            // These three increments move past the rate and skip the two template
                            // columns that this export leaves empty (I, J). The tax-free mark
                            // therefore lands in the eleventh column, K (index 10).
                            Columns = Columns + 1;


                            Columns = Columns + 1;

                            Columns = Columns + 1;
                            // "免税" is written only when three conditions all hold: the global flag
                            // is "1", the line is marked tax-free with ExtendField7 "1", and the
                            // rate is exactly zero.
                            if (globalParameter.FlagExportIsTaxFree.Equals("1"))
                            {
                                if (item.ExtendField7 == "1")
                                {
                                    if (item.DutyPercent == 0)
                                    {
                                        cell = currentRow.GetCell(Columns) ?? currentRow.CreateCell(Columns);
                                        cell.CellStyle = currentRow.GetCell(Columns).CellStyle;
                                        cell.SetCellType(currentRow.GetCell(Columns).CellType);
                                        cell.SetCellValue("免税");
                                    }
                                }
                            }
                            Columns = Columns + 1;
                            // i goes up once per item, so sheet rows follow the order of the
                            // detail list, which the caller sorts by SortV.
                            i = i + 1;
                        }
                        // If i is still at fisrtRow, the list was empty and nothing is saved. An
                        // error box is shown, and the method returns the failure message.
                        if (i > fisrtRow)
                        {
                            // Formula recalculation is forced so any template formulas that depend
                            // on the filled rows are recalculated when the workbook is opened.
                            sheet.ForceFormulaRecalculation = true;
                            sheet.ForceFormulaRecalculation = true;
                            using (FileStream exportPDXFile = System.IO.File.Open(fileName, FileMode.Create, FileAccess.ReadWrite))
                            {
                                workbook.SetActiveSheet(0);
                                workbook.Write(exportPDXFile);
                                exportPDXFile.Close();
                                workbook.Close();
                            }
                            isCreateSuccessful = true;
                        }
                        else
                        {
                            MessageDxUtil.ShowError("没有符合条件数据");
                        }

                    }
                }


                // This success text is assigned only when the file was written; the caller shows
                // whatever string comes back.
                if (isCreateSuccessful)
                    result = "数电票(全电票)明细" + fileName + "导出成功。\r\n";
            }
            catch (System.Exception exception)
            {
                result = exception.Message;
            }
            return result;
        }

        /// <summary>
        /// One bill ID paired with one product-type ID. The search uses these pairs to match bills
        /// that carry several types.
        /// </summary>
        private class tempclass
        {
            public string ID { get; set; }
            public string StypeID { get; set; }
        }

        /// <summary>
        /// A bill ID with its ExtendField10 split into type IDs. This is the step before flattening
        /// into tempclass pairs.
        /// </summary>
        private class tempclass2
        {
            public string ID { get; set; }
            public List<string> StypeIDs { get; set; }
        }

    }
}

/*
 * Shows a batch of bills chosen on FrmBill01 in a checkable grid, issues an invoice for each
 * through FrmBill01's static tax-control helpers, and records each result in the database. The
 * constructor loads the bills whose IDs are in main.Billlist into billInfoList. The grid, the
 * footer summaries and the issuing loop all share that one list. Issued bills are removed from it,
 * and the grid is then rebound to it. Start asks for confirmation and then runs the Next handler,
 * which reads the check boxes and runs CopyScreen on a background task. CopyScreen either works
 * through every remaining bill or issues only the first one. RunState carries the run's status
 * between these steps: 2 makes them stop, 3 marks a single issue waiting for the next click, and 0
 * marks an ended run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Other;
using GarvoDex.BillingAssistant.UI.Settings;
using WHC.Framework.BaseUI;
using WHC.Framework.ControlUtil;
using DevExpress.XtraGrid.Views.Base;
using GarvoDex.KP;
using System.Threading;
using System.Threading.Tasks;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// 批量开票
    /// </summary>
    public class FrmBill06 : BaseDock
    {
        /// <summary>
        /// Source form: its Billlist supplies the bill IDs to load and its billtype supplies the
        /// invoice kind. The issuing itself goes through static members of the FrmBill01 class.
        /// </summary>
        public FrmBill01 main;
        /// <summary>
        /// Shown again when Back closes this form.
        /// </summary>
        public NewMainForm parentMain;
        private static FrmBill06 instance;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Panel panel1;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel4;
        private DevExpress.XtraEditors.SimpleButton btnBack;
        private DevExpress.XtraEditors.SimpleButton btnSend;
        private System.Windows.Forms.CheckBox chkComfirmByOne;
        private System.Windows.Forms.CheckBox chkSaveAndPrint;
        private System.Windows.Forms.CheckBox chkSaveNoPrint;
        private DevExpress.XtraEditors.SimpleButton btnNext;
        public WHC.Pager.WinControl.WinGridView winGridView1;
        /// <summary>
        /// Run status read across the UI thread and the worker tasks: 2 is treated as a stop
        /// request, 3 is set after a single issue leaves bills waiting, and 0 marks a finished or
        /// aborted run.
        /// </summary>
        public int RunState { get; set; }
        //专票类型
        public int btype { get; set; }
        /// <summary>
        /// The one list behind the grid, the summaries and CopyScreen. Bills are removed from it as
        /// they are issued, and btnNext_Click clears it on a stop, so its Count is the number of
        /// bills still to issue.
        /// </summary>
        public List<GarvoDex_BillInfo> billInfoList { get; set; }
        /// <summary>
        /// InitializeComponent must run first because every later line uses the designer-created
        /// controls. Multi-select and row check boxes are turned on because GetCheckedRows drives
        /// both the Start check and the summary type.
        /// </summary>
        public FrmBill06(FrmBill01 frmBill01, NewMainForm newMainForm)
        {
            InitializeComponent();
           GlobalParameter global = new PageGlobal().GetGlobalParameter();
            this.winGridView1.GridView1.OptionsSelection.MultiSelect = true;
            this.main = frmBill01;
            this.parentMain = newMainForm;
            this.btype = frmBill01.billtype;
            this.winGridView1.ShowCheckBox = true;
            this.winGridView1.BestFitColumnWith = false;
            // Subscribed before BindData so the fixed widths also apply to the first binding, not
            // only to later rebinds.
            this.winGridView1.gridView1.DataSourceChanged += gridView1_DataSourceChanged;
            // The Save-and-Print box is set visible only when the CopyModeCopyPrint setting is
            // exactly the string "1".
            if (global.CopyModeCopyPrint.Equals("1"))
            {
                chkSaveAndPrint.Visible = true;
            }

            BindData();
        }

        /// <summary>
        ///    设置列宽
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void gridView1_DataSourceChanged(object sender, EventArgs e)
        {
            GridView gridView = this.winGridView1.gridView1;
            // Widths are set only once the view has both generated columns and rows. A rebind to
            // an empty list therefore leaves the widths as they are.
            if (gridView.Columns.Count > 0 && gridView.RowCount > 0)
            {
                SetGridColumWidth(gridView, "SaleNo", 130);
                SetGridColumWidth(gridView, "Type", 60);
                SetGridColumWidth(gridView, "CustomerName", 150);
                SetGridColumWidth(gridView, "CustomerDutyNo", 200);
                SetGridColumWidth(gridView, "CustomerInfo", 200);
                SetGridColumWidth(gridView, "CustomerBank", 100);
                SetGridColumWidth(gridView, "ExtendField3", 60);
                SetGridColumWidth(gridView, "ExtendField2", 60);
                SetGridColumWidth(gridView, "ExtendField5", 120);
                SetGridColumWidth(gridView, "Payee", 50);
                SetGridColumWidth(gridView, "Reviewer", 50);
            }
        }

        private void SetGridColumWidth(GridView gridView1, string columnName, int width)
        {
            // Looks the column up by its exact field name first and falls back to the upper-case
            // name. For example, "SaleNo" falls back to "SALENO". When neither column exists, the
            // call does nothing.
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

        //生成主键分组统计列
        private void CreateHeadSummary()
        {
            // The summary type depends on whether any rows are checked: none checked gives
            // built-in sums over all rows, and any checked gives Custom items.
            var checkedList = this.winGridView1.GetCheckedRows();

            GridView gridView1 = this.winGridView1.gridView1;
            if (gridView1 != null)
            {
                if (gridView1.Columns.Count > 0)
                {
                    // Clears the old group summaries so repeated calls after each rebind do not
                    // stack duplicates. Each column's Summary is cleared below for the same
                    // reason.
                    gridView1.GroupSummary.Clear();
                    // 六个选项
                    gridView1.OptionsView.ColumnAutoWidth = false;   // 默认是列自动宽度
                    gridView1.OptionsView.GroupFooterShowMode = GroupFooterShowMode.VisibleAlways;     //分组时 列脚显示方式
                    gridView1.OptionsView.ShowFooter = true;             // 默认是不显示列脚      
                    gridView1.OptionsView.ShowGroupedColumns = true;     // 默认不显示分组列
                    gridView1.OptionsView.ShowGroupPanel = false;        // 默认显示分组选项面板
                    // The footer under CustomerDutyNo totals ExtendField2, labelled as quantity
                    // with four decimals (N4). The footer under CustomerInfo totals ExtendField3,
                    // labelled as amount in currency format (C2).
                    GridColumn gcol = gridView1.Columns["CustomerDutyNo"];
                    gcol.Summary.Clear();
                    if (checkedList.Count == 0)
                    {

                        gcol.Summary.AddRange(new GridSummaryItem[] {
                        new GridColumnSummaryItem(SummaryItemType.Sum, "ExtendField2", "总数量：{0:N4}")});

                    }
                    else
                    {
                        // A Custom item computes nothing by itself. The view's custom-summary
                        // calculation decides the value, and the tags 2 and 3 tell the two items
                        // apart.
                        gcol.Summary.AddRange(new GridSummaryItem[] {
                        new GridColumnSummaryItem(SummaryItemType.Custom, "ExtendField2", "总数量：{0:N4}",2)});
                    }
                    GridColumn gcol1 = gridView1.Columns["CustomerInfo"];
                    gcol1.Summary.Clear();
                    if (checkedList.Count == 0)
                    {

                        gcol1.Summary.AddRange(new GridSummaryItem[] {
                        new GridColumnSummaryItem(SummaryItemType.Sum, "ExtendField3", "总金额：{0:C2}")});

                    }
                    else
                    {
                        gcol1.Summary.AddRange(new GridSummaryItem[] {
                        new GridColumnSummaryItem(SummaryItemType.Custom, "ExtendField3", "总金额：{0:C2}",3)});
                    }
                }
            }
        }



        //绑定数据
        void BindData()
        {
             
            // Builds a quoted, comma-separated IN list from the chosen IDs. For example,
            // ["A1","B'2"] becomes 'A1','B''2' once the trailing comma is trimmed.
            List<String> Billlist = main.Billlist;
            string ids = "";
            for (int i = 0; i < Billlist.Count(); i++)
            {
                ids += "'" + EscapeSqlValue(Billlist[i]) + "',";
            }
            ids = ids.TrimEnd(',');

            // btype is spliced into a CASE expression, so the Type column shows 普通发票 for 0, 专用发票
            // for 1 and 电子发票 for any other value.
            string displayColumns = "SaleNo,case  " + btype + " when 0 then '普通发票' when 1 then '专用发票' else '电子发票'end Type,CustomerName,CustomerDutyNo,CustomerInfo,CustomerBank,ExtendField2,ExtendField3,ExtendField5,Payee,Reviewer";
            winGridView1.DisplayColumns = displayColumns;
            winGridView1.ColumnNameAlias = BLLFactory<GarvoDex_Bill>.Instance.GetColumnNameAlias();


            string strWhere = string.Format(" ID in ({0})", ids);
            // Loads every chosen bill in one query.
            var billInfoList = BLLFactory<GarvoDex_Bill>.Instance.Find(strWhere);
            // Sorting by SaleNo fixes the order in which the grid shows the bills and CopyScreen
            // issues them.
            billInfoList = billInfoList.OrderBy(a => a.SaleNo).ToList();
            this.billInfoList = billInfoList;
            this.winGridView1.DataSource = billInfoList;
            // Runs after DataSource is set because the summary code looks up generated columns by
            // name and needs them to exist.
            CreateHeadSummary();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal; for
        /// example, O'Neil becomes O''Neil. A null input returns null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the live billInfoList reference, not a copy, so Count and Clear on the result
        /// act on the shared list.
        /// </summary>
        private List<GarvoDex.BillingAssistant.Entity.GarvoDex_BillInfo> listbillInfoList()
        {
            return billInfoList;
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmBill06));
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.winGridView1 = new WHC.Pager.WinControl.WinGridView();
            this.panel4 = new System.Windows.Forms.Panel();
            this.btnNext = new DevExpress.XtraEditors.SimpleButton();
            this.btnBack = new DevExpress.XtraEditors.SimpleButton();
            this.btnSend = new DevExpress.XtraEditors.SimpleButton();
            this.chkComfirmByOne = new System.Windows.Forms.CheckBox();
            this.chkSaveAndPrint = new System.Windows.Forms.CheckBox();
            this.chkSaveNoPrint = new System.Windows.Forms.CheckBox();
            this.groupBox4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.panel1);
            this.groupBox4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox4.Location = new System.Drawing.Point(0, 0);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(720, 484);
            this.groupBox4.TabIndex = 8;
            this.groupBox4.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.winGridView1);
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(3, 18);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(714, 460);
            this.panel1.TabIndex = 0;
            // 
            // winGridView1
            // 
            this.winGridView1.AppendedMenu = null;
            this.winGridView1.ColumnNameAlias = ((System.Collections.Generic.Dictionary<string, string>)(resources.GetObject("winGridView1.ColumnNameAlias")));
            this.winGridView1.DataSource = null;
            this.winGridView1.DisplayColumns = "";
            this.winGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.winGridView1.FixedColumns = null;
            this.winGridView1.Location = new System.Drawing.Point(0, 39);
            this.winGridView1.MinimumSize = new System.Drawing.Size(540, 0);
            this.winGridView1.Name = "winGridView1";
            this.winGridView1.PrintTitle = "";
            this.winGridView1.ShowAddMenu = true;
            this.winGridView1.ShowCheckBox = false;
            this.winGridView1.ShowDeleteMenu = true;
            this.winGridView1.ShowEditMenu = true;
            this.winGridView1.ShowExportButton = true;
            this.winGridView1.Size = new System.Drawing.Size(714, 421);
            this.winGridView1.TabIndex = 5;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.btnNext);
            this.panel4.Controls.Add(this.btnBack);
            this.panel4.Controls.Add(this.btnSend);
            this.panel4.Controls.Add(this.chkComfirmByOne);
            this.panel4.Controls.Add(this.chkSaveAndPrint);
            this.panel4.Controls.Add(this.chkSaveNoPrint);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(714, 39);
            this.panel4.TabIndex = 1;
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(534, 10);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 15;
            this.btnNext.Text = "下一张";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(630, 11);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(75, 23);
            this.btnBack.TabIndex = 5;
            this.btnBack.Text = "返回";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnSend
            // 
            this.btnSend.Location = new System.Drawing.Point(443, 10);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(75, 23);
            this.btnSend.TabIndex = 4;
            this.btnSend.Text = "开始传送";
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // chkComfirmByOne
            // 
            this.chkComfirmByOne.AutoSize = true;
            this.chkComfirmByOne.Location = new System.Drawing.Point(3, 13);
            this.chkComfirmByOne.Name = "chkComfirmByOne";
            this.chkComfirmByOne.Size = new System.Drawing.Size(74, 18);
            this.chkComfirmByOne.TabIndex = 2;
            this.chkComfirmByOne.Text = "逐张确认";
            // 
            // chkSaveAndPrint
            // 
            this.chkSaveAndPrint.AutoSize = true;
            this.chkSaveAndPrint.Location = new System.Drawing.Point(175, 13);
            this.chkSaveAndPrint.Name = "chkSaveAndPrint";
            this.chkSaveAndPrint.Size = new System.Drawing.Size(74, 18);
            this.chkSaveAndPrint.TabIndex = 1;
            this.chkSaveAndPrint.Text = "保存打印";
            // 
            // chkSaveNoPrint
            // 
            this.chkSaveNoPrint.AutoSize = true;
            this.chkSaveNoPrint.Location = new System.Drawing.Point(83, 13);
            this.chkSaveNoPrint.Name = "chkSaveNoPrint";
            this.chkSaveNoPrint.Size = new System.Drawing.Size(86, 18);
            this.chkSaveNoPrint.TabIndex = 0;
            this.chkSaveNoPrint.Text = "保存不打印";
            // 
            // FrmBill06
            // 
            this.ClientSize = new System.Drawing.Size(720, 484);
            this.Controls.Add(this.groupBox4);
            this.Name = "FrmBill06";
            this.Text = "批量开票";
            this.groupBox4.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.ResumeLayout(false);
        }

        //模拟传送
        private void btnSend_Click(object sender, EventArgs e)
        {
            GlobalParameter global = new PageGlobal().GetGlobalParameter();
            var checkedList = this.winGridView1.GetCheckedRows();
            // Checked rows only gate the start. The issuing works through billInfoList, which
            // holds every bound bill, checked or not.
            if (checkedList.Count < 1)
            {
                MessageDxUtil.ShowError("至少选择一张单据。");

            }
            else
            {
              
                // The task lets the click handler return at once. After a 60 ms pause it marshals
                // back through Invoke, so the Yes/No dialog and the call to btnNext_Click both run
                // on the window's thread.
                Task task = new Task(delegate ()
                {
                Thread.Sleep(60);
                    
                    this.Invoke(new Action(() =>
                    {
                        if (MessageBox.Show("为了保证开票稳定，请重新打开发票开具窗口,是否继续？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // All three branches make the same call, so the save-mode boxes change
                            // nothing here. btnNext_Click reads them again itself.
                            if (chkSaveNoPrint.Checked == true)
                            {
                                btnNext_Click(null, null);
                            }
                            else if (chkSaveAndPrint.Checked == true)
                            {
                                btnNext_Click(null, null);
                            }
                            else
                            {
                                this.btnNext_Click(null, null);
                            }

                        }

                    }));
                });
                task.Start();
               
            }
        }

        //返回
        private void btnBack_Click(object sender, EventArgs e)
        {
            // Closes this form and brings the parent main form back.
            this.Close();
            parentMain.Show();
        }

        //执行
        private void btnNext_Click(object sender, EventArgs e)
        {
            // A stop request left from an earlier run is settled before a new run starts: the
            // remaining count is reported, the pending list is emptied and RunState returns to 0.
            if (this.RunState == 2)
            {
                if (listbillInfoList().Count > 0)
                {
                    // ServiceNotification displays the box on the active desktop even without an
                    // owner window.
                    MessageBox.Show("终止执行，剩余待开发票" + listbillInfoList().Count + "张", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                }
                listbillInfoList().Clear();
                RunState = 0;
            }

            // Disabled while a run is in progress. The button is turned back on only when a single
            // issue leaves bills waiting.
            this.btnNext.Enabled = false;
            Task task = new Task(delegate ()
            {
                // A checked "confirm one by one" box passes 1, so CopyScreen issues only the first
                // bill. Otherwise 2 is passed and CopyScreen loops until the list is empty.
                int number = chkComfirmByOne.Checked ? 1 : 2;
                string saveMode = "";
                bool flag = false;
                // Save-No-Print wins when both boxes are checked. When neither is checked,
                // saveMode stays empty, which also changes how CopyScreen removes issued bills.
                if (chkSaveNoPrint.Checked == true)
                {
                    saveMode = "SaveNotPrint";
                }
                else if (chkSaveAndPrint.Checked == true)
                {
                    saveMode = "SaveAndPrint";
                }
                // CopyScreen returns -1 on a failed issue, 0 on a stop request seen in the loop,
                // and 1 on success. Only -1 takes the else branch.
                int ican_copy = CopyScreen(number, saveMode);
                if (ican_copy != -1)
                {
                    // An empty grid means every bill has been issued, so the run ends with
                    // RunState 0.
                    if (this.winGridView1.GridView1.RowCount == 0)
                    {
                        // The message box is shown on the window's thread, through Invoke.
                        this.Invoke(new Action(() => MessageBox.Show("执行完毕", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification)));
                        RunState = 0;
                    }
                    else
                    {
                        // If no stop request arrived, the Next button is re-enabled and RunState 3
                        // marks that bills are still waiting. If one did, the remaining count is
                        // reported and the run is reset.
                        if (this.RunState != 2)
                        {
                            this.Invoke(new Action(() =>
                            {
                                this.btnNext.Enabled = true;
                                this.RunState = 3;
                            }));
                        }
                        else
                        {
                            this.Invoke(new Action(() => MessageBox.Show("终止执行，剩余待开发票" + this.winGridView1.GridView1.RowCount + "张", "提示", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification)));
                            RunState = 0;
                        }
                    }

                    // Rebinds the grid to the shrunken list so issued bills disappear. This also
                    // raises DataSourceChanged again, which reapplies the column widths, and the
                    // summaries are then rebuilt.
                    this.winGridView1.DataSource = this.billInfoList;

                    CreateHeadSummary();
                }
                else
                {
                    // Failure ends the run without re-enabling the Next button.
                    RunState = 0;
                }
            });
            task.Start();
        }

        //拷屏
        private int CopyScreen(int number, string saveMode)
        {
            GlobalParameter global = new PageGlobal().GetGlobalParameter();

            string invoiceNo = string.Empty, invoiceCode = string.Empty;
            bool haveSucceed = false;
            InvTitle invTitle = new InvTitle();
            List<InvDetail> invDetailList = new List<InvDetail>();
            int result = 0;
            bool flag = false;

            // flag is passed to each issuing helper as its print request. It is true only for
            // SaveAndPrint.
            if (saveMode == "SaveAndPrint")
            {
                flag = true;
            }
            // Any number other than 1 runs the batch loop, and 1 issues only billInfoList[0].
            if (number != 1)
            {
                do
                {
                    // The stop request is checked once per pass of the outer loop, so a pass
                    // already under way finishes its bills first.
                    if (this.RunState == 2)
                    {
                        result = 0;
                        return result;
                    }

                    // The control object drives the manual-input path. Note that the other issuing
                    // helpers also run inside this null check.
                    var ucPosTherdParty = FrmBill01.GetControl();
                    if (ucPosTherdParty != null)
                    {
                        for (int index = 0; index < this.billInfoList.Count; index++)
                        {
                            // Loads the bill's detail lines in SortV order and drops every line
                            // whose ExtendField5 is "1", so only the remaining lines are passed to
                            // the issuing helpers.
                            string strWhere = string.Format(" BillID='{0}'", EscapeSqlValue(this.billInfoList[index].ID));
                            string orderby = "order by SortV asc";

                            var billRelationInfoList = BLLFactory<GarvoDex_BillRelation>.Instance.Find(strWhere, orderby);
                            int flag2 = 0;
                            billRelationInfoList = billRelationInfoList.Where(o => o.ExtendField5 != "1").ToList();

                            // The helper is chosen by three settings: which marker string
                            // SystemType contains, whether SystemVersion is "2.0", and whether
                            // CopyScrennType is "0". Each combination calls a different FrmBill01
                            // issuing method.
                            if (global.SystemType.Contains("航天"))
                            {
                                if (global.SystemVersion == "2.0")
                                {
                                    if (global.CopyScrennType == "0")
                                    {
                                        haveSucceed = FrmBill01.AisinoKp(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                                    }
                                    else
                                    {
                                        haveSucceed = false;
                                        // With CopyScrennType other than "0" on version 2.0, the
                                        // invoice is built here from the title and detail list.
                                        // haveSucceed is reset first so that a failed connection
                                        // leaves it false.
                                        bool connectSuccess = FrmBill01.GetinvDetailList(this.btype, this.billInfoList[index], out invTitle, out invDetailList);
                                        if (connectSuccess)
                                        {


                                            if (this.btype != 2)
                                            {
                                                // The pre-print XML is written to
                                                // PrePrintInvoice.xml under the application root
                                                // before input starts. Bill type 2 gets the
                                                // electronic-invoice layout, and every other type
                                                // gets the normal one.
                                                FrmBill01.exportNormalFP(RunnerParam.AppRoot + "PrePrintInvoice.xml", this.billInfoList[index], global, this.billInfoList[index].ID, this.btype);
                                            }
                                            else
                                            {
                                                FrmBill01.exportDZFP(RunnerParam.AppRoot + "PrePrintInvoice.xml", this.billInfoList[index], global, this.billInfoList[index].ID);
                                            }

                                            ucPosTherdParty.InitTaxCtrl();
                                            // result is still 0 here, so PrepareInput always
                                            // receives 1. A failed preparation only shows an
                                            // error; input still goes ahead.
                                            if (!ucPosTherdParty.PrepareInput(result + 1, invTitle, invDetailList))
                                            {
                                                MessageDxUtil.ShowError("发票录入预备未成功。");
                                            }


                                            ucPosTherdParty.InputInvoice(invTitle, invDetailList);
                                            // Success on this path means the control filled in
                                            // InvoiceNo. With flag set the invoice is printed;
                                            // otherwise the code and number are shown to the user.
                                            invoiceCode = invTitle.InvoiceNo; invoiceNo = invTitle.InvoiceCode; haveSucceed = !string.IsNullOrEmpty(invoiceCode);

                                            if (flag)
                                            {
                                                ucPosTherdParty.PrintInvoice(invTitle);
                                            }
                                            else
                                            {
                                                MessageDxUtil.ShowTips("发票录入结束。发票代码：" + invTitle.InvoiceCode + " 发票号码：" + invTitle.InvoiceNo);
                                            }

                                        }


                                    }


                                }
                                else
                                {

                                    if (global.CopyScrennType == "0")
                                    {
                                        haveSucceed = FrmBill01.AisinoKp2(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                                    }
                                    else
                                    {
                                        haveSucceed = FrmBill01.AisinoKp3(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                                    }
                                }
                            }
                            else if (global.SystemType.Contains("百旺"))
                            {

                                if (global.CopyScrennType == "0")
                                {
                                    haveSucceed = FrmBill01.BaiWangKp2(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                                }
                                else
                                {
                                    haveSucceed = FrmBill01.BaiWangKp3(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                                }
                            }
                            else
                            {
                                if (global.CopyScrennType == "0")
                                {
                                    haveSucceed = FrmBill01.BaiWangKpUkey(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                                }
                                else
                                {
                                    haveSucceed = FrmBill01.BaiWangKpUkey3(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                                }
                            }

                            // The bill is reloaded by ID so the entity update below starts from
                            // its stored state.
                            if (haveSucceed)
                            {
                                var text = this.billInfoList[index].ID;

                                string item = text;
                                var bill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(item);
                                string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                // Marks the bill as issued (Status 2). The issuing calls above take their out values
                                // crossed (out invoiceNo, out invoiceCode), so invoiceCode holds the number: ExtendField6
                                // gets the invoice number (开票号码), ExtendField7 the code (开票代码), ExtendField8 the local
                                // issue time, and ExtendField11 the database server's time in
                                // style 120 (yyyy-mm-dd hh:mi:ss).
                                string cmdText = string.Format("Update GarvoDex_Bill set Status=2,ExtendField6='{1}',ExtendField7='{2}',ExtendField8='{3}' ,ExtendField11=CONVERT(varchar,GETDATE(),120)   where id='{0}'", EscapeSqlValue(item), EscapeSqlValue(invoiceCode), EscapeSqlValue(invoiceNo), now);
                                DBUtil DButil = new DBUtil();
                                KptSearchIDUntil kptSearchIDUntil = new KptSearchIDUntil();
                                // Write-back happens only when FlagReWriteGJP is "1" and SQLF1_1
                                // is set. Every related bill found by SaleNo whose ExtendField4 is
                                // empty gets the same invoice numbers and issue time.
                                if (global.FlagReWriteGJP == "1" && !string.IsNullOrEmpty(Portal.gc.AccounBook.SQLF1_1))
                                {
                                    List<GarvoDex.BillingAssistant.Entity.GarvoDex_BillInfo> relateIDRun = kptSearchIDUntil.getRelateIDBySaleNoForFront(bill.SaleNo);
                                     var list = relateIDRun.Where(o => o.ExtendField4 == "").ToList();
                                    foreach (var item2 in list)
                                    {
                                        DButil.ReWriteGjp(item2.SaleNo, invoiceCode, invoiceNo, now, this.btype.ToString());
                                    }
                                }
                                // The bill's Type is updated to the name for btype. The raw SQL
                                // update runs after the entity update, so its Status and invoice
                                // fields are the last values written.
                                bill.Type = FrmBill01.BillTypeName(this.btype);
                                BLLFactory<GarvoDex_Bill>.Instance.Update(bill, item);
                                BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, cmdText);

                            }
                            else
                            {
                                MessageDxUtil.ShowTips("发票录入失败。" + "");
                            }

                            // The first failure ends the whole batch with -1. Bills after it are
                            // left untouched in the list.
                            if (!haveSucceed)
                            {
                                result = -1;
                                return result;
                            }
                            // With a save mode set, the bill is removed on the window's thread
                            // through Invoke. With no save mode, it is removed directly on the
                            // worker thread.
                            if (saveMode == "SaveNotPrint" || saveMode == "SaveAndPrint")
                            {
                                this.Invoke(new Action(() => this.billInfoList.Remove(this.billInfoList[index])));
                            }
                            else
                            {
                                this.billInfoList.Remove(this.billInfoList[index]);
                            }
                        }
                    }
                }
                while (this.listbillInfoList().Count > 0);
                // Reached only when the do-while has emptied billInfoList.
                result = 1;
            }
            else
            {
                // Single-issue path: always takes billInfoList[0], the lowest SaleNo still
                // waiting, and runs the same helper selection and database updates as the batch
                // loop.
                GarvoDex.KP.IControl myControl = FrmBill01.GetControl();
                if (myControl != null)
                {
                    // The index stays 0 because the issued bill is removed afterwards, so the next
                    // click's bill moves into slot 0.
                    int index = 0;
                    string strWhere = string.Format(" BillID='{0}'", EscapeSqlValue(this.billInfoList[index].ID));
                    string orderby = "order by SortV asc";

                    var billRelationInfoList = BLLFactory<GarvoDex_BillRelation>.Instance.Find(strWhere, orderby);
                    int flag2 = 0;
                   
                    billRelationInfoList = billRelationInfoList.Where(o => o.ExtendField5 != "1").ToList();

                    if (global.SystemType.Contains("航天"))
                    {
                        if (global.SystemVersion == "2.0")
                        {
                            if (global.CopyScrennType == "0")
                            {
                                haveSucceed = FrmBill01.AisinoKp(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                            }
                            else
                            {
                                bool connectSuccess = FrmBill01.GetinvDetailList(this.btype, this.billInfoList[index], out invTitle, out invDetailList);
                                if (connectSuccess)
                                {


                                    if (this.btype != 2)
                                    {
                                        FrmBill01.exportNormalFP(RunnerParam.AppRoot + "PrePrintInvoice.xml", this.billInfoList[index], global, this.billInfoList[index].ID, this.btype);
                                    }
                                    else
                                    {
                                        FrmBill01.exportDZFP(RunnerParam.AppRoot + "PrePrintInvoice.xml", this.billInfoList[index], global, this.billInfoList[index].ID);
                                    }

                                    myControl.InitTaxCtrl();
                                    if (!myControl.PrepareInput(result + 1, invTitle, invDetailList))
                                    {
                                        MessageDxUtil.ShowError("发票录入预备未成功。");
                                    }


                                    myControl.InputInvoice(invTitle, invDetailList);
                                    invoiceCode = invTitle.InvoiceNo; invoiceNo = invTitle.InvoiceCode; haveSucceed = !string.IsNullOrEmpty(invoiceCode);

                                    if (flag)
                                    {
                                        myControl.PrintInvoice(invTitle);
                                    }
                                    else
                                    {
                                        MessageDxUtil.ShowTips("发票录入结束。发票代码：" + invTitle.InvoiceCode + " 发票号码：" + invTitle.InvoiceNo);
                                    }

                                }


                            }


                        }
                        else
                        {
                            if (global.CopyScrennType == "0")
                            {
                                haveSucceed = FrmBill01.AisinoKp2(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                            }
                            else
                            {
                                haveSucceed = FrmBill01.AisinoKp3(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                            }
                        }


                    }
                    else if (global.SystemType.Contains("百旺"))
                    {
                        if (global.CopyScrennType == "0")
                        {
                            haveSucceed = FrmBill01.BaiWangKp2(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                        }
                        else
                        {
                            haveSucceed = FrmBill01.BaiWangKp3(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                        }
                    }
                    else
                    {
                        if (global.CopyScrennType == "0")
                        {
                            haveSucceed = FrmBill01.BaiWangKpUkey(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                        }
                        else
                        {
                            haveSucceed = FrmBill01.BaiWangKpUkey3(this.btype, this.billInfoList[index], billRelationInfoList, flag, out invoiceNo, out invoiceCode);
                        }

                    }

                    if (haveSucceed)
                    {
                        var text = this.billInfoList[index].ID;

                        string item = text;
                        var bill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(item);
                        string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        string cmdText = string.Format("Update GarvoDex_Bill set Status=2,ExtendField6='{1}',ExtendField7='{2}',ExtendField8='{3}' ,ExtendField11=CONVERT(varchar,GETDATE(),120)   where id='{0}'", EscapeSqlValue(item), EscapeSqlValue(invoiceCode), EscapeSqlValue(invoiceNo), now);
                        DBUtil DButil = new DBUtil();
                        KptSearchIDUntil kptSearchIDUntil = new KptSearchIDUntil();
                        if (global.FlagReWriteGJP == "1" && !string.IsNullOrEmpty(Portal.gc.AccounBook.SQLF1_1))
                        {
                            //轧差单，查找其关联票
                            List<GarvoDex.BillingAssistant.Entity.GarvoDex_BillInfo> relateIDRun = kptSearchIDUntil.getRelateIDBySaleNoForFront(bill.SaleNo);
                             // A null result from the related-bill lookup leaves list null rather
                             // than an empty list.
                             var list = ((relateIDRun == null) ? null : (from o in relateIDRun
                                                                   where  o.ExtendField4 ==""
                             select o).ToList<GarvoDex_BillInfo>());
                            foreach (var item2 in list)
                            {
                                DButil.ReWriteGjp(item2.SaleNo, invoiceCode, invoiceNo, now, this.btype.ToString());
                            }
                        }

                        bill.Type = FrmBill01.BillTypeName(this.btype);
                        BLLFactory<GarvoDex_Bill>.Instance.Update(bill, item);
                        BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, cmdText);

                    }
                    else
                    {
                        MessageDxUtil.ShowTips("发票录入失败。" + "");
                    }


                    // Only a successful issue removes the bill and returns 1. On failure the bill
                    // stays at the head of the list and -1 is returned.
                    if (!haveSucceed)
                    {
                        result = -1;
                    }
                    else
                    {
                        if (saveMode == "SaveNotPrint" || saveMode == "SaveAndPrint")
                        {
                            this.Invoke(new Action(() => this.billInfoList.Remove(this.billInfoList[index])));
                        }
                        else
                        {
                            this.billInfoList.Remove(this.billInfoList[index]);
                        }

                        result = 1;
                    }
                }

            }
            // result keeps its initial 0 only when GetControl returned null on the single-issue
            // path.
            return result;
        }
    }
}

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    partial class FrmBill01
    {
        private System.Windows.Forms.ContextMenuStrip rateMenu;
        private System.Windows.Forms.ToolStripMenuItem 普票调整ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 专票调整ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 按行数和限额拆分ToolStripMenuItem;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton7 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton8 = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripButton6 = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton9 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton14 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton10 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton11 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton15 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton12 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton16 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton17 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton18 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton19 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton20 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton21 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton13 = new System.Windows.Forms.ToolStripButton();
            this.按行数和限额拆分ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.按商品行数拆分ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.按发票限额拆分ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.按税率拆分订单ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.按成品油拆分ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.按所选明细拆分ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.自由拆分ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.导出XML文件ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.导出Excel文件ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.导出XML文件ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.导出Excel文件ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.导出XML文件ToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.导出Excel文件ToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.普票调整ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.专票调整ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.winGridView1 = new WHC.Pager.WinControl.WinGridView();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.winGridView2 = new WHC.Pager.WinControl.WinGridView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtInvoiceAmount = new System.Windows.Forms.TextBox();
            this.BalanceSharing = new DevExpress.XtraEditors.DropDownButton();
            this.dropDownBtnDelete = new DevExpress.XtraEditors.DropDownButton();
            this.dropDownButton1 = new DevExpress.XtraEditors.DropDownButton();
            this.label2 = new System.Windows.Forms.Label();
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.btnBatch = new DevExpress.XtraEditors.SimpleButton();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.QuantitySharing = new DevExpress.XtraBars.BarButtonItem();
            this.NumberSharing = new DevExpress.XtraBars.BarButtonItem();
            this.DesTotalSharing = new DevExpress.XtraBars.BarButtonItem();
            this.DeleteHold = new DevExpress.XtraBars.BarButtonItem();
            this.DeleteDirectly = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem1 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem2 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem3 = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItem4 = new DevExpress.XtraBars.BarButtonItem();
            this.popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
            this.popupMenu2 = new DevExpress.XtraBars.PopupMenu(this.components);
            this.winRTLiveTileManager1 = new DevExpress.XtraBars.WinRTLiveTiles.WinRTLiveTileManager(this.components);
            this.UpRmenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.DownRmenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.rateMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.保存列配置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.保存列配置ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.splitContainerControl1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu2)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.toolStrip1);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(1000, 53);
            this.panelControl1.TabIndex = 2;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripSeparator1,
            this.toolStripButton3,
            this.toolStripSeparator2,
            this.toolStripButton7,
            this.toolStripSeparator4,
            this.toolStripButton8,
            this.toolStripSeparator3,
            this.toolStripButton5,
            this.toolStripSeparator5,
            this.toolStripButton2,
            this.toolStripButton6,
            this.toolStripButton4,
            this.toolStripSeparator6,
            this.toolStripButton9,
            this.toolStripButton14,
            this.toolStripButton10,
            this.toolStripSeparator7,
            this.toolStripButton11,
            this.toolStripButton15,
            this.toolStripButton12,
            this.toolStripSeparator8,
            this.toolStripButton16,
            this.toolStripButton17,
            this.toolStripButton18,
            this.toolStripButton19,
            this.toolStripButton20,
            this.toolStripButton21,
            this.toolStripSeparator9,
            this.toolStripButton13});
            this.toolStrip1.Location = new System.Drawing.Point(2, 2);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(996, 49);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(40, 46);
            this.toolStripButton1.Text = "刷新";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 49);
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Size = new System.Drawing.Size(40, 46);
            this.toolStripButton3.Text = "查询";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 49);
            // 
            // toolStripButton7
            // 
            this.toolStripButton7.Name = "toolStripButton7";
            this.toolStripButton7.Size = new System.Drawing.Size(40, 46);
            this.toolStripButton7.Text = "合并";
            this.toolStripButton7.Click += new System.EventHandler(this.toolStripButton7_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 49);
            // 
            // toolStripButton8
            // 
            this.toolStripButton8.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.按行数和限额拆分ToolStripMenuItem,
            this.按商品行数拆分ToolStripMenuItem,
            this.按发票限额拆分ToolStripMenuItem,
            this.按税率拆分订单ToolStripMenuItem,
            this.按成品油拆分ToolStripMenuItem,
            this.按所选明细拆分ToolStripMenuItem,
            this.自由拆分ToolStripMenuItem});
            this.toolStripButton8.Name = "toolStripButton8";
            this.toolStripButton8.Size = new System.Drawing.Size(40, 46);
            this.toolStripButton8.Text = "拆分";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 49);
            // 
            // toolStripButton5
            // 
            this.toolStripButton5.Name = "toolStripButton5";
            this.toolStripButton5.Size = new System.Drawing.Size(40, 46);
            this.toolStripButton5.Text = "删除";
            this.toolStripButton5.Click += new System.EventHandler(this.toolStripButton5_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 49);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.导出XML文件ToolStripMenuItem,
            this.导出Excel文件ToolStripMenuItem});
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(68, 46);
            this.toolStripButton2.Text = "普票导出";
            // 
            // toolStripButton6
            // 
            this.toolStripButton6.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.导出XML文件ToolStripMenuItem1,
            this.导出Excel文件ToolStripMenuItem1});
            this.toolStripButton6.Name = "toolStripButton6";
            this.toolStripButton6.Size = new System.Drawing.Size(68, 46);
            this.toolStripButton6.Text = "专票导出";
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.导出XML文件ToolStripMenuItem2,
            this.导出Excel文件ToolStripMenuItem2});
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Size = new System.Drawing.Size(68, 46);
            this.toolStripButton4.Text = "电票导出";
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 49);
            // 
            // toolStripButton9
            // 
            this.toolStripButton9.Name = "toolStripButton9";
            this.toolStripButton9.Size = new System.Drawing.Size(68, 46);
            this.toolStripButton9.Text = "普票拷屏";
            this.toolStripButton9.Click += new System.EventHandler(this.toolStripButton9_Click);
            // 
            // toolStripButton14
            // 
            this.toolStripButton14.Name = "toolStripButton14";
            this.toolStripButton14.Size = new System.Drawing.Size(68, 46);
            this.toolStripButton14.Text = "专票拷屏";
            this.toolStripButton14.Click += new System.EventHandler(this.toolStripButton14_Click);
            // 
            // toolStripButton10
            // 
            this.toolStripButton10.Name = "toolStripButton10";
            this.toolStripButton10.Size = new System.Drawing.Size(68, 46);
            this.toolStripButton10.Text = "电票拷屏";
            this.toolStripButton10.Click += new System.EventHandler(this.toolStripButton10_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(6, 49);
            // 
            // toolStripButton11
            // 
            this.toolStripButton11.Name = "toolStripButton11";
            this.toolStripButton11.Size = new System.Drawing.Size(68, 46);
            this.toolStripButton11.Text = "普票打印";
            this.toolStripButton11.Click += new System.EventHandler(this.toolStripButton11_Click);
            // 
            // toolStripButton15
            // 
            this.toolStripButton15.Name = "toolStripButton15";
            this.toolStripButton15.Size = new System.Drawing.Size(68, 46);
            this.toolStripButton15.Text = "专票打印";
            this.toolStripButton15.Click += new System.EventHandler(this.toolStripButton15_Click);
            // 
            // toolStripButton12
            // 
            this.toolStripButton12.Name = "toolStripButton12";
            this.toolStripButton12.Size = new System.Drawing.Size(68, 46);
            this.toolStripButton12.Text = "电票打印";
            this.toolStripButton12.Click += new System.EventHandler(this.toolStripButton12_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(6, 49);
            // 
            // toolStripButton16
            // 
            this.toolStripButton16.Name = "toolStripButton16";
            this.toolStripButton16.Size = new System.Drawing.Size(68, 46);
            this.toolStripButton16.Text = "数电开票";
            // 
            // toolStripButton17
            // 
            this.toolStripButton17.Name = "toolStripButton17";
            this.toolStripButton17.Size = new System.Drawing.Size(68, 46);
            this.toolStripButton17.Text = "数电导出";
            // 
            // toolStripButton18
            // 
            this.toolStripButton18.Name = "toolStripButton18";
            this.toolStripButton18.Size = new System.Drawing.Size(82, 46);
            this.toolStripButton18.Text = "凯盈云普票";
            this.toolStripButton18.Click += new System.EventHandler(this.toolStripButton18_Click);
            // 
            // toolStripButton19
            // 
            this.toolStripButton19.Name = "toolStripButton19";
            this.toolStripButton19.Size = new System.Drawing.Size(82, 46);
            this.toolStripButton19.Text = "凯盈云专票";
            this.toolStripButton19.Click += new System.EventHandler(this.toolStripButton19_Click);
            // 
            // toolStripButton20
            // 
            this.toolStripButton20.Name = "toolStripButton20";
            this.toolStripButton20.Size = new System.Drawing.Size(82, 46);
            this.toolStripButton20.Text = "凯盈云电票";
            this.toolStripButton20.Click += new System.EventHandler(this.toolStripButton20_Click);
            // 
            // toolStripButton21
            // 
            this.toolStripButton21.Name = "toolStripButton21";
            this.toolStripButton21.Size = new System.Drawing.Size(68, 46);
            this.toolStripButton21.Text = "开票结果";
            this.toolStripButton21.Click += new System.EventHandler(this.toolStripButton21_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(6, 49);
            // 
            // toolStripButton13
            // 
            this.toolStripButton13.Name = "toolStripButton13";
            this.toolStripButton13.Size = new System.Drawing.Size(68, 46);
            this.toolStripButton13.Text = "导出单据";
            this.toolStripButton13.Click += new System.EventHandler(this.toolStripButton13_Click);
            // 
            // 按行数和限额拆分ToolStripMenuItem
            // 
            this.按行数和限额拆分ToolStripMenuItem.Name = "按行数和限额拆分ToolStripMenuItem";
            this.按行数和限额拆分ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.按行数和限额拆分ToolStripMenuItem.Text = "按行数和限额拆分";
            this.按行数和限额拆分ToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton8_Click);
            // 
            // 按商品行数拆分ToolStripMenuItem
            // 
            this.按商品行数拆分ToolStripMenuItem.Name = "按商品行数拆分ToolStripMenuItem";
            this.按商品行数拆分ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.按商品行数拆分ToolStripMenuItem.Text = "按商品行数拆分";
            this.按商品行数拆分ToolStripMenuItem.Click += new System.EventHandler(this.ToolStripMenuItem1_Click);
            // 
            // 按发票限额拆分ToolStripMenuItem
            // 
            this.按发票限额拆分ToolStripMenuItem.Name = "按发票限额拆分ToolStripMenuItem";
            this.按发票限额拆分ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.按发票限额拆分ToolStripMenuItem.Text = "按发票限额拆分";
            this.按发票限额拆分ToolStripMenuItem.Click += new System.EventHandler(this.ToolStripMenuItem2_Click);
            // 
            // 按税率拆分订单ToolStripMenuItem
            // 
            this.按税率拆分订单ToolStripMenuItem.Name = "按税率拆分订单ToolStripMenuItem";
            this.按税率拆分订单ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.按税率拆分订单ToolStripMenuItem.Text = "按税率拆分订单";
            this.按税率拆分订单ToolStripMenuItem.Click += new System.EventHandler(this.按税率拆分订单ToolStripMenuItem_Click);
            // 
            // 按成品油拆分ToolStripMenuItem
            // 
            this.按成品油拆分ToolStripMenuItem.Name = "按成品油拆分ToolStripMenuItem";
            this.按成品油拆分ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.按成品油拆分ToolStripMenuItem.Text = "按成品油拆分";
            this.按成品油拆分ToolStripMenuItem.Click += new System.EventHandler(this.按成品油拆分ToolStripMenuItem_Click);
            // 
            // 按所选明细拆分ToolStripMenuItem
            // 
            this.按所选明细拆分ToolStripMenuItem.Name = "按所选明细拆分ToolStripMenuItem";
            this.按所选明细拆分ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.按所选明细拆分ToolStripMenuItem.Text = "按所选明细拆分";
            this.按所选明细拆分ToolStripMenuItem.Click += new System.EventHandler(this.按所选明细拆分ToolStripMenuItem_Click);
            // 
            // 自由拆分ToolStripMenuItem
            // 
            this.自由拆分ToolStripMenuItem.Name = "自由拆分ToolStripMenuItem";
            this.自由拆分ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.自由拆分ToolStripMenuItem.Text = "自由拆分";
            this.自由拆分ToolStripMenuItem.Click += new System.EventHandler(this.自由拆分ToolStripMenuItem_Click);
            // 
            // 导出XML文件ToolStripMenuItem
            // 
            this.导出XML文件ToolStripMenuItem.Name = "导出XML文件ToolStripMenuItem";
            this.导出XML文件ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.导出XML文件ToolStripMenuItem.Text = "导出XML文件";
            this.导出XML文件ToolStripMenuItem.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // 导出Excel文件ToolStripMenuItem
            // 
            this.导出Excel文件ToolStripMenuItem.Name = "导出Excel文件ToolStripMenuItem";
            this.导出Excel文件ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.导出Excel文件ToolStripMenuItem.Text = "导出Excel文件";
            this.导出Excel文件ToolStripMenuItem.Click += new System.EventHandler(this.导出Excel文件ToolStripMenuItem_Click);
            // 
            // 导出XML文件ToolStripMenuItem1
            // 
            this.导出XML文件ToolStripMenuItem1.Name = "导出XML文件ToolStripMenuItem1";
            this.导出XML文件ToolStripMenuItem1.Size = new System.Drawing.Size(160, 22);
            this.导出XML文件ToolStripMenuItem1.Text = "导出XML文件";
            this.导出XML文件ToolStripMenuItem1.Click += new System.EventHandler(this.toolStripButton6_Click);
            // 
            // 导出Excel文件ToolStripMenuItem1
            // 
            this.导出Excel文件ToolStripMenuItem1.Name = "导出Excel文件ToolStripMenuItem1";
            this.导出Excel文件ToolStripMenuItem1.Size = new System.Drawing.Size(160, 22);
            this.导出Excel文件ToolStripMenuItem1.Text = "导出Excel文件";
            this.导出Excel文件ToolStripMenuItem1.Click += new System.EventHandler(this.导出Excel文件ToolStripMenuItem1_Click);
            // 
            // 导出XML文件ToolStripMenuItem2
            // 
            this.导出XML文件ToolStripMenuItem2.Name = "导出XML文件ToolStripMenuItem2";
            this.导出XML文件ToolStripMenuItem2.Size = new System.Drawing.Size(160, 22);
            this.导出XML文件ToolStripMenuItem2.Text = "导出XML文件";
            this.导出XML文件ToolStripMenuItem2.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // 导出Excel文件ToolStripMenuItem2
            // 
            this.导出Excel文件ToolStripMenuItem2.Name = "导出Excel文件ToolStripMenuItem2";
            this.导出Excel文件ToolStripMenuItem2.Size = new System.Drawing.Size(160, 22);
            this.导出Excel文件ToolStripMenuItem2.Text = "导出Excel文件";
            this.导出Excel文件ToolStripMenuItem2.Click += new System.EventHandler(this.导出Excel文件ToolStripMenuItem2_Click);
            // 
            // 普票调整ToolStripMenuItem
            // 
            this.普票调整ToolStripMenuItem.Name = "普票调整ToolStripMenuItem";
            this.普票调整ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.普票调整ToolStripMenuItem.Text = "普票调整";
            this.普票调整ToolStripMenuItem.Click += new System.EventHandler(this.普票调整ToolStripMenuItem_Click);
            // 
            // 专票调整ToolStripMenuItem
            // 
            this.专票调整ToolStripMenuItem.Name = "专票调整ToolStripMenuItem";
            this.专票调整ToolStripMenuItem.Size = new System.Drawing.Size(160, 22);
            this.专票调整ToolStripMenuItem.Text = "专票调整";
            this.专票调整ToolStripMenuItem.Click += new System.EventHandler(this.专票调整ToolStripMenuItem_Click);
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Horizontal = false;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 53);
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.groupBox3);
            this.splitContainerControl1.Panel2.Controls.Add(this.groupBox4);
            this.splitContainerControl1.Size = new System.Drawing.Size(1000, 547);
            this.splitContainerControl1.SplitterPosition = 246;
            this.splitContainerControl1.TabIndex = 3;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.winGridView1);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(1000, 246);
            this.groupBox3.TabIndex = 0;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "待处理单据";
            // 
            // winGridView1
            // 
            this.winGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.winGridView1.Name = "winGridView1";
            this.winGridView1.PrintTitle = "";
            this.winGridView1.ShowAddMenu = false;
            this.winGridView1.ShowDeleteMenu = false;
            this.winGridView1.ShowEditMenu = true;
            this.winGridView1.ShowExportButton = true;
            this.winGridView1.TabIndex = 0;
            this.winGridView1.OnCheckBoxSelectionChanged += new WHC.Pager.WinControl.SelectionChangedEventHandler(this.winGridView1_OnCheckBoxSelectionChanged);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.panel1);
            this.groupBox4.Controls.Add(this.panel2);
            this.groupBox4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(1000, 296);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "单据明细";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.winGridView2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(994, 240);
            this.panel1.TabIndex = 0;
            // 
            // winGridView2
            // 
            this.winGridView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.winGridView2.Name = "winGridView2";
            this.winGridView2.PrintTitle = "";
            this.winGridView2.ShowAddMenu = false;
            this.winGridView2.ShowDeleteMenu = false;
            this.winGridView2.ShowEditMenu = true;
            this.winGridView2.ShowExportButton = true;
            this.winGridView2.TabIndex = 0;
            this.winGridView2.OnCheckBoxSelectionChanged += new WHC.Pager.WinControl.SelectionChangedEventHandler(this.winGridView2_OnCheckBoxSelectionChanged);
            this.winGridView2.gridView1.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView2_FocusedRowChanged);
            this.winGridView1.gridView1.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.gridView1_RowCellStyle);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.groupBox1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(994, 35);
            this.panel2.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.txtInvoiceAmount);
            this.groupBox1.Controls.Add(this.BalanceSharing);
            this.groupBox1.Controls.Add(this.dropDownBtnDelete);
            this.groupBox1.Controls.Add(this.dropDownButton1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 12);
            this.label1.Name = "label1";
            this.label1.Text = "开票金额：";
            // 
            // txtInvoiceAmount
            // 
            this.txtInvoiceAmount.Location = new System.Drawing.Point(80, 8);
            this.txtInvoiceAmount.Name = "txtInvoiceAmount";
            this.txtInvoiceAmount.Size = new System.Drawing.Size(120, 22);
            this.txtInvoiceAmount.TabIndex = 0;
            // 
            // BalanceSharing
            // 
            this.BalanceSharing.DropDownControl = this.popupMenu1;
            this.BalanceSharing.ActAsDropDown = true;
            this.BalanceSharing.Location = new System.Drawing.Point(210, 7);
            this.BalanceSharing.Name = "BalanceSharing";
            this.BalanceSharing.Size = new System.Drawing.Size(100, 24);
            this.BalanceSharing.TabIndex = 1;
            this.BalanceSharing.Text = "金额分摊";
            // 
            // dropDownBtnDelete
            // 
            this.dropDownBtnDelete.DropDownControl = this.popupMenu2;
            this.dropDownBtnDelete.ActAsDropDown = true;
            this.dropDownBtnDelete.Location = new System.Drawing.Point(320, 7);
            this.dropDownBtnDelete.Name = "dropDownBtnDelete";
            this.dropDownBtnDelete.Size = new System.Drawing.Size(100, 24);
            this.dropDownBtnDelete.TabIndex = 2;
            this.dropDownBtnDelete.Text = "删除明细";
            // 
            // dropDownButton1
            // 
            this.dropDownButton1.Location = new System.Drawing.Point(430, 7);
            this.dropDownButton1.Name = "dropDownButton1";
            this.dropDownButton1.Size = new System.Drawing.Size(100, 24);
            this.dropDownButton1.TabIndex = 3;
            this.dropDownButton1.Text = "税率调整";
            this.dropDownButton1.Click += new System.EventHandler(this.dropDownButton1_Click);
            // 
            // rateMenu
            // 
            this.rateMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.普票调整ToolStripMenuItem,
            this.专票调整ToolStripMenuItem});
            this.rateMenu.Name = "rateMenu";
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.QuantitySharing,
            this.NumberSharing,
            this.DesTotalSharing,
            this.DeleteHold,
            this.DeleteDirectly});
            this.barManager1.MaxItemId = 5;
            // 
            // QuantitySharing
            // 
            this.QuantitySharing.Caption = "按数量分摊";
            this.QuantitySharing.Id = 0;
            this.QuantitySharing.Name = "QuantitySharing";
            this.QuantitySharing.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.QuantitySharing_ItemClick);
            // 
            // NumberSharing
            // 
            this.NumberSharing.Caption = "按行数分摊";
            this.NumberSharing.Id = 1;
            this.NumberSharing.Name = "NumberSharing";
            this.NumberSharing.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.NumberSharing_ItemClick);
            // 
            // DesTotalSharing
            // 
            this.DesTotalSharing.Caption = "按金额分摊";
            this.DesTotalSharing.Id = 2;
            this.DesTotalSharing.Name = "DesTotalSharing";
            this.DesTotalSharing.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DesTotalSharing_ItemClick);
            // 
            // DeleteHold
            // 
            this.DeleteHold.Caption = "删除并保留金额";
            this.DeleteHold.Id = 3;
            this.DeleteHold.Name = "DeleteHold";
            this.DeleteHold.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DeleteHold_ItemClick);
            // 
            // DeleteDirectly
            // 
            this.DeleteDirectly.Caption = "直接删除";
            this.DeleteDirectly.Id = 4;
            this.DeleteDirectly.Name = "DeleteDirectly";
            this.DeleteDirectly.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.DeleteDirectly_ItemClick);
            // 
            // popupMenu1
            // 
            this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.QuantitySharing),
            new DevExpress.XtraBars.LinkPersistInfo(this.NumberSharing),
            new DevExpress.XtraBars.LinkPersistInfo(this.DesTotalSharing)});
            this.popupMenu1.Manager = this.barManager1;
            this.popupMenu1.Name = "popupMenu1";
            // 
            // popupMenu2
            // 
            this.popupMenu2.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.DeleteHold),
            new DevExpress.XtraBars.LinkPersistInfo(this.DeleteDirectly)});
            this.popupMenu2.Manager = this.barManager1;
            this.popupMenu2.Name = "popupMenu2";
            // 
            // UpRmenu
            // 
            this.UpRmenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.保存列配置ToolStripMenuItem});
            this.UpRmenu.Name = "UpRmenu";
            // 
            // 保存列配置ToolStripMenuItem
            // 
            this.保存列配置ToolStripMenuItem.Name = "保存列配置ToolStripMenuItem";
            this.保存列配置ToolStripMenuItem.Size = new System.Drawing.Size(136, 22);
            this.保存列配置ToolStripMenuItem.Text = "保存列配置";
            this.保存列配置ToolStripMenuItem.Click += new System.EventHandler(this.保存列配置ToolStripMenuItem_Click);
            // 
            // DownRmenu
            // 
            this.DownRmenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.保存列配置ToolStripMenuItem1});
            this.DownRmenu.Name = "DownRmenu";
            // 
            // 保存列配置ToolStripMenuItem1
            // 
            this.保存列配置ToolStripMenuItem1.Name = "保存列配置ToolStripMenuItem1";
            this.保存列配置ToolStripMenuItem1.Size = new System.Drawing.Size(136, 22);
            this.保存列配置ToolStripMenuItem1.Text = "保存列配置";
            this.保存列配置ToolStripMenuItem1.Click += new System.EventHandler(this.保存列配置ToolStripMenuItem1_Click);
            // 
            // FrmBill01
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "FrmBill01";
            this.Text = "待处理单据";
            this.Load += new System.EventHandler(this.FrmBill01_Load);
            this.Resize += new System.EventHandler(this.FrmBill01_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainerControl1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

namespace GarvoDex.BillingAssistant.UI.UserManger
{
    partial class RightsMgForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ImageList imageList2;
        private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage2;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage3;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage4;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage14;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage15;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage16;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage5;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage6;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage7;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage8;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage9;
        private System.Windows.Forms.Panel panel1;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private DevExpress.XtraEditors.CheckEdit pw01;
        private DevExpress.XtraEditors.CheckEdit pw00;
        private DevExpress.XtraEditors.CheckEdit pw05;
        private DevExpress.XtraEditors.CheckEdit pw03;
        private DevExpress.XtraEditors.CheckEdit pw02;
        private DevExpress.XtraEditors.CheckEdit pw04;
        private DevExpress.XtraEditors.CheckEdit pw15;
        private DevExpress.XtraEditors.CheckEdit pw13;
        private DevExpress.XtraEditors.CheckEdit pw12;
        private DevExpress.XtraEditors.CheckEdit pw14;
        private DevExpress.XtraEditors.CheckEdit pw11;
        private DevExpress.XtraEditors.CheckEdit pw10;
        private DevExpress.XtraEditors.CheckEdit pw21;
        private DevExpress.XtraEditors.CheckEdit pw20;
        private DevExpress.XtraEditors.CheckEdit pw30;
        private DevExpress.XtraEditors.CheckEdit pw35;
        private DevExpress.XtraEditors.CheckEdit pw34;
        private DevExpress.XtraEditors.CheckEdit pw33;
        private DevExpress.XtraEditors.CheckEdit pw32;
        private DevExpress.XtraEditors.CheckEdit pw31;
        private DevExpress.XtraEditors.CheckEdit pw36;
        private DevExpress.XtraEditors.CheckEdit pw37;
        private DevExpress.XtraEditors.CheckEdit pw53;
        private DevExpress.XtraEditors.CheckEdit pw52;
        private DevExpress.XtraEditors.CheckEdit pw51;
        private DevExpress.XtraEditors.CheckEdit pw55;
        private DevExpress.XtraEditors.CheckEdit pw62;
        private DevExpress.XtraEditors.CheckEdit pw61;
        private DevExpress.XtraEditors.CheckEdit pw38;
        private DevExpress.XtraEditors.CheckEdit pw56;
        private DevExpress.XtraEditors.CheckEdit pw64;
        private DevExpress.XtraEditors.CheckEdit pw71;
        private DevExpress.XtraEditors.CheckEdit pw70;
        private DevExpress.XtraEditors.CheckEdit pw81;
        private DevExpress.XtraEditors.CheckEdit pw80;
        private DevExpress.XtraEditors.CheckEdit pw91;
        private DevExpress.XtraEditors.CheckEdit pw90;
        private DevExpress.XtraEditors.CheckEdit pw103;
        private DevExpress.XtraEditors.CheckEdit pw101;
        private DevExpress.XtraEditors.CheckEdit pw102;
        private DevExpress.XtraEditors.CheckEdit pw100;
        private DevExpress.XtraEditors.CheckEdit pw111;
        private DevExpress.XtraEditors.CheckEdit pw112;
        private DevExpress.XtraEditors.CheckEdit pw110;
        private DevExpress.XtraEditors.CheckEdit pw127;
        private DevExpress.XtraEditors.CheckEdit pw126;
        private DevExpress.XtraEditors.CheckEdit pw124;
        private DevExpress.XtraEditors.CheckEdit pw125;
        private DevExpress.XtraEditors.CheckEdit pw123;
        private DevExpress.XtraEditors.CheckEdit pw121;
        private DevExpress.XtraEditors.CheckEdit pw122;
        private DevExpress.XtraEditors.CheckEdit pw120;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage10;
        private DevExpress.XtraEditors.CheckEdit pw133;
        private DevExpress.XtraEditors.CheckEdit pw131;
        private DevExpress.XtraEditors.CheckEdit pw132;
        private DevExpress.XtraEditors.CheckEdit pw130;
        

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("客户信息管理");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("商品信息管理");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("信息维护", 1, 1, new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode2});
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("数据导入", 2, 2);
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("待处理发票");
            System.Windows.Forms.TreeNode treeNode6 = new System.Windows.Forms.TreeNode("已导出发票");
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("废置发票", 2, 2);
            System.Windows.Forms.TreeNode treeNode8 = new System.Windows.Forms.TreeNode("开票报表", 2, 2);
            System.Windows.Forms.TreeNode treeNode9 = new System.Windows.Forms.TreeNode("发票处理", new System.Windows.Forms.TreeNode[] {
            treeNode4,
            treeNode5,
            treeNode6,
            treeNode7,
            treeNode8});
            System.Windows.Forms.TreeNode treeNode10 = new System.Windows.Forms.TreeNode("商品多开票信息管理", 2, 2);
            System.Windows.Forms.TreeNode treeNode11 = new System.Windows.Forms.TreeNode("销售方信息", 2, 2);
            System.Windows.Forms.TreeNode treeNode12 = new System.Windows.Forms.TreeNode("系统参数", 2, 2);
            System.Windows.Forms.TreeNode treeNode13 = new System.Windows.Forms.TreeNode("操作员设置", 2, 2);
            System.Windows.Forms.TreeNode treeNode14 = new System.Windows.Forms.TreeNode("系统设置", 1, 1, new System.Windows.Forms.TreeNode[] {
            treeNode10,
            treeNode11,
            treeNode12,
            treeNode13});
            System.Windows.Forms.TreeNode treeNode15 = new System.Windows.Forms.TreeNode("其他权限", 1, 1);
            System.Windows.Forms.TreeNode treeNode16 = new System.Windows.Forms.TreeNode("帮助权限", 1, 1);
            System.Windows.Forms.TreeNode treeNode17 = new System.Windows.Forms.TreeNode("所有权限", 0, 0, new System.Windows.Forms.TreeNode[] {
            treeNode3,
            treeNode9,
            treeNode14,
            treeNode15,
            treeNode16});
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RightsMgForm));
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.pw05 = new DevExpress.XtraEditors.CheckEdit();
            this.pw03 = new DevExpress.XtraEditors.CheckEdit();
            this.pw02 = new DevExpress.XtraEditors.CheckEdit();
            this.pw04 = new DevExpress.XtraEditors.CheckEdit();
            this.pw01 = new DevExpress.XtraEditors.CheckEdit();
            this.pw00 = new DevExpress.XtraEditors.CheckEdit();
            this.xtraTabPage2 = new DevExpress.XtraTab.XtraTabPage();
            this.pw15 = new DevExpress.XtraEditors.CheckEdit();
            this.pw13 = new DevExpress.XtraEditors.CheckEdit();
            this.pw12 = new DevExpress.XtraEditors.CheckEdit();
            this.pw14 = new DevExpress.XtraEditors.CheckEdit();
            this.pw11 = new DevExpress.XtraEditors.CheckEdit();
            this.pw10 = new DevExpress.XtraEditors.CheckEdit();
            this.xtraTabPage3 = new DevExpress.XtraTab.XtraTabPage();
            this.pw21 = new DevExpress.XtraEditors.CheckEdit();
            this.pw20 = new DevExpress.XtraEditors.CheckEdit();
            this.xtraTabPage4 = new DevExpress.XtraTab.XtraTabPage();
            this.pw38 = new DevExpress.XtraEditors.CheckEdit();
            this.pw37 = new DevExpress.XtraEditors.CheckEdit();
            this.pw36 = new DevExpress.XtraEditors.CheckEdit();
            this.pw35 = new DevExpress.XtraEditors.CheckEdit();
            this.pw34 = new DevExpress.XtraEditors.CheckEdit();
            this.pw33 = new DevExpress.XtraEditors.CheckEdit();
            this.pw32 = new DevExpress.XtraEditors.CheckEdit();
            this.pw31 = new DevExpress.XtraEditors.CheckEdit();
            this.pw30 = new DevExpress.XtraEditors.CheckEdit();
            this.xtraTabPage14 = new DevExpress.XtraTab.XtraTabPage();
            this.pw56 = new DevExpress.XtraEditors.CheckEdit();
            this.pw55 = new DevExpress.XtraEditors.CheckEdit();
            this.pw53 = new DevExpress.XtraEditors.CheckEdit();
            this.pw52 = new DevExpress.XtraEditors.CheckEdit();
            this.pw51 = new DevExpress.XtraEditors.CheckEdit();
            this.xtraTabPage15 = new DevExpress.XtraTab.XtraTabPage();
            this.pw64 = new DevExpress.XtraEditors.CheckEdit();
            this.pw62 = new DevExpress.XtraEditors.CheckEdit();
            this.pw61 = new DevExpress.XtraEditors.CheckEdit();
            this.xtraTabPage16 = new DevExpress.XtraTab.XtraTabPage();
            this.pw71 = new DevExpress.XtraEditors.CheckEdit();
            this.pw70 = new DevExpress.XtraEditors.CheckEdit();
            this.xtraTabPage5 = new DevExpress.XtraTab.XtraTabPage();
            this.pw81 = new DevExpress.XtraEditors.CheckEdit();
            this.pw80 = new DevExpress.XtraEditors.CheckEdit();
            this.xtraTabPage6 = new DevExpress.XtraTab.XtraTabPage();
            this.pw91 = new DevExpress.XtraEditors.CheckEdit();
            this.pw90 = new DevExpress.XtraEditors.CheckEdit();
            this.xtraTabPage7 = new DevExpress.XtraTab.XtraTabPage();
            this.pw103 = new DevExpress.XtraEditors.CheckEdit();
            this.pw101 = new DevExpress.XtraEditors.CheckEdit();
            this.pw102 = new DevExpress.XtraEditors.CheckEdit();
            this.pw100 = new DevExpress.XtraEditors.CheckEdit();
            this.xtraTabPage8 = new DevExpress.XtraTab.XtraTabPage();
            this.pw111 = new DevExpress.XtraEditors.CheckEdit();
            this.pw112 = new DevExpress.XtraEditors.CheckEdit();
            this.pw110 = new DevExpress.XtraEditors.CheckEdit();
            this.xtraTabPage9 = new DevExpress.XtraTab.XtraTabPage();
            this.pw127 = new DevExpress.XtraEditors.CheckEdit();
            this.pw126 = new DevExpress.XtraEditors.CheckEdit();
            this.pw124 = new DevExpress.XtraEditors.CheckEdit();
            this.pw125 = new DevExpress.XtraEditors.CheckEdit();
            this.pw123 = new DevExpress.XtraEditors.CheckEdit();
            this.pw121 = new DevExpress.XtraEditors.CheckEdit();
            this.pw122 = new DevExpress.XtraEditors.CheckEdit();
            this.pw120 = new DevExpress.XtraEditors.CheckEdit();
            this.panel1 = new System.Windows.Forms.Panel();
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.xtraTabPage10 = new DevExpress.XtraTab.XtraTabPage();
            this.pw133 = new DevExpress.XtraEditors.CheckEdit();
            this.pw131 = new DevExpress.XtraEditors.CheckEdit();
            this.pw132 = new DevExpress.XtraEditors.CheckEdit();
            this.pw130 = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.xtraTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pw05.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw03.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw02.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw04.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw01.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw00.Properties)).BeginInit();
            this.xtraTabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pw15.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw13.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw12.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw14.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw11.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw10.Properties)).BeginInit();
            this.xtraTabPage3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pw21.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw20.Properties)).BeginInit();
            this.xtraTabPage4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pw38.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw37.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw36.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw35.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw34.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw33.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw32.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw31.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw30.Properties)).BeginInit();
            this.xtraTabPage14.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pw56.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw55.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw53.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw52.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw51.Properties)).BeginInit();
            this.xtraTabPage15.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pw64.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw62.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw61.Properties)).BeginInit();
            this.xtraTabPage16.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pw71.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw70.Properties)).BeginInit();
            this.xtraTabPage5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pw81.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw80.Properties)).BeginInit();
            this.xtraTabPage6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pw91.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw90.Properties)).BeginInit();
            this.xtraTabPage7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pw103.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw101.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw102.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw100.Properties)).BeginInit();
            this.xtraTabPage8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pw111.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw112.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw110.Properties)).BeginInit();
            this.xtraTabPage9.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pw127.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw126.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw124.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw125.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw123.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw121.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw122.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw120.Properties)).BeginInit();
            this.panel1.SuspendLayout();
            this.xtraTabPage10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pw133.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw131.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw132.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw130.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.CheckBoxes = true;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Left;
            this.treeView1.HideSelection = false;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Name = "treeView1";
            treeNode1.ImageKey = "Security.ico";
            treeNode1.Name = "节点6";
            treeNode1.SelectedImageIndex = 2;
            treeNode1.Text = "客户信息管理";
            treeNode2.ImageKey = "Security.ico";
            treeNode2.Name = "节点7";
            treeNode2.SelectedImageIndex = 2;
            treeNode2.Text = "商品信息管理";
            treeNode3.ImageIndex = 1;
            treeNode3.Name = "节点1";
            treeNode3.SelectedImageIndex = 1;
            treeNode3.Text = "信息维护";
            treeNode4.ImageIndex = 2;
            treeNode4.Name = "节点17";
            treeNode4.SelectedImageIndex = 2;
            treeNode4.Text = "数据导入";
            treeNode5.ImageKey = "Security.ico";
            treeNode5.Name = "节点10";
            treeNode5.SelectedImageIndex = 2;
            treeNode5.Text = "待处理发票";
            treeNode6.ImageKey = "Security.ico";
            treeNode6.Name = "节点11";
            treeNode6.SelectedImageIndex = 2;
            treeNode6.Text = "已导出发票";
            treeNode7.ImageIndex = 2;
            treeNode7.Name = "节点15";
            treeNode7.SelectedImageIndex = 2;
            treeNode7.Text = "废置发票";
            treeNode8.ImageIndex = 2;
            treeNode8.Name = "节点16";
            treeNode8.SelectedImageIndex = 2;
            treeNode8.Text = "开票报表";
            treeNode9.ImageKey = "key.ico";
            treeNode9.Name = "节点0";
            treeNode9.SelectedImageIndex = 1;
            treeNode9.Text = "发票处理";
            treeNode10.ImageIndex = 2;
            treeNode10.Name = "节点0";
            treeNode10.SelectedImageIndex = 2;
            treeNode10.Text = "商品多开票信息管理";
            treeNode11.ImageIndex = 2;
            treeNode11.Name = "节点12";
            treeNode11.SelectedImageIndex = 2;
            treeNode11.Text = "销售方信息";
            treeNode12.ImageIndex = 2;
            treeNode12.Name = "节点13";
            treeNode12.SelectedImageIndex = 2;
            treeNode12.Text = "系统参数";
            treeNode13.ImageIndex = 2;
            treeNode13.Name = "节点14";
            treeNode13.SelectedImageIndex = 2;
            treeNode13.Text = "操作员设置";
            treeNode14.ImageIndex = 1;
            treeNode14.Name = "节点2";
            treeNode14.SelectedImageIndex = 1;
            treeNode14.Text = "系统设置";
            treeNode15.ImageIndex = 1;
            treeNode15.Name = "节点4";
            treeNode15.SelectedImageIndex = 1;
            treeNode15.Text = "其他权限";
            treeNode16.ImageIndex = 1;
            treeNode16.Name = "节点5";
            treeNode16.SelectedImageIndex = 1;
            treeNode16.Text = "帮助权限";
            treeNode17.ImageIndex = 0;
            treeNode17.Name = "节点0";
            treeNode17.SelectedImageIndex = 0;
            treeNode17.Text = "所有权限";
            this.treeView1.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode17});
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(250, 568);
            this.treeView1.TabIndex = 1;
            this.treeView1.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterCheck);
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "");
            this.imageList1.Images.SetKeyName(1, "key.ico");
            this.imageList1.Images.SetKeyName(2, "Security.ico");
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "star.ico");
            this.imageList2.Images.SetKeyName(1, "Organ.ico");
            this.imageList2.Images.SetKeyName(2, "usergroup6.ico");
            this.imageList2.Images.SetKeyName(3, "usergroup5.ico");
            this.imageList2.Images.SetKeyName(4, "user005.ico");
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl1.Images = this.imageList2;
            this.xtraTabControl1.Location = new System.Drawing.Point(250, 0);
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;
            this.xtraTabControl1.Size = new System.Drawing.Size(586, 568);
            this.xtraTabControl1.TabIndex = 2;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage2,
            this.xtraTabPage3,
            this.xtraTabPage4,
            this.xtraTabPage14,
            this.xtraTabPage15,
            this.xtraTabPage16,
            this.xtraTabPage10,
            this.xtraTabPage5,
            this.xtraTabPage6,
            this.xtraTabPage7,
            this.xtraTabPage8,
            this.xtraTabPage9});
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Controls.Add(this.pw05);
            this.xtraTabPage1.Controls.Add(this.pw03);
            this.xtraTabPage1.Controls.Add(this.pw02);
            this.xtraTabPage1.Controls.Add(this.pw04);
            this.xtraTabPage1.Controls.Add(this.pw01);
            this.xtraTabPage1.Controls.Add(this.pw00);
            this.xtraTabPage1.ImageIndex = 2;
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new System.Drawing.Size(580, 529);
            this.xtraTabPage1.Text = "客户信息管理";
            // 
            // pw05
            // 
            this.pw05.Location = new System.Drawing.Point(384, 60);
            this.pw05.Name = "pw05";
            this.pw05.Properties.Caption = "导出客户信息";
            this.pw05.Size = new System.Drawing.Size(121, 19);
            this.pw05.TabIndex = 63;
            // 
            // pw03
            // 
            this.pw03.Location = new System.Drawing.Point(44, 60);
            this.pw03.Name = "pw03";
            this.pw03.Properties.Caption = "修改客户信息";
            this.pw03.Size = new System.Drawing.Size(121, 19);
            this.pw03.TabIndex = 62;
            // 
            // pw02
            // 
            this.pw02.Location = new System.Drawing.Point(384, 16);
            this.pw02.Name = "pw02";
            this.pw02.Properties.Caption = "EXCEL导入客户信息";
            this.pw02.Size = new System.Drawing.Size(130, 19);
            this.pw02.TabIndex = 61;
            // 
            // pw04
            // 
            this.pw04.Location = new System.Drawing.Point(193, 60);
            this.pw04.Name = "pw04";
            this.pw04.Properties.Caption = "删除客户信息";
            this.pw04.Size = new System.Drawing.Size(121, 19);
            this.pw04.TabIndex = 60;
            // 
            // pw01
            // 
            this.pw01.Location = new System.Drawing.Point(193, 16);
            this.pw01.Name = "pw01";
            this.pw01.Properties.Caption = "同步差异客户信息";
            this.pw01.Size = new System.Drawing.Size(121, 19);
            this.pw01.TabIndex = 59;
            // 
            // pw00
            // 
            this.pw00.Location = new System.Drawing.Point(44, 16);
            this.pw00.Name = "pw00";
            this.pw00.Properties.Caption = "同步客户信息";
            this.pw00.Size = new System.Drawing.Size(98, 19);
            this.pw00.TabIndex = 58;
            // 
            // xtraTabPage2
            // 
            this.xtraTabPage2.Controls.Add(this.pw15);
            this.xtraTabPage2.Controls.Add(this.pw13);
            this.xtraTabPage2.Controls.Add(this.pw12);
            this.xtraTabPage2.Controls.Add(this.pw14);
            this.xtraTabPage2.Controls.Add(this.pw11);
            this.xtraTabPage2.Controls.Add(this.pw10);
            this.xtraTabPage2.ImageIndex = 2;
            this.xtraTabPage2.Name = "xtraTabPage2";
            this.xtraTabPage2.PageVisible = false;
            this.xtraTabPage2.Size = new System.Drawing.Size(580, 529);
            this.xtraTabPage2.Text = "商品信息管理";
            // 
            // pw15
            // 
            this.pw15.Location = new System.Drawing.Point(400, 64);
            this.pw15.Name = "pw15";
            this.pw15.Properties.Caption = "导出商品信息";
            this.pw15.Size = new System.Drawing.Size(121, 19);
            this.pw15.TabIndex = 69;
            // 
            // pw13
            // 
            this.pw13.Location = new System.Drawing.Point(60, 64);
            this.pw13.Name = "pw13";
            this.pw13.Properties.Caption = "修改商品信息";
            this.pw13.Size = new System.Drawing.Size(121, 19);
            this.pw13.TabIndex = 68;
            // 
            // pw12
            // 
            this.pw12.Location = new System.Drawing.Point(400, 20);
            this.pw12.Name = "pw12";
            this.pw12.Properties.Caption = "EXCEL导入税收编码";
            this.pw12.Size = new System.Drawing.Size(130, 19);
            this.pw12.TabIndex = 67;
            // 
            // pw14
            // 
            this.pw14.Location = new System.Drawing.Point(209, 64);
            this.pw14.Name = "pw14";
            this.pw14.Properties.Caption = "删除商品信息";
            this.pw14.Size = new System.Drawing.Size(121, 19);
            this.pw14.TabIndex = 66;
            // 
            // pw11
            // 
            this.pw11.Location = new System.Drawing.Point(209, 20);
            this.pw11.Name = "pw11";
            this.pw11.Properties.Caption = "同步差异商品信息";
            this.pw11.Size = new System.Drawing.Size(121, 19);
            this.pw11.TabIndex = 65;
            // 
            // pw10
            // 
            this.pw10.Location = new System.Drawing.Point(60, 20);
            this.pw10.Name = "pw10";
            this.pw10.Properties.Caption = "同步商品信息";
            this.pw10.Size = new System.Drawing.Size(98, 19);
            this.pw10.TabIndex = 64;
            // 
            // xtraTabPage3
            // 
            this.xtraTabPage3.Controls.Add(this.pw21);
            this.xtraTabPage3.Controls.Add(this.pw20);
            this.xtraTabPage3.ImageIndex = 2;
            this.xtraTabPage3.Name = "xtraTabPage3";
            this.xtraTabPage3.PageVisible = false;
            this.xtraTabPage3.Size = new System.Drawing.Size(580, 529);
            this.xtraTabPage3.Text = "数据导入";
            // 
            // pw21
            // 
            this.pw21.Location = new System.Drawing.Point(236, 25);
            this.pw21.Name = "pw21";
            this.pw21.Properties.Caption = "导入EXCEL";
            this.pw21.Size = new System.Drawing.Size(121, 19);
            this.pw21.TabIndex = 67;
            // 
            // pw20
            // 
            this.pw20.Location = new System.Drawing.Point(87, 25);
            this.pw20.Name = "pw20";
            this.pw20.Properties.Caption = "导入单据";
            this.pw20.Size = new System.Drawing.Size(98, 19);
            this.pw20.TabIndex = 66;
            // 
            // xtraTabPage4
            // 
            this.xtraTabPage4.Controls.Add(this.pw38);
            this.xtraTabPage4.Controls.Add(this.pw37);
            this.xtraTabPage4.Controls.Add(this.pw36);
            this.xtraTabPage4.Controls.Add(this.pw35);
            this.xtraTabPage4.Controls.Add(this.pw34);
            this.xtraTabPage4.Controls.Add(this.pw33);
            this.xtraTabPage4.Controls.Add(this.pw32);
            this.xtraTabPage4.Controls.Add(this.pw31);
            this.xtraTabPage4.Controls.Add(this.pw30);
            this.xtraTabPage4.ImageIndex = 2;
            this.xtraTabPage4.Name = "xtraTabPage4";
            this.xtraTabPage4.PageVisible = false;
            this.xtraTabPage4.Size = new System.Drawing.Size(580, 529);
            this.xtraTabPage4.Text = "待处理发票";
            // 
            // pw38
            // 
            this.pw38.Location = new System.Drawing.Point(335, 62);
            this.pw38.Name = "pw38";
            this.pw38.Properties.Caption = "刷新";
            this.pw38.Size = new System.Drawing.Size(74, 19);
            this.pw38.TabIndex = 81;
            // 
            // pw37
            // 
            this.pw37.Location = new System.Drawing.Point(260, 62);
            this.pw37.Name = "pw37";
            this.pw37.Properties.Caption = "删除";
            this.pw37.Size = new System.Drawing.Size(74, 19);
            this.pw37.TabIndex = 80;
            // 
            // pw36
            // 
            this.pw36.Location = new System.Drawing.Point(180, 62);
            this.pw36.Name = "pw36";
            this.pw36.Properties.Caption = "打印";
            this.pw36.Size = new System.Drawing.Size(74, 19);
            this.pw36.TabIndex = 77;
            // 
            // pw35
            // 
            this.pw35.Location = new System.Drawing.Point(94, 62);
            this.pw35.Name = "pw35";
            this.pw35.Properties.Caption = "拷屏";
            this.pw35.Size = new System.Drawing.Size(74, 19);
            this.pw35.TabIndex = 74;
            // 
            // pw34
            // 
            this.pw34.Location = new System.Drawing.Point(14, 62);
            this.pw34.Name = "pw34";
            this.pw34.Properties.Caption = "发票导出";
            this.pw34.Size = new System.Drawing.Size(74, 19);
            this.pw34.TabIndex = 71;
            // 
            // pw33
            // 
            this.pw33.Location = new System.Drawing.Point(220, 24);
            this.pw33.Name = "pw33";
            this.pw33.Properties.Caption = "拆分";
            this.pw33.Size = new System.Drawing.Size(54, 19);
            this.pw33.TabIndex = 70;
            // 
            // pw32
            // 
            this.pw32.Location = new System.Drawing.Point(160, 24);
            this.pw32.Name = "pw32";
            this.pw32.Properties.Caption = "合并";
            this.pw32.Size = new System.Drawing.Size(54, 19);
            this.pw32.TabIndex = 69;
            // 
            // pw31
            // 
            this.pw31.Location = new System.Drawing.Point(100, 24);
            this.pw31.Name = "pw31";
            this.pw31.Properties.Caption = "查询";
            this.pw31.Size = new System.Drawing.Size(54, 19);
            this.pw31.TabIndex = 68;
            // 
            // pw30
            // 
            this.pw30.Location = new System.Drawing.Point(14, 24);
            this.pw30.Name = "pw30";
            this.pw30.Properties.Caption = "导出单据";
            this.pw30.Size = new System.Drawing.Size(80, 19);
            this.pw30.TabIndex = 67;
            // 
            // xtraTabPage14
            // 
            this.xtraTabPage14.Controls.Add(this.pw56);
            this.xtraTabPage14.Controls.Add(this.pw55);
            this.xtraTabPage14.Controls.Add(this.pw53);
            this.xtraTabPage14.Controls.Add(this.pw52);
            this.xtraTabPage14.Controls.Add(this.pw51);
            this.xtraTabPage14.ImageIndex = 2;
            this.xtraTabPage14.Name = "xtraTabPage14";
            this.xtraTabPage14.PageVisible = false;
            this.xtraTabPage14.Size = new System.Drawing.Size(580, 529);
            this.xtraTabPage14.Text = "已导出发票";
            // 
            // pw56
            // 
            this.pw56.Location = new System.Drawing.Point(291, 27);
            this.pw56.Name = "pw56";
            this.pw56.Properties.Caption = "刷新";
            this.pw56.Size = new System.Drawing.Size(74, 19);
            this.pw56.TabIndex = 82;
            // 
            // pw55
            // 
            this.pw55.Location = new System.Drawing.Point(214, 27);
            this.pw55.Name = "pw55";
            this.pw55.Properties.Caption = "回写发票";
            this.pw55.Size = new System.Drawing.Size(71, 19);
            this.pw55.TabIndex = 76;
            // 
            // pw53
            // 
            this.pw53.Location = new System.Drawing.Point(154, 27);
            this.pw53.Name = "pw53";
            this.pw53.Properties.Caption = "废置";
            this.pw53.Size = new System.Drawing.Size(54, 19);
            this.pw53.TabIndex = 74;
            // 
            // pw52
            // 
            this.pw52.Location = new System.Drawing.Point(94, 27);
            this.pw52.Name = "pw52";
            this.pw52.Properties.Caption = "还原";
            this.pw52.Size = new System.Drawing.Size(54, 19);
            this.pw52.TabIndex = 73;
            // 
            // pw51
            // 
            this.pw51.Location = new System.Drawing.Point(34, 27);
            this.pw51.Name = "pw51";
            this.pw51.Properties.Caption = "查询";
            this.pw51.Size = new System.Drawing.Size(54, 19);
            this.pw51.TabIndex = 72;
            // 
            // xtraTabPage15
            // 
            this.xtraTabPage15.Controls.Add(this.pw64);
            this.xtraTabPage15.Controls.Add(this.pw62);
            this.xtraTabPage15.Controls.Add(this.pw61);
            this.xtraTabPage15.ImageIndex = 2;
            this.xtraTabPage15.Name = "xtraTabPage15";
            this.xtraTabPage15.PageVisible = false;
            this.xtraTabPage15.Size = new System.Drawing.Size(580, 529);
            this.xtraTabPage15.Text = "废置发票";
            // 
            // pw64
            // 
            this.pw64.Location = new System.Drawing.Point(139, 18);
            this.pw64.Name = "pw64";
            this.pw64.Properties.Caption = "刷新";
            this.pw64.Size = new System.Drawing.Size(74, 19);
            this.pw64.TabIndex = 82;
            // 
            // pw62
            // 
            this.pw62.Location = new System.Drawing.Point(79, 18);
            this.pw62.Name = "pw62";
            this.pw62.Properties.Caption = "还原";
            this.pw62.Size = new System.Drawing.Size(54, 19);
            this.pw62.TabIndex = 78;
            // 
            // pw61
            // 
            this.pw61.Location = new System.Drawing.Point(19, 18);
            this.pw61.Name = "pw61";
            this.pw61.Properties.Caption = "查询";
            this.pw61.Size = new System.Drawing.Size(54, 19);
            this.pw61.TabIndex = 77;
            // 
            // xtraTabPage16
            // 
            this.xtraTabPage16.Controls.Add(this.pw71);
            this.xtraTabPage16.Controls.Add(this.pw70);
            this.xtraTabPage16.ImageIndex = 2;
            this.xtraTabPage16.Name = "xtraTabPage16";
            this.xtraTabPage16.PageVisible = false;
            this.xtraTabPage16.Size = new System.Drawing.Size(580, 529);
            this.xtraTabPage16.Text = "开票报表";
            this.xtraTabPage16.Paint += new System.Windows.Forms.PaintEventHandler(this.xtraTabPage16_Paint);
            // 
            // pw71
            // 
            this.pw71.Location = new System.Drawing.Point(84, 20);
            this.pw71.Name = "pw71";
            this.pw71.Properties.Caption = "刷新";
            this.pw71.Size = new System.Drawing.Size(74, 19);
            this.pw71.TabIndex = 86;
            // 
            // pw70
            // 
            this.pw70.Location = new System.Drawing.Point(24, 20);
            this.pw70.Name = "pw70";
            this.pw70.Properties.Caption = "查询";
            this.pw70.Size = new System.Drawing.Size(54, 19);
            this.pw70.TabIndex = 83;
            // 
            // xtraTabPage5
            // 
            this.xtraTabPage5.Controls.Add(this.pw81);
            this.xtraTabPage5.Controls.Add(this.pw80);
            this.xtraTabPage5.ImageIndex = 2;
            this.xtraTabPage5.Name = "xtraTabPage5";
            this.xtraTabPage5.PageVisible = false;
            this.xtraTabPage5.Size = new System.Drawing.Size(580, 529);
            this.xtraTabPage5.Text = "销售方信息";
            // 
            // pw81
            // 
            this.pw81.Location = new System.Drawing.Point(86, 22);
            this.pw81.Name = "pw81";
            this.pw81.Properties.Caption = "修改";
            this.pw81.Size = new System.Drawing.Size(57, 19);
            this.pw81.TabIndex = 88;
            // 
            // pw80
            // 
            this.pw80.Location = new System.Drawing.Point(26, 22);
            this.pw80.Name = "pw80";
            this.pw80.Properties.Caption = "查看";
            this.pw80.Size = new System.Drawing.Size(54, 19);
            this.pw80.TabIndex = 87;
            // 
            // xtraTabPage6
            // 
            this.xtraTabPage6.Controls.Add(this.pw91);
            this.xtraTabPage6.Controls.Add(this.pw90);
            this.xtraTabPage6.ImageIndex = 2;
            this.xtraTabPage6.Name = "xtraTabPage6";
            this.xtraTabPage6.PageVisible = false;
            this.xtraTabPage6.Size = new System.Drawing.Size(580, 529);
            this.xtraTabPage6.Text = "系统参数";
            // 
            // pw91
            // 
            this.pw91.Location = new System.Drawing.Point(87, 27);
            this.pw91.Name = "pw91";
            this.pw91.Properties.Caption = "修改";
            this.pw91.Size = new System.Drawing.Size(57, 19);
            this.pw91.TabIndex = 90;
            // 
            // pw90
            // 
            this.pw90.Location = new System.Drawing.Point(27, 27);
            this.pw90.Name = "pw90";
            this.pw90.Properties.Caption = "查看";
            this.pw90.Size = new System.Drawing.Size(54, 19);
            this.pw90.TabIndex = 89;
            // 
            // xtraTabPage7
            // 
            this.xtraTabPage7.Controls.Add(this.pw103);
            this.xtraTabPage7.Controls.Add(this.pw101);
            this.xtraTabPage7.Controls.Add(this.pw102);
            this.xtraTabPage7.Controls.Add(this.pw100);
            this.xtraTabPage7.ImageIndex = 2;
            this.xtraTabPage7.Name = "xtraTabPage7";
            this.xtraTabPage7.PageVisible = false;
            this.xtraTabPage7.Size = new System.Drawing.Size(580, 529);
            this.xtraTabPage7.Text = "操作员设置";
            // 
            // pw103
            // 
            this.pw103.Location = new System.Drawing.Point(221, 18);
            this.pw103.Name = "pw103";
            this.pw103.Properties.Caption = "删除";
            this.pw103.Size = new System.Drawing.Size(57, 19);
            this.pw103.TabIndex = 94;
            // 
            // pw101
            // 
            this.pw101.Location = new System.Drawing.Point(95, 18);
            this.pw101.Name = "pw101";
            this.pw101.Properties.Caption = "添加";
            this.pw101.Size = new System.Drawing.Size(57, 19);
            this.pw101.TabIndex = 93;
            // 
            // pw102
            // 
            this.pw102.Location = new System.Drawing.Point(158, 18);
            this.pw102.Name = "pw102";
            this.pw102.Properties.Caption = "修改";
            this.pw102.Size = new System.Drawing.Size(57, 19);
            this.pw102.TabIndex = 92;
            // 
            // pw100
            // 
            this.pw100.Location = new System.Drawing.Point(22, 18);
            this.pw100.Name = "pw100";
            this.pw100.Properties.Caption = "查看";
            this.pw100.Size = new System.Drawing.Size(54, 19);
            this.pw100.TabIndex = 91;
            // 
            // xtraTabPage8
            // 
            this.xtraTabPage8.Controls.Add(this.pw111);
            this.xtraTabPage8.Controls.Add(this.pw112);
            this.xtraTabPage8.Controls.Add(this.pw110);
            this.xtraTabPage8.ImageIndex = 2;
            this.xtraTabPage8.Name = "xtraTabPage8";
            this.xtraTabPage8.PageVisible = false;
            this.xtraTabPage8.Size = new System.Drawing.Size(580, 529);
            this.xtraTabPage8.Text = "其他权限";
            // 
            // pw111
            // 
            this.pw111.Location = new System.Drawing.Point(129, 27);
            this.pw111.Name = "pw111";
            this.pw111.Properties.Caption = "修改他人数据";
            this.pw111.Size = new System.Drawing.Size(97, 19);
            this.pw111.TabIndex = 97;
            // 
            // pw112
            // 
            this.pw112.Location = new System.Drawing.Point(232, 27);
            this.pw112.Name = "pw112";
            this.pw112.Properties.Caption = "删除他人数据";
            this.pw112.Size = new System.Drawing.Size(100, 19);
            this.pw112.TabIndex = 96;
            // 
            // pw110
            // 
            this.pw110.Location = new System.Drawing.Point(23, 27);
            this.pw110.Name = "pw110";
            this.pw110.Properties.Caption = "查看他人数据";
            this.pw110.Size = new System.Drawing.Size(100, 19);
            this.pw110.TabIndex = 95;
            // 
            // xtraTabPage9
            // 
            this.xtraTabPage9.Controls.Add(this.pw127);
            this.xtraTabPage9.Controls.Add(this.pw126);
            this.xtraTabPage9.Controls.Add(this.pw124);
            this.xtraTabPage9.Controls.Add(this.pw125);
            this.xtraTabPage9.Controls.Add(this.pw123);
            this.xtraTabPage9.Controls.Add(this.pw121);
            this.xtraTabPage9.Controls.Add(this.pw122);
            this.xtraTabPage9.Controls.Add(this.pw120);
            this.xtraTabPage9.ImageIndex = 2;
            this.xtraTabPage9.Name = "xtraTabPage9";
            this.xtraTabPage9.PageVisible = false;
            this.xtraTabPage9.Size = new System.Drawing.Size(580, 529);
            this.xtraTabPage9.Text = "帮助权限";
            // 
            // pw127
            // 
            this.pw127.Location = new System.Drawing.Point(107, 66);
            this.pw127.Name = "pw127";
            this.pw127.Properties.Caption = "问题反馈";
            this.pw127.Size = new System.Drawing.Size(74, 19);
            this.pw127.TabIndex = 106;
            // 
            // pw126
            // 
            this.pw126.Location = new System.Drawing.Point(25, 66);
            this.pw126.Name = "pw126";
            this.pw126.Properties.Caption = "贷款申请";
            this.pw126.Size = new System.Drawing.Size(76, 19);
            this.pw126.TabIndex = 104;
            // 
            // pw124
            // 
            this.pw124.Location = new System.Drawing.Point(347, 28);
            this.pw124.Name = "pw124";
            this.pw124.Properties.Caption = "在线升级";
            this.pw124.Size = new System.Drawing.Size(74, 19);
            this.pw124.TabIndex = 103;
            // 
            // pw125
            // 
            this.pw125.Location = new System.Drawing.Point(427, 28);
            this.pw125.Name = "pw125";
            this.pw125.Properties.Caption = "官方网站";
            this.pw125.Size = new System.Drawing.Size(72, 19);
            this.pw125.TabIndex = 102;
            // 
            // pw123
            // 
            this.pw123.Location = new System.Drawing.Point(265, 28);
            this.pw123.Name = "pw123";
            this.pw123.Properties.Caption = "远程协助";
            this.pw123.Size = new System.Drawing.Size(76, 19);
            this.pw123.TabIndex = 101;
            // 
            // pw121
            // 
            this.pw121.Location = new System.Drawing.Point(107, 28);
            this.pw121.Name = "pw121";
            this.pw121.Properties.Caption = "软件注册";
            this.pw121.Size = new System.Drawing.Size(74, 19);
            this.pw121.TabIndex = 100;
            // 
            // pw122
            // 
            this.pw122.Location = new System.Drawing.Point(187, 28);
            this.pw122.Name = "pw122";
            this.pw122.Properties.Caption = "执行SQL";
            this.pw122.Size = new System.Drawing.Size(72, 19);
            this.pw122.TabIndex = 99;
            // 
            // pw120
            // 
            this.pw120.Location = new System.Drawing.Point(25, 28);
            this.pw120.Name = "pw120";
            this.pw120.Properties.Caption = "关于软件";
            this.pw120.Size = new System.Drawing.Size(76, 19);
            this.pw120.TabIndex = 98;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.simpleButton1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(250, 536);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(586, 32);
            this.panel1.TabIndex = 3;
            // 
            // simpleButton1
            // 
            this.simpleButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButton1.Location = new System.Drawing.Point(256, 3);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new System.Drawing.Size(75, 23);
            this.simpleButton1.TabIndex = 6;
            this.simpleButton1.Text = "应用";
            this.simpleButton1.Click += new System.EventHandler(this.simpleButton1_Click);
            // 
            // xtraTabPage10
            // 
            this.xtraTabPage10.Controls.Add(this.pw133);
            this.xtraTabPage10.Controls.Add(this.pw131);
            this.xtraTabPage10.Controls.Add(this.pw132);
            this.xtraTabPage10.Controls.Add(this.pw130);
            this.xtraTabPage10.Name = "xtraTabPage10";
            this.xtraTabPage10.PageVisible = false;
            this.xtraTabPage10.Size = new System.Drawing.Size(580, 529);
            this.xtraTabPage10.Text = "商品多开票信息管理";
            // 
            // pw133
            // 
            this.pw133.Location = new System.Drawing.Point(215, 23);
            this.pw133.Name = "pw133";
            this.pw133.Properties.Caption = "删除";
            this.pw133.Size = new System.Drawing.Size(57, 19);
            this.pw133.TabIndex = 98;
            // 
            // pw131
            // 
            this.pw131.Location = new System.Drawing.Point(89, 23);
            this.pw131.Name = "pw131";
            this.pw131.Properties.Caption = "添加";
            this.pw131.Size = new System.Drawing.Size(57, 19);
            this.pw131.TabIndex = 97;
            // 
            // pw132
            // 
            this.pw132.Location = new System.Drawing.Point(152, 23);
            this.pw132.Name = "pw132";
            this.pw132.Properties.Caption = "修改";
            this.pw132.Size = new System.Drawing.Size(57, 19);
            this.pw132.TabIndex = 96;
            // 
            // pw130
            // 
            this.pw130.Location = new System.Drawing.Point(16, 23);
            this.pw130.Name = "pw130";
            this.pw130.Properties.Caption = "查看";
            this.pw130.Size = new System.Drawing.Size(54, 19);
            this.pw130.TabIndex = 95;
            // 
            // RightsMgForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(836, 568);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.xtraTabControl1);
            this.Controls.Add(this.treeView1);
            this.Name = "RightsMgForm";
            this.Text = "权限设置";
            this.Load += new System.EventHandler(this.RightsMgForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.xtraTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pw05.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw03.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw02.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw04.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw01.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw00.Properties)).EndInit();
            this.xtraTabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pw15.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw13.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw12.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw14.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw11.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw10.Properties)).EndInit();
            this.xtraTabPage3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pw21.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw20.Properties)).EndInit();
            this.xtraTabPage4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pw38.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw37.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw36.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw35.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw34.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw33.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw32.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw31.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw30.Properties)).EndInit();
            this.xtraTabPage14.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pw56.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw55.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw53.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw52.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw51.Properties)).EndInit();
            this.xtraTabPage15.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pw64.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw62.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw61.Properties)).EndInit();
            this.xtraTabPage16.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pw71.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw70.Properties)).EndInit();
            this.xtraTabPage5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pw81.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw80.Properties)).EndInit();
            this.xtraTabPage6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pw91.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw90.Properties)).EndInit();
            this.xtraTabPage7.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pw103.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw101.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw102.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw100.Properties)).EndInit();
            this.xtraTabPage8.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pw111.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw112.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw110.Properties)).EndInit();
            this.xtraTabPage9.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pw127.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw126.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw124.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw125.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw123.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw121.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw122.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw120.Properties)).EndInit();
            this.panel1.ResumeLayout(false);
            this.xtraTabPage10.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pw133.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw131.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw132.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pw130.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}

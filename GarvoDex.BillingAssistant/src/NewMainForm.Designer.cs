namespace GarvoDex.BillingAssistant.UI
{
    partial class NewMainForm
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewMainForm));
            this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);
            this.ribbonPageGroup1 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.导入发票toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.导入ExceltoolStripButton = new System.Windows.Forms.ToolStripButton();
            this.发票管理ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.客户信息管理ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.商品管理ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.密码修改ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.系统参数设置ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.数据库连接配置ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.软件注册ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.问题反馈ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.远程协助ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.关于软件ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.税盘鉴权toolStripButton = new System.Windows.Forms.ToolStripButton();
            this.退出系统ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.发票处理ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.导入发票信息ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.导入Excel信息ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.发票信息管理ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.公司员工管理ToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.退出系统ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.客户信息管理ToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.信息维护ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.客户信息管理ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.商品信息管理ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.客户开票信息对照表ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.车辆费用管理ToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.修改密码ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.系统设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.系统参数设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.数据库连接ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.更换账套ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.用户管理ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.帮助ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.关于软件ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.查询车辆费用ToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.软件注册ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.查询出车费用ToolStripSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.远程协助ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.在线升级ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.查官方网站ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.问题反馈ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.坐标查找工具ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sQL查询工具ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblCommandStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblCurrentUser = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblCalendar = new System.Windows.Forms.ToolStripStatusLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.xtraTabControl1 = new DevExpress.XtraTab.XtraTabControl();
            this.xtraTabPage1 = new DevExpress.XtraTab.XtraTabPage();
            this.xtraTabPage3 = new DevExpress.XtraTab.XtraTabPage();
            this.xtraTabPage4 = new DevExpress.XtraTab.XtraTabPage();
            this.xtraTabPage5 = new DevExpress.XtraTab.XtraTabPage();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).BeginInit();
            this.xtraTabControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageCollection1
            // 
            this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
            this.imageCollection1.Images.SetKeyName(0, "Actions-help-contents-icon.png");
            this.imageCollection1.Images.SetKeyName(1, "application-get-icon.png");
            this.imageCollection1.Images.SetKeyName(2, "books-icon.png");
            this.imageCollection1.Images.SetKeyName(3, "cancel-icon.png");
            this.imageCollection1.Images.SetKeyName(4, "client-account-template-icon.png");
            this.imageCollection1.Images.SetKeyName(5, "computer-link-icon.png");
            this.imageCollection1.Images.SetKeyName(6, "document-mark-as-final-icon.png");
            this.imageCollection1.Images.SetKeyName(7, "help-icon.png");
            this.imageCollection1.Images.SetKeyName(8, "house-icon.png");
            this.imageCollection1.Images.SetKeyName(9, "interface-preferences-icon.png");
            this.imageCollection1.Images.SetKeyName(10, "key-icon.png");
            this.imageCollection1.Images.SetKeyName(11, "layers-map-icon.png");
            this.imageCollection1.Images.SetKeyName(12, "lock-icon.png");
            this.imageCollection1.Images.SetKeyName(13, "vcard-icon.png");
            // 
            // ribbonPageGroup1
            // 
            this.ribbonPageGroup1.Name = "ribbonPageGroup1";
            this.ribbonPageGroup1.Text = "发票处理";
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.导入发票toolStripButton1,
            this.导入ExceltoolStripButton,
            this.发票管理ToolStripButton,
            this.客户信息管理ToolStripButton,
            this.商品管理ToolStripButton,
            this.密码修改ToolStripButton,
            this.系统参数设置ToolStripButton,
            this.数据库连接配置ToolStripButton,
            this.软件注册ToolStripButton,
            this.toolStripButton1,
            this.问题反馈ToolStripButton,
            this.远程协助ToolStripButton,
            this.关于软件ToolStripButton,
            this.税盘鉴权toolStripButton,
            this.退出系统ToolStripButton});
            this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.toolStrip1.Location = new System.Drawing.Point(0, 25);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(996, 56);
            this.toolStrip1.Stretch = true;
            this.toolStrip1.TabIndex = 11;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // 导入发票toolStripButton1
            // 
            this.导入发票toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("导入发票toolStripButton1.Image")));
            this.导入发票toolStripButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.导入发票toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.导入发票toolStripButton1.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.导入发票toolStripButton1.Name = "导入发票toolStripButton1";
            this.导入发票toolStripButton1.Size = new System.Drawing.Size(60, 53);
            this.导入发票toolStripButton1.Text = "导入单据";
            this.导入发票toolStripButton1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.导入发票toolStripButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.导入发票toolStripButton1.Click += new System.EventHandler(this.导入发票toolStripButton1_Click);
            // 
            // 导入ExceltoolStripButton
            // 
            this.导入ExceltoolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("导入ExceltoolStripButton.Image")));
            this.导入ExceltoolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.导入ExceltoolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.导入ExceltoolStripButton.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.导入ExceltoolStripButton.Name = "导入ExceltoolStripButton";
            this.导入ExceltoolStripButton.Size = new System.Drawing.Size(65, 53);
            this.导入ExceltoolStripButton.Text = "导入Excel";
            this.导入ExceltoolStripButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.导入ExceltoolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.导入ExceltoolStripButton.Click += new System.EventHandler(this.导入ExceltoolStripButton_Click);
            // 
            // 发票管理ToolStripButton
            // 
            this.发票管理ToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("发票管理ToolStripButton.Image")));
            this.发票管理ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.发票管理ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.发票管理ToolStripButton.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.发票管理ToolStripButton.Name = "发票管理ToolStripButton";
            this.发票管理ToolStripButton.Size = new System.Drawing.Size(60, 53);
            this.发票管理ToolStripButton.Text = "发票管理";
            this.发票管理ToolStripButton.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.发票管理ToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.发票管理ToolStripButton.Click += new System.EventHandler(this.发票管理ToolStripButton_Click);
            // 
            // 客户信息管理ToolStripButton
            // 
            this.客户信息管理ToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("客户信息管理ToolStripButton.Image")));
            this.客户信息管理ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.客户信息管理ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.客户信息管理ToolStripButton.Name = "客户信息管理ToolStripButton";
            this.客户信息管理ToolStripButton.Size = new System.Drawing.Size(60, 53);
            this.客户信息管理ToolStripButton.Text = "客户管理";
            this.客户信息管理ToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.客户信息管理ToolStripButton.Click += new System.EventHandler(this.客户信息管理ToolStripButton_Click);
            // 
            // 商品管理ToolStripButton
            // 
            this.商品管理ToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("商品管理ToolStripButton.Image")));
            this.商品管理ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.商品管理ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.商品管理ToolStripButton.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.商品管理ToolStripButton.Name = "商品管理ToolStripButton";
            this.商品管理ToolStripButton.Size = new System.Drawing.Size(60, 53);
            this.商品管理ToolStripButton.Text = "商品管理";
            this.商品管理ToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.商品管理ToolStripButton.Click += new System.EventHandler(this.商品管理ToolStripButton_Click);
            // 
            // 密码修改ToolStripButton
            // 
            this.密码修改ToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("密码修改ToolStripButton.Image")));
            this.密码修改ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.密码修改ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.密码修改ToolStripButton.Name = "密码修改ToolStripButton";
            this.密码修改ToolStripButton.Size = new System.Drawing.Size(60, 53);
            this.密码修改ToolStripButton.Text = "密码修改";
            this.密码修改ToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.密码修改ToolStripButton.Click += new System.EventHandler(this.密码修改ToolStripButton_Click);
            // 
            // 系统参数设置ToolStripButton
            // 
            this.系统参数设置ToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("系统参数设置ToolStripButton.Image")));
            this.系统参数设置ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.系统参数设置ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.系统参数设置ToolStripButton.Name = "系统参数设置ToolStripButton";
            this.系统参数设置ToolStripButton.Size = new System.Drawing.Size(60, 53);
            this.系统参数设置ToolStripButton.Text = "系统参数";
            this.系统参数设置ToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.系统参数设置ToolStripButton.Click += new System.EventHandler(this.系统参数设置ToolStripButton_Click);
            // 
            // 数据库连接配置ToolStripButton
            // 
            this.数据库连接配置ToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("数据库连接配置ToolStripButton.Image")));
            this.数据库连接配置ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.数据库连接配置ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.数据库连接配置ToolStripButton.Name = "数据库连接配置ToolStripButton";
            this.数据库连接配置ToolStripButton.Size = new System.Drawing.Size(60, 53);
            this.数据库连接配置ToolStripButton.Text = "账套配置";
            this.数据库连接配置ToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.数据库连接配置ToolStripButton.Click += new System.EventHandler(this.数据库连接配置ToolStripButton_Click);
            // 
            // 软件注册ToolStripButton
            // 
            this.软件注册ToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("软件注册ToolStripButton.Image")));
            this.软件注册ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.软件注册ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.软件注册ToolStripButton.Name = "软件注册ToolStripButton";
            this.软件注册ToolStripButton.Size = new System.Drawing.Size(60, 53);
            this.软件注册ToolStripButton.Text = "软件注册";
            this.软件注册ToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.软件注册ToolStripButton.Click += new System.EventHandler(this.软件注册ToolStripButton_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(60, 53);
            this.toolStripButton1.Text = "官方网站";
            this.toolStripButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // 问题反馈ToolStripButton
            // 
            this.问题反馈ToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("问题反馈ToolStripButton.Image")));
            this.问题反馈ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.问题反馈ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.问题反馈ToolStripButton.Name = "问题反馈ToolStripButton";
            this.问题反馈ToolStripButton.Size = new System.Drawing.Size(60, 53);
            this.问题反馈ToolStripButton.Text = "问题反馈";
            this.问题反馈ToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.问题反馈ToolStripButton.Click += new System.EventHandler(this.问题反馈ToolStripButton_Click);
            // 
            // 远程协助ToolStripButton
            // 
            this.远程协助ToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("远程协助ToolStripButton.Image")));
            this.远程协助ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.远程协助ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.远程协助ToolStripButton.Name = "远程协助ToolStripButton";
            this.远程协助ToolStripButton.Size = new System.Drawing.Size(60, 53);
            this.远程协助ToolStripButton.Text = "远程协助";
            this.远程协助ToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.远程协助ToolStripButton.Click += new System.EventHandler(this.远程协助ToolStripButton_Click);
            // 
            // 关于软件ToolStripButton
            // 
            this.关于软件ToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("关于软件ToolStripButton.Image")));
            this.关于软件ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.关于软件ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.关于软件ToolStripButton.Name = "关于软件ToolStripButton";
            this.关于软件ToolStripButton.Size = new System.Drawing.Size(60, 53);
            this.关于软件ToolStripButton.Text = "关于软件";
            this.关于软件ToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.关于软件ToolStripButton.Click += new System.EventHandler(this.关于软件ToolStripButton_Click);
            // 
            // 税盘鉴权toolStripButton
            // 
            this.税盘鉴权toolStripButton.Image = global::GarvoDex.BillingAssistant.Properties.Resources.Setting;
            this.税盘鉴权toolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.税盘鉴权toolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.税盘鉴权toolStripButton.Name = "税盘鉴权toolStripButton";
            this.税盘鉴权toolStripButton.Size = new System.Drawing.Size(60, 53);
            this.税盘鉴权toolStripButton.Text = "税盘鉴权";
            this.税盘鉴权toolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.税盘鉴权toolStripButton.Click += new System.EventHandler(this.税盘鉴权toolStripButton_Click);
            // 
            // 退出系统ToolStripButton
            // 
            this.退出系统ToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("退出系统ToolStripButton.Image")));
            this.退出系统ToolStripButton.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.退出系统ToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.退出系统ToolStripButton.Name = "退出系统ToolStripButton";
            this.退出系统ToolStripButton.Size = new System.Drawing.Size(60, 53);
            this.退出系统ToolStripButton.Text = "退出系统";
            this.退出系统ToolStripButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.退出系统ToolStripButton.Click += new System.EventHandler(this.退出系统ToolStripButton_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.发票处理ToolStripMenuItem,
            this.信息维护ToolStripMenuItem,
            this.系统设置ToolStripMenuItem,
            this.帮助ToolStripMenuItem});
            this.menuStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(996, 25);
            this.menuStrip1.TabIndex = 10;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // 发票处理ToolStripMenuItem
            // 
            this.发票处理ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.导入发票信息ToolStripMenuItem,
            this.导入Excel信息ToolStripMenuItem,
            this.发票信息管理ToolStripMenuItem,
            this.公司员工管理ToolStripSeparator,
            this.退出系统ToolStripMenuItem,
            this.客户信息管理ToolStripSeparator});
            this.发票处理ToolStripMenuItem.Name = "发票处理ToolStripMenuItem";
            this.发票处理ToolStripMenuItem.Size = new System.Drawing.Size(84, 21);
            this.发票处理ToolStripMenuItem.Text = "发票处理(&B)";
            // 
            // 导入发票信息ToolStripMenuItem
            // 
            this.导入发票信息ToolStripMenuItem.Name = "导入发票信息ToolStripMenuItem";
            this.导入发票信息ToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.导入发票信息ToolStripMenuItem.Text = "导入单据";
            this.导入发票信息ToolStripMenuItem.Click += new System.EventHandler(this.导入发票信息ToolStripMenuItem_Click);
            // 
            // 导入Excel信息ToolStripMenuItem
            // 
            this.导入Excel信息ToolStripMenuItem.Name = "导入Excel信息ToolStripMenuItem";
            this.导入Excel信息ToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.导入Excel信息ToolStripMenuItem.Text = "导入Excel";
            this.导入Excel信息ToolStripMenuItem.Click += new System.EventHandler(this.导入Excel信息ToolStripMenuItem_Click);
            // 
            // 发票信息管理ToolStripMenuItem
            // 
            this.发票信息管理ToolStripMenuItem.Name = "发票信息管理ToolStripMenuItem";
            this.发票信息管理ToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.发票信息管理ToolStripMenuItem.Text = "发票处理";
            this.发票信息管理ToolStripMenuItem.Click += new System.EventHandler(this.发票信息管理ToolStripMenuItem_Click);
            // 
            // 公司员工管理ToolStripSeparator
            // 
            this.公司员工管理ToolStripSeparator.Name = "公司员工管理ToolStripSeparator";
            this.公司员工管理ToolStripSeparator.Size = new System.Drawing.Size(137, 6);
            // 
            // 退出系统ToolStripMenuItem
            // 
            this.退出系统ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("退出系统ToolStripMenuItem.Image")));
            this.退出系统ToolStripMenuItem.Name = "退出系统ToolStripMenuItem";
            this.退出系统ToolStripMenuItem.Size = new System.Drawing.Size(140, 22);
            this.退出系统ToolStripMenuItem.Text = "退出系统(&X)";
            this.退出系统ToolStripMenuItem.Click += new System.EventHandler(this.退出系统ToolStripMenuItem_Click);
            // 
            // 客户信息管理ToolStripSeparator
            // 
            this.客户信息管理ToolStripSeparator.Name = "客户信息管理ToolStripSeparator";
            this.客户信息管理ToolStripSeparator.Size = new System.Drawing.Size(137, 6);
            // 
            // 信息维护ToolStripMenuItem
            // 
            this.信息维护ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.客户信息管理ToolStripMenuItem,
            this.商品信息管理ToolStripMenuItem,
            this.客户开票信息对照表ToolStripMenuItem,
            this.车辆费用管理ToolStripSeparator,
            this.修改密码ToolStripMenuItem});
            this.信息维护ToolStripMenuItem.Name = "信息维护ToolStripMenuItem";
            this.信息维护ToolStripMenuItem.Size = new System.Drawing.Size(80, 21);
            this.信息维护ToolStripMenuItem.Text = "信息维护(&I)";
            // 
            // 客户信息管理ToolStripMenuItem
            // 
            this.客户信息管理ToolStripMenuItem.Name = "客户信息管理ToolStripMenuItem";
            this.客户信息管理ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.客户信息管理ToolStripMenuItem.Text = "客户信息管理(&C)";
            this.客户信息管理ToolStripMenuItem.Click += new System.EventHandler(this.客户信息管理ToolStripMenuItem_Click);
            // 
            // 商品信息管理ToolStripMenuItem
            // 
            this.商品信息管理ToolStripMenuItem.Name = "商品信息管理ToolStripMenuItem";
            this.商品信息管理ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.商品信息管理ToolStripMenuItem.Text = "商品信息管理(&P)";
            this.商品信息管理ToolStripMenuItem.Click += new System.EventHandler(this.商品信息管理ToolStripMenuItem_Click);
            // 
            // 客户开票信息对照表ToolStripMenuItem
            // 
            this.客户开票信息对照表ToolStripMenuItem.Name = "客户开票信息对照表ToolStripMenuItem";
            this.客户开票信息对照表ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.客户开票信息对照表ToolStripMenuItem.Text = "商品多开票信息管理";
            this.客户开票信息对照表ToolStripMenuItem.Click += new System.EventHandler(this.客户开票信息对照表ToolStripMenuItem_Click);
            // 
            // 车辆费用管理ToolStripSeparator
            // 
            this.车辆费用管理ToolStripSeparator.Name = "车辆费用管理ToolStripSeparator";
            this.车辆费用管理ToolStripSeparator.Size = new System.Drawing.Size(181, 6);
            // 
            // 修改密码ToolStripMenuItem
            // 
            this.修改密码ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("修改密码ToolStripMenuItem.Image")));
            this.修改密码ToolStripMenuItem.Name = "修改密码ToolStripMenuItem";
            this.修改密码ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.修改密码ToolStripMenuItem.Text = "修改密码";
            this.修改密码ToolStripMenuItem.Click += new System.EventHandler(this.修改密码ToolStripMenuItem_Click);
            // 
            // 系统设置ToolStripMenuItem
            // 
            this.系统设置ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.系统参数设置ToolStripMenuItem,
            this.数据库连接ToolStripMenuItem,
            this.更换账套ToolStripMenuItem,
            this.用户管理ToolStripMenuItem});
            this.系统设置ToolStripMenuItem.Name = "系统设置ToolStripMenuItem";
            this.系统设置ToolStripMenuItem.Size = new System.Drawing.Size(83, 21);
            this.系统设置ToolStripMenuItem.Text = "系统设置(&S)";
            // 
            // 系统参数设置ToolStripMenuItem
            // 
            this.系统参数设置ToolStripMenuItem.Name = "系统参数设置ToolStripMenuItem";
            this.系统参数设置ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.系统参数设置ToolStripMenuItem.Text = "系统参数设置";
            this.系统参数设置ToolStripMenuItem.Click += new System.EventHandler(this.系统参数设置ToolStripMenuItem_Click);
            // 
            // 数据库连接ToolStripMenuItem
            // 
            this.数据库连接ToolStripMenuItem.Name = "数据库连接ToolStripMenuItem";
            this.数据库连接ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.数据库连接ToolStripMenuItem.Text = "账套配置";
            this.数据库连接ToolStripMenuItem.Click += new System.EventHandler(this.数据库连接ToolStripMenuItem_Click);
            // 
            // 更换账套ToolStripMenuItem
            // 
            this.更换账套ToolStripMenuItem.Name = "更换账套ToolStripMenuItem";
            this.更换账套ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.更换账套ToolStripMenuItem.Text = "更换账套";
            this.更换账套ToolStripMenuItem.Click += new System.EventHandler(this.更换账套ToolStripMenuItem_Click);
            // 
            // 用户管理ToolStripMenuItem
            // 
            this.用户管理ToolStripMenuItem.Name = "用户管理ToolStripMenuItem";
            this.用户管理ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.用户管理ToolStripMenuItem.Text = "用户管理";
            this.用户管理ToolStripMenuItem.Click += new System.EventHandler(this.用户管理ToolStripMenuItem_Click);
            // 
            // 帮助ToolStripMenuItem
            // 
            this.帮助ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.关于软件ToolStripMenuItem,
            this.查询车辆费用ToolStripSeparator,
            this.软件注册ToolStripMenuItem,
            this.查询出车费用ToolStripSeparator,
            this.远程协助ToolStripMenuItem,
            this.toolStripSeparator2,
            this.在线升级ToolStripMenuItem,
            this.查官方网站ToolStripMenuItem,
            this.问题反馈ToolStripMenuItem,
            this.toolStripSeparator1,
            this.坐标查找工具ToolStripMenuItem,
            this.sQL查询工具ToolStripMenuItem});
            this.帮助ToolStripMenuItem.Name = "帮助ToolStripMenuItem";
            this.帮助ToolStripMenuItem.Size = new System.Drawing.Size(61, 21);
            this.帮助ToolStripMenuItem.Text = "帮助(&H)";
            // 
            // 关于软件ToolStripMenuItem
            // 
            this.关于软件ToolStripMenuItem.Name = "关于软件ToolStripMenuItem";
            this.关于软件ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.关于软件ToolStripMenuItem.Text = "关于软件";
            this.关于软件ToolStripMenuItem.Click += new System.EventHandler(this.关于软件ToolStripMenuItem_Click);
            // 
            // 查询车辆费用ToolStripSeparator
            // 
            this.查询车辆费用ToolStripSeparator.Name = "查询车辆费用ToolStripSeparator";
            this.查询车辆费用ToolStripSeparator.Size = new System.Drawing.Size(145, 6);
            // 
            // 软件注册ToolStripMenuItem
            // 
            this.软件注册ToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("软件注册ToolStripMenuItem.Image")));
            this.软件注册ToolStripMenuItem.Name = "软件注册ToolStripMenuItem";
            this.软件注册ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.软件注册ToolStripMenuItem.Text = "软件注册(&R)";
            this.软件注册ToolStripMenuItem.Click += new System.EventHandler(this.软件注册ToolStripMenuItem_Click);
            // 
            // 查询出车费用ToolStripSeparator
            // 
            this.查询出车费用ToolStripSeparator.Name = "查询出车费用ToolStripSeparator";
            this.查询出车费用ToolStripSeparator.Size = new System.Drawing.Size(145, 6);
            // 
            // 远程协助ToolStripMenuItem
            // 
            this.远程协助ToolStripMenuItem.Name = "远程协助ToolStripMenuItem";
            this.远程协助ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.远程协助ToolStripMenuItem.Text = "远程协助";
            this.远程协助ToolStripMenuItem.Click += new System.EventHandler(this.远程协助ToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(145, 6);
            // 
            // 在线升级ToolStripMenuItem
            // 
            this.在线升级ToolStripMenuItem.Name = "在线升级ToolStripMenuItem";
            this.在线升级ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.在线升级ToolStripMenuItem.Text = "在线升级";
            this.在线升级ToolStripMenuItem.Click += new System.EventHandler(this.在线升级ToolStripMenuItem_Click);
            // 
            // 查官方网站ToolStripMenuItem
            // 
            this.查官方网站ToolStripMenuItem.Name = "查官方网站ToolStripMenuItem";
            this.查官方网站ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.查官方网站ToolStripMenuItem.Text = "官方网站";
            this.查官方网站ToolStripMenuItem.Click += new System.EventHandler(this.查官方网站ToolStripMenuItem_Click);
            // 
            // 问题反馈ToolStripMenuItem
            // 
            this.问题反馈ToolStripMenuItem.Name = "问题反馈ToolStripMenuItem";
            this.问题反馈ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.问题反馈ToolStripMenuItem.Text = "问题反馈";
            this.问题反馈ToolStripMenuItem.Click += new System.EventHandler(this.问题反馈ToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(145, 6);
            // 
            // 坐标查找工具ToolStripMenuItem
            // 
            this.坐标查找工具ToolStripMenuItem.Name = "坐标查找工具ToolStripMenuItem";
            this.坐标查找工具ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.坐标查找工具ToolStripMenuItem.Text = "坐标查找工具";
            this.坐标查找工具ToolStripMenuItem.Click += new System.EventHandler(this.坐标查找工具ToolStripMenuItem_Click);
            // 
            // sQL查询工具ToolStripMenuItem
            // 
            this.sQL查询工具ToolStripMenuItem.Name = "sQL查询工具ToolStripMenuItem";
            this.sQL查询工具ToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
            this.sQL查询工具ToolStripMenuItem.Text = "SQL查询工具";
            this.sQL查询工具ToolStripMenuItem.Click += new System.EventHandler(this.sQL查询工具ToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblCommandStatus,
            this.lblCurrentUser,
            this.lblCalendar});
            this.statusStrip1.Location = new System.Drawing.Point(0, 428);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(996, 22);
            this.statusStrip1.TabIndex = 14;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lblCommandStatus
            // 
            this.lblCommandStatus.Name = "lblCommandStatus";
            this.lblCommandStatus.Size = new System.Drawing.Size(425, 17);
            this.lblCommandStatus.Spring = true;
            this.lblCommandStatus.Text = "toolStripStatusLabel1";
            this.lblCommandStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblCurrentUser
            // 
            this.lblCurrentUser.Name = "lblCurrentUser";
            this.lblCurrentUser.Size = new System.Drawing.Size(425, 17);
            this.lblCurrentUser.Spring = true;
            this.lblCurrentUser.Text = "toolStripStatusLabel1";
            this.lblCurrentUser.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCalendar
            // 
            this.lblCalendar.Name = "lblCalendar";
            this.lblCalendar.Size = new System.Drawing.Size(131, 17);
            this.lblCalendar.Text = "toolStripStatusLabel1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.xtraTabControl1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 81);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(996, 347);
            this.panel1.TabIndex = 16;
            // 
            // xtraTabControl1
            // 
            this.xtraTabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraTabControl1.Location = new System.Drawing.Point(0, 0);
            this.xtraTabControl1.Name = "xtraTabControl1";
            this.xtraTabControl1.SelectedTabPage = this.xtraTabPage1;
            this.xtraTabControl1.Size = new System.Drawing.Size(996, 347);
            this.xtraTabControl1.TabIndex = 0;
            this.xtraTabControl1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.xtraTabPage1,
            this.xtraTabPage3,
            this.xtraTabPage4,
            this.xtraTabPage5});
            this.xtraTabControl1.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.xtraTabControl1_SelectedPageChanged);
            // 
            // xtraTabPage1
            // 
            this.xtraTabPage1.Name = "xtraTabPage1";
            this.xtraTabPage1.Size = new System.Drawing.Size(990, 318);
            this.xtraTabPage1.Text = "待处理发票";
            // 
            // xtraTabPage3
            // 
            this.xtraTabPage3.Name = "xtraTabPage3";
            this.xtraTabPage3.Size = new System.Drawing.Size(990, 318);
            this.xtraTabPage3.Text = "已导出发票";
            // 
            // xtraTabPage4
            // 
            this.xtraTabPage4.Name = "xtraTabPage4";
            this.xtraTabPage4.Size = new System.Drawing.Size(990, 318);
            this.xtraTabPage4.Text = "废置发票";
            // 
            // xtraTabPage5
            // 
            this.xtraTabPage5.Name = "xtraTabPage5";
            this.xtraTabPage5.Size = new System.Drawing.Size(990, 318);
            this.xtraTabPage5.Text = "开票报表";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 300000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // NewMainForm
            // 
            this.AllowMdiBar = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(996, 450);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.Name = "NewMainForm";
            this.Text = "管家婆开票通";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NewMainForm_FormClosing);
            this.Load += new System.EventHandler(this.NewMainForm_Load);
            this.Shown += new System.EventHandler(this.NewMainForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xtraTabControl1)).EndInit();
            this.xtraTabControl1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.Utils.ImageCollection imageCollection1;

        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton 发票管理ToolStripButton;
        private System.Windows.Forms.ToolStripButton 客户信息管理ToolStripButton;
        private System.Windows.Forms.ToolStripButton 商品管理ToolStripButton;
        private System.Windows.Forms.ToolStripButton 密码修改ToolStripButton;
        private System.Windows.Forms.ToolStripButton 系统参数设置ToolStripButton;
        private System.Windows.Forms.ToolStripButton 数据库连接配置ToolStripButton;
        private System.Windows.Forms.ToolStripButton 关于软件ToolStripButton;
        private System.Windows.Forms.ToolStripButton 软件注册ToolStripButton;
        private System.Windows.Forms.ToolStripButton 问题反馈ToolStripButton;
        private System.Windows.Forms.ToolStripButton 退出系统ToolStripButton;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 发票处理ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 发票信息管理ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator 公司员工管理ToolStripSeparator;
        private System.Windows.Forms.ToolStripMenuItem 退出系统ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator 客户信息管理ToolStripSeparator;
        private System.Windows.Forms.ToolStripMenuItem 信息维护ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 客户信息管理ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 商品信息管理ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator 车辆费用管理ToolStripSeparator;
        private System.Windows.Forms.ToolStripMenuItem 修改密码ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 系统设置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 系统参数设置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 数据库连接ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 帮助ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 关于软件ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator 查询车辆费用ToolStripSeparator;
        private System.Windows.Forms.ToolStripMenuItem 软件注册ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator 查询出车费用ToolStripSeparator;
        private System.Windows.Forms.ToolStripMenuItem 查官方网站ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 问题反馈ToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblCommandStatus;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripStatusLabel lblCurrentUser;
        private System.Windows.Forms.ToolStripStatusLabel lblCalendar;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem 在线升级ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 导入发票信息ToolStripMenuItem;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem 远程协助ToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton 远程协助ToolStripButton;
        private System.Windows.Forms.ToolStripButton 导入ExceltoolStripButton;
        private System.Windows.Forms.ToolStripMenuItem 导入Excel信息ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 更换账套ToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private DevExpress.XtraTab.XtraTabControl xtraTabControl1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage1;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage3;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage4;
        private DevExpress.XtraTab.XtraTabPage xtraTabPage5;
        private System.Windows.Forms.ToolStripButton 导入发票toolStripButton1;
        private System.Windows.Forms.ToolStripMenuItem 用户管理ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 客户开票信息对照表ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 坐标查找工具ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sQL查询工具ToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripButton 税盘鉴权toolStripButton;
    }
}

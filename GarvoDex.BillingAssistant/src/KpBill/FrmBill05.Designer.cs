namespace GarvoDex.BillingAssistant.UI.KpBill
{
    partial class FrmBill05
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmBill05));
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.splitContainerControl1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.winGridView1 = new WHC.Pager.WinControl.WinGridView();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.winGridView2 = new WHC.Pager.WinControl.WinGridView();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.DownRmenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.保存列配置ToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.UpRmenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.保存列配置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.DownRmenu.SuspendLayout();
            this.UpRmenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.toolStrip1);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(1103, 53);
            this.panelControl1.TabIndex = 2;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2});
            this.toolStrip1.Location = new System.Drawing.Point(2, 2);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1099, 49);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(36, 46);
            this.toolStripButton1.Text = "刷新";
            this.toolStripButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(36, 46);
            this.toolStripButton2.Text = "查询";
            this.toolStripButton2.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click_1);
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerControl1.Horizontal = false;
            this.splitContainerControl1.Location = new System.Drawing.Point(0, 53);
            this.splitContainerControl1.Name = "splitContainerControl1";
            this.splitContainerControl1.Panel1.Controls.Add(this.groupBox3);
            this.splitContainerControl1.Panel1.Text = "Panel1";
            this.splitContainerControl1.Panel2.Controls.Add(this.groupBox4);
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(1103, 421);
            this.splitContainerControl1.SplitterPosition = 204;
            this.splitContainerControl1.TabIndex = 11;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.winGridView1);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox3.Location = new System.Drawing.Point(0, 0);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(1103, 204);
            this.groupBox3.TabIndex = 10;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "开票汇总表";
            // 
            // winGridView1
            // 
            this.winGridView1.AppendedMenu = null;
            this.winGridView1.ColumnNameAlias = ((System.Collections.Generic.Dictionary<string, string>)(resources.GetObject("winGridView1.ColumnNameAlias")));
            this.winGridView1.DataSource = null;
            this.winGridView1.DisplayColumns = "";
            this.winGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.winGridView1.FixedColumns = null;
            this.winGridView1.Location = new System.Drawing.Point(3, 18);
            this.winGridView1.MinimumSize = new System.Drawing.Size(540, 0);
            this.winGridView1.Name = "winGridView1";
            this.winGridView1.PrintTitle = "";
            this.winGridView1.ShowAddMenu = true;
            this.winGridView1.ShowCheckBox = false;
            this.winGridView1.ShowDeleteMenu = true;
            this.winGridView1.ShowEditMenu = true;
            this.winGridView1.ShowExportButton = true;
            this.winGridView1.Size = new System.Drawing.Size(1097, 183);
            this.winGridView1.TabIndex = 5;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.winGridView2);
            this.groupBox4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox4.Location = new System.Drawing.Point(0, 0);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(1103, 212);
            this.groupBox4.TabIndex = 7;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "开票明细表";
            // 
            // winGridView2
            // 
            this.winGridView2.AppendedMenu = null;
            this.winGridView2.ColumnNameAlias = ((System.Collections.Generic.Dictionary<string, string>)(resources.GetObject("winGridView2.ColumnNameAlias")));
            this.winGridView2.DataSource = null;
            this.winGridView2.DisplayColumns = "";
            this.winGridView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.winGridView2.FixedColumns = null;
            this.winGridView2.Location = new System.Drawing.Point(3, 18);
            this.winGridView2.MinimumSize = new System.Drawing.Size(540, 0);
            this.winGridView2.Name = "winGridView2";
            this.winGridView2.PrintTitle = "";
            this.winGridView2.ShowAddMenu = true;
            this.winGridView2.ShowCheckBox = false;
            this.winGridView2.ShowDeleteMenu = true;
            this.winGridView2.ShowEditMenu = true;
            this.winGridView2.ShowExportButton = true;
            this.winGridView2.Size = new System.Drawing.Size(1097, 191);
            this.winGridView2.TabIndex = 2;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // DownRmenu
            // 
            this.DownRmenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.保存列配置ToolStripMenuItem1});
            this.DownRmenu.Name = "DownRmenu";
            this.DownRmenu.Size = new System.Drawing.Size(137, 26);
            // 
            // 保存列配置ToolStripMenuItem1
            // 
            this.保存列配置ToolStripMenuItem1.Name = "保存列配置ToolStripMenuItem1";
            this.保存列配置ToolStripMenuItem1.Size = new System.Drawing.Size(180, 22);
            this.保存列配置ToolStripMenuItem1.Text = "保存列配置";
            this.保存列配置ToolStripMenuItem1.Click += new System.EventHandler(this.保存列配置ToolStripMenuItem1_Click);
            // 
            // UpRmenu
            // 
            this.UpRmenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.保存列配置ToolStripMenuItem});
            this.UpRmenu.Name = "UpRmenu";
            this.UpRmenu.Size = new System.Drawing.Size(181, 48);
            // 
            // 保存列配置ToolStripMenuItem
            // 
            this.保存列配置ToolStripMenuItem.Name = "保存列配置ToolStripMenuItem";
            this.保存列配置ToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.保存列配置ToolStripMenuItem.Text = "保存列配置";
            this.保存列配置ToolStripMenuItem.Click += new System.EventHandler(this.保存列配置ToolStripMenuItem_Click);
            // 
            // FrmBill05
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1103, 474);
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.panelControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmBill05";
            this.Text = "开票报表";
            this.Load += new System.EventHandler(this.FrmBill05_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.DownRmenu.ResumeLayout(false);
            this.UpRmenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private DevExpress.XtraEditors.PanelControl panelControl1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private DevExpress.XtraEditors.SplitContainerControl splitContainerControl1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private WHC.Pager.WinControl.WinGridView winGridView2;
        private System.Windows.Forms.Timer timer1;
        public WHC.Pager.WinControl.WinGridView winGridView1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ContextMenuStrip DownRmenu;
        private System.Windows.Forms.ToolStripMenuItem 保存列配置ToolStripMenuItem1;
        private System.Windows.Forms.ContextMenuStrip UpRmenu;
        private System.Windows.Forms.ToolStripMenuItem 保存列配置ToolStripMenuItem;
    }
}

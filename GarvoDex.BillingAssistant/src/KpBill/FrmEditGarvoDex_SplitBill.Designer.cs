namespace GarvoDex.BillingAssistant.UI.KpBill
{
    partial class FrmEditGarvoDex_SplitBill
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmEditGarvoDex_SplitBill));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.winGridView1 = new WHC.Pager.WinControl.WinGridView();
            this.BtnSplit = new DevExpress.XtraEditors.SimpleButton();
            this.BtnOk = new DevExpress.XtraEditors.SimpleButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.winGridView2 = new WHC.Pager.WinControl.WinGridView();
            this.panel2 = new System.Windows.Forms.Panel();
            this.groupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.winGridView1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(1219, 350);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "待拆分发票详情";
            // 
            // winGridView1
            // 
            this.winGridView1.AppendedMenu = null;
            this.winGridView1.ColumnNameAlias = ((System.Collections.Generic.Dictionary<string, string>)(resources.GetObject("winGridView1.ColumnNameAlias")));
            this.winGridView1.DataSource = null;
            this.winGridView1.DisplayColumns = "";
            this.winGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.winGridView1.FixedColumns = null;
            this.winGridView1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.winGridView1.Location = new System.Drawing.Point(3, 18);
            this.winGridView1.MinimumSize = new System.Drawing.Size(540, 0);
            this.winGridView1.Name = "winGridView1";
            this.winGridView1.PrintTitle = "";
            this.winGridView1.ShowAddMenu = false;
            this.winGridView1.ShowCheckBox = false;
            this.winGridView1.ShowDeleteMenu = false;
            this.winGridView1.ShowEditMenu = true;
            this.winGridView1.ShowExportButton = false;
            this.winGridView1.Size = new System.Drawing.Size(1213, 329);
            this.winGridView1.TabIndex = 3;
            this.winGridView1.Load += new System.EventHandler(this.winGridView1_Load);
            // 
            // BtnSplit
            // 
            this.BtnSplit.Location = new System.Drawing.Point(1051, 353);
            this.BtnSplit.Name = "BtnSplit";
            this.BtnSplit.Size = new System.Drawing.Size(160, 25);
            this.BtnSplit.TabIndex = 4;
            this.BtnSplit.Text = "按以上数量预拆分";
            this.BtnSplit.Click += new System.EventHandler(this.BtnSplit_Click);
            // 
            // BtnOk
            // 
            this.BtnOk.Location = new System.Drawing.Point(1050, 741);
            this.BtnOk.Name = "BtnOk";
            this.BtnOk.Size = new System.Drawing.Size(160, 25);
            this.BtnOk.TabIndex = 3;
            this.BtnOk.Text = "确认拆分";
            this.BtnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.BtnOk);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1219, 773);
            this.panel1.TabIndex = 11;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.groupBox2);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel3.Location = new System.Drawing.Point(0, 385);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(1219, 350);
            this.panel3.TabIndex = 11;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.winGridView2);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(1219, 350);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "预拆分发票详情";
            // 
            // winGridView2
            // 
            this.winGridView2.AppendedMenu = null;
            this.winGridView2.ColumnNameAlias = ((System.Collections.Generic.Dictionary<string, string>)(resources.GetObject("winGridView2.ColumnNameAlias")));
            this.winGridView2.DataSource = null;
            this.winGridView2.DisplayColumns = "";
            this.winGridView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.winGridView2.FixedColumns = null;
            this.winGridView2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.winGridView2.Location = new System.Drawing.Point(3, 18);
            this.winGridView2.MinimumSize = new System.Drawing.Size(540, 0);
            this.winGridView2.Name = "winGridView2";
            this.winGridView2.PrintTitle = "";
            this.winGridView2.ShowAddMenu = false;
            this.winGridView2.ShowCheckBox = false;
            this.winGridView2.ShowDeleteMenu = false;
            this.winGridView2.ShowEditMenu = true;
            this.winGridView2.ShowExportButton = false;
            this.winGridView2.Size = new System.Drawing.Size(1213, 329);
            this.winGridView2.TabIndex = 3;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.BtnSplit);
            this.panel2.Controls.Add(this.groupBox1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1219, 385);
            this.panel2.TabIndex = 11;
            // 
            // FrmEditGarvoDex_SplitBill
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1219, 773);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FrmEditGarvoDex_SplitBill";
            this.Text = "待拆分发票";
            this.Load += new System.EventHandler(this.FrmEditGarvoDex_SplitBill_Load);
            this.groupBox1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox groupBox1;
        private WHC.Pager.WinControl.WinGridView winGridView1;
        private WHC.Pager.WinControl.WinGridView winGridView2;
        private DevExpress.XtraEditors.SimpleButton BtnOk;
        private DevExpress.XtraEditors.SimpleButton BtnSplit;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.GroupBox groupBox2;
    }
}

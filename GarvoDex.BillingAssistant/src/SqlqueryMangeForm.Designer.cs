namespace GarvoDex.BillingAssistant.UI
{
    partial class SqlqueryMangeForm
    {
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.txtSql = new DevExpress.XtraEditors.MemoEdit();
            this.grid = new System.Windows.Forms.DataGridView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnRun = new DevExpress.XtraEditors.SimpleButton();
            this.lblStatus = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.txtSql);
            this.splitContainer1.Panel2.Controls.Add(this.grid);
            this.txtSql.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtSql.Font = new System.Drawing.Font("Courier New", 10F);
            this.txtSql.Name = "txtSql";
            this.grid.AllowUserToAddRows = false;
            this.grid.ReadOnly = true;
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.Name = "grid";
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Height = 34;
            this.panel1.Controls.Add(this.lblStatus);
            this.panel1.Controls.Add(this.btnRun);
            this.btnRun.Location = new System.Drawing.Point(6, 5);
            this.btnRun.Size = new System.Drawing.Size(90, 24);
            this.btnRun.Text = "执行(F5)";
            this.btnRun.Click += new System.EventHandler(this.btnRun_Click);
            this.lblStatus.Location = new System.Drawing.Point(110, 10);
            this.lblStatus.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.panel1);
            this.Name = "SqlqueryMangeForm";
            this.Text = "SQL查询工具";
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer1;
        private DevExpress.XtraEditors.MemoEdit txtSql;
        private System.Windows.Forms.DataGridView grid;
        private System.Windows.Forms.Panel panel1;
        private DevExpress.XtraEditors.SimpleButton btnRun;
        private System.Windows.Forms.Label lblStatus;
    }
}

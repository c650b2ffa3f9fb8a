namespace GarvoDex.BillingAssistant.UI
{
    partial class RegDlg
    {
        private void InitializeComponent()
        {
            this.lblTrial = new System.Windows.Forms.Label();
            this.txtMachine = new DevExpress.XtraEditors.TextEdit();
            this.txtCode = new DevExpress.XtraEditors.TextEdit();
            this.btnCopy = new DevExpress.XtraEditors.SimpleButton();
            this.btnRegister = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            this.lblTrial.Location = new System.Drawing.Point(20, 15);
            this.lblTrial.AutoSize = true;
            this.Controls.Add(new System.Windows.Forms.Label { Text = "机器码", Location = new System.Drawing.Point(20, 48), AutoSize = true });
            this.txtMachine.Location = new System.Drawing.Point(90, 45);
            this.txtMachine.Size = new System.Drawing.Size(230, 22);
            this.txtMachine.Properties.ReadOnly = true;
            this.btnCopy.Location = new System.Drawing.Point(330, 44);
            this.btnCopy.Text = "复制";
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            this.Controls.Add(new System.Windows.Forms.Label { Text = "注册码", Location = new System.Drawing.Point(20, 83), AutoSize = true });
            this.txtCode.Location = new System.Drawing.Point(90, 80);
            this.txtCode.Size = new System.Drawing.Size(315, 22);
            this.btnRegister.Location = new System.Drawing.Point(220, 120);
            this.btnRegister.Text = "注册";
            this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
            this.btnCancel.Location = new System.Drawing.Point(330, 120);
            this.btnCancel.Text = "关闭";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblTrial, this.txtMachine, this.btnCopy, this.txtCode, this.btnRegister, this.btnCancel });
            this.AcceptButton = this.btnRegister;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(430, 160);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Name = "RegDlg";
            this.Text = "软件注册";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblTrial;
        private DevExpress.XtraEditors.TextEdit txtMachine;
        private DevExpress.XtraEditors.TextEdit txtCode;
        private DevExpress.XtraEditors.SimpleButton btnCopy;
        private DevExpress.XtraEditors.SimpleButton btnRegister;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
    }
}

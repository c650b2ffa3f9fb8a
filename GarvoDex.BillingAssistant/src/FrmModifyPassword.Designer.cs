namespace GarvoDex.BillingAssistant.UI
{
    partial class FrmModifyPassword
    {
        private void InitializeComponent()
        {
            this.txtUser = new DevExpress.XtraEditors.TextEdit();
            this.txtOld = new DevExpress.XtraEditors.TextEdit();
            this.txtNew = new DevExpress.XtraEditors.TextEdit();
            this.txtConfirm = new DevExpress.XtraEditors.TextEdit();
            this.btnOK = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            string[] captions = { "用户名", "原密码", "新密码", "确认密码" };
            System.Windows.Forms.TextBox[] boxes = { this.txtUser, this.txtOld, this.txtNew, this.txtConfirm };
            for (int i = 0; i < boxes.Length; i++)
            {
                this.Controls.Add(new System.Windows.Forms.Label { Text = captions[i], Location = new System.Drawing.Point(20, 23 + i * 32), AutoSize = true });
                boxes[i].Location = new System.Drawing.Point(100, 20 + i * 32);
                boxes[i].Size = new System.Drawing.Size(200, 22);
                boxes[i].TabIndex = i;
                if (i > 0) boxes[i].PasswordChar = '*';
                this.Controls.Add(boxes[i]);
            }
            this.txtUser.Properties.ReadOnly = true;
            this.btnOK.Location = new System.Drawing.Point(100, 152);
            this.btnOK.Text = "确定(&O)";
            this.btnOK.TabIndex = 4;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.btnCancel.Location = new System.Drawing.Point(210, 152);
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(330, 195);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Name = "FrmModifyPassword";
            this.Text = "修改密码";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.TextEdit txtUser;
        private DevExpress.XtraEditors.TextEdit txtOld;
        private DevExpress.XtraEditors.TextEdit txtNew;
        private DevExpress.XtraEditors.TextEdit txtConfirm;
        private DevExpress.XtraEditors.SimpleButton btnOK;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
    }
}

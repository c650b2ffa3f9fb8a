using System;
using System.Drawing;
using System.Windows.Forms;
using WHC.Framework.BaseUI;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>关联单据查询: asks for the full number of a bill; the caller lists the bills made from it.</summary>
    public class FrmBillFindRelateByFullID : BaseForm
    {
        public TextBox txtSaleNo;
        Label label1;
        Button btnOK, btnCancel;

        public FrmBillFindRelateByFullID()
        {
            InitializeComponent();
        }

        void btnOK_Click(object sender, EventArgs e)
        {
            if (txtSaleNo.Text.Trim().Length == 0)
            {
                MessageDxUtil.ShowWarning("请输入完整的单据编号。");
                return;
            }
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.txtSaleNo = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(20, 24);
            this.label1.Text = "完整单据编号：";
            this.txtSaleNo.Location = new Point(115, 20);
            this.txtSaleNo.Size = new Size(265, 21);
            this.btnOK.Location = new Point(200, 60);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(295, 60);
            this.btnCancel.Text = "取消";
            this.Controls.AddRange(new Control[] { this.label1, this.txtSaleNo, this.btnOK, this.btnCancel });
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(400, 100);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmBillFindRelateByFullID";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "关联单据查询";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

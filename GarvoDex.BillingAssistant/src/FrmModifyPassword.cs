using System;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;

namespace GarvoDex.BillingAssistant.UI
{
    /// <summary>修改密码: the logged-in user changes his own password after giving the old one.</summary>
    public partial class FrmModifyPassword : BaseForm
    {
        public FrmModifyPassword()
        {
            InitializeComponent();
            txtUser.Text = Portal.gc.UserName;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string lim = "";
            if (!DbHelper.Validation(ref lim, Portal.gc.UserName, txtOld.Text))
            {
                MessageDxUtil.ShowWarning("原密码不正确");
                txtOld.Focus();
                return;
            }
            if (txtNew.Text != txtConfirm.Text)
            {
                MessageDxUtil.ShowWarning("两次输入的新密码不一致");
                txtConfirm.Focus();
                return;
            }
            if (DbHelper.ModifyPassword(Portal.gc.UserName, txtNew.Text))
            {
                MessageDxUtil.ShowTips("密码修改成功");
                DialogResult = DialogResult.OK;
            }
            else
                MessageDxUtil.ShowError("密码修改失败");
        }
    }
}

using System;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;

namespace GarvoDex.BillingAssistant.UI
{
    /// <summary>软件注册 (unregistered): shows the machine code and sends a registration code to the registration server.</summary>
    public partial class RegDlg : BaseForm
    {
        static RegDlg instance;

        public static RegDlg Instance()
        {
            if (instance == null || instance.IsDisposed) instance = new RegDlg();
            return instance;
        }

        public RegDlg()
        {
            InitializeComponent();
            txtMachine.Text = HardwareInfoHelper.GetMacAddress();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            lblTrial.Text = string.Format("未注册，还可试用{0}天", Portal.gc.remainDay);
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(txtCode.Text))
            {
                MessageDxUtil.ShowWarning("请输入注册码");
                return;
            }
            string message;
            if (Portal.gc.Register(txtCode.Text.Trim(), out message))
            {
                MessageDxUtil.ShowTips("注册成功：" + Portal.gc.clientCompanyName);
                DialogResult = DialogResult.OK;
            }
            else
                MessageDxUtil.ShowError("注册失败：" + message);
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(txtMachine.Text);
        }
    }
}

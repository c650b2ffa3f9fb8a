using System;
using System.Drawing;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;

namespace GarvoDex.BillingAssistant.UI
{
    /// <summary>软件注册 (registered): shows to whom this copy is registered.</summary>
    public class RegDlg2 : BaseForm
    {
        static RegDlg2 instance;
        readonly Label lblInfo = new Label { Location = new Point(20, 20), AutoSize = true };

        public static RegDlg2 Instance()
        {
            if (instance == null || instance.IsDisposed) instance = new RegDlg2();
            return instance;
        }

        public RegDlg2()
        {
            Button ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(250, 100) };
            Controls.Add(lblInfo);
            Controls.Add(ok);
            AcceptButton = CancelButton = ok;
            ClientSize = new Size(340, 140);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "软件注册";
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            lblInfo.Text = string.Format("本软件已注册\r\n\r\n注册单位：{0}\r\n机器码：{1}", Portal.gc.clientCompanyName, HardwareInfoHelper.GetMacAddress());
        }
    }
}

using System.Drawing;
using System.Windows.Forms;

namespace GarvoDex.BillingAssistant.Utils
{
    public static class HelperForm
    {
        /// <summary>Modal password prompt: the text typed on OK, null on cancel.</summary>
        public static string ShowPassWordInput()
        {
            using (var f = new Form { Text = "请输入密码", FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MaximizeBox = false, MinimizeBox = false, ShowInTaskbar = false, ClientSize = new Size(260, 70) })
            {
                var box = new TextBox { UseSystemPasswordChar = true, Location = new Point(10, 10), Width = 240 };
                var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(94, 38) };
                var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(175, 38) };
                f.Controls.AddRange(new Control[] { box, ok, cancel });
                f.AcceptButton = ok;
                f.CancelButton = cancel;
                return f.ShowDialog() == DialogResult.OK ? box.Text : null;
            }
        }
    }
}

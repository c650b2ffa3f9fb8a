using System.Data;
using System.Linq;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.Properties;
using WHC.Framework.Commons;

namespace GarvoDex.BillingAssistant.UI.AccountBook
{
    /// <summary>Picks the T_Version rows that the hidden 更新版本库 menu overwrites with the editors' SQL.</summary>
    public class SysVersionselectForm : Form
    {
        /// <summary>true: every template is written; false: only the visible editors.</summary>
        public bool isall;
        /// <summary>The checked names, quoted and comma-separated for "name in(...)".</summary>
        public string version = "";

        public SysVersionselectForm()
        {
            Text = "选择要更新的版本";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(340, 420);
            var list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
            var all = new CheckBox { Dock = DockStyle.Top, Text = "更新全部SQL（不勾选时只更新可见的SQL）" };
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "确定" };
            bar.Controls.AddRange(new Control[] { cancel, ok });
            Controls.AddRange(new Control[] { list, all, bar });
            AcceptButton = ok;
            CancelButton = cancel;
            foreach (DataRow r in new OleDbHelper(Resources.SysVersion).ExecuteDataSet("select Name from T_Version order by Class,Type,ID").Tables[0].Rows)
                list.Items.Add(r["Name"].ToString());
            ok.Click += (s, e) =>
            {
                if (list.CheckedItems.Count == 0) return;
                isall = all.Checked;
                version = string.Join(",", list.CheckedItems.Cast<string>().Select(n => "'" + n.Replace("'", "''") + "'"));
                DialogResult = DialogResult.OK;
            };
        }
    }
}

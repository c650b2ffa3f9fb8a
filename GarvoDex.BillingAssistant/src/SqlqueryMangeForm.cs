using System;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;

namespace GarvoDex.BillingAssistant.UI
{
    /// <summary>SQL查询工具: runs the typed SQL on the account-book database and shows the result.</summary>
    public partial class SqlqueryMangeForm : BaseForm
    {
        public SqlqueryMangeForm()
        {
            InitializeComponent();
        }

        private void btnRun_Click(object sender, EventArgs e)
        {
            string sql = txtSql.SelectionLength > 0 ? txtSql.SelectedText : txtSql.Text;
            if (string.IsNullOrWhiteSpace(sql)) return;
            try
            {
                grid.DataSource = DbHelper.GetData(sql);
                lblStatus.Text = string.Format("共 {0} 行", grid.Rows.Count);
            }
            catch (Exception ex)
            {
                grid.DataSource = null;
                lblStatus.Text = ex.Message;
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F5)
            {
                btnRun_Click(this, EventArgs.Empty);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }

    /// <summary>执行SQL: the same tool opened from the older menu entry.</summary>
    public class FrmExecuteSQL : SqlqueryMangeForm
    {
        public FrmExecuteSQL()
        {
            Text = "执行SQL";
        }
    }
}

using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using GarvoDex.BillingAssistant.UI.Settings;

namespace GarvoDex.BillingAssistant.UI.UserManger
{
    /// <summary>用户管理: the operators in GarvoDex_loginuser; rights are set in RightsMgForm.</summary>
    public partial class UserForm : BaseForm
    {
        public UserForm()
        {
            InitializeComponent();
        }

        private void UserForm_Load(object sender, EventArgs e)
        {
            // 操作员设置 rights: 查看 100, 添加 101, 修改 102, 删除 103
            if (!Portal.gc.UserName.Equals("admin"))
            {
                btnAdd.Visible = btnRights.Visible = Portal.gc.GetLimit(OperatorLimit.Limit_OperatorSetting_query + 1);
                btnEdit.Visible = Portal.gc.GetLimit(OperatorLimit.Limit_OperatorSetting_query + 2);
                btnDelete.Visible = Portal.gc.GetLimit(OperatorLimit.Limit_OperatorSetting_query + 3);
            }
            BindData();
        }

        void BindData()
        {
            grid.DataSource = DbHelper.GetData("SELECT id 编号, username 用户名 FROM GarvoDex_loginuser ORDER BY id");
        }

        static int Exec(string sql, params object[] values)
        {
            using (SqlConnection con = new SqlConnection(ConnectionInfo.getConnString()))
            using (SqlCommand cmd = new SqlCommand(sql, con))
            {
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
                con.Open();
                return Convert.ToInt32(cmd.ExecuteScalar() ?? 0);
            }
        }

        bool Selected(out int id, out string name)
        {
            id = 0; name = null;
            if (grid.CurrentRow == null)
            {
                MessageDxUtil.ShowWarning("请选择用户");
                return false;
            }
            id = Convert.ToInt32(grid.CurrentRow.Cells[0].Value);
            name = Convert.ToString(grid.CurrentRow.Cells[1].Value);
            return true;
        }

        /// <summary>Asks for a user name and password; false when cancelled or the name is empty or taken.</summary>
        bool AskUser(int id, ref string name, out string password)
        {
            password = null;
            using (Form dlg = new Form { Text = id == 0 ? "添加用户" : "修改用户", ClientSize = new System.Drawing.Size(300, 130), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MaximizeBox = false, MinimizeBox = false })
            {
                TextBox txtName = new TextBox { Text = name, Location = new System.Drawing.Point(90, 15), Width = 180 };
                TextBox txtPwd = new TextBox { PasswordChar = '*', Location = new System.Drawing.Point(90, 50), Width = 180 };
                Button ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(110, 90) };
                dlg.Controls.AddRange(new Control[] { new Label { Text = "用户名", Location = new System.Drawing.Point(20, 18), AutoSize = true }, txtName,
                    new Label { Text = id == 0 ? "密码" : "新密码", Location = new System.Drawing.Point(20, 53), AutoSize = true }, txtPwd, ok,
                    new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(195, 90) } });
                dlg.AcceptButton = ok;
                if (id != 0) new ToolTip().SetToolTip(txtPwd, "留空则不修改密码");
                if (dlg.ShowDialog(this) != DialogResult.OK) return false;
                name = txtName.Text.Trim();
                password = txtPwd.Text;
            }
            if (name.Length == 0)
            {
                MessageDxUtil.ShowWarning("用户名不能为空");
                return false;
            }
            if (Exec("SELECT COUNT(*) FROM GarvoDex_loginuser WHERE username=@p0 AND id<>@p1", name, id) > 0)
            {
                MessageDxUtil.ShowWarning("用户名已存在");
                return false;
            }
            return true;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string name = "", pwd;
            if (!AskUser(0, ref name, out pwd)) return;
            // a new user starts without rights
            Exec("INSERT INTO GarvoDex_loginuser (username, password, lim) VALUES (@p0, @p1, @p2)", name, pwd, "".PadRight(8000, '0'));
            BindData();
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            int id; string name, pwd;
            if (!Selected(out id, out name)) return;
            string old = name;
            if (old == "admin" && Portal.gc.UserName != "admin")
            {
                MessageDxUtil.ShowWarning("只有admin可以修改admin用户");
                return;
            }
            if (!AskUser(id, ref name, out pwd)) return;
            if (old == "admin") name = old;
            if (pwd.Length > 0)
                Exec("UPDATE GarvoDex_loginuser SET username=@p0, password=@p1 WHERE id=@p2", name, pwd, id);
            else
                Exec("UPDATE GarvoDex_loginuser SET username=@p0 WHERE id=@p1", name, id);
            if (old == Portal.gc.UserName) Portal.gc.UserName = name;
            BindData();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            int id; string name;
            if (!Selected(out id, out name)) return;
            if (name == "admin" || name == Portal.gc.UserName)
            {
                MessageDxUtil.ShowWarning("不能删除admin用户或当前登录用户");
                return;
            }
            if (MessageDxUtil.ShowYesNoAndWarning("确定要删除用户" + name + "?") != DialogResult.Yes) return;
            Exec("DELETE FROM GarvoDex_loginuser WHERE id=@p0", id);
            BindData();
        }

        private void btnRights_Click(object sender, EventArgs e)
        {
            int id; string name;
            if (!Selected(out id, out name)) return;
            new RightsMgForm(id, name).ShowDialog(this);
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            BindData();
        }
    }
}

using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using GarvoDex.BillingAssistant.UI;
using GarvoDex.BillingAssistant.UI.AccountBook;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using GarvoDex.BillingAssistant.UI.UserManger;
using WHC.Framework.Commons;
using Xunit;

namespace GarvoDex.Tests
{
    /// <summary>The account-book dialog and its template library, the SQL tool, users' rights and exit, through the program's forms shown as the program shows them.</summary>
    [Collection("SqlServer")]
    public class AccountBookAndToolsTests
    {
        static T Get<T>(object form, string field) => (T)form.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        static void Click(object form, string button) => Get<Button>(form, button).PerformClick();

        static FrmAccountBookManage ShowBooks()
        {
            string store = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarvoDex_V2.mdb");
            if (!File.Exists(store)) File.WriteAllBytes(store, new byte[0]);
            if (!Portal.gc.GetTables()) Portal.gc.creatAccess();
            var form = new FrmAccountBookManage();
            form.Show();
            return form;
        }

        /// <summary>Logs the user in as Logon does.</summary>
        static void Login(string user, string password)
        {
            string lim = "";
            Assert.True(DbHelper.Validation(ref lim, user, password));
            Portal.gc.UserName = user;
            Portal.gc.Limit = lim;
        }

        /// <summary>Logs the user in and shows the main window; no error box may come up.</summary>
        static NewMainForm ShowMain(string user, string password)
        {
            Login(user, password);
            NewMainForm main = null;
            Assert.Empty(Dialogs.Answering(() => { main = new NewMainForm(); main.Show(); }));
            return main;
        }

        static void CloseMain(NewMainForm main)
        {
            Portal.gc.Restart = true;
            main.Close();
            Portal.gc.Restart = false;
            Login("admin", "");
        }

        [Fact]
        public void Two_new_books_saved_in_one_dialog_are_two_rows()
        {
            var cs = new SqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["sqlserver"].ConnectionString);
            string[] names = { "账套甲" + Guid.NewGuid().ToString("N"), "账套乙" + Guid.NewGuid().ToString("N") };
            var shown = Dialogs.Answering(() =>
            {
                using (var form = ShowBooks())
                    foreach (string name in names)
                    {
                        Click(form, "btnAdd");
                        Get<TextEdit>(form, "txtName").Text = name;
                        Get<ComboBoxEdit>(form, "comboBoxEdit2").SelectedItem = "自定义";
                        Get<Control>(form, "comboBoxEdit3").Text = cs.DataSource;
                        Get<Control>(form, "comboBoxEdit4").Text = cs.UserID;
                        Get<Control>(form, "comboBoxEdit5").Text = cs.Password;
                        Click(form, "simpleButton2");
                        Get<ComboBoxEdit>(form, "comboBoxEdit1").SelectedItem = cs.InitialCatalog;
                        Click(form, "btnSave");
                    }
            });
            Assert.All(shown, s => Assert.Equal("提示信息", s.Caption));
            var rows = Portal.gc.Access().ExecuteDataSet("select BookName, Databases, Version_Name from AccountBook where BookName in (?,?) order by ID", names[0], names[1]).Tables[0].Rows;
            Assert.Equal(names, rows.Cast<DataRow>().Select(r => (string)r["BookName"]));
            Assert.All(rows.Cast<DataRow>(), r => Assert.Equal((cs.InitialCatalog, "自定义"), ((string)r["Databases"], (string)r["Version_Name"])));
        }

        [Fact]
        public void Template_library_update_writes_the_shown_editors_only()
        {
            var versions = new OleDbHelper(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SysVersion.mdb"));
            string sql = "select '" + Guid.NewGuid().ToString("N") + "' 客户";
            try
            {
                using (var form = ShowBooks())
                {
                    Click(form, "simpleButton3");
                    Get<DevExpress.XtraTab.XtraTabControl>(form, "xtraTabControl1").SelectedTabPage = Get<DevExpress.XtraTab.XtraTabPage>(form, "xtraTabPage2");
                    Get<MemoEdit>(form, "memoEdit17").Text = sql;
                    Get<MemoEdit>(form, "memoEdit0").Text = "select 'not shown'";
                    var shown = Dialogs.Answering(() => Get<ToolStripMenuItem>(form, "更新版本库ToolStripMenuItem").PerformClick(), f =>
                    {
                        if (f is SysVersionselectForm)
                        {
                            var list = f.Controls.OfType<CheckedListBox>().Single();
                            list.SetItemChecked(list.Items.IndexOf("自定义"), true);
                            ((Button)f.AcceptButton).PerformClick();
                        }
                        return DialogResult.OK;
                    });
                    Assert.Equal("版本：'自定义' 更新SQL成功", shown.Last().Text);
                }
                var row = versions.ExecuteDataSet("select SQLB1_1, SQLA1_1 from T_Version where Name='自定义'").Tables[0].Rows[0];
                Assert.Equal((sql, ""), ((string)row["SQLB1_1"], (string)row["SQLA1_1"]));
            }
            finally
            {
                versions.ExecuteNoQuery("update T_Version set SQLB1_1='', SQLB1_2='' where Name='自定义'");
            }
        }

        [Fact]
        public void Sql_tool_lists_a_select_and_shows_the_error_of_a_bad_statement()
        {
            using (var form = new SqlqueryMangeForm())
            {
                form.Show();
                var grid = Get<DataGridView>(form, "grid");
                Get<MemoEdit>(form, "txtSql").Text = "select username from GarvoDex_loginuser where username='admin'";
                Assert.Empty(Dialogs.Answering(() => Click(form, "btnRun")));
                Assert.Equal("admin", grid.Rows.Cast<DataGridViewRow>().Single().Cells[0].Value);

                Get<MemoEdit>(form, "txtSql").Text = "select * from no_such_table";
                Assert.Equal("错误信息", Dialogs.Answering(() => Click(form, "btnRun")).Single().Caption);
                Assert.Null(grid.DataSource);
            }
        }

        [Fact]
        public void A_user_given_some_rights_sees_only_those_menus()
        {
            string name = "开票员" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Login("admin", "");
            using (var users = new UserForm())
            {
                users.Show();
                Assert.Equal("添加用户", Dialogs.Answering(() => Click(users, "btnAdd"), f =>
                {
                    var boxes = f.Controls.OfType<TextBox>().ToList();
                    boxes[0].Text = name;
                    boxes[1].Text = "pw";
                    return DialogResult.OK;
                }).Single().Caption);
                var grid = Get<DataGridView>(users, "grid");
                grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[1].Value == name).Cells[0];
                Assert.Equal(name, Dialogs.Answering(() => Click(users, "btnRights"), f =>
                {
                    Get<CheckEdit>(f, "pw21").Checked = true;
                    Get<CheckEdit>(f, "pw120").Checked = true;
                    Click(f, "simpleButton1");
                    return DialogResult.OK;
                }).Single().Caption);
            }

            var main = ShowMain(name, "pw");
            try
            {
                ToolStripItem Item(string field) => Get<ToolStripItem>(main, field);
                Assert.Equal((true, true), (Item("导入Excel信息ToolStripMenuItem").Available, Item("关于软件ToolStripMenuItem").Available));
                Assert.Equal((false, false, false, false), (Item("导入发票信息ToolStripMenuItem").Available, Item("软件注册ToolStripMenuItem").Available, Item("用户管理ToolStripMenuItem").Available, Item("系统参数设置ToolStripMenuItem").Available));
            }
            finally
            {
                CloseMain(main);
            }
        }

        [Fact]
        public void Exit_asks_and_No_keeps_the_main_window()
        {
            var main = ShowMain("admin", "");
            try
            {
                var shown = Dialogs.Answering(main.Close, f => DialogResult.No);
                Assert.Equal("点击“Yes”退出系统，点击“No”返回", shown.Single().Text);
                Assert.True(main.Visible && !main.IsDisposed);
            }
            finally
            {
                CloseMain(main);
            }
        }
    }
}

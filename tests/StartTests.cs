using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using GarvoDex.SqlHelper;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using Xunit;

namespace GarvoDex.Tests
{
    /// <summary>The start of the program: login, the first start's account-book store, the schema upgrade, the trial.</summary>
    [Collection("SqlServer")]
    public class StartTests
    {
        static string Conn => ConfigurationManager.ConnectionStrings["sqlserver"].ConnectionString;

        [Fact]
        public void Login_validation_lets_admin_in_with_an_empty_password_and_refuses_a_wrong_one()
        {
            string lim = "";
            Assert.True(DbHelper.Validation(ref lim, "admin", ""));
            Portal.gc.Limit = lim;
            Assert.True(Portal.gc.GetLimit(OperatorLimit.Limit_pendingbill_MergeBill));
            Assert.False(DbHelper.Validation(ref lim, "admin", "wrong"));
            Assert.False(DbHelper.Validation(ref lim, "nobody", ""));
        }

        [Fact]
        public void First_start_creates_the_account_book_store_and_switches_to_a_book()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarvoDex_V2.mdb");
            File.WriteAllBytes(file, new byte[0]);
            Assert.False(Portal.gc.GetTables());
            Portal.gc.creatAccess();
            Portal.gc.ALTERAccountBook();
            Assert.True(Portal.gc.GetTables());

            var cs = new SqlConnectionStringBuilder(Conn);
            Portal.gc.Access().ExecuteNoQuery("insert into AccountBook (Version_ID,BookName,DataUser,DataPassword,Version_Name,DataServer,DataBaseType,Databases,Flag) values (1,?,?,?,?,?,'SQLSERVER',?,0)",
                "测试账套", cs.UserID, cs.Password, "自定义", cs.DataSource, cs.InitialCatalog);
            Assert.True(Portal.gc.UpdateAccountBook("测试账套"));
            Assert.Equal(("测试账套", cs.InitialCatalog, true), (Portal.gc.AccounBook.BookName, Portal.gc.AccounBook.DataBase, Portal.gc.AccounBook.Flag));
            Assert.Equal(cs.InitialCatalog, new SqlConnectionStringBuilder(new AppConfig().GetConnectionString("sqlserver")).InitialCatalog);
        }

        [Fact]
        public void The_book_chosen_at_login_is_written_and_its_bills_are_the_ones_read()
        {
            // 更换账套 restarts the program (Application.Restart, then it kills its own process: not in here) into the
            // login, whose book list calls UpdateAccountBook with the chosen book.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarvoDex_V2.mdb");
            if (!File.Exists(file)) File.WriteAllBytes(file, new byte[0]);
            if (!Portal.gc.GetTables()) Portal.gc.creatAccess();
            Portal.gc.ALTERAccountBook();
            var first = new SqlConnectionStringBuilder(Conn);
            var second = new SqlConnectionStringBuilder(Conn) { InitialCatalog = first.InitialCatalog + "_B" };
            Portal.gc.ExecuteScriptFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlScripts", "Schema.sql"), second.ConnectionString, out string msg);
            Assert.Equal("", msg);
            string a = "账套甲" + DateTime.Now.Ticks, b = "账套乙" + DateTime.Now.Ticks, saleNo = "XS-" + Guid.NewGuid().ToString("N");
            foreach (var (name, db) in new[] { (a, first.InitialCatalog), (b, second.InitialCatalog) })
                Portal.gc.Access().ExecuteNoQuery("insert into AccountBook (Version_ID,BookName,DataUser,DataPassword,Version_Name,DataServer,DataBaseType,Databases,Flag) values (1,?,?,?,?,?,'SQLSERVER',?,0)",
                    name, first.UserID, first.Password, "自定义", first.DataSource, db);
            try
            {
                Assert.True(Portal.gc.UpdateAccountBook(b));
                Assert.True(BLLFactory<GarvoDex_Bill>.Instance.Insert(new GarvoDex_BillInfo { ID = Guid.NewGuid().ToString("N"), SaleNo = saleNo, Status = 0, Type = "0" }));
                Assert.True(Portal.gc.UpdateAccountBook(a));
                Assert.Equal((a, first.InitialCatalog), (Portal.gc.AccounBook.BookName, new SqlConnectionStringBuilder(new AppConfig().GetConnectionString("sqlserver")).InitialCatalog));
                Assert.Null(BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(saleNo));
                Assert.True(Portal.gc.UpdateAccountBook(b));
                Assert.Equal((b, second.InitialCatalog), (Portal.gc.AccounBook.BookName, new SqlConnectionStringBuilder(new AppConfig().GetConnectionString("sqlserver")).InitialCatalog));
                Assert.Equal(saleNo, BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(saleNo).SaleNo);
            }
            finally
            {
                Portal.gc.UpdateAccountBook(a);
                new AppConfig().SetConnectionString("sqlserver", first.ConnectionString);
                ConfigurationManager.RefreshSection("connectionStrings");
            }
        }

        [Fact]
        public void Changed_password_is_the_one_that_logs_in()
        {
            string lim = "";
            Assert.True(DbHelper.ModifyPassword("admin", "新密码"));
            try
            {
                Assert.True(DbHelper.Validation(ref lim, "admin", "新密码"));
                Assert.False(DbHelper.Validation(ref lim, "admin", ""));
            }
            finally
            {
                DbHelper.ModifyPassword("admin", "");
            }
        }

        [Fact]
        public void Settings_pages_keep_what_is_saved()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarvoDex_V2.mdb");
            if (!File.Exists(file)) File.WriteAllBytes(file, new byte[0]);
            var sale = new GarvoDex.BillingAssistant.UI.Settings.PageSaleInformation();
            var info = sale.GetCustomerInfo();
            info.CustomerName = "甲公司";
            info.TaxCode = "91110000X";
            sale.SaveCustomerInfo(info);
            var page = new GarvoDex.BillingAssistant.UI.Settings.PageGlobal();
            var global = page.GetGlobalParameter();
            Assert.Equal("16", global.TaxInvoiceDuty);
            global.MinSplitNumber = "7";
            page.SaveGlobalParameter(global);

            var again = new GarvoDex.BillingAssistant.UI.Settings.PageSaleInformation().GetCustomerInfo();
            Assert.Equal(("甲公司", "91110000X"), (again.CustomerName, again.TaxCode));
            Assert.Equal("7", new GarvoDex.BillingAssistant.UI.Settings.PageGlobal().GetGlobalParameter().MinSplitNumber);
        }

        [Fact]
        public void Online_update_offers_a_newer_published_version_only()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServer.exe");
            var form = (NewMainForm)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(NewMainForm));
            var check = typeof(NewMainForm).GetMethod("updateWorker_DoWork", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            foreach (var (published, offered) in new[] { ("9.0.0.0", 1), ("4.8.0.3046", 0) })
            {
                var server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" 14333 {published} {Process.GetCurrentProcess().Id}") { UseShellExecute = false });
                try
                {
                    System.Threading.Thread.Sleep(1000);
                    var e = new System.ComponentModel.DoWorkEventArgs(null);
                    check.Invoke(form, new object[] { null, e });
                    Assert.Equal(offered, ((object[])e.Result)[0]);
                }
                finally
                {
                    server.Kill();
                    server.WaitForExit();
                }
            }
        }

        [Fact]
        public void Yes_on_the_offered_update_starts_the_updater()
        {
            // The program starts Updater.exe from Application.StartupPath, which here is the test host's folder: the updater is put there for this test.
            string bin = AppDomain.CurrentDomain.BaseDirectory, updater = Path.Combine(Application.StartupPath, "Updater.exe");
            bool placed = !File.Exists(updater);
            if (placed) File.Copy(Path.Combine(bin, "Updater.exe"), updater);
            var server = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(bin, "UpdateServer.exe")}\" 14333 9.0.0.0 {Process.GetCurrentProcess().Id}") { UseShellExecute = false });
            Process[] started = { };
            try
            {
                Thread.Sleep(1000);
                // 在线升级 as on the main window. Yes starts the updater and asks every window to close (Application.Exit):
                // the windows of this test run refuse, as a window may, so that the other tests keep theirs.
                var form = (NewMainForm)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(NewMainForm));
                bool exitAsked = false;
                FormClosingEventHandler refuse = (s, e) => { exitAsked |= e.CloseReason == CloseReason.ApplicationExitCall; e.Cancel = true; };
                System.Collections.Generic.List<(string Caption, string Text)> shown;
                using (var host = new Form())
                {
                    host.Show();
                    var open = Application.OpenForms.Cast<Form>().ToList();
                    open.ForEach(f => f.FormClosing += refuse);
                    try
                    {
                        shown = Dialogs.Answering(() =>
                        {
                            typeof(NewMainForm).GetMethod("在线升级ToolStripMenuItem_Click", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                            for (int i = 0; i < 1500 && !exitAsked; i++) { Application.DoEvents(); Thread.Sleep(20); }
                        });
                    }
                    finally { open.ForEach(f => f.FormClosing -= refuse); }
                }
                Assert.True(exitAsked);
                Assert.Equal(new[] { "发现新版本 9.0.0.0，是否更新？" }, shown.Select(d => d.Text));
                for (int i = 0; i < 100 && started.Length == 0; i++, Thread.Sleep(100))
                    started = Process.GetProcesses().Where(p => File.Exists($"/proc/{p.Id}/cmdline") && File.ReadAllText($"/proc/{p.Id}/cmdline").Replace('\0', ' ').Contains(updater + " 4.8.0.3046 1")).ToArray();
                Assert.Single(started);
                Assert.True(Portal.gc.Restart);
            }
            finally
            {
                Portal.gc.Restart = false;
                if (placed) File.Delete(updater);
                foreach (var p in started) { p.Kill(); p.WaitForExit(); }
                if (!server.HasExited) server.Kill();
            }
        }

        [Fact]
        public void Upgrade_script_brings_an_empty_database_to_the_program_version()
        {
            string conn = new SqlConnectionStringBuilder(Conn) { InitialCatalog = "GarvoDexUpgrade_" + DateTime.Now.Ticks }.ConnectionString;
            Portal.gc.ExecuteScriptFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlScripts", "UpgradeSqlNew.sql"), conn, out string msg);
            Assert.Equal("", msg);
            using (var c = new SqlConnection(conn))
            {
                c.Open();
                Assert.Equal(CommonInfo.SqlVersionNumber.ToString(), new SqlCommand("SELECT subvalue FROM GarvoDex_Sysconfig WHERE subname = 'version'", c).ExecuteScalar());
            }
        }

        [Fact]
        public void Unregistered_copy_runs_as_a_trial_and_the_licence_server_refuses()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LicenceServer.exe");
            var server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" 14331 {Process.GetCurrentProcess().Id}") { UseShellExecute = false });
            try
            {
                Portal.gc.CheckRegister();
                Assert.InRange(Portal.gc.remainDay, 1, 30);
                new AppConfig().AppConfigSet("RegisterServerUrl", "http://127.0.0.1:14331/");
                System.Threading.Thread.Sleep(1000);
                Portal.gc.CheckRemoteRegister();
                Assert.False(Portal.gc.bRegisted);
                Assert.False(Portal.gc.Register("ANY-CODE", out string message));
                Assert.Equal(("refused", false), (message, Portal.gc.bRegisted));
            }
            finally
            {
                server.Kill();
            }
        }
    }
}

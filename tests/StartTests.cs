using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using GarvoDex.BillingAssistant.UI;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using GarvoDex.SqlHelper;
using WHC.Framework.Commons;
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

using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.UI.AccountBook;
using Microsoft.Win32;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;

namespace GarvoDex.BillingAssistant.UI
{
    /// <summary>
    /// The program's global state (Portal.gc): the logged-in user and rights, the account-book store
    /// in the local Access file, the database scripts, and the trial and registration state.
    /// </summary>
    public class Portal
    {
        public static Portal gc = new Portal();

        static decimal AssemblyVersion = Convert.ToDecimal(Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", ""));
        static decimal Version = 4800;
        const int TrialDays = 30;

        public string UserName = "";
        /// <summary>The user's rights: one character per right ('1' granted), indexed by OperatorLimit.</summary>
        public string Limit = "";
        public AccountBookManage AccounBook = new AccountBookManage();
        public string gAppUnit = "";
        public string gAppMsgboxTitle = "";
        public string gAppWholeName = "";
        public bool Restart = false;
        public DataTable dutyCodeItemsTable;
        public bool bRegisted = false;
        public int remainDay = TrialDays;
        public string clientCompanyName = "";
        /// <summary>Tax-code prefix of refined oil (成品油), group 1070101 of the fixed fallback 1070101990000000000 其他石油制品.</summary>
        public string CPYStr = "1070101";

        /// <summary>The database connection is configured once the account book has been set up.</summary>
        public bool userParaFinished
        {
            get { return !new AppConfig().GetConnectionString("sqlserver").Equals("none", StringComparison.OrdinalIgnoreCase); }
        }

        public bool GetLimit(int limit)
        {
            return Limit != null && limit < Limit.Length && Limit[limit] == '1';
        }

        #region 账套 (Access)
        internal OleDbHelper Access()
        {
            return new OleDbHelper(AssemblyVersion >= Version ? Properties.Resources.PathAccess_V2 : Properties.Resources.PathAccess);
        }

        static readonly string[] LongColumns = { "SQLF1_1", "SQLG1_1", "SQLG1_2", "SQLH1_1", "MaxFlagCustomer", "MaxFlagProduct" };

        /// <summary>Whether the store holds the AccountBook table.</summary>
        public bool GetTables()
        {
            try
            {
                Access().ExecuteDataSet("select * from AccountBook where 1=0");
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void creatAccess()
        {
            string cols = "";
            foreach (PropertyInfo p in typeof(AccountBookManage).GetProperties())
            {
                if (p.Name == "ID" || p.Name == "Flag" || p.Name == "Version_ID") continue;
                cols += string.Format(",[{0}] longtext", p.Name == "DataBase" ? "Databases" : p.Name);
            }
            Access().ExecuteNoQuery("create table [AccountBook] ([ID] counter primary key,[Version_ID] integer,[Flag] bit" + cols + ")");
        }

        /// <summary>Keeps a copy of the account-book store as it was when it was first made.</summary>
        public void backUpdateAccountBook()
        {
            string file = Path.Combine(Application.StartupPath, "GarvoDex_V2.mdb");
            File.Copy(file, file + ".bak", true);
        }

        /// <summary>Adds the template columns that older stores lack.</summary>
        public void ALTERAccountBook()
        {
            OleDbHelper helper = Access();
            DataColumnCollection columns = helper.ExecuteDataSet("select * from AccountBook where 1=0").Tables[0].Columns;
            foreach (string c in LongColumns)
                if (!columns.Contains(c))
                    helper.ExecuteNoQuery(string.Format("alter table [AccountBook] add column [{0}] longtext", c));
        }

        /// <summary>Loads the account book flagged as in use into AccounBook.</summary>
        public AccountBookManage GetUseAccountBook()
        {
            DataTable t = Access().ExecuteDataSet("select * from AccountBook where Flag=true").Tables[0];
            AccountBookManage book = new AccountBookManage();
            if (t.Rows.Count > 0)
            {
                foreach (PropertyInfo p in typeof(AccountBookManage).GetProperties())
                {
                    string col = p.Name == "DataBase" ? "Databases" : p.Name;
                    if (t.Columns.Contains(col) && t.Rows[0][col] != DBNull.Value)
                        p.SetValue(book, Convert.ChangeType(t.Rows[0][col], p.PropertyType));
                }
            }
            AccounBook = book;
            return book;
        }

        /// <summary>
        /// Makes the named book the one in use and points the sqlserver connection at its database;
        /// false when that database can't be reached.
        /// </summary>
        public bool UpdateAccountBook(string bookName)
        {
            OleDbHelper helper = Access();
            helper.ExecuteNoQuery("update AccountBook set Flag=0");
            helper.ExecuteNoQuery("update AccountBook set Flag=1 where BookName=?", bookName);
            AccountBookManage book = GetUseAccountBook();
            string connString = string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3}", book.DataServer, book.DataBase, book.DataUser, book.DataPassword);
            AppConfig config = new AppConfig();
            if (!config.GetConnectionString("sqlserver").Equals(connString))
            {
                config.SetConnectionString("sqlserver", connString);
                System.Configuration.ConfigurationManager.RefreshSection("connectionStrings");
            }
            return Settings.ConnectionInfo.ConnectionTest(connString);
        }

        /// <summary>Stores the ERP sync watermarks of customers and products on the book in use.</summary>
        public void UpdateAccountMaxFlag(string maxFlagCustomer, string maxFlagProduct)
        {
            Access().ExecuteNoQuery("update AccountBook set MaxFlagCustomer=?,MaxFlagProduct=? where ID=?", maxFlagCustomer, maxFlagProduct, AccounBook.ID);
            AccounBook.MaxFlagCustomer = maxFlagCustomer;
            AccounBook.MaxFlagProduct = maxFlagProduct;
        }
        #endregion

        /// <summary>Runs a SQL script batch by batch (batches end at GO lines); errors go to msg.</summary>
        public void ExecuteScriptFile(string file, string connString, out string msg)
        {
            msg = "";
            using (SqlConnection conn = new SqlConnection(connString))
            {
                conn.Open();
                foreach (string batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    if (batch.Trim().Length == 0) continue;
                    try
                    {
                        new SqlCommand(batch, conn).ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        msg += ex.Message + "\r\n";
                    }
                }
            }
        }

        /// <summary>The tax codes (DutyCode) and their names (税收编码名称) known from the products.</summary>
        public DataTable GetDutyCodeItems()
        {
            return KpBill.DataSync.DbHelper.GetData("select distinct DutyCode,ExtendField3 as DutyCodeName from GarvoDex_Product where ISNULL(DutyCode,'')<>'' and ISNULL(ExtendField3,'')<>''");
        }

        public string getDutyCodeName(string dutyCode)
        {
            if (dutyCodeItemsTable == null) dutyCodeItemsTable = GetDutyCodeItems();
            foreach (DataRow row in dutyCodeItemsTable.Rows)
                if (dutyCode.Equals(row["DutyCode"].ToString())) return row["DutyCodeName"].ToString();
            return "";
        }

        public long DateTimeToStamp(DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public void About()
        {
            MessageDxUtil.ShowTips(string.Format("{0}\r\n版本：{1}", gAppWholeName, Assembly.GetExecutingAssembly().GetName().Version));
        }

        #region 注册 (trial and registration)
        /// <summary>Counts the trial days left from the first start, kept in the registry.</summary>
        public void CheckRegister()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\GarvoDex.BillingAssistant"))
            {
                DateTime first;
                if (!DateTime.TryParse(Convert.ToString(key.GetValue("TrialStart")), out first))
                {
                    first = DateTime.Today;
                    key.SetValue("TrialStart", first.ToString("yyyy-MM-dd"));
                }
                remainDay = Math.Max(0, TrialDays - (DateTime.Today - first.Date).Days);
            }
        }

        /// <summary>Asks the registration server (appSettings RegisterServerUrl) whether this machine is registered.</summary>
        public void CheckRemoteRegister()
        {
            string message;
            if (!string.IsNullOrEmpty(new AppConfig().AppConfigGet("RegisterServerUrl"))) Register(null, out message);
        }

        /// <summary>Asks the registration server about this machine, with a registration code when one is given; message is its answer.</summary>
        public bool Register(string code, out string message)
        {
            string url = new AppConfig().AppConfigGet("RegisterServerUrl");
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = System.Text.Encoding.UTF8;
                    message = client.DownloadString(url + "?machine=" + Uri.EscapeDataString(HardwareInfoHelper.GetMacAddress()) + (code == null ? "" : "&code=" + Uri.EscapeDataString(code)));
                }
            }
            catch (WebException ex)
            {
                message = ex.Response == null ? ex.Message : new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                return bRegisted = false;
            }
            Match m = Regex.Match(message, "^registered:(.*)$");
            bRegisted = m.Success;
            if (m.Success) clientCompanyName = m.Groups[1].Value.Trim();
            return m.Success;
        }

        public void ValidateRegisterStatus()
        {
            CheckRegister();
        }

        /// <summary>An unregistered copy whose trial has run out stops here.</summary>
        public void DoRgVaOP()
        {
            if (!bRegisted && remainDay <= 0)
            {
                MessageDxUtil.ShowError("软件试用期已过，请注册后使用。");
                Application.Exit();
            }
        }
        #endregion
    }
}

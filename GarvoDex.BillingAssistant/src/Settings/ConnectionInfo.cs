using System.Data.SqlClient;
using System.Text.RegularExpressions;
using WHC.Framework.Commons;

namespace GarvoDex.BillingAssistant.UI.Settings
{
    /// <summary>
    /// The database connection of the account book in use (connection string `sqlserver`).
    /// </summary>
    public static class ConnectionInfo
    {
        public static string getConnString()
        {
            return new AppConfig().GetConnectionString("sqlserver");
        }

        public static bool ConnectionTest(string connString)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(connString))
                {
                    conn.Open();
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>The ERP version of the account book in use.</summary>
        public static string getVersionString()
        {
            return Portal.gc.AccounBook.Version_Name;
        }

        /// <summary>A file-name prefix naming the connection (server and database), so each book keeps its own files.</summary>
        public static string getconfigString()
        {
            string conn = getConnString();
            string server = Regex.Match(conn, @"Data Source\s*=\s*([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value;
            string db = Regex.Match(conn, @"Initial Catalog\s*=\s*([^;]*)", RegexOptions.IgnoreCase).Groups[1].Value;
            return Regex.Replace(server + "_" + db, @"[^\w.-]", "_") + "_";
        }
    }
}

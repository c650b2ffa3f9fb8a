using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace GarvoDex.Tests
{
    /// <summary>The test classes that use the SQL Server stand-in share one fixture and run one after another.</summary>
    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture> { }

    /// <summary>Starts the SQL Server stand-in if its port is free, points the `sqlserver` connection at a new database and runs Schema.sql into it.</summary>
    public class SqlServerFixture
    {
        public SqlServerFixture()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory, root = bin;
            while (!File.Exists(Path.Combine(root, "stubs/SqlServerStandIn/start.sh"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            var config = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile }, ConfigurationUserLevel.None);
            var setting = config.ConnectionStrings.ConnectionStrings["sqlserver"];
            var cs = new SqlConnectionStringBuilder(setting.ConnectionString) { InitialCatalog = "GarvoDexTest_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") };

            string port = cs.DataSource.Split(',')[1];
            var start = Process.Start(new ProcessStartInfo("bash", $"\"{root}/stubs/SqlServerStandIn/start.sh\" {port} \"{Path.Combine(bin, "sqldata")}\" {Process.GetCurrentProcess().Id}") { UseShellExecute = false });
            start.WaitForExit();
            if (start.ExitCode != 0) throw new Exception("SQL Server stand-in did not start");

            setting.ConnectionString = cs.ConnectionString;
            config.Save();
            ConfigurationManager.RefreshSection("connectionStrings");

            using (var conn = new SqlConnection(cs.ConnectionString))
            {
                conn.Open();
                foreach (string batch in Regex.Split(File.ReadAllText(Path.Combine(bin, "SqlScripts/Schema.sql")), @"^\s*GO\s*$", RegexOptions.Multiline))
                    if (batch.Trim().Length > 0) new SqlCommand(batch, conn).ExecuteNonQuery();
            }
        }
    }
}

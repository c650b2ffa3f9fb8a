// Stand-in for WHC.Framework.Commons.OleDbHelper (MS Access/Jet is not served here): runs the same SQL on a SQLite file at the path the Access connection string names.
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace WHC.Framework.Commons
{
    public class OleDbHelper
    {
        readonly string file;

        /// <summary>Takes an Access connection string or a bare file path; |DataDirectory| and backslashes are resolved.</summary>
        public OleDbHelper(string accessFilePath)
        {
            var m = Regex.Match(accessFilePath, @"Data Source\s*=\s*([^;]+)", RegexOptions.IgnoreCase);
            string p = (m.Success ? m.Groups[1].Value : accessFilePath).Trim().Trim('"');
            string dir = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            p = p.Replace("|DataDirectory|", dir.TrimEnd('/', '\\') + "/");
            file = Path.GetFullPath(p.Replace('\\', Path.DirectorySeparatorChar));
        }

        SqliteConnection Open()
        {
            if (!File.Exists(file)) throw new FileNotFoundException("Could not find file '" + file + "'.", file);
            var c = new SqliteConnection("Data Source=" + file + ";Version=3");
            c.Open();
            return c;
        }

        static string Translate(string sql) => Regex.IsMatch(sql, @"^\s*(create|alter)\s+table", RegexOptions.IgnoreCase)
            ? Regex.Replace(sql, @"\bcounter(\s+primary\s+key)?", "integer primary key autoincrement", RegexOptions.IgnoreCase) : sql;

        public DataSet ExecuteDataSet(string sql)
        {
            using (var c = Open())
            using (var a = new SqliteDataAdapter(Translate(sql), c))
            {
                var ds = new DataSet();
                a.Fill(ds);
                return ds;
            }
        }

        public int ExecuteNoQuery(string sql)
        {
            using (var c = Open())
            using (var cmd = new SqliteCommand(Translate(sql), c))
                return cmd.ExecuteNonQuery();
        }
    }
}

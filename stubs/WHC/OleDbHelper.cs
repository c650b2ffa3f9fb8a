// Stand-in for WHC.Framework.Commons.OleDbHelper (MS Access/Jet is not served here): runs the same SQL on a SQLite file (System.Data.SQLite, as GarvoDex.SqlHelper and GarvoDex.SqlHelperDecode use) at the path the Access connection string names.
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data.SQLite;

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

        SQLiteConnection Open()
        {
            if (!File.Exists(file)) throw new FileNotFoundException("Could not find file '" + file + "'.", file);
            var c = new SQLiteConnection("Data Source=" + file + ";Version=3");
            c.Open();
            return c;
        }

        static string Translate(string sql) => Regex.IsMatch(sql, @"^\s*(create|alter)\s+table", RegexOptions.IgnoreCase)
            ? Regex.Replace(sql, @"\bcounter(\s+primary\s+key)?", "integer primary key autoincrement", RegexOptions.IgnoreCase) : sql;

        /// <summary>Values bind to the ? placeholders in order, as with OleDb.</summary>
        static SQLiteCommand Command(SQLiteConnection c, string sql, object[] values)
        {
            var cmd = new SQLiteCommand(Translate(sql), c);
            foreach (var v in values ?? new object[0]) cmd.Parameters.Add(new SQLiteParameter { Value = v ?? DBNull.Value });
            return cmd;
        }

        public DataSet ExecuteDataSet(string sql, params object[] values)
        {
            using (var c = Open())
            using (var a = new SQLiteDataAdapter(Command(c, sql, values)))
            {
                var ds = new DataSet();
                a.Fill(ds);
                foreach (DataTable t in ds.Tables) Jet32(t);
                return ds;
            }
        }

        /// <summary>Jet has no 64-bit integers: SQLite's integer columns come back as Int32, as Access's Long does.</summary>
        static void Jet32(DataTable t)
        {
            foreach (DataColumn col in t.Columns.Cast<DataColumn>().Where(x => x.DataType == typeof(long)).ToList())
            {
                var n = t.Columns.Add(col.ColumnName + "\0", typeof(int));
                foreach (DataRow r in t.Rows) r[n] = r[col] == DBNull.Value ? (object)DBNull.Value : Convert.ToInt32(r[col]);
                int at = col.Ordinal;
                t.Columns.Remove(col);
                n.ColumnName = col.ColumnName;
                n.SetOrdinal(at);
            }
            t.AcceptChanges();
        }

        public int ExecuteNoQuery(string sql, params object[] values)
        {
            using (var c = Open())
            using (var cmd = Command(c, sql, values))
                return cmd.ExecuteNonQuery();
        }
    }
}

/*
 * Runs SQL Server statements for the rest of the application. Each call builds its own connection
 * from ConnectionInfo.getConnString(), runs one command and closes it, so calls share no
 * connection or state. The read helpers return one of four things: the first row as a
 * name-to-value dictionary, a single scalar, a yes/no test over that scalar, or a whole DataTable.
 * exesql returns the affected-row count. Validation and ModifyPassword send user input as
 * parameters and turn any exception into false; the other methods let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using WHC.Framework.Commons;

using WHC.Framework.ControlUtil;

using System.Collections;
using WHC.Framework.BaseUI;
using GarvoDex.BillingAssistant.UI.Settings;
using System.Security.Cryptography;

namespace GarvoDex.BillingAssistant.UI.KpBill.DataSync
{
    public class DbHelper
    {
        /// <summary>
        /// 返回第一行数据到hash
        /// 可以用dynamic object
        /// </summary>
        /// <param name="selecsql"></param>
        /// <returns></returns>
        public static System.Collections.Generic.IDictionary<string, object> GetIHashObject(string selecsql)
        {
            string constr = ConnectionInfo.getConnString();
            SqlConnection Mycon = new SqlConnection(constr);
            try
            {
                Mycon.Open();
                SqlCommand myCmd = new SqlCommand(selecsql, Mycon);

                using (var res = myCmd.ExecuteReader())
                {
                    // Only the first row is read. Any further rows are dropped when the reader is
                    // disposed, and no rows at all gives null rather than an empty dictionary.
                    if (res.Read())
                    {
                        IDictionary<string, object> d = new Dictionary<string, object>();
                        for (int i = 0; i < res.FieldCount; i++)
                        {
                            string name = res.GetName(i);

                            // Values are stored as returned, so a SQL NULL becomes DBNull.Value.
                            // If two columns share a name, the indexer returns the first one's
                            // value, so that key holds the first column's value.
                            d[name] = res[name];
                        }
                        res.Close();
                        return d;
                    }
                    else
                    {

                        res.Close();
                        return null;
                    }
                }
            }
            finally
            {
                // The connection is closed whether the query succeeded or threw, and the exception
                // still reaches the caller.
                Mycon.Close();
            }
        }
        /// <summary>
        /// Returns the first column of the first row. It gives null when there are no rows and
        /// DBNull.Value when that cell is NULL.
        /// </summary>
        public static object getobjectscalar(string sql)
        {
            string constr = ConnectionInfo.getConnString();
            SqlConnection Mycon = new SqlConnection(constr);
            try
            {
                Mycon.Open();
                SqlCommand myCmd = new SqlCommand(sql, Mycon);
                object pkid = myCmd.ExecuteScalar();
                return pkid;
            }
            finally
            {
                Mycon.Close();
            }
        }
        public static bool hasdata(string sql)
        {
            object o = getobjectscalar(sql);
            if (o == null)
                return false;
            // The unboxing cast needs the scalar to be an int, as COUNT(*) returns. A DBNull, long
            // or decimal result makes it throw. A count of 3 gives true and 0 gives false.
            if ((int)o > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 登陆验证
        /// </summary>
        /// <param name="lim"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool Validation(ref string lim, string username, string password)
        {
            string constr = ConnectionInfo.getConnString();
            // ISNULL turns a stored NULL password into an empty string. A user whose password is
            // NULL therefore matches an empty or null input, because null input is also sent as
            // empty.
            string strSql = "SELECT lim FROM GarvoDex_loginuser WHERE username=@username AND ISNULL(password,'')=@password";
            SqlConnection Mycon = new SqlConnection(constr);
            try
            {
                Mycon.Open();
                SqlCommand myCmd = new SqlCommand(strSql, Mycon);
                myCmd.Parameters.AddWithValue("@username", username ?? "");
                myCmd.Parameters.AddWithValue("@password", password ?? "");
                var res = myCmd.ExecuteReader();
                if (res.Read())
                {
                    string lim1 = res["lim"].ToString();
                    if (string.IsNullOrEmpty(lim1))
                    {
                        // An empty or NULL lim becomes 8000 '0' characters, so a successful login
                        // always hands back a full-length string.
                        lim1 = "".PadRight(8000, '0');
                    }
                    lim = lim1;
                    res.Close();
                    return true;
                }
                else
                {

                    res.Close();
                    return false;
                }
            }
            catch (Exception)
            {
                // Any failure, including an unreachable database, returns false just like wrong
                // credentials.
                return false;
            }
            finally
            {
                Mycon.Close();
            }
        }

        /// <summary>
        /// 执行sql语句，返回修改的行数
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        ///
        public static int exesql(string sql)
        {
            string constr = ConnectionInfo.getConnString();
            int iresult = -1;
            SqlConnection Mycon = new SqlConnection(constr);
            try
            {
                Mycon.Open();
                SqlCommand myCmd = new SqlCommand(sql, Mycon);

                // For a SELECT, ExecuteNonQuery returns -1, the same value iresult starts with.
                iresult = myCmd.ExecuteNonQuery();

                return iresult;
            }
            finally
            {
                Mycon.Close();
            }

        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <returns></returns>
        public static bool ModifyPassword(string userName, string passWord)
        {
            string sql = "update GarvoDex_loginuser set password=@password  where username=@username ";
            string constr = ConnectionInfo.getConnString();
            SqlConnection Mycon = new SqlConnection(constr);
            try
            {
                Mycon.Open();
                SqlCommand myCmd = new SqlCommand(sql, Mycon);
                myCmd.Parameters.AddWithValue("@username", userName ?? "");
                myCmd.Parameters.AddWithValue("@password", passWord ?? "");
                // An unknown username updates no rows and so returns false.
                if (myCmd.ExecuteNonQuery() > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                Mycon.Close();
            }
        }

        /// <summary>
        /// 生成一个datatable
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetData(string strSql)
        {
            string constr = ConnectionInfo.getConnString();
            SqlConnection MYcon = new SqlConnection(constr);
            SqlCommand myCmd = new SqlCommand(strSql, MYcon);
            SqlDataAdapter adapter = new SqlDataAdapter(myCmd);//创建适配器
            DataSet ds = new DataSet();//创建数据集
            // Fill opens the closed connection itself and closes it afterwards, so no Open or
            // Close is needed here.
            adapter.Fill(ds);//填充数据集
            // A statement with no result set, such as an UPDATE, leaves the DataSet empty. A
            // one-row table holding a success text is returned instead, so callers always get a
            // table.
            if (ds.Tables.Count == 0)
            {
                var t = DataTableHelper.CreateTable("运行结果");
                t.Rows.Add( new object[] { "执行成功" });
                return t;
            }
            else
                return ds.Tables[0];
        }
    }
}

/*
 * Static factory methods that each return a new SQLite adapter, command or connection object,
 * which the caller owns and disposes.
 */
using System;
using System.Data.SQLite;

namespace GarvoDex.SqlHelperDecode
{
    public class SqlHelperDecode
    {
      

        #region Sqlite
       

        public static SQLiteDataAdapter GetSqliteAdapter()
        {
            return new SQLiteDataAdapter();
        }

        /// <summary>
        /// The given command becomes the adapter's select command.
        /// </summary>
        public static SQLiteDataAdapter GetSqliteAdapter(SQLiteCommand cmd)
        {
            return new SQLiteDataAdapter(cmd);

        }

        public static SQLiteCommand GetSqliteCommand()
        {

            return new SQLiteCommand();
        }

        public static SQLiteConnection GetSqliteConn()
        {




            // Nothing is opened here; the caller must open the returned connection.
            return new SQLiteConnection("Data Source=$localfile.db$;Version=3;Password=<DB_PASSWORD>;");
        }





        #endregion
    }

}

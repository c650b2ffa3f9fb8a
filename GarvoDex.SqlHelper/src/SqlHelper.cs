/*
 * Creates fresh System.Data.SQLite objects on each call, so callers own every adapter, command and
 * connection returned and must dispose them.
 */
using System.Data.SQLite;

namespace GarvoDex.SqlHelper
{
    public class SqlHelper
    {
        public static SQLiteDataAdapter GetSqliteAdapter()
        {
            return new SQLiteDataAdapter();
        }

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
            // Returned unopened; the data source is the literal $localfile.db$ token.
            return new SQLiteConnection("Data Source=$localfile.db$;Version=3;Password=YOUR_DB_PASSWORD;");
        }
    }
}

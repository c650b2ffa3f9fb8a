using System.Data;
using GarvoDex.SqlHelper;
using GarvoDex.SqlHelperDecode;
using Xunit;

namespace GarvoDex.Tests
{
    public class SqlHelperTests
    {
        [Fact]
        public void SqlHelper_factories_hand_back_new_objects_as_configured()
        {
            var cmd = SqlHelper.SqlHelper.GetSqliteCommand();
            Assert.NotSame(cmd, SqlHelper.SqlHelper.GetSqliteCommand());
            Assert.Same(cmd, SqlHelper.SqlHelper.GetSqliteAdapter(cmd).SelectCommand);
            Assert.Null(SqlHelper.SqlHelper.GetSqliteAdapter().SelectCommand);
            var conn = SqlHelper.SqlHelper.GetSqliteConn();
            Assert.NotSame(conn, SqlHelper.SqlHelper.GetSqliteConn());
            Assert.Equal(ConnectionState.Closed, conn.State);
            Assert.Equal("Data Source=$localfile.db$;Version=3;Password=YOUR_DB_PASSWORD;", conn.ConnectionString);
        }

        [Fact]
        public void SqlHelperDecode_factories_hand_back_new_objects_as_configured()
        {
            var cmd = SqlHelperDecode.SqlHelperDecode.GetSqliteCommand();
            Assert.NotSame(cmd, SqlHelperDecode.SqlHelperDecode.GetSqliteCommand());
            Assert.Same(cmd, SqlHelperDecode.SqlHelperDecode.GetSqliteAdapter(cmd).SelectCommand);
            Assert.Null(SqlHelperDecode.SqlHelperDecode.GetSqliteAdapter().SelectCommand);
            var conn = SqlHelperDecode.SqlHelperDecode.GetSqliteConn();
            Assert.Equal(ConnectionState.Closed, conn.State);
            Assert.Equal("Data Source=$localfile.db$;Version=3;Password=<DB_PASSWORD>;", conn.ConnectionString);
        }

        [Fact]
        public void CommonInfo_gives_schema_version_and_key_file_template()
        {
            Assert.Equal(3046, CommonInfo.SqlVersionNumber);
            Assert.Equal("[option]\r\none=$key1$\r\ntwo=$key2$\r\npath=$path$", CommonInfo.BaiWangKeyFileTemplate);
        }
    }
}

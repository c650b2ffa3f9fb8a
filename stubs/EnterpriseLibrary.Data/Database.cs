// Stand-in for Enterprise Library Data (not served here): Database runs commands through System.Data.SqlClient on one connection string.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class Database
    {
        readonly string connectionString;

        public Database(string connectionString) { this.connectionString = connectionString; }

        public virtual DbCommand GetSqlStringCommand(string query) => new SqlCommand(query);

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            DbParameter p = command.CreateParameter();
            p.ParameterName = name;
            p.DbType = dbType;
            p.Value = value ?? DBNull.Value;
            command.Parameters.Add(p);
        }

        // Runs on the transaction's connection when one is given, else on a new connection that the caller's call closes.
        DbConnection Open(DbCommand command, DbTransaction transaction)
        {
            if (transaction != null)
            {
                command.Connection = transaction.Connection;
                command.Transaction = transaction;
                return null;
            }
            var conn = new SqlConnection(connectionString);
            conn.Open();
            command.Connection = conn;
            return conn;
        }

        public virtual int ExecuteNonQuery(DbCommand command, DbTransaction transaction = null)
        {
            using (Open(command, transaction)) return command.ExecuteNonQuery();
        }

        public virtual IDataReader ExecuteReader(DbCommand command, DbTransaction transaction = null)
        {
            DbConnection conn = Open(command, transaction);
            try { return command.ExecuteReader(conn == null ? CommandBehavior.Default : CommandBehavior.CloseConnection); }
            catch { conn?.Dispose(); throw; }
        }

        public virtual DataSet ExecuteDataSet(DbCommand command, DbTransaction transaction = null)
        {
            var ds = new DataSet();
            using (Open(command, transaction))
            using (var adapter = new SqlDataAdapter((SqlCommand)command)) adapter.Fill(ds);
            return ds;
        }
    }
}

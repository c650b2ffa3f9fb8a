// Stand-in for WHC.Framework.Commons.SmartDataReader (not served here): reads a named column of a data reader as a typed value; NULL gives the type's empty value.
using System;
using System.Data;

namespace WHC.Framework.Commons
{
    public sealed class SmartDataReader
    {
        readonly IDataReader reader;

        public SmartDataReader(IDataReader reader) { this.reader = reader; }

        object Value(string column) { object v = reader[column]; return v == DBNull.Value ? null : v; }

        public string GetString(string column) => Convert.ToString(Value(column));
        public int GetInt32(string column) => Convert.ToInt32(Value(column));
        public decimal GetDecimal(string column) => Convert.ToDecimal(Value(column));
        public DateTime GetDateTime(string column) => Convert.ToDateTime(Value(column));
    }
}

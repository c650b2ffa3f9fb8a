// Stand-in for WHC.Framework.ControlUtil (not served here): entity base, DAL interface, SQL Server DAL base, BLL base and the BLL factory.
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace WHC.Framework.ControlUtil
{
    public class BaseEntity { }

    public interface IBaseDAL<T> where T : BaseEntity
    {
        bool Insert(T obj, DbTransaction trans = null);
        bool Update(T obj, object primaryKeyValue, DbTransaction trans = null);
        bool Delete(object key, DbTransaction trans = null);
        bool DeleteByCondition(string condition, DbTransaction trans = null);
        T FindByID(object key, DbTransaction trans = null);
        List<T> Find(string condition, DbTransaction trans = null);
        List<T> Find(string condition, string orderBy, DbTransaction trans = null);
        List<T> GetAll(DbTransaction trans = null);
        DataTable FindToDataTable(string condition, DbTransaction trans = null);
        Dictionary<string, string> GetColumnNameAlias();
    }

    /// <summary>Table access by SQL on the `sqlserver` connection string of the running program's config; read afresh from the file each time, as it changes at login; conditions are WHERE clause text.</summary>
    public abstract class BaseDALSQL<T> : IBaseDAL<T> where T : BaseEntity
    {
        protected readonly string tableName, primaryKey;

        protected BaseDALSQL(string tableName, string primaryKey) { this.tableName = tableName; this.primaryKey = primaryKey; }

        public virtual Database CreateDatabase() => new Database(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings["sqlserver"].ConnectionString);

        protected abstract T DataReaderToEntity(IDataReader dataReader);
        protected abstract Hashtable GetHashByEntity(T obj);
        public abstract Dictionary<string, string> GetColumnNameAlias();

        static DbType TypeOf(object v) =>
            v is int ? DbType.Int32 : v is decimal ? DbType.Decimal : v is System.DateTime ? DbType.DateTime : v is bool ? DbType.Boolean : DbType.String;

        int Execute(string sql, Hashtable values, DbTransaction trans, CommandType type = CommandType.Text)
        {
            Database db = CreateDatabase();
            DbCommand cmd = db.GetSqlStringCommand(sql);
            cmd.CommandType = type;
            foreach (DictionaryEntry e in values) db.AddInParameter(cmd, "@" + e.Key, TypeOf(e.Value), e.Value);
            return db.ExecuteNonQuery(cmd, trans);
        }

        List<T> Query(string sql, object key, DbTransaction trans)
        {
            Database db = CreateDatabase();
            DbCommand cmd = db.GetSqlStringCommand(sql);
            if (key != null) db.AddInParameter(cmd, "@" + primaryKey, TypeOf(key), key);
            var list = new List<T>();
            using (IDataReader r = db.ExecuteReader(cmd, trans))
                while (r.Read()) list.Add(DataReaderToEntity(r));
            return list;
        }

        string Where(string condition) => string.IsNullOrWhiteSpace(condition) ? "" : " WHERE " + condition;

        public virtual bool Insert(T obj, DbTransaction trans = null)
        {
            Hashtable h = GetHashByEntity(obj);
            var keys = h.Keys.Cast<string>().ToList();
            return Execute($"INSERT INTO {tableName} ({string.Join(",", keys.Select(k => "[" + k + "]"))}) VALUES ({string.Join(",", keys.Select(k => "@" + k))})", h, trans) > 0;
        }

        public virtual bool Update(T obj, object primaryKeyValue, DbTransaction trans = null)
        {
            Hashtable h = GetHashByEntity(obj);
            h[primaryKey] = primaryKeyValue;
            var sets = h.Keys.Cast<string>().Where(k => k != primaryKey).Select(k => $"[{k}]=@{k}");
            return Execute($"UPDATE {tableName} SET {string.Join(",", sets)} WHERE [{primaryKey}]=@{primaryKey}", h, trans) > 0;
        }

        /// <summary>Runs the given SQL (text or procedure name); true when it touched a row.</summary>
        public virtual bool Update(CommandType commandType, string sql, DbTransaction trans = null) => Execute(sql, new Hashtable(), trans, commandType) > 0;

        public virtual bool Delete(object key, DbTransaction trans = null) =>
            Execute($"DELETE FROM {tableName} WHERE [{primaryKey}]=@{primaryKey}", new Hashtable { { primaryKey, key } }, trans) > 0;

        public virtual bool DeleteByCondition(string condition, DbTransaction trans = null) => Execute($"DELETE FROM {tableName}{Where(condition)}", new Hashtable(), trans) > 0;

        public virtual T FindByID(object key, DbTransaction trans = null) => Query($"SELECT * FROM {tableName} WHERE [{primaryKey}]=@{primaryKey}", key, trans).FirstOrDefault();

        public virtual List<T> Find(string condition, DbTransaction trans = null) => Find(condition, null, trans);

        public virtual List<T> Find(string condition, string orderBy, DbTransaction trans = null) => Query($"SELECT * FROM {tableName}{Where(condition)} {orderBy}", null, trans);

        public virtual List<T> GetAll(DbTransaction trans = null) => Find(null, null, trans);

        public virtual DataTable FindToDataTable(string condition, DbTransaction trans = null)
        {
            Database db = CreateDatabase();
            return db.ExecuteDataSet(db.GetSqlStringCommand($"SELECT * FROM {tableName}{Where(condition)}"), trans).Tables[0];
        }
    }

    /// <summary>Business object over a DAL: the derived BLL sets baseDal.</summary>
    public class BaseBLL<T> where T : BaseEntity
    {
        protected IBaseDAL<T> baseDal;

        public virtual bool Insert(T obj, DbTransaction trans = null) => baseDal.Insert(obj, trans);
        public virtual bool Update(T obj, object primaryKeyValue, DbTransaction trans = null) => baseDal.Update(obj, primaryKeyValue, trans);
        public virtual bool Delete(object key, DbTransaction trans = null) => baseDal.Delete(key, trans);
        public virtual bool DeleteByCondition(string condition, DbTransaction trans = null) => baseDal.DeleteByCondition(condition, trans);
        public virtual T FindByID(object key, DbTransaction trans = null) => baseDal.FindByID(key, trans);
        public virtual List<T> Find(string condition, DbTransaction trans = null) => baseDal.Find(condition, trans);
        public virtual List<T> Find(string condition, string orderBy, DbTransaction trans = null) => baseDal.Find(condition, orderBy, trans);
        public virtual List<T> GetAll(DbTransaction trans = null) => baseDal.GetAll(trans);
        public virtual DataTable FindToDataTable(string condition, DbTransaction trans = null) => baseDal.FindToDataTable(condition, trans);
        public virtual Dictionary<string, string> GetColumnNameAlias() => baseDal.GetColumnNameAlias();
    }

    public static class BLLFactory<T> where T : class, new()
    {
        public static T Instance { get; } = new T();
    }
}

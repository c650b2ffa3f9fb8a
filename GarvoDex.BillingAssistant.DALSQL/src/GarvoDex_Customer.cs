/*
 * Reads and writes customer rows in GarvoDex_Customer through BaseDALSQL. The base class is given
 * the table name and the ID key, and it uses the overrides here to map rows to
 * GarvoDex_CustomerInfo, map entities back to column values, and caption the columns. Each Find
 * method builds a one-off command on a new Database from CreateDatabase and binds any value as a
 * string parameter. It returns the entity from the first row read, or null when there is none.
 * FindMaxByTypeId instead returns the largest TypeId as text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using WHC.Framework.ControlUtil;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.IDAL;
using System.Collections;
using System.Collections.Generic;
using WHC.Framework.Commons;

namespace GarvoDex.BillingAssistant.DALSQL
{
    /// <summary>
    /// GarvoDex_Customer数据层SQL实现类
    /// </summary>
    public class GarvoDex_Customer : BaseDALSQL<GarvoDex_CustomerInfo>, IGarvoDex_Customer
    {
        /// <summary>
        /// 静态实例
        /// 数据库实体操作类
        /// </summary>
        public static GarvoDex_Customer Instance
        {
            // Returns a new object on every access; nothing is cached or shared through this
            // property.
            get { return new GarvoDex_Customer(); }
        }

        /// <summary>
        /// 抓取数据表的信息
        /// 构造器
        /// </summary>
        public GarvoDex_Customer() : base("GarvoDex_Customer", "ID") { }

        /// <summary>
		/// 将IDataReader数据库
        /// </summary>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        protected override GarvoDex_CustomerInfo DataReaderToEntity(IDataReader dataReader)
        {
            // Each column is read by name, so the row must contain all of them, including Rec,
            // which is read as Int32.
            GarvoDex_CustomerInfo entity = new GarvoDex_CustomerInfo();
            SmartDataReader dr = new SmartDataReader(dataReader);
			entity.ID = dr.GetString("ID");
			entity.TypeId = dr.GetString("TypeId");
			entity.Code = dr.GetString("Code");
			entity.Name = dr.GetString("Name");
			entity.SimpleN = dr.GetString("SimpleN");
			entity.DutyNo = dr.GetString("DutyNo");
			entity.Address = dr.GetString("Address");
			entity.Telephone = dr.GetString("Telephone");
			entity.BankName = dr.GetString("BankName");
			entity.BankAccount = dr.GetString("BankAccount");
			entity.CreateTime = dr.GetDateTime("CreateTime");
			entity.ExtendField1 = dr.GetString("ExtendField1");
			entity.ExtendField2 = dr.GetString("ExtendField2");
			entity.ExtendField3 = dr.GetString("ExtendField3");
			entity.ExtendField4 = dr.GetString("ExtendField4");
			entity.ExtendField5 = dr.GetString("ExtendField5");
			entity.ExtendField6 = dr.GetString("ExtendField6");
			entity.ExtendField7 = dr.GetString("ExtendField7");
			entity.ExtendField8 = dr.GetString("ExtendField8");
			entity.ExtendField9 = dr.GetString("ExtendField9");
			entity.ExtendField10 = dr.GetString("ExtendField10");
            entity.Rec = dr.GetInt32("Rec");
			return entity;
        }

        protected override Hashtable GetHashByEntity(GarvoDex_CustomerInfo obj)
        {
            GarvoDex_CustomerInfo entity = obj as GarvoDex_CustomerInfo;
            // Keys must match the GarvoDex_Customer column names. Every entity field, including
            // ID, CreateTime and Rec, is included.
            Hashtable ht = new Hashtable();
            ht.Add("ID", entity.ID);
            ht.Add("TypeId", entity.TypeId);
            ht.Add("Code", entity.Code);
            ht.Add("Name", entity.Name);
            ht.Add("SimpleN", entity.SimpleN);
            ht.Add("DutyNo", entity.DutyNo);
            ht.Add("Address", entity.Address);
            ht.Add("Telephone", entity.Telephone);
            ht.Add("BankName", entity.BankName);
            ht.Add("BankAccount", entity.BankAccount);
            ht.Add("CreateTime", entity.CreateTime);
            ht.Add("ExtendField1", entity.ExtendField1);
            ht.Add("ExtendField2", entity.ExtendField2);
            ht.Add("ExtendField3", entity.ExtendField3);
            ht.Add("ExtendField4", entity.ExtendField4);
            ht.Add("ExtendField5", entity.ExtendField5);
            ht.Add("ExtendField6", entity.ExtendField6);
            ht.Add("ExtendField7", entity.ExtendField7);
            ht.Add("ExtendField8", entity.ExtendField8);
            ht.Add("ExtendField9", entity.ExtendField9);
            ht.Add("ExtendField10", entity.ExtendField10);
            ht.Add("Rec", entity.Rec);
            return ht;
        }

        /// <summary>
        /// 获得字段的中文名对应表
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> GetColumnNameAlias()
        {
            // Gives the display caption for each column. ID's caption is empty and CreateTime has
            // no entry.
            Dictionary<string, string> ht = new Dictionary<string, string>();
            ht.Add("ID", "");
            ht.Add("TypeId", "BTypeID");
            ht.Add("Code", "单位编码");
            ht.Add("Name", "单位开票名称");
            ht.Add("SimpleN", "单位拼音码");
            ht.Add("DutyNo", "税  号");
            ht.Add("Address", "地址");
            ht.Add("Telephone", "电话");
            ht.Add("BankName", "开户银行");
            ht.Add("BankAccount", "银行账号");
            ht.Add("ExtendField1", "单位全名");
            ht.Add("ExtendField2", "电子邮箱");
            ht.Add("ExtendField3", "扩展字段3");
            ht.Add("ExtendField4", "扩展字段4");
            ht.Add("ExtendField5", "扩展字段5");
            ht.Add("ExtendField6", "扩展字段6");
            ht.Add("ExtendField7", "扩展字段7");
            ht.Add("ExtendField8", "扩展字段8");
            ht.Add("ExtendField9", "扩展字段9");
            ht.Add("ExtendField10", "扩展字段10");
            ht.Add("Rec", "客户标识");
            return ht;
        }

        /// <summary>
        /// 获取客户信息根据单位编码
        /// </summary>
        /// <returns></returns>
        public GarvoDex_CustomerInfo FindByCode(string code)
        {
            // Returns the first customer whose Code equals the argument, or null. With duplicate
            // codes, which row is picked follows server order, as there is no ORDER BY.
            string cmdText = string.Format("Select {0} From {1} Where (Code = @Code)", "*", "GarvoDex_Customer");
            Database database = CreateDatabase();
            System.Data.Common.DbCommand dbCommand = database.GetSqlStringCommand(cmdText);
            database.AddInParameter(dbCommand, "@Code", DbType.String, code);

            GarvoDex_CustomerInfo result = null;
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                if (dataReader.Read())
                {
                    result = DataReaderToEntity(dataReader);
                }
            }
            return result;
        }

        /// <summary>
        /// 获取客户信息根据列名和值
        /// </summary>
        /// <returns></returns>
        public GarvoDex_CustomerInfo FindByCloname(string cloname, string cvlue)
        {
            // The column name goes into the SQL text inside brackets, with each ] doubled so the
            // name stays one bracketed identifier: "Code" gives [Code] and "a]b" gives [a]]b]. The
            // value is bound as @Value. A null cloname throws NullReferenceException at Replace,
            // and a name that is not a column makes the query fail on the server.
            string cmdText = string.Format("Select {0} From {1} Where ([{2}] = @Value)", "*", "GarvoDex_Customer", cloname.Replace("]", "]]"));
            Database database = CreateDatabase();
            System.Data.Common.DbCommand dbCommand = database.GetSqlStringCommand(cmdText);
            database.AddInParameter(dbCommand, "@Value", DbType.String, cvlue);

            GarvoDex_CustomerInfo result = null;
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                if (dataReader.Read())
                {
                    result = DataReaderToEntity(dataReader);
                }
            }
            return result;
        }

        /// <summary>
        /// 获取客户信息根据编码
        /// </summary>
        /// <returns></returns>
        public GarvoDex_CustomerInfo FindByTypeId(string typeId)
        {
            string cmdText = string.Format("Select {0} From {1} ","*", "GarvoDex_Customer");
            // With a null or empty typeId, no WHERE clause is added and no parameter is bound, so
            // the first row of the whole table is returned, or null if the table is empty. The
            // same test guards both the clause and the parameter, which keeps them in step.
            if (!string.IsNullOrEmpty(typeId)) { cmdText += "Where (TypeId = @TypeId)"; }
            Database database = CreateDatabase();
            System.Data.Common.DbCommand dbCommand = database.GetSqlStringCommand(cmdText);
            if (!string.IsNullOrEmpty(typeId)) { database.AddInParameter(dbCommand, "@TypeId", DbType.String, typeId); }

            GarvoDex_CustomerInfo result = null;
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                if (dataReader.Read())
                {
                    result = DataReaderToEntity(dataReader);
                }
            }
            return result;
        }

        /// <summary>
        /// 获取客户信息获取最大的值
        /// </summary>
        /// <returns></returns>
        public string FindMaxByTypeId()
        {
            string result = "";
            // MAX without GROUP BY always yields exactly one row, whose value is NULL for an empty
            // table.
            string cmdText = "Select   max(TypeId) as TypeId  From   GarvoDex_Customer ";
            Database database = CreateDatabase();
            System.Data.Common.DbCommand dbCommand = database.GetSqlStringCommand(cmdText);
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                if (dataReader.Read())
                {
                    // DBNull.ToString() gives an empty string, so an empty table returns "", the
                    // same as the initial value. Otherwise the maximum comes back as text, ordered
                    // by the column's SQL type.
                    result = dataReader["TypeId"].ToString();
                }
            }
            return result;
        }

    }
}

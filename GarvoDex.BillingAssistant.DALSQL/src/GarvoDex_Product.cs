/*
 * Reads and writes product rows in GarvoDex_Product through BaseDALSQL. The base class receives
 * the table name and the ID key and relies on the overrides here to turn rows into
 * GarvoDex_ProductInfo, entities into column values, and columns into captions. The lookup methods
 * follow the same pattern as the customer table's: each creates a command on a new Database, binds
 * its value as a string parameter, and returns the entity from the first row only, or null.
 * FindMaxByTypeId returns the largest TypeId as text.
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
    /// GarvoDex_Product数据层SQL实现类
    /// </summary>
    public class GarvoDex_Product : BaseDALSQL<GarvoDex_ProductInfo>, IGarvoDex_Product
    {
        /// <summary>
        /// 静态实例
        /// 数据库实体操作类
        /// </summary>
        public static GarvoDex_Product Instance
        {
            // Each access constructs a new object, so callers never share one through this
            // property.
            get { return new GarvoDex_Product(); }
        }

        /// <summary>
        /// 抓取数据表的信息
        /// 构造器
        /// </summary>
        public GarvoDex_Product() : base("GarvoDex_Product", "ID") { }
        
        /// <summary>
		/// 将IDataReader数据库
        /// </summary>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        protected override GarvoDex_ProductInfo DataReaderToEntity(IDataReader dataReader)
        {
            // Reads every column by name, so the row must supply all of them, as the Select *
            // queries in the Find methods below do.
            GarvoDex_ProductInfo entity = new GarvoDex_ProductInfo();
            SmartDataReader dr = new SmartDataReader(dataReader);
			entity.ID = dr.GetString("ID");
			entity.TypeId = dr.GetString("TypeId");
			entity.Code = dr.GetString("Code");
			entity.Name = dr.GetString("Name");
			entity.SimpleN = dr.GetString("SimpleN");
			entity.DutyCode = dr.GetString("DutyCode");
			// The column is read under the name SKU and stored in the Sku property;
			// GetHashByEntity writes it back under the same SKU key.
			entity.Sku = dr.GetString("SKU");
			entity.Unit = dr.GetString("Unit");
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

        protected override Hashtable GetHashByEntity(GarvoDex_ProductInfo obj)
        {
            GarvoDex_ProductInfo entity = obj as GarvoDex_ProductInfo;
            // Keys are GarvoDex_Product column names, one per entity field including ID,
            // CreateTime and Rec, each holding the entity's current value.
            Hashtable ht = new Hashtable();
            ht.Add("ID", entity.ID);
            ht.Add("TypeId", entity.TypeId);
            ht.Add("Code", entity.Code);
            ht.Add("Name", entity.Name);
            ht.Add("SimpleN", entity.SimpleN);
            ht.Add("DutyCode", entity.DutyCode);
            ht.Add("SKU", entity.Sku);
            ht.Add("Unit", entity.Unit);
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
            // Maps columns to display captions; ID maps to an empty caption.
            Dictionary<string, string> ht = new Dictionary<string, string>();
            ht.Add("ID", "");
            ht.Add("TypeId", "PTypeID");
            ht.Add("Code", "商品编码");
            ht.Add("Name", "商品开票名称");
            ht.Add("SimpleN", "商品拼音码");
            ht.Add("DutyCode", "税收编码");
            ht.Add("Sku", "规   格");
            ht.Add("Unit", "基本单位");
            ht.Add("ExtendField1", "商品全名");
            ht.Add("ExtendField2", "扩展字段2");
            ht.Add("ExtendField3", "税收编码名称");
            ht.Add("ExtendField4", "型   号");
            ht.Add("ExtendField5", "税率(%)");
            ht.Add("ExtendField6", "扩展字段6");
            ht.Add("ExtendField7", "扩展字段7");
            ht.Add("ExtendField8", "拷屏编号");
            ht.Add("ExtendField9", "成品油");
            ht.Add("ExtendField10", "扩展字段10");
            return ht;
        }
        /// <summary>
        /// 根据列名和值获取商品信息
        /// </summary>
        /// <returns></returns>
        public GarvoDex_ProductInfo FindByCloname(string cloname, string cvlue)
        {
            // Uses the same bracket quoting as the customer lookup: each ] in the column name is
            // doubled, so "Code" becomes [Code]. The value is bound as @Value, and only the first
            // matching row is mapped.
            string cmdText = string.Format("Select {0} From {1} Where ([{2}] = @Value)", "*", "GarvoDex_Product", cloname.Replace("]", "]]"));
            Database database = CreateDatabase();
            System.Data.Common.DbCommand dbCommand = database.GetSqlStringCommand(cmdText);
            database.AddInParameter(dbCommand, "@Value", DbType.String, cvlue);

            GarvoDex_ProductInfo result = null;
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
        /// 根据Code获取商品信息
        /// </summary>
        /// <returns></returns>
        public GarvoDex_ProductInfo FindByCode(string code)
        {
            // Returns the product whose Code equals code, or null. If several rows share a code,
            // only the first one the server returns is used.
            string cmdText = string.Format("Select {0} From {1} Where (Code = @Code)", "*", "GarvoDex_Product");
            Database database = CreateDatabase();
            System.Data.Common.DbCommand dbCommand = database.GetSqlStringCommand(cmdText);
            database.AddInParameter(dbCommand, "@Code", DbType.String, code);

            GarvoDex_ProductInfo result = null;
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
        /// 根据typeId获取商品信息
        /// </summary>
        /// <returns></returns>
        public GarvoDex_ProductInfo FindByTypeId(string typeId)
        {
            // Unlike the customer lookup, the TypeId filter is always applied, so an empty typeId
            // is still compared rather than dropping the filter.
            string cmdText = string.Format("Select {0} From {1} Where (TypeId = @TypeId)", "*", "GarvoDex_Product");
            Database database = CreateDatabase();
            System.Data.Common.DbCommand dbCommand = database.GetSqlStringCommand(cmdText);
            database.AddInParameter(dbCommand, "@TypeId", DbType.String, typeId);

            GarvoDex_ProductInfo result = null;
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
        /// 根据商品信息获取最大的ID
        /// </summary>
        /// <returns></returns>
        public string FindMaxByTypeId()
        {
            string result = "";
            // MAX returns a single row even for an empty table, with a NULL value in that case.
            string cmdText = "Select   max(TypeId) as TypeId  From   GarvoDex_Product ";
            Database database = CreateDatabase();
            System.Data.Common.DbCommand dbCommand = database.GetSqlStringCommand(cmdText);
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                if (dataReader.Read())
                {
                    // A NULL maximum becomes "" through DBNull.ToString(), the same result as when
                    // no row is read; otherwise the maximum is returned as text.
                    result = dataReader["TypeId"].ToString();
                }
            }
            return result;
        }

    }
}

/*
 * Reads and writes invoice line rows in the GarvoDex_BillRelation table through BaseDALSQL. The
 * base class is given the table name and the ID key column, and it relies on the overrides here:
 * DataReaderToEntity turns a result row into an entity, GetHashByEntity turns an entity into
 * column values, and GetColumnNameAlias supplies display captions. FindByID and FindByIDs look up
 * lines by bill. GetBillRelationInfo builds a per-product aggregate report over lines whose joined
 * GarvoDex_Bill row has Status '2', and reads its rows through DataReaderToEntity2. Each query
 * method creates its own Database from CreateDatabase and its own command, and it disposes its
 * reader before returning.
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
    /// GarvoDex_BillRelation数据层SQL实现类
    /// </summary>
    public class GarvoDex_BillRelation : BaseDALSQL<GarvoDex_BillRelationInfo>, IGarvoDex_BillRelation
    {
        /// <summary>
        /// 静态实例
        /// 数据库实体操作类
        /// </summary>
        public static GarvoDex_BillRelation Instance
        {
            // Each read of this property builds a fresh object rather than returning a cached one,
            // so callers never share an instance through it.
            get { return new GarvoDex_BillRelation(); }
        }

        /// <summary>
        /// 抓取数据表的信息
        /// 构造器
        /// </summary>
        public GarvoDex_BillRelation() : base("GarvoDex_BillRelation", "ID") { }

        /// <summary>
        /// 按条件获取发票信息
        /// </summary>
        /// <returns></returns>
        public GarvoDex_BillRelationInfo FindByID(string ID, string code)
        {
            // Returns at most one line: the first row matching both the bill ID and the product
            // code, or null when nothing matches. Both values are bound as string parameters
            // rather than written into the SQL text.
            string cmdText = string.Format("Select {0} From {1} Where (BillID = @BillID  and  ProductCode=@ProductCode    )", "*", "GarvoDex_BillRelation");
            Database database = CreateDatabase();
            System.Data.Common.DbCommand dbCommand = database.GetSqlStringCommand(cmdText);
            database.AddInParameter(dbCommand, "@BillID", DbType.String, ID);
            database.AddInParameter(dbCommand, "@ProductCode", DbType.String, code);

            GarvoDex_BillRelationInfo result = null;
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                // A single Read means only one row is mapped. If a bill holds the same product
                // code on several lines, which one comes back depends on the order the server
                // yields, since the query has no ORDER BY.
                if (dataReader.Read())
                {
                    result = DataReaderToEntity(dataReader);
                }
            }
            return result;
        }

        /// <summary>
        /// 按条件获取发票信息
        /// </summary>
        /// <returns></returns>
        public List<GarvoDex_BillRelationInfo> FindByIDs(string ID)
        {
            // Accepts a comma-separated list of bill IDs and returns every line belonging to any
            // of them, as a list that is empty when nothing matches.
            List<GarvoDex_BillRelationInfo> list = new List<GarvoDex_BillRelationInfo>();
            // Example: "B1, B2" splits into "B1" and " B2", and the leading space is removed later
            // by Trim when each value is bound. An empty string still yields one empty ID, and a
            // null argument throws NullReferenceException here.
            string[] ids = ID.Split(',');
            List<string> parameterNames = new List<string>();
            for (int i = 0; i < ids.Length; i++)
            {
                // Builds one numbered placeholder per ID (@BillID0, @BillID1 and so on), so the IN
                // list has the same length as ids and each value is bound as its own parameter.
                parameterNames.Add("@BillID" + i);
            }
            // With two IDs, the WHERE clause becomes BillID in (@BillID0,@BillID1).
            string cmdText = string.Format("Select {0} From {1} Where (BillID in ({2})     )", "*", "GarvoDex_BillRelation", string.Join(",", parameterNames.ToArray()));
            Database database = CreateDatabase();
            System.Data.Common.DbCommand dbCommand = database.GetSqlStringCommand(cmdText);
            for (int i = 0; i < ids.Length; i++)
            {
                // parameterNames[i] and ids[i] pair up by index because both loops run over the
                // same ids.Length.
                database.AddInParameter(dbCommand, parameterNames[i], DbType.String, ids[i].Trim());
            }

            GarvoDex_BillRelationInfo result = null;
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                // Every returned row is mapped and appended, in whatever order the server returns
                // them, since there is no ORDER BY.
                while (dataReader.Read())
                {
                    result = DataReaderToEntity(dataReader);
                    list.Add(result);
                }
            }
            return list;
        }

        /// <summary>
        /// 根据条件获取统计信息
        /// </summary>
        /// <returns></returns>
        public List<BillRelationStatisticsInfo> GetBillRelationInfo(GarvoDex_BillRelationInfo billRelationInfo, string username)
        {
            List<BillRelationStatisticsInfo> list = new List<BillRelationStatisticsInfo>();
            // Collects the parameter for each filter at the moment its SQL fragment is appended,
            // so all of them can be bound once the command exists. Each key is added at most once,
            // so Dictionary.Add never sees a duplicate here.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // Selects the product fields of each line plus four aggregates, joins each line to its
            // bill and keeps only bills with Status '2'. WHERE 1=1 lets every optional filter
            // below begin with "and". Each fragment ends in a space because the GROUP BY at the
            // end is appended without a leading one.
            string cmdText = "SELECT  ProductCode,ProductName,ProductUnit,a.ExtendField1,ProductSku,a.ExtendField4,SUM(ProductNum) SumProductNum,AVG(PriceInDuty) AvgPriceInDuty,SUM(a.AmountInDuty)  SumAmountInDuty ,sum(DutyNum) as SumDutyNum,a.ExtendField3,a.ExtendField5,a.ExtendField7,a.ExtendField8  FROM  dbo.GarvoDex_BillRelation a INNER JOIN dbo.GarvoDex_Bill b ON a.BillID = b.ID WHERE 1=1 and  b.Status = '2' ";
            // A null filter object skips all product filters; the user name filter further down
            // still applies.
            if (billRelationInfo != null)
            {
                if (!string.IsNullOrEmpty(billRelationInfo.ProductCode))
                {
                    // Wrapping the value in '%' makes this a substring match, so a ProductCode of
                    // "01" matches "A0123".
                    cmdText += "and    a.ProductCode LIKE '%' + @ProductCode + '%' ";
                    parameters.Add("@ProductCode", billRelationInfo.ProductCode);
                }
                if (!string.IsNullOrEmpty(billRelationInfo.ProductName))
                {
                    // The single @ProductName parameter appears twice, matching either ProductName
                    // or ExtendField1, so one dictionary entry serves both uses.
                    cmdText += "and  ( a.ProductName LIKE '%' + @ProductName + '%'  or  a.ExtendField1 LIKE '%' + @ProductName + '%' ) ";
                    parameters.Add("@ProductName", billRelationInfo.ProductName);
                }
                if (!string.IsNullOrEmpty(billRelationInfo.ProductSku))
                {
                    cmdText += "and   a.ProductSku LIKE '%' + @ProductSku + '%'   ";
                    parameters.Add("@ProductSku", billRelationInfo.ProductSku);
                }
                if (!string.IsNullOrEmpty(billRelationInfo.ExtendField4))
                {
                    cmdText += "and   a.ExtendField4 LIKE '%' + @ExtendField4 + '%'   ";
                    parameters.Add("@ExtendField4", billRelationInfo.ExtendField4);
                }
                // Only the exact value "1" adds this filter, so the number written into the SQL is
                // always 1. "0", any other value, or an empty field leaves lines unfiltered on
                // this column. The same rule holds for ExtendField7 and ExtendField8 below.
                if (!string.IsNullOrEmpty(billRelationInfo.ExtendField5)&&  billRelationInfo.ExtendField5=="1")
                {
                    cmdText += string.Format("and   a.ExtendField5 = {0} ", billRelationInfo.ExtendField5);
                }
                if (!string.IsNullOrEmpty(billRelationInfo.ExtendField7) && billRelationInfo.ExtendField7=="1")
                {
                    cmdText += string.Format("and   a.ExtendField7 ={0} ", billRelationInfo.ExtendField7);
                }
                if (!string.IsNullOrEmpty(billRelationInfo.ExtendField8) && billRelationInfo.ExtendField8 == "1")
                {
                    cmdText += string.Format("and   a.ExtendField8 ={0} ", billRelationInfo.ExtendField8);
                }
                if (!string.IsNullOrEmpty(billRelationInfo.sqlcondition))
                {
                    // sqlcondition is used as a format string: {0} becomes b.ExtendField12 and {1}
                    // becomes b.ExtendField11, and the result is appended unchanged. It therefore
                    // has to start with its own "and". Any other braces in it must be doubled, or
                    // string.Format throws FormatException.
                    cmdText += string.Format(billRelationInfo.sqlcondition, "b.ExtendField12", "b.ExtendField11");
                }
            }
            // Limits the report to bills whose ExtendField14 equals the given user name. A null or
            // empty name means bills of all users.
            if (!string.IsNullOrEmpty(username))
            {
                cmdText += " and   b.ExtendField14 =@UserName ";
                parameters.Add("@UserName", username);
            }
            // Groups by every non-aggregated selected column, so one result row appears per
            // distinct combination of them. Example: two lines with identical product fields,
            // ProductNum 2 and 3 and PriceInDuty 10 and 20, give SumProductNum 5 and
            // AvgPriceInDuty 15, which is a plain mean not weighted by quantity.
            cmdText += "GROUP BY  ProductCode,ProductName,ProductUnit,a.ExtendField1,ProductSku,a.ExtendField4,a.ExtendField3,a.ExtendField5,a.ExtendField7,a.ExtendField8";           
            Database database = CreateDatabase();
            System.Data.Common.DbCommand dbCommand = database.GetSqlStringCommand(cmdText);
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                // Every collected value is bound as DbType.String, since every filter field taken
                // from the entity is a string.
                database.AddInParameter(dbCommand, parameter.Key, DbType.String, parameter.Value);
            }

            BillRelationStatisticsInfo result = null;
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    result = DataReaderToEntity2(dataReader);
                    list.Add(result);
                }
            }
            return list;
        }

        /// <summary>
        /// Maps one row of the GetBillRelationInfo result into a BillRelationStatisticsInfo. The
        /// names read here are that query's result column names, including the aliases
        /// SumProductNum, AvgPriceInDuty, SumAmountInDuty and SumDutyNum, so renaming an alias
        /// there needs the same change here.
        /// </summary>
        protected BillRelationStatisticsInfo DataReaderToEntity2(IDataReader dataReader)
        {
             BillRelationStatisticsInfo entity = new BillRelationStatisticsInfo();
            SmartDataReader dr = new SmartDataReader(dataReader);
            entity.ProductCode = dr.GetString("ProductCode");
            entity.ProductName = dr.GetString("ProductName");
            // a.ExtendField1 in the query comes back under the plain column name ExtendField1,
            // which is why no table prefix appears here.
            entity.ExtendField1 = dr.GetString("ExtendField1");
            entity.ProductUnit = dr.GetString("ProductUnit");
            entity.ProductSku = dr.GetString("ProductSku");
            entity.ExtendField4 = dr.GetString("ExtendField4");
            entity.SumProductNum = dr.GetDecimal("SumProductNum");
            entity.AvgPriceInDuty = dr.GetDecimal("AvgPriceInDuty");
            entity.SumAmountInDuty = dr.GetDecimal("SumAmountInDuty");
            entity.SumDutyNum = dr.GetDecimal("SumDutyNum");
            entity.ExtendField3 = dr.GetString("ExtendField3");
            entity.ExtendField5 = dr.GetString("ExtendField5");
            entity.ExtendField7 = dr.GetString("ExtendField7");
            entity.ExtendField8 = dr.GetString("ExtendField8");
            return entity;
        }

        
        /// <summary>
        /// 将IDataReader数据库
        /// </summary>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        protected override GarvoDex_BillRelationInfo DataReaderToEntity(IDataReader dataReader)
        {
            // Builds a full GarvoDex_BillRelationInfo for FindByID and FindByIDs and for the base
            // class. Every column is read by name, so the row must carry all of them, as the
            // Select * queries above do.
            GarvoDex_BillRelationInfo entity = new GarvoDex_BillRelationInfo();
            SmartDataReader dr = new SmartDataReader(dataReader);
			entity.ID = dr.GetString("ID");
			entity.PtypeId = dr.GetString("PtypeId");
			entity.BillID = dr.GetString("BillID");
			entity.ProductCode = dr.GetString("ProductCode");
			entity.ProductName = dr.GetString("ProductName");
			entity.ProductSku = dr.GetString("ProductSku");
			entity.ProductUnit = dr.GetString("ProductUnit");
			entity.ProductNum = dr.GetDecimal("ProductNum");
			entity.PriceNoDuty = dr.GetDecimal("PriceNoDuty");
			entity.AmountNoDuty = dr.GetDecimal("AmountNoDuty");
			entity.PriceInDuty = dr.GetDecimal("PriceInDuty");
			// DutyPercent and SortV are read as Int32, while the quantity, price, amount and tax
			// columns are read as decimals.
			entity.DutyPercent = dr.GetInt32("DutyPercent");
			entity.DutyNum = dr.GetDecimal("DutyNum");
			entity.AmountInDuty = dr.GetDecimal("AmountInDuty");
			entity.ProductDutyCode = dr.GetString("ProductDutyCode");
			entity.CreateTime = dr.GetDateTime("CreateTime");
			entity.SortV = dr.GetInt32("SortV");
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
			return entity;
        }

        protected override Hashtable GetHashByEntity(GarvoDex_BillRelationInfo obj)
        {
            GarvoDex_BillRelationInfo entity = obj as GarvoDex_BillRelationInfo;
            // Keys are the table's column names, one for each entity field including ID and
            // CreateTime, and each value is the entity's current field value.
            Hashtable ht = new Hashtable();
            ht.Add("ID", entity.ID);
            ht.Add("PtypeId", entity.PtypeId);
            ht.Add("BillID", entity.BillID);
            ht.Add("ProductCode", entity.ProductCode);
            ht.Add("ProductName", entity.ProductName);
            ht.Add("ProductSku", entity.ProductSku);
            ht.Add("ProductUnit", entity.ProductUnit);
            ht.Add("ProductNum", entity.ProductNum);
            ht.Add("PriceNoDuty", entity.PriceNoDuty);
            ht.Add("AmountNoDuty", entity.AmountNoDuty);
            ht.Add("PriceInDuty", entity.PriceInDuty);
            ht.Add("DutyPercent", entity.DutyPercent);
            ht.Add("DutyNum", entity.DutyNum);
            ht.Add("AmountInDuty", entity.AmountInDuty);
            ht.Add("ProductDutyCode", entity.ProductDutyCode);
            ht.Add("CreateTime", entity.CreateTime);
            ht.Add("SortV", entity.SortV);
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
            return ht;
        }

        /// <summary>
        /// 获得字段的中文名对应表
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> GetColumnNameAlias()
        {
            // Maps each column name to the Chinese caption shown for it; ID has an empty caption.
            Dictionary<string, string> ht = new Dictionary<string, string>();
            ht.Add("ID", "");
            ht.Add("PtypeId", "第三方商品编号");
            ht.Add("BillID", "Bill编号");
            ht.Add("ProductCode", "商品编码");
            ht.Add("ProductName", "商品开票名称");
            ht.Add("ProductSku", "规  格");
            ht.Add("ProductUnit", "计量单位");
            ht.Add("ProductNum", "商品数量");
            ht.Add("PriceNoDuty", "不含税单价");
            ht.Add("AmountNoDuty", "不含税金额");
            ht.Add("PriceInDuty", "含税单价");
            ht.Add("DutyPercent", "税率");
            ht.Add("DutyNum", "税额");
            ht.Add("AmountInDuty", "含税金额");
            ht.Add("ProductDutyCode", "税收编码");
            ht.Add("ExtendField1", "商品全名");
            ht.Add("ExtendField2", "扩展字段");
            ht.Add("ExtendField3", "税收编码名称");
            ht.Add("ExtendField4", "型  号");
            ht.Add("ExtendField5", "是否赠品");
            ht.Add("ExtendField6", "分类ID");
            ht.Add("ExtendField7", "是否免税");
            ht.Add("ExtendField8", "成品油");
            ht.Add("ExtendField9", "扩展字段");
            ht.Add("ExtendField10", "备注");

            // These four keys are not table columns but the aggregate aliases from
            // GetBillRelationInfo, so its statistics columns also get captions.
            ht.Add("SumProductNum", "合计商品数量");
            ht.Add("AvgPriceInDuty", "平均含税单价");
            ht.Add("SumAmountInDuty", "合计含税金额");
            ht.Add("SumDutyNum", "合计税额");
            return ht;
        }


    }
}

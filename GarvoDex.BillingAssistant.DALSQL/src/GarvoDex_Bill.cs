using System;
using System.Data;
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
    /// GarvoDex_Bill数据层SQL实现类
    /// </summary>
    public class GarvoDex_Bill : BaseDALSQL<GarvoDex_BillInfo>, IGarvoDex_Bill
    {
        public GarvoDex_Bill() : base("GarvoDex_Bill", "ID") { }

        /// <summary>
        /// 根据单据编号获取单据（第一张）
        /// </summary>
        public GarvoDex_BillInfo FindBySaleNo(string saleNo)
        {
            Database database = CreateDatabase();
            System.Data.Common.DbCommand dbCommand = database.GetSqlStringCommand("Select * From GarvoDex_Bill Where (SaleNo = @SaleNo)");
            database.AddInParameter(dbCommand, "@SaleNo", DbType.String, saleNo);
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                return dataReader.Read() ? DataReaderToEntity(dataReader) : null;
            }
        }

        /// <summary>
        /// 已开票单据中某商品（编码+单位）的明细；condition 里 {0} 为单据日期、{1} 为开票时间、{2} 为开票员列
        /// </summary>
        public List<BillStatisticsInfo> GetBillInfo(string productCode, string productUnit, string condition)
        {
            string cmdText = "SELECT b.SaleNo,b.Type,b.CustomerName,b.ExtendField1,b.ExtendField2,b.ExtendField3,b.ExtendField6,b.ExtendField7,b.ExtendField11,b.ExtendField12,b.ExtendField14,"
                + "a.ProductName,a.ProductSku,a.ProductUnit,a.ProductNum,a.PriceInDuty,a.AmountNoDuty,a.DutyPercent,a.AmountInDuty,a.ExtendField5 AS DetailExtendField5,a.ExtendField7 AS DetailExtendField7,a.ExtendField8 AS DetailExtendField8 "
                + "FROM dbo.GarvoDex_BillRelation a INNER JOIN dbo.GarvoDex_Bill b ON a.BillID = b.ID WHERE b.Status = 2 AND a.ProductCode = @ProductCode AND a.ProductUnit = @ProductUnit "
                + string.Format(condition ?? "", "b.ExtendField12", "b.ExtendField11", "b.ExtendField14") + " ORDER BY b.SaleNo, a.SortV";
            Database database = CreateDatabase();
            System.Data.Common.DbCommand dbCommand = database.GetSqlStringCommand(cmdText);
            database.AddInParameter(dbCommand, "@ProductCode", DbType.String, productCode);
            database.AddInParameter(dbCommand, "@ProductUnit", DbType.String, productUnit);
            List<BillStatisticsInfo> list = new List<BillStatisticsInfo>();
            using (IDataReader dataReader = database.ExecuteReader(dbCommand))
            {
                while (dataReader.Read())
                {
                    SmartDataReader dr = new SmartDataReader(dataReader);
                    list.Add(new BillStatisticsInfo
                    {
                        SaleNo = dr.GetString("SaleNo"),
                        Type = dr.GetString("Type"),
                        CustomerName = dr.GetString("CustomerName"),
                        ExtendField1 = dr.GetString("ExtendField1"),
                        ExtendField2 = dr.GetString("ExtendField2"),
                        ExtendField3 = dr.GetString("ExtendField3"),
                        ExtendField6 = dr.GetString("ExtendField6"),
                        ExtendField7 = dr.GetString("ExtendField7"),
                        ExtendField11 = dr.GetString("ExtendField11"),
                        ExtendField12 = dr.GetString("ExtendField12"),
                        ExtendField14 = dr.GetString("ExtendField14"),
                        ProductName = dr.GetString("ProductName"),
                        ProductSku = dr.GetString("ProductSku"),
                        ProductUnit = dr.GetString("ProductUnit"),
                        ProductNum = dr.GetDecimal("ProductNum"),
                        PriceInDuty = dr.GetDecimal("PriceInDuty"),
                        AmountNoDuty = dr.GetDecimal("AmountNoDuty"),
                        DutyPercent = dr.GetInt32("DutyPercent"),
                        AmountInDuty = dr.GetDecimal("AmountInDuty"),
                        DetailExtendField5 = dr.GetString("DetailExtendField5"),
                        DetailExtendField7 = dr.GetString("DetailExtendField7"),
                        DetailExtendField8 = dr.GetString("DetailExtendField8")
                    });
                }
            }
            return list;
        }

        protected override GarvoDex_BillInfo DataReaderToEntity(IDataReader dataReader)
        {
            GarvoDex_BillInfo entity = new GarvoDex_BillInfo();
            SmartDataReader dr = new SmartDataReader(dataReader);
            entity.ID = dr.GetString("ID");
            entity.SaleNo = dr.GetString("SaleNo");
            entity.Status = dr.GetInt32("Status");
            entity.Type = dr.GetString("Type");
            entity.BtypeId = dr.GetString("BtypeId");
            entity.CustomerName = dr.GetString("CustomerName");
            entity.CustomerDutyNo = dr.GetString("CustomerDutyNo");
            entity.CustomerInfo = dr.GetString("CustomerInfo");
            entity.CustomerTelephone = dr.GetString("CustomerTelephone");
            entity.CustomerBankName = dr.GetString("CustomerBankName");
            entity.CustomerBank = dr.GetString("CustomerBank");
            entity.Payee = dr.GetString("Payee");
            entity.Reviewer = dr.GetString("Reviewer");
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
            entity.ExtendField11 = dr.GetString("ExtendField11");
            entity.ExtendField12 = dr.GetString("ExtendField12");
            entity.ExtendField13 = dr.GetString("ExtendField13");
            entity.ExtendField14 = dr.GetString("ExtendField14");
            return entity;
        }

        protected override Hashtable GetHashByEntity(GarvoDex_BillInfo entity)
        {
            Hashtable ht = new Hashtable();
            ht.Add("ID", entity.ID);
            ht.Add("SaleNo", entity.SaleNo);
            ht.Add("Status", entity.Status);
            ht.Add("Type", entity.Type);
            ht.Add("BtypeId", entity.BtypeId);
            ht.Add("CustomerName", entity.CustomerName);
            ht.Add("CustomerDutyNo", entity.CustomerDutyNo);
            ht.Add("CustomerInfo", entity.CustomerInfo);
            ht.Add("CustomerTelephone", entity.CustomerTelephone);
            ht.Add("CustomerBankName", entity.CustomerBankName);
            ht.Add("CustomerBank", entity.CustomerBank);
            ht.Add("Payee", entity.Payee);
            ht.Add("Reviewer", entity.Reviewer);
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
            ht.Add("ExtendField11", entity.ExtendField11);
            ht.Add("ExtendField12", entity.ExtendField12);
            ht.Add("ExtendField13", entity.ExtendField13);
            ht.Add("ExtendField14", entity.ExtendField14);
            return ht;
        }

        /// <summary>
        /// 获得字段的中文名对应表
        /// </summary>
        public override Dictionary<string, string> GetColumnNameAlias()
        {
            Dictionary<string, string> ht = new Dictionary<string, string>();
            ht.Add("ID", "");
            ht.Add("SaleNo", "单据编号");
            ht.Add("Status", "发票状态");
            ht.Add("Type", "发票类型");
            ht.Add("BtypeId", "BTypeID");
            ht.Add("CustomerName", "单位开票名称");
            ht.Add("CustomerDutyNo", "税  号");
            ht.Add("CustomerInfo", "地址电话");
            ht.Add("CustomerTelephone", "电话");
            ht.Add("CustomerBankName", "开户银行");
            ht.Add("CustomerBank", "银行账号");
            ht.Add("Payee", "收款人");
            ht.Add("Reviewer", "复核人");
            ht.Add("CreateTime", "创建时间");
            ht.Add("ExtendField1", "单位全名");
            ht.Add("ExtendField2", "商品数量");
            ht.Add("ExtendField3", "发票金额");
            ht.Add("ExtendField4", "来源单据");
            ht.Add("ExtendField5", "发票备注");
            ht.Add("ExtendField6", "开票号码");
            ht.Add("ExtendField7", "开票代码");
            ht.Add("ExtendField8", "开票时间");
            ht.Add("ExtendField9", "分支机构");
            ht.Add("ExtendField10", "分支机构编号");
            ht.Add("ExtendField11", "导出时间");
            ht.Add("ExtendField12", "单据日期");
            ht.Add("ExtendField13", "经手人");
            ht.Add("ExtendField14", "开票员");
            ht.Add("ProductName", "商品开票名称");
            ht.Add("ProductSku", "规  格");
            ht.Add("ProductUnit", "计量单位");
            ht.Add("ProductNum", "商品数量");
            ht.Add("PriceInDuty", "含税单价");
            ht.Add("AmountNoDuty", "不含税金额");
            ht.Add("DutyPercent", "税率");
            ht.Add("AmountInDuty", "含税金额");
            ht.Add("DetailExtendField5", "是否赠品");
            ht.Add("DetailExtendField7", "是否免税");
            ht.Add("DetailExtendField8", "成品油");
            return ht;
        }
    }
}

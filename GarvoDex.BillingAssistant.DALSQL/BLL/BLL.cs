using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.IDAL;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.BLL
{
    public class GarvoDex_Bill : BaseBLL<GarvoDex_BillInfo>
    {
        IGarvoDex_Bill dal => (IGarvoDex_Bill)baseDal;
        public GarvoDex_Bill() { baseDal = new DALSQL.GarvoDex_Bill(); }

        public GarvoDex_BillInfo FindBySaleNo(string saleNo) => dal.FindBySaleNo(saleNo);
        public List<BillStatisticsInfo> GetBillInfo(string productCode, string productUnit, string condition) => dal.GetBillInfo(productCode, productUnit, condition);
        public bool Update(CommandType commandType, string sql, DbTransaction trans = null) => dal.Update(commandType, sql, trans);
    }

    public class GarvoDex_BillRelation : BaseBLL<GarvoDex_BillRelationInfo>
    {
        IGarvoDex_BillRelation dal => (IGarvoDex_BillRelation)baseDal;
        public GarvoDex_BillRelation() { baseDal = new DALSQL.GarvoDex_BillRelation(); }

        public GarvoDex_BillRelationInfo FindByID(string billId, string productCode) => dal.FindByID(billId, productCode);
        public List<BillRelationStatisticsInfo> GetBillRelationInfo(GarvoDex_BillRelationInfo billRelationInfo, string username) => dal.GetBillRelationInfo(billRelationInfo, username);
        public bool Update(CommandType commandType, string sql, DbTransaction trans = null) => dal.Update(commandType, sql, trans);
    }

    public class GarvoDex_Customer : BaseBLL<GarvoDex_CustomerInfo>
    {
        IGarvoDex_Customer dal => (IGarvoDex_Customer)baseDal;
        public GarvoDex_Customer() { baseDal = new DALSQL.GarvoDex_Customer(); }

        public GarvoDex_CustomerInfo FindByCode(string code) => dal.FindByCode(code);
        public GarvoDex_CustomerInfo FindByCloname(string cloname, string cvlue) => dal.FindByCloname(cloname, cvlue);
        public GarvoDex_CustomerInfo FindByTypeId(string typeId) => dal.FindByTypeId(typeId);
        public string FindMaxByTypeId() => dal.FindMaxByTypeId();
    }

    public class GarvoDex_Product : BaseBLL<GarvoDex_ProductInfo>
    {
        IGarvoDex_Product dal => (IGarvoDex_Product)baseDal;
        public GarvoDex_Product() { baseDal = new DALSQL.GarvoDex_Product(); }

        public GarvoDex_ProductInfo FindByCode(string code) => dal.FindByCode(code);
        public GarvoDex_ProductInfo FindByCloname(string cloname, string cvlue) => dal.FindByCloname(cloname, cvlue);
        public string FindMaxByTypeId() => dal.FindMaxByTypeId();
    }
}

using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using GarvoDex.BillingAssistant.Entity;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.IDAL
{
    public interface IGarvoDex_Bill : IBaseDAL<GarvoDex_BillInfo>
    {
        GarvoDex_BillInfo FindBySaleNo(string saleNo);
        List<BillStatisticsInfo> GetBillInfo(string productCode, string productUnit, string condition);
        bool Update(CommandType commandType, string sql, DbTransaction trans = null);
    }

    public interface IGarvoDex_BillRelation : IBaseDAL<GarvoDex_BillRelationInfo>
    {
        GarvoDex_BillRelationInfo FindByID(string ID, string code);
        List<BillRelationStatisticsInfo> GetBillRelationInfo(GarvoDex_BillRelationInfo billRelationInfo, string username);
        bool Update(CommandType commandType, string sql, DbTransaction trans = null);
    }

    public interface IGarvoDex_Customer : IBaseDAL<GarvoDex_CustomerInfo>
    {
        GarvoDex_CustomerInfo FindByCode(string code);
        GarvoDex_CustomerInfo FindByCloname(string cloname, string cvlue);
        GarvoDex_CustomerInfo FindByTypeId(string typeId);
        string FindMaxByTypeId();
    }

    public interface IGarvoDex_Product : IBaseDAL<GarvoDex_ProductInfo>
    {
        GarvoDex_ProductInfo FindByCode(string code);
        GarvoDex_ProductInfo FindByCloname(string cloname, string cvlue);
        string FindMaxByTypeId();
    }
}

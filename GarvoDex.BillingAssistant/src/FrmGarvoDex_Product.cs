using System.ComponentModel;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.KpBill;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.UI
{
    /// <summary>商品信息管理: products and their tax codes (GarvoDex_Product), synced from the ERP through DBUtil. Rights pw10-pw15.</summary>
    public class FrmGarvoDex_Product : FrmMasterData<GarvoDex_ProductInfo>
    {
        public FrmGarvoDex_Product()
            : base("商品信息管理", "商品", 10, BLLFactory<GarvoDex_Product>.Instance, code => BLLFactory<GarvoDex_Product>.Instance.FindByCode(code), false,
                  "Code,Name,ExtendField1,Sku,ExtendField4,Unit,DutyCode,ExtendField3,ExtendField5,ExtendField9,SimpleN",
                  "Name,Sku,ExtendField4,Unit,DutyCode,ExtendField3,ExtendField5,ExtendField9")
        {
        }

        protected override void Sync(DBUtil db, BackgroundWorker worker, bool difference, out int total, out int insert, out int modify)
        {
            if (difference) db.SynchroProductWithDifference(worker, out total, out insert, out modify);
            else db.SynchroProduct(worker, out total, out insert, out modify);
        }

        /// <summary>A tax code given without its name takes the name known for it.</summary>
        protected override void Complete(GarvoDex_ProductInfo item)
        {
            if (!string.IsNullOrEmpty(item.DutyCode) && string.IsNullOrEmpty(item.ExtendField3))
                item.ExtendField3 = Portal.gc.getDutyCodeName(item.DutyCode);
        }
    }
}

using System;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>Edits a bill line; the tax-free price and amount and the tax follow from the tax-inclusive ones and the rate, and the bill total is summed again.</summary>
    public class FrmEditGarvoDex_BillRelation : FrmEditFields<GarvoDex_BillRelationInfo>
    {
        /// <summary>1 when opened from the approved bills' list.</summary>
        public int fromBillType;

        public FrmEditGarvoDex_BillRelation() : base("编辑单据明细", BLLFactory<GarvoDex_BillRelation>.Instance.GetColumnNameAlias(),
            "-ProductCode", "-ExtendField1", "ProductName", "ProductSku", "ExtendField4", "ProductUnit", "ProductNum", "PriceInDuty", "AmountInDuty",
            "DutyPercent", "ProductDutyCode", "ExtendField3", "ExtendField5", "ExtendField7", "ExtendField8", "ExtendField10")
        {
            Name = "FrmEditGarvoDex_BillRelation";
        }

        protected override GarvoDex_BillRelationInfo Find(string id) => BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(id);

        protected override void Save(GarvoDex_BillRelationInfo info)
        {
            decimal rate = info.DutyPercent / 100m, w = 1 + rate;
            info.PriceNoDuty = Math.Round(info.PriceInDuty / w, 15);
            info.AmountNoDuty = Math.Round(info.AmountInDuty / w, 15);
            info.DutyNum = Math.Round(info.AmountInDuty / w * rate, 15);
            BLLFactory<GarvoDex_BillRelation>.Instance.Update(info, info.ID);
            FrmBill01.UpdateGarvoDexBillTotal(info.BillID);
        }
    }
}

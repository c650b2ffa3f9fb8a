using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>Edits a bill's buyer data, payee, reviewer and remark.</summary>
    public class FrmEditGarvoDex_Bill : FrmEditFields<GarvoDex_BillInfo>
    {
        public FrmEditGarvoDex_Bill() : base("编辑单据", BLLFactory<GarvoDex_Bill>.Instance.GetColumnNameAlias(),
            "-SaleNo", "-ExtendField12", "-ExtendField1", "CustomerName", "CustomerDutyNo", "CustomerInfo", "CustomerBankName", "CustomerBank",
            "Payee", "Reviewer", "ExtendField5")
        {
            Name = "FrmEditGarvoDex_Bill";
        }

        protected override GarvoDex_BillInfo Find(string id) => BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);

        protected override void Save(GarvoDex_BillInfo info) => BLLFactory<GarvoDex_Bill>.Instance.Update(info, info.ID);
    }
}

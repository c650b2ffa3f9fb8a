namespace GarvoDex.BillingAssistant.UI.KpBill
{
    partial class FrmBill01
    {
        
    }
}

/*
 * Pairs an application ID, preset by default, with request data.
 */
namespace GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager.KPapi
{
    public class KYYDto
    {
        public string AppID { get; set; } = "YOUR_APP_ID";
        public string ReqData { get; set; }
    }
}

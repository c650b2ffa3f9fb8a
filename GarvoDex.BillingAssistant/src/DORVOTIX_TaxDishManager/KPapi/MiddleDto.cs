namespace GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager.KPapi
{
    /// <summary>KYY middle-layer packet, sent as JSON encrypted with the application key.</summary>
    public class MiddleDto
    {
        public string OpType { get; set; }
        public string ReqType { get; set; }
        public string Data { get; set; }
        public string TaxDeviceSN { get; set; }
        public string SeqNumber { get; set; }
    }
}

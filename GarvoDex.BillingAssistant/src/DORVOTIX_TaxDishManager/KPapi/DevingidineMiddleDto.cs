/*
 * Device and tax device serial numbers for a request; the derived type adds a device key.
 */
namespace GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager.KPapi
{
    public class DevingidineMiddleDto : MiddleDto
    {
        public string DeviceSN { get; set; }
        public string TaxDeviceSN { get; set; }
    }
    public class DevingidineResponseMiddleDto: DevingidineMiddleDto
    {
        public string DeviceKey { get; set; }
    }
}

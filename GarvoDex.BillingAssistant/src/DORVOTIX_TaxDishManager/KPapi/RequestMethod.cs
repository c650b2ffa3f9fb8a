using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager.KPapi
{
    /// <summary>HTTP calls to the KYY open API.</summary>
    public static class RequestMethod
    {
        /// <summary>POSTs the body as JSON and returns the JSON reply as a dynamic object.</summary>
        public static dynamic SendRequestPost(string url, object body)
        {
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                return JsonConvert.DeserializeObject(client.UploadString(url, "POST", JsonConvert.SerializeObject(body)));
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using GarvoDex.BillingAssistant.UI.Model;
using Newtonsoft.Json;

namespace GarvoDex.BillingAssistant.UI.Service
{
    public class HttpItem
    {
        public string URL { get; set; }
        public string Method { get; set; } = "GET";
        public Encoding Encoding { get; set; } = Encoding.UTF8;
        public string Referer { get; set; }
        public string Cookie { get; set; }
    }

    public class HttpResult
    {
        public string Html { get; set; }
        public string Cookie { get; set; }
    }

    public class HttpUHelper
    {
        /// <summary>Sends the request (cookie and referer as given) and returns the body and the cookies set; an error status still returns its body.</summary>
        public HttpResult GetHtml(HttpItem item)
        {
            var req = (HttpWebRequest)WebRequest.Create(item.URL);
            req.Method = item.Method.ToUpperInvariant();
            req.Referer = item.Referer;
            if (!string.IsNullOrEmpty(item.Cookie)) req.Headers[HttpRequestHeader.Cookie] = item.Cookie;
            HttpWebResponse resp;
            try { resp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException ex) when (ex.Response != null) { resp = (HttpWebResponse)ex.Response; }
            using (resp)
            using (var r = new StreamReader(resp.GetResponseStream(), item.Encoding))
                return new HttpResult { Html = r.ReadToEnd(), Cookie = resp.Headers[HttpResponseHeader.SetCookie] ?? item.Cookie };
        }
    }

    public static class HttpPostUnit
    {
        /// <summary>Posts the parameters as a url-encoded form in the given encoding.</summary>
        public static HttpWebResponse CreatePostHttpResponse(string url, IDictionary<string, string> parameters, Encoding charset)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            byte[] body = charset.GetBytes(string.Join("&", (parameters ?? new Dictionary<string, string>()).Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value ?? ""))));
            using (var s = req.GetRequestStream()) s.Write(body, 0, body.Length);
            return (HttpWebResponse)req.GetResponse();
        }
    }

    public class OpenApiV1
    {
        /// <summary>Posts the call to the open API: the headers as given, the public fields as form fields and the service data as JSON in "param"; returns the reply body.</summary>
        public string handle(string url, Dictionary<string, string> headers, RequestMode requestMode)
        {
            using (var wc = new WebClient { Encoding = Encoding.UTF8 })
            {
                foreach (var h in headers) wc.Headers[h.Key] = h.Value;
                var p = requestMode.PublicPara;
                string body = "method=" + Uri.EscapeDataString(p?.Method ?? "") + "&version=" + Uri.EscapeDataString(p?.Version ?? "") + "&timestamp=" + Uri.EscapeDataString(p?.TimeStamp ?? "")
                    + "&param=" + Uri.EscapeDataString(JsonConvert.SerializeObject(requestMode.PrivatePara?.ServiceData));
                return wc.UploadString(url, body);
            }
        }
    }
}

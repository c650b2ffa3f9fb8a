// Stand-in for Updater.Core.UpdateClass (not served here): GET <appSettings UpdateServerUrl>?version=<current>; the answer's first line is the update type (0 = none), the rest the message.
using System;
using System.Configuration;
using System.IO;
using System.Net;

namespace Updater.Core
{
    public class UpdateClass
    {
        readonly string version;

        public UpdateClass(string currentVersion) { version = currentVersion; }

        /// <summary>Greater than 0 when an update is offered; 0 when none is, or when no server is configured or answers.</summary>
        public int GetUpdateType(out string message)
        {
            message = "";
            string url = ConfigurationManager.AppSettings["UpdateServerUrl"];
            if (string.IsNullOrEmpty(url)) return 0;
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(url + (url.Contains("?") ? "&" : "?") + "version=" + Uri.EscapeDataString(version ?? ""));
                req.Timeout = 5000;
                using (var resp = req.GetResponse())
                using (var r = new StreamReader(resp.GetResponseStream()))
                {
                    int.TryParse(r.ReadLine()?.Trim(), out int type);
                    message = r.ReadToEnd().Trim();
                    return Math.Max(type, 0);
                }
            }
            catch (WebException ex)
            {
                message = ex.Message;
                return 0;
            }
        }
    }
}

// Stand-in for the online-update server (can't be had here): GET ?version=<client version> answers
// "<update type>\n<message>": 1 when the published version is newer than the client's, else 0;
// GET /version answers the published version (the updater asks it).
// Usage: mono UpdateServer.exe <port> <publishedVersion> [parentPid]
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

class UpdateServer
{
    static void Main(string[] args)
    {
        var published = new Version(args[1]);
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        if (args.Length > 2)
        {
            string parent = "/proc/" + args[2];
            new Thread(() => { while (Directory.Exists(parent)) Thread.Sleep(500); Environment.Exit(0); }) { IsBackground = true }.Start();
        }
        while (true)
        {
            var context = listener.GetContext();
            Version client;
            string answer = context.Request.Url.AbsolutePath == "/version" ? published.ToString()
                : !Version.TryParse(context.Request.QueryString["version"], out client) ? "0\n版本号无效"
                : client < published ? "1\n发现新版本 " + published + "，是否更新？" : "0\n当前已是最新版本";
            byte[] body = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}

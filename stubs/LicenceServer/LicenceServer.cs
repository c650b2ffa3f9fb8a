// Stand-in for the registration (licence) server, which can't be had here: it refuses every request.
// Usage: mono LicenceServer.exe <port> [parentPid]
using System;
using System.Net;
using System.Text;
using System.Threading;

class LicenceServer
{
    static void Main(string[] args)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        if (args.Length > 1)
        {
            string parent = "/proc/" + args[1];
            new Thread(() => { while (System.IO.Directory.Exists(parent)) Thread.Sleep(500); Environment.Exit(0); }) { IsBackground = true }.Start();
        }
        while (true)
        {
            var context = listener.GetContext();
            byte[] body = Encoding.UTF8.GetBytes("refused");
            context.Response.StatusCode = 403;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}

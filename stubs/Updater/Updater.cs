// Stand-in for the program's updater, Updater.exe (an outside program, not served here). The program starts it
// with "<current version> <update type>" when the user accepts an update. It asks the update server
// (UpdateServerUrl in the program's config beside it) for the published version, says what it would install
// (a message box), installs nothing, and starts the program again.
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

static class Updater
{
    [STAThread]
    static void Main(string[] args)
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory, program = Path.Combine(dir, "GarvoDex.BillingAssistant.exe"), message;
        try
        {
            string url = ConfigurationManager.OpenExeConfiguration(program).AppSettings.Settings["UpdateServerUrl"].Value;
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
                message = string.Format("当前版本 {0}，将安装版本 {1}。", args.Length > 0 ? args[0] : "", web.DownloadString(new Uri(new Uri(url), "version")).Trim());
        }
        catch (Exception ex)
        {
            message = "无法取得新版本：" + ex.Message;
        }
        MessageBox.Show(message + "\r\n（升级程序替身：不下载、不替换文件）", "在线升级");
        Process.Start(program);
    }
}

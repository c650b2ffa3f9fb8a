using System;
using System.IO;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.UI.SplashScreen;
using WHC.Framework.BaseUI;

namespace GarvoDex.BillingAssistant.UI
{
    static class Program
    {
        /// <summary>
        /// The splash screen shows while the login window starts; the login comes first, then the
        /// main window, which closes the splash screen.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // As on Windows, an error in an event handler is shown and the program goes on.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (sender, e) => MessageDxUtil.ShowError(e.Exception.Message);
            // The folders that the program writes into, as its installer ships them: column layouts, logs and the default invoice-file folders.
            foreach (string dir in new[] { "config", "Log", "普通发票导入文件", "专用发票导入文件", "电子发票导入文件" })
                Directory.CreateDirectory(Path.Combine(Application.StartupPath, dir));
            Splasher.Show();
            using (Logon logon = new Logon())
            {
                if (logon.ShowDialog() != DialogResult.OK || !logon.bLogin)
                {
                    Splasher.Close();
                    return;
                }
            }
            Application.Run(new NewMainForm());
        }
    }
}

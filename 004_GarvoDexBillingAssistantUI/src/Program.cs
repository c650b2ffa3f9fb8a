using System;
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

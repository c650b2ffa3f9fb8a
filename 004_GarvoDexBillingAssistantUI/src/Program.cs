using System;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.UI.SplashScreen;

namespace GarvoDex.BillingAssistant.UI
{
    static class Program
    {
        /// <summary>
        /// The splash screen shows while the login window starts; the login comes first, then the
        /// main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Splasher.Show();
            using (Logon logon = new Logon())
            {
                if (logon.ShowDialog() != DialogResult.OK || !logon.bLogin)
                {
                    Splasher.Close();
                    return;
                }
            }
            Splasher.Close();
        }
    }
}

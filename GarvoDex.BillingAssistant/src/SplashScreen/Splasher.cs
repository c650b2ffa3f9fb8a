using System.Drawing;
using System.Windows.Forms;

namespace GarvoDex.BillingAssistant.UI.SplashScreen
{
    /// <summary>
    /// The splash screen shown while the program starts: a borderless window with a status line.
    /// </summary>
    public static class Splasher
    {
        static Form splash;
        static Label status;

        public static void Show()
        {
            splash = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen, Size = new Size(420, 200), ShowInTaskbar = false, BackColor = Color.FromArgb(236, 245, 250) };
            splash.Controls.Add(new Label { Text = "开票助手", Font = new Font(SystemFonts.DefaultFont.FontFamily, 18), Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            status = new Label { Text = "正在启动...", Dock = DockStyle.Bottom, Height = 30, TextAlign = ContentAlignment.MiddleCenter };
            splash.Controls.Add(status);
            splash.Show();
            splash.Refresh();
        }

        public static string Status
        {
            get { return status == null ? "" : status.Text; }
            set
            {
                if (splash == null) return;
                status.Text = value;
                splash.Refresh();
            }
        }

        public static void SetMostTop(bool top)
        {
            if (splash != null) splash.TopMost = top;
        }

        public static void Close()
        {
            if (splash == null) return;
            splash.Close();
            splash = null;
            status = null;
        }
    }
}

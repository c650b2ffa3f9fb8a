using System.Drawing;

namespace GarvoDex.BillingAssistant.Properties
{
    /// <summary>
    /// The program's resources: connection strings of the Access files beside the exe, and images.
    /// </summary>
    internal static class Resources
    {
        internal static string PathAccess { get { return @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=|DataDirectory|\GarvoDex.mdb"; } }
        internal static string PathAccess_V2 { get { return @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=|DataDirectory|\GarvoDex_V2.mdb"; } }
        internal static string SysVersion { get { return @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=|DataDirectory|\SysVersion.mdb"; } }
        internal static Bitmap Setting { get { return new Bitmap(16, 16); } }
    }
}

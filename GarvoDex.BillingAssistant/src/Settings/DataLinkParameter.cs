namespace GarvoDex.BillingAssistant.UI.Settings
{
    /// <summary>
    /// The database link of the account book in use, kept by the settings provider.
    /// </summary>
    public class DataLinkParameter
    {
        public string Version { get; set; }
        public string Server { get; set; }
        public string DataBase { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool Used { get; set; }
    }
}

using WHC.Framework.BaseUI.Settings;
using SettingsProviderNet;

namespace GarvoDex.BillingAssistant.UI.Settings
{
    /// <summary>
    /// The settings page of the system parameters (GlobalParameter).
    /// </summary>
    public class PageGlobal : PropertyPage
    {
        SettingsProvider Provider()
        {
            return new SettingsProvider(new DatabaseStorage(null), null);
        }

        public GlobalParameter GetGlobalParameter()
        {
            return Provider().GetSettings<GlobalParameter>(true);
        }

        public void SaveGlobalParameter(GlobalParameter parameter)
        {
            Provider().SaveSettings(parameter);
        }
    }
}

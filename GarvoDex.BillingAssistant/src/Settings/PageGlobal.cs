using System.Windows.Forms;
using WHC.Framework.BaseUI.Settings;
using SettingsProviderNet;

namespace GarvoDex.BillingAssistant.UI.Settings
{
    /// <summary>
    /// The settings page of the system parameters (GlobalParameter).
    /// </summary>
    public class PageGlobal : PropertyPage
    {
        PropertyGrid grid;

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

        public override void OnInit()
        {
            grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
            grid.SelectedObject = GetGlobalParameter();
            Controls.Add(grid);
        }

        public override void OnApply()
        {
            if (grid != null) SaveGlobalParameter((GlobalParameter)grid.SelectedObject);
        }
    }
}

using System.Windows.Forms;
using WHC.Framework.BaseUI.Settings;
using SettingsProviderNet;

namespace GarvoDex.BillingAssistant.UI.Settings
{
    /// <summary>The settings page 销售方信息 (DataCustomerInfo).</summary>
    public class PageSaleInformation : PropertyPage
    {
        PropertyGrid grid;

        SettingsProvider Provider()
        {
            return new SettingsProvider(new DatabaseStorage(null), null);
        }

        public DataCustomerInfo GetCustomerInfo()
        {
            return Provider().GetSettings<DataCustomerInfo>(true);
        }

        public void SaveCustomerInfo(DataCustomerInfo info)
        {
            Provider().SaveSettings(info);
        }

        public override void OnInit()
        {
            grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, PropertySort = PropertySort.NoSort };
            grid.SelectedObject = GetCustomerInfo();
            Controls.Add(grid);
        }

        public override void OnApply()
        {
            if (grid != null) SaveCustomerInfo((DataCustomerInfo)grid.SelectedObject);
        }
    }
}

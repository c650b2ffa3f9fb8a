/*
 * Builds the settings window. On load it hands the image list to the page container and adds the
 * seller-information and system-parameter pages the current user may see. It then initialises the
 * container and selects a starting page based on how many pages were added. The admin user gets
 * both pages with no rights check; everyone else gets each page only when its query right is
 * granted.
 */
using System;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using Updater.Core;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using GarvoDex.BillingAssistant.IDAL;
using WHC.Framework.BaseUI.Settings;

namespace GarvoDex.BillingAssistant.UI.Settings
{
    public partial class FrmSettings : BaseForm
    {
        protected int mozitem = 0;
        private bool mozitemGiven = false;
        public FrmSettings()
        {
            InitializeComponent();
        }
        public FrmSettings(int item)
        {
            mozitem = item;
            mozitemGiven = true;
            InitializeComponent();
        }

     

        /// <summary>
        /// 权限控制
        /// </summary>
        void LimitRun()
        {
            //admin 全权限
            if (!Portal.gc.UserName.Equals("admin"))
            {
                // Pages are added in a fixed order, seller information first, so a user with both
                // rights sees the same order as admin.
                if (Portal.gc.GetLimit(OperatorLimit.Limit_SyssetingXSFinfo_query)) 
                this.firefoxDialog1.AddPage("销售方信息", new PageSaleInformation());
                if (Portal.gc.GetLimit(OperatorLimit.Limit_SyssetingSysParm_query))
                    this.firefoxDialog1.AddPage("系统参数设置", new PageGlobal());
            }
            else
            {
                this.firefoxDialog1.AddPage("销售方信息", new PageSaleInformation());
                this.firefoxDialog1.AddPage("系统参数设置", new PageGlobal());
            }

        }


        private void FrmSettings_Load(object sender, EventArgs e)
        {
            this.firefoxDialog1.ImageList = this.imageList1;
            // Pages are added before Init is called, so Init works on the final, rights-filtered
            // set.
            LimitRun();
            this.firefoxDialog1.Init();
            // Unless a starting index was passed and exists, use the index of the last page: two
            // pages give 1 and select "mozItem11", one page gives 0
            // and selects "mozItem01", and a user with no rights gives -1, so nothing is selected.
            if (!mozitemGiven || mozitem > firefoxDialog1.Pages.Keys.Count - 1)
                mozitem = firefoxDialog1.Pages.Keys.Count-1;
            if (mozitem >= 0)
            {
                switch (mozitem)
                {
                    case 0:
                        this.firefoxDialog1.Pages["mozItem01"].MozItem.SelectItem();
                        break;
                    case 1:
                        this.firefoxDialog1.Pages["mozItem11"].MozItem.SelectItem();
                        break;
                    default:
                        this.firefoxDialog1.Pages["mozItem01"].MozItem.SelectItem();
                        break;
                }
            }
        

        }
        private void firefoxDialog1_Load(object sender, EventArgs e)
        {

        }
    }
}

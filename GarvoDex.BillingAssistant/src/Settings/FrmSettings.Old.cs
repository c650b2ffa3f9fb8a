/*
 * Settings window that fills a tabbed dialog with pages chosen by the current user's rights and
 * then preselects one of them. On load, the form attaches the image list, adds the pages,
 * initializes the dialog, and picks a page based on how many were added.
 */
using System;
using System.Windows.Forms;
using WHC.Framework.BaseUI;


namespace GarvoDex.BillingAssistant.UI.Settings
{
    public partial class FrmSettings : BaseForm
    {
        /// <summary>
        /// FrmSettings_Load recomputes this from the page count, so the value passed to the
        /// constructor is replaced before it is used to choose a page.
        /// </summary>
        protected int mozitem = 0;

        public FrmSettings()
        {
            InitializeComponent();
        }

        public FrmSettings(int item)
        {
            mozitem = item;
            InitializeComponent();
        }

        private void LimitRun()
        {
            // The account named "admin" always gets both pages. Any other user gets each page only
            // if the matching query limit is granted, so such a user can end up with none.
            if (!Portal.gc.UserName.Equals("admin"))
            {
                if (Portal.gc.GetLimit(OperatorLimit.Limit_SyssetingXSFinfo_query))
                    firefoxDialog1.AddPage("销售方信息", new PageSaleInformation());
                if (Portal.gc.GetLimit(OperatorLimit.Limit_SyssetingSysParm_query))
                    firefoxDialog1.AddPage("系统参数设置", new PageGlobal());
            }
            else
            {
                firefoxDialog1.AddPage("销售方信息", new PageSaleInformation());
                firefoxDialog1.AddPage("系统参数设置", new PageGlobal());
            }
        }

        private void FrmSettings_Load(object sender, EventArgs e)
        {
            firefoxDialog1.ImageList = imageList1;
            LimitRun();
            firefoxDialog1.Init();
            // This is the index of the last page. Two pages give 1 and select "mozItem11", one
            // page gives 0 and selects "mozItem01", and no pages give -1, so nothing is selected.
            mozitem = firefoxDialog1.Pages.Keys.Count - 1;
            if (mozitem >= 0)
            {
                switch (mozitem)
                {
                    case 0:
                        firefoxDialog1.Pages["mozItem01"].MozItem.SelectItem();
                        break;
                    case 1:
                        firefoxDialog1.Pages["mozItem11"].MozItem.SelectItem();
                        break;
                    default:
                        firefoxDialog1.Pages["mozItem01"].MozItem.SelectItem();
                        break;
                }
            }
        }

        private void firefoxDialog1_Load(object sender, EventArgs e)
        {

        }
    }
}

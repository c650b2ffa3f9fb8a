/*
 * Builds the application's main window and wires its menus, toolbar, tab pages and background
 * checks. The constructor runs its steps in order: it reads the saved connection string into the
 * title and status bar, loads the active account-book row from a local OLE DB store, fills four
 * tab pages with the singleton bill views, closes the splash screen and then runs the registration
 * checks. On Load it refreshes the registration text in the title and hides actions the current
 * non-admin user has no right to. Menu items and toolbar buttons for the same action call one
 * shared handler. A timer and the online-update menu start background workers whose completion
 * handlers refresh the title or launch the external updater, and a global restart flag lets the
 * closing handler skip its confirmation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using DevExpress.LookAndFeel;
using System.Diagnostics;
using DevExpress.XtraEditors;
using WHC.Framework.BaseUI;
using System.Data;
using WHC.Framework.Commons;
using GarvoDex.BillingAssistant.UI.KpBill;
using Newtonsoft.Json;
using System.Reflection;
using GarvoDex.BillingAssistant.UI.SplashScreen;
using DevExpress.XtraBars.Ribbon;
using GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager;
using System.Linq;

namespace GarvoDex.BillingAssistant.UI
{
    public partial class NewMainForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Built from the ApplicationName setting in InitUserRelated and used as the title prefix
        /// by RefreshRegisterStatus; it stays null if connection-string parsing throws before it is
        /// set, and the title then shows only the suffix.
        /// </summary>
        private string AppWholeName;
        private BackgroundWorker updateWorker;
        /// <summary>
        /// OLE DB helper for the account-book store; DoUpGradeOP picks which resource file it opens
        /// by comparing AssemblyVersion with Version.
        /// </summary>
        private OleDbHelper helper;
        private OleDbHelper helper1;
        /// <summary>
        /// Lets the update result be reported even when no update is found; only the online-update
        /// menu handler sets it.
        /// </summary>
        private bool checkUpdatefromMenu = false;
        private static decimal AssemblyVersion = Convert.ToDecimal(Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", ""));//程序集版本
        private static decimal Version = 4800M;//更新包对应的升级版本号
        public NewMainForm()
        {

            // Must run first, because every later step writes to labels, tab pages or menu items
            // that it creates.
            InitializeComponent();
          
            // The config field initializer has already run before the constructor body, so
            // InitUserRelated can read the connection string here.
            InitUserRelated();
            // Runs after InitUserRelated so that a connection configured in the account-book
            // dialog is already saved when the store is read.
            DoUpGradeOP();


            // Tab contents are added before the splash closes, so the first tab's data is already
            // bound when the window appears.
            InitBillTab();

            SplashScreen.Splasher.Status = "正在进入系统...";
            // Short pauses keep each splash status message visible for a moment before the next
            // step replaces it.
            System.Threading.Thread.Sleep(100);

            // Applied to the default look and feel, so every DevExpress control created after this
            // point uses the same skin.
            DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle("Office 2010 Blue");

            SplashScreen.Splasher.Status = "初始化完毕...";
            System.Threading.Thread.Sleep(50);
            SplashScreen.Splasher.Close();

            // Registration checks run only after the splash screen is closed, so any dialog they
            // raise is not hidden behind it.
            Portal.gc.CheckRemoteRegister();
            Portal.gc.DoRgVaOP();
            config = new AppConfig();
        }

        AppConfig config = new AppConfig();


        /// <summary>
        /// Passes straight through to the base title; sealing it means no subclass can change what
        /// the constructor's title writes do.
        /// </summary>
        public sealed override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        /// <summary>
        /// 命令执行状态
        /// </summary>
        public string CommandStatus
        {
            // Reads and writes the left status label, which shows the server and database parsed
            // in InitUserRelated.
            get { return this.lblCommandStatus.Text; }
            set { this.lblCommandStatus.Text = value; }
        }

        /// <summary>
        /// 当前用户状态
        /// </summary>
        public string UserStatus
        {
            // Reads and writes the middle status label, which holds the current user name.
            get { return this.lblCurrentUser.Text; }
            set { this.lblCurrentUser.Text = value; }
        }


        /// <summary>
        /// 加载用户相关的信息
        /// </summary>
        private void InitUserRelated()
        {
            
            // The setting "none" marks that no database connection has been configured yet.
            string connstr = config.GetConnectionString("sqlserver");

            if (connstr.ToLower().Equals("none"))
            {
                // Opens the account-book manager modally; config is then rebuilt so the newly
                // saved connection string is read back.
                var frm = new AccountBook.FrmAccountBookManage();
                frm.ShowDialog();
                config = new AppConfig();
                connstr = config.GetConnectionString("sqlserver");
                // If the global parameters are still not finished after the dialog, the user may
                // retry, which restarts this whole method through recursion, or quit.
                if (!Portal.gc.userParaFinished)
                {
                    if (MessageDxUtil.ShowYesNoAndTips("请先配置数据库连接 ，是否继续？") == DialogResult.Yes)
                    {
                        InitUserRelated();
                        return;
                    }
                    else
                    {
                        // ExitThread stops the message loop and Kill ends the process at once, so
                        // the constructor never continues with an unusable connection.
                        System.Windows.Forms.Application.ExitThread();
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    }
                }
            }
            try
            {
                // Parses "key=value;key=value" pairs; empty segments, such as one after a trailing
                // semicolon, are dropped.
                string[] constrs = connstr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                Dictionary<string, string> dictConstr = new Dictionary<string, string>();
                for (int i = 0; i < constrs.Length; i++)
                {
                    string[] tmp = constrs[i].Split(new char[] { '=' });
                    // Only the text between the first and second '=' is kept, so "Password=a=b"
                    // stores "a". A segment without '=' or a repeated key throws here; the empty
                    // catch below then leaves the title, status labels and AppWholeName unset.
                    dictConstr.Add(tmp[0], tmp[1]);
                }
                string DatabaseType = string.Empty;
                string DataServer = string.Empty;
                string AccountBookName = string.Empty;
                
                // Keys are matched exactly and case-sensitively; an absent key leaves an empty
                // server or database name in the status text.
                if (dictConstr.ContainsKey("Data Source"))
                {
                    DataServer = dictConstr["Data Source"];
                }
                if (dictConstr.ContainsKey("Initial Catalog"))
                {
                    AccountBookName = dictConstr["Initial Catalog"];
                }
                string Manufacturer = config.AppConfigGet("Manufacturer");
                string AppName = config.AppConfigGet("ApplicationName");

                AppWholeName = string.Format("{0}", AppName);

                // These global values let other forms reuse the vendor name and application title
                // in their message boxes.
                Portal.gc.gAppUnit = Manufacturer;
                Portal.gc.gAppMsgboxTitle = AppWholeName;
                Portal.gc.gAppWholeName = AppWholeName;
                this.Text = AppName;
                UserStatus = string.Format("当前用户：{0}   ", Portal.gc.UserName);
                // Example: "Data Source=srv;Initial Catalog=db" shows "服务器地址：srv   数据库名称：db".
                CommandStatus = string.Format("服务器地址：{0}   数据库名称：{1}", DataServer, AccountBookName);
                // Formats today as four-digit year, two-digit month and two-digit day, each
                // followed by its Chinese unit.
                lblCalendar.Text = DateTime.Now.ToString("yyyy 年 MM 月 dd 日");
            }
            catch
            {
            }
        }

        #region SQL数据整理
        /// <summary>
        /// Reads the account book whose Flag is true from the version-chosen store and copies its
        /// columns into an AccountBookManage object. Any failure, including a missing store, a cast
        /// error or an absent required column, is written to the log and swallowed, so construction
        /// continues.
        /// </summary>
        private void DoUpGradeOP()
        {
            try
            {
                string connstr = config.GetConnectionString("sqlserver");
                helper1 = new OleDbHelper(Properties.Resources.SysVersion);//ACESS数据库
                if (AssemblyVersion >= Version)
                {
                    helper = new OleDbHelper(Properties.Resources.PathAccess_V2);//ACESS数据库
                }
                else
                {
                    helper = new OleDbHelper(Properties.Resources.PathAccess);//ACESS数据库
                }



                AccountBook.AccountBookManage item = new AccountBook.AccountBookManage();
                string sql2 = string.Format("select * from AccountBook where Flag=true");

                DataSet oDset = new DataSet();
                oDset = helper.ExecuteDataSet(sql2);
                // When several books are flagged, only the first returned row is used; with none,
                // no fields are copied.
                if (oDset.Tables[0].Rows.Count > 0)
                {
                    // The direct casts need an integer ID and a boolean Flag column; any other
                    // stored type throws and ends up in the log.
                    item.ID = (int)oDset.Tables[0].Rows[0]["ID"];
                    item.Version_ID = Convert.ToInt32(oDset.Tables[0].Rows[0]["Version_ID"]);
                    item.BookName = oDset.Tables[0].Rows[0]["BookName"].ToString();
                    item.DataUser = oDset.Tables[0].Rows[0]["DataUser"].ToString();
                    item.DataPassword = oDset.Tables[0].Rows[0]["DataPassword"].ToString();
                    item.DataServer = oDset.Tables[0].Rows[0]["DataServer"].ToString();
                    item.DataBase = oDset.Tables[0].Rows[0]["Databases"].ToString();
                    item.Version_Name = oDset.Tables[0].Rows[0]["Version_Name"].ToString();
                    item.DataBaseType = oDset.Tables[0].Rows[0]["DataBaseType"].ToString();
                    item.Flag = (bool)oDset.Tables[0].Rows[0]["Flag"];
                    item.SQLA1_1 = oDset.Tables[0].Rows[0]["SQLA1_1"].ToString();
                    item.SQLA1_2 = oDset.Tables[0].Rows[0]["SQLA1_2"].ToString();
                    item.SQLA2_1 = oDset.Tables[0].Rows[0]["SQLA2_1"].ToString();
                    item.SQLA2_2 = oDset.Tables[0].Rows[0]["SQLA2_2"].ToString();
                    item.SQLA3_1 = oDset.Tables[0].Rows[0]["SQLA3_1"].ToString();
                    item.SQLA3_2 = oDset.Tables[0].Rows[0]["SQLA3_2"].ToString();
                    item.SQLA4_1 = oDset.Tables[0].Rows[0]["SQLA4_1"].ToString();
                    item.SQLA4_2 = oDset.Tables[0].Rows[0]["SQLA4_2"].ToString();
                    item.SQLA5_1 = oDset.Tables[0].Rows[0]["SQLA5_1"].ToString();
                    item.SQLA5_2 = oDset.Tables[0].Rows[0]["SQLA5_2"].ToString();
                    item.SQLA6_1 = oDset.Tables[0].Rows[0]["SQLA6_1"].ToString();
                    item.SQLA6_2 = oDset.Tables[0].Rows[0]["SQLA6_2"].ToString();
                    item.SQLA7_1 = oDset.Tables[0].Rows[0]["SQLA7_1"].ToString();
                    item.SQLA7_2 = oDset.Tables[0].Rows[0]["SQLA7_2"].ToString();
                    item.SQLA8_1 = oDset.Tables[0].Rows[0]["SQLA8_1"].ToString();
                    item.SQLA8_2 = oDset.Tables[0].Rows[0]["SQLA8_2"].ToString();
                    item.SQLA9_1 = oDset.Tables[0].Rows[0]["SQLA9_1"].ToString();
                    item.SQLA9_2 = oDset.Tables[0].Rows[0]["SQLA9_2"].ToString();
                    item.SQLA10_1 = oDset.Tables[0].Rows[0]["SQLA10_1"].ToString();
                    item.SQLA10_2 = oDset.Tables[0].Rows[0]["SQLA10_2"].ToString();
                    item.SQLB1_1 = oDset.Tables[0].Rows[0]["SQLB1_1"].ToString();
                    item.SQLB1_2 = oDset.Tables[0].Rows[0]["SQLB1_2"].ToString();
                    item.SQLC1_1 = oDset.Tables[0].Rows[0]["SQLC1_1"].ToString();
                    item.SQLC1_2 = oDset.Tables[0].Rows[0]["SQLC1_2"].ToString();
                    item.SQLD1_1 = oDset.Tables[0].Rows[0]["SQLD1_1"].ToString();
                  
              
                    // Columns checked with Contains may be absent from older store files; each
                    // missing one is set to an empty string instead of throwing.
                    if (oDset.Tables[0].Columns.Contains("SQLF1_1"))
                    {
                        item.SQLF1_1 = oDset.Tables[0].Rows[0]["SQLF1_1"].ToString();
                    }
                    else
                    {
                        item.SQLF1_1 = "";
                    }
                   

                    if (oDset.Tables[0].Columns.Contains("SQLG1_1"))
                    {
                        item.SQLG1_1 = oDset.Tables[0].Rows[0]["SQLG1_1"].ToString();
                    }
                    else
                    {
                        item.SQLG1_1 = "";
                    }

                    
                    if (oDset.Tables[0].Columns.Contains("SQLG1_2"))
                    {
                        item.SQLG1_2 = oDset.Tables[0].Rows[0]["SQLG1_2"].ToString();
                    }
                    else
                    {
                        item.SQLG1_2 = "";
                    }

                    if (oDset.Tables[0].Columns.Contains("SQLH1_1"))
                    {
                        item.SQLH1_1 = oDset.Tables[0].Rows[0]["SQLH1_1"].ToString();
                    }
                    else
                    {
                        item.SQLH1_1 = "";
                    }

                    
                    // Falls back to "0" both when the column is missing and when the value is
                    // empty, since a DBNull value also turns into an empty string.
                    if (oDset.Tables[0].Columns.Contains("MaxFlagCustomer"))
                    {
                        item.MaxFlagCustomer = string.IsNullOrEmpty(oDset.Tables[0].Rows[0]["MaxFlagCustomer"].ToString()) ? "0" : oDset.Tables[0].Rows[0]["MaxFlagCustomer"].ToString();
                    }
                    else
                    {
                        item.MaxFlagCustomer = "0";
                    }

                    
                    if (oDset.Tables[0].Columns.Contains("MaxFlagProduct"))
                    {
                        item.MaxFlagProduct = string.IsNullOrEmpty(oDset.Tables[0].Rows[0]["MaxFlagProduct"].ToString()) ? "0" : oDset.Tables[0].Rows[0]["MaxFlagProduct"].ToString();
                    }
                    else
                    {
                        item.MaxFlagProduct = "0";

                    }
                    // ExtendField1 has no column check, so a store without it throws here; an
                    // empty value falls back to the default comma-separated list of bill type
                    // names.
                    item.ExtendField1 = string.IsNullOrEmpty(oDset.Tables[0].Rows[0]["ExtendField1"].ToString()) ? "销售出库单,销售出库单草稿,零售单,销售退货单,销售发票,销售发货开票,配送出库单（千方）,销售开票（财工贸）,出库发票单（千方）" : oDset.Tables[0].Rows[0]["ExtendField1"].ToString();
                }
            }
            catch (Exception ee)
            {
                LogTextHelper.Error(ee);
            }

        }
        #endregion 

        /// <summary>
        /// 启动窗体前检测各个选项的权限信息
        /// </summary>
        private void LimitRun()
        {
            //主菜单+快捷按钮
            if (!Portal.gc.UserName.Equals("admin"))
            {
                // The exact, case-sensitive name "admin" skips every check; other users lose both
                // the menu item and the toolbar button for each right they lack.
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_DateImportBill))
                {
                    导入发票信息ToolStripMenuItem.Visible = false;
                    导入发票toolStripButton1.Visible = false;
                }


                if (!Portal.gc.GetLimit(OperatorLimit.Limit_DateImportExcel))
                {
                    导入Excel信息ToolStripMenuItem.Visible = false;
                    导入ExceltoolStripButton.Visible = false;
                }

                if (!Portal.gc.GetLimit(OperatorLimit.Limit_OperatorSetting_query)) 用户管理ToolStripMenuItem.Visible = false;
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_PtypeDkpinfo_query)) 客户开票信息对照表ToolStripMenuItem.Visible = false;
                // Parameter settings are hidden only when both rights are missing; either one
                // alone keeps them visible.
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_SyssetingXSFinfo_query) && !Portal.gc.GetLimit(OperatorLimit.Limit_SyssetingSysParm_query))
                {
                    系统参数设置ToolStripButton.Visible = false;
                    系统参数设置ToolStripMenuItem.Visible = false;
                }

                //关于软件,软件注册,远程协助,在线升级,官方网站,问题反馈
                if (!Portal.gc.GetLimit(OperatorLimit.Limit_Help_aboutSoft))
                {
                    关于软件ToolStripButton.Visible = false;
                    关于软件ToolStripMenuItem.Visible = false;
                }

                if (!Portal.gc.GetLimit(OperatorLimit.Limit_Help_SoftRegister))
                {
                    软件注册ToolStripButton.Visible = false;
                    软件注册ToolStripMenuItem.Visible = false;
                }

                if (!Portal.gc.GetLimit(OperatorLimit.Limit_Help_Remote))
                {
                    远程协助ToolStripButton.Visible = false;
                    远程协助ToolStripMenuItem.Visible = false;
                }

                if (!Portal.gc.GetLimit(OperatorLimit.Limit_Help_OnlineUpdate))
                {
                    // Online update has only a menu entry, so there is no toolbar button to hide.
                    在线升级ToolStripMenuItem.Visible = false;
                }

                if (!Portal.gc.GetLimit(OperatorLimit.Limit_Help_Officiaweb))
                {
                    // toolStripButton1 is the toolbar's website button.
                    toolStripButton1.Visible = false;
                    查官方网站ToolStripMenuItem.Visible = false;
                }

                if (!Portal.gc.GetLimit(OperatorLimit.Limit_Help_ProblemBack))
                {
                    问题反馈ToolStripButton.Visible = false;
                    问题反馈ToolStripMenuItem.Visible = false;
                }
            }
        }


        private void NewMainForm_Load(object sender, EventArgs e)
        {
            System.Windows.Forms.Control.CheckForIllegalCrossThreadCalls = false;

            // Runs before LimitRun; enabling the register controls there does not undo the Visible
            // flags that LimitRun sets afterwards.
            RefreshRegisterStatus();
            LimitRun();
        }



        private void updateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in DoWork arrives here as e.Error and is shown instead of a
            // result.
            if (e.Error != null)
            {
                MessageDxUtil.ShowError(e.Error.Message);
                return;
            }
            // Result layout set by updateWorker_DoWork: [0] update type, [1] message, [2] current
            // version string.
            object[] result = (object[])e.Result;
            int iCheckRet = (int)result[0];
            // A positive type offers the update; zero or less is reported only when the check came
            // from the menu.
            if (iCheckRet > 0)
            {
                if (MessageDxUtil.ShowYesNoAndTips((string)result[1]) == DialogResult.Yes)
                {
                    Process.Start(Path.Combine(Application.StartupPath, "Updater.exe"), string.Join(" ", (string)result[2], iCheckRet.ToString()));
                    // Set before Application.Exit so NewMainForm_FormClosing returns early without
                    // asking for confirmation.
                    Portal.gc.Restart = true;
                    Application.Exit();
                }
            }
            else if (checkUpdatefromMenu)
            {
                MessageDxUtil.ShowTips(string.IsNullOrEmpty((string)result[1]) ? "当前已是最新版本" : (string)result[1]);
            }
        }

        /// <summary>
        /// 检查网络上是否有新版本，结果交给 RunWorkerCompleted
        /// </summary>
        private void updateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread and touches no controls; everything is handed back through
            // e.Result.
            string strCurrVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string retMessage;
            int iCheckRet = new Updater.Core.UpdateClass(strCurrVersion).GetUpdateType(out retMessage);
            e.Result = new object[] { iCheckRet, retMessage, strCurrVersion };
        }




        private void InitBillTab()
        {
            SplashScreen.Splasher.SetMostTop(false);
            // Gives FrmBill01 a static reference to this form before its instance is placed on the
            // first tab.
            KpBill.FrmBill01.main = this;

            //选项卡
            (xtraTabControl1.TabPages[0]).Controls.Add(FrmBill01.Instance());
            (xtraTabControl1.TabPages[1]).Controls.Add(FrmBill03.Instance());
            (xtraTabControl1.TabPages[2]).Controls.Add(FrmBill04.Instance());
            (xtraTabControl1.TabPages[3]).Controls.Add(FrmBill05.Instance());


            (xtraTabControl1.TabPages[0]).Show();
            // Only the first tab is bound here; the others bind when their page is selected in
            // xtraTabControl1_SelectedPageChanged.
            FrmBill01.Instance().BindMDData();
        }


        private void RefreshRegisterStatus()
        {
            // Updates the global registration state before the title is rebuilt from bRegisted,
            // remainDay and clientCompanyName.
            Portal.gc.CheckRegister();
            if (!Portal.gc.bRegisted)
            {
                // Unregistered example: remainDay 12 appends " [未注册][还可试用12天]" to the application
                // name.
                this.Text = AppWholeName + string.Format(" [未注册][还可试用{0}天]", Portal.gc.remainDay);
                软件注册ToolStripButton.Enabled = true;
                软件注册ToolStripMenuItem.Enabled = true;
            }
            else
            {
                var company = Portal.gc.clientCompanyName;
                if (!string.IsNullOrEmpty(company)) company = string.Format("【{0}】", company);
                // The three-part version is appended with no space, e.g. name + "4.8.0" +
                // "【company】"; the brackets are added only when a company name exists.
                this.Text = AppWholeName + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(3) + company;
                软件注册ToolStripButton.Enabled = true;
                软件注册ToolStripMenuItem.Enabled = true;
            }
        }



        #region 菜单事件


        public void CloseAllDocuments()
        {

        }


        public void Exit(object sender, EventArgs args)
        {
            // Only Yes ends the message loop; No leaves the application running.
            DialogResult result = MessageDxUtil.ShowYesNoAndTips("点击“Yes”退出系统，点击“No”返回");

            if (result == DialogResult.Yes)
            {
                System.Windows.Forms.Application.ExitThread();
            }
            else if (result == DialogResult.No)
            {
            }
        }


        private void 退出系统ToolStripButton_Click(object sender, EventArgs e)
        {
            Exit(null, null);
        }

        private void 退出系统ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Exit(null, null);
        }


        private void 发票管理ToolStripButton_Click(object sender, EventArgs e)
        {
            (xtraTabControl1.TabPages[0]).Show();
            // Shows the first tab and rebinds its bill view through BindMDData; imports use this
            // handler to refresh after new data arrives.
            FrmBill01.Instance().BindMDData();
        }

        private void 发票信息管理ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //针对菜单操作时进行刷新
            发票管理ToolStripButton_Click(sender, e);

        }


        private void NewMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // An exit for an update or an account-book switch has already been decided, so no
            // prompt is shown.
            if (Portal.gc.Restart) return;
            DialogResult result = MessageDxUtil.ShowYesNoAndTips("点击“Yes”退出系统，点击“No”返回");

            if (result == DialogResult.Yes)
            {
                System.Windows.Forms.Application.ExitThread();
            }
            else if (result == DialogResult.No)
            {


                // Cancelling keeps the window open when the user answers No.
                e.Cancel = true;
            }
        }




        #region 基础档案维护
        private void 导入发票信息ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            导入发票toolStripButton1_Click(sender, e);
        }

        private void 导入发票toolStripButton1_Click(object sender, EventArgs e)
        {

            FrmImportData frm = new FrmImportData();
            frm.ShowDialog();
            // The bill list is refreshed only when the import dialog reports that its data sync
            // finished.
            if (frm.finishSyncdta)
            {

                发票管理ToolStripButton_Click(sender, e);
            }
        }


        private void 客户信息管理ToolStripButton_Click(object sender, EventArgs e)
        {
            FrmGarvoDex_Customer frm = new FrmGarvoDex_Customer();
            frm.ShowDialog();
        }

        private void 客户信息管理ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            客户信息管理ToolStripButton_Click(sender, e);
            
        }


        private void 商品管理ToolStripButton_Click(object sender, EventArgs e)
        {
            FrmGarvoDex_Product frm = new FrmGarvoDex_Product();
            frm.ShowDialog();

        }

        private void 商品信息管理ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            商品管理ToolStripButton_Click(sender, e);
        }


        private void 密码修改ToolStripButton_Click(object sender, EventArgs e)
        {
            FrmModifyPassword frm = new FrmModifyPassword();
            frm.ShowDialog();
        }


        private void 修改密码ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            密码修改ToolStripButton_Click(sender, e);
        }


        private void 系统参数设置ToolStripButton_Click(object sender, EventArgs e)
        {
            Settings.FrmSettings frm = new Settings.FrmSettings(1);
            frm.ShowDialog();
        }

        private void 系统参数设置ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            系统参数设置ToolStripButton_Click(sender, e);
        }


        private void 数据库连接配置ToolStripButton_Click(object sender, EventArgs e)
        {
            var oFrm = new AccountBook.FrmAccountBookManage();
            oFrm.ShowDialog();
        }

        private void 数据库连接ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            数据库连接配置ToolStripButton_Click(sender, e);
        }


        private void 更换账套ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Setting Restart first keeps the closing prompt away; the app restarts so the next
            // start re-reads the account-book connection, and Kill ends the current process.
            Portal.gc.Restart = true;
            System.Windows.Forms.Application.ExitThread();
            System.Windows.Forms.Application.Restart();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        #endregion


        private void 关于软件ToolStripButton_Click(object sender, EventArgs e)
        {
            Portal.gc.About();
        }

        private void 关于软件ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            关于软件ToolStripButton_Click(sender, e);

        }



        private void 软件注册ToolStripButton_Click(object sender, EventArgs e)
        {
            if (!Portal.gc.bRegisted)
            {
               
                    // RegDlg is a shared instance; it is hidden first because ShowDialog cannot be
                    // called on a form that is already visible.
                    RegDlg frm = RegDlg.Instance();
                    frm.Hide();
                    // The title is refreshed only when the dialog does not return OK.
                    if (frm.ShowDialog() != DialogResult.OK)
                    {
                        RefreshRegisterStatus();
                    }
                
            }
            else
            {
                // Already registered users see the second dialog instead.
                RegDlg2 frm2 = RegDlg2.Instance();
                frm2.ShowDialog();
            }
        }


        private void 软件注册ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            软件注册ToolStripButton_Click(sender, e);
        }

        private void 官方网站ToolStripButton_Click(object sender, EventArgs e)
        {
            Process.Start("http://www.vendor-site.example/");
        }

        private void 查官方网站ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            官方网站ToolStripButton_Click(sender, e);
        }



        private void 问题反馈ToolStripButton_Click(object sender, EventArgs e)
        {
            string feedbackUrl = string.Format("http://mail.qq.com/cgi-bin/qm_share?t=qm_mailme&email=WW1obmBtbGBgaBkoKHc6NjQ");
            Process.Start(feedbackUrl);
        }

        private void 问题反馈ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            问题反馈ToolStripButton_Click(sender, e);
        }



        #endregion

        private void xtraTabControl1_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
        {
            // Page indexes follow InitBillTab: 0 FrmBill01, 1 FrmBill03, 2 FrmBill04, 3 FrmBill05;
            // each bill view is rebound when its tab is selected.
            switch (xtraTabControl1.SelectedTabPageIndex)
            {
                case 0:
                    FrmBill01.Instance().BindData();
                    break;
                case 1:
                    FrmBill03.Instance().BindData();
                    break;
                case 2:
                    FrmBill04.Instance().BindData();
                    break;
                case 3:
                    FrmBill05.Instance().BindData();
                    break;
            }
        }

        private void 在线升级ToolStripMenuItem_Click(object sender, EventArgs e)
        {

            // A new worker is created for each click; the flag makes the completion handler report
            // even a "no update" result.
            checkUpdatefromMenu = true;
            updateWorker = new BackgroundWorker();
            updateWorker.DoWork += new DoWorkEventHandler(updateWorker_DoWork);
            updateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(updateWorker_RunWorkerCompleted);
            updateWorker.RunWorkerAsync();

        }

        /// <summary>
        /// The designer runs this every 300000 ms (five minutes); the remote check runs off the UI
        /// thread.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            BackgroundWorker checkRemoteRegWork = new BackgroundWorker();
            checkRemoteRegWork.DoWork += new DoWorkEventHandler(checkRemoteRegWork_DoWork);
            checkRemoteRegWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(checkRemoteRegWork_RunWorkerCompleted);
            checkRemoteRegWork.RunWorkerAsync();
        }

        private void checkRemoteRegWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerCompleted is raised on the UI thread that started the worker, so the title
            // can be changed here.
            RefreshRegisterStatus();
        }

        private void checkRemoteRegWork_DoWork(object sender, DoWorkEventArgs e)
        {
            Portal.gc.CheckRemoteRegister();
        }

        private void 执行SQLtoolStripMenuItem_Click(object sender, EventArgs e)
        {
            FrmExecuteSQL frm = new FrmExecuteSQL();
            frm.ShowDialog();
        }



        #region 2019年12月13日增加远程协助菜单

        private void 远程协助ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The remote-assistance client is expected in the Bangwoba folder under the program
            // directory.
            string runFilePath = Application.StartupPath + "\\Bangwoba\\UserClient.exe";
            if (System.IO.File.Exists(runFilePath))
            {
                System.Diagnostics.Process.Start(runFilePath);
            }
            else
            {
                string zipPath = Path.Combine(Application.StartupPath, @"Bangwoba.zip");
                if (File.Exists(zipPath))
                {
                    // When confirmed, the backup archive is opened with its shell-associated
                    // program, and the user restores the files from there.
                    if (MessageDxUtil.ShowYesNoAndWarning("系统文件缺失，是否继续从备份文件恢复？") == DialogResult.Yes)
                        System.Diagnostics.Process.Start(zipPath);

                }
                else
                {
                    MessageBox.Show("系统文件缺失");

                }
            }
        }
        #endregion



        #region 2019年12月16日增加excel菜单

        private void 远程协助ToolStripButton_Click(object sender, EventArgs e)
        {
            远程协助ToolStripMenuItem_Click(sender, e);
        }

        private void 导入ExceltoolStripButton_Click(object sender, EventArgs e)
        {

            // Same flow as the bill import: the tab is refreshed only when the Excel import
            // reports a finished sync.
            FrmImportExcels frm = new FrmImportExcels();
            frm.ShowDialog();
            if (frm.finishSyncdta)
            {

                发票管理ToolStripButton_Click(sender, e);
            }
        }

        private void 导入Excel信息ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            导入ExceltoolStripButton_Click(sender, e);
        }


        private void 贷款申请ToolStripButton_Click(object sender, EventArgs e)
        {
            Process.Start("https://www.qiyego.com/estimate?source=8.25.14");

        }


        private void 贷款申请ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Process.Start("https://www.qiyego.com/estimate?source=8.25.14");
        }


        #endregion


        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            OcrSampleForm oFrm = OcrSampleForm.Instance();
            oFrm.ShowDialog();
        }


        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // Opens the vendor website with the shell, the same as the menu's website handler.
            Process.Start("http://www.vendor-site.example/");
        }

        private void 用户管理ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UserManger.UserForm oUserFrm = new UserManger.UserForm();
            oUserFrm.ShowDialog();
        }


        private void 客户开票信息对照表ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            KpBill.InfoMg.FrmCustomer_PorductcontrastTB frm = new KpBill.InfoMg.FrmCustomer_PorductcontrastTB();
            frm.ShowDialog();
        }

        /// <summary>
        /// 获取坐标查找工具
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 坐标查找工具ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Tool windows open modeless with Show, so the main window stays usable while they are
            // open.
            KpBill.FrmPositionTool frm = new KpBill.FrmPositionTool();
            frm.Show();
        }

        /// <summary>
        /// SQL查询工具
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sQL查询工具ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SqlqueryMangeForm frm = new SqlqueryMangeForm();
            frm.Show();
        }


        #region 3.5.4.0版本更新的税盘管理菜单点击事件
        /// <summary>
        /// 打开税盘管理界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 税盘鉴权toolStripButton_Click(object sender, EventArgs e)
        {

            // Global parameters come from the settings page; null means they have never been
            // saved.
            Settings.GlobalParameter tempGlobalParameter = new Settings.PageGlobal().GetGlobalParameter();
            if (tempGlobalParameter == null)
            {
                MessageDxUtil.ShowError("请先设置系统参数。");
                return;
            }
            //判断是否为企业版本
            if (!(tempGlobalParameter.SystemType.Contains("凯盈云开票")))
            {
                // Reached when SystemType does not contain the required edition name; the tax-disk
                // form is not opened.
                MessageDxUtil.ShowTips("凯盈云开票尚未启用！请联系供应商升级相关组件。");
                return;
            }
            TaxDishForm frm = new TaxDishForm();
            frm.ShowDialog();
        }
        #endregion


        private void NewMainForm_Shown(object sender, EventArgs e)
        {

        }

    }
}

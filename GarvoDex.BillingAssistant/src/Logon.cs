/*
 * Shows the borderless login window and prepares the local state the rest of the program reads
 * through Portal.gc. The constructor starts two background workers, one for the remote
 * registration check and one for loading duty-code items. It then checks registration, creates or
 * extends the local Access database, fills the account book list and restores a remembered
 * password. On load, the form copies in updater files left in a TempToolsDw folder and, if
 * enabled, runs the update check. It also opens the release notes when the stored version differs.
 * Login checks the input and runs DoUpGradeOP against SQL Server, then DbHelper.Validation; on
 * success it stores the user in Portal.gc, saves the remember-password settings and sets
 * DialogResult to OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Net.Sockets;
using System.IO;
using WHC.Framework.Commons;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Management;
using WHC.Framework.BaseUI;
using WHC.Framework.ControlUtil;
using DevExpress.XtraEditors;
using System.Reflection;
using Newtonsoft.Json;
using GarvoDex.BillingAssistant.Entity;
using System.Data.Common;
using ExtensionHelper;
using GarvoDex.KP;
using GarvoDex.BillingAssistant.UI.SplashScreen;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;


        
namespace GarvoDex.BillingAssistant.UI
{
    public class Logon : BaseDock
    {
        static decimal AssemblyVersion = Convert.ToDecimal(Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", ""));
        /// <summary>
        /// Threshold compared with AssemblyVersion when the helper's Access path is chosen; at or
        /// above it, PathAccess_V2 is used.
        /// </summary>
        static decimal Version = 4800;

        private DevExpress.XtraEditors.LabelControl labelControl1;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Set to true only inside btLogin_Click after DbHelper.Validation succeeds; it stays false
        /// when the form is cancelled or closed.
        /// </summary>
        public bool bLogin = false;
        /// <summary>
        /// Shared by Logon_Load for the saved UserName and the AutoUpdate flag.
        /// </summary>
        WHC.Framework.Commons.AppConfig config = new AppConfig();
        /// <summary>
        /// The Access file is chosen once per form from the assembly version, so every query
        /// through this helper goes to the same file.
        /// </summary>
        OleDbHelper helper = new OleDbHelper(AssemblyVersion >= Version ? GarvoDex.BillingAssistant.Properties.Resources.PathAccess_V2 : GarvoDex.BillingAssistant.Properties.Resources.PathAccess);
        /// <summary>
        /// Replaced on every bindData call with the full AccountBook table.
        /// </summary>
        DataSet ds = null;
        OleDbConnection conn = null;
        private CheckEdit checkRemPass;
        /// <summary>
        /// Registry value name that InitHistoryLoginName reads to prefill the account box.
        /// </summary>
        private const string Login_Name_Key = "GarvoDexMis_LoginName";
        private System.ComponentModel.BackgroundWorker updateWorker;


        public Logon()
        {
            // Must run before any control field is touched, since the designer method creates
            // them.
            InitializeComponent();

            // The three input boxes share one light background colour so they match the form's
            // background image.
            tbPass.BackColor = Color.FromArgb(236, 245, 250);
            cmbzhanhao.BackColor = Color.FromArgb(236, 245, 250);
            comboBoxEdit1.BackColor = Color.FromArgb(236, 245, 250);

            // These workers start before the synchronous setup below and run alongside it, so
            // nothing after this point can count on their results being ready yet.
            BackgroundWorker checkRemoteRegWork = new BackgroundWorker();
            checkRemoteRegWork.DoWork += new DoWorkEventHandler(checkRemoteRegWork_DoWork);
            checkRemoteRegWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(checkRemoteRegWork_RunWorkerCompleted);
            // Exceptions raised in DoWork are captured by BackgroundWorker into
            // RunWorkerCompletedEventArgs.Error, and the completed handler does not read it.
            checkRemoteRegWork.RunWorkerAsync();

            // 启动绑定品名下拉数据的线程
            BackgroundWorker bindDutyCodeItemsWork = new BackgroundWorker();
            bindDutyCodeItemsWork.DoWork += new DoWorkEventHandler(bindDutyCodeItemsWork_DoWork);
            bindDutyCodeItemsWork.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bindDutyCodeItemsWork_RunWorkerCompleted);
            bindDutyCodeItemsWork.RunWorkerAsync();
            try
            {
                LogUtil.DebugLog("检查注册前");
                // This registration check runs synchronously on the UI thread, while the remote
                // check runs on the worker started above.
                Portal.gc.CheckRegister();
                LogUtil.DebugLog("检查注册后");

                // The V2 database is seeded from GarvoDex.mdb only when it does not exist yet, so
                // tables are created and the backup is made only on that first copy.
                if (!System.IO.File.Exists(Application.StartupPath + "\\GarvoDex_V2.mdb"))
                {
                    // The overwrite flag has no effect here because the copy is reached only when
                    // the target file is absent.
                    System.IO.File.Copy(Application.StartupPath + "\\GarvoDex.mdb", Application.StartupPath + "\\GarvoDex_V2.mdb", true);
                    // GetTables reports whether the expected tables exist; only when it returns
                    // false are they created.
                    if (!Portal.gc.GetTables())
                    {
                        Portal.gc.creatAccess();//增加表
                    }
                    Portal.gc.backUpdateAccountBook();//做备份
                }
                // This runs on every start, not only after the copy above.
                Portal.gc.ALTERAccountBook();//新增字段

                // bindData can raise SelectedIndexChanged and open the account book manager before
                // the saved user name is filled in.
                bindData();
                InitHistoryLoginName();


                AppConfig appconfig = new AppConfig();
                string RemenberPassword = appconfig.AppConfigGet("RememberPassword");
                // Only the exact value "1" restores the password; it is decrypted with the same
                // key string used when it was saved at login.
                if (RemenberPassword.Equals("1"))
                {

                    checkRemPass.Checked = true;
                    tbPass.Text = EncryptHelper.UnEncryptStr(appconfig.AppConfigGet("PasswordValue"), "PasswordValue");
                    string abc = appconfig.AppConfigGet("UserName");
                }
            }
            catch (Exception ex)
            {
                // Any failure in this setup is shown and logged, and construction still finishes,
                // so the form can open with an empty account book list.
                MessageDxUtil.ShowError(ex.Message);
                LogTextHelper.Error(ex);
            }
        }

        /// <summary>
        /// Refills the account book list; if several rows have Flag set, the last one ends up
        /// selected.
        /// </summary>
        private void bindData()
        {
            // The list is cleared first so that repeated calls, such as after the manager dialog
            // closes, do not add duplicate names.
            comboBoxEdit1.Properties.Items.Clear();
            // The tables are ensured before the query below, so the select does not fail on a
            // fresh file.
            if (!Portal.gc.GetTables())
            {
                Portal.gc.creatAccess();//增加表
            }
            Portal.gc.GetUseAccountBook();//获取账套最新机构（计税软件版本）
            ds = new DataSet();
            string sql = "select * from AccountBook";
            // The query goes through the helper whose file was chosen from AssemblyVersion.
            ds = helper.ExecuteDataSet(sql);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                comboBoxEdit1.Properties.Items.Add(ds.Tables[0].Rows[i]["BookName"].ToString());
                // Setting SelectedItem raises SelectedIndexChanged, which calls UpdateAccountBook
                // for that book and may open the account book manager.
                if (Convert.ToBoolean(ds.Tables[0].Rows[i]["Flag"]))
                    comboBoxEdit1.SelectedItem = ds.Tables[0].Rows[i]["BookName"].ToString();
            }
        }
        private Point mouse_offset;
        /// <summary>
        /// For example, a press at client point (10,20) stores (-10,-20); with the cursor later at
        /// screen (500,300) the form moves to (490,280). This works because the borderless form's
        /// client origin is its window origin.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The offset is stored negated so that adding it to the cursor position in OnMouseMove
            // keeps the grab point under the cursor.
            mouse_offset = new Point(-e.X, -e.Y);

        }
        /// <summary>
        /// The form has no border, so dragging with the left button is the only way to move it.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left)
            {
                Point mousePos = Control.MousePosition;
                mousePos.Offset(mouse_offset.X, mouse_offset.Y);
                // Location is set on every move event while the left button is held, so the form
                // follows the cursor continuously.
                base.Location = mousePos;
            }
        }

        /// <summary>
        /// Left empty, so nothing runs on the UI thread after the remote registration check
        /// finishes.
        /// </summary>
        private void checkRemoteRegWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
        }

        /// <summary>
        /// Runs on a worker thread, so it must not touch controls.
        /// </summary>
        private void checkRemoteRegWork_DoWork(object sender, DoWorkEventArgs e)
        {
            // The remote check runs first so that ValidateRegisterStatus sees its result.
            Portal.gc.CheckRemoteRegister();
            Portal.gc.ValidateRegisterStatus();
        }

        /// <summary>
        /// Left empty, so the loaded table is used only through Portal.gc and no control is
        /// refreshed when it arrives.
        /// </summary>
        private void bindDutyCodeItemsWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
        }

        private void bindDutyCodeItemsWork_DoWork(object sender, DoWorkEventArgs e)
        {
            // The result is assigned on a worker thread and can still be unset while the form is
            // already in use.
            Portal.gc.dutyCodeItemsTable = Portal.gc.GetDutyCodeItems();
        }

        /// <summary>
        /// 初始化历史登录名
        /// </summary>
        private void InitHistoryLoginName()
        {
            // A missing or empty value leaves the account box unchanged.
            string regHistoryLoginName = RegistryHelper.GetValue(Login_Name_Key);
            if (!string.IsNullOrEmpty(regHistoryLoginName))
            {
                cmbzhanhao.Text = regHistoryLoginName;
            }
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released when called from Dispose; the base class
            // handles the rest.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Logon));
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.checkRemPass = new DevExpress.XtraEditors.CheckEdit();
            this.btLogin = new DevExpress.XtraEditors.PictureEdit();
            this.cmbzhanhao = new DevExpress.XtraEditors.TextEdit();
            this.tbPass = new DevExpress.XtraEditors.TextEdit();
            this.comboBoxEdit1 = new DevExpress.XtraEditors.ComboBoxEdit();
            this.pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            ((System.ComponentModel.ISupportInitialize)(this.checkRemPass.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btLogin.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbzhanhao.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbPass.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Image = ((System.Drawing.Image)(resources.GetObject("labelControl1.Appearance.Image")));
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelControl1.Location = new System.Drawing.Point(752, 0);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(48, 48);
            this.labelControl1.TabIndex = 4;
            this.labelControl1.Click += new System.EventHandler(this.labelControl1_Click);
            // 
            // checkRemPass
            // 
            this.checkRemPass.Location = new System.Drawing.Point(443, 420);
            this.checkRemPass.Name = "checkRemPass";
            this.checkRemPass.Properties.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.checkRemPass.Properties.Appearance.Options.UseForeColor = true;
            this.checkRemPass.Properties.Caption = "记住密码";
            this.checkRemPass.Size = new System.Drawing.Size(73, 19);
            this.checkRemPass.TabIndex = 5;
            // 
            // btLogin
            // 
            this.btLogin.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btLogin.EditValue = ((object)(resources.GetObject("btLogin.EditValue")));
            this.btLogin.Location = new System.Drawing.Point(254, 409);
            this.btLogin.Name = "btLogin";
            this.btLogin.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.btLogin.Size = new System.Drawing.Size(140, 46);
            this.btLogin.TabIndex = 6;
            this.btLogin.EditValueChanged += new System.EventHandler(this.btLogin_EditValueChanged);
            this.btLogin.Click += new System.EventHandler(this.btLogin_Click);
            // 
            // cmbzhanhao
            // 
            this.cmbzhanhao.Location = new System.Drawing.Point(278, 310);
            this.cmbzhanhao.Name = "cmbzhanhao";
            this.cmbzhanhao.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.cmbzhanhao.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmbzhanhao.Properties.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.cmbzhanhao.Properties.Appearance.Options.UseBackColor = true;
            this.cmbzhanhao.Properties.Appearance.Options.UseFont = true;
            this.cmbzhanhao.Properties.Appearance.Options.UseForeColor = true;
            this.cmbzhanhao.Properties.AutoHeight = false;
            this.cmbzhanhao.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.cmbzhanhao.Size = new System.Drawing.Size(238, 30);
            this.cmbzhanhao.TabIndex = 8;
            this.cmbzhanhao.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cmbzhanhao_KeyDown);
            // 
            // tbPass
            // 
            this.tbPass.Location = new System.Drawing.Point(278, 361);
            this.tbPass.Name = "tbPass";
            this.tbPass.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.tbPass.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbPass.Properties.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.tbPass.Properties.Appearance.Options.UseBackColor = true;
            this.tbPass.Properties.Appearance.Options.UseFont = true;
            this.tbPass.Properties.Appearance.Options.UseForeColor = true;
            this.tbPass.Properties.AutoHeight = false;
            this.tbPass.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.tbPass.Properties.UseSystemPasswordChar = true;
            this.tbPass.Size = new System.Drawing.Size(238, 30);
            this.tbPass.TabIndex = 9;
            this.tbPass.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbPass_KeyDown);
            // 
            // comboBoxEdit1
            // 
            this.comboBoxEdit1.EditValue = "";
            this.comboBoxEdit1.Location = new System.Drawing.Point(278, 260);
            this.comboBoxEdit1.Name = "comboBoxEdit1";
            this.comboBoxEdit1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.comboBoxEdit1.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxEdit1.Properties.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.comboBoxEdit1.Properties.Appearance.Options.UseBackColor = true;
            this.comboBoxEdit1.Properties.Appearance.Options.UseFont = true;
            this.comboBoxEdit1.Properties.Appearance.Options.UseForeColor = true;
            this.comboBoxEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.comboBoxEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxEdit1.Size = new System.Drawing.Size(238, 28);
            this.comboBoxEdit1.TabIndex = 11;
            this.comboBoxEdit1.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdit1_SelectedIndexChanged);
            // 
            // pictureEdit1
            // 
            this.pictureEdit1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureEdit1.EditValue = ((object)(resources.GetObject("pictureEdit1.EditValue")));
            this.pictureEdit1.Location = new System.Drawing.Point(534, 262);
            this.pictureEdit1.Name = "pictureEdit1";
            this.pictureEdit1.Size = new System.Drawing.Size(26, 23);
            this.pictureEdit1.TabIndex = 12;
            this.pictureEdit1.Click += new System.EventHandler(this.pictureEdit1_Click);
            // 
            // Logon
            // 
            this.BackgroundImageLayoutStore = System.Windows.Forms.ImageLayout.Tile;
            this.BackgroundImageStore = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImageStore")));
            this.ClientSize = new System.Drawing.Size(800, 500);
            this.Controls.Add(this.pictureEdit1);
            this.Controls.Add(this.comboBoxEdit1);
            this.Controls.Add(this.tbPass);
            this.Controls.Add(this.cmbzhanhao);
            this.Controls.Add(this.btLogin);
            this.Controls.Add(this.checkRemPass);
            this.Controls.Add(this.labelControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Logon";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "管家婆开票通-系统登录";
            this.Load += new System.EventHandler(this.Logon_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Logon_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.checkRemPass.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btLogin.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbzhanhao.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbPass.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Account name input; Enter here moves focus to the password box.
        /// </summary>
        private DevExpress.XtraEditors.TextEdit cmbzhanhao;
        /// <summary>
        /// Picture used as the login button; its Click runs btLogin_Click.
        /// </summary>
        private DevExpress.XtraEditors.PictureEdit btLogin;
        private DevExpress.XtraEditors.TextEdit tbPass;
        /// <summary>
        /// Lists account books by BookName; changing the selection switches the active account book
        /// in Portal.gc.
        /// </summary>
        private DevExpress.XtraEditors.ComboBoxEdit comboBoxEdit1;
        /// <summary>
        /// Icon beside the account book list that opens the account book manager.
        /// </summary>
        private DevExpress.XtraEditors.PictureEdit pictureEdit1;


        /// <summary>
        /// Cancels the dialog, then ends the message loop of the current thread so the program
        /// stops instead of continuing after login.
        /// </summary>
        private void btExit_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Application.ExitThread();
        }

        /// <summary>
        /// 数据库升级操作
        /// </summary>
        /// <returns>true成功，false失败</returns>
        private bool DoUpGradeOP()
        {
            // Every exception in this method, including the version-mismatch one thrown below,
            // ends in an error box and a false result.
            try
            {
                // 根据配置的初始数据库，判断数据库版本是否正确。
                // 比较数据库版本和当前运行程序的版本，如果当前版本 > 数据库版本，则弹出提示升级
                AppConfig appconfig = new AppConfig();
                // The connection string named "sqlserver" is used both for the version query and
                // for the upgrade script.
                string connectionstring = appconfig.GetConnectionString("sqlserver");
                SqlConnection conn = new SqlConnection(connectionstring);
                conn.Open();
                // The query returns '0' when GarvoDex_Bill is missing, '1' when GarvoDex_Sysconfig
                // or its version row is missing, and otherwise the stored version, so a new
                // database always counts as older than the program.
                string procedure = @"if NOT exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[GarvoDex_Bill]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) 
 SELECT '0' 
ELSE if not exists(select * from dbo.sysobjects where id = object_id(N'[dbo].[GarvoDex_Sysconfig]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)
 SELECT '1' 
ELSE IF NOT exists(SELECT 1  FROM GarvoDex_Sysconfig WHERE subname = 'version')
SELECT '1' 
ELSE SELECT subvalue FROM GarvoDex_Sysconfig WHERE subname = 'version'";

                DbCommand dbCmd = new SqlCommand(procedure, conn);

                // The result is converted to int with a fallback of 0.
                int dbVersion = dbCmd.ExecuteScalar().ConvertType<int>(0);

                // The connection is closed before any upgrade, because ExecuteScriptFile receives
                // the connection string rather than this connection.
                conn.Close();

                // 得到当前运行程序的版本
                int programVersion = Assembly.GetExecutingAssembly().GetName().Version.Revision;
                if (programVersion > dbVersion)
                {
                    // 弹出提示升级框
                    if (MessageDxUtil.ShowYesNoAndTips("数据库版本过低，是否升级") == DialogResult.Yes)
                    {
                        // 数据库升级
                        string errmsg;
                        // The upgrade script must be in SqlScripts under the startup folder;
                        // without it an exception is thrown, which is shown as an error and
                        // cancels the login.
                        string strUpgradeFile = Application.StartupPath + @"\SqlScripts\UpgradeSqlNew.sql";
                        if (!File.Exists(strUpgradeFile))
                        {
                            throw new Exception("没有找到初始化数据表文件-UpgradeSqlNew.sql");
                        }
                        // The script runs with the same connection string, and any failure is
                        // reported through errmsg.
                        Portal.gc.ExecuteScriptFile(strUpgradeFile, connectionstring, out errmsg);

                        // Success depends only on errmsg being empty.
                        if (!string.IsNullOrWhiteSpace(errmsg))
                        {
                            MessageDxUtil.ShowError(errmsg);
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        // Declining the upgrade returns false, which stops btLogin_Click before
                        // validation.
                        return false;
                    }
                }
                else if (programVersion < dbVersion)
                {
                    // A database newer than the program blocks login; the message is shown by the
                    // catch below.
                    throw new Exception(string.Format("当前程序版本{0} 数据库版本{1} 开票通程序低于数据库版本，请安装正确版本", programVersion, dbVersion));
                }
                else
                {
                    // Equal versions need no upgrade.
                    return true;
                }
            }
            catch (Exception ex)
            {
                MessageDxUtil.ShowError(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Also called from the Enter key handlers with null EventArgs, so e must not be used here.
        /// </summary>
        private void btLogin_Click(object sender, EventArgs e)
        {
            // This checks the untrimmed text, so an account of only spaces passes here and is
            // trimmed to empty before validation.
            if (cmbzhanhao.Text.Length == 0)
            {
                MessageDxUtil.ShowTips("请输入帐号");
                cmbzhanhao.Focus();
            }
            else
            {
                // An empty selection means no account book exists or none is flagged.
                if (string.IsNullOrEmpty(Convert.ToString(comboBoxEdit1.SelectedItem)))
                {
                    MessageDxUtil.ShowTips("请添加账套信息");
                    GarvoDex.BillingAssistant.UI.AccountBook.FrmAccountBookManage form = new GarvoDex.BillingAssistant.UI.AccountBook.FrmAccountBookManage();
                    // Whether the dialog returns OK or not, execution continues to the upgrade
                    // check and validation below.
                    if (DialogResult.OK == form.ShowDialog())
                    {
                        // Rebinding after OK picks up a newly added book; the flagged one becomes
                        // selected.
                        bindData();
                    }
                }
                try
                {
                    // 执行数据库升级操作，如果用户不升级，则提示登录失败
                    if (!DoUpGradeOP())
                        return;
                    // The user name and password are trimmed before validation.
                    string strLocalIP = NetworkUtil.GetLocalIP();
                    string strMACAddress = HardwareInfoHelper.GetMacAddress();
                    string strUserName = cmbzhanhao.Text.Trim();
                    string strPassword = tbPass.Text.Trim();
                    string retMsg = "";
                    // On success retMsg holds the permission value stored in Portal.gc.Limit.
                    if (DbHelper.Validation(ref retMsg, strUserName, strPassword))
                    {
                        // Portal.gc.UserName and Limit are set only after validation succeeds, so
                        // a failed attempt leaves the previous values.
                        Portal.gc.UserName = strUserName;
                        Portal.gc.Limit = retMsg;
                        bLogin = true;
                        AppConfig conf = new AppConfig();
                        string sqlconnectionstring = conf.GetConnectionString("sqlserver");
                        //记住密码
                        if (checkRemPass.Checked)
                        {
                            // The untrimmed password text is encrypted and saved, while the
                            // trimmed value was validated; the constructor decrypts it with the
                            // same key string.
                            conf.AppConfigSet("RememberPassword", "1");
                            conf.AppConfigSet("UserName", strUserName);
                            conf.AppConfigSet("PasswordValue", EncryptHelper.EncryptStr(tbPass.Text, "PasswordValue"));
                        }
                        else
                        {
                            // Without the checkbox the user name is still saved, but the stored
                            // password is cleared and RememberPassword becomes "0".
                            conf.AppConfigSet("UserName", strUserName);
                            conf.AppConfigSet("RememberPassword", "0");
                            conf.AppConfigSet("PasswordValue", "");
                        }

                        // Setting DialogResult closes the form when it is shown modally; the
                        // caller can also read bLogin.
                        this.DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        // A failed validation keeps the form open and returns focus to the account
                        // box for another try.
                        MessageDxUtil.ShowError("用户验证失败。");
                        cmbzhanhao.Focus();
                        return;
                    }
                }
                catch (Exception err)
                {
                    // Errors from validation or from saving the settings are shown and logged, and
                    // the form stays open.
                    MessageDxUtil.ShowError(err.Message);
                    LogTextHelper.Error(err);
                }
            }
        }

        private void Logon_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Enter anywhere that reaches the form handler starts login with null EventArgs.
            if (e.KeyCode == Keys.Return)
            {
                this.btLogin_Click(sender, null);
            }
        }

        private void cmbzhanhao_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Enter in the account box only moves to the password box; it does not log in.
            if (e.KeyCode == Keys.Return)
            {
                this.tbPass.Focus();
            }
        }

        private void tbPass_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Enter in the password box starts login.
            if (e.KeyCode == Keys.Return)
            {
                this.btLogin_Click(sender, null);
            }
        }

        /// <summary>
        /// Runs after the constructor: it sets the tooltips and focus, replaces the updater files,
        /// runs the optional update check, then shows the release notes.
        /// </summary>
        private void Logon_Load(object sender, EventArgs e)
        {
            // A new ToolTip is created on every load of the form.
            System.Windows.Forms.ToolTip toolTip1 = new System.Windows.Forms.ToolTip();
            toolTip1.SetToolTip(this.cmbzhanhao, "首次登录的默认账号为:admin");
            toolTip1.SetToolTip(this.tbPass, "首次登录的默认密码为空, " + '\r' + '\n' + " 以后请更改默认密码！");
            // This overwrites the name set from the registry in the constructor, since Load runs
            // after the constructor.
            cmbzhanhao.Text = config.AppConfigGet("UserName");
            // Focus goes to the password box when a user name was restored, otherwise to the
            // account box.
            if (cmbzhanhao.Text != "")
            {
                tbPass.Focus();
            }
            else
            {
                cmbzhanhao.Focus();
            }
            #region 检查更新
            // 检查是否有待更新文档
            try
            {
                // All paths are built from the application base folder, which the copies below
                // overwrite.
                string UpdateDir = System.IO.Path.Combine(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "TempToolsDw");
                string UpdateDllFile = System.IO.Path.Combine(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "Updater.Core.dll");
                string UpdateExeFile = System.IO.Path.Combine(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "Updater.exe");

                // A TempToolsDw folder means an update left new updater files behind; the running
                // Updater process must be stopped before its files can be overwritten.
                if (System.IO.Directory.Exists(UpdateDir))
                {
                    // 替换Updater.Core.dll，Updater.exe，ICSharpCode.SharpZipLib.dll，
                    // 复制updateconfiguration.config

                    string updaterPath = System.IO.Path.Combine(UpdateDir, "Updater.exe");
                    string updaterDllPath = System.IO.Path.Combine(UpdateDir, "Updater.Core.dll");

                    // 检查更新了
                    Process[] applicationInstances = Process.GetProcessesByName("Updater");

                    // It is given one second to exit on its own; any instance still running after
                    // that is killed, followed by a short wait for the file locks to be released.
                    if (applicationInstances.Length != 0)
                    {
                        Thread.Sleep(1000);

                        applicationInstances = Process.GetProcessesByName("Updater");
                        if (applicationInstances.Length != 0)
                        {
                            foreach (Process process in applicationInstances)
                            {
                                process.Kill();
                            }

                            Thread.Sleep(100);
                        }
                    }

                    // Each file is copied only if it exists in TempToolsDw, and the copy
                    // overwrites the current one.
                    if (System.IO.File.Exists(updaterPath))
                    {
                        System.IO.File.Copy(updaterPath, UpdateExeFile, true);
                    }
                    if (System.IO.File.Exists(updaterDllPath))
                    {
                        System.IO.File.Copy(updaterDllPath, UpdateDllFile, true);
                    }

                    if (System.IO.File.Exists(System.IO.Path.Combine(UpdateDir, "ICSharpCode.SharpZipLib.dll")))
                    {
                        System.IO.File.Copy(System.IO.Path.Combine(UpdateDir, "ICSharpCode.SharpZipLib.dll"),
                            System.IO.Path.Combine(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "ICSharpCode.SharpZipLib.dll"), true);
                    }

                    if (System.IO.File.Exists(System.IO.Path.Combine(UpdateDir, "updateconfiguration.config")))
                    {
                        System.IO.File.Copy(System.IO.Path.Combine(UpdateDir, "updateconfiguration.config"),
                            System.IO.Path.Combine(System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "updateconfiguration.config"), true);
                    }

                    // The folder is deleted after copying, so this replacement runs only once per
                    // update.
                    System.IO.Directory.Delete(UpdateDir, true);
                }

                // A missing or empty AutoUpdate setting skips the update check entirely.
                string AutoUpdate = config.AppConfigGet("AutoUpdate");
                if (!string.IsNullOrEmpty(AutoUpdate))
                {
                    bool bAutoUpdate = false;
                    // bool.TryParse accepts "true" in any letter case; anything else leaves auto
                    // update off.
                    bool.TryParse(AutoUpdate, out bAutoUpdate);
                    if (bAutoUpdate)
                    {
                        // This is called directly, so the update check and its prompt run on the
                        // UI thread while the form loads.
                        updateWorker_DoWork(null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here, such as a locked file during copying, is only shown; the rest of
                // Load still runs.
                MessageBox.Show(ex.Message);
            }
            #endregion

            #region 升级提醒，打开版本说明文档
            // This is the current working directory, not the startup path, so the notes file is
            // found only when the two are the same.
            string m_strPath = System.Environment.CurrentDirectory;//获取当前程序运行所在的路径 
            string filePath = m_strPath + "\\开票通版本升级说明.txt";//需要打开的文件名和路径 

            // A null file name is passed to the settings storage.
            string callerFileName = null;
            Settings.DatabaseStorage storage = new Settings.DatabaseStorage(callerFileName);
            SettingsProviderNet.SettingsProvider settings = new SettingsProviderNet.SettingsProvider(storage, null);

            Settings.PageGlobal pgPageGloabl = new Settings.PageGlobal();

            GarvoDex.BillingAssistant.UI.Settings.GlobalParameter global = pgPageGloabl.GetGlobalParameter();

            // The previous value is read before it is overwritten below.
            string strUpdateLogPath = global.FlagUpdateLog;

            string strCurrVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // 保存新的日志版本
            global.FlagUpdateLog = strCurrVersion;
            // The new version is saved before the comparison, so the notes open only once per
            // version change.
            settings.SaveSettings(global);

            // An empty stored value means a first run, which shows no notes.
            if (!strUpdateLogPath.Equals(""))
            {
                if (!strCurrVersion.Equals(strUpdateLogPath))
                {
                    if (System.IO.File.Exists(filePath))
                    {
                        try
                        {
                            // Any failure to start Notepad is ignored, so login is never blocked
                            // by the notes.
                            System.Diagnostics.Process.Start("notepad.exe", filePath); //用记事本打开版本升级说明
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            #endregion
        }

        private void updateWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        /// <summary>
        /// 通过启动线程，检查网络上数据，如果有则更新
        /// </summary>
        private void updateWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The full four-part version string is given to the update checker.
                string strCurrVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                string retMessage = "";

                // 检索更新
                Updater.Core.UpdateClass uc = new Updater.Core.UpdateClass(strCurrVersion);
                // A value greater than 0 means an update is available; it is passed to Updater.exe
                // as the second argument after the current version.
                int iCheckRet = uc.GetUpdateType(out retMessage);
                // Zero or a negative value means no update, and nothing is shown.
                if (iCheckRet > 0)
                {
                    if (MessageBox.Show(retMessage, "更新提示", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        Process.Start(System.IO.Path.Combine(Application.StartupPath, "Updater.exe"),
                                   string.Join(" ", new System.Collections.Generic.List<string>() { strCurrVersion, iCheckRet.ToString() }));
                        // The login thread ends so that the updater can replace the program files.
                        Application.ExitThread();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures of the check, such as a network error, show the outer and inner
                // messages, and login continues.
                MessageDxUtil.ShowError(ex.Message + "," + (ex.InnerException != null ? ex.InnerException.Message : ""));
            }
        }

        /// <summary>
        /// Close icon at the form's top-right corner; it cancels and ends the thread, like
        /// btExit_Click.
        /// </summary>
        private void labelControl1_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Application.ExitThread();
        }

        /// <summary>
        /// The manager opens whatever it returns, and the list is always rebound afterwards.
        /// </summary>
        private void pictureEdit1_Click(object sender, EventArgs e)
        {
            GarvoDex.BillingAssistant.UI.AccountBook.FrmAccountBookManage form = new GarvoDex.BillingAssistant.UI.AccountBook.FrmAccountBookManage();
            form.ShowDialog();

            // Rebinding may select a flagged book and so call UpdateAccountBook again.
            bindData();
        }

        /// <summary>
        /// Runs both on user selection and when bindData sets SelectedItem for a flagged book.
        /// </summary>
        private void comboBoxEdit1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An empty selection does nothing, so clearing the list in bindData does not trigger
            // an update.
            if (!string.IsNullOrEmpty(Convert.ToString(comboBoxEdit1.SelectedItem)))
            {
                // On failure the splash screen is closed first so that the error message and the
                // account book manager are not hidden behind it.
                bool bRet = Portal.gc.UpdateAccountBook(comboBoxEdit1.SelectedItem.ToString());
                if (!bRet)
                {
                    // The splash status lines, short sleeps and skin style are set before
                    // Splasher.Close so that the splash screen finishes before the error appears.
                    Splasher.Status = "正在进入系统...";
                    System.Threading.Thread.Sleep(100);
                    DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle("Office 2010 Blue");
                    Splasher.Status = "初始化完毕...";
                    System.Threading.Thread.Sleep(50);
                    Splasher.Close();
                    MessageDxUtil.ShowError("系统错误：请检查账套信息中数据库配置是否正确。");
                    // The manager is opened so that the database settings of the account book can
                    // be corrected; the list is not rebound here.
                    GarvoDex.BillingAssistant.UI.AccountBook.FrmAccountBookManage form = new GarvoDex.BillingAssistant.UI.AccountBook.FrmAccountBookManage();
                    form.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Left empty; the login picture reacts only to clicks.
        /// </summary>
        private void btLogin_EditValueChanged(object sender, EventArgs e)
        {

        }
    }

}

/*
 * Saves, deletes and activates account book records kept in a local OleDb database, where each
 * record holds the connection details of a SQL Server database. Save and switch both build a
 * connection string from the server, database, user and password editors, test it, and read a
 * schema version from that database. Depending on that version they run a schema script, offer an
 * upgrade script, or throw. They then add any missing template columns to AccountBook and insert
 * or update the record through string-built SQL whose text values are escaped by SqlText.
 * Switching also clears Flag on every record, sets it on the chosen one, stores the connection in
 * settings, and restarts the application when the configured connection string changes. Add
 * appends a placeholder tree node named 新建账套1, which save treats as a new book and delete treats
 * as nothing to remove.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using DevExpress.XtraEditors;
using GarvoDex.BillingAssistant.UI.Settings;
using System.Data.Common;
using System.Data.SqlClient;
using GarvoDex.BillingAssistant.Properties;
using ExtensionHelper;
using System.IO;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Columns;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Dynamic;



namespace GarvoDex.BillingAssistant.UI.AccountBook
{
    public partial class FrmAccountBookManage : WHC.Framework.BaseUI.BaseDock
    {

        /// <summary>
        /// 保存按钮
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {

            //*******参数*******//

            string conn = string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3}"
                                     , this.comboBoxEdit3.Text, this.comboBoxEdit1.SelectedItem.ToString(), this.comboBoxEdit4.Text, this.comboBoxEdit5.Text);
              // Everything below depends on this test. When it fails, an error is shown and the
              // handler returns before any local record is touched.
              if (ConnectionInfo.ConnectionTest(conn))
              {
                  //检查数据库版本
                  var sqlconn = new SqlConnection(conn);
                  // A separate SqlConnection is opened only to run the version query. It is closed
                  // again before any script runs, because iniDatabase is handed the connection
                  // string and not this connection.
                  sqlconn.Open();

                  //取得版本
                  string vSql = "if NOT exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[GarvoDex_Bill]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)  SELECT '0' ELSE if not exists(select * from dbo.sysobjects where id = object_id(N'[dbo].[GarvoDex_Sysconfig]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) SELECT '1' ELSE IF NOT exists(SELECT 1  FROM GarvoDex_Sysconfig WHERE subname = 'version') SELECT '1' ELSE SELECT subvalue FROM GarvoDex_Sysconfig WHERE subname = 'version'";
                  // The query yields '0' when GarvoDex_Bill is missing, '1' when GarvoDex_Sysconfig
                  // or its 'version' row is missing, and otherwise the stored subvalue. The 0
                  // passed to ConvertType is the fallback value.
                  DbCommand cmd = new SqlCommand(vSql, sqlconn);
                  // A result that falls back to 0 lands in the same branch as a missing bill
                  // table, so Schema.sql is run for it.
                  int dbVer = ExtensionClass.ConvertType<int>(cmd.ExecuteScalar(), 0);
                  sqlconn.Close();
                  // 0 means the bill table does not exist yet, so the full schema script is run.
                  // Per iniDatabase's summary, the script checks for objects itself, so running it
                  // on a partly built database is expected.
                  if (dbVer == 0)
                  {
                      //版本初始化
                      iniDatabase(conn,"Schema.sql");
                  }
                  else
                  {
                      //检查版本是否需要升级

                      int kptVer = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Revision;
                      if (kptVer > dbVer)
                      {
                          // Declining the upgrade skips the script, but the save still carries on
                          // against the older schema.
                          if (MessageDxUtil.ShowYesNoAndTips("数据库版本过低，是否升级") == DialogResult.Yes)
                          {
                              //执行升级
                              iniDatabase(conn,"UpgradeSqlNew.sql");
                          }
                      }
                      else if (kptVer < dbVer)
                      {
                          // Throwing here ends the click handler before the local AccountBook
                          // record is written.
                          throw new Exception(string.Format("当前程序版本{0} 数据库版本{1} 开票通程序低于数据库版本，请安装正确版本", kptVer, dbVer));

                      }

                  }
              }
              else
              {
                  // Nothing has been written at this point, so returning leaves both databases
                  // unchanged.
                  MessageDxUtil.ShowError("连接失败!");
                  return;
              }



            //*******获取当前程序版本*******//
            if (AssemblyVersion >= Version)
            {
                // The local book table is opened through the V2 path resource when AssemblyVersion
                // is at least Version, and through the older path otherwise. Every read and write
                // below goes through this helper.
                helper = new OleDbHelper(GarvoDex.BillingAssistant.Properties.Resources.PathAccess_V2);
            }
            else
            {
                helper = new OleDbHelper(GarvoDex.BillingAssistant.Properties.Resources.PathAccess);
            }
            helper1 = new OleDbHelper(GarvoDex.BillingAssistant.Properties.Resources.SysVersion);
            // The placeholder name set by btnAdd_Click has to be changed before a save. The check
            // compares the trimmed text.
            if (this.txtName.Text.Trim() == "新建账套1")
            {
                MessageDxUtil.ShowError("请修改账套名称");
                return;
            }

            //******判断是否已存在该账套*******//
             var SelectString=string.Format("select * from AccountBook where BookName='{0}'or BookName='{1}' ",SqlText(this.txtName.Text.Trim()),SqlText(treeView1.SelectedNode.Text));
             var StRating = new DataSet();
             // The result is used three times below: for the duplicate-name check, for its column
             // list in the schema checks, and, on update, as the source of the selected book's
             // current Flag.
             StRating = helper.ExecuteDataSet(SelectString);
             // The query also matches the selected node's own name, so an existing book always
             // finds itself. A match therefore counts as a duplicate only when the selected node
             // is the placeholder.
             if (StRating.Tables[0].Rows.Count > 0 && treeView1.SelectedNode.Text == "新建账套1")
             {
                 MessageDxUtil.ShowError("已存在相同的账套名称，请修改账套名称");
                 return;
             }

            //******版本转换*******//
             int VYear = Convert.ToInt32(VersionDict.Where(q => q.Value == Convert.ToString(comboBoxEdit2.SelectedItem)).FirstOrDefault().Key);

             #region 插入或更新账套信息
             //******保存账套信息备用*******//
             string SelectedString = "";
             string BillType = "";
             //账套单据复选框改变为字符串：对应ExtendField1
             BillType = getBillType();
             // Both strings follow checkEdit1 to checkEdit10 in order. BillType holds the captions
             // and checkType holds a 1 or 0 for each box. For example, with boxes 1 and 3 ticked,
             // checkType is "1,0,1,0,0,0,0,0,0,0".
             string checkType = checkBillType();


             // Columns are read from the result schema, so this check works even when the query
             // matched no rows. A missing column is added with ALTER TABLE. A failure is only
             // shown, and the save continues.
             if (!StRating.Tables[0].Columns.Contains("SQLF1_1"))
             {
                     try
                     {
                         helper.ExecuteNoQuery("alter table [AccountBook] add column [SQLF1_1] longtext");
                     }
                     catch (Exception ex)
                     {
                         MessageDxUtil.ShowError(ex.Message);
                     }
             }
             if (!StRating.Tables[0].Columns.Contains("SQLG1_1"))
             {
                     try
                     {
                         helper.ExecuteNoQuery("alter table [AccountBook] add column [SQLG1_1] longtext");
                     }
                     catch (Exception ex)
                     {
                         MessageDxUtil.ShowError(ex.Message);
                     }
             }
             if (!StRating.Tables[0].Columns.Contains("SQLG1_2"))
             {
                     try
                     {
                         helper.ExecuteNoQuery("alter table [AccountBook] add column [SQLG1_2] longtext");
                     }
                     catch (Exception ex)
                     {
                         MessageDxUtil.ShowError(ex.Message);
                     }
             }


             // The same add-if-missing step, for the two MaxFlag columns.
             if (!StRating.Tables[0].Columns.Contains("MaxFlagCustomer"))
             {
                     try
                     {
                         helper.ExecuteNoQuery("alter table [AccountBook] add column [MaxFlagCustomer] longtext");
                     }
                     catch (Exception ex)
                     {
                         MessageDxUtil.ShowError(ex.Message);
                     }
             }
             if (!StRating.Tables[0].Columns.Contains("MaxFlagProduct"))
             {
                     try
                     {
                         helper.ExecuteNoQuery("alter table [AccountBook] add column [MaxFlagProduct] longtext");
                     }
                     catch (Exception ex)
                     {
                         MessageDxUtil.ShowError(ex.Message);
                     }
             }


             if (!StRating.Tables[0].Columns.Contains("SQLH1_1"))
             {
                     try
                     {
                         helper.ExecuteNoQuery("alter table [AccountBook] add column [SQLH1_1] longtext");
                     }
                     catch (Exception ex)
                     {
                         MessageDxUtil.ShowError(ex.Message);
                     }
             }
             //****** 判断插入或更新 *****//
             if (treeView1.SelectedNode.Text == "新建账套1")
             {
                 // A new book is written with Flag 0, so saving alone never makes it the active
                 // book. GetSomeSQL() supplies extra column names and GetSomeSQL(false) the values
                 // placed at the matching position in the VALUES list.
                 SelectedString = "insert into AccountBook";
                 SelectedString = SelectedString + "(Version_ID,BookName,DataUser,DataPassword,Version_Name,DataServer,DataBaseType,Databases,Flag," + GetSomeSQL() + ",ExtendField1,ExtendField2) values ";
                 SelectedString += String.Format("({0},'{1}','{2}','{3}','{4}'", VYear, SqlText(this.txtName.Text.Trim()), SqlText(comboBoxEdit4.Text.Trim()), SqlText(comboBoxEdit5.Text.Trim()), SqlText(comboBoxEdit2.SelectedItem));
                 // DataBaseType is always written as SQLSERVER, and the literal 0 fills the Flag
                 // column.
                 SelectedString += String.Format(",'{0}','{1}','{2}',{3}", SqlText(comboBoxEdit3.Text.Trim()), "SQLSERVER", SqlText(comboBoxEdit1.SelectedItem), 0);
                 SelectedString += String.Format(",{0},'{1}','{2}')", GetSomeSQL(false), BillType, checkType);
             }
             else
             {
                 // This keeps the selected book's current Flag, so saving never changes which
                 // book is active. The row is picked by the selected node's ID.
                 int flag = (bool)StRating.Tables[0].Rows.Cast<DataRow>().First(r => Convert.ToString(r["ID"]) == treeView1.SelectedNode.Name)["Flag"] ? 1 : 0;
                 // The record is addressed by the selected node's Name, which btnAdd_Click fills
                 // with the record ID. The row lookup above uses the same key. First throws if no
                 // matched row carries that ID.
                 SelectedString = string.Format("update AccountBook set Version_ID='{0}',BookName='{1}',DataUser='{2}',DataPassword='{3}',Version_Name='{4}',DataServer='{5}',DataBaseType='SQLSERVER',Databases='{6}',Flag={7}"
              , VYear, SqlText(this.txtName.Text.Trim()), SqlText(comboBoxEdit4.Text.Trim()), SqlText(comboBoxEdit5.Text.Trim()), SqlText(comboBoxEdit2.SelectedItem), SqlText(comboBoxEdit3.Text.Trim()), SqlText(comboBoxEdit1.SelectedItem), flag);

                 // GetSomeSQL(true) supplies the extra column assignments for the SET list,
                 // between the fixed columns and the ExtendField pair.
                 SelectedString = SelectedString + "," + GetSomeSQL(true);
                 //账套单据复选框改变为字符串：对应ExtendField1
                 SelectedString += String.Format(",ExtendField1='{0}',ExtendField2='{1}' where ID={2}  ", BillType, checkType, treeView1.SelectedNode.Name);
             }
                 //******执行操作*******//
                 helper.ExecuteNoQuery(SelectedString);
             #endregion

             // The active book is reloaded and the tree rebound, so the screen reflects what was
             // just written.
             Portal.gc.GetUseAccountBook();
             BindData();

        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. For example,
        /// O'Neil becomes O''Neil. Convert.ToString turns null into an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Produces ten comma-separated flags with no trailing comma, stored in ExtendField2.
        /// Position i matches position i of getBillType's result.
        /// </summary>
        private string checkBillType()
        {
            string checkType = "";
            if (checkEdit1.Checked)
                checkType += "1,";
            else
                checkType += "0,";
            if (checkEdit2.Checked)
                checkType += "1,";
            else
                checkType += "0,";
            if (checkEdit3.Checked)
                checkType += "1,";
            else
                checkType += "0,";
            if (checkEdit4.Checked)
                checkType += "1,";
            else
                checkType += "0,";
            if (checkEdit5.Checked)
                checkType += "1,";
            else
                checkType += "0,";
            if (checkEdit6.Checked)
                checkType += "1,";
            else
                checkType += "0,";
            if (checkEdit7.Checked)
                checkType += "1,";
            else
                checkType += "0,";
            if (checkEdit8.Checked)
                checkType += "1,";
            else
                checkType += "0,";
            if (checkEdit9.Checked)
                checkType += "1,";
            else
                checkType += "0,";
            if (checkEdit10.Checked)
                checkType += "1";
            else
                checkType += "0";
            return checkType;
        }
        /// <summary>
        /// Joins the ten check box captions with commas, in the same order as checkBillType. The
        /// result is stored in ExtendField1.
        /// </summary>
        private string getBillType()
        {
            string  BillType = "";
            BillType += checkEdit1.Text + ",";
            BillType += checkEdit2.Text + ",";
            BillType += checkEdit3.Text + ",";
            BillType += checkEdit4.Text + ",";
            BillType += checkEdit5.Text + ",";
            BillType += checkEdit6.Text + ",";
            BillType += checkEdit7.Text + ",";
            BillType += checkEdit8.Text + ",";
            BillType += checkEdit9.Text + ",";
            BillType += checkEdit10.Text;
            return BillType;
        }
        /// <summary>
        /// 添加按钮
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            // The tree is rebuilt from ds, which is filled outside this file. Each node's key is
            // the record ID and its text is the book name.
            TreeNode rootNode = new TreeNode("账套列表", 0, 0);
            int j = 0;
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                // j ends equal to the row count, which is the index of the placeholder added next.
                // With three books, j is 3 and Nodes[0].Nodes[3] is the placeholder.
                j++;
                rootNode.Nodes.Add(ds.Tables[0].Rows[i]["ID"].ToString(), ds.Tables[0].Rows[i]["BookName"].ToString());
            }
            // The empty key is what btnDelete_Click uses to tell the unsaved placeholder from a
            // stored book.
            rootNode.Nodes.Add("", "新建账套1");
            treeView1.Nodes.Clear();
            treeView1.Nodes.Add(rootNode);
            // ClearControl blanks txtName, so the placeholder name has to be set after it.
            ClearControl();
            treeView1.ExpandAll();
            TreeNode Node = treeView1.Nodes[0].Nodes[j];
            treeView1.SelectedNode = Node;
            treeView1.ImageIndex = 0;
            treeView1.SelectedImageIndex = 0;
            txtName.Text = "新建账套1";
            // Fills the SQL memo editors from the T_Version row for the version currently in
            // comboBoxEdit2.
            updatecontrol();
        }
        /// <summary>
        /// Resets every input, including each memo that updatecontrol fills, so no values from the
        /// previously selected book carry over.
        /// </summary>
        private void ClearControl()
        {
            txtName.Text = "";

            comboBoxEdit2.SelectedItem = "";
            comboBoxEdit3.Text = "";
            comboBoxEdit4.Text = "";
            comboBoxEdit5.Text = "";
            comboBoxEdit1.SelectedItem = "";
            checkEdit1.Checked = false;
            checkEdit2.Checked = false;
            checkEdit3.Checked = false;
            checkEdit4.Checked = false;
            checkEdit5.Checked = false;
            checkEdit6.Checked = false;
            checkEdit7.Checked = false;
            checkEdit8.Checked = false;
            checkEdit9.Checked = false;
            checkEdit10.Checked = false;
            memoEdit0.Text = "";
            memoEdit1.Text = "";
            memoEdit3.Text = "";
            memoEdit2.Text = "";
            memoEdit5.Text = "";
            memoEdit4.Text = "";
            memoEdit7.Text = "";
            memoEdit6.Text = "";
            memoEdit9.Text = "";
            memoEdit8.Text = "";
            memoEdit11.Text = "";
            memoEdit10.Text = "";
            memoEdit13.Text = "";
            memoEdit12.Text = "";
            memoEdit15.Text = "";
            memoEdit14.Text = "";
            memoEdit22.Text = "";
            memoEdit23.Text = "";
            memoEdit27.Text = "";
            memoEdit28.Text = "";
            memoEdit17.Text = "";
            memoEdit16.Text = "";
            memoEdit19.Text = "";
            memoEdit18.Text = "";
            memoEdit21.Text = "";
            memoEdit20.Text = "";
            memoEdit24.Text = "";
            memoEdit25.Text = "";
            memoEdit26.Text = "";
        }
        /// <summary>
        /// 清空按钮
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            // An empty key means the placeholder is selected. Nothing is deleted in that case and
            // the view is only rebound.
            if (!string.IsNullOrEmpty(treeView1.SelectedNode.Name))
            {
                // The book recorded as in use by Portal.gc cannot be deleted. The node key is
                // converted to an int for the comparison.
                if (Convert.ToInt32(treeView1.SelectedNode.Name) == Portal.gc.AccounBook.ID)
                {
                    MessageDxUtil.ShowTips("当前帐套正在使用，不能删除");
                    return;
                }
                else
                {
                    if (AssemblyVersion >= Version)
                    {
                        helper = new OleDbHelper(GarvoDex.BillingAssistant.Properties.Resources.PathAccess_V2);
                    }
                    else
                    {
                        helper = new OleDbHelper(GarvoDex.BillingAssistant.Properties.Resources.PathAccess);
                    }
                    // The node key is the numeric record ID, so it is appended unquoted.
                    string SelectedString = " delete from AccountBook where  ID=" + treeView1.SelectedNode.Name;
                    helper.ExecuteNoQuery(SelectedString);
                    // The node is removed from the tree and the data rebound, so the list matches
                    // the table again.
                    treeView1.Nodes.RemoveByKey(treeView1.SelectedNode.Name);
                    BindData();
                }
            }
            else
            {
                BindData();
            }

        }

        /// <summary>
        /// 初始化数据库
        /// 如果数据库已存在，还是直接运行sql脚本执行is not exists检查
        /// </summary>
        private void iniDatabase(string conn, string sqlfilename)
        {
            //执行指定的sql脚本文件，写入数据结构和初始数据到指定数据库
            string msg;
            // Scripts are read from the SqlScripts folder under the application's startup path. A
            // missing file throws before anything runs.
            string sqlfile = Application.StartupPath + "\\SqlScripts\\" + sqlfilename;
            if (!File.Exists(sqlfile))
            {
                throw new Exception("没有找到初始化数据表文件-" + sqlfilename);
            }
            // Errors are reported through msg instead of being thrown. Any non-blank msg is turned
            // into an exception just below.
            Portal.gc.ExecuteScriptFile(sqlfile, conn, out msg);
            // Script errors are thrown, so the caller stops before saving the book.
            if (!string.IsNullOrWhiteSpace(msg)) throw new Exception(msg);

        }

        /// <summary>
        /// 确认切换账套
        /// </summary>
        private void simpleButton1_Click(object sender, EventArgs e)
        {
            // Switching repeats the save handler's connection test and version handling before
            // touching any local record.
            string conn = string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3}"
                         , this.comboBoxEdit3.Text, this.comboBoxEdit1.SelectedItem.ToString(), this.comboBoxEdit4.Text, this.comboBoxEdit5.Text);

              // As in btnSave_Click, a missing bill table runs Schema.sql, a lower database
              // revision offers UpgradeSqlNew.sql, and a higher one throws.
              if (ConnectionInfo.ConnectionTest(conn))
              {
                  //检查数据库版本
                  var sqlconn = new SqlConnection(conn);
                  sqlconn.Open();

                  //取得版本
                  string vSql = "if NOT exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[GarvoDex_Bill]') and OBJECTPROPERTY(id, N'IsUserTable') = 1)  SELECT '0' ELSE if not exists(select * from dbo.sysobjects where id = object_id(N'[dbo].[GarvoDex_Sysconfig]') and OBJECTPROPERTY(id, N'IsUserTable') = 1) SELECT '1' ELSE IF NOT exists(SELECT 1  FROM GarvoDex_Sysconfig WHERE subname = 'version') SELECT '1' ELSE SELECT subvalue FROM GarvoDex_Sysconfig WHERE subname = 'version'";
                  DbCommand cmd = new SqlCommand(vSql, sqlconn);
                  int dbVer = ExtensionClass.ConvertType<int>(cmd.ExecuteScalar(), 0);
                  sqlconn.Close();
                  // This check and the ones below mirror the save handler, so a version change
                  // made in one handler should be made in the other.
                  if (dbVer == 0)
                  {
                      iniDatabase(conn,"Schema.sql");
                  }
                  else
                  {
                      //检查版本是否需要升级
                      int kptVer = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Revision;
                      if (kptVer > dbVer)
                      {
                          if (MessageDxUtil.ShowYesNoAndTips("数据库版本过低，是否升级") == DialogResult.Yes)
                          {
                              //执行升级
                              iniDatabase(conn,"UpgradeSqlNew.sql");

                          }
                      }
                      else if (kptVer < dbVer)
                      {
                          throw new Exception(string.Format("当前程序版本{0} 数据库版本{1} 开票通程序低于数据库版本，请安装正确版本", kptVer, dbVer));

                      }

                  }
              }
              else
              {
                  MessageDxUtil.ShowError("连接失败!");
                  return;
              }

            //*******获取当前程序版本*******//
             if (AssemblyVersion >= Version)
             {
                 // The same path choice as in the save handler, so both handlers write to the same
                 // local table.
                 helper = new OleDbHelper(GarvoDex.BillingAssistant.Properties.Resources.PathAccess_V2);
             }
             else
             {
                 helper = new OleDbHelper(GarvoDex.BillingAssistant.Properties.Resources.PathAccess);
             }

            helper1 = new OleDbHelper(GarvoDex.BillingAssistant.Properties.Resources.SysVersion);
            //******版本转换*******//
            int VYear = Convert.ToInt32(VersionDict.Where(q => q.Value == Convert.ToString(comboBoxEdit2.SelectedItem)).FirstOrDefault().Key);

            //******判断是否已存在该账套*******//
            var SelectString = string.Format("select * from AccountBook where BookName='{0}'or BookName='{1}' ", SqlText(this.txtName.Text.Trim()), SqlText(treeView1.SelectedNode.Text));
            var StRating = new DataSet();
            StRating = helper.ExecuteDataSet(SelectString);
            // The duplicate check is the same one the save handler uses, including the self-match
            // on the old name.
            if (StRating.Tables[0].Rows.Count > 0 && treeView1.SelectedNode.Text == "新建账套1")
            {
                MessageDxUtil.ShowError("已存在相同的账套名称，请修改账套名称");
                return;
            }

            #region 更新模板设置功能，增加客户端标记模板，
            //增加字段标记对应表
            if (!StRating.Tables[0].Columns.Contains("SQLF1_1"))
            {                
                    try
                    {
                        helper.ExecuteNoQuery("alter table [AccountBook] add column [SQLF1_1] longtext");
                    }
                    catch (Exception ex)
                    {
                        MessageDxUtil.ShowError(ex.Message);
                    }
            }
            //增加客户端标记模板字端
            if (!StRating.Tables[0].Columns.Contains("SQLG1_1"))
            {
                    try
                    {
                        helper.ExecuteNoQuery("alter table [AccountBook] add column [SQLG1_1] longtext");
                    }
                    catch (Exception ex)
                    {
                        MessageDxUtil.ShowError(ex.Message);
                    }
            }
            //增加客户端标记模板字端
            if (!StRating.Tables[0].Columns.Contains("SQLG1_2"))
            {
                    try
                    {
                        helper.ExecuteNoQuery("alter table [AccountBook] add column [SQLG1_2] longtext");
                    }
                    catch (Exception ex)
                    {
                        MessageDxUtil.ShowError(ex.Message);
                    }
            }

            //增加客户端标记模板字端
            if (!StRating.Tables[0].Columns.Contains("MaxFlagCustomer"))
            {
                try
                {
                    helper.ExecuteNoQuery("alter table [AccountBook] add column [MaxFlagCustomer] longtext");
                }
                catch (Exception ex)
                {
                    MessageDxUtil.ShowError(ex.Message);
                }
            }
            //增加客户端标记模板字端
            if (!StRating.Tables[0].Columns.Contains("MaxFlagProduct"))
            {
                try
                {
                    helper.ExecuteNoQuery("alter table [AccountBook] add column [MaxFlagProduct] longtext");
                }
                catch (Exception ex)
                {
                    MessageDxUtil.ShowError(ex.Message);
                }
            }
            //增加客户端标记模板字端
            if (!StRating.Tables[0].Columns.Contains("SQLH1_1"))
            {
                    try
                    {
                        helper.ExecuteNoQuery("alter table [AccountBook] add column [SQLH1_1] longtext");
                    }
                    catch (Exception ex)
                    {
                        MessageDxUtil.ShowError(ex.Message);
                    }
            }
            #endregion

            //切换时把其他账套的使用标志设置为0
            string SelectedString = string.Format("update AccountBook set Flag= 0");
            // Flag is cleared on every record before the chosen record is written with Flag=1.
            // Once that write succeeds, the chosen record is the only active book.
            helper.ExecuteNoQuery(SelectedString);
            //******保存账套信息备用*******//
            SelectedString = "";
            string BillType = string.Empty;
            string checkType =string.Empty;
            //账套单据复选框改变为字符串：对应ExtendField1
            BillType =  getBillType ();
            checkType = checkBillType();

            // Unlike the save handler, the branch here depends on whether the query matched any
            // record, not on the placeholder text. A placeholder with a matching name has already
            // returned above, so a placeholder reaching this point always inserts.
            if (StRating.Tables[0].Rows.Count > 0)
            {
                SelectedString = string.Format("update AccountBook set Version_ID='{0}',BookName='{1}',DataUser='{2}',DataPassword='{3}',Version_Name='{4}',DataServer='{5}',DataBaseType='SQLSERVER',Databases='{6}',Flag=1"
                , VYear, SqlText(this.txtName.Text.Trim()), SqlText(comboBoxEdit4.Text.Trim()), SqlText(comboBoxEdit5.Text.Trim()), SqlText(comboBoxEdit2.SelectedItem), SqlText(comboBoxEdit3.Text.Trim()), SqlText(comboBoxEdit1.SelectedItem));
                SelectedString = SelectedString + "," + GetSomeSQL(true);
                //账套单据复选框改变为字符串：对应ExtendField1
                SelectedString += String.Format(",ExtendField1='{0}',ExtendField2='{1}' where ID={2}  ", BillType,checkType,treeView1.SelectedNode.Name);
            }
            else
            {
                // The insert writes Flag 1, so a new book created by switching becomes the active
                // one straight away.
                SelectedString = "insert into AccountBook";
                SelectedString = SelectedString + "(Version_ID,BookName,DataUser,DataPassword,Version_Name,DataServer,DataBaseType,Databases,Flag," + GetSomeSQL() + ",ExtendField1,ExtendField2) values ";
                SelectedString += String.Format("({0},'{1}','{2}','{3}','{4}'", VYear, SqlText(this.txtName.Text.Trim()), SqlText(comboBoxEdit4.Text.Trim()), SqlText(comboBoxEdit5.Text.Trim()), SqlText(comboBoxEdit2.SelectedItem));
                //账套单据复选框改变为字符串：对应ExtendField1
                SelectedString += String.Format(",'{0}','{1}','{2}',{3}", SqlText(comboBoxEdit3.Text.Trim()), "SQLSERVER", SqlText(comboBoxEdit1.SelectedItem), 1);
                SelectedString += String.Format(",{0},'{1}','{2}')", GetSomeSQL(false), BillType, checkType);
            }
            //******执行操作*******//
            helper.ExecuteNoQuery(SelectedString);
            // The tree is rebound before the settings change, so the new active flag shows even if
            // the later steps throw.
            BindData();

            //更新默认
            DataLinkParameter _dlp = settings.GetSettings<DataLinkParameter>(false);
            // The same editor values are copied into the stored DataLinkParameter and marked as
            // used, so the saved settings match the record just written.
            _dlp.Version = comboBoxEdit2.SelectedItem.ToString();
            _dlp.User = comboBoxEdit4.Text.Trim();
            _dlp.Password = comboBoxEdit5.Text.Trim();
            _dlp.Server = comboBoxEdit3.Text.Trim();
            _dlp.DataBase = comboBoxEdit1.SelectedItem.ToString();
            _dlp.Used = true;


            settings.SaveSettings<DataLinkParameter>(_dlp);

            // The active book is reloaded from the local table after the Flag change.
            Portal.gc.GetUseAccountBook();
            string provider = "sqlserver";
            string ConnString = string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3}"
                                    , _dlp.Server, _dlp.DataBase, _dlp.User, _dlp.Password);
            var config = new AppConfig();
            // The stored sqlserver connection string is compared with one built from the settings
            // in the same format as at the top of the method.
            var currentConnString = config.GetConnectionString(provider);

            // The comparison is exact and case-sensitive. Any difference, even in letter case of
            // the server name, leads to a rewrite and a restart. An identical string just closes
            // the form.
            if (!currentConnString.Equals(ConnString))
            {

                
                // The new string is tested again before it is written to the configuration, so a
                // failed test leaves the configuration unchanged.
                if (!ConnectionInfo.ConnectionTest(ConnString))
                {
                    throw new Exception("数据库无法连接，请进行数据库连接配置。");
                }
                config.SetConnectionString(provider, ConnString);
                // Refreshing these sections makes later ConfigurationManager reads pick up the new
                // values instead of cached ones.
                System.Configuration.ConfigurationManager.RefreshSection("dataConfiguration");
                System.Configuration.ConfigurationManager.RefreshSection("connectionStrings");
                System.Configuration.ConfigurationManager.RefreshSection("appSettings");
                MessageDxUtil.ShowTips("切换账套完成。\r\n\r\n\r\n应用程序将重启，以便设置生效。");
                // The restart flag is set on Portal.gc before the message loop ends.
                // Application.Restart then starts a new instance and the current process is
                // killed.
                Portal.gc.Restart = true;

                Application.ExitThread();
                Application.Restart();
                System.Diagnostics.Process.GetCurrentProcess().Kill();//冗余的日志有时仍会写，保证结束
            }
            else
                Close();

        }

        /// <summary>
        /// Looks up the VersionDict key whose value is the selected version name and reads the
        /// T_Version row with that ID from the SysVersion database. Each column fills one memo.
        /// When no row is found, the memos keep their current text.
        /// </summary>
        private void updatecontrol()
        {
            helper1 = new OleDbHelper(GarvoDex.BillingAssistant.Properties.Resources.SysVersion);
            string strVYear = VersionDict.Where(q => q.Value == comboBoxEdit2.SelectedItem.ToString()).FirstOrDefault().Key;
            string strEx = string.Format("select * from T_Version where ID={0}", strVYear);
            DataSet ds = new DataSet();
            ds = helper1.ExecuteDataSet(strEx);
            if (ds.Tables[0].Rows.Count > 0)
            {
                memoEdit0.Text = ds.Tables[0].Rows[0]["SQLA1_1"].ToString();
                memoEdit1.Text = ds.Tables[0].Rows[0]["SQLA1_2"].ToString();
                memoEdit3.Text = ds.Tables[0].Rows[0]["SQLA2_1"].ToString();
                memoEdit2.Text = ds.Tables[0].Rows[0]["SQLA2_2"].ToString();
                memoEdit5.Text = ds.Tables[0].Rows[0]["SQLA3_1"].ToString();
                memoEdit4.Text = ds.Tables[0].Rows[0]["SQLA3_2"].ToString();
                memoEdit7.Text = ds.Tables[0].Rows[0]["SQLA4_1"].ToString();
                memoEdit6.Text = ds.Tables[0].Rows[0]["SQLA4_2"].ToString();
                memoEdit9.Text = ds.Tables[0].Rows[0]["SQLA5_1"].ToString();
                memoEdit8.Text = ds.Tables[0].Rows[0]["SQLA5_2"].ToString();
                memoEdit11.Text = ds.Tables[0].Rows[0]["SQLA6_1"].ToString();
                memoEdit10.Text = ds.Tables[0].Rows[0]["SQLA6_2"].ToString();
                memoEdit13.Text = ds.Tables[0].Rows[0]["SQLA7_1"].ToString();
                memoEdit12.Text = ds.Tables[0].Rows[0]["SQLA7_2"].ToString();
                memoEdit15.Text = ds.Tables[0].Rows[0]["SQLA8_1"].ToString();
                memoEdit14.Text = ds.Tables[0].Rows[0]["SQLA8_2"].ToString();
                memoEdit22.Text = ds.Tables[0].Rows[0]["SQLA9_1"].ToString();
                memoEdit23.Text = ds.Tables[0].Rows[0]["SQLA9_2"].ToString();
                memoEdit27.Text = ds.Tables[0].Rows[0]["SQLA10_1"].ToString();
                memoEdit28.Text = ds.Tables[0].Rows[0]["SQLA10_2"].ToString();
                memoEdit17.Text = ds.Tables[0].Rows[0]["SQLB1_1"].ToString();
                memoEdit16.Text = ds.Tables[0].Rows[0]["SQLB1_2"].ToString();
                memoEdit19.Text = ds.Tables[0].Rows[0]["SQLC1_1"].ToString();
                memoEdit18.Text = ds.Tables[0].Rows[0]["SQLC1_2"].ToString();
                memoEdit21.Text = ds.Tables[0].Rows[0]["SQLD1_1"].ToString();
                memoEdit20.Text = ds.Tables[0].Rows[0]["SQLF1_1"].ToString();
                memoEdit24.Text = ds.Tables[0].Rows[0]["SQLG1_1"].ToString();
                memoEdit25.Text = ds.Tables[0].Rows[0]["SQLG1_2"].ToString();
                memoEdit26.Text = ds.Tables[0].Rows[0]["SQLH1_1"].ToString();

            }
        }

        /// <summary>
        /// Toggles the SQL configuration group and sets the button caption to match its new state.
        /// </summary>
        private void simpleButton3_Click(object sender, EventArgs e)
        {
            if (groupControl3.Visible)
            {
                groupControl3.Visible = false;
                simpleButton3.Text = "查看SQL配置";
            }
            else 
            {
                groupControl3.Visible = true;
                simpleButton3.Text = "隐藏SQL配置";
            }
        }
    }
}

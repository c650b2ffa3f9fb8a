/*
 * Backs a form of SQL templates for bill types. Each template is a memo editor in a tab page, and
 * pList pairs each editor with its column key. Check boxes show or hide bill tab pages, and a
 * double-click lets the user rename a bill type. The rename updates the check box, the tab caption
 * and the literal inside that bill's SQLA_1 query. The helper methods find editors by key or by
 * tab caption. They also build comma-separated key='sql' fragments, which the hidden version menu
 * uses to write the templates into the T_Version table.
 */
using System;
using System.Data;
using System.Windows.Forms;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using GarvoDex.BillingAssistant.Utils;
using ExtensionHelper;

namespace GarvoDex.BillingAssistant.UI.AccountBook
{
    public partial class FrmAccountBookManage : WHC.Framework.BaseUI.BaseDock
    {

        #region 设置当前页隐藏某表单

        /// <summary>
        /// Shows the inline text box over the check box, seeded with its current caption, so the
        /// bill-type name can be edited in place.
        /// </summary>
        private void checkEdit8_DoubleClick(object sender, EventArgs e)
        {
            textEdit8.Visible = true;
            textEdit8.Text = checkEdit8.Text;
        }

        /// <summary>
        /// Commits the edit when the pointer leaves: the new name goes to the check box and the
        /// matching tab caption, and the text box is hidden again.
        /// </summary>
        private void textEdit8_MouseLeave(object sender, EventArgs e)
        {
            checkEdit8.Text = textEdit8.Text;
            xtraTabPage12.Text = textEdit8.Text;
            textEdit8.Visible = false;


            //同时修改文件
            var sqlmemo = FindSQLAedit((sender as DevExpress.XtraEditors.TextEdit).Text);
            if (sqlmemo != null)
                sqlmemo.Text = sqlmemo.Text.RegReplace("(?<=select\\s+').+(?='\\s+as\\s+类型名称)", (sender as DevExpress.XtraEditors.TextEdit).Text);
        }

        private void checkEdit9_DoubleClick(object sender, EventArgs e)
        {
            textEdit9.Visible = true;
            textEdit9.Text = checkEdit9.Text;
        }

        /// <summary>
        /// Same rename flow as checkEdit8, bound to checkEdit9, textEdit9 and xtraTabPage13.
        /// </summary>
        private void textEdit9_MouseLeave(object sender, EventArgs e)
        {
            checkEdit9.Text = textEdit9.Text;
            xtraTabPage13.Text = textEdit9.Text;
            textEdit9.Visible = false;
            //同时修改文件
            var sqlmemo = FindSQLAedit((sender as DevExpress.XtraEditors.TextEdit).Text);
            if (sqlmemo != null)
                sqlmemo.Text = sqlmemo.Text.RegReplace("(?<=select\\s+').+(?='\\s+as\\s+类型名称)", (sender as DevExpress.XtraEditors.TextEdit).Text);
        }

        private void checkEdit10_DoubleClick(object sender, EventArgs e)
        {
            textEdit10.Visible = true;
            textEdit10.Text = checkEdit10.Text;
        }

        /// <summary>
        /// Same rename flow as checkEdit8, bound to checkEdit10, textEdit10 and xtraTabPage17.
        /// </summary>
        private void textEdit10_MouseLeave(object sender, EventArgs e)
        {

            checkEdit10.Text = textEdit10.Text;
            xtraTabPage17.Text = textEdit10.Text;
            textEdit10.Visible = false;
            //同时修改文件
            var sqlmemo = FindSQLAedit((sender as DevExpress.XtraEditors.TextEdit).Text);
            if (sqlmemo != null)
                sqlmemo.Text = sqlmemo.Text.RegReplace("(?<=select\\s+').+(?='\\s+as\\s+类型名称)", (sender as DevExpress.XtraEditors.TextEdit).Text);

        }
        /// <summary>
        /// Each CheckedChanged handler ties one check box to one tab page's PageVisible. The
        /// pairing is not in numeric order: checkEdit5 drives xtraTabPage10, checkEdit7 drives
        /// xtraTabPage9 and checkEdit10 drives xtraTabPage17.
        /// </summary>
        private void checkEdit1_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEdit1.Checked)
                xtraTabPage5.PageVisible = true;
            else
                xtraTabPage5.PageVisible = false;
        }

        private void checkEdit2_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEdit2.Checked)
                xtraTabPage6.PageVisible = true;
            else
                xtraTabPage6.PageVisible = false;
        }

        private void checkEdit3_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEdit3.Checked)
                xtraTabPage7.PageVisible = true;
            else
                xtraTabPage7.PageVisible = false;
        }

        private void checkEdit4_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEdit4.Checked)
                xtraTabPage8.PageVisible = true;
            else
                xtraTabPage8.PageVisible = false;
        }

        private void checkEdit5_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEdit5.Checked)
                xtraTabPage10.PageVisible = true;
            else
                xtraTabPage10.PageVisible = false;
        }

        private void checkEdit6_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEdit6.Checked)
                xtraTabPage11.PageVisible = true;
            else
                xtraTabPage11.PageVisible = false;
        }

        private void checkEdit7_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEdit7.Checked)
                xtraTabPage9.PageVisible = true;
            else
                xtraTabPage9.PageVisible = false;
        }

        private void checkEdit8_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEdit8.Checked)
                xtraTabPage12.PageVisible = true;
            else
                xtraTabPage12.PageVisible = false;
        }

        private void checkEdit9_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEdit9.Checked)
                xtraTabPage13.PageVisible = true;
            else
                xtraTabPage13.PageVisible = false;
        }

        private void checkEdit10_CheckedChanged(object sender, EventArgs e)
        {
            if (checkEdit10.Checked)
                xtraTabPage17.PageVisible = true;
            else
                xtraTabPage17.PageVisible = false;
        }
        #endregion


        private void FrmAccountBookManage_Load(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// 查找指定名称的SQL
        /// </summary>
        /// <param name="sqlname"></param>
        /// <returns></returns>
        string GetoneSql(string sqlname, bool isvisable)
        {
            // Returns an empty string when the key is unknown, so callers can concatenate the
            // result without a null check.
            var str = "";
            var memoedit = FindSQLEdit(sqlname);

            if (memoedit != null)
            {
                // With isvisable false the pair is always returned; with it true, a hidden editor
                // yields "" as if the key did not exist.
                if (!isvisable || memoedit.Visible)
                    str = sqlname + "=" + memoedit.Text;
            }
            return str;
        }


        /// <summary>
        ///  获取一个控件的分页控件
        /// </summary>
        /// <param name="me"></param>
        /// <returns></returns>
        private DevExpress.XtraTab.XtraTabPage FindXtraTabPage(Control me)
        {
            // Walks up the parent chain recursively and returns the nearest enclosing tab page, or
            // null when the control sits in no tab page.
            if (me.Parent == null)
                return null;
            else
            {
                if (me.Parent is DevExpress.XtraTab.XtraTabPage)
                    return me.Parent as DevExpress.XtraTab.XtraTabPage;
                else
                    return FindXtraTabPage(me.Parent);
            }
        }

        /// <summary>
        /// 查找指定名称的单据的SQLA_1的MemoEdit
        /// </summary>
        /// <param name="billname"></param>
        /// <returns></returns>
        DevExpress.XtraEditors.MemoEdit FindSQLAedit(string billname)
        {
            // Only keys that start with SQLA and end with _1 are considered; the first such editor
            // whose tab caption equals billname exactly wins.
            foreach (var b in pList)
            {
                if (b.SQLKey.StartsWith("SQLA") && b.SQLKey.EndsWith("_1"))
                {

                    var page = FindXtraTabPage(b.SQLMemoEdit);
                    if (page != null)
                    {
                        // Equals is an ordinal, case-sensitive comparison, so the caption must
                        // match character for character.
                        if (page.Text.Equals(billname))
                            return b.SQLMemoEdit;
                    }

                }
            }
            return null;

        }


        /// <summary>
        /// 查找指定名称的单据的SQLA_1的TabPage
        /// </summary>
        /// <param name="billname"></param>
        /// <returns></returns>
        DevExpress.XtraTab.XtraTabPage FindSQLAXtraTabPage(string billname)
        {
            // Same search as FindSQLAedit, but returns the tab page instead of the editor.
            foreach (var b in pList)
            {
                if (b.SQLKey.StartsWith("SQLA") && b.SQLKey.EndsWith("_1"))
                {
                    var page = FindXtraTabPage(b.SQLMemoEdit);
                    if (page != null)
                    {
                        if (page.Text.Equals(billname))
                            return page;
                    }

                }
            }
            return null;

        }

        /// <summary>
        /// 查找指定名称的SQL
        /// </summary>
        /// <param name="sqlname"></param>
        /// <returns></returns>
        DevExpress.XtraEditors.MemoEdit FindSQLEdit(string sqlname)
        {
            // Exact key match; if pList holds duplicate keys, the first entry is used.
            var b = pList.Find((t) => t.SQLKey == sqlname);
            if (b == null)
                return null;
            else
                return b.SQLMemoEdit;
        }


        /// <summary>
        /// 获得所有SQL配置列，不含其他字段
        /// </summary>
        /// <returns></returns>
        string GetSomeSQL()
        {
            // The separator starts empty and becomes a comma after the first item, so keys A and B
            // give "A,B" with no leading comma. An empty pList returns "".
            string sql = "";
            var flag = "";
            foreach (var b in pList)
            {
                sql += flag + string.Format("{0}", b.SQLKey);
                flag = ",";
            }
            return sql;
        }


        /// <summary>
        /// 获得所有SQL，
        /// key='sql'
        /// </summary>
        /// <returns></returns>
        private string GetSomeSQL(bool iseqsql)
        {
            string sql = "";
            var flag = "";
            foreach (var b in pList)
            {
                if (iseqsql)
                    sql += flag + string.Format("{0}='{1}'", b.SQLKey, b.SQLMemoEdit.Text.Replace("'", "''"));

                else//仅仅为了insert ,'sql'
                    sql += flag + string.Format("'{0}'", b.SQLMemoEdit.Text.Replace("'", "''"));
                flag = ",";
            }
            return sql;
        }

        /// <summary>
        /// 修改指定的SQL列,用于更新版本
        /// 格式 ：field='sql'
        /// </summary>
        /// <returns></returns>
        string GetSomeSQL(string SQLnamelist, bool iseqsql)
        {
            // Names are split on commas without trimming, so " SQLB" will not match the key SQLB.
            // Unknown names are skipped.
            string sql = "";
            var flag = "";
            var list = SQLnamelist.Split(',');
            foreach (var tt in list)
            {
                var tempedit = FindSQLEdit(tt);
                if (tempedit != null)
                {
                    if (iseqsql)
                        sql += flag + string.Format("{0}='{1}'", tt, tempedit.Text.Replace("'", "''"));

                    else//仅仅为了insert ,'sql'
                        sql += flag + string.Format("'{0}'", tempedit.Text.Replace("'", "''"));

                    // The comma is switched on only after a name is found, so skipped names leave
                    // no stray separators. For "X,SQLA_1" where X is unknown, the result starts
                    // directly with SQLA_1=....
                    flag = ",";
                }
            }
            return sql;
        }

        /// <summary>
        /// 获得所有可见SQL
        /// </summary>
        /// <returns></returns>
        string GetSomeVisSQL()
        {
            string sql = "";
            var flag = "";
            foreach (var b in pList)
            {
                // Only editors whose Visible is true contribute. In WinForms, Visible also reads
                // false when an ancestor control is hidden.
                if (b.SQLMemoEdit.Visible)
                {
                    sql += flag + string.Format("{0}='{1}'", b.SQLKey, b.SQLMemoEdit.Text.Replace("'", "''"));
                    flag = ",";
                }
            }
            return sql;
        }

        //ctrl+F3输入密码后显示菜单
        private void FrmAccountBookManage_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+F3 opens a password prompt; the menu strip is shown only when the entered text
            // equals the expected string exactly.
            if (ModifierKeys == Keys.Control && e.KeyCode == Keys.F3)
            {


                if ("<PASSWORD>".Equals(HelperForm.ShowPassWordInput()))
                {
                    menuStrip1.Visible = true;
                }

            }
        }


        /// <summary>
        /// Disposes the designer's component container only on explicit disposal, then lets the
        /// base dock form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }




        private void 按税率拆分订单ToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

       


        private void ToolStripMenuItem2_Click(object sender, EventArgs e)
        {

        }

        private void ToolStripMenuItem1_Click(object sender, EventArgs e)
        {

        }


        private void 按成品油拆分ToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void 自由拆分ToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void 按所选明细拆分ToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void menuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }


        private void 更新版本库ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The version update runs only while groupControl3 is shown; otherwise the menu click
            // does nothing.
            if (!groupControl3.Visible)
                return;

            var form = new SysVersionselectForm();
            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // isall chooses between writing every SQL column and writing only the columns
                // whose editors are visible.
                if (form.isall)
                {
                    ///update版本库中的数据                              
                    try
                    {
                        DataSet ds = new DataSet();

                        // helper1 is a field, and it is replaced with a new helper on the version
                        // database on every click.
                        helper1 = new OleDbHelper(GarvoDex.BillingAssistant.Properties.Resources.SysVersion);

                        var ver = form.version;


                        // form.version is placed inside in(...) as it stands, so it must already
                        // be SQL text such as 'v1','v2'.
                        var str = string.Format("update T_Version set {0} where name in({1})", GetSomeSQL(true), ver);
                        helper1.ExecuteNoQuery(str);
                        MessageBox.Show(string.Format("版本：{0} 更新SQL成功", ver));


                    }
                    catch (Exception ex)
                    {
                        // Any failure, such as a connection error or a bad column, is reported in
                        // a message box, and nothing further runs.
                        MessageBox.Show(ex.Message);
                    }

                }
                else
                {
                    ///update版本库中的数据                              
                    try
                    {
                        DataSet ds = new DataSet();

                        helper1 = new OleDbHelper(GarvoDex.BillingAssistant.Properties.Resources.SysVersion);

                        var ver = form.version;

                        // If no editor is visible, GetSomeVisSQL returns "" and the statement
                        // reads "update T_Version set  where ...", which ExecuteNoQuery will
                        // reject; that error then goes to the message box below.
                        var str = "update T_Version set ";
                        str += GetSomeVisSQL();
                        str += string.Format(" where name in({0})", ver);

                        helper1.ExecuteNoQuery(str);
                        MessageBox.Show(string.Format("版本：{0} 更新SQL成功", ver));


                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }

                }

            }
        }
    }
}

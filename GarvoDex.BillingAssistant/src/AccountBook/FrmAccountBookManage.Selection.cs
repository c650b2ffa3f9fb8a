/*
 * Fills an account-book editing form from stored data and lets the user rename up to ten optional
 * features. Selecting a tree node copies one row of the shared `ds` table into the connection
 * fields and SQL editors. Choosing a version instead reloads the SQL texts from a version table
 * through `helper1`, clears the ten feature check boxes, hides their tab pages, and calls
 * `bindChecks`. `bindChecks` decides which check/text editor pairs stay editable for that version
 * name. Double-clicking a check box opens its text editor for renaming. Leaving that editor writes
 * the new name to the check box, to its tab page and into a SQL editor found by `FindSQLAedit`.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using WHC.Framework.BaseUI;
using GarvoDex.BillingAssistant;
using WHC.Framework.Commons;
using System.Data.OleDb;
using Newtonsoft.Json;
using GarvoDex.BillingAssistant.Properties;
using ExtensionHelper;
namespace GarvoDex.BillingAssistant.UI.AccountBook
{
    public partial class FrmAccountBookManage : BaseDock
    {
        /// <summary>
        /// Loads the selected book's row into the form. The node's `Name` is expected to hold the
        /// row's ID, because it is pasted straight into a `DataTable.Select` filter such as "ID=3".
        /// Nodes without a name are ignored.
        /// </summary>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node != null && !string.IsNullOrEmpty(e.Node.Name))
            {
                // The filter is plain text, so an ID of 3 gives the expression "ID=3"; the first
                // matching row supplies every value below.
                DataRow[] res = ds.Tables[0].Select("ID=" + e.Node.Name);
                if (res != null)
                {
                    txtName.Text = res[0]["BookName"].ToString();
                    // The version is set before the SQL editors are filled. If the version handler
                    // below runs on this assignment, it writes version defaults into the editors,
                    // and the book's own texts assigned next then overwrite them.
                    comboBoxEdit2.SelectedItem = res[0]["Version_Name"].ToString();
                    comboBoxEdit3.Text = res[0]["DataServer"].ToString();
                    comboBoxEdit4.Text = res[0]["DataUser"].ToString();
                    comboBoxEdit5.Text = res[0]["DataPassword"].ToString();
                    comboBoxEdit1.Text = res[0]["Databases"].ToString();

                    // Editor numbers do not follow the column order. For example, `SQLA2_1` goes
                    // to `memoEdit3` and `SQLA2_2` goes to `memoEdit2`, so keep each pairing
                    // exactly as written when adding columns.
                    memoEdit0.Text = res[0]["SQLA1_1"].ToString();
                    memoEdit1.Text = res[0]["SQLA1_2"].ToString();
                    memoEdit3.Text = res[0]["SQLA2_1"].ToString();
                    memoEdit2.Text = res[0]["SQLA2_2"].ToString();
                    memoEdit5.Text = res[0]["SQLA3_1"].ToString();
                    memoEdit4.Text = res[0]["SQLA3_2"].ToString();
                    memoEdit7.Text = res[0]["SQLA4_1"].ToString();
                    memoEdit6.Text = res[0]["SQLA4_2"].ToString();
                    memoEdit9.Text = res[0]["SQLA5_1"].ToString();
                    memoEdit8.Text = res[0]["SQLA5_2"].ToString();
               
                    memoEdit11.Text = res[0]["SQLA6_1"].ToString();
                    memoEdit10.Text = res[0]["SQLA6_2"].ToString();
                    memoEdit13.Text = res[0]["SQLA7_1"].ToString();
                    memoEdit12.Text = res[0]["SQLA7_2"].ToString();
                    memoEdit15.Text = res[0]["SQLA8_1"].ToString();
                    memoEdit14.Text = res[0]["SQLA8_2"].ToString();
                    memoEdit22.Text = res[0]["SQLA9_1"].ToString();
                    memoEdit23.Text = res[0]["SQLA9_2"].ToString();
                    memoEdit27.Text = res[0]["SQLA10_1"].ToString();
                    memoEdit28.Text = res[0]["SQLA10_2"].ToString();
                    memoEdit17.Text = res[0]["SQLB1_1"].ToString();
                    memoEdit16.Text = res[0]["SQLB1_2"].ToString();
                    memoEdit19.Text = res[0]["SQLC1_1"].ToString();
                    memoEdit18.Text = res[0]["SQLC1_2"].ToString();
                    memoEdit21.Text = res[0]["SQLD1_1"].ToString();
                    //下面几条语句需要加判空处理,这些语句是新加的的,防止旧数据版出错
                    if (ds.Tables[0].Columns.Contains("SQLF1_1"))
                    {
                        // When the column is absent, the editor is set to empty so that text left
                        // from the previously selected book does not remain on screen.
                        memoEdit20.Text = res[0]["SQLF1_1"].ToString();
                    }
                    else
                    { memoEdit20.Text = ""; }
                    if (ds.Tables[0].Columns.Contains("SQLG1_1"))
                    {
                        memoEdit24.Text = res[0]["SQLG1_1"].ToString();
                    }
                    else
                    { memoEdit24.Text = ""; }
                    if (ds.Tables[0].Columns.Contains("SQLG1_2"))
                        memoEdit25.Text = res[0]["SQLG1_2"].ToString();
                    else
                        memoEdit25.Text = "";
                    if (ds.Tables[0].Columns.Contains("SQLH1_1"))
                        memoEdit26.Text = res[0]["SQLH1_1"].ToString();
                    else
                        memoEdit26.Text = "";
                    // Passes the two extend fields and the version name of the same row, after all
                    // editors are filled.
                    bindCheck(res[0]["ExtendField1"].ToString(), res[0]["ExtendField2"].ToString(), res[0]["Version_Name"].ToString());
                }
            }
        }

        /// <summary>
        /// Runs when the user picks a different version. The SQL texts are replaced with that
        /// version's defaults from `T_Version`, and all feature options are reset.
        /// </summary>
        private void comboBoxEdit2_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new helper is created on each change, using the connection value stored as the
            // `SysVersion` resource.
            helper1 = new OleDbHelper(Resources.SysVersion);
            // `VersionDict` maps IDs to display names. It is searched by value to recover the ID
            // of the displayed version name. If several entries share a name, the first one found
            // is used.
            var key = VersionDict.FirstOrDefault(q => q.Value == comboBoxEdit2.SelectedItem.ToString()).Key;
            // The ID is formatted directly into the SQL. A key of 7, for example, gives "select *
            // from T_Version where ID=7".
            var s = string.Format("select * from T_Version where ID={0}", key);
            DataSet ds1 = new DataSet();
            ds1 = helper1.ExecuteDataSet(s);
            // When the version has no row, nothing on the form changes. The editors keep the
            // book's texts and the check boxes keep their state.
            if (ds1.Tables[0].Rows.Count > 0)
            {
                memoEdit0.Text = ds1.Tables[0].Rows[0]["SQLA1_1"].ToString();
                memoEdit1.Text = ds1.Tables[0].Rows[0]["SQLA1_2"].ToString();
                memoEdit3.Text = ds1.Tables[0].Rows[0]["SQLA2_1"].ToString();
                memoEdit2.Text = ds1.Tables[0].Rows[0]["SQLA2_2"].ToString();
                memoEdit5.Text = ds1.Tables[0].Rows[0]["SQLA3_1"].ToString();
                memoEdit4.Text = ds1.Tables[0].Rows[0]["SQLA3_2"].ToString();
                memoEdit7.Text = ds1.Tables[0].Rows[0]["SQLA4_1"].ToString();
                memoEdit6.Text = ds1.Tables[0].Rows[0]["SQLA4_2"].ToString();
                memoEdit9.Text = ds1.Tables[0].Rows[0]["SQLA5_1"].ToString();
                memoEdit8.Text = ds1.Tables[0].Rows[0]["SQLA5_2"].ToString();
                memoEdit11.Text = ds1.Tables[0].Rows[0]["SQLA6_1"].ToString();
                memoEdit10.Text = ds1.Tables[0].Rows[0]["SQLA6_2"].ToString();
                memoEdit13.Text = ds1.Tables[0].Rows[0]["SQLA7_1"].ToString();
                memoEdit12.Text = ds1.Tables[0].Rows[0]["SQLA7_2"].ToString();
                memoEdit15.Text = ds1.Tables[0].Rows[0]["SQLA8_1"].ToString();
                memoEdit14.Text = ds1.Tables[0].Rows[0]["SQLA8_2"].ToString();
                memoEdit22.Text = ds1.Tables[0].Rows[0]["SQLA9_1"].ToString();
                memoEdit23.Text = ds1.Tables[0].Rows[0]["SQLA9_2"].ToString();
                memoEdit27.Text = ds1.Tables[0].Rows[0]["SQLA10_1"].ToString();
                memoEdit28.Text = ds1.Tables[0].Rows[0]["SQLA10_2"].ToString();

                memoEdit17.Text = ds1.Tables[0].Rows[0]["SQLB1_1"].ToString();
                memoEdit16.Text = ds1.Tables[0].Rows[0]["SQLB1_2"].ToString();
                memoEdit19.Text = ds1.Tables[0].Rows[0]["SQLC1_1"].ToString();
                memoEdit18.Text = ds1.Tables[0].Rows[0]["SQLC1_2"].ToString();
                memoEdit21.Text = ds1.Tables[0].Rows[0]["SQLD1_1"].ToString();
                // Unlike the tree selection handler, these four columns are read without a
                // presence check, so the version table must contain them.
                memoEdit20.Text = ds1.Tables[0].Rows[0]["SQLF1_1"].ToString();
                memoEdit24.Text = ds1.Tables[0].Rows[0]["SQLG1_1"].ToString();
                memoEdit25.Text = ds1.Tables[0].Rows[0]["SQLG1_2"].ToString();
                memoEdit26.Text = ds1.Tables[0].Rows[0]["SQLH1_1"].ToString();
                // Every feature box is cleared so that choices made for the previous version do
                // not carry over to the new one.
                checkEdit1.Checked = false; checkEdit2.Checked = false; checkEdit3.Checked = false; checkEdit4.Checked = false; checkEdit5.Checked = false; checkEdit6.Checked = false; checkEdit7.Checked = false; checkEdit8.Checked = false; checkEdit9.Checked = false; checkEdit10.Checked = false;
                // Each tab page belongs to one feature. The rename handlers pair
                // `checkEdit1`–`checkEdit7` with pages 5, 6, 7, 8, 10, 11 and 9, in that order.
                xtraTabPage5.PageVisible = false; xtraTabPage6.PageVisible = false; xtraTabPage7.PageVisible = false; xtraTabPage8.PageVisible = false; xtraTabPage10.PageVisible = false; xtraTabPage11.PageVisible = false; xtraTabPage9.PageVisible = false; xtraTabPage12.PageVisible = false; xtraTabPage13.PageVisible = false; xtraTabPage17.PageVisible = false;
                // Called last, after the reset, so the read-only rules apply to boxes that are
                // already unchecked.
                bindChecks(comboBoxEdit2.SelectedItem.ToString());
            }
        }
        /// <summary>
        /// Sets which of the ten feature check boxes and their rename boxes can be changed for a
        /// version. Matching is by exact string, so each variant name (for example a name with and
        /// without a trailing "+") must be listed on its own.
        /// </summary>
        private void bindChecks(string Version)
        {
            // All pairs are first made editable so that locks set for an earlier version are
            // lifted before the new version's locks are applied.
            checkEdit1.Properties.ReadOnly = false; textEdit1.Properties.ReadOnly = false;
            checkEdit2.Properties.ReadOnly = false; textEdit2.Properties.ReadOnly = false;
            checkEdit3.Properties.ReadOnly = false; textEdit3.Properties.ReadOnly = false;
            checkEdit4.Properties.ReadOnly = false; textEdit4.Properties.ReadOnly = false;
            checkEdit5.Properties.ReadOnly = false; textEdit5.Properties.ReadOnly = false;
            checkEdit6.Properties.ReadOnly = false; textEdit6.Properties.ReadOnly = false;
            checkEdit7.Properties.ReadOnly = false; textEdit7.Properties.ReadOnly = false;
            checkEdit8.Properties.ReadOnly = false; textEdit8.Properties.ReadOnly = false;
            checkEdit9.Properties.ReadOnly = false; textEdit9.Properties.ReadOnly =  false ;
            checkEdit10.Properties.ReadOnly = false; textEdit10.Properties.ReadOnly = false;
            // Each group of names locks a different set of pairs, and every pair not locked stays
            // editable.
            switch (Version)
            {
                // First group: pairs 6 to 10 are locked, so features 1 to 5 stay editable.
                case "辉煌II12.0":
                case "辉煌II12.51":
                case "辉煌II12.6":
                case "辉煌II12.7":
                case "辉煌II12.0+":
                case "辉煌II12.51+":
                case "辉煌II12.6+":
                case "辉煌II12.7+":
                case "辉煌II12.8":
                case "辉煌II12.8+":
                case "辉煌Online12.0":
                case "辉煌Online12.6":
                case "辉煌Online12.7":
                case "辉煌Online12.8":
                case "汽配2S-V4.1":
                case "汽配3S-V4.1":
                case "分销V1-1.11":
                case "分销V1-1.2":
                case "分销V1-1.3":
                case "分销V1-1.4":
                    checkEdit6.Properties.ReadOnly = true; textEdit6.Properties.ReadOnly = true;
                    checkEdit7.Properties.ReadOnly = true; textEdit7.Properties.ReadOnly =  true ;
                    checkEdit8.Properties.ReadOnly = true; textEdit8.Properties.ReadOnly = true;
                    checkEdit9.Properties.ReadOnly = true; textEdit9.Properties.ReadOnly =  true ;
                    checkEdit10.Properties.ReadOnly = true; textEdit10.Properties.ReadOnly = true;
                    break;
                // Second group: pairs 5 to 10 are locked, leaving only features 1 to 4 editable.
                case "辉煌普及12.0":
                case "辉煌普及12.51":
                case "辉煌普及12.6":
                case "辉煌普及12.7":
                case "辉煌普及12.8":
                case "汽配普及V4.1":
                case "汽配1S-V4.1":
                    checkEdit5.Properties.ReadOnly = true; textEdit5.Properties.ReadOnly = true;
                    checkEdit6.Properties.ReadOnly = true; textEdit6.Properties.ReadOnly = true;
                    checkEdit7.Properties.ReadOnly = true; textEdit7.Properties.ReadOnly =  true ;
                    checkEdit8.Properties.ReadOnly = true; textEdit8.Properties.ReadOnly = true;
                    checkEdit9.Properties.ReadOnly = true; textEdit9.Properties.ReadOnly =  true ;
                    checkEdit10.Properties.ReadOnly = true; textEdit10.Properties.ReadOnly = true;
                    break;
                // Third group: pairs 7 to 10 are locked, leaving features 1 to 6 editable.
                case "分销V3-9.72":
                case "分销A8-9.72":
                case "分销V3-9.8":
                case "分销A8-9.8":
                case "分销V3-9.81":
                case "分销A8-9.81":
                case "分销V3-9.82":
                case "分销A8-9.82":
                case "分销A8-9.83":
                case "分销A8-9.84":
                case "分销V3-9.83":
                case "分销V3-9.84":
                    checkEdit7.Properties.ReadOnly = true; textEdit7.Properties.ReadOnly =  true ;
                    checkEdit8.Properties.ReadOnly = true; textEdit8.Properties.ReadOnly = true;
                    checkEdit9.Properties.ReadOnly = true; textEdit9.Properties.ReadOnly =  true ;
                    checkEdit10.Properties.ReadOnly = true; textEdit10.Properties.ReadOnly = true;
                    break;
                // Fourth group: pairs 3, 6, 7, 9 and 10 are locked. For any of these names, only
                // features 1, 2, 4, 5 and 8 can be changed.
                case "工贸T3-16.5":
                case "工贸T3-17.0":
                case "工贸T3-17.5":
                case "工贸T8-16.5":
                case "工贸T8-17.0":
                case "工贸T8-17.5":
                case "工贸T9-16.5":
                case "工贸T9-17.0":
                case "工贸T9-17.5":
                case "财贸普及16.5":
                case "财贸普及17.0":
                case "财贸普及17.5":
                case "财贸II16.5":
                case "财贸II17.0":
                case "财贸II17.5":
                case "财贸II16.5+":
                case "财贸II17.0+":
                case "财贸II17.5+":
                case "财贸Net16.5":
                case "财贸Net17.0":
                case "财贸Net17.5":
                    checkEdit3.Properties.ReadOnly = true; textEdit3.Properties.ReadOnly = true;
                    checkEdit6.Properties.ReadOnly = true; textEdit6.Properties.ReadOnly = true;
                    checkEdit7.Properties.ReadOnly = true; textEdit7.Properties.ReadOnly =  true ;
                    checkEdit9.Properties.ReadOnly = true; textEdit9.Properties.ReadOnly =  true ;
                    checkEdit10.Properties.ReadOnly = true; textEdit10.Properties.ReadOnly = true;
                    break;
                // Fifth group: pairs 3, 5, 6 and 8 are locked, leaving features 1, 2, 4, 7, 9 and
                // 10 editable.
                case "千方百剂医药管理8.23":
                case "千方百剂医药管理8.25":
                case "千方百剂医药管理9.0":
                case "千方百剂医疗器械8.23":
                case "千方百剂医疗器械8.25":
                case "千方百剂医疗器械9.0":
                    checkEdit3.Properties.ReadOnly = true; textEdit3.Properties.ReadOnly = true;
                    checkEdit6.Properties.ReadOnly = true; textEdit6.Properties.ReadOnly = true;
                    checkEdit5.Properties.ReadOnly = true; textEdit5.Properties.ReadOnly = true;
                    checkEdit8.Properties.ReadOnly = true; textEdit8.Properties.ReadOnly = true;
                    break;

                // Any version name not listed keeps all ten pairs editable, the same state set at
                // the top of the method.
                default:
                    checkEdit1.Properties.ReadOnly = false; textEdit1.Properties.ReadOnly = false;
                    checkEdit2.Properties.ReadOnly = false; textEdit2.Properties.ReadOnly = false;
                    checkEdit3.Properties.ReadOnly = false; textEdit3.Properties.ReadOnly = false;
                    checkEdit4.Properties.ReadOnly = false; textEdit4.Properties.ReadOnly = false;
                    checkEdit5.Properties.ReadOnly = false; textEdit5.Properties.ReadOnly = false;
                    checkEdit6.Properties.ReadOnly = false; textEdit6.Properties.ReadOnly = false;
                    checkEdit7.Properties.ReadOnly = false; textEdit7.Properties.ReadOnly = false;
                    checkEdit8.Properties.ReadOnly = false; textEdit8.Properties.ReadOnly = false;
                    checkEdit9.Properties.ReadOnly = false; textEdit9.Properties.ReadOnly =  false ;
                    checkEdit10.Properties.ReadOnly = false; textEdit10.Properties.ReadOnly = false;
                    break;
            }
        }
        /// <summary>
        /// Double-clicking the check box starts a rename. The hidden text box is shown and
        /// prefilled with the current caption, and it is committed when the mouse leaves it.
        /// </summary>
        private void checkEdit1_DoubleClick(object sender, EventArgs e)
        {
            textEdit1.Visible = true;
            textEdit1.Text = checkEdit1.Text;
        }

        /// <summary>
        /// Commits the rename as soon as the pointer leaves the box. The new name goes to the check
        /// box and to tab page 5, and then the box is hidden again.
        /// </summary>
        private void textEdit1_MouseLeave(object sender, EventArgs e)
        {
            checkEdit1.Text = textEdit1.Text;
            xtraTabPage5.Text = textEdit1.Text;
            textEdit1.Visible = false;
            // `FindSQLAedit` is given the new name, not the old one. Only when it returns an
            // editor is that editor's SQL changed.
            var sqlA1_1 = FindSQLAedit((sender as TextEdit).Text);
            // The pattern replaces the quoted literal between "select '" and "' as 类型名称". For
            // example, "select 'Old' as 类型名称 from t" becomes "select 'New' as 类型名称 from t" when
            // the new name is New. The `.+` is greedy, so it spans to the last closing match.
            if (sqlA1_1 != null) sqlA1_1.Text = sqlA1_1.Text.RegReplace(@"(?<=select\s+').+(?='\s+as\s+类型名称)", (sender as TextEdit).Text);
        }

        /// <summary>
        /// Starts renaming feature 2 in the same way as feature 1.
        /// </summary>
        private void checkEdit2_DoubleClick(object sender, EventArgs e)
        {
            textEdit2.Visible = true;
            textEdit2.Text = checkEdit2.Text;
        }

        /// <summary>
        /// Commits feature 2's name to its check box and to tab page 6, then updates the matching
        /// SQL label as for feature 1.
        /// </summary>
        private void textEdit2_MouseLeave(object sender, EventArgs e)
        {
            checkEdit2.Text = textEdit2.Text;
            xtraTabPage6.Text = textEdit2.Text;
            textEdit2.Visible = false;
            var sqlA1_1 = FindSQLAedit((sender as TextEdit).Text);
            if (sqlA1_1 != null) sqlA1_1.Text = sqlA1_1.Text.RegReplace(@"(?<=select\s+').+(?='\s+as\s+类型名称)", (sender as TextEdit).Text);
        }

        /// <summary>
        /// Starts renaming feature 3. The double-click does not check `ReadOnly` on the text box,
        /// so the box still opens when `bindChecks` has locked this pair.
        /// </summary>
        private void checkEdit3_DoubleClick(object sender, EventArgs e)
        {
            textEdit3.Visible = true;
            textEdit3.Text = checkEdit3.Text;
        }

        /// <summary>
        /// Commits feature 3's name to its check box and to tab page 7, then rewrites the quoted
        /// label in the SQL editor found for the new name.
        /// </summary>
        private void textEdit3_MouseLeave(object sender, EventArgs e)
        {
            checkEdit3.Text = textEdit3.Text;
            xtraTabPage7.Text = textEdit3.Text;
            textEdit3.Visible = false;
            var sqlA1_1 = FindSQLAedit((sender as TextEdit).Text);
            if (sqlA1_1 != null) sqlA1_1.Text = sqlA1_1.Text.RegReplace(@"(?<=select\s+').+(?='\s+as\s+类型名称)", (sender as TextEdit).Text);
        }

        /// <summary>
        /// Starts renaming feature 4 with its current caption.
        /// </summary>
        private void checkEdit4_DoubleClick(object sender, EventArgs e)
        {
            textEdit4.Visible = true;
            textEdit4.Text = checkEdit4.Text;
        }

        /// <summary>
        /// Commits feature 4's name to its check box and to tab page 8, then applies the same SQL
        /// label replacement.
        /// </summary>
        private void textEdit4_MouseLeave(object sender, EventArgs e)
        {
            checkEdit4.Text = textEdit4.Text;
            xtraTabPage8.Text = textEdit4.Text;
            textEdit4.Visible = false;
            var sqlA1_1 = FindSQLAedit((sender as TextEdit).Text);
            if (sqlA1_1 != null) sqlA1_1.Text = sqlA1_1.Text.RegReplace(@"(?<=select\s+').+(?='\s+as\s+类型名称)", (sender as TextEdit).Text);
        }

        /// <summary>
        /// Starts renaming feature 5 with its current caption.
        /// </summary>
        private void checkEdit5_DoubleClick(object sender, EventArgs e)
        {
            textEdit5.Visible = true;
            textEdit5.Text = checkEdit5.Text;
        }

        /// <summary>
        /// Commits feature 5's name. Its tab page is 10, not 9, so the page numbers do not follow
        /// the box numbers from here on.
        /// </summary>
        private void textEdit5_MouseLeave(object sender, EventArgs e)
        {
            checkEdit5.Text = textEdit5.Text;
            xtraTabPage10.Text = textEdit5.Text;
            textEdit5.Visible = false;
            var sqlA1_1 = FindSQLAedit((sender as TextEdit).Text);
            if (sqlA1_1 != null) sqlA1_1.Text = sqlA1_1.Text.RegReplace(@"(?<=select\s+').+(?='\s+as\s+类型名称)", (sender as TextEdit).Text);
        }

        /// <summary>
        /// Starts renaming feature 6 with its current caption.
        /// </summary>
        private void checkEdit6_DoubleClick(object sender, EventArgs e)
        {
            textEdit6.Visible = true;
            textEdit6.Text = checkEdit6.Text;
        }

        /// <summary>
        /// Commits feature 6's name to its check box and to tab page 11, then updates the SQL
        /// label.
        /// </summary>
        private void textEdit6_MouseLeave(object sender, EventArgs e)
        {
            checkEdit6.Text = textEdit6.Text;
            xtraTabPage11.Text = textEdit6.Text;
            textEdit6.Visible = false;
            var sqlA1_1 = FindSQLAedit((sender as TextEdit).Text);
            if (sqlA1_1 != null) sqlA1_1.Text = sqlA1_1.Text.RegReplace(@"(?<=select\s+').+(?='\s+as\s+类型名称)", (sender as TextEdit).Text);
        }

        /// <summary>
        /// Starts renaming feature 7 with its current caption.
        /// </summary>
        private void checkEdit7_DoubleClick(object sender, EventArgs e)
        {
            textEdit7.Visible = true;
            textEdit7.Text = checkEdit7.Text;
        }

        /// <summary>
        /// Commits feature 7's name to its check box and to tab page 9, which sits out of numeric
        /// order, then rewrites the quoted label in the matching SQL editor.
        /// </summary>
        private void textEdit7_MouseLeave(object sender, EventArgs e)
        {
            checkEdit7.Text = textEdit7.Text;
            xtraTabPage9.Text = textEdit7.Text;
            textEdit7.Visible = false;
            var sqlA1_1 = FindSQLAedit((sender as TextEdit).Text);
            if (sqlA1_1 != null) sqlA1_1.Text = sqlA1_1.Text.RegReplace(@"(?<=select\s+').+(?='\s+as\s+类型名称)", (sender as TextEdit).Text);
        }
    }
}

/*
 * Sets up the form's ten bill-type slots and lists the databases on a SQL Server. bindCheck takes
 * three inputs: a comma-separated list of custom captions, a comma-separated list of on/off flags,
 * and a version name. Captions pass through bz onto checkEdit1..10 and then onto each slot's tab
 * page. Flags set the check state and can hide tabs, and the version name picks default checked,
 * visible and editable slots only when both lists are empty. simpleButton2_Click builds a
 * connection string to master from three combo boxes and, when the test call returns true, fills
 * comboBoxEdit1 with the server's database names.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using WHC.Framework.BaseUI;

namespace GarvoDex.BillingAssistant.UI.AccountBook
{
    public partial class FrmAccountBookManage : BaseDock
    {
        /// <summary>
        /// Runs up to three independent stages in order: captions when BillType is non-empty, flags
        /// when useBillType is non-empty, and version defaults only when both are null or empty.
        /// When either list is given, the switch is skipped, so ReadOnly on the check and text
        /// boxes keeps whatever it held before. Null for both lists plus an unlisted VersionName
        /// reaches default, which makes all ten slots editable without touching check state.
        /// </summary>
        private void bindCheck(string BillType,string useBillType,string VersionName)
        {
            // A null or empty BillType leaves every caption and tab title as it was.
            if (!string.IsNullOrEmpty(BillType))
            {
                // bo is a struct declared without new, and C# requires both of its fields to be
                // assigned before b can be passed by ref, which the next two lines do.
                bo b;
                // Split keeps empty entries, so a blank position in BillType falls back to the
                // built-in name in bz rather than shifting later captions onto earlier slots.
                b.str = BillType.Split(',');
                // These are the ten built-in captions in slot order, with index i as the default
                // text for checkEdit(i+1). The list must keep exactly ten entries, since bz reads
                // it at indexes 0 to 9 without checking its length.
                b.Billnames = ("销售出库单,销售出库单草稿,零售单,销售退货单,销售发票,销售发货开票,配送出库单（千方）,销售开票（财工贸）,出库发票单（千方）,销售退补单").Split(',');
                // For BillType "A,,C", str is {"A","","C"}. Slot 0 gets "A", and slot 1 gets
                // Billnames[1] because its entry is empty. Slot 2 gets "C", and slots 3 to 9 get
                // their Billnames entries because str has only three entries.
                this.checkEdit1.Text = bz(0, ref b);
                this.checkEdit2.Text = bz(1, ref b);
                this.checkEdit3.Text = bz(2, ref b);
                this.checkEdit4.Text = bz(3, ref b);
                this.checkEdit5.Text = bz(4, ref b);
                this.checkEdit6.Text = bz(5, ref b);
                this.checkEdit7.Text = bz(6, ref b);
                this.checkEdit8.Text = bz(7, ref b);
                this.checkEdit9.Text = bz(8, ref b);
                this.checkEdit10.Text = bz(9, ref b);
                // Each tab page copies its slot's caption. The slot-to-tab pairing is not in
                // numeric order: slot 5 uses xtraTabPage10, slot 7 uses xtraTabPage9 and slot 10
                // uses xtraTabPage17. The flag and version blocks below use the same pairing, so
                // any change must be made in all three places.
                this.xtraTabPage5.Text = this.checkEdit1.Text;
                this.xtraTabPage6.Text = this.checkEdit2.Text;
                this.xtraTabPage7.Text = this.checkEdit3.Text;
                this.xtraTabPage8.Text = this.checkEdit4.Text;
                this.xtraTabPage10.Text = this.checkEdit5.Text;
                this.xtraTabPage11.Text = this.checkEdit6.Text;
                this.xtraTabPage9.Text = this.checkEdit7.Text;
                this.xtraTabPage12.Text = this.checkEdit8.Text;
                this.xtraTabPage13.Text = this.checkEdit9.Text;
                this.xtraTabPage17.Text = this.checkEdit10.Text;
            }

            // A null or empty flag string skips this block and leaves every checkbox and tab as
            // before.
            if (!string.IsNullOrEmpty(useBillType))
            {
                // Flag position i controls checkEdit(i+1) and its tab page, using the same pairing
                // as the caption block.
                string[] useType = useBillType.Split(',');
                // Every index is length-checked, so a missing entry counts as off. Only the exact
                // text "1" enables a
                // type. Split does not trim, so in "1, 1" the second entry is " 1" and counts as
                // off.
                if (useType.Length > 0 && useType[0] == "1")
                {
                    // A flag of 1 sets Checked but leaves PageVisible as it was, because only the
                    // off branch writes the tab's visibility, and it only ever hides it.
                    this.checkEdit1.Checked = true;
                }
                else
                {
                    this.checkEdit1.Checked = false; this.xtraTabPage5.PageVisible = false;
                }
                if (useType.Length > 1 && useType[1] == "1")
                {
                    this.checkEdit2.Checked = true;
                }
                else { this.checkEdit2.Checked = false; this.xtraTabPage6.PageVisible = false; }
                if (useType.Length > 2 && useType[2] == "1")
                {
                    this.checkEdit3.Checked = true;
                }
                else { this.checkEdit3.Checked = false; this.xtraTabPage7.PageVisible = false; }
                if (useType.Length > 3 && useType[3] == "1")
                {
                    this.checkEdit4.Checked = true;
                }
                else { this.checkEdit4.Checked = false; this.xtraTabPage8.PageVisible = false; }
                if (useType.Length > 4 && useType[4] == "1")
                {
                    this.checkEdit5.Checked = true;
                }
                else { this.checkEdit5.Checked = false; this.xtraTabPage10.PageVisible = false; }
                if (useType.Length > 5 && useType[5] == "1")
                {
                    this.checkEdit6.Checked = true;
                }
                else { this.checkEdit6.Checked = false; this.xtraTabPage11.PageVisible = false; }
                // Slot 7 hides xtraTabPage9, not xtraTabPage11, matching the caption pairing
                // above.
                if (useType.Length > 6 && useType[6] == "1")
                {
                    this.checkEdit7.Checked = true;
                }
                else { this.checkEdit7.Checked = false; this.xtraTabPage9.PageVisible = false; }
                if (useType.Length > 7 && useType[7] == "1")
                {
                    this.checkEdit8.Checked = true;
                }
                else { this.checkEdit8.Checked = false; this.xtraTabPage12.PageVisible = false; }
                if (useType.Length > 8 && useType[8] == "1")
                {
                    this.checkEdit9.Checked = true;
                }
                else { this.checkEdit9.Checked = false; this.xtraTabPage13.PageVisible = false; }
                // Like the others this index is guarded. A nine-entry flag string is accepted and leaves
                // checkEdit10 unchecked with its tab hidden.
                if (useType.Length > 9 && useType[9] == "1")
                {
                    this.checkEdit10.Checked = true;
                }
                else { this.checkEdit10.Checked = false; this.xtraTabPage17.PageVisible = false; }
            }

            // Version defaults apply only when no stored captions and no flags exist. Each case
            // lists the slots it turns on: those are checked, made editable together with their
            // text box, and have their tab shown, while every other slot is made read-only. Slots
            // outside a case's list keep their current Checked value and tab visibility, because
            // nothing here sets them false or hidden.
            if (string.IsNullOrEmpty(BillType) && string.IsNullOrEmpty(useBillType))
            {
                // String switch matching is exact and case-sensitive. A name that differs by a
                // space, or a "+" variant that is not listed, falls to default, and a null
                // VersionName also matches no case and goes to default.
                switch (VersionName)
                {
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
                    case "辉煌II12.9+":
                    case "辉煌II12.9":
                    case "辉煌II13.0":
                    case "辉煌II13.0+":
                    case "辉煌II13.1":
                    case "辉煌II13.1+":
                    case "辉煌II13.2":
                    case "辉煌II13.2+":
                    case "辉煌II13.3":
                    case "辉煌II13.3+":
                    case "辉煌Online12.0":
                    case "辉煌Online12.6":
                    case "辉煌Online12.7":
                    case "辉煌Online12.8":
                    case "辉煌ERP12.8":
                    case "辉煌ERP13.0":
                    case "辉煌ERPH3 13.1":
                    case "辉煌ERPH3 13.2":
                    case "辉煌ERPH3 13.3":
                    case "辉煌ERPH5 13.1":
                    case "辉煌ERPH5 13.2":
                    case "辉煌ERPH5 13.3":
                    case "汽配2S-V4.1":
                    case "汽配3S-V4.1":
                    case "分销V1-1.3":
                    case "分销V1-1.4":
                    case "分销V1-1.5":
                    case "分销V1-1.6":
                    case "分销V1-1.7":
                    case "分销V1-1.8":
                    case "分销V1-1.9":
                    case "分销V1-2.0":
                    case "分销V1-2.1":
                    case "分销V1-2.2":
                        {
                            // This group turns on slots 1 to 5, showing tabs 5, 6, 7, 8 and 10,
                            // and locks slots 6 to 10.
                            this.checkEdit1.Checked = true;
                            this.checkEdit2.Checked = true;
                            this.checkEdit3.Checked = true;
                            this.checkEdit4.Checked = true;
                            this.checkEdit5.Checked = true;

                            this.checkEdit1.Properties.ReadOnly = false;
                            this.textEdit1.Properties.ReadOnly = false;
                            this.checkEdit2.Properties.ReadOnly = false;
                            this.textEdit2.Properties.ReadOnly = false;
                            this.checkEdit3.Properties.ReadOnly = false;
                            this.textEdit3.Properties.ReadOnly = false;
                            this.checkEdit4.Properties.ReadOnly = false;
                            this.textEdit4.Properties.ReadOnly = false;
                            this.checkEdit5.Properties.ReadOnly = false;
                            this.textEdit5.Properties.ReadOnly = false;

                            // In this chained assignment, the rightmost true is assigned to every
                            // PageVisible in the chain.
                            this.xtraTabPage5.PageVisible = this.xtraTabPage6.PageVisible
                                    = this.xtraTabPage7.PageVisible = this.xtraTabPage8.PageVisible = this.xtraTabPage10.PageVisible = true;

                            // Locking sets ReadOnly on both the checkbox and its text box, so the
                            // user can neither toggle nor edit the text of slots 6 to 10.
                            this.checkEdit6.Properties.ReadOnly = true;
                            this.checkEdit7.Properties.ReadOnly = true;
                            this.checkEdit8.Properties.ReadOnly = true;
                            this.checkEdit9.Properties.ReadOnly = true;
                            this.checkEdit10.Properties.ReadOnly = true;

                            this.textEdit6.Properties.ReadOnly = true;
                            this.textEdit7.Properties.ReadOnly = true;
                            this.textEdit8.Properties.ReadOnly = true;
                            this.textEdit9.Properties.ReadOnly = true;
                            this.textEdit10.Properties.ReadOnly = true;
                        }
                        break;
                    case "辉煌普及12.0":
                    case "辉煌普及12.51":
                    case "辉煌普及12.6":
                    case "辉煌普及12.7":
                    case "辉煌普及12.8":
                    case "辉煌普及12.9":
                    case "辉煌普及13.0":
                    case "辉煌普及13.1":
                    case "辉煌普及13.2":
                    case "辉煌普及13.3":
                    case "汽配普及V4.1":
                    case "汽配1S-V4.1":
                        {
                            // This group turns on slots 1 to 4 and locks slots 5 to 10.
                            // xtraTabPage10, which belongs to slot 5, is not touched here.
                            this.checkEdit1.Checked = true;
                            this.checkEdit2.Checked = true;
                            this.checkEdit3.Checked = true;
                            this.checkEdit4.Checked = true;

                            this.checkEdit1.Properties.ReadOnly = false;
                            this.textEdit1.Properties.ReadOnly = false;
                            this.checkEdit2.Properties.ReadOnly = false;
                            this.textEdit2.Properties.ReadOnly = false;
                            this.checkEdit3.Properties.ReadOnly = false;
                            this.textEdit3.Properties.ReadOnly = false;
                            this.checkEdit4.Properties.ReadOnly = false;
                            this.textEdit4.Properties.ReadOnly = false;

                            this.xtraTabPage5.PageVisible = this.xtraTabPage6.PageVisible
                                    = this.xtraTabPage7.PageVisible = this.xtraTabPage8.PageVisible = true;

                            this.checkEdit5.Properties.ReadOnly = true;
                            this.checkEdit6.Properties.ReadOnly = true;
                            this.checkEdit7.Properties.ReadOnly = true;
                            this.checkEdit8.Properties.ReadOnly = true;
                            this.checkEdit9.Properties.ReadOnly = true;
                            this.checkEdit10.Properties.ReadOnly = true;

                            this.textEdit5.Properties.ReadOnly = true;
                            this.textEdit6.Properties.ReadOnly = true;
                            this.textEdit7.Properties.ReadOnly = true;
                            this.textEdit8.Properties.ReadOnly = true;
                            this.textEdit9.Properties.ReadOnly = true;
                            this.textEdit10.Properties.ReadOnly = true;
                        }
                        break;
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
                    case "分销A8-9.85":
                    case "分销A8-9.86":
                    case "分销A8-9.87":
                    case "分销A8-9.88":
                    case "分销A8-9.89":
                    case "分销A8-9.90":
                    case "分销A8-9.91":
                    case "分销A8-9.92":
                    case "分销V3-9.83":
                    case "分销V3-9.84":
                    case "分销V3-9.85":
                    case "分销V3-9.86":
                    case "分销V3-9.87":
                    case "分销V3-9.88":
                    case "分销V3-9.89":
                    case "分销V3-9.90":
                    case "分销V3-9.91":
                    case "分销V3-9.92":
                        {
                            // This group turns on slots 1 to 6 with tabs 5, 6, 7, 8, 10 and 11,
                            // and locks slots 7 to 10.
                            this.checkEdit1.Checked = true;
                            this.checkEdit2.Checked = true;
                            this.checkEdit3.Checked = true;
                            this.checkEdit4.Checked = true;
                            this.checkEdit5.Checked = true;
                            this.checkEdit6.Checked = true;

                            this.checkEdit1.Properties.ReadOnly = false;
                            this.textEdit1.Properties.ReadOnly = false;
                            this.checkEdit2.Properties.ReadOnly = false;
                            this.textEdit2.Properties.ReadOnly = false;
                            this.checkEdit3.Properties.ReadOnly = false;
                            this.textEdit3.Properties.ReadOnly = false;
                            this.checkEdit4.Properties.ReadOnly = false;
                            this.textEdit4.Properties.ReadOnly = false;
                            this.checkEdit5.Properties.ReadOnly = false;
                            this.textEdit5.Properties.ReadOnly = false;
                            this.checkEdit6.Properties.ReadOnly = false;
                            this.textEdit6.Properties.ReadOnly = false;

                            this.xtraTabPage5.PageVisible = this.xtraTabPage6.PageVisible
                                    = this.xtraTabPage7.PageVisible = this.xtraTabPage8.PageVisible = this.xtraTabPage10.PageVisible
                                    = this.xtraTabPage11.PageVisible = true;

                            this.checkEdit7.Properties.ReadOnly = true;
                            this.checkEdit8.Properties.ReadOnly = true;
                            this.checkEdit9.Properties.ReadOnly = true;
                            this.checkEdit10.Properties.ReadOnly = true;

                            this.textEdit7.Properties.ReadOnly = true;
                            this.textEdit8.Properties.ReadOnly = true;
                            this.textEdit9.Properties.ReadOnly = true;
                            this.textEdit10.Properties.ReadOnly = true;
                        }
                        break;
                    case "工贸T3-16.5":
                    case "工贸T3-17.0":
                    case "工贸T3-17.5":
                    case "工贸T3-18.0":
                    case "工贸T3-18.5":
                    case "工贸T3-19.0":
                    case "工贸T3-20.0":
                    case "工贸T3-20.5":
                    case "工贸T8-16.5":
                    case "工贸T8-17.0":
                    case "工贸T8-17.5":
                    case "工贸T8-18.0":
                    case "工贸T8-18.5":
                    case "工贸T8-19.0":
                    case "工贸T8-20.0":
                    case "工贸T8-20.5":
                    case "工贸T9-16.5":
                    case "工贸T9-17.0":
                    case "工贸T9-17.5":
                    case "工贸T9-18.0":
                    case "工贸T9-18.5":
                    case "工贸T9-19.0":
                    case "工贸T9-20.0":
                    case "工贸T9-20.5":
                    case "财贸普及16.5":
                    case "财贸普及17.0":
                    case "财贸普及17.5":
                    case "财贸普及18.0":
                    case "财贸普及18.5":
                    case "财贸普及19.0":
                    case "财贸普及20.0":
                    case "财贸普及20.5":
                    case "财贸II16.5":
                    case "财贸II16.5+":
                    case "财贸II17.0":
                    case "财贸II17.0+":
                    case "财贸II17.5":
                    case "财贸II17.5+":
                    case "财贸II18.0":
                    case "财贸II18.0+":
                    case "财贸II18.5":
                    case "财贸II18.5+":
                    case "财贸II19.0":
                    case "财贸II19.0+":
                    case "财贸II20.0":
                    case "财贸II20.0+":
                    case "财贸II20.5":
                    case "财贸II20.5+":
                    case "财贸ERP C3 19.0":
                    case "财贸ERP C3 19.6":
                    case "财贸ERP C3 20.0":
                    case "财贸ERP C3 20.5":
                    case "财贸ERP C8 19.0":
                    case "财贸ERP C8 19.6":
                    case "财贸ERP C8 20.0":
                    case "财贸ERP C8 20.5":
                    case "财贸ERP C9 19.0":
                    case "财贸ERP C9 19.6":
                    case "财贸ERP C9 20.0":
                    case "财贸ERP C9 20.5":
                    case "财贸Net16.5":
                    case "财贸Net17.0":
                    case "财贸Net17.5":
                    case "财贸Net18.0":
                    case "财贸Net18.5":
                    case "财贸Net19.0":
                    case "财贸Net20.0":
                    case "财贸Net20.5":
                        {
                            // This group skips slot 3. It turns on slots 1, 2, 4, 5 and 8, shows
                            // tabs 5, 6, 8, 10 and 12, and locks slots 3, 6, 7, 9 and 10.
                            this.checkEdit1.Checked = true;
                            this.checkEdit2.Checked = true;
                            this.checkEdit4.Checked = true;
                            this.checkEdit5.Checked = true;
                            this.checkEdit8.Checked = true;

                            this.checkEdit1.Properties.ReadOnly = false;
                            this.textEdit1.Properties.ReadOnly = false;
                            this.checkEdit2.Properties.ReadOnly = false;
                            this.textEdit2.Properties.ReadOnly = false;
                            this.checkEdit4.Properties.ReadOnly = false;
                            this.textEdit4.Properties.ReadOnly = false;
                            this.checkEdit5.Properties.ReadOnly = false;
                            this.textEdit5.Properties.ReadOnly = false;
                            this.checkEdit8.Properties.ReadOnly = false;
                            this.textEdit8.Properties.ReadOnly = false;

                            this.xtraTabPage5.PageVisible = this.xtraTabPage6.PageVisible
                                    = this.xtraTabPage8.PageVisible = true;
                            this.xtraTabPage10.PageVisible = true;
                            this.xtraTabPage12.PageVisible = true;

                            this.checkEdit3.Properties.ReadOnly = true;
                            this.checkEdit6.Properties.ReadOnly = true;
                            this.checkEdit7.Properties.ReadOnly = true;
                            this.checkEdit9.Properties.ReadOnly = true;
                            this.checkEdit10.Properties.ReadOnly = true;

                            this.textEdit3.Properties.ReadOnly = true;
                            this.textEdit6.Properties.ReadOnly = true;
                            this.textEdit7.Properties.ReadOnly = true;
                            this.textEdit9.Properties.ReadOnly = true;
                            this.textEdit10.Properties.ReadOnly = true;
                        }
                        break;
                    case "千方百剂医药管理8.23":
                    case "千方百剂医药管理8.25":
                    case "千方百剂医药管理9.0":
                    case "千方百剂医药管理9.1":
                    case "千方百剂医药管理9.2":
                    case "千方百剂医药管理9.3":
                    case "千方百剂医药管理9.4":
                    case "千方百剂医药管理9.5":
                    case "千方百剂医疗器械8.23":
                    case "千方百剂医疗器械8.25":
                    case "千方百剂医疗器械8.26":
                    case "千方百剂医疗器械9.0":
                    case "千方百剂医疗器械9.1":
                    case "千方百剂医疗器械9.2":
                    case "千方百剂医疗器械9.3":
                        {
                            // This group turns on slots 1, 2, 4, 7, 9 and 10 and shows tabs 5, 6,
                            // 8, 9, 13 and 17. Under the fixed pairing, slot 7's tab is
                            // xtraTabPage9 and slot 10's is xtraTabPage17. Slots 3, 5, 6 and 8 are
                            // locked.
                            this.checkEdit1.Checked = true;
                            this.checkEdit2.Checked = true;
                            this.checkEdit4.Checked = true;
                            this.checkEdit7.Checked = true;
                            this.checkEdit9.Checked = true;
                            this.checkEdit10.Checked = true;

                            this.checkEdit1.Properties.ReadOnly = false;
                            this.textEdit1.Properties.ReadOnly = false;
                            this.checkEdit2.Properties.ReadOnly = false;
                            this.textEdit2.Properties.ReadOnly = false;
                            this.checkEdit4.Properties.ReadOnly = false;
                            this.textEdit4.Properties.ReadOnly = false;
                            this.checkEdit7.Properties.ReadOnly = false;
                            this.textEdit7.Properties.ReadOnly = false;
                            this.checkEdit9.Properties.ReadOnly = false;
                            this.textEdit9.Properties.ReadOnly = false;
                            this.checkEdit10.Properties.ReadOnly = false;
                            this.textEdit10.Properties.ReadOnly = false;

                            this.xtraTabPage5.PageVisible = this.xtraTabPage6.PageVisible
                                    = this.xtraTabPage8.PageVisible = true;
                            this.xtraTabPage9.PageVisible = true;
                            this.xtraTabPage13.PageVisible = true;
                            this.xtraTabPage17.PageVisible = true;

                            this.checkEdit3.Properties.ReadOnly = true;
                            this.checkEdit5.Properties.ReadOnly = true;
                            this.checkEdit6.Properties.ReadOnly = true;
                            this.checkEdit8.Properties.ReadOnly = true;

                            this.textEdit3.Properties.ReadOnly = true;
                            this.textEdit5.Properties.ReadOnly = true;
                            this.textEdit6.Properties.ReadOnly = true;
                            this.textEdit8.Properties.ReadOnly = true;
                        }
                        break;
                    // Unlisted or null version names make all ten slots editable but change
                    // neither Checked nor tab visibility. Those keep whatever the designer or
                    // earlier code set.
                    default:
                        {
                            this.checkEdit1.Properties.ReadOnly = false;
                            this.textEdit1.Properties.ReadOnly = false;
                            this.checkEdit2.Properties.ReadOnly = false;
                            this.textEdit2.Properties.ReadOnly = false;
                            this.checkEdit3.Properties.ReadOnly = false;
                            this.textEdit3.Properties.ReadOnly = false;
                            this.checkEdit4.Properties.ReadOnly = false;
                            this.textEdit4.Properties.ReadOnly = false;
                            this.checkEdit5.Properties.ReadOnly = false;
                            this.textEdit5.Properties.ReadOnly = false;
                            this.checkEdit6.Properties.ReadOnly = false;
                            this.textEdit6.Properties.ReadOnly = false;
                            this.checkEdit7.Properties.ReadOnly = false;
                            this.textEdit7.Properties.ReadOnly = false;
                            this.checkEdit8.Properties.ReadOnly = false;
                            this.textEdit8.Properties.ReadOnly = false;
                            this.checkEdit9.Properties.ReadOnly = false;
                            this.textEdit9.Properties.ReadOnly = false;
                            this.checkEdit10.Properties.ReadOnly = false;
                            this.textEdit10.Properties.ReadOnly = false;
                        }
                        break;
                }

            }
        }

        /// <summary>
        /// Carries the split caption list and the default names into bz. Being a struct of two
        /// array references, copying it copies only the references, not the arrays.
        /// </summary>
        struct bo
        {
            public string[] str;
            public string[] Billnames;
        }
        /// <summary>
        /// Returns the caption for slot i: the custom entry when str has one at i and it is not
        /// empty, otherwise Billnames[i]. a is taken by ref so the struct is not copied on each
        /// call, and nothing in bz writes to it. i must stay below Billnames.Length, which is ten
        /// for the only caller.
        /// </summary>
        string bz(int i, ref bo a)
        {
            // A str with fewer entries than there are slots is allowed, and positions past its end
            // use the defaults.
            if (a.str.Length > i)
            {
                // IsNullOrEmpty does not trim, so an entry of a single space is kept as a
                // blank-looking caption rather than replaced by the default.
                if (string.IsNullOrEmpty(a.str[i]))
                {
                    return a.Billnames[i];
                }
                else
                {
                    return a.str[i];
                }
            }
            else
            {
                return a.Billnames[i];
            }
        }

        /// <summary>
        /// Builds a connection string from the server, user and password combo boxes, aimed at the
        /// master catalog so the server's database list can be read. On a true result from
        /// ConnectionTest it refills comboBoxEdit1 with database names. On false it only shows an
        /// error and leaves comboBoxEdit1 as it was.
        /// </summary>
        private void simpleButton2_Click(object sender, EventArgs e)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // The builder quotes values that contain special characters, such as a semicolon in
            // the password, so they cannot split into extra connection-string keys the way plain
            // concatenation would allow.
            builder.DataSource = this.comboBoxEdit3.Text ?? string.Empty;
            builder.InitialCatalog = "master";
            builder.UserID = this.comboBoxEdit4.Text ?? string.Empty;
            builder.Password = this.comboBoxEdit5.Text ?? string.Empty;
            string conStr = builder.ConnectionString;
            if (BillingAssistant.UI.Settings.ConnectionInfo.ConnectionTest(conStr))
            {
                // The message is shown before the database list is read and filled.
                MessageDxUtil.ShowTips("连接成功,请选择发票业务对应的数据库!");
                SqlConnection cn = new SqlConnection(conStr);
                // sysdatabases is read through the master catalog set above, and each row's name
                // column becomes one combo item.
                SqlDataAdapter ad = new SqlDataAdapter("select name from sysdatabases ", cn);
                DataTable de = new DataTable("sysdatabases");
                // Fill opens the connection itself when it is closed and closes it again
                // afterwards, so reading the DataTable below needs no open connection.
                ad.Fill(de);
                DataTableReader t = de.CreateDataReader();
                // Clearing first means repeated clicks replace the list rather than appending
                // duplicate names.
                this.comboBoxEdit1.Properties.Items.Clear();
                while (t.Read())
                { this.comboBoxEdit1.Properties.Items.Add(t["name"].ToString()); }
                // cn is already closed by Fill at this point, and Close on a closed connection has
                // no effect.
                cn.Close();

            }
            else
            {
                MessageDxUtil.ShowError("连接失败!");
            }
        }
    }
}

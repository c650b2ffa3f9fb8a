/*
 * Runs the bill screen's delete and merge actions on background threads while a modal progress
 * dialog stays up on the UI thread. Each action reads the checked grid rows and applies a per-user
 * check against the ExtendField14 column, unless the user is admin or holds the matching limit.
 * Deleting a bill whose ExtendField4 names its source bills also restores those sources to Status
 * 0 and resets the duty values on their relation rows. Merging groups the checked rows by buyer
 * details, caps each group at the global merge count and hands each group to MergeFp. Both actions
 * then close the dialog and rebind the grid through BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using WHC.Framework.Commons;
using WHC.Framework.BaseUI;
using WHC.Framework.ControlUtil;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Settings;
using WHC.Pager.Entity;
using WHC.Dictionary.BLL;
using WHC.TestProject.UIDx;
using WHC.TestProject.Entity;
using GarvoDex.KP;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : GarvoDex.KP.IDelay
    {
        /// <summary>
        /// Escapes a value for a single-quoted SQL literal: null gives an empty string and each
        /// single quote is doubled, so it's becomes it''s.
        /// </summary>
        private static string SqlValue(object value)
        {
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Worker-thread body of the delete button, started by toolStripButton5_Click.
        /// </summary>
        private void ThreadDelFun()
        {
            try
            {

                List<int> rows = winGridView1.GetCheckedRows();

                // With nothing checked there is no prompt and no dialog.
                if (rows.Count == 0) return;

                if (MessageDxUtil.ShowYesNoAndWarning("该操作将删除数据且删除后不能恢复，您确定是否继续？") != DialogResult.Yes)
                    return;

                // BeginInvoke queues the dialog on the UI thread and returns at once, so this
                // thread goes on while ShowDialog blocks there.
                MethodInvoker method2 = delegate
                {
                    ShowProcessBar();
                };
                this.BeginInvoke(method2);


                string ids = "";
                if(rows!=null)
                {
                    // bllsf is true only for a non-admin user without the others-delete limit;
                    // such a user may delete only rows whose ExtendField14 equals their user name.
                    bool bllsf = false;
                    if (!Portal.gc.UserName.Equals("admin"))
                    {
                        if (!Portal.gc.GetLimit(OperatorLimit.Limit_Other_OthersDel))
                            bllsf = true;
                    }

                    foreach (int hd in rows)
                    {
                        if (bllsf)
                        {
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(hd, "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限删除他人单据");
                                // Stops at the first row owned by someone else, before anything is
                                // changed in the database; the finally block still closes the
                                // dialog.
                                return;
                            }
                        }
                        string id = winGridView1.GridView1.GetRowCellDisplayText(hd, "ID");
                        // Builds a list of quoted IDs: rows with IDs 7 and 9 give "'7','9',", and
                        // after the trim the filter becomes " ID in ('7','9')".
                        ids += "'" + SqlValue(id) + "',";
                    }
                }

                ids = ids.TrimEnd(',');

                string where = string.Format(" ID in ({0})", ids);
                

                // The bills are read back from the database, so ExtendField4 comes from stored
                // values rather than from grid text.
                List<GarvoDex_BillInfo> la = BLLFactory<GarvoDex_Bill>.Instance.Find(where);
                if (la != null || la.Count() > 0)
                {
                    foreach (var GarvoDex_BillInfo in la)
                    {
                        if (GarvoDex_BillInfo == null)
                        {
                            continue;
                        }

                        // ExtendField4 holds a letter, a comma and then IDs. An empty value marks
                        // a plain bill, which the else branch deletes together with its relation
                        // rows.
                        if (!string.IsNullOrEmpty(GarvoDex_BillInfo.ExtendField4))
                        {
                            // "H," lists several source IDs. For "H,11,12", bills 11 and 12 are
                            // each restored, then this bill and its relation rows are deleted.
                            if (GarvoDex_BillInfo.ExtendField4.StartsWith("H,"))
                            {
                                string relatedIds = GarvoDex_BillInfo.ExtendField4.Substring(2);
                                string[] idss = relatedIds.Split(',');
                                for (int i = 0; i < idss.Length; i++)
                                {
                                    // A source bill is restored by setting Status 0 and Type '-'.
                                    // Its relation rows get zero duty percent and duty amount, and
                                    // their no-duty price and amount are copied from the in-duty
                                    // values.
                                    string sql = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", SqlValue(idss[i]));
                                    BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);

                                    sql = string.Format("Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{0}'", SqlValue(idss[i]));
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, sql);
                                }

                                BLLFactory<GarvoDex_Bill>.Instance.Delete(GarvoDex_BillInfo.ID);
                                BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", SqlValue(GarvoDex_BillInfo.ID)));
                            }
                            else if (GarvoDex_BillInfo.ExtendField4.StartsWith("C,"))
                            {
                                string id = GarvoDex_BillInfo.ExtendField4.Substring(2);
                                List<GarvoDex_BillInfo> lb = BLLFactory<GarvoDex_Bill>.Instance.Find(string.Format(" ExtendField4='{0}'", SqlValue(GarvoDex_BillInfo.ExtendField4)));
                                foreach (GarvoDex_BillInfo c in lb)
                                {
                                    BLLFactory<GarvoDex_Bill>.Instance.Delete(c.ID);
                                    BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", SqlValue(c.ID)));
                                }

                                string sq = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", SqlValue(id));
                                BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sq);

                                sq = string.Format("Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{0}'", SqlValue(id));
                                BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, sq);
                            }
                            else if (GarvoDex_BillInfo.ExtendField4.StartsWith("F,"))
                            {
                                string id = GarvoDex_BillInfo.ExtendField4.Substring(2);

                                List<GarvoDex_BillInfo> lb = BLLFactory<GarvoDex_Bill>.Instance.Find(string.Format(" ExtendField4='{0}'", SqlValue(GarvoDex_BillInfo.ExtendField4)));
                                foreach (GarvoDex_BillInfo c in lb)
                                {
                                    BLLFactory<GarvoDex_Bill>.Instance.Delete(c.ID);
                                    BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", SqlValue(c.ID)));
                                }

                                string sq = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", SqlValue(id));
                                BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sq);

                                sq = string.Format("Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{0}'", SqlValue(id));
                                BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, sq);
                            }
                            else if (GarvoDex_BillInfo.ExtendField4.StartsWith("S,"))
                            {
                                string id = GarvoDex_BillInfo.ExtendField4.Substring(2);

                                List<GarvoDex_BillInfo> lb = BLLFactory<GarvoDex_Bill>.Instance.Find(string.Format(" ExtendField4='{0}'", SqlValue(GarvoDex_BillInfo.ExtendField4)));
                                foreach (GarvoDex_BillInfo c in lb)
                                {
                                    BLLFactory<GarvoDex_Bill>.Instance.Delete(c.ID);
                                    BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", SqlValue(c.ID)));
                                }

                                string sq = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", SqlValue(id));
                                BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sq);

                                sq = string.Format("Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{0}'", SqlValue(id));
                                BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, sq);
                            }
                        }
                        else
                        {
                            BLLFactory<GarvoDex_Bill>.Instance.Delete(GarvoDex_BillInfo.ID);

                            string where10 = string.Format(" BillID='{0}'", SqlValue(GarvoDex_BillInfo.ID));
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(where10);
                        }

                    }
                }

                // The finally block calls closeProcessBar again, which does nothing once the field
                // has been cleared.
                MethodInvoker method3 = delegate
                {
                    closeProcessBar();
                };
                this.BeginInvoke(method3);

                MessageDxUtil.ShowTips("单据删除成功。");

                // The rebind is queued to the UI thread because this method runs on the worker
                // thread.
                MethodInvoker method = delegate
                {
                    this.BindMDData();
                };
                this.BeginInvoke(method);
            }
            catch (Exception exp)
            {
                // Any failure is logged and its message is shown as is.
                LogTextHelper.Error(exp);
                MessageDxUtil.ShowError(exp.Message);
            }
            finally
            {
                MethodInvoker method2 = delegate
                {
                    closeProcessBar();
                };
                this.BeginInvoke(method2);
            }
        }

        /// <summary>
        /// Runs the delete on a new thread, so the progress dialog can show while the database work
        /// goes on.
        /// </summary>
        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            Thread thread = new Thread(ThreadDelFun);
            thread.Start();
        }

        /// <summary>
        /// Worker-thread body of the merge button, started by toolStripButton7_Click.
        /// </summary>
        private void ThreadMgFun()
        {
            try
            {
                // The global parameters supply MaxMergeNumber, which caps rows per group, and are
                // also passed on to MergeFp.
                var bll = new PageGlobal();
                var global = bll.GetGlobalParameter();

               
                List<int> rows = winGridView1.GetCheckedRows();
                // An empty selection is reported as an error before the dialog is shown.
                if (rows.Count < 1)
                {
                    MessageDxUtil.ShowError("至少选择一张单据。");
                    return;
                }

                MethodInvoker method2 = delegate
                {
                    ShowProcessBar();
                };
                this.BeginInvoke(method2);

                Dictionary<string, List<int>> collfph = new Dictionary<string, List<int>>();

                int mn = Common.convert(global.MaxMergeNumber);

                // Same ownership check as for delete, but against the others-modify limit.
                bool bllsf = false;
                if (!Portal.gc.UserName.Equals("admin"))
                {
                    if (!Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                        bllsf = true;
                }

                foreach (int hd in rows)
                {
                    if (bllsf)
                    {
                        if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(hd, "ExtendField14")))
                        {
                            MessageDxUtil.ShowWarning("你没有权限合并他人单据");
                            return;
                        }
                    }
                    string customerName = winGridView1.GridView1.GetRowCellDisplayText(hd, "CustomerName");
                    string customerDutyNo = winGridView1.GridView1.GetRowCellDisplayText(hd, "CustomerDutyNo");
                    string customerInfo = winGridView1.GridView1.GetRowCellDisplayText(hd, "CustomerInfo");
                    string customerTelephone = winGridView1.GridView1.GetRowCellDisplayText(hd, "CustomerTelephone");
                    string customerBankName = winGridView1.GridView1.GetRowCellDisplayText(hd, "CustomerBankName");
                    string customerBank = winGridView1.GridView1.GetRowCellDisplayText(hd, "CustomerBank");
                    // Rows join one group only when all six buyer fields match as displayed text.
                    // The same name with a different bank account forms a separate group.
                    string key = customerName + "-" + customerDutyNo + "-" + customerInfo + "-" + customerTelephone + "-" + customerBankName + "-" + customerBank;
                    if (collfph.ContainsKey(key))
                    {
                        List<int> s = collfph[key];
                        // Once a group holds mn rows, further rows for that buyer are left out of
                        // the merge. With mn 3 and five checked rows for one buyer, only the first
                        // three in checked order are merged. A new key always starts with one row,
                        // even when mn is below 1.
                        if (s.Count < mn)
                        {
                            s.Add(hd);
                        }
                    }
                    else
                    {
                        List<int> s = new List<int>();
                        s.Add(hd);
                        collfph.Add(key, s);
                    }
                }

                // Groups are merged one after another; an exception in one group stops the later
                // groups and skips the rebind.
                foreach (KeyValuePair<string, List<int>> key in collfph)
                {
                    MergeFp(global, key.Key, key.Value);
                }

                MethodInvoker method3 = delegate
                {
                    closeProcessBar();
                };
                this.BeginInvoke(method3);

                MessageDxUtil.ShowTips("发票合并完成。");

                MethodInvoker method = delegate
                {
                    BindData();
                };
                this.BeginInvoke(method);
            }
            catch (Exception exp)
            {
                LogTextHelper.Error(exp);
                // The database's string-truncation message is replaced by a shorter note that the
                // data exceeds the maximum saved length; other errors show their own message.
                if (exp.Message.Contains("将截断字符串或二进制数据"))
                    MessageDxUtil.ShowError("数据字符数超过允许保存的最大值");
                else
                    MessageDxUtil.ShowError(exp.Message);
            }
            finally
            {
                MethodInvoker method2 = delegate
                {
                    closeProcessBar();
                };
                this.BeginInvoke(method2);
            }
        }

        /// <summary>
        /// Runs the merge on a new thread, just as the delete button does.
        /// </summary>
        private void toolStripButton7_Click(object sender, EventArgs e)
        {
            Thread thread = new Thread(ThreadMgFun);
            thread.Start();
        }

        /// <summary>
        /// Runs on the UI thread through BeginInvoke. myProcessBar is set before ShowDialog blocks,
        /// so closeProcessBar can find the form and close it.
        /// </summary>
        private void ShowProcessBar()
        {
            myProcessBar = new ShowBar();
            myProcessBar.StartPosition = FormStartPosition.CenterScreen;
            myProcessBar.ShowDialog();
        }

        /// <summary>
        /// Repeat calls do nothing once myProcessBar is null or disposed. Clearing the field lets
        /// the next ShowProcessBar create a fresh dialog.
        /// </summary>
        private void closeProcessBar()
        {
            if (myProcessBar != null)
            {
                if (!myProcessBar.IsDisposed)
                {
                    myProcessBar.Close();
                    myProcessBar = null;
                }
            }
        }
    }
}

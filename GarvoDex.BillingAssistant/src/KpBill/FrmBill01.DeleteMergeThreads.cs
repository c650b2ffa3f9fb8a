/*
 * Deletes or merges the bills checked in winGridView1, each on a worker thread started from a
 * toolbar button, so the UI thread stays free to run the progress dialog posted to it through
 * BeginInvoke. Deletion gathers the checked IDs and reloads those bills. Depending on the prefix
 * stored in ExtendField4, it either removes a bill outright or removes it together with its
 * sibling bills and resets the linked source bills. Merging groups the checked rows by their
 * customer columns and hands each group to MergeFp. ShowProcessBar and closeProcessBar share the
 * myProcessBar field, so only one dialog is open at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using DevExpress.XtraGrid.Columns;
using GarvoDex.BillingAssistant.UI.Settings;
using System.Threading;
using GarvoDex.BillingAssistant.UI.KpBill;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : WHC.Framework.BaseUI.BaseDock,GarvoDex.KP.IDelay
    {
        /// <summary>
        /// 删除
        /// </summary>
        private void ThreadDelFun()
        {
            // Runs on a worker thread. Every exit, including the early returns below, reaches the
            // finally block that closes the progress dialog.
            try
            {
                List<int> rows = winGridView1.GetCheckedRows();
                // With nothing checked, the method returns before asking for confirmation or
                // showing the dialog.
                if (rows.Count == 0)
                    return;
                if (MessageDxUtil.ShowYesNoAndWarning("该操作将删除数据且删除后不能恢复，您确定是否继续？") == System.Windows.Forms.DialogResult.Yes)
                {
                    MethodInvoker showBar = new MethodInvoker(ShowProcessBar);
                    BeginInvoke(showBar);
                    string ids = "";
                    if (rows != null)
                    {
                        // flag is set when a non-admin user lacks Limit_Other_OthersDel. Such a
                        // user may delete only rows whose ExtendField14 equals their user name.
                        bool flag = false;
                        if (!Portal.gc.UserName.Equals("admin"))
                        {
                            if (!Portal.gc.GetLimit(OperatorLimit.Limit_Other_OthersDel))
                                flag = true;
                        }
                        foreach (int a in rows)
                        {
                            if(flag){
                                if(!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(a,"ExtendField14")))
                                {
                                    MessageDxUtil.ShowWarning("你没有权限删除他人单据");
                                    // The first row owned by someone else aborts the whole delete
                                    // before any database change, so a mixed selection deletes
                                    // nothing.
                                    return;
                                }
                            }
                            string id = winGridView1.GridView1.GetRowCellDisplayText(a, "ID");
                            // Each ID is wrapped in quotes, with embedded quotes doubled and a
                            // trailing comma added. For example, IDs 5 and 9 give "'5','9',",
                            // which the next line trims to "'5','9'" for the clause ID in
                            // ('5','9').
                            ids += "'" + (id ?? "").Replace("'", "''") + "',";
                        }
                    }
                    ids = ids.TrimEnd(',');
                    string where = string.Format(" ID in ({0})", ids);
                    // Reloads the bills from the database, so the ExtendField4 link data comes
                    // from stored records rather than grid text.
                    List<GarvoDex_BillInfo> infos = BLLFactory<GarvoDex_Bill>.Instance.Find(where, null);
                    if (infos != null && infos.Count() > 0)
                    {
                        foreach (GarvoDex_BillInfo info in infos)
                        {
                            if (info == null)
                                continue;

                            // A non-empty ExtendField4 picks one of the branches below by its
                            // prefix. A value with none of the four prefixes leaves the bill
                            // untouched.
                            if (!string.IsNullOrEmpty(info.ExtendField4))
                            {
                                string extendField4 = info.ExtendField4.Replace("'", "''");
                                // "H," is followed by a comma list of source bill IDs. For
                                // "H,12,15", bills 12 and 15 get Status 0 and Type '-', and their
                                // relation rows lose duty and take the in-duty prices as no-duty
                                // prices. After that, this bill and its relations are deleted.
                                if (info.ExtendField4.StartsWith("H,"))
                                {
                                    string hbids = info.ExtendField4.Substring(2);
                                    string[] hbidsl = hbids.Split(',');
                                    foreach (string id in hbidsl)
                                    {
                                        string safeId = id.Replace("'", "''");
                                        string sql = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", safeId);
                                        BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, sql, null);

                                        sql = string.Format("Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{0}'", safeId);
                                        BLLFactory<GarvoDex_BillRelation>.Instance.Update(System.Data.CommandType.Text, sql, null);
                                    }
                                    BLLFactory<GarvoDex_Bill>.Instance.Delete(info.ID, null);
                                    BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", info.ID), null);
                                }
                                else if (info.ExtendField4.StartsWith("C,"))
                                {
                                    string cid = info.ExtendField4.Substring(2).Replace("'", "''");
                                    // Matches on the full escaped value, so bills tagged with the
                                    // same prefix and source ID are found together.
                                    List<GarvoDex_BillInfo> fbs = BLLFactory<GarvoDex_Bill>.Instance.Find(string.Format(" ExtendField4='{0}'", extendField4), null);
                                    foreach (GarvoDex_BillInfo fb in fbs)
                                    {
                                        BLLFactory<GarvoDex_Bill>.Instance.Delete(fb.ID, null);
                                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", fb.ID), null);
                                    }
                                    string sql = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", cid);
                                    BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, sql, null);

                                    sql = string.Format("Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{0}'", cid);
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(System.Data.CommandType.Text, sql, null);
                                }
                                else if (info.ExtendField4.StartsWith("F,"))
                                {
                                    string fid = info.ExtendField4.Substring(2).Replace("'", "''");
                                    List<GarvoDex_BillInfo> fbs = BLLFactory<GarvoDex_Bill>.Instance.Find(string.Format(" ExtendField4='{0}'", extendField4), null);
                                    foreach (GarvoDex_BillInfo fb in fbs)
                                    {
                                        BLLFactory<GarvoDex_Bill>.Instance.Delete(fb.ID, null);
                                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'",fb.ID), null);
                                    }
                                    string sql = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", fid);
                                    BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, sql, null);

                                    sql = string.Format("Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{0}'", fid);
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(System.Data.CommandType.Text, sql, null);
                                }
                                else if (info.ExtendField4.StartsWith("S,"))
                                {
                                    string sid = info.ExtendField4.Substring(2).Replace("'", "''");
                                    List<GarvoDex_BillInfo> fbs = BLLFactory<GarvoDex_Bill>.Instance.Find(string.Format(" ExtendField4='{0}'", extendField4), null);
                                    foreach (GarvoDex_BillInfo fb in fbs)
                                    {
                                        BLLFactory<GarvoDex_Bill>.Instance.Delete(fb.ID, null);
                                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", fb.ID), null);
                                    }
                                    string sql = string.Format("Update GarvoDex_Bill set Status=0,Type='-' where id='{0}'", sid);
                                    BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, sql, null);

                                    sql = string.Format("Update GarvoDex_BillRelation set DutyPercent=0,DutyNum=0,PriceNoDuty=PriceInDuty,AmountNoDuty=AmountInDuty where BillID='{0}'", sid);
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(System.Data.CommandType.Text, sql, null);
                                }
                            }
                            else
                            {
                                // A bill with no link data is deleted with its relation rows, and
                                // nothing else changes.
                                BLLFactory<GarvoDex_Bill>.Instance.Delete(info.ID, null);
                                string condition = string.Format(" BillID='{0}'", info.ID);
                                BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(condition, null);
                            }
                        }
                    }
                    // Closing here and again in finally is harmless: closeProcessBar nulls the
                    // field after the first close, so the second call does nothing.
                    MethodInvoker closeBar = new MethodInvoker(closeProcessBar);
                    BeginInvoke(closeBar);
                    MessageDxUtil.ShowTips("单据删除成功。");

                    // Rebinding through BindMDData is posted to the UI thread after the success
                    // message.
                    MethodInvoker MySearchInvoker = new MethodInvoker(BindMDData);
                    BeginInvoke(MySearchInvoker);
                }
            }
            catch (Exception e)
            {
                WHC.Framework.Commons.LogTextHelper.Error(e);
                MessageDxUtil.ShowError(e.Message);
            }
            finally
            {
                MethodInvoker closeBar = new MethodInvoker(closeProcessBar);
                BeginInvoke(closeBar);
            }
        }

        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            // Each click starts a new thread. The grid reads, message boxes and database calls in
            // ThreadDelFun therefore happen off the UI thread, while ShowProcessBar runs on it.
            Thread t = new Thread(ThreadDelFun);
            t.Start();
        }

        private void ThreadMgFun()
        {            
            try
            {
                // The global settings supply MaxMergeNumber, which caps the number of rows per
                // merged group.
                GlobalParameter parameter = new PageGlobal().GetGlobalParameter();
                List<int> rows = winGridView1.GetCheckedRows();
                if (rows.Count < 1)
                {
                    MessageDxUtil.ShowError("至少选择一张单据。");
                    return;
                }
                MethodInvoker showBar = new MethodInvoker(ShowProcessBar);
                BeginInvoke(showBar);
                Dictionary<string, List<int>> ht = new Dictionary<string, List<int>>();
                // cnt limits how many rows can join an existing group. The first row of a group is
                // always added, so with cnt 0 or 1 each group holds one row.
                int cnt = Common.convert(parameter.MaxMergeNumber);                
                // flag stays set only for a non-admin user without Limit_Other_Othersmod, who may
                // merge only their own rows.
                bool flag = true;
                if(Portal.gc.UserName.Equals("admin")){
                    flag = false;
                }
                else{
                    if(Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                        flag = false;
                }
                foreach (int a in rows)
                {
                    if(flag){
                        if(!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(a,"ExtendField14"))){
                            MessageDxUtil.ShowWarning("你没有权限合并他人单据");
                            // One row owned by someone else stops the merge before MergeFp is
                            // called for any group.
                            return;
                        }
                    }
                    string customer = winGridView1.GridView1.GetRowCellDisplayText(a, "CustomerName");
                    string duty = winGridView1.GridView1.GetRowCellDisplayText(a, "CustomerDutyNo");
                    string address = winGridView1.GridView1.GetRowCellDisplayText(a, "CustomerInfo");
                    string phone = winGridView1.GridView1.GetRowCellDisplayText(a, "CustomerTelephone");
                    string bankname = winGridView1.GridView1.GetRowCellDisplayText(a,"CustomerBankName");
                    string bankno = winGridView1.GridView1.GetRowCellDisplayText(a, "CustomerBank");

                    // Rows merge only when all six customer fields match as displayed. Joining
                    // them with "-" builds the key, e.g. "A-123-X-555-B-99".
                    string data = customer + "-" + duty + "-" + address + "-" + phone + "-" + bankname + "-" + bankno;
                    if(ht.ContainsKey(data))
                    {
                        List<int> list = ht[data];
                        // Once a group holds cnt rows, further rows with the same key are skipped
                        // rather than starting a new group. With cnt 3 and five matching rows,
                        // only the first three are passed on.
                        if (list.Count < cnt)
                        {
                            list.Add(a);
                        }
                    }
                    else
                    {
                        List<int> list = new List<int>();
                        list.Add(a);
                        ht.Add(data, list);
                    }
                }
                foreach (KeyValuePair<string, List<int>> kv in ht)
                {
                    // Each group, including a group of a single row, goes to MergeFp with its key
                    // text and its row handles.
                    MergeFp(parameter, kv.Key, kv.Value);
                }

                MethodInvoker closeBar = new MethodInvoker(closeProcessBar);
                BeginInvoke(closeBar);
                MessageDxUtil.ShowTips("发票合并完成。");

                MethodInvoker MySearchInvoker = new MethodInvoker(BindData);
                BeginInvoke(MySearchInvoker);
            }
            catch (Exception e)
            {
                WHC.Framework.Commons.LogTextHelper.Error(e);
                // A database error about truncated string data is shown as a message saying the
                // data exceeds the allowed length. Other errors show their own text.
                if (e.Message.Contains("将截断字符串或二进制数据"))
                    MessageDxUtil.ShowError("数据字符数超过允许保存的最大值");
                else
                    MessageDxUtil.ShowError(e.Message);
            }
            finally
            {
                MethodInvoker closeBar = new MethodInvoker(closeProcessBar);
                BeginInvoke(closeBar);
            }
        }

        private void toolStripButton7_Click(object sender, EventArgs e)
        {
            // Same threading as the delete button, running ThreadMgFun.
            Thread t = new Thread(ThreadMgFun);
            t.Start();
        }

        /// <summary>
        /// Invoked through BeginInvoke, so it runs on the UI thread. ShowDialog blocks this
        /// callback until the dialog closes, while its modal loop still processes later posted
        /// calls such as closeProcessBar.
        /// </summary>
        private void ShowProcessBar()
        {
            // A new dialog is created only when none is open. The field refers to the open one.
            if (myProcessBar != null && !myProcessBar.IsDisposed)
                return;
            myProcessBar = new ShowBar();
            myProcessBar.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            // Disposal after ShowDialog returns leaves IsDisposed true, so the next call creates a
            // fresh dialog.
            using (var bar = myProcessBar)
                bar.ShowDialog();
        }

        /// <summary>
        /// Closing ends the modal ShowDialog in ShowProcessBar. Clearing the field makes repeated
        /// calls do nothing, as well as calls made when no dialog was opened.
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

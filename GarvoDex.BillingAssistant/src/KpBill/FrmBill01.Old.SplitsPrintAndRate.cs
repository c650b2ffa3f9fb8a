/*
 * Runs the bill grid's menu and toolbar actions: three ways of splitting one sales bill into new
 * bills, four print buttons, and a tax recalculation for checked bills. Each split takes one bill
 * from winGridView1 and checks that the user owns it or has the right to change others' bills. It
 * then copies the header onto new bills and re-inserts the chosen detail rows under fresh IDs,
 * pointing at the new bill. Each new bill stores its totals and a back-link, and the source bill
 * gets Status 100 before BindData reloads the grid. The recalculation writes a configured rate
 * into every checked bill and then recomputes the untaxed amounts.
 */
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.ExtendControl;
using GarvoDex.BillingAssistant.UI.Query;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.KP;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using WHC.Framework.BaseUIDx;
using WHC.Framework.BaseUIDx.Forms;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : BaseDock,IDelay
    {


        /// <summary>
        /// 按所选明细拆分
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 按所选明细拆分ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Any exception from the lookups or inserts is logged and shown. Rows inserted before
            // the failure stay in place, and the original bill keeps its status because its update
            // runs last.
            try
            {
                // Without saved system parameters no split is allowed.
                GlobalParameter g = new PageGlobal().GetGlobalParameter();
                if (g == null)
                {
                    BaseUI.MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                // Checked rows take priority. If none are checked, the first highlighted row
                // stands in, and with nothing highlighted the handler returns without a message.
                List<int> checklist = winGridView1.GetCheckedRows();
                if (checklist.Count == 0)
                {
                    int[] index = this.winGridView1.gridView1.GetSelectedRows();
                    if (index.Length > 0)
                    {
                        int row = index[0];
                        checklist.Add(row);
                    }
                    else
                    {
                        return;
                    }
                }
                // One split run works on exactly one source bill.
                if (checklist.Count > 1)
                {
                    BaseUI.MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                    return;
                }
                // The check applies only to users other than admin who lack Limit_Other_Othersmod.
                // For them, the bill's ExtendField14, which each split sets to the creating user,
                // must equal their user name.
                bool hascheck = (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod));
                if (hascheck)
                {
                    if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(checklist[0], "ExtendField14")))
                    {
                        BaseUI.MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                        return;
                    }
                }
                // The detail lines come from winGridView2, the detail grid. They mark which lines
                // go to the first new bill.
                List<int> detailchecklist = winGridView2.GetCheckedRows();
                if (detailchecklist.Count == 0)
                {
                    BaseUI.MessageDxUtil.ShowError("请先选择拆分的发票明细");
                    return;
                }

                // The chosen detail IDs are joined into a quoted, comma-separated list for the IN
                // clauses below. For example, IDs a1 and b2 give 'a1','b2' once the trailing comma
                // is trimmed.
                string detailchecid = "";//选择的单据详细列表id
                string BillInfoId = "";//需拆分单据的id
                GarvoDex_BillInfo bl = new GarvoDex_BillInfo();
                if (detailchecklist != null)
                {
                    foreach (int item in detailchecklist)
                    {
                        BillInfoId = winGridView2.GridView1.GetRowCellDisplayText(item, "BillID");
                        // The source bill is looked up from the BillID of each checked detail row.
                        // After the loop, BillInfoId and bl hold the values from the last row.
                        bl = BLLFactory<GarvoDex_Bill>.Instance.FindByID(BillInfoId);
                        string dId = winGridView2.GridView1.GetRowCellDisplayText(item, "ID");
                        // Single quotes are doubled so that each ID stays inside its quoted SQL
                        // literal.
                        detailchecid += "'" + dId.Replace("'", "''") + "',";
                    }
                }
                detailchecid = detailchecid.TrimEnd(',');
                // The two filters partition the bill's lines: the first keeps the chosen IDs and
                // the second keeps everything else. Both are read before any insert, so the new
                // copies cannot show up in either list.
                string fileter = string.Format(" BillID ='{0}' and  ID in ({1})", BillInfoId.Replace("'", "''"), detailchecid);
                string fileter2 = string.Format(" BillID ='{0}' and  ID  not in ({1})", BillInfoId.Replace("'", "''"), detailchecid);
                List<GarvoDex_BillRelationInfo> list = BLLFactory<GarvoDex_BillRelation>.Instance.Find(fileter, null);
                List<GarvoDex_BillRelationInfo> listother = BLLFactory<GarvoDex_BillRelation>.Instance.Find(fileter2, null);

                // Pass 1 builds the bill for the chosen lines and pass 2 the bill for the rest. If
                // every line was chosen, the second bill is still inserted with no lines and
                // totals of "0".
                for (int k = 1; k <= 2; k++)
                {
                    GarvoDex_BillInfo model = new GarvoDex_BillInfo();
                    model.ID = GenerateId();
                    // The sale number is not zero-padded here. SaleNo S9 gives C-S9-M1 and
                    // C-S9-M2, whereas the split by rate gives -M01.
                    model.SaleNo = "C-" + bl.SaleNo + "-M" + k;
                    model.Status = bl.Status;
                    model.Type = bl.Type;
                    model.BtypeId = bl.BtypeId;
                    model.CustomerName = bl.CustomerName;
                    model.CustomerDutyNo = bl.CustomerDutyNo;
                    model.CustomerInfo = bl.CustomerInfo;
                    model.CustomerTelephone = bl.CustomerTelephone;
                    model.CustomerBankName = bl.CustomerBankName;
                    model.CustomerBank = bl.CustomerBank;
                    model.Payee = bl.Payee;
                    model.Reviewer = bl.Reviewer;
                    model.ExtendField1 =bl.ExtendField1;
                    model.CreateTime = DateTime.Now;
                    // The quantity and tax-inclusive amount of the copied lines are totalled. For
                    // example, lines of 2 and 3 units at 100 and 50 give num 5 and sum 150.
                    decimal num = 0;
                    decimal sum = 0;
                    if (k == 1)
                    {
                        foreach (GarvoDex_BillRelationInfo item in list)
                        {
                            num += item.ProductNum;
                            sum += item.AmountInDuty;
                            // Each line object gets a new ID and the new bill's ID before it is
                            // inserted, so it goes in as a new row. The original line rows stay
                            // under the source bill.
                            item.ID = GenerateId();
                            item.BillID = model.ID;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(item);
                        }
                    }
                    else {
                        foreach (GarvoDex_BillRelationInfo item in listother)
                        {
                            num += item.ProductNum;
                            sum += item.AmountInDuty;
                            item.ID = GenerateId();
                            item.BillID = model.ID;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(item);
                        }
                    }

                    // The totals are stored as text in ExtendField2 (quantity) and ExtendField3
                    // (tax-inclusive amount).
                    model.ExtendField2 = num.ToString();
                    model.ExtendField3 = sum.ToString();
                    // "C," followed by the source bill ID records which bill this one was split
                    // from.
                    model.ExtendField4 = "C," + BillInfoId;
                    model.ExtendField5 = bl.ExtendField5;
                    model.ExtendField9 =bl.ExtendField9;
                    model.ExtendField10 = bl.ExtendField10;
                    // The splitting user becomes the owner, and the permission check compares
                    // against this field.
                    model.ExtendField14 = Portal.gc.UserName;
                    BLLFactory<GarvoDex_Bill>.Instance.Insert(model);

                }
                // Marking the source bill is the last step, after all new bills and lines are
                // inserted.
                string sql1 = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", BillInfoId.Replace("'", "''"));
                BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, sql1);
                BaseUI.MessageDxUtil.ShowTips("发票拆分成功。");
                // The grid is reloaded so that the new bills and the changed source status appear.
                BindData();
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }
        /// <summary>
        /// 按税率拆分订单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 按税率拆分订单ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The split by rate opens with the same parameter, selection, single-bill and
                // ownership checks as the split by chosen lines.
                GlobalParameter g = new PageGlobal().GetGlobalParameter();
                if (g == null)
                {
                    BaseUI.MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                List<int> checklist = winGridView1.GetCheckedRows();
                if (checklist.Count == 0)
                {
                    int[] index = this.winGridView1.gridView1.GetSelectedRows();
                    if (index.Length > 0)
                    {
                        int row = index[0];
                        checklist.Add(row);
                    }
                    else {
                        return;
                    }
                }
                if (checklist.Count > 1)
                {
                    BaseUI.MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                    return;
                }
                bool hascheck = (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod));
                if (hascheck)
                {
                    if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(checklist[0], "ExtendField14")))
                    {
                        BaseUI.MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                        return;
                    }
                }
                // The loop runs at most once, because of the single-row check above.
                foreach (int row in checklist)
                {
                    string id = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");
                    GarvoDex_BillInfo bl = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);
                    string filer = string.Format(" BillID='{0}'", id.Replace("'", "''"));
                    List<GarvoDex_BillRelationInfo> list = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filer, null);
                    // The distinct duty percentages are taken in ascending order, so the lowest
                    // rate always gets suffix 01. For example, lines at 13, 6 and 13 give the list
                    // [6, 13].
                    List<int> distDutylist = list.Select(o => o.DutyPercent).OrderBy(o => o).Distinct().ToList();
                    string ss = "";
                    int kk = 0;
                    // The counter is padded to two digits below 10. Rates 6 and 13 become
                    // C-<SaleNo>-M01 and C-<SaleNo>-M02, and a tenth rate gives M10.
                    foreach (int item in distDutylist)
                    {
                        kk++;
                        if (kk < 10)
                            ss = "0" + kk.ToString();
                        else
                            ss = kk.ToString();
                        // Every line with this exact DutyPercent goes to the same new bill. A bill
                        // with a single rate still produces one new bill holding all of its lines.
                        List<GarvoDex_BillRelationInfo> rate = list.Where(o => o.DutyPercent == item).ToList();
                        GarvoDex_BillInfo model = new GarvoDex_BillInfo();
                        model.ID = GenerateId();
                        model.SaleNo = "C-" + bl.SaleNo + "-M" +ss.ToString();
                        model.Status = bl.Status;
                        model.Type = bl.Type;
                        model.BtypeId = bl.BtypeId;
                        model.CustomerName = bl.CustomerName;
                        model.CustomerDutyNo = bl.CustomerDutyNo;
                        model.CustomerInfo = bl.CustomerInfo;
                        model.CustomerTelephone = bl.CustomerTelephone;
                        model.CustomerBankName = bl.CustomerBankName;
                        model.CustomerBank = bl.CustomerBank;
                        model.Payee = bl.Payee;
                        model.Reviewer = bl.Reviewer;
                        model.ExtendField1 =bl.ExtendField1;
                        model.CreateTime = DateTime.Now;
                        decimal num = 0;
                        decimal sum = 0;
                        // The same new-ID and insert steps as in the other splits apply here, so
                        // the source lines stay in place.
                        foreach (GarvoDex_BillRelationInfo rateitem in rate)
                        {
                            
                            num += rateitem.ProductNum;
                            sum += rateitem.AmountInDuty;
                            rateitem.ID = GenerateId();
                            rateitem.BillID = model.ID;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(rateitem);
                        }
                        model.ExtendField2 = num.ToString();
                        model.ExtendField3 = sum.ToString();
                        model.ExtendField4 = "C," + id;
                        model.ExtendField5 = bl.ExtendField5;
                        model.ExtendField9 = bl.ExtendField9;
                        model.ExtendField10 = bl.ExtendField10;
                        model.ExtendField14 = Portal.gc.UserName;
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(model);
                    }
                    // The source bill is marked only after one new bill exists for each rate.
                    string sql1 = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", id.Replace("'", "''"));
                    BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, sql1);
                }

                // The success message shows even when the bill had no lines. In that case no new
                // bill was created, but the source was still marked with Status 100.
                BaseUI.MessageDxUtil.ShowTips("发票拆分成功。");
                BindData();
              
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        private void 按成品油拆分ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // hadsplit records whether any bill was actually split, so that the success message is
            // shown only then.
            bool hadsplit = false;
            try
            {
                GlobalParameter g = new PageGlobal().GetGlobalParameter();
                if (g == null)
                {
                    BaseUI.MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                List<int> checklist = winGridView1.GetCheckedRows();
                if (checklist.Count == 0)
                {
                    int[] index = this.winGridView1.gridView1.GetSelectedRows();
                    if (index.Length > 0)
                    {
                        int row = index[0];
                        checklist.Add(row);
                    }
                    else
                    {
                        return;
                    }
                }
                if (checklist.Count > 1)
                {
                    BaseUI.MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                    return;
                }
                bool hascheck = (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod));
                if (hascheck)
                {
                    if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(checklist[0], "ExtendField14")))
                    {
                        BaseUI.MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                        return;
                    }
                }
                foreach (int row in checklist)
                {
                    string id = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");
                    GarvoDex_BillInfo mobel = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);
                    string filer = string.Format(" BillID='{0}'", id.Replace("'", "''"));
                    List<GarvoDex_BillRelationInfo> list = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filer, null);
                    // ExtendField8 equal to "1" is the flag that puts a line in the refined-oil
                    // group.
                    List<GarvoDex_BillRelationInfo> CPYList = list.Where(o => o.ExtendField8 == "1").ToList();
                    // A split happens only for a mix of flagged and unflagged lines. If all lines
                    // or no lines are flagged, nothing is written and no message appears. For
                    // example, 5 lines with 2 flagged give M01 with 2 lines and M02 with 3.
                    if (CPYList.Any() && CPYList.Count != list.Count)
                    {
                        List<GarvoDex_BillRelationInfo> list1 = CPYList;
                        //创建新拆分的成品油单据
                        GarvoDex_BillInfo model = new GarvoDex_BillInfo();
                        model.ID = GenerateId();
                        // The flagged lines always go to M01 and the remaining lines to M02.
                        model.SaleNo = "C-" + mobel.SaleNo + "-M01";
                        model.Status = mobel.Status;
                        model.Type = mobel.Type;
                        model.BtypeId = mobel.BtypeId;
                        model.CustomerName = mobel.CustomerName;
                        model.CustomerDutyNo = mobel.CustomerDutyNo;
                        model.CustomerInfo = mobel.CustomerInfo;
                        model.CustomerTelephone = mobel.CustomerTelephone;
                        model.CustomerBankName = mobel.CustomerBankName;
                        model.CustomerBank = mobel.CustomerBank;
                        model.Payee = mobel.Payee;
                        model.Reviewer = mobel.Reviewer;
                        model.ExtendField1 = mobel.ExtendField1;
                        model.CreateTime = DateTime.Now;
                        model.ExtendField9 = mobel.ExtendField9;
                        model.ExtendField10 = mobel.ExtendField10;

                        decimal num = 0;
                        decimal sum = 0;
                        foreach (GarvoDex_BillRelationInfo item in list1)
                        {
                            num += item.ProductNum;
                            sum += item.AmountInDuty;
                            // The IDs are reassigned here before listothers is built. The
                            // exclusion below still works because CPYList holds the same objects
                            // as list, so both see the new IDs.
                            item.ID = GenerateId();
                            item.BillID = model.ID;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(item);
                        }
                        model.ExtendField2 = num.ToString();
                        model.ExtendField3 = sum.ToString();
                        model.ExtendField4 = "C," + id;
                        model.ExtendField5 = mobel.ExtendField5;
                        model.ExtendField14 = Portal.gc.UserName;
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(model);
                        //创建新拆分的正常商品
                        List<GarvoDex_BillRelationInfo> listothers = list.Where(o => !CPYList.Select(o1 => o1.ID).Contains(o.ID)).ToList();
                        GarvoDex_BillInfo model2 = new GarvoDex_BillInfo();
                        model2.ID = GenerateId();
                        model2.SaleNo = "C-" + mobel.SaleNo + "-M02";
                        model2.Status = mobel.Status;
                        model2.Type = mobel.Type;
                        model2.BtypeId = mobel.BtypeId;
                        model2.CustomerName = mobel.CustomerName;
                        model2.CustomerDutyNo = mobel.CustomerDutyNo;
                        model2.CustomerInfo = mobel.CustomerInfo;
                        model2.CustomerTelephone = mobel.CustomerTelephone;
                        model2.CustomerBankName = mobel.CustomerBankName;
                        model2.CustomerBank = mobel.CustomerBank;
                        model2.Payee = mobel.Payee;
                        model2.Reviewer = mobel.Reviewer;
                        model2.ExtendField1 = mobel.ExtendField1;
                        model2.CreateTime = DateTime.Now;
                        model2.ExtendField9 = mobel.ExtendField9;
                        model2.ExtendField10 = mobel.ExtendField10;

                        decimal num1 = 0;
                        decimal sum1 = 0;
                        foreach (GarvoDex_BillRelationInfo item in listothers)
                        {
                            num1 += item.ProductNum;
                            sum1 += item.AmountInDuty;
                            item.ID = GenerateId();
                            item.BillID = model2.ID;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(item);
                        }
                        model2.ExtendField2 = num1.ToString();
                        model2.ExtendField3 = sum1.ToString();
                        model2.ExtendField4 = "C," + id;
                        model2.ExtendField5 = mobel.ExtendField5;
                        model2.ExtendField14 = Portal.gc.UserName;
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(model2);
                        // The source is marked only after both new bills are inserted.
                        string sql1 = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", id.Replace("'", "''"));
                        BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, sql1);
                        hadsplit = true;
                    }
                }
                if (hadsplit)
                {
                    BaseUI.MessageDxUtil.ShowTips("发票拆分成功。");
                }
                
                // The grid is reloaded whether or not a split took place.
                BindData();

            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }


        #region 按钮事件
        /// 按钮事件

        //专票发票发票打印
        private void toolStripButton11_Click(object sender, EventArgs e)
        {
            // The four print buttons share PrintInvoiceByControl and differ only in its two
            // arguments. The first is 0 for the invoice and 2 for the item list, and the second is
            // true for special invoices and false for ordinary ones.
            PrintInvoiceByControl(0, true);
        }
        //专票清单打印
        private void toolStripButton12_Click(object sender, EventArgs e)
        {
            PrintInvoiceByControl(2, true);
        }
        //普票发票打印
        private void toolStripButton9_Click(object sender, EventArgs e)
        {
            // Holding Ctrl while clicking this button saves the tax-device settings instead of
            // printing.
            if (ModifierKeys == Keys.Control)
            {
                GlobalParameter g = new PageGlobal().GetGlobalParameter();
                // SystemType decides which parameter class is read and saved back. The first
                // marker uses its own class, and every other case uses BaiWangParameter.
                if (g.SystemType.Contains("航天"))
                {


                    KPControl.SysSetParameter.AisinoParameter KPinfoHT = globalSetting.GetParamete<KPControl.SysSetParameter.AisinoParameter>();
                    globalSetting.SaveSettings<KPControl.SysSetParameter.AisinoParameter>(KPinfoHT);
                }
                else if (g.SystemType.Contains("百旺")) {
                    // The second marker saves BaiWangParameter under the key "BW".
                    KPControl.SysSetParameter.BaiWangParameter KPinfoBW = globalSetting.GetParamete<KPControl.SysSetParameter.BaiWangParameter>();
                    globalSetting.SaveSettings<KPControl.SysSetParameter.BaiWangParameter>(KPinfoBW,"BW");
                }
                else
                {
                    // Any other system type uses the same class but saves under the key "UK".
                    KPControl.SysSetParameter.BaiWangParameter KPinfoBW = globalSetting.GetParamete<KPControl.SysSetParameter.BaiWangParameter>();
                    globalSetting.SaveSettings<KPControl.SysSetParameter.BaiWangParameter>(KPinfoBW, "UK");
                }

            }
            else {
                
                PrintInvoiceByControl(0, false);
            }
        }
        //普票清单打印
        private void toolStripButton10_Click(object sender, EventArgs e)
        {
            PrintInvoiceByControl(2, false);
        }
        //专票调整
        private void 专票调整ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Argument 1 selects the special-invoice rate from the system parameters.
            changeBillRate(1);
        }

        //普票调整
        private void 普票调整ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Argument 0 selects the ordinary-invoice rate.
            changeBillRate(0);
        }

        //调整税率方法
        private void changeBillRate(int btype)
        {
            // With no system parameters only an error is shown and nothing changes.
            GlobalParameter g = new PageGlobal().GetGlobalParameter();
            if (g == null)
            {
                BaseUI.MessageDxUtil.ShowError("请先设置系统参数。");
            }
            else
            {
                int rate = 0;
                
                // Cases 0 and 2 both use PlainInvoiceDuty and case 1 uses TaxInvoiceDuty. Each
                // value passes through Common.convert to become an int.
                switch (btype)
                {
                    case 0:
                        rate = Common.convert(g.PlainInvoiceDuty);
                        break;
                    case 1:
                        rate = Common.convert(g.TaxInvoiceDuty);
                        break;
                    case 2:
                        rate = Common.convert(g.PlainInvoiceDuty);
                        break;
                    default:
                        // Any other btype falls back to a fixed 17. Both callers pass only 0 or 1.
                        rate = 17;
                        break;
                }
                // Unlike the splits, this needs checked rows and does not fall back to the
                // highlighted row. Any number of bills may be adjusted in one run.
                List<int> checklist = winGridView1.GetCheckedRows();
                if (checklist.Count < 1)
                {
                    BaseUI.MessageDxUtil.ShowError("至少选择一张单据。");
                }
                else {
                    foreach (int row in checklist)
                    {
                        string BillInfoId = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");
                        // The rate is handed to UpdateBillRelationInfoRate first. The detail rows
                        // are read afterwards, in SortV order, so the recalculation sees the rows
                        // as that call left them.
                        UpdateBillRelationInfoRate(BillInfoId, rate);
                        string filter = string.Format(" BillID='{0}'", BillInfoId.Replace("'", "''"));
                        string orderBy = "order by SortV asc";
                        List<GarvoDex_BillRelationInfo> BillDetailInfoList = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filter, orderBy);
                        foreach (GarvoDex_BillRelationInfo item in BillDetailInfoList)
                        {
                            //含税总价
                            decimal amountDuty = item.AmountInDuty;
                            // The tax is rounded to 2 places away from zero before the derived
                            // amounts, so untaxed plus tax equals the tax-inclusive total exactly.
                            // For example, 113.00 with tax 13.004 gives tax 13.00, untaxed 100.00
                            // and, over 4 units, an untaxed price of 25.
                            item.DutyNum = Math.Round(item.DutyNum, 2, MidpointRounding.AwayFromZero);
                            //不含税金额 = 含税总价 - 税额
                            item.AmountNoDuty = amountDuty - item.DutyNum;
                            //不含税单价 = 不含税金额 / 数量
                            if (item.ProductNum != 0)
                                item.PriceNoDuty = item.AmountNoDuty / item.ProductNum;

                            // Each detail row is written back under its own ID, so nothing is
                            // re-inserted.
                            BLLFactory<GarvoDex_BillRelation>.Instance.Update(item, item.ID);
                        }

                    }
                    // The grid reloads once, after every checked bill has been processed.
                    BindData();
                }
                
            }
        }
        #endregion

    }
}

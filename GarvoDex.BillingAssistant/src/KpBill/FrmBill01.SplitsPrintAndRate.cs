/*
 * These form handlers work on bills chosen in winGridView1. They split one bill into new bills,
 * either one per distinct tax rate among its detail rows or into a group whose ExtendField8 is "1"
 * and a group of the rest, or they hand the bill to a split dialog. They can also reset the tax
 * rate of the detail rows on checked bills and recompute tax, net amount and net price. The
 * remaining buttons call PrintInvoiceByControl with a mode number and a flag. The two automatic
 * splits follow the same order: insert copies of the detail rows under a new bill ID, insert the
 * new bill header, and only then set Status to 100 on the source bill. Each handler ends by
 * reloading the grid through BindData.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraLayout;
using KPControl;
using SysSetParameter = KPControl.SysSetParameter;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.KP;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using Updater.Core;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using System.Net.NetworkInformation;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : BaseDock, IDelay
    {
        #region 操作

        /// <summary>
        /// Splits the chosen bill by DutyPercent. Each distinct rate gets its own new bill, which
        /// holds every detail row with that rate. Bills are numbered in ascending rate order.
        /// </summary>
        private void 按税率拆分订单ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The parameters are only checked for null here. None of them is read later in
                // this handler.
                GlobalParameter par = new PageGlobal().GetGlobalParameter();
                if (par == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                // Checked rows take priority. If none are checked, only the first selected row is
                // used. If nothing is selected either, the handler returns without a message.
                List<int> selRows = winGridView1.GetCheckedRows();
                if (selRows.Count == 0)
                {
                    if (winGridView1.gridView1.GetSelectedRows().Length > 0)
                    {
                        int row = winGridView1.gridView1.GetSelectedRows()[0];
                        selRows.Add(row);
                    }
                    else
                    {
                        return;
                    }
                }
                // This can only be more than one when several rows are checked. Splitting is
                // limited to exactly one bill.
                if (selRows.Count != 1)
                {
                    MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                    return;
                }
                //如果管理员操作 拆分他人单据 需要单据权限
                bool iscaozuo = !Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod);
                // The ownership test runs only for a user who is not "admin" and lacks
                // Limit_Other_Othersmod. That user must match the row's ExtendField14, which the
                // splits below set to the user who made the new bill.
                if (iscaozuo)
                {
                    if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(selRows[0], "ExtendField14")))
                    {
                        MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                        return;
                    }
                }
                foreach (var row in selRows)
                {
                    string billId = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");
                    // The source header is read from the database by ID. Its customer, bank, payee
                    // and extend fields are copied to every new bill.
                    GarvoDex_BillInfo oldBill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(billId);
                    //拆分单据.
 
                    string blwhere = string.Format(" BillID='{0}'", (billId ?? "").Replace("'", "''"));
                    // Single quotes in the ID are doubled before it goes into the filter, so the
                    // quoted literal stays closed.
                    List<GarvoDex_BillRelationInfo> oldBillRelatList = BLLFactory<GarvoDex_BillRelation>.Instance.Find(blwhere);
                    // Sorting before Distinct yields each rate once in ascending order. For
                    // example, detail rates 13, 6, 13 and 9 give [6, 9, 13], so the 6% rows become
                    // M01, 9% M02 and 13% M03.
                    List<int> oldrates = oldBillRelatList.Select(o => o.DutyPercent).OrderBy(o => o).Distinct().ToList();
                    string num = "";
                    int i = 0;
                    foreach (int rate in oldrates)
                    {
                        // The counter is padded to two digits. i = 1 gives "01" and i = 10 gives
                        // "10"; a hundredth rate would give three digits.
                        i++;
                        if (i < 10)
                            num = "0" + i.ToString();
                        else
                            num = i.ToString();
                        List<GarvoDex_BillRelationInfo> templist = oldBillRelatList.Where(o => o.DutyPercent == rate).ToList();

                        #region 生成新单据

                        GarvoDex_BillInfo info2 = new GarvoDex_BillInfo();
                        info2.ID = GenerateId();
                        // For example, the second rate of a bill with SaleNo S100 gets
                        // "C-S100-M02". The "C-" prefix and the "-M" suffix mark a bill made by a
                        // split.
                        info2.SaleNo = "C-" + oldBill.SaleNo+"-M"+num;
                        info2.Status = oldBill.Status;
                        info2.Type = oldBill.Type;
                        info2.BtypeId = oldBill.BtypeId;
                        info2.CustomerName = oldBill.CustomerName;
                        info2.CustomerDutyNo = oldBill.CustomerDutyNo;
                        info2.CustomerInfo = oldBill.CustomerInfo;
                        info2.CustomerTelephone = oldBill.CustomerTelephone;
                        info2.CustomerBankName = oldBill.CustomerBankName;
                        info2.CustomerBank = oldBill.CustomerBank;
                        info2.Payee = oldBill.Payee;
                        info2.Reviewer = oldBill.Reviewer;
                        info2.ExtendField1 = oldBill.ExtendField1;
                        // CreateTime is the moment of the split, not the source bill's time.
                        info2.CreateTime = DateTime.Now;
                        decimal productNum = 0;
                        decimal amountInDuty = 0;
                        // The rows are the objects loaded from the source bill. Giving each a new
                        // ID and the new BillID and then inserting it adds a copy under the new
                        // bill. No update or delete is issued here for the source rows.
                        foreach (var oldbillrelat in templist)
                        {
                            productNum += oldbillrelat.ProductNum;
                            amountInDuty += oldbillrelat.AmountInDuty;
                            // A fresh ID is needed before Insert, or the copy would carry the same
                            // ID as the source row it came from.
                            oldbillrelat.ID = GenerateId();
                            oldbillrelat.BillID = info2.ID;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(oldbillrelat);
                        }
                        // The totals are kept as decimal strings. For example, rows of 2 and 3
                        // units at 50.00 and 63.00 give ExtendField2 "5" and ExtendField3
                        // "113.00".
                        info2.ExtendField2 = productNum.ToString();
                        info2.ExtendField3 = amountInDuty.ToString();
                        // ExtendField4 links each new bill back to the ID of the bill it was split
                        // from.
                        info2.ExtendField4 = "C," + billId;
                        info2.ExtendField5 = oldBill.ExtendField5;
                        info2.ExtendField9 = oldBill.ExtendField9;
                        info2.ExtendField10 = oldBill.ExtendField10;
                        // The user who split the bill becomes the owner checked by the permission
                        // test above.
                        info2.ExtendField14 = Portal.gc.UserName;
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(info2);

                        #endregion
                    }
                    //修改原单据状态.
                    string sql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (billId ?? "").Replace("'", "''"));
                    // This runs once all rates have been processed. It also runs when the source
                    // bill has no detail rows, which leaves Status 100 and no new bill. A bill
                    // with a single rate gets one copy before it is marked.
                    BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);

                }
                MessageDxUtil.ShowTips("发票拆分成功。");
                // The grid is reloaded so that the new C- bills and the changed source status
                // appear.
                BindData();
            }
            catch (Exception ex)
            {
                // Work saved before the exception stays in the database. The handler only logs the
                // exception and shows its message.
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Six print buttons differ only in their arguments. 11 and 12 pass modes 0 and 2 with
        /// true; 9 and 10 pass 0 and 2 with false; 14 and 15 pass 1 with false and true.
        /// </summary>
        private void toolStripButton11_Click(object sender, EventArgs e)
        {
            PrintInvoiceByControl(0, true);
        }

        private void toolStripButton12_Click(object sender, EventArgs e)
        {

            PrintInvoiceByControl(2, true);
        }

        private void toolStripButton9_Click(object sender, EventArgs e)
        {
            // Control held alone saves the tax-system settings instead of printing; Control with
            // Shift or Alt does not match and prints.
            if (ModifierKeys == Keys.Control)
            {
                GlobalParameter glo = new PageGlobal().GetGlobalParameter();
                // The settings type and key follow SystemType. A value containing "航天" saves
                // AisinoParameter with a null key, "百旺" saves BaiWangParameter under "BW", and
                // anything else saves BaiWangParameter under "UK".
                if (glo.SystemType.Contains("航天"))
                {
                    var tempTaxPara = globalSetting.GetParamete<SysSetParameter.AisinoParameter>();
                    globalSetting.SaveSettings(tempTaxPara, null);
                }
                else if (glo.SystemType.Contains("百旺"))
                {
                    var tempTaxPara = globalSetting.GetParamete<SysSetParameter.BaiWangParameter>();
                    globalSetting.SaveSettings(tempTaxPara, "BW");
                }
                else
                {
                    var tempTaxPara = globalSetting.GetParamete<SysSetParameter.BaiWangParameter>();
                    globalSetting.SaveSettings(tempTaxPara, "UK");
                }
            }
            else
                PrintInvoiceByControl(0, false);
        }

        private void toolStripButton10_Click(object sender, EventArgs e)
        {
            PrintInvoiceByControl(2, false);
        }
  
        /// <summary>
        /// Resets the tax rate of every detail row on the checked bills, then rewrites tax, net
        /// amount and net price for each row. btype 0 and 2 read PlainInvoiceDuty, 1 reads
        /// TaxInvoiceDuty, and any other value uses 17.
        /// </summary>
        private void changeBillRate(int btype)
        {
            GlobalParameter par = new PageGlobal().GetGlobalParameter();
            if (par == null)
            {
                MessageDxUtil.ShowError("请先设置系统参数。");
                return;
            }
            int outputTaxRate = 0;
            switch (btype)
            {
                case 0:
                    // Common.convert turns the configured duty into the int rate handed to
                    // UpdateBillRelationInfoRate.
                    outputTaxRate = Common.convert(par.PlainInvoiceDuty);
                    break;
                case 1:
                    outputTaxRate = Common.convert(par.TaxInvoiceDuty);
                    break;
                case 2:
                    outputTaxRate = Common.convert(par.PlainInvoiceDuty);
                    break;
                default:
                    outputTaxRate = 17;
                    break;
            }
            List<int> selRows = winGridView1.GetCheckedRows();
            // Unlike the split handlers, this has no fallback to a selected row. Only checked rows
            // are used, and at least one must be checked.
            if (selRows.Count < 1)
            {
                MessageDxUtil.ShowError("至少选择一张单据。");
                return;
            }
            foreach (var row in selRows)
            {
                string billId = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");
                // This runs before the rows are reloaded below, so the recalculation reads
                // whatever UpdateBillRelationInfoRate wrote.
                UpdateBillRelationInfoRate(billId, outputTaxRate);
                #region   重新计算 计算不含税单价
                //重新计算 计算不含税单价
                string whereBr = string.Format(" BillID='{0}'", (billId ?? "").Replace("'", "''"));
                string orderbyBr = "order by SortV asc";
                // Sorting by SortV only fixes the order in which rows are updated. Each row's
                // result depends on that row alone.
                List<GarvoDex_BillRelationInfo> billRelates = BLLFactory<GarvoDex_BillRelation>.Instance.Find(whereBr, orderbyBr);

                // AmountInDuty is never changed here. Only DutyNum, AmountNoDuty and PriceNoDuty
                // are rewritten, and each row is saved by its own ID.
                foreach (var br in billRelates)
                {
                    decimal amount = br.AmountInDuty;
                    // The tax is rounded to 2 places with halves away from zero, and AmountNoDuty
                    // absorbs the difference, so tax plus net always equals AmountInDuty. For
                    // example, 113.00 tax-inclusive with tax 13.005 gives tax 13.01, net 99.99
                    // and, for 3 units, a net price of 33.33. A ProductNum of 0 keeps the stored
                    // net price.
                    br.DutyNum = Math.Round(br.DutyNum, 2, MidpointRounding.AwayFromZero);
                    br.AmountNoDuty = amount - br.DutyNum;
                    if (br.ProductNum != 0) br.PriceNoDuty = br.AmountNoDuty / br.ProductNum;
                    BLLFactory<GarvoDex_BillRelation>.Instance.Update(br, br.ID);
                }
                #endregion
            }
            //刷新列表
            BindData();
        }

        /// <summary>
        /// Mode 0 applies the plain-invoice rate from the system parameters.
        /// </summary>
        private void 普票调整ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            changeBillRate(0);
        }

        /// <summary>
        /// Mode 1 applies TaxInvoiceDuty instead.
        /// </summary>
        private void 专票调整ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            changeBillRate(1);
        }

        /// <summary>
        /// Splits one bill into two. Rows whose ExtendField8 is "1" go to M01 and all other rows go
        /// to M02. flag records whether a split happened, so the success message appears only then.
        /// </summary>
        private void 按成品油拆分ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool flag = false;
            try
            {
                GlobalParameter par = new PageGlobal().GetGlobalParameter();
                if (par == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                List<int> selRows = winGridView1.GetCheckedRows();
                if (selRows.Count == 0)
                {
                    if (winGridView1.gridView1.GetSelectedRows().Length > 0)
                    {
                        int row = winGridView1.gridView1.GetSelectedRows()[0];
                        selRows.Add(row);
                    }
                    else
                    {
                        return;
                    }
                }
                if (selRows.Count != 1)
                {
                    MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                    return;
                }
                //如果管理员操作 拆分他人单据 需要单据权限
                bool iscaozuo = !Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod);
                if (iscaozuo)
                {
                    if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(selRows[0], "ExtendField14")))
                    {
                        MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                        return;
                    }
                }
                foreach (var row in selRows)
                {
                    string billId = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");
                    GarvoDex_BillInfo oldBill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(billId);
                    //拆分单据.
                    string blwhere = string.Format(" BillID='{0}'", (billId ?? "").Replace("'", "''"));
                    List<GarvoDex_BillRelationInfo> oldBillRelatList = BLLFactory<GarvoDex_BillRelation>.Instance.Find(blwhere);
                    //判断是否有成品油。
                    List<GarvoDex_BillRelationInfo> CPYList = oldBillRelatList.Where(o => o.ExtendField8 == "1").ToList();
                    // The split happens only when the bill has both kinds of rows. With 5 rows of
                    // which 2 are oil, it splits 2 and 3. With none or all 5 oil, nothing is
                    // written and no message appears, though the grid still reloads.
                    if (CPYList.Any() && CPYList.Count != oldBillRelatList.Count)
                    {
                        List<GarvoDex_BillRelationInfo> temp1 = CPYList;
                        #region 生成新单据
                        // The suffixes are fixed: the oil bill is always M01 and the remaining
                        // rows M02, whatever the rates.
                        GarvoDex_BillInfo info1 = new GarvoDex_BillInfo();
                        info1.ID = GenerateId();
                        // Unlike the split by rate, this bill does not copy ExtendField9 and
                        // ExtendField10 after the totals. It sets them here instead, and so does
                        // the non-oil bill below.
                        info1.SaleNo = "C-" + oldBill.SaleNo + "-M01";
                        info1.Status = oldBill.Status;
                        info1.Type = oldBill.Type;
                        info1.BtypeId = oldBill.BtypeId;
                        info1.CustomerName = oldBill.CustomerName;
                        info1.CustomerDutyNo = oldBill.CustomerDutyNo;
                        info1.CustomerInfo = oldBill.CustomerInfo;
                        info1.CustomerTelephone = oldBill.CustomerTelephone;
                        info1.CustomerBankName = oldBill.CustomerBankName;
                        info1.CustomerBank = oldBill.CustomerBank;
                        info1.Payee = oldBill.Payee;
                        info1.Reviewer = oldBill.Reviewer;
                        info1.ExtendField1 = oldBill.ExtendField1;
                        info1.CreateTime = DateTime.Now;
                        info1.ExtendField9 = oldBill.ExtendField9;
                        info1.ExtendField10 = oldBill.ExtendField10;
                        decimal productNum1 = 0;
                        decimal amountInDuty1 = 0;
                        foreach (var oldbillrelat in temp1)
                        {
                            productNum1 += oldbillrelat.ProductNum;
                            amountInDuty1 += oldbillrelat.AmountInDuty;
                            oldbillrelat.ID = GenerateId();
                            oldbillrelat.BillID = info1.ID;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(oldbillrelat);
                        }
                        info1.ExtendField2 = productNum1.ToString();
                        info1.ExtendField3 = amountInDuty1.ToString();
                        info1.ExtendField4 = "C," + billId;
                        info1.ExtendField5 = oldBill.ExtendField5;
                        info1.ExtendField14 = Portal.gc.UserName;
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(info1);
                        #endregion
                        // This works because CPYList holds the same objects as oldBillRelatList,
                        // and their IDs were already replaced in the loop above. Both sides of the
                        // test therefore compare the new IDs, and only the untouched non-oil rows,
                        // which keep their old IDs, are selected.
                        List<GarvoDex_BillRelationInfo> temp2 = oldBillRelatList.Where(o => !CPYList.Select(o1 => o1.ID).Contains(o.ID)).ToList();
                        #region 生成新单据
                        GarvoDex_BillInfo info2 = new GarvoDex_BillInfo();
                        info2.ID = GenerateId();
                        info2.SaleNo = "C-" + oldBill.SaleNo+"-M02";
                        info2.Status = oldBill.Status;
                        info2.Type = oldBill.Type;
                        info2.BtypeId = oldBill.BtypeId;
                        info2.CustomerName = oldBill.CustomerName;
                        info2.CustomerDutyNo = oldBill.CustomerDutyNo;
                        info2.CustomerInfo = oldBill.CustomerInfo;
                        info2.CustomerTelephone = oldBill.CustomerTelephone;
                        info2.CustomerBankName = oldBill.CustomerBankName;
                        info2.CustomerBank = oldBill.CustomerBank;
                        info2.Payee = oldBill.Payee;
                        info2.Reviewer = oldBill.Reviewer;
                        info2.ExtendField1 = oldBill.ExtendField1;
                        info2.CreateTime = DateTime.Now;
                        info2.ExtendField9 = oldBill.ExtendField9;
                        info2.ExtendField10 = oldBill.ExtendField10;
                        decimal productNum = 0;
                        decimal amountInDuty = 0;
                        // These rows also get new IDs and are inserted under info2. Like the oil
                        // rows, they are copies of rows that remain in the database.
                        foreach (var oldbillrelat in temp2)
                        {
                            productNum += oldbillrelat.ProductNum;
                            amountInDuty += oldbillrelat.AmountInDuty;
                            oldbillrelat.ID = GenerateId();
                            oldbillrelat.BillID = info2.ID;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(oldbillrelat);
                        }
                        info2.ExtendField2 = productNum.ToString();
                        info2.ExtendField3 = amountInDuty.ToString();
                        info2.ExtendField4 = "C," + billId;
                        info2.ExtendField5 = oldBill.ExtendField5; 
                        info2.ExtendField14 = Portal.gc.UserName;
                        BLLFactory<GarvoDex_Bill>.Instance.Insert(info2);
                        #endregion
                        //修改原单据状态.
                        string sql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (billId ?? "").Replace("'", "''"));
                        // The source bill is marked only inside the mixed-rows branch, so a bill
                        // that was not split keeps its status.
                        BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);
                        flag = true;
                    }
                }
                if (flag)
                {
                    MessageDxUtil.ShowTips("发票拆分成功。");
                }
                // The grid is reloaded even when no split took place.
                BindData();
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Free splitting is handed to FrmEditGarvoDex_SplitBill, which receives only the bill ID.
        /// This form shows success and reloads the list only when the dialog returns OK.
        /// </summary>
        private void 自由拆分ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                GlobalParameter par = new PageGlobal().GetGlobalParameter();
                if (par == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                List<int> selRows = winGridView1.GetCheckedRows();
                if (selRows.Count == 0)
                {
                    if (winGridView1.gridView1.GetSelectedRows().Length > 0)
                    {
                        int row = winGridView1.gridView1.GetSelectedRows()[0];
                        selRows.Add(row);
                    }
                    else
                    {
                        return;
                    }
                }
                if (selRows.Count != 1)
                {
                    MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                    return;
                }
                //如果管理员操作 拆分他人单据 需要单据权限
                bool iscaozuo = !Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod);
                if (iscaozuo)
                {
                    if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(selRows[0], "ExtendField14")))
                    {
                        MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                        return;
                    }
                }
                // selRows holds exactly one row at this point, so FirstOrDefault returns that row.
                // The dialog receives only its ID.
                string billId = winGridView1.GridView1.GetRowCellDisplayText(selRows.FirstOrDefault(), "ID");
                FrmEditGarvoDex_SplitBill splitForm = new FrmEditGarvoDex_SplitBill(billId);
                // A result other than OK leaves the grid as it is and shows nothing.
                if(DialogResult.OK== splitForm.ShowDialog())
                {
                    MessageDxUtil.ShowTips("发票拆分成功。");
                    BindData();
                }
                
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Mode 1 without the flag. The button below passes the same mode with true, like the 11/9
        /// and 12/10 pairs.
        /// </summary>
        private void toolStripButton14_Click(object sender, EventArgs e)
        {
            PrintInvoiceByControl(1, false);
        }

        private void toolStripButton15_Click(object sender, EventArgs e)
        {
            PrintInvoiceByControl(1, true);
        }

        #endregion
    }
}

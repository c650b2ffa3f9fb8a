/*
 * Handles the bill form's toolbar actions that rework a bill's detail lines by writing a new bill
 * instead of editing the source bill in place. Each action reads the source bill and its
 * GarvoDex_BillRelation rows and builds a new header that copies the customer, payee and reviewer
 * fields. It writes adjusted copies of the lines under a freshly generated ID, marks the source
 * bill with Status 100, then inserts the new header. DesTotalSharing_ItemClick spreads the gap
 * between a typed target amount and the line total over lines not flagged "1" in ExtendField5.
 * DeleteHold_ItemClick drops selected lines and spreads their amount over the rest, while
 * DeleteDirectly_ItemClick drops them and lets the total shrink. Whenever the status update or
 * header insert returns false, the lines already written under the new ID are deleted again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using WHC.Pager.WinControl;
using WHC.Framework.Commons;
using GarvoDex.KP;
using GarvoDex.BillingAssistant.Entity;
using WHC.Framework.ControlUtil;
using DevExpress.XtraEditors;
using GarvoDex.BillingAssistant.BLL;
using Newtonsoft.Json;
using Updater.Core;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : BaseDock,IDelay
    {

        /// <summary>
        /// Rebalances a single bill from winGridView1 to the amount typed in txtInvoiceAmount.
        /// Detail lines are inserted one by one inside the loop, before the header exists, so every
        /// later failure path has to delete them again by the new bill ID.
        /// </summary>
        private void DesTotalSharing_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Only emptiness is tested here; whether the text parses as a number is checked later,
            // inside the loop.
            if (string.IsNullOrEmpty(txtInvoiceAmount.Text))
            {
                MessageDxUtil.ShowError("分摊金额不可为空！");
                return;
            }
            //加载全局参数
            var global = new GarvoDex.BillingAssistant.UI.Settings.PageGlobal().GetGlobalParameter();
            if (global == null)
            {
                MessageDxUtil.ShowError("请先设置系统参数。");
                return;
            }
            // Checked rows take priority; with none checked, the first selected row stands in, and
            // with nothing selected the click silently does nothing.
            List<int> CheckedRows = winGridView1.GetCheckedRows();
            if (CheckedRows.Count == 0)
            {
                int[] selectedRowIndex = winGridView1.gridView1.GetSelectedRows();
                if (selectedRowIndex.Length == 0)
                    return;

                int rowIndex = selectedRowIndex[0];
                CheckedRows.Add(rowIndex);
            }
            // Two or more checked rows are refused, so the loop below always runs exactly once.
            if (CheckedRows.Count != 1)
            {
                MessageDxUtil.ShowError("单据分摊只能选择一条数据。");
                return;
            }

            foreach (var rowIndex in CheckedRows)
            {
                var id = winGridView1.GridView1.GetRowCellDisplayText(rowIndex, "ID");
                //遍历明细
                var billinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);
                // The ID is grid display text and is escaped before it goes into the quoted SQL
                // literal.
                string strWhere = string.Format(" BillID='{0}'", EscapeSqlValue(id));
                var billrelationinfolist = BLLFactory<GarvoDex_BillRelation>.Instance.Find(strWhere);
                // Non-numeric text is refused here with a message.
                decimal decinputinvoiceamount;//获取收入填写的开票金额
                if (!decimal.TryParse(txtInvoiceAmount.Text, out decinputinvoiceamount))
                {
                    MessageDxUtil.ShowError("分摊金额格式不正确！");
                    return;
                }
                // ExtendField3 holds the bill's invoice total as text; if the typed amount already
                // equals it, nothing is written and the grid is rebound.
                if (decinputinvoiceamount == Convert.ToDecimal(billinfo.ExtendField3))
                {
                    System.Windows.Forms.MessageBox.Show("分摊金额与单据" + billinfo.SaleNo + "开票金额一致，无需分摊！");
                    //清空
                    BindData();
                    return;
                }
                // The sum covers flagged and unflagged lines alike, so the difference computed
                // below is measured against the whole bill.
                decimal decbillrelationinfototalinvoiceamount = billrelationinfolist.Sum(billrelationinfo => billrelationinfo.AmountInDuty);//获取单据详情的商品开票金额总和
                // Lines flagged "1" are copied unchanged and are left out of the spreading below.
                int intcpcount = billrelationinfolist.Count(billrelationinfo => billrelationinfo.ExtendField5 == "1");//获取单据详情的单据分摊商品种类数量
                //生成副单
                var FuBill = new GarvoDex_BillInfo();
                FuBill.ID = GenerateId();
                // The new number is "F-", the source number, "-", today's date as yyyyMMdd, and
                // the new ID.
                FuBill.SaleNo = "F-" + billinfo.SaleNo + "-" + DateTime.Now.ToString("yyyyMMdd") + FuBill.ID.ToString();
                FuBill.Status = billinfo.Status;
                FuBill.Type = billinfo.Type;
                FuBill.BtypeId = billinfo.BtypeId;
                FuBill.CustomerName = billinfo.CustomerName;
                FuBill.CustomerDutyNo = billinfo.CustomerDutyNo;
                FuBill.CustomerInfo = billinfo.CustomerInfo;
                FuBill.CustomerTelephone = billinfo.CustomerTelephone;
                FuBill.CustomerBankName = billinfo.CustomerBankName;
                FuBill.CustomerBank = billinfo.CustomerBank;
                FuBill.Payee = billinfo.Payee;
                FuBill.Reviewer = billinfo.Reviewer;
                FuBill.ExtendField1 = billinfo.ExtendField1;//开票点
                FuBill.CreateTime = System.DateTime.Now;
                try
                {
                    decimal decDiffValue = (decinputinvoiceamount - decbillrelationinfototalinvoiceamount);//差值                      
                    decimal decDiffValueAccumulation = decDiffValue;//总差值累计
                    // The share divides by the count of spread lines only. If every line is
                    // flagged "1", the divisor is zero, the decimal division throws, and the catch
                    // below reports it.
                    decimal decDQValue = decDiffValue / (billrelationinfolist.Count - intcpcount);//单去差值
                    decimal decDQValueAccumulation = 0;//区和累计
                    bool gs = true;
                    // dp counts the spread lines still to be processed, so the final one takes the
                    // remainder.
                    int dp = billrelationinfolist.Count - intcpcount;
                    decimal decDQProductNumAll = 0;//区和分摊数量累计

                    decimal decDQInDutyAmountAll = 0;//区和开票金额累计
                    // Each queried line object is mutated in place and inserted as a new row under
                    // the new bill; this method leaves the source rows themselves untouched.
                    foreach (var billrelationinfo in billrelationinfolist)
                    {
                        // Flagged lines skip the dp decrement and the remainder logic, but still
                        // add to the quantity and amount totals.
                        if (billrelationinfo.ExtendField5 == "1")
                        {
                            //如果不属于分摊的商品，直接复制
                            billrelationinfo.BillID = FuBill.ID;
                            billrelationinfo.ID = GenerateId();
                            decDQProductNumAll += billrelationinfo.ProductNum;
                            decDQInDutyAmountAll += billrelationinfo.AmountInDuty;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billrelationinfo);
                            continue;
                        }
                        //如果属于分摊商品，需要处理单价、税额、百分比
                        if (dp > 1)
                        {
                            int dpi;
                            // The cast truncates toward zero, so each line except the last gets
                            // only the whole-number part of the share. Example: a difference of 10
                            // over 3 spread lines gives 3.333…, so the first two get +3, and the
                            // last gets 10 − 6 = 4. A difference of −10 gives −3, −3 and −4.
                            dpi = (int)decDQValue;
                            billrelationinfo.AmountInDuty = billrelationinfo.AmountInDuty + dpi;//金额单去差值 
                            decDQValueAccumulation = decDQValueAccumulation + dpi;//累计算差值
                        }
                        else
                        {
                            // The last spread line absorbs what the truncated shares left over, so
                            // the spread lines change by exactly decDiffValue in total. With a
                            // single spread line, dp starts at 1 and that line takes the whole
                            // difference.
                            billrelationinfo.AmountInDuty = billrelationinfo.AmountInDuty + (decDiffValue - decDQValueAccumulation);
                        }

                        #region 金額换算
                        //依据单据详情开票金额计算单价
                        billrelationinfo.PriceInDuty = billrelationinfo.AmountInDuty / billrelationinfo.ProductNum;
                        //依据单据详情开票金额计算不含税金额
                        billrelationinfo.DutyNum = TaxIn(billrelationinfo.AmountInDuty, billrelationinfo.DutyPercent);
                        // Gross price, tax, net amount and net price are all rederived from the
                        // new gross amount. DutyNum comes from TaxIn with the line's rate, and the
                        // net is what remains. A ProductNum of zero makes the price divisions
                        // throw into the catch.
                        billrelationinfo.AmountNoDuty = billrelationinfo.AmountInDuty - billrelationinfo.DutyNum;
                        //依据单据详情开票金额计算不含税价格
                        billrelationinfo.PriceNoDuty = billrelationinfo.AmountNoDuty / billrelationinfo.ProductNum;
                        #endregion

                        #region 累计数量与开票金额
                        // These running totals, covering both copied and spread lines, become the
                        // new header's ExtendField2 (quantity) and ExtendField3 (amount).
                        decDQProductNumAll += billrelationinfo.ProductNum;
                        decDQInDutyAmountAll += billrelationinfo.AmountInDuty;
                        #endregion

                        #region 复制商品
                        billrelationinfo.BillID = FuBill.ID;
                        billrelationinfo.ID = GenerateId();
                        // Inserting here, before the header exists, is why each failure branch
                        // below deletes rows by BillID equal to the new ID.
                        BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billrelationinfo);
                        #endregion

                        dp--;
                    }

                    FuBill.ExtendField2 = decDQProductNumAll.ToString();
                    FuBill.ExtendField3 = decDQInDutyAmountAll.ToString();
                    // ExtendField4 links the new bill back to its source as "F," followed by the
                    // source ID.
                    FuBill.ExtendField4 = "F," + id;
                    // ExtendField5, ExtendField9 and ExtendField10 are carried over from the
                    // source header unchanged.
                    FuBill.ExtendField5 = billinfo.ExtendField5;
                    FuBill.ExtendField9 = billinfo.ExtendField9;
                    FuBill.ExtendField10 = billinfo.ExtendField10;
                    // When the new total differs from the typed amount, the user is asked. Yes
                    // runs the same save steps as the matching branch, and No deletes the inserted
                    // lines.
                    if (decDQInDutyAmountAll != Convert.ToDecimal(decinputinvoiceamount))
                    {
                        if (System.Windows.Forms.MessageBox.Show("按指定金额进行分摊：分摊后开票金额与分摊金额有误差，是否继续？", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            //修改主单
                            if (gs)
                            {
                                //主单数据           
                                string sqlmain = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", EscapeSqlValue(id));

                                // The source bill is marked Status 100 before the new bill header
                                // is inserted; if that insert returns false, the source stays
                                // marked and the copied detail rows are removed below.
                                var result = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sqlmain, null);

                                //保存至数据库                
                                if (result)
                                {
                                    // The current user is stored in ExtendField14 just before the
                                    // header is inserted.
                                    FuBill.ExtendField14 = Portal.gc.UserName;
                                    var insertdetailresult = BLLFactory<GarvoDex_Bill>.Instance.Insert(FuBill);
                                    if (insertdetailresult)
                                    {
                                        // This is the only return after a full save. A false from
                                        // the status update or the header insert falls through to
                                        // the cleanup after the if blocks.
                                        System.Windows.Forms.MessageBox.Show("操作成功");
                                        BindData();
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                //分摊失败,删除副单详情  
                                BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", FuBill.ID));
                                System.Windows.Forms.MessageBox.Show("分摊失败");
                                BindData();//清空
                                return;
                            }
                        }
                        else
                        {
                            //分摊失败,删除副单详情  
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", FuBill.ID));
                            System.Windows.Forms.MessageBox.Show("分摊失败");
                            BindData();//清空
                            return;
                        }
                    }
                    else
                    {//分摊后开票金额与分销金额完全一致
                        //修改主单
                        if (gs)
                        {
                            //主单数据           
                            string sqlmain = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", EscapeSqlValue(id));

                            // Same order as the mismatch branch: the source is marked first, and
                            // the header is inserted only if that update succeeded.
                            var result = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sqlmain, null);

                            //保存至数据库                
                            if (result)
                            {
                                FuBill.ExtendField14 = Portal.gc.UserName;
                                var insertdetailresult = BLLFactory<GarvoDex_Bill>.Instance.Insert(FuBill);
                                if (insertdetailresult)
                                {
                                    System.Windows.Forms.MessageBox.Show("操作成功");
                                    BindData();
                                    return;
                                }
                            }
                        }
                        else
                        {
                            //分摊失败,删除副单详情  
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", FuBill.ID));
                            System.Windows.Forms.MessageBox.Show("分摊失败");
                            BindData();//清空
                            return;
                        }
                    }
                    // Reached when the status update or the header insert returned false in either
                    // branch. The lines inserted under the new ID are removed.
                    BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", FuBill.ID));
                    System.Windows.Forms.MessageBox.Show("分摊失败");
                    BindData();//清空
                }
                catch (Exception ex)
                {
                    // Exceptions inside the try, such as a zero divisor, land here. Lines inserted
                    // so far under the new ID are deleted, but a status update that already ran is
                    // not undone.
                    LogTextHelper.Error(ex);
                    BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", FuBill.ID));
                    MessageDxUtil.ShowError(ex.Message);
                }
            }
        }


        /// <summary>
        ///修改单据总金额
        /// </summary>
        /// <param name="vchid"></param>
        /// <returns></returns>
        public static bool UpdateGarvoDexBillTotal(string vchid)
        {
            bool flag;
            try
            {
                // Sets the bill's ExtendField3 to the SQL SUM of its lines' AmountInDuty, with the
                // ID escaped into both literals. With no lines, SUM yields NULL, so the column
                // becomes NULL.
                string text = "update GarvoDex_Bill set ExtendField3=(select SUM(AmountInDuty) from GarvoDex_BillRelation where BillID='" + EscapeSqlValue(vchid) + "')  where ID='" + EscapeSqlValue(vchid) + "'";
                // Returns the BLL Update result; exceptions propagate to the caller through the
                // catch.
                flag = BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, text);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return flag;
        }

        /// <summary>
        /// Removes the selected detail lines but keeps the bill's invoice total. The kept lines are
        /// copied to a new "S-" bill, and the removed amount is spread over them. Nothing is
        /// written until the user confirms.
        /// </summary>
        private void DeleteHold_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {

                //加载全局参数
                var global = new GarvoDex.BillingAssistant.UI.Settings.PageGlobal().GetGlobalParameter();
                if (global == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }

                // Selection is read from the detail grid winGridView2, with the same
                // checked-then-first-selected rule as the bill action.
                List<int> CheckedRows = winGridView2.GetCheckedRows();
                if (CheckedRows.Count == 0)
                {
                    int[] selectedRowIndex = winGridView2.gridView1.GetSelectedRows();
                    if (selectedRowIndex.Length == 0)
                        return;

                    int rowIndex = selectedRowIndex[0];
                    CheckedRows.Add(rowIndex);
                }
                List<GarvoDex_BillRelationInfo> deleteinfolist = new List<GarvoDex_BillRelationInfo>();
                var ID = "";
                foreach (var rowIndex in CheckedRows)
                {
                    // ID is overwritten for each row, so the bill used is the one belonging to the
                    // last selected line. All selected lines should belong to one bill.
                    ID = winGridView2.GridView1.GetRowCellDisplayText(rowIndex, "BillID");
                    var detailid = winGridView2.GridView1.GetRowCellDisplayText(rowIndex, "ID");
                    // Each line to remove is reloaded by its own ID, and that ID is what the
                    // bill's lines are matched against below.
                    GarvoDex_BillRelationInfo billrelationinfo = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(detailid);
                    deleteinfolist.Add(billrelationinfo);
                }
                var billinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(ID);
                string strWhere = string.Format(" BillID='{0}'", EscapeSqlValue(ID));
                var billrelationinfolist = BLLFactory<GarvoDex_BillRelation>.Instance.Find(strWhere);
                var FuBill = new GarvoDex_BillInfo();
                var list = new List<GarvoDex_BillRelationInfo>();
                FuBill.ID = GenerateId();
                FuBill.SaleNo = "S-" + billinfo.SaleNo + "-" + DateTime.Now.ToString("yyyyMMdd") + FuBill.ID.ToString();
                FuBill.Status = billinfo.Status;
                FuBill.Type = billinfo.Type;
                FuBill.BtypeId = billinfo.BtypeId;
                FuBill.CustomerName = billinfo.CustomerName;
                FuBill.CustomerDutyNo = billinfo.CustomerDutyNo;
                FuBill.CustomerInfo = billinfo.CustomerInfo;
                FuBill.CustomerTelephone = billinfo.CustomerTelephone;
                FuBill.CustomerBankName = billinfo.CustomerBankName;
                FuBill.CustomerBank = billinfo.CustomerBank;
                FuBill.Payee = billinfo.Payee;
                FuBill.Reviewer = billinfo.Reviewer;
                FuBill.ExtendField1 = billinfo.ExtendField1;
                FuBill.CreateTime = System.DateTime.Now;
                decimal amountnum = 0;
                decimal amountinvoice = 0;
                // keptamount and removedamount are running remainders. Example: kept lines of 100
                // and 200 with 90 removed start at 300 and 90. The first line gets 90×100/300 =
                // 30, leaving 200 and 60. The second gets 60×200/200 = 60. The result is 130 and
                // 260, totalling 390 as before.
                decimal keptamount = billrelationinfolist.Where(p => !deleteinfolist.Exists(d => d.ID == p.ID)).Sum(p => p.AmountInDuty);
                decimal removedamount = deleteinfolist.Sum(p => p.AmountInDuty);
                foreach (var billrelationinfo in billrelationinfolist)
                {
                    // Lines are matched by ID, as in DeleteDirectly.
                    if (deleteinfolist.Exists(p => p.ID == billrelationinfo.ID)) continue;
                    // The removed lines' amount is spread over the kept lines in proportion to
                    // their amounts (the last kept line takes what rounding leaves), so the new
                    // bill keeps the original invoice amount; prices, tax and net follow.
                    decimal share = keptamount == 0 ? 0 : Math.Round(removedamount * billrelationinfo.AmountInDuty / keptamount, 2, MidpointRounding.AwayFromZero);
                    // Shrinking both remainders after each share is what hands the last kept line
                    // the exact rounded leftover. For three kept lines of 1 with 1 removed, the
                    // shares are 0.33, then 0.34 (0.335 rounded away from zero), then 0.33. If the
                    // kept lines total zero, no share is given.
                    keptamount -= billrelationinfo.AmountInDuty;
                    removedamount -= share;
                    billrelationinfo.AmountInDuty += share;
                    // Prices, tax and net are rederived from the enlarged amount. A ProductNum of
                    // zero throws before anything has been written.
                    billrelationinfo.PriceInDuty = billrelationinfo.AmountInDuty / billrelationinfo.ProductNum;
                    billrelationinfo.DutyNum = TaxIn(billrelationinfo.AmountInDuty, billrelationinfo.DutyPercent);
                    billrelationinfo.AmountNoDuty = billrelationinfo.AmountInDuty - billrelationinfo.DutyNum;
                    billrelationinfo.PriceNoDuty = billrelationinfo.AmountNoDuty / billrelationinfo.ProductNum;
                    amountnum += billrelationinfo.ProductNum;
                    amountinvoice += billrelationinfo.AmountInDuty;
                    billrelationinfo.BillID = FuBill.ID;
                    // Only in-memory objects change until the user confirms, so answering No
                    // leaves the database as it was.
                    billrelationinfo.ID = GenerateId();
                    // Remaining lines are saved under the new bill once the user confirms.
                    list.Add(billrelationinfo);
                }
                FuBill.ExtendField2 = amountnum.ToString();
                FuBill.ExtendField3 = amountinvoice.ToString();
                // ExtendField4 marks the new bill as "S," plus the source bill ID.
                FuBill.ExtendField4 = "S," + ID;
                FuBill.ExtendField5 = billinfo.ExtendField5;
                FuBill.ExtendField9 = billinfo.ExtendField9;
                FuBill.ExtendField10 = billinfo.ExtendField10;
                if (deleteinfolist != null && System.Windows.Forms.MessageBox.Show("是否删除商品并保留单据原始开票金额？", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // All kept lines are written before the status update, which is why both
                    // failure branches below delete them by the new bill ID.
                    list.ForEach(l => BLLFactory<GarvoDex_BillRelation>.Instance.Insert(l));
                    //修改主单
                    //主单数据           
                    string sqlmain = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", EscapeSqlValue(ID));

                    var result = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sqlmain, null);

                    //保存至数据库                
                    if (result)
                    {
                        FuBill.ExtendField14 = Portal.gc.UserName;
                        var insertdetailresult = BLLFactory<GarvoDex_Bill>.Instance.Insert(FuBill);
                        if (insertdetailresult)
                        {
                            System.Windows.Forms.MessageBox.Show("操作成功");
                            BindData();
                            BindDetail();
                        }
                        else
                        {
                            // The header insert failed after the source was already set to Status
                            // 100. The new lines are removed, but that status change is not
                            // reverted.
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", FuBill.ID));
                            System.Windows.Forms.MessageBox.Show("删除失败");
                            BindData();//清空
                            BindDetail();
                        }
                    }
                    else
                    {
                        // The status update failed, so the new lines are removed. Unlike the other
                        // failure branch, the grids are not rebound here.
                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", FuBill.ID));
                        System.Windows.Forms.MessageBox.Show("删除失败");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised after the inserts began are only logged and shown; rows
                // already written under the new ID stay in place.
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as DeleteHold_ItemClick but with no redistribution. The kept lines are copied
        /// unchanged, so the new total drops by the removed amount. For example, lines of 100, 200
        /// and 90 with the 90 removed give 300.
        /// </summary>
        private void DeleteDirectly_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                //加载全局参数
                var global = new GarvoDex.BillingAssistant.UI.Settings.PageGlobal().GetGlobalParameter();
                if (global == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }

                List<int> CheckedRows = winGridView2.GetCheckedRows();
                if (CheckedRows.Count == 0)
                {
                    int[] selectedRowIndex = winGridView2.gridView1.GetSelectedRows();
                    if (selectedRowIndex.Length == 0)
                        return;

                    int rowIndex = selectedRowIndex[0];
                    CheckedRows.Add(rowIndex);
                }
                var ID = "";
                List<GarvoDex_BillRelationInfo> deleteinfolist = new List<GarvoDex_BillRelationInfo>();
                foreach (var rowIndex in CheckedRows)
                {
                    // As in the hold variant, the last selected row decides which bill is loaded.
                    ID = winGridView2.GridView1.GetRowCellDisplayText(rowIndex, "BillID");
                    var detailid = winGridView2.GridView1.GetRowCellDisplayText(rowIndex, "ID");
                    GarvoDex_BillRelationInfo billrelationinfo = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(detailid);
                    deleteinfolist.Add(billrelationinfo);
                }
                var billinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(ID);
                string strWhere = string.Format(" BillID='{0}'", EscapeSqlValue(ID));
                var billrelationinfolist = BLLFactory<GarvoDex_BillRelation>.Instance.Find(strWhere);
                var FuBill = new GarvoDex_BillInfo();
                var list = new List<GarvoDex_BillRelationInfo>();
                FuBill.ID = GenerateId();
                FuBill.SaleNo = "S-" + billinfo.SaleNo + "-" + DateTime.Now.ToString("yyyyMMdd") + FuBill.ID.ToString();
                FuBill.Status = billinfo.Status;
                FuBill.Type = billinfo.Type;
                FuBill.BtypeId = billinfo.BtypeId;
                FuBill.CustomerName = billinfo.CustomerName;
                FuBill.CustomerDutyNo = billinfo.CustomerDutyNo;
                FuBill.CustomerInfo = billinfo.CustomerInfo;
                FuBill.CustomerTelephone = billinfo.CustomerTelephone;
                FuBill.CustomerBankName = billinfo.CustomerBankName;
                FuBill.CustomerBank = billinfo.CustomerBank;
                FuBill.Payee = billinfo.Payee;
                FuBill.Reviewer = billinfo.Reviewer;
                FuBill.ExtendField1 = billinfo.ExtendField1;
                FuBill.CreateTime = System.DateTime.Now;
                decimal amountnum = 0;
                decimal amountinvoice = 0;
                foreach (var billrelationinfo in billrelationinfolist)
                {
                    //跳过要删除的商品
                    if (deleteinfolist.Exists(p => p.ID == billrelationinfo.ID)) continue;
                    billrelationinfo.BillID = FuBill.ID;
                    billrelationinfo.ID = GenerateId();
                    // The totals count only kept lines; they become the new header's ExtendField2
                    // and ExtendField3.
                    amountnum += billrelationinfo.ProductNum;
                    amountinvoice += billrelationinfo.AmountInDuty;
                    list.Add(billrelationinfo);
                }
                FuBill.ExtendField2 = amountnum.ToString();
                FuBill.ExtendField3 = amountinvoice.ToString();
                FuBill.ExtendField4 = "S," + ID;
                FuBill.ExtendField5 = billinfo.ExtendField5;
                FuBill.ExtendField9 = billinfo.ExtendField9;
                FuBill.ExtendField10 = billinfo.ExtendField10;
                // Nothing has been written before this confirmation. No leaves the database
                // unchanged.
                if (deleteinfolist != null && System.Windows.Forms.MessageBox.Show("是否删除商品并更新单据开票金额？", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Kept lines go in first; the failure branches below rely on deleting them by
                    // the new bill ID.
                    list.ForEach(l => BLLFactory<GarvoDex_BillRelation>.Instance.Insert(l));
                    //修改主单
                    string sqlmain = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", EscapeSqlValue(ID));

                    var result = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sqlmain, null);

                    //保存至数据库
                    if (result)
                    {
                        FuBill.ExtendField14 = Portal.gc.UserName;
                        var insertdetailresult = BLLFactory<GarvoDex_Bill>.Instance.Insert(FuBill);
                        if (insertdetailresult)
                        {
                            System.Windows.Forms.MessageBox.Show("操作成功");
                            BindData();
                            BindDetail();
                        }
                        else
                        {
                            // The source is already marked Status 100 at this point; only the
                            // inserted lines are removed.
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", FuBill.ID));
                            System.Windows.Forms.MessageBox.Show("删除失败");
                            BindData();//清空
                            BindDetail();
                        }
                    }
                    else
                    {
                        // The status update failed. The lines are removed, and the grids are left
                        // as they were.
                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", FuBill.ID));
                        System.Windows.Forms.MessageBox.Show("删除失败");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and shown only; any rows already inserted are not removed
                // here.
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }



        /// <summary>
        /// 删除单据详情
        /// </summary>
        /// <param name="infolist"></param>
        /// <param name="billid"></param>
        /// <param name="isdeleteamount"></param>
        /// <returns></returns>
        public static bool DeleteVchIndexInfo(List<GarvoDex_BillRelationInfo> infolist, string billid, bool isdeleteamount)
        {
            //isdeleteamount 标识删除时是否更新汇总
            bool flag = false;
            try
            {
                // flag becomes true once any delete succeeds, so the total is refreshed whenever
                // rows were removed.
                foreach (var item in infolist)
                {
                    // Delete is evaluated before ||, so every item is attempted even after one
                    // succeeds. With flag first, short-circuiting would skip the remaining
                    // deletes.
                    flag = BLLFactory<GarvoDex_BillRelation>.Instance.Delete(item.ID) || flag;
                }
                if (flag)
                {
                    #region 更新主表总金额
                    // The total is refreshed only when the caller asks and at least one delete
                    // succeeded. An empty list returns false without touching the bill.
                    if (isdeleteamount)
                    {
                        // The total is recalculated only when requested, and only when a delete
                        // succeeded.
                        string strsql = "update GarvoDex_Bill set ExtendField3=(select sum(AmountInDuty) from GarvoDex_BillRelation where BillID='" + EscapeSqlValue(billid) + "') where ID='" + EscapeSqlValue(billid) + "';";
                        // This update's result is ignored; the returned flag reflects only the
                        // deletes.
                        BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, strsql);
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                LogTextHelper.Error("删除单据明细信息异常:" + ex.Message, ex);
                // An exception returns false, even if some rows were already deleted and the total
                // was not refreshed.
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Doubling each single quote keeps the value inside one quoted SQL literal, so a'b
            // becomes a''b. Null stays null, which string.Format and concatenation render as empty
            // text.
            return value == null ? null : value.Replace("'", "''");
        }

        private void FrmBill01_Resize(object sender, EventArgs e)
        {
            // panel1 takes the group box height left over after panel2, minus a fixed 25.
            this.panel1.Height = groupBox4.Height - panel2.Height - 25;
        }
    }
}

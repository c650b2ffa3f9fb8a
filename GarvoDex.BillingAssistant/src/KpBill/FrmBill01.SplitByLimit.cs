/*
 * Splits one selected bill into several new bills from the grid's toolbar and menu. One handler
 * limits each new bill by both a maximum detail line count and a per-bill amount cap from the
 * global parameters, cutting a line that exceeds the cap into a capped part and a remainder. The
 * other handler splits by line count only, keeping SortV order. Both handlers make the same checks
 * first: global parameters and a positive maximum line count must exist, exactly one row must be
 * chosen, and an ordinary user may only split a bill they own. Each new bill is inserted as
 * C-<SaleNo>-Mnn, each moved line gets a fresh id from GenerateId, and the source bill is then set
 * to Status 100 and the grid reloaded.
 */
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Settings;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using WHC.Pager.WinControl;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : WHC.Framework.BaseUI.BaseDock,KP.IDelay
    {
        /// <summary>
        /// Builds a hex id by multiplying (byte + 1) over every byte of a new Guid into a long,
        /// then subtracting the current tick count; a negative result is printed as the 16 hex
        /// digits of its two's complement. New bills and moved detail lines both take their ids
        /// from here.
        /// </summary>
        string GenerateId()
        {
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
            {
                i *= ((int)b + 1);
            }
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }

        /// <summary>
        /// Splits the chosen bill by both the maximum line count and the amount cap
        /// MaxVPlainInvoiceNoDut. A cap of zero means no amount limit, and every cap test below is
        /// guarded by a zero check.
        /// </summary>
        private void toolStripButton8_Click(object sender, EventArgs e)
        {
            try
            {
                var global = new PageGlobal().GetGlobalParameter();
                if (global == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                // logSet is the maximum number of detail lines one new bill may hold.
                int logSet = Common.convert(global.MaxDetailNum);

                decimal DMaxVTaxInvoiceNoDuty = Convert.ToDecimal(global.MaxVTaxInvoiceNoDuty);
                decimal DMaxVPlainInvoiceNoDut = Convert.ToDecimal(global.MaxVPlainInvoiceNoDut);
                decimal DMonthMaxVTaxInvoiceNoDuty = Convert.ToDecimal(global.MonthMaxVTaxInvoiceNoDuty);
                decimal DMonthMaxVPlainInvoiceNoDut = Convert.ToDecimal(global.MonthMaxVPlainInvoiceNoDut);
                //判断是否可以拆分,即超过明细行数才可以拆分
                if (logSet <= 0)
                {
                    MessageDxUtil.ShowError("请在系统参数中设置明细最大行数。");
                    return;
                }

                // Checked rows come first; with none checked, the first selected row is used, and
                // with nothing selected the click returns without a message.
                var lstIndex = winGridView1.GetCheckedRows();
                //判断是否有勾选发票
                if (lstIndex.Count == 0)
                {
                    if (winGridView1.gridView1.GetSelectedRows().Length > 0)
                    {
                        int sel = winGridView1.gridView1.GetSelectedRows()[0];
                        lstIndex.Add(sel);
                    }
                    else
                    {
                        return;
                    }
                }
                // Only one bill is split per click, so the loop below runs once.
                if (lstIndex.Count != 1)
                {
                    MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                    return;
                }

                // bOK is true for an ordinary user, meaning not admin and lacking the right to
                // modify others' records. Such a user must own the bill, and ownership is judged
                // by ExtendField14, which new bills below set to the creator's user name.
                var bOK = !Portal.gc.UserName.Equals("admin") && (!Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod));
                if (bOK)//是普通用户
                {
                    if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(lstIndex[0], "ExtendField14")))
                    {
                        MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                        return;
                    }
                }

                foreach (var i in lstIndex)
                {
                    var sID = winGridView1.GridView1.GetRowCellDisplayText(i, "ID");
                    var modBill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(sID);

                    // Single quotes in the id are doubled before it is placed into the SQL filter
                    // text.
                    var qbr = string.Format(" BillID='{0}'", (sID ?? "").Replace("'", "''"));
                    var listDetail = BLLFactory<GarvoDex_BillRelation>.Instance.Find(qbr);
                    //检测拆分数据是否满足
                    listDetail = listDetail.OrderBy(o => o.PriceInDuty).ToList();
                    decimal nTotalAmount = 0;
                    for (int index = 0; index < listDetail.Count; index++)
                    {
                        nTotalAmount = nTotalAmount + listDetail[index].AmountInDuty;
                    }
                    //不足最大可拆分数
                    if (listDetail.Count <= logSet && (DMaxVPlainInvoiceNoDut == decimal.Zero || nTotalAmount < DMaxVPlainInvoiceNoDut))
                    {
                        // The split is refused only when both conditions hold: the bill has no
                        // more lines than logSet, and it has no cap or its total stays below the
                        // cap. Example: with logSet 8 and cap 1000, five lines totalling 1200 are
                        // still split.
                        MessageDxUtil.ShowError(string.Format("当前单据无需拆分，单据商品明细大于{0}行的才可以拆分或者单据金额大于最大限额{1}。", logSet, DMaxVPlainInvoiceNoDut));
                        return;
                    }

                    // billdetails gathers the lines of the bill being built, nMerIndex counts
                    // them, nMonthCount numbers the new bills and virtaulLineAmount sums their
                    // amounts.
                    List<GarvoDex_BillRelationInfo> billdetails = new List<GarvoDex_BillRelationInfo>();
                    int nMerIndex = 0;
                    int nMonthCount = 0;
                    string sMon = "";
                    decimal virtaulLineAmount = 0;
                    for (int index = 0; index < listDetail.Count; index++)
                    {
                        // The list is sorted again by amount, descending, on every pass, because
                        // the cutting below rewrites amounts and the order must follow them.
                        listDetail = listDetail.OrderByDescending(a => a.AmountInDuty).ToList();

                        billdetails.Add(listDetail[index]);
                        virtaulLineAmount += listDetail[index].AmountInDuty;
                        nMerIndex++;

                        // A group closes when it reaches logSet lines, when the last position is
                        // reached, or when its running amount passes a non-zero cap. Example: with
                        // cap 1000, lines of 700 and 600 close the group at 1300.
                        if (nMerIndex == logSet || index == listDetail.Count - 1||(DMaxVPlainInvoiceNoDut!=decimal.Zero&&virtaulLineAmount>DMaxVPlainInvoiceNoDut))
                        {
                            nMonthCount++;
                            // Two-digit sequence: the third new bill for source sale number X
                            // becomes C-X-M03, and the twelfth becomes C-X-M12.
                            if (nMonthCount < 10)
                                sMon = "0" + nMonthCount;
                            else
                                sMon = nMonthCount.ToString();

                            GarvoDex_BillInfo modBillOne = new GarvoDex_BillInfo();
                            modBillOne.ID = GenerateId();
                            modBillOne.SaleNo = "C-" + modBill.SaleNo + "-M" + sMon;
                            modBillOne.Status = modBill.Status;
                            modBillOne.Type = modBill.Type;
                            modBillOne.BtypeId = modBill.BtypeId;
                            modBillOne.CustomerName = modBill.CustomerName;
                            modBillOne.CustomerDutyNo = modBill.CustomerDutyNo;
                            modBillOne.CustomerInfo = modBill.CustomerInfo;
                            modBillOne.CustomerTelephone = modBill.CustomerTelephone;
                            modBillOne.CustomerBankName = modBill.CustomerBankName;
                            modBillOne.CustomerBank = modBill.CustomerBank;
                            modBillOne.Payee = modBill.Payee;
                            modBillOne.Reviewer = modBill.Reviewer;
                            modBillOne.ExtendField1 = modBill.ExtendField1;
                            modBillOne.CreateTime = DateTime.Now;
                            decimal nproductNum = 0;
                            decimal nAmount = 0;
                            foreach (var bill in billdetails)
                            {
                                // A single line worth more than the cap is cut: a part worth
                                // exactly the cap goes on this bill, and the entry at the current
                                // position of listDetail receives the remainder.
                                if (bill.AmountInDuty > DMaxVPlainInvoiceNoDut && DMaxVPlainInvoiceNoDut != decimal.Zero)
                                {
                                    //分断金额
                                    nAmount = DMaxVPlainInvoiceNoDut;
                                    // The quantity is the cap divided by the unit price, rounded
                                    // down to a whole number, and never below 1. A
                                    // quantity of 1 stays 1, because one unit cannot be divided.
                                    nproductNum = bill.ProductNum == 1 ? 1 : (Convert.ToInt32(Math.Floor(DMaxVPlainInvoiceNoDut / bill.PriceInDuty)) > 1 ? Convert.ToInt32(Math.Floor(DMaxVPlainInvoiceNoDut / bill.PriceInDuty)) : 1);
                                    bill.ID = GenerateId();
                                    bill.BillID = modBillOne.ID;

                                    //计算剩余金额
                                    var laseDamount = listDetail[index].AmountInDuty - nAmount;

                                    // With a quantity of 1, both parts keep quantity 1; otherwise
                                    // the remainder keeps the units that the cut part did not
                                    // take.
                                    var lasenpro = bill.ProductNum == 1 ? 1 : listDetail[index].ProductNum - nproductNum;
                                    
                                    bill.AmountInDuty = nAmount;
                                    bill.ProductNum = nproductNum;
                                    // Tax (to the cent) and net follow the cut amount at the line's rate.
                                    bill.DutyNum = TaxIn(bill.AmountInDuty, bill.DutyPercent);
                                    bill.AmountNoDuty = bill.AmountInDuty - bill.DutyNum;
                                    // Prices are derived from the cut amount and quantity, so the
                                    // unit price can differ from the source line's price, as in
                                    // the example above.
                                    bill.PriceInDuty = bill.AmountInDuty / bill.ProductNum;
                                    bill.PriceNoDuty = bill.AmountNoDuty / bill.ProductNum;
                                    // The cut values are inserted before the same object may be
                                    // overwritten with the remainder just below.
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(bill);

                                    listDetail[index].AmountInDuty = laseDamount;
                                    listDetail[index].ProductNum = lasenpro;
                                    listDetail[index].DutyNum = TaxIn(laseDamount, listDetail[index].DutyPercent);
                                    listDetail[index].AmountNoDuty = laseDamount - listDetail[index].DutyNum;
                                    // The zero check avoids dividing by a zero remainder quantity;
                                    // in that case the old prices are left in place.
                                    if (lasenpro != 0) (listDetail[index].PriceInDuty, listDetail[index].PriceNoDuty) = (laseDamount / lasenpro, listDetail[index].AmountNoDuty / lasenpro);
                                    // Stepping the index back makes the outer loop, after its ++,
                                    // return to this position, so the remainder is picked up again
                                    // in a later group after re-sorting.
                                    index--;
                                }
                                else
                                {
                                    // A line that fits is added to this bill's totals. If that
                                    // pushes the total over a non-zero cap, the totals are rolled
                                    // back, the line is not inserted here, and the index steps
                                    // back so the outer loop revisits the position.
                                    nproductNum += bill.ProductNum;
                                    nAmount += bill.AmountInDuty;
                                    decimal old_nAmount = bill.AmountInDuty;
                                    decimal old_nproductNum = bill.ProductNum;
                                    if (nAmount > DMaxVPlainInvoiceNoDut && DMaxVPlainInvoiceNoDut != decimal.Zero)
                                    {
                                        nproductNum -= bill.ProductNum;
                                        nAmount -= bill.AmountInDuty;
                                        // The entry at the current position is given this line's
                                        // original amount and quantity before the revisit.
                                        listDetail[index].AmountInDuty = old_nAmount;
                                        listDetail[index].ProductNum = old_nproductNum;
                                        index--;
                                    }
                                    else
                                    {
                                        // A moved line gets a fresh id and points to the new bill
                                        // through BillID before it is inserted.
                                        bill.ID = GenerateId();
                                        bill.BillID = modBillOne.ID;
                                        BLLFactory<GarvoDex_BillRelation>.Instance.Insert(bill);
                                    }
                                }
                            }
                            // ExtendField2 and ExtendField3 hold the new bill's total quantity and
                            // tax-inclusive amount, ExtendField4 links back to the source as "C,"
                            // plus its id, and ExtendField14 marks the current user as owner.
                            modBillOne.ExtendField2 = nproductNum.ToString();
                            modBillOne.ExtendField3 = nAmount.ToString();
                            modBillOne.ExtendField4 = "C," + sID;
                            modBillOne.ExtendField14 = Portal.gc.UserName;
                            BLLFactory<GarvoDex_Bill>.Instance.Insert(modBillOne);
                            // The counters reset so that the next group starts empty.
                            nMerIndex = 0;
                            virtaulLineAmount = 0;
                            billdetails.Clear();
                        }
                    }
                    // Once all parts are inserted, the source bill is marked with Status 100,
                    // again with quotes doubled in the id.
                    string updSql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (sID ?? "").Replace("'", "''"));
                    BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text,updSql);
                }
                MessageDxUtil.ShowTips("发票拆分成功。");
                // The grid is reloaded so the new bills and the source bill's new status appear.
                BindData();
            }
            catch (Exception ex)
            {
                // Decimal division by a zero unit price in the cut above raises
                // DivideByZeroException, which ends here together with lookup and insert errors.
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }

        }

        /// <summary>
        /// Splits the chosen bill by line count only: its lines keep SortV order and are cut into
        /// consecutive groups of logSet, with no amounts changed. Example: 25 lines with logSet 10
        /// give C-X-M01 and C-X-M02 with 10 lines each, and C-X-M03 with 5.
        /// </summary>
        private void ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                var global = new PageGlobal().GetGlobalParameter();
                if (global == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                int logSet = Common.convert(global.MaxDetailNum);
                //判断是否可以拆分,即超过明细行数才可以拆分
                if (logSet <= 0)
                {
                    MessageDxUtil.ShowError("请在系统参数中设置明细最大行数。");
                    return;
                }

                // The selection and ownership rules match the capped split: checked rows first,
                // then the first selected row, then exactly one bill.
                var lstIndex = winGridView1.GetCheckedRows();
                //判断是否有勾选发票
                if (lstIndex.Count == 0)
                {
                    if (winGridView1.gridView1.GetSelectedRows().Length > 0)
                    {
                        int sel = winGridView1.gridView1.GetSelectedRows()[0];
                        lstIndex.Add(sel);
                    }
                    else
                    {
                        return;
                    }
                }
                if (lstIndex.Count != 1)
                {
                    MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                    return;
                }

                var bOK = !Portal.gc.UserName.Equals("admin") && (!Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod));
                if (bOK)//是普通用户
                {
                    if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(lstIndex[0], "ExtendField14")))
                    {
                        MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                        return;
                    }
                }

                foreach (var i in lstIndex)
                {
                    var sID = winGridView1.GridView1.GetRowCellDisplayText(i, "ID");
                    var modBill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(sID);

                    var qbr = string.Format(" BillID='{0}'", (sID ?? "").Replace("'", "''"));
                    var listDetail = BLLFactory<GarvoDex_BillRelation>.Instance.Find(qbr);
                    // SortV order decides which lines end up together on each new bill.
                    listDetail = listDetail.OrderBy(a => a.SortV).ToList();

                    //单据行数判断
                    if (listDetail.Count <= logSet)
                    {
                        // Only a bill with more lines than logSet is split; a bill with exactly
                        // logSet lines is refused.
                        MessageDxUtil.ShowError(string.Format("当前单据无需拆分，单据商品明细大于{0}行的才可以拆分。", logSet));
                        return;
                    }

                    List<GarvoDex_BillRelationInfo> billdetails = new List<GarvoDex_BillRelationInfo>();
                    int nMerIndex = 0;
                    int nMonthCount = 0;
                    string sMon = "";
                    for (int index = 0; index < listDetail.Count; index++)
                    {
                        billdetails.Add(listDetail[index]);
                        nMerIndex++;

                        // A group closes at logSet lines or at the last line, whichever comes
                        // first.
                        if (nMerIndex == logSet || index == listDetail.Count - 1)
                        {
                            nMonthCount++;
                            if (nMonthCount < 10)
                                sMon = "0" + nMonthCount;
                            else
                                sMon = nMonthCount.ToString();

                            GarvoDex_BillInfo modBillOne = new GarvoDex_BillInfo();
                            modBillOne.ID = GenerateId();
                            modBillOne.SaleNo = "C-" + modBill.SaleNo + "-M" + sMon;
                            modBillOne.Status = modBill.Status;
                            modBillOne.Type = modBill.Type;
                            modBillOne.BtypeId = modBill.BtypeId;
                            modBillOne.CustomerName = modBill.CustomerName;
                            modBillOne.CustomerDutyNo = modBill.CustomerDutyNo;
                            modBillOne.CustomerInfo = modBill.CustomerInfo;
                            modBillOne.CustomerTelephone = modBill.CustomerTelephone;
                            modBillOne.CustomerBankName = modBill.CustomerBankName;
                            modBillOne.CustomerBank = modBill.CustomerBank;
                            modBillOne.Payee = modBill.Payee;
                            modBillOne.Reviewer = modBill.Reviewer;
                            modBillOne.ExtendField1 = modBill.ExtendField1;
                            modBillOne.CreateTime = DateTime.Now;
                            // Unlike the capped split, this one also copies ExtendField9 and
                            // ExtendField10 here, and ExtendField5 further down, from the source
                            // bill.
                            modBillOne.ExtendField9 = modBill.ExtendField9;
                            modBillOne.ExtendField10 = modBill.ExtendField10;
                            decimal nproductNum = 0;
                            decimal nAmount = 0;

                            foreach (var bill in billdetails)
                            {
                                // The totals stored in ExtendField2 and ExtendField3 are plain
                                // sums, since no line is cut here.
                                nproductNum += bill.ProductNum;
                                nAmount += bill.AmountInDuty;

                                // Each line is inserted again with a new id under the new bill,
                                // with its amounts unchanged.
                                bill.ID = GenerateId();
                                bill.BillID = modBillOne.ID;
                                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(bill);
                            }
                            modBillOne.ExtendField2 = nproductNum.ToString();
                            modBillOne.ExtendField3 = nAmount.ToString();
                            modBillOne.ExtendField4 = "C," + sID;
                            modBillOne.ExtendField5 = modBill.ExtendField5;
                            modBillOne.ExtendField14 = Portal.gc.UserName;
                            BLLFactory<GarvoDex_Bill>.Instance.Insert(modBillOne);
                            nMerIndex = 0;
                            billdetails.Clear();
                        }
                    }
                    // The source bill is marked with Status 100 only after every group has been
                    // inserted.
                    string updSql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (sID ?? "").Replace("'", "''"));
                    BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text,updSql);
                }
                MessageDxUtil.ShowTips("发票拆分成功。");
                BindData();
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }
    }
}

/*
 * Splits one chosen bill into a new derived bill whose line amounts add up to the amount typed
 * into txtInvoiceAmount. The split is either in proportion to quantity or in whole-number shares
 * per line. Both handlers load the bill's lines, take the gap between the entered amount and the
 * current line total, and spread that gap over lines not marked ExtendField5 "1", with the last
 * line of the list taking what is left. Marked lines are copied with their amounts unchanged.
 * Every line gets new prices and tax and is inserted under the new bill's ID before the source
 * bill is marked and the new header inserted. On an exception, a refusal or a false result, the
 * inserted lines are deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using WHC.Framework.Commons;
using WHC.Framework.BaseUI;
using WHC.Framework.ControlUtil;
using WHC.Pager.WinControl;
using DevExpress.XtraEditors;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.KP;
using DevExpress.XtraBars;
using Newtonsoft.Json;
using GarvoDex.BillingAssistant.UI.Settings;
using System.Data.Common;
using System.Web;
using ExtensionHelper;
using static WHC.Framework.Commons.Excel.NOPItExcelHelper;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// 主表单明细表单分离的带分页的增删改查dock窗体。
    /// </summary>
    public partial class FrmBill01 : BaseDock, IDelay
    {
        #region 根据分摊金额给定金额分摊
        /// <summary>
        /// 按数量分摊
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QuantitySharing_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The entered amount is the target total for the new bill's lines, not the amount to
            // add; the difference is worked out further down.
            if (string.IsNullOrEmpty(txtInvoiceAmount.Text))
            {
                MessageDxUtil.ShowError("分摊金额不可为空！");
                return;
            }
            // Splitting is refused until system parameters have been saved.
            GlobalParameter g = new PageGlobal().GetGlobalParameter();
            if (g == null)
            {
                MessageDxUtil.ShowError("请先设置系统参数。");
                return;
            }
            // Checked rows take priority. With none checked, the first selected row is used, and
            // with nothing selected the handler returns without a message.
            List<int> rowhandle = winGridView1.GetCheckedRows();
            if (rowhandle.Count == 0)
            {
                if (winGridView1.gridView1.GetSelectedRows().Length != 0)
                {
                    int rowHandle = winGridView1.gridView1.GetSelectedRows()[0];
                    rowhandle.Add(rowHandle);
                }
                else
                {
                    return;
                }
            }
            // Exactly one bill must be chosen, so the loop below runs once.
            if (rowhandle.Count != 1)
            {
                MessageDxUtil.ShowError("单据分摊只能选择一条数据。");
                return;
            }
            foreach (int row in rowhandle)
            {
                // The ID comes from the grid's display text and is used to load both the bill and
                // its lines; quotes are doubled before it goes into the filter string.
                string id = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");//单据id
                GarvoDex_BillInfo bill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);//根据单据id查询单据
                string condition = string.Format(" BillID='{0}'", id.Replace("'", "''"));
                List<GarvoDex_BillRelationInfo> billrelations = BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.Find(condition);//根据单据id查询单据详情
                // The amount is read in the current culture; text that is not a number is
                // refused here with a message.
                decimal amount;//分摊金额
                if (!decimal.TryParse(txtInvoiceAmount.Text, out amount))
                {
                    MessageDxUtil.ShowError("分摊金额格式不正确！");
                    return;
                }
                // An equal amount ends the handler before anything is written. The source bill's
                // ExtendField3 is compared here, and the new bill later stores its own line total
                // in that same field.
                if (amount == Convert.ToDecimal(bill.ExtendField3))
                {
                    System.Windows.Forms.MessageBox.Show("分摊金额与单据" + bill.SaleNo + "开票金额一致，无需分摊！");
                    BindData();
                    return;
                }
                // Amount sums every line, marked ones included, while the divisor below uses only
                // the quantity on unmarked lines, so the whole gap falls on lines that can still
                // change.
                decimal Amount = billrelations.Sum(billrelationinfo => billrelationinfo.AmountInDuty);//货品金额总和
                decimal AmountAll = billrelations.Sum(billrelationinfo => billrelationinfo.ProductNum);//货品数量总和
                decimal AmountAllKp = billrelations.Where(billrelationinfo => billrelationinfo.ExtendField5 == "1").Sum(billrelationinfo => billrelationinfo.ProductNum);//已开票的货品数量总和
                // The new bill copies customer, bank, payee and type data from the source. Its
                // SaleNo is "F-", the source SaleNo, a dash, today's date as yyyyMMdd and the new
                // ID.
                GarvoDex_BillInfo bt = new GarvoDex_BillInfo();
                bt.ID = GenerateId();
                bt.SaleNo = "F-" + bill.SaleNo + "-" + (System.DateTime.Now.ToString("yyyyMMdd") + bt.ID.ToString());
                bt.Status = bill.Status;
                bt.Type = bill.Type;
                bt.BtypeId = bill.BtypeId;
                bt.CustomerName = bill.CustomerName;
                bt.CustomerDutyNo = bill.CustomerDutyNo;
                bt.CustomerInfo = bill.CustomerInfo;
                bt.CustomerTelephone = bill.CustomerTelephone;
                bt.CustomerBankName = bill.CustomerBankName;
                bt.CustomerBank = bill.CustomerBank;
                bt.Payee = bill.Payee;
                bt.Reviewer = bill.Reviewer;
                bt.ExtendField1 = bill.ExtendField1;
                bt.CreateTime = System.DateTime.Now;
                try
                {
                    // A target below the current total gives a negative gap, which lowers the
                    // unmarked line amounts in the same way.
                    decimal invoiceAmount = amount - Amount;//分摊金额与现有货品金额的差额
                    decimal invoiceAmountNew = invoiceAmount;//该单据可用于分摊的金额
                    // With no lines, or with all quantity on marked lines, the divisor is zero and
                    // decimal division throws. The catch then handles it before any line is
                    // inserted.
                    decimal invoiceAmountNewOne = invoiceAmount / (AmountAll - AmountAllKp);//每个商品可分摊的金额
                    decimal total = 0;//分摊总金额
                    bool status = true;//没有负数
                    // billrelationscount counts down over all lines, marked ones included, so it
                    // reaches 1 only at the last line of the list.
                    int billrelationscount = billrelations.Count;//记数
                    decimal total1 = 0;
                    decimal total2 = 0;
                    // The loaded line objects are changed in memory and inserted as new rows with
                    // new IDs under bt.ID; this handler does not update the source bill's own line
                    // rows.
                    foreach (GarvoDex_BillRelationInfo billRelation in billrelations)
                    {
                        // Marked lines keep their amounts and prices but still count toward the
                        // new bill's quantity and amount totals.
                        if (billRelation.ExtendField5 == "1")
                        {
                            billRelation.BillID = bt.ID;
                            billRelation.ID = GenerateId();
                            total1 += billRelation.ProductNum;
                            total2 += billRelation.AmountInDuty;
                            BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.Insert(billRelation);
                            billrelationscount--;
                            continue;
                        }
                        if (billrelationscount > 1)
                        {
                            // Every unmarked line except the last gets its quantity times the
                            // per-unit share, rounded to cents away from zero. Example: gap 300,
                            // quantities 2 and 3, per unit 60, so the first line gets 120.
                            decimal d = Math.Round(billRelation.ProductNum * invoiceAmountNewOne, 2, MidpointRounding.AwayFromZero);
                            billRelation.AmountInDuty += d;
                            total += d;
                        }
                        else
                        {
                            // The last line takes whatever is left, which absorbs the rounding. In
                            // the example it gets 300 - 120 = 180. With a gap of 100 over three
                            // lines of quantity 1, the shares are 33.33, 33.33 and 33.34. This
                            // applies only when the last line of the list is unmarked.
                            billRelation.AmountInDuty += invoiceAmountNew - total;
                        }
                        // Both unit prices divide by ProductNum, so a line with zero quantity
                        // throws here. Lines already inserted before the failure are removed by
                        // the catch.
                        billRelation.PriceInDuty = billRelation.AmountInDuty / billRelation.ProductNum;//含税单价
                        // DutyPercent is a whole percentage. Example: 113.00 with DutyPercent 13
                        // gives tax 13.00 (to the cent) and 100.00 without tax.
                        billRelation.DutyNum = TaxIn(billRelation.AmountInDuty, billRelation.DutyPercent);
                        // Because the amount without tax is taken as the adjusted amount minus
                        // DutyNum, AmountNoDuty plus DutyNum equals AmountInDuty on each line.
                        billRelation.AmountNoDuty = billRelation.AmountInDuty - billRelation.DutyNum;
                        billRelation.PriceNoDuty = billRelation.AmountNoDuty / billRelation.ProductNum;//不含税单价
                        // These running totals become ExtendField2 and ExtendField3 of the new
                        // bill and are compared with the target below.
                        total1 += billRelation.ProductNum;
                        total2 += billRelation.AmountInDuty;
                        billRelation.BillID = bt.ID;
                        billRelation.ID = GenerateId();
                        BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.Insert(billRelation);
                        billrelationscount--;
                    }
                    // ExtendField2 holds the total quantity and ExtendField3 the total amount with
                    // tax. ExtendField4 links back to the source as "F," followed by its ID.
                    bt.ExtendField2 = total1.ToString();
                    bt.ExtendField3 = total2.ToString();
                    bt.ExtendField4 = "F," + id;
                    bt.ExtendField5 = bill.ExtendField5;
                    bt.ExtendField9 = bill.ExtendField9;
                    bt.ExtendField10 = bill.ExtendField10;
                    // Any remainder that is not carried, or any rounding in the decimal sums,
                    // makes total2 differ from the target. The user then decides whether to go on.
                    // Choosing No removes the inserted lines.
                    if (total2 != Convert.ToDecimal(amount))
                    {
                        // Yes follows the same path as an exact match, and No drops to the cleanup
                        // after this block.
                        if (MessageBox.Show("按数量进行分摊：分摊后开票金额与分摊金额有误差，是否继续？", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            if (status)
                            {
                                // The original bill is marked with Status 100 before the new bill
                                // is inserted. If the insert then fails, the original is still
                                // marked; the new lines are removed and 分摊失败 is shown.
                                string updateSql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", id.Replace("'", "''"));//更改单据状态
                                // The update's result decides whether the header is inserted; a
                                // false result falls through to the cleanup that deletes the new
                                // lines.
                                bool BillStatus = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, updateSql);
                                if (BillStatus)
                                {
                                    // The current user name is stored on the new bill as
                                    // ExtendField14 just before the insert.
                                    bt.ExtendField14 = Portal.gc.UserName;
                                    bool billinfo = BLLFactory<GarvoDex_Bill>.Instance.Insert(bt);
                                    if (billinfo)
                                    {
                                        System.Windows.Forms.MessageBox.Show("操作成功");
                                        BindData();
                                        // Returning here keeps the cleanup after this block from
                                        // deleting the lines of a completed split.
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", bt.ID));//删除货品与单据的关系
                                System.Windows.Forms.MessageBox.Show("分摊失败");
                                BindData();
                                return;
                            }
                        }
                    }
                    else
                    {
                        // An exact match goes straight to marking the source and inserting the
                        // header, with no prompt.
                        if (status)
                        {
                            string updateSql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", id.Replace("'", "''"));//更改单据状态
                            bool BillStatus = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, updateSql);
                            if (BillStatus)
                            {
                                bt.ExtendField14 = Portal.gc.UserName;
                                bool billinfo = BLLFactory<GarvoDex_Bill>.Instance.Insert(bt);
                                if (billinfo)
                                {
                                    System.Windows.Forms.MessageBox.Show("操作成功");
                                    BindData();
                                    return;
                                }
                            }
                        }
                        else
                        {
                            BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", bt.ID));//删除货品与单据的关系
                            System.Windows.Forms.MessageBox.Show("分摊失败");
                            BindData();
                            return;
                        }
                    }
                    // Reached after No, a false status update or a false header insert.
                    BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", bt.ID));//删除货品与单据的关系
                    System.Windows.Forms.MessageBox.Show("分摊失败");
                    BindData();
                }
                catch (Exception ex)
                {
                    LogTextHelper.Error(ex);
                    // On a zero divisor nothing has been inserted yet, so this delete finds no
                    // rows.
                    BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", bt.ID));
                    MessageDxUtil.ShowError(ex.Message);
                }
            }
        }
        #endregion
        #region 根据分摊金额给定金额分摊
        /// <summary>
        /// 按行数分摊
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumberSharing_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The same input checks and row choice apply as in the quantity handler; only the
            // share given to each line differs.
            if (string.IsNullOrEmpty(txtInvoiceAmount.Text))
            {
                MessageDxUtil.ShowError("分摊金额不可为空！");
                return;
            }
            GlobalParameter g = new PageGlobal().GetGlobalParameter();
            if (g == null)
            {
                MessageDxUtil.ShowError("请先设置系统参数。");
                return;
            }
            List<int> rowhandle = winGridView1.GetCheckedRows();
            if (rowhandle.Count == 0)
            {
                if (winGridView1.gridView1.GetSelectedRows().Length != 0)
                {
                    int rowHandle = winGridView1.gridView1.GetSelectedRows()[0];
                    rowhandle.Add(rowHandle);
                }
                else
                {
                    return;
                }
            }
            if (rowhandle.Count != 1)
            {
                MessageDxUtil.ShowError("单据分摊只能选择一条数据。");
                return;
            }
            foreach (int row in rowhandle)
            {
                string id = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");//单据id
                GarvoDex_BillInfo bill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);//根据单据id查询单据
                string condition = string.Format(" BillID='{0}'", id.Replace("'", "''"));
                List<GarvoDex_BillRelationInfo> billrelations = BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.Find(condition);//根据单据id查询单据详情
                decimal amount;//分摊金额
                if (!decimal.TryParse(txtInvoiceAmount.Text, out amount))
                {
                    MessageDxUtil.ShowError("分摊金额格式不正确！");
                    return;
                }
                if (amount == Convert.ToDecimal(bill.ExtendField3))
                {
                    System.Windows.Forms.MessageBox.Show("分摊金额与单据" + bill.SaleNo + "开票金额一致，无需分摊！");
                    BindData();
                    return;
                }
                decimal Amount = billrelations.Sum(billrelationinfo => billrelationinfo.AmountInDuty);//货品金额总和
                // AmountAllKp here counts marked lines rather than summing their quantity.
                int AmountAllKp = billrelations.Count(billrelationinfo => billrelationinfo.ExtendField5 == "1");//已开票的货品行数
                GarvoDex_BillInfo bt = new GarvoDex_BillInfo();
                bt.ID = GenerateId();
                bt.SaleNo = "F-" + bill.SaleNo + "-" + (System.DateTime.Now.ToString("yyyyMMdd") + bt.ID.ToString());
                bt.Status = bill.Status;
                bt.Type = bill.Type;
                bt.BtypeId = bill.BtypeId;
                bt.CustomerName = bill.CustomerName;
                bt.CustomerDutyNo = bill.CustomerDutyNo;
                bt.CustomerInfo = bill.CustomerInfo;
                bt.CustomerTelephone = bill.CustomerTelephone;
                bt.CustomerBankName = bill.CustomerBankName;
                bt.CustomerBank = bill.CustomerBank;
                bt.Payee = bill.Payee;
                bt.Reviewer = bill.Reviewer;
                bt.ExtendField1 = bill.ExtendField1;
                bt.CreateTime = System.DateTime.Now;
                try
                {
                    decimal invoiceAmount = amount - Amount;//分摊金额与现有货品金额的差额
                    decimal invoiceAmountNew = invoiceAmount;//该单据可用于分摊的金额
                    // The gap is divided by the number of unmarked lines. With no lines, or all
                    // lines marked "1", the divisor is zero and the catch handles the exception
                    // before any insert.
                    decimal invoiceAmountNewOne = invoiceAmount / (billrelations.Count - AmountAllKp);//每行货品可分摊的金额
                    decimal total = 0;//分摊总金额
                    bool status = true;//没有负数
                    int billrelationscount = billrelations.Count;//记数
                    decimal total1 = 0;
                    decimal total2 = 0;
                    foreach (GarvoDex_BillRelationInfo billRelation in billrelations)
                    {
                        if (billRelation.ExtendField5 == "1")
                        {
                            billRelation.BillID = bt.ID;
                            billRelation.ID = GenerateId();
                            total1 += billRelation.ProductNum;
                            total2 += billRelation.AmountInDuty;
                            BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.Insert(billRelation);
                            billrelationscount--;
                            continue;
                        }
                        if (billrelationscount > 1)
                        {
                            // The cast truncates toward zero, so each line except the last gets a
                            // whole-number share. Example: a gap of 100 over three unmarked lines
                            // is 33.33... per line, giving 33 and 33.
                            int d = (int)invoiceAmountNewOne;
                            billRelation.AmountInDuty += d;
                            total += d;
                        }
                        else
                        {
                            // The last line takes the rest, including the dropped fractions: 100 -
                            // 66 = 34 in the example. For a gap of -100 the shares are -33, -33
                            // and -34. This applies only when the last line of the list is
                            // unmarked.
                            billRelation.AmountInDuty += invoiceAmountNew - total;
                        }
                        // A zero ProductNum throws here as in the quantity handler, and the catch
                        // removes lines already inserted.
                        billRelation.PriceInDuty = billRelation.AmountInDuty / billRelation.ProductNum;//含税单价
                        // Tax comes from the adjusted amount and the line's DutyPercent, and the
                        // amount without tax is what remains.
                        billRelation.DutyNum = TaxIn(billRelation.AmountInDuty, billRelation.DutyPercent);
                        billRelation.AmountNoDuty = billRelation.AmountInDuty - billRelation.DutyNum;
                        billRelation.PriceNoDuty = billRelation.AmountNoDuty / billRelation.ProductNum;//不含税单价
                        total1 += billRelation.ProductNum;
                        total2 += billRelation.AmountInDuty;
                        billRelation.BillID = bt.ID;
                        billRelation.ID = GenerateId();
                        // Each line is inserted before the header exists, which is why every
                        // failure path deletes by bt.ID.
                        BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.Insert(billRelation);
                        billrelationscount--;
                    }
                    // The header fields carry the same meaning as in the quantity handler: total
                    // quantity, total amount with tax, and the "F," link to the source ID.
                    bt.ExtendField2 = total1.ToString();
                    bt.ExtendField3 = total2.ToString();
                    bt.ExtendField4 = "F," + id;
                    bt.ExtendField5 = bill.ExtendField5;
                    bt.ExtendField9 = bill.ExtendField9;
                    bt.ExtendField10 = bill.ExtendField10;
                    // When the last line of the list is unmarked, the new amounts sum to Amount
                    // plus the gap, which equals the target. A mismatch here therefore means the
                    // last line was marked "1" and the remainder went unplaced.
                    if (total2 != Convert.ToDecimal(amount))
                    {
                        if (MessageBox.Show("按行数进行分摊：分摊后开票金额与分摊金额有误差，是否继续？", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            if (status)
                            {
                                // The source bill is set to Status 100 before the derived bill is
                                // inserted. A failed insert therefore leaves the source marked
                                // with no new bill; its lines are removed and 分摊失败 is shown.
                                string updateSql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", id.Replace("'", "''"));//更改单据状态
                                // A false update result skips the header insert and falls through
                                // to the cleanup below.
                                bool BillStatus = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, updateSql);
                                if (BillStatus)
                                {
                                    // The current user name is stored on the new bill as
                                    // ExtendField14.
                                    bt.ExtendField14 = Portal.gc.UserName;
                                    bool billinfo = BLLFactory<GarvoDex_Bill>.Instance.Insert(bt);
                                    if (billinfo)
                                    {
                                        System.Windows.Forms.MessageBox.Show("操作成功");
                                        BindData();
                                        // Returning here keeps the cleanup after this block from
                                        // deleting the lines of a completed split.
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", bt.ID));//删除货品与单据的关系
                                System.Windows.Forms.MessageBox.Show("分摊失败");
                                BindData();
                                return;
                            }
                        }
                    }
                    else
                    {
                        // An exact match skips the prompt and goes straight to marking the source
                        // and inserting the header.
                        if (status)
                        {
                            string updateSql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", id.Replace("'", "''"));//更改单据状态
                            bool BillStatus = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, updateSql);
                            if (BillStatus)
                            {
                                bt.ExtendField14 = Portal.gc.UserName;
                                bool billinfo = BLLFactory<GarvoDex_Bill>.Instance.Insert(bt);
                                if (billinfo)
                                {
                                    System.Windows.Forms.MessageBox.Show("操作成功");
                                    BindData();
                                    // This return also skips the cleanup below, which would
                                    // otherwise remove the committed lines.
                                    return;
                                }
                            }
                        }
                        else
                        {
                            BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", bt.ID));//删除货品与单据的关系
                            System.Windows.Forms.MessageBox.Show("分摊失败");
                            BindData();
                            return;
                        }
                    }
                    // Reached after No, a false status update or a false header insert; the lines
                    // inserted under bt.ID are deleted.
                    BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", bt.ID));//删除货品与单据的关系
                    System.Windows.Forms.MessageBox.Show("分摊失败");
                    BindData();
                }
                catch (Exception ex)
                {
                    LogTextHelper.Error(ex);
                    // Exceptions end here; the delete by bt.ID removes whatever lines were
                    // inserted before the failure.
                    BLLFactory<GarvoDex.BillingAssistant.BLL.GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", bt.ID));
                    MessageDxUtil.ShowError(ex.Message);
                }
            }
        }
        #endregion
    }
}

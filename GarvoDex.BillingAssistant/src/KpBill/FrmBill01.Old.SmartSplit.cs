/*
 * Handles the smart-split menu command. A dialog picks an invoice type and one of six split
 * methods, and both choices are saved to the global parameters. The matching branch then turns the
 * one chosen bill's detail rows into new bills whose amounts stay within that type's cap. Each
 * branch repeats the same guards: a positive cap, exactly one row, and ownership or permission. It
 * then reads the bill and its rows through the BLL factory and inserts new bill headers with
 * re-pointed detail rows. Finally it sets the original's Status to 100 and refreshes the grid. New
 * bill numbers are the original sale number plus a running two-digit counter; in the last four
 * methods that counter is the member SplitNo, passed to CreateOrderForSplit and reset by the error
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;

using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using WHC.Framework.ManageUser;
using WHC.Framework.BaseDAO;

using GarvoDex.KP;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.UI.Inf;
using GarvoDex.BillingAssistant.UI.Other;


namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : WHC.Framework.BaseUI.BaseDock, IDelay
    {
       /// <summary>
       /// The first radio group (1, 2, 6, otherwise) picks the invoice type, and with it which cap
       /// and tax rate apply. The second group (3, 4, 5, 7, 8, otherwise) picks the split method
       /// and so which branch below runs. Validation failures return early with a message, and
       /// anything thrown inside the try is logged and shown rather than passed to the caller.
       /// </summary>
       void ToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            //智能拆分
            using (FrmBillType f = new FrmBillType())

            // Cancelling the dialog does nothing: no parameters are saved and no bill is touched.
            if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The stored global settings supply the per-type caps and tax rates read below,
                // and they are also the object the two flags are saved back into.
                var model = new GarvoDex.BillingAssistant.UI.Settings.PageGlobal().GetGlobalParameter();
                if (model == null)
                {
                    // Without stored settings there is no cap to split against, so the command
                    // stops before anything is saved.
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                // Records the chosen invoice type as 1 to 4. Option 4 is the case where none of
                // radioButton1, 2 or 6 is checked; every branch then finds no cap for it, leaves
                // MaxInvoiceNoDuty at 0 and stops at the positive-cap check.
                if (f.radioButton1.Checked)
                    model.FlagSplitOrderState = "1";
                else if (f.radioButton2.Checked)
                    model.FlagSplitOrderState = "2";
                else if (f.radioButton6.Checked)
                    model.FlagSplitOrderState = "3";
                else
                    model.FlagSplitOrderState = "4";

                // Records the split method as 1 to 6 in the same order as the branches of the try
                // block below, so the saved flag and the branch taken always agree.
                if (f.radioButton3.Checked)
                    model.FlagSplitOrder = "1";
                else if (f.radioButton4.Checked)
                    model.FlagSplitOrder = "2";
                else if (f.radioButton5.Checked)
                    model.FlagSplitOrder = "3";
                else if (f.radioButton7.Checked)
                    model.FlagSplitOrder = "4";
                else if (f.radioButton8.Checked)
                    model.FlagSplitOrder = "5";
                else
                    model.FlagSplitOrder = "6";

                // The save happens before the try and before any validation, so the user's choices
                // are kept even when the split is later refused or fails. An exception thrown by
                // this save is not caught by the handler below.
                new GarvoDex.BillingAssistant.UI.Settings.PageGlobal().SaveGlobalParameter(model);
                // Inserts happen one at a time as pieces are built. When something throws, the
                // catch logs and reports it, pieces already inserted stay, and the original is not
                // marked, because its status update comes last.
                try
                {
                    // Method 1 works on tax-inclusive amounts. Rows are packed into bills up to
                    // the tax-inclusive cap, and a single row above the cap is cut into a capped
                    // piece plus a remainder that is packed again.
                    if (f.radioButton3.Checked)
                    {
                        #region 按照单行金额拆分
                        decimal MaxInvoiceNoDuty = 0;
                        decimal ChangNo = 0;//变动的总金额
                        int dutyRate = 0;
                        if (f.radioButton1.Checked)
                        {
                            //最大限额转换
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVPlainInvoiceNoDut);
                            // In this method ChangNo is the cap including tax. Example: a cap of
                            // 100000 at a rate of 13 gives 100000 × 1.13 = 113000.
                            ChangNo = MaxInvoiceNoDuty * (1 + Convert.ToDecimal(model.PlainInvoiceDuty) / (decimal)100);
                            dutyRate = int.Parse(model.PlainInvoiceDuty);
                        }
                        else if (f.radioButton2.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVTaxInvoiceNoDuty);
                            ChangNo = MaxInvoiceNoDuty * (1 + Convert.ToDecimal(model.TaxInvoiceDuty) / (decimal)100);
                            dutyRate = int.Parse(model.TaxInvoiceDuty);
                        }
                        else if (f.radioButton6.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVElectronicInvoiceNoDuty);
                            // Electronic invoices use their own cap and rate, and the rate update
                            // further down is not applied to them.
                            ChangNo = MaxInvoiceNoDuty * (1 + Convert.ToDecimal(model.ElectronicInvoiceDuty) / (decimal)100);
                        }

                        // MaxInvoiceNoDuty is still 0 here when the fourth invoice type was
                        // chosen; it can also be zero or negative in the stored settings. Every
                        // later step compares against the cap, so it must be positive.
                        if (MaxInvoiceNoDuty <= 0)
                        {
                            MessageDxUtil.ShowError("所选发票类型的最大不含税限额应大于0。");
                            return;
                        }

                        // Checked grid rows take priority. With none checked, the first selected
                        // row is used; with nothing selected at all, the command ends without a
                        // message.
                        List<int> checkedrows = winGridView1.GetCheckedRows();
                        if (checkedrows.Count == 0)
                        {
                            if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                                return;
                            int rn = winGridView1.gridView1.GetSelectedRows()[0];
                            checkedrows.Add(rn);
                        }
                        // Only one bill may be split per run, and both the loop below and the
                        // permission check read checkedrows[0].
                        if (checkedrows.Count != 1)
                        {
                            MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                            return;
                        }

                        // Users other than admin who also lack the other-users modify permission
                        // may split only bills whose ExtendField14 shows their own user name.
                        // Every new bill below stores the splitting user there, so the pieces
                        // belong to whoever split them.
                        if (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(checkedrows[0], "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                                return;
                            }


                        // This loop runs once, because exactly one row is guaranteed above; a
                        // return inside it ends the whole handler, not just this row.
                        foreach (int rn in checkedrows)
                        {
                            // The ID is read as grid display text and is reused for the bill
                            // lookup, the row query and the final status update.
                            string BillID = winGridView1.GridView1.GetRowCellDisplayText(rn, "ID");
                            var model_bill = ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).FindByID(BillID);
                            // Single quotes in the ID are doubled so it stays one SQL string
                            // literal, and a null ID becomes an empty string.
                            string strWhere = string.Format(" BillID='{0}'", (BillID ?? "").Replace("'", "''"));
                            List<GarvoDex_BillRelationInfo> list2 = ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Find(strWhere);
                            // Rows are taken smallest first. Because a group is closed as soon as
                            // its total reaches the cap, the row just added is the only one in a
                            // closing group that can exceed the cap on its own.
                            list2 = list2.OrderBy(a => a.AmountInDuty).ToList<GarvoDex_BillRelationInfo>();
                            decimal sum = 0;
                            for (int i = 0; i < list2.Count; i++)
                                sum += list2[i].AmountInDuty;

                            // A bill whose rows total less than the tax-inclusive cap fits in one
                            // invoice, so it is refused with a message and nothing is written.
                            if (sum < ChangNo && ChangNo != 0)
                            {
                                MessageDxUtil.ShowError(string.Format("当前发票无需拆分，发票金额小于最大不含税限额！"));
                                return;
                            }

                            // SelectModelList is the current group, SplitNo numbers this bill's
                            // pieces from 1, and total is the group's running tax-inclusive sum.
                            List<GarvoDex_BillRelationInfo> SelectModelList = new List<GarvoDex_BillRelationInfo>();
                            int SplitNo = 0;
                            int countforsplitno = 0;
                            string SplitNoStr = ""; decimal total = 0;
                            // Each time the running total reaches the cap, or the rows run out, a
                            // new bill is written from the collected group.
                            for (int i = 0; i < list2.Count; i++)
                            {
                                // Zero and negative rows never join a group. A non-positive last
                                // row is still not added, but its amount enters total and it
                                // forces the final group to close.
                                if (list2[i].AmountInDuty > 0)
                                    SelectModelList.Add(list2[i]);
                                else if (i != list2.Count - 1)
                                    continue;
                                total += list2[i].AmountInDuty;

                                countforsplitno++;

                                // Example with a cap of 113: rows of 50 and 60 give a total of
                                // 110, so collecting continues; adding 70 gives 180, which closes
                                // the group.
                                if (total >= ChangNo || i == list2.Count - 1)
                                {
                                    SplitNo++;
                                    // Numbers below 10 get a leading zero, giving suffixes M01 to
                                    // M09, then M10 and up. The new SaleNo is C- plus the original
                                    // number plus that suffix.
                                    if (SplitNo < 10)
                                        SplitNoStr = "0" + SplitNo.ToString();
                                    else
                                        SplitNoStr = SplitNo.ToString();

                                    // The new bill gets a fresh ID and copies the original's
                                    // status, type, customer, payee, reviewer and ExtendField1, 9
                                    // and 10. Its totals are filled in only after the pass below
                                    // decides which rows it receives.
                                    GarvoDex_BillInfo model3 = new GarvoDex_BillInfo();
                                    model3.ID = GenerateId();
                                    model3.SaleNo = "C-" + model_bill.SaleNo + "-M" + SplitNoStr.ToString();//拆分订单号
                                    model3.Status = model_bill.Status;
                                    model3.Type = model_bill.Type;
                                    model3.BtypeId = model_bill.BtypeId;
                                    model3.CustomerName = model_bill.CustomerName;
                                    model3.CustomerDutyNo = model_bill.CustomerDutyNo;
                                    model3.CustomerInfo = model_bill.CustomerInfo;
                                    model3.CustomerTelephone = model_bill.CustomerTelephone;
                                    model3.CustomerBankName = model_bill.CustomerBankName;
                                    model3.CustomerBank = model_bill.CustomerBank;
                                    model3.Payee = model_bill.Payee;
                                    model3.Reviewer = model_bill.Reviewer;
                                    model3.ExtendField1 = model_bill.ExtendField1;//经手人
                                    model3.ExtendField9 = model_bill.ExtendField9;//业务日期
                                    model3.ExtendField10 = model_bill.ExtendField10;//发票序号
                                    model3.CreateTime = DateTime.Now;//创建日期

                                    // TotalNum and TotalMoney sum what this bill actually
                                    // receives, which can be less than the whole group when a row
                                    // is sent back.
                                    decimal TotalNum = 0;
                                    decimal TotalMoney = 0;

                                    // Whatever happens inside this pass, the bill itself is
                                    // inserted after it.
                                    foreach (GarvoDex_BillRelationInfo spModel in SelectModelList)
                                    {
                                        // Despite its name, this is the largest single
                                        // AmountInDuty in the group, recomputed on each pass. It
                                        // decides below whether the group's rows may be saved as
                                        // they are.
                                        decimal SelectModelListSumAmount = SelectModelList.Max(a => a.AmountInDuty);
                                        // A row above the cap on its own is cut: a capped piece is
                                        // saved to the new bill, and the rest stays in list2[i]
                                        // for later groups. spModel can be the very object at
                                        // list2[i], because the group holds references taken from
                                        // list2.
                                        if (spModel.AmountInDuty > ChangNo)
                                        {
                                            //判断最后一条订单（拆分订单）剩余的数据是否大于最大限额，如果大于分割单价
                                            int n = SelectModelList.Count;
                                            SelectModelList.Clear();
                                            SelectModelList.Add(list2[i]);
                                            TotalMoney = ChangNo;
                                            // The capped piece's quantity is 1 if the row's
                                            // quantity is 1. Otherwise it is the cap divided by
                                            // the unit price, rounded to the nearest whole number
                                            // (ties to even), with a minimum of 1. Example: a cap
                                            // of 113 at price 20 gives 5.65, so 6 units.
                                            TotalNum = spModel.ProductNum == 1 ? 1 : Convert.ToInt32(ChangNo / spModel.PriceInDuty) > 1 ? Convert.ToInt32(Convert.ToDecimal(ChangNo / spModel.PriceInDuty)) : 1;

                                            spModel.ID = GenerateId();
                                            spModel.BillID = model3.ID;

                                            // The remainder's amount and quantity are captured
                                            // before spModel is overwritten below, because when
                                            // spModel is list2[i] those writes change the values
                                            // being read. Example: a row of 300 for 15 units, cut
                                            // at 113 with 6 units, leaves 187 for 9 units.
                                            string ExtendField3_2 = (list2[i].AmountInDuty - TotalMoney).ToString();
                                            string ExtendField2_2 = spModel.ProductNum == 1 ? 1.ToString() : (list2[i].ProductNum - TotalNum).ToString();

                                            // The saved piece carries exactly the cap, and its
                                            // unit price is recomputed so that quantity × price
                                            // equals it, e.g. 113 / 6.
                                            spModel.AmountInDuty = TotalMoney;
                                            spModel.ProductNum = TotalNum;
                                            spModel.PriceInDuty = TotalMoney / TotalNum;

                                            ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Insert(spModel);//订单明细不够拆的那条

                                            // The remainder replaces the row's figures in list2 so
                                            // that it is collected again. A quantity of 0 or less
                                            // is treated as 1, so the unit price division is never
                                            // by zero.
                                            list2[i].AmountInDuty = Convert.ToDecimal(ExtendField3_2);
                                            if (Convert.ToDecimal(ExtendField3_2) > 0)
                                            {
                                                ExtendField2_2 = Convert.ToDecimal(ExtendField2_2) > 0 ? ExtendField2_2 : 1.ToString();
                                                list2[i].PriceInDuty = Convert.ToDecimal(ExtendField3_2) / Convert.ToDecimal(ExtendField2_2);
                                            }
                                            list2[i].ProductNum = Convert.ToDecimal(ExtendField2_2);


                                            // Together with the loop's i++, this steps back over
                                            // the n rows of this group. The rows collected before
                                            // the cut were not saved, because the group held an
                                            // over-cap row, so they are collected again along with
                                            // the reduced remainder.
                                            i = i - n;

                                            // The break ends the pass right after the group list
                                            // is cleared and refilled, so the enumeration never
                                            // advances over the changed list. This bill receives
                                            // only the capped piece.
                                            break;
                                        }

                                        TotalNum += spModel.ProductNum;
                                        TotalMoney += spModel.AmountInDuty;
                                        decimal AmountInDuty = spModel.AmountInDuty;
                                        decimal ProductNum = spModel.ProductNum;

                                        // When adding this row pushes the bill past the cap, it is
                                        // taken back out of the totals and i is stepped back once,
                                        // so the next group starts with it. Example with a cap of
                                        // 113: 50 and 60 are saved (110), while 70 would make 180
                                        // and is sent back.
                                        if (TotalMoney > ChangNo)//一条 out
                                        {
                                            TotalNum -= spModel.ProductNum;
                                            TotalMoney -= spModel.AmountInDuty;
                                            list2[i].AmountInDuty = AmountInDuty;
                                            list2[i].ProductNum = ProductNum;
                                            i = i - 1;//退回这条
                                        }
                                        else if (SelectModelListSumAmount <= ChangNo)
                                        {
                                            spModel.ID = GenerateId();
                                            spModel.BillID = model3.ID;
                                            ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Insert(spModel);
                                        }
                                    }
                                    // ExtendField2 and ExtendField3 hold the quantity and
                                    // tax-inclusive amount of the rows saved to this bill.
                                    // ExtendField4 links it to the original as C, followed by the
                                    // original ID.
                                    model3.ExtendField2 = TotalNum.ToString();
                                    model3.ExtendField3 = TotalMoney.ToString();
                                    model3.ExtendField4 = "C," + BillID;
                                    model3.ExtendField5 = model_bill.ExtendField5;
                                    model3.ExtendField14 = Portal.gc.UserName;
                                    ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).Insert(model3);
                                    //根据订单中的折扣比例反算折扣金额
                                    if (f.radioButton1.Checked)
                                    {
                                        // This runs after the bill and its rows exist, using the
                                        // new bill's ID and the invoice type's rate as a whole
                                        // number. That rate was parsed before any insert, so a rate
                                        // such as 13.5 is reported by the catch before anything is written.
                                        UpdateBillRelationInfoRate(model3.ID, dutyRate);
                                    }
                                    else if (f.radioButton2.Checked)
                                    {
                                        UpdateBillRelationInfoRate(model3.ID, dutyRate);
                                    }

                                    // Resets the group state so the next group starts empty.
                                    // SplitNo is not reset, so suffixes keep counting across the
                                    // whole bill.
                                    countforsplitno = 0;
                                    total = 0;
                                    SelectModelList.Clear();
                                }
                            }

                            // The original gets Status 100 only after every piece has been
                            // inserted, and its ID is quoted the same way as in the row query.
                            string strSql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (BillID ?? "").Replace("'", "''"));
                            ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).Update(CommandType.Text, strSql);

                        }

                        // The message and grid refresh come after the loop, so a return inside the
                        // loop skips both.
                        MessageDxUtil.ShowTips("发票拆分成功。");
                        BindData();
                        #endregion
                    }
                    else if (f.radioButton4.Checked)
                    {
                        #region 按照最大限额拆分
                        // Method 2 works on tax-exclusive amounts. Rows at or above the cap are
                        // cut into whole-cap pieces, one bill each, and all remaining rows and
                        // remainders are packed into further bills without passing the cap.
                        decimal MaxInvoiceNoDuty = 0;
                        decimal dutyPercent = 0;
                        int ChangNo = 0;//变动的税率
                        if (f.radioButton1.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVPlainInvoiceNoDut);
                            dutyPercent = Convert.ToDecimal(model.PlainInvoiceDuty) / 100;
                            // In this method ChangNo is the whole-number tax rate, not an amount;
                            // it is passed to SyncOrderData. Convert.ToInt32 rejects a fractional
                            // rate string, and the catch reports it.
                            ChangNo = Convert.ToInt32(model.PlainInvoiceDuty);
                        }
                        else if (f.radioButton2.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVTaxInvoiceNoDuty);
                            dutyPercent = Convert.ToDecimal(model.TaxInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.TaxInvoiceDuty);
                        }
                        else if (f.radioButton6.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVElectronicInvoiceNoDuty);
                            dutyPercent = Convert.ToDecimal(model.ElectronicInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.ElectronicInvoiceDuty);
                        }

                        // The same guard as in method 1: the fourth invoice type or a non-positive
                        // stored cap stops here.
                        if (MaxInvoiceNoDuty <= 0)
                        {
                            MessageDxUtil.ShowError("所选发票类型的最大不含税限额应大于0。");
                            return;
                        }

                        List<int> checkedrows = winGridView1.GetCheckedRows();
                        if (checkedrows.Count == 0)
                        {
                            if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                                return;
                            int rn = winGridView1.gridView1.GetSelectedRows()[0];
                            checkedrows.Add(rn);
                        }
                        if (checkedrows.Count != 1)
                        {
                            MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                            return;
                        }

                        if (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(checkedrows[0], "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                                return;
                            }

                        // FirstOrDefault simply returns the one row guaranteed by the count check.
                        int nRowIndex = checkedrows.FirstOrDefault();
                        string BillID = winGridView1.GridView1.GetRowCellDisplayText(nRowIndex, "ID");

                        // This runs before the bill and its rows are loaded, with the bill ID and
                        // the whole-number rate, so whatever it changes in them is already in
                        // place when they are read below.
                        SyncOrderData(BillID, ChangNo);

                        var modelBill = ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).FindByID(BillID);
                        string strWhere = string.Format(" BillID='{0}'", (BillID ?? "").Replace("'", "''"));
                        List<GarvoDex_BillRelationInfo> modelsBillRelation = ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Find(strWhere);
                        // Rows are sorted by tax-exclusive amount, and the two lists built from
                        // them keep this order.
                        modelsBillRelation = modelsBillRelation.OrderBy(a => a.AmountNoDuty).ToList<GarvoDex_BillRelationInfo>();

                        decimal total = 0;
                        for (int i = 0; i < modelsBillRelation.Count; i++)
                            total += modelsBillRelation[i].AmountNoDuty;

                        // The tax-exclusive row total is compared with the tax-exclusive cap. A
                        // bill under it is refused, and nothing is written.
                        if (total < MaxInvoiceNoDuty && MaxInvoiceNoDuty != 0)
                        {
                            MessageDxUtil.ShowError(string.Format("当前发票无需拆分，发票不含税金额小于最大不含税限额！"));
                            return;
                        }

                        //根据订单中的折扣比例反算折扣金额
                        if (f.radioButton1.Checked)
                        {
                            // This is applied to the original bill's rows, which are then read
                            // again so the objects split below carry the recomputed values.
                            UpdateBillRelationInfoRate(BillID, int.Parse(model.PlainInvoiceDuty));
                        }
                        else if (f.radioButton2.Checked)
                        {
                            UpdateBillRelationInfoRate(BillID, int.Parse(model.TaxInvoiceDuty));
                        }
                        modelsBillRelation = ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Find(strWhere);
                        modelsBillRelation = modelsBillRelation.OrderBy(a => a.AmountNoDuty).ToList<GarvoDex_BillRelationInfo>();

                        //循环1：订单可以分拆成几个订单              
                        int SplitNo = 0;
                        string SplitNoStr = ""; decimal ProductNumTotal = 0;
                        List<GarvoDex_BillRelationInfo> SelectModelList = new List<GarvoDex_BillRelationInfo>();
                        // Rows whose tax-exclusive amount reaches the cap are cut into whole-cap
                        // pieces, and the rest go straight to packing. Example with a cap of
                        // 100000: a row of 250000 goes to modelsGT and a row of 30000 to modelsLT.
                        var modelsGT = modelsBillRelation.Where(o => o.AmountNoDuty >= MaxInvoiceNoDuty).ToList();
                        var modelsLT = modelsBillRelation.Where(o => o.AmountNoDuty < MaxInvoiceNoDuty).ToList();
                        foreach (var m in modelsGT)
                        {
                            // Despite its name, this is a quantity: the number of units that make
                            // exactly one cap. Example: a cap of 100000 at unit price 1000 gives
                            // 100 units. A zero unit price throws here, and the catch reports it.
                            decimal spPriceNoDuty = MaxInvoiceNoDuty / m.PriceNoDuty;//拆分数量_按照订单明细进行拆分
                            // A row that is not a whole multiple of the cap yields floor(amount /
                            // cap) full pieces plus a remainder row. Example: 250000 gives 2
                            // pieces and a remainder of 50000.
                            if (m.AmountNoDuty % MaxInvoiceNoDuty != 0)
                            {
                                // Math.Floor returns a whole decimal, so its text parses as an
                                // int.
                                int orderCount = int.Parse(Math.Floor(m.AmountNoDuty / MaxInvoiceNoDuty).ToString());
                                decimal balanceAmount = m.AmountNoDuty % MaxInvoiceNoDuty;
                                for (int i = 0; i < orderCount; i++)
                                {
                                    // Suffix numbering continues across every piece of this bill,
                                    // both here and in the packing loop below.
                                    SplitNo++;
                                    if (SplitNo < 10)
                                        SplitNoStr = "0" + SplitNo.ToString();
                                    else
                                        SplitNoStr = SplitNo.ToString();
                                    GarvoDex_BillInfo modelBillTemp = new GarvoDex_BillInfo();
                                    modelBillTemp.ID = GenerateId();
                                    modelBillTemp.SaleNo = "C-" + modelBill.SaleNo + "-M" + SplitNoStr.ToString();
                                    modelBillTemp.Status = modelBill.Status;
                                    modelBillTemp.Type = modelBill.Type;
                                    modelBillTemp.BtypeId = modelBill.BtypeId;
                                    modelBillTemp.CustomerName = modelBill.CustomerName;
                                    modelBillTemp.CustomerDutyNo = modelBill.CustomerDutyNo;
                                    modelBillTemp.CustomerInfo = modelBill.CustomerInfo;
                                    modelBillTemp.CustomerTelephone = modelBill.CustomerTelephone;
                                    modelBillTemp.CustomerBankName = modelBill.CustomerBankName;
                                    modelBillTemp.CustomerBank = modelBill.CustomerBank;
                                    modelBillTemp.Payee = modelBill.Payee;
                                    modelBillTemp.Reviewer = modelBill.Reviewer;
                                    modelBillTemp.ExtendField1 = modelBill.ExtendField1;//经手人
                                    modelBillTemp.CreateTime = DateTime.Now;//创建日期

                                    modelBillTemp.ExtendField5 = modelBill.ExtendField5;
                                    modelBillTemp.ExtendField9 = modelBill.ExtendField9;//业务日期
                                    modelBillTemp.ExtendField10 = modelBill.ExtendField10;//发票序号

                                    // Each piece bill records the per-piece quantity in
                                    // ExtendField2. ExtendField3 holds the cap grossed up by the
                                    // row's own DutyPercent, e.g. 100000 at 13 gives 113000.
                                    modelBillTemp.ExtendField2 = spPriceNoDuty.ToString();
                                    modelBillTemp.ExtendField3 = (MaxInvoiceNoDuty * (1 + Convert.ToDecimal(m.DutyPercent) / 100)).ToString();//订单不含税金额,订单合计金额
                                    modelBillTemp.ExtendField4 = "C," + BillID;
                                    modelBillTemp.ExtendField14 = Portal.gc.UserName;

                                    ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).Insert(modelBillTemp);

                                    // m2 is built from m by the mapping call and is then
                                    // re-pointed to the new bill with a fresh ID. The loaded row m
                                    // is left to describe the remainder.
                                    GarvoDex_BillRelationInfo m2 = ClassUtils.Mapper<GarvoDex_BillRelationInfo, GarvoDex_BillRelationInfo>(m);//克隆一个替换
                                    m2.ID = GenerateId();
                                    m2.BillID = modelBillTemp.ID;
                                    m2.ProductNum = spPriceNoDuty;
                                    // Amounts are rebuilt from quantity and price. The
                                    // tax-inclusive figure is rounded to two places through the N2
                                    // text form, which decimal.Parse reads back under the same
                                    // culture. Example: 100 × 1000 = 100000, and × 1.13 =
                                    // 113000.00, so DutyNum is 13000.
                                    m2.AmountNoDuty = m2.ProductNum * m2.PriceNoDuty;
                                    m2.AmountInDuty = decimal.Parse((m2.AmountNoDuty * (1 + Convert.ToDecimal(m2.DutyPercent) / 100)).ToString("N2"));
                                    m2.DutyNum = m2.AmountInDuty - m2.AmountNoDuty;

                                    ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Insert(m2);
                                }
                                // The leftover below the cap becomes a new row for packing.
                                // Example: 50000 at price 1000 is 50 units.
                                GarvoDex_BillRelationInfo m3 = ClassUtils.Mapper<GarvoDex_BillRelationInfo, GarvoDex_BillRelationInfo>(m);//克隆一个替换
                                m3.ProductNum = balanceAmount / m3.PriceNoDuty;//尾部剩余数量
                                m3.AmountNoDuty = balanceAmount;
                                m3.AmountInDuty = decimal.Parse((m3.AmountNoDuty * (1 + Convert.ToDecimal(m3.DutyPercent) / 100)).ToString("N2"));
                                m3.DutyNum = m3.AmountInDuty - m3.AmountNoDuty;

                                // The remainder row is added without a new ID or BillID; both are
                                // assigned when the packing loop saves it.
                                modelsLT.Add(m3);
                            }
                            else
                            {
                                // An exact multiple produces only full pieces and leaves nothing
                                // for packing. Example: 200000 against a cap of 100000 gives two
                                // bills.
                                int orderCount = int.Parse(Math.Floor(m.AmountNoDuty / MaxInvoiceNoDuty).ToString());
                                for (int i = 0; i < orderCount; i++)
                                {
                                    SplitNo++;
                                    if (SplitNo < 10)
                                        SplitNoStr = "0" + SplitNo.ToString();
                                    else
                                        SplitNoStr = SplitNo.ToString();
                                    GarvoDex_BillInfo modelBillTemp = new GarvoDex_BillInfo();
                                    modelBillTemp.ID = GenerateId();
                                    modelBillTemp.SaleNo = "C-" + modelBill.SaleNo + "-M" + SplitNoStr.ToString();
                                    modelBillTemp.Status = modelBill.Status;
                                    modelBillTemp.Type = modelBill.Type;
                                    modelBillTemp.BtypeId = modelBill.BtypeId;
                                    modelBillTemp.CustomerName = modelBill.CustomerName;
                                    modelBillTemp.CustomerDutyNo = modelBill.CustomerDutyNo;
                                    modelBillTemp.CustomerInfo = modelBill.CustomerInfo;
                                    modelBillTemp.CustomerTelephone = modelBill.CustomerTelephone;
                                    modelBillTemp.CustomerBankName = modelBill.CustomerBankName;
                                    modelBillTemp.CustomerBank = modelBill.CustomerBank;
                                    modelBillTemp.Payee = modelBill.Payee;
                                    modelBillTemp.Reviewer = modelBill.Reviewer;
                                    modelBillTemp.ExtendField1 = modelBill.ExtendField1;//经手人
                                    modelBillTemp.CreateTime = DateTime.Now;//创建日期
                                    modelBillTemp.ExtendField2 = spPriceNoDuty.ToString();
                                    modelBillTemp.ExtendField3 = (MaxInvoiceNoDuty * (1 + Convert.ToDecimal(m.DutyPercent) / 100)).ToString();//订单不含税金额,订单合计金额
                                    modelBillTemp.ExtendField4 = "C," + BillID;
                                    modelBillTemp.ExtendField5 = modelBill.ExtendField5;
                                    modelBillTemp.ExtendField9 = modelBill.ExtendField9;//业务日期
                                    modelBillTemp.ExtendField10 = modelBill.ExtendField10;//发票序号
                                    modelBillTemp.ExtendField14 = Portal.gc.UserName;

                                    ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).Insert(modelBillTemp);

                                    GarvoDex_BillRelationInfo m2 = ClassUtils.Mapper<GarvoDex_BillRelationInfo, GarvoDex_BillRelationInfo>(m);//克隆一个替换
                                    m2.ID = GenerateId();
                                    m2.BillID = modelBillTemp.ID;
                                    m2.ProductNum = spPriceNoDuty;
                                    m2.AmountNoDuty = m2.ProductNum * m2.PriceNoDuty;
                                    m2.AmountInDuty = decimal.Parse((m2.AmountNoDuty * (1 + Convert.ToDecimal(m2.DutyPercent) / 100)).ToString("N2"));
                                    m2.DutyNum = m2.AmountInDuty - m2.AmountNoDuty;
                                    ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Insert(m2);
                                }
                            }
                        }

                        //整体排序一下
                        modelsLT = modelsLT.OrderBy(o => o.AmountInDuty).ToList();

                        //循环2：round_loop，在该单据中被拆分的余额里再拆分生成新单据。
                        //ctrl1:订单中遍历出的非拆分项目按照订单金额组装新订单；
                        //ctrl2:订单项目组装到订单中时，订单的金额累加不能超过最大限额；
                        //ctrl3:自动计算订单号，拆分的订单和原订单一致

                        foreach (GarvoDex_BillRelationInfo m in modelsLT)
                        {
                            // Each row joins the current group until adding it would pass the cap.
                            // At that point the group without it is saved as a bill, and a new
                            // group starts with that row. Despite its name, ProductNumTotal sums
                            // tax-exclusive amounts.
                            SelectModelList.Add(m);
                            ProductNumTotal += m.AmountNoDuty;

                            // Every row here is below the cap, so a row that starts a new group
                            // never overflows alone and each saved bill has at least one row.
                            // Example with a cap of 100: 30 and 40 make 70; adding 50 makes 120,
                            // so 30 and 40 become a bill and 50 starts the next.
                            if (ProductNumTotal > MaxInvoiceNoDuty)//一条也out
                            {
                                //退回一条
                                SelectModelList.RemoveAt(SelectModelList.Count() - 1);

                                SplitNo++;
                                if (SplitNo < 10)
                                    SplitNoStr = "0" + SplitNo.ToString();
                                else
                                    SplitNoStr = SplitNo.ToString();
                                // Zeroed here, then set to the carried row's amount when that row
                                // is re-added at the end of this block.
                                ProductNumTotal = 0;
                                GarvoDex_BillInfo modelBillTemp = new GarvoDex_BillInfo();
                                modelBillTemp.ID = GenerateId();
                                modelBillTemp.SaleNo = "C-" + modelBill.SaleNo + "-M" + SplitNoStr.ToString();
                                modelBillTemp.Status = modelBill.Status;
                                modelBillTemp.Type = modelBill.Type;
                                modelBillTemp.BtypeId = modelBill.BtypeId;
                                modelBillTemp.CustomerName = modelBill.CustomerName;
                                modelBillTemp.CustomerDutyNo = modelBill.CustomerDutyNo;
                                modelBillTemp.CustomerInfo = modelBill.CustomerInfo;
                                modelBillTemp.CustomerTelephone = modelBill.CustomerTelephone;
                                modelBillTemp.CustomerBankName = modelBill.CustomerBankName;
                                modelBillTemp.CustomerBank = modelBill.CustomerBank;
                                modelBillTemp.Payee = modelBill.Payee;
                                modelBillTemp.Reviewer = modelBill.Reviewer;
                                modelBillTemp.ExtendField1 = modelBill.ExtendField1;//经手人
                                modelBillTemp.CreateTime = DateTime.Now;//创建日期
                                // The bill's totals are the sums over the rows it receives, not
                                // the cap.
                                modelBillTemp.ExtendField2 = SelectModelList.Sum(o => o.ProductNum).ToString();
                                modelBillTemp.ExtendField3 = SelectModelList.Sum(o => o.AmountInDuty).ToString();//订单不含税金额,订单合计金额
                                modelBillTemp.ExtendField4 = "C," + BillID;
                                modelBillTemp.ExtendField5 = modelBill.ExtendField5;
                                modelBillTemp.ExtendField9 = modelBill.ExtendField9;//业务日期
                                modelBillTemp.ExtendField10 = modelBill.ExtendField10;//发票序号
                                modelBillTemp.ExtendField14 = Portal.gc.UserName;

                                ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).Insert(modelBillTemp);

                                // Rows get fresh IDs and the new bill's ID just before insert.
                                // This is also where remainder rows from the cutting loop first
                                // get their own ID.
                                foreach (GarvoDex_BillRelationInfo m2 in SelectModelList)
                                {
                                    m2.ID = GenerateId();
                                    m2.BillID = modelBillTemp.ID;
                                    ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Insert(m2);
                                }
                                // The row that overflowed becomes the first row of the next group.
                                SelectModelList.Clear();
                                SelectModelList.Add(m);
                                ProductNumTotal += m.AmountNoDuty;
                            }
                        }

                        // The last group never overflows, so it is saved here. When every cut row
                        // was an exact multiple and modelsLT is empty, no extra bill is made.
                        if (SelectModelList.Count > 0)
                        {
                            SplitNo++;
                            if (SplitNo < 10)
                                SplitNoStr = "0" + SplitNo.ToString();
                            else
                                SplitNoStr = SplitNo.ToString();

                            GarvoDex_BillInfo modelBillTemp = new GarvoDex_BillInfo();
                            modelBillTemp.ID = GenerateId();
                            modelBillTemp.SaleNo = "C-" + modelBill.SaleNo + "-M" + SplitNoStr.ToString();
                            modelBillTemp.Status = modelBill.Status;
                            modelBillTemp.Type = modelBill.Type;
                            modelBillTemp.BtypeId = modelBill.BtypeId;
                            modelBillTemp.CustomerName = modelBill.CustomerName;
                            modelBillTemp.CustomerDutyNo = modelBill.CustomerDutyNo;
                            modelBillTemp.CustomerInfo = modelBill.CustomerInfo;
                            modelBillTemp.CustomerTelephone = modelBill.CustomerTelephone;
                            modelBillTemp.CustomerBankName = modelBill.CustomerBankName;
                            modelBillTemp.CustomerBank = modelBill.CustomerBank;
                            modelBillTemp.Payee = modelBill.Payee;
                            modelBillTemp.Reviewer = modelBill.Reviewer;
                            modelBillTemp.ExtendField1 = modelBill.ExtendField1;//经手人
                            modelBillTemp.CreateTime = DateTime.Now;//创建日期
                            modelBillTemp.ExtendField2 = SelectModelList.Sum(o => o.ProductNum).ToString();
                            modelBillTemp.ExtendField3 = SelectModelList.Sum(o => o.AmountInDuty).ToString();//订单不含税金额,订单合计金额
                            modelBillTemp.ExtendField4 = "C," + BillID;
                            modelBillTemp.ExtendField5 = modelBill.ExtendField5;
                            modelBillTemp.ExtendField9 = modelBill.ExtendField9;//业务日期
                            modelBillTemp.ExtendField10 = modelBill.ExtendField10;//发票序号
                            modelBillTemp.ExtendField14 = Portal.gc.UserName;

                            ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).Insert(modelBillTemp);

                            foreach (GarvoDex_BillRelationInfo m2 in SelectModelList)
                            {
                                m2.ID = GenerateId();
                                m2.BillID = modelBillTemp.ID;
                                ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Insert(m2);
                            }
                        }

                        // Marked only after all pieces are inserted, as in method 1.
                        string strSql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (BillID ?? "").Replace("'", "''"));
                        ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).Update(CommandType.Text, strSql);

                        MessageDxUtil.ShowTips("发票拆分成功。");
                        BindData();
                        #endregion
                    }
                    else if (f.radioButton5.Checked)
                    {
                        #region 按照最大限额拆分
                        // Method 3 shares the guards and preparation of method 2. It then passes
                        // every row, in ascending tax-exclusive order, to
                        // SplitOrderWithAmountNoDuty with mode 5, together with the working group
                        // list.
                        decimal MaxInvoiceNoDuty = 0;
                        decimal dutyPercent = 0;
                        int ChangNo = 0;//变动的税率
                        if (f.radioButton1.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVPlainInvoiceNoDut);
                            dutyPercent = Convert.ToDecimal(model.PlainInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.PlainInvoiceDuty);
                        }
                        else if (f.radioButton2.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVTaxInvoiceNoDuty);
                            dutyPercent = Convert.ToDecimal(model.TaxInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.TaxInvoiceDuty);
                        }
                        else if (f.radioButton6.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVElectronicInvoiceNoDuty);
                            dutyPercent = Convert.ToDecimal(model.ElectronicInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.ElectronicInvoiceDuty);
                        }

                        if (MaxInvoiceNoDuty <= 0)
                        {
                            MessageDxUtil.ShowError("所选发票类型的最大不含税限额应大于0。");
                            return;
                        }

                        List<int> checkedrows = winGridView1.GetCheckedRows();
                        if (checkedrows.Count == 0)
                        {
                            if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                                return;
                            int rn = winGridView1.gridView1.GetSelectedRows()[0];
                            checkedrows.Add(rn);
                        }
                        if (checkedrows.Count != 1)
                        {
                            MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                            return;
                        }

                        if (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(checkedrows[0], "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                                return;
                            }

                        int nRowIndex = checkedrows.FirstOrDefault();
                        string BillID = winGridView1.GridView1.GetRowCellDisplayText(nRowIndex, "ID");

                        // As in method 2, the sync runs before the bill and rows are read.
                        SyncOrderData(BillID, ChangNo);

                        var modelBill = ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).FindByID(BillID);
                        string strWhere = string.Format(" BillID='{0}'", (BillID ?? "").Replace("'", "''"));
                        List<GarvoDex_BillRelationInfo> modelsBillRelation = ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Find(strWhere);
                        modelsBillRelation = modelsBillRelation.OrderBy(a => a.AmountNoDuty).ToList<GarvoDex_BillRelationInfo>();

                        decimal total = 0;
                        for (int i = 0; i < modelsBillRelation.Count; i++)
                            total += modelsBillRelation[i].AmountInDuty;

                        // An empty bill also stops here, because its total of 0 is below the
                        // positive cap, so the loop below always has at least one row.
                        if (total < MaxInvoiceNoDuty && MaxInvoiceNoDuty != 0)
                        {
                            MessageDxUtil.ShowError(string.Format("当前发票无需拆分，发票不含税金额小于最大不含税限额！"));
                            return;
                        }

                        //根据订单中的折扣比例反算折扣金额
                        if (f.radioButton1.Checked)
                        {
                            UpdateBillRelationInfoRate(BillID, int.Parse(model.PlainInvoiceDuty));
                        }
                        else if (f.radioButton2.Checked)
                        {
                            UpdateBillRelationInfoRate(BillID, int.Parse(model.TaxInvoiceDuty));
                        }

                        modelsBillRelation = ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Find(strWhere);
                        modelsBillRelation = modelsBillRelation.OrderBy(a => a.AmountNoDuty).ToList<GarvoDex_BillRelationInfo>();
                        List<GarvoDex_BillRelationInfo> SelectModelList = new List<GarvoDex_BillRelationInfo>();
                        // SplitNo is not declared in this block, so it is member state. It is
                        // reset before this bill's pieces are numbered, and the catch block resets
                        // it too.
                        SplitNo = 0;
                        for (int i = 0; i < modelsBillRelation.Count; i++)
                        {
                            GarvoDex_BillRelationInfo m = modelsBillRelation[i];
                            // SelectModelList is one list object passed into every call, so the
                            // rows it holds after the last call are the ones checked below. Inside
                            // this branch radioButton5 is always checked, so the mode passed is 5.
                            SplitOrderWithAmountNoDuty(SelectModelList, m, MaxInvoiceNoDuty, modelBill, BillID, f.radioButton5.Checked ? 5 : 7);

                            //最后余数
                            if (i == modelsBillRelation.Count - 1 && SelectModelList.Count > 0)
                            {
                                // After the last row, any rows still held form one more bill with
                                // the next suffix number, and the list is then cleared.
                                SplitNo++;
                                CreateOrderForSplit(modelBill, SplitNo, SelectModelList, BillID);
                                SelectModelList.Clear();
                            }
                        }

                        // Marked only after CreateOrderForSplit has run for the final group.
                        string strSql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (BillID ?? "").Replace("'", "''"));
                        ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).Update(CommandType.Text, strSql);

                        MessageDxUtil.ShowTips("发票拆分成功。");
                        BindData();
                        #endregion
                    }

                    else if (f.radioButton7.Checked)
                    {
                        #region 按照最大限额拆分
                        // Method 4 is method 3 with mode 7. The guards, sync, refusal check and
                        // rate update are the same.
                        decimal MaxInvoiceNoDuty = 0;
                        decimal dutyPercent = 0;
                        int ChangNo = 0;//变动的税率
                        if (f.radioButton1.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVPlainInvoiceNoDut);
                            dutyPercent = Convert.ToDecimal(model.PlainInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.PlainInvoiceDuty);
                        }
                        else if (f.radioButton2.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVTaxInvoiceNoDuty);
                            dutyPercent = Convert.ToDecimal(model.TaxInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.TaxInvoiceDuty);
                        }
                        else if (f.radioButton6.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVElectronicInvoiceNoDuty);
                            dutyPercent = Convert.ToDecimal(model.ElectronicInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.ElectronicInvoiceDuty);
                        }

                        if (MaxInvoiceNoDuty <= 0)
                        {
                            MessageDxUtil.ShowError("所选发票类型的最大不含税限额应大于0。");
                            return;
                        }

                        List<int> checkedrows = winGridView1.GetCheckedRows();
                        if (checkedrows.Count == 0)
                        {
                            if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                                return;
                            int rn = winGridView1.gridView1.GetSelectedRows()[0];
                            checkedrows.Add(rn);
                        }
                        if (checkedrows.Count != 1)
                        {
                            MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                            return;
                        }

                        if (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(checkedrows[0], "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                                return;
                            }

                        int nRowIndex = checkedrows.FirstOrDefault();
                        string BillID = winGridView1.GridView1.GetRowCellDisplayText(nRowIndex, "ID");

                        // As in methods 2 and 3, the sync runs before the bill and rows are read.
                        SyncOrderData(BillID, ChangNo);

                        var modelBill = ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).FindByID(BillID);
                        string strWhere = string.Format(" BillID='{0}'", (BillID ?? "").Replace("'", "''"));
                        List<GarvoDex_BillRelationInfo> modelsBillRelation = ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Find(strWhere);
                        modelsBillRelation = modelsBillRelation.OrderBy(a => a.AmountNoDuty).ToList<GarvoDex_BillRelationInfo>();

                        decimal total = 0;
                        for (int i = 0; i < modelsBillRelation.Count; i++)
                            total += modelsBillRelation[i].AmountInDuty;

                        if (total < MaxInvoiceNoDuty && MaxInvoiceNoDuty != 0)
                        {
                            MessageDxUtil.ShowError(string.Format("当前发票无需拆分，发票不含税金额小于最大不含税限额！"));
                            return;
                        }

                        //根据订单中的折扣比例反算折扣金额
                        if (f.radioButton1.Checked)
                        {
                            UpdateBillRelationInfoRate(BillID, int.Parse(model.PlainInvoiceDuty));
                        }
                        else if (f.radioButton2.Checked)
                        {
                            UpdateBillRelationInfoRate(BillID, int.Parse(model.TaxInvoiceDuty));
                        }

                        modelsBillRelation = ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Find(strWhere);
                        modelsBillRelation = modelsBillRelation.OrderBy(a => a.AmountNoDuty).ToList<GarvoDex_BillRelationInfo>();
                        List<GarvoDex_BillRelationInfo> SelectModelList = new List<GarvoDex_BillRelationInfo>();
                        // The member counter restarts here, so this bill's suffixes begin at 01 as
                        // far as this block numbers them.
                        SplitNo = 0;
                        for (int i = 0; i < modelsBillRelation.Count; i++)
                        {
                            GarvoDex_BillRelationInfo m = modelsBillRelation[i];
                            // Rows go one at a time in ascending tax-exclusive order, with mode 7,
                            // into the shared group list.
                            SplitOrderWithAmountNoDuty(SelectModelList, m, MaxInvoiceNoDuty, modelBill, BillID, 7);

                            //最后余数
                            if (i == modelsBillRelation.Count - 1 && SelectModelList.Count > 0)
                            {
                                // Rows left in the list after the last call become the final bill.
                                SplitNo++;
                                CreateOrderForSplit(modelBill, SplitNo, SelectModelList, BillID);
                                SelectModelList.Clear();
                            }
                        }

                        string strSql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (BillID ?? "").Replace("'", "''"));
                        ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).Update(CommandType.Text, strSql);

                        MessageDxUtil.ShowTips("发票拆分成功。");
                        BindData();
                        #endregion
                    }

                    else if (f.radioButton8.Checked)
                    {
                        #region 按照最大限额拆分
                        // Method 5 is method 4 with mode 8.
                        decimal MaxInvoiceNoDuty = 0;
                        decimal dutyPercent = 0;
                        int ChangNo = 0;//变动的税率
                        if (f.radioButton1.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVPlainInvoiceNoDut);
                            dutyPercent = Convert.ToDecimal(model.PlainInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.PlainInvoiceDuty);
                        }
                        else if (f.radioButton2.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVTaxInvoiceNoDuty);
                            dutyPercent = Convert.ToDecimal(model.TaxInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.TaxInvoiceDuty);
                        }
                        else if (f.radioButton6.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVElectronicInvoiceNoDuty);
                            dutyPercent = Convert.ToDecimal(model.ElectronicInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.ElectronicInvoiceDuty);
                        }

                        if (MaxInvoiceNoDuty <= 0)
                        {
                            MessageDxUtil.ShowError("所选发票类型的最大不含税限额应大于0。");
                            return;
                        }

                        List<int> checkedrows = winGridView1.GetCheckedRows();
                        if (checkedrows.Count == 0)
                        {
                            if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                                return;
                            int rn = winGridView1.gridView1.GetSelectedRows()[0];
                            checkedrows.Add(rn);
                        }
                        if (checkedrows.Count != 1)
                        {
                            MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                            return;
                        }

                        if (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(checkedrows[0], "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                                return;
                            }

                        int nRowIndex = checkedrows.FirstOrDefault();
                        string BillID = winGridView1.GridView1.GetRowCellDisplayText(nRowIndex, "ID");

                        // The same sync as in the other methods, called with the whole-number
                        // rate.
                        SyncOrderData(BillID, ChangNo);

                        var modelBill = ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).FindByID(BillID);
                        string strWhere = string.Format(" BillID='{0}'", (BillID ?? "").Replace("'", "''"));
                        List<GarvoDex_BillRelationInfo> modelsBillRelation = ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Find(strWhere);
                        modelsBillRelation = modelsBillRelation.OrderBy(a => a.AmountNoDuty).ToList<GarvoDex_BillRelationInfo>();

                        decimal total = 0;
                        for (int i = 0; i < modelsBillRelation.Count; i++)
                            total += modelsBillRelation[i].AmountInDuty;

                        if (total < MaxInvoiceNoDuty && MaxInvoiceNoDuty != 0)
                        {
                            MessageDxUtil.ShowError(string.Format("当前发票无需拆分，发票不含税金额小于最大不含税限额！"));
                            return;
                        }

                        //根据订单中的折扣比例反算折扣金额
                        if (f.radioButton1.Checked)
                        {
                            UpdateBillRelationInfoRate(BillID, int.Parse(model.PlainInvoiceDuty));
                        }
                        else if (f.radioButton2.Checked)
                        {
                            UpdateBillRelationInfoRate(BillID, int.Parse(model.TaxInvoiceDuty));
                        }

                        modelsBillRelation = ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Find(strWhere);
                        modelsBillRelation = modelsBillRelation.OrderBy(a => a.AmountNoDuty).ToList<GarvoDex_BillRelationInfo>();
                        List<GarvoDex_BillRelationInfo> SelectModelList = new List<GarvoDex_BillRelationInfo>();
                        SplitNo = 0;
                        for (int i = 0; i < modelsBillRelation.Count; i++)
                        {
                            GarvoDex_BillRelationInfo m = modelsBillRelation[i];
                            // Mode 8 is passed. Everything else in the loop matches methods 3 and
                            // 4.
                            SplitOrderWithAmountNoDuty(SelectModelList, m, MaxInvoiceNoDuty, modelBill, BillID, 8);

                            //最后余数
                            if (i == modelsBillRelation.Count - 1 && SelectModelList.Count > 0)
                            {
                                // Leftover rows after the last call become the final bill, using
                                // the incremented member counter.
                                SplitNo++;
                                CreateOrderForSplit(modelBill, SplitNo, SelectModelList, BillID);
                                SelectModelList.Clear();
                            }
                        }

                        string strSql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (BillID ?? "").Replace("'", "''"));
                        ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).Update(CommandType.Text, strSql);

                        MessageDxUtil.ShowTips("发票拆分成功。");
                        BindData();
                        #endregion
                    }

                    else
                    {
                        #region 按照最大限额拆分
                        // Method 6, reached when none of the other method options is checked,
                        // passes mode 9.
                        decimal MaxInvoiceNoDuty = 0;
                        decimal dutyPercent = 0;
                        int ChangNo = 0;//变动的税率
                        if (f.radioButton1.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVPlainInvoiceNoDut);
                            dutyPercent = Convert.ToDecimal(model.PlainInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.PlainInvoiceDuty);
                        }
                        else if (f.radioButton2.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVTaxInvoiceNoDuty);
                            dutyPercent = Convert.ToDecimal(model.TaxInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.TaxInvoiceDuty);
                        }
                        else if (f.radioButton6.Checked)
                        {
                            MaxInvoiceNoDuty = Convert.ToDecimal(model.MaxVElectronicInvoiceNoDuty);
                            dutyPercent = Convert.ToDecimal(model.ElectronicInvoiceDuty) / 100;
                            ChangNo = Convert.ToInt32(model.ElectronicInvoiceDuty);
                        }

                        if (MaxInvoiceNoDuty <= 0)
                        {
                            MessageDxUtil.ShowError("所选发票类型的最大不含税限额应大于0。");
                            return;
                        }

                        List<int> checkedrows = winGridView1.GetCheckedRows();
                        if (checkedrows.Count == 0)
                        {
                            if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                                return;
                            int rn = winGridView1.gridView1.GetSelectedRows()[0];
                            checkedrows.Add(rn);
                        }
                        if (checkedrows.Count != 1)
                        {
                            MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                            return;
                        }

                        if (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(checkedrows[0], "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                                return;
                            }

                        int nRowIndex = checkedrows.FirstOrDefault();
                        string BillID = winGridView1.GridView1.GetRowCellDisplayText(nRowIndex, "ID");

                        // As in the other methods, the sync runs before the bill and rows are
                        // read.
                        SyncOrderData(BillID, ChangNo);

                        var modelBill = ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).FindByID(BillID);
                        string strWhere = string.Format(" BillID='{0}'", (BillID ?? "").Replace("'", "''"));
                        List<GarvoDex_BillRelationInfo> modelsBillRelation = ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Find(strWhere);
                        modelsBillRelation = modelsBillRelation.OrderBy(a => a.AmountNoDuty).ToList<GarvoDex_BillRelationInfo>();

                        decimal total = 0;
                        for (int i = 0; i < modelsBillRelation.Count; i++)
                            total += modelsBillRelation[i].AmountInDuty;

                        if (total < MaxInvoiceNoDuty && MaxInvoiceNoDuty != 0)
                        {
                            MessageDxUtil.ShowError(string.Format("当前发票无需拆分，发票不含税金额小于最大不含税限额！"));
                            return;
                        }

                        //根据订单中的折扣比例反算折扣金额
                        if (f.radioButton1.Checked)
                        {
                            UpdateBillRelationInfoRate(BillID, int.Parse(model.PlainInvoiceDuty));
                        }
                        else if (f.radioButton2.Checked)
                        {
                            UpdateBillRelationInfoRate(BillID, int.Parse(model.TaxInvoiceDuty));
                        }

                        modelsBillRelation = ((GarvoDex_BillRelation)BLLFactory<GarvoDex_BillRelation>.Instance).Find(strWhere);
                        modelsBillRelation = modelsBillRelation.OrderBy(a => a.AmountNoDuty).ToList<GarvoDex_BillRelationInfo>();
                        List<GarvoDex_BillRelationInfo> SelectModelList = new List<GarvoDex_BillRelationInfo>();
                        SplitNo = 0;
                        for (int i = 0; i < modelsBillRelation.Count; i++)
                        {
                            GarvoDex_BillRelationInfo m = modelsBillRelation[i];
                            // Mode 9 is passed with the same shared list, cap, original bill and
                            // ID as in the other methods.
                            SplitOrderWithAmountNoDuty(SelectModelList, m, MaxInvoiceNoDuty, modelBill, BillID, 9);

                            //最后余数
                            if (i == modelsBillRelation.Count - 1 && SelectModelList.Count > 0)
                            {
                                // The final group gets the next suffix number and is written by
                                // CreateOrderForSplit.
                                SplitNo++;
                                CreateOrderForSplit(modelBill, SplitNo, SelectModelList, BillID);
                                SelectModelList.Clear();
                            }
                        }

                        // The original is marked only after its last piece is written.
                        string strSql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (BillID ?? "").Replace("'", "''"));
                        ((GarvoDex_Bill)BLLFactory<GarvoDex_Bill>.Instance).Update(CommandType.Text, strSql);

                        MessageDxUtil.ShowTips("发票拆分成功。");
                        BindData();
                        #endregion
                    }

                }
                catch (Exception ex)
                {
                    // Resets the member suffix counter so the next run starts from 1, then logs
                    // the exception and shows its message. Bills already inserted are not removed,
                    // and the original keeps its status.
                    SplitNo = 0;
                    LogTextHelper.Error(ex);
                    MessageDxUtil.ShowError(ex.Message);
                }
            }
        }

    }
}

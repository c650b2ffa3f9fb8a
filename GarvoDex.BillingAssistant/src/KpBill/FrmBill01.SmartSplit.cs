/*
 * Splits one selected bill into child bills whose totals stay within a limit taken from the global
 * parameters. A dialog picks an invoice type and a split mode, and the chosen buttons are saved as
 * FlagSplitOrderState and FlagSplitOrder. The first mode packs lines against a tax-inclusive
 * ceiling and cuts oversized lines. The second cuts lines at or over the no-tax limit into
 * whole-limit pieces and packs the rest. The other four pass each line to
 * SplitOrderWithAmountNoDuty and flush the leftover batch. The source bill then gets Status 100.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Other;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.KP;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using WHC.Pager.WinControl;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : BaseDock, IDelay
    {
        /// <summary>
        /// Invoice-type buttons are radioButton1, radioButton2 and radioButton6, with a fourth type
        /// when none of them is checked. Split-mode buttons are radioButton3, 4, 5, 7 and 8, with a
        /// sixth mode when none of them is checked. Each group is read twice: once to store the
        /// flags, and again to choose the branch and the limit.
        /// </summary>
        private void ToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            // The using statement covers the whole if, so the dialog stays undisposed for the
            // entire split. This matters because its radio buttons are still read deep inside
            // every branch.
            using (FrmBillType f = new FrmBillType())
            if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)   //弹出“填写单据类型”窗口
            {
                // A null result means no system parameters exist yet. The handler stops here
                // before anything is saved or split.
                GlobalParameter g = new PageGlobal().GetGlobalParameter();
                if (g == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                // The invoice type is stored as "1", "2", "3" or "4", following radioButton1,
                // radioButton2, radioButton6 and the case where none of them is checked.
                if (f.radioButton1.Checked)
                {
                    g.FlagSplitOrderState = "1";
                }
                else if (f.radioButton2.Checked)
                {
                    g.FlagSplitOrderState = "2";
                }
                else if(f.radioButton6.Checked)//增加电子发票选项
                {
                    g.FlagSplitOrderState = "3";
                }
                else
                {
                    g.FlagSplitOrderState = "4";
                }

                // The split mode is stored as "1" to "6", following radioButton3, 4, 5, 7, 8 and
                // the case where none of them is checked. These stored values differ from the mode
                // numbers later passed to SplitOrderWithAmountNoDuty.
                if (f.radioButton3.Checked)
                {
                    g.FlagSplitOrder = "1";
                }
                else if (f.radioButton4.Checked)
                {
                    g.FlagSplitOrder = "2";
                }
                else if (f.radioButton5.Checked)
                {
                    g.FlagSplitOrder = "3";
                }
                else if(f.radioButton7.Checked)
                {
                    g.FlagSplitOrder = "4";
                }
                else if(f.radioButton8.Checked)
                {
                    g.FlagSplitOrder = "5";

                }
                else
                {
                    g.FlagSplitOrder = "6";
                }

                // The flags are saved before any check below. A split later refused for a zero
                // limit, a wrong selection, missing permission or a total already under the limit
                // still leaves the new choice stored.
                new PageGlobal().SaveGlobalParameter(g);
                // Every early return inside the try comes before the first Insert of its branch.
                // Any exception from parsing, lookups or inserts lands in the catch at the end.
                try
                {
                    //开票金额设置为最高不含税金额限额
                    if (f.radioButton3.Checked)
                    {
                        #region
                        // FactorAmountInDuty turns the no-tax limit into a tax-inclusive ceiling.
                        // For example, a limit of 1000 at rate 13 gives 1000 * (1 + 13 / 100) =
                        // 1130, and lines are then packed against 1130.
                        decimal MaxInvoiceAmount = 0;
                        decimal FactorAmountInDuty = 0;
                        // dutyRate is only set for radioButton1 and radioButton2. It stays 0 for
                        // radioButton6, and the rate call after each child insert is skipped for
                        // that type.
                        int dutyRate = 0;
                        if (f.radioButton1.Checked)
                        {
                            MaxInvoiceAmount = System.Convert.ToDecimal(g.MaxVPlainInvoiceNoDut);
                            FactorAmountInDuty = MaxInvoiceAmount * (1 + (System.Convert.ToDecimal(g.PlainInvoiceDuty) / 100));
                            // A rate string such as "6.5" passes Convert.ToDecimal one line
                            // earlier but makes Int32.Parse throw FormatException. That exception
                            // lands in the catch after the flags were already saved.
                            dutyRate = Int32.Parse(g.PlainInvoiceDuty);
                        }
                        else if (f.radioButton2.Checked)
                        {
                            MaxInvoiceAmount = System.Convert.ToDecimal(g.MaxVTaxInvoiceNoDuty);
                            FactorAmountInDuty = MaxInvoiceAmount * (1 + (System.Convert.ToDecimal(g.TaxInvoiceDuty) / 100));
                            dutyRate = Int32.Parse(g.TaxInvoiceDuty);
                        }
                        else if (f.radioButton6.Checked)
                        {
                            //增加电子发票选项
                            MaxInvoiceAmount = System.Convert.ToDecimal(g.MaxVElectronicInvoiceNoDuty);
                            FactorAmountInDuty = MaxInvoiceAmount * (1 + (System.Convert.ToDecimal(g.ElectronicInvoiceDuty) / 100));
                        }
                        // This also stops the fourth invoice type: none of the three branches
                        // above runs for it, so MaxInvoiceAmount keeps its initial 0.
                        if (MaxInvoiceAmount <= 0)
                        {
                            MessageDxUtil.ShowError("所选发票类型的最大不含税限额应大于0。");
                            return;
                        }
                        // Checked rows come first. If none are checked, the first selected row of
                        // the grid is used instead. With neither, the handler returns without a
                        // message.
                        List<int> splitListRow2 = winGridView1.GetCheckedRows();//默认是勾选
                        if (splitListRow2.Count == 0)
                        {
                            if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                            {
                                return;
                            }
                            else
                            {
                                var row1 = winGridView1.gridView1.GetSelectedRows()[0];
                                splitListRow2.Add(row1);
                            }
                        }
                        // Several checked rows are refused outright, so the loop below only ever
                        // sees one row.
                        if (splitListRow2.Count != 1)
                        {
                            MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                            return;
                        }
                        //判断是否管理员权限
                        if (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                        {
                            // A user who is not "admin" and lacks Limit_Other_Othersmod may only
                            // split a bill whose ExtendField14 equals their user name. Every child
                            // bill below gets ExtendField14 set to the current user, so the
                            // splitting user owns the children.
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(splitListRow2[0], "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                                return;
                            }
                        }
                        // The list holds exactly one row here, so this loop body runs once. A
                        // return inside it ends the whole handler.
                        foreach (var row in splitListRow2)
                        {



                            string tempId = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");
                            // The bill and its lines are read from the store by ID rather than
                            // from the grid, so the split works on saved values.
                            GarvoDex_BillInfo Billinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(tempId);
                            // Single quotes in the ID are doubled so the value stays inside one
                            // SQL string literal in the filter.
                            string filter = string.Format(" BillID='{0}'", (tempId ?? "").Replace("'", "''"));
                            var Relationinfo = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filter);
                            // With ascending order, each batch fills from the smallest lines
                            // first. The line that brings the running total up to the ceiling is
                            // therefore the last one added to the batch.
                            Relationinfo = Relationinfo.OrderBy(a => a.AmountInDuty).ToList();
                            decimal AmountInDutySum = 0;
                            //计算当前单据含税金额
                            for (int j = 0; j < Relationinfo.Count; j++)
                            {
                                AmountInDutySum = AmountInDutySum + Relationinfo[j].AmountInDuty;
                            }

                            //如果当前发票就小于拆分后的最大不含税的发票额度，则无需拆分，可直接开
                            if (AmountInDutySum < FactorAmountInDuty && FactorAmountInDuty != 0)
                            {
                                // Only a total strictly below the ceiling is refused. A total
                                // exactly equal to FactorAmountInDuty goes on to be split.
                                MessageDxUtil.ShowError($"当前发票无需拆分，发票金额小于最大不含税限额！");
                                return;
                            }


                            // MakeList holds the lines pending for the next child bill, and
                            // splitSumPrice is their running tax-inclusive total. millNO numbers
                            // the children across the whole split, which gives suffixes M01, M02
                            // and so on.
                            List<GarvoDex_BillRelationInfo> MakeList = new List<GarvoDex_BillRelationInfo>();
                            int SplitOrderNo = 0, millNO = 0;
                            string millESNo = "";
                            decimal splitSumPrice = 0;
                            //按照多卖金额进行拆分，拆分成一等份，不足的单独为1张单据


                            for (int i = 0; i < Relationinfo.Count; i++)
                            {
                                //如果为0的课程号   只有不为0的情况 后面的进入if
                                if (Relationinfo[i].AmountInDuty > 0)
                                {
                                    // Lines with AmountInDuty of zero or less never enter a batch.
                                    // They are skipped entirely unless they are the last line; the
                                    // last one still falls through so the pending batch is
                                    // flushed.
                                    MakeList.Add(Relationinfo[i]);
                                }
                                else
                                {
                                    if (i != Relationinfo.Count - 1)
                                        continue;
                                }

                                //每个总计课程的含税
                                splitSumPrice = splitSumPrice + Relationinfo[i].AmountInDuty;


                                SplitOrderNo++;
                                if (splitSumPrice >= FactorAmountInDuty || i == Relationinfo.Count - 1)
                                {
                                    millNO++;
                                    // Numbers below 10 get a leading zero, so children sort as M01
                                    // to M09, then M10. Numbers from 100 up have three digits.
                                    if (millNO < 10)
                                    {
                                        millESNo = "0" + millNO;
                                    }
                                    else
                                    {
                                        millESNo = millNO + "";
                                    }
                                    //需要拆分的单据

                                    //write new order information
                                    GarvoDex_BillInfo model = new GarvoDex_BillInfo();
                                    model.ID = GenerateId();
                                    // The child SaleNo combines the source SaleNo with the child
                                    // number. For example, a source "S1" gives "C-S1-M01" and then
                                    // "C-S1-M02".
                                    model.SaleNo = "C-" + Billinfo.SaleNo + "-M" + millESNo;
                                    model.Status = Billinfo.Status;
                                    model.Type = Billinfo.Type;
                                    model.BtypeId = Billinfo.BtypeId;
                                    model.CustomerName = Billinfo.CustomerName;
                                    model.CustomerDutyNo = Billinfo.CustomerDutyNo;
                                    model.CustomerInfo = Billinfo.CustomerInfo;
                                    model.CustomerTelephone = Billinfo.CustomerTelephone;
                                    model.CustomerBankName = Billinfo.CustomerBankName;
                                    model.CustomerBank = Billinfo.CustomerBank;
                                    model.Payee = Billinfo.Payee;
                                    model.Reviewer = Billinfo.Reviewer;
                                    //fapiao
                                    model.ExtendField1 = Billinfo.ExtendField1;
                                    //发票备注
                                    model.ExtendField9 = Billinfo.ExtendField9;
                                    model.ExtendField10 = Billinfo.ExtendField10;
                                    // Customer, payee, reviewer and the listed ExtendFields are
                                    // copied unchanged from the source. Only the ID, SaleNo,
                                    // CreateTime and the fields set after the loop differ.
                                    model.CreateTime = DateTime.Now;

                                    // These totals only count lines actually kept in this child.
                                    // They end up in ExtendField2 and ExtendField3 of the child
                                    // bill.
                                    decimal keChengSum = 0;//总计总课程
                                    decimal jinEsum = 0;//总计不含税
                                    foreach (var make in MakeList)
                                    {

                                        //每次添加获取最大的金额
                                        decimal maxAmountInDuty = MakeList.Max(a => a.AmountInDuty);
                                        // A line whose tax-inclusive amount alone exceeds the
                                        // limit is cut here. The pending batch is dropped, one
                                        // line of exactly FactorAmountInDuty is inserted, and the
                                        // rest goes back into Relationinfo[i]. Example: limit
                                        // 1130, and a line of 3000 with quantity 10 at 300.
                                        // Math.Floor(1130 / 300 = 3.77) gives 3, so the
                                        // inserted line is 1130 for 3 units at 376.67. The
                                        // remainder is 1870 for 7 units at 267.14.
                                        if (make.AmountInDuty > FactorAmountInDuty)
                                        {
                                            // The batch size is kept so that i can be rewound over
                                            // every line of the dropped batch afterwards.
                                            int listCount = MakeList.Count;
                                            MakeList.Clear();
                                            // This re-added line does not survive. MakeList is
                                            // cleared once the child is inserted, and the line is
                                            // reached again through the rewound index.
                                            MakeList.Add(Relationinfo[i]);
                                            jinEsum = FactorAmountInDuty;
                                            // A quantity of 1 stays 1. Otherwise the limit divided
                                            // by the unit price is rounded down to a whole
                                            // number and floored at 1, so keChengSum is never 0
                                            // and the division below cannot divide by zero.
                                            keChengSum = (make.ProductNum == 1) ? 1 : Convert.ToInt32(Math.Floor(FactorAmountInDuty / make.PriceInDuty)) > 1 ? Convert.ToInt32(Math.Floor(FactorAmountInDuty / make.PriceInDuty)) : 1;
                                            // The piece is inserted as a new row under the child
                                            // bill. When make and Relationinfo[i] are the same
                                            // object, the remainder values written further down
                                            // replace its in-memory fields only after this Insert
                                            // has run.
                                            make.ID = GenerateId();
                                            make.BillID = model.ID;
                                            // The remainder's amount and quantity are read before
                                            // make is overwritten, because make may be the very
                                            // object that Relationinfo[i] points to.
                                            decimal tempAmountInDuty = Relationinfo[i].AmountInDuty - jinEsum;
                                            // A single-unit line keeps quantity 1 on both sides.
                                            // For example, one unit of 3000 against ceiling 1130
                                            // becomes a piece of 1130 and a remainder of 1870,
                                            // each with quantity 1.
                                            decimal tempProductNum = (make.ProductNum == 1) ? 1 : Relationinfo[i].ProductNum - keChengSum;
                                            make.AmountInDuty = jinEsum;
                                            make.ProductNum = keChengSum;
                                            // keChengSum is at least 1 by construction, so this
                                            // price division and the no-tax price below cannot
                                            // divide by zero.
                                            make.PriceInDuty = jinEsum / keChengSum;
                                            // TaxIn supplies the tax part of the piece.
                                            // AmountNoDuty is then taken as the difference, so
                                            // AmountNoDuty plus DutyNum always equals the piece's
                                            // AmountInDuty.
                                            make.DutyNum = TaxIn(jinEsum, make.DutyPercent);
                                            make.AmountNoDuty = jinEsum - make.DutyNum;
                                            make.PriceNoDuty = make.AmountNoDuty / keChengSum;
                                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(make);
                                            Relationinfo[i].AmountInDuty = tempAmountInDuty;
                                            Relationinfo[i].DutyNum = TaxIn(tempAmountInDuty, Relationinfo[i].DutyPercent);
                                            Relationinfo[i].AmountNoDuty = tempAmountInDuty - Relationinfo[i].DutyNum;
                                            // Prices of the remainder are only recomputed while an
                                            // amount is left. Its quantity is kept at no less than
                                            // 1 so the price divisions stay defined.
                                            if (tempAmountInDuty > 0)
                                            {
                                                tempProductNum = (tempProductNum > 0) ? tempProductNum : 1;
                                                Relationinfo[i].PriceInDuty = (tempAmountInDuty) / tempProductNum;
                                                Relationinfo[i].PriceNoDuty = Relationinfo[i].AmountNoDuty / tempProductNum;
                                            }
                                            Relationinfo[i].ProductNum = tempProductNum;
                                            i = i - listCount;
                                            // MakeList was changed inside this foreach. Leaving
                                            // the loop at once stops the enumerator from advancing
                                            // over the modified list, which would throw
                                            // InvalidOperationException.
                                            break;
                                        }
                                        // The line is counted first and taken back out if it
                                        // overflows, so the totals only hold lines kept in this
                                        // child.
                                        keChengSum = keChengSum + make.ProductNum;
                                        jinEsum = jinEsum + make.AmountInDuty;
                                        decimal tempAmountInDuty1 = make.AmountInDuty;
                                        decimal tempProductNum1 = make.ProductNum;
                                        if (jinEsum > FactorAmountInDuty)
                                        {
                                            keChengSum = keChengSum - make.ProductNum;
                                            jinEsum = jinEsum - make.AmountInDuty;
                                            // The line's amount and quantity are written back to
                                            // Relationinfo[i]. Stepping i back by one makes the
                                            // outer loop's i++ reach that line again, where it
                                            // starts the next batch.
                                            Relationinfo[i].AmountInDuty = tempAmountInDuty1;
                                            Relationinfo[i].ProductNum = tempProductNum1;
                                            i--;
                                        }
                                        else
                                        {
                                            // Lines are only written when no line in the batch
                                            // exceeds the ceiling. Otherwise the cut branch takes
                                            // over when the loop reaches the oversized line.
                                            if (maxAmountInDuty <= FactorAmountInDuty)
                                            {
                                                make.ID = GenerateId();
                                                make.BillID = model.ID;
                                                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(make);
                                            }
                                        }
                                    }
                                    // Once the loop ends, ExtendField2 holds the child's total
                                    // quantity and ExtendField3 its total tax-inclusive amount.
                                    // ExtendField4 links the child back to the source bill ID with
                                    // a "C," prefix.
                                    model.ExtendField2 = keChengSum.ToString();
                                    model.ExtendField3 = jinEsum.ToString();
                                    model.ExtendField4 = "C," + tempId;
                                    model.ExtendField5 = Billinfo.ExtendField5;
                                    model.ExtendField14 = Portal.gc.UserName;
                                    BLLFactory<GarvoDex_Bill>.Instance.Insert(model);

                                    // The rate call runs per child, with the type's integer rate,
                                    // only for radioButton1 and radioButton2. Electronic children
                                    // get no such call.
                                    if (f.radioButton1.Checked)
                                    {
                                        UpdateBillRelationInfoRate(model.ID, dutyRate);
                                    }
                                    else if (f.radioButton2.Checked)
                                    {
                                        UpdateBillRelationInfoRate(model.ID, dutyRate);
                                    }

                                    // Batch state is reset after each child so the next batch
                                    // starts at zero. Clearing MakeList also drops any line
                                    // re-added by the cut, which the rewound index brings back.
                                    SplitOrderNo = 0;
                                    splitSumPrice = 0;
                                    MakeList.Clear();
                                }
                            }

                            // Only the source bill row changes status. Its original lines are left
                            // in place and no delete is issued, and the ID is quoted the same way
                            // as in the filter.
                            string nn = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (tempId ?? "").Replace("'", "''"));
                            BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, nn);
                        }
                        // The success message and BindData follow the loop, so they run only when
                        // every child was inserted without an exception.
                        MessageDxUtil.ShowTips("发票拆分成功。");
                        BindData();
                        #endregion
                    }
                    else if (f.radioButton4.Checked)
                    {

                        // Unlike the first branch, this limit is compared straight against the
                        // no-tax AmountNoDuty of each line, with no tax factor applied.
                        // InvoiceRateInt is only passed on to SyncOrderData.
                        decimal MaxInvoiceNoDuty = 0;
                        decimal InvoiceRate = 0;
                        int InvoiceRateInt = 0;
                        if (f.radioButton1.Checked)
                        {

                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVPlainInvoiceNoDut);
                            InvoiceRate = System.Convert.ToDecimal(g.PlainInvoiceDuty) / 100;
                            // Convert.ToInt32 on a string such as "6.5" throws FormatException,
                            // which lands in the catch after the flags are saved.
                            InvoiceRateInt = System.Convert.ToInt32(g.PlainInvoiceDuty);

                        }
                        else if (f.radioButton2.Checked)
                        {

                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVTaxInvoiceNoDuty);
                            InvoiceRate = System.Convert.ToDecimal(g.TaxInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.TaxInvoiceDuty);
                        }
                        else if (f.radioButton6.Checked)
                        {
                            //增加电子发票选项
                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVElectronicInvoiceNoDuty);
                            InvoiceRate = System.Convert.ToDecimal(g.ElectronicInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.ElectronicInvoiceDuty);
                        }

                        // The fourth invoice type leaves the limit at 0 and is refused here, just
                        // as in the first branch.
                        if (MaxInvoiceNoDuty <= 0)
                        {
                            MessageDxUtil.ShowError("所选发票类型的最大不含税限额应大于0。");
                            return;
                        }

                        List<int> splitListRow = winGridView1.GetCheckedRows();//默认是勾选
                        if (splitListRow.Count == 0)
                        {
                            if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                            {
                                return;
                            }
                            else
                            {
                                var row1 = winGridView1.gridView1.GetSelectedRows()[0];
                                splitListRow.Add(row1);
                            }
                        }
                        if (splitListRow.Count != 1)
                        {
                            MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                            return;
                        }
                        //判断是否管理员权限
                        if (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                        {
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(splitListRow[0], "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                                return;
                            }
                        }
                        // The selection has exactly one entry, so FirstOrDefault is always that
                        // row.
                        var row = splitListRow.FirstOrDefault();

                        string tempId = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");
                        // SyncOrderData runs with the type's integer rate before the bill and
                        // lines are read. It runs even when the split is then refused because the
                        // total is under the limit.
                        SyncOrderData(tempId, InvoiceRateInt);
                        GarvoDex_BillInfo Billinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(tempId);
                        string filter = string.Format(" BillID='{0}'", (tempId ?? "").Replace("'", "''"));
                        var Relationinfo = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filter);
                        // This first read only feeds the total check. The lines are read again
                        // after the rate update, and that second list is the one that gets split.
                        Relationinfo = Relationinfo.OrderBy(a => a.AmountNoDuty).ToList();

                        decimal AmountNoDutySum = 0;
                        //计算当前单据不含税金额
                        for (int j = 0; j < Relationinfo.Count; j++)
                        {
                            AmountNoDutySum = AmountNoDutySum + Relationinfo[j].AmountNoDuty;
                        }
                        //如果当前发票就小于拆分后的最大不含税的发票额度，则无需拆分，可直接开
                        if (AmountNoDutySum < MaxInvoiceNoDuty && MaxInvoiceNoDuty != 0)
                        {
                            // Only a no-tax total strictly below the limit is refused. A total
                            // equal to MaxInvoiceNoDuty goes on to be split.
                            MessageDxUtil.ShowError($"当前发票无需拆分，发票不含税金额小于最大不含税限额！");
                            return;
                        }

                        // The rate update covers the whole source bill and is skipped for
                        // radioButton6. It has to run before the second read for the new rate to
                        // be seen there.
                        if (f.radioButton1.Checked)
                        {
                            UpdateBillRelationInfoRate(tempId, Int32.Parse(g.PlainInvoiceDuty));
                        }
                        else if (f.radioButton2.Checked)
                        {
                            UpdateBillRelationInfoRate(tempId, Int32.Parse(g.TaxInvoiceDuty));
                        }
                        // The lines are read again so the split below carries the rate just written.
                        Relationinfo = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filter);
                        Relationinfo = Relationinfo.OrderBy(a => a.AmountNoDuty).ToList();

                        // SplitOrderNo numbers every child of this split. The whole-limit pieces
                        // take the first suffixes, and the packed bills continue from there.
                        int SplitOrderNo = 0;
                        string millESNo = "";
                        decimal splitAmountNoDuty = 0;
                        List<GarvoDex_BillRelationInfo> newRelationList = new List<GarvoDex_BillRelationInfo>();
                        // Lines at or over the limit are cut into whole-limit pieces, and lines
                        // under it are packed together. A line exactly equal to the limit becomes
                        // one child with no remainder.
                        var relationListEqual = Relationinfo.Where(o => o.AmountNoDuty >= MaxInvoiceNoDuty).ToList();
                        var relationListLittle = Relationinfo.Where(o => o.AmountNoDuty < MaxInvoiceNoDuty).ToList();

                        foreach (var Relation in relationListEqual)
                        {
                            // Each whole-limit piece gets this quantity, which can be fractional.
                            // For example, a limit of 1000 at price 300 gives about 3.33 units.
                            decimal factorProductNum = MaxInvoiceNoDuty / Relation.PriceNoDuty;
                            // A non-zero remainder means the line does not divide evenly. Its
                            // leftover is then packed with the small lines instead of getting a
                            // bill of its own.
                            if (Relation.AmountNoDuty % MaxInvoiceNoDuty != 0)
                            {
                                // Floor gives the count of whole-limit pieces. For example, 2500
                                // against 1000 gives 2.5, which floors to 2.
                                int multiple = int.Parse(System.Math.Floor(Relation.AmountNoDuty / MaxInvoiceNoDuty).ToString());
                                // The leftover no-tax amount; for 2500 against 1000 it is 500.
                                decimal factorAmount = Relation.AmountNoDuty % MaxInvoiceNoDuty;
                                for (int i = 0; i < multiple; i++)
                                {
                                    SplitOrderNo++;
                                    if (SplitOrderNo < 10)
                                    {
                                        millESNo = "0" + SplitOrderNo;
                                    }
                                    else
                                    {
                                        millESNo = SplitOrderNo + "";
                                    }
                                    //write new order information
                                    GarvoDex_BillInfo model = new GarvoDex_BillInfo();
                                    model.ID = GenerateId();
                                    // The suffix uses the shared SplitOrderNo, so pieces from
                                    // different oversized lines never reuse a number.
                                    model.SaleNo = "C-" + Billinfo.SaleNo + "-M" + millESNo;
                                    model.Status = Billinfo.Status;
                                    model.Type = Billinfo.Type;
                                    model.BtypeId = Billinfo.BtypeId;
                                    model.CustomerName = Billinfo.CustomerName;
                                    model.CustomerDutyNo = Billinfo.CustomerDutyNo;
                                    model.CustomerInfo = Billinfo.CustomerInfo;
                                    model.CustomerTelephone = Billinfo.CustomerTelephone;
                                    model.CustomerBankName = Billinfo.CustomerBankName;
                                    model.CustomerBank = Billinfo.CustomerBank;
                                    model.Payee = Billinfo.Payee;
                                    model.Reviewer = Billinfo.Reviewer;
                                    //fapiao
                                    model.ExtendField1 = Billinfo.ExtendField1;
                                    model.CreateTime = DateTime.Now;
                                    // ExtendField3 is the tax-inclusive value of one full piece,
                                    // worked from the limit and this line's DutyPercent. For
                                    // example, 1000 * (1 + 13 / 100) = 1130.
                                    model.ExtendField2 = factorProductNum.ToString();
                                    model.ExtendField3 = (MaxInvoiceNoDuty * (1 + Convert.ToDecimal(Relation.DutyPercent) / 100)).ToString();
                                    model.ExtendField4 = "C," + tempId;
                                    model.ExtendField5 = Billinfo.ExtendField5;
                                    model.ExtendField9 = Billinfo.ExtendField9;
                                    model.ExtendField10 = Billinfo.ExtendField10;
                                    model.ExtendField14 = Portal.gc.UserName;
                                    BLLFactory<GarvoDex_Bill>.Instance.Insert(model);

                                    // Each piece is inserted as its own row with a fresh ID under
                                    // its child bill. The source line itself is never re-parented.
                                    GarvoDex_BillRelationInfo RelationInfo = ClassUtils.Mapper<GarvoDex_BillRelationInfo, GarvoDex_BillRelationInfo>(Relation);
                                    RelationInfo.ID = GenerateId();
                                    RelationInfo.BillID = model.ID;
                                    RelationInfo.ProductNum = factorProductNum;
                                    // No-tax amount comes from quantity times price, and the
                                    // tax-inclusive amount is rounded to two places by N2
                                    // formatting and parsing back. DutyNum takes the rounding
                                    // difference, so in-tax equals no-tax plus duty; 1000 at 13
                                    // gives 1130.00 and 130.00.
                                    RelationInfo.AmountNoDuty = RelationInfo.ProductNum * RelationInfo.PriceNoDuty;
                                    RelationInfo.AmountInDuty = decimal.Parse((RelationInfo.AmountNoDuty * (1 + Convert.ToDecimal(RelationInfo.DutyPercent) / 100)).ToString("N2"));
                                    RelationInfo.DutyNum = RelationInfo.AmountInDuty - RelationInfo.AmountNoDuty;
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(RelationInfo);
                                }

                                // The remainder piece is not inserted here. It joins the small
                                // lines, gets its ID when its packed bill is written, and keeps
                                // the no-tax price of the source line.
                                GarvoDex_BillRelationInfo RelationInfo1 = ClassUtils.Mapper<GarvoDex_BillRelationInfo, GarvoDex_BillRelationInfo>(Relation);
                                // Remainder quantity follows from the leftover amount. For
                                // example, 500 at price 100 gives 5 units and 565.00 tax-inclusive
                                // at rate 13.
                                RelationInfo1.ProductNum = factorAmount / RelationInfo1.PriceNoDuty;
                                RelationInfo1.AmountNoDuty = factorAmount;
                                RelationInfo1.AmountInDuty = decimal.Parse((RelationInfo1.AmountNoDuty * (1 + Convert.ToDecimal(RelationInfo1.DutyPercent) / 100)).ToString("N2"));
                                RelationInfo1.DutyNum = RelationInfo1.AmountInDuty - RelationInfo1.AmountNoDuty;
                                relationListLittle.Add(RelationInfo1);

                            }
                            else
                            {
                                // An exact multiple leaves nothing over. For example, 3000 against
                                // 1000 yields three children and no extra line.
                                int multiple2 = int.Parse(System.Math.Floor(Relation.AmountNoDuty / MaxInvoiceNoDuty).ToString());
                                for (int i = 0; i < multiple2; i++)
                                {
                                    SplitOrderNo++;
                                    if (SplitOrderNo < 10)
                                    {
                                        millESNo = "0" + SplitOrderNo;
                                    }
                                    else
                                    {
                                        millESNo = SplitOrderNo + "";
                                    }
                                    //write new order information
                                    GarvoDex_BillInfo model = new GarvoDex_BillInfo();
                                    model.ID = GenerateId();
                                    model.SaleNo = "C-" + Billinfo.SaleNo + "-M" + millESNo;
                                    model.Status = Billinfo.Status;
                                    model.Type = Billinfo.Type;
                                    model.BtypeId = Billinfo.BtypeId;
                                    model.CustomerName = Billinfo.CustomerName;
                                    model.CustomerDutyNo = Billinfo.CustomerDutyNo;
                                    model.CustomerInfo = Billinfo.CustomerInfo;
                                    model.CustomerTelephone = Billinfo.CustomerTelephone;
                                    model.CustomerBankName = Billinfo.CustomerBankName;
                                    model.CustomerBank = Billinfo.CustomerBank;
                                    model.Payee = Billinfo.Payee;
                                    model.Reviewer = Billinfo.Reviewer;
                                    //fapiao
                                    model.ExtendField1 = Billinfo.ExtendField1;
                                    model.CreateTime = DateTime.Now;
                                    model.ExtendField2 = factorProductNum.ToString();
                                    model.ExtendField3 = (MaxInvoiceNoDuty * (1 + Convert.ToDecimal(Relation.DutyPercent) / 100)).ToString();
                                    model.ExtendField4 = "C," + tempId;
                                    model.ExtendField5 = Billinfo.ExtendField5;
                                    model.ExtendField9 = Billinfo.ExtendField9;
                                    model.ExtendField10 = Billinfo.ExtendField10;
                                    model.ExtendField14 = Portal.gc.UserName;
                                    BLLFactory<GarvoDex_Bill>.Instance.Insert(model);

                                    GarvoDex_BillRelationInfo RelationInfo = ClassUtils.Mapper<GarvoDex_BillRelationInfo, GarvoDex_BillRelationInfo>(Relation);
                                    RelationInfo.ID = GenerateId();
                                    RelationInfo.BillID = model.ID;
                                    RelationInfo.ProductNum = factorProductNum;
                                    RelationInfo.AmountNoDuty = RelationInfo.ProductNum * RelationInfo.PriceNoDuty;
                                    RelationInfo.AmountInDuty = decimal.Parse((RelationInfo.AmountNoDuty * (1 + Convert.ToDecimal(RelationInfo.DutyPercent) / 100)).ToString("N2"));
                                    RelationInfo.DutyNum = RelationInfo.AmountInDuty - RelationInfo.AmountNoDuty;
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(RelationInfo);
                                }

                            }
                        }

                        // The packing order is by tax-inclusive amount, which can differ from the
                        // no-tax order when lines carry different rates.
                        relationListLittle = relationListLittle.OrderBy(a => a.AmountInDuty).ToList();
                        foreach (var Relation in relationListLittle)
                        {
                            newRelationList.Add(Relation);
                            splitAmountNoDuty = splitAmountNoDuty + Relation.AmountNoDuty;

                            // Only a total strictly above the limit closes a batch. A batch that
                            // lands exactly on the limit stays open for further lines.
                            if (splitAmountNoDuty > MaxInvoiceNoDuty)
                            {
                                // Each line here is below the limit, so an overflowing batch holds
                                // at least two lines. After the newest is removed, the child still
                                // gets at least one.
                                newRelationList.RemoveAt(newRelationList.Count() - 1);
                                SplitOrderNo++;
                                if (SplitOrderNo < 10)
                                {
                                    millESNo = "0" + SplitOrderNo;
                                }
                                else
                                {
                                    millESNo = SplitOrderNo + "";
                                }
                                //write new order information
                                splitAmountNoDuty = 0;
                                GarvoDex_BillInfo model = new GarvoDex_BillInfo();
                                model.ID = GenerateId();
                                model.SaleNo = "C-" + Billinfo.SaleNo + "-M" + millESNo;
                                model.Status = Billinfo.Status;
                                model.Type = Billinfo.Type;
                                model.BtypeId = Billinfo.BtypeId;
                                model.CustomerName = Billinfo.CustomerName;
                                model.CustomerDutyNo = Billinfo.CustomerDutyNo;
                                model.CustomerInfo = Billinfo.CustomerInfo;
                                model.CustomerTelephone = Billinfo.CustomerTelephone;
                                model.CustomerBankName = Billinfo.CustomerBankName;
                                model.CustomerBank = Billinfo.CustomerBank;
                                model.Payee = Billinfo.Payee;
                                model.Reviewer = Billinfo.Reviewer;
                                //fapiao
                                model.ExtendField1 = Billinfo.ExtendField1;
                                model.CreateTime = DateTime.Now;
                                // ExtendField2 and ExtendField3 are the sums of quantity and
                                // tax-inclusive amount over the lines written to this child.
                                model.ExtendField2 = newRelationList.Select(o => o.ProductNum).Sum().ToString();
                                model.ExtendField3 = newRelationList.Select(o => o.AmountInDuty).Sum().ToString();
                                model.ExtendField4 = "C," + tempId;
                                model.ExtendField5 = Billinfo.ExtendField5;
                                model.ExtendField9 = Billinfo.ExtendField9;
                                model.ExtendField10 = Billinfo.ExtendField10;
                                model.ExtendField14 = Portal.gc.UserName;
                                BLLFactory<GarvoDex_Bill>.Instance.Insert(model);
                                //write new detail information
                                foreach (var newRelation in newRelationList)
                                {
                                    // Fresh IDs are set as the lines are inserted, which also
                                    // gives the remainder pieces their own IDs.
                                    newRelation.ID = GenerateId();
                                    newRelation.BillID = model.ID;
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(newRelation);
                                }
                                newRelationList.Clear();
                                newRelationList.Add(Relation);
                                splitAmountNoDuty = splitAmountNoDuty + Relation.AmountNoDuty;
                            }
                        }
                        // The last open batch becomes one more child. After packing it always
                        // holds at least the final line when the small list was not empty.
                        if (newRelationList.Count > 0)
                        {
                            SplitOrderNo++;
                            if (SplitOrderNo < 10)
                            {
                                millESNo = "0" + SplitOrderNo;
                            }
                            else
                            {
                                millESNo = SplitOrderNo + "";
                            }
                            GarvoDex_BillInfo model = new GarvoDex_BillInfo();
                            model.ID = GenerateId();
                            model.SaleNo = "C-" + Billinfo.SaleNo + "-M" + millESNo;
                            model.Status = Billinfo.Status;
                            model.Type = Billinfo.Type;
                            model.BtypeId = Billinfo.BtypeId;
                            model.CustomerName = Billinfo.CustomerName;
                            model.CustomerDutyNo = Billinfo.CustomerDutyNo;
                            model.CustomerInfo = Billinfo.CustomerInfo;
                            model.CustomerTelephone = Billinfo.CustomerTelephone;
                            model.CustomerBankName = Billinfo.CustomerBankName;
                            model.CustomerBank = Billinfo.CustomerBank;
                            model.Payee = Billinfo.Payee;
                            model.Reviewer = Billinfo.Reviewer;
                            //fapiao
                            model.ExtendField1 = Billinfo.ExtendField1;
                            model.CreateTime = DateTime.Now;
                            model.ExtendField2 = newRelationList.Select(o => o.ProductNum).Sum().ToString();
                            model.ExtendField3 = newRelationList.Select(o => o.AmountInDuty).Sum().ToString();
                            model.ExtendField4 = "C," + tempId;
                            model.ExtendField5 = Billinfo.ExtendField5;
                            model.ExtendField9 = Billinfo.ExtendField9;
                            model.ExtendField10 = Billinfo.ExtendField10;
                            model.ExtendField14 = Portal.gc.UserName;
                            BLLFactory<GarvoDex_Bill>.Instance.Insert(model);
                            //write new detail information
                            foreach (var newRelation in newRelationList)
                            {
                                newRelation.ID = GenerateId();
                                newRelation.BillID = model.ID;
                                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(newRelation);
                            }
                        }

                        // The source bill is marked with Status 100 only after all pieces and
                        // packed bills are inserted. Its own lines are left under it.
                        string n = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (tempId ?? "").Replace("'", "''"));
                        BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, n);
                        MessageDxUtil.ShowTips("发票拆分成功。");
                        BindData();


                    }
                    else if (f.radioButton5.Checked)
                    {
                        #region

                        // The checks, sync, total test and rate update match the previous branch.
                        // The split itself is delegated here with mode number 5.
                        decimal MaxInvoiceNoDuty = 0;
                        decimal InvoiceRate = 0;
                        int InvoiceRateInt = 0;
                        if (f.radioButton1.Checked)
                        {
                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVPlainInvoiceNoDut);
                            InvoiceRate = System.Convert.ToDecimal(g.PlainInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.PlainInvoiceDuty);
                        }
                        else if (f.radioButton2.Checked)
                        {
                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVTaxInvoiceNoDuty);
                            InvoiceRate = System.Convert.ToDecimal(g.TaxInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.TaxInvoiceDuty);
                        }
                        else if (f.radioButton6.Checked)
                        {
                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVElectronicInvoiceNoDuty);
                            InvoiceRate = System.Convert.ToDecimal(g.ElectronicInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.ElectronicInvoiceDuty);
                        }

                        if (MaxInvoiceNoDuty <= 0)
                        {
                            MessageDxUtil.ShowError("所选发票类型的最大不含税限额应大于0。");
                            return;
                        }

                        List<int> splitListRow = winGridView1.GetCheckedRows();//默认是勾选
                        if (splitListRow.Count == 0)
                        {
                            if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                            {
                                return;
                            }
                            else
                            {
                                var row1 = winGridView1.gridView1.GetSelectedRows()[0];
                                splitListRow.Add(row1);
                            }
                        }
                        if (splitListRow.Count != 1)
                        {
                            MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                            return;
                        }
                        //判断是否管理员权限
                        if (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                        {
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(splitListRow[0], "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                                return;
                            }
                        }
                        var row = splitListRow.FirstOrDefault();

                        string tempId = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");
                        // As before, SyncOrderData runs before the bill and lines are read, even
                        // when the total check then refuses the split.
                        SyncOrderData(tempId, InvoiceRateInt);
                        GarvoDex_BillInfo Billinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(tempId);
                        string filter = string.Format(" BillID='{0}'", (tempId ?? "").Replace("'", "''"));
                        var Relationinfo = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filter);
                        Relationinfo = Relationinfo.OrderBy(a => a.AmountNoDuty).ToList();
                        decimal AmountNoDutySum = 0;
                        //计算当前单据不含税金额
                        for (int j = 0; j < Relationinfo.Count; j++)
                        {
                            AmountNoDutySum = AmountNoDutySum + Relationinfo[j].AmountNoDuty;
                        }

                        //如果当前发票就小于拆分后的最大不含税的发票额度，则无需拆分，可直接开
                        if (AmountNoDutySum < MaxInvoiceNoDuty && MaxInvoiceNoDuty != 0)
                        {
                            MessageDxUtil.ShowError($"当前发票无需拆分，发票不含税金额小于最大不含税限额！");
                            return;
                        }

                        if (f.radioButton1.Checked)
                        {
                            UpdateBillRelationInfoRate(tempId, Int32.Parse(g.PlainInvoiceDuty));
                        }
                        else if (f.radioButton2.Checked)
                        {
                            UpdateBillRelationInfoRate(tempId, Int32.Parse(g.TaxInvoiceDuty));
                        }
                        // The lines are read again so the split below carries the rate just written.
                        Relationinfo = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filter);
                        Relationinfo = Relationinfo.OrderBy(a => a.AmountNoDuty).ToList();


                        // One MakeList is passed to every helper call, so the pending batch
                        // carries over from line to line. What it holds after the last line is
                        // written out here.
                        List<GarvoDex_BillRelationInfo> MakeList = new List<GarvoDex_BillRelationInfo>();
                        // SplitNo is a class member, not a local. It is zeroed here and in the
                        // catch, so each split starts its count from 0 whatever a previous run
                        // left.
                        SplitNo = 0;
                        for (int i = 0; i < Relationinfo.Count; i++)
                        {
                            var temp = Relationinfo[i];
                            // The helper gets the line, the no-tax limit, the source bill, its ID
                            // and the mode number. The other delegated branches pass 7, 8 and 9.
                            SplitOrderWithAmountNoDuty(MakeList, temp, MaxInvoiceNoDuty, Billinfo, tempId, 5);
                            // After the helper has seen the last line, any lines left in MakeList
                            // become one final child, numbered by increasing SplitNo first. The
                            // list is then cleared.
                            if (i == Relationinfo.Count() - 1 && MakeList.Count > 0)
                            {
                                SplitNo++;
                                CreateOrderForSplit(Billinfo, SplitNo, MakeList, tempId);
                                MakeList.Clear();
                            }
                        }
                        // The source bill is marked with Status 100 only after the final flush.
                        string nn = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (tempId ?? "").Replace("'", "''"));
                        BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, nn);
                        MessageDxUtil.ShowTips("发票拆分成功。");
                        BindData();
                        #endregion
                    }
                    else if (f.radioButton7.Checked)
                    {
                        #region

                        // This branch follows the same steps as the previous one and differs only
                        // in passing mode number 7 to the helper.
                        decimal MaxInvoiceNoDuty = 0;
                        decimal InvoiceRate = 0;
                        int InvoiceRateInt = 0;
                        if (f.radioButton1.Checked)
                        {

                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVPlainInvoiceNoDut);
                            InvoiceRate = System.Convert.ToDecimal(g.PlainInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.PlainInvoiceDuty);

                        }
                        else if (f.radioButton2.Checked)
                        {
                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVTaxInvoiceNoDuty);
                            InvoiceRate = System.Convert.ToDecimal(g.TaxInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.TaxInvoiceDuty);
                        }
                        else if (f.radioButton6.Checked)
                        {
                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVElectronicInvoiceNoDuty);
                            InvoiceRate = System.Convert.ToDecimal(g.ElectronicInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.ElectronicInvoiceDuty);
                        }

                        if (MaxInvoiceNoDuty <= 0)
                        {
                            MessageDxUtil.ShowError("所选发票类型的最大不含税限额应大于0。");
                            return;
                        }

                        List<int> splitListRow = winGridView1.GetCheckedRows();//默认是勾选
                        if (splitListRow.Count == 0)
                        {
                            if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                            {
                                return;
                            }
                            else
                            {
                                var row1 = winGridView1.gridView1.GetSelectedRows()[0];
                                splitListRow.Add(row1);
                            }
                        }
                        if (splitListRow.Count != 1)
                        {
                            MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                            return;
                        }
                        //判断是否管理员权限
                        if (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                        {
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(splitListRow[0], "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                                return;
                            }
                        }
                        var row = splitListRow.FirstOrDefault();

                        string tempId = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");
                        // SyncOrderData runs with the integer rate of the chosen invoice type
                        // before the lines are loaded.
                        SyncOrderData(tempId, InvoiceRateInt);
                        GarvoDex_BillInfo Billinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(tempId);
                        string filter = string.Format(" BillID='{0}'", (tempId ?? "").Replace("'", "''"));
                        var Relationinfo = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filter);
                        Relationinfo = Relationinfo.OrderBy(a => a.AmountNoDuty).ToList();
                        decimal AmountNoDutySum = 0;
                        //计算当前单据不含税金额
                        for (int j = 0; j < Relationinfo.Count; j++)
                        {
                            AmountNoDutySum = AmountNoDutySum + Relationinfo[j].AmountNoDuty;
                        }

                        //如果当前发票就小于拆分后的最大不含税的发票额度，则无需拆分，可直接开
                        if (AmountNoDutySum < MaxInvoiceNoDuty && MaxInvoiceNoDuty != 0)
                        {
                            MessageDxUtil.ShowError($"当前发票无需拆分，发票不含税金额小于最大不含税限额！");
                            return;
                        }

                        if (f.radioButton1.Checked)
                        {
                            UpdateBillRelationInfoRate(tempId, Int32.Parse(g.PlainInvoiceDuty));
                        }
                        else if (f.radioButton2.Checked)
                        {
                            UpdateBillRelationInfoRate(tempId, Int32.Parse(g.TaxInvoiceDuty));
                        }
                        // The lines are read again so the split below carries the rate just written.
                        Relationinfo = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filter);
                        Relationinfo = Relationinfo.OrderBy(a => a.AmountNoDuty).ToList();


                        List<GarvoDex_BillRelationInfo> MakeList = new List<GarvoDex_BillRelationInfo>();
                        // SplitNo is zeroed so this split's final child number continues from
                        // whatever the helper calls leave in it.
                        SplitNo = 0;
                        for (int i = 0; i < Relationinfo.Count; i++)
                        {
                            var temp = Relationinfo[i];
                            // Mode number 7 reaches the helper with the shared batch list.
                            SplitOrderWithAmountNoDuty(MakeList, temp, MaxInvoiceNoDuty, Billinfo, tempId, 7);
                            // The leftover batch is flushed once, at the last line, and only when
                            // it is not empty.
                            if (i == Relationinfo.Count() - 1 && MakeList.Count > 0)
                            {
                                SplitNo++;
                                CreateOrderForSplit(Billinfo, SplitNo, MakeList, tempId);
                                MakeList.Clear();
                            }
                        }
                        string nn = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (tempId ?? "").Replace("'", "''"));
                        BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, nn);
                        MessageDxUtil.ShowTips("发票拆分成功。");
                        BindData();
                        #endregion
                    }
                    else if (f.radioButton8.Checked)
                    {
                        #region

                        // This branch matches the other delegated modes and passes mode number 8.
                        decimal MaxInvoiceNoDuty = 0;
                        decimal InvoiceRate = 0;
                        int InvoiceRateInt = 0;
                        if (f.radioButton1.Checked)
                        {
                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVPlainInvoiceNoDut);
                            InvoiceRate = System.Convert.ToDecimal(g.PlainInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.PlainInvoiceDuty);
                        }
                        else if (f.radioButton2.Checked)
                        {
                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVTaxInvoiceNoDuty);
                            InvoiceRate = System.Convert.ToDecimal(g.TaxInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.TaxInvoiceDuty);
                        }
                        else if (f.radioButton6.Checked)
                        {
                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVElectronicInvoiceNoDuty);
                            InvoiceRate = System.Convert.ToDecimal(g.ElectronicInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.ElectronicInvoiceDuty);
                        }

                        if (MaxInvoiceNoDuty <= 0)
                        {
                            MessageDxUtil.ShowError("所选发票类型的最大不含税限额应大于0。");
                            return;
                        }

                        List<int> splitListRow = winGridView1.GetCheckedRows();//默认是勾选
                        if (splitListRow.Count == 0)
                        {
                            if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                            {
                                return;
                            }
                            else
                            {
                                var row1 = winGridView1.gridView1.GetSelectedRows()[0];
                                splitListRow.Add(row1);
                            }
                        }
                        if (splitListRow.Count != 1)
                        {
                            MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                            return;
                        }
                        //判断是否管理员权限
                        if (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                        {
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(splitListRow[0], "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                                return;
                            }
                        }
                        var row = splitListRow.FirstOrDefault();

                        string tempId = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");
                        // SyncOrderData again runs before the read, with the integer rate of the
                        // chosen invoice type.
                        SyncOrderData(tempId, InvoiceRateInt);
                        GarvoDex_BillInfo Billinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(tempId);
                        string filter = string.Format(" BillID='{0}'", (tempId ?? "").Replace("'", "''"));
                        var Relationinfo = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filter);
                        Relationinfo = Relationinfo.OrderBy(a => a.AmountNoDuty).ToList();
                        decimal AmountNoDutySum = 0;
                        //计算当前单据不含税金额
                        for (int j = 0; j < Relationinfo.Count; j++)
                        {
                            AmountNoDutySum = AmountNoDutySum + Relationinfo[j].AmountNoDuty;
                        }

                        //如果当前发票就小于拆分后的最大不含税的发票额度，则无需拆分，可直接开
                        if (AmountNoDutySum < MaxInvoiceNoDuty && MaxInvoiceNoDuty != 0)
                        {
                            MessageDxUtil.ShowError($"当前发票无需拆分，发票不含税金额小于最大不含税限额！");
                            return;
                        }

                        if (f.radioButton1.Checked)
                        {
                            UpdateBillRelationInfoRate(tempId, Int32.Parse(g.PlainInvoiceDuty));
                        }
                        else if (f.radioButton2.Checked)
                        {
                            UpdateBillRelationInfoRate(tempId, Int32.Parse(g.TaxInvoiceDuty));
                        }
                        // The lines are read again so the split below carries the rate just written.
                        Relationinfo = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filter);
                        Relationinfo = Relationinfo.OrderBy(a => a.AmountNoDuty).ToList();


                        List<GarvoDex_BillRelationInfo> MakeList = new List<GarvoDex_BillRelationInfo>();
                        // The shared counter is reset before the first helper call of this split.
                        SplitNo = 0;
                        for (int i = 0; i < Relationinfo.Count; i++)
                        {
                            var temp = Relationinfo[i];
                            // Mode number 8 reaches the helper with the shared batch list.
                            SplitOrderWithAmountNoDuty(MakeList, temp, MaxInvoiceNoDuty, Billinfo, tempId, 8);
                            // Lines still pending after the last helper call become one more child
                            // bill.
                            if (i == Relationinfo.Count() - 1 && MakeList.Count > 0)
                            {
                                SplitNo++;
                                CreateOrderForSplit(Billinfo, SplitNo, MakeList, tempId);
                                MakeList.Clear();
                            }
                        }
                        string nn = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (tempId ?? "").Replace("'", "''"));
                        BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, nn);
                        MessageDxUtil.ShowTips("发票拆分成功。");
                        BindData();
                        #endregion
                    }
                    else
                    {
                        #region

                        // This branch runs when none of radioButton3, 4, 5, 7 or 8 is checked,
                        // which matches the stored FlagSplitOrder "6". It passes mode number 9 to
                        // the helper.
                        decimal MaxInvoiceNoDuty = 0;
                        decimal InvoiceRate = 0;
                        int InvoiceRateInt = 0;
                        if (f.radioButton1.Checked)
                        {
                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVPlainInvoiceNoDut);
                            InvoiceRate = System.Convert.ToDecimal(g.PlainInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.PlainInvoiceDuty);
                        }
                        else if (f.radioButton2.Checked)
                        {
                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVTaxInvoiceNoDuty);
                            InvoiceRate = System.Convert.ToDecimal(g.TaxInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.TaxInvoiceDuty);
                        }
                        else if (f.radioButton6.Checked)
                        {
                            MaxInvoiceNoDuty = System.Convert.ToDecimal(g.MaxVElectronicInvoiceNoDuty);
                            InvoiceRate = System.Convert.ToDecimal(g.ElectronicInvoiceDuty) / 100;
                            InvoiceRateInt = System.Convert.ToInt32(g.ElectronicInvoiceDuty);
                        }

                        if (MaxInvoiceNoDuty <= 0)
                        {
                            MessageDxUtil.ShowError("所选发票类型的最大不含税限额应大于0。");
                            return;
                        }

                        List<int> splitListRow = winGridView1.GetCheckedRows();//默认是勾选
                        if (splitListRow.Count == 0)
                        {
                            if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                            {
                                return;
                            }
                            else
                            {
                                var row1 = winGridView1.gridView1.GetSelectedRows()[0];
                                splitListRow.Add(row1);
                            }
                        }
                        if (splitListRow.Count != 1)
                        {
                            MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                            return;
                        }
                        //判断是否管理员权限
                        if (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod))
                        {
                            if (!Portal.gc.UserName.Equals(winGridView1.GridView1.GetRowCellDisplayText(splitListRow[0], "ExtendField14")))
                            {
                                MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                                return;
                            }
                        }
                        var row = splitListRow.FirstOrDefault();

                        string tempId = winGridView1.GridView1.GetRowCellDisplayText(row, "ID");
                        // SyncOrderData runs with the integer rate of the chosen invoice type
                        // before the bill and lines are read.
                        SyncOrderData(tempId, InvoiceRateInt);
                        GarvoDex_BillInfo Billinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(tempId);
                        string filter = string.Format(" BillID='{0}'", (tempId ?? "").Replace("'", "''"));
                        var Relationinfo = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filter);
                        Relationinfo = Relationinfo.OrderBy(a => a.AmountNoDuty).ToList();
                        decimal AmountNoDutySum = 0;
                        //计算当前单据不含税金额
                        for (int j = 0; j < Relationinfo.Count; j++)
                        {
                            AmountNoDutySum = AmountNoDutySum + Relationinfo[j].AmountNoDuty;
                        }

                        //如果当前发票就小于拆分后的最大不含税的发票额度，则无需拆分，可直接开
                        if (AmountNoDutySum < MaxInvoiceNoDuty && MaxInvoiceNoDuty != 0)
                        {
                            MessageDxUtil.ShowError($"当前发票无需拆分，发票不含税金额小于最大不含税限额！");
                            return;
                        }

                        if (f.radioButton1.Checked)
                        {
                            UpdateBillRelationInfoRate(tempId, Int32.Parse(g.PlainInvoiceDuty));
                        }
                        else if (f.radioButton2.Checked)
                        {
                            UpdateBillRelationInfoRate(tempId, Int32.Parse(g.TaxInvoiceDuty));
                        }
                        // The lines are read again so the split below carries the rate just written.
                        Relationinfo = BLLFactory<GarvoDex_BillRelation>.Instance.Find(filter);
                        Relationinfo = Relationinfo.OrderBy(a => a.AmountNoDuty).ToList();


                        List<GarvoDex_BillRelationInfo> MakeList = new List<GarvoDex_BillRelationInfo>();
                        // The shared counter is reset so this split starts counting from 0.
                        SplitNo = 0;

                        for (int i = 0; i < Relationinfo.Count; i++)
                        {
                            var temp = Relationinfo[i];
                            // Mode number 9 reaches the helper with the shared batch list.
                            SplitOrderWithAmountNoDuty(MakeList, temp, MaxInvoiceNoDuty, Billinfo, tempId, 9);
                            // Whatever the helper left pending after the last line is written as a
                            // final child.
                            if (i == Relationinfo.Count() - 1 && MakeList.Count > 0)
                            {
                                SplitNo++;
                                CreateOrderForSplit(Billinfo, SplitNo, MakeList, tempId);
                                MakeList.Clear();
                            }
                        }
                        string nn = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", (tempId ?? "").Replace("'", "''"));
                        BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, nn);
                        MessageDxUtil.ShowTips("发票拆分成功。");
                        BindData();
                        #endregion
                    }

                }
                catch (Exception ex)
                {
                    // Zeroing SplitNo keeps a failed split's count from leaking into the next one.
                    // No Insert made before the failure is undone here, and the saved flags stay
                    // as stored.
                    SplitNo = 0;//发生异常归零
                    // The exception is logged first, then its message is shown to the user.
                    LogTextHelper.Error(ex);
                    MessageDxUtil.ShowError(ex.Message);
                }
            }
        }
    }
}

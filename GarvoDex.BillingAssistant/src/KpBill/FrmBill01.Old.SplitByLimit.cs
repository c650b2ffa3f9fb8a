/*
 * Splits one selected bill from the grid into numbered sub-bills and then marks the original with
 * Status 100. toolStripButton8_Click cuts by detail-row count and by the plain-invoice amount
 * limit, and it breaks single oversized rows into limit-sized pieces. ToolStripMenuItem1_Click
 * cuts by row count alone. Both handlers read the global parameters, resolve one row and check
 * ownership in the same way, then save each detail row under a fresh ID that points at the new
 * sub-bill. GenerateId supplies every new bill and relation ID.
 */
using DevExpress.XtraGrid.Views.Grid;
using ExtendHelper.Ums;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.DLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Bill;
using GarvoDex.BillingAssistant.UI.KpBill;
using GarvoDex.BillingAssistant.UI.MaterialsTool;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.KP;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;

using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using WHC.Order.Commons;
using WHC.Order.Entity;
using WHC.Pager.WinControl;

using DevExpress.XtraEditors;
using WHC.Framework.BaseUI;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : WHC.Framework.BaseUI.BaseDock, IDelay
    {
        /// <summary>
        /// 生成订单Id
        /// </summary>
        /// <returns></returns>
        private string GenerateId()
        {
            // Multiplies together (byte + 1) for all 16 bytes of a new Guid; in C#'s default
            // unchecked context the long product wraps around instead of throwing.
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
                i *= ((int)b + 1);

            // Subtracting the current tick count can make the value negative, and the "x" format
            // then prints its two's-complement form as 16 hex digits.
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
        }

        

        
        //发票拆分
        private void toolStripButton8_Click(object sender, EventArgs e)
        {
            try
            {
                // Both handlers stop here with an error when no global parameters have been saved.
                PageGlobal pageGlobal = new PageGlobal();
                GlobalParameter gb = pageGlobal.GetGlobalParameter();
                if (gb == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                // Of the limits read below, only MaxVPlainInvoiceNoDutu takes part in the split. A
                // value of zero there means no amount limit, and only the row count applies.
                int maxDetailNum = Common.convert(gb.MaxDetailNum);
                decimal MaxVTaxInvoiceNoDuty = Convert.ToDecimal(gb.MaxVTaxInvoiceNoDuty);
                decimal MaxVPlainInvoiceNoDutu = Convert.ToDecimal(gb.MaxVPlainInvoiceNoDut);
                decimal MonthMaxVTaxInvoiceNoDuty = Convert.ToDecimal(gb.MonthMaxVTaxInvoiceNoDuty);
                decimal MonthMaxVPlainInvoiceNoDutu = Convert.ToDecimal(gb.MonthMaxVPlainInvoiceNoDut);
                // A row count of zero or less would make the batch check SN == maxDetailNum never
                // true, so such values are rejected here.
                if (maxDetailNum <= 0)
                {
                    MessageDxUtil.ShowError("请在系统参数中设置明细最大行数。");
                    return;
                }
                //获取要拆分的行
                List<int> list = this.winGridView1.GetCheckedRows();
                // Checked rows take priority. Without any, the first highlighted row is used. With
                // neither, the click does nothing and shows no message.
                if (list.Count == 0)
                {
                    if (this.winGridView1.gridView1.GetSelectedRows().Length > 0)
                    {
                        int selectone = this.winGridView1.gridView1.GetSelectedRows()[0];
                        list.Add(selectone);
                    }
                    else
                    {
                        return;
                    }
                }
                // Only one bill can be split at a time, so the foreach below always runs once.
                if (list.Count != 1)
                {
                    MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                    return;
                }

                //发票拆分权限
                bool CanSplit = !Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod);
                // The check applies when the user is not "admin" and lacks Limit_Other_Othersmod.
                // Such a user may only split a bill whose ExtendField14 holds their own user name,
                // which is the field each new sub-bill receives below.
                if (CanSplit)
                {
                    if (!Portal.gc.UserName.Equals(this.winGridView1.GridView1.GetRowCellDisplayText(list[0], "ExtendField14")))
                    {
                        MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                        return;
                    }
                }

                foreach (int rowId in list)
                {
                    string id = this.winGridView1.GridView1.GetRowCellDisplayText(rowId, "ID");
                    // Single quotes are doubled so the ID can sit inside the quoted SQL literals
                    // built for the relation filter and the status update.
                    string safeId = (id ?? "").Replace("'", "''");
                    GarvoDex_BillInfo detail = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);
                    string str = string.Format(" BillID='{0}'", safeId);
                    List<GarvoDex_BillRelationInfo> RelationsModelList =
                        BLLFactory<GarvoDex_BillRelation>.Instance.Find(str);
                    // This price order is replaced by the amount-descending sort at the start of
                    // each pass of the split loop.
                    RelationsModelList = RelationsModelList.OrderBy(o => o.PriceInDuty).ToList();



                    #region 按行数和限额拆分
                    decimal AmountInDuty = default(decimal);

                    //获取发票列表总金额
                    for (int i = 0; i < RelationsModelList.Count; i++)
                    {
                        AmountInDuty += RelationsModelList[i].AmountInDuty;
                    }

                    // A bill is rejected when it has no more than maxDetailNum rows and, with a
                    // nonzero limit, its total is also below that limit. For example, limit 100000
                    // and 20 rows totalling 50000 are split when maxDetailNum is 8.
                    if (RelationsModelList.Count <= maxDetailNum && (MaxVPlainInvoiceNoDutu == 0 || AmountInDuty < MaxVPlainInvoiceNoDutu))
                    {
                        MessageDxUtil.ShowError(String.Format("当前单据无需拆分，单据商品明细大于{0}行的才可以拆分或者单据金额大于最大限额{1}。", maxDetailNum, MaxVPlainInvoiceNoDutu));
                        return;
                    }

                    List<GarvoDex_BillRelationInfo> RelationsModelList1 = new List<GarvoDex_BillRelationInfo>();
                    int SN = 0;
                    int DSN = 0;
                    string DSNs = "";
                    decimal numAmountInDuty = default(decimal);
                    for (int i = 0; i < RelationsModelList.Count; i++)
                    {
                        // The list is sorted again on every pass because the oversized-row branch
                        // lowers amounts in place. A shrunken remainder then moves to its new
                        // place before position i is read.
                        RelationsModelList = RelationsModelList.OrderByDescending(a => a.AmountInDuty).ToList();
                        RelationsModelList1.Add(RelationsModelList[i]);

                        numAmountInDuty += RelationsModelList[i].AmountInDuty;
                        SN++;
                        //发票金额超过最大金额或达到最大行数时，需要拆分发票
                        if (SN == maxDetailNum || i == RelationsModelList.Count - 1||(MaxVPlainInvoiceNoDutu != 0 && numAmountInDuty > MaxVPlainInvoiceNoDutu))
                        {
                            // A batch is flushed when it reaches maxDetailNum rows, when position
                            // i is the last one, or when its running total passes a nonzero limit.
                            // DSN counts the flushes and is zero-padded below 10, giving SaleNo
                            // values like C-<SaleNo>-M01, M02 and so on up to M10.
                            DSN = DSN + 1;
                            if (DSN < 10)
                                DSNs = "0" + DSN.ToString();
                            else
                                DSNs = DSN.ToString();
                            // The header copies the customer, payee and type fields from the
                            // original. Unlike the row-count handler, it does not copy
                            // ExtendField5, 9 or 10.
                            GarvoDex_BillInfo modelB1 = new GarvoDex_BillInfo();
                            modelB1.ID = GenerateId();
                            modelB1.SaleNo = "C-" + detail.SaleNo + "-M" + DSNs;
                            modelB1.Status = detail.Status;

                            modelB1.Type = detail.Type;
                            modelB1.BtypeId = detail.BtypeId;
                            modelB1.CustomerName = detail.CustomerName;
                            modelB1.CustomerDutyNo = detail.CustomerDutyNo;
                            modelB1.CustomerInfo = detail.CustomerInfo;
                            modelB1.CustomerTelephone = detail.CustomerTelephone;

                            modelB1.CustomerBankName = detail.CustomerBankName;
                            modelB1.CustomerBank = detail.CustomerBank;
                            modelB1.Payee = detail.Payee;
                            modelB1.Reviewer = detail.Reviewer;
                            modelB1.ExtendField1 = detail.ExtendField1;
                            modelB1.CreateTime = DateTime.Now;
                            decimal ProductNumA = default(decimal);
                            decimal AmountInDutyA = default(decimal);

                            /// <remarks>
                            /// 拆分逻辑
                            ///     如果发现金额大于限额，则直接拆分新发票
                            /// </remarks>
                            foreach (GarvoDex_BillRelationInfo modelR in RelationsModelList1)
                            {
                                // The first branch handles a row that fits within the limit on its
                                // own, or any row when no limit is set. The second branch handles
                                // a single row dearer than the limit.
                                if (! ((modelR.AmountInDuty > MaxVPlainInvoiceNoDutu) && (MaxVPlainInvoiceNoDutu != 0)))
                                {
                                    #region  如果当前明细没有超过最大金额
                                    ProductNumA = ProductNumA + modelR.ProductNum;
                                    AmountInDutyA = AmountInDutyA + modelR.AmountInDuty;

                                    decimal tmpAmountInDutyA = modelR.AmountInDuty;
                                    decimal tmpProductNumA = modelR.ProductNum;

                                    // If adding this row pushes the batch past the limit, the row
                                    // is taken back out of the totals and is not inserted. The
                                    // entry at position i gets this row's amount and quantity, and
                                    // i is stepped back so the outer loop reads that position
                                    // again after the batch is cleared.
                                    if (MaxVPlainInvoiceNoDutu != 0 && AmountInDutyA > MaxVPlainInvoiceNoDutu)
                                    {
                                        ProductNumA = ProductNumA - modelR.ProductNum;
                                        AmountInDutyA = AmountInDutyA - modelR.AmountInDuty;
                                        RelationsModelList[i].AmountInDuty = tmpAmountInDutyA;
                                        RelationsModelList[i].ProductNum = tmpProductNumA;
                                        i--;
                                    }
                                    else
                                    {
                                        // The same object is reused for the insert, so each saved
                                        // relation gets a new ID and the new bill's ID. These rows
                                        // are inserted before the bill header itself.
                                        modelR.ID = GenerateId();
                                        modelR.BillID = modelB1.ID;
                                        //金额小于最大额，归属于当前发票，并添加当前发票明细
                                        BLLFactory<GarvoDex_BillRelation>.Instance.Insert(modelR);
                                    }
                                    #endregion
                                }
                                else
                                {
                                    #region 当前明细  AmountInDuty  大于一个发票限额的逻辑
                                    //按发票限额拆出一张发票
                                    AmountInDutyA = MaxVPlainInvoiceNoDutu;
                                    // The piece takes exactly the limit as its amount. Its
                                    // quantity is 1 for a single-unit row, otherwise limit divided
                                    // by unit price, and never less than 1.
                                    if(modelR.ProductNum == 1)
                                    {
                                        //如果本身数量为1，则拆分一个完整单据
                                        ProductNumA = 1;
                                    }
                                    else
                                    {
                                        //数量 = 发票限额 / 单价
                                        if (Convert.ToInt32(Math.Floor(MaxVPlainInvoiceNoDutu / modelR.PriceInDuty)) <= 1)
                                        {
                                            ProductNumA = 1;
                                        }
                                        else
                                        {
                                            // The ratio is rounded down to a whole number. For
                                            // example, limit 100000 and price 30000 give 3.33,
                                            // which becomes 3.
                                            ProductNumA = Convert.ToDecimal(Convert.ToInt32(Math.Floor(MaxVPlainInvoiceNoDutu / modelR.PriceInDuty)));

                                        }
                                    }

                                    modelR.ID = GenerateId();
                                    modelR.BillID = modelB1.ID;
                                    // The remainder is taken from the entry at position i before
                                    // modelR is overwritten. For example, amount 250000, quantity
                                    // 5, price 50000 and limit 100000 give a piece of 2 units for
                                    // 100000 and leave 3 units for 150000. A single-unit row keeps
                                    // quantity 1.
                                    decimal numAmountInDutyTmp = RelationsModelList[i].AmountInDuty - AmountInDutyA;
                                    decimal numProductNumTmp = modelR.ProductNum == 1 ? 1 : (RelationsModelList[i].ProductNum - ProductNumA);
                                    modelR.AmountInDuty = AmountInDutyA;
                                    modelR.ProductNum = ProductNumA;
                                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(modelR);
                                    RelationsModelList[i].AmountInDuty = numAmountInDutyTmp;
                                    RelationsModelList[i].ProductNum = numProductNumTmp;
                                    // Stepping i back makes the loop read the remainder again. In
                                    // the example, a second piece of 2 units for 100000 follows,
                                    // and the final 1 unit for 50000 then goes through the normal
                                    // branch.
                                    i--;
                                    #endregion
                                }
                            }
                            // These hold whatever the batch loop left. That is the running totals
                            // on the normal path, or the piece's quantity and the limit when the
                            // last row handled was oversized.
                            modelB1.ExtendField2 = ProductNumA.ToString();//拆单数量
                            modelB1.ExtendField3 = AmountInDutyA.ToString();//拆单金额
                            // This records the original bill's ID with a "C," prefix on every
                            // sub-bill.
                            modelB1.ExtendField4 = "C," + id;//来源单据
                            // The splitting user becomes the owner, so a restricted user passes
                            // the ownership check above on these sub-bills.
                            modelB1.ExtendField14 = Portal.gc.UserName;
                            BLLFactory<GarvoDex_Bill>.Instance.Insert(modelB1);
                            // The counters and batch are reset so the next sub-bill starts empty.
                            // DSN is kept so the numbering keeps rising.
                            SN = 0;
                            numAmountInDuty = default(decimal);
                            RelationsModelList1.Clear();
                        }
                    }
                    #endregion

                    string updateSql;
                    // The escaped ID is used here. Status 100 is applied to the original only
                    // after all of its sub-bills have been inserted. The original's own relation
                    // rows are not touched.
                    updateSql = string.Format(@"Update GarvoDex_Bill set Status=100 where id='{0}'", safeId);
                    BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, updateSql);
                }

                MessageDxUtil.ShowTips("发票拆分成功。");
                // The grid is reloaded so it shows the new sub-bills and the original's changed
                // status.
                BindData();
            }
            catch (Exception ex)
            {
                // Any failure in a lookup, insert or update ends the whole split, is logged and
                // has its message shown. The grid is not reloaded on this path.
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }



        }


        //发票拆分
        private void ToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                // This variant uses only the row-count limit. The parameter, selection and
                // ownership checks match the handler above.
                PageGlobal pageGlobal = new PageGlobal();
                GlobalParameter gb = pageGlobal.GetGlobalParameter();
                if (gb == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                int maxDetailNum = Common.convert(gb.MaxDetailNum);
                if (maxDetailNum <= 0)
                {
                    MessageDxUtil.ShowError("请在系统参数中设置明细最大行数。");
                    return;
                }
                //获取要拆分的行
                List<int> list = this.winGridView1.GetCheckedRows();
                if (list.Count == 0)
                {
                    if (this.winGridView1.gridView1.GetSelectedRows().Length > 0)
                    {
                        int selectone = this.winGridView1.gridView1.GetSelectedRows()[0];
                        list.Add(selectone);
                    }
                    else
                    {
                        return;
                    }
                }
                if (list.Count != 1)
                {
                    MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                    return;
                }

                //发票拆分权限
                bool CanSplit = !Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod);
                if (CanSplit)
                {
                    if (!Portal.gc.UserName.Equals(this.winGridView1.GridView1.GetRowCellDisplayText(list[0], "ExtendField14")))
                    {
                        MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                        return;
                    }
                }

                foreach (int rowId in list)
                {
                    string id = this.winGridView1.GridView1.GetRowCellDisplayText(rowId, "ID");
                    string safeId = (id ?? "").Replace("'", "''");
                    GarvoDex_BillInfo detail = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);
                    string str = string.Format(" BillID='{0}'", safeId);
                    List<GarvoDex_BillRelationInfo> RelationsModelList =
                        BLLFactory<GarvoDex_BillRelation>.Instance.Find(str);
                    // Sorting by SortV keeps the original line order across the sub-bills. Amounts
                    // and quantities are never changed in this variant.
                    RelationsModelList = RelationsModelList.OrderBy(a => a.SortV).ToList();

                    // Only bills with more rows than maxDetailNum are split. Exactly maxDetailNum
                    // rows counts as no split needed.
                    if (RelationsModelList.Count <= maxDetailNum)
                    {
                        MessageDxUtil.ShowError(String.Format("当前单据无需拆分，单据商品明细大于{0}行的才可以拆分。", maxDetailNum));
                        return;
                    }

                    List<GarvoDex_BillRelationInfo> RelationsModelList1 = new List<GarvoDex_BillRelationInfo>();
                    int SN = 0;
                    int DSN = 0;
                    string DSNs = "";



                    #region 按行数拆分


                    for (int i = 0; i < RelationsModelList.Count; i++)
                    {

                        RelationsModelList1.Add(RelationsModelList[i]);
                        SN = SN + 1;
                        // Each batch is closed at maxDetailNum rows or at the last row. For
                        // example, 23 rows with a maximum of 8 give M01 with 8 rows, M02 with 8
                        // and M03 with 7.
                        if (SN == maxDetailNum || i == RelationsModelList.Count - 1)
                        {
                            DSN = DSN + 1;
                            if (DSN < 10)
                                DSNs = "0" + DSN.ToString();
                            else
                                DSNs = DSN.ToString();
                            GarvoDex_BillInfo modelB1 = new GarvoDex_BillInfo();
                            modelB1.ID = GenerateId();
                            modelB1.SaleNo = "C-" + detail.SaleNo + "-M" + DSNs.ToString();
                            modelB1.Status = detail.Status;

                            modelB1.Type = detail.Type;
                            modelB1.BtypeId = detail.BtypeId;
                            modelB1.CustomerName = detail.CustomerName;
                            modelB1.CustomerDutyNo = detail.CustomerDutyNo;
                            modelB1.CustomerInfo = detail.CustomerInfo;
                            modelB1.CustomerTelephone = detail.CustomerTelephone;

                            modelB1.CustomerBankName = detail.CustomerBankName;
                            modelB1.CustomerBank = detail.CustomerBank;
                            modelB1.Payee = detail.Payee;
                            modelB1.Reviewer = detail.Reviewer;
                            modelB1.ExtendField1 = detail.ExtendField1;
                            modelB1.CreateTime = DateTime.Now;
                            // This handler also carries ExtendField9 and ExtendField10, and later
                            // ExtendField5, from the original.
                            modelB1.ExtendField9 = detail.ExtendField9;
                            modelB1.ExtendField10 = detail.ExtendField10;
                            decimal ProductNumA = default(decimal);
                            decimal AmountInDutyA = default(decimal);
                            foreach (GarvoDex_BillRelationInfo modelR in RelationsModelList1)
                            {
                                ProductNumA = ProductNumA + modelR.ProductNum;
                                AmountInDutyA = AmountInDutyA + modelR.AmountInDuty;
                                // Each detail row is saved as a new relation under a fresh ID
                                // linked to this sub-bill. Its quantity and amount are added to
                                // the bill's totals.
                                modelR.ID = GenerateId();
                                modelR.BillID = modelB1.ID;
                                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(modelR);
                            }
                            // Here the totals are true sums over the batch, unlike the
                            // amount-limit handler.
                            modelB1.ExtendField2 = ProductNumA.ToString();//拆单数量
                            modelB1.ExtendField3 = AmountInDutyA.ToString();//拆单金额
                            modelB1.ExtendField4 = "C," + id;//来源单据
                            modelB1.ExtendField5 = detail.ExtendField5;
                            modelB1.ExtendField14 = Portal.gc.UserName;
                            BLLFactory<GarvoDex_Bill>.Instance.Insert(modelB1);
                            SN = 0;
                            RelationsModelList1.Clear();

                        }
                    }
                    #endregion


                    string updateSql;
                    // The original is marked Status 100 after its sub-bills are saved, as in the
                    // amount-limit handler.
                    updateSql = string.Format(@"Update GarvoDex_Bill set Status=100 where id='{0}'", safeId);
                    BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, updateSql);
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

/*
 * A bill-list form whose menu handlers split one bill, print ordinary invoices, and spread a typed
 * target amount over a bill's lines. Every handler takes its single bill from the checked grid
 * rows, or else from the first selected row, and refuses zero or several. Both amount-sharing
 * handlers follow the same path. They load the bill header and its lines, hand out the difference
 * between the target and the current line total, and insert each line again under a newly
 * generated bill ID. They then set the original's status to 100 and insert the new header, then
 * rebind the grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using WHC.Framework.BaseUI;
using WHC.Framework.ControlUtil;
using GarvoDex.BillingAssistant.Helper;
using WHC.Framework.Commons;
using GarvoDex.KP.Helper;
using Newtonsoft.Json;
using GarvoDex.KP;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using GarvoDex.BillingAssistant.UI.Settings;
using com.force.json;
using GarvoDex.KP.Serializable;
namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : BaseDock, IDelay
    {
        #region 界面菜单事件
        /// <summary>
        /// 拆分单据
        /// </summary>
        private void 自由拆分ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Splitting stops until system parameters exist; the returned object is only
                // tested for null here.
                GlobalParameter m_globalParameter = new PageGlobal().GetGlobalParameter();
                if (m_globalParameter == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }
                // Checked rows take priority; when none are checked, the first selected row is
                // used instead, and with no selection at all the handler returns without any
                // message.
                List<int> fHandle = winGridView1.GetCheckedRows();
                if (fHandle.Count == 0)
                {
                    if (winGridView1.gridView1.GetSelectedRows().Length != 0)
                    {
                        int ss = winGridView1.gridView1.GetSelectedRows()[0];
                        fHandle.Add(ss);
                    }
                    else
                    {
                        return;
                    }
                }
                // Two or more checked rows are rejected, so everything after this point works on
                // exactly one grid row handle.
                if (fHandle.Count != 1)
                {
                    MessageDxUtil.ShowError("拆分单据只能选择一条数据。");
                    return;
                }
                //权限控制，其他人的单据不可以进行拆分；最高管理员“admin”或具备相应权限者才可以对其他人的单据进行拆分
                bool flog = (!Portal.gc.UserName.Equals("admin") && !Portal.gc.GetLimit(OperatorLimit.Limit_Other_Othersmod));

                // flog is true only for a user who is not "admin" and lacks Limit_Other_Othersmod.
                // Such a user may split only a bill whose ExtendField14 display text equals their
                // own user name. The sharing handlers write that same field with the creating
                // user.
                if (flog)
                {
                    if (!Portal.gc.UserName.Equals(this.winGridView1.GridView1.GetRowCellDisplayText(fHandle[0], "ExtendField14")))
                    {
                        MessageDxUtil.ShowWarning("你没有权限拆分他人单据");
                        return;
                    }
                }

                // fHandle holds exactly one handle here, so FirstOrDefault returns that row; its
                // ID display text identifies the bill for the split dialog.
                string fID = this.winGridView1.GridView1.GetRowCellDisplayText(fHandle.FirstOrDefault(), "ID");
                FrmEditGarvoDex_SplitBill frmEdit = new FrmEditGarvoDex_SplitBill(fID);
                // The grid is reloaded only when the dialog returns OK; a cancelled dialog leaves
                // the list as it was.
                if (System.Windows.Forms.DialogResult.OK == frmEdit.ShowDialog())
                {
                    MessageDxUtil.ShowTips("发票拆分成功。");
                    this.BindData();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one in the permission lookup or the dialog, is logged and
                // its message shown, and the grid is not reloaded.
                LogTextHelper.Error(ex);
                MessageDxUtil.ShowError(ex.Message);
            }
        }
        /// <summary>
        /// Passes 1 and false to PrintInvoiceByControl; the detail-print button below differs only
        /// in passing true.
        /// </summary>
        private void toolStripButton14_Click(object sender, EventArgs e)//普通发票整体打印
        {
            PrintInvoiceByControl(1, false);
        }
        private void toolStripButton15_Click(object sender, EventArgs e)//普通发票明细打印
        {
            PrintInvoiceByControl(1, true);
        }

        /// <summary>
        /// 金额分摊（版本2）
        /// 按数量进行分摊
        /// </summary>
        private void QuantitySharing_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Only an empty box is rejected here; a non-numeric entry is rejected later, when
            // the amount is parsed.
            if (string.IsNullOrEmpty(this.txtInvoiceAmount.Text))
            {
                MessageDxUtil.ShowError("分摊金额不可为空！");
                return;
            }
            GlobalParameter gm = new PageGlobal().GetGlobalParameter();
            if (gm == null)
            {
                MessageDxUtil.ShowError("请先设置系统参数。");
                return;
            }
            // Same selection rule as the split handler: the checked rows, else the first selected
            // row, else a silent return.
            List<int> fHandle = winGridView1.GetCheckedRows();
            if (fHandle.Count == 0)
            {
                if (winGridView1.gridView1.GetSelectedRows().Length != 0)
                {
                    int ss = winGridView1.gridView1.GetSelectedRows()[0];
                    fHandle.Add(ss);
                }
                else
                {
                    return;
                }
            }
            if (fHandle.Count != 1)
            {
                MessageDxUtil.ShowError("单据分摊只能选择一条数据。");
                return;
            }
            // The count check above leaves one handle, so this loop runs once and each return
            // inside it ends the whole handler.
            foreach (var item in fHandle)
            {
                //查询主表数据，单据可能为1
                string ID = this.winGridView1.GridView1.GetRowCellDisplayText(item, "ID");
                // Doubling single quotes keeps the ID inside the quoted literal of the BillID
                // condition and of the status update built below.
                string escapedID = ID.Replace("'", "''");
                GarvoDex_BillInfo entity = BLLFactory<GarvoDex_Bill>.Instance.FindByID(ID);
                //查询发票主表从表
                string ConditionSql = string.Format(" BillID='{0}'", escapedID);
                List<GarvoDex_BillRelationInfo> garvodex_billrelationinfo_list = BLLFactory<GarvoDex_BillRelation>.Instance.Find(ConditionSql);

                // The target is compared with the header's ExtendField3, the bill's current
                // invoice amount. When the two are equal, no rows are written and the grid is
                // simply reloaded.
                decimal invoiceamount;
                if (!decimal.TryParse(this.txtInvoiceAmount.Text, out invoiceamount))
                {
                    MessageDxUtil.ShowError("分摊金额格式不正确！");
                    return;
                }
                //判断分摊金额与开票金额是否一致
                if (invoiceamount == Convert.ToDecimal(entity.ExtendField3))
                {
                    MessageBox.Show("分摊金额与单据" + entity.SaleNo + "开票金额一致，无需分摊！");
                    this.BindData();
                    return;
                }

                //计算单据中含税单价不为“0”的金额总和
                decimal nozeroamountsum = garvodex_billrelationinfo_list.Sum(billrelationinfo => billrelationinfo.AmountInDuty);
                //计算单据中的数量总和
                decimal nozeroquantitysum = garvodex_billrelationinfo_list.Sum(billrelationinfo => billrelationinfo.ProductNum);
                //计算单据中含税单价为0的数量总和
                decimal zeroquantitysum = garvodex_billrelationinfo_list.Where(billrelationinfo => billrelationinfo.ExtendField5 == "1").Sum(billrelationinfo => billrelationinfo.ProductNum);

                //继承主表数据
                GarvoDex_BillInfo addEntity = new GarvoDex_BillInfo();//新建主表对象
                // The new header copies customer, payee and type data from the original. Its
                // quantity and amount totals are filled in only after the line loop has summed
                // them.
                addEntity.ID = GenerateId();
                // Example: sale number S1 handled on a day formatted 20240105 with new ID 77
                // becomes "F-S1-2024010577"; the ID's ToString is appended with no separator.
                addEntity.SaleNo = "F-" + entity.SaleNo + "-" + DateTime.Now.ToString("yyyyMMdd") + addEntity.ID.ToString();
                addEntity.Status = entity.Status;
                addEntity.Type = entity.Type;
                addEntity.BtypeId = entity.BtypeId;
                addEntity.CustomerName = entity.CustomerName;
                addEntity.CustomerDutyNo = entity.CustomerDutyNo;
                addEntity.CustomerInfo = entity.CustomerInfo;
                addEntity.CustomerTelephone = entity.CustomerTelephone;
                addEntity.CustomerBankName = entity.CustomerBankName;
                addEntity.CustomerBank = entity.CustomerBank;
                addEntity.Payee = entity.Payee;
                addEntity.Reviewer = entity.Reviewer;
                addEntity.ExtendField1 = entity.ExtendField1;
                addEntity.CreateTime = DateTime.Now;

                try
                {
                    // nozeroamountsum adds AmountInDuty over every line, flagged ones included,
                    // while the divisor counts only the quantity of lines without ExtendField5
                    // "1". Example: lines A (qty 2, 100), B (qty 3, 150) and flagged C (qty 5, 0)
                    // with target 400. The balance is 400-250=150 and the per-unit share is
                    // 150/(10-5)=30. A zero divisor throws DivideByZeroException, which the catch
                    // below reports.
                    decimal balanceamount = invoiceamount - nozeroamountsum;
                    decimal quantityprice = balanceamount / (nozeroquantitysum - zeroquantitysum);
                    decimal tempamount = 0;
                    bool isSuccess = true;
                    // count starts at the number of lines and drops by one for every line, flagged
                    // or not. The remainder branch therefore runs only for an unflagged line that
                    // is last in the list.
                    int count=garvodex_billrelationinfo_list.Count;
                    decimal newquantitsum = 0;
                    decimal newamountsum = 0;
                    // The loaded line objects are changed in place: amounts and prices are
                    // recomputed, then BillID and ID are replaced before each Insert.
                    foreach (var billrelationinfo in garvodex_billrelationinfo_list)
                    {
                        // Flagged lines keep their amount and quantity. They are only moved to the
                        // new bill and counted in the new totals.
                        if (billrelationinfo.ExtendField5 == "1")
                        {
                            billrelationinfo.BillID = addEntity.ID;
                            billrelationinfo.ID = GenerateId();
                            newquantitsum += billrelationinfo.ProductNum;
                            newamountsum += billrelationinfo.AmountInDuty;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billrelationinfo);
                            count--;
                        }
                        else
                        {
                            // With order C, A, B from the example: A gets 2*30=60 and becomes 160,
                            // so tempamount is 60. B is last and gets 150-60=90, becoming 240. The
                            // new total is 0+160+240=400, which matches the target.
                            if (count <= 1)
                            {
                                billrelationinfo.AmountInDuty +=(balanceamount-tempamount);//加上四舍五入的差额
                            }
                            else
                            {
                                decimal tempAmountAll = billrelationinfo.ProductNum * quantityprice;
                                billrelationinfo.AmountInDuty += tempAmountAll;
                                tempamount += tempAmountAll;  
                            }
                            // Prices are derived from the new amount. With DutyPercent 13, A's 160
                            // gives AmountNoDuty 160/1.13≈141.59 and PriceNoDuty≈70.80. A
                            // ProductNum of zero throws DivideByZeroException.
                            billrelationinfo.PriceInDuty = billrelationinfo.AmountInDuty / billrelationinfo.ProductNum;//重新计算价税单价
                            billrelationinfo.AmountNoDuty = billrelationinfo.AmountInDuty / (1 + Convert.ToDecimal(0.01) * (decimal)billrelationinfo.DutyPercent);//重新计算不含税金额
                            billrelationinfo.PriceNoDuty = billrelationinfo.AmountNoDuty / billrelationinfo.ProductNum;//重新计算不含税单价

                            newquantitsum += billrelationinfo.ProductNum;
                            newamountsum += billrelationinfo.AmountInDuty;
                            billrelationinfo.BillID = addEntity.ID;
                            billrelationinfo.ID = GenerateId();
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billrelationinfo);
                            count--;
                        }  
                    }
                    // ExtendField2 and ExtendField3 hold the summed quantity and amount of the
                    // rewritten lines. ExtendField3 is the field the equal-amount check reads on a
                    // later run.
                    addEntity.ExtendField2 = newquantitsum.ToString();
                    addEntity.ExtendField3 = newamountsum.ToString();
                    // ExtendField4 records the source bill as "F," followed by the original's
                    // unescaped ID.
                    addEntity.ExtendField4 = "F," + ID;//记录拆分来源

                    addEntity.ExtendField5 = entity.ExtendField5;
                    addEntity.ExtendField9 = entity.ExtendField9;
                    addEntity.ExtendField10 = entity.ExtendField10;
                    // A mismatch arises when the last line is flagged, so no line absorbs the
                    // leftover, or when the decimal division leaves a fraction. Continuing then
                    // needs the user's Yes. On No, neither the status update nor the header insert
                    // runs.
                    if (newamountsum != Convert.ToDecimal(invoiceamount))
                    {
                        if (MessageBox.Show("按数量进行分摊：分摊后开票金额与分摊金额有误差，是否继续？", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            if (isSuccess)
                            {
                                // The line rows are already inserted at this point. The original
                                // is set to status 100 first, and the new header is inserted only
                                // if that update reports true. If the update or the insert returns
                                // false, no message appears and the grid is not rebound.
                                string sql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", escapedID);//原发票注销
                                bool updateOldBillStatus = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);
                                if (updateOldBillStatus == true)
                                {
                                    // The new header's ExtendField14 is the current user, which
                                    // the split handler's owner check compares against.
                                    addEntity.ExtendField14 = Portal.gc.UserName;
                                    bool success = BLLFactory<GarvoDex_Bill>.Instance.Insert(addEntity);
                                    if (success == true)
                                    {
                                        MessageBox.Show("操作成功");
                                        this.BindData();
                                        return;
                                    }
                                    
                                }
                            }
                            else
                            {
                                BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", addEntity.ID));
                                MessageBox.Show("分摊失败");
                                this.BindData();
                                return;
                            }
                        }
                        else
                        {
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", addEntity.ID));
                        }
                    }
                    else
                    {
                        if (isSuccess)
                        {
                            string sql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", escapedID);//原发票注销
                            bool updateOldBillStatus = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);
                            if (updateOldBillStatus == true)
                            {
                                addEntity.ExtendField14 = Portal.gc.UserName;
                                bool success = BLLFactory<GarvoDex_Bill>.Instance.Insert(addEntity);
                                if (success == true)
                                {
                                    MessageBox.Show("操作成功");
                                    this.BindData();
                                    return;
                                }
                                
                            }
                        }
                        else
                        {
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", addEntity.ID));
                            MessageBox.Show("分摊失败");
                            this.BindData();
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions thrown after the try begins, such as division by zero, are logged
                    // and shown. Lines inserted before the failure are removed here.
                    LogTextHelper.Error(ex);
                    BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", addEntity.ID));
                    MessageDxUtil.ShowError(ex.Message);
                }
            }
        }

        /// <summary>
        /// 金额分摊
        /// 按行数进行分摊
        /// </summary>
        private void NumberSharing_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            // Line-count sharing applies the same checks as quantity sharing. It differs in giving
            // each unflagged line an equal whole-number share instead of a per-unit share.
            if (string.IsNullOrEmpty(this.txtInvoiceAmount.Text))
            {
                MessageDxUtil.ShowError("分摊金额不可为空！");
                return;
            }
            // As in the quantity handler, the parameter object only gates the operation.
            GlobalParameter gm = new PageGlobal().GetGlobalParameter();
            if (gm == null)
            {
                MessageDxUtil.ShowError("请先设置系统参数。");
                return;
            }
            // Same selection rule as the other handlers: checked rows, else the first selected
            // row, else a silent return.
            List<int> fHandle = winGridView1.GetCheckedRows();
            if (fHandle.Count == 0)
            {
                if (winGridView1.gridView1.GetSelectedRows().Length != 0)
                {
                    int ss = winGridView1.gridView1.GetSelectedRows()[0];
                    fHandle.Add(ss);
                }
                else
                {
                    return;
                }
            }
            if (fHandle.Count != 1)
            {
                MessageDxUtil.ShowError("单据分摊只能选择一条数据。");
                return;
            }
            foreach (var item in fHandle)
            {
                //查询主表数据，单据可能为1
                string ID = this.winGridView1.GridView1.GetRowCellDisplayText(item, "ID");
                // Quotes are doubled for the same reason as in the quantity handler; the unescaped
                // ID is still used for FindByID and ExtendField4.
                string escapedID = ID.Replace("'", "''");
                GarvoDex_BillInfo entity = BLLFactory<GarvoDex_Bill>.Instance.FindByID(ID);
                //查询发票主表从表
                string ConditionSql = string.Format(" BillID='{0}'", escapedID);
                List<GarvoDex_BillRelationInfo> garvodex_billrelationinfo_list = BLLFactory<GarvoDex_BillRelation>.Instance.Find(ConditionSql);

                // Here zeroquantitysum, declared below, is a count of flagged rows rather than a
                // quantity sum.
                decimal invoiceamount;
                if (!decimal.TryParse(this.txtInvoiceAmount.Text, out invoiceamount))
                {
                    MessageDxUtil.ShowError("分摊金额格式不正确！");
                    return;
                }
                //判断分摊金额与开票金额是否一致
                if (invoiceamount == Convert.ToDecimal(entity.ExtendField3))
                {
                    MessageBox.Show("分摊金额与单据" + entity.SaleNo + "开票金额一致，无需分摊！");
                    this.BindData();
                    return;
                }

                //计算单据中含税单价不为“0”的金额总和
                decimal nozeroamountsum = garvodex_billrelationinfo_list.Sum(billrelationinfo => billrelationinfo.AmountInDuty);
                //计算单据中含税单价为0的行数
                int zeroquantitysum = garvodex_billrelationinfo_list.Count(billrelationinfo => billrelationinfo.ExtendField5 == "1"); 

                //继承主表数据
                GarvoDex_BillInfo addEntity = new GarvoDex_BillInfo();//新建主表对象
                // The new header's ID, sale number and copied fields are built exactly as in the
                // quantity handler.
                addEntity.ID = GenerateId();
                addEntity.SaleNo = "F-" + entity.SaleNo + "-" + DateTime.Now.ToString("yyyyMMdd") + addEntity.ID.ToString();
                addEntity.Status = entity.Status;
                addEntity.Type = entity.Type;
                addEntity.BtypeId = entity.BtypeId;
                addEntity.CustomerName = entity.CustomerName;
                addEntity.CustomerDutyNo = entity.CustomerDutyNo;
                addEntity.CustomerInfo = entity.CustomerInfo;
                addEntity.CustomerTelephone = entity.CustomerTelephone;
                addEntity.CustomerBankName = entity.CustomerBankName;
                addEntity.CustomerBank = entity.CustomerBank;
                addEntity.Payee = entity.Payee;
                addEntity.Reviewer = entity.Reviewer;
                addEntity.ExtendField1 = entity.ExtendField1;
                addEntity.CreateTime = DateTime.Now;

                try
                {
                    decimal balanceamount = invoiceamount - nozeroamountsum;
                    // The divisor is the number of unflagged rows. Example: three unflagged lines
                    // and target minus total 100 give 33.333… per row. If every row is flagged,
                    // the division by zero is caught below.
                    decimal quantityprice = balanceamount / (garvodex_billrelationinfo_list.Count - zeroquantitysum);
                    decimal tempamount = 0;
                    bool isSuccess = true;
                    // As in the quantity handler, count drops for flagged rows too, so only a
                    // final unflagged row receives the remainder.
                    int count = garvodex_billrelationinfo_list.Count;
                    decimal newquantitsum = 0;
                    decimal newamountsum = 0;
                    foreach (var billrelationinfo in garvodex_billrelationinfo_list)
                    {
                        if (billrelationinfo.ExtendField5 == "1")
                        {
                            billrelationinfo.BillID = addEntity.ID;
                            billrelationinfo.ID = GenerateId();
                            newquantitsum += billrelationinfo.ProductNum;
                            newamountsum += billrelationinfo.AmountInDuty;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billrelationinfo);
                            count--;
                        }
                        else
                        {
                            // With three unflagged rows in a row: the first two add 33 each, so
                            // tempamount is 66, and the last adds 100-66=34, reaching the target
                            // exactly.
                            if (count <= 1)
                            {
                                billrelationinfo.AmountInDuty += (balanceamount - tempamount);//加上四舍五入的差额
                            }
                            else
                            {
                                // The cast to int truncates toward zero, so 33.9 becomes 33 and
                                // -33.3 becomes -33. A share outside the int range makes the
                                // explicit decimal conversion throw OverflowException.
                                int temp = (int)quantityprice;
                                billrelationinfo.AmountInDuty += (decimal)temp;
                                tempamount += (decimal)temp;
                            }
                            // Prices and the tax-exclusive amount are recomputed from the new
                            // amount in the same way as in quantity sharing; a zero ProductNum
                            // throws here.
                            billrelationinfo.PriceInDuty = billrelationinfo.AmountInDuty / billrelationinfo.ProductNum;//重新计算价税单价
                            billrelationinfo.AmountNoDuty = billrelationinfo.AmountInDuty / (1 + Convert.ToDecimal(0.01) * (decimal)billrelationinfo.DutyPercent);//重新计算不含税金额
                            billrelationinfo.PriceNoDuty = billrelationinfo.AmountNoDuty / billrelationinfo.ProductNum;//重新计算不含税单价

                            newquantitsum += billrelationinfo.ProductNum;
                            newamountsum += billrelationinfo.AmountInDuty;
                            // Each line is re-pointed at the new bill with a fresh ID before it is
                            // inserted.
                            billrelationinfo.BillID = addEntity.ID;
                            billrelationinfo.ID = GenerateId();
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billrelationinfo);
                            count--;
                        }
                    }
                    // The header totals come from the rewritten lines, not from the target typed
                    // by the user.
                    addEntity.ExtendField2 = newquantitsum.ToString();
                    addEntity.ExtendField3 = newamountsum.ToString();
                    addEntity.ExtendField4 = "F," + ID; //记录拆分来源

                    addEntity.ExtendField5 = entity.ExtendField5;
                    addEntity.ExtendField9 = entity.ExtendField9;
                    addEntity.ExtendField10 = entity.ExtendField10;
                    // Example: three unflagged rows followed by one flagged row, with a balance of
                    // 100. Each unflagged row gets 33 and the last row is flagged, so the total
                    // falls 1 short and the user is asked whether to continue.
                    if (newamountsum != Convert.ToDecimal(invoiceamount))
                    {
                        if (MessageBox.Show("按行数进行分摊：分摊后开票金额与分摊金额有误差，是否继续？", "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            if (isSuccess)
                            {
                                // As in the quantity handler, the original is voided before the
                                // header insert. A false result from either step ends silently
                                // without rebinding.
                                string sql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", escapedID);//原发票注销
                                bool updateOldBillStatus = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);
                                if (updateOldBillStatus == true)
                                {
                                    // The creating user becomes the owner that the split
                                    // permission check compares against.
                                    addEntity.ExtendField14 = Portal.gc.UserName; 
                                    bool success = BLLFactory<GarvoDex_Bill>.Instance.Insert(addEntity);
                                    if (success == true)
                                    {
                                        MessageBox.Show("操作成功");
                                        this.BindData();
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", addEntity.ID));
                                MessageBox.Show("分摊失败");
                                this.BindData();
                                return;
                            }
                        }
                        else
                        {
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", addEntity.ID));
                        }
                    }
                    else
                    {
                        if (isSuccess)
                        {
                            string sql = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", escapedID);//原发票注销
                            bool updateOldBillStatus = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sql);
                            if (updateOldBillStatus == true)
                            {
                                addEntity.ExtendField14 = Portal.gc.UserName;
                                bool success = BLLFactory<GarvoDex_Bill>.Instance.Insert(addEntity);
                                if (success == true)
                                {
                                    MessageBox.Show("操作成功");
                                    this.BindData();
                                    return;
                                }
                            }
                        }
                        else
                        {
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", addEntity.ID));
                            MessageBox.Show("分摊失败");
                            this.BindData();
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors raised inside the try, such as division by zero or OverflowException,
                    // are logged and shown without rebinding the grid; the lines inserted so far
                    // are removed.
                    LogTextHelper.Error(ex);
                    BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", addEntity.ID));
                    MessageDxUtil.ShowError(ex.Message);
                }
            }
        }
        #endregion
    }
}

/*
 * Provides the ribbon handlers of a bill grid form that build a replacement bill from an existing
 * one. The split handler reads one bill from winGridView1, spreads the gap between a typed target
 * amount and the bill's current line total over its unflagged lines, and copies every line under a
 * fresh bill ID. The two delete handlers read line rows checked in winGridView2 and copy only the
 * other lines of their bill. Each handler fills the new bill's header from the source, writes the
 * copied lines first, asks the user, then sets the source bill's Status to 100 and inserts the new
 * header. The static helpers recompute a bill's ExtendField3 from its lines, and EscapeSql guards
 * every quoted id in the raw SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.BillingAssistant.UI.SettingsModel;
using GarvoDex.KP;
using GarvoDex.KP.Model;
using Newtonsoft.Json;
using WHC.Framework.BaseUI;
using WHC.Framework.Commons;
using WHC.Framework.ControlUtil;
using WHC.Pager.Entity;
using WHC.Pager.WinControl;
using System.Runtime.CompilerServices;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public partial class FrmBill01 : BaseDock, IDelay
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted SQL literal, e.g.
        /// a'b becomes a''b; null is returned unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Split handler: builds a new bill whose line amounts total the figure in
        /// txtInvoiceAmount, keeping lines flagged with ExtendField5 "1" as they are and adjusting
        /// the rest.
        /// </summary>
        private void DesTotalSharing_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (string.IsNullOrEmpty(txtInvoiceAmount.Text))
            {
                MessageDxUtil.ShowError("分摊金额不可为空！");
                return;
            }

            GlobalParameter global = new PageGlobal().GetGlobalParameter();
            if (global == null)
            {
                MessageDxUtil.ShowError("请先设置系统参数。");
                return;
            }

            // Checked rows win; with none checked, the first selected row is used, and with no
            // selection at all the click does nothing.
            List<int> checklist = winGridView1.GetCheckedRows();
            if (checklist.Count == 0)
            {
                if (winGridView1.gridView1.GetSelectedRows().Length == 0)
                {
                    return;
                }
                else
                {
                    int selectRow = winGridView1.gridView1.GetSelectedRows()[0];
                    checklist.Add(selectRow);

                }
            }

            // The split works on a single bill, so the loop below always runs exactly once.
            if (checklist.Count != 1)
            {
                MessageDxUtil.ShowError("单据分摊只能选择一条数据。");
                return;
            }

            foreach (int rowhandle in checklist)
            {
                // The grid's display text of the ID column serves as the bill key for both
                // lookups.
                string id = winGridView1.GridView1.GetRowCellDisplayText(rowhandle, "ID");

                GarvoDex_BillInfo Biinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);
                string condition = string.Format(" BillID='{0}'", EscapeSql(id));
                List<GarvoDex_BillRelationInfo> Biinfolist = BLLFactory<GarvoDex_BillRelation>.Instance.Find(condition);
                decimal InvoiceAmount;
                if (!decimal.TryParse(txtInvoiceAmount.Text, out InvoiceAmount))
                {
                    MessageDxUtil.ShowError("分摊金额格式不正确！");
                    return;
                }
                // ExtendField3 holds the bill's invoice amount (it is filled from the line total
                // below), so an equal target means there is nothing to split.
                if (InvoiceAmount == Convert.ToDecimal(Biinfo.ExtendField3))
                {
                    System.Windows.Forms.MessageBox.Show("分摊金额与单据" + Biinfo.SaleNo + "开票金额一致，无需分摊！");
                    BindData();
                    return;
                }
                // dTotal covers every line, flagged or not, while count is the number of flagged
                // lines, which take no share of the difference.
                decimal dTotal = Biinfolist.Sum(billrelationinfo => billrelationinfo.AmountInDuty);
                int count = Biinfolist.Count(billrelationinfo => billrelationinfo.ExtendField5 == "1");

                GarvoDex_BillInfo infonew = new GarvoDex_BillInfo();
                infonew.ID = GenerateId();
                // The F prefix, the source SaleNo, the day stamp and the new ID together form the
                // new bill's number.
                infonew.SaleNo = "F-" + Biinfo.SaleNo + "-" + DateTime.Now.ToString("yyyyMMdd") + infonew.ID.ToString();
                infonew.Status = Biinfo.Status;
                infonew.Type = Biinfo.Type;
                infonew.BtypeId = Biinfo.BtypeId;
                infonew.CustomerName = Biinfo.CustomerName;
                infonew.CustomerDutyNo = Biinfo.CustomerDutyNo;
                infonew.CustomerInfo = Biinfo.CustomerInfo;
                infonew.CustomerTelephone = Biinfo.CustomerTelephone;
                infonew.CustomerBankName = Biinfo.CustomerBankName;
                infonew.CustomerBank = Biinfo.CustomerBank;
                infonew.Payee = Biinfo.Payee;
                infonew.Reviewer = Biinfo.Reviewer;
                infonew.ExtendField1 = Biinfo.ExtendField1;
                infonew.CreateTime = DateTime.Now;

                try
                {
                    // total is the signed difference still to be placed; a target below the
                    // current sum makes it negative and lowers the lines.
                    decimal total = InvoiceAmount - dTotal;
                    // Divides by the number of unflagged lines. If every line is flagged the
                    // divisor is zero, and the DivideByZeroException lands in the catch below.
                    decimal MeanTotal = total / (Biinfolist.Count - count);
                    decimal allotted = 0;
                    // remaining counts lines not yet visited, flagged ones included; it decides
                    // which adjustable line takes the leftover.
                    int remaining = Biinfolist.Count;

                    decimal TotalSales = 0;
                    decimal STotal = 0;

                    foreach (GarvoDex_BillRelationInfo billrelationinfo in Biinfolist)
                    {
                        // Flagged lines are copied unchanged, but they still add to the quantity
                        // and amount totals of the new bill.
                        if (billrelationinfo.ExtendField5 == "1")
                        {
                            // The loaded line object is reused as the new row: a new BillID and ID
                            // are set before Insert, so the source bill's rows stay under its own
                            // ID.
                            billrelationinfo.BillID = infonew.ID;
                            billrelationinfo.ID = GenerateId();
                            TotalSales = TotalSales + billrelationinfo.ProductNum;
                            STotal = STotal + billrelationinfo.AmountInDuty;
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billrelationinfo);
                            remaining = remaining - 1;
                        }
                        else
                        {
                            // The adjustable line reached when remaining is 1 takes whatever is
                            // left of total. Example: target 1000, lines summing to 900, four
                            // lines with the flagged one first: total 100, MeanTotal 33.33, two
                            // lines get 33 each and the last gets 100 - 66 = 34.
                            if (remaining <= 1)
                            {
                                billrelationinfo.AmountInDuty = billrelationinfo.AmountInDuty + (total - allotted);
                            }
                            else
                            {
                                // The cast truncates toward zero, so each share is a whole amount
                                // (33.33 gives 33, -33.33 gives -33) and the fractions pile into
                                // the leftover.
                                int P = (int)MeanTotal;
                                billrelationinfo.AmountInDuty = billrelationinfo.AmountInDuty + P;
                                allotted += P;
                            }
                            // Unit prices are recomputed from the new amount; a ProductNum of zero
                            // throws here and is reported by the catch.
                            billrelationinfo.PriceInDuty = billrelationinfo.AmountInDuty / billrelationinfo.ProductNum;
                            // DutyPercent is a percentage, so 0.01 turns it into a rate; e.g. 113
                            // at 13 gives a pre-tax amount of 113 / 1.13 = 100.
                            billrelationinfo.AmountNoDuty = billrelationinfo.AmountInDuty / (1 + Convert.ToDecimal(0.01) * billrelationinfo.DutyPercent);
                            billrelationinfo.PriceNoDuty = billrelationinfo.AmountNoDuty / billrelationinfo.ProductNum;
                            TotalSales = TotalSales + billrelationinfo.ProductNum;
                            STotal = STotal + billrelationinfo.AmountInDuty;
                            billrelationinfo.BillID = infonew.ID;
                            billrelationinfo.ID = GenerateId();
                            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billrelationinfo);
                            remaining = remaining - 1;
                        }

                    }

                    // ExtendField2 takes the total quantity and ExtendField3 the total
                    // tax-inclusive amount, both stored as text.
                    infonew.ExtendField2 = TotalSales.ToString();
                    infonew.ExtendField3 = STotal.ToString();
                    // ExtendField4 records the operation letter and the source bill ID, separated
                    // by a comma.
                    infonew.ExtendField4 = "F," + id;
                    infonew.ExtendField5 = Biinfo.ExtendField5;
                    infonew.ExtendField9 = Biinfo.ExtendField9;
                    infonew.ExtendField10 = Biinfo.ExtendField10;


                    // The sum misses the target when the leftover was never handed to an
                    // adjustable line, for example when a flagged line is the last one in the
                    // list; the user then chooses whether to keep the result.
                    if (STotal != Convert.ToDecimal(InvoiceAmount))
                    {
                        if (System.Windows.Forms.MessageBox.Show("按指定金额进行分摊：分摊后开票金额与分摊金额有误差，是否继续？", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question)
                            == System.Windows.Forms.DialogResult.Yes)
                        {
                            // The source bill is marked with Status 100 before the new header is
                            // inserted, and the new bill is only saved if this update reports
                            // success.
                            string updatetotal = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", EscapeSql(id));
                            if (BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, updatetotal, null))
                            {
                                // The signed-in user name is stamped on the new bill as the
                                // operator.
                                infonew.ExtendField14 = Portal.gc.UserName;
                                if (BLLFactory<GarvoDex_Bill>.Instance.Insert(infonew))
                                {
                                    System.Windows.Forms.MessageBox.Show("操作成功");
                                    BindData();
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // Declining removes the line rows already written under the new ID, so
                            // no lines are left without a header.
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", infonew.ID));
                            System.Windows.Forms.MessageBox.Show("分摊失败");
                            BindData();
                            return;
                        }

                    }
                    else
                    {
                        // The amounts match the target exactly, so the bill is saved without
                        // asking.
                        string updatetotal = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", EscapeSql(id));
                        if (BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, updatetotal, null))
                        {
                            infonew.ExtendField14 = Portal.gc.UserName;
                            if (BLLFactory<GarvoDex_Bill>.Instance.Insert(infonew))
                            {
                                System.Windows.Forms.MessageBox.Show("操作成功");
                                BindData();
                                return;
                            }
                        }
                    }
                    BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", infonew.ID));
                    System.Windows.Forms.MessageBox.Show("分摊失败");
                    BindData();
                }
                catch (System.Exception ex)
                {
                    // Any failure in the split (division, conversion or data access) is logged and
                    // shown. The line rows written so far under the new ID are removed here.
                    BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", infonew.ID));
                    LogTextHelper.Error(ex);
                    MessageDxUtil.ShowError(ex.Message);
                }

            }
        }
        /// <summary>
        /// Recomputes a bill's ExtendField3 as the SUM of AmountInDuty over its relation rows in
        /// one SQL statement and returns the update's result. With no lines, SUM yields NULL, so
        /// the field becomes NULL. Exceptions are passed on to the caller.
        /// </summary>
        public static Boolean UpdateGarvoDexBillTotal(string vchid)
        {
            bool flag;
            try
            {

                string sql = "update GarvoDex_Bill set ExtendField3=(select SUM(AmountInDuty) from GarvoDex_BillRelation where BillID='" + EscapeSql(vchid) + "')  where ID='" + EscapeSql(vchid) + "'";
                flag = BLLFactory<GarvoDex_BillRelation>.Instance.Update(CommandType.Text, sql, null);

            }
            catch (Exception ex)
            {

                throw ex;
            }
            return flag;
        }

        /// <summary>
        /// Delete-and-keep handler: copies every line of the bill except the chosen ones into a new
        /// bill and retires the source bill once the user confirms.
        /// </summary>
        private void DeleteHold_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                GlobalParameter global = new PageGlobal().GetGlobalParameter();
                if (global == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }

                // Same row choice as the split handler, but on the line grid; any number of rows
                // may be chosen.
                List<int> checklist = winGridView2.GetCheckedRows();
                if (checklist.Count == 0)
                {
                    if (winGridView2.gridView1.GetSelectedRows().Length == 0)
                    {
                        return;
                    }
                    else
                    {
                        int selectRow = winGridView2.gridView1.GetSelectedRows()[0];
                        checklist.Add(selectRow);

                    }
                }

                List<GarvoDex_BillRelationInfo> Bbrlist = new List<GarvoDex_BillRelationInfo>();

                string billid = "";

                foreach (int rowhandle in checklist)
                {
                    // billid is overwritten on every pass, so the last chosen row names the bill;
                    // the chosen lines are all taken to belong to it.
                    billid = winGridView2.GridView1.GetRowCellDisplayText(rowhandle, "BillID");
                    string id = winGridView2.GridView1.GetRowCellDisplayText(rowhandle, "ID");

                    // The chosen lines are reloaded from the database so they can be left out of
                    // the copy below.
                    GarvoDex_BillRelationInfo bbrinfo = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(id);
                    Bbrlist.Add(bbrinfo);
                }

                GarvoDex_BillInfo Biinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(billid);

                string condition = string.Format(" BillID='{0}'", EscapeSql(billid));
                // Loads every line of the bill; the ones not chosen become the new bill's lines.
                List<GarvoDex_BillRelationInfo> Biinfolist = BLLFactory<GarvoDex_BillRelation>.Instance.Find(condition);

                GarvoDex_BillInfo infonew = new GarvoDex_BillInfo();

                infonew.ID = GenerateId();

                // The S prefix marks bills made by removing lines, in the same number layout as
                // the split.
                infonew.SaleNo = "S-" + Biinfo.SaleNo + "-" + DateTime.Now.ToString("yyyyMMdd") + infonew.ID.ToString();
                infonew.Status = Biinfo.Status;
                infonew.Type = Biinfo.Type;
                infonew.BtypeId = Biinfo.BtypeId;
                infonew.CustomerName = Biinfo.CustomerName;
                infonew.CustomerDutyNo = Biinfo.CustomerDutyNo;
                infonew.CustomerInfo = Biinfo.CustomerInfo;
                infonew.CustomerTelephone = Biinfo.CustomerTelephone;
                infonew.CustomerBankName = Biinfo.CustomerBankName;
                infonew.CustomerBank = Biinfo.CustomerBank;
                infonew.Payee = Biinfo.Payee;
                infonew.Reviewer = Biinfo.Reviewer;
                infonew.ExtendField1 = Biinfo.ExtendField1;
                infonew.CreateTime = DateTime.Now;

                decimal TotalSales = 0;
                decimal STotal = 0;
                decimal keptamount = Biinfolist.Where(p => !Bbrlist.Exists(d => d.ID == p.ID)).Sum(p => p.AmountInDuty);
                decimal removedamount = Bbrlist.Sum(p => p.AmountInDuty);
                foreach (GarvoDex_BillRelationInfo billrelationinfo in Biinfolist)
                {
                    // Lines are matched by ID.
                    if (Bbrlist.Exists(p => p.ID == billrelationinfo.ID))
                    {
                        continue;
                    }
                    // The removed lines' amount is spread over the kept lines in proportion to
                    // their amounts, so the new bill keeps the original invoice amount.
                    decimal share = keptamount == 0 ? 0 : Math.Round(removedamount * billrelationinfo.AmountInDuty / keptamount, 2, MidpointRounding.AwayFromZero);
                    keptamount -= billrelationinfo.AmountInDuty;
                    removedamount -= share;
                    billrelationinfo.AmountInDuty += share;
                    billrelationinfo.PriceInDuty = billrelationinfo.AmountInDuty / billrelationinfo.ProductNum;
                    billrelationinfo.DutyNum = TaxIn(billrelationinfo.AmountInDuty, billrelationinfo.DutyPercent);
                    billrelationinfo.AmountNoDuty = billrelationinfo.AmountInDuty - billrelationinfo.DutyNum;
                    billrelationinfo.PriceNoDuty = billrelationinfo.AmountNoDuty / billrelationinfo.ProductNum;
                    // As in the split, each kept line is reused as a new row with a fresh ID under
                    // the new bill.
                    billrelationinfo.BillID = infonew.ID;
                    billrelationinfo.ID = GenerateId();
                    TotalSales = TotalSales + billrelationinfo.ProductNum;
                    STotal = STotal + billrelationinfo.AmountInDuty;
                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(billrelationinfo);
                }

                // The totals cover the kept lines, which now carry the source bill's original amount.
                infonew.ExtendField2 = TotalSales.ToString();
                infonew.ExtendField3 = STotal.ToString();
                infonew.ExtendField4 = "S," + billid;
                infonew.ExtendField5 = Biinfo.ExtendField5;
                infonew.ExtendField9 = Biinfo.ExtendField9;
                infonew.ExtendField10 = Biinfo.ExtendField10;


                // The copied lines are already saved when this question appears; the source bill
                // is retired and the header saved only if the user says Yes.
                if (Bbrlist != null && System.Windows.Forms.MessageBox.Show("是否删除商品并保留单据原始开票金额？", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question)
                    == System.Windows.Forms.DialogResult.Yes)
                {
                    string updatetotal = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", EscapeSql(billid));
                    bool flag = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, updatetotal, null);
                    if (flag)
                    {
                        infonew.ExtendField14 = Portal.gc.UserName;
                        if (BLLFactory<GarvoDex_Bill>.Instance.Insert(infonew))
                        {
                            System.Windows.Forms.MessageBox.Show("操作成功");
                            BindData();
                            // BindDetail reloads the line grid as well, because the shown lines
                            // belonged to the retired bill.
                            BindDetail();
                        }
                        else
                        {
                            // If the header insert fails, the lines written under the new ID are
                            // removed again.
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", infonew.ID));
                            System.Windows.Forms.MessageBox.Show("删除失败");
                            BindData();
                            BindDetail();
                        }
                    }
                    else
                    {
                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", infonew.ID));
                        System.Windows.Forms.MessageBox.Show("删除失败");
                    }
                }
                else
                {
                    BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", infonew.ID));
                }
            }
            catch (Exception exp)
            {
                LogTextHelper.Error(exp);
                MessageDxUtil.ShowError(exp.Message);
            }
        }

        /// <summary>
        /// Delete-and-update handler: the same flow as DeleteHold with its own prompt; the chosen
        /// lines are left out by ID rather than by object equality.
        /// </summary>
        private void DeleteDirectly_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            try
            {
                GlobalParameter global = new PageGlobal().GetGlobalParameter();
                if (global == null)
                {
                    MessageDxUtil.ShowError("请先设置系统参数。");
                    return;
                }

                List<int> checklist = winGridView2.GetCheckedRows();
                if (checklist.Count == 0)
                {
                    if (winGridView2.gridView1.GetSelectedRows().Length == 0)
                    {
                        return;
                    }
                    else
                    {
                        int selectRow = winGridView2.gridView1.GetSelectedRows()[0];
                        checklist.Add(selectRow);

                    }
                }

                string billid = "";
                List<GarvoDex_BillRelationInfo> Bbrlist = new List<GarvoDex_BillRelationInfo>();
                foreach (int rowhandle in checklist)
                {
                    // As in DeleteHold, the last chosen row supplies the bill ID.
                    billid = winGridView2.GridView1.GetRowCellDisplayText(rowhandle, "BillID");
                    string id = winGridView2.GridView1.GetRowCellDisplayText(rowhandle, "ID");

                    GarvoDex_BillRelationInfo bbrinfo = BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(id);
                    Bbrlist.Add(bbrinfo);
                }

                GarvoDex_BillInfo Biinfo = BLLFactory<GarvoDex_Bill>.Instance.FindByID(billid);

                string condition = string.Format(" BillID='{0}'", EscapeSql(billid));
                List<GarvoDex_BillRelationInfo> Biinfolist = BLLFactory<GarvoDex_BillRelation>.Instance.Find(condition);

                GarvoDex_BillInfo infonew = new GarvoDex_BillInfo();

                infonew.ID = GenerateId();

                infonew.SaleNo = "S-" + Biinfo.SaleNo + "-" + DateTime.Now.ToString("yyyyMMdd") + infonew.ID.ToString();
                infonew.Status = Biinfo.Status;
                infonew.Type = Biinfo.Type;
                infonew.BtypeId = Biinfo.BtypeId;
                infonew.CustomerName = Biinfo.CustomerName;
                infonew.CustomerDutyNo = Biinfo.CustomerDutyNo;
                infonew.CustomerInfo = Biinfo.CustomerInfo;
                infonew.CustomerTelephone = Biinfo.CustomerTelephone;
                infonew.CustomerBankName = Biinfo.CustomerBankName;
                infonew.CustomerBank = Biinfo.CustomerBank;
                infonew.Payee = Biinfo.Payee;
                infonew.Reviewer = Biinfo.Reviewer;
                infonew.ExtendField1 = Biinfo.ExtendField1;
                infonew.CreateTime = DateTime.Now;

                decimal TotalSales = 0;
                decimal STotal = 0;
                foreach (GarvoDex_BillRelationInfo Info in Biinfolist)
                {
                    // Matches on ID, so a chosen line is skipped even when its loaded object is a
                    // separate instance.
                    if (Bbrlist.Any(p=>p.ID==Info.ID))
                    {
                        continue;
                    }

                    Info.BillID = infonew.ID;
                    // The old ID is compared before it is overwritten here, which is why the skip
                    // check comes first.
                    Info.ID = GenerateId();
                    TotalSales = TotalSales + Info.ProductNum;
                    STotal = STotal + Info.AmountInDuty;
                    BLLFactory<GarvoDex_BillRelation>.Instance.Insert(Info);
                }

                infonew.ExtendField2 = TotalSales.ToString();
                // ExtendField3 becomes the sum of the kept lines, so the new bill's amount shrinks
                // by the removed lines.
                infonew.ExtendField3 = STotal.ToString();
                infonew.ExtendField4 = "S," + billid;
                infonew.ExtendField5 = Biinfo.ExtendField5;
                infonew.ExtendField9 = Biinfo.ExtendField9;
                infonew.ExtendField10 = Biinfo.ExtendField10;


                // As in DeleteHold, the copied lines exist before the user answers; Yes retires
                // the source bill and saves the new header.
                if (Bbrlist != null && System.Windows.Forms.MessageBox.Show("是否删除商品并更新单据开票金额？", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question)
                    == System.Windows.Forms.DialogResult.Yes)
                {
                    string updatetotal = string.Format("Update GarvoDex_Bill set Status=100 where id='{0}'", EscapeSql(billid));
                    bool flag = BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, updatetotal, null);
                    if (flag)
                    {
                        infonew.ExtendField14 = Portal.gc.UserName;
                        if (BLLFactory<GarvoDex_Bill>.Instance.Insert(infonew))
                        {
                            System.Windows.Forms.MessageBox.Show("操作成功");
                            BindData();
                            BindDetail();
                        }
                        else
                        {
                            // On a failed header insert the lines written under the new ID are
                            // removed and the grids reloaded.
                            BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", infonew.ID));
                            System.Windows.Forms.MessageBox.Show("删除失败");
                            BindData();
                            BindDetail(); ;
                        }
                    }
                    else
                    {
                        BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", infonew.ID));
                        System.Windows.Forms.MessageBox.Show("删除失败");
                    }
                }
                else
                {
                    BLLFactory<GarvoDex_BillRelation>.Instance.DeleteByCondition(string.Format(" BillID='{0}'", infonew.ID));
                }
            }
            catch (Exception exp)
            {
                LogTextHelper.Error(exp); MessageDxUtil.ShowError(exp.Message);
            }
        }

        /// <summary>
        /// Deletes the given lines by ID and, when isdeleteamount is true, recomputes ExtendField3
        /// of billid from its remaining lines with the same SUM statement as
        /// UpdateGarvoDexBillTotal.
        /// </summary>
        public static bool DeleteVchIndexInfo(List<GarvoDex_BillRelationInfo> infolist, string billid, bool isdeleteamount)
        {
            bool flag = false;
            try
            {
                foreach (GarvoDex_BillRelationInfo info in infolist)
                {
                    // flag becomes true once any Delete succeeds, so the total is refreshed
                    // whenever rows were removed.
                    flag = BLLFactory<GarvoDex_BillRelation>.Instance.Delete(info.ID) || flag;
                }

                // An empty list leaves flag false, so nothing is updated and false is returned.
                if (flag)
                {
                    if (isdeleteamount)
                    {
                        string sql = "update GarvoDex_Bill set ExtendField3=(select sum(AmountInDuty) from GarvoDex_BillRelation where BillID='"
                            + EscapeSql(billid) + "') where ID='" + EscapeSql(billid) + "';";
                        BLLFactory<GarvoDex_Bill>.Instance.Update(CommandType.Text, sql, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than thrown, and the method reports false.
                LogTextHelper.Error("删除单据明细信息异常:" + ex.Message,ex);
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Keeps panel1 filling groupBox4 below panel2 whenever the form is resized.
        /// </summary>
        private void FrmBill01_Resize(object sender, EventArgs e)
        {
            // The height is what is left after panel2 and a fixed margin of 25.
            panel1.Height = groupBox4.Height - panel2.Height - 25;
        }



    }
}

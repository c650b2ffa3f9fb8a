using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI;
using GarvoDex.BillingAssistant.UI.KpBill;
using GarvoDex.BillingAssistant.UI.Settings;
using NPOI.HSSF.UserModel;
using WHC.Framework.ControlUtil;
using Xunit;

namespace GarvoDex.Tests
{
    /// <summary>The pending tab (FrmBill01.Instance() in a window, as the main form hosts it) on bills written to the database; its buttons and menu items are clicked as a user does and the message boxes answered from the UI thread.</summary>
    public abstract class PendingTab : IDisposable
    {
        protected static string NewId() => Guid.NewGuid().ToString("N");
        protected static readonly string Dir = Path.Combine(Path.GetTempPath(), "GarvoDexBills");
        protected readonly FrmBill01 form;
        readonly Form host = new Form { ClientSize = new System.Drawing.Size(1200, 700) };
        readonly GlobalParameter saved = new PageGlobal().GetGlobalParameter();

        protected PendingTab()
        {
            Portal.gc.UserName = "admin";
            string mdb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarvoDex_V2.mdb");
            if (!File.Exists(mdb)) File.WriteAllBytes(mdb, new byte[0]);
            if (!Portal.gc.GetTables()) { Portal.gc.creatAccess(); Portal.gc.ALTERAccountBook(); }
            Directory.CreateDirectory(Dir);
            Settings(p => (p.MaxDetailNum, p.MaxVPlainInvoiceNoDut, p.MaxMergeNumber, p.MergePara, p.MProductPara, p.PlainInvoiceDuty, p.TaxInvoiceDuty) = ("2", "0", "10", "0", "", "3", "13"));
            BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, "update GarvoDex_Bill set Status=100 where Status in (0,1)");
            form = FrmBill01.Instance();
            host.Controls.Add(form);
            host.Show();
        }

        public void Dispose()
        {
            host.Dispose();
            new PageGlobal().SaveGlobalParameter(saved);
        }

        protected static void Settings(Action<GlobalParameter> set)
        {
            var page = new PageGlobal();
            var p = page.GetGlobalParameter();
            set(p);
            page.SaveGlobalParameter(p);
        }

        protected static GarvoDex_BillInfo Bill(string customer = "甲公司", string btype = "")
        {
            var b = new GarvoDex_BillInfo { ID = NewId(), SaleNo = "XS-" + NewId(), Status = 0, Type = "-", BtypeId = btype, CustomerName = customer, CustomerDutyNo = "91110000X", CustomerInfo = "北京市 010-1", CustomerTelephone = "", CustomerBankName = "工商银行", CustomerBank = "6222", Payee = "", Reviewer = "", ExtendField1 = "", ExtendField5 = "", ExtendField9 = "", ExtendField10 = "", ExtendField14 = "admin" };
            BLLFactory<GarvoDex_Bill>.Instance.Insert(b);
            return b;
        }

        /// <summary>A line whose tax and net follow its amount and rate; its bill's total (ExtendField3) is brought up to date.</summary>
        protected static GarvoDex_BillRelationInfo Line(GarvoDex_BillInfo bill, decimal num, decimal price, int rate, string gift = "0", string name = "螺丝", string code = null, string oil = "0")
        {
            decimal amount = num * price, tax = Math.Round(amount * rate / (100 + rate), 2, MidpointRounding.AwayFromZero);
            var l = new GarvoDex_BillRelationInfo { ID = NewId(), BillID = bill.ID, ProductCode = code ?? "P" + NewId(), ProductName = name, ProductSku = "", ProductUnit = "个", ProductDutyCode = "1090", ProductNum = num, PriceInDuty = price, AmountInDuty = amount, DutyPercent = rate, DutyNum = tax, AmountNoDuty = amount - tax, PriceNoDuty = (amount - tax) / num, SortV = 1, ExtendField1 = "", ExtendField3 = "", ExtendField4 = "", ExtendField5 = gift, ExtendField7 = "", ExtendField8 = oil };
            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(l);
            bill.ExtendField3 = Lines(bill.ID).Sum(x => x.AmountInDuty).ToString();
            BLLFactory<GarvoDex_Bill>.Instance.Update(bill, bill.ID);
            return l;
        }

        protected static List<GarvoDex_BillRelationInfo> Lines(string billId) => BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{billId}'", "order by SortV asc");
        /// <summary>The pending bills made from this one (merged, split, apportioned, lines removed).</summary>
        protected static List<GarvoDex_BillInfo> Derived(string id) => BLLFactory<GarvoDex_Bill>.Instance.Find($" ExtendField4 like '%{id}%' and Status in (0,1)", "order by SaleNo asc");
        protected static int Status(string id) => BLLFactory<GarvoDex_Bill>.Instance.FindByID(id).Status;

        /// <summary>Every line of these bills has tax to the cent at its rate and tax + net = amount; each bill's total is its lines' sum. Returns the bills' totals.</summary>
        protected static decimal[] AddUp(IEnumerable<GarvoDex_BillInfo> bills) => bills.Select(b =>
        {
            var lines = Lines(b.ID);
            Assert.NotEmpty(lines);
            Assert.All(lines, l => Assert.Equal((Math.Round(l.AmountInDuty, 2), Math.Round(l.AmountInDuty * l.DutyPercent / (100 + l.DutyPercent), 2, MidpointRounding.AwayFromZero), l.AmountInDuty), (l.AmountInDuty, l.DutyNum, l.DutyNum + l.AmountNoDuty)));
            Assert.Equal(lines.Sum(l => l.AmountInDuty), decimal.Parse(BLLFactory<GarvoDex_Bill>.Instance.FindByID(b.ID).ExtendField3));
            return lines.Sum(l => l.AmountInDuty);
        }).ToArray();

        /// <summary>Lists the pending bills and checks the rows of these bills, the first one focused (its lines in the lower grid).</summary>
        protected void Check(params GarvoDex_BillInfo[] bills)
        {
            form.BindData();
            var v = form.winGridView1.gridView1;
            var rows = Enumerable.Range(0, v.RowCount).Where(h => bills.Any(b => b.ID == v.GetRowCellDisplayText(h, "ID"))).ToList();
            Assert.Equal(bills.Length, rows.Count);
            v.FocusedRowHandle = rows[0];
            v.ClearSelection();
            rows.ForEach(v.SelectRow);
        }

        protected void CheckLines(Func<GarvoDex_BillRelationInfo, bool> which)
        {
            var v = form.winGridView2.gridView1;
            v.ClearSelection();
            for (int h = 0; h < v.RowCount; h++)
                if (which(BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(v.GetRowCellDisplayText(h, "ID")))) v.SelectRow(h);
        }

        protected T Member<T>(string name) => (T)typeof(FrmBill01).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);

        /// <summary>Clicks the form's menu item, toolbar button or bar item; message boxes are answered Yes (or by answer), the progress box is left to the program, and none may run on another thread.
        /// Messages are pumped until the message done appears (the merge and delete run on a worker thread) and no dialog is open; no error may be shown.</summary>
        protected List<(string Caption, string Text)> Click(string item, string done, Func<Form, DialogResult> answer = null)
        {
            bool offUiThread = false;
            var shown = Dialogs.Answering(() =>
            {
                object member = Member<object>(item);
                if (member is ToolStripItem t) t.PerformClick(); else ((DevExpress.XtraBars.BarItem)member).PerformClick();
            },
            f => (offUiThread |= f.InvokeRequired) || f.GetType().Name == "ShowBar" ? DialogResult.None : answer?.Invoke(f) ?? DialogResult.Yes,
            s => (done == null || s.Any(x => x.Text == done || x.Caption == "错误信息")) && !Application.OpenForms.Cast<Form>().Any(f => f.Modal) && host.Enabled);
            for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
            Assert.False(offUiThread, "a dialog was shown on another thread");
            Assert.DoesNotContain(shown, s => s.Caption == "错误信息");
            if (done != null) Assert.Contains(shown, s => s.Text == done);
            Assert.True(host.Enabled);
            return shown;
        }
    }

    /// <summary>Refresh, merge, apportion, line removal, delete, rate reset and export on the pending tab.</summary>
    [Collection("SqlServer")]
    public class PendingBillTests : PendingTab
    {
        [Fact]
        public void Refresh_fills_blank_buyer_and_line_fields_from_master_data_and_computes_the_tax()
        {
            string type = "B" + NewId(), code = "P" + NewId();
            BLLFactory<GarvoDex_Customer>.Instance.Insert(new GarvoDex_CustomerInfo { ID = NewId(), TypeId = type, Code = type, Name = "丙公司", DutyNo = "91330000Y", Address = "杭州市", Telephone = "0571-1", BankName = "建设银行", BankAccount = "3301" });
            BLLFactory<GarvoDex_Product>.Instance.Insert(new GarvoDex_ProductInfo { ID = NewId(), TypeId = "00009", Code = code, Name = "垫片", Sku = "M8", Unit = "片", DutyCode = "1090511", ExtendField1 = "垫片(开票)", ExtendField3 = "", ExtendField4 = "", ExtendField5 = "13", ExtendField7 = "0", ExtendField9 = "0" });
            var bill = Bill("", type);
            bill.CustomerDutyNo = bill.CustomerInfo = bill.CustomerBankName = bill.CustomerBank = "";
            BLLFactory<GarvoDex_Bill>.Instance.Update(bill, bill.ID);
            var line = Line(bill, 2, 56.5m, 0, name: "", code: code);
            line.ProductUnit = line.ProductDutyCode = "";
            BLLFactory<GarvoDex_BillRelation>.Instance.Update(line, line.ID);

            Click("toolStripButton1", null);
            var b = BLLFactory<GarvoDex_Bill>.Instance.FindByID(bill.ID);
            Assert.Equal(("丙公司", "91330000Y", "杭州市", "建设银行", "3301"), (b.CustomerName, b.CustomerDutyNo, b.CustomerInfo, b.CustomerBankName, b.CustomerBank));
            var l = Lines(bill.ID).Single();
            Assert.Equal(("垫片", "M8", "片", "1090511", "垫片(开票)", 13), (l.ProductName, l.ProductSku, l.ProductUnit, l.ProductDutyCode, l.ExtendField1, l.DutyPercent));
            Assert.Equal((13m, 100m, 50m), (Math.Round(l.DutyNum, 2), Math.Round(l.AmountNoDuty, 2), Math.Round(l.PriceNoDuty, 2)));
        }

        [Fact]
        public void Merge_joins_two_bills_of_one_buyer_and_in_product_mode_folds_equal_products()
        {
            var a = Bill("丁公司");
            var b = Bill("丁公司");
            Line(a, 1, 10, 13); Line(a, 2, 5, 13); Line(b, 3, 7, 9);
            Check(a, b);
            Click("toolStripButton7", "发票合并完成。");
            Assert.Equal((100, 100), (Status(a.ID), Status(b.ID)));
            var merged = Derived(a.ID).Single();
            Assert.Equal(new[] { "H", a.ID, b.ID }.OrderBy(x => x), merged.ExtendField4.Split(',').OrderBy(x => x));
            Assert.Equal((3, 41m), (Lines(merged.ID).Count, AddUp(new[] { merged }).Single()));

            Settings(p => p.MergePara = "1");
            var c = Bill("戊公司");
            var d = Bill("戊公司");
            Line(c, 1, 10, 13, name: "扳手"); Line(d, 2, 10, 13, name: "扳手"); Line(d, 1, 5, 13, name: "钳子");
            Check(c, d);
            Click("toolStripButton7", "发票合并完成。");
            var folded = Derived(c.ID).Single();
            Assert.Equal(new[] { ("扳手", 3m, 30m), ("钳子", 1m, 5m) }, Lines(folded.ID).Select(l => (l.ProductName, l.ProductNum, l.AmountInDuty)).OrderBy(x => x.ProductName));
            Assert.Equal(35m, AddUp(new[] { folded }).Single());

            // folded by name and price: lines of one price stay one line although the merged price rounds otherwise
            Settings(p => p.MProductPara = "1,0,1,0,0,0");
            var e = Bill("庚公司");
            var f = Bill("庚公司");
            Line(e, 3, 3.333m, 13, name: "扳手"); Line(f, 3, 3.333m, 9, name: "扳手");
            Check(e, f);
            Click("toolStripButton7", "发票合并完成。");
            Assert.Equal(new[] { (6m, 20m) }, Lines(Derived(e.ID).Single().ID).Select(l => (l.ProductNum, l.AmountInDuty)));
        }

        [Fact]
        public void Apportioning_by_amount_quantity_and_lines_reaches_the_target_with_tax_on_every_line()
        {
            var byAmount = Bill();
            Line(byAmount, 10, 10, 13); Line(byAmount, 5, 10, 13); Line(byAmount, 3, 10, 13); Line(byAmount, 1, 8, 13, gift: "1");
            Check(byAmount);
            Member<TextBox>("txtInvoiceAmount").Text = "208";
            Click("DesTotalSharing", "操作成功");
            var result = Derived(byAmount.ID).Single();
            Assert.Equal(208m, AddUp(new[] { result }).Single());
            Assert.Equal(8m, Lines(result.ID).Single(l => l.ExtendField5 == "1").AmountInDuty);
            Assert.Equal(100, Status(byAmount.ID));

            var byQuantity = Bill();
            Line(byQuantity, 3, 40, 13); Line(byQuantity, 6, 30, 9);
            Check(byQuantity);
            Member<TextBox>("txtInvoiceAmount").Text = "400";
            Click("QuantitySharing", "操作成功");
            Assert.Equal(400m, AddUp(Derived(byQuantity.ID)).Single());

            var byLines = Bill();
            Line(byLines, 3, 40, 13); Line(byLines, 6, 30, 9);
            Check(byLines);
            Member<TextBox>("txtInvoiceAmount").Text = "310.5";
            Click("NumberSharing", "操作成功");
            Assert.Equal(310.5m, AddUp(Derived(byLines.ID)).Single());

            // shares that miss the target ask first; No leaves no lines behind
            var declined = Bill();
            Line(declined, 1, 10, 13); Line(declined, 1, 10, 13); Line(declined, 1, 10, 13); Line(declined, 1, 8, 13, gift: "1");
            int before = BLLFactory<GarvoDex_BillRelation>.Instance.Find(" 1=1").Count;
            Check(declined);
            Member<TextBox>("txtInvoiceAmount").Text = "138";
            Click("NumberSharing", null, f => DialogResult.No);
            Assert.Equal((0, before), (Status(declined.ID), BLLFactory<GarvoDex_BillRelation>.Instance.Find(" 1=1").Count));
        }

        [Fact]
        public void Removing_lines_keeps_the_rest_in_a_new_bill_with_the_original_or_the_reduced_amount_and_No_writes_nothing()
        {
            GarvoDex_BillInfo Remove(string item, Func<Form, DialogResult> answer = null)
            {
                var bill = Bill();
                Line(bill, 1, 10, 13, name: "留"); Line(bill, 2, 20, 13, name: "删"); Line(bill, 3, 30, 9, name: "留");
                Check(bill);
                CheckLines(l => l.ProductName == "删");
                Click(item, answer == null ? "操作成功" : null, answer);
                return bill;
            }
            int lineCount() => BLLFactory<GarvoDex_BillRelation>.Instance.Find(" 1=1").Count;

            var hold = Remove("DeleteHold");
            var kept = Derived(hold.ID).Single();
            Assert.Equal(new[] { "留", "留" }, Lines(kept.ID).Select(l => l.ProductName));
            Assert.Equal(140m, AddUp(new[] { kept }).Single());
            Assert.Equal((100, 4m), (Status(hold.ID), decimal.Parse(kept.ExtendField2)));

            var direct = Remove("DeleteDirectly");
            Assert.Equal(100m, AddUp(Derived(direct.ID)).Single());

            int before = lineCount();
            var no = Remove("DeleteHold", f => DialogResult.No);
            Assert.Equal((0, before + 3), (Status(no.ID), lineCount()));
            Assert.Empty(Derived(no.ID));
        }

        [Fact]
        public void Deleting_a_merged_bill_removes_it_and_restores_its_sources()
        {
            var a = Bill("己公司");
            var b = Bill("己公司");
            Line(a, 1, 10, 13); Line(b, 1, 20, 13);
            Check(a, b);
            Click("toolStripButton7", "发票合并完成。");
            var merged = Derived(a.ID).Single();
            Check(merged);
            Click("toolStripButton5", "单据删除成功。");
            Assert.Null(BLLFactory<GarvoDex_Bill>.Instance.FindByID(merged.ID));
            Assert.Empty(Lines(merged.ID));
            Assert.Equal((0, 0), (Status(a.ID), Status(b.ID)));
            Assert.All(Lines(a.ID).Concat(Lines(b.ID)), l => Assert.Equal((0, 0m, l.AmountInDuty), (l.DutyPercent, l.DutyNum, l.AmountNoDuty)));
        }

        [Fact]
        public void Tax_rate_reset_sets_the_plain_or_special_rate_and_recomputes_tax_and_net()
        {
            var bill = Bill();
            Line(bill, 2, 56.5m, 0); Line(bill, 3, 10.3m, 9);
            Check(bill);
            Click("专票调整ToolStripMenuItem", null);
            Assert.All(Lines(bill.ID), l => Assert.Equal(13, l.DutyPercent));
            AddUp(new[] { bill });
            Check(bill);
            Click("普票调整ToolStripMenuItem", null);
            var lines = Lines(bill.ID);
            Assert.Equal(new[] { (3, 3.29m, 109.71m), (3, 0.90m, 30m) }, lines.Select(l => (l.DutyPercent, l.DutyNum, l.AmountNoDuty)));
            Assert.Equal(10m, lines[1].PriceNoDuty);

            // a line without quantity (a fee) takes the rate too
            var fee = Bill();
            Line(fee, 1, 113, 13);
            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(new GarvoDex_BillRelationInfo { ID = NewId(), BillID = fee.ID, ProductCode = "FEE", ProductName = "运费", ProductUnit = "", ProductNum = 0, AmountInDuty = 10.3m, DutyPercent = 9, DutyNum = 0.85m, AmountNoDuty = 9.45m, SortV = 2, ExtendField5 = "0" });
            Check(fee);
            Click("普票调整ToolStripMenuItem", null);
            Assert.Equal(new[] { (3, 3.29m), (3, 0.30m) }, Lines(fee.ID).Select(l => (l.DutyPercent, l.DutyNum)));
        }

        [Fact]
        public void Bill_list_export_writes_the_listed_bills_to_an_excel_file()
        {
            var bill = Bill("辛公司");
            Line(bill, 1, 10, 13);
            Check(bill);
            string file = Path.Combine(Dir, "list" + NewId() + ".xls");
            Click("toolStripButton13", "单据导出成功。", f =>
            {
                var all = Controls(f).ToList();
                var name = all.OfType<ComboBox>().FirstOrDefault(c => c.Text.EndsWith(".xls"));
                if (name == null) return DialogResult.Yes;
                name.Text = file;
                all.OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
                return DialogResult.OK;
            });
            using (var fs = File.OpenRead(file))
            {
                var sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                Assert.Equal(form.winGridView1.gridView1.RowCount, sheet.LastRowNum);
                var alias = form.winGridView1.ColumnNameAlias;
                int col = sheet.GetRow(0).Cells.FindIndex(c => c.StringCellValue == (alias != null && alias.ContainsKey("SaleNo") ? alias["SaleNo"] : "SaleNo"));
                Assert.Contains(bill.SaleNo, Enumerable.Range(1, sheet.LastRowNum).Select(r => sheet.GetRow(r).GetCell(col).StringCellValue));
            }
        }

        static IEnumerable<Control> Controls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x)));
    }

    /// <summary>Every kind of split on the pending tab; the parts keep the bill's total and each line's tax follows its amount.</summary>
    [Collection("SqlServer")]
    public class PendingBillSplitTests : PendingTab
    {
        GarvoDex_BillInfo Mixed()
        {
            var bill = Bill();
            Line(bill, 10, 113, 13, name: "大件"); Line(bill, 1, 100, 13); Line(bill, 2, 50, 9);
            return bill;
        }

        [Fact]
        public void By_lines_and_limit_cuts_a_line_over_the_limit_with_its_tax()
        {
            Settings(p => p.MaxVPlainInvoiceNoDut = "500");
            var bill = Mixed();
            Check(bill);
            Click("按行数和限额拆分ToolStripMenuItem", "发票拆分成功。");
            var parts = Derived(bill.ID);
            Assert.Equal(new[] { 500m, 500m, 230m, 100m }, AddUp(parts));
            // The cut line and its remainder are priced anew: quantity × unit price is the amount, with and without tax.
            Assert.All(parts.SelectMany(p => Lines(p.ID)), l => Assert.Equal((l.AmountInDuty, l.AmountNoDuty), (Math.Round(l.ProductNum * l.PriceInDuty, 2), Math.Round(l.ProductNum * l.PriceNoDuty, 2))));
            Assert.All(parts, p => Assert.InRange(Lines(p.ID).Count, 1, 2));
            Assert.Equal(100, Status(bill.ID));

            // 4 × 140 against 500: 3 units go to the cut line, 1 stays
            var four = Bill();
            Line(four, 4, 140, 13);
            Check(four);
            Click("按行数和限额拆分ToolStripMenuItem", "发票拆分成功。");
            Assert.Equal(new[] { (3m, 500m), (1m, 60m) }, Derived(four.ID).Select(p => Lines(p.ID).Single()).Select(l => (l.ProductNum, l.AmountInDuty)).OrderBy(x => -x.Item2));
        }

        [Fact]
        public void Smart_split_through_the_bill_type_dialog_cuts_at_the_grossed_up_limit_with_the_plain_rate_or_the_lines_own_rate()
        {
            Settings(p => (p.MaxVPlainInvoiceNoDut, p.MaxVElectronicInvoiceNoDuty, p.ElectronicInvoiceDuty) = ("500", "500", "6"));
            List<GarvoDex_BillInfo> Split(Func<FrmBillType, RadioButton> kind)
            {
                var bill = Mixed();
                Check(bill);
                Click("按发票限额拆分ToolStripMenuItem", "发票拆分成功。", f =>
                {
                    if (!(f is FrmBillType type)) return DialogResult.Yes;
                    kind(type).Checked = type.radioButton3.Checked = true;
                    return DialogResult.OK;
                });
                return Derived(bill.ID);
            }
            var parts = Split(t => t.radioButton1);
            Assert.Equal(new[] { 515m, 515m, 300m }, AddUp(parts));
            Assert.All(parts.SelectMany(p => Lines(p.ID)), l => Assert.Equal(3, l.DutyPercent));
            // 电子发票 keeps each line's rate: the cut line and its remainder get the tax and net of their own amounts.
            Assert.Equal(new[] { 530m, 530m, 270m }, AddUp(Split(t => t.radioButton6)));
        }

        [Fact]
        public void By_tax_rate_makes_one_bill_per_rate()
        {
            var bill = Mixed();
            Line(bill, 1, 7, 0);
            Check(bill);
            Click("按税率拆分订单ToolStripMenuItem", "发票拆分成功。");
            var parts = Derived(bill.ID);
            Assert.Equal(new[] { 7m, 100m, 1230m }, AddUp(parts));
            Assert.Equal(new[] { 0, 9, 13 }, parts.Select(p => Lines(p.ID).Select(l => l.DutyPercent).Distinct().Single()));
        }

        [Fact]
        public void Refined_oil_lines_go_to_their_own_bill()
        {
            var bill = Mixed();
            Line(bill, 20, 8, 13, name: "柴油", oil: "1");
            Check(bill);
            Click("按成品油拆分ToolStripMenuItem", "发票拆分成功。");
            var parts = Derived(bill.ID);
            Assert.Equal(new[] { 160m, 1330m }, AddUp(parts));
            Assert.Equal("柴油", Lines(parts[0].ID).Single().ProductName);
        }

        [Fact]
        public void Selected_lines_go_to_one_bill_and_the_rest_to_another()
        {
            var bill = Mixed();
            Check(bill);
            CheckLines(l => l.DutyPercent == 9);
            Click("按所选明细拆分ToolStripMenuItem", "发票拆分成功。");
            var parts = Derived(bill.ID);
            Assert.Equal(new[] { 100m, 1230m }, AddUp(parts).OrderBy(x => x));
        }

        [Fact]
        public void Free_split_moves_the_chosen_quantity_and_the_remainder_keeps_its_tax_right()
        {
            var bill = Bill();
            Line(bill, 10, 11.3m, 13, name: "扳手"); Line(bill, 2, 50, 9);
            Check(bill);
            Click("自由拆分ToolStripMenuItem", "发票拆分成功。", f =>
            {
                if (!(f is FrmEditGarvoDex_SplitBill split)) return DialogResult.Yes;
                var grid = (WHC.Pager.WinControl.WinGridView)typeof(FrmEditGarvoDex_SplitBill).GetField("winGridView1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(split);
                int row = Enumerable.Range(0, grid.gridView1.RowCount).Single(h => grid.gridView1.GetRowCellDisplayText(h, "ProductName") == "扳手");
                grid.gridView1.SetRowCellValue(row, "SplitNum", 4);
                foreach (string button in new[] { "BtnSplit", "BtnOk" })
                    ((Button)typeof(FrmEditGarvoDex_SplitBill).GetField(button, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(split)).PerformClick();
                return split.DialogResult;
            });
            var parts = Derived(bill.ID);
            Assert.Equal(new[] { 45.2m, 167.8m }, AddUp(parts));
            Assert.All(parts, p => Assert.Equal("admin", p.ExtendField14));
            Assert.Equal((6m, 7.8m, 60m), Lines(parts[1].ID).Where(l => l.ProductName == "扳手").Select(l => (l.ProductNum, l.DutyNum, l.AmountNoDuty)).Single());
        }
    }
}

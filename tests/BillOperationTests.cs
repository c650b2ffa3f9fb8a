using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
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
    /// <summary>The pending-bill jobs of FrmBill01 (refresh, merge, split, apportion, remove lines, delete, tax rates, exports), clicked as a user does; message boxes are answered by pressing their first button (Yes/OK).</summary>
    [Collection("SqlServer")]
    public class BillOperationTests : IDisposable
    {
        static string NewId() => Guid.NewGuid().ToString("N");
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "GarvoDexBills");
        readonly FrmBill01 form;
        readonly List<string> said = new List<string>();
        readonly GlobalParameter saved = new PageGlobal().GetGlobalParameter();

        public BillOperationTests()
        {
            Portal.gc.UserName = "admin";
            string mdb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarvoDex_V2.mdb");
            if (!File.Exists(mdb)) File.WriteAllBytes(mdb, new byte[0]);
            if (!Portal.gc.GetTables()) { Portal.gc.creatAccess(); Portal.gc.ALTERAccountBook(); }
            Directory.CreateDirectory(Dir);
            var page = new PageGlobal();
            var p = page.GetGlobalParameter();
            (p.MaxDetailNum, p.MaxVPlainInvoiceNoDut, p.MaxMergeNumber, p.MergePara, p.PlainInvoiceDuty) = ("2", "0", "10", "0", "3");
            (p.IsDefaultDir, p.ImportFolder, p.ImportFolder2, p.ImportFolder3) = (false, Dir, Dir, Dir);
            page.SaveGlobalParameter(p);
            BLLFactory<GarvoDex_Bill>.Instance.Update(System.Data.CommandType.Text, "update GarvoDex_Bill set Status=100 where Status in (0,1)");
            form = FrmBill01.Instance();
            _ = form.Handle;
        }

        public void Dispose() => new PageGlobal().SaveGlobalParameter(saved);

        static GarvoDex_BillInfo Bill(string customer = "甲公司", string btype = "")
        {
            var b = new GarvoDex_BillInfo { ID = NewId(), SaleNo = "XS-" + NewId(), Status = 0, Type = "-", BtypeId = btype, CustomerName = customer, CustomerDutyNo = "91110000X", CustomerInfo = "北京市 010-1", CustomerTelephone = "", CustomerBankName = "工商银行", CustomerBank = "6222", Payee = "", Reviewer = "", ExtendField1 = "", ExtendField5 = "", ExtendField9 = "", ExtendField10 = "", ExtendField14 = "admin" };
            BLLFactory<GarvoDex_Bill>.Instance.Insert(b);
            return b;
        }

        static GarvoDex_BillRelationInfo Line(GarvoDex_BillInfo bill, decimal num, decimal price, int rate, string gift = "0", string name = "螺丝", string code = null)
        {
            var l = new GarvoDex_BillRelationInfo { ID = NewId(), BillID = bill.ID, ProductCode = code ?? "P" + NewId(), ProductName = name, ProductSku = "", ProductUnit = "个", ProductDutyCode = "1090", ProductNum = num, PriceInDuty = price, AmountInDuty = num * price, DutyPercent = rate, DutyNum = Math.Round(num * price * rate / (100 + rate), 2), PriceNoDuty = price, AmountNoDuty = num * price - Math.Round(num * price * rate / (100 + rate), 2), SortV = 1, ExtendField1 = "", ExtendField3 = "", ExtendField4 = "", ExtendField5 = gift, ExtendField7 = "", ExtendField8 = "" };
            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(l);
            return l;
        }

        static List<GarvoDex_BillRelationInfo> Lines(string billId) => BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{billId}'", "order by SortV asc");
        static List<GarvoDex_BillInfo> Derived(string tag) => BLLFactory<GarvoDex_Bill>.Instance.Find($" ExtendField4 like '%{tag}%' and Status in (0,1)", "order by SaleNo asc");
        static int Status(string id) => BLLFactory<GarvoDex_Bill>.Instance.FindByID(id).Status;

        // Lists the pending bills and checks the rows of these bills, the first one focused (its lines in the lower grid).
        void Check(params GarvoDex_BillInfo[] bills)
        {
            form.BindData();
            var v = form.winGridView1.gridView1;
            v.ClearSelection();
            var rows = Enumerable.Range(0, v.RowCount).Where(h => bills.Any(b => b.ID == v.GetRowCellDisplayText(h, "ID"))).ToList();
            Assert.Equal(bills.Length, rows.Count);
            v.FocusedRowHandle = rows[0];
            rows.ForEach(v.SelectRow);
        }

        void CheckLines(Func<GarvoDex_BillRelationInfo, bool> which)
        {
            var v = form.winGridView2.gridView1;
            v.ClearSelection();
            for (int h = 0; h < v.RowCount; h++)
                if (which(BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(v.GetRowCellDisplayText(h, "ID")))) v.SelectRow(h);
        }

        T Member<T>(string name) => (T)typeof(FrmBill01).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);

        // Clicks a menu item, toolbar button or bar item of the form while another thread answers its message boxes and file dialog, then pumps messages until `done`.
        void Click(string name, Func<bool> done = null, string file = null)
        {
            bool stop = false;
            var answered = new HashSet<Form>();
            var answerer = new Thread(() =>
            {
                while (!stop)
                {
                    Form[] open;
                    try { open = Application.OpenForms.Cast<Form>().ToArray(); } catch (InvalidOperationException) { continue; }
                    foreach (var f in open.Where(f => f.IsHandleCreated && f.Visible && !answered.Contains(f)))
                    {
                        var buttons = All(f).OfType<Button>().ToList();
                        var nameBox = All(f).OfType<ComboBox>().FirstOrDefault(c => c.Text.EndsWith(".xls"));
                        if (f.GetType().Name == "MessageBoxForm")
                        {
                            lock (said) said.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f));
                            answered.Add(f);
                            f.BeginInvoke((Action)(() => buttons[0].PerformClick()));
                        }
                        else if (nameBox != null && file != null)
                        {
                            answered.Add(f);
                            f.BeginInvoke((Action)(() => { nameBox.Text = file; buttons.First(b => b.Text.Replace("&", "") == "Save").PerformClick(); }));
                        }
                    }
                    Thread.Sleep(100);
                }
            }) { IsBackground = true };
            answerer.Start();
            try
            {
                object item = Member<object>(name);
                if (item is ToolStripItem t) t.PerformClick(); else ((DevExpress.XtraBars.BarItem)item).PerformClick();
                for (int i = 0; i < 300 && done != null && !done(); i++) { Application.DoEvents(); Thread.Sleep(50); }
                for (int i = 0; i < 10; i++) { Application.DoEvents(); Thread.Sleep(20); }
            }
            finally { stop = true; answerer.Join(); }
        }

        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        bool Said(string text) { lock (said) return said.Contains(text); }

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

            Click("toolStripButton1");
            var b = BLLFactory<GarvoDex_Bill>.Instance.FindByID(bill.ID);
            Assert.Equal(("丙公司", "91330000Y", "杭州市", "建设银行", "3301"), (b.CustomerName, b.CustomerDutyNo, b.CustomerInfo, b.CustomerBankName, b.CustomerBank));
            var l = Lines(bill.ID).Single();
            Assert.Equal(("垫片", "M8", "片", "1090511", "垫片(开票)", 13), (l.ProductName, l.ProductSku, l.ProductUnit, l.ProductDutyCode, l.ExtendField1, l.DutyPercent));
            Assert.Equal((13m, 100m, 50m), (Math.Round(l.DutyNum, 2), Math.Round(l.AmountNoDuty, 2), Math.Round(l.PriceNoDuty, 2)));
        }

        [Fact]
        public void Merge_joins_bills_of_one_buyer_into_one_bill_with_all_lines_and_retires_the_sources()
        {
            var a = Bill("丁公司");
            var b = Bill("丁公司");
            Line(a, 1, 10, 13); Line(a, 2, 5, 13); Line(b, 3, 7, 13);
            Check(a, b);
            var merged = new List<GarvoDex_BillInfo>();
            Click("toolStripButton7", () => Said("发票合并完成。") && (merged = Derived(a.ID)).Count == 1);
            Assert.Equal((100, 100), (Status(a.ID), Status(b.ID)));
            var lines = Lines(merged.Single().ID);
            Assert.Equal((6m, 41m), (lines.Sum(l => l.ProductNum), lines.Sum(l => l.AmountInDuty)));
            Assert.Equal(new[] { "H", a.ID, b.ID }.OrderBy(x => x), merged[0].ExtendField4.Split(',').OrderBy(x => x));
        }

        [Fact]
        public void Splits_by_line_count_by_tax_rate_and_by_chosen_lines_keep_the_bill_total()
        {
            var bill = Bill();
            var lines = new[] { Line(bill, 1, 10, 13), Line(bill, 2, 20, 13), Line(bill, 1, 30, 9), Line(bill, 4, 5, 3), Line(bill, 1, 1, 9) };
            Check(bill);
            Click("按商品行数拆分ToolStripMenuItem", () => Said("发票拆分成功。"));
            var parts = Derived(bill.ID);
            Assert.Equal(new[] { 2, 2, 1 }, parts.Select(p => Lines(p.ID).Count));
            Assert.Equal(101m, parts.Sum(p => Lines(p.ID).Sum(l => l.AmountInDuty)));
            Assert.Equal(100, Status(bill.ID));

            var byRate = Bill();
            foreach (var l in lines) Line(byRate, l.ProductNum, l.PriceInDuty, l.DutyPercent);
            Check(byRate);
            said.Clear();
            Click("按税率拆分订单ToolStripMenuItem", () => Said("发票拆分成功。"));
            var rates = Derived(byRate.ID).Select(p => Lines(p.ID)).ToList();
            Assert.Equal(new[] { "13:50", "3:20", "9:31" }, rates.Select(r => $"{r.Select(l => l.DutyPercent).Distinct().Single()}:{r.Sum(l => l.AmountInDuty):0.##}").OrderBy(s => s));

            var chosen = Bill();
            foreach (var l in lines) Line(chosen, l.ProductNum, l.PriceInDuty, l.DutyPercent);
            Check(chosen);
            CheckLines(l => l.DutyPercent == 9);
            said.Clear();
            Click("按所选明细拆分ToolStripMenuItem", () => Said("发票拆分成功。"));
            var two = Derived(chosen.ID).OrderBy(p => p.SaleNo).ToList();
            Assert.Equal((31m, 70m), (Lines(two[0].ID).Sum(l => l.AmountInDuty), Lines(two[1].ID).Sum(l => l.AmountInDuty)));
            Assert.Equal((31m, 70m), (decimal.Parse(two[0].ExtendField3), decimal.Parse(two[1].ExtendField3)));
        }

        [Fact]
        public void Apportion_to_a_target_total_reaches_it_exactly_and_leaves_gift_lines_alone()
        {
            var bill = Bill();
            bill.ExtendField3 = "180";
            BLLFactory<GarvoDex_Bill>.Instance.Update(bill, bill.ID);
            Line(bill, 10, 10, 13); Line(bill, 5, 10, 13); Line(bill, 3, 10, 13); Line(bill, 1, 8, 13, gift: "1");
            Check(bill);
            Member<TextBox>("txtInvoiceAmount").Text = "208";
            Click("DesTotalSharing", () => Said("操作成功"));
            var result = Derived(bill.ID).Single();
            var lines = Lines(result.ID);
            Assert.Equal((208m, 208m), (lines.Sum(l => l.AmountInDuty), decimal.Parse(result.ExtendField3)));
            Assert.Equal(8m, lines.Single(l => l.ExtendField5 == "1").AmountInDuty);
            Assert.All(lines, l => Assert.Equal(l.AmountInDuty, Math.Round(l.PriceInDuty * l.ProductNum, 2)));
            Assert.Equal(100, Status(bill.ID));
        }

        [Fact]
        public void Removing_lines_keeps_the_other_lines_in_a_new_bill()
        {
            var bill = Bill();
            Line(bill, 1, 10, 13, name: "留"); Line(bill, 2, 20, 13, name: "删"); Line(bill, 3, 30, 13, name: "留");
            Check(bill);
            CheckLines(l => l.ProductName == "删");
            Click("DeleteHold", () => Said("操作成功"));
            var kept = Derived(bill.ID).Single();
            Assert.Equal(new[] { "留", "留" }, Lines(kept.ID).Select(l => l.ProductName));
            Assert.Equal((4m, 100m), (decimal.Parse(kept.ExtendField2), decimal.Parse(kept.ExtendField3)));
            Assert.Equal(100, Status(bill.ID));
        }

        [Fact]
        public void Deleting_a_merged_bill_removes_it_and_restores_its_sources()
        {
            var a = Bill("戊公司");
            var b = Bill("戊公司");
            Line(a, 1, 10, 13); Line(b, 1, 20, 13);
            Check(a, b);
            Click("toolStripButton7", () => Said("发票合并完成。") && Derived(a.ID).Count == 1);
            var merged = Derived(a.ID).Single();
            Check(merged);
            Click("toolStripButton5", () => Said("单据删除成功。"));
            Assert.Null(BLLFactory<GarvoDex_Bill>.Instance.FindByID(merged.ID));
            Assert.Empty(Lines(merged.ID));
            Assert.Equal((0, 0), (Status(a.ID), Status(b.ID)));
            Assert.All(Lines(a.ID).Concat(Lines(b.ID)), l => Assert.Equal((0, 0m), (l.DutyPercent, l.DutyNum)));
        }

        [Fact]
        public void Tax_rate_reset_sets_the_plain_or_special_rate_and_recomputes_tax_and_net()
        {
            var bill = Bill();
            Line(bill, 2, 56.5m, 0); Line(bill, 3, 10.3m, 9);
            Check(bill);
            Click("专票调整ToolStripMenuItem");
            int special = int.Parse(saved.TaxInvoiceDuty);
            Assert.All(Lines(bill.ID), l => Assert.Equal((special, Math.Round(l.AmountInDuty * special / (100 + special), 2), l.AmountInDuty - l.DutyNum), (l.DutyPercent, l.DutyNum, l.AmountNoDuty)));
            Check(bill);
            Click("普票调整ToolStripMenuItem");
            var lines = Lines(bill.ID);
            Assert.Equal(new[] { (3, 3.29m, 109.71m), (3, 0.90m, 30m) }, lines.Select(l => (l.DutyPercent, l.DutyNum, l.AmountNoDuty)));
            Assert.Equal(10m, lines[1].PriceNoDuty);
        }

        [Fact]
        public void Invoice_export_writes_the_xml_and_excel_files_and_marks_the_bills_exported()
        {
            var xml = Bill("己公司");
            Line(xml, 2, 56.5m, 13, name: "扳手");
            Check(xml);
            Click("导出XML文件ToolStripMenuItem", () => Said("发票导出成功，共1张。"));
            string text = File.ReadAllText(Path.Combine(Dir, "PT-己公司-" + xml.SaleNo + ".xml"), Encoding.Default);
            Assert.Contains("<Gfmc>己公司</Gfmc>", text);
            Assert.Contains("<Spmc>扳手</Spmc>", text);
            Assert.Equal(2, Status(xml.ID));

            var xls = Bill("庚公司");
            Line(xls, 2, 56.5m, 13, name: "钳子");
            Check(xls);
            said.Clear();
            Click("导出Excel文件ToolStripMenuItem1", () => Said("发票导出成功，共1张。"));
            using (var fs = File.OpenRead(Path.Combine(Dir, "ZY-庚公司-" + xls.SaleNo + ".xls")))
            {
                var row = new HSSFWorkbook(fs).GetSheetAt(0).GetRow(1);
                Assert.Equal(("钳子", 2.0, 100.0, 13.0), (row.GetCell(0).StringCellValue, row.GetCell(3).NumericCellValue, row.GetCell(5).NumericCellValue, row.GetCell(7).NumericCellValue));
            }
            Assert.Equal((2, "专用发票"), (Status(xls.ID), BLLFactory<GarvoDex_Bill>.Instance.FindByID(xls.ID).Type));
        }

        [Fact]
        public void Bill_list_export_writes_the_listed_bills_to_an_excel_file()
        {
            var bill = Bill("辛公司");
            Check(bill);
            string file = Path.Combine(Dir, "list" + NewId() + ".xls");
            Click("toolStripButton13", () => Said("单据导出成功。"), file);
            using (var fs = File.OpenRead(file))
            {
                var sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                Assert.Equal(form.winGridView1.gridView1.RowCount, sheet.LastRowNum);
                var alias = form.winGridView1.ColumnNameAlias;
                int col = sheet.GetRow(0).Cells.FindIndex(c => c.StringCellValue == (alias != null && alias.ContainsKey("SaleNo") ? alias["SaleNo"] : "SaleNo"));
                Assert.Contains(bill.SaleNo, Enumerable.Range(1, sheet.LastRowNum).Select(r => sheet.GetRow(r).GetCell(col).StringCellValue));
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI;
using GarvoDex.BillingAssistant.UI.KpBill;
using GarvoDex.BillingAssistant.UI.Settings;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using WHC.Framework.ControlUtil;
using Xunit;

namespace GarvoDex.Tests
{
    /// <summary>发票导出 (invoice files for the invoicing software) and 全电明细 (the lines in the e-invoice template).</summary>
    [Collection("SqlServer")]
    public class ExportTests : IDisposable
    {
        readonly GlobalParameter saved = new PageGlobal().GetGlobalParameter();
        readonly string dir = Path.Combine(Path.GetTempPath(), "export_" + Guid.NewGuid().ToString("N"));

        public ExportTests()
        {
            Portal.gc.UserName = "admin";
            string mdb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarvoDex_V2.mdb");
            if (!File.Exists(mdb)) File.WriteAllBytes(mdb, new byte[0]);
            if (!Portal.gc.GetTables()) { Portal.gc.creatAccess(); Portal.gc.ALTERAccountBook(); }
        }

        public void Dispose()
        {
            new PageGlobal().SaveGlobalParameter(saved);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);

        /// <summary>A bill of 甲公司: 2 螺丝 M6 at 113 (13%) and 10 tax-free 垫片 at 1.</summary>
        static GarvoDex_BillInfo Bill(string dutyNo, int status = 0)
        {
            string id = Guid.NewGuid().ToString("N");
            var bill = new GarvoDex_BillInfo { ID = id, SaleNo = "XS-" + id, Status = status, Type = "-", CustomerName = "甲公司", CustomerDutyNo = dutyNo, CustomerInfo = "北京 010-1", CustomerBank = "工商银行 6222", Payee = "", Reviewer = "", ExtendField5 = "", ExtendField11 = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ExtendField14 = "admin" };
            BLLFactory<GarvoDex_Bill>.Instance.Insert(bill);
            int sort = 0;
            foreach (var (name, sku, unit, code, num, price, rate, tax, free) in new[] { ("螺丝", "M6", "个", "1040101", 2m, 113m, 13, 26m, "0"), ("垫片", "", "片", "1040102", 10m, 1m, 0, 0m, "1") })
                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(new GarvoDex_BillRelationInfo { ID = Guid.NewGuid().ToString("N"), BillID = id, ProductName = name, ProductSku = sku, ProductUnit = unit, ProductDutyCode = code, ProductNum = num, PriceInDuty = price, AmountInDuty = num * price, DutyPercent = rate, DutyNum = tax, AmountNoDuty = num * price - tax, PriceNoDuty = (num * price - tax) / num, SortV = ++sort, ExtendField4 = "", ExtendField5 = "0", ExtendField7 = free });
            return bill;
        }

        /// <summary>Selects the bill in the tab's list and runs the handler, answering the message boxes; returns what they said.</summary>
        static List<(string Caption, string Text)> Run(Form form, Action handler, GarvoDex_BillInfo bill)
        {
            var v = ((WHC.Pager.WinControl.WinGridView)Field(form, "winGridView1")).gridView1;
            v.ClearSelection();
            v.SelectRow(Enumerable.Range(0, v.RowCount).Single(h => v.GetRowCellDisplayText(h, "ID") == bill.ID));
            return Dialogs.Answering(handler);
        }

        [Fact]
        public void Pending_bills_export_as_plain_invoice_XML_and_special_invoice_Excel_and_a_special_one_needs_the_buyers_tax_number()
        {
            var page = new PageGlobal();
            var g = page.GetGlobalParameter();
            (g.IsDefaultDir, g.ImportFolder, g.ImportFolder2, g.FlagExportIncludeTax, g.FlagExportProductSku, g.FlagExportProductType, g.FlagExportRemark) = (false, Path.Combine(dir, "普票"), Path.Combine(dir, "专票"), "0", "1", "0", "0");
            page.SaveGlobalParameter(g);
            Directory.CreateDirectory(g.ImportFolder);
            Directory.CreateDirectory(g.ImportFolder2);
            GarvoDex_BillInfo plain = Bill("91110000X"), special = Bill("91110000X"), noTaxNo = Bill("");
            var form = FrmBill01.Instance();
            _ = form.Handle;
            form.BindData();
            List<(string, string)> Export(string item, GarvoDex_BillInfo bill) => Run(form, ((ToolStripMenuItem)Field(form, item)).PerformClick, bill);
            var exported = new[] { ("提示信息", "发票导出成功，共1张。") };

            // 普票导出 -> 导出XML文件: one Kp file in GBK, as it declares.
            Assert.Equal(exported, Export("导出XML文件ToolStripMenuItem", plain));
            var fp = XDocument.Parse(Encoding.GetEncoding("GBK").GetString(File.ReadAllBytes(Path.Combine(g.ImportFolder, "PT-甲公司-" + plain.SaleNo + ".xml")))).Root.Element("Fpxx").Element("Fpsj").Element("Fp");
            Assert.Equal(("甲公司", "91110000X"), ((string)fp.Element("Gfmc"), (string)fp.Element("Gfsh")));
            Assert.Equal(new[] { ("螺丝", "M6", "个", 2m, 200m, 0.13m, 26m), ("垫片", "", "片", 10m, 10m, 0m, 0m) },
                fp.Element("Spxx").Elements("Sph").Select(s => ((string)s.Element("Spmc"), (string)s.Element("Ggxh"), (string)s.Element("Jldw"), (decimal)s.Element("Sl"), (decimal)s.Element("Je"), (decimal)s.Element("Slv"), (decimal)s.Element("Se"))));
            var b = BLLFactory<GarvoDex_Bill>.Instance.FindByID(plain.ID);
            Assert.Equal((2, "普通发票"), (b.Status, b.Type));

            // 专票导出 -> 导出Excel文件: refused for a buyer without a tax number, then the list of a bill with one.
            Assert.Equal(new[] { ("错误信息", "单据[" + noTaxNo.SaleNo + "]开具专用发票需要客户税号。") }, Export("导出Excel文件ToolStripMenuItem1", noTaxNo));
            Assert.Equal(0, BLLFactory<GarvoDex_Bill>.Instance.FindByID(noTaxNo.ID).Status);
            Assert.Empty(Directory.GetFiles(g.ImportFolder2));
            Assert.Equal(exported, Export("导出Excel文件ToolStripMenuItem1", special));
            using (var fs = File.OpenRead(Path.Combine(g.ImportFolder2, "ZY-甲公司-" + special.SaleNo + ".xls")))
            {
                var sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                Assert.Equal(new[] { ("螺丝", "个", 2.0, 200.0, 0.13, 26.0, "1040101"), ("垫片", "片", 10.0, 10.0, 0.0, 0.0, "1040102") },
                    Enumerable.Range(1, sheet.LastRowNum).Select(sheet.GetRow).Select(r => (r.GetCell(0).StringCellValue, r.GetCell(2).StringCellValue, r.GetCell(3).NumericCellValue, r.GetCell(5).NumericCellValue, r.GetCell(6).NumericCellValue, r.GetCell(7).NumericCellValue, r.GetCell(8).StringCellValue)));
            }
            b = BLLFactory<GarvoDex_Bill>.Instance.FindByID(special.ID);
            Assert.Equal((2, "专用发票"), (b.Status, b.Type));
        }

        [Fact]
        public void Quandian_lines_of_an_exported_bill_land_from_row_5_of_a_copy_of_the_template()
        {
            var page = new PageGlobal();
            var g = page.GetGlobalParameter();
            (g.FlagExportProductSku, g.FlagExportProductType, g.FlagExportIsTaxFree) = ("1", "0", "1");
            page.SaveGlobalParameter(g);
            var bill = Bill("91110000X", 2);
            // The program looks for the template at BaseDirectory + its name; under Mono the test domain's BaseDirectory
            // lacks the trailing separator that the program's own domain has, so the shipped copy is put where it looks.
            string name = "全电票发票开具项目信息导入模板.xlsx", shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            File.Copy(shipped, AppDomain.CurrentDomain.BaseDirectory + name, true);
            // The program's login makes the Log folder beside it that the export writes into; the test host's start doesn't.
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Log"));
            var form = FrmBill03.Instance();
            Dialogs.Answering(form.BindData);
            string said = Run(form, () => form.GetType().GetMethod("toolStripButton13_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty }), bill).Single().Text;
            Assert.True(said.EndsWith("导出成功。\r\n"), said);
            string file = said.Substring("数电票(全电票)明细".Length, said.Length - "数电票(全电票)明细".Length - "导出成功。\r\n".Length).Replace('\\', '/');

            var template = new XSSFWorkbook(shipped).GetSheetAt(0);
            var sheet = new XSSFWorkbook(file).GetSheetAt(0);
            string Row(NPOI.SS.UserModel.ISheet s, int r) => string.Join("|", Enumerable.Range(0, s.GetRow(r).LastCellNum).Select(c => s.GetRow(r).GetCell(c)?.ToString()));
            Assert.All(Enumerable.Range(0, 4), r => Assert.Equal(Row(template, r), Row(sheet, r)));
            Assert.Equal(new[] { "螺丝|1040101|M6|个|2|113|226|0.13", "垫片|1040102||片|10|1|10|0|||免税" }, new[] { 4, 5 }.Select(r => Row(sheet, r)));
            Assert.Equal(5, sheet.LastRowNum);
            File.Delete(file);
        }
    }
}

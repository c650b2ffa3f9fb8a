using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI;
using GarvoDex.BillingAssistant.UI.AccountBook;
using GarvoDex.BillingAssistant.UI.KpBill;
using GarvoDex.BillingAssistant.UI.SelectControls;
using WHC.Framework.ControlUtil;
using WHC.Pager.WinControl;
using Xunit;

namespace GarvoDex.Tests
{
    /// <summary>Import through the 导入单据 window of a 辉煌 book, the four tabs, search, editing, column layouts and the report, on the ERP tables of ImportAndIssuedTests.</summary>
    public partial class ImportAndIssuedTests
    {
        const BindingFlags Own = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, Own).GetValue(o);
        static void Call(object o, string handler) => o.GetType().GetMethod(handler, Own).Invoke(o, new object[] { null, EventArgs.Empty });
        static GridView View(Form form, string grid = "winGridView1") => Field<WinGridView>(form, grid).gridView1;
        static List<string> Cells(GridView view, string field) => Enumerable.Range(0, view.RowCount).Select(h => view.GetRowCellDisplayText(h, field)).ToList();
        static string NewNo(string head) => head + Guid.NewGuid().ToString("N").Substring(0, 8);
        static Button ButtonOf(Control c, string text) => c.Controls.OfType<Button>().FirstOrDefault(b => b.Text == text) ?? c.Controls.Cast<Control>().Select(k => ButtonOf(k, text)).FirstOrDefault(b => b != null);

        /// <summary>Runs the work; the only dialog allowed is the one warning with this text.</summary>
        static void Refused(Action work, string warning) =>
            Assert.Equal(new[] { warning }, Dialogs.Answering(work).Select(s => s.Text));

        /// <summary>A 辉煌 account book on the same ERP tables; its customers and products take codes with their own prefix.</summary>
        static AccountBookManage Huihuang(string prefix) => new AccountBookManage
        {
            Version_Name = "辉煌II12.8",
            ExtendField1 = "销售单,销售退货单,零售单,销售红冲单,进货单",
            SQLA1_1 = "select id as vchCode, no as number, no as 单据编号, btypeid, total, dt as date, dt as 时间, cmt as summary, memo as comment from ERP_Bill where dt>='{0}' and dt<='{1}' {2} {3}",
            SQLA1_2 = "select ptypeid, qty, price as hantaxprice, amount as hantaxtotal from ERP_Line where billid='{0}'",
            SQLB1_1 = $"select typeid as btypeid, '{prefix}'+code as busercode, fullname as bfullname, py as bnamepy, taxno as TaxNumber, addr as Area, tel as TelAndAddress, bank as BankAndAcount, account as BankAccounts from ERP_Customer",
            SQLB1_2 = $"select typeid as btypeid, '{prefix}'+code as busercode, fullname as bfullname, py as bnamepy, taxno as TaxNumber, addr as Area, tel as TelAndAddress, bank as BankAndAcount, account as BankAccounts from ERP_Customer where typeid='{{0}}'",
            SQLC1_2 = $"select typeid as ptypeid, '{prefix}'+code as pusercode, fullname as pfullname, py as pnamepy, gg as Standard, xh as Type, unit as Unit1 from ERP_Product where typeid='{{0}}'",
        };

        static void PrepareStore()
        {
            string store = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarvoDex_V2.mdb");
            if (!File.Exists(store)) File.WriteAllBytes(store, new byte[0]);
            if (!Portal.gc.GetTables()) Portal.gc.creatAccess();
        }

        [Fact]
        public void Import_window_of_a_Huihuang_book_reports_the_bills_and_lines_it_stored()
        {
            Portal.gc.AccounBook = Huihuang("H");
            Scalar("insert into ERP_Bill (id,no,btypeid,total,dt,cmt,memo,kp) values ('H1','XS-H1','B1',226,'2024-08-01','','',0),('H2','XS-H2','B2',9,'2024-08-02','','',0)");
            Scalar("insert into ERP_Line values ('H1','P1',2,113,226,'',1),('H1','P2',1,0,0,'',2),('H2','P1',1,9,9,'',1),('H2','P2',1,0,0,'',2)");
            using (var form = new FrmImportData())
            {
                form.Show();
                Field<DateTimePicker>(form, "dtFrom").Value = new DateTime(2024, 8, 1);
                Field<DateTimePicker>(form, "dtTo").Value = new DateTime(2024, 8, 31);
                var grid = Field<WinGridView>(form, "grid");
                string Import()
                {
                    Answering(() => ButtonOf(form, "查询").PerformClick());
                    for (int h = 0; h < grid.gridView1.RowCount; h++) grid.gridView1.SelectRow(h);
                    var shown = Dialogs.Answering(() =>
                    {
                        ButtonOf(form, "导入").PerformClick();
                        for (int i = 0; i < 500 && form.UseWaitCursor; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
                    });
                    return shown.Single().Text;
                }
                Assert.Equal("导入完成：单据2张，新增2张，更新0张；明细4条，新增4条", Import());
                Assert.Equal(2, BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo("XS-H1").ID}'").Count);

                Scalar("insert into ERP_Bill (id,no,btypeid,total,dt,cmt,memo,kp) values ('H3','XS-H3','B1',5,'2024-08-03','','',0)");
                Scalar("insert into ERP_Line values ('H3','P1',1,5,5,'',1)");
                Assert.Equal("导入完成：单据1张，新增1张，更新0张；明细1条，新增1条", Import());
            }
        }

        [Fact]
        public void Customer_own_invoicing_name_saved_in_CPrationForm_comes_in_on_import()
        {
            var db = new DBUtil();
            db.SynchroCustomer(Worker, out _, out _, out _);
            db.SynchroProduct(Worker, out _, out _, out _);
            var customer = BLLFactory<GarvoDex_Customer>.Instance.FindByCode("ERPC02");
            var product = BLLFactory<GarvoDex_Product>.Instance.FindByCode("ERPP02");
            using (var form = new CPrationForm(customer.ID, customer.Name))
            {
                form.Show();
                var combo = form.Controls.OfType<ComboBox>().Single();
                combo.SelectedValue = product.ID;
                Assert.Equal("垫片", form.Controls.OfType<TextBox>().First().Text);
                form.Controls.OfType<TextBox>().First().Text = "乙方垫片";
                Answering(() => ButtonOf(form, "保存").PerformClick());
            }
            Scalar("insert into ERP_Bill (id,no,btypeid,total,dt,cmt,memo,kp) values ('11','XS-11','B2',9,'2024-06-01','','',0)");
            Scalar("insert into ERP_Line values ('11','P2',1,9,9,'',1)");
            var para = new BillImportPara { BillType = "销售单", DateFrom = "2024-06-01", DateTo = "2024-06-30 23:59:59", Customer = "", BillFrom = "", Comment = "", Explain = "", StypeID = "", KpStatus = "未开票", BillIDList = new List<string> { "11" }, BillSaleNoList = new List<string> { "XS-11" } };
            db.SynchroBill(para, Worker, out _, out _, out _, out _, out _);
            var bill = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo("XS-11");
            Assert.Equal("乙方垫片", BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{bill.ID}'").Single().ProductName);
        }

        [Fact]
        public void Each_tab_lists_the_bills_of_its_stage_and_the_focused_bills_lines()
        {
            var pending = Issued(NewNo("XS-P"), 0);
            var exported = Issued(NewNo("XS-E"), 2);
            var voided = Issued(NewNo("XS-V"), 3);
            PrepareStore();
            foreach (var (form, own) in new (Form, GarvoDex_BillInfo)[] { (FrmBill01.Instance(), pending), (FrmBill03.Instance(), exported), (FrmBill04.Instance(), voided) })
            {
                Answering(() => form.GetType().GetMethod("BindData").Invoke(form, null));
                var ids = Cells(View(form), "ID");
                Assert.Equal(new[] { own.ID }, ids.Intersect(new[] { pending.ID, exported.ID, voided.ID }));
                View(form).FocusedRowHandle = ids.IndexOf(own.ID);
                Assert.Equal(new[] { "ERPP01" }, Cells(View(form, "winGridView2"), "ProductCode"));
            }
            var report = FrmBill05.Instance();
            Answering(report.BindData);
            View(report).FocusedRowHandle = Cells(View(report), "ProductCode").IndexOf("ERPP01");
            var sold = Cells(View(report, "winGridView2"), "SaleNo");
            Assert.Contains(exported.SaleNo, sold);
            Assert.DoesNotContain(pending.SaleNo, sold);
        }

        [Fact]
        public void Exported_tab_searches_by_text_and_dates_refuses_a_start_after_the_end_and_finds_related_bills()
        {
            string no = NewNo("XS-Q");
            var may = Issued(no + "-1");
            var march = Issued(no + "-2");
            march.ExtendField12 = "2024-03-01";
            BLLFactory<GarvoDex_Bill>.Instance.Update(march, march.ID);
            var source = Issued(NewNo("XS-S"), 1);
            var merged = Issued(NewNo("XS-M"), 2, "H," + source.ID);
            PrepareStore();
            var exported = FrmBill03.Instance();

            Assert.Equal(new[] { "单据查询" }, Dialogs.Answering(() => Call(exported, "单据查询ToolStripMenuItem_Click"), f =>
            {
                if (!(f is FrmBillFind find)) return DialogResult.Yes;
                find.txtSaleNo.Text = no;
                find.Dstart.Value = new DateTime(2024, 5, 1);
                find.DEnd.Value = new DateTime(2024, 5, 31);
                return DialogResult.OK;
            }).Select(s => s.Caption));
            Assert.Equal(new[] { may.ID }, Cells(View(exported), "ID"));

            using (var find = new FrmBillFind())
            {
                find.Show();
                find.Dstart.Value = new DateTime(2024, 6, 1);
                find.DEnd.Value = new DateTime(2024, 5, 1);
                Refused(() => ButtonOf(find, "确定").PerformClick(), "开始日期不能晚于结束日期。");
                Assert.NotEqual(DialogResult.OK, find.DialogResult);
            }

            Assert.Equal(new[] { "关联单据查询" }, Dialogs.Answering(() => Call(exported, "关联单据查询ToolStripMenuItem_Click"), f =>
            {
                if (!(f is FrmBillFindRelateByFullID find)) return DialogResult.Yes;
                find.txtSaleNo.Text = source.SaleNo;
                return DialogResult.OK;
            }).Select(s => s.Caption));
            Assert.Equal(new[] { merged.ID }, Cells(View(exported), "ID"));
        }

        [Fact]
        public void Pending_bill_header_and_line_edited_by_double_click_are_saved_and_a_non_numeric_quantity_is_refused()
        {
            var bill = Issued(NewNo("XS-D"), 0);
            PrepareStore();
            var pending = FrmBill01.Instance();
            Answering(pending.BindData);
            View(pending).FocusedRowHandle = Cells(View(pending), "ID").IndexOf(bill.ID);
            DialogResult Edit(Form f, params (string Box, string Text)[] edits)
            {
                if (!(f is FrmEditGarvoDex_Bill || f is FrmEditGarvoDex_BillRelation)) return DialogResult.Yes;
                foreach (var (box, text) in edits) f.Controls[box].Text = text;
                ButtonOf(f, "确定").PerformClick();
                return f.DialogResult;
            }

            Assert.Equal(new[] { "编辑单据" }, Dialogs.Answering(() => Call(pending, "winGridView1_OnEditSelected"), f => Edit(f, ("txtCustomerName", "丁公司"), ("txtExtendField5", "改过"))).Select(s => s.Caption));
            var saved = BLLFactory<GarvoDex_Bill>.Instance.FindByID(bill.ID);
            Assert.Equal(("丁公司", "改过"), (saved.CustomerName, saved.ExtendField5));

            View(pending).FocusedRowHandle = Cells(View(pending), "ID").IndexOf(bill.ID);
            Assert.Equal(new[] { "编辑单据明细" }, Dialogs.Answering(() => Call(pending, "winGridViewPager2_OnEditSelected"), f => Edit(f, ("txtProductNum", "3"), ("txtAmountInDuty", "339"))).Select(s => s.Caption));
            var line = BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{bill.ID}'").Single();
            Assert.Equal((3m, 300m, 39m), (line.ProductNum, line.AmountNoDuty, line.DutyNum));
            Assert.Equal(339m, decimal.Parse(BLLFactory<GarvoDex_Bill>.Instance.FindByID(bill.ID).ExtendField3));

            using (var edit = new FrmEditGarvoDex_BillRelation { ID = line.ID })
            {
                edit.Show();
                edit.Controls["txtProductNum"].Text = "三";
                Refused(() => ButtonOf(edit, "确定").PerformClick(), "商品数量应为数字。");
            }
            Assert.Equal(3m, BLLFactory<GarvoDex_BillRelation>.Instance.FindByID(line.ID).ProductNum);
        }

        [Fact]
        public void Saved_column_layout_keeps_a_width_after_a_rebind()
        {
            Issued(NewNo("XS-L"));
            PrepareStore();
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "config"));
            var exported = FrmBill03.Instance();
            try
            {
                Answering(exported.BindData);
                View(exported).Columns["SaleNo"].Width = 234;
                Call(exported, "保存列配置ToolStripMenuItem_Click");
                Answering(exported.BindData);
                Assert.Equal(234, View(exported).Columns["SaleNo"].Width);
            }
            finally
            {
                File.Delete(FrmBill03.billPath);
                File.Delete(FrmBill03.billrelationPath);
            }
        }

        [Fact]
        public void Report_gives_one_row_per_product_with_its_totals_and_refuses_a_start_after_the_end()
        {
            Portal.gc.AccounBook = Huihuang("R");
            Scalar("insert into ERP_Bill (id,no,btypeid,total,dt,cmt,memo,kp) values ('R1','XS-R1','B1',113,'2024-09-01','','',0),('R2','XS-R2','B2',226,'2024-09-02','','',0)");
            Scalar("insert into ERP_Line values ('R1','P1',1,113,113,'',1),('R2','P1',2,113,226,'',1)");
            var db = new DBUtil();
            foreach (string no in new[] { "XS-R1", "XS-R2" })
            {
                db.SynchroBill(new BillImportPara { BillType = "销售单", DateFrom = "2024-09-01", DateTo = "2024-09-30 23:59:59", Customer = "", BillFrom = "", BillSaleNoList = new List<string> { no } }, Worker, out _, out _, out _, out _, out _);
                var bill = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo(no);
                bill.Status = 2;
                bill.ExtendField11 = "2024-09-05 10:00:00";
                BLLFactory<GarvoDex_Bill>.Instance.Update(bill, bill.ID);
            }
            var report = FrmBill05.Instance();
            Dialogs.Answering(() => Call(report, "toolStripButton2_Click_1"), f =>
            {
                if (!(f is FrmProductFind find)) return DialogResult.Yes;
                find.txtProductCode.Text = "RERPP01";
                find.BillDstart.Value = find.KPDstart.Value = new DateTime(2024, 9, 1);
                find.BillDend.Value = find.KPDend.Value = new DateTime(2024, 9, 30);
                return DialogResult.OK;
            });
            var row = Assert.Single((List<BillRelationStatisticsInfo>)Field<WinGridView>(report, "winGridView1").DataSource);
            Assert.Equal(("RERPP01", 3m, 339m), (row.ProductCode, row.SumProductNum, row.SumAmountInDuty));

            using (var find = new FrmProductFind())
            {
                find.Show();
                find.KPDstart.Value = new DateTime(2024, 9, 30);
                find.KPDend.Value = new DateTime(2024, 9, 1);
                Refused(() => ButtonOf(find, "确定").PerformClick(), "开始日期不能晚于结束日期。");
                Assert.NotEqual(DialogResult.OK, find.DialogResult);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI;
using GarvoDex.BillingAssistant.UI.AccountBook;
using GarvoDex.BillingAssistant.UI.KpBill;
using GarvoDex.BillingAssistant.UI.Other;
using NPOI.XSSF.UserModel;
using WHC.Framework.ControlUtil;
using Xunit;

namespace GarvoDex.Tests
{
    /// <summary>Bills, customers and products from the ERP (custom templates) and from Excel; write-back, void and restore on the exported and voided tabs.</summary>
    [Collection("SqlServer")]
    public partial class ImportAndIssuedTests : IDisposable
    {
        static bool erpMade;
        readonly AccountBookManage book = Portal.gc.AccounBook;
        public void Dispose() => Portal.gc.AccounBook = book;
        static BackgroundWorker Worker => new BackgroundWorker { WorkerReportsProgress = true };

        internal static object Scalar(string sql)
        {
            using (var c = new SqlConnection(ConfigurationManager.ConnectionStrings["sqlserver"].ConnectionString))
            {
                c.Open();
                return new SqlCommand(sql, c).ExecuteScalar();
            }
        }

        /// <summary>A custom ("自定义") account book whose templates read small ERP tables in the test database.</summary>
        public ImportAndIssuedTests()
        {
            if (!erpMade)
            {
                foreach (string sql in new[] {
                    "create table ERP_Bill (id varchar(20), no varchar(20), btypeid varchar(20), total decimal(18,2), dt varchar(20), cmt varchar(50), memo varchar(50), kp int, invno varchar(20), invcode varchar(20), invdate varchar(20), invtype varchar(2))",
                    "create table ERP_Line (billid varchar(20), ptypeid varchar(20), qty decimal(18,4), price decimal(18,4), amount decimal(18,2), unit varchar(10), sortv int)",
                    "create table ERP_Customer (typeid varchar(20), code varchar(20), fullname varchar(50), kpname varchar(50), py varchar(20), taxno varchar(30), addr varchar(50), tel varchar(20), bank varchar(50), account varchar(30))",
                    "create table ERP_Product (typeid varchar(20), code varchar(20), name varchar(50), fullname varchar(50), py varchar(20), gg varchar(20), xh varchar(20), unit varchar(10), cls varchar(10), taxcode varchar(30), rate varchar(5))",
                    "insert into ERP_Bill (id,no,btypeid,total,dt,cmt,memo,kp) values ('1','XS-1','B1',226,'2024-05-06','','加急',0),('2','XS-2','B2',9,'2024-05-07','','',0),('3','XS-3','B1',5,'2024-05-08','','',1),('4','XS-4','B1',7,'2024-04-30','','',0)",
                    "insert into ERP_Line values ('1','P1',2,113,226,'',1),('1','P2',1,0,0,'盒',2),('2','P1',1,9,9,'',1),('3','P1',1,5,5,'',1),('4','P1',1,7,7,'',1)",
                    "insert into ERP_Customer values ('B1','ERPC01','甲公司全称','甲公司','JGS','91110000X','北京','010-1','工商银行','6222'),('B2','ERPC02','乙公司全称','乙公司','YGS','91120000Y','天津','022-2','建设银行','6227')",
                    "insert into ERP_Product values ('P1','ERPP01','螺丝','螺丝M6','LS','M6','A型','个','01','1040101','13'),('P2','ERPP02','垫片','垫片','DP','','','片','01','1040102','9')" })
                    Scalar(sql);
                erpMade = true;
            }
            const string customer = "select typeid as 单位系统编码, code as 单位编码, fullname as 单位全名, kpname as 客户开票名称, py as 单位拼音码, taxno as 税号, addr as 地址, tel as 电话, bank as 开户银行, account as 银行账号 from ERP_Customer";
            const string product = "select typeid as 商品系统编码, code as 商品编码, name as 商品开票名称, fullname as 商品全名, py as 商品拼音码, gg as 规格, xh as 型号, unit as 基本单位, cls as 分类编号, taxcode as 税收编码, rate as [税率(%)] from ERP_Product";
            Portal.gc.UserName = "admin";
            Portal.gc.AccounBook = new AccountBookManage
            {
                Version_Name = "自定义",
                ExtendField1 = "销售单,销售退货单,类型3,类型4,类型5,类型6,类型7,类型8,类型9,类型10",
                SQLA1_1 = "select '销售单' as 类型名称, id as 单据ID, no as 单据编号, btypeid as 单位系统编码, total as 金额, dt as 时间, cmt as 摘要, memo as 备注, kp as 开票标记 from ERP_Bill where dt>='{0}' and dt<='{1}'",
                SQLA1_2 = "select billid as 单据ID, ptypeid as 商品系统编码, qty as 商品数量, price as 含税单价, amount as 含税金额, unit as 商品单位, sortv as 商品顺序 from ERP_Line where billid in ({0})",
                SQLB1_1 = customer,
                SQLB1_2 = customer + " where typeid='{0}'",
                SQLC1_1 = product,
                SQLC1_2 = product + " where typeid='{0}'",
                SQLF1_1 = "update ERP_Bill set invno='{1}', invcode='{2}', invdate='{3}', invtype='{4}', kp=1 where no='{0}'",
            };
        }

        [Fact]
        public void ERP_bills_are_listed_until_imported_and_come_in_with_customer_and_products()
        {
            var db = new DBUtil();
            Assert.True(db.GetBillIsZDY());
            var para = new BillImportPara { BillType = "销售单", DateFrom = "2024-05-01", DateTo = "2024-05-31 23:59:59", Customer = "", BillFrom = "", Comment = "", Explain = "", StypeID = "", KpStatus = "未开票" };
            var list = db.GetBillData(para).Rows.Cast<DataRow>().OrderBy(r => r["单据编号"]).ToList();
            Assert.Equal(new[] { "XS-1", "XS-2" }, list.Select(r => (string)r["单据编号"]));
            Assert.Equal(("甲公司", "甲公司全称", "226.00", "加急"), ((string)list[0]["开票名称"], (string)list[0]["单位全名"], (string)list[0]["金额"], (string)list[0]["备注"]));

            para.BillIDList = new List<string> { (string)list[0]["ID"] };
            para.BillSaleNoList = new List<string> { "XS-1" };
            db.SynchroBill(para, Worker, out int total, out int insert, out int modify, out int lines, out int insertLines);
            Assert.Equal((1, 1, 0, 2, 2), (total, insert, modify, lines, insertLines));

            var bill = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo("XS-1");
            Assert.Equal((0, "甲公司", "91110000X", "工商银行", "2024-05-06", "加急"), (bill.Status, bill.CustomerName, bill.CustomerDutyNo, bill.CustomerBankName, bill.ExtendField12, bill.ExtendField5));
            Assert.Equal(226m, decimal.Parse(bill.ExtendField3));
            var rows = BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{bill.ID}'", "order by SortV asc");
            Assert.Equal(new[] { "ERPP01", "ERPP02" }, rows.Select(r => r.ProductCode));
            Assert.Equal(("螺丝", "个", 2m, 226m, 13, 200m, 26m), (rows[0].ProductName, rows[0].ProductUnit, rows[0].ProductNum, rows[0].AmountInDuty, rows[0].DutyPercent, rows[0].AmountNoDuty, rows[0].DutyNum));
            Assert.Equal(("盒", 9, "1"), (rows[1].ProductUnit, rows[1].DutyPercent, rows[1].ExtendField5));
            Assert.Equal("1040101", BLLFactory<GarvoDex_Product>.Instance.FindByCode("ERPP01").DutyCode);

            para.BillIDList = null;
            Assert.Equal(new[] { "XS-2" }, db.GetBillData(para).Rows.Cast<DataRow>().Select(r => (string)r["单据编号"]));
        }

        [Fact]
        public void Customers_and_products_sync_from_the_ERP()
        {
            var db = new DBUtil();
            db.SynchroCustomer(Worker, out int total, out int insert, out int modify);
            Assert.Equal((2, 2), (total, insert + modify));
            var c = BLLFactory<GarvoDex_Customer>.Instance.FindByCode("ERPC02");
            Assert.Equal(("B2", "乙公司", "乙公司全称", "91120000Y", "天津", "建设银行", "6227"), (c.TypeId, c.Name, c.ExtendField1, c.DutyNo, c.Address, c.BankName, c.BankAccount));
            Assert.Equal(new[] { "乙公司全称", "甲公司全称" }, db.GetGjpCustomer().Rows.Cast<DataRow>().Select(r => (string)r["单位全名"]).OrderBy(s => s));

            db.SynchroProduct(Worker, out total, out insert, out modify);
            Assert.Equal((2, 2), (total, insert + modify));
            var p = BLLFactory<GarvoDex_Product>.Instance.FindByCode("ERPP02");
            Assert.Equal(("P2", "垫片", "片", "1040102", "9"), (p.TypeId, p.Name, p.Unit, p.DutyCode, p.ExtendField5));
            // a spec of 17 wide characters is within the 40 bytes that the sync keeps, counted two a character
            Assert.Equal("不锈钢平垫片外径十二毫米内径六毫米", TextUnit.CutByteString("不锈钢平垫片外径十二毫米内径六毫米", 40));
        }

        [Fact]
        public void Excel_bills_import_and_a_bill_missing_a_product_code_fails()
        {
            string[] head = { "单据编号", "客户编码*", "客户全名", "税号", "地址", "电话", "开户银行", "银行账号", "商品编码*", "商品全名", "规格", "型号", "基本单位", "商品数量*", "含税单价", "含税金额*", "税率*（整数）", "税收编码", "税收编码名称", "地址电话" };
            string[][] data = {
                new[] { "EX-1", "XC01", "丙公司", "91310000Z", "上海", "021-3", "农业银行", "6228", "XP01", "扳手", "10寸", "", "把", "4", "28.25", "113", "13", "1040103", "工具", "" },
                new[] { "EX-1", "XC01", "丙公司", "91310000Z", "上海", "021-3", "农业银行", "6228", "XP02", "钳子", "", "", "把", "1", "10", "10", "0", "", "", "" },
                new[] { "EX-1", "XC01", "丙公司", "91310000Z", "上海", "021-3", "农业银行", "6228", "XP04", "卷尺", "", "", "个", "1", "0", "0", "13", "", "", "" },
                new[] { "EX-2", "XC01", "丙公司", "", "", "", "", "", "XP03", "锉刀", "", "", "把", "1", "5", "5", "13", "", "", "" },
                new[] { "EX-2", "XC01", "丙公司", "", "", "", "", "", "", "锤子", "", "", "把", "1", "5", "5", "13", "", "", "" } };
            DataTable Import()
            {
                var wb = new XSSFWorkbook();
                var sheet = wb.CreateSheet("单据");
                for (int r = 0; r <= data.Length; r++)
                {
                    var row = sheet.CreateRow(r);
                    string[] values = r == 0 ? head : data[r - 1];
                    for (int i = 0; i < values.Length; i++) row.CreateCell(i).SetCellValue(values[i]);
                }
                string file = Path.Combine(Path.GetTempPath(), "bills_" + Guid.NewGuid().ToString("N") + ".xlsx");
                using (var fs = File.Create(file)) wb.Write(fs);
                DataTable t = FormWork.ReadExcel(file);
                File.Delete(file);
                new DBUtil().SynExcelBill(t, file, Worker, out int bills, out int insertBills, out int failBills, out int lines, out int insertLines, out int failLines, out DataTable imported);
                Assert.Equal((2, 1, 5), (bills, failBills, lines));
                return imported;
            }
            DataTable result = Import();
            Assert.Equal("导入成功", result.Rows[0]["导入结果信息"]);
            Assert.StartsWith("导入失败", (string)result.Rows[4]["导入结果信息"]);

            var bill = BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo("EX-1");
            Assert.Equal((0, "丙公司", "91310000Z"), (bill.Status, bill.CustomerName, bill.CustomerDutyNo));
            var rows = BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{bill.ID}'", "order by SortV asc");
            Assert.Equal(new[] { "XP01", "XP02", "XP04" }, rows.Select(r => r.ProductCode));
            Assert.Equal((113m, 13, 100m, 25m), (rows[0].AmountInDuty, rows[0].DutyPercent, rows[0].AmountNoDuty, rows[0].PriceNoDuty));
            // the zero-price line is the gift line, not the bill
            Assert.Equal(("1", false), (rows[2].ExtendField5, bill.ExtendField5 == "1"));
            Assert.Null(BLLFactory<GarvoDex_Bill>.Instance.FindBySaleNo("EX-2"));
            Assert.Empty(BLLFactory<GarvoDex_BillRelation>.Instance.Find(" ProductCode='XP03'"));

            // imported again with a new amount, the stored line takes it
            data[0][14] = "56.5"; data[0][15] = "226"; data[0][13] = "4";
            Import();
            Assert.Equal(226m, BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{bill.ID}' and ProductCode='XP01'").Single().AmountInDuty);
            Assert.Equal("丙公司", BLLFactory<GarvoDex_Customer>.Instance.FindByCode("XC01").Name);
        }

        static GarvoDex_BillInfo Issued(string saleNo, int status = 2, string merged = "")
        {
            var bill = new GarvoDex_BillInfo { ID = Guid.NewGuid().ToString("N"), SaleNo = saleNo, Status = status, Type = "专用发票", CustomerName = "甲公司", ExtendField4 = merged, ExtendField6 = "12345678", ExtendField7 = "044001", ExtendField8 = "2024-05-20", ExtendField12 = "2024-05-06", ExtendField14 = "admin" };
            BLLFactory<GarvoDex_Bill>.Instance.Insert(bill);
            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(new GarvoDex_BillRelationInfo { ID = Guid.NewGuid().ToString("N"), BillID = bill.ID, ProductCode = "ERPP01", ProductName = "螺丝", ProductUnit = "个", ProductNum = 1, PriceInDuty = 113, AmountInDuty = 113, DutyPercent = 13, DutyNum = 13, PriceNoDuty = 100, AmountNoDuty = 100, SortV = 1, ExtendField5 = "0" });
            return bill;
        }

        /// <summary>Runs a button's work, answering "yes" to the message boxes it shows; none may be an error.</summary>
        static void Answering(Action work) =>
            Assert.All(Dialogs.Answering(work), shown => Assert.Contains(shown.Caption, new[] { "提示信息", "警告信息" }));

        /// <summary>Checks the bills' rows in the tab's list and clicks the button (its handler).</summary>
        internal static void Click(Form form, string handler, params GarvoDex_BillInfo[] bills)
        {
            const System.Reflection.BindingFlags own = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            var view = ((WHC.Pager.WinControl.WinGridView)form.GetType().GetField("winGridView1", own).GetValue(form)).gridView1;
            view.ClearSelection();
            for (int h = 0; h < view.RowCount; h++)
                if (bills.Any(b => b.ID == view.GetRowCellDisplayText(h, "ID"))) view.SelectRow(h);
            Assert.Equal(bills.Length, view.GetSelectedRows().Length);
            Answering(() => form.GetType().GetMethod(handler, own).Invoke(form, new object[] { null, EventArgs.Empty }));
        }

        [Fact]
        public void Exported_tab_writes_invoices_back_to_the_ERP_voids_and_restores_and_voided_tab_restores()
        {
            Scalar("insert into ERP_Bill (id,no,btypeid,total,dt,cmt,memo,kp) values ('9','XS-9','B1',113,'2024-05-09','','',0)");
            var written = Issued("XS-9");
            var voided = Issued("XS-" + Guid.NewGuid().ToString("N"));
            var source = Issued("XS-" + Guid.NewGuid().ToString("N"), 1);
            var merged = Issued("XS-" + Guid.NewGuid().ToString("N"), 2, "H," + source.ID);
            string store = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarvoDex_V2.mdb");
            if (!File.Exists(store)) File.WriteAllBytes(store, new byte[0]);
            if (!Portal.gc.GetTables()) Portal.gc.creatAccess();
            var exported = FrmBill03.Instance();
            Answering(exported.BindData);

            Click(exported, "toolStripButton6_Click", written);
            Assert.Equal("12345678|044001|2024-05-20|1", $"{Scalar("select invno from ERP_Bill where no='XS-9'")}|{Scalar("select invcode from ERP_Bill where no='XS-9'")}|{Scalar("select invdate from ERP_Bill where no='XS-9'")}|{Scalar("select invtype from ERP_Bill where no='XS-9'")}");

            Click(exported, "toolStripButton2_Click", voided, merged);
            Assert.Equal(new[] { 3, 3 }, new[] { voided, merged }.Select(b => BLLFactory<GarvoDex_Bill>.Instance.FindByID(b.ID).Status));
            Click(exported, "toolStripButton4_Click", written);
            var back = BLLFactory<GarvoDex_Bill>.Instance.FindByID(written.ID);
            Assert.Equal((0, "-"), (back.Status, back.Type));

            var voidedTab = FrmBill04.Instance();
            Answering(voidedTab.BindData);
            Click(voidedTab, "toolStripButton2_Click", voided, merged);
            Assert.Equal(0, BLLFactory<GarvoDex_Bill>.Instance.FindByID(voided.ID).Status);
            Assert.Equal((113m, 0), BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{voided.ID}'").Select(l => (l.AmountNoDuty, l.DutyPercent)).Single());
            Assert.Null(BLLFactory<GarvoDex_Bill>.Instance.FindByID(merged.ID));
            Assert.Empty(BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{merged.ID}'"));
            Assert.Equal((0, "-"), (BLLFactory<GarvoDex_Bill>.Instance.FindByID(source.ID).Status, BLLFactory<GarvoDex_Bill>.Instance.FindByID(source.ID).Type));
            Assert.Equal((113m, 0), BLLFactory<GarvoDex_BillRelation>.Instance.Find($" BillID='{source.ID}'").Select(l => (l.AmountNoDuty, l.DutyPercent)).Single());
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI;
using GarvoDex.BillingAssistant.UI.AccountBook;
using GarvoDex.BillingAssistant.UI.KpBill;
using GarvoDex.BillingAssistant.UI.Settings;
using WHC.Framework.ControlUtil;
using Xunit;

namespace GarvoDex.Tests
{
    /// <summary>Pending bills issued through the tax-control device (KpDevice.dll beside the program), the way 批量开票 sends them.</summary>
    [Collection("SqlServer")]
    public class DeviceTests : IDisposable
    {
        readonly AccountBookManage book = Portal.gc.AccounBook;
        readonly GlobalParameter saved;

        public DeviceTests()
        {
            string mdb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarvoDex_V2.mdb");
            if (!File.Exists(mdb)) File.WriteAllBytes(mdb, new byte[0]);
            saved = new PageGlobal().GetGlobalParameter();
        }

        public void Dispose()
        {
            Portal.gc.AccounBook = book;
            new PageGlobal().SaveGlobalParameter(saved);
        }

        static string NewId() => Guid.NewGuid().ToString("N");

        static GarvoDex_BillInfo Bill(string saleNo)
        {
            var bill = new GarvoDex_BillInfo { ID = NewId(), SaleNo = saleNo, Status = 0, Type = "0", CustomerName = "甲公司", CustomerDutyNo = "91110000X", CustomerInfo = "北京市 010-1", CustomerBank = "工商银行 6222", Payee = "张三", Reviewer = "李四" };
            BLLFactory<GarvoDex_Bill>.Instance.Insert(bill);
            foreach (var (num, price, skip) in new[] { (2m, 11.3m, "0"), (1m, 5m, "0"), (1m, 999m, "1") })
                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(new GarvoDex_BillRelationInfo { ID = NewId(), BillID = bill.ID, ProductCode = NewId(), ProductName = "螺丝", ProductSku = "M6", ProductUnit = "个", ProductDutyCode = "1080", ProductNum = num, PriceInDuty = price, AmountInDuty = num * price, DutyPercent = 13, SortV = 1, ExtendField4 = "", ExtendField5 = skip, ExtendField7 = "0" });
            return bill;
        }

        /// <summary>批量开票 of these bills as invoices of kind btype: 保存打印 and 下一张, all bills in one run on the window's task, which ends with 执行完毕.</summary>
        static void Issue(int btype, params GarvoDex_BillInfo[] bills)
        {
            var frm01 = new FrmBill01 { billtype = btype, Billlist = bills.Select(b => b.ID).ToList() };
            var frm06 = new FrmBill06(frm01, null);
            frm06.Show();
            frm06.Controls.Find("chkSaveAndPrint", true).OfType<CheckBox>().Single().Checked = true;
            var shown = Dialogs.Answering(((Button)frm06.Controls.Find("btnNext", true).Single()).PerformClick, until: s => s.Any(m => m.Text == "执行完毕"));
            frm06.Dispose();
            Assert.Equal(new[] { "执行完毕" }, shown.Select(m => m.Text));
            Assert.Empty(frm06.billInfoList);
        }

        [Fact]
        public void Pending_bills_are_issued_through_the_device_numbered_in_turn_typed_and_written_back_with_their_kind()
        {
            var page = new PageGlobal();
            var global = page.GetGlobalParameter();
            (global.SystemType, global.SystemVersion, global.CopyScrennType, global.FlagReWriteGJP) = ("航天税控盘版", "2.0", "1", "0");
            page.SaveGlobalParameter(global);
            Portal.gc.UserName = "admin";
            Portal.gc.AccounBook = new AccountBookManage { Version_Name = "自定义", ExtendField1 = "销售单", SQLF1_1 = "insert into DeviceWriteBack values ('{0}', '{4}')" };

            string no = "XS-" + NewId();
            var bills = new[] { Bill(no + "-1"), Bill(no + "-2") };
            Issue(0, bills);
            var issued = bills.Select(b => BLLFactory<GarvoDex_Bill>.Instance.FindByID(b.ID)).ToList();
            // 开票号码 (ExtendField6) is the number, counted per kind; 开票代码 (ExtendField7) the device's code for 普通发票.
            Assert.All(issued, b => Assert.Equal((2, "031001900104", false), (b.Status, b.ExtendField7, string.IsNullOrEmpty(b.ExtendField8))));
            Assert.Equal(long.Parse(issued[0].ExtendField6) + 1, long.Parse(issued[1].ExtendField6));

            var special = Bill(no + "-3");
            Issue(1, special);
            issued.Add(BLLFactory<GarvoDex_Bill>.Instance.FindByID(special.ID));
            Assert.Equal(new[] { "普通发票", "普通发票", "专用发票" }, issued.Select(b => b.Type));

            // 回写发票 on the exported tab sends each bill's kind to the ERP as invtype.
            ImportAndIssuedTests.Scalar("create table DeviceWriteBack (no varchar(60), invtype varchar(2))");
            if (!Portal.gc.GetTables()) Portal.gc.creatAccess();
            var exported = FrmBill03.Instance();
            Dialogs.Answering(exported.BindData);
            ImportAndIssuedTests.Click(exported, "toolStripButton6_Click", issued.ToArray());
            Assert.Equal(new[] { "0", "0", "1" }, issued.Select(b => ImportAndIssuedTests.Scalar($"select invtype from DeviceWriteBack where no='{b.SaleNo}'")));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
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
using GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager;
using GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager.KPapi;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using WHC.Framework.ControlUtil;
using Xunit;

namespace GarvoDex.Tests
{
    /// <summary>Tax-disk authorisation and issuing through the KYY cloud API, against its stand-in.</summary>
    [Collection("SqlServer")]
    public class KyyTests : IDisposable
    {
        readonly Process server;
        readonly string deviceKey;

        public KyyTests()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KyyServer.exe");
            string key = System.Configuration.ConfigurationManager.AppSettings["KYYAppKey"];
            server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" 14332 {key} {Process.GetCurrentProcess().Id}") { UseShellExecute = false });
            Thread.Sleep(1000);
            deviceKey = KYYRequest.TaxDiscGetKey("661234567890");
            DbHelper.exesql("delete from GarvoDex_TaxDiscImpower");
            DbHelper.exesql($"insert into GarvoDex_TaxDiscImpower (TaxDeviceSN,DeviceKey,UseDefault,CompanyName,CompanySaxNumber) values ('661234567890','{deviceKey}',1,'甲公司','91110000X')");
        }

        public void Dispose() => server.Kill();

        static byte[] Invoice(string buyer) => Encoding.UTF8.GetBytes("{\"BuyerName\":\"" + buyer + "\",\"Amount\":113.0,\"Tax\":13.0,\"Details\":[{\"ItemName\":\"螺丝\",\"Quantity\":1.0,\"UnitPrice\":113.0,\"Amount\":113.0,\"AmountTaxExcluded\":100.0,\"TaxRate\":0.13,\"Tax\":13.0}]}");

        static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        [Fact]
        public void A_tax_disk_gets_its_key_and_an_invoice_is_issued_and_numbered()
        {
            Assert.Equal(32, Convert.FromBase64String(deviceKey).Length);
            dynamic first = KYYRequest.KyyRequestApi(Invoice("乙公司"));
            dynamic second = KYYRequest.KyyRequestApi(Invoice("丙公司"));
            Assert.Equal((0, "00000001"), ((int)first.code, (string)first.Fphm));
            Assert.Equal((0, "00000002"), ((int)second.code, (string)second.Fphm));
            dynamic again = KYYRequest.KyyLXRequestApi((string)first.SeqNumber, 1);
            Assert.Equal("00000001", (string)again.Fphm);
            Assert.Equal(2, (int)KYYRequest.KyyLXRequestApi("no such serial", 1).code);
        }

        [Fact]
        public void A_checked_pending_bill_issued_through_the_KYY_button_gets_its_invoice_number_and_one_the_cloud_refuses_stays_pending()
        {
            Portal.gc.UserName = "admin";
            string mdb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarvoDex_V2.mdb");
            if (!File.Exists(mdb)) File.WriteAllBytes(mdb, new byte[0]);
            if (!Portal.gc.GetTables()) { Portal.gc.creatAccess(); Portal.gc.ALTERAccountBook(); }
            var form = FrmBill01.Instance();
            _ = form.Handle;
            var button = (ToolStripButton)Field(form, "toolStripButton18");
            button.Visible = true;
            List<(string Caption, string Text)> Issue(GarvoDex_BillInfo b, decimal amount)
            {
                BLLFactory<GarvoDex_Bill>.Instance.Insert(b);
                BLLFactory<GarvoDex_BillRelation>.Instance.Insert(new GarvoDex_BillRelationInfo { ID = b.ID, BillID = b.ID, ProductName = "螺丝", ProductUnit = "个", ProductDutyCode = "1090", ProductNum = 2, PriceInDuty = 113, AmountInDuty = amount, DutyPercent = 13, DutyNum = 26, PriceNoDuty = 100, AmountNoDuty = amount - 26, ExtendField5 = "0" });
                form.BindData();
                var v = form.winGridView1.gridView1;
                v.ClearSelection();
                v.SelectRow(Enumerable.Range(0, v.RowCount).Single(h => v.GetRowCellDisplayText(h, "ID") == b.ID));
                return Dialogs.Answering(button.PerformClick);
            }
            string id = Guid.NewGuid().ToString("N");
            Assert.Empty(Issue(new GarvoDex_BillInfo { ID = id, SaleNo = "XS-" + id, Status = 0, Type = "-", CustomerName = "乙公司", CustomerDutyNo = "91110000Y", ExtendField14 = "admin" }, 226));
            var bill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);
            Assert.Equal((2, "00000001", "044031900111", "普通发票"), (bill.Status, bill.ExtendField6, bill.ExtendField7, bill.Type));

            // 2 x 113 is not 200: the cloud refuses the invoice, the user is told why and the bill stays pending.
            string bad = Guid.NewGuid().ToString("N");
            Assert.Equal(new[] { ("错误信息", "单据[XS-" + bad + "]螺丝 数量×单价≠金额") }, Issue(new GarvoDex_BillInfo { ID = bad, SaleNo = "XS-" + bad, Status = 0, Type = "-", CustomerName = "乙公司", ExtendField14 = "admin" }, 200));
            Assert.Equal((0, ""), (BLLFactory<GarvoDex_Bill>.Instance.FindByID(bad).Status, BLLFactory<GarvoDex_Bill>.Instance.FindByID(bad).ExtendField6 ?? ""));
        }

        [Fact]
        public void Tax_disks_added_in_the_tax_disk_forms_get_their_key_and_setting_a_default_leaves_one()
        {
            using (var form = new TaxDishForm())
            {
                form.Show();
                var view = ((WHC.Pager.WinControl.WinGridView)Field(form, "TaxDiscGridView")).gridView1;
                // Clicks a button of the form; the dialog it opens is filled and sent with its own button, message boxes are answered.
                List<(string Caption, string Text)> Dialog(string button, Action<Form> fill, string send) =>
                    Dialogs.Answering(((Button)Field(form, button)).PerformClick, f =>
                    {
                        if (!(f is FrmAddTax || f is FrmUpdateDefault)) return DialogResult.OK;
                        fill(f);
                        f.BeginInvoke((Action)((Button)Field(f, send)).PerformClick);
                        return DialogResult.None;
                    });
                Dialog("添加税盘", f => ((TextBox)Field(f, "txtTaxDeviceSN")).Text = "661234567891", "鉴权添加");
                Assert.Equal(2, view.RowCount);
                view.FocusedRowHandle = Enumerable.Range(0, 2).Single(h => view.GetRowCellDisplayText(h, "税盘SN") == "661234567891");
                Assert.Equal(new[] { ("默认使用税盘设置", "默认使用税盘设置"), ("提示", "默认使用的税盘设置成功！") }, Dialog("设置默认", f => { ((TextBox)Field(f, "CompanyNametb")).Text = "丁公司"; ((TextBox)Field(f, "CompanySaxNumbertb")).Text = "91440000D"; }, "button1"));
            }
            var disks = DbHelper.GetData("select TaxDeviceSN, DeviceKey, UseDefault from GarvoDex_TaxDiscImpower order by TaxDeviceSN").Rows.Cast<System.Data.DataRow>().ToList();
            Assert.Equal(new[] { ("661234567890", "0"), ("661234567891", "1") }, disks.Select(r => ((string)r[0], r[2].ToString())));
            Assert.Equal(KYYRequest.TaxDiscGetKey("661234567891"), (string)disks[1][1]);
            Assert.Equal(0, (int)KYYRequest.CheckDefaultSaxPan().code);
            Assert.Equal(("661234567891", "丁公司", "91440000D"), (KYYRequest.TaxDeviceSN, KYYRequest.CompanyName, KYYRequest.CompanySaxNumber));
        }
    }
}

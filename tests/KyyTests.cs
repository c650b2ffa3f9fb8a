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

        [Fact]
        public void A_tax_disk_gets_its_key_and_an_invoice_is_issued_and_numbered()
        {
            Assert.Equal(32, Convert.FromBase64String(deviceKey).Length);
            dynamic first = KYYRequest.KyyRequestApi(Encoding.UTF8.GetBytes("{\"Buyer\":\"乙公司\"}"));
            dynamic second = KYYRequest.KyyRequestApi(Encoding.UTF8.GetBytes("{\"Buyer\":\"丙公司\"}"));
            Assert.Equal((0, "00000001"), ((int)first.code, (string)first.Fphm));
            Assert.Equal((0, "00000002"), ((int)second.code, (string)second.Fphm));
            dynamic again = KYYRequest.KyyLXRequestApi((string)first.SeqNumber, 1);
            Assert.Equal("00000001", (string)again.Fphm);
            Assert.Equal(2, (int)KYYRequest.KyyLXRequestApi("no such serial", 1).code);
        }

        [Fact]
        public void A_checked_pending_bill_issued_through_the_KYY_button_gets_its_invoice_number()
        {
            Portal.gc.UserName = "admin";
            string mdb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GarvoDex_V2.mdb");
            if (!File.Exists(mdb)) File.WriteAllBytes(mdb, new byte[0]);
            if (!Portal.gc.GetTables()) { Portal.gc.creatAccess(); Portal.gc.ALTERAccountBook(); }
            string id = Guid.NewGuid().ToString("N");
            BLLFactory<GarvoDex_Bill>.Instance.Insert(new GarvoDex_BillInfo { ID = id, SaleNo = "XS-" + id, Status = 0, Type = "-", CustomerName = "乙公司", CustomerDutyNo = "91110000Y", ExtendField14 = "admin" });
            BLLFactory<GarvoDex_BillRelation>.Instance.Insert(new GarvoDex_BillRelationInfo { ID = id, BillID = id, ProductName = "螺丝", ProductUnit = "个", ProductDutyCode = "1090", ProductNum = 2, PriceInDuty = 113, AmountInDuty = 226, DutyPercent = 13, DutyNum = 26, PriceNoDuty = 100, AmountNoDuty = 200, ExtendField5 = "0" });
            var form = FrmBill01.Instance();
            _ = form.Handle;
            form.BindData();
            var v = form.winGridView1.gridView1;
            v.ClearSelection();
            v.SelectRow(Enumerable.Range(0, v.RowCount).Single(h => v.GetRowCellDisplayText(h, "ID") == id));
            var button = (ToolStripButton)typeof(FrmBill01).GetField("toolStripButton18", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            button.Visible = true;
            var said = new List<string>();
            bool stop = false;
            var answerer = new Thread(() =>
            {
                for (; !stop; Thread.Sleep(100))
                    try
                    {
                        foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.Visible && !f.Disposing).ToArray())
                            f.BeginInvoke((Action)(() => { if (f.Visible) { said.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f)); f.Close(); } }));
                    }
                    catch (InvalidOperationException) { }
            }) { IsBackground = true };
            answerer.Start();
            button.PerformClick();
            stop = true;
            answerer.Join();
            Assert.Empty(said);
            var bill = BLLFactory<GarvoDex_Bill>.Instance.FindByID(id);
            Assert.Equal((2, "00000001", "044031900111", "普通发票"), (bill.Status, bill.ExtendField6, bill.ExtendField7, bill.Type));
        }
    }
}

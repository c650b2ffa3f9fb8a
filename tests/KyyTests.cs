using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager.KPapi;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using Xunit;

namespace GarvoDex.Tests
{
    /// <summary>Tax-disk authorisation and issuing through the KYY cloud API, against its stand-in.</summary>
    [Collection("SqlServer")]
    public class KyyTests
    {
        [Fact]
        public void A_tax_disk_gets_its_key_and_an_invoice_is_issued_and_numbered()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KyyServer.exe");
            string key = System.Configuration.ConfigurationManager.AppSettings["KYYAppKey"];
            var server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" 14332 {key} {Process.GetCurrentProcess().Id}") { UseShellExecute = false });
            try
            {
                System.Threading.Thread.Sleep(1000);
                string deviceKey = KYYRequest.TaxDiscGetKey("661234567890");
                Assert.Equal(32, Convert.FromBase64String(deviceKey).Length);
                DbHelper.exesql("delete from GarvoDex_TaxDiscImpower");
                DbHelper.exesql($"insert into GarvoDex_TaxDiscImpower (TaxDeviceSN,DeviceKey,UseDefault,CompanyName,CompanySaxNumber) values ('661234567890','{deviceKey}',1,'甲公司','91110000X')");

                dynamic first = KYYRequest.KyyRequestApi(Encoding.UTF8.GetBytes("{\"Buyer\":\"乙公司\"}"));
                dynamic second = KYYRequest.KyyRequestApi(Encoding.UTF8.GetBytes("{\"Buyer\":\"丙公司\"}"));
                Assert.Equal((0, "00000001"), ((int)first.code, (string)first.Fphm));
                Assert.Equal((0, "00000002"), ((int)second.code, (string)second.Fphm));
                dynamic again = KYYRequest.KyyLXRequestApi((string)first.SeqNumber, 1);
                Assert.Equal("00000001", (string)again.Fphm);
                Assert.Equal(2, (int)KYYRequest.KyyLXRequestApi("no such serial", 1).code);
            }
            finally
            {
                server.Kill();
            }
        }
    }
}

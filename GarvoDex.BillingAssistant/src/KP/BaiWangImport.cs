using System.Collections.Generic;
using System.Linq;

namespace GarvoDex.KP
{
    public enum InvoiceStatusType
    {
        KPCG_ZZSPTFP = 1,
        KPCG_ZZSZYFP = 2,
        KPCG_ZZSDZFP = 3
    }

    /// <summary>A line of My发票 as the 百旺 import takes it (all values as text).</summary>
    public class My销货清单List
    {
        public string 项目名称 { get; set; }
        public string 规格 { get; set; }
        public string 单位 { get; set; }
        public string 数量 { get; set; }
        public string 含税单价 { get; set; }
        public string 含税金额 { get; set; }
        public string 不含税单价 { get; set; }
        public string 不含税金额 { get; set; }
        public string 税率 { get; set; }
        public string 税额 { get; set; }
        public string 免税 { get; set; }
        public string 税收编码 { get; set; }
    }

    public class My发票
    {
        public string 客户名称 { get; set; }
        public string 客户纳税人识别号 { get; set; }
        public string 客户地址 { get; set; }
        public string 客户电话 { get; set; }
        public string 客户开户行 { get; set; }
        public string 客户银行账号 { get; set; }
        public string 收款人 { get; set; }
        public string 复核人 { get; set; }
        public string 备注 { get; set; }
        public List<My销货清单List> 发票List { get; set; } = new List<My销货清单List>();

        static decimal Num(string s) => decimal.TryParse(s, out var d) ? d : 0m;

        /// <summary>
        /// Hands the invoice to the tax-control device (print: 1 prints it) and answers
        /// "传送完毕|code|number|date", or the reason it was not issued.
        /// </summary>
        public static string 导入(My发票 fp, int print, IDelay delay)
        {
            IControl device = GarvoDex.BillingAssistant.UI.KpBill.FrmBill01.GetControl();
            if (device == null) return "未找到税控设备";
            var t = new InvTitle
            {
                BuyerName = fp.客户名称, BuyerTaxNo = fp.客户纳税人识别号, BuyerAddressTel = (fp.客户地址 == fp.客户电话 ? fp.客户地址 : fp.客户地址 + " " + fp.客户电话),
                BuyerBankAccount = (fp.客户开户行 == fp.客户银行账号 ? fp.客户开户行 : fp.客户开户行 + " " + fp.客户银行账号), Remark = fp.备注, Payee = fp.收款人, Reviewer = fp.复核人
            };
            var lines = fp.发票List.Select(l => new InvDetail
            {
                Name = l.项目名称, Spec = l.规格, Unit = l.单位, TaxCode = l.税收编码, Quantity = Num(l.数量), Price = Num(l.含税单价), Amount = Num(l.含税金额),
                TaxRate = Num(l.税率), Tax = Num(l.税额), TaxFree = l.免税 == "免税"
            }).ToList();
            device.InitTaxCtrl();
            if (!device.PrepareInput(1, t, lines)) return "发票录入预备未成功";
            device.InputInvoice(t, lines);
            delay?.Delay(100);
            if (string.IsNullOrEmpty(t.InvoiceNo)) return "开票失败";
            if (print == 1) device.PrintInvoice(t);
            return "传送完毕|" + t.InvoiceCode + "|" + t.InvoiceNo + "|" + t.InvoiceDate;
        }
    }
}

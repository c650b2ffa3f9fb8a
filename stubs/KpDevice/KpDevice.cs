// Stand-in for the tax-control invoicing device (not served here): checks an invoice, numbers it per kind (counter kept in KpDevice.dat beside it) and prints it to KpDevice.print.txt.
using System;
using System.Collections.Generic;
using System.IO;
using GarvoDex.KP;

namespace KpDevice
{
    public class TaxDevice : IControl
    {
        static readonly string[] Codes = { "031001900104", "3100194130", "031001900411" };
        static readonly string Dir = Path.GetDirectoryName(typeof(TaxDevice).Assembly.Location);
        string counterFile, printFile;

        public void InitTaxCtrl()
        {
            counterFile = Path.Combine(Dir, "KpDevice.dat");
            printFile = Path.Combine(Dir, "KpDevice.print.txt");
        }

        static string Check(InvTitle t, List<InvDetail> lines)
        {
            if (t == null || string.IsNullOrWhiteSpace(t.BuyerName)) return "购方名称为空";
            if (t.Category < 0 || t.Category > 2) return "票种不正确";
            if (t.Category == 1 && string.IsNullOrWhiteSpace(t.BuyerTaxNo)) return "专用发票须有购方税号";
            if (lines == null || lines.Count == 0) return "没有商品行";
            foreach (var d in lines)
            {
                if (string.IsNullOrWhiteSpace(d.Name)) return "商品名称为空";
                if (d.Quantity != 0 && Math.Abs(d.Quantity * d.Price - d.Amount) > 0.01m) return d.Name + " 数量×单价≠金额";
                decimal tax = d.TaxFree ? 0 : d.Amount - d.Amount / (1 + d.TaxRate);
                if (d.TaxRate < 0 || d.TaxRate >= 1 || Math.Abs(tax - d.Tax) > 0.01m) return d.Name + " 税额不符";
            }
            return null;
        }

        public bool PrepareInput(int index, InvTitle title, List<InvDetail> details) => counterFile != null && index > 0 && Check(title, details) == null;

        // Refused input leaves the title without a number; the caller reports the failure.
        public void InputInvoice(InvTitle title, List<InvDetail> details)
        {
            if (counterFile == null || Check(title, details) != null) return;
            using (var f = new FileStream(counterFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
            {
                var counts = new long[3];
                var text = new StreamReader(f).ReadToEnd().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < text.Length && i < 3; i++) counts[i] = long.Parse(text[i]);
                long no = ++counts[title.Category];
                f.SetLength(0);
                var w = new StreamWriter(f);
                w.Write(string.Join(",", counts));
                w.Flush();
                title.InvoiceCode = Codes[title.Category];
                title.InvoiceNo = no.ToString("D8");
                title.InvoiceDate = DateTime.Now.ToString("yyyy-MM-dd");
            }
        }

        public void PrintInvoice(InvTitle title)
        {
            if (string.IsNullOrEmpty(title?.InvoiceNo)) return;
            File.AppendAllText(printFile, string.Join("\t", title.InvoiceCode, title.InvoiceNo, title.InvoiceDate, title.BuyerName, title.BuyerTaxNo) + Environment.NewLine);
        }
    }
}

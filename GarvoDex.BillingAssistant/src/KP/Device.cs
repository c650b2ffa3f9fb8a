using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace GarvoDex.KP
{
    /// <summary>Lets a long-running invoicing step wait while the window keeps pumping messages (FrmBill01 implements it).</summary>
    public interface IDelay
    {
        void Delay(int milliSecond);
    }

    /// <summary>
    /// The tax-control invoicing device. InitTaxCtrl opens it, PrepareInput checks that invoice
    /// number <c>index</c> of a run can be taken, InputInvoice issues it and writes the code, number
    /// and date it was given back into the title, PrintInvoice prints the issued invoice.
    /// </summary>
    public interface IControl
    {
        void InitTaxCtrl();
        bool PrepareInput(int index, InvTitle title, List<InvDetail> details);
        void InputInvoice(InvTitle title, List<InvDetail> details);
        void PrintInvoice(InvTitle title);
    }

    /// <summary>Invoice header handed to the device; Category: 0 普票, 1 专票, 2 电票.</summary>
    public class InvTitle
    {
        public int Category { get; set; }
        public string BuyerName { get; set; }
        public string BuyerTaxNo { get; set; }
        public string BuyerAddressTel { get; set; }
        public string BuyerBankAccount { get; set; }
        public string Remark { get; set; }
        public string Payee { get; set; }
        public string Reviewer { get; set; }
        public string InvoiceCode { get; set; }
        public string InvoiceNo { get; set; }
        public string InvoiceDate { get; set; }
    }

    /// <summary>Invoice line; Price and Amount include tax, TaxRate is a fraction (0.13).</summary>
    public class InvDetail
    {
        public string Name { get; set; }
        public string Spec { get; set; }
        public string Unit { get; set; }
        public string TaxCode { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal Amount { get; set; }
        public decimal TaxRate { get; set; }
        public decimal Tax { get; set; }
        public bool TaxFree { get; set; }
    }

    public static class RunnerParam
    {
        /// <summary>The program folder with a trailing separator.</summary>
        public static string AppRoot => AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
    }
}

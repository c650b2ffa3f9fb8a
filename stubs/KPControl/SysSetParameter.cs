// Stand-in for KPControl.SysSetParameter (not served here): click points (<name>_X/_Y) and text areas (<name>_X1/_Y1/_X2/_Y2) of the invoicing clients, read and written by reflection; the names match PosParm.mdb's PosParinfo.name.
namespace KPControl.SysSetParameter
{
    /// <summary>航天 (Aisino) client.</summary>
    public class AisinoParameter
    {
        public int Import_X { get; set; }
        public int Import_Y { get; set; }
        public int Confirm_X { get; set; }
        public int Confirm_Y { get; set; }
        public int Print_X { get; set; }
        public int Print_Y { get; set; }
        public int QDLoadIn_X { get; set; }
        public int QDLoadIn_Y { get; set; }
        public int ExcelLoad_X { get; set; }
        public int ExcelLoad_Y { get; set; }
        public int QDComplate_X { get; set; }
        public int QDComplate_Y { get; set; }
        public int LoadXml_X { get; set; }
        public int LoadXml_Y { get; set; }
        public int InvoiceCode_X1 { get; set; }
        public int InvoiceCode_Y1 { get; set; }
        public int InvoiceCode_X2 { get; set; }
        public int InvoiceCode_Y2 { get; set; }
        public int InvoiceNo_X1 { get; set; }
        public int InvoiceNo_Y1 { get; set; }
        public int InvoiceNo_X2 { get; set; }
        public int InvoiceNo_Y2 { get; set; }
    }

    /// <summary>百旺 client (names start with BW) and the tax UKey client (names start with UK); saved separately by that prefix.</summary>
    public class BaiWangParameter
    {
        public int BWImport_X { get; set; }
        public int BWImport_Y { get; set; }
        public int BWConfirm_X { get; set; }
        public int BWConfirm_Y { get; set; }
        public int BWPrint_X { get; set; }
        public int BWPrint_Y { get; set; }
        public int BWInvoiceCode_X1 { get; set; }
        public int BWInvoiceCode_Y1 { get; set; }
        public int BWInvoiceCode_X2 { get; set; }
        public int BWInvoiceCode_Y2 { get; set; }
        public int BWInvoiceNo_X1 { get; set; }
        public int BWInvoiceNo_Y1 { get; set; }
        public int BWInvoiceNo_X2 { get; set; }
        public int BWInvoiceNo_Y2 { get; set; }
        public int UKImport_X { get; set; }
        public int UKImport_Y { get; set; }
        public int UKConfirm_X { get; set; }
        public int UKConfirm_Y { get; set; }
        public int UKPrint_X { get; set; }
        public int UKPrint_Y { get; set; }
        public int UKInvoiceCode_X1 { get; set; }
        public int UKInvoiceCode_Y1 { get; set; }
        public int UKInvoiceCode_X2 { get; set; }
        public int UKInvoiceCode_Y2 { get; set; }
        public int UKInvoiceNo_X1 { get; set; }
        public int UKInvoiceNo_Y1 { get; set; }
        public int UKInvoiceNo_X2 { get; set; }
        public int UKInvoiceNo_Y2 { get; set; }
    }
}

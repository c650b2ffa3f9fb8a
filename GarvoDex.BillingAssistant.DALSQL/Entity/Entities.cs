using System;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.Entity
{
    // Text fields start as empty text, as the DAL reads NULL back, so that a new record and one read from its table agree
    // (the import copies product fields into bill lines, and the report groups on them).
    /// <summary>A bill (table GarvoDex_Bill).</summary>
    public class GarvoDex_BillInfo : BaseEntity
    {
        public string ID { get; set; } = "";
        public string SaleNo { get; set; } = "";
        public int Status { get; set; }
        public string Type { get; set; } = "";
        public string BtypeId { get; set; } = "";
        public string CustomerName { get; set; } = "";
        public string CustomerDutyNo { get; set; } = "";
        public string CustomerInfo { get; set; } = "";
        public string CustomerTelephone { get; set; } = "";
        public string CustomerBankName { get; set; } = "";
        public string CustomerBank { get; set; } = "";
        public string Payee { get; set; } = "";
        public string Reviewer { get; set; } = "";
        public DateTime CreateTime { get; set; } = DateTime.Now;
        public string ExtendField1 { get; set; } = "";
        public string ExtendField2 { get; set; } = "";
        public string ExtendField3 { get; set; } = "";
        public string ExtendField4 { get; set; } = "";
        public string ExtendField5 { get; set; } = "";
        public string ExtendField6 { get; set; } = "";
        public string ExtendField7 { get; set; } = "";
        public string ExtendField8 { get; set; } = "";
        public string ExtendField9 { get; set; } = "";
        public string ExtendField10 { get; set; } = "";
        public string ExtendField11 { get; set; } = "";
        public string ExtendField12 { get; set; } = "";
        public string ExtendField13 { get; set; } = "";
        public string ExtendField14 { get; set; } = "";
    }

    /// <summary>A bill line (table GarvoDex_BillRelation).</summary>
    public class GarvoDex_BillRelationInfo : BaseEntity
    {
        public string ID { get; set; } = "";
        public string PtypeId { get; set; } = "";
        public string BillID { get; set; } = "";
        public string ProductCode { get; set; } = "";
        public string ProductName { get; set; } = "";
        public string ProductSku { get; set; } = "";
        public string ProductUnit { get; set; } = "";
        public decimal ProductNum { get; set; }
        public decimal PriceNoDuty { get; set; }
        public decimal AmountNoDuty { get; set; }
        public decimal PriceInDuty { get; set; }
        public int DutyPercent { get; set; }
        public decimal DutyNum { get; set; }
        public decimal AmountInDuty { get; set; }
        public string ProductDutyCode { get; set; } = "";
        public DateTime CreateTime { get; set; } = DateTime.Now;
        public int SortV { get; set; }
        public string ExtendField1 { get; set; } = "";
        public string ExtendField2 { get; set; } = "";
        public string ExtendField3 { get; set; } = "";
        public string ExtendField4 { get; set; } = "";
        public string ExtendField5 { get; set; } = "";
        public string ExtendField6 { get; set; } = "";
        public string ExtendField7 { get; set; } = "";
        public string ExtendField8 { get; set; } = "";
        public string ExtendField9 { get; set; } = "";
        public string ExtendField10 { get; set; } = "";
        /// <summary>Quantity taken into a split (not stored).</summary>
        public decimal SplitProductNum { get; set; }
        /// <summary>Extra WHERE text of the statistics query, with {0} for the bill date and {1} for the issue time column (not stored).</summary>
        public string sqlcondition { get; set; }
    }

    /// <summary>A line in the split editor, with its group.</summary>
    public class SplitBillRelationInfo : GarvoDex_BillRelationInfo
    {
        public Guid GroupID { get; set; }
        public string GroupName { get; set; }
        public int SplitNum { get; set; }
        public string Data1 { get; set; }
        public string Data2 { get; set; }
        public string Data3 { get; set; }
        public string CurrentLoginUserId { get; set; }
    }

    /// <summary>A customer (table GarvoDex_Customer).</summary>
    public class GarvoDex_CustomerInfo : BaseEntity
    {
        public string ID { get; set; } = "";
        public string TypeId { get; set; } = "";
        public string Code { get; set; } = "";
        public string Name { get; set; } = "";
        public string SimpleN { get; set; } = "";
        public string DutyNo { get; set; } = "";
        public string Address { get; set; } = "";
        public string Telephone { get; set; } = "";
        public string BankName { get; set; } = "";
        public string BankAccount { get; set; } = "";
        public DateTime CreateTime { get; set; } = DateTime.Now;
        public string ExtendField1 { get; set; } = "";
        public string ExtendField2 { get; set; } = "";
        public string ExtendField3 { get; set; } = "";
        public string ExtendField4 { get; set; } = "";
        public string ExtendField5 { get; set; } = "";
        public string ExtendField6 { get; set; } = "";
        public string ExtendField7 { get; set; } = "";
        public string ExtendField8 { get; set; } = "";
        public string ExtendField9 { get; set; } = "";
        public string ExtendField10 { get; set; } = "";
        public int Rec { get; set; }
    }

    /// <summary>A product (table GarvoDex_Product).</summary>
    public class GarvoDex_ProductInfo : BaseEntity
    {
        public string ID { get; set; } = "";
        public string TypeId { get; set; } = "";
        public string Code { get; set; } = "";
        public string Name { get; set; } = "";
        public string SimpleN { get; set; } = "";
        public string DutyCode { get; set; } = "";
        public string Sku { get; set; } = "";
        public string Unit { get; set; } = "";
        public DateTime CreateTime { get; set; } = DateTime.Now;
        public string ExtendField1 { get; set; } = "";
        public string ExtendField2 { get; set; } = "";
        public string ExtendField3 { get; set; } = "";
        public string ExtendField4 { get; set; } = "";
        public string ExtendField5 { get; set; } = "";
        public string ExtendField6 { get; set; } = "";
        public string ExtendField7 { get; set; } = "";
        public string ExtendField8 { get; set; } = "";
        public string ExtendField9 { get; set; } = "";
        public string ExtendField10 { get; set; } = "";
        public int Rec { get; set; }
    }

    /// <summary>Issued quantities and amounts of one product (GarvoDex_BillRelation.GetBillRelationInfo).</summary>
    public class BillRelationStatisticsInfo
    {
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string ExtendField1 { get; set; }
        public string ProductUnit { get; set; }
        public string ProductSku { get; set; }
        public string ExtendField4 { get; set; }
        public decimal SumProductNum { get; set; }
        public decimal AvgPriceInDuty { get; set; }
        public decimal SumAmountInDuty { get; set; }
        public decimal SumDutyNum { get; set; }
        public string ExtendField3 { get; set; }
        public string ExtendField5 { get; set; }
        public string ExtendField7 { get; set; }
        public string ExtendField8 { get; set; }
    }

    /// <summary>One issued bill line of a product with its bill (GarvoDex_Bill.GetBillInfo).</summary>
    public class BillStatisticsInfo
    {
        public string SaleNo { get; set; }
        public string Type { get; set; }
        public string CustomerName { get; set; }
        public string ExtendField1 { get; set; }
        public string ExtendField2 { get; set; }
        public string ExtendField3 { get; set; }
        public string ExtendField6 { get; set; }
        public string ExtendField7 { get; set; }
        public string ExtendField11 { get; set; }
        public string ExtendField12 { get; set; }
        public string ExtendField14 { get; set; }
        public string ProductName { get; set; }
        public string ProductSku { get; set; }
        public string ProductUnit { get; set; }
        public decimal ProductNum { get; set; }
        public decimal PriceInDuty { get; set; }
        public decimal AmountNoDuty { get; set; }
        public int DutyPercent { get; set; }
        public decimal AmountInDuty { get; set; }
        public string DetailExtendField5 { get; set; }
        public string DetailExtendField7 { get; set; }
        public string DetailExtendField8 { get; set; }
    }
}

using System;

namespace GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager.KPapi
{
    /// <summary>
    /// One invoice line, marked serializable. The tax-included and tax-excluded price and amount
    /// are kept as separate fields and nothing here relates them. The three discount fields are
    /// nullable, so a line without a discount can be told apart from a zero discount. All other
    /// amounts default to zero. Catalog and policy fields are plain strings.
    /// </summary>
    [Serializable]
    public class InvoiceDetailDto
    {
        /// <summary>
        /// 商品名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 单价（含税）
        /// </summary>
        public decimal UnitPrice { get; set; }
        /// <summary>
        /// 单价（不含税）
        /// </summary>
        public decimal UnitPriceTaxExcluded { get; set; }
        /// <summary>
        /// 金额（含税）
        /// </summary>
        public decimal Amount { get; set; }
        /// <summary>
        /// 金额（不含税）
        /// </summary>
        public decimal AmountTaxExcluded { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Quantity { get; set; }
        /// <summary>
        /// 税率
        /// </summary>
        public decimal TaxRate { get; set; }
        /// <summary>
        /// 税额
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 规格型号
        /// </summary>
        public string Specifications { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 折扣金额（不含税）
        /// </summary>
        public decimal? DiscountAmountTaxExcluded { get; set; }
        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal? DiscountAmount { get; set; }
        /// <summary>
        /// 折扣额
        /// </summary>
        public decimal? DiscountTax { get; set; }

        /// <summary>
        /// 不含税金额
        /// </summary>
        public decimal TaxExcludingAmount { get; set; }
        /// <summary>
        /// 商品目录名称
        /// </summary>
        public string CatalogName { get; set; }
        /// <summary>
        /// 商品目录编码
        /// </summary>
        public string CatalogCode { get; set; }
        /// <summary>
        /// 是否享受优惠政策
        /// </summary>
        public string HasPreferentialPolicy { get; set; }
        /// <summary>
        /// 优惠政策类型
        /// </summary>
        public string PreferentialPolicy { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        public string TaxFreeType { get; set; }
    }
}

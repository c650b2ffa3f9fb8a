using System.ComponentModel;

namespace GarvoDex.BillingAssistant.UI.Settings
{
    /// <summary>The seller (this company) as printed on its invoices; edited on the 销售方信息 page.</summary>
    public class DataCustomerInfo
    {
        [DisplayName("纳税人识别号"), DefaultValue("")]
        public string TaxCode { get; set; }
        [DisplayName("销售方名称"), DefaultValue("")]
        public string CustomerName { get; set; }
        [DisplayName("地址电话"), DefaultValue("")]
        public string AddressTel { get; set; }
        [DisplayName("开户行及账号"), DefaultValue("")]
        public string BankNameAccount { get; set; }
        [DisplayName("成品油企业"), Description("1：是；0：否"), DefaultValue("0")]
        public string IsCPYEnterprise { get; set; }
    }
}

/*
 * A plain data holder carrying one product name string.
 */
namespace GarvoDex.BillingAssistant.UI.KpBill
{
    /// <summary>
    /// 模版开票选择关系发票详情
    /// </summary>
   public  class TempBillRelationInfo
    {
       /// <summary>
       /// Unvalidated, so it may hold null or empty.
       /// </summary>
       public string ProductName { get; set; }
    }
}

using DevExpress.XtraEditors;

namespace GarvoDex.BillingAssistant.UI.AccountBook
{
    /// <summary>An AccountBook / T_Version template column and the memo editor that shows it.</summary>
    public class Billrelation
    {
        public string SQLKey { get; set; }
        public MemoEdit SQLMemoEdit { get; set; }
    }
}

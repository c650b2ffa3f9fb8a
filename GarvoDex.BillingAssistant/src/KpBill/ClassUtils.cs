namespace GarvoDex.BillingAssistant.UI.KpBill
{
    // Property-wise object copy used by FrmBill01's splits (the copy of Other.TypeHelper.TransExpV2).
    public static class ClassUtils
    {
        public static TOut Mapper<TIn, TOut>(TIn tIn) => Other.TypeHelper.TransExpV2<TIn, TOut>.Trans(tIn);
    }
}

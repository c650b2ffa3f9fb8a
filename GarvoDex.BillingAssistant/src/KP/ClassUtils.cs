using GarvoDex.BillingAssistant.UI.Other;

namespace GarvoDex.KP
{
    public static class ClassUtils
    {
        /// <summary>A new TOut with every writable property copied from the same-named property of source.</summary>
        public static TOut Mapper<TIn, TOut>(TIn source) => TypeHelper.TransExpV2<TIn, TOut>.Trans(source);
    }
}

using System.Collections.Generic;
using System.Globalization;
using GarvoDex.BillingAssistant.Entity;

namespace GarvoDex.BillingAssistant.UI.KpBill
{
    public static class Common
    {
        /// <summary>A setting's number as an int ("13", " 8 ", "13.0"); blank or not a number gives 0.</summary>
        public static int convert(string value) =>
            decimal.TryParse((value ?? "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? (int)d : 0;
    }

    /// <summary>Bill lines are the same when they have the same ProductName.</summary>
    public class GarvoDex_BillRelationInfotNoComparer : IEqualityComparer<GarvoDex_BillRelationInfo>
    {
        public bool Equals(GarvoDex_BillRelationInfo x, GarvoDex_BillRelationInfo y) => x?.ProductName == y?.ProductName;
        public int GetHashCode(GarvoDex_BillRelationInfo obj) => (obj.ProductName ?? "").GetHashCode();
    }
}

using System.Collections.Generic;
using System.Linq;
using GarvoDex.BillingAssistant.BLL;
using GarvoDex.BillingAssistant.Entity;
using WHC.Framework.ControlUtil;

namespace GarvoDex.BillingAssistant.UI.Other
{
    /// <summary>
    /// Follows the source tags in ExtendField4 ("H,id1,id2" merged, "C,id" split, "F,id" apportioned,
    /// "S,id" lines deleted) between a bill and the bills made from it.
    /// </summary>
    public class KptSearchIDUntil
    {
        static string[] Sources(GarvoDex_BillInfo b) =>
            string.IsNullOrEmpty(b.ExtendField4) || b.ExtendField4.Length < 3 ? new string[0] : b.ExtendField4.Substring(2).Split(',');

        /// <summary>The bill numbered saleNo and every bill made from it, in any number of steps, that have the given status.</summary>
        public List<GarvoDex_BillInfo> getRelateIDBySaleNo(string saleNo, int status)
        {
            var result = new List<GarvoDex_BillInfo>();
            var bll = BLLFactory<GarvoDex_Bill>.Instance;
            var start = bll.FindBySaleNo(saleNo);
            if (start == null) return result;
            var derived = bll.Find(" ExtendField4<>''");
            var seen = new HashSet<string> { start.ID };
            var queue = new Queue<GarvoDex_BillInfo>();
            queue.Enqueue(start);
            while (queue.Count > 0)
            {
                var b = queue.Dequeue();
                if (b.Status == status) result.Add(b);
                foreach (var d in derived.Where(x => Sources(x).Contains(b.ID) && seen.Add(x.ID)))
                    queue.Enqueue(d);
            }
            return result;
        }

        /// <summary>The bill numbered saleNo and all bills it was made from; the original (imported) ones have an empty ExtendField4.</summary>
        public List<GarvoDex_BillInfo> getRelateIDBySaleNoForFront(string saleNo)
        {
            var result = new List<GarvoDex_BillInfo>();
            var bll = BLLFactory<GarvoDex_Bill>.Instance;
            var seen = new HashSet<string>();
            var queue = new Queue<GarvoDex_BillInfo>();
            var start = bll.FindBySaleNo(saleNo);
            if (start != null) queue.Enqueue(start);
            while (queue.Count > 0)
            {
                var b = queue.Dequeue();
                if (!seen.Add(b.ID)) continue;
                result.Add(b);
                foreach (var id in Sources(b))
                {
                    var s = bll.FindByID(id);
                    if (s != null) queue.Enqueue(s);
                }
            }
            return result;
        }
    }
}

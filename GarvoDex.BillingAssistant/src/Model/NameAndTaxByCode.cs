/*
 * Plain data holder with code, kpName, systype and kpCode strings and no behavior.
 */
using Microsoft.CSharp;

namespace GarvoDex.BillingAssistant.UI.Model
{
    public class NameAndTaxByCode
    {
        public string code
        {
            get;
            set;
        }

        public string kpName
        {
            get;
            set;
        }

        public string systype
        {
            get;
            set;
        }

        public string kpCode
        {
            get;
            set;
        }
    }
}

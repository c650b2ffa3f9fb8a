/*
 * Plain data holder for a code and name. name_length is a separate int that nothing here keeps in
 * step with name.
 */
using Microsoft.CSharp;

namespace GarvoDex.BillingAssistant.UI.Model
{
    public class PrefixQueryData
    {
        public string code
        {
            get;
            set;
        }

        public string name
        {
            get;
            set;
        }

        public int name_length
        {
            get;
            set;
        }
    }
}

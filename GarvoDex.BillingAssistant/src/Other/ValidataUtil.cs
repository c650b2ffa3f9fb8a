using Microsoft.CSharp;

namespace GarvoDex.BillingAssistant.UI.Other
{
    public class ValidataUtil
    {
        /// <summary>
        /// Returns true for a null or zero-length string; a string of only whitespace counts as not
        /// empty.
        /// </summary>
        public static bool isEmpty(string str)
        {
            bool flag = string.IsNullOrEmpty(str);
            return flag;
        }
    }
}

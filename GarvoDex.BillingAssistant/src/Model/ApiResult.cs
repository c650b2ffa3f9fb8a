/*
 * Generic response envelope that holds the service's code and describe text, plus a result payload
 * whose type the caller chooses.
 */
namespace GarvoDex.BillingAssistant.UI.Model
{
    public class ApiResult<T>
    {
        public string code
        {
            get;
            set;
        }

        public string describe
        {
            get;
            set;
        }

        public T result
        {
            get;
            set;
        }
    }
}

/*
 * Data shapes and constants for calls to an open-platform HTTP service. RequestMode bundles
 * PublicData (method, version, timestamp) with a PrivateData payload, and ResultMode carries the
 * returned code and describe text. StateData holds fixed settings: rate, UTF-8 encoding,
 * form-urlencoded content type, live and sandbox keys and endpoints, API version, JSON data type
 * and AES sign type.
 */
namespace GarvoDex.BillingAssistant.UI.Model
{
	public class ResultMode
    {
		private string code;
		private string describe;

		public string Code
		{
			set
			{
				this.code=value;
			}
			get
			{
				return this.code;
			}
		}


		public string Describe
		{
			set
			{
				this.describe=value;
			}
			get
			{
				return this.describe;
			}
		}
	}

	public class PrivateData<T>
	{
		/// <summary>
		/// The payload is kept as object, so a reader must cast it back to its real type.
		/// </summary>
		private object servicedata;

		public object ServiceData
		{
			set
			{
				this.servicedata=value;
			}
			get
			{
				return this.servicedata;
			}
		}
	}

	public class PublicData
	{

		private string method;
		private string version;
		private string timestamp;
		public string Method
		{
			set
			{
				this.method=value;
			}
			get
			{
				return this.method;
			}
		}

		public string Version
		{
			set
			{
				this.version=value;
			}
			get
			{
				return this.version;
			}
		}

		public string TimeStamp
		{
			set
			{
				this.timestamp=value;
			}
			get
			{
				return this.timestamp;
			}
		}
	}

	public class RequestMode
	{
		
		private PublicData publicPara;

		private PrivateData<object> privatePara;

		public PublicData PublicPara
		{
			set
			{
				this.publicPara=value;
			}
			get
			{
				return this.publicPara;
			}
		}

		public PrivateData<object> PrivatePara
		{
			set
			{
				this.privatePara=value;
			}
			get
			{
				return this.privatePara;
			}
		}
	}

	public class StateData
    {
        /// <summary>
        /// These are const fields, so their values are compiled into calling code, and callers must
        /// be rebuilt when a value changes.
        /// </summary>
        public const string app_rate = "10";

		public const string Encode_type="UTF-8";
        public const string header = "application/x-www-form-urlencoded";

        //线上
        public const string app_secret = "YOUR_APP_SECRET";
        /// <summary>
        /// The _sbox constants below mirror this pair and url for the test environment, as the
        /// comments mark.
        /// </summary>
        public const string app_key = "YOUR_APP_KEY";

        //测试
        public const string app_secret_sbox = "YOUR_SANDBOX_APP_SECRET";
        public const string app_key_sbox = "YOUR_SANDBOX_APP_KEY";

        public const string app_accessToken = "";
        public const string app_apiVersion = "V1.0.0";
        public const string app_dataType = "JSON";
        public const string app_compressType = "";
        public const string app_signType = "AES/AES";
        public const string user_Tax = "";
        public const string url= "https://sdk.jss.com.cn/openPlatform/services";
        public const string url_sbox = "https://sandbox.jss.com.cn/openPlatform/services";
    }
}

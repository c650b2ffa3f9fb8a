/*
 * Looks up invoicing details for a customer or a product by name from remote services and maps the
 * first hit into the app's entity objects. One customer lookup logs in to the BOP client for a
 * session key and searches companies, then fills empty fields through a three-step cookie-based
 * web lookup. The other chains three open-platform calls, each built from the shared header,
 * public-data and request helpers. Product lookup tries the BOP commodity search first and falls
 * back to a form-posted code lookup. Errors are logged rather than thrown, so callers get null or
 * partly filled objects.
 */
using com.baiwang.bop.client;
using com.baiwang.bop.client.impl;
using com.baiwang.bop.request.Impl.bizinfo;
using com.baiwang.bop.request.impl;
using com.baiwang.bop.response.entity;
using com.baiwang.bop.response.entity.bizinfo;
using com.baiwang.com.baiwang.bop.client;
using GarvoDex.BillingAssistant.Entity;
using GarvoDex.BillingAssistant.UI.Model;
using GarvoDex.BillingAssistant.UI.Other;
using GarvoDex.BillingAssistant.UI.Service;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using WHC.Framework.ControlUtil;
using WHC.Framework.Commons;

namespace GarvoDex.BillingAssistant.UI
{
    /// <summary>
    /// Apart from the instance method getJsCKpInfo, everything here is static, so calls share only
    /// the fixed endpoints and credentials below and no per-request state.
    /// </summary>
    public class KpInfoUtil
    {

        /// <summary>
        /// Fetched first only to collect the session cookie; it is then sent as Referer on the
        /// follow-up requests.
        /// </summary>
        static string url1 = "https://jskp.jss.com.cn/nuonuo/invoice/wx/jskpCardNew/nYSpeed.action?t=330106765460922&r=249&v=2f980ef16435862744c3a8f0dfe2fd0b&url=%2F";
        /// <summary>
        /// {0} takes the customer name; the JSON reply's result array supplies the validator used
        /// with url3.
        /// </summary>
        static string url2 = "https://jskp.jss.com.cn/nuonuo/invoice/base/commonInvoice/login/findInvoiceInfo.action?intr={0}";
        /// <summary>
        /// {0} takes the validator from the url2 reply; the reply's result.kpInfo object holds the
        /// invoicing fields.
        /// </summary>
        static string url3 = "https://jskp.jss.com.cn/nuonuo/invoice/wx/jskpCardNew/login/getKpinfoNew.action?qarcode={0}";

        /// <summary>
        /// Every OpenApiV1.handle call in getCKpInfo1 posts here; the operation is picked by the
        /// Method in the public data, not by the path.
        /// </summary>
        private const string ServerUrl = "https://sdk.jss.com.cn/openPlatform/services";

        /// <summary>
        /// 白名单获取客户信息
        /// </summary>
        /// <param name="cName"></param>
        /// <returns></returns>
        public static GarvoDex_CustomerInfo getCKpInfo(string cName)
        {
            // Stays null unless the search returns at least one company, so callers must handle
            // null both for no match and for any caught exception.
            GarvoDex_CustomerInfo ci = null;
            #region 白望客户接口
            try
            {
                //准备登录
                ILoginClient loginClient = new PostLogin(apiUrl);
                // Each call logs in anew to get the access token that execute needs as its session
                // key; nothing is cached between calls.
                LoginRequest loginReq = new LoginRequest();
                loginReq.appkey = appKey;
                loginReq.appSecret = appSecret;
                loginReq.userName = userName;
                loginReq.passwordMd5 = password;
                loginReq.userSalt = userSalt;
                LoginResponse loginResp = loginClient.login(loginReq);
                string sessionKey = loginResp.access_token;

                //统一请求客户端
                IBopClient client = new BopRestClient(apiUrl, appKey, appSecret);
                CompanySearchRequest req = new CompanySearchRequest();
                //搜索客户名称
                req.companyName = cName;
                // The sort is sent as a raw JSON string; because only the first result is used
                // below, this ordering decides which of several matches is returned.
                req.sort = "{\"frequency\": 0}";//按照搜索热度匹配
                CompanySearchResponse resp = client.execute<CompanySearchResponse>(req, sessionKey);
                List<CompanySearchResult> cs_list = resp.result;
                if (cs_list.Count > 0)
                {
                    // Only the first match is mapped; its taxId becomes DutyNo.
                    CompanySearchResult cs = cs_list.First<CompanySearchResult>();
                    ci = new GarvoDex_CustomerInfo();
                    ci.Name = cs.name;
                    ci.Address = cs.location;
                    ci.Telephone = cs.fixedPhone;
                    ci.BankName = cs.bank;
                    ci.BankAccount = cs.bankAccount;
                    ci.DutyNo = cs.taxId;
                }

                //信息不全时通过js服务端补充
                if (ci != null)
                {
                    // The top-up runs only when address, bank account or tax number is empty; an
                    // empty telephone or bank name alone does not trigger it, but both are filled
                    // once it runs.
                    if (string.IsNullOrEmpty(ci.Address) || string.IsNullOrEmpty(ci.BankAccount) || string.IsNullOrEmpty(ci.DutyNo))
                    {
                        GarvoDex_CustomerInfo jsCi = new GarvoDex_CustomerInfo();
                        HttpUHelper http = new HttpUHelper();
                        HttpItem item = new HttpItem()
                        {
                            URL = url1,
                            Encoding = Encoding.UTF8,
                            Method = "get",
                        };
                        // This first GET only yields the cookie; the page body is ignored.
                        HttpResult result = http.GetHtml(item);
                        string cookie = result.Cookie;

                        // The name is URL-escaped so spaces and non-ASCII text survive in the
                        // query string.
                        item.URL = string.Format(url2, Uri.EscapeDataString(cName));
                        // Referer and cookie stay on the same HttpItem, so the url3 request below
                        // sends them too.
                        item.Referer = url1;
                        item.Cookie = cookie;
                        result = http.GetHtml(item);

                        JObject o = JObject.Parse(result.Html);
                        // The first search hit is taken; its validator keys the detail request.
                        JToken token = o["result"].Children().FirstOrDefault();

                        item.URL = string.Format(url3, token["validator"]);
                        result = http.GetHtml(item);

                        // Text fields are trimmed and stripped of '?' characters, while name and
                        // tax code are copied as they are.
                        JToken kpInfo = JObject.Parse(result.Html)["result"]["kpInfo"];
                        jsCi.Name = kpInfo["ckpname"].ToString();
                        jsCi.Address = kpInfo["ckpaddr"].ToString().Trim().Replace("?", "");
                        jsCi.Telephone = kpInfo["ckptel"].ToString().Trim().Replace("?", "");
                        jsCi.BankName = kpInfo["caccountBlank"].ToString().Trim().Replace("?", "");
                        jsCi.BankAccount = kpInfo["cbankAccount"].ToString().Trim().Replace("?", "");
                        jsCi.DutyNo = kpInfo["ckpcode"].ToString();

                        //同一客户时只补充缺失的信息
                        if (ci.Name == jsCi.Name)
                        {
                            if (string.IsNullOrEmpty(ci.Address)) ci.Address = jsCi.Address;
                            if (string.IsNullOrEmpty(ci.Telephone)) ci.Telephone = jsCi.Telephone;
                            if (string.IsNullOrEmpty(ci.BankName)) ci.BankName = jsCi.BankName;
                            if (string.IsNullOrEmpty(ci.BankAccount)) ci.BankAccount = jsCi.BankAccount;
                            if (string.IsNullOrEmpty(ci.DutyNo)) ci.DutyNo = jsCi.DutyNo;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure during the top-up still returns ci with the BOP fields already set,
                // because ci was assigned before the web requests.
                LogTextHelper.Error(ex);
            }


            #endregion
            return ci;
        }

        /// <summary>
        /// Chains three calls. A prefix search by name gives a name and code, the code gives the
        /// tax number, and that tax number sent in the userTax header gives address and bank
        /// details. Each stage runs only if the previous reply was non-empty and returned code
        /// S0000, so the result can be partly filled.
        /// </summary>
        public static GarvoDex_CustomerInfo getCKpInfo1(string cName)
        {
            // Unlike getCKpInfo this never returns null; the end of the method turns unset fields
            // into empty strings.
            GarvoDex_CustomerInfo ci = new GarvoDex_CustomerInfo();
            try
            {
                // The token from the access endpoint goes into the accessToken header of the
                // request.
                string accessToken = getAccessToken();
                var headers = getHeaders(accessToken, "");
                var publicData = getPublicData("nuonuo.speedBilling.prefixQuery");
                PrivateData<Object> privateData = new PrivateData<object>();
                Dictionary<String, Object> dict = new Dictionary<string, object>();
                Dictionary<string, object> dict1 = new Dictionary<string, object>();
                List<object> list1 = new List<object>();
                List<object> list2 = new List<object>();
                // The private data is a list holding one dictionary: the query key plus a 'param'
                // list with one empty dictionary, e.g. [{"q": name, "param": [{}]}].
                dict.Add("q", cName);
                list1.Add(dict1);
                dict.Add("param", list1);
                list2.Add(dict);
                privateData.ServiceData = list2;
                RequestMode requestMode = getRequestMode(publicData, privateData);
                OpenApiV1 openApi = new OpenApiV1();
                string result = "";
                // handle returns the raw JSON text; empty text skips every later stage.
                result = openApi.handle(ServerUrl, headers, requestMode);
                if (!ValidataUtil.isEmpty(result))
                {
                    var obj = JsonConvert.DeserializeObject<ApiResult<List<PrefixQueryData>>>(result);
                    // S0000 is the only code treated as success; any other code leaves ci empty.
                    if (obj.code == "S0000")
                    {
                        // Only the first prefix match is used; its code feeds the second call.
                        var pq = obj.result.FirstOrDefault();
                        if (pq != null)
                        {
                            ci.Name = pq.name;
                            //再次接口调用
                            string accessToken1 = getAccessToken();
                            var headers1 = getHeaders(accessToken, "");
                            publicData = getPublicData("nuonuo.speedBilling.queryNameAndTaxByCode");
                            privateData = new PrivateData<object>();
                            dict = new Dictionary<string, object>();
                            dict1 = new Dictionary<string, object>();
                            list1 = new List<object>();
                            list2 = new List<object>();
                            // The body has the same shape as the first call, with 'code' in place
                            // of 'q'.
                            dict.Add("code", pq.code);//纳税人识别号  
                            list1.Add(dict1);
                            dict.Add("param", list1);
                            list2.Add(dict);
                            privateData.ServiceData = list2;
                            var rm = getRequestMode(publicData, privateData);
                            result = openApi.handle(ServerUrl, headers1, rm);
                            if (!ValidataUtil.isEmpty(result))
                            {
                                var mresult = JsonConvert.DeserializeObject<ApiResult<NameAndTaxByCode>>(result);
                                if (mresult.code == "S0000")
                                {
                                    // kpCode is both stored as DutyNo and passed as userTax in the
                                    // third call's headers.
                                    ci.DutyNo = mresult.result.kpCode;
                                    //再次接口调用
                                    string accessToken2 = getAccessToken();
                                    // The third call identifies the company through the userTax
                                    // header rather than through the body.
                                    var headers2 = getHeaders(accessToken, mresult.result.kpCode);
                                    publicData = getPublicData("nuonuo.speedBilling.querySpeedBilling");
                                    privateData = new PrivateData<object>();
                                    dict = new Dictionary<string, object>();
                                    dict1 = new Dictionary<string, object>();
                                    list1 = new List<object>();
                                    list2 = new List<object>();
                                    dict.Add("extensionNum", "0");/**混付场景下为本次订单号**/
                                    list1.Add(dict1);
                                    dict.Add("param", list1);
                                    list2.Add(dict);
                                    privateData.ServiceData = list2;
                                    var rm1 = getRequestMode(publicData, privateData);
                                    result = openApi.handle(ServerUrl, headers2, rm1);
                                    if (!ValidataUtil.isEmpty(result))
                                    {
                                        var mresult1 = JsonConvert.DeserializeObject<ApiResult<SpeedBilling>>(result);
                                        if (mresult1.code == "S0000")
                                        {
                                            // Address and phone are joined with one space into
                                            // Address, and bank name and account into BankAccount;
                                            // e.g. 'Road 1' and '0571' give 'Road 1 0571'.
                                            ci.Address = mresult1.result.c_kpaddr + " " + mresult1.result.c_kptel;
                                            ci.BankAccount = mresult1.result.c_account_blank + " " + mresult1.result.c_bank_account;
                                        }
                                    }

                                }
                            }
                        }



                    }
                }
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
            }
            // Null becomes an empty string so callers can use these four fields without null
            // checks; Telephone and BankName are not normalised.
            if (string.IsNullOrEmpty(ci.Name))
            {
                ci.Name = string.Empty;
            }
            if (string.IsNullOrEmpty(ci.DutyNo))
            {
                ci.DutyNo = string.Empty;
            }
            if (string.IsNullOrEmpty(ci.Address))
            {
                ci.Address = string.Empty;
            }
            if (string.IsNullOrEmpty(ci.BankAccount))
            {
                ci.BankAccount = string.Empty;
            }
            return ci;
        }



        /// <summary>
        /// js服务端客户搜索
        /// </summary>
        /// <param name="cName"></param>
        /// <returns></returns>
        public GarvoDex_CustomerInfo getJsCKpInfo(string cName)
        {
            // Runs the same three-request web lookup as the top-up in getCKpInfo but without a
            // try/catch, so network and JSON errors reach the caller.
            GarvoDex_CustomerInfo ci = new GarvoDex_CustomerInfo();
            //通过js服务端进行搜索 开始 -------------
            //1：先打开客户搜索的中间页面，获取所需cookie-jsid
            HttpUHelper http = new HttpUHelper();
            HttpItem item = new HttpItem()
            {
                URL = url1,
                Encoding = Encoding.UTF8,
                Method = "get",
            };//URL     必需项    

            HttpResult result = http.GetHtml(item);
            // The cookie from the first page is carried on the search and detail requests below.
            string cookie = result.Cookie;
            string html = result.Html;

            //2:查询客户
            item.URL = string.Format(url2, cName);
            item.Referer = url1;
            item.Cookie = cookie;
            result = http.GetHtml(item);
            html = result.Html;


            JObject o = JObject.Parse(html);
            var resultO = o["result"].Children();
            JToken token = resultO.FirstOrDefault();

            item.URL = string.Format(url3, token["validator"]);
            result = http.GetHtml(item);
            html = result.Html;

            JObject o1 = JObject.Parse(html);
            var kpInfo = o1["result"]["kpInfo"];
            ci.Name = kpInfo["ckpname"].ToString();
            // Unlike getCKpInfo, address and phone are merged into one field, as are bank name and
            // account, matching the layout of getCKpInfo1; '?' is removed after joining.
            ci.Address = (kpInfo["ckpaddr"].ToString() + " " + kpInfo["ckptel"].ToString()).Trim().Replace("?", "");
            ci.BankAccount = (kpInfo["caccountBlank"].ToString() + " " + kpInfo["cbankAccount"].ToString()).Trim().Replace("?", "");
            ci.DutyNo = kpInfo["ckpcode"].ToString();
            return ci;
        }


        /// <summary>
        /// 白望白名单查询
        /// </summary>
        /// <param name="cName"></param>
        /// <returns></returns>
        public static GarvoDex_ProductInfo getpInfo(string cName)
        {
            // Every path either fills this from the first recommendation or hands off to
            // getpInfo1, so a null result can only come from that fallback.
            GarvoDex_ProductInfo ci = null;
            #region 白望客户接口
            try
            {
                //准备登录
                ILoginClient loginClient = new PostLogin(apiUrl);
                // The same per-call login as getCKpInfo, used to obtain the session key.
                LoginRequest loginReq = new LoginRequest();
                loginReq.appkey = appKey;
                loginReq.appSecret = appSecret;
                loginReq.userName = userName;
                loginReq.passwordMd5 = password;
                loginReq.userSalt = userSalt;
                LoginResponse loginResp = loginClient.login(loginReq);
                string sessionKey = loginResp.access_token;

                //统一请求客户端
                IBopClient client = new BopRestClient(apiUrl, appKey, appSecret);
                SearchRequest req = new SearchRequest();
                //搜索商品名称
                req.commodityName = cName;
                SearchResponse resp = client.execute<SearchResponse>(req, sessionKey);
                List<Recommendation> cs_list = resp.recommendations;
                if (cs_list.Count > 0)
                {
                    // Only the top recommendation is used; its code becomes DutyCode.
                    Recommendation cs = cs_list.First<Recommendation>();
                    ci = new GarvoDex_ProductInfo();
                    ci.DutyCode = cs.code;
                    ci.ExtendField3 = cs.parentName;//税收分类名称
                    ci.ExtendField2 = cs.prob;//detail.prob (非必填)概率越高越准确
                }
                else if (cs_list.Count == 0)
                {
                    // When there are no recommendations, the lookup falls back to the form-post
                    // code service.
                    return getpInfo1(cName);
                }
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
                // Any failure, including a failed login, also falls back, so the two sources are
                // always tried in this fixed order.
                return getpInfo1(cName);
            }


            #endregion
            return ci;
        }

        /// <summary>
        /// 商品编码查询
        /// 按商品名称返回商品编码
        /// </summary>
        /// <param name="cName"></param>
        /// <returns></returns>
        public static GarvoDex_ProductInfo getpInfo1(string cName)
        {
            // Stays null if the request or the JSON parse fails; the exception is logged, not
            // rethrown.
            GarvoDex_ProductInfo ci = null;
            try
            {
                string httpUrl = "http://znbm.bwfapiao.com/getCode";
                Encoding encoding = Encoding.GetEncoding("utf-8");
                IDictionary<String, string> parames = new Dictionary<String, string>();
                // The product name is posted as the form field spmc.
                parames.Add("spmc", cName);
                string content;
                // The nested usings dispose the reader, stream and response in reverse order once
                // the body has been read.
                using (HttpWebResponse resp = HttpPostUnit.CreatePostHttpResponse(httpUrl, parames, encoding))
                using (System.IO.Stream stream = resp.GetResponseStream())
                using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                {
                    content = reader.ReadToEnd();
                }
                // Only spbm and spbmjc from the reply are used; the other ProductCode fields are
                // read but ignored.
                ProductCode pcode = JsonConvert.DeserializeObject<ProductCode>(content);
                ci = new GarvoDex_ProductInfo();
                ci.DutyCode = pcode.spbm;//详情说明商品&编码&税率&优惠政策
                ci.ExtendField3 = pcode.spbmjc;
            }
            catch (Exception ex)
            {
                LogTextHelper.Error(ex);
            }
            return ci;
        }

        #region js 接口相关

        /// <summary>
        /// 获取 accessToken
        /// </summary>
        /// <returns></returns>
        public static string getAccessToken()
        {
            // The whole response body is returned as the token text, without parsing or trimming;
            // a non-success HTTP status makes GetResponse throw a WebException to the caller.
            string url = "http://203.0.113.10:6001/api/access";
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            HttpWebResponse response = (HttpWebResponse)req.GetResponse();
            StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
            string result = sr.ReadToEnd();
            sr.Close();
            return result;
        }




        /// <summary>
        /// 获取http请求头
        /// </summary>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        private static Dictionary<string, string> getHeaders(string accessToken, string user_Tax = "")
        {
            // Every open-platform call sends the same fixed headers, and only accessToken and
            // userTax vary; userTax is empty for the first two calls of getCKpInfo1 and holds the
            // tax number for the third.
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/x-www-form-urlencoded");
            headers.Add("appKey", "YOUR_OPENAPI_APP_KEY");
            headers.Add("accessToken", accessToken);
            headers.Add("compress", "");
            headers.Add("signMethod", "AES/AES");
            headers.Add("dataType", "JSON");
            headers.Add("appRate", "10");
            headers.Add("userTax", user_Tax);
            return headers;
        }

        /// <summary>
        /// 公共参数
        /// </summary>
        /// <returns></returns>
        private static PublicData getPublicData(string app_api)
        {
            PublicData pdate = new PublicData();
            pdate.Version = "V1.0.0";
            // The timestamp is milliseconds since the Unix epoch in UTC; e.g. 1.5 s after the
            // epoch gives "1500".
            TimeSpan cha = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0));
            long t = (long)cha.TotalMilliseconds;
            pdate.TimeStamp = t.ToString();
            // Method names the operation the server runs for this request.
            pdate.Method = app_api;
            return pdate;
        }

        /// <summary>
        /// 获取请求接口对象
        /// </summary>
        /// <param name="pdata"></param>
        /// <param name="pvData"></param>
        /// <returns></returns>
        private static RequestMode getRequestMode(PublicData pdata, PrivateData<Object> pvData)
        {
            // Pairs the public envelope with the service payload; handle takes this pair as one
            // request.
            RequestMode rm = new RequestMode();
            rm.PublicPara = pdata;
            rm.PrivatePara = pvData;
            return rm;
        }

        #endregion

        #region 接口参数
        //appKey: 本应用(len="8")参考企业版默认申请
        private static string appKey = "YOUR_APP_KEY";
        //appSecret：本应用应用密钥(len="36")参考企业版默认申请
        private static string appSecret = "YOUR_APP_SECRET";
        //盐值
        private static string userSalt = "YOUR_USER_SALT";
        //UserName:购票服务的用户名市星号合作者账号
        private static string userName = "YOUR_USER_NAME";
        //登录密码，市星号合作者密码
        private static string password = "YOUR_PASSWORD";
        /// <summary>
        /// 品类URL
        /// </summary>
        private static string apiUrl = "http://openapi.baiwang.com/router/rest";


        /// <summary>
        /// Deserialisation target for the code-lookup reply; Json.NET matches its JSON keys to
        /// these property names.
        /// </summary>
        public class ProductCode
        {
            public string spfl { get; set; }
            public string spmc { get; set; }
            public string spbm { get; set; }
            public string error { get; set; }
            public string sjly { get; set; }
            public string sl { get; set; }
            public string accuracy { get; set; }
            public string spbmjc { get; set; }
        }
        #endregion
    }
}

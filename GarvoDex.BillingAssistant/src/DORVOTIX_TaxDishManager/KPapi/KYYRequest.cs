/*
 * Sends invoice requests for the default tax disc to a remote JSON API and decodes the replies,
 * keeping the disc and company details in static fields shared by every call. CheckDefaultSaxPan
 * fills those fields from the database row marked UseDefault=1, and it must pass before
 * KyyRequestApi or KyyLXRequestApi builds a request. Outgoing business data is AES-encrypted with
 * DeviceKEY and wrapped in a MiddleDto, which is serialized, encrypted again with APPKEY and
 * posted inside a KYYDto. Replies are unwrapped in reverse order by MiddleDataAesDecrypt and
 * DataAesDecrypt. Results are dynamic objects whose code is 0 for success, 1 for pending, 2 for a
 * failure reported by the service and 3 for missing settings or a caught exception.
 */
using GarvoDex.BillingAssistant.UI.Other;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Dynamic;
using System.IO.Compression;
using System.IO;
using GarvoDex.BillingAssistant.UI.KpBill.DataSync;
using System.Data;

namespace GarvoDex.BillingAssistant.UI.DORVOTIX_TaxDishManager.KPapi
{
    public class KYYRequest
    {
        /// <summary>
        /// Base64 application key from the KYYAppKey setting; it encrypts and decrypts the outer
        /// packet of every request and reply. A value that is not Base64 makes
        /// Convert.FromBase64String throw a FormatException.
        /// </summary>
        private static string APPKEY = System.Configuration.ConfigurationManager.AppSettings["KYYAppKey"] ?? "YOUR_APPKEY_BASE64";
        /// <summary>
        /// Endpoint that every request is posted to, taken from the KYYApiUrl setting when that
        /// setting exists.
        /// </summary>
        private static string URL = System.Configuration.ConfigurationManager.AppSettings["KYYApiUrl"] ?? "http://openapi.crestv.com:32280/api/openjson";
        /// <summary>
        /// Base64 device key for the inner business-data layer; it is filled from the database on
        /// first need and then reused by all later calls until reassigned.
        /// </summary>
        public static string DeviceKEY;
        public static string TaxDeviceSN;

        /// <summary>
        /// Company details copied from the default disc row; only CompanyName and CompanySaxNumber
        /// are validated here.
        /// </summary>
        public static string CompanyName;
        public static string CompanySaxNumber;
        public static string CompanyAdd;
        public static string CompanyTel;
        public static string CompanyBankname;
        public static string CompanyBankAcount;
        public static string Draweer;
        /// <summary>
        /// 检查是否存在默认配置的税盘
        /// </summary>
        /// <returns></returns>
        public static dynamic CheckDefaultSaxPan()
        {
            dynamic R = new ExpandoObject();
            // Reloads only when either cached key field is blank, so edits to the database row are
            // not picked up while both fields stay set.
            if (string.IsNullOrWhiteSpace(DeviceKEY) || string.IsNullOrWhiteSpace(TaxDeviceSN))
            {
                var sql = "SELECT * from GarvoDex_TaxDiscImpower where UseDefault=1";
                DataTable dtk = GarvoDex.BillingAssistant.UI.KpBill.DataSync.DbHelper.GetData(sql);
                // With no default row nothing can be sent, so code 3 is returned before any static
                // field changes.
                if (dtk.Rows.Count == 0)
                {
                    R.code = 3;
                    R.Msg = "请设置默认税盘信息";
                    return R;
                }
                else
                {
                    // If several rows are marked as default, only the first row is used.
                    DeviceKEY = dtk.Rows[0]["DeviceKey"].ToString();
                    TaxDeviceSN = dtk.Rows[0]["TaxDeviceSN"].ToString();

                    CompanyName = dtk.Rows[0]["CompanyName"].ToString();
                    CompanySaxNumber = dtk.Rows[0]["CompanySaxNumber"].ToString();
                    CompanyAdd = dtk.Rows[0]["CompanyAdd"].ToString();
                    CompanyTel = dtk.Rows[0]["CompanyTel"].ToString();
                    CompanyBankname = dtk.Rows[0]["CompanyBankname"].ToString();
                    CompanyBankAcount = dtk.Rows[0]["CompanyBankAcount"].ToString();
                    Draweer = dtk.Rows[0]["Draweer"].ToString();
                }
            }
            // The checks run in a fixed order, so only the first missing item is reported; a
            // loaded row may still have a blank serial number, name or tax number.
            if (string.IsNullOrWhiteSpace(TaxDeviceSN))
            {
                R.code = 3;
                R.Msg = "请设置默认税盘信息";
                return R;
            }
            else if (string.IsNullOrWhiteSpace(CompanyName))
            {
                R.code = 3;
                R.Msg = "请设置默认税盘公司名称";
                return R;
            }
            else if (string.IsNullOrWhiteSpace(CompanySaxNumber))
            {
                R.code = 3;
                R.Msg = "请设置默认税盘公司税号";
                return R;
            }
            else
            {
                // Code 0 carries no message; callers test only the code.
                R.code = 0;
                return R;
            }

        }
        /// <summary>
        /// 轮询查询开票结果
        /// </summary>
        /// <param name="SeqNumber">请求序列号</param>
        /// <param name="Fornum">轮询次数</param>
        /// <returns></returns>
        public static dynamic KyyLXRequestApi(string SeqNumber, int Fornum)
        {
            dynamic R = new ExpandoObject();
            try
            {
                // Loads the cached settings if needed; any non-zero result is passed back
                // unchanged.
                var dc = CheckDefaultSaxPan();
                if (dc.code != 0)
                {
                    return dc;
                }


                if (string.IsNullOrWhiteSpace(TaxDeviceSN))
                {
                    R.code = 3;
                    R.Msg = "请设置默认税盘";
                    return R;
                }

                // The sequence number is echoed on the result so the caller can poll again later
                // with it.
                R.SeqNumber = SeqNumber;
                string OpType = "NewInvoice";
                string ReqType = "DeviceCmd";

                //生成业务数据包
                MiddleDto Middle = new MiddleDto
                {
                    OpType = OpType,
                    ReqType = ReqType,
                    Data = null,
                    TaxDeviceSN = TaxDeviceSN,
                    SeqNumber = SeqNumber
                };

                // The middle packet carries no Data here, only the SeqNumber of the earlier
                // request. The same encrypted packet is therefore built once outside the loop and
                // resent each round.
                string MiddleStr = JsonConvert.SerializeObject(Middle);

                //生成业务数据包加密后的数据
                byte[] MiddleByte = System.Text.Encoding.UTF8.GetBytes(MiddleStr);
                string MiddleData = Convert.ToBase64String(AESEncrypt.AesEncrypt(MiddleByte, Convert.FromBase64String(APPKEY)));

                //生成应用数据接口数据包
                KYYDto AppDataEntity = new KYYDto
                {
                    ReqData = MiddleData
                };

                // Each pending round waits 200 ms before posting and 300 ms after the reply. With
                // Fornum 19 from KyyRequestApi, that adds up to about 19 × 500 ms = 9.5 seconds
                // plus request time.
                for (int i = 0; i < Fornum; i++)
                {
                    System.Threading.Thread.Sleep(200);

                    dynamic ApiRes = RequestMethod.SendRequestPost(URL, AppDataEntity);

                    string ApiReqData = ApiRes.ReqData.ToString();
                    dynamic MiddData = MiddleDataAesDecrypt(ApiReqData);

                    // ResultCode 0 means only that the outer call succeeded; the inner Data holds
                    // its own Code, which decides success or failure.
                    if (MiddData.ResultCode == 0)
                    {
                        string DataStr1 = MiddData.Data.ToString();

                        // ZipType tells DataAesDecrypt whether the decrypted bytes are
                        // gzip-compressed (1) or plain UTF-8 text.
                        int ZipType = (int)MiddData.ZipType;


                        dynamic Data1 = DataAesDecrypt(DataStr1, ZipType);

                        if (string.Equals(Data1.Code.ToString(), "0"))
                        {
                            // Only the first invoice in the list is read; an empty list throws,
                            // and the catch below returns that as code 3.
                            dynamic Invoice = Data1.InvoiceList[0];
                            string Fpdm = Invoice.InvoiceCode;
                            string Fphm = Invoice.InvoiceNum;
                            // The service sends the time as yyyyMMddHHmmss digits, which are
                            // re-emitted in yyyy-MM-ddTHH:mm:ss form.
                            DateTime InvoiceTime = DateTime.ParseExact(Invoice.InvoiceTime.ToString(), "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
                            R.code = 0;
                            R.Msg = Data1.Msg.ToString();
                            R.Fpdm = Fpdm;
                            R.Fphm = Fphm;
                            R.InvoiceTime = InvoiceTime.ToString("yyyy-MM-ddTHH:mm:ss");
                            return R;
                        }
                        else
                        {
                            R.code = 2;
                            R.Msg = Data1.Msg.ToString();
                            return R;
                        }

                    }
                    else if (MiddData.ResultCode == 1 || MiddData.ResultCode == "CMP002001")
                    {
                        // ResultCode 1, or the string code in the condition above, means the
                        // invoice is still in progress, so the loop records code 1 and tries again
                        // instead of returning.
                        R.code = 1;
                        R.Msg = MiddData.ResultMsg.ToString();
                        System.Threading.Thread.Sleep(300);
                    }
                    else
                    {
                        R.code = 2;
                        R.Msg = MiddData.ResultMsg.ToString();
                        return R;
                    }

                }
                // Reached only after every round came back pending; code stays at 1 from the last
                // round, and the message tells the user to check later.
                R.Msg = "开票申请已提交，接口尚未做出反应，稍后再进行查看";
                return R;
            }
            catch (Exception es)
            {
                // Any exception, including decryption, parsing or network failures, becomes code 3
                // carrying the exception's message.
                R.code = 3;
                R.Msg = es.Message;
                return R;
            }

        }
        /// <summary>
        /// 开具蓝字发票请求
        /// </summary>
        /// <param name="DataArray">业务数据</param>
        /// <returns></returns>
        public static dynamic KyyRequestApi(byte[] DataArray )
        {
            dynamic R = new ExpandoObject();
            string OpType = "NewInvoice";
            string ReqType = "DeviceCmd";

            try
            {

                var dc = CheckDefaultSaxPan();
                if (dc.code != 0)
                {
                    return dc;
                }

                if (string.IsNullOrWhiteSpace(TaxDeviceSN))
                {
                    R.code = 3;
                    R.Msg = "请设置默认税盘";
                    return R;
                }
                // The caller's raw business bytes get the inner encryption with the device key
                // before they are placed in the middle packet.
                string Data = Convert.ToBase64String(AESEncrypt.AesEncrypt(DataArray, Convert.FromBase64String(DeviceKEY)));

                //生成业务数据包
                MiddleDto Middle = new MiddleDto
                {
                    OpType = OpType,
                    ReqType = ReqType,
                    Data = Data,
                    TaxDeviceSN = TaxDeviceSN,
                    SeqNumber = Guid.NewGuid().ToString() + new Random().Next(111, 999).ToString()
                };

                // SeqNumber is a new GUID string followed by a random number from 111 to 998. For
                // example, 36 GUID characters plus 3 digits make 39 characters, and this value is
                // what the polling method later asks about.
                string MiddleStr = JsonConvert.SerializeObject(Middle);

                //生成业务数据包加密后的数据
                byte[] MiddleByte = System.Text.Encoding.UTF8.GetBytes(MiddleStr);
                string MiddleData = Convert.ToBase64String(AESEncrypt.AesEncrypt(MiddleByte, Convert.FromBase64String(APPKEY)));

                //生成应用数据接口数据包
                KYYDto AppDataEntity = new KYYDto
                {
                    ReqData = MiddleData
                };

                // A single post; unlike the polling path, there is no wait before it.
                dynamic ApiRes = RequestMethod.SendRequestPost(URL, AppDataEntity);

                string ApiReqData = ApiRes.ReqData.ToString();
                dynamic MiddData = MiddleDataAesDecrypt(ApiReqData);

                if (MiddData.ResultCode == 0)
                {
                    string DataStr1 = MiddData.Data.ToString();

                    int ZipType = (int)MiddData.ZipType;


                    dynamic Data1 = DataAesDecrypt(DataStr1, ZipType);

                    // A successful reply returns code 0 with the first invoice's code, number and
                    // time, as the polling path does.
                    if (string.Equals(Data1.Code.ToString(), "0"))
                    {
                        dynamic Invoice = Data1.InvoiceList[0];
                        string Fpdm = Invoice.InvoiceCode;
                        string Fphm = Invoice.InvoiceNum;
                        DateTime InvoiceTime = DateTime.ParseExact(Invoice.InvoiceTime.ToString(), "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
                        R.code = 0;
                        R.Msg = Data1.Msg.ToString();
                        R.Fpdm = Fpdm;
                        R.Fphm = Fphm;
                        R.InvoiceTime = InvoiceTime.ToString("yyyy-MM-ddTHH:mm:ss");
                        return R;
                    }
                    else
                    {
                        R.code = 2;
                        R.Msg = Data1.Msg.ToString();
                        return R;
                    }

                }
                else if (MiddData.ResultCode == 1 || MiddData.ResultCode == "CMP002001")
                {
                    // A pending reply hands off to polling with the same SeqNumber for up to 19
                    // rounds, so this call can block for several seconds and may still return code
                    // 1.
                    return KyyLXRequestApi(Middle.SeqNumber, 19); 
                }
                else
                {
                    R.code = 2;
                    R.Msg = MiddData.ResultMsg.ToString();
                    return R;
                }
            }
            catch (Exception e)
            {
                // Exceptions are not turned into code 3 here; unlike in the polling method, they
                // reach the caller.
                throw e;
            }
        }

        /// <summary>
        /// 获取加密Key
        /// </summary>
        /// <param name="TaxDeviceSN">税盘号</param>
        /// <returns></returns>
        public static string TaxDiscGetKey(string TaxDeviceSN)
        {
            // The auth request carries only ReqType and the serial number and is encrypted with
            // APPKEY alone, since the device key is what it fetches.
            MiddleDto Middle = new MiddleDto
            {
                ReqType = "DeviceAuth",
                TaxDeviceSN = TaxDeviceSN
            };

            string MiddleStr = JsonConvert.SerializeObject(Middle);
            //生成业务数据包加密后的数据
            byte[] MiddleByte = System.Text.Encoding.UTF8.GetBytes(MiddleStr);
            string MiddleData = Convert.ToBase64String(AESEncrypt.AesEncrypt(MiddleByte, Convert.FromBase64String(APPKEY)));

            //生成应用数据接口数据包
            KYYDto AppDataEntity = new KYYDto
            {
                ReqData = MiddleData
            };
            dynamic ApiRes = RequestMethod.SendRequestPost(URL, AppDataEntity);
            string ApiReqData = ApiRes.ReqData.ToString();
            // Decrypts the reply the same way MiddleDataAesDecrypt does.
            byte[] ApiRdData = AESEncrypt.AesDecrypt(Convert.FromBase64String(ApiReqData), Convert.FromBase64String(APPKEY));
            string MiddleStr1 = System.Text.Encoding.UTF8.GetString(ApiRdData, 0, ApiRdData.Length);

            dynamic MiddleReq = JsonConvert.DeserializeObject(MiddleStr1);

            if (MiddleReq.ResultCode == 0)
            {
                // Returns the device key on success. On failure it returns a message string with a
                // fixed prefix instead of throwing, so callers must tell the two results apart by
                // their content.
                return MiddleReq.DeviceKey;
            }
            else
            {
                return "错误信息:" + MiddleReq.ResultMsg.ToString();
            }
        }
        /// <summary>
        /// AES解密中间层返回数据-获取Data外层数据
        /// </summary>
        /// <param name="DataStr">Data</param>
        /// <returns></returns>
        public static dynamic MiddleDataAesDecrypt(string DataStr)
        {
            // Outer layer: the Base64 text is decrypted with APPKEY into UTF-8 JSON, whose
            // ResultCode, ResultMsg, Data and ZipType the callers read as dynamic members.
            byte[] MiddleByte = AESEncrypt.AesDecrypt(Convert.FromBase64String(DataStr), Convert.FromBase64String(APPKEY));
            string MiddleStr = System.Text.Encoding.UTF8.GetString(MiddleByte, 0, MiddleByte.Length);
            dynamic MiddleData = JsonConvert.DeserializeObject(MiddleStr);
            return MiddleData;
        }

        /// <summary>
        /// AES解密中间层返回数据-获取Data数据
        /// </summary>
        /// <param name="DataStr">Data</param>
        /// <returns></returns>
        public static dynamic DataAesDecrypt(string DataStr, int ZipType)
        {
            byte[] DataByte ;
            // Loads the keys by column position, 0 for TaxDeviceSN and 1 for DeviceKey, matching
            // the SELECT order. With no default row, Rows[0] throws instead of returning code 3.
            if (string.IsNullOrWhiteSpace(DeviceKEY) || string.IsNullOrWhiteSpace(TaxDeviceSN))
            {
                var sql = "SELECT TaxDeviceSN, DeviceKey from GarvoDex_TaxDiscImpower where UseDefault=1";
                DataTable dtk = GarvoDex.BillingAssistant.UI.KpBill.DataSync.DbHelper.GetData(sql);
                DeviceKEY = dtk.Rows[0][1].ToString();
                TaxDeviceSN = dtk.Rows[0][0].ToString();
            }
            // The inner layer uses the device key, reversing the encryption applied in
            // KyyRequestApi.
            DataByte = AESEncrypt.AesDecrypt(Convert.FromBase64String(DataStr), Convert.FromBase64String(DeviceKEY));

            if (ZipType == 1)
            {
                // Disposing the reader also disposes the gzip and memory streams it wraps.
                GZipStream gzip = new GZipStream(new MemoryStream(DataByte), CompressionMode.Decompress);
                using (StreamReader reader = new StreamReader(gzip))
                {
                    string DataStr1 = reader.ReadToEnd();
                    dynamic MiddData = JsonConvert.DeserializeObject(DataStr1);
                    return MiddData;
                }
            }
            else
            {
                // Any ZipType other than 1 is treated as uncompressed UTF-8 text.
                string MiddleStr = System.Text.Encoding.UTF8.GetString(DataByte, 0, DataByte.Length);
                dynamic MiddleData = JsonConvert.DeserializeObject(MiddleStr);
                return MiddleData;
            }


        }



    }
}

// Stand-in for the KYY cloud-invoicing open API (can't be had here): one POST endpoint taking
// {"AppID","ReqData"} with ReqData the AES-encrypted (app key) request; it hands out a device key per tax
// disk (DeviceAuth), takes invoices (NewInvoice with Data) that have a buyer and lines that add up (refusing
// others with the reason), and on the poll for that serial numbers the invoice.
// Usage: mono KyyServer.exe <port> <appKeyBase64> [parentPid]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

class KyyServer
{
    static byte[] appKey;
    static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
    static readonly Dictionary<string, string> Pending = new Dictionary<string, string>();   // serial -> tax disk
    static readonly Dictionary<string, object> Issued = new Dictionary<string, object>();    // serial -> invoice
    static readonly Dictionary<string, int> LastNumber = new Dictionary<string, int>();      // tax disk -> last invoice number

    static byte[] Aes(byte[] data, byte[] key, bool encrypt)
    {
        using (var aes = System.Security.Cryptography.Aes.Create())
        {
            aes.Key = key;
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            using (var t = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor())
                return t.TransformFinalBlock(data, 0, data.Length);
        }
    }

    static byte[] DeviceKey(string sn)
    {
        using (var sha = SHA256.Create())
            return sha.ComputeHash(Encoding.UTF8.GetBytes("device:" + sn));
    }

    static void Main(string[] args)
    {
        appKey = Convert.FromBase64String(args[1]);
        var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        if (args.Length > 2)
        {
            string parent = "/proc/" + args[2];
            new Thread(() => { while (Directory.Exists(parent)) Thread.Sleep(500); Environment.Exit(0); }) { IsBackground = true }.Start();
        }
        while (true)
        {
            var context = listener.GetContext();
            string reply;
            try
            {
                var body = Json.Deserialize<Dictionary<string, object>>(new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd());
                var request = Json.Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(Aes(Convert.FromBase64String((string)body["ReqData"]), appKey, false)));
                reply = Json.Serialize(new { ReqData = Convert.ToBase64String(Aes(Encoding.UTF8.GetBytes(Json.Serialize(Handle(request))), appKey, true)) });
                context.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                reply = ex.Message;
                context.Response.StatusCode = 400;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    // Why an invoice (the program's JSON: BuyerName, Amount, Tax, Details with tax-inclusive amounts) can't be
    // issued: no buyer; no lines; a line whose quantity x unit price isn't its amount, whose tax isn't the tax
    // in its amount at its rate or whose amount less tax isn't its net amount; totals that aren't the lines'
    // sums. Null when it can be issued.
    static string Check(Dictionary<string, object> inv)
    {
        decimal N(Dictionary<string, object> d, string k) => d.TryGetValue(k, out var v) && v != null ? Convert.ToDecimal(v) : 0;
        if (!inv.TryGetValue("BuyerName", out var buyer) || string.IsNullOrWhiteSpace(buyer as string)) return "购方名称为空";
        var lines = ((inv.TryGetValue("Details", out var l) ? l : null) as System.Collections.IEnumerable)?.Cast<Dictionary<string, object>>().ToList();
        if (lines == null || lines.Count == 0) return "没有商品行";
        foreach (var d in lines)
        {
            decimal qty = N(d, "Quantity"), amount = N(d, "Amount"), tax = N(d, "Tax"), rate = N(d, "TaxRate");
            string name = d.TryGetValue("ItemName", out var n) ? n as string : null;
            if (qty != 0 && Math.Abs(qty * N(d, "UnitPrice") - amount) > 0.01m) return name + " 数量×单价≠金额";
            if (rate < 0 || rate >= 1 || Math.Abs(amount - amount / (1 + rate) - tax) > 0.01m || Math.Abs(amount - tax - N(d, "AmountTaxExcluded")) > 0.01m) return name + " 税额不符";
        }
        if (Math.Abs(lines.Sum(d => N(d, "Amount")) - N(inv, "Amount")) > 0.01m || Math.Abs(lines.Sum(d => N(d, "Tax")) - N(inv, "Tax")) > 0.01m) return "合计金额或税额与明细不符";
        return null;
    }

    static object Handle(Dictionary<string, object> m)
    {
        string Get(string k) => m.TryGetValue(k, out var v) ? v as string : null;
        string sn = Get("TaxDeviceSN"), serial = Get("SeqNumber"), data = Get("Data");
        if (Get("ReqType") == "DeviceAuth")
            return string.IsNullOrEmpty(sn) ? (object)new { ResultCode = "CMP001001", ResultMsg = "税盘编号为空" } : new { ResultCode = 0, DeviceKey = Convert.ToBase64String(DeviceKey(sn)) };
        if (Get("ReqType") != "DeviceCmd" || Get("OpType") != "NewInvoice")
            return new { ResultCode = "CMP000400", ResultMsg = "不支持的请求" };
        lock (Pending)
        {
            if (data != null)
            {
                // the invoice must be sealed with the disk's key
                string refused = Check(Json.Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(Aes(Convert.FromBase64String(data), DeviceKey(sn), false))));
                if (refused != null)
                    return new { ResultCode = "CMP002400", ResultMsg = refused };
                Pending[serial] = sn;
                return new { ResultCode = "CMP002001", ResultMsg = "开票申请已受理，正在开具" };
            }
            if (!Pending.TryGetValue(serial ?? "", out string disk) || disk != sn)
                return new { ResultCode = "CMP002404", ResultMsg = "无此开票流水号" };
            if (!Issued.TryGetValue(serial, out object invoice))
            {
                LastNumber.TryGetValue(disk, out int last);
                LastNumber[disk] = ++last;
                Issued[serial] = invoice = new { InvoiceCode = "044031900111", InvoiceNum = last.ToString("D8"), InvoiceTime = DateTime.Now.ToString("yyyyMMddHHmmss") };
            }
            string result = Json.Serialize(new { Code = "0", Msg = "开具成功", InvoiceList = new[] { invoice } });
            return new { ResultCode = 0, ZipType = 0, Data = Convert.ToBase64String(Aes(Encoding.UTF8.GetBytes(result), DeviceKey(disk), true)) };
        }
    }
}

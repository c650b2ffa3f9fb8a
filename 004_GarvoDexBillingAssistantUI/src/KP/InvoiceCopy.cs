// Drives the desktop invoicing clients (航信/Aisino, 百旺/BaiWang and the tax UKey client) through their windows: needs Windows.
// Click points <name>_X/_Y and text areas <name>_X1/_Y1/_X2/_Y2 are the ones FrmPositionTool records (offsets from the client window).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using GarvoDex.BillingAssistant.UI.Settings;
using KPControl.SysSetParameter;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarvoDex.KP
{
    public abstract class InvoiceCopyBase
    {
        protected readonly object par;
        protected string prefix = "";

        protected InvoiceCopyBase(object parameter) { par = parameter; }

        public IntPtr Fptk_hwnd { get; set; }

        protected static string Kind(int category) => category == 1 ? "增值税专用发票" : category == 2 ? "增值税电子普通发票" : "增值税普通发票";

        int Get(string name)
        {
            var p = par?.GetType().GetProperty(prefix + name);
            if (p == null) throw new InvalidOperationException("开票软件坐标未设置：" + prefix + name + "，请用拷屏辅助工具设置。");
            return Convert.ToInt32(p.GetValue(par, null));
        }

        /// <summary>Clicks the recorded point; dy moves the point up (the drop-down item of 百旺's import button sits 75 px above it).</summary>
        protected void Click(string name, int dy = 0)
        {
            var r = default(RECT);
            WinApi.SwitchThisWindow(Fptk_hwnd, true);
            Thread.Sleep(200);
            WinApi.GetWindowRect(Fptk_hwnd, ref r);
            WinOperateSimulate.MouseLeftClickEvent(r.Left + Get(name + "_X"), r.Top + Get(name + "_Y") - dy, 0U);
            Thread.Sleep(500);
        }

        /// <summary>Reads the digits in a recorded text area by text recognition ("" when nothing is read).</summary>
        protected string ReadDigits(string name)
        {
            int x1 = Get(name + "_X1"), y1 = Get(name + "_Y1"), x2 = Get(name + "_X2"), y2 = Get(name + "_Y2");
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "image", name + ".png");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            WinApi.SwitchThisWindow(Fptk_hwnd, true);
            Thread.Sleep(300);
            if (!new ScreenCapture().CaptureScreen(Fptk_hwnd, Math.Min(x1, x2), Math.Min(y1, y2), Math.Abs(x2 - x1), Math.Abs(y2 - y1), file, 0)) return "";
            var root = JsonConvert.DeserializeObject<JsonImage.Root>(AisinoInvoiceCopy.localgeneralBasic(file, AisinoInvoiceCopy.getlocalAccessToken()));
            return new string(string.Concat(root.words_result.Select(w => w.words)).Where(char.IsDigit).ToArray());
        }

        /// <summary>Waits up to the given seconds for a visible window whose title contains the text.</summary>
        protected static IntPtr WaitWindow(string title, int seconds)
        {
            for (int i = 0; i < seconds * 4; i++, Thread.Sleep(250))
            {
                IntPtr h = WinApi.FindVisibleWindowByTitle(title);
                if (h != IntPtr.Zero) return h;
            }
            return IntPtr.Zero;
        }

        protected static bool CloseWindow(string title)
        {
            IntPtr h = WinApi.FindVisibleWindowByTitle(title);
            return h != IntPtr.Zero && WinApi.PostMessage(h, 0x0010, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>Types the path into the open-file dialog that the client shows and confirms it.</summary>
        protected static bool FillOpenDialog(string file)
        {
            IntPtr dlg = WaitWindow("打开", 10);
            if (dlg == IntPtr.Zero) return false;
            IntPtr edit = WinApi.FindWindowEx(dlg, IntPtr.Zero, "ComboBoxEx32", null);
            edit = edit == IntPtr.Zero ? WinApi.FindWindowEx(dlg, IntPtr.Zero, "Edit", null) : WinApi.FindWindowEx(WinApi.FindWindowEx(edit, IntPtr.Zero, "ComboBox", null), IntPtr.Zero, "Edit", null);
            if (edit == IntPtr.Zero) return false;
            WinApi.SendMessage(edit, 0x000C, IntPtr.Zero, file);
            WinApi.PostMessage(dlg, 0x0111, (IntPtr)1, IntPtr.Zero);
            Thread.Sleep(1000);
            return true;
        }

        protected static Exception ClientDb(string what) =>
            new NotSupportedException("不能直接写入开票软件的数据库（" + what + "）：其表结构不在本程序中，请改用清单导入或xml导入方式。");
    }

    /// <summary>航信 (Aisino) client.</summary>
    public class AisinoInvoiceCopy : InvoiceCopyBase
    {
        /// <summary>Window classes and titles of the clients (AisinoClassname, AisinoTitle, BaiwangClassname, ...), from GetAllSyskey.</summary>
        public static Dictionary<string, string> sysPrmams = GetAllSyskey();

        public AisinoInvoiceCopy(AisinoParameter parameter) : base(parameter) { }

        /// <summary>Every appSettings key of the program's configuration.</summary>
        public static Dictionary<string, string> GetAllSyskey() =>
            ConfigurationManager.AppSettings.AllKeys.ToDictionary(k => k, k => ConfigurationManager.AppSettings[k]);

        static string Setting(string key) => ConfigurationManager.AppSettings[key] ?? "";

        /// <summary>Access token of the text-recognition service (appSettings OcrTokenUrl, OcrApiKey, OcrSecretKey).</summary>
        public static string getlocalAccessToken()
        {
            using (var wc = new WebClient { Encoding = Encoding.UTF8 })
            {
                string url = Setting("OcrTokenUrl") + "?grant_type=client_credentials&client_id=" + Uri.EscapeDataString(Setting("OcrApiKey")) + "&client_secret=" + Uri.EscapeDataString(Setting("OcrSecretKey"));
                return (string)JObject.Parse(wc.DownloadString(url))["access_token"] ?? "";
            }
        }

        /// <summary>Sends the image to the text-recognition service (appSettings OcrUrl) and returns its JSON reply (words_result[].words).</summary>
        public static string localgeneralBasic(string imageFile, string accessToken)
        {
            using (var wc = new WebClient { Encoding = Encoding.UTF8 })
            {
                wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return wc.UploadString(Setting("OcrUrl") + "?access_token=" + Uri.EscapeDataString(accessToken), "image=" + Uri.EscapeDataString(Convert.ToBase64String(File.ReadAllBytes(imageFile))));
            }
        }

        string Key(string k, string d) => sysPrmams.TryGetValue(k, out var v) && !string.IsNullOrEmpty(v) ? v : d;

        /// <summary>True when the client's main window is open; it is kept in Fptk_hwnd.</summary>
        public bool CheckAisinoProcess()
        {
            Fptk_hwnd = WinApi.FindWindow(Key("AisinoClassname", "SOUIHOST"), Key("AisinoTitle", "布局"));
            return Fptk_hwnd != IntPtr.Zero;
        }

        /// <summary>True when the filling window of the category (专用/普通/电子普通) is open.</summary>
        public bool CheckAisinoKpForm(int category) => WinApi.FindVisibleWindowByTitle(Kind(category)) != IntPtr.Zero;

        /// <summary>Main window and the category's filling window both open; the main window is brought to the front.</summary>
        public bool CheckAisinoKpForm1(int category)
        {
            if (!CheckAisinoProcess() || !CheckAisinoKpForm(category)) return false;
            WinApi.SwitchThisWindow(Fptk_hwnd, true);
            return true;
        }

        public string SoftPath => WinApi.OwnerFolder(Fptk_hwnd);

        public string SoftVersion
        {
            get
            {
                WinApi.GetWindowThreadProcessId(Fptk_hwnd, out uint pid);
                return FileVersionInfo.GetVersionInfo(Process.GetProcessById((int)pid).MainModule.FileName).ProductVersion;
            }
        }

        public bool InsertTempData(FpCopyData fp, string softPath) => throw ClientDb("航信拷屏数据");
        public bool InsertTempData_Reshex(FpCopyData fp, string softPath) => throw ClientDb("航信拷屏数据");
        public void DeleteTempData(string fpdm, string fphm) => throw ClientDb("航信拷屏数据");
        public void WriteCustomerInfoWait(string name, string taxNo, string addressTel, string bankAccount, string remark, string payee, string reviewer) => throw ClientDb("购方信息");
        public bool SelectLoadInOrder(string billId) => throw ClientDb("xml导入单据选择");

        public void OpenCopyWindow() => Click("Import");
        public void SelectSourceFp() => Click("Confirm");

        /// <summary>
        /// Waits (up to 30 s) for the issued invoice's code and number in the filling window: 100 when
        /// both are read (printing then follows), -2 when they cannot be read. The amount on the
        /// face is not on screen in a recorded area, so -1 (amount mismatch) is not produced.
        /// </summary>
        public int CheckFpAmount(bool checkOnly, decimal amount, ref string fphm, ref string fpdm, ref string date, ref bool printing)
        {
            for (int i = 0; i < 15; i++, Thread.Sleep(2000))
            {
                fpdm = ReadDigits("InvoiceCode");
                fphm = ReadDigits("InvoiceNo");
                if (fpdm.Length > 0 && fphm.Length > 0)
                {
                    date = DateTime.Now.ToString("yyyy-MM-dd");
                    printing = !checkOnly;
                    return 100;
                }
            }
            return -2;
        }

        public bool PrintFp() => WaitWindow("打印", 10) != IntPtr.Zero;
        public void PrintFpDoc() => Click("Print");
        public void ClosePrintWindow() => CloseWindow("打印");
        public void CloseFpqrWindow() => CloseWindow("二维码");

        public bool OpenQDLoadIn(int category) { Click("QDLoadIn"); return WinApi.FindVisibleWindowByTitle("清单") != IntPtr.Zero; }
        public bool ClickExcelLoad() { Click("ExcelLoad"); return WaitWindow("打开", 10) != IntPtr.Zero; }
        public bool LoadExcelFile(string file) => FillOpenDialog(file);
        public void ComplateQD(bool complete) { if (complete) Click("QDComplate"); else CloseWindow("清单"); }
        public bool OpenLoadXml(string flagJSKP) { Click("LoadXml"); return WaitWindow("打开", 10) != IntPtr.Zero; }
        public bool LoadXmlFile(string file, string billId) => FillOpenDialog(file);
        public string GetFpdm(int category) => ReadDigits("InvoiceCode");
        public string GetFphm(int category) => ReadDigits("InvoiceNo");

        public void RunPrint(bool isPrint)
        {
            if (!isPrint) return;
            Click("Print");
            if (PrintFp()) Click("Print");
        }
    }

    /// <summary>百旺 client; with SystemType neither 航天 nor 百旺 the tax UKey client (points named BW... and UK...).</summary>
    public class BaiWangInvoiceCopy : InvoiceCopyBase
    {
        public BaiWangInvoiceCopy(BaiWangParameter parameter) : base(parameter)
        {
            prefix = (new PageGlobal().GetGlobalParameter()?.SystemType ?? "").Contains("百旺") ? "BW" : "UK";
        }

        string Key(string k, string d) => AisinoInvoiceCopy.sysPrmams.TryGetValue(k, out var v) && !string.IsNullOrEmpty(v) ? v : d;

        bool Check(int category, bool switchTo, string cls, string title)
        {
            Fptk_hwnd = WinApi.FindVisibleWindow(cls, title);
            if (Fptk_hwnd == IntPtr.Zero || WinApi.FindVisibleWindowByTitle(Kind(category)) == IntPtr.Zero) return false;
            if (switchTo) WinApi.SwitchThisWindow(Fptk_hwnd, true);
            return true;
        }

        public bool CheckBaiWangKpState(int category, bool switchTo) => Check(category, switchTo, Key("BaiwangClassname", "Qt5QWindowIcon"), Key("BaiwangTitle", "新开票软件"));

        public bool CheckBaiWangKpStateUkey(int category, bool switchTo) => Check(category, switchTo, Key("UkeyClassname", "Qt5QWindowIcon"), Key("UkeyTitle", "增值税发票开票软件（税务UKey版）"));

        public void CheckBaiWangStateNew(int category, bool switchTo)
        {
            if (!(prefix == "BW" ? CheckBaiWangKpState(category, switchTo) : CheckBaiWangKpStateUkey(category, switchTo)))
                throw new Exception("请打开开票软件并打开" + Kind(category) + "填开窗口");
        }

        /// <summary>(folder of the logged-in taxpayer, its data file) from LoginSet.ini beside the running newskkp client.</summary>
        Tuple<string, string> KpDb()
        {
            var p = Process.GetProcessesByName("newskkp").FirstOrDefault();
            if (p == null) return Tuple.Create("", "");
            string dir = Path.GetDirectoryName(p.MainModule.FileName) + "\\", section = "";
            foreach (string line in File.ReadAllLines(dir + "LoginSet.ini"))
            {
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Trim('[', ']');
                if (line.StartsWith("NSRSBH=") && Directory.Exists(dir + line.Substring(7) + "\\"))
                    return Tuple.Create(dir + line.Substring(7) + "\\", dir + line.Substring(7) + "\\" + section + "_V2.dat");
            }
            return Tuple.Create("", "");
        }

        public string GetBaiWangNewKpDbFolder() => KpDb().Item1;
        public string GetBaiWangNewKpDbPath() => KpDb().Item2;

        public string GetThis_czy(string logDbPath) => throw ClientDb("操作员");
        public string GetThis_yhzh(string systemDbPath) => throw ClientDb("收款账号");
        public string GetThis_skr(string kpDbPath) => throw ClientDb("收款人");
        public string GetThis_fhr(string kpDbPath) => throw ClientDb("复核人");
        public bool PutTempCopyData(string kpDbPath, BaiWangFpCopyData data) => throw ClientDb("百旺拷屏数据");
        public void DeleteTempCopyData(string kpDbPath) => throw ClientDb("百旺拷屏数据");
        public int CheckFpKjState(string kpDbPath, string fpdm, string fphm) => throw ClientDb("开具状态");

        public void OpenCoyWindow(int category) => CheckBaiWangStateNew(category, true);

        /// <summary>The import button opens a menu whose copy-screen item sits 75 px above it.</summary>
        public void SelectTempCopyKpData() { Click("Import"); Thread.Sleep(1000); Click("Import", 75); }
        public string NewCopyFpdm() => ReadDigits("InvoiceCode");
        public string NewCopyFphm() => ReadDigits("InvoiceNo");
        public void KaiJuNewCopyFp(int category) => Click("Confirm");
        public void CloseKjMsgWindow() => CloseWindow("提示");
    }

    /// <summary>Reads the 百旺 client's data files (SQLite).</summary>
    public class BaiWangV2Db
    {
        /// <summary>Runs the query on the file; version is the data-file generation (_V2) the caller expects.</summary>
        public DataTable GetTable(string dbFile, string sql, int version)
        {
            if (!File.Exists(dbFile)) return null;
            using (var c = new SQLiteConnection("Data Source=" + dbFile + ";Read Only=True"))
            using (var a = new SQLiteDataAdapter(sql, c))
            {
                var t = new DataTable();
                a.Fill(t);
                return t;
            }
        }
    }
}

// Drives the desktop invoicing clients (航信/Aisino, 百旺/BaiWang and the tax UKey client) through their windows: needs Windows.
// Click points <name>_X/_Y and text areas <name>_X1/_Y1/_X2/_Y2 are the ones FrmPositionTool records (offsets from the client window).
// Stand-in layout of a client's data (the clients' own tables are not known here; these are the plainest ones the members below
// read and write, columns named as the fields of FpCopyData and BaiWangFpCopyData):
//   航信, the Access file FpCopy.mdb in the client's folder (SoftPath):
//     TempFp (fpdm, fphm, FpCopyData's fields fpzl..hjse): the copy-screen invoice, under code 88889999 and number 3333355555;
//     TempFpmx (fpdm, fphm, xh, FpCopyData_Info's fields fpzl..lslvbs, FPHXZ): its lines, xh from 1;
//     TempGfxx (gfmc, gfsh, gfdzdh, gfyhzh, bz, skr, fhr): the buyer that the list import (清单导入) takes;
//     XmlLoadIn (djbh, xz): the bills the client has loaded from xml files; xz 1 marks the one to issue.
//   百旺 (SQLite): log_V2.dat Dlrz (czy, dlsj): logins, the latest one's operator is the current one; system_V2.dat Xfxx (yhzh):
//     the seller's bank and account; the taxpayer's kp file: Kpsz (skr, fhr): payee and reviewer set in the client,
//     TempCopyFp and TempCopyFpmx (BaiWangFpCopyData's and BaiWangFpCopyData_Info's fields): the copy-screen invoice and lines,
//     Fpxx (fpdm, fphm, fpzt): the invoices issued, fpzt 10 once issued.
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
using WHC.Framework.Commons;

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

        /// <summary>The fields of a copy-data class that are columns of the stand-in layout (its strings and numbers).</summary>
        protected static string[] Columns(Type t) => t.GetFields().Where(f => f.FieldType == typeof(string) || f.FieldType == typeof(int)).Select(f => f.Name).ToArray();

        protected static object[] Values(object o, string[] columns) => columns.Select(c => o.GetType().GetField(c).GetValue(o)).ToArray();

        protected static string Insert(string table, string[] columns) =>
            "insert into " + table + " (" + string.Join(",", columns) + ") values (" + string.Join(",", columns.Select(c => "?")) + ")";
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

        string softPath;

        /// <summary>The client's folder: the one of its window's program unless set.</summary>
        public string SoftPath { get => softPath ?? WinApi.OwnerFolder(Fptk_hwnd); set => softPath = value; }

        static OleDbHelper Db(string folder) => new OleDbHelper(Path.Combine(folder, "FpCopy.mdb"));

        public string SoftVersion
        {
            get
            {
                WinApi.GetWindowThreadProcessId(Fptk_hwnd, out uint pid);
                return FileVersionInfo.GetVersionInfo(Process.GetProcessById((int)pid).MainModule.FileName).ProductVersion;
            }
        }

        /// <summary>Writes the copy-screen invoice and its lines (TempFp, TempFpmx) under code 88889999 and number 3333355555.</summary>
        public bool InsertTempData(FpCopyData fp, string softPath)
        {
            var db = Db(softPath);
            string[] head = Columns(typeof(FpCopyData)), line = Columns(typeof(FpCopyData_Info));
            db.ExecuteNoQuery(Insert("TempFp", new[] { "fpdm", "fphm" }.Concat(head).ToArray()), new object[] { "88889999", "3333355555" }.Concat(Values(fp, head)).ToArray());
            for (int i = 0; i < fp.DataList.Count; i++)
                db.ExecuteNoQuery(Insert("TempFpmx", new[] { "fpdm", "fphm", "xh" }.Concat(line).ToArray()), new object[] { "88889999", "3333355555", i + 1 }.Concat(Values(fp.DataList[i], line)).ToArray());
            return true;
        }

        /// <summary>Client versions other than 201912: the stand-in layout is the same for every version.</summary>
        public bool InsertTempData_Reshex(FpCopyData fp, string softPath) => InsertTempData(fp, softPath);

        /// <summary>Removes the copy-screen invoice of that code and number and its lines (nothing when the client has no data file).</summary>
        public void DeleteTempData(string fpdm, string fphm)
        {
            if (!File.Exists(Path.Combine(SoftPath, "FpCopy.mdb"))) return;
            foreach (string table in new[] { "TempFp", "TempFpmx" })
                Db(SoftPath).ExecuteNoQuery("delete from " + table + " where fpdm=? and fphm=?", fpdm, fphm);
        }

        /// <summary>Puts the buyer that the list import takes in place of the one before (TempGfxx).</summary>
        public void WriteCustomerInfoWait(string name, string taxNo, string addressTel, string bankAccount, string remark, string payee, string reviewer)
        {
            var db = Db(SoftPath);
            db.ExecuteNoQuery("delete from TempGfxx");
            db.ExecuteNoQuery("insert into TempGfxx (gfmc, gfsh, gfdzdh, gfyhzh, bz, skr, fhr) values (?, ?, ?, ?, ?, ?, ?)", name, taxNo, addressTel, bankAccount, remark, payee, reviewer);
        }

        /// <summary>Marks the bill loaded from its xml file as the one to issue (XmlLoadIn); false when the client has not loaded it.</summary>
        public bool SelectLoadInOrder(string billId)
        {
            var db = Db(SoftPath);
            if (db.ExecuteNoQuery("update XmlLoadIn set xz=1 where djbh=?", billId) == 0) return false;
            db.ExecuteNoQuery("update XmlLoadIn set xz=0 where djbh<>?", billId);
            return true;
        }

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

        static readonly BaiWangV2Db db = new BaiWangV2Db();

        /// <summary>The first value the query reads from the file, "" when the file or the row is missing.</summary>
        static string First(string file, string sql, params object[] values)
        {
            DataTable t = db.GetTable(file, sql, 2, values);
            return t != null && t.Rows.Count > 0 ? t.Rows[0][0].ToString() : "";
        }

        public string GetThis_czy(string logDbPath) => First(logDbPath, "select czy from Dlrz order by dlsj desc limit 1");
        public string GetThis_yhzh(string systemDbPath) => First(systemDbPath, "select yhzh from Xfxx limit 1");
        public string GetThis_skr(string kpDbPath) => First(kpDbPath, "select skr from Kpsz limit 1");
        public string GetThis_fhr(string kpDbPath) => First(kpDbPath, "select fhr from Kpsz limit 1");

        /// <summary>Writes the copy-screen invoice and its lines (TempCopyFp, TempCopyFpmx); false when there is no kp file.</summary>
        public bool PutTempCopyData(string kpDbPath, BaiWangFpCopyData data)
        {
            if (!File.Exists(kpDbPath)) return false;
            string[] head = Columns(typeof(BaiWangFpCopyData)), line = Columns(typeof(BaiWangFpCopyData_Info));
            db.Execute(kpDbPath, Insert("TempCopyFp", head), Values(data, head));
            foreach (var l in data.Sub_Data) db.Execute(kpDbPath, Insert("TempCopyFpmx", line), Values(l, line));
            return true;
        }

        public void DeleteTempCopyData(string kpDbPath)
        {
            if (!File.Exists(kpDbPath)) return;
            db.Execute(kpDbPath, "delete from TempCopyFp");
            db.Execute(kpDbPath, "delete from TempCopyFpmx");
        }

        /// <summary>The issue state of the invoice (Fpxx.fpzt: 10 issued), 0 while the client has not recorded it.</summary>
        public int CheckFpKjState(string kpDbPath, string fpdm, string fphm)
        {
            string state = First(kpDbPath, "select fpzt from Fpxx where fpdm=? and fphm=?", fpdm, fphm);
            return state == "" ? 0 : Convert.ToInt32(state);
        }

        public void OpenCoyWindow(int category) => CheckBaiWangStateNew(category, true);

        /// <summary>The import button opens a menu whose copy-screen item sits 75 px above it.</summary>
        public void SelectTempCopyKpData() { Click("Import"); Thread.Sleep(1000); Click("Import", 75); }
        public string NewCopyFpdm() => ReadDigits("InvoiceCode");
        public string NewCopyFphm() => ReadDigits("InvoiceNo");
        public void KaiJuNewCopyFp(int category) => Click("Confirm");
        public void CloseKjMsgWindow() => CloseWindow("提示");
    }

    /// <summary>Reads and writes the 百旺 client's data files (SQLite).</summary>
    public class BaiWangV2Db
    {
        static SQLiteCommand Command(SQLiteConnection c, string sql, object[] values)
        {
            var cmd = new SQLiteCommand(sql, c);
            foreach (var v in values) cmd.Parameters.Add(new SQLiteParameter { Value = v ?? DBNull.Value });
            return cmd;
        }

        /// <summary>Runs the query on the file, values bound to its ? in order; version is the data-file generation (_V2) the caller expects.</summary>
        public DataTable GetTable(string dbFile, string sql, int version, params object[] values)
        {
            if (!File.Exists(dbFile)) return null;
            using (var c = new SQLiteConnection("Data Source=" + dbFile + ";Read Only=True"))
            using (var a = new SQLiteDataAdapter(Command(c, sql, values)))
            {
                var t = new DataTable();
                a.Fill(t);
                return t;
            }
        }

        /// <summary>Runs the statement on the existing file, values bound to its ? in order.</summary>
        public int Execute(string dbFile, string sql, params object[] values)
        {
            using (var c = new SQLiteConnection("Data Source=" + dbFile + ";FailIfMissing=True"))
            {
                c.Open();
                using (var cmd = Command(c, sql, values)) return cmd.ExecuteNonQuery();
            }
        }
    }
}

// user32/gdi automation of the invoicing clients' windows: needs Windows (P/Invoke into user32 cannot run under Mono on Linux).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace GarvoDex.KP
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left, Top, Right, Bottom;
    }

    public struct WindowInfo
    {
        public IntPtr Handle;
        public string ClassName, WindowText;
        public RECT Rect;
    }

    public static class WinApi
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)] public static extern IntPtr FindWindow(string cls, string title);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)] public static extern IntPtr FindWindowEx(IntPtr parent, IntPtr after, string cls, string title);
        [DllImport("user32.dll", EntryPoint = "GetClassNameA")] public static extern int GetClassName(IntPtr h, byte[] buf, int max);
        [DllImport("user32.dll", EntryPoint = "GetWindowTextA")] public static extern int GetWindowText(IntPtr h, byte[] buf, int max);
        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetWindowTextW")] static extern int GetWindowTextW(IntPtr h, StringBuilder buf, int max);
        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetClassNameW")] static extern int GetClassNameW(IntPtr h, StringBuilder buf, int max);
        [DllImport("user32.dll")] public static extern bool GetWindowRect(IntPtr h, ref RECT r);
        [DllImport("user32.dll")] public static extern bool IsWindowVisible(IntPtr h);
        [DllImport("user32.dll")] public static extern bool SetCursorPos(int x, int y);
        [DllImport("user32.dll")] public static extern IntPtr WindowFromPoint(Point p);
        [DllImport("user32.dll", EntryPoint = "SwitchToThisWindow")] public static extern void SwitchThisWindow(IntPtr h, bool altTab);
        [DllImport("user32.dll")] public static extern bool PostMessage(IntPtr h, int msg, IntPtr w, IntPtr l);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)] public static extern IntPtr SendMessage(IntPtr h, int msg, IntPtr w, string l);
        [DllImport("user32.dll")] public static extern void mouse_event(uint flags, int dx, int dy, uint data, UIntPtr extra);
        [DllImport("user32.dll")] public static extern uint GetWindowThreadProcessId(IntPtr h, out uint pid);
        delegate bool EnumProc(IntPtr h, IntPtr l);
        [DllImport("user32.dll")] static extern bool EnumWindows(EnumProc f, IntPtr l);

        public static WindowInfo GetWindowInfo(IntPtr h)
        {
            var t = new StringBuilder(512); var c = new StringBuilder(256); var r = default(RECT);
            GetWindowTextW(h, t, t.Capacity); GetClassNameW(h, c, c.Capacity); GetWindowRect(h, ref r);
            return new WindowInfo { Handle = h, WindowText = t.ToString(), ClassName = c.ToString(), Rect = r };
        }

        /// <summary>First visible top-level window whose title contains the text (zero if none).</summary>
        public static IntPtr FindVisibleWindowByTitle(string part)
        {
            IntPtr found = IntPtr.Zero;
            EnumWindows((h, l) => { if (IsWindowVisible(h) && GetWindowInfo(h).WindowText.Contains(part)) { found = h; return false; } return true; }, IntPtr.Zero);
            return found;
        }

        /// <summary>The last visible top-level window with this class and title, as FrmPositionTool walks them.</summary>
        public static IntPtr FindVisibleWindow(string cls, string title)
        {
            IntPtr after = IntPtr.Zero, hit = IntPtr.Zero;
            for (int i = 0; i < 1000 && (after = FindWindowEx(IntPtr.Zero, after, cls, title)) != IntPtr.Zero; i++)
                if (IsWindowVisible(after)) hit = after;
            return hit;
        }

        /// <summary>The folder (with trailing backslash) of the program that owns the window.</summary>
        public static string OwnerFolder(IntPtr h)
        {
            GetWindowThreadProcessId(h, out uint pid);
            return Path.GetDirectoryName(Process.GetProcessById((int)pid).MainModule.FileName) + "\\";
        }
    }

    public static class WinOperateSimulate
    {
        /// <summary>Moves the cursor to the screen point and clicks the left button there.</summary>
        public static void MouseLeftClickEvent(int x, int y, uint data)
        {
            WinApi.SetCursorPos(x, y);
            WinApi.mouse_event(0x0002 | 0x0004, 0, 0, data, UIntPtr.Zero);
        }

        /// <summary>Posts a left click at client offsets (x, y) to the window, without moving the cursor.</summary>
        public static void MouseLeftClickOfSendMessage(IntPtr hwnd, int x, int y)
        {
            var l = (IntPtr)((y << 16) | (x & 0xFFFF));
            WinApi.PostMessage(hwnd, 0x0201, (IntPtr)1, l);
            WinApi.PostMessage(hwnd, 0x0202, IntPtr.Zero, l);
        }
    }

    /// <summary>Low-level (WH_MOUSE_LL) mouse hook shared by the process; handlers get the message code and the hook data.</summary>
    public class MouseHook
    {
        [StructLayout(LayoutKind.Sequential)] public struct POINT { public int x, y; }
        [StructLayout(LayoutKind.Sequential)] public struct MouseHookStruct { public POINT pt; public int mouseData, flags, time; public IntPtr dwExtraInfo; }
        public delegate void MyMouseEventHandler(int wParam, MouseHookStruct mouseMsg);
        delegate IntPtr HookProc(int code, IntPtr w, IntPtr l);
        [DllImport("user32.dll")] static extern IntPtr SetWindowsHookEx(int id, HookProc f, IntPtr mod, uint thread);
        [DllImport("user32.dll")] static extern bool UnhookWindowsHookEx(IntPtr h);
        [DllImport("user32.dll")] static extern IntPtr CallNextHookEx(IntPtr h, int code, IntPtr w, IntPtr l);
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)] static extern IntPtr GetModuleHandle(string name);

        static MouseHook instance;
        readonly HookProc proc;
        IntPtr hook;
        event MyMouseEventHandler handlers;

        MouseHook() { proc = Callback; }

        public static MouseHook GetMouseHook() => instance ?? (instance = new MouseHook());

        public void AddMouseHandler(MyMouseEventHandler h) { handlers -= h; handlers += h; }

        public void Start()
        {
            if (hook == IntPtr.Zero) hook = SetWindowsHookEx(14, proc, GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName), 0);
        }

        public void Stop()
        {
            if (hook != IntPtr.Zero) UnhookWindowsHookEx(hook);
            hook = IntPtr.Zero;
            handlers = null;
        }

        IntPtr Callback(int code, IntPtr w, IntPtr l)
        {
            if (code >= 0) handlers?.Invoke(w.ToInt32(), Marshal.PtrToStructure<MouseHookStruct>(l));
            return CallNextHookEx(hook, code, w, l);
        }
    }

    public class ScreenCapture
    {
        /// <summary>Saves the area at offset (x, y) of the window, width by height, as a PNG file (test{category}.png by the caller).</summary>
        public bool CaptureScreen(IntPtr hwnd, int x, int y, int width, int height, string fileName, int category)
        {
            var r = default(RECT);
            if (width <= 0 || height <= 0 || !WinApi.GetWindowRect(hwnd, ref r)) return false;
            using (var bmp = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bmp)) g.CopyFromScreen(r.Left + x, r.Top + y, 0, 0, bmp.Size);
                bmp.Save(fileName, ImageFormat.Png);
            }
            return File.Exists(fileName);
        }
    }

    /// <summary>Half-transparent frame the user moves and sizes over an area; double-click or Enter accepts, Esc cancels.</summary>
    public class RectangleForm : Form
    {
        public RectangleForm()
        {
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.Manual;
            Opacity = 0.5; TopMost = true; ShowInTaskbar = false; KeyPreview = true; BackColor = Color.Red;
            Text = "调整到文字区域后双击确定";
            DoubleClick += (s, e) => DialogResult = DialogResult.OK;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) DialogResult = DialogResult.OK; else if (e.KeyCode == Keys.Escape) DialogResult = DialogResult.Cancel; };
        }
    }

    /// <summary>Reply of the text-recognition service.</summary>
    public class JsonImage
    {
        public class Words_resultItem { public string words { get; set; } }
        public class Root { public List<Words_resultItem> words_result { get; set; } = new List<Words_resultItem>(); }
    }
}

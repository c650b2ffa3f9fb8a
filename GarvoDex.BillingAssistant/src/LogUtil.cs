using System;
using System.IO;
using System.Windows.Forms;

namespace GarvoDex.KP
{
    /// <summary>
    /// Appends lines to the log files in the Log folder beside the program.
    /// </summary>
    public static class LogUtil
    {
        public static void DebugLog(string message)
        {
            Log(false, message);
        }

        public static void Log(bool isError, string message)
        {
            writefilenamelog("log.txt", (isError ? "[错误] " : "") + message);
        }

        public static void writefilenamelog(string fileName, string message)
        {
            string dir = Path.Combine(Application.StartupPath, "Log");
            Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, fileName), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message + Environment.NewLine);
        }
    }
}

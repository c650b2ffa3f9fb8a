// Stand-in for WHC.Framework.Commons helpers (not served here): config, log file, encryption, registry, network and table helpers.
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace WHC.Framework.Commons
{
    /// <summary>appSettings and connectionStrings of the running program's own .config file.</summary>
    public class AppConfig
    {
        static Configuration Open() => ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

        public string AppConfigGet(string keyName) => Open().AppSettings.Settings[keyName]?.Value ?? "";

        public void AppConfigSet(string keyName, string keyValue)
        {
            var c = Open();
            var s = c.AppSettings.Settings;
            if (s[keyName] == null) s.Add(keyName, keyValue); else s[keyName].Value = keyValue;
            c.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        public string GetConnectionString(string key) => Open().ConnectionStrings.ConnectionStrings[key]?.ConnectionString ?? "";

        public void SetConnectionString(string key, string value)
        {
            var c = Open();
            var s = c.ConnectionStrings.ConnectionStrings;
            if (s[key] == null) s.Add(new ConnectionStringSettings(key, value)); else s[key].ConnectionString = value;
            c.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("connectionStrings");
        }
    }

    /// <summary>Appends to Log/yyyy-MM-dd.log beside the program.</summary>
    public class LogTextHelper
    {
        static readonly object gate = new object();

        public static void Error(Exception ex) => Error(null, ex);

        public static void Error(object message, Exception ex)
        {
            lock (gate)
            {
                string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} ERROR {message} {ex}{Environment.NewLine}", Encoding.UTF8);
            }
        }
    }

    /// <summary>AES with a key and IV derived from the caller's key string; Base64 text.</summary>
    public sealed class EncryptHelper
    {
        static ICryptoTransform Make(string key, bool enc)
        {
            var aes = Aes.Create();
            aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(key ?? ""));
            aes.IV = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key ?? ""));
            return enc ? aes.CreateEncryptor() : aes.CreateDecryptor();
        }

        public static string EncryptStr(string source, string key)
        {
            if (string.IsNullOrEmpty(source)) return "";
            var b = Encoding.UTF8.GetBytes(source);
            return Convert.ToBase64String(Make(key, true).TransformFinalBlock(b, 0, b.Length));
        }

        public static string UnEncryptStr(string source, string key)
        {
            if (string.IsNullOrEmpty(source)) return "";
            var b = Convert.FromBase64String(source);
            return Encoding.UTF8.GetString(Make(key, false).TransformFinalBlock(b, 0, b.Length));
        }
    }

    /// <summary>Values under HKCU\Software\&lt;program name&gt; (Mono keeps the registry in files).</summary>
    public sealed class RegistryHelper
    {
        public static string GetValue(string key)
        {
            using (var k = Registry.CurrentUser.OpenSubKey(@"Software\" + (Assembly.GetEntryAssembly()?.GetName().Name ?? "WHC")))
                return k?.GetValue(key)?.ToString() ?? "";
        }
    }

    static class Nic
    {
        internal static NetworkInterface[] Up() => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback).ToArray();
    }

    public sealed class NetworkUtil
    {
        public static string GetLocalIP() => Nic.Up().SelectMany(n => n.GetIPProperties().UnicastAddresses)
            .Select(a => a.Address).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString() ?? "127.0.0.1";
    }

    public sealed class HardwareInfoHelper
    {
        public static string GetMacAddress() => string.Join(":", (Nic.Up().Select(n => n.GetPhysicalAddress().GetAddressBytes())
            .FirstOrDefault(b => b.Length > 0) ?? new byte[0]).Select(b => b.ToString("X2")));
    }

    public class DataTableHelper
    {
        /// <summary>A table with one string column per comma-separated name.</summary>
        public static DataTable CreateTable(string nameString)
        {
            var t = new DataTable();
            foreach (var n in nameString.Split(',')) t.Columns.Add(n.Trim(), typeof(string));
            return t;
        }
    }

    public static class StringExtensions
    {
        public static decimal ToDecimal(this string s, decimal defaultValue = 0m) => decimal.TryParse(s, out var d) ? d : defaultValue;
    }
}

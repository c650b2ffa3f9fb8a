// Stand-in for ExtensionHelper.ExtensionClass (not served here): conversion, dictionary and string-cutting extensions.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ExtensionHelper
{
    public static class ExtensionClass
    {
        /// <summary>Converts value to T; null, DBNull or an unconvertible value gives defaultValue.</summary>
        public static T ConvertType<T>(this object value, T defaultValue)
        {
            if (value == null || value is DBNull) return defaultValue;
            if (value is T t) return t;
            try
            {
                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                return (T)(type.IsEnum ? Enum.Parse(type, value.ToString()) : Convert.ChangeType(value, type));
            }
            catch (Exception) { return defaultValue; }
        }

        public static T GetValue<T>(this IDictionary<string, object> d, string key, T defaultValue = default(T))
            => d != null && d.TryGetValue(key, out var v) ? v.ConvertType(defaultValue) : defaultValue;

        /// <summary>Longest prefix that fits in length bytes, a char above 255 counting two.</summary>
        public static string CutByteString(this string s, int length)
        {
            if (string.IsNullOrEmpty(s)) return "";
            int n = 0, i = 0;
            for (; i < s.Length; i++)
            {
                n += s[i] > 255 ? 2 : 1;
                if (n > length) break;
            }
            return s.Substring(0, i);
        }

        public static string InsusSubstring(this string s, int length) => CutByteString(s, length);

        public static string RegReplace(this string s, string pattern, string replacement) => Regex.Replace(s ?? "", pattern, replacement);
    }
}

/*
 * Compresses a string's UTF-8 bytes with GZip and returns them as Base64 text.
 */
using Microsoft.CSharp;
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GarvoDex.BillingAssistant.UI.Other
{
    public class ZipHelper
    {
        /// <summary>
        /// 获取GZip压缩字符串结果
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Zip(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            byte[] array;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Compress))
                {
                    gZipStream.Write(bytes, 0, bytes.Length);
                    gZipStream.Flush();
                }
                // This read comes after the GZipStream block has disposed that stream, which
                // writes the final GZip data. Disposing GZipStream also closes memoryStream, but
                // MemoryStream.ToArray still works after Close.
                array = memoryStream.ToArray();
            }
            return System.Convert.ToBase64String(array);
        }
    }
}

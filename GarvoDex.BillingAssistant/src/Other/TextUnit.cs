/*
 * Cuts a string to a byte budget. A character above code 255 counts as two bytes and any other
 * character as one; null or empty input returns an empty string.
 */
using Microsoft.CSharp;
using System;
using System.IO.Compression;
using System.Text;

namespace GarvoDex.BillingAssistant.UI.Other
{
    public static class TextUnit
    {
        public static string CutByteString(string str, int len)
        {
            string text = string.Empty;
            bool flag = string.IsNullOrEmpty(str);
            string result;
            if (flag)
            {
                result = text;
            }
            else
            {
                // The Encoding.Default byte count only decides whether a cut is needed; the loop
                // then finds the cut point with the two-byte rule.
                int byteCount = Encoding.Default.GetByteCount(str);
                int length = str.Length;
                int num = 0;
                // The cut point starts at the full length, so if the loop never reaches len, the
                // whole string is kept.
                int num2 = length;
                bool flag2 = byteCount > len;
                if (flag2)
                {
                    for (int i = 0; i < length; i++)
                    {
                        bool flag3 = Convert.ToInt32(str.ToCharArray()[i]) > 255;
                        if (flag3)
                        {
                            num += 2;
                        }
                        else
                        {
                            num++;
                        }
                        // A two-byte character that would pass len is dropped. For "a中" with len
                        // 2, when the byte count exceeds 2, the running count goes 1 then 3, so
                        // num2 is 1 and the result is "a".
                        bool flag4 = num > len;
                        if (flag4)
                        {
                            num2 = i;
                            break;
                        }
                        // An exact hit keeps the current character. For "ab" with len 2, the count
                        // reaches 2 at i 1, so num2 is 2.
                        bool flag5 = num == len;
                        if (flag5)
                        {
                            num2 = i + 1;
                            break;
                        }
                    }
                    bool flag6 = num2 >= 0;
                    if (flag6)
                    {
                        text = str.Substring(0, num2);
                    }
                }
                else
                {
                    text = str;
                }
                result = text;
            }
            return result;
        }
    }
}

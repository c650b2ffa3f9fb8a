/*
 * Exposes read-only constants; the template's lines are joined with CRLF and carry $key1$, $key2$
 * and $path$ tokens.
 */
namespace GarvoDex.SqlHelper
{
    public class CommonInfo
    {
        public static int SqlVersionNumber { get { return 3046; } }

        /// <summary>
        /// 百网key文件模版
        /// [option]
        /// one=$key1$
        /// two=$key2$
        /// path=$path$
        /// </summary>
        public static string BaiWangKeyFileTemplate { get { return "[option]\r\none=$key1$\r\ntwo=$key2$\r\npath=$path$"; } }
    }
}

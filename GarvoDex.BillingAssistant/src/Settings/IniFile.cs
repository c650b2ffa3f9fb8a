/*
 * Wraps the Windows profile-string API for one file path: each read and write goes straight to the
 * file, with no caching in the object.
 */
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;

namespace GarvoDex.BillingAssistant.UI.Settings
{
    public class IniFile
    {
        public string Path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filepath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key,
            string def, System.Text.StringBuilder retval, int size, string filePath);

        public IniFile(string path)
        {
            Path = path; //声明INI文件的位置
        }

        /// <summary>
        /// WritePrivateProfileString creates the file when it is missing; its return value is
        /// ignored, so a failed write goes unnoticed.
        /// </summary>
        public void WriteContentValue(string section, string key, string iValue)
        {
            if (!File.Exists(Path))//如果此文件不存在
            {
                
            }
            WritePrivateProfileString(section, key, iValue, this.Path); //这是INI操作函数，前者API中有声明
        }

        public string ReadContentValue(string Section, string key)//从INI文件中，将指定的Key的值读出并返回。
        //Section=要读取的段落名。Key=要读取的键。
        {   //将INI文件中的指定Key值读出，并存到StrTemp中
            // Reads into a 65535-character buffer, so longer values are cut; a missing section,
            // key or file returns an empty string.
            System.Text.StringBuilder temp = new System.Text.StringBuilder(65535);
            GetPrivateProfileString(Section, key, "", temp, 65535, Path);
            return temp.ToString();
        }

    }
}

/*
 * Stores settings objects as per-type records in one file beside the executable, reading and
 * writing them by reflection over their public properties. The XML pair writes an element named
 * after the object's type under a root element and reads its attributes back. The INI pair uses
 * the same file path through the Windows profile-string APIs, with the type name as the section.
 * Both readers fill only integer properties, report a bad file with a message box, and return
 * constructor defaults for anything not read. Setting derives two shared length limits from the
 * configured system type.
 */
using System;
using System.IO;
using System.Text;
using WHC.Pager.Entity;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;

namespace GarvoDex.BillingAssistant.UI.Settings
{
    public class globalSetting
    {
        /// <summary>
        /// These shared limits are overwritten by Setting. Their initial values match the branch
        /// taken when SystemType contains "航天".
        /// </summary>
        public static int ProductNamelenth = 100;
        public static int ProductGGXHlenth = 36;

        /// <summary>
        /// Computed once when the class is first used. The XML and INI methods all use this same
        /// path.
        /// </summary>
        private static string FileName = Application.StartupPath + "\\Positionconfig.xml";

        public static T GetParamete<T>() where T : new()
        {
            T par = new T();
            if (File.Exists(FileName))
            {
                // The element name is the simple runtime type name, so two settings classes with
                // the same name share one element.
                string Node = par.GetType().Name;
                try
                {
                    XmlDocument settings = new XmlDocument();
                    settings.Load(FileName);
                    // Only the first element with this name anywhere in the file is read. If there
                    // is none, every property keeps its constructor default.
                    XmlElement xe = settings.GetElementsByTagName(Node)[0] as XmlElement;
                    if (xe != null)
                    {
                        foreach (var property in par.GetType().GetProperties())
                        {
                            string name = property.Name;
                            if (xe.HasAttribute(property.Name))
                            {
                                // Each matching attribute is converted to int and assigned, so
                                // only int properties can load. A non-numeric value or a non-int
                                // property throws and shows the message box, and properties set
                                // before that keep their new values. For example, X="12" sets an
                                // int X to 12.
                                int val = Convert.ToInt32(xe.GetAttribute(property.Name));
                                property.SetValue(par, val, null);
                            }
                        }
                    }
                }
                catch
                {
                    MessageBox.Show("坐标文件有误，请检查");
                }
            }
            return par;
        }

        /// <summary>
        /// Filter keeps only properties whose names start with it. A null or blank Filter keeps all
        /// of them. A null property value throws, and the whole save is then dropped with a message box.
        /// </summary>
        public static void SaveSettings<T>(T par, string Filter = null)
        {
            try
            {
                string Node = par.GetType().Name;

                if (File.Exists(FileName))
                {
                    XmlDocument settings = new XmlDocument();
                    settings.Load(FileName);
                    XmlNode Root = settings.SelectSingleNode("/root");
                    // A file that loads but has no /root element is rewritten from scratch, so
                    // afterwards it holds only this type's element.
                    if (Root == null)
                    {

                        XmlDocument doc = new XmlDocument();

                        //save刪除後必須在saves里新增一個基本root節點.
                        XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", "");
                        doc.PrependChild(dec);
                        //新增一個root節點.
                        XmlElement root = doc.CreateElement("root");
                        doc.AppendChild(root);

                        XmlElement child = doc.CreateElement(Node);
                        foreach (var property in par.GetType().GetProperties())
                        {
                            string name = property.Name;
                            string val = property.GetValue(par, null).ToString();
                            if (!string.IsNullOrWhiteSpace(Filter))
                            {
                                if (!name.StartsWith(Filter))
                                {
                                    continue;
                                }
                            }
                            child.SetAttribute(name, val);
                        }
                        root.AppendChild(child);
                        doc.Save(FileName);
                    }
                    else
                    {
                        XmlElement xe = (XmlElement)Root;
                        XmlNode xe1 = xe.SelectSingleNode(Node);
                        // A fresh element is built on every save, so attributes in the file that
                        // are not written now, such as those dropped by Filter, are lost when it
                        // replaces the old one.
                        XmlElement child = settings.CreateElement(Node);

                        foreach (var property in par.GetType().GetProperties())
                        {
                            string name = property.Name;
                            string val = property.GetValue(par, null).ToString();
                            if (!string.IsNullOrWhiteSpace(Filter))
                            {
                                if (!name.StartsWith(Filter))
                                {
                                    continue;
                                }
                            }
                            child.SetAttribute(name, val);
                        }
                        // Replacing keeps the element at its old position, while the first save of
                        // this type appends it after the existing elements.
                        if (xe1 == null)
                            xe.AppendChild(child);
                        else
                            xe.ReplaceChild(child, xe1);
                        settings.Save(FileName);
                    }

                }
                else
                {
                    // No file exists yet, so the declaration, root and this type's element are
                    // created as in the no-root branch above.
                    XmlDocument doc = new XmlDocument();

                    //save刪除後必須在saves里新增一個基本root節點.
                    XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "utf-8", "");
                    doc.PrependChild(dec);
                    //新增一個root節點.
                    XmlElement root = doc.CreateElement("root");
                    doc.AppendChild(root);

                    XmlElement child = doc.CreateElement(Node);
                    foreach (var property in par.GetType().GetProperties())
                    {
                        string name = property.Name;
                        string val = property.GetValue(par, null).ToString();
                        if (!string.IsNullOrWhiteSpace(Filter))
                        {
                            if (!name.StartsWith(Filter))
                            {
                                continue;
                            }
                        }
                        child.SetAttribute(name, val);
                    }
                    root.AppendChild(child);
                    doc.Save(FileName);
                }
            }
            catch
            {
                MessageBox.Show("坐标文件保存失败，请检查");
            }
        }

        public static T GetParameteT<T>() where T : new()
        {
            T par = new T();
            if (File.Exists(FileName))
            {
                try
                {
                    IniFile init = new IniFile(FileName);
                    string Node = par.GetType().Name;

                    foreach (var property in par.GetType().GetProperties())
                    {
                        string Key = init.ReadContentValue(Node, property.Name);
                        // A missing key reads back as an empty string and is skipped, leaving that
                        // property at its default.
                        if (!string.IsNullOrWhiteSpace(Key))
                        {
                            // The value is read a second time and parsed as int, so like the XML
                            // reader only int properties can be filled; a non-numeric value throws
                            // and shows the message box.
                            int val = int.Parse(init.ReadContentValue(Node, property.Name));
                            property.SetValue(par, val, null);
                        }
                    }
                }
                catch
                {
                    MessageBox.Show("坐标文件有误，请检查");
                }
            }
            return par;
        }

        public static void SaveSettingsT<T>(T par)
        {
            try
            {
                string Node = par.GetType().Name;
                IniFile init = new IniFile(FileName);

                foreach (var property in par.GetType().GetProperties())
                {
                    string Key = property.Name;
                    // ToString is called on each value, so a null property throws and the empty
                    // catch below drops it silently. Keys written before the failure stay in the
                    // file, because each write is a separate API call.
                    string val = property.GetValue(par, null).ToString();
                    init.WriteContentValue(Node, Key, val);
                }
            }
            catch { }
        }

        public static void Setting(GlobalParameter parameter)
        {
            // Any SystemType containing "航天" sets 100 and 36, and any other value sets the name
            // limit to 86 with the same 36. A null SystemType throws here.
            if (parameter.SystemType.Contains("航天"))
            {
                ProductNamelenth = 100;
                ProductGGXHlenth = 36;
            }
            else
            {
                ProductNamelenth = 86;
                ProductGGXHlenth = 36;
            }

        }
    }

    public class IniFile
    {

        /// <summary>
        /// This is the profile file that every read and write uses; the constructor sets it.
        /// </summary>
        public string Path;

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filepath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retval, int size, string filePath);

        public IniFile(string path)
        {
            Path = path;
        }

        public void WriteContentValue(string section, string key, string iValue)
        {
            if (!File.Exists(Path))
            {
            }
            WritePrivateProfileString(section, key, iValue, Path);
        }

        public string ReadContentValue(string Section, string key)
        {
            // The buffer holds 65535 characters, so longer values are cut off. The empty default
            // means a missing section or key yields an empty string.
            StringBuilder stringBuilder = new StringBuilder(65535);
            GetPrivateProfileString(Section, key, "", stringBuilder, 65535, Path);
            return stringBuilder.ToString();
        }


    }
}

/*
 * Static helpers shared by the settings screens: a save dialog for Excel exports, a fixed
 * notification mail sender, lazy loading of an optional invoicing plugin from a DLL beside the
 * program, and reading and writing coordinate settings by reflection. The settings helpers map
 * each public property of a type to an attribute or key named after it. These are grouped under an
 * element or section named after the type, all in one file under the startup folder. Setting and
 * the two static lengths are shared state: the last call to Setting decides the lengths every
 * later reader sees.
 */
using GarvoDex.BillingAssistant.IDAL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Reflection;
using GarvoDex.BillingAssistant.UI.Settings;
using GarvoDex.KP;
using System.Net.Mail;
using System.Net;

namespace GarvoDex.BillingAssistant.UI.Settings
{
    public class globalSetting
    {

        /// <summary>
        /// Field lengths used elsewhere; they start at the values Setting picks for its first
        /// branch and change only when Setting runs.
        /// </summary>
        public static int ProductNamelenth = 100;
        public static int ProductGGXHlenth = 36;

        /// <summary>
        /// One path serves both the XML methods and the INI methods below, so both formats read and
        /// write the same file.
        /// </summary>
        private static string FileName = Application.StartupPath + "\\Positionconfig.xml";

        /// <summary>
        /// 选择excel文件保存路径
        /// </summary>
        public static string OpenExcelFileDir(string filename, string FileDir= "EXCEL导出")
        {
            // The export folder is created under the startup folder first so the dialog can open
            // in it; with the default argument that is the EXCEL导出 subfolder.
            string path = Path.Combine(Application.StartupPath, FileDir);
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Excel files (*.xls)|*.xls";
            sfd.InitialDirectory = path;
            sfd.FilterIndex = 0;
            sfd.RestoreDirectory = true;
            sfd.CreatePrompt = false;
            sfd.Title = "保存为excel文件";
            sfd.FileName = filename;

            // Returns the chosen path, or null when the user cancels, so callers must check for
            // null; nothing is written to disk here.
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                return sfd.FileName;
            }

            return null;
        }

        /// <summary>
        /// 发送邮件信息
        /// </summary>
        public static void AllSendmail(string EMtitle ,string EMbody)
        {
            string sendUser = "sender@mailbox.example";
            string receiveUser = "support@vendor.example";
            string sendPwd = "YOUR_SMTP_PASSWORD";
            // ServerType picks which SMTP branch runs; with the value set here the second branch
            // is taken.
            string ServerType = "qq";// 邮箱类型，默认企业邮箱;163邮箱
            // Any failure, from connecting to authentication, is caught below, shown and logged,
            // and never rethrown, so callers cannot tell whether the mail went out.
            try
            {
                if (ServerType.Equals("163"))
                {
                    //实例化发送邮箱的smtp服务器，"smtp.163.com"是163的服务器，25为端口
                    using (SmtpClient client = new SmtpClient("smtp.163.com", 25))
                    {
                    client.EnableSsl = true;
                    //构造发送邮箱的用户名和密码，这个密码是让服务器验证用户的名字和密码
                    client.Credentials = new NetworkCredential(sendUser, sendPwd);
                    //构造一个邮件对象 ，这是一个邮件对象，有发送方，接收方，邮件内容
                    using (MailMessage Message = new MailMessage())
                    {
                    // 这是发送方邮箱地址，必须跟上面的验证用户保持一致，服务器也会效验
                    Message.From = (new MailAddress(sendUser));
                    //收件人地址
                    Message.To.Add(new MailAddress(receiveUser));
                    //是否是HTML邮件信息
                    Message.IsBodyHtml = true;
                    //邮件优先级
                    Message.Priority = MailPriority.Normal;
                    //邮件标题
                    Message.Subject = EMtitle;
                    //邮件内容
                    Message.Body = EMbody;

                    //超时时间
                    client.Timeout = 30000000;
                    //发送邮件,这个地方可能得不到正确的响应，服务端返回的信息为空
                    client.Send(Message);
                    }
                    }

                }
                else if (ServerType.Equals("qq"))
                {
                    using (SmtpClient client = new SmtpClient("smtp.qq.com", 587))
                    {
                    client.EnableSsl = true;
                    client.Credentials = new NetworkCredential(sendUser, sendPwd);
                    using (MailMessage Message = new MailMessage())
                    {
                    // EMbody is sent as HTML, so markup in it is rendered by the mail client; the
                    // timeout set below is in milliseconds, 3000000 being 50 minutes, and Send
                    // blocks the calling thread until it finishes or times out.
                    Message.From = new MailAddress(sendUser);
                    //收件人地址
                    Message.To.Add(new MailAddress(receiveUser));
                    //是否是HTML邮件信息
                    Message.IsBodyHtml = true;
                    //邮件优先级
                    Message.Priority = MailPriority.High;
                    //邮件标题
                    Message.Subject = EMtitle;
                    //邮件内容
                    Message.Body = EMbody;

                    //超时时间
                    client.Timeout = 3000000;
                    //发送邮件,这个地方可能得不到正确的响应，服务端返回的信息为空
                    client.Send(Message);
                    }
                    }
                }

            }
            catch (Exception ex) 
            {
                // The full exception text, stack trace included, is shown to the user and then
                // written to the debug log.
                MessageBox.Show(ex.ToString());
                LogUtil.DebugLog(ex.ToString());
            }
        }

        public static List<string> Additionalitems
        {
            get
            {
                List<string> strList = new List<string>();
                
                // The list holds at most one entry, the plugin's ItemName, and is empty when the
                // plugin DLL is absent or names nothing; reading it triggers the plugin load on
                // first use.
                if(KyyFpApiobject != null &&!string.IsNullOrWhiteSpace(KyyFpApiobject.ItemName))
                {
                    strList.Add(KyyFpApiobject.ItemName);
                }
                return strList;
            }
        }

        /// <summary>
        /// Cached plugin instance; it stays null when the DLL is missing, so every read of
        /// KyyFpApiobject checks the disk again until loading succeeds.
        /// </summary>
        private static IFpObject MyKyyFpApiobject;
        public static IFpObject KyyFpApiobject
        {
            get
            {
                if(MyKyyFpApiobject == null)
                {
                    string connString = ConnectionInfo.getConnString();
                    string apiFilePath = Path.Combine(Application.StartupPath, "KyyApi.dll");

                    // Only a KyyApi.dll in the startup folder is tried; without it the property
                    // returns null, which IsInstallKyy treats as not installed.
                    if (System.IO.File.Exists(apiFilePath))
                    {
                        object[] obj = { connString};
                        // Loading errors are not caught here: a missing factory type or method
                        // ends in a NullReferenceException, and a result not implementing
                        // IFpObject in an InvalidCastException, both passed to the caller.
                        Assembly MyAssembly = Assembly.LoadFile(apiFilePath);
                        Type type = MyAssembly.GetType("KyyApi.KFpFactory");
                        MethodInfo method = type.GetMethod("Instance");
                        // A factory object is built with its parameterless constructor, then
                        // Instance is called on it with the connection string as the only
                        // argument.
                        MyKyyFpApiobject = (IFpObject)method.Invoke(type.GetConstructor(new Type[0]).Invoke(new object[0]), obj);
                    }
                }
                return MyKyyFpApiobject;
            }
        }

        /// <summary>
        /// Three checks in order: parameters exist, plugin loaded, and SystemType contains the
        /// plugin's ItemName; IsTip only controls whether the failing check is reported to the
        /// user.
        /// </summary>
        public static bool IsInstallKyy(bool IsTip = true)
        {
            // Builds a PageGlobal just to read the stored parameters; a null result counts as not
            // set up.
            GlobalParameter parameter = new PageGlobal().GetGlobalParameter();
            if (parameter == null)
            {
                if(IsTip)
                WHC.Framework.BaseUI.MessageDxUtil.ShowError("请先设置系统参数。");
                return false;
            }
            if(KyyFpApiobject == null)
            {
                if (IsTip)
                    WHC.Framework.BaseUI.MessageDxUtil.ShowTips("尚未安装凯盈云开票！请联系供应商升级相关组件。");
                return false;
            }
            // Containment, not equality: a SystemType of "X 2.0" passes when ItemName is "X".
            if (!parameter.SystemType.Contains(KyyFpApiobject.ItemName))
            {
                if (IsTip)
                    WHC.Framework.BaseUI.MessageDxUtil.ShowTips("当前税务系统不是凯盈云开票，如诺尚未安装凯盈云开票！请联系供应商升级相关组件。");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the first element named after T's class name, at any depth, and copies each
        /// same-named attribute into the matching property as an int, so only int properties can be
        /// filled this way. A missing file leaves the new T untouched.
        /// </summary>
        public static T GetParamete<T>() where T : new()
        {
            T par = new T();
            if (File.Exists(FileName))
            {
                string TypeName = par.GetType().Name;
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, the load does not fetch external DTDs or entities.
                    doc.XmlResolver = null;
                    doc.Load(FileName);
                    // 只是为了获取并修改第一个节点的值
                    XmlElement root = doc.GetElementsByTagName(TypeName)[0] as XmlElement;

                    if (root != null)
                    {
                        foreach (PropertyInfo p in par.GetType().GetProperties())
                        {
                            string name = p.Name;
                            if (root.HasAttribute(p.Name))
                            {
                                // A non-numeric attribute or a non-int property throws here; the
                                // catch shows one message and returns the object with only the
                                // properties set before the failure.
                                int value = Convert.ToInt32(root.GetAttribute(p.Name));
                                p.SetValue(par, value, null);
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
        /// Writes T's public properties as attributes of one element named after the type, under a
        /// top element called root. If there is no file, a new one is created. If the file's top
        /// element is not root, the file is rebuilt holding only this element, and anything else in
        /// it is dropped. Otherwise this type's element is replaced or appended. Every exception is
        /// caught and reported to the user with a message.
        /// </summary>
        public static void SaveSettings<T>(T par,string Filter=null)
        {
            try
            {
                string TypeName = par.GetType().Name;
                if (File.Exists(FileName))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    // 加载xml文档
                    doc.Load(FileName);

                    //修改xml文档的操作都在这里

                    XmlNode nx = doc.SelectSingleNode("/root");
                    if (nx == null)
                    {
                        XmlDocument doc1 = new XmlDocument();
                        XmlDeclaration xmldecl;
                        xmldecl = doc1.CreateXmlDeclaration("1.0", "utf-8", "");
                        doc1.PrependChild(xmldecl);
                        XmlElement xe = doc1.CreateElement("root");
                        doc1.AppendChild(xe);


                        XmlElement root1 = doc1.CreateElement(TypeName);
                        foreach (PropertyInfo p in par.GetType().GetProperties())
                        {
                            string name = p.Name;
                            // A null property value makes ToString throw, which ends the save with
                            // nothing written.
                            string value = p.GetValue(par, null).ToString();

                            // With Filter set, only properties whose names start with it are
                            // written; Filter "Pos" keeps PosX and skips Width.
                            if (!string.IsNullOrWhiteSpace(Filter))
                            {
                                if (!name.StartsWith(Filter))
                                {
                                    continue;
                                }
                            }
                            root1.SetAttribute(name, value);

                        }
                        xe.AppendChild(root1);
                        doc1.Save(FileName);
                    }
                    else
                    {
                        XmlElement root = (XmlElement)nx;
                        // 在这个节点上添加或修改该节点的属性
                        XmlNode node1 = root.SelectSingleNode(TypeName);

                        XmlElement root1 = doc.CreateElement(TypeName);
                        foreach (PropertyInfo p in par.GetType().GetProperties())
                        {
                            string name = p.Name;
                            string value = p.GetValue(par, null).ToString();

                            if (!string.IsNullOrWhiteSpace(Filter))
                            {
                                if (!name.StartsWith(Filter))
                                {
                                    continue;
                                }
                            }
                            root1.SetAttribute(name, value);

                        }
                        // The element is replaced whole, so attributes left out by Filter
                        // disappear from the file rather than keeping their old values.
                        if (node1 == null)
                            root.AppendChild(root1);
                        else
                            root.ReplaceChild(root1, node1);
                        doc.Save(FileName);
                    }

                }
                else
                {
                    XmlDocument doc1 = new XmlDocument();
                    XmlDeclaration xmldecl;
                    xmldecl = doc1.CreateXmlDeclaration("1.0", "utf-8", "");
                    doc1.PrependChild(xmldecl);
                    XmlElement xe = doc1.CreateElement("root");
                    doc1.AppendChild(xe);


                    XmlElement root1 = doc1.CreateElement(TypeName);
                    foreach (PropertyInfo p in par.GetType().GetProperties())
                    {
                        string name = p.Name;
                        string value = p.GetValue(par, null).ToString();

                        if (!string.IsNullOrWhiteSpace(Filter))
                        {
                            if (!name.StartsWith(Filter))
                            {
                                continue;
                            }
                        }
                        root1.SetAttribute(name, value);

                    }
                    xe.AppendChild(root1);
                    doc1.Save(FileName);
                }

            }
            catch
            {
                MessageBox.Show("坐标文件保存失败，请检查");
            }
        }

        /// <summary>
        /// INI form of GetParamete: the section is the type name, each property is a key, and every
        /// non-blank value is parsed as an int. A bad value or a non-int property shows one
        /// message, keeping only the properties set before it.
        /// </summary>
        public static T GetParameteT<T>() where T : new()
        {
            T par = new T();
            if (File.Exists(FileName))
            {
                try
                {
                    IniFile ini = new IniFile(FileName);
                    string Section = par.GetType().Name;

                    foreach (PropertyInfo p in par.GetType().GetProperties())
                    {
                        string readvalue = ini.ReadContentValue(Section, p.Name);
                        if (!string.IsNullOrWhiteSpace(readvalue))
                        {
                            int value = Int32.Parse(ini.ReadContentValue(Section, p.Name));//读Section节中Key为p.Name的值
                            p.SetValue(par, value, null);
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
        /// Writes every property, unfiltered, as a key in the type's section. Each write goes to
        /// the file at once, so if a null value throws partway, earlier keys stay written and the
        /// error is swallowed.
        /// </summary>
        public static void SaveSettingsT<T>(T par)
        {
            try
            {
                string Section = par.GetType().Name;

                IniFile ini = new IniFile(FileName);
                foreach (PropertyInfo p in par.GetType().GetProperties())
                {
                    string name = p.Name;
                    string value = p.GetValue(par, null).ToString();
                    ini.WriteContentValue(Section, name, value);
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// Chooses the product-name length from SystemType: when it contains the substring tested
        /// below, names get 100, otherwise 86, and the spec length is 36 in both cases. The default
        /// SystemType contains that substring, giving 100.
        /// </summary>
        public static void Setting(GlobalParameter parameter)
        {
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
}

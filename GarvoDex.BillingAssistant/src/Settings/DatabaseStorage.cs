using System.Collections.Generic;
using System.Data;
using SettingsProviderNet;
using WHC.Framework.Commons;

namespace GarvoDex.BillingAssistant.UI.Settings
{
    /// <summary>
    /// Keeps settings in the local account-book database (table SysSettings), one row per
    /// property, grouped by the settings type's name behind an optional key.
    /// </summary>
    public class DatabaseStorage : ISettingsStorage
    {
        readonly string prefix;

        public DatabaseStorage(string key)
        {
            prefix = key ?? "";
        }

        public IDictionary<string, string> Load(string key)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            OleDbHelper helper = Portal.gc.Access();
            if (!HasTable(helper)) return values;
            foreach (DataRow row in helper.ExecuteDataSet("select SettingName,SettingValue from SysSettings where SettingKey=?", prefix + key).Tables[0].Rows)
                values[row[0].ToString()] = row[1] as string;
            return values;
        }

        public void Save(string key, IDictionary<string, string> settings)
        {
            OleDbHelper helper = Portal.gc.Access();
            if (!HasTable(helper))
                helper.ExecuteNoQuery("create table SysSettings (SettingKey text(255), SettingName text(255), SettingValue longtext)");
            helper.ExecuteNoQuery("delete from SysSettings where SettingKey=?", prefix + key);
            foreach (KeyValuePair<string, string> item in settings)
                helper.ExecuteNoQuery("insert into SysSettings (SettingKey,SettingName,SettingValue) values (?,?,?)", prefix + key, item.Key, item.Value);
        }

        static bool HasTable(OleDbHelper helper)
        {
            try
            {
                helper.ExecuteDataSet("select * from SysSettings where 1=0");
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}

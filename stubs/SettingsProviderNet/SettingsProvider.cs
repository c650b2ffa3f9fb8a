// Stand-in for SettingsProviderNet (not served here): maps a settings object's public properties to name/value pairs kept by an ISettingsStorage.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SettingsProviderNet
{
    /// <summary>Keeps one set of property-name/value strings per key (the settings type's name).</summary>
    public interface ISettingsStorage
    {
        IDictionary<string, string> Load(string key);
        void Save(string key, IDictionary<string, string> settings);
    }

    public class SettingsProvider
    {
        readonly ISettingsStorage storage;
        readonly Dictionary<Type, object> cache = new Dictionary<Type, object>();

        public SettingsProvider(ISettingsStorage settingsRepository, object protectionProvider = null)
        {
            storage = settingsRepository ?? throw new ArgumentNullException(nameof(settingsRepository));
        }

        static IEnumerable<PropertyInfo> Props(Type t) => t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0);

        /// <summary>A stored value wins, else the property's [DefaultValue]; fresh=false returns the last object read or saved.</summary>
        public T GetSettings<T>(bool fresh = false) where T : new()
        {
            if (!fresh && cache.TryGetValue(typeof(T), out var o)) return (T)o;
            var s = new T();
            var data = storage.Load(typeof(T).Name) ?? new Dictionary<string, string>();
            foreach (var p in Props(typeof(T)))
            {
                var conv = TypeDescriptor.GetConverter(p.PropertyType);
                if (data.TryGetValue(p.Name, out var v)) p.SetValue(s, v == null ? null : conv.ConvertFromInvariantString(v));
                else if (p.GetCustomAttribute<DefaultValueAttribute>() is DefaultValueAttribute d)
                    p.SetValue(s, d.Value == null || p.PropertyType.IsInstanceOfType(d.Value) ? d.Value : conv.ConvertFrom(null, System.Globalization.CultureInfo.InvariantCulture, d.Value));
            }
            cache[typeof(T)] = s;
            return s;
        }

        public void SaveSettings<T>(T settingsToSave)
        {
            var conv = Props(typeof(T)).ToDictionary(p => p.Name, p =>
            {
                var v = p.GetValue(settingsToSave);
                return v == null ? null : TypeDescriptor.GetConverter(p.PropertyType).ConvertToInvariantString(v);
            });
            storage.Save(typeof(T).Name, conv);
            cache[typeof(T)] = settingsToSave;
        }
    }
}

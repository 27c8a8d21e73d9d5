/*
 * Stores one settings string per server URL in an XML-serialisable list, with a lazily built
 * dictionary over that list for lookups. TryGetSettings and SetSettings both build the map from
 * Settings on first use, which by then holds any deserialised entries. SetSettings either edits
 * the entry object shared by the map and the list, or adds a new entry to both so they stay in
 * step.
 */
using FENROBEX.Client.Infrastructers.Enums;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FENROBEX.Client.Infrastructers.Data.Workspace
{
    [Serializable]
    [XmlType]
    public class SystemConfigurationServerSettings
    {
        public SystemConfigurationServerSettings()
        { }

        [XmlAttribute]
        public string URL { get; set; }

        [XmlAttribute]
        public string Settings { get; set; }

    }

    [Serializable]
    [XmlType]
    public class SystemColumnSettings
    {
        /// <summary>
        /// Not serialised, and null until the first lookup or set. Entries added to Settings
        /// directly after that point are not seen by the map.
        /// </summary>
        Dictionary<string, SystemConfigurationServerSettings> _settingsMap;

        public SystemColumnSettings()
        {
            Settings = new List<SystemConfigurationServerSettings>();
        }
        [XmlElement]
        public List<SystemConfigurationServerSettings> Settings { get; set; }

        public bool TryGetSettings(string url, out string settings)
        {
            // On a miss, the out value is an empty string rather than null.
            settings = string.Empty;
            if (_settingsMap == null)
                _settingsMap = InitMap(Settings);
            SystemConfigurationServerSettings value;
            if (_settingsMap.TryGetValue(url, out value))
            {
                settings = value.Settings;
                return true;
            }
            return false;
        }

        private Dictionary<string, SystemConfigurationServerSettings> InitMap(List<SystemConfigurationServerSettings> settings)
        {
            var ret = new Dictionary<string, SystemConfigurationServerSettings>();
            // If the list holds duplicate URLs, the later entry wins the map slot. A null URL
            // throws, because Dictionary keys cannot be null.
            foreach (var setting in Settings)
            {
                ret[setting.URL] = setting;
            }
            return ret;
        }

        public void SetSettings(string url, string settings)
        {
            if (_settingsMap == null)
                _settingsMap = InitMap(Settings);
            SystemConfigurationServerSettings value;
            if (_settingsMap.TryGetValue(url, out value))
            {
                // The map and the list share this object, so the change is also what gets
                // serialised.
                value.Settings = settings;
                return;
            }

            // A new URL goes into both the map and the list so that lookups and the serialised
            // data agree.
            value = new SystemConfigurationServerSettings();
            value.URL = url;
            value.Settings = settings;
            _settingsMap[url] = value;
            Settings.Add(value);
        }
    }
}

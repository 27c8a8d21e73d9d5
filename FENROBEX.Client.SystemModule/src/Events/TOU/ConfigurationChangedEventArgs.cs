using FENROBEX.Data.TOU.Enums;
using System;

namespace FENROBEX.Client.SystemModule.Events.TOU
{
    /// <summary>
    /// Позволяет сообщить в handle
    /// о вид конфигурации
    /// </summary>
    public class ConfigurationChangedEventArgs : EventArgs
    {
        private ConfigType configType;

        /// <summary>
        /// Set through the constructor; handlers read it to learn which kind of configuration
        /// changed.
        /// </summary>
        public ConfigType ConfigType { get; set; }

        public ConfigurationChangedEventArgs(ConfigType configType) { this.ConfigType = configType; }
    }
}

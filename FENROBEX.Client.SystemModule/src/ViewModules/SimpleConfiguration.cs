/*
 * Wraps a single configuration parameter as a dynamic configuration whose identity is that
 * parameter. Equals and both hash methods delegate to Configuration, so two instances wrapping
 * equal parameters match as dictionary keys and in set operations. ToString produces the
 * Simple#... text that DynamicUtils.TryParseConfiguration reads back.
 */
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.PQZxml;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class SimpleConfiguration : IDynamicConfiguration, IEqualityComparer<SimpleConfiguration>
    {
        public SimpleConfiguration(ConfigurationParameterBase config, bool canBeRemoved)
        {
            // A null parameter is rejected here, so Configuration is never null for the equality
            // and hashing below.
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            Configuration = config;
            CanBeRemoved = canBeRemoved;
        }

        public bool CanBeRemoved { get; set; }

        public ConfigurationParameterBase Configuration { get; private set; }

        public string DisplayName
        {
            get
            {
                // Translated on every read rather than cached.
                return Common.Translate(Configuration);
            }
        }

        public virtual bool IsOperation { get { return false; } }
        public bool SupportExport { get { return true; } }

        public int VisualCounter { get; set; }

        public override bool Equals(object obj)
        {
            SimpleConfiguration sc = obj as SimpleConfiguration;

            if (sc == null)
            {
                return false;
            }

            return Equals(this, sc);
        }

        /// <summary>
        /// Returns false when either argument is null, even when both are. CanBeRemoved and
        /// VisualCounter play no part in the comparison.
        /// </summary>
        public bool Equals(SimpleConfiguration x, SimpleConfiguration y)
        {
            if (x == null)
            {
                return false;
            }

            if (y == null)
            {
                return false;
            }

            return x.Configuration.Equals(y.Configuration);
        }

        public IEnumerable<ConfigurationParameterBase> GetConfigurations()
        {
            return new List<ConfigurationParameterBase>() { Configuration };
        }

        public override int GetHashCode()
        {
            return Configuration.GetHashCode();
        }

        public int GetHashCode(SimpleConfiguration obj)
        {
            if (obj == null)
            {
                throw new System.NullReferenceException();
            }

            return Configuration.GetHashCode();
        }

        public override string ToString()
        {
            // Serializes the one parameter with PQZxmlWriter after the Simple tag and '#'.
            // TryParseConfiguration splits on that '#' and reads parts[1] back.
            return DynamicUtils.CONFIGURATION_TYPE_SIMPLE + DynamicUtils.CONFIGURATION_DELIMITER +
                PQZxmlWriter.WriteConfigurationParametersList(new List<ConfigurationParameterBase>() { Configuration }, false, true);
        }
    }
}

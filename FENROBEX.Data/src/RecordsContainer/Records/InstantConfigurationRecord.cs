/*
 * Holds configuration values in a ConfigurationParameterAndValueContainer, which either starts
 * empty or is supplied by the caller. It grows through two AddConfigurationValue overloads.
 * Equality rests on the container's own Equals, followed by the base record check.
 */
using FENROBEX.Data.Configurations;
using System;
using System.Collections.Generic;

namespace FENROBEX.Data.RecordsContainer.Records
{
    public class InstantConfigurationRecord : FENROBEXRecordBase 
    {
        public ConfigurationParameterAndValueContainer Configuration { get; private set; }


        public InstantConfigurationRecord(Guid? objectID)
            : base(objectID, RecordType.InstantConfiguration)
        {
            this.Configuration = new ConfigurationParameterAndValueContainer();
        }

        public InstantConfigurationRecord(Guid? objectID, ConfigurationParameterAndValueContainer ComponentsConfiguration)
            : base(objectID, RecordType.InstantConfiguration)
        {
            this.Configuration = ComponentsConfiguration;
        }


        #region Methods

        /// <summary>
        /// Appends every entry of another container through AddRange, while the overload below adds
        /// a single value through Add. Duplicate handling is left to the container.
        /// </summary>
        public void AddConfigurationValue(ConfigurationParameterAndValueContainer configurations)
        {
            
            this.Configuration.AddRange(configurations);
        }

        public void AddConfigurationValue(ConfigurationParameterAndValue config)
        {
            this.Configuration.Add(config);
        }

        #endregion //Methods

        public override bool Equals(object obj)
        {
            InstantConfigurationRecord other = obj as InstantConfigurationRecord;
            if (other == null)
                return false;

            // The container comparison runs first; the base check only happens when the
            // configurations match.
            if (!this.Configuration.Equals(other.Configuration))
                return false;
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}

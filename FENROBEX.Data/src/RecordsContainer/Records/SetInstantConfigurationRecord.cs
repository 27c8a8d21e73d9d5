/*
 * Collects parameter/value pairs in one ConfigurationParameterAndValueContainer, either one passed
 * in or a new empty one. AddConfigurationValue adds to that same container, and Equals compares it
 * before the base fields.
 */
using System;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common;
using System.Collections.Generic;

namespace FENROBEX.Data.RecordsContainer.Records
{
    /// <summary>
    /// A Record that represents a request to set values to instant parameters that belong to the target object
    /// </summary>
    public class SetInstantConfigurationRecord : FENROBEXRecordBase
    {
        public ConfigurationParameterAndValueContainer ConfigurationParameters
        {
            get;
            private set;
        }

        /// <summary>
        /// The container is kept by reference. AddConfigurationValue and Equals both dereference
        /// it, so callers pass a non-null one.
        /// </summary>
        public SetInstantConfigurationRecord(Guid? objectID, ConfigurationParameterAndValueContainer configurationParameters) : base(objectID, RecordType.SetInstantConfiguration)
        {
            ConfigurationParameters = configurationParameters;
        }

        /// <summary>
        /// Builds the container over a fresh empty dictionary, so this record starts with no pairs.
        /// </summary>
        public SetInstantConfigurationRecord(Guid? objectID) : base(objectID, RecordType.SetInstantConfiguration)
        {
            Dictionary<ConfigurationParameterBase,ConfigurationParameterAndValue> container = new Dictionary<ConfigurationParameterBase, ConfigurationParameterAndValue>();
            ConfigurationParameters = new ConfigurationParameterAndValueContainer(container);
        }

        /// <summary>
        /// Adds to the held container; with the first constructor, this also changes the caller's
        /// container.
        /// </summary>
        public void AddConfigurationValue(ConfigurationParameterBase configurationParameter, BaseValue configurationValue)
        {  
            ConfigurationParameters.Add(configurationParameter, configurationValue);
        }
        public void AddConfigurationValue(ConfigurationParameterAndValue configurationParameterandValue)
        {
            ConfigurationParameters.Add(configurationParameterandValue);
        }

        public override bool Equals (object obj)
        {
            SetInstantConfigurationRecord setInstantRecord = obj as SetInstantConfigurationRecord;
            if (setInstantRecord == null) {

                return false;

            }

            if (!ConfigurationParameters.Equals (setInstantRecord.ConfigurationParameters)) {
                return false;

            }

            return base.Equals (obj);

        }

        /// <summary>
        /// Index-only hash, matching the base.
        /// </summary>
        public override int GetHashCode ()
        {
            return base.GetHashCode ();
        }

    }
}

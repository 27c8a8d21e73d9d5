/*
 * Describes one configuration entry of a unit: its parameter and value, plus flags for whether it
 * is mandatory on creation, writable or a device parameter, and the group, header, order and
 * optional visibility conditions it is shown under. After construction, only configurationAndValue
 * and VisibilityConditions can be changed. Value equality lets instances be kept in hash sets.
 */
using System;
using FENROBEX.Data.Common;

namespace FENROBEX.Data.Configurations.ConfigurationGroups
{
    public class ConfigurationOfUnit
    {
        public ConfigurationParameterAndValue configurationAndValue { get; set; }
        public bool IsMandatoryOnCreations { get; private set; }
        public bool IsWriteable { get; private set; }
        public string Group { get; private set; }
        public bool IsDeviceParameter { get; private set; }
        public String Header { get; private set; }
        public int OrderID { get; private set; }
        public VisibilityClosure VisibilityConditions { get; set; }

        public ConfigurationOfUnit(ConfigurationParameterAndValue config, bool isMandatory, bool isWriteable, string group, bool isDeviceParameter,
            string header, int orderID, VisibilityClosure visibilityConditions  = null )
        {
            configurationAndValue = config;
            IsMandatoryOnCreations = isMandatory;
            IsWriteable = isWriteable;
            Group = group;
            IsDeviceParameter = isDeviceParameter;
            Header = header;
            OrderID = orderID;
            // Passing null leaves VisibilityConditions at its default of null, so the check only
            // skips an assignment that would change nothing.
            if (visibilityConditions != null)
                VisibilityConditions = visibilityConditions;
        }

        public override bool Equals(object obj)
        {
            ConfigurationOfUnit config = obj as ConfigurationOfUnit;
            if (config == null)
                return false;

            // VisibilityConditions is not compared, so two entries that differ only in visibility
            // are equal, and a HashSet keeps just the first. Group and Header are compared by
            // calling Equals on this instance's values, so neither may be null here.
            if (!configurationAndValue.Equals(config.configurationAndValue))
                return false;
            if (!IsMandatoryOnCreations.Equals(config.IsMandatoryOnCreations))
                return false;
            if (!IsWriteable.Equals(config.IsWriteable))
                return false;
            if (!Group.Equals(config.Group))
                return false;
            if (!IsDeviceParameter.Equals(config.IsDeviceParameter))
                return false;
            if (!Header.Equals(config.Header))
                return false;
            if (!OrderID.Equals(config.OrderID))
                return false;
            return true;

        }

        public override int GetHashCode()
        {
            // Combines three of the fields that Equals checks, so equal entries get equal hashes.
            return configurationAndValue.GetHashCode() ^ IsMandatoryOnCreations.GetHashCode() ^ Group.GetHashCode();
        }
    }
}

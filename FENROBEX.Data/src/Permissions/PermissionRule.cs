/*
 * Represents a rule as a permission level plus conditions, each pairing a parameter with a
 * required value and keyed by the parameter. A later condition for the same parameter replaces the
 * earlier one. The rule matches a set of values only when every condition's parameter is present
 * with an equal value. GetRuleParts returns a new list rather than the stored container.
 */
using FENROBEX.Data.Configurations;
using System.Collections;
using System.Collections.Generic;

namespace FENROBEX.Data.Permissions
{
    public class PermissionRule : IEnumerable
    {
        private ConfigurationParameterAndValueContainer _tagValues;

        public PermissionLevel Permission { get; set; }

        public PermissionRule(PermissionLevel permission, IEnumerable<ConfigurationParameterAndValue> tagValues = null)
        {
            Permission = permission;
            _tagValues = new ConfigurationParameterAndValueContainer();
            if (tagValues != null)
            {
                foreach (var tagAndValue in tagValues)
                {
                    _tagValues[tagAndValue.ConfigurationParameter] = tagAndValue;
                }
            }
        }

        /// <summary>
        /// Returns false as soon as a condition's parameter is missing from values
        /// (GetConfigurationValue gives null) or its value differs. Example: rule {Mode=Auto}
        /// matches {Mode=Auto, Level=3} but not {Level=3}. A rule with no conditions matches
        /// anything.
        /// </summary>
        public bool DoObeyRull(ConfigurationParameterAndValueContainer values)
        {
            foreach (ConfigurationParameterAndValue tagValue in _tagValues)
            {
                var valueToCheck = values.GetConfigurationValue(tagValue.ConfigurationParameter);
                if (valueToCheck == null)
                {
                    return false;
                }
                // Static object.Equals treats two nulls as equal and otherwise uses the value's
                // own Equals override.
                if (!Equals(tagValue.ConfigurationValue, valueToCheck.ConfigurationValue))
                {
                    return false;
                }
            }
            return true;
        }

        public void AddRulePart(ConfigurationParameterAndValue tagAndValue)
        {
            _tagValues[tagAndValue.ConfigurationParameter] = tagAndValue;
        }

        /// <summary>
        /// Removes the old key first, so changing the parameter does not leave the old condition
        /// behind. If the new part uses the same parameter, this acts as a plain replacement.
        /// </summary>
        public void UpdateRulePart(ConfigurationParameterBase oldTag, ConfigurationParameterAndValue newTagAndValue)
        {
            _tagValues.Remove(oldTag);
            AddRulePart(newTagAndValue);
        }

        public void RemoveRulePart(ConfigurationParameterBase tagToRemove)
        {
            _tagValues.Remove(tagToRemove);
        }

        public IEnumerable<ConfigurationParameterAndValue> GetRuleParts()
        {
            return new List<ConfigurationParameterAndValue>(_tagValues.GetAllConfigurationsParameterAndValues());
        }

        public ConfigurationParameterAndValueContainer GetTagValues()
        {
            return new ConfigurationParameterAndValueContainer(_tagValues);
        }

        /// <summary>
        /// PermissionRuleContainer.RemoveTags drops rules for which this is true.
        /// </summary>
        public bool IsEmpty { get { return _tagValues.Count == 0; } }

        /// <summary>
        /// Yields ConfigurationParameterAndValue items, which DoObeyRull and
        /// Permission.GetXMLString cast to when iterating.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _tagValues.GetEnumerator();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.Data
{
    /// <summary>
    /// Configuration container intended for tags.
    /// Contains functions that keeps tags sorted in the same order that they were added.
    /// </summary>
    public class SortedTagsAndValuesContainer : ConfigurationParametersAndValuesContainer
    {
        /// <summary>
        /// This list holds the insertion order. A parameter added twice appears twice here.
        /// </summary>
        private List<ConfigurationParameterBase> _tags;

        public SortedTagsAndValuesContainer()
            : base()
        {
            this._tags = new List<ConfigurationParameterBase>();
        }

        /// <summary>
        /// Add configuration parameter and values.
        /// Keeps configuration parameters sorted in the insertion order.
        /// </summary>
        public override void AddConfigurationParametersAndValues(ConfigurationParameterBase confParam, IEnumerable<BaseValue> values)
        {
            if (confParam == null)
            {
                throw new ArgumentNullException("confParam");
            }
            // The tag is added to the order list before the base store. If the base call throws,
            // the tag stays in the list.
            _tags.Add(confParam);
            base.AddConfigurationParametersAndValues(confParam, values);
        }

        /// <summary>
        /// Remove configuration parameter and its' values.
        /// </summary>
        public override void RemoveConfigurationParameter(ConfigurationParameterBase confParam)
        {
            if (confParam == null)
            {
                throw new ArgumentNullException("confParam");
            }

            // Only the first occurrence is removed from the order list.
            _tags.Remove(confParam);
            base.RemoveConfigurationParameter(confParam);
        }

        /// <summary>
        /// Returns configuration parameter list.
        /// Sorted insertion order.
        /// </summary>
        public override IEnumerable<ConfigurationParameterBase> GetConfigurationParameters()
        {
            // This returns a copy, so callers can't reorder or change the stored order.
            return new List<ConfigurationParameterBase>(_tags);
        }

        /// <summary>
        /// Returns values for a configuration parameter.
        /// </summary>
        public override IEnumerable<BaseValue> GetConfigurationParameterValues(ConfigurationParameterBase confParam)
        {
            if (confParam == null)
            {
                throw new ArgumentNullException("confParam");
            }
            return base.GetConfigurationParameterValues(confParam);
        }

        /// <summary>
        /// Returns true, if container contains the configuration parameter.
        /// </summary>
        public override bool ContainsConfigurationParameter(ConfigurationParameterBase confParam)
        {
            if (confParam == null)
            {
                throw new ArgumentNullException("confParam");
            }

            // The answer comes from the order list, not the base store, so it follows what was
            // added here.
            return _tags.Contains(confParam);
        }

        /// <summary>
        /// Returns the index of specified configuration parameter.
        /// </summary>
        public int IndexOf(ConfigurationParameterBase confParam)
        {
            return _tags.IndexOf(confParam);
        }

        /// <summary>
        /// Returns number of configuration parameters.
        /// </summary>
        public int Count()
        {
            return _tags.Count;
        }

        /// <summary>
        /// Returns the configuration parameter that are in the specified index.
        /// </summary>
        public ConfigurationParameterBase GetTag(int index)
        {
            ConfigurationParameterBase tag = null;
            // An index at or past the end gives null. A negative index throws from the list.
            if (index < _tags.Count)
            {
                tag = _tags[index];
            }
            return tag;
        }
    }
}

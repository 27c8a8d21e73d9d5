/*
 * Base view model that holds one configuration parameter with its value and shows it as text, and
 * is the parent of DeviceIPValueViewModel. Ordering and equality look at the configuration value
 * alone, so two items for different parameters with equal values are equal. Update replaces the
 * held pair from a newer container and raises a change for StringValue only when the value
 * differs. GetConfigurationAndValue hands back a new pair built from the held one.
 */
using FENROBEX.Client.SystemModule.Utils.Dynamic;
using FENROBEX.Data.Configurations;
using System;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    /// <summary>
    /// Simple view model that only gets the value from ConfigurationValueItem.
    /// </summary>
    public class SimpleConfigurationValueViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject, IConfigurationViewModel, IComparable
    {
        /// <summary>
        /// Replaced by Update; subclasses read it directly to build their text.
        /// </summary>
        protected ConfigurationParameterAndValue _val;

        #region Construction

        public SimpleConfigurationValueViewModel(ConfigurationParameterAndValue value)
        {
            _val = value;
        }

        #endregion

        #region StringValue Property

        /// <summary>
        /// The string value for the given point ID.
        /// </summary>
        public virtual string StringValue
        {
            get
            {
                // Formatting goes to ConvertConfigurationValueToString, which subclasses can
                // bypass by overriding this property.
                return ConvertConfigurationValueToString.ToStringValue(_val);
            }
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            try
            {
                var other = obj as SimpleConfigurationValueViewModel;
                if (obj == null)
                {
                    return -1;
                }
                // When both values exist they compare by the value's own ordering; an item whose
                // value is null sorts before one that has a value.
                if (_val.ConfigurationValue != null && other._val.ConfigurationValue != null)
                {
                    return _val.ConfigurationValue.CompareTo(other._val.ConfigurationValue);
                }
                if (other._val.ConfigurationValue == null)
                {
                    return 1;
                }
                return -1;
            }
            catch (Exception)
            {
            }
            // Any exception during the comparison yields -1.
            return -1;
        }

        #endregion

        public override bool Equals(object obj)
        {
            SimpleConfigurationValueViewModel item = obj as SimpleConfigurationValueViewModel;
            if (item == null)
            {
                return false;
            }

            // Equality follows the configuration value only: two non-null values use the value's
            // Equals, two nulls count as equal, and a single null makes the items unequal.
            if (item._val.ConfigurationValue != null && _val.ConfigurationValue != null)
            {
                return item._val.ConfigurationValue.Equals(_val.ConfigurationValue);
            }
            if (item._val.ConfigurationValue == null && _val.ConfigurationValue == null)
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // The hash is taken from the configuration value, the same value that Equals compares.
            return _val != null && _val.ConfigurationValue != null ? _val.ConfigurationValue.GetHashCode() : 0;
        }

        #region IConfigurationViewModel members

        /// <summary> Get the Display value. </summary>
        public string GetValue()
        {
            return StringValue;
        }

        /// <summary>
        /// Update the item configuration parameter
        /// </summary>
        public void Update(ConfigurationParameterAndValueContainer configurationParameterAndValueContainer)
        {
            ConfigurationParameterAndValue configValue = null;
            // The lookup key is this item's own parameter, so entries for other parameters in the
            // container are ignored.
            if (configurationParameterAndValueContainer.TryGetValue(_val.ConfigurationParameter, out configValue))
            {
                if (_val != null)
                {
                    if (_val.ConfigurationValue == null)
                    {
                        _val = configValue;
                        RaisePropertyChanged(nameof(StringValue));
                    }
                    else
                    {
                        // An unchanged value keeps the old pair and raises nothing, so bound views
                        // refresh only on real changes.
                        if (!_val.ConfigurationValue.Equals(configValue.ConfigurationValue))
                        {
                            _val = configValue;
                            RaisePropertyChanged(nameof(StringValue));
                        }
                    }
                }
                else
                {
                    _val = configValue;
                    RaisePropertyChanged(nameof(StringValue));
                }
            }
        }

        #endregion

        #region IConfigurationViewModel Members

        internal ConfigurationParameterAndValue GetConfigurationAndValue()
        {
            // The caller gets a new pair object built from _val rather than the held instance.
            return new ConfigurationParameterAndValue(_val);
        }

        #endregion
    }
}

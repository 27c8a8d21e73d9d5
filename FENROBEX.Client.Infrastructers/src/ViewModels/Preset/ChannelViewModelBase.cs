/*
 * Base view model for one channel. It reports validation errors to bindings through
 * IDataErrorInfo, and subclasses supply the rules by overriding ValidateProperty. It announces
 * value changes by raising UpdateValueEvent with a ConfigurationUpdateArgs. That argument pairs a
 * ChannelConfiguration keyed by the current ID with a typed value. Subclasses choose which
 * FireUpdate overload to call, and the overloads differ in their default invalid flag and in
 * whether the device update is skipped.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.Preset
{
    using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.CommonUI.ViewModels;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using System;
    using System.ComponentModel;

    public class ChannelViewModelBase : BaseNamedViewModel, IDataErrorInfo
    {
        public ChannelViewModelBase(string name = "") : base(name)
        {
        }

        protected const string ERROR_SIGN = "!";

        public string ErrorMessage { get; set; }

        public virtual uint ID { get; set; }

        public bool IsEditable { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// Returning null means no object-level error, so any reported error comes from the
        /// per-property indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// The binding engine asks this indexer for each property, and the base hook returns an
        /// empty string, meaning valid.
        /// </summary>
        public string this[string columnName] => ValidateProperty(columnName);

        public event EventHandler<ConfigurationUpdateArgs> UpdateValueEvent;

        protected virtual string ValidateProperty(string columnName)
        { 
            return string.Empty;
        }

        /// <summary>
        /// This float overload defaults to marking the update invalid and sending 0. For example,
        /// FireUpdate(p, true) raises REAL4 0f with IsInvalid true and ignoreDevice true.
        /// </summary>
        protected void FireUpdate(StandardConfigurationEnum p, bool ignoreDevice, bool isInValid = true, float value = 0)
        {
            var args = new ConfigurationUpdateArgs(new ChannelConfiguration(p, FENROBEXType.REAL4, ID),
                                                   new FENROBEXValue<float>(value, FENROBEXType.REAL4), ignoreDevice);
            args.IsInvalid = isInValid;
            if (UpdateValueEvent != null)
            {
                UpdateValueEvent(this, args);
            }
        }

        /// <summary>
        /// The configuration is keyed by ID as it stands at the moment of the call. An exception
        /// thrown by a subscriber is logged and swallowed here, so the caller carries on.
        /// </summary>
        protected void FireUpdate<T>(StandardConfigurationEnum configuration, FENROBEXType type, T value, bool ignoreUpdateForDevice, bool isInValid = false)
        {
            ConfigurationUpdateArgs args = new ConfigurationUpdateArgs(new ChannelConfiguration(configuration, type, ID),
                                                   new FENROBEXValue<T>(value, type), ignoreUpdateForDevice);
            args.IsInvalid = isInValid;
            try
            {
                UpdateValueEvent?.Invoke(this, args);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Forwards a prebuilt parameter and value as-is, never skipping the device and never
        /// flagging invalid.
        /// </summary>
        protected void FireUpdate(ConfigurationParameterBase prm, BaseValue v)
        {
            var args = new ConfigurationUpdateArgs(prm, v, false);
            args.IsInvalid = false;
            if (UpdateValueEvent != null)
            {
                UpdateValueEvent(this, args);
            }
        }

        /// <summary>
        /// Shortcut for the overload above, with the device update never skipped.
        /// </summary>
        protected void FireUpdate<T>(StandardConfigurationEnum configuration, FENROBEXType type, T value, bool isInValid = false)
        {
            this.FireUpdate(configuration, type, value, false, isInValid);
        }


        internal virtual void SetEnableDisable(bool isConfigurationShoudBeEnabled)
        {
            // Raises the notification only on an actual change, so repeated calls with the same
            // value are silent.
            if (isConfigurationShoudBeEnabled != IsEditable)
            {
                this.IsEditable = isConfigurationShoudBeEnabled;
                RaisePropertyChanged(nameof(IsEditable));
            }
        }
    }
}

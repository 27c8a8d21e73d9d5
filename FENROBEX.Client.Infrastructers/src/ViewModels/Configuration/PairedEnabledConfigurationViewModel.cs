/*
 * Pairs a boolean enable parameter with a value parameter, so that the enable flag decides whether
 * the value field can be edited. The constructor builds both parameter view models through the
 * factory and subscribes to the enable parameter's update event. It then applies the initial flag
 * without marking anything as changed. Each later update sets editability, may mark the value as
 * changed, sets whether a default value is required and fires a change. IsReverse inverts the
 * flag, both for editability and for IsChecked reads and writes.
 */
using Microsoft.Practices.Prism.ViewModel;

using FENROBEX.Client.Infrastructers.Data.Configurations;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class PairedEnabledConfigurationViewModel : NotificationObject, IConfigurationElement
    {
        private bool _isVisible;
        private bool _isEditable;

        public PairedEnabledConfigurationViewModel(IClientConfigurationParameterAndValue enableConfiguration, IClientConfigurationParameterAndValue valueConfiguration, IConfigurationDataSource configurations, bool shouldChangesBeIgnored = false,bool isEditable=true,bool isReverse=false)
        {
            IsReverse = isReverse;
            Configuration = ConfigurationParameterFactory.CreateParameter(valueConfiguration, shouldChangesBeIgnored, configurations);
            EnableConfiguration = ConfigurationParameterFactory.CreateParameter(enableConfiguration,shouldChangesBeIgnored, configurations);
            EnableConfiguration.UpdateValueEvent += EnableConfiguration_UpdateValueEvent;
            // onInit is true here, so only editability is set and a freshly opened pair is not
            // reported as changed.
            SetEnableDisabled(enableConfiguration.ConfigurationValue, true);
            IsVisible = true;
            IsEditable = isEditable ;
        }

        private void EnableConfiguration_UpdateValueEvent(object sender, ConfigurationUpdateArgs e)
        {
            SetEnableDisabled(e.Value);
        }
        protected virtual void SetEnableDisabled(FENROBEX.Data.Common.Values.BaseValue value, bool onInit = false)
        {
            if (value is FENROBEX.Data.Common.Values.FENROBEXValue<bool> enableValue)
            {
                // With IsReverse set, a stored true disables the value field and a stored false
                // enables it.
                Configuration.IsEditable = IsReverse ? !enableValue.Value : enableValue.Value;

                if (!onInit)
                {
                    if (!Configuration.ShouldChangedBeIgnored)
                    {
                        // IsChanged follows the raw stored flag, not the reversed one, so it
                        // becomes true only when the stored value is true.
                        Configuration.IsChanged = enableValue.Value ? true : false;
                    }
                    // Whether a default value is required follows editability after reversal.
                    Configuration.SetUnsetDefaultValueIsRequred(Configuration.IsEditable);
                    Configuration.FireChange();
                }
            }
        }

        public bool IsChecked
        {
            get
            {
                // Any value that is not a bool reads as unchecked.
                if (EnableConfiguration.Value is FENROBEX.Data.Common.Values.FENROBEXValue<bool> enableValue)
                {
                    return IsReverse ? !enableValue.Value : enableValue.Value; 
                }
                return false;
            }
            // The value is inverted on write as well as on read, so reading IsChecked returns what
            // was set.
            set => EnableConfiguration.Value = new FENROBEX.Data.Common.Values.FENROBEXValue<bool>(IsReverse ? !value : value, FENROBEX.Data.Configurations.Enums.FENROBEXType.BOOL);
        }

        public ConfigurationParameterViewModel EnableConfiguration { get; set; }
        public ConfigurationParameterViewModel Configuration { get; set; }
        /// <summary>
        /// Unlike IsChecked, this ignores IsReverse and reports the stored flag as it is.
        /// </summary>
        public bool IsPairEnabled => EnableConfiguration.Value is FENROBEX.Data.Common.Values.FENROBEXValue<bool> enableValue && enableValue.Value;

        /// <summary>
        /// Value field editable
        /// </summary>
        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                _isEditable = value;
                RaisePropertyChanged(nameof(IsEditable));
            }
        }
        /// <summary>
        /// Combine checkbox and value field view
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                RaisePropertyChanged(nameof(IsVisible));
            }
        }
        public bool IsInvalid { get; set; }


        private bool IsReverse { get; set; }
        private string customName;

        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(customName))
                {
                    return customName;
                }
                // With no custom name set, the enable parameter's description is used.
                return EnableConfiguration.Description;
            }

            set => customName = value;
        }

        /// <summary>
        /// Force adding ':' to description
        /// </summary>
        public string Description
        {
            get => $"{Configuration.Description}:";
            // Assignments are discarded, so the text always comes from the value parameter's
            // description.
            set { }
        }
    }

}

/*
 * View model for one digital input channel. Setting a non-empty ChannelName immediately raises
 * configuration updates for the input's name and type through the base FireUpdate. Validation
 * treats an empty name as an error: it raises an invalid empty-name update and returns a
 * translated message.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.Preset
{
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.Data.Configurations;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Translator;

    public class DigitalInputViewModel : ChannelViewModelBase
    {
        private string _channellName;

        /// <summary>
        /// ChannelName is set before ID, so the updates its setter raises carry the ID held before
        /// this constructor assigns it.
        /// </summary>
        public DigitalInputViewModel(string channelName, uint id, ChannelTypeEnum channelType) : base("")
        {
            ChannelType = channelType;
            ChannelName = channelName;
            ID = id;
        }

        public ChannelTypeEnum ChannelType { get; set; }

        public string ChannelName
        {
            get => _channellName;
            set
            {
                _channellName = value;
                // A null or empty name raises no update here; ValidateProperty reports it instead.
                if (!string.IsNullOrEmpty(_channellName))
                {
                    UpdateChannel();
                }
            }
        }

        private void UpdateChannel()
        {
            try
            {
                UpdateConfiguration(StandardConfigurationEnum.DIGITAL_INPUT_NAME, FENROBEXType.STRING, ChannelName);
                UpdateConfiguration(StandardConfigurationEnum.DIGITAL_INPUT_TYPE, FENROBEXType.UINT1, (byte)ChannelType);
            }
            catch (System.Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Because isInValid defaults to false, each call is followed by a type update.
        /// UpdateChannel therefore raises four events in order: name, type, type, type.
        /// </summary>
        private void UpdateConfiguration<T>(StandardConfigurationEnum configuration, FENROBEXType type, T value, bool isInValid = false)
        {
            // The name argument is always sent with the invalid flag cleared, whatever isInValid
            // holds.
            this.FireUpdate(configuration, type, value, false);
            if (!isInValid)
            {
                this.FireUpdate(StandardConfigurationEnum.DIGITAL_INPUT_TYPE, FENROBEXType.UINT1, (byte)ChannelType, isInValid);
            }
        }

        protected override string ValidateProperty(string columnName)
        {
            if (columnName == nameof(ChannelName))
            {
                if (string.IsNullOrEmpty(_channellName))
                {
                    // Tells subscribers that the name is now empty and invalid before the error
                    // text is returned to the binding.
                    this.FireUpdate(StandardConfigurationEnum.DIGITAL_INPUT_NAME, FENROBEXType.STRING, string.Empty, true);
                    // Falls back to the English text when no translation exists for the key.
                    this.ErrorMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                    return this.ErrorMessage;
                }

                // A non-empty name clears any earlier message before deferring to the base rules.
                this.ErrorMessage = string.Empty;
            }

            return base.ValidateProperty(columnName);
        }

        /// <summary>
        /// Applies the same emptiness rule as validation, so callers can check the name without
        /// going through the binding.
        /// </summary>
        internal bool IsInvalid()
        {
            return string.IsNullOrEmpty(_channellName);
        }
    }
}

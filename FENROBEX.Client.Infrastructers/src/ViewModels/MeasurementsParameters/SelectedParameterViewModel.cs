/*
 * Wraps one measurement parameter with its quantity as a selected item and builds its readable
 * name. Each constructor stores the parameter and the optional feeder and channel labels, then
 * calls InitData. InitData appends name parts chosen by the parameter's concrete type, followed by
 * the harmonic number, the calculation base and the quantity. The unselect command passes the
 * wrapped parameter to a removal callback supplied by the caller. Clone goes through the copy
 * constructor, which clones the parameter and rebuilds the name.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.MeasurementsParameters
{
    using System;
    using Microsoft.Practices.Prism.Commands;
    using FENROBEX.Data.Configurations.Enums;
    using FENROBEX.Data.Measurements;
    using FENROBEX.Data.Measurements.CustomParameter;
    using FENROBEX.Data.Measurements.StandardParameter;
    using FENROBEX.CommonUI.Data;
    using FENROBEX.CommonUI.ViewModels;
    using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;

    public class SelectedParameterViewModel : BaseNamedViewModel, ICloneable
    {
        /// <summary>
        /// Flag represents whether parameter is enabled.
        /// </summary>
        private bool _isEnabled;

        private MeasurementParamBaseWithQuantity _paramWithQuantity;

        // these fields are used only for display name.
        private bool _dispalyFeeder;

        /// <summary>
        /// Channel parameters show this name whenever it is non-empty. Network feeder parameters
        /// show it only when feeder display was requested.
        /// </summary>
        private string _feederName;

        private string _channelName;

        private bool _isAggregatedEvent;

        public MeasurementParamBaseWithQuantity ParameterWithQuantity
        {
            get
            {
                return _paramWithQuantity;
            }
        }

        public DelegateCommand UnselectGroupItemCommand { get; private set; }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
        /// <summary>
        /// Plain setter: unlike IsEnabled, changing this raises no change notification.
        /// </summary>
        public bool IsAggregatedEvent
        {
            get
            {
                return _isAggregatedEvent;
            }
            set
            {
                _isAggregatedEvent = value;
            }
        }


        /// <summary>
        /// No constructor sets this; callers assign it after creation.
        /// </summary>
        public Guid ComponentID { get; set; }

        /// <summary>
        /// channelName is optional. When it is null or empty, InitData builds a default "Channel N"
        /// label from the parameter's channel number.
        /// </summary>
        public SelectedParameterViewModel(MeasurementParamBaseWithQuantity paramWithQuantity, bool isEnabled, Action<MeasurementParamBaseWithQuantity> removeParameter,
          bool displayFeeder, string feederName, string channelName = null)
            : base(string.Empty)
        {
            this._paramWithQuantity = paramWithQuantity;
            this.IsEnabled = isEnabled;
            this._dispalyFeeder = displayFeeder;
            this._feederName = feederName;
            this._channelName = channelName;
            this.IsAggregatedEvent = false;
            this.InitData();

            // The callback receives the field, so removal goes by the parameter object this item
            // wraps.
            this.UnselectGroupItemCommand = new DelegateCommand (() =>
                {
                    removeParameter(this._paramWithQuantity);
                });
           
        }

        /// <summary>
        /// Builds the parameter from its string form through the factory, for all types and with
        /// quantity values. The feeder and channel labels stay unset, so the name uses only the
        /// parameter's own parts.
        /// </summary>
        public SelectedParameterViewModel(string parameter, bool isEnabled, Action<MeasurementParamBaseWithQuantity> removeParameter)
            : base(string.Empty)
        {

            MeasurementParameterBase param = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parameter, FENROBEXType.All, null, true);
            _paramWithQuantity = new MeasurementParamBaseWithQuantity(param, QuantityType.values);
            this.IsEnabled = isEnabled;

            this.UnselectGroupItemCommand = new DelegateCommand(() =>
            {
                removeParameter(_paramWithQuantity);
            });
            this.InitData();


        }

        public SelectedParameterViewModel(SelectedParameterViewModel clone)
          : base(string.Empty)
        {
            // Wraps a clone of the source parameter with the same quantity; IsAggregatedEvent and
            // ComponentID are not copied.
            this._paramWithQuantity = new MeasurementParamBaseWithQuantity(clone.ParameterWithQuantity.Parameter.Clone() as MeasurementParameterBase, clone.ParameterWithQuantity.Quantity);
            this._isEnabled = clone.IsEnabled;
            this._dispalyFeeder = clone._dispalyFeeder;
            this._feederName = clone._feederName;
            this._channelName = clone._channelName;

            this.InitData();
        }


        #region Private methods

        /// <summary>
        /// Appends to DisplayName rather than replacing it, except that a channel parameter with a
        /// feeder name first sets it to that name. Example with default texts: channel 3 of feeder
        /// "F1", with no channel label, gives "F1, &lt;group&gt;, Channel 3, &lt;base&gt;,
        /// &lt;quantity&gt;".
        /// </summary>
        private void InitData()
        {

            if (this._paramWithQuantity.Parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter chParam = (this._paramWithQuantity.Parameter as ChannelMeasurementParameter);

                string channelName;
                // A supplied channel label replaces the generated "Channel N" text.
                if (string.IsNullOrEmpty(this._channelName))
                {
                    channelName = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel")
                        + " " + chParam.ChannelNumber.ToString();
                }
                else
                {
                    channelName = this._channelName;
                }
                if (!string.IsNullOrEmpty(this._feederName))
                {
                    this.DisplayName = this._feederName + ", ";
                }

                this.DisplayName += FENROBEX.Translator.EnumHelper.Description(chParam.Group) + ", " + channelName;

            }
            else if (this._paramWithQuantity.Parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter param = (this._paramWithQuantity.Parameter as NetworkFeederMeasurementParameter);

                // The feeder name is prefixed only when feeder display was requested, a name is
                // given, and the feeder number is not 0.
                if (this._dispalyFeeder)
                {
                    bool? isFeeder0 = param?.FeederNumber == 0;
                    if (!string.IsNullOrEmpty(this._feederName))
                    {
                        if (!isFeeder0.HasValue || !isFeeder0.Value)
                        {
                            this.DisplayName += this._feederName + ", ";
                        }
                        
                    }
                }

                this.DisplayName += EnumHelper.Description(param.Group) + ", " + TranslationManager.Instance.TranslateOrSetDefault("Common_Phase", "Phase") + " " + EnumHelper.Description(param.Phase);

            }
            else if (this._paramWithQuantity.Parameter is CustomMeasurementParameter)
            {
                CustomMeasurementParameter param = (this._paramWithQuantity.Parameter as CustomMeasurementParameter);
                // The group string serves as both the translation key and the fallback text, so an
                // untranslated group is shown as it is.
                this.DisplayName += TranslationManager.Instance.TranslateOrSetDefault(param.Group, param.Group);
            }

            // With the default text, harmonic number 5 adds ", Harmonic 5". When no number is set,
            // nothing is added.
            if (this._paramWithQuantity.Parameter.IsHarmonicParameter)
            {
                if (this._paramWithQuantity.Parameter.HarmonicNum.HasValue)
                {
                    string harmonicString = TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic");
                    this.DisplayName += ", " + harmonicString + " " + this._paramWithQuantity.Parameter.HarmonicNum.Value;
                }
            }

            // Appended for every parameter type, so every name ends with the calculation base and
            // the quantity descriptions.
            this.DisplayName += ", " + EnumHelper.Description(this._paramWithQuantity.Parameter.CalcultionBase)
                + ", " + EnumHelper.Description(this._paramWithQuantity.Quantity);
        }

       
        #endregion

        #region ICloneable Members

        public object Clone()
        {
            return new SelectedParameterViewModel(this);
        }

        #endregion
    }
}

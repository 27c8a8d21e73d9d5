/*
 * View model for one entry in the selected-parameters list. It builds a display label from the
 * parameter's type and offers a command that passes the parameter back to the owner's removal
 * callback.
 */
using System;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.ViewModels.Pages.SelectedParameters
{
    public class SelectedParameterViewModelComtrade : BaseNamedViewModel
    {
        public Microsoft.Practices.Prism.Commands.DelegateCommand UnselectGroupItemCommand { get; private set; }
        private bool _isEnabled;
        public bool IsEnabled { get {
                return _isEnabled;
            } set {
                _isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            } }
        private MeasurementParameterBase _param;
        /// <summary>
        /// The command captures removeParameter and calls it with this entry's parameter each time
        /// it runs. IsEnabled is set through the property so a change notification is raised.
        /// </summary>
        public SelectedParameterViewModelComtrade(MeasurementParameterBase param,bool isEnabled, Action<MeasurementParameterBase> removeParameter)
            : base("")
        {
            _param = param;
            IsEnabled = isEnabled;
            InitData();
            UnselectGroupItemCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(() => { removeParameter(_param); });
        }
        /// <summary>
        /// Channel parameters show the group and the channel description. If the description is
        /// empty, translated "Channel" plus the number is used instead, for example "Channel 3".
        /// Feeder parameters show the group and phase, and custom ones show the group. Other
        /// parameter types keep the name given to the base constructor.
        /// </summary>
        private void InitData()
        {
            if (_param is ChannelMeasurementParameter)
            {
                var c = _param as ChannelMeasurementParameter;
                var name = c.ChannelDescription;
                if (string.IsNullOrEmpty(name))
                {
                    name = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel") + " " + c.ChannelNumber;
                }
                DisplayName = EnumHelper.Description(c.Group) + ", " + name;
            }
            else if (_param is NetworkFeederMeasurementParameter)
            {
                var c = _param as NetworkFeederMeasurementParameter;
                DisplayName += EnumHelper.Description(c.Group) + ", " + TranslationManager.Instance.TranslateOrSetDefault("Common_Phase", "Phase") + " " + EnumHelper.Description(c.Phase);
            }
            else if (_param is CustomMeasurementParameter)
            {
                var c = _param as CustomMeasurementParameter;
                DisplayName += c.Group;
            }
        }
    }
}

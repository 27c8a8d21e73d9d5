/*
 * Builds the captions for the X/Y series entries of a scatter selection and defines a small view
 * model for a parameter-sorting option. Each series caption starts with a translated "Series"
 * label and the axis description, then the component name looked up through the investigation
 * service, then parts that depend on the parameter's kind. Its unselect command returns both the
 * parameter and its axis to the owner, so the owner can tell which series to clear. The sorting
 * option holds a caption, a toolbar location and a sorting type, and only its caption and enabled
 * state raise change notifications.
 */
using DevExpress.Xpf.Charts;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    /// <summary>
    /// The caption is computed once, in the constructor, and is not refreshed if the component name
    /// or the parameter changes later.
    /// </summary>
    public class SelectedParameterXYViewModel : BaseNamedViewModel
    {
        public DelegateCommand UnselectGroupItemCommand { get; private set; }
        private MeasurementParameterDataSource _param;
        private bool _isEnabled;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; RaisePropertyChanged("IsEnabled"); }
        }

        private IInvestigationService _investigationService;
        /// <summary>
        /// Identifies the axis this entry belongs to; it is shown in the caption and passed back on
        /// removal.
        /// </summary>
        private SeriesXYType _seriesXYType;
        private bool _displayFeeder;
        public SelectedParameterXYViewModel(IInvestigationService investigationService, MeasurementParameterDataSource param, SeriesXYType seriesXYType, Action<MeasurementParameterDataSource, SeriesXYType> removeParameter, bool displayFeeder, bool isEnabled = true) : base("")
        {
            _investigationService = investigationService;
            _param = param;
            _seriesXYType = seriesXYType;
            IsEnabled = isEnabled;
            _displayFeeder = displayFeeder;
            InitData();
            UnselectGroupItemCommand = new DelegateCommand(() =>
            {
                // Both values are captured from the fields, so the owner receives this exact
                // entry's parameter and axis.
                removeParameter(_param, _seriesXYType);
            });
        }

        private void InitData()
        {
            // The component name is resolved through the service from the server URL and component
            // ID on each construction.
            string compName = _investigationService.GetComponentName(_param.ServerURL, _param.ComponentID);
            // Example: for an X series this produces "Series", the axis description, ": ", the
            // component name and ", ", and the kind-specific part follows directly.
            DisplayName = $"{TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Caption_Series", "Series")} {EnumHelper.Description(_seriesXYType)}: {compName}, ";
            if (_param.Parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter iChannelParam = _param.Parameter as ChannelMeasurementParameter;
                DisplayName += $"{EnumHelper.Description(iChannelParam.Group)}, {_param.GetChannelNameOrSetDefault()}";
            }
            else if (_param.Parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter iFeederParam = _param.Parameter as NetworkFeederMeasurementParameter;
                // The feeder name is added only when the flag is set and the feeder number is
                // non-zero.
                if (_displayFeeder && iFeederParam.FeederNumber != 0)
                {
                    DisplayName += _param.GetFeederNameOrSetDefault() + ", ";
                }
                // Unlike the list caption, the phase is always appended here, with no flag
                // controlling it.
                DisplayName += $"{EnumHelper.Description(iFeederParam.Group)}, {EnumHelper.Description(iFeederParam.Phase)}";
            }
            else if (_param.Parameter is CustomMeasurementParameter)
            {
                CustomMeasurementParameter iCustomParam = _param.Parameter as CustomMeasurementParameter;
                // The custom group text is both the translation key and its fallback.
                DisplayName += TranslationManager.Instance.TranslateOrSetDefault(iCustomParam.Group, iCustomParam.Group);
            }

            if (_param.Parameter.IsHarmonicParameter)
            {
                // The harmonic suffix needs both the harmonic marker and a present number.
                if (_param.Parameter.HarmonicNum.HasValue)
                {
                    DisplayName += ", " + TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic") + " " + _param.Parameter.HarmonicNum.Value.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Backs one sorting choice in a toolbar. Its location and sorting type are fixed once
    /// constructed, and only the caption and the enabled state can change afterwards.
    /// </summary>
    public class MeasurementParameterSortingTypeViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        private string _displayName;
        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; RaisePropertyChanged("DisplayName"); }
        }

        public FENROBEX.Client.Infrastructers.Enums.ToolBarLocation Location { get; private set; }
        public FENROBEX.CommonUI.Enums.MeasurementParameterSortingType SortingType { get; private set; }

        /// <summary>
        /// Starts enabled, because the constructor never sets it.
        /// </summary>
        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; RaisePropertyChanged("IsEnabled"); }
        }

        public MeasurementParameterSortingTypeViewModel(string displayName, FENROBEX.Client.Infrastructers.Enums.ToolBarLocation location, FENROBEX.CommonUI.Enums.MeasurementParameterSortingType sortingType)
        {
            // Assigned through the property, so setting it in the constructor also raises a
            // DisplayName change notification.
            DisplayName = displayName;
            Location = location;
            SortingType = sortingType;
        }
    }

}

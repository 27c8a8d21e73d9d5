/*
 * Builds the display row for one selected measurement parameter. The constructor stores the
 * parameter, its resolution and an optional list of channel descriptions, then InitData composes
 * DisplayName according to the parameter's concrete type. The unselect command hands the parameter
 * and resolution back to the owner's removal callback. Name parts are joined with ", ", and every
 * path ends with the resolution's description.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.ViewModels.Pages.SelectedParametersGroup
{
    /// <summary>
    /// it is used to show the data of the selected parameter - group, name and unselect command
    /// </summary>
    public class SelectedParameterViewModelData : BaseNamedViewModel
    {

        #region Public properties

        /// <summary>
        /// Runs the removeParameter callback given to the constructor with this row's parameter and
        /// resolution; the row does no removal itself.
        /// </summary>
        public DelegateCommand UnselectGroupItemCommand { get; private set; }

        private bool _isEnabled;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Resolution the parameter was selected at; passed to the removal callback and appended
        /// last to the display name.
        /// </summary>
        public FENROBEX.Data.Tasks.ExportDataTask.Enums.ResolutionTypeData Resolution { get; private set; }

        #endregion

        #region C'tor

        private MeasurementParameterBase _param;
        /// <summary>
        /// Optional pairs of channel number and description, searched when a channel parameter has
        /// no description of its own.
        /// </summary>
        private List<Tuple<uint, string>> _channelsWithDescriptionsList;

        /// <summary>
        /// base("") gives an empty DisplayName, which the network-feeder and custom branches of
        /// InitData append to directly. The fields are assigned before InitData because it reads
        /// them, and the command captures the callback so it later runs with this row's parameter.
        /// </summary>
        public SelectedParameterViewModelData(MeasurementParameterBase param, bool isEnabled, Action<FENROBEX.Data.Measurements.MeasurementParameterBase, FENROBEX.Data.Tasks.ExportDataTask.Enums.ResolutionTypeData> removeParameter, FENROBEX.Data.Tasks.ExportDataTask.Enums.ResolutionTypeData resolution, List<Tuple<uint, string>> channelsWithDescriptionsList = null)
            : base("")
        {
            _param = param;
            Resolution = resolution;
            IsEnabled = isEnabled;
            _channelsWithDescriptionsList = channelsWithDescriptionsList;

            InitData();
          
            UnselectGroupItemCommand = new DelegateCommand(() => removeParameter(_param, Resolution));
        }

        #endregion

        #region Private methods

        private void InitData()
        {
            // The channel description comes from the parameter if it is non-empty. Otherwise it is
            // the first list entry with the same channel number, and failing that the translated
            // "Channel" plus the number; for example, channel 3 with no match gives "Channel 3".
            if (_param is ChannelMeasurementParameter)
            {
                var channelParam = _param as ChannelMeasurementParameter;
                string channelDescriptionStr = channelParam.ChannelDescription;

                if (string.IsNullOrEmpty(channelDescriptionStr))
                {
                    if (_channelsWithDescriptionsList != null)
                    {
                        foreach (Tuple<uint, string> channel in _channelsWithDescriptionsList)
                        {
                            if (channel.Item1 == channelParam.ChannelNumber)
                            {
                                channelDescriptionStr = channel.Item2;
                                break;
                            }
                        }
                    }
                    if (string.IsNullOrEmpty(channelDescriptionStr))
                    {
                        channelDescriptionStr = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel") + " " + channelParam.ChannelNumber;
                    }
                }

                // Assigned rather than appended, so the name starts with the group description, as
                // in "<group>, Channel 3, <quantity>, Harmonic 5, <resolution>".
                DisplayName = EnumHelper.Description(channelParam.Group) + ", " + channelDescriptionStr;
                if (channelParam.Quantity != FENROBEX.Data.Measurements.Enums.QuantityEnum.NONE)
                {
                    // MIN_MAX is labelled with the QuantityType.MinMax description instead of the
                    // QuantityEnum one; a quantity of NONE adds nothing.
                    if (channelParam.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.MIN_MAX)
                    {
                        DisplayName = DisplayName + ", " + EnumHelper.Description(QuantityType.MinMax);
                    }
                    else
                    {
                        DisplayName = DisplayName + ", " + EnumHelper.Description(channelParam.Quantity);
                    }
                }
                // A harmonic part is added only when the parameter carries a harmonic number.
                if (channelParam.HarmonicNum.HasValue)
                {
                    DisplayName = DisplayName + ", " + TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic") + " " + channelParam.HarmonicNum;
                }
            }
            else if (_param is NetworkFeederMeasurementParameter)
            {
                var networkFeederParam = _param as NetworkFeederMeasurementParameter;
                // DisplayName is still empty here, so the group needs no leading separator; a
                // phase of None is left out.
                DisplayName = DisplayName + (EnumHelper.Description(networkFeederParam.Group));
                if (networkFeederParam.Phase != FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.None)
                {
                    DisplayName = DisplayName + ", " + EnumHelper.Description(networkFeederParam.Phase);
                }
                if (networkFeederParam.Quantity != FENROBEX.Data.Measurements.Enums.QuantityEnum.NONE) // Default value 
                {
                    if (networkFeederParam.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.MIN_MAX)
                    {
                        DisplayName = DisplayName + ", " + EnumHelper.Description(QuantityType.MinMax);
                    }
                    else
                    {
                        DisplayName = DisplayName + ", " + EnumHelper.Description(networkFeederParam.Quantity);
                    }
                }
                if (networkFeederParam.HarmonicNum.HasValue)
                {
                    DisplayName = DisplayName + ", " + TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic") + " " + networkFeederParam.HarmonicNum;
                }
            }
            else if (_param is CustomMeasurementParameter)
            {
                var customParam = _param as CustomMeasurementParameter;
                // Custom groups are strings, so each is translated as a key with null as its
                // default, rather than read from an enum description. Custom parameters get no
                // phase or harmonic part.
                DisplayName = DisplayName + (TranslationManager.Instance.TranslateOrSetDefault(customParam.Group, null));
                if (customParam.Quantity != FENROBEX.Data.Measurements.Enums.QuantityEnum.NONE) // Default value 
                {
                    if (customParam.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.MIN_MAX)
                    {
                        DisplayName = DisplayName + ", " + EnumHelper.Description(QuantityType.MinMax);
                    }
                    else
                    {
                        DisplayName = DisplayName + ", " + EnumHelper.Description(customParam.Quantity);
                    }
                }
            }
            // Every path ends here, so each name closes with the resolution description.
            DisplayName = DisplayName + ", " + EnumHelper.Description(Resolution);
        }

        #endregion

    }
}

/*
 * Edits the basic measurement settings of one component held in a configuration container:
 * transformer ratios and their neutral counterparts, nominal voltage, current and frequency,
 * topology, name and description. The constructor fills the string-backed properties with
 * defaults, overlays any values found in the container through InitData and its Find helpers, then
 * clears the change flag. Setters record edits in that flag and, while neutral settings are not
 * edited separately, mirror phase values into neutral ones. Validation runs per property through
 * IDataErrorInfo and IsValid. SavePresetConfigurations parses the strings back, rewrites
 * per-channel tag and nominal entries, and zeroes the timestamps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using TelroLor;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.ViewModels
{
    /// <summary>
    /// Settings are exposed as strings so bound input can hold unparsed text; numbers are parsed
    /// only when validating or saving, and the IDataErrorInfo indexer reports per-property errors
    /// to the view.
    /// </summary>
    public class BasicPresetConfigurationViewModel : BaseNamedViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Names checked by both IsValid and GetValidationError; a property missing from this list
        /// is reported as error-free even if the switch below has a case for it, so a new validated
        /// property must be added here too.
        /// </summary>
        private static readonly string[] ValidatedProperties =
        {
            "PrimaryCTRatio", "SecondaryCTRatio", "PrimaryPTRatio", "SecondaryPTRatio",
            "VoltageNominal", "CurrentNominal", "VRatio", "IRatio",
            "PrimaryCTRatioNeutral", "SecondaryCTRatioNeutral", "VRatioNeutral", "IRatioNeutral",
            "ComponentName"
        };
        /// <summary>
        /// The container read during construction and written back by the two Save methods; this
        /// view model changes it in place.
        /// </summary>
        private FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer _presetConfigurations;
        private FENROBEX.Data.Configurations.Enums.TopologyEnum _toplogy;
        /// <summary>
        /// Set only when the container carries a topology list; while null, AvailableTopologies
        /// offers every topology and GetFeederByTopology yields 0.
        /// </summary>
        private List<TopologyEnum> _supportedToplogies;
        private FENROBEX.CommonUI.Enums.SupportedFileFormatType _fileFormat;
        private string _primaryCTRatio;
        private string _primaryPTRatio;
        private string _secondaryCTRatio;
        private string _secondaryPTRatio;
        private string _vRatio;
        private string _iRatio;
        private string _secondaryCTRatioNeutral;
        private string _primaryCTRatioNeutral;
        private string _vRatioNeutral;
        private string _iRatioNeutral;
        /// <summary>
        /// False after construction, so phase edits mirror into the neutral values until separate
        /// neutral settings are switched on.
        /// </summary>
        private bool _changeNeutralSettings;
        /// <summary>
        /// Set by almost every setter, including the ones run during construction, which is why the
        /// constructor clears it last; SavePresetConfigurations reads it to decide whether to write
        /// SettingsChanged.
        /// </summary>
        private bool _isDataChanged;
        private string _voltage;
        private string _description;
        /// <summary>
        /// Divisor used by NormalizeVoltageNominal for values outside its fixed table.
        /// </summary>
        private readonly double SQRT_3 = Math.Sqrt(3);
        private string _current;

        public BasicPresetConfigurationViewModel(ConfigurationParameterAndValueContainer presetConfigurations, SupportedFileFormatType fileFormat, bool isPureComponent) : base("")
        {
            _presetConfigurations = presetConfigurations;
            _fileFormat = fileFormat;
            // The current UTC time, shifted to the configured offset and formatted with the
            // configured short date-time format, becomes the suffix of the default component name.
            var compTime =
                    LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(PQZDateTime.UtcNowTelroLor).DateTime;

            var compTimeStr = compTime.ToString(LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(
                FENROBEX.Data.LocalizationSettings.Enums.DateTimeFormatOptionEnum.ShortNameFormat | FENROBEX.Data.LocalizationSettings.Enums.DateTimeFormatOptionEnum.YearWithDateTime,
                true));

            // The default name is a translated label or the file format's description followed by
            // that time stamp; ComponentName is an auto-property, so this does not touch the
            // change flag.
            if (isPureComponent)
            {
                var descr = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationByDragAndDrop_PQZ_PURE_Type", "Pure PQZ");
                ComponentName = descr + " " + compTimeStr;
            }
            else
            {
                ComponentName = EnumHelper.Description(fileFormat) + " " + compTimeStr;
            }

            // Defaults go through the setters: with ChangeNeutralSettings still false, each phase
            // value is also copied into its neutral field, and the explicit neutral defaults below
            // give the same values. These strings use the current culture, matching the
            // double.TryParse calls that read them back.
            PrimaryCTRatio = 50.0.ToString();
            SecondaryCTRatio = 50.0.ToString();
            PrimaryPTRatio = 400.0.ToString();
            SecondaryPTRatio = 400.0.ToString();
            VRatio = "1";
            IRatio = "1";

            PrimaryCTRatioNeutral = 50.0.ToString();
            SecondaryCTRatioNeutral = 50.0.ToString();
            VRatioNeutral = "1";
            IRatioNeutral = "1";

            _description = string.Empty;
            // The description is the second '$'-separated part of the first list entry, so
            // "abc$def" gives "def"; an entry without '$' makes the index throw, the exception is
            // swallowed and the description stays empty.
            if (presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.DeviceDescription,
                out ListValuesContainer<string> descriptionContainer))
            {
                try
                {
                    _description = descriptionContainer[0].Split('$')[1];
                }
                catch
                {
                    // ignored
                }
            }

            // InitData runs after the defaults so container values win; the flag is then reset
            // because every setter used so far marked the data as changed.
            InitData();
            _isDataChanged = false;
        }

        #region ICTDIComponentBasicConfiguration

        public string PrimaryCTRatio
        {
            get { return _primaryCTRatio; }
            set
            {
                _isDataChanged = true;
                _primaryCTRatio = value;
                // The SecondaryCTRatio check compares against this primary value, so this
                // notification makes a bound view ask for that error again.
                RaisePropertyChanged("SecondaryCTRatio");
                // While neutral settings follow the phase values, the neutral primary is
                // overwritten here; the field is written directly, so the neutral setter and its
                // notification do not run.
                if (!ChangeNeutralSettings)
                {
                    _primaryCTRatioNeutral = _primaryCTRatio;
                    RaisePropertyChanged("PrimaryCTRatioNeutral");
                    RaisePropertyChanged("SecondaryCTRatioNeutral");
                }
            }
        }

        public string SecondaryCTRatio
        {
            get { return _secondaryCTRatio; }
            set
            {
                _secondaryCTRatio = value;
                _isDataChanged = true;
                // Copies into the neutral secondary only while neutral settings follow the phase
                // values.
                if (!ChangeNeutralSettings)
                {
                    _secondaryCTRatioNeutral = _secondaryCTRatio;
                    RaisePropertyChanged("SecondaryCTRatioNeutral");
                }
            }
        }

        public string PrimaryCTRatioNeutral
        {
            get { return _primaryCTRatioNeutral; }
            set
            {
                _isDataChanged = true;
                _primaryCTRatioNeutral = value;
                // Raised for the same reason as in PrimaryCTRatio: the neutral secondary check
                // compares against this value.
                RaisePropertyChanged("SecondaryCTRatioNeutral");
            }
        }

        public string SecondaryCTRatioNeutral
        {
            get { return _secondaryCTRatioNeutral; }
            set
            {
                _isDataChanged = true;
                _secondaryCTRatioNeutral = value;
            }
        }

        public string PrimaryPTRatio
        {
            get { return _primaryPTRatio; }
            set
            {
                _isDataChanged = true;
                _primaryPTRatio = value;
                // Lets the view re-run the secondary PT check, which compares against this primary
                // value.
                RaisePropertyChanged("SecondaryPTRatio");
            }
        }

        public string SecondaryPTRatio
        {
            get { return _secondaryPTRatio; }
            set
            {
                _isDataChanged = true;
                _secondaryPTRatio = value;
            }
        }

        /// <summary>
        /// Unlike the other settings, changing the name does not set the change flag and raises no
        /// notification of its own.
        /// </summary>
        public string ComponentName { get; set; }

        public string VoltageNominal
        {
            get { return _voltage; }
            set
            {
                _isDataChanged = true;
                _voltage = value;
            }
        }

        public string CurrentNominal
        {
            get { return _current; }
            set
            {
                _isDataChanged = true;
                _current = value;
            }
        }

        public string VRatio
        {
            get { return _vRatio; }
            set
            {
                _vRatio = value;
                _isDataChanged = true;
                // Same mirroring rule as the CT ratios: the neutral voltage ratio follows this
                // value until separate neutral editing is on.
                if (!ChangeNeutralSettings)
                {
                    _vRatioNeutral = _vRatio;
                    RaisePropertyChanged("VRatioNeutral");
                }
            }
        }

        public string IRatio
        {
            get { return _iRatio; }
            set
            {
                _iRatio = value;
                _isDataChanged = true;
                if (!ChangeNeutralSettings)
                {
                    _iRatioNeutral = _iRatio;
                    RaisePropertyChanged("IRatioNeutral");
                }
            }
        }

        public string VRatioNeutral
        {
            get { return _vRatioNeutral; }
            set
            {
                _isDataChanged = true;
                _vRatioNeutral = value;
            }
        }

        public string IRatioNeutral
        {
            get { return _iRatioNeutral; }
            set
            {
                _isDataChanged = true;
                _iRatioNeutral = value;
            }
        }

        public bool ChangeNeutralSettings
        {
            get { return _changeNeutralSettings; }
            set
            {
                _isDataChanged = true;
                _changeNeutralSettings = value;
                // Turning separate neutral editing off overwrites all four neutral values with
                // their phase values, so edits made while it was on are lost; turning it on keeps
                // the current neutral values as a starting point. Neutral validation only runs
                // while this is true.
                if (!_changeNeutralSettings)
                {
                    _primaryCTRatioNeutral = _primaryCTRatio;
                    RaisePropertyChanged("PrimaryCTRatioNeutral");

                    _secondaryCTRatioNeutral = _secondaryCTRatio;
                    RaisePropertyChanged("SecondaryCTRatioNeutral");
                    _vRatioNeutral = _vRatio;
                    RaisePropertyChanged("VRatioNeutral");

                    _iRatioNeutral = _iRatio;
                    RaisePropertyChanged("IRatioNeutral");
                }
                RaisePropertyChanged("ChangeNeutralSettings");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                _isDataChanged = true;
                RaisePropertyChanged("Details");
            }
        }

        /// <summary>
        /// True when a description was found in the container or entered; an empty string counts as
        /// none.
        /// </summary>
        public bool IsDescriptionEnable
        {
            get { return !string.IsNullOrEmpty(_description); }
        }

        #endregion ICTDIComponentBasicConfiguration

        #region ISpecificBasicComponentConfiguration

        public IEnumerable<ValueAndDescription> AvailableFrequencies
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<FrequencyTypeEnum>(); }
        }

        /// <summary>
        /// Not flagged as a change when set; SavePresetConfigurations maps it to 50, 60 or 400, and
        /// GetFriquencyNominal maps the stored number back.
        /// </summary>
        public FrequencyTypeEnum SelectedFrequencyNominal { get; set; }

        public IEnumerable<ValueAndDescription> AvailableTopologies
        {
            get
            {
                // Restricted to the topologies listed in the container whenever FindTopology found
                // such a list.
                if(_supportedToplogies!=null)
                   return EnumHelper.GetValuesAndDescriptions(_supportedToplogies);
                return EnumHelper.GetAllValuesAndDescriptions<TopologyEnum>();
            }
        }

        /// <summary>
        /// FindTopology sets the backing field directly, so the initial choice bypasses this setter
        /// and its change flag.
        /// </summary>
        public TopologyEnum SelectedTopology
        {
            get { return _toplogy; }
            set
            {
                _isDataChanged = true;
                _toplogy = value;
            }
        }

        /// <summary>
        /// Returns the 1-based position of the topology in the supported list, for example 2 for
        /// the second entry; a topology not in the list gives IndexOf -1 and so 0, as does a null
        /// or empty list.
        /// </summary>
        private uint GetFeederByTopology(TopologyEnum toplogy)
        {
            uint res = 0;
            if (_supportedToplogies != null && _supportedToplogies.Count > 0)
            {
                res =(uint)(_supportedToplogies.IndexOf(toplogy)+1);
            }
            return res;
        }

        #endregion ISpecificBasicComponentConfiguration

        /// <summary>
        /// Writes the edited values back into the container. Ratio strings that do not parse are
        /// skipped, leaving whatever value the container already had for that parameter, while
        /// nominal voltage and current fall back to fixed defaults instead.
        /// </summary>
        public void SavePresetConfigurations()
        {
            if (_presetConfigurations.Count > 0)
            {
                var time = _presetConfigurations.GetAllConfigurationsParameterAndValues().First().Timestamp;
            }

            if (double.TryParse(PrimaryCTRatio, out double realVal))
                _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.PrimaryCTRatio, realVal);

            if (double.TryParse(SecondaryCTRatio, out realVal))
                _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.SecondaryCTRatio, realVal);

            if (double.TryParse(PrimaryPTRatio, out realVal))
                _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.PrimaryPTRatio, realVal);

            if (double.TryParse(SecondaryPTRatio, out realVal))
                _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.SecondaryPTRatio, realVal);

            if (double.TryParse(VRatio, out realVal))
                _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.VRatio, realVal);

            if (double.TryParse(IRatio, out realVal))
                _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.IRatio, realVal);

            if (double.TryParse(PrimaryCTRatioNeutral, out realVal))
                _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.PrimaryCTRatioNeutral, realVal);

            if (double.TryParse(SecondaryCTRatioNeutral, out realVal))
                _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.SecondaryCTRatioNeutral, realVal);

            if (double.TryParse(VRatioNeutral, out realVal))
                _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.VRatioNeutral, realVal);

            if (double.TryParse(IRatioNeutral, out realVal))
                _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.IRatioNeutral, realVal);

            // Any value other than the 60 Hz and 400 Hz options, HZ_50 included, stores 50.
            switch (SelectedFrequencyNominal)
            {
                case FrequencyTypeEnum.HZ_60:
                    realVal = 60;
                    break;

                case FrequencyTypeEnum.HZ_400:
                    realVal = 400;
                    break;

                case FrequencyTypeEnum.HZ_50:
                default:
                    realVal = 50;
                    break;
            }

            _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, realVal);

            // Same fallbacks that FindVoltageNominal and FindCurentNominal use when no matching
            // channel exists.
            if (!double.TryParse(VoltageNominal, out double voltage))
                voltage = 400;

            if (!double.TryParse(CurrentNominal, out double current))
                current = 50;

            // Reusable lookup keys: only their Channel is changed for each entry before
            // TryGetConfigurationValue, so one pair serves every channel.
            var tagSelectionConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelTagSelection, FENROBEXType.UINT1, 1);
            var tagConfigConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelTagConfig, FENROBEXType.UINT1, 1);

            // Iterates a copy of the entries because the loop body adds values to the same
            // container.
            foreach (var paramAndVal in new List<ConfigurationParameterAndValue>(_presetConfigurations.GetAllConfigurationsParameterAndValues()))
            {
                switch (paramAndVal.ConfigurationParameter)
                {
                    // Tag assignment entries: voltage channels take the selected topology value;
                    // current channels whose assignment differs from it get ChannelPartOfPUW set
                    // to false and keep their assignment. Channels without a tag selection entry
                    // are left unchanged.
                    case StandardConfiguration sc when sc.ParameterEnum == StandardConfigurationEnum.ChannelTagAssignment:
                        var ctaC = sc as ChannelConfiguration;
                        tagSelectionConfig.Channel = ctaC.Channel;
                        tagConfigConfig.Channel = ctaC.Channel;
                        if (_presetConfigurations.TryGetConfigurationValue(tagSelectionConfig, out byte tagSelection))
                        {
                            switch ((ChannelTypeEnum)tagSelection)
                            {
                                case ChannelTypeEnum.ChannelIsVoltage:
                                    _presetConfigurations.AddParamWithValue(paramAndVal.ConfigurationParameter, (byte)SelectedTopology);
                                    break;
                                case ChannelTypeEnum.ChannelIsCurrent:
                                    if (((FENROBEXValue<byte>)paramAndVal.ConfigurationValue).Value != (byte)SelectedTopology)
                                    {
                                        var puw = new ChannelConfiguration(StandardConfigurationEnum.ChannelPartOfPUW, FENROBEXType.BOOL, ctaC.Channel);
                                        _presetConfigurations.AddParamWithValue(puw, false);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;

                    // Channel name entries carry the channel's nominal value: current channels get
                    // the nominal current, voltage channels whose tag config IsTagIsVoltageDiff
                    // accepts get the nominal voltage unchanged, and other voltage channels get
                    // NormalizeVoltageNominal of it, so 400 becomes 230. A voltage channel with no
                    // tag config entry is left as it is.
                    case StandardConfiguration sc when sc.ParameterEnum == StandardConfigurationEnum.ChannelName:
                        {
                            var cnC = sc as ChannelConfiguration;
                            tagSelectionConfig.Channel = cnC.Channel;
                            tagConfigConfig.Channel = cnC.Channel;
                            if (_presetConfigurations.TryGetConfigurationValue(tagSelectionConfig, out byte tagSelectionVal))
                            {
                                switch ((ChannelTypeEnum)tagSelectionVal)
                                {
                                    case ChannelTypeEnum.ChannelIsVoltage:
                                        if (_presetConfigurations.TryGetConfigurationValue(tagConfigConfig, out byte tagConfigData))
                                        {
                                            TagConfigEnum tagConfig = (TagConfigEnum)tagConfigData;
                                            if (IsTagIsVoltageDiff(tagConfig))
                                            {
                                                _presetConfigurations.AddParamWithValue(paramAndVal.ConfigurationParameter, voltage);
                                            }
                                            else
                                            {
                                                _presetConfigurations.AddParamWithValue(paramAndVal.ConfigurationParameter, NormalizeVoltageNominal(voltage));
                                            }
                                        }
                                        break;
                                    case ChannelTypeEnum.ChannelIsCurrent:
                                        _presetConfigurations.AddParamWithValue(paramAndVal.ConfigurationParameter, current);
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        break;

                    default:
                        break;
                }
            }

            // Runs after all additions above, so entries written by this method also end with
            // timestamp 0.
            foreach (var paramAndVal in _presetConfigurations.GetAllConfigurationsParameterAndValues())
            {
                paramAndVal.Timestamp = 0;
            }

            // SettingsChanged is written, with the value false, only when some setter ran after
            // construction.
            if (_isDataChanged)
                _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.SettingsChanged, false);
        }

        /// <summary>
        /// Writes DeviceName only when ComponentName is not blank; otherwise the container keeps
        /// its earlier name and the caller is not told.
        /// </summary>
        public void SaveCompNameConfiguration()
        {
            if (ValidateName(ComponentName) == null)
            {
                _presetConfigurations.AddParamWithValue(StandardConfigurationEnum.DeviceName, ComponentName);
            }
        }

        #region private

        /// <summary>
        /// Loads each ratio the container holds through the setters, so a missing entry keeps the
        /// constructor default. Phase values come first and mirror into the neutral fields, then
        /// stored neutral values overwrite those copies; reversing the order would lose the stored
        /// neutral ratios.
        /// </summary>
        private void InitData()
        {
            if (_presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.PrimaryCTRatio, out double val))
            {
                PrimaryCTRatio = val.ToString();
            }

            if (_presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.SecondaryCTRatio, out val))
            {
                SecondaryCTRatio = val.ToString();
            }

            if (_presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.PrimaryPTRatio, out val))
            {
                PrimaryPTRatio = val.ToString();
            }

            if (_presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.SecondaryPTRatio, out val))
            {
                SecondaryPTRatio = val.ToString();
            }

            if (_presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.VRatio, out val))
            {
                VRatio = val.ToString();
            }

            if (_presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.IRatio, out val))
            {
                IRatio = val.ToString();
            }

            if (_presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.PrimaryCTRatioNeutral, out val))
            {
                PrimaryCTRatioNeutral = val.ToString();
            }

            if (_presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.SecondaryCTRatioNeutral, out val))
            {
                SecondaryCTRatioNeutral = val.ToString();
            }

            if (_presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.VRatioNeutral, out val))
            {
                VRatioNeutral = val.ToString();
            }

            if (_presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.IRatioNeutral, out val))
            {
                IRatioNeutral = val.ToString();
            }

            FindTopology();
            // Nominal voltage and current are read from channel name entries and fall back to 400
            // and 50 when no channel matches.
            VoltageNominal = FindVoltageNominal().ToString();
            CurrentNominal = FindCurentNominal().ToString();
            SelectedFrequencyNominal = GetFriquencyNominal();
        }

        /// <summary>
        /// Picks the initial topology: the first entry of a stored topology list, which also
        /// becomes the supported list; otherwise the value of the first tag assignment entry;
        /// otherwise ThreePhase. An empty stored list makes First throw, the exception is logged,
        /// and the topology stays at its default enum value with no supported list set.
        /// </summary>
        private void FindTopology()
        {
            try
            {
                if (_presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.ChannelNumberAndPQZConnectionValues, out ListValuesContainer<byte> topologies))
                {
                    List<TopologyEnum> toplogies = new List<TopologyEnum>();
                    foreach (var t in topologies)
                    {
                        var top = ((TopologyEnum)t);
                        toplogies.Add(top);
                    }
                    _toplogy = toplogies.First();
                    _supportedToplogies = toplogies;
                }
                else
                {
                    foreach (var paramAndVal in _presetConfigurations.GetAllConfigurationsParameterAndValues())
                    {
                        switch (paramAndVal.ConfigurationParameter)
                        {
                            case StandardConfiguration sc when sc.ParameterEnum == StandardConfigurationEnum.ChannelTagAssignment:
                                var topology = ((FENROBEXValue<byte>)paramAndVal.ConfigurationValue).Value;
                                _toplogy = (TopologyEnum)topology;
                                // Returning here stops at the first assignment and skips the
                                // ThreePhase default below.
                                return;
                            default:
                                break;
                        }
                    }
                    _toplogy =  TopologyEnum.ThreePhase;
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// Returns the value of the first channel name entry whose channel is tagged as voltage
        /// with a tag config that IsTagIsVoltageDiff accepts; other voltage channels are skipped,
        /// so a preset without such a channel yields 400.
        /// </summary>
        private double FindVoltageNominal()
        {
            var tagSelectionConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelTagSelection, FENROBEXType.UINT1, 1);
            var tagConfigConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelTagConfig, FENROBEXType.UINT1, 1);
            foreach (var paramAndVal in _presetConfigurations.GetAllConfigurationsParameterAndValues())
            {
                switch (paramAndVal.ConfigurationParameter)
                {
                    case ChannelConfiguration ccpc
                        when ccpc.ParameterEnum == StandardConfigurationEnum.ChannelName:
                        {
                            tagSelectionConfig.Channel = ccpc.Channel;
                            tagConfigConfig.Channel = ccpc.Channel;
                            if (_presetConfigurations.TryGetConfigurationValue(tagSelectionConfig, out byte tagSelectionData))
                            {
                                var tagSelection = (ChannelTypeEnum)tagSelectionData;
                                if (tagSelection == ChannelTypeEnum.ChannelIsVoltage &&
                                    _presetConfigurations.TryGetConfigurationValue(
                                        tagConfigConfig, out byte tagConfigData))
                                {
                                    TagConfigEnum tagConfig = (TagConfigEnum)tagConfigData;
                                    if (IsTagIsVoltageDiff(tagConfig))
                                    {
                                        return ((FENROBEXValue<double>)paramAndVal.ConfigurationValue).Value;
                                    }
                                }
                            }
                            break;
                        }
                }
            }
            return 400;
        }

        /// <summary>
        /// Returns the value of the first channel name entry whose channel is tagged as current, or
        /// 50 when there is none.
        /// </summary>
        private double FindCurentNominal()
        {
            var tagSelectionConfig = new ChannelConfiguration(StandardConfigurationEnum.ChannelTagSelection, FENROBEXType.UINT1, 1);
            foreach (var paramAndVal in _presetConfigurations.GetAllConfigurationsParameterAndValues())
            {
                switch (paramAndVal.ConfigurationParameter)
                {
                    case ChannelConfiguration ccpc
                        when ccpc.ParameterEnum == StandardConfigurationEnum.ChannelName:
                        {
                            tagSelectionConfig.Channel = ccpc.Channel;
                            if (_presetConfigurations.TryGetConfigurationValue(
                                    tagSelectionConfig, out byte tagSelectionData))
                            {
                                var tagSelection = (ChannelTypeEnum)tagSelectionData;
                                if (tagSelection == ChannelTypeEnum.ChannelIsCurrent)
                                {
                                    return ((FENROBEXValue<double>)paramAndVal.ConfigurationValue).Value;
                                }
                            }
                            break;
                        }
                }
            }
            return 50;
        }

        /// <summary>
        /// Maps the stored nominal frequency to a band: up to 55 is 50 Hz, above 55 up to 100 is 60
        /// Hz, anything higher is 400 Hz; for example 60 gives HZ_60. No stored value gives HZ_50.
        /// The values SavePresetConfigurations writes, 50, 60 and 400, each map back to their own
        /// option.
        /// </summary>
        private FrequencyTypeEnum GetFriquencyNominal()
        {
            FrequencyTypeEnum freqType;
            if (_presetConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, out double val))
            {
                if (val <= 55)
                {
                    freqType = FrequencyTypeEnum.HZ_50;
                }
                else if (val <= 100)
                {
                    freqType = FrequencyTypeEnum.HZ_60;
                }
                else
                {
                    freqType = FrequencyTypeEnum.HZ_400;
                }
            }
            else
            {
                freqType = FrequencyTypeEnum.HZ_50;
            }

            return freqType;
        }

        /// <summary>
        /// True for the three tag configs VL1L2, VL1L2L3 and VL1L2L3N; these keep the nominal
        /// voltage as entered when saving and are the only voltage channels FindVoltageNominal
        /// reads from.
        /// </summary>
        private bool IsTagIsVoltageDiff(TagConfigEnum tag)
        {
            if (tag == TagConfigEnum.VL1L2 ||
                tag == TagConfigEnum.VL1L2L3 ||
                tag == TagConfigEnum.VL1L2L3N)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Exact matches use the fixed table before the division: 400 gives 230 where 400 / √3
        /// would give about 230.9. Other values are divided by √3, so 690 gives about 398.4;
        /// because the checks use exact equality, 400.0001 falls through to the division.
        /// </summary>
        private double NormalizeVoltageNominal(double voltageNominal)
        {
            if (voltageNominal == 400.0) { return 230.0; }
            if (voltageNominal == 110.0) { return 57.0; }
            if (voltageNominal == 190.0) { return 110.0; }
            if (voltageNominal == 22000.0) { return 14000.0; }
            return voltageNominal / SQRT_3;
        }

        #endregion private

        #region IDataErrorInfo
        /// <summary>
        /// No object-level error; all errors are per property through the indexer, which forwards
        /// to GetValidationError.
        /// </summary>
        string IDataErrorInfo.Error => null;
        string IDataErrorInfo.this[string propertyName] => GetValidationError(propertyName);

        /// <summary>
        /// Returns false at the first listed property that has an error, so neutral fields only
        /// count while ChangeNeutralSettings is true.
        /// </summary>
        public bool IsValid()
        {
            foreach (string property in ValidatedProperties)
            {
                if (GetValidationError(property) != null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns a translated message or null. A secondary ratio must also not exceed its
        /// primary: primary 50 with secondary 60 fails, while equal values pass. That comparison
        /// runs only when both values are valid numbers, so an invalid primary is reported on the
        /// primary alone.
        /// </summary>
        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string error = null;
            switch (propertyName)
            {
                case "PrimaryCTRatio":
                    error = ValidateNumberEmptyOrZero(PrimaryCTRatio, out double _);
                    break;
                case "SecondaryCTRatio":
                    error = ValidateNumberEmptyOrZero(SecondaryCTRatio, out double secondaryCT);
                    if ((error == null) &&
                        (ValidateNumberEmptyOrZero(PrimaryCTRatio, out double primaryCT) == null) &&
                        (secondaryCT > primaryCT))
                    {
                        error = TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_QuerySettings_ErrorMessage_CT_PRM_ShouldBeGreateThanSec", "Primary CT should be greater than secondary");
                    }
                    break;
                case "PrimaryPTRatio":
                    error = ValidateNumberEmptyOrZero(PrimaryPTRatio, out double _);
                    break;
                case "SecondaryPTRatio":
                    error = ValidateNumberEmptyOrZero(SecondaryPTRatio, out double secondaryPT);
                    if ((error == null) &&
                        (ValidateNumberEmptyOrZero(PrimaryPTRatio, out double primaryPT) == null) &&
                        (secondaryPT > primaryPT))
                    {
                        error = TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_QuerySettings_ErrorMessage_PT_PRM_ShouldBeGreateThanSec", "Primary PT should be greater than secondary");
                    }
                    break;
                case "VoltageNominal":
                    error = ValidateNumberEmptyOrZero(VoltageNominal, out double _);
                    break;
                case "CurrentNominal":
                    error = ValidateNumberEmptyOrZero(CurrentNominal, out double _);
                    break;
                case "VRatio":
                    error = ValidateNumberEmptyOrZero(VRatio, out double _);
                    break;
                case "IRatio":
                    error = ValidateNumberEmptyOrZero(IRatio, out double _);
                    break;
                // Neutral values are checked only while they are edited separately; otherwise they
                // mirror the phase values and report no error.
                case "PrimaryCTRatioNeutral":
                    if (_changeNeutralSettings)
                        error = ValidateNumberEmptyOrZero(PrimaryCTRatioNeutral, out double _);
                    break;
                case "SecondaryCTRatioNeutral":
                    if (_changeNeutralSettings)
                    {
                        error = ValidateNumberEmptyOrZero(SecondaryCTRatioNeutral, out double secondaryCTNeutral);
                        if ((error == null) &&
                            (ValidateNumberEmptyOrZero(PrimaryCTRatioNeutral, out double primaryCTNeutral) == null) &&
                            (secondaryCTNeutral > primaryCTNeutral))
                        {
                            error = TranslationManager.Instance.TranslateOrSetDefault(
                                "Inf_QuerySettings_ErrorMessage_CT_PRM_ShouldBeGreateThanSec", "Primary CT should be greater than secondary");
                        }
                    }
                    break;
                case "VRatioNeutral":
                    if (_changeNeutralSettings)
                        error = ValidateNumberEmptyOrZero(VRatioNeutral, out double _);
                    break;
                case "IRatioNeutral":
                    if (_changeNeutralSettings)
                        error = ValidateNumberEmptyOrZero(IRatioNeutral, out double _);
                    break;
                case "ComponentName":
                    error = ValidateName(ComponentName);
                    break;
            }
            return error;
        }

        /// <summary>
        /// Blank means null, empty or whitespace only, as IsStringMissing decides.
        /// </summary>
        private string ValidateName(string name)
        {
            string error = null;
            if (IsStringMissing(name))
            {
                error = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeEmpty", "Value can't be empty");
            }
            return error;
        }

        /// <summary>
        /// Trim removes white space, so a value of only spaces counts as missing.
        /// </summary>
        private static bool IsStringMissing(string value)
        {
            return (string.IsNullOrEmpty(value) || value.Trim() == string.Empty);
        }

        /// <summary>
        /// Checks in order for empty, unparseable, zero and negative, and returns the first
        /// matching message; valueDouble is 0 when the text is blank or does not parse, and callers
        /// use it only when no error was returned. Parsing uses the current culture, as the
        /// ToString calls in the setters' callers do.
        /// </summary>
        private string ValidateNumberEmptyOrZero(string value, out double valueDouble)
        {
            string error = null;
            valueDouble = 0;
            if (IsStringMissing(value))
            {
                error = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeEmpty", "Value can't be empty");
            }
            else if (!double.TryParse(value, out valueDouble))
            {
                error = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_InvalidValue", "Invalid value");
            }
            else if (valueDouble == 0)
            {
                error = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeZero", "Value can't be zero");
            }
            else if (valueDouble < 0)
            {
                error = TranslationManager.Instance.TranslateOrSetDefault("Common_ValueValidationErrorMsg_ValueCanNotBeNegative", "Value can't be negative");
            }
            return error;
        }

        #endregion IDataErrorInfo
    }
}

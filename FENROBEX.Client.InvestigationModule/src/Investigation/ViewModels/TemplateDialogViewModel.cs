/*
 * Builds a parameters template from the investigation view data source and saves it through
 * ParametersTemplatesManager. The constructor sets defaults. Choosing a TemplateType refills
 * AvailableTemplates. SaveTemplateCommand runs SaveTemplate until a save succeeds, and after that
 * it closes the dialog. SaveTemplate creates a template for the chosen type, copies the data
 * source and the selected events into it, and then saves it in one of three ways: to a browsed
 * file, by type, or once per tag parsed from TagsRange. VisualState is shared by the tag
 * validation, the browse command and the save path, and the save command's can-execute check reads
 * it, so a CriticalError from any of them disables saving.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Template;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo so that a binding on TagsRange reaches the indexer, which runs the
    /// tag-range validation.
    /// </summary>
    public class TemplateDialogViewModel : VisualStateViewModel, ICloseViewModel, IDataErrorInfo
    {
        #region private members

        /// <summary>
        /// Converted into the template at save time by
        /// CommonInvestigationUtils.ConvertInvestigationViewDataSourceToTemplate.
        /// </summary>
        private InvestigationViewDataSource _viewDataSource;
        private string _name;
        private ParametersTemplateType _templateType;
        private IDialogController _dController;
        /// <summary>
        /// The browse command sets this together with _isTemplateBrowsed, but only after the file
        /// validates. The TemplateName setter clears both, so SaveTemplate overwrites the browsed
        /// file only while the name still comes from that file.
        /// </summary>
        private string _investigationTemplatePath;
        private bool _isTemplateBrowsed;
        private bool _enableUsingTags;
        #endregion

        #region C'tor

        public TemplateDialogViewModel(InvestigationViewDataSource viewDataSource)
        {
            this._viewDataSource = viewDataSource;
            AvailableTemplates = new System.Collections.ObjectModel.ObservableCollection<string>();
            // Must run before TemplateType is assigned, because the TemplateType setter calls
            // OnSwitchTemplate, which uses SaveTemplateCommand (and AvailableTemplates, created
            // just above); otherwise a NullReferenceException would be thrown.
            InitCommands();
            TemplateType = ParametersTemplateType.EventTemplate;
            Topology = TemplateTopologyEnum.ALL;
            InvestigationEvents = GetInvestigationEvents();
            VisualState = WizardVisualState.None;
            SelectedEvent = EventClass.Unknown;
            UnitType = SupportedFileFormatType.Mcm;
            CloseButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");
            // Used only by the browse command to show the file picker.
            _dController = ServiceLocator.Current.GetInstance<IDialogController>();
        }
        #endregion

        #region private methods
        private void InitCommands()
        {
            // The save command does two jobs: once VisualState is TemplateSavedSuccessfully,
            // executing it raises RequestClose instead of saving a second time.
            SaveTemplateCommand = new DelegateCommand(() =>
            {
                if (VisualState == WizardVisualState.TemplateSavedSuccessfully)
                {
                    if (RequestClose != null)
                    {
                        RequestClose(this, EventArgs.Empty);
                    }
                }
                else
                {
                    SaveTemplate();
                }
            }, () =>
            {
                // Any critical error disables saving. Apart from that, only StatisticTemplate
                // needs a non-empty name, and every other type can always be saved.
                if (VisualState == WizardVisualState.CriticalError)
                {
                    return false;
                }
                switch (TemplateType)
                {
                    case ParametersTemplateType.StatisticTemplate:
                        return !string.IsNullOrEmpty(TemplateName);
                    case ParametersTemplateType.EventTemplate:
                        return true;
                    case ParametersTemplateType.GraphTemplate:
                        break;
                    default:
                        break;
                }
                return true;

            });
            CancelCloseCommand = new DelegateCommand(Cancel);

            BrowseForInvestigationTemplateFile = new DelegateCommand(() =>
            {
                try
                {
                    var fileName = _dController.SelectFile(new System.Collections.Generic.List<string> { "xml" }, "Files");

                    // A null or empty result, such as a cancelled picker, leaves all state
                    // untouched.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // The file is always validated as a StatisticTemplate, whatever
                        // TemplateType is currently chosen.
                        switch (Data.ParametersTemplatesManager.Instance.ValidateTemplate(fileName, ParametersTemplateType.StatisticTemplate))
                        {
                            case VaildateTemplateResult.OK:
                                // Writes the backing field instead of going through the
                                // TemplateName setter, because the setter would clear
                                // _isTemplateBrowsed and the path. That is also why the property
                                // change and the can-execute refresh are raised here by hand.
                                _name = System.IO.Path.GetFileNameWithoutExtension(fileName);
                                SaveTemplateCommand.RaiseCanExecuteChanged();
                                RaisePropertyChanged("TemplateName");
                                _isTemplateBrowsed = true;
                                _investigationTemplatePath = fileName;
                                VisualState = WizardVisualState.None;
                                break;
                            case VaildateTemplateResult.InvalidTemplateType:
                                VisualState = WizardVisualState.CriticalError;
                                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Template_NotinvestigationTemplateType_Msg", "Currently selected template is not of type Investigation");
                                break;
                            case VaildateTemplateResult.FailedToRead:
                                VisualState = WizardVisualState.CriticalError;
                                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Template_FailedToReadInvestigationTemplateCorrectly_Msg", "Failed to load template");
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged; VisualState and the message stay as they were.
                    UILoggerUtils.LogException(ex);
                }
            });
        }

        #endregion

        #region Event template properties
        public EventClass SelectedEvent
        {
            get;
            set;
        }
        public IEnumerable<ValueAndDescription> EventTemplateEvents
        {
            get
            {
                // Builds a new list on every read, ordered by GetBasePQEvents.
                return EnumHelper.GetValuesAndDescriptions(GetBasePQEvents());
            }
        }
        private static List<EventClass> GetBasePQEvents()
        {
            var events = new List<EventClass>
            {
                EventClass.Unknown,
                EventClass.VoltageDip,
                EventClass.VoltageSwell,
                EventClass.VoltageInterruption,
                EventClass.VoltageTransient,
                EventClass.Rapid_Voltage_Change,
                EventClass.FrequencyDeviation,
                EventClass.VoltageUnbalance,
                EventClass.Flicker,
                EventClass.VoltageHarmonics,
                EventClass.CurrentHarmonics,
                EventClass.OverCurrent,
                EventClass.CurrentUnbalance,
                EventClass.InrushCurrent,
                EventClass.CurrentTransient,
                EventClass.WaveshapeFault,
                EventClass.LowPowerFactor,
                EventClass.ActivePowerLimit,
                EventClass.ReactivePowerLimit,
                EventClass.ApparentPowerLimit,
                EventClass.DemandLimit,
                EventClass.EnergyLimit,
                EventClass.Custom,
                EventClass.DigitalInputChange,
                EventClass.DigitalOutputChange,
                EventClass.AnalogInputHigh,
                EventClass.AnalogInputLow,
                EventClass.RelayChange,
                EventClass.PulseCounter,
                EventClass.IOCommunicationLoss,
                EventClass.SystemEvent
            };
            // Sorts the events alphabetically by their enum description text, so the lists in the
            // UI are ordered by name rather than by enum value.
            events.Sort((emp1, emp2) => EnumHelper.Description(emp1).CompareTo(EnumHelper.Description(emp2)));
            return events;
        }
        public List<SelectedEventViewModel> InvestigationEvents
        {
            get;
            set;
        }
        private List<SelectedEventViewModel> GetInvestigationEvents()
        {
            var events = GetBasePQEvents();
            var result = new List<SelectedEventViewModel>();
            foreach (var item in events)
            {
                result.Add(new SelectedEventViewModel(item));
            }
            // Sorted again, this time by the view model's DisplayName.
            result.Sort((emp1, emp2) => ((BaseNamedViewModel)emp1).DisplayName.CompareTo(((BaseNamedViewModel)emp2).DisplayName));
            return result;
        }

        public byte UserTag { get; set; }
        public IEnumerable<byte> UserTags
        {
            get
            {
                var result = new List<byte>();
                // Builds 1 to 255. Zero is left out because ConvertStringToTagValue rejects it and
                // SaveTemplate uses 0 for an untagged template. The counter is an int because a
                // byte counter tested with i <= 255 would wrap around and never stop.
                for (int i = 1; i <= 255; i++)
                {
                    result.Add((byte)i);
                }
                return result;
            }
        }

        #region Tags range



        public string TagsRange
        {
            get;
            set;
        }
        public bool EnableUserTag
        {
            get
            {
                return _enableUsingTags;
            }
            set
            {
                _enableUsingTags = value;
                // Raising TagsRange makes the binding ask the IDataErrorInfo indexer again, so
                // switching tags on or off re-validates the range at once.
                RaisePropertyChanged("TagsRange");
                SaveTemplateCommand.RaiseCanExecuteChanged();
            }
        }

        #endregion
        #endregion

        public ParametersTemplateType TemplateType
        {
            get
            {
                return _templateType;
            }
            set
            {
                _templateType = value;
                OnSwitchTemplate();
            }
        }

        private void OnSwitchTemplate()
        {
            AvailableTemplates.Clear();
            switch (_templateType)
            {
                case ParametersTemplateType.GraphTemplate:
                    {
                        // Choosing GraphTemplate throws from the setter. TemplateTypes does not
                        // offer it.
                        throw new NotSupportedException();
                    }
                case ParametersTemplateType.StatisticTemplate:
                    {
                        // Only statistic templates list their existing names. Every other type
                        // leaves AvailableTemplates empty.
                        foreach (var tn in GetTemplatesNames())
                        {
                            AvailableTemplates.Add(tn);
                        }

                        break;
                    }
                case ParametersTemplateType.EventTemplate:
                default:
                    {
                        break;
                    }
            }
            SaveTemplateCommand.RaiseCanExecuteChanged();
        }

        private IEnumerable<string> GetTemplatesNames()
        {
            return Data.ParametersTemplatesManager.Instance.GetTemplateNames(_templateType);
        }

        public IEnumerable<ValueAndDescription> TemplateTypes
        {
            get
            {
                // The three types shown in the dialog; GraphTemplate is not among them.
                return EnumHelper.GetValuesAndDescriptions(new List<ParametersTemplateType> { ParametersTemplateType.EventTemplate, ParametersTemplateType.FileExtentions, ParametersTemplateType.StatisticTemplate });
            }
        }

        public string TemplateName
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // Typing a name drops the link to the browsed file, so SaveTemplate saves by type
                // from then on.
                _isTemplateBrowsed = false;
                _investigationTemplatePath = string.Empty;
                SaveTemplateCommand.RaiseCanExecuteChanged();
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<string> AvailableTemplates
        {
            get; set;
        }

        public DelegateCommand SaveTemplateCommand
        {
            get;
            set;
        }
        public string CloseButtonCaption
        {
            get;
            set;
        }

        public DelegateCommand CancelCloseCommand
        {
            get;
            set;
        }
        public DelegateCommand BrowseForInvestigationTemplateFile
        {
            get;
            set;
        }

        public bool ShowCancelButton
        {
            get
            {
                // False after a successful save. SaveTemplate raises its change notification by
                // hand because the value comes from VisualState.
                return (VisualState != WizardVisualState.TemplateSavedSuccessfully);
            }
        }
        #region File type


        public TemplateTopologyEnum Topology
        {
            get; set;
        }

        public IEnumerable<ValueAndDescription> Topologies
        {
            get
            {
                var values = EnumHelper.GetValues<TemplateTopologyEnum>();
                // Copies every enum value and then removes DEFAULT and ALL. DEFAULT is never
                // offered, and ALL is put back at index 0 after the sort so it always comes first.
                HashSet<TemplateTopologyEnum> valuesWithoutAllAndAnyMaps = new HashSet<TemplateTopologyEnum>(values)
                {
                };
                valuesWithoutAllAndAnyMaps.Remove(TemplateTopologyEnum.DEFAULT);
                valuesWithoutAllAndAnyMaps.Remove(TemplateTopologyEnum.ALL);

                List<ValueAndDescription> result = EnumHelper.GetValuesAndDescriptions(valuesWithoutAllAndAnyMaps).OrderBy(t => t.Description).ToList();

                ValueAndDescription vad = new ValueAndDescription()
                {
                    Value = TemplateTopologyEnum.ALL,
                    Description = EnumHelper.Description(TemplateTopologyEnum.ALL)
                };
                result.Insert(0, vad);
                return result;
            }
        }
        public SupportedFileFormatType UnitType
        {
            get; set;
        }
        public IEnumerable<ValueAndDescription> UnitTypes
        {
            get
            {
                return EnumHelper.GetValuesAndDescriptions(new HashSet<SupportedFileFormatType>() { SupportedFileFormatType.Mcm, SupportedFileFormatType.CSV, SupportedFileFormatType.Txt });
            }
        }
        #endregion

        #region Events
        public event EventHandler RequestClose;

        public bool CanClose
        {
            get { return true; }
        }

        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                // Only TagsRange is validated. The save command is refreshed here because the
                // validation may change VisualState, which its can-execute check reads.
                if (columnName == "TagsRange")
                {
                    var result = ValidateTagRange();
                    SaveTemplateCommand.RaiseCanExecuteChanged();
                    return result;
                }
                return null;
            }
        }

        #region Tags range
        private string ValidateTagRange()
        {
            try
            {
                HashSet<byte> range;
                // While tags are disabled, the range is not checked and any error state is
                // cleared.
                if (!EnableUserTag)
                {
                    VisualState = WizardVisualState.None;
                    NotificationMessage = string.Empty;
                    return null;
                }
                string errorMessage;
                if (TryParseRange(TagsRange, out range, out errorMessage))
                {
                    VisualState = WizardVisualState.None;
                    NotificationMessage = string.Empty;
                    return null;
                }
                else
                {
                    // The CriticalError state disables SaveTemplateCommand until the range parses.
                    VisualState = WizardVisualState.CriticalError;
                    NotificationMessage = errorMessage;
                    return errorMessage;

                }
            }
            catch (Exception ex)
            {
                // An unexpected exception is shown as the validation error, and VisualState is
                // left unchanged.
                return ex.Message;
            }
        }
        /// <summary>
        /// Parses comma-separated single tags or dash ranges into a set. For example, "1-3,7,2"
        /// gives {1,2,3,7}, because duplicates merge in the HashSet. An empty or blank string is
        /// rejected with a message.
        /// </summary>
        private bool TryParseRange(string range, out HashSet<byte> tags, out string errorMessage)
        {
            tags = new HashSet<byte>();
            errorMessage = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(range) || range.Trim() == string.Empty)
                {
                    errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_TemplateTagsRange_RangeIsEmpty", "Range is empty");
                    return false;
                }

                var splitedByComma = range.Split(',');
                foreach (var item in splitedByComma)
                {
                    var res = ConvertStringToTagsRange(item, out errorMessage);
                    // A null errorMessage means the piece parsed. Any failure stops the whole
                    // parse, and tags may then hold only part of the range.
                    if (errorMessage != null)
                    {
                        return false;
                    }

                    // The counter is an int so that a range ending at 255 stops correctly; the
                    // value always fits the byte cast because each end is between 1 and 255.
                    for (int i = res.Item1; i <= res.Item2; i++)
                    {
                        tags.Add((byte)i);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return false;
            }
        }
        private Tuple<int, int> ConvertStringToTagsRange(string rangeStr, out string errorMessage)
        {
            errorMessage = null;
            // "4" gives (4,4) and "2-5" gives (2,5). An empty piece, such as the one from "1,,2",
            // or a leading dash fails the number parse.
            var dashSeparatedRange = rangeStr.Split('-');
            int res1 = ConvertStringToTagValue(dashSeparatedRange[0], out errorMessage);
            if (errorMessage != null)
            {
                return null;
            }

            if (dashSeparatedRange.Length == 1)
            {
                return new Tuple<int, int>(res1, res1);
            }
            int res2 = ConvertStringToTagValue(dashSeparatedRange[1], out errorMessage);
            if (errorMessage != null)
            {
                return null;
            }
            // A reversed range such as "5-2" is an error, and the offending text is added to the
            // message.
            if (res1 > res2)
            {
                errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_TemplateTagsRange_InvalidRange", "Range is invalid") + " " + rangeStr;
                return null;
            }

            return new Tuple<int, int>(res1, res2);
        }
        private int ConvertStringToTagValue(string numStr, out string errorMessage)
        {
            errorMessage = null;
            byte outNum;
            // Rejects text that is not a number from 0 to 255. For example, "300" and "-1" both
            // fail.
            if (!byte.TryParse(numStr, out outNum))
            {
                errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_TemplateTagsRange_InvalidTagValue", "Tag value  should be number in range 1-255");
                return 0;
            }

            // Zero parses as a byte but is rejected, which keeps tags between 1 and 255.
            if (outNum == 0)
            {
                errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_TemplateTagsRange_InvalidTagValue", "Tag value  should be in range 1-255");
                return 0;
            }

            return outNum;

        }
        #endregion
        public void Cancel()
        {
            Close();
        }

        private void Close()
        {
            if (RequestClose != null)
                RequestClose(this, EventArgs.Empty);

        }
        #endregion

        /// <summary>
        /// async void, so every failure must be handled inside. The catch below logs the exception
        /// and shows it as a critical error, including an exception that the background save
        /// rethrows.
        /// </summary>
        private async void SaveTemplate()
        {
            try
            {
                var template = CreateTemplate();
                // Stays null when no event is selected, and is passed to the converter as null.
                List<EventClass> eventsToGet = null;
                foreach (var item in InvestigationEvents)
                {
                    if (item.IsSelected)
                    {
                        if (eventsToGet == null)
                        {
                            eventsToGet = new List<EventClass>();
                        }
                        eventsToGet.Add(item.Value);
                    }
                }
                CommonInvestigationUtils.ConvertInvestigationViewDataSourceToTemplate(template, _viewDataSource, Topology, eventsToGet);
                // The order of the checks matters. A browsed file wins over everything else; after
                // that, non-event types are saved by type, and only event templates get the tag
                // handling.
                if (_isTemplateBrowsed)
                {
                    Data.ParametersTemplatesManager.Instance.SaveTemplate(template, _investigationTemplatePath);
                }
                else if (template.TemplateType != ParametersTemplateType.EventTemplate)
                {
                    Data.ParametersTemplatesManager.Instance.SaveTemplate(template, TemplateType);
                }
                else
                {
                    var eventTemplate = template as EventParametersTemplate;
                    if (EnableUserTag)
                    {
                        string errorMessage;
                        HashSet<byte> userTags;
                        if (TryParseRange(TagsRange, out userTags, out errorMessage))
                        {
                            //cloming family of templates based on existing template (this one).
                            await Task.Run(() =>
                            {
                                try
                                {
                                    foreach (var tag in userTags)
                                    {
                                        eventTemplate.UserTag = tag;
                                        Data.ParametersTemplatesManager.Instance.SaveTemplate(template, TemplateType);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    UILoggerUtils.LogException(ex);
                                    // Rethrown so the await passes the failure to the outer catch,
                                    // which shows the critical error.
                                    throw;
                                }
                            });

                        }
                    }
                    else
                    {
                        // 0 marks an event template with no user tag.
                        eventTemplate.UserTag = 0;
                        Data.ParametersTemplatesManager.Instance.SaveTemplate(template, TemplateType);
                    }
                }
                // Success switches the caption to Close, hides Cancel and raises RequestClose
                // straight away.
                VisualState = WizardVisualState.TemplateSavedSuccessfully;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SaveTemplate_TemplateSuccessfullySaved", "Template is successfully saved");
                CloseButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                RaisePropertyChanged("CloseButtonCaption");
                RaisePropertyChanged("ShowCancelButton");
                Close();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                VisualState = WizardVisualState.CriticalError;
                NotificationMessage = ex.Message;
            }
        }

        private TemplateBase CreateTemplate()
        {
            // Maps the chosen type to its concrete template. GraphTemplate and unknown values
            // throw, and SaveTemplate's catch turns that into a critical error message.
            switch (TemplateType)
            {
                case ParametersTemplateType.EventTemplate:
                    return new EventParametersTemplate(SelectedEvent);
                case ParametersTemplateType.FileExtentions:
                    return new FileExtentionParametersTemplate(UnitType);
                case ParametersTemplateType.GraphTemplate:
                    throw new NotSupportedException();
                case ParametersTemplateType.StatisticTemplate:
                    return new InvestigationTemplate(TemplateName);
                default:
                    throw new NotImplementedException();
            }
        }
    }
}

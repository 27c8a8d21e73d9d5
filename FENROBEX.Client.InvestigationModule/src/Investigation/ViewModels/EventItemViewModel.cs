/*
 * Turns one event record into a display row for an investigation events chart. The constructor
 * resolves dialog controllers through the service locator, creates the commands and collections,
 * and then calls InitData. InitData converts the raw event into formatted strings, display flags
 * and an attachment list. Later user actions go out in two ways: some are published through the
 * event aggregator, and masking goes through the investigation dialog controller, which then
 * reruns the parent view's query. Parent is assigned only after InitData returns, so InitData must
 * not depend on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Template;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.PQZxml;
using TelroLor;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings.Enums;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// Most properties are filled once during construction and have private setters with no change
    /// notification; only ShowDetails, IsVisible, MarkEventRow, EventActionButtonContent, IsMasked
    /// and ComponentName raise PropertyChanged.
    /// </summary>
    public class EventItemViewModel : NotificationObject, ITimeOrderViewModel
    {
        #region members
        private bool _isVisible;
        private bool _showDetails;
        private bool _markEventRow;
        private string _eventActionButtonContent;
        private Guid _parentViewID;
        private IDialogController _dialogController;
        /// <summary>
        /// Maps an attachment's file name, as shown in Attachments, to the full path taken from the
        /// event. A repeated file name makes Add throw inside InitData's swallowing catch, so the
        /// map keeps the first path for that name.
        /// </summary>
        private Dictionary<string, string> fileNameToFilePathMap;
        private bool _isMasked;
        public readonly IEventAggregator EventAggregator;
        private IInvestigationDialogController _invController;
        #endregion

        /// <summary>
        /// Backslashes make the colon and dot literal, so 1 minute 2.5 seconds formats as
        /// 01:02.500000.
        /// </summary>
        readonly string EVENT_DURATION_FORMAT = @"mm\:ss\.ffffff";
        /// <summary>
        /// Used when the minutes are written separately as a whole number, because the mm specifier
        /// alone cannot go past 59.
        /// </summary>
        readonly string EVENT_DURATION_SECONDS_PART_FORMAT = @"\:ss\.ffffff";

        #region Constructor

        /// <summary>
        /// eventDataSource must be non-null, since its Event is dereferenced both in InitData and
        /// directly below.
        /// </summary>
        public EventItemViewModel(Guid parentViewID, EventDataSource eventDataSource, string ownerName, string eventActionButtonContent, IEventAggregator eventAggregator, Dictionary<int, string> channelNumToNameMap,
            Dictionary<uint, string> feederToNameMap, EventsChartViewModel parent, bool isVisible = true, bool showDetailes = false)
        {
            // ServiceLocator.Current must be configured before any row is built, or these lookups
            // fail.
            var serviceLocator = ServiceLocator.Current;
            _dialogController = serviceLocator.GetInstance<IDialogController>();
            _invController = serviceLocator.GetInstance<IInvestigationDialogController>();
            _parentViewID = parentViewID;
            EventDataSource = eventDataSource;
            _isVisible = isVisible;
            _eventActionButtonContent = eventActionButtonContent;
            EventAggregator = eventAggregator;
            _showDetails = showDetailes;
            EventActionButtonCommand = new DelegateCommand(EventActionButtonCommandHandler);
            Attachments = new RangeObservableCollection<string>();
            fileNameToFilePathMap = new Dictionary<string, string>();
            OpenAttachmentCommand = new DelegateCommand<string>(OpenAttachmentCommandHandler);

            // Must run after Attachments and fileNameToFilePathMap are created, because InitData
            // adds to both.
            InitData(ownerName, channelNumToNameMap, feederToNameMap);
            // Assigns the field directly rather than the IsMasked property, so building a row
            // never sends a mask request.
            _isMasked = eventDataSource.Event.IsMask;
            Parent = parent;
        }

        #endregion

        #region Properties

        public EventsChartViewModel Parent { get; set; }

        public DelegateCommand EventActionButtonCommand { get; private set; }

        public DelegateCommand<string> OpenAttachmentCommand { get; private set; }

        /// <summary>
        /// Later steps can overwrite earlier ones. Name begins as the class description and may
        /// then be replaced by an action description, by plain AdditionalData, and last by the PQ
        /// Description. Message can likewise be replaced by PQ AdditionalData that is not XML.
        /// </summary>
        private void InitData(string ownerName, Dictionary<int, string> channelNumToNameMap, Dictionary<uint, string> feederToNameMap)
        {
            // Turns false when the start or end time is a sentinel value, and then
            // IsDisplayOpenEventInNewView is left false.
            bool isValidTime = true;
            ID = EventDataSource.Event.SystemIndex;
            Name = ((EventClass) EventDataSource.Event.Class).Description();
            Type = ((EventClass) EventDataSource.Event.Class).Description();
            Severity = Convert.ToInt32(EventDataSource.Event.Severity);
            StartTimePQZ = EventDataSource.Event.StartTime;
            EndTimePQZ = EventDataSource.Event.EndTime;

            string dtFormat = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.OnlyDateWithOffset, true);

            // A MinValue start time is treated as unknown and shown as an empty string.
            if (EventDataSource.Event.StartTime.Equals(PQZDateTime.MinValue))
            {
                StartTime = string.Empty;
                isValidTime = false;
            }
            else
            {
                var startTimeInLocalTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(EventDataSource.Event.StartTime);
                StartTime = startTimeInLocalTime.ToString(dtFormat);
            }

            // A MaxValue end time is shown as empty and invalidates the time range. A MinValue end
            // time is also shown as empty, but leaves isValidTime true.
            if (EventDataSource.Event.EndTime.Equals(PQZDateTime.MaxValue))
            {
                EndTime = string.Empty;
                isValidTime = false;
            }
            else
            {
                var endTimeTimeInLocalTime = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(EventDataSource.Event.EndTime);
                EndTime = EventDataSource.Event.EndTime.Equals(PQZDateTime.MinValue) == true ? string.Empty : endTimeTimeInLocalTime.ToString(dtFormat);
            }

            // A zero duration is blank. Longer than one hour, the whole minutes are written as a
            // prefix: 1 h 5 min 3.25 s gives TotalMinutes 65.05, which is cut to 65 and shown as
            // 65:03.250000.
            if (EventDataSource.Event.Duration.Equals(PQZTimeSpan.Zero))
                Duration = string.Empty;
            else 
                if (EventDataSource.Event.Duration > PQZTimeSpan.FromHours(1))
                    Duration = ((int)EventDataSource.Event.Duration.TotalMinutes) + EventDataSource.Event.Duration.TimeSpanDateTimeFormat.ToString(EVENT_DURATION_SECONDS_PART_FORMAT);
            else
                Duration = EventDataSource.Event.Duration.TimeSpanDateTimeFormat.ToString(EVENT_DURATION_FORMAT);

            GeneratedByEnum generatedBy;
            // Enum.TryParse is case-sensitive here and also accepts numeric text. Any unparsed
            // value is shown as the raw GeneratedBy string.
            if (Enum.TryParse(EventDataSource.Event.GeneratedBy, out generatedBy))
            {
                EventSource = generatedBy.Description();
            }
            else
            {
                EventSource = EventDataSource.Event.GeneratedBy;
            }

            // Raises ComponentName's change notification during construction, before any binding
            // can be listening.
            SetOwnerName(ownerName);

            ConfigurationParameterAndValueContainer componentsAdditionalDataContainer;
            if (EventDataSource.Event.TryConvertMessageToConfigurations(out componentsAdditionalDataContainer))
            {
                Message = AttributeHelper.GetTranslatedCompositeMessage(EventDataSource.Event.Class, componentsAdditionalDataContainer);
                ListValuesContainer<string> actionsDescription;
                // Only Action events use EvtFullDescription. Its first entry must split on % into
                // exactly two parts: X%Y sets Type and Name to X and Message to Y, while A%B%C is
                // ignored.
                if ((EventClass) EventDataSource.Event.Class ==  EventClass.Action && componentsAdditionalDataContainer.TryGetConfigurationValue(StandardConfigurationEnum.EvtFullDescription, out actionsDescription))
                {
                    List<string> actionsDescriptionList = new List<string>(actionsDescription);

                    if (actionsDescriptionList.Count > 0)
                    {
                        string[] splittedDescription = actionsDescriptionList[0].Split('%');

                        if (splittedDescription.Count() == 2)
                        {
                            Type = splittedDescription[0];
                            Name = splittedDescription[0];
                            Message = splittedDescription[1];
                        }
                    }
                }
            }
            else
            {
                // When the message is not configuration data, a system event keeps its own
                // message. Any other event gets an empty Message, though the PQ block below may
                // replace it.
                var systemEvent = EventDataSource.Event as SystemEvent;
                if (systemEvent != null)
                {
                    Message = systemEvent.Message;
                }
                else
                {
                    var pqEvent = EventDataSource.Event as PQEvent;
                    if (pqEvent != null)
                    {
                        // IsGeneratedByScada is nullable. Name is replaced only for an explicit
                        // false with non-blank AdditionalData that does not begin with <.
                        if (pqEvent.IsGeneratedByScada != null)
                        {
                            if (!pqEvent.IsGeneratedByScada.Value)
                            {
                                if (!String.IsNullOrWhiteSpace(pqEvent.AdditionalData))
                                {
                                    if (!pqEvent.AdditionalData.TrimStart().StartsWith("<"))
                                    {
                                        Name = pqEvent.AdditionalData;
                                    }
                                }
                            }
                        }
                    }
                    Message = String.Empty;
                }
            }

            // IsPQEvent is set before any field is read. If a later step throws, the exception is
            // logged, IsPQEvent stays true, and the remaining fields keep their defaults.
            var pqe = EventDataSource.Event as PQEvent;
            IsPQEvent = false;
            if (pqe != null)
            {
                try
                {
                    IsPQEvent = true;
                    if (!string.IsNullOrWhiteSpace(pqe.Description))
                    {
                        Name = pqe.Description;
                    }
                    Phase = pqe.ConvertPhasesToString();

                    // Value uses the general number of decimal places, while Deviation uses the
                    // percentage decimal places, both in the configured culture.
                    Value = NumericFormatUtils.Format(pqe.Value, null, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
                    Deviation = NumericFormatUtils.Format(pqe.Deviation, null, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);

                    UserTag = pqe.UserTag;
                    IsDisplayUserTag = true;

                    // A NaN threshold means no threshold, so the field stays hidden.
                    if (!float.IsNaN(pqe.ActivateThreshold))
                    {
                        ActiveThreshold = pqe.ActivateThreshold;
                        IsDisplayActiveThreshold = true;
                    }

                    string additionalData = pqe.AdditionalData;
                    if (!string.IsNullOrEmpty(additionalData))
                    {
                        // Additional data that begins with < is read as configuration XML only for
                        // the fault distance. Any read or conversion failure is swallowed and
                        // leaves the fault distance hidden.
                        if (additionalData.TrimStart().StartsWith("<"))
                        {
                            try
                            {
                                double faultDistanceValue;
                                var tempXmlContainer = PQZxmlReader.ReadConfigurationAndValueContainer(additionalData);

                                if (tempXmlContainer.TryGetConfigurationValue(StandardConfigurationEnum.FaultDistance, out faultDistanceValue))
                                {
                                    IsDisplayFaultDistance = true;
                                    // A distance of zero is shown as the translated not-detected
                                    // text, with Not detected as the default.
                                    if (faultDistanceValue == 0)
                                    {
                                        FaultDistance = TranslationManager.Instance.TranslateOrSetDefault("Inf_EventDetails_FaultDistanceError", "Not detected");
                                    }
                                    else
                                    {
                                        // Math.Round with digits outside 0..15 throws, which the
                                        // empty catch absorbs.
                                        FaultDistance = Math.Round(faultDistanceValue, LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces).ToString();
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            // The string is known to be non-empty here, so indexing is safe. Only
                            // a single leading newline is removed.
                            if (additionalData[0] == '\n')
                                additionalData = additionalData.Remove(0, 1);

                            Message = additionalData;
                        }
                    }

                    //Channels.
                    Channels = string.Empty;
                    if (pqe.Channels != null)
                    {
                        List<string> channels = new List<string>();

                        // A channel missing from the map, or any channel when the map is null, is
                        // shown as its number.
                        foreach (var channel in pqe.Channels)
                        {
                            string channelName = string.Empty;
                            if (channelNumToNameMap == null || !channelNumToNameMap.TryGetValue(channel, out channelName))
                            {
                                channelName = channel.ToString();
                            }
                            channels.Add(channelName);
                        }

                        // The names are sorted as strings, so unmapped channels 2 and 10 appear as
                        // 10, 2.
                        channels.Sort();
                        Channels = string.Join(", ", channels);
                    }

                    IsDisplayChannels = !string.IsNullOrEmpty(Channels);

                    //Feeders.
                    Feeders = string.Empty;
                    if (pqe.Feeders != null)
                    {
                        List<string> feeders = new List<string>();
                        foreach (var feeder in pqe.Feeders)
                        {
                            string feederName = string.Empty;
                            // Follows the same fallback and string sort as the channels, with uint
                            // feeder keys.
                            if (feederToNameMap == null || !feederToNameMap.TryGetValue(feeder, out feederName))
                            {
                                feederName = feeder.ToString();
                            }
                            feeders.Add(feederName);
                        }

                        feeders.Sort();
                        Feeders = string.Join(", ", feeders);
                    }

                    IsDisplayFeeders = !string.IsNullOrEmpty(Feeders);
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }

            var systemEventTemp = EventDataSource.Event as SystemEvent;
            IsSystemEvent = false;
            if (systemEventTemp != null)
            {
                IsSystemEvent = true;
            }

            // Non-PQ events use user tag 0, so their template key depends only on the event class.
            var eventUsertag = pqe != null ? pqe.UserTag : (byte) 0b000;

            EventTemplateKey key = new EventTemplateKey(EventDataSource.Event.Class, eventUsertag);

            // The open-in-new-view option is offered only when both times are real and a
            // parameters template exists for this class and tag.
            if (isValidTime)
            {
                EventParametersTemplate eventParametersTemplate;
                IsDisplayOpenEventInNewView = ParametersTemplatesManager.Instance.TemplatesMap.TryGetEventParameters(key, out eventParametersTemplate);
            }

            if (!string.IsNullOrEmpty(EventDataSource.Event.Attachments))
            {
                // Attachments is a comma-separated list of paths. Empty segments, such as in a,,b,
                // are skipped, and only files that exist on disk at construction time are listed.
                foreach (var attachment in EventDataSource.Event.Attachments.Split(','))
                {
                    if (!string.IsNullOrEmpty(attachment))
                    {
                        try
                        {
                            if (System.IO.File.Exists(attachment))
                            {
                                var file = new System.IO.FileInfo(attachment);
                                Attachments.Add(file.Name);
                                fileNameToFilePathMap.Add(file.Name, attachment);
                            }
                        }
                        catch
                        {
                        }
                    } 
                }
            }


        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Subscribers receive the owning view's ID, the event source and this row's ID. The chart
        /// type tells them the request came from the events chart.
        /// </summary>
        public void EventActionButtonCommandHandler()
        {
            EventsActionButtonEventArgs eventManipulation = new EventsActionButtonEventArgs();
            eventManipulation.InvestigationViewID = _parentViewID;
            eventManipulation.EventDataSource = EventDataSource;
            eventManipulation.EventItemID = ID;
            eventManipulation.ChartType = ChartDisplayType.EventsChart;

            EventsActionButtonEvent eventsActionButton = EventAggregator.GetEvent<EventsActionButtonEvent>();
            eventsActionButton.Publish(eventManipulation);
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for a name that is not in fileNameToFilePathMap.
        /// </summary>
        private void OpenAttachmentCommandHandler(string fileName)
        {
            // The file name is looked up in the map filled from this event's attachments. The
            // event is cast to PQEvent to get the configuration ID; other events use the default.
            _dialogController.OpenDownloadFileFromEventDialog(EventDataSource.ServerURL, EventDataSource.ComponentID, GetPQValueOrDefault(EventDataSource.Event as PQEvent, e => e.ConfigurationID), fileNameToFilePathMap[fileName]);
        }

        /// <summary>
        /// Returns default(T) when the event is not a PQEvent, so the selector only ever sees a
        /// non-null event.
        /// </summary>
        private static T GetPQValueOrDefault<T>(PQEvent pqEvent, Func<PQEvent, T> selector)
        {
            return pqEvent != null ? selector(pqEvent) : default(T);
        }

        public long ID { get; private set; }

        public string Name { get; private set; }

        public string Type { get; private set; }

        public string Phase { get; private set; }

        public int Severity { get; private set; }

        public string StartTime { get; private set; }

        public string EndTime { get; private set; } 

        public string Duration { get; private set; }

        public string Value { get; private set; }

        public string Deviation { get; private set; }

        public string EventSource { get; private set; }

        public string ComponentName { get; private set; }

        public string Message { get; private set; }

        public int UserTag { get; private set; }

        public bool IsDisplayUserTag { get; private set; }

        public float ActiveThreshold { get; private set; }

        public bool IsDisplayActiveThreshold { get; private set; }

        public string Channels { get; private set; }

        public bool IsDisplayChannels { get; private set; }

        public string Feeders { get; private set; }

        public bool IsDisplayFeeders { get; private set; }

        /// <summary>
        /// The raw PQZ times are kept alongside the formatted strings, and their setters raise no
        /// notification.
        /// </summary>
        public PQZDateTime StartTimePQZ { get; set; }

        public PQZDateTime EndTimePQZ { get; set; }

        public bool IsDisplayFaultDistance { get; set; }

        public string FaultDistance { get; set; }

        /// <summary>
        /// Every assignment of true publishes EventsActionButtonContentChangeEvent with this row's
        /// ID, even if the value was already true; assigning false only notifies the binding.
        /// </summary>
        public bool ShowDetails
        {
            get
            {
                return _showDetails;
            }
            set
            {
                _showDetails = value;
                RaisePropertyChanged("ShowDetails");

                if (_showDetails)
                {
                    var eventActionButtonContentChangeEventArgs = new EventsActionButtonContentChangeEventArgs
                    {
                        EventItemID = this.ID
                    };

                    EventAggregator.GetEvent<EventsActionButtonContentChangeEvent>().Publish(eventActionButtonContentChangeEventArgs);
                }
            }
        }

        /// <summary>
        /// Notifies even when the value is unchanged.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                RaisePropertyChanged("IsVisible");
            }
        }

        public bool MarkEventRow
        {
            get { return _markEventRow; }
            set { _markEventRow = value; RaisePropertyChanged("MarkEventRow"); }
        }

        public string EventActionButtonContent
        {
            get { return _eventActionButtonContent; }
            set { _eventActionButtonContent = value; RaisePropertyChanged("EventActionButtonContent"); }
        }

        /// <summary>
        /// One mask or unmask request covers every index that GetAllEvents returns. On success the
        /// new state is stored and the parent view's query is rerun, with no change notification
        /// from this setter. On failure the stored value stays the same and a notification is
        /// raised so the bound control reads back the old state.
        /// </summary>
        public bool IsMasked
        {
            get
            {
                return _isMasked;
            }
            set
            {
                if (_invController.MaskUnmaskEvents(GetAllEvents(), value) == PQZStatus.Sucsess)
                {
                    _isMasked = value;

                    if (Parent != null)
                    {
                        // Assumes Parent.ParentInvestigationView is set whenever Parent is.
                        // IsQueryRunning is set before the query is executed.
                        Parent.ParentInvestigationView.IsQueryRunning = true;
                        Parent.ParentInvestigationView.QueryCommand.Execute();
                    }
                }
                else
                {
                    // Dispatcher.CurrentDispatcher is the calling thread's dispatcher, and Invoke
                    // runs the notification synchronously on it.
                    Dispatcher.CurrentDispatcher.Invoke(() => RaisePropertyChanged("IsMasked"));
                }
            }
        }

        /// <summary>
        /// An aggregated event yields one tuple per system index, all sharing the same server URL
        /// and component. For example, the set {5, 9} gives two tuples. A null or empty set falls
        /// back to this row's ID.
        /// </summary>
        public List<Tuple<string, Guid, long>> GetAllEvents()
        {
            List<Tuple<string, Guid, long>> sysIndexes = new List<Tuple<string, Guid, long>>();
            if (EventDataSource.Event.SystemIndexSet != null && EventDataSource.Event.SystemIndexSet.Count > 0)
            {
                foreach (var sysIndex in EventDataSource.Event.SystemIndexSet)
                {
                    sysIndexes.Add(new Tuple<string, Guid, long>(EventDataSource.ServerURL, EventDataSource.ComponentID, sysIndex));
                }
            }
            else
            {
                sysIndexes.Add(new Tuple<string, Guid, long>(EventDataSource.ServerURL, EventDataSource.ComponentID, ID));
            }

            return sysIndexes;
        }

        public EventDataSource EventDataSource { get; private set; }

        public bool IsPQEvent { get; private set; }

        public bool IsSystemEvent { get; set; } 

        public bool IsDisplayOpenEventInNewView { get; set; }

        /// <summary>
        /// Public so the owner name can be changed after construction, with notification.
        /// </summary>
        public void SetOwnerName(string ownerName)
        {
            ComponentName = ownerName;
            RaisePropertyChanged("ComponentName");
        }

        public RangeObservableCollection<string> Attachments { get; private set; } 

        /// <summary>
        /// Assigned from outside this class. Changing it raises no notification for
        /// ShowAggregatedEvents.
        /// </summary>
        public RangeObservableCollection<EventItemViewModel> AggragatedEvents { get; set; } 

        public bool ShowAggregatedEvents
        {
            get
            {
                // False for null, empty or one-item collections; true only when two or more events
                // are aggregated.
                return AggragatedEvents != null && AggragatedEvents.Count > 1;
            }
        }
        #endregion
    }
}

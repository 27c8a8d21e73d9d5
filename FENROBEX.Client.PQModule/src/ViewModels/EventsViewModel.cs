/*
 * Holds the power-quality event list shown in the Events section. SetEvents takes events fetched
 * for one server component and feeder, drops events tied to other feeders, and keeps the rest as
 * row view models plus EventDataSource wrappers. FillEventsVM then rebuilds the bound Events
 * collection from that stored state. It can merge events using AggregationDuration, hides masked
 * events, and writes a count message. Changing the aggregation or mask settings re-runs
 * FillEventsVM, and a row can open an investigation through the event aggregator or ask the main
 * view model to re-run its query.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Events;
using FENROBEX.Client.PQModule.ViewModels.Sections.Events;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace FENROBEX.Client.PQModule.ViewModels
{
    /// <summary>
    /// Represent the Events section view model. 
    /// </summary>
    [Export]
    public class EventsViewModel : BasePQSectionViewModel, System.ComponentModel.IDataErrorInfo
    {
        #region Private members

        IEventAggregator _eventAggregator;
        IDataService _dService;
        /// <summary>
        /// Default for MaxNumberOfEvents, assigned in the constructor; the indexer below keeps
        /// later values between 1 and 100000.
        /// </summary>
        const int MAX_EVENTS = 5000;
        /// <summary>
        /// Row view models for every event that passed the feeder filter in SetEvents, in input
        /// order. FillEventsVM either shows them directly or looks them up by SystemIndex to fill
        /// each aggregated row's children.
        /// </summary>
        List<Client.PQModule.ViewModels.Sections.Events.EventViewModel> _events = new List<Client.PQModule.ViewModels.Sections.Events.EventViewModel>();
        /// <summary>
        /// The same events as _events, wrapped as EventDataSource, which is the input
        /// InvestigationUtils.AggregatePQEvents takes.
        /// </summary>
        private List<EventDataSource> _eventsDataSource = new List<EventDataSource>();
        MainPQViewModel _main;
        /// <summary>
        /// Backing flag shared by IsEventsAggregationEnabled and AggregationEnabled, so setting
        /// either one changes both.
        /// </summary>
        private bool _aggregatePQEvents = false;
        bool _hideMaskedEvents = true;
        /// <summary>
        /// Aggregation window in seconds, converted with PQZTimeSpan.FromSeconds when aggregating;
        /// stays 0.0 until the user confirms a value in the duration dialog.
        /// </summary>
        private double _aggregationDuration = 0.0;
        /// <summary>
        /// Server, component and feeder of the last SetEvents call, kept so FillEventsVM can build
        /// aggregated rows later without the caller.
        /// </summary>
        private ServerCompositeKey _serverKey;
        private Guid _componentKey;
        private uint _feeder;
        /// <summary>
        /// Total passed to SetEvents minus one for each event the feeder filter dropped; shown as
        /// the "from total" figure.
        /// </summary>
        private int _totalNumberOfEvents;
        /// <summary>
        /// ID-to-name maps taken from the selected component and handed to every row's details;
        /// null when SetEvents finds no component.
        /// </summary>
        private Dictionary<uint, string> _channelIDsToNames;
        private Dictionary<uint, string> _feederIDsToNames;
        private IDialogController _dialogcontroller;

        #endregion

        #region Constructor

        /// <summary>
        /// Resolves the data service, event aggregator and dialog controller from the
        /// ServiceLocator, so these must be registered before construction; main is used only by
        /// ReloadEvents to re-run its query.
        /// </summary>
        public EventsViewModel(MainPQViewModel main)
        {
            string s = TranslationManager.Instance.TranslateOrSetDefault("PQ_EventsSectionTitle", "Events");
            this.DisplayName = s;

            _dService = ServiceLocator.Current.GetInstance<IDataService>();
            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            _dialogcontroller = ServiceLocator.Current.GetInstance<IDialogController>();
            this.Events = new ObservableCollection<Client.PQModule.ViewModels.Sections.Events.EventViewModel>();

            this.NavigateToInvestigationCommand = new DelegateCommand<Client.PQModule.ViewModels.Sections.Events.EventViewModel>(this.OpenInvestigation);
            MaxNumberOfEvents = MAX_EVENTS;
            this._aggregationDuration = 0.0;
            _main = main;
        }
        #endregion

        #region Public Properties

        public int MaxNumberOfEvents { get; set; }

        public string ResultMessage { get; set; }

        /// <summary>
        /// Every assignment, even of the same value, rebuilds Events, because masked events are
        /// filtered only in FillEventsVM.
        /// </summary>
        public bool HideMaskedEvents
        {
            get { return _hideMaskedEvents; }
            set
            {
                _hideMaskedEvents = value;
                FillEventsVM();
            }
        }

        public double AggregationDuration
        {
            get { return this._aggregationDuration; }
            set { this._aggregationDuration = value; }
        }


        /// <summary>
        /// The flag is set first because AggregatePQEvents reads it. When enabling, a cancelled
        /// duration dialog makes AggregatePQEvents return false and the flag flips back, so
        /// aggregation stays off. Disabling never opens the dialog.
        /// </summary>
        public bool IsEventsAggregationEnabled
        {
            get
            {
                return this._aggregatePQEvents;
            }

            set
            {
                this._aggregatePQEvents = value;
                if (!AggregatePQEvents())
                    _aggregatePQEvents = !value;
            }
        }

        /// <summary>
        /// Sets the same flag as IsEventsAggregationEnabled but skips the duration dialog, so
        /// aggregation uses whatever AggregationDuration already holds.
        /// </summary>
        public bool AggregationEnabled
        {
            get { return this._aggregatePQEvents; }
            set
            {
                this._aggregatePQEvents = value;
                FillEventsVM();
            }
        }


        public ObservableCollection<Client.PQModule.ViewModels.Sections.Events.EventViewModel> Events { get; set; }

        /// <summary>
        /// Target of NavigateToInvestigationCommand. It changes no state here; it only publishes a
        /// SwitchModuleEvent naming InvestigationModule with a request for a new investigation
        /// built from the clicked row.
        /// </summary>
        private void OpenInvestigation(Client.PQModule.ViewModels.Sections.Events.EventViewModel ev)
        {
            CreateNewInvestigationBasedOnPQEventArgs args = new CreateNewInvestigationBasedOnPQEventArgs();
            args.IsBasedOnExistingInvestigation = false;
            args.EventDataSource = CreateEventDataSource(ev);
            SwitchModulesEventsArgs eventArgs = new SwitchModulesEventsArgs("InvestigationModule", args, null);
            _eventAggregator.GetEvent<SwitchModuleEvent>().Publish(eventArgs);
        }

        /// <summary>
        /// Uses the row's own server URL and component ID rather than the values stored by
        /// SetEvents.
        /// </summary>
        private EventDataSource CreateEventDataSource(Client.PQModule.ViewModels.Sections.Events.EventViewModel selectedRow)
        {
            return new EventDataSource(selectedRow.ServerKey.RootURL, selectedRow.ComponentID, selectedRow.Event, null, true);
        }

        #endregion

        #region Methods


        /// <summary>
        /// Replaces all state from the previous query. Any exception is logged and not rethrown,
        /// which can leave the lists partly filled.
        /// </summary>
        public void SetEvents(IEnumerable<PQEvent> eventsData,PQZStatus status, ServerCompositeKey serverKey, Guid componentKey, uint feeder, int totalNumberOfEvents)
        {
            try
            {
                this._events = new List<Client.PQModule.ViewModels.Sections.Events.EventViewModel>();
                this._eventsDataSource.Clear();
                this._serverKey = serverKey;
                this._componentKey = componentKey;
                this._feeder = feeder;

                this._totalNumberOfEvents = totalNumberOfEvents;
                this.Events.Clear();
                this.ResultMessage = string.Empty;////Status is not needed as display is determined by servers
                // When eventsData is null the lists stay cleared and FillEventsVM is not called,
                // so no count message is produced.
                if (eventsData != null)
                {
                    Server server = _dService.GetServer(serverKey);

                    _channelIDsToNames = null;
                    _feederIDsToNames = null;
                    Component comp = null;

                    // The name maps are filled only when the server knows the component; otherwise
                    // they stay null.
                    server.TryGetComponent(componentKey, out comp);
                    if (comp != null)
                    {
                        _feederIDsToNames = comp.GetFeedersAndNames();
                        _channelIDsToNames = comp.GetChannelsAndNames();
                    }

                    foreach (PQEvent curr in eventsData)
                    {
                        Client.PQModule.ViewModels.Sections.Events.EventViewModel ev = new Client.PQModule.ViewModels.Sections.Events.EventViewModel(curr.SystemIndex, curr.Class, curr.StartTime, curr.EndTime, curr.Duration, curr.Severity, serverKey, componentKey, curr, _channelIDsToNames, _feederIDsToNames, this);
                        ev.ComponentName = comp.GetVirtualName();
                        ev.Deviation = curr.Deviation;
                        // An event with a null or empty Feeders list is always kept. Example: 10
                        // events with a total of 10 and feeder 1, where 3 events list only feeders
                        // 2 and 3, leave 7 rows and a total of 7.
                        if (curr.Feeders == null || curr.Feeders.Count == 0 || curr.Feeders.Contains(feeder))
                        {
                            this._eventsDataSource.Add(new EventDataSource(curr));
                            this._events.Add(ev);
                        }
                        else///the event does not correspond to the feeder we want to see
                        {
                            this._totalNumberOfEvents--;
                        }
                    }

                    // Rebuilds the visible collection once, after all rows are collected.
                    FillEventsVM();
                }
            }

            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Returns false only when aggregation is on and the user cancels the duration dialog, and
        /// in that case Events is left untouched. Otherwise a confirmed duration is stored and
        /// Events is rebuilt.
        /// </summary>
        private bool AggregatePQEvents()
        {
            if (this._aggregatePQEvents)
            {
                if (_dialogcontroller.OpenEventAggregationDuration(this._aggregationDuration, out double newAggregationDuration))
                {
                    this._aggregationDuration = newAggregationDuration;
                }
                else
                {
                    return false;
                }
            }

            FillEventsVM();
            return true;
        }

        /// <summary>
        /// Because this is async void, callers do not wait for it and its exceptions are logged
        /// here rather than propagated. The list is built inside Task.Run; Events is modified only
        /// after the await, which resumes on the caller's synchronization context when there is
        /// one, such as the UI thread.
        /// </summary>
        private async void FillEventsVM()
        {
            try
            {
                List<Client.PQModule.ViewModels.Sections.Events.EventViewModel> events = new List<Client.PQModule.ViewModels.Sections.Events.EventViewModel>();
                await Task.Run(() =>
                {
                    if (this._eventsDataSource != null)
                    {
                        // When aggregation is off, events refers to the _events list itself, not a
                        // copy.
                        if (this.IsEventsAggregationEnabled)
                        {
                            // Each returned item is a combined event; the code below reads its
                            // SystemIndexSet as the IDs of the events it was built from.
                            IEnumerable<EventDataSource> aggregatedEvents = InvestigationUtils.AggregatePQEvents(this._eventsDataSource, PQZTimeSpan.FromSeconds(_aggregationDuration));
                            // Index of the unaggregated rows by SystemIndex; when an index
                            // repeats, the last row wins.
                            Dictionary<long, Client.PQModule.ViewModels.Sections.Events.EventViewModel> id2Event = new Dictionary<long, Client.PQModule.ViewModels.Sections.Events.EventViewModel>();
                            foreach (Client.PQModule.ViewModels.Sections.Events.EventViewModel curr in _events)
                            {
                                id2Event[curr.Event.SystemIndex] = curr;
                            }

                            foreach (EventDataSource curr in aggregatedEvents)
                            {
                                PQEvent ev = curr.Event as PQEvent;
                                Client.PQModule.ViewModels.Sections.Events.EventViewModel currEv = new Client.PQModule.ViewModels.Sections.Events.EventViewModel(ev.SystemIndex, ev.Class, ev.StartTime, ev.EndTime, ev.Duration, ev.Severity, _serverKey, _componentKey, ev, _channelIDsToNames, _feederIDsToNames, this);
                                Server server = _dService.GetServer(_serverKey);

                                Component comp = null;

                                server.TryGetComponent(_componentKey, out comp);
                                currEv.ComponentName = comp.GetVirtualName();
                                currEv.Deviation = ev.Deviation;
                                if (currEv != null)
                                {
                                    // Only a result built from more than one event gets child
                                    // rows. IDs with no matching row are skipped, so a group of 3
                                    // IDs with one unknown ID gets 2 children.
                                    if (curr.Event.SystemIndexSet != null && curr.Event.SystemIndexSet.Count > 1)
                                    {
                                        currEv.AggragatedEvents = new RangeObservableCollection<Client.PQModule.ViewModels.Sections.Events.EventViewModel>();
                                        foreach (long id in curr.Event.SystemIndexSet)
                                        {
                                            Client.PQModule.ViewModels.Sections.Events.EventViewModel aggEvent;
                                            if (id2Event.TryGetValue(id, out aggEvent))
                                            {
                                                currEv.AggragatedEvents.Add(aggEvent);
                                            }
                                        }
                                    }
                                    events.Add(currEv);
                                }
                            }
                        }
                        else
                            events = _events;
                    }
                });
                // Masked events appear only when HideMaskedEvents is false; an aggregated row is
                // filtered by the IsMask of its own combined event.
                this.Events.Clear();
                foreach (Client.PQModule.ViewModels.Sections.Events.EventViewModel ev in events)
                {
                    if (ev.Event.IsMask)
                    {
                        if (HideMaskedEvents == false)
                            this.Events.Add(ev);
                    }
                    else
                        this.Events.Add(ev);
                }

                string res = TranslationManager.Instance.TranslateOrSetDefault("PQ_Events_GetEventMessage", "The number of events is {0} from total {1}");
                // Example: 7 rows after the feeder filter, 2 of them masked and hidden, give 5
                // from total 7.
                this.ResultMessage = string.Format(res, this.Events.Count, this._totalNumberOfEvents);
                // ResultMessage is a plain auto-property, so its change is announced here
                // explicitly.
                this.RaisePropertyChanged("ResultMessage");
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Called by a row when its details report a mask bit change. It re-executes the main view
        /// model's query command instead of refreshing this list locally.
        /// </summary>
        internal void ReloadEvents()
        {
            _main.QueryCommand.Execute();
        }

        #endregion
        #region Commands

        public ICommand NavigateToInvestigationCommand { get; set; }

        public ICommand AggregatePQEventsCommand { get; set; }
        #endregion



        /// <summary>
        /// Always null: no object-level error is reported.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Example: 0 becomes 1 and 250000 becomes 100000, and each change raises a notification.
        /// The indexer still returns null, so the binding never shows a validation error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                /// The purpose of this member is to coerce the MaxNumberOfEvents between 1 and 100000.
                /// The coerced value is being passed to the server for fetching events.
                if (columnName == "MaxNumberOfEvents")
                {
                    if (MaxNumberOfEvents > 100000)
                    {
                        MaxNumberOfEvents = 100000;
                        this.RaisePropertyChanged("MaxNumberOfEvents");

                    }
                    if (MaxNumberOfEvents < 1)
                    {
                        MaxNumberOfEvents = 1;
                        this.RaisePropertyChanged("MaxNumberOfEvents");
                    }

                }
                return null;
            }
        }

    }

 }

/*
 * Shows compensation groups read from a server's solution configuration and keeps their
 * reactive-power values and recent events current. When a server connects, AddControllerGroups
 * fetches the configuration XML and adds one OverviewCompensationGroupViewModel per configured
 * group. Each new group joins dictionaries keyed by its group component ID, and the first group
 * for an ID starts a 2-second loop that polls instant data for all feeders under that ID. A
 * separate events loop and a 30-second configuration loop run alongside; the configuration loop
 * rebuilds a server's groups when its configuration string changes. Background work reaches
 * ComponentsVM through the dispatcher captured at construction, and every loop stops when its
 * CancellationTokenSource is cancelled on leaving the module or in CleanUp.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.OverviewModule.ViewModels;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Solution;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Common.Units;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Data.Permissions.Enums;
using System.Windows.Controls;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.G3;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.G3
{
	/// <summary>
	/// Overview map element for compensation systems. Groups come from server configuration and
	/// from CopyDefinitions; the add, remove and search members of IOverviewElement have empty
	/// bodies here, so dropping components on this element changes nothing.
	/// </summary>
	public class CompensationSystemViewModel : NotificationObject, IOverviewElement
	{
		#region Public constants

		/// <summary>
		/// Pause between two events polls in StartRequestForEvents, in milliseconds, so a new
		/// events request goes out about every 10 seconds.
		/// </summary>
		public const int DELAY_BETWEEN_EVENT_REQUESTS = 10000;

		#endregion
		#region Private fields
        private IEventAggregator _eventAggregator;
        private IDataService _dataService;
        private IConfigurationService _configurationService;
        private ISecurityService _securityService;
        private ICommunicationService _communicationService;
        private object _selectedItem;
        private IOverviewController _controller;
        private bool _isAllowedByLicense;
        private bool _isRelativeChecked;
        private bool _isSelected;
        /// <summary>
        /// Backing store for ComponentsVM. Items are added and removed inside _dispatcher.Invoke
        /// calls, but the background loops also read it directly.
        /// </summary>
        private ObservableCollection<OverviewCompensationGroupViewModel> _componentsVM = null;
        /// <summary>
        /// Taken from Dispatcher.CurrentDispatcher in the constructor, so the instance must be
        /// built on the UI thread for the Invoke calls to reach the thread that owns ComponentsVM.
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// One token source per group component ID. The 2-second refresh loop for that ID runs
        /// until this source is cancelled, so groups that share an ID share a single loop.
        /// </summary>
        private Dictionary<Guid, CancellationTokenSource> _compIDToCancelationTokenSourceMap;
        /// <summary>
        /// All group view models that share a group component ID. UpdateGroupsData walks this list
        /// so that one instant-data response updates every group on that component.
        /// </summary>
        private Dictionary<Guid, List<OverviewCompensationGroupViewModel>> _compIDToCompensationSystemVM;
        /// <summary>
        /// Last solution configuration string seen for each server. The 30-second loop compares new
        /// values against it to detect changes, and UpdateGroupsData parses it to find each group's
        /// solution and group settings.
        /// </summary>
        private Dictionary<ServerCompositeKey, string> _serverToConfigurations;
        /// <summary>
        /// Controls the single events polling loop; StartRequestForEvents cancels the old source
        /// before creating a new one.
        /// </summary>
        private CancellationTokenSource _eventRequestTokenSource;
        /// <summary>
        /// Controls the 30-second configuration polling loop started by
        /// CheckIfServerConfigurationHasChanged.
        /// </summary>
        private CancellationTokenSource _serverConfsRequestTokenSource;
        /// <summary>
        /// Snapshot of the root servers taken once in the constructor.
        /// </summary>
        private List<Server> _rootServers;
        /// <summary>
        /// Feeder numbers per group component ID. The refresh loop re-reads the set on every pass,
        /// so a feeder registered after the loop started is included in the next request.
        /// </summary>
        private ConcurrentDictionary<Guid, HashSet<uint>> _compIDToFeeders;
        /// <summary>
        /// Servers that passed the G3_CONTROLLER_VIEW_MODE security check when they connected. The
        /// configuration loop falls back to the first of them when no groups are shown.
        /// </summary>
        ConcurrentBag<Server> _serversSupportCompensationSystem;
		#endregion

		#region Constructor

		/// <summary>
		/// Resolves services through the service locator, subscribes to module changes and server
		/// data updates, and creates the events-configuration command. No polling loop starts here;
		/// loops start on module activation, on server connection or on CopyDefinitions.
		/// </summary>
		public CompensationSystemViewModel(ToolBarLocation location)
		{
			IsSelected = false;
			Location = location;
			IsAllowedByLicense = true;
			_compIDToCancelationTokenSourceMap = new Dictionary<Guid, CancellationTokenSource>();
			_compIDToCompensationSystemVM = new Dictionary<Guid, List<OverviewCompensationGroupViewModel>>();
			_serverToConfigurations = new Dictionary<ServerCompositeKey, string>();
			_compIDToFeeders = new ConcurrentDictionary<Guid, HashSet<uint>>();
			_dispatcher = Dispatcher.CurrentDispatcher;
			IServiceLocator locator = ServiceLocator.Current;
			_eventAggregator = locator.GetInstance<IEventAggregator>();
			_dataService = locator.GetInstance<IDataService>();
			_configurationService = locator.GetInstance<IConfigurationService>();
			_communicationService = locator.GetInstance<ICommunicationService>();
			_securityService = locator.GetInstance<ISecurityService>();
			locator.GetInstance<ILoggerFacade>();
			// Module changes decide when polling starts and stops; see OnChangingModule.
			_eventAggregator.GetEvent<ChangeModuleEvent>().Subscribe((args) => OnChangingModule(args));
			_serversSupportCompensationSystem = new ConcurrentBag<Server>();
			_controller = locator.GetInstance<IOverviewController>();
			// Server connect, remove and component-removal notifications add or drop groups; see
			// OnServerDataUpdated.
			_eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerDataUpdated);
			// After the dialog returns OK, every group's event list is emptied so that the next
			// events poll refills it under the newly selected classes. The can-execute delegate
			// always returns true.
			ShowEventsConfigurationsCommand = new DelegateCommand(() =>
			{
				if (_controller.ShowConfigureEventsDialog() == PQZStatus.OK && ComponentsVM != null)
				{
					foreach (OverviewCompensationGroupViewModel comp in ComponentsVM)
					{
						if (comp.Events != null)
						{
							comp.Events.Clear();
						}
					}
				}
			}, () =>
			{
				return true;
            });
            _rootServers = _dataService.GetAllRootServers().ToList();
			IsRelativeChecked = false;
			// Starts with an empty collection; the setter raises PropertyChanged for ComponentsVM.
			ComponentsVM = new ObservableCollection<OverviewCompensationGroupViewModel>();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Starts the 30-second configuration polling loop. A new loop starts if no source exists
		/// or it is cancelled, if the server bag is null or has any entry, or if any group is
		/// shown.
		/// </summary>
		private void CheckIfServerConfigurationHasChanged()
		{
            if (_serverConfsRequestTokenSource == null || _serverConfsRequestTokenSource.IsCancellationRequested ||
                (_serversSupportCompensationSystem == null || _serversSupportCompensationSystem.Count != 0) ||
                (ComponentsVM != null && ComponentsVM.Count > 0))
            {
                _serverConfsRequestTokenSource = new CancellationTokenSource();
                var token = _serverConfsRequestTokenSource.Token;

                Task.Run(async () =>
                {
                    // Each pass picks one server, lets each shown group refresh its topology, asks
                    // that server for its solution configuration string, and rebuilds that
                    // server's groups when the string differs from the stored one.
                    while (true)
                    {
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }

                        // Empty key meaning "no server found". The request below is sent only when
                        // the key has a URL and a non-empty inner ID.
                        ServerCompositeKey firstServerKey = new ServerCompositeKey(string.Empty, Guid.Empty);

                        if (ComponentsVM != null && ComponentsVM.Count > 0)
                        {
                            // Only the first group's server is queried in a pass, even when groups
                            // from several servers are shown.
                            firstServerKey = ComponentsVM[0].ServerKey;

                            foreach (OverviewCompensationGroupViewModel compVM in ComponentsVM)
                            {
                                // Runs on the background thread for each group on every pass,
                                // whether or not a request is sent afterwards.
                                compVM.TryUpdateTopology();
                            }
                        }
                        else if (_serversSupportCompensationSystem != null && _serversSupportCompensationSystem.Count > 0)
                        {
                            firstServerKey = _serversSupportCompensationSystem.First().GetServerCompositeKey();
                        }

                        if (!string.IsNullOrEmpty(firstServerKey.RootURL) &&
                            !Guid.Equals(firstServerKey.InnerID, Guid.Empty))
                        {
                            Server server = _dataService.GetServer(firstServerKey);
                            // The request carries the session ID of the root server above the
                            // chosen server.
                            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                            req.AddRecord(new GetInstantConfigurationRecord(null, new List<ConfigurationParameterBase>{
                                    new CustomConfiguration("Solution_SolutionsConfiguration", FENROBEXType.STRING)
                                }));
                            FENROBEXResultStatusPair<FENROBEXResponse> resp = await _communicationService.RequestAsync(req, firstServerKey.RootURL);

                            // A non-OK status or an empty response leaves the stored configuration
                            // and the shown groups as they are until the next pass.
                            if (resp.ResponseStatus == PQZStatus.OK && resp.Response.RecordsCount > 0)
                            {
                                string solConfVal = null;
                                foreach (FENROBEXRecordBase rec in resp.Response.GetRecords())
                                {
                                    InstantConfigurationRecord confRec = rec as InstantConfigurationRecord;
                                    if (confRec != null && confRec.Configuration != null)
                                    {
                                        if (confRec.Configuration.TryGetConfigurationValue(new CustomConfiguration("Solution_SolutionsConfiguration", FENROBEXType.STRING), out solConfVal))
                                        {
                                            // A non-empty value triggers a rebuild in two cases:
                                            // the first value seen for this server, or a value
                                            // that differs from the stored one. For example,
                                            // stored "A" and received "A" does nothing, while
                                            // stored "A" and received "B" stores "B" and rebuilds.
                                            if (solConfVal != null && !string.IsNullOrEmpty(solConfVal.ToString()))
                                            {
                                                string configurationInUI = string.Empty;
                                                if (!_serverToConfigurations.TryGetValue(firstServerKey, out configurationInUI))
                                                {
                                                    _serverToConfigurations[firstServerKey] = solConfVal;
                                                    BuildUIAccordingNewConfigurations(server.GetServerCompositeKey());
                                                }
                                                else if (!_serverToConfigurations[firstServerKey].Equals(solConfVal))
                                                {
                                                    _serverToConfigurations[firstServerKey] = solConfVal;
                                                    BuildUIAccordingNewConfigurations(server.GetServerCompositeKey());
                                                }
                                            }
                                            else if (string.IsNullOrEmpty(solConfVal.ToString()))
                                            {
                                                _dispatcher.Invoke(() =>
                                                {
                                                    if (ComponentsVM != null)
                                                    {
                                                        ComponentsVM.Clear();
                                                    }
                                                });
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // This delay does not take the token, so cancellation is noticed only at
                        // the top of the next pass, up to 30 seconds later.
                        await Task.Delay(30000);
                    }
                }, token);
            }
        }

        /// <summary>
        /// On the UI thread, removes every group of the given server and detaches each one from the
        /// ID maps. When an ID has no groups left, its refresh loop is cancelled.
        /// AddControllerGroups then re-requests the configuration and re-adds the groups.
        /// </summary>
        private void BuildUIAccordingNewConfigurations(ServerCompositeKey serverKey)
		{
			_dispatcher.Invoke(() =>
			{
				try
				{
					if (ComponentsVM != null && ComponentsVM.Count > 0)
					{
						// Where is deferred, so the matching groups are copied with ToList below
						// before removal; removing from ComponentsVM while enumerating the live
						// query would throw.
						var toRemove = ComponentsVM.Where(x => x.ServerKey.Equals(serverKey));
						if (toRemove != null && toRemove.Count() > 0)
						{
							foreach (OverviewCompensationGroupViewModel comp in toRemove.ToList())
							{
								List<OverviewCompensationGroupViewModel> toRemoveFromCompensations = null;
								if (_compIDToCompensationSystemVM != null && _compIDToCompensationSystemVM.ContainsKey(comp.GroupCompID))
								{
									toRemoveFromCompensations = _compIDToCompensationSystemVM[comp.GroupCompID];
									if (toRemoveFromCompensations != null)
									{
										toRemoveFromCompensations.Remove(comp);
									}
									// A refresh loop is cancelled only when its ID has no group
									// left. For example, two groups with ID X on this server: the
									// first removal leaves one entry and the loop keeps running;
									// the second leaves none and the loop is cancelled and
									// forgotten.
									if (toRemoveFromCompensations.Count == 0 && _compIDToCancelationTokenSourceMap != null && _compIDToCancelationTokenSourceMap.ContainsKey(comp.GroupCompID))
									{
										_compIDToCancelationTokenSourceMap[comp.GroupCompID].Cancel();
										_compIDToCancelationTokenSourceMap.Remove(comp.GroupCompID);

									}
								}
								ComponentsVM.Remove(comp);
							}
						}
					}

					Server server = _dataService.GetServer(serverKey);
					// AddControllerGroups sends its request on the thread pool, so the rebuilt
					// groups appear after that response arrives, not within this Invoke.
					AddControllerGroups(server);
				}
				catch (Exception ex)
				{
					UILoggerUtils.LogException(ex);
				}
			});
		}

		/// <summary>
		/// Runs one events polling loop for all shown groups. Any existing source is cancelled
		/// first, which makes the IsCancellationRequested check true, so every call replaces the
		/// running loop with a new one.
		/// </summary>
		private void StartRequestForEvents()
		{
			if (_eventRequestTokenSource != null)
			{
				_eventRequestTokenSource.Cancel();
			}

			if (_eventRequestTokenSource == null || _eventRequestTokenSource.IsCancellationRequested)
			{
				_eventRequestTokenSource = new CancellationTokenSource();
				var token = _eventRequestTokenSource.Token;

				Task.Run(async () =>
				{
					try
					{
						while (true)
						{
							if (token.IsCancellationRequested)
							{
								break;
							}
							// With no groups the pass sends nothing, but the delay below still
							// runs, so groups added later are polled within one interval.
							if (ComponentsVM != null && ComponentsVM.Count > 0)
							{
								try
								{
									// Selected classes and the time window are read from the
									// workspace on every pass, so changes take effect on the next
									// poll without restarting the loop.
									List<EventClass> selectedeventsClasses = FENROBEXClientWorkspace.Instance.CompensationSystemsSelectedEvents.ToList();
									FaultLocationTimePeriod timeToSearchForEventsEnum = FENROBEXClientWorkspace.Instance.TimeToSearchForCompensationSystemEvents;
									float timeToSearchForEventsAsHours = ParseSearchForEventsEnumToNumberOfHours(timeToSearchForEventsEnum);
									// One request goes to the server of the first group and
									// carries one events record per group.
									var server = _dataService.GetServer(ComponentsVM[0].ServerKey);
									FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

									foreach (var compSysVM in ComponentsVM)
									{
										// The window ends now and starts the configured number of
										// hours earlier. For example, LastDay gives a start 24
										// hours before now. Both ends are recomputed for each
										// group.
										long startTimeTicksTelroLor = (new PQZDateTime(PQZDateTime.UtcNowTelroLor.TicksTelroLor - PQZTimeSpan.FromHours(timeToSearchForEventsAsHours).TicksTelroLor)).TicksTelroLor;
										long endTimeTicksTelroLor = PQZDateTime.UtcNowTelroLor.TicksTelroLor;

										FiltersGroupContainer filtersContainer = new FiltersGroupContainer();
										FiltersGroup filtersGroup = new FiltersGroup();
										ClassFilter classFilter = new ClassFilter();
										classFilter.AddListOfValues(selectedeventsClasses);
										filtersGroup.AddFilter(classFilter);
										filtersContainer.AddFilterGroup(filtersGroup);

										// Asks for up to 100000 events of every request type from
										// the start of the window, segmented by time and limited
										// to the selected event classes.
										GetEventsRecord eventsRec = new GetEventsRecord(compSysVM.GroupCompID, startTimeTicksTelroLor, endTimeTicksTelroLor,
											EventRequestTypeEnum.ALL, 100000, LimitTypeEnum.FromBeginning, SegmentationTypeEnum.TimeSegmentation, filtersContainer);

										// Skips a record that is already in the request, as judged
										// by the records' equality, for example when two groups
										// share a component ID.
										if (!req.GetRecords().Contains(eventsRec))
										{
											req.AddRecord(eventsRec);
										}
									}

									var reqTask = _communicationService.RequestAsync(req, ComponentsVM[0].ServerKey.RootURL);
									FENROBEXResultStatusPair<FENROBEXResponse> res = await reqTask;
									// Only an OK status with at least one record updates the UI;
									// otherwise the groups keep their current events until the
									// next poll.
									if (res.ResponseStatus == PQZStatus.OK && res.Response.RecordsCount > 0)
									{
										UpdateEventsInUI(selectedeventsClasses, res);
									}
									selectedeventsClasses = null;
								}
								catch (Exception ex)
								{
									UILoggerUtils.LogException(ex);
								}
							}
							// The delay takes the token, so a cancellation during the wait throws
							// TaskCanceledException. The outer catch logs it and the loop ends.
							await Task.Delay(DELAY_BETWEEN_EVENT_REQUESTS, token);
						}
					}
					catch (Exception ex)
					{
						UILoggerUtils.LogException(ex);
					}
				}, token);

			}
		}

		/// <summary>
		/// On the UI thread, matches each response record to the groups whose GroupCompID equals
		/// the record's ObjectID. It prunes each group's list, then adds the newest matching events
		/// and keeps at most 10 per group.
		/// </summary>
		private void UpdateEventsInUI(List<EventClass> selectedeventsClasses, FENROBEXResultStatusPair<FENROBEXResponse> res)
		{
			_dispatcher.Invoke(() =>
			{
				try
				{
					foreach (OverviewCompensationGroupViewModel compensationVM in ComponentsVM)
					{
						foreach (FENROBEXRecordBase eventRec in res.Response.GetRecords())
						{
							EventsRecord eventsRecord = eventRec as EventsRecord;
							if (eventsRecord != null && eventsRecord.ObjectID == compensationVM.GroupCompID)
							{
                                IEnumerable<EventBase> activeEventsContainer;
                                try
                                {
                                    // Takes the 10 newest PQEvent entries by start time. If that
                                    // query throws, every event in the container is used instead
                                    // and the exception is logged.
                                    activeEventsContainer = eventsRecord.GetEventsContainer().Where(x => x is PQEvent).OrderByDescending(x => x.StartTime).Take(10);
                                }
                                catch (Exception ex)
                                {
                                    activeEventsContainer = eventsRecord.GetEventsContainer().GetAllEvents();
                                    UILoggerUtils.LogException(ex);
                                }
								if (compensationVM.Events != null && compensationVM.Events.Count > 0)
								{
									foreach (EventBase evt in compensationVM.Events.ToList())
									{
										// Existing events of a class no longer selected are
										// dropped. Events of a selected class are dropped only
										// when they start before the record's start time, that is,
										// before the search window.
										if (selectedeventsClasses.Contains(evt.Class))
										{
											if (evt.StartTime.TicksTelroLor < eventsRecord.StartTime)
											{
												compensationVM.Events.Remove(evt);
											}
										}
										else
										{
											compensationVM.Events.Remove(evt);
										}
									}
								}
								if (activeEventsContainer != null && activeEventsContainer.Count() > 0)
								{
									foreach (EventBase evt in activeEventsContainer)
									{
										try
										{
											PQEvent evtAsFenrobex = evt as PQEvent;
											// An event with a feeder list that does not include
											// this group's feeder is skipped. An event with no
											// feeder list passes to every group on the component.
											if (evtAsFenrobex != null && evtAsFenrobex != null)
											{
												if (evtAsFenrobex.Feeders != null)
												{
													if (!evtAsFenrobex.Feeders.Contains(compensationVM.Feeder))
													{
														continue;
													}
												}
											}
										}
										catch (Exception ex)
										{
											UILoggerUtils.LogException(ex);
										}

										// Membership uses the event's equality, so an event
										// returned again on the next poll is not added twice.
										if (!compensationVM.Events.Contains(evt))
										{
											if (evt is PQEvent)
											{
												if (selectedeventsClasses.Contains(evt.Class))
												{
													compensationVM.Events.Add(evt);
												}
											}

										}
										// New events arrive newest first and are appended, so
										// removing index 0 drops the earliest-added item. For
										// example, a list of 10 that gains an 11th goes back to 10
										// by losing its first entry.
										if (compensationVM.Events.Count > 10)
										{
											compensationVM.Events.RemoveAt(0);
										}
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					UILoggerUtils.LogException(ex);
				}
			});
		}

		/// <summary>
		/// Converts the workspace search period into hours for the events window: LastHour is 1,
		/// LastDay is 24, LastWeek is 168 (7 × 24) and LastMonth is 720 (30 × 24). Any other value
		/// takes the default branch.
		/// </summary>
		private float ParseSearchForEventsEnumToNumberOfHours(FaultLocationTimePeriod timeToSearchForEventsEnum)
		{
			switch (timeToSearchForEventsEnum)
			{
				case FaultLocationTimePeriod.LastHour:
					return 1;
				case FaultLocationTimePeriod.LastDay:
					return 24;
				case FaultLocationTimePeriod.LastWeek:
					return 168;
				case FaultLocationTimePeriod.LastMonth:
					return 720;
				default:
					return 148;
			}
		}

		/// <summary>
		/// Raises no change notification. Every refresh loop reads it on each pass and requests
		/// data only while it is true; it is false after construction.
		/// </summary>
		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}

			set
			{
				_isSelected = value;
			}
		}

		/// <summary>
		/// Chooses how UpdateGroupsData builds group values: absolute values when false, values
		/// relative to nominal together with measured voltages when true. It takes effect on the
		/// next 2-second refresh.
		/// </summary>
		public bool IsRelativeChecked
		{
			get
			{
				return _isRelativeChecked;
			}

			set
			{
				_isRelativeChecked = value;
				RaisePropertyChanged("IsRelativeChecked");
			}
		}

		/// <summary>
		/// Registers a group in the three ID maps and starts the refresh loop for its GroupCompID
		/// the first time that ID is seen. For example, two groups with ID X on feeders 1 and 2:
		/// the first call creates the token source and starts the loop, the second only adds to the
		/// lists, and the loop then requests parameters for both feeders.
		/// </summary>
		private void StartRefreshComponentRTValues(OverviewCompensationGroupViewModel compensationGroupVM)
		{
			CancellationTokenSource token;
			bool startTask = false;
			if (_compIDToCancelationTokenSourceMap != null)
			{
				// A token source already present for the ID means a loop is already running or was
				// cancelled, so startTask stays false and no second loop starts.
				if (!_compIDToCancelationTokenSourceMap.TryGetValue(compensationGroupVM.GroupCompID, out token))
				{
					token = new CancellationTokenSource();
					_compIDToCancelationTokenSourceMap[compensationGroupVM.GroupCompID] = token;

					startTask = true;
				}

				if (_compIDToCompensationSystemVM != null)
				{
					if (!_compIDToCompensationSystemVM.ContainsKey(compensationGroupVM.GroupCompID))
					{
						_compIDToCompensationSystemVM[compensationGroupVM.GroupCompID] = new List<OverviewCompensationGroupViewModel>
						{
							compensationGroupVM
						};
					}
					else if (_compIDToCompensationSystemVM[compensationGroupVM.GroupCompID] != null)
					{
						_compIDToCompensationSystemVM[compensationGroupVM.GroupCompID].Add(compensationGroupVM);
					}
				}
				if (_compIDToFeeders != null)
				{
					if (!_compIDToFeeders.ContainsKey(compensationGroupVM.GroupCompID))
					{
						_compIDToFeeders[compensationGroupVM.GroupCompID] = new HashSet<uint>
						{
							compensationGroupVM.Feeder
						};
					}
					else
					{
						_compIDToFeeders[compensationGroupVM.GroupCompID].Add(compensationGroupVM.Feeder);
					}
				}
				if (startTask)
				{
					// The ID, token and server are captured once, so the loop keeps using the
					// server found at start even if the group's data changes later.
					Guid compID = compensationGroupVM.GroupCompID;
					CancellationToken cancellationToken = token.Token;
					Server server = _dataService.GetServer(compensationGroupVM.ServerKey);
					Task task = Task.Run(async () =>
					{
						try
						{
							while (true)
							{
								if (cancellationToken.IsCancellationRequested)
								{
									break;
								}

								try
								{
									// While the element is not selected the loop keeps waiting 2
									// seconds between passes but sends no request.
									if (IsSelected)
									{
										HashSet<NetworkFeederMeasurementParameter> prmToReq = new HashSet<NetworkFeederMeasurementParameter>();
										if (_compIDToFeeders != null && _compIDToFeeders.ContainsKey(compID))
										{
											if (_compIDToFeeders[compID] != null)
											{
												// The reactive-power parameters use the 150–180
												// second sync interval, nominal phase voltage as
												// base and the Min average type. AddParameters
												// switches the voltage parameters to other settings.
												SyncInterval si = new SyncInterval(IntervalSynchronized._150_180_SEC_SYNC);
												CalculationBase prmBase = CalculationBase.Nominal_Phase_Volt;
												AvgCalculationType ct = AvgCalculationType.Min;
												// Seven parameters per feeder go into a HashSet, so
												// duplicates collapse. For example, two feeders give
												// 14 parameters in one record.
												foreach (uint feeder in _compIDToFeeders[compID])
												{
													AddParameters(PhaseMeasurementEnum.Voltage_Fundamental_Magnitude_A_Phase, PhaseMeasurementEnum.Voltage_Fundamental_Magnitude_B_Phase,
														PhaseMeasurementEnum.Voltage_Fundamental_Magnitude_C_Phase, feeder, si, prmBase, ct, prmToReq);
												}
											}
										}

										FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
										req.AddRecord(new GetInstantDataRecord(compID, prmToReq));
										var reqTask = _communicationService.RequestAsync(req, compensationGroupVM.ServerKey.RootURL);
										FENROBEXResultStatusPair<FENROBEXResponse> reqResult = await reqTask;

										if (reqResult.ResponseStatus == PQZStatus.OK)
										{
											if (reqResult.Response.RecordsCount > 0)
											{
												// Only the first record of the response is read,
												// because the request holds a single record.
												FENROBEXRecordBase itemRecord = reqResult.Response.GetRecord(0);
												InstantDataRecord instantDR = itemRecord as InstantDataRecord;

												if (instantDR != null)
												{
													if (instantDR.MeasurementContainer.Count > 0)
													{
														// Checked again before marshaling, so a loop
														// cancelled while awaiting the response does not
														// write values into groups that were removed
														// meanwhile.
														if (!cancellationToken.IsCancellationRequested)
														{
															_dispatcher.Invoke(() =>
															{
																try
																{
																	// The same parameter set that was requested is
																	// passed along, so UpdateGroupsData looks up exactly
																	// the keys that were asked for.
																	UpdateGroupsData(compID, prmToReq.ToList(), instantDR);
																}
																catch (Exception ex)
																{
																	UILoggerUtils.LogException(ex);
																}
															}
															);
														}
													}
												}
											}
										}
									}
								}
								catch (Exception ex)
								{
									UILoggerUtils.LogException(ex);
								}
								// The delay takes the token, so a cancellation ends the wait with
								// an exception. The outer catch logs it and the task completes.
								await Task.Delay(2000, cancellationToken);
							}
						}
						catch (Exception ex)
						{
							UILoggerUtils.LogException(ex);
						}

                    }, cancellationToken);
				}
			}
		}

		/// <summary>
		/// Adds seven parameters for one feeder: Q1, Q2, Q3 and Q total with the given sync
		/// interval and base, then the three given voltage phases with minute sync and reference
		/// base. The voltage keys must match the ones TryGetMeasuredVoltageValue builds, because
		/// values are found by parameter equality.
		/// </summary>
		private static void AddParameters(PhaseMeasurementEnum phase1, PhaseMeasurementEnum phase2, PhaseMeasurementEnum phase3, uint feeder,
			SyncInterval si, CalculationBase prmBase, AvgCalculationType ct, HashSet<NetworkFeederMeasurementParameter> prmToReq)
		{
			NetworkFeederMeasurementParameter q1Prm = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.Q_1_Calculation,
				Group.Fundemental_Q, si, prmBase, QuantityEnum.QAVG, ct);
            NetworkFeederMeasurementParameter q2Prm = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.Q_2_Calculation,
				Group.Fundemental_Q, si, prmBase, QuantityEnum.QAVG, ct);
            NetworkFeederMeasurementParameter q3Prm = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.Q_3_Calculation,
				Group.Fundemental_Q, si, prmBase, QuantityEnum.QAVG, ct);
			NetworkFeederMeasurementParameter qTotalPrm = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.Q_Total_Calculaton,
				Group.Fundemental_Q, si, prmBase, QuantityEnum.QAVG, ct);


            // Reassigning the parameters changes only this method's local copies; the caller's
            // settings stay as they were.
            si = new SyncInterval(IntervalSynchronized.Minute_Sync);
            prmBase = CalculationBase.Reference_VALUE;

			NetworkFeederMeasurementParameter voltageAPrm = new NetworkFeederMeasurementParameter(0, 0, feeder, phase1, Group.NotDefine, si, prmBase, QuantityEnum.QAVG, ct);
			NetworkFeederMeasurementParameter voltageBPrm = new NetworkFeederMeasurementParameter(0, 0, feeder, phase2, Group.NotDefine, si, prmBase, QuantityEnum.QAVG, ct);
			NetworkFeederMeasurementParameter voltageCPrm = new NetworkFeederMeasurementParameter(0, 0, feeder, phase3, Group.NotDefine, si, prmBase, QuantityEnum.QAVG, ct);

			prmToReq.Add(q1Prm);
			prmToReq.Add(q2Prm);
			prmToReq.Add(q3Prm);
			prmToReq.Add(qTotalPrm);

			prmToReq.Add(voltageAPrm);
			prmToReq.Add(voltageBPrm);
			prmToReq.Add(voltageCPrm);
		}

		/// <summary>
		/// Runs on the UI thread for one component ID and updates every group registered under it.
		/// It parses the stored configuration to find the group's solution and group settings. It
		/// then sets Q1, Q2, Q3 and Q total from the values whose feeder matches the group, and in
		/// relative mode rebuilds Q total from the three phases.
		/// </summary>
		private void UpdateGroupsData(Guid compID, List<NetworkFeederMeasurementParameter> prmToReq, InstantDataRecord instantDR)
		{
			if (_compIDToCompensationSystemVM != null && _compIDToCompensationSystemVM.ContainsKey(compID))
			{
				foreach (OverviewCompensationGroupViewModel compSysVM in _compIDToCompensationSystemVM[compID])
				{
					try
					{
						string configuration = string.Empty;
						SolutionConfigurations solutionConf = null;
						// The configuration XML is parsed again for each group on every update. A
						// parse failure is logged and leaves solutionConf null.
						if (_serverToConfigurations != null && _serverToConfigurations.ContainsKey(compSysVM.ServerKey))
						{
							configuration = _serverToConfigurations[compSysVM.ServerKey];
							try
							{
								List<SolutionConfigurations> parsedConfigurationList = SolutionXMLUtils.ReadXML(configuration);
								// The solution is matched by name to the group's CompVirtualName,
								// and the group within it is matched by UID.
								solutionConf = parsedConfigurationList.FirstOrDefault(x => x.SolutionName == compSysVM.CompVirtualName);
							}
							catch (Exception ex)
							{
								UILoggerUtils.LogException(ex);
							}
						}
						GroupConfigurations group = null;
						if (solutionConf != null && solutionConf.GroupsData != null && solutionConf.GroupsData.Count > 0)
						{
							group = solutionConf.GroupsData.FirstOrDefault(x => x.UID == compSysVM.UID);
						}
						MeasurementParameterAndValue v1Val = null;
						MeasurementParameterAndValue v2Val = null;
						MeasurementParameterAndValue v3Val = null;

						foreach (NetworkFeederMeasurementParameter prm in prmToReq)
						{
							MeasurementParameterAndValue prmValue;
							if (instantDR.MeasurementContainer.TryGetValue(prm, out prmValue))
							{
								// One request holds parameters for every feeder under the ID, so
								// each group keeps only the values for its own feeder.
								if (compSysVM.Feeder == prm.FeederNumber)
								{
									float value;
                                    // These settings must equal the voltage settings used in
                                    // AddParameters, or the voltage lookup finds no value.
                                    SyncInterval si = new SyncInterval(IntervalSynchronized.Minute_Sync);
                                    CalculationBase prmBase = CalculationBase.Reference_VALUE;
                                    switch (prm.Phase)
									{
										case PhaseMeasurementEnum.Q_1_Calculation:
											if (prmValue != null)
											{
												if (prmValue.MeasurementValue != null)
												{
													// The value is parsed from its text form. A value
													// that does not parse is skipped and leaves the
													// previous value in place.
													if (float.TryParse(prmValue.MeasurementValue.ToString(), out value))
													{
														if (!IsRelativeChecked)
														{
															compSysVM.Q1Val = new GroupValueViewModel(value, compSysVM.GroupNominal, compSysVM.GroupWarning);
														}
														else
														{
															// In relative mode the matching phase voltage is
															// kept in v1Val so that the network voltage for Q
															// total can be summed after the loop.
															MeasurementParameterAndValue measuredVoltage = TryGetMeasuredVoltageValue(instantDR, compSysVM, prm, si, prmBase, prm.Phase);
															v1Val = measuredVoltage;
															compSysVM.Q1Val = new GroupValueViewModel(value, compSysVM.GroupNominal, compSysVM.GroupWarning, solutionConf, group, measuredVoltage, true);
														}
													}
												}
											}
											break;
										case PhaseMeasurementEnum.Q_2_Calculation:
											if (prmValue != null)
											{
												if (prmValue.MeasurementValue != null)
												{
													if (float.TryParse(prmValue.MeasurementValue.ToString(), out value))
													{
														if (!IsRelativeChecked)
														{
															compSysVM.Q2Val = new GroupValueViewModel(value, compSysVM.GroupNominal, compSysVM.GroupWarning);
														}
														else
														{
															MeasurementParameterAndValue measuredVoltage = TryGetMeasuredVoltageValue(instantDR, compSysVM, prm, si, prmBase, prm.Phase);
															v2Val = measuredVoltage;
															compSysVM.Q2Val = new GroupValueViewModel(value, compSysVM.GroupNominal, compSysVM.GroupWarning, solutionConf, group, measuredVoltage, true);
														}

													}
												}
											}
											break;
										case PhaseMeasurementEnum.Q_3_Calculation:
											if (prmValue != null)
											{
												if (prmValue.MeasurementValue != null)
												{
													if (float.TryParse(prmValue.MeasurementValue.ToString(), out value))
													{
														if (!IsRelativeChecked)
														{
															compSysVM.Q3Val = new GroupValueViewModel(value, compSysVM.GroupNominal, compSysVM.GroupWarning);
														}
														else
														{
															MeasurementParameterAndValue measuredVoltage = TryGetMeasuredVoltageValue(instantDR, compSysVM, prm, si, prmBase, prm.Phase);
															v3Val = measuredVoltage;
															compSysVM.Q3Val = new GroupValueViewModel(value, compSysVM.GroupNominal, compSysVM.GroupWarning, solutionConf, group, measuredVoltage, true);
														}

													}
												}
											}
											break;
										case PhaseMeasurementEnum.Q_Total_Calculaton:
											if (prmValue != null)
											{
												if (prmValue.MeasurementValue != null)
												{
													if (float.TryParse(prmValue.MeasurementValue.ToString(), out value))
													{
														if (!IsRelativeChecked)
														{
															compSysVM.QTotalVal = new GroupValueViewModel(value, compSysVM.GroupNominal, compSysVM.GroupWarning);
														}
														else
														{
															MeasurementParameterAndValue measuredVoltage = TryGetMeasuredVoltageValue(instantDR, compSysVM, prm, si, prmBase, prm.Phase);
															compSysVM.QTotalVal = new GroupValueViewModel(value, compSysVM.GroupNominal, compSysVM.GroupWarning, solutionConf, group, measuredVoltage, true, true);
														}

													}
												}
											}
											break;
									}
								}
							}
						}
						// The relative Q total is built from the three phases. Tolerance is the
						// sum of the phases' QRelativeToNominal and currtotal is the sum of their
						// PerUnit values. For example, PerUnit values of 45, 40 and 38 give 123,
						// which is above 120 and flags all three phases. A phase value that was
						// never set makes this throw; the exception is logged and Q total is left
						// as it was.
						if (IsRelativeChecked)
						{
                            float tolerance = 0;
							try
							{
                                tolerance = compSysVM.Q1Val.QRelativeToNominal + compSysVM.Q2Val.QRelativeToNominal + compSysVM.Q3Val.QRelativeToNominal;
								float currtotal = compSysVM.Q1Val.PerUnit + compSysVM.Q2Val.PerUnit + compSysVM.Q3Val.PerUnit;
								if (currtotal > 120)
								{
									compSysVM.Q1Val.ExceededPerUnitTotal = true;
									compSysVM.Q2Val.ExceededPerUnitTotal = true;
									compSysVM.Q3Val.ExceededPerUnitTotal = true;
								}
								float voltageNetwork = TryGetNetworkMeasuredForQTotal(v1Val, v2Val, v3Val);
								compSysVM.QTotalVal = new GroupValueViewModel(tolerance, compSysVM.GroupNominal, compSysVM.GroupWarning, solutionConf, group, null, true,
									true, voltageNetwork, currtotal);
							}
							catch (Exception ex)
							{
								UILoggerUtils.LogException(ex);
							}
						}
					}
					catch (Exception ex)
					{
						UILoggerUtils.LogException(ex);
					}
				}
			}
		}

		/// <summary>
		/// Adds the three phase voltages when all three lookups returned something; otherwise the
		/// result is 0. A value that is not a float value is skipped. For example, 230.1 + 229.8 +
		/// 231.0 gives 690.9.
		/// </summary>
		private float TryGetNetworkMeasuredForQTotal(MeasurementParameterAndValue v1Val, MeasurementParameterAndValue v2Val,
			MeasurementParameterAndValue v3Val)
		{
			float voltageNetwork = 0;
			if (v1Val != null && v2Val != null && v3Val != null)
			{
				if (v1Val.MeasurementValue != null)
				{
					FENROBEXValue<float> v1ValAsFloat = v1Val.MeasurementValue as FENROBEXValue<float>;
					if (v1ValAsFloat != null)
					{
						voltageNetwork += v1ValAsFloat.Value;
					}
				}
				if (v2Val.MeasurementValue != null)
				{
					FENROBEXValue<float> v2ValAsFloat = v2Val.MeasurementValue as FENROBEXValue<float>;
					if (v2ValAsFloat != null)
					{
						voltageNetwork += v2ValAsFloat.Value;
					}
				}
				if (v3Val.MeasurementValue != null)
				{
					FENROBEXValue<float> v3ValAsFloat = v3Val.MeasurementValue as FENROBEXValue<float>;
					if (v3ValAsFloat != null)
					{
						voltageNetwork += v3ValAsFloat.Value;
					}
				}
			}
			return voltageNetwork;
		}

		/// <summary>
		/// Builds the voltage parameter that belongs to a Q phase and looks it up in the response.
		/// Q1, Q2 and Q3 map to fundamental magnitude on phases A, B and C. Any other phase,
		/// including Q total, keeps RMS phase A, which is not among the parameters AddParameters
		/// requests.
		/// </summary>
		private static MeasurementParameterAndValue TryGetMeasuredVoltageValue(InstantDataRecord instantDR, OverviewCompensationGroupViewModel compSysVM,
			NetworkFeederMeasurementParameter prm, SyncInterval si, CalculationBase prmBase, PhaseMeasurementEnum phase)
		{
			PhaseMeasurementEnum networkPhaseFromCompensation = PhaseMeasurementEnum.Voltage_RMS_A_Phase;
			switch (phase)
			{
				case PhaseMeasurementEnum.Q_1_Calculation:
					networkPhaseFromCompensation = PhaseMeasurementEnum.Voltage_Fundamental_Magnitude_A_Phase;
					break;
				case PhaseMeasurementEnum.Q_2_Calculation:
					networkPhaseFromCompensation = PhaseMeasurementEnum.Voltage_Fundamental_Magnitude_B_Phase;
					break;
				case PhaseMeasurementEnum.Q_3_Calculation:
					networkPhaseFromCompensation = PhaseMeasurementEnum.Voltage_Fundamental_Magnitude_C_Phase;
					break;
			}
			NetworkFeederMeasurementParameter networkMeasuredPrm = new NetworkFeederMeasurementParameter(0, 0, prm.FeederNumber, networkPhaseFromCompensation, Group.NotDefine, si, prmBase, QuantityEnum.QAVG,
				AvgCalculationType.Min);
            MeasurementParameterAndValue measuredVoltage;
            instantDR.MeasurementContainer.TryGetValue(networkMeasuredPrm, out measuredVoltage);
            return measuredVoltage;
		}
		
		/// <summary>
		/// Formats a voltage with the volt unit, or as a percentage of GroupNominal, using the
		/// localized culture and decimal places. For example, 115 against a nominal of 230 prints
		/// 50 with the percent unit. With a nominal of 0 the float division yields infinity or NaN
		/// rather than throwing.
		/// </summary>
		private static string UpdateValue(OverviewCompensationGroupViewModel compSysVM, float flVal, bool inPercent = false)
		{
			if (!inPercent)
			{
				return NumericFormatUtils.Format(flVal, FENROBEX.Translator.EnumHelper.Description(UnitsEnum.STD_VOLT),
					LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
			}
			else
			{
				return NumericFormatUtils.Format((flVal / compSysVM.GroupNominal) * 100,
					FENROBEX.Translator.EnumHelper.Description(UnitsEnum.Percentage), LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), 
					LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
			}
		}

		/// <summary>
		/// Leaving the overview module cancels every refresh loop, the events loop and the
		/// configuration loop, and clears the ID maps and stored configurations. The groups
		/// themselves stay in ComponentsVM, so returning to the module re-registers each shown
		/// group, which restarts its loop, then restarts the events and configuration loops.
		/// </summary>
		private void OnChangingModule(ChangeModulesEventsArgs args)
		{
			if (args != null)
			{
				if (args.ModuleCode != "OverviewModule")
				{
					if (_compIDToCancelationTokenSourceMap != null)
					{
						foreach (var keyValPair in _compIDToCancelationTokenSourceMap)
						{
							keyValPair.Value?.Cancel();
						}
						// Clearing the token sources means the next StartRefreshComponentRTValues
						// call for each ID creates a fresh source and starts a new loop.
						_compIDToCancelationTokenSourceMap?.Clear();
						_compIDToCompensationSystemVM?.Clear();
						_eventRequestTokenSource?.Cancel();
						_serverConfsRequestTokenSource?.Cancel();
						_compIDToFeeders?.Clear();
						if (_serverToConfigurations != null)
						{
							_serverToConfigurations.Clear();
						}
					}
				}
				else
				{
					// Each group's start is guarded separately, so one failing group does not stop
					// the others from being registered.
					if (ComponentsVM != null && ComponentsVM.Count > 0)
					{
						foreach (OverviewCompensationGroupViewModel comp in ComponentsVM)
						{
							try
							{
								StartRefreshComponentRTValues(comp);
							}
							catch (Exception ex)
							{
								UILoggerUtils.LogException(ex);
							}
						}
						try
						{
							StartRequestForEvents();
						}
						catch (Exception ex)
						{
							UILoggerUtils.LogException(ex);
						}
					}
					// Called even when no group is shown yet, so a server already in the bag can
					// supply the first configuration.
					CheckIfServerConfigurationHasChanged();
				}
			}
		}

        public DelegateCommand ShowEventsConfigurationsCommand { get; set; }

        #endregion

        #region Commands
        public ICommand OpenTagsCommand { get; set; }

        #endregion

        public TagsSelectionViewModel TagsSelectionVM { get; private set; }

        #region IOverviewElement Members

        /// <summary>
        /// Cancels every refresh loop and the events loop, and empties the group and feeder maps.
        /// </summary>
        public void CleanUp()
        {
            foreach (var keyValuePair in _compIDToCancelationTokenSourceMap)
            {
                keyValuePair.Value.Cancel();
            }
            _compIDToCompensationSystemVM.Clear();
            _compIDToFeeders?.Clear();
			_eventRequestTokenSource?.Cancel();
        }

        public OverviewElementType ElementType
        {
            get { return OverviewElementType.CompensationSystem; }
        }

        /// <summary>
        /// The clone receives only the toolbar location; groups and running loops are copied
        /// separately through CopyDefinitions.
        /// </summary>
        public IOverviewElement Clone()
        {
            return new CompensationSystemViewModel(Location);
        }

        public void AddComponents(IEnumerable<OverviewComponentViewModel> componentsToAdd, bool onDrop)
        {
        }

        public void RemoveComponents(IEnumerable<Guid> componentsToRemove, EventArgs args)
        {
        }

        public void CleanMapFromComponents()
        {
        }

        public ToolBarLocation Location { get; set; }

        public TreeViewModel ComponentsTree { get; protected set; }

        /// <summary>
        /// Replacing the collection raises PropertyChanged; the loops read this property on every
        /// pass, so they pick up the new collection on their next run.
        /// </summary>
        public ObservableCollection<OverviewCompensationGroupViewModel> ComponentsVM
        {
            get
            {
                return _componentsVM;
            }
            set
            {
                _componentsVM = value;
                RaisePropertyChanged("ComponentsVM");
            }
        }

        public void CopyDefinitions(IOverviewElement overviewElement)
        {
        }

        /// <summary>
        /// Copies groups only when the source is a CompensationSystemViewModel; any other element
        /// type is ignored.
        /// </summary>
        public void CopyDefinitions(IOverviewElement overviewElement, bool centerComponents = false, bool provideShadowCopyOfComponents = true)
        {
            if (overviewElement != null)
            {
                if (overviewElement is CompensationSystemViewModel)
                {
                    CompensationSystemViewModel compensationSystemVM = overviewElement as CompensationSystemViewModel;
                    CopyCompensationSystemSettings(compensationSystemVM);
                }
            }
        }

        /// <summary>
        /// Builds a new group for each source group with the same server, IDs, feeder, names,
        /// topology, current values, limits, configuration list and UID, adds it, and registers it
        /// for refresh. The events loop is then restarted once for the whole set.
        /// </summary>
        private void CopyCompensationSystemSettings(CompensationSystemViewModel compensationSystemVM)
        {
            if (compensationSystemVM.ComponentsVM != null)
            {
                foreach (OverviewCompensationGroupViewModel comp in compensationSystemVM.ComponentsVM)
                {
                    List<SolutionConfigurations> confs = null;
                    if (comp.SolutionConfigurations != null)
                    {
                        confs = comp.SolutionConfigurations;
                    }
                    OverviewCompensationGroupViewModel toAdd = new OverviewCompensationGroupViewModel(
                        comp.Server, comp.ServerKey, comp.G3ControllerCompID, comp.GroupCompID, comp.Feeder,
                        comp.CompVirtualName, comp.Topology, comp.Group, comp.Q1Val, comp.Q2Val, comp.Q3Val,
                        comp.QTotalVal, comp.GroupNominal, comp.GroupWarning, confs, null, comp.UID);
                    // The group is added before refresh registration, and a failure in
                    // registration is logged without undoing the add.
                    ComponentsVM.Add(toAdd);
                        try
                        {
                            StartRefreshComponentRTValues(toAdd);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                    
                }
                try
                {
                    // Restarted once after all groups are in place, since the events loop reads
                    // ComponentsVM on every pass.
                    StartRequestForEvents();
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }
        }

        public void TrySearch(string searchCriteria)
        {
        }

        public void AddComponentsToLineDiagram(IEnumerable<OverviewComponentViewModel> componentsToAdd, bool onDrop = false)
        {
        }

        /// <summary>
        /// Always reports no unsaved changes, since nothing here is edited by the user.
        /// </summary>
        public bool HasChanges()
        {
            return false;
        }

        #endregion

        #region Events handlers

        /// <summary>
        /// Routes server notifications by type. An added-server event is ignored. A removal drops
        /// that server's groups on the UI thread. A connected data update loads the server's
        /// groups. A component update drops groups whose controller component was removed. Any
        /// exception is logged.
        /// </summary>
        public void OnServerDataUpdated(BaseDataUpdatedEventArgs ea)
        {
            try
            {
                if (!(ea is ServerAddedEventArgs))
                {
                    ServerRemovedEventArgs serverRemovedArgs = ea as ServerRemovedEventArgs;

                    if (serverRemovedArgs != null)
                    {
                        _dispatcher.Invoke(() =>
                        {
							try
							{
								if (_dataService != null && ComponentsVM != null && ComponentsVM.Count > 0)
								{
									// Iterates over a snapshot so that groups can be removed from
									// ComponentsVM inside the loop.
									foreach (OverviewCompensationGroupViewModel compensationVM in ComponentsVM.ToList())
									{
										if (compensationVM.ServerKey.Equals(serverRemovedArgs.ServerKey))
										{
											ComponentsVM.Remove(compensationVM);
										}
									}
								}
							}
							catch (Exception ex)
							{
								UILoggerUtils.LogException(ex);
							}
                        });
                    }
                    else
                    {
                        ServerDataUpdatedEventArgs serverDataUpdatedArgs = ea as ServerDataUpdatedEventArgs;
                        if (serverDataUpdatedArgs != null)
                        {
                            if (_dataService != null)
                            {
                                // Only the CONNECTED state loads groups; any other connection
                                // state leaves the shown groups unchanged.
                                if (serverDataUpdatedArgs.ServerConnectionState == ConnectionState.CONNECTED)
                                {
                                    Server currServer = _dataService.GetServer(serverDataUpdatedArgs.ServerKey);
                                    try
                                    {
                                        if (_securityService != null)
                                        {
                                            // The security check only decides whether the server
                                            // joins the bag used by the configuration loop. A
                                            // failing check, or one that throws, still lets
                                            // AddControllerGroups load the server's groups.
                                            if (_securityService.Validate(SecurityActions.G3_CONTROLLER_VIEW_MODE, currServer.InnerID, currServer.URL) == SecurityState.ALLOW)
                                            {
                                                if (_serversSupportCompensationSystem != null)
                                                {
                                                    // The bag accepts duplicates, so a server that
                                                    // reports CONNECTED more than once is added more
                                                    // than once.
                                                    _serversSupportCompensationSystem.Add(currServer);
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    AddControllerGroups(currServer);
                                }
                            }
                        }
                        else
                        {
                            ComponentsDataUpdatedEventArgs compData = ea as ComponentsDataUpdatedEventArgs;
                            if (compData != null)
                            {
                                if (compData.AddedComponents != null && compData.AddedComponents.Count > 0)
                                {
                                    foreach (Tuple<Guid, List<ConfigurationParameterAndValue>> newComponentData in compData.AddedComponents)
                                    {
                                    }
                                }
                                if (compData.RemovedComponents != null && compData.RemovedComponents.Count > 0)
                                {
                                    _dispatcher.Invoke(() =>
                                    {
                                        try
                                        {
                                            foreach (Guid compID in compData.RemovedComponents)
                                            {
                                                if (ComponentsVM != null)
                                                {
                                                    foreach (OverviewCompensationGroupViewModel compVM
                                                       in ComponentsVM.ToList())
                                                    {
                                                        // Matches on the controller component ID, not on
                                                        // GroupCompID.
                                                        if (compVM.G3ControllerCompID == compID)
                                                        {
                                                            ComponentsVM.Remove(compVM);
                                                        }
                                                    }
                                                }

                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Builds a configuration request on the calling thread, sends it on the thread pool and
        /// parses the returned solution XML. On the UI thread it creates one group per configured
        /// group in every solution and adds those not yet shown.
        /// </summary>
        private void AddControllerGroups(Server server)
        {
            if (_dataService != null)
            {
                FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                GetInstantConfigurationRecord confRequestRecord = new GetInstantConfigurationRecord(null);
                confRequestRecord.AddCnfiguration(new CustomConfiguration("Solution_SolutionsConfiguration", FENROBEXType.STRING));
                req.AddRecord(confRequestRecord);
                Task.Run(async () =>
                {
                    // The request goes to the root server's URL with the root server's session. A
                    // non-OK status or an empty response adds nothing, and this method makes no
                    // retry.
                    var reqTask = _communicationService.RequestAsync(req, server.RootServer.URL);
                    FENROBEXResultStatusPair<FENROBEXResponse> reqResult = await reqTask;

                    if (reqResult.ResponseStatus == PQZStatus.OK)
                    {
                        if (reqResult.Response.RecordsCount > 0)
                        {
                            string configuration = null;
                            foreach (FENROBEXRecordBase rec in reqResult.Response.GetRecords())
                            {
                                InstantConfigurationRecord confRec = rec as InstantConfigurationRecord;
                                if (confRec != null && confRec.Configuration != null)
                                {
                                    if (confRec.Configuration.TryGetConfigurationValue(new CustomConfiguration("Solution_SolutionsConfiguration", FENROBEXType.STRING),
                                        out configuration))
                                    {
                                        // An empty configuration string adds nothing here. A parse
                                        // failure is logged, and no groups are added for that
                                        // response.
                                        if (!string.IsNullOrEmpty(configuration))
                                        {
                                            try
                                            {
                                                var solutionConfs = SolutionXMLUtils.ReadXML(configuration);
                                                if (solutionConfs != null && solutionConfs.Count > 0)
                                                {
                                                    _dispatcher.Invoke(() =>
                                                    {
                                                        try
                                                        {
                                                            foreach (SolutionConfigurations sol in solutionConfs)
                                                            {

                                                                foreach (GroupConfigurations group in sol.GroupsData)
                                                                {
                                                                    var compSysVM = CreateCompenstationSystemVM(server, solutionConfs, sol, group);
                                                                    // Duplicates are judged by the group view model's
                                                                    // equality, so a server that reconnects does not add
                                                                    // its groups twice when equality holds.
                                                                    if (ComponentsVM != null && !ComponentsVM.Contains(compSysVM))
                                                                    {
                                                                        // Registration comes before the add; the loop sends
                                                                        // requests only while IsSelected is true, so the
                                                                        // order has no visible effect on the first values.
                                                                        StartRefreshComponentRTValues(compSysVM);
                                                                        ComponentsVM.Add(compSysVM);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            UILoggerUtils.LogException(ex);
                                                        }
                                                    });
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                UILoggerUtils.LogException(ex);
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Item1 of ComponentAndFeederID becomes the group component ID and Item2 the feeder
        /// number. The topology comes from the component's feeder map and stays NOT_DEFINED when
        /// the server has no such component. All four values start at 0 with the group's capacitor
        /// nominal and warning percent, and the controller ID is Guid.Empty.
        /// </summary>
        private static OverviewCompensationGroupViewModel CreateCompenstationSystemVM(Server server, List<SolutionConfigurations> solutionConfs, SolutionConfigurations sol, GroupConfigurations group)
        {
            float warningLimit = group.GroupWarningPercent;
            float nominalCap = group.CapacitorNominal;
            TopologyEnum feederTopology = TopologyEnum.NOT_DEFINED;
            Component comp;
            if (server.TryGetComponent(group.ComponentAndFeederID.Item1, out comp))
            {
                comp.FeederToTopologyMap.TryGetValue(group.ComponentAndFeederID.Item2, out feederTopology);
            }

            return new OverviewCompensationGroupViewModel(server, server.GetServerCompositeKey(), Guid.Empty, group.ComponentAndFeederID.Item1, group.ComponentAndFeederID.Item2,
                sol.SolutionName, feederTopology, group.GroupName, new GroupValueViewModel(0, nominalCap, warningLimit),
                new GroupValueViewModel(0, nominalCap, warningLimit), new GroupValueViewModel(0, nominalCap, warningLimit),
                new GroupValueViewModel(0, nominalCap, warningLimit), nominalCap, warningLimit, solutionConfs, null, group.UID);
        }
        #endregion

        #region IViewModel Members

        /// <summary>
        /// Translated text with an English fallback; assignments to the setter are ignored.
        /// </summary>
        public string ToolTip
        {
            get { return FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Info_OverviewMap_CompensationSystem", "Compensation system"); }
            set { }
        }
        #endregion

        #region IOverviewElement Members

        /// <summary>
        /// Set true in the constructor; raises PropertyChanged so bound controls can react to
        /// license changes.
        /// </summary>
        public bool IsAllowedByLicense
        {
            get
            {
                return _isAllowedByLicense;
            }
            set
            {
                _isAllowedByLicense = value;
                RaisePropertyChanged("IsAllowedByLicense");
            }
        }

        #endregion
    }
}

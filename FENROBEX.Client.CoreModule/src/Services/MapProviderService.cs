/*
 * Keeps a fixed table from MapProviderType codes to GMap.NET provider objects and tracks which
 * code is current. At construction it reads the saved provider code from the client workspace and
 * asks each root server whether that code is among its enabled map providers; on the first match
 * it fetches a license through a separate operation request and makes that code current, otherwise
 * the current code stays Empty. While nothing is resolved, every ServerDataUpdatedEvent that
 * reports a LoggedIn server retries the lookup and, on success, publishes MapProviderChangedEvent.
 * Other methods ask servers for their available or enabled provider lists synchronously, with
 * async/await or through callbacks. The multi-server variant gathers per-server results in a
 * shared container and calls the caller back once that container reports it is finished.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GMap.NET.MapProviders;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Map;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Translator;

namespace FENROBEX.Client.CoreModule.Services
{
	/// <summary>
	/// Shared creation policy makes MEF hand one instance to every importer, so the current
	/// provider and resolved flag are common to all of them.
	/// </summary>
	[Export(typeof(IMapProviderService))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public class MapProviderService : IMapProviderService
	{
		#region Private Members

		/// <summary>
		/// Key into _mapProviders. It is Empty until a saved code is confirmed by a server, or
		/// until SetCurrentProvider assigns one.
		/// </summary>
		private MapProviderType _currentProvider;
		private IEventAggregator _eventAggregator;
		private IDataService _dataService;
		/// <summary>
		/// Filled once by InitMapProviders and never changed afterwards.
		/// </summary>
		private readonly Dictionary<MapProviderType, GMapProvider> _mapProviders;
		private ICommunicationService _communicationService;
		private ILoggerFacade _logger;
		/// <summary>
		/// Becomes true once a provider has been confirmed and licensed; after that OnServerUpdates
		/// stops querying servers.
		/// </summary>
		private bool _isProviderResolved;
		private IDialogController _dialogController;

		#endregion Private Members

		#region Ctor

		[ImportingConstructor]
		public MapProviderService(IEventAggregator eventAggregator, ICommunicationService communicationService, ILoggerFacade logger, IDataService dataService, IDialogController dialogController)
		{
			_eventAggregator = eventAggregator;
			_dataService = dataService;
			_communicationService = communicationService;
			_mapProviders = new Dictionary<MapProviderType, GMapProvider>();
			_logger = logger;
			_isProviderResolved = false;

			//Prism Event Factory

			_eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerUpdates);

			_dialogController = dialogController;

			//Possible proxy access
			GMapProvider.AuthenticationNeededEvent += AuthenticationNeededHandler;

			// InitMapProviders must run first, because TryToSetCurrentProvider looks the saved
			// code up in _mapProviders and stops searching when it is missing.
			InitMapProviders();
			TryToSetCurrentProvider();
		}

		#endregion Ctor

		#region IMapService Members

		/// <summary>
		/// Get current provider
		/// </summary>
		/// <returns></returns>
		public GMapProvider GetCurrentGMapProvider()
		{
			// A code missing from the table falls back to EmptyProvider instead of failing.
			if (_mapProviders.TryGetValue(_currentProvider, out var prov))
			{
				return prov;
			}

			return GMapProviders.EmptyProvider;
		}

		/// <summary>
		/// Set current map provider
		/// </summary>
		/// <param name="newProviderCode"></param>
		public void SetCurrentProvider(MapProviderType newProviderCode)
		{
			// Choosing the code that is already current does nothing: nothing is saved and no
			// event is published.
			if (_currentProvider != newProviderCode)
			{
				// The field changes before the try, so if saving or publishing throws, the new
				// code stays in memory and the exception is only logged.
				_currentProvider = newProviderCode;

				try
				{
					FENROBEXClientWorkspace.Instance.MapProviders.CurrentProvider.ProviderCode = newProviderCode;
					FENROBEXClientWorkspace.Instance.Save();
					_eventAggregator.GetEvent<MapProviderChangedEvent>().Publish(new MapProviderChangedArgs(GetCurrentGMapProvider()));
				}
				catch (Exception e)
				{
					_logger.Log($"MapProviderService.SetCurrentProvider {e.Message}", Category.Exception, Priority.Medium);
				}
			}
		}

		/// <summary>
		/// Get list of map providers available for server
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public IEnumerable<MapProvider> GetListOfServerMapProviders(ServerCompositeKey key)
		{
			// Stays empty when the server is unknown, the request fails, the reply is an error
			// record or the value is absent.
			var list = new List<MapProvider>();

			var server = _dataService.GetServer(key);
			if (server == null)
			{
				return list;
			}

			var request = new FENROBEXRequest();
			request.SessionID = server.RootServer.SessionID;

			var record = new GetInstantConfigurationRecord(server.ID, new List<ConfigurationParameterBase>()
			{
				new StandardConfiguration(StandardConfigurationEnum.AvailableMapProviders, FENROBEXType.ServerObject)
			});

			request.AddRecord(record);

			// Blocking call to the server's own URL, whereas the async variants send to the root
			// server's URL.
			var resultResponsePair = _communicationService.Request(request, server.URL);
			if (resultResponsePair.ResponseStatus == PQZStatus.OK)
			{
				// Only one record was added to the request, so only the first reply record is
				// read.
				var rec = resultResponsePair.Response.GetRecord(0);
				if (rec is ErrorRecord)
				{
					return list;
				}

				InstantConfigurationRecord getInstantOpCompositionRecordResponse;
				if ((getInstantOpCompositionRecordResponse = rec as InstantConfigurationRecord) != null)
				{
					var opSon = new StandardConfiguration(StandardConfigurationEnum.AvailableMapProviders, FENROBEXType.ServerObject);

					if (getInstantOpCompositionRecordResponse.Configuration.TryGetConfigurationValue(opSon, out ListValuesContainer<string> values))
					{
						foreach (string dlMP in values)
						{
							var provider = new MapProvider(dlMP);
							list.Add(provider);
						}
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Raised by GMap.NET when a tile request needs proxy credentials; it opens the proxy
		/// settings dialog.
		/// </summary>
		private void AuthenticationNeededHandler(object o, GMapNeedProxyAuthenticationArgs args)
		{
			_dialogController.SetNetworkProxySettingsCommand.Invoke(string.Empty);
		}

		#endregion IMapService Members

		#region Service Methods

		/// <summary>
		/// Event handler when the server is updated
		/// </summary>
		/// <param name="args"></param>
		private void OnServerUpdates(BaseDataUpdatedEventArgs args)
		{
			try
			{
				// Only server-added and server-updated events carry a connection state, so other
				// update kinds return here.
				if (!(args is ServerAddedEventArgs) && !(args is ServerDataUpdatedEventArgs))
				{
					return;
				}

				var key = args.ServerKey;
				// Stays DISCONNECTED unless one of the two event types below supplies a state.
				var state = ConnectionState.DISCONNECTED;

				if (args is ServerAddedEventArgs)
				{
					state = (args as ServerAddedEventArgs).ServerConnectionState;
				}
				else if (args is ServerDataUpdatedEventArgs)
				{
					state = (args as ServerDataUpdatedEventArgs).ServerConnectionState;
				}

				//Try to resolveit if it's not resolved,
				if (state == ConnectionState.LoggedIn && !_isProviderResolved)
				{
					// A key that no longer maps to a server ends this attempt; the next LoggedIn
					// update tries again.
					var server = _dataService.GetServer(key);
					if (server == null)
					{
						return;
					}

					// Resolution starts from the code saved in the workspace, not from
					// _currentProvider.
					var mtype = FENROBEXClientWorkspace.Instance.MapProviders.CurrentProvider.ProviderCode;

					// This sends two blocking requests (enabled list, then license) inside the
					// event handler.
					if (TryResolveMapProvider(mtype, server, out var mapProvider))
					{
						// The flag is set only when the code also exists in the local table, so an
						// unknown code keeps later updates retrying.
						if (_mapProviders.TryGetValue(mtype, out var provider))
						{
							_isProviderResolved = true;

							provider.SetLicense(mapProvider.License);

							_currentProvider = mtype;

							// Publishing happens on a task started by Task.Factory, not inside
							// this handler.
							Task.Factory.StartNew(() =>
							{
								_eventAggregator.GetEvent<MapProviderChangedEvent>().Publish(new MapProviderChangedArgs(GetCurrentGMapProvider()));
							});
						}
					}
				}
			}
			catch (Exception e)
			{
				// Any failure is only logged, so the event subscription stays active for later
				// updates.
				e.LogException();
			}
		}

		/// <summary>
		/// TRy to set current provider form client
		/// </summary>
		private void TryToSetCurrentProvider()
		{
			var mapProvider = FENROBEXClientWorkspace.Instance.MapProviders.CurrentProvider.ProviderCode;

			try
			{
				// Reset first, so having no root servers or no matching server leaves the current
				// provider Empty.
				_currentProvider = MapProviderType.Empty;

				// Servers are tried in order and the first one that confirms the code wins.
				foreach (var server in _dataService.GetAllRootServers())
				{
					if (TryResolveMapProvider(mapProvider, server, out var mp))
					{
						// A code not in the local table ends the whole search, because other
						// servers could not change that outcome.
						if (!_mapProviders.TryGetValue(mapProvider, out var provider))
						{
							break;
						}

						_isProviderResolved = true;

						provider.SetLicense(mp.License);

						_currentProvider = mapProvider;

						break;
					}
				}
			}
			catch (Exception exc)
			{
				_logger.Log(exc.Message, Category.Exception, Priority.Medium);
			}
		}

		/// <summary>
		/// Resolve map provider
		/// </summary>
		/// <param name="pt"></param>
		/// <param name="server"></param>
		/// <param name="mapProvider"></param>
		/// <returns></returns>
		private bool TryResolveMapProvider(MapProviderType pt, Server server, out MapProvider mapProvider)
		{
			// Stays null on every false path.
			mapProvider = null;

			var request = new FENROBEXRequest();
			request.SessionID = server.RootServer.SessionID;

			var record = new GetInstantConfigurationRecord(server.ID, new List<ConfigurationParameterBase>()
			{
				new StandardConfiguration(StandardConfigurationEnum.EnabledMapProviders, FENROBEXType.ServerObject)
			});

			request.AddRecord(record);

			// A blocking request for the EnabledMapProviders setting of this server.
			var resultResponsePair = _communicationService.Request(request, server.URL);
			if (resultResponsePair.ResponseStatus == PQZStatus.OK)
			{
				var rec = resultResponsePair.Response.GetRecord(0);
				if (rec is ErrorRecord)
				{
					return false;
				}

				InstantConfigurationRecord getInstantOpCompositionRecordResponse;
				if ((getInstantOpCompositionRecordResponse = rec as InstantConfigurationRecord) != null)
				{
					var opSon = new StandardConfiguration(StandardConfigurationEnum.EnabledMapProviders, FENROBEXType.ServerObject);

					if (getInstantOpCompositionRecordResponse.Configuration.TryGetConfigurationValue(opSon, out ListValuesContainer<string> values))
					{
						// Collects the MapCode parsed from each returned string, so repeated
						// entries collapse into one.
						var dl = new HashSet<string>();

						foreach (string dlMP in values)
						{
							var provider = new MapProvider(dlMP);
							dl.Add(provider.MapCode);
						}

						// The enum member name is the code matched against the server list; for
						// example MapProviderType.GoogleMapProvider must appear as
						// "GoogleMapProvider".
						var mapCode = pt.ToString();

						if (dl.Contains(mapCode))
						{
							// Starts with an empty license string, which GetLicense overwrites
							// when the license request succeeds.
							mapProvider = new MapProvider(mapCode, true, string.Empty);

							// True is returned after this call whether or not a license was
							// obtained.
							GetLicense(server, mapProvider, rec);

							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Get license
		/// </summary>
		/// <param name="server"></param>
		/// <param name="mapProvider"></param>
		/// <param name="rec"></param>
		private void GetLicense(Server server, MapProvider mapProvider, FENROBEXRecordBase rec)
		{
			// The single parameter tells the server which map code the license is wanted for.
			var oper = new ConfigurationParameterAndValueContainer();
			oper.AddParamWithValue(StandardConfigurationEnum.MapCode, mapProvider.MapCode);

			var record = new OperationRequestRecord(server.ID, OperationType.GET_MAP_PROVIDER_LICENSE, oper);

			// Each license request gets a fresh GUID and uses the root server's session.
			var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
			request.AddRecord(record);

			var resultResponsePair = _communicationService.Request(request, server.RootServer.URL);
			if (resultResponsePair.ResponseStatus == PQZStatus.OK)
			{
				var res = resultResponsePair.Response.GetRecord(0);
				if (rec is ErrorRecord)
				{
					return;
				}

				OperationResponseRecord operationResponseRecord;
				// Any reply other than an OperationResponseRecord leaves the license untouched.
				if ((operationResponseRecord = res as OperationResponseRecord) != null)
				{
					if (operationResponseRecord.OperationConfigurationResult.Count > 0)
					{
						var license = operationResponseRecord.OperationConfigurationResult
							.GetConfigurationValue<string>(StandardConfigurationEnum.STD_MAP_PROVIDER_LICENSE);

						// Writes into the caller's MapProvider, which TryResolveMapProvider
						// returns and callers pass to SetLicense.
						mapProvider.License = license;
					}
				}
			}
		}

		/// <summary>
		/// Create GMapProviders
		/// </summary>
		private void InitMapProviders()
		{
			// Enum values not listed here have no GMap.NET provider, so GetCurrentGMapProvider
			// returns EmptyProvider for them.
			_mapProviders[MapProviderType.BingHybridMapProvider] = GMapProviders.BingHybridMap;
			_mapProviders[MapProviderType.BingMapProvider] = GMapProviders.BingMap;
			_mapProviders[MapProviderType.BingSatelliteMapProvider] = GMapProviders.BingSatelliteMap;
			_mapProviders[MapProviderType.GoogleMapProvider] = GMapProviders.GoogleMap;
			_mapProviders[MapProviderType.OpenCycleMap] = GMapProviders.OpenCycleMap;
			_mapProviders[MapProviderType.OviHybridMapProvider] = GMapProviders.OviHybridMap;
			_mapProviders[MapProviderType.OviMapProvider] = GMapProviders.OviMap;
			_mapProviders[MapProviderType.OviSatelliteMapProvider] = GMapProviders.OviSatelliteMap;
			_mapProviders[MapProviderType.OviTerrainMapProvider] = GMapProviders.OviTerrainMap;
			// Listing Empty lets a failed resolution still map to a real provider object.
			_mapProviders[MapProviderType.Empty] = GMapProviders.EmptyProvider;
		}

		/// <summary>
		/// Awaits the reply instead of blocking and reports a status alongside the list.
		/// </summary>
		public async Task<Tuple<PQZStatus, List<MapProvider>>> GetListOfServerMapProvidersAsync(ServerCompositeKey key)
		{
			// Becomes OK only once at least one provider is read; a missing server, an error
			// record or an empty list all return DataTimeout with an empty list.
			var statusTask = PQZStatus.DataTimeout;

			var mapProviders = new List<MapProvider>();

			var server = _dataService.GetServer(key);
			if (server != null)
			{
				var request = new FENROBEXRequest();
				var record = new GetInstantConfigurationRecord(server.ID, new List<ConfigurationParameterBase>()
				{
					new StandardConfiguration(StandardConfigurationEnum.AvailableMapProviders, FENROBEXType.ServerObject)
				});
				request.AddRecord(record);
				request.SessionID = server.RootServer.SessionID;

				var resultResponsePair = await _communicationService.RequestAsync(request, server.RootServer.URL);
				if (resultResponsePair.ResponseStatus == PQZStatus.OK)
				{
					var rec = resultResponsePair.Response.GetRecord(0);

					if (rec is ErrorRecord)
					{
						return new Tuple<PQZStatus, List<MapProvider>>(statusTask, mapProviders);
					}
					else if (rec is InstantConfigurationRecord)
					{
						InstantConfigurationRecord getInstantOpCompositionRecordResponse;
						if ((getInstantOpCompositionRecordResponse = rec as InstantConfigurationRecord) != null)
						{
							var opSon = new StandardConfiguration(StandardConfigurationEnum.AvailableMapProviders, FENROBEXType.ServerObject);

							if (getInstantOpCompositionRecordResponse.Configuration.TryGetConfigurationValue(opSon, out ListValuesContainer<string> values))
							{
								foreach (string dl in values)
								{
									var provider = new MapProvider(dl);

									mapProviders.Add(provider);

									statusTask = PQZStatus.OK;
								}
							}
						}
					}
				}
			}

			return new Tuple<PQZStatus, List<MapProvider>>(statusTask, mapProviders);
		}

		/// <summary>
		/// Callback form: the callback gets the key, a list or null, and an error description or
		/// null.
		/// </summary>
		public void GetListOfServerMapProvidersAsync(ServerCompositeKey key, Action<ServerCompositeKey, IEnumerable<MapProvider>, string> callback)
		{
			if (callback == null)
			{
				throw new ArgumentNullException("Callback");
			}

			var server = _dataService.GetServer(key);
			if (server == null)
			{
				// An unknown server is reported at once on the calling thread, without any
				// request.
				callback(key, null, PQZStatus.ServerNotFound.Description());
				return;
			}

			var request = new FENROBEXRequest();
			var record = new GetInstantConfigurationRecord(server.ID, new List<ConfigurationParameterBase>()
			{
				new StandardConfiguration(StandardConfigurationEnum.AvailableMapProviders, FENROBEXType.ServerObject)
			});
			request.AddRecord(record);
			request.SessionID = server.RootServer.SessionID;

			// The key is passed as request state; the lambda itself reads key from its enclosing
			// scope.
			_communicationService.RequestAsync(request, server.RootServer.URL, (response, requestID, state, status) =>
			{
				var list = new List<MapProvider>();
				if (status == PQZStatus.OK)
				{
					var rec = response.GetRecord(0);
					if (rec is ErrorRecord)
					{
						var ertRec = (ErrorRecord)rec;
						// The server's error status is turned into its description text for the
						// caller.
						callback(key, null, ertRec.Status.Description());
					}
					else
					{
						InstantConfigurationRecord getInstantOpCompositionRecordResponse;
						if ((getInstantOpCompositionRecordResponse = rec as InstantConfigurationRecord) != null)
						{
							var opSon = new StandardConfiguration(StandardConfigurationEnum.AvailableMapProviders, FENROBEXType.ServerObject);

							if (getInstantOpCompositionRecordResponse.Configuration.TryGetConfigurationValue(opSon, out ListValuesContainer<string> values))
							{
								foreach (string dl in values)
								{
									var provider = new MapProvider(dl);
									list.Add(provider);
								}

								// On success the error text is null and the list holds one entry
								// per returned string.
								callback(key, list, null);
							}
						}
						else
						{
							// A reply that is neither an error record nor a configuration record
							// is reported as DataTimeout.
							callback(key, null, PQZStatus.DataTimeout.Description());
						}
					}
				}
				else
				{
					callback(key, null, status.Description());
				}
			}, key);
		}

		/// <inheritdoc />
		public MapProvider GetCurrentFENROBEXProvider()
		{
			// The returned provider carries a null license, not the license fetched during
			// resolution.
			return _currentProvider == MapProviderType.Empty ? MapProvider.Empty : new MapProvider(_currentProvider.ToString(), true, null);
		}

		public void GetListOfEnabledMapProvidersFromListOfServers(IEnumerable<ServerCompositeKey> servers, Action<IEnumerable<MapProvider>, Dictionary<ServerCompositeKey, PQZStatus>> callback)
		{
			// The container is sized to the number of keys and counts completions against that
			// number; the sequence is enumerated twice, once here and once in the loop.
			var syncContainer = new SynchronizedMultiServerMapProvidersContainer(servers.Count());

			foreach (var key in servers)
			{
				// Element order must match the unpacking in GetListOfMapProvidersCallback:
				// container, key, callback.
				var state = new object[] { syncContainer, key, callback };

				var server = _dataService.GetServer(key);
				if (server != null)
				{
					var request = new FENROBEXRequest();
					// Each request gets its own GUID, since several run at once.
					request.ID = Guid.NewGuid();
					var record = new GetInstantConfigurationRecord(server.ID, new List<ConfigurationParameterBase>()
					{
						new StandardConfiguration(StandardConfigurationEnum.EnabledMapProviders, FENROBEXType.ServerObject)
					});
					request.AddRecord(record);
					request.SessionID = server.RootServer.SessionID;
					
					_communicationService.RequestAsync(request, server.RootServer.URL, GetListOfMapProvidersCallback, state);
				}
				else
				{
					// A missing server counts as finished right away, so if it is the last key the
					// caller is called back on this thread.
					syncContainer.AddError(key, PQZStatus.ServerNotFound);
					if (syncContainer.IsFinished)
					{
						callback(syncContainer.Providers, syncContainer.Errors);
					}
				}
			}
		}

		private void GetListOfMapProvidersCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
		{
			var list = new List<MapProvider>();

			// Rebuilds the context packed by GetListOfEnabledMapProvidersFromListOfServers; the
			// casts depend on that element order.
			var sta = state as object[];
			var synContainer = sta[0] as SynchronizedMultiServerMapProvidersContainer;
			var key = (ServerCompositeKey)sta[1];
			var callback = (Action<IEnumerable<MapProvider>, Dictionary<ServerCompositeKey, PQZStatus>>)sta[2];

			if (status == PQZStatus.OK)
			{
				var rec = response.GetRecord(0);
				if (rec is ErrorRecord)
				{
					var errRec = (ErrorRecord)rec;
					synContainer.AddError(key, errRec.Status);
				}
				else if (rec is InstantConfigurationRecord)
				{
					var igRec = (InstantConfigurationRecord)rec;

					var opSon = new StandardConfiguration(StandardConfigurationEnum.EnabledMapProviders, FENROBEXType.ServerObject);

					if (igRec.Configuration.TryGetConfigurationValue(opSon, out ListValuesContainer<string> values))
					{
						foreach (string dl in values)
						{
							var provider = new MapProvider(dl);
							list.Add(provider);
						}

						// Providers from every server that answers are merged in the shared
						// container.
						synContainer.AddMapProviders(list);
					}
					else
					{
						//Cannot retrieve list of provider
						synContainer.AddError(key, PQZStatus.DataTimeout);
					}
				}
				else
				{
					//Cannot retrieve list of provider
					synContainer.AddError(key, PQZStatus.DataTimeout);
				}
			}
			else
			{
				// Transport failures are stored under this server's key with their own status.
				synContainer.AddError(key, status);
			}

			// The reply that completes the count passes the caller the merged providers together
			// with the per-server errors.
			if (synContainer.IsFinished)
			{
				callback(synContainer.Providers, synContainer.Errors);
			}
		}
		#endregion Service Methods
	}
}

/*
 * Lists the map providers enabled on the root servers and lets the user pick one as the client's
 * current provider. The constructor asks the map provider service for providers across every root
 * server's composite key and passes MapProvidersCallback to receive them. That callback fills
 * AvailableProviders on the dispatcher thread and preselects the entry matching the service's
 * current provider. Each assignment to CurrentProvider keeps the previous value, and
 * IsProviderChanged compares the two map codes to decide whether there is anything to save.
 * SaveWorkspace sends the selection back to the service and drops the previous value so the
 * workspace reads as unchanged.
 */
using System;
using System.Linq;
using System.Threading;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SetupModule.ViewModels.Components;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Map;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    /// <summary>
    /// View model for the Map providers settings item
    /// </summary>
    public class MapProvidersSettingsWorkspaceViewModel : ClientSettingsWorkspaceViewModel
    {
        private readonly IMapProviderService _mapProviderService;

        private readonly IDataService _dataService;

        private MapProviderViewModel _mapProvider;
        /// <summary>
        /// Selection held before the latest assignment to CurrentProvider. It is null after the
        /// first assignment and after a successful save, and while it is null no change is
        /// reported.
        /// </summary>
        private MapProviderViewModel _oldMapProvider;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="mapProviderService"></param>
        public MapProvidersSettingsWorkspaceViewModel(IMapProviderService mapProviderService, IDataService dataService)
            : base(ClientSettingsTreeItemType.MapProviders.Description())
        {
            _mapProviderService = mapProviderService;
            _dataService = dataService;
            AvailableProviders = new ObservableCollection<MapProviderViewModel>();

            // The workspace is marked Loading before the request. An exception while reading the
            // servers or starting the request switches it to FailedToLoad and shows the exception
            // text.
            WorkspaceState = WorkspaceState.Loading;
            try
            {
                var sListToMapProviders = _dataService.GetAllRootServers().Select(s => s.GetServerCompositeKey());
                mapProviderService.GetListOfEnabledMapProvidersFromListOfServers(sListToMapProviders, MapProvidersCallback);
            }
            catch (Exception e)
            {
                WorkspaceState = WorkspaceState.FailedToLoad;
                ErrorMessage = e.Message;
            }
            
        }

        /// <summary>
        /// Available mapping services
        /// </summary>
        public ObservableCollection<MapProviderViewModel> AvailableProviders { get; private set; }

        /// <summary>
        /// Current provider
        /// </summary>
        public MapProviderViewModel CurrentProvider
        {
            get { return _mapProvider; }
            set
            {
                // Each set moves the prior selection into _oldMapProvider, so the comparison is
                // against the selection just before the last change. For example, picking B and
                // then going back to A leaves old B and current A, which still counts as a change.
                _oldMapProvider = _mapProvider;
                _mapProvider = value;
            }
        }

        /// <summary>
        /// Is changes exist
        /// </summary>
        /// <returns></returns>
        protected override bool IsChangesExistImpl()
        {
            return IsProviderChanged();
        }

        /// <summary>
        /// Is workspace can be saved
        /// </summary>
        /// <returns></returns>
        protected override bool IsWorkspaceCanBeSaved()
        {
            return IsProviderChanged();
        }
		
        /// <summary>
        /// Saves changes
        /// </summary>
        /// <param name="data"></param>
        /// <param name="cancelToken"></param>
        /// <param name="updateCallback"></param>
        /// <returns></returns>
        protected override Tuple<PQZStatus, string> SaveWorkspace(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            MapProviderType type;
            // The map code must parse as a MapProviderType name or value. If it does not, nothing
            // is sent to the service and the previous selection is kept, so the workspace still
            // shows changes.
            if (Enum.TryParse(CurrentProvider.MapProvider.MapCode, out type))
            {
                _mapProviderService.SetCurrentProvider(type);
                _oldMapProvider = null;
            };
            // InProcess with an empty message is returned whether or not the parse succeeded.
            return new Tuple<PQZStatus, string>(PQZStatus.InProcess, "");
		}

        /// <summary>
        /// No data is prepared for saving, because SaveWorkspace reads CurrentProvider directly and
        /// ignores its data argument.
        /// </summary>
        protected override object[] CreateDataForSavingWorkspace(bool reload)
        {
            return null;
        }

        /// <summary>
        /// Save message
        /// </summary>
        protected override string SaveWorkspaceMessage => string.Empty;

        private void MapProvidersCallback(IEnumerable<MapProvider> providers, Dictionary<ServerCompositeKey, PQZStatus> errors)
        {
            // Providers are shown unless errors were reported and no provider came back. With two
            // server errors and an empty list the callback does nothing. A null or empty error map
            // lets even an empty list through, which leaves only the empty entry.
            if (errors == null || errors.Count <= 0 || providers.Count() != 0)
            {
                try
                {
                    // The bound ObservableCollection is changed through Dispatcher.Invoke, so the
                    // additions run on the dispatcher's thread.
                    Dispatcher.Invoke(new Action<IEnumerable<MapProvider>>(delegate(IEnumerable<MapProvider> listOfProviders)
                    {
                        try
                        {
                            foreach (var mapProvider in listOfProviders)
                            {
                                AvailableProviders.Add(new MapProviderViewModel(mapProvider));
                            }

                            // The MapProvider.Empty entry is always appended last, after the
                            // server providers, so the lookup below can match it like any other
                            // entry.
                            AvailableProviders.Add(new MapProviderViewModel(MapProvider.Empty));

                            // Get current provider in PQSmart
                            var provider = _mapProviderService.GetCurrentFENROBEXProvider();
                            foreach (var streamingProtocol in AvailableProviders)
                            {
                                // The first entry whose MapProvider equals the service's current
                                // provider is selected. On the first assignment _oldMapProvider
                                // becomes null, so loading does not count as a change. If nothing
                                // matches, CurrentProvider stays unset.
                                if (streamingProtocol.MapProvider.Equals(provider))
                                {
                                    CurrentProvider = streamingProtocol;
                                    RaisePropertyChanged("CurrentProvider");
                                    break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            UILoggerUtils.LogException(e);
                        }

                    }), providers);
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
            }
        }

        private MapProviderViewModel SetCurrentMapProvider(MapProvider mapProvider)
        {
            return new MapProviderViewModel(mapProvider);
        }

        /// <summary>
        /// Returns false until there is a previous selection. Otherwise only the map codes are
        /// compared, so two entries with the same code count as unchanged.
        /// </summary>
        private bool IsProviderChanged()
        {
            if (_oldMapProvider == null)
                return false;
            return _oldMapProvider.MapProvider.MapCode != _mapProvider.MapProvider.MapCode;
        }
    }

}

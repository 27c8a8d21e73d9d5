/*
 * Lists a server's map providers so the user can enable or disable each one and set its license,
 * then hands back only the providers that changed. The server is looked up once in the
 * constructor, and its composite key is used both to fetch the providers and to tag the changed
 * set. The checkbox and license commands write straight into each provider's MapProvider object.
 * IsConfigurationChanged and GetUpdatedValues read the IsChanged flag of those same objects.
 * MapProviderViewModel wraps one provider with a translated display name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.ViewModules.Dialogs;
using FENROBEX.Client.SystemModule.Views.Dialogs;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Map;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class MapProviderViewModel
    {
        /// <summary>
        /// Prefixed to MapCode to form the translation key for a provider's display name.
        /// </summary>
        private const string MAP_PROVIDERS_PREFIX = "Inf_MapPRoviderType_";

        public MapProviderViewModel(MapProvider mapProvider)
        {
            // MapCode is passed as the default text for the prefixed key.
            this.ProviderName = Translator.TranslationManager.Instance.TranslateOrSetDefault(
                MAP_PROVIDERS_PREFIX + mapProvider.MapCode, mapProvider.MapCode); 
            this.IsEnabled = mapProvider.IsEnabled;
            this.MapProvider = mapProvider;
        }

        public string ProviderName { get; private set; }

        /// <summary>
        /// Copied from the provider at construction. Edits reach MapProvider.IsEnabled only when
        /// CheckUncheckCommnad runs.
        /// </summary>
        public bool IsEnabled { get; set; }

        public MapProvider MapProvider { get; private set; }
    }

    public class ServerMapProvidersViewModel : DynamicLoadedConfigurationGroupBase
    {
        private IMapProviderService _mapProviderService;
        private ICommunicationService _communicationService;
        private IDataService _service;
        private Server _server;

        private bool _isEditable = true;

        public ServerMapProvidersViewModel(
            BaseDataSourceConfiguration configuration,
            Dispatcher dispatcher)
            : base(
                configuration,
                TranslationManager.Instance.TranslateOrSetDefault("Setup_Title_MapsProviders", "Map providers"),
                dispatcher)
        {
            this.Providers = new ObservableCollection<MapProviderViewModel>();

            this.CheckUncheckCommnad = new DelegateCommand<MapProviderViewModel>(this.OnProviderSettingsChanged);
            this.SetLicenseCommnad = new DelegateCommand<MapProviderViewModel>(this.OnUpdateLicense);

            _mapProviderService = ServiceLocator.Current.GetInstance<IMapProviderService>();
            _communicationService = ServiceLocator.Current.GetInstance<ICommunicationService>();
            _service = ServiceLocator.Current.GetInstance<IDataService>();

            // Looked up once. Both the provider fetch and GetUpdatedValues use this server's
            // composite key.
            this._server = this._service.GetServer(configuration.ServerKey);

            // Providers load at construction from an async void method, so the list fills
            // after the constructor returns; load errors are shown as the group's error state.
            LoadMapProviders();
        }

        public ObservableCollection<MapProviderViewModel> Providers { get; set; }

        public System.Windows.Input.ICommand CheckUncheckCommnad { get; private set; }

        public System.Windows.Input.ICommand SetLicenseCommnad { get; private set; }

        private async void LoadMapProviders()
        {
            if (this.Providers == null)
            {
                this.Providers = new ObservableCollection<MapProviderViewModel>();
            }
            else
            {
                // Emptied before the fetch, so a failed reload leaves an empty list rather than
                // stale entries.
                this.Providers.Clear();
            }

            Tuple<FENROBEX.Data.Common.PQZStatus, List<MapProvider>> res;
            try
            {
                res = await this._mapProviderService.GetListOfServerMapProvidersAsync(this._server.GetServerCompositeKey());
            }
            catch (Exception ex)
            {
                // An exception puts the group into error state with the exception text, and the
                // list stays empty.
                this.VisualState = CommonUI.Enums.WizardVisualState.Error;
                this.NotificationMessage = ex.Message;
                return;
            }

            // A non-OK status adds nothing and sets no error state, so the list just stays empty.
            if (res.Item1 == FENROBEX.Data.Common.PQZStatus.OK)
            {
                foreach (var mapProviderInfo in res.Item2)
                {
                    this.Providers.Add(new MapProviderViewModel(mapProviderInfo));
                }
            }
        }

        /// <summary>
        /// Empties the list and fetches the providers again.
        /// </summary>
        public void ReloadProviders()
        {
            // LoadMapProviders is async void, so this returns before the list has been refilled.
            LoadMapProviders();
        }

        private void OnProviderSettingsChanged(MapProviderViewModel mp)
        {
            // Pushes the view model's flag into the provider object that IsChanged and
            // GetUpdatedValues read.
            mp.MapProvider.IsEnabled = mp.IsEnabled;
        }

        private void OnUpdateLicense(MapProviderViewModel mp)
        {
            MapProviderLicenseKeyDialog dialog = new MapProviderLicenseKeyDialog();
            KeyLicenseViewModelBase dataContext = new KeyLicenseViewModelBase(mp.MapProvider.License, mp.MapProvider.MapCode);

            dialog.DataContext = dataContext;

            // ShowDialog blocks until the dialog closes.
            dialog.ShowDialog();
            // The license is written back only when the dialog wasn't cancelled.
            if (!dataContext.IsCanceled)
            {
                mp.MapProvider.License = dataContext.GetLicense();
            }
        }

     

        #region Implementation of DynamicLoadedConfigurationGroupBase
        /// <summary>
        /// Only the response status is examined. A non-OK status sets the error state with its
        /// description, and the provider list is left as it is.
        /// </summary>
        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            var resp = await this.ConfigurationService.GetConfiguration(dsConf);
            if (resp.ResponseStatus != FENROBEX.Data.Common.PQZStatus.OK)
            {
                this.VisualState = CommonUI.Enums.WizardVisualState.Error;
                this.NotificationMessage = resp.ResponseStatus.Description();
            }
        }

        protected override Task StartRefresh(CancellationToken ct)
        {
            // Returns a completed task, so this group does no polling.
            return Task.FromResult(0);
        }

        public override bool IsConfigurationChanged()
        {
            // Returns true as soon as any provider reports IsChanged. An empty list gives false.
            foreach (var info in this.Providers)
            {
                if (info.MapProvider.IsChanged)
                {
                    return true;
                }
            }
            return false;
        }

        public override ChangedConfigurationsBase GetUpdatedValues()
        {
            // Collects only changed providers, in list order. If none changed, ChangedMapProviders
            // is an empty list, not null.
            ServerMapProvidersChangedConfiguration ret = new ServerMapProvidersChangedConfiguration();
            List<MapProvider> changedMapProviders = new List<MapProvider>();
            foreach (var info in this.Providers)
            {
                if (info.MapProvider.IsChanged)
                {
                    changedMapProviders.Add(info.MapProvider);
                }
            }

            ret.Group = Infrastructers.Enums.ServerConfigurationGroup.ServerMapProviders;
            // The same server composite key that was used to fetch the providers.
            ret.ServerKey = this._server.GetServerCompositeKey();
            ret.ChangedMapProviders = changedMapProviders;
            return ret;
        }
        #endregion
    }
}

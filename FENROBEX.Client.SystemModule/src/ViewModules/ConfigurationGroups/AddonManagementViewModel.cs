/*
 * A view model for a configuration group that lists the add-ons installed on a server and can
 * install, update or uninstall them. Each command calls the system controller synchronously. On
 * success it shows a working state and reloads the list on a background task through
 * LoadConfigurationImpl. That method clears Addons on the dispatcher, fetches the configuration
 * and passes it to ParseResponse, which adds one AddonViewModel per add-on string and flags
 * updates from the shared version table in FENROBEXClientGlobals. StartRefresh repeats the fetch
 * and parse every minute until its token is cancelled.
 */
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.AddOns;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class AddonManagementViewModel : DynamicLoadedConfigurationGroupBase
    {
        /// <summary>
        /// Resolved once in the constructor and used by all three commands, so the service locator
        /// must already hold an ISystemController when this view model is built.
        /// </summary>
        ISystemController _controller;
        public AddonManagementViewModel(BaseDataSourceConfiguration configuration, Dispatcher dispatcher)
            : base(configuration, TranslationManager.Instance.TranslateOrSetDefault("Setup_ServerConfigurations_AddonsTitle", "Addons"), dispatcher)
        { 

            Addons = new ObservableCollection<AddonViewModel>();
            // Every can-execute lambda returns true, so none of these commands is ever disabled by
            // its own check.
            UninstallAddonCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<AddonViewModel>(UninstallAddon, (o) => true);
            InstallAddonCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(InstallAddon, () => true);
            UpdateAddonCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<AddonViewModel>(UpdateAddon, (o) => true);
            this.IsEditable = !configuration.IsEditable;
            _controller = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ISystemController>();
        }
        #region Properties
        public ObservableCollection<AddonViewModel> Addons { get; set; }
        public AddonViewModel SelectedAddon { get; set; }
        #endregion
        #region commands

        public Microsoft.Practices.Prism.Commands.DelegateCommand<AddonViewModel> UninstallAddonCommand { get; set; }
        public Microsoft.Practices.Prism.Commands.DelegateCommand InstallAddonCommand { get; set; }
        public Microsoft.Practices.Prism.Commands.DelegateCommand<AddonViewModel> UpdateAddonCommand { get; set; }

        private void UninstallAddon(AddonViewModel addon)
        {
            // Unlike install and update, the uninstall call returns a bool. On false nothing
            // changes and no message is shown. A null command parameter throws here because
            // Details is read from it.
            var saveResults = _controller.UninstallAddon(Configuration.ServerKey, addon.Details);
            if (saveResults)
            {
                // StopRefresh is called here and again at the start of LoadConfigurationImpl.
                this.StopRefresh();
                VisualState = CommonUI.Enums.WizardVisualState.Working;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                // The reload task is started but not awaited, so the command returns at once and
                // any exception inside the task is not seen by the caller.
                Task.Run(async () => { await LoadConfigurationImpl(Configuration); });
            }
        }
        private void InstallAddon()
        {
            // Install is sent with only the server key. No add-on or SelectedAddon is passed.
            var saveResults = _controller.InstallAddonCommand(Configuration.ServerKey);
            if (saveResults== SaveConfigurationResultState.Success)
            {
                this.StopRefresh();
                VisualState = CommonUI.Enums.WizardVisualState.Working;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                Task.Run(async () => { await LoadConfigurationImpl(Configuration); });
            }
            
        }
        private void UpdateAddon(AddonViewModel addon)
        {
            // Only SaveConfigurationResultState.Success triggers a reload. Any other result leaves
            // the list and visual state unchanged.
            var saveResults = _controller.UpdateAddonCommand(Configuration.ServerKey, addon.Details);
            if (saveResults == SaveConfigurationResultState.Success)
            {
                this.StopRefresh();
                VisualState = CommonUI.Enums.WizardVisualState.Working;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                Task.Run(async () => { await LoadConfigurationImpl(Configuration); });
            }
        }
        #endregion
        #region protected methods
        protected async override Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            this.StopRefresh();
            // Invoke blocks until the clear has run on the UI thread. This guarantees that the old
            // items are gone before ParseResponse adds the new ones from this background thread.
            this.Dispatcher.Invoke(()=> 
            {
                Addons.Clear();
            });

            var response = await ConfigurationService.GetConfiguration(dsConf);
            if (response.ResponseStatus == PQZStatus.OK)
            {
                ParseResponse(response);
                
            }
            else
            {
                // On a failed fetch the list stays empty and the status description is shown as
                // the message.
                VisualState = CommonUI.Enums.WizardVisualState.Error;
                NotificationMessage = response.ResponseStatus.Description();
            }
        }
        private void ParseResponse(FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>> res)
        {
            // This shared table maps a server version to add-on code and then to (newest version,
            // Item2, Item3). It is only created here, never filled, so an empty table means no
            // update is ever flagged.
            if (FENROBEXClientGlobals.SapphireToAddOnesVersion == null)
            {
                FENROBEXClientGlobals.SapphireToAddOnesVersion = new Dictionary<Version, Dictionary<string, Tuple<Version, string, string>>>();
            }
            // An empty response adds nothing and sets no error. Only the first returned item is
            // read.
            if (res.Response.Count() > 0)
            {
                if (res.Response.First().Status != PQZStatus.OK)
                {
                    VisualState = CommonUI.Enums.WizardVisualState.Error;
                    NotificationMessage = res.Response.First().Status.Description();
                    return;
                }

                // The value must be a list of strings. Each string describes one add-on and is
                // parsed by AddOnDetails.
                var container = res.Response.First().ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<FENROBEX.Data.Common.Values.ListValuesContainer<string>>;
                if (container == null)
                {
                    VisualState = CommonUI.Enums.WizardVisualState.Error;
                    NotificationMessage = FENROBEX.Data.Common.PQZStatus.InvalidArguments.Description();
                    return;
                }

                // Lookup is by exact server version. If there is no entry, an empty dictionary is
                // used and no add-on gets an update.
                Version serverVer = ConfigurationService.GetServer(Configuration.ServerKey).GetVersion();
                //sapphire version like 2.0.0.0
                Dictionary<string, Tuple<Version, string, string>> dicVers;
                if (!FENROBEXClientGlobals.SapphireToAddOnesVersion.TryGetValue(serverVer, out dicVers))
                {
                    dicVers = new Dictionary<string, Tuple<Version, string, string>>();
                }

                foreach (string addon in container.Value)
                {
                    try
                    {
                        var addonInfo = new AddOnDetails(addon);
                        //check if there is new version fo AddOn For spesific sapphire ersion
                        Tuple<Version, string, string> addOnUpdateInfo;
                        if (dicVers.TryGetValue(addonInfo.AddOnCode, out addOnUpdateInfo))
                        {
                            // For example, installed 1.2 against table version 1.3 with a valid
                            // license flags an update to 1.3. An equal version, a higher installed
                            // version or an invalid license flags nothing.
                            if (addonInfo.AddOnVersion < addOnUpdateInfo.Item1 && addonInfo.IsLicenseValid)
                            {
                                addonInfo.IsUpdateAvailable = true;
                                addonInfo.UpdateVersion = addOnUpdateInfo.Item1;
                                // When Item3 is set, Item3 is the URL and Item2 the release notes.
                                // Otherwise Item2 is the URL and no release notes are set.
                                if (!String.IsNullOrEmpty(addOnUpdateInfo.Item3))
                                {
                                    addonInfo.UpdateURL = addOnUpdateInfo.Item3;
                                    addonInfo.ReleaseNotes = addOnUpdateInfo.Item2;
                                }
                                else
                                {
                                    addonInfo.UpdateURL = addOnUpdateInfo.Item2;
                                }
                            }
                        }
                        // Each add-on is added in its own dispatcher call, so items appear one at
                        // a time while parsing continues.
                        Dispatcher.Invoke(() =>
                        {
                            Addons.Add(new AddonViewModel(addonInfo));
                        });
                        
                    }
                    catch (Exception ex)
                    {
                        // A string that fails to parse is logged and skipped, and the remaining
                        // add-ons are still processed.
                        CommonUI.Utils.UILoggerUtils.LogException(ex, false);
                    }

                }
            }
        }

        protected async override Task StartRefresh(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                // The first fetch happens only after a full minute. The delay is not given ct, so
                // cancellation is noticed only when the wait ends.
                await Task.Delay(1000 * 60);//wait one minute
                var response = await ConfigurationService.GetConfiguration(Configuration);
                // Checking the token after the fetch discards results that arrive after
                // cancellation. A non-OK response is ignored and the current list is kept, unlike
                // in LoadConfigurationImpl.
                if (!ct.IsCancellationRequested && response.ResponseStatus == PQZStatus.OK)
                {
                    this.Dispatcher.Invoke(() => { Addons.Clear(); });
                    ParseResponse(response);
                   
                }
            }
        }
        #endregion
    }
}

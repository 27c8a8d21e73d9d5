/*
 * Prism MEF module that starts the client data services and then checks the local server's
 * license, either right away when already logged in or later from the initialization-finished and
 * server-updated events. Both paths run CheckIsLicenceExists on the captured dispatcher, gated by
 * global flags; an invalid or expired license opens the install-license wizard, and a valid one
 * leads to comparing the installed Windows service's assembly version with the client's. An
 * outdated service prompts the user to launch the setup executable found beside this module's
 * assembly. Client listening is opened at the end of Initialize on both paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;

using FENROBEX.Client.CoreModule.Controllers;
using FENROBEX.Client.CoreModule.Views;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.View;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Translator;

namespace FENROBEX.Client.CoreModule {
	/// <summary>
	/// Exports the module under this name so the Prism MEF module catalog can discover and
	/// initialize it.
	/// </summary>
	[ModuleExport("FENROBEX.Client.CoreModule.ModuleInit", typeof(ModuleInit))]
	public class ModuleInit : IModule {
		private readonly IRegionManager _regionManager;
		public IServiceLocator _serviceLocator;
		private readonly IEventAggregator _eventAggregator;
		private IDataService _dataService;
		private ICommunicationService _communicationService;
		private IViewsControllerService _viewsControllerService;
		private IValidateOperationService _validateOperationService;
		private IRealTimeDataService _realTimeDataService;
		private IMapProviderService _mapProviderService;
		private ILicenseService _licenseService;
		private ISecurityService _securityServer;
		private ICoreDialogController _coreDialogController;
		/// <summary>
		/// Captured at construction so the event handlers can run the license check back on the
		/// constructing thread.
		/// </summary>
		private System.Windows.Threading.Dispatcher _dispatcher;
		private const string SETUP_FILE = "Service.exe";

		[ImportingConstructor]
		public ModuleInit(IRegionManager regionManager, IServiceLocator serviceLocator, IEventAggregator eventAggregator, IDataService dataService,
			ICommunicationService communicationService, IViewsControllerService viewsControllerService, IValidateOperationService validateOperationService,
			IRealTimeDataService realTimeDataService, IMapProviderService mapProviderService, ILicenseService licenseService, ICoreDialogController coreDialogController,
			ISecurityService securityServer) {
			_regionManager = regionManager;
			_serviceLocator = serviceLocator;
			_eventAggregator = eventAggregator;
			_dataService = dataService;
			_communicationService = communicationService;
			_viewsControllerService = viewsControllerService;
			_validateOperationService = validateOperationService;
			_realTimeDataService = realTimeDataService;
			_mapProviderService = mapProviderService;
			_licenseService = licenseService;
			_coreDialogController = coreDialogController;
			_securityServer = securityServer;
			_dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
		}

		/// <summary>
		/// Being async void, the call returns to Prism at the await; in the logged-in branch
		/// OpenClientListening runs only after the license check finishes, in the other branch
		/// immediately.
		/// </summary>
		public async void Initialize() {
			StartServices();
			// When there is no logged-in local server yet, the check is deferred to the two
			// events, either of which may trigger it first.
			if (_dataService == null || _dataService.GetLocalServer() == null || _dataService.GetLocalServer().ConnectionState != ConnectionState.LoggedIn) {
				_eventAggregator.GetEvent<ClientInitializingProcessFinishedEvent>().Subscribe(ClientInitializingProcessFinishedEventEventHandler);
				_eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerUpdated);
			}
			else {
				await CheckIsLicenceExists();
			}
			_communicationService.OpenClientListening();
		}

		/// <summary>
		/// InitService is called before StartService, and both run before any server state is read
		/// in Initialize.
		/// </summary>
		private void StartServices() {
			_dataService.InitService();
			_dataService.StartService();
			_realTimeDataService.Start();
		}

		private async Task CheckIsLicenceExists() {
			// Nothing happens, including the unsubscribe at the end, while the global flag forbids
			// the dialog.
			if (!FENROBEXClientGlobals.CanLicenseDialogBeLoaded()) {
				return;
			}
			try {
				// A true result ends the check early; returning inside the try also skips the
				// unsubscribe below.
				if (FENROBEXClientGlobals.SetLicensePopupLoaded()) {
					return;
				}
				var server = _dataService.GetLocalServer();
				var result = _licenseService.CheckIfServerHasInstalledLicense(server);
				// Awaited for every status, although only the two license-failure cases read its
				// Response.
				FENROBEXResultStatusPair<bool> canUpdateLicenseResponse = await _dataService.IsServerCanUpdateLicense();
				// Statuses other than these three leave the check with no dialog.
				switch(result) {
					case PQZStatus.OK:
						CheckServiceVersion();
						break;
					case PQZStatus.LICENSE_INVALID:
						if (FENROBEXClientWorkspace.Instance.LicenseSettings.DisplayLicenseWizard && canUpdateLicenseResponse.Response) {
							_coreDialogController.OpenInstallLicenseWizardCommand.Invoke(true, string.Empty);
						}
						break;
					case PQZStatus.LICENSE_EXPIRED:
						if (FENROBEXClientWorkspace.Instance.LicenseSettings.DisplayLicenseWizard && canUpdateLicenseResponse.Response) {
							_coreDialogController.OpenInstallLicenseWizardCommand.Invoke(true, TranslationManager.Instance.TranslateOrSetDefault("Inf_LicenseModule_LicenseExpiredWarning", "Your license is expired,please renew your license."));
						}
						break;
				}
			}
			catch(Exception ex) {
				UILoggerUtils.LogException(ex, false);
			}
			// Reached after a normal run or a logged exception, so later server updates stop
			// re-running the check.
			_eventAggregator.GetEvent<ServerDataUpdatedEvent>().Unsubscribe(OnServerUpdated);
		}

		private void CheckServiceVersion() {
			// Any failure here, such as a missing ImagePath value or an unreadable assembly,
			// silently abandons the version check.
			try {
				bool setupIsInProcess = false;
				// A running process whose main window has the setup title means an install is
				// already under way, so no prompt is shown.
				Process[] processes = Process.GetProcesses();
				foreach(var item in processes) {
					if (!string.IsNullOrEmpty(item.MainWindowTitle) && item.MainWindowTitle.Equals("FENROBEX Sapphire Service Setup")) {
						setupIsInProcess = true;
						break;
					}
				}
				if (!setupIsInProcess) {
					// Opened read-only; a null key means the service is not registered and the
					// check ends.
					RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\services\FENROBEX5Service", false);
					if (key != null) {
						string imagePath = key.GetValue("ImagePath").ToString();
						// Removing the first and last characters turns a quoted value such as
						// "C:\Svc\s.exe" with its quotes into C:\Svc\s.exe.
						string pathToFile = imagePath.Remove(0, 1);
						string pathToExecutableFile = pathToFile.Remove(pathToFile.Length - 1, 1);
						var myFileVersionInfo = FileVersionInfo.GetVersionInfo(pathToExecutableFile);
						Version filevers = System.Reflection.AssemblyName.GetAssemblyName(pathToExecutableFile).Version;
						Version progvers = Assembly.GetEntryAssembly().GetName().Version;
						if (filevers < progvers) {
							string title = TranslationManager.Instance.TranslateOrSetDefault("Core_ModuleInit_UpdateServiceVersion_NewVersionAvailableTitle", "New service version is available");
							string message = TranslationManager.Instance.TranslateOrSetDefault("Core_ModuleInit_UpdateServiceVersion_ClientVersionDialog", "Client version: ") + progvers.ToString() + Environment.NewLine +
											 TranslationManager.Instance.TranslateOrSetDefault("Core_ModuleInit_UpdateServiceVersion_ServiceVersionDialog", "Service version: ") + filevers.ToString() + Environment.NewLine +
											 TranslationManager.Instance.TranslateOrSetDefault("Core_ModuleInit_UpdateServiceVersion_DialogMessage", "Do you want to install a new version of the service?");
							// UpdateService is handed to the window as its operation callback with
							// Yes/No buttons.
							var messageWindow = new MessageWindow(
								title,
								message,
								MessageWindowButtonType.YesNo,
								UpdateService);
							messageWindow.ShowDialog();
						}
					}
				}
			}
			catch(Exception) {
			}
		}

		/// <summary>
		/// Starts SETUP_FILE from the directory of the assembly that defines RegionNames and
		/// returns OK with an empty message; if starting fails, it shows an error and returns null
		/// instead.
		/// </summary>
		private Tuple<PQZStatus, string> UpdateService(object data, CancellationToken cancelToken, Action<string, double> updateCallback) {
			Tuple<PQZStatus, string> response = null;
			try {
				string setupPath = Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(typeof(RegionNames)).Location), SETUP_FILE);
				Process.Start(setupPath);
				return new Tuple<PQZStatus, string>(PQZStatus.OK, string.Empty);
			}
			catch(Exception ex) {
				// Marshalled to the application dispatcher so the error window is created on the
				// UI thread whatever thread runs this callback.
				Application.Current.Dispatcher.Invoke(() => {
					var message = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_Error", "Error"),
						 TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_FailedToStartSetup", "Failed to start FENROBEX Windows Service Setup. For more information please refer application log.") + ex.Message,
						 MessageWindowButtonType.OK);
					message.ShowDialog();
				});
			}
			return response;
		}

		/// <summary>
		/// Runs the check once the client finishes initializing, then unsubscribes itself so later
		/// events of this type are ignored.
		/// </summary>
		private void ClientInitializingProcessFinishedEventEventHandler(EventArgs args) {
			if (FENROBEXClientGlobals.CanLicenseDialogBeLoaded()) {
				// Invoke receives an async lambda, so it returns at the first await rather than
				// when the license check completes.
				_dispatcher.Invoke(async () => {
					await CheckIsLicenceExists();
				});
			}
			_eventAggregator.GetEvent<ClientInitializingProcessFinishedEvent>().Unsubscribe(ClientInitializingProcessFinishedEventEventHandler);
		}

		public void OnServerUpdated(BaseDataUpdatedEventArgs args) {
			// Only updates whose server key resolves to the same object the data service reports
			// as local trigger a check; this handler stays subscribed until CheckIsLicenceExists
			// reaches its unsubscribe.
			if (_dataService.GetServer(args.ServerKey) == _dataService.GetLocalServer()) {
				if (FENROBEXClientGlobals.CanLicenseDialogBeLoaded()) {
					_dispatcher.Invoke(async () => {
						await CheckIsLicenceExists();
					});
				}
			}
		}
	}
}

/*
 * Exposes three dialog-opening commands as delegate properties, each bound in the constructor to a
 * private handler that builds a view model, attaches it to a new window and shows it. The license
 * wizard and about dialog are modal and block until closed. The download dialog is modeless and is
 * reused if already open. The class is exported to MEF as a shared part, so importers receive one
 * instance holding the injected services that the wizard view model needs.
 */
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Controllers;
using FENROBEX.Data.Common;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using TelroLor;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.CoreModule.Controllers
{
    [Export(typeof(ICoreDialogController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CoreDialogController : ICoreDialogController
    {
        private readonly IDataService _dataservice;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        private readonly ICommunicationService _communicationService;
        private readonly ILicenseService _licenseService;

        [ImportingConstructor]
        public CoreDialogController(IDataService dataservice, ICommunicationService communicationService,
            IEventAggregator eventAggregator, ILoggerFacade logger, ILicenseService licenseService)
        {
            _dataservice = dataservice;
            _communicationService = communicationService;
            _eventAggregator = eventAggregator;
            _logger = logger;
            _licenseService = licenseService;
            // The delegates are assigned only here, since their setters are private; callers
            // invoke the properties rather than the handlers directly.
            OpenInstallLicenseWizardCommand = OpenInstallLicenseWizardCommandHandler;
            OpenAboutDialogCommand = OpenAboutDialogCommandHandler;
            OpenDownloadClientNewVersionCommand = OpenDownloadClientNewVersionHandler;
        }

        /// <summary>
        /// a command to Open Install License Wizard Command
        /// bool - isOnSturtup ?
        /// string - headline to wizard
        /// </summary>
        public Func<bool, string, PQZStatus> OpenInstallLicenseWizardCommand { get; private set; }


        public Func<PQZStatus> OpenAboutDialogCommand { get; private set; }
        /// <summary>
        /// Arguments arrive in handler order: new version, release date, release notes, notes link,
        /// update number, update build number, update flag, update notes, download path.
        /// </summary>
        public Func<Version, PQZDateTime, string, string, int, int, bool, string, string, PQZStatus> OpenDownloadClientNewVersionCommand { get; private set; }

        private PQZStatus OpenInstallLicenseWizardCommandHandler(bool isOnSturtup, string msg)
        {
            try
            {
                var wizardDialog = new Client.CoreModule.Views.WizardDialog();
                var wizardViewModel = new ViewModels.InstallLicenseWizard.InstallLicenseWizardViewModel(_licenseService, _dataservice, _eventAggregator, _logger, isOnSturtup, msg);
                wizardDialog.ViewModel = wizardViewModel;
                // Blocks until the wizard closes; any exception while building or showing it is
                // swallowed, so callers get OK even on failure.
                wizardDialog.ShowDialog();
            }
            catch
            {
                // ignored
            }
            return PQZStatus.OK;
        }
        private PQZStatus OpenAboutDialogCommandHandler()
        {
            var aboutVM = new ViewModels.AboutDialogViewModel();
            var aboutView = new Views.AboutDialog() { DataContext = aboutVM };
            aboutView.ShowDialog();
            return PQZStatus.OK;
        }
        private PQZStatus OpenDownloadClientNewVersionHandler(Version newVersion, PQZDateTime latestVersionReleaseDate, string releaseNotes, string realeseNotesURI, int updateNumber, int updateBuidNumber, bool isUpdate, string releaseNotesUpdate, string downloadPath)
        {
            // Finds an open download window by its type's simple name, so repeated calls bring the
            // existing window forward instead of opening a second one.
            var downLoadDialogWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(w => w.GetType().Name == "DownloadNewVersionDialog");
            if (downLoadDialogWindow != null)
            {
                downLoadDialogWindow.Activate();
                return PQZStatus.OK;
            }
            var downloadVM = new ViewModels.DownloadNewVersionViewModel(latestVersionReleaseDate)
            {
                AvailableVersion = newVersion
            };
            // The update flag picks which notes are shown: with isUpdate true the update notes
            // replace the general release notes.
            if (isUpdate)
            {
                downloadVM.ReleaseNotesText = releaseNotesUpdate;
            }
            else
            {
                downloadVM.ReleaseNotesText = releaseNotes;
            }
            downloadVM.UpdaeNumber = updateNumber;
            downloadVM.UpdateBuildNumber = updateBuidNumber;
            downloadVM.IsUpdate = isUpdate;
            downloadVM.DownloadPath = downloadPath;

            // A null or empty link leaves the view model's own ReleaseNotesLink value in place.
            if (!string.IsNullOrEmpty(realeseNotesURI))
                downloadVM.ReleaseNotesLink = realeseNotesURI;

            var downloadView = new Views.DownloadNewVersionDialog() { DataContext = downloadVM };
            //sometimes if we call show dialog we get a crush, this prevent dedlock
            downloadView.Show();


            // Returned as soon as the modeless window is shown, not when the user closes it.
            return PQZStatus.OK;
        }
    }
}

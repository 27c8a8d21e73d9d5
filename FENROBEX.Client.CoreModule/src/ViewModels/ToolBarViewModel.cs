/*
 * Backs the main toolbar. It builds left and right bar collections from MainRegion view tokens and
 * turns selection changes into view switches through the views controller service. It also appends
 * license, about and download entries to multi-option items. The selection setters, SwitchSubmodel
 * and OnSwitchingModule share the _leftselectedItem and _rightSelectedItem fields, and most
 * selection paths first publish SaveConfigurationsEvent when data is unsaved. After client
 * initialization a version feed is downloaded and parsed into fields and client globals.
 * CheckNewVersion compares that feed with the running assembly and starts a timer that repeats the
 * download, while server, license and permission events re-validate token states.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.CoreModule.Controllers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.LicenseChangedEvent;
using FENROBEX.Client.Infrastructers.Events.LicenseUpdateEvent;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Events.UserAuthorizedOperationsUpdatedEvent;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.ViewTokens;
using FENROBEX.Client.Infrastructers.Globals;
using System.Windows.Threading;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Configurations;
using TelroLor;
using FENROBEX.PQZxml;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.PrivateLabel;
using FENROBEX.Translator;
using Microsoft.VisualBasic.FileIO;
using System.Diagnostics;
using FENROBEX.CommonUI.Security;

namespace FENROBEX.Client.CoreModule.ViewModels
{
    /// <summary>
    /// Exported as a non-shared part, so every import gets its own instance with its own
    /// subscriptions, collections and timer.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ToolBarViewModel : NotificationObject
    {
        #region Private Members

        /// <summary>
        /// The three token codes mark synthetic submodules that this class creates itself;
        /// SwitchSubmodel matches on them to open dialogs instead of switching views.
        /// </summary>
        private const string UPGRADE_LICENSE_TOKEN_CODE = "licenseToken";
        private const string ABOUT_TOKEN_CODE = "aboutToken";
        private const string UPDATE_VERSION_TOKEN_CODE = "newVersionToken";
        /// <summary>
        /// Fallback feed address, used only when the workspace supplies an empty or null check
        /// link.
        /// </summary>
        private const string IDENTIFY_VERSION_LINK = "https://updates.example/files/version/identify_3.xml";     

        /// <summary>
        /// Interval of _newVersionTimer; each tick downloads and parses the version feed again.
        /// </summary>
        private const int CHECK_NEW_VERSION_TIME_PERIOD_MINUTES = 60;

        private readonly IEventAggregator _eventAggregator;
        private readonly IViewsControllerService _viewsControllerService;

        /// <summary>
        /// Only one of the two selection fields is meant to hold a token at a time; each setter,
        /// SwitchSubmodel and OnSwitchingModule clear the other field when they select.
        /// </summary>
        private ViewTokenViewModel _leftselectedItem;
        private ViewTokenViewModel _rightSelectedItem;

        private IRegionManager _manager;
        private ICoreDialogController _coreController;
        /// <summary>
        /// Points at the Install/Upgrade license entry created by the most recent ViewTokenAdded
        /// call for a multi-submodule token; it stays null until such a token arrives.
        /// </summary>
        private ViewTokenViewModel _upgradeLicenseVM;
        /// <summary>
        /// Holds the last download entry added by CheckNewVersion, whether it offers a new version
        /// or a new update.
        /// </summary>
        private ViewTokenViewModel _downloadNewVersionVM;
        private IDataService _dataService;
        private ICommunicationService _communicationService;
        /// <summary>
        /// Set by CheckNewVersion when the feed version is newer than the entry assembly, and by
        /// the timer whenever a higher feed version is seen; it is later passed to the download
        /// dialog.
        /// </summary>
        private Version _latestVersion;
        private string _releaseNotes;
        private PQZDateTime _latestVersionReleaseDate;
        /// <summary>
        /// Created lazily by the first CheckNewVersion call and never replaced, so later calls do
        /// not start a second timer.
        /// </summary>
        private DispatcherTimer _newVersionTimer;
        private IDialogController _dController;
        private string _releaseNotesURI;

        //Sapphire
        private Version _lastUpdateVersionSapphire;
        /// <summary>
        /// Update number and build number read from a feed record whose version equals the entry
        /// assembly; both stay 0 until such a record is read. CheckNewVersion compares them with
        /// the UpdateNumberAttribute of the executing assembly.
        /// </summary>
        private int _lastUpdateNumberSapphire;
        private int _lastUpdateBuildNumberSapphire;
        private string _releaseNotesUpdateSapphire;
        /// <summary>
        /// Download paths for a full new version and for an update of the same version;
        /// SwitchSubmodel picks one by the clicked entry's IsUpdate flag.
        /// </summary>
        private string _newVersionDownloadPathSapphire;
        private string _newUpdateDownloadPathSapphire;

        /// <summary>
        /// True only while ViewTokenAdded rebuilds a collection; during that window
        /// LeftSelectedItem ignores selections of EnergyModule.
        /// </summary>
        private bool _onAdd;

        #endregion

        /// <summary>
        /// Set once in the constructor and read on every download, so assigning it later redirects
        /// both the initial check and the timer checks.
        /// </summary>
        public string CheckNewVersionLink
        {
            get;
            set;
        }

        /// <summary>
        /// Both collections are cleared and refilled in sorted order on each added token, never
        /// edited in place.
        /// </summary>
        public ObservableCollection<ViewTokenViewModel> LeftBarItems
        {
            get;
            private set;
        }

        public ObservableCollection<ViewTokenViewModel> RightBarItems
        {
            get;
            private set;
        }

        /// <summary>
        /// Same command instance as the views controller service exposes, so binding to it switches
        /// views directly without the selection logic below.
        /// </summary>
        public ICommand SwichViewCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Bound to the submodule selector; routes clicks to SwitchSubmodel.
        /// </summary>
        public ICommand SwichSubmoduleCommand
        {
            get;
            private set;
        }

        public ViewTokenViewModel LeftSelectedItem
        {
            get { return _leftselectedItem; }
            set
            {
                // A null value only clears the field; it neither deselects the old item nor raises
                // change notifications.
                if (null != value)
                {
                    // InvestigationModule is accepted even when its security state is not Valid;
                    // every other code needs Valid.
                    if (value.State == FENROBEX.Data.Permissions.Enums.SecurityState.Valid || value.ViewCode == "InvestigationModule")
                    {
                        // Collection rebuilds in ViewTokenAdded can push selections through this
                        // setter, and an EnergyModule selection during that window is dropped
                        // before any save prompt or view switch.
                        if (_onAdd == true && value.ViewCode == "EnergyModule")
                            return;

                        // Subscribers to SaveConfigurationsEvent can save, discard or cancel; a
                        // cancel sets IsCanceled and the old selection is restored without
                        // switching.
                        if (SaveModuleDataContainer.Instance.HasUnsavedData())
                        {
                            SaveConfigurationsEventArgs args = new SaveConfigurationsEventArgs();
                            _eventAggregator.GetEvent<SaveConfigurationsEvent>().Publish(args);
                            if (args.IsCanceled)
                            {
                                value.IsSelected = false;
                                if (_leftselectedItem != null)
                                    _leftselectedItem.IsSelected = true;
                                return;
                            }
                        }

                        // The previous left item is deselected before the field changes so that
                        // only one left token shows as selected.
                        if (_leftselectedItem != null)
                            _leftselectedItem.IsSelected = false;

                        _leftselectedItem = value;
                        if (null != value)
                        {
                            // The right field is cleared before its IsSelected flag changes, so
                            // anything reacting to that change already sees no right selection.
                            if (_rightSelectedItem != null)
                            {
                                ViewTokenViewModel temp = _rightSelectedItem;
                                _rightSelectedItem = null;
                                temp.IsSelected = false;
                            }
                            // Switches the shell view first and marks the item selected
                            // afterwards; ChangeModuleEvent then tells listeners which module code
                            // is now active.
                            _viewsControllerService.SwitchViewCommand.Execute(value.ViewToken);
                            value.IsSelected = true;
                        }

                        ChangeModulesEventsArgs args2 = new ChangeModulesEventsArgs(value.ViewCode);
                        _eventAggregator.GetEvent<ChangeModuleEvent>().Publish(args2);
                        // Both properties are raised because either field may have changed,
                        // letting both bound selectors resync.
                        RaisePropertyChanged("RightSelectedItem");
                        RaisePropertyChanged("LeftSelectedItem");
                    }
                    else
                    {
                        // Rejected tokens are also ignored for EnergyModule during a rebuild, so a
                        // rebuild never reverts the visible selection.
                        if (_onAdd == true && value.ViewCode == "EnergyModule")
                            return;

                        // A rejected click restores the highlight on whichever item was active,
                        // left first, then right, and removes it from the clicked token; the
                        // notifications make the bound controls show that restored state.
                        if (_leftselectedItem != null)
                            _leftselectedItem.IsSelected = true;
                        else if (_rightSelectedItem != null)
                            _rightSelectedItem.IsSelected = true;

                        value.IsSelected = false;

                        RaisePropertyChanged("RightSelectedItem");
                        RaisePropertyChanged("LeftSelectedItem");
                    }
                }
                else
                {
                    // Only the left field is cleared here, so the right selection and its
                    // highlight stay as they are.
                    _leftselectedItem = null;
                }
            }
        }

        public ViewTokenViewModel RightSelectedItem
        {
            get { return _rightSelectedItem; }
            set
            {
                // Null is ignored entirely, so a bound control clearing its selection cannot clear
                // the right field.
                if (null == value)
                    return;

                // Unlike the left setter there is no exception for any code and no reverting of
                // the highlight when the state is not Valid; the click simply has no effect.
                if (value.State == FENROBEX.Data.Permissions.Enums.SecurityState.Valid)
                {
                    // Same save-or-cancel handshake as the left setter; on cancel the clicked item
                    // is deselected and the previous right item is highlighted again.
                    if (SaveModuleDataContainer.Instance.HasUnsavedData())
                    {
                        SaveConfigurationsEventArgs args = new SaveConfigurationsEventArgs();
                        _eventAggregator.GetEvent<SaveConfigurationsEvent>().Publish(args);
                        if (args.IsCanceled)
                        {
                            value.IsSelected = false;
                            if (_rightSelectedItem != null)
                                _rightSelectedItem.IsSelected = true;
                            return;
                        }
                    }

                    // Multi-option items are not stored as the selection here; their submodules
                    // are handled through SwichSubmoduleCommand and SwitchSubmodel.
                    if (!(value is MultiOptionTokenViewModel))
                    {
                        if (_rightSelectedItem != null)
                            _rightSelectedItem.IsSelected = false;

                        _rightSelectedItem = value;

                        if (null != value)
                        {
                            // The left field is nulled before its old item is deselected,
                            // mirroring the order used in the left setter.
                            ViewTokenViewModel temp = _leftselectedItem;
                            _leftselectedItem = null;
                            if (temp != null)
                                temp.IsSelected = false;

                            _viewsControllerService.SwitchViewCommand.Execute(value.ViewToken);
                        }
                        // This setter never sets value.IsSelected to true; the item's own
                        // selection state is left to the bound control.
                        ChangeModulesEventsArgs args2 = new ChangeModulesEventsArgs(value.ViewCode);
                        _eventAggregator.GetEvent<ChangeModuleEvent>().Publish(args2);
                        RaisePropertyChanged("LeftSelectedItem");
                        RaisePropertyChanged("RightSelectedItem");
                    }
                }
            }
        }


        /// <summary>
        /// Initialized to true and never assigned elsewhere in this class, so the admin test in
        /// SetAvalabilityForInstallLicense always passes.
        /// </summary>
        private bool _isAdmin = true;

        #region Ctor

        /// <summary>
        /// MEF calls this constructor. The order matters: the feed link is resolved before the
        /// initialization handler can download it, and InitItemsCollection runs last, after the
        /// collections exist and the token event is subscribed.
        /// </summary>
        [ImportingConstructor]
        public ToolBarViewModel(IEventAggregator eventAggregator, IViewsControllerService viewsControllerService,
            ICoreDialogController coreController, IRegionManager manager, ICommunicationService communicationService, IDialogController dController)
        {
            // A non-empty link from the workspace wins; an empty or null one falls back to
            // IDENTIFY_VERSION_LINK.
            string secureLink = FENROBEXClientWorkspace.Instance.NewVersionLinks.CheckNewVersionLink.URL;

            _dController = dController;

            if (!string.IsNullOrEmpty(secureLink))
            {
                CheckNewVersionLink = secureLink;
            }
            else
            {
                CheckNewVersionLink = IDENTIFY_VERSION_LINK;
            }

            _eventAggregator = eventAggregator;
            _coreController = coreController;

            _viewsControllerService = viewsControllerService;
            _communicationService = communicationService;

            _newVersionDownloadPathSapphire = string.Empty;
            _newUpdateDownloadPathSapphire = string.Empty;

            // SwichViewCommand reuses the service command, while SwichSubmoduleCommand wraps
            // SwitchSubmodel with a ViewTokenViewModel parameter.
            SwichViewCommand = _viewsControllerService.SwitchViewCommand;
            SwichSubmoduleCommand = new DelegateCommand<ViewTokenViewModel>(SwitchSubmodel);
            _dataService = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<IDataService>();
            // Tokens registered after construction arrive through this event; tokens that already
            // exist are replayed by InitItemsCollection.
            _eventAggregator.GetEvent<Infrastructers.Events.ViewTokenEvents.ViewTokenAddedEvent>().Subscribe(ViewTokenAdded);
            LeftBarItems = new ObservableCollection<ViewTokenViewModel>();
            RightBarItems = new ObservableCollection<ViewTokenViewModel>();
            _manager = manager;
            // Region changes are watched only until the first left item's region appears;
            // Regions_CollectionChanged then unsubscribes itself.
            if (null != _manager)
            {
                _manager.Regions.CollectionChanged += Regions_CollectionChanged;
            }
            _eventAggregator.GetEvent<SwitchModuleEvent>().Subscribe(OnSwitchingModule);
            _eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnServerDataUpdated);
            _eventAggregator.GetEvent<ServerLicenseUpdatedEvent>().Subscribe(OnLicenseChanged);
            _eventAggregator.GetEvent<UserAuthorizedOperationsUpdatedEvent>().Subscribe(OnAuthorizedOperationsUpdate);

            // Runs once client initialization finishes. It downloads the version feed, fills the
            // release fields and client globals, removes the old temporary install folder and,
            // when online license activation is enabled, calls CheckNewVersion. Any exception in
            // here ends the handler silently, so a failed download or a malformed feed leaves the
            // fields as they were and starts no timer.
            _eventAggregator.GetEvent<ClientInitializingProcessFinishedEvent>().Subscribe((args) =>
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        client.Encoding = Encoding.UTF8;
                        // The feed is downloaded synchronously as UTF-8 text and parsed into a
                        // records container.
                        FENROBEX.Data.RecordsContainer.FENROBEXRecordsContainer record = FENROBEX.PQZxml.PQZxmlReader.ReadMessage(client.DownloadString(CheckNewVersionLink), null, false);

                        // Record 0 must be an InstantConfigurationRecord carrying the
                        // application-level values; an ErrorRecord or any other type throws and
                        // ends the handler.
                        FENROBEXRecordBase rec = record.GetRecord(0);
                        if (rec is ErrorRecord)
                            throw new ErrorException((rec as ErrorRecord).Status, "Error");

                        InstantConfigurationRecord instant = rec as InstantConfigurationRecord;
                        if (instant == null)
                            throw new InvalidDataException("Invalid record type");


                        // GetConfigurationValue is used for required keys and
                        // TryGetConfigurationValue for optional ones; a missing required key
                        // throws into the catch below.
                        string latestVersion = instant.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.APPLICATION_VERSION);

                        string releaseDate;
                        // A missing release date falls back to a fixed default string so that the
                        // parsing below always has three parts.
                        if (!instant.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.LATEST_VERSION_RELEASE_DATE, out releaseDate))
                            releaseDate = "1/1/1970";

                        // The string is split on '/' and the parts are passed in reverse order,
                        // third first, then second, then first; fewer than three parts or a
                        // non-numeric part throws.
                        string[] values = releaseDate.Split(new char[] { '/' });
                        _latestVersionReleaseDate = new PQZDateTime(int.Parse(values[2]), int.Parse(values[1]), int.Parse(values[0]));

                        _releaseNotes = instant.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.RELEASE_NOTES);

                        // DOWNLOAD_PATH of record 0 is the full new-version download path.
                        _newVersionDownloadPathSapphire = instant.Configuration.GetConfigurationValue<string>(new CustomConfiguration("DOWNLOAD_PATH", FENROBEXType.STRING));

                        // The release notes URI is optional and becomes an empty string when
                        // absent.
                        if (!instant.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_RELEASE_NOTES_URI, out _releaseNotesURI))
                        {
                            _releaseNotesURI = string.Empty;
                        }

                        Version appVersion = new Version(latestVersion);

                        if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.G5)
                        {
                            appVersion = new Version(1, 0, 0, 0);

                            string version2Check;
                            Version version1Check;
                            if (instant.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration("PUSH_SERVER_VERSION", FENROBEXType.STRING), out version2Check) && Version.TryParse(version2Check, out version1Check))
                            {
                                appVersion = version1Check;
                            }
                        }

                        // Records after the first describe updates, other product versions, the
                        // black list and add-on versions. Each record is classified by the first
                        // key it holds, in the order tested below, and any record that is not an
                        // InstantConfigurationRecord throws and stops the loop.
                        if (record.RecordsCount > 1)
                        {
                            string Version2Check;
                            string pureVersion;
                            string g4Version;
                            string versionCheck;
                            string blackList;

                            for (int i = 1; i < record.RecordsCount; i++)
                            {
                                instant = record.GetRecord(i) as InstantConfigurationRecord;
                                if (instant == null)
                                    throw new InvalidDataException("Invalid record type");
                                // An APPLICATION_VERSION record is used here only for the GMax
                                // type, and only when its version equals the entry assembly's
                                // version; otherwise the record is skipped without trying the
                                // later keys.
                                if (instant.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.APPLICATION_VERSION, out versionCheck))
                                {
                                    if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.GMax && new Version(versionCheck) == Assembly.GetEntryAssembly().GetName().Version)
                                    {
                                        _lastUpdateVersionSapphire = new Version(versionCheck);
                                        // UPDATE_NUMBER is required once a record matches;
                                        // UPDATE_BUILD_NUMBER is optional and keeps its previous
                                        // value, initially 0, when absent.
                                        _lastUpdateNumberSapphire = instant.Configuration.GetConfigurationValue<int>(new CustomConfiguration("UPDATE_NUMBER", FENROBEXType.INT4));
                                        int tempResult;
                                        if (instant.Configuration.TryGetConfigurationValue<int>(new CustomConfiguration("UPDATE_BUILD_NUMBER", FENROBEXType.INT4), out tempResult))
                                        {
                                            _lastUpdateBuildNumberSapphire = tempResult;
                                        }

                                        // These update values overwrite the ones read from any
                                        // earlier matching record, so the last matching record
                                        // wins.
                                        _newUpdateDownloadPathSapphire = instant.Configuration.GetConfigurationValue<string>(new CustomConfiguration("DOWNLOAD_PATH", FENROBEXType.STRING));
                                        _releaseNotesUpdateSapphire = instant.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.RELEASE_NOTES);
                                    }
                                }
                                else if (instant.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration("PUSH_SERVER_VERSION", FENROBEXType.STRING), out versionCheck))
                                {
                                    // Records keyed by PUSH_SERVER_VERSION are read the same way
                                    // as the GMax branch, but for any application type whose entry
                                    // assembly version matches.
                                    if (new Version(versionCheck) == Assembly.GetEntryAssembly().GetName().Version)
                                    {
                                        _lastUpdateVersionSapphire = new Version(versionCheck);
                                        _lastUpdateNumberSapphire = instant.Configuration.GetConfigurationValue<int>(new CustomConfiguration("UPDATE_NUMBER", FENROBEXType.INT4));
                                        int tempResult;
                                        if (instant.Configuration.TryGetConfigurationValue<int>(new CustomConfiguration("UPDATE_BUILD_NUMBER", FENROBEXType.INT4), out tempResult))
                                        {
                                            _lastUpdateBuildNumberSapphire = tempResult;
                                        }

                                        _newUpdateDownloadPathSapphire = instant.Configuration.GetConfigurationValue<string>(new CustomConfiguration("DOWNLOAD_PATH", FENROBEXType.STRING));
                                        _releaseNotesUpdateSapphire = instant.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.RELEASE_NOTES);
                                    }
                                }
                                else if (instant.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration("G5_VERSION", FENROBEXType.STRING), out Version2Check))
                                {
                                    // G5_DOWNLOAD_PATH is required once G5_VERSION is present;
                                    // both values go to shared client globals rather than to
                                    // fields.
                                    string Download = instant.Configuration.GetConfigurationValue<string>(new CustomConfiguration("G5_DOWNLOAD_PATH", FENROBEXType.STRING));
                                    FENROBEXClientGlobals.LastVersionG5 = new Version(Version2Check);
                                    FENROBEXClientGlobals.DownloadURLG5 = Download;
                                }
                                else if (instant.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration("PURE_VERSION", FENROBEXType.STRING), out pureVersion))
                                {
                                    // PURE_DOWNLOAD_PATH is required once PURE_VERSION is present;
                                    // the values are stored in client globals like the G5 pair.
                                    string Download = instant.Configuration.GetConfigurationValue<string>(new CustomConfiguration("PURE_DOWNLOAD_PATH", FENROBEXType.STRING));
                                    FENROBEXClientGlobals.LastVersionPure = new Version(pureVersion);
                                    FENROBEXClientGlobals.DownloadURLPure = Download;
                                }
                                else if (instant.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration("G4_VERSION", FENROBEXType.STRING), out g4Version))
                                {
                                    // The G4 pair follows the same pattern: G4_DOWNLOAD_PATH is
                                    // required, and both values go to client globals.
                                    string Download = instant.Configuration.GetConfigurationValue<string>(new CustomConfiguration("G4_DOWNLOAD_PATH", FENROBEXType.STRING));
                                    FENROBEXClientGlobals.LastVersionG4 = new Version(g4Version);
                                    FENROBEXClientGlobals.DownloadURLG4 = Download;
                                }
                                else if (instant.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration("BLACK_LIST", FENROBEXType.STRING), out blackList))
                                {
                                    // The black list string is stored as given; this class does
                                    // not parse it.
                                    FENROBEXClientGlobals.BlackList = blackList;
                                }
                                else if (instant.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration("SERVER_ADD_ONES_VERSION", FENROBEXType.STRING), out versionCheck))
                                {
                                    // Add-on versions are grouped in a shared two-level
                                    // dictionary: server version, then add-on key, then a tuple.
                                    // The outer dictionary is created on first use, and entries
                                    // are added or overwritten but never removed here.
                                    var serverVersion = new Version(versionCheck);
                                    if (FENROBEXClientGlobals.SapphireToAddOnesVersion == null)
                                    {
                                        FENROBEXClientGlobals.SapphireToAddOnesVersion = new Dictionary<Version, Dictionary<string, Tuple<Version, string, string>>>();
                                    }
                                    Dictionary<string, Tuple<Version, string, string>> pureToSimple;
                                    // Reusing an existing inner dictionary lets several records or
                                    // repeated checks for the same server version merge their
                                    // add-ons.
                                    if (!FENROBEXClientGlobals.SapphireToAddOnesVersion.TryGetValue(serverVersion, out pureToSimple))
                                    {
                                        pureToSimple = new Dictionary<string, Tuple<Version, string, string>>();
                                        FENROBEXClientGlobals.SapphireToAddOnesVersion.Add(serverVersion, pureToSimple);
                                    }

                                    ListValuesContainer<string> simpleValuesList;
                                    // ADD_ONES_VERSIONS is a flat list read three strings at a
                                    // time: key, version, URL. For example, 6 strings give two
                                    // entries from indexes 0 to 2 and 3 to 5, and a count not
                                    // divisible by 3 throws on the last read.
                                    if (instant.Configuration.TryGetConfigurationValue<ListValuesContainer<string>>(new CustomConfiguration("ADD_ONES_VERSIONS", FENROBEXType.VSTRING), out simpleValuesList))
                                    {
                                        for (int j = 0; j < simpleValuesList.Count; j += 3)
                                        {
                                            var addOneKey = simpleValuesList[j];
                                            var am_version = new Version(simpleValuesList[j + 1]);
                                            var am_url = simpleValuesList[j + 2];

                                            // The tuple keeps the URL second and an empty string
                                            // third; a repeated key replaces the earlier entry.
                                            pureToSimple[addOneKey] = new Tuple<Version, string, string>(am_version, am_url, "");
                                        }
                                    }
                                    else if (instant.Configuration.TryGetConfigurationValue<ListValuesContainer<string>>(new CustomConfiguration("ADD_ONES_VERSIONS_DETAILED", FENROBEXType.VSTRING), out simpleValuesList))
                                    {
                                        // ADD_ONES_VERSIONS_DETAILED is read four strings at a
                                        // time. In both this handler and the timer, the tuple ends
                                        // up holding the fourth string second and the third string
                                        // third; for example, 8 strings give two entries starting
                                        // at indexes 0 and 4.
                                        for (int j = 0; j < simpleValuesList.Count; j += 4)
                                        {
                                            var addOneKey = simpleValuesList[j];
                                            var am_version = new Version(simpleValuesList[j + 1]);
                                            var am_url = simpleValuesList[j + 2];
                                            var descUrl = simpleValuesList[j + 3];

                                            pureToSimple[addOneKey] = new Tuple<Version, string, string>(am_version, descUrl, am_url);
                                        }
                                    }
                                }
                            }
                        }

                        // The old temporary install folder is removed on every successful parse of
                        // the feed, before the version comparison.
                        RemoveOldInstallations();

                        // Without online license activation no comparison is made and no timer
                        // starts, so no download entry is ever offered.
                        if (FENROBEXPrivateLabel.Instance.IsOnlineLicenseActivationEnabled)
                        {
                            CheckNewVersion(appVersion);
                        }
                    }
                }
                catch (Exception)
                {
                }
            });


            // Relies on _upgradeLicenseVM having been created by ViewTokenAdded for a
            // multi-submodule token before this event is published.
            _eventAggregator.GetEvent<UpdateLicensePermissionEvent>().Subscribe((a) => 
            {
                _upgradeLicenseVM.IsResetAsAdminNeeded = a.AdminPermissionRequired;
            });
            // Replays the MainRegion tokens that were registered before this instance existed.
            InitItemsCollection();
        }

        /// <summary>
        /// Adds a download entry to each multi-option item on the right bar, for a full new version
        /// when latestVersion is above the entry assembly's version and otherwise for an update of
        /// the same version. It then makes sure the recurring check timer exists. Both branches
        /// skip items that already hold an entry with UPDATE_VERSION_TOKEN_CODE, so an update entry
        /// that is already present is not replaced later by a version entry, and the reverse also
        /// holds.
        /// </summary>
        private void CheckNewVersion(Version latestVersion)
        {
            if (latestVersion > Assembly.GetEntryAssembly().GetName().Version)
            {
                for (int i = 0; i < RightBarItems.Count; i++)
                {
                    if (RightBarItems[i] is MultiOptionTokenViewModel)
                    {
                        MultiOptionTokenViewModel vm = RightBarItems[i] as MultiOptionTokenViewModel;

                        // The duplicate check scans the submodules for the download code so
                        // repeated timer ticks do not add a second entry.
                        bool add = true;
                        foreach (ViewTokenViewModel item in vm.Submodules)
                        {
                            if (item.ViewCode == UPDATE_VERSION_TOKEN_CODE)
                            {
                                add = false;
                                break;
                            }
                        }

                        if (add)
                        {
                            // The entry lives in a pseudo region called NoRegion and needs no
                            // security action, so SwitchSubmodel handles it by opening the
                            // download dialog rather than switching views.
                            _downloadNewVersionVM = new ViewTokenViewModel(
                                new ViewToken(UPDATE_VERSION_TOKEN_CODE,
                                    "NoRegion",
                                    new ToolbarSettings(TranslationManager.Instance.TranslateOrSetDefault("Info_DownloadNewVersion", "Download new version"),
                                        "",
                                        ToolBarLocation.Submodule_of_MultiSubmoduleSelector,
                                        0,
                                        ""),
                                    FENROBEX.Data.Permissions.Enums.SecurityActions.NoSecurityRequired), false);

                            _downloadNewVersionVM.IsDownloadNewVersion = true;
                            _downloadNewVersionVM.State = FENROBEX.Data.Permissions.Enums.SecurityState.Valid;
                            _downloadNewVersionVM.IsUpdate = false;
                            _downloadNewVersionVM.IsEnabled = true;
                            _downloadNewVersionVM.Parent = vm;
                            vm.Submodules.Add(_downloadNewVersionVM);

                            // UpdateRequired on the parent item is set only when an entry is
                            // actually added here.
                            vm.UpdateRequired = true;
                        }
                    }
                }


                // Recorded only when newer, so the dialog gets the version that triggered the
                // offer.
                _latestVersion = latestVersion;
            }
            else
            {

                // Expects the executing assembly to carry UpdateNumberAttribute; if it does not,
                // indexing attributes[0] throws to the caller.
                System.Object[] attributes = System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(FENROBEX.Data.Common.Attributes.UpdateNumberAttribute), false);
                FENROBEX.Data.Common.Attributes.UpdateNumberAttribute updateNumber = (FENROBEX.Data.Common.Attributes.UpdateNumberAttribute)(attributes[0]);

                int currentUpdateNumber = (updateNumber).UpdateNumber;
                int currentUpdateSubVersion = updateNumber.UpdateSubVersion;

                // An update is offered when the feed's update number is higher, or equal with a
                // higher build number. For example, a current 3 with sub-version 2 against feed
                // values 3 and 5 gives 3 == 3 and 2 < 5, so an update is offered; with both fields
                // still 0 nothing is.
                if (currentUpdateNumber < _lastUpdateNumberSapphire || (currentUpdateNumber == _lastUpdateNumberSapphire && currentUpdateSubVersion < _lastUpdateBuildNumberSapphire))
                {

                    // The update only applies when the feed's update record matched this exact
                    // entry assembly version; if no record matched, _lastUpdateVersionSapphire is
                    // null and nothing is added.
                    if (_lastUpdateVersionSapphire == Assembly.GetEntryAssembly().GetName().Version)
                    {
                        for (int i = 0; i < RightBarItems.Count; i++)
                        {
                            if (RightBarItems[i] is MultiOptionTokenViewModel)
                            {
                                MultiOptionTokenViewModel vm = RightBarItems[i] as MultiOptionTokenViewModel;

                                bool add = true;
                                foreach (ViewTokenViewModel item in vm.Submodules)
                                {
                                    if (item.ViewCode == UPDATE_VERSION_TOKEN_CODE)
                                    {
                                        add = false;
                                        break;
                                    }
                                }

                                if (add)
                                {
                                    _downloadNewVersionVM = new ViewTokenViewModel(
                                        new ViewToken(UPDATE_VERSION_TOKEN_CODE, "NoRegion",
                                        new ToolbarSettings(TranslationManager.Instance.TranslateOrSetDefault("Info_DownloadNewUpdate", "Download new update"),
                                        "",
                                        ToolBarLocation.Submodule_of_MultiSubmoduleSelector,
                                        0,
                                        ""),
                                        FENROBEX.Data.Permissions.Enums.SecurityActions.NoSecurityRequired), false);

                                    _downloadNewVersionVM.IsDownloadNewVersion = true;
                                    _downloadNewVersionVM.State = FENROBEX.Data.Permissions.Enums.SecurityState.Valid;
                                    _downloadNewVersionVM.IsUpdate = true;
                                    _downloadNewVersionVM.IsEnabled = true;
                                    _downloadNewVersionVM.Parent = vm;
                                    vm.Submodules.Add(_downloadNewVersionVM);

                                    vm.UpdateRequired = true;
                                }
                            }
                        }
                    }
                }
            }

            // The timer is created after the first comparison, so ticks start only once
            // CheckNewVersion has run at least once.
            if (_newVersionTimer == null)
            {
                _newVersionTimer = new DispatcherTimer();
                _newVersionTimer.Interval = TimeSpan.FromMinutes(CHECK_NEW_VERSION_TIME_PERIOD_MINUTES);
                _newVersionTimer.Tick += newVersionTimerCallBack;
                _newVersionTimer.Start();
            }
        }

        /// <summary>
        /// DispatcherTimer raises Tick on its dispatcher thread. This callback repeats the feed
        /// parsing, tracks the highest version seen in _latestVersion and calls CheckNewVersion
        /// again, and any exception is logged rather than stopping the timer.
        /// </summary>
        void newVersionTimerCallBack(object sender, EventArgs e)
        {
            try
            {
                // The parse of record 0 matches the initialization handler, including the default
                // release date and the reversed date parts.
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    FENROBEX.Data.RecordsContainer.FENROBEXRecordsContainer record = FENROBEX.PQZxml.PQZxmlReader.ReadMessage(client.DownloadString(CheckNewVersionLink), null, false);

                    FENROBEXRecordBase rec = record.GetRecord(0);
                    if (rec is ErrorRecord)
                        throw new ErrorException((rec as ErrorRecord).Status, "Error");

                    InstantConfigurationRecord instant = rec as InstantConfigurationRecord;
                    if (instant == null)
                        throw new InvalidDataException("Invalid record type");

                    string latestVersion = instant.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.APPLICATION_VERSION);

                    string releaseDate;
                    if (!instant.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.LATEST_VERSION_RELEASE_DATE, out releaseDate))
                        releaseDate = "1/1/1970";

                    string[] values = releaseDate.Split(new char[] { '/' });
                    _latestVersionReleaseDate = new PQZDateTime(int.Parse(values[2]), int.Parse(values[1]), int.Parse(values[0]));
                    _releaseNotes = instant.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.RELEASE_NOTES);

                    _newVersionDownloadPathSapphire = instant.Configuration.GetConfigurationValue<string>(new CustomConfiguration("DOWNLOAD_PATH", FENROBEXType.STRING));

                    if (!instant.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_RELEASE_NOTES_URI, out _releaseNotesURI))
                    {
                        _releaseNotesURI = string.Empty;
                    }

                    // The follow-up records are read like in the initialization handler, with two
                    // differences: an APPLICATION_VERSION record is used for every application
                    // type, and there is no PUSH_SERVER_VERSION branch.
                    if (record.RecordsCount > 1)
                    {
                        string Version2Check = string.Empty;
                        string pureVersion = string.Empty;
                        string g4Version = string.Empty;
                        string blacklist = string.Empty;

                        string versionCheck;
                        for (int i = 1; i < record.RecordsCount; i++)
                        {
                            instant = record.GetRecord(i) as InstantConfigurationRecord;
                            if (instant == null)
                                throw new InvalidDataException("Invalid record type");
                            if (instant.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.APPLICATION_VERSION, out versionCheck))
                            {
                                // Only a record for the exact running version feeds the update
                                // number, build number, path and notes; the last such record wins.
                                if (new Version(versionCheck) == Assembly.GetEntryAssembly().GetName().Version)
                                {
                                    _lastUpdateVersionSapphire = new Version(versionCheck);
                                    _lastUpdateNumberSapphire = instant.Configuration.GetConfigurationValue<int>(new CustomConfiguration("UPDATE_NUMBER", FENROBEXType.INT4));
                                    int tempResult;
                                    if (instant.Configuration.TryGetConfigurationValue<int>(new CustomConfiguration("UPDATE_BUILD_NUMBER", FENROBEXType.INT4), out tempResult))
                                    {
                                        _lastUpdateBuildNumberSapphire = tempResult;
                                    }

                                    _newUpdateDownloadPathSapphire = instant.Configuration.GetConfigurationValue<string>(new CustomConfiguration("DOWNLOAD_PATH", FENROBEXType.STRING));
                                    _releaseNotesUpdateSapphire = instant.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.RELEASE_NOTES);
                                }
                            }
                            else if (instant.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration("G5_VERSION", FENROBEXType.STRING), out Version2Check))
                            {
                                string Download = instant.Configuration.GetConfigurationValue<string>(new CustomConfiguration("G5_DOWNLOAD_PATH", FENROBEXType.STRING));
                                FENROBEXClientGlobals.LastVersionG5 = new Version(Version2Check);
                                FENROBEXClientGlobals.DownloadURLG5 = Download;
                            }
                            else if (instant.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration("PURE_VERSION", FENROBEXType.STRING), out pureVersion))
                            {
                                string Download = instant.Configuration.GetConfigurationValue<string>(new CustomConfiguration("PURE_DOWNLOAD_PATH", FENROBEXType.STRING));
                                FENROBEXClientGlobals.LastVersionPure = new Version(pureVersion);
                                FENROBEXClientGlobals.DownloadURLPure = Download;
                            }
                            else if (instant.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration("G4_VERSION", FENROBEXType.STRING), out g4Version))
                            {
                                string Download = instant.Configuration.GetConfigurationValue<string>(new CustomConfiguration("G4_DOWNLOAD_PATH", FENROBEXType.STRING));
                                FENROBEXClientGlobals.LastVersionG4 = new Version(g4Version);
                                FENROBEXClientGlobals.DownloadURLG4 = Download;
                            }
                            else if (instant.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration("BLACK_LIST", FENROBEXType.STRING), out blacklist))
                            {
                                FENROBEXClientGlobals.BlackList = blacklist;
                            }
                            else if (instant.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration("SERVER_ADD_ONES_VERSION", FENROBEXType.STRING), out versionCheck))
                            {
                                var serverVersion = new Version(versionCheck);
                                if (FENROBEXClientGlobals.SapphireToAddOnesVersion == null)
                                {
                                    FENROBEXClientGlobals.SapphireToAddOnesVersion = new Dictionary<Version, Dictionary<string, Tuple<Version, string, string>>>();
                                }
                                Dictionary<string, Tuple<Version, string, string>> pureToSimple;
                                if (!FENROBEXClientGlobals.SapphireToAddOnesVersion.TryGetValue(serverVersion, out pureToSimple))
                                {
                                    pureToSimple = new Dictionary<string, Tuple<Version, string, string>>();
                                    FENROBEXClientGlobals.SapphireToAddOnesVersion.Add(serverVersion, pureToSimple);
                                }

                                ListValuesContainer<string> simpleValuesList;
                                if (instant.Configuration.TryGetConfigurationValue<ListValuesContainer<string>>(new CustomConfiguration("ADD_ONES_VERSIONS", FENROBEXType.VSTRING), out simpleValuesList))
                                {
                                    for (int j = 0; j < simpleValuesList.Count; j += 3)
                                    {
                                        var addOneKey = simpleValuesList[j];
                                        var am_version = new Version(simpleValuesList[j + 1]);
                                        var am_url = simpleValuesList[j + 2];

                                        pureToSimple[addOneKey] = new Tuple<Version, string, string>(am_version, am_url, "");
                                    }
                                }
                                else if (instant.Configuration.TryGetConfigurationValue<ListValuesContainer<string>>(new CustomConfiguration("ADD_ONES_VERSIONS_DETAILED", FENROBEXType.VSTRING), out simpleValuesList))
                                {
                                    // The detailed list is read four strings at a time here as
                                    // well, with the third and fourth strings named the other way
                                    // round; the tuple still stores the fourth string second and
                                    // the third string third.
                                    for (int j = 0; j < simpleValuesList.Count; j += 4)
                                    {
                                        var addOneKey = simpleValuesList[j];
                                        var am_version = new Version(simpleValuesList[j + 1]);
                                        var descUrl = simpleValuesList[j + 2];
                                        var am_url = simpleValuesList[j + 3];

                                        pureToSimple[addOneKey] = new Tuple<Version, string, string>(am_version, am_url, descUrl);
                                    }
                                }
                            }
                        }
                    }

                    // Unlike the initialization handler, no G5 substitution happens here, so the
                    // feed version of record 0 is compared as it is.
                    Version appVersion = new Version(latestVersion);
                    // Check if it's latest version
                    if (_latestVersion == null || appVersion > _latestVersion)
                    {
                        _latestVersion = appVersion;

                        // Old installs are removed only when a higher version than any seen before
                        // arrives, not on every tick.
                        RemoveOldInstallations();
                    }
                    // Check if newer than the current
                    CheckNewVersion(appVersion);
                }
            }
            catch (Exception ex)
            {
                // Logged without rethrowing so that one failed tick does not stop later ones.
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Deletes the temporary folder left by earlier downloads on a new background thread so
        /// that the caller is not blocked; a delete failure is logged on that thread and otherwise
        /// ignored.
        /// </summary>
        private void RemoveOldInstallations()
        {
            string tempFolder = Path.Combine(Path.GetTempPath(), "FENROBEX_new_version");


            if (Directory.Exists(tempFolder))
            {
                new Thread(() =>
                {
                    try
                    {
                        Directory.Delete(tempFolder, true);
                    }
                    catch (Exception ex)
                    {
                        FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false);
                    }
                }).Start();
            }
        }

        /// <summary>
        /// Selects the first left bar item once its region has been registered with the region
        /// manager, then detaches itself so this happens at most once. Exceptions, such as a token
        /// without settings, are swallowed and the handler stays attached.
        /// </summary>
        private void Regions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // With no left items yet nothing is selected and the handler keeps listening for
                // later region changes.
                if (LeftBarItems.Count > 0)
                {
                    foreach (IRegion region in _manager.Regions)
                    {
                        if ((region.Name == LeftBarItems[0].ViewToken.RegionName))
                        {
                            LeftBarItems[0].IsSelected = true;
                            // Unsubscribing before setting LeftSelectedItem means region changes
                            // caused by the view switch do not re-enter this handler.
                            _manager.Regions.CollectionChanged -= Regions_CollectionChanged;
                            LeftSelectedItem = LeftBarItems[0];
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Permission changes re-validate all token states and then refresh the license entry's
        /// availability; failures are ignored.
        /// </summary>
        private void OnAuthorizedOperationsUpdate(ServerDataUpdatedEventArgs args)
        {
            try
            {
                CheckSecurity();
                UpdateLicenseAvailability();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing until the license entry exists; otherwise it refreshes the entry's tooltip
        /// and admin flag through SetAvalabilityForInstallLicense and applies the returned
        /// availability.
        /// </summary>
        private void UpdateLicenseAvailability()
        {
            if (_upgradeLicenseVM != null)
            {
                bool canUpgrade = SetAvalabilityForInstallLicense();
                _upgradeLicenseVM.IsEnabled = canUpgrade;
            }
        }

        /// <summary>
        /// The view mdoel of the submodules combo box is bound to switch on the view, instead of multisubmoduletoken
        /// </summary>
        /// <param name="vm"></param>
        private void SwitchSubmodel(ViewTokenViewModel vm)
        {
            // Submodules whose state is not Valid are ignored, with no selection change or
            // message.
            if (vm.State == FENROBEX.Data.Permissions.Enums.SecurityState.Valid)
            {
                #region Selecting own tab - no switching event required

                // Only submodules with a parent are handled; the parent is the multi-option item
                // that owns them and is what the toolbar shows as selected.
                if (vm.Parent != null)
                {
                    // A submodule of a left bar item switches selection without the unsaved-data
                    // prompt.
                    if (vm.Parent.ViewToken.ToolbarSettings.ToolBarLocation == ToolBarLocation.LeftBar)
                    {
                        vm.Parent.IsSelected = true;

                        if (_leftselectedItem != null)
                            _leftselectedItem.IsSelected = false;
                        if (_rightSelectedItem != null)
                            _rightSelectedItem.IsSelected = false;

                        _leftselectedItem = vm.Parent;
                        _rightSelectedItem = null;
                    }
                    else
                    {
                        // For right bar parents the save handshake runs first; a cancel restores
                        // the left highlight and stops before any dialog or view switch.
                        if (SaveModuleDataContainer.Instance.HasUnsavedData())
                        {
                            SaveConfigurationsEventArgs args = new SaveConfigurationsEventArgs();
                            _eventAggregator.GetEvent<SaveConfigurationsEvent>().Publish(args);
                            if (args.IsCanceled)
                            {
                                if (_leftselectedItem != null)
                                    _leftselectedItem.IsSelected = true;
                                return;
                            }
                        }

                        vm.Parent.IsSelected = true;

                        // The parent becomes the right selection here, and the left selection is
                        // cleared so only one side is active.
                        _rightSelectedItem = vm.Parent;
                        if (_rightSelectedItem != null)
                            _rightSelectedItem.IsSelected = false;


                        if (null != vm)
                        {
                            ViewTokenViewModel temp = _leftselectedItem;
                            _leftselectedItem = null;
                            if (temp != null)
                                temp.IsSelected = false;
                        }
                    }

                    #endregion

                    #region Setting selected style of submodule items

                    // Every sibling submodule except the clicked one is deselected, so only the
                    // clicked entry shows as selected in the selector.
                    for (int j = 0; j < vm.Parent.Submodules.Count; j++)
                    {
                        if (vm.Parent.Submodules[j] != vm)
                        {
                            vm.Parent.Submodules[j].IsSelected = false;
                        }
                    }

                    #endregion

                    #region Checking if the clicked submodule is upgrading license, or showing about

                    // The three synthetic codes open dialogs; any other code switches the main
                    // view to the submodule's token.
                    if (vm.ViewToken.ViewCode == UPGRADE_LICENSE_TOKEN_CODE)
                    {
                        // When the server needs admin rights for the license, the user confirms a
                        // dialog whose work function restarts the client elevated instead of
                        // opening the wizard.
                        if (vm.IsResetAsAdminNeeded)
                        {
                            string message = TranslationManager.Instance.TranslateOrSetDefault("Core_InstallLicense_AprovalMessageTitle", "In order to install license for the first time , you should run with administrator privileges");

                            _dController.OpendDialogCommand(null, new Func<object, CancellationToken, Action<string, double>, Tuple<FENROBEX.Data.Common.PQZStatus, string>>((d, ct, callback) =>
                            {
                                Tuple<FENROBEX.Data.Common.PQZStatus, string> resultValue = null;
                                try
                                {
                                    // The helper executable is looked up next to the assembly that
                                    // defines Server, using its code base URI unescaped to a file
                                    // path.
                                    UriBuilder uriBuilder = new UriBuilder(Assembly.GetAssembly(typeof(Server)).CodeBase);
                                    string clientPath = Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path)), "ResetClientAsAdmin.exe");
                                    // If the helper file does not exist the function returns null
                                    // and the client keeps running.
                                    if (File.Exists(clientPath))
                                    {
                                        ProcessStartInfo start = new ProcessStartInfo();
                                        start.FileName = clientPath;
                                        start.RedirectStandardOutput = true;
                                        start.RedirectStandardError = true;
                                        start.UseShellExecute = false;
                                        start.CreateNoWindow = true;

                                        System.Diagnostics.Process process = new System.Diagnostics.Process()
                                        {
                                            StartInfo = start,
                                            EnableRaisingEvents = true
                                        };

                                        // The helper is started with no window and redirected
                                        // output, after which exit is announced through
                                        // ApplicationExitEvent and the process ends with exit code
                                        // 1.
                                        process.Start();

                                        _eventAggregator.GetEvent<ApplicationExitEvent>().Publish(new object());
                                        System.Environment.Exit(1);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false);
                                }

                                return resultValue;
                            }), message, "", true);
                        }
                        else
                        {
                            // Without the admin requirement the install wizard opens directly,
                            // with false and an empty string as its arguments.
                            _coreController.OpenInstallLicenseWizardCommand(false, string.Empty);
                        }
                    }
                    else if (vm.ViewToken.ViewCode == ABOUT_TOKEN_CODE)
                    {
                        _coreController.OpenAboutDialogCommand();
                    }
                    else if (vm.ViewToken.ViewCode == UPDATE_VERSION_TOKEN_CODE)
                    {
                        // IsUpdate was set by CheckNewVersion: true for a same-version update and
                        // false for a full new version, which decides which download path is
                        // passed.
                        string newDownloadPath = string.Empty;

                        if (vm.IsUpdate)
                        {
                            newDownloadPath = _newUpdateDownloadPathSapphire;
                        }
                        else
                        {
                            newDownloadPath = _newVersionDownloadPathSapphire;
                        }

                        // All release values come from the fields filled by the last successful
                        // feed parse; _latestVersion may still be null if only an update was
                        // offered.
                        _coreController.OpenDownloadClientNewVersionCommand(
                                                                            _latestVersion,
                                                                            _latestVersionReleaseDate,
                                                                            _releaseNotes,
                                                                            _releaseNotesURI,
                                                                            _lastUpdateNumberSapphire,
                                                                            _lastUpdateBuildNumberSapphire,
                                                                            vm.IsUpdate,
                                                                            _releaseNotesUpdateSapphire,
                                                                            newDownloadPath);


                    }
                    else
                    {
                        _viewsControllerService.SwitchViewCommand.Execute(vm.ViewToken);
                    }

                    #endregion

                    // The parent is re-highlighted at the end because the right-bar branch above
                    // clears its flag after assigning it.
                    vm.Parent.IsSelected = true;
                    RaisePropertyChanged("RightSelectedItem");
                    RaisePropertyChanged("LeftSelectedItem");
                }
            }
        }

        /// <summary>
        /// Feeds each token already registered for MainRegion through the same path as the
        /// added-token event, so the bars reflect them at construction.
        /// </summary>
        private void InitItemsCollection()
        {
            var tokens = _viewsControllerService.GetViewTokens("MainRegion");

            foreach (var item in tokens)
            {
                ViewTokenAdded(item);
            }
        }

        /// <summary>
        /// Called whenever Tasks performed on an instant record, meaning - next license expiration date will change now 
        /// </summary>
        /// <param name="args"></param>
        private void OnLicenseChanged(ServerDataUpdatedEventArgs args)
        {
            try
            {
                CheckSecurity();
                UpdateLicenseAvailability();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Event being called whenever the core controller changes the current server
        /// </summary>
        /// <param name="ea"></param>
        public void OnServerDataUpdated(BaseDataUpdatedEventArgs ea)
        {
            try
            {
                // Any server add, remove or data update re-validates token states against the
                // security provider.
                if (ea is Client.Infrastructers.Events.DataUpdatedEvent.ServerAddedEventArgs ||
                    ea is Client.Infrastructers.Events.DataUpdatedEvent.ServerRemovedEventArgs ||
                    ea is Client.Infrastructers.Events.DataUpdatedEvent.ServerDataUpdatedEventArgs)
                {
                    CheckSecurity();
                }

                // License availability depends on the local server's connection state, so it is
                // refreshed only when server data changes.
                if (ea is Client.Infrastructers.Events.DataUpdatedEvent.ServerDataUpdatedEventArgs)
                {
                    UpdateLicenseAvailability();
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recomputes each bar item's state from its token's security action, and for multi-option
        /// items also their submodules. The license and about entries keep the Valid state they got
        /// at creation, while the download entry is re-validated like any other submodule; any
        /// exception is logged and stops the remaining updates.
        /// </summary>
        private void CheckSecurity()
        {
            try
            {
                for (int i = 0; i < LeftBarItems.Count; i++)
                {
                    LeftBarItems[i].State = FENROBEX.CommonUI.Security.UISecurityManager.Instance.SecurityProvider.Validate(LeftBarItems[i].ViewToken.SecurityAction);
                }
                for (int i = 0; i < RightBarItems.Count; i++)
                {
                    RightBarItems[i].State = FENROBEX.CommonUI.Security.UISecurityManager.Instance.SecurityProvider.Validate(RightBarItems[i].ViewToken.SecurityAction);
                    if (RightBarItems[i] is MultiOptionTokenViewModel)
                    {
                        MultiOptionTokenViewModel vm = RightBarItems[i] as MultiOptionTokenViewModel;

                        for (int j = 0; j < vm.Submodules.Count; j++)
                        {
                            if (vm.Submodules[j].ViewToken.ViewCode != UPGRADE_LICENSE_TOKEN_CODE && vm.Submodules[j].ViewToken.ViewCode != ABOUT_TOKEN_CODE)
                            {
                                vm.Submodules[j].State = FENROBEX.CommonUI.Security.UISecurityManager.Instance.SecurityProvider.Validate(vm.Submodules[j].ViewToken.SecurityAction);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Event being called by submodule creation through viewmanager
        /// </summary>
        /// <param name="token"></param>
        private void ViewTokenAdded(ViewToken token)
        {
            // Tokens for other regions are ignored; only MainRegion tokens appear on the toolbar.
            if (token.RegionName == "MainRegion")
            {
                try
                {
                    // Set before the collection is cleared so that selections pushed back by bound
                    // controls during the rebuild are filtered in LeftSelectedItem; the finally
                    // block resets it even when an exception is swallowed.
                    _onAdd = true;
                    ObservableCollection<ViewTokenViewModel> collection = null;

                    // A token's location picks its bar; submodule tokens have no bar of their own
                    // and are skipped.
                    switch (token.ToolbarSettings.ToolBarLocation)
                    {
                        case ToolBarLocation.LeftBar:
                            collection = LeftBarItems;
                            break;
                        case ToolBarLocation.RightBar:
                            collection = RightBarItems;
                            break;
                        case ToolBarLocation.Submodule_of_MultiSubmoduleSelector:
                            break;
                    }

                    if (null != collection)
                    {
                        // The new item is added to a copy, which is sorted and then copied back,
                        // so the visible collection always ends in sorted order. For example,
                        // adding a third token to a two-item bar sorts three items, clears the bar
                        // and adds all three again.
                        List<ViewTokenViewModel> newColl = new List<ViewTokenViewModel>(collection);

                        ViewTokenViewModel tempElement;

                        if (token is MultiSubmodulesViewToken)
                        {
                            // Each submodule of a multi-option token gets its state validated and
                            // its Parent set so SwitchSubmodel can find the owning bar item.
                            MultiOptionTokenViewModel item = new MultiOptionTokenViewModel(token as MultiSubmodulesViewToken);
                            foreach (ViewTokenViewModel item1 in item.Submodules)
                            {
                                item1.State = FENROBEX.CommonUI.Security.UISecurityManager.Instance.SecurityProvider.Validate(item1.ViewToken.SecurityAction);
                                item1.Parent = item;
                            }

                            // Every multi-option item gets an Install/Upgrade license entry and an
                            // About entry appended after its own submodules; both need no security
                            // action and are always Valid.
                            ViewTokenViewModel updateLicense = new ViewTokenViewModel(
                                new ViewToken(UPGRADE_LICENSE_TOKEN_CODE, "NoRegion",
                                new ToolbarSettings(TranslationManager.Instance.TranslateOrSetDefault("Info_InstallUpgradeLicense", "Install/Upgrade license"),
                                "",
                                ToolBarLocation.Submodule_of_MultiSubmoduleSelector,
                                0,
                                ""),
                                FENROBEX.Data.Permissions.Enums.SecurityActions.NoSecurityRequired), false);

                            updateLicense.State = FENROBEX.Data.Permissions.Enums.SecurityState.Valid;
                            // _upgradeLicenseVM is assigned before SetAvalabilityForInstallLicense
                            // runs because that method writes the entry's tooltip and admin flag
                            // through the field.
                            _upgradeLicenseVM = updateLicense;
                            updateLicense.IsEnabled = SetAvalabilityForInstallLicense();
                            updateLicense.Parent = item;
                            item.Submodules.Add(updateLicense);

                            // The About caption is the translated word followed by the application
                            // name from the private label settings.
                            ViewTokenViewModel about = new ViewTokenViewModel(
                                new ViewToken(ABOUT_TOKEN_CODE, "NoRegion",
                                new ToolbarSettings(TranslationManager.Instance.TranslateOrSetDefault("Info_About", "About") + " " + FENROBEXPrivateLabel.Instance.AppName,
                                "",
                                ToolBarLocation.Submodule_of_MultiSubmoduleSelector,
                                0,
                                ""),
                                FENROBEX.Data.Permissions.Enums.SecurityActions.NoSecurityRequired), false);

                            about.State = FENROBEX.Data.Permissions.Enums.SecurityState.Valid;
                            about.IsEnabled = true;
                            about.Parent = item;
                            item.Submodules.Add(about);

                            tempElement = item;
                        }
                        else
                        {
                            tempElement = new ViewTokenViewModel(token, false);
                        }

                        // The bar item's own state is validated after construction, whether it is
                        // a plain or a multi-option item.
                        tempElement.State = FENROBEX.CommonUI.Security.UISecurityManager.Instance.SecurityProvider.Validate(token.SecurityAction);

                        newColl.Add(tempElement);
                        // Uses the element type's default comparison; if it cannot compare, Sort
                        // throws and the swallowed exception leaves the collection unchanged.
                        newColl.Sort();

                        // Clear followed by one Add per item produces a reset notification and
                        // then one add notification per item for bound controls.
                        collection.Clear();

                        foreach (ViewTokenViewModel item in newColl)
                        {
                            collection.Add(item);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    _onAdd = false;
                }
            }
        }

        /// <summary>
        /// Refreshes the license entry's tooltip and admin flag as a side effect, then returns
        /// whether installing is allowed. That requires _isAdmin, a remote-connected local server
        /// and a known admin-permission value, whatever that value is. For example, with
        /// LocalLicenseExpired the tooltip gains the upgrade message and the result is false.
        /// </summary>
        private bool SetAvalabilityForInstallLicense()
        {
            // The local server drives the whole decision; its connection state selects the tooltip
            // text.
            var server = _dataService.GetLocalServer();

            if (server.ConnectionState == ConnectionState.LocalLicenseExpired)
            {
                if (_upgradeLicenseVM != null)
                {
                    string displayName = _upgradeLicenseVM.ViewToken.ToolbarSettings.DisplayName;
                    // An empty display name falls back to a translation keyed by
                    // Common_ModuleDisplayName_ plus the view code, with the view code itself as
                    // the default.
                    if (string.IsNullOrEmpty(displayName))
                    {
                        displayName = TranslationManager.Instance.TranslateOrSetDefault("Common_ModuleDisplayName_" + _upgradeLicenseVM.ViewCode, _upgradeLicenseVM.ViewCode);
                    }
                    _upgradeLicenseVM.ToolTip = displayName + " :" + TranslationManager.Instance.TranslateOrSetDefault("Inf_License_UpgradeRequired", " First upgrade local server");
                }
            }
            else
            {
                var displayName = _upgradeLicenseVM.ViewToken.ToolbarSettings.DisplayName;
                if (string.IsNullOrEmpty(displayName))
                {
                    displayName = TranslationManager.Instance.TranslateOrSetDefault("Common_ModuleDisplayName_" + _upgradeLicenseVM.ViewCode, _upgradeLicenseVM.ViewCode);
                }
                _upgradeLicenseVM.ToolTip = displayName;
                // An unknown admin requirement is treated as not required.
                _upgradeLicenseVM.IsResetAsAdminNeeded = server.IsAdminPermissionsRequiredForLicense.HasValue ? server.IsAdminPermissionsRequiredForLicense.Value : false;
            }

            // Only a remote-connected server can return true; any other state, including an
            // expired local license, yields false.
            if (_isAdmin && server != null && server.ConnectionState == ConnectionState.RemoteConnected)
            {
                return server.IsAdminPermissionsRequiredForLicense.HasValue;
            }

            return false;
        }

        /// <summary>
        /// Called whenever another view requests from the core to switch to a new module
        /// </summary>
        /// <param name="args"></param>
        private void OnSwitchingModule(SwitchModulesEventsArgs args)
        {
            // Left items are searched first, so a code present on both bars selects the left item.
            // A left match switches with the request's configuration, and no
            // SaveConfigurationsEvent is published on this path.
            for (int i = 0; i < LeftBarItems.Count; i++)
            {
                if (LeftBarItems[i].ViewCode == args.ModuleCode)
                {
                    _leftselectedItem = LeftBarItems[i];
                    _leftselectedItem.IsSelected = true;
                    _viewsControllerService.SwitchView(args.ModuleCode, args.Configuration);
                    return;
                }
            }

            // A right match clears both selections before selecting the new item, so only one
            // token stays highlighted.
            for (int i = 0; i < RightBarItems.Count; i++)
            {
                if (RightBarItems[i].ViewCode == args.ModuleCode)
                {
                    if (_rightSelectedItem != null)
                    {
                        _rightSelectedItem.IsSelected = false;
                        _rightSelectedItem = null;
                    }
                    if (_leftselectedItem != null)
                    {
                        _leftselectedItem.IsSelected = false;
                        _leftselectedItem = null;
                    }

                    _rightSelectedItem = RightBarItems[i];
                    _rightSelectedItem.IsSelected = true;

                    string code = args.ModuleCode;
                    // The submodule code is used only when the matched item has submodules and the
                    // request names one. For example, an item with two submodules and a
                    // SubmoduleCode switches to that submodule, while an item without submodules
                    // switches to ModuleCode even when a SubmoduleCode is given.
                    if (_rightSelectedItem.Submodules != null && _rightSelectedItem.Submodules.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(args.SubmoduleCode))
                            code = args.SubmoduleCode;
                    }

                    // No matching code on either bar means no switch at all and no selection
                    // change.
                    _viewsControllerService.SwitchView(code, args.Configuration);

                    return;

                }
            }
        }

        #endregion

    }
}

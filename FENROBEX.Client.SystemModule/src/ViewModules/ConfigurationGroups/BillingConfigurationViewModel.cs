/*
 * Manages the time-of-use billing configurations of one data source as a list of editable entries.
 * Loading asks the system service for the server's configurations and rebuilds the bound list on
 * the dispatcher. It reports parse failures in one dialog and selects the first entry. Commands
 * add an entry, import one from a file, export the selected one to a file, or remove it through a
 * controller dialog that calls back into the server removal. Changed entries are turned into
 * calendar XML keyed by configuration ID, and restoring reloads the whole list from the server, as
 * refreshing does when values are invalid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.Controllers;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.Services;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Utils.XMLStreamer;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Data;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.Data.Configurations;
using System.IO;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    /// <summary>
    /// Sits in the configuration group framework: the base class calls the load, refresh, change,
    /// update, restore and validation overrides, and the commands serve the view.
    /// </summary>
    public class BillingConfigurationViewModel : DynamicLoadedConfigurationGroupBase
    {
        #region Members
        /// <summary>
        /// Entry shown in the view; its setter also updates whether the remove command can run.
        /// </summary>
        TOUMainViewModel _selectedConfigurationWorkspace;
        /// <summary>
        /// Collection bound to the view; reloads clear it in place instead of replacing it.
        /// </summary>
        ObservableCollection<TOUMainViewModel> _touConfigurationsList;
        /// <summary>
        /// Entries built from server data: each load appends to it, and removal takes the removed
        /// entry out.
        /// </summary>
        List<TOUMainViewModel> _touConfigurationsOnServerList;

        ISystemService _systemService;
        ISystemController _controller;

        bool _isChangeWorkspaceCanceled;
        private IDialogController _dialogController;
        private ISetupDialogController _setupDialogController;
        #endregion

        #region CTor & initialization
        /// <summary>
        /// Any exception during setup is logged rather than rethrown, so the object is still
        /// created.
        /// </summary>
        public BillingConfigurationViewModel(BaseDataSourceConfiguration configuration, Dispatcher dispatcher, ISystemService systemService, ISystemController controller)
            : base(configuration, TranslationManager.Instance.TranslateOrSetDefault("System_Billing_Title", "Billing"), dispatcher)
        {
            try
            {
                _touConfigurationsList = new ObservableCollection<TOUMainViewModel>();
                _touConfigurationsOnServerList = new List<TOUMainViewModel>();

                _systemService = systemService;
                _controller = controller;

                SupportRefreshOnSelection = true;

                AddTOUCommand = new DelegateCommand(AddTouConfig);

                // Remove needs a selection, and Export also needs the selected entry to have no
                // invalid values; the selection setter raises CanExecuteChanged for Remove.
                RemoveTOUCommand = new DelegateCommand(RemoveTouConfig, () => SelectedConfigurationWorkspace != null);
                ExportTOUCommand = new RelayCommand(ExportTouConfig,
                    () => SelectedConfigurationWorkspace != null && !SelectedConfigurationWorkspace.HasInvalidValues());
                // The import method has no handler of its own, so this wrapper logs file and parse
                // errors instead of letting them leave the command.
                ImportTOUCommand = new DelegateCommand(() => 
                    {
                        try
                        {
                            ImportTouConfig();
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                    });

                // Both dialog controllers are resolved once and handed to every entry view model
                // built here.
                _dialogController = ServiceLocator.Current.GetInstance<IDialogController>();
                _setupDialogController = ServiceLocator.Current.GetInstance<ISetupDialogController>();

            }
            catch (Exception exec)
            {
                UILoggerUtils.LogException(exec);
            }
        }
        #endregion

        #region Commands

        public DelegateCommand AddTOUCommand { get; set; }
        public DelegateCommand RemoveTOUCommand { get; set; }
        public RelayCommand ExportTOUCommand { get; set; }
        public DelegateCommand ImportTOUCommand { get; set; }
        #endregion

        #region Interface
        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            // Loading is the same server fetch used by refresh and restore, keyed by the data
            // source's server key.
            await BuidTous(dsConf.ServerKey);
        }

        /// <summary>
        /// Only a PQZStatus.OK response changes the list; any other status leaves the current
        /// entries and selection as they are, and exceptions are only logged.
        /// </summary>
        private async Task BuidTous(ServerCompositeKey serverKey)
        {
            try
            {
                var tousResult = await _systemService.GetServerTous(serverKey);
                FENROBEXResultStatusPair<IEnumerable<BillingStatusObj>> tous = tousResult;

                switch (tous.ResponseStatus)
                {
                    case PQZStatus.OK:

                        // Changes to the bound collection and the message dialog run on the view's
                        // dispatcher.
                        Dispatcher.Invoke(() =>
                        {
                            _touConfigurationsList.Clear(); // Clear collection instead of creating a new one because of some binding issue

                            if (tous.Response != null)
                            {
                                // Each Failed entry adds one "name status" line, while
                                // FailedToParseFile entries are only counted; two Failed and one
                                // FailedToParseFile give two lines plus the translated whole-file
                                // sentence in one dialog.
                                string parsingFailures = string.Empty;
                                int entireFileFailed = 0;

                                foreach (BillingStatusObj touObj in tous.Response)
                                {
                                    // Entries from the server pass false as the last argument,
                                    // while added and imported entries pass true.
                                    TOUMainViewModel tou = new TOUMainViewModel(touObj.Data,_dialogController, _setupDialogController, false);
                                    _touConfigurationsList.Add(tou);
                                    _touConfigurationsOnServerList.Add(tou);


                                    // Entries with a failed status are still added to both lists
                                    // before being reported.
                                    if (touObj.Status == BillingStatus.Failed)
                                    {
                                        UILoggerUtils.LogError(touObj.ErrorLog);
                                        parsingFailures += touObj.Data.Name + " " + touObj.Status.ToString() + "\n";
                                    }
                                    else if (touObj.Status == BillingStatus.FailedToParseFile)
                                    {
                                        entireFileFailed++;
                                    }
                                }
                                if (!string.IsNullOrEmpty(parsingFailures) || entireFileFailed > 0)
                                {
                                    if (entireFileFailed > 0)
                                    {
                                        parsingFailures += TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ParseEntireFile_ErrorMessage", "Failed to parse some entire files.");
                                    }
                                    string caption = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_Parsing_ErrorTitle", "Parsing failure");
                                    _dialogController.ShowMessage(caption, parsingFailures);
                                }
                            }

                            // After every load the first entry becomes the selection, replacing
                            // any earlier one.
                            if (_touConfigurationsList.Count > 0)
                            {
                                this.SelectedConfigurationWorkspace = _touConfigurationsList.First();
                            }
                        });
                        break;
                    default:
                        break;
                }



            }
            catch (Exception exec)
            {
                UILoggerUtils.LogException(exec);
            }
        }

        /// <summary>
        /// Called after changes are applied: each changed entry has its changed flag cleared, and
        /// its display name is synced to the name in its configuration info, with change
        /// notifications fired only when that name differs.
        /// </summary>
        public override void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValues)
        {
            try
            {
                foreach (TOUMainViewModel tou in TouConfigurationsList)
                {
                    if (tou.IsConfigurationChanged)
                    {
                        tou.IsConfigurationChanged = false;
                        if (!tou.DisplayName.Equals(tou.ConfigurationInfoViewModel.Name))
                        {
                            tou.DisplayName = tou.ConfigurationInfoViewModel.Name;
                            tou.FireChanges();
                        }
                    }
                }
            }
            catch (Exception exec)
            {
                UILoggerUtils.LogException(exec);
            }
        }

        /// <summary>
        /// Reloads from the server only when some entry has invalid values; otherwise the entries
        /// and their edits stay as they are.
        /// </summary>
        protected override async Task StartRefresh(CancellationToken ct)
        {
            if (this.HasInvalidValues())
            {
                await BuidTous(Configuration.ServerKey);
            }
        }

        /// <summary>
        /// Returns false if any entry is invalid, even when others changed, so true means all
        /// entries are valid and at least one changed.
        /// </summary>
        public override bool IsConfigurationChanged()
        {
            if (_touConfigurationsList == null)
            {
                return false;
            }

            foreach (TOUMainViewModel touWorkspace in this.TouConfigurationsList)
            {
                if (!touWorkspace.IsValid)
                    return false;
            }

            foreach (TOUMainViewModel touWorkspace in this.TouConfigurationsList)
            {
                if (touWorkspace.IsConfigurationChanged)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the change set from changed entries only: key is the configuration ID, value is
        /// the calendar name and the serialized calendar XML.
        /// </summary>
        public override ChangedConfigurationsBase GetUpdatedValues()
        {

            try
            {
                TouChangedConfigurations changedConfig = new TouChangedConfigurations();
                changedConfig.ServerKey = Configuration.ServerKey;
                changedConfig.TouXmlConfigurations = new Dictionary<Guid, Tuple<string, string>>();

                foreach (TOUMainViewModel tou in _touConfigurationsList)
                {
                    if (tou.IsConfigurationChanged)
                    {
                        string xmlSchema = GetXMLCalendarSchema(tou.DataModel.DataContainer);
                        // If two changed entries share an ID, Add throws, and the catch below
                        // returns an empty change set.
                        changedConfig.TouXmlConfigurations.Add(tou.GetConfigurationID, new Tuple<string, string>(tou.DataModel.Configuration.CalendarName, xmlSchema));
                    }
                }

                return changedConfig;
            }
            catch (Exception exec)
            {
                UILoggerUtils.LogException(exec);
            }

            // Fallback after a logged exception: an empty change set with no server key.
            return new TouChangedConfigurations();
        }

        /// <summary>
        /// Discards local edits by reloading from the server; being async void, callers cannot
        /// await or observe its completion.
        /// </summary>
        public override async void RestoreOldValues()
        {
            await BuidTous(Configuration.ServerKey);
        }

        /// <summary>
        /// The result covers all entries, but the error text always comes from the selected entry,
        /// which may not be the invalid one.
        /// </summary>
        public override bool HasInvalidValues()
        {
            try
            {
                bool hasInvalidValues = _touConfigurationsList.Any(tou => tou.HasInvalidValues());

                var currentBilling = this.SelectedConfigurationWorkspace;

                if (hasInvalidValues)
                {
                    if (currentBilling != null)
                    {
                        InvalidMessage = currentBilling.GetAllErrors();
                    }
                }
                else
                {
                    InvalidMessage = string.Empty;

                    if (currentBilling != null)
                    {
                        // When everything is valid, the selected entry's five error lists are
                        // emptied along with the message.
                        ClearErrorsList(currentBilling);
                    }
                }

                return hasInvalidValues;
            }
            catch (Exception exec)
            {
                UILoggerUtils.LogException(exec);
            }

            // An exception while checking counts as invalid.
            return true;

        }
        #endregion

        #region Properties

        public TOUMainViewModel SelectedConfigurationWorkspace
        {
            get { return _selectedConfigurationWorkspace; }
            set
            {
                // No equality check: every assignment raises PropertyChanged and re-evaluates the
                // remove command.
                _selectedConfigurationWorkspace = value;
                this.RaisePropertyChanged("SelectedConfigurationWorkspace");
                RemoveTOUCommand.RaiseCanExecuteChanged();
            }
        }

        public ObservableCollection<TOUMainViewModel> TouConfigurationsList
        {
            get { return _touConfigurationsList; }
            set { _touConfigurationsList = value; }
        }
        #endregion

        /// <summary>
        /// Add new Tou configuration ViewModel
        /// On "Ok" issue the new ViewModel is added to the listboxs List model
        /// </summary>
        private void AddTouConfig()
        {
            try
            {
                // The names of all current entries go to the name dialog, with an empty string
                // where import passes a name taken from the file.
                var tousToBeRemoved = _touConfigurationsList.Select(x => x.DisplayName).ToList();

                string tousName = _controller.NewTOUConfigurationNameDialog(tousToBeRemoved, "");

                // An empty name from the dialog adds nothing.
                if (tousName == string.Empty)
                    return;


                var touData = new TOUConfigurationData(tousName);
                // A fresh GUID gives the new entry its own key in the change set.
                touData.TouConfigurationID = Guid.NewGuid();
                TouConfigurationsList.Add(new TOUMainViewModel(touData, _dialogController, _setupDialogController, true));
                SelectedConfigurationWorkspace = TouConfigurationsList.Last();
            }
            catch (Exception exec)
            {
                UILoggerUtils.LogException(exec);
            }
        }

        /// <summary>
        /// Removal is handed to the controller with the selected display name and RemoveTOUConfig
        /// as the callback; the server call and list removal happen in that callback.
        /// </summary>
        private async void RemoveTouConfig()
        {
            try
            {
                _controller.RemoveTOUConfigurationDialog(RemoveTOUConfig, this.SelectedConfigurationWorkspace.DisplayName);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        #region private methods
        /// <summary>
        /// Serializes the calendar data into a memory stream with the XML writer, then reads the
        /// stream back as a string for the change set.
        /// </summary>
        private string GetXMLCalendarSchema(TOUConfigurationData data)
        {
            string xmlString = string.Empty;
            using (MemoryStream msData = new MemoryStream())
            {
                TOUXmlWrite touWrite = new TOUXmlWrite(data, msData);
                touWrite.WriteXML();
                touWrite.Save();

                xmlString = TOUXmlRead.ReadStream(msData);
            }
            return xmlString;
        }

        /// <summary>
        /// Writes the selected entry's data as XML straight to the chosen file; FileMode.Create
        /// overwrites a file that already exists.
        /// </summary>
        private void ExportTouConfig()
        {
            if (this._selectedConfigurationWorkspace == null)
                return;


            try
            {
                SaveFileDialog saveFileDlg = new SaveFileDialog();
                saveFileDlg.FileName = this._selectedConfigurationWorkspace.DisplayName;
                saveFileDlg.Title = "Save As";
                saveFileDlg.DefaultExt = ".tou";
                saveFileDlg.Filter = "Time of use Files (*.Tou)|*.tou|Text documents|*.txt |All Files(*.*)|*.*";

                Nullable<bool> result = saveFileDlg.ShowDialog();

                if (result == true)
                {
                    string fileName = saveFileDlg.FileName;

                    TOUConfigurationData touData = this.SelectedConfigurationWorkspace.DataModel.DataContainer;

                    using (FileStream ms = new FileStream(fileName, FileMode.Create))
                    {
                        TOUXmlWrite touWrite = new TOUXmlWrite(touData, ms);
                        touWrite.WriteXML();
                        touWrite.Save();

                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// A FailedToParseFile result shows a message and imports nothing, while a Failed result
        /// shows a message naming the configuration but still imports what was parsed.
        /// </summary>
        private void ImportTouConfig()
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();

            openFileDlg.Title = "Open tou file";
            openFileDlg.DefaultExt = ".tou";
            openFileDlg.Filter = "Time of use Files (*.tou)|*.tou|Text documents|*.txt |All Files(*.*)|*.*";

            Nullable<bool> result = openFileDlg.ShowDialog();

            if (result == true)
            {
                TOUXmlRead touRead = new TOUXmlRead(openFileDlg.FileName);
                BillingStatusObj touData = touRead.ReadData(true);

                string displayMessage = string.Empty;

                switch (touData.Status)
                {
                    case BillingStatus.FailedToParseFile:
                        {
                            displayMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_SystemStatus_FailedToParseFile", "Failed to parse a file"); ;
                        }
                        break;
                    case BillingStatus.Failed:
                        {
                            displayMessage = TranslationManager.Instance.TranslateWithArgs("System_TOU_FailToParse_Message", "Fail to parse parts of the following configuration: {0}", touData.Data.Name);
                        }
                        break;
                }

                if (!string.IsNullOrEmpty(displayMessage))
                {
                    string caption = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_Parsing_ErrorTitle", "Parsing failure");
                    ServiceLocator.Current.GetInstance<IDialogController>().ShowMessage(caption, displayMessage);
                }

                if (touData.Status != BillingStatus.FailedToParseFile)
                {
                    string caption = openFileDlg.SafeFileName;
                    // Proposes a name by removing the first occurrence of a dot plus the default
                    // extension, wherever it appears in the file name.
                    if (openFileDlg.SafeFileName.IndexOf("." + openFileDlg.DefaultExt) > -1)
                    {
                        caption = openFileDlg.SafeFileName.Remove(openFileDlg.SafeFileName.IndexOf("." + openFileDlg.DefaultExt), ("." + openFileDlg.DefaultExt).Length);
                    }

                    var tousToBeRemoved = _touConfigurationsList.Select(x => x.DisplayName).ToList();

                    string tousName = _controller.NewTOUConfigurationNameDialog(tousToBeRemoved, caption);

                    // An empty name from the dialog abandons the import after the file was read.
                    if (tousName == string.Empty)
                        return;

                    var touData2 = touRead.Data;

                    // The chosen name replaces both the configuration name and its calendar name.
                    touData2.Name = tousName;
                    touData2.ConfigurationCollection.CalendarName = tousName;

                    // An empty ID or one already used by an entry in the list gets a fresh GUID,
                    // which keeps the change set keys apart.
                    if (touData2.TouConfigurationID == Guid.Empty || this.TouConfigurationsList.Any(x => x.GetConfigurationID == touData2.TouConfigurationID))
                    {
                        touData2.TouConfigurationID = Guid.NewGuid();
                    }

                    TouConfigurationsList.Add(new TOUMainViewModel(touData2, _dialogController, _setupDialogController, true));
                    SelectedConfigurationWorkspace = TouConfigurationsList.Last();
                }
            }
        }

        /// <summary>
        /// Empties the season, tariff, shifts, special days and charges error lists of one entry.
        /// </summary>
        private static void ClearErrorsList(TOUMainViewModel currentBilling)
        {
            currentBilling.SeasonErrorList.Clear();
            currentBilling.TarrifErrorList.Clear();
            currentBilling.ShiftsErrorList.Clear();
            currentBilling.SpecialDaysErrorList.Clear();
            currentBilling.ChargesErrorList.Clear();
        }
        #endregion

        #region private async methods

        /// <summary>
        /// Calls the server removal first, so the entry leaves both local lists only if that call
        /// completes without throwing; on an exception the lists are unchanged and
        /// InternalViewModelError is returned.
        /// </summary>
        private async Task<PQZStatus> RemoveTOUConfig()
        {
            var status = PQZStatus.OK;

            try
            {
                Guid configToRemove = this.SelectedConfigurationWorkspace.DataModel.DataContainer.TouConfigurationID;

                await _systemService.RemoveTUOConfiguration(this.Configuration.ServerKey, configToRemove,
                                                                                        this.SelectedConfigurationWorkspace.DataModel.DataContainer.Name);


                TouConfigurationsList.Remove(this.SelectedConfigurationWorkspace);
                _touConfigurationsOnServerList.Remove(this.SelectedConfigurationWorkspace);
                
            }
            catch (Exception ex)
            {
                status = PQZStatus.InternalViewModelError;
                UILoggerUtils.LogException(ex);
            }
            return status;
        }
        #endregion
    }
}

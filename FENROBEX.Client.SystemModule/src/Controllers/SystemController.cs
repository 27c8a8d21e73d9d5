/*
 * Opens the modal dialogs behind system administration commands and runs the server operations
 * those dialogs confirm. Most batch commands build an object array of arguments and one display
 * row per selected component. They hand both to a ProcessItemsViewModel together with a private
 * callback. That callback later unpacks the array by index, calls a service once per component,
 * reports each id's status, refreshes the server and sends a final status. Single confirmations
 * instead pass a private operation delegate and its data to MessageWindow, then read Result or
 * VisualState after it closes. The injected services are assigned once in the constructor and are
 * the only state the instance keeps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Export;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.Client.SystemModule.Services;
using FENROBEX.Client.SystemModule.Utils;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Save;
using FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Server_Configurations.Events.Wizard;
using FENROBEX.Client.SystemModule.ViewModules.Dialogs;
using FENROBEX.Client.SystemModule.ViewModules.Dialogs.Server_Configuration.Tags;
using FENROBEX.Client.SystemModule.ViewModules.Dialogs.TOU;
using FENROBEX.Client.SystemModule.Views;
using FENROBEX.Client.SystemModule.Views.Dialogs;
using FENROBEX.Client.SystemModule.Views.Dialogs.TOU;
using FENROBEX.CommonTask;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.AddOns;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.ElectricalDiagram;
using FENROBEX.Data.ImageMap;
using FENROBEX.Data.Network.Certificate;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Excel;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.Client.SystemModule.Controllers
{
    /// <summary>
    /// MEF exports a single shared instance, so every importer of ISystemController gets this same
    /// controller and the fields below are shared by all of them.
    /// </summary>
    [Export(typeof(ISystemController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SystemController : ISystemController
    {
        #region Fields

        /// <summary>
        /// System service used for per-component enable and disable, for force fetching, for
        /// re-reading event definitions and for line diagram deletion. It is also handed to the
        /// add-on and firmware view models.
        /// </summary>
        private ISystemService _service;
        /// <summary>
        /// Data service that resolves servers and components, deletes components, upgrades a server
        /// and logs out. It also raises the server refresh that ends most batch callbacks.
        /// </summary>
        private IDataService _dataService;

        /// <summary>
        /// Used only by the private UninstallAddon operation.
        /// </summary>
        private IInstallAddonService _installAddonService;
        /// <summary>
        /// Configuration service behind every SendOperation call, the event configuration upload
        /// and saving defaults. Several dialog view models receive it as well.
        /// </summary>
        private IConfigurationService _configurationService;
        /// <summary>
        /// Used only when building the license deactivation wizard, together with _ls.
        /// </summary>
        private ICommunicationService _cservice;
        private ILicenseService _ls;

        /// <summary>
        /// Used only to publish RefreshLineDiagramsListEvent after a line diagram is added or
        /// deleted with an OK result.
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Passed only to the certificate dialog's view model.
        /// </summary>
        private IDialogController _dc;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// MEF calls this constructor and supplies one export for each parameter. The fields are
        /// filled here and are not reassigned anywhere else in the class.
        /// </summary>
        [ImportingConstructor]
        public SystemController(ISystemService service, IDataService ds, IInstallAddonService installAddonService, IConfigurationService configurationService,
                                ICommunicationService cservice, ILicenseService licenseServer, IEventAggregator eventAggregator, IDialogController dc)
        {
            _service = service;
            _dataService = ds;
            _installAddonService = installAddonService;
            _configurationService = configurationService;
            _cservice = cservice;
            _ls = licenseServer;
            _eventAggregator = eventAggregator;
            _dc = dc;
        }

        #endregion Constructor

        #region Recalculate

        /// <summary>
        /// Only shows the dialog. RecalculateDataDialogViewModel receives the key and the ids as
        /// given and does the rest. A failure while building or showing the dialog is logged and
        /// the method returns normally, so the caller gets no signal.
        /// </summary>
        public void RecalculateData(ServerCompositeKey parentServerKey, IEnumerable<Guid> componentIDs)
        {
            try
            {
                RecalculateDataDialogView recalculateDataDialogView = new RecalculateDataDialogView();
                RecalculateDataDialogViewModel recalculateDataDialogViewModel = new RecalculateDataDialogViewModel(parentServerKey, componentIDs);
                recalculateDataDialogView.DataContext = recalculateDataDialogViewModel;
                // ShowDialog is modal, so this returns only after the user closes the window.
                recalculateDataDialogView.ShowDialog();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        #endregion Recalculate

        #region Enable Disable

        /// <summary>
        /// Chooses four texts by isEnabled, then forwards the flag as given to the shared
        /// enable/disable flow for the data acquisition setting.
        /// </summary>
        public void EnableDisableDownload(ServerCompositeKey sk, List<Guid> selectedIDS, bool isEnabled)
        {
            // These four strings become the dialog's title, item column header, approval question
            // and progress text. They are passed positionally by EnableDisableConfiguration.
            string caption = string.Empty;
            string message = string.Empty;
            string approval = string.Empty;
            string process = string.Empty;

            if (isEnabled)
            {
                process = TranslationManager.Instance.TranslateOrSetDefault("System_EnablingDataAcquision", "Enabling data acquision");

                caption = TranslationManager.Instance.TranslateOrSetDefault("System_EnableDataAcquision", "Enable data acquision");
                // Every item dialog in this class uses the Setup_DeleteComponentsCaption key,
                // default "Component", for its column header.
                message = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsCaption", "Component");
                approval = TranslationManager.Instance.TranslateOrSetDefault("System_EnableDataAcquision_ApprovalMessage", "Are you sure you want to enable data acquision");
            }
            else
            {
                caption = TranslationManager.Instance.TranslateOrSetDefault("System_DisableDataAcquision", "Disable data acquision");
                message = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsCaption", "Component");

                process = TranslationManager.Instance.TranslateOrSetDefault("System_DisablingDataAcquision", "Disabling data acquision");
                approval = TranslationManager.Instance.TranslateOrSetDefault("System_DisableDataAcquision_ApprovalMessage", "Are you sure you want to disable data acquision");
            }


            // Unlike the two methods below, the flag goes through unchanged: isEnabled true shows
            // the "Enable" captions and sends true.
            EnableDisableConfiguration(sk, selectedIDS, isEnabled, StandardConfigurationEnum.DataAcquisitionEnabledDisabled,
                caption, message, approval, process);


        }

        /// <summary>
        /// Shares EnableDisableConfiguration with the other two switches. Only the texts, the
        /// configuration enum and the negation of the flag differ.
        /// </summary>
        public void EnableDisableHistoricalCalculation(ServerCompositeKey sk, List<Guid> selectedIDS, bool isEnabled)
        {
            string caption = string.Empty;
            string message = string.Empty;
            string approval = string.Empty;
            string process = string.Empty;

            // Each branch assigns all four strings, so none of the empty initial values reaches
            // the dialog.
            if (isEnabled)
            {
                caption = TranslationManager.Instance.TranslateOrSetDefault("System_DisableHistoricalCalculation", "Disable historical calculation");
                message = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsCaption", "Component");
                approval = TranslationManager.Instance.TranslateOrSetDefault("System_DisableHistoricalCalculation_ApprovalMessage", "Are you sure you want to disable historical calculation?");
                process = TranslationManager.Instance.TranslateOrSetDefault("System_DisablingHistoricalCalculation", "Disabling historical calculation");
            }
            else
            {
                caption = TranslationManager.Instance.TranslateOrSetDefault("System_EnableHistoricalCalculation", "Enable historical calculation");
                message = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsCaption", "Component");
                approval = TranslationManager.Instance.TranslateOrSetDefault("System_EnableHistoricalCalculation_ApprovalMessage", "Are you sure you want to enable historical calculation?");
                process = TranslationManager.Instance.TranslateOrSetDefault("System_EnablingHistoricalCalculation", "Enabling historical calculation");
            }

            // The flag is inverted before it is passed on: isEnabled true here means the feature
            // is on now, and the captions above offer to disable it. With true, false is sent to
            // the server.
            EnableDisableConfiguration(sk, selectedIDS, !isEnabled, StandardConfigurationEnum.HistoricalCalculationEnabledDisabled,
                caption, message, approval, process);
        }

        /// <summary>
        /// Same shape as the historical calculation switch, but the configuration written is
        /// FileProcessingEnabledDisabled.
        /// </summary>
        public void EnableDisableFileProcessing(ServerCompositeKey sk, List<Guid> selectedIDS, bool isEnabled)
        {
            string caption = string.Empty;
            string message = string.Empty;
            string approval = string.Empty;
            string process = string.Empty;

            // With isEnabled false the Enable texts appear and true is written, because the call
            // below negates the flag.
            if (isEnabled)
            {
                caption = TranslationManager.Instance.TranslateOrSetDefault("System_DisableFileProcessing", "Disable data processing");
                message = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsCaption", "Component");
                process = TranslationManager.Instance.TranslateOrSetDefault("System_DisablingFileProcessing", "Disabling data processing");
                approval = TranslationManager.Instance.TranslateOrSetDefault("System_DisableFileProcessing_ApprovalMessage", "Are you sure you want to disable data processing?");
            }
            else
            {
                caption = TranslationManager.Instance.TranslateOrSetDefault("System_EnableFileProcessing", "Enable data processing");
                message = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsCaption", "Component");
                process = TranslationManager.Instance.TranslateOrSetDefault("System_EnablingFileProcessing", "Enabling data processing");
                approval = TranslationManager.Instance.TranslateOrSetDefault("System_EnableFileProcessing_ApprovalMessage", "Are you sure you want to enable data processing?");
            }

            // As with historical calculation, isEnabled describes the current state, so the
            // negated value is the one written. With true, the captions read "Disable" and false
            // is sent.
            EnableDisableConfiguration(sk, selectedIDS, !isEnabled, StandardConfigurationEnum.FileProcessingEnabledDisabled,
                caption, message, approval, process);
        }

        /// <summary>
        /// Builds the rows and the argument array, then shows ProcessItemsDialog. The server calls
        /// happen later, in SetEnableDisableValues, once the user approves. There is no try block,
        /// so exceptions from the server lookup or the dialog reach the caller of the public switch
        /// method.
        /// </summary>
        private void EnableDisableConfiguration(ServerCompositeKey sk, List<Guid> selectedIDS, bool isEnabled, StandardConfigurationEnum configuration,
                                                string title, string message, string approvalMessage, string processMessage)
        {
            // The dialog object is created first, but it is never shown if the lookup or the row
            // building below throws.
            ProcessItemsDialog enableDisableDialog = new ProcessItemsDialog();
            // The order of this array is a contract with SetEnableDisableValues, which casts index
            // 0 to the key, 1 to the ids, 2 to the configuration and 3 to the flag. Reordering or
            // inserting an element breaks those casts at run time.
            var Data = new object[]{
                sk,
                selectedIDS,
                configuration,
                isEnabled
            };

            // GetServer's result is used without a null check, so an unknown key throws here and
            // nothing catches it in this method.
            Server server = _dataService.GetServer(sk);
            // One row per selected id, in input order. For example, ids A (a known component named
            // "Feeder 1") and B (not on the server) give the rows ("Feeder 1", A's text) and (B's
            // text, B's text). A duplicated id gives two rows with the same key.
            List<Tuple<string, string>> rows = new List<Tuple<string, string>>();

            // Each row pairs a display name with the id as a string. The second value matches the
            // key later passed to itemUpdatedCallback, so the status lands on the right row. An id
            // that is not found shows its raw text as the name.
            foreach (Guid item in selectedIDS)
            {
                Component comp = null;
                if (server.TryGetComponent(item, out comp))
                {
                    rows.Add(new Tuple<string, string>(comp.GetVirtualName(), item.ToString()));
                }
                else
                {
                    rows.Add(new Tuple<string, string>(item.ToString(), item.ToString()));
                }
            }

            // The callback and Data are given to the view model together. SetEnableDisableValues
            // casts its data argument on the assumption that it is this array.
            ProcessItemsViewModel viewModel = new ProcessItemsViewModel(title, approvalMessage, processMessage, message,
                                                                                 rows, SetEnableDisableValues, Data);
            enableDisableDialog.DataContext = viewModel;
            // Modal: the public switch method returns only after the user closes the dialog.
            enableDisableDialog.ShowDialog();
        }

        /// <summary>
        /// Runs as the process callback of ProcessItemsDialog. It reports every id exactly once,
        /// either with the server's status or as Cancelled after cancellation.
        /// </summary>
        private void SetEnableDisableValues(object data, ItemStatusUpdateCallback itemUpdatedCallback, FinalCallback finalCallback, System.Threading.CancellationToken cancelToken)
        {
            // The casts below run before the try block. A data argument that is not the expected
            // array therefore throws out of the callback instead of reaching finalCallback.
            object[] dataContainer = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)dataContainer[0];
            // The ids arrive as a List<Guid> and are read through IEnumerable<Guid>, which List
            // implements.
            IEnumerable<Guid> components = (IEnumerable<Guid>)dataContainer[1];
            StandardConfigurationEnum conf = (StandardConfigurationEnum)dataContainer[2];
            // Unboxing requires a boxed bool at index 3; any other type throws
            // InvalidCastException here.
            bool isEnabled = (bool)dataContainer[3];

            try
            {
                // Cancellation does not stop the loop. Every remaining id is still reported as
                // Cancelled, so each row gets a final status. This is unlike the delete and rescan
                // loops, which break.
                foreach (var comp in components)
                {
                    if (cancelToken.IsCancellationRequested == false)
                    {
                        // One synchronous server call per id, in list order. An id's status is
                        // known before the next call starts.
                        PQZStatus result = _service.SetEnableDisableConfigurations(serverKey, comp, conf, isEnabled);
                        // The key given here is the Guid string that also forms the second value
                        // of each row, so the status matches its row.
                        itemUpdatedCallback(comp.ToString(), result);
                    }
                    else
                    {
                        itemUpdatedCallback(comp.ToString(), PQZStatus.Cancelled);
                    }
                }

                // Per-item failures do not change the overall result: it is Cancelled if
                // cancellation was requested, otherwise Success, even when some items returned
                // errors.
                PQZStatus fenrobexResult = (cancelToken.IsCancellationRequested) ? PQZStatus.Cancelled : PQZStatus.OK;
                // The refresh runs before the final callback, so the server view is reloaded on
                // success or cancellation but not when an exception is caught below.
                _dataService.InvokeServerRefresh(serverKey);
                // The final status is sent with no extra payload.
                finalCallback(fenrobexResult, null);
            }
            catch (Exception ex)
            {
                // Statuses already reported stay in the dialog. Ids after the failing one get no
                // update, and the server is not refreshed.
                PQZStatus resultStatus = PQZStatus.ErrorInternalServer;
                UILoggerUtils.LogException(ex);
                finalCallback(resultStatus, null);
            }
        }
        #endregion Enable Disable

        #region Delete

        #region Delete Files and Folders from Database

        /// <summary>
        /// Process callback for deleting files and folders. It expects data as { server key,
        /// component ids }, the order built in DeleteFilesAndFoldersFromDB.
        /// </summary>
        private void DeleteFilesAndFoldersValues(object data, ItemStatusUpdateCallback itemUpdatedCallback, FinalCallback finalCallback, System.Threading.CancellationToken cancelToken)
        {
            // Same unpacking contract as the other batch callbacks. Indexes 0 and 1 are read
            // before the try, so a wrong array throws out of the callback.
            object[] dataContainer = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)dataContainer[0];
            IEnumerable<Guid> components = (IEnumerable<Guid>)dataContainer[1];

            // Set when any item returns a non-Success status, so the overall result becomes
            // WarningSomethingWrong instead of Success.
            bool hasError = false;
            try
            {
                foreach (var comp in components)
                {
                    if (cancelToken.IsCancellationRequested == false)
                    {
                        // A fresh container is used for each component, so results from one call
                        // never reach the next.
                        ConfigurationParameterAndValueContainer deleteResults =
                            new ConfigurationParameterAndValueContainer();


                        // This SendOperation overload takes the component id and a result
                        // container and returns the status directly. The three-argument overload
                        // used for tags, events and logout returns a task instead, which is read
                        // through .Result. The container is not read after the call.
                        PQZStatus status = _configurationService.SendOperation(serverKey, comp, deleteResults, OperationType.FileFetcherRemoveDirectoriesAndFiles);
                        if (status != PQZStatus.OK)
                        {
                            hasError = true;
                        }

                        // Reported whether or not the status is OK, after hasError has been
                        // updated.
                        itemUpdatedCallback(comp.ToString(), status);
                    }
                    else
                    {
                        itemUpdatedCallback(comp.ToString(), PQZStatus.Cancelled);
                        // The break stops at the first cancelled id. That id is reported as
                        // Cancelled; the later ids are never reported and keep whatever status the
                        // dialog already shows.
                        break;
                    }

                }

                // Precedence is cancellation, then per-item error, then Success. For example,
                // three items with one failure and no cancellation give WarningSomethingWrong.
                PQZStatus fenrobexResult = PQZStatus.OK;
                if (cancelToken.IsCancellationRequested)
                {
                    fenrobexResult = PQZStatus.Cancelled;
                }
                else if (hasError == true)
                {
                    fenrobexResult = PQZStatus.WarningSomethingWrong;
                }

                // The refresh runs for OK, WarningSomethingWrong and Cancelled alike; only an
                // exception skips it.
                _dataService.InvokeServerRefresh(serverKey);
                finalCallback(fenrobexResult, null);

            }
            catch (Exception ex)
            {
                // An exception from a service call ends the loop. Ids after it receive no status,
                // and the dialog receives ErrorInternalServer.
                PQZStatus resultStatus = PQZStatus.ErrorInternalServer;
                UILoggerUtils.LogException(ex);
                finalCallback(resultStatus, null);
            }
        }

        /// <summary>
        /// Shows the approval and progress dialog. The actual deletions run in
        /// DeleteFilesAndFoldersValues once the user confirms.
        /// </summary>
        public void DeleteFilesAndFoldersFromDB(ServerCompositeKey rootServerKey, IEnumerable<Guid> selectedComponentsIDs)
        {
            // Exceptions from the text lookups, the server lookup, row building or the dialog are
            // logged here. The method then returns without a dialog, or after it closes.
            try
            {
                string approve = TranslationManager.Instance.TranslateOrSetDefault("System_AppMsg_DeleteFilesAndFoldersFromDB",
                                                                                   "Are you sure you want to delete files and folders from the database?");
                string title = TranslationManager.Instance.TranslateOrSetDefault("System_Title_DeleteFilesAndFoldersFromDB",
                                                                                 "Delete files and folders from the database");
                string process = TranslationManager.Instance.TranslateOrSetDefault("System_DeletingFilesAndFoldersFromDB",
                                                                                   "Deleting files and folders from the database");
                // Header text for the item column, shared with the other item dialogs.
                string messageHeader = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsCaption", "Component");

                ProcessItemsDialog deleteComponentsDialog = new ProcessItemsDialog();

                // Order must match the casts in DeleteFilesAndFoldersValues: index 0 is the key,
                // index 1 is the ids.
                var Data = new object[]{
                    rootServerKey ,
                    selectedComponentsIDs
                };

                // A null server from GetServer throws on TryGetComponent below. The catch only
                // logs it, so no dialog appears.
                Server server = _dataService.GetServer(rootServerKey);
                List<Tuple<string, string>> rows = new List<Tuple<string, string>>();

                // Rows follow input order. For an id the server does not know, both tuple values
                // are its Guid string, so the row still matches the callback's status key.
                foreach (Guid item in selectedComponentsIDs)
                {
                    Component comp = null;
                    if (server.TryGetComponent(item, out comp))
                    {
                        rows.Add(new Tuple<string, string>(comp.GetVirtualName(), item.ToString()));
                    }
                    else
                    {
                        rows.Add(new Tuple<string, string>(item.ToString(), item.ToString()));
                    }
                }

                // DeleteFilesAndFoldersValues is the process callback, and it unpacks this Data.
                ProcessItemsViewModel processItemsViewModel = new ProcessItemsViewModel(title, approve, process, messageHeader,
                                                                                     rows, DeleteFilesAndFoldersValues, Data);
                deleteComponentsDialog.DataContext = processItemsViewModel;
                deleteComponentsDialog.ShowDialog();

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        #endregion Delete Files and Folders from Database

        #region Delete Data from Database in Time Range

        /// <summary>
        /// Only opens the time-range dialog. The view model receives the key and the ids and
        /// handles both the range and the deletion. Failures while building or showing the dialog
        /// are logged and not rethrown.
        /// </summary>
        public void DeleteDataFromDBInTimeRange(ServerCompositeKey rootServerKey, IEnumerable<Guid> selectedComponentsIDs)
        {
            try
            {
                DeleteDataFromDBDialog deleteDataFromDBDialog = new DeleteDataFromDBDialog();
                DeleteDataFromDBDialogViewModel deleteDataFromDBDialogViewModel = new DeleteDataFromDBDialogViewModel(rootServerKey, selectedComponentsIDs);

                deleteDataFromDBDialog.DataContext = deleteDataFromDBDialogViewModel;
                deleteDataFromDBDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        #endregion Delete Data from Database in Time Range

        #region Force Scanning
        /// <summary>
        /// Uses the same item dialog as the delete flows. The fallback text of the process message
        /// is the file deletion text, which is shown if the key has no translation.
        /// </summary>
        public void ForceScanningCommand(ServerCompositeKey serverKey, List<Guid> selectedIDS)
        {
            // Same structure as DeleteFilesAndFoldersFromDB, with ForcingScanning as the process
            // callback.
            try
            {
                string approve = TranslationManager.Instance.TranslateOrSetDefault("System_AppMsg_ForceScanning", "Are you sure you want to force scanning?");
                string title = TranslationManager.Instance.TranslateOrSetDefault("System_Title_ForceScanning", "Force scanning");
                string process = TranslationManager.Instance.TranslateOrSetDefault("System_ForceScanningProcessingMessage", "Deleting files and folders from the database");
                string messageHeader = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsCaption", "Component");

                ProcessItemsDialog deleteComponentsDialog = new ProcessItemsDialog();
                // Order must match the casts in ForcingScanning: index 0 is the key, index 1 is
                // the ids.
                var Data = new object[]{
                    serverKey ,
                    selectedIDS
                };

                // A null server makes the row loop throw. The catch below logs it, and no dialog
                // appears.
                Server server = _dataService.GetServer(serverKey);
                List<Tuple<string, string>> rows = new List<Tuple<string, string>>();

                foreach (Guid item in selectedIDS)
                {
                    Component comp = null;
                    if (server.TryGetComponent(item, out comp))
                    {
                        rows.Add(new Tuple<string, string>(comp.GetVirtualName(), item.ToString()));
                    }
                    else
                    {
                        rows.Add(new Tuple<string, string>(item.ToString(), item.ToString()));
                    }
                }

                // ForcingScanning receives this Data as its data argument and reads index 0 as the
                // key and index 1 as the ids.
                ProcessItemsViewModel processItemsViewModel = new ProcessItemsViewModel(title, approve, process, messageHeader,
                                                                                     rows, ForcingScanning, Data);
                deleteComponentsDialog.DataContext = processItemsViewModel;
                deleteComponentsDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Process callback that sends ForceAllFilesRescanning for each component. Its result rules
        /// are the same as for the file deletion callback: cancellation first, then warning, then
        /// success.
        /// </summary>
        private void ForcingScanning(object data, ItemStatusUpdateCallback itemUpdatedCallback, FinalCallback finalCallback, System.Threading.CancellationToken cancelToken)
        {
            // Both indexes are read before the try, so a data argument of the wrong shape throws
            // out of the callback.
            object[] dataContainer = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)dataContainer[0];
            IEnumerable<Guid> components = (IEnumerable<Guid>)dataContainer[1];

            // Becomes true at the first non-OK status and is never reset during the loop.
            bool hasError = false;
            try
            {
                foreach (var comp in components)
                {
                    if (cancelToken.IsCancellationRequested == false)
                    {
                        ConfigurationParameterAndValueContainer updateResults =
                            new ConfigurationParameterAndValueContainer();


                        // Sends the force-scan operation for one component. The results container
                        // is not read afterwards.
                        PQZStatus status = _configurationService.SendOperation(serverKey, comp, updateResults, OperationType.FILE_FETCHER_FORCE_SCAN);

                        if (status != PQZStatus.OK)
                        {
                            hasError = true;
                        }

                        itemUpdatedCallback(comp.ToString(), status);
                    }
                    else
                    {
                        itemUpdatedCallback(comp.ToString(), PQZStatus.Cancelled);
                        // The break stops at the first cancelled id, so any ids after it get no
                        // status update.
                        break;
                    }

                }

                // Worked example: three ids, a failure on the first, and cancellation before the
                // third. The first two report their own statuses and the third reports Cancelled.
                // The result is Cancelled, not WarningSomethingWrong.
                PQZStatus fenrobexResult = PQZStatus.OK;
                if (cancelToken.IsCancellationRequested)
                {
                    fenrobexResult = PQZStatus.Cancelled;
                }
                else if (hasError == true)
                {
                    fenrobexResult = PQZStatus.WarningSomethingWrong;
                }//if_else

                // Refresh runs for every outcome except an exception caught below.
                _dataService.InvokeServerRefresh(serverKey);
                finalCallback(fenrobexResult, null);

            }
            catch (Exception ex)
            {
                // An exception ends the loop early, so ids after it get no status update and the
                // server is not refreshed.
                PQZStatus resultStatus = PQZStatus.ErrorInternalServer;
                UILoggerUtils.LogException(ex);
                finalCallback(resultStatus, null);
            }
        }

        #endregion Force Scanning

        #region Detach Components

        /// <summary>
        /// When deleteDB is true this deletes components together with their database; when false
        /// it only detaches them. The flag selects both the dialog texts and the server call.
        /// </summary>
        public void DeleteComponents(ServerCompositeKey serverKey, IEnumerable<Guid> components, bool deleteDB)
        {
            // The empty catch at the end swallows every exception without logging. A failure
            // anywhere in this method leaves the caller with no message and no dialog.
            try
            {
                // This title is reused for the empty-selection message, the item dialog and the
                // null-server message.
                string title = (deleteDB == true) ?
                                            TranslationManager.Instance.TranslateOrSetDefault("SetupModule_DeleteComponentsDialogCaption", "Delete components") :
                                            TranslationManager.Instance.TranslateOrSetDefault("Common_ServerActionsDetachComponent", "Detach components");

                // Null or empty input only shows a message and returns. Note that the message text
                // uses the same translation key as the delete title.
                if (components == null || components.Count() == 0)
                {

                    {
                        // An OK-only window with no operation attached; the method returns after
                        // it closes.
                        MessageWindow messageWindow = new MessageWindow(title, TranslationManager.Instance.TranslateOrSetDefault("SetupModule_DeleteComponentsDialogCaption", "There is no selected componetnts"),
                                                                   MessageWindowButtonType.OK);
                        messageWindow.ShowDialog();

                        return;
                    }
                }


                // Unlike the other item dialogs, this one checks for a null server and shows an
                // internal server error message instead of throwing.
                Server root = _dataService.GetServer(serverKey);

                // When the server is missing, the item dialog is skipped and the translated
                // ErrorInternalServer text is shown instead.
                if (root != null)
                {
                    List<Tuple<string, string>> rows = new List<Tuple<string, string>>();

                    // Rows follow input order, with the Guid string as the name of any id the
                    // server does not know.
                    foreach (Guid item in components)
                    {
                        Component comp = null;
                        if (root.TryGetComponent(item, out comp))
                        {
                            rows.Add(new Tuple<string, string>(comp.GetVirtualName(), item.ToString()));
                        }
                        else
                        {
                            rows.Add(new Tuple<string, string>(item.ToString(), item.ToString()));
                        }
                    }

                    // The approval and progress texts follow the same deleteDB choice as the
                    // title.
                    string approve = (deleteDB == true) ?
                                            TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsMessageApproval", "Are you sure you want to delete next components?") :
                                            TranslationManager.Instance.TranslateOrSetDefault("System_DetachComponentsMessageApprovald", "Are you sure you want to detach next components?");
                    string process = (deleteDB == true) ?
                                            TranslationManager.Instance.TranslateOrSetDefault("Setup_DeletingComponentsMessage", "Delete components....") :
                                            TranslationManager.Instance.TranslateOrSetDefault("System_DetachComponentsMessage", "Detach components....");
                    // Column header text, the same key as in the other item dialogs.
                    string messageHeader = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsCaption", "Component");

                    ProcessItemsDialog deleteComponentsDialog = new ProcessItemsDialog();

                    // Index 2 passes deleteDB as a Func that ignores its argument and returns the
                    // same flag for every component. The private DeleteComponents calls it with
                    // each id's string.
                    var Data = new object[]{
                    serverKey ,
                    components,
                        new Func<string,bool>((s)=>{return deleteDB;})
                };

                    // This overload takes two extra flags, true and false. Their meaning is
                    // defined by ProcessItemsViewModel, which is not in this file.
                    ProcessItemsViewModel processItemsViewModel = new ProcessItemsViewModel(title, approve, process, messageHeader,
                                                                                             rows, DeleteComponents, Data, true, false);
                    // Only this dialog in the class passes the two extra flags to
                    // ProcessItemsViewModel; the others use the shorter constructor.
                    deleteComponentsDialog.DataContext = processItemsViewModel;
                    deleteComponentsDialog.ShowDialog();
                }
                else
                {
                    MessageWindow messageWindow = new MessageWindow(title, FENROBEX.Client.Infrastructers.Utils.IfrastructuresUtils.ParseAndTranslatePQZStatus(PQZStatus.ErrorInternalServer),
                                                                   MessageWindowButtonType.OK);
                    messageWindow.ShowDialog();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Private overload picked as the process delegate. It is distinguished from the public
        /// DeleteComponents by its delegate signature.
        /// </summary>
        private void DeleteComponents(object data, ItemStatusUpdateCallback itemUpdatedCallback, FinalCallback finalCallback, System.Threading.CancellationToken cancelToken)
        {
            // Unpacked before the try, so a wrong array shape throws out of the callback.
            object[] dataContainer = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)dataContainer[0];
            IEnumerable<Guid> components = (IEnumerable<Guid>)dataContainer[1];
            // Index 2 must be a Func<string, bool>; a plain bool there would throw
            // InvalidCastException on this cast.
            Func<string, bool> isDeleteDB = (Func<string, bool>)dataContainer[2];



            try
            {
                // After cancellation the loop keeps going and reports every remaining id as
                // Cancelled. The overall result does not reflect per-item failures.
                foreach (var comp in components)
                {

                    if (cancelToken.IsCancellationRequested == false)
                    {

                        // The delete mode is requested per component by passing its Guid string.
                        // Only ResponseStatus of the returned pair is used, and its container is
                        // ignored.
                        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result = _dataService.DeleteComponent(serverKey, comp, isDeleteDB.Invoke(comp.ToString()));

                        // Each id's own status is shown, including failures, since nothing in the
                        // loop tracks errors.
                        itemUpdatedCallback(comp.ToString(), result.ResponseStatus);

                    }
                    else
                    {
                        itemUpdatedCallback(comp.ToString(), PQZStatus.Cancelled);
                    }
                }

                // Worked example: three ids, with cancellation requested during the second call.
                // The second id reports its own status, the third reports Cancelled, and the
                // overall status is Cancelled.
                PQZStatus fenrobexResult = (cancelToken.IsCancellationRequested) ? PQZStatus.Cancelled : PQZStatus.OK;
                // The server is refreshed even when some deletions failed.
                _dataService.InvokeServerRefresh(serverKey);
                finalCallback(fenrobexResult, null);
            }
            catch (Exception ex)
            {
                // An exception stops the loop; later ids receive no status and the refresh is
                // skipped.
                PQZStatus resultStatus = PQZStatus.ErrorInternalServer;
                UILoggerUtils.LogException(ex);
                finalCallback(resultStatus, null);
            }




        }
        #endregion Detach Components

        #endregion Delete

        #region Configurations

        #region Save Configuration

        /// <summary>
        /// Method to save configurations, offer dialog with restart and validation of configuration
        /// </summary>
        public Tuple<SaveConfigurationResultState, ConfigurationParameterAndValueContainer> SaveConfigurations(ChangedConfigurationsBase changedConfigutation, bool provideOptionToCancel)
        {
            // Normal save path. saveAsDefault is false, so only SaveComponentAsDefault takes the
            // default branch.
            return SaveConfigurationsImp(changedConfigutation, provideOptionToCancel, false);
        }

        /// <summary>
        /// Method to save configurations, offer dialog with restart and validation of configuration
        /// </summary>
        public Tuple<SaveConfigurationResultState, ConfigurationParameterAndValueContainer> SaveConfigurationsImp(ChangedConfigurationsBase changedConfigutation,
                                                                            bool provideOptionToCancel, bool saveAsDefault)
        {
            // Stays null when creating or showing the dialog throws. Both SaveConfigurations and
            // SaveConfigurationsImp can therefore return null.
            Tuple<SaveConfigurationResultState, ConfigurationParameterAndValueContainer> result = null;

            try
            {
                SaveConfigurationDialog saveConfigurationDialog = new SaveConfigurationDialog();
                // The changed configurations and both flags go to the view model, which does the
                // validation and saving.
                SaveConfigurationViewModel saveConfigurationViewModel = new SaveConfigurationViewModel(changedConfigutation, provideOptionToCancel, saveAsDefault);
                saveConfigurationDialog.DataContext = saveConfigurationViewModel;
                saveConfigurationDialog.ShowDialog();
                // Read after the modal dialog has closed, so both values are the view model's
                // final state.
                result = new Tuple<SaveConfigurationResultState, ConfigurationParameterAndValueContainer>(saveConfigurationViewModel.Result, saveConfigurationViewModel.ErrorConfigurations);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            } //try_catch_finally
            return result;
        }
        #endregion Save Configuration

        #region Install Addon

        /// <summary>
        /// Returns an empty string when the user cancels, never null. Callers test the result with
        /// IsNullOrEmpty.
        /// </summary>
        private string SelectFile(IEnumerable<string> predefinedFileFormats)
        {
            // WPF's Win32 open-file dialog, whose ShowDialog returns a nullable bool.
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();


            // With a null or empty list the filter allows all files.
            if (predefinedFileFormats == null || predefinedFileFormats.Count() == 0)
            {
                // A filter string is made of description and pattern pairs separated by a vertical
                // bar.
                openFileDialog.Filter = "All Files (*.*)|*.*";
            }
            else if (predefinedFileFormats.Count() == 1)
            {
                // With one extension, it becomes both the default extension and the only filter
                // entry.
                var extension = predefinedFileFormats.First();

                // DefaultExt is added to a typed name that has no extension. The first extension
                // in the list is the one used.
                openFileDialog.DefaultExt = "." + extension;   //Set extension.

                // Worked example: for "xml" the filter is "Files (*.xml)|*.xml" and DefaultExt is
                // ".xml".
                openFileDialog.Filter = string.Format("Files (*.{0})|*.{0}", extension);
            }
            else
            {
                var extension = predefinedFileFormats.First();

                openFileDialog.DefaultExt = "." + extension;   //Set extension.

                // Builds the description part of the filter. For { "a", "b" } it produces
                // "(*.a*,*.b)". A duplicate of the last extension also drops the separator at its
                // earlier position, because the test compares values, not positions.
                System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
                sb1.Append("(");
                foreach (var item in predefinedFileFormats)
                {
                    sb1.Append("*."); sb1.Append(item);
                    // Last() is evaluated again for each item, enumerating the list each time.
                    if (item != predefinedFileFormats.Last())
                    {

                        sb1.Append("*,");
                    }
                }
                sb1.Append(")");


                // Builds the pattern part of the filter, separated by semicolons. For { "a", "b" }
                // it produces "*.a;*.b", so the whole filter is "(*.a*,*.b)|*.a;*.b".
                System.Text.StringBuilder sb2 = new System.Text.StringBuilder();
                foreach (var item in predefinedFileFormats)
                {
                    sb2.Append("*."); sb2.Append(item);
                    if (item != predefinedFileFormats.Last())
                    {

                        sb2.Append(";");
                    }
                }

                // One description and one semicolon pattern list, so the dialog shows a single
                // file type entry that matches every extension.
                string joinedExtensions = string.Format("{0}|{1}", sb1.ToString(), sb2.ToString());

                openFileDialog.Filter = joinedExtensions;
            }

            // Both false and null are treated as cancellation.
            if (openFileDialog.ShowDialog() == true)
            {
                // FileName holds the full path of the chosen file.
                return openFileDialog.FileName;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Passed to InstallAddonViewModel as the file picker for add-on packages.
        /// </summary>
        private string SelectFile()
        {
            // A one-element list, so the single-extension branch above sets the filter and the
            // default extension.
            return SelectFile(new List<string>() { "pqsadn" });
        }

        /// <summary>
        /// Opens the add-on dialog in install mode: the update flag is false and there are no
        /// existing details. The file picker passed is the parameterless SelectFile.
        /// </summary>
        public SaveConfigurationResultState InstallAddonCommand(ServerCompositeKey ds)
        {
            try
            {
                InstallAddonDialog saveConfigurationDialog = new InstallAddonDialog();
                // The view model receives the system service and the key and performs the
                // installation itself.
                InstallAddonViewModel saveConfigurationViewModel = new InstallAddonViewModel(_service, ds, SelectFile, false, null);
                saveConfigurationDialog.DataContext = saveConfigurationViewModel;
                saveConfigurationDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            } //try_catch_finally
            // The result is always Successful, whatever happened in the dialog or the catch. The
            // same holds for UpdateAddonCommand.
            return SaveConfigurationResultState.Successful;
        }

        public SaveConfigurationResultState UpdateAddonCommand(ServerCompositeKey ds, AddOnDetails details)
        {
            try
            {
                InstallAddonDialog saveConfigurationDialog = new InstallAddonDialog();
                // Update mode: the flag is true and the details of the add-on being replaced are
                // passed.
                InstallAddonViewModel saveConfigurationViewModel = new InstallAddonViewModel(_service, ds, SelectFile, true, details);
                saveConfigurationDialog.DataContext = saveConfigurationViewModel;
                saveConfigurationDialog.ShowDialog();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            } //try_catch_finally
            return SaveConfigurationResultState.Successful;
        }

        /// <summary>
        /// Operation delegate for MessageWindow. data is { server key, AddOnDetails }, in the order
        /// built in the public UninstallAddon.
        /// </summary>
        private Tuple<PQZStatus, string> UninstallAddon(object data, System.Threading.CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            // Unpacks the array built by the public UninstallAddon. The cancel token and progress
            // callback are not used.
            object[] dataContainer = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)dataContainer[0];
            // The as operator yields null instead of throwing when index 1 is not AddOnDetails,
            // and that value is passed on unchanged.
            AddOnDetails details = dataContainer[1] as AddOnDetails;



            // A single synchronous uninstall call whose status picks the message.
            PQZStatus result = _installAddonService.UninstallAddOn(serverKey, details);

            Tuple<PQZStatus, string> resultContainer = null;

            if (result == PQZStatus.OK)
            {
                // The success text is translated, unlike the failure text below.
                resultContainer = new Tuple<PQZStatus, string>(result, TranslationManager.Instance.TranslateOrSetDefault("SetupModule_OperationSucceded", "Operation succeeded"));
            }
            else
            {
                // Failure text comes from the enum's description, not from a translation.
                resultContainer = new Tuple<PQZStatus, string>(result, EnumHelper.Description(result));
            }

            return resultContainer;
        }

        /// <summary>
        /// Asks for confirmation. On approval, MessageWindow runs the private UninstallAddon
        /// overload with Data.
        /// </summary>
        public bool UninstallAddon(ServerCompositeKey serverKey, AddOnDetails details)
        {
            string message = string.Empty;
            MessageWindowButtonType buttonType = MessageWindowButtonType.OK;

            // The message and the button defaults above are both overwritten here, so this window
            // has OK and Cancel buttons.
            message = TranslationManager.Instance.TranslateOrSetDefault("SetupModule_UninstallAddonApprovalMessage", "Are you sure you want to delete add-on?");
            buttonType = MessageWindowButtonType.OKCancel;

            var Data = new object[]{
                serverKey,
                details
            };

            // The UninstallAddon method group resolves to the private overload, because only that
            // one matches MessageWindow's operation delegate.
            MessageWindow deleteAddon = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("SetupModule_UninstallAddonTitle", "Uninstall addon"),
                                                          message, buttonType, UninstallAddon, Data);
            deleteAddon.ShowDialog();

            // Returns true only when the window ends in the OK visual state.
            if (deleteAddon.VisualState == MessageWindowVisualState.OK)
            {

                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region Update event defintion

        /// <summary>
        /// The path is chosen with a file dialog limited to xml. If the user cancels, false is
        /// returned and no server call is made.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SetNewEventsDefinitions(ServerCompositeKey sk)
        {
            // A one-element list, so the picker uses the single-extension filter "Files
            // (*.xml)|*.xml".
            string filePath = SelectFile(new List<string>() { "xml" });

            if (string.IsNullOrEmpty(filePath) == false)
            {
                MessageWindowButtonType buttonType = MessageWindowButtonType.OK;
                string title = TranslationManager.Instance.TranslateOrSetDefault("Setup_LoadNewEventConfigurationsFromFile", "Load new event configuration from file");
                // This success text is replaced by the status text whenever the update does not
                // succeed.
                string message = TranslationManager.Instance.TranslateOrSetDefault("Setup_LoadNewEventConfigurationsFromFile_SuccessMessage", "New event configurations where loaded from file ") + filePath;

                // UpdateEventConfiguration never awaits, so the returned task is already complete
                // and execution continues on this thread.
                var result = await UpdateEventConfiguration(sk, filePath);

                // Item2 then holds either the translated status or an exception's message.
                if (result.Item1 != PQZStatus.OK)
                {
                    message = result.Item2;
                }

                // An OK-only window shown for both success and failure.
                MessageWindow messageWindow = new MessageWindow(title, message, buttonType);
                messageWindow.ShowDialog();
                // True only for an OK status; closing the message window does not change the
                // result.
                return result.Item1 == PQZStatus.OK;
            }

            return false;
        }

        /// <summary>
        /// Declared async but contains no await, so it runs synchronously on the caller's thread.
        /// That includes the file read and the server call.
        /// </summary>
        private async System.Threading.Tasks.Task<Tuple<PQZStatus, string>> UpdateEventConfiguration(ServerCompositeKey serverKey, string filePath)
        {
            // Every path below assigns it, including the catch, so the method never returns null.
            Tuple<PQZStatus, string> resultContainer = null;

            try
            {
                // A missing or unreadable file throws, and the catch returns ErrorInternalServer
                // with the exception's message.
                string fileContent = System.IO.File.ReadAllText(filePath);

                // An empty file is never sent. It is reported as ErrorInternalServer with a "File
                // is empty" message.
                if (string.IsNullOrEmpty(fileContent))
                {
                    PQZStatus resultStatus = PQZStatus.ErrorInternalServer;
                    string response = TranslationManager.Instance.TranslateOrSetDefault("SetupModule_UpdateEventsDefinitions_FileIsEmpty", "File is empty");

                    resultContainer = new Tuple<PQZStatus, string>(resultStatus, response);
                }
                else
                {
                    // Only the file name, without its folder, is sent alongside the content.
                    string fileName = System.IO.Path.GetFileName(filePath);

                    // The whole file text goes to the configuration service as one string.
                    var result = _configurationService.UpdateEventConfiguration(serverKey, fileContent, fileName);

                    // Event definitions are fetched again only after a successful update. The
                    // value returned by that fetch is not used here.
                    if (result == PQZStatus.OK)
                    {
                        _service.GetServerEventDefinitions(serverKey);
                    }

                    // The status text is translated for both success and failure.
                    string response = FENROBEX.Client.Infrastructers.Utils.IfrastructuresUtils.ParseAndTranslatePQZStatus(result);

                    resultContainer = new Tuple<PQZStatus, string>(result, response);
                }
            }
            catch (Exception ex)
            {
                // The exception's own message becomes the text shown to the user by
                // SetNewEventsDefinitions.
                string response = ex.Message;
                PQZStatus resultStatus = PQZStatus.ErrorInternalServer;
                resultContainer = new Tuple<PQZStatus, string>(resultStatus, response);
            }

            return resultContainer;
        }

        #endregion _Update Events

        #region Force Fetching

        /// <summary>
        /// Nothing here catches exceptions, and a null server from GetServer throws while the rows
        /// are built.
        /// </summary>
        public void ForceFetching(ServerCompositeKey sk, List<Guid> selectedIDS)
        {
            // Same structure as EnableDisableConfiguration, but the texts are fixed and ForceFetch
            // is the process callback.
            ProcessItemsDialog enableDisableDialog = new ProcessItemsDialog();
            // Index 0 is the key and index 1 the ids, matching the casts in ForceFetch.
            var Data = new object[]{
                sk,
                selectedIDS
            };

            // A null server makes the row loop throw, and nothing here catches it.
            Server server = _dataService.GetServer(sk);
            List<Tuple<string, string>> rows = new List<Tuple<string, string>>();

            foreach (Guid item in selectedIDS)
            {
                Component comp = null;
                if (server.TryGetComponent(item, out comp))
                {
                    rows.Add(new Tuple<string, string>(comp.GetVirtualName(), item.ToString()));
                }
                else
                {
                    rows.Add(new Tuple<string, string>(item.ToString(), item.ToString()));
                }
            }

            string caption = TranslationManager.Instance.TranslateOrSetDefault("System_UnitStatusesForceFetch", "Force fetching");
            string approvalMessage = TranslationManager.Instance.TranslateOrSetDefault("System_UnitStatusesForceFetchApprovalMessage", "Are you shure you want to force fetching data");
            string process = TranslationManager.Instance.TranslateOrSetDefault("System_UnitStatusesForcingFetch", "Forcing fetching");
            // Same key as the caption, so the column header shows the title text.
            string message = TranslationManager.Instance.TranslateOrSetDefault("System_UnitStatusesForceFetch", "Force fetching");
            ProcessItemsViewModel viewModel = new ProcessItemsViewModel(caption, approvalMessage, process, message,
                                                                                 rows, ForceFetch, Data);
            enableDisableDialog.DataContext = viewModel;
            enableDisableDialog.ShowDialog();
        }

        /// <summary>
        /// Both indexes are read before the try, so a data argument of the wrong shape throws out
        /// of the callback.
        /// </summary>
        private void ForceFetch(object data, ItemStatusUpdateCallback itemUpdatedCallback, FinalCallback finalCallback, System.Threading.CancellationToken cancelToken)
        {
            object[] dataContainer = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)dataContainer[0];
            IEnumerable<Guid> components = (IEnumerable<Guid>)dataContainer[1];

            try
            {
                // Unlike the other item loops, this one does not refresh the server afterwards.
                // Cancelled ids are still reported one by one.
                foreach (var comp in components)
                {
                    if (cancelToken.IsCancellationRequested == false)
                    {
                        // One synchronous ForceFetch call per component, in list order.
                        var result = _service.ForceFetch(serverKey, comp);
                        itemUpdatedCallback(comp.ToString(), result);
                    }
                    else
                    {
                        itemUpdatedCallback(comp.ToString(), PQZStatus.Cancelled);
                    }
                }

                // Per-item failures do not change the overall result: it is Cancelled or OK.
                PQZStatus fenrobexResult = (cancelToken.IsCancellationRequested) ? PQZStatus.Cancelled : PQZStatus.OK;
                finalCallback(fenrobexResult, null);
            }
            catch (Exception ex)
            {
                // An exception ends the loop, and later ids get no status update.
                PQZStatus resultStatus = PQZStatus.ErrorInternalServer;
                UILoggerUtils.LogException(ex);
                finalCallback(resultStatus, null);
            }
        }

        #endregion Force Fetching

        #endregion Configurations

        #region Server

        #region Upgrade
        /// <summary>
        /// Asks for confirmation and runs the private UpgradeServer overload with Data if the user
        /// approves. Nothing is returned and no exception is caught here.
        /// </summary>
        public void UpgradeServer(ServerCompositeKey serverKey)
        {
            string approve = TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeServerApprovalMessage", "Are you sure you want to upgrade server?");
            MessageWindowButtonType buttonType = MessageWindowButtonType.OKCancel;

            // A single-element array. UpgradeServer reads only index 0.
            var Data = new object[]{
                serverKey,
            };

            MessageWindow upgradeServer = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("System_UpgradeServerTitle", "Ppgrade server"),
                                                          approve, buttonType, UpgradeServer, Data);
            // Closes the window automatically when the upgrade succeeds.
            upgradeServer.CloseOnSuccessful = true;
            upgradeServer.ShowDialog();
        }

        /// <summary>
        /// The cancel token and progress callback are not used, so the upgrade cannot be
        /// interrupted from here.
        /// </summary>
        private Tuple<PQZStatus, string> UpgradeServer(object data, System.Threading.CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            object[] dataContainer = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)dataContainer[0];
            // One blocking upgrade call for the whole server, whose status decides the message.
            PQZStatus result = _dataService.UpgradeServer(serverKey);

            Tuple<PQZStatus, string> resultContainer = null;

            if (result == PQZStatus.OK)
            {
                resultContainer = new Tuple<PQZStatus, string>(result, TranslationManager.Instance.TranslateOrSetDefault("SetupModule_OperationSucceded", "Operation succeeded"));
            }
            else
            {
                // The failure text is the enum's description, not a translation.
                resultContainer = new Tuple<PQZStatus, string>(result, EnumHelper.Description(result));
            }

            return resultContainer;
        }

        #endregion Upgrade

        #endregion Server

        #region Log

        #region Show Filter

        /// <summary>
        /// Opens the log filter dialog and returns the view model's status after it closes.
        /// </summary>
        public PQZStatus ShowFilter(EventLogFilter filter)
        {
            // The default is Cancelled, so a dialog that throws is reported as Cancelled rather
            // than as an error.
            PQZStatus result = PQZStatus.Cancelled;
            try
            {
                LogSettingsDialog logFilterDialog = new LogSettingsDialog();
                // The caller's filter object is handed to the view model.
                LogFilterDialogViewModel logFilterViewModel = new LogFilterDialogViewModel(filter);
                logFilterDialog.DataContext = logFilterViewModel;
                logFilterDialog.ShowDialog();

                result = logFilterViewModel.Result;
                
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
            return result;
        }

        #endregion _Show Filter

        #endregion _Log

        #region Component Configuration
        /// <summary>
        /// With no changed configuration, this saves the component's current server-side
        /// configuration as the default after confirmation. Otherwise it goes through the save
        /// dialog with saveAsDefault set.
        /// </summary>
        public SaveConfigurationResultState SaveComponentAsDefault(ServerCompositeKey serverKey, Guid component, ComponentChangedConfiguration cds = null)
        {
            // Null means there are no locally edited configurations to save.
            if (cds == null)
            {
                string message = TranslationManager.Instance.TranslateOrSetDefault("Setup_Msg_SaveComponentAsDefault", "Are you sure you want save component configurations as default ones?");
                MessageWindowButtonType buttonType = MessageWindowButtonType.OKCancel;

                // The operation lambda ignores its three parameters and captures serverKey and
                // component from this call, so null is passed as data.
                MessageWindow messageWindow = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("System_Msg_SaveComponentAsDefaultTitle", "Are you sure you want save component configurations as default ones?"),
                    message, buttonType, ((o, c, clb) =>
                    {
                        string response = string.Empty;
                        // Always replaced, either by the service status or by ErrorInternalServer
                        // in the catch.
                        PQZStatus result = PQZStatus.OK;
                        try
                        {
                            result = _configurationService.SaveConfigurationsOfComponentAsDefault(serverKey, component);
                            // The message is the enum description for success as well as failure.
                            response = EnumHelper.Description(result);

                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                            // The exception text is what the window shows.
                            response = ex.Message;
                            result = PQZStatus.ErrorInternalServer;

                        } //try_catch_finally

                        return new Tuple<PQZStatus, string>(result, response);
                    }), null);

                messageWindow.ShowDialog();

                // Any non-Success result, including a cancelled prompt, maps to SaveAndRestart.
                // Callers therefore cannot tell a failure from a cancellation by this value.
                if (messageWindow.Result!=PQZStatus.OK)
                {
                    return SaveConfigurationResultState.SaveAndRestart;
                }

                // Only an OK window result reaches this line.
                return SaveConfigurationResultState.Successful;
            }
            else
            {
                // provideOptionToCancel is true here, and so is saveAsDefault. A null from
                // SaveConfigurationsImp throws on .Item1.
                return SaveConfigurationsImp(cds, true, true).Item1;
            }
        }
        #endregion

        #region Tags
        #region Delete Tag

        /// <summary>
        /// Confirms, then runs the private DeleteCustomTag overload with Data. The window's Result
        /// is returned unchanged.
        /// </summary>
        public PQZStatus DeleteCustomTag(ServerCompositeKey serverKey, ConfigurationParameterBase customTag)
        {
            string message = string.Empty;
            MessageWindowButtonType buttonType = MessageWindowButtonType.OK;

            // TranslateWithArgs inserts the tag's translated name into {0}.
            message = TranslationManager.Instance.TranslateWithArgs("System_DeleteCustomTagApprovalMessage", "Are you sure you want to delete '{0}'?", CommonUI.Utils.Common.TranslateConfiguration(customTag));
            buttonType = MessageWindowButtonType.OKCancel;

            // Index 0 is the key and index 1 the tag, matching the casts in the private overload.
            var Data = new object[]{
                serverKey,
                customTag
            };

            MessageWindow deleteTag = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("System_DeleteCustomTag", "Delete custom tag"),
                                                          message, buttonType, DeleteCustomTag, Data);
            deleteTag.ShowDialog();

            return deleteTag.Result;
        }

        /// <summary>
        /// The cancel token and progress callback are not used.
        /// </summary>
        private Tuple<PQZStatus, string> DeleteCustomTag(object data, System.Threading.CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            object[] dataContainer = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)dataContainer[0];
            // A direct cast, so a wrong type at index 1 throws InvalidCastException.
            ConfigurationParameterBase customTag = (ConfigurationParameterBase)dataContainer[1];

            // The container holds a single entry, the tag to remove.
            ConfigurationParameterAndValueContainer inputData = new ConfigurationParameterAndValueContainer();
            // The tag is identified by the parameter key. Its value is a placeholder of unknown
            // type.
            inputData.Add(customTag, new NoValue(FENROBEXType.UNKNOWN));



            // .Result blocks the thread until the operation's task completes.
            PQZStatus result = _configurationService.SendOperation(serverKey, OperationType.RemoveCustomTagConfigurations, inputData).Result.Item1;

            Tuple<PQZStatus, string> resultContainer = null;

            if (result == PQZStatus.OK)
            {
                // The success text is translated and the failure text is the enum description.
                resultContainer = new Tuple<PQZStatus, string>(result, TranslationManager.Instance.TranslateOrSetDefault("SetupModule_OperationSucceded", "Operation succeeded"));
            }
            else
            {
                resultContainer = new Tuple<PQZStatus, string>(result, EnumHelper.Description(result));
            }

            return resultContainer;
        }
        #endregion Delete Tag

        #region Edit Tag
        /// <summary>
        /// Opens the edit dialog. The view model holds the root key, the target key, the tag and
        /// the taggable parameters, and it does the saving.
        /// </summary>
        public PQZStatus EditCustomTag(ServerCompositeKey rootServerKey, ServerCompositeKey serverKey, TagConfigurationViewModel customTag, IEnumerable<ConfigurationParameterBase> taggebleParams)
        {
            EditTagViewModel editTagViewModel = new EditTagViewModel(rootServerKey, serverKey, customTag, taggebleParams, _configurationService);
            // Typed as Window; the title is set in the object initializer before the dialog is
            // shown.
            System.Windows.Window newGOOSEWindow = new EditTagDialog()
            {
                DataContext = editTagViewModel,
                Title = TranslationManager.Instance.TranslateOrSetDefault("System_EditCustomTag", "Edit custom tag")
            };

            newGOOSEWindow.ShowDialog();
            // Result is whatever the view model holds after the window closes, including when the
            // user closes it without saving.
            return editTagViewModel.Result;
        }
        #endregion Edit Tag
        #endregion Tags

        #region Events Definitions

        /// <summary>
        /// The configuration container and the optional event list go to the wizard view model,
        /// which performs any creation or update.
        /// </summary>
        public PQZStatus CreateUpdateEventDefinition(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurations,
                                                           ObservableCollection<EventViewModel> supportedEvents = null)
        {
            // Success only means the wizard opened and closed without an exception. It does not
            // report whether an event was saved.
            PQZStatus result = PQZStatus.OK;
            try
            {
                WizardDialog newEventWizard = new WizardDialog();

                // Both branches build the same view model. The only difference is that null is
                // passed explicitly when there is no list.
                if (supportedEvents != null)
                {
                    newEventWizard.DataContext = new NewEventWizardViewModel(serverKey, configurations, supportedEvents);
                }
                else
                {
                    newEventWizard.DataContext = new NewEventWizardViewModel(serverKey, configurations, null);
                }//if_else

                // The title is the creation text, also when the wizard is reached through
                // EditEventDefinition.
                newEventWizard.Title = TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_WizardTitle", "Create new event");
                newEventWizard.ShowTitle = true;
                newEventWizard.ShowDialog();

            }
            catch (Exception ex)
            {
                // Only an exception while building or showing the wizard changes the result.
                result = PQZStatus.ErrorInternalServer;
                UILoggerUtils.LogException(ex);
            } //try_catch_finally

            return result;
        }

        /// <summary>
        /// Confirms, runs DeleteEventDefintion with the key and the id, and returns the window's
        /// Result.
        /// </summary>
        public PQZStatus DeleteEventDefinition(ServerCompositeKey serverKey, Int32 eventTypeID)
        {
            string message = string.Empty;
            MessageWindowButtonType buttonType = MessageWindowButtonType.OK;

            message = TranslationManager.Instance.TranslateOrSetDefault("System_DeleteEventDefinitionApprovalMessage", "Are you sure you want to delete event definition?");
            buttonType = MessageWindowButtonType.OKCancel;

            // The id is boxed as Int32. The private method unboxes it with an Int32 cast, so this
            // element must stay an int.
            var Data = new object[]{
                serverKey,
                eventTypeID
            };

            // DeleteEventDefintion is the private operation method that receives Data.
            MessageWindow deleteEventDefnition = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("System_DeleteEventDefinition", "Delete event defintion"),
                                                          message, buttonType, DeleteEventDefintion, Data);
            deleteEventDefnition.ShowDialog();

            return deleteEventDefnition.Result;
        }

        private Tuple<PQZStatus, string> DeleteEventDefintion(object data, System.Threading.CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            object[] dataContainer = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)dataContainer[0];
            // Unboxing requires exactly an Int32 at index 1.
            Int32 eventTypeID = ((Int32)dataContainer[1]);

            // The container carries only the event id.
            ConfigurationParameterAndValueContainer inputData = new ConfigurationParameterAndValueContainer();

            // The id is cast to uint, so a negative id wraps to a large value. For example, -1
            // becomes 4294967295.
            inputData.AddParamWithValue(StandardConfigurationEnum.EventID, (uint)eventTypeID);


            // The three-argument SendOperation returns a task whose Result is a tuple. Only Item1,
            // the status, is used.
            PQZStatus result = _configurationService.SendOperation(serverKey, OperationType.DeleteEvent, inputData).Result.Item1;

            Tuple<PQZStatus, string> resultContainer = null;

            if (result == PQZStatus.OK)
            {
                resultContainer = new Tuple<PQZStatus, string>(result, TranslationManager.Instance.TranslateOrSetDefault("SetupModule_OperationSucceded", "Operation succeeded"));
            }
            else
            {
                resultContainer = new Tuple<PQZStatus, string>(result, EnumHelper.Description(result));
            }

            return resultContainer;
        }

        /// <summary>
        /// Editing reuses the creation wizard. The container holding EventID is what
        /// identifies an existing definition.
        /// </summary>
        public PQZStatus EditEventDefinition(ServerCompositeKey serverKey, Int32 eventTypeID, ObservableCollection<EventViewModel> supportedEvents)
        {
            // A new container holding only EventID, with the same uint cast as deletion.
            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();

            configurations.AddParamWithValue(StandardConfigurationEnum.EventID, (uint)eventTypeID);

            // Returns whatever CreateUpdateEventDefinition returns, so OK means only that the
            // wizard closed without an exception.
            return CreateUpdateEventDefinition(serverKey, configurations, supportedEvents);
        }
        #endregion Events Definitions

        #region Export
        /// <summary>
        /// Writes one worksheet holding one table block. The header row comes from the column
        /// display names, and there is one data row per container.
        /// </summary>
        public void ExportData(IEnumerable<IDynamicConfiguration> columns, IEnumerable<IDynamicConfigurationContainer> rows)
        {
            string title = string.Empty;
            SaveOpenFileView openSaveFileView = new SaveOpenFileView();



            // The dialog title, translated from System_ExportComponentData.
            title = TranslationManager.Instance.TranslateOrSetDefault("System_ExportComponentData", "Export");

            // The returned translation is discarded. The call only registers or resolves the key.
            TranslationManager.Instance.TranslateOrSetDefault("System_ExportComponentData", "Export");

            // "xlsx" and the export function go to the save dialog. Task.Run moves the workbook
            // building off the calling thread, so columns and rows are enumerated on a pool
            // thread.
            SaveOpenDialogViewModel saveOpenDialogViewModel = new SaveOpenDialogViewModel(title, "xlsx",
                                                                                          async (Stream stream, System.Threading.CancellationToken ct, Action<double> callback) =>
                                                                                          {

                                                                                              return await System.Threading.Tasks.Task.Run<PQZStatus>(() =>
                                                                                              {

                                                                                                  PQZStatus result = PQZStatus.OK;


                                                                                                  try
                                                                                                  {
                                                                                                      ExcelDataBlock dataBlock = new ExcelDataBlock();

                                                                                                      // The block is written as a table rather than as
                                                                                                      // loose cells.
                                                                                                      dataBlock.IsDisplayAsTable = true;

                                                                                                      // Headers and cell types are added in step, so index
                                                                                                      // i in each list belongs to the same column.
                                                                                                      foreach (var col in columns)
                                                                                                      {

                                                                                                          string header = col.DisplayName;

                                                                                                          // An exact "ID" header is rewritten to "Id". Other
                                                                                                          // spellings are left unchanged.
                                                                                                          if (header == "ID")
                                                                                                          {
                                                                                                              header = "Id";
                                                                                                          }

                                                                                                          dataBlock.ColumnsHeaders.Add(header);
                                                                                                          // Every column is written as a string cell,
                                                                                                          // including numeric values.
                                                                                                          dataBlock.ColumnsCellValues.Add(DocumentFormat.OpenXml.Spreadsheet.CellValues.String);
                                                                                                      }



                                                                                                      // Each row's values follow the column order, so they
                                                                                                      // line up under the headers. For example, columns
                                                                                                      // "ID" and "Name" give the headers "Id" and "Name",
                                                                                                      // and each row contributes its two values in that
                                                                                                      // order.
                                                                                                      foreach (var row in rows)
                                                                                                      {
                                                                                                          List<string> values = new List<string>();

                                                                                                          foreach (var col in columns)
                                                                                                          {
                                                                                                              string value = string.Empty;

                                                                                                              // If a value cannot be found, the string set by the
                                                                                                              // out parameter is added. If that is null, a null
                                                                                                              // cell is added.
                                                                                                              row.TryGetDynamicValue(col, out value);

                                                                                                              values.Add(value);
                                                                                                          }

                                                                                                          dataBlock.DataRows.Add(values);
                                                                                                      }

                                                                                                      ExcelData excelData = new ExcelData();
                                                                                                      ExcelDataSheet excelSheet = new ExcelDataSheet();

                                                                                                      // Fixed sheet name, whatever the data.
                                                                                                      excelSheet.SheetName = "Components";
                                                                                                      excelSheet.SheetDirection = ExcelSheetDirectionType.Vertical;


                                                                                                      // Progress is reported as 50 twice. This assumes the
                                                                                                      // callback adds increments, giving 100 in total.
                                                                                                      callback(50);



                                                                                                      // The workbook has exactly one sheet with one block.
                                                                                                      excelSheet.ExcelBlocks.Add(dataBlock);
                                                                                                      excelData.ExcelSheets.Add(excelSheet);

                                                                                                      // Cancellation is only checked between stages, so
                                                                                                      // building the workbook and writing it cannot be
                                                                                                      // interrupted partway.
                                                                                                      if (ct.IsCancellationRequested)
                                                                                                      {
                                                                                                          return PQZStatus.Cancelled;
                                                                                                      }

                                                                                                      // This status is returned unless cancellation is
                                                                                                      // seen after writing.
                                                                                                      result = FENROBEX.Excel.ExcelEngine.ExportToExcel(stream, excelData);

                                                                                                      callback(50);

                                                                                                      // A cancellation seen here returns Cancelled even
                                                                                                      // though the stream has already been written.
                                                                                                      if (ct.IsCancellationRequested)
                                                                                                      {
                                                                                                          return PQZStatus.Cancelled;
                                                                                                      }


                                                                                                  }
                                                                                                  catch (Exception ex)
                                                                                                  {
                                                                                                      UILoggerUtils.LogException(ex);
                                                                                                      // Any exception in building or writing becomes
                                                                                                      // ErrorInternalServer.
                                                                                                      result = PQZStatus.ErrorInternalServer;
                                                                                                  }

                                                                                                  return result;
                                                                                              });
                                                                                          });
            openSaveFileView.DataContext = saveOpenDialogViewModel;
            openSaveFileView.ShowDialog();
        }

        #endregion Export

        #region License key

        /// <summary>
        /// Opens the deactivation wizard. The view model is set through ViewModel rather than
        /// DataContext, and it receives the license key, the server key and four services. No
        /// exception is caught here.
        /// </summary>
        public void DeactivateLicense(Guid licenseKey, ServerCompositeKey serverKey)
        {
            WizardDialog deactivateWizard = new WizardDialog();
            DeactivateWizardViewModel deactivateWizardViewModel = new DeactivateWizardViewModel(licenseKey, serverKey, _configurationService, _cservice, _ls, _dataService);

            deactivateWizard.ViewModel = deactivateWizardViewModel;
            deactivateWizard.ShowDialog();

        }

        #endregion EndTag _License key

        #region LoggedUsers
        /// <summary>
        /// Confirms, then runs the logout operation inside the window's callback.
        /// </summary>
        public bool DeleteLoggedUser(LoggedUser user, ServerCompositeKey serverKey)
        {
            string approve = TranslationManager.Instance.TranslateOrSetDefault("System_Msg_ForceUserLogoutMessage",
                                                                                  "Are you sure you want to log out user?");

            string title = TranslationManager.Instance.TranslateOrSetDefault("System_Msg_ForceUserLogoutTitleMessage",
                                                                                  "Log out user");



            // The lambda ignores its three parameters and captures user and serverKey; null is
            // passed as data.
            MessageWindow userWindow = new MessageWindow(title, approve, MessageWindowButtonType.OKCancel, (o, c, clb) =>
            {
                string response = string.Empty;

                Tuple<PQZStatus, ConfigurationParameterAndValueContainer> queryResults = null;

                try
                {
                    // The session to close is described by four values taken from the user.
                    ConfigurationParameterAndValueContainer conf = new ConfigurationParameterAndValueContainer();
                    conf.AddParamWithValue(StandardConfigurationEnum.STD_USER_NAME, user.UserName);
                    // Source is sent under the ActiveDirectoryPassword key and URL under
                    // ActiveDirectoryUserName; these are the keys the operation receives.
                    conf.AddParamWithValue(StandardConfigurationEnum.ActiveDirectoryPassword, user.Source);
                    conf.AddParamWithValue(StandardConfigurationEnum.ActiveDirectoryUserName, user.URL);
                    // The login time is sent as UTC ticks, with 10,000 ticks per millisecond.
                    conf.AddParamWithValue(StandardConfigurationEnum.ThreadID, user.UTCLoggedFrom.Ticks);
                    // .Result blocks on the operation inside the window's callback.
                    queryResults = _configurationService.SendOperation(serverKey, OperationType.LogoutWithoutClosingSessionByAdmin, conf).Result;
                    // The status description becomes the window text, whether or not it is OK.
                    response = EnumHelper.Description(queryResults.Item1);
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                    response = ex.Message;

                    // The container is null because only the status is used afterwards.
                    queryResults = new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>(PQZStatus.ErrorInternalServer, null);
                }

                return new Tuple<PQZStatus, string>(queryResults.Item1, response);
            }, null);



            userWindow.ShowDialog();

            // Only an explicit Success counts as a logout. A cancelled prompt or a failed call
            // both return false.
            if (userWindow.Result != PQZStatus.OK)
            {
                return false;
            }

            return true;
        }


        #endregion LoggedUsers

        #region Commands_Line_Diagram

        /// <summary>
        /// Returns the upload view model's status. If building or showing the dialog throws, the
        /// initial OK is returned.
        /// </summary>
        public PQZStatus AddLineDiagram(ServerCompositeKey server)
        {
            PQZStatus result = PQZStatus.OK;
            try
            {
                // The upload is restricted to the FileExtensionType.Xml value.
                UploadImageViewModel uploadImageViewModel = new UploadImageViewModel(server, FileExtensionType.Xml);
                UploadImageDialog uploadImageDialog = new UploadImageDialog()
                {
                    DataContext = uploadImageViewModel,
                    Title = TranslationManager.Instance.TranslateOrSetDefault("System_ServerConfig_LineDiagram_WindowTitle_AddLineDiagram", "Add line diagram")
                };

                uploadImageDialog.ShowDialog();

                // Read after the modal dialog closes.
                result = uploadImageViewModel.Result;

                // The refresh event is published only after a successful upload, so open lists
                // reload just then.
                if (result == PQZStatus.OK)
                {
                    _eventAggregator.GetEvent<RefreshLineDiagramsListEvent>().Publish(new RefreshLineDiagramEventsArgs(server));
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }//try_catch_finally

            return result;
        }

        /// <summary>
        /// Takes the diagram id and kind from the view model's generic type, confirms, and deletes
        /// through DeleteLineDiagramImp.
        /// </summary>
        public PQZStatus DeleteLineDiagram(BaseNamedViewModel diagram, ServerCompositeKey serverKey)
        {
            // Returned unchanged when an exception occurs before the window sets a result.
            PQZStatus result = PQZStatus.OK;
            try
            {
                string message = string.Empty;
                MessageWindowButtonType buttonType = MessageWindowButtonType.OK;

                // Any other diagram type keeps Guid.Empty and the image-map path, and that is what
                // the delete call receives.
                bool isImageMap = true;
                message = TranslationManager.Instance.TranslateOrSetDefault("System_ServerConfig_DeleteLineDiagramApprovalMessage", "Are you sure you want to delete line diagram?");
                buttonType = MessageWindowButtonType.OKCancel;

                var guid = Guid.Empty;

                // An exact generic type test, so only LineDiagramItemViewModel<ImageMap> matches
                // this branch.
                if (diagram is LineDiagramItemViewModel<ImageMap>)
                {
                    guid = ((LineDiagramItemViewModel<ImageMap>)diagram).Diagram.ID;

                }
                else if (diagram is LineDiagramItemViewModel<ElectricalDiagram>)
                {
                    guid = ((LineDiagramItemViewModel<ElectricalDiagram>)diagram).Diagram.ID;

                    isImageMap = false;

                }


                // Order must match DeleteLineDiagramImp: index 0 is the id, 1 is the key, 2 is
                // isImageMap.
                object[] Data = new object[]{
                    guid,
                    serverKey,
                    isImageMap
                };

                // DeleteLineDiagramImp is the operation that runs with Data after approval.
                MessageWindow deleteLineDiagram = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("System_ServerConfig_DeleteLineDiagramTitle", "Delete line diagram"),
                                                              message, buttonType, DeleteLineDiagramImp, Data);
                deleteLineDiagram.ShowDialog();

                // The window's Result decides whether the refresh event is published.
                result = deleteLineDiagram.Result;

                if (result == PQZStatus.OK)
                {
                    _eventAggregator.GetEvent<RefreshLineDiagramsListEvent>().Publish(new RefreshLineDiagramEventsArgs(serverKey));
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Unpacks the array built in DeleteLineDiagram. The cancel token and progress callback are
        /// not used.
        /// </summary>
        private Tuple<PQZStatus, string> DeleteLineDiagramImp(object data, System.Threading.CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            object[] dataCollection = data as object[];
            // Unboxing requires a Guid at index 0.
            Guid id = (Guid)dataCollection[0];
            ServerCompositeKey serverKey = (ServerCompositeKey)dataCollection[1];
            var isImageMap = (bool)dataCollection[2];

            PQZStatus result = PQZStatus.OK;

            if (isImageMap)
            {
                // isImageMap chooses between the two delete calls. Both are blocked on through
                // .Result.
                result = _service.DeleteLineDiagramResult(serverKey, id).Result;
            }
            else
            {
                result = _service.DeleteElectricDiagramResult(serverKey, id).Result;
            }


            Tuple<PQZStatus, string> resultContainer = null;

            if (result == PQZStatus.OK)
            {
                resultContainer = new Tuple<PQZStatus, string>(result, TranslationManager.Instance.TranslateOrSetDefault("SystemModule_OperationSucceded", "Operation succeeded"));
            }
            else
            {
                // The failure text is a generic translated message, not the enum description the
                // other operation methods use.
                resultContainer = new Tuple<PQZStatus, string>(result, TranslationManager.Instance.TranslateOrSetDefault("SystemModule_OperationFailed", "Operation failed"));
            }

            return resultContainer;
        }
        #endregion Commands_Line_Diagram

        #region Attach Server

        /// <summary>
        /// Opens the attach wizard with the configuration service, the key and the data service.
        /// Failures are logged and not rethrown.
        /// </summary>
        public void AttachServerDatabase(ServerCompositeKey serverKey)
        {
            try
            {
                AttcachExistingServerDBToServerWizard attcachExistingServerDBToServerWizard =
                    new AttcachExistingServerDBToServerWizard(_configurationService, serverKey, _dataService);

                WizardDialog wizardDialog = new WizardDialog();
                wizardDialog.DataContext = attcachExistingServerDBToServerWizard;

                wizardDialog.ShowDialog();

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }//try_catch_finally
        }
        #endregion Attach Server

        #region Export To CSV and Excel

        /// <summary>
        /// Writes the export source as comma-separated text: a header line from GetColumns, then
        /// one line per row.
        /// </summary>
        public void ExportToCSV(IExportSource exportSource)
        {
            string title = string.Empty;
            SaveOpenFileView openSaveFileView = new SaveOpenFileView();



            // The dialog title, from the System_ExportComponentData key.
            title = TranslationManager.Instance.TranslateOrSetDefault("System_ExportComponentData", "Export");

            // The translated value is discarded. The title still uses the
            // System_ExportComponentData key.
            TranslationManager.Instance.TranslateOrSetDefault("System_ExportLog", "Export");


            // "csv" and the export function go to the save dialog. The work runs on a pool thread
            // through Task.Run.
            SaveOpenDialogViewModel saveOpenDialogViewModel = new SaveOpenDialogViewModel(title, "csv",
                                                                                          async (Stream stream, System.Threading.CancellationToken ct, Action<double> callback) =>
                                                                                          {


                                                                                              return await System.Threading.Tasks.Task.Run<PQZStatus>(() =>
                                                                                              {

                                                                                                  PQZStatus result = PQZStatus.OK;

                                                                                                  try
                                                                                                  {
                                                                                                      // Rows are written to memory first and then copied
                                                                                                      // to the target stream in one step, so nothing
                                                                                                      // reaches the stream before all rows are built.
                                                                                                      MemoryStream memoryStream = new MemoryStream();

                                                                                                      // Disposing the writer at the end of the using also
                                                                                                      // disposes the memory stream, so the copy has to
                                                                                                      // happen inside the block.
                                                                                                      using (StreamWriter outputFileWriter = new StreamWriter(memoryStream))
                                                                                                      {

                                                                                                          // Headers and values are joined with plain commas
                                                                                                          // and are not quoted. A value that contains a comma
                                                                                                          // adds extra columns.
                                                                                                          outputFileWriter.WriteLine(string.Join<string>(",", exportSource.GetColumns()));

                                                                                                          // The export source is enumerated as rows, and each
                                                                                                          // row as string values.
                                                                                                          foreach (var row in exportSource)
                                                                                                          {

                                                                                                              List<string> rowInformation = new List<string>();


                                                                                                              // Values are taken in the row's own order; nothing
                                                                                                              // here checks their count against the headers.
                                                                                                              foreach (var value in row)
                                                                                                              {
                                                                                                                  // Newlines are written as a literal backslash
                                                                                                                  // followed by n, so each record stays on one line.
                                                                                                                  // Carriage returns are left as they are.
                                                                                                                  rowInformation.Add(value.Replace("\n", "\\n"));
                                                                                                              }


                                                                                                              // Example: the values x and y followed by a newline
                                                                                                              // and z give the line x,y\nz, where \n is two
                                                                                                              // literal characters.
                                                                                                              outputFileWriter.WriteLine(string.Join<string>(",", rowInformation));
                                                                                                          }

                                                                                                          outputFileWriter.Flush();
                                                                                                          // The position is reset to 0 after the flush, so
                                                                                                          // CopyTo copies from the start of the buffer.
                                                                                                          memoryStream.Position = 0;


                                                                                                          // Copies the whole buffer to the target stream. That
                                                                                                          // stream is not disposed here.
                                                                                                          memoryStream.CopyTo(stream);


                                                                                                      }//using


                                                                                                      // A single progress report of 50, made after
                                                                                                      // everything has been written.
                                                                                                      callback(50);

                                                                                                      // Cancellation is checked only after the copy, so a
                                                                                                      // Cancelled result can follow a complete write.
                                                                                                      if (ct.IsCancellationRequested)
                                                                                                      {
                                                                                                          return PQZStatus.Cancelled;
                                                                                                      }
                                                                                                  }
                                                                                                  catch (Exception ex)
                                                                                                  {
                                                                                                      UILoggerUtils.LogException(ex);


                                                                                                      // Any exception is reported as Cancelled, not as an
                                                                                                      // error.
                                                                                                      return PQZStatus.Cancelled;
                                                                                                  }

                                                                                                  // Reached only when no exception and no cancellation
                                                                                                  // occurred.
                                                                                                  return result;
                                                                                              });
                                                                                          });
            openSaveFileView.DataContext = saveOpenDialogViewModel;
            openSaveFileView.ShowDialog();
        }

        #endregion Export To CSV and Excel

        #region Log Event 

        /// <summary>
        /// Looks up a component first, then falls back to the whole server, and opens the new event
        /// dialog with the matching source names and ids. No exception is caught here.
        /// </summary>
        public void CreateLogEvent(ServerCompositeKey serverKey, Guid sourceId)
        {
            CreateNewEventDialog createNewEventDialog = new CreateNewEventDialog();
            CreateNewEventDialogViewModel createNewEventDialogViewModel = null;

            // Fetched before the component lookup, and used only when no component matches.
            var server = _dataService.GetServer(serverKey);
            Component component;
            // A component is looked up first, without regard to serverKey. If none is found, the
            // whole server is offered.
            _dataService.TryGetComponent(sourceId, out component);

            List<string> sourceNames = new List<string>();
            List<Guid> sourceIDS = new List<Guid>();

            // TryGetComponent's return value is ignored; the out value alone decides this branch.
            if (component != null)
            {
                // A single source: the component's name and id.
                sourceNames.Add(component.GetVirtualName());
                sourceIDS.Add(component.ID);

                createNewEventDialogViewModel = new CreateNewEventDialogViewModel(serverKey, sourceNames, sourceIDS, _configurationService, _dataService);
            }
            else if (server != null)
            {
                // The server comes first in the lists, followed by every component. Names and ids
                // stay aligned by index.
                var components = new List<Component>(server.GetAllComponents());

                // The server goes in first, at index 0 of both lists.
                sourceNames.Add(server.GetVirtualName());
                sourceIDS.Add(server.ID);


                foreach (Component comp in components)
                {
                    sourceNames.Add(comp.GetVirtualName());
                    sourceIDS.Add(comp.ID);
                }

                // Same view model constructor as the component branch, only with longer lists.
                createNewEventDialogViewModel = new CreateNewEventDialogViewModel(serverKey, sourceNames, sourceIDS, _configurationService, _dataService);
            }



            // If neither a component nor a server is found, the view model is null and the dialog
            // opens with no data.
            createNewEventDialog.DataContext = createNewEventDialogViewModel;

            createNewEventDialog.ShowDialog();
        }

        #endregion

        #region Upgrade Firmware

        /// <summary>
        /// Each id arrives with a Version. The list and the system service go to the firmware view
        /// model. Failures are logged and not rethrown.
        /// </summary>
        public void UpgradeComponentsFirmwareCommand(ServerCompositeKey rootServerKey, IEnumerable<Tuple<Guid, Version>> selectedComponentsIDs)
        {
            try
            {
                UpgradeFirmwareDialogViewModel viewModel = new UpgradeFirmwareDialogViewModel(rootServerKey, selectedComponentsIDs, _service);
                UpgradeFirmwareDialogView wizardDialog = new UpgradeFirmwareDialogView() { DataContext = viewModel };
                wizardDialog.ShowDialog();

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        #endregion Upgrade Firmware

        #region TOU
        /// <summary>
        /// Returns the name the user saved, or an empty string.
        /// </summary>
        public string NewTOUConfigurationNameDialog(List<string> configurationsNameList, string fileName = "")
        {
            string name = string.Empty;
            try
            {
                string title =
                    TranslationManager.Instance.TranslateOrSetDefault("System_TOU_NewConfigurationDialogTitle", "TOU Configuration Name");

                // The existing names and fileName are handed to the dialog.
                SaveNameDialog saveNameDialog = new SaveNameDialog(title, configurationsNameList, fileName);
                saveNameDialog.ShowDialog();

                // An empty string means the user did not save or the dialog failed.
                if (saveNameDialog.IsForSave)
                {
                    // NameToSave is read only when IsForSave is set.
                    name = saveNameDialog.NameToSave;
                }
            }
            catch (Exception ex)
            {

                UILoggerUtils.LogException(ex);
            }


            return name;
        }

        /// <summary>
        /// The save function is passed to the view model, not run here. The result is the view
        /// model's Result after the dialog closes.
        /// </summary>
        public SaveConfigurationResultState RemoveTOUConfigurationDialog(Func<System.Threading.Tasks.Task<PQZStatus>> save, string confName)
        {

            RemoveTOUConfigurationsDialogsViewModel vm =
                new RemoveTOUConfigurationsDialogsViewModel(save);


            // confName goes to the dialog's constructor, not to the view model.
            var touRemoveDialog = new RemoveTOUConfigurationDialog(confName);
            touRemoveDialog.DataContext = vm;
            touRemoveDialog.ShowDialog();

            return vm.Result;
        }


        /// <summary>
        /// Returns the selected steps' range parts when the view model reports success.
        /// </summary>
        public List<RangeData> BilligStepsTemplateDialog(List<BaseRecordData> templatesList)
        {
            try
            {
                StepsTemplatesDialogView stepsTemplatesDialogView =
                    new StepsTemplatesDialogView();
                StepsTemplatesDialogViewModel stepsTemplatesDialogViewModel = new StepsTemplatesDialogViewModel(templatesList);


                stepsTemplatesDialogView.DataContext = stepsTemplatesDialogViewModel;

                stepsTemplatesDialogView.ShowDialog();

                // Returns null when the dialog is cancelled or fails.
                if (stepsTemplatesDialogViewModel.Result)
                {
                    // Result is a bool on the view model, and true selects this return.
                    return stepsTemplatesDialogViewModel.SelectedSteps.RangePartCollection;
                }

            }
            catch (Exception ex)
            {

                UILoggerUtils.LogException(ex);
            }



            return null;
        }


        #endregion TOU

        #region Certification
        /// <summary>
        /// The view model receives the dialog controller _dc, and its Result is returned after the
        /// dialog closes.
        /// </summary>
        public CertificateObj AddCertificateObject()
        {
            AddCertificateDialogViewModel vm = new AddCertificateDialogViewModel(_dc);
            AddCertificateDialog dialog =
                new AddCertificateDialog() { DataContext = vm };

            dialog.ShowDialog();

            return vm.Result;
        }
        #endregion Certification

        #region AddTags
        public IEnumerable<ConfigurationParameterBase> AddTagsToServer(ServerCompositeKey rootServerKey, ServerCompositeKey serverKey, IEnumerable<ConfigurationParameterBase> selectedTags)
        {
            // This controller itself is passed to the view model, together with the selected tags,
            // both keys and the configuration service.
            AddTagsViewModel vm = new AddTagsViewModel(selectedTags, rootServerKey, serverKey, _configurationService, this);

            AddTagsDialog dialog = new AddTagsDialog() { DataContext = vm };

            // The nullable dialog result is kept to tell a set result from none.
            bool? result = dialog.ShowDialog();

            // Any non-null dialog result returns the tags, including false. Null is returned only
            // when the window closes without a result being set.
            if (result != null)
            {
                return vm.SelectedTags;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The tag type and existing values go to the view model, and its Value is returned after
        /// the dialog closes.
        /// </summary>
        public BaseValue AddTagValue(FENROBEXType type, IEnumerable<BaseValue> existingVvalues)
        {
            AddTagValueViewModel vm = new AddTagValueViewModel(type, existingVvalues);

            AddTagValueDialog dialog = new AddTagValueDialog() { DataContext = vm };

            dialog.ShowDialog();

            return vm.Value;
        }
        #endregion AddTags


        #region Attach Database
        /// <summary>
        /// No try block, so exceptions from building or showing the dialog reach the caller.
        /// </summary>
        public void AttachDatabase(ServerCompositeKey serverKey)
        {
            var viewModel = new CreateDatabaseViewModel(_dataService, serverKey, _configurationService);
            var dialog = new AttachDatabaseDialog();
            dialog.DataContext = viewModel;

            dialog.ShowDialog();
        }

        #endregion Attach Database

        #region Help Methods for Operations
        /// <summary>
        /// Operation delegate that expects data as { server key }. Its messages are fixed English
        /// text and are not translated.
        /// </summary>
        Tuple<PQZStatus, string> Logout(object data, System.Threading.CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            // Unpacks the single key. The cancel token and progress callback are not used.
            object[] dataContainer = data as object[];

            ServerCompositeKey serverKey = (ServerCompositeKey)dataContainer[0];


            // One synchronous logout call, whose status picks one of two fixed messages.
            PQZStatus result = _dataService.Logout(serverKey);

            Tuple<PQZStatus, string> resultContainer = null;

            if (result == PQZStatus.OK)
            {
                resultContainer = new Tuple<PQZStatus, string>(result, "Operation succeeded.");
            }
            else
            {
                resultContainer = new Tuple<PQZStatus, string>(result, "Operation failed.");
            }

            return resultContainer;
        }
        #endregion Help Methods for Operations
    }
}

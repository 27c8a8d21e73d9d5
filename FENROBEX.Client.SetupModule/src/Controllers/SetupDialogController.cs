/*
 * Runs the setup module's dialogs. Each public command delegate is bound once in the constructor
 * to a private method, and views call it to open a wizard, a picker, a file dialog or a
 * confirmation MessageWindow. Most confirmations come in two halves. A UI method checks its input,
 * picks the text and buttons, and packs its arguments into an object array. A worker method with
 * the (object, CancellationToken, Action<string, double>) signature unpacks that array by position
 * and returns a status and message pair. Batch work on components goes through ProcessItemsDialog
 * instead: its worker reports each item under its Guid text, then calls a final callback. After a
 * change, workers ask the data service or the users-and-groups service to refresh, so the lists
 * update.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Win32;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.CustomControls;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.Client.SetupModule.Services;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Media;
using FENROBEX.Client.SetupModule.ViewModels;
using FENROBEX.Client.SetupModule.ViewModels.Users;
using FENROBEX.Client.SetupModule.ViewModels.Components;
using FENROBEX.Client.SetupModule.Views.Users;
using FENROBEX.Client.SetupModule.Views.Components.Dialogs;
using FENROBEX.Client.SetupModule.Views.Components;
using FENROBEX.Translator;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Data.Map;
using AddGroupWizardViewModel = FENROBEX.Client.SetupModule.ViewModels.Users.AddGroupWizardViewModel;
using AddUserWizardViewModel = FENROBEX.Client.SetupModule.ViewModels.Users.AddUserWizardViewModel;

namespace FENROBEX.Client.SetupModule.Controllers
{
    /// <summary>
    /// Exported to MEF as ISetupDialogController with a Shared creation policy, so every importer
    /// in the same container receives this one instance.
    /// </summary>
    [Export(typeof(ISetupDialogController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class SetupDialogController : ISetupDialogController
    {
        #region Private Members

        /// <summary>
        /// Services supplied through the importing constructor; they are readonly and never
        /// reassigned afterwards.
        /// </summary>
        private readonly IDataService _dataService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        private readonly ICommunicationService _communicationService;
        private readonly ILicenseService _licenseService;
        private readonly IConfigurationService _configurationService;

        /// <summary>
        /// Used by the user and group workers. UpdateServerHandler also uses it, for its refresh
        /// call after a server configuration update.
        /// </summary>
        private readonly IUsersAndGroupsService _userAndGroupsService;

        #endregion

        #region Constructors
        
        /// <summary>
        /// MEF resolves all seven parameters from its exports before the command delegates below
        /// are bound.
        /// </summary>
        [ImportingConstructor]
        public SetupDialogController(IDataService dataservice,ICommunicationService communicationService, IEventAggregator eventAggregator, ILoggerFacade logger, ILicenseService licenseService, 
            IConfigurationService configurationService, IUsersAndGroupsService userAndGroupsService)
        {
            // Services are stored before the commands are bound, because every bound method reads
            // these fields when it runs.
            _dataService = dataservice;
            _communicationService = communicationService;
            _eventAggregator = eventAggregator;
            _logger = logger;
            _licenseService = licenseService;
            _configurationService = configurationService;
            _userAndGroupsService = userAndGroupsService;

            // Each command property is bound here to a private method, so callers hold delegates
            // rather than calling methods on the class. SaveConfigurationCommand is the only
            // command with a public setter.
            AddComponentCommand = AddComponent;
            // Bound to the wizard that imports components from an existing database, as opposed to
            // the plain add-component wizard.
            AddComponentWithExistingDBCommand = AddComponentWithExistingDB;
            DeleteComponentsCommand = DeleteComponents;
            DeleteServerDataBaseCommand = DeleteServerDataBase;

            AddUserCommand = AddUser;
            DeleteUserCommand = DeleteUser;
            UpdateUserCommand = UpdateUser;

            // The server update uses the same confirm-or-run pattern as the user and group
            // updates.
            UpdateServerCommand = UpdateServer;

            AddGroupCommand = AddGroup;
            UpdateGroupCommand = UpdateGroup;
            DeleteGroupCommand = DeleteGroup;

            SelectExceptionComponentsCommand = SelectExceptionComponents;

            ChooseDBURLCommand = ChooseDBURL;

            // The AddServerCommandCommand property is declared further down, beside
            // AddRemoteServer.
            AddServerCommandCommand = AddRemoteServer;

            SaveConfigurationCommand = SaveConfiguration;
            SelectFileCommand = SelectFile;

            // SetNewEventsDefinitions returns true only when the event configuration load finishes
            // with an OK status.
            SetNewEventDefinitionsCommand = SetNewEventsDefinitions;
            GetColorCommand = GetColorCommandHandler;
            // Bound to UpgradeCompnents, the UI entry point. UpgradeComponents, spelled
            // differently, is the worker that the progress dialog runs.
            UpgradeComponentsCommand = UpgradeCompnents;
        }

        #endregion



        #region ISetupDialogController

        /// <summary>
        /// Takes the color to start the picker with and returns whatever the picker's view model
        /// holds as its selected value, or null.
        /// </summary>
        public Func<Color?, Color?> GetColorCommand { get; private set; }
        /// <summary>
        /// The tags are passed unchanged into the add-component wizard's view model.
        /// </summary>
        public Action<ServerCompositeKey, IEnumerable<ConfigurationParameterAndValue>> AddComponentCommand { get; private set; }
        public Action<ServerCompositeKey> AddComponentWithExistingDBCommand { get; private set; }
        /// <summary>
        /// The Guids name the components to remove from the server given by the key.
        /// </summary>
        public Action<ServerCompositeKey, IEnumerable<Guid>> DeleteComponentsCommand { get; private set; }
        public Action<ServerCompositeKey> DeleteServerDataBaseCommand { get; private set; }
        public Action<ServerCompositeKey> AddUserCommand { get; private set; }
        /// <summary>
        /// A null id shows a "No selected user" notice instead of a confirmation.
        /// </summary>
        public Action<ServerCompositeKey, Guid?> DeleteUserCommand { get; private set; }
        /// <summary>
        /// The bool tells whether the user is leaving the page with unsaved changes, which decides
        /// how the confirmation window behaves.
        /// </summary>
        public Action<ServerCompositeKey, Guid, ConfigurationParameterAndValueContainer, bool> UpdateUserCommand { get; private set; }
        public Action<ServerCompositeKey, ConfigurationParameterAndValueContainer, bool> UpdateServerCommand { get; private set; }
        public Action<ServerCompositeKey> AddGroupCommand { get; private set; }
        public Action<ServerCompositeKey, Guid, ConfigurationParameterAndValueContainer, bool> UpdateGroupCommand { get; private set; }
        public Action<ServerCompositeKey, Guid?> DeleteGroupCommand { get; private set; }
        /// <summary>
        /// Returns the component ids chosen in the permission-exceptions picker, or null when the
        /// picker is not accepted.
        /// </summary>
        public Func<ServerCompositeKey, IEnumerable<Guid>, IEnumerable<Guid>> SelectExceptionComponentsCommand { get; private set; }
        public Func<MapProvider, string> UpdateMapLicenseCommand { get; private set; }
        /// <summary>
        /// Returns the value selected in the database URL dialog for the given database type and
        /// server.
        /// </summary>
        public Func<DataBaseType, ServerCompositeKey, string> ChooseDBURLCommand { get; private set; }
        /// <summary>
        /// The array is forwarded as data to the delegate, which receives it together with a
        /// cancellation token and a progress callback taking a message and a percentage. The string
        /// is the prompt text shown to the user.
        /// </summary>
        public Action<Object[], Func<object, CancellationToken, Action<string, double>, Tuple<PQZStatus, string>>, string> SaveConfigurationCommand { get; set; }
        /// <summary>
        /// Given file extensions without dots, returns the chosen path, or an empty string when the
        /// dialog is cancelled.
        /// </summary>
        public Func<IEnumerable<string>, string> SelectFileCommand { get; private set; }
        public Func<ServerCompositeKey, bool> SetNewEventDefinitionsCommand { get; private set; }
        public Action<ServerCompositeKey, IEnumerable<Guid>> UpgradeComponentsCommand { get; private set; }

        
        /// <summary>
        /// Shows a progress dialog that upgrades the chosen components. A null or empty selection
        /// only shows an OK notice. An unknown server key shows the NotValidServerKey text. The
        /// dialog rows are built before the dialog opens, so their names come from the server
        /// snapshot taken at that moment.
        /// </summary>
        private void UpgradeCompnents(ServerCompositeKey serverKey, IEnumerable<Guid> components)
        {
            // The null test comes first so that Count() is never called on a null sequence.
            if (components == null || components.Count() == 0)
            {
                MessageWindow window = new MessageWindow("Component's upgrade",
                   "No components selected",
                   MessageWindowButtonType.OK);
                window.ShowDialog();
                return;
            }
            // GetServer returning null is taken as an unknown key and handled in the else branch
            // below.
            Server server = _dataService.GetServer(serverKey);
            // This title is used only for the unknown-server message at the end.
            String title = TranslationManager.Instance.TranslateOrSetDefault("SetupModule_DeleteComponentsDialogCaption", "Delete components");
            if (server != null)
            {

                var items = new List<Tuple<string, string>>();
                foreach (Guid componentId in components)
                {
                    Component component = null;
                    // Each row pairs a display name with the Guid text. A component the server
                    // cannot find is shown by its Guid text in both places.
                    if (server.TryGetComponent(componentId, out component))
                    {
                        // The second element is componentId.ToString(), the same text the worker
                        // passes to itemUpdatedCallback for this component.
                        items.Add(new Tuple<string, string>(component.GetVirtualName(), componentId.ToString()));
                    }
                    else { items.Add(new Tuple<string, string>(componentId.ToString(), componentId.ToString())); }
                }

                String message = TranslationManager.Instance.TranslateOrSetDefault("Setup_UpgradeComponentsMessageApproval", "Are you sure you want to upgrade next components?");
                String dialogTitle = TranslationManager.Instance.TranslateOrSetDefault("Setup_UpgradeComponentsMessage", "Upgrade components");
                String upgradingItemsMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_UpgradeComponentsMessage", "Upgrade components....");
                String itemName = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsCaption", "Component");

                var ProcessItemsDialog = new ProcessItemsDialog();
                // The worker reads this array positionally: index 0 is the server key and index 1
                // is the component ids.
                object[] parameters = new object[] { serverKey, components };
                // The worker method is passed as the delegate together with the parameters. The
                // dialog's view model holds both while the dialog is open.
                var viewModel = new ProcessItemsViewModel(dialogTitle, message, upgradingItemsMessage, itemName, items, UpgradeComponents, parameters);
                ProcessItemsDialog.DataContext = viewModel;
                ProcessItemsDialog.ShowDialog();
            }
            else
            {
                
                MessageWindow window = new MessageWindow(title,
                   IfrastructuresUtils.ParseAndTranslatePQZStatus(PQZStatus.NotValidServerKey),
                   MessageWindowButtonType.OK);
                window.ShowDialog();
            }

        }

        /// <summary>
        /// Worker for the upgrade dialog. It walks the ids in order, upgrades each one unless
        /// cancellation was requested, and reports every id through itemUpdatedCallback. It then
        /// refreshes the server, calls finalCallback and publishes UpgradeFinishedEvent. An
        /// exception skips the refresh and the event: it is logged and reported to finalCallback as
        /// Exception.
        /// </summary>
        private void UpgradeComponents(object data, ItemStatusUpdateCallback itemUpdatedCallback, FinalCallback finalCallback, CancellationToken cancelToken)
        {
            // The data is the object array built by UpgradeCompnents. The casts below depend on
            // its element order.
            object[] parameters = data as object[];
            ServerCompositeKey serverKey = (ServerCompositeKey)parameters[0];
            IEnumerable<Guid> components = (IEnumerable<Guid>)parameters[1];
            Func<string, bool> needDataRollback = (Func<string, bool>)parameters[2];

            try
            {
                foreach (var item in components)
                {
                    // Cancellation is checked before each item, so an upgrade that has already
                    // started finishes. Each remaining id is then reported as OperationCanceled
                    // without calling the service.
                    if (!cancelToken.IsCancellationRequested)
                    {
                        // The status returned for this single component is forwarded as-is, so
                        // per-item failures appear only in the rows.
                        var status = _dataService.UpgradeComponent(serverKey, item);
                        itemUpdatedCallback(item.ToString(), status);
                    }
                    else
                    {
                        itemUpdatedCallback(item.ToString(), PQZStatus.OperationCanceled);
                    }
                }

                // The final status ignores per-item results. With three ids where one fails and no
                // cancellation, the result is still OK. If cancellation is requested at any point,
                // it is OperationCanceled.
                PQZStatus finalStatus = cancelToken.IsCancellationRequested ? PQZStatus.OperationCanceled : PQZStatus.OK;
                // The refresh comes before finalCallback, so the server data is reloaded before
                // the dialog learns that the work is done.
                _dataService.InvokeServerRefresh(serverKey);
                finalCallback(finalStatus, null);

                //For updating components list UI.
                _eventAggregator.GetEvent<UpgradeFinishedEvent>().Publish(new object());
            }
            catch (Exception ex)
            {
                // Any exception thrown by the loop, the refresh or the callback lands here. One
                // failing item therefore stops the items after it from being processed or
                // reported.
                PQZStatus status = PQZStatus.Exception;
                UILoggerUtils.LogException(ex, false);
                finalCallback(status, null);
            }
            
        }

        /// <summary>
        /// Builds an OpenFileDialog filter from bare extensions and returns the chosen path. The
        /// filter depends on how many extensions are given, and the first extension becomes the
        /// default.
        /// </summary>
        private string SelectFile(IEnumerable<string> predefinedFileFormats)
        {
            var dialog = new OpenFileDialog();

            // No extensions gives the catch-all filter "All Files (*.*)|*.*" and no default
            // extension.
            if (predefinedFileFormats == null || predefinedFileFormats.Count() == 0)
            {
                dialog.Filter = "All Files (*.*)|*.*";
            }
            else if (predefinedFileFormats.Count() == 1)
            {
                // A single extension such as "xml" gives DefaultExt ".xml" and the filter "Files
                // (*.xml)|*.xml".
                string format = predefinedFileFormats.First();

                dialog.DefaultExt = "." + format;
                dialog.Filter = string.Format("Files (*.{0})|*.{0}", format);
            }
            else
            {
                // With several extensions, for example "csv" and "txt", DefaultExt becomes ".csv"
                // and the filter becomes "(*.csv;*.txt)|*.csv;*.txt".
                string defaultFormat = predefinedFileFormats.First();
                dialog.DefaultExt = "." + defaultFormat;

                // The first builder makes the description half of the filter, the same pattern
                // list wrapped in parentheses.
                StringBuilder builder = new StringBuilder();
                builder.Append("(");
                foreach (var item in predefinedFileFormats)
                {
                    builder.Append("*.");
                    builder.Append(item);
                    // A separator goes between entries and none after the one equal to the last
                    // extension, giving "a;b" rather than "a;b;".
                    if(item != predefinedFileFormats.Last())
                    {
                        builder.Append(";");
                    }
                }
                builder.Append(")");

                // The second builder makes the pattern half, the same list without parentheses,
                // which the dialog matches files against.
                StringBuilder extensions = new StringBuilder();
                foreach(var item in predefinedFileFormats)
                {
                    extensions.Append("*.");
                    extensions.Append(item);
                    if (item != predefinedFileFormats.Last())
                    {
                        extensions.Append(";");
                    }
                }

                // The description and the pattern list are joined with "|", the separator
                // OpenFileDialog expects between a filter's label and its patterns.
                String combined = String.Format("{0}|{1}", builder.ToString(), extensions.ToString());

                dialog.Filter = combined;
            }            

            // ShowDialog returns a nullable bool. Only true counts as a choice.
            bool? result = dialog.ShowDialog();

            // Both false and null give an empty string, which SetNewEventsDefinitions treats as
            // "no file chosen".
            return result == true ? dialog.FileName : string.Empty;
        }

        /// <summary>
        /// Shows a Yes/No window with a translated title and the caller's message. The caller's
        /// save delegate and data are passed straight through to the window.
        /// </summary>
        private void SaveConfiguration(object[] data, Func<object /*data*/, CancellationToken,
            Action<string/*message*/, double/*percents*/>, Tuple<PQZStatus, string>> saveDelegate, string message)
        {
            MessageWindow window = new MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Setup_SaveComponentConfigurationProposeMessageTitle","Configuration changed!"), message, MessageWindowButtonType.YesNo, saveDelegate, data);
            window.ShowDialog();
        }

        /// <summary>
        /// Returns an empty string whatever provider is passed.
        /// </summary>
        private string SetLicence(MapProvider mapProvider)
        {
            return string.Empty;
        }
        /// <summary>
        /// Opens the add-component wizard modally. Its view model gets the configuration service,
        /// the aggregator, the server key, this controller and the caller's tags.
        /// </summary>
        private void AddComponent(ServerCompositeKey serverKey, IEnumerable<ConfigurationParameterAndValue> tags)
        {
            WizardDialog wizardDialog = new WizardDialog();
            AddComponentWizardViewModel wizardViewModel = new AddComponentWizardViewModel(_configurationService,_eventAggregator, serverKey,this, tags);
            
            wizardDialog.ViewModel = wizardViewModel;
            wizardDialog.ShowDialog();
        }

        /// <summary>
        /// Opens the wizard for adding components from an existing database. Its view model gets
        /// the key, this controller and the configuration service.
        /// </summary>
        private void AddComponentWithExistingDB(ServerCompositeKey serverKey)
        {
            WizardDialog wizardDialog = new WizardDialog();
            AddComponentsFromWithExistingDBWizardViewModel wizardViewModel = new AddComponentsFromWithExistingDBWizardViewModel(serverKey, this, _configurationService);
            wizardDialog.ViewModel = wizardViewModel;
            wizardDialog.ShowDialog();
        }

        /// <summary>
        /// Shows a progress dialog that deletes the chosen components, with a per-row database
        /// option. It follows the upgrade flow, but an empty selection uses a plain MessageBox, and
        /// an unknown server shows the Exception status text. Any exception while preparing or
        /// showing the dialog is caught and discarded, so the call returns with nothing shown.
        /// </summary>
        private void DeleteComponents(ServerCompositeKey serverKey, IEnumerable<Guid> components)
        {
            try
            {
                if (components == null || components.Count() == 0)
                {
                    MessageBox.Show("No selected components");
                    return;
                }
                Server server = _dataService.GetServer(serverKey);
                String title = TranslationManager.Instance.TranslateOrSetDefault("SetupModule_DeleteComponentsDialogCaption", "Delete components");
                if (server != null)
                {

                    // Rows pair the component's virtual name, or the Guid text when the server
                    // lacks the component, with the Guid text that the worker reports under.
                    var items = new List<Tuple<string, string>>();
                    foreach (Guid componentId in components)
                    {
                        Component component = null;
                        if (server.TryGetComponent(componentId, out component))
                        {
                            items.Add(new Tuple<string, string>(component.GetVirtualName(), componentId.ToString()));
                        }
                        else { items.Add(new Tuple<string, string>(componentId.ToString(), componentId.ToString())); }
                    }

                    String message = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsMessageApproval", "Are you sure you want to delete next components?");
                    String dialogTitle = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsMessage", "Delete components");
                    String deletingItemsMessage = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeletingComponentsMessage", "Delete components....");
                    String itemName = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteComponentsCaption", "Component");

                    var ProcessItemsDialog = new ProcessItemsDialog();
                    // The worker reads this array positionally: index 0 is the server key and
                    // index 1 is the component ids.
                    object[] parameters = new object[] { serverKey, components };
                    // showDBOption: true asks the dialog for the per-item database choice that the
                    // upgrade dialog does not request.
                    var viewModel = new ProcessItemsViewModel(dialogTitle, message, deletingItemsMessage, itemName, items, DeleteComponents, parameters, showDBOption: true);
                    // Every row starts with DeleteDataBase set to false, after the view model is
                    // built and before the dialog is shown.
                    foreach (var item in viewModel.Items) item.DeleteDataBase = false;
                    ProcessItemsDialog.DataContext = viewModel;
                    ProcessItemsDialog.ShowDialog();
                }
                else
                {

                    MessageWindow window = new MessageWindow(title,
                       IfrastructuresUtils.ParseAndTranslatePQZStatus(PQZStatus.Exception),
                       MessageWindowButtonType.OK);
                    window.ShowDialog();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Worker for the delete dialog. For each id, unless cancellation was requested, it asks
        /// needDataRollback with the Guid text and passes the answer to DeleteComponent, then
        /// reports that result's status. Cancellation, the final status, the refresh and exception
        /// handling follow the upgrade worker, but no UpgradeFinishedEvent is published.
        /// </summary>
        private void DeleteComponents(object data, ItemStatusUpdateCallback itemUpdatedCallback, FinalCallback finalCallback, CancellationToken cancelToken)
        {
            // The server key and the ids are read by position from the data array. The rollback
            // predicate is read from index 2.
            object[] parameters = data as object[];
            ServerCompositeKey serverKey = (ServerCompositeKey)parameters[0];
            IEnumerable<Guid> components = (IEnumerable<Guid>)parameters[1];
            Func<string, bool> needDataRollback = (Func<string, bool>)parameters[2];

            try
            {
                foreach (var item in components)
                {
                    // Cancellation is checked per item, so a deletion already sent to the service
                    // is not interrupted.
                    if (!cancelToken.IsCancellationRequested)
                    {
                        // The predicate is asked separately for each component, so components in
                        // one batch can be deleted with different rollback choices.
                        FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result = _dataService.DeleteComponent(serverKey, item, needDataRollback(item.ToString()));
                        itemUpdatedCallback(item.ToString(), result.ResponseStatus);
                    }
                    else
                    {
                        itemUpdatedCallback(item.ToString(), PQZStatus.OperationCanceled);
                    }
                }

                // OK here means only that the loop finished uncancelled. Individual delete
                // failures remain visible only in the item rows.
                PQZStatus finalStatus = cancelToken.IsCancellationRequested ? PQZStatus.OperationCanceled : PQZStatus.OK;
                _dataService.InvokeServerRefresh(serverKey);
                finalCallback(finalStatus, null);
            }
            catch (Exception ex)
            {
                PQZStatus status = PQZStatus.Exception;
                UILoggerUtils.LogException(ex, false);
                finalCallback(status, null);
            }
        }

        /// <summary>
        /// Asks to delete a server's database and runs DeleteServer if the user confirms. An
        /// unknown key shows NotValidServerKey and returns before any confirmation.
        /// </summary>
        private void DeleteServerDataBase(ServerCompositeKey serverKey)
        {
            // The server is looked up only to show its virtual name in the confirmation text.
            Server server = _dataService.GetServer(serverKey);

            string template = TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteServerDBApprovelMessage", "Are your sure you want to delete {0} database?");
            string title= TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteServerDB","Delete server DB");

            if (server == null)
            {
                new MessageWindow(title,
                   IfrastructuresUtils.ParseAndTranslatePQZStatus(PQZStatus.NotValidServerKey),
                   MessageWindowButtonType.OK).ShowDialog();
                return;
            }

            // The name fills {0}; a server named "Main" gives "Are your sure you want to delete
            // Main database?".
            string message = string.Format(template, server.GetVirtualName());

            // The worker receives a one-element array holding only the key.
            MessageWindow window = new MessageWindow(title, message, MessageWindowButtonType.YesNo, DeleteServer, new object[] { serverKey });
            window.ShowDialog();
        }

        /// <summary>
        /// Worker that deletes the server database. OK maps to a translated success text; any other
        /// status maps to that status's Description(). The token and the progress callback are not
        /// used.
        /// </summary>
        private Tuple<PQZStatus, string> DeleteServer(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            // The key is the only element of the data array built by DeleteServerDataBase.
            ServerCompositeKey serverKey = (ServerCompositeKey)(data as object[])[0];
            PQZStatus status = _dataService.DeleteServerDataBase(serverKey);

            Tuple<PQZStatus, string> tuple = null;

            if(status == PQZStatus.OK)
            {
                tuple = new Tuple<PQZStatus, string>(status, TranslationManager.Instance.TranslateOrSetDefault("Setup_DeleteServerDBSuccess","Server DB was successfully deleted"));
            }
            else
            {
                tuple = new Tuple<PQZStatus, string>(status, status.Description());
            }

            return tuple;
        }

        #region Users

        /// <summary>
        /// Opens the add-user wizard modally. Its view model gets the key, the users-and-groups
        /// service and the aggregator.
        /// </summary>
        private void AddUser(ServerCompositeKey serverKey)
        {
            WizardDialog wizardDialog = new WizardDialog();
            AddUserWizardViewModel wizardViewModel = new AddUserWizardViewModel(serverKey, _userAndGroupsService, _eventAggregator);
            wizardDialog.ViewModel = wizardViewModel;
            wizardDialog.ShowDialog();
        }

        /// <summary>
        /// A null id builds an OK window with no delegate and no data. Otherwise an OK/Cancel
        /// window is built, and it carries the worker overload of DeleteUser along with the key and
        /// the id.
        /// </summary>
        private void DeleteUser(ServerCompositeKey serverKey, Guid? userID)
        {
            string message = string.Empty;
            MessageWindowButtonType buttonType = MessageWindowButtonType.OK;

            MessageWindow window = null;

            if (userID == null)
            {
                message = "No selected user";
                buttonType = MessageWindowButtonType.OK;
                window = new MessageWindow("Delete User", message, buttonType, null, null);
            }
            else
            {
                message = "Are you sure you want to delete the user?";
                buttonType = MessageWindowButtonType.OKCancel;

                // Boxing a Guid? that holds a value stores a plain boxed Guid, which is why the
                // worker can unbox parameters[1] with (Guid).
                object[] parameters = new object[] { serverKey, userID };
                // DeleteUser here resolves to the overload that matches the window's delegate
                // type, not to this method.
                window = new MessageWindow("Delete User", message, buttonType, DeleteUser, parameters);
            }

            window.ShowDialog();
        }

        /// <summary>
        /// Worker that deletes one user. It returns fixed English success or failure text and
        /// refreshes users and groups whatever the outcome.
        /// </summary>
        private Tuple<PQZStatus, string> DeleteUser(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            object[] parameters = data as object[];
            ServerCompositeKey serverKey = (ServerCompositeKey)parameters[0];
            Guid userID = (Guid)parameters[1];

            FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result = _userAndGroupsService.DeleteUser(serverKey, userID);

            Tuple<PQZStatus, string> tuple = null;
            if (result.ResponseStatus == PQZStatus.OK)
            {
                tuple = new Tuple<PQZStatus, string>(result.ResponseStatus, "Operation succeeded.");
            }
            else
            {
                tuple = new Tuple<PQZStatus, string>(result.ResponseStatus, "Operation failed.");
            }

            // The refresh runs after both success and failure, so the list reloads after every
            // attempt.
            _userAndGroupsService.InvokeUsersAndGroupsRefresh(serverKey);

            return tuple;
        }

        /// <summary>
        /// Asks for confirmation of a user update or runs it. A true flag (leaving the page with
        /// unsaved changes) gives an OK/Cancel prompt shown with ShowDialog. A false flag gives an
        /// OK window opened through ShowWindowAndRunOperation. Both paths pass the same
        /// three-element array to UpdateUserHandler.
        /// </summary>
        private void UpdateUser(ServerCompositeKey serverKey, Guid userID, ConfigurationParameterAndValueContainer userConfigs, bool isUserLeavePageWithoutSavingChanges)
        {
            string message = string.Empty;
            MessageWindowButtonType buttonType = MessageWindowButtonType.OK;

            MessageWindow window = null;

            if (isUserLeavePageWithoutSavingChanges)
            {
                message = "Configurations of the user were changed. Do you want to save changes?";
                buttonType = MessageWindowButtonType.OKCancel;
            }
            else
            {
                message = "Update user configurations";
                buttonType = MessageWindowButtonType.OK;
            }

            // Index 0 holds the key, index 1 the user id and index 2 the configuration container,
            // the order UpdateUserHandler unpacks.
            object[] parameters = new object[] { serverKey, userID, userConfigs };
            window = new MessageWindow("Update User", message, buttonType, UpdateUserHandler, parameters);

            if (isUserLeavePageWithoutSavingChanges)
            {
                window.ShowDialog();
            }
            else
            {
                window.ShowWindowAndRunOperation();
            }
        }

        /// <summary>
        /// Worker for the user update. On failure it returns the status's Description() rather than
        /// the fixed failure text used by the other workers. It refreshes users and groups in every
        /// case.
        /// </summary>
        private Tuple<PQZStatus, string> UpdateUserHandler(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            object[] parameters = data as object[];
            ServerCompositeKey serverKey = (ServerCompositeKey)parameters[0];
            Guid userID = (Guid)parameters[1];
            // The `as` cast yields null if the third element is not a container, and that value is
            // passed to the service as is.
            ConfigurationParameterAndValueContainer userConfigurations = parameters[2] as ConfigurationParameterAndValueContainer;

            FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result = _userAndGroupsService.UpdateUser(serverKey, userID, userConfigurations);

            Tuple<PQZStatus, string> tuple = null;
            if (result.ResponseStatus == PQZStatus.OK)
            {
                tuple = new Tuple<PQZStatus, string>(result.ResponseStatus, "Operation succeeded.");
            }
            else
            {
                tuple = new Tuple<PQZStatus, string>(result.ResponseStatus, result.ResponseStatus.Description());
            }

            _userAndGroupsService.InvokeUsersAndGroupsRefresh(serverKey);

            return tuple;
        }

        #endregion

        #region Components

        /// <summary>
        /// Same confirm-or-run pattern as UpdateUser, for server configurations. It passes a
        /// two-element array with the key and the container to UpdateServerHandler.
        /// </summary>
        private void UpdateServer(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer serverConfigs, bool isServerLeavePageWithoutSavingChanges)
        {
            string message = string.Empty;
            MessageWindowButtonType buttonType = MessageWindowButtonType.OK;

            MessageWindow window = null;

            if (isServerLeavePageWithoutSavingChanges)
            {
                message = "Configurations of the server were changed. Do you want to save changes?";
                buttonType = MessageWindowButtonType.OKCancel;
            }
            else
            {
                message = "Update server configurations";
                buttonType = MessageWindowButtonType.OK;
            }

            object[] parameters = new object[] { serverKey, serverConfigs };
            window = new MessageWindow("Update Server", message, buttonType, UpdateServerHandler, parameters);

            if (isServerLeavePageWithoutSavingChanges)
            {
                window.ShowDialog();
            }
            else
            {
                window.ShowWindowAndRunOperation();
            }
        }

        /// <summary>
        /// Worker that saves server configurations through the configuration service, which returns
        /// a bare PQZStatus rather than a result pair.
        /// </summary>
        private Tuple<PQZStatus, string> UpdateServerHandler(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            object[] parameters = data as object[];
            ServerCompositeKey serverKey = (ServerCompositeKey)parameters[0];
            ConfigurationParameterAndValueContainer serverConfigurations = parameters[1] as ConfigurationParameterAndValueContainer;

            PQZStatus result = _configurationService.UpdateServerConfigurations(serverKey, serverConfigurations);

            Tuple<PQZStatus, string> tuple = null;
            if (result == PQZStatus.OK)
            {
                tuple = new Tuple<PQZStatus, string>(result, "Operation succeeded.");
            }
            else
            {
                tuple = new Tuple<PQZStatus, string>(result, "Operation failed.");
            }

            // The refresh goes through the users-and-groups service, the same call the user and
            // group workers make.
            _userAndGroupsService.InvokeUsersAndGroupsRefresh(serverKey);

            return tuple;
        }

        #endregion

        #region Groups

        /// <summary>
        /// Same confirm-or-run pattern as UpdateUser, for groups. The parameter named userID
        /// carries the group id into UpdateGroupHandler, which reads it as groupID.
        /// </summary>
        private void UpdateGroup(ServerCompositeKey serverKey, Guid userID, ConfigurationParameterAndValueContainer userConfigs, bool isUserLeavePageWithoutSavingChanges)
        {
            string message = string.Empty;
            MessageWindowButtonType buttonType = MessageWindowButtonType.OK;

            MessageWindow window = null;

            if (isUserLeavePageWithoutSavingChanges)
            {
                message = "Configurations of the group were changed. Do you want to save changes?";
                buttonType = MessageWindowButtonType.OKCancel;
            }
            else
            {
                message = "Update group configurations";
                buttonType = MessageWindowButtonType.OK;
            }

            object[] parameters = new object[] { serverKey, userID, userConfigs };
            window = new MessageWindow("Update Group", message, buttonType, UpdateGroupHandler, parameters);

            if (isUserLeavePageWithoutSavingChanges)
            {
                window.ShowDialog();
            }
            else
            {
                window.ShowWindowAndRunOperation();
            }
        }

        /// <summary>
        /// Worker for the group update. It unpacks the key, the group id and the container by
        /// position and returns fixed English result text.
        /// </summary>
        private Tuple<PQZStatus, string> UpdateGroupHandler(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            object[] parameters = data as object[];
            ServerCompositeKey serverKey = (ServerCompositeKey)parameters[0];
            Guid groupID = (Guid)parameters[1];
            ConfigurationParameterAndValueContainer groupConfigurations = parameters[2] as ConfigurationParameterAndValueContainer;

            FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result = _userAndGroupsService.UpdateGroup(serverKey, groupID, groupConfigurations);

            Tuple<PQZStatus, string> tuple = null;
            if (result.ResponseStatus == PQZStatus.OK)
            {
                tuple = new Tuple<PQZStatus, string>(result.ResponseStatus, "Operation succeeded.");
            }
            else
            {
                tuple = new Tuple<PQZStatus, string>(result.ResponseStatus, "Operation failed.");
            }

            _userAndGroupsService.InvokeUsersAndGroupsRefresh(serverKey);

            return tuple;
        }

        /// <summary>
        /// Opens the add-group wizard modally. Its view model gets the key, the users-and-groups
        /// service and the aggregator.
        /// </summary>
        private void AddGroup(ServerCompositeKey serverKey)
        {
            WizardDialog wizardDialog = new WizardDialog();
            AddGroupWizardViewModel wizardViewModel = new AddGroupWizardViewModel(serverKey, _userAndGroupsService, _eventAggregator);
            wizardDialog.ViewModel = wizardViewModel;
            wizardDialog.ShowDialog();
        }

        /// <summary>
        /// Mirrors DeleteUser: a null id shows an OK notice with no operation. Otherwise an
        /// OK/Cancel window carries the worker overload of DeleteGroup with the key and the id.
        /// </summary>
        private void DeleteGroup(ServerCompositeKey serverKey, Guid? groupID)
        {
            string message = string.Empty;
            MessageWindowButtonType buttonType = MessageWindowButtonType.OK;

            MessageWindow window = null;

            if (groupID == null)
            {
                message = "No selected group";
                buttonType = MessageWindowButtonType.OK;
                window = new MessageWindow("Delete Group", message, buttonType, null, null);
            }
            else
            {
                message = "Are you sure you want to delete the group?";
                buttonType = MessageWindowButtonType.OKCancel;

                // The boxed Guid? becomes a boxed Guid, so the (Guid) unbox in the worker
                // succeeds.
                object[] parameters = new object[] { serverKey, groupID };
                window = new MessageWindow("Delete Group", message, buttonType, DeleteGroup, parameters);
            }

            window.ShowDialog();
        }

        /// <summary>
        /// Worker that deletes one group and refreshes users and groups whatever the outcome.
        /// </summary>
        private Tuple<PQZStatus, string> DeleteGroup(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            object[] parameters = data as object[];
            ServerCompositeKey serverKey = (ServerCompositeKey)parameters[0];
            Guid groupID = (Guid)parameters[1];

            FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> result = _userAndGroupsService.DeleteGroup(serverKey, groupID);

            Tuple<PQZStatus, string> tuple = null;
            if (result.ResponseStatus == PQZStatus.OK)
            {
                tuple = new Tuple<PQZStatus, string>(result.ResponseStatus, "Operation succeeded.");
            }
            else
            {
                tuple = new Tuple<PQZStatus, string>(result.ResponseStatus, "Operation failed.");
            }

            _userAndGroupsService.InvokeUsersAndGroupsRefresh(serverKey);

            return tuple;
        }

        #endregion

        /// <summary>
        /// Opens the permission-exceptions picker, seeded with the current selection. It returns
        /// the picked ids only when ShowDialog returns true; false or null give null rather than an
        /// empty sequence.
        /// </summary>
        private IEnumerable<Guid> SelectExceptionComponents(ServerCompositeKey serverKey, IEnumerable<Guid> selectedComponents)
        {
            IEnumerable<Guid> result = null;

            PermissionExceptionsSelectComponentsView dialog = new PermissionExceptionsSelectComponentsView();
            PermissionExceptionsSelectComponentsViewModel viewModel = new PermissionExceptionsSelectComponentsViewModel(serverKey, selectedComponents, _eventAggregator, _dataService, _logger, this);
            dialog.DataContext = viewModel;
            bool? dialogResult  = dialog.ShowDialog();

            if(dialogResult != null && dialogResult.Value)
            {
                // The selection is read before CleanUp runs, because CleanUp is called on the view
                // model next.
                result = viewModel.GetSelectedComponentsIds();
            }

            // CleanUp runs whichever way the dialog closed.
            viewModel.CleanUp();
            return result;
        }

        /// <summary>
        /// Loads event definitions from an XML file chosen by the user. No file chosen means false
        /// and no window. Otherwise the operation runs through ShowWindowAndRunOperation, and the
        /// method reports whether the window's Result is OK.
        /// </summary>
        private bool SetNewEventsDefinitions(ServerCompositeKey key)
        {
            string file = SelectFile(new List<string> { "xml" });

            if (!string.IsNullOrEmpty(file))
            {
                var buttonType = MessageWindowButtonType.OKCancel;
                var title = TranslationManager.Instance.TranslateOrSetDefault("Setup_LoadNewEventConfigurationsFromFile", "Load new event configuration from file");
                // The title and the message use the same translation key and default text.
                var message = TranslationManager.Instance.TranslateOrSetDefault("Setup_LoadNewEventConfigurationsFromFile", "Load new event configuration from file");
                // The worker receives the key at index 0 and the chosen path at index 1.
                var window = new MessageWindow(title, message, buttonType, UpdateEventConfiguration, new object[] { key, file });
                window.ShowWindowAndRunOperation();
                return window.Result == PQZStatus.OK;
            }

            return false;
        }

        /// <summary>
        /// Worker that reads the whole file and sends its text, with only the file name, to the
        /// configuration service. An empty file gives Exception with a translated "File is empty"
        /// text. Any exception, such as a missing or unreadable file, gives Exception with the
        /// exception's message.
        /// </summary>
        private Tuple<PQZStatus, string> UpdateEventConfiguration(object data, CancellationToken cancelToken, Action<String, double> updateMessage)
        {
            object[] parameters = data as object[];
            ServerCompositeKey key = (ServerCompositeKey)parameters[0];
            string filePath = parameters[1] as string;

            PQZStatus status;
            string message;

            try
            {
                string xml = File.ReadAllText(filePath);

                if (string.IsNullOrEmpty(xml))
                {
                    status = PQZStatus.Exception;
                    message = TranslationManager.Instance.TranslateOrSetDefault("SetupModule_UpdateEventsDefinitions_FileIsEmpty", "File is empty");
                }

                else
                {
                    // Only the name is sent: a path like D:\cfg\events.xml is sent as
                    // "events.xml".
                    string fileName = Path.GetFileName(filePath);

                    status = _configurationService.UpdateEventConfiguration(key, xml, fileName);

                    // The service status is turned into translated text with the shared status
                    // parser.
                    message = IfrastructuresUtils.ParseAndTranslatePQZStatus(status);
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
                status = PQZStatus.Exception;
            }

            return new Tuple<PQZStatus, string>(status, message);
        }

        /// <summary>
        /// Shows the database URL dialog for the given type and server. The view model's
        /// SelectedValue is returned whichever way the dialog closed.
        /// </summary>
        public string ChooseDBURL(DataBaseType type, ServerCompositeKey key)
        {
            ChooseDBURLDialog window = new ChooseDBURLDialog();
            ChooseDBURLDialogViewModel viewModel = new ChooseDBURLDialogViewModel(_dataService, _logger, key, type);

            window.DataContext = viewModel;

            window.ShowDialog();
            
            return viewModel.SelectedValue;
        }

        /// <summary>
        /// Takes the parent server key, a user name, a password and a URL, and returns the status
        /// reported by the confirmation window.
        /// </summary>
        public Func<ServerCompositeKey, string, string, string, PQZStatus> AddServerCommandCommand { get; private set; }

        /// <summary>
        /// Asks for confirmation to add a secondary server and returns window.Result after the
        /// modal window closes.
        /// </summary>
        private PQZStatus AddRemoteServer(ServerCompositeKey parentKey, string username, string password, string url)
        {
            MessageWindowButtonType buttonType = MessageWindowButtonType.OKCancel;
            var title = TranslationManager.Instance.TranslateOrSetDefault("Inf_AddRemoteServer_Title_AddSecondaryServer", "Add secondary server");
            var message = TranslationManager.Instance.TranslateOrSetDefault("Inf_AddRemoteServer_ApprovalMsg", "Are you sure you want to add secondary server?");
            var window = new MessageWindow(title, message, buttonType, AddSecondaryServer, new object[] { parentKey, username, password, url });
            window.ShowDialog();

            return window.Result;
        }

        /// <summary>
        /// Worker that builds settings for the new server from the URL, the credentials and the
        /// parent key, with a null first argument and state DISCONNECTED, then asks the data
        /// service to add it.
        /// </summary>
        private Tuple<PQZStatus, string> AddSecondaryServer(object data, CancellationToken cancelToken, Action<String, double> updateMessage)
        {
            object[] parameters = data as object[];
            ServerCompositeKey key = (ServerCompositeKey)parameters[0];
            string username = parameters[1] as string;
            string password = parameters[2] as string;
            string url = parameters[3] as string;

            ServerSettings settings = new ServerSettings(null, url, new Credentials(username, password), key, ConnectionState.DISCONNECTED);

            var task = _dataService.AddRemoteServer(settings);
            // Reading task.Result blocks until the add finishes. If the task faults, Result throws
            // an AggregateException, which this method does not catch.
            string message = IfrastructuresUtils.ParseAndTranslatePQZStatus(task.Result.ResponseStatus);
            return new Tuple<PQZStatus, string>(task.Result.ResponseStatus, message);
        }

        /// <summary>
        /// Shows the message in an OK window with an empty title; the status argument does not
        /// affect the window.
        /// </summary>
        public void ShowMessage(string message, PQZStatus status)
        {
            MessageWindow window = new MessageWindow(String.Empty, message, MessageWindowButtonType.OK);
            window.ShowDialog();
        }

        /// <summary>
        /// Asks whether to unlink the server and passes a lambda worker that calls DeleteServer
        /// with the captured key and true. The worker's returned text is the OK description on
        /// success, the failing status's description otherwise, or the exception message.
        /// </summary>
        public void DeleteServerCommand(ServerCompositeKey ServerKey)
        {
            string message = TranslationManager.Instance.TranslateOrSetDefault("Setup_Msg_UnlinkServerQuestion", "Do you want to unlink server?");
            MessageWindow window = new MessageWindow(string.Empty, message, MessageWindowButtonType.OKCancel,
                new Func<object, CancellationToken, Action<string, double>, Tuple<PQZStatus, string>>(
                                            (o, c, clb) =>
                                            {
                                                var result = PQZStatus.OK.Description();
                                                PQZStatus status = PQZStatus.OK;
                                                try
                                                {
                                                    status = _dataService.DeleteServer(ServerKey, true);
                                                    // The Exception and ServerUnavailable labels fall
                                                    // into default, so every non-OK status takes the
                                                    // same branch.
                                                    switch (status)
                                                    {
                                                        case PQZStatus.OK:
                                                            message = TranslationManager.Instance.TranslateOrSetDefault("Setup_Msg_ServerUnlinkedSuccessfully", "Server unlinked successfully");
                                                            break;
                                                        case PQZStatus.Exception:
                                                        case PQZStatus.ServerUnavailable:
                                                        default:
                                                            message = TranslationManager.Instance.TranslateOrSetDefault("Setup_Msg_FailedToUnlinkServer", "Failed to unlink server");
                                                            result = status.Description();
                                                            break;
                                                    }

                                                }
                                                catch (Exception ex)
                                                {
                                                    UILoggerUtils.LogException(ex, false);
                                                    result = ex.Message;
                                                    status = PQZStatus.Exception;
                                                }

                                                return new Tuple<PQZStatus, string>(status, result);
                                            }), null);
            window.ShowDialog();
        }

        /// <summary>
        /// Asks whether to save a component's configurations as defaults. The worker lambda first
        /// runs the caller's save action and then asks the configuration service to mark them as
        /// defaults. If save throws, the service is not called, and the exception is logged and
        /// returned with Exception status.
        /// </summary>
        public void SaveAsDefaultCommand(ServerCompositeKey serverKey, Guid componentId, Action save)
        {
            string message = TranslationManager.Instance.TranslateOrSetDefault("Setup_Msg_SaveComponentAsDefault", "Are you sure you want save component configurations as default ones?");
            MessageWindow window = new MessageWindow(string.Empty, message, MessageWindowButtonType.OKCancel,
                new Func<object, CancellationToken, Action<string, double>, Tuple<PQZStatus, string>>(
                                            (o, c, clb) =>
                                            {
                                                var result = string.Empty;
                                                PQZStatus status = PQZStatus.OK;
                                                try
                                                {
                                                    // The caller's save runs before the service call, in
                                                    // this order.
                                                    save.Invoke();
                                                    status = _configurationService.SaveConfigurationsOfComponentAsDefault(serverKey, componentId);
                                                    switch (status)
                                                    {
                                                        case PQZStatus.OK:
                                                            message = TranslationManager.Instance.TranslateOrSetDefault("Setup_Msg_ComponentConfigurationsIsSavedAsDefault", "Component configurations is saved as default successfully");
                                                            break;
                                                        case PQZStatus.Exception:
                                                        case PQZStatus.ServerUnavailable:
                                                        default:
                                                            message = status.Description();
                                                            break;
                                                    }

                                                }
                                                catch (Exception ex)
                                                {
                                                    UILoggerUtils.LogException(ex, false);
                                                    result = ex.Message;
                                                    status = PQZStatus.Exception;
                                                }

                                                return new Tuple<PQZStatus, string>(status, result);
                                            }), null);
            window.ShowDialog();
        }

        /// <summary>
        /// Opens the color picker seeded with the incoming color. SelectedValue is read with `as
        /// Color?`, so any value that is not a Color gives null.
        /// </summary>
        private Color? GetColorCommandHandler(Color? color)
        {
            
            ColorPickerView view = new ColorPickerView();
            ColorPickerViewModel colorPickerDialogViewModel = new ColorPickerViewModel(color);

            view.DataContext = colorPickerDialogViewModel;

            bool? result = view.ShowDialog();

            return colorPickerDialogViewModel.SelectedValue as Color?;
        }

        #endregion
    }
}

/*
 * Backs a dialog that adds a custom event to a server. The user picks a log source by name, an
 * event name, a time and free-text details. On construction it copies the source names and ids,
 * which are paired by index. It also starts a background load of the server's stored event-name
 * list and sends each change to bound state through the dispatcher it captured. SaveCommand builds
 * event XML from the chosen values, sends it as an insert-event operation and, on success, adds a
 * new name to the server's list before raising RequestClose. VisualState and NotificationMessage
 * report progress and errors for both the load and the save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using DevExpress.Data.Extensions;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZxml;
using FENROBEX.Translator;
using TelroLor;
using System.Threading.Tasks;
using System.Windows.Threading;
using FENROBEX.CommonUI.Utils;
using Component = FENROBEX.Client.Infrastructers.Data.Component;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    /// <summary>
    /// Implements IDataErrorInfo so bindings can flag an empty event name; CanClose returns true,
    /// so cancelling is never blocked.
    /// </summary>
    public class CreateNewEventDialogViewModel : VisualStateViewModel, ICloseViewModel, IDataErrorInfo
    {
        private string _title;
        /// <summary>
        /// Display names of log sources; index i here matches index i in _sourceIds, which Save
        /// relies on to turn the selected name into an id.
        /// </summary>
        private List<string> _source;
        /// <summary>
        /// Log Source Ids
        /// </summary>
        private List<Guid> _sourceIds;
        private FENROBEXValue<PQZDateTime> _time;
        private ObservableCollection<string> _optionalNames;
        private string _selectedSourceName;
        private string _selectedName;
        private string _details;
        private ServerCompositeKey _serverKey;
        /// <summary>
        /// Dispatcher of the thread that built the view model; the background load uses it to touch
        /// bound state and the observable name list.
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// Set from outside through TimeIsNotValid; it feeds IsValid but Save does not check it.
        /// </summary>
        private bool _timeIsNotValid;

        public event EventHandler RequestClose;

        public CreateNewEventDialogViewModel(ServerCompositeKey serverKey,
            List<string> sourceNames, List<Guid> sourceIds, IConfigurationService service, IDataService ds)
        {
            // Captured before Task.Run starts, so it refers to the constructing thread rather than
            // a pool thread.
            this._dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            // Copies are taken so that later changes to the caller's lists cannot shift the
            // name/id pairing.
            this._source = new List<string>(sourceNames);
            this.Time = new FENROBEXValue<PQZDateTime>(PQZDateTime.UtcNowTelroLor);

            this._title = "Create custom event";

            this._details = "";
            this._sourceIds = new List<Guid>(sourceIds);

            this.SelectedName = "";
            // Selects the first source by default; an empty sourceNames list makes the indexer
            // throw here.
            this._selectedSourceName = sourceNames[0];
            sourceNames.TryGetValue(0, out _selectedSourceName);
            this.RaisePropertyChanged(nameof(SelectedSourceName));
            this._serverKey = serverKey;
            this._optionalNames = new ObservableCollection<string>();

            this._timeIsNotValid = false;

            // The dialog starts in the Failed state until the background load below switches it to
            // Working and then to Standby or Failed.
            NotificationMessage = "Fail";
            VisualState = WizardVisualState.Failed;

            CancelCloseCommand = new DelegateCommand(() =>
            {
                this.Cancel();
            }, () => { return this.CanClose; });
            // Save marks the dialog Working, resolves the source id, sends the event, then updates
            // the shared name list and closes only if every step succeeds.
            SaveCommand = new DelegateCommand(async () =>
                {
                    try
                    {
                        this.VisualState = WizardVisualState.Working;
                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                        Server server = service.GetServer(this._serverKey);
                        Guid logSourceId;
                        // The selected name's position in _source picks the matching id from
                        // _sourceIds; for example, selecting the second name (index 1) yields the
                        // second id.
                        _sourceIds.TryGetValue(_source.IndexOf(this.SelectedSourceName), out logSourceId);
                        // Only a logged-in server is sent the event; otherwise the dialog reports
                        // NoConnection and stays open.
                        if (server != null && server.ConnectionState == Infrastructers.Enums.ConnectionState.LoggedIn)
                        {
                            // Name and details are joined with a percent sign into the event's
                            // single description string, so name Pump and details Restarted give
                            // Pump%Restarted.
                            string description = this.SelectedName + "%" + this.Details; // Name %Details
                            ConfigurationParameterAndValueContainer setEventContainer = new ConfigurationParameterAndValueContainer();
                            // The event is written with class AcquisitionStateChanged, the
                            // resolved source id and the chosen time.
                            string eventXml = PQZxmlWriter.WriteEvent(new SystemEvent(logSourceId, EventClass.AcquisitionStateChanged,
                                this.Time.Value, new List<string> { description }), true);
                            setEventContainer.AddParamWithValue(StandardConfigurationEnum.EVENT_XML, eventXml);
                            PQZStatus _statusCode = PQZStatus.NotOk;
                            Component component;
                            ds.TryGetComponent(logSourceId, out component);
                            // When the data service has no component for the source id, the
                            // operation goes to the server as a whole; otherwise it is addressed
                            // to that component.
                            if (component == null)
                                _statusCode = (await service.SendOperation(this._serverKey, OperationType.INSERT_EVENT, setEventContainer)).Item1;
                            else
                                _statusCode = await service.SendOperationAsync(this._serverKey, logSourceId, setEventContainer, OperationType.INSERT_EVENT);

                            // NotSupportedOperation gets its own message pointing to the server
                            // version; any other non-OK status shows its description. Both paths
                            // return and leave the dialog open.
                            if (_statusCode == PQZStatus.NotSupportedOperation)
                            {
                                this.VisualState = WizardVisualState.Failed;
                                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_AddCustomEvent_MinServerVersion", "Failed to save the event, please check server version.");
                                return;
                            }
                            else if (_statusCode != PQZStatus.OK)
                            {
                                this.VisualState = WizardVisualState.Failed;
                                this.NotificationMessage = _statusCode.Description();
                                return;
                            }
                            // Only a name not already in the loaded list is written back: the list
                            // goes out under EventsList with the new name appended, so the server
                            // keeps it for later dialogs.
                            if (!_optionalNames.Contains(this.SelectedName))
                            {
                                ConfigurationParameterAndValueContainer container1 = new ConfigurationParameterAndValueContainer();
                                ListValuesContainer<string> values = new ListValuesContainer<string>(this._optionalNames);
                                container1.AddParamWithValue(StandardConfigurationEnum.EventsList, values);
                                values.Add(this.SelectedName);
                                await service.SetInstantConfigurations(this._serverKey, container1);
                            }
                            // Finished with an empty message, followed by RequestClose, lets the
                            // view close the dialog.
                            this.VisualState = WizardVisualState.Finished;
                            this.NotificationMessage = "";

                            this.RequestClose?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            this.VisualState = WizardVisualState.Failed;
                            this.NotificationMessage = PQZStatus.NoConnection.Description();
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception is logged and the dialog is set to Failed with its message.
                        UILoggerUtils.LogException(ex);
                        this.VisualState = WizardVisualState.Failed;
                        this.NotificationMessage = ex.Message;
                    }
                },
                this.CanSave);

            // Loads event names off the UI thread. The list is sorted first and then added one
            // item at a time through the dispatcher, because _optionalNames is bound to the view.
            Task.Run(async () =>
            {
              try
              {
                _dispatcher.Invoke(() =>
                { this.VisualState = WizardVisualState.Working; this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Save file"); });
                // Requests the single EventsList setting, typed as VSTRING.
                var serverResp = await service.GetInstantConfigurations(this._serverKey, new List<ConfigurationParameterBase>()
                                {
                                    new StandardConfiguration(StandardConfigurationEnum.EventsList, FENROBEXType.VSTRING),
                                });
                if (serverResp.ResponseStatus == PQZStatus.OK)
                {
                    ListValuesContainer<string> names;
                    // If EventsList is absent from the response, the list stays empty and
                    // SelectedName keeps its empty value, but the state still moves to Standby.
                    if (serverResp.Response.TryGetConfigurationValue(StandardConfigurationEnum.EventsList, out names))
                    {
                        List<string> temp = names.ToList();
                        temp.Sort();
                        foreach (var item in temp)
                        {
                            _dispatcher.Invoke(new Action(() =>
                               {
                                   this._optionalNames.Add(item);
                               }));
                        }
                        // Preselects the alphabetically first name; for example, names C, A, B
                        // load as A, B, C and A is chosen.
                        if (this._optionalNames.Count > 0)
                        {
                            this.SelectedName = (string)this._optionalNames[0];
                        }
                    }
                    _dispatcher.Invoke(() =>
                    { this.VisualState = WizardVisualState.Standby; this.NotificationMessage = ""; });
                }
                else
                {
                    // A non-OK response leaves the name list empty and shows the status
                    // description in the Failed state.
                    _dispatcher.Invoke(new Action(() =>
                    {
                        this.VisualState = WizardVisualState.Failed;
                        this.NotificationMessage = serverResp.ResponseStatus.Description();
                    }));
                }
              }
              catch (Exception ex)
              {
                // Any exception from the load is logged and shown as the Failed message through
                // the dispatcher.
                UILoggerUtils.LogException(ex);
                _dispatcher.Invoke(new Action(() =>
                {
                    this.VisualState = WizardVisualState.Failed;
                    this.NotificationMessage = ex.Message;
                }));
              }
            });
        }
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        /// <summary>
        /// The setter also raises IsValid, because IsValid reads the length of this value.
        /// </summary>
        public string SelectedName
        {
            get
            {
                return _selectedName;
            }
            set
            {
                this._selectedName = value;
                this.RaisePropertyChanged(new[] { nameof(SelectedName), nameof(IsValid) });
            }
        }
        public bool IsValid
        {
            // A null name would throw on Length; the constructor starts it as an empty string.
            get { return this.SelectedName.Length > 0 && !this.TimeIsNotValid; }
        }

        /// <summary>
        /// Save maps this value back to an id through its position in Source.
        /// </summary>
        public string SelectedSourceName
        {
            get
            {
                return _selectedSourceName;
            }
            set
            {
                this._selectedSourceName = value;
                this.RaisePropertyChanged(nameof(SelectedSourceName));
            }
        }
        public string Details
        {
            get { return _details; }
            set { _details = value; }
        }
        public List<string> Source
        {
            get { return _source; }
            set { _source = value; }
        }
        public FENROBEXValue<PQZDateTime> Time
        {
            get
            {
                return _time;
            }
            set
            {
                this._time = value;
                // TimeIsNotValid and IsValid are raised along with Time, although the setter does
                // not change the flag itself.
                this.RaisePropertyChanged(new[] { nameof(Time), nameof(TimeIsNotValid), nameof(IsValid) });
            }
        }
        public bool TimeIsNotValid
        {
            get { return this._timeIsNotValid; }
            // Changing the flag makes bindings re-evaluate IsValid.
            set
            {
                this._timeIsNotValid = value;
                this.RaisePropertyChanged(new[] { nameof(TimeIsNotValid), nameof(IsValid) });
            }
        }
        /// <summary>
        /// Exposes the event-name list loaded from the server; replacing it through the setter
        /// raises no change notification.
        /// </summary>
        public ObservableCollection<string> Name
        {
            get { return _optionalNames; }
            set { _optionalNames = value; }
        }

        public DelegateCommand CancelCloseCommand
        {
            get;
            set;
        }
        public DelegateCommand SaveCommand
        {
            get;
            set;
        }
        private bool CanSave()
        {
            // Save is disabled only while Working, which includes the initial load started by the
            // constructor.
            return !(this.VisualState == WizardVisualState.Working);
        }
        #region ICloseViewModel Implementation...
        public bool CanClose { get { return true; } }
        /// <summary>
        /// Cancel
        /// </summary>
        public void Cancel()
        {
            // Cancel raises the same RequestClose event as a successful save, so the view treats
            // both as a close request.
            this.RequestClose?.Invoke(this, EventArgs.Empty);
        }
        #region IDataErrorInfo Implementation...
        /// <summary>
        /// Only SelectedName is validated; every other property name returns null, which means no
        /// error.
        /// </summary>
        public string this[string name]
        {
            get
            {
                string result = null;
                if (name == nameof(SelectedName))
                {
                    if (this.SelectedName.Length == 0)
                    {
                        result = TranslationManager.Instance.TranslateOrSetDefault("Investigation_RenameView_Msg_NameCannotbeEmpty", "Name can not be empty");
                    }
                }
                return result;
            }
        }

        public string Error
        {
            // No object-level error is reported; validation happens per property through the
            // indexer.
            get { return ""; }
        }
        #endregion //IDataErrorInfo Implementation...
        #endregion //ICloseViewModel Implementation...
    }
}

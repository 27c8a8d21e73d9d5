/*
 * Deletes stored data within a time range from a set of components on one server. The constructor
 * resolves services through the service locator, defaults the range to the last day in local time
 * and builds one status row per component. The OK command sends one delete operation per component
 * in turn on a background task, pushing each status back to the UI thread through the dispatcher
 * captured at construction. It then switches to Completed, after which OK closes the dialog.
 * Changing either date re-validates the range and the OK command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Component;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    /// <summary>
    /// Delete data view model.
    /// </summary>
    public class DeleteDataFromDBDialogViewModel : VisualStateViewModel, ICloseViewModel
    {
        /// <summary>
        /// Identifies the server whose components receive the delete operation.
        /// </summary>
        private ServerCompositeKey _serverKey;

        /// <summary>
        /// Ids of the components from which the data is deleted.
        /// </summary>
        private IEnumerable<Guid> _componentIDs;

        /// <summary>
        /// Data service.
        /// </summary>
        private IDataService _dataService;

        /// <summary>
        /// Start date for the delete.
        /// </summary>
        private DateTime _start;

        /// <summary>
        /// End date for the delete.
        /// </summary>
        private DateTime _end;

        /// <summary>
        /// Configuration service
        /// </summary>
        private IConfigurationService _confService;

        /// <summary>
        /// List of componentes from which we need to delete the data.
        /// </summary>
        private Dictionary<string, ProcessedItemViewModel> _itemsMap;
        /// <summary>
        /// Dispacher for UI thread
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispacher;


        /// <summary>
        /// Constructor
        /// </summary>
        public DeleteDataFromDBDialogViewModel(ServerCompositeKey serverKey, IEnumerable<Guid> componentID)
        {
            try
            {
                _serverKey = serverKey;
                _componentIDs = componentID;
                // Captures the dispatcher of the constructing thread; status updates from the
                // background loop are invoked on it.
                _dispacher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                this.OKButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("System_DeleteFromDBInTimeRangeButton", "Delete");

                var locator = ServiceLocator.Current;
                _confService = locator.GetInstance<IConfigurationService>();
                _dataService = locator.GetInstance<IDataService>();
                // The current UTC time is converted to the configured local offset; the default
                // range is the 24 hours ending now, for example 10:00 yesterday to 10:00 today.
                var e = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(TelroLor.PQZDateTime.UtcNowTelroLor).DateTime;
                _start = e.Subtract(TimeSpan.FromDays(1));
                _end = e;
                this.CancelCommand = new DelegateCommand(this.Cancel, this.CanInvokeCancel);
                this.OkCommand = new DelegateCommand(this.OkCommandHandler, this.CanInvokeOkCommand);
                this.IsDateTimeRangeEditable = true;
                this.ShowMutlipleResult = false;
                _itemsMap = new Dictionary<string, ProcessedItemViewModel>();
                this.ResultItems = new ObservableCollection<ProcessedItemViewModel>();

                // Every id gets a row starting as in progress, keyed by its Guid string; an id not
                // found on the server gets an empty name, and a repeated id adds a second row
                // while the map keeps only the last.
                var server = _dataService.GetServer(_serverKey);
                foreach (var compId in _componentIDs)
                {
                    Component comp;
                    var compName = string.Empty;
                    if (server.TryGetComponent(compId, out comp))
                    {
                        compName = comp.GetVirtualName();
                    }
                    ProcessedItemViewModel item = new ProcessedItemViewModel(compName, compId.ToString(), PQZStatus.OperationInProgress);
                    this.ResultItems.Add(item);
                    _itemsMap[compId.ToString()] = item;
                }
            }
            catch (Exception ex)
            {
                // Constructor failures are only logged, so the dialog still opens with whatever
                // was set before the failure.
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// OK button caption
        /// </summary>
        public string OKButtonCaption { get; set; }

        #region ICloseViewModel

        /// <summary>
        /// Handler for close the dialog.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// True if can close dialog else false.
        /// </summary>
        public bool CanClose
        {
            get
            {
                // The dialog cannot close while a request is in progress.
                return this.VisualState != WizardVisualState.PROCESSING;
            }
        }

        #endregion

        /// <summary>
        /// Command Cancel
        /// </summary>
        public DelegateCommand CancelCommand { get; set; }

        /// <summary>
        /// OK  command.
        /// </summary>
        public DelegateCommand OkCommand { get; set; }

        /// <summary>
        /// Start time to calculate
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return _start;
            }
            set
            {
                _start = value;
                // Each change re-validates at once, so setting the start past the current end
                // shows the interval error until the end is moved.
                this.ValidateDateTimeRange();
            }
        }

        /// <summary>
        /// End time to calculate
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                return _end;
            }
            set
            {
                _end = value;
                this.ValidateDateTimeRange();
            }
        }

        /// <summary>
        /// Is date time range editable.
        /// </summary>
        public bool IsDateTimeRangeEditable { get; set; }

        /// <summary>
        /// Show information for multiple items being procesesd.
        /// </summary>
        public bool ShowMutlipleResult { get; set; }

        /// <summary>
        /// Result for each componentn
        /// </summary>
        public ObservableCollection<ProcessedItemViewModel> ResultItems { get; set; }

        /// <summary>
        /// If distance protection events should be removed.
        /// </summary>
        public bool DeleteSystemEvents { get; set; }

        /// <summary>
        /// Cancel delete calculations.
        /// </summary>
        public void Cancel()
        {
            if (this.CanClose)
            {
                // Closing is refused while processing.
                this.Close();
            }
        }

        /// <summary>
        /// Close the dialog.
        /// </summary>
        private void Close()
        {
            if (this.RequestClose != null)
            {
                this.RequestClose.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Can invoke CancelCommand
        /// </summary>
        /// <returns>Boolean true if can invoke the command fals otherwise</returns>
        private bool CanInvokeCancel()
        {
            // Cancel is also disabled once completed, because OK then acts as Close.
            return this.CanClose && this.VisualState != WizardVisualState.Completed;
        }

        /// <summary>
        /// Execute OK command
        /// </summary>
        private void OkCommandHandler()
        {
            // OK does nothing while processing, closes after completion, and otherwise sends the
            // request.
            switch (this.VisualState)
            {
                case WizardVisualState.PROCESSING:
                    return;

                case WizardVisualState.Completed:
                    this.Close();
                    return;

                default:
                    this.SendRequest();
                    return;
            }
        }

        /// <summary>
        /// FValidate date intervals.
        /// </summary>
        private bool IsDateTimeRangeValid()
        {
            // Strictly earlier: equal start and end times count as invalid.
            return this.StartTime < this.EndTime;
        }

        /// <summary>
        /// Send the request to server.
        /// </summary>
        private async void SendRequest()
        {
            if (this.IsDateTimeRangeValid())
            {
                try
                {
                    this.VisualState = WizardVisualState.PROCESSING;
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                        "Common_Msg_Sending_Request_To_Server",
                        "Sending request to server...");

                    // The local times entered by the user are converted back to UTC before they
                    // are sent.
                    var lStart = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new TelroLor.PQZDateTime(this.StartTime));
                    var lEnd = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new TelroLor.PQZDateTime(this.EndTime));

                    // PROCESSING is already set, so both commands become disabled for the duration
                    // of the request.
                    this.CancelCommand.RaiseCanExecuteChanged();
                    this.OkCommand.RaiseCanExecuteChanged();

                    // Runs off the UI thread and awaits each component in turn. The overall result
                    // is OK unless an exception is thrown, because per-component statuses only
                    // update their rows.
                    var result = await Task.Run(async () =>
                    {
                        ConfigurationParameterAndValueContainer valueContainer;
                        foreach (var id in _componentIDs)
                        {
                            ProcessedItemViewModel item;

                            // A fresh container is built for each component so parameters never
                            // carry over between requests.
                            valueContainer = new ConfigurationParameterAndValueContainer();
                            valueContainer.AddParamWithValue<TelroLor.PQZDateTime>(StandardConfigurationEnum.START_TIME, lStart);
                            valueContainer.AddParamWithValue<TelroLor.PQZDateTime>(StandardConfigurationEnum.END_TIME, lEnd);
                            valueContainer.AddParamWithValue<bool>(StandardConfigurationEnum.STD_IS_DELETE_SYSTEM_EVENTS, this.DeleteSystemEvents);

                            var res = await this._confService.SendOperationAsync(_serverKey, id, valueContainer, OperationType.DeleteDataFromDBInTimeRange);
                            if (_itemsMap.TryGetValue(id.ToString(), out item))
                            {
                                // The status is written on the UI thread because the bound row is
                                // updated from this background task.
                                this._dispacher.Invoke(() => { return item.Status = res; });
                            }
                        }

                        return PQZStatus.OK;
                    });

                    if (result == PQZStatus.OK)
                    {
                        // On success the range is locked and OK is relabelled Close, so the next
                        // OK press closes the dialog.
                        this.VisualState = WizardVisualState.Completed;
                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                            "System_StartToDeleteData",
                            "Start to delete data.Please view Components tab for the status of deleting data");
                        this.OKButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption",
                            "Close");
                        this.IsDateTimeRangeEditable = false;
                        this.RaisePropertyChanged("OKButtonCaption", "IsDateTimeRangeEditable");
                        this.VisualState = WizardVisualState.Completed;
                    }
                    else
                    {
                        this.VisualState = WizardVisualState.Ready;
                        this.NotificationMessage = result.Description();
                    }

                    // The per-component results are shown after the loop whatever the overall
                    // outcome.
                    this.ShowMutlipleResult = true;
                    this.RaisePropertyChanged("ShowMutlipleResult");

                    this.CancelCommand.RaiseCanExecuteChanged();
                    this.OkCommand.RaiseCanExecuteChanged();
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                    // Returns to Ready so the user can retry after seeing the exception message.
                    this.VisualState = WizardVisualState.Ready;
                    this.NotificationMessage = e.Message;
                    this.CancelCommand.RaiseCanExecuteChanged();
                    this.OkCommand.RaiseCanExecuteChanged();
                }
            }
            else
            {
                // An invalid range shows an error instead of sending anything.
                this.VisualState = WizardVisualState.Error;
                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_RecalculateInvalidDateTimeInterval", "Invalid  time interval");
                this.OkCommand.RaiseCanExecuteChanged();
            }

        }


        /// <summary>
        /// Validates the OK button.
        /// </summary>
        /// <returns>True if valid else false</returns>
        private bool CanInvokeOkCommand()
        {
            // OK is available whenever no request is running and the range is valid, including
            // after completion when it closes the dialog.
            return this.VisualState != WizardVisualState.PROCESSING && this.IsDateTimeRangeValid();
        }

        /// <summary>
        /// Validates the date time ranges
        /// </summary>
        private void ValidateDateTimeRange()
        {
            // A valid range resets the state to Ready, clearing an earlier interval error.
            if (!this.IsDateTimeRangeValid())
            {
                this.VisualState = WizardVisualState.Error;
                this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_RecalculateInvalidDateTimeInterval", "Invalid  time interval");
            }
            else
            {
                this.VisualState = WizardVisualState.Ready;
            }
            this.OkCommand.RaiseCanExecuteChanged();
        }
    }
}

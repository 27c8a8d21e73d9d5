/*
 * Drives a dialog that asks a server to recalculate data for a set of components over a time
 * range. The constructor sets a default range covering the last day in local time, and disables
 * the ignore-fetch option when a selected component is a device or group. OK runs SendRequest,
 * which converts the range to UTC, awaits ISystemService.Recalculate and moves VisualState from
 * ExecutingAction to Information on success or to Error otherwise. In Information, the OK button,
 * recaptioned Close, closes the dialog. Changes to the state, the range or the options raise
 * CanExecuteChanged because together they decide which buttons are enabled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Resources;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using TelroLor;
using System.ComponentModel;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs
{
    public class RecalculateDataDialogViewModel : VisualStateViewModel, ICloseViewModel
    {

        #region Constructors

        public RecalculateDataDialogViewModel(ServerCompositeKey serverKey, IEnumerable<Guid> componentID) : base()
        {
            _serverKey = serverKey;
            _componentIDs = componentID;
            // The caption starts as Recalculate and becomes Close after a successful request.
            this.OKButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("System_RecalculateRecalculatelButton", "Recalculate");
            var serviceLocator = ServiceLocator.Current;
            _systemService = serviceLocator.GetInstance<Services.ISystemService>();
            _dataService = serviceLocator.GetInstance<IDataService>();

			// The current UTC time is converted with the configured offset, so the default range
			// is in local time; at 10:00 local it runs from 10:00 yesterday to 10:00 today.
			DateTime nowMoment = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(PQZDateTime.UtcNowTelroLor).DateTime;
            // Fields are set directly because the StartTime and EndTime setters call
            // OkCommand.RaiseCanExecuteChanged, and OkCommand does not exist yet.
            _start = nowMoment.Subtract(TimeSpan.FromDays(1));
            _end = nowMoment;

            CancelCommand = new DelegateCommand(Cancel, CanInvokeCancel);
            OkCommand = new DelegateCommand(OkCommandHandler, CanInvokeOkCommand);

            IsDateTimeRangeEditable = true;
            ShowMutlipleResult = false;
            // Set only after the commands exist, since this setter raises CanExecuteChanged on
            // OkCommand.
            IsOverall = true;
            ClearAllOldRecords = true;
            ResultItems = new ObservableCollection<ProcessedItemViewModel>();

            // A selected component whose unit type is a device or group sets EnableIgnoreFetch
            // false; components that are not found or have no unit type leave it unchanged. An
            // exception during the lookup is caught and keeps whatever value had been set.
            try
            {
                var server = _dataService.GetServer(serverKey);
                foreach (var componentKey in componentID)
                {
                    if (server.TryGetComponent(componentKey, out var component))
                    {
                        if (component.TryGetUnitType(out ComponentUnitTypeEnum unitType))
                        {
                            switch (unitType)
                            {
                                case ComponentUnitTypeEnum.FENROBEX_Device:
                                case ComponentUnitTypeEnum.FENROBEX_Group:
                                    {
                                        EnableIgnoreFetch = false;
                                        break;
                                    }
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion Constructors

        #region Properties

        public string OKButtonCaption { get; set; }

        #endregion Properties

        #region Interface Implementations

        public event EventHandler RequestClose;

        public bool CanClose
        {
            // Closing is refused while the request is in flight.
            get { return this.VisualState != WizardVisualState.ExecutingAction; }
        }

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand OkCommand { get; set; }

        public DateTime StartTime
        {
            get
            {
                return _start;
            }
            set
            {
                _start = value;
                ValidateDateTimeRange();
            }
        }

        public DateTime EndTime
        {
            get { return _end; }
            set
            {
                _end = value;
                ValidateDateTimeRange();
            }
        }

        /// <summary>
        /// SendRequest raises PropertyChanged itself when it changes this property or
        /// ShowMutlipleResult.
        /// </summary>
        public bool IsDateTimeRangeEditable { get; set; }

        public bool ShowMutlipleResult { get; set; }

        /// <summary>
        /// Passed to Recalculate as is; true by default.
        /// </summary>
        public bool ClearAllOldRecords { get; set; }

        public ObservableCollection<ProcessedItemViewModel> ResultItems { get; set; }

        /// <summary>
        /// Overall takes precedence over the compliance and events choices in DefineRecalcOptions
        /// and in OK's predicate.
        /// </summary>
        public bool IsOverall
        {
            get { return _isOverall; }
            set
            {
                _isOverall = value;
                OkCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsComplianceShouldBeRecalculated
        {
            get { return _isCompliance; }
            set
            {
                _isCompliance = value;
                OkCommand.RaiseCanExecuteChanged();
            }
        }

        public bool AreEventsShouldBeRecalculated
        {
            get { return _areEvents; }
            set
            {
                _areEvents = value;
                OkCommand.RaiseCanExecuteChanged();
            }
        }

        public void Cancel()
        {
            // Ignored while executing, so the dialog cannot be dismissed mid-request.
            if (CanClose)
            {
                Close();
            }
        }

        private void Close()
        {
            if (RequestClose != null)
            {
                RequestClose.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion Interface Implementations


        #region Private Methods

        private bool CanInvokeCancel()
        {
            // Cancel is also disabled after success, leaving the Close-captioned OK button as the
            // way out.
            return CanClose && this.VisualState != WizardVisualState.Information;
        }

        private void OkCommandHandler()
        {
            // One button, three actions: it is ignored while running, closes after success, and
            // otherwise (Clear or Error) sends or resends the request.
            switch (this.VisualState)
            {
                case WizardVisualState.ExecutingAction:
                    return;

                case WizardVisualState.Information:
                    Close();
                    break;

                default:
                    SendRequest();
                    break;
            }
        }

        private bool IsDateTimeRangeValid()
        {
            return this.StartTime < this.EndTime;
        }

        /// <summary>
        /// This is async void, so callers cannot await it. Exceptions inside the try are logged and
        /// not rethrown, and the dialog then moves to Error so that OK and Cancel are enabled again.
        /// </summary>
        private async void SendRequest()
        {
            // The range is checked again here before anything is sent.
            if (IsDateTimeRangeValid())
            {
                try
                {
                    // Entering ExecutingAction before the await and raising both CanExecuteChanged
                    // events disables OK and Cancel and blocks closing until the call returns.
                    VisualState = WizardVisualState.ExecutingAction;

                    // The edited times are local; they are converted to UTC for the server.
                    var pqzStartTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(this.StartTime));
                    var pqzEndTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new PQZDateTime(this.EndTime));

                    this.CancelCommand.RaiseCanExecuteChanged();
                    this.OkCommand.RaiseCanExecuteChanged();
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

                    RecalcOptions recalcOptions = DefineRecalcOptions();
                    FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>> result =
                            await _systemService.Recalculate(_serverKey, _componentIDs, pqzStartTime, pqzEndTime, recalcOptions, ClearAllOldRecords, IgnoreFetchFromDevice);

                    if (result.ResponseStatus == PQZStatus.OK)
                    {
                        this.OKButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                        this.IsDateTimeRangeEditable = false;
                        this.RaisePropertyChanged("OKButtonCaption", "IsDateTimeRangeEditable");
                        this.NotificationMessage = EnumHelper.Description(PQZStatus.OK);
                        VisualState = WizardVisualState.Information;

                        if (result.Response != null)
                        {
                            // Zero or one component status gets the plain started message; two or
                            // more are listed per component when the server can be found.
                            if (result.Response.Count() < 2)
                            {
                                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_RecalculateStaterd", "Recalculation started");
                            }
                            else
                            {
                                Server server = _dataService.GetServer(_serverKey);
                                if (server == null)
                                {
                                    VisualState = WizardVisualState.Information;
                                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_RecalculateStaterd", "Recalculation started");
                                }
                                else
                                {
                                    FillResultItems(result, server);
                                    ShowMutlipleResult = true;
                                    this.RaisePropertyChanged("ShowMutlipleResult");
                                }
                            }
                        }
                    }
                    else
                    {
                        // A non-OK status moves to Error, in which OK stays enabled for a retry
                        // and Cancel is enabled.
                        VisualState = WizardVisualState.Error;
                        this.NotificationMessage = IfrastructuresUtils.ParseAndTranslatePQZStatus(result.ResponseStatus);
                    }

                    // Re-evaluated after the state change so that OK and Cancel reflect
                    // Information or Error.
                    this.CancelCommand.RaiseCanExecuteChanged();
                    this.OkCommand.RaiseCanExecuteChanged();
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                    VisualState = WizardVisualState.Error;
                    this.NotificationMessage = ex.Message;
                    this.CancelCommand.RaiseCanExecuteChanged();
                    this.OkCommand.RaiseCanExecuteChanged();
                }
            }
            else
            {
                // With an invalid range, no request is sent and the dialog shows the interval
                // error.
                VisualState = WizardVisualState.Error;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_RecalculateInvalidDateTimeInterval", "Invalid  time interval");
                OkCommand.RaiseCanExecuteChanged();
            }
        }

        private RecalcOptions DefineRecalcOptions()
        {
            // Precedence is Overall, then both, then Compliance, then Events; e.g. IsOverall false
            // with only compliance checked gives Compliance. Events is also returned when neither
            // is checked, but IsRecalcOptionValid keeps OK disabled in that case.
            if (IsOverall)
            {
                return RecalcOptions.Overall;
            }

            if (IsComplianceShouldBeRecalculated && AreEventsShouldBeRecalculated)
            {
                return RecalcOptions.ComplianceAndEvents;
            }

            if (IsComplianceShouldBeRecalculated == true)
            {
                return RecalcOptions.Compliance;
            }

            return RecalcOptions.Events;
        }

        private void FillResultItems(FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>> result, Server server)
        {
            foreach (var tuple in result.Response)
            {
                // Falls back to the component's Guid text when the server does not have it.
                string name = tuple.Item1.ToString();
                if (server.TryGetComponent(tuple.Item1, out var treeItem))
                {
                    name = treeItem.GetVirtualName();
                }

                ProcessedItemViewModel item = new ProcessedItemViewModel(name, name, (PQZStatus)4000000);
                // The status given to the constructor is replaced by the per-component status from
                // the server.
                item.Status = tuple.Item2;
                ResultItems.Add(item);
            }
        }


        private bool CanInvokeOkCommand()
        {
            // OK needs an idle state, a start before the end and at least one recalc option.
            return this.VisualState != WizardVisualState.ExecutingAction && IsDateTimeRangeValid() && IsRecalcOptionValid();
        }

        private bool IsRecalcOptionValid()
        {
            if (IsOverall)
                return true;

            return IsComplianceShouldBeRecalculated || AreEventsShouldBeRecalculated;
        }

        private void ValidateDateTimeRange()
        {
            // A valid range resets VisualState to Clear, which removes an Error shown for an
            // earlier range.
            if (!IsDateTimeRangeValid())
            {
                VisualState = WizardVisualState.Error;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_RecalculateInvalidDateTimeInterval", "Invalid  time interval");
            }
            else
            {
                VisualState = WizardVisualState.Clear;
            }

            OkCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Passed to Recalculate. EnableIgnoreFetch's initializer runs before the constructor body,
        /// so the constructor's false assignment overrides it.
        /// </summary>
        public bool IgnoreFetchFromDevice { get; set; }
        public bool EnableIgnoreFetch { get; set; } = true;

        #endregion Private Methods


        #region Fields

        //Contains server key in serversData. The server is parent of  tree item with id from componenID field
        private ServerCompositeKey _serverKey;
        //Componet ID for which recalculation should be performd
        private IEnumerable<Guid> _componentIDs;
        private Services.ISystemService _systemService;
        private IDataService _dataService;

        /// <summary>
        /// Held as local DateTime values; they are converted to UTC only when the request is sent.
        /// </summary>
        DateTime _start, _end;
        /// <summary>
        /// All three start false; the constructor sets IsOverall true.
        /// </summary>
        bool _isOverall, _isCompliance, _areEvents;
        #endregion
    }
}

/*
 * Drives a save-confirmation dialog that sends changed configurations to the server and reports
 * the outcome through Result and RequestClose. There are three kinds: server-wide settings,
 * per-component settings, or per-component TOU XML. The constructor calls SetDataSource, which
 * stores the matching save routine in SaveConfiguration and sets a mode; the mode picks the
 * options sub-view model to show and the recalculation settings copied into the request. OK runs
 * that routine, which enters the Waiting state (disabling every command through CanClose) and
 * awaits the service. On success it closes with a result; on failure it switches to TryAgain or
 * IncorrectValue so the user can retry or cancel. Cancel and DoNotSave close with None or
 * DoNotSave, except that Cancel keeps the OK result once a purely informational partial save has
 * set it.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Dialogs;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.Enums;
using FENROBEX.Client.SystemModule.Services;
using FENROBEX.Client.SystemModule.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Save
{
  public class SaveConfigurationViewModel : VisualStateViewModel, ICloseViewModel
  {
    /// <summary>
    /// Set only for component saves. It is the request object itself, so
    /// SetAdditionalConfigurations writes the dialog's choices into it before it is sent.
    /// </summary>
    private ComponentChangedConfiguration _componentDataSource;    
    private IConfigurationService _confServer;
    /// <summary>
    /// Chooses the visible section, the object returned by Configurations, and the branch taken in
    /// SaveComponentConfiguration and SetAdditionalConfigurations. Server and TOU saves always use
    /// CommonConfiguration.
    /// </summary>
    private SaveComponentConfigurationMode _mode;
    private ISystemService _systemService;

    private CommonConfigurationChangeViewModel _commonConfiguration;

    private SetAdvancedConfigurationStartTimeViewModel _unitConfigurations;
    private SetPQConfigurationTimeViewModel _pqConfigurations;

    private bool _saveAsDefault;

    /// <summary>
    /// Once true, Cancel no longer overwrites Result with None.
    /// ProvideErrorOnSaveConfigurationNotifications sets it after storing an OK result.
    /// </summary>
    private bool _isClosed;
    /// <summary>
    /// When true, OK and Do Not Save stay disabled and only Cancel/Close remains usable. It is
    /// never reset, so it lasts for the rest of the dialog's life.
    /// </summary>
    bool _disableOkDonotSaveButtons;

    private TouChangedConfigurations _touDataSource;

    /// <summary>
    /// SetDataSource must run before OKCommand is built: DelegateCommand receives the
    /// SaveConfiguration delegate value at that moment, so a later assignment would not reach the
    /// button.
    /// </summary>
    public SaveConfigurationViewModel(ChangedConfigurationsBase changedConfigutation, bool provideOptionToCancelSave, bool saveAsDefault)
    {
      ShowCancelSaveOption = provideOptionToCancelSave;

      this._confServer = ServiceLocator.Current.GetInstance<IConfigurationService>();
      this._systemService = ServiceLocator.Current.GetInstance<ISystemService>();
      SetDataSource(changedConfigutation);

      _saveAsDefault = saveAsDefault;
      _isClosed = false;

      CloseCancelCaption = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");

      ErrorConfigurationsItems = new ObservableCollection<ProcessedItemViewModel>();
      // OK requires that no request is in flight, that the PQ time range is valid in PQ mode, and
      // that no earlier error response has locked the buttons.
      this.OKCommand = new DelegateCommand(SaveConfiguration, () => { return CanClose && AreConfigurationsValid() && !_disableOkDonotSaveButtons; });
      this.CancelCommand = new DelegateCommand(() =>
      {
        // Keeps an OK result set by a partial save that only reported time-range information.
        // Otherwise a plain cancel reports None.
        if (this._isClosed == false)
          this.Result = SaveConfigurationResultState.None;
        Close();
      }, () => { return CanClose; });
      this.DoNotSaveCommand = new DelegateCommand(() => {
        this.Result = SaveConfigurationResultState.DoNotSave;
        Close();
      }, () => { return CanClose && !_disableOkDonotSaveButtons; });


      // Decides whether the ignore-fetch option stays enabled (it starts true). For components in
      // PQ or unit mode, it is cleared if any resolved component reports a unit type other than
      // the two V3_A types. Components that cannot be found, or whose type cannot be read, leave
      // it unchanged. Any exception is swallowed and keeps whatever value was reached.
      try
      {
        var server = _confServer.GetServer(changedConfigutation.ServerKey);
        if (changedConfigutation is ServerChangedConfiguration)
        {

          EnableIgnoreFetch = false;

        }
        else if (changedConfigutation is ComponentChangedConfiguration)
        {
          var ds = changedConfigutation as ComponentChangedConfiguration;

          _mode = ConfigurationUtils.GetSaveComponentConfigurationMode(_componentDataSource);

          switch (_mode)
          {
            case SaveComponentConfigurationMode.PQConfiguration:
            case SaveComponentConfigurationMode.UnitConfiguration:
              foreach (var comp in ds.Components)
              {
                Component component;
                ComponentUnitTypeEnum type = default(ComponentUnitTypeEnum);
                if (server.TryGetComponent(comp, out component))
                {
                  if (component.TryGetUnitType(out type) &&
                    type != ComponentUnitTypeEnum.Pq_Recorder_V3_A &&
                    type != ComponentUnitTypeEnum.Pq_Recorder_V3_A_8000_series)
                  {
                    EnableIgnoreFetch = false;
                  }
                }
              }
              break;
            default:
              EnableIgnoreFetch = false;
              break;
          }
        }
        else
        {
          // Reached for TOU saves and any other kind of change set.
          EnableIgnoreFetch = false;
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Picks the save routine and mode from the runtime type of the change set. If the object
    /// matches none of the three types, SaveConfiguration stays null and _mode keeps its default.
    /// </summary>
    private void SetDataSource(ChangedConfigurationsBase changedConfigutation)
    {
      if (changedConfigutation is ServerChangedConfiguration)
      {
        _serverDataSource = changedConfigutation as ServerChangedConfiguration;

        this.SaveConfiguration = SaveServerConfiguration;
        _mode = SaveComponentConfigurationMode.CommonConfiguration;
      }
      else if (changedConfigutation is ComponentChangedConfiguration)
      {
        this.SaveConfiguration = SaveComponentConfiguration;
        _componentDataSource = changedConfigutation as ComponentChangedConfiguration;
        // Only component saves get a sub-view model. In PQ mode the TimeRangeChanged subscription
        // is what lets the OK button re-check IsValid as the user edits the range.
        _mode = ConfigurationUtils.GetSaveComponentConfigurationMode(_componentDataSource);
        switch (_mode)

        {
          case SaveComponentConfigurationMode.UnitConfiguration:
            _unitConfigurations = new SetAdvancedConfigurationStartTimeViewModel();
            _unitConfigurations.AllowSynchronize = IsSyncAllowed(_componentDataSource);
            _unitConfigurations.IsSynchronised = IsComponentSynchronized(changedConfigutation.UpdatedValues);
            break;
          case SaveComponentConfigurationMode.PQConfiguration:
            _pqConfigurations = new SetPQConfigurationTimeViewModel();
            _pqConfigurations.TimeRangeChanged += _pqConfigurations_TimeRangeChanged;
            break;
          case SaveComponentConfigurationMode.CommonConfiguration:
          default:
            _commonConfiguration = new CommonConfigurationChangeViewModel();
            break;
        }
      }
      else if (changedConfigutation is TouChangedConfigurations)
      {
        _touDataSource = changedConfigutation as TouChangedConfigurations;
        this.SaveConfiguration = SaveTouConfiguration;
        _mode = SaveComponentConfigurationMode.CommonConfiguration;
      }
    }

    private bool IsSyncAllowed(ComponentChangedConfiguration changedConfigutation)
    {
      Server server = _confServer.GetServer(changedConfigutation.ServerKey);
      if (server != null)
      {
        Component component;
        if (server.TryGetComponent(changedConfigutation.Components.First(), out component))
        {
          ComponentUnitTypeEnum unitType = default(ComponentUnitTypeEnum);
          component.TryGetUnitType(out unitType);          
        }
      }
      return false;
    }

    /// <summary>
    /// Returns false when the container holds no IsComponentSynchronized value, so an
    /// unsynchronized state is assumed by default.
    /// </summary>
    private bool IsComponentSynchronized(ConfigurationParameterAndValueContainer updatedValues)
    {
      bool isSynchronized = false;
      updatedValues.TryGetConfigurationValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.IsComponentSynchronized, out isSynchronized);
      return isSynchronized;
    }        

    string _closeCancelCaption;
    /// <summary>
    /// Has no change notification of its own. Code that changes it raises
    /// PropertyChanged("CloseCancelCaption") explicitly.
    /// </summary>
    public string CloseCancelCaption 
    {
      get { return _closeCancelCaption; }
      set { _closeCancelCaption = value; }
    }

    void _pqConfigurations_TimeRangeChanged(object sender, EventArgs e)
    {
      InvalidateCommands();
    }

    /// <summary>
    /// CanClose depends on VisualState, so this must follow every state change for the buttons to
    /// enable or disable.
    /// </summary>
    private void InvalidateCommands()
    {
      this.OKCommand.RaiseCanExecuteChanged();
      this.CancelCommand.RaiseCanExecuteChanged();
      this.DoNotSaveCommand.RaiseCanExecuteChanged();
    }

    #region public
    public DelegateCommand OKCommand { get; set; }
    public DelegateCommand CancelCommand { get; set; }
    
    public DelegateCommand DoNotSaveCommand { get; set; }

    /// <summary>
    /// Computed from _mode. The setter ignores assignments, so a binding cannot change the section
    /// shown.
    /// </summary>
    public bool ShowCommonSection
    {
      get
      {
        return _mode == SaveComponentConfigurationMode.CommonConfiguration;
      }
      set
      {
      }
    }

    public bool ShowPQSection
    {
      get
      {
        return _mode == SaveComponentConfigurationMode.PQConfiguration;
      }
      set
      {
      }
    }

    public bool ShowUnitConfigurationSection
    {
      get
      {
        return _mode == SaveComponentConfigurationMode.UnitConfiguration;
      }
      set
      {
      }
    }

    public bool ShowCancelSaveOption { get; set; }
    /// <summary>
    /// Returns the sub-view model created by SetDataSource for the current mode, or null for any
    /// mode it does not list.
    /// </summary>
    public NotificationObject Configurations
    {
      get
      {
        switch (_mode)
        {
          case SaveComponentConfigurationMode.UnitConfiguration:
            return _unitConfigurations;
          case SaveComponentConfigurationMode.PQConfiguration:
            return _pqConfigurations;
          case SaveComponentConfigurationMode.CommonConfiguration:
            return _commonConfiguration;
        }
        return null;
      }
      set
      {
      }
    }

    /// <summary>
    /// Read by the opener after RequestClose. Error paths that keep the dialog open may set
    /// ProblemOccured before the user finally closes it.
    /// </summary>
    public SaveConfigurationResultState Result { get; set; }
    
    public bool ShowListOfErrors { get; set; }
    public ConfigurationParameterAndValueContainer ErrorConfigurations { get; set; }
    public ObservableCollection<ProcessedItemViewModel> ErrorConfigurationsItems { get; set; }

    #endregion
    #region ICloseViewModel Members

    /// <summary>
    /// False only while a request is in flight, which disables all three commands through their
    /// can-execute checks.
    /// </summary>
    public bool CanClose
    {
      get
      {
        return VisualState != WizardVisualState.Waiting;
      }
    }

    public event EventHandler RequestClose;

    public void Cancel()
    {
    }

    #endregion
    #region private methods

    /// <summary>
    /// Assigned once by SetDataSource to one of the three save routines below.
    /// </summary>
    private Action SaveConfiguration { get; set; }

    /// <summary>
    /// Runs as async void from the OK command, so every failure must be handled inside. Unexpected
    /// exceptions set ProblemOccured and are logged without closing the dialog.
    /// </summary>
    async void SaveComponentConfiguration()
    {
      try
      {
        this.VisualState = WizardVisualState.Waiting;
        this.NotificationMessage = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
        this.InvalidateCommands();

        // Must run before the count below is taken. In unit mode it adds IsComponentSynchronized
        // to UpdatedValues, so that entry is part of the request.
        this.SetAdditionalConfigurations();
        // Number of parameters sent. It is compared with the count of per-parameter errors to tell
        // a total failure from a partial one.
        int counter = _componentDataSource.UpdatedValues.Count;
        ShowListOfErrors = false;
        this.RaisePropertyChanged("ShowListOfErrors");
        var res = FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>.Empty;

        switch (this._mode)
        {

          case SaveComponentConfigurationMode.UnitConfiguration:
            _componentDataSource.IgnoreFetchFromDevice = _unitConfigurations.IgnoreFetchFromDevice;
            // With synchronization requested, the device operation must succeed before the unit
            // configuration is updated.
            if (this._componentDataSource.SyncWithRequestToDevice)
            {
              //first send operation 60010:
              var operation_status = await _confServer.SendOperationAsync(_componentDataSource.ServerKey,
                _componentDataSource.Components.First(), _componentDataSource.ChangedConfigurationsOnly, OperationType.SetAdvancedConfigurations);

              if (operation_status == PQZStatus.OK)
              {
                res = await _confServer.UpdateUnitConfigurationAsync(this._componentDataSource.ServerKey,
                   this._componentDataSource.Components.First(),
                   this._componentDataSource);
              }
              else
              {
                // Wraps the failed operation status with an empty error list, so the status check
                // below reports it as a TryAgain failure.
                res = new FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>(
                    new List<Tuple<ConfigurationParameterBase, PQZStatus>>(), operation_status);
              }
            }
            else
            {
              res = await _confServer.UpdateUnitConfigurationAsync(this._componentDataSource.ServerKey,
           this._componentDataSource.Components.First(),
           this._componentDataSource);
            }
            break;
          case SaveComponentConfigurationMode.PQConfiguration:
            var ds = _componentDataSource as Infrastructers.Data.Configurations.DataSourceConfiguation.PQComponentConfigurations;
            res = await _confServer.UpdateComponentPQConfigurations(ds);
            // Clears the ignore-fetch flag after the request, so it does not carry over to a later
            // save using the same data source.
            ds.IgnoreFetchFromDevice = false;
            break;
          case SaveComponentConfigurationMode.CommonConfiguration:
            // PQ component configurations still use the PQ update path when shown with the common
            // section.
            if (_componentDataSource is Infrastructers.Data.Configurations.DataSourceConfiguation.PQComponentConfigurations)
            {
              res = await _confServer.UpdateComponentPQConfigurations(_componentDataSource as Infrastructers.Data.Configurations.DataSourceConfiguation.PQComponentConfigurations);
            }
            else
            {
              res = await _confServer.UpdateCommonComponentsConfigurationAsync(this._componentDataSource.ServerKey,
                this._componentDataSource.Components,
                this._componentDataSource);
              // The extra settings are only used to trigger fetch tests after the update. The
              // result of each test is awaited and then discarded.
              if (_componentDataSource.AdditionalConfigurations != null)
              {
                if (_componentDataSource.Components != null && _componentDataSource.Components.Count() > 0)
                {
                  _componentDataSource.AdditionalConfigurations.AddParamWithValue(StandardConfigurationEnum.ComponentGuid, _componentDataSource.Components.First().ToString());
                }

                FetchTypeEnum type;


                // When the stored text does not parse, Enum.TryParse leaves type at the enum's
                // default value, which is then compared as usual.
                if (_componentDataSource.AdditionalConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.ANSI_INPUTS_FETCH_TYPE, out string fetchFromDevice))
                {
                  Enum.TryParse(fetchFromDevice, out type);
                  if (type == FetchTypeEnum.FetchFile || type == FetchTypeEnum.FetchCIT)
                  {
                    await _confServer.TestFetchConfiguration(_componentDataSource.ServerKey, _componentDataSource.AdditionalConfigurations, TestConnectionType.ANSI);
                  }
                }
                if (_componentDataSource.AdditionalConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.ALARM_INPUTS_FETCH_TYPE, out string fetchAlarmFromDevice))
                {
                  Enum.TryParse(fetchAlarmFromDevice, out type);
                  if (type == FetchTypeEnum.alarms)
                  {
                    await _confServer.TestFetchConfiguration(_componentDataSource.ServerKey, _componentDataSource.AdditionalConfigurations, TestConnectionType.ANSI_ALARMS);
                  }
                }


              }
            }
            break;
        }
        // Runs whatever the outcome of the switch, before the response is inspected.
        Client.Infrastructers.Data.SaveModuleDataContainer.Instance.Clear();
        if (res.ResponseStatus == PQZStatus.OK)
        {
          // An OK status can still carry per-parameter failures, each a parameter paired with its
          // own status.
          if (res.Response != null && res.Response.Count() > 0)
          {
            ProvideErrorOnSaveConfigurationNotifications(res.Response, counter);
          }
          else
          {
            if (_saveAsDefault)
            {
              NotificationMessage = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("System_Msg_SaveComponentAsDefault", "Saving component configurations as default ones");
              // Runs the synchronous default-save call on a thread-pool thread so the UI stays
              // responsive while it completes.
              PQZStatus result = await Task.Run(() =>
              {
                return _confServer.SaveConfigurationsOfComponentAsDefault(_componentDataSource.ServerKey, this._componentDataSource.Components.First());
              });

              if (result != PQZStatus.OK)
              {
                this.VisualState = WizardVisualState.TryAgain;
                this.NotificationMessage = result.Description();
                this.InvalidateCommands();
              }
              else
              {
                this.Result = SaveConfigurationResultState.OK;
                Close();
              }
            }
            else
            {
              this.Result = SaveConfigurationResultState.OK;
              Close();
            }
          }
        }
        else
        {
          // A failed overall status leaves Result unchanged and keeps the dialog open for another
          // try.
          this.VisualState = WizardVisualState.TryAgain;
          this.NotificationMessage = res.ResponseStatus.Description();
          this.InvalidateCommands();
        }
      }
      catch (Exception ex)
      {
        Result = SaveConfigurationResultState.ProblemOccured;
        UILoggerUtils.LogException(ex, false);
      }
    }

    /// <summary>
    /// Copies the user's recalculation choices from the active sub-view model into the component
    /// request. Common mode has nothing to copy.
    /// </summary>
    private void SetAdditionalConfigurations()
    {
      switch (this._mode)
      {
        case SaveComponentConfigurationMode.UnitConfiguration:
          {
            // Without a new start time, recalculation covers the whole range from MinValue to
            // MaxValue.
            PQZDateTimeRange recalcTimeRange = new PQZDateTimeRange(TelroLor.PQZDateTime.MinValue, TelroLor.PQZDateTime.MaxValue);
            bool recalculate = false;

            recalculate = _unitConfigurations.Recalculate;
            if (_unitConfigurations.IsNewTimeSelected)
            {
              // The chosen start is local time and is converted to UTC; the range stays open-ended
              // up to MaxValue.
              recalcTimeRange = new PQZDateTimeRange(LocalizationSettings.Instance.UtcOffset.ConvertToUTC(new TelroLor.PQZDateTime(_unitConfigurations.StartTime)), TelroLor.PQZDateTime.MaxValue);
            }

            _componentDataSource.Recalculate = recalculate;
            _componentDataSource.RecalcTimeRange = recalcTimeRange;
            _componentDataSource.UpdatedValues.AddParamWithValue(StandardConfigurationEnum.IsComponentSynchronized, _unitConfigurations.IsSynchronised);
            break;
          }
        case SaveComponentConfigurationMode.PQConfiguration:

          {
            var ds = _componentDataSource as Infrastructers.Data.Configurations.DataSourceConfiguation.PQComponentConfigurations;
            // Fallback range, from the current UTC time to MaxValue, kept if converting the chosen
            // dates throws.
            PQZDateTimeRange recalcTimeRange = new PQZDateTimeRange(TelroLor.PQZDateTime.UtcNowTelroLor, TelroLor.PQZDateTime.MaxValue);
            try
            {
              TelroLor.PQZDateTime startTime = new TelroLor.PQZDateTime(_pqConfigurations.StartTime);
              TelroLor.PQZDateTime endTime = new TelroLor.PQZDateTime(_pqConfigurations.EndTime);

              TelroLor.PQZDateTime startLocal = startTime;
              TelroLor.PQZDateTime endLocal = endTime;

              TelroLor.PQZDateTime sUtc = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(startLocal);
              TelroLor.PQZDateTime eUtc = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(endLocal);

              recalcTimeRange = new PQZDateTimeRange(sUtc, eUtc);
            }
            catch (System.Exception ex)
            {
              UILoggerUtils.LogException(ex, false);
            }

            // These flags are set even when the time conversion failed and the fallback range is
            // used.
            _componentDataSource.ClearOLdRecordsOnRecalc = _pqConfigurations.ClearAllOldRecords;
            ds.IgnoreFetchFromDevice = _pqConfigurations.IgnoreFetchFromDevice;
            _componentDataSource.RecalcTimeRange = recalcTimeRange;
          }
          break;
        case SaveComponentConfigurationMode.CommonConfiguration:

          break;
      }
    }


    /// <summary>
    /// Turns per-parameter errors into dialog state. If every sent parameter failed, or some failed
    /// for mixed reasons, the result is ProblemOccured. If only some failed and all of those report
    /// TimeRangeSaveInformation, the result is OK and those parameters are recorded as not updated.
    /// </summary>
    private void ProvideErrorOnSaveConfigurationNotifications(IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>> errorValues, int listOfParametersToUpdate)
    {
      ShowCancelSaveOption = true;
      // Example: 3 parameters sent and 3 errors returned counts as a total failure; 3 sent and 1
      // returned is partial.
      if (listOfParametersToUpdate == errorValues.Count())
      {
        VisualState = WizardVisualState.TryAgain;
        Result = SaveConfigurationResultState.ProblemOccured;
        _disableOkDonotSaveButtons = true;

        // A single failed parameter is shown as its status text; several are listed one per row
        // with their translated names.
        if (listOfParametersToUpdate == 1)
        {
          NotificationMessage = errorValues.First().Item2.Description();
        }
        else
        {
          ShowListOfErrors = true;
          this.RaisePropertyChanged("ShowListOfErrors");
          ErrorConfigurationsItems.Clear();
          foreach (var item in errorValues)
          {
            ErrorConfigurationsItems.Add(new ProcessedItemViewModel(FENROBEX.CommonUI.Utils.Common.TranslateConfiguration(item.Item1), "", item.Item2));
          }
          NotificationMessage = PQZStatus.ErrorInSomeConfigurations.Description();
        }
      }
      else
      {
        var error_grouped_configurations = errorValues.GroupBy(p => p.Item2);

        // Example: 5 parameters sent, 2 return only TimeRangeSaveInformation. The save counts as
        // OK, and those 2 are added to NotUpdatedConfigurations.
        if (error_grouped_configurations.Count() == 1 && error_grouped_configurations.First().Key == PQZStatus.TimeRangeSaveInformation)
        {
          _disableOkDonotSaveButtons = true;
          var valid_range = new List<Tuple<ConfigurationParameterBase, PQZStatus>>(error_grouped_configurations.First());

          VisualState = WizardVisualState.IncorrectValue;
          CancelCommand.RaiseCanExecuteChanged();

          CloseCancelCaption = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
          this.RaisePropertyChanged("CloseCancelCaption");
          _componentDataSource.NotUpdatedConfigurations.AddRange(valid_range.Select(p => p.Item1));
          NotificationMessage = error_grouped_configurations.First().Key.Description();
          // Lets the Close button, now showing the Close caption, keep the OK result instead of
          // resetting it to None.
          _isClosed = true ;
          Result = SaveConfigurationResultState.OK;
        }
        else
        {
          // Mixed or other partial errors leave OK and Do Not Save enabled for a retry.
          VisualState = WizardVisualState.TryAgain;
          Result = SaveConfigurationResultState.ProblemOccured;
        }
      }
      this.RaisePropertyChanged("CloseCancelCaption");
      InvalidateCommands();
    }

    /// <summary>
    /// Cleared by the constructor unless every readable component unit type in PQ or unit mode is
    /// one of the two V3_A types.
    /// </summary>
    public bool EnableIgnoreFetch { get; set; } = true;

    /// <summary>
    /// Sends the TOU XML of each component in turn and stops at the first non-OK response. Result
    /// is only assigned after the loop, and the dialog closes only if every send succeeded; an
    /// empty set closes at once with OK.
    /// </summary>
    private async void SaveTouConfiguration()
    {
      try
      {
        this.VisualState = WizardVisualState.Waiting;
        this.NotificationMessage = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
        this.InvalidateCommands();

        var res = SaveConfigurationResultState.OK;

        // Each entry maps a component guid to a pair: the XML name first, then the XML text.
        foreach (var tou in _touDataSource.TouXmlConfigurations)
        {
          var componentGuid = tou.Key;
          var xmlTexts = tou.Value.Item2;
          var xmlName = tou.Value.Item1;
          var resp = await _systemService.SaveOrUpdateTOUConfiguration(_touDataSource.ServerKey, componentGuid, xmlName, xmlTexts);

          // Cleared after every response, including the one that ends the loop with a failure.
          FENROBEX.Client.Infrastructers.Data.SaveModuleDataContainer.Instance.Clear();
          if (resp != PQZStatus.OK)
          {
            res = SaveConfigurationResultState.ProblemOccured;
            this.VisualState = WizardVisualState.TryAgain;
            this.NotificationMessage = resp.Description();
            this.InvalidateCommands();
            break;
          }
          else
          {
            res = SaveConfigurationResultState.OK;
          }
        }
        Result = res;
        if (Result == SaveConfigurationResultState.OK)
        {
          Close();
        }
      }
      catch (Exception ex)
      {
        Result = SaveConfigurationResultState.ProblemOccured;
       
        UILoggerUtils.LogException(ex, false);
      }
    }
    /// <summary>
    /// Same flow as the component save, but without modes, extra settings or an error list: any
    /// returned error shows one generic message.
    /// </summary>
    private async void SaveServerConfiguration()
    {
      try
      {
        this.VisualState = WizardVisualState.Waiting;
        this.NotificationMessage = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
        this.InvalidateCommands();

        var res = await _confServer.UpdateServerConfigurationAsync(_serverDataSource);


        FENROBEX.Client.Infrastructers.Data.SaveModuleDataContainer.Instance.Clear();

        if (res.ResponseStatus == PQZStatus.OK)
        {
          if (res.Response != null && res.Response.Count > 0)
          {
            // Returned errors set ProblemOccured but leave the dialog open for another try.
            Result = SaveConfigurationResultState.ProblemOccured;
            this.VisualState = WizardVisualState.TryAgain;
            this.NotificationMessage = PQZStatus.ErrorInSomeConfigurations.Description();
            this.InvalidateCommands();
          }
          else
          {
            Result = SaveConfigurationResultState.OK;
            Close();
          }
        }
        else
        {
          this.VisualState = WizardVisualState.TryAgain;
          this.NotificationMessage = res.ResponseStatus.Description();
          this.InvalidateCommands();
        }
      }
      catch (Exception ex)
      {
        Result = SaveConfigurationResultState.ProblemOccured;
        UILoggerUtils.LogException(ex, false);
      }
    }

    /// <summary>
    /// Exceptions thrown by RequestClose handlers are logged here and do not reach the command or
    /// save routine that asked to close.
    /// </summary>
    void Close()
    {
      try
      {
        if (this.RequestClose != null)
          this.RequestClose(this, EventArgs.Empty);
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
      }
    }

    private ServerChangedConfiguration _serverDataSource;

    /// <summary>
    /// Only PQ mode gates OK on the sub-view model. A missing PQ sub-view model counts as invalid.
    /// </summary>
    private bool AreConfigurationsValid()
    {
      return _mode != SaveComponentConfigurationMode.PQConfiguration
        || (_pqConfigurations != null && _pqConfigurations.IsValid == true);
    }


    #endregion

  }

}

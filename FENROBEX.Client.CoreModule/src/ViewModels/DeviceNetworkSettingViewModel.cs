/*
 * Lets a user read and change a device's addressing (DHCP or manual IP, subnet, gateway) through a
 * server. GetPureNetworkConfig runs on a pool thread, either from the constructor or from
 * TryToConnactCommand; it sends a GetSysConfigs request through GetConfigurations and copies the
 * DHCP flag, subnet and gateway into backing fields. SetNetworkConfiguration saves with
 * SetSysConfigs, plus a second request when the DHCP mode changes. Status updates from background
 * work go through the dispatcher captured in the constructor, and Cancel stops polling through the
 * shared CancellationTokenSource.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Security;
using FENROBEX.Translator;
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using FENROBEX.CommonUI.Utils;
using Microsoft.Practices.ServiceLocation;

namespace FENROBEX.Client.CoreModule.ViewModels
{
  public class DeviceNetworkSettingViewModel : VisualStateViewModel, ICloseViewModel, IDataErrorInfo
  {
    #region Fields
    private ServerCompositeKey _server;
    private string _deviceIP;
    private ICommunicationService _communicationService;
    private IDataService _dService;
    private Dispatcher _dispatcher;

    private string _deviceType;
    private string _ipAddress;
    private string _subnet;
    private string _lan;
    private bool _isManual;
    private bool _isChanged;
    private IConfigurationService _cService;
    private bool _isSaved;
    /// <summary>
    /// Holds the DHCP mode last read from or confirmed on the device; saving compares IsAuto with
    /// it to decide whether a mode-change request is needed.
    /// </summary>
    private bool _isCurrentDHCPIsOn;
    /// <summary>
    /// Shared by the IP polling loop and Cancel, and replaced after each poll because a cancelled
    /// source cannot be reset.
    /// </summary>
    private CancellationTokenSource _source;
    #endregion

    public DeviceNetworkSettingViewModel(ServerCompositeKey server, string deviceIP, ICommunicationService communicationService, IDataService dService, string deviceType, bool autoTryToConnect)
    {
      this._server = server;
      this._deviceIP = deviceIP;
      // Holds the dispatcher of the constructing thread; Invoke on it reaches the view only when
      // construction runs on the UI thread.
      _dispatcher = Dispatcher.CurrentDispatcher;
      this._communicationService = communicationService;
      this._dService = dService;
      this._deviceType = deviceType;
      // The field is set directly, not through the setter, so the starting address does not count
      // as an edit and SaveCommand, which does not exist yet, is not touched.
      this._ipAddress = this._deviceIP;
      this._cService = ServiceLocator.Current.GetInstance<IConfigurationService>();
      this.CancelCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");
      /// Set User Name/Password
      this.UserName = "user0";
      this.Password = "<device-password>";
      this.CancelCommand = new DelegateCommand(() => this.Cancel());
      this._source = new CancellationTokenSource();
      // Save is enabled only after an edit, before a successful save, with valid fields and while
      // no request is showing the Info state.
      SaveCommand = new DelegateCommand(async () => await this.SetNetworkConfiguration(), () => this.IsChanged && !_isSaved && this.IsNetworkSettingsValid() && this.VisualState != WizardVisualState.Info);

      // With autoTryToConnect the read starts at once off the UI thread; otherwise the form opens
      // enabled with the retry option and waits for TryToConnactCommand.
      if (autoTryToConnect)
      {
        Task.Run(() => GetPureNetworkConfig());
      }
      else
      {
        TryToConnect = true;
        IsEnabled = true;
        RaisePropertyChanged("IsEnabled");
      }
      TryToConnactCommand = new DelegateCommand(() =>
      {
        Task.Run(() => GetPureNetworkConfig());
      });
    }

    /// <summary>
    /// Sends the edits in one or two SetSysConfigs requests. A failure status is stored in Result
    /// and shown as an Error; an exception shows its message. The finally block re-enables the form
    /// on every path, including the early return.
    /// </summary>
    private async Task SetNetworkConfiguration()
    {
      try
      {
        this.IsEnabled = false;
        RaisePropertyChanged("IsEnabled");
        Server s = _dService.GetServer(_server);
        if (s == null)
          return;

        this.VisualState = WizardVisualState.Info;
        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
        SaveCommand.RaiseCanExecuteChanged();
        ConfigurationParameterAndValueContainer cpvContainer = new ConfigurationParameterAndValueContainer();
        // 1 stands for automatic and 0 for manual, matching how GetPureNetworkConfig decodes
        // DHCPSetting.
        uint dhcpSetting = (uint)(IsAuto ? 1 : 0);
        cpvContainer.AddParamWithValue(StandardConfigurationEnum.STD_DEVICE_IP, _deviceIP);
        // The new address is sent only when it differs from the one the dialog was opened with.
        if (_deviceIP != _ipAddress)
          cpvContainer.AddParamWithValue(StandardConfigurationEnum.IPAddressSetting, _ipAddress);

        // Servers that support encrypted credentials get the user name and password Triple-DES
        // encrypted, plus ClientFlowControlSupport; other servers get them as entered. Both cases
        // use the UpdateSupported and RecalcSupported parameters.
        if (this._cService.GetServer(_server).SupportEncriptedCredentials())
        {
          string encryptedCredentials = Encryption.EncryptWithTripleDES(this.UserName);
          cpvContainer.AddParamWithValue(StandardConfigurationEnum.UpdateSupported, encryptedCredentials);
          encryptedCredentials = Encryption.EncryptWithTripleDES(this.Password);
          cpvContainer.AddParamWithValue(StandardConfigurationEnum.RecalcSupported, encryptedCredentials);
          cpvContainer.AddParamWithValue(StandardConfigurationEnum.ClientFlowControlSupport, true);
        }
        else
        {
          cpvContainer.AddParamWithValue(StandardConfigurationEnum.RecalcSupported, Password);
          cpvContainer.AddParamWithValue(StandardConfigurationEnum.UpdateSupported, UserName);
        }
        cpvContainer.AddParamWithValue(StandardConfigurationEnum.Lan1Gateway, this.Lan1Gateway);
        cpvContainer.AddParamWithValue(StandardConfigurationEnum.Subnet, this.Subnet);
        var ssc = await this._cService.SendOperation(this._server, OperationType.SetSysConfigs, cpvContainer);
        if (ssc.Item1 != PQZStatus.OK)
        {
          Result = ssc.Item1;
          this.SetStatusThreadSafe(ssc.Item1);
        }
        else
        {
          if (this._isCurrentDHCPIsOn != IsAuto)
          {
            // Only a switch to manual waits. For example, if the device was on DHCP and IsAuto is
            // now false, up to 10 reads run until one reports the entered IP. After 10 misses the
            // mode request is still sent.
            if (!IsAuto)
            {
              var token = this._source.Token;
              int tryCount = 0;
              while (!token.IsCancellationRequested && tryCount < 10)
              {
                tryCount++;
                var conf = await GetConfigurations(s);
                string ip = string.Empty;
                if (GetIPFromConf(conf, out ip))
                {
                  if (ip == this._ipAddress)
                    break;
                }
              }
              // The token was taken before the loop, so the check below still sees a cancellation
              // made during polling, while later saves get a fresh source.
              this._source = new CancellationTokenSource();
              if (token.IsCancellationRequested)
                return;
            }

            cpvContainer = new ConfigurationParameterAndValueContainer();
            cpvContainer.AddParamWithValue(StandardConfigurationEnum.STD_DEVICE_IP, _deviceIP);
            cpvContainer.AddParamWithValue(StandardConfigurationEnum.DHCPSetting, dhcpSetting);
            cpvContainer.AddParamWithValue(StandardConfigurationEnum.IPAddressSetting, _ipAddress);
            cpvContainer.AddParamWithValue(StandardConfigurationEnum.RecalcSupported, Password);
            cpvContainer.AddParamWithValue(StandardConfigurationEnum.UpdateSupported, UserName);

            ssc = await this._cService.SendOperation(this._server, OperationType.SetSysConfigs, cpvContainer);
          }
          if (ssc.Item1 != PQZStatus.OK)
          {
            this.Result = ssc.Item1;
            this.SetStatusThreadSafe(ssc.Item1);
          }
          else
          {
            // Records the applied mode, so the next save sends a mode request only on another
            // change. Setting _isSaved keeps Save disabled and stops Cancel from overwriting the
            // OK Result.
            this._isCurrentDHCPIsOn = IsAuto;
            this._isSaved = true;
            SaveCommand.RaiseCanExecuteChanged();
            this.Result = PQZStatus.OK;
            this.SetStatusThreadSafe(PQZStatus.OK, TranslationManager.Instance.TranslateOrSetDefault("Core_Msg_ConfigurationsWereSentToDevice", "Configurations were sent to device"));
            this.CancelCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
            RaisePropertyChanged("CancelCaption");
          }
        }
        SaveCommand.RaiseCanExecuteChanged();
      }
      catch (Exception ex)
      {
        this.VisualState = WizardVisualState.Error;
        this.NotificationMessage = ex.Message;
      }
      finally
      {
        this.IsEnabled = true;
        RaisePropertyChanged("IsEnabled");
      }
    }

    /// <summary>
    /// Reads the IP the device reports in the first record. It returns false with an empty string
    /// when that record is not an OperationResponseRecord, its status is not OK, or
    /// IPAddressSetting is absent.
    /// </summary>
    private bool GetIPFromConf(FENROBEXResultStatusPair<FENROBEXResponse> response, out string newIP)
    {
      bool status = false;
      newIP = string.Empty;
      var record = response.Response.GetRecord(0) as OperationResponseRecord;
      if (record != null)
      {
        if (record.Status == PQZStatus.OK)
        {
          status = record.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.IPAddressSetting, out newIP);
        }
      }
      return status;
    }

    /// <summary>
    /// Runs on a pool thread, so status is shown through SetStatusThreadSafe. TryToConnect ends
    /// true after an error record, a failed operation status, a timeout or a connection error, and
    /// false after a good read.
    /// </summary>
    private async Task GetPureNetworkConfig()
    {
      try
      {
        this.IsEnabled = false;
        RaisePropertyChanged("IsEnabled");
        Server s = _dService.GetServer(_server);
        if (s == null)
          return;
        var configs = await GetConfigurations(s);

        if (configs.ResponseStatus == PQZStatus.OK)
        {
          var record = configs.Response.GetRecord(0);
          ErrorRecord er = record as ErrorRecord;
          if (er != null)
          {
            this.TryToConnect = true;
            this.SetStatusThreadSafe(er.Status);
            return;
          }

          OperationResponseRecord opRecord = record as OperationResponseRecord;
          if (opRecord == null)
          {
            // An unexpected record type is reported as an operation failure and leaves
            // TryToConnect as it was.
            SetStatusThreadSafe(PQZStatus.Err_4012_OperationFailed);
            return;
          }
          if (opRecord.Status != PQZStatus.OK)
          {
            TryToConnect = true;
            SetStatusThreadSafe(opRecord.Status);
            return;
          }
          uint dhcp = 0;
          // A response without DHCPSetting leaves IsAuto unchanged but counts as DHCP off when the
          // next save compares modes.
          this._isCurrentDHCPIsOn = false;
          if (opRecord.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.DHCPSetting, out dhcp))
          {
            // 0 means manual and 1 automatic; any other value leaves both flags false.
            this._isManual = dhcp == 0;
            this.IsAuto = dhcp == 1;
            this._isCurrentDHCPIsOn = dhcp == 1;
            string subnet = string.Empty;
            opRecord.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.CurrentSubnet, out subnet);
            string lan = string.Empty;
            opRecord.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.CurrentLan1Gateway, out lan);
            // Backing fields are written instead of the setters so loaded values do not mark the
            // form changed; notifications are then raised by hand.
            this._subnet = subnet;
            this._lan = lan;
            RaisePropertyChanged("IsManual");
            RaisePropertyChanged("Subnet");
            RaisePropertyChanged("Lan1Gateway");
            RaisePropertyChanged("IsAuto");
          }
          SetStatusThreadSafe(PQZStatus.OK);
          this.TryToConnect = false;
        }
        else
        {
          // Only timeouts and connection errors offer a retry; other statuses are only shown.
          if (configs.ResponseStatus == PQZStatus.Err_1020_ConnectionTimeOut || configs.ResponseStatus == PQZStatus.Err_4061_ConnectionError)
            this.TryToConnect = true;
          SetStatusThreadSafe(configs.ResponseStatus);
        }
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
      }
      finally
      {
        this.IsEnabled = true;
        // TryToConnect raises no notification itself, so its change is published here.
        RaisePropertyChanged(new string[] { "IsEnabled", "TryToConnect" });
      }
    }

    /// <summary>
    /// Builds a single-record GetSysConfigs request with a new GUID under the root server's session
    /// and sends it to the root server's URL. The Info banner is shown synchronously first, so each
    /// poll during a save shows it again.
    /// </summary>
    private async Task<FENROBEXResultStatusPair<FENROBEXResponse>> GetConfigurations(Server server)
    {
      var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
      var configurationCpvContainer = new ConfigurationParameterAndValueContainer();
      configurationCpvContainer.AddParamWithValue(StandardConfigurationEnum.STD_DEVICE_IP, _deviceIP);
      configurationCpvContainer.AddParamWithValue(StandardConfigurationEnum.DeviceType, _deviceType);
      configurationCpvContainer.AddParamWithValue(StandardConfigurationEnum.UpdateSupported, UserName);
      configurationCpvContainer.AddParamWithValue(StandardConfigurationEnum.RecalcSupported, Password);
      var operationRequestRecord = new OperationRequestRecord(server.ID, OperationType.GetSysConfigs, configurationCpvContainer);
      request.AddRecord(operationRequestRecord);

      _dispatcher.Invoke(new Action(() =>
        {
          this.VisualState = WizardVisualState.Info;
          this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
        }));

      return await this._communicationService.RequestAsync(request, server.RootServer.URL);

    }

    public bool TryToConnect { get; set; }

    public ICommand TryToConnactCommand { get; set; }

    /// <summary>
    /// An OK status hides the banner, or shows Success when hideMessage is false; any other status
    /// shows Error with the enum's description. Invoke waits for the UI thread, and exceptions are
    /// logged and swallowed.
    /// </summary>
    private void SetStatusThreadSafe(PQZStatus status, bool hideMessage = true)
    {
      try
      {
        if (status == PQZStatus.OK)
        {
          _dispatcher.Invoke(new Action(() =>
          {
            if (hideMessage)
              this.VisualState = WizardVisualState.Hidden;
            else
              this.VisualState = WizardVisualState.Success;
            this.NotificationMessage = EnumHelper.Description(status);
          }));
        }
        else
        {
          _dispatcher.Invoke(new Action(() =>
          {
            this.VisualState = WizardVisualState.Error;
            this.NotificationMessage = EnumHelper.Description(status);
          }));
        }
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
      }
    }

    /// <summary>
    /// Unlike the overload above, OK always shows Success with the given message; for failures the
    /// message is ignored.
    /// </summary>
    private void SetStatusThreadSafe(PQZStatus status, string message)
    {
      try
      {
        if (status == PQZStatus.OK)
        {
          _dispatcher.Invoke(new Action(() =>
          {
            this.VisualState = WizardVisualState.Success;
            this.NotificationMessage = message;
          }));
        }
        else
        {
          _dispatcher.Invoke(new Action(() =>
          {
            this.VisualState = WizardVisualState.Error;
            this.NotificationMessage = EnumHelper.Description(status);
          }));
        }
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex, false);
      }
    }

    public DelegateCommand SaveCommand { get; set; }

    public DelegateCommand CancelCommand { get; set; }

    public string IPAddress
    {
      get { return this._ipAddress; }
      // Only a real change marks the form changed, so re-entering the same value does not enable
      // Save.
      set
      {
        if (this._ipAddress != value)
        {
          this._ipAddress = value;
          this.IsChanged = true;
        }
      }
    }

    public string Subnet
    {
      get { return this._subnet; }
      set
      {
        if (this._subnet != value)
        {
          this._subnet = value;
          this.IsChanged = true;
        }
      }
    }

    public string Lan1Gateway
    {
      get { return this._lan; }
      set
      {
        if (value != this._lan)
        {
          this._lan = value;
          this.IsChanged = true;
        }
      }
    }

    public bool IsManual
    {
      get { return this._isManual; }
      set
      {
        if (this._isManual != value)
        {
          this._isManual = value;
          this.IsChanged = true;
        }
      }
    }

    /// <summary>
    /// Setting this does not mark the form changed; when true, validation is skipped and the
    /// settings count as valid.
    /// </summary>
    public bool IsAuto { get; set; }

    public bool IsEnabled { get; set; }

    public string CancelCaption { get; set; }

    public bool CanClose
    {
      get
      {
        return true;
      }
    }

    public bool IsChanged
    {
      get { return this._isChanged; }
      private set
      {
        this._isChanged = value;
        this.SaveCommand.RaiseCanExecuteChanged();
      }
    }

    public PQZStatus Result { get; internal set; }

    public string Error
    {
      get { return null; }
    }

    /// <summary>
    /// WPF binding calls this for each property. In manual mode, an empty IPAddress, Subnet or
    /// Lan1Gateway gets a translated message. Each call also re-evaluates SaveCommand, so Save
    /// follows the fields as they are validated.
    /// </summary>
    public string this[string columnName]
    {
      get
      {
        string validationResult = null;
        if (!IsAuto)
        {
          switch (columnName)
          {
            case "IPAddress":
              if (string.IsNullOrEmpty(this.IPAddress))
                validationResult = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Can not be empty");
              break;

            case "Subnet":
              if (string.IsNullOrEmpty(this.Subnet))
                validationResult = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Can not be empty");
              break;

            case "Lan1Gateway":
              if (string.IsNullOrEmpty(this.Lan1Gateway))
                validationResult = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Can not be empty");
              break;
          }
        }
        SaveCommand.RaiseCanExecuteChanged();
        return validationResult;
      }
    }

    #region ICloseViewModel Members

    public event EventHandler RequestClose;

    #endregion

    /// <summary>
    /// Stops any IP polling, records a cancellation unless a save succeeded, then raises
    /// RequestClose with this view model as sender.
    /// </summary>
    public void Cancel()
    {
      if (_source != null)
        _source.Cancel();
      if(!this._isSaved)
        Result = PQZStatus.Err_4113_CancelOperation;
      if (this.RequestClose != null)
        this.RequestClose(this, EventArgs.Empty);
    }

    /// <summary>
    /// Applies the same rule as the indexer: automatic mode is always valid, and manual mode needs
    /// all three fields non-empty.
    /// </summary>
    private bool IsNetworkSettingsValid()
    {
      if (this.IsAuto)
        return true;

      return !string.IsNullOrEmpty(this.IPAddress) && !string.IsNullOrEmpty(Lan1Gateway) && !string.IsNullOrEmpty(Subnet);
    }


    public string UserName { get; set; }
    public string Password { get; set; }
  }
}

/*
 * Connects the mobile app to a metering device and keeps that connection usable across requests.
 * IdentifyDeviceAsync probes a URL with different gateway types and transports.
 * TryConnectAndConfRefresh then builds the gateway for the device's unit type, opens a session and
 * loads its configuration map. Each later request goes through SendResponseAsync, which reads the
 * status in the first response record and may reopen the session through Reconnect and
 * HandleReconnection or escalate to admin credentials. ConnectionState, the stored regular
 * credentials and the base class's failure counter and reconnect flag are shared by these paths.
 * Static helpers convert between spinner positions and configuration values.
 */
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.LocalizationSettings.DateTimeFormat;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Data.Devices;
using FENROBEX.Mobile.Data.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelroLor;

namespace FENROBEX.Mobile.Core.Communication
{

    public abstract class DeviceConnectionGateway : ConnectionGateway
    {
       #region data members

       /// <summary>
       /// Edit-tracking maps of the same type that ChangeToUpdatedStatus and IsConfChanged take;
       /// they are protected so derived gateways own them.
       /// </summary>
       protected Dictionary<ConfigurationParameterBase, ConfValueAndState> _TimeSyncSettingsConfEditedMap;
       protected Dictionary<ConfigurationParameterBase, ConfValueAndState> _MainWindowConfEditedMap;

       #endregion

       #region interfaces

       #region data members

       public abstract uint CurFeederID { get; set; }

       #endregion

       #region methods

       /// <summary>
       /// Abstract session teardown; the shown code never calls it, while HandleReconnection uses
       /// ClosePreviousSession instead.
       /// </summary>
       public abstract Task CloseSession();

       /// <summary>
       /// Awaited by HandleReconnection after a new session has opened successfully and before
       /// ExtractSessionID reads that session's response record.
       /// </summary>
       public abstract Task ClosePreviousSession();

       /// <summary>
       /// Called with a successful open-session response by both ConnectToDevice and
       /// HandleReconnection. HandleReconnection then copies SessionID into the request it resends.
       /// </summary>
       protected abstract void ExtractSessionID(OperationResponseRecord operationResponseRecord);

       /// <summary>
       /// ConnectToDevice calls the DeviceInfo overload further down, not this string-based one.
       /// </summary>
       protected abstract void UpdateCredentials(string userName, string password, bool isAdminCradentials);

       /// <summary>
       /// TryConnectAndConfRefresh awaits this right after a successful connection, and its status
       /// becomes the connect result.
       /// </summary>
       public abstract Task<PQZStatus> LoadConfMap();

       public abstract Task<PQZStatus> RefreshConfMap(bool isRefreshByUser);

       /// <summary>
       /// First step of a chain whose signatures fit together: the enabled channel list feeds
       /// GetNetFeederChannelMap, its two maps feed GetFeederNetMap, and the feeder-to-channel map
       /// feeds GetFeedersTopology.
       /// </summary>
       public abstract Task<Tuple<PQZStatus, List<uint>>> GetEnabledChannels();

       /// <summary>
       /// Returns two maps keyed by net and by feeder, each listing channel numbers;
       /// GetFeederNetMap takes them back in that same order.
       /// </summary>
       public abstract Task<Tuple<PQZStatus, Dictionary<uint, List<uint>>, Dictionary<uint, List<uint>>>> GetNetFeederChannelMap(
                    List<uint> enabledChList, InstantConfigurationRecord instRe);

       public abstract Task<Tuple<PQZStatus, Dictionary<uint, uint>>> GetFeederNetMap(
                                               Dictionary<uint, List<uint>> netToChMap,
                                               Dictionary<uint, List<uint>> feederToChMap);

       public abstract Task<Tuple<PQZStatus, Dictionary<uint, TopologyEnum>>> GetFeedersTopology(
                   Dictionary<uint, List<uint>> feederChMap, InstantConfigurationRecord instRe);

       /// <summary>
       /// Takes a feeder-to-channel-to-phase map, the same shape as FeederChToPhaseMap, and yields
       /// per-feeder nominal values per phase, the shape of PhaseToNominalMap.
       /// </summary>
       public abstract Task<Tuple<PQZStatus, Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>>>> GetPhaseToNominalMap(
                                                                          Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>> feederToChPhaseMap,
                     InstantConfigurationRecord instConfRec, GatewayConnectionTypeEnum gatewayConnectionTypeEnum);

        public abstract Task<PQZStatus> LoadMainConfsSettings();


        public abstract Task<PQZStatus> SetMainWindowConfs(bool isCheckBoxChecked);

        public abstract Dictionary<ConfigurationParameterBase, ConfValueAndState> GetMainWindowConfValState();

        /// <summary>
        /// Marks one parameter as edited in the given map and colours its text view orange so the
        /// change is visible. IsConfChanged later reports true once any entry carries this
        /// IsUpdated flag.
        /// </summary>
        public void ChangeToUpdatedStatus(Dictionary<ConfigurationParameterBase, ConfValueAndState> confEditedMap, ConfigurationParameterBase confPrm,
                                                                                                      string val, Android.Widget.TextView txtView)
        {
           ConfValueAndState confValueAndState;
           // If the parameter is not a key in the map, nothing is stored and the text colour stays
           // as it was.
           if (confEditedMap.TryGetValue(confPrm, out confValueAndState))
           {
             confValueAndState.IsUpdated = true;
             confValueAndState.ConfVal = val;
            
             txtView.SetTextColor(Android.Graphics.Color.Orange);
            }
        }
    
    #endregion

    #endregion

    
    #region properties

    [Obsolete("use saving of unique DeviceId and DeviceIdForDBConfigurations to do not crash previous versions of mobile application")]
    public long DeviceID { get; set; }

    public long DeviceIDForDBConfigurations { get; set; }

    public string DeviceName { get; set; }

    public string DeviceSerialNum { get; set; }

    public string DeviceIP { get; set; }

    /// <summary>
    /// Written by ConnectToDevice, HandleReconnection, HandleWrongCradetials and the failure
    /// counting in SendResponseAsync. SendResponseAsync reads it to decide whether a
    /// NOT_AUTHENTICATED reply may trigger a reconnect.
    /// </summary>
    public FENROBEXConnectionState ConnectionState { get; set; }

    /// <summary>
    /// Regular credentials of the open session: UpdateCredentials(DeviceInfo) writes them and
    /// GetRegularCredentials hands them to HandleReconnection.
    /// </summary>
    protected string UserName { get;  set; }

    protected string Password { get;  set; }

    #region datetime formats

    /// <summary>
    /// These three strings are set only in the constructor, so a gateway keeps the formats that
    /// were in effect when it was created.
    /// </summary>
    public string TimeOnlyFormatString { get; private set; }

    public string DateOnlyFormatString { get; private set; }

    public string TimeAndDateFormatString { get; private set; }

        #endregion

       public bool IsNotLogoutFromDeviceDueToConfiguratioChange { get; set; }

        /// <summary>
        /// Results of the abstract channel and feeder mapping methods; only derived classes can set
        /// them.
        /// </summary>
        public List<uint> EnabledChList { get; protected set; }
          
        public Dictionary<uint, List<uint>> FeederToChMap { get; protected set; }

        public Dictionary<uint, List<uint>> NetToChMap { get; protected set; }

        public Dictionary<uint, uint> FeederNetMap { get; protected set; }

        public Dictionary<uint, TopologyEnum> FeederToTopologyMAP { get; protected set; }

        public Dictionary<uint, Dictionary<uint, PhaseMeasurementEnum>> FeederChToPhaseMap { get; protected set; }

        public Dictionary<uint, Dictionary<PhaseMeasurementEnum, float>> PhaseToNominalMap { get; protected set; }

        public ConfigurationParameterAndValueContainer MainWindowConfigurationParametersVal { get; set; }

        public ConfigurationParameterAndValueContainer TimeSettingsConfigurationParametersVal { get; set; }

        public ConfigurationParameterAndValueContainer TimeSyncSettingsConfigurationParametersVal { get; set; }

        /// <summary>
        /// One lock per gateway instance, so it only coordinates threads that share the same
        /// gateway object.
        /// </summary>
        protected  System.Threading.ReaderWriterLockSlim _readWriteConfLock = new System.Threading.ReaderWriterLockSlim();

        #endregion

        #region ctor

        public DeviceConnectionGateway()
           : base()
        {

            // The explicit cast throws InvalidCastException if the current time format provider is
            // not a ManualDateTimeFormat, so constructing any gateway depends on that provider
            // type.
            ManualDateTimeFormat newDateTimeFormat = (ManualDateTimeFormat)LocalizationSettings.Instance.TimeFormatProvider;
            TimeOnlyFormatString = newDateTimeFormat.GetDateTimeFormat(DateTimeFormatOptionEnum.LongTime, true);
            DateOnlyFormatString = newDateTimeFormat.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortDate, true);
            TimeAndDateFormatString = newDateTimeFormat.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortDateAndTime, true);

        }
        #endregion

        #region public methods

        /// <summary>
        /// Probes a URL and returns the status, the product name, the unit type and whether HTTPS
        /// worked. The first try is the G4 gateway over plain transport. If that fails, the G6
        /// gateway is tried over HTTPS, and then over plain transport unless the HTTPS try reported
        /// wrong credentials. Every failure result carries a null name and G4 only as a placeholder
        /// unit type.
        /// </summary>
        public static async Task<Tuple<PQZStatus, string, ComponentUnitTypeEnum, bool>> IdentifyDeviceAsync(string url)
        {
          
          try
          {
                 // Stays false unless the G6 HTTPS probe succeeds; the caller can store it as the
                 // device's transport choice.
                 bool isUseHttps = false;
                 
                 string deviceName = null;
                 ConfigurationParameterAndValueContainer identificationResult = null;
                 G4DeviceConnectionGateway G4DeviceGateway = new G4DeviceConnectionGateway();

                 var result = await
                            Task.Run(() => G4DeviceGateway.IdentifyDevice(url, FENROBEXApplication.IDENTIFY_DEVICE_TIMEOUT, false));

                 // Both a missing container and a non-OK status send the probe on to the G6
                 // gateway.
                 if (result.Item1 == null || result.Item2 != PQZStatus.OK)
                 {
                            var PQZGateway = new G6DeviceConnectionGateway();

                            result = 
                                    await Task.Run(() => PQZGateway.IdentifyDevice(url, FENROBEXApplication.IDENTIFY_DEVICE_TIMEOUT, true));
                            if (result.Item2 != PQZStatus.OK)
                            {
                                // Wrong credentials over HTTPS show that a device answered there,
                                // so the plain retry is skipped and the status is returned as is.
                                if (result.Item2 != PQZStatus.PQZ_WRONG_CREDENTIALS)
                                {

                                    // If this plain retry succeeds with a container, control falls
                                    // through to the manufacturing-name read with isUseHttps still
                                    // false.
                                    result = await Task.Run(() => PQZGateway.IdentifyDevice(url, FENROBEXApplication.IDENTIFY_DEVICE_TIMEOUT, false));
                                    if (result.Item2 != PQZStatus.OK)
                                    {
                                        return new Tuple<PQZStatus, string, ComponentUnitTypeEnum, bool>(result.Item2, null, ComponentUnitTypeEnum.G4, isUseHttps);
                                    }
                                    else if (result.Item1 == null)
                                    {
                                       return new Tuple<PQZStatus, string, ComponentUnitTypeEnum, bool>(PQZStatus.DEVICE_NOT_FOUND_AT_URL, null, ComponentUnitTypeEnum.G4, isUseHttps);
                                    }

                                }
                                else
                                {
                                       return new Tuple<PQZStatus, string, ComponentUnitTypeEnum, bool>(result.Item2, null, ComponentUnitTypeEnum.G4, isUseHttps);
                                }
                            }
                            else if (result.Item1 == null)
                            {
                                       return new Tuple<PQZStatus, string, ComponentUnitTypeEnum, bool>(PQZStatus.DEVICE_NOT_FOUND_AT_URL, null, ComponentUnitTypeEnum.G4, isUseHttps);
                            }
                            else
                            {
                                // Trace: the G4 probe fails and the G6 HTTPS probe returns OK with
                                // a container, so this flag is set and deviceName stays null,
                                // since the product type is read only on the G4 path.
                                isUseHttps = true;//in this case we success to connect to device and use https as default securityInfo.
                            }
                  }
                  else
                  {
                        // G4 success path: the product type parameter becomes the returned device
                        // name, and a missing value ends the probe with MISSING_CONFIG.
                        identificationResult = result.Item1;

                        if (!identificationResult.TryGetConfigurationValue<string>(
                            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PRODUCT_TYPE), out deviceName))

                        {
                                       return new Tuple<PQZStatus, string, ComponentUnitTypeEnum, bool>(PQZStatus.MISSING_CONFIG, null, ComponentUnitTypeEnum.G4, isUseHttps);
                        }
                  }

                  // Every successful path reaches this point with a non-null container in
                  // result.Item1.
                  identificationResult = result.Item1;
                  if (!identificationResult.TryGetConfigurationValue(
                              StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MANUFACTURING_NAME), out string deviceUnitTypeStr))
                  {
                                 return new Tuple<PQZStatus, string, ComponentUnitTypeEnum, bool>(PQZStatus.MISSING_CONFIG, null, ComponentUnitTypeEnum.G4, isUseHttps);
                  }

                  // The parse result is ignored. If the manufacturing name does not match an enum
                  // member, deviceUnitType keeps the enum's default value and the status is still
                  // OK.
                  Enum.TryParse(deviceUnitTypeStr, out ComponentUnitTypeEnum deviceUnitType);
                  
                  return new Tuple<PQZStatus, string, ComponentUnitTypeEnum, bool>(PQZStatus.OK, deviceName, deviceUnitType, isUseHttps);
             }
             catch (Exception)
             {
                    // Any exception during probing, including one from a probe's result, comes
                    // back as Unknown with HTTPS reported as false.
                    return new Tuple<PQZStatus, string, ComponentUnitTypeEnum, bool>(PQZStatus.Unknown, null, ComponentUnitTypeEnum.G4, false);
             }

         }

 
        /// <summary>
        /// Connects to the device and, on success, publishes the gateway as the application's
        /// general gateway before loading its configuration map. The returned status is the connect
        /// status if connecting failed, otherwise the LoadConfMap status.
        /// </summary>
        public async static Task<PQZStatus> TryConnectAndConfRefresh(DeviceInfo deviceInfo, bool isDeviceAlreadyLogined, bool isAdminCradentials,
                                                                     bool isNeedToTryConnectAgainIfFailed = true)
        {
            PQZStatus status = PQZStatus.OK;
            try
            {
               Tuple<PQZStatus, DeviceConnectionGateway> result = await TryConnectToDevice(deviceInfo, isDeviceAlreadyLogined,isAdminCradentials, 
                                                                                                        isNeedToTryConnectAgainIfFailed);
               status = result.Item1;
               if (status == PQZStatus.OK)
               {
                      // Set before the configuration map loads, so it stays true even if
                      // LoadConfMap later fails.
                      deviceInfo.IsConnectedAlready = true;

                      DeviceConnectionGateway connectionGateway = result.Item2;
                      // Published before LoadConfMap runs; a later call with
                      // isDeviceAlreadyLogined true reuses this same instance through
                      // TryConnectToDevice.
                      FENROBEXApplication.Instance.GeneralConnectionGateway = connectionGateway;

                      status = await connectionGateway.LoadConfMap();
                      if (status == PQZStatus.OK)
                      {
                             return status;
                      }
               }

          }
          catch(Exception)
          {
               // Exceptions from connecting or loading become Unknown instead of reaching the
               // caller.
               return PQZStatus.Unknown;
          }
            return status;
        }

        /// <summary>
        /// Chooses the gateway, copies identity and transport from deviceInfo and opens a session.
        /// For some failures on G5 and G6 class units it retries once over HTTPS.
        /// </summary>
        private async static Task<Tuple<PQZStatus, DeviceConnectionGateway>> TryConnectToDevice(DeviceInfo deviceInfo, bool isDeviceAlreadyLogined,
                                                                                                     bool isAdminCradentials, bool isNeedToTryConnectAgainIfFailed)
        {
            
            // The unit type comes from the stored product type and decides both the gateway class
            // and whether the HTTPS retry is allowed.
            ComponentUnitTypeEnum unitType = DeviceInfo.GetUnitType(deviceInfo.ProductType);
            DeviceConnectionGateway connectionGateway = null;
            PQZStatus status;

            if (!isDeviceAlreadyLogined)
            {
                switch (unitType)
                {
                   case ComponentUnitTypeEnum.G4:
                   {
                      connectionGateway = new G4DeviceConnectionGateway();
                   }
                   break;
                   
                   case ComponentUnitTypeEnum.PORTABLE:
                   {
                       connectionGateway = new PortableDeviceConnectionGateway();
                   }
                   break;

                   case ComponentUnitTypeEnum.G5:
                   {
                       connectionGateway = new G5DeviceConnectionGateway();
                   }
                   break;

                   // All three G6 variants share one gateway class.
                   case ComponentUnitTypeEnum.G6A:
                   case ComponentUnitTypeEnum.G6:
                   case ComponentUnitTypeEnum.G6T:
                   {
                       connectionGateway = new G6DeviceConnectionGateway();
                   }
                   break;
                }
            }
            else
            {
                // Reuses the gateway published by TryConnectAndConfRefresh instead of creating a
                // new one, so its stored state carries over into the new session.
                connectionGateway = (DeviceConnectionGateway)FENROBEXApplication.Instance.GeneralConnectionGateway;
            }

            connectionGateway.DeviceID = deviceInfo.ID;
            connectionGateway.DeviceSerialNum = deviceInfo.SerialNumber;
            // The first attempt always uses the stored transport flag.
            connectionGateway.IsHttps = deviceInfo.IsUseSSL;

            status = await connectionGateway.ConnectToDevice(deviceInfo, isAdminCradentials); ;
            // The retry is skipped for success, ALREADY_CONNECTED and any credential or
            // login-permission rejection, since a device did answer in those cases. It is also
            // skipped for G4 and PORTABLE units. Other failures, such as a network error on a G6,
            // qualify.
            if (((status != PQZStatus.OK) && (status != PQZStatus.ALREADY_CONNECTED)
                && (status != PQZStatus.PQZ_WRONG_CREDENTIALS)) && (unitType != ComponentUnitTypeEnum.G4)
                 && (unitType != ComponentUnitTypeEnum.PORTABLE) && status != PQZStatus.WRONG_CREDENTIALS
                 && status != PQZStatus.LOGIN_CONFIGURATION_NOT_ALLOWED)
            {
                      // Only a device stored as plain transport is retried, so the flag flips from
                      // false to true and the second attempt goes over HTTPS.
                      if (isNeedToTryConnectAgainIfFailed && !deviceInfo.IsUseSSL)
                      {
                             connectionGateway.IsHttps = !(deviceInfo.IsUseSSL);
                             status = await connectionGateway.ConnectToDevice(deviceInfo, isAdminCradentials); ;
                             if (status == PQZStatus.OK)
                             {
                                 // Trace: a G6 stored with IsUseSSL false fails over plain
                                 // transport and then connects over HTTPS, so deviceInfo.IsUseSSL
                                 // becomes true and later connections start with HTTPS.
                                 deviceInfo.IsUseSSL = connectionGateway.IsHttps;
                             }
                             else
                             {
                                 // On a failed retry the gateway goes back to the stored
                                 // transport, so later requests do not keep using the untried
                                 // HTTPS setting.
                                 connectionGateway.IsHttps = deviceInfo.IsUseSSL;
                             }
                      }
             }
   

           return new Tuple<PQZStatus, DeviceConnectionGateway>(status, connectionGateway);
        }

        /// <summary>
        /// Opens a session at deviceInfo.IPAddress with either the regular or the admin
        /// credentials. A non-OK transport status is returned unchanged. Otherwise the status of
        /// the first response record is returned, and session state is stored only when that record
        /// is an OK operation response.
        /// </summary>
        public virtual async Task<PQZStatus> ConnectToDevice(DeviceInfo deviceInfo, bool isAdminCradentials)
        {
            // The URL is set before the request is built, and HandleReconnection later reads it
            // back to reopen the session.
            URL = deviceInfo.IPAddress;
            string userName;
            string password;

            if (!isAdminCradentials)
            {
               userName = deviceInfo.UserName;
               password = deviceInfo.Password;
            }
            else
            {
               userName = deviceInfo.AdminUserName;
               password = deviceInfo.AdminPassword;
            }


            FENROBEXRequest request = CreateOpenSessionRequest(userName, password, isAdminCradentials);


            // The open-session request always goes over the Binary connection type with its own
            // timeout, whatever type later requests use.
            Tuple<FENROBEXResponse, PQZStatus> resAndStatus = await SendRequestResponseAsync(request, FENROBEXApplication.Instance.OPEN_SESSION_TIMEOUT, GatewayConnectionTypeEnum.Binary, false);
            if (resAndStatus.Item2 == PQZStatus.OK)
            {
                   FENROBEXResponse response = resAndStatus.Item1; //first one is open session response
                   FENROBEXRecordBase record = response.GetRecord(0);

                   if (record is OperationResponseRecord)
                   {
                          OperationResponseRecord operationResponseRecord = record as OperationResponseRecord;
                          if (operationResponseRecord.Status == PQZStatus.OK)
                          {
                                 ExtractSessionID(operationResponseRecord);
                                 // Even after an admin login, this base version stores the regular
                                 // user name and password from deviceInfo, which
                                 // HandleReconnection later reads through GetRegularCredentials.
                                 UpdateCredentials(deviceInfo);
                                 ConnectionState = FENROBEXConnectionState.Connected;
                          }

                          return operationResponseRecord.Status; //return the status,not success only if session already exist.
                   }
                   else if (record is ErrorRecord)
                   {
                          ErrorRecord error = record as ErrorRecord;
                          return error.Status;
                   }

                          // A first record that is neither an operation response nor an error
                          // record is reported as Unknown.
                          return PQZStatus.Unknown;
           }

           return resAndStatus.Item2;
        }

        /// <summary>
        /// Builds a one-record request for opening a session. It carries DELAY_LOGIN false and the
        /// user name and password, and it adds SETTINGS_RIGHTS set to 1 only for admin credentials.
        /// </summary>
        public override FENROBEXRequest CreateOpenSessionRequest(string user, string pswrd, bool isAdminCradentials)
        {
               ConfigurationParameterAndValueContainer paramAndValContainer = new ConfigurationParameterAndValueContainer();
               paramAndValContainer.AddParamWithValue(StandardConfigurationEnum.DELAY_LOGIN, false);
               paramAndValContainer.AddParamWithValue(StandardConfigurationEnum.SET_USERNAME, user);
               paramAndValContainer.AddParamWithValue(StandardConfigurationEnum.SET_PASSWORD, pswrd);

               if (isAdminCradentials)
               {
                   // Without this parameter the session is opened with regular rights;
                   // HandleReconnection always builds its request with isAdminCradentials false.
                   paramAndValContainer.AddParamWithValue(StandardConfigurationEnum.SETTINGS_RIGHTS, (byte)1);
               }

               OperationRequestRecord operationRequestRecord = new OperationRequestRecord(null,
                                                               OperationType.OPEN_SESSION, paramAndValContainer);


               FENROBEXRequest request = new FENROBEXRequest();
               request.AddRecord(operationRequestRecord);
               return request;
        }


        /// <summary>
        /// The base returns null instead of a tuple. IdentifyDeviceAsync reads Item1 and Item2 from
        /// the result, so any gateway used there needs to return a tuple.
        /// </summary>
        public virtual Tuple<ConfigurationParameterAndValueContainer, PQZStatus> IdentifyDevice(string url, TimeSpan timeout, bool isHttps)
        {
            return null;
        }

        /// <summary>
        /// Sends a request and turns authentication failures into recovery steps. NOT_AUTHENTICATED
        /// leads to a reconnect unless the state is already NotConnected or marked as wrong
        /// credentials. A demand for admin rights leads to an admin reconnection. Network failures
        /// are counted toward dropping the connection state. Any status outside these cases returns
        /// the original response unchanged.
        /// </summary>
        public async override Task<Tuple<FENROBEXResponse, PQZStatus>> SendResponseAsync(FENROBEXRequest request, TimeSpan timeout, bool isFromRefresh = false,
            GatewayConnectionTypeEnum gatewayConnectionTypeEnum = default(GatewayConnectionTypeEnum))
        {
            Tuple<FENROBEXResponse, PQZStatus> originalResToStatus;

            try
            {
                originalResToStatus = await SendRequestResponseAsync(request, timeout, gatewayConnectionTypeEnum, true);
                if(originalResToStatus.Item2 == PQZStatus.OK)
                {
                        // Any transport success ends a streak of network failures.
                        _numOfRepeatedConnectionFails = 0;
                        FENROBEXResponse response = originalResToStatus.Item1;
                        // An empty response or one with no records skips the record checks and is
                        // returned at the end as is.
                        if (response != null && response.RecordsCount > 0)
                        {
                              FENROBEXRecordBase record = response.GetRecord(0);

                              #region error record

                              // Only the first record is inspected; statuses in later records
                              // never trigger recovery here.
                              if (record is ErrorRecord)
                              {
                                       ErrorRecord error = record as ErrorRecord;

                                       switch (error.Status)
                                       {
                                            case PQZStatus.NOT_AUTHENTICATED:
                                            {
                                               // Trace: after five network failures the state is
                                               // NotConnected, so a NOT_AUTHENTICATED reply then
                                               // returns the original response without another
                                               // reopen attempt.
                                               if (ConnectionState != FENROBEXConnectionState.FailedToConnectDueToWrongCradentials && ConnectionState != FENROBEXConnectionState.NotConnected)
                                               {
                                                         return await Reconnect(request, timeout, isFromRefresh, originalResToStatus, gatewayConnectionTypeEnum);
                                               }

                                            }
                                            // Without a reconnect this break falls through to
                                            // returning the original response.
                                            break;

                                            case PQZStatus.WRONG_CREDENTIALS:
                                            case PQZStatus.LOGIN_CONFIGURATION_NOT_ALLOWED:
                                            {
                                                     return originalResToStatus;
                                            }

                                           // The admin reconnection runs on the thread pool, and
                                           // its tuple is returned as this call's result.
                                           case PQZStatus.RIGHT_ADMIN_CONFIGURATIONS_REQUIRED:
                                           {
                                                    return await Task.Run(() => HandleReconnectionWithAdminCredntials(request, timeout, originalResToStatus));
                                           }


                                           default:
                                           break;
                                        }  
                              }

                              #endregion
                              #region InstantDataRecord

                              else if (record is InstantDataRecord)
                              {
                                      InstantDataRecord instEvenetRecord = record as InstantDataRecord;

                                      if (instEvenetRecord.MeasurementContainer != null && instEvenetRecord.MeasurementContainer.Count > 0)
                                      {
                                             // The status of the first measurement in the record
                                             // stands for the whole record.
                                             PQZStatus status = instEvenetRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues().First().Status;
                                             switch (status)
                                             {
                                                 case PQZStatus.NOT_AUTHENTICATED:
                                                 {
                                                      if (ConnectionState != FENROBEXConnectionState.FailedToConnectDueToWrongCradentials && ConnectionState != FENROBEXConnectionState.NotConnected)
                                                      {
                                                              return await Reconnect(request, timeout, isFromRefresh, originalResToStatus, gatewayConnectionTypeEnum);
                                                      }
                                                      break;
                                                 }

                                                 case PQZStatus.WRONG_CREDENTIALS:
                                                 {
                                                          return originalResToStatus;
                                                 }

                                                 default:
                                                 break;
                                              }
                                     }
                              }

                              #endregion

                               #region InstantConfigurationRecord
                                  else if (record is InstantConfigurationRecord)
                                  {
                                         InstantConfigurationRecord instEvenetRecord = record as InstantConfigurationRecord;

                                         if (instEvenetRecord.Configuration != null && instEvenetRecord.Configuration.Count > 0)
                                            {
                                                   // As with measurements, the first configuration
                                                   // value's status stands for the whole record.
                                                   PQZStatus status = instEvenetRecord.Configuration.GetAllConfigurationsParameterAndValues().First().Status;
                                                   switch (status)
                                                   {
                                                       case PQZStatus.NOT_AUTHENTICATED:
                                                           {
                                                              if (ConnectionState != FENROBEXConnectionState.FailedToConnectDueToWrongCradentials && ConnectionState != FENROBEXConnectionState.NotConnected)
                                                              {

                                                                 bool isNeedToRetryWithNormalCradentials = false;
                                                                 // For a G4 gateway, a NOT_AUTHENTICATED reply to a
                                                                 // set-configuration request goes to the admin
                                                                 // reconnection instead of a regular session reopen.
                                                                 if(this is G4DeviceConnectionGateway && request.GetRecord(0) is SetInstantConfigurationRecord)
                                                                 {
                                                                             isNeedToRetryWithNormalCradentials = true; 
                                                                 }

                                                                 if(!isNeedToRetryWithNormalCradentials)
                                                                 {
                                                                   return await Reconnect(request, timeout, isFromRefresh, originalResToStatus, gatewayConnectionTypeEnum);
                                                                 }
                                                                 else
                                                                 {
                                                                    return await Task.Run(() => HandleReconnectionWithAdminCredntials(request, 
                                                                                                                                      timeout, originalResToStatus));
                                                                 }
                                                              }
                                                               break;
                                                            }

                                                         case PQZStatus.WRONG_CREDENTIALS:
                                                         {
                                                                return originalResToStatus;
                                                         }
                                                         default:
                                                         break;
                                                    }
                                            }
                                    }

                                #endregion

                                #region Default

                                    else
                                    {
                                           // Any other record type is returned without status
                                           // checks.
                                           return originalResToStatus;
                                    }

                                    #endregion
                                }

                                return originalResToStatus;
                }

                                #region original Response not success

                                else
                                {
                                             // A transport-level NOT_AUTHENTICATED follows the
                                             // same guard as the record-level one.
                                             if (originalResToStatus.Item2 == PQZStatus.NOT_AUTHENTICATED)
                                             {
                                                        if (ConnectionState != FENROBEXConnectionState.FailedToConnectDueToWrongCradentials && ConnectionState != FENROBEXConnectionState.NotConnected)
                                                        {
                                                                   return await Reconnect(request, timeout, isFromRefresh, originalResToStatus, gatewayConnectionTypeEnum);
                                                        }  
                                                        return originalResToStatus;
                                             }
                                             else if(originalResToStatus.Item2 == PQZStatus.RIGHT_ADMIN_CONFIGURATIONS_REQUIRED)
                                             {
                                                   return await Task.Run(() => HandleReconnectionWithAdminCredntials(request, timeout, originalResToStatus));
                                             }
                                             else if (originalResToStatus.Item2 == PQZStatus.FILE_TRANSFER_CANCELED)
                                             {
                                                   // A canceled transfer neither counts as a failure
                                                   // nor resets the counter, so a failure streak
                                                   // survives it.
                                                   return originalResToStatus;
                                             }
                                             else if (originalResToStatus.Item2 == PQZStatus.ETHERNET_ERROR || originalResToStatus.Item2 == PQZStatus.DEVICE_NOT_FOUND_AT_URL)
                                             {
                                                   // Trace: four ETHERNET_ERROR results in a row leave
                                                   // the counter at 4. The fifth makes it 5, which
                                                   // exceeds 4, so the state becomes NotConnected and
                                                   // the counter starts again at 0.
                                                   _numOfRepeatedConnectionFails++;
                                                   if (_numOfRepeatedConnectionFails > 4)
                                                   {
                                                          ConnectionState = FENROBEXConnectionState.NotConnected;
                                                          _numOfRepeatedConnectionFails = 0;
                                                   }
                                                   return originalResToStatus;
                                             }
                                             else
                                             {
                                                   // Any other failure status breaks the streak.
                                                   _numOfRepeatedConnectionFails = 0;
                                                   return originalResToStatus;
                                             }
                                  }
                                 #endregion
            }
            catch (System.Net.WebException)
            {
                     // A WebException thrown during sending is reported as device not found, while
                     // any other exception is reported as a network fault.
                     return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.DEVICE_NOT_FOUND_AT_URL);

            }
            catch(Exception)
            {
                     return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.NETWORK_FAULT);

            }

        }

        /// <summary>
        /// Lets only one reconnection run at a time per gateway. A caller that arrives while one is
        /// running gets CONNECTION_BUSY with no response instead of waiting.
        /// </summary>
        private async Task<Tuple<FENROBEXResponse, PQZStatus>> Reconnect(FENROBEXRequest request, TimeSpan timeout, bool isFromRefresh, Tuple<FENROBEXResponse, PQZStatus> originalResToStatus,
                GatewayConnectionTypeEnum gatewayConnectionTypeEnum)
        {
            if (!_isReconnecting)
            {
                _isReconnecting = true;

                Tuple<FENROBEXResponse, PQZStatus> reconnectionResToStatus = originalResToStatus;
                try
                {
                     // Task.Run waits for the async HandleReconnection to finish. If it throws,
                     // the exception is swallowed and the original response is returned.
                     reconnectionResToStatus = await
                                           Task.Run(() => HandleReconnection(request, timeout, originalResToStatus, gatewayConnectionTypeEnum, isFromRefresh));
                }
                catch (Exception)
                {
                }


                // Cleared on every path after the attempt, including the swallowed exception, so a
                // later call can reconnect again.
                _isReconnecting = false;
                return reconnectionResToStatus;
            }
            else
            {
                return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.CONNECTION_BUSY);
            }
        }

        /// <summary>
        /// Opens a new session with the stored regular credentials and, on success, resends the
        /// original request with the new session ID. The state is set to NotConnected first and
        /// stays so until the new session opens. It is then promoted to Connected unless the
        /// credentials were marked wrong meanwhile.
        /// </summary>
        protected async override Task<Tuple<FENROBEXResponse, PQZStatus>> HandleReconnection(FENROBEXRequest request, TimeSpan timeout, Tuple<FENROBEXResponse, PQZStatus> originalResToStatus,  
                                     GatewayConnectionTypeEnum gatewayConnectionTypeEnum, bool isFromRefresh = false)
        {

          // Setting NotConnected first means a NOT_AUTHENTICATED reply from another request does
          // not start a nested reconnect while this one runs.
          ConnectionState = FENROBEXConnectionState.NotConnected;

          string url = base.URL; //keep url to after sign up to new session
          // The reopen always uses the regular credentials stored at connect time, never the admin
          // pair.
          GetRegularCredentials(out string userName, out string password);

          // Without a URL there is nothing to reopen, so the caller gets its original response
          // back and the state stays NotConnected.
          if (url != null)
          {
                FENROBEXRequest openSessionRequest = CreateOpenSessionRequest(userName, password, false);

                // The open-session request uses the Binary type and its own timeout, like
                // ConnectToDevice.
                Tuple<FENROBEXResponse, PQZStatus> resAndStatus = SendResponse(openSessionRequest, FENROBEXApplication.Instance.OPEN_SESSION_TIMEOUT, GatewayConnectionTypeEnum.Binary, false);
                if (resAndStatus.Item2 == PQZStatus.OK)
                {
                       FENROBEXResponse response = resAndStatus.Item1; //first one is open session response
                       FENROBEXRecordBase record = response.GetRecord(0);

                       #region ErrorRecord

                       if (record is ErrorRecord)
                       {
                              ErrorRecord error = record as ErrorRecord;
                              // Only credential and login-permission rejections mark the
                              // wrong-credentials state; other error records return their status
                              // and leave the state NotConnected.
                              if (error.Status == PQZStatus.LOGIN_CONFIGURATION_NOT_ALLOWED || error.Status == PQZStatus.WRONG_CREDENTIALS)
                              {
                                  HandleWrongCradetials();
                              }


                              return new Tuple<FENROBEXResponse, PQZStatus>(null, error.Status);
                       }
                       #endregion

                       else if (record is OperationResponseRecord)
                       {

                                OperationResponseRecord operationResponseRecord = record as OperationResponseRecord;
                                if (operationResponseRecord.Status == PQZStatus.OK)
                                {
                                       await ClosePreviousSession();
                                       ExtractSessionID(operationResponseRecord);

                                       // A wrong-credentials mark set elsewhere during the reopen
                                       // is kept instead of being overwritten with Connected.
                                       if (ConnectionState != FENROBEXConnectionState.FailedToConnectDueToWrongCradentials)
                                       {
                                              ConnectionState = FENROBEXConnectionState.Connected;
                                       }
                                       // If no session ID was extracted, the request is resent
                                       // with whatever ID it already carried.
                                       if(SessionID != null)
                                       {
                                            request.SessionID = SessionID.Value;
                                       }

                                       // The resend result, whatever its status, becomes the
                                       // result of the whole reconnection.
                                       return  SendResponse(request, timeout, gatewayConnectionTypeEnum, true);
                                  }
                                  else if (operationResponseRecord.Status == PQZStatus.LOGIN_CONFIGURATION_NOT_ALLOWED || operationResponseRecord.Status == PQZStatus.WRONG_CREDENTIALS)
                                  {
                                         HandleWrongCradetials();
                                   }

                                   // This tuple is the open-session reply, whose transport status
                                   // is OK; the rejected operation status is only inside its
                                   // record.
                                   return resAndStatus;

                        }
                        else
                        {
                               return new Tuple<FENROBEXResponse, PQZStatus>(null, PQZStatus.Unknown);
                        }
                  }

                      // A transport failure while reopening is returned as that failure, and the
                      // state stays NotConnected.
                      return resAndStatus;

            }
            else
            {

                 return originalResToStatus;
            }
        }

        /// <summary>
        /// The base returns null, which SendResponseAsync passes on to its caller as the result.
        /// </summary>
        public virtual Tuple<FENROBEXResponse, PQZStatus> HandleReconnectionWithAdminCredntials(FENROBEXRequest request, TimeSpan timeout, Tuple<FENROBEXResponse, PQZStatus> originalResToStatus)
        {
            return null;
        }

        /// <summary>
        /// Returns the pair stored by UpdateCredentials; before any successful connect both are
        /// null.
        /// </summary>
        public virtual void GetRegularCredentials(out string userName, out string password)
        {
                userName = UserName;
                password = Password;
        }

        protected virtual void UpdateCredentials(DeviceInfo deviceInfo)
        {
            UserName = deviceInfo.UserName;
            Password = deviceInfo.Password;
        }


        /// <summary>
        /// This state stops SendResponseAsync from starting reconnects until ConnectToDevice or a
        /// successful reopen sets another state.
        /// </summary>
        protected virtual void HandleWrongCradetials()
        {
              ConnectionState = FENROBEXConnectionState.FailedToConnectDueToWrongCradentials;

        }

        /// <summary>
        /// Base stubs for the time-sync and time settings screens. The time-sync loaders return
        /// null instead of a task, while the time settings load and set methods complete with OK.
        /// </summary>
        public virtual Task<PQZStatus> LoadTimeSyncConfsSettings()
        { return null; }
        public virtual Task<PQZStatus> SetTimeSyncSettingsWindowConfs() { return null; }

        public virtual Dictionary<ConfigurationParameterBase, ConfValueAndState> GetTimeSyncSettingsWindowConfValState() { return null; }

        public virtual Task<Tuple<PQZStatus, PQZDateTime>> LoadDeviceTime() { return null; }

        public virtual async Task<PQZStatus> LoadTimeConfsSettings() { return PQZStatus.OK; }

        public virtual async Task<PQZStatus> SetTimeSettingsWindowConfs() { return PQZStatus.OK; }

        public virtual Dictionary<ConfigurationParameterBase, ConfValueAndState> GetTimeSettingsWindowConfValState() { return null; }

        /// <summary>
        /// Returns true as soon as one entry has IsUpdated set, which ChangeToUpdatedStatus does; a
        /// null or empty map gives false.
        /// </summary>
        public bool IsConfChanged(Dictionary<ConfigurationParameterBase, ConfValueAndState> confToValStateMap)
        {
            if (confToValStateMap != null)
            {
                foreach (var i in confToValStateMap)
                {
                    if (i.Value.IsUpdated == true)
                    { return true; }
                }
            }

            return false;
        }

        /// <summary>
        /// The position is stored as its decimal string, so position 3 becomes "3".
        /// </summary>
        public static string FromSpinnerPosToConfVal(int pos)
        {
            return (pos.ToString());
        }

        /// <summary>
        /// Inverse of FromSpinnerPosToTopologyConfVal for the five listed topologies. Any other
        /// value selects position 0.
        /// </summary>
        public static int FromConfTopologyValToSpinnerPos(byte topologyVal)
        {
            switch ((TopologyEnum)topologyVal)
            {
                case TopologyEnum.Split_phase_270: return 2;
                case TopologyEnum.Wye_277: return 4;
                case TopologyEnum.Delta_120_under60Hz_1phaseLoad: return 0;
                case TopologyEnum.Delta_120_above60Hz_2phaseLoad: return 3;
                case TopologyEnum.Wye_120: return 1;
                default: return 0;
            }
        }

        /// <summary>
        /// Trace: position 2 gives the Split_phase_270 byte, and FromConfTopologyValToSpinnerPos
        /// turns that byte back into 2. An unknown position yields the raw byte 0.
        /// </summary>
        public static byte FromSpinnerPosToTopologyConfVal(int topologyPos)
        {
            switch (topologyPos)
            {
                case 0: return (byte)TopologyEnum.Delta_120_under60Hz_1phaseLoad;
                case 1: return (byte)TopologyEnum.Wye_120;
                case 2: return (byte)TopologyEnum.Split_phase_270;
                case 3: return (byte)TopologyEnum.Delta_120_above60Hz_2phaseLoad;
                case 4: return (byte)TopologyEnum.Wye_277;
                default: return 0;
            }
        }

        /// <summary>
        /// Positions 0, 1 and 2 are 50, 60 and 400; any other position falls back to 50.
        /// </summary>
        public static double FromSpinnerPosToConfFrequencyVal(int spinnerPos)
        {
            switch (spinnerPos)
            {
                case 0: return 50;
                case 1: return 60;
                case 2: return 400;
                default: return 50;
            }
        }

        /// <summary>
        /// Exact comparison, so only 50, 60 and 400 map to their own positions. Trace: 55 gives
        /// position 0, which writes back as 50.
        /// </summary>
        public static int FromFrequencyValToSpinnerPos(double frequencyVal)
        {
            if (frequencyVal == 50)
            {
                return 0;
            }
            else if (frequencyVal == 60)
            {
                return 1;
            }
            else if (frequencyVal == 400)
            {
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// Positions 0 to 3 select VOLTAGE, SYSTEM, GPS_NMEA and NTP; any other position falls back
        /// to VOLTAGE.
        /// </summary>
        public static byte FromSpinnerPosToPQZConfTimeSourceVal(int spinnerPos)
        {
            switch (spinnerPos)
            {
                case 0: return (byte)PQZTimeSource.VOLTAGE;
                case 1: return (byte)PQZTimeSource.SYSTEM;
                case 2: return (byte)PQZTimeSource.GPS_NMEA;
                case 3: return (byte)PQZTimeSource.NTP;
                default: return (byte)PQZTimeSource.VOLTAGE;
            }
        }

        /// <summary>
        /// Works on raw byte values: 0, 4 and 5 map to positions 1, 2 and 3, and any other byte
        /// maps to position 0.
        /// </summary>
        public static int FromPQZConfTimeSourceToSpinnerPos(byte timeSourceConf)
        {
            switch (timeSourceConf)
            {
                case 0: return 1;
                case 4: return 2;
                case 5: return 3;
                default: return 0;
            }
        }

        /// <summary>
        /// -1 selects position 2; other values are cast to int, which truncates toward zero, so 1.0
        /// gives 1 and 0.7 gives 0.
        /// </summary>
        public static int FromConfPolarityValToSpinnerPos(float polarityVal)
        {
            if (polarityVal == -1)
            {
                return 2;
            }
            return (int)polarityVal;
        }

        /// <summary>
        /// Position 2 stands for polarity -1, and other positions pass through unchanged (0 gives
        /// 0, 1 gives 1). The reverse conversion maps -1 back to position 2.
        /// </summary>
        public static float FromPolaritySpinnerPosToConfVal(int polarityPos)
        {
            if (polarityPos == 2)
            {
                return -1;
            }
            return polarityPos;
        }

        /// <summary>
        /// The capacity byte is used directly as the position, so value 3 selects position 3.
        /// </summary>
        public static int FromConfFileCapacityValToSpinnerPos(byte fileCapacity)
        {
            return fileCapacity;
        }

        /// <summary>
        /// The mode byte is used directly as the position, with no range check.
        /// </summary>
        public static int FromConfPQZipModeValToSpinnerPos(byte pqzipMode)
        {
            return pqzipMode;
        }
     }
    #endregion
}

/*
 * Writes configuration parameters for a component, either one at a time or as a container, and
 * reads them back. A write first sets aside non-editable parameters. Under _setConfigurationLock
 * it then sends each remaining parameter to the device gateway, the data-access layer or neither,
 * depending on whether this instance is direct-device or external-DB and whether the parameter is
 * a device configuration. Accepted results clear the gateway parameter cache under
 * prmsInGatewayMapLock, update in-memory state, may reset gateway connections, raise
 * configuration-changed events and replace tag values; SetSpecialConfiguration then applies side
 * effects for particular standard parameters. GetLastConfiguration follows the same
 * device-or-database split for reads.
 */
#region Using Directives

using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Security;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.FileFetcher;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.RealTimeData;
using FENROBEX.Server.Managers.Tag;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using TelroLor;
using FENROBEX.Server.Components.Enums;
using System.Runtime.Remoting.Messaging;

#endregion

namespace FENROBEX.Server.Components
{
    /// <summary>
    /// Represents a micro-service: contains all functions that a MS has
    /// </summary>
    public partial class FENROBEXPhysicalComponent : FENROBEXLocalComponent
    {
        #region Set Configuration Function
        /// <summary>
        /// Used to set a new configuration parameter.
        /// </summary>
        /// <param name="configurationParameterAndValue">The new configuration parameter</param>
        /// <param name="generatedBy">indicates by whom generated the event, user, system, auto,..</param>
        /// <param name="timestamp">The execution time</param>
        /// <returns>Returns the configuration that was set</returns>
        public override ConfigurationParameterAndValue SetConfiguration(ConfigurationParameterAndValue configurationParameterAndValue, PQZDateTime timestamp, string generatedBy = "")
        {
            if (configurationParameterAndValue == null)
            {
                throw new ArgumentNullException("Parameter is null");
            }
            // generatedBy is only used as the origin recorded on the configuration-changed events
            // raised below, so an empty value is replaced by the System name rather than stored
            // blank.
            if (string.IsNullOrEmpty(generatedBy))
            {
                generatedBy = GeneratedByEnum.System.ToString();
            }

            string utName = "";
            // The unit type name is used for the editability check, while routing below reads
            // UnitType directly or the destination modules list.
            utName = UnitType;
            // Stays null unless the parameter is not editable; it then references the caller's own
            // object, so setting its Status at the end marks the object this method returns.
            ConfigurationParameterAndValue confAndValSetStatus = null;
            // Holds only what the gateway or data layer accepted; every later step (cache clearing
            // aside) runs on this container, so if it stays empty no events are raised and no tags
            // are updated.
            ConfigurationParameterAndValueContainer resConfParameters = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterAndValueContainer confParameters = new ConfigurationParameterAndValueContainer();
            // Parameters to be written through DeviceGateway; after the gateway call this variable
            // holds the gateway's returned container instead.
            ConfigurationParameterAndValueContainer deviceDBConfParameters = new ConfigurationParameterAndValueContainer();
            // Parameters to be written by the data layer; for non-direct instances the gateway
            // results are appended to it before the write.
            ConfigurationParameterAndValueContainer extDBConfParameters = new ConfigurationParameterAndValueContainer();

            List<ConfigurationParameterBase> confParameterBaseList = new List<ConfigurationParameterBase>();
            // oldConfigurationValues and newConfigurationValues are filled in step with
            // confParameterBaseList, so index i of each list refers to the same tag parameter.
            List<FENROBEX.Data.Common.Values.BaseValue> oldConfigurationValues = new List<FENROBEX.Data.Common.Values.BaseValue>();
            List<FENROBEX.Data.Common.Values.BaseValue> newConfigurationValues = new List<FENROBEX.Data.Common.Values.BaseValue>();

            bool hasTags = false;
            bool isChange = false;
            bool isReportRequiresDevice = false;
            bool isFilesRequiresDevice = false;

            // The current data-fetch flag later decides, for an instance that is neither
            // direct-device nor external-DB, whether a device parameter goes through the gateway
            // or straight to the data layer.
            TryGetLastConfiguration(StandardConfigurationEnum.IS_DATA_FETECH_ENABLED, out isReportRequiresDevice);
            TryGetLastConfiguration(StandardConfigurationEnum.IS_SEND_PARAMETERS_TO_CS_ENABLED, out isFilesRequiresDevice);

            StandardConfiguration standardConfiguration = configurationParameterAndValue.ConfigurationParameter as StandardConfiguration;

            // The license limit is checked only when data fetching is being turned on; turning it
            // off or setting any other parameter skips this block.
            if (standardConfiguration != null && standardConfiguration.ParameterEnum == StandardConfigurationEnum.IS_DATA_FETECH_ENABLED)
            {
                FENROBEX.Data.Common.Values.FENROBEXValue<bool> isEnabledToBeSet = configurationParameterAndValue.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<bool>;
                if (isEnabledToBeSet != null && isEnabledToBeSet.Value == true)
                {
                    int numberOfElspecs;
                    int numberOfNonElspecs;
                    // The two counts are compared against separate license limits, chosen by
                    // IsInnerBrand below.
                    SolsaVelsManager.Instance.GetNumberOfComponentsType(out numberOfElspecs, out numberOfNonElspecs);

                    if (IsInnerBrand == true)
                    {
                        // Because the test is >=, a count equal to the limit is already refused:
                        // with a limit of 5 and a count of 5 the method returns a new false value
                        // with a license status, stores nothing, raises no event and leaves the
                        // caller's object untouched.
                        if (numberOfElspecs >= FENROBEXLicenseManager.Instance.MaxNumberOfDorratorAutoFetchingComponents)
                            return new ConfigurationParameterAndValue(StandardConfigurationEnum.IS_DATA_FETECH_ENABLED, new FENROBEX.Data.Common.Values.FENROBEXValue<bool>(false, FENROBEXType.BOOL)) { Status = PQZStatus.MaxNumberOfDorratorAutoFetchingLicenseUtilized };
                    }
                    else
                    {
                        // Same refusal for the other group of components, compared against the
                        // non-inner limit but returning the same status value as the inner branch.
                        if (numberOfNonElspecs >= FENROBEXLicenseManager.Instance.MaxNumberOfNonDorratorAutoFetchingComponents)
                            return new ConfigurationParameterAndValue(StandardConfigurationEnum.IS_DATA_FETECH_ENABLED, new FENROBEX.Data.Common.Values.FENROBEXValue<bool>(false, FENROBEXType.BOOL)) { Status = PQZStatus.MaxNumberOfDorratorAutoFetchingLicenseUtilized };
                    }

                }
            }

            if (standardConfiguration != null)
            {
                // The four connection password parameters are encrypted before the editability
                // check and routing, so the gateway, the data layer, the events and the returned
                // object all carry the encrypted string instead of the text the caller passed.
                if (standardConfiguration.ParameterEnum == StandardConfigurationEnum.SECURITY_VPN_CONNECTION_PASSWORD
                    || standardConfiguration.ParameterEnum == StandardConfigurationEnum.SECURITY_VPN_CONNECTION_ACCOUNT_PASSWORD
                    || standardConfiguration.ParameterEnum == StandardConfigurationEnum.SECURITY_FTP_CONNECTION_PASSWORD
                    || standardConfiguration.ParameterEnum == StandardConfigurationEnum.SECURITY_FTP_CONNECTION_ACCOUNT_PASSWORD)
                {
                    FENROBEX.Data.Common.Values.FENROBEXValue<string> pwdValue = configurationParameterAndValue.ConfigurationValue as FENROBEX.Data.Common.Values.FENROBEXValue<string>;
                    // A value of any other type for these parameters is passed on unchanged.
                    if (pwdValue != null)
                    {
                        string hash = FENROBEX.Security.Encryption.EncryptWithTripleDES(pwdValue.Value);
                        // UpdateValue changes the caller's object in place, which is also the
                        // object returned at the end.
                        configurationParameterAndValue.UpdateValue(new FENROBEX.Data.Common.Values.FENROBEXValue<string>(hash, FENROBEXType.STRING));
                    }
                }
            }

            //Check if the parameter is editable and importnat event
            if (FENROBEXConfigurationManager.Instance.IsConfigurationEditable(configurationParameterAndValue.ConfigurationParameter, utName) == false)
            {
                // A non-editable parameter is kept aside and never added to confParameters, so the
                // whole locked write section below is skipped for it.
                confAndValSetStatus = configurationParameterAndValue;   //Status of this parameter was set to not editable...
            }
            else
            {
                confParameters.Add(configurationParameterAndValue);     //Status of this parameter was set to editable...
            }
            #region smart voltage level changes
            StandardConfiguration sConfiguration = configurationParameterAndValue.ConfigurationParameter as StandardConfiguration;
            // Any request for COM_IS_VOLTAGE_LEVEL_NEEDED, whatever its value and even when not
            // editable, clears _isVoltageLevelNeeded, which stops
            // SetConfigurationWithoutIsValidChange from calling SetVoltageLevel again.
            if (sConfiguration != null && sConfiguration.ParameterEnum == StandardConfigurationEnum.COM_IS_VOLTAGE_LEVEL_NEEDED)
            {
                this._isVoltageLevelNeeded = false;
            }
            #endregion
            // Only an editable parameter reaches the store; confParameters holds at most the one
            // parameter here.
            if (confParameters.Count > 0)
            {
                //We must lock here to disable setting a configuration parameters to the DAL and Gateway in the same time
                //with other threads.
                lock (_setConfigurationLock)
                {
                    var deviceTypesStr = string.Empty;
                    bool isConfDevice = false;
                    // COM_DESTINATION_CONFIGURATION_MODULES holds unit type names separated by
                    // '$'; when present, they decide whether the parameter is a device
                    // configuration instead of this component's own UnitType.
                    if (!this.TryGetLastConfiguration(StandardConfigurationEnum.COM_DESTINATION_CONFIGURATION_MODULES, out deviceTypesStr))
                    {
                        // A failed read is reset to empty so the UnitType fallback below applies.
                        deviceTypesStr = string.Empty;
                    }
                    if (deviceTypesStr != string.Empty)
                    {
                        string[] _unitTypes = deviceTypesStr.Split('$');
                        // For a value of "A$B", unit type A is checked first and B only if A does
                        // not report the parameter as a device configuration; the first match ends
                        // the loop.
                        foreach (var _unitType in _unitTypes)
                        {
                            if (FENROBEXConfigurationManager.Instance.IsConfigurationDevice(configurationParameterAndValue.ConfigurationParameter, _unitType))
                            {
                                isConfDevice = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        isConfDevice = FENROBEXConfigurationManager.Instance.IsConfigurationDevice(configurationParameterAndValue.ConfigurationParameter, UnitType);
                    }


                    //Check if the parameter is a device configuration or external configuration parameter
                    if (_isDirectDevice)     //This is the Instance that is connected to the device. Always enters here...
                    {
                        if (isConfDevice)
                        {
                            deviceDBConfParameters.Add(configurationParameterAndValue);
                        }
                    }
                    else if (_isExternalDB)
                    {
                        if (!isConfDevice)
                        {
                            extDBConfParameters.Add(configurationParameterAndValue);
                        }
                    }
                    else
                    {
                        if (isConfDevice && isReportRequiresDevice)
                        {
                            deviceDBConfParameters.Add(configurationParameterAndValue);
                        }
                        else
                        {
                            extDBConfParameters.Add(configurationParameterAndValue);
                        }
                    }

                    // Without a gateway the device list is passed on as built, unsent.
                    if (DeviceGateway != null)
                    {
                        //This is the device configuration container, that will be returned to the caller:
                        deviceDBConfParameters = DeviceGateway.SetConfigurations(deviceDBConfParameters);
                    }

                    // This check uses UnitType only, not the destination modules list, so it can
                    // differ from isConfDevice above; when it selects the else branch only
                    // deviceDBConfParameters is read and extDBConfParameters is not written.
                    if (_isDirectDevice == false && !FENROBEXConfigurationManager.Instance.IsConfigurationDevice(configurationParameterAndValue.ConfigurationParameter, UnitType))
                    {
                        // Gateway results are merged into the data layer batch so the stored
                        // configuration includes what the device accepted.
                        extDBConfParameters.AddRange(deviceDBConfParameters);
                        bool isElectricalConfsChanged;
                        // The timestamp is passed as ticks; isChange and isElectricalConfsChanged
                        // are set only on this path, so the else branch leaves isChange false.
                        resConfParameters = _DAL.SetConfigurationAllTogetherInChunks(extDBConfParameters, timestamp.TicksTelroLor, out isChange, out isElectricalConfsChanged);
                        if (isElectricalConfsChanged)
                        {
                            // An electrical configuration change makes the data-fetcher manager
                            // update its fetching parameters for this component with the same
                            // timestamp.
                            FENROBEXDataFetcherManager.Instance.UpdateFetchingPrmDueToConfsChange(this, timestamp);
                        }
                    }
                    else
                    {
                        foreach (ConfigurationParameterAndValue confParValue in deviceDBConfParameters)
                        {
                            // Only gateway results with status OK count as accepted; others are
                            // left out of resConfParameters and produce no event.
                            if (confParValue.Status == PQZStatus.OK)
                            {
                                resConfParameters.Add(confParValue);
                            }
                        }
                    }
                }
            }

            if (isChange)
            {
                // The gateway parameter cache is cleared under the write lock so readers holding
                // prmsInGatewayMapLock never see it half-cleared; the finally releases the lock
                // even if clearing throws.
                prmsInGatewayMapLock.EnterWriteLock();

                try
                {
                    ClearGatewayPrmsCache();
                }
                finally
                {
                    prmsInGatewayMapLock.ExitWriteLock();
                }
            }

            if (resConfParameters.Count > 0)
            {
                bool resetGatewayByPrms = false;
                bool resetGatewayByFileFetcher = false;
                // Two lists of parameters whose change needs a reconnect: one for the measurement
                // gateway and one for the file fetcher.
                List<ConfigurationParameterBase> gatewayResetConnPrmsList = GetGatewayConfigurationsForResetConnection(CustomConfigurationEnum.Measurement_XXMs);
                List<ConfigurationParameterBase> gatewayResetConnFileFetcherList = GetGatewayConfigurationsForResetConnection(CustomConfigurationEnum.FileFetcher_XXMs);

                foreach (ConfigurationParameterAndValue config in resConfParameters)
                {
                    // Each accepted parameter is applied to this component's in-memory state
                    // before events are raised below.
                    UpdateConfigurationChangesInSystem(config);
                    if (FENROBEXTagManager.Instance.IsConfigurationIsTag(config.ConfigurationParameter) == true)
                    {
                        hasTags = true;
                        confParameterBaseList.Add(config.ConfigurationParameter);
                        // The value recorded as old is the ConfigurationValue of the caller's
                        // object, that is the requested value, while the new one is the value
                        // returned by the store.
                        oldConfigurationValues.Add(configurationParameterAndValue.ConfigurationValue);
                        newConfigurationValues.Add(config.ConfigurationValue);
                    }

                    // Parameters are matched by ParameterCode; once a flag is set, later
                    // parameters skip the lookup.
                    if (resetGatewayByPrms == false && gatewayResetConnPrmsList.Exists(p => p.ParameterCode.Equals(config.ConfigurationParameter.ParameterCode)))
                    {
                        resetGatewayByPrms = true;
                    }
                    if (resetGatewayByFileFetcher == false && gatewayResetConnFileFetcherList.Exists(p => p.ParameterCode.Equals(config.ConfigurationParameter.ParameterCode)))
                    {
                        resetGatewayByFileFetcher = true;
                    }
                }
                // The measurement reset stops real-time parameters and closes the connection, then
                // reactivates real-time requests and forces a file scan; each step has its own try
                // so a throw in one does not skip the next.
                if (resetGatewayByPrms && DeviceGateway != null)
                {
                    try
                    {
                        StopRealTimeParameters();
                        DeviceGateway.CloseConnection();
                    }
                    catch(Exception ex)
                    {
                    }
                    try
                    {
                        FENROBEXRealTimeDataManager.Instance.ActiveAgainTheRequests(this);
                    }
                    catch(Exception ex)
                    {
                    }
                    try{
                        FENROBEXFileFetcherManager.Instance.TryToForceScan(this);
                    }
                    catch (Exception ex)
                    {
                    }
                }

                // The file-fetch reset closes only FileFetchGateway; the forced scan here sits
                // outside any try, so an exception from it reaches the caller.
                if (resetGatewayByFileFetcher && FileFetchGateway != null)
                {
                    try
                    {
                        FileFetchGateway.CloseConnection();
                    }
                    catch (Exception ex)
                    {
                    }
                    FENROBEXFileFetcherManager.Instance.TryToForceScan(this);
                }
            }

            if (resConfParameters.Count > 0)
            {
                // One configuration-changed event per accepted parameter, carrying its code and
                // its value as text; the event time is the current UTC time, not the timestamp
                // argument.
                foreach (ConfigurationParameterAndValue confChanged in resConfParameters.GetAllConfigurationsParameterAndValues())
                {
                    //Raise a configuration event
                    List<string> eventArgs = new List<string>();
                    eventArgs.Add(confChanged.ConfigurationParameter.ParameterCode);
                    string val = GetConfigurationValueAsString(confChanged);

                    
                    eventArgs.Add(val);
                    SystemEvent confEvent = new SystemEvent(_compID, EventClass.EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_CONFIGURATION_CHANGED, PQZDateTime.UtcNowTelroLor, eventArgs, (byte)EventSeverity.Info, string.Empty, generatedBy);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(confEvent);
                }

                // All tag changes are passed in one call, with the three lists aligned by index.
                if (hasTags)
                {
                    FENROBEXTagManager.Instance.ReplaceComponentValue(_compID, confParameterBaseList, oldConfigurationValues, newConfigurationValues);
                }
            }

            if (confAndValSetStatus != null)
            {
                // The NotEditable status is set only after all other work, on the caller's object
                // itself.
                confAndValSetStatus.Status = PQZStatus.NotEditable;
            }

            // Special side effects run on the caller's object whether or not it was editable,
            // stored or sent to a device.
            SetSpecialConfiguration(configurationParameterAndValue);

            // The caller's object is returned rather than the stored result, so its Status shows
            // only NotEditable or the status it already carried.
            return configurationParameterAndValue;
        }

        /// <summary>
        /// Batch version of SetConfiguration with the same steps, except that it has no license
        /// check and no password encryption, routes by UnitType only, and writes to the data layer
        /// whenever the instance is not direct-device.
        /// </summary>
        public override FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer SetConfigurations(FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer confParameters, PQZDateTime timestamp, string generatedBy = "")
        {
            if (confParameters == null)
            {
                throw new ArgumentNullException("Parameters are null");
            }
            if (string.IsNullOrEmpty(generatedBy))
            {
                generatedBy = GeneratedByEnum.System.ToString();
            }

            string utName = "";
            utName = UnitType;
            ConfigurationParameterAndValueContainer resConfParameters = new ConfigurationParameterAndValueContainer();
            // Parameters refused as not editable; they are used at the end as keys into the
            // caller's container to mark those entries.
            List<ConfigurationParameterBase> notChangedConfParameters = new List<ConfigurationParameterBase>();

            ConfigurationParameterAndValueContainer allowedConfParameters = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterAndValueContainer deviceDBConfParameters = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterAndValueContainer extDBConfParameters = new ConfigurationParameterAndValueContainer();

            List<ConfigurationParameterBase> confParameterBaseList = new List<ConfigurationParameterBase>();
            List<FENROBEX.Data.Common.Values.BaseValue> oldConfigurationValues = new List<FENROBEX.Data.Common.Values.BaseValue>();
            List<FENROBEX.Data.Common.Values.BaseValue> newConfigurationValues = new List<FENROBEX.Data.Common.Values.BaseValue>();

            bool hasTags = false;
            bool isChange = false;
            bool isReportRequiresDevice = false;
            bool isFilesRequiresDevice = false;
            // Declared here rather than inside the lock so the whole batch shares one value set by
            // the single data-layer call.
            bool isElectricalConfsChanged = false;

            TryGetLastConfiguration(StandardConfigurationEnum.IS_DATA_FETECH_ENABLED, out isReportRequiresDevice);
            TryGetLastConfiguration(StandardConfigurationEnum.IS_SEND_PARAMETERS_TO_CS_ENABLED, out isFilesRequiresDevice);

            //Check if the parameter is editable and importnat event
            foreach (ConfigurationParameterAndValue confValue in confParameters)
            {
                // Every parameter is checked for editability on its own, so one refused parameter
                // does not stop the others from being written.
                if (FENROBEXConfigurationManager.Instance.IsConfigurationEditable(confValue.ConfigurationParameter, utName) == false)
                {
                    notChangedConfParameters.Add(confValue.ConfigurationParameter);   //Status of this parameter was set to not editable...
                }
                else
                {
                    allowedConfParameters.Add(confValue);     //Status of this parameter was set to editable...
                }
                #region smart voltage level changes
                StandardConfiguration sConfiguration = confValue.ConfigurationParameter as StandardConfiguration;
                // As in the single-parameter version, any COM_IS_VOLTAGE_LEVEL_NEEDED entry clears
                // the flag regardless of its value or editability.
                if (sConfiguration != null && sConfiguration.ParameterEnum == StandardConfigurationEnum.COM_IS_VOLTAGE_LEVEL_NEEDED)
                {
                    this._isVoltageLevelNeeded = false;
                }
                #endregion
            }

            if (allowedConfParameters.Count > 0)
            {
                //We must lock here to disable setting a configuration parameters to the DAL and Gateway in the same time
                //with other threads.
                lock (_setConfigurationLock)
                {
                    foreach (ConfigurationParameterAndValue confValue in allowedConfParameters)
                    {
                        //Check if the parameter is a device configuration or external configuration parameter
                        bool isConfDevice = FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confValue.ConfigurationParameter, UnitType);
                        if (_isDirectDevice)
                        {
                            if (isConfDevice)
                            {
                                deviceDBConfParameters.Add(confValue);
                            }
                        }
                        else if (_isExternalDB)
                        {
                            if (!isConfDevice)
                            {
                                extDBConfParameters.Add(confValue);
                            }
                        }
                        else if (isConfDevice && isReportRequiresDevice)
                        {
                            deviceDBConfParameters.Add(confValue);
                        }
                        else
                        {
                            extDBConfParameters.Add(confValue);
                        }
                    }
                    if (DeviceGateway != null)
                    {
                        // The whole device list goes to the gateway in one call, and the returned
                        // container replaces it.
                        deviceDBConfParameters = DeviceGateway.SetConfigurations(deviceDBConfParameters);//This is a device configuration container, that will be returned to the caller
                    }
                    // A non-direct instance always writes to the data layer, including the gateway
                    // results, regardless of whether the parameters are device configurations.
                    if (_isDirectDevice == false)
                    {
                        extDBConfParameters.AddRange(deviceDBConfParameters);
                        resConfParameters = _DAL.SetConfigurationAllTogetherInChunks(extDBConfParameters, timestamp.TicksTelroLor, out isChange, out isElectricalConfsChanged);

                        if (isElectricalConfsChanged)
                        {
                            FENROBEXDataFetcherManager.Instance.UpdateFetchingPrmDueToConfsChange(this, timestamp);
                        }
                    }
                    else
                    {
                        // A direct-device instance counts only gateway results with status OK as
                        // accepted and leaves isChange false.
                        foreach (ConfigurationParameterAndValue confParValue in deviceDBConfParameters)
                        {
                            if (confParValue.Status == PQZStatus.OK)
                            {
                                resConfParameters.Add(confParValue);
                            }
                        }
                    }
                }
            }
            // Cleared under the same write lock as in the single-parameter version, with release
            // guaranteed by the finally.
            if (isChange)
            {
                prmsInGatewayMapLock.EnterWriteLock();

                try
                {
                    ClearGatewayPrmsCache();
                }
                finally
                {
                    prmsInGatewayMapLock.ExitWriteLock();
                }
            }
            if (resConfParameters.Count > 0)
            {
                // An exception anywhere in this block ends it without reaching the caller;
                // in-memory updates and tag entries gathered before the throw are kept, and the
                // tag lists collected so far are still passed to the tag manager below.
                try
                {
                    bool gatewayResetConnectionByPrmChange = false;
                    bool resetGatewayByFileFetcher = false;
                    List<ConfigurationParameterBase> gatewayResetConnPrmsList = GetGatewayConfigurationsForResetConnection(CustomConfigurationEnum.Measurement_XXMs);
                    List<ConfigurationParameterBase> gatewayResetConnFileFetcherList = GetGatewayConfigurationsForResetConnection(CustomConfigurationEnum.FileFetcher_XXMs);

                    foreach (ConfigurationParameterAndValue config in resConfParameters)
                    {
                        UpdateConfigurationChangesInSystem(config);

                        if (FENROBEXTagManager.Instance.IsConfigurationIsTag(config.ConfigurationParameter) == true)
                        {
                            hasTags = true;
                            confParameterBaseList.Add(config.ConfigurationParameter);
                            // The old value is looked up in the caller's container by parameter,
                            // so each accepted parameter is expected to be present there; the
                            // value found is the requested one.
                            oldConfigurationValues.Add(confParameters[config.ConfigurationParameter].ConfigurationValue);
                            newConfigurationValues.Add(config.ConfigurationValue);
                        }

                        if (gatewayResetConnectionByPrmChange == false && gatewayResetConnPrmsList.Exists(p => p.ParameterCode.Equals(config.ConfigurationParameter.ParameterCode)))
                        {
                            gatewayResetConnectionByPrmChange = true;
                        }
                        if (resetGatewayByFileFetcher == false && gatewayResetConnFileFetcherList.Exists(p => p.ParameterCode.Equals(config.ConfigurationParameter.ParameterCode)))
                        {
                            resetGatewayByFileFetcher = true;
                        }
                    }
                    if (gatewayResetConnectionByPrmChange && DeviceGateway != null)
                    {
                        try
                        {
                            StopRealTimeParameters();
                            DeviceGateway.CloseConnection();
                        }
                        catch
                        {
                        }
                        // Unlike the single-parameter version, these two calls are not guarded one
                        // by one; a throw from either ends the enclosing try.
                        FENROBEXRealTimeDataManager.Instance.ActiveAgainTheRequests(this);
                        FENROBEXFileFetcherManager.Instance.TryToForceScan(this);
                    }

                    if (resetGatewayByFileFetcher == true && FileFetchGateway != null)
                    {
                        try
                        {
                            FileFetchGateway.CloseConnection();
                        }
                        catch
                        {
                        }
                        FENROBEXFileFetcherManager.Instance.TryToForceScan(this);
                    }
                }
                catch
                {
                    
                }
            }

            if (resConfParameters.Count > 0)
            {
                foreach (ConfigurationParameterAndValue confChanged in resConfParameters.GetAllConfigurationsParameterAndValues())
                {
                    //Raise a configuration event
                    List<string> eventArgs = new List<string>();
                    eventArgs.Add(confChanged.ConfigurationParameter.ParameterCode);
                    // The event value is the value's ToString, not GetConfigurationValueAsString
                    // as in the single-parameter version.
                    eventArgs.Add(confChanged.ConfigurationValue.ToString());
                    SystemEvent confEvent = new SystemEvent(_compID, EventClass.EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_CONFIGURATION_CHANGED, PQZDateTime.UtcNowTelroLor, eventArgs, (byte)EventSeverity.Info, string.Empty, generatedBy);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(confEvent);
                }

                if (hasTags)
                {
                    FENROBEXTagManager.Instance.ReplaceComponentValue(_compID, confParameterBaseList, oldConfigurationValues, newConfigurationValues);
                }
            }

            //Add the parameters which were not set to Database with status: NOT_EDITABE
            foreach (ConfigurationParameterBase confNotChanged in notChangedConfParameters)
            {
                // Each refused parameter's entry in the caller's container is marked through the
                // indexer, after all events are raised.
                confParameters[confNotChanged].Status = PQZStatus.NotEditable;
            }

            // Every entry in the caller's container, refused ones included, goes through the
            // special side effects.
            SetSpecialConfiguration(confParameters);

            return confParameters;
        }

        /// <summary>
        /// Communicate with the Gateway, if the gateway is not connected, throws an exeption.
        /// </summary>
        /// <param name="req">The device request</param>
        /// <returns>The device response container</returns>
        internal FENROBEXResponse RequestDevice(FENROBEXRequest req)
        {
            // Stays null when the gateway call throws, including when DeviceGateway is null, so
            // callers receive null instead of an exception.
            FENROBEXResponse resp = null;
            try
            {
                // The request goes out with automatic connection selection and the RequestDevice
                // approach.
                resp = DeviceGateway.RequestDevice(req, true, false, GatewayConnectionTypeEnum.Auto, DeviceGatewayRequestAproach.RequestDevice);
            }
            catch (Exception ex)
            {

            }
            return resp;
        }

        internal FENROBEXResponse UpdateDeviceConfigurations(FENROBEXRequest req)
        {
            FENROBEXResponse resp = null;
            try
            {
                // Same as RequestDevice except for the SetDeviceConfiguration approach passed to
                // the gateway, and it also yields null on any exception.
                resp = DeviceGateway.RequestDevice(req, true, false, GatewayConnectionTypeEnum.Auto, DeviceGatewayRequestAproach.SetDeviceConfiguration);
            }
            catch (Exception ex)
            {

            }
            return resp;
        }

        public override void SetConfigurationWithoutIsValidChange(FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer confParameters, PQZDateTime timestamp, out bool isElectricalConfsChanged)
        {
            bool isConfsChanged;
            //We must lock here to disable setting a configuration parameters to the DAL and Gateway in the same time
            //with other threads.
            lock (_setConfigurationLock)
            {
                // The serial number comparison runs before the write below, against the
                // configuration as it was before this batch.
                RaiseSerialNumberChangedEvent(confParameters);
                // Writes straight to the data layer with no editability check, no gateway call, no
                // configuration events and no tag updates.
                _DAL.SetConfigurationAllTogetherInChunksWithoutIsValidChange(confParameters, timestamp.TicksTelroLor, out isConfsChanged, out isElectricalConfsChanged);
            }
            // The cache is cleared only when the data layer reports a change, under the same write
            // lock used by the other setters.
            if (isConfsChanged)
            {
                prmsInGatewayMapLock.EnterWriteLock();

                try
                {
                    ClearGatewayPrmsCache();
                }
                finally
                {
                    prmsInGatewayMapLock.ExitWriteLock();
                }
            }
            // While the flag is true, SetVoltageLevel runs on each call and its result decides
            // whether it runs again; once the flag is false it stays false unless set elsewhere.
            if (_isVoltageLevelNeeded)
            {
                _isVoltageLevelNeeded = SetVoltageLevel(confParameters, timestamp);
            }
            SetSpecialConfiguration(confParameters);
        }

        public void RaiseSerialNumberChangedEvent(FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer confParameters)
        {
            string newSerialNum;
            string oldSerialNum;
            // An event is raised only when both the new and the stored serial numbers are present,
            // non-empty and different: stored A1 and new A2 raise an event with arguments A1 then
            // A2, while an empty stored value raises none.
            if (confParameters.TryGetConfigurationValue(StandardConfigurationEnum.DEVICE_SERIAL_NUMBER, out newSerialNum) == true
                && TryGetLastConfiguration(StandardConfigurationEnum.DEVICE_SERIAL_NUMBER, out oldSerialNum) == true
                && !string.IsNullOrEmpty(oldSerialNum) && !string.IsNullOrEmpty(newSerialNum) && newSerialNum != oldSerialNum)
            {
                //Raise a configuration event
                SystemEvent confEvent = new SystemEvent(this.CompGuid, EventClass.EVENT_CLASSIFICATION_CUSTOM_SERVER_INFO_COMPONENT_SERIAL_NUMBER_CHANGED, PQZDateTime.UtcNowTelroLor, new List<string>() { oldSerialNum, newSerialNum }, (byte)EventSeverity.Info, string.Empty);
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(confEvent);
            }
        }

        public void SetSpecialConfiguration(FENROBEX.Data.Configurations.ConfigurationParameterAndValueContainer confParameters)
        {
            foreach (ConfigurationParameterAndValue item in confParameters)
            {
                // Each entry is handled on its own; entries that are not standard configurations
                // have no side effect.
                SetSpecialConfiguration(item);
            }
        }

        private void SetSpecialConfiguration(ConfigurationParameterAndValue confAndValue)
        {
            var standardConfiguration = confAndValue.ConfigurationParameter as StandardConfiguration;
            if (standardConfiguration != null)
            {
                if (standardConfiguration.ParameterEnum == StandardConfigurationEnum.COM_INPUT_CHANNELS_NOMINAL_VALUES)
                {
                    // The string value is parsed into parameter-of-unit entries that are inserted
                    // through the data layer; a value of another type makes the cast throw.
                    List<ParameterOfUnit> lstPOU = FENROBEX.Data.Measurements.ParameterOfUnit.ParameterOfUnitUtils.ReadParameterOfUnits(((FENROBEXValue<string>)confAndValue.ConfigurationValue).Value);
                    _DAL.InsertParameters(lstPOU);
                }
                else if (standardConfiguration.ParameterEnum == StandardConfigurationEnum.REPORT_PRM_STATUS_TYPE)
                {
                    // The stored byte is cast directly to the report status enum and kept in a
                    // field.
                    _reportPrmStatusType = (ReportPrmStatusEnum)((FENROBEXValue<byte>)confAndValue.ConfigurationValue).Value;
                }
                else if (standardConfiguration.ParameterEnum == StandardConfigurationEnum.REPORT_DISABLED_PRMS_LIST)
                {
                    // An empty list leaves the previous _reportDisabledPrmsList unchanged, so it
                    // cannot be cleared through this path.
                    if (confAndValue.ConfigurationValue.GetNumOfValues() != 0)
                    {
                        _reportDisabledPrmsList = ((FENROBEXValue<ListValuesContainer<string>>)confAndValue.ConfigurationValue).Value.ToList();
                    }
                }
                else if (standardConfiguration.ParameterEnum == StandardConfigurationEnum.SECURITY_FTP_CONNECTION_PASSWORD
                    || standardConfiguration.ParameterEnum == StandardConfigurationEnum.SECURITY_FTP_CONNECTION_ACCOUNT_PASSWORD)
                {
                    // A new FTP password moves FetchingDataStatus from Disable to Pending only
                    // when a scanner connection validates as OK; any other status is left as it
                    // is.
                    if (FetchingDataStatus == FetchingDataStatusEnum.Disable)
                    {
                        if (FENROBEXFileFetcherManager.Instance.ValidateConnection(this, FetchMethodEnum.Scanner) == PQZStatus.OK)
                        {
                            FetchingDataStatus = FetchingDataStatusEnum.Pending;
                        }
                    }
                }
                else if (standardConfiguration.ParameterEnum == StandardConfigurationEnum.SECURITY_VPN_CONNECTION_PASSWORD
                    || standardConfiguration.ParameterEnum == StandardConfigurationEnum.SECURITY_VPN_CONNECTION_ACCOUNT_PASSWORD)
                {
                    // A new VPN password moves FileFetcherStatus from Disable to Pending only when
                    // a downloader connection validates as OK.
                    if (FileFetcherStatus == FileFetcherStatusEnum.Disable)
                    {
                        if (FENROBEXFileFetcherManager.Instance.ValidateConnection(this, FetchMethodEnum.Downloader) == PQZStatus.OK)
                        {
                            FileFetcherStatus = FileFetcherStatusEnum.Pending;
                        }
                    }
                }
                else if (standardConfiguration.ParameterEnum == StandardConfigurationEnum.COM_IS_BACKUP_FILE)
                {
                    DoBackupFiles = (((FENROBEXValue<bool>)confAndValue.ConfigurationValue).Value);
                }
                else if (standardConfiguration.ParameterEnum == StandardConfigurationEnum.SYSTEM_INTERVAL_RECONNECT_ON_FAIL)
                {
                    // A new reconnect interval starts a background task that, while data fetching
                    // is enabled and the component is both scanning and downloading, sets data
                    // fetching off, waits two seconds and sets it on again through
                    // SetConfiguration; each turn goes through the license check, the lock and the
                    // events, and the loop repeats while both flags stay true.
                    Task.Run(() =>
                        {
                            if (this.GetLastConfiguration<bool>(StandardConfigurationEnum.IS_DATA_FETECH_ENABLED) == true)
                            {
                                while (IsComponentScanning == true && IsComponentDownloading == true)
                                {
                                    SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.IS_DATA_FETECH_ENABLED, new FENROBEX.Data.Common.Values.FENROBEXValue<bool>(false, FENROBEXType.BOOL)), PQZDateTime.NowTelroLor);
                                    Task.Delay(2000).Wait();
                                    SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.IS_DATA_FETECH_ENABLED, new FENROBEX.Data.Common.Values.FENROBEXValue<bool>(true, FENROBEXType.BOOL)), PQZDateTime.NowTelroLor);
                                }
                            }
                        });
                }
            }
        }

        #endregion

        #region Get Configuration Function

        public override ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confParameter, Guid? sessionID = null, string unitTypeExtensions = null)
        {
            ConfigurationParameterAndValue result = null;

            // Any status other than Started returns null without touching the gateway or the data
            // layer.
            if (CompStatus != ComponentStatus.Started)
                return result;

            if (confParameter is StandardConfiguration)
            {
                StandardConfiguration standardConf = (StandardConfiguration)confParameter;
                // Special configurations are answered first, using the session ID; only when that
                // fails is the gateway or data layer asked.
                if (!TryGetSpecialConfiguration(standardConf, sessionID, out result))
                {
                    // For a direct-device or external-DB instance, device configurations come from
                    // the gateway and all others from the data layer; a missing gateway throws
                    // rather than falling back.
                    if (_isDirectDevice || _isExternalDB)
                    {
                        //Check if the configuration should be read from the device
                        bool isConfDevice = FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confParameter, UnitType);
                        confParameter = StandardConfigurationMapping.Instance.GetParameterBase(standardConf.ParameterEnum);

                        if (isConfDevice)
                        {
                            if (this.DeviceGateway == null)
                            {
                                throw new Exception("Device gateway not exists!");
                            }
                            result = this.DeviceGateway.GetLastConfiguration(standardConf);
                        }
                        else
                        {
                            result = _DAL.GetLastConfiguration((ConfigurationParameterBase)standardConf);
                        }
                    }
                    else
                    {
                        //Check if the configuration should be read from the device
                        if (FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confParameter, UnitType))
                        {
                            if (this.DeviceGateway == null)
                            {
                                throw new Exception("Device gateway not exists!");
                            }
                            result = this.DeviceGateway.GetLastConfiguration(standardConf);
                        }
                        else
                        {
                            result = _DAL.GetLastConfiguration(confParameter);
                        }
                    }
                }
            }
            else
            {
                // For a non-standard parameter, a '$'-separated unitTypeExtensions list is checked
                // in order: for "X$Y" the gateway answers if X or Y marks the parameter as a
                // device configuration, otherwise the data layer does.
                if (unitTypeExtensions != null && string.IsNullOrEmpty(unitTypeExtensions) == false)
                {
                    var _listUTypes = unitTypeExtensions.Split('$').ToList();
                    foreach (var _uType in _listUTypes)
                    {
                        if (FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confParameter, _uType))
                        {
                            if (this.DeviceGateway == null)
                            {
                                throw new Exception("Device gateway not exists!");
                            }
                            result = this.DeviceGateway.GetLastConfiguration(confParameter);
                            return result;
                        }
                    }
                    result = _DAL.GetLastConfiguration(confParameter);
                }
                else
                {
                    //Check if the configuration should be read from the device
                    if (FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confParameter, UnitType))
                    {
                        if (this.DeviceGateway == null)
                        {
                            throw new Exception("Device gateway not exists!");
                        }
                        result = this.DeviceGateway.GetLastConfiguration(confParameter);
                        return result;
                    }
                    result = _DAL.GetLastConfiguration(confParameter);
                }
            }

            return result;
        }

        #endregion

    }
}

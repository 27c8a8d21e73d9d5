/*
 * Reads configuration values for this component from one of three sources: the
 * TryGetSpecialConfiguration lookup, the device gateway, or the data access layer in _DAL. For
 * standard parameters the special lookup usually runs first, and only a miss reaches the other
 * sources. When _isDirectDevice or _isExternalDB is set, most typed overloads skip the special
 * lookup and ask FENROBEXConfigurationManager whether the parameter lives on the device, using
 * DeviceGateway if so and _DAL otherwise. Batch overloads first answer what they can from the
 * special lookup, then send the remaining parameters to _DAL in one call and merge the results.
 * Typed overloads unwrap values by casting the stored value to FENROBEXValue<T>.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Server.Managers.Configurations;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using static FENROBEX.Server.DataBase.DBFramework.DataAgents.DataAgent;
using TelroLor;
using FENROBEX.Data;
using FENROBEX.Data.RecordsContainer;
using System.Collections;
using System.Runtime.InteropServices;

using Npgsql;
using System.ServiceProcess;

namespace FENROBEX.Server.Components
{
    public partial class FENROBEXPhysicalComponent : FENROBEXLocalComponent
    {
        /// <summary>
        /// Returns null and a zero timeStamp unless the component is Started. A standard parameter
        /// tries the special lookup first, and its result is returned as is. A non-standard
        /// parameter is routed by IsConfigurationDevice alone, without reading the direct-device or
        /// external-DB flags.
        /// </summary>
        public override ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confParameter, out long timeStamp)
        {
            // Only the _DAL calls write timeStamp, so values from the special lookup or the
            // gateway come back with 0.
            timeStamp = 0;
            ConfigurationParameterAndValue conf = null;


            // Callers get null rather than an exception when the component is not running.
            if (!(this.CompStatus == ComponentStatus.Started))
                return conf;

            if (confParameter is StandardConfiguration)
            {
                StandardConfiguration standard = confParameter as StandardConfiguration;
                // The special lookup always receives null and zeros for its last three arguments
                // in the "last value" overloads here. The time-range overloads below pass real
                // start and end values instead.
                if (!this.TryGetSpecialConfiguration(standard, null, out conf, 0, 0))
                {
                    if (_isDirectDevice || _isExternalDB)
                    {
                        bool isDevice = FENROBEXConfigurationManager.Instance.IsConfigurationDevice(standard, UnitType);
                        confParameter = StandardConfigurationMapping.Instance.GetParameterBase(standard.ParameterEnum);
                        if (isDevice)
                        {
                            // A device parameter with no gateway is an error here. The HashSet
                            // batch overload instead records such parameters with Undefind status.
                            if (DeviceGateway == null)
                                throw new Exception("Device gateway not exists!");

                            conf = DeviceGateway.GetLastConfiguration(standard);
                        }
                        else
                        {
                            // Non-device standard parameters in direct or external mode read from
                            // _DAL with the StandardConfiguration itself, and that call fills
                            // timeStamp.
                            conf = this._DAL.GetLastConfiguration(standard, out timeStamp);
                        }
                    }
                    else
                        conf = _DAL.GetLastConfiguration(confParameter, out timeStamp);
                }

            }
            else if (FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confParameter, UnitType))
            {
                // Reached only for non-standard parameters that the configuration manager marks as
                // device parameters for this UnitType.
                if (DeviceGateway == null)
                    throw new Exception("Device gateway not exists!");

                conf = DeviceGateway.GetLastConfiguration(confParameter);
            }
            else
                conf = _DAL.GetLastConfiguration(confParameter, out timeStamp);

            return conf;
        }



        /// <summary>
        /// Unlike the single-value overload, this one never checks CompStatus and never uses the
        /// device gateway. Special-lookup hits go straight into the result. Every other parameter,
        /// standard misses included, goes to _DAL in a single batch.
        /// </summary>
        public override Dictionary<ConfigurationParameterAndValue, long> GetLastConfigurationAndTime(IEnumerable<ConfigurationParameterBase> confParamList)
        {

            Dictionary<ConfigurationParameterAndValue, long> configurationAndTime = new Dictionary<ConfigurationParameterAndValue, long>();
            List<ConfigurationParameterBase> sourceConfig = new List<ConfigurationParameterBase>();

            foreach (ConfigurationParameterBase confParam in confParamList)
            {
                StandardConfiguration standardConf = confParam as StandardConfiguration;
                if (standardConf != null)
                {
                    ConfigurationParameterAndValue configurationParameter;
                    if (TryGetSpecialConfiguration(standardConf, null, out configurationParameter, 0, 0))
                    {
                        // long.MinValue marks a special-lookup value that has no Timestamp,
                        // keeping it distinct from any real time. Entries from _DAL carry whatever
                        // time the DAL returns.
                        long timeStamp = long.MinValue;
                        if (configurationParameter.Timestamp.HasValue)
                            timeStamp = configurationParameter.Timestamp.Value;

                        configurationAndTime.Add(configurationParameter, timeStamp);
                    }
                    else
                    {
                        sourceConfig.Add(confParam);
                    }
                }
                else
                {
                    sourceConfig.Add(confParam);
                }
            }

            // _DAL is called even when sourceConfig is empty. A null or empty reply adds nothing.
            Dictionary<ConfigurationParameterAndValue, long> sourceConfigurationAndTime = this._DAL.GetLastConfigurationAndTime(sourceConfig);
            if (sourceConfigurationAndTime != null && sourceConfigurationAndTime.Count > 0)
                configurationAndTime.AddRange(sourceConfigurationAndTime);

            return configurationAndTime;
        }

        /// <summary>
        /// Follows the same split as GetLastConfigurationAndTime, but keys the result by parameter
        /// and keeps only the value. If confParamList yields the same key twice, Dictionary.Add
        /// throws ArgumentException.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, BaseValue> GetLastConfiguration(IEnumerable<ConfigurationParameterBase> confParamList)
        {
            Dictionary<ConfigurationParameterBase, BaseValue> confParamAndValue = new Dictionary<ConfigurationParameterBase, BaseValue>();
            List<ConfigurationParameterBase> sourceConfig = new List<ConfigurationParameterBase>();

            foreach (ConfigurationParameterBase confParam in confParamList)
            {
                StandardConfiguration standardConf = confParam as StandardConfiguration;
                if (standardConf != null)
                {
                    ConfigurationParameterAndValue configurationParameter;
                    if (TryGetSpecialConfiguration(standardConf, null, out configurationParameter, 0, 0))
                    {
                        // The key is the caller's own parameter object, since standardConf is the
                        // same reference cast.
                        confParamAndValue.Add(confParam, configurationParameter.ConfigurationValue);
                    }
                    else
                    {
                        sourceConfig.Add(confParam);
                    }
                }
                else
                {
                    sourceConfig.Add(confParam);
                }
            }

            Dictionary<ConfigurationParameterBase, BaseValue> configurations = this._DAL.GetLastConfiguration(sourceConfig);
            if (configurations != null && configurations.Count > 0)
                confParamAndValue.AddRange(configurations);

            return confParamAndValue;
        }

        /// <summary>
        /// Maps the enum to its parameter through the StandardConfigurationMapping indexer, then
        /// forwards with a null second argument.
        /// </summary>
        public override ConfigurationParameterAndValue GetLastConfiguration(StandardConfigurationEnum confParameter)
        {

            ConfigurationParameterBase confParam = StandardConfigurationMapping.Instance[confParameter];
            return GetLastConfiguration(confParam, null);
        }


        /// <summary>
        /// Builds a fresh CustomConfiguration from the name and type for each call, then forwards
        /// it the same way as the enum overload above.
        /// </summary>
        public ConfigurationParameterAndValue GetLastConfiguration(CustomConfigurationEnum confParameterName, FENROBEXType configurationType)
        {
            CustomConfiguration configuration = new CustomConfiguration(confParameterName, configurationType);
            return GetLastConfiguration(configuration, null);
        }

        /// <summary>
        /// In direct-device or external-DB mode the special lookup is skipped entirely. Outside
        /// that mode, a miss in the special lookup falls back to _DAL.TryGetLastConfiguration. Its
        /// boolean result is discarded, and whatever it writes to val is returned.
        /// </summary>
        public override T GetLastConfiguration<T>(StandardConfigurationEnum confParameter)
        {
            ConfigurationParameterBase confParam = StandardConfigurationMapping.Instance[confParameter];
            if (_isDirectDevice || _isExternalDB)
            {
                bool isDevice = FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confParam, UnitType);
                if (isDevice)
                {
                    if (DeviceGateway != null)
                    {
                        // The cast throws InvalidCastException when the gateway's value is not a
                        // FENROBEXValue<T> at runtime.
                        return (T)((FENROBEXValue<T>)DeviceGateway.GetLastConfiguration(confParam).ConfigurationValue).Value;
                    }
                    else
                        throw new Exception("Device gateway not exists!");
                }
                else
                {
                    return this._DAL.GetLastConfiguration<T>(confParameter);
                }
            }

            StandardConfiguration configuration = confParam as StandardConfiguration;

            ConfigurationParameterAndValue configurationParameter;
            if (TryGetSpecialConfiguration(configuration, null, out configurationParameter, 0, 0))
                return (T)((FENROBEXValue<T>)configurationParameter.ConfigurationValue).Value;

            T val;
            this._DAL.TryGetLastConfiguration<T>(confParam, out val);
            return val;
        }

        /// <summary>
        /// Although this is a Try method, it throws when a device parameter has no gateway. It
        /// returns true for every gateway read without checking the value's status.
        /// </summary>
        public override bool TryGetLastConfiguration<T>(ConfigurationParameterBase confParameter, out T value)
        {
            value = default(T);
            if (_isDirectDevice || _isExternalDB)
            {
                bool isDevice = FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confParameter, UnitType);
                if (isDevice)
                {
                    if (DeviceGateway != null)
                    {
                        FENROBEXValue<T> configVal = (FENROBEXValue<T>)DeviceGateway.GetLastConfiguration(confParameter).ConfigurationValue;
                        value = configVal.Value;
                        return true;
                    }
                    else
                        throw new Exception("Device gateway not exist!");
                }
                else
                {
                    return this._DAL.TryGetLastConfiguration(confParameter, out value);
                }
            }
            
            StandardConfiguration configuration = confParameter as StandardConfiguration;
            // Only standard parameters are offered to the special lookup here, so custom
            // parameters go straight to _DAL.
            if (configuration != null)
            {
                ConfigurationParameterAndValue configurationParameter;
                if (TryGetSpecialConfiguration(configuration, null, out configurationParameter, 0, 0))
                {
                    FENROBEXValue<T> configVal = (FENROBEXValue<T>)configurationParameter.ConfigurationValue;
                    value = configVal.Value;
                    return true;
                }
            }

            return this._DAL.TryGetLastConfiguration(confParameter, out value);
        }

        /// <summary>
        /// Matches the base-parameter Try overload, except that a special-lookup hit is accepted
        /// only when its Status is not Undefind. An Undefind hit falls through to _DAL instead.
        /// </summary>
        public override bool TryGetLastConfiguration<T>(StandardConfigurationEnum confParameter, out T value)
        {
            value = default(T);
            ConfigurationParameterBase confParam = StandardConfigurationMapping.Instance[confParameter];

            if (_isDirectDevice || _isExternalDB)
            {
                bool isDevice = FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confParam, UnitType);
                if (isDevice)
                {
                    if (DeviceGateway != null)
                    {
                        FENROBEXValue<T> configVal = (FENROBEXValue<T>)DeviceGateway.GetLastConfiguration(confParam).ConfigurationValue;
                        value = configVal.Value;
                        return true;
                    }
                    else
                        throw new Exception("Device gateway not exist!");
                }
                else
                {
                    return this._DAL.TryGetLastConfiguration(confParameter, out value);
                }
            }

            StandardConfiguration configuration = confParam as StandardConfiguration;
            ConfigurationParameterAndValue configurationParameter;
            if (TryGetSpecialConfiguration(configuration, null, out configurationParameter, 0, 0))
            {
                // An Undefind special result is treated as a miss and falls through to _DAL, not
                // as a found value.
                if(configurationParameter.Status != PQZStatus.Undefind)
                {
                    FENROBEXValue<T> configVal = (FENROBEXValue<T>)configurationParameter.ConfigurationValue;
                    value = configVal.Value;
                    return true;
                }
            }

            return this._DAL.TryGetLastConfiguration(confParam, out value);
        }

        /// <summary>
        /// Only _isDirectDevice switches this overload into gateway routing; _isExternalDB is not
        /// consulted, unlike the enum overloads.
        /// </summary>
        public override T GetLastConfiguration<T>(CustomConfigurationEnum confParameter, FENROBEXType confType)
        {
            ConfigurationParameterBase confParam = new CustomConfiguration(confParameter, confType);

            if (_isDirectDevice)
            {
                bool isDevice = FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confParam, UnitType);
                if (isDevice)
                {
                    if (DeviceGateway != null)
                        return (T)((FENROBEXValue<T>)DeviceGateway.GetLastConfiguration(confParam).ConfigurationValue).Value;
                    else
                        throw new Exception("Device gateway not exist!");
                }
                else
                    return this._DAL.GetLastConfiguration<T>(confParam);
            }

            StandardConfiguration configuration = confParam as StandardConfiguration;

            ConfigurationParameterAndValue configurationParameter;
            if (TryGetSpecialConfiguration(configuration, null, out configurationParameter, 0, 0))
                return (T)((FENROBEXValue<T>)configurationParameter.ConfigurationValue).Value;

            return this._DAL.GetLastConfiguration<T>(confParam);
        }

        /// <summary>
        /// timeStamp is written only by the final _DAL call. The gateway path, the non-device path
        /// in direct or external mode, and a special-lookup hit all return with timeStamp still 0.
        /// </summary>
        public override T GetLastConfiguration<T>(StandardConfigurationEnum confParameter, out long timeStamp)
        {
            timeStamp = 0;
            ConfigurationParameterBase confParam = StandardConfigurationMapping.Instance[confParameter];

            if (_isDirectDevice || _isExternalDB)
            {
                bool isDevice = FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confParam, UnitType);
                if (isDevice)
                {
                    if (DeviceGateway != null)
                        return (T)((FENROBEXValue<T>)DeviceGateway.GetLastConfiguration(confParam).ConfigurationValue).Value;
                    else
                        throw new Exception("Device gateway not exist!");
                }
                else
                    return this._DAL.GetLastConfiguration<T>(confParam);
            }
            
            StandardConfiguration configuration = confParam as StandardConfiguration;

            ConfigurationParameterAndValue confParamAndVal;
            if (TryGetSpecialConfiguration(configuration, null, out confParamAndVal, 0, 0))
            {
                return (T)((FENROBEXValue<T>)confParamAndVal.ConfigurationValue).Value;
            }            
            return this._DAL.GetLastConfiguration<T>(confParam, out timeStamp);
        }

        /// <summary>
        /// Gives every requested parameter a NoValue placeholder, then splits the set into device
        /// and non-device groups. Device parameters are fetched with one gateway request.
        /// Non-device parameters are read one at a time through the three-argument overload, with
        /// sessionID and unitTypeExtensions passed through. Failures become status values rather
        /// than escaping, except for the early return when the component stops.
        /// </summary>
        public override ConfigurationParameterAndValueContainer GetLastConfiguration(HashSet<ConfigurationParameterBase> configurations, Guid? sessionID = null, string  unitTypeExtensions = null)
        {
            ConfigurationParameterAndValueContainer configSet = new ConfigurationParameterAndValueContainer();
            foreach (var config in configurations)
            {
                configSet.Add(config, new NoValue(config.ParameterType));
            }
            // A parameter with null Details gets key false and takes the non-device path. Groups
            // run in order of first appearance. If the non-device group comes first and the
            // component stops, the device group is never processed.
            var groups = configurations.GroupBy(p => { return (p.Details != null ? p.Details.IsDeviceParameter : false); });
            foreach (var group in  groups)
            {
                if (group.Key)
                {
                    
                    if (DeviceGateway == null)
                    {
                        foreach (var conf in group)
                        {
                            // Without a gateway, device parameters are recorded with Undefind
                            // status instead of throwing.
                            ConfigurationParameterAndValue val = new ConfigurationParameterAndValue(conf, PQZStatus.Undefind);
                            configSet.Add(val);
                        }
                        continue;
                    }

                    
                    // A separate container holding only this group's placeholders forms the
                    // request, so non-device parameters are never sent to the device.
                    ConfigurationParameterAndValueContainer config = new ConfigurationParameterAndValueContainer();
                    foreach (var conf in group)
                    {
                        config.Add(conf, new NoValue(conf.ParameterType));
                    }
                    // Any exception from opening the connection or from the request is caught
                    // below, so gateway failures do not propagate to the caller.
                    try
                    {
                        // An existing connection is reused; a new one is opened only when none
                        // exists.
                        if(!DeviceGateway.IsConnectionAlreadyExist())
                        {
                            DeviceGateway.TryOpenConnection();
                        }
                        
                        ConfigurationParameterAndValueContainer deviceConfig = DeviceGateway.OperationRequest(
                            OperationType.CommissionaRequestGetConfigurationParam,
                            config);                        

                        configSet.AddRange(deviceConfig);
                    }
                    catch (Exception)
                    {
                        foreach (var conf in config.GetAllConfigurationsParameterAndValues())
                        {
                            ConfigurationParameterAndValue val = new ConfigurationParameterAndValue(
                                conf.ConfigurationParameter,
                                new NoValue(conf.ConfigurationParameter.ParameterType),
                                PQZStatus.OK);
                            configSet.Add(val);
                        }
                    }


                }
                else
                {
                    foreach (var conf in group)
                    {
                        // Checked before each parameter, so a stop in mid-loop returns the
                        // container with the unread parameters still holding their NoValue
                        // placeholders.
                        if (this.CompStatus != ComponentStatus.Started)
                            return configSet;
                        ConfigurationParameterAndValue val;
                        try
                        {
                            val = GetLastConfiguration(conf, sessionID, unitTypeExtensions);
                            configSet.Add(val);
                        }
                        catch (Exception e)
                        {
                            // An OpenConnectionException gets its own status; any other exception
                            // becomes GeneralException. Either way the loop goes on to the next
                            // parameter.
                            if (e is OpenConnectionException)
                            {
                                val = new ConfigurationParameterAndValue(conf, PQZStatus.OpenConnectionException);
                            }
                            else
                            {
                                val = new ConfigurationParameterAndValue(conf, PQZStatus.GeneralException);
                            }
                            configSet.Add(val);
                        }
                        
                    }
                }
                
            }

            return configSet;
        }
        /// <summary>
        /// Passes the time range straight to _DAL, with no special or device lookup.
        /// </summary>
        public SystemElectricalMappingByTime GetElectricalConfigurationsMapping(long startTime, long endTime)
        {
           return  _DAL.GetElectricalConfigurationsMapping(startTime, endTime);
        }

        /// <summary>
        /// Forwards straight to _DAL, which fills all six out values. No special lookup or gateway
        /// is involved.
        /// </summary>
        public void GetLastElectricalConfigurations(
            out Dictionary<uint, ChannelTypeEnum> electricalChannels,
            out Dictionary<uint, uint> feederToNetwork,
            out Dictionary<uint, TopologyEnum> feederToTopology,
            out string networkToFeederAndFeedersWithoutNetXMLMapping,
            out List<uint> feedersWithoutNetwork, out List<uint> feedersNotEmpty)
        {
             _DAL.GetLastElectricalMapping(
                out electricalChannels,
                out feederToNetwork,
                out feederToTopology,
                out networkToFeederAndFeedersWithoutNetXMLMapping,
                out feedersNotEmpty,
                out feedersWithoutNetwork);
        }

        /// <summary>
        /// A special-lookup hit becomes a single entry covering the whole requested range, from
        /// start to end. Otherwise the _DAL history for the range is returned. This overload has no
        /// device-gateway path.
        /// </summary>
        public override List<ConfigurationValueAndTimes<BaseValue>> GetConfigurationByTime(
            ConfigurationParameterBase confParameter, long start, long end)
        {
            ConfigurationValueAndTimes<BaseValue> confValue;
            StandardConfiguration configuration = confParameter as StandardConfiguration;

            ConfigurationParameterAndValue confParamAndVal;
            if (TryGetSpecialConfiguration(configuration, null, out confParamAndVal, startTime: start, endTime: end))
            {
                confValue = new ConfigurationValueAndTimes<BaseValue>(confParamAndVal.ConfigurationValue,start, end);
                return new List<ConfigurationValueAndTimes<BaseValue>>() { confValue };
            }
            return this._DAL.GetConfigurationByTime(confParameter, start, end);

        }

        /// <summary>
        /// Special-lookup hits become one-interval lists spanning the range. Every other parameter
        /// is sent to _DAL in one call, and its entries are copied in one by one. A key that is
        /// already present makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetConfigurationByTime(
            List<ConfigurationParameterBase> paramList, long start, long end)
        {
            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> confParamAndVal =
                new Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>>();
            List<ConfigurationParameterBase> sourceConfig = new List<ConfigurationParameterBase>();

            foreach (ConfigurationParameterBase confParam in paramList)
            {
                StandardConfiguration standardConf = confParam as StandardConfiguration;
                if (standardConf != null)
                {
                    ConfigurationParameterAndValue configurationParameter;
                    if (TryGetSpecialConfiguration(standardConf, null, out configurationParameter, startTime: start, endTime: end))
                    {
                        // Keyed by standardConf, the same object as confParam, so keys match the
                        // caller's list.
                        confParamAndVal.Add(standardConf, new List<ConfigurationValueAndTimes<BaseValue>>()
                        {
                            new ConfigurationValueAndTimes<BaseValue>(configurationParameter.ConfigurationValue,start,end)
                        });
                    }
                    else
                    {
                        sourceConfig.Add(confParam);
                    }
                }
                else
                {
                    sourceConfig.Add(confParam);
                }
            }

            foreach (var config in this._DAL.GetConfigurationByTime(sourceConfig, start, end))
            {
                confParamAndVal.Add(config.Key, config.Value);
            }

            return confParamAndVal;

        }

        /// <summary>
        /// Resolves the enum and delegates to the single-parameter time-range overload, returning
        /// its list unchanged.
        /// </summary>
        public override List<ConfigurationValueAndTimes<BaseValue>> GetConfigurationByTime(
             long startTime, long endtime, StandardConfigurationEnum confParameter)
        {
            ConfigurationParameterBase confParam = StandardConfigurationMapping.Instance[confParameter];
            return GetConfigurationByTime(confParam, startTime, endtime);
        }

        /// <summary>
        /// In direct or external mode, a device parameter is read from the gateway for this one
        /// parameter over the range. The value comes from the first entry of the returned
        /// dictionary, and a null or empty reply throws. Non-device parameters in that mode use
        /// _DAL.GetLastConfiguration&lt;T&gt;. Otherwise the special lookup gets the range, and a
        /// miss uses _DAL.TryGetLastConfiguration with its boolean ignored.
        /// </summary>
        public override T GetConfigurationByTime<T>(StandardConfigurationEnum confParameter, long startTime, long endTime)
        {
            ConfigurationParameterBase confParam = StandardConfigurationMapping.Instance[confParameter];
          
            if (_isDirectDevice || _isExternalDB)
            {
                bool isDevice = FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confParam, UnitType);
                if (isDevice)
                {
                    if (DeviceGateway != null)
                    {
                        Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> confIDToContainer =
                           DeviceGateway.GetConfigurationsInTimeRange(new PQZDateTime(startTime), new PQZDateTime(endTime), new List<ConfigurationParameterBase> { confParam });
                        if(confIDToContainer != null && confIDToContainer.Count > 0)
                            return (T)((FENROBEXValue<T>)confIDToContainer.First().Value[confParam].ConfigurationValue).Value;

                        throw new Exception("param not exists in device gateway");
                    }
                    else
                        throw new Exception("Device gateway not exists!");
                }
                else
                    return this._DAL.GetLastConfiguration<T>(confParameter);
            }



            StandardConfiguration configuration = confParam as StandardConfiguration;

            ConfigurationParameterAndValue configurationParameter;
            if (TryGetSpecialConfiguration(configuration, null, out configurationParameter, startTime, endTime))
                return (T)((FENROBEXValue<T>)configurationParameter.ConfigurationValue).Value;

            T val;
            this._DAL.TryGetLastConfiguration<T>(confParam, out val);
            return val;
        }

        /// <summary>
        /// Forwards the range to _DAL with no special or device lookup.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetEnableConfigurationTypeByTime(long start, long end)
        {
            return _DAL.GetEnableConfigurationTypeByTime(start, end);
        }
    }
}

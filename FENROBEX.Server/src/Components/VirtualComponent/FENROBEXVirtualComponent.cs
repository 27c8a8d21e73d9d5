/*
 * Implements a virtual unit that keeps its configuration, compliance and event records in its own
 * DAL, while binary times, data availability and recalculation overlaps come from member units
 * resolved through SolsaVelsManager on each call. Configuration reads first ask
 * TryGetSpecialConfiguration, which computes values such as database size, binary time range and
 * electrical mapping, and go to the DAL only when it returns false. Writes through
 * SetConfigurations pass an editability check, are stored in chunks under _setConfigurationLock,
 * and then raise configuration events and tag updates. AddComponent and RemoveComp keep
 * _componentsIDs and the per-member event subscriptions in step, and RemoveComp also rewrites the
 * channel mapping so no slot points at the removed unit. Real-time data is reported as not
 * supported, and event queries are moved by the unit's TimeShift and the results moved back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.PowerQuality;
using FENROBEX.Server.DataBase;
using FENROBEX.Server.DataBase.ComponentDAL;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.Tag;
using System.Collections;
using System.Numerics;
using FENROBEX.Compression;
using FENROBEX.Data.Binary.Chunks.Data;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.DataBase.Data;
using System.Collections.Concurrent;
using MathNet.Numerics.Statistics;
using Polly;
using TelroLor;


namespace FENROBEX.Server.Components.VirtualComponent
{
    /// <summary>
    /// Most overrides either answer from the unit's own DAL or combine member answers. The
    /// combining uses the lowest value for availability, AND for data sufficiency, earliest and
    /// latest for binary times, and union for overlap intervals.
    /// </summary>
    public class FENROBEXVirtualComponent : FENROBEXLocalComponent
    {
        /// <summary>
        /// Member ids kept by AddComponent and RemoveComp and read by the overlap, data sufficiency
        /// and availability methods. Being a HashSet, adding a unit twice keeps one id. The binary
        /// start and end time queries do not read this set; they ask the DAL for the units that
        /// compose channels.
        /// </summary>
        private HashSet<Guid> _componentsIDs;

        #region Config Members

        /// <summary>
        /// A value that is not editable comes back with Status ConfigurationIsNotEditable rather
        /// than as an exception, because SetConfigurations marks it on the same object it returns.
        /// </summary>
        public override ConfigurationParameterAndValue SetConfiguration(ConfigurationParameterAndValue configurationParameterAndValue, PQZDateTime timestamp, string generatedBy = "")
        {
            ConfigurationParameterAndValueContainer tempContainer = new ConfigurationParameterAndValueContainer();
            tempContainer.Add(configurationParameterAndValue);
            // The single value goes through the batch path so that editability checks, events and
            // tag updates are applied in the same way. First() throws if the returned container is
            // empty, but SetConfigurations always returns the container it was given.
            ConfigurationParameterAndValue res = SetConfigurations(tempContainer, timestamp, generatedBy).GetAllConfigurationsParameterAndValues().First();
            return res;
        }


        /// <summary>
        /// Steps run in a fixed order: sort the batch into editable and not editable, store the
        /// editable part under the lock, apply side effects and collect tag changes for what was
        /// stored, raise one event per stored value, replace tag values, mark non-editable entries,
        /// then handle ParametersOfUnits. The caller's container is returned with statuses changed
        /// in place.
        /// </summary>
        public override ConfigurationParameterAndValueContainer SetConfigurations(ConfigurationParameterAndValueContainer confParameters, PQZDateTime timestamp, string generatedBy = "")
        {
            // Events raised for this batch record who made the change, and Manual is the default.
            if (string.IsNullOrEmpty(generatedBy))
            {
                generatedBy = GeneratedByEnum.Manual.ToString();
            }

            if (confParameters == null)
            {
                throw new ArgumentNullException("Parameters are null");
            }

            // UnitType is read once so that every editability check in this batch uses the same
            // unit type even if the property changes meanwhile.
            string unitType = string.Empty;
            unitType = UnitType;
            // tempContainer starts empty and is replaced only when something is editable, so a
            // batch with nothing editable skips the system update, event and tag steps entirely.
            ConfigurationParameterAndValueContainer tempContainer = new ConfigurationParameterAndValueContainer();
            List<ConfigurationParameterBase> confNotInEdit = new List<ConfigurationParameterBase>();
            ConfigurationParameterAndValueContainer editedConfigurations = new ConfigurationParameterAndValueContainer();
            List<ConfigurationParameterBase> tagParameters = new List<ConfigurationParameterBase>();
            List<BaseValue> currentTagValues = new List<BaseValue>();
            List<BaseValue> updatedTagValues = new List<BaseValue>();

            // isCfgTagChanged decides whether the tag manager is called at all. The two electrical
            // flags are filled by the DAL write.
            bool isCfgTagChanged = false;
            bool isElectricalConfsChanged = false;
            bool isNewElectricalVersion = false;
            foreach (ConfigurationParameterAndValue confAndVal in confParameters)
            {
                // A parameter that cannot be edited is not written. It is still returned to the
                // caller, marked as not editable further below.
                if (!FENROBEXConfigurationManager.Instance.IsConfigurationEditable(confAndVal.ConfigurationParameter, unitType))
                {
                    confNotInEdit.Add(confAndVal.ConfigurationParameter);
                }
                else
                {
                    editedConfigurations.Add(confAndVal);
                }
                StandardConfiguration standardConfiguration = confAndVal.ConfigurationParameter as StandardConfiguration;
                // A voltage level sent explicitly clears _isVoltageLevelNeeded, so
                // SetConfigurationWithoutIsValidChange no longer derives it. This happens even
                // when the value turns out not to be editable.
                if (standardConfiguration != null && standardConfiguration.ParameterEnum == StandardConfigurationEnum.STD_VOLTAGE_LEVEL)
                {
                    _isVoltageLevelNeeded = false;
                }
            }

            if (editedConfigurations.Count > 0)
            {
                // Writes from this method, SetConfigurationWithoutIsValidChange and other writers
                // of the same lock are serialized, so chunked batch writes do not interleave.
                lock (_setConfigurationLock)
                {
                    tempContainer = _DAL.SetConfigurationAllTogetherInChunks(editedConfigurations, timestamp.TicksTelroLor, out isElectricalConfsChanged, out isNewElectricalVersion);
                }
            }

            // Only values the DAL reports as stored are pushed into the system, reported to tags
            // and raised as events.
            if (tempContainer.Count > 0)
            {
                foreach (ConfigurationParameterAndValue confAndVal in tempContainer)
                {
                    // Side effects are applied before the tag and event steps, so for example a
                    // HistoricalDataCalcEnable change has already moved CalculationState when its
                    // configuration event is raised.
                    UpdateConfigurationChangesInSystem(confAndVal);
                    if (FENROBEXTagManager.Instance.IsConfigurationIsTag(confAndVal.ConfigurationParameter))
                    {
                        isCfgTagChanged = true;
                        tagParameters.Add(confAndVal.ConfigurationParameter);
                        // The value taken from confParameters is the one the caller sent, not an
                        // older stored value. It assumes the parameter stored by the DAL is also
                        // present as a key in confParameters.
                        currentTagValues.Add(confParameters[confAndVal.ConfigurationParameter].ConfigurationValue);
                        // The three lists tagParameters, currentTagValues and updatedTagValues
                        // grow together, so index i in each refers to the same parameter when they
                        // are handed to ReplaceComponentValue.
                        updatedTagValues.Add(confAndVal.ConfigurationValue);
                    }
                }
            }

            if (tempContainer.Count > 0)
            {
                foreach (ConfigurationParameterAndValue item in tempContainer.GetAllConfigurationsParameterAndValues())
                {
                    List<String> parameters = new List<string>();
                    parameters.Add(item.ConfigurationParameter.ParameterCode);
                    // The value is turned into text with its own ToString, so the event shows
                    // whatever format the value type produces.
                    parameters.Add(item.ConfigurationValue.ToString());

                    // One configuration change event is raised per stored parameter. Its arguments
                    // are the parameter code followed by the new value as text.
                    SystemEvent tmpCompositeParametersEvent = new SystemEvent(_compID, EventClass.ConfigurationManagemnt, PQZDateTime.UtcNowTelroLor,
                        parameters, (byte)EventSeverity.Info,string.Empty, generatedBy);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(tmpCompositeParametersEvent);
                }

                if (isCfgTagChanged)
                {
                    // All tag changes of the batch go in a single call for this unit's id rather
                    // than one call per parameter.
                    FENROBEXTagManager.Instance.ReplaceComponentValue(_compID, tagParameters, currentTagValues, updatedTagValues);
                }
            }

            // The indexer lookup works because every entry in confNotInEdit was taken from
            // confParameters in the first loop.
            foreach (ConfigurationParameterBase parameterBase in confNotInEdit)
            {
                confParameters[parameterBase].Status = PQZStatus.ConfigurationIsNotEditable;
            }

            // This runs over every parameter passed in, not only the stored ones, so
            // ParametersOfUnits are inserted even when the value was not editable.
            SetSpecialConfiguration(confParameters);

            return confParameters;
        }

        /// <summary>
        /// This path skips the editability check, the configuration events, the tag updates and
        /// UpdateConfigurationChangesInSystem. It only stores values, may derive the voltage level,
        /// and handles ParametersOfUnits. The out flag comes straight from the DAL write.
        /// </summary>
        public override void SetConfigurationWithoutIsValidChange(ConfigurationParameterAndValueContainer confParameters, PQZDateTime timestamp, out bool isElectricalConfsChanged)
        {
            lock (_setConfigurationLock)
            {
                bool isNewElectricalVersion = false;
                _DAL.SetConfigurationAllTogetherInChunksWithoutIsValidChange(confParameters, timestamp.TicksTelroLor, out isNewElectricalVersion, out isElectricalConfsChanged);
            }
            // The voltage level is derived only until it has been set once, either derived here or
            // sent explicitly through SetConfigurations.
            if (_isVoltageLevelNeeded)
            {
                // The flag takes the result of SetVoltageLevel, so while that returns true the
                // derivation is tried again on each later call. Once it returns false, later calls
                // stop trying.
                _isVoltageLevelNeeded = SetVoltageLevel(confParameters, timestamp);
            }

            SetSpecialConfiguration(confParameters);
        }
        
        /// <summary>
        /// Public entry used by both write paths. Only entries whose parameter is the standard
        /// ParametersOfUnits have any effect; every other entry passes through untouched.
        /// </summary>
        public void SetSpecialConfiguration(ConfigurationParameterAndValueContainer confParameters)
        {
            foreach (var confAndVal in confParameters)
            {
                SetSpecialConfiguration(confAndVal);
            }
        }

        /// <summary>
        /// Non-standard parameters fail the as-cast and are skipped, the same as standard
        /// parameters of any other kind.
        /// </summary>
        private void SetSpecialConfiguration(ConfigurationParameterAndValue confAndVal)
        {
            StandardConfiguration standardConfiguration = confAndVal.ConfigurationParameter as StandardConfiguration;
            if (standardConfiguration != null && standardConfiguration.ParameterEnum == StandardConfigurationEnum.ParametersOfUnits)
            {
                // The value is cast straight to a string value, so a ParametersOfUnits entry
                // holding any other value type throws an InvalidCastException.
                List<ParameterOfUnit> parameters = ParameterOfUnitUtils.ReadParameterOfUnits(((FENROBEXValue<string>)confAndVal.ConfigurationValue).Value);
                // The parsed list is inserted on every call, so sending the same ParametersOfUnits
                // value twice inserts it twice as far as this code is concerned.
                _DAL.InsertParameters(parameters);
            }
        }

        /// <summary>
        /// sessionID is passed on to the special handlers, where only STD_PERMISSION_LEVEL uses it.
        /// Non-standard parameters always read the stored row.
        /// </summary>
        public override ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confParameter,
                                                                           Guid? sessionID = null, string unitTypeExtensions = null)
        {
            ConfigurationParameterAndValue configAndVal = null;

            // If the unit is not started, null is returned and no lookup is made.
            if (CompStatus != ComponentStatus.Started)
            {
                return configAndVal;

            }
            // The is-check followed by an as-cast means standardeConfiguration is never null
            // inside this branch, so TryGetSpecialConfiguration can switch on it directly.
            if (confParameter is StandardConfiguration)
            {
                var standardeConfiguration = confParameter as StandardConfiguration;
                // Computed values such as database size, time range and mapping take precedence
                // over stored rows. The DAL is asked only when no special handler applies.
                if (!TryGetSpecialConfiguration(standardeConfiguration,sessionID, out configAndVal))
                {
                    configAndVal = _DAL.GetLastConfiguration(confParameter);
                }
            }
            else
            {
                configAndVal = _DAL.GetLastConfiguration(confParameter);
            }


            return configAndVal;
        }

        /// <summary>
        /// Same lookup order as the overload above, but without a session, so the permission level
        /// handler is called with a null session. When the unit is not started, the result is null
        /// and timeStamp is 0.
        /// </summary>
        public override ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confParameter,out long timeStamp)
        {
            // The time stamp stays 0 when the value is computed, because special handlers carry no
            // stored time.
            timeStamp = 0;

            ConfigurationParameterAndValue configAndVal = null;

            if (CompStatus != ComponentStatus.Started)
            {
                return configAndVal;

            }
            if (confParameter is StandardConfiguration)
            {
                var standardeConfiguration = confParameter as StandardConfiguration;
                if (!TryGetSpecialConfiguration(standardeConfiguration,null, out configAndVal))
                {
                    configAndVal = _DAL.GetLastConfiguration(confParameter,out timeStamp);
                }
            }
            else
            {
                configAndVal = _DAL.GetLastConfiguration(confParameter, out timeStamp);
            }


            return configAndVal;
        }

        /// <summary>
        /// Parameters are split into computed ones and ones sent to the DAL in a single batch call.
        /// The dictionary is keyed by the value object, with the time stamp in ticks as the value.
        /// </summary>
        public override Dictionary<ConfigurationParameterAndValue, long> GetLastConfigurationAndTime(IEnumerable<ConfigurationParameterBase> confParamList)
        {
            Dictionary<ConfigurationParameterAndValue, long> result = new Dictionary<ConfigurationParameterAndValue, long>();
            List<ConfigurationParameterBase> notFoundParams = new List<ConfigurationParameterBase>();
            // Non-standard parameters and standard ones without a handler both end up in
            // notFoundParams, so the DAL sees one list however mixed the input is.
            foreach (var confParam in confParamList)
            {
                var standardeConfiguration = confParam as StandardConfiguration;
                if(standardeConfiguration!= null )
                {
                    ConfigurationParameterAndValue configAndVal;
                    if(TryGetSpecialConfiguration(standardeConfiguration,null, out configAndVal))
                    {
                        // long.MinValue marks a computed value that has no time stamp.
                        long ticks = long.MinValue;
                        if(configAndVal.Timestamp.HasValue)
                        {
                            ticks = configAndVal.Timestamp.Value;
                        }

                        // The key is the freshly built ConfigurationParameterAndValue, so two
                        // computed entries never collide unless that type compares by content.
                        result.Add(configAndVal, ticks);
                    }
                    else
                    {
                        notFoundParams.Add(confParam);
                    }
                }
                else
                {
                    notFoundParams.Add(confParam);
                }
            }

            // The indexer is used, so a DAL result for the same key overwrites a computed entry
            // instead of throwing.
            foreach (var item in _DAL.GetLastConfigurationAndTime(notFoundParams))
            {
                result[item.Key] = item.Value;
            }

            return result;
        }

        /// <summary>
        /// Same split as GetLastConfigurationAndTime, but keyed by parameter and holding only the
        /// value. Computed entries use Add, while DAL entries use the indexer.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, BaseValue> GetLastConfiguration(IEnumerable<ConfigurationParameterBase> confParamList)
        {
            Dictionary<ConfigurationParameterBase, BaseValue> result = new Dictionary<ConfigurationParameterBase, BaseValue>();
            List<ConfigurationParameterBase> notFoundParams = new List<ConfigurationParameterBase>();
            foreach (var confParam in confParamList)
            {
                var standardeConfiguration = confParam as StandardConfiguration;
                if (standardeConfiguration != null)
                {
                    ConfigurationParameterAndValue configAndVal;
                    if (TryGetSpecialConfiguration(standardeConfiguration,null, out configAndVal))
                    {
                        result.Add(confParam, configAndVal.ConfigurationValue);
                    }
                    else
                    {
                        notFoundParams.Add(confParam);
                    }
                }
                else
                {
                    notFoundParams.Add(confParam);
                }
            }

            // One DAL call covers every parameter that was not computed, even when the list is
            // empty.
            foreach (var item in _DAL.GetLastConfiguration(notFoundParams))
            {
                result[item.Key] = item.Value;
            }

            return result;
        }

        /// <summary>
        /// Mapping the enum first means this overload gets the same status check and special
        /// handling as the parameter overload it calls.
        /// </summary>
        public override ConfigurationParameterAndValue GetLastConfiguration(StandardConfigurationEnum confParameter)
        {
            ConfigurationParameterBase confName = StandardConfigurationMapping.Instance[confParameter];

            return GetLastConfiguration(confName);
        }

        /// <summary>
        /// A new CustomConfiguration is built on each call from the name and type, and then read
        /// through the general overload, so the started check applies.
        /// </summary>
        public ConfigurationParameterAndValue GetLastConfiguration(CustomConfigurationEnum confParameterName, FENROBEXType configurationType)
        {

            CustomConfiguration config = new CustomConfiguration(confParameterName, configurationType);

            return GetLastConfiguration(config);
        }

        /// <summary>
        /// Unlike the non-generic overloads, no started check is made here. The mapping must give a
        /// StandardConfiguration, because TryGetSpecialConfiguration switches on its ParameterEnum.
        /// </summary>
        public override T GetLastConfiguration<T>(StandardConfigurationEnum confParameter)
        {
            ConfigurationParameterBase confName = StandardConfigurationMapping.Instance[confParameter];
            var standardConfni = confName as StandardConfiguration;
            ConfigurationParameterAndValue configAndVal;
            // The as-cast gives null if the special value is a different type than T.
            // Dereferencing that null then throws a NullReferenceException.
            if (TryGetSpecialConfiguration(standardConfni, null, out configAndVal))
            {
                return (configAndVal.ConfigurationValue as FENROBEXValue<T>).Value;
            }
            T value;
            // The boolean result of the DAL lookup is not checked, so the caller receives whatever
            // the DAL put in the out value when nothing is stored.
            _DAL.TryGetLastConfiguration<T>(confName, out value);
            return value;
        }

        /// <summary>
        /// Returns true for a computed value without checking its type. When the value is not a
        /// FENROBEXValue of T, the as-cast gives null and the next line throws.
        /// </summary>
        public override bool TryGetLastConfiguration<T>(ConfigurationParameterBase confParameter, out T value)
        {
            value = default(T);
            var stndrtConfig = confParameter as StandardConfiguration;
            if (stndrtConfig != null)
            {
                ConfigurationParameterAndValue configAndVal;
                if (TryGetSpecialConfiguration(stndrtConfig, null,out configAndVal))
                {
                    FENROBEXValue<T> fenrobexValue = configAndVal.ConfigurationValue as FENROBEXValue<T>;
                    value = fenrobexValue.Value;
                    return true;
                }
            }
            // A non-standard parameter, or a standard one without a handler, is answered entirely
            // by the DAL, including its true or false result.
            return _DAL.TryGetLastConfiguration(confParameter, out value);

        }

        /// <summary>
        /// The parameter is built from the custom name and type on each call, and the stored value
        /// is read with the DAL's generic getter.
        /// </summary>
        public override T GetLastConfiguration<T>(CustomConfigurationEnum confParameter, FENROBEXType confType)
        {
            ConfigurationParameterBase confName = new CustomConfiguration(confParameter, confType);
            // A CustomConfiguration is never matched here as a StandardConfiguration unless it
            // derives from one, so normally this reads straight from the DAL.
            var stndrtConfig = confName as StandardConfiguration;

            ConfigurationParameterAndValue configAndVal;
            if (stndrtConfig != null && TryGetSpecialConfiguration(stndrtConfig, null, out configAndVal))
            {
                return  (configAndVal.ConfigurationValue as FENROBEXValue<T>).Value;
            }

            return _DAL.GetLastConfiguration<T>(confName);
        }

        /// <summary>
        /// The enum is mapped through StandardConfigurationMapping. As in the other enum overloads,
        /// the mapped parameter must be a StandardConfiguration, because a null config makes the
        /// switch in TryGetSpecialConfiguration throw.
        /// </summary>
        public override bool TryGetLastConfiguration<T>(StandardConfigurationEnum confParameter, out T value)
        {
            value = default(T);
            ConfigurationParameterBase confName = StandardConfigurationMapping.Instance[confParameter];
            var stndrtConfig = confName as StandardConfiguration;

            ConfigurationParameterAndValue configAndVal;
            // A computed value always yields true, so the DAL's result is only returned when no
            // handler applies.
            if (TryGetSpecialConfiguration(stndrtConfig, null, out configAndVal))
            {
                FENROBEXValue<T> fenrobexValue = configAndVal.ConfigurationValue as FENROBEXValue<T>;
                value = fenrobexValue.Value;
                return true;
            }


            return _DAL.TryGetLastConfiguration(confName, out value);
        }

        /// <summary>
        /// timeStamp is set to 0 up front, so it stays 0 on the computed path and is overwritten
        /// only by the DAL getter.
        /// </summary>
        public override T GetLastConfiguration<T>(StandardConfigurationEnum confParameter, out long timeStamp)
        {
            timeStamp = 0;
            ConfigurationParameterBase confName = StandardConfigurationMapping.Instance[confParameter];
            var stndrtConfig = confName as StandardConfiguration;

            ConfigurationParameterAndValue configAndVal;
            if (TryGetSpecialConfiguration(stndrtConfig, null, out configAndVal))
            {
                // timeStamp stays 0 for computed values.
                return (configAndVal.ConfigurationValue as FENROBEXValue<T>).Value;
            }


            return _DAL.GetLastConfiguration<T>(confName, out timeStamp);
        }

        /// <summary>
        /// Builds a container with one entry per requested parameter. A lookup that throws becomes
        /// an entry with status FailedCalculate, so one bad value does not stop the batch.
        /// unitTypeExtensions is not passed on.
        /// </summary>
        public override ConfigurationParameterAndValueContainer GetLastConfiguration(HashSet<ConfigurationParameterBase> configurations,
                                                                                Guid? sessionID = null, string unitTypeExtensions = null)
        {
                      
            ConfigurationParameterAndValueContainer confNameAndValContainer = new ConfigurationParameterAndValueContainer();
           
            foreach (ConfigurationParameterBase confName in configurations)
            {
                // The status is checked on every item, so a stop during the loop returns the
                // values gathered so far.
                if (CompStatus != ComponentStatus.Started)
                {
                    return confNameAndValContainer;

                }

                ConfigurationParameterAndValue confValueAndTime;
                try
                {
                    // will be read from DB
                    confValueAndTime = GetLastConfiguration(confName, sessionID, null);
                    confNameAndValContainer.Add(confValueAndTime);
                }
                catch (Exception ex)
                {
                    // handle wrong configuration value on lower layer
                    confValueAndTime = new ConfigurationParameterAndValue(confName, PQZStatus.FailedCalculate);
                    // The failed entry keeps the parameter but carries no value, so callers have
                    // to check Status before reading ConfigurationValue.
                    confNameAndValContainer.Add(confValueAndTime);
                }
            }

            return confNameAndValContainer;

        }

        /// <summary>
        /// The requested range is passed to the special handler, so the mapping handlers can pick
        /// the range variant. A null or non-standard parameter goes straight to the DAL.
        /// </summary>
        public override List<ConfigurationValueAndTimes<BaseValue>> GetConfigurationByTime(ConfigurationParameterBase confParameter, long start, long end)
        {
           
            var standardeConfiguration = confParameter as StandardConfiguration;
            ConfigurationParameterAndValue configAndVal;
            if (standardeConfiguration != null && TryGetSpecialConfiguration(standardeConfiguration, null, out configAndVal, start, end))
            {
                // A computed value is reported as valid over the whole window that was asked for.
                ConfigurationValueAndTimes<BaseValue> item = new ConfigurationValueAndTimes<BaseValue>(configAndVal.ConfigurationValue, start, end);
                return new List<ConfigurationValueAndTimes<BaseValue>>(1) { item };
            }

            return _DAL.GetConfigurationByTime(confParameter,start,end);
        }

        /// <summary>
        /// Builds one result list per parameter, computed ones holding a single entry that covers
        /// start..end and the rest taken from one batched DAL call.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetConfigurationByTime(List<ConfigurationParameterBase> paramList, long start, long end)
        {
            Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> result = new Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>>();
             List<ConfigurationParameterBase> notFoundParams = new List<ConfigurationParameterBase>();
            foreach (var item in paramList)
            {
                var standardeConfiguration = item as StandardConfiguration;
                if (standardeConfiguration != null)
                {
                    ConfigurationParameterAndValue configAndVal;
                    if (TryGetSpecialConfiguration(standardeConfiguration,null, out configAndVal, start, end))
                    {
                        result.Add(standardeConfiguration, new List<ConfigurationValueAndTimes<BaseValue>>(1) { 
                            new ConfigurationValueAndTimes<BaseValue>(configAndVal.ConfigurationValue, start, end) });
                    }
                    else
                    {
                        notFoundParams.Add(item);
                    }
                }
                else
                {
                    notFoundParams.Add(item);
                }
            }

            // Add is used here, so a key present in both sets throws. This cannot happen, because
            // only the parameters not found were sent to the DAL.
            foreach (var item in _DAL.GetConfigurationByTime(notFoundParams, start, end))
            {
                result.Add(item.Key, item.Value);
            }

            return result;
        }

        /// <summary>
        /// The arguments come in the order (start, end, enum), unlike the parameter overload, which
        /// takes (parameter, start, end).
        /// </summary>
        public override List<ConfigurationValueAndTimes<BaseValue>> GetConfigurationByTime(long startTime, long endtime, StandardConfigurationEnum confParameter)
        {
            ConfigurationParameterBase confName = StandardConfigurationMapping.Instance[confParameter];

            return GetConfigurationByTime(confName, startTime, endtime);
        }

        /// <summary>
        /// The range is passed to the special handler first. On a miss the DAL intervals for the
        /// range are read and the latest-starting one is used.
        /// </summary>
        public override T GetConfigurationByTime<T>(StandardConfigurationEnum confParameter, long startTime, long endTime)
        {
            ConfigurationParameterBase confName = StandardConfigurationMapping.Instance[confParameter];
            var stndrtConfig = confName as StandardConfiguration;
            ConfigurationParameterAndValue configAndVal;
            if (TryGetSpecialConfiguration(stndrtConfig, null, out configAndVal, startTime, endTime))
            {
                return (configAndVal.ConfigurationValue as FENROBEXValue<T>).Value;
            }
            // On a miss this returns the stored value within the requested time range.
            T value = default(T);
            List<ConfigurationValueAndTimes<BaseValue>> valuesInRange = _DAL.GetConfigurationByTime(confName, startTime, endTime);
            if (valuesInRange != null && valuesInRange.Count > 0)
            {
                // OrderBy(StartTime).Last() picks the interval that starts latest. Example:
                // intervals starting at 100 and 300 return the value of the one starting at 300. A
                // value of another type than T leaves default(T).
                FENROBEXValue<T> typedValue = valuesInRange.OrderBy(v => v.StartTime).Last().Value as FENROBEXValue<T>;
                if (typedValue != null)
                {
                    value = typedValue.Value;
                }
            }
            return value; 
        }

        /// <summary>
        /// This returns true only when the value was computed here. startTime and endTime of 0 mean
        /// the latest value, for the handlers that use a time range.
        /// </summary>
        public override bool TryGetSpecialConfiguration(StandardConfiguration config,Guid? sessionID, out ConfigurationParameterAndValue value, long startTime = 0, long endTime = 0)
        {
            // Every case either returns the bool from a helper, which fills value, or builds value
            // inline and returns true. value is reset to null first, so a false result never
            // leaves stale data. A null config throws at the switch.
            value = null;
            switch (config.ParameterEnum)
            {
                case StandardConfigurationEnum.HistoricalDataCalc:
                    {
                        return GetHistoricalDataCalculationState(config, out value);

                    }
                case StandardConfigurationEnum.STD_DB_SIZE_IN_USE_IN_MB:
                    {
                        return GetDBSizeInUseINMB(out value);

                    }
                case StandardConfigurationEnum.STD_DB_LIMIT_SIZE_IN_MB:
                    {
                        return GetDBLimitSizeInMB(out value);

                    }
                case StandardConfigurationEnum.LicenseDataDurationLimit:
                    {
                        return GetLicenseDataDurationLimitInMonths(out value);

                    }

                        
                case StandardConfigurationEnum.BinaryDataStartTime:
                    {
                        // The member units' earliest binary start is taken before the shift
                        // correction below is applied.
                        PQZDateTime? startTimeInData = GetBinaryDataStartTime();
                        // Reading TimeShift through GetLastConfiguration goes back into this
                        // switch, but TimeShift has no case here and falls to default, so it is
                        // read from the DAL without recursion. The shift is used only when the
                        // status is OK and the value is a long.
                        ConfigurationParameterAndValue timeShift = GetLastConfiguration(StandardConfigurationEnum.TimeShift);
                        if (timeShift != null && timeShift.Status == PQZStatus.OK && timeShift.ConfigurationValue != null)
                        {
                            FENROBEXValue<long> timeShiftVal = timeShift.ConfigurationValue as FENROBEXValue<long>;
                            if (timeShiftVal != null)
                            {
                                long ticks = timeShiftVal.Value;
                                // The time shift is subtracted here, the opposite sign to
                                // GetEvents, which adds it to a caller time to reach stored time.
                                // Example: stored start 5000, shift 200, reported start 4800.
                                startTimeInData = startTimeInData + new PQZTimeSpan(-ticks);
                            }
                        }
                        // startTimeInData.Value throws if the start time is null.
                        // GetBinaryDataStartTime in this class always returns a value, which is
                        // PQZDateTime.MaxValue when no member unit is found.
                        value = new ConfigurationParameterAndValue(config,
                            new FENROBEXValue<PQZDateTime>(startTimeInData.Value, config.ParameterType));
                        return true;
                    }
                case StandardConfigurationEnum.BinaryDataEndTime:
                    {

                        PQZDateTime? startTimeInData = GetBinaryDataEndTime();
                        ConfigurationParameterAndValue timeShift = GetLastConfiguration(StandardConfigurationEnum.TimeShift);
                        if (timeShift != null && timeShift.Status == PQZStatus.OK && timeShift.ConfigurationValue != null)
                        {
                            FENROBEXValue<long> timeShiftVal = timeShift.ConfigurationValue as FENROBEXValue<long>;
                            if (timeShiftVal != null)
                            {
                                long ticks = timeShiftVal.Value;
                                // Same shift correction as for the start time. With no member
                                // units the base value is PQZDateTime.MinValue, so a positive
                                // shift pushes it below MinValue.
                                startTimeInData = startTimeInData + new PQZTimeSpan(-ticks);
                            }
                        }
                        value = new ConfigurationParameterAndValue(config,
                            new FENROBEXValue<PQZDateTime>(startTimeInData.Value, config.ParameterType));
                        return true;
                    }
                case StandardConfigurationEnum.HistoricalStartTime:
                    {
                        return GetHistoricalStartTime(config, out value);
                    }
                case StandardConfigurationEnum.HistoricalEndTime:
                    {
                        return GetHistoricalEndTime(config, out value);
                    }

                case StandardConfigurationEnum.STD_GUID:
                    {
                        return GetGuid(config, out value);
                    }
                case StandardConfigurationEnum.STD_LAST_EVENT_ID:
                    {
                        return GetLastEventID(config, out value);
                    }
                   
                case StandardConfigurationEnum.DataBaseType:
                    {
                        return GetDBType(config, out value);
                    }
                    
                case StandardConfigurationEnum.STD_DB_URL:
                    {
                        return GetDBURL(config, out value);
                    }
                    
                case StandardConfigurationEnum.STD_DB_USER_NAME:
                    {
                        return GetDBUserName(config, out value);
                    }
                    
                case StandardConfigurationEnum.STD_DB_PASSWORD:
                    {
                        return GetDBPassword(config, out value);
                    }

                case StandardConfigurationEnum.STD_COMPONENT_TREE_ICON:
                    {
                        return GetComponentTreeIcon(config, out value);
                    }
                case StandardConfigurationEnum.STD_COMPONENT_MAP_ICON:
                    {
                        return GetComponentMapIcon(config, out value);
                    }
                case StandardConfigurationEnum.STD_IS_IN_DELETE_DATA_STATUS:
                    {
                        return GetIsInDeleteDataStatus(config, out value);
                    }
                case StandardConfigurationEnum.ParallelCalculations:
                    {
                        // Parallel calculations is fixed at 3 for a virtual unit.
                        value = new ConfigurationParameterAndValue(config,
                            new FENROBEXValue<byte>(3, config.ParameterType));
                        return true;
                    }
                   
                case StandardConfigurationEnum.STD_COMPLIANCE_SUPPORTED:
                    {
                        return GetComplainceSupported(config, out value);
                    }
                   
                case StandardConfigurationEnum.LastComplaincesChapterSummary:
                    {
                        return GetLastComplaincesChapterSummary(config, out value);
                    }
                case StandardConfigurationEnum.ElectricalSystemConfigurations:
                    {
                      // The electrical configuration mapping for the given range is read from the
                      // DAL and written out as an XML string. With both times 0 the DAL receives
                      // (0, 0).
                      string electrical = XMLSystemElectricalMappingUtils.WriteToXMLString(_DAL.GetElectricalConfigurationsMapping(startTime, endTime), false);
                      value = new ConfigurationParameterAndValue(config,
                           new FENROBEXValue<string>(electrical, config.ParameterType));
                        return true;
                    }

                case StandardConfigurationEnum.ElectricalSystemMapping:
                    {
                        Dictionary<uint, ChannelTypeEnum> networkChannelDic;
                        Dictionary<uint, uint> channelsFactorMapping;
                        Dictionary<uint, TopologyEnum> channelTopologyDic;
                        String customElectricalMappingXML;
                        List<uint> feeders;
                        List<uint> nanProxyChannels;
                        // A startTime of 0 selects the latest mapping, any other value selects the
                        // mapping inside the time range. Only the custom mapping XML is returned.
                        if (startTime == 0)
                        {
                            // Only customElectricalMappingXML is used. The channel types, factors,
                            // topology, feeder and proxy lists are read and then discarded.
                            _DAL.GetLastElectricalMapping(out networkChannelDic, out channelsFactorMapping, out channelTopologyDic, out customElectricalMappingXML, out feeders, out nanProxyChannels);
                        }
                        else
                        {
                            _DAL.GetElectricalMappingInTimeRange(startTime, endTime, out networkChannelDic, out channelsFactorMapping, out channelTopologyDic, out customElectricalMappingXML, out feeders, out nanProxyChannels);

                        }
                         

                        value = new ConfigurationParameterAndValue(config,
                            new FENROBEXValue<string>(customElectricalMappingXML, config.ParameterType));
                        return true;
                    }
                case StandardConfigurationEnum.CustomElectricalMapping:
                    {

                        string feedersAndNetworks;
                        if (startTime == 0)
                        {
                            // Latest feeders-and-networks text when startTime is 0, otherwise the
                            // text for the mapping in the range. In both cases the result is a
                            // single string value.
                            _DAL.GetFeedersNamesAndNetworks(out feedersAndNetworks);
                        }
                        else
                        {
                            _DAL.GetFeedersToNetworksOfElectricalMappingByTime(startTime, endTime, out feedersAndNetworks);

                        }


                        value = new ConfigurationParameterAndValue(config,
                            new FENROBEXValue<string>(feedersAndNetworks, config.ParameterType));
                        return true;
                    }

                case StandardConfigurationEnum.FeederNetworkID:
                    {
                         NetworkFeederConfiguration ConfigParameter = config as NetworkFeederConfiguration;
                        // Only a NetworkFeederConfiguration carries a feeder id. Any other type
                        // falls back to the stored value.
                        if (ConfigParameter !=null)
                        {
                            uint networkID;
                            if(startTime==0)
                            {
                                  // With startTime 0 the most recent network id of the feeder is
                                  // used. Otherwise the DAL is asked for the feeder's last network
                                  // id inside the range.
                                  _DAL.GetNetworkIdOfFeederMostUpdated(ConfigParameter.NetworkFeederID, out networkID);
                            }
                            else
                            {
                                  _DAL.GetLastNetworkIdOfFeeder(ConfigParameter.NetworkFeederID,startTime,endTime, out networkID);
                            }
                      

                        value = new ConfigurationParameterAndValue(config,
                            new FENROBEXValue<uint>(networkID, config.ParameterType));
                        return true;
                        }
                        else
                        {
                            return false;
                        }
                    }

                case StandardConfigurationEnum.NetworkICaps:
                    {
                        NetworkFeederConfiguration ConfigParameter = config as NetworkFeederConfiguration;
                        if (ConfigParameter != null)
                        {
                            List<IDAndStartEndTimes> listIDsTimes;
                        // This case has no latest-value branch: the range is passed as given even
                        // when both times are 0.
                        _DAL.GetNetworkIDOfFeederByTime(ConfigParameter.NetworkFeederID,startTime, endTime, out listIDsTimes);

                        List<string> networkIDToStartTimeEndTime = new List<string>();
                        // The ids and times are flattened into triples of id, start and end.
                        // Example: two records give six strings.
                        for (int i = 0; i < listIDsTimes.Count; i++)
                        {
                            networkIDToStartTimeEndTime.Add(listIDsTimes[i].ID.ToString());
                            networkIDToStartTimeEndTime.Add(listIDsTimes[i].StartTime.ToString());
                            networkIDToStartTimeEndTime.Add(listIDsTimes[i].EndTime.ToString());
                        }

                        // The list value is typed VSTRING here rather than taking
                        // config.ParameterType, as the other cases do.
                        FENROBEXValue<ListValuesContainer<string>> NetworkICapsValue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(networkIDToStartTimeEndTime), FENROBEXType.VSTRING);
                        value = new ConfigurationParameterAndValue(config, NetworkICapsValue);
                        return true;
                        }
                        else
                        {
                            return false;
                        }
                    }    

                case StandardConfigurationEnum.HistoricalProgress:
                    {
                        return GetHistoricalDataCalculationProgress(config, out value);
                    }
                case StandardConfigurationEnum.IsHistoricalCalculation:
                    {
                        return GetIsHistoricalDataCalculating(config, out value);
                    }

                case StandardConfigurationEnum.HistoricalReadLeft:
                    {
                        return GetHistoricalDataEstimatedTimeLeftInSec(config, out value);
                    }

                case StandardConfigurationEnum.DBActiveStatus:
                    {
                        return GetDataBaseStatus(config, out value);
                    }
                          
                case StandardConfigurationEnum.IsComponentFinisedCalculation:
                    {
                        return GetIsComponentFinisedCalculate(config, out value);
                    }
                case StandardConfigurationEnum.IsComponentFinisedCalculationFirstTime:
                    {
                        return GetIsComponentFinisedCalculateFirstTime(config, out value);
                    }
                case StandardConfigurationEnum.AllComponentParametersStr:
                    {

                        // The text comes from GetAllComponentParametersStr and is wrapped with the
                        // parameter's own type.
                        string allParameters = GetAllComponentParametersStr();

                        value = new ConfigurationParameterAndValue(config,
                            new FENROBEXValue<string>(allParameters, config.ParameterType));
                        return true;
                    }
                                         
                case StandardConfigurationEnum.SyncIntervals:
                    {
                        return GetSupportedSyncIntervals(config, out value);
                    }

                case StandardConfigurationEnum.STD_PERMISSION_LEVEL:
                    {
                        // The only case that uses sessionID, which is null when the caller came
                        // through any overload that has no session argument.
                        return GetPermissionLevel(config, sessionID, out value);
                    }
                // Any parameter not listed above, TimeShift and MasterComponent among them,
                // returns false so that the caller reads the stored value.
                default:
                    return false;
            }

        }


        /// <summary>
        /// MasterComponent is queried as a STRING parameter. It has no special case, so its history
        /// comes from the DAL as intervals whose values CheckIfFrequencyExists parses as unit ids.
        /// </summary>
        public override List<ConfigurationValueAndTimes<BaseValue>> GetMasterComponentsByTime(long startTime, long endTime)
        {
            StandardConfiguration confParam = new StandardConfiguration(StandardConfigurationEnum.MasterComponent, FENROBEXType.STRING);
            return GetConfigurationByTime(confParam, startTime, endTime);
        }


        /// <summary>
        /// Removal goes straight to the DAL. No configuration event or tag update is raised for it,
        /// unlike writes through SetConfigurations.
        /// </summary>
        public override void RemoveConfiguration(ConfigurationParameterBase confName)
        {
            _DAL.RemoveConfiguration(confName);
        }

        public override void RemoveAllNotValidConfigurations()
        {
            _DAL.RemoveAllNotValidConfigurations();
        }



        public override void RemoveAllConfigurations()
        {
            _DAL.RemoveAllConfigurations();
        }

        /// <summary>
        /// Called by SetConfigurations for each value the DAL stored. Only two standard parameters
        /// have side effects, and all other parameters, standard or not, are ignored.
        /// </summary>
        protected override void UpdateConfigurationChangesInSystem(ConfigurationParameterAndValue configAndVal)
        {
            var standardConfig = configAndVal.ConfigurationParameter as StandardConfiguration;
            if (standardConfig != null)
            {
                // Both cases read the value through an as-cast and then use .Value, so a value of
                // the wrong type throws here, after the value has already been stored.
                switch (standardConfig.ParameterEnum)
                {
                    case StandardConfigurationEnum.HistoricalDataCalcEnable:
                        // Turning historical calculation off marks every record as needing
                        // recalculation and resets the state to finding the event time base.
                        // Turning it on only sets the state to running.
                        bool isHistoricalCalculation = (configAndVal.ConfigurationValue as FENROBEXValue<bool>).Value;
                            if (isHistoricalCalculation == false)
                            {
                                _DAL.UpdateAllRecordStatusForCalculation(CalcEnum.NeedToCalc);
                                CalculationState = CalculationStateEnum.findEventTimeBase;
                            }
                            else
                            {
                                CalculationState = CalculationStateEnum.running;
                            }
                        break;
                   case StandardConfigurationEnum.DataFetchMethodAllParametersList:
                        // The XML is parsed into parameter groups and handed to the DAL, which
                        // replaces the fetch-method parameter list used by this unit.
                        List<ParametersGroupData> parameters = ParametersSelectionUtils.ReadGroupsFromXML((configAndVal.ConfigurationValue as FENROBEXValue<string>).Value);
                        _DAL.UpdateDataFetchMethodAllParametersList(parameters);                    
                        break;
                        
                }

            }


        }
        #endregion

        #region Measurment Members
        /// <summary>
        /// Each member's own BinaryDataStartTime is read and the earliest one kept. Example:
        /// members at 1000 and 800 give 800. Members that cannot be resolved are skipped.
        /// </summary>
        public override PQZDateTime? GetBinaryDataStartTime()
        {
            // The search starts at MaxValue so the first member time found always replaces it. If
            // no member unit resolves, MaxValue is returned as the start time.
            PQZDateTime startTime = PQZDateTime.MaxValue;
            // local comp
            HashSet<Guid> localComponents = _DAL.GetComponentsThatComposeChannels();
            // for each local comp get binary start time
            foreach(var item in localComponents)
            {
                SolsaVel localComp;
                // Members come from the DAL's channel composition, so a unit present there but
                // never passed to AddComponent is still included.
                if(SolsaVelsManager.Instance.TryGetComponent(item,false, true, out localComp))
                {
                    PQZDateTime time = localComp.GetLastConfiguration<PQZDateTime>(StandardConfigurationEnum.BinaryDataStartTime);
                    if(time < startTime)
                    {
                        startTime = time;
                    }
                  
                }

            }

            // The nullable return type is never null here, which the BinaryDataStartTime case
            // above relies on when it calls .Value.
            return startTime;

        }

        /// <summary>
        /// Mirror of the start time: the latest member end time wins. Example: members ending at
        /// 1500 and 2200 give 2200.
        /// </summary>
        public override PQZDateTime? GetBinaryDataEndTime()
        {
            // Starts at MinValue so that any member end time replaces it. With no member units,
            // MinValue is returned.
            PQZDateTime s_Time = PQZDateTime.MinValue;
            HashSet<Guid> localComponents = _DAL.GetComponentsThatComposeChannels();
            foreach (var item in localComponents)
            {
                SolsaVel localComp;
                if (SolsaVelsManager.Instance.TryGetComponent(item,false, true, out localComp))
                {
                    PQZDateTime time = localComp.GetLastConfiguration<PQZDateTime>(StandardConfigurationEnum.BinaryDataEndTime);
                    // Strict comparison means equal end times leave the earlier found value, which
                    // has the same time anyway.
                    if (time > s_Time)
                    {
                        s_Time = time;
                    }
                }
            }

            return s_Time;
        }

        #endregion Measument Members

        /// <summary>
        /// The base receives the unit type as the text of ComponentUnitTypeEnum.Virtual, so
        /// UnitType, used for editability checks in SetConfigurations, is that text.
        /// </summary>
        public FENROBEXVirtualComponent(Guid componentGuid, FENROBEXLocalComponentDAL dal, List<Guid> components)
            : base(componentGuid, ComponentUnitTypeEnum.Virtual.ToString(), dal)
        {
            // A virtual unit is marked started when it is constructed. The components list is not
            // used, and members are added through InitComponentsInVirtualComp.
            _componentStatus = ComponentStatus.Started;
            // IsInvestigation and IsInnerBrand are both set to false for every virtual unit.
            IsInvestigation = false;
            IsInnerBrand = false;
            _componentsIDs = new HashSet<Guid>();
        }

        /// <summary>
        /// Only the base initiation runs. The two overrides below replace base steps with nothing.
        /// </summary>
        public override void Initiate()
        {
            base.Initiate();
        }

        /// <summary>
        /// These overrides neither do anything nor call the base versions, so the base database and
        /// unit-type initiation does not run for a virtual unit.
        /// </summary>
        public override void InitiateDB()
        {
        }

        public override void InitiateUnitType()
        {
        }

        /// <summary>
        /// Each unit goes through AddComponent, so calling this twice with the same unit subscribes
        /// its handlers again while the id set keeps one entry.
        /// </summary>
        public void InitComponentsInVirtualComp(List<SolsaVel> components)
        {
            foreach (var comp in components)
            {
                AddComponent(comp);
            }
        }

        /// <summary>
        /// Subscribed for every member's configuration events, but the handler body is empty, so
        /// those events cause no action here.
        /// </summary>
        public void OnConfigurationChangedHandle(EventBase ev)
        {

        }

        /// <summary>
        /// Handles a member's request to recalculate historical data. A non-system event returns
        /// quietly, while a failure in reading arguments or in the recalculation is reported as an
        /// error event under this unit's id and not rethrown.
        /// </summary>
        public void OnRecalcHistoricalDataHandle(EventBase ev)
        {
            PQZDateTime startTimeLog = default(PQZDateTime);
            PQZDateTime endTimeLog = default(PQZDateTime);
            try
            {
                SystemEvent sysConfig = ev as SystemEvent;
                if (sysConfig == null)
                {
                    return;
                }

                // These argument values are read before the work starts, so the failure message
                // below can report the requested range. If reading fails, default times are shown.
                startTimeLog = sysConfig.ConfigurationArgs.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.HistoricalEventRecalcStartTime);
                endTimeLog = sysConfig.ConfigurationArgs.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.HistoricalEventRecalcEndTime);

                bool isResolution1Recalc = sysConfig.ConfigurationArgs.GetConfigurationValue<bool>(StandardConfigurationEnum.HistoricalEventRecalcResolution1);
                bool isEventRecalc = sysConfig.ConfigurationArgs.GetConfigurationValue<bool>(StandardConfigurationEnum.HistoricalEventRecalcEventRecalc);
                bool isComplianceRecalc = sysConfig.ConfigurationArgs.GetConfigurationValue<bool>(StandardConfigurationEnum.HistoricalEventRecalcCompliance);

                // Times are passed as TicksTelroLor of the event arguments, together with the
                // whole argument container as the operation configuration.
                DoRecalculateDataForResolution1(startTimeLog.TicksTelroLor, endTimeLog.TicksTelroLor, isResolution1Recalc, isEventRecalc, isComplianceRecalc, sysConfig.ConfigurationArgs);
                
            }
            catch (Exception ex)
            {
                // The message uses ex.Message only, so the stack trace is not kept in the stored
                // event.
                string msg = string.Format("Fail to recalculate historical data for the time period : start time : {0} end time : {1}. Exection: {2} ", startTimeLog.ToString(), endTimeLog.ToString(), ex.Message);
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(new SystemEvent(CompGuid, EventClass.ComponentManagement,
                                         PQZDateTime.UtcNowTelroLor, (byte)EventSeverity.Error, msg, "", "", "", EventStatusEnum.None));
            }

        }

        /// <summary>
        /// The handlers are bound per member unit. AddComponent must be paired with RemoveComp,
        /// which unsubscribes the same three handlers.
        /// </summary>
        public void AddComponent(SolsaVel comp)
        {
           // Subscriptions are keyed by the member's id, so events raised by the member for these
           // three classes reach this virtual unit's handlers.
           FENROBEXEventManager.Instance.SubscribeComponentAndEventClassHandler(comp.CompGuid,
                        EventClass.RecalcHistoricalDataVirtual, OnRecalcHistoricalDataHandle);
           FENROBEXEventManager.Instance.SubscribeComponentAndEventClassHandler(comp.CompGuid,
                        EventClass.ConfigurationManagemnt, OnConfigurationChangedHandle);
            FENROBEXEventManager.Instance.SubscribeComponentAndEventClassHandler(comp.CompGuid,
                EventClass.UpdateRecalcTableWithNewData, OnUpdtateRecalcTableWithTImesOfNewData);
            // The id is added after the three subscriptions, so the overlap and availability
            // queries start using the member once its handlers are in place.
            _componentsIDs.Add(comp.CompGuid);
        }

        /// <summary>
        /// After unsubscribing, rewrites the last channel mapping so that no slot A to D refers to
        /// the removed unit. Channels left with no slot get DataExists_ set to false. Everything is
        /// written in one chunked DAL call stamped with the given timestamp.
        /// </summary>
        public void RemoveComp(SolsaVel comp, long timestamp)
        {

            // Unsubscribing uses the same member id, event classes and handler methods as
            // AddComponent, so it removes exactly those bindings.
            FENROBEXEventManager.Instance.UnsubscribeComponentAndEventClassHandler(comp.CompGuid,
                EventClass.RecalcHistoricalDataVirtual, OnRecalcHistoricalDataHandle);
            FENROBEXEventManager.Instance.UnsubscribeComponentAndEventClassHandler(comp.CompGuid,
                EventClass.ConfigurationManagemnt, OnConfigurationChangedHandle);
            FENROBEXEventManager.Instance.UnsubscribeComponentAndEventClassHandler(comp.CompGuid,
                EventClass.UpdateRecalcTableWithNewData, OnUpdtateRecalcTableWithTImesOfNewData);


            // remove from config
            Dictionary<uint, ChannelMappingStartEndTime> channelIdAndMapping = _DAL.GetLastChannelsMapping();
            // Collects every value to write, so the whole mapping change is stored in a single DAL
            // call after the loop.
            ConfigurationParameterAndValueContainer confParamAndValCont = new ConfigurationParameterAndValueContainer();
            List<uint> channelIDsToUpdate = new List<uint>();
            // Every channel in the last mapping is processed, including channels that never
            // referred to the removed unit; their remaining slots are written again with the same
            // values.
            foreach (KeyValuePair<uint, ChannelMappingStartEndTime> item in channelIdAndMapping)
            {
                // if got data of this channel
                Dictionary<int, ChannelMappingData> indexToMappingData = new Dictionary<int, ChannelMappingData>();

                // A slot is included only when its IsExists flag is set, so a channel with no
                // existing slot at all also ends up in channelIDsToUpdate.
                if (item.Value.IsExistsChannelMappingA)
                {
                    indexToMappingData[1] = item.Value.ChannelMappingDataA;
                }
                if (item.Value.IsExistsChannelMappingB)
                {
                    indexToMappingData[2] = item.Value.ChannelMappingDataB;
                }
                if (item.Value.IsExistsChannelMappingC)
                {
                    indexToMappingData[3] = item.Value.ChannelMappingDataC;
                }
                if (item.Value.IsExistsChannelMappingD)
                {
                    indexToMappingData[4] = item.Value.ChannelMappingDataD;
                }

                // The loop runs over a copy because entries are removed from indexToMappingData
                // inside it, and removing from the dictionary being enumerated would throw.
                foreach (var pair in new List<KeyValuePair<int, ChannelMappingData>>(indexToMappingData))
                {
                    // remove all data with comp id in index mapping
                    if (pair.Value.CompGuid.Equals(comp.CompGuid))
                    {
                        indexToMappingData.Remove(pair.Key);
                    }
                }
                // if none mapping left. delete channel
                if (indexToMappingData.Count == 0)
                {
                    // Example: channel 7 whose only slot A points at the removed unit ends up with
                    // no slots, so DataExists_ is written false for channel 7.
                    channelIDsToUpdate.Add(item.Key);
                }

                // for every continue mapping. add to update.
                foreach (var indexMap in indexToMappingData)
                {
                    // build channel index coeff configuration to update after remove comp 
                    StandardConfigurationEnum channelIndexCoeffEnum = StandardConfigurationEnum.ChannelIndexCoeffA;
                    // These locals start at the A enums; MapIndexToEnum replaces them with the
                    // enums of the slot being written.
                    StandardConfigurationEnum channelIndexPhysChannelEnum = StandardConfigurationEnum.ChannelIndexPhysChannelA;
                    StandardConfigurationEnum channelComponentEnum = StandardConfigurationEnum.ChannelIndexComponentA;
                    // Only slots that remain are written, each as three values: factor, physical
                    // channel and owning unit id as text. Slots that were removed get no new
                    // values here.
                    MapIndexToEnum(indexMap, ref channelIndexCoeffEnum, ref channelIndexPhysChannelEnum, ref channelComponentEnum);


                    // The variable is reused for the coefficient, physical channel and component
                    // parameters, each built for the same channel id item.Key.
                    ChannelConfiguration channelIndexCoeffConfig = new ChannelConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(channelIndexCoeffEnum) as StandardConfiguration, item.Key);

                    FENROBEXValue<float> channelIndexCoeffValue = new FENROBEXValue<float>(indexMap.Value.Factor, FENROBEXType.REAL4);

                    confParamAndValCont.Add(channelIndexCoeffConfig, channelIndexCoeffValue);

                    // for channel index phys
                    channelIndexCoeffConfig = new ChannelConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(channelIndexPhysChannelEnum) as StandardConfiguration,item.Key);
                    FENROBEXValue<uint> chanIndeyPhysChanknValue = new FENROBEXValue<uint>(indexMap.Value.PhysicalChannel, FENROBEXType.UINT4);

                    confParamAndValCont.Add(channelIndexCoeffConfig, chanIndeyPhysChanknValue);

                    // The owning unit's id is stored as a string in the STRING-typed component
                    // parameter of the slot.
                    StandardConfiguration compConf = (StandardConfigurationMapping.Instance.GetParameterBase(channelComponentEnum) as StandardConfiguration);

                    channelIndexCoeffConfig = new ChannelConfiguration(compConf, item.Key);

                    FENROBEXValue<String> compIdValue = new FENROBEXValue<String>(indexMap.Value.CompGuid.ToString(), FENROBEXType.STRING);

                    confParamAndValCont.Add(channelIndexCoeffConfig, compIdValue);

                }


            }
            // Channels that lost every slot get only a DataExists_ false value and no slot values.
            foreach (uint channelID in channelIDsToUpdate)
            {
                // This ChannelConfiguration is built directly from the enum, type BOOL and channel
                // id, unlike the slot values, which go through StandardConfigurationMapping.
                ChannelConfiguration channelIndexCoeffConfig = new ChannelConfiguration(StandardConfigurationEnum.DataExists_, FENROBEXType.BOOL, channelID);

                FENROBEXValue<bool> channelIndexCoeffValue = new FENROBEXValue<bool>(false, FENROBEXType.BOOL);

                confParamAndValCont.Add(channelIndexCoeffConfig, channelIndexCoeffValue);

            }

            bool isCfgTagChanged = false;
            bool isElectricalConfsChanged;
            // The out arguments are passed in the order (isCfgTagChanged,
            // isElectricalConfsChanged). SetConfigurations passes (isElectricalConfsChanged,
            // isNewElectricalVersion) to the same method. Neither result is read here.
            _DAL.SetConfigurationAllTogetherInChunks(confParamAndValCont, timestamp, out isCfgTagChanged, out isElectricalConfsChanged);
            // The id is removed only after the mapping update is written, so if the write throws,
            // the unit stays in _componentsIDs while its handlers are already unsubscribed.
            _componentsIDs.Remove(comp.CompGuid);

        }

        /// <summary>
        /// Slot keys 1 to 4 match mapping letters A to D, the same numbering that RemoveComp uses
        /// to build the dictionary. Any other key leaves the refs unchanged, so the caller's A
        /// defaults are used.
        /// </summary>
        private static void MapIndexToEnum(KeyValuePair<int, ChannelMappingData> item, ref StandardConfigurationEnum coeffEnum
            , ref StandardConfigurationEnum channelEnum, ref StandardConfigurationEnum compEnum)
        {
            // Only keys 1 to 4 are ever produced by RemoveComp, so each slot gets its own set of
            // three enums.
            switch (item.Key)
            {
                case (1):
                    {
                        coeffEnum = StandardConfigurationEnum.ChannelIndexCoeffA;
                        channelEnum = StandardConfigurationEnum.ChannelIndexPhysChannelA;
                        compEnum = StandardConfigurationEnum.ChannelIndexComponentA;
                        break;
                    }
                case (2):
                    {
                        coeffEnum = StandardConfigurationEnum.ChannelIndexCoeffB;
                        channelEnum = StandardConfigurationEnum.ChannelIndexPhysChannelB;
                        compEnum = StandardConfigurationEnum.ChannelIndexComponentB;
                        break;
                    }
                case (3):
                    {
                        coeffEnum = StandardConfigurationEnum.ChannelIndexCoeffC;
                        channelEnum = StandardConfigurationEnum.ChannelIndexPhysChannelC;
                        compEnum = StandardConfigurationEnum.ChannelIndexComponentC;
                        break;
                    }
                case (4):
                    {
                        coeffEnum = StandardConfigurationEnum.ChannelIndexCoeffD;
                        channelEnum = StandardConfigurationEnum.ChannelIndexPhysChannelD;
                        compEnum = StandardConfigurationEnum.ChannelIndexComponentD;
                        break;
                    }

            }
        }

        /// <summary>
        /// Answered from the DAL's channel composition, which can differ from _componentsIDs when
        /// units were added or removed by other means.
        /// </summary>
        public HashSet<Guid> GetAllComponentsGuids()
        {
            return _DAL.GetComponentsThatComposeChannels();
        }

        public override void DeleteComponent(string dbFolder)
        {
            // The status is set to stopped before the delete, so the started checks in the
            // configuration reads return null even if the delete then throws.
            _componentStatus = ComponentStatus.Stoped;

            try
            {
                // The database folder path is passed straight to the DAL, which removes the unit's
                // stored data there.
                _DAL.DeleteComponent(dbFolder);
                // The DAL reference is cleared only when the delete succeeds. Any later call that
                // uses _DAL then throws.
                _DAL = null;

            }
            catch
            {
                // The catch only rethrows, so the exception reaches the caller with its original
                // stack trace and _DAL stays set.
                throw;
            }


        }

        /// <summary>
        /// Both history times are taken from the unit's own database, not from the member units.
        /// </summary>
        public override void CalculateHistoryTimes()
        {
            _historyStartTime = _DAL.GetHistoricalDataStartTime();
            _historyEndTime = _DAL.GetHistoricalDataEndTime();
        }

        #region RT Calculation Memebers

        public override FENROBEX.Data.Measurements.MeasurementParameterAndValue GetInstanceData(MeasurementParameterBase parameter)
        {
            // Real-time values are not available for a virtual unit, so every parameter is
            // returned with ComponentNotAbleToSupport.
            MeasurementParameterAndValue result = new MeasurementParameterAndValue(parameter, PQZStatus.ComponentNotAbleToSupport);

            return result;
        }

        /// <summary>
        /// Every requested parameter gets one entry, in the order given. updateFetchDataStatus has
        /// no effect here.
        /// </summary>
        public override MeasurementParameterAndValueContainer GetInstanceData(List<FENROBEX.Data.Measurements.MeasurementParameterBase> parameters, bool updateFetchDataStatus = true)
        {
            MeasurementParameterAndValueContainer param = new MeasurementParameterAndValueContainer();
            foreach (MeasurementParameterBase item in parameters)
            {
                param.Add(new MeasurementParameterAndValue(item, PQZStatus.ComponentNotAbleToSupport));
            }

            return param;
        }
      

        public override void UpdateRealTimeDataParameters(List<MeasurementParameterBase> parameters, ref Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> phasorAndAmpParamTpOriginalMapping,
                                                 ref Dictionary<MeasurementParameterBase, HashSet<MeasurementParameterBase>> convertedParamsToOriginals, bool isEnableOpenConnectionPQZ)
        {
           // Not suppoted
        }

        public override void StopRealTimeParameters()
        {
            // nothing to do. no runing service. 
        }

        #endregion RT Calculation Memebers

        #region Events Members

        /// <summary>
        /// A virtual unit returns no record for an XML request; callers receive null.
        /// </summary>
        internal override FENROBEXRecordBase RequestXML(FENROBEXRecordBase fenrobexRecor)
        {
            return null;
        }

        /// <summary>
        /// Reads events from the unit's own database. Which DAL query is used depends on the filter
        /// kind, and the time shift is applied when isTimeShiftRelevant is set.
        /// numberOfEntireEvents comes from the chosen DAL query.
        /// </summary>
        public override EventsContainer GetEvents(long startTime, long endTime, EventRequestTypeEnum requestType,
            FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, SegmentationTypeEnum separationType, bool isTimeShiftRelevant, out uint numberOfEntireEvents, string userName = "")
        {
            // shift stays 0 when the flag is off or TimeShift is missing, not OK, or not a long,
            // so times are then passed and returned unchanged.
            long shift = 0;
            if (isTimeShiftRelevant)
            {
                // get time shift
                ConfigurationParameterAndValue value = GetLastConfiguration(StandardConfigurationEnum.TimeShift);
                if (value != null && value.Status == PQZStatus.OK && value.ConfigurationValue != null)
                {
                    FENROBEXValue<long> shiftValue = value.ConfigurationValue as FENROBEXValue<long>;
                    if (shiftValue != null)
                    {
                        shift = shiftValue.Value;
                        // The stored event times carry the unit's time shift, so the requested
                        // window is moved forward by it first; the results are moved back by the
                        // same amount below. Example: shift 100 ticks, request 1000..2000, the DAL
                        // is asked for 1100..2100.
                        startTime += shift;
                        endTime += shift;
                    }
                }


            }
            EventsContainer eventContainer;
            // A filter with only system event kinds reads system events, one with only PQ kinds
            // reads PQ events with the detection manager's descriptions, and any mix reads both
            // through the combined query.
            if (eventFilterContainer.IsOnlySystemEVents())
            {
                eventContainer = new EventsContainer( _DAL.GetSystemEvents(startTime, endTime,
                   eventFilterContainer, maxAllowedEvents, limitType, out numberOfEntireEvents, ""));
            }
            else if (eventFilterContainer.IsOnlyPQEVents())
            {
                eventContainer = new EventsContainer(_DAL.GetPQEvents(startTime, endTime,
                   eventFilterContainer, maxAllowedEvents, FENROBEXEventDetectionManager.Instance.EventsDescription, limitType, out numberOfEntireEvents, false, false));
            }
            else
            {
                // The combined query returns an EventsContainer directly, while the other two
                // return lists that are wrapped in a new container.
                eventContainer = _DAL.GetEvents(startTime, endTime,
                   eventFilterContainer, maxAllowedEvents, FENROBEXEventDetectionManager.Instance.EventsDescription, limitType, out numberOfEntireEvents, "");
            }

            // The shift is undone on the container, so its events are changed in place before they
            // are returned.
            if (isTimeShiftRelevant)
            {
                PQZTimeSpan shiftSpan = new PQZTimeSpan(shift);
                for (int i = 0; i < eventContainer.Count; i++)
                {
                    EventBase item = eventContainer[i];
                    // Undo the shift applied to the query window, so callers see times on their
                    // own time base again.
                    item.StartTime = item.StartTime - shiftSpan;

                    // An event whose end time is MinValue keeps that value, because shifting it
                    // would turn the "no end" marker into a real time.
                    if (item.EndTime != PQZDateTime.MinValue)
                    {
                        item.EndTime = item.EndTime - shiftSpan;
                    }
                }
            }
            return eventContainer;

        }

        /// <summary>
        /// Handles a member's notice of new data times. The recalc table of this virtual unit gets
        /// records for each start and end pair, and the unit's in-time flags are refreshed from the
        /// DAL.
        /// </summary>
        public void OnUpdtateRecalcTableWithTImesOfNewData(EventBase ev)
        {
            try
            {
                SystemEvent sysConfig = ev as SystemEvent;
                // A non-system event is turned into an exception on purpose, so it is reported by
                // the failure event in the catch block.
                if (ev is SystemEvent == false)
                {
                    throw new Exception();

                }
                // The lists are paired by position with the end times on the next line; both are
                // copied with ToList before being handed to the DAL.
                List<long> overlapStartTimeList = sysConfig.ConfigurationArgs.GetConfigurationValue<ListValuesContainer<long>>(StandardConfigurationEnum.StartTimeList).ToList();
                List<long> overlapEndTimeList = sysConfig.ConfigurationArgs.GetConfigurationValue<ListValuesContainer<long>>(StandardConfigurationEnum.EndTimeList).ToList();
                bool isResolution1Recalc = sysConfig.ConfigurationArgs.GetConfigurationValue<bool>(StandardConfigurationEnum.HistoricalRecalcAlsoParam);
                bool isResolution2Recalc = sysConfig.ConfigurationArgs.GetConfigurationValue<bool>(StandardConfigurationEnum.HistoricalRecalcAlsoApp);
                                

                // These properties are copied into locals because properties cannot be passed by
                // ref. They are written back after the DAL updates them.
                bool isNewInTimeCalcRecordExist = IsNewInTimeCalcRecordExist;
                // Current values are passed in so the DAL can compare against them and return
                // updated values through the ref arguments.
                long lastCalceTime = LastCalcRecordTime;
                _DAL.InsertResolutionRecordToCalcTable(overlapStartTimeList, overlapEndTimeList, isResolution1Recalc, isResolution2Recalc, ref isNewInTimeCalcRecordExist,ref lastCalceTime);
                IsNewInTimeCalcRecordExist = isNewInTimeCalcRecordExist;
                LastCalcRecordTime = lastCalceTime;



            }
            catch (Exception ex)
            {
                // The exception text is not included, so the stored error event only says that the
                // update failed.
                string msg = "Fail to update recalc table with new data time";
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(new SystemEvent(CompGuid, EventClass.ComponentManagement,
                                          PQZDateTime.UtcNowTelroLor, (byte)EventSeverity.Error, msg, "", "", "", EventStatusEnum.None));
            }

        }
        #endregion

        #region IPQSLocalComponent Members

        // note: resolution 1 relavant//parameters and events
        public override void RecalculateDataForResolution1(long startTime, long endTime,
                                   bool isResolution1Recalc, bool isEventRecalc, bool isComplianceRecalc, ConfigurationParameterAndValueContainer operationConfiguration)
        {
            // Same work as a RecalcHistoricalDataVirtual event, but called directly with ticks and
            // a caller-supplied configuration container.
            DoRecalculateDataForResolution1(startTime, endTime, isResolution1Recalc, isEventRecalc, isComplianceRecalc, operationConfiguration);
        }

        /// <summary>
        /// Collects overlap intervals from each resolvable member's DAL and merges them as start
        /// and end pairs. Members that cannot be resolved are skipped, and with no members both
        /// lists are empty.
        /// </summary>
        protected override void GetSyncedOverlapedTimeForResolution1(long startTime, long endTime, out List<long> overlapStartTimeList, out List<long> overlapEndTimeList)
        {
            overlapStartTimeList = new List<long>();
            overlapEndTimeList = new List<long>();

            foreach (Guid id in _componentsIDs)
            {
                FENROBEXLocalComponent comp;

                if (SolsaVelsManager.Instance.TryGetLocalComponent(id, out comp))
                {
                    List<long> overlapStartTimeListCurrentComp;
                    List<long> overlapEndTimeListCurrentComp;

                    // Each member answers from its own DAL for the same requested range, not
                    // through this unit's configuration.
                    comp.DAL.GetSyncedOverlapedTimeForResolution1(startTime, endTime, out overlapStartTimeListCurrentComp, out overlapEndTimeListCurrentComp);

                    // Union removes duplicate start and end pairs, so start and end entries keep
                    // their pairing.
                    List<Tuple<long, long>> overlapPairs = overlapStartTimeList.Zip(overlapEndTimeList, (s, e) => Tuple.Create(s, e))
                        .Union(overlapStartTimeListCurrentComp.Zip(overlapEndTimeListCurrentComp, (s, e) => Tuple.Create(s, e))).ToList();
                    // Example: earlier pairs (10,20),(30,40) and member pairs (30,40),(50,60) give
                    // (10,20),(30,40),(50,60) in first-seen order. Zip stops at the shorter of a
                    // start and end list.
                    overlapStartTimeList = overlapPairs.Select(p => p.Item1).ToList();
                    overlapEndTimeList = overlapPairs.Select(p => p.Item2).ToList();

                }
            }


        }
        /// <summary>
        /// isExistData and res both start true and can only be turned false by a member, so one
        /// member lacking data makes the whole result false.
        /// </summary>
        public override bool IsEnoughBinaryData(long startTime, long endTime, double threshold, out bool isExistData)
        {
            isExistData = true;
             bool res = true;
            bool tempIsDataExist;

            // Data counts as sufficient or present only when it is so for every member unit that
            // can be resolved. Units that cannot be resolved are skipped. With no members, both
            // results are true.
            foreach (Guid id in _componentsIDs)
            {
                FENROBEXLocalComponent comp;

                if (SolsaVelsManager.Instance.TryGetLocalComponent(id, out comp))
                {
                    // Every resolvable member is asked, even after res has turned false; there is
                    // no early stop. Example: members (true, data) and (false, data) give false
                    // with isExistData true.
                    bool resTemp = comp.IsEnoughBinaryData(startTime, endTime, threshold, out tempIsDataExist);
                    res = res && resTemp;
                    isExistData = isExistData && tempIsDataExist;

                }
            }
            return res;
           
        }
                
        /// <summary>
        /// The override only calls the base version, so historical data is read through the
        /// inherited logic.
        /// </summary>
        public override Dictionary<MeasurementParameterBase, ParameterDataAndTimeRange<T>> GetHistoricalData<T>(long startTime, long endTime, List<MeasurementParameterBase> parameterList)
        {
            return base.GetHistoricalData<T>(startTime, endTime, parameterList);
        }

        /// <summary>
        /// Sync intervals come from this unit's own database, not from the members.
        /// </summary>
        public override Dictionary<MeasurementParameterBase, List<SyncInterval>> GetIntervalListForParamList(List<MeasurementParameterBase> paramList)
        {
            return _DAL.GetIntervalListForParamList(paramList);
        }

        /// <summary>
        /// A virtual unit reports no group in historical mapping for any group.
        /// </summary>
        public override bool IsGroupExistsInHistoricalMapping(Group group)
        {
            return false;
        }

        /// <summary>
        /// Always an empty list, whatever feeder or range is asked.
        /// </summary>
        public override void GetChannelsOfVdc(uint feederID, long startTime, long endTime, out List<IDAndStartEndTimes> result)
        {
            result = new List<IDAndStartEndTimes>();
        }



        /// <summary>
        /// The DAL is given false and this unit's UnitType, and fills the three outputs in the
        /// order they are returned to the caller.
        /// </summary>
        public override void GetAllSupportedParameters(long startTime, long endTime, out HashSet<string> standardParameters, out string customParameters, out string networkToFeederXMLMapping)
        {
            _DAL.GetAllMeasurementSupportedParameters(startTime, endTime, false, this.UnitType, out networkToFeederXMLMapping, out standardParameters, out customParameters);
        }

        public void BuildDigitalRelayAndAnalogParameters(long stratTime, long endTime,SyncInterval sync, out Dictionary<uint, List<StandardMeasurementParameter>> digitalInputChannels,
            out Dictionary<uint, List<StandardMeasurementParameter>> digitalOutputChannels,
             out Dictionary<uint, List<StandardMeasurementParameter>> analogInputChannels,
             out Dictionary<uint, List<StandardMeasurementParameter>> analogOuptputChannels,
             out Dictionary<uint, List<StandardMeasurementParameter>> relayChannels,
             out Dictionary<uint, List<StandardMeasurementParameter>> customChannels,
             out List<uint> allChannels
             )
        {
            // Every output is a new empty collection; the time range and sync interval are not
            // read.
            digitalInputChannels = new Dictionary<uint,List<StandardMeasurementParameter>>();
            digitalOutputChannels = new Dictionary<uint, List<StandardMeasurementParameter>>();
            analogInputChannels = new Dictionary<uint, List<StandardMeasurementParameter>>();
            analogOuptputChannels = new Dictionary<uint, List<StandardMeasurementParameter>>();
            relayChannels = new Dictionary<uint, List<StandardMeasurementParameter>>();
            customChannels = new Dictionary<uint,List<StandardMeasurementParameter>>();
            allChannels = new List<uint>();

        }

        /// <summary>
        /// Checks, for every MasterComponent interval overlapping the range, that the master unit
        /// has frequency data in the clipped part. The first failing interval gives false; with no
        /// intervals the loop is empty and the result is true.
        /// </summary>
        public override bool CheckIfFrequencyExists(long startTime, long endTime)
        {
            try
            {
                // A master unit must be resolved for every interval. Any parse or lookup failure,
                // or any exception, gives false.
                var confValueAndTime = GetConfigurationByTime(startTime, endTime, StandardConfigurationEnum.MasterComponent);
                if (confValueAndTime == null)
                {
                    return false;
                }
                foreach (var item in confValueAndTime)
                {
                    Guid comp;
                    // A value that is not a string value fails the as-cast and throws on .Value,
                    // which the catch below turns into false.
                    if (Guid.TryParse((item.Value as FENROBEXValue<string>).Value, out comp) == false)
                    {
                        return false;
                    }

                    SolsaVel fenrobexComp;
                    if (SolsaVelsManager.Instance.TryGetComponent(comp, false, true, out fenrobexComp) == false)
                    {
                        return false;
                    }

                    // Each master interval is clipped to the requested window. Example: interval
                    // 0..500 and request 200..900 check 200..500.
                    long start = Math.Max(item.StartTime, startTime);
                    long end = Math.Min(item.EndTime, endTime);

                    // Members answer for their own clipped window, so an interval ending before
                    // startTime gives start greater than end and is checked that way.
                    if (fenrobexComp.CheckIfFrequencyExists(start, end) == false)
                    {
                        return false;
                    }
                }

            }
            catch
            {
                return false;
            }

            return true;
        }
        #endregion IPQSLocalComponent Members

        #region Compliance, configuration and parameters of the virtual unit's own database

        /// <summary>
        /// The compliance members in this region read and remove compliance records in this unit's
        /// own database only.
        /// </summary>
        public override Dictionary<ComplianceAndMeasurePoint, PQZDateTime> GetAllLastCompliances()
        {
            return _DAL.GetAllLastCompliances();
        }

        public override string GetLastComplianceInMsrPoint(string complianceName, uint source, uint feeder, uint network)
        {
            return _DAL.GetLastComplianceInMsrPoint(complianceName, source, feeder, network);
        }

        public override List<string> GetLastComplianceInAllMsrPoint()
        {
            return _DAL.GetLastComplianceInAllMsrPoint();
        }

        public override List<string> GetLastRelevantComplianceInTimeRange(long startTimeTicks, long endTimeTicks, List<ComplianceAndMeasurePoint> complianceAndMeasurePointList)
        {
            return _DAL.GetLastRelevantComplianceInTimeRange(startTimeTicks, endTimeTicks, complianceAndMeasurePointList);
        }

        /// <summary>
        /// Returns the DAL's result unchanged; the summary bytes come from the out argument.
        /// </summary>
        public override bool TryGetComplianceInExactTimeRangeInMeasurePoint(string complianceName, long startTime, long endTime, uint source, uint network, uint feeder, out byte[] complianceSummaryXML)
        {
            return _DAL.TryGetComplianceInExactTimeRangeInMeasurePoint(complianceName, startTime, endTime, source, network, feeder, out complianceSummaryXML);
        }

        public override void GetComplianceSummaryAtMsrPointInTimeRange(string complianceType, long startTimeTicks, long endTimeTicks, uint sourceID, uint networkID, uint feederID,
            bool isOnlyPartialSummary, out List<string> partialSummaryXML, out List<string> fullSummaryXML)
        {
            _DAL.GetComplianceSummaryAtMsrPointInTimeRange(complianceType, startTimeTicks, endTimeTicks, sourceID, networkID, feederID, isOnlyPartialSummary, out partialSummaryXML, out fullSummaryXML);
        }

        /// <summary>
        /// The list of compliance strings and the overlap flag are handed to the DAL as given.
        /// </summary>
        public override void RemoveComplianceInTimeRange(long startTimeTicks, long endTimeTicks, List<string> complianceStringContainer, bool isDeleteOverlapCompliance)
        {
            _DAL.RemoveComplianceInTimeRange(startTimeTicks, endTimeTicks, complianceStringContainer, isDeleteOverlapCompliance);
        }

        public override List<ComplianceMsrPointData> GetMostUpdatedMeasurementPoints()
        {
            return _DAL.GetMostUpdatedMeasurementPoints();
        }

        /// <summary>
        /// Configuration history comes from the DAL only, so computed parameters from
        /// TryGetSpecialConfiguration are not included.
        /// </summary>
        public override Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetAllConfigurationUntillTimeStamp(long endTimestamp)
        {
            return _DAL.GetAllConfigurationUntillTimeStamp(endTimestamp);
        }

        public override Dictionary<ConfigurationParameterBase, List<ConfigurationValueAndTimes<BaseValue>>> GetEnableConfigurationTypeByTime(long start, long end)
        {
            return _DAL.GetEnableConfigurationTypeByTime(start, end);
        }

        /// <summary>
        /// The first argument to the DAL is fixed to false, and the caller's real-time flag is
        /// passed second.
        /// </summary>
        public override void GetAllInstantElectricalParameters(bool isRealTimeOperation, out HashSet<string> standardParameters, out string customParameters, out string networkToFeederXMLMapping)
        {
            _DAL.GetAllMeasurementInstantParameters(false, isRealTimeOperation, out standardParameters, out customParameters, out networkToFeederXMLMapping);
        }

        public override void GetAllMeasurementParametersThatHaveData(out List<string> standardParameters, out string customParameters)
        {
            _DAL.GetAllMeasurementParametersThatHaveData(out standardParameters, out customParameters);
        }

        /// <summary>
        /// Pass-through under a different DAL name: the bases and intervals for each parameter.
        /// </summary>
        public override Dictionary<MeasurementParameterBase, Dictionary<CalculationBase, HashSet<SyncInterval>>> GetBaseListForParamList(List<MeasurementParameterBase> paramList)
        {
            return _DAL.GetAllBaseAndIntervalForParam(paramList);
        }

        #endregion

        #region Events of the virtual unit's own database

        public override List<PQEvent> GetPQEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, bool isTimeShiftRelevant = true, bool isGetAlsoSingleAggregated = false, bool isGetStartedEvents = false)
        {
            // As in GetEvents: the range is moved forward by the unit's time shift and the event
            // times are moved back by it.
            long shift = isTimeShiftRelevant ? GetTimeShift() : 0;
            uint count;
            // The DAL's total count is read into count and not returned; only the events are.
            List<PQEvent> results = _DAL.GetPQEvents(startTime + shift, endTime + shift, eventFilterContainer, maxAllowedEvents, FENROBEXEventDetectionManager.Instance.EventsDescription, limitType, out count, isGetAlsoSingleAggregated, isGetStartedEvents);
            // Nothing is moved when shift is 0, either because the flag was off or no TimeShift is
            // stored.
            if (shift != 0)
            {
                PQZTimeSpan shiftTime = new PQZTimeSpan(shift);
                foreach (PQEvent evt in results)
                {
                    evt.StartTime -= shiftTime;
                    evt.EndTime -= shiftTime;
                }
            }
            return results;
        }

        public override List<SystemEvent> GetSystemEvent(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, bool isTimeShiftRelevant = true)
        {
            long shift = isTimeShiftRelevant ? GetTimeShift() : 0;
            uint count;
            // Same pattern as GetPQEvents, with the DAL's system event query and an empty user
            // name.
            List<SystemEvent> results = _DAL.GetSystemEvents(startTime + shift, endTime + shift, eventFilterContainer, maxAllowedEvents, limitType, out count, "");
            if (shift != 0)
            {
                PQZTimeSpan shiftTime = new PQZTimeSpan(shift);
                foreach (SystemEvent evt in results)
                {
                    evt.StartTime -= shiftTime;
                    evt.EndTime -= shiftTime;
                }
            }
            return results;
        }

        /// <summary>
        /// The unit's TimeShift configuration in ticks; 0 when it is not set.
        /// </summary>
        private long GetTimeShift()
        {
            ConfigurationParameterAndValue value = GetLastConfiguration(StandardConfigurationEnum.TimeShift);
            // A null ConfigurationValue fails the as-cast, so it also gives 0 without a separate
            // null check.
            if (value != null && value.Status == PQZStatus.OK)
            {
                FENROBEXValue<long> shiftValue = value.ConfigurationValue as FENROBEXValue<long>;
                if (shiftValue != null)
                {
                    return shiftValue.Value;
                }
            }
            return 0;
        }

        #endregion

        #region Data availability of the member units

        /// <summary>
        /// A virtual unit has data only where all of its members have: the lowest percentage of the
        /// members that can be resolved, 0 when none can.
        /// </summary>
        public override double GetDataPercentageTimeRange(long startTime, long endTime)
        {
            // Each member's percentage for the range is computed by that member, and the smallest
            // is kept.
            return GetMinimumOfMembers(comp => comp.GetDataPercentageTimeRange(startTime, endTime));
        }

        /// <summary>
        /// Same minimum rule, applied to each member's availability in the range.
        /// </summary>
        public override double GetDataAvilabiltyInTimeRange(long startTime, long endTime)
        {
            return GetMinimumOfMembers(comp => comp.GetDataAvilabiltyInTimeRange(startTime, endTime));
        }

        /// <summary>
        /// Treated the same as GetDataPercentageTimeRange for the compliance range.
        /// </summary>
        public override double GetDataAvalilablePercentage(long compliancePrmStartTimeTicks, long compliancePrmEndTimeTicks)
        {
            return GetDataPercentageTimeRange(compliancePrmStartTimeTicks, compliancePrmEndTimeTicks);
        }

        /// <summary>
        /// Same minimum rule over each member's parameter data percentage.
        /// </summary>
        public override double GetPrmDataPercentage(PQZDateTime reqStartTime, PQZDateTime reqEndTime)
        {
            return GetMinimumOfMembers(comp => comp.GetPrmDataPercentage(reqStartTime, reqEndTime));
        }

        /// <summary>
        /// Example: members reporting 80 and 95 give 80. With no resolvable member, result stays at
        /// double.MaxValue and 0 is returned.
        /// </summary>
        private double GetMinimumOfMembers(Func<FENROBEXLocalComponent, double> percentageOfMember)
        {
            double result = double.MaxValue;
            foreach (Guid id in _componentsIDs)
            {
                FENROBEXLocalComponent comp;
                // Members are resolved by id on each call, so a unit that is no longer registered
                // is skipped rather than failing.
                if (SolsaVelsManager.Instance.TryGetLocalComponent(id, out comp))
                {
                    result = Math.Min(result, percentageOfMember(comp));
                }
            }
            // A member that itself reported double.MaxValue would also come out as 0 here.
            return result == double.MaxValue ? 0 : result;
        }

        /// <summary>
        /// The binary times of a virtual unit are read from its members on each request
        /// (GetBinaryDataStartTime/GetBinaryDataEndTime), so there is nothing to cache.
        /// </summary>
        public override void CalculateBinaryTimes()
        {
        }

        /// <summary>
        /// A virtual unit stores no binary data of its own; its members' binaries are read from the
        /// members.
        /// </summary>
        public override Dictionary<uint, List<ChannelDataBase>> GetBinaryData(long startTime, long endTime, List<uint> parameters,
            out List<long> startTimeList, out List<long> endTimeList, out long minStartTime, out long maxEndTime)
        {
            // Both time lists are returned empty and the dictionary has no channels.
            startTimeList = new List<long>();
            endTimeList = new List<long>();
            // minStartTime and maxEndTime are set to the widest possible ticks, not to any real
            // data range.
            minStartTime = PQZDateTime.MinValue.TicksTelroLor;
            maxEndTime = PQZDateTime.MaxValue.TicksTelroLor;
            return new Dictionary<uint, List<ChannelDataBase>>();
        }

        #endregion



    }
}

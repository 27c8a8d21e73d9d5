/*
 * Partial of the physical component that serves parameter, nominal-value and event queries and
 * handles file intake, passing most work to the component's _DAL store, its DeviceGateway or
 * shared manager singletons. When _isExternalDB is set, nominal values and events come from the
 * device gateway, alone or merged with local rows, instead of the local database. The event
 * readers share one time-shift pattern: the TimeShift configuration is added to the requested
 * range before querying and subtracted from the returned start and end times. Reconfiguration
 * clears directory items and idle file items, pauses the data fetcher while intervals are pruned,
 * and then turns the fetcher back on.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using static FENROBEX.Data.Events.SortEvents;
using FENROBEX.Data.File.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.DataFetcher.Enum;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using FENROBEX.Compression;

namespace FENROBEX.Server.Components
{
    public partial class FENROBEXPhysicalComponent : FENROBEXLocalComponent
    {
        #region Public Methods

        /// <summary>
        /// Resets fetch bookkeeping after a configuration change, in a fixed order: clear status
        /// items, pause the fetcher if it was on, wait for any running fetch, prune intervals, then
        /// turn the fetcher back on.
        /// </summary>
        public void RemoveItemsAfterConfigurationsChanges()
        {
            _DAL.ClearStatusItemTable(new MappingStatusParameter("Directories"));
            // Only file items still in Idle status are dropped, while the Directories table is
            // cleared completely.
            _DAL.RemoveStatusItemByStatus(FileItemStatus.Idle.ToString(), new MappingStatusParameter(FILES_TABLE_NAME));

            bool wasFetcherEnable;

            // A missing DataFetcherEnable value counts as disabled, so the fetcher is then neither
            // paused nor turned back on later.
            if (!TryGetLastConfiguration(StandardConfigurationEnum.DataFetcherEnable, out wasFetcherEnable))
            {
                wasFetcherEnable = false;
            }

            if (wasFetcherEnable)
            {
                // Switching the fetcher off first keeps new fetches from starting while intervals
                // are removed below.
                ConfigurationParameterAndValue confPrmAndVal = new ConfigurationParameterAndValue(StandardConfigurationEnum.DataFetcherEnable, new FENROBEXValue<bool>(false));
                SetConfiguration(confPrmAndVal, PQZDateTime.UtcNowTelroLor);
            }

            // Polls every 6 seconds and gives up once the counter passes 14, so it waits at most
            // 15 sleeps (about 90 seconds) and then continues even if a fetch is still running.
            int counterWaitToFetcyhThread = 0;
            // Result blocks the calling thread until the asynchronous check completes.
            bool isCurrentlyFetchingData = FENROBEXDataFetcherManager.Instance.IsCompCurrentlyFetchingData(this).Result;
            while (isCurrentlyFetchingData)
            {
                System.Threading.Thread.Sleep(6000);
                isCurrentlyFetchingData = FENROBEXDataFetcherManager.Instance.IsCompCurrentlyFetchingData(this).Result;
                counterWaitToFetcyhThread++;

                if (counterWaitToFetcyhThread > 14)
                    break;
            }
            // Walks the enum in value order and keeps the last member before the first name
            // without "Instant"; e.g. with values InstantWithoutSync, InstantX, Periodic it picks
            // InstantX. If the first member lacks "Instant", the initial InstantWithoutSync is
            // kept.
            FetchTypeEnum maxDataFetchType = FetchTypeEnum.InstantWithoutSync;
            foreach (FetchTypeEnum fetchType in Enum.GetValues(typeof(FetchTypeEnum)).Cast<FetchTypeEnum>())
            {
                string fetchTypeString = fetchType.ToString();
                if (!fetchTypeString.Contains("Instant"))
                    break;

                maxDataFetchType = fetchType;
            }
            // Intervals whose fetch type is above the last instant type are removed, so only
            // instant-type intervals survive the reset.
            _DAL.RemoveAllIntervalsAboveFetchType(maxDataFetchType);

            // Restores the fetcher only when it was enabled before, keeping the earlier state.
            if (wasFetcherEnable)
            {
                ConfigurationParameterAndValue confPrmAndVal = new ConfigurationParameterAndValue(StandardConfigurationEnum.DataFetcherEnable, new FENROBEXValue<bool>(true));
                SetConfiguration(confPrmAndVal, PQZDateTime.UtcNowTelroLor);
            }
        }

        /// <summary>
        /// Unlike the reset above, this clears both the directory and file tables regardless of
        /// item status.
        /// </summary>
        public void RemoveAllDirectoryAndFilesItems()
        {
            _DAL.ClearStatusItemTable(new MappingStatusParameter("Directories"));
            _DAL.ClearStatusItemTable(new MappingStatusParameter(FILES_TABLE_NAME));
        }

        /// <summary>
        /// Splits fileList using the status table named by parameter: the returned sequence holds
        /// files not yet recorded, and alreadyExistFileList receives the rest.
        /// </summary>
        public IEnumerable<FileInfo> GetFilesThatDoNotProcessed(IEnumerable<FileInfo> fileList, MappingStatusParameter parameter, out List<FileInfo> alreadyExistFileList)
        {
            return _DAL.GetFilesThatDoNotProcessed(fileList, parameter, out alreadyExistFileList);
        }

        public override void GetAllSupportedParameters(long startTime, long endTime, out HashSet<string> standardParameters, out string customParameters, out string networkToFeederXMLMapping)
        {
            // The store takes its out parameters in a different order than this method declares,
            // so each one is passed to the matching argument by name.
            _DAL.GetAllMeasurementSupportedParameters(startTime, endTime, _isExternalDB, UnitType, out networkToFeederXMLMapping, out standardParameters, out customParameters);
        }

        public override void GetAllInstantElectricalParameters(bool isRealTimeOperation, out HashSet<string> standardParameters, out string customParameters, out string networkToFeederXMLMapping)
        {
            _DAL.GetAllMeasurementInstantParameters(_isExternalDB, isRealTimeOperation, out standardParameters, out customParameters, out networkToFeederXMLMapping);
        }

        public override void GetAllMeasurementParametersThatHaveData(out List<string> standardParameters, out string customParameters)
        {
            _DAL.GetAllMeasurementParametersThatHaveData(out standardParameters, out customParameters);
        }

        /// <summary>
        /// customPrmsString receives the custom parameters as one string, alongside the returned
        /// set filtered by fetching method.
        /// </summary>
        public HashSet<MeasurementParameterBase> GetAllMeasurementParameters(FetchingMethodEnum fetchingMethodEnum, out string customPrmsString)
        {
            return _DAL.GetAllMeasurementParameters(fetchingMethodEnum, out customPrmsString);
        }

        public string GetAllCustomParameters(long startTime, long endTime)
        {
            return _DAL.GetAllCustomParameters(startTime, endTime);
        }

        public override void InsertParameters(IEnumerable<ParameterOfUnit> paramList)
        {
            base.InsertParameters(paramList);
        }

        /// <summary>
        /// Returns null when the channel parameter has no network/feeder mapping; otherwise the
        /// feeder, parallel, general number and phase from the lookup build the electrical
        /// parameter.
        /// </summary>
        public MeasurementParameterBase ConvertChannelToNetwrokFeeder(ChannelMeasurementParameter param)
        {
            uint networkFeederNumber;
            uint parallelNumber;
            uint generalNumber;
            PhaseMeasurementEnum phase;
            if (IsNeedToChangeParameterToNetworkFeeder(param, out networkFeederNumber, out parallelNumber, out generalNumber, out phase))
                return MeasurementParameterFactory.ConvertChannelParameterToElectricalParameter(param, networkFeederNumber, parallelNumber, generalNumber, phase);
            
            return null;
        }

        /// <summary>
        /// Inverse of the conversion above: returns null when no channel number maps to the
        /// network/feeder parameter.
        /// </summary>
        public MeasurementParameterBase ConvertNetwrokFeederToChannel(NetworkFeederMeasurementParameter param)
        {
            uint channelNumber;
            if (IsNeedToChangeParameterToChannelParam(param, out channelNumber))
                return MeasurementParameterFactory.ConvertElectricalParameterToChannelParameter(param, channelNumber);

            return null;
        }

        /// <summary>
        /// Sorts the parameters of the time range into separate per-channel maps by channel kind,
        /// and allChannels lists the channel numbers involved.
        /// </summary>
        public void BuildDigitalRelayAndAnalogParameters(long stratTime, long endTime, SyncInterval sync,
            out Dictionary<uint, List<StandardMeasurementParameter>> digitalInputChannels,
            out Dictionary<uint, List<StandardMeasurementParameter>> digitalOutputChannels,
            out Dictionary<uint, List<StandardMeasurementParameter>> analogInputChannels,
            out Dictionary<uint, List<StandardMeasurementParameter>> analogOuptputChannels,
            out Dictionary<uint, List<StandardMeasurementParameter>> relayChannels,
            out Dictionary<uint, List<StandardMeasurementParameter>> customChannels,
            out List<uint> allChannels)
        {
            _DAL.BuildDigitalRelayAndAnalogParameters(stratTime, endTime, sync,
                out digitalInputChannels,
                out digitalOutputChannels,
                out analogInputChannels,
                out analogOuptputChannels,
                out relayChannels,
                out customChannels,
                out allChannels);
        }

        /// <summary>
        /// Revises the stored fetching method of every component parameter and writes back only the
        /// parameters whose method changed.
        /// </summary>
        public void UpdateParametertsThatCalculateToParameterThatFetchData()
        {
            List<ParameterOfUnit> allParams = _DAL.GetAllComponentParameters();
            foreach (ParameterOfUnit paramOfUnit in allParams)
            {
                bool isNeedToUpdate = false;
                if (paramOfUnit.ParameterName.StartsWith("MULTI_STD_HRMSINCYC_")
                    || paramOfUnit.ParameterName.StartsWith("MULTI_STD_HRMSPERINCYC_")
                    || paramOfUnit.ParameterName.StartsWith("MULTI_STD_IHRMSB_")
                    || paramOfUnit.ParameterName.StartsWith("MULTI_STD_PWRHRMSACT_")
                    || paramOfUnit.ParameterName.StartsWith("MULTI_STD_PWRHRMSAPP_")
                    || paramOfUnit.ParameterName.StartsWith("MULTI_STD_PWRHRMSPF_")
                    || paramOfUnit.ParameterName.StartsWith("MULTI_STD_PWRHRMSREACT_")
                    || paramOfUnit.ParameterName.StartsWith("MULTI_STD_IHRMS")
                    || paramOfUnit.ParameterName.Contains("_B3SEC_")) //if parameter is one of the names above - take value from inc.
                {
                    // Parameters matching these name patterns are always read from the Inc source,
                    // whatever method they had.
                    isNeedToUpdate = true;
                    paramOfUnit.FetchingMethod = FetchingMethodEnum.Inc;
                }
                //if method enum is calculate, check if that parameter support fetch:
                else if (paramOfUnit.FetchingMethod == FetchingMethodEnum.Calculate || paramOfUnit.FetchingMethod == FetchingMethodEnum.Inc)
                {
                    // A Calculate or Inc parameter is marked Forbidden unless its support level is
                    // Support or IfOtherMethodNotSupported.
                    if (paramOfUnit.SupportFetching != SupportFetchingMethodEnum.Support && paramOfUnit.SupportFetching != SupportFetchingMethodEnum.IfOtherMethodNotSupported)
                    {
                        isNeedToUpdate = true;
                        paramOfUnit.FetchingMethod = FetchingMethodEnum.Forbidden;
                    }
                }
                if (isNeedToUpdate)
                    _DAL.UpdateDataFetchMethod(paramOfUnit);
            }
        }

        /// <summary>
        /// Float overload of the nominal lookup: for an external database it reads through the
        /// double path and narrows the result. Any exception, including a parameter that is not a
        /// StandardMeasurementParameter, yields false.
        /// </summary>
        public override bool TryGetNominalConfig(MeasurementParameterBase parameter, long startTime, long endTime, out float value)
        {
            value = -1;

            try
            {
                if (_isExternalDB)
                {
                    // Starts at -1 so the value passed by ref stays -1 when no configuration is
                    // found.
                    double dValue = -1;
                    bool rslt = TryGetNominalOfExternalDevice((StandardMeasurementParameter)parameter, startTime, endTime, ref dValue);
                    value = (float)dValue;
                    return rslt;
                }
                else
                {
                    return base.TryGetNominalConfig(parameter, startTime, endTime, out value);
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Double overload: uses the external-device lookup when _isExternalDB is set, otherwise
        /// the base component; any exception yields false.
        /// </summary>
        public override bool TryGetNominalConfig(StandardMeasurementParameter parameter, long startTime, long endTime, out double value)
        {
            value = -1;
            try
            {
                if (_isExternalDB)
                {
                    return TryGetNominalOfExternalDevice(parameter, startTime, endTime, ref value);
                }
                else
                {
                    return base.TryGetNominalConfig(parameter, startTime, endTime, out value);
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Chooses which nominal configuration to read from the parameter's group: the remote
        /// network/feeder nominal for IDMD and EDMD, otherwise the voltage nominal of a channel.
        /// </summary>
        private bool TryGetNominalOfExternalDevice(StandardMeasurementParameter parameter, long startTime, long endTime, ref double value)
        {
            bool rslt = false;

            ConfigurationParameterBase confPrm = null;

            if (parameter.Group == Group.IDMD || parameter.Group == Group.EDMD)
            {
                confPrm = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.RemoteNetwokFeederNominal);
                rslt = TryGetConfFromExternalDB(startTime, endTime, ref value, confPrm);

                return rslt;
            }
            else
            {
                // Reads the voltage nominal of channel 1 first and falls back to channel 10 only
                // when channel 1 gives no value.
                confPrm = new ChannelConfiguration(StandardConfigurationEnum.VoltageNominal, FENROBEXType.REAL8, 1);
                rslt = TryGetConfFromExternalDB(startTime, endTime, ref value, confPrm);

                if (!rslt)
                {
                    //try with channel 10 which may be the voltage channel
                    confPrm = new ChannelConfiguration(StandardConfigurationEnum.VoltageNominal, FENROBEXType.REAL8, 10);
                    rslt = TryGetConfFromExternalDB(startTime, endTime, ref value, confPrm);
                }
            }

            return rslt;
        }

        /// <summary>
        /// Reads a double configuration valid at endTime, from the device gateway when the
        /// configuration belongs to the device, otherwise from the local store.
        /// </summary>
        private bool TryGetConfFromExternalDB(long startTime, long endTime, ref double value, ConfigurationParameterBase confPrm)
        {
            if (FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confPrm, UnitType))
            {
                // Device configurations can only come through the gateway, so a missing gateway is
                // raised as an exception, which the public callers catch and report as false.
                if (DeviceGateway == null)
                    throw new Exception("Device gateway not exists!");

                Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> configsByTime = DeviceGateway.GetConfigurationsInTimeRange(new PQZDateTime(startTime), new PQZDateTime(endTime), new List<ConfigurationParameterBase>() { confPrm });

                PQZDateTime reqEndTime = new PQZDateTime(endTime);
                // Finds the first change time after the requested end and takes the entry before
                // it, i.e. the latest change at or before endTime. Example: keys 10, 20, 30 with
                // end 25 stop at index 2 and take 20; with end 40 the loop runs out and takes 30.
                var keysOrdered = configsByTime.Keys.OrderBy(x => x);

                int idx = 0;
                for (idx = 0; idx < keysOrdered.Count(); idx++)
                {
                    if (reqEndTime < keysOrdered.ElementAt(idx))
                        break;
                }

                // Every change in the range is later than endTime, so no value was in force at the
                // end time.
                if(idx == 0)
                    return false;

                var pqzDtKey = keysOrdered.ElementAt(idx - 1);
                var configResult = configsByTime[pqzDtKey].GetConfigurationValue(confPrm);
                value = (configResult.ConfigurationValue as FENROBEXValue<double>).Value;
                return true;

            }
            else
            {
                // Local path: the last entry of the returned list is used as the value.
                List<ConfigurationValueAndTimes<BaseValue>> times = _DAL.GetConfigurationByTime(confPrm, startTime, endTime);

                if (times.Count > 0)
                {
                    ConfigurationValueAndTimes<BaseValue> configValueAndTimes = times.Last();
                    FENROBEXValue<double> configRealValue = configValueAndTimes.Value as FENROBEXValue<double>;

                    value = configRealValue.Value;

                    return true;
                }
            }

            return false;
        }

        public override bool CheckIfFrequencyExists(long startTime, long endTime)
        {
            try
            {
                // Frequency is treated as present when at least one channel is configured with the
                // Frequency tag of the system (network and feeder 0) for the range. Any failure of the lookup counts
                // as not present.
                List<FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID.IDAndStartEndTimes> chnList = GetChannelsAccordingToElectricalConfiguration(0, 0,
                TagConfigEnum.FREQUENCY, startTime, endTime);
                if (chnList.Count == 0)
                    return false;

            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Takes a group and returns nothing; the body performs no work.
        /// </summary>
        public void CheckIfGroupExistsInHIstoricalData(Group group)
        {

        }

        /// <summary>
        /// Scales the values of each parameter in place by the PT/CT or V-to-I ratio that fits its
        /// group and phase, replacing entries of updateParametersValues.
        /// </summary>
        public void UpdateParametersDataWithCTPT(ref MeasurementParameterAndValuesContainer updateParametersValues)
        {
            try
            {
                bool isPTExists, isCTExists, isPTNExists, isCTNExists, isCTPTExists, isCTPTNExists, isVToIExists, isVToINExists;
                double ptRatio, ctRatio, ptNRatio, ctNRatio, ctPtRatio, ctPtNRatio, vToIRatio, vToINRatio;
                // Reads all ratios at once; each flag says whether its ratio is configured, and
                // the loop below runs only if at least one is.
                GetPTAndCTAndVtoIRatio(out isPTExists, out isCTExists, out isPTNExists, out isCTNExists,
                    out isCTPTExists, out isCTPTNExists, out isVToIExists, out isVToINExists,
                    out ptRatio, out ctRatio, out ptNRatio, out ctNRatio, out ctPtRatio, out ctPtNRatio, out vToIRatio, out vToINRatio);
            

                if (isPTExists || isCTExists || isPTNExists || isCTNExists ||
                    isCTPTExists || isCTPTNExists || isVToIExists || isVToINExists)
                {
                    // Enumerates a container built from the argument, while entries of the
                    // argument itself are replaced inside the loop.
                    foreach (MeasurementParameterAndValues paramAndValue in new MeasurementParameterAndValuesContainer(updateParametersValues).GetAllMeasurementsParameterAndValues())
                    {
                        NetworkFeederMeasurementParameter networkFeederParameter = paramAndValue.MeasurementParameter as NetworkFeederMeasurementParameter;
                        // Phase comes directly from a network/feeder parameter, from the tag
                        // configured for a channel parameter, and otherwise stays PhaseUnknown.
                        PhaseMeasurementEnum phaseMeasurement = PhaseMeasurementEnum.PhaseUnknown;
                        if (networkFeederParameter != null)
                        {
                            phaseMeasurement = networkFeederParameter.Phase;
                        }
                        else
                        {
                            ChannelMeasurementParameter channelParameter = paramAndValue.MeasurementParameter as ChannelMeasurementParameter;
                            if (channelParameter != null)
                            {
                                try
                                {
                                    ConfigurationParameterAndValue confPrmValue = GetLastConfiguration(new ChannelConfiguration(StandardConfigurationEnum.ChannelTag, FENROBEXType.UINT1, channelParameter.ChannelNumber), null);
                                    if (confPrmValue != null)
                                    {
                                        // The channel tag is stored as a byte and read as a
                                        // TagConfigEnum to obtain the phase; a failed lookup
                                        // leaves PhaseUnknown.
                                        phaseMeasurement = TagPhaseUtils.ConvertTagToPhase((TagConfigEnum)((FENROBEXValue<byte>)confPrmValue.ConfigurationValue).Value);
                                    }
                                }
                                catch { }
                            }
                        }

                        StandardMeasurementParameter stdPrm = paramAndValue.MeasurementParameter as StandardMeasurementParameter;

                        double ratio;
                        bool rslt = GetRatioOfPTCTToMultDataAccordingToGroup(stdPrm.Group, phaseMeasurement,
                           isPTExists, isCTExists, isPTNExists, isCTNExists, isCTPTExists, isCTPTNExists, isVToIExists, isVToINExists,
                           ptRatio, ctRatio, ptNRatio, ctNRatio, ctPtRatio, ctPtNRatio, vToIRatio, vToINRatio, out ratio);

                        if (rslt)
                        {
                            // A ratio of exactly 1 would leave values unchanged, so such entries
                            // are not rebuilt.
                            if (ratio != 1)
                            {
                                List<BaseValue> updateValues = new List<BaseValue>();
                                foreach (BaseValue value in paramAndValue.MeasurementValues)
                                {
                                    // Each value must be a float data value. Example: 2.5 with
                                    // ratio 100 becomes 250, stored as REAL4 with the original
                                    // status.
                                    BaseDataValue<float> baseVal = (BaseDataValue<float>)value;
                                    float updateValue = (float)(baseVal.Value * ratio);
                                    updateValues.Add(new BaseDataValue<float>(updateValue, FENROBEXType.REAL4, baseVal.Status));
                                }
                                updateParametersValues[paramAndValue.MeasurementParameter] = new MeasurementParameterAndValues(paramAndValue.MeasurementParameter,
                                    updateValues, paramAndValue.Status);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns events for the range, merging local and device events for an external database,
        /// otherwise choosing the store query from the filter kind. It then undoes the time shift
        /// and fills in missing PQ event values.
        /// </summary>
        public override EventsContainer GetEvents(long startTime, long endTime, EventRequestTypeEnum requestType,
                                                                FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType,
                                                                SegmentationTypeEnum separationType, bool isTimeShiftRelevant, out uint numberOfEntireEvents, string userName = "")
        {
            long confTime = 0;
            EventsContainer eventsContainer;
            //if isTimeShiftRelevant is true, to get the Original time from DB, add the confTime from the component:
            if (isTimeShiftRelevant)
            {
                ConfigurationParameterAndValue confValue = GetLastConfiguration(StandardConfigurationEnum.TimeShift);
                if (confValue != null && confValue.Status == PQZStatus.OK && confValue.ConfigurationValue != null)
                {
                    FENROBEXValue<long> configValue = confValue.ConfigurationValue as FENROBEXValue<long>;
                    if (configValue != null)
                    {
                        confTime = configValue.Value;
                        startTime += confTime;
                        endTime += confTime;
                    }
                }
            }

            // by pass if Power Quality parameter as Single External devices

            if (this._isExternalDB)
            {
                // For an external database, locally stored events are read first and then added to
                // the gateway's events, giving one combined list.
                EventsContainer eventsContainerLocal = this._DAL.GetEvents(startTime, endTime, eventFilterContainer, maxAllowedEvents, FENROBEXEventDetectionManager.Instance.EventsDescription, limitType, out numberOfEntireEvents, userName);

                eventsContainer = this.DeviceGateway.GetEvents(startTime, endTime, eventFilterContainer, maxAllowedEvents, limitType, separationType).GetEventsContainer();

                foreach (var evtLocal in eventsContainerLocal)
                {
                    eventsContainer.AddEvent(evtLocal);
                }

                switch (limitType)
                {
                    // TopHighestSeverityEvents sorts the merged events by ascending start time,
                    // FirstNEventsByStartDate by descending start time, and Unlimited leaves the
                    // order as it is.
                    case LimitTypeEnum.TopHighestSeverityEvents:
                        //sort by start date ascending
                        SortAscStartTime ascSort = new SortAscStartTime();
                        ((List<EventBase>)eventsContainer.GetAllEvents()).Sort(ascSort);
                        break;
                    case LimitTypeEnum.FirstNEventsByStartDate:
                        //sort by start date descending
                        SortDescStartTime descSort = new SortDescStartTime();
                        ((List<EventBase>)eventsContainer.GetAllEvents()).Sort(descSort);
                        break;
                    case LimitTypeEnum.Unlimited:
                        break;
                }

                // Truncation keeps the first maxAllowedEvents after sorting, so the sort decides
                // which events survive.
                if (maxAllowedEvents < eventsContainer.Count)
                {
                    eventsContainer = new EventsContainer(((List<EventBase>)eventsContainer.GetAllEvents()).GetRange(0, (int)maxAllowedEvents));
                }

                // In this path the reported total is the count after truncation, not the number of
                // events that matched.
                numberOfEntireEvents = (uint)eventsContainer.Count;
            }
            else if (eventFilterContainer.IsOnlySystemEVents())
            {
                eventsContainer = new EventsContainer(this._DAL.GetSystemEvents(startTime, endTime, eventFilterContainer, maxAllowedEvents, limitType, out numberOfEntireEvents, userName));
            }
            else if (eventFilterContainer.IsOnlyPQEVents())
            {
                eventsContainer = new EventsContainer(this._DAL.GetPQEvents(startTime, endTime, eventFilterContainer, maxAllowedEvents, FENROBEXEventDetectionManager.Instance.EventsDescription, limitType, out numberOfEntireEvents, false, false));
            }
            else
            {
                eventsContainer = _DAL.GetEvents(startTime, endTime, eventFilterContainer, maxAllowedEvents, FENROBEXEventDetectionManager.Instance.EventsDescription, limitType, out numberOfEntireEvents, userName);
            }

            if (isTimeShiftRelevant)
            {
                PQZTimeSpan shiftTime = new PQZTimeSpan(confTime);
                for (int i = 0; i < eventsContainer.Count; i++)
                {
                    EventBase evt = eventsContainer[i];

                    // the data in DB, Configured with UTC time so must to calculte the shift time
                    evt.StartTime -= shiftTime;
                    // An end time equal to MinValue is left unchanged, so events that carry no end
                    // time are not shifted.
                    if (evt.EndTime != PQZDateTime.MinValue)
                    {
                        evt.EndTime -= shiftTime;
                    }
                }
            }

            //After getting events calculate deviation in PQEvents:
            if (eventsContainer != null)
            {
                foreach (EventBase evt in eventsContainer)
                {
                    PQEvent pqEvent = evt as PQEvent;
                    if (pqEvent != null)
                    {
                        //If he has deviation, and no value, calculate value:
                        if (float.IsNaN(pqEvent.Value) && pqEvent.Channels.Count() > 0)
                        {
                            ChannelConfiguration chConfPrm = new ChannelConfiguration(StandardConfigurationEnum.VoltageNominal, FENROBEXType.REAL8, (uint)pqEvent.Channels.First());
                            ConfigurationParameterAndValue confPrmAndValue = _DAL.GetLastConfiguration(chConfPrm);
                            if (confPrmAndValue != null && confPrmAndValue.ConfigurationValue != null)
                            {
                                FENROBEXValue<double> nominalCnfValue = confPrmAndValue.ConfigurationValue as FENROBEXValue<double>;
                                if (nominalCnfValue != null)
                                {
                                    float value = (float)(nominalCnfValue.Value * pqEvent.Deviation / 100d);
                                    pqEvent.Value = value;
                                }
                            }
                        }
                    }
                }
            }

            return eventsContainer;
        }

        /// <summary>
        /// PQ-only variant of the event query that applies the same time shift; the external path
        /// asks the gateway for unsegmented events.
        /// </summary>
        public override List<PQEvent> GetPQEvents(long startTime, long endTime, FiltersGroupContainer eventFilterContainer, uint maxAllowedEvents, LimitTypeEnum limitType, bool isTimeShiftRelevant = true, bool isGetAlsoSingleAggregated = false, bool isGetStartedEvents = false)
        {
            long confTime = 0;
            if (isTimeShiftRelevant)
            {
                ConfigurationParameterAndValue confValue = GetLastConfiguration(StandardConfigurationEnum.TimeShift);
                if (confValue != null && confValue.Status == PQZStatus.OK && confValue.ConfigurationValue != null)
                {
                    FENROBEXValue<long> configValue = confValue.ConfigurationValue as FENROBEXValue<long>;
                    if (configValue != null)
                    {
                        confTime = configValue.Value;
                        startTime += confTime;
                        endTime += confTime;
                    }
                }
            }
           
            // by pass if Power Quality parameter as Single External devices
            if (this._isExternalDB)
            {
                List<PQEvent> listEvt = new List<PQEvent>();

                var evtContainer = this.DeviceGateway.GetEvents(startTime, endTime, eventFilterContainer, maxAllowedEvents, limitType, SegmentationTypeEnum.UnSegmented).GetEventsContainer();

                foreach (var evt in evtContainer)
                {
                    if (isTimeShiftRelevant)
                    {
                        // Gateway events are shifted one by one here, skipping end times equal to
                        // MinValue as in GetEvents.
                        PQZTimeSpan shiftTime = new PQZTimeSpan(confTime);
                        evt.StartTime -= shiftTime;
                        if (evt.EndTime != PQZDateTime.MinValue)
                        {
                            evt.EndTime -= shiftTime;
                        }
                    }
                    // Each gateway event is added as PQEvent via an as cast.
                    listEvt.Add(evt as PQEvent);
                }

                return listEvt;
            }

            uint count;
            // The total count from the store is not returned; only the list is.
            List<PQEvent> results= _DAL.GetPQEvents(startTime, endTime, eventFilterContainer, maxAllowedEvents, FENROBEXEventDetectionManager.Instance.EventsDescription, limitType, out count, isGetAlsoSingleAggregated, isGetStartedEvents);

            if (isTimeShiftRelevant)
            {
                PQZTimeSpan shiftTime = new PQZTimeSpan(confTime);
                for (int i = 0; i < results.Count; i++)
                {
                    var evt = results[i];

                    // the data in DB, Configured with UTC time so must to calculte the shift time
                    evt.StartTime -= shiftTime;
                    evt.EndTime -= shiftTime;
                }
            }
            return results;
        }

        /// <summary>
        /// System-event variant: the query range is shifted forward and the returned start and end
        /// times are shifted back by the same TimeShift amount.
        /// </summary>
        public override List<SystemEvent> GetSystemEvent(long startTime, long endTime, FiltersGroupContainer eventFilterContainer,
            uint maxAllowedEvents, LimitTypeEnum limitType, bool isTimeShiftRelevant = true)
        {
            long confTime = 0;
            if (isTimeShiftRelevant)
            {
                ConfigurationParameterAndValue confValue = GetLastConfiguration(StandardConfigurationEnum.TimeShift);
                if (confValue != null && confValue.Status == PQZStatus.OK && confValue.ConfigurationValue != null)
                {
                    FENROBEXValue<long> configValue = confValue.ConfigurationValue as FENROBEXValue<long>;
                    if (configValue != null)
                    {
                        confTime = configValue.Value;
                        startTime += confTime;
                        endTime += confTime;
                    }
                }
            }

            uint count;
            List<SystemEvent> results = _DAL.GetSystemEvents(startTime, endTime, eventFilterContainer, maxAllowedEvents, limitType, out count,"");
           
            if (isTimeShiftRelevant)
            {
                PQZTimeSpan shiftTime = new PQZTimeSpan(confTime);
                for (int i = 0; i < results.Count; i++)
                {
                    var evt = results[i];

                    // the data in DB, Configured with UTC time so must to calculte the shift time
                    evt.StartTime -= shiftTime;
                    evt.EndTime -= shiftTime;
                }
            }
            return results;
        }

        public PQEvent GetPqEventByID(uint id)
        {
            return this._DAL.GetPQEventByID(id);
        }

       
        /// <summary>
        /// Unpacks a zip payload into name-to-bytes pairs and hands them to the folder transfer
        /// below.
        /// </summary>
        public void TransferCompressedFilesToIncomingFolder(byte[] filesData)
        {
            Dictionary<string, byte[]> files = FilesCompressor.ExtractZipData(filesData);

            TransferFilesToIncomingFolder(files);
        }

        /// <summary>
        /// Writes each file to the component's temp folder, then moves it into the incoming folder,
        /// so a file shows up in incoming only after it is fully written.
        /// </summary>
        public void TransferFilesToIncomingFolder(Dictionary<string, byte[]> files)
        {
            string tempFolder = SolsaVelsManager.Instance.GetTempFolderPath(this);
            string incomingFolder = SolsaVelsManager.Instance.GetIncomingFolderPath(this);
            // If either folder is missing, no file is written and nothing is reported.
            if (Directory.Exists(tempFolder) && Directory.Exists(incomingFolder))
            {
                foreach (KeyValuePair<string, byte[]> file in files)
                {
                    try
                    {
                        // Only the file name part of the key is used, so any directory part in the
                        // archive entry is dropped.
                        string tempFileName = new FileInfo(file.Key).Name;
                        string tempFilePath = Path.Combine(tempFolder, tempFileName);
                        //try copy file to incoming:
                        string incomingFilePath = Path.Combine(incomingFolder, tempFileName);
                        // Creates or truncates the temp file and closes it, so the stream below
                        // opens an existing, empty file for writing.
                        File.Create(tempFilePath).Close();
                        using (FileStream fs = new FileStream(tempFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                        {
                            fs.Seek(0, SeekOrigin.Begin);
                            fs.Write(file.Value, 0, file.Value.Length);
                        }
                        // File.Move throws when the target already exists; the catch below reports
                        // that like any other failure and the loop continues with the next file.
                        File.Move(tempFilePath, incomingFilePath);

                    }
                    catch (Exception e)
                    {
                        // A failure affects only that file: a scheduled-task error system event
                        // with the exception message is raised and stored, and the loop continues.
                        string eventDescription = "Fail to copy file to incoming folder:";
                        SystemEvent evt = new SystemEvent(_compID, FENROBEX.Data.Events.Enums.EventClass.Error_ScheduledTask, PQZDateTime.UtcNowTelroLor, 120, eventDescription + " " + e.Message);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(evt);
                    }
                }
            }
        }
        #endregion Public Methods
    }

}

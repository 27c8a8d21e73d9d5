using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.DataComposer;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.MathProcessor;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using TelroLor;
using FENROBEX.G4.Json;
using System.ServiceModel;
using FENROBEX.PQZBinary;
using System.Numerics;
using FENROBEX.PQZIP;
using FENROBEX.Data.Measurements.CustomParameter;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEX.Service.FENROBEXService
    {
        /// <summary>
        /// Computes statistic distributions for the requested parameters and appends one
        /// StatisticsParameterValue per entry of statisticsParam to statisticsParamsValue, in the
        /// same order. When AutoDetectRange is set, the value range for each standard or custom
        /// parameter is found here from loaded data before the distribution request.
        /// </summary>
        private async Task LoadStatisticParameterValues(GetStatisticsRecord requestRecord, bool isTimeShiftRelevant,
            List<StatisticsMeasurementParameter> statisticsParam,
            List<StatisticsParameterValue> statisticsParamsValue)
        {
            long startTime = requestRecord.StartTime.TicksTelroLor;
            long endTime = requestRecord.EndTime.TicksTelroLor;

            FENROBEXPhysicalComponent cmp =
                SolsaVelsManager.Instance.GetPhysicalComponent(requestRecord.ObjectID.Value);

            // The device clock offset is added to both ends, so the window keeps its length and
            // only moves. For example, an offset of +5 seconds in PQZ ticks moves both ends 5
            // seconds later. It is applied only when the last GlobalSynchronizeTime configuration
            // exists, has OK status and holds a long value; otherwise the requested times are used
            // as given.
            if (isTimeShiftRelevant)
            {
                ConfigurationParameterAndValue lastTimeShift =
                    cmp.GetLastConfiguration(StandardConfigurationEnum.GlobalSynchronizeTime);

                if (lastTimeShift != null && lastTimeShift.Status == PQZStatus.OK)
                {
                    if (lastTimeShift.ConfigurationValue is FENROBEXValue<long> timeShiftValue
                    )
                    {
                        startTime += timeShiftValue.Value;
                        endTime += timeShiftValue.Value;
                    }
                }
            }

            // Copied once so the same flag value reaches every later statistics call.
            bool includeFlaggedData = requestRecord.IncludeFlaggedData;
            // Stays false unless at least one parameter has a calculation base that needs stored
            // data loaded. It is later ANDed with includeFlaggedData, so flagged data is included
            // only when both are true.
            bool needLoad = false;

            // Parameters are grouped by unit so each unit gets its own container. That container
            // holds the loaded values used to find the auto-detected ranges.
            Dictionary<UnitsEnum, List<FENROBEX.Data.Measurements.MeasurementParameterBase>> paramToLoad =
                new Dictionary<UnitsEnum, List<FENROBEX.Data.Measurements.MeasurementParameterBase>>();
            // One timestamp list is kept per calculation base. It is filled from the first load of
            // that base and reused for the event-flag check of every parameter with the same base.
            Dictionary<CalculationBase, List<PQZDateTime>> cacheDataTimestamp =
                new Dictionary<CalculationBase, List<PQZDateTime>>();

            //Prepare Parameters to be send to GetData:
            //================================
            foreach (StatisticsMeasurementParameter stp in statisticsParam)
            {
                if (stp.Parameter is StandardMeasurementParameter smp)
                {
                    // Phasor parameters set needLoad unless their group is Frequency. Cycle and
                    // the machine-interval bases always set it.
                    if ((stp.Parameter.CalcultionBase == CalculationBase.Phasor && (smp == null || smp != null && smp.Group != Group.FREQ)) ||
                        (stp.Parameter.CalcultionBase == CalculationBase.BCYC ||
                         stp.Parameter.CalcultionBase == CalculationBase.Machine02Sec ||
                         stp.Parameter.CalcultionBase == CalculationBase.Machine03Sec ||
                         stp.Parameter.CalcultionBase == CalculationBase.Machine10Min))
                    {
                        needLoad = true;
                    }

                    if (requestRecord.AutoDetectRange)
                    {
                        UnitsEnum unit;
                        List<FENROBEX.Data.Measurements.MeasurementParameterBase> parameters;
                        // Network-feeder parameters take their unit from group, base and phase.
                        // Channel parameters also use the channel's CT/PT/VT type for the window
                        // when one is configured, and fall back to group and base alone otherwise.
                        if (smp is NetworkFeederMeasurementParameter network)
                        {
                            unit = UnitsUtility.GetUnitsFromGroupAndPhase(smp.Group, smp.CalcultionBase, network.Phase);
                           
                        }
                        else
                        {
                            ChannelMeasurementParameter chp = smp as ChannelMeasurementParameter;

                            IDConfigurationsSortedByTime<BaseValue> channelType = cmp.GetChannelConfigurationByTime(
                                chp.ChannelNumber, StandardConfigurationEnum.CT_PT_VT_Type,
                                FENROBEX.Data.Configurations.Enums.FENROBEXType.UINT1, startTime, endTime);
                            if (null != channelType)
                            {
                                ChannelTypeEnum channelTypeEnum =
                                    (ChannelTypeEnum) (channelType.GetFirstItem().Value as FENROBEXValue<byte>).Value;
                                unit = UnitsUtility.GetUnitsFromGroupAndPhase(smp.Group, smp.CalcultionBase,
                                    null, channelTypeEnum);
                            }
                            else
                            {
                                unit = UnitsUtility.GetUnitsFromGroupAndPhase(smp.Group, smp.CalcultionBase);
                            }
                        }

                        if (!paramToLoad.TryGetValue(unit, out parameters))
                        {
                            parameters = new List<MeasurementParameterBase>();
                            paramToLoad[unit] = parameters;
                        }

                        parameters.Add(smp);
                    }
                }
                else
                {
                    // Custom parameters are grouped by the unit name stored in their details. A
                    // name that does not parse as a UnitsEnum leaves the parameter out of range
                    // detection, so it later takes the request's own LowRange and HighRange.
                    if (stp.Parameter is FENROBEX.Data.Measurements.CustomParameter.CustomMeasurementParameter cmp1)
                    {
                        if (stp.Parameter.CalcultionBase == CalculationBase.BCYC ||
                            stp.Parameter.CalcultionBase == CalculationBase.Machine02Sec ||
                            stp.Parameter.CalcultionBase == CalculationBase.Machine03Sec ||
                            stp.Parameter.CalcultionBase == CalculationBase.Machine10Min ||
                            stp.Parameter.CalcultionBase == CalculationBase.Phasor)
                        {
                            needLoad = true;
                        }

                        if (Enum.TryParse(cmp1.Details.Units.Name, out UnitsEnum unit))
                        {
                            List<FENROBEX.Data.Measurements.MeasurementParameterBase> parameters;
                            if (!paramToLoad.TryGetValue(unit, out parameters))
                            {
                                parameters = new List<MeasurementParameterBase>();
                                paramToLoad[unit] = parameters;
                            }

                            parameters.Add(cmp1);
                        }
                    }
                }
            }

            // Temp parameters are the request copies built by PrepareParameterForRequest. These
            // maps tie each temp copy to its local parameter in both directions, so results keyed
            // by temp parameters can be matched back to the statistics request.
            Dictionary<MeasurementParameterBase, bool> parameterDisplayEventsAsUnavailableMap =
                new Dictionary<MeasurementParameterBase, bool>();
            Dictionary<MeasurementParameterBase, MeasurementParameterBase>
                mapLocalMeasurementParameterToDataComposerTempParameter =
                    new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
            Dictionary<MeasurementParameterBase, MeasurementParameterBase>
                mapDataComposerTempParameterToLocalMeasurementParameter =
                    new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
            Dictionary<MeasurementParameterBase, Tuple<float, float>>
                dataComposerMeasurementValues = new Dictionary<MeasurementParameterBase, Tuple<float, float>>();
            // Event intervals are fetched once for the shifted window. The same list is used both
            // to skip flagged samples here and in each per-parameter statistics call.
            List<Tuple<PQZDateTime, PQZDateTime>> eventsIntervals = GetEventsTimesForStatistics(startTime, endTime,
                requestRecord);
            Dictionary<MeasurementParameterBase, SyncInterval> dataParametersSyncInterval =
                new Dictionary<MeasurementParameterBase, SyncInterval>();

            foreach (KeyValuePair<UnitsEnum, List<FENROBEX.Data.Measurements.MeasurementParameterBase>> item in paramToLoad)
            {
                FENROBEX.Data.Measurements.MeasurementParameterAndValuesContainer container =
                    new FENROBEX.Data.Measurements.MeasurementParameterAndValuesContainer();
                // Int64.MaxValue means the base calculation duration for this unit group has not
                // been set yet.
                long baseCalcDuration = Int64.MaxValue;

                foreach (MeasurementParameterBase measurementParam in item.Value)
                {
                    List<MeasurementParameterBase> parametersToLoad = new List<MeasurementParameterBase>();
                    CalculationTypeEnum calculationType = CalculationTypeEnum.Average;

                    // This may change calculationType and returns the data parameter to request
                    // together with its display-events-as-unavailable flag.
                    PrepareParameterForRequest(startTime, endTime,
                        measurementParam, ref calculationType, out MeasurementParameterBase dataParameter,
                        out bool display);
                    parameterDisplayEventsAsUnavailableMap[dataParameter] = display;

                    mapLocalMeasurementParameterToDataComposerTempParameter[measurementParam] = dataParameter;
                    mapDataComposerTempParameterToLocalMeasurementParameter[dataParameter] = measurementParam;

                    parametersToLoad.Add(dataParameter);

                    // One data request is made per parameter. It uses the IfAnyIsFlagged flagging
                    // approach with the shifted window.
                    GetBaseDataRecord dataRecord = new GetBaseDataRecord(cmp.CompGuid, startTime, endTime,
                        parametersToLoad, calculationType, 0, long.MinValue,
                        null, false, null, false, false, FlaggingApproachEnum.IfAnyIsFlagged, true);
                    Tuple<BaseDataRecord, Dictionary<MeasurementParameterBase, SyncInterval>> tmp =
                        await GetDataAsync(dataRecord, false, false);
                    BaseDataRecord baseDataRecord = tmp.Item1;
                    if (baseDataRecord.MeasurementContainer.Count > 0)
                    {
                        foreach (KeyValuePair<MeasurementParameterBase, SyncInterval> loadedParameterSyncInterval in tmp
                            .Item2)
                        {
                            dataParametersSyncInterval[loadedParameterSyncInterval.Key] =
                                loadedParameterSyncInterval.Value;
                        }

                        foreach (MeasurementParameterAndValues loadedParameterAndValues in
                            baseDataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues())
                        {
                            SyncInterval recievedDataSyncInterval = loadedParameterAndValues.MeasurementParameter.SyncInterval;
                            // Reload when the parameter is custom, or when the calculated sync
                            // interval is coarser than the interval the data came back with and
                            // neither interval is single-shot. The reload is done at the
                            // calculated interval, and it replaces the first result.
                            if (dataParametersSyncInterval.TryGetValue(loadedParameterAndValues.MeasurementParameter, out SyncInterval calcSyncInterval))
                            {
                                if ((loadedParameterAndValues.MeasurementParameter is CustomMeasurementParameter) ||
                                    ((calcSyncInterval.TimeIntervalInSec > recievedDataSyncInterval.TimeIntervalInSec) &&
                                     (calcSyncInterval.SyncIntervalEnum != IntervalSynchronized.SingleShot) &&
                                     (recievedDataSyncInterval.SyncIntervalEnum != IntervalSynchronized.SingleShot)))
                                {
                                    MeasurementParameterBase measurementParameter =
                                        loadedParameterAndValues.MeasurementParameter.Clone() as MeasurementParameterBase;
                                    // The clone takes the calculated interval, so the reload
                                    // returns data at that resolution.
                                    measurementParameter.SyncInterval = calcSyncInterval;

                                    List<MeasurementParameterBase> parametersToLoad1 = new List<MeasurementParameterBase> {measurementParameter};

                                    // The local parameter is repointed to the clone, and its
                                    // display flag moves with it. Otherwise the final lookup by
                                    // local parameter would find the stale first-load temp
                                    // parameter and skip it because it has no range.
                                    if (mapDataComposerTempParameterToLocalMeasurementParameter.TryGetValue(loadedParameterAndValues.MeasurementParameter, out MeasurementParameterBase originalParam))
                                    {
                                        MeasurementParameterBase originalDataComposerTmpParam =
                                            mapLocalMeasurementParameterToDataComposerTempParameter[originalParam];
                                        mapLocalMeasurementParameterToDataComposerTempParameter.Remove(originalParam);
                                        mapLocalMeasurementParameterToDataComposerTempParameter[originalParam] = measurementParameter;
                                        
                                        if (parameterDisplayEventsAsUnavailableMap.TryGetValue(originalDataComposerTmpParam, out bool display1))
                                        {
                                            parameterDisplayEventsAsUnavailableMap.Remove(originalDataComposerTmpParam);
                                            parameterDisplayEventsAsUnavailableMap[measurementParameter] = display1;
                                        }
                                    }

                                    // dataRecord is replaced here so the duration and timestamp
                                    // step below read the reloaded parameter's sync interval.
                                    dataRecord = new
                                        GetBaseDataRecord(cmp.CompGuid, startTime, endTime,
                                            parametersToLoad1, calculationType, 0, long.MinValue,
                                            null, false, null, false, false, FlaggingApproachEnum.IfAnyIsFlagged, true);
                                    Tuple<BaseDataRecord, Dictionary<MeasurementParameterBase, SyncInterval>> tt =
                                        await GetDataAsync(dataRecord, false, false);
                                    baseDataRecord = tt.Item1;
                                    foreach (KeyValuePair<MeasurementParameterBase, SyncInterval>
                                        loadedParameterSyncInterval in tt.Item2)
                                    {
                                        dataParametersSyncInterval[loadedParameterSyncInterval.Key] =
                                            loadedParameterSyncInterval.Value;
                                    }

                                    foreach (MeasurementParameterAndValues measurementParameterAndValues in
                                        baseDataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues())
                                    {
                                        container.Add(measurementParameterAndValues);
                                    }
                                }
                                else
                                {
                                    container.Add(loadedParameterAndValues);
                                }
                            }
                            else
                            {
                                container.Add(loadedParameterAndValues);
                            }
                        }

                        // The duration is set the first time in each unit group, or when this
                        // calculation base has no cached timestamps. Otherwise the first cached
                        // timestamps and the current duration are kept.
                        if (baseCalcDuration == long.MaxValue ||
                            !cacheDataTimestamp.TryGetValue(measurementParam.CalcultionBase, out List<PQZDateTime> dataTimeStamp))
                        {
                            MeasurementParameterBase param = dataRecord.Parameters.First();
                            if (param.SyncInterval.SyncIntervalEnum != IntervalSynchronized.SingleShot)
                            {
                                // For interval-synchronized data, the duration is the interval
                                // length in PQZ ticks. For example, a 3 second interval becomes
                                // PQZTimeSpan.FromSeconds(3). Single-shot data takes a fixed
                                // duration from its calculation base instead.
                                PQZTimeSpan durationPQZ = PQZTimeSpan.FromSeconds(param.SyncInterval.TimeIntervalInSec);
                                baseCalcDuration = durationPQZ.TicksTelroLor;
                            }
                            else
                            {
                                baseCalcDuration = GetDurationFromCalcBase(param.CalcultionBase);
                            }

                            dataTimeStamp = baseDataRecord.DataTimeStamps;
                            cacheDataTimestamp[measurementParam.CalcultionBase] = dataTimeStamp;
                        }
                    }

                    // If nothing has loaded yet in this unit group, baseCalcDuration is still
                    // Int64.MaxValue.
                    PQZTimeSpan calcSpan = new PQZTimeSpan(baseCalcDuration);
                    foreach (MeasurementParameterAndValues measurementParameterAndValues in container.GetAllMeasurementsParameterAndValues())
                    {
                        List<bool> isBlockTimeStampIsInAnyBlock = new List<bool>();
                        // A sample counts as flagged when its interval [t, t + calcSpan] overlaps
                        // any event interval. Touching an end counts as overlap. For example, a
                        // sample at 10:00 with a 10-minute span overlaps an event from 10:09 to
                        // 10:12.
                        foreach (PQZDateTime dateTime in cacheDataTimestamp[measurementParameterAndValues.MeasurementParameter.CalcultionBase])
                        {
                            bool inBLock = false;
                            foreach (Tuple<PQZDateTime, PQZDateTime> eventsInterval in eventsIntervals)
                            {
                                if (dateTime + calcSpan >= eventsInterval.Item1 && dateTime <= eventsInterval.Item2)
                                {
                                    inBLock = true;
                                    break;
                                }
                            }

                            isBlockTimeStampIsInAnyBlock.Add(inBLock);
                        }

                        // The seeds are inverted so the first accepted value sets both ends. If no
                        // value is accepted, the stored range stays (MaxValue, MinValue).
                        float rangeLow = Single.MaxValue;
                        float rangeHigh = Single.MinValue;
                        // Only containers with OK status get a range. Any other status leaves the
                        // parameter without an entry, so the final loop skips it.
                        if (measurementParameterAndValues.Status == PQZStatus.OK)
                        {
                            for (int i = 0; i < measurementParameterAndValues.MeasurementValues.Count; i++)
                            {
                                BaseDataValue<float> data =
                                    measurementParameterAndValues.MeasurementValues[i] as BaseDataValue<float>;
                                // Invalid samples are always skipped. Flagged samples are skipped
                                // only when flagged data is excluded.
                                if (data.Status != DataValueStatus.Invalid)
                                {
                                    if (requestRecord.IncludeFlaggedData ||
                                        (!requestRecord.IncludeFlaggedData && !isBlockTimeStampIsInAnyBlock[i]))
                                    {
                                        if (data.Value < rangeLow)
                                        {
                                            rangeLow = data.Value;
                                        }

                                        if (data.Value > rangeHigh)
                                        {
                                            rangeHigh = data.Value;
                                        }
                                    }
                                }
                            }

                            dataComposerMeasurementValues[measurementParameterAndValues.MeasurementParameter] =
                                new Tuple<float, float>(rangeLow, rangeHigh);
                        }
                    }
                }
            }
            
            Dictionary<MeasurementParameterBase, MeasurementParameterBase>
                mapDataComposerTempParameterToStatisticsMeasurementParameter = new Dictionary<MeasurementParameterBase, MeasurementParameterBase>();
            foreach (StatisticsMeasurementParameter statisticsParameter in statisticsParam)
            {
                MeasurementParameterBase dataComposerMeasurementParameter = null;
                float rangeLow;
                float rangeHigh;
                bool displayEventsAsUnavailable;
                bool autoRange;
                // Parameters whose range was detected here use that range with autoRange off.
                // Parameters with no detected range entry are left out of the output entirely.
                if (mapLocalMeasurementParameterToDataComposerTempParameter.TryGetValue(statisticsParameter.Parameter,
                    out dataComposerMeasurementParameter))
                {
                    if (!dataComposerMeasurementValues.ContainsKey(dataComposerMeasurementParameter))
                    {
                        continue;
                    }

                    rangeLow = dataComposerMeasurementValues[dataComposerMeasurementParameter].Item1;
                    rangeHigh = dataComposerMeasurementValues[dataComposerMeasurementParameter].Item2;
                    displayEventsAsUnavailable =
                        parameterDisplayEventsAsUnavailableMap[dataComposerMeasurementParameter];
                    autoRange = false;
                }
                else
                {
                    // This map is never filled, so this lookup always returns false. The call
                    // therefore goes out with no data parameter, displayEventsAsUnavailable false,
                    // the request's own range, and the request's auto-range setting.
                    displayEventsAsUnavailable = mapDataComposerTempParameterToStatisticsMeasurementParameter.TryGetValue(
                        statisticsParameter.Parameter, out dataComposerMeasurementParameter);
                    rangeLow = statisticsParameter.LowRange;
                    rangeHigh = statisticsParameter.HighRange;
                    autoRange = requestRecord.AutoDetectRange;
                }

                // Statistics are requested one parameter at a time, in the order of
                // statisticsParam.
                StatisticsParameterValue statisticsParameterValue = await GetRegularParameterStatisticDataAsync(
                    requestRecord.ObjectID.Value,
                    startTime, endTime, statisticsParameter.Parameter, requestRecord.CalculationType,
                    requestRecord.NumOfRanges, rangeLow, rangeHigh, requestRecord.PercentageLow,
                    requestRecord.PercentageHigh, autoRange, includeFlaggedData & needLoad,
                    eventsIntervals, dataParametersSyncInterval, dataComposerMeasurementParameter, displayEventsAsUnavailable);
                statisticsParamsValue.Add(statisticsParameterValue);
            }
        }
    }
}

/*
 * Fetches the recorded measurements around one selected power-quality event and turns them into
 * chart data. GetDataOfEvent builds a time window around the event and picks the quantities and
 * sampling interval by event class. It collects measurement parameters from the event's channels,
 * or from its feeders and phases through AddEventNetFeederPrm. It then sends one request that
 * holds a data record and an electrical-map configuration record. The reply is sorted and scaled
 * into EventChartDataInfo, and the call also sets the shared MsrPrmBase,
 * CompChannelTypeMappingForPQEvent and the event's name sets. Sort and GetSystemEventFilter are
 * small helpers that work on their own.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Data;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Core
{
    public partial class FENROBEXApplication
    {
        /// <summary>
        /// Returns the sorted measurement data with PQZStatus.OK, or null with the failing status.
        /// Besides the tuple it sets MsrPrmBase, CompChannelTypeMappingForPQEvent,
        /// EventChartDataInfo and the event's ChNameSet and FeederNameSet, so callers read those
        /// after the await. Any exception ends in (null, UnknownError).
        /// </summary>
        public async Task<Tuple<MeasurementPrmsDataAndTimeStamps, PQZStatus>> GetDataOfEvent(MobilePQEvent selectedEvent)
        {
            try
            {
                // Cleared first so a parameter from an earlier event is not left behind; it is set
                // again only when chart data is built further down.
                MsrPrmBase = null;
                PQZTimeSpan iEventDuration;
                // A zero-length event is treated as lasting one second, so the margin and the sync
                // interval derived below are never zero.
                if (!selectedEvent.Duration.Equals(PQZTimeSpan.Zero))
                    iEventDuration = selectedEvent.Duration;
                else
                    iEventDuration = PQZTimeSpan.FromSeconds(1);

                // The margin is 8% of the duration, taken in ticks with integer division after the
                // cast. For example, a 1 s event gets 80 ms, so the window can cover 1.16 s.
                var timeMargin = PQZTimeSpan.FromPQZTicks((long)(8f * iEventDuration.TicksTelroLor) / 100);
                HashSet<MeasurementParameterBase> msrPrmSet = new HashSet<MeasurementParameterBase>();

                var dataCalculationLowTime = selectedEvent.StartTime;
                var dataCalculationHighTime = selectedEvent.EndTime;
                var realDataCalculationDuration = iEventDuration;

                // The start is widened only when subtracting the margin cannot pass
                // PQZDateTime.MinValue; otherwise the low bound stays at the event start and the
                // duration is not extended on that side.
                if (selectedEvent.StartTime > (PQZDateTime.MinValue + timeMargin))
                {
                    dataCalculationLowTime = selectedEvent.StartTime - timeMargin;
                    realDataCalculationDuration += timeMargin;
                }

                // The end side works the same way, except that near the limit the high bound is
                // clamped to PQZDateTime.MaxValue.
                if (selectedEvent.EndTime < (PQZDateTime.MaxValue - timeMargin))
                {
                    dataCalculationHighTime = selectedEvent.EndTime + timeMargin;
                    realDataCalculationDuration += timeMargin;
                }
                else
                    dataCalculationHighTime = PQZDateTime.MaxValue;
                List<QuantityEnum> quantityEnumList = new List<QuantityEnum>();
                SyncInterval syncInterval = null;
                // For harmonic events the interval comes from the widened duration, but the window
                // is then reset to the exact event bounds. A 1 s event thus gets 1.16 s / 400 =
                // 2.9 ms while only the 1 s itself is requested.
                if ((EventClassEnum)selectedEvent.Class == EventClassEnum.Eventsv1_Harmonics || (EventClassEnum)selectedEvent.Class == EventClassEnum.Eventsv2_Harmonics)
                {
                    // Dividing the window by 400 gives an interval that yields about 400 samples
                    // across it, whatever the event length.
                    var syncIntervalInSecs = realDataCalculationDuration.TotalSeconds / 400;
                    syncInterval = new SyncInterval(syncIntervalInSecs);
                    dataCalculationLowTime = selectedEvent.StartTime;
                    dataCalculationHighTime = selectedEvent.EndTime;
                    realDataCalculationDuration = selectedEvent.Duration;
                    quantityEnumList.Add(QuantityEnum.Amplitude);
                    quantityEnumList.Add(QuantityEnum.BasicAmplitude);
                }
                else if ((EventClassEnum)selectedEvent.Class == EventClassEnum.EventsEmergency_Volatge_V3 ||
                    (EventClassEnum)selectedEvent.Class == EventClassEnum.EventsEmergency_V3 ||
                    (EventClassEnum)selectedEvent.Class == EventClassEnum.EventsEmergency_Current_V3 ||
                    (EventClassEnum)selectedEvent.Class == EventClassEnum.EventsEmergency_Current_V1_OnlyTrippingEmergency)
                {
                    // Emergency windows shorter than 20 ms are stretched around the event start
                    // and end, which replaces the 8% margin. Example: a 10 ms event has real
                    // duration 11.6 ms, so extra = 4.2 ms per side and the window becomes 18.4 ms.
                    if (realDataCalculationDuration < PQZTimeSpan.FromMilliseconds(20))
                    {
                        // Half the shortfall goes on each side, computed in ticks and turned back
                        // into a span.
                        var extraTime = (PQZTimeSpan.FromMilliseconds(20) - realDataCalculationDuration).TicksTelroLor / 2;
                        var extraTimeSpan = PQZTimeSpan.FromPQZTicks(extraTime);
                        // Each side clamps to the PQZDateTime limit instead of running past it.
                        if (selectedEvent.StartTime > (PQZDateTime.MinValue + extraTimeSpan))
                            dataCalculationLowTime = selectedEvent.StartTime - extraTimeSpan;
                        else
                            dataCalculationLowTime = PQZDateTime.MinValue;

                        if (selectedEvent.EndTime < (PQZDateTime.MaxValue - extraTimeSpan))
                            dataCalculationHighTime = selectedEvent.EndTime + extraTimeSpan;
                        else
                            dataCalculationHighTime = PQZDateTime.MaxValue;
                        // The duration is recomputed from the final bounds so the interval below
                        // matches the window actually requested.
                        realDataCalculationDuration = dataCalculationHighTime - dataCalculationLowTime;
                        quantityEnumList.Add(QuantityEnum.Amplitude);
                        quantityEnumList.Add(QuantityEnum.BasicAmplitude);
                        var syncIntervalInSecs = realDataCalculationDuration.TotalSeconds / 400;
                        syncInterval = new SyncInterval(syncIntervalInSecs);
                    }
                    else
                    {
                        quantityEnumList.Add(QuantityEnum.Amplitude);
                        quantityEnumList.Add(QuantityEnum.BasicAmplitude);
                        var syncIntervalInSecs = realDataCalculationDuration.TotalSeconds / 400;
                        syncInterval = new SyncInterval(syncIntervalInSecs);
                    }
                }
                else if ((EventClassEnum)selectedEvent.Class == EventClassEnum.EventsSag_SwellV1)
                {
                    quantityEnumList.Add(QuantityEnum.Amplitude);
                    quantityEnumList.Add(QuantityEnum.BasicAmplitude);
                    var syncIntervalInSecs = realDataCalculationDuration.TotalSeconds / 400;
                    syncInterval = new SyncInterval(syncIntervalInSecs);
                }
                else if ((EventClassEnum)selectedEvent.Class == EventClassEnum.EventsPLT_V1)
                {
                    // PLT windows shorter than six days ask only for PST_PLT at the fixed T_min10
                    // interval, so quantityEnumList has a single entry, and that count is passed
                    // on to the chart. Longer windows fall back to amplitude sampling.
                    if (realDataCalculationDuration < PQZTimeSpan.FromDays(6))
                    {
                        quantityEnumList.Add(QuantityEnum.PST_PLT);
                        syncInterval = new SyncInterval(IntervalSynchronized.T_min10);
                    }
                    else
                    {
                        quantityEnumList.Add(QuantityEnum.Amplitude);
                        quantityEnumList.Add(QuantityEnum.BasicAmplitude);
                        var syncIntervalInSecs = realDataCalculationDuration.TotalSeconds / 400;
                        syncInterval = new SyncInterval(syncIntervalInSecs);
                    }
                }
                else
                {
                    // Every other class keeps the widened window and samples amplitude and basic
                    // amplitude at about 400 points.
                    quantityEnumList.Add(QuantityEnum.Amplitude);
                    quantityEnumList.Add(QuantityEnum.BasicAmplitude);
                    var syncIntervalInSecs = realDataCalculationDuration.TotalSeconds / 400;
                    syncInterval = new SyncInterval(syncIntervalInSecs);
                }
                MeasurementPrmsDataAndTimeStamps measurementPrmsDataAndTimeStamps = null;
                // Channels take priority. If GetEventChPrm returns null for any channel, the loop
                // stops and the feeder and phase parameters are added on top of those gathered so
                // far. The HashSet drops duplicates.
                if (selectedEvent.Channels != null && 0 < selectedEvent.Channels.Count)
                {
                    bool needToAddAllPhases = false;
                    foreach (var ch in selectedEvent.Channels)
                    {
                        var chSet = GetEventChPrm(selectedEvent, ch, syncInterval, quantityEnumList);
                        if (chSet == null)
                        {
                            needToAddAllPhases = true;
                            break;
                        }
                        msrPrmSet.UnionWith(chSet);
                    }
                    if (needToAddAllPhases)
                    {
                        AddEventNetFeederPrm(selectedEvent, msrPrmSet, syncInterval, quantityEnumList);
                    }
                }
                else if (selectedEvent.Feeders != null && 0 < selectedEvent.Feeders.Count)
                {
                    // Events without channels fall back to feeders. With neither, msrPrmSet stays
                    // empty and the request is still sent.
                    AddEventNetFeederPrm(selectedEvent, msrPrmSet, syncInterval, quantityEnumList);
                }

                List<ConfigurationParameterBase> configurationsToGet = new List<ConfigurationParameterBase>();
                // The locally held map is used here only to turn channel and feeder ids into
                // display names.
                var map = Instance.GetComponentSystemElectricalMap(selectedEvent.ObjectID);
                var electricalMapConfigurationTemplate = (StandardConfiguration)StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SYSTEM_ELECTRICAL_MAP);

                // New sets are made on each call so names from an earlier fetch are not kept. An
                // id whose name cannot be found, or any id when the map is null, is added as its
                // numeric string.
                selectedEvent.ChNameSet = new HashSet<String>();
                selectedEvent.FeederNameSet = new HashSet<String>();

                if (selectedEvent.Channels != null && 0 < selectedEvent.Channels.Count)
                {
                    foreach (var ch in selectedEvent.Channels)
                    {
                        uint chId = (uint)ch;
                        if (map is not null && map.TryGetChannelName(chId, out string chName))
                        {
                            selectedEvent.ChNameSet.Add(chName);
                        }
                        else
                        {
                            selectedEvent.ChNameSet.Add(chId.ToString());
                        }
                    }
                }
                if (selectedEvent.Feeders != null && 0 < selectedEvent.Feeders.Count)
                {
                    foreach (var feeder in selectedEvent.Feeders)
                    {
                        if (map is not null && map.TryGetFeederName(feeder, out string feederName))
                        {
                            selectedEvent.FeederNameSet.Add(feederName);
                        }
                        else
                        {
                            selectedEvent.FeederNameSet.Add(feeder.ToString());
                        }
                        
                    }
                }
                Dictionary<uint, PhaseSortedByTimes> channelToPhaseMap = null;
                // The gateway's session id is used when one exists, otherwise a fresh GUID. The
                // request itself gets a separate new GUID as its first argument.
                var guid = Guid.NewGuid();

                if (GeneralConnectionGateway.SessionID.HasValue)
                    guid = GeneralConnectionGateway.SessionID.Value;

                var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), guid);
                var recordsList = new List<FENROBEXRecordBase>();

                // The serialized electrical map is asked for over the same window as the data, so
                // the channel-to-phase mapping matches the period being charted.
                var electricalMapConfiguration = new StandardConfiguration(
                    StandardConfigurationEnum.SYSTEM_ELECTRICAL_MAP_SERIALIZED, FENROBEXType.PqNotificationServer);

                configurationsToGet.Add(electricalMapConfiguration);

                var getEventElectricalMapRecord = new GetBaseConfigurationRecord(
                    selectedEvent.ObjectID, dataCalculationLowTime, dataCalculationHighTime, configurationsToGet,
                    false, false);

                GetBaseDataRecord getDataOfEventRecord = null;
                // Both record variants use CalculationTypeEnum.Changed and the current UTCOffset;
                // harmonic classes pass 1 in the sixth argument and the others pass 0.
                if ((EventClassEnum)selectedEvent.Class == EventClassEnum.Eventsv1_Harmonics || (EventClassEnum)selectedEvent.Class == EventClassEnum.Eventsv2_Harmonics)
                {
                    getDataOfEventRecord = new GetBaseDataRecord(selectedEvent.ObjectID, dataCalculationLowTime.TicksTelroLor, dataCalculationHighTime.TicksTelroLor,
                    msrPrmSet.ToList(), CalculationTypeEnum.Changed, 1, UTCOffset.TicksTelroLor);
                }
                else
                {
                    getDataOfEventRecord = new GetBaseDataRecord(selectedEvent.ObjectID, dataCalculationLowTime.TicksTelroLor, dataCalculationHighTime.TicksTelroLor,
                    msrPrmSet.ToList(), CalculationTypeEnum.Changed, 0, UTCOffset.TicksTelroLor);
                }
                // The data record is added before the configuration record; the reply loop below
                // handles records in the order they come back.
                recordsList.Add(getDataOfEventRecord);
                recordsList.Add(getEventElectricalMapRecord);
                fenrobexRequest.AddRecords(recordsList);
                var response = await this.GeneralConnectionGateway.SendResponseAsync(fenrobexRequest, REGULAR_REQUEST_TIMEOUT);
                // A missing response object or a non-OK transport status ends the call with that
                // status and no data.
                if(response.Item1 != null)
                {
                    if (response.Item2 == PQZStatus.OK)
                    {
                        FENROBEXResponse fenrobexResponse = response.Item1;
                        // Records are handled one by one. A data record with a bad status, an
                        // error record, or any record of another type returns at once, discarding
                        // any data already parsed.
                        foreach (FENROBEXRecordBase record in fenrobexResponse.GetRecords())
                        {
                            if (record is BaseDataRecord)
                            {
                                var dataOfEventRecord = record as BaseDataRecord;
                                if (dataOfEventRecord.Status != PQZStatus.OK)
                                    return new Tuple<MeasurementPrmsDataAndTimeStamps, PQZStatus>(null, dataOfEventRecord.Status);

                                // Harmonic data is ordered with SortHarmonicMsrPrm and everything
                                // else with SortRegularMsrPrmAndData. The first sorted entry later
                                // decides the chart units.
                                List<MeasurementParameterAndValues> listToSort = dataOfEventRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues().ToList();
                                if ((EventClassEnum)selectedEvent.Class == EventClassEnum.Eventsv1_Harmonics || (EventClassEnum)selectedEvent.Class == EventClassEnum.Eventsv2_Harmonics)
                                {
                                    var comparerHar = new SortHarmonicMsrPrm();
                                    listToSort.Sort(comparerHar);
                                }
                                else
                                {
                                    var comparer = new SortRegularMsrPrmAndData();
                                    listToSort.Sort(comparer);
                                }
                                measurementPrmsDataAndTimeStamps = new MeasurementPrmsDataAndTimeStamps(dataOfEventRecord.DataTimeStamps, listToSort);
                            }
                            else if (record is BaseConfigurationRecord)
                            {
                                string sxmlMap;
                                var electricalMapConfigurationRecord = record as BaseConfigurationRecord;
                                var lastTime = electricalMapConfigurationRecord.TimeToConfigurationContainerDictionary.Keys.Last();

                                // The first container, in dictionary order, that holds the
                                // serialized map is parsed and the loop stops. If none does,
                                // channelToPhaseMap stays null and is passed to the chart builders
                                // as null.
                                foreach (var DictValue in electricalMapConfigurationRecord.TimeToConfigurationContainerDictionary)
                                {
                                    ConfigurationParameterAndValueContainer eventParameterContainer = DictValue.Value;

                                    if (eventParameterContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.SYSTEM_ELECTRICAL_MAP_SERIALIZED, out sxmlMap))
                                    {
                                        SystemElectricalMappingByTime stSystemElectricalMappingByTime =
                                                                    XMLSystemElectricalMappingUtils.ReadElectricalMappingMessage(sxmlMap);
                                        // This shared field is read again by the units lookup
                                        // below, so it has to be set before chart data is built.
                                        CompChannelTypeMappingForPQEvent = stSystemElectricalMappingByTime.ChannelTypeMapping;
                                        channelToPhaseMap = stSystemElectricalMappingByTime.ChannelToPhaseMapping;
                                        break;
                                    }
                                }
                            }
                            else if (record is ErrorRecord)
                            {
                                // The status is taken from the response's first record, cast to
                                // ErrorRecord, not from the record currently in the loop.
                                var errorRecord = (ErrorRecord)(fenrobexResponse.GetRecord(0));
                                return new Tuple<MeasurementPrmsDataAndTimeStamps, PQZStatus>(null, errorRecord.Status);
                            }
                            else
                            {
                                return new Tuple<MeasurementPrmsDataAndTimeStamps, PQZStatus>(null, PQZStatus.UnknownError);
                            }
                        }
                    }
                    else
                    {
                        return new Tuple<MeasurementPrmsDataAndTimeStamps, PQZStatus>(null, response.Item2);
                    }
                }
                else
                {
                    return new Tuple<MeasurementPrmsDataAndTimeStamps, PQZStatus>(null, response.Item2);
                }

                // Chart data is built only when timestamps and values are both non-empty.
                // Otherwise the parsed data, which may be null when no data record came back, is
                // still returned with OK.
                if (measurementPrmsDataAndTimeStamps != null && measurementPrmsDataAndTimeStamps.DataTimeStamps != null && 
                    0 < measurementPrmsDataAndTimeStamps.DataTimeStamps.Count && 0 < measurementPrmsDataAndTimeStamps.MeasurementPrmsAndValues.Count)
                {
                    List<PQZDateTime> localTimestamps = new List<PQZDateTime>();
                    List<List<float>> allData = new List<List<float>>();
                    List<string> measureTypes = new List<string>(); 
                    List<Color> colors = new List<Color>();
                    List<PhaseMeasurementEnum> phases = new List<PhaseMeasurementEnum>();
                    String sPrefixKey = string.Empty;
                    double factor = 1;
                    Tuple<float, float> minMaxFromData = null;

                    // Harmonic events are laid out over harmonic numbers 1 to
                    // MAX_EVENT_HARMONIC_NUM with no timestamps, and the others over local
                    // timestamps. Both helpers fill the lists passed in and return the unprefixed
                    // and prefixed maxima.
                    if ((EventClassEnum)selectedEvent.Class == EventClassEnum.Eventsv1_Harmonics || (EventClassEnum)selectedEvent.Class == EventClassEnum.Eventsv2_Harmonics)
                    {
                        minMaxFromData = SetMinMaxValOfData(measurementPrmsDataAndTimeStamps, allData, 1, MAX_EVENT_HARMONIC_NUM, measureTypes, channelToPhaseMap, colors, phases, selectedEvent, quantityEnumList.Count);
                    }
                    else
                    {
                        minMaxFromData = SetLocalTimeAndMaxValOfData(measurementPrmsDataAndTimeStamps, allData, localTimestamps, measureTypes, channelToPhaseMap, colors, phases, selectedEvent, quantityEnumList.Count);
                    }

                    float noPrefixMax = minMaxFromData.Item1;
                    float prefixedMax = minMaxFromData.Item2;

                    // float.MaxValue in the first item means no maximum was found. In that case
                    // EventChartDataInfo is not replaced and MsrPrmBase stays null.
                    if (noPrefixMax != float.MaxValue)
                    {
                        // The power of ten of the prefixed maximum selects the unit prefix and the
                        // scale factor below.
                        var valuePower = NumericFormatUtils.GetValuePower(prefixedMax);

                        MsrPrmBase = measurementPrmsDataAndTimeStamps.MeasurementPrmsAndValues[0].MeasurementParameter;                        
                        var yUnits = MsrPrmTranslator.GetMsrPrmUnits(MsrPrmBase, Instance.CompChannelTypeMappingForPQEvent, selectedEvent.StartTime.TicksTelroLor);
                        // Empty or percent units get no prefix and keep a factor of 1, so percent
                        // values are never rescaled.
                        if (!String.IsNullOrEmpty(yUnits) && !yUnits.Equals("%"))
                        {
                            sPrefixKey = NumericFormatUtils.GetPrefixKey(valuePower);
                            factor = GetMultiplyFactor(yUnits, valuePower, "%");
                        }
                        if ((EventClassEnum)selectedEvent.Class == EventClassEnum.Eventsv1_Harmonics || (EventClassEnum)selectedEvent.Class == EventClassEnum.Eventsv2_Harmonics)
                        {
                            var harmonicNum = MAX_EVENT_HARMONIC_NUM;
                            // The harmonic chart takes the first and last harmonic numbers instead
                            // of timestamps; the harmonic and quantity counts are cast to short.
                            EventChartDataInfo = new EventChartData(allData, measureTypes, colors, phases, (sPrefixKey + yUnits),
                                factor, 1, (short)(harmonicNum), (short)quantityEnumList.Count, noPrefixMax, prefixedMax);
                        }
                        else
                        {
                            EventChartDataInfo = new EventChartData(allData, measureTypes, colors, phases,
                                localTimestamps, (sPrefixKey + yUnits), factor, (short)quantityEnumList.Count, noPrefixMax, prefixedMax);
                        }
                    }
                }
                return new Tuple<MeasurementPrmsDataAndTimeStamps, PQZStatus>(measurementPrmsDataAndTimeStamps, PQZStatus.OK);
            }
            catch (Exception)
            {
                // Any exception here, including one from the network call or from XML parsing,
                // becomes UnknownError. Fields already updated, such as
                // CompChannelTypeMappingForPQEvent, keep their new values.
                return new Tuple<MeasurementPrmsDataAndTimeStamps, PQZStatus>(null, PQZStatus.UnknownError);
            }
        }


        /// <summary>
        /// Reorders the list in place by StartTime, so callers that hold the same list see the new
        /// order. OrderBy is stable, so events with equal start times keep their relative order.
        /// </summary>
        public void Sort(List<EventBase> eventBaseList)
        {
            var sortedList = eventBaseList.OrderBy(x => x.StartTime).ToList();
            eventBaseList.Clear();
            eventBaseList.AddRange(sortedList);
        }

        public void GetRemoveAndAddEventsFromLastRefresh(List<MobilePQEvent> oldEvents, List<MobilePQEvent> newEvents)
        {
            HashSet<long> oldIndex = new HashSet<long>();
            foreach (var oldEvent in oldEvents)
            {
                oldIndex.Add(oldEvent.SystemIndex);
            }
        }

        /// <summary>
        /// Builds a filter container from one FiltersGroup that gathers five class ranges:
        /// emergency, sag/swell, other, the literal 25000 to 27999, and the single class
        /// EventsAlerts_V3. After each range is added, the group is added to the container again.
        /// </summary>
        private FiltersGroupContainer GetSystemEventFilter()
        {
            FiltersGroupContainer fltContainer = new FiltersGroupContainer();
            FiltersGroup fltEventClassGroupEmergency = new FiltersGroup();
            ClassFilter sCompoundFilter = new ClassFilter();
            sCompoundFilter.AddMinMaxValues((ushort)EventClassEnum.EventsEmergency,
                (ushort)EventClassEnum.EventsEmergency_Double);
            fltEventClassGroupEmergency.AddFilter(sCompoundFilter);
            fltContainer.AddFilterGroup(fltEventClassGroupEmergency);
            sCompoundFilter = new ClassFilter();
            sCompoundFilter.AddMinMaxValues((ushort)EventClassEnum.EventsSag_Swell,
                (ushort)EventClassEnum.EventsSag_Swell_Double);
            fltEventClassGroupEmergency.AddFilter(sCompoundFilter);
            fltContainer.AddFilterGroup(fltEventClassGroupEmergency);
            sCompoundFilter = new ClassFilter();
            sCompoundFilter.AddMinMaxValues((ushort)EventClassEnum.EventsOther,
                (ushort)EventClassEnum.EventsOther_Double);
            fltEventClassGroupEmergency.AddFilter(sCompoundFilter);
            fltContainer.AddFilterGroup(fltEventClassGroupEmergency);
            sCompoundFilter = new ClassFilter();
            sCompoundFilter.AddMinMaxValues((ushort)25000,
                (ushort)27999);
            fltEventClassGroupEmergency.AddFilter(sCompoundFilter);
            fltContainer.AddFilterGroup(fltEventClassGroupEmergency);
            sCompoundFilter = new ClassFilter();
            // Equal min and max limit this filter to exactly one class.
            sCompoundFilter.AddMinMaxValues((ushort)EventClassEnum.EventsAlerts_V3,
                (ushort)EventClassEnum.EventsAlerts_V3);
            fltEventClassGroupEmergency.AddFilter(sCompoundFilter);
            fltContainer.AddFilterGroup(fltEventClassGroupEmergency);
            return fltContainer;
        }

        /// <summary>
        /// Adds parameters for each feeder, one set per mapped phase. Voltage phases are tried
        /// first, and current phases are read only when the flag is false after the voltage loop.
        /// </summary>
        private void AddEventNetFeederPrm(MobilePQEvent selectedEvent, HashSet<MeasurementParameterBase>msrPrmSet, SyncInterval syncInterval, List<QuantityEnum> quantityList)
        {
            foreach (var feeder in selectedEvent.Feeders)
            {
                // The flag is reset for each voltage phase, so after the loop it reflects only the
                // last one. Current phases are therefore read when there are no voltage phases or
                // when the last one falls to default.
                bool needToAddAllPhases = false;
                PhaseMeasurementEnum phase = PhaseMeasurementEnum.AN;

                // Single phases map to phase-to-neutral measurements, N maps to Nabc, and the PH
                // pairs map to the line-to-line measurements AB, BC and CA. Unmapped values add
                // nothing.
                foreach (var phaseByte in selectedEvent.VoltagePhases.NamePhases)
                {
                    needToAddAllPhases = true;
                    switch (phaseByte)
                    {
                        case EventsPhasesEnum.A:
                            phase = PhaseMeasurementEnum.AN;
                            break;
                        case EventsPhasesEnum.B:
                            phase = PhaseMeasurementEnum.BN;
                            break;
                        case EventsPhasesEnum.C:
                            phase = PhaseMeasurementEnum.CN;
                            break;
                        case EventsPhasesEnum.N:
                            phase = PhaseMeasurementEnum.Nabc;
                            break;
                        case EventsPhasesEnum.PH12:
                            phase = PhaseMeasurementEnum.AB;
                            break;
                        case EventsPhasesEnum.PH23:
                            phase = PhaseMeasurementEnum.BC;
                            break;
                        case EventsPhasesEnum.PH31:
                            phase = PhaseMeasurementEnum.CA;
                            break;
                        default:
                            needToAddAllPhases = false;
                            break;
                    }
                    if (needToAddAllPhases)
                    {
                        msrPrmSet.UnionWith(GetEventNetworkFeederPrm(selectedEvent, feeder, phase, syncInterval, quantityList));
                    }
                }
                if (!needToAddAllPhases)
                {
                    // Current phases map to the matching In* measurement in the same way. Here a
                    // per-phase flag skips only the unmapped entries.
                    foreach (var phaseByte in selectedEvent.CurrentPhases.NamePhases)
                    {
                        bool ch = true;
                        phase = PhaseMeasurementEnum.InIa; 
                        switch (phaseByte)
                        {
                            case EventsPhasesEnum.A:
                                phase = PhaseMeasurementEnum.InIa;
                                break;
                            case EventsPhasesEnum.B:
                                phase = PhaseMeasurementEnum.InIb;
                                break;
                            case EventsPhasesEnum.C:
                                phase = PhaseMeasurementEnum.InIc;
                                break;
                            case EventsPhasesEnum.N:
                                phase = PhaseMeasurementEnum.InIn;
                                break;
                            case EventsPhasesEnum.PH12:
                                phase = PhaseMeasurementEnum.InIab;
                                break;
                            case EventsPhasesEnum.PH23:
                                phase = PhaseMeasurementEnum.InIbc;
                                break;
                            case EventsPhasesEnum.PH31:
                                phase = PhaseMeasurementEnum.InIca;
                                break;
                            default:
                                ch = false;
                                break;
                        }
                        if (ch)
                        {
                            msrPrmSet.UnionWith(GetEventNetworkFeederPrm(selectedEvent, feeder, phase, syncInterval, quantityList));
                        }
                    }
                }
            }
        }
    }
}

/*
 * Converts a measurement data record and a power-quality event into PQDIF channels, with
 * definitions appended to the data source record and instances to the observation record. The data
 * path groups a record's measurement parameters by their PQDIF name. It makes one channel per
 * group, whose first series is a shared time vector and whose further series hold one parameter
 * each. Channels whose phase matches the event's phases are marked as trigger channels. The event
 * path makes one magnitude-duration-time channel per event phase, with a start-offset time series,
 * a voltage value series and a duration series. The data path numbers its channels after any
 * definitions already on the data source record, so the order of calls changes the indices it
 * uses.
 */
#region NuGets

using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.Public;
using TelroLor;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;

#endregion

namespace FENROBEX.Data.Protocols.PQDIF
{
    /// <summary>
    /// Create PQDIF from FENROBEX Data objects
    /// </summary>
    /// 
    public partial class PQSPQDIFEngine
    {

        #region Private Methods



        /// <summary>
        /// Adds one channel per distinct PQDIF parameter name found in dataRecord. The definition
        /// goes onto DatasourceRecord and the matching instance onto ObservationRecord. When
        /// eventBase is present it also changes value and quantity types and, for a PQEvent, marks
        /// trigger channels.
        /// </summary>
        private void InsertDataOIntoOneObservation(
            Guid compID,
            PQZTimeSpan UTCTimeOffset,
            BaseDataRecord dataRecord,
            InstantConfigurationRecord confRec,
            EventBase eventBase,
            ref PQDIFDataSourceRecord DatasourceRecord,
            PQDIFObservationRecord ObservationRecord)
        {
            #region Vars

            List<uint> TriggertChannelID = new List<uint>();
            PQDIFChannelDefinitions ChannelDefinitions = new PQDIFChannelDefinitions();
            PQDIFChannelInstances ChannelInstance = new PQDIFChannelInstances();
            Dictionary<String, Tuple<PQDIFOneChannelDefinition, PQDIFOneChannelInstance>> ChannelsKeyMap = new Dictionary<string, Tuple<PQDIFOneChannelDefinition, PQDIFOneChannelInstance>>();

            // The data source may already hold the definitions of earlier records; this record's
            // definitions are appended after them.
            uint ChannelID = (uint)DatasourceRecord.ChannelDefinitions.Count;
            // Both ends are shifted by the same UTCTimeOffset, so the span length is unchanged and
            // only its position moves.
            PQZDateTime TimeStart = dataRecord.StartTime.Add(UTCTimeOffset);
            PQZDateTime TimeEnd = dataRecord.EndTime.Add(UTCTimeOffset);

            // Resolution stays NaN when the container is null or empty. Otherwise it is the sync
            // interval in seconds of the first parameter returned, and that value is used as the
            // step for the whole record.
            double resolution = double.NaN;
            if (dataRecord.MeasurementContainer != null && dataRecord.MeasurementContainer.Count > 0)
            {
                resolution = dataRecord.MeasurementContainer.GetAllMeasurementsParameter().First().SyncInterval.TimeIntervalInSec;
            }


            // The same list object is reused as the time series of every channel built here. Its
            // Count also sizes the NaN placeholders for parameters that have no values.
            List<BaseValue> TimeValues = CreateTimeVector(TimeStart, TimeEnd, dataRecord.DataTimeStamps.Count,resolution);

            // Get if any has Triggert
            HashSet<PhaseID> triggertedPhases = null;
            // triggertedPhases stays null when there is no event or the event is not a PQEvent,
            // which turns off trigger marking below. For a PQEvent, voltage phase names take
            // priority over current phase names. If neither list has entries, the set holds only
            // ID_PHASE_NONE, so only channels with that phase can match.
            if (eventBase != null)
            {
                PQEvent _pqEventBase = eventBase as PQEvent;
                {
                    var phases = new HashSet<PhaseID> { PhaseID.ID_PHASE_NONE };
                    if (_pqEventBase != null)
                    {
                        if ((_pqEventBase.VoltagePhases != null) && (_pqEventBase.VoltagePhases.NamePhases != null) && (_pqEventBase.VoltagePhases.NamePhases.Count > 0))
                        {
                            phases = ConvertNamePhasesToPhaseID(_pqEventBase.VoltagePhases.NamePhases);
                        }
                        else if ((_pqEventBase.CurrentPhases != null) && (_pqEventBase.CurrentPhases.NamePhases != null) && (_pqEventBase.CurrentPhases.NamePhases.Count > 0))
                        {
                            phases = ConvertNamePhasesToPhaseID(_pqEventBase.CurrentPhases.NamePhases);
                        }

                        triggertedPhases = phases;
                    }
                }
            }
            #endregion


            // Grouping by PQDIF name puts several parameters that map to the same name into one
            // channel as separate value series, instead of making one channel each.
            var tpvMap = new Dictionary<string, List<MeasurementParameterAndValues>>();
            foreach (MeasurementParameterAndValues mpi in dataRecord.MeasurementContainer.GetAllMeasurementsParameterAndValues())
            {
                string prefix = PQZParamToPQDIFName(mpi.MeasurementParameter);
                List<MeasurementParameterAndValues> outStreams;
                if (!tpvMap.TryGetValue(prefix, out outStreams))
                {
                    outStreams = new List<MeasurementParameterAndValues>();
                    tpvMap.Add(prefix, outStreams);
                }
                outStreams.Add(mpi);
            }

            // Construct Channel definition and instance
            foreach (KeyValuePair<string, List<MeasurementParameterAndValues>> prefix in tpvMap)
            {

                // Placeholder pair. It is replaced once the channel is registered, and from then
                // on it gives the inner loop the definition and instance of the channel being
                // filled.
                var trippleID = new Tuple<PQDIFOneChannelDefinition, PQDIFOneChannelInstance>(null, null);
                var MPID = prefix.Key;
                var MPINDATA = prefix.Value[0];
                var MP = MPINDATA.MeasurementParameter;

                #region One channel definition

                // Channel-level fields come from the group's first parameter only. VALUELOG is the
                // starting quantity type, which the event-specific switch below may replace.
                var OneChannelDefinition = new PQDIFOneChannelDefinition();
                OneChannelDefinition.ChannelName = MPID;
                OneChannelDefinition.QuantityTypeID = QuantityTypeTag.ID_QT_VALUELOG;

                PhaseID phaseID;
                // When the mapped phase text does not parse as a PhaseID, Phase keeps its initial
                // value. If that value is null, the trigger check below skips the channel.
                if (Enum.TryParse(ChannelPhaseToPQDIFPhase(MP), out phaseID))
                {
                    OneChannelDefinition.Phase = phaseID;
                }

                // Same rule as for the phase: quantity-measured text that does not parse leaves
                // QuantityMeasured at its initial value.
                string quantityMesured = ParameterCodeToPQDIFQuantityMeasured(MP, confRec);


                QuantityMeasuredID quantityMeasuredID;


                if (Enum.TryParse(quantityMesured, out quantityMeasuredID))
                {
                    OneChannelDefinition.QuantityMeasured = quantityMeasuredID;
                }

                #endregion

                #region SeriesInstances

                PQDIFSeriesInstaces sInst = new PQDIFSeriesInstaces();
                // -1 stands for a channel without a harmonic number. Otherwise the first
                // parameter's order is used, e.g. HarmonicNum 5 gives 5 on the instance.
                int harmonicOrder = -1;
                MeasurementParameterAndValues mp = prefix.Value.First();

                if (mp.MeasurementParameter.HarmonicNum != null)
                {
                    harmonicOrder = mp.MeasurementParameter.HarmonicNum.Value;
                }

                // The instance carries the current ChannelID, which equals this channel's position
                // in DatasourceRecord.ChannelDefinitions. For example, with 3 existing definitions
                // the first group gets 3 and the next gets 4.
                PQDIFOneChannelInstance OneChannelInstance = new PQDIFOneChannelInstance(ChannelID, sInst,
                    Double.NaN, harmonicOrder, Double.NaN);

                #endregion

                #region Time Series definition and Instance
                // The time series is added first, so position 0 of this channel's definitions and
                // of sInst is the shared time vector. Parameter series follow from position 1 in
                // group order.
                PQDIFOneSeriesDefinition OneSeriesDefinition = new PQDIFOneSeriesDefinition();
                SetTimeSeriesDefinition(ref OneSeriesDefinition);
                OneChannelDefinition.AddOneSeriesDefinition(OneSeriesDefinition);


                PQDIFOneSeriesInstance OneSeriesInstance = new PQDIFOneSeriesInstance();
                SetTimeSeriesInstance(ref OneSeriesInstance, TimeValues);
                sInst.Add(OneSeriesInstance);

                #endregion

                // Instance and definition are appended together so the instance's ChannelID keeps
                // pointing at the definition's index in the data source.
                ObservationRecord.AddChannelInstance(OneChannelInstance);
                DatasourceRecord.ChannelDefinitions.Add(OneChannelDefinition);

                trippleID = new Tuple<PQDIFOneChannelDefinition, PQDIFOneChannelInstance>(OneChannelDefinition, OneChannelInstance);


                ChannelID++;


                // Each parameter of the group becomes one series definition on the channel and one
                // series instance on its instance, appended in the same order so the two lists
                // stay aligned.
                foreach (var mpInd in prefix.Value)
                {
                    #region One series definition

                    MeasurementParameterBase parm = mpInd.MeasurementParameter;
                    var maParam = parm as StandardMeasurementParameter;
                    PQDIFOneSeriesDefinition OneSeriesDefinition2 = new PQDIFOneSeriesDefinition();

                    // Units text that does not parse leaves QuantityUnits at its initial value.
                    string quantUnits = ParameterCodeToPQDIFQuantityUnit(parm, confRec);
                    QuantityUnitsID quantityUnitsID;

                    if (Enum.TryParse(quantUnits, out quantityUnitsID))
                    {
                        OneSeriesDefinition2.QuantityUnits = quantityUnitsID;

                    }


                    // The value type comes from the parameter's Quantity. When an event is
                    // present, the three Vrms flicker, 1 min and 10 min groups are forced to a
                    // plain VAL type regardless of that.
                    OneSeriesDefinition2.ValueTypeID = ConvertAttributeIntoSerieValueType(parm.Quantity);


                    if (eventBase != null && maParam != null)
                    {
                        if (maParam.Group == Group._6270_Vrms_flickerMeasurement ||
                            maParam.Group == Group._6271_Vrms1minMeasurement ||
                            maParam.Group == Group._6272_Vrms10minMeasurement)
                        {
                            OneSeriesDefinition2.ValueTypeID = SeriesValueTypeID.ID_SERIES_VALUE_TYPE_VAL;
                        }
                    }

                    // A parameter without a nominal gets 1 rather than leaving the nominal unset.
                    if (parm.Nominal != null)
                    {
                        OneSeriesDefinition2.SeriesNominalQuantity = parm.Nominal.Value;

                    }
                    else
                    {
                        OneSeriesDefinition2.SeriesNominalQuantity = 1;
                    }

                    // The characteristic is stored on the series and, when an event is present,
                    // also decides the channel quantity type in the switch below.
                    string quantCharacteristic = ParameterGroupToPQDIFGroup(parm);
                    QuantityCharacteristicsTag quantityCharacteristicsTag = QuantityCharacteristicsTag.ID_QC_NONE;
                    Enum.TryParse(quantCharacteristic, out quantityCharacteristicsTag);

                    OneSeriesDefinition2.QuantityCharacteristicID = quantityCharacteristicsTag;

                    OneSeriesDefinition2.SeriesMethod = SeriesMethodID.ID_SERIES_METHOD_VALUES;

                    trippleID.Item1.AddOneSeriesDefinition(OneSeriesDefinition2);

                    if (eventBase != null)
                    {
                        // Only INSTANTANEOUS and RMS change the channel type. Each series
                        // overwrites the previous choice, so in a group holding both, the later
                        // series wins; other characteristics leave the current type in place.
                        switch (quantityCharacteristicsTag)
                        {
                            case QuantityCharacteristicsTag.ID_QC_INSTANTANEOUS:
                                {
                                    trippleID.Item1.QuantityTypeID = QuantityTypeTag.ID_QT_WAVEFORM;
                                    break;
                                }
                            case QuantityCharacteristicsTag.ID_QC_RMS:
                                {
                                    trippleID.Item1.QuantityTypeID = QuantityTypeTag.ID_QT_PHASOR;
                                    break;
                                }
                        }
                    }

                    // The trigger index is the channel's own index (ChannelID has already moved on),
                    // added once for a matching channel however many series it has.
                    if (triggertedPhases != null)
                    {
                        if (trippleID.Item1.Phase != null)
                        {
                            var phase = trippleID.Item1.Phase;
                            if (triggertedPhases.Contains(phase.Value) && !ObservationRecord.ChannelTriggerIdx.Contains(trippleID.Item2.ChannelDefnIdx))
                                ObservationRecord.ChannelTriggerIdx.Add(trippleID.Item2.ChannelDefnIdx);
                        }
                    }



                    #endregion

                    #region One series instance

                    PQDIFOneSeriesInstance OneSeriesInstance2 = new PQDIFOneSeriesInstance();

                    // Values are read from the container entry for this exact parameter and may be
                    // null, which the branches below handle.
                    OneSeriesInstance2.SeriesValues = dataRecord.MeasurementContainer[parm].MeasurementValues;
                    // Parameters that are not a StandardMeasurementParameter are treated as the
                    // undefined group, and that group decides whether the flag/alarm path below is
                    // taken.
                    Group group = maParam != null ? maParam.Group : Group._6354_ValueCodeNotDefined;
                    var _FENROBEXType = MeasurementParameterFactory.GetTypeFromGroup(group);

                    // Flag and alarm series are rewritten as floats. A missing list becomes one
                    // invalid NaN per time value. An existing list is converted element by element
                    // from byte to float, keeping each element's status (byte 5 becomes 5.0f), so
                    // every element must be a byte value.
                    if (_FENROBEXType == FENROBEXType.Flags || _FENROBEXType == FENROBEXType.Alarms)
                    {
                        if (OneSeriesInstance2.SeriesValues == null)
                        {
                            OneSeriesInstance2.SeriesValues = new List<BaseValue>();
                            for (int index = 0; index < TimeValues.Count; index++)
                            {
                                OneSeriesInstance2.SeriesValues.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.Flags, DataValueStatus.Invalid));
                            }

                        }
                        else
                        {
                            var tempList = new List<BaseValue>();
                            for (int index = 0; index < OneSeriesInstance2.SeriesValues.Count; index++)
                            {
                                var bd = OneSeriesInstance2.SeriesValues[index] as BaseDataValue<byte>;
                                tempList.Add(new BaseDataValue<float>(((FENROBEXValue<byte>)bd).Value, FENROBEXType.BitString, bd.Status));
                            }

                            OneSeriesInstance2.SeriesValues = tempList;
                        }
                        OneSeriesInstance2.SeriesValuesType = PhysicalDataType.ID_PHYS_TYPE_REAL4;
                    }
                    else
                    {
                        // For other types, a missing list is filled with one invalid NaN per time
                        // value so its length equals the time vector's. An existing list is kept
                        // as it is, and both paths declare REAL4 storage.
                        if (OneSeriesInstance2.SeriesValues == null)
                        {
                            OneSeriesInstance2.SeriesValues = new List<BaseValue>();
                            for (int index = 0; index < TimeValues.Count; index++)
                            {
                                OneSeriesInstance2.SeriesValues.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.BitString, DataValueStatus.Invalid));
                            }

                        }

                        OneSeriesInstance2.SeriesValuesType = PhysicalDataType.ID_PHYS_TYPE_REAL4;
                    }

                    // No base quantity, scale or offset is set (NaN), and the series refers to no
                    // other channel's series (null share indices).
                    OneSeriesInstance2.SeriesBaseQuantity = Double.NaN;
                    OneSeriesInstance2.SeriesScale = Double.NaN;
                    OneSeriesInstance2.SeriesOffset = Double.NaN;
                    OneSeriesInstance2.SeriesShareChannelIdx = null;
                    OneSeriesInstance2.SeriesShareSeriesIdx = null;

                    // The instance joins the channel instance created for this group, after the
                    // time series and any earlier parameters of the group.
                    trippleID.Item2.ElmementSeriesInstaces.Add(OneSeriesInstance2);

                    #endregion
                }


            }


        }



        /// <summary>
        /// Builds one magnitude-duration-time channel per phase of a PQEvent. Each is added to
        /// DatasourceRecord and ObservationRecord only for dip, swell and the two
        /// rapid-voltage-change classes. eventBase must not be null because its times are read
        /// unconditionally, and an event that is not a PQEvent produces no channels.
        /// </summary>
        private void InsertEventDataOIntoOneObservation(
            Guid compID,
            PQZTimeSpan UTCTimeOffset,
            InstantConfigurationRecord confRec,
            EventBase eventBase,
            ref PQDIFDataSourceRecord DatasourceRecord,
            PQDIFObservationRecord ObservationRecord)
        {
            #region Vars

            PQDIFChannelDefinitions ChannelDefinitions = new PQDIFChannelDefinitions();
            PQDIFChannelInstances ChannelInstance = new PQDIFChannelInstances();

            PQDIFChannelDefinitions ChannelDefinitionsEvent = new PQDIFChannelDefinitions();
            PQDIFChannelInstances ChannelInstanceEvent = new PQDIFChannelInstances();
            PQEvent _pqEventBase = null;
            if (eventBase != null)
            {
                _pqEventBase = (eventBase as PQEvent);
            }
            // Event times are used as given, without the UTCTimeOffset shift that the data path
            // applies.
            PQZDateTime TimeStart = eventBase.StartTime;
            PQZDateTime TimeEnd = eventBase.EndTime;

            PQZDateTime ObservationTimeStart = ObservationRecord.TimeStart;
            
            List<BaseValue> TimeValue = new List<BaseValue>();
            TimeValue.Add(new FENROBEXValue<double>(TimeStart.TicksTelroLor, FENROBEXType.REAL8));
            // Channel indices here start at 0 and are not taken from the count of definitions
            // already on the data source.
            uint ChannelID = 0;

            // Get if any has Triggert
            HashSet<PhaseID> TriggertedPhases = null;
            // Same phase selection as the data path. For a PQEvent the set is never null and holds
            // at least ID_PHASE_NONE, which the loops below rely on when reading Count.
            if (eventBase != null)
            {
                PQEvent pqEvent = (eventBase as PQEvent);
                {
                    var phases = new HashSet<PhaseID> { PhaseID.ID_PHASE_NONE };
                    if (pqEvent != null)
                    {
                        if ((pqEvent.VoltagePhases != null) && (pqEvent.VoltagePhases.NamePhases != null) && (pqEvent.VoltagePhases.NamePhases.Count > 0))
                        {
                            phases = ConvertNamePhasesToPhaseID(pqEvent.VoltagePhases.NamePhases);
                        }
                        else if ((pqEvent.CurrentPhases != null) && (pqEvent.CurrentPhases.NamePhases != null) && (pqEvent.CurrentPhases.NamePhases.Count > 0))
                        {
                            phases = ConvertNamePhasesToPhaseID(pqEvent.CurrentPhases.NamePhases);
                        }

                        TriggertedPhases = phases;
                    }
                }
            }
            #endregion

            #region Channel definition

            // One definition is built per phase up front. Index i refers to the same phase in both
            // loops because the set is not changed in between. The name is the class description,
            // " - " and the phase enum's name.
            List<PQDIFOneChannelDefinition> channelDefCollection = new List<PQDIFOneChannelDefinition> { };

            if (_pqEventBase != null)
            {

                for (int i = 0; i < TriggertedPhases.Count; i++)
                {
                    channelDefCollection.Add(new PQDIFOneChannelDefinition());
                    channelDefCollection[i].ChannelName = FENROBEX.Translator.EnumHelper.Description(_pqEventBase.Class) + " - " + TriggertedPhases.ElementAt(i);
                    channelDefCollection[i].QuantityTypeID = QuantityTypeTag.ID_QT_MAGDURTIME;
                    channelDefCollection[i].Phase = TriggertedPhases.ElementAt(i);
                    channelDefCollection[i].QuantityMeasured = QuantityMeasuredID.ID_QM_VOLTAGE;
                }
            }

            #endregion

            #region One Event Channel Instance

            // Any exception in this block is caught and discarded. Channels already added for
            // earlier phases stay on the records, and the method returns normally.
            try
            {
                if (_pqEventBase != null)
                {


                    for (int i = 0; i < TriggertedPhases.Count; i++)
                    {
                        PQDIFSeriesInstaces sInst = new PQDIFSeriesInstaces();

                        // Event channels carry no harmonic, hence -1. ChannelID advances for every
                        // phase, including phases whose channel is not added at the end.
                        PQDIFOneChannelInstance OneChannelInstance = new PQDIFOneChannelInstance(ChannelID, sInst,
                                                                                                 Double.NaN, -1, Double.NaN);
                        ChannelID++;

                        #region Time Series definition and Instance

                        PQDIFOneSeriesDefinition OneSeriesDefinition = new PQDIFOneSeriesDefinition();
                        SetTimeSeriesDefinition(ref OneSeriesDefinition);
                        channelDefCollection[i].AddOneSeriesDefinition(OneSeriesDefinition);

                        PQDIFOneSeriesInstance OneSeriesInstance = new PQDIFOneSeriesInstance();
                        List<BaseValue> _time = new List<BaseValue>();
                        // The single time value is the event start's offset in seconds from the
                        // observation start, e.g. an observation at 10:00:00 and an event at
                        // 10:00:02.5 give 2.5.
                        _time.Add(new FENROBEXValue<double>((TimeStart - ObservationTimeStart).TotalSeconds, FENROBEXType.REAL8));
                        SetTimeSeriesInstance(ref OneSeriesInstance, _time);
                        sInst.Add(OneSeriesInstance);

                        #endregion

                        #region One series definition

                        PQDIFOneSeriesDefinition OneSeriesDefinition2 = new PQDIFOneSeriesDefinition();
                        OneSeriesDefinition2.QuantityCharacteristicID = QuantityCharacteristicsTag.ID_QC_RMS;
                        // Rapid-voltage-change classes get their delta characteristics. Every
                        // other class keeps RMS.
                        switch (_pqEventBase.Class)
                        {
                            case EventClass.EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES_UMAX:
                                OneSeriesDefinition2.QuantityCharacteristicID = QuantityCharacteristicsTag.ID_QC_RVC_DELTA_UMAX;
                                break;
                            case EventClass.EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES_USS:
                                OneSeriesDefinition2.QuantityCharacteristicID = QuantityCharacteristicsTag.ID_QC_RVC_DELTA_USS;
                                break;
                            default:
                                OneSeriesDefinition2.QuantityCharacteristicID = QuantityCharacteristicsTag.ID_QC_RMS;
                                break;
                        }
                        OneSeriesDefinition2.QuantityUnits = QuantityUnitsID.ID_QU_VOLTS;
                        OneSeriesDefinition2.SeriesMethod = SeriesMethodID.ID_SERIES_METHOD_VALUES;
                        OneSeriesDefinition2.ValueTypeID = SeriesValueTypeID.ID_SERIES_VALUE_TYPE_VAL;

                        // The nominal is worked back from the event value and its percentage
                        // deviation, e.g. Value 207 with Deviation 90 gives 207 / 0.9 = 230. The
                        // divisor is floating-point, so a zero deviation yields infinity or NaN
                        // rather than an exception.
                        OneSeriesDefinition2.SeriesNominalQuantity = _pqEventBase.Value  / (_pqEventBase.Deviation / 100.0f);
                        channelDefCollection[i].AddOneSeriesDefinition(OneSeriesDefinition2);

                        #endregion

                        #region One RMS series instance


                        PQDIFOneSeriesInstance OneSeriesInstance2 = new PQDIFOneSeriesInstance();
                        // One-element series holding the event magnitude as an 8-byte real,
                        // matching the single time value.
                        OneSeriesInstance2.SeriesValues = new List<BaseValue> { new FENROBEXValue<double>(_pqEventBase.Value, FENROBEXType.REAL8) };
                        OneSeriesInstance2.SeriesValuesType = PhysicalDataType.ID_PHYS_TYPE_REAL8;

                        OneSeriesInstance2.SeriesBaseQuantity = Double.NaN;
                        OneSeriesInstance2.SeriesScale = Double.NaN;
                        OneSeriesInstance2.SeriesOffset = Double.NaN;
                        OneSeriesInstance2.SeriesShareChannelIdx = null;
                        OneSeriesInstance2.SeriesShareSeriesIdx = null;

                        sInst.Add(OneSeriesInstance2);

                        #endregion

                        #region One Duration series definition

                        PQDIFOneSeriesDefinition OneSeriesDefinition3 = new PQDIFOneSeriesDefinition();
                        OneSeriesDefinition3.QuantityCharacteristicID = QuantityCharacteristicsTag.ID_QC_DURATION;
                        OneSeriesDefinition3.QuantityUnits = QuantityUnitsID.ID_QU_SECONDS;
                        OneSeriesDefinition3.SeriesMethod = SeriesMethodID.ID_SERIES_METHOD_VALUES;
                        OneSeriesDefinition3.ValueTypeID = SeriesValueTypeID.ID_SERIES_VALUE_TYPE_DURATION;

                        channelDefCollection[i].AddOneSeriesDefinition(OneSeriesDefinition3);

                        #endregion

                        #region One Duration series instance

                        PQDIFOneSeriesInstance OneSeriesInstance3 = new PQDIFOneSeriesInstance();
                        // The duration is end minus start in seconds, e.g. a start of 10:00:02.50
                        // and an end of 10:00:02.62 give 0.12.
                        OneSeriesInstance3.SeriesValues = new List<BaseValue> {new FENROBEXValue<double>((TimeEnd - TimeStart).TotalSeconds, FENROBEXType.REAL8)};
                        OneSeriesInstance3.SeriesValuesType = PhysicalDataType.ID_PHYS_TYPE_REAL8;

                        OneSeriesInstance3.SeriesBaseQuantity = Double.NaN;
                        OneSeriesInstance3.SeriesScale = Double.NaN;
                        OneSeriesInstance3.SeriesOffset = Double.NaN;
                        OneSeriesInstance3.SeriesShareChannelIdx = null;
                        OneSeriesInstance3.SeriesShareSeriesIdx = null;

                        sInst.Add(OneSeriesInstance3);

                        #endregion

                        #region Adding to definitions

                        // Only these four classes are written out; for any other class the channel
                        // is built and then dropped. Definition and instance are added together,
                        // so their positions stay paired.
                        if ((_pqEventBase.Class == EventClass.EVENT_CLASSIFICATION_DIP) ||
                            (_pqEventBase.Class == EventClass.EVENT_CLASSIFICATION_SWELL) ||
                            (_pqEventBase.Class == EventClass.EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES_UMAX) ||
                            (_pqEventBase.Class == EventClass.EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES_USS)
                            )
                        {
                            ObservationRecord.AddChannelInstance(OneChannelInstance);
                            DatasourceRecord.ChannelDefinitions.Add(channelDefCollection[i]);
                        }

                        #endregion
                    }
                }
            }
            catch (Exception)
            {
            }

            #endregion
        }

        #endregion

    }
}

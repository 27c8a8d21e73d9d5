/*
 * Converts recorded power-quality events and measurement parameters into PQDIF structures. The
 * event routine turns each exported dip, swell or rapid voltage change into one channel per
 * affected phase. It appends each channel definition to the data source record and the matching
 * channel instance to the observation record, so their positions stay aligned. The other helpers
 * map a measurement parameter to a channel name, quantity unit, value type, phase or nominal
 * value, reading the engine's configuration record, electrical mapping and phase-to-channel table.
 * Series are always built in the order time, magnitude, duration, so each series instance sits at
 * the same index as its definition.
 */
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.Public;
using FENROBEX.PQZxml;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using TelroLor;

namespace FENROBEX.Data.Protocols.PQDIF
{
    public partial class PQSPQDIFEngine
    {
        /// <summary>
        /// Writes the given events into one observation as magnitude-duration-time channels. Only
        /// PQEvent items whose class is in eventsClassToExport are considered, and only dips,
        /// swells and the two rapid voltage change classes produce channels. Each phase gets its
        /// own channel holding three single-value series: start offset, magnitude and duration.
        /// </summary>
        private void InsertEventsDataOIntoOneObservation(
          Guid compID,
          PQZTimeSpan UTCTimeOffset,
          FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord confRec,
          ref FENROBEX.PQDif.Common.Public.PQDIFDataSourceRecord DatasourceRecord,
          FENROBEX.PQDif.Common.Public.PQDIFObservationRecord ObservationRecord,
          PQZDateTime startTimeOfPeriod,
          HashSet<EventBase> eventsToWrite = null,
          HashSet<EventClass> eventsClassToExport = null)
        {
            // A null or empty event set leaves both records untouched.
            if (eventsToWrite == null || eventsToWrite.Count <= 0)
                return;
            // Shared across all events in this call, so channel positions keep counting up from
            // one event to the next instead of restarting at zero.
            uint channelIndex = 0;
            foreach (EventBase eventBase in eventsToWrite)
            {
                if (eventBase is FENROBEX.Data.Events.PQEvent)
                {
                    FENROBEX.Data.Events.PQEvent pqEvent = eventBase as FENROBEX.Data.Events.PQEvent;
                    if (eventsClassToExport.Contains(pqEvent.Class))
                    {
                        PQZDateTime startTime = (PQZDateTime)pqEvent.StartTime;
                        // An event without an end time (MinValue) is given a one-second length,
                        // e.g. start 10:00:00 with no end gives a duration series value of 1.0.
                        PQZDateTime endTime = pqEvent.EndTime == PQZDateTime.MinValue ? ((PQZDateTime)pqEvent.StartTime).AddSeconds(1.0) : (PQZDateTime)pqEvent.EndTime;
                        PQZDateTime timeStart = ObservationRecord.TimeStart;
                        HashSet<PhaseID> phaseIdSet = null;
                        // Phases come from the voltage phases if any are named, otherwise from the
                        // current phases; with neither, the event still yields one channel tagged
                        // ID_PHASE_NONE.
                        HashSet<PhaseID> eventPhaseIds = new HashSet<PhaseID>() { PhaseID.ID_PHASE_NONE };
                        if (pqEvent != null)
                        {
                            if (pqEvent.VoltagePhases != null && pqEvent.VoltagePhases.NamePhases != null && pqEvent.VoltagePhases.NamePhases.Count > 0)
                                eventPhaseIds = ConvertNamePhasesToPhaseID(pqEvent.VoltagePhases.NamePhases);
                            else if (pqEvent.CurrentPhases != null && pqEvent.CurrentPhases.NamePhases != null && pqEvent.CurrentPhases.NamePhases.Count > 0)
                                eventPhaseIds = ConvertNamePhasesToPhaseID(pqEvent.CurrentPhases.NamePhases);
                            phaseIdSet = eventPhaseIds;
                        }
                        
                        // Definitions are prepared for every phase up front; the loop below adds
                        // the series to each one and decides whether it is kept.
                        List<PQDIFOneChannelDefinition> oneChannelDefinitionList = new List<PQDIFOneChannelDefinition>();
                        for (int index = 0; index < phaseIdSet.Count; ++index)
                        {
                            oneChannelDefinitionList.Add(new PQDIFOneChannelDefinition());
                            // The name joins the class description and the phase, e.g. "<class
                            // description> - <phase>". ElementAt walks the same unchanged set in
                            // both loops, so the index refers to the same phase here and below.
                            oneChannelDefinitionList[index].ChannelName = EnumHelper.Description((Enum)pqEvent.Class) + " - " + phaseIdSet.ElementAt(index).ToString();
                            oneChannelDefinitionList[index].QuantityTypeID = new QuantityTypeTag?(QuantityTypeTag.ID_QT_MAGDURTIME);
                            oneChannelDefinitionList[index].Phase = new PhaseID?(phaseIdSet.ElementAt(index));
                            oneChannelDefinitionList[index].QuantityMeasured = new QuantityMeasuredID?(QuantityMeasuredID.ID_QM_VOLTAGE);
                        }
                        // Any exception while building a phase's series abandons the rest of this
                        // event and moves on to the next one. Channels already added for earlier
                        // phases of the event remain in the records.
                        try
                        {
                            for (int phaseIndex = 0; phaseIndex < phaseIdSet.Count; ++phaseIndex)
                            {
                                PQDIFSeriesInstaces seriesInstacesForWrite = new PQDIFSeriesInstaces();
                                // The channel index comes from channelIndex, which counts the channels
                                // added to the records in this call. Each new channel instance
                                // therefore gets the next position, in the same order as the
                                // definitions appended at line 142.
                                PQDIFOneChannelInstance pqdifOneChannelInstance = new PQDIFOneChannelInstance(channelIndex, seriesInstacesForWrite, double.NaN, -1, double.NaN);
                                PQDIFOneSeriesDefinition OneSeriesDef = new PQDIFOneSeriesDefinition();
                                // First series is the time axis; its definition is added before
                                // the magnitude and duration definitions so series index 0 is time
                                // in both the definition and the instance list.
                                SetTimeSeriesDefinition(ref OneSeriesDef);
                                oneChannelDefinitionList[phaseIndex].AddOneSeriesDefinition(OneSeriesDef);
                                PQDIFOneSeriesInstance OneSeriesInst = new PQDIFOneSeriesInstance();
                                List<BaseValue> timeVector = new List<BaseValue>();
                                // The time value is seconds from the observation start, e.g. an
                                // observation starting at 10:00:00 and an event at 10:00:02.5
                                // gives 2.5.
                                timeVector.Add((BaseValue)new FENROBEXValue<double>((startTime - timeStart).TotalSeconds, FENROBEXType.REAL8));
                                SetTimeSeriesInstance(ref OneSeriesInst, timeVector);
                                seriesInstacesForWrite.Add(OneSeriesInst);
                                PQDIFOneSeriesDefinition OneSeriesDef1 = new PQDIFOneSeriesDefinition();
                                OneSeriesDef1.QuantityCharacteristicID = new QuantityCharacteristicsTag?(QuantityCharacteristicsTag.ID_QC_RMS);
                                // The characteristic set just above is replaced here for every
                                // class: RVC Umax and Uss get their delta tags and all other
                                // classes get RMS.
                                switch (pqEvent.Class)
                                {
                                    case EventClass.EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES_UMAX:
                                        OneSeriesDef1.QuantityCharacteristicID = new QuantityCharacteristicsTag?(QuantityCharacteristicsTag.ID_QC_RVC_DELTA_UMAX);
                                        break;
                                    case EventClass.EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES_USS:
                                        OneSeriesDef1.QuantityCharacteristicID = new QuantityCharacteristicsTag?(QuantityCharacteristicsTag.ID_QC_RVC_DELTA_USS);
                                        break;
                                    default:
                                        OneSeriesDef1.QuantityCharacteristicID = new QuantityCharacteristicsTag?(QuantityCharacteristicsTag.ID_QC_RMS);
                                        break;
                                }
                                OneSeriesDef1.QuantityUnits = new QuantityUnitsID?(QuantityUnitsID.ID_QU_VOLTS);
                                OneSeriesDef1.SeriesMethod = new SeriesMethodID?(SeriesMethodID.ID_SERIES_METHOD_VALUES);
                                OneSeriesDef1.ValueTypeID = new SeriesValueTypeID?(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_VAL);
                                // The nominal is rebuilt from the event magnitude and its
                                // percentage deviation, e.g. Value 207 with Deviation 90 gives 207
                                // / 0.9 = 230.
                                OneSeriesDef1.SeriesNominalQuantity = pqEvent.Value / (pqEvent.Deviation / 100f);
                                oneChannelDefinitionList[phaseIndex].AddOneSeriesDefinition(OneSeriesDef1);
                                PQDIFOneSeriesInstance OneSeriesInst1 = new PQDIFOneSeriesInstance();
                                OneSeriesInst1.SeriesValues = new List<BaseValue>()
                                {
                                  (BaseValue) new FENROBEXValue<double>((double) pqEvent.Value, FENROBEXType.REAL8)
                                };
                                // NaN base, scale and offset, together with null sharing indexes,
                                // are the same settings SetTimeSeriesInstance applies to the time
                                // series.
                                OneSeriesInst1.SeriesValuesType = PhysicalDataType.ID_PHYS_TYPE_REAL8;
                                OneSeriesInst1.SeriesBaseQuantity = double.NaN;
                                OneSeriesInst1.SeriesScale = double.NaN;
                                OneSeriesInst1.SeriesOffset = double.NaN;
                                OneSeriesInst1.SeriesShareChannelIdx = new uint?();
                                OneSeriesInst1.SeriesShareSeriesIdx = new uint?();
                                seriesInstacesForWrite.Add(OneSeriesInst1);
                                PQDIFOneSeriesDefinition OneSeriesDef2 = new PQDIFOneSeriesDefinition();
                                OneSeriesDef2.QuantityCharacteristicID = new QuantityCharacteristicsTag?(QuantityCharacteristicsTag.ID_QC_DURATION);
                                OneSeriesDef2.QuantityUnits = new QuantityUnitsID?(QuantityUnitsID.ID_QU_SECONDS);
                                OneSeriesDef2.SeriesMethod = new SeriesMethodID?(SeriesMethodID.ID_SERIES_METHOD_VALUES);
                                OneSeriesDef2.ValueTypeID = new SeriesValueTypeID?(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_DURATION);
                                oneChannelDefinitionList[phaseIndex].AddOneSeriesDefinition(OneSeriesDef2);
                                PQDIFOneSeriesInstance OneSeriesInst2 = new PQDIFOneSeriesInstance();
                                OneSeriesInst2.SeriesValues = new List<BaseValue>();
                                // Duration in seconds is end minus start, so it matches the
                                // one-second default when no end time was recorded.
                                OneSeriesInst2.SeriesValues.Add((BaseValue)new FENROBEXValue<double>((endTime - startTime).TotalSeconds, FENROBEXType.REAL8));
                                OneSeriesInst2.SeriesValuesType = PhysicalDataType.ID_PHYS_TYPE_REAL8;
                                OneSeriesInst2.SeriesBaseQuantity = double.NaN;
                                OneSeriesInst2.SeriesScale = double.NaN;
                                OneSeriesInst2.SeriesOffset = double.NaN;
                                OneSeriesInst2.SeriesShareChannelIdx = new uint?();
                                OneSeriesInst2.SeriesShareSeriesIdx = new uint?();
                                seriesInstacesForWrite.Add(OneSeriesInst2);
                                // Only these four classes commit the channel; for any other
                                // exported class the built definition and instance are discarded
                                // and channelIndex does not advance.
                                switch (eventBase.Class)
                                {
                                    case EventClass.EVENT_CLASSIFICATION_DIP:
                                    case EventClass.EVENT_CLASSIFICATION_SWELL:
                                    case EventClass.EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES_UMAX:
                                    case EventClass.EVENT_CLASSIFICATION_RAPID_VOLTAGE_CHANGES_USS:
                                        // The instance and definition are added together and then
                                        // channelIndex is incremented, which keeps the instance's
                                        // stored index equal to the definition's position in
                                        // ChannelDefinitions.
                                        ObservationRecord.AddChannelInstance(pqdifOneChannelInstance);
                                        DatasourceRecord.ChannelDefinitions.Add(oneChannelDefinitionList[phaseIndex]);
                                        ++channelIndex;
                                        break;
                                }
                            }
                            // Ends work on this event once all its phases are done, moving on to
                            // the next event.
                            continue;
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a display name for a parameter. Non-standard parameters use their group name as
        /// is. Standard ones use the group description plus a space, then the feeder phase
        /// description or the channel number, then " H" and the harmonic order for harmonic
        /// parameters, e.g. channel 3, harmonic 5 gives "&lt;group description&gt; 3 H5".
        /// </summary>
        private string PQZParamToPQDIFName(MeasurementParameterBase param)
        {
            StandardMeasurementParameter measurementParameter = param as StandardMeasurementParameter;
            if (measurementParameter == (StandardMeasurementParameter)null)
                return param.GetGroupName();
            string pqdifName = EnumHelper.Description((Enum)measurementParameter.Group) + " ";
            NetworkFeederMeasurementParameter feederParameter = param as NetworkFeederMeasurementParameter;
            // Feeder parameters are checked first; the channel number is used only when the
            // parameter is not a feeder parameter. If it is neither, the name ends with the
            // trailing space.
            if (feederParameter != (NetworkFeederMeasurementParameter)null)
                pqdifName += EnumHelper.Description((Enum)feederParameter.Phase);
            else if (param is ChannelMeasurementParameter channelParameter)
                pqdifName = pqdifName + string.Format("{0}", (object)channelParameter.ChannelNumber);
            if (((MeasurementParameterBase)measurementParameter).IsHarmonicParameter)
                pqdifName = pqdifName + string.Format(" H{0}", (object)((MeasurementParameterBase)measurementParameter).HarmonicNum.Value);
            return pqdifName;
        }
        /// <summary>
        /// Sends one operation request and returns the reply. The request is wrapped alone in a
        /// request container, written to XML, passed to the engine's _xmlRequest delegate, and the
        /// reply XML is parsed back.
        /// </summary>
        private OperationResponseRecord RequestServerOperation(OperationRequestRecord operationReq)
        {
            FENROBEXRecordsContainer fenrobexRecordsContainer = (FENROBEXRecordsContainer)new FENROBEXRequest();
            fenrobexRecordsContainer.AddRecord((FENROBEXRecordBase)operationReq);
            // Only the first record of the reply is returned; the as-cast yields null when that
            // record is not an OperationResponseRecord.
            return PQZxmlReader.ReadMessage(this._xmlRequest(PQZxmlWriter.WriteMessage(fenrobexRecordsContainer, true, (ProtocolMapping)null, false)), (ProtocolMapping)null, false).GetRecord(0) as OperationResponseRecord;
        }
        /// <summary>
        /// Looks up the nominal value configured for the channel behind a parameter.
        /// </summary>
        private double GetChannelNominal(MeasurementParameterBase parameter)
        {
            // int.MaxValue serves as the "no channel found" marker, so a parameter that is neither
            // feeder nor channel ends in the exception below.
            uint key = (uint)int.MaxValue;
            if (parameter is NetworkFeederMeasurementParameter feederParameter)
            {
                // Feeder parameters are resolved through their phase to a channel number; a phase
                // missing from _phaseToChannelNumber throws instead of falling through.
                PhaseMeasurementEnum phase = this.GetPhase(( feederParameter.Phase));
                if (this._phaseToChannelNumber.ContainsKey(phase))
                {
                    key = this._phaseToChannelNumber[phase];
                }
                else
                {
                    throw new ArgumentException("Phase not found in mapping");
                }
            }
            // A channel parameter supplies its number directly and, being checked second,
            // overrides any value set by the feeder branch.
            if (parameter is ChannelMeasurementParameter channelParameter)
                key = channelParameter.ChannelNumber;
            if (key != (uint)int.MaxValue)
            {
                // The nominal is read from the engine's own configuration record as a REAL8
                // channel setting.
                return (double)this._configurationRecord.Configuration.GetConfigurationValue<double>((ConfigurationParameterBase)new ChannelConfiguration(StandardConfigurationEnum.CHN_Nominal, FENROBEXType.REAL8, key));
            }
            throw new ArgumentException("Channel number not found");
        }
        /// <summary>
        /// Min, max and avg map to their PQDIF value types; every other quantity is written as a
        /// plain value.
        /// </summary>
        private SeriesValueTypeID ConvertAttributeIntoSerieValueType(QuantityEnum quantity)
        {
            switch (quantity)
            {
                case QuantityEnum.QMIN:
                    return SeriesValueTypeID.ID_SERIES_VALUE_TYPE_MIN;
                case QuantityEnum.QMAX:
                    return SeriesValueTypeID.ID_SERIES_VALUE_TYPE_MAX;
                case QuantityEnum.QAVG:
                    return SeriesValueTypeID.ID_SERIES_VALUE_TYPE_AVG;
                default:
                    return SeriesValueTypeID.ID_SERIES_VALUE_TYPE_VAL;
            }
        }
        /// <summary>
        /// Maps a parameter's group to the name of a PQDIF quantity unit, returned as text.
        /// Non-standard parameters and unlisted groups give "ID_QU_NONE".
        /// </summary>
        private string ParameterCodeToPQDIFQuantityUnit(
          MeasurementParameterBase parameter,
          FENROBEX.Data.RecordsContainer.Records.InstantConfigurationRecord confRec)
        {
            if (parameter is StandardMeasurementParameter measurementParameter)
            {
                switch (measurementParameter.Group)
                {
                    case FENROBEX.Data.Measurements.Enums.Group.Ampl:
                    case FENROBEX.Data.Measurements.Enums.Group.Ampl_MAX:
                    case FENROBEX.Data.Measurements.Enums.Group.Ampl_MIN:
                    case FENROBEX.Data.Measurements.Enums.Group.RVC:
                    case FENROBEX.Data.Measurements.Enums.Group.FLICKER:
                    case FENROBEX.Data.Measurements.Enums.Group.THD:
                    case FENROBEX.Data.Measurements.Enums.Group.TIF:
                    case FENROBEX.Data.Measurements.Enums.Group.KFactor:
                    case FENROBEX.Data.Measurements.Enums.Group.PCC:
                    case FENROBEX.Data.Measurements.Enums.Group.MSV:
                    case FENROBEX.Data.Measurements.Enums.Group.IHarm:
                    case FENROBEX.Data.Measurements.Enums.Group.IanDemand:
                    case FENROBEX.Data.Measurements.Enums.Group.IcDemand:
                    case FENROBEX.Data.Measurements.Enums.Group.InDemand:
                    case FENROBEX.Data.Measurements.Enums.Group.Iab:
                        // These groups can hold either voltage or current, so the unit depends on
                        // the phase. IsItVoltUnitFromPhase throws for an unmapped or unknown
                        // phase, and that exception reaches the caller.
                        return this.IsItVoltUnitFromPhase(measurementParameter) ? "ID_QU_VOLTS" : "ID_QU_AMPS";
                    case FENROBEX.Data.Measurements.Enums.Group.LineVoltage:
                    case FENROBEX.Data.Measurements.Enums.Group.LineVoltage_MAX:
                    case FENROBEX.Data.Measurements.Enums.Group.LineVoltage_MIN:
                    case FENROBEX.Data.Measurements.Enums.Group.LineVoltageAvg:
                        return "ID_QU_VOLTS";
                    case FENROBEX.Data.Measurements.Enums.Group.NeutralCurrent:
                        return "ID_QU_AMPS";
                    case FENROBEX.Data.Measurements.Enums.Group.TEMPERATURE:
                        return "ID_QU_CELCIUS";
                    case FENROBEX.Data.Measurements.Enums.Group.Hz:
                    case FENROBEX.Data.Measurements.Enums.Group.FREQ:
                        return "ID_QU_HERTZ";
                    case FENROBEX.Data.Measurements.Enums.Group.FundamentalAngle:
                    case FENROBEX.Data.Measurements.Enums.Group.Angle:
                    case FENROBEX.Data.Measurements.Enums.Group.FundamentalAngleDeviation:
                    case FENROBEX.Data.Measurements.Enums.Group.HarmonicAngle:
                    case FENROBEX.Data.Measurements.Enums.Group.InterHarmonicAngle:
                    case FENROBEX.Data.Measurements.Enums.Group.Phasor_Angle:
                    case FENROBEX.Data.Measurements.Enums.Group.Voltage_Angle:
                    case FENROBEX.Data.Measurements.Enums.Group.CurrentAngle:
                        return "ID_QU_DEGREES";
                    case FENROBEX.Data.Measurements.Enums.Group.FreqDeviation:
                    case FENROBEX.Data.Measurements.Enums.Group.Phasor:
                    case FENROBEX.Data.Measurements.Enums.Group.Unbalance:
                    case FENROBEX.Data.Measurements.Enums.Group.Id:
                    case FENROBEX.Data.Measurements.Enums.Group.Iq:
                    case FENROBEX.Data.Measurements.Enums.Group.VoltageDeviation:
                    case FENROBEX.Data.Measurements.Enums.Group.UnderDeviation:
                    case FENROBEX.Data.Measurements.Enums.Group.OverDeviation:
                        return "ID_QU_PERCENT";
                    case FENROBEX.Data.Measurements.Enums.Group.RealPowerP:
                    case FENROBEX.Data.Measurements.Enums.Group.phasePower:
                    case FENROBEX.Data.Measurements.Enums.Group.InstPower:
                    case FENROBEX.Data.Measurements.Enums.Group.AvgPower:
                    case FENROBEX.Data.Measurements.Enums.Group.DemandPower:
                    case FENROBEX.Data.Measurements.Enums.Group.NominalApparentPowerS:
                    case FENROBEX.Data.Measurements.Enums.Group.ActivePowerMax:
                    case FENROBEX.Data.Measurements.Enums.Group.ActivePowerMin:
                    case FENROBEX.Data.Measurements.Enums.Group.FundamentalPower:
                        return "ID_QU_WATTS";
                    case FENROBEX.Data.Measurements.Enums.Group.DisplacementPower:
                    case FENROBEX.Data.Measurements.Enums.Group.NonFundamentalPower:
                    case FENROBEX.Data.Measurements.Enums.Group.NegSeqPower:
                    case FENROBEX.Data.Measurements.Enums.Group.ZeroSeqPower:
                    case FENROBEX.Data.Measurements.Enums.Group.UnbalancePower:
                        return "ID_QU_VA";
                    case FENROBEX.Data.Measurements.Enums.Group.PowerFactor:
                    case FENROBEX.Data.Measurements.Enums.Group.PowerFactorInd:
                    case FENROBEX.Data.Measurements.Enums.Group.PowerFactorCap:
                        return "ID_QU_PF";
                    case FENROBEX.Data.Measurements.Enums.Group.Impedence:
                        return "ID_QU_OHMS";
                    case FENROBEX.Data.Measurements.Enums.Group.RAW_DATA:
                    case FENROBEX.Data.Measurements.Enums.Group.FrequencyBin:
                        // Raw data and frequency bins take their unit from the channel's
                        // configured unit string. The cast requires a channel parameter and throws
                        // for any other kind.
                        FENROBEX.Data.Configurations.ChannelConfiguration configurationParameter = new FENROBEX.Data.Configurations.ChannelConfiguration(StandardConfigurationEnum.CHN_Unit_String, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING, ((ChannelMeasurementParameter)measurementParameter).ChannelNumber);
                        string result;
                        UnitsEnum parsedEnum;
                        FENROBEX.PQDif.Common.ID.QuantityUnitsID quantityUnitsID;
                        // Read, parse and convert are chained with &&, so a missing setting, an
                        // unparsable string or an unconvertible unit each stop early and return
                        // the fallback string. On success, ToString gives the QuantityUnitsID
                        // member name, matching the literal names used in the other branches.
                        return confRec.Configuration.TryGetConfigurationValue<string>((ConfigurationParameterBase)configurationParameter, out result) && System.Enum.TryParse<UnitsEnum>(result, out parsedEnum) && this.TryConvertPQZUnitToPQDIFUnit(parsedEnum, out quantityUnitsID) ? quantityUnitsID.ToString() : "ID_QM_NONE";
                    default:
                        return "ID_QU_NONE";
                }
            }
            else
                return "ID_QU_NONE";
        }
        /// <summary>
        /// Decides whether a parameter's phase is a voltage (true) or current (false) phase.
        /// No_Phase and any phase outside both lists throw rather than defaulting.
        /// </summary>
        private bool IsItVoltUnitFromPhase(StandardMeasurementParameter standardParameter)
        {
            PhaseMeasurementEnum phase = this.FindPhaseInMeasurementParameter((MeasurementParameterBase)standardParameter);
            switch (phase)
            {
                case PhaseMeasurementEnum.No_Phase:
                    throw new ArgumentException("Unknown parameter");
                case PhaseMeasurementEnum.UA1_Volt:
                case PhaseMeasurementEnum.UB1_Volt:
                case PhaseMeasurementEnum.UC1_Volt:
                case PhaseMeasurementEnum.UD1_Volt:
                case PhaseMeasurementEnum.UAll_Volt:
                case PhaseMeasurementEnum.UA2_Volt:
                case PhaseMeasurementEnum.UB2_Volt:
                case PhaseMeasurementEnum.UC2_Volt:
                case PhaseMeasurementEnum.UD2_Volt:
                // USupply_Invalid and UNG_Volt count as voltage here, while UA1_IA1 and
                // IGround_Amp below count as current.
                case PhaseMeasurementEnum.USupply_Invalid:
                case PhaseMeasurementEnum.UAB1_Volt:
                case PhaseMeasurementEnum.UBC1_Volt:
                case PhaseMeasurementEnum.UCA1_Volt:
                case PhaseMeasurementEnum.UAB2_Volt:
                case PhaseMeasurementEnum.UBC2_Volt:
                case PhaseMeasurementEnum.UCA2_Volt:
                case PhaseMeasurementEnum.ULLAll1_Volt:
                case PhaseMeasurementEnum.ULLAll2_Volt:
                case PhaseMeasurementEnum.UNG_Volt:
                    return true;
                case PhaseMeasurementEnum.IA1_Amp:
                case PhaseMeasurementEnum.IB1_Amp:
                case PhaseMeasurementEnum.IC1_Amp:
                case PhaseMeasurementEnum.IN1_Amp:
                case PhaseMeasurementEnum.IAll_Amp:
                case PhaseMeasurementEnum.IA2_Amp:
                case PhaseMeasurementEnum.IB2_Amp:
                case PhaseMeasurementEnum.IC2_Amp:
                case PhaseMeasurementEnum.IN2_Amp:
                case PhaseMeasurementEnum.UA1_IA1:
                case PhaseMeasurementEnum.IGround_Amp:
                    return false;
                default:
                    throw new ArgumentException("Phase must be volt or ampere");
            }
        }
        /// <summary>
        /// Resolves the phase of a parameter. Feeder parameters carry it directly. Channel
        /// parameters look it up in the electrical mapping, and anything else stays No_Phase.
        /// </summary>
        private PhaseMeasurementEnum FindPhaseInMeasurementParameter(
          MeasurementParameterBase parameter)
        {
            PhaseMeasurementEnum phaseMeasurementEnum = PhaseMeasurementEnum.No_Phase;
            if (parameter is NetworkFeederMeasurementParameter feederParameter)
                phaseMeasurementEnum = feederParameter.Phase;
            if (parameter is ChannelMeasurementParameter channelParameter)
            {
                // A channel parameter without a loaded electrical mapping is an error, but a
                // channel absent from the mapping or with an empty list just yields No_Phase.
                if (this._electricalMapping == null)
                    throw new ArgumentNullException("Electrical mapping not found in configurations");
                if (!this._electricalMapping.ChannelToPhaseMapping.ContainsKey(channelParameter.ChannelNumber))
                    return PhaseMeasurementEnum.No_Phase;
                PhaseSortedByTimes phaseSortedByTimes = this._electricalMapping.ChannelToPhaseMapping[channelParameter.ChannelNumber];
                if (phaseSortedByTimes.SortedList.Count <= 0)
                    return PhaseMeasurementEnum.No_Phase;
                // When a channel has several mapping entries, the last one in its sorted list
                // wins.
                phaseMeasurementEnum = phaseSortedByTimes.SortedList[phaseSortedByTimes.SortedList.Count - 1].Phase;
            }
            return phaseMeasurementEnum;
        }
        /// <summary>
        /// Fills a series instance for the time axis. The list itself is assigned, not copied, so
        /// later changes to timeVector show up in the instance.
        /// </summary>
        private void SetTimeSeriesInstance(
          ref PQDIFOneSeriesInstance OneSeriesInst,
          List<BaseValue> timeVector)
        {
            // Values are REAL8 with NaN base, scale and offset and no shared channel or series,
            // the same settings used for the magnitude and duration instances.
            OneSeriesInst.SeriesValues = timeVector;
            OneSeriesInst.SeriesValuesType = PhysicalDataType.ID_PHYS_TYPE_REAL8;
            OneSeriesInst.SeriesBaseQuantity = double.NaN;
            OneSeriesInst.SeriesScale = double.NaN;
            OneSeriesInst.SeriesOffset = double.NaN;
            OneSeriesInst.SeriesShareChannelIdx = new uint?();
            OneSeriesInst.SeriesShareSeriesIdx = new uint?();
        }

        /// <summary>
        /// Fills a series definition as a time axis in seconds with no quantity characteristic and
        /// no nominal (NaN). It must be paired with an instance from SetTimeSeriesInstance at the
        /// same series position.
        /// </summary>
        private void SetTimeSeriesDefinition(ref PQDIFOneSeriesDefinition OneSeriesDef)
        {
            OneSeriesDef.QuantityCharacteristicID = new QuantityCharacteristicsTag?(QuantityCharacteristicsTag.ID_QC_NONE);
            OneSeriesDef.QuantityUnits = new QuantityUnitsID?(QuantityUnitsID.ID_QU_SECONDS);
            OneSeriesDef.SeriesMethod = new SeriesMethodID?(SeriesMethodID.ID_SERIES_METHOD_VALUES);
            OneSeriesDef.ValueTypeID = new SeriesValueTypeID?(SeriesValueTypeID.ID_SERIES_VALUE_TYPE_TIME);
            OneSeriesDef.SeriesNominalQuantity = double.NaN;
        }
    }
}

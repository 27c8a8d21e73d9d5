/*
 * Builds the measurement-parameter lists an event view requests, then turns the returned values
 * into chart series data. GetEventChPrm and GetEventNetworkFeederPrm map the event class to a
 * measurement group, calculation base and averaging type, creating one parameter per requested
 * quantity, or one per quantity and harmonic. The two Set…OfData methods fill caller-supplied
 * lists with one value row per parameter and with legend names, series colors and phases. They
 * return the (min, max) of the valid values. GetSeriesColor resolves each series' color and phase,
 * using the event start time for channel parameters and the parameter's own phase for feeder
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.G4.Json;
using TelroLor;

namespace FENROBEX.Mobile.Core
{
    public partial class FENROBEXApplication
    {
        /// <summary>
        /// Builds channel parameters for chNum from the event class. Each case returns directly, so
        /// nothing runs after the switch. The result holds quantityList.Count entries, or
        /// MAX_EVENT_HARMONIC_NUM times that for the two harmonic classes. ChangeVoltage returns
        /// null rather than a list, so callers must test for null before iterating.
        /// </summary>
        public List<MeasurementParameterBase> GetEventChPrm(MobilePQEvent selectedEvent, int chNum, SyncInterval syncInterval, List<QuantityEnum> quantityList)
        {

            // Starts empty. An empty quantityList yields an empty list for every class except
            // ChangeVoltage, which returns null.
            var parametersList = new List<MeasurementParameterBase>();
            // Reused across iterations, but each iteration assigns a new object, so every list
            // entry is a distinct parameter.
            ChannelMeasurementParameter standardParameter = null;

            // Only the group, the calculation base and the averaging type vary between cases.
            // Channel number, sync interval and quantity come straight from the arguments.
            switch (selectedEvent.Class)
            {
                case EventClass.RmsSurge:
                    // Adds one parameter per quantity, in quantityList order, so the result's
                    // index i matches quantityList[i].
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.RMS,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.RMS));
                        parametersList.Add(standardParameter);
                    }
                    return parametersList;

                // Sags and interruptions get the same RMS / MinMaxRms settings as surges.
                case EventClass.RmsSag:
                case EventClass.RmsInterruption:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.RMS,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.RMS));
                        parametersList.Add(standardParameter);
                    }
                    return parametersList;

                // Rapid voltage changes and fluctuations also read the RMS group.
                case EventClass.Rapid_Voltage_Change:
                case EventClass.VoltageFluctuation:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.RMS,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.RMS));
                        parametersList.Add(standardParameter);
                    }
                    return parametersList;

                // These three classes read the latent harmonic group with the LatentHarmonic
                // calculation base, not MinMaxRms.
                case EventClass.DVHI:
                case EventClass.QVVUHighVoltageDesinence:
                case EventClass.QVVUHighVoltageDurationInSeconds:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.Latent_Harmonic_Group, syncInterval, CalculationBase.LatentHarmonic, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.Latent_Harmonic_Group));

                        parametersList.Add(standardParameter);
                    }
                    return parametersList;

                // Reads the Voltage_THD group, taking its averaging type from that same group.
                case EventClass.HighVoltageChange:
                case EventClass.QVVOHighVoltageDesinence:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.Voltage_THD, syncInterval, CalculationBase.MinMaxRms, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.Voltage_THD));
                        parametersList.Add(standardParameter);
                    }
                    return parametersList;

                // Both frequency classes read the Frequency group with MinMaxRms.
                case EventClass.PowerFrquencyChange:
                case EventClass.PowerFrequencyDesinence:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.Frequency, syncInterval, CalculationBase.MinMaxRms, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.Frequency));
                        parametersList.Add(standardParameter);
                    }
                    return parametersList;

                // Uses the same latent harmonic settings as the DVHI case.
                case EventClass.FrequencyDecreaseGraded:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.Latent_Harmonic_Group, syncInterval, CalculationBase.LatentHarmonic, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.Latent_Harmonic_Group));
                        parametersList.Add(standardParameter);
                    }
                    return parametersList;

                // Flag events use the Flags group together with the Flags calculation base.
                case EventClass.FlagEvent:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.Flags, syncInterval, CalculationBase.Flags, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.Flags));
                        parametersList.Add(standardParameter);
                    }
                    return parametersList;

                // Same settings as the surge case.
                case EventClass.SignalingEventFrequencyChange:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.RMS,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.RMS));

                        parametersList.Add(standardParameter);
                    }
                    return parametersList;

                // No parameters are built for this class here. The null return is a different
                // result from the empty list that an empty quantityList gives.
                case EventClass.ChangeVoltage:
                    return null;

                case EventClass.ChangeCurrent:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        // Reads the VectorShift group with the PstPlt calculation base.
                        standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.VectorShift,
                            syncInterval, CalculationBase.PstPlt, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.VectorShift));

                        parametersList.Add(standardParameter);
                    }
                    return parametersList;

                case EventClass.A_HarmonicVoltage:
                    // Loops over harmonics, starting at 1 and including MAX_EVENT_HARMONIC_NUM,
                    // with quantities inside. Entries are ordered harmonic-major: with 2
                    // quantities, entries 0–1 are harmonic 1, entries 2–3 are harmonic 2, and so
                    // on.
                    for (int i = 1; i <= MAX_EVENT_HARMONIC_NUM; i++)
                    {
                        for (int j = 0; j < quantityList.Count; j++)
                        {
                            // The harmonic index i goes in as the last constructor argument. The
                            // averaging type here is taken from Group.AIN_MIN_MAX.
                            standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.Current_MIN_MAX_AIN,
                                syncInterval, CalculationBase.MinMaxRms, quantityList[j], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.AIN_MIN_MAX), i);
                            parametersList.Add(standardParameter);
                        }
                    }
                    return parametersList;

                case EventClass.A_HarmonicCurrent:
                    // Same harmonic-major ordering as the voltage case: the harmonic is outer, the
                    // quantity inner.
                    for (int i = 1; i <= MAX_EVENT_HARMONIC_NUM; i++)
                    {
                        for (int j = 0; j < quantityList.Count; j++)
                        {
                            standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.A_Harmonic_Voltage,
                                syncInterval, CalculationBase.MinMaxRms, quantityList[j], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.A_Harmonic_Voltage), i);
                            parametersList.Add(standardParameter);
                        }
                    }
                    return parametersList;

                // Same RMS settings as the surge case.
                case EventClass.QVVU_Duration_In_Percentage_Of_Voltage:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.RMS,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.RMS));
                        parametersList.Add(standardParameter);
                    }
                    return parametersList;

                // Unlisted classes fall back to RMS / MinMaxRms with
                // AvgCalculationType.NotAvailable, not the group-derived averaging type.
                default:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        standardParameter = new ChannelMeasurementParameter((uint)chNum, Group.RMS, syncInterval, CalculationBase.MinMaxRms, quantityList[i], AvgCalculationType.NotAvailable);
                        parametersList.Add(standardParameter);
                    }
                    return parametersList;
            }
        }

        /// <summary>
        /// Counterpart of GetEventChPrm for network feeder parameters, keyed by feederNum and phase
        /// rather than by channel. Unlike the channel method, every class, ChangeVoltage included,
        /// returns a list. Empty quantityList gives an empty list.
        /// </summary>
        public List<MeasurementParameterBase> GetEventNetworkFeederPrm(MobilePQEvent selectedEvent, uint feederNum, 
            PhaseMeasurementEnum phaseMeasurementEnum, SyncInterval syncInterval, List<QuantityEnum> quantityList)
        {
            var parametersList = new List<MeasurementParameterBase>();

            switch (selectedEvent.Class)
            {
                case EventClass.RmsSurge:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        // The constructor takes two leading zeros, then feederNum and the phase.
                        // For RMS surges the averaging type is NotAvailable, while the channel
                        // method derives it from Group.RMS.
                        parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, feederNum, phaseMeasurementEnum, Group.RMS,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[i], AvgCalculationType.NotAvailable));
                    }
                    return parametersList;

                // Sag and interruption share the surge settings, including NotAvailable averaging.
                case EventClass.RmsSag:
                case EventClass.RmsInterruption:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, feederNum, phaseMeasurementEnum, Group.RMS,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[i], AvgCalculationType.NotAvailable));
                    }
                    return parametersList;

                case EventClass.Rapid_Voltage_Change:
                case EventClass.VoltageFluctuation:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, feederNum, phaseMeasurementEnum, Group.RMS,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[i], AvgCalculationType.NotAvailable));
                    }
                    return parametersList;

                // Latent harmonic group with its group-derived averaging type, as in the channel
                // method.
                case EventClass.DVHI:
                case EventClass.QVVUHighVoltageDesinence:
                case EventClass.QVVUHighVoltageDurationInSeconds:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, feederNum, phaseMeasurementEnum, Group.Latent_Harmonic_Group,
                            syncInterval, CalculationBase.LatentHarmonic, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.Latent_Harmonic_Group)));
                    }
                    return parametersList;

                // Voltage_THD group with MinMaxRms.
                case EventClass.HighVoltageChange:
                case EventClass.QVVOHighVoltageDesinence:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, feederNum, phaseMeasurementEnum, Group.Voltage_THD,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.Voltage_THD)));
                    }
                    return parametersList;

                // Frequency group with MinMaxRms.
                case EventClass.PowerFrquencyChange:
                case EventClass.PowerFrequencyDesinence:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, feederNum, phaseMeasurementEnum, Group.Frequency,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.Frequency)));
                    }
                    return parametersList;

                case EventClass.FrequencyDecreaseGraded:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        // Passes 0 in the feeder position instead of feederNum, so the caller's
                        // feeder number is not used for this class.
                        parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, 0, phaseMeasurementEnum, Group.Latent_Harmonic_Group,
                            syncInterval, CalculationBase.LatentHarmonic, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.Latent_Harmonic_Group)));
                    }
                    return parametersList;

                case EventClass.FlagEvent:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        // The first constructor argument is 1 and the feeder position is 0, unlike
                        // every other case here.
                        parametersList.Add(new NetworkFeederMeasurementParameter(1, 0, 0, phaseMeasurementEnum, Group.Flags,
                            syncInterval, CalculationBase.Flags, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.Flags)));
                    }
                    return parametersList;
                case EventClass.SignalingEventFrequencyChange:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        // Same group as the surge case, but the averaging type comes from
                        // Group.RMS instead of NotAvailable.
                        parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, feederNum, phaseMeasurementEnum, Group.RMS,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.RMS)));
                    }
                    return parametersList;

                case EventClass.ChangeVoltage:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        // Builds ItcRtc-group parameters with feeder position 0. The channel
                        // method returns null for this class instead.
                        parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, 0, phaseMeasurementEnum, Group.ItcRtc,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.ItcRtc)));
                    }
                    return parametersList;

                case EventClass.ChangeCurrent:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        // VectorShift with PstPlt, matching the channel method.
                        parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, feederNum, phaseMeasurementEnum, Group.VectorShift,
                            syncInterval, CalculationBase.PstPlt, quantityList[i], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.VectorShift)));
                    }
                    return parametersList;

                case EventClass.A_HarmonicVoltage:
                    // Harmonic-major ordering: the harmonic runs from 1 to MAX_EVENT_HARMONIC_NUM
                    // in the outer loop and the quantity varies fastest, so the list has
                    // MAX_EVENT_HARMONIC_NUM × quantityList.Count entries.
                    for (int i = 1; i <= MAX_EVENT_HARMONIC_NUM; i++)
                    {
                        for (int j = 0; j < quantityList.Count; j++)
                        {
                            parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, feederNum, phaseMeasurementEnum, Group.AIN_MIN_MAX,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[j], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.AIN_MIN_MAX), i));
                        }
                    }
                    return parametersList;

                case EventClass.A_HarmonicCurrent:
                    for (int i = 1; i <= MAX_EVENT_HARMONIC_NUM; i++)
                    {
                        for (int j = 0; j < quantityList.Count; j++)
                        {
                            // The current-harmonic case uses the A_Harmonic_Rms group for both the
                            // parameter and its averaging type.
                            parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, feederNum, phaseMeasurementEnum, Group.A_Harmonic_Rms,
                            syncInterval, CalculationBase.MinMaxRms, quantityList[j], MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(Group.A_Harmonic_Rms), i));
                        }
                    }
                    return parametersList;

                // RMS with NotAvailable averaging, the same as the default case.
                case EventClass.QVVU_Duration_In_Percentage_Of_Voltage:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, feederNum, phaseMeasurementEnum, Group.RMS,
                             syncInterval, CalculationBase.MinMaxRms, quantityList[i], AvgCalculationType.NotAvailable));
                    }
                    return parametersList;

                // Unlisted classes get RMS / MinMaxRms with NotAvailable averaging.
                default:
                    for (int i = 0; i < quantityList.Count; i++)
                    {
                        parametersList.Add(new NetworkFeederMeasurementParameter(0, 0, feederNum, phaseMeasurementEnum, Group.RMS,
                             syncInterval, CalculationBase.MinMaxRms, quantityList[i], AvgCalculationType.NotAvailable));
                    }
                    return parametersList;
            }
        }

        /// <summary>
        /// Appends one value row per parameter to msrPrmValuesMatrix. Per group of (maxHarmonicNum
        /// − minHarmonicNum + 1) × quantityNum consecutive parameters, it appends one legend name,
        /// phase and color. Returns (min, max) over the non-NaN values. All the lists are appended
        /// to, not cleared, so the caller supplies them fresh. The product of the harmonic count
        /// and quantityNum must be positive, or the integer division below throws.
        /// </summary>
        public static Tuple<float, float> SetMinMaxValOfData(MeasurementPrmsDataAndTimeStamps msrPrmsAndVals, List<List<float>>msrPrmValuesMatrix , short minHarmonicNum, short maxHarmonicNum,List<string> msrPrmNameForChartLegendList,
            Dictionary<uint, PhaseSortedByTimes> channelToPhaseMap, List<Color> seriesColorList, List<PhaseMeasurementEnum> phaseList, MobilePQEvent selectedEvent, int quantityNum)
        {
            float maxVal = float.MinValue;
            float minVal = float.MaxValue;
            int msrPrmCounter = 0;
            // Starts at a value no non-negative group index can equal, so the first parameter
            // always opens a new legend group.
            int msrPrmPreCounter = -2;
            // Counts the harmonics inclusively: min 2 and max 5 give 4.
            var numOfHarmonics = (Int16)(maxHarmonicNum - minHarmonicNum + 1);
            // Group size. With 4 harmonics and 2 quantities, each group is 8 consecutive
            // parameters.
            var quantityNumOfHarmonics = numOfHarmonics * quantityNum;

           
            
            for (int i = 0; i < msrPrmsAndVals.MeasurementPrmsAndValues.Count; i++)
            {
                List<float> val = new List<float>();
                // The row is added before the values are read, so the matrix keeps one row per
                // parameter. A parameter with null values leaves an empty row.
                msrPrmValuesMatrix.Add(val);

                var msrPrm = msrPrmsAndVals.MeasurementPrmsAndValues[i];

                // Integer division maps indices to groups: with group size 8, indices 0–7 give 0
                // and index 8 gives 1.
                msrPrmCounter = i / quantityNumOfHarmonics;

                // Runs once per group, keeping the legend, phase and color lists parallel with one
                // entry per group. It reads these from that group's first parameter.
                if(msrPrmPreCounter != msrPrmCounter)
                {
                    var msrPrmName = MsrPrmTranslator.GetMsrPrmNameForGraphLegend(msrPrm.MeasurementParameter, false);
                    msrPrmNameForChartLegendList.Add(msrPrmName);

                    PhaseMeasurementEnum phaseMeasurementEnum;
                    // Passes the event start time, so a channel's phase and color are the ones in
                    // force when the event began.
                    Color seriesColor = GetSeriesColor(msrPrm.MeasurementParameter, out phaseMeasurementEnum,
                        channelToPhaseMap, selectedEvent.StartTime.TicksTelroLor);
                    phaseList.Add(phaseMeasurementEnum);
                    seriesColorList.Add(seriesColor);

                }
                

                msrPrmPreCounter = msrPrmCounter;

                

                // Despite its name, this holds the value collection itself, not a count.
                var measurementValuesCount = msrPrm.MeasurementValues;
                if (measurementValuesCount != null)
                {
                    for (int j = 0; j < measurementValuesCount.Count; j++)
                    {
                        var graphValue = measurementValuesCount[j];
                        float msrVal = float.MinValue;
                        // Each value is read as a float data value so that its status and value
                        // can be checked.
                        var dataValue = graphValue as FENROBEX.Data.Common.Values.BaseDataValue<float>;

                        // NoData becomes NaN instead of being dropped, so positions in the row
                        // stay aligned with the timestamps.
                        if(dataValue.Status == FENROBEX.Data.Common.Values.DataValueStatus.NoData)
                        {
                            msrVal = float.NaN;
                        }
                        else
                        {
                            msrVal = dataValue.Value;
                            // Excludes NaN from min/max. This matters because any comparison with
                            // NaN is false, which would let NaN slip into the ternaries.
                            if (!float.IsNaN(msrVal))
                            {
                                maxVal = maxVal > msrVal ? maxVal : msrVal;
                                minVal = minVal < msrVal ? minVal : msrVal;
                            }
                        }
                        val.Add(msrVal);
                    }
                }
            }
            
            // If there are no valid values, the result is (float.MaxValue, float.MinValue), with
            // min above max, and callers must treat that as "no range".
            return new Tuple<float, float>(minVal, maxVal);
        }

        /// <summary>
        /// Like SetMinMaxValOfData, but it groups by quantity alone and also builds the local time
        /// axis. A legend, phase and color are added for every qunatityNum-th parameter, and
        /// timestamps are shifted to local time. qunatityNum must be non-zero, or the modulo
        /// throws.
        /// </summary>
        public static Tuple<float, float> SetLocalTimeAndMaxValOfData(MeasurementPrmsDataAndTimeStamps msrPrmsAndVals,
            List<List<float>> msrPrmValuesMatrix, List<PQZDateTime> localDateTimeList, List<string> msrPrmNameForChartLegendList,
            Dictionary<uint, PhaseSortedByTimes> channelToPhaseMap, List<Color> seriesColorList, List<PhaseMeasurementEnum> phaseList,
            MobilePQEvent selectedEvent, int qunatityNum)
        {
            // Rebuilds the application's UTC offset as a PQZTimeSpan in whole minutes so it can be
            // added to each timestamp.
            PQZTimeSpan localTimeOffset = PQZTimeSpan.FromMinutes(Instance.UTCOffset.TimeSpanDateTimeFormat.TotalMinutes);

            float maxVal = float.MinValue;
            float minVal = float.MaxValue;
            
            long eventStart = selectedEvent.StartTime.TicksTelroLor;

            for (int i = 0; i < msrPrmsAndVals.MeasurementPrmsAndValues.Count; i++)
            {
                List<float> val = new List<float>();
                msrPrmValuesMatrix.Add(val);
                // Starts a legend group at indices 0, q, 2q…: with qunatityNum 3, parameters 0, 3
                // and 6 add a name, phase and color.
                if (i % qunatityNum == 0)
                {
                    var msrPrmName = MsrPrmTranslator.GetMsrPrmNameForGraphLegend(msrPrmsAndVals.MeasurementPrmsAndValues[i].MeasurementParameter, false);
                    msrPrmNameForChartLegendList.Add(msrPrmName);

                    PhaseMeasurementEnum phaseMeasurementEnum;

                    Color seriesColor = GetSeriesColor(msrPrmsAndVals.MeasurementPrmsAndValues[i].MeasurementParameter, out phaseMeasurementEnum,
                        channelToPhaseMap, selectedEvent.StartTime.TicksTelroLor);
                    phaseList.Add(phaseMeasurementEnum);
                    seriesColorList.Add(seriesColor);
                }

                var measurementValuesCount = msrPrmsAndVals.MeasurementPrmsAndValues[i].MeasurementValues;

                if (measurementValuesCount != null)
                {
                    for (int j = 0; j < measurementValuesCount.Count; j++)
                    {
                        var graphValue = measurementValuesCount[j];
                        float msrVal = float.MinValue;

                        // The value status decides between NaN and a real reading, as in
                        // SetMinMaxValOfData.
                        var dataValue = graphValue as FENROBEX.Data.Common.Values.BaseDataValue<float>;

                        // NoData is stored as NaN to keep the row aligned with localDateTimeList.
                        if (dataValue.Status == FENROBEX.Data.Common.Values.DataValueStatus.NoData)
                        {
                            msrVal = float.NaN;
                        }
                        else
                        {
                            msrVal = dataValue.Value;
                        // Only real readings can widen the (min, max) range.
                        if (!float.IsNaN(msrVal))
                        {
                            maxVal = maxVal > msrVal ? maxVal : msrVal;
                            minVal = minVal < msrVal ? minVal : msrVal;
                        }
                        }
                        val.Add(msrVal);

                        // The time axis comes from the first parameter only. DataTimeStamps is
                        // indexed by that parameter's value index j, so it must have at least as
                        // many entries as the first parameter has values.
                        if (i == 0)
                        {
                            localDateTimeList.Add(msrPrmsAndVals.DataTimeStamps[j] + localTimeOffset);
                        }
                    }
                }
            }
            
            // Returns (min, max). If every value is NoData or NaN, the initial extremes come back
            // unchanged.
            return new Tuple<float, float>(minVal, maxVal);
        }

        /// <summary>
        /// Picks a series color and reports the phase through phaseEnum. For channel parameters it
        /// looks up the phase in effect at startTimeInTicks. For network feeder parameters it uses
        /// the parameter's own phase. Any other parameter type gets red and
        /// PhaseMeasurementEnum.None.
        /// </summary>
        public static Color GetSeriesColor(MeasurementParameterBase msrPrm, out PhaseMeasurementEnum phaseEnum,
            Dictionary<uint, PhaseSortedByTimes> channelToPhaseMap = null, long startTimeInTicks = 0)
        {
            // These initial values are what any type other than channel or feeder parameters gets.
            Color res = Color.Red;
            phaseEnum = PhaseMeasurementEnum.None;

            if (msrPrm is FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter)
            {
                bool found = false;
                var chPrm = msrPrm as FENROBEX.Data.Measurements.StandardParameter.ChannelMeasurementParameter;
                PhaseSortedByTimes phaseSortedByTimes;
                // The lookup needs a map, an entry for the channel and a non-null SortedList.
                // Otherwise it falls through to the default channel color with phase None.
                if (channelToPhaseMap != null && channelToPhaseMap.TryGetValue(chPrm.ChannelNumber, out phaseSortedByTimes) &&
                    phaseSortedByTimes.SortedList != null)
                {
                    for (int i = 0; i < phaseSortedByTimes.SortedList.Count; i++)
                    {
                        var phaseAndTime = phaseSortedByTimes.SortedList[i];
                        // Half-open interval: a start time equal to EndTime belongs to the next
                        // entry, so adjacent periods never both match. The first match wins and
                        // the loop breaks.
                        if (phaseAndTime.StartTime <= startTimeInTicks && startTimeInTicks < phaseAndTime.EndTime)
                        {
                            // A failed TryGetValue sets res to default(Color), but found stays
                            // false, so res is replaced below. The phase is still reported even
                            // without a mapped color.
                            if (PHASE_TO_SERIES_COLOR_MAP.TryGetValue(phaseAndTime.Phase, out res))
                            {
                                found = true;
                            }
                            phaseEnum = phaseAndTime.Phase;
                            break;
                        }
                    }
                }
                // Covers three cases: no map entry, no interval containing the start time, and a
                // phase without a mapped color.
                if (!found)
                {
                    res = GetDefaultSeriesColor(chPrm);
                }
            }
            // For network feeder parameters the phase is taken from the parameter itself,
            // not from PhaseSortedByTimes
            else if (msrPrm is FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter)
            {
                var networkFeederPrm = msrPrm as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter;
                // The phase comes from the parameter itself, so channelToPhaseMap and
                // startTimeInTicks are not used here.
                phaseEnum = networkFeederPrm.Phase;
                // A phase missing from the color map gets GetSeriesColorNotInMap instead of the
                // default channel color.
                if (!PHASE_TO_SERIES_COLOR_MAP.TryGetValue(phaseEnum, out res))
                {
                    res = GetSeriesColorNotInMap();
                }
            }
            return res;
        }
    }
}

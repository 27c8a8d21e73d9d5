/*
 * Turns PQDIF series instances into numeric lists, timestamps and measurement parameters.
 * GetValuesFromSeriesAccordingToType expands a series by its storage method: plain, scaled,
 * incremental or a scaled-step form. GetDateAndTimeFromTimeStampPQDIF unpacks 12-byte timestamp
 * records. GetDataFromOneSeriesInstance and its per-harmonic variant set default scale and offset
 * values, then call GetParameterBase, which works out a Group, phase, calculation base and
 * harmonic number and builds a network-feeder, channel or custom parameter. GetParameterBase
 * raises _customParamsCounter on every call and may append to the recordInfo passed by reference,
 * so calls leave shared state behind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data;
using FENROBEX.PQDif.Common.Public;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.Data.Common.Values;
using TelroLor;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Enums;
using System.Text.RegularExpressions;
using FENROBEX.Data.Common;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Data.Protocols.PQDIF
{
    public partial class PQSPQDIFEngine
    {
        // The constants and _customParamsCounter this piece repeated are declared once, in PQSPQDIFEngine.cs.

        #region Get values from Series

        private List<double> GetValuesFromSeriesAccordingToType(PQDIFOneSeriesDefinition definitionsSeries, PQDIFOneSeriesInstance valuesSeries)
        {
            // Expands the stored series into plain doubles according to the definition's series
            // method; a method the switch does not handle yields an empty list. The value list
            // goes to the validation helper by reference, so the loops read whatever list that
            // call leaves in values.
            SeriesMethodID seriesMethodType = (SeriesMethodID)definitionsSeries.SeriesMethod;
            List<double> valuesList = new List<double>();
            List<BaseValue> values = valuesSeries.SeriesValues;
            switch (seriesMethodType)
            {
                case SeriesMethodID.ID_SERIES_METHOD_VALUES:
                    // Non-REAL8 storage is read as FENROBEXValue<float> after validation; the
                    // typed foreach casts each element, so an element of any other type throws
                    // InvalidCastException.
                    if (valuesSeries.SeriesValuesType != PhysicalDataType.ID_PHYS_TYPE_REAL8)
                    {
                        ValidateSeriesValuesIsFloatConvertable(valuesSeries.SeriesValuesType, true, ref values);
                        foreach (FENROBEXValue<float> val in values)
                        {
                            double newVal = val.Value;
                            valuesList.Add(newVal);
                        }
                    }
                    else
                    {
                        // REAL8 storage is read directly as FENROBEXValue<double>, without the
                        // validation call.
                        foreach (FENROBEXValue<double> val in values)
                        {
                            double newVal = val.Value;
                            valuesList.Add(newVal);
                        }
                    }
                    break;
                // Scaled series: each output is raw * scale + offset, e.g. raw 10 with scale 0.5
                // and offset 2 gives 7.
                case SeriesMethodID.ID_SERIES_METHOD_SCALED:
                case SeriesMethodID.ID_SERIES_METHOD_SCALED_OBSOLETE:
                    {
                        ValidateSeriesValuesIsFloatConvertable(valuesSeries.SeriesValuesType, true, ref values);
                        double scale = valuesSeries.SeriesScale;
                        // double.Equals treats NaN as equal to NaN, so this catches a missing
                        // scale; a zero scale is also replaced by 1 so scaling cannot turn every
                        // value into the offset.
                        if (scale.Equals(double.NaN) || scale == 0)
                        {
                            scale = 1;
                        }
                        double offset = valuesSeries.SeriesOffset;
                        // A missing (NaN) offset becomes 0 so it adds nothing.
                        if (offset.Equals(double.NaN))
                        {
                            offset = 0;
                        }


                        foreach (FENROBEXValue<float> val in values)
                        {
                            double newVal = val.Value;
                            newVal *= scale;
                            newVal += offset;
                            valuesList.Add(newVal);
                        }
                        break;
                    }
                // Incremental series: values[0] counts the (repeat, step) pairs stored at indices
                // 2i-1 and 2i. Each pair emits repeat values, advancing a running counter by step,
                // and the counter carries over between pairs. Scale is not applied here; only the
                // offset is used, as the start value.
                case SeriesMethodID.ID_SERIES_METHOD_INCREMENT:
                    ValidateSeriesValuesIsFloatConvertable(valuesSeries.SeriesValuesType, true, ref values);
                    if (values.Count > 0)
                    {
                        double offset = valuesSeries.SeriesOffset;
                        if (offset.Equals(double.NaN))
                        {
                            offset = 0;
                        }
                        // The branch depends only on the element type of values[0]; the rest of
                        // the list is then cast to that same type.
                        if (values[0] is FENROBEXValue<double>) // Count is double?
                        {
                            // Worked example with offset 0 and values [2, 3, 0.5, 2, 1]: pair one
                            // emits 0, 0.5, 1.0; pair two continues from 1.5 and emits 1.5, 2.5.
                            int count = (int)((FENROBEXValue<double>)values[0]).Value;

                            double currentCounter = 0 + offset;

                            // The i * 2 < values.Count guard stops early when the stored pair
                            // count claims more pairs than the list holds, so an overstated count
                            // never indexes past the end.
                            for (int i = 1; i < count + 1 && i * 2 < values.Count; i++)
                            {
                                int internalCount = (int)((FENROBEXValue<double>)values[i * 2 - 1]).Value;
                                double addedValue = ((FENROBEXValue<double>)values[i * 2]).Value;

                                for (int j = 0; j < internalCount; j++)
                                {
                                    valuesList.Add(currentCounter);
                                    currentCounter += addedValue;
                                }
                            }
                        }
                        else // Count is float?
                        {
                            // Same expansion as the double branch, with count, repeats and steps
                            // read as floats.
                            int count = (int)((FENROBEXValue<float>)values[0]).Value;

                            double currentCounter = 0 + offset;

                            for (int i = 1; i < count + 1 && i * 2 < values.Count; i++)
                            {
                                int internalCount = (int)((FENROBEXValue<float>)values[i * 2 - 1]).Value;
                                float addedValue = ((FENROBEXValue<float>)values[i * 2]).Value;

                                for (int j = 0; j < internalCount; j++)
                                {
                                    valuesList.Add(currentCounter);
                                    currentCounter += addedValue;
                                }
                            }
                        }
                    }
                    break;
                // Special-case series: values[0] is a pair count and each (repeat, step) pair sits
                // at indices 2i+1 and 2i+2. Unlike the incremental case, each pair restarts at the
                // offset, and scale multiplies the step.
                case SeriesMethodID.ID_SERIES_SPECIAL_CASE:
                    {
                        ValidateSeriesValuesIsFloatConvertable(valuesSeries.SeriesValuesType, true, ref values);
                        // An empty list gives count 0, so no values are produced.
                        int count = values.Count > 0 ? (int)((FENROBEXValue<float>)values[0]).Value : 0;

                        double scale = valuesSeries.SeriesScale;
                        if (scale.Equals(double.NaN) || scale == 0)
                        {
                            scale = 1;
                        }
                        double offset = valuesSeries.SeriesOffset;
                        if (offset.Equals(double.NaN))
                        {
                            offset = 0;
                        }

                        // The i * 2 + 2 < values.Count guard requires both members of pair i to
                        // exist before they are read.
                        for (int i = 0; i < count && i * 2 + 2 < values.Count; i++)
                        {
                            int internalCount = (int)((FENROBEXValue<float>)values[i * 2 + 1]).Value;
                            float counterValue = ((FENROBEXValue<float>)values[i * 2 + 2]).Value;

                            double multiplyScaleByCounterValue = scale * counterValue;

                            for (int j = 0; j < internalCount; j++)
                            {
                                // Worked example with scale 1, offset 5 and values [1, 3, 2]: one
                                // pair with repeat 3 and step 2 gives 5, 7, 9.
                                double newVal = j * multiplyScaleByCounterValue + offset;
                                valuesList.Add(newVal);
                            }
                        }
                        break;
                    }
            }
            return valuesList;
        }

        /// <summary>
        /// Decodes timestamps from a byte series. Each 12-byte record is a uint32 day count since
        /// 1900-01-01 followed by a double of seconds within that day, read with BitConverter in
        /// the machine's byte order.
        /// </summary>
        private void GetDateAndTimeFromTimeStampPQDIF(List<BaseValue> values, out List<PQZDateTime> timeVector, out List<double> timeStampInSeconds)
        {
            timeVector = new List<PQZDateTime>();
            timeStampInSeconds = new List<double>();
            // Every element must be a FENROBEXValue<Byte>; the cast throws otherwise.
            Byte[] valuesByte = values.ConvertAll(new Converter<BaseValue, byte>(p => ((FENROBEXValue<Byte>)p).Value)).ToArray();
            DateTime refDate = new DateTime(1900, 1, 1);
            // A trailing record shorter than 12 bytes is ignored.
            for (int i = 0; i + 12 <= valuesByte.Length; i += 12)
            {
                uint dateToAdd = BitConverter.ToUInt32(valuesByte, i);
                double timeToAdd = BitConverter.ToDouble(valuesByte, i + 4);
                // Worked example: day count 1 and 3600 seconds give 1900-01-02 01:00:00.
                DateTime dateAndTime = refDate.AddDays(dateToAdd);
                dateAndTime = dateAndTime.AddSeconds(timeToAdd);
                timeVector.Add(new PQZDateTime(dateAndTime));
                // Only the seconds part of the record is kept here, not the total since the
                // reference date, so equal times on different days give equal entries.
                timeStampInSeconds.Add(timeToAdd);
            }
        }

        private int FindTimeVectorInChannelDefinition(PQDIFOneChannelDefinition pQDIFOneChannelDefinition)
        {
            // Returns the index of the first series definition whose value type is TIME, or -1 if
            // there is none; definitions without a value type are skipped.
            for (int index = 0; index < pQDIFOneChannelDefinition.SeriesDefinitions.Count; index++)
            {
                if (pQDIFOneChannelDefinition.SeriesDefinitions[index].ValueTypeID.HasValue)
                {
                    if (pQDIFOneChannelDefinition.SeriesDefinitions[index].ValueTypeID.Value ==
                        SeriesValueTypeID.ID_SERIES_VALUE_TYPE_TIME)
                    {
                        return index;
                    }
                }
            }
            return -1;
        }

        #endregion

        #region private methods

        private MeasurementParameterAndValues GetDataFromOneSeriesInstance(PQDIFRecord pqdifRecord, PQDIFOneChannelDefinition channelDefiniton, PQDIFOneSeriesDefinition seriesDefinition,
            PQDIFOneSeriesInstance seriesInstance, SyncInterval sync, SyncInterval recordSync, double delta, int channelGroupID, int seriesID, double frequencyValue, double nominalFrequency, ref PQDifRecordInfo recordInfo)
        {
            // skip series that has time value
            if (seriesDefinition.ValueTypeID == SeriesValueTypeID.ID_SERIES_VALUE_TYPE_TIME)
            {
                // Time series return null here; a definition whose ValueTypeID is null does not
                // compare equal to TIME and goes on to be processed.
                return null;
            }
            // The last argument asks for waveform and min/max handling when the series holds more
            // than MIN_NUMBER_FOR_SAMPLE_WAVEFORM values on a channel that has a phase.
            // GetParameterBase runs before any value handling, so its effects on recordInfo and
            // the custom counter happen even for an empty series.
            MeasurementParameterBase currentParameter = GetParameterBase(pqdifRecord, channelDefiniton, seriesDefinition, sync, recordSync, delta, channelGroupID, seriesID, frequencyValue, nominalFrequency, (seriesInstance.SeriesValues.Count > MIN_NUMBER_FOR_SAMPLE_WAVEFORM && channelDefiniton.Phase != PhaseID.ID_PHASE_NONE) ? true : false, ref recordInfo);

            // Scale and offset get the same defaults as in the scaled series method: NaN or zero
            // scale becomes 1 and NaN offset becomes 0.
            double scale = seriesInstance.SeriesScale;
            if (double.IsNaN(scale) || scale == 0)
            {
                scale = 1;
            }
            double offset = seriesInstance.SeriesOffset;
            if (double.IsNaN(offset))
            {
                offset = 0;
            }
            List<BaseValue> values = seriesInstance.SeriesValues;
            // The list passes by reference through validation and then EditValuesIfNeeded, and the
            // returned container gets the list object as it stands after both calls.
            ValidateSeriesValuesIsFloatConvertable(seriesInstance.SeriesValuesType, true, ref values);
            EditValuesIfNeeded(scale, offset, true, ref values);
            // Status is always OK here; failures surface only as exceptions from the calls above.
            return new MeasurementParameterAndValues(currentParameter, values, PQZStatus.OK);
        }

        private MeasurementParameterAndValuesContainer GetDataFromOneSeriesInstanceForHarmonics(PQDIFRecord pqdifRecord, PQDIFOneChannelDefinition channelDefiniton, PQDIFOneSeriesDefinition seriesDefinition,
           PQDIFOneSeriesInstance seriesInstance, PQDIFOneSeriesInstance freqSeriesInstance, SyncInterval sync, SyncInterval recordSync, double delta, int channelGroupID, int seriesID, double frequencyValue, double nominalFrequency, ref PQDifRecordInfo recordInfo)
        {
            // Builds one parameter per harmonic. Element i of freqSeriesInstance gives the
            // frequency for element i of the value series, and the loop runs over the shorter of
            // the two lists.
            MeasurementParameterAndValuesContainer param = new MeasurementParameterAndValuesContainer();
            for (int i = 0; i < freqSeriesInstance.SeriesValues.Count && i < seriesInstance.SeriesValues.Count; i++)
            {
                // The frequency element must be a FENROBEXValue<double>; with any other type the
                // as cast yields null and reading Value throws.
                double harmonic = (freqSeriesInstance.SeriesValues[i] as FENROBEXValue<double>).Value;
                // Passing the harmonic's frequency as frequencyValue lets GetHarmonicNumber divide
                // it by the nominal frequency when channelGroupID is -1. The waveform flag still
                // uses the size of the whole series, not the single value. Each iteration calls
                // GetParameterBase, so the custom counter and recordInfo change once per harmonic.
                MeasurementParameterBase currentParameter = GetParameterBase(pqdifRecord, channelDefiniton, seriesDefinition, sync, recordSync, delta, channelGroupID, seriesID, harmonic, nominalFrequency, (seriesInstance.SeriesValues.Count > MIN_NUMBER_FOR_SAMPLE_WAVEFORM && channelDefiniton.Phase != PhaseID.ID_PHASE_NONE) ? true : false, ref recordInfo);

                double scale = seriesInstance.SeriesScale;
                if (double.IsNaN(scale) || scale == 0)
                {
                    scale = 1;
                }
                double offset = seriesInstance.SeriesOffset;
                if (double.IsNaN(offset))
                {
                    offset = 0;
                }
                // Each harmonic gets a one-element list so validation and scaling act on that
                // value alone.
                List<BaseValue> values = new List<BaseValue>() { seriesInstance.SeriesValues[i] };
                ValidateSeriesValuesIsFloatConvertable(seriesInstance.SeriesValuesType, true, ref values);
                EditValuesIfNeeded(scale, offset, true, ref values);

                MeasurementParameterAndValues mParam = new MeasurementParameterAndValues(currentParameter, values, PQZStatus.OK);
                param.Add(mParam);

            }
            return param;
        }


        /// <summary>
        /// Decides what a series measures. It works out a Group name from the quantity
        /// characteristic, channel type and channel name, then builds a network-feeder, channel or
        /// custom parameter. The network-feeder path also records a parameter in
        /// recordInfo.Parameters, and the object returned can differ from the one recorded.
        /// </summary>
        private MeasurementParameterBase GetParameterBase(PQDIFRecord pqdifRecord, PQDIFOneChannelDefinition channelDefiniton, 
            PQDIFOneSeriesDefinition seriesDefinition, SyncInterval sync, SyncInterval recordSync, double delta, int channelGropID, int seriesID, double frequencyValue, double nominalFrequency, bool addWaveMinMaxQuantity, ref PQDifRecordInfo recordInfo)
        {
            // addAllQuantity becomes true when any series in the channel has the same
            // characteristic, units and method as this one and holds plain values (VAL); it is
            // then passed to BuildCalcBaseFromSyncInterval.
            bool addAllQuantity = false;
            bool isPQube = pqdifRecord.ContainerRecord.Author.Contains(PQUBE_NAME);
            bool isQualitrol = pqdifRecord.ContainerRecord.Copyright.Contains(QUALITROL_NAME);

            foreach (var series in channelDefiniton.SeriesDefinitions)
            {
                if (seriesDefinition.QuantityCharacteristicID == series.QuantityCharacteristicID
                    && seriesDefinition.QuantityUnits == series.QuantityUnits && seriesDefinition.SeriesMethod == series.SeriesMethod
                    && series.ValueTypeID == SeriesValueTypeID.ID_SERIES_VALUE_TYPE_VAL)
                {
                    addAllQuantity = true;
                    break;
                }
            }

            // The counter rises on every call, so the fallback name Custom<n> is different for
            // each call, even when a later step replaces it.
            _customParamsCounter++;
            string currentGroup = "Custom" + _customParamsCounter;
            int parameterNumber = -1;
            if (seriesDefinition.QuantityCharacteristicID.HasValue)
            {
                // Any exception during group conversion is swallowed, leaving currentGroup as it
                // stood at that moment: Custom<n>, or the raw channel-name prefix if the split
                // worked but the string conversion threw.
                try
                {
                    QuantityCharacteristicsTag ConvertedGroup = (QuantityCharacteristicsTag)seriesDefinition.QuantityCharacteristicID;
                    string group = null;
                    if (channelDefiniton.QuantityTypeID.HasValue)
                        group = ConvertQuantityCharacteristicsTagToGroup(ConvertedGroup, (QuantityTypeTag)channelDefiniton.QuantityTypeID, channelDefiniton.ChannelName, seriesDefinition.QuantityUnits, seriesDefinition.ValueTypeID, out parameterNumber);
                    if (group != null)
                        currentGroup = group;
                    else
                    {
                        // Without a group from the tags, the channel name up to its first
                        // underscore goes through the string converter, e.g. a channel named RMS_A
                        // yields the prefix RMS.
                        currentGroup = channelDefiniton.ChannelName.Split('_')[0];
                        currentGroup = ConvertPQDIFStrCharacteristicsToGroup(currentGroup);
                    }
                }
                catch
                {

                }
            }
            currentGroup = CheckIfGroupIsWaveform(currentGroup);
            // When the author contains PQUBE_NAME and a phasor channel has an instantaneous
            // characteristic and known units, the group comes from the units instead.
            if (isPQube && channelDefiniton.QuantityTypeID == (QuantityTypeTag)QuantityTypeTag.ID_QT_PHASOR && seriesDefinition.QuantityCharacteristicID == QuantityCharacteristicsTag.ID_QC_INSTANTANEOUS && seriesDefinition.QuantityUnits.HasValue)
                currentGroup = GetGroupFromUnits((QuantityUnitsID)seriesDefinition.QuantityUnits);
            SyncInterval syncIn = sync;
            QuantityEnum quantityToAdd = ConvertValueTypeIDToQuantity(seriesDefinition.ValueTypeID);
            AvgCalculationType avgType = AvgCalculationType.Avg95Value14AndNumOfWeeks4;
            MeasurementParameterBase param = null;
            Group groupConverted;
            // Enum.TryParse is case-sensitive here, so a name must match a Group member's spelling
            // exactly; names that fail go to the channel-name custom path at the end.
            bool isConverted = Enum.TryParse(currentGroup, out groupConverted);
            if (isConverted)
            {
                // quantityToAdd is passed by reference and may be changed by the calculation base
                // builder before it is used below.
                CalculationBase calcBase = BuildCalcBaseFromSyncInterval(sync, recordSync, delta, nominalFrequency, groupConverted, addAllQuantity, ref quantityToAdd);
                int? harmonicNumber = null;
                switch (groupConverted)
                {
                    // RMS_SIGNAL_1_HARMONIC, RMS_SIGNAL_50_HARMONICS, RMS_SIGNAL_256_HARMONICS,RMS_SIGNAL_WIDE_BAND.

                    case Group.RmsSignal1Harmonic:
                        if (calcBase == CalculationBase.B3SEC)
                        {
                            groupConverted = Group.RmsSignal1Harmonic;
                        }

                        // A harmonic number found during group conversion takes precedence;
                        // otherwise it is derived from the channel group, the frequency or the
                        // name.
                        if (parameterNumber != -1)
                        {
                            harmonicNumber = parameterNumber;
                        }
                        else
                        {
                            harmonicNumber = GetHarmonicNumber(channelGropID, seriesID, frequencyValue, nominalFrequency, channelDefiniton.ChannelName);
                        }
                        break;

                    case Group.RmsSignal50Harmonics:
                    case Group.RmsSignal256Harmonics:
                        // At a 3-second calculation base the 50 and 256 harmonic groups are merged
                        // into RmsSignal1Harmonic.
                        if (calcBase == CalculationBase.B3SEC)
                        {
                            groupConverted = Group.RmsSignal1Harmonic;
                        }

                        if (parameterNumber != -1)
                        {
                            harmonicNumber = parameterNumber;
                        }
                        else
                        {
                            harmonicNumber = GetHarmonicNumber(channelGropID, seriesID, frequencyValue, nominalFrequency, channelDefiniton.ChannelName);
                        }
                        // Percent units turn a harmonic group into a THD-F group; this check runs
                        // after the B3SEC remap, and with B3SEC it picks ThdfWideBandSignal.
                        if (seriesDefinition.QuantityUnits.HasValue && seriesDefinition.QuantityUnits.Value == QuantityUnitsID.ID_QU_PERCENT)
                        {
                            groupConverted = Group.ThdfSignal;
                            if (calcBase == CalculationBase.B3SEC)
                            {
                                groupConverted = Group.ThdfWideBandSignal;
                            }
                        }
                        break;

                    case Group.ThdSignal:
                        harmonicNumber = GetHarmonicNumber(channelGropID, seriesID, frequencyValue, nominalFrequency, channelDefiniton.ChannelName);
                        // Percent units mark the THD as a percentage group.
                        if (seriesDefinition.QuantityUnits.HasValue && seriesDefinition.QuantityUnits.Value == QuantityUnitsID.ID_QU_PERCENT)
                        {
                            groupConverted = Group.ThdPercentSignal;
                        }
                        break;

                    case Group.KFactor:
                    case Group.TifSignal:
                        harmonicNumber = GetHarmonicNumber(channelGropID, seriesID, frequencyValue, nominalFrequency, channelDefiniton.ChannelName);
                        break;
                }
                // Phase comes from the channel phase, measured quantity and units; 5-cycle true
                // RMS is then forced to cover all phases.
                PhaseMeasurementEnum phase = ConvertPhaseToFENROBEXPhase(channelDefiniton.Phase, channelDefiniton.QuantityMeasured, seriesDefinition.QuantityUnits);

                if(groupConverted == Group.TrueRms5Cycle)
                {
                    phase = PhaseMeasurementEnum.AllPhases;
                }

                // For the listed groups a missing phase is filled in as voltage or current from
                // the measured quantity or, when that is NONE, from letters in the channel name.
                if (phase == PhaseMeasurementEnum.None)
                {
                    if (groupConverted == Group.VoltageAngleRmsPattern || groupConverted == Group.CurrentAngleRmsPattern ||
                        groupConverted == Group.VoltageMaskDeviation || groupConverted == Group.FlickerSignal ||
                        groupConverted == Group.WaveformLog)
                    {
                        if (channelDefiniton.QuantityMeasured == QuantityMeasuredID.ID_QM_VOLTAGE)
                        {
                            phase = PhaseMeasurementEnum.VoltageNone;
                        }
                        else if (channelDefiniton.QuantityMeasured == QuantityMeasuredID.ID_QM_CURRENT)
                        {
                            phase = PhaseMeasurementEnum.CurrentNone;
                        }
                        else if (channelDefiniton.QuantityMeasured == QuantityMeasuredID.ID_QM_NONE)
                        {
                            if (channelDefiniton.ChannelName.ToLower().Contains("u") || channelDefiniton.ChannelName.ToLower().Contains("v"))
                            {
                                phase = PhaseMeasurementEnum.VoltageNone;
                            }
                            // This check runs after the voltage one, so a name containing both an
                            // i and a u or v ends as CurrentNone; a name such as Vin gives
                            // CurrentNone.
                            if (channelDefiniton.ChannelName.ToLower().Contains("i"))
                            {
                                phase = PhaseMeasurementEnum.CurrentNone;
                            }
                        }
                    }
                }

                // FlickerSignal
                if (groupConverted == Group.FlickerSignalShort || groupConverted == Group.FlickerSignalLong)
                {
                    // Flicker phases are renamed to the matching line-to-neutral or line-to-line
                    // voltage phases; other phases pass through unchanged.
                    switch (phase)
                    {
                        case PhaseMeasurementEnum.Flicker_A:
                            phase = PhaseMeasurementEnum.UV1N;
                            break;
                        case PhaseMeasurementEnum.Flicker_B:
                            phase = PhaseMeasurementEnum.UV2N;
                            break;
                        case PhaseMeasurementEnum.Flicker_C:
                            phase = PhaseMeasurementEnum.UV3N;
                            break;
                        case PhaseMeasurementEnum.Flicker_AB:
                            phase = PhaseMeasurementEnum.UV12;
                            break;
                        case PhaseMeasurementEnum.Flicker_BC:
                            phase = PhaseMeasurementEnum.UV23;
                            break;
                        case PhaseMeasurementEnum.Flicker_CA:
                            phase = PhaseMeasurementEnum.UV31;
                            break;
                    }
                }

                // Phasor 
                if (groupConverted == Group.Phasor)
                {
                    if (!isPQube && !isQualitrol && channelDefiniton.QuantityTypeID == (QuantityTypeTag)QuantityTypeTag.ID_QT_PHASOR)
                    {
                        currentGroup = channelDefiniton.ChannelName.Split('_')[0];
                        if (!String.IsNullOrEmpty(currentGroup))
                        {
                            currentGroup = "PHASOR." + currentGroup;
                        }
                        else
                        {
                            // An empty prefix, for example from a channel name starting with an
                            // underscore, falls back to the phase name.
                            currentGroup = "PHASOR." + phase.ToString();
                        }
                        BuildCustomParameter(seriesDefinition, sync, currentGroup, quantityToAdd, calcBase, avgType, ref param, ref recordInfo);
                        return param;
                    }
                }
                if (groupConverted == Group.TrueRms)
                {
                    // True RMS uses a 2-second synchronized interval instead of the series' sync;
                    // the phasor branch above still uses the original sync.
                    syncIn = new SyncInterval(IntervalSynchronized.sync2SecIntervals);
                }

                // Parameters without a phase, and current vectors on a non-current phase, become
                // custom parameters named CurrentVector.<phase> or after the channel-name prefix.
                if (phase == PhaseMeasurementEnum.None || (groupConverted == Group.CurrentVector && !IsCurrentPhase(phase)))
                {
                    if (groupConverted == Group.CurrentVector)
                    {
                        currentGroup = groupConverted + "." + phase;
                    }
                    else
                    {
                        currentGroup = channelDefiniton.ChannelName.Split('_')[0];
                    }

                    BuildCustomParameter(seriesDefinition, syncIn, currentGroup, quantityToAdd, calcBase, avgType, ref param, ref recordInfo);
                }
                else // Network Feeder
                {
                    // The helper derives the source, network and feeder numbers from the phase and
                    // group before the parameter is built.
                    uint srcNum = 0;
                    uint netNum = 0;
                    uint feederNum = 0;
                    SetSrcNetFeederNumbersAccordingToParamType(phase, groupConverted, out srcNum, out netNum, out feederNum);
                    param = new NetworkFeederMeasurementParameter(srcNum, netNum, feederNum, phase, groupConverted, syncIn, calcBase, quantityToAdd, avgType, harmonicNumber,null,null);
                    // parameter created of waveform and minMax will transfer it to 2 parameters
                    // 1. Waveform - No need to change anything
                    // 2. Min/Max - 1 sec sync interval end value
                    if (addWaveMinMaxQuantity && groupConverted == Group.TrueRms || groupConverted == Group.Swell || groupConverted == Group.Sag)
                    {
                        // Because && binds tighter than ||, Swell and Sag reach this branch
                        // whatever addWaveMinMaxQuantity is, while TrueRms needs the flag. These
                        // parameters go to UpdateParameterWithAllQuantity instead of being added
                        // to recordInfo.Parameters here.
                        UpdateParameterWithAllQuantity(param, false, ref recordInfo);
                    }
                    // RmsSignalWideBand - Rename to TrueRms
                    else if (groupConverted == Group.RmsSignalWideBand)
                    {
                        // PQ-1175
                        MeasurementParameterBase originalParam = (MeasurementParameterBase)param.Clone();
                        ((StandardMeasurementParameter)originalParam).Group = Group.TrueRms;
                        // The recorded copy is a clone regrouped as TrueRms, while the method
                        // still returns the original with group RmsSignalWideBand unless it is
                        // replaced below.
                        recordInfo.Parameters.Add(originalParam);
                        // end PQ-1175
                    }
                    else
                    {
                        // Every other network-feeder parameter is recorded as built.
                        recordInfo.Parameters.Add(param);
                    }

                    // add channel parameter
                    uint? channelPhase = CheckIfNetworkParameterWillChangeToChannelParameter(phase);
                    // When the helper maps the phase to a channel number, the returned parameter
                    // becomes a ChannelMeasurementParameter, but recordInfo keeps the
                    // network-feeder form recorded above.
                    if (channelPhase != null)
                    {
                        param = new ChannelMeasurementParameter((uint)channelPhase, groupConverted, syncIn, calcBase, quantityToAdd, avgType, harmonicNumber);
                    }

                }
            }
            else
            {
                // Unrecognized groups become custom parameters named after the whole channel name,
                // upper-cased, with separators turned into dots and parentheses into underscores;
                // a leading digit gets a Param. prefix. For example 3 Phase (Avg) becomes
                // Param.3.PHASE._AVG_.
                currentGroup = channelDefiniton.ChannelName;
                currentGroup = currentGroup.ToUpper();
                // " - " has to be replaced before single spaces and dashes; otherwise A - B would
                // become A...B instead of A.B.
                currentGroup = currentGroup.Replace(" - ", ".");
                currentGroup = currentGroup.Replace(' ', '.');
                currentGroup = currentGroup.Replace('-', '.');
                currentGroup = currentGroup.Replace('(', '_');
                currentGroup = currentGroup.Replace(')', '_');
                if (currentGroup.Length > 0 && char.IsDigit(currentGroup[0]))
                {
                    currentGroup = "Param." + currentGroup;
                }
                // No group is passed here and addAllQuantity is false, so the calculation base
                // comes only from the sync values, delta and nominal frequency.
                CalculationBase calcBase = BuildCalcBaseFromSyncInterval(sync, recordSync, delta, nominalFrequency, null, false, ref quantityToAdd);
                BuildCustomParameter(seriesDefinition, sync, currentGroup, quantityToAdd, calcBase, avgType, ref param, ref recordInfo);
            }
            return param;
        }
        
        private string GetGroupFromUnits(QuantityUnitsID units)
        {
            // Maps units to a group name for the phasor case above; volts and amps both map to
            // RMS, and any other unit gives Custom.
            switch (units)
            {
                case QuantityUnitsID.ID_QU_VOLTS:
                case QuantityUnitsID.ID_QU_AMPS:
                    return "RMS";
                case QuantityUnitsID.ID_QU_HERTZ:
                    return "FREQ";
                case QuantityUnitsID.ID_QU_WATTS:
                    return "ACTPWR";
                case QuantityUnitsID.ID_QU_VA:
                    return "APPPWR";
                case QuantityUnitsID.ID_QU_VARS:
                    return "REAPWR";
            }
            return "Custom";
        }


        private int GetHarmonicNumber(int channelIndex, int seriesIndex, double frequencyValue, double nominalFrequency, string paramName)
        {
            // channelIndex takes priority: any value other than -1 is returned unchanged as the
            // harmonic number.
            if (channelIndex != -1)
            {
                return channelIndex;
            }
            if (double.IsNaN(nominalFrequency) || nominalFrequency == 0)
            {
                // A zero or NaN nominal frequency falls back to DEFAULT_NOMINAL_FREQUENCY.
                nominalFrequency = DEFAULT_NOMINAL_FREQUENCY;
            }
            if (!double.IsNaN(frequencyValue))
            {
                // Both operands are truncated to int before integer division, e.g. 150.4 Hz over
                // 50 Hz gives 3, but 149.9 Hz gives 149 / 50 = 2.
                return ((int)frequencyValue / (int)nominalFrequency);
            }
            //else calculate from channelName
            int resVal = 1;
            try
            {
                // The name is searched for a number in parentheses, then in square brackets, and a
                // name with neither returns seriesIndex. resVal starts at 1, but a failed TryParse
                // sets it to 0.
                int index = paramName.IndexOf("(");
                if (index != -1)
                {
                    int endIndex = paramName.IndexOf(")");
                    string temp = paramName.Substring(index + 1, endIndex - index - 1);
                    // When the text in parentheses is not a number, TryParse leaves resVal at 0.
                    // For (V), or for (A) in a name containing H, the number is then read between
                    // the first H and the character before the parenthesis, e.g. H5 (V) gives 5.
                    if(!Int32.TryParse(temp, out resVal))
                    {
                        if (temp.ToUpper() == "V" || (temp.ToUpper() == "A" && paramName.ToUpper().Contains("H")))
                        {
                            endIndex = index - 1;
                            index = paramName.ToUpper().IndexOf("H");
                            temp = paramName.Substring(index + 1, endIndex - index - 1);
                            Int32.TryParse(temp, out resVal);
                        }
                    }
                }
                else
                {
                    index = paramName.IndexOf("[");
                    if (index != -1)
                    {
                        int endIndex = paramName.IndexOf("]");
                        // int.Parse throws on non-numeric text, and the catch below then returns
                        // resVal, still 1 at that point: [7] gives 7 but [x] gives 1.
                        resVal = int.Parse(paramName.Substring(index + 1, endIndex - index - 1));
                    }
                    else
                    {
                        return seriesIndex;
                    }
                }
            }
            catch
            {
            }
            // Any exception is swallowed and the current resVal returned; for example, a missing
            // closing parenthesis makes Substring throw before any parse, giving 1.
            return resVal;
        }
        #endregion

    }
}

/*
 * Helpers for the PQDIF engine that sort phases and tags into current measurements and map units
 * and physical data types between PQDIF identifiers and the program's own enums. They also
 * estimate a sampling period from file time stamps and give parameters their source, network,
 * feeder and channel numbers. BuildCustomParameter turns a unit lookup and a normalised group
 * string into a CustomMeasurementParameter and appends it to the record info.
 * CheckIfParameterIsWaveform chains ConvertQuantityCharacteristicsTagToGroup into
 * CheckIfGroupIsWaveform. BuildSyncIntervalFromTimes refines a period from the stamps and passes
 * it, with a threshold scaled by THRESHOLD_SIZE, to BuildSyncIntervalFromDelta. The methods write
 * only to their out and ref arguments and to recordInfo.Parameters.
 */
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Protocols;
using FENROBEX.Data.Protocols.PQDIF;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.Public;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Protocols.PQDIF
{
    public partial class PQSPQDIFEngine
    {
        #region // control variables
        /// <summary>
        /// Returns true only for the listed phases: the three line pairs, the UI* and U*V*G
        /// members, the calculated neutral current and the residual current. Every other phase,
        /// including A, B, C and Neutral, falls through to false.
        /// </summary>
        private bool IsCurrentPhase(PhaseMeasurementEnum phase)
        {
            switch (phase)
            {
                case PhaseMeasurementEnum.AB:
                case PhaseMeasurementEnum.BC:
                case PhaseMeasurementEnum.CA:
                case PhaseMeasurementEnum.UIN:
                case PhaseMeasurementEnum.UIG:
                case PhaseMeasurementEnum.UAVBG:
                case PhaseMeasurementEnum.UBVCG:
                case PhaseMeasurementEnum.UCVAG:
                case PhaseMeasurementEnum.NeutralCurrentCalculated:
                case PhaseMeasurementEnum.ResidualCurrent:
                case PhaseMeasurementEnum.UILEAK:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Tag-based counterpart of the phase overload. It returns true for the phase, neutral and
        /// pair currents Ia to I31 and for the four ISeq members, and false for any other tag.
        /// </summary>
        private bool IsCurrentPhase(TagConfigEnum tag)
        {
            switch (tag)
            {
                case TagConfigEnum.Ia:
                case TagConfigEnum.Ib:
                case TagConfigEnum.Ic:
                case TagConfigEnum.IN:
                case TagConfigEnum.I12:
                case TagConfigEnum.I23:
                case TagConfigEnum.I31:
                case TagConfigEnum.ISeqZero:
                case TagConfigEnum.ISeqPos:
                case TagConfigEnum.ISeqNeg:
                case TagConfigEnum.ISeqImbalance:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Resolves the series' quantity characteristic to a group string as if it were a value
        /// log, then asks CheckIfGroupIsWaveform about it. The rate produced by the conversion is
        /// not used here.
        /// </summary>
        private bool CheckIfParameterIsWaveform(PQDIFOneSeriesDefinition seriesDefinition)
        {
            string groupAsSTR = string.Empty;
            // With no quantity characteristic the group stays empty, and the method returns false
            // without calling the converter.
            if (seriesDefinition.QuantityCharacteristicID != null)
            {
                QuantityCharacteristicsTag quantityCharacteristic = seriesDefinition.QuantityCharacteristicID.Value;
                int rate;
                groupAsSTR = this.ConvertQuantityCharacteristicsTagToGroup(quantityCharacteristic, QuantityTypeTag.ID_QT_VALUELOG
                              , string.Empty, null, null, out rate);
            }
            if (!string.IsNullOrEmpty(groupAsSTR))
            {
                // True when the group is "INSTANTANEOUS", which CheckIfGroupIsWaveform maps to
                // Waveform, or when the group string already equals Group.Waveform.ToString().
                return this.CheckIfGroupIsWaveform(groupAsSTR) == Group.Waveform.ToString();
            }
            return false;
        }

        /// <summary>
        /// Creates a custom parameter for a series that has no standard mapping. The result is
        /// handed back through measurementParam and is also appended to recordInfo.Parameters, so
        /// both hold the same object.
        /// </summary>
        private void BuildCustomParameter(PQDIFOneSeriesDefinition seriesDefinition, SyncInterval sync, string groupAsSTR,
            QuantityEnum quantity, CalculationBase calcBase, AvgCalculationType avgCalcType, 
            ref MeasurementParameterBase measurementParam, ref PQDifRecordInfo recordInfo)
        {
            // The data type is always REAL4 here, whatever physical type the series declares.
            FENROBEXType FENROBEXType = FENROBEXType.REAL4; // default             
            UnitBase unit = null;
            UnitsEnum unitEnum;
            // A unit with a known mapping becomes a StandartUnits. Otherwise the PQDIF unit's enum
            // name is stored as a CustomUnit, or an empty name when the series has no units.
            if (TryConvertPQDIFUnitToPQZUnit(seriesDefinition.QuantityUnits, out unitEnum))
            {
                unit = new StandartUnits(unitEnum);
            }
            else
            {
                string strUnit = string.Empty;
                if (seriesDefinition.QuantityUnits != null)
                {
                    strUnit = seriesDefinition.QuantityUnits.Value.ToString();
                }
                unit = new CustomUnit(strUnit);
            }

            string strThresholdOrFormula = string.Empty;
            // The threshold or formula text is always empty for parameters built here.
            MeasurmentsParameterDetails measurementsParameterDetails = new MeasurmentsParameterDetails(unit, strThresholdOrFormula);
            // change the parameter group as a string and change spaces to "." instead of space or "_"
            groupAsSTR = groupAsSTR.ToUpper();
            groupAsSTR = groupAsSTR.Replace('_', '.');
            // Example, traced through the replacements: "flicker_pst (1-min)" becomes
            // "FLICKER.PST.(1-MIN)", then "FLICKER.PST..1-MIN" after '(' and ')', then
            // "FLICKER.PST.1-MIN" after the dot collapse, then "FLICKER.PST.1.MinusMIN".
            groupAsSTR = groupAsSTR.Replace('/', '.');
            groupAsSTR = groupAsSTR.Replace(':', '.');
            groupAsSTR = groupAsSTR.Replace(' ', '.');
            groupAsSTR = groupAsSTR.Replace(" ", ".");
            groupAsSTR = groupAsSTR.Replace("#", ".");
            groupAsSTR = groupAsSTR.Replace('(', '.');
            groupAsSTR = groupAsSTR.Replace(")", "");
            // String.Replace works left to right on non-overlapping matches, so each ".." pair
            // becomes one dot in a single pass.
            groupAsSTR = groupAsSTR.Replace("..", ".");
            groupAsSTR = groupAsSTR.Replace(',', '.');
            groupAsSTR = groupAsSTR.Replace("+", ".Plus");
            groupAsSTR = groupAsSTR.Replace("-", ".Minus");
            // The two null arguments are passed through unchanged, and the normalised group string
            // serves as the parameter's name.
            measurementParam = new CustomMeasurementParameter(groupAsSTR, FENROBEXType, sync, calcBase, quantity, avgCalcType, null, null, measurementsParameterDetails);
            recordInfo.Parameters.Add(measurementParam);
        }
        // build the SYNC interval according to the Time Stamps in the file. 
        private void BuildSyncIntervalFromTimes(List<double> timeStampsInSeconds, bool isContainWaveform, out SyncInterval sync, out double delta)
        {
            // At least two stamps are needed to form a difference. With fewer, no interval is set
            // and delta is zero.
            if (timeStampsInSeconds == null || timeStampsInSeconds.Count < 2)
            {
                delta = 0;
                sync = new SyncInterval(IntervalSynchronized.INTERVAL_NOT_SET);
                return;
            }
            double newDelta = 0;
            double thresholdSize = 0;
            // Seeds the period from the first gap. Repeated stamps are tracked separately in
            // bIsNotSync.
            newDelta = timeStampsInSeconds[1] - timeStampsInSeconds[0];
            double prevStmp = timeStampsInSeconds[1];
            double ms;
            // Equal first stamps give a zero seed. The later modulo by zero then yields NaN for
            // doubles, but this flag already forces INTERVAL_NOT_SET.
            bool bIsNotSync = timeStampsInSeconds[1] == timeStampsInSeconds[0];
            for (int i = 2; i < timeStampsInSeconds.Count; i++)
            {
                double currStmp = timeStampsInSeconds[i];
                // This is the deviation of the current gap from the running period. Only its
                // remainder modulo the period adjusts the period, so a gap that is an exact
                // multiple leaves it unchanged.
                ms = currStmp - prevStmp - newDelta;
                ms %= newDelta;
                // Example: stamps 0, 1, 3 give a seed of 1, then ms = 3-1-1 = 1 and 1 % 1 = 0, so
                // the period stays 1. Stamps 0, 1, 2, 3.5 end with ms = 0.5 and a period of 1.5.
                newDelta += ms;
                prevStmp = currStmp;
                // Any two consecutive equal stamps anywhere in the list mark the data as not
                // synchronised.
                if (timeStampsInSeconds[i] == timeStampsInSeconds[i - 1])
                    bIsNotSync = true;

            }

            // The tolerance that BuildSyncIntervalFromDelta receives is proportional to the
            // estimated period.
            thresholdSize = newDelta * THRESHOLD_SIZE;
            // The estimated period is returned even when the interval is then reported as not set.
            delta = newDelta;
            if (bIsNotSync)
            {
                sync = new SyncInterval(IntervalSynchronized.INTERVAL_NOT_SET);
                return;
            }
            // Only strictly changing stamps reach the delta-based classification, which also takes
            // the waveform flag into account.
            sync = BuildSyncIntervalFromDelta(newDelta, thresholdSize, isContainWaveform);
        }
        #endregion

        // check the unit type of the parameter
        private bool TryConvertPQZUnitToPQDIFUnit(UnitsEnum pqzUnitsType, out FENROBEX.PQDif.Common.ID.QuantityUnitsID pqdifUnitsTypeInput)
        {
            // Maps program units to PQDIF unit IDs. The mapping is many-to-one: Number and Point
            // both give ID_QU_NONE with a true result, RadiansPerSecond and STD_RADPERSEC share
            // ID_QU_RADPERSEC, and Meter and STD_METERS share ID_QU_METERS.
            switch (pqzUnitsType)
            {
                case UnitsEnum.STD_TIMESTAMP:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_TIMESTAMP;
                    break;
                case UnitsEnum.STD_SECONDS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_SECONDS;
                    break;
                case UnitsEnum.STD_CYCLES:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_CYCLES;
                    break;
                case UnitsEnum.STD_VOLT:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_VOLTS;
                    break;
                case UnitsEnum.STD_AMP:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_AMPS;
                    break;
                case UnitsEnum.STD_VA:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_VA;
                    break;
                case UnitsEnum.Var:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_VARS;
                    break;
                case UnitsEnum.Watt:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_WATTS;
                    break;
                case UnitsEnum.Number:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_NONE;
                    break;
                case UnitsEnum.STD_OHMS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_OHMS;
                    break;
                case UnitsEnum.Point:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_NONE;
                    break;
                case UnitsEnum.STD_VOLTSPERAMP:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_VOLTSPERAMP;
                    break;
                case UnitsEnum.STD_JOULES:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_JOULES;
                    break;
                case UnitsEnum.STD_HERTZ:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_HERTZ;
                    break;
                case UnitsEnum.STD_CELCIUS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_CELCIUS;
                    break;
                case UnitsEnum.STD_DEGREES:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_DEGREES;
                    break;
                case UnitsEnum.STD_RADPERSEC:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_RADPERSEC;
                    break;
                case UnitsEnum.STD_DB:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_DB;
                    break;
                case UnitsEnum.STD_PERCENT:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_PERCENT;
                    break;
                case UnitsEnum.STD_PERUNIT:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_PERUNIT;
                    break;
                case UnitsEnum.STD_SAMPLES:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_SAMPLES;
                    break;
                case UnitsEnum.STD_VAHOURS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_VAHOURS;
                    break;
                case UnitsEnum.STD_VARHOURS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_VARHOURS;
                    break;
                case UnitsEnum.STD_WATTHOURS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_WATTHOURS;
                    break;
                case UnitsEnum.STD_MPS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_MPS;
                    break;
                case UnitsEnum.STD_MPH:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_MPH;
                    break;
                case UnitsEnum.STD_BARS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_BARS;
                    break;
                case UnitsEnum.STD_PASCALS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_PASCALS;
                    break;
                case UnitsEnum.STD_NEWTONS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_NEWTONS;
                    break;
                case UnitsEnum.STD_NEWTONMETERS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_NEWTONMETERS;
                    break;
                case UnitsEnum.STD_RPM:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_RPM;
                    break;
                case UnitsEnum.RadiansPerSecond:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_RADPERSEC;
                    break;
                case UnitsEnum.STD_METERS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_METERS;
                    break;
                case UnitsEnum.STD_WEBERTURNS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_WEBERTURNS;
                    break;
                case UnitsEnum.STD_TESLAS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_TESLAS;
                    break;
                case UnitsEnum.STD_WEBERS:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_WEBERS;
                    break;
                case UnitsEnum.STD_VOLTSPERVOLT:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_VOLTSPERVOLT;
                    break;
                case UnitsEnum.STD_AMPSPERAMP:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_AMPSPERAMP;
                    break;
                case UnitsEnum.STD_AMPSPERVOLT:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_AMPSPERVOLT;
                    break;
                case UnitsEnum.Meter:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_METERS;
                    break;
                case UnitsEnum.MonthDay:
                // MonthDay, STD_UNKNOWN and every unlisted unit also yield ID_QU_NONE but return
                // false. Callers must therefore use the return value, not the ID, to tell a real
                // "none" unit from a failed mapping.
                case UnitsEnum.STD_UNKNOWN:
                default:
                    pqdifUnitsTypeInput = FENROBEX.PQDif.Common.ID.QuantityUnitsID.ID_QU_NONE;
                    return false;
            }
            return true;
        }
        // check if the group is waveform or Instantaneous
        private string CheckIfGroupIsWaveform(string paramGroup)
        {
            // The comparison is exact and case-sensitive, so "Instantaneous" in another casing is
            // returned unchanged and is not treated as a waveform.
            if (paramGroup.Equals("INSTANTANEOUS"))
            {
                return Group.Waveform.ToString();
            }
            return paramGroup;
        }
        // convert the PQDIF Physical Data Type to PQZ data type
        private FENROBEXType ConvertSeriesValueTypeToFENROBEXType(PhysicalDataType physicalDataType)
        {
            // Collapses PQDIF storage types to the program's types. All boolean widths map to BOOL
            // and both char widths to FMAT_TYPE_CHAR. Complex, PQDIF timestamp, GUID, NONE and any
            // unlisted value map to UNKNOWN.
            switch (physicalDataType)
            {
                case PhysicalDataType.ID_PHYS_TYPE_BOOLEAN1:
                case PhysicalDataType.ID_PHYS_TYPE_BOOLEAN2:
                case PhysicalDataType.ID_PHYS_TYPE_BOOLEAN4:
                    return FENROBEXType.BOOL;
                case PhysicalDataType.ID_PHYS_TYPE_CHAR1:
                case PhysicalDataType.ID_PHYS_TYPE_CHAR2:
                    return FENROBEXType.FMAT_TYPE_CHAR;
                case PhysicalDataType.ID_PHYS_TYPE_INTEGER1:
                    return FENROBEXType.INT1;
                case PhysicalDataType.ID_PHYS_TYPE_INTEGER2:
                    return FENROBEXType.INT2;
                case PhysicalDataType.ID_PHYS_TYPE_INTEGER4:
                    return FENROBEXType.INT4;
                case PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER1:
                    return FENROBEXType.UINT1;
                case PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER2:
                    return FENROBEXType.UINT2;
                case PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4:
                    return FENROBEXType.UINT4;
                case PhysicalDataType.ID_PHYS_TYPE_REAL4:
                    return FENROBEXType.REAL4;
                case PhysicalDataType.ID_PHYS_TYPE_REAL8:
                    return FENROBEXType.REAL8;
                case PhysicalDataType.ID_PHYS_TYPE_COMPLEX8:
                case PhysicalDataType.ID_PHYS_TYPE_COMPLEX16:
                case PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF:
                case PhysicalDataType.ID_PHYS_TYPE_GUID:
                case PhysicalDataType.NONE:
                default:
                    return FENROBEXType.UNKNOWN;
            }
        }

        /// <summary>
        /// Source and network numbers are zero on every path, so only the feeder number varies. The
        /// group decides first, and the phase is consulted only for groups that fall through.
        /// </summary>
        private void SetSrcNetFeederNumbersAccordingToParamType(PhaseMeasurementEnum FENROBEXPhase, Group group
                                                                , out uint srcNumber, out uint netNumber, out uint feederNumber)
        {
            // Outputs are zeroed up front so that every path, including the early returns, leaves
            // them assigned.
            srcNumber = 0;
            netNumber = 0;
            feederNumber = 0;
            switch (group)
            {
                case Group.PeakCurrents:
                case Group.PeakVoltages:
                    srcNumber = 0;
                    netNumber = 0;
                    feederNumber = 1;
                    return;
                // Channel, limit, extreme, curve, EMI and harmonic groups are pinned to feeder 1
                // whatever the phase.
                case Group.ChannelMin:
                case Group.ChannelMax:
                case Group.ChannelMinMax:
                case Group.ChannelAverage:
                case Group.LimitMax:
                case Group.LimitMin:
                case Group.LimitAverage:
                case Group.NominalValues:
                case Group.Extremes:
                case Group.ExtremesMin:
                case Group.ExtremesMax:
                case Group.CbemaCurveData:
                case Group.CbemaCurveLimits:
                case Group.CbemaValue:
                case Group.EMI_Limit:
                case Group.EMI_LimitMin:
                case Group.EMI_LimitMax:
                case Group.ExtendedHarmonics:
                case Group.Limits:
                case Group.ThresholdRmsCurves:
                case Group.ThresholdValleyCurves:
                    srcNumber = 0;
                    netNumber = 0;
                    feederNumber = 1;
                    return;
                // Network groups and any unlisted group fall through to the phase switch. For
                // example, NetworkAverage with phase A gives feeder 1, but with
                // FundamentalFrequency it gives feeder 0.
                case Group.NetworkMin:
                case Group.NetworkMax:
                case Group.NetworkAverage:
                case Group.ValuesOverNetwork:
                case Group.ValuesOverNetworkMin:
                case Group.ValuesOverNetworkMax:
                default:
                    break;
            }
            switch (FENROBEXPhase)
            {
                case PhaseMeasurementEnum.A:
                case PhaseMeasurementEnum.B:
                case PhaseMeasurementEnum.C:
                case PhaseMeasurementEnum.Neutral:
                case PhaseMeasurementEnum.UV1N:
                case PhaseMeasurementEnum.UV2N:
                case PhaseMeasurementEnum.UV3N:
                case PhaseMeasurementEnum.SeqNeg:
                case PhaseMeasurementEnum.SeqZero:
                case PhaseMeasurementEnum.Unbalance:
                case PhaseMeasurementEnum.Other:
                    srcNumber = 0;
                    netNumber = 0;
                    feederNumber = 1;
                    break;
                case PhaseMeasurementEnum.AB:
                case PhaseMeasurementEnum.BC:
                case PhaseMeasurementEnum.CA:
                case PhaseMeasurementEnum.UIN:
                case PhaseMeasurementEnum.UIG:
                case PhaseMeasurementEnum.UAVBG:
                case PhaseMeasurementEnum.UBVCG:
                case PhaseMeasurementEnum.UCVAG:
                case PhaseMeasurementEnum.NeutralCurrentCalculated:
                case PhaseMeasurementEnum.ResidualCurrent:
                case PhaseMeasurementEnum.DcOffset:
                case PhaseMeasurementEnum.FirstPeak:
                case PhaseMeasurementEnum.SecondPeak:
                case PhaseMeasurementEnum.ThirdPeak:
                case PhaseMeasurementEnum.FourthPeak:
                case PhaseMeasurementEnum.FifthPeak:
                case PhaseMeasurementEnum.SixthPeak:
                case PhaseMeasurementEnum.NotchEnergy:
                case PhaseMeasurementEnum.PollutionLevel:
                case PhaseMeasurementEnum.ToleranceMode:
                        srcNumber = 0;
                        netNumber = 0;
                        feederNumber = 1;
                        break;
                case PhaseMeasurementEnum.EmiLevelLq:
                case PhaseMeasurementEnum.EmiSetPointLp:
                // EMI level and set-point phases, and every phase not listed above, such as
                // FundamentalFrequency, get feeder 0.
                default:
                        srcNumber = 0;
                        netNumber = 0;
                        feederNumber = 0;
                        break;
            }
        }

        /// <summary>
        /// Maps a phase to a channel number, or returns null when the phase has none, for example
        /// DcOffset or the peak phases. Phase letters and their UV*N counterparts share channels 1
        /// to 3. The four neutral-type currents all share channel 8.
        /// </summary>
        private uint? CheckIfNetworkParameterWillChangeToChannelParameter(PhaseMeasurementEnum phase)
        {
            switch (phase)
            {
                case PhaseMeasurementEnum.A:
                case PhaseMeasurementEnum.UV1N:
                    return 1;
                case PhaseMeasurementEnum.B:
                case PhaseMeasurementEnum.UV2N:
                    return 2;
                case PhaseMeasurementEnum.C:
                case PhaseMeasurementEnum.UV3N:
                    return 3;
                case PhaseMeasurementEnum.Neutral:
                    return 4;
                case PhaseMeasurementEnum.AB:
                    return 5;
                case PhaseMeasurementEnum.BC:
                    return 6;
                case PhaseMeasurementEnum.CA:
                    return 7;
                case PhaseMeasurementEnum.UIN:
                case PhaseMeasurementEnum.UIG:
                case PhaseMeasurementEnum.NeutralCurrentCalculated:
                case PhaseMeasurementEnum.ResidualCurrent:
                    return 8;
                case PhaseMeasurementEnum.FundamentalFrequency:
                    // Frequency uses the FREQUENCY_CHANNEL constant instead of a literal number,
                    // unlike every other case here.
                    return FREQUENCY_CHANNEL;
                case PhaseMeasurementEnum.SeqNeg:
                    return 12;
                case PhaseMeasurementEnum.SeqZero:
                    return 13;
                case PhaseMeasurementEnum.Unbalance:
                    return 14;
                // The three U*V*G phases take consecutive channels 15, 16 and 17, after the
                // sequence and unbalance channels 12 to 14.
                case PhaseMeasurementEnum.UAVBG:
                    return 15;
                case PhaseMeasurementEnum.UBVCG:
                    return 16;
                case PhaseMeasurementEnum.UCVAG:
                    return 17;
                default:
                    return null;
            }
        }
    }
}

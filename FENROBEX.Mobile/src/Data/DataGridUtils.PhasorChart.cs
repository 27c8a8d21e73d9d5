/*
 * Reads one snapshot of phasor measurements, scales or normalizes the magnitudes and angles, and
 * redraws each chart series with them. RefreshPhasorChart drives the work. It may append a
 * reference voltage parameter before the instant-data request and removes it again afterwards. It
 * then builds a flat list of magnitude and angle values, uses GetMaxCurAndVolt to track the
 * largest value in each of two phase groups, and calls NormalizeByBiggestVal when percentages are
 * requested. The chart collections and the axis title are updated inside a main-thread callback.
 * The values, legend names, unit prefix and value range are returned to the caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Mobile.Core;
using FENROBEX.Mobile.Data.DataGrid.Enums;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.Mobile.Fragments.Component.RealTimeFragments;

namespace FENROBEX.Mobile.Data
{
    public partial class DataGridUtils
    {


        /// <summary>
        /// Returns the status, legend names, the flat value list (magnitudes at even indexes,
        /// angles at odd ones), the unit prefix, and the minimum and maximum values. msrPrmList is
        /// changed during the call and restored before it returns. In separated modes it must
        /// alternate magnitude and angle parameters. dataSourceList needs one series for each
        /// magnitude and angle pair.
        /// </summary>
        public static async Task<Tuple<PQZStatus, List<string>, List<float>, string, float, float>> RefreshPhasorChart(Guid compGuid, MyChart chart, uint feederID, TopologyEnum topology, List<MeasurementParameterBase> msrPrmList, List<ObservableCollection<PhasorPoint>> dataSourceList, PhasorPrmsEnum phasorSupportedPrmsEnum, bool isAngleInDegree, Dictionary<PhaseMeasurementEnum, float> phaseToNominalMap,bool isNormalize, bool isTemporarilyAddVoltFirstPhaseMsrPrm, bool isOnlyRefresh, int totalMinDataVal, SecondarySelectionType msrPrmType)
        {
            // Sentinels that show whether any non-NaN magnitude was seen. Later steps compare
            // against them to tell when no data arrived.
            float maxDataValue = float.MinValue;
            float minDataValue = float.MaxValue;
            string valuePowerPrefixForChart = "";
            List<string> msrPrmNameForChartLegendList = new List<string>();  
            double multiplyDataBy;
            float maxAngle = float.MinValue;
            float minAngle = float.MaxValue;
            // Angle of the reference voltage, used as the zero angle when a reference parameter is
            // added for this read only; it stays NaN if that read fails.
            float refPhaseVal = float.NaN;
            MeasurementParameterBase refMsrPrm = null;

            // Adds a voltage reference parameter so that angles can be made relative to it even
            // when the caller did not request it.
            if(isTemporarilyAddVoltFirstPhaseMsrPrm)
            {
                Group groupId = Group.INSTANTANEOUSAVGRMS;
                SyncInterval intervalId = new SyncInterval(IntervalSynchronized.ISN);
                CalculationBase calcBaseId = CalculationBase.HUNDRED;
                PhaseMeasurementEnum phase = PhaseMeasurementEnum.A;
                // Topologies not listed here keep phase A, the initial value.
                switch (topology)
                {
                    case TopologyEnum.TWO_PHASE_SINGLE_VOLTAGE:
                    case TopologyEnum.ZIG_ZAG:
                    case TopologyEnum.SINGLE_PHASE_WITH_NEUTRAL:
                        phase = PhaseMeasurementEnum.A;
                        break;

                    case TopologyEnum.SINGLE_LINE:
                    case TopologyEnum.SINGLE_LINE_DELTA:
                        phase = PhaseMeasurementEnum.LINE_1N;
                        break;
                }

                refMsrPrm = new NetworkFeederMeasurementParameter(0, 0, feederID, phase, groupId, intervalId, calcBaseId, QuantityEnum.Voltage, MeasurementParameterFactory.InitAvgCalculationTypeAccordingToGroup(groupId), 1);
                // The extra parameter is added last, so the RemoveAt after the request takes away
                // exactly this entry.
                msrPrmList.Add(refMsrPrm);
            }

            List<float> phasorMsrPrmList = new List<float>();
            // Item1 holds the values keyed by parameter and Item2 holds the status; both are used
            // below.
            Tuple<MeasurementParameterAndValueContainer, PQZStatus> res = await FENROBEXApplication.Instance.GetInstantData(compGuid, msrPrmList, GatewayConnectionTypeEnum.Binary);

            if (isTemporarilyAddVoltFirstPhaseMsrPrm)
            {
                // Restores the caller's list right after the request, so the loops below and the
                // legend labels see only the caller's parameters.
                msrPrmList.RemoveAt(msrPrmList.Count - 1);
            }

            if (res.Item2 == PQZStatus.G4_MEAS_NO_ERROR)
            {
                MeasurementParameterAndValueContainer container = res.Item1;
                if (container != null)
                {
                    if (container.GetAllMeasurementsParameter().Count() > 0)
                    {
                        MeasurementParameterAndValue msrPrmAndValue;
                        if (isTemporarilyAddVoltFirstPhaseMsrPrm)
                        {
                            float _maxAngle = float.MinValue;
                            float _minAngle = float.MaxValue;
                            // The reference result is converted using throwaway max and min angle
                            // locals, so the reference angle does not widen the angle spread used
                            // later for rounding the axis minimum.
                            container.TryGetValue(refMsrPrm, out msrPrmAndValue);
                            FENROBEXValue<float> fenrobexVal = msrPrmAndValue?.MeasurementValue as FENROBEXValue<float>;
                            if (fenrobexVal != null && !float.IsNaN(fenrobexVal.Value))
                            {
                                refPhaseVal = GetAngleInCorrectFormat(fenrobexVal.Value, isAngleInDegree, ref _maxAngle, ref _minAngle);
                            }
                        }
                        // Running maximum of each of the two phase groups. They are filled only
                        // when normalizing and are then passed to NormalizeByBiggestVal.
                        float maxCurAmp = float.MinValue;
                        float maxVoltAmp = float.MinValue;

                        // Together mode: each parameter returns a two-item container with the
                        // magnitude at [0] and the angle at [1], and both are appended, so the
                        // output has two entries per parameter.
                        if (phasorSupportedPrmsEnum == PhasorPrmsEnum.PhasorTogether)
                        {
                            for (int i = 0; i < msrPrmList.Count; i++)
                            {
                                if (container.TryGetValue(msrPrmList[i], out msrPrmAndValue))
                                {
                                    if (msrPrmAndValue != null)
                                    {



                                        FENROBEXValue<ListValuesContainer<float>> fenrobexVal = msrPrmAndValue.MeasurementValue as FENROBEXValue<ListValuesContainer<float>>;
                                        if (fenrobexVal != null)
                                        {
                                            ListValuesContainer<float> container1 = fenrobexVal.Value;
                                            float val = container1[0];
                                            float angle = container1[1];
                                            angle = GetAngleInCorrectFormat(angle, isAngleInDegree, ref maxAngle, ref minAngle);
                                            NetworkFeederMeasurementParameter prm = (NetworkFeederMeasurementParameter)msrPrmAndValue.MeasurementParameter;

                                            // The gateway factor for the phase scales the raw
                                            // magnitude. NaN stays NaN, and because any comparison
                                            // with NaN is false, a NaN never replaces a running
                                            // maximum.
                                            var multFactor = FENROBEXApplication.Instance.GeneralConnectionGateway.GetMultFactor(prm.Phase);
                                            val = val * multFactor;


                                            if (isNormalize)
                                            {
                                                GetMaxCurAndVolt(prm.Phase, val, ref maxCurAmp, ref maxVoltAmp);
                                            }

                                            



                                            // Magnitude and angle are always appended as a pair.
                                            // The else branches below append two NaNs, so the
                                            // index arithmetic i/2 and i+1 stays aligned even for
                                            // missing readings.
                                            phasorMsrPrmList.Add(val);
                                            phasorMsrPrmList.Add(angle);

                                            if (!float.IsNaN(val))
                                            {
                                                maxDataValue = maxDataValue > val ? maxDataValue : val;
                                                minDataValue = minDataValue < val ? minDataValue : val;
                                            }



                                        }
                                        else
                                        {
                                            phasorMsrPrmList.Add(float.NaN);
                                            phasorMsrPrmList.Add(float.NaN);
                                        }
                                    }
                                    else
                                    {
                                        phasorMsrPrmList.Add(float.NaN);
                                        phasorMsrPrmList.Add(float.NaN);
                                    }
                                }
                                else
                                {
                                    phasorMsrPrmList.Add(float.NaN);
                                    phasorMsrPrmList.Add(float.NaN);
                                }
                            }

                        }
                        else
                        {

                            // Angle that is subtracted from every other angle. Without an added
                            // reference it is set from the first angle parameter (index 1); with
                            // one it is the reference read above.
                            float fixAng = 0;
                            if (isTemporarilyAddVoltFirstPhaseMsrPrm) 
                            { 
                                fixAng = refPhaseVal; 
                            }
                            for (int i = 0; i < msrPrmList.Count; i++)
                            {
                                if (container.TryGetValue(msrPrmList[i], out msrPrmAndValue))
                                {
                                    if (msrPrmAndValue != null)
                                    {
                                        FENROBEXValue<float> fenrobexVal = msrPrmAndValue.MeasurementValue as FENROBEXValue<float>;
                                        if (fenrobexVal != null)
                                        {
                                            float value = fenrobexVal.Value;
                                            // Separated modes pair the parameters by position:
                                            // even indexes are magnitudes and odd indexes are
                                            // their angles.
                                            if (i % 2 == 0)
                                            {
                                                if (!float.IsNaN(value))
                                                {
                                                    NetworkFeederMeasurementParameter prm = (NetworkFeederMeasurementParameter)msrPrmAndValue.MeasurementParameter;

                                                    var multFactor = FENROBEXApplication.Instance.GeneralConnectionGateway.GetMultFactor(prm.Phase);
                                                    value = value * multFactor;

                                                    if (isNormalize)
                                                    {
                                                        GetMaxCurAndVolt(prm.Phase, value, ref maxCurAmp, ref maxVoltAmp);
                                                    }

                                                    maxDataValue = maxDataValue > value ? maxDataValue : value;
                                                    minDataValue = minDataValue < value ? minDataValue : value;
                                                }

                                            }

                                            else
                                            {
                                                // PhasorSeperated keeps absolute angles. The other
                                                // separated mode rotates every angle so that the
                                                // reference sits at zero.
                                                if (phasorSupportedPrmsEnum == PhasorPrmsEnum.PhasorSeperated)
                                                {
                                                    value = GetAngleInCorrectFormat(value, isAngleInDegree, ref maxAngle, ref minAngle);
                                                }
                                                else
                                                {
                                                    // With no added reference, the first angle becomes
                                                    // the reference and is drawn at 0 itself.
                                                    if (i == 1 && !isTemporarilyAddVoltFirstPhaseMsrPrm)
                                                    {
                                                        value = GetAngleInCorrectFormat(value, isAngleInDegree, ref maxAngle, ref minAngle);
                                                        fixAng = value;
                                                        value = 0;
                                                    }
                                                    else
                                                    {

                                                        // The result is wrapped into the 0 to 360 range. For
                                                        // example, an angle of 30 with a reference of 120
                                                        // gives -90, which becomes 270.
                                                        value = GetAngleInCorrectFormat(value, isAngleInDegree, ref maxAngle, ref minAngle);
                                                        value = value - fixAng;
                                                        if (value < 0)
                                                        {
                                                            value = value + 360;
                                                        }
                                                    }

                                                }

                                            }

                                            // One value is appended per parameter, so in separated
                                            // modes the list length equals msrPrmList.Count.
                                            // NormalizeByBiggestVal relies on this.
                                            phasorMsrPrmList.Add(value);

                                        }
                                        else
                                        {
                                            phasorMsrPrmList.Add(float.NaN);
                                        }
                                    }
                                    else
                                    {
                                        phasorMsrPrmList.Add(float.NaN);
                                    }
                                }
                                else
                                {
                                    phasorMsrPrmList.Add(float.NaN);
                                }
                            }
                        }


                        // This stays 1 when normalizing, so percentages are drawn unscaled.
                        multiplyDataBy = 1;


                        if (!isNormalize)
                        {
                            // Only the range bounds are scaled here. The stored values keep their
                            // raw size and are multiplied later in the main-thread loop, so the
                            // returned list holds unscaled values.
                            if (maxDataValue != float.MinValue)
                            {
                                // The power and prefix come from the largest magnitude, and the
                                // unit text comes from the first parameter. The label therefore
                                // assumes that all parameters share that unit.
                                int valuePower = NumericFormatUtils.GetValuePower(maxDataValue);
                                valuePowerPrefixForChart = NumericFormatUtils.GetPrefixKey(maxDataValue);
                                string unit = MsrPrmTranslator.GetMsrPrmUnits(msrPrmList[0]);
                                valuePowerPrefixForChart = valuePowerPrefixForChart + unit;


                                multiplyDataBy = FENROBEXApplication.GetMultiplyFactor("", valuePower, "%");
                                maxDataValue = maxDataValue * (float)multiplyDataBy;
                                minDataValue = minDataValue * (float)multiplyDataBy;
                            }
                            else
                            {
                                // No magnitude was read, so the label is just the unit and the
                                // range starts at 0.
                                string unit = MsrPrmTranslator.GetMsrPrmUnits(msrPrmList[0]);
                                valuePowerPrefixForChart = unit;
                                minDataValue = 0;
                            }
                        }
                        else
                        {
                            // Rewrites the magnitudes in the list in place as percentages of their
                            // group maximum. Angles are left unchanged.
                            NormalizeByBiggestVal(msrPrmList, phasorMsrPrmList, maxCurAmp, maxVoltAmp);
                            valuePowerPrefixForChart = "%";

                            if (maxDataValue == float.MinValue)
                            {
                                minDataValue = 0;
                            }

                            

                        }



                        // Still at the sentinel means no magnitude was recorded at all.
                        if (minDataValue == float.MaxValue)
                        {
                            minDataValue = 0;
                        }
                        else
                        {
                            // A caller-supplied minimum that is non-negative and lower than the
                            // current one is used as is, which keeps the axis from rising between
                            // refreshes.
                            if (totalMinDataVal < minDataValue && totalMinDataVal >= 0)
                            {
                                minDataValue = totalMinDataVal;
                            }
                            else
                            {
                                // Otherwise the minimum is rounded down by integer truncation,
                                // using a step that depends on the angle spread. For example, a
                                // minimum of 237.4 with a spread of 120 gives (237 / 50) * 50 =
                                // 200. A spread of 30 gives 230. A spread above 200 gives 0.
                                float diff = maxAngle - minAngle;
                                if (diff > 200)
                                {
                                    totalMinDataVal = 0;
                                }
                                else if (diff > 70)
                                {
                                    totalMinDataVal = (int)minDataValue;
                                    totalMinDataVal = (totalMinDataVal / 50) * 50;
                                }
                                else
                                {
                                    totalMinDataVal = (int)minDataValue;
                                    totalMinDataVal = (totalMinDataVal / 10) * 10;
                                }

                                // Negative results are truncated toward zero. Anything below -100
                                // drops to 0.
                                if (totalMinDataVal < -100)
                                {
                                    totalMinDataVal = 0;
                                }
                                minDataValue = totalMinDataVal;
                            }

                            


                        }


                        int seriesNum = 0;
                        // Chart collections and axis properties are changed only on the main
                        // thread. The value list, the factor and the minimum are captured from the
                        // code above.
                        InvokeOnMainThread.InvokedOnMainThread(() =>
                        {
                            // The list is walked in magnitude and angle pairs. A NaN magnitude is
                            // drawn as 0, while a NaN angle is passed through unchanged.
                            for (int i = 0; i < phasorMsrPrmList.Count; i += 2)
                            {
                                float angle = phasorMsrPrmList[i + 1];
                                float val = 0;
                                if (!float.IsNaN(phasorMsrPrmList[i]))
                                {
                                    val = phasorMsrPrmList[i];
                                    val = val * (float)multiplyDataBy;
                                }

                                if (!isOnlyRefresh)
                                {
                                    //get phase name
                                    if (phasorSupportedPrmsEnum == PhasorPrmsEnum.PhasorTogether)
                                    {
                                        string phase = MsrPrmTranslator.GetMsrPrmPhaseForGraphLegend(msrPrmList[i / 2]);
                                        msrPrmNameForChartLegendList.Add(phase);
                                    }
                                    else
                                    {
                                        string phase = MsrPrmTranslator.GetMsrPrmPhaseForGraphLegend(msrPrmList[i]);
                                        msrPrmNameForChartLegendList.Add(phase);
                                    }
                                }

                                //Update Current Chart data

                                ObservableCollection<PhasorPoint> data = dataSourceList[seriesNum];
                                // Each series holds exactly two points: the phasor tip, and a
                                // point at angle 360 with the axis minimum.
                                data.Clear();
                                float s2 = angle;
                                data.Add(new PhasorPoint(s2, val));
                                data.Add(new PhasorPoint(360, minDataValue));


                                seriesNum++;
                            }
                            // The axis title is changed only on a refresh and only when the new
                            // prefix differs. Combined voltage and current selections get an empty
                            // title, because their magnitudes use different units.
                            if (isOnlyRefresh && chart.Chart.SecondaryAxis != null && !chart.Chart.SecondaryAxis.Title.Text.Equals(valuePowerPrefixForChart))
                            {
                                if (msrPrmType != SecondarySelectionType.PhasorVoltageAndCurrents && msrPrmType != SecondarySelectionType.PhasorNormalizeVoltageAndCurrents)
                                {
                                    chart.Chart.SecondaryAxis.Title.Text = SharedString.ToString(valuePowerPrefixForChart);

                                }
                                else
                                {
                                    chart.Chart.SecondaryAxis.Title.Text = SharedString.ToString("");
                                }
                            }

                        });

                        // Success path. It returns the scaled minimum and maximum, while the value
                        // list holds unscaled or normalized magnitudes.
                        return new Tuple<PQZStatus, List<string>, List<float>, string, float, float>(res.Item2, msrPrmNameForChartLegendList, phasorMsrPrmList, valuePowerPrefixForChart, minDataValue, maxDataValue);
                    }
                    else
                    {
                        // No data came back, so only the legend labels are built from the
                        // parameter list.
                        BuildPhasorChartPhaseLegendLabels(msrPrmList, phasorSupportedPrmsEnum, isOnlyRefresh, msrPrmNameForChartLegendList);
                    }
                }
                else
                {
                    BuildPhasorChartPhaseLegendLabels(msrPrmList, phasorSupportedPrmsEnum, isOnlyRefresh, msrPrmNameForChartLegendList);
                }
            }
            else
            {
                BuildPhasorChartPhaseLegendLabels(msrPrmList, phasorSupportedPrmsEnum, isOnlyRefresh, msrPrmNameForChartLegendList);

            }
            // Failure path. The prefix is empty, and the minimum and maximum may still hold their
            // float.MaxValue and float.MinValue sentinels.
            return new Tuple<PQZStatus, List<string>, List<float>, string, float, float>(res.Item2, msrPrmNameForChartLegendList, phasorMsrPrmList, "", minDataValue, maxDataValue);


        }



        /// <summary>
        /// Scales each even-index magnitude to a percentage of its group's maximum. For example,
        /// 115 with a group maximum of 230 becomes 50. NaN magnitudes become 0, and phases outside
        /// both groups are left as they are.
        /// </summary>
        private static void NormalizeByBiggestVal(List<MeasurementParameterBase> msrPrmList, List<float> phasorMsrPrmList, float maxCurAmp, float maxVoltAmp)
        {


            for (int i = 0; i < phasorMsrPrmList.Count; i++)
            {
                if (i % 2 == 0)
                {
                    // Equal lengths mean separated mode, with one entry per parameter. Otherwise
                    // the list holds together-mode pairs, so index i maps to parameter i/2.
                    NetworkFeederMeasurementParameter prm = (NetworkFeederMeasurementParameter)msrPrmList[phasorMsrPrmList.Count == msrPrmList.Count ? i : i / 2];
                    switch (prm.Phase)
                    {


                        // This group uses maxVoltAmp, the same grouping GetMaxCurAndVolt uses to
                        // fill that maximum.
                        case PhaseMeasurementEnum.A:
                        case PhaseMeasurementEnum.B:
                        case PhaseMeasurementEnum.C:
                        case PhaseMeasurementEnum.N:
                        case PhaseMeasurementEnum.LINE_1N:
                        case PhaseMeasurementEnum.LINE_2N:
                        case PhaseMeasurementEnum.LINE_3N:
                            if (!float.IsNaN(phasorMsrPrmList[i]))
                            {
                                phasorMsrPrmList[i] = phasorMsrPrmList[i] * (100 / maxVoltAmp);
                            }
                            else
                            {
                                phasorMsrPrmList[i] = 0;
                            }
                            break;

                        // This group uses maxCurAmp, again matching the grouping in
                        // GetMaxCurAndVolt.
                        case PhaseMeasurementEnum.LINE_12:
                        case PhaseMeasurementEnum.LINE_23:
                        case PhaseMeasurementEnum.LINE_31:
                        case PhaseMeasurementEnum.SIGMA_N:
                        case PhaseMeasurementEnum.SIGMA_LN:
                        case PhaseMeasurementEnum.SIGMA_LL:
                        case PhaseMeasurementEnum.SIGMA_N_ONLY:
                            if (!float.IsNaN(phasorMsrPrmList[i]))
                            {
                                phasorMsrPrmList[i] = phasorMsrPrmList[i] * (100 / maxCurAmp);
                            }
                            else
                            {
                                phasorMsrPrmList[i] = 0;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the running maximum of the group that the phase belongs to. Phases in neither
        /// group change nothing, and a NaN amplitude never wins the comparison.
        /// </summary>
        private static void GetMaxCurAndVolt(PhaseMeasurementEnum phase, float amp, ref float maxCurAmp, ref float maxVoltAmp)
        {
            switch (phase)
            {


                case PhaseMeasurementEnum.A:
                case PhaseMeasurementEnum.B:
                case PhaseMeasurementEnum.C:
                case PhaseMeasurementEnum.N:
                case PhaseMeasurementEnum.LINE_1N:
                case PhaseMeasurementEnum.LINE_2N:
                case PhaseMeasurementEnum.LINE_3N:
                    maxVoltAmp = amp > maxVoltAmp ? amp : maxVoltAmp;
                    break;

                case PhaseMeasurementEnum.LINE_12:
                case PhaseMeasurementEnum.LINE_23:
                case PhaseMeasurementEnum.LINE_31:
                case PhaseMeasurementEnum.SIGMA_N:
                case PhaseMeasurementEnum.SIGMA_LN:
                case PhaseMeasurementEnum.SIGMA_LL:
                case PhaseMeasurementEnum.SIGMA_N_ONLY:
                    maxCurAmp = amp > maxCurAmp ? amp : maxCurAmp;
                    break;
            }
        }

    }
}

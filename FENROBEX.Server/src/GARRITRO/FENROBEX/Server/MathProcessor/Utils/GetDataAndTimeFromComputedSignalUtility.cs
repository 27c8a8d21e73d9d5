/*
 * Flattens computed signals into output lists of start times, end times and values for one
 * requested measurement parameter. Each method looks the parameter up in a list of dictionaries of
 * computed signals. It then reads the value according to the concrete signal type it finds:
 * binary, summary, angle or waveform cycle statistics. GetDataAndTimeList walks every dictionary
 * in order and appends, so output order follows the input list. The phasor, cycle statistics and
 * spectrum methods read only the first dictionary. Values are wrapped either as a single REAL4
 * number or as a two-element VREAL8 list.
 */
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.ComputedSignals;

namespace FENROBEX.Server.MathProcessor.Utils
{

    public static class GetDataAndTimeFromComputedSignalUtility
    {
        /// <summary>
        /// Dictionaries that lack the parameter are skipped, so an empty input, or one that never
        /// holds the parameter, yields three empty lists. Any signal that is not a
        /// BinaryComputedSignal is taken to be a SummaryComputedSignal.
        /// </summary>
        public static void GetDataAndTimeList(List<Dictionary<StandardMeasurementParameter, IComputedSignal>> calculateParameters, StandardMeasurementParameter parameter, out List<long> startTimeList, out List<long> endTimeList, out List<BaseValue> dataList)
        {
            dataList = new List<BaseValue>();
            startTimeList = new List<long>();
            endTimeList = new List<long>();
            for (int i = 0; i < calculateParameters.Count; i++)
            {
                IComputedSignal computeParameter;
                if (calculateParameters[i].TryGetValue(parameter, out computeParameter) == false)
                    continue;
                if (computeParameter is BinaryComputedSignal)
                {
                    var signal = computeParameter as BinaryComputedSignal;
                    if (parameter.Group == Group.WaveformEnvelope ||
                        parameter.Group == Group.WaveformAmplitude ||
                        parameter.Group == Group.WaveformDeviationFromSpecification)
                    {
                        // Each entry of WaveformAttributeVectors is itself a sequence, and
                        // SelectMany flattens them in order. For example, vectors of 3 and 2
                        // values give 5 data entries. Times come from expanding each time stamp
                        // with GetWaveformTimeVector, so data and times line up only when each
                        // stamp yields as many pairs as its vector has values.
                        dataList.AddRange(signal.WaveformAttributeVectors.SelectMany(j => j.Select(v => new BaseDataValue<double>(v, FENROBEXType.REAL4))));
                        foreach (var ts in signal.WaveformAttributeTimeStamp)
                        {
                            long[] s;
                            long[] e;
                            ts.GetWaveformTimeVector(out s, out e);
                            startTimeList.AddRange(s);
                            endTimeList.AddRange(e);
                        }
                    }
                    else if (parameter.Group == Group.RMS)
                    {
                        // RMS values come from the flat AttributeVectors, but their times are
                        // expanded from WaveformAttributeTimeStamp through GetRMSRWTimeVector
                        // rather than read from AttributeStartTime and AttributeEndTime.
                        dataList.AddRange(signal.AttributeVectors.Select(v => new BaseDataValue<double>(v, FENROBEXType.REAL4)));
                        foreach (var ts in signal.WaveformAttributeTimeStamp)
                        {
                            long[] s;
                            long[] e;
                            ts.GetRMSRWTimeVector(out s, out e);
                            startTimeList.AddRange(s);
                            endTimeList.AddRange(e);
                        }

                    }
                    else if (parameter.Group == Group.RapidVoltageChanges_RVC || parameter.Group == Group.RapidVoltageChanges_RVCPercentile)
                    {
                        // The RVC groups and the fallback branch below do the same thing: one
                        // REAL4 value per AttributeVectors entry, with times copied straight from
                        // AttributeStartTime and AttributeEndTime.
                        dataList.AddRange(signal.AttributeVectors.Select(v => new BaseDataValue<double>(v, FENROBEXType.REAL4)));
                        startTimeList.AddRange(signal.AttributeStartTime);
                        endTimeList.AddRange(signal.AttributeEndTime);
                    }
                    else
                    {
                        dataList.AddRange(signal.AttributeVectors.Select(v => new BaseDataValue<double>(v, FENROBEXType.REAL4)));
                        startTimeList.AddRange(signal.AttributeStartTime);
                        endTimeList.AddRange(signal.AttributeEndTime);
                    }
                }
                else
                {
                    var signal = computeParameter as SummaryComputedSignal;

                    // Evaluation summaries carry vectors instead of a single value. When
                    // AttributeVectors is null, this dictionary adds nothing at all, not even
                    // times.
                    if (signal.Parameter.Quantity == QuantityEnum.Evaluation)
                    {
                        if (signal.AttributeVectors != null)
                        {
                            dataList.AddRange(signal.AttributeVectors.Select(v => new BaseDataValue<double>(v, FENROBEXType.REAL4)));
                            startTimeList.AddRange(signal.AttributeStartTime);
                            endTimeList.AddRange(signal.AttributeEndTime);
                        }
                    }
                    else
                    {
                        // Other summary signals add exactly one start time, one end time and one
                        // data entry per dictionary.
                        startTimeList.Add(signal.StartTime);
                        endTimeList.Add(signal.EndTime);
                        var value = (double) signal.Value;
                        if (parameter.Group == Group.Magnitude || parameter.Group == Group.MagnitudePercentile ||
                            parameter.Group == Group.TemporaryOvervoltages_TOV
                            || parameter.Group == Group.TemporaryOvervoltages_TOVPercentile)
                        {
                            // Magnitude and TOV groups store the pair [AmpValue, Value] as VREAL8,
                            // amplitude first. For example, amplitude 230.5 and value 0.12 give
                            // [230.5, 0.12]. Other groups store Value alone as REAL4.
                            var amplitude = (double) signal.AmpValue;
                            var dataPair = new ListValuesContainer<double>(new List<double>());
                            dataPair.Add(amplitude);
                            dataPair.Add(value);
                            dataList.Add(new BaseDataValue<ListValuesContainer<double>>(dataPair, FENROBEXType.VREAL8));

                        }
                        else
                        {
                            dataList.Add(new BaseDataValue<double>(value, FENROBEXType.REAL4));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only calculateParameters[0] is read, so an empty list throws on the index. A missing
        /// parameter returns three empty lists.
        /// </summary>
        public static void GetPhasorDataAndTimeList(List<Dictionary<StandardMeasurementParameter, IComputedSignal>> calculateParameters, StandardMeasurementParameter parameter, out List<long> startTimeList, out List<long> endTimeList, out List<BaseValue> ampAndAngleDataList)
        {

            ampAndAngleDataList = new List<BaseValue>();
            startTimeList = new List<long>();
            endTimeList = new List<long>();

            IComputedSignal computeParameter;
            if (calculateParameters[0].TryGetValue(parameter, out computeParameter) == false)
                return;
            var signal = computeParameter as AngleComputedSignal;

            // The loop bound is AngleVector.Length, so AmpVector must be at least as long. Each
            // output entry is the VREAL8 pair [AmpVector[i], AngleVector[i]].
            for (int i = 0; i < signal.AngleVector.Length; i++)
            {
                var amp = new ListValuesContainer<double>(new List<double>());
                amp.Add(signal.AmpVector[i]);
                amp.Add(signal.AngleVector[i]);
                ampAndAngleDataList.Add(new BaseDataValue<ListValuesContainer<double>>(amp, FENROBEXType.VREAL8));
            }
            startTimeList.AddRange(signal.AttributeStartTime);
            endTimeList.AddRange(signal.AttributeEndTime);


        }

        /// <summary>
        /// Only the first dictionary is consulted. When the parameter is absent, the freshly
        /// created empty lists are returned.
        /// </summary>
        public static void GetWaveCycleStatisticsData(List<Dictionary<StandardMeasurementParameter, IComputedSignal>> calculateParameters, StandardMeasurementParameter parameter, out List<long> startTimeList, out List<long> endTimeList, out List<WaveformCycleStatisticsMatrix> matrixDataAndInfoList)
        {
            startTimeList = new List<long>();
            endTimeList = new List<long>();
            matrixDataAndInfoList = new List<WaveformCycleStatisticsMatrix>();
            IComputedSignal computeParameter;

            var boolPar = calculateParameters[0].TryGetValue(parameter, out computeParameter);
            if (boolPar != true)
                return;
            var signal = computeParameter as WaveformCycleStatisticsComputedSignal;
            // The out parameters end up pointing at the signal's own lists rather than copies, so
            // a caller that changes them changes the signal's data.
            startTimeList = signal.AttributeStartTimeList;
            endTimeList = signal.AttributeEndTimeList;
            matrixDataAndInfoList = signal.MatrixDataAndInfoList;

        }

        /// <summary>
        /// The result always holds exactly one value and no times. The value comes from the first
        /// dictionary only.
        /// </summary>
        public static void GetSpectrumDataAndTimeList(List<Dictionary<StandardMeasurementParameter, IComputedSignal>> calculateParameters, StandardMeasurementParameter parameter, out List<BaseValue> dataList)
        {
            dataList = new List<BaseValue>();
            IComputedSignal computeParameter;
            if (calculateParameters[0].TryGetValue(parameter, out computeParameter))
            {
                var signal = computeParameter as BinaryComputedSignal;
                if (signal != null)
                {
                    // For binary signals the parameter's quantity picks the statistic: QMIN gives
                    // MinValue, QMAX gives MaxValue, and QAVG gives GetAvg(). Any other quantity
                    // throws NotSupportedException.
                    switch (parameter.Quantity)
                    {
                        case QuantityEnum.QMIN:
                            dataList.Add(new BaseDataValue<double>(signal.MinValue, FENROBEXType.REAL4));
                            break;
                        case QuantityEnum.QMAX:
                            dataList.Add(new BaseDataValue<double>(signal.MaxValue, FENROBEXType.REAL4));
                            break;
                        case QuantityEnum.QAVG:
                            dataList.Add(new BaseDataValue<double>(signal.GetAvg(), FENROBEXType.REAL4));
                            break;
                        default:
                            throw new System.NotSupportedException();
                    }
                }
                else
                {
                    // A non-binary signal is read as a summary, using the same magnitude/TOV
                    // pairing rule as GetDataAndTimeList: [AmpValue, Value] as VREAL8, otherwise
                    // Value as REAL4.
                    var summarySignal = computeParameter as SummaryComputedSignal;
                    var value = (double)summarySignal.Value;

                    if (parameter.Group == Group.Magnitude || parameter.Group == Group.MagnitudePercentile || parameter.Group == Group.TemporaryOvervoltages_TOV
                            || parameter.Group == Group.TemporaryOvervoltages_TOVPercentile)
                    {
                        var dataPair = new ListValuesContainer<double>(new List<double>());
                        dataPair.Add((double)summarySignal.AmpValue);
                        dataPair.Add(value);
                        dataList.Add(new BaseDataValue<ListValuesContainer<double>>(dataPair, FENROBEXType.VREAL8));
                    }
                    else
                    {
                        dataList.Add(new BaseDataValue<double>(value, FENROBEXType.REAL4));
                    }
                    
                }

            }
            else
            {
                // An absent parameter still produces one zero-valued REAL4 entry, so callers can
                // rely on a single-element list.
                dataList.Add(new BaseDataValue<double>(0, FENROBEXType.REAL4));
            }
        }
    }
}

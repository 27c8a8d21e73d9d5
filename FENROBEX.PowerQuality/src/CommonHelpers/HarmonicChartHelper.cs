/*
 * Turns compliance statistics and data records into parameter-and-value lists for harmonic charts.
 * One path groups rule summaries by their time-percent limit and emits an AT entry and a V entry
 * for each parameter. The other path reads chosen parameters from a record and reduces each to its
 * largest value that is not flagged. All methods are static and keep no state between calls.
 */
using System.Collections.Generic;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Common;

namespace FENROBEX.PowerQuality.CommonHelpers
{
    public class HarmonicChartHelper
    {
        /// <summary>
        /// Builds a map from time-percent limit to chart entries. Summaries that share a
        /// TimePercentLimit append to one list, so limits 95, 95 and 99 over three summaries give
        /// two keys, each list holding AT then V entries per parameter.
        /// </summary>
        public static Dictionary<float, List<MeasurementParameterAndValues>> GetPercentileDataForChart(List<ComplianceStatisticRuleSummary> ccmplianceStatisticRuleSummaryList)
        {
            Dictionary<float, List<MeasurementParameterAndValues>> dic = new Dictionary<float, List<MeasurementParameterAndValues>>();
            foreach (ComplianceStatisticRuleSummary complianceStatisticRuleSummary in ccmplianceStatisticRuleSummaryList)
            {
                float timePercent = complianceStatisticRuleSummary.TimePercentLimit;
                foreach (var keyVal in complianceStatisticRuleSummary.ParamToStatisticRes)
                {
                    // Quantity is set on the Clone results rather than on keyVal.Key.
                    MeasurementParameterBase paramAtClone = (MeasurementParameterBase)keyVal.Key.Clone();                    
                    paramAtClone.Quantity = QuantityEnum.AT;
                    MeasurementParameterBase paramVClone = (MeasurementParameterBase)keyVal.Key.Clone();
                    paramVClone.Quantity = QuantityEnum.V;
                    float vVal;
                    RuleLimitTypeEnum ruleLimitType;
                    // The V value is the chart maximum of the ProbMinMax kind; the rule limit type
                    // it reports is not used further.
                    vVal = keyVal.Value.GetMaxValForChart(out ruleLimitType, MinMaxTypeEnum.ProbMinMax);
                    // The AT entry always carries 0, as maxAT is not changed before it is stored.
                    float maxAT = 0;
                    List<MeasurementParameterAndValues> paramAndValues = null;
                    // The list is created only for the first summary with a given limit, and later
                    // ones reuse it.
                    if (!dic.TryGetValue(timePercent, out paramAndValues))
	                {
                        paramAndValues = new List<MeasurementParameterAndValues>();
                        dic.Add(timePercent, paramAndValues);
	                }
                    List<BaseValue> baseVals = new List<BaseValue>() { new BaseDataValue<float>(maxAT, FENROBEXType.REAL4) }; 
                    paramAndValues.Add(new MeasurementParameterAndValues(paramAtClone, baseVals));
                    baseVals = new List<BaseValue>() { new BaseDataValue<float>(vVal, FENROBEXType.REAL4) };
                    paramAndValues.Add(new MeasurementParameterAndValues(paramVClone, baseVals));
                }
            }
            return dic;
        }
        /// <summary>
        /// Keeps the order of msrPrmList but skips parameters absent from the record's
        /// MeasurementContainer, so the result can be shorter than the list; each kept parameter
        /// gets one REAL4 value, its largest non-flagged value or NaN.
        /// </summary>
        public static List<MeasurementParameterAndValues> FilterDataRecordFlaggedData(BaseDataRecord baseData, List<MeasurementParameterBase> msrPrmList)
        {
            List<MeasurementParameterAndValues> measuremnetValues = new List<MeasurementParameterAndValues>();
            for (int i = 0; i < msrPrmList.Count; i++)
            {
                MeasurementParameterAndValues measurementValue;
                if (baseData.MeasurementContainer.TryGetValue(msrPrmList[i], out measurementValue))
                {
                    float maxVal = GetNonFlaggedMax(measurementValue);
                    List<BaseValue> baseVal = new List<BaseValue>() { new BaseDataValue<float>(maxVal, FENROBEXType.REAL4) };
                    measuremnetValues.Add(new MeasurementParameterAndValues(msrPrmList[i], baseVal));
                }
            }
            return measuremnetValues;
        }
        private static float GetNonFlaggedMax(MeasurementParameterAndValues msrPrmAndValue)
        {
            // Starts at float.MinValue so any larger value replaces it; values 3, 9 (flagged) and
            // 5 give 5.
            float max = float.MinValue;
            foreach (BaseValue item in msrPrmAndValue.MeasurementValues)
            {
                BaseDataValue<float> baseVal = item as BaseDataValue<float>;
                if (baseVal.Status != DataValueStatus.Flagged && max < baseVal.Value)
                {
                    max = baseVal.Value;
                }
            }
            // Still float.MinValue means nothing unflagged beat the start, as with an empty or
            // fully flagged list, and NaN is returned instead.
            if (max == float.MinValue)
            {
                max = float.NaN;
            }
            return max;
        }
    }
}

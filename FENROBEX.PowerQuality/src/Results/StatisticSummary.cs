using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;
using System;
using System.Collections.Generic;

namespace FENROBEX.PowerQuality.Results
{
    /// <summary>
    /// Shared base for statistic rule results. It converts measured or probability values to the
    /// units the rule limit is presented in.
    /// </summary>
    public abstract class StatisticSummary : ISummary
    {
        public ComplianceResultEnum Result { get; private set; }
        public String ResultTag { get; set; }

        public float DataAvailablePercent { get; private set; }
        public float NonFlagedDataAvailablePercent { get; private set; }

        public int NumOfIntervalsInFullDataCase { get; private set; }
        public int AvailableDataIntervalsNum { get; private set; }
        public int AvailableNotFluggedNum { get; private set; }
        public int ValidNum { get; private set; }
        public int NonValidNum { get; private set; }
        public float ValidDataPercent { get; private set; }

        public float NominalOrAvg { get; private set; }
        public float MeasuredMaxVal { get; set; }
        public float MeasuredMinVal { get; set; }
        public ComplianceResultEnum ProbLowHighStatus { get; private set; }
        public float ProbHighVal { get; set; }
        public float ProbLowVal { get; set; }
        public RuleLimit HighLimit { get; private set; }
        public RuleLimit LowLimit { get; private set; }

        public int ValidNumByTarget { get; private set; }
        public float ValidDataPercentByTarget { get; private set; }
        public List<string> PolynomList { get; set; }
        public StatisticRuleEnum RuleType { get; private set; }  // rule types: intervals/prob/genericMsr/sequence

        public bool HasAnyLimit()
        {
            // Both limits must be set. One non-empty limit is enough to return true.
            return HighLimit != null && LowLimit != null && (!HighLimit.IsEmpty() || !LowLimit.IsEmpty());
        }

        public StatisticSummary(ComplianceResultEnum result, float dataAvailablePercent, float nonFlagedDataAvailablePercent,
                                float measuredMinVal, float measuredMaxVal, 
                                int numOfIntervalsInFullDataCase, int availableDataIntervalsNum, int availableNotFluggedNum,
                                int validNum, float validDataPercent, RuleLimit lowLimit, RuleLimit highLimit, float nominalOrAvg,
                                ComplianceResultEnum probLowHighStatus, float probLowVal, float probHighVal,
                                StatisticRuleEnum ruleType, int validNumByTarget = 0, float validDataPercentByTarget = 0.0f)
        {
            this.Result = result;
            this.DataAvailablePercent = dataAvailablePercent;
            this.NonFlagedDataAvailablePercent = nonFlagedDataAvailablePercent;
            this.NumOfIntervalsInFullDataCase = numOfIntervalsInFullDataCase;
            this.AvailableDataIntervalsNum = availableDataIntervalsNum;
            this.AvailableNotFluggedNum = availableNotFluggedNum;
            this.ValidNum = validNum;
            // Derived once at construction from the available non-flagged count, for example 1000
            // - 950 = 50. It does not change if other values change later.
            this.NonValidNum = AvailableNotFluggedNum - ValidNum;
            this.ValidDataPercent = validDataPercent;
            this.ProbLowHighStatus = probLowHighStatus;
            this.ProbHighVal = probHighVal;
            this.ProbLowVal = probLowVal;
            this.MeasuredMaxVal = measuredMaxVal;
            this.MeasuredMinVal = measuredMinVal;
            this.HighLimit = highLimit;
            this.LowLimit = lowLimit;
            this.NominalOrAvg = nominalOrAvg;

            this.RuleType = ruleType;
            // Target based counts default to zero when the caller does not supply them.
            this.ValidNumByTarget = validNumByTarget;
            this.ValidDataPercentByTarget = validDataPercentByTarget;
        }

        /// <summary>
        /// get max main value for presentation in report table (output limit: percentage, or type of measurement parameter)
        /// </summary>
        /// <param name="presentationType">output argument for knowing how units max val they presemt (may be percentage or measurement parameter units)</param>
        /// <returns></returns>
        public float GetMaxValForPresentation(out RuleLimitTypeEnum presentationType, MinMaxTypeEnum maxType = MinMaxTypeEnum.ProbMinMax)
        {
            float retMaxVal = float.NaN;

            if (maxType == MinMaxTypeEnum.ProbMinMax)
            {
                retMaxVal = ProbHighVal;
            }
            else if (maxType == MinMaxTypeEnum.MeasuredMinMax)
            {
                retMaxVal = MeasuredMaxVal;
            }
            // The unit choice always follows HighLimit, even for min values, so HighLimit must not
            // be null.
            return GetMinOrMax(retMaxVal, HighLimit.RuleLimitTypeForPresentation, out presentationType);
        }
        /// <summary>
        /// get max main value for presentation in report table (output limit: can be only measurement parameter e.g. 'power factor')
        /// </summary>
        /// <param name="presentationType">output argument for knowing how units max val they presemt (may be percentage or measurement parameter units)</param>
        /// <returns></returns>
        public float GetMaxValForPFParameterPresentation(out RuleLimitTypeEnum presentationType, float pfMaxVal)
        {
            // The given value is converted instead of a stored one; it is still scaled by
            // HighLimit's presentation type.
            return GetMinOrMax(pfMaxVal, HighLimit.RuleLimitTypeForPresentation, out presentationType);
        }

        /// <summary>
        /// get max main value for chart (output limit: percentage, or type of measurement parameter)
        /// </summary>
        /// <param name="presentationType">output argument for knowing how units max val they presemt (may be percentage or measurement parameter units)</param>
        /// <returns></returns>
        public float GetMaxValForChart(out RuleLimitTypeEnum presentationType, MinMaxTypeEnum maxType = MinMaxTypeEnum.ProbMinMax)
        {
            float retMaxVal = float.NaN;

            if (maxType == MinMaxTypeEnum.ProbMinMax)
            {
                retMaxVal = ProbHighVal;
            }
            else if (maxType == MinMaxTypeEnum.MeasuredMinMax)
            {
                retMaxVal = MeasuredMaxVal;
            }
           // Same as the table version, but uses the chart presentation type, which may give
           // different units.
           return GetMinOrMax(retMaxVal, HighLimit.RuleLimitTypeForChart, out presentationType);     
        }
       

        /// <summary>
        /// get min main value for presentation in report table (output limit: percentage, or type of measurement parameter)
        /// </summary>
        /// <param name="presentationType">output argument for knowing how units min val they presemt (may be percentage or measurement parameter units)</param>
        /// <returns></returns>
        public float GetMinValForPresentation(out RuleLimitTypeEnum presentationType, MinMaxTypeEnum minType = MinMaxTypeEnum.ProbMinMax)
        {
            float minMinVal = float.NaN;
            if (minType == MinMaxTypeEnum.ProbMinMax)
            {
                minMinVal = ProbLowVal;
            }
            else if (minType == MinMaxTypeEnum.MeasuredMinMax)
            {
                minMinVal = MeasuredMinVal;
            }
            // The min value also uses HighLimit's presentation type, so min and max come out in
            // the same units.
            return GetMinOrMax(minMinVal, HighLimit.RuleLimitTypeForPresentation, out presentationType);
      
        }
        /// <summary>
        /// get min main value for presentation in report table (output limit: can be only measurement parameter e.g. 'power factor')
        /// </summary>
        /// <param name="presentationType">output argument for knowing how units min val they presemt (may be percentage or measurement parameter units)</param>
        /// <returns></returns>
        public float GetMinValForPFParameterPresentation(out RuleLimitTypeEnum presentationType, float probLowVal)
        {
            return GetMinOrMax(probLowVal, HighLimit.RuleLimitTypeForPresentation, out presentationType);
        }

        /// <summary>
        /// get min main value for chart (output limit: percentage, or type of measurement parameter)
        /// </summary>
        /// <param name="presentationType">output argument for knowing how units min val they presemt (may be percentage or measurement parameter units)</param>
        /// <returns></returns>
        public float GetMinValForChart(out RuleLimitTypeEnum presentationType, MinMaxTypeEnum minType = MinMaxTypeEnum.ProbMinMax)
        {
            float retMinVal = float.NaN;
            if (minType == MinMaxTypeEnum.ProbMinMax)
            {
                retMinVal = ProbLowVal;
            }
            else if(minType == MinMaxTypeEnum.MeasuredMinMax)
            {
                retMinVal = MeasuredMinVal;
            }
            return GetMinOrMax(retMinVal, HighLimit.RuleLimitTypeForChart, out presentationType);
        }
    
        /// <summary>
        /// Converts val to the unit the limit is presented in and reports that unit. A constant
        /// limit keeps the measured units, while an undefined or average percent limit becomes a
        /// percent of NominalOrAvg. Any other limit type gives NaN.
        /// </summary>
        private float GetMinOrMax(float val, RuleLimitForPresentaionEnum limitType, out RuleLimitTypeEnum ruleLimitType)
        {
            ruleLimitType = RuleLimitTypeEnum.NotDefined;

            switch (limitType)
            {
                case RuleLimitForPresentaionEnum.DefinedLimit:
                    {
                        if (HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.ConstLimit)
                        {
                            ruleLimitType = RuleLimitTypeEnum.LikeMeasurementParameter;
                        }
                        else if (HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.NominalPercentLimit || HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.AveragePercentLimit)
                        {
                            // Example: 235 against a nominal of 230 gives about 102.17%. A
                            // NominalOrAvg of zero gives Infinity or NaN.
                            val = (val / NominalOrAvg) * 100;
                            ruleLimitType = RuleLimitTypeEnum.Percentage;
                        }
                        else
                        {
                            val = float.NaN;
                            ruleLimitType = RuleLimitTypeEnum.NotDefined;
                        }
                    }
                    break;
                case RuleLimitForPresentaionEnum.CalculatedLimit:
                    // A calculated limit is already in measurement units, so the value is returned
                    // unchanged.
                    ruleLimitType = RuleLimitTypeEnum.LikeMeasurementParameter;
                    break;
                case RuleLimitForPresentaionEnum.DefinedLimitMinus100:
                    {
                        if (HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.ConstLimit)
                        {
                            ruleLimitType = RuleLimitTypeEnum.LikeMeasurementParameter;
                            // Here the value is read as a percentage already, so subtracting 100
                            // gives the deviation. For example, 103 becomes 3.
                            val = val - 100f;
                        }
                        else if (HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.NominalPercentLimit || HighLimit.ComplianceLimitType == ComplianceLimitTypeEnum.AveragePercentLimit)
                        {
                            val = (val / NominalOrAvg) * 100;
                            // Example: 235 against 230 gives 102.17%, which becomes 2.17 after
                            // subtracting 100.
                            val = val - 100f;
                            ruleLimitType = RuleLimitTypeEnum.Percentage;
                        }
                        else
                        {
                            val = float.NaN;
                            ruleLimitType = RuleLimitTypeEnum.NotDefined;
                        }
                    }
                    break;
                // An unknown presentation type returns the value unchanged, with the unit reported
                // as NotDefined.
                default:
                    break;
            }
            return val;
        }
    }
}

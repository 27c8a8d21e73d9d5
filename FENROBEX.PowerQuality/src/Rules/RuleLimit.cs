/*
 * Stores a defined limit, a calculated limit and the limit's type, and picks which value to show
 * in a presentation or a chart. Both public getters route through GetLimit, each with its own
 * RuleLimitForPresentaionEnum choice. GetLimit returns the number and, through the out parameter,
 * whether it reads like the measured parameter or as a percentage. NaN paired with NotDefined
 * means no limit applies.
 */
using FENROBEX.PowerQuality.Enums;

namespace FENROBEX.PowerQuality.Rules
{
    public class RuleLimit
    {
        public float LimitDefinition
        {
            get;
            set;
        }

        public float CalculatedLimit
        {
            get;
            set;
        }

        public ComplianceLimitTypeEnum ComplianceLimitType
        {
            get;
            private set;
        }

        public RuleLimitForPresentaionEnum RuleLimitTypeForPresentation
        {
            get;
            private set;
        }

        public RuleLimitForPresentaionEnum RuleLimitTypeForChart
        {
            get;
            private set;
        }

        public RuleLimit(float limitDefinition, float calculatedLimit, ComplianceLimitTypeEnum complianceLimitType, 
            RuleLimitForPresentaionEnum ruleLimitTypeForPresentation, RuleLimitForPresentaionEnum ruleLimitTypeForChart)
        {
            LimitDefinition = limitDefinition;
            CalculatedLimit = calculatedLimit;
            ComplianceLimitType = complianceLimitType;
            RuleLimitTypeForPresentation = ruleLimitTypeForPresentation;
            RuleLimitTypeForChart = ruleLimitTypeForChart;
        }

        public float GetLimitForPresentation(out RuleLimitTypeEnum ruleLimitType)
        {
            return GetLimit(this.RuleLimitTypeForPresentation, out ruleLimitType);
        }
        public float GetLimitForChart(out RuleLimitTypeEnum ruleLimitType)
        {
            return GetLimit(this.RuleLimitTypeForChart, out ruleLimitType);
        }

        /// <summary>
        /// The rule counts as empty when LimitDefinition is NaN; CalculatedLimit is not consulted.
        /// </summary>
        internal bool IsEmpty()
        {
            return float.IsNaN(LimitDefinition);
        }

        /// <summary>
        /// Starts from NaN and NotDefined, so any enum value outside the three cases returns those
        /// defaults.
        /// </summary>
        private float GetLimit(RuleLimitForPresentaionEnum limitType, out RuleLimitTypeEnum ruleLimitType)
        {
            float limit = float.NaN;
            ruleLimitType = RuleLimitTypeEnum.NotDefined;
            switch (limitType)
            {
                // A ConstLimit is reported in the measurement's own units; any other limit type is
                // reported as a percentage.
                case RuleLimitForPresentaionEnum.DefinedLimit:
                    {
                        limit = LimitDefinition;
                        if (ComplianceLimitType == ComplianceLimitTypeEnum.ConstLimit)
                        {
                            ruleLimitType = RuleLimitTypeEnum.LikeMeasurementParameter;
                        }
                        else
                        {
                            ruleLimitType = RuleLimitTypeEnum.Percentage;
                        }
                        break;
                    }
                // For DynamicPercentLimit this case leaves NaN and NotDefined. Any other type
                // returns CalculatedLimit, typed like the measurement.
                case RuleLimitForPresentaionEnum.CalculatedLimit:
                    {
                        if (ComplianceLimitType != ComplianceLimitTypeEnum.DynamicPercentLimit)
                        {
                            limit = CalculatedLimit;
                            ruleLimitType = RuleLimitTypeEnum.LikeMeasurementParameter;
                        }
                        break;
                    }
                // For example, a LimitDefinition of 110 gives 10, and a NaN definition stays NaN.
                // The unit choice follows the same ConstLimit test as DefinedLimit.
                case RuleLimitForPresentaionEnum.DefinedLimitMinus100:
                    {
                        limit = LimitDefinition - 100;
                        if (ComplianceLimitType == ComplianceLimitTypeEnum.ConstLimit)
                        {
                            ruleLimitType = RuleLimitTypeEnum.LikeMeasurementParameter;
                        }
                        else
                        {
                            ruleLimitType = RuleLimitTypeEnum.Percentage;
                        }
                        break;
                    }
            }
            return limit;
        }
    }
}

using FENROBEX.Data.Measurements;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Rules;

namespace FENROBEX.PowerQuality.Priredor.Rules
{
    public class PriredorRule : RuleStatistic
    {
        /// <summary>
        /// Compliance code string identifying this rule family.
        /// </summary>
        public const string PRIREDOR_COMPLIANCE_CODE = "Priredor";

        public float AlfaFactor
        {
            get;
            set;
        }

        public float TimePercent
        {
            get;
            set;
        }
        
        /// <summary>
        /// Builds a statistic rule fixed to the Priredor probability rule type, adding the time
        /// percentage and alpha factor on top of the base limits.
        /// </summary>
        public PriredorRule(float lowLimit, float highLimit, float timePercent, float alfaFactor)
            :base(StatisticRuleEnum.COMP_RULE_PRIREDOR_PROB, lowLimit, highLimit)
        {
            this.AlfaFactor = alfaFactor;
            this.TimePercent = timePercent;
        }
    }
}

/*
 * Statistic rule of type COMP_RULE_CATEGORY whose levels come as a map from value range to result
 * info. Its inherited low and high limits are both NaN, and its ValRange keys match by value.
 */
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using System.Collections.Generic;

namespace FENROBEX.PowerQuality.Rules
{
    public class RuleStatisticCategory : RuleStatistic
    {
        public Dictionary<ValRange, CustomResultInfo> CategoryLevelMap
        {
            get;
            set;
        }

        public RuleStatisticCategory(Dictionary<ValRange, CustomResultInfo> categoryLevel) :
            base(FENROBEX.PowerQuality.Enums.StatisticRuleEnum.COMP_RULE_CATEGORY, float.NaN, float.NaN)
        {
            CategoryLevelMap = categoryLevel;
        }
    }
}

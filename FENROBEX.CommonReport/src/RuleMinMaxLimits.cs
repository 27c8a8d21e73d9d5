/*
 * Collects limit rules as three parallel lists, where index i of each list together forms one
 * rule.
 */
using System.Collections.Generic;

namespace FENROBEX.CommonReport
{
    public class RuleMinMaxLimits
    {
        public List<float> TimePercentList { get; private set; }
        public List<float> HighLimitList { get; set; }
        public List<float> LowLimitList { get; set; }
        public bool IsLimitsByTarget { get; set; }
        public RuleMinMaxLimits()
        {
            HighLimitList = new List<float>();
            LowLimitList = new List<float>();
            TimePercentList = new List<float>();
        }

        /// <summary>
        /// Appends to all three lists so they keep the same length. Note that the argument order
        /// here (low, high, time percent) differs from the RuleMinMaxLimit constructor.
        /// </summary>
        public void AddRule(float lowLimit, float highLimit, float timePercent)
        {
            HighLimitList.Add(highLimit);
            LowLimitList.Add(lowLimit);
            TimePercentList.Add(timePercent);
        }
    }
}

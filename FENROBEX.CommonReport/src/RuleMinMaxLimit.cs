/*
 * Holds one rule's time percent with its high and low limits, plus a parameter value that stays at
 * zero until a caller sets it.
 */
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.PowerQuality.Results;

namespace FENROBEX.CommonReport
{
    public class RuleMinMaxLimit
    {
        public float TimePercent { get; private set; }
        public float HighLimit { get; set; }
        public float LowLimit { get; set; }
        public float PrmVal { get; set; }

        public RuleMinMaxLimit(float timePercent, float highLimit, float lowLimit)
        {
            HighLimit = highLimit;
            LowLimit = lowLimit;
            TimePercent = timePercent;
        }
    }
}

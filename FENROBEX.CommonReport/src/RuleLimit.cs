
/*
 * Wraps a single float limit value that is fixed once it is constructed.
 */
namespace FENROBEX.CommonReport
{
    class RuleLimit
    {
        public float LimitValue { get; private set; }

        public RuleLimit(float limitValue)
        {
            LimitValue = limitValue;
        }
    }
}

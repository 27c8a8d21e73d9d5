/*
 * Axis scaling choice: automatic, or a manual minimum, maximum and step.
 */
using DevExpress.Xpf.Charts;

namespace FENROBEX.CommonUI.Data
{
    public struct AxisSettings
    {
        public bool IsAutoSettings;
        public float Min, Max;
        public float Step;
    }
}

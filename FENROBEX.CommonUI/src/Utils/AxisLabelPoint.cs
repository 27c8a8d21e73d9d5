/*
 * Pairs a numeric axis value with its preformatted time text, held in two public mutable fields.
 */
namespace FENROBEX.CommonUI.Utils
{
    public struct AxisLabelPoint
    {
        public double Value;
        public string FormattedTime;

        public AxisLabelPoint(double value, string formattedTime)
        {
            this.Value = value;
            this.FormattedTime = formattedTime;
        }

    }
}

/*
 * Class A signal contract pairing each calculate and sum-up step with a suppress-mode variant,
 * plus a summary flush and split aggregated and non-aggregated calculation.
 */
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    public interface ISIgnalBaseClassA
    {
        void Calculate();
        void CalculateInSuppressMode();

        void SummUp();
        void SummUpInSuppressMode();

        void SummUpFlush();

        void CalculateWithoutAggregation();
        void CalculateAggregation();
        void CalculateWithoutAggregationInSuppressMode();
        void CalculateAggregationInSuppressMode();
    }
}

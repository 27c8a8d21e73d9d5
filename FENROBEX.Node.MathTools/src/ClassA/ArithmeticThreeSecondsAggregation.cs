/*
 * Averages values over a set number of groups. AddValue keeps the first start time, the latest end
 * time and a running sum of the non-NaN values, and marks the aggregation OK once the count
 * reaches the group total. Aggregate then turns that sum into the arithmetic mean.
 */
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    public class ArithmeticThreeSecondsAggregation : RMSThreeSecondsAggregation
    {
         public ArithmeticThreeSecondsAggregation() : base() {}
         public override void AddValue(double Value, long StartTime, long EndTime)
        {
            if (_Counter == 0)
            {
                _StartTime = StartTime;
            }

            _EndTime = EndTime;
            if (! double.IsNaN(Value))
            {
                _SumValues += Value;
                _AllNans = false;
            }

            _Counter++;
            if (_Counter == _NumberOfGroupsInAggregation)
            {
                _Flagd = CodesFlaged.OK;                                      
            }
        }
        public override void Aggregate()
        {
            // When every value added was NaN, the aggregation value is left as it was.
            if (!_AllNans) 
            { 
                _AggregationValue = _SumValues / _Counter;  }
        }
        public override object Clone()
        {
            AggregationData clone = new ArithmeticThreeSecondsAggregation();
            BaseClone(ref clone);
            return clone;
        }

    }
}

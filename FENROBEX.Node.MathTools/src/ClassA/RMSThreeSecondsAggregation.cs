/*
 * Sums the squares of values over fifteen AddValue calls and keeps the fields of the base
 * aggregation type. The first call fixes the start time and finds the ten-minute sync bounds. Each
 * later call moves the end time, and the fifteenth call flags the aggregation OK.
 */
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Logger;

namespace FENROBEX.Node.MathTools.ClassA
{
    public class RMSThreeSecondsAggregation : AggregationData
    {
        #region Constructors
        public RMSThreeSecondsAggregation()
            : base()
        {
            this._AggregationType = CodesAggregationType.ThreeSeconds;
            _NumberOfGroupsInAggregation = 15;
            
        }
        #endregion

        /// <summary>
        /// Adds a Value to the Aggregation,Make sure that the Correct one second Value is given
        /// to the Function.
        /// </summary>
        /// <param name="Value">The Value to Add to the Aggregation</param>
        /// <param name="StartTime">The Calculation Interval Start Time Stamp</param>
        /// <param name="EndTime">The Calculation Interval End Time Stamp</param>
        public override void AddValue(double Value, long StartTime, long EndTime)
        {

            if (this._Counter==0)
            {
                this._StartTime = StartTime;
                FindeSyncTenMinStartAndEndTimeStamps(StartTime);
            }

            this._EndTime = EndTime;
            #region Update the Aggregation

            if (!double.IsNaN(Value))
            {
                // NaN values are left out of the sum but still counted below, so fifteen calls
                // fill the group even when some values are NaN.
                this._SumValues += (Value * Value);
                this._AllNans = false;
            }
            
            

            this._Counter++;
            #endregion
            #region Check if the Aggregation is Complete
            // The check is equality, so only the fifteenth call sets the flag, and a count past 15
            // makes IsGroupFull false again.
            if (_Counter == _NumberOfGroupsInAggregation)
            {
                _Flagd = FENROBEX.Server.Common.Data.Codes.CodesFlaged.OK;
                
            }
            #endregion
        }

       

        public override bool IsGroupFull
        {
            get
           {
                if (_Counter == _NumberOfGroupsInAggregation)
                    return true;
                else
                    return false;
           }
        }

        public override long EndTime
        {
            get
            {
                // The end time is clipped at the sync end when the span crosses it. With start
                // 100, sync end 600 and end 650, the result is 600.
                if (this._StartTime < this._TenMinutesSyncEndTime && this._EndTime >= this._TenMinutesSyncEndTime)
                    return this._TenMinutesSyncEndTime;
                else
                    return this._EndTime;
                
            }
            // The setter writes the raw field, so the getter can still return the sync end.
            set { base._EndTime = value; }
        }

        public override object Clone()
        {
                       
            
            AggregationData p = new RMSThreeSecondsAggregation();

            base.BaseClone(ref p);
            
            return p;
        }
    }



}

/*
 * Builds a ten-minute, clock-aligned aggregate in which each non-NaN group value is added as its
 * square to _SumValues. The first AddValue after construction or Clear fixes the window. Later
 * calls count groups that start inside it, whether they end inside it or past its end. IsGroupFull
 * turns true once a group reaches or crosses the window end, and a total group duration above ten
 * minutes flags MissingCycles.
 */
using System;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    public class RMSTenMinutesAggregation : AggregationData
    {
        protected bool _IsFullGroup;
		protected long _Duration;

        public RMSTenMinutesAggregation()
        {
            _AggregationType = CodesAggregationType.TenMinutes;
            _NumberOfGroupsInAggregation = 30000;
            _IsFullGroup = false;
            _TenMinutesSyncEndTime = 0;
            _TenMinutesSyncStartTime = 0;
            _Duration = 0;
        }

        public override void AddValue(double Value, long GroupStartTime, long GroupEndTime)
        {
            // _Counter is zero only before the first group is counted, so the window is chosen
            // from this group's start, and _StartTime/_EndTime take the window bounds read back
            // from the sync fields.
            if (_Counter == 0) //prvi put
            {
                FindeSyncTenMinStartAndEndTimeStamps(GroupStartTime);

                _StartTime = _TenMinutesSyncStartTime;
                _EndTime = _TenMinutesSyncEndTime;
				_Duration = 0;
            }

            if (_TenMinutesSyncStartTime <= GroupStartTime)
            {
				if (_TenMinutesSyncEndTime >= GroupEndTime || _EndTime == 0)//prva dva uslova nisu prazna
                {
                    if (!double.IsNaN(Value))
                    {
                        _SumValues += Value * Value;                        
                        _AllNans = false;                        
                    }

                    _Counter++;
					_Duration += (GroupEndTime - GroupStartTime);
					if (GroupEndTime == _TenMinutesSyncEndTime)
                        _IsFullGroup = true;
                } 
            }

			// A group that starts in the window but ends after it is still counted and closes the
			// window. For a 10:00–10:10 window, a 10:09:58–10:10:01 group lands here, while one
			// ending exactly at 10:10:00 sets the full flag in the branch above.
			if (_TenMinutesSyncStartTime <= GroupStartTime && GroupEndTime > _TenMinutesSyncEndTime) //krajni level boundary
            {
                if (!double.IsNaN(Value))
                {
                    _SumValues += Value*Value;                  
                    _AllNans = false;
                }

                _Counter++;
				_Duration += (GroupEndTime - GroupStartTime);
				_IsFullGroup = true;
            }

			//ako je suma trajanja grupa veca od 10 minuta onda ce se grupa markirati kao da je pala
			if (_Duration > TEN_MINUTES_IN_TICKS)
				_Flagd = CodesFlaged.MissingCycles;
        }

        public override bool IsGroupFull
        {
            get { return _IsFullGroup; }
        }

        /// <summary>
        /// Zeroing _Counter makes the next AddValue choose a fresh window, and _AllNans stays true
        /// until a non-NaN value is added again.
        /// </summary>
        public override void Clear()
        {
			_SumValues = 0;
			_Counter = 0;
			_AggregationValue = Double.NaN;
			_IsFullGroup = false;
            _TenMinutesSyncEndTime = 0;
            _Flagd = CodesFlaged.OK;
            _AllNans = true;
        }

        public override object Clone()
        {
            AggregationData temp = new RMSTenMinutesAggregation();
            BaseClone(ref temp);
            return temp;
        }
    }
}

using System;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// Arithmetic-mean variant of the ten-minute aggregation; same window and fullness rules, but
    /// sums raw values and extends _EndTime to a crossing group's end.
    /// </summary>
    public class ArithmeticTenMinutesAggregation : RMSTenMinutesAggregation
    {
        public ArithmeticTenMinutesAggregation() : base()
        {
        }

        public override void AddValue(double Value, long GroupStartTime, long GroupEndTime)
        {
            if (_Counter == 0) //prvi put
            {
                //racunamo sinhronizaciju na 10 minuta
                //posto tikovi uvek idu inkrementalno od nule (1.1.0001) onda pomocu DateTime objekta razbijamo 
                //tekuci tik i odredimo sinhroniziovani pocetak 10 minuta u kojima se nalazi tik
                //na kraju se minuti korektuju da bi 10 bilo sinhronizovano
                DateTime dt1 = new DateTime(GroupStartTime);
                // Integer division then multiplication floors the minute to a multiple of ten,
                // e.g. 14:37:22 gives 14:30:00, so the window runs 14:30 to 14:40.
                int minutesCorrected = dt1.Minute / 10; //optimizacija koda
                minutesCorrected *= 10;
                // Seconds and sub-second ticks are dropped, so the window start always lands on a
                // whole ten-minute mark.
                DateTime dt2 = new DateTime(dt1.Year, dt1.Month, dt1.Day, dt1.Hour, minutesCorrected, 0);
                _TenMinutesSyncStartTime = dt2.Ticks;
                _TenMinutesSyncEndTime = _TenMinutesSyncStartTime + TEN_MINUTES_IN_TICKS;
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
                        _SumValues += Value;                        
                        _AllNans = false;                        
                    }

                    _Counter++;
                    _Duration += (GroupEndTime - GroupStartTime);
                    if (GroupEndTime == _TenMinutesSyncEndTime)
                        _IsFullGroup = true;
                } 
            }

            if (_TenMinutesSyncStartTime <= GroupStartTime && GroupEndTime > _TenMinutesSyncEndTime) //krajni level boundary
            {
                if (!double.IsNaN(Value))
                {
                    _SumValues += Value;                  
                    _AllNans = false;
                }

                _Counter++;
				// Unlike the RMS variant, the reported end moves to the crossing group's end so
				// the stored interval covers all time that went into the mean.
				_EndTime = GroupEndTime;
                _Duration += (GroupEndTime - GroupStartTime);
                _IsFullGroup = true;
            }

			//ako je suma trajanja grupa veca od 10 minuta onda ce se marketovati kao da je pala
			if (_Duration > TEN_MINUTES_IN_TICKS)
				_Flagd = CodesFlaged.MissingCycles;
        }

        public override void Aggregate()
        {
            //aritmeticka sredina - svi slucajevi - i ista trajanja i trajanja u kojima ce ostatak dopavni 10 minutni prozor
            if (!_AllNans)
            {
                // The divisor counts NaN groups too, so NaNs lower the mean as if they were zero;
                // e.g. values 2, NaN, 4 give 6 / 3 = 2.
                _AggregationValue = _SumValues / (double)_Counter;               
            }
        }

        public override object Clone()
        {
            AggregationData temp = new ArithmeticTenMinutesAggregation();
            BaseClone(ref temp);
            return temp;
        }
    }
}

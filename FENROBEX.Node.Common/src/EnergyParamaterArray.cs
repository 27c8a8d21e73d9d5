/*
 * Keeps energy readings as seven parallel lists, start times, end times and five float quantities,
 * which share one index per reading. Readings arrive through Add, one EnergyParameter at a time or
 * from an array in the second constructor. GroupBy then rebuilds every list into back-to-back
 * calendar buckets of an hour, a day or a month, sharing each reading's values across the buckets
 * it overlaps in time. The array properties return copies, and the Long variants give the times as
 * ticks.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Node.Common
{
    public class EnergyParamaterArray
    {
        private List<DateTime> _StartTime;
        private List<DateTime> _EndTime;
        private List<float> _Kw_in;
        private List<float> _Kw_out;
        private List<float> _KVA;
        private List<float> _KVAr_in;
        private List<float> _KVAr_out; 

        /// <summary>
        /// Holds the grouping last applied: Unknown after the empty constructor, DatabaseDefault
        /// after the array constructor, and the chosen value after GroupBy.
        /// </summary>
        private EnergyGrouping _Grouping;

        public EnergyParamaterArray()
        {
            _StartTime = new List<DateTime>();
            _EndTime = new List<DateTime>();
            _Kw_in = new List<float>();
            _Kw_out = new List<float>();
            _KVA = new List<float>();
            _KVAr_in = new List<float>();
            _KVAr_out = new List<float>();
           _Grouping = EnergyGrouping.Unknown;
        }

        public EnergyParamaterArray(EnergyParameter[] EPs)
            : this()
        {
            // A null array throws at EPs.Length. Readings keep the array's order.
            for (int i = 0; i < EPs.Length; i++)
            {
                this.Add(EPs[i]);
            }

            _Grouping = EnergyGrouping.DatabaseDefault;
        }

        /// <summary>
        /// Appends to all seven lists together, keeping their indexes aligned. GroupBy expects
        /// readings in ascending time order, because it takes its range from the first start and
        /// the last end and walks the readings forward once.
        /// </summary>
        public void Add(EnergyParameter Par)
        {
            _StartTime.Add(Par.StartTime);
            _EndTime.Add(Par.EndTime);
            _Kw_in.Add(Par.Kw_in);
            _Kw_out.Add(Par.Kw_out);
            _KVA.Add(Par.KVA);
            _KVAr_in.Add(Par.KVAr_in);
            _KVAr_out.Add(Par.KVAr_out);
        }

        /// <summary>
        /// With no readings, the Hours, Days and Months cases throw ArgumentOutOfRangeException at
        /// _StartTime[0]. If any exception occurs, the lists are left unchanged.
        /// </summary>
        public void GroupBy(EnergyGrouping Group)
        {
            DateTime Start = new DateTime(0);

            List<DateTime> NewStartValues = new List<DateTime>();
            List<DateTime> NewEndValues = new List<DateTime>();
            List<float> New_Kw_in = new List<float>();
            List<float> New_Kw_out = new List<float>();
            List<float> New_Kva = new List<float>();
            List<float> New_Kvar_in = new List<float>();
            List<float> New_Kvar_out = new List<float>();

            switch (Group)
            {
                case EnergyGrouping.Hours:
                    // Truncates the first start down to a bucket boundary. A first reading at
                    // 10:37 gives 10:00 for Hours, midnight for Days, and midnight on the first of
                    // the month for Months.
                    Start = new DateTime(_StartTime[0].Year, _StartTime[0].Month, _StartTime[0].Day, _StartTime[0].Hour, 0, 0);
                    break;
                case EnergyGrouping.Days:
                    Start = new DateTime(_StartTime[0].Year, _StartTime[0].Month, _StartTime[0].Day, 0, 0, 0);
                    break;
                case EnergyGrouping.Weeks:
                    throw new NotSupportedException();    
                case EnergyGrouping.Months:
                    Start = new DateTime(_StartTime[0].Year, _StartTime[0].Month, 1, 0, 0, 0);
                    break;
                default:
                    throw new NotSupportedException("Group " + Group.ToString() + " is not supported");
            }

            // Adds buckets until one reaches the last reading's end. Readings spanning 10:37 to
            // 12:15 give the Hours buckets 10:00-11:00, 11:00-12:00 and 12:00-13:00.
            while (Start.Ticks < _EndTime[_EndTime.Count - 1].Ticks)
            {
                NewStartValues.Add(Start);

                switch (Group)
                {
                    case EnergyGrouping.Hours:
                        Start = Start.AddHours(1);
                        break;
                    case EnergyGrouping.Days:
                        Start = Start.AddDays(1);
                        break;
                    case EnergyGrouping.Months:
                        Start = Start.AddMonths(1);
                        break;
                }

                NewEndValues.Add(Start);
            }

            // iStart persists across buckets, so each reading is passed only once it has been
            // fully taken. A reading that straddles a boundary is revisited by the next bucket.
            int iStart = 0;
            for (int i = 0; i < NewStartValues.Count; i++)
            {
                double kw_in = 0;
                double kw_out = 0;
                double kva = 0;
                double kvar_in = 0;
                double kvar_out = 0;
                double period = 0;

                // Adds every reading that ends by the bucket's end, then moves past it.
                while (iStart < _StartTime.Count && NewEndValues[i] >= _EndTime[iStart])
                {
                    // For example, a 10:30-11:30 reading with Kw_in 6 adds 3 to the 10:00 bucket
                    // through the block below. It then adds 3 more to the 11:00 bucket here, where
                    // it ends, after which iStart moves past it.
                    period = GetPartialValueRatio(_StartTime[iStart], _EndTime[iStart], NewStartValues[i], NewEndValues[i]);

                    kw_in += period * _Kw_in[iStart];
                    kw_out += period * _Kw_out[iStart];
                    kva += period * _KVA[iStart];
                    kvar_in += period * _KVAr_in[iStart];
                    kvar_out += period * _KVAr_out[iStart];

                    iStart++;
                }

                // The reading at iStart ends after the bucket's end. Only its share inside this
                // bucket is added here; it stays at iStart so later buckets get the rest.
                if (iStart < _StartTime.Count)
                {
                    period = GetPartialValueRatio(_StartTime[iStart], _EndTime[iStart], NewStartValues[i], NewEndValues[i]);

                    kw_in += period * _Kw_in[iStart];
                    kw_out += period * _Kw_out[iStart];
                    kva += period * _KVA[iStart];
                    kvar_in += period * _KVAr_in[iStart];
                    kvar_out += period * _KVAr_out[iStart];
                }

                // Sums are kept in double and narrowed to float once per bucket.
                New_Kw_in.Add((float)kw_in);
                New_Kw_out.Add((float)kw_out);
                New_Kva.Add((float)kva);
                New_Kvar_in.Add((float)kvar_in);
                New_Kvar_out.Add((float)kvar_out);
            }

            // All seven lists are swapped in only after every bucket has been computed, keeping
            // them aligned.
            _Kw_in = New_Kw_in;
            _Kw_out = New_Kw_out;
            _KVA = New_Kva;
            _KVAr_in = New_Kvar_in;
            _KVAr_out = New_Kvar_out;
            _StartTime = NewStartValues;
            _EndTime = NewEndValues;

            _Grouping = Group;
        }

        public DateTime[] StartTime
        {
            // ToArray returns a copy, so changing the returned array leaves the stored lists
            // unchanged.
            get { return _StartTime.ToArray(); }
        }
        public DateTime[] EndTime
        {
            get { return _EndTime.ToArray(); }
        }
        public long[] StartTimeLong
        {
            get
            {
                // Converts each start time to its Ticks count, index for index with StartTime.
                long[] longs = new long[_StartTime.Count];
                for (int i = 0; i < longs.Length; i++)
                    longs[i] = _StartTime[i].Ticks;

                return longs;
            }
        }
        public long[] EndTimeLong
        {
            get
            {
                long[] longs = new long[_EndTime.Count];
                for (int i = 0; i < longs.Length; i++)
                    longs[i] = _EndTime[i].Ticks;

                return longs;
            }
        }
        public float[] Kw_in
        {
            get { return _Kw_in.ToArray(); }
        }
        public float[] Kw_out
        {
            get { return _Kw_out.ToArray(); }
        }
        public float[] KVA
        {
            get { return _KVA.ToArray(); }
        }
        public float[] KVAr_in
        {
            get { return _KVAr_in.ToArray(); }
        }
        public float[] KVAr_out
        {
            get { return _KVAr_out.ToArray(); }
        }

        /// <summary>
        /// Returns the share of a reading's length that falls inside a bucket. A 10:30-11:30
        /// reading in the 10:00-11:00 bucket keeps 30 of its 60 minutes, giving 0.5.
        /// </summary>
        private static double GetPartialValueRatio(DateTime Start, DateTime End, DateTime NewStart, DateTime NewEnd)
        {
            // No overlap gives 0, as does a reading whose end is not after its start.
            if (NewEnd <= Start || NewStart >= End)
                return 0;

            long OriginalTicks = End.Ticks - Start.Ticks;

            if (OriginalTicks <= 0)
                return 0;

            long adjustedTicks = OriginalTicks;

            // Clips only one side: the start when the bucket begins inside the reading, otherwise
            // the end when the bucket ends inside it.
            if (NewStart > Start && NewStart < End)
                adjustedTicks = End.Ticks - NewStart.Ticks;
            else if (NewEnd > Start && NewEnd < End)
                adjustedTicks = NewEnd.Ticks - Start.Ticks;

            return ((double)adjustedTicks / (double)OriginalTicks);
        }
    }
}

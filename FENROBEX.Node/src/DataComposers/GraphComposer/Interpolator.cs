/*
 * Resamples series whose samples each cover a time interval (parallel From/To lists) onto other
 * time grids, and reduces such series to fewer points. InterpolateTime builds a Guide array that
 * says how many consecutive input samples each output point merges, and the ByGuide methods reduce
 * data with that same guide into averages, maxima, minima or sums. The DataOfDifferentTimeVector
 * overloads walk destination intervals in order with one forward-only source cursor, folding
 * overlapping source samples by a ReTimingType. When a DestData list is passed in, they merge into
 * it, and averages are weighted by the per-slot totals in VolumeCounter, which the caller must set
 * before such a merge. The ReSample overloads and SampleData map interval values onto point
 * timestamps, and SampleData interpolates between the representative times chosen by
 * GetShiftedSampleVector.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.Node.DataComposers.GraphComposer
{
    /// <summary>
    /// This class is for replacing the arrays of the time vector for interpolation and for interpolation.
    /// </summary>
    internal sealed class Interpolator
    {
        /// <summary>
        /// Max gup in milli seconds for interpolation beteen poinst.
        /// </summary>
        private const long MAX_GAP_FOR_CONNECTING_POINTS = 10;

        /// <summary>
        /// Each method supports only some members and throws NotSupportedException for the rest.
        /// DataOfDifferentTimeVector takes Maximum, Minimum, Incremental, AverageArithmetic and
        /// AverageRMS. DataOfDifferentTimeVectorForAngleGraphs takes only AverageAngle. The
        /// ReSample overload with a type parameter takes only Maximum and Minimum.
        /// </summary>
        public enum ReTimingType
        {
            /// <summary>
            /// Get the Max value between the times.
            /// </summary>
            Maximum,
            /// <summary>
            /// Get the Min value between the times.
            /// </summary>
            Minimum,
            /// <summary>
            /// Get the Average of the values between the times, weighted arithmetically
            /// </summary>
            AverageArithmetic,
            /// <summary>
            /// Get the Average of the values between the times, weighted by RMS values
            /// </summary>
            AverageRMS,
            /// <summary>
            /// Get the Average value between the times for angle, Computed by counting sum of (Value*cos(Angle))  divided by count and sum of (Value*sin(Angle)) divided by count.
            /// </summary>
            AverageAngle,
            /// <summary>
            /// For dG only. Gets the sum of the dG values between the times.
            /// </summary>
            Incremental
        }

        /// <summary>
        /// An interpolator that ignores NaN values
        /// </summary>
        bool _IsIgnoreNaN;
        /// <summary>
        /// One weight per destination slot: the total clipped overlap duration already averaged
        /// into that slot of a caller-supplied DestData. The averaging merges read it and add to
        /// it, indexed by destination position, so it must hold at least DestFrom.Count entries. It
        /// stays null until assigned through VolumeCounter.
        /// </summary>
        List<long> _VolumeCounter;

        /// <summary>
        /// For INTERPOLATEMINMAXBYGUIDE
        /// </summary>
        public Interpolator()
        {
            // NaN samples are skipped by default. The bool constructor chains here first and then
            // overrides this value.
            _IsIgnoreNaN = true;
        }
        /// <summary>
        /// An interpolator that ignores NaN vlaues
        /// </summary>
        /// <param name="IgnoreNaN"></param>
        public Interpolator(bool IgnoreNaN) : this()
        {
            // Runs after the parameterless constructor, so the caller's choice replaces the
            // default true.
            _IsIgnoreNaN = IgnoreNaN;
        }
     
        /// <summary>
        /// An interpolator that ignores NaN values
        /// </summary>
        public bool IsIgnoreNaN
        {
            get
            {
                return _IsIgnoreNaN;
            }
            set
            {
                _IsIgnoreNaN = value;
            }
        }
        /// <param name="From">&lt;is in ticks&gt;</param>
        /// <param name="To">&lt;is in ticks&gt;</param>
        /// <param name="NewFrom"></param>
        /// <param name="NewTo"></param>
        /// <param name="MinNumberOfPoints"></param>
        /// <param name="Guide"></param>
        static public void InterpolateTime(long[] From, long[] To, out  long[] NewFrom, out long[] NewTo,  int MinNumberOfPoints, ref int[] Guide)
        {
            // Both outputs are set to null first so that each return path, including the
            // validation throws, has the out parameters assigned. From and To are parallel arrays
            // of interval bounds and must be the same length.
            NewTo = null;
            NewFrom = null;
            if (From==null || To==null)
            {
                throw new Exception("Value, From & To can't be null.");
            }
            if (From.Length!=To.Length)
            {
                throw new Exception("Interpolation error, Wrong Length arrays.");
            }
            if (MinNumberOfPoints<=0)
            {
                throw new Exception("MinNumberOfPoints must be > 0");
            }
            // With fewer intervals than requested points, nothing is merged: the inputs come back
            // as the outputs and Guide is left exactly as passed, possibly still null.
            if (From.Length<MinNumberOfPoints) // there is no real need...
            {
                NewFrom = From;
                NewTo = To;
                return;
            }
            // building the guide for the first time (processed once)
            List<int> TempGuide;
            // A null Guide is computed here and handed back through ref. A caller that passes the
            // same Guide again reuses the grouping as is, without checking it against the length
            // of From.
            if (Guide==null)
            {
                TempGuide = new List<int>();
                // Average is the span one output point should cover: the whole time range divided
                // by MinNumberOfPoints. For example, a range of 0 to 50 with MinNumberOfPoints 2
                // gives 25.
                long Total = To[To.Length - 1] - From[0];
                long Avarage = (long)(((double)Total) / ((double)MinNumberOfPoints));
                int Counter2=0;
                long Sum = 1;   // Assuming that the first value is Zero.
                // The loop adds up the durations of intervals 1 onward and closes a group each
                // time the running sum passes Average. It carries the remainder forward rather
                // than resetting to zero, so group boundaries do not drift. Because Sum starts at
                // 1, an Average of 0 makes every interval its own group.
                for (int i=1;i<From.Length;i++)
                {
                    Counter2++;
                    Sum += To[i] - From[i];
                    if (Sum>Avarage)
                    {
                        TempGuide.Add(Counter2);
                        Sum -= Avarage;
                        Counter2 = 0;
                    }
                }
                // The extra increment counts interval 0, which the loop starts after, so the built
                // Guide entries are all at least 1 and add up to From.Length. Trace with From
                // 0,10,20,30,40, To 10,…,50 and Average 25: Sum reaches 31 at i=3, closing a group
                // of 3 with a remainder of 6; the trailing count is 1+1, so Guide is [3,2].
                Counter2++;
                if (Counter2>0)
                {
                    TempGuide.Add(Counter2);
                }
                Guide = TempGuide.ToArray();
            }
            // Each output interval runs from the start of the first interval in its group to the
            // end of the last one. With Guide [3,2] in the example, NewFrom is [0,30] and NewTo is
            // [30,50].
            NewFrom = new long[Guide.Length];
            NewTo = new long[Guide.Length];
            int k = 0;
            for (int i=0;i<Guide.Length;i++)
            {
                NewFrom[i] = From[k];
                for (int j=0;j<Guide[i];j++)
                {
                    k++;
                }
                NewTo[i] = To[k-1];
            }
        }
        public List<double> DataOfDifferentTimeVector(List<long> SourceFrom, List<long> SourceTo, List<double> SourceData, List<long> DestFrom, List<long> DestTo,   ReTimingType ReSampleAttribute)
        {
            // Passing null DestData makes the full overload build a new list with exactly one
            // value per destination interval, instead of merging into an existing one.
            return DataOfDifferentTimeVector(SourceFrom, SourceTo, SourceData, DestFrom, DestTo, (List<double>)null, ReSampleAttribute);
        }
        public List<double> DataOfDifferentTimeVector(List<long> SourceFrom, List<long> SourceTo, List<double> SourceData, List<long> DestFrom, List<long> DestTo, List<double> DestData, ReTimingType ReSampleAttribute)
        {
            // The source cursor j is shared across all destination intervals and only moves
            // forward, so both the source and destination intervals must be in ascending time
            // order for every overlap to be found. A source interval that reaches past the current
            // destination's end is kept for the next destination. When DestData is given, it is
            // updated in place and the same list is returned.
            bool IsDestData = DestData != null; 
            try
            {           
                if (!IsDestData)
                {
                    DestData = new List<double>(DestTo.Count);
                }
                int j = 0;
                for (int I = 0; I < DestFrom.Count; I++)
                {
                    long endTime = DestTo[I];
                    long startTime = DestFrom[I];
                    // Value is the accumulator for the current destination slot. When DestData is
                    // supplied, it starts from the slot's existing value, so the fold continues
                    // the earlier result rather than replacing it.
                    double Value = double.NaN;
                    long TotalDivideFactor = 0;
                    switch (ReSampleAttribute)
                    {
                        case ReTimingType.Maximum:
                            {
                                if (IsDestData)
                                {
                                    Value =  DestData[I];
                                }
                                else
                                {
                                    // The lowest double makes the first folded source value win. A
                                    // fresh Maximum slot that no source overlaps is appended as
                                    // double.MinValue, not NaN. A fresh Minimum slot behaves the
                                    // same way with double.MaxValue.
                                    Value = double.MinValue;
                                }
                                break;
                            }
                        case ReTimingType.Minimum:
                            {
                                if (IsDestData)
                                {
                                    Value = DestData[I]; 
                                }
                                else
                                {
                                    Value = double.MaxValue;
                                }
                                break;
                            }
                        case ReTimingType.Incremental:
                            {
                                if (IsDestData)
                                {
                                    Value = DestData[I]; 
                                }
                                else
                                {
                                    // NegativeInfinity marks "nothing folded yet" for the sum and
                                    // the averages. The first folded sample resets it to 0, and a
                                    // slot still holding it at the end is appended as NaN.
                                    Value = double.NegativeInfinity;
                                }
                                break;
                            }
                        case ReTimingType.AverageArithmetic:
                        case ReTimingType.AverageRMS:
                            {
                                // If there is DestData we will use it
                                if (IsDestData)
                                {
                                    Value = DestData[I];
                                }
                                else
                                {
                                    Value = double.NegativeInfinity;
                                }
                                break;
                            }
                        default:
                            throw new NotSupportedException(ReSampleAttribute.ToString() + " is not supported");
                    }

                    // Get the first index to take
                    bool Pass0 = j >= SourceData.Count;
                    // This first overlap test uses strict bounds, so a source interval that only
                    // touches the destination at an endpoint does not count as overlapping here.
                    bool Pass1 = !Pass0 && (endTime > SourceFrom[j] && startTime < SourceTo[j]);
                    // NextPass is set when the overlapping source interval ends at or after the
                    // destination's end. Such a source may also cover the next destination, so
                    // after folding it, the loop stops without advancing j.
                    bool NextPass = Pass0 || SourceTo[j] < endTime ? false : Pass1;

                    // The loop runs while the current source overlaps the destination, or still
                    // ends before the destination does. Sources lying wholly before the
                    // destination start are skipped in the else branch, and the loop ends once a
                    // source lies wholly after the destination.
                    while (!Pass0 && (Pass1 || endTime > SourceTo[j]))
                    {                        
                        if (Pass1)
                        {
                            // With NaN ignored, a NaN source sample is left out of the fold
                            // entirely, although the cursor still moves past it. Otherwise every
                            // overlapping sample is folded.
                            if (!_IsIgnoreNaN || (!double.IsNaN(Value) && !double.IsNaN(SourceData[j])))
                            {                                
                                switch (ReSampleAttribute)
                                {
                                    case ReTimingType.Maximum:
                                        {
                                            // Math.Max and Math.Min on double return NaN if either
                                            // argument is NaN, so when NaN is not ignored, one NaN
                                            // sample turns the slot into NaN.
                                            Value = Math.Max(Value, SourceData[j]);
                                            break;
                                        }
                                    case ReTimingType.Minimum:
                                        {
                                            Value = Math.Min(Value, SourceData[j]);
                                            break;
                                        }
                                    case ReTimingType.Incremental:
                                        {
                                            // The source interval is clipped to the destination
                                            // window. Only the covered share of its value is
                                            // added, so a source spread over two destinations is
                                            // split between them.
                                            long temp1 = SourceFrom[j];
                                            long temp2 = SourceTo[j];
                                            if (temp1 < startTime)
                                            {
                                                temp1 = startTime;
                                            }
                                            if (temp2 > endTime)
                                            {
                                                temp2 = endTime;
                                            }
                                            // Factor is the overlapping fraction of the source's
                                            // duration. For example, source [0,10) with value 6
                                            // against destination [5,20] overlaps 5 ticks, so
                                            // Factor is 0.5 and 3 is added.
                                            double Factor = ((double)(temp2 - temp1)) / ((double)(SourceTo[j] - SourceFrom[j]));
                                          
                                            if (double.IsNegativeInfinity(Value))
                                            {
                                                Value = 0;
                                            }
                                            if (double.IsNaN(Value))
                                            {
                                                Value = 0;
                                            }
                                            Value += (double)(SourceData[j] * Factor);
                                            break;
                                        }
                                    case ReTimingType.AverageArithmetic:
                                        {
                                            long temp1 = SourceFrom[j];
                                            long temp2 = SourceTo[j];
                                            if (temp1 < startTime)
                                            {
                                                temp1 = startTime;
                                            }
                                            if (temp2 > endTime)
                                            {
                                                temp2 = endTime;
                                            }
                                            long Divider2 = temp2 - temp1;
                                            //  Is the first time
                                            if (double.IsNegativeInfinity(Value))
                                            {
                                                Value = 0;
                                            }
                                            // This keeps a running mean weighted by the clipped
                                            // overlap duration. For example, value 4 over 5 ticks
                                            // and then 10 over 15 ticks gives (4·5+10·15)/20 =
                                            // 8.5. TotalDivideFactor starts at 0 for each slot, so
                                            // a seed taken from DestData is multiplied by zero on
                                            // the first fold; the earlier value is merged back in
                                            // later through _VolumeCounter.
                                            Value = ((double)Value * TotalDivideFactor) + ((double)SourceData[j] * Divider2);
                                            TotalDivideFactor += Divider2;
                                            Value = (double)Value / ((double)TotalDivideFactor);
                                            break;
                                        }
                                    case ReTimingType.AverageRMS:
                                        {
                                            long temp1 = SourceFrom[j];
                                            long temp2 = SourceTo[j];
                                            if (temp1 < startTime)
                                            {
                                                temp1 = startTime;
                                            }
                                            if (temp2 > endTime)
                                            {
                                                temp2 = endTime;
                                            }
                                            long Divider2 = (temp2 - temp1);
                                            //  Is the firts time.
                                            if (double.IsNegativeInfinity(Value))
                                            {
                                                Value = 0;
                                            }
                                            // This is the same running weighted mean as the
                                            // arithmetic case, but of squared values. The slot
                                            // therefore holds a mean square, and no square root is
                                            // taken in this method.
                                            Value = ((double)Value * TotalDivideFactor) + (((double)SourceData[j] * (double) SourceData[j]) * Divider2);
                                            TotalDivideFactor += Divider2;
                                            Value = (double)Value / ((double)TotalDivideFactor);
                                            break;
                                        }
                                    default:
                                        throw new NotSupportedException(ReSampleAttribute.ToString() + " is not supported");
                                }
                                
                            }
                            // Breaking here leaves j on a source interval that extends past
                            // endTime, so the next destination interval begins by examining it
                            // again.
                            if (NextPass)
                            {
                                break;
                            }
                            j++;
                            Pass0 = j >= SourceData.Count;
                        }
                        else if (DestFrom[I] >= SourceTo[j])
                        {
                            // The source ends at or before the destination starts, so it cannot
                            // overlap this destination or any later one, and it is dropped.
                            j++;
                            Pass0 = j >= SourceData.Count;
                        }

                        if (Pass0)
                        {
                            break;
                        }

                        // From the second candidate onward, overlap is tested with inclusive
                        // bounds, so a source that touches the destination at an endpoint is
                        // folded as well.
                        Pass1 = endTime >= SourceFrom[j] && !(startTime > SourceTo[j]);
                        NextPass = SourceTo[j] < endTime ? false : Pass1;
                    }
                    // Merging into an existing DestData happens here. Maximum and Minimum skip a
                    // slot whose accumulator is infinite; otherwise the accumulator already
                    // started from the old value, so combining the two again changes nothing else.
                    if (IsDestData)
                    {
                        switch (ReSampleAttribute)
                        {
                            case ReTimingType.Maximum:
                                {
                                    if (Double.IsInfinity(Value))
                                    {
                                        continue;
                                    }
                                    // Continue old value
                                    DestData[I] = Math.Max(Value, DestData[I]);
                                    break;
                                }
                            case ReTimingType.Minimum:
                                {
                                    if (Double.IsInfinity(Value))
                                    {
                                        continue;
                                    }
                                    // Continue old value
                                    DestData[I] = Math.Min(Value, DestData[I]);
                                    break;
                                }
                            case ReTimingType.Incremental:
                                {
                                    if (Double.IsNegativeInfinity(Value))
                                    {
                                        continue;
                                    }
                                    // The accumulator began at the old slot value, so assigning it
                                    // stores the old total plus the new shares. A NegativeInfinity
                                    // accumulator means the old slot was NegativeInfinity and
                                    // nothing overlapped, so the slot is left unchanged.
                                    DestData[I] = Value;
                                    break;
                                }
                            case ReTimingType.AverageArithmetic:
                            case ReTimingType.AverageRMS:
                                {
                                    // A slot with zero folded duration is left untouched.
                                    // Otherwise the old mean, weighted by _VolumeCounter[I], is
                                    // combined with the new one. For example, an old mean of 5
                                    // with weight 10 and a new mean of 8 over 30 ticks gives
                                    // (50+240)/40 = 7.25, and the weight becomes 40.
                                    if (TotalDivideFactor <= 0)
                                    {
                                        continue;
                                    }
                                    // Continue old value
                                    DestData[I] = ((DestData[I] * _VolumeCounter[I]) + (Value * TotalDivideFactor)) / (_VolumeCounter[I] + TotalDivideFactor);
                                    _VolumeCounter[I] += TotalDivideFactor;
                                    break;
                                }
                            default:
                                throw new NotSupportedException(ReSampleAttribute.ToString() + " is not supported");
                        }
                    }
                    else
                    {
                        // For a new list, a slot still holding the NegativeInfinity marker (no
                        // data folded) is stored as NaN, so the output always has one entry per
                        // destination interval.
                        if (!Double.IsNegativeInfinity(Value))
                        {                            
                            DestData.Add(Value);
                        }
                        else
                        {
                            DestData.Add(double.NaN);
                        }                       
                    }
                }
            }
            catch
            {
                // Any exception during the walk, such as an index past the end of a list, an
                // unsupported type or a missing VolumeCounter, yields an empty result. A
                // caller-supplied DestData is cleared in place, so partial results in it are lost
                // as well.
                if (DestData == null)
                {
                    DestData = new List<double>();
                }
                else
                {
                    DestData.Clear();
                }
            }
            return DestData;
        }
        /// <summary>
        /// Set the samples in the TimeStamp order.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="From"></param>
        /// <param name="To"></param>
        /// <param name="TimeStamp"></param>
        static public List<double> ReSample(List<double> Data, List<long> From, List<long> To, List<long> TimeStamp)
        {
            // The method turns interval data into point samples by walking TimeStamp and the
            // intervals together; both must be ascending. A timestamp before the current interval
            // gets NaN, one inside [From[j], To[j]) gets Data[j], and one at or past To[j]
            // advances j. For example, intervals [0,10) and [10,20) with values a and b, and
            // timestamps -5,5,15,25, give NaN, a, b, NaN.
            if (Data == null || From == null || To == null || TimeStamp == null)
            {
                return new List<double>();
            }
            // Mismatched lengths give an empty list rather than null or an exception, which
            // callers may read the same way as having no data.
            if (Data.Count != From.Count || Data.Count != To.Count)
            {
                return new List<double>();
            }
            List<double> Result = new List<double>(TimeStamp.Count);
            int j = 0;
            int i = 0;

            // Each pass either emits one value or advances j, so the loop ends after at most
            // TimeStamp.Count plus Data.Count passes.
            while (i < TimeStamp.Count && j < Data.Count)
            {
                long Time = TimeStamp[i];            
                if (Time<From[j])
                {                   
                    Result.Add(double.NaN);
                    i++;
                }
                else if (Time >= From[j] && Time<To[j])
                {                 
                    Result.Add(Data[j]);
                    i++;
                }
                else if (Time >= To[j])
                {
                    j++;
                }
            }
            // Fill NaN
            for (int m = i; m < TimeStamp.Count; m++)
            {
                Result.Add(double.NaN);
            }
            return Result;
        }
        // traditional
        public List<float> DataOfDifferentTimeVector(List<long> SourceFrom, List<long> SourceTo, List<float> SourceData, List<long> DestFrom, List<long> DestTo, ReTimingType ReSampleAttribute)
        {
            // This is the float counterpart of the double wrapper above: it passes null DestData
            // so that a fresh list is built.
            return DataOfDifferentTimeVector(SourceFrom, SourceTo, SourceData, DestFrom, DestTo, (List<float>)null, ReSampleAttribute);
        }

        // traditional
        public List<float> DataOfDifferentTimeVector(List<long> SourceFrom, List<long> SourceTo, List<float> SourceData, List<long> DestFrom, List<long> DestTo, List<float> DestData, ReTimingType ReSampleAttribute)
        {
            // The walk and overlap rules match the double overload. The differences are in the
            // averages: the first usable sample is taken directly, sums are computed in double and
            // cast back to float, and the merge also treats NegativeInfinity entries in DestData.
            bool IsDestData = DestData!=null;
            try 
            {
                if (!IsDestData)
                {
                    DestData = new List<float>(DestTo.Count);
                }
                int j = 0;
                for (int I = 0; I < DestFrom.Count; I++)
                {
                    long endTime = DestTo[I];
                    long startTime = DestFrom[I];
                    float Value = float.NaN;
                    long TotalDivideFactor = 0;
                    switch (ReSampleAttribute)
                    {
                        case ReTimingType.Maximum:
                            {
                                if (IsDestData)
                                {
                                    Value = DestData[I];
                                }
                                else
                                {
                                    Value = float.MinValue;
                                }
                                break;
                            }
                        case ReTimingType.Minimum:
                            {
                                if (IsDestData)
                                {
                                    Value = DestData[I];
                                }
                                else
                                {
                                    Value = float.MaxValue;
                                }
                                break;
                            }
                        case ReTimingType.Incremental:
                            {
                                if (IsDestData)
                                {
                                    Value = DestData[I];
                                }
                                else
                                {
                                    Value = float.NegativeInfinity;
                                }
                                break;
                            }
                        case ReTimingType.AverageArithmetic:
                        case ReTimingType.AverageRMS:
                            {
                                // If there is DestData we will use it
                                if (IsDestData)
                                {
                                    Value = DestData[I];
                                }
                                else
                                {
                                    Value = float.NegativeInfinity;
                                }
                                break;
                            }
                        default:
                            throw new NotSupportedException(ReSampleAttribute.ToString() + " is not supported");
                    }

                    // Get the first index to take
                    bool Pass0 = j >= SourceData.Count;
                    bool Pass1 = !Pass0 && (endTime > SourceFrom[j] && startTime < SourceTo[j]);
                    bool NextPass = Pass0 || SourceTo[j] < endTime ? false : Pass1;

                    while (!Pass0 && (Pass1 || endTime > SourceTo[j]))
                    {
                        if (Pass1)
                        {
                            if (!_IsIgnoreNaN || (!float.IsNaN(Value) && !float.IsNaN(SourceData[j])))
                            {                                
                                switch (ReSampleAttribute)
                                {
                                    case ReTimingType.Maximum:
                                        {
                                            Value = Math.Max(Value, SourceData[j]);
                                            break;
                                        }
                                    case ReTimingType.Minimum:
                                        {
                                            Value = Math.Min(Value, SourceData[j]);
                                            break;
                                        }
                                    case ReTimingType.Incremental:
                                        {
                                            long temp1 = SourceFrom[j];
                                            long temp2 = SourceTo[j];
                                            if (temp1 < startTime)
                                            {
                                                temp1 = startTime;
                                            }
                                            if (temp2 > endTime)
                                            {
                                                temp2 = endTime;
                                            }
                                            // Factor is computed in double even though the data is
                                            // float, and the added share is cast back to float
                                            // afterwards.
                                            double Factor = ((double)(temp2 - temp1)) / ((double)(SourceTo[j] - SourceFrom[j]));

                                            if (float.IsNegativeInfinity(Value))
                                            {
                                                Value = 0;
                                            }
                                            if (float.IsNaN(Value))
                                            {
                                                Value = 0;
                                            }
                                            Value += (float)(SourceData[j] * Factor);
                                            break;
                                        }
                                    case ReTimingType.AverageArithmetic:
                                        {
                                            long temp1 = SourceFrom[j];
                                            long temp2 = SourceTo[j];
                                            if (temp1 < startTime)
                                            {
                                                temp1 = startTime;
                                            }
                                            if (temp2 > endTime)
                                            {
                                                temp2 = endTime;
                                            }
                                            long Divider2 = temp2 - temp1;
                                            //  Is the first time
                                            if (!float.IsNegativeInfinity(Value))
                                            {
                                                // Once a value has been folded, the running weighted
                                                // mean is updated in double to limit float rounding,
                                                // then stored back as float.
                                                Value = (float)(((double)Value * (double)TotalDivideFactor) + ((double)SourceData[j] * (double)Divider2));
                                                TotalDivideFactor += Divider2;
                                                Value = (float)(((double)Value / ((double)TotalDivideFactor)));
                                            }
                                            else if (!float.IsNaN(SourceData[j]))
                                            {
                                                // The first sample that is not NaN starts the mean
                                                // directly with its own duration as the weight.
                                                // While the accumulator is still the
                                                // NegativeInfinity marker, a NaN sample is skipped
                                                // even when NaN is not ignored.
                                                Value = (float)((double)SourceData[j]);
                                                TotalDivideFactor += Divider2;
                                            }
                                            break;
                                        }
                                    case ReTimingType.AverageRMS:
                                        {
                                            long temp1 = SourceFrom[j];
                                            long temp2 = SourceTo[j];
                                            if (temp1 < startTime)
                                            {
                                                temp1 = startTime;
                                            }
                                            if (temp2 > endTime)
                                            {
                                                temp2 = endTime;
                                            }
                                            long Divider2 = (temp2 - temp1);
                                            //  Is the firts time.
                                            if (!float.IsNegativeInfinity(Value))
                                            {
                                                Value = (float)((double)Value * (double)TotalDivideFactor + (double)SourceData[j] * (double)SourceData[j] * (double)Divider2);
                                                TotalDivideFactor += Divider2;
                                                Value = (float)(((double)Value / ((double)TotalDivideFactor)));
                                            }
                                            else if (!float.IsNaN(SourceData[j]))
                                            {
                                                // The RMS accumulator starts from the first sample
                                                // squared, so, as in the double overload, the slot
                                                // ends up holding a mean square.
                                                Value = (float)((double)SourceData[j] * (double)SourceData[j]);
                                                TotalDivideFactor += Divider2;
                                            }
                                            break;
                                        }
                                    default:
                                        throw new NotSupportedException(ReSampleAttribute.ToString() + " is not supported");
                                }
                                
                            }
                            if (NextPass)
                            {
                                break;
                            }
                            j++;
                            Pass0 = j >= SourceData.Count;
                        }
                        else if (DestFrom[I] >= SourceTo[j])
                        {
                            j++;
                            Pass0 = j >= SourceData.Count;
                        }

                        if (Pass0)
                        {
                            break;
                        }

                        Pass1 = endTime >= SourceFrom[j] && !(startTime > SourceTo[j]);
                        NextPass = SourceTo[j] < endTime ? false : Pass1;
                    }
                    if (IsDestData)
                    {
                        switch (ReSampleAttribute)
                        {
                            case ReTimingType.Maximum:
                                {
                                    if (Single.IsInfinity(Value))
                                    {
                                        continue;
                                    }
                                    // Continue old value
                                    DestData[I] = Math.Max(Value, DestData[I]);
                                    break;
                                }
                            case ReTimingType.Minimum:
                                {
                                    if (Single.IsInfinity(Value))
                                    {
                                        continue;
                                    }
                                    // Continue old value
                                    DestData[I] = Math.Min(Value, DestData[I]);
                                    break;
                                }
                            case ReTimingType.Incremental:
                                {
                                    if (Single.IsNegativeInfinity(Value))
                                    {
                                        continue;
                                    }
                                    DestData[I] = Value;
                                    break;
                                }
                            case ReTimingType.AverageArithmetic:
                            case ReTimingType.AverageRMS:
                                {
                                    // A slot is skipped when nothing was folded, either because no
                                    // duration was added or because the accumulator never left the
                                    // marker.
                                    if (TotalDivideFactor <= 0 || Single.IsNegativeInfinity(Value))
                                    {
                                        continue;
                                    }
                                    // Continue old value
                                    if (Single.IsNegativeInfinity(DestData[I]))
                                    {
                                        // An existing NegativeInfinity entry is counted as zero in
                                        // the weighted merge, while _VolumeCounter[I] still
                                        // appears in the divisor.
                                        DestData[I] = (Value * TotalDivideFactor) / (_VolumeCounter[I] + TotalDivideFactor);
                                    }
                                    else
                                    {
                                        DestData[I] = ((DestData[I] * _VolumeCounter[I]) + (Value * TotalDivideFactor)) / (_VolumeCounter[I] + TotalDivideFactor);
                                    }
                                    _VolumeCounter[I] += TotalDivideFactor;
                                    break;
                                }
                            default:
                                throw new NotSupportedException(ReSampleAttribute.ToString() + " is not supported");
                        }
                    }
                    else
                    {
                        // As in the double overload, a slot still holding the marker is stored as
                        // NaN.
                        if (!Single.IsNegativeInfinity(Value))
                        {
                            DestData.Add(Value);
                        }
                        else
                        {
                            DestData.Add(float.NaN);
                        }
                        
                    }
                }
            }
            catch 
            {
                // Same failure rule as the double overload: the returned list is empty, and a
                // supplied DestData is cleared.
                if (DestData ==null )
                {
                    DestData = new List<float>();
                }
                else
                {
                    DestData.Clear();
                }
            }
            return DestData;
        }
        /// <summary>
        /// Set the samples in the TimeStamp order.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="From"></param>
        /// <param name="To"></param>
        /// <param name="TimeStamp"></param>
        static public List<float> ReSample(List<float> Data, List<long> From, List<long> To, List<long> TimeStamp)
        {
            // This is the float version of the interval-to-timestamp mapping above, with the same
            // ordering rules, NaN gaps and empty-list result on invalid input.
            if (Data == null || From == null || To == null || TimeStamp == null)
            {
                return new List<float>();
            }
            if (Data.Count != From.Count || Data.Count != To.Count)
            {
                return new List<float>();
            }
            List<float> Result = new List<float>(TimeStamp.Count);
            int j = 0;
            int i = 0;

            while (i < TimeStamp.Count && j < Data.Count)
            {
                long Time = TimeStamp[i];
                if (Time < From[j])
                {
                    Result.Add(Single.NaN);
                    i++;
                }
                else if (Time >= From[j] && Time < To[j])
                {
                    Result.Add(Data[j]);
                    i++;
                }
                else if (Time  >= To[j])
                {
                    j++;
                }
            }        
            // Fill NaN
            for (int m = i; m < TimeStamp.Count; m++)
            {
                Result.Add(Single.NaN);
            }
            return Result;
        }

        /// <summary>
        /// Compute values avarage weighted by Time.
        /// </summary>
        /// <param name="SourceFrom"></param>
        /// <param name="SourceTo"></param>
        /// <param name="SourceAmpData"></param>
        /// <param name="SourceAngData"></param>
        /// <param name="DestFrom"></param>
        /// <param name="DestTo"></param>
        /// <param name="DestData"></param>
        /// <param name="ReSampleAttribute"></param>
        /// <returns></returns>
        public List<VectorValues> DataOfDifferentTimeVectorForAngleGraphs(List<long> SourceFrom, List<long> SourceTo, List<float> SourceAmpData, List<float> SourceAngData, List<long> DestFrom, List<long> DestTo, List<VectorValues> DestData, ReTimingType ReSampleAttribute)
        {
            // AverageAngle is the only type supported here. Each destination slot collects the
            // sums of amplitude·sin(angle) and amplitude·cos(angle) over the source samples that
            // overlap it. Dividing by a count is left to the consumer of VectorValues. The overlap
            // walk and the forward-only cursor behave exactly as in DataOfDifferentTimeVector.
            bool IsDestData = (DestData != null);
            try
            {
                if (!IsDestData)
                {
                    DestData = new List<VectorValues>(DestTo.Count);
                }
                int j = 0;
                for (int I = 0; I < DestFrom.Count; I++)
                {
                    long endTime = DestTo[I];
                    long startTime = DestFrom[I];
                    VectorValues Value = new VectorValues();
                    long TotalDivideFactor = 0;
                    switch (ReSampleAttribute)
                    {
                        case ReTimingType.AverageAngle:
                            {
                                if (IsDestData)
                                {
                                    Value = DestData[I];
                                }
                                else
                                {
                                    // A null accumulator means "nothing folded yet", and a slot
                                    // that stays null is stored as null. A seed taken from
                                    // DestData is the existing object itself, so later additions
                                    // change that object in place.
                                    Value = null;
                                }
                                break;
                            }
                        default:
                            throw new NotSupportedException(ReSampleAttribute.ToString() + " is not supported");                            
                    }

                    // Get the first index to take
                    bool Pass0 = j >= SourceAmpData.Count;
                    bool Pass1 = !Pass0 && (endTime > SourceFrom[j] && startTime < SourceTo[j]);
                    bool NextPass = Pass0 || SourceTo[j] < endTime ? false : Pass1;

                    while (!Pass0 && (Pass1 || endTime > SourceTo[j]))
                    {
                        if (Pass1)
                        {
                            // Math.Sin and Math.Cos take radians, so SourceAngData is used as
                            // angles in radians.
                            if (!_IsIgnoreNaN || (!float.IsNaN(SourceAmpData[j]) && !float.IsNaN(SourceAngData[j]) ))
                            {
                                switch (ReSampleAttribute)
                                {
                                    case ReTimingType.AverageAngle:
                                        {
                                            long temp1 = SourceFrom[j];
                                            long temp2 = SourceTo[j];
                                            if (temp1 < startTime)
                                            {
                                                temp1 = startTime;
                                            }
                                            if (temp2 > endTime)
                                            {
                                                temp2 = endTime;
                                            }
                                            if (Value != null )
                                            {
                                                // Every overlapping sample adds its full components,
                                                // however much of it falls inside the destination
                                                // window; unlike the averages above, there is no
                                                // weighting by duration.
                                                Value.SumSinValue += SourceAmpData[j] * Math.Sin(SourceAngData[j]);
                                                Value.SumCosValue += SourceAmpData[j] * Math.Cos(SourceAngData[j]);
                                            }
                                            else if (!float.IsNaN(SourceAmpData[j]) && !float.IsNaN(SourceAngData[j]))
                                            {
                                                // A new accumulator is started only from a sample
                                                // whose amplitude and angle are both numbers, so
                                                // with NaN not ignored, a NaN sample can join an
                                                // existing sum but cannot start one.
                                                Value = new VectorValues {SumSinValue = SourceAmpData[j] * Math.Sin(SourceAngData[j]), SumCosValue = SourceAmpData[j] * Math.Cos(SourceAngData[j])};
                                            }
                                            break;
                                        }
                                    default:
                                        throw new NotSupportedException(ReSampleAttribute.ToString() + " is not supported");
                                }
                            }
                            if (NextPass)
                            {
                                break;
                            }
                            j++;
                            Pass0 = j >= SourceAmpData.Count;
                        }
                        else if (DestFrom[I] >= SourceTo[j])
                        {
                            j++;
                            Pass0 = j >= SourceAmpData.Count;
                        }

                        if (Pass0)
                        {
                            break;
                        }

                        Pass1 = endTime >= SourceFrom[j] && !(startTime > SourceTo[j]);
                        NextPass = SourceTo[j] < endTime ? false : Pass1;
                    }
                    if (IsDestData)
                    {
                        switch (ReSampleAttribute)
                        {
                            case ReTimingType.AverageAngle:
                                {
                                    // A null accumulator leaves the existing entry as it was;
                                    // otherwise the slot receives the accumulated object.
                                    if (Value != null)
                                    {
                                        // Continue old value
                                        DestData[I] = Value;

                                        _VolumeCounter[I] += TotalDivideFactor;
                                    }
                                    break;
                                }
                            default:
                                throw new NotSupportedException(ReSampleAttribute.ToString() + " is not supported");
                        }
                    }
                    else
                    {
                        if (Value !=null)
                        {
                            DestData.Add(Value);
                        }
                        else
                        {
                            DestData.Add(null);
                        }
                    }
                }
            }
            catch
            {
                if (DestData == null)
                {
                    DestData = new List<VectorValues>();
                }
                else
                {
                    DestData.Clear();
                }
            }
            return DestData;
        }

        /// <summary>
        /// Set the samples in the TimeStamp order.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="FromTo"></param>
        /// <param name="TimeStamp"></param>
        static public List<float> ReSample(List<float> Data, List<long> FromTo, List<long> TimeStamp)
        {
            // Here the intervals share boundaries: interval j runs from FromTo[j] to FromTo[j+1],
            // so FromTo must hold exactly one more entry than Data. For example, FromTo 0,10,20
            // with values a and b maps timestamps 5 and 15 to a and b.
            if (Data == null || FromTo == null || TimeStamp == null)
            {
                return new List<float>();
            }
            // A boundary count that does not match gives an empty list.
            if (Data.Count != FromTo.Count - 1)
            {
                return new List<float>();
            }
            List<float> Result = new List<float>(TimeStamp.Count);
            int j = 0;
            int i = 0;

            while (i < TimeStamp.Count && j < Data.Count)
            {
                if (TimeStamp[i] < FromTo[j])
                {
                    Result.Add(Single.NaN);
                    i++;
                }
                else if (TimeStamp[i] >= FromTo[j] && TimeStamp[i] < FromTo[j + 1])
                {
                    Result.Add(Data[j]);
                    i++;
                }
                else if (TimeStamp[i] >= FromTo[j + 1])
                {
                    j++;
                }
            }
            // Fill NaN
            for (int m = i; m < TimeStamp.Count; m++)
            {
                Result.Add(Single.NaN);
            }
            return Result;
        }
       

        /// <summary>
        /// Interpolate the times according the time vector and shifting time.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="From"></param>
        /// <param name="To"></param>
        /// <param name="TimeStamp"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        static public List<float> ReSample(List<float> Data, long[] From, long[] To, List<long> TimeStamp, ReTimingType Type)
        {
            // Unlike the other ReSample overloads, this one returns null on invalid input and uses
            // inclusive interval ends. Intervals that no timestamp falls into are not dropped:
            // their Maximum or Minimum is carried into the next emitted value, so peaks between
            // timestamps survive.
            if (Data == null || From == null || To == null || TimeStamp == null)
            {
                return null;
            }
            if (Data.Count != From.Length || From.Length != To.Length)
            {
                return null;
            }
            List<float> Result = new List<float>(TimeStamp.Count);
            int j = 0;
            // The interval cursor first moves to the first interval that ends at or after the
            // first timestamp, so earlier intervals are never read.
            while (j < To.Length - 1 && TimeStamp[0] > To[j])
            {
                j++;
            }
            int i = 0;
            bool Temp = false;
            float TempValue;
            switch (Type)
            {
                case ReTimingType.Maximum:
                    {
                        TempValue = Single.MinValue;
                        break;
                    }
                case ReTimingType.Minimum:
                    {
                        TempValue = Single.MaxValue;
                        break;
                    }
                default:
                    throw new NotSupportedException(Type.ToString() + " is not supported");
            }
            // LastUpdated remembers the interval last emitted, so that stepping past it does not
            // fold its value a second time into the pending result.
            int LastUpdated = 0;
            while (i < TimeStamp.Count)
            {
                if (TimeStamp[i] < From[j])
                {                    
                    Result.Add(Single.NaN);
                    i++;
                }
                else if (TimeStamp[i] <= To[j])
                {                    
                    // When intervals were skipped since the last emission, their folded extreme is
                    // combined with the current interval. For example, with intervals [0,5],
                    // [10,15], [20,25], values 1, 9, 3, Maximum and timestamps 3 and 22, the
                    // output is 1 and then max(9,3) = 9.
                    if (Temp)
                    {
                        switch (Type)
                        {
                            case ReTimingType.Maximum:
                                {
                                    Result.Add(Math.Max(TempValue, Data[j]));
                                    break;
                                }
                            case ReTimingType.Minimum:
                                {
                                    Result.Add(Math.Min(TempValue, Data[j]));
                                    break;
                                }
                            default:
                                throw new NotSupportedException(Type.ToString() + " is not supported");
                        }
                    }
                    else
                    {
                        Result.Add(Data[j]);
                    }
                    Temp = false;
                    switch (Type)
                    {
                        case ReTimingType.Maximum:
                            {
                                TempValue = Single.MinValue;
                                break;
                            }
                        case ReTimingType.Minimum:
                            {
                                TempValue = Single.MaxValue;
                                break;
                            }
                        default:
                            TempValue = 0;
                            break;
                    }
                    i++;
                    LastUpdated = j;
                }
                else if (j<Data.Count-1)
                {   
                    // The timestamp lies past this interval, so the interval's value is held in
                    // TempValue and Temp records that something is pending, unless this interval
                    // was already emitted.
                    if (LastUpdated!=j)
                    {
                        switch (Type)
                        {
                            case ReTimingType.Maximum:
                                {
                                    TempValue = Math.Max(TempValue, Data[j]);
                                    break;
                                }
                            case ReTimingType.Minimum:
                                {
                                    TempValue = Math.Min(TempValue, Data[j]);
                                    break;
                                }
                            default:
                                throw new NotSupportedException(Type.ToString() + " is not supported");                                
                        }
                        Temp = true;
                    }
                    j++;
                }
                else
                {                    
                    // Past the last interval, the first such timestamp receives any pending folded
                    // value and every later one gets NaN.
                    if (Temp)
                    {
                        Result.Add(TempValue);
                        Temp = false;
                        switch (Type)
                        {
                            case ReTimingType.Maximum:
                                {
                                    TempValue = Single.MinValue;
                                    break;
                                }
                            case ReTimingType.Minimum:
                                {
                                    TempValue = Single.MaxValue;
                                    break;
                                }
                            default:
                                TempValue = 0;
                                break;
                        }
                    }
                    else
                    {
                        Result.Add(Single.NaN);
                    }
                    i++;
                }
            }
            return Result;
        }       
        /// <summary>
        /// Get the Average values from the Data according to the Guide.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Guide"></param>  
        /// <returns></returns>
        public float[] InterpolateAvarageByGuide(float[] Data, 
                                                 long[] Time, 
                                                 int[] Guide)
        {
            // Guide entries give, per output point, a number of consecutive point-to-point steps.
            // Each step contributes the mean of its two end values weighted by its time span, so a
            // group yields the time-weighted average over its span, as with trapezoids.
            // Consecutive groups share their boundary point. A zero entry copies one data point
            // unchanged.
            List<float> Result = new List<float>(Guide.Length);
            int DataCount = 0;
            for (int I=0;I<Guide.Length;I++)
            {
                // First index    
                double Value = Double.NaN;   
                long TotalTimeGap = 0;
                if (Guide[I] == 0)
                {
                    Result.Add(Data[DataCount]);
                    DataCount++;
                    continue;
                }
                // Secound and more index
                for (int J = 0; J < Guide[I]; J++)
                {
                    // For example, Data 2,4,6 at times 0,10,30 with Guide [2]: the steps give 3·10
                    // and 5·20, and the result is 130/30 ≈ 4.33.
                    double DataSum = (((double)Data[DataCount] + (double)Data[DataCount + 1]) / 2.0);

                    // With NaN ignored, a step that has a NaN end is dropped together with its
                    // time span. If every step in a group is dropped, Value stays NaN and the
                    // group's result is NaN.
                    if (_IsIgnoreNaN && double.IsNaN(DataSum))
                    {
                        DataCount++;
                        continue;
                    }

                    if (double.IsNaN(Value) && (_IsIgnoreNaN || J == 0))
                    {
                        Value = 0;
                    }
                    long GapTimePoints = Time[DataCount + 1] - Time[DataCount];

                    DataCount++;
                    Value += DataSum * GapTimePoints;
                    
                    TotalTimeGap += GapTimePoints;
                }

                // TotalTimeGap holds only the spans that were counted, so dropped steps do not
                // dilute the average.
                Result.Add((float)(Value /  TotalTimeGap));

                // Before a zero entry, the shared boundary point is stepped over, so the copied
                // sample is the point after this group's last point.
                if (I!=Guide.Length-1 && Guide[I+1]==0)
                {
                    DataCount++;
                }               
            }
            return Result.ToArray();
        }
        /// <summary>
        /// Get the Avarage values from the Data according to the Guide.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Guide"></param>     
        /// <returns></returns>
        public float[] InterpolateMaxByGuide(float[] Data, int[] Guide)
        {
            // Each positive Guide entry reduces that many consecutive items to their maximum,
            // starting where the previous group stopped. A zero entry copies a single item. Before
            // a zero entry, one extra item is stepped over, mirroring the shared boundary point in
            // InterpolateAvarageByGuide.
            List<float> Result = new List<float>(Guide.Length);
            int DataCount = 0;
            for (int I = 0; I < Guide.Length; I++)
            {
                // First index                
                float Value = float.MinValue;
                if (Guide[I] == 0)
                {
                    Value = Data[DataCount];
                }
                else
                {
                    // Math.Max on float returns NaN when an argument is NaN, so a NaN first item
                    // makes Value NaN. In the ignore-NaN path, that NaN is then replaced by the
                    // first later item that is a number.
                    Value = Math.Max(Value, Data[DataCount]);
                    // Secound and more index
                    for (int J = 0; J < Guide[I] - 1; J++)
                    {
                        // With NaN ignored, NaN items are skipped, and a group made only of NaN
                        // items yields NaN. Otherwise a single NaN makes the whole group NaN.
                        if (_IsIgnoreNaN)
                        {
                            DataCount++;
                            if (float.IsNaN(Value) && !float.IsNaN(Data[DataCount]))
                            {
                                Value = Data[DataCount];
                            }
                            if (!float.IsNaN(Data[DataCount]))
                            {
                                Value = Math.Max(Value, Data[DataCount]);
                            }
                        }
                        else
                        {
                            DataCount++;
                            Value = Math.Max(Value, Data[DataCount]);
                        }
                    }
                   
                    // This is the extra step before a zero entry; the step that follows the Add
                    // then moves to the item the zero entry copies.
                    if (I!=Guide.Length-1 && Guide[I+1]==0)
                    {
                        DataCount++;
                    }
                }
                Result.Add(Value);
                // Move to the next data for the next guide
                DataCount++;
            }
            return Result.ToArray();
        }    
        /// <summary>
        /// Get the Avarage values from the Data according to the Guide.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Guide"></param>     
        /// <returns></returns>
        public float[] InterpolateMinByGuide(float[] Data, int[] Guide)
        {
            List<float> Result = new List<float>(Guide.Length);
            int DataCount = 0;
            for (int I = 0; I < Guide.Length; I++)
            {
                // First index                
                float Value = float.MaxValue;
                if (Guide[I] == 0)
                {
                    Value = Data[DataCount];
                }
                else 
                {
                    Value = Math.Min(Value, Data[DataCount]);
                    // Secound and more index
                    for (int J = 0; J < Guide[I] - 1; J++)
                    {
                        if (_IsIgnoreNaN)
                        {
                            DataCount++;
                            if (float.IsNaN(Value) && !float.IsNaN(Data[DataCount]))
                            {
                                Value = Data[DataCount];
                            }
                            if (!float.IsNaN(Data[DataCount]))
                            {
                                Value = Math.Min(Value, Data[DataCount]);
                            }
                        }
                        else
                        {
                            DataCount++;
                            Value = Math.Min(Value, Data[DataCount]);
                        }
                    }
                    if (I != Guide.Length - 1 && Guide[I + 1] == 0)
                    {
                        DataCount++;
                    }                   
                }
                Result.Add(Value);
                // Move to the next data for the next guide
                DataCount++;
            }
            return Result.ToArray();
        }

        /// <summary>
        /// Get the Min &amp; Max values according to the Guide.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Guide"></param>
        /// <param name="MaxData"></param>
        /// <param name="MinData"></param>        
        public void InterpolateMinMaxByGuide(List<float> Data, List<int> Guide, out List<float> MaxData, out List<float> MinData)
        {
            // Null Data leaves both outputs null. This is the same group walk as
            // InterpolateMaxByGuide and InterpolateMinByGuide, but it computes both extremes in a
            // single pass over the data.
            MaxData = null;
            MinData = null;
            if (Data == null)
            {
                return;
            }
            // Without a guide, nothing is reduced: both outputs refer to the caller's own Data
            // list, not copies of it.
            if (Guide == null)
            {
                MaxData = Data;
                MinData = Data;
                return;
            }
            List<float> TempMaxData = new List<float>();
            List<float> TempMinData = new List<float>();
            int DataCount = 0;
            for (int I = 0; I < Guide.Count; I++)
            {
                // First index                
                float ValueMin = float.MaxValue;
                float ValueMax = float.MinValue;
                if (Guide[I] == 0)
                {
                    ValueMin = Data[DataCount];
                    ValueMax = Data[DataCount];
                }
                else
                {                    
                    // Each extreme uses its own NaN replacement, so after a NaN first item, both
                    // MinData and MaxData take the first later value that is a number.
                    ValueMin = Math.Min(ValueMin, Data[DataCount]);
                    ValueMax = Math.Max(ValueMax, Data[DataCount]);
                    // Secound and more index
                    for (int J = 0; J < Guide[I] - 1; J++)
                    {
                        if (_IsIgnoreNaN)
                        {
                            DataCount++;
                            if (float.IsNaN(ValueMax) && !float.IsNaN(Data[DataCount]))
                            {
                                ValueMax = Data[DataCount];
                            }
                            if (float.IsNaN(ValueMin) && !float.IsNaN(Data[DataCount]))
                            {
                                ValueMin = Data[DataCount];
                            }
                            if (!float.IsNaN(Data[DataCount]))
                            {
                                ValueMin = Math.Min(ValueMin, Data[DataCount]);
                            }
                            if (!float.IsNaN(Data[DataCount]))
                            {
                                ValueMax = Math.Max(ValueMax, Data[DataCount]);
                            }
                        }
                        else
                        {
                            DataCount++;
                            ValueMin = Math.Min(ValueMin, Data[DataCount]);
                            ValueMax = Math.Max(ValueMax, Data[DataCount]);                        
                        }
                    }
                    if (I != Guide.Count - 1 && Guide[I + 1] == 0)
                    {
                        DataCount++;
                    }   
                }
                TempMinData.Add(ValueMin);
                TempMaxData.Add(ValueMax);
                // Move to the next data for the next guide
                DataCount++;
            }
            MinData = TempMinData;
            MaxData = TempMaxData;
        }
        /// <summary>
        /// Get the Avarage values from the Data according to the Guide.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Guide"></param>     
        /// <returns></returns>
        public List<float> InterpolateSumByGuide(List<float> Data, List<int> Guide)
        {
            // Each positive Guide entry sums that many consecutive items, and each item is
            // consumed once. The sum is built in double and then cast to float. For example, Data
            // 1,2,3,4 with Guide [3,1] gives 6 and 4. A null guide returns the caller's Data list
            // itself.
            if (Data == null)
            {
                return null;
            }
            if (Guide == null)
            {
                return Data;
            }
            List<float> Result = new List<float>();
            int DataCount = 0;
            for (int I = 0; I < Guide.Count; I++)
            {
                // First index                
                double Value = 0;
                // A zero entry copies the current item but does not advance DataCount, so the next
                // group starts at that same item and includes it again.
                if (Guide[I] == 0)
                {
                    Value = Data[DataCount];                    
                }
                else
                {
                    // Secound and more index
                    for (int J = 0; J < Guide[I]; J++)
                    {
                        // With NaN ignored, NaN items count as zero, and a group made only of NaN
                        // items sums to 0 rather than NaN.
                        if (_IsIgnoreNaN)
                        {
                            if (!float.IsNaN(Data[DataCount]))
                            {
                                Value += Data[DataCount];
                            }
                        }
                        else
                        {                            
                            Value += Data[DataCount];
                        }
                        DataCount++;
                        
                    }
                }
                Result.Add((float)Value);
            }
            return Result;
        }
        /// <summary>
        /// The caller supplies the per-slot weights that the averaging merges read and update. Keep
        /// the same list together with the same DestData across calls, or the weighted means will
        /// be computed with the wrong weights.
        /// </summary>
        public List<long> VolumeCounter
        {
            get 
            {
                return _VolumeCounter;
            }
            set
            {
                _VolumeCounter = value;
            }
        }
        
        // Shifting And Sampling (Floating collector)
        /// <summary>
        /// This sample requires that StartTime.Count == EndTime.Count
        /// Description:
        /// Building a new sampling with the same number of depths, with the
        /// sampling that is favored by the following logic:
        /// first the find the Center of the interval, then look forward for all
        /// the values and take the lowest value that is larger then the center time.
        /// 1
        ///    2        Time Line
        ///        3
        ///         4
        ///             5   
        /// To be more clear, the middle of 1, would be in the middle of 2, they are different
        /// So after this function the middle of 1 would be 2.        
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <param name="ActualSamples"></param>
        /// <returns>ShiftedVector</returns>
        public static List<long> GetShiftedSampleVector(List<long> StartTime, List<long> EndTime, List<long> ActualSamples)
        {
            // For each interval, this picks the actual sample time inside it, ends included, that
            // is closest to the interval's centre. If no sample falls inside, the centre itself is
            // used. Each interval scans all of ActualSamples, so the cost is the number of
            // intervals times the number of samples. The result has one entry per interval and is
            // meant to be passed as ShiftedSampels to SampleData.
            if (StartTime == null)
            {
                throw new ArgumentNullException("StartTime");
            }
            if (EndTime == null)
            {
                throw new ArgumentNullException("EndTime");
            }
            if (ActualSamples == null)
            {
                throw new ArgumentNullException("ActualSamples");
            }
            if (StartTime.Count != EndTime.Count)
            {
                throw new ArgumentException("StartTime.Count != EndTime.Count");
            }

            // NOTES:
            // 1. Sample Vector is incereasing and equals size to "StartTime"
            // Shifted Vector according the actual sample counted from the dataUTCStartTimev (0-59) in minute-dG,10 in cycle
            // 2. Able to find the ShiftedVector if there is any dG.
            List<long> ShiftedVector = new List<long>(StartTime.Count);
            for (int i = 0; i < StartTime.Count; i++)
            {
                // Center of the time (smooth)
                long CenterTime = StartTime[i] + ((EndTime[i] - StartTime[i]) / 2);
                // The centre comes from integer division, so it rounds toward zero; for example,
                // the interval [0,9] has centre 4. For the interval [0,10] with samples 3, 6 and
                // 12, the centre is 5, 12 lies outside, and 6 wins with distance 1.
                long MinDistance = long.MaxValue;
                long ActualTime = CenterTime;
                
                for (int j = 0;j < ActualSamples.Count; j++)
                {
                    // Check if the ActualSamples is in the interval
                    if (ActualSamples[j] >= StartTime[i] && ActualSamples[j] <= EndTime[i])
                    {                        
                        long NewDistance = Math.Abs(CenterTime - ActualSamples[j]);
                        // if Distance is Smaller then the previous update the Value - this is taking samples from different dG.
                        if (MinDistance > NewDistance)
                        {
                            // The comparison is strict, so when two samples are equally close, the
                            // one earlier in ActualSamples is kept.
                            ActualTime = ActualSamples[j];
                            MinDistance = NewDistance;
                        }
                    }
                }
                ShiftedVector.Add(ActualTime);
            }
            return ShiftedVector; 
        }
        /// <summary>
        /// Sample Data
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Start"></param>
        /// <param name="End"></param>
        /// <param name="ShiftedSampels"></param>
        /// <param name="TargetSamples"></param>
        /// <returns></returns>
        public static List<float> SampleData(List<float> Data, List<long> Start, List<long> End, List<long> ShiftedSampels, List<long> TargetSamples)
        {
            // Data, Start, End and ShiftedSampels are parallel lists, one entry per interval. Each
            // target time is placed in its interval and then interpolated toward the neighbouring
            // interval's representative time. The output has exactly one value per entry in
            // TargetSamples.
            List<float> Out = new List<float>(TargetSamples.Count);
            // data was cut because it's U (utc end) is smaller then the start of the first data set
            int offset = 0;
            // offset only moves forward and the search starts from it, so TargetSamples must be
            // ascending. A target that was not found leaves offset unchanged for the next target.
            for (int i = 0; i < TargetSamples.Count; i++)
            {
                long time = TargetSamples[i];
                bool Ignore = true;
                // Find in interval                
                for (int j = offset; j < Start.Count; j++)
                {
                    // Find the interval for the data
                    if (time >= Start[j] && time <= End[j])
                    {
                        Ignore = false;
                        offset = j;
                        break;
                    }
                }
                // Nan (The interval was not found)
                if (Ignore)
                {
                    // A target outside every remaining interval, ends included, gets NaN instead
                    // of a value from the nearest interval.
                    Out.Add(Single.NaN);
                }
                else
                {                    
                    // The interval's representative time decides which neighbour to interpolate
                    // toward: the next interval when the target is later than it, and the previous
                    // one otherwise.
                    long index = ShiftedSampels[offset];
                    // less or equal than left! the value is the same-im the left point
                    if ((offset == 0) && (time <= index))
                    {
                        // In the first interval, at or before its representative time, there is no
                        // earlier neighbour, so the interval's own value is held.
                        Out.Add(Data[offset]);
                        continue;
                    }
                    // greater then (or equal to) right! the value is the same-im the right point
                    if ((time >= index) && (offset == Start.Count - 1))
                    {
                        // In the last interval, at or after its representative time, there is no
                        // later neighbour, so the interval's own value is held.
                        Out.Add(Data[offset]);
                        continue;
                    }
                    // But sure that this is not the last index
                    if (time > index)
                    {
                        // for constant gaps
                        // de Interpolator - when there's a gap in realDG but the graphsdataSmallerInterval is bigger
                        // and i'm on edgeing on end sample and next data hasn't started yet, interpolate is abandone
                        if (Start[offset + 1] - End[offset] < MAX_GAP_FOR_CONNECTING_POINTS)
                        {
                            // Contines data between n-1,n+1 -> interpolate     
                            float interpolatedValue = SingleLinearInterpolateIgnoreNaN(index, Data[offset], ShiftedSampels[offset + 1], Data[offset + 1], time);
                            // For example, with intervals [0,10] and [10,20], representative times
                            // 5 and 15, values 2 and 4, and target 8: the gap is 0, so the result
                            // is (4·3+2·7)/10 = 2.6.
                            Out.Add(interpolatedValue);
                            continue;
                        }
                        else
                        {
                            // Only continues data between n-1,n -> no interpolate 
                            Out.Add(Data[offset]);
                            continue;
                        }
                    }
                    else
                    {
                        // A target exactly at the representative time also arrives here; the
                        // interpolation then returns Data[offset] exactly. A gap at or above
                        // MAX_GAP_FOR_CONNECTING_POINTS holds the value instead.
                        if (Start[offset] - End[offset - 1] < MAX_GAP_FOR_CONNECTING_POINTS)
                        {
                            // Contines data between n-1,n -> interpolate 
                            float interpolatedValue = SingleLinearInterpolateIgnoreNaN(ShiftedSampels[offset - 1], Data[offset - 1], ShiftedSampels[offset], Data[offset], time);
                            Out.Add(interpolatedValue);
                            continue;
                        }
                        else
                        {
                            // Only continues data between n-1,n -> no interpolate 
                            Out.Add(Data[offset]);
                            continue;
                        }

                    }
                }
            }
            return Out;
        }

        /// <summary>
        /// for float.
        /// </summary>
        /// <param name="LeftTime"></param>
        /// <param name="LeftValue"></param>
        /// <param name="RightTime"></param>
        /// <param name="RightValue"></param>
        /// <param name="WantedTime"></param>
        /// <returns></returns>
        static private float SingleLinearInterpolate(long LeftTime, float LeftValue, long RightTime, float RightValue, long WantedTime)
        {
            // Each value is weighted by how near WantedTime is to it. For example, left (0,2),
            // right (10,4) and time 3 give (4·3+2·7)/10 = 2.6.
            double Result = (RightValue * (WantedTime - LeftTime)) + (LeftValue * (RightTime - WantedTime));
            Result /= (RightTime - LeftTime);
            return (float)Result;
        }
        /// <summary>
        /// for float and ignore NaN values.
        /// </summary>
        /// <param name="LeftTime"></param>
        /// <param name="LeftValue"></param>
        /// <param name="RightTime"></param>
        /// <param name="RightValue"></param>
        /// <param name="WantedTime"></param>
        /// <returns></returns>
        static private float SingleLinearInterpolateIgnoreNaN(long LeftTime, float LeftValue, long RightTime, float RightValue, long WantedTime)
        {
            // it's all the same data
            if (LeftTime == RightTime)
            {
                // Equal times would make the divisor zero, so the left value is returned instead.
                return LeftValue;
            }

            double Result = (RightValue * (WantedTime - LeftTime)) + (LeftValue * (RightTime - WantedTime));
            // A NaN result can only come from a NaN value here, so the other endpoint is returned;
            // if both endpoints are NaN, the result is NaN.
            if (double.IsNaN(Result))
            {
                if (float.IsNaN(RightValue))
                {
                    return LeftValue;
                }
                else
                {
                    return RightValue;
                }
            }
            Result /= (RightTime - LeftTime);
            return (float)Result;
        }

        /// <summary>
        /// For floats
        /// </summary>
        /// <param name="LeftTime"></param>
        /// <param name="LeftValue"></param>
        /// <param name="RightTime"></param>
        /// <param name="RightValue"></param>
        /// <returns></returns>
        static private float SingleMaximumInterpolate(long LeftTime, float LeftValue, long RightTime, float RightValue)
        {
            // Math.Max on float returns NaN when either argument is NaN; the IgnoreNaN variant
            // below returns the non-NaN argument instead.
            float Result = Math.Max(LeftValue, RightValue);
            return Result;
        }
        /// <summary>
        /// For floats that ignore NaN values
        /// </summary>
        /// <param name="LeftTime"></param>
        /// <param name="LeftValue"></param>
        /// <param name="RightTime"></param>
        /// <param name="RightValue"></param>
        /// <returns></returns>
        static private float SingleMaximumInterpolateIgnoreNaN(long LeftTime, float LeftValue, long RightTime, float RightValue)
        {
            // When exactly one argument is NaN, the other one is returned; the result is NaN only
            // if both are NaN.
            float Result = Math.Max(LeftValue, RightValue);
            if (float.IsNaN(Result))
            {
                if (float.IsNaN(RightValue))
                {
                    return LeftValue;
                }
                else
                {
                    return RightValue;
                }
            }
            return Result;
        }
        
        /// <summary>
        /// For floats
        /// </summary>
        /// <param name="LeftTime"></param>
        /// <param name="LeftValue"></param>
        /// <param name="RightTime"></param>
        /// <param name="RightValue"></param>
        /// <returns></returns>
        static private float SingleMinimumInterpolate(long LeftTime, float LeftValue, long RightTime, float RightValue)
        {
            float Result = Math.Min(LeftValue, RightValue);
            return Result;
        }
        /// <summary>
        /// For floats that ignore NaN Values
        /// </summary>
        /// <param name="LeftTime"></param>
        /// <param name="LeftValue"></param>
        /// <param name="RightTime"></param>
        /// <param name="RightValue"></param>
        /// <returns></returns>
        static private float SingleMinimumInterpolateIgnoreNaN(long LeftTime, float LeftValue, long RightTime, float RightValue)
        {
            // This mirrors the maximum variant: NaN is returned only when both arguments are NaN.
            float Result = Math.Min(LeftValue, RightValue);
            if (float.IsNaN(Result))
            {
                if (float.IsNaN(RightValue))
                {
                    return LeftValue;
                }
                else
                {
                    return RightValue;
                }
            }
            return Result;
        }

        /// <summary>
        /// Result From Left=Before(!) Point and Right=After(!) point on the Data&amp;Time array.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Time"></param>
        /// <param name="LeftIndex"></param>
        /// <param name="RightIndex"></param>
        /// <param name="WantedTime"></param>
        /// <returns></returns>
        static private float MultiLinearInterpolate(float[] Data, long[] Time , int LeftIndex, int RightIndex, long WantedTime)
        {
            // Time and Data are parallel arrays. The two indexed samples are combined using
            // WantedTime's distance to each of their times, and the sum is divided by the time
            // span between the two samples.
            double Result = (Data[LeftIndex] * (WantedTime - Time[LeftIndex])) + (Data[RightIndex] * (Time[RightIndex] - WantedTime));
            Result /= (Time[RightIndex] - Time[LeftIndex]);
            return (float)Result;
        }
        static private float MultiLinearInterpolateIgnoreNaN(float[] Data, long[] Time, int LeftIndex, int RightIndex, long WantedTime)
        {
            // When the weighted sum is NaN, one of the two samples is returned instead, the left
            // one if the right one is NaN, so a single NaN sample never produces a NaN result.
            double Result = (Data[LeftIndex] * (WantedTime - Time[LeftIndex])) + (Data[RightIndex] * (Time[RightIndex] - WantedTime));
            if (double.IsNaN(Result))
            {
                if (float.IsNaN(Data[RightIndex]))
                {
                    return Data[LeftIndex];
                }
                else
                {
                    return Data[RightIndex];
                }
            }
            Result /= (Time[RightIndex] - Time[LeftIndex]);
            return (float)Result;
        }
       
        /// <summary>
        /// Result From Left=Before(!) Point and Right=After(!) point on the Data array.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="LeftIndex"></param>
        /// <param name="RightIndex"></param>
        /// <returns></returns>
        static private float MultiMaximumInterpolation(float[] Data, int LeftIndex, int RightIndex)
        {
            // The range is inclusive at both ends and the scan starts from the left item, so a NaN
            // anywhere in the range makes the result NaN.
            float Result = Data[LeftIndex];
            for (int i = LeftIndex + 1; i <= RightIndex; i++)
            {
                Result = Math.Max(Result, Data[i]);
            }
            return Result;
        }
        /// <summary>
        /// Result From Left=Before(!) Point and Right=After(!) point on the Data array.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="LeftIndex"></param>
        /// <param name="RightIndex"></param>
        /// <returns></returns>
        static private float MultiMaximumInterpolationIgnoreNaN(float[] Data, int LeftIndex, int RightIndex)
        {
            // NaN items are skipped. NotNaN separates "every item was NaN", which returns NaN,
            // from a real result, so Single.MinValue is never returned merely as the starting
            // value.
            float Result = Single.MinValue;
            bool NotNaN = false;
            for (int i = LeftIndex; i <= RightIndex; i++)
            {                
                if (!float.IsNaN(Data[i]))
                {
                    Result = Math.Max(Result, Data[i]);
                    NotNaN = true;
                }
            }
            if (NotNaN)
            {
                return Result;
            }
            return float.NaN;
        }

        /// <summary>
        /// Result From Left=Before(!) Point and Right=After(!) point on the Data array.
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="LeftIndex"></param>
        /// <param name="RightIndex"></param>
        /// <returns></returns>
        static private float MultiMinimumInterpolation(float[] Data, int LeftIndex, int RightIndex)
        {
            // Inclusive minimum over the range; as in the maximum version, a NaN item makes the
            // result NaN.
            float Result = Data[LeftIndex];
            for (int i = LeftIndex + 1; i <= RightIndex; i++)
            {
                Result = Math.Min(Result, Data[i]);
            }
            return Result;
        }
        static private float MultiMinimumInterpolationIgnoreNaN(float[] Data, int LeftIndex, int RightIndex)
        {
            // Single.MaxValue is only a starting value; an all-NaN range returns NaN.
            float Result = Single.MaxValue;
            bool NotNaN = false;
            for (int i = LeftIndex; i <= RightIndex; i++)
            {                
                if (!float.IsNaN(Data[i]))
                {
                    Result = Math.Min(Result, Data[i]);
                    NotNaN = true;
                }
            }
            if (NotNaN)
            {
                return Result;
            }
            return float.NaN;
        }

        /// <summary>
        /// Linear division inclusive from both sides.
        /// </summary>
        /// <param name="Start"></param>
        /// <param name="Stop"></param>
        /// <param name="NumberOfPoints"></param>
        /// <returns></returns>
        static private long[] LinearTimeVector(long Start, long Stop, int NumberOfPoints)
        {
            // The points are spread evenly from Start to Stop, with both ends included. For
            // example, Start 0, Stop 10 and 3 points give 0, 5, 10. The product i·Gap is computed
            // in long arithmetic before the division in double.
            long[] Result = new long[NumberOfPoints];
            long Gap = Stop - Start;
            for (int i = 0; i < NumberOfPoints; i++)
            {                
                Result[i] = Start + (long)((((double)(i * Gap)) / ((double)(NumberOfPoints - 1))));
            }
            return Result;
        }
    }
}

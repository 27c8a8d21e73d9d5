/*
 * Builds the time axes and code variants that graph composition uses. GetEnergyGroupTimeVector
 * splits a UTC range into consecutive aggregation buckets aligned in an optional offset frame.
 * EndTimeStampAndDurations2FromAndTo turns end stamps plus durations in seconds into From/To tick
 * pairs and joins short gaps. Two helpers snap a request time to 10-minute windows padded by 300
 * ms. The other methods derive a related VoltageCurrentCode by rewriting its name, group and some
 * properties, fetch the node topology from _DAL, and shift power factor values in place. No method
 * here calls another; they read _Logger, _Request, _DAL and MAX_POINTS_FOR_ENERGY from the rest of
 * the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Logger;
using FENROBEX.SolsaVel;
using FENROBEX.Scheduler;

using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.DAL;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;

using FENROBEX.Node.DAL;

using FENROBEX.Node.DAL.Request;
using FENROBEX.Server.Common.Data.Enums;
using System.Xml.Serialization;
using System.IO.Compression;
using FENROBEX.PQZIPExporter;






namespace FENROBEX.Node.DataComposers.GraphComposer
{
    /// <summary>
    /// Handler for Graph request
    /// </summary>
    /// \ingroup FENROBEXServerNode

    
    public sealed partial class GraphComposerHandler
    {
        #region Private Members

        /// ***************************************************************
        /// <summary>
        /// Return the time vector of the requested energy aggregation. 
        /// If a error occurred, return NULL. 
        /// </summary>
        /// ***************************************************************
        private void GetEnergyGroupTimeVector(DateTime UTCStart, DateTime UTCEnd, TimeSpan? TimeOffset, CodesAggregationType EnergyGroup, out List<Int64> StartVector, out List<Int64> EndVector)
        {
            // Both outputs start as null and are only replaced at the very end, so every early
            // return (reversed or empty range, too many points) hands the caller two null lists.
            StartVector = null;
            EndVector = null;

            //Check if time is correct
            if (UTCStart >= UTCEnd)
                return;

            // Shifting by the offset makes buckets align to boundaries in the caller's frame (for
            // example local midnight rather than UTC midnight); the same shift is taken off again
            // after the vectors are built.
            Int64 Start = UTCStart.Ticks;
            Int64 End = UTCEnd.Ticks;
            if (TimeOffset.HasValue)
            {
                Start += TimeOffset.Value.Ticks;
                End += TimeOffset.Value.Ticks;
            }

            List<Int64> Start_;
            List<Int64> End_;

            Start_ = new List<Int64>();
            End_ = new List<Int64>();

            #region This goes every 5/15/30/60 min, from 0:0:0, till the requested end time (UTC)
            Int64 StartTicks;
            Int64 EndTicks;

            int NumOfPoints = 0;
            // The invariant culture's calendar is Gregorian, so the AddMinutes/AddDays/AddMonths
            // steps below do not depend on the thread's culture.
            System.Globalization.Calendar Calender = System.Globalization.CultureInfo.InvariantCulture.Calendar;
            switch (EnergyGroup)
            {

                case CodesAggregationType.FiveMinutes: // 5 min

                    // The shifted start is floored to the 5-minute mark and its seconds and
                    // sub-second part are dropped. For example, 12:37:42.5 becomes 12:35:00, so
                    // the first bucket can begin before the requested start.
                    DateTime Time5min = new DateTime(Start);
                    Time5min = new DateTime(Time5min.Year,
                        Time5min.Month,
                        Time5min.Day,
                        Time5min.Hour,
                        Time5min.Minute - (Time5min.Minute % 5), // Ex. 12:35:32 => 12:35:00
                        0);

                    StartTicks = Time5min.Ticks;

                    // The limit is measured on the unaligned UTC span, not on the loop's output.
                    // For 12:37:10 to 13:02:00 it gives ceil(24.83 / 5) = 5, while the loop emits
                    // 6 buckets from 12:35 to 13:05.
                    NumOfPoints = (int)Math.Ceiling((UTCEnd - UTCStart).TotalMinutes / 5.0);

                    // At or above MAX_POINTS_FOR_ENERGY the request is only logged at Info level,
                    // and both outputs stay null.
                    if (NumOfPoints >= MAX_POINTS_FOR_ENERGY)
                    {
                        _Logger.Report(LogType.Info, "Error calculating Energy Parameter, Too many points (" + NumOfPoints + ")", _Request.UserName);
                        return;
                    }

                    // Each pass records one bucket, so End_[i] always equals Start_[i + 1]. The
                    // loop runs at least once, because the floored start is never after Start and
                    // Start < End. The last bucket may end past the requested end.
                    while (StartTicks < End)
                    {
                        Start_.Add(StartTicks);
                        Time5min = Calender.AddMinutes(Time5min, 5);
                        StartTicks = Time5min.Ticks;
                        End_.Add(StartTicks);
                    }

                    break;

                case CodesAggregationType.FifteenMinutes: // 15 min

                    // Same scheme as the 5-minute case with a 15-minute step. For example, 12:37
                    // floors to 12:30.
                    DateTime Time15min = new DateTime(Start);
                    Time15min = new DateTime(Time15min.Year,
                        Time15min.Month,
                        Time15min.Day,
                        Time15min.Hour,
                        Time15min.Minute - (Time15min.Minute % 15),
                        0);

                    StartTicks = Time15min.Ticks;

                    NumOfPoints = (int)Math.Ceiling((UTCEnd - UTCStart).TotalMinutes / 15.0);

                    if (NumOfPoints >= MAX_POINTS_FOR_ENERGY)
                    {
                        _Logger.Report(LogType.Info, "Error calculating Energy Parameter, Too many points (" + NumOfPoints + ")", _Request.UserName);
                        return;
                    }


                    while (StartTicks < End)
                    {
                        Start_.Add(StartTicks);
                        Time15min = Calender.AddMinutes(Time15min, 15);
                        StartTicks = Time15min.Ticks;
                        End_.Add(StartTicks);
                    }

                    break;

                case CodesAggregationType.ThirtyMinutes: // 30 min

                    // Same scheme with a 30-minute step. For example, 12:37 floors to 12:30 and
                    // 12:29 floors to 12:00.
                    DateTime Time30min = new DateTime(Start);
                    Time30min = new DateTime(Time30min.Year,
                        Time30min.Month,
                        Time30min.Day,
                        Time30min.Hour,
                        Time30min.Minute - (Time30min.Minute % 30),
                        0);

                    StartTicks = Time30min.Ticks;

                    // Validate request
                    NumOfPoints = (int)Math.Ceiling((UTCEnd - UTCStart).TotalMinutes / 30.0);

                    if (NumOfPoints >= MAX_POINTS_FOR_ENERGY)
                    {
                        _Logger.Report(LogType.Info, "Error calculating Energy Parameter, Too many points (" + NumOfPoints + ")", _Request.UserName);
                        return;
                    }

                    while (StartTicks < End)
                    {
                        Start_.Add(StartTicks);
                        Time30min = Calender.AddMinutes(Time30min, 30);
                        StartTicks = Time30min.Ticks;
                        End_.Add(StartTicks);
                    }

                    break;

                case CodesAggregationType.OneHour: // 1 hour

                    // Floors to the whole hour in the shifted frame, so with a +0:30 offset the
                    // bucket edges fall on half hours in UTC once the offset is removed.
                    DateTime Time1Hour = new DateTime(Start);
                    Time1Hour = new DateTime(Time1Hour.Year,
                        Time1Hour.Month,
                        Time1Hour.Day,
                        Time1Hour.Hour,
                        0,
                        0);

                    StartTicks = Time1Hour.Ticks;

                    // Validate request
                    NumOfPoints = (int)Math.Ceiling((UTCEnd - UTCStart).TotalHours);

                    // The hour count is also taken from the unaligned UTC span.
                    if (NumOfPoints >= MAX_POINTS_FOR_ENERGY)
                    {
                        _Logger.Report(LogType.Info, "Error calculating Energy Parameter, Too many points (" + NumOfPoints + ")", _Request.UserName);
                        return;
                    }

                    while (StartTicks < End)
                    {
                        Start_.Add(StartTicks);
                        Time1Hour = Calender.AddHours(Time1Hour, 1);
                        StartTicks = Time1Hour.Ticks;
                        End_.Add(StartTicks);
                    }

                    break;

                case CodesAggregationType.OneDay: // 1 day

                    // Floors to midnight of the shifted day. With a +2 h offset, UTC 22:30 on day
                    // 1 becomes 00:30 on day 2, floors to 00:00 on day 2, and ends up as 22:00 UTC
                    // on day 1 after the offset is removed.
                    DateTime Time1Day = new DateTime(Start);
                    Time1Day = new DateTime(Time1Day.Year,
                        Time1Day.Month,
                        Time1Day.Day);

                    StartTicks = Time1Day.Ticks;

                    // Validate request
                    NumOfPoints = (int)Math.Ceiling((UTCEnd - UTCStart).TotalDays);

                    if (NumOfPoints >= MAX_POINTS_FOR_ENERGY)
                    {
                        _Logger.Report(LogType.Info, "Error calculating Energy Parameter, Too many points (" + NumOfPoints + ")", _Request.UserName);
                        return;
                    }

                    while (StartTicks < End)
                    {
                        Start_.Add(StartTicks);
                        Time1Day = Calender.AddDays(Time1Day, 1);
                        StartTicks = Time1Day.Ticks;
                        End_.Add(StartTicks);
                    }

                    break;

                case CodesAggregationType.OneMonth: // 1 month

                    // Floors to the first day of the month. AddMonths from day 1 always lands on
                    // day 1, so months of 28 to 31 days follow each other without drift.
                    DateTime Time1Month = new DateTime(Start);
                    Time1Month = new DateTime(Time1Month.Year,
                        Time1Month.Month,
                        1);

                    StartTicks = Time1Month.Ticks;

                    // Validate request
                    NumOfPoints = (int)Math.Ceiling((UTCEnd - UTCStart).TotalDays / 30.0);

                    // The limit treats a month as 30 days, so the count is an estimate of the
                    // buckets the loop will produce.
                    if (NumOfPoints >= MAX_POINTS_FOR_ENERGY)
                    {
                        _Logger.Report(LogType.Info, "Error calculating Energy Parameter, Too many points (" + NumOfPoints + ")", _Request.UserName);
                        return;
                    }

                    while (StartTicks < End)
                    {
                        Start_.Add(StartTicks);
                        Time1Month = Calender.AddMonths(Time1Month, 1);
                        StartTicks = Time1Month.Ticks;
                        End_.Add(StartTicks);
                    }

                    break;


                // Any other aggregation type throws instead of returning null, so callers must
                // handle both outcomes.
                default:
                    throw new NotSupportedException("Energy group not supported");

            }
            #endregion

            // Remove the time offset
            if (TimeOffset.HasValue)
                for (int i = 0; i < Start_.Count; i++)
                {
                    // One fixed offset is taken off every boundary; the offset is not re-evaluated
                    // per date.
                    Start_[i] -= TimeOffset.Value.Ticks;
                    End_[i] -= TimeOffset.Value.Ticks;
                }

            // Reached only when the buckets were built, so both lists are non-null, of equal
            // length and non-empty.
            StartVector = Start_;
            EndVector = End_;
        }

        /// ***************************************************************
        /// <summary>
        /// Convert end time stamps and durations to From / To vectors (ticks).
        /// Gaps up to GapThreshold are joined to the previous interval.
        /// </summary>
        /// ***************************************************************
        private static void EndTimeStampAndDurations2FromAndTo(List<Int64> EndTimeStamps, List<Int32> Durations, TimeSpan GapThreshold, out List<Int64> From, out List<Int64> To)
        {
            // These assignments only satisfy the out parameters; every invalid input below throws
            // rather than returning nulls.
            From = null;
            To = null;

            if (EndTimeStamps == null)
                throw new ArgumentNullException("EndTimeStamps");

            if (Durations == null)
                throw new ArgumentNullException("Durations");

            if (EndTimeStamps.Count == 0)
                throw new ArgumentOutOfRangeException("EndTimeStamps can't be empty");

            // Entries are paired by index: Durations[i] (in seconds) is the length of the interval
            // that ends at EndTimeStamps[i].
            if (EndTimeStamps.Count != Durations.Count)
                throw new ArgumentOutOfRangeException("EndTimeStamps & Durations are not of the same size");

            List<Int64> From_;
            List<Int64> To_;

            From_ = new List<long>();
            To_ = new List<long>();

            // The first interval keeps its full length: start = end − duration converted from
            // seconds to ticks.
            From_.Add(EndTimeStamps[0] - TimeSpan.FromSeconds(Durations[0]).Ticks);
            To_.Add(EndTimeStamps[0]);

            // Go over all geps
            for (int i = 1; i < EndTimeStamps.Count; i++)
            {
                // For example, with ends T and T+15 s and durations 10 s each, the second interval
                // starts at T+5 s, so GapLength is 5 s in ticks.
                long GapLength = (EndTimeStamps[i] - TimeSpan.FromSeconds(Durations[i]).Ticks) - EndTimeStamps[i - 1]; // Gap in ticks ( 'i' curr start time - 'i-1' prev end time )
                // When the start equals the previous end, From is moved one tick later (previous
                // end + 1), so neighbouring intervals never share a tick.
                if (GapLength == 0)
                {
                    // Continues

                    From_.Add(EndTimeStamps[i] - TimeSpan.FromSeconds(Durations[i]).Ticks + 1);
                    To_.Add(EndTimeStamps[i]);
                }
                else if (GapLength > 0)
                {
                    // Gap. > 0

                    if (GapLength > GapThreshold.Ticks)
                    {
                        // Create a new event
                        From_.Add(EndTimeStamps[i] - TimeSpan.FromSeconds(Durations[i]).Ticks);
                        // The gap is longer than GapThreshold, so the interval keeps its own start
                        // with no +1, because it does not touch the previous one.
                        To_.Add(EndTimeStamps[i]);
                    }
                    else
                    {
                        // The gap is within GapThreshold, so From is pulled back to one tick after
                        // the previous end, absorbing the gap. With the 5 s example and a 10 s
                        // threshold, From becomes T + 1 tick instead of T+5 s.
                        From_.Add(EndTimeStamps[i - 1] + 1);
                        To_.Add(EndTimeStamps[i]);
                    }
                }
                else // Overlap
                {
                    // Continues

                    From_.Add(EndTimeStamps[i - 1] + 1);
                    // An overlapping interval is clipped to begin one tick after the previous end;
                    // its own end stays unchanged.
                    To_.Add(EndTimeStamps[i]);
                }
            }

            // The output always has exactly one From/To pair per input entry: joining changes the
            // From values but never merges entries.
            To = To_;
            From = From_;
        }

        /// ***************************************************************
        /// <summary>
        /// Get Needed Start Time For Synchronazation:
        /// the start of the current 10 minutes interval, minus 300ms
        /// </summary>
        /// ***************************************************************
        private DateTime GetNeededStartTimeForSynchronazation(DateTime RequestTime)
        {
            // The minute is floored to its 10-minute mark with integer division; for example, 37 /
            // 10 * 10 = 30.
            int Minute = RequestTime.Minute;
            int A = Minute / 10;
            A = A * 10;
            
            double minDiff = (((double)Minute) - (double)A);
            double sDiff = RequestTime.Second;
            double msDiff = RequestTime.Millisecond;
            double min_To_ms = minDiff * 60 * 1000;
            double s_To_ms = sDiff * (double)1000;
            // Everything past the 10-minute mark is converted to milliseconds and 300 is added.
            // For 12:37:45.120 this is 420000 + 45000 + 120 + 300 = 465420 ms, giving
            // 12:29:59.700.
            double start_window = (min_To_ms + s_To_ms + msDiff) + 300;
            TimeSpan diffTimeSpan = TimeSpan.FromMilliseconds(start_window);
            // Plain subtraction keeps RequestTime's Kind and any ticks below one millisecond.
            DateTime NeededStartTimeForSynchronation = RequestTime - diffTimeSpan;
            return NeededStartTimeForSynchronation;
        }



        /// ***************************************************************
        /// <summary>
        /// Get Needed End Time For 10MinAggregation:
        /// the next 10 minutes boundary, plus 300ms
        /// </summary>
        /// ***************************************************************
        private DateTime GetNeededEndTimeFor10MinAggregation(DateTime RequestTime)
        {
            // Ten minutes are added before flooring, so the result is always the next 10-minute
            // boundary, even when RequestTime already sits on one.
            TimeSpan end_msTimeSpan = new TimeSpan(0, 10, 0);
            DateTime CurrentTimePlusEndms = RequestTime + end_msTimeSpan;
            int Minute = CurrentTimePlusEndms.Minute;
            int A = Minute / 10;
            A = A * 10;
            // For example, 12:37:45 gives 12:47:45, which floors to 12:40:00 and becomes
            // 12:40:00.300. Exactly 12:40:00 gives 12:50:00.300. The constructor used here yields
            // an Unspecified Kind whatever RequestTime's Kind is.
            DateTime tempEndTime = new DateTime(CurrentTimePlusEndms.Year, CurrentTimePlusEndms.Month,
                CurrentTimePlusEndms.Day, CurrentTimePlusEndms.Hour, A, 0);
            tempEndTime = tempEndTime + TimeSpan.FromMilliseconds(300);
            return tempEndTime;
        }

        /// ***************************************************************
        /// <summary>
        /// Convert VoltageCurrentCode of wave graph to peak graph
        /// </summary>
        /// ***************************************************************
        private static VoltageCurrentCode ConvertWaveCodeToPeakCode(VoltageCurrentCode WaveCode)
        {
            String CodeName = WaveCode.CodeName;
            var VoltageCurrentType = WaveCode.VoltageCurrentType;
            var AggregationType = WaveCode.AggregationType;
            var BinaryBasedBasicCodes = WaveCode.BinaryBasedBasicCodes;
            var ComputationType = WaveCode.ComputationType;
            var ParameterAttribute = WaveCode.ParameterAttribute;
            var Phase = WaveCode.Phase;
            var QuantityUnit = WaveCode.QuantityUnit;
            var VoltageCurrentType1 = WaveCode.VoltageCurrentType;
            var HarmonicsInCalculation = WaveCode.HarmonicsInCalculation;
            
            // Every occurrence of WAVE in the name is replaced, case-sensitively; names without it
            // pass through unchanged.
            String Peak_CodeName = CodeName.Replace("WAVE", "PEAK");

            CodesGroup Peak_CodesGroup;

            // RMS maps to Basic, and Frequency, RapidVoltageChange, both flicker groups and
            // VoltageEvents map to MISC. MISC and Basic are kept as they are, and any other group
            // throws ArgumentException.
            switch (WaveCode.Group)
	        {
		        case CodesGroup.RMS: // Voltage & Current -> Basic
                    Peak_CodesGroup = CodesGroup.Basic;
                    break;

                case CodesGroup.Frequency:
                case CodesGroup.RapidVoltageChange:
                case CodesGroup.Flickering_PST:
                case CodesGroup.VoltageEvents:
                case CodesGroup.Flickering_PLT:
                    Peak_CodesGroup = CodesGroup.MISC;
                    break;

                case CodesGroup.MISC:
                case CodesGroup.Basic:
                    Peak_CodesGroup = WaveCode.Group;
                    break;

                default:
                    throw new ArgumentException("Not legal group " + WaveCode.Group);
	        }
            
            // All other properties, including AvgType, are copied from the wave code; only the
            // name and group change.
            VoltageCurrentCode Peak_Code = new VoltageCurrentCode(Peak_CodeName, Peak_CodesGroup, BinaryBasedBasicCodes, ParameterAttribute, QuantityUnit, Phase, ComputationType, VoltageCurrentType, HarmonicsInCalculation, AggregationType, WaveCode.AvgType);
           
            return Peak_Code;
        }

        /// <summary>
        /// Reverses the name rewrite of ConvertWaveCodeToPeakCode and accepts only MISC and Basic
        /// peak codes, throwing for other groups.
        /// </summary>
        private static VoltageCurrentCode ConvertPeakCodeToWaveCode(VoltageCurrentCode PeakCode)
        {
            String CodeName = PeakCode.CodeName;
            var VoltageCurrentType = PeakCode.VoltageCurrentType;
            var AggregationType = PeakCode.AggregationType;
            var BinaryBasedBasicCodes = PeakCode.BinaryBasedBasicCodes;
            var ComputationType = PeakCode.ComputationType;
            var ParameterAttribute = PeakCode.ParameterAttribute;
            var Phase = PeakCode.Phase;
            var QuantityUnit = PeakCode.QuantityUnit;
            var VoltageCurrentType1 = PeakCode.VoltageCurrentType;
            var HarmonicsInCalculation = PeakCode.HarmonicsInCalculation;
            
            String Peak_CodeName = CodeName.Replace("PEAK", "WAVE");

            CodesGroup Peak_CodesGroup;

            switch (PeakCode.Group)
            {
                // MISC always maps back to Frequency, so a RapidVoltageChange, flicker or
                // VoltageEvents wave code converted to peak and back ends up in Frequency, not in
                // its own group.
                case CodesGroup.MISC:
                    Peak_CodesGroup = CodesGroup.Frequency;
                    break;

                case CodesGroup.Basic:
                    Peak_CodesGroup = CodesGroup.RMS;
                    break;

                default:
                    throw new ArgumentException("Not legal group " + PeakCode.Group);
            }
            
            VoltageCurrentCode Wave_Code = new VoltageCurrentCode(Peak_CodeName, Peak_CodesGroup, BinaryBasedBasicCodes, ParameterAttribute, QuantityUnit, Phase, ComputationType, VoltageCurrentType, HarmonicsInCalculation, AggregationType, PeakCode.AvgType);

            return Wave_Code;
        }

        /// ***************************************************************
        /// <summary>
        /// Return the network topology for this node, during the TIME
        /// request
        /// </summary>
        /// ***************************************************************
        private NetworkTopology GetNetworkTopology(Int64 Time)
        {
            // Wraps a single topology request for the given tick time in a DAL package and sends
            // it with _DAL.RequestData.
            TopologyRequest TR = new TopologyRequest();
            TR.Time = Time;
            FENROBEX.DAL.Request.DALRequestPackage DBRequest = new FENROBEX.DAL.Request.DALRequestPackage();
            DBRequest.AddRequest(TR);

            FENROBEX.Server.Common.Data.Package DBPackage = _DAL.RequestData(DBRequest);

            // Only the first returned item is used. An empty reply, or a first item that is not a
            // NetworkTopology, throws a plain Exception instead of returning null.
            if (DBPackage.Items.Count == 0 || DBPackage.Items[0] is NetworkTopology == false)
                throw new Exception("No topology for this request.");

            return (NetworkTopology)DBPackage.Items[0];
        }

        /// ***************************************************************
        /// <summary>
        /// Subtract 2 from power factor values above 1 and up to 2
        /// </summary>
        /// ***************************************************************
        private void ReduceTwoPowerFactorValue(ref List<float> List)
        {
            for (int i = 0; i < List.Count; i++)
            {
                // Values in (1, 2] are shifted by −2 in place, and other values are left as they
                // are. For example, 1.2 becomes −0.8, 2 becomes 0, and 1 stays 1.
                if (List[i] > 1 && List[i] <= 2)
                    List[i] -= 2;
            }
        }

        /// <summary>
        /// Builds a SingleHarmonicCode in the InterHarmonicPhasorsAngle group whose harmonic number
        /// is FundamentalIndex. The input's group is not checked.
        /// </summary>
        private VoltageCurrentCode ConvertFundamentalPhasorToInterHarmonicPhasor(VoltageCurrentCode FundamentalCode, int FundamentalIndex)
        {
            string CodeName = FundamentalCode.CodeName;
            var VoltageCurrentType = FundamentalCode.VoltageCurrentType;
            var AggregationType = FundamentalCode.AggregationType;
            var BinaryBasedBasicCodes = FundamentalCode.BinaryBasedBasicCodes;
            var ComputationType = FundamentalCode.ComputationType;
            var ParameterAttribute = FundamentalCode.ParameterAttribute;
            var Phase = FundamentalCode.Phase;
            var QuantityUnit = FundamentalCode.QuantityUnit;
            var VoltageCurrentType1 = FundamentalCode.VoltageCurrentType;
            var HarmonicsInCalculation = FundamentalCode.HarmonicsInCalculation;

            // For example, a name ABC_PHASORANGLE with index 3 becomes
            // ABC_HARMONIC_INTERPHASORANGLE_3. ConvertAngleCodeToAmplitudeCode strips PHASORANGLE
            // from such names again.
            string Inter_CodeName = CodeName.Replace("PHASORANGLE", "HARMONIC_INTERPHASORANGLE");
            Inter_CodeName += "_" + FundamentalIndex;

            
            // The unit, computation type, aggregation and averaging are fixed here (degrees,
            // PhasorAngle, Aggregation_Cycle, None), whatever the input code carries.
            SingleHarmonicCode Inter_Code = new SingleHarmonicCode(Inter_CodeName, CodesGroup.InterHarmonicPhasorsAngle, BinaryBasedBasicCodes, ParameterAttribute, CodesQuantityUnit._degree, Phase, CodesComputationType.PhasorAngle, VoltageCurrentType, CodesAggregationType.Aggregation_Cycle,
                FundamentalIndex, AvgCalculationType.None);

            return Inter_Code;
        }


        /// ***************************************************************
        /// <summary>
        /// Convert an angle code to the matching amplitude code
        /// </summary>
        /// ***************************************************************
        private VoltageCurrentCode ConvertAngleCodeToAmplitudeCode(VoltageCurrentCode AngleCode, int FundamentalIndex)
        {
            var VoltageCurrentType1 = AngleCode.VoltageCurrentType;
            var AggregationType = AngleCode.AggregationType;
            var BinaryBasedBasicCodes = AngleCode.BinaryBasedBasicCodes;
            var ComputationType = AngleCode.ComputationType;
            // The amplitude code always gets the _Peak attribute, while the unit and the other
            // copied properties come from the angle code.
            var ParameterAttribute = CodesAttribute._Peak;
            var Phase = AngleCode.Phase;
            var QuantityUnit = AngleCode.QuantityUnit;
            var VoltageCurrentType = AngleCode.VoltageCurrentType;
            var HarmonicsInCalculation = AngleCode.HarmonicsInCalculation;

            String Ampl_CodeName = String.Empty;
            int SingleHarmonicNumber;

            switch (AngleCode.Group)
            {
                case CodesGroup.SingleHarmonicAngle:
                    {
                        Ampl_CodeName = AngleCode.CodeName;
                        // Only the first ANGLE in the name is cut out. If the name lacks ANGLE,
                        // IndexOf returns −1 and Remove throws. The cast below throws if the code
                        // is not a SingleHarmonicCode.
                        int a = Ampl_CodeName.IndexOf("ANGLE");
                        Ampl_CodeName = Ampl_CodeName.Remove(a, 5);
                        SingleHarmonicNumber = ((SingleHarmonicCode)AngleCode).SingleHarmonicNumber;
                    }
                    break;
                case CodesGroup.InterHarmonicPhasorsAngle:
                    {
                        Ampl_CodeName = AngleCode.CodeName;
                        // Removing PHASORANGLE turns ABC_HARMONIC_INTERPHASORANGLE_3 into
                        // ABC_HARMONIC_INTER_3. This is the same name the PhasorAngle branch
                        // builds from ABC_PHASORANGLE with index 3, so both paths agree.
                        int b = Ampl_CodeName.IndexOf("PHASORANGLE");
                        Ampl_CodeName = Ampl_CodeName.Remove(b, 11);
                        SingleHarmonicNumber = ((SingleHarmonicCode)AngleCode).SingleHarmonicNumber;
                    }
                    break;

                case CodesGroup.PhasorAngle:
                    {
                        Ampl_CodeName = AngleCode.CodeName;
                        // FundamentalIndex is used only in this branch; the other branches take
                        // the harmonic number from the code itself.
                        Ampl_CodeName = Ampl_CodeName.Replace("PHASORANGLE", "HARMONIC_INTER");
                        Ampl_CodeName += "_" + FundamentalIndex;
                        SingleHarmonicNumber = FundamentalIndex;
                    }
                    break;

                default:
                    // Any group other than the three angle groups throws.
                    throw new NotImplementedException();
            }
            
            // Every result is a SingleHarmonic code with a PhasorAngle computation, cycle
            // aggregation and Trigonometric averaging.
            SingleHarmonicCode Ampl_Code = new SingleHarmonicCode(Ampl_CodeName, CodesGroup.SingleHarmonic, BinaryBasedBasicCodes, ParameterAttribute, QuantityUnit, Phase, CodesComputationType.PhasorAngle,
                VoltageCurrentType, CodesAggregationType.Aggregation_Cycle, SingleHarmonicNumber, AvgCalculationType.Trigonometric);

            return Ampl_Code;
        }

        #endregion



    }
}

/*
 * Builds compliance and tolerance graphs for the handler's response, plus shared helpers for time
 * axes and value conversion. Each compose method reads its codes from _GraphCodeCollection and
 * returns early when there are none. Otherwise it calls ComposeLinearTime, which fills the shared
 * _LinearStartTime, _LinearEndTime and _LinearTimeSamples lists that every later interpolation
 * depends on. It then fetches one record through _DAL and, for each code, maps the record's
 * intervals onto those bins twice, once with Minimum and once with Maximum. The results are
 * resampled and added to _Response as Min and Max vectors, and an empty record yields vectors of
 * NaN instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Logger;
using System.Diagnostics;
using FENROBEX.Node.MathTools;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data;
using FENROBEX.DAL;
using FENROBEX.DAL.Request;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.FromStorage;
using FENROBEX.Node.DAL;


namespace FENROBEX.Node.DataComposers.GraphComposer
{
    /// <summary>
    /// Handler for handling a GraphRequest and composing a GraphResponse
    /// </summary>
    public sealed partial class GraphComposerHandler
    {
        #region Compose Compliance

        /// <summary>
        /// Adds one ComplianceGraph per requested compliance code. It records fetch and computation
        /// timings in _ComposingStatistics. If the DAL returns no items, the method returns before
        /// either timing is written.
        /// </summary>
        private void ComposeComplianceGraphs()
        {
            HashSet<ComplianceCode> ComplianceCodes = _GraphCodeCollection.GetCodes<ComplianceCode>();

            if (ComplianceCodes.Count == 0)
            {
                return;
            }

            // This must run before the interpolation calls below, because they read the linear bin
            // lists it fills.
            ComposeLinearTime();

            #region Get Data from DAL

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            ComplianceRequest compReq = new ComplianceRequest()
            {
                StartTime = _Request.StartTime,
                EndTime = _Request.EndTime,

                // This is complicated. 
                // Compliance and Summary records contain compliance results for different standards.
                // When read from DB we apply the standard mask by the Standard Parameter (applies filter).
                // here we want to read all compliance results for any standard to check for standard compliance,
                // so we set this flag to 1111 1111 = 255
                Standard = (CodeComplianceStandard)255  
            };

            DALRequestPackage package = new DALRequestPackage();
            package.AddRequest(compReq);

            // Exactly one ComplianceRecord is expected in the package. Items[0] is cast directly,
            // so an item of any other type throws InvalidCastException.
            Package RequestResulsPackage = _DAL.RequestData(package);

            if (RequestResulsPackage.Items.Count == 0)
            {
                return;
            }

            bool NoComplianceData = false;
            ComplianceRecord compRec = (ComplianceRecord)RequestResulsPackage.Items[0];

            // A record with no compliance codes still produces graphs, but only as NaN
            // placeholders. That way each requested code still appears in the response.
            if (compRec.ComplianceCodes.Count == 0)
            {
                /*
                 * No Compliance Data at Data Base - Compose Blank Graphs Response
                 * compRec will be just the Default from DAL
                 */
                NoComplianceData = true;
            }
            stopwatch.Stop();
            _ComposingStatistics.Add("ParameterGraphsFetchingDurationCompliance", string.Format("{0}ms", stopwatch.Elapsed.TotalMilliseconds));
            stopwatch.Reset();

            #endregion

            #region Time Vectors For Compliance

            stopwatch.Reset();
            stopwatch.Start();
            List<long> TimeStampFromUTC = null;
            List<long> TimeStampToUTC = null;
            if (!NoComplianceData)
            {
                // Turns each record's end time and duration into parallel From/To tick lists that
                // serve as the source intervals for interpolation. The half-second TimeSpan is
                // passed as the third argument. The lists stay null when there is no compliance
                // data.
                EndTimeStampAndDurations2FromAndTo(compRec.EndTime, compRec.DurationInSeconds, TimeSpan.FromSeconds(0.5), out TimeStampFromUTC, out TimeStampToUTC);
            }

            #endregion

            foreach (ComplianceCode c in ComplianceCodes)
            {
                ComplianceGraph graph = new ComplianceGraph(c);

                List<float> Vector = null, ReSampled = null;

                if (!NoComplianceData)
                {
                    List<float> OutVector = null;
                    // The time type (Period or Window) and the measured type (Percent or Status)
                    // together pick which float vector the record supplies. Any other combination
                    // leaves OutVector null.
                    switch (c.ComplianceTimeType)
                    {
                        #region Period

                        case CodeComplianceTimeType.Period:
                            switch (c.ComplianceMeasuredType)
                            {
                                case CodeComplianceMeasuredType.Percent:
                                    OutVector = compRec.PeriodPercentFloat(c.ComplianceType);
                                    break;
                                case CodeComplianceMeasuredType.Status:
                                    OutVector = compRec.PeriodStatusFloat(c.ComplianceType);
                                    break;
                            } 
                            break;

                        #endregion

                        #region Window

                        case CodeComplianceTimeType.Window:
                            switch (c.ComplianceMeasuredType)
                            {
                                case CodeComplianceMeasuredType.Percent:
                                    OutVector = compRec.WindowPercentFloat(c.ComplianceType);
                                    break;
                                case CodeComplianceMeasuredType.Status:
                                    OutVector = compRec.WindowStatusFloat(c.ComplianceType);
                                    break;
                            } 
                            break;

                        #endregion
                    }

                    #region Min Level Vector Composition to Linear Time

                    // For Min - Compose Linear Time Vector
                    Vector = _Interpolator.DataOfDifferentTimeVector(
                        TimeStampFromUTC,// SourceTimeFrom, 
                        TimeStampToUTC,//SourceTimeTo,
                        OutVector,//ValueVector,
                        _LinearStartTime,//NewTimeStampFrom,
                        _LinearEndTime,//NewTimeStampTo,
                        Interpolator.ReTimingType.Minimum);

                    // Both the Min and the Max vectors are resampled to the same
                    // _LinearTimeSamples axis. This keeps them index-aligned with
                    // _Response.TimeVector.
                    ReSampled = Interpolator.ReSample(Vector, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);

                    graph.AddVector(CodesAttribute.Min.ToString(), ReSampled);

                    #endregion

                    #region Max Level Vector Composition to Linear Time

                    // For Max - Compose Linear Time Vector
                    Vector = _Interpolator.DataOfDifferentTimeVector(
                        TimeStampFromUTC,// SourceTimeFrom, 
                        TimeStampToUTC,//SourceTimeTo,
                        OutVector,//ValueVector,
                        _LinearStartTime,//NewTimeStampFrom,
                        _LinearEndTime,//NewTimeStampTo,
                        Interpolator.ReTimingType.Maximum);

                    ReSampled = Interpolator.ReSample(Vector, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);

                    graph.AddVector(CodesAttribute.Max.ToString(), ReSampled);

                    #endregion

                    #region Time Vector Composition

                    // Unlike the Min/Max vectors, the graph keeps the record's original per-record
                    // interval bounds rather than the linear bins.
                    graph.StartTime = TimeStampFromUTC;
                    graph.EndTime = TimeStampToUTC;

                    #endregion

                    #region Adding ConvertBinaryToCompliance aspects to Graph

                    // The record was read with every standard bit set, so this carries the full
                    // set of standards found in storage.
                    graph.Standards = compRec.Standard;  

                    // Window time is read from the record for every compliance type except PST,
                    // which gets none.
                    if (c.ComplianceType != CodeCompliancesType.PST)
                    {
                        graph.WindowTime = compRec.WindowTime(c.ComplianceType);
                    }

                    #endregion

                    _Response.AddGraph(graph);
                }
                else
                {
                    // The placeholder has exactly _Request.NumberOfPoints entries, which is the
                    // same length as the linear time axis. The one list instance is stored under
                    // both the Min and the Max keys.
                    List<float> data = new List<float>(_Request.NumberOfPoints);
                    for (int i = 0; i < _Request.NumberOfPoints; i++)
                    {
                        data.Add(float.NaN);
                    }

                    #region Adding ConvertBinaryToCompliance aspects to Graph

                    graph.AddVector(CodesAttribute.Min.ToString(), data);
                    graph.AddVector(CodesAttribute.Max.ToString(), data);

                    _Response.AddGraph(graph);

                    #endregion
                }
            }
            stopwatch.Stop();

            // The computation timer started before the time vectors were built, so this figure
            // includes the per-code interpolation for all codes.
            _ComposingStatistics.Add("ParameterGraphsComputationDurationCompliance", string.Format("{0}ms", stopwatch.Elapsed.TotalMilliseconds));
            stopwatch.Reset();
        }
        #endregion

        #region Compose Tolerance

        /// <summary>
        /// Adds one Graph per requested tolerance code. Each code's voltage/current type and phase
        /// decide which stored parameter feeds it. The stored tolerance values are multiplied by
        /// their factors before being mapped onto the linear bins.
        /// </summary>
        private void ComposeToleranceGraphs()
        {
            // The query window is widened by this amount on both sides. That lets records
            // overlapping the requested range's edges take part in interpolation.
            TimeSpan MaxGap = TimeSpan.FromMinutes(5);

            HashSet<ToleranceCode> ToleranceCodes = _GraphCodeCollection.GetCodes<ToleranceCode>();

            if (ToleranceCodes.Count == 0)
            {
                return;
            }

            ComposeLinearTime();

            #region Get Data from DAL

            // Adding the Gap Times to the Request Start and End Times
            bool UseVoltageAV = false;
            bool UseVoltageBV = false;
            bool UseVoltageCV = false;
            bool UseVoltageNV = false;
            bool UseCurrentAA = false;
            bool UseCurrentBA = false;
            bool UseCurrentCA = false;
            bool UseCurrentNA = false;
            bool UseCurrentGA = false;

            // A first pass only collects which parameters are needed, so each one is requested
            // once even when several codes share it. Unsupported phases throw
            // InvalidCastException, and types other than Voltage or Current throw
            // NotSupportedException.
            foreach (ToleranceCode code in ToleranceCodes)
            {
                if (code.VoltageCurrentType == CodesVoltageCurrentType.Voltage)
                {
                    switch (code.Phase)
                    {
                        case CodesPhase.L1:
                            {
                                UseVoltageAV = true;
                            }
                            break;

                        case CodesPhase.L2:
                            {
                                UseVoltageBV = true;
                            }
                            break;

                        case CodesPhase.L3:
                            {
                                UseVoltageCV = true;
                            }
                            break;

                        case CodesPhase.LN:
                            {
                                UseVoltageNV = true;
                            }
                            break;

                        default:
                            {
                                throw new InvalidCastException("Not Valid Phase " + code.Phase);
                            }
                    }
                }
                else if (code.VoltageCurrentType == CodesVoltageCurrentType.Current)
                {
                    switch (code.Phase)
                    {
                        case CodesPhase.L1:
                            {
                                UseCurrentAA = true;
                            }
                            break;

                        case CodesPhase.L2:
                            {
                                UseCurrentBA = true;
                            }
                            break;

                        case CodesPhase.L3:
                            {
                                UseCurrentCA = true;
                            }
                            break;

                        case CodesPhase.LN:
                            {
                                UseCurrentNA = true;
                            }
                            break;

                        case CodesPhase.G:
                            {
                                UseCurrentGA = true;
                            }
                            break;

                        default:
                            {
                                throw new InvalidCastException("Not Valid Phase " + code.Phase);
                            }
                    }
                }
                else
                {
                    throw new NotSupportedException("unknown code " + code.CodeName);
                }
            }

            // Example: a request from 10:00 to 11:00 queries storage from 09:55 to 11:05.
            ToleranceRequest compReq = new ToleranceRequest()
            {
                StartTime = _Request.StartTime - MaxGap,
                EndTime = _Request.EndTime + MaxGap
            };

            // Voltage codes for L1, L2, L3 and LN request FreqHzA to FreqHzN. Current codes for
            // L1, L2, L3, LN and G request VoltRmsA to VoltRmsG. The same mapping is used again
            // below when the vectors are read back.
            if (UseVoltageAV)
            {
                compReq.AddParameter(BinaryParameter.FreqHzA);
            }

            if (UseVoltageBV)
            {
                compReq.AddParameter(BinaryParameter.FreqHzB);
            }

            if (UseVoltageCV)
            {
                compReq.AddParameter(BinaryParameter.FreqHzC);
            }

            if (UseVoltageNV)
            {
                compReq.AddParameter(BinaryParameter.FreqHzN);
            }

            if (UseCurrentAA)
            {
                compReq.AddParameter(BinaryParameter.VoltRmsA);
            }

            if (UseCurrentBA)
            {
                compReq.AddParameter(BinaryParameter.VoltRmsB);
            }

            if (UseCurrentCA)
            {
                compReq.AddParameter(BinaryParameter.VoltRmsC);
            }

            if (UseCurrentNA)
            {
                compReq.AddParameter(BinaryParameter.VoltRmsN);
            }

            if (UseCurrentGA)
            {
                compReq.AddParameter(BinaryParameter.VoltRmsG);
            }

            DALRequestPackage package = new DALRequestPackage();
            package.AddRequest(compReq);
            DALErrors Errors;

            Package RequestResulsPackage = _DAL.RequestData(package, out Errors);

            // Any item count other than one, zero included, ends the method without adding
            // tolerance graphs.
            if (RequestResulsPackage.Items.Count != 1)
            {
                return;
            }

            ToleranceRecord Tolrecord = (ToleranceRecord)RequestResulsPackage.Items[0];

            bool NoTolData = false;

            // An empty start-time list means storage held no tolerance intervals in the window,
            // and every code then gets a NaN placeholder graph.
            if (Tolrecord.StartTime.Count == 0)
            {
                NoTolData = true;
            }

            // The record's own interval bounds serve as the source time axis for every parameter
            // vector read from it.
            List<long> TimeStampFromUTC = Tolrecord.StartTime;
            List<long> TimeStampToUTC = Tolrecord.EndTime;

            #endregion

            #region Graphs Composition

            foreach (ToleranceCode c in ToleranceCodes)
            {
                Graph g = new Graph(c);
                if (!NoTolData)
                {
                    List<float> DataFromStorage = null;
                    List<float> factorList = null;

                    // Parameter selection here has to match the parameters requested above.
                    // Otherwise the record may not hold the vector being asked for.
                    if (c.VoltageCurrentType == CodesVoltageCurrentType.Voltage)
                    {
                        switch (c.Phase)
                        {
                            case CodesPhase.L1:
                                DataFromStorage = Tolrecord.GetParamToleranceVector(BinaryParameter.FreqHzA);
                                factorList = Tolrecord.GetParamFactorVector(BinaryParameter.FreqHzA);

                                break;

                            case CodesPhase.L2:
                                DataFromStorage = Tolrecord.GetParamToleranceVector(BinaryParameter.FreqHzB);
                                factorList = Tolrecord.GetParamFactorVector(BinaryParameter.FreqHzB);

                                break;

                            case CodesPhase.L3:
                                DataFromStorage = Tolrecord.GetParamToleranceVector(BinaryParameter.FreqHzC);
                                factorList = Tolrecord.GetParamFactorVector(BinaryParameter.FreqHzC);

                                break;


                            case CodesPhase.LN:
                                DataFromStorage = Tolrecord.GetParamToleranceVector(BinaryParameter.FreqHzN);
                                factorList = Tolrecord.GetParamFactorVector(BinaryParameter.FreqHzN);

                                break;

                            default:
                                {
                                    throw new InvalidCastException("Not Valid Phase " + c.Phase);
                                }
                        }
                    }
                    else if (c.VoltageCurrentType == CodesVoltageCurrentType.Current)
                    {
                        switch (c.Phase)
                        {
                            case CodesPhase.L1:
                                DataFromStorage = Tolrecord.GetParamToleranceVector(BinaryParameter.VoltRmsA);
                                factorList = Tolrecord.GetParamFactorVector(BinaryParameter.VoltRmsA);
                                break;

                            case CodesPhase.L2:
                                DataFromStorage = Tolrecord.GetParamToleranceVector(BinaryParameter.VoltRmsB);
                                factorList = Tolrecord.GetParamFactorVector(BinaryParameter.VoltRmsB);
                                break;

                            case CodesPhase.L3:
                                DataFromStorage = Tolrecord.GetParamToleranceVector(BinaryParameter.VoltRmsC);
                                factorList = Tolrecord.GetParamFactorVector(BinaryParameter.VoltRmsC);
                                break;

                            case CodesPhase.LN:
                                DataFromStorage = Tolrecord.GetParamToleranceVector(BinaryParameter.VoltRmsN);
                                factorList = Tolrecord.GetParamFactorVector(BinaryParameter.VoltRmsN);
                                break;

                            case CodesPhase.G:
                                DataFromStorage = Tolrecord.GetParamToleranceVector(BinaryParameter.VoltRmsG);
                                factorList = Tolrecord.GetParamFactorVector(BinaryParameter.VoltRmsG);
                                break;

                            default:
                                {
                                    throw new InvalidCastException("Not Valid Phase " + c.Phase);
                                }
                        }
                    }
                    else
                    {
                        throw new NotSupportedException("unknown code " + c.CodeName);
                    }

                    // Each stored value is scaled by the factor at the same index, for example 0.8
                    // × 1.25 = 1.0. factorList must be at least as long as DataFromStorage.
                    List<float> ValueVector = new List<float>(DataFromStorage.Count);
                    for (int i = 0; i < DataFromStorage.Count; i++)
                    {
                        ValueVector.Add(DataFromStorage[i] * factorList[i]);
                    }

                    // Minimum re-timing is applied to the scaled values, and the result is then
                    // resampled onto the linear sample times for the Min vector.
                    List<float> Vector = _Interpolator.DataOfDifferentTimeVector(
                                                            TimeStampFromUTC,// SourceTimeFrom, 
                                                            TimeStampToUTC,//SourceTimeTo,
                                                            ValueVector,//ValueVector,
                                                            _LinearStartTime,//NewTimeStampFrom,
                                                            _LinearEndTime,//NewTimeStampTo,
                                                            Interpolator.ReTimingType.Minimum);

                    List<float> ReSampled = Interpolator.ReSample(Vector, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);

                    g.AddVector(CodesAttribute.Min.ToString(), ReSampled);


                    Vector = _Interpolator.DataOfDifferentTimeVector(
                                                            TimeStampFromUTC,// SourceTimeFrom, 
                                                            TimeStampToUTC,//SourceTimeTo,
                                                            ValueVector,//ValueVector,
                                                            _LinearStartTime,//NewTimeStampFrom,
                                                            _LinearEndTime,//NewTimeStampTo,
                                                            Interpolator.ReTimingType.Maximum);

                    ReSampled = Interpolator.ReSample(Vector, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);

                    g.AddVector(CodesAttribute.Max.ToString(), ReSampled);

                    _Response.AddGraph(g);
                }
                else
                {
                    // compose empty graph with all nans
                    List<float> data = new List<float>(_Request.NumberOfPoints);
                    // Each placeholder holds NumberOfPoints NaN values, so its length matches the
                    // composed time vector.
                    for (int i = 0; i < _Request.NumberOfPoints; i++)
                    {
                        data.Add(float.NaN);
                    }

                    g.AddVector(CodesAttribute.Min.ToString(), data);
                    g.AddVector(CodesAttribute.Max.ToString(), data);

                    _Response.AddGraph(g);
                }
            }
            #endregion
        }

        #endregion

        #region Common Util Methods

        /// <summary>
        /// Creates a Timespan Array by equal time spaces and returns the converted values
        /// This is used for conversion of 10/12 cycles records of frequency, voltage RMS, THD, short voltage
        /// </summary>
        private float[] GetDataValuesFromMultiChannelsPerChannel(BinarySimpleParameterSignal Signal, int channel)
        {
            // Valid channels run from 0 through 32768 inclusive, since the comparison uses
            // greater-than against 2^15.
            if (channel < 0 || channel > Math.Pow(2.0, 15)) throw new ArgumentOutOfRangeException("Channel out of range");

            int numberOfCyclesInSpline = 0;

            // A channel absent from the signal yields NumberOfCycles NaN values, so callers still
            // get a full-length vector.
            if (Signal.ChannelExists(channel))
            {
                numberOfCyclesInSpline = Signal[channel].NumOfCycles;
            }
            else
            {
                numberOfCyclesInSpline = Signal.NumberOfCycles;
                float[] dataAsNaNs = new float[numberOfCyclesInSpline];

                for (int i = 0; i < dataAsNaNs.Length; i++)
                {
                    dataAsNaNs[i] = Single.NaN;
                }

                return dataAsNaNs;
            }

            // The vector is sized from the channel's NumOfCycles. The sum of all Cycles entries
            // must not exceed that size, or the inner write throws IndexOutOfRangeException.
            float[] DataVector = new float[numberOfCyclesInSpline];

            // Get Data
            ushort[] spans = Signal[channel].Cycles;
            double[] v = Signal[channel].Values;
            int j = 0;
            // Expands the run-length pairs so that each value repeats once per cycle it spans.
            // Example: Cycles {2,3} with Values {1.5,4} gives 1.5, 1.5, 4, 4, 4.
            for (int i = 0; i < spans.Length; i++)
            {
                for (ushort n = 0; n < spans[i]; n++)
                {
                    DataVector[j] = (float)v[i];
                    j++;
                }
            }

            return DataVector;
        }

        /// <summary>
        /// Splits the request range into NumberOfPoints equal bins and publishes the bin sample
        /// times as _Response.TimeVector. It returns at once when _IsLinearTimeComposed is set, and
        /// it throws when NumberOfPoints is zero or negative.
        /// </summary>
        private void ComposeLinearTime()
        {
            if ( _IsLinearTimeComposed )
            {
                return;
            }

            if (_Request.NumberOfPoints <= 0)
            {
                throw new InvalidOperationException("Number of points must be greater than 0");
            }

            int NumOfPoints = _Request.NumberOfPoints;

            _LinearTimeSamples = new List<long>(NumOfPoints);
            _LinearTimeFromTo = new List<long>(NumOfPoints + 1);
            _LinearStartTime = new List<long>(NumOfPoints);
            _LinearEndTime = new List<long>(NumOfPoints); 
            #region Assemble Time And Time Axis                              

            long StartInUTCTicks = _Request.StartTime.Ticks;
            long EndInUTCTicks = _Request.EndTime.Ticks;

            long TimeDiff = EndInUTCTicks - StartInUTCTicks;

            double dblTimeDiff = TimeDiff;

            // With a single point the only bin spans the whole request, and its sample time is the
            // request start.
            if (NumOfPoints == 1)
            {
                _LinearTimeSamples.Add(StartInUTCTicks);
                _LinearStartTime.Add(StartInUTCTicks);
                _LinearEndTime.Add(EndInUTCTicks);
                _LinearTimeFromTo.Add(StartInUTCTicks);
                _LinearTimeFromTo.Add(EndInUTCTicks);
            }
            else
            {
                // Sample times are truncated to whole ticks. Example: start 0, end 100, three
                // points gives 0, 33 and 66.
                for (double i = 0; i < NumOfPoints; i++)
                {
                    _LinearTimeSamples.Add(StartInUTCTicks + (long)((i * dblTimeDiff) / NumOfPoints));
                }

                // The boundary list holds the samples followed by the end tick, so it has
                // NumberOfPoints + 1 entries.
                _LinearTimeFromTo.AddRange(_LinearTimeSamples);
                _LinearTimeFromTo.Add(EndInUTCTicks);

                // Each inner boundary closes one bin and opens the next. Example: start 0, end
                // 100, four points gives starts 0, 25, 50, 75 and ends 25, 50, 75, 100.
                _LinearStartTime.Add(_LinearTimeFromTo[0]);
                for ( int i = 1;
                      i < _LinearTimeFromTo.Count - 1 ; 
                      i++)
                {
                    _LinearStartTime.Add(_LinearTimeFromTo[i]);
                    _LinearEndTime.Add(_LinearTimeFromTo[i]);
                }
                _LinearEndTime.Add(_LinearTimeFromTo[_LinearTimeFromTo.Count - 1]);
            }

            #endregion

            _Response.TimeVector = _LinearTimeSamples;
        }

        /// <summary>
        /// Turns digital IO summary codes into 0/1 levels: 0 becomes NaN, 1 becomes 0 and 2 becomes
        /// 1. Code 3, meaning both states occurred, becomes 1 for Max and 0 for Min, so the Max/Min
        /// pair shows the full swing. Any other code throws.
        /// </summary>
        private List<float> GetIODataFromSummaryVector(List<float> Data, CodesAttribute Attribute)
        {
            if (Data == null)
            {
                throw new ArgumentNullException("Data");
            }

            // Only Min and Max are accepted, because code 3 needs to know which extreme to report.
            if (Attribute != CodesAttribute.Max && Attribute != CodesAttribute.Min)
            {
                throw new ArgumentException("Attribute can be Min or Max");
            }
            
            List<float> FloatValues = new List<float>(Data.Count);

            for (int i = 0; i < Data.Count; i++)
            {
                // NaN ( / 0 means missing data on summary )
                if (Data[i] == 0)
                {
                    FloatValues.Add(Single.NaN);
                }
                    // 1 means this summary is at LOW
                else if (Data[i] == 1)
                {
                    FloatValues.Add(0);
                }
                    // 2 means this summary is at HIGH
                else if (Data[i] == 2)
                {
                    FloatValues.Add(1);
                }
                    // 3 means this summary is at LOW and HIGH
                else if (Data[i] == 3)
                {
                    if (Attribute == CodesAttribute.Max)
                    {
                        FloatValues.Add(1);
                    }
                    else if (Attribute == CodesAttribute.Min)
                    {
                        FloatValues.Add(0);
                    }
                }
                else
                {
                    throw new Exception("Ilegal Digital IO Number " + Data[i]);
                }
            }

            return FloatValues;
        }


        /// <summary>
        /// Creates the MathProcessor only once per handler, using the request's user name. Later
        /// calls reuse the existing instance.
        /// </summary>
        private void InitializeMathProcessor()
        {
            if (_NewMathProcessor == null)
            {
                _NewMathProcessor = new MathProcessor(_Logger, FENROBEXGlobal.RequestProcessingScheduler, _Request.UserName);
            }
        }

        /// <summary>
        /// Maps true to 1 and false to 0 while keeping order and count. A null list throws at
        /// Data.Count.
        /// </summary>
        private static List<float> ConvertBoolListToFloatList(List<bool> Data)
        {
            List<float> FloatData = new List<float>(Data.Count);
            for (int i = 0; i < Data.Count; i++)
            {
                if (Data[i])
                {
                    FloatData.Add(1);
                }
                else
                {
                    FloatData.Add(0);
                }
            }



            return FloatData;
        }

        #endregion

        #region Calculation Methods
        /// <summary>
        /// Builds one From/To interval per end timestamp, where each interval nominally spans
        /// ConstantDuration back from its end. Each interval after the first starts one tick after
        /// the previous end when it touches, overlaps or follows a gap no larger than GapThreshold.
        /// It keeps its nominal start when the gap is larger. An empty input leaves both outputs
        /// null.
        /// </summary>
        private static void EndTimeStampAndConstantDuration2FromAndTo(
            List<long> EndTimeStamps,
            TimeSpan ConstantDuration,
            TimeSpan GapThreshold,
            out List<long> From,
            out List<long> To)
        {
            From = null;
            To = null;

            if (EndTimeStamps.Count == 0)
            {
                return;
            }

            // Initialize From&To
            List<long> FromUTC = new List<long>();
            List<long> ToUTC = new List<long>();
            FromUTC.Add(EndTimeStamps[0] - ConstantDuration.Ticks);
            ToUTC.Add(EndTimeStamps[0]);

            for (int i = 1; i < EndTimeStamps.Count; i++)
            {
                // This is the gap between this interval's nominal start and the previous end.
                // Example: with duration 10 and threshold 3, ends 10, 20, 35, 42 give [0,10],
                // [11,20], [25,35], [36,42].
                long diffTicks = EndTimeStamps[i] - ConstantDuration.Ticks - EndTimeStamps[i - 1];

                // Adding one tick when the interval touches the previous one keeps adjacent
                // intervals from sharing a boundary tick.
                if (diffTicks == 0)
                {
                    FromUTC.Add(EndTimeStamps[i] - ConstantDuration.Ticks + 1);
                    ToUTC.Add(EndTimeStamps[i]);
                }
                else if (diffTicks > 0)
                {
                    if (diffTicks > GapThreshold.Ticks)
                    {
                        FromUTC.Add(EndTimeStamps[i] - ConstantDuration.Ticks);
                        ToUTC.Add(EndTimeStamps[i]);
                    }
                    else
                    {
                        FromUTC.Add(EndTimeStamps[i - 1] + 1);
                        ToUTC.Add(EndTimeStamps[i]);
                    }
                }
                else
                {
                    FromUTC.Add(EndTimeStamps[i - 1] + 1);
                    ToUTC.Add(EndTimeStamps[i]);
                }
            }

            To = ToUTC;
            From = FromUTC;
        }

        #region PST to PLT

        /// <summary>
        /// Computes a PLT series from PST values. Each output is the cube root of the mean of the
        /// cubes of the current value and the 11 before it. Fewer than 12 contiguous values yield
        /// NaN, so the first 11 records are always NaN. StartTime and EndTime must be at least as
        /// long as Data.
        /// </summary>
        private static List<float> PST2PLT(List<long> StartTime, List<long> EndTime, List<float> Data, TimeSpan MaxGap)
        {
            int N = 12;

            List<float> PLT = new List<float>(Data.Count);

            for (int rec = 0; rec < Data.Count; rec++)
            {
                int numberOfValues;
                double tempValue = 0;
                // On the first step the comparison is against the record's own end, which gives
                // zero. After that, lastEndTime becomes each record's start, so the check measures
                // the gap from the earlier record's end to the later record's start.
                long lastEndTime = EndTime[rec];

                for (numberOfValues = 0; numberOfValues < N; numberOfValues++)
                {
                    int idxToUse = rec - numberOfValues;

                    if (idxToUse < 0 || Math.Abs(lastEndTime - EndTime[idxToUse]) > MaxGap.Ticks)
                    {
                        break;
                    }

                    tempValue += Data[idxToUse] * Data[idxToUse] * Data[idxToUse];
                    lastEndTime = StartTime[idxToUse];
                }

                // Example: twelve values of 2.0 cube to 8 each, sum to 96, average to 8, and give
                // a PLT of 2.0.
                if (numberOfValues == N)
                {
                    tempValue /= N;
                    tempValue = Math.Pow(tempValue, 1.0 / 3);

                    PLT.Add((float)(tempValue));
                }
                else
                {
                    PLT.Add(Single.NaN);
                }
            }

            return PLT;
        }
        #endregion


        /// <summary>
        /// This method inserts a gap to the data vector(s) - first timestamp vector and the following data vectors if a time distance between two points is bigger than MaxGap
        /// If inserted a gap, two points are inserted as gap instead of one.
        /// The gap value is the middle between the two time stamps, and the gap length is the MaxGap given to the method
        /// Example : MaxGap * 2 -----[point]-Gap-[point]-----
        ///                                     /\
        ///                                 This is the insert gap (between the two points)
        /// this will prevent any interpolation to become straight line
        /// </summary>
        /// <param name="Time"></param>
        /// <param name="DataVectors"></param>
        /// <param name="MaxGap"></param>
        private static void FixSpacingForSingleTimeStampVectors(ref List<long> Time, ref List<List<float>> DataVectors, TimeSpan MaxGap)
        {
            // New lists are built and assigned back through ref, so the caller's original lists
            // are not changed.
            List<long> newTime = new List<long>(Time.Count);

            List<List<float>> newDataVectors = new List<List<float>>(DataVectors.Count);
            for (int dv = 0; dv < DataVectors.Count; dv++)
            {
                newDataVectors.Add(new List<float>(DataVectors[dv].Count));
            }


            for (int i = 0; i < Time.Count; i++)
            {

                newTime.Add(Time[i]);
                for (int dv = 0; dv < DataVectors.Count; dv++)
                {
                    newDataVectors[dv].Add(DataVectors[dv][i]);
                }

                // Only a gap strictly larger than MaxGap is split. Example: MaxGap of 10 ticks and
                // times 0, 30 give 0, 5, 25, 30, with NaN values at 5 and 25. Each data vector
                // must have at least Time.Count entries.
                if (i < Time.Count - 1 && Time[i + 1] - Time[i] > MaxGap.Ticks)
                {
                    newTime.Add(Time[i] + MaxGap.Ticks / 2);
                    newTime.Add(Time[i + 1] - MaxGap.Ticks / 2);
                    newDataVectors.ForEach(Vector =>
                    {
                        Vector.Add(Single.NaN);
                        Vector.Add(Single.NaN);
                    });
                }
            }

            Time = newTime;
            DataVectors = newDataVectors;
        }

        /// <summary>
        /// Gives each sample an interval reaching halfway to each neighbour. The first sample
        /// reaches back by half the first gap, and the last reaches forward by half the last gap. A
        /// single sample spans the full DateTime range, and an empty input leaves both outputs
        /// null.
        /// </summary>
        private static void Samples2DurationsByHalfs(
            List<long> TimeStamps,
            out List<long> From,
            out List<long> To)
        {
            From = null;
            To = null;

            if (TimeStamps.Count == 0)
            {
                return;
            }

            From = new List<long>(TimeStamps.Count);
            To = new List<long>(TimeStamps.Count);

            long tDiffNext;
            long tDiffLast;
            long tDiffNextHalf;
            long tDiffPrevHalf;

            if (TimeStamps.Count == 1)
            {
                From.Add(DateTime.MinValue.Ticks);
                To.Add(DateTime.MaxValue.Ticks);
                return;
            }

            // Example: samples 0, 10, 30 give [-5,5], [5,20] and [20,40]. The halves use integer
            // division, so an odd gap such as 7 leaves one tick uncovered between neighbours.
            tDiffLast = TimeStamps[1] - TimeStamps[0];
            tDiffPrevHalf = tDiffLast / 2;
            for (int rec = 0; rec < TimeStamps.Count - 1; rec++)
            {
                tDiffNext = TimeStamps[rec + 1] - TimeStamps[rec];
                tDiffNextHalf = tDiffNext / 2;

                From.Add(TimeStamps[rec] - tDiffPrevHalf);
                To.Add(TimeStamps[rec] + tDiffNextHalf);

                tDiffLast = tDiffNext;
                tDiffPrevHalf = tDiffNextHalf;
            }

            // The last sample reuses the previous half-gap on both sides, because it has no
            // following sample.
            From.Add(TimeStamps[TimeStamps.Count - 1] - tDiffPrevHalf);
            To.Add(TimeStamps[TimeStamps.Count - 1] + tDiffPrevHalf);
        }

        #endregion
    }
}

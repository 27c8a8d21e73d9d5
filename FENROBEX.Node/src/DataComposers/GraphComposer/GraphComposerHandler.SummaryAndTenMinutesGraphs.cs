/*
 * Builds graph responses from stored summary and ten-minute aggregated records, retimed onto the
 * request's linear time axis. ComposeParameterGraphsSummary gathers voltage/current, IO and
 * user-value codes from _GraphCodeCollection and rewrites some of them into the codes it requests.
 * It then asks _DAL, in one package, for the summary records and the nominal values, runs each
 * record through _Interpolator according to its attribute, and collects the vectors in a
 * GraphBuilder. ComposeTenMinAggregationParametersGraph follows the same fetch, retime and build
 * path, but only for ten-minute voltage/current codes. Both call ComposeLinearTime before retiming
 * and record timing entries in _ComposingStatistics. Both finish by turning each builder signal
 * into a Graph on _Response that carries the fetched nominal record.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using FENROBEX.DAL.Request;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Node.DAL;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Node.Common;
using FENROBEX.Logger;


namespace FENROBEX.Node.DataComposers.GraphComposer
{
    public sealed partial class GraphComposerHandler
    {
        #region Private Summary Graph Composition

        /// <summary>
        /// Returns without adding graphs in any of these cases: no code qualifies, the DAL package
        /// does not hold exactly two items, the summary result is not the expected dictionary, or
        /// that dictionary is empty and no code needs a NaN placeholder.
        /// </summary>
        private void ComposeParameterGraphsSummary()
        {
            #region Filtering
            
            // Working set for both passes below; as a HashSet it keeps a code that is added twice
            // only once, by ParameterCode equality.
            HashSet<ParameterCode> ParameterCodes = new HashSet<ParameterCode>();

            HashSet<VoltageCurrentCode> VoltageCurrentCodes = _GraphCodeCollection.GetCodes<VoltageCurrentCode>();
            // After these filters no statistics, data-existence, one-day, ten-minute or
            // Monitoring-group code is left; ten-minute codes are graphed by
            // ComposeTenMinAggregationParametersGraph instead.
            VoltageCurrentCodes.RemoveWhere(p => (p is StatisticsCode));
            VoltageCurrentCodes.RemoveWhere(p => (p is DataExistenceCode));
            VoltageCurrentCodes.RemoveWhere(p => p.AggregationType == CodesAggregationType.OneDay);
            VoltageCurrentCodes.RemoveWhere(p => p.AggregationType == CodesAggregationType.TenMinutes);
            VoltageCurrentCodes.RemoveWhere(p => p.Group == CodesGroup.Monitoring);



            HashSet<IOCode> IOCodes = _GraphCodeCollection.GetCodes<IOCode>();

            HashSet<UserValueCode> UserValueCodes = _GraphCodeCollection.GetCodes<UserValueCode>();
            
            // Collects codes that match none of the request branches below and whose
            // HasSummaryData is false; they are not requested and get an all-NaN vector in the
            // wave section.
            HashSet<ParameterCode> ParameterCodesWithoutSummary = new HashSet<ParameterCode>();

            bool HasHarmonicInterHarmonicCodes = false, HasFundamentalCodes = false;

            foreach (VoltageCurrentCode VCCode in VoltageCurrentCodes)
            {
                ParameterCodes.Add(VCCode);

                // A code in any of these three groups sets HasHarmonicInterHarmonicCodes, which
                // triggers the nominal-frequency lookup below.
                if (VCCode.Group == CodesGroup.Fundamental || VCCode.Group == CodesGroup.Harmonic || VCCode.Group == CodesGroup.InterHarmonic)
                    HasHarmonicInterHarmonicCodes = true;
                else if (VCCode.Group == CodesGroup.Fundamental)
                    HasFundamentalCodes = true;
            }

            foreach (IOCode IOCode in IOCodes)
            {
                ParameterCodes.Add(IOCode);
            }

            foreach (UserValueCode Code in UserValueCodes)
            {
                ParameterCodes.Add(Code);
            }

            #endregion

            //No codes to summarize => return
            if (ParameterCodes.Count == 0)
                return;

            // Runs only once there is something to graph, and before the loops that read
            // _LinearStartTime, _LinearEndTime and _LinearTimeSamples.
            ComposeLinearTime();

            Stopwatch _Stopwatch = new Stopwatch();

            GraphBuilder _GraphBuilder = new GraphBuilder();

            // The conversion helpers receive this resolution, so it shapes the codes that are
            // requested and then looked up. It stays 10 when no fundamental, harmonic or
            // interharmonic code is present.
            int _HarmonicInterHarmonicResolution = 10;

            if (HasHarmonicInterHarmonicCodes || HasFundamentalCodes)
            {
                #region Finding Out _NumberOfSamplesPerCycle

                // A separate DAL round trip fetches the nominal record at the request's end time
                // only to read NominalFrequency; Items[0] is taken as that record.
                NominalRequest _NominalRequest1 = new NominalRequest();
                _NominalRequest1.Time = _Request.EndTime.Ticks;
                _NominalRequest1.AllNominals = true;

                DALRequestPackage _DALRequestPackage1 = new DALRequestPackage();

                _DALRequestPackage1.AddRequest(_NominalRequest1);
                
                Package _Package1 = _DAL.RequestData(_DALRequestPackage1);

                NominalRecord _NominalRecord = _Package1.Items[0] as NominalRecord;

                float _NominalFrequency = _NominalRecord.NominalFrequency;
                
                // Exact float comparison: 50 gives 10 and 60 gives 12. Any other value, for
                // example 55, throws NotSupportedException and aborts the whole composition.
                if (_NominalFrequency == 50)
                    _HarmonicInterHarmonicResolution = 10;
                else if (_NominalFrequency == 60)
                    _HarmonicInterHarmonicResolution = 12;
                else
                    throw new NotSupportedException();

                #endregion
            }
           
            // Fetch timing starts here, so the nominal lookup above is not counted in
            // ParameterGraphsFetchingDurationSummary.
            _Stopwatch.Start();

            SummaryRequest _SummaryRequest = new SummaryRequest();

            // This loop fixes which codes are fetched; the second loop rebuilds the same converted
            // codes so that its dictionary lookups hit the requested keys.
            foreach (ParameterCode _ParameterCode in ParameterCodes)
            {
                // This branch is tested first, so a cycle-computed voltage/current code is
                // requested only as its peak conversion, whatever its group.
                if (_ParameterCode is VoltageCurrentCode && (_ParameterCode as VoltageCurrentCode).ComputationType == CodesComputationType.Cycle)
                {
                    VoltageCurrentCode _PeakCode = ConvertWaveCodeToPeakCode((VoltageCurrentCode)_ParameterCode);

                    _SummaryRequest.AddCode(_PeakCode);
                }
                else if (_ParameterCode.Group == CodesGroup.Fundamental)
                {
                    // A fundamental code is requested as its interharmonic-phasor conversion plus
                    // the code ConvertAngleCodeToAmplitudeCode derives from it. Post-processing
                    // looks up that second code for AngleOffsetVector.
                    VoltageCurrentCode _InterHarmonicPhasorCode = ConvertFundamentalPhasorToInterHarmonicPhasor((VoltageCurrentCode)_ParameterCode, _HarmonicInterHarmonicResolution);

                    _SummaryRequest.AddCode(_InterHarmonicPhasorCode);

                    VoltageCurrentCode _AmplitudeCode = ConvertAngleCodeToAmplitudeCode(_InterHarmonicPhasorCode, _HarmonicInterHarmonicResolution);

                    _SummaryRequest.AddCode(_AmplitudeCode);
                }
                else if (_ParameterCode.Group == CodesGroup.Harmonic || _ParameterCode.Group == CodesGroup.InterHarmonic)
                {
                    // Harmonic and interharmonic codes are requested unchanged, plus their
                    // ConvertAngleCodeToAmplitudeCode counterpart, which post-processing reads as
                    // AngleOffsetVector.
                    VoltageCurrentCode _AmplitudeCode = ConvertAngleCodeToAmplitudeCode((VoltageCurrentCode)_ParameterCode, _HarmonicInterHarmonicResolution);

                    _SummaryRequest.AddCode(_ParameterCode);
                    _SummaryRequest.AddCode(_AmplitudeCode);
                }
                else if (_ParameterCode.HasSummaryData)
                {
                    // Any other code is requested only when HasSummaryData says stored summary
                    // data exists.
                    _SummaryRequest.AddCode(_ParameterCode);
                }
                else
                {
                    ParameterCodesWithoutSummary.Add(_ParameterCode);
                }
            }

            // The request spans the full requested range; OptimizeQuery and Resolution tell the
            // DAL how to read it.
            _SummaryRequest.StartTime = _Request.StartTime;
            _SummaryRequest.EndTime = _Request.EndTime;

            _SummaryRequest.OptimizeQuery = true;
            
            _SummaryRequest.Resolution = SummaryResolution.Summary1;

            // ForceSummary1GraphComposing keeps Summary1. Otherwise a duration above
            // THRESHOLD_FOR_SUMMARY1 moves to Summary2, and any duration above
            // THRESHOLD_FOR_SUMMARY2 ends at Summary3, because that check runs second.
            if (_Request.ForceSummary1GraphComposing == false)
            {
                if (_Request.Duration > THRESHOLD_FOR_SUMMARY1)
                {
                    _SummaryRequest.Resolution = SummaryResolution.Summary2;
                }

                if (_Request.Duration > THRESHOLD_FOR_SUMMARY2)
                {
                    _SummaryRequest.Resolution = SummaryResolution.Summary3;
                }
            }

            // This nominal request shares the package with the summary request, so the result is
            // expected to hold the summary dictionary at index 0 and the nominal record at index
            // 1.
            NominalRequest _NominalRequest = new NominalRequest();
            _NominalRequest.Time = _Request.EndTime.Ticks;
            _NominalRequest.AllNominals = true;

            DALRequestPackage _DALRequestPackage = new DALRequestPackage();
            _DALRequestPackage.AddRequest(_SummaryRequest);
            _DALRequestPackage.AddRequest(_NominalRequest);

            Package _Package = _DAL.RequestData(_DALRequestPackage);

            // Any other item count returns with no graphs and no timing statistics.
            if (_Package.Items.Count != 2)
                return;

            Dictionary<ParameterCode, SummaryRecord> _SummaryData = _Package.Items[0] as Dictionary<ParameterCode, SummaryRecord>;
            // The as operator yields null for an item of another type, and NominalValues is then
            // attached as null to every graph.
            NominalRecord NominalValues = _Package.Items[1] as NominalRecord;

            if (_SummaryData == null)
                return;

            // An empty result returns early only when no code needs a NaN graph from the wave
            // section.
            if (_SummaryData.Count == 0 && ParameterCodesWithoutSummary.Count == 0)
                return;

            // Fetch time covers request building, the DAL call and the result checks; the
            // stopwatch is then reset and reused for the computation phase.
            _Stopwatch.Stop();
            _ComposingStatistics.Add("ParameterGraphsFetchingDurationSummary", _Stopwatch.Elapsed.TotalMilliseconds + "ms");
            _Stopwatch.Reset();
            
            _Stopwatch.Start();

            foreach (ParameterCode _ParameterCode in ParameterCodes)
            {
                // Starts as the requested code and is reassigned below to the converted form used
                // as dictionary key, while _ParameterCode keeps the original.
                ParameterCode _ParameterCodeClone = _ParameterCode;

                #region Parameter interpretation

                // Attribute, AvgType and graph code are all read before any conversion, so the
                // graph is filed under the original parameter.
                CodesAttribute _Attribute = _ParameterCodeClone.ParameterAttribute;

                AvgCalculationType _AvgType = _ParameterCodeClone.AvgType; 

                Interpolator.ReTimingType _IntRetiming;

                // The averaging mode is resolved for every code, so an AvgType other than
                // Arithmetic or RMS throws NotSupportedException even for a Min or Max attribute.
                switch (_AvgType)
                {
                    case AvgCalculationType.Arithmetic:
                        _IntRetiming = Interpolator.ReTimingType.AverageArithmetic;
                        break;

                    case AvgCalculationType.RMS:
                        _IntRetiming = Interpolator.ReTimingType.AverageRMS;
                        break;

                    default:
                        throw new NotSupportedException();
                }

                // The builder is keyed by this graph code and the attribute; each builder signal
                // later becomes one Graph with one vector per attribute it holds.
                ParameterCode _GraphParameterCode = CodeFactory.GetParameterForAllAttributes(_ParameterCodeClone);

                #endregion

                #region Preprocessing Harmonic&InterHarmonic

                // Rebuilds the request loop's keys in sequence: a cycle code becomes its peak
                // code, and a code whose group is then Fundamental becomes its interharmonic
                // phasor. Without this, the ContainsKey check below would miss the requested keys.
                if (_ParameterCodeClone is VoltageCurrentCode)
                {
                    if ((_ParameterCodeClone as VoltageCurrentCode).ComputationType == CodesComputationType.Cycle)
                    {
                        _ParameterCodeClone = ConvertWaveCodeToPeakCode((VoltageCurrentCode)_ParameterCodeClone);
                    }

                    if (_ParameterCodeClone.Group == CodesGroup.Fundamental)
                    {
                        _ParameterCodeClone = ConvertFundamentalPhasorToInterHarmonicPhasor((VoltageCurrentCode)_ParameterCodeClone, _HarmonicInterHarmonicResolution);
                    }
                }

                #endregion

                // Decided on the converted code; when true, every retimed vector passes through
                // ReduceTwoPowerFactorValue.
                bool IsTriplenAngle = (_ParameterCodeClone.Group == CodesGroup.TriplenAngle);

                #region _SummaryData not contains _ParameterCodeClone => return

                // A code missing from the result is logged with its attribute under the Database
                // tag and skipped, so it gets no graph while other codes proceed.
                if (_SummaryData.ContainsKey(_ParameterCodeClone) == false)
                {
                    _Logger.Report(LogType.Error, "Data not found for " + _ParameterCodeClone.ToString() + "_" + _Attribute.ToString(), SolsaVelLog.TagList(LogTag.Database), _Request.UserName);

                    continue;
                }

                #endregion

                // The start and end vectors give each stored record's span, which the interpolator
                // maps onto the linear time axis.
                List<long> _SummaryStartTimeVector = _SummaryData[_ParameterCodeClone].StartTime;
                List<long> _SummaryEndTimeVector = _SummaryData[_ParameterCodeClone].EndTime;

                List<float> _SummaryDataVector = new List<float>();

                #region Fetching Data

                // The reader depends on IOType. Current1, Current2 and Current4 read floats
                // through GetIODataFromSummaryVector with the attribute, ThermalCapacity and
                // ThermalLife read doubles, and THD reads floats directly. Any other IOType keeps
                // the empty list created above.
                if (_ParameterCodeClone is IOCode)
                {
                    List<float> _TempSummaryDataVector = null;

                    switch ((_ParameterCodeClone as IOCode).IOType)
                    {
                        case CodeIOType.Current1:
                            _TempSummaryDataVector = _SummaryData[_ParameterCodeClone].GetSummaryVector<float>();
                            _SummaryDataVector = GetIODataFromSummaryVector(_TempSummaryDataVector, _Attribute);
                            break;

                        case CodeIOType.Current2:
                            _TempSummaryDataVector = _SummaryData[_ParameterCodeClone].GetSummaryVector<float>();
                            _SummaryDataVector = GetIODataFromSummaryVector(_TempSummaryDataVector, _Attribute);
                            break;

                        case CodeIOType.Current4:
                            _TempSummaryDataVector = _SummaryData[_ParameterCodeClone].GetSummaryVector<float>();
                            _SummaryDataVector = GetIODataFromSummaryVector(_TempSummaryDataVector, _Attribute);
                            break;

                        case CodeIOType.ThermalCapacity:
                            List<double> _DoubleVector = _SummaryData[_ParameterCodeClone].GetSummaryVector<double>();
                            // Narrowing double to float loses precision, and values beyond float
                            // range become infinity.
                            _SummaryDataVector = _DoubleVector.ConvertAll(new Converter<double, float>(p => (float)p));
                            break;
                        case CodeIOType.ThermalLife:
                            List<double> _DoubleVector2 = _SummaryData[_ParameterCodeClone].GetSummaryVector<double>();
                            _SummaryDataVector = _DoubleVector2.ConvertAll(new Converter<double, float>(p => (float)p));
                            break;

                        case CodeIOType.THD:
                            _SummaryDataVector = _SummaryData[_ParameterCodeClone].GetSummaryVector<float>();
                            break;
                        default:
                            break;
                    }
                }
                else if (_ParameterCodeClone is UserValueCode)
                {
                    // User values are stored as doubles and narrowed to float the same way.
                    List<double> _DoubleVector = _SummaryData[_ParameterCodeClone].GetSummaryVector<double>();
                    _SummaryDataVector = _DoubleVector.ConvertAll(new Converter<double, float>(p => (float)p));
                }
                else
                {
                    _SummaryDataVector = _SummaryData[_ParameterCodeClone].GetSummaryVector<float>();
                }

                #endregion
                
                #region Post Processing

                // Stays empty for other groups. For harmonic, interharmonic and fundamental codes
                // it is filled below and later drives the angle graph for Avg.
                bool HarmonicOrFundamental = false;
                List<float> AngleOffsetVector = new List<float>();

                //Summary data has only amplitude code, to get angle data that
                //corresponds to the fetched amplitude data, this needs to be done
                if (_ParameterCodeClone.Group == CodesGroup.Harmonic || _ParameterCodeClone.Group == CodesGroup.InterHarmonic || _ParameterCodeClone.Group == CodesGroup.Fundamental)
                {
                    HarmonicOrFundamental = true;

                    VoltageCurrentCode _AngleCode = ConvertAngleCodeToAmplitudeCode((VoltageCurrentCode)_ParameterCodeClone, _HarmonicInterHarmonicResolution);

                    AngleOffsetVector = _SummaryData[_AngleCode].GetSummaryVector<float>();

                    for (int i = 0; i < AngleOffsetVector.Count; i++)
                    {
                        // Each data sample whose AngleOffsetVector entry is NaN or zero becomes
                        // NaN. For example, entries [1.2, 0, NaN] blank the second and third
                        // samples. This applies to Min, Max and Avg alike.
                        if (float.IsNaN(AngleOffsetVector[i]) || AngleOffsetVector[i] == 0)
                        {
                            _SummaryDataVector[i] = float.NaN;
                        }
                    }
                }
                
                #endregion

                // Every branch retimes the stored spans onto _LinearStartTime/_LinearEndTime
                // before handing the vector to the builder; an unknown attribute is logged as
                // Fatal and contributes no vector.
                switch (_Attribute)
                {
                    #region Minimum

                    case CodesAttribute.Min:

                        List<float> TempSummaryMin = _Interpolator.DataOfDifferentTimeVector(_SummaryStartTimeVector, _SummaryEndTimeVector, _SummaryDataVector, _LinearStartTime, _LinearEndTime, Interpolator.ReTimingType.Minimum);

                        if (IsTriplenAngle)
                        {
                            // Rewrites the retimed list in place through ref, so the builder
                            // receives the reduced values.
                            ReduceTwoPowerFactorValue(ref TempSummaryMin);
                        }

                        _GraphBuilder.SetGraph(_GraphParameterCode, _Attribute, TempSummaryMin);

                        break;


                    #endregion

                    #region Maximum

                    case CodesAttribute.Max:

                        List<float> TempSummaryMax = _Interpolator.DataOfDifferentTimeVector(_SummaryStartTimeVector, _SummaryEndTimeVector, _SummaryDataVector, _LinearStartTime, _LinearEndTime, Interpolator.ReTimingType.Maximum);

                        if (IsTriplenAngle)
                        {
                            ReduceTwoPowerFactorValue(ref TempSummaryMax);
                        }

                        _GraphBuilder.SetGraph(_GraphParameterCode, _Attribute, TempSummaryMax);

                        break;

                    #endregion

                    #region Average

                    case CodesAttribute.Avg:

                        // Other codes use the AvgType mode. Harmonic and fundamental Avg instead
                        // pairs AngleOffsetVector with the data vector, retimes with AverageAngle
                        // and stores the result through SetAngleGraph.
                        if (HarmonicOrFundamental == false)
                        {
                            List<float> TempSummaryAverage = _Interpolator.DataOfDifferentTimeVector(_SummaryStartTimeVector, _SummaryEndTimeVector, _SummaryDataVector, _LinearStartTime, _LinearEndTime, _IntRetiming);

                            if (IsTriplenAngle)
                            {
                                ReduceTwoPowerFactorValue(ref TempSummaryAverage);
                            }

                            _GraphBuilder.SetGraph(_GraphParameterCode, _Attribute, TempSummaryAverage);
                        }
                        else
                        {
                            List<VectorValues> _AngleGraphList = _Interpolator.DataOfDifferentTimeVectorForAngleGraphs(_SummaryStartTimeVector, _SummaryEndTimeVector, AngleOffsetVector, _SummaryDataVector, _LinearStartTime, _LinearEndTime, null, Interpolator.ReTimingType.AverageAngle);
                            
                            _GraphBuilder.SetAngleGraph(_GraphParameterCode, _Attribute, _AngleGraphList);
                        }

                        break;

                    #endregion

                    default:

                        // Logging does not stop the loop; the remaining codes are still processed.
                        _Logger.Report(LogType.Fatal, "Attribute " + _Attribute.ToString() + "is unknown", SolsaVelLog.TagList(), _Request.UserName);

                        break;
                }
            }

            // Recorded before the wave section, so the NaN fill is not timed.
            _Stopwatch.Stop();
            _ComposingStatistics.Add("ParameterGraphsComputationDurationSummary", _Stopwatch.Elapsed.TotalMilliseconds + "ms");
            _Stopwatch.Reset();

            #region Wave

            // Each code without summary data gets a vector of NumberOfPoints NaN values (500
            // points give 500 NaNs), appended under its graph code and attribute so the response
            // still lists it.
            if (ParameterCodesWithoutSummary.Count > 0)
            {
                List<float> WaveDataVector = new List<float>(_Request.NumberOfPoints);

                for (int i = 0; i < _Request.NumberOfPoints; i++)
                    WaveDataVector.Add(float.NaN);

                foreach (ParameterCode _ParameterCode in ParameterCodesWithoutSummary)
                {
                    Graph WaveGraph = new Graph(_ParameterCode);

                    CodesAttribute _Attribute = _ParameterCode.ParameterAttribute;

                    ParameterCode GraphParameterCode = CodeFactory.GetParameterForAllAttributes(_ParameterCode);

                    _GraphBuilder.AppendGraph(GraphParameterCode, _Attribute, WaveDataVector);
                }
            }

            #endregion

            // Called after every vector has been set or appended, and before GetGraphsList reads
            // the signals.
            _GraphBuilder.FinalizeAverageParmeters();

            {

                // Each signal becomes one Graph holding a float vector per attribute, named by the
                // attribute's ToString, plus the nominal record fetched with the data.
                List<SingleVectorGraphSignal> _GraphList = _GraphBuilder.GetGraphsList();

                _GraphList.ForEach(
                
                    delegate(SingleVectorGraphSignal Signal)
                    {
                        ParameterCode GraphParameterCode = Signal.GraphCode;

                        Graph _Graph = new Graph(GraphParameterCode);

                        foreach (CodesAttribute _Attribute in Signal.GetAttributes())
                        {
                            _Graph.AddVector<float>(_Attribute.ToString(), Signal[_Attribute]);
                        }

                        _Graph.NominalValues = NominalValues;

                        // Each graph gets its own copies of the linear start and end times;
                        // _Response.TimeVector is replaced by a fresh copy for every graph, ending
                        // with the same contents.
                        if (_Request.GenerateTimeVector == true)
                        {
                            _Graph.StartTimeVector = new List<long>(_LinearStartTime);
                            _Graph.EndTimeVector = new List<long>(_LinearEndTime);

                            _Response.TimeVector = new List<long>(_LinearStartTime);
                        }

                        _Response.AddGraph(_Graph);

                    }
                );
            }
        }

        #endregion

        #region Private Ten Minutes Aggregation Graph Composition

        /// <summary>
        /// Unlike the summary path, this method does no code conversion, no angle or triplen
        /// handling and no NaN fill for codes without data.
        /// </summary>
        private void ComposeTenMinAggregationParametersGraph()
        {
            HashSet<VoltageCurrentCode> ParameterCodesQualified = _GraphCodeCollection.GetCodes<VoltageCurrentCode>();

            // Keeps only TenMinutes aggregation codes, the ones the summary method filters out by
            // aggregation type.
            ParameterCodesQualified.RemoveWhere(p => (p.AggregationType != CodesAggregationType.TenMinutes));

            ParameterCodesQualified.RemoveWhere(p => (p is DataExistenceCode));

            if (ParameterCodesQualified.Count == 0)
                return;

            // Runs before the retiming and ReSample calls below, which read the linear time
            // fields.
            ComposeLinearTime();
            
            Stopwatch _Stopwatch = new Stopwatch();

            GraphBuilder _GraphBuilder = new GraphBuilder();

            _Stopwatch.Start();

            // Always reads Summary1 at TenMinutes aggregation over the full range, whatever the
            // request duration.
            AggregationRequest _AggregationRequest = new AggregationRequest();

            foreach (ParameterCode _ParameterCode in ParameterCodesQualified)
            {
                _AggregationRequest.AddCode(_ParameterCode);
            }

            _AggregationRequest.StartTime = _Request.StartTime;
            _AggregationRequest.EndTime = _Request.EndTime;
            _AggregationRequest.OptimizeQuery = true;
            _AggregationRequest.Resolution = SummaryResolution.Summary1;
            _AggregationRequest.Aggregation = CodesAggregationType.TenMinutes;

            // As in the summary path, the package is expected to hold the aggregation dictionary
            // at index 0 and the nominal record at index 1.
            NominalRequest _NominalRequest = new NominalRequest();
            _NominalRequest.Time = _Request.EndTime.Ticks;
            _NominalRequest.AllNominals = true;

            DALRequestPackage _DALRequestPackage = new DALRequestPackage();
            _DALRequestPackage.AddRequest(_AggregationRequest);
            _DALRequestPackage.AddRequest(_NominalRequest);

            Package _Package = _DAL.RequestData(_DALRequestPackage);

            if (_Package.Items.Count != 2)
                return;

            Dictionary<ParameterCode, SummaryRecord> _SummaryData = _Package.Items[0] as Dictionary<ParameterCode, SummaryRecord>;
            NominalRecord NominalValues = _Package.Items[1] as NominalRecord;

            if (_SummaryData == null)
                return;

            // An empty result returns with no timing statistics and no placeholder graphs.
            if (_SummaryData.Count == 0)
                return;

            _Stopwatch.Stop();
            _ComposingStatistics.Add("ParameterGraphsFetchingDurationSummaryTwoHours", _Stopwatch.Elapsed.TotalMilliseconds + "ms");
            _Stopwatch.Reset();
            
            _Stopwatch.Start();

            foreach (ParameterCode _ParameterCode in ParameterCodesQualified)
            {
                #region Parameter interpretation

                CodesAttribute _Attribute = _ParameterCode.ParameterAttribute;

                AvgCalculationType _AvgType = _ParameterCode.AvgType;

                Interpolator.ReTimingType _IntRetiming;

                // An AvgType other than Arithmetic or RMS throws NotSupportedException for any
                // attribute, just as in the summary path.
                switch (_AvgType)
                {
                    case AvgCalculationType.Arithmetic:
                        _IntRetiming = Interpolator.ReTimingType.AverageArithmetic;
                        break;

                    case AvgCalculationType.RMS:
                        _IntRetiming = Interpolator.ReTimingType.AverageRMS;
                        break;

                    default:
                        throw new NotSupportedException();
                }

                ParameterCode _GraphParameterCode = CodeFactory.GetParameterForAllAttributes(_ParameterCode);

                #endregion
                
                #region _SummaryData not contains _ParameterCode => return

                // A missing code is logged and skipped; the other qualified codes are still
                // graphed.
                if (_SummaryData.ContainsKey(_ParameterCode) == false)
                {
                    _Logger.Report(LogType.Error, "Data not found for " + _ParameterCode.ToString() + "_" + _Attribute.ToString(), SolsaVelLog.TagList(LogTag.Database), _Request.UserName);

                    continue;
                }

                #endregion

                List<long> _SummaryStartTimeVector = _SummaryData[_ParameterCode].StartTime;
                List<long> _SummaryEndTimeVector = _SummaryData[_ParameterCode].EndTime;

                List<float> _SummaryDataVector = new List<float>();

                // Every qualified code is read as float, replacing the empty list created above.
                _SummaryDataVector = _SummaryData[_ParameterCode].GetSummaryVector<float>();

                #region Range Optimization

                switch (_Attribute)
                {
                    #region Minimum

                    case CodesAttribute.Min:

                        List<float> TempSummaryMin = _Interpolator.DataOfDifferentTimeVector(_SummaryStartTimeVector, _SummaryEndTimeVector, _SummaryDataVector, _LinearStartTime, _LinearEndTime, Interpolator.ReTimingType.Minimum);

                        // After retiming, Interpolator.ReSample receives the same list object with
                        // the linear start and end times and _LinearTimeSamples, before the list
                        // goes to the builder.
                        Interpolator.ReSample(TempSummaryMin, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);

                        _GraphBuilder.SetGraph(_GraphParameterCode, _Attribute, TempSummaryMin);

                        break;


                    #endregion

                    #region Maximum

                    case CodesAttribute.Max:

                        List<float> TempSummaryMax = _Interpolator.DataOfDifferentTimeVector(_SummaryStartTimeVector, _SummaryEndTimeVector, _SummaryDataVector, _LinearStartTime, _LinearEndTime, Interpolator.ReTimingType.Maximum);

                        Interpolator.ReSample(TempSummaryMax, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);

                        _GraphBuilder.SetGraph(_GraphParameterCode, _Attribute, TempSummaryMax);

                        break;


                    #endregion

                    #region Average

                    case CodesAttribute.Avg:

                        List<float> TempSummaryAverage = _Interpolator.DataOfDifferentTimeVector(_SummaryStartTimeVector, _SummaryEndTimeVector, _SummaryDataVector, _LinearStartTime, _LinearEndTime, _IntRetiming);

                        Interpolator.ReSample(TempSummaryAverage, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);

                        _GraphBuilder.SetGraph(_GraphParameterCode, _Attribute, TempSummaryAverage);

                        break;
                    #endregion

                    default:

                        _Logger.Report(LogType.Fatal, "Attribute " + _Attribute.ToString() + "is unknown", SolsaVelLog.TagList(), _Request.UserName);

                        break;
                }

                #endregion
            }

            // As in the summary path, this runs after all vectors are set and before the signal
            // list is read.
            _GraphBuilder.FinalizeAverageParmeters();

            {
                List<SingleVectorGraphSignal> _GraphList = _GraphBuilder.GetGraphsList();

                _GraphList.ForEach(

                    delegate(SingleVectorGraphSignal Signal)
                    {
                        ParameterCode GraphParameterCode = Signal.GraphCode;

                        Graph _Graph = new Graph(GraphParameterCode);

                        foreach (CodesAttribute _Attribute in Signal.GetAttributes())
                        {
                            _Graph.AddVector<float>(_Attribute.ToString(), Signal[_Attribute]);
                        }

                        // No time vectors are attached here, whatever GenerateTimeVector says.
                        _Graph.NominalValues = NominalValues;

                        _Response.AddGraph(_Graph);
                    }
                );

                // Stopped after the response graphs are built, so this timing includes turning
                // signals into graphs.
                _Stopwatch.Stop();
                _ComposingStatistics.Add("ParameterGraphsComputationDurationSummaryTwoHours", _Stopwatch.Elapsed.TotalMilliseconds + "ms");
                _Stopwatch.Reset();
            }
        }

        #endregion
    }
}

/*
 * Builds the Min and Max temperature graphs for each temperature code in the request and adds them
 * to _Response. It fetches one TemperatureRecord from the DAL, asking only for the External, DSP
 * and PSU channels that at least one code needs, over the request window widened on both sides. It
 * then fixes the spacing of the shared time vector, splits it into sample and segment vectors, and
 * for each code retimes its channel onto the linear time axis twice, by minimum and by maximum.
 * Each retimed series is resampled to _LinearTimeSamples points. When the record has no time
 * stamps, each code instead gets NaN vectors. Fetch and computation durations go into
 * _ComposingStatistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using FENROBEX.DAL;
using FENROBEX.Node.DAL;
using FENROBEX.DAL.Request;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Node.Common.Data.FromStorage;


namespace FENROBEX.Node.DataComposers.GraphComposer
{
    public sealed partial class GraphComposerHandler
    {
        private void ComposeTempratureGraphs()
        {

            // For example, a request from 10:00 to 11:00 asks the DAL for 09:40 to 11:20.
            TimeSpan GapWidth = TimeSpan.FromMinutes(20); // We are adding 20 minutes to the limits of the time to avoid edge bugs.
            HashSet<TemperatureCode> TemperatureCodes = _GraphCodeCollection.GetCodes<TemperatureCode>();
            // With no temperature codes nothing is composed: no linear time, no DAL call, no
            // statistics and no graphs.
            if (TemperatureCodes.Count == 0)
                return;

            // Runs before any of the _Linear fields are read by the interpolation below.
            ComposeLinearTime();
            Boolean Exrternal = false, DSP = false, PSU = false;

            // Each flag ends up true when at least one code has that type. Codes of any other type
            // set no flag.
            foreach (TemperatureCode temperatureCode in TemperatureCodes)
            {
                switch (temperatureCode.TemperatureType)
                {
                    case CodeTemperatureType.External: Exrternal = true; break;
                    case CodeTemperatureType.DSP: DSP = true; break;
                    case CodeTemperatureType.PSU: PSU = true; break;
                }
                
            }

            // If no code has one of the three handled types, the method returns without a DAL
            // request and adds no graphs.
            if (!Exrternal && !DSP && !PSU)
                return;


            // One stopwatch times the DAL fetch first, then is reset to time the graph
            // computation.
            Stopwatch DALGETTERSStopWathc = new Stopwatch(); DALGETTERSStopWathc.Start();

            TemperatureRequest Request = new TemperatureRequest()
            {
                StartTime = _Request.StartTime - GapWidth,
                EndTime = _Request.EndTime + GapWidth,
                DSPTemperature = DSP,
                ExternalTemperature = Exrternal,
                PSUTemperature = PSU
            };

            DALRequestPackage RequestPackage = new DALRequestPackage();
            RequestPackage.AddRequest(Request);
            Package DataHolder;
            DALErrors Errors;
            // The package holds a single request, so its record is expected as the first item.
            DataHolder = _DAL.RequestData(RequestPackage, out Errors);

            // An empty package returns before any graph or statistic is added.
            if (DataHolder.Items.Count == 0)
            {
                return;
            }

            TemperatureRecord Temperatures =(TemperatureRecord) DataHolder.Items[0];
            Boolean NoTemperatures = false;
            // A record with no time stamps sends every code down the NaN branch below.
            if (Temperatures.Time.Count == 0)
            { NoTemperatures = true; }

            DALGETTERSStopWathc.Stop();
            // The value is stored as text, for example "12.5ms".
            _ComposingStatistics.Add("ParameterGraphsFetchingDurationTemprature", DALGETTERSStopWathc.Elapsed.TotalMilliseconds + "ms");
            DALGETTERSStopWathc.Reset();
            DALGETTERSStopWathc.Start();

            // These stay null when there are no temperatures. They are only read in the branch
            // that has data.
            List<Int64> SamplesTimeVector = null;
            List<Int64> SegmentsTimeVector = null;
            List<Single> ExternalValues = null;
            List<Single> DSPValues = null;
            List<Single> PSUValues = null;

            if (!NoTemperatures)
            {


                List<Int64> SampleTime = Temperatures.Time;
                // Collects only the channels present in the record, in External, DSP, PSU order,
                // so the spacing fix adjusts them together with the shared time vector.
                List<List<Single>> Values = new List<List<Single>>(3);

                // A channel missing from the record leaves its values variable null.
                if (Temperatures.Contains(TemperatureParameter.External))
                {
                    ExternalValues = Temperatures.GetValues(TemperatureParameter.External);
                    Values.Add(ExternalValues);
                }
                if (Temperatures.Contains(TemperatureParameter.InternalDSP))
                {
                    DSPValues = Temperatures.GetValues(TemperatureParameter.InternalDSP);
                    Values.Add(DSPValues);
                }
                if (Temperatures.Contains(TemperatureParameter.InternalPSU))
                {
                    PSUValues = Temperatures.GetValues(TemperatureParameter.InternalPSU);
                    Values.Add(PSUValues);
                }

                // Both arguments are passed by ref, so the time vector and the value lists may be
                // replaced by adjusted ones.
                FixSpacingForSingleTimeStampVectors(ref SampleTime, ref Values, MAX_GAP_FOR_TEMPERATURE_TIME_FIXING);

     
                // The sample and segment vectors are built once and shared by every channel's
                // retiming below.
                Samples2DurationsByHalfs(SampleTime, out SamplesTimeVector, out SegmentsTimeVector);
                
            }

            foreach (TemperatureCode Code in TemperatureCodes)
            {
                // Every code gets its own Graph, so two codes of the same type produce two graphs
                // built from the same channel data.
                Graph Graph = new Graph(Code);
                if (!NoTemperatures)
                {

                    // A Graph is only added inside a case, so a code of any other type gets no
                    // graph in this branch.
                    switch (Code.TemperatureType)
                    {
                        case CodeTemperatureType.External:
                            {
                                // Retimes the External values from the segmented time vectors onto
                                // the span from _LinearStartTime to _LinearEndTime, keeping the
                                // minimum per interval.
                                List<Single> RetimedExternalValues = _Interpolator.DataOfDifferentTimeVector(
                                    SamplesTimeVector,
                                    SegmentsTimeVector,
                                    ExternalValues,
                                    _LinearStartTime,
                                    _LinearEndTime,
                                    Interpolator.ReTimingType.Minimum);

                                // Resampling gives the vector _LinearTimeSamples points, so it
                                // lines up with the other graphs on the same linear axis.
                                List<Single> ResampledValues = Interpolator.ReSample(RetimedExternalValues,
                                         _LinearStartTime,
                                         _LinearEndTime,
                                         _LinearTimeSamples
                                    );
                                // The vector is keyed by the name of the Min attribute. The Max
                                // vector below uses the Max name.
                                Graph.AddVector<Single>(CodesAttribute.Min.ToString(), ResampledValues);


                                // Same retiming as above, but keeping the maximum per interval.
                                RetimedExternalValues = _Interpolator.DataOfDifferentTimeVector(
                                   SamplesTimeVector,
                                   SegmentsTimeVector,
                                   ExternalValues,
                                   _LinearStartTime,
                                   _LinearEndTime,
                                   Interpolator.ReTimingType.Maximum);

                                ResampledValues = Interpolator.ReSample(RetimedExternalValues,
                                         _LinearStartTime,
                                         _LinearEndTime,
                                         _LinearTimeSamples
                                    );
                                Graph.AddVector<Single>(CodesAttribute.Max.ToString(), ResampledValues);
                                // The graph is added only once both its Min and Max vectors are
                                // present.
                                _Response.AddGraph(Graph);
                            } break;
                        case CodeTemperatureType.DSP:
                            {
                                // Same Min and Max retiming and resampling as the External case,
                                // applied to the InternalDSP channel.
                                List<Single> RetimedDSPValues = _Interpolator.DataOfDifferentTimeVector(
                                    SamplesTimeVector,
                                    SegmentsTimeVector,
                                    DSPValues,
                                    _LinearStartTime,
                                    _LinearEndTime,
                                    Interpolator.ReTimingType.Minimum);

                                List<Single> ResampledValues = Interpolator.ReSample(RetimedDSPValues,
                                         _LinearStartTime,
                                         _LinearEndTime,
                                         _LinearTimeSamples
                                    );
                                Graph.AddVector<Single>(CodesAttribute.Min.ToString(), ResampledValues);

                                RetimedDSPValues = _Interpolator.DataOfDifferentTimeVector(
                                   SamplesTimeVector,
                                   SegmentsTimeVector,
                                   DSPValues,
                                   _LinearStartTime,
                                   _LinearEndTime,
                                   Interpolator.ReTimingType.Maximum);

                                ResampledValues = Interpolator.ReSample(RetimedDSPValues,
                                         _LinearStartTime,
                                         _LinearEndTime,
                                         _LinearTimeSamples
                                    );
                                Graph.AddVector<Single>(CodesAttribute.Max.ToString(), ResampledValues);
                                _Response.AddGraph(Graph);
                            } break;
                        case CodeTemperatureType.PSU:
                            {
                                // Same Min and Max retiming and resampling, applied to the
                                // InternalPSU channel.
                                List<Single> RetimedPSUValues = _Interpolator.DataOfDifferentTimeVector(
                                     SamplesTimeVector,
                                     SegmentsTimeVector,
                                     PSUValues,
                                     _LinearStartTime,
                                     _LinearEndTime,
                                     Interpolator.ReTimingType.Minimum);

                                List<Single> ResampledValues = Interpolator.ReSample(RetimedPSUValues,
                                         _LinearStartTime,
                                         _LinearEndTime,
                                         _LinearTimeSamples
                                    );
                                Graph.AddVector<Single>(CodesAttribute.Min.ToString(), ResampledValues);
                                RetimedPSUValues = _Interpolator.DataOfDifferentTimeVector(
                                   SamplesTimeVector,
                                   SegmentsTimeVector,
                                   PSUValues,
                                   _LinearStartTime,
                                   _LinearEndTime,
                                   Interpolator.ReTimingType.Maximum);

                                ResampledValues = Interpolator.ReSample(RetimedPSUValues,
                                         _LinearStartTime,
                                         _LinearEndTime,
                                         _LinearTimeSamples
                                    );
                                Graph.AddVector<Single>(CodesAttribute.Max.ToString(), ResampledValues);

                                _Response.AddGraph(Graph);
                            }
                            break;
                    }
                }

                else
                {
                    // Setttings all temperatures infromation to NaN
                    List<Single> Empty = new List<Single>(_Request.NumberOfPoints);
                    // The length comes from _Request.NumberOfPoints, not _LinearTimeSamples. For
                    // example, a request for 500 points gives 500 NaN entries.
                    for (int i = 0; i < _Request.NumberOfPoints; i++)
                        Empty.Add(Single.NaN);

                    Graph.AddVector<Single>(CodesAttribute.Min.ToString(), Empty);
                    // Min and Max receive the same list instance.
                    Graph.AddVector<Single>(CodesAttribute.Max.ToString(), Empty);

                    // In this branch every code gets a graph, whatever its temperature type.
                    _Response.AddGraph(Graph);
                }
            }
            // The computation time covers spacing fixes, retiming, resampling and adding graphs to
            // the response.
            DALGETTERSStopWathc.Stop();
            _ComposingStatistics.Add("ParameterGraphsComputationDurationTemprature", DALGETTERSStopWathc.Elapsed.TotalMilliseconds + "ms");
            DALGETTERSStopWathc.Reset();

        }
    }
}

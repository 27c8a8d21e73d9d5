/*
 * Builds graph vectors for the requested voltage and current codes that use ten-minute
 * aggregation. The requested codes are filtered, then one DAL package fetches their summary
 * records and all nominal values. Each record is re-timed onto the linear time axis as a min, max
 * or average vector and handed to a GraphBuilder. The built signals become Graph objects added to
 * _Response, all sharing one nominal record. Fetch and compute durations are stored in
 * _ComposingStatistics, and ComposeLinearTime runs before any interpolation reads the _Linear
 * fields.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Node.DAL;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Node.Common.Data;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.DAL.Request;
using FENROBEX.Server.Common.Data;
using System.Diagnostics;

namespace FENROBEX.Node.DataComposers.GraphComposer
{
    public sealed partial class GraphComposerHandler
    {
        #region Implementation
        private void ComposeTwoHourAggregationParametersGraph()
        {
            HashSet<VoltageCurrentCode> AggregationTypeCodes = _GraphCodeCollection.GetCodes<VoltageCurrentCode>();
            // Only TenMinutes codes are kept; if none remain, the method returns before composing
            // linear time or touching the DAL.
            AggregationTypeCodes.RemoveWhere(p => p.AggregationType != CodesAggregationType.TenMinutes);
            if (AggregationTypeCodes.Count == 0)
                return;

            ComposeLinearTime();

            Stopwatch watcher = new Stopwatch();
            GraphBuilder graphBuilder = new GraphBuilder();

            watcher.Start();
            AggregationRequest aggReq = new AggregationRequest();
            foreach (ParameterCode Code in AggregationTypeCodes)
            {
                aggReq.AddCode(Code);
            }
            aggReq.StartTime = _Request.StartTime;
            aggReq.EndTime = _Request.EndTime;
            aggReq.OptimizeQuery = true;
            // Records are requested at one-minute summary resolution with ten-minute aggregation,
            // so each record's StartTime and EndTime lists describe the intervals that are
            // re-timed below.
            aggReq.Resolution = SummaryResolution.OneMinute;
            aggReq.Aggregation = CodesAggregationType.TenMinutes;

            NominalRequest nomValuesReqst = new NominalRequest();
            // Nominal values are taken at the request's end time, expressed in ticks.
            nomValuesReqst.Time = _Request.EndTime.Ticks;
            nomValuesReqst.AllNominals = true;

            DALRequestPackage package = new DALRequestPackage();
            package.AddRequest(aggReq);
            package.AddRequest(nomValuesReqst);

            Package aggregationResopnse = _DAL.RequestData(package);

            // The response must hold exactly two items in the order the requests were added: item
            // 0 the summary dictionary, item 1 the nominal record. If item 1 is not a
            // NominalRecord, the `as` cast yields null and every graph gets null nominal values.
            if (aggregationResopnse.Items.Count != 2)
                return;
            
            Dictionary<ParameterCode, SummaryRecord> records = aggregationResopnse.Items[0] as Dictionary<ParameterCode, SummaryRecord>;
            NominalRecord NominalValues = aggregationResopnse.Items[1] as NominalRecord;
                
            if (records == null)
                return;

            if (records.Count == 0)
                return;
            watcher.Stop();
            // This duration covers building the requests as well as the DAL call.
            _ComposingStatistics.Add("ParameterGraphsFetchingDurationSummaryTenMin", watcher.Elapsed.TotalMilliseconds + "ms");
            watcher.Reset();
            watcher.Start();
            foreach (ParameterCode referenceCode in AggregationTypeCodes)
            {
                CodesAttribute Attribute = referenceCode.ParameterAttribute;//Min Max Average

                AvgCalculationType avgType = referenceCode.AvgType;

                Interpolator.ReTimingType reTimingTypeForAverageCalculation;
                // The averaging kind is resolved for every code before its attribute is checked,
                // so an unsupported kind throws and ends the whole method, even for a Min or Max
                // code.
                switch (avgType)
                {
                    case AvgCalculationType.Arithmetic:
                        reTimingTypeForAverageCalculation = Interpolator.ReTimingType.AverageArithmetic;
                        break;
                    case AvgCalculationType.RMS:
                        reTimingTypeForAverageCalculation = Interpolator.ReTimingType.AverageRMS;
                        break;
                    default:
                        throw new NotSupportedException();
                }

                // The graph is keyed by this code, while the records are looked up by
                // referenceCode.
                ParameterCode Code = CodeFactory.GetParameterForAllAttributes(referenceCode);

                // A code with no returned record is logged and skipped, so it adds no graph.
                if (!records.ContainsKey(referenceCode))
                {
                    _Logger.Report(LogType.Error, "Data not found for " + referenceCode.ToString() + "_" + Attribute.ToString(), SolsaVelLog.TagList(LogTag.NODE), _Request.UserName);
                    continue;
                }
                List<long> StartTime = records[referenceCode].StartTime;
                List<long> EndTime = records[referenceCode].EndTime;
                List<float> data = new List<float>();
                data = records[referenceCode].GetSummaryVector<float>();

                switch (Attribute)
                {
                    case CodesAttribute.Min:
                        // The record's intervals are re-timed over the linear start and end times
                        // using the matching re-timing type. ReSample's return value is not used,
                        // so the list passed into it is the one given to SetGraph.
                        List<float> minGraph = _Interpolator.DataOfDifferentTimeVector(StartTime, EndTime, data, _LinearStartTime, _LinearEndTime, Interpolator.ReTimingType.Minimum);
                        Interpolator.ReSample(minGraph, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);
                        graphBuilder.SetGraph(Code, Attribute, minGraph);
                        break;
                    case CodesAttribute.Max:
                        List<float> maxGraph = _Interpolator.DataOfDifferentTimeVector(StartTime, EndTime, data, _LinearStartTime, _LinearEndTime, Interpolator.ReTimingType.Maximum);
                        Interpolator.ReSample(maxGraph, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);
                        graphBuilder.SetGraph(Code, Attribute, maxGraph);
                        break;
                    case CodesAttribute.Avg:
                        List<float> avgGraph = _Interpolator.DataOfDifferentTimeVector(StartTime, EndTime, data, _LinearStartTime, _LinearEndTime, reTimingTypeForAverageCalculation);
                        Interpolator.ReSample(avgGraph, _LinearStartTime, _LinearEndTime, _LinearTimeSamples);
                        graphBuilder.SetGraph(Code, Attribute, avgGraph);
                        break;
                    default:
                        // An unknown attribute is logged as fatal but does not stop the remaining
                        // codes.
                        _Logger.Report(LogType.Fatal, "Attribute " + Attribute.ToString() + "is unknown", SolsaVelLog.TagList(), _Request.UserName);
                        break;
                }
            }
            // FinalizeAverageParmeters is called once, after all SetGraph calls and before the
            // signal list is read.
            graphBuilder.FinalizeAverageParmeters();
            List<SingleVectorGraphSignal> signals = graphBuilder.GetGraphsList();

            // Each signal becomes one Graph. It holds one vector per attribute, named by the
            // attribute's ToString.
            signals.ForEach((Signal) =>
            {
                ParameterCode Time = Signal.GraphCode;
                FENROBEX.Server.Common.RequestResponse.Node.Graph.Graph g = new FENROBEX.Server.Common.RequestResponse.Node.Graph.Graph(Time);

                foreach (var attribute in Signal.GetAttributes())
                {
                    g.AddVector(attribute.ToString(), Signal[attribute]);
                }
                g.NominalValues = NominalValues;
                _Response.AddGraph(g);

            });
            watcher.Stop();
            // This duration covers interpolation, finalizing and adding the graphs to the
            // response.
            _ComposingStatistics.Add("ParameterGraphsComputationDurationSummaryTenMin", watcher.Elapsed.TotalMilliseconds + "ms");
            watcher.Reset();
        }
        #endregion
    }
}

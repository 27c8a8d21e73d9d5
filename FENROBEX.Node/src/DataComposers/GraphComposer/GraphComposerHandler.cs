/*
 * Builds a GraphResponse for one GraphRequest by running a fixed sequence of composing steps that
 * fill the response from the node's data access layer. The constructor checks its inputs and
 * stores them, along with a working copy of the request's code collection. CompileResponse must
 * run before Response is read, because Response stays null until then. CompileResponse validates
 * the request, runs each composer in order while timing the run into _ComposingStatistics, and
 * logs any exception instead of rethrowing it, so a failed run can leave a partly filled response.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using FENROBEX.Node.DAL;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Node.MathTools;


namespace FENROBEX.Node.DataComposers.GraphComposer
{
    public sealed partial class GraphComposerHandler
    {
        //We don't accept any code that needs summary1 and less than 10 minutes of aggregation.
        //This threshold is the duration in which the graph is composed using 10 minutes aggegation.
        readonly TimeSpan THRESHOLD_FOR_BINARY_COMPUTATION = TimeSpan.FromHours(3);
        readonly TimeSpan THRESHOLD_FOR_SUMMARY1 = TimeSpan.FromDays(20);
        readonly TimeSpan THRESHOLD_FOR_SUMMARY2 = TimeSpan.FromDays(1000);

        const double MAX_SUPPORTED_FREQUENCY = 75;
        const double THRESHOLD_FOR_WAVE_AS_PEAK_OPTIMIZATION_CYCLE_PER_POINT = 1.03;
        const double THRESHOLD_FOR_CURVED_GRAPH_CYCLE_PER_POINT = 1.02;
        const Int32 MINIMUM_SAMPELS_FOR_WAVE_PER_CYCLE = 16;
        const Int32 MAXIMUM_SAMPELS_FOR_WAVE_PER_CYCLE = 8192; //Must be power of 2 for fft
        readonly int MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE = 64;        
        readonly int DEFAULT_NUMBER_OF_SAMPLES_FOR_WAVE = 1024;
        readonly int DEFAULT_NUMBER_OF_SAMPLES_FOR_STATISTICWAVE = 128;
        const int MAX_NUMBER_OF_HARMONICS = 512;
        const int MAX_POINTS_FOR_ENERGY = 50000;

        readonly TimeSpan MAX_GAP_FOR_PLT_FLICKERING = TimeSpan.FromTicks(10);
        readonly TimeSpan MAX_GAP_FOR_TEMPERATURE_TIME_FIXING = TimeSpan.FromMinutes(20);
        readonly TimeSpan MAX_TIME_OF_BINARY_REQUEST = new TimeSpan(4, 0, 0);
        readonly TimeSpan MAX_DURATION_FOR_TRUE_VALUES = new TimeSpan(0, 0, 10); //10 seconds
        readonly long TIME_FOR_BINARY_RECORDE_TO_POOL_FROM_DB = TimeSpan.FromMinutes(30).Ticks;

        FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphRequest _Request;
        FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphResponse _Response;
        FENROBEX.Logger.SolsaVelLog _Logger;
        string _PhysicalName;
        FENROBEX.Node.DAL.INodeDAL _DAL;
        Interpolator _Interpolator;
        FENROBEX.Node.MathTools.MathProcessor _NewMathProcessor;
        bool _IgnoreWaveAsPeakOptimization;
        bool _IsLinearTimeComposed;
        List<Int64> _LinearTimeSamples;
        List<Int64> _LinearTimeFromTo;

        List<Int64> _LinearStartTime;
        List<Int64> _LinearEndTime;
        ParameterCodeCollection _GraphCodeCollection;

        Dictionary<String, String> _ComposingStatistics;
        
        public GraphComposerHandler(FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphRequest Request, FENROBEX.Node.DAL.INodeDAL DAL, string PhysicalName, SolsaVelLog Logger)
        {
            if (Request == null)
            {
                throw new ArgumentNullException("Request");
            }
            if (DAL == null)
            {
                throw new ArgumentNullException("DAL");
            }

            _Request = Request;
            // The handler works on a clone, not on the request's own collection object.
            _GraphCodeCollection = (ParameterCodeCollection)_Request.CodesCollection.Clone();
            _DAL = DAL;
            _PhysicalName = PhysicalName;
            _Logger = Logger;
            _ComposingStatistics = new Dictionary<String, String>();
            _IsLinearTimeComposed = false;

            _IgnoreWaveAsPeakOptimization = false;
        }

        public void CompileResponse()
        {
            _Response = new FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphResponse(_Request);
            _Response.NodePhysicalName = _PhysicalName;
            _Response.NodeVirtualName = _PhysicalName;
            // This call sits outside the try block, so an exception here reaches the caller
            // unlogged, while _Response is already assigned.
            _Response.Topology = this.GetNetworkTopology(_Request.EndTime.Ticks);
            
            _Interpolator = new Interpolator();
            try
            {
                // Equal start and end times are rejected too. This throw and the ones below are
                // caught by the general catch, logged, and not rethrown.
                if(_Request.StartTime >= _Request.EndTime)
                {
                    throw new System.InvalidOperationException("Endtime must be larger than StartTime");
                }

                // Zero or a negative point count is rejected before any database access.
                if(_Request.NumberOfPoints < 1)
                {
                    throw new System.InvalidOperationException("Number of points must be grater than 0");
                }

                // A failed connection check stops composition before any graph is built.
                if (!_DAL.CheckDatabaseConnection())
                {
                    throw new FENROBEX.DAL.Database.DbDAL.DatabaseConnectionException();
                }

                Stopwatch sw;
                sw = new Stopwatch();
                sw.Start();
                // Keys are added with Add, so calling CompileResponse a second time on the same
                // instance throws here on the duplicate key, and the general catch logs it.
                _ComposingStatistics.Add("GeneralStartComposingTime", DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture));
                _Response.NodePhysicalName = _PhysicalName;
                // The composers run in this order, and ComposeParameterGraphs comes last, after
                // the aggregation graphs.
                ComposeFlickeringGraphs();
                ComposeTempratureGraphs();
                ComposeEnergy();
                ComposeComplianceGraphs();
                ComposeToleranceGraphs();
                ComposeDataExistenceParametersGraph();
                ComposeTenMinAggregationParametersGraph();

                ComposeTwoHourAggregationParametersGraph();
                ComposeParameterGraphs();

                _ComposingStatistics.Add("GeneralEndComposingTime", DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture));
                sw.Stop();
                // The total duration is stored as milliseconds followed by the "ms" suffix, not as
                // ticks like the two timestamps.
                _ComposingStatistics.Add("GeneralTotalComposingDuration", sw.Elapsed.TotalMilliseconds + "ms");

                // Only a run that finishes without an exception produces this info entry.
                _Logger.Report(LogType.Info, "User " + _Request.UserName + " requested a graph composition.", SolsaVelLog.TagList(LogTag.Request), _Request.UserName);
            }
            catch (FENROBEX.Server.Common.RequestResponse.RequestCancledException e)
            {
                _Logger.Report(LogType.Error,"Composing graph was canceled",SolsaVelLog.TagList(),e, _Request.UserName);
            }
            catch (ThreadAbortException e)
            {
                _Logger.Report(LogType.Error, "Composing graph was aborted", SolsaVelLog.TagList(), e, _Request.UserName);
            }
            catch (Exception e)
            {
                _Logger.Report(LogType.Error, "Exception while composing graph", SolsaVelLog.TagList(), e, _Request.UserName);
            }
        }

        public FENROBEX.Server.Common.RequestResponse.Node.Graph.GraphResponse Response
        {
            get { return _Response; }
        }

        #region Composing Methods

        /// <summary>
        /// Chooses the data source by request length unless the request forces binary composing.
        /// </summary>
        void ComposeParameterGraphs()
        {
            // The comparison is strict. For example, a 5-hour request goes to the summary path,
            // while a request of exactly 3 hours, or a forced one of any length, goes to the
            // binary path.
            if (_Request.Duration > THRESHOLD_FOR_BINARY_COMPUTATION && !_Request.ForceBinaryGraphComposing)
            {
                ComposeParameterGraphsSummary();
                // The statistics summary graph is composed after the summary parameter graphs in
                // the same branch.
                ComposeStatisticsSummaryParameterGraph();
            }
            else
            {
                ComposeParameterGraphsBinary();
                // The waveform graph is built only on the binary path.
                ComposeWaveformBaseGraphBinary();
            }
        }

        #endregion
        
    }
}

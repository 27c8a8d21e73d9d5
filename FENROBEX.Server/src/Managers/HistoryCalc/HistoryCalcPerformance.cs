/*
 * Gathers timing statistics for history file processing and recalculation. It keeps total time and
 * call count per parameter, summed stage durations, and several moving averages of performance
 * ratios. Each ratio stays NaN until its first sample arrives. The two file-process averages start
 * from 0, while the recalculation averages start from their first sample. Clone copies the
 * durations and both per-parameter dictionaries into a new instance. Its ratios come back as NaN,
 * and TotalFileDuration, CurrentSummaryCalculatedTime and NumOFCalculationForCompliance are not
 * copied.
 */
using TelroLor;
using System.Collections.Generic;
namespace FENROBEX.Server.Managers.HistoryCalc
{
    public class HistoryCalcPerformance
    {
        #region constant
        /// <summary>
        /// Weights for the moving averages: each new sample counts 10% for file processing and 15%
        /// for recalculation, and the previous average keeps the rest.
        /// </summary>
        const double NEW_DATA_PERCENTAGE_FOR_FILE_PROCESS = 0.1;
        const double NEW_DATA_PERCENTAGE_FOR_FILE_PROCESS_BY_SIZE = 0.1;
        const double NEW_DATA_PERCENTAGE_FOR_RECALCULATE = 0.15;
        const double NEW_DATA_PERCENTAGE_FOR_RECALCULATE_COMPLIANCE = 0.15; 
        #endregion

        #region variable
        /// <summary>
        /// Keyed by parameter name, this is kept in step with TotalNumberOfExecutionsOfParameter by
        /// AddParameterExecution, which always updates both together.
        /// </summary>
        public Dictionary<string, PQZTimeSpan> TotalExecutionTimeOfParameter;
        public Dictionary<string, int> TotalNumberOfExecutionsOfParameter;

        public PQZTimeSpan TotalFileDuration;
        public PQZTimeSpan TotalNewFileProcessingParsingDuration;
        public PQZTimeSpan TotalNewFileProcessingCalculationsDuration;
        public PQZTimeSpan TotalNewFileProcessingDatabaseDuration;
        public PQZTimeSpan TotalBinaryBlocksDuration;

        public PQZTimeSpan TotalRecalculationComputingDuration;
        public PQZTimeSpan TotalRecalculationDatabaseGetDuration;
        public PQZTimeSpan TotalRecalculationDatabaseSetDuration;

        public PQZDateTime CurrentSummaryCalculatedTime; 

        /// <summary>
        /// Each ratio holds NaN until its Add method first runs, so the matching getter returns NaN
        /// before any sample exists.
        /// </summary>
        private double _fileProcessPerformanceRatio;
        private double _fileProcessPerformanceRatioBySize;
        private double _recalculateSummary1PerformanceRatio;
        private double _recalculateSummary2PerformanceRatio;
        private double _recalculateSummary3PerformanceRatio;
        private double _recalculateCompliancePerformanceRatio;

        #endregion

        #region init
        public HistoryCalcPerformance()
        {
            TotalExecutionTimeOfParameter = new Dictionary<string, PQZTimeSpan>();
            TotalNumberOfExecutionsOfParameter = new Dictionary<string, int>();

            CurrentSummaryCalculatedTime = PQZDateTime.MinValue;

            _fileProcessPerformanceRatio = double.NaN;
            _recalculateSummary1PerformanceRatio = double.NaN;
            _recalculateSummary2PerformanceRatio = double.NaN;
            _recalculateSummary3PerformanceRatio = double.NaN;
            _fileProcessPerformanceRatioBySize = double.NaN;
            _recalculateCompliancePerformanceRatio = double.NaN;

        }
        #endregion

        #region Properties
        /// <summary>
        /// Only the parsing, calculation and database stages are summed; TotalBinaryBlocksDuration
        /// is kept separately and left out.
        /// </summary>
        public PQZTimeSpan TotalNewFileProcessingDuration
        {
            get { return TotalNewFileProcessingParsingDuration + TotalNewFileProcessingCalculationsDuration + TotalNewFileProcessingDatabaseDuration; }
        }

        /// <summary>
        /// Computing time plus database read and write time.
        /// </summary>
        public PQZTimeSpan TotalRecalculationDuration
        {
            get { return TotalRecalculationComputingDuration + TotalRecalculationDatabaseGetDuration + TotalRecalculationDatabaseSetDuration; }
        }
        public double FileProcessPerformanceRatio
        {
            get { return _fileProcessPerformanceRatio; }
        }

        public double FileProcessPerformanceRatioBySize
        {
            get { return _fileProcessPerformanceRatioBySize; }
        }

        public double RecalculatePerformanceRatioSummary1
        {
            get { return _recalculateSummary1PerformanceRatio; }
        }
        public double RecalculatePerformanceRatioSummary2
        {
            get { return _recalculateSummary2PerformanceRatio; }
        }

        public double RecalculatePerformanceRatioSummary3
        {
            get { return _recalculateSummary3PerformanceRatio; }
        }

        public double RecalculateCompliancePerformanceRatio
        {
            get { return _recalculateCompliancePerformanceRatio; }
        }

        /// <summary>
        /// Set by the caller and lowered by one on each call to
        /// AddRecalculatePerformanceRatioDataCompliance. For example, a starting value of 4 reaches
        /// 0 after four calls.
        /// </summary>
        public int NumOFCalculationForCompliance { get; set; }


        #endregion


        #region function
        /// <summary>
        /// The first time a name appears, the given time and count are stored as they are. Later
        /// calls add to the stored totals, the time using PQZTimeSpan's + operator. A null name
        /// makes the Dictionary calls throw.
        /// </summary>
        public void AddParameterExecution(string ParameterName, PQZTimeSpan ExecutionTime, int NumberOfExecutions)
        {
            if (!TotalExecutionTimeOfParameter.ContainsKey(ParameterName))
            {
                TotalExecutionTimeOfParameter[ParameterName] = ExecutionTime;
            }
            else
            {
                TotalExecutionTimeOfParameter[ParameterName] += ExecutionTime;
            }

            if (!TotalNumberOfExecutionsOfParameter.ContainsKey(ParameterName))
            {
                TotalNumberOfExecutionsOfParameter[ParameterName] = NumberOfExecutions;
            }
            else
            {
                TotalNumberOfExecutionsOfParameter[ParameterName] += NumberOfExecutions;
            }
        }

        public void AddFileProcessPerformanceRatioData(double Ratio)
        {
            // Starting from 0 means the first sample adds only 10%. A ratio of 2.0 gives 0.2, and
            // a second 2.0 gives 0.2*0.9 + 0.2 = 0.38, so the average climbs slowly toward the
            // true level.
            if (double.IsNaN(_fileProcessPerformanceRatio))
            {
                _fileProcessPerformanceRatio = 0;
            }

            _fileProcessPerformanceRatio *= (1 - NEW_DATA_PERCENTAGE_FOR_FILE_PROCESS);
            _fileProcessPerformanceRatio += Ratio * (NEW_DATA_PERCENTAGE_FOR_FILE_PROCESS);
        }


        /// <summary>
        /// Averages throughput, meaning FileSize per second of parsing. A duration or size of zero
        /// or below returns early, before any division, and leaves the average as it was.
        /// </summary>
        public void AddFileProcessPerformanceRatioDataBySize(PQZTimeSpan ParsingDuration, long FileSize)
        {
            
           
            if(ParsingDuration.TotalSeconds <= 0)
            {
                return;
            }

            if (FileSize <= 0)
            {
                return;
            }

            if (double.IsNaN(_fileProcessPerformanceRatioBySize))
            {
                _fileProcessPerformanceRatioBySize = 0;
            }

            _fileProcessPerformanceRatioBySize *= (1 - NEW_DATA_PERCENTAGE_FOR_FILE_PROCESS_BY_SIZE);
            // Example: a size of 1,000,000 over 2 seconds is 500,000 per second. Starting from
            // NaN, treated as 0, the average becomes 50,000.
            _fileProcessPerformanceRatioBySize += (FileSize/ParsingDuration.TotalSeconds) * (NEW_DATA_PERCENTAGE_FOR_FILE_PROCESS_BY_SIZE);
        }

        public void AddRecalculatePerformanceRatioDataSummary1(double Ratio)
        {
            // Unlike the file-process averages, the first sample is taken directly. A first 4.0
            // gives 4.0, and a following 2.0 gives 4.0*0.85 + 2.0*0.15 = 3.7.
            if (double.IsNaN(_recalculateSummary1PerformanceRatio))
            {
                _recalculateSummary1PerformanceRatio = Ratio;
                return;
            }
            _recalculateSummary1PerformanceRatio *= (1 - NEW_DATA_PERCENTAGE_FOR_RECALCULATE);
            _recalculateSummary1PerformanceRatio += Ratio * (NEW_DATA_PERCENTAGE_FOR_RECALCULATE);
        }

        /// <summary>
        /// Same update as Summary1, applied to the second summary's own average.
        /// </summary>
        public void AddRecalculatePerformanceRatioDataSummary2(double Ratio)
        {
            if (double.IsNaN(_recalculateSummary2PerformanceRatio))
            {
                _recalculateSummary2PerformanceRatio = Ratio;
                return;
            }
            _recalculateSummary2PerformanceRatio *= (1 - NEW_DATA_PERCENTAGE_FOR_RECALCULATE);
            _recalculateSummary2PerformanceRatio += Ratio * (NEW_DATA_PERCENTAGE_FOR_RECALCULATE);
        }
        /// <summary>
        /// Same update as Summary1, applied to the third summary's own average.
        /// </summary>
        public void AddRecalculatePerformanceRatioDataSummary3(double Ratio)
        {
            if (double.IsNaN(_recalculateSummary3PerformanceRatio))
            {
                _recalculateSummary3PerformanceRatio = Ratio;
                return;
            }
            _recalculateSummary3PerformanceRatio *= (1 - NEW_DATA_PERCENTAGE_FOR_RECALCULATE);
            _recalculateSummary3PerformanceRatio += Ratio * (NEW_DATA_PERCENTAGE_FOR_RECALCULATE);
        }

        /// <summary>
        /// Uses the same seeding and weighting as the summary averages, with the compliance weight.
        /// </summary>
        public void AddRecalculatePerformanceRatioDataCompliance(double Ratio)
        {
            if (double.IsNaN(_recalculateCompliancePerformanceRatio))
            {
                _recalculateCompliancePerformanceRatio = Ratio;
            }
            else
            {
                _recalculateCompliancePerformanceRatio *= (1 - NEW_DATA_PERCENTAGE_FOR_RECALCULATE_COMPLIANCE);
                _recalculateCompliancePerformanceRatio += Ratio * (NEW_DATA_PERCENTAGE_FOR_RECALCULATE_COMPLIANCE);
            }

            // The counter drops on every call, whether this call seeded the average or updated it.
            NumOFCalculationForCompliance--;            
        }
        public object Clone()
        {
            // The constructor resets every ratio to NaN, so the copy carries no averages.
            HistoryCalcPerformance result = new HistoryCalcPerformance();

            result.TotalNewFileProcessingParsingDuration         = this.TotalNewFileProcessingParsingDuration;
            result.TotalNewFileProcessingCalculationsDuration    = this.TotalNewFileProcessingCalculationsDuration;
            result.TotalNewFileProcessingDatabaseDuration        = this.TotalNewFileProcessingDatabaseDuration;
            result.TotalBinaryBlocksDuration                     = this.TotalBinaryBlocksDuration;
            result.TotalRecalculationComputingDuration           = this.TotalRecalculationComputingDuration;
            result.TotalRecalculationDatabaseGetDuration         = this.TotalRecalculationDatabaseGetDuration;
            result.TotalRecalculationDatabaseSetDuration         = this.TotalRecalculationDatabaseSetDuration;
            // Entries are added one by one into the new instance's own dictionaries, so adding a
            // key to the copy later does not change this instance.
            foreach (KeyValuePair<string, PQZTimeSpan> time in TotalExecutionTimeOfParameter)
            {
                result.TotalExecutionTimeOfParameter.Add(time.Key,time.Value);
            }
            foreach (KeyValuePair<string, int> number in TotalNumberOfExecutionsOfParameter)
            {
                result.TotalNumberOfExecutionsOfParameter.Add(number.Key,number.Value);
            }
            return result;
        }
        #endregion
    }
}

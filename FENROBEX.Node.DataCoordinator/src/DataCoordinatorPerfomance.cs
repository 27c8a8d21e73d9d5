/*
 * Collects processing statistics at two levels. SingleFileProcessingPerformance gathers timings
 * and per-parameter totals for one file. DataCoordinatorPerformance sums these across files
 * through AddFile, also holds recalculation durations, and keeps five exponential moving averages.
 * Per-parameter totals live in two dictionaries keyed by parameter name, one for summed time and
 * one for summed call counts, and every update uses the same insert-or-add pattern. The moving
 * averages start as NaN and change only through their Add methods or Clone; the file averages
 * restart from zero, while the recalculation averages take their first sample whole.
 */
using System;
namespace FENROBEX.Node.DataCoordinator {
    
    /// <summary>
    /// Timing and parameter-execution totals for one processed file; it is later folded into
    /// DataCoordinatorPerformance by AddFile.
    /// </summary>
    public sealed class SingleFileProcessingPerformance : ICloneable {

        //Parameter stats
        public System.Collections.Generic.Dictionary<string , TimeSpan> TotalExecutionTimeOfParameter;
        /// <summary>
        /// When filled only through AddParameterExecution, this dictionary holds the same keys as
        /// TotalExecutionTimeOfParameter, because that method updates both for every call.
        /// </summary>
        public System.Collections.Generic.Dictionary<string , int> TotalNumberOfExecutionsOfParameter;
        public string Name;
        /// <summary>
        /// Copied by Clone but ignored by AddFile, which takes only the durations and the parameter
        /// totals.
        /// </summary>
        public long Size;
        /// <summary>
        /// Whole-file time, which AddFile sums into TotalFileDuration separately from the three
        /// phase durations below.
        /// </summary>
        public TimeSpan Duration;
        public TimeSpan ParsingDuration;
        public TimeSpan FirstPhaseCalculationsDuration;
        /// <summary>
        /// Not assigned by the constructor; as a TimeSpan field it still starts at TimeSpan.Zero.
        /// </summary>
        public TimeSpan DatabaseDuration;
      
        public SingleFileProcessingPerformance()
        {
            // Both dictionaries use the default string comparer, so names that differ only by
            // letter case become separate entries.
            this.TotalExecutionTimeOfParameter = new System.Collections.Generic.Dictionary<string , TimeSpan>();
            this.TotalNumberOfExecutionsOfParameter = new System.Collections.Generic.Dictionary<string , int>();
            Name = string.Empty;
            Size = 0;
            this.ParsingDuration = TimeSpan.Zero;
            this.FirstPhaseCalculationsDuration = TimeSpan.Zero;
            this.FirstPhaseCalculationsDuration = TimeSpan.Zero;
        }

        /// <summary>
        /// Accumulates per parameter name: a first call stores the values, and later calls add to
        /// the running totals.
        /// </summary>
        public void AddParameterExecution(string ParameterName, TimeSpan ExecutionTime, int NumberOfExecutions)
        {
            // A null ParameterName makes the lookup throw ArgumentNullException before either
            // total changes. For example, adding 2 s and then 3 s under the same name leaves 5 s.
            if (!this.TotalExecutionTimeOfParameter.ContainsKey(ParameterName))
            {
                this.TotalExecutionTimeOfParameter[ParameterName] = ExecutionTime;
            }
            else
            {
                // TimeSpan addition throws OverflowException if the sum passes TimeSpan.MaxValue;
                // the count update below is then skipped.
                this.TotalExecutionTimeOfParameter[ParameterName] = this.TotalExecutionTimeOfParameter[ParameterName] + ExecutionTime;
            }

            if (!this.TotalNumberOfExecutionsOfParameter.ContainsKey(ParameterName))
            {
                // A NumberOfExecutions of 0 still creates the entry, so a name can appear with a
                // count of 0.
                this.TotalNumberOfExecutionsOfParameter[ParameterName] = NumberOfExecutions;
            }
            else
            {
                this.TotalNumberOfExecutionsOfParameter[ParameterName] = this.TotalNumberOfExecutionsOfParameter[ParameterName] + NumberOfExecutions;
            }

        }
     
        #region ICloneable Members

        public object Clone()
        {
            // All fields, including Duration and Size, are copied into the clone.
            var obj = new SingleFileProcessingPerformance();

            obj.Name = this.Name;
            obj.Size = this.Size;
            obj.Duration = this.Duration;
            obj.ParsingDuration = this.ParsingDuration;
            obj.FirstPhaseCalculationsDuration = this.FirstPhaseCalculationsDuration;
            obj.DatabaseDuration = this.DatabaseDuration;

            // Entries go into the fresh, empty dictionaries made by the constructor, so the clone
            // has its own maps and later updates on either object don't reach the other. Add
            // cannot meet a duplicate key because the source keys are unique.
            foreach (var item in this.TotalExecutionTimeOfParameter)
            {
                obj.TotalExecutionTimeOfParameter.Add(item.Key, item.Value);
            }

            foreach (var item in this.TotalNumberOfExecutionsOfParameter)
            {
                obj.TotalNumberOfExecutionsOfParameter.Add(item.Key, item.Value);
            }

            return obj;
        }

        #endregion
    }
    /// <summary>
    /// Aggregates over many files. Parameter totals and phase durations grow through AddFile and
    /// AddParameterExecution, and the ratio properties expose moving averages fed by the Add...Data
    /// methods.
    /// </summary>
    public sealed class DataCoordinatorPerformance : ICloneable
    {

        // WEIGHTS FOR MOVING AVERAGE
        private const double NEW_DATA_PERCENTAGE_FOR_RECALCULATE = 0.25;
        /// <summary>
        /// Each file sample carries 10% weight, e.g. a running value of 2.0 and a new ratio of 4.0
        /// give 2.0*0.9 + 4.0*0.1 = 2.2.
        /// </summary>
        private const double NEW_DATA_PERCENTAGE_FOR_FILE_PROCESS = 0.1;
        /// <summary>
        /// Weight of each bytes-per-second sample in AddFileProcessPerformanceRatioDataBySize; it
        /// is kept apart from the per-binary weight, although both are 10%.
        /// </summary>
        private const double NEW_DATA_PERCENTAGE_FOR_FILE_PROCESS_BY_SIZE = 0.1;

        //Parameter stats
        public System.Collections.Generic.Dictionary<string , TimeSpan> TotalExecutionTimeOfParameter;
        public System.Collections.Generic.Dictionary<string , int> TotalNumberOfExecutionsOfParameter;

        //File processing stats
        public SingleFileProcessingPerformance LastFile;
        public TimeSpan TotalFileDuration;
        public TimeSpan TotalNewFileProcessingParsingDuration;
        public TimeSpan TotalNewFileProcessingCalculationsDuration;
        public TimeSpan TotalNewFileProcessingDatabaseDuration;
        //Recalculate stats
        public TimeSpan TotalBinaryBlocksDuration;
        /// <summary>
        /// No method of this class adds to this or the other recalculation durations; callers
        /// assign them directly, and Clone copies them.
        /// </summary>
        public TimeSpan TotalRecalculationComputingDuration;
        public TimeSpan TotalRecalculationDatabaseGetDuration;
        public TimeSpan TotalRecalculationDatabaseSetDuration;

        /// <summary>
        /// These averages start as NaN, which marks that no sample has been added yet.
        /// </summary>
        private double _FileProcessPerformanceRatio; //Avg of (seconds per binary)
        private double _FileProcessPerformanceRatioBySize; //Avg. of binary bytes per second

        private double _RecalculateSummary1PerformanceRatio;
        private double _RecalculateSummary2PerformanceRatio;
        private double _RecalculateSummary3PerformanceRatio;

      
        public DataCoordinatorPerformance()
        {
            this.TotalExecutionTimeOfParameter = new System.Collections.Generic.Dictionary<string , TimeSpan>();
            this.TotalNumberOfExecutionsOfParameter = new System.Collections.Generic.Dictionary<string , int>();
            _FileProcessPerformanceRatio = double.NaN;

            // The recalculation averages use NaN to take their first sample whole, while the file
            // averages use it only to decide when to start from 0.
            _RecalculateSummary1PerformanceRatio = double.NaN;
            _RecalculateSummary2PerformanceRatio = double.NaN;
            _RecalculateSummary3PerformanceRatio = double.NaN;

            _FileProcessPerformanceRatioBySize = double.NaN;
        }


        /// <summary>
        /// The sum of the three phase totals; TotalFileDuration is accumulated on its own and may
        /// differ from this value.
        /// </summary>
        public TimeSpan TotalNewFileProcessingDuration
        {
            get { return this.TotalNewFileProcessingParsingDuration + this.TotalNewFileProcessingCalculationsDuration + this.TotalNewFileProcessingDatabaseDuration; }
        }

        public TimeSpan TotalRecalculationDuration
        {
            // For example, 1 s computing, 2 s get and 0.5 s set give 3.5 s.
            // TotalBinaryBlocksDuration is not part of this sum.
            get { return this.TotalRecalculationComputingDuration + this.TotalRecalculationDatabaseGetDuration + this.TotalRecalculationDatabaseSetDuration; }
        }

        /// <summary>
        /// Returns NaN until the first AddFileProcessPerformanceRatioData call, so a NaN value
        /// means no file sample has been added yet.
        /// </summary>
        public double FileProcessPerformanceRatio
        {
            get { return this._FileProcessPerformanceRatio; }
        }

        /// <summary>
        /// Stays NaN until a sample with positive duration and positive size is accepted; rejected
        /// samples leave it unchanged.
        /// </summary>
        public double FileProcessPerformanceRatioBySize
        {
            get { return this._FileProcessPerformanceRatioBySize; }
        }

        /// <summary>
        /// NaN until the first Summary1 sample; it then equals that sample until a second one
        /// arrives.
        /// </summary>
        public double RecalculatePerformanceRatioSummary1
        {
            get { return _RecalculateSummary1PerformanceRatio; }
        }

        public double RecalculatePerformanceRatioSummary2
        {
            get { return _RecalculateSummary2PerformanceRatio; }
        }

        public double RecalculatePerformanceRatioSummary3
        {
            get { return _RecalculateSummary3PerformanceRatio; }
        }
        
        /// <summary>
        /// Merges the file's per-parameter totals into the overall totals and keeps the passed
        /// object itself, not a copy, as LastFile.
        /// </summary>
        public void AddFile(SingleFileProcessingPerformance FilePerformance)
        {

            // A name not yet seen here gets a new entry, and an existing name is summed: totals of
            // 3 s plus a file's 2 s give 5 s. A null FilePerformance throws NullReferenceException
            // here, before any state changes.
            foreach (var item in FilePerformance.TotalExecutionTimeOfParameter)
            {
                if (!this.TotalExecutionTimeOfParameter.ContainsKey(item.Key))
                {
                    this.TotalExecutionTimeOfParameter[item.Key] = item.Value;
                }
                else
                {
                    this.TotalExecutionTimeOfParameter[item.Key] = this.TotalExecutionTimeOfParameter[item.Key] + item.Value;
                }
            }

            // The count map is merged in its own loop, so its keys need not match those of the
            // time map.
            foreach (var item in FilePerformance.TotalNumberOfExecutionsOfParameter)
            {
                if (!this.TotalNumberOfExecutionsOfParameter.ContainsKey(item.Key))
                {
                    this.TotalNumberOfExecutionsOfParameter[item.Key] = item.Value;
                }
                else
                {
                    this.TotalNumberOfExecutionsOfParameter[item.Key] = this.TotalNumberOfExecutionsOfParameter[item.Key] + item.Value;
                }
            }


            // The dictionaries are already merged at this point, so an OverflowException from a
            // TimeSpan sum leaves the object only partly updated.
            this.TotalFileDuration += FilePerformance.Duration;
            this.TotalNewFileProcessingParsingDuration += FilePerformance.ParsingDuration;
            this.TotalNewFileProcessingCalculationsDuration += FilePerformance.FirstPhaseCalculationsDuration;
            this.TotalNewFileProcessingDatabaseDuration += FilePerformance.DatabaseDuration;
            // Because the reference itself is kept, later changes made by the caller to that
            // object show up in LastFile; Clone gives a detached copy.
            this.LastFile = FilePerformance;
        }

     
        /// <summary>
        /// Adds straight to the overall totals without a per-file object, and leaves LastFile and
        /// the duration totals untouched.
        /// </summary>
        public void AddParameterExecution(string ParameterName, TimeSpan ExecutionTime, int NumberOfExecutions)
        {
            if (!this.TotalExecutionTimeOfParameter.ContainsKey(ParameterName))
            {
                this.TotalExecutionTimeOfParameter[ParameterName] = ExecutionTime;
            }
            else
            {
                this.TotalExecutionTimeOfParameter[ParameterName] = this.TotalExecutionTimeOfParameter[ParameterName] + ExecutionTime;
            }

            if (!this.TotalNumberOfExecutionsOfParameter.ContainsKey(ParameterName))
            {
                this.TotalNumberOfExecutionsOfParameter[ParameterName] = NumberOfExecutions;
            }
            else
            {
                this.TotalNumberOfExecutionsOfParameter[ParameterName] = this.TotalNumberOfExecutionsOfParameter[ParameterName] + NumberOfExecutions;
            }
           
        }

        /// <summary>
        /// The average starts from 0 rather than from the first sample, so early values are pulled
        /// toward zero: the first ratio of 5.0 yields 0.5.
        /// </summary>
        public void AddFileProcessPerformanceRatioData(double Ratio)
        {
            // A NaN Ratio turns the average into NaN, so the next call restarts it from 0 and the
            // earlier history is lost.
            if (double.IsNaN(_FileProcessPerformanceRatio))
                _FileProcessPerformanceRatio = 0;

            // The old value is decayed to 90% before the new share is added; this order matters,
            // because reversing it would decay the new sample as well.
            this._FileProcessPerformanceRatio *= (1 - NEW_DATA_PERCENTAGE_FOR_FILE_PROCESS);
            this._FileProcessPerformanceRatio += Ratio * NEW_DATA_PERCENTAGE_FOR_FILE_PROCESS;
        }

        /// <summary>
        /// Samples with zero or negative duration or size are dropped, which also avoids dividing
        /// by zero.
        /// </summary>
        public void AddFileProcessPerformanceRatioDataBySize(TimeSpan ParsingDuration, long FileSize)
        {
            // TotalSeconds is fractional, so a 0.5 s duration passes this check.
            if (ParsingDuration.TotalSeconds <= 0)
                return;

            if (FileSize <= 0)
                return;

            // As with the per-binary average, starting at 0 pulls early values down: a first
            // sample of 500,000 bytes per second yields 50,000.
            if (double.IsNaN(_FileProcessPerformanceRatioBySize))
                _FileProcessPerformanceRatioBySize = 0;

            this._FileProcessPerformanceRatioBySize *= (1 - NEW_DATA_PERCENTAGE_FOR_FILE_PROCESS_BY_SIZE);
            // Bytes parsed per second, e.g. 1,000,000 bytes in 2 s gives 500,000, weighted at 10%.
            this._FileProcessPerformanceRatioBySize += ((double)FileSize / ParsingDuration.TotalSeconds) * NEW_DATA_PERCENTAGE_FOR_FILE_PROCESS_BY_SIZE;
        }

        /// <summary>
        /// The first sample is taken as the whole average; after that each new sample weighs 25%,
        /// e.g. 4.0 then 8.0 gives 4.0*0.75 + 8.0*0.25 = 5.0.
        /// </summary>
        public void AddRecalculatePerformanceRatioDataSummary1(double Ratio)
        {
            // A NaN Ratio becomes the average here, and because it is NaN, the next sample
            // replaces it whole.
            if (double.IsNaN(_RecalculateSummary1PerformanceRatio))
            {
                _RecalculateSummary1PerformanceRatio = Ratio;
                return;
            }

            this._RecalculateSummary1PerformanceRatio *= (1- NEW_DATA_PERCENTAGE_FOR_RECALCULATE);
            this._RecalculateSummary1PerformanceRatio += Ratio * NEW_DATA_PERCENTAGE_FOR_RECALCULATE;
        }

        /// <summary>
        /// Same update as Summary1, applied to its own average: the first sample is taken whole and
        /// later samples carry 25% weight.
        /// </summary>
        public void AddRecalculatePerformanceRatioDataSummary2(double Ratio)
        {

            if (double.IsNaN(_RecalculateSummary2PerformanceRatio))
            {
                _RecalculateSummary2PerformanceRatio = Ratio;
                return;
            }

            this._RecalculateSummary2PerformanceRatio *= (1 - NEW_DATA_PERCENTAGE_FOR_RECALCULATE);
            this._RecalculateSummary2PerformanceRatio += Ratio * NEW_DATA_PERCENTAGE_FOR_RECALCULATE;
        }

        /// <summary>
        /// Same update as Summary1 and Summary2, kept in a separate third average.
        /// </summary>
        public void AddRecalculatePerformanceRatioDataSummary3(double Ratio)
        {
            if (double.IsNaN(_RecalculateSummary3PerformanceRatio))
            {
                _RecalculateSummary3PerformanceRatio = Ratio;
                return;
            }

            this._RecalculateSummary3PerformanceRatio *= (1 - NEW_DATA_PERCENTAGE_FOR_RECALCULATE);
            this._RecalculateSummary3PerformanceRatio += Ratio * NEW_DATA_PERCENTAGE_FOR_RECALCULATE;
        }

        #region ICloneable Members

        /// <summary>
        /// The moving-average ratios and TotalFileDuration are copied along with the other totals.
        /// </summary>
        public object Clone()
        {
            // The constructor of the new object sets every ratio to NaN and creates empty
            // dictionaries; the assignments below then overwrite or fill them.
            var obj = new DataCoordinatorPerformance();

            // LastFile is cloned deeply so that the copy does not share it with the live object.
            obj.LastFile = this.LastFile == null ? null : (SingleFileProcessingPerformance)this.LastFile.Clone();
            obj.TotalFileDuration = this.TotalFileDuration;
            obj._FileProcessPerformanceRatio = this._FileProcessPerformanceRatio;
            obj._FileProcessPerformanceRatioBySize = this._FileProcessPerformanceRatioBySize;
            obj._RecalculateSummary1PerformanceRatio = this._RecalculateSummary1PerformanceRatio;
            obj._RecalculateSummary2PerformanceRatio = this._RecalculateSummary2PerformanceRatio;
            obj._RecalculateSummary3PerformanceRatio = this._RecalculateSummary3PerformanceRatio;
            obj.TotalNewFileProcessingParsingDuration = this.TotalNewFileProcessingParsingDuration;
            obj.TotalNewFileProcessingCalculationsDuration = this.TotalNewFileProcessingCalculationsDuration;
            obj.TotalNewFileProcessingDatabaseDuration = this.TotalNewFileProcessingDatabaseDuration;
            obj.TotalBinaryBlocksDuration = this.TotalBinaryBlocksDuration;
            obj.TotalRecalculationComputingDuration = this.TotalRecalculationComputingDuration;
            obj.TotalRecalculationDatabaseGetDuration = this.TotalRecalculationDatabaseGetDuration;
            obj.TotalRecalculationDatabaseSetDuration = this.TotalRecalculationDatabaseSetDuration;

            // Entries are copied one at a time so the clone's dictionaries are separate objects,
            // and TimeSpan and int values are copied by value.
            foreach (var item in this.TotalExecutionTimeOfParameter)
            {
                obj.TotalExecutionTimeOfParameter.Add(item.Key, item.Value);
            }
            foreach (var item in this.TotalNumberOfExecutionsOfParameter)
            {

                obj.TotalNumberOfExecutionsOfParameter.Add(item.Key, item.Value);
            }

            return obj;
        }

        #endregion
    }
}

/*
 * Stores and reads periodic summary data held in per-resolution group tables, each keyed by rows
 * of an index table of time slots. InsertSummaryRecord sorts incoming records by aggregation and
 * parameter class, gets or creates one index row per slot through HandleIndexAndCheckOverlap, and
 * then writes simple columns, multi-channel blobs and statistic values against that row ID. Reads
 * build SQL per parameter class and pass it to reader methods, which turn the rows into
 * SummaryRecord vectors keyed by code. GetAggregationSummary can also fold ten-minute rows into
 * two-hour bins. The recalculation queue, status updates and in-database calculation procedures
 * are wrapped here as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Diagnostics;
using System.Reflection;
using Converter = System.Converter<object, float>;
using FENROBEX.DAL;
using FENROBEX.DAL.Database;
using FENROBEX.DBFramework.Queries;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.DBFramework;
using FENROBEX.Node.Common;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Node.Common.Data.ToStorage;
using FENROBEX.Node.Common.Configuration;
using FENROBEX.Node.DAL.DalComponents.Shared;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Node.DAL.Shared;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common;
using FENROBEX.Logger;
using DataException = FENROBEX.DAL.Database.DataException;

namespace FENROBEX.Node.DAL.Database
{
    /// <summary>
    /// Abstract data-access component for the summary tables. Subclasses implement the four
    /// abstract operations that take a DataAgent, and everything else is shared. Parent supplies
    /// the code translator that maps codes to database columns, the configuration that holds the
    /// summary interval, and the cached statistics that Delete invalidates after removing rows.
    /// </summary>
    public abstract class Summaries : DbNodeDALComponent, ISummaries
    {
        private static readonly long ONE_HOUR_IN_TICKS = TimeSpan.FromHours(1).Ticks;
        /// <summary>
        /// Width of one two-hour bin in 100 ns ticks, which is 72,000,000,000.
        /// GetEvenTwoHoursStartTime steps by this amount, and GetEvenTwoHours adds it to each bin
        /// start to get that bin's end, so consecutive bins touch without a gap.
        /// </summary>
        private static readonly long TWO_HOUR_IN_TICKS = TimeSpan.FromHours(2).Ticks;
        /// <summary>
        /// Created once per instance from the parent's database name. Only CalculateAllParams
        /// reports to it, and it logs query failures as warnings instead of throwing them to the
        /// caller.
        /// </summary>
        private SolsaVelLog _Logger;

        /// <summary>
        /// These values are 1 hour plus 1 ms, 30 hours plus 1 ms, and 24 days plus 1 ms.
        /// </summary>
        private readonly TimeSpan MAX_BIN_DURATION_SUMMARY1 = new TimeSpan(0, 1, 0, 0, 1);
        private readonly TimeSpan MAX_BIN_DURATION_SUMMARY2 = new TimeSpan(0, 30, 0, 0, 1);
        private readonly TimeSpan MAX_BIN_DURATION_SUMMARY3 = new TimeSpan(24, 0, 0, 0, 1);

        /// <summary>
        /// Initial capacity for the time lists and per-column value lists that GetSimpleSummary
        /// builds for each read. It is only a capacity hint, so reads that return more rows simply
        /// grow the lists.
        /// </summary>
        private readonly int DEFAULT_ROWS_COUNT = 1024;
        /// <summary>
        /// Initial capacity for the per-column value dictionaries in GetSimpleSummary. Like the row
        /// count, it only sizes the dictionaries and does not limit how many columns can be read.
        /// </summary>
        private readonly int DEFAULT_COL_COUNT = 32;
        /// <summary>
        /// 360 two-hour bins per read is 720 hours per query.
        /// </summary>
        private readonly int MAX_TWO_HOURS_FOR_REQUEST = 360;
        /// <summary>
        /// Tolerance added to a bin's end when a ten-minute row is placed in a two-hour bin.
        /// </summary>
        private readonly TimeSpan ADDTION_TO_TWO_HOURS_END_TIME = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Passes Parent to the base component and creates the logger from the parent's database
        /// name, so every instance logs under the database it serves.
        /// </summary>
        protected internal Summaries(DbNodeDAL Parent) : base(Parent) 
        { 
            _Logger = new SolsaVelLog(Parent.DatabaseName); 
        }

        #region Abstract Methods

        /// <summary>
        /// Implemented by the concrete class. The public overload creates a DataAgent and disposes
        /// it as soon as this call returns, so an implementation must finish all of its work on
        /// that agent before it returns.
        /// </summary>
        internal abstract void ClearParameters(DateTime Start, DateTime End, SummaryResolution SummaryResolution, List<ParameterCode> Parameters, DataAgent DataAgent);

        /// <summary>
        /// The public Delete calls this once for each index type 1, 2 and 3 with the same span and
        /// flag. It adds the three return values together, so an implementation should return the
        /// number of rows it removed for its own index type.
        /// </summary>
        internal abstract int Delete(DateTime Start, DateTime End, SummaryResolution SummaryResolution, int IndexType, bool DeletePartialRecords, DataAgent DataAgent);

        /// <summary>
        /// Implemented by the concrete class. It is called by the public EnableParameter with a
        /// DataAgent that is disposed right after the call.
        /// </summary>
        internal abstract void EnableParameter(ParameterCode Param, DataAgent DataAgent);

        /// <summary>
        /// Implemented by the concrete class. It is called by the public DisableParameter with a
        /// DataAgent that is disposed right after the call.
        /// </summary>
        internal abstract void DisableParameter(ParameterCode Param, DataAgent DataAgent);

        #endregion

        #region Public Methods

        /// <summary>
        /// Clears all the values of the requested parameters in the supplied time span and resolution.
        /// </summary>
        /// <param name="Start">The start time of the records that needs to be cleared.</param>
        /// <param name="End">The end time of the records that needs to be cleared.</param>
        /// <param name="SummaryResolution">The resolution of the parameters that needs to be cleared.</param>
        /// <param name="Parameters">The list of Summary parameters that needs to be cleared in the supplied time frame and resolution.</param>
        public void ClearParameters(DateTime Start, DateTime End, SummaryResolution SummaryResolution, List<ParameterCode> Parameters)
        {
            // The using block disposes the DataAgent whether the call returns or throws. Nothing
            // is returned, so a failure shows up only as an exception from the abstract
            // implementation.
            using (DataAgent DataAgent = NewDataAgent())
            {
                ClearParameters(Start, End, SummaryResolution, Parameters, DataAgent);
            }
        }

        /// <summary>
        /// Checks whether there are summaries in the time span requested for the requested resolution.
        /// </summary>
        /// <param name="Start">Time span start</param>
        /// <param name="End">Time span end</param>
        /// <param name="SummaryResolution">Summary resolution</param>
        /// <param name="Aggregation">Aggregation type of the summaries</param>
        /// <returns>Whether no record, an exact record or an overlapping record exists in the period.</returns>
        public TimeOverlapResult CheckTimeOverlap(DateTime Start, DateTime End, SummaryResolution SummaryResolution, CodesAggregationType Aggregation)
        {
            // Wraps the internal overload with a short-lived DataAgent. Exceptions such as
            // CheckTimeOverlapException pass through unchanged after the agent has been disposed.
            using (DataAgent DataAgent = NewDataAgent())
            {
                return CheckTimeOverlap(Start, End, SummaryResolution, Aggregation, DataAgent);
            }
        }

        /// <summary>
        /// Deletes the summary values in the supplied time span and resolution.
        /// </summary>
        /// <param name="Start">Start time</param>
        /// <param name="End">End time</param>
        /// <param name="SummaryResolution">Summary resoulution</param>
        /// <param name="DeletePartialRecords">Should partial records be deleted</param>
        /// <returns>The amount of lines deleted</returns>
        public int Delete(DateTime Start, DateTime End, SummaryResolution SummaryResolution, bool DeletePartialRecords)
        {
            // Running total of rows removed across the three index types. It decides whether
            // cached statistics are invalidated and is also the value returned to the caller.
            int deleted = 0;

            using (DataAgent DataAgent = NewDataAgent())
            {
                // All three index types are deleted with the same span, resolution and flag. For
                // example, counts of 0, 3 and 0 give a total of 3, which is above zero and so
                // invalidates the statistics of the requested resolution.
                deleted = Delete(Start, End, SummaryResolution, 1, DeletePartialRecords, DataAgent);
                deleted += Delete(Start, End, SummaryResolution, 2, DeletePartialRecords, DataAgent);
                deleted += Delete(Start, End, SummaryResolution, 3, DeletePartialRecords, DataAgent);

                // Cached statistics are invalidated only when rows were actually deleted.
                if (deleted > 0)
                {
                    // Only Summary1, Summary2 and Summary3 have statistics to invalidate. Any
                    // other resolution matches no case, so rows can be removed without any cached
                    // statistics being invalidated.
                    switch (SummaryResolution)
                    {
                        case SummaryResolution.Summary1:
                            Parent.InvalidateSummary1Statistics();
                            break;

                        case SummaryResolution.Summary2:
                            Parent.InvalidateSummary2Statistics();
                            break;

                        case SummaryResolution.Summary3:
                            Parent.InvalidateSummary3Statistics();
                            break;
                    }
                }

                // Returned from inside the using block, so the DataAgent is disposed after the
                // count has been taken.
                return deleted;
            }
        }

        /// <summary>
        /// Enabels the summary value of the requested parameter.
        /// </summary>
        /// <param name="Param">The parameter that needs to be enabled.</param>
        public void EnableParameter(ParameterCode Param)
        {
            // Creates a DataAgent just for this call. It is disposed even if the abstract
            // implementation throws.
            using (DataAgent DataAgent = NewDataAgent())
            {
                EnableParameter(Param, DataAgent);
            }
        }

        /// <summary>
        /// Disables the summary value of the requested parameter.
        /// </summary>
        /// <param name="Param">The parameter that needs to be disabled.</param>
        public void DisableParameter(ParameterCode Param)
        {
            // Creates a DataAgent just for this call. It is disposed even if the abstract
            // implementation throws.
            using (DataAgent DataAgent = NewDataAgent())
            {
                DisableParameter(Param, DataAgent);
            }
        }

        /// <summary>
        /// Inserts the summary records. For every time slot an index record is inserted, or updated when a record
        /// with the same time span exists, and the parameter values are written to their tables.
        /// </summary>
        /// <param name="Records"></param>
        /// <param name="DataAgent"></param>
        /// <param name="Errors"></param>
        /// <param name="TempStats"></param>
        internal virtual void InsertSummaryRecord(Dictionary<ParameterCode, SummaryRecord> Records, DataAgent DataAgent, out DALErrors Errors, ref VolatileData<SummaryStatistics> TempStats)
        {
            // Forwards with LogException set to true. The flag is only passed on to the query that
            // writes simple columns, and the multi-channel and statistic writes do not use it.
            InsertSummaryRecord(Records, DataAgent, out Errors, true, ref TempStats);
        }

        /// <summary>
        /// Inserts the summary records. For every time slot an index record is inserted, or updated when a record
        /// with the same time span exists, and the parameter values are written to their tables.
        /// </summary>
        /// <param name="Records"></param>
        /// <param name="DataAgent"></param>
        /// <param name="Errors"></param>
        /// <param name="LogException"></param>
        /// <param name="TempStats"></param>
        internal virtual void InsertSummaryRecord(Dictionary<ParameterCode, SummaryRecord> Records, DataAgent DataAgent, out DALErrors Errors, bool LogException, ref VolatileData<SummaryStatistics> TempStats)
        {
            // Errors is assigned before any check, so even an empty batch returns a non-null error
            // list.
            Errors = new DALErrors();

            // An empty batch returns before the connection is opened or a transaction begins, so
            // it costs no database work.
            if (Records.Count == 0)
            {
                return;
            }

            // The time and status vectors are taken from the first record of each kind (summary 1,
            // class A, three-second, ten-minute and statistic). All records of one kind are
            // assumed to share those vectors. The value index i is used as the time-slot index for
            // every parameter.
            SummaryRecord firstRecord = Records.First().Value;
            // Every record in the batch is written to the tables of this one resolution, even a
            // record whose own SummaryResolution differs from the first record's.
            SummaryResolution resolution = firstRecord.SummaryResolution;

            // The resolution of the first record decides the target tables for all records in the
            // batch.
            if (resolution < SummaryResolution.Summary1 || resolution > SummaryResolution.Summary4)
            {
                // The check runs before the connection is opened, so an unsupported resolution
                // leaves the DataAgent untouched.
                throw new NotSupportedException(string.Format("Resolution {0} is not supported", resolution.ToString()));
            }

            // Opened outside the try, so the finally below only closes a connection that was
            // actually opened. If opening fails, nothing is rolled back or closed here.
            DataAgent.OpenConnection();

            // The outer try only guarantees CloseConnection. The inner try rolls back on any
            // exception, so on failure the rollback runs before the connection is closed.
            try
            {
                try
                {
                    // Nine buckets, one for each target table family. Each maps a table group to
                    // the parameter mappings stored in that group's table, and each mapping to one
                    // DALRequestParameter. Codes that map to the same mapping share that request
                    // object, and each code's value vector is added to it as channel data.
                    Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>> simpleParametersInTable1 = new Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>>();
                    Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>> multiChannelParametersInTable1 = new Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>>();
                    Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>> simpleParametersInTable1_ClsA = new Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>>();
                    Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>> multiChannelParametersInTable1_ClsA = new Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>>();
                    Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>> simpleParametersInTable1_ThreeSec = new Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>>();
                    Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>> multiChannelParametersInTable1_ThreeSec = new Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>>();
                    Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>> simpleParametersInTable2 = new Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>>();
                    Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>> multiChannelParametersInTable2 = new Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>>();
                    Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>> statisticParametersInTable3 = new Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>>();

                    // The time and status vectors of each family stay null until the first record
                    // of that family is met. A family that stays null has its write section
                    // skipped, so one batch may write only some of the index types.
                    List<long> startTime1 = null, endTime1 = null;
                    List<SummaryStatus> status1_ClsA = null;
                    List<SummaryStatus> status1_ThreeSec = null;
                    List<long> startTime2 = null, endTime2 = null;
                    List<SummaryStatus> status2 = null;
                    List<long> startTime3 = null, endTime3 = null;
                    List<SummaryStatus> status3 = null;

                    // Starts at zero and only grows. If no slot is written, it stays zero and
                    // TempStats.MaxTime becomes DateTime.MinValue.
                    long maxSavedTime = 0;

                    /*-- Iterate over all the given records and divide them among the tables --*/
                    foreach (KeyValuePair<ParameterCode, SummaryRecord> kvp in Records)
                    {
                        DBParameterMapping param = null;
                        // Maps the code to its table group, column, class and data types. Several
                        // codes can map to the same mapping, for example several channels of one
                        // multi-channel column.
                        param = Parent.CodeTranslator.GetParameter(kvp.Key);

                        // A code with no database mapping is skipped with a warning. The rest of
                        // the batch is still inserted.
                        if (param == null)
                        {
                            Errors.Add(string.Format("The parameter {0} is not supported therefore cannot be inserted", kvp.Key.CodeName), Severity.Warn);
                            continue;
                        }

                        // Table group of the column. It picks the per-group dictionary and later
                        // becomes the table suffix, so group X at resolution 1 is written to
                        // Sig_Summary1_X.
                        string tableGroup = param.Group;

                        #region Statistics

                        // Statistic codes go to their own statistic tables whatever their
                        // aggregation value, so this check must come before the aggregation
                        // switch.
                        if (kvp.Key is StatisticsCode)
                        {
                            Dictionary<DBParameterMapping, DALRequestParameter> statisticParameters = null;
                            // Get or create: a group dictionary is added the first time a
                            // statistic of that group is seen, so a group dictionary is never
                            // empty once it exists.
                            if (!statisticParametersInTable3.TryGetValue(tableGroup, out statisticParameters))
                            {
                                statisticParameters = new Dictionary<DBParameterMapping, DALRequestParameter>();
                                statisticParametersInTable3.Add(tableGroup, statisticParameters);
                            }

                            DALRequestParameter newParameter = null;
                            // Two statistic codes with the same mapping share one request object,
                            // and each adds its own vector to it.
                            if (!statisticParameters.TryGetValue(param, out newParameter))
                            {
                                newParameter = new DALRequestParameter(param);
                                statisticParameters.Add(param, newParameter);
                            }
                            // The vector holds one value per slot. InsertStatisticParametersData
                            // later reads slot i back through GetSimpleValue(i), using the same i
                            // as the statistic time vectors.
                            newParameter.AddChannelData(kvp.Key, kvp.Value.GetSummaryVector<object>());

                            // Once all three statistic vectors are set, later statistic records do
                            // not replace them.
                            if (startTime3 == null || endTime3 == null || status3 == null)
                            {
                                startTime3 = kvp.Value.StartTime;
                                endTime3 = kvp.Value.EndTime;
                                status3 = kvp.Value.Status;
                            }

                            // Skips the aggregation switch, so a statistic record is never also
                            // written as a simple or multi-channel value.
                            continue;
                        }

                        #endregion Statistics

                        // The aggregation picks the family, and the nested switch checks that the
                        // mapping's class fits it. A mismatch, such as TenMinutes with a plain
                        // SimpleParameter class, throws NotSupportedException while the records
                        // are still being sorted, so nothing has been written yet when the batch
                        // stops.
                        switch (kvp.Value.Aggregation)
                        {
                            #region Summary 1

                            // Base records may be simple or multi-channel. They never set a status
                            // vector, so a batch with only Base records writes every summary 1
                            // slot with status Ok.
                            case CodesAggregationType.Base: switch (param.Class)
                                {
                                    #region Simple

                                    case ParameterClass.SimpleParameter:
                                        Dictionary<DBParameterMapping, DALRequestParameter> simpleParameters = null;
                                        if (!simpleParametersInTable1.TryGetValue(tableGroup, out simpleParameters))
                                        {
                                            simpleParameters = new Dictionary<DBParameterMapping, DALRequestParameter>();
                                            simpleParametersInTable1.Add(tableGroup, simpleParameters);
                                        }

                                        DALRequestParameter newSimpleParameter = null;
                                        if (!simpleParameters.TryGetValue(param, out newSimpleParameter))
                                        {
                                            newSimpleParameter = new DALRequestParameter(param);
                                            simpleParameters.Add(param, newSimpleParameter);
                                        }

                                        // Adds this code's slot values to the shared request.
                                        // InsertSimpleParameterData later reads slot i through
                                        // GetSimpleValue(i) with the same slot index.
                                        newSimpleParameter.AddChannelData(kvp.Key, kvp.Value.GetSummaryVector<object>());
                                        break;

                                    #endregion Simple

                                    #region MultiChannels

                                    case ParameterClass.MultiChannelParameter:
                                        Dictionary<DBParameterMapping, DALRequestParameter> multiChannelParameters = null;
                                        if (!multiChannelParametersInTable1.TryGetValue(tableGroup, out multiChannelParameters))
                                        {
                                            multiChannelParameters = new Dictionary<DBParameterMapping, DALRequestParameter>();
                                            multiChannelParametersInTable1.Add(tableGroup, multiChannelParameters);
                                        }

                                        DALRequestParameter newMultiChannelParameter = null;
                                        if (!multiChannelParameters.TryGetValue(param, out newMultiChannelParameter))
                                        {
                                            newMultiChannelParameter = new DALRequestParameter(param);
                                            multiChannelParameters.Add(param, newMultiChannelParameter);
                                        }

                                        // Multi-channel values are written later as MIN, MAX and
                                        // AVG blobs, which InsertMultiChannelParametersData reads
                                        // from this request by attribute and slot.
                                        newMultiChannelParameter.AddChannelData(kvp.Key, kvp.Value.GetSummaryVector<object>());
                                        break;

                                    #endregion MultiChannels

                                    default:
                                        // A Base record whose mapping has some other class, such
                                        // as a ten-minute or class A class, stops the whole batch.
                                        throw new NotSupportedException();
                                }

                                // Base records set only the time vectors. If class A or
                                // three-second records came earlier, their times are kept.
                                if (startTime1 == null || endTime1 == null)
                                {
                                    startTime1 = kvp.Value.StartTime;
                                    endTime1 = kvp.Value.EndTime;
                                }

                                break;

                            #endregion Summary 1

                            #region Summary 1 - Class A

                            // Class A rows and their recalculation-buffer rows share the summary 1
                            // time vectors. They are written under index type 1.
                            case CodesAggregationType.BaseClassA:

                                // Class A records accept only the two class A mapping classes. Any
                                // other class stops the batch.
                                switch (param.Class)
                                {
                                    #region Simple

                                    case ParameterClass.ClsA_SimpleParameter:
                                        Dictionary<DBParameterMapping, DALRequestParameter> simpleParameters = null;
                                        if (!simpleParametersInTable1_ClsA.TryGetValue(tableGroup, out simpleParameters))
                                        {
                                            simpleParameters = new Dictionary<DBParameterMapping, DALRequestParameter>();
                                            simpleParametersInTable1_ClsA.Add(tableGroup, simpleParameters);
                                        }

                                        DALRequestParameter newSimpleParameter = null;
                                        if (!simpleParameters.TryGetValue(param, out newSimpleParameter))
                                        {
                                            newSimpleParameter = new DALRequestParameter(param);
                                            simpleParameters.Add(param, newSimpleParameter);
                                        }

                                        newSimpleParameter.AddChannelData(kvp.Key, kvp.Value.GetSummaryVector<object>());
                                        break;

                                    #endregion Simple

                                    #region MultiChannels

                                    case ParameterClass.ClsA_MultiChannelParameter:
                                        Dictionary<DBParameterMapping, DALRequestParameter> multiChannelParameters = null;
                                        if (!multiChannelParametersInTable1_ClsA.TryGetValue(tableGroup, out multiChannelParameters))
                                        {
                                            multiChannelParameters = new Dictionary<DBParameterMapping, DALRequestParameter>();
                                            multiChannelParametersInTable1_ClsA.Add(tableGroup, multiChannelParameters);
                                        }

                                        DALRequestParameter newMultiChannelParameter = null;
                                        if (!multiChannelParameters.TryGetValue(param, out newMultiChannelParameter))
                                        {
                                            newMultiChannelParameter = new DALRequestParameter(param);
                                            multiChannelParameters.Add(param, newMultiChannelParameter);
                                        }

                                        newMultiChannelParameter.AddChannelData(kvp.Key, kvp.Value.GetSummaryVector<object>());
                                        break;

                                    #endregion MultiChannels

                                    default:
                                        throw new NotSupportedException();
                                }

                                // The slot status is taken from the class A records, so the index
                                // row can carry a status worse than Ok.
                                if (startTime1 == null || endTime1 == null || status1_ClsA == null)
                                {
                                    // These assignments can replace times already set by Base
                                    // records. After the first class A record has set
                                    // status1_ClsA, later class A records no longer enter this
                                    // block.
                                    startTime1 = kvp.Value.StartTime;
                                    endTime1 = kvp.Value.EndTime;
                                    status1_ClsA = kvp.Value.Status;
                                }

                                break;

                            #endregion Summary 1 - Class A

                            #region Summary 1 - 3 sec

                            // Three-second records go to their own summary 1 group tables but
                            // share the summary 1 index row and time vectors with Base and class A
                            // records.
                            case CodesAggregationType.ThreeSeconds:

                                switch (param.Class)
                                {
                                    #region Simple

                                    case ParameterClass.ThreeSec_SimpleParameter:
                                        Dictionary<DBParameterMapping, DALRequestParameter> simpleParameters = null;
                                        if (!simpleParametersInTable1_ThreeSec.TryGetValue(tableGroup, out simpleParameters))
                                        {
                                            simpleParameters = new Dictionary<DBParameterMapping, DALRequestParameter>();
                                            simpleParametersInTable1_ThreeSec.Add(tableGroup, simpleParameters);
                                        }

                                        DALRequestParameter newSimpleParameter = null;
                                        if (!simpleParameters.TryGetValue(param, out newSimpleParameter))
                                        {
                                            newSimpleParameter = new DALRequestParameter(param);
                                            simpleParameters.Add(param, newSimpleParameter);
                                        }

                                        newSimpleParameter.AddChannelData(kvp.Key, kvp.Value.GetSummaryVector<object>());
                                        break;

                                    #endregion Simple

                                    #region MultiChannels

                                    case ParameterClass.ThreeSec_MultiChannelParameter:
                                        Dictionary<DBParameterMapping, DALRequestParameter> multiChannelParameters = null;
                                        if (!multiChannelParametersInTable1_ThreeSec.TryGetValue(tableGroup, out multiChannelParameters))
                                        {
                                            multiChannelParameters = new Dictionary<DBParameterMapping, DALRequestParameter>();
                                            multiChannelParametersInTable1_ThreeSec.Add(tableGroup, multiChannelParameters);
                                        }

                                        DALRequestParameter newMultiChannelParameter = null;
                                        if (!multiChannelParameters.TryGetValue(param, out newMultiChannelParameter))
                                        {
                                            newMultiChannelParameter = new DALRequestParameter(param);
                                            multiChannelParameters.Add(param, newMultiChannelParameter);
                                        }

                                        newMultiChannelParameter.AddChannelData(kvp.Key, kvp.Value.GetSummaryVector<object>());
                                        break;

                                    #endregion MultiChannels

                                    default:
                                        throw new NotSupportedException();
                                }

                                if (startTime1 == null || endTime1 == null || status1_ThreeSec == null)
                                {
                                    // As with class A, the first three-second record may replace
                                    // times that are already set, and it fixes status1_ThreeSec
                                    // for the rest of the batch.
                                    startTime1 = kvp.Value.StartTime;
                                    endTime1 = kvp.Value.EndTime;
                                    status1_ThreeSec = kvp.Value.Status;
                                }

                                break;

                            #endregion Summary 1 - 3 sec

                            #region Summary 2

                            // Ten-minute records form the summary 2 family. They are written under
                            // index type 2 with their own times and a status for each slot.
                            case CodesAggregationType.TenMinutes:

                                switch (param.Class)
                                {
                                    #region Simple

                                    case ParameterClass.TenMin_SimpleParameter:
                                        Dictionary<DBParameterMapping, DALRequestParameter> simpleParameters = null;
                                        if (!simpleParametersInTable2.TryGetValue(tableGroup, out simpleParameters))
                                        {
                                            simpleParameters = new Dictionary<DBParameterMapping, DALRequestParameter>();
                                            simpleParametersInTable2.Add(tableGroup, simpleParameters);
                                        }

                                        DALRequestParameter newSimpleParameter = null;
                                        if (!simpleParameters.TryGetValue(param, out newSimpleParameter))
                                        {
                                            newSimpleParameter = new DALRequestParameter(param);
                                            simpleParameters.Add(param, newSimpleParameter);
                                        }

                                        newSimpleParameter.AddChannelData(kvp.Key, kvp.Value.GetSummaryVector<object>());
                                        break;

                                    #endregion Simple

                                    #region MultiChannels

                                    case ParameterClass.TenMin_MultiChannelParameter:
                                        Dictionary<DBParameterMapping, DALRequestParameter> multiChannelParameters = null;
                                        if (!multiChannelParametersInTable2.TryGetValue(tableGroup, out multiChannelParameters))
                                        {
                                            multiChannelParameters = new Dictionary<DBParameterMapping, DALRequestParameter>();
                                            multiChannelParametersInTable2.Add(tableGroup, multiChannelParameters);
                                        }

                                        DALRequestParameter newMultiChannelParameter = null;
                                        if (!multiChannelParameters.TryGetValue(param, out newMultiChannelParameter))
                                        {
                                            newMultiChannelParameter = new DALRequestParameter(param);
                                            multiChannelParameters.Add(param, newMultiChannelParameter);
                                        }

                                        newMultiChannelParameter.AddChannelData(kvp.Key, kvp.Value.GetSummaryVector<object>());
                                        break;

                                    #endregion MultiChannels

                                    default:
                                        throw new NotSupportedException();
                                }

                                if (startTime2 == null || endTime2 == null || status2 == null)
                                {
                                    // The first ten-minute record sets all three vectors. Its
                                    // status vector is used as it is for each slot, unlike summary
                                    // 1, where the slot status is combined from two families.
                                    startTime2 = kvp.Value.StartTime;
                                    endTime2 = kvp.Value.EndTime;
                                    status2 = kvp.Value.Status;
                                }

                                break;

                            #endregion Summary 2

                            // Any other aggregation stops the batch before anything is written.
                            default:
                                throw new NotSupportedException("Aggregation not supported " + kvp.Value.Aggregation);
                        }
                    }

                    // One transaction is opened before any writes. Any exception below rolls it
                    // back and is rethrown.
                    DataAgent.BeginTransaction();

                    #region Parameters in Summary 1

                    // Runs only when some Base, class A or three-second record was present. One
                    // summary 1 index row is resolved for each slot i, and all three summary 1
                    // families write against that same ID.
                    if (startTime1 != null && endTime1 != null)
                    {
                        for (int i = 0; i < startTime1.Count; i++)
                        {
                            // An overlap at summary 1 skips only the current slot:
                            // HandleIndexAndCheckOverlap throws InsertSummaryTimeOverlapException,
                            // and the empty catch below swallows it, so later slots are still
                            // written. Any other exception leaves the loop and reaches the
                            // rollback.
                            try
                            {
                                // The length check sits inside the loop and throws a plain
                                // Exception. The overlap catch below does not handle it, so a
                                // length mismatch stops and rolls back the whole batch.
                                if (startTime1.Count != endTime1.Count)
                                {
                                    throw new Exception("Two time vectors must be in the same size");
                                }

                                // The status vectors are indexed by i, so each one that is present
                                // must be at least as long as startTime1, or the indexer throws.
                                SummaryStatus sumStatus = SummaryStatus.Ok;

                                // The slot status starts at Ok and is raised to the worst status
                                // among the class A and three-second records for the same slot.
                                if (status1_ClsA != null && sumStatus < status1_ClsA[i])
                                {
                                    sumStatus = status1_ClsA[i];
                                }

                                if (status1_ThreeSec != null && sumStatus < status1_ThreeSec[i])
                                {
                                    sumStatus = status1_ThreeSec[i];
                                }

                                // Slot times are raw DateTime ticks. HandleIndexAndCheckOverlap
                                // converts them to DateTime only for the overlap check and passes
                                // the ticks on unchanged to the index procedures.
                                long currentStartTime = startTime1[i];
                                long currentEndTime = endTime1[i];

                                // maxSavedTime is the latest end time written across all
                                // resolutions. It becomes TempStats.MaxTime at the end.
                                if (currentEndTime > maxSavedTime)
                                {
                                    maxSavedTime = currentEndTime;
                                }

                                /* Create the index of the records in the first arbitratry times */
                                int currentID = HandleIndexAndCheckOverlap(
                                    DataAgent, resolution, currentStartTime, currentEndTime, CodesAggregationType.Base,
                                    sumStatus);

                                /* Insert the parameters based on the index of each param */
                                if (simpleParametersInTable1.Count > 0 || multiChannelParametersInTable1.Count > 0)
                                {
                                    // Simple and multi-channel writes of one family share the slot
                                    // ID, so the columns of a slot from different families all
                                    // link to one index row.
                                    InsertSimpleParameterData(DataAgent, LogException, (int)resolution, simpleParametersInTable1,
                                        currentID, i);
                                    InsertMultiChannelParametersData(DataAgent, (int)resolution, multiChannelParametersInTable1,
                                        currentID, i);

                                    DataAgent.CommitTransaction();
                                }

                                // Class A columns are written to their own group tables but use
                                // the same currentID as the Base columns of this slot.
                                if (simpleParametersInTable1_ClsA.Count > 0 || multiChannelParametersInTable1_ClsA.Count > 0)
                                {
                                    InsertSimpleParameterData(DataAgent, LogException, (int)resolution, simpleParametersInTable1_ClsA,
                                        currentID, i);
                                    InsertMultiChannelParametersData(DataAgent, (int)resolution, multiChannelParametersInTable1_ClsA,
                                        currentID, i);

                                    DataAgent.CommitTransaction();
                                }

                                // Three-second columns also reuse currentID, so one summary 1
                                // index row links the data of all three summary 1 families.
                                if (simpleParametersInTable1_ThreeSec.Count > 0 || multiChannelParametersInTable1_ThreeSec.Count > 0)
                                {
                                    InsertSimpleParameterData(DataAgent, LogException, (int)resolution, simpleParametersInTable1_ThreeSec,
                                        currentID, i);
                                    InsertMultiChannelParametersData(DataAgent, (int)resolution, multiChannelParametersInTable1_ThreeSec,
                                        currentID, i);

                                    DataAgent.CommitTransaction();
                                }
                            }
                            catch (InsertSummaryTimeOverlapException)
                            {
                            }
                        }
                    }

                    #endregion

                    #region Parameters in Summary 2

                    // Runs only when ten-minute records were present. Overlapping ten-minute slots
                    // update the existing index row instead of throwing, so this loop needs no
                    // overlap catch.
                    if (startTime2 != null && endTime2 != null)
                    {
                        // Ten-minute start, end and status vectors must all have the same length,
                        // or the whole batch fails.
                        if (startTime2.Count != endTime2.Count || startTime2.Count != status2.Count)
                        {
                            // status2 is checked here as well, because each slot reads status2[i]
                            // directly.
                            throw new Exception("Two time vectors must be in the same size");
                        }

                        for (int i = 0; i < startTime2.Count; i++)
                        {
                            long currentStartTime = startTime2[i];
                            long currentEndTime = endTime2[i];
                            // Each ten-minute slot is indexed with its own status, not a combined
                            // one.
                            SummaryStatus currentStatus = status2[i];

                            if (currentEndTime > maxSavedTime)
                            {
                                maxSavedTime = currentEndTime;
                            }

                            /* Create the index of the records in the first arbitratry times */
                            int currentID = HandleIndexAndCheckOverlap(
                                DataAgent, resolution, currentStartTime, currentEndTime, CodesAggregationType.TenMinutes,
                                currentStatus);

                            /* Insert the parameters based on the index of each param */
                            InsertSimpleParameterData(DataAgent, LogException, (int)resolution, simpleParametersInTable2, currentID, i);
                            // The multi-channel ten-minute values go through the same procedure as
                            // the summary 1 values, with the resolution number passed on.
                            InsertMultiChannelParametersData(DataAgent, (int)resolution, multiChannelParametersInTable2, currentID, i);

                            DataAgent.CommitTransaction();
                        }
                    }

                    #endregion

                    #region Parameters in Summary 3

                    // Runs only when statistic records were present. Statistic slots are resolved
                    // with the TwoHours aggregation, which HandleIndexAndCheckOverlap maps to
                    // index type 3.
                    if (startTime3 != null && endTime3 != null && status3 != null)
                    {
                        if (startTime3.Count != endTime3.Count)
                        {
                            // Only the start and end lengths are compared here, so status3[i] must
                            // still exist for every i.
                            throw new Exception("Two time vectors must be in the same size");
                        }

                        for (int i = 0; i < startTime3.Count; i++)
                        {
                            long currentTimeStart = startTime3[i];
                            long currentTimeEnd = endTime3[i];
                            // Each statistic slot is indexed with its own status from the
                            // statistic records.
                            SummaryStatus currentStatus = status3[i];

                            if (currentTimeEnd > maxSavedTime)
                            {
                                maxSavedTime = currentTimeEnd;
                            }

                            /* Create the index of the records in the first arbitratry times */
                            int currentID = HandleIndexAndCheckOverlap(
                                DataAgent, resolution, currentTimeStart, currentTimeEnd,
                                CodesAggregationType.TwoHours, currentStatus);

                            /* Insert the parameters based on the index of each param */
                            InsertStatisticParametersData(DataAgent, (int)resolution, statisticParametersInTable3, currentID, i);

                            DataAgent.CommitTransaction();
                        }
                    }

                    #endregion

                    // TempStats is optional. When it is given, only MaxTime is set, and only after
                    // every slot has been written.
                    if (TempStats != null)
                    {
                        // MaxTime is the latest end tick among all written slots across all three
                        // families, not only the family processed last.
                        TempStats.Value.MaxTime = new DateTime(maxSavedTime);
                    }
                }
                catch
                {
                    // throw; rethrows the original exception with its stack trace once the
                    // rollback has run.
                    DataAgent.RollbackTransaction();
                    throw;
                }
            }
            finally
            {
                // Closes the connection in every outcome once it was opened, after any rollback.
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Gets the requested parameters in the requested condition and resolution for 3 summaries resolutions - 1, 2, 3.
        /// </summary>
        /// <param name="Request">Details of the request to be made</param>
        /// <param name="Errors">List of erros that occured from the request</param>
        /// <returns>Two dimensional array of returned values</returns>
        public Dictionary<ParameterCode, SummaryRecord> GetSummary(SummaryRequest Request, out DALErrors Errors)
        {
            // Public entry point for reads. It creates a DataAgent for this call and disposes it
            // after the internal GetSummary returns. The read helpers that GetSummary calls open
            // and close the connection themselves.
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetSummary(Request, out Errors, DataAgent);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns whether an index row in the span matches exactly, overlaps, or is absent. Start
        /// must not be after End.
        /// </summary>
        internal virtual TimeOverlapResult CheckTimeOverlap(DateTime Start, DateTime End, SummaryResolution SummaryResolution, CodesAggregationType Aggregation, DataAgent DataAgent)
        {
            // Equal Start and End pass this check. Only Start after End is rejected, and this
            // happens before any database work.
            if (Start > End)
            {
                throw new InvalidOperationException("The start time cannot be bigger than the end time");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            StoredProcedure StoredProcedure = null;

            // Summary 1 uses its own overlap procedure. Every other aggregation uses the
            // in-between check.
            if (Aggregation == CodesAggregationType.Base)
            {
                StoredProcedure = new StoredProcedure("Sig_CheckTimeOverlap_Index1");
            }
            else
            {
                StoredProcedure = new StoredProcedure("Sig_CheckTimeInBetween");
            }

            SPParameters Parameters = StoredProcedure.Parameters;

            // Times are sent to the procedure as DateTime ticks, the same unit that
            // InsertSummaryRecord writes into the index tables.
            Parameters.AddInputParam("StartTime", Start.Ticks);
            Parameters.AddInputParam("EndTime", End.Ticks);
            Parameters.AddInputParam("Resolution", (int)(SummaryResolution));

            // The Index parameter is sent only for aggregation values above 1, so the summary 1
            // procedure is called without it.
            if ((int)Aggregation > 1)
            {
                // Index is sent as the aggregation's numeric value, so the in-between procedure
                // knows which index type to search.
                Parameters.AddInputParam("Index", (int)Aggregation);
            }

            // The procedure's RETURN value is read from this parameter after execution. It is
            // checked below.
            SPReturnParameter ReturnParameter = new SPReturnParameter();
            Parameters.Add(ReturnParameter);

            try
            {
                DataAgent.ExecuteNonQuery(StoredProcedure);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException ex)
            {
                // Only a failure to run the procedure is wrapped. The original exception is kept
                // as the inner exception.
                throw new DbNodeDAL.CheckTimeOverlapException(Start, End, (int)SummaryResolution, ex);
            }

            if (ReturnParameter.Value != null)
            {
                // The procedure returns 0 when no record exists, 1 for an exact match and 2 for an
                // overlap. Any other value, or no value, is raised as CheckTimeOverlapException.
                switch ((int)ReturnParameter.Value)
                {
                    case 0:
                        return TimeOverlapResult.NoRecordExists;

                    case 1:
                        return TimeOverlapResult.ExistsExactRecord;

                    case 2:
                        return TimeOverlapResult.ExistsOverlapRecord;

                    default:
                        throw new DbNodeDAL.CheckTimeOverlapException(Start, End, (int)SummaryResolution, null);
                }
            }

            // Reached when the procedure returned no value. This is treated as a failure, the same
            // as an unknown return code.
            throw new DbNodeDAL.CheckTimeOverlapException(Start, End, (int)SummaryResolution, null);
        }

        /// <summary>
        /// Returns the index row ID for the slot. It inserts a new index row when none matches and
        /// updates the existing one when the times match exactly. For ten-minute data it also
        /// updates when the times overlap. Any other overlap throws
        /// InsertSummaryTimeOverlapException.
        /// </summary>
        private int HandleIndexAndCheckOverlap(DataAgent DataAgent, SummaryResolution Resolution, long StartTime, long EndTime, CodesAggregationType AggregationType, SummaryStatus Status)
        {
            // The procedure is chosen only after the overlap check, so one index row is inserted
            // or updated per call.
            StoredProcedure SP;
            bool recordExists = false;
            // DateTime values are built only for CheckTimeOverlap. The procedures below receive
            // the raw ticks. Ticks outside the DateTime range throw here, before any query runs.
            DateTime start = new DateTime(StartTime);
            DateTime end = new DateTime(EndTime);

            switch (CheckTimeOverlap(start, end, Resolution, AggregationType, DataAgent))
            {
                case TimeOverlapResult.NoRecordExists:
                    recordExists = false;
                    break;

                case TimeOverlapResult.ExistsExactRecord:
                    // An exact match leads to the update procedure, so writing the same slot again
                    // reuses its index row instead of creating a second one.
                    recordExists = true;
                    break;

                case TimeOverlapResult.ExistsOverlapRecord:
                    // Only ten-minute rows may overwrite an overlapping index entry. Overlaps at
                    // other aggregations stop the insert for that slot.
                    if (AggregationType != CodesAggregationType.TenMinutes)
                    {
                        // The exception carries the slot's ticks. InsertSummaryRecord swallows it
                        // for summary 1 slots. The statistic loop, CalculateMultiChannelParams and
                        // CalculateIOParams do not catch it, so there it propagates.
                        throw new InsertSummaryTimeOverlapException(StartTime, EndTime, null);
                    }

                    recordExists = true;
                    break;

                default:
                    // A result value outside the three known cases cannot be mapped to insert or
                    // update.
                    throw new NotSupportedException();
            }

            if (!recordExists)
            {
                SP = new StoredProcedure("Sig_Summary_Index_INSERT");
            }
            else
            {
                SP = new StoredProcedure("Sig_Summary_Index_UPDATE");
            }

            int indexType;

            // Class A and three-second rows share index type 1 with regular summary 1 rows.
            switch (AggregationType)
            {
                case CodesAggregationType.Base:
                case CodesAggregationType.BaseClassA:
                case CodesAggregationType.ThreeSeconds:
                    indexType = 1;
                    break;

                case CodesAggregationType.TenMinutes:
                    indexType = 2;
                    break;

                // TwoHours, used for statistic slots, gets index type 3. Any other aggregation
                // throws before a procedure runs.
                case CodesAggregationType.TwoHours:
                    indexType = 3;
                    break;

                default:
                    throw new NotSupportedException("Not supported aggregation " + AggregationType);
            }

            // Both procedures get the same parameters, so insert and update differ only in the
            // procedure name.
            SP.Parameters.AddInputParam("StartTime", StartTime);
            SP.Parameters.AddInputParam("EndTime", EndTime);
            SP.Parameters.AddInputParam("Status", (int)Status);
            SP.Parameters.AddInputParam("Resolution", (int)Resolution);
            SP.Parameters.AddInputParam("IndexType", indexType);
            // The procedure returns the row ID through this output for both a new and an updated
            // row. The ID then keys the data rows.
            SP.Parameters.AddOutputParam("Identity", DBDataType.Integer);

            try
            {
                DataAgent.ExecuteNonQuery(SP);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException ex)
            {
                // Callers see an InvalidOperationException here rather than an
                // InsertSummaryRecordException.
                throw new InvalidOperationException("Summary record could not be inserted", ex);
            }

            object identity = SP.Parameters["Identity"].Value;

            // A missing Identity output means the procedure ran but produced no row ID. This is
            // treated as a failed insert.
            if (identity == null)
            {
                throw new InvalidOperationException("Summary record could not be inserted");
            }

            // The cast needs a boxed int. Any other type in Identity throws InvalidCastException.
            return (int)identity;
        }

        /// <summary>
        /// Writes one row per group table for the given index ID and time slot. The statement
        /// updates the row if the ID exists and inserts it otherwise, so running it twice for the
        /// same ID overwrites the values instead of duplicating them.
        /// </summary>
        private void InsertSimpleParameterData(DataAgent DataAgent, bool LogException, int Resolution, Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>> SimpleParametersInTable, int ID, int TimeIndex)
        {
            // One upsert statement per table group, each covering all columns of that group for
            // this slot.
            foreach (string group in SimpleParametersInTable.Keys)
            {
                StringBuilder sbSet = new StringBuilder();
                StringBuilder sbCol = new StringBuilder();
                StringBuilder sbVal = new StringBuilder();
                QueryParameters qParam = new QueryParameters();

                foreach (DBParameterMapping param in SimpleParametersInTable[group].Keys)
                {
                    string fieldName = param.FieldName;
                    DBDataType fieldType = param.FieldDataType;
                    // Reads the value of slot TimeIndex for this mapping from the request built in
                    // InsertSummaryRecord.
                    object value = SimpleParametersInTable[group][param].GetSimpleValue(TimeIndex);

                    // A double headed for a REAL column is narrowed to float before the range
                    // checks, so a double that overflows float becomes infinity and is then stored
                    // as NULL.
                    if (value is double && fieldType == DBDataType.Real)
                    {
                        // For example, 0.1 as a double becomes about 0.100000001 as a float, and
                        // 1e39 becomes float infinity, which the next check then turns into NULL.
                        float floatValue = (float)(double)value;
                        value = floatValue;
                    }

                    if (value is float)
                    {
                        // NaN and infinity cannot be stored, so they are written as NULL. NULL is
                        // read back as NaN for REAL columns.
                        if (float.IsInfinity((float)value) || float.IsNaN((float)value))
                        {
                            value = null;
                        }
                    }

                    // An array here would mean a multi-channel value reached the simple path,
                    // which expects one scalar per column.
                    if (value is float[])
                    {
                        throw new InvalidOperationException("How can this be?");
                    }

                    if (value is double)
                    {
                        // double.MaxValue and double.MinValue are also stored as NULL, the same as
                        // NaN and infinity.
                        if (double.IsInfinity((double)value) || (double)value == double.MaxValue
                            || (double)value == double.MinValue || double.IsNaN((double)value))
                        {
                            value = null;
                        }
                    }

                    // The column names come from the parameter mapping. Only the values are passed
                    // as query parameters.
                    sbSet.Append(fieldName);
                    sbSet.Append("=@");
                    sbSet.Append(fieldName);
                    sbSet.Append(",");
                    // The column list and the value list are built in the same order, so the
                    // INSERT pairs each column with its own parameter.
                    sbCol.Append(fieldName);
                    sbCol.Append(",");
                    sbVal.Append("@");
                    sbVal.Append(fieldName);
                    sbVal.Append(",");

                    QueryParameter queryParameter = new QueryParameter(fieldName, fieldType, value);
                    qParam.Add(queryParameter);
                }

                // Removes the trailing comma. Each group dictionary is created only when a
                // parameter is added, so it is never empty here.
                sbSet.Remove(sbSet.Length - 1, 1);
                sbCol.Remove(sbCol.Length - 1, 1);
                sbVal.Remove(sbVal.Length - 1, 1);

                // The table name is Sig_Summary{resolution}_{group}. For example, resolution 1 and
                // group X give Sig_Summary1_X.
                string tableName = string.Format("Sig_Summary{0}_{1}", Resolution, group);
                // ID is added after the column parameters and is used by both the UPDATE branch
                // and the INSERT branch.
                qParam.Add("ID", ID);
                // Example: group X at resolution 1 with fields A and B gives IF EXISTS (SELECT *
                // FROM Sig_Summary1_X WHERE ID = @ID) UPDATE Sig_Summary1_X SET A=@A,B=@B WHERE ID
                // = @ID ELSE INSERT INTO Sig_Summary1_X (ID,A,B) VALUES (@ID,@A,@B).
                string queryText = string.Format("IF EXISTS (SELECT * FROM {0} WHERE ID = @ID) UPDATE {0} SET {1} WHERE ID = @ID ELSE INSERT INTO {0} (ID,{2}) VALUES (@ID,{3})", tableName, sbSet, sbCol, sbVal);

                ScriptQuery query = new ScriptQuery(queryText, qParam);

                try
                {
                    // LogException is passed only to the DataAgent here. The other writes in this
                    // class do not take it.
                    DataAgent.ExecuteNonQuery(query, LogException);
                }
                catch (DataAgent.CouldNotRunQueryException ex)
                {
                    // The query failure is wrapped in a plain Exception. InsertSummaryRecord's
                    // catch then rolls back and rethrows it.
                    throw new Exception("Failed to insert data.", ex);
                }
            }
        }

        /// <summary>
        /// Calls the procedure once per multi-channel parameter with its MIN, MAX and AVG blobs. A
        /// missing attribute is sent as a typed VARBINARY NULL.
        /// </summary>
        private void InsertMultiChannelParametersData(DataAgent DataAgent, int Resolution, Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>> MultiChannelParametersInTable, int ID, int TimeIndex)
        {
            // Unlike simple columns, each multi-channel parameter is a separate procedure call.
            // The group and field name are passed as parameters instead of being built into SQL
            // text.
            foreach (string group in MultiChannelParametersInTable.Keys)
            {
                foreach (DBParameterMapping param in MultiChannelParametersInTable[group].Keys)
                {
                    string fieldName = param.FieldName;

                    StoredProcedure SP = new StoredProcedure("Sig_Summary_MultiChannel_INSERT");
                    SP.Parameters.AddInputParam("ID", ID);
                    SP.Parameters.AddInputParam("GroupName", group);
                    SP.Parameters.AddInputParam("ParamName", fieldName);
                    SP.Parameters.AddInputParam("Resolution", Resolution);

                    // Each attribute blob is read for the same slot TimeIndex, so MIN, MAX and AVG
                    // of one call always belong to one slot.
                    object value = MultiChannelParametersInTable[group][param].GetMultiChannelValue(CodesAttribute.Min, TimeIndex);

                    if (value != null)
                    {
                        SP.Parameters.AddInputParam("bdMin", value);
                    }
                    else
                    {
                        // A typed NULL gives the procedure parameter a binary type even though it
                        // has no value.
                        SP.Parameters.AddNullInputParam("bdMin", DBDataType.ByteArray);
                    }

                    value = MultiChannelParametersInTable[group][param].GetMultiChannelValue(CodesAttribute.Max, TimeIndex);

                    if (value != null)
                    {
                        SP.Parameters.AddInputParam("bdMax", value);
                    }
                    else
                    {
                        SP.Parameters.AddNullInputParam("bdMax", DBDataType.ByteArray);
                    }

                    value = MultiChannelParametersInTable[group][param].GetMultiChannelValue(CodesAttribute.Avg, TimeIndex);

                    if (value != null)
                    {
                        SP.Parameters.AddInputParam("bdAvg", value);
                    }
                    else
                    {
                        SP.Parameters.AddNullInputParam("bdAvg", DBDataType.ByteArray);
                    }

                    try
                    {
                        DataAgent.ExecuteNonQuery(SP);
                    }
                    catch (DataAgent.CouldNotRunQueryException ex)
                    {
                        throw new Exception("Failed to insert data.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one statistic value per parameter. A null value is skipped entirely, so no row is
        /// written for it.
        /// </summary>
        private void InsertStatisticParametersData(DataAgent DataAgent, int Resolution, Dictionary<string, Dictionary<DBParameterMapping, DALRequestParameter>> StatisticParametersInTable, int ID, int TimeIndex)
        {
            // Same structure as the multi-channel writer, but with a single bdValue per parameter
            // instead of three attribute blobs.
            foreach (string group in StatisticParametersInTable.Keys)
            {
                foreach (DBParameterMapping param in StatisticParametersInTable[group].Keys)
                {
                    string fieldName = param.FieldName;

                    StoredProcedure SP = new StoredProcedure("Sig_Summary_Statistic_INSERT");
                    SP.Parameters.AddInputParam("ID", ID);
                    SP.Parameters.AddInputParam("GroupName", group);
                    SP.Parameters.AddInputParam("ParamName", fieldName);
                    SP.Parameters.AddInputParam("Resolution", Resolution);

                    // Unlike simple columns, no NaN or range filtering is applied to statistic
                    // values before they are written.
                    object value = StatisticParametersInTable[group][param].GetSimpleValue(TimeIndex);

                    if (value != null)
                    {
                        SP.Parameters.AddInputParam("bdValue", value);

                        try
                        {
                            DataAgent.ExecuteNonQuery(SP);
                        }
                        catch (DataAgent.CouldNotRunQueryException ex)
                        {
                            throw new Exception("Failed to insert data.", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the status of summaries whose times fall in the span. Returns the procedure's
        /// return value, which must not be null.
        /// </summary>
        internal virtual int SetStatus(DateTime Start, DateTime End, SummaryStatus Status, SummaryResolution SummaryResolution, DataAgent DataAgent)
        {
            // Same argument checks as CheckTimeOverlap: Start may equal End, and a null DataAgent
            // is rejected before the procedure is built.
            if (Start > End)
            {
                throw new InvalidOperationException("The start time cannot be bigger than the end time");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            // No index type is passed, unlike SetStatusByRecord, which adds an IndexType parameter
            // to narrow the update.
            StoredProcedure StoredProcedure = new StoredProcedure("Sig_Summary_SetStatusByTime");

            SPParameters Parameters = StoredProcedure.Parameters;

            Parameters.AddInputParam("StartTime", Start.Ticks);
            Parameters.AddInputParam("EndTime", End.Ticks);
            Parameters.AddInputParam("Status", (int)Status);
            Parameters.AddInputParam("Resolution", (int)(SummaryResolution));

            SPReturnParameter ReturnParameter = new SPReturnParameter();
            Parameters.Add(ReturnParameter);

            try
            {
                DataAgent.ExecuteNonQuery(StoredProcedure);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException ex)
            {
                // A failed run and a missing return value both become SetStatusException. Only the
                // failed run keeps an inner exception.
                throw new SetStatusException(Start, End, Status, SummaryResolution, ex);
            }

            if (ReturnParameter.Value == null)
            {
                throw new SetStatusException(Start, End, Status, SummaryResolution, null);
            }

            // The value is returned as the procedure reported it. No further meaning is given to
            // it here.
            return (int)ReturnParameter.Value;
        }

        /// <summary>
        /// The same as SetStatus, limited to one index type.
        /// </summary>
        internal virtual int SetStatusByRecord(DateTime Start, DateTime End, SummaryStatus Status, IndexType Index, SummaryResolution SummaryResolution, DataAgent DataAgent)
        {
            if (Start > End)
            {
                throw new InvalidOperationException("The start time cannot be bigger than the end time");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            StoredProcedure StoredProcedure = new StoredProcedure("Sig_Summary_SetStatusByRecord");

            SPParameters Parameters = StoredProcedure.Parameters;

            Parameters.AddInputParam("StartTime", Start.Ticks);
            Parameters.AddInputParam("EndTime", End.Ticks);
            Parameters.AddInputParam("Status", (int)Status);
            // IndexType is passed by its numeric value.
            Parameters.AddInputParam("IndexType", (int)Index);
            Parameters.AddInputParam("Resolution", (int)(SummaryResolution));

            SPReturnParameter ReturnParameter = new SPReturnParameter();
            Parameters.Add(ReturnParameter);

            try
            {
                DataAgent.ExecuteNonQuery(StoredProcedure);
            }
            catch (DataAgent.CouldNotRunStoredProcedureException ex)
            {
                throw new SetStatusException(Start, End, Status, SummaryResolution, ex);
            }

            if (ReturnParameter.Value == null)
            {
                throw new SetStatusException(Start, End, Status, SummaryResolution, null);
            }

            return (int)ReturnParameter.Value;
        }

        /// <summary>
        /// Reads summary statistics for one resolution with a DataAgent created for this call. Four
        /// nullable values are read by column position and passed to SummaryStatistics.
        /// </summary>
        public SummaryStatistics GetStatistics(SummaryResolution SummaryResolution)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                // The connection is opened inside the using block and closed in the finally,
                // before the DataAgent is disposed.
                DataAgent.OpenConnection();

                try
                {
                    StoredProcedure SP = new StoredProcedure("Sig_Summary_GetStatistics");
                    SP.Parameters.AddInputParam("Resolution", (int)SummaryResolution);

                    // Allows up to ten minutes for this read.
                    using (DbDataReader Reader = DataAgent.ExecuteReader(SP, DataAgent.ReaderBehavior.Default, TimeSpan.FromMinutes(10)))
                    {
                        // Exactly one row is expected. Each NULL column becomes a null field in
                        // the statistics.
                        Reader.Read();

                        // Columns are read by position 0 to 3, so the procedure's column order
                        // must stay as it is. The first three are read as long and the fourth as
                        // int.
                        long? minStartTime = (Reader.IsDBNull(0))? new long?() : DataAgent.GetDataReaderValue<long>(Reader, 0);
                        long? maxStartTime = (Reader.IsDBNull(1))? new long?() : DataAgent.GetDataReaderValue<long>(Reader, 1);
                        long? maxEndTime = (Reader.IsDBNull(2))? new long?() : DataAgent.GetDataReaderValue<long>(Reader, 2);
                        int? iCount = (Reader.IsDBNull(3))? new int?() : DataAgent.GetDataReaderValue<int>(Reader, 3);

                        return new SummaryStatistics(minStartTime, maxStartTime, maxEndTime, iCount);
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // Only failures to run the procedure are wrapped. Other errors, such as a cast
                    // failure, pass through unwrapped.
                    throw new GetSummariesStatisticsException(ex);
                }
                finally
                {
                    DataAgent.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Opens a DataAgent for a single call and disposes it afterwards.
        /// </summary>
        public bool GetNextRecalc(RecalcDirection RecalcDirection, out SummaryResolution SummaryResolution, out long StartTime, out long EndTime, out List<string> Codes)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetNextRecalc(RecalcDirection, out SummaryResolution, out StartTime, out EndTime, out Codes, DataAgent);
            }
        }

        /// <summary>
        /// Gets the next recalc
        /// </summary>
        /// <param name="DataAgent">DataAgent</param>
        /// <param name="RecalcDirection">Recalc direction</param>
        /// <param name="SummaryResolution">Summary resolution</param>
        /// <param name="StartTime">Recalc start time</param>
        /// <param name="EndTime">Recalc end time</param>
        /// <param name="Codes">List of codes</param>
        /// <returns>True if a recalc was found</returns>
        internal bool GetNextRecalc(RecalcDirection RecalcDirection, out SummaryResolution SummaryResolution, out long StartTime, out long EndTime, out List<string> Codes, DataAgent DataAgent)
        {
            // The null check runs before the procedure is built or a connection is opened.
            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            // The procedure returns two result sets: the next recalculation row, and then its
            // codes.
            StoredProcedure SP = new StoredProcedure("Sig_Summary_Recalc_GetNext_Complex");

            if (RecalcDirection == RecalcDirection.Ascending)
            {
                // Any direction other than Ascending sends DESC.
                SP.Parameters.AddInputParam("Direction", "ASC");
            }
            else
            {
                SP.Parameters.AddInputParam("Direction", "DESC");
            }

            // The connection is opened here and closed in the finally, whether or not the read
            // succeeds.
            DataAgent.OpenConnection();

            try
            {
                using (DbDataReader Reader = DataAgent.ExecuteReader(SP))
                {
                    // An empty queue returns false with resolution -1, zero times and null codes.
                    if (!Reader.Read())
                    {
                        // On this path the out values only fill the required parameters. The false
                        // return is what marks that the queue is empty.
                        SummaryResolution = (SummaryResolution)(-1);
                        StartTime = 0;
                        EndTime = 0;
                        Codes = null;
                        return false;
                    }

                    // Times and resolution are read by column name from the first row only. Any
                    // further rows of the first result set are ignored.
                    StartTime = DataAgent.GetDataReaderValue<long>(Reader, "StartTime");
                    EndTime = DataAgent.GetDataReaderValue<long>(Reader, "EndTime");
                    SummaryResolution = (SummaryResolution)DataAgent.GetDataReaderValue<int>(Reader, "Resolution");
                    Codes = new List<string>();

                    // Moves to the second result set, which lists the codes of this recalculation,
                    // one per row.
                    Reader.NextResult();

                    while (Reader.Read())
                    {
                        Codes.Add(DataAgent.GetDataReaderValue<string>(Reader, "Code"));
                    }

                    // True is returned as soon as a row was found, even when its code list is
                    // empty.
                    return true;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// This function returns a certain amount of recalcs as out param
        /// </summary>
        /// <param name="RecalcDirection">Recalc direction.</param>
        /// <param name="NumberOfRecordsToRetrive">The amount of records to retrieve. Should be bigger than 0.</param>
        /// <param name="RecalcRecords">The list of recalc records.</param>
        /// <returns>True if a recalc was found, and its max size is NumberOfRecordsToRetrive</returns>
        public bool GetNextRecalc(RecalcDirection RecalcDirection, int NumberOfRecordsToRetrive, out List<RecalcRecord> RecalcRecords)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                return GetNextRecalc(RecalcDirection, NumberOfRecordsToRetrive, out RecalcRecords, DataAgent);
            }
        }

        /// <summary>
        /// Fetches up to NumberOfRecordsToRetrieve queued recalculations with their codes. The
        /// caller's DataAgent is used only on the multi-record path.
        /// </summary>
        public bool GetNextRecalc(RecalcDirection RecalcDirection, int NumberOfRecordsToRetrieve, out List<RecalcRecord> RecalcRecords, DataAgent DataAgent)
        {
            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            // At least one record must be requested.
            if (NumberOfRecordsToRetrieve <= 0)
            {
                // Checked before the single-record shortcut, so a zero or negative count never
                // reaches the database.
                throw new ArgumentException("NumberOfRecordsToRetrive must be bigger than 0");
            }

            // A request for one record reuses the single-record overload, which opens its own
            // DataAgent. The DataAgent passed in is not used on this path.
            if (NumberOfRecordsToRetrieve == 1)
            {
                SummaryResolution resulotion;
                long startTime, endTime;
                List<string> codes;

                // Converts the single-record out values into a one-element list. When nothing is
                // queued, the list is empty rather than null.
                if (GetNextRecalc(RecalcDirection, out resulotion, out startTime, out endTime, out codes))
                {
                    RecalcRecords = new List<RecalcRecord>(1) 
                    { 
                        new RecalcRecord() 
                        { 
                            Resolution = resulotion, 
                            StartTime = startTime, 
                            EndTime = endTime, 
                            Codes = codes 
                        } 
                    };

                    return true;
                }

                RecalcRecords = new List<RecalcRecord>(0);
                return false;
            }

            /***** get multiple recalc records *****/

            StoredProcedure SP = new StoredProcedure("Sig_Summary_Recalc_GetNext_Complex");
            // Only the multi-record path sends NumberOfRecordsToReturn. The single path calls the
            // same procedure without it.
            SP.Parameters.AddInputParam("NumberOfRecordsToReturn", NumberOfRecordsToRetrieve);

            if (RecalcDirection == RecalcDirection.Ascending)
            {
                SP.Parameters.AddInputParam("Direction", "ASC");
            }
            else
            {
                SP.Parameters.AddInputParam("Direction", "DESC");
            }

            // Opened here and closed in the finally, whatever the outcome.
            DataAgent.OpenConnection();

            try
            {
                using (DbDataReader Reader = DataAgent.ExecuteReader(SP))
                {
                    // Records are keyed by ID so that the codes from the second result set can be
                    // attached. Every code row must have an ID from the first set, or the
                    // dictionary lookup throws.
                    Dictionary<int, RecalcRecord> results = new Dictionary<int, RecalcRecord>();

                    while (Reader.Read())
                    {
                        // ID links each recalculation row to its codes in the second result set. A
                        // repeated ID makes results.Add throw.
                        int id = DataAgent.GetDataReaderValue<int>(Reader, "ID");
                        long startTime = DataAgent.GetDataReaderValue<long>(Reader, "StartTime");
                        long endTime = DataAgent.GetDataReaderValue<long>(Reader, "EndTime");
                        SummaryResolution resolution = (SummaryResolution)DataAgent.GetDataReaderValue<int>(Reader, "Resolution");

                        // Codes starts empty and is filled from the second result set.
                        results.Add(id, new RecalcRecord()
                        {
                            StartTime = startTime,
                            EndTime = endTime,
                            Resolution = resolution,
                            Codes = new List<string>(1)
                        });
                    }

                    // If there is no second result set, every record keeps an empty code list.
                    if (Reader.NextResult())
                    {
                        while (Reader.Read())
                        {
                            int id = DataAgent.GetDataReaderValue<int>(Reader, "ID");
                            // Codes are appended in reader order to the record with the matching
                            // ID.
                            results[id].Codes.Add(DataAgent.GetDataReaderValue<string>(Reader, "Code"));
                        }
                    }

                    if (results.Count > 0)
                    {
                        // Records come out in Dictionary enumeration order, which Dictionary does
                        // not guarantee to match the procedure's row order.
                        RecalcRecords = results.Values.ToList();
                        return true;
                    }
                    // Returns an empty list, not null, when nothing is queued.
                    RecalcRecords = new List<RecalcRecord>(0);
                    return false;
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        public void RemoveRecalc(SummaryResolution SummaryResolution, long StartTime, long EndTime)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                RemoveRecalc(SummaryResolution, StartTime, EndTime, DataAgent);
            }
        }

        /// <summary>
        /// Removes queued recalculations for the exact span and resolution. The caller owns the
        /// connection state.
        /// </summary>
        internal void RemoveRecalc(SummaryResolution SummaryResolution, long StartTime, long EndTime, DataAgent DataAgent)
        {
            // Ticks are compared directly, and equal start and end are allowed.
            if (StartTime > EndTime)
            {
                throw new InvalidOperationException("The start time cannot be bigger than the end time");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            StoredProcedure SP = new StoredProcedure("Sig_Summary_Recalc_Remove");
            SP.Parameters.AddInputParam("StartTime", StartTime);
            SP.Parameters.AddInputParam("EndTime", EndTime);
            SP.Parameters.AddInputParam("Resolution", (int)SummaryResolution);

            // Runs on the DataAgent as given. No connection is opened or closed in this method.
            DataAgent.ExecuteNonQuery(SP);
        }

        public void RemoveAllRecalc()
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                RemoveAllRecalc(DataAgent);
            }
        }

        /// <summary>
        /// Clears the whole recalculation queue in one procedure call, with no connection handling
        /// of its own.
        /// </summary>
        internal void RemoveAllRecalc(DataAgent DataAgent)
        {
            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            StoredProcedure SP = new StoredProcedure("Sig_Summary_Recalc_RemoveAll");
            DataAgent.ExecuteNonQuery(SP);
        }

        /// <summary>
        /// Creates a DataAgent for this call and queues recalculations based on the records that
        /// already exist in the span.
        /// </summary>
        public void InsertRecalcRecordsBasedOnExistingRecords(DateTime StartTime, DateTime EndTime, SummaryResolution Resolution)
        {
            using (DataAgent DataAgent = NewDataAgent())
            {
                InsertRecalcRecordsBasedOnExistingRecords(StartTime, EndTime, Resolution, DataAgent);
            }
        }

        /// <summary>
        /// Queues recalculation for every parameter that already has records in the span.
        /// </summary>
        internal void InsertRecalcRecordsBasedOnExistingRecords(DateTime StartTime, DateTime EndTime, SummaryResolution Resolution, DataAgent DataAgent)
        {
            if (StartTime > EndTime)
            {
                throw new InvalidOperationException("The start time cannot be bigger than the end time");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            // Times are sent as DateTime ticks. No connection is opened or closed in this method.
            StoredProcedure SP = new StoredProcedure("Sig_Summary_Recalc_InsertAllParams_BasedOnExistingRecords");
            SP.Parameters.AddInputParam("StartTime", StartTime.Ticks);
            SP.Parameters.AddInputParam("EndTime", EndTime.Ticks);
            SP.Parameters.AddInputParam("Resolution", (int)Resolution);

            DataAgent.ExecuteNonQuery(SP);
        }

        /// <summary>
        /// Queues one row per code inside one transaction, so either all codes are queued or none
        /// are. An empty code list commits nothing.
        /// </summary>
        internal void InsertRecalcRecord(RecalcRecord Record, DataAgent DataAgent)
        {
            // Checked before the connection opens, so a reversed span touches nothing.
            if (Record.StartTime > Record.EndTime)
            {
                throw new InvalidOperationException("The start time cannot be bigger than the end time");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            int rowsChanged = 0;

            DataAgent.OpenConnection();
            // The transaction starts once the connection is open, and every code insert below runs
            // inside it.
            DataAgent.BeginTransaction();

            try
            {
                // A null Codes list throws inside the try, so the transaction is rolled back
                // before the exception propagates.
                foreach (var code in Record.Codes)
                {
                    StoredProcedure SP = new StoredProcedure("Sig_Summary_Recalc_INSERT");
                    SP.Parameters.AddInputParam("StartTime", Record.StartTime);
                    SP.Parameters.AddInputParam("EndTime", Record.EndTime);
                    SP.Parameters.AddInputParam("Resolution", (int)Record.Resolution);
                    SP.Parameters.AddInputParam("Code", code);

                    // Each code gets its own procedure call with the same span and resolution.
                    rowsChanged += DataAgent.ExecuteNonQuery(SP);
                }

                // The commit happens only after every code has been inserted.
                DataAgent.CommitTransaction();
            }
            catch
            {
                // Rolls back and rethrows the original exception, and the finally still closes the
                // connection.
                DataAgent.RollbackTransaction();
                throw;
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Turns each bin start into a pair {start, start + two hours}. The end of one bin is
        /// therefore the start of the next.
        /// </summary>
        private List<long[]> GetEvenTwoHours(long StartTime, long EndTime)
        {
            // Example: bin starts of 14:00 and 16:00 give the pairs {14:00, 16:00} and {16:00,
            // 18:00}.
            List<long> startAll = GetEvenTwoHoursStartTime(StartTime, EndTime);
            List<long[]> all = new List<long[]>();

            for (int i = 0; i < startAll.Count; i++)
            {
                long[] timePeriod = new long[2];
                timePeriod[0] = startAll[i];
                // Every bin is exactly two hours long, even when the last bin extends past the
                // requested end.
                timePeriod[1] = timePeriod[0] + TWO_HOUR_IN_TICKS;
                all.Add(timePeriod);
            }

            return all;
        }

        /// <summary>
        /// Returns two-hour bin start ticks from a start aligned to an even hour up to, but not
        /// including, EndTime. An empty list is returned when the aligned start is not before
        /// EndTime.
        /// </summary>
        private List<long> GetEvenTwoHoursStartTime(long StartTime, long EndTime)
        {
            List<long> all = new List<long>();

            // The summary interval is read from configuration on every call, as a tick count.
            long sumInterval = Parent.Configuration.GetConfiguration<long>(ConfigParams.SummaryTimeInterval);
            TimeSpan deltaTime = TimeSpan.FromTicks(sumInterval);
            // The configured summary interval is added before the odd-hour test and subtracted
            // again afterwards. This places a start that lies just under one interval before a
            // boundary into the bin that its first record will end in.
            long sumDelteTimeInTicks = StartTime + deltaTime.Ticks;
            DateTime dtStartTime = new DateTime(sumDelteTimeInTicks);

            // An odd hour is moved back one hour so that bins start on even hours. For example,
            // with a 10-minute interval, 15:20 becomes 15:30, then 14:30, then 14:20, and is
            // truncated to 14:00. A start of 14:00 stays 14:00.
            if (dtStartTime.Hour % 2 == 1)
            {
                dtStartTime = dtStartTime.Subtract(TimeSpan.FromHours(1));
            }

            // Subtracting the interval undoes the earlier shift. The result lies one hour earlier
            // only when the shifted hour was odd.
            DateTime stratClean = dtStartTime.Subtract(deltaTime);

            // Minutes, seconds and sub-second ticks are dropped, so each bin starts exactly on the
            // hour.
            DateTime cleanStartDT = new DateTime(stratClean.Year, stratClean.Month, stratClean.Day, stratClean.Hour, 0, 0);
            // Example with a 10-minute interval: 16:30 becomes 16:40, which is on even hour 16, so
            // nothing is subtracted. It then goes back to 16:30 and is truncated to 16:00.
            StartTime = cleanStartDT.Ticks;

            // Example: an aligned start of 14:00 and an EndTime of 19:00 give the starts 14:00,
            // 16:00 and 18:00. The last bin then runs to 20:00, past EndTime.
            while (StartTime < EndTime)
            {
                all.Add(StartTime);
                StartTime = StartTime + TWO_HOUR_IN_TICKS;
            }

            return all;
        }

        /// <summary>
        /// Reads all requested codes for one resolution in the span. Unknown codes are reported in
        /// Errors with severity Error and skipped. If no code maps, an empty result is returned.
        /// </summary>
        internal virtual Dictionary<ParameterCode, SummaryRecord> GetSummary(SummaryRequest Request, out DALErrors Errors, DataAgent DataAgent)
        {
            // The null checks and the resolution check run before Errors is created, so these
            // failures surface only as exceptions.
            if (Request == null)
            {
                throw new ArgumentNullException("Request");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            int resolution = (int)Request.Resolution;

            // The resolution must lie between Summary1 and Summary4 by numeric value.
            if (resolution < (int)SummaryResolution.Summary1 || resolution > (int)SummaryResolution.Summary4)
            {
                throw new NotSupportedException(string.Format("Resolution {0} is not supported", Request.Resolution.ToString()));
            }

            Errors = new DALErrors();
            Dictionary<ParameterCode, SummaryRecord> Result = new Dictionary<ParameterCode, SummaryRecord>();

            // One dictionary per family: plain, class A, three-second and statistic. The
            // capacities follow the request size only as a sizing hint.
            Dictionary<DBParameterMapping, DALRequestParameter> SimpleParametersInTable1 = new Dictionary<DBParameterMapping, DALRequestParameter>(Request.Codes.Count);
            Dictionary<DBParameterMapping, DALRequestParameter> SimpleParametersInTable2 = new Dictionary<DBParameterMapping, DALRequestParameter>(Request.Codes.Count);
            Dictionary<DBParameterMapping, DALRequestParameter> SimpleParametersInTable3 = new Dictionary<DBParameterMapping, DALRequestParameter>(Request.Codes.Count);
            Dictionary<DBParameterMapping, DALRequestParameter> SimpleParametersInTable4 = new Dictionary<DBParameterMapping, DALRequestParameter>(Request.Codes.Count);
            // The code lists keep every mapped code in request order, including codes that share a
            // mapping. The multi-channel and statistic readers rebuild their requests from these
            // lists.
            List<ParameterCode> Parameter1 = new List<ParameterCode>();
            List<ParameterCode> Parameter2 = new List<ParameterCode>();
            List<ParameterCode> Parameter3 = new List<ParameterCode>();
            List<ParameterCode> Parameter4 = new List<ParameterCode>();
            // Groups the request objects first by class and then by table group. The groups of
            // each class become one query.
            Dictionary<ParameterClass, Dictionary<string, List<DALRequestParameter>>> classToGroup = new Dictionary<ParameterClass, Dictionary<string, List<DALRequestParameter>>>();

            foreach (ParameterCode code in Request.Codes)
            {
                DBParameterMapping param = Parent.CodeTranslator.GetParameter(code);
                DALRequestParameter tempParam = null;

                if (param == null)
                {
                    // Unknown codes are reported with Error severity and skipped, and the rest of
                    // the request still runs.
                    Errors.Add(string.Format("The code {0} is not supported.", code), Severity.Error);
                    continue;
                }

                switch (param.Class)
                {
                    // Simple and multi-channel codes of the plain family share one dictionary.
                    // Their classes are still kept apart later through classToGroup, which picks
                    // the query type.
                    case ParameterClass.SimpleParameter:
                    case ParameterClass.MultiChannelParameter:

                        if (!SimpleParametersInTable1.ContainsKey(param))
                        {
                            tempParam = new DALRequestParameter(param);
                            SimpleParametersInTable1.Add(param, tempParam);
                        }

                        // A code that maps to an existing parameter is added to that parameter's
                        // request, so several codes can share one column read.
                        tempParam = SimpleParametersInTable1[param];
                        tempParam.AddCodeRequest(code);
                        Parameter1.Add(code);

                        break;

                    case ParameterClass.ClsA_SimpleParameter:
                    case ParameterClass.ClsA_MultiChannelParameter:

                        if (!SimpleParametersInTable2.ContainsKey(param))
                        {
                            tempParam = new DALRequestParameter(param);
                            SimpleParametersInTable2.Add(param, tempParam);
                        }

                        tempParam = SimpleParametersInTable2[param];
                        tempParam.AddCodeRequest(code);
                        Parameter2.Add(code);

                        break;

                    case ParameterClass.ThreeSec_SimpleParameter:
                    case ParameterClass.ThreeSec_MultiChannelParameter:

                        if (!SimpleParametersInTable3.ContainsKey(param))
                        {
                            tempParam = new DALRequestParameter(param);
                            SimpleParametersInTable3.Add(param, tempParam);
                        }

                        tempParam = SimpleParametersInTable3[param];
                        tempParam.AddCodeRequest(code);
                        Parameter3.Add(code);

                        break;

                    case ParameterClass.Statistic:

                        if (!SimpleParametersInTable4.ContainsKey(param))
                        {
                            tempParam = new DALRequestParameter(param);
                            SimpleParametersInTable4.Add(param, tempParam);
                        }

                        tempParam = SimpleParametersInTable4[param];
                        tempParam.AddCodeRequest(code);
                        Parameter4.Add(code);

                        break;

                    default:
                        // Any other class, such as a ten-minute class, stops the whole read with
                        // NotSupportedException.
                        throw new NotSupportedException("Not supported " + param.Index);
                }

                if (!classToGroup.TryGetValue(param.Class, out Dictionary<string, List<DALRequestParameter>> groupToParam))
                {
                    groupToParam = new Dictionary<string, List<DALRequestParameter>>();
                    classToGroup.Add(param.Class, groupToParam);
                }
                if (!classToGroup[param.Class].TryGetValue(param.Group, out List<DALRequestParameter> parameterList))
                {
                    parameterList = new List<DALRequestParameter>();
                    classToGroup[param.Class].Add(param.Group, parameterList);
                }

                // Parameters are grouped by class and then by table group. Each class gets its own
                // query, joined on that class's group tables.
                parameterList.Add(tempParam);
                classToGroup[param.Class][param.Group] = parameterList;
            }

            // If every code was unknown, an empty result is returned without any database access.
            if (SimpleParametersInTable1.Count == 0 && SimpleParametersInTable2.Count == 0 && SimpleParametersInTable3.Count == 0 && SimpleParametersInTable4.Count == 0)
            {
                return Result;
            }

            Dictionary<string, List<DALRequestParameter>> requestedParamsInGroup = null;
            IReadQuery SimpleQuery1 = null;
            IReadQuery MultiChannelQuery1 = null;
            IReadQuery SimpleQuery2 = null;
            IReadQuery MultiChannelQuery2 = null;
            IReadQuery SimpleQuery3 = null;
            IReadQuery MultiChannelQuery3 = null;
            IReadQuery StatisticQuery4 = null;
            Dictionary<DBParameterMapping, DALRequestParameter> tempSummaryParams1 = null;
            Dictionary<DBParameterMapping, DALRequestParameter> tempSummaryParams2 = null;
            Dictionary<DBParameterMapping, DALRequestParameter> tempSummaryParams3 = null;

            // A query is built only when its class was requested. A null query makes the matching
            // read method return at once.
            if (classToGroup.TryGetValue(ParameterClass.SimpleParameter, out requestedParamsInGroup))
            {
                // Simple queries also return the deduplicated mapping-to-request dictionary that
                // GetSimpleSummary needs to map columns back to codes.
                SimpleQuery1 = 
                    GetSummaryQuery(Request.StartTime, Request.EndTime, Request.Resolution, 
                    requestedParamsInGroup, IndexType.General, out tempSummaryParams1);
            }

            if (classToGroup.TryGetValue(ParameterClass.MultiChannelParameter, out requestedParamsInGroup))
            {
                MultiChannelQuery1 = 
                    GetMultiChannelSummaryQuery(Request.StartTime, Request.EndTime, Request.Resolution, 
                    requestedParamsInGroup, IndexType.General);
            }

            if (classToGroup.TryGetValue(ParameterClass.ClsA_SimpleParameter, out requestedParamsInGroup))
            {
                SimpleQuery2 = 
                    GetSummaryQuery(Request.StartTime, Request.EndTime, Request.Resolution, 
                    requestedParamsInGroup, IndexType.General, out tempSummaryParams2);
            }

            if (classToGroup.TryGetValue(ParameterClass.ClsA_MultiChannelParameter, out requestedParamsInGroup))
            {
                MultiChannelQuery2 = 
                    GetMultiChannelSummaryQuery(Request.StartTime, Request.EndTime, Request.Resolution, 
                    requestedParamsInGroup, IndexType.General);
            }

            if (classToGroup.TryGetValue(ParameterClass.ThreeSec_SimpleParameter, out requestedParamsInGroup))
            {
                SimpleQuery3 = 
                    GetSummaryQuery(Request.StartTime, Request.EndTime, Request.Resolution, 
                    requestedParamsInGroup, IndexType.General, out tempSummaryParams3);
            }

            if (classToGroup.TryGetValue(ParameterClass.ThreeSec_MultiChannelParameter, out requestedParamsInGroup))
            {
                MultiChannelQuery3 = 
                    GetMultiChannelSummaryQuery(Request.StartTime, Request.EndTime, Request.Resolution, 
                    requestedParamsInGroup, IndexType.General);
            }

            if (classToGroup.TryGetValue(ParameterClass.Statistic, out requestedParamsInGroup))
            {
                // Statistics are read from the statistic index type, and all other families from
                // the general index.
                StatisticQuery4 = 
                    GetStatisticQuery(Request.StartTime, Request.EndTime, Request.Resolution, 
                    requestedParamsInGroup, IndexType.Statistic);
            }

            // The read order does not matter for the result, but a code returned by two reads
            // would make Result.Add throw.
            GetSimpleSummary(DataAgent, SimpleQuery1, tempSummaryParams1, Request.Resolution, ref Result);
            // GetMultiChannelSummary translates every code in the list again and keeps only
            // multi-channel classes, so the list can contain simple codes as well.
            GetMultiChannelSummary(DataAgent, MultiChannelQuery1, Request.Resolution, Parameter1, ref Result);
            GetSimpleSummary(DataAgent, SimpleQuery2, tempSummaryParams2, Request.Resolution, ref Result);
            GetMultiChannelSummary(DataAgent, MultiChannelQuery2, Request.Resolution, Parameter2, ref Result);
            GetSimpleSummary(DataAgent, SimpleQuery3, tempSummaryParams3, Request.Resolution, ref Result);
            GetMultiChannelSummary(DataAgent, MultiChannelQuery3, Request.Resolution, Parameter3, ref Result);
            GetStatisticSummary(DataAgent, StatisticQuery4, Request.Resolution, Parameter4, ref Result);

            // Result holds the entries the reads produced for mapped codes. Codes reported in
            // Errors are absent from it.
            return Result;
        }

        /// <summary>
        /// Reads ten-minute codes and returns them either as stored or merged into two-hour bins,
        /// depending on Request.Aggregation.
        /// </summary>
        internal virtual Dictionary<ParameterCode, SummaryRecord> GetAggregationSummary(AggregationRequest Request, out DALErrors Errors, DataAgent DataAgent)
        {
            // Same argument and resolution checks as GetSummary, made before Errors is created.
            if (Request == null)
            {
                throw new ArgumentNullException("Request");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            int resolution = (int)Request.Resolution;

            if (resolution < (int)SummaryResolution.Summary1 || resolution > (int)SummaryResolution.Summary4)
            {
                throw new NotSupportedException(string.Format("Resolution {0} is not supported", Request.Resolution.ToString()));
            }

            Errors = new DALErrors();
            Dictionary<ParameterCode, SummaryRecord> Result = new Dictionary<ParameterCode, SummaryRecord>();

            // Only ten-minute mappings are collected. The dictionary's count shows whether
            // anything was mapped.
            Dictionary<DBParameterMapping, DALRequestParameter> simpleParametersInTable2 = new Dictionary<DBParameterMapping, DALRequestParameter>(Request.Codes.Count);
            List<ParameterCode> parameters2 = new List<ParameterCode>();
            Dictionary<ParameterClass, Dictionary<string, List<DALRequestParameter>>> classToGroup = new Dictionary<ParameterClass, Dictionary<string, List<DALRequestParameter>>>();

            foreach (ParameterCode code in Request.Codes)
            {
                DBParameterMapping param = Parent.CodeTranslator.GetParameter(code);
                DALRequestParameter tempParam = null;

                if (param == null)
                {
                    Errors.Add(string.Format("The code {0} is not supported.", code), Severity.Error);
                    continue;
                }

                // Only ten-minute classes can be aggregated. Any other class throws rather than
                // being skipped.
                switch (param.Class)
                {
                    // Ten-minute simple and multi-channel codes both go into the same dictionary
                    // and code list.
                    case ParameterClass.TenMin_SimpleParameter:
                    case ParameterClass.TenMin_MultiChannelParameter:

                        if (!simpleParametersInTable2.ContainsKey(param))
                        {
                            tempParam = new DALRequestParameter(param);
                            simpleParametersInTable2.Add(param, tempParam);
                        }

                        tempParam = simpleParametersInTable2[param];
                        tempParam.AddCodeRequest(code);
                        parameters2.Add(code);

                        break;

                    default:
                        // A mapped code of any other class stops the read, even after earlier
                        // codes were accepted.
                        throw new NotSupportedException("Not supported " + param.Index);
                }

                if (!classToGroup.TryGetValue(param.Class, out Dictionary<string, List<DALRequestParameter>> groupToParam))
                {
                    groupToParam = new Dictionary<string, List<DALRequestParameter>>();
                    classToGroup.Add(param.Class, groupToParam);
                }
                if (!classToGroup[param.Class].TryGetValue(param.Group, out List<DALRequestParameter> parameterList))
                {
                    parameterList = new List<DALRequestParameter>();
                    classToGroup[param.Class].Add(param.Group, parameterList);
                }

                parameterList.Add(tempParam);
                classToGroup[param.Class][param.Group] = parameterList;
            }

            // If every code was unknown, an empty result is returned before any query runs.
            if (simpleParametersInTable2.Count == 0)
            {
                return Result;
            }

            // two hours aggregation
            if (Request.Aggregation == CodesAggregationType.TwoHours)
            {
                // Every requested code is given an empty record up front, so codes with no data
                // still appear in the result with empty time, value and status vectors.
                foreach (ParameterCode code in Request.Codes)
                {
                    if (!Result.ContainsKey(code))
                    {
                        // The pre-created records give every requested code a key in Result. The
                        // binning loop below relies on this when it writes through
                        // Result[temp.Key].
                        SummaryRecord res = new SummaryRecord(SummaryResolution.Summary1, code);
                        res.StartTime = new List<long>();
                        res.EndTime = new List<long>();
                        res.Status = new List<SummaryStatus>();
                        Result.Add(code, res);
                    }
                }

                // The bins are computed once from the request span, and the chunk loop reads
                // ranges of these bins.
                List<long[]> allTimes = GetEvenTwoHours(Request.StartTime.Ticks, Request.EndTime.Ticks);
                // j is the first bin of the current chunk, and count marks the last bin the
                // chunk's query covers.
                int j = 0;
                int count = 0;

                while (j < allTimes.Count)
                {
                    Dictionary<ParameterCode, SummaryRecord> tempResult = new Dictionary<ParameterCode, SummaryRecord>();
                    // The chunk's query starts at the start of bin j.
                    DateTime startT = new DateTime(allTimes[j][0]);
                    DateTime endT;
                
                    // The span is read in chunks of at most MAX_TWO_HOURS_FOR_REQUEST bins. With
                    // 360 bins, each query covers up to 720 hours, which bounds the number of rows
                    // per read.
                    if (j + MAX_TWO_HOURS_FOR_REQUEST < allTimes.Count)
                    {
                        // Example: with 400 bins, the first chunk reads bins 0 to 360 and j
                        // becomes 361. The second chunk reads bins 361 to 399, count becomes 400
                        // and j becomes 401, which ends the loop.
                        endT = new DateTime(allTimes[j + MAX_TWO_HOURS_FOR_REQUEST][1]);
                        count = j + MAX_TWO_HOURS_FOR_REQUEST;
                    }
                    else
                    {
                        // The last chunk ends at the end of the final bin, which may lie past the
                        // requested end time.
                        endT = new DateTime(allTimes[allTimes.Count - 1][1]);
                        count = allTimes.Count;
                    }

                    IReadQuery SimpleQuery2 = null;
                    IReadQuery MultiChannelQuery2 = null;
                    Dictionary<DBParameterMapping, DALRequestParameter> tempSummaryParams = null;

                    {
                        Dictionary<string, List<DALRequestParameter>> requestedParamsInGroup_Table2 = null;

                        if (classToGroup.TryGetValue(ParameterClass.TenMin_SimpleParameter, out requestedParamsInGroup_Table2))
                        {
                            // Chunk reads use the ten-minute index type, so only ten-minute slots
                            // are read.
                            SimpleQuery2 = 
                                GetSummaryQuery(
                                startT, endT, Request.Resolution, requestedParamsInGroup_Table2,
                                IndexType.TenMin, out tempSummaryParams);
                        }

                        if (classToGroup.TryGetValue(ParameterClass.TenMin_MultiChannelParameter, out requestedParamsInGroup_Table2))
                        {
                            MultiChannelQuery2 = 
                                GetMultiChannelSummaryQuery(
                                startT, endT, Request.Resolution, requestedParamsInGroup_Table2,
                                IndexType.TenMin);
                        }
                    }

                    // tempResult is new for each chunk, so the next chunk can read the same code
                    // again without a duplicate-key error.
                    GetSimpleSummary(DataAgent, SimpleQuery2, tempSummaryParams, Request.Resolution, ref tempResult);
                    GetMultiChannelSummary(DataAgent, MultiChannelQuery2, Request.Resolution, parameters2, ref tempResult);

                    // go over the result for this time span and add it to the main result per two hours bin
                    foreach (KeyValuePair<ParameterCode, SummaryRecord> temp in tempResult)
                    {
                        // Values are requested as floats, one per row in StartTime order.
                        List<float> tempList = temp.Value.GetSummaryVector<float>();
                        // For these groups the two-hour value is the arithmetic mean. For all
                        // other groups it is the RMS, which is the square root of the mean of
                        // squares. For example, the values 3 and 4 give 3.5 as a linear mean and
                        // sqrt((9+16)/2), about 3.54, as an RMS.
                        bool param_Is_Linear = temp.Key.Group == CodesGroup.RMS
                        || temp.Key.Group == CodesGroup.RMS
                        || temp.Key.Group == CodesGroup.UnderDeviation
                        || temp.Key.Group == CodesGroup.Negative_Unbalance
                        || temp.Key.Group == CodesGroup.TrueRMS
                        || temp.Key.Group == CodesGroup.TrueRMS;

                        // A code with no rows in this chunk adds nothing and keeps its pre-created
                        // vectors as they are.
                        if (tempList.Count > 0)
                        {
                            // The variable start walks forward to the bin that holds the current
                            // row. The variable st is the bin currently being accumulated. When
                            // they differ, the previous bin is complete and is written out.
                            int start = j;    // start index
                            // Both indexes start at the chunk's first bin for every code, because
                            // the rows of each code are binned on their own.
                            int st = j;       // end index
                            float sum = 0f;   // sum of 2 hour data
                            // total counts only the non-NaN values of the bin currently being
                            // accumulated.
                            int total = 0;

                            for (int i = 0; i < tempList.Count; i++)
                            {
                                // The row times come from the record's time vectors, which run
                                // parallel to tempList.
                                long start_2HourTime = temp.Value.StartTime[i];
                                long end_2HoutTime = temp.Value.EndTime[i];

                                // for the long start time, go forward to the bin that befor or equal to proper bin
                                if (start_2HourTime >= startT.Ticks)
                                {
                                    // A row belongs to a bin when it starts at or after the bin
                                    // start and ends no later than the bin end plus
                                    // ADDTION_TO_TWO_HOURS_END_TIME. The 10-second allowance keeps
                                    // a row that ends slightly late in its own bin. The index only
                                    // moves forward, so rows must arrive in StartTime order, which
                                    // the read query guarantees.
                                    while (start_2HourTime < allTimes[start][0]
                                        || end_2HoutTime > allTimes[start][1] + ADDTION_TO_TWO_HOURS_END_TIME.Ticks)
                                    {
                                        // Example: in bins 14:00 to 16:00 and 16:00 to 18:00, a
                                        // row from 15:50 to 16:00 stays in the first bin. A row
                                        // from 16:00 to 16:10 ends after 16:00:10, so start
                                        // advances to the second bin.
                                        start++;
                                    }

                                    // need to add to the result vector and to the sum
                                    if (st != start)
                                    {
                                        // A bin with no values other than NaN is not emitted, so
                                        // output bins can have gaps.
                                        if (total > 0)
                                        {
                                            // Example for a linear group: the values 220 and 222
                                            // give 221. For an RMS group, the root of the mean of
                                            // squares is taken instead.
                                            sum = sum / (total);    
                                            if (!param_Is_Linear)
                                                sum = (float)Math.Sqrt(sum);

                                            // The output times are the bin edges, not the times of
                                            // the rows that fell into the bin.
                                            Result[temp.Key].AddSummaryValue(sum);
                                            Result[temp.Key].StartTime.Add(allTimes[st][0]);
                                            Result[temp.Key].EndTime.Add(allTimes[st][1]);
                               
                                            // Twelve values is a full two hours of ten-minute
                                            // rows, so only then is the bin marked Ok. Any smaller
                                            // count is marked NotCalculated.
                                            if (total == 12) 
                                                Result[temp.Key].Status.Add(SummaryStatus.Ok);
                                            else 
                                                Result[temp.Key].Status.Add(SummaryStatus.PartialData);

                                            // The accumulators are cleared only after a bin has
                                            // been written, ready for the bin that starts with the
                                            // current row.
                                            sum = 0;
                                            total = 0;
                                        }
                                    }

                                    float val = tempList[i];

                                    // NaN marks a missing reading (a NULL column is read as NaN).
                                    // NaN values are left out of both the sum and the count, so
                                    // they do not pull the mean down.
                                    if (!float.IsNaN(val))
                                    {
                                        // sum of squares for RMS calculation
                                        if (param_Is_Linear)
                                            sum += (val);
                                        else
                                            sum += (val * val);

                                        total++;      // count how many values are not NaN in this 2 hour
                                    }

                                    // st now names the bin that holds this row, so the next row in
                                    // a later bin triggers the flush above.
                                    st = start;
                                }
                            }

                            // Flushes the last bin of the row set, which no later row can close.
                            if (total > 0)
                            {
                                sum = sum / (total);
                                if (!param_Is_Linear)
                                    sum = (float)Math.Sqrt(sum);

                                Result[temp.Key].AddSummaryValue(sum);
                                Result[temp.Key].StartTime.Add(allTimes[st][0]);
                                Result[temp.Key].EndTime.Add(allTimes[st][1]);

                                if (total == 12)
                                    Result[temp.Key].Status.Add(SummaryStatus.Ok);
                                else
                                    Result[temp.Key].Status.Add(SummaryStatus.PartialData);
                            }
                        }
                    }
                    // The next chunk starts one bin after the last bin covered by this one's end
                    // time.
                    j = count + 1;
                }
            }

            else if (Request.Aggregation == CodesAggregationType.TenMinutes)
            {
                // Ten-minute aggregation reads the whole span with one query per class and writes
                // straight into Result without binning.
                IReadQuery SimpleQuery2 = null;
                IReadQuery MultiChannelQuery2 = null;
                Dictionary<DBParameterMapping, DALRequestParameter> tempSummaryParams = null;

                {
                    Dictionary<string, List<DALRequestParameter>> requestedParamsInGroup_Table2 = null;

                    if (classToGroup.TryGetValue(ParameterClass.TenMin_SimpleParameter, out requestedParamsInGroup_Table2))
                    {
                        SimpleQuery2 =
                            GetSummaryQuery(
                            Request.StartTime, Request.EndTime, Request.Resolution, requestedParamsInGroup_Table2,
                            IndexType.TenMin, out tempSummaryParams);
                    }

                    if (classToGroup.TryGetValue(ParameterClass.TenMin_MultiChannelParameter, out requestedParamsInGroup_Table2))
                    {
                        MultiChannelQuery2 =
                            GetMultiChannelSummaryQuery(
                            Request.StartTime, Request.EndTime, Request.Resolution, requestedParamsInGroup_Table2,
                            IndexType.TenMin);
                    }
                }

                // The records here carry the stored ten-minute times and values unchanged.
                GetSimpleSummary(DataAgent, SimpleQuery2, tempSummaryParams, Request.Resolution, ref Result);
                GetMultiChannelSummary(DataAgent, MultiChannelQuery2, Request.Resolution, parameters2, ref Result);
            }
            else
            {
                // Only two-hour and ten-minute aggregation are accepted here.
                throw new NotSupportedException("Not supported aggregation type.");
            }

            return Result;
        }

        private bool FindTwoHours(long StartTwoHours, long EndTwoHours, long StrtTime, long EndTime)
        {
            if (StrtTime >= StartTwoHours && EndTime <= EndTwoHours)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads simple columns into per-parameter vectors that share the row time vectors.
        /// Non-simple parameters are removed from Codes first, so the caller's dictionary is
        /// changed.
        /// </summary>
        private void GetSimpleSummary(
            DataAgent DataAgent, IReadQuery SimpleQuery, Dictionary<DBParameterMapping, DALRequestParameter> Codes, 
            SummaryResolution Resolution, ref Dictionary<ParameterCode, SummaryRecord> Result)
        {
            // A null query means the class was not requested, and Result is left unchanged.
            if (SimpleQuery == null)
            {
                return;
            }

            Dictionary<DBParameterMapping, List<float>> floatValues = new Dictionary<DBParameterMapping, List<float>>(DEFAULT_COL_COUNT);
            Dictionary<DBParameterMapping, List<long>> statusValues = new Dictionary<DBParameterMapping, List<long>>(DEFAULT_COL_COUNT);
            Dictionary<DBParameterMapping, List<double>> doubleValues = new Dictionary<DBParameterMapping, List<double>>(DEFAULT_COL_COUNT);
            List<long> startTimeVector = new List<long>(DEFAULT_ROWS_COUNT);
            List<long> endTimeVector = new List<long>(DEFAULT_ROWS_COUNT);
            // Looping over a copy of the keys lets the loop remove entries from Codes without
            // breaking the enumeration.
            List<DBParameterMapping> parameters = new List<DBParameterMapping>(Codes.Keys);

            for (int i = 0; i < parameters.Count; i++)
            {
                DBParameterMapping param = parameters[i];

                if (param == null)
                {
                    // A null key could not be looked up later, so it stops the read.
                    throw new NullReferenceException("DBParameterInfo");
                }

                if (param.Class != ParameterClass.SimpleParameter
                    && param.Class != ParameterClass.ClsA_SimpleParameter
                    && param.Class != ParameterClass.ThreeSec_SimpleParameter
                    && param.Class != ParameterClass.TenMin_SimpleParameter)
                {
                    // If it's not simple parameter remove it and continue.
                    Codes.Remove(parameters[i]);
                    continue;
                }

                // Two requests for the same column and data type throw instead of returning the
                // value twice.
                if (param.FieldDataType == DBDataType.Real)
                {
                    // Dictionary keys use DBParameterMapping.Equals, so two mappings with the same
                    // field, group and attribute count as the same column.
                    if (floatValues.ContainsKey(param))
                    {
                        throw new AmbiguousMatchException("Requested 2 exact same codes: " + param.Code);
                    }

                    floatValues.Add(param, new List<float>());
                }
                else if (param.FieldDataType == DBDataType.Double)
                {
                    if (doubleValues.ContainsKey(param))
                    {
                        throw new AmbiguousMatchException("Requested 2 exact same codes: " + param.Code);
                    }

                    doubleValues.Add(param, new List<double>());
                }
                else if (param.FieldDataType == DBDataType.Long)
                {
                    if (statusValues.ContainsKey(param))
                    {
                        throw new AmbiguousMatchException("Requested 2 exact same codes: " + param.Code);
                    }

                    statusValues.Add(param, new List<long>());
                }
            }

            // Labels and ReaderOrdinal are keyed by the mapping's Code, so two mappings with equal
            // Codes make Add throw.
            Dictionary<ParameterCode, string> Labels = new Dictionary<ParameterCode, string>(floatValues.Count);
            Dictionary<ParameterCode, int> ReaderOrdinal = new Dictionary<ParameterCode, int>(floatValues.Count);
            int labelStart = 0;
            int floatCounter = 0;
            int doubleLabelStart = 0;
            int doubleCounter = 0;
            int status_InDB_Start = 0;
            int status_InDB_counter = 0;
            // ordinal is the position of each mapping in the Codes.Keys enumeration order.
            int ordinal = 0;

            {
                foreach (DBParameterMapping param in Codes.Keys)
                {
                    string Label = param.FieldName;
                    Labels.Add(param.Code, Label);
                    ReaderOrdinal.Add(param.Code, ordinal++);

                    // Counts columns by data type. The query lists REAL and BINARY columns first,
                    // then DOUBLE, then BIGINT, so reader ordinals follow that order.
                    if (param.ParameterDataType == DBDataType.Real)
                    {
                        // Each Real column moves the double and BIGINT start ordinals one place
                        // further. Example: two Real, one Double and one Long column put the
                        // floats at 0 and 1, the double at 2 and the long at 3.
                        floatCounter++;
                        doubleLabelStart++;
                        status_InDB_Start++;
                    }
                    else if (param.ParameterDataType == DBDataType.Double)
                    {
                        status_InDB_Start++;
                        doubleCounter++;
                    }
                    else if (param.ParameterDataType == DBDataType.Long)
                    {
                        status_InDB_counter++;
                    }
                    else
                    {
                        // A ParameterDataType other than Real, Double or Long stops the read
                        // before the query runs.
                        throw new NotSupportedException();
                    }
                }
            }

            // One buffer per column of each type, filled row by row in reader order.
            List<List<float>> bufferList = new List<List<float>>(floatCounter);
            List<List<double>> bufferListdouble = new List<List<double>>(doubleCounter);
            List<List<long>> bufferListLong = new List<List<long>>(status_InDB_counter);

            for (int i = 0; i < floatCounter; i++)
            {
                bufferList.Add(new List<float>(DEFAULT_ROWS_COUNT));
            }

            for (int i = 0; i < doubleCounter; i++)
            {
                bufferListdouble.Add(new List<double>(DEFAULT_ROWS_COUNT));
            }

            for (int i = 0; i < status_InDB_counter; i++)
            {
                bufferListLong.Add(new List<long>(DEFAULT_ROWS_COUNT));
            }

            // Opened after the buffers are ready, and closed in the finally once the reader is
            // done.
            DataAgent.OpenConnection();

            Stopwatch timer = new Stopwatch();
            timer.Start();

            try
            {
                using (DbDataReader Reader = DataAgent.ExecuteReader(SimpleQuery))
                {
                    // The time columns are found by name. The value columns are read by position
                    // and rely on the column order that GetSummaryQuery builds.
                    int startOrder = Reader.GetOrdinal("StartTime");
                    int endOrder = Reader.GetOrdinal("EndTime");

                    while (Reader.Read())
                    {
                        // Both time columns must be BIGINT, because the unboxing cast to long
                        // throws otherwise.
                        startTimeVector.Add((long)Reader[startOrder]);
                        endTimeVector.Add((long)Reader[endOrder]);

                        // labelStart stays 0, so the float columns are ordinals 0 to floatCounter
                        // - 1.
                        for (int i = labelStart; i < floatCounter; i++)
                        {
                            // A NULL REAL column is read as NaN, so a missing value stays distinct
                            // from zero.
                            if (Reader.IsDBNull(i))
                            {
                                bufferList[i].Add(float.NaN);
                                continue;
                            }

                            // A column read back as byte is widened to float.
                            if (Reader[i] is byte)
                            {
                                byte bufferFloat = (byte)Reader[i];
                                bufferList[i].Add((float)bufferFloat);
                                continue;
                            }

                            // Any non-NULL, non-byte value must be a boxed float, or the unboxing
                            // cast throws InvalidCastException.
                            bufferList[i].Add((float)Reader[i]);
                        }

                        for (int i = doubleLabelStart; i < doubleLabelStart + doubleCounter; i++)
                        {
                            // NULL DOUBLE and BIGINT columns are read as 0, so a missing value
                            // cannot be told apart from zero.
                            if (Reader.IsDBNull(i))
                            {
                                bufferListdouble[i - doubleLabelStart].Add(0);
                                continue;
                            }

                            // A non-NULL double column must hold a boxed double for this unboxing
                            // cast.
                            bufferListdouble[i - doubleLabelStart].Add((double)Reader[i]);
                        }

                        for (int i = status_InDB_Start; i < status_InDB_Start + status_InDB_counter; i++)
                        {
                            if (Reader.IsDBNull(i))
                            {
                                bufferListLong[i - status_InDB_Start].Add(0);
                                continue;
                            }

                            // A non-NULL BIGINT column must hold a boxed long for this unboxing
                            // cast.
                            bufferListLong[i - status_InDB_Start].Add((long)Reader[i]);
                        }
                    }
                }
            }
            finally
            {
                DataAgent.CloseConnection();
                timer.Stop();
            }

            {
                foreach (DBParameterMapping param in Codes.Keys)
                {
                    // ReaderOrdinal gives the column position of the code, and that position
                    // selects the buffer by type range.
                    int startPoint = ReaderOrdinal[param.Code];

                    // Positions below floatCounter belong to float columns.
                    if (startPoint >= labelStart && startPoint < labelStart + bufferList.Count)
                    {
                        floatValues[param] = bufferList[startPoint - labelStart];
                    }

                    else if (startPoint >= doubleLabelStart && startPoint < doubleLabelStart + bufferListdouble.Count)
                    {
                        doubleValues[param] = bufferListdouble[startPoint - doubleLabelStart - labelStart];
                    }

                    else if (startPoint >= status_InDB_Start && startPoint < status_InDB_Start + bufferListLong.Count)
                    {
                        statusValues[param] = bufferListLong[startPoint - status_InDB_Start - labelStart];
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
            }

            foreach (DBParameterMapping param in floatValues.Keys)
            {
                // Each record is built from the shared start and end vectors and the column's own
                // value list, so all records of one read have the same slots.
                SummaryRecord rec = new SummaryRecord(Resolution, param.Code, startTimeVector, endTimeVector);
                rec.SetSummaryValues(floatValues[param]);
                // A code already in Result, for example from an earlier read into the same
                // dictionary, makes Add throw.
                Result.Add(param.Code, rec);
            }

            foreach (DBParameterMapping param in doubleValues.Keys)
            {
                SummaryRecord rec = new SummaryRecord(Resolution, param.Code, startTimeVector, endTimeVector);
                rec.SetSummaryValues(doubleValues[param]);
                Result.Add(param.Code, rec);
            }

            foreach (DBParameterMapping param in statusValues.Keys)
            {
                var param_Code = param.Code;

                // Digital input, output and relay columns pack one two-bit state per channel. Each
                // requested channel is split out into its own record.
                if (param_Code is IOCode)
                {
                    // Only digital input, output and relay columns are split per channel. Other IO
                    // columns fall through to a single long record.
                    if (((IOCode)(object)param_Code).IOType == CodeIOType.DigitalInput
                        || ((IOCode)(object)param_Code).IOType == CodeIOType.DigitalOutput
                        || ((IOCode)(object)param_Code).IOType == CodeIOType.Relay)
                    {
                        // RequestedCodes holds every code added with AddCodeRequest for this
                        // mapping, one per requested channel.
                        foreach (ParameterCode paramIO in Codes[param].RequestedCodes)
                        {
                            int channel = ((IOCode)(object)paramIO).Channel;
                            // Each packed 64-bit sample becomes one value from 0 to 3 for the
                            // channel. A NULL column was stored as 0, which decodes to 0 on every
                            // channel.
                            List<float> bufferListFloat = GetMultiChannelLongValue(statusValues[param], channel);

                            SummaryRecord rec = new SummaryRecord(Resolution, paramIO, startTimeVector, endTimeVector);

                            rec.SetSummaryValues(bufferListFloat);
                            Result.Add(paramIO, rec);
                        }

                        continue;
                    }
                }

                // All other long columns are returned as one record of raw long values.
                SummaryRecord rec2 = new SummaryRecord(Resolution, param_Code, startTimeVector, endTimeVector);
                rec2.SetSummaryValues(statusValues[param]);
                Result.Add(param.Code, rec2);
            }
        }

        /// <summary>
        /// Reads multi-channel rows and builds one record per requested code and channel. Rows must
        /// be in StartTime order. A new ID starts a new time slot.
        /// </summary>
        private void GetMultiChannelSummary(DataAgent DataAgent, 
            IReadQuery MultiChannelQuery, SummaryResolution Resolution, 
            ICollection<ParameterCode> Codes, ref Dictionary<ParameterCode, SummaryRecord> Result)
        {
            // A null query means no multi-channel code of this family was requested, and Result is
            // left unchanged.
            if (MultiChannelQuery == null)
            {
                return;
            }

            // The requests are rebuilt from Codes here rather than reused from the caller, so
            // AddParameter and AddAttribute receive every multi-channel code in the list.
            Dictionary<DBParameterMapping, DALRequestParameter> MultiChannelRequest = new Dictionary<DBParameterMapping, DALRequestParameter>();
            foreach (ParameterCode code in Codes)
            {
                DBParameterMapping param = Parent.CodeTranslator.GetParameter(code);
                // Simple codes in the list are ignored, and only the four multi-channel classes
                // are collected.
                if (param.Class == ParameterClass.MultiChannelParameter
                    || param.Class == ParameterClass.ClsA_MultiChannelParameter
                    || param.Class == ParameterClass.ThreeSec_MultiChannelParameter
                    || param.Class == ParameterClass.TenMin_MultiChannelParameter)
                {
                    if (!MultiChannelRequest.ContainsKey(param))
                    {
                        MultiChannelRequest.Add(param, new DALRequestParameter(param));
                    }

                    MultiChannelRequest[param].AddParameter(code);
                    // Attributes are collected per mapping, so the reader below knows which of
                    // MIN, MAX and AVG to submit.
                    MultiChannelRequest[param].AddAttribute(code.ParameterAttribute);
                }
            }

            List<long> startTimes = new List<long>();
            List<long> endTimes = new List<long>();
            int counter = 0;
            // lastID starts at -1, so the first row always opens slot 1.
            int lastID = -1;

            DataAgent.OpenConnection();

            Stopwatch Timer = new Stopwatch();
            Timer.Start();

            try
            {
                using (DbDataReader Reader = DataAgent.ExecuteReader(MultiChannelQuery))
                {
                    // All columns are looked up by name, so their order in the UNION query does
                    // not matter.
                    int startTimeOrder = Reader.GetOrdinal("StartTime");
                    int endTimeOrder = Reader.GetOrdinal("EndTime");
                    int IDorder = Reader.GetOrdinal("ID");
                    int paramNameOrder = Reader.GetOrdinal("ParamName");
                    int channelMinOrder = Reader.GetOrdinal("bdMin");
                    int channelMaxOrder = Reader.GetOrdinal("bdMax");
                    int channelAvgOrder = Reader.GetOrdinal("bdAvg");

                    while (Reader.Read())
                    {
                        // Example: rows with IDs 7, 7 and 9 give two slots. Both rows of ID 7 use
                        // counter 1, and the row of ID 9 uses counter 2.
                        int newID = (int)Reader[IDorder];
                        // Several rows share one index ID (one per parameter), so times are added
                        // only when the ID changes.
                        if (lastID != newID)
                        {
                            startTimes.Add((long)Reader[startTimeOrder]);
                            endTimes.Add((long)Reader[endTimeOrder]);
                            counter++;
                            lastID = newID;
                        }

                        string paramName = (string)Reader[paramNameOrder];

                        foreach (KeyValuePair<DBParameterMapping, DALRequestParameter> entry in MultiChannelRequest)
                        {
                            // Rows are matched to requests by field name. The first matching
                            // request takes the row, and the loop then breaks.
                            if (entry.Key.FieldName.Equals(paramName))
                            {
                                if (entry.Value.RequestedAttribute.Contains(CodesAttribute.Min))
                                {
                                    // The raw column value, which may be DBNull, is passed on, and
                                    // DALRequestParameter does the decoding.
                                    var min = Reader[channelMinOrder];
                                    // The counter is 1-based. It is the slot number of the current
                                    // ID, passed along with each raw blob.
                                    entry.Value.SubmitRawData(CodesAttribute.Min, min, counter);
                                }
                                
                                if (entry.Value.RequestedAttribute.Contains(CodesAttribute.Max))
                                {
                                    var max = Reader[channelMaxOrder];
                                    entry.Value.SubmitRawData(CodesAttribute.Max, max, counter);
                                }
                                
                                if (!entry.Value.RequestedAttribute.Contains(CodesAttribute.Avg))
                                {
                                    // Without Avg, the loop still stops after the first match.
                                    break;
                                }

                                var avg = Reader[channelAvgOrder];
                                entry.Value.SubmitRawData(CodesAttribute.Avg, avg, counter);
                                break;
                            }
                        }
                    }
                }
            }
            finally
            {
                DataAgent.CloseConnection();
                Timer.Stop();
            }

            foreach (KeyValuePair<DBParameterMapping, DALRequestParameter> multichannel in MultiChannelRequest)
            {
                foreach (ParameterCode ParamCode in multichannel.Value.RequestedCodes)
                {
                    // channel selects which element of the decoded array each code receives.
                    int channel;

                    // The channel is the harmonic number for harmonic codes, and the channel
                    // number for I/O and user-value codes. Any other code type throws.
                    if (ParamCode is SingleHarmonicCode)
                    {
                        channel = ((SingleHarmonicCode)(object)ParamCode).SingleHarmonicNumber;
                    }
                    else if (ParamCode is IOCode)
                    {
                        channel = ((IOCode)(object)ParamCode).Channel;
                    }
                    else if (ParamCode is UserValueCode)
                    {
                        channel = ((UserValueCode)(object)ParamCode).Channel;
                    }
                    else
                    {
                        throw new Exception("Param Must be multi channel code " + ParamCode);
                    }

                    // add simple float data
                    if (multichannel.Value.ParameterDataType == DBDataType.Float)
                    {
                        // Each value is unboxed to float. A null element throws
                        // NullReferenceException, and an element of another type throws
                        // InvalidCastException.
                        SummaryRecord multiChannelDataResult = new SummaryRecord(Resolution, ParamCode, startTimes, endTimes);
                        List<object> rawData = multichannel.Value.GetMultiChannelSimpleData(ParamCode, channel);
                        List<float> newList = rawData.ConvertAll<float>(delegate(object p) { return (float)p; });
                        multiChannelDataResult.SetSummaryValues(newList);
                        // Result.Add throws if the code is already present, so the same code must
                        // not be read by two queries into one dictionary.
                        Result.Add(ParamCode, multiChannelDataResult);
                    }
                    // add simple double data
                    else if (multichannel.Value.ParameterDataType == DBDataType.Double)
                    {
                        SummaryRecord multiChannelDataResult = new SummaryRecord(Resolution, ParamCode, startTimes, endTimes);
                        List<object> rawData = multichannel.Value.GetMultiChannelSimpleData(ParamCode, channel);
                        List<double> newList = rawData.ConvertAll<double>(delegate(object p) { return (double)p; });
                        multiChannelDataResult.SetSummaryValues(newList);
                        Result.Add(ParamCode, multiChannelDataResult);
                    }
                    else
                    {
                        // Only the Float and Double element types are returned from multi-channel
                        // reads.
                        throw new ArgumentException("Not legal type " + multichannel.Value.ParameterDataType);
                    }
                }
            }
        }

        /// <summary>
        /// Reads statistic values in the same way as multi-channel values, with one value per
        /// parameter and no attributes.
        /// </summary>
        private void GetStatisticSummary(DataAgent DataAgent, 
            IReadQuery StatisticQuery, SummaryResolution Resolution, 
            ICollection<ParameterCode> Codes, ref Dictionary<ParameterCode, SummaryRecord> Result)
        {
            if (StatisticQuery == null)
            {
                return;
            }

            // Rebuilt from Codes, keeping only statistic-class codes.
            Dictionary<DBParameterMapping, DALRequestParameter> StatisticsRequest = new Dictionary<DBParameterMapping, DALRequestParameter>();
            foreach (ParameterCode code in Codes)
            {
                DBParameterMapping param = Parent.CodeTranslator.GetParameter(code);
                if (param.Class == ParameterClass.Statistic)
                {
                    if (!StatisticsRequest.ContainsKey(param))
                    {
                        StatisticsRequest.Add(param, new DALRequestParameter(param));
                    }

                    StatisticsRequest[param].AddParameter(code);
                    StatisticsRequest[param].AddAttribute(code.ParameterAttribute);
                }
            }

            List<long> startTimes = new List<long>();
            List<long> endTimes = new List<long>();
            int counter = 0;
            int lastID = -1;
  
            DataAgent.OpenConnection();

            Stopwatch Timer = new Stopwatch();
            Timer.Start();

            try
            {
                using (DbDataReader Reader = DataAgent.ExecuteReader(StatisticQuery))
                {
                    int startTimeOrder = Reader.GetOrdinal("StartTime");
                    int endTimeOrder = Reader.GetOrdinal("EndTime");
                    int IDorder = Reader.GetOrdinal("ID");
                    // The name column here is SummaryColumn, which matches the select list of the
                    // statistic query.
                    int paramNameOrder = Reader.GetOrdinal("SummaryColumn");
                    int valueOrder = Reader.GetOrdinal("bdValue");

                    while (Reader.Read())
                    {
                        // The slots are counted by change of ID, in the same way as in
                        // GetMultiChannelSummary.
                        int newID = (int)Reader[IDorder];
                        if (lastID != newID)
                        {
                            startTimes.Add((long)Reader[startTimeOrder]);
                            endTimes.Add((long)Reader[endTimeOrder]);
                            counter++;
                            lastID = newID;
                        }

                        string paramName = (string)Reader[paramNameOrder];

                        foreach (KeyValuePair<DBParameterMapping, DALRequestParameter> entry in StatisticsRequest)
                        {
                            // There is no break, so every request with a matching field name
                            // receives the value.
                            if (entry.Key.FieldName.Equals(paramName))
                            {
                                // every param is saved in the request without specific attribute
                                var val = Reader[valueOrder];
                                // Statistic values are submitted under CodesAttribute.Base,
                                // whatever attribute the code asked for.
                                entry.Value.SubmitRawData(CodesAttribute.Base, val, counter);
                            }
                        }
                    }
                }
            }
            finally
            {
                DataAgent.CloseConnection();
                Timer.Stop();
            }

            foreach (KeyValuePair<DBParameterMapping, DALRequestParameter> statistic in StatisticsRequest)
            {
                // create result for every parameter
                foreach (ParameterCode ParamCode in statistic.Value.RequestedCodes)
                {
                    SummaryRecord statisticDataResult = new SummaryRecord(Resolution, ParamCode, startTimes, endTimes);
                    // Every code of one mapping receives the same value list from
                    // GetStatisticValue.
                    List<object> rawData = statistic.Value.GetStatisticValue();

                    if (rawData != null)
                    {
                        statisticDataResult.SetSummaryValueOfTypeObject(rawData);
                        Result.Add(ParamCode, statisticDataResult);
                    }
                    else
                    {
                        // A parameter with no data is added with a null record, so callers must
                        // check for null.
                        Result.Add(ParamCode, null);
                    }
                }
            }
        }

        /// <summary>
        /// Unpacks one channel's two-bit state from each packed 64-bit status sample. The output
        /// list has one float per input sample, in the same order, so it lines up with the row time
        /// vectors.
        /// </summary>
        private List<float> GetMultiChannelLongValue(List<long> Values, int Channel)
        {
            List<float> StatusList = new List<float>();

            foreach (long sampleValue in Values)
            {
                // The value is reinterpreted as unsigned, so a negative stored value keeps its bit
                // pattern and is not rejected.
                ulong value = (ulong)sampleValue;

                // Shifting left by Channel*2 and then right by 62 leaves only two bits, so each
                // channel holds a value from 0 to 3. Channel 0 reads bits 63-62, channel 1 reads
                // bits 61-60, and so on. The value is cast to ulong first so that the right shift
                // fills with zeros rather than copying the sign bit. For example, a sample whose
                // top two bits are 10 gives 2 for channel 0.
                value = value << (Channel*2);
                // Example for channel 1: a sample whose bits 61-60 are 11 moves them to the top
                // with the left shift and gives 3.
                value = value >> 62;

                StatusList.Add((float)value);
            }

            return StatusList;
        }

        /// <summary>
        /// Builds a SELECT of the requested columns, joined to the index table by ID. Because the
        /// joins are LEFT OUTER, index rows with no data still return, with NULL columns.
        /// </summary>
        private static IReadQuery GetSummaryQuery(
            DateTime StartTime, DateTime EndTime, SummaryResolution Resolution, 
            Dictionary<string, List<DALRequestParameter>> CodesInTables, 
            IndexType Index, out Dictionary<DBParameterMapping, DALRequestParameter> RequestedParameters)
        {
            StringBuilder rFloatCodes = new StringBuilder();
            StringBuilder rDoubleCodes = new StringBuilder();
            StringBuilder rBigIntCodes = new StringBuilder();

            // RequestedParameters keeps the first request object for each distinct mapping.
            // GetSimpleSummary uses it to map reader columns back to codes.
            RequestedParameters = new Dictionary<DBParameterMapping, DALRequestParameter>();
            foreach (List<DALRequestParameter> paramList in CodesInTables.Values)
            {
                foreach (DALRequestParameter param in paramList)
                {
                    if (!RequestedParameters.ContainsKey(param.DBParam))
                    {
                        RequestedParameters.Add(param.DBParam, param);
                    }

                    string fieldName = param.FieldName;
                    // Every selected column is qualified with its table name, so equal column
                    // names in two groups stay distinct.
                    string tableName = "Sig_Summary" + (int)Resolution + "_" + param.Group;

                    if (param.FieldDataType == DBDataType.Real)
                    {
                        rFloatCodes.Append(",");
                        rFloatCodes.Append(tableName);
                        rFloatCodes.Append(".");
                        rFloatCodes.Append(fieldName);
                    }
                    else if (param.FieldDataType == DBDataType.Double)
                    {
                        rDoubleCodes.Append(",");
                        rDoubleCodes.Append(tableName);
                        rDoubleCodes.Append(".");
                        rDoubleCodes.Append(fieldName);
                    }
                    else if (param.FieldDataType == DBDataType.Long)
                    {
                        rBigIntCodes.Append(",");
                        rBigIntCodes.Append(tableName);
                        rBigIntCodes.Append(".");
                        rBigIntCodes.Append(fieldName);
                    }
                    else if (param.FieldDataType == DBDataType.ByteArray)
                    {
                        // Byte-array columns go into the same list as Real columns, so they are
                        // read among the float ordinals.
                        rFloatCodes.Append(",");
                        rFloatCodes.Append(tableName);
                        rFloatCodes.Append(".");
                        rFloatCodes.Append(fieldName);
                    }
                    else
                    {
                        throw new NotSupportedException();	
                    }
                }
            }

            StringBuilder froms = new StringBuilder();
            // The index table is Sig_Summary{resolution}_Index{index type}. For example,
            // resolution 1 and type 2 give Sig_Summary1_Index2.
            string tableNameIndex = string.Format("Sig_Summary{0}" + "_Index{1}", (int)Resolution, (int)Index);

            // Example with resolution 1 and groups A and B: Sig_Summary1_Index{n} AS IndexTable
            // LEFT OUTER JOIN Sig_Summary1_A ON IndexTable.ID = Sig_Summary1_A.ID LEFT OUTER JOIN
            // Sig_Summary1_B ON IndexTable.ID = Sig_Summary1_B.ID, where n is the numeric index
            // type.
            froms.Append(tableNameIndex);
            froms.Append(" AS IndexTable");

            foreach (string name in CodesInTables.Keys)
            {
                string table = "Sig_Summary" + (int)Resolution + "_" + name;
                froms.AppendFormat(" LEFT OUTER JOIN {0} ON IndexTable.ID = {0}.ID", table);
            }

            StringBuilder codes = new StringBuilder();
            // Float and byte-array columns come first, then Double, then BIGINT. The ordinal
            // counting in GetSimpleSummary depends on this order.
            codes.Append(rFloatCodes);
            codes.Append(rDoubleCodes);
            codes.Append(rBigIntCodes);

            // Removes the leading comma. This needs at least one column, or the SELECT list is
            // empty.
            codes.Remove(0, 1);

            // Example: for a span from 10:00 to 12:00, a slot from 09:50 to 10:00 is left out
            // because the end comparison is strict, while a slot from 11:50 to 12:10 is included.
            string condition = string.Empty;
            // Rows are selected when they overlap the span, not only when they are contained in
            // it. A row that started before StartTime but ends after it is included.
            condition = "IndexTable.StartTime < @EndTime AND IndexTable.EndTime > @StartTime";
            // Only rows with status Ok, NotCalculated or Empty are returned. Rows with any other
            // status are hidden from readers.
            condition += string.Format(" AND (IndexTable.[status] = {0} OR IndexTable.[status] = {1} OR IndexTable.[status] = {2})", (int)SummaryStatus.Ok,
                                                                                                     (int)SummaryStatus.PartialData,
                                                                                                      (int)SummaryStatus.NoSync);

            // Ordering by StartTime is required by the binning in GetAggregationSummary and by the
            // slot counting in the multi-channel readers.
            string query = string.Format("SELECT {0}, IndexTable.StartTime, IndexTable.EndTime FROM {1} WHERE {2} ORDER BY IndexTable.StartTime", codes.ToString(), froms, condition);

            // Only the times are bound as parameters. Table and column names are built into the
            // text from the mappings.
            SelectQuery Query = new SelectQuery(query);
            Query.AddParameter("StartTime", StartTime.Ticks);
            Query.AddParameter("EndTime", EndTime.Ticks);

            return Query;
        }

        /// <summary>
        /// Builds one sub-select per group, combined with UNION and ordered by StartTime. Group
        /// names and field names are passed as numbered parameters, for example Group0 and
        /// Field0_1.
        /// </summary>
        private static IReadQuery GetMultiChannelSummaryQuery(
            DateTime StartTime, DateTime EndTime, SummaryResolution Resolution, 
            Dictionary<string, List<DALRequestParameter>> CodesInTables, IndexType Index)
        {
            string query = string.Empty;
            int groupIndex = 0;
            Dictionary<string, string> textParameters = new Dictionary<string, string>();

            // Each table group adds one SELECT over its own tables. The sub-selects are combined
            // with UNION, which also removes duplicate rows.
            foreach (var group in CodesInTables)
            {
                if (query.Length > 0)
                {
                    query += " UNION ";
                }

                string tableName = string.Format("Sig_Summary{0}_{1}", (int)Resolution, group.Key);
                string groupName = group.Key;
                string indexName = string.Format("Sig_Summary{0}_Index{1}", (int)Resolution, (int)Index);
                StringBuilder Params = new StringBuilder();

                Params.Append("ParamName, bdMin, bdMax, bdAvg");
                StringBuilder From2 = new StringBuilder();

                StringBuilder From1 = new StringBuilder();
                // The inner part selects the group's supported parameter columns, joins them to
                // the index rows in the span, and then joins Dat_Params to get each column's
                // ParamID.
                From1.Append("SELECT ID , Dat_Params.ParamName, Dat_Params.ParamID , StartTime , EndTime ");
                From1.Append("FROM (( ");
                From1.Append("SELECT SummaryColumn ");
                From1.Append("FROM Sig_SupportedParameters ");
                string groupParameter = "Group" + groupIndex;
                textParameters.Add(groupParameter, groupName);
                // The group name is bound as @Group{n}, where n counts the groups in dictionary
                // order.
                var groupCon = string.Format("[GROUP] = @{0} ) ", groupParameter);
                From1.Append("WHERE ");
                From1.Append(groupCon);
                From1.Append(" Parameters JOIN ");
                From1.Append(indexName);

                List<DALRequestParameter> requestedParams = group.Value;
                string tempParamList = string.Empty;
                int fieldIndex = 0;
                foreach (DALRequestParameter param in requestedParams)
                {
                    // Example: two fields in the first group become @Field0_0,@Field0_1.
                    string fieldParameter = string.Format("Field{0}_{1}", groupIndex, fieldIndex++);
                    textParameters.Add(fieldParameter, param.FieldName);
                    tempParamList = tempParamList + "@" + fieldParameter + ",";
                }
                // GetSummary creates each group list only when it adds a request to it, so the IN
                // list always has at least one entry.
                tempParamList = tempParamList.TrimEnd(',');

                string inCon = string.Empty;
                // Index rows are selected by the same overlap test and status filter as in
                // GetSummaryQuery.
                inCon = "(StartTime < @EndTime) AND (EndTime > @StartTime)";
                inCon += string.Format(" AND (status = {0} OR status = {1} OR status = {2}) ", (int)SummaryStatus.Ok,
                                                                                                    (int)SummaryStatus.PartialData,
                                                                                                    (int)SummaryStatus.NoSync);
                inCon += string.Format("AND (SummaryColumn in ({0})) ", tempParamList);
                From1.Append(" ON ");
                From1.Append(inCon);

                string JoinOfParams = " JOIN Dat_Params ON Dat_Params.ParamName = SummaryColumn";
                From1.Append(JoinOfParams);

                From2.Append(From1);
                From2.AppendFormat(" )) AS ParametersAndIDs ", groupName);
                From2.Append("LEFT OUTER JOIN ");
                From2.Append(tableName);
                string innerJoin = string.Empty;
                // The data table is joined on both ParamID and ID. Because the join is LEFT OUTER,
                // an index row and parameter pair without data still returns, with NULL blobs.
                innerJoin = " (ParametersAndIDs.ParamID = ";
                innerJoin += tableName;
                innerJoin += ".ParamID) ";

                // fields of table from summary
                innerJoin += "AND (";
                innerJoin += tableName;
                innerJoin += ".ID = ";

                // fields of table from index
                innerJoin += "ParametersAndIDs.ID) ";

                string returnString = string.Format("SELECT {0}, StartTime, EndTime, ParametersAndIDs.ID AS ID FROM ({1} On {2} ",
                                     Params, From2, innerJoin);
                query = query + returnString;
                groupIndex++;
            }

            // ORDER BY applies to the whole UNION, so the rows of all groups are interleaved by
            // StartTime. The slot counting in GetMultiChannelSummary relies on this.
            query += "  ORDER BY StartTime";

            SelectQuery Query = new SelectQuery(query);
            Query.AddParameter("StartTime", StartTime.Ticks);
            Query.AddParameter("EndTime", EndTime.Ticks);

            foreach (KeyValuePair<string, string> textParameter in textParameters)
            {
                // Group and field names are bound as string parameters.
                Query.AddParameter(textParameter.Key, textParameter.Value);
            }

            return Query;
        }

        /// <summary>
        /// Builds the statistic read in the same way as the multi-channel query. It selects
        /// SummaryColumn and bdValue and uses the full-containment time test instead of the overlap
        /// test.
        /// </summary>
        private static IReadQuery GetStatisticQuery(
            DateTime StartTime, DateTime EndTime, SummaryResolution Resolution,
            Dictionary<string, List<DALRequestParameter>> CodesInTables, IndexType Index)
        {
            string statisticQuery_FinalResult = string.Empty;
            int groupIndex = 0;
            Dictionary<string, string> textParameters = new Dictionary<string, string>();

            foreach (var group in CodesInTables)
            {
                if (statisticQuery_FinalResult.Length > 0)
                {
                    statisticQuery_FinalResult += " UNION ";
                }

                string tableName = string.Format("Sig_Summary{0}_{1}", (int)Resolution, group.Key);
                string groupName = group.Key;
                string indexName = string.Format("Sig_Summary{0}_Index{1}", (int)Resolution, (int)Index);
                StringBuilder Params = new StringBuilder();

                Params.Append("SummaryColumn, bdValue");
                StringBuilder From2 = new StringBuilder();

                StringBuilder From1 = new StringBuilder();
                // The inner select carries SummaryColumn instead of ParamName and ParamID, and it
                // has no Dat_Params join.
                From1.Append("SELECT ID , SummaryColumn , StartTime , EndTime ");
                From1.Append("FROM (( ");
                From1.Append("SELECT SummaryColumn ");
                From1.Append("FROM Sig_SupportedParameters ");
                string groupParameter = "Group" + groupIndex;
                textParameters.Add(groupParameter, groupName);
                var groupCon = string.Format("[GROUP] = @{0} ) ", groupParameter);
                From1.Append("WHERE ");
                From1.Append(groupCon);
                From1.Append(" Parameters JOIN ");
                From1.Append(indexName);

                List<DALRequestParameter> requestedParams = group.Value;
                string tempParamList = string.Empty;
                int fieldIndex = 0;
                foreach (DALRequestParameter param in requestedParams)
                {
                    string fieldParameter = string.Format("Field{0}_{1}", groupIndex, fieldIndex++);
                    textParameters.Add(fieldParameter, param.FieldName);
                    tempParamList = tempParamList + "@" + fieldParameter + ",";
                }
                tempParamList = tempParamList.TrimEnd(',');

                string inCon = string.Empty;
                // Statistic rows must lie fully inside the span, unlike the overlap test used for
                // other reads.
                inCon = "(StartTime >= @StartTime) AND (EndTime <= @EndTime)";
                inCon += string.Format(" AND (status = {0} OR status = {1} OR status = {2}) ", (int)SummaryStatus.Ok,
                                                                                                    (int)SummaryStatus.PartialData,
                                                                                                    (int)SummaryStatus.NoSync);
                inCon += string.Format("AND (SummaryColumn in ({0})) ", tempParamList);
                From1.Append(" ON ");
                From1.Append(inCon);

                From2.Append(From1);
                From2.AppendFormat(" )) AS ParametersAndIDs ", groupName);
                From2.Append("LEFT OUTER JOIN ");
                From2.Append(tableName);
                string innerJoin = string.Empty;
                innerJoin = " (ParametersAndIDs.SummaryColumn = ";
                innerJoin += tableName;
                innerJoin += ".ParamID) ";

                // fields of table from summary
                innerJoin += "AND (";
                innerJoin += tableName;
                innerJoin += ".ID = ";

                // fields of table from index
                innerJoin += "ParametersAndIDs.ID) ";

                string returnString = string.Format("SELECT {0}, StartTime, EndTime, ParametersAndIDs.ID AS ID FROM ({1} On {2} ",
                                     Params, From2, innerJoin);
                statisticQuery_FinalResult = statisticQuery_FinalResult + returnString;
                groupIndex++;
            }

            // As in the multi-channel query, the ordering covers the whole UNION, which the
            // statistic slot counting relies on.
            statisticQuery_FinalResult += "  ORDER BY StartTime";

            SelectQuery Query = new SelectQuery(statisticQuery_FinalResult);
            Query.AddParameter("StartTime", StartTime.Ticks);
            Query.AddParameter("EndTime", EndTime.Ticks);

            foreach (KeyValuePair<string, string> textParameter in textParameters)
            {
                Query.AddParameter(textParameter.Key, textParameter.Value);
            }

            return Query;
        }

        /// <summary>
        /// For each code, returns one value per summary 1 index row in the span: 1 where the code's
        /// table has a row for that ID, and 0 otherwise.
        /// </summary>
        public Dictionary<ParameterCode, SummaryRecord> GetDataExistenceVector(DataExistenceReques Request, out DALErrors Errors, DataAgent DataAgent)
        {
            if (Request == null)
            {
                throw new ArgumentNullException("Request");
            }

            // Only the resolution range is checked. DataAgent is used as given.
            int resolution = (int)Request.Resolution;

            if (resolution < (int)SummaryResolution.Summary1 || resolution > (int)SummaryResolution.Summary4)
            {
                throw new NotSupportedException(string.Format("Resolution {0} is not supported", Request.Resolution.ToString()));
            }

            Errors = new DALErrors();
            Dictionary<ParameterCode, SummaryRecord> Result = new Dictionary<ParameterCode, SummaryRecord>();

            long lStart = Request.StartTime.Ticks;
            long lEnd = Request.EndTime.Ticks;

            // Two queries run for every code, so the cost grows with the number of requested
            // codes.
            foreach (var code in Request.Codes)
            {
                DBParameterMapping param = Parent.CodeTranslator.GetParameter(code);
                SummaryRecord currRes = new SummaryRecord(Request.Resolution, code);

                // all indexes - to know to wich index each record belong
                List<int> AllIndex = new List<int>();

                // existing indexes - to know in which index there is data
                List<int> ExistingIndexes = new List<int>();

                List<long> indexStart = new List<long>();
                List<long> indexEnd = new List<long>();

                var cond = " StartTime < @EndTime AND EndTime > @StartTime ";
                var ord = " ORDER BY StartTime";
                // The index table is always the summary 1 table for the mapping's index type,
                // whatever resolution was requested. The data table below does use the requested
                // resolution.
                var query1 = string.Format("SELECT ID , StartTime , EndTime FROM Sig_Summary1_Index{0} WHERE {1}{2}", (int)param.Index, cond, ord);

                SelectQuery queryAllIndex = new SelectQuery(query1);
                queryAllIndex.AddParameter("StartTime", lStart);
                queryAllIndex.AddParameter("EndTime", lEnd);
                using (DbDataReader reader1 = DataAgent.ExecuteReader(queryAllIndex))
                {
                    int AIndex_ID_Order = reader1.GetOrdinal("ID");
                    int AIndex_StartTime_Order = reader1.GetOrdinal("StartTime");
                    int AIndex_EndTime_Order = reader1.GetOrdinal("EndTime");

                    while (reader1.Read())
                    {
                        AllIndex.Add((int)reader1[AIndex_ID_Order]);
                        indexStart.Add((long)reader1[AIndex_StartTime_Order]);
                        indexEnd.Add((long)reader1[AIndex_EndTime_Order]);
                    }
                }

                // existing indexs - to know in witch index there is data
                string tableName2 = "Sig_Summary" + resolution + "_" + param.Group;
                string tableIndexName = "Sig_Summary1" + "_Index" + (int)param.Index;
                // The RIGHT OUTER JOIN keeps every data row. The time condition in WHERE then
                // drops data rows that have no matching index row in the span.
                string joinedTables = tableIndexName + " AS IndexTable RIGHT OUTER JOIN " +
                    tableName2 + " AS CodeTable ON IndexTable.ID = CodeTable.ID";

                // DISTINCT with the StartTime order lets the existing IDs be merged in a single
                // pass against the full ID list.
                string queryColumns = " DISTINCT CodeTable.ID  , StartTime ";
                string query = "SELECT " + queryColumns + " FROM " + joinedTables + " WHERE " + cond + ord;

                SelectQuery queryExistingIndex = new SelectQuery(query);
                queryExistingIndex.AddParameter("StartTime", lStart);
                queryExistingIndex.AddParameter("EndTime", lEnd);
                using (DbDataReader reader2 = DataAgent.ExecuteReader(queryExistingIndex))
                {
                    int existing_ID_Order = reader2.GetOrdinal("ID");

                    while (reader2.Read())
                    {
                        ExistingIndexes.Add((int)reader2[existing_ID_Order]);
                    }
                }
                
                List<float> result = new List<float>(indexStart.Count);
                // When the code has no data, every index row gets 0. When the span has no index
                // rows, the vector is empty.
                if (ExistingIndexes.Count == 0)
                {
                    for (int i = 0; i < AllIndex.Count; i++)
                    {
                        result.Add(0);
                    }
                }
                else if (AllIndex.Count > 0)
                {
                    // Example: all IDs 5, 6, 7 and 8 with existing IDs 6 and 8 give 0, 1, 0, 1.
                    int allIndex = 0;
                    int existingIndexes = 0;
                    // A two-pointer merge over ID lists that both come in StartTime order. An ID
                    // that is not in the existing list gives 0.
                    while (allIndex < AllIndex.Count && existingIndexes < ExistingIndexes.Count)
                    {
                        if (AllIndex[allIndex] == ExistingIndexes[existingIndexes])
                        {
                            result.Add(1);
                            existingIndexes++;
                        }

                        else
                        {
                            result.Add(0);
                        }
                        allIndex++;
                    }

                    while (allIndex < AllIndex.Count)
                    {
                        result.Add(0);
                        allIndex++;
                    }
                }

                // The returned times are the index slot times, so the vector has one 0 or 1 for
                // each index row in the span.
                currRes.StartTime = indexStart;
                currRes.EndTime = indexEnd;
                currRes.SetSummaryValues(result);
                Result.Add(code, currRes);
            }

            return Result;
        }

        /// <summary>
        /// Calculates all params on given timespan.
        /// For regular simple x float codes only.
        /// </summary>
        /// <param name="Params">Params to calculate</param>
        /// <param name="StartTime">StartTime (long)</param>
        /// <param name="EndTime">EndTime (long)</param>
        internal void CalculateParams(
            ICollection<ParameterCode> Params, long StartTime, long EndTime, 
            SummaryResolution Resolution, DataAgent DataAgent)
        {
            // The same time order is required as in the other calculation methods. Equal start and
            // end times are allowed.
            if (EndTime < StartTime)
            {
                throw new ArgumentException("StartTime is bigger than EndTime");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            // The HashSets drop repeated column names, so a column is passed once even when
            // several codes map to it.
            ICollection<string> ColumnToCalculate = new HashSet<string>();
            ICollection<string> ColumnToCalculateFour = new HashSet<string>();
            
            if (Params != null)
            {
                foreach (var param in Params)
                {
                    // Codes with no key value are skipped without an error.
                    string ParamKeyValue = Parent.CodeTranslator.GetParameterKeyValue(param);
                    if (!string.IsNullOrEmpty(ParamKeyValue))
                    {
                        // Voltage and current codes that ask for ten-minute aggregation are
                        // calculated on index type 2. All other codes are calculated on type 1.
                        if (param is VoltageCurrentCode && ((VoltageCurrentCode)(object)param).AggregationType == CodesAggregationType.TenMinutes)
                        {
                            // if it's voltage current and we ask to apply aggregation2 (for event summary)
                            ColumnToCalculateFour.Add(ParamKeyValue);
                        }
                        else
                            // for regular cases
                            ColumnToCalculate.Add(ParamKeyValue);
                    }
                }
            }

            // regular params are calculated on index type 1
            StoredProcedure SP = new StoredProcedure("Sig_Summary_CalculateParams");
            // Each procedure call is made only when it has at least one column. An empty or null
            // Params does nothing.
            if (ColumnToCalculate.Count > 0)
            {
                // Example: the columns a and b give the list a,b.
                SP.Parameters.AddInputParam("ParamList",
                    // join the strings to list of parameters "param_1,param_2,..."
                    StringUtils.CollectionToString(ColumnToCalculate, ",", "", ""));

                SP.Parameters.AddInputParam("Resolution", (int)Resolution);
                SP.Parameters.AddInputParam("StartTime", StartTime);
                SP.Parameters.AddInputParam("EndTime", EndTime);
                // Regular columns are calculated against index type 1.
                SP.Parameters.AddInputParam("IndexType", 1);
                DataAgent.ExecuteNonQuery(SP);
            }
            
            // params with aggregation summary 2 are calculated on index type 2
            StoredProcedure SP2 = new StoredProcedure("Sig_Summary_CalculateParams");
            if (ColumnToCalculateFour.Count > 0)
            {
                SP2.Parameters.AddInputParam("ParamList",
                    // join the strings to list of parameters "param_1,param_2,..."
                    StringUtils.CollectionToString(ColumnToCalculateFour, ",", "", ""));

                SP2.Parameters.AddInputParam("Resolution", (int)Resolution);
                SP2.Parameters.AddInputParam("StartTime", StartTime);
                SP2.Parameters.AddInputParam("EndTime", EndTime);
                // The numeric value of the ten-minute aggregation is passed as the index type.
                SP2.Parameters.AddInputParam("IndexType", (int)CodesAggregationType.TenMinutes);
                DataAgent.ExecuteNonQuery(SP2);
            }
        }

        /// <summary>
        /// Calculates all params on given timespan.
        /// For regular simple x float codes only.
        /// </summary>
        /// <param name="StartTime">StartTime (long)</param>
        /// <param name="EndTime">EndTime (long)</param>
        internal void CalculateAllParams(long StartTime, long EndTime, SummaryResolution Resolution, DataAgent DataAgent)
        {
            if (EndTime < StartTime)
            {
                throw new ArgumentException("StartTime is bigger than EndTime");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            // Failures are logged as warnings and not thrown, so a failure in the first pass does
            // not stop the second pass.
            DataAgent.OpenConnection();

            // Maps each table group to its column names. It is rebuilt for the second pass.
            Dictionary<string, List<string>> groupToParams = new Dictionary<string, List<string>>();

            StringBuilder Query = new StringBuilder();
            // Selects enabled parameters with the literal class and index-type filters written
            // into the SQL.
            Query.Append("SELECT [ParameterName], [Group] ");
            Query.Append("FROM Sig_SupportedParameters ");
            Query.Append("WHERE ([Enabled] = 1) AND (ClassID in (1,3,5))");
            Query.Append(" AND (Sig_SupportedParameters.IndexType = 1)");

            try
            {
                SelectQuery query = new SelectQuery(Query.ToString());

                using (DbDataReader DataReader = DataAgent.ExecuteReader(query))
                {
                    while (DataReader.Read())
                    {
                        string paramName = DataAgent.GetDataReaderValue<string>(DataReader, "ParameterName");
                        string group = DataAgent.GetDataReaderValue<string>(DataReader, "Group");
                        // Column names are grouped by table group, and each group becomes one
                        // procedure call.
                        if (!groupToParams.TryGetValue(group, out List<string> Columns))
                        {
                            Columns = new List<string>();
                            Columns.Add(paramName);
                            groupToParams.Add(group, Columns);
                        }
                        else
                        {
                            Columns.Add(paramName);
                        }
                    }
                }

                // One procedure call per table group, each with a comma-separated column list.
                foreach (var value in groupToParams.Values)
                {
                    StoredProcedure SP = new StoredProcedure("Sig_Summary_CalculateParams");
                    SP.Parameters.AddInputParam("ParamList",
                        // join the strings to list of parameters "param_1,param_2,..."
                        StringUtils.CollectionToString(value, ","));
                    SP.Parameters.AddInputParam("Resolution", (int)Resolution);
                    SP.Parameters.AddInputParam("StartTime", StartTime);
                    SP.Parameters.AddInputParam("EndTime", EndTime);
                    // The numeric value of the Base aggregation is used as the index type.
                    SP.Parameters.AddInputParam("IndexType", (int)CodesAggregationType.Base);

                    DataAgent.ExecuteNonQuery(SP);
                }
            }
            catch (Exception ex) 
            { 
                // A failure in the first pass is logged, and the method goes on to the second pass
                // on the same open connection.
                _Logger.Report(LogType.Warning, "Can't create parameters to calculate : " + ex.Message, "system"); 
            }

            {
                // The second pass starts from a new group dictionary, so first-pass groups are not
                // calculated again.
                groupToParams = new Dictionary<string, List<string>>();

                Query = new StringBuilder();
                Query.Append("SELECT [ParameterName], [Group] ");
                Query.Append("FROM Sig_SupportedParameters ");
                Query.Append("WHERE ([Enabled] = 1) AND (ClassID = 7)");
                Query.Append(" AND (Sig_SupportedParameters.IndexType = 2)");

                try
                {
                    SelectQuery query = new SelectQuery(Query.ToString());

                    using (DbDataReader DataReader = DataAgent.ExecuteReader(query))
                    {
                        while (DataReader.Read())
                        {
                            string paramName = DataAgent.GetDataReaderValue<string>(DataReader, "ParameterName");
                            string group = DataAgent.GetDataReaderValue<string>(DataReader, "Group");
                            if (!groupToParams.TryGetValue(group, out List<string> Columns))
                            {
                                Columns = new List<string>();
                                Columns.Add(paramName);
                                groupToParams.Add(group, Columns);
                            }
                            else
                            {
                                Columns.Add(paramName);
                            }
                        }
                    }

                    foreach (var value in groupToParams.Values)
                    {
                        StoredProcedure SP = new StoredProcedure("Sig_Summary_CalculateParams");
                        SP.Parameters.AddInputParam("ParamList",
                           // join the strings to list of parameters "param_1,param_2,..."
                           StringUtils.CollectionToString(value, ","));
                        SP.Parameters.AddInputParam("Resolution", (int)Resolution);
                        SP.Parameters.AddInputParam("StartTime", StartTime);
                        SP.Parameters.AddInputParam("EndTime", EndTime);
                        SP.Parameters.AddInputParam("IndexType", (int)CodesAggregationType.TenMinutes);

                        DataAgent.ExecuteNonQuery(SP);
                    }
                }
                catch (Exception ex)
                {
                    _Logger.Report(LogType.Warning, "Can't create parameters to calculate : " + ex.Message, "system");
                }
                finally
                {
                    // The connection opened at the start is closed only here, after both passes.
                    DataAgent.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Calculate the multi channels. Calculatin of IO and harmonic and event RMS.
        /// Since we need to calculate complicated calculation (results are generated from bits) we need special case
        /// calculation. 
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        /// <param name="DataAgent"></param>
        internal void CalculateMultiChannelParams(long StartTime, long EndTime, SummaryResolution Resolution, DataAgent DataAgent)
        {
            if (EndTime < StartTime)
            {
                throw new ArgumentException("StartTime is bigger than EndTime");
            }

            if (DataAgent == null)
            {
                throw new ArgumentNullException("DataAgent");
            }

            // Merges all multi-channel rows overlapping the span into one MIN, MAX and AVG array
            // per parameter, then writes them under one new or updated index row.
            DataAgent.OpenConnection();

            // group to params
            Dictionary<string, List<string>> groupToParams = new Dictionary<string, List<string>>();

            // param name to its mapping
            Dictionary<string, DBParameterMapping> paramToInformation = new Dictionary<string, DBParameterMapping>();
            
            // attribute to value(maybe bigint-double)
            Dictionary<DBParameterMapping, Dictionary<CodesAttribute, object>> paramsInformation = 
                new Dictionary<DBParameterMapping, Dictionary<CodesAttribute, object>>();

            // Gets all inputs relvent info
            StringBuilder Query = new StringBuilder();
            // Reads every enabled parameter of the four multi-channel classes, together with its
            // storage types and group.
            Query.Append("SELECT ClassID, IndexType, SummaryColumn, ColumnDataType, ParameterDataType, [Group] ");
            Query.Append("FROM Sig_SupportedParameters ");
            Query.Append(string.Format("WHERE ([Enabled] = 1) AND (ClassID in ({0}, {1}, {2}, {3}))",
                (int)ParameterClass.MultiChannelParameter, (int)ParameterClass.ClsA_MultiChannelParameter,
                (int)ParameterClass.ThreeSec_MultiChannelParameter, (int)ParameterClass.TenMin_MultiChannelParameter));

            try
            {
                SelectQuery query = new SelectQuery(Query.ToString());
                using (DbDataReader DataReader = DataAgent.ExecuteReader(query))
                {
                    while (DataReader.Read())
                    {
                        ParameterClass classID = (ParameterClass)DataAgent.GetDataReaderValue<int>(DataReader, "ClassID");
                        string columnName = DataAgent.GetDataReaderValue<string>(DataReader, "SummaryColumn");
                        IndexType indexType = (IndexType)DataAgent.GetDataReaderValue<int>(DataReader, "IndexType");

                        string columnDataType = DataAgent.GetDataReaderValue<string>(DataReader, "ColumnDataType");
                        string paramDataType = DataAgent.GetDataReaderValue<string>(DataReader, "ParameterDataType");
                        DBDataType columnType;

                        // Only varbinary(MAX) columns and the real, bigint and double element
                        // types are accepted. Anything else throws and stops the calculation.
                        switch (columnDataType)
                        {
                            // The column type string must match this text exactly, including the
                            // brackets and the case.
                            case "[varbinary](MAX)":
                                columnType = DBDataType.ByteArray;
                                break;
                            default:
                                throw new NotSupportedException("Not supported type for multi channel parameter " + columnDataType);
                        }

                        DBDataType parameterDataType;
                        switch (paramDataType)
                        {
                            case "real":
                                parameterDataType = DBDataType.Real;
                                break;
                            case "bigint":
                                parameterDataType = DBDataType.Long;
                                break;
                            case "double":
                                parameterDataType = DBDataType.Double;
                                break;
                            default:
                                throw new NotSupportedException("Not supported type for multi channel parameter " + paramDataType);
                        }

                        string group = DataAgent.GetDataReaderValue<string>(DataReader, "Group");

                        // Code is null. Equals and GetHashCode accept that here because every
                        // class read by this query is multi-channel, so these mappings compare by
                        // field name.
                        DBParameterMapping param =
                            new DBParameterMapping(null, classID, indexType, columnName, columnType, group, parameterDataType);

                        Dictionary<CodesAttribute, object> tempAttributeList = new Dictionary<CodesAttribute, object>();
                        tempAttributeList.Add(CodesAttribute.Max, null);
                        tempAttributeList.Add(CodesAttribute.Min, null);
                        tempAttributeList.Add(CodesAttribute.Avg, null);
                        // Each attribute starts as null, meaning no data yet. The first non-NULL
                        // blob replaces it, and later blobs are merged into it.
                        paramsInformation.Add(param, tempAttributeList);
                        // paramToInformation is keyed by field name, so two enabled parameters
                        // with the same column name make Add throw.
                        paramToInformation.Add(param.FieldName, param);

                        if (!groupToParams.TryGetValue(group, out List<string> Columns))
                        {
                            Columns = new List<string>();
                            Columns.Add(columnName);
                            groupToParams.Add(group, Columns);
                        }
                        else
                        {
                            Columns.Add(columnName);
                        }
                    }
                }

                // based on the group prepare query to obtain proper information
                foreach (var entry in groupToParams)
                {
                    List<string> parameters = entry.Value;

                    // Data is always read from the summary 1 group tables, whatever Resolution is
                    // passed. Resolution only decides where the merged row is written.
                    string indexTable = "Sig_Summary1_" + entry.Key;
                    string summaryQuery = string.Empty;
                    string schema = "bdMin, bdMax, bdAvg, Params_Table.ParamName, IndexTable.StartTime, IndexTable.EndTime, IndexTable.ID";
                    // The index type of a group is taken from its first parameter, so all
                    // parameters of a group are assumed to share it.
                    IndexType Index = paramToInformation[parameters.First()].Index;

                    StringBuilder From1 = new StringBuilder();
                    // Example for group G: (Sig_Summary1_Index{n} AS IndexTable LEFT OUTER JOIN
                    // Sig_Summary1_G ON IndexTable.ID = Sig_Summary1_G.ID) LEFT OUTER JOIN
                    // Dat_Params AS Params_Table ON Params_Table.ParamID = Sig_Summary1_G.ParamID.
                    string indexTableQuery = string.Format("(Sig_Summary1_Index{0}", (int)Index);
                    From1.Append(indexTableQuery);
                    From1.AppendFormat(
                        " AS IndexTable LEFT OUTER JOIN {0} ON IndexTable.ID = {0}.ID)", 
                        indexTable);
                    From1.AppendFormat(
                        " LEFT OUTER JOIN Dat_Params AS Params_Table ON Params_Table.ParamID = {0}.ParamID", 
                        indexTable);

                    string values = string.Empty;
                    int valueIndex = 0;
                    foreach (var value in parameters)
                    {
                        // Example: three columns give @ParamName0, @ParamName1 and @ParamName2,
                        // which are bound below in the same order.
                        values = values + " @ParamName" + valueIndex++ + ",";
                    }
                    values = values.Substring(0, values.Length - 1);
                    var paramCon = string.Format("Params_Table.ParamName IN ({0})", values);

                    string WHERE = string.Empty;
                    WHERE = string.Format("{0}", paramCon);
                    WHERE += " AND StartTime < @EndTime AND EndTime > @StartTime";
                    WHERE += string.Format(" AND (status = {0} OR status = {1} OR status = {2}) ", (int)SummaryStatus.Ok,
                                                                                                    (int)SummaryStatus.PartialData,
                                                                                                    (int)SummaryStatus.NoSync);

                    string columns = string.Empty;

                    columns += schema;

                    summaryQuery = string.Format("SELECT {0} FROM {1} WHERE {2} ", columns, From1, WHERE);

                    // order it by time
                    summaryQuery += " ORDER BY IndexTable.StartTime";

                    SelectQuery dbQuery = new SelectQuery(summaryQuery);
                    // Ticks are bound directly as long values.
                    dbQuery.AddParameter("StartTime", StartTime);
                    dbQuery.AddParameter("EndTime", EndTime);

                    for (int i = 0; i < parameters.Count; i++)
                    {
                        dbQuery.AddParameter("ParamName" + i, parameters[i]);
                    }

                    // execute get query 

                    using (DbDataReader DataReader = DataAgent.ExecuteReader(dbQuery))
                    {
                        // A group with no rows returns from the whole method, so groups after it
                        // are not processed.
                        if (!DataReader.HasRows)
                        {
                            return;
                        }

                        int ST = DataReader.GetOrdinal("StartTime");
                        int ET = DataReader.GetOrdinal("EndTime");

                        int index = DataReader.GetOrdinal("ID");

                        int pName = DataReader.GetOrdinal("ParamName");
                        int bdMin = DataReader.GetOrdinal("bdMin");
                        int bdMax = DataReader.GetOrdinal("bdMax");
                        int bdAvg = DataReader.GetOrdinal("bdAvg");

                        // For each parameter, holds the duration in seconds of the first row that
                        // had an Avg blob. Later rows pass it to MergeValues as delta1, together
                        // with their own duration.
                        Dictionary<DBParameterMapping, double> rowTime = new Dictionary<DBParameterMapping, double>();

                        int resultsFromQuery = 0;
                        while (DataReader.Read())
                        {
                            resultsFromQuery++;

                            string currentParam = (string)DataReader[pName];
                            // A ParamName that is not in the supported list makes the dictionary
                            // lookup throw.
                            DBParameterMapping paramInformation = paramToInformation[currentParam];
                            if (!paramsInformation.ContainsKey(paramInformation))
                            {
                                throw new InvalidOperationException("All multi channels parameters are needed.");
                            }

                            // Double-valued parameters are decoded with SparseDoubleArray. The
                            // first non-NULL blob initializes each attribute, and later blobs go
                            // to MergeValues with the same attribute.
                            if (paramInformation.ParameterDataType == DBDataType.Double)
                            {
                                // if it's a first time initilze it
                                if (paramsInformation[paramInformation][CodesAttribute.Min] == null)
                                {
                                    object currVal = DataReader[bdMin];

                                    if (currVal != DBNull.Value)
                                    {
                                        paramsInformation[paramInformation][CodesAttribute.Min] = 
                                            SparseDoubleArray.ByteArrayToDoubleArray((byte[])currVal);
                                    }
                                }
                                else
                                {
                                    object currVal = DataReader[bdMin];
                                    if (currVal != DBNull.Value)
                                    {
                                        double[] buffer = SparseDoubleArray.ByteArrayToDoubleArray((byte[])currVal);
                                        SparseDoubleArray.MergeValues((double[])paramsInformation[paramInformation][CodesAttribute.Min], buffer, CodesAttribute.Min);
                                    }
                                }

                                if (paramsInformation[paramInformation][CodesAttribute.Max] == null)
                                {
                                    object currVal = DataReader[bdMax];
                                    if (currVal != DBNull.Value)
                                    {
                                        paramsInformation[paramInformation][CodesAttribute.Max] = 
                                            SparseDoubleArray.ByteArrayToDoubleArray((byte[])currVal);
                                    }
                                }
                                else
                                {
                                    object currVal = DataReader[bdMax];
                                    if (currVal != DBNull.Value)
                                    {
                                        double[] buffer = SparseDoubleArray.ByteArrayToDoubleArray((byte[])currVal);
                                        SparseDoubleArray.MergeValues((double[])paramsInformation[paramInformation][CodesAttribute.Max], buffer, CodesAttribute.Max);
                                    }
                                }

                                if (paramsInformation[paramInformation][CodesAttribute.Avg] == null)
                                {
                                    object currVal = DataReader[bdAvg];
                                    if (currVal != DBNull.Value)
                                    {
                                        paramsInformation[paramInformation][CodesAttribute.Avg] = 
                                            SparseDoubleArray.ByteArrayToDoubleArray((byte[])currVal);

                                        // clc delta
                                        long Ticks = (long)DataReader[ET] - (long)DataReader[ST];

                                        TimeSpan TimeTemp = new TimeSpan(Ticks);
                                        double overlap = TimeTemp.TotalSeconds;
                                        rowTime.Add(paramInformation, overlap);
                                    }
                                }
                                else
                                {
                                    object currVal = DataReader[bdAvg];
                                    if (currVal != DBNull.Value)
                                    {
                                        double[] buffer = SparseDoubleArray.ByteArrayToDoubleArray((byte[])currVal);

                                        // clc delta
                                        long Ticks = (long)DataReader[ET] - (long)DataReader[ST];
                                        TimeSpan TimeTemp = new TimeSpan(Ticks);
                                        double overlap = TimeTemp.TotalSeconds;

                                        double delta1 = rowTime[paramInformation];

                                        SparseDoubleArray.MergeValues(
                                            (double[])paramsInformation[paramInformation][CodesAttribute.Avg],
                                            delta1, buffer, overlap, CodesAttribute.Avg);
                                    }
                                }
                            }
                            else if (paramInformation.ParameterDataType == DBDataType.Real)
                            {
                                // if it's a first time initilze it
                                if (paramsInformation[paramInformation][CodesAttribute.Min] == null)
                                {
                                    object currVal = DataReader[bdMin];

                                    if (currVal != DBNull.Value)
                                    {
                                        // Float blobs are converted and then decompressed before
                                        // use. Merged results are stored back into the attribute
                                        // slot.
                                        float[] buffer = SparseFloatArray.ByteArrayToFloatArray((byte[])currVal);
                                        buffer = SparseFloatArray.DeCompressArray(buffer);
                                        paramsInformation[paramInformation][CodesAttribute.Min] = buffer;
                                    }
                                }
                                else
                                {
                                    object currVal = DataReader[bdMin];

                                    if (currVal != DBNull.Value)
                                    {
                                        float[] buffer = SparseFloatArray.ByteArrayToFloatArray((byte[])currVal);
                                        buffer = SparseFloatArray.DeCompressArray(buffer);
                                        paramsInformation[paramInformation][CodesAttribute.Min] = SparseFloatArray.MergeValues(
                                            (float[])paramsInformation[paramInformation][CodesAttribute.Min],
                                            buffer, CodesAttribute.Min);
                                    }
                                }

                                if (paramsInformation[paramInformation][CodesAttribute.Max] == null)
                                {
                                    object currVal = DataReader[bdMax];

                                    if (currVal != DBNull.Value)
                                    {
                                        float[] buffer = SparseFloatArray.ByteArrayToFloatArray((byte[])currVal);
                                        buffer = SparseFloatArray.DeCompressArray(buffer);
                                        paramsInformation[paramInformation][CodesAttribute.Max] = buffer;
                                    }
                                }
                                else
                                {
                                    object currVal = DataReader[bdMax];

                                    if (currVal != DBNull.Value)
                                    {
                                        float[] buffer = SparseFloatArray.ByteArrayToFloatArray((byte[])currVal);
                                        buffer = SparseFloatArray.DeCompressArray(buffer);
                                        paramsInformation[paramInformation][CodesAttribute.Max] = SparseFloatArray.MergeValues(
                                            (float[])paramsInformation[paramInformation][CodesAttribute.Max],
                                            buffer, CodesAttribute.Max);
                                    }
                                }
                                
                                if (paramsInformation[paramInformation][CodesAttribute.Avg] == null)
                                {
                                    object currVal = DataReader[bdAvg];

                                    if (currVal != DBNull.Value)
                                    {
                                        paramsInformation[paramInformation][CodesAttribute.Avg] = 
                                            SparseFloatArray.ByteArrayToFloatArray((byte[])currVal);

                                        // clc delta
                                        long Ticks = (long)DataReader[ET] - (long)DataReader[ST];
                                        TimeSpan TimeTemp = new TimeSpan(Ticks);
                                        double overlap = TimeTemp.TotalSeconds;
                                        rowTime.Add(paramInformation, overlap);
                                    }
                                }
                                else
                                {
                                    object currVal = DataReader[bdAvg];

                                    if (currVal != DBNull.Value)
                                    {
                                        // decompress it
                                        float[] buffer = SparseFloatArray.ByteArrayToFloatArray((byte[])currVal);
                                        buffer = SparseFloatArray.DeCompressArray(buffer);

                                        // clc delta
                                        long Ticks = (long)DataReader[ET] - (long)DataReader[ST];
                                        TimeSpan TimeTemp = new TimeSpan(Ticks);
                                        double overlap = TimeTemp.TotalSeconds;
                                        double delta1 = rowTime[paramInformation];

                                        paramsInformation[paramInformation][CodesAttribute.Avg] = SparseFloatArray.MergeValues(
                                            (float[])paramsInformation[paramInformation][CodesAttribute.Avg],
                                            delta1, buffer, overlap, CodesAttribute.Avg);
                                    }
                                }
                            }
                            else
                            {
                                throw new NotSupportedException("Not supported type for multi channel parameter " + paramInformation.ParameterDataType);
                            }
                        }
                    }

                    // Index is reused as an aggregation through its numeric value, which then
                    // decides the index type of the new row.
                    CodesAggregationType aggregationType = (CodesAggregationType)(int)Index;
                    // One index row covers the whole span at the target resolution, with status
                    // Ok. An overlap at any aggregation other than ten minutes throws
                    // InsertSummaryTimeOverlapException, which is not caught here.
                    int ID = HandleIndexAndCheckOverlap(
                        DataAgent, Resolution, StartTime, EndTime, aggregationType, SummaryStatus.Ok);

                    foreach (var currPar in parameters)
                    {
                        DBParameterMapping paramInformation = paramToInformation[currPar];

                        // A parameter with no data in any attribute gets no row.
                        if (paramsInformation[paramInformation][CodesAttribute.Avg] == null
                            && paramsInformation[paramInformation][CodesAttribute.Min] == null
                            && paramsInformation[paramInformation][CodesAttribute.Max] == null)
                        {
                            continue;
                        }

                        string fieldName = paramInformation.FieldName;

                        // Each parameter with data gets one procedure call against the new index
                        // row.
                        StoredProcedure SP = new StoredProcedure("Sig_Summary_MultiChannel_INSERT");

                        SP.Parameters.AddInputParam("ID", ID);
                        SP.Parameters.AddInputParam("GroupName", paramInformation.Group);
                        SP.Parameters.AddInputParam("ParamName", fieldName);
                        SP.Parameters.AddInputParam("Resolution", (int)Resolution);

                        // add min
                        object currData = paramsInformation[paramInformation][CodesAttribute.Min];

                        // A null attribute is left out of the procedure call rather than sent as
                        // NULL.
                        if (currData != null)
                        {
                            // Arrays are turned back into bytes with the same sparse helper type
                            // that decoded them.
                            if (currData is double[])
                            {
                                double[] temp = (double[])currData;
                                currData = SparseDoubleArray.DoubleArrayToByteArray(temp);
                            }
                            else
                            {
                                float[] temp = (float[])currData;
                                currData = SparseFloatArray.FloatArrayToByteArray(temp);
                            }
                            SP.Parameters.AddInputParam("bdMin", currData);
                        }

                        // add max
                        currData = paramsInformation[paramInformation][CodesAttribute.Max];

                        if (currData != null)
                        {
                            if (currData is double[])
                            {
                                double[] temp = (double[])currData;
                                currData = SparseDoubleArray.DoubleArrayToByteArray(temp);
                            }
                            else
                            {
                                float[] temp = (float[])currData;
                                currData = SparseFloatArray.FloatArrayToByteArray(temp);
                            }
                            SP.Parameters.AddInputParam("bdMax", currData);
                        }

                        // add avg
                        currData = paramsInformation[paramInformation][CodesAttribute.Avg];

                        if (currData != null)
                        {
                            if (currData is double[])
                            {
                                double[] temp = (double[])currData;
                                currData = SparseDoubleArray.DoubleArrayToByteArray(temp);
                            }
                            else
                            {
                                float[] temp = (float[])currData;
                                currData = SparseFloatArray.FloatArrayToByteArray(temp);
                            }
                            SP.Parameters.AddInputParam("bdAvg", currData);
                        }
                        try
                        {
                            DataAgent.ExecuteNonQuery(SP);
                        }
                        catch (DataAgent.CouldNotRunQueryException ex)
                        {
                            throw new System.Exception("Failed to insert data.", ex);
                        }
                    }
                }
            }
            finally
            {
                DataAgent.CloseConnection();
            }
        }

        /// <summary>
        /// Called only when IO digitals or relais present on current timespan.
        /// Creates new summary1 for digitals/relays which are continuously bits progression of the IO bits.
        /// </summary>
        /// <param name="StartTime">StartTime (long)</param>
        /// <param name="EndTime">EndTime (long)</param>
        internal void CalculateIOParams(long StartTime, long EndTime, SummaryResolution Resolution, DataAgent DataAgent)
        {
            // Combines the summary 1 digital input, output and relay words over the span with
            // bitwise OR, and writes the result as one row at this resolution.
            if (EndTime < StartTime)
                throw new ArgumentException("StartTime is bigger than EndTime");

            if (DataAgent == null)
                throw new ArgumentNullException("DataAgent");

            // Only resolutions 2 and 3 are accepted.
            if ((int)Resolution > 3 || (int)Resolution < 2)
                throw new NotSupportedException("Resulotion not supported " + Resolution.ToString());

            // All three IO columns are requested under this one group key, which GetSummaryQuery
            // turns into the joined table name.
            var newGroup = "IO_DIGITAL";
            Dictionary<string, List<DALRequestParameter>> requestedParamsAndCodes = 
                new Dictionary<string, List<DALRequestParameter>>();

            List<DALRequestParameter> tempParams = new List<DALRequestParameter>();
            DBParameterMapping in_digitals = null;
            DBParameterMapping out_digitals = null;
            DBParameterMapping relays = null;
            DALRequestParameter reqParam_in_digitals = null;
            DALRequestParameter reqParam_out_digitals = null;
            DALRequestParameter reqParam_relays = null;

            // creates for each type (input, output, relay) 1 summary which tells of it exists 
            List<ParameterCode> tempCode_in_digitals = CodeFactory.GenerateNewCodeItem("IO_DIGITALINPUT_0");
            // The first generated code of each type is used to find that type's column.
            in_digitals = Parent.CodeTranslator.GetParameter(tempCode_in_digitals[0]);
            // The DALRequestParameter wraps the mapping so that GetSummaryQuery can read its field
            // name, type and group.
            reqParam_in_digitals = new DALRequestParameter(in_digitals);
            tempParams.Add(reqParam_in_digitals);

            // we take the first because what generating is a comination of all possible outcomes. 
            // since there is only one explicit output/relay - and not many of them - we take one of the code generated (its always generated in order, the first).

            List<ParameterCode> tempCode_out_digitals = CodeFactory.GenerateNewCodeItem("IO_DIGITALOUTPUT_0");
            out_digitals = Parent.CodeTranslator.GetParameter(tempCode_out_digitals[0]);
            reqParam_out_digitals = new DALRequestParameter(out_digitals);
            tempParams.Add(reqParam_out_digitals);

            List<ParameterCode> tempCode_relays = CodeFactory.GenerateNewCodeItem("IO_RELAY_0");
            relays = Parent.CodeTranslator.GetParameter(tempCode_relays[0]);
            reqParam_relays = new DALRequestParameter(relays);
            tempParams.Add(reqParam_relays);

            // if no parameters - to be save
            if (tempParams.Count == 0)
            {
                return;
            }

            requestedParamsAndCodes.Add(newGroup, tempParams);

            // query to obtain all the summary on the timespan
            DateTime StartTimeDate = new DateTime(StartTime);
            DateTime EndTimeDate = new DateTime(EndTime);
            // Source rows always come from the summary 1 general index, whatever the target
            // Resolution is.
            IndexType requestedIndex = IndexType.General;
            SummaryResolution requestedResolution = SummaryResolution.Summary1;

            // query to get the relvent info
            Dictionary<DBParameterMapping, DALRequestParameter> tempReqParams;
            IReadQuery query = 
                GetSummaryQuery(StartTimeDate, EndTimeDate, requestedResolution, 
                requestedParamsAndCodes, requestedIndex, out tempReqParams);
            
            long input = 0;          // will save or of all input codes in the summaries
            long output = 0;         // will save or of all output codes in the summaries
            long relay = 0;          // will save or of all relay codes in the summaries

            /* false - if there are no digitals in the result, true - there is at least one. */
            bool input_found = false;   
            bool output_found = false;
            bool relay_found = false;

            DataAgent.OpenConnection();
            Stopwatch Timer = new Stopwatch();
            Timer.Start();

            try
            {
                using (DbDataReader DataReader = DataAgent.ExecuteReader(query))
                {
                    // if nor returned - no values. nothing to do
                    if (!DataReader.HasRows)
                    {
                        return;
                    }

                    /* Loop over the results and Or between all of them. Or will keep 1 if one of the params equal to 1. to sum up bits of 1 or 0 or unknown */
                    int in_digitals_Order = -1;
                    int out_digitals_Order = -1;
                    int relays_Order = -1;

                    // Columns are found by field name, and a column absent from the result makes
                    // GetOrdinal throw.
                    in_digitals_Order = DataReader.GetOrdinal(in_digitals.FieldName);
                    out_digitals_Order = DataReader.GetOrdinal(out_digitals.FieldName);
                    relays_Order = DataReader.GetOrdinal(relays.FieldName);

                    while (DataReader.Read())
                    {
                        object indgitalValue = DataReader.GetValue(in_digitals_Order);
                        if (indgitalValue != DBNull.Value)
                        {
                            // After the OR, a bit is set if it was set in any row of the span.
                            // NULL rows are skipped and do not mark the type as found.
                            input = input | (long)indgitalValue;
                            input_found = true;
                        }

                        object outgitalValue = DataReader.GetValue(out_digitals_Order);
                        if (outgitalValue != DBNull.Value)
                        {
                            output = output | (long)outgitalValue;
                            output_found = true;
                        }

                        object relayValue = DataReader.GetValue(relays_Order);
                        if (relayValue != DBNull.Value)
                        {
                            relay = relay | (long)relayValue;
                            relay_found = true;
                        }
                    }
                }
            }
            finally
            {
                DataAgent.CloseConnection();
                Timer.Stop();
            }

            // build the insertion query

            StringBuilder sbSet = new StringBuilder();
            StringBuilder sbCol = new StringBuilder();
            StringBuilder sbVal = new StringBuilder();
            QueryParameters qParam = new QueryParameters();

            // Only types that had a non-NULL value get a column. On UPDATE, a type without data
            // therefore keeps whatever value the row already had.
            if (input_found)
            {
                sbSet.Append(in_digitals.FieldName);    // i.e. IO_DIGITALINPUT_0 
                sbSet.Append("=@");
                sbSet.Append(in_digitals.FieldName);
                sbSet.Append(",");
                sbCol.Append(in_digitals.FieldName);
                sbCol.Append(",");
                sbVal.Append("@");
                sbVal.Append(in_digitals.FieldName);
                sbVal.Append(",");
                QueryParameter StartTimePARAM = new QueryParameter(in_digitals.FieldName, in_digitals.FieldDataType, input);
                qParam.Add(StartTimePARAM);
            }

            if (output_found)
            {
                sbSet.Append(out_digitals.FieldName);    // i.e. IO_DIGITALOUTPUT_0 
                sbSet.Append("=@");
                sbSet.Append(out_digitals.FieldName);
                sbSet.Append(",");
                sbCol.Append(out_digitals.FieldName);
                sbCol.Append(",");
                sbVal.Append("@");
                sbVal.Append(out_digitals.FieldName);
                sbVal.Append(",");
                QueryParameter EndTimePARAM = new QueryParameter(out_digitals.FieldName, out_digitals.FieldDataType, output);
                qParam.Add(EndTimePARAM);
            }

            if (relay_found)
            {
                sbSet.Append(relays.FieldName);    // i.e. IO_RELAY_0 
                sbSet.Append("=@");
                sbSet.Append(relays.FieldName);
                sbSet.Append(",");
                sbCol.Append(relays.FieldName);
                sbCol.Append(",");
                sbVal.Append("@");
                sbVal.Append(relays.FieldName);
                sbVal.Append(",");
                QueryParameter ResolutionPARAM = new QueryParameter(relays.FieldName, relays.FieldDataType, relay);
                qParam.Add(ResolutionPARAM);
            }

            // A type is written only if at least one non-NULL row was found. If none of the three
            // types was found, no index row is created.
            if (!(input_found || output_found || relay_found))
            {
                return;
            }

            sbSet.Remove(sbSet.Length - 1, 1);
            sbCol.Remove(sbCol.Length - 1, 1);
            sbVal.Remove(sbVal.Length - 1, 1);

            // Example: resolution 2 writes to Sig_Summary2_IO_DIGITAL.
            string tableName = string.Format("Sig_Summary{0}_{1}", (int)Resolution, newGroup);
            // The index row is created before the upsert, so the data row can reference its ID.
            qParam.Add("ID", HandleIndexAndCheckOverlap(
                DataAgent, Resolution, StartTime, EndTime, CodesAggregationType.Base, SummaryStatus.Ok));
            // The same IF EXISTS upsert shape as InsertSimpleParameterData, keyed by the index row
            // ID.
            string queryText = string.Format("IF EXISTS (SELECT * FROM {0} WHERE ID = @ID) UPDATE {0} SET {1} WHERE ID = @ID ELSE INSERT INTO {0} (ID,{2}) VALUES (@ID,{3})", tableName, sbSet, sbCol, sbVal);

            ScriptQuery Queryscript = new ScriptQuery(queryText, qParam);
            try
            {
                DataAgent.ExecuteNonQuery(Queryscript);
            }
            catch (DataAgent.CouldNotRunQueryException ex)
            {
                throw new System.Exception(string.Format("Failed to insert data."), ex);
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Maps a parameter code to its table group, column, class and types.
        /// </summary>
        public class DBParameterMapping
        {
            /// <summary>
            /// Code is the only field that is not readonly. It can be null, as in the mappings
            /// built by CalculateMultiChannelParams.
            /// </summary>
            public ParameterCode Code;
            internal readonly ParameterClass Class;
            internal readonly IndexType Index;
            public readonly string FieldName;
            public readonly string Group;
            public readonly DBDataType FieldDataType;
            public readonly DBDataType ParameterDataType;

            /// <summary>
            /// The full constructor. Clone uses it to copy every field.
            /// </summary>
            internal DBParameterMapping(ParameterCode Code, ParameterClass Class, IndexType Index, string FieldName, DBDataType FieldDataType, string Group, DBDataType ParameterDataType)
            {
                this.Code = Code;
                this.Class = Class;
                this.FieldName = FieldName;
                this.FieldDataType = FieldDataType;
                this.Group = Group;
                this.Index = Index;
                this.ParameterDataType = ParameterDataType;
            }

            /// <summary>
            /// This constructor leaves Code null, which only suits multi-channel mappings in Equals
            /// and GetHashCode.
            /// </summary>
            internal DBParameterMapping(ParameterClass Class, IndexType Index, string FieldName, DBDataType FieldDataType, string Group, DBDataType ParameterDataType)
            {
                this.Class = Class;
                this.FieldName = FieldName;
                this.FieldDataType = FieldDataType;
                this.Group = Group;
                this.Index = Index;
                this.ParameterDataType = ParameterDataType;
            }

            /// <summary>
            /// Example: a code named X with attribute Avg gives X_Avg. Without a code, the result
            /// has the form Group : FieldName.
            /// </summary>
            public override string ToString()
            {
                if (Code != null)
                {
                    return string.Format("{0}_{1}", Code.CodeName, Code.ParameterAttribute);
                }

                return Group + " : " + FieldName;
            }

            /// <summary>
            /// Equality depends on the class, and mappings of different classes are never equal.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (obj is DBParameterMapping)
                {
                    if (Class != ((DBParameterMapping)obj).Class)
                    {
                        return false;
                    }

                    // Multi-channel mappings are equal when their field names match. Other
                    // mappings also compare group and attribute, and need a non-null Code.
                    if (Class == ParameterClass.MultiChannelParameter
                        || Class == ParameterClass.ClsA_MultiChannelParameter
                        || Class == ParameterClass.ThreeSec_MultiChannelParameter
                        || Class == ParameterClass.TenMin_MultiChannelParameter)
                    {
                        return FieldName == ((DBParameterMapping)obj).FieldName;
                    }
                    else
                    {
                        // group also used because there are cases that on different group we request the same param
                        return FieldName == ((DBParameterMapping)obj).FieldName
                            && Group == ((DBParameterMapping)obj).Group
                            && Code.ParameterAttribute == ((DBParameterMapping)obj).Code.ParameterAttribute;
                    }
                }

                // Comparing with an object of another type throws instead of returning false.
                throw new ArgumentException("object is not DBParameterMapping");
            }

            /// <summary>
            /// The hash uses the same fields as Equals, so dictionary keys stay consistent.
            /// </summary>
            public override int GetHashCode()
            {
                string Name;

                if (Class == ParameterClass.MultiChannelParameter
                    || Class == ParameterClass.ClsA_MultiChannelParameter
                    || Class == ParameterClass.ThreeSec_MultiChannelParameter
                    || Class == ParameterClass.TenMin_MultiChannelParameter)
                {
                    Name = FieldName;
                    return Name.GetHashCode();
                }

                // Example: field F, group G and attribute Avg hash the string F**G**Avg.
                Name = FieldName + "**" + Group + "**" + Code.ParameterAttribute.ToString();
                return Name.GetHashCode();
            }

            /// <summary>
            /// Two nulls are equal, and one null is not equal to a non-null. Otherwise Equals
            /// decides.
            /// </summary>
            public static bool operator ==(DBParameterMapping param1, DBParameterMapping param2)
            {
                if ((object)param1 == null && (object)param2 == null)
                {
                    return true;
                }

                if ((object)param1 == null || (object)param2 == null)
                {
                    return false;
                }

                return param1.Equals(param2);
            }

            public static bool operator !=(DBParameterMapping param1, DBParameterMapping param2)
            {
                return !param1.Equals(param2);
            }

            /// <summary>
            /// Creates a new mapping with the same field values through the full constructor.
            /// </summary>
            public DBParameterMapping Clone()
            {
                DBParameterMapping result = new DBParameterMapping(this.Code, this.Class, this.Index, this.FieldName, this.FieldDataType, this.Group, this.ParameterDataType);
                return result;
            }
        }

        #region ClearParameter Exceptions

        /// <summary>
        /// Thrown for a failed clear. It keeps the span, resolution and parameter list for callers.
        /// </summary>
        public class ClearParameterException : DataException
        {
            public readonly DateTime StartTime;
            public readonly DateTime EndTime;
            public readonly SummaryResolution SummaryResolution;
            public readonly List<ParameterCode> Parameters;

            internal ClearParameterException(DateTime Start, DateTime End, SummaryResolution SummaryResolution, List<ParameterCode> Parameters, Exception InnerException)
                : base(GetMessage(Start, End, SummaryResolution, Parameters), InnerException)
            {
                this.StartTime = Start;
                this.EndTime = End;
                this.SummaryResolution = SummaryResolution;
                this.Parameters = Parameters;
            }

            private static string GetMessage(DateTime Start, DateTime End, SummaryResolution SummaryResolution, List<ParameterCode> Parameters)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("Could not clear summary parameters");
                // The parameters are joined with commas into the message.
                sb.AppendFormat(" ({0})", StringUtils.CollectionToString((System.Collections.ICollection)Parameters, ","));
                sb.AppendFormat(" for resolution {0}", (int)SummaryResolution);
                sb.AppendFormat(" for time span: {0} to {1}", Start.ToString(), End.ToString());

                return sb.ToString();
            }
        }

        #endregion

        #region Delete Exceptions

        /// <summary>
        /// Example message for resolution 2: Could not delete summary for resolution 2 for time
        /// span, followed by the start and end times.
        /// </summary>
        public class DeleteException : DataException
        {
            public readonly DateTime StartTime;
            public readonly DateTime EndTime;
            public readonly SummaryResolution SummaryResolution;

            internal DeleteException(DateTime Start, DateTime End, SummaryResolution SummaryResolution, Exception InnerException)
                : base(string.Format("Could not delete summary for resolution {0} for time span {1} to {2}", (int)SummaryResolution, Start.ToString(), End.ToString()), InnerException)
            {
                this.StartTime = Start;
                this.EndTime = End;
                this.SummaryResolution = SummaryResolution;
            }
        }

        #endregion

        #region EnableParameter/DisableParameter Exceptions

        public class EnableParameterException : DataException
        {
            public readonly ParameterCode Param;

            /// <summary>
            /// AdditionalInfo is appended directly after the full stop, with no space added.
            /// </summary>
            internal EnableParameterException(ParameterCode Param, string AdditionalInfo, Exception InnerException)
                : base(string.Format("The parameter {0}_{1} could not be enabled.", Param.CodeName, Param.ParameterAttribute) + AdditionalInfo, InnerException)
            {
                this.Param = Param;
            }
        }

        public class DisableParameterException : DataException
        {
            public readonly ParameterCode Param;

            /// <summary>
            /// Unlike the enable message, this one has no full stop before AdditionalInfo.
            /// </summary>
            internal DisableParameterException(ParameterCode Param, string AdditionalInfo, Exception InnerException)
                : base(string.Format("The parameter {0}_{1} could not be disabled", Param.CodeName, Param.ParameterAttribute) + AdditionalInfo, InnerException)
            {
                this.Param = Param;
            }
        }

        #endregion

        #region GetSummary Exceptions

        public class GetSummaryException : DataException
        {
            public readonly DateTime StartTime;
            public readonly DateTime EndTime;
            public readonly SummaryResolution SummaryResolution;
            public readonly ParameterCode Parameters;

            internal GetSummaryException(DateTime Start, DateTime End, SummaryResolution SummaryResolution, ParameterCode Parameters, Exception InnerException)
                : base(GetMessage(Start, End, SummaryResolution, Parameters), InnerException)
            {
                this.StartTime = Start;
                this.EndTime = End;
                this.SummaryResolution = SummaryResolution;
                this.Parameters = Parameters;
            }

            private static string GetMessage(DateTime Start, DateTime End, SummaryResolution SummaryResolution, ParameterCode Parameters)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("Could not retrieve summary parameters");
                // The single code is formatted with its own ToString.
                sb.AppendFormat(" ({0})", Parameters);
                sb.AppendFormat(" for resolution {0}", (int)SummaryResolution);
                sb.AppendFormat(" for time span: {0} to {1}", Start.ToString(), End.ToString());

                return sb.ToString();
            }
        }

        #endregion

        #region InsertSummaryRecord Exceptions

        public class InsertSummaryRecordException : DataException
        {
            public readonly SummaryRecord Record;

            /// <summary>
            /// The short constructor passes a null AdditionalInfo, which GetMessage leaves out.
            /// </summary>
            internal InsertSummaryRecordException(long StartTime, long EndTime, Exception InnerException) : this(StartTime, EndTime, null, InnerException) { }
            internal InsertSummaryRecordException(long StartTime, long EndTime, string AdditionalInfo, Exception InnerException)
                : base(GetMessage(StartTime, EndTime, AdditionalInfo), InnerException) { }

            private static string GetMessage(long StartTime, long EndTime, string AdditionalInfo)
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("Could not insert summaries. ");
                // Example: Time overlap. with times 10 and 20 gives Could not insert summaries.
                // Time overlap.Time span: 10 to 20, with no space before Time span.
                if (!string.IsNullOrEmpty(AdditionalInfo)) { sb.Append(AdditionalInfo); }
                sb.AppendFormat("Time span: {0} to {1}", StartTime.ToString(), EndTime.ToString());

                return sb.ToString();
            }
        }

        public class InsertSummaryRecordExistsException : InsertSummaryRecordException
        {
            /// <summary>
            /// Adds Record exists. as the extra information in the message.
            /// </summary>
            public InsertSummaryRecordExistsException(long StartTime, long EndTime, Exception InnerException)
                : base(StartTime, EndTime, "Record exists.", InnerException)
            { }
        }

        public class InsertSummaryTimeOverlapException : InsertSummaryRecordException
        {
            /// <summary>
            /// Thrown by HandleIndexAndCheckOverlap for an overlap at any aggregation other than
            /// ten minutes.
            /// </summary>
            public InsertSummaryTimeOverlapException(long StartTime, long EndTime, Exception InnerException)
                : base(StartTime, EndTime, "Time overlap.", InnerException)
            { }
        }

        #endregion

        #region GetSummaries Exceptions

        public class GetSummariesStatisticsException : DataException
        {
            /// <summary>
            /// Thrown by GetStatistics when the statistics procedure cannot run.
            /// </summary>
            public GetSummariesStatisticsException(Exception InnerException) : base("Could not load summaries statistics", InnerException) { }
        }

        #endregion

        #region SetStatus Exceptions

        public class SetStatusException : DataException
        {
            public readonly DateTime StartTime;
            public readonly DateTime EndTime;
            public readonly SummaryStatus Status;
            public readonly SummaryResolution SummaryResolution;

            /// <summary>
            /// Thrown by SetStatus and SetStatusByRecord. The message uses the enum names of the
            /// status and the resolution.
            /// </summary>
            internal SetStatusException(DateTime Start, DateTime End, SummaryStatus Status, SummaryResolution SummaryResolution, Exception InnerException)
                : base(string.Format("Could not set status ({0}) for summaries in time span {1} to {2} for resolution {3}", Status.ToString(), Start.ToString(), End.ToString(), SummaryResolution.ToString()), InnerException)
            {
                this.StartTime = Start;
                this.EndTime = End;
                this.Status = Status;
                this.SummaryResolution = SummaryResolution;
            }
        }

        #endregion

        #endregion
    }
}

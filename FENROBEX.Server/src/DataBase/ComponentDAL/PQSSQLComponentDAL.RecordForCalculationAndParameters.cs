/*
 * Records calculation time ranges, builds SQL aggregate expressions for history columns, stores
 * measurement parameter definitions, updates their fetch-method flags and loads the parameters to
 * fetch historically. Each method builds its own SQL, gathers the statements into a list of
 * ScriptQuery or SelectQuery objects and runs them through a new SqlDataAgent on ConnectionString,
 * so the methods share no state beyond that connection string and the table-name constants. Where
 * several statements belong together, the list order is the execution order: upserts come before
 * the group-configuration insert, and in the bulk path the temp table is created, filled, merged
 * and dropped in that sequence.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.DataFetcher;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using FENROBEX.Security;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.Configurations.Utils;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;

#pragma warning disable MS200

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// Represents the DAL of component Aggregator.
    /// </summary>
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Schedules the time ranges startTimeList[i]..endTimeList[i] for one resolution and
        /// recalculation group and returns how many rows that group then holds in HistoricalCalc.
        /// Small batches are upserted one statement per range, while larger batches are bulk-copied
        /// into a temp table and merged. A non-empty groupConf also stores the group's
        /// configuration once.
        /// </summary>
        public override int InsertNewRecordForCalculation(int resolution, List<long> startTimeList, List<long> endTimeList, byte recalcGroupNum, string groupConf = null, CalcEnum calcType = CalcEnum.NeedToCalc)
        {
            // The builder is reused: first for the group-configuration script or the per-range
            // upsert text, then again for the group-configuration script in the non-empty paths.
            StringBuilder sb = new StringBuilder();
            List<ScriptQuery> scriptList = new List<ScriptQuery>();

            // The range count comes from startTimeList alone. endTimeList must have at least as
            // many items, because both lists are read with the same index i; any extra end times
            // are ignored.
            int numOfRecords = startTimeList.Count;
            if (numOfRecords == 0)
            {
                // With no ranges, the only possible write is the group-configuration row. Without
                // a groupConf nothing at all is sent to the database.
                if (!string.IsNullOrEmpty(groupConf))
                {
                    sb.Append("IF NOT EXISTS (SELECT Resolution FROM ").Append(HISTORICAL_RECALC_PRMS)
                      .Append(" WHERE Resolution = @res AND RecalcGroup = @recalcGroup)");
                    sb.Append(" BEGIN  ");
                    // The IF NOT EXISTS guard makes this insert-once per (Resolution,
                    // RecalcGroup): a later call with a different groupConf leaves the stored
                    // GroupConfiguration unchanged.
                    sb.Append("INSERT INTO ").Append(HISTORICAL_RECALC_PRMS).Append(" (Resolution, RecalcGroup, GroupConfiguration) VALUES (@res, @recalcGroup, @groupConf);");
                    sb.Append(" END ");

                    var script = new ScriptQuery(sb.ToString());
                    script.AddParameter("res", resolution);
                    script.AddParameter("recalcGroup", recalcGroupNum);
                    script.AddParameter("groupConf", groupConf);
                    scriptList.Add(script);
                    using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
                    {
                        da.ExecuteNonQuery(scriptList);
                    }
                }
                // The empty case returns 0 directly, so it skips both the row count and
                // UpdateRcordsForCalculation that the other paths run.
                return 0;
            }

            // Update if the record already exists. else insert it.
            sb.Append("IF EXISTS (SELECT StartTime FROM ")
              .Append(HISTORICAL_CALC)
            .Append(" WHERE StartTime = @startTime AND EndTime = @endTime AND Resolution = @res AND RecalcGroup = @recalcGroup) ");
            sb.Append(" BEGIN  ");
            sb.Append("UPDATE ").Append(HISTORICAL_CALC).Append(" SET Status = @status WHERE StartTime = @startTime AND EndTime = @endTime AND Resolution = @res AND RecalcGroup = @recalcGroup;");
            sb.Append(" END ");
            sb.Append(" ELSE BEGIN ");
            sb.Append("INSERT INTO ").Append(HISTORICAL_CALC).Append(" (StartTime, EndTime, Status, Resolution, RecalcGroup) VALUES (@startTime, @endTime, @status, @res, @recalcGroup);");
            sb.Append(" END ");
            // The upsert text is built once and shared by every per-range script; only the
            // parameter values differ between them.
            string singleInsertQuery = sb.ToString();
            // Clearing is needed because sb is reused for the group-configuration script below.
            // Without it, that script would begin with the upsert text.
            sb.Clear();

            // Below MINIMUM_INSERTS_FOR_BULK, each range gets its own parameterised upsert. For
            // example, 3 ranges give 3 scripts, plus one more when groupConf is set, all sent
            // together in the single ExecuteNonQuery call below.
            if (numOfRecords < MINIMUM_INSERTS_FOR_BULK)
            {
                for (int i = 0; i < numOfRecords; i++)
                {
                    var script = new ScriptQuery(singleInsertQuery);
                    script.AddParameter("startTime", startTimeList[i]);
                    script.AddParameter("endTime", endTimeList[i]);
                    // Status is written as the numeric CalcEnum value, so an existing row for the
                    // same range and group has its status overwritten with calcType rather than
                    // kept.
                    script.AddParameter("status", (int)calcType);
                    script.AddParameter("res", resolution);
                    script.AddParameter("recalcGroup", recalcGroupNum);
                    scriptList.Add(script);
                }
                // This group-configuration script is appended after the range upserts, so it runs
                // last in the same batch.
                if (!string.IsNullOrEmpty(groupConf))
                {
                    sb.Append("IF NOT EXISTS (SELECT Resolution FROM ").Append(HISTORICAL_RECALC_PRMS)
                      .Append(" WHERE Resolution = @res AND RecalcGroup = @recalcGroup)");
                    sb.Append(" BEGIN  ");
                    sb.Append("INSERT INTO ").Append(HISTORICAL_RECALC_PRMS).Append(" (Resolution, RecalcGroup, GroupConfiguration) VALUES (@res, @recalcGroup, @groupConf);");
                    sb.Append(" END ");

                    var script = new ScriptQuery(sb.ToString());
                    script.AddParameter("res", resolution);
                    script.AddParameter("recalcGroup", recalcGroupNum);
                    script.AddParameter("groupConf", groupConf);
                    scriptList.Add(script);
                }
                using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
                {
                    da.ExecuteNonQuery(scriptList);
                }
            }
            else
            {
                // perform bulk and then update query
                var dt = new DataTable();
                // The five columns are added in the order StartTime, EndTime, Status, Resolution,
                // RecalcGroup. Row items 0–4 below and the columns list passed to BulkInfo depend
                // on that order.
                DataColumn column;
                /// Create starttime column. get starttime array as parameter
                column = new DataColumn("StartTime", typeof(System.Int64));
                dt.Columns.Add(column);
                /// Create endtime column. get endtime array as parameter
                column = new DataColumn("EndTime", typeof(System.Int64));
                dt.Columns.Add(column);
                /// Create status column.
                column = new DataColumn("Status", typeof(System.Byte));
                dt.Columns.Add(column);
                /// Create resolution column.
                column = new DataColumn("Resolution", typeof(System.Int16));
                // Resolution is stored as Int16 here and as smallint in the temp table, so the int
                // resolution must fit that range for the rows to be copied.
                dt.Columns.Add(column);
                /// Create recalcGroup column.
                column = new DataColumn("RecalcGroup", typeof(System.Byte));
                dt.Columns.Add(column);

                // One DataRow is built per range, and every row carries the same status,
                // resolution and group, so only the two time columns vary between rows.
                for (int i = 0; i < startTimeList.Count; i++)
                {
                    DataRow row = dt.NewRow(); row[0] = startTimeList[i]; row[1] = endTimeList[i];
                    // In the bulk path every row's Status is (int)calcType, and the MERGE below
                    // sets matched rows to the same value, as in the small-batch path.
                    row[2] = (int)calcType; row[3] = resolution; row[4] = recalcGroupNum;
                    dt.Rows.Add(row);
                }

                var bulkInfoList = new List<BulkInfo>();

                // These names must match both the DataTable columns and the #tmpTable definition,
                // since the bulk copy maps columns by this list.
                var columns = new List<string> { "StartTime", "EndTime", "Status", "Resolution", "RecalcGroup" };

                // create a temp table using HistoricalCalc table structure [dbo].[HistoricalCalc]
                var mergeBuilder = new StringBuilder();
                // #tmpTable repeats the key and status columns of HistoricalCalc with matching SQL
                // types. It must exist before the bulk step that fills it, which is why this
                // CREATE is the first script in the list.
                var script = new ScriptQuery("CREATE TABLE #tmpTable ([StartTime] [bigint] NOT NULL, [EndTime] [bigint] NOT NULL, [Status] [tinyint], [Resolution] [smallint], [RecalcGroup] [tinyint])");
                scriptList.Add(script);
                // The BulkInfo ties the DataTable to #tmpTable with a table lock. It travels in
                // bulkInfoList, separately from scriptList, to ExecuteQueryAndBulk.
                var bulk = "BULK"; var info = new BulkInfo(dt, "#tmpTable", BulkCopyOptions.TableLock, columns);
                bulkInfoList.Add(info);

                // bulk the temp table
                script = new ScriptQuery(bulk);
                // The script added here sits between the CREATE and the MERGE, the position at
                // which the temp table is to be filled.
                scriptList.Add(script);

                // merge from the temp table to historicalcalc, and delete temp table

                mergeBuilder.Append("MERGE [dbo].[HistoricalCalc] AS Target");
                mergeBuilder.Append(" USING (SELECT * FROM #tmpTable) AS Source");
                // Rows are matched on the full key StartTime, EndTime, Resolution and RecalcGroup.
                // A match only updates Status, and an unmatched source row is inserted whole,
                // which gives the same result as the per-range IF EXISTS/UPDATE/ELSE INSERT
                // upsert.
                mergeBuilder.Append(" ON (Target.StartTime = Source.StartTime AND Target.EndTime = Source.EndTime AND Target.Resolution = Source.Resolution AND Target.RecalcGroup = Source.RecalcGroup)");
                mergeBuilder.Append(" WHEN MATCHED THEN");
                mergeBuilder.Append(" UPDATE SET Target.Status = Source.Status");
                mergeBuilder.Append(" WHEN NOT MATCHED BY TARGET THEN");
                mergeBuilder.Append(" INSERT (StartTime, EndTime, Status, Resolution, RecalcGroup)");
                mergeBuilder.Append(" VALUES (Source.StartTime, Source.EndTime, Source.Status, Source.Resolution, Source.RecalcGroup);");
                // The temp table is dropped in the same batch as the merge, so a later call can
                // create #tmpTable again.
                mergeBuilder.Append(" DROP TABLE #tmpTable;");

                script = new ScriptQuery(mergeBuilder.ToString());
                scriptList.Add(script);



                // As in the other paths, the configuration row is inserted only when none exists
                // for this resolution and group.
                if (!string.IsNullOrEmpty(groupConf))
                {
                    sb.Append("IF NOT EXISTS (SELECT Resolution FROM HistoricalRecalcPrms WHERE Resolution = @res AND RecalcGroup = @recalcGroup)");
                    sb.Append(" BEGIN  ");
                    sb.Append("INSERT INTO HistoricalRecalcPrms (Resolution, RecalcGroup, GroupConfiguration) VALUES (@res, @recalcGroup, @groupConf);");
                    sb.Append(" END ");

                    script = new ScriptQuery(sb.ToString());
                    script.AddParameter("res", resolution);
                    script.AddParameter("recalcGroup", recalcGroupNum);
                    script.AddParameter("groupConf", groupConf);
                    scriptList.Add(script);
                }
                using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
                {
                    // The script list and the bulk list are handed over together, so the create,
                    // fill, merge and configuration steps all go through one agent call.
                    da.ExecuteQueryAndBulk(scriptList, bulkInfoList);
                }
            }
            #region Get Total number of data records to fetch
            // The count covers every row of this resolution and group, not just the ranges of this
            // call. For example, with 5 existing rows and 3 new ranges, of which 2 match existing
            // rows, the merge adds 1 row and the count is 6.
            string countQuery = "SELECT COUNT(*) FROM HistoricalCalc WHERE Resolution = @res AND RecalcGroup = @recalcGroup;";

            int numOfRecordsToFetch = 0;
            SelectQuery qr = new SelectQuery(countQuery);
            qr.AddParameter("res", resolution);
            qr.AddParameter("recalcGroup", recalcGroupNum);
            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
            {
                da.OpenConnection();
                using (DbDataReader reader = da.ExecuteReader(qr))
                {
                    // COUNT(*) yields a single row, so the loop reads one value. If no row came
                    // back the result would stay 0.
                    while (reader.Read())
                    {
                        numOfRecordsToFetch = reader.GetInt32(0);
                    }
                }
            }
            #endregion
            // UpdateRcordsForCalculation receives the group's total row count, not the number of
            // ranges passed in.
            UpdateRcordsForCalculation(resolution, numOfRecordsToFetch);
            return numOfRecordsToFetch;
        }

        /// <summary>
        /// get the columns which holds the values for each parameter, grouped by the historical table
        /// </summary>
        /// <remarks>
        /// The function output is a dictionary with 2 layers.
        ///  Layer 1) Key = HistoricalIndexTableName
        ///             Layer 2) Key = tablename
        ///                      Value = HistoryDataColumns objects
        ///     Value = dictionary where key = table name. value = HistoryDataColumns object.
        /// </remarks>
        /// <param name="paramsToCalcDictionary"></param>
        /// <returns></returns>
        public override Dictionary<string, Dictionary<string, HistoryDataColumns>> GetIndexNameToDataTableDictionary(Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramsToCalcDictionary)
        {
            // The outer key is the historical index table name and the inner key is the history
            // table name. Both levels are created on first sight, so parameters that share both
            // names accumulate into one HistoryDataColumns.
            Dictionary<string, Dictionary<string, HistoryDataColumns>> clstrNameToParamDictionary
                  = new Dictionary<string, Dictionary<string, HistoryDataColumns>>();

            foreach (var paramsKVP in paramsToCalcDictionary)
            {
                HistoryDataColumns clmnsOutput = null;

                //// if history table does not exist, insert it into the dictionary
                Dictionary<string, HistoryDataColumns> clusterParamDictionary;
                if (!clstrNameToParamDictionary.TryGetValue(paramsKVP.Key.HistoricalIndexTableName, out clusterParamDictionary))
                {
                    clusterParamDictionary = new Dictionary<string, HistoryDataColumns>();
                    clstrNameToParamDictionary.Add(paramsKVP.Key.HistoricalIndexTableName, clusterParamDictionary);
                }

                string historyTableName = paramsKVP.Key.TableNameAndColumnName.TableName;
                //// if history table output does not exist, insert it into the dictionary
                if (!clusterParamDictionary.TryGetValue(historyTableName, out clmnsOutput))
                {
                    clmnsOutput = new HistoryDataColumns();
                    clusterParamDictionary.Add(historyTableName, clmnsOutput);
                }
                // The column name is spliced directly into the SQL expressions below, so it must
                // be a valid column reference in that history table.
                string commonColumnsHolderString = paramsKVP.Key.TableNameAndColumnName.ColumnName;


                MeasurementParameterBase param = paramsKVP.Value;

                // The parameter is registered even when no column expression is produced for it
                // below, as with an unsupported quantity or average type.
                clmnsOutput.AddParam(param);

                string avg_min_max_part_out = null;

                if (!param.IsHarmonicParameter)
                {
                    // Only QMIN, QMAX and QAVG produce an expression. Any other quantity leaves
                    // avg_min_max_part_out null, so no column string is added.
                    switch (param.Quantity)
                    {
                        case QuantityEnum.QMIN:
                            avg_min_max_part_out = "MIN(" + commonColumnsHolderString + ")";
                            break;
                        case QuantityEnum.QMAX:
                            avg_min_max_part_out = "MAX(" + commonColumnsHolderString + ")";
                            break;
                        case QuantityEnum.QAVG:
                            // An AvgType other than Mathematic or Quadratic also leaves the
                            // expression null.
                            if (paramsKVP.Value.AvgType == AvgCalculationType.Mathematic)
                            {
                                // The mean ignores NULLs: NULLs add 0 to the sum and are left out
                                // of the count. For values 2, NULL and 4 this gives (2+0+4)/2 = 3.
                                // When every value is NULL, NULLIF turns the zero count into NULL,
                                // so the result is NULL instead of a divide-by-zero error.
                                avg_min_max_part_out = "SUM(ISNULL(" + commonColumnsHolderString + ",0))/NULLIF(SUM(CASE WHEN " + commonColumnsHolderString + " IS NULL THEN 0 ELSE 1 END),0)";
                            }
                            else if (paramsKVP.Value.AvgType == AvgCalculationType.Quadratic)
                            {
                                // This is the root-mean-square over non-NULL values. For 2, NULL
                                // and 4 it gives SQRT((4+0+16)/2) = SQRT(10) ≈ 3.16. An all-NULL
                                // set yields NULL through the same NULLIF guard.
                                avg_min_max_part_out = "SQRT(SUM(ISNULL(SQUARE(" + commonColumnsHolderString + "),0))/NULLIF(SUM(CASE WHEN " + commonColumnsHolderString + " IS NULL THEN 0 ELSE 1 END),0))";
                            }
                            break;
                    }
                }
                else
                {
                    // Harmonic parameters are not aggregated here. The raw column name is added
                    // and the whole HistoryDataColumns is flagged as harmonic, which also affects
                    // any other parameters that share it.
                    clmnsOutput.IsHarmonic = true;
                    avg_min_max_part_out = commonColumnsHolderString;
                }

                if (avg_min_max_part_out != null)
                {
                    clmnsOutput.AddColumnString(avg_min_max_part_out);
                }
            }
            return clstrNameToParamDictionary;
        }



/// <summary>
/// Writes parameter definitions as a single multi-value insert-if-missing script. Each list gathers
/// one column for all parameters, and all lists are filled in the same loop, so index i in every
/// list refers to the same ParameterOfUnit.
/// </summary>
public override void InsertParameters(IEnumerable<ParameterOfUnit> paramList)
        {
            string sInsDelQuery;
            ScriptQuery scrQuery = null;
            List<ScriptQuery> scriptList = new List<ScriptQuery>();
            List<string> paramNameList = new List<string>();
            List<byte> quantityList = new List<byte>();
            List<string> syncIntervalList = new List<string>();
            List<byte> isInstantList = new List<byte>();
            List<byte> supprotFetchMethodList = new List<byte>();
            List<byte> fetchMethodList = new List<byte>();
            List<float> fetchPeriodList = new List<float>();
            List<float> fetchHistoricalPeriodList = new List<float>();
            List<byte> isRes2List = new List<byte>();
            List<byte> isRes3List = new List<byte>();
            List<byte> supportChList = new List<byte>();
            List<byte> prmTypeList = new List<byte>();
            List<string> descList = new List<string>();

            // A row counts as existing when Parameter, Quantity and Interval match. Such a row is
            // left as it is, and none of its other columns are updated.
            sInsDelQuery = "IF NOT EXISTS (SELECT Parameter FROM MeasurementParameters WHERE Parameter = @paramName AND Quantity = @quantity AND Interval = @syncInterval) ";
            sInsDelQuery += "INSERT INTO MeasurementParameters (Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod,FetchDataMethodFlag,FetchingPeriod,FetchingHistoricalPeriod,Resolution_2,Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES (@paramName,@quantity,@syncInterval,@isInstant,@supprotFetchMethod,@fetchMethod,@fetchPeriod,@fetchHistoricalPeriod,@isRes2,@isRes3,@supportCh,@prmType,@desc);";

            foreach (var param in paramList)
            {
                paramNameList.Add(param.ParameterName);
                quantityList.Add(param.Quantity);
                syncIntervalList.Add(param.SyncInterval);
                isInstantList.Add((byte)param.SupportInstant);
                supprotFetchMethodList.Add((byte)param.SupportFetching);
                // Convert.ToByte throws OverflowException when the value is outside 0–255, so the
                // enum and flag values must fit a tinyint-sized byte.
                fetchMethodList.Add(Convert.ToByte((FetchingMethodEnum)param.FetchingMethod));
                fetchPeriodList.Add(param.FetchPeriod);
                fetchHistoricalPeriodList.Add(param.FetchHistoricalPeriod);
                isRes2List.Add(Convert.ToByte(param.IsResolution2));
                isRes3List.Add(Convert.ToByte(param.IsResolution3));
                supportChList.Add(Convert.ToByte(param.SupportChannelType));
                prmTypeList.Add(Convert.ToByte((FENROBEXType)param.ParamType));
                descList.Add(param.ParamDetails);
            }

            // Each AddMultiValueParameter name matches an @ placeholder in sInsDelQuery, and the
            // lists are passed in the same per-parameter order.
            scrQuery = new ScriptQuery(sInsDelQuery);
            scrQuery.AddMultiValueParameter("paramName", DBDataType.String, 0, paramNameList);
            scrQuery.AddMultiValueParameter("quantity", DBDataType.Byte, 0, quantityList);
            scrQuery.AddMultiValueParameter("syncInterval", DBDataType.String, 0, syncIntervalList);
            scrQuery.AddMultiValueParameter("isInstant", DBDataType.Byte, 0, isInstantList);
            scrQuery.AddMultiValueParameter("supprotFetchMethod", DBDataType.Byte, 0, supprotFetchMethodList);
            scrQuery.AddMultiValueParameter("fetchMethod", DBDataType.Byte, 0, fetchMethodList);
            scrQuery.AddMultiValueParameter("fetchPeriod", DBDataType.Float, 0, fetchPeriodList);
            scrQuery.AddMultiValueParameter("fetchHistoricalPeriod", DBDataType.Float, 0, fetchHistoricalPeriodList);
            scrQuery.AddMultiValueParameter("isRes2", DBDataType.Byte, 0, isRes2List);
            scrQuery.AddMultiValueParameter("isRes3", DBDataType.Byte, 0, isRes3List);
            scrQuery.AddMultiValueParameter("supportCh", DBDataType.Byte, 0, supportChList);
            scrQuery.AddMultiValueParameter("prmType", DBDataType.Byte, 0, prmTypeList);
            scrQuery.AddMultiValueParameter("desc", DBDataType.String, 0, descList);
            scriptList.Add(scrQuery); 
            using (SqlDataAgent da = new SqlDataAgent(ConnectionString))
                da.ExecuteNonQuery(scriptList);

        }
        /// <summary>
        /// Updates the DataFetchMethodFlag according to the parameter configuration, before updating, the
        /// parameters are grouped by the flag value for overall query performance.
        /// </summary>
        /// <param name="groupsOfParameters">A list of the different parameters groups by flag value</param>
        public override void UpdateDataFetchMethodAllParametersList(List<ParametersGroupData> groupsOfParameters)
        {
            // The grouped parameters are turned into keyword/method pairs, and each pair produces
            // one or more UPDATE statements.
            var parametesrKeywordAndMethod = GetParametersKeywords(groupsOfParameters);

            List<string> command = new List<string>();
            var allparams = new List<Dictionary<string, string>>();
            foreach (var keyAndMethod in parametesrKeywordAndMethod)
                command.AddRange(CreateUpdateQueriesFromParameterAndFetchingMethod(keyAndMethod, ref allparams));

            var scriptList = new List<ScriptQuery>();
            // Each command becomes one ScriptQuery with its own parameter set. The index pairing
            // breaks if the two lists ever go out of step.
            for (int i = 0; i < command.Count; i++)
            {
                var script = new ScriptQuery(command[i]);
                foreach (var param in allparams[i])
                    script.AddParameter(param.Key, param.Value);
                scriptList.Add(script);
            }

            // All updates are sent in a single ExecuteNonQuery call.
            using (var da = new SqlDataAgent(ConnectionString))
                da.ExecuteNonQuery(scriptList);
        }
     /// <summary>
        /// Gets all the parameters defined for the system that answer to topology and flags restrictions
        /// </summary>
        /// <param name="feederToNetworkMap">A set of all feeders in the system as keys, and values which represent the
        /// feeder's Counterpart feeder if 3 wire topologu</param> 
        /// <param name="prmInterval">An interval to filter all parameters by those who fetch less frequntly than prmInterval</param> 
        /// <param name="syncEnum">An enum value which represents an expected interval, filter parameters with synchronized interval
        /// according to interval value, otherwise ignore</param> 
        /// <param name="msrPrmSetForInitSyncUtill">Output parameter which contains the subset of instant parameters of each type instant/mean</param>
        /// <returns>The parameters to fetch, grouped by fetch information.</returns> 
        public override Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetHistoricalMeasuerementParams(Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, float prmInterval, IntervalSynchronized syncEnum, out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            // resultList starts null and is passed by ref into every Build… call, so those calls
            // share it. Only traceParamsDict is returned.
            Dictionary<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>> resultList = null;
            Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> traceParamsDict = new Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>>();
            // Both keys are created up front, so the caller always gets an Instant set and an
            // InstantMean set, even when no parameter is found.
            msrPrmSetForInitSyncUtill = new Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.Instant] = new HashSet<MeasurementParameterBase>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.InstantMean] = new HashSet<MeasurementParameterBase>();

            StringBuilder secondFilterPart = new StringBuilder();
            // The extra filter text is built once and appended to the WHERE clause of every query
            // below.
            FilterHistoricalPrmsByFetchingPeriod(secondFilterPart, prmInterval, syncEnum);

            List<string> prefixes, postfixes, topologyPostfixes, standardPostfixes;
            var da = new SqlDataAgent(ConnectionString);
            try
            {
                da.OpenConnection();
                // All the SELECTs run inside one transaction on one open connection. The commit
                // happens only after every feeder and the channel query have been read.
                da.BeginTransaction();

                /// get basic parameters for feeders according to topology
                /// get all configured parameters - channel level, merge to the collection that will be fetched
                foreach (var kvp in feederToTopology)
                {
                    TopologyEnum topoEnum = kvp.Value;
                    // A feeder is treated as empty when its key is missing from notEmptyFeeders.
                    // That flag changes which postfixes and prefixes the topology utility returns.
                    bool isEmptyFeeder = !notEmptyFeeders.Contains(kvp.Key);

                    // One topology call gives four lists. Each of the up to three queries for this
                    // feeder uses a different one: standard, counterpart topology, or own
                    // postfixes with prefixes.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topoEnum, isEmptyFeeder, out standardPostfixes, out topologyPostfixes, out postfixes, out prefixes);

                    var sourceNetworkFeederInnerQuery = PrepareSourceNetworkFeederInnerQuery(standardPostfixes, null, false);

                    SelectQuery qr = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM " + "" + " MeasurementParameters " +
                        " WHERE (" + sourceNetworkFeederInnerQuery + ") AND FetchDataMethodFlag = " + ((int)FetchingMethodEnum.FETCH_HISTORICAL).ToString() + secondFilterPart);
                    using (DbDataReader reader = da.ExecuteReader(qr))
                    {
                        // Parameters from the standard postfixes are always loaded for each feeder
                        // and are tied to the Network source key.
                        BuildElectericalParametersFetching(reader, new List<uint>() { (uint)SourceTypeEnum.Network }, ref traceParamsDict, ref msrPrmSetForInitSyncUtill, ref resultList);
                    }

                    /// since a feeder and its counterpart might be connected to different network buses, allow parameters for both.
                    List<uint> comparedNetworkSourceKeys = new List<uint>();
                    // A feeder with an entry in feederToNetworkMap also loads its topology postfix
                    // parameters, tied to the counterpart key from that map.
                    uint counterpartFeederKey; if (feederToNetworkMap.TryGetValue(kvp.Key, out counterpartFeederKey))
                    {
                        comparedNetworkSourceKeys.Add(counterpartFeederKey);

                        sourceNetworkFeederInnerQuery = PrepareSourceNetworkFeederInnerQuery(topologyPostfixes, null, true);

                        qr = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM " + "" + " MeasurementParameters " +
                            " WHERE (" + sourceNetworkFeederInnerQuery + ") AND FetchDataMethodFlag = " + ((int)FetchingMethodEnum.FETCH_HISTORICAL).ToString() + secondFilterPart);
                        using (DbDataReader reader = da.ExecuteReader(qr))
                        {
                            BuildElectericalParametersFetching(reader, comparedNetworkSourceKeys, ref traceParamsDict,ref msrPrmSetForInitSyncUtill,  ref resultList);
                        }
                    }
                    // Only non-empty feeders load their own postfix and prefix parameters, tied to
                    // the feeder's own key. An empty feeder therefore gets at most the first two
                    // queries.
                    if (!isEmptyFeeder)
                    {
                        List<uint> compareNetworkKeys = new List<uint>(); compareNetworkKeys.Add(kvp.Key);
                        string standardSourcNetworkStr = PrepareSourceNetworkFeederInnerQuery(postfixes, prefixes, true);

                        qr = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM " + "" + " MeasurementParameters " +
                            " WHERE (" + standardSourcNetworkStr + ") AND FetchDataMethodFlag = " + ((int)FetchingMethodEnum.FETCH_HISTORICAL).ToString() + secondFilterPart);
                        using (DbDataReader reader = da.ExecuteReader(qr))
                        {
                            BuildElectericalParametersFetching(reader, compareNetworkKeys, ref traceParamsDict, ref msrPrmSetForInitSyncUtill,ref resultList);
                        }
                    }
                }
                // Channel parameters are read once for all channels, not per feeder. This query
                // also selects SupportChannelType for the channel builder.
                if (channels.Count> 0)
                {
                    var sourceNetworkFeederInnerQuery = PrepareChannelInnerQuery();
                    SelectQuery qr = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportChannelType,SupportInstant,FetchingHistoricalPeriod FROM " + "" +  " MeasurementParameters " +
                    " WHERE (" + sourceNetworkFeederInnerQuery + ") AND FetchDataMethodFlag = " + ((int)FetchingMethodEnum.FETCH_HISTORICAL).ToString() + secondFilterPart);

                    using (DbDataReader reader = da.ExecuteReader(qr))
                    {
                        BuildChannelParametersWithoutElectricalParametersFetching(reader, channels, ref traceParamsDict, ref msrPrmSetForInitSyncUtill, ref resultList);
                    }
                }
                // Commit happens only when every read has succeeded. On an exception control goes
                // straight to the finally block.
                da.CommitTransaction();
            }
            finally
            {
                // The agent is created outside the try, so it is disposed whether the reads
                // succeed or throw.
                if (da != null) da.Dispose();
            }
            return traceParamsDict;
        }
    }
}

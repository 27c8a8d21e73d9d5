/*
 * Builds and runs the PostgreSQL statements for the MeasurementParameters table, and builds the
 * aggregate column expressions used to read historical data. GetIndexNameToDataTableDictionary
 * turns a map of table, column and index keys into SQL aggregates grouped by index table and then
 * data table. The insert and update methods write parameter rows or change their fetch flag or
 * fetch period, each through its own PostgreSQLDataAgent bracketed by _connectionCounter. The two
 * GetHistoricalMeasuerementParams overloads read historical-fetch parameters for each feeder
 * topology and for channels inside one transaction. They hand every reader to shared Build helpers
 * that fill the same result and init-sync dictionaries by ref, and the second overload also
 * narrows by group and calculation base.
 */
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.Configurations.Utils;
using FENROBEX.Server.Managers.DataFetcher;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations.ConfigurationGroups;
using FENROBEX.Logging;
using System.Text;
using System.Data.Common;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        #region Properties
        #endregion Properties

        #region Ctor
        #endregion Ctor

        #region Create SQL
        /// <summary>
        /// Returns index table name, then data table name, then HistoryDataColumns. Every parameter
        /// is added to its HistoryDataColumns. Only harmonic parameters, or those with a recognised
        /// aggregate, also add a column expression. A QAVG whose AvgType is neither SUM_Avg nor
        /// RMS_Avg, or any quantity other than QMAX, QMIN and QAVG, adds the parameter with no
        /// column string. Keys sharing both an index name and a table name all land in the same
        /// HistoryDataColumns.
        /// </summary>
        public override Dictionary<string, Dictionary<string, HistoryDataColumns>> GetIndexNameToDataTableDictionary(Dictionary<TableNameAndColumnNameAndIndex, MeasurementParameterBase> paramsToCalcDictionary)
        {
            var result = new Dictionary<string, Dictionary<string, HistoryDataColumns>>();
            foreach (var tt in paramsToCalcDictionary)
            {
                HistoryDataColumns historyData = null;
                var indexName = tt.Key.HistoricalIndexTableName;
                // The inner dictionary is created the first time an index table name appears, so
                // later keys with the same index reuse it instead of replacing it.
                if (!result.TryGetValue(indexName, out var dic))
                {
                    dic = new Dictionary<string, HistoryDataColumns>();
                    result.Add(indexName, dic);
                }
                var tableName = tt.Key.TableNameAndColumnName.TableName;
                // One HistoryDataColumns exists per index and table pair, and it collects the
                // parameters and column strings of every key with that pair.
                if (!dic.TryGetValue(tableName, out historyData))
                {
                    historyData = new HistoryDataColumns();
                    dic.Add(tableName, historyData);
                }
                var columnName = tt.Key.TableNameAndColumnName.ColumnName;
                var prm = tt.Value;
                historyData.AddParam(prm);

                string columnString = null;
                if (!prm.IsHarmonicParameter)
                {
                    switch (prm.Quantity)
                    {
                        case QuantityEnum.QMAX:
                            columnString = "MAX(" + columnName + ")";
                            break;
                        case QuantityEnum.QMIN:
                            columnString = "MIN(" + columnName + ")";
                            break;
                        case QuantityEnum.QAVG:
                            if (tt.Value.AvgType == AvgCalculationType.SUM_Avg)
                            {
                                // Mean over non-null rows. COALESCE stops nulls from affecting the
                                // sum, and the CASE counts only non-null rows. The *1.0 avoids
                                // integer division, and NULLIF turns a zero count into NULL, so an
                                // all-null group yields NULL instead of a division error. Example:
                                // values 2, NULL, 4 give 6 / 2.0 = 3.
                                columnString = "SUM(COALESCE(" + columnName + ",0))/NULLIF(SUM(CASE WHEN " + columnName + " IS NULL THEN 0 ELSE 1 END)*1.0,0)";
                            }
                            else if (tt.Value.AvgType == AvgCalculationType.RMS_Avg)
                            {
                                // Root mean square over non-null rows, using the same null
                                // counting and zero-count guard as the SUM_Avg branch. Example:
                                // values 2, NULL, 4 give SQRT((4 + 16) / 2.0) = SQRT(10), about
                                // 3.16.
                                columnString = "SQRT(SUM(COALESCE(POWER(" + columnName + ",2 ),0))/NULLIF(SUM(CASE WHEN " + columnName + " IS NULL THEN 0 ELSE 1 END)*1.0,0))";
                            }
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // Harmonic parameters are selected as the bare column, without aggregation.
                    // One harmonic parameter marks the whole shared HistoryDataColumns entry as
                    // harmonic.
                    historyData.IsHarmonic = true;
                    columnString = columnName;
                }
                if (columnString != null)
                {
                    historyData.AddColumnString(columnString);
                }
            }
            return result;
        }
        #endregion Create SQL

        #region Queries
        /// <summary>
        /// Inserts a single MeasurementParameters row. Name, sync interval and details are bound as
        /// parameters, while the quantity, flags, periods and enum values are written as literals
        /// into the SQL text. Unlike InsertParameters, this statement has no ON CONFLICT clause.
        /// </summary>
        public override void InsertInstanceAndHistoricalParameters(ParameterOfUnit param)
        {
            byte isInstant = Convert.ToByte(param.SupportInstant);
            bool isRes2 = param.IsResolution2;
            bool isRes3 = param.IsResolution3;
            // FetchingMethod is written as its short value, and SupportChannelType and ParamType
            // as byte values. The two resolution booleans are written as their .NET text, True or
            // False.
            var wquery = new ScriptQuery("INSERT INTO MeasurementParameters (Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod,FetchDataMethodFlag,FetchingPeriod,FetchingHistoricalPeriod,Resolution_2,Resolution_3,SupportChannelType,FENROBEXType,Details) " +
               "VALUES (@paramName," + param.Quantity.ToString() + ",@syncInterval," + isInstant.ToString() + "," + Convert.ToByte(param.SupportFetching).ToString() + ","
               + ((short)param.FetchingMethod).ToString() + "," + param.FetchPeriod.ToString() + "," + param.FetchHistoricalPeriod.ToString() + "," + isRes2.ToString() + "," + isRes3.ToString() + ","
               + ((byte)param.SupportChannelType).ToString() + "," + ((byte)param.ParamType).ToString() + ",@desc)");
            wquery.AddParameter("paramName", param.ParameterName);
            wquery.AddParameter("syncInterval", param.SyncInterval);
            wquery.AddParameter("desc", param.ParamDetails);
            // _connectionCounter is raised before the agent is created and lowered after its using
            // block ends, so it brackets the agent's lifetime.
            _connectionCounter++;
            using (var DataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                DataAgent.ExecuteNonQuery(wquery);
            };
            _connectionCounter--;

        }

        /// <summary>
        /// Inserts the whole collection in one statement bound to column-wise multi-value
        /// parameters. Index i of every list holds the values of the i-th parameter, so all lists
        /// are filled in the same loop and must stay equal in length and order. ON CONFLICT on
        /// (Parameter, Quantity, Interval) skips rows whose key already exists and leaves the
        /// stored row unchanged, so repeated inserts of the same keys do not fail.
        /// </summary>
        public override void InsertParameters(IEnumerable<ParameterOfUnit> paramCollection)
        {
            ScriptQuery wquery;
            List<ScriptQuery> wquerList = new List<ScriptQuery>();

            List<string> paramNameCol = new List<string>();
            List<byte> quantityCol = new List<byte>();
            List<string> syncIntervalCol = new List<string>();
            List<byte> isInstantCol = new List<byte>();
            List<byte> supportFetchMethodCol = new List<byte>();
            List<byte> fetchMethodCol = new List<byte>();
            List<bool> isRes2Col = new List<bool>();
            List<bool> isRes3Col = new List<bool>();
            List<float> fetchPeriodCol = new List<float>();
            List<float> historicalIntervalCol = new List<float>();
            List<byte> supportChannelTypeCol = new List<byte>();
            List<byte> prmTypeCol = new List<byte>();
            List<string> descCol = new List<string>();

            foreach (var param in paramCollection)
            {
                paramNameCol.Add(param.ParameterName);
                quantityCol.Add(param.Quantity);
                syncIntervalCol.Add(param.SyncInterval);
                isInstantCol.Add(Convert.ToByte(param.SupportInstant));
                supportFetchMethodCol.Add(Convert.ToByte(param.SupportFetching));
                // FetchingMethod is converted to byte here to match the DBDataType.Byte binding of
                // @fetchMethod below.
                fetchMethodCol.Add(Convert.ToByte(param.FetchingMethod));
                fetchPeriodCol.Add(param.FetchPeriod);
                historicalIntervalCol.Add(param.FetchHistoricalPeriod);
                isRes2Col.Add(param.IsResolution2);
                isRes3Col.Add(param.IsResolution3);
                supportChannelTypeCol.Add(Convert.ToByte(param.SupportChannelType));
                prmTypeCol.Add(Convert.ToByte(param.ParamType));
                descCol.Add(param.ParamDetails);
            }
            // Each @name in this VALUES list must match a name passed to AddMultiValueParameter
            // exactly, including @supprotFetchMethod as spelled.
            wquery = new ScriptQuery("INSERT INTO MeasurementParameters (Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod,FetchDataMethodFlag,FetchingPeriod,FetchingHistoricalPeriod,Resolution_2,Resolution_3,SupportChannelType,FENROBEXType,Details) " +
                "VALUES (@paramName,@quantity,@syncInterval,@isInstant,@supprotFetchMethod,@fetchMethod,@fetchPeriod,@fetchHistoricalPeriod,@isRes2,@isRes3,@supportCh,@prmType,@desc) ON CONFLICT (Parameter,Quantity,Interval) DO NOTHING;");
            wquery.AddMultiValueParameter("paramName", DBDataType.String, 0, paramNameCol);
            wquery.AddMultiValueParameter("quantity", DBDataType.Byte, 0, quantityCol);
            wquery.AddMultiValueParameter("syncInterval", DBDataType.String, 0, syncIntervalCol);
            wquery.AddMultiValueParameter("isInstant", DBDataType.Byte, 0, isInstantCol);
            wquery.AddMultiValueParameter("supprotFetchMethod", DBDataType.Byte, 0, supportFetchMethodCol);
            wquery.AddMultiValueParameter("fetchMethod", DBDataType.Byte, 0, fetchMethodCol);
            wquery.AddMultiValueParameter("fetchPeriod", DBDataType.Float, 0, fetchPeriodCol);
            wquery.AddMultiValueParameter("fetchHistoricalPeriod", DBDataType.Float, 0, historicalIntervalCol);
            wquery.AddMultiValueParameter("isRes2", DBDataType.Boolean, 0, isRes2Col);
            wquery.AddMultiValueParameter("isRes3", DBDataType.Boolean, 0, isRes3Col);
            wquery.AddMultiValueParameter("supportCh", DBDataType.Byte, 0, supportChannelTypeCol);
            wquery.AddMultiValueParameter("prmType", DBDataType.Byte, 0, prmTypeCol);
            wquery.AddMultiValueParameter("desc", DBDataType.String, 0, descCol);
            wquerList.Add(wquery);
            _connectionCounter++;
            using (var DataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                // The list holds just the one batched insert, run through a single agent.
                DataAgent.ExecuteNonQuery(wquerList);
            };
            _connectionCounter--;
        }

        /// <summary>
        /// Sets FetchDataMethodFlag on every row whose Parameter matches the name, across all
        /// quantities and intervals stored under that name. The flag goes into the SQL text as the
        /// enum's short value.
        /// </summary>
        public override void UpdateDataFetchMethod(ParameterOfUnit paramOfUnit)
        {
            var wquery = new ScriptQuery("UPDATE MeasurementParameters SET FetchDataMethodFlag = " + ((short)paramOfUnit.FetchingMethod).ToString() + " WHERE Parameter = @paramName");
            wquery.AddParameter("paramName", paramOfUnit.ParameterName);
            _connectionCounter++;
            using (var DataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                DataAgent.ExecuteNonQuery(wquery);
            };
            _connectionCounter--;

        }
        /// <summary>
        /// GetParametersKeywords converts the groups into keyword sets, and
        /// CreateUpdateQueriesFromParameterAndFetchingMethod expands each set into ready SQL UPDATE
        /// strings. All the strings are then wrapped as parameterless ScriptQuery objects and run
        /// through one data agent in list order. With no groups, an empty list is passed to the
        /// agent.
        /// </summary>
        public override void UpdateDataFetchMethodAllParametersList(List<ParametersGroupData> groupsOfParameters)
        {
            var groupOfParametersKeywords = GetParametersKeywords(groupsOfParameters);
            var updateQueryCollection = new List<string>();
            foreach (var groupKeywords in groupOfParametersKeywords)
            {
                updateQueryCollection.AddRange(CreateUpdateQueriesFromParameterAndFetchingMethod(groupKeywords));
            }
            var queryList = new List<ScriptQuery>();
            foreach (var query in updateQueryCollection)
            {
                queryList.Add(new ScriptQuery(query));
            }

            _connectionCounter++;
            using (var DataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                DataAgent.ExecuteNonQuery(queryList);
            };
            _connectionCounter--;
        }

        /// <summary>
        /// Sets FetchingPeriod on every row with the given parameter name. The float is written
        /// into the SQL text in its ToString form.
        /// </summary>
        public override void UpdateFetchCycle(float fetchingCycle, string paramName)
        {
            var wquery = new ScriptQuery("UPDATE MeasurementParameters SET FetchingPeriod = " + fetchingCycle.ToString() + " WHERE Parameter = @paramName");
            wquery.AddParameter("paramName", paramName);
            _connectionCounter++;
            using (var DataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                DataAgent.ExecuteNonQuery(wquery);
            };
            _connectionCounter--;
        }
        /// <summary>
        /// Collects the parameters flagged for historical fetching, keyed by FetchParametersInfo.
        /// Each feeder in feederToTopology gets up to three selects and channels get one more, all
        /// run on the same connection and transaction. The out dictionary receives the parameters
        /// the builders sort into the four init-sync sets.
        /// </summary>
        public override Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetHistoricalMeasuerementParams(Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, float prmInterval, IntervalSynchronized syncEnum,
            out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            Dictionary<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>> listOfDics = null;
            // All four init-sync keys are created before any read, so callers can index any of
            // them even when no parameter lands there.
            msrPrmSetForInitSyncUtill = new Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.IL1InitializationAtUTCSync] = new HashSet<MeasurementParameterBase>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.IL2InitializationAtUTCSync] = new HashSet<MeasurementParameterBase>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.L1InitializationAtUTCSync] = new HashSet<MeasurementParameterBase>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.L2InitializationAtUTCSync] = new HashSet<MeasurementParameterBase>();

            var result = new Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>>();

            // FilterHistoricalPrmsByFetchingPeriod fills the period condition, which is appended
            // after the FetchDataMethodFlag test in every select below.
            var periodQuery = new StringBuilder();
            FilterHistoricalPrmsByFetchingPeriod(periodQuery, prmInterval, syncEnum);
            List<string> channelTypePrm, sourceNetworkCircuitPrm, circuitNetworkPrm, sourceNetworkCircuitIL4Prm;
            
            // One connection and one transaction cover every read, and the transaction commits
            // only after the channel query.
            using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                foreach (var fe2Top in feederToTopology)
                {
                    var topology = fe2Top.Value;
                    var isEmpty = !notEmptyFeeders.Contains(fe2Top.Key);
                    // The out lists are used by position. The first drives the feeder-level
                    // select, the second the network select, the third the feeder-specific select,
                    // and the fourth is passed with the third as the extra IL4 list.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topology, isEmpty, out sourceNetworkCircuitPrm, out circuitNetworkPrm, out channelTypePrm, out sourceNetworkCircuitIL4Prm);

                    // The first select runs for every feeder and passes the fixed id list {1} to
                    // the builder.
                    var queryPrm = PrepareSourceNetworkFeederInnerQuery(sourceNetworkCircuitPrm, null, false);
                    var query = "SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM " +
                        " MeasurementParameters WHERE (" + queryPrm + ") AND FetchDataMethodFlag = " + ((byte)FetchingMethodEnum.Historical).ToString() + periodQuery?.ToString();
                    var readQuery = new SelectQuery(query);
                    using (var reader = dataAgent.ExecuteReader(readQuery))
                    {
                        // listOfDics stays null in this overload. It is passed by ref together
                        // with result and the init-sync sets, which every builder call accumulates
                        // into rather than replaces.
                        BuildElectericalParametersFetching(reader, new List<uint> { 1u }, ref result, ref msrPrmSetForInitSyncUtill, ref listOfDics);
                    }
                    var fe2NetCircuitList = new List<uint>();
                    // Network-level parameters are read only for feeders that appear in
                    // feederToNetworkMap, with the mapped network id as the single id.
                    if (feederToNetworkMap.TryGetValue(fe2Top.Key, out var netID))
                    {
                        fe2NetCircuitList.Add(netID);
                        queryPrm = PrepareSourceNetworkFeederInnerQuery(circuitNetworkPrm, null, true);
                        query = "SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM " +
                            " MeasurementParameters WHERE (" + queryPrm + ") AND FetchDataMethodFlag = " + ((byte)FetchingMethodEnum.Historical).ToString() + periodQuery?.ToString();
                        readQuery = new SelectQuery(query);
                        using (var reader = dataAgent.ExecuteReader(readQuery))
                        {
                            BuildElectericalParametersFetching(reader, fe2NetCircuitList, ref result, ref msrPrmSetForInitSyncUtill, ref listOfDics);
                        }
                    }
                    // Only feeders listed in notEmptyFeeders get this third select, which passes
                    // the feeder's own id to the builder.
                    if (!isEmpty)
                    {
                        var fe2NetCircuitIL4List = new List<uint> { fe2Top.Key };
                        queryPrm = PrepareSourceNetworkFeederInnerQuery(channelTypePrm, sourceNetworkCircuitIL4Prm, true);
                        query = "SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM " +
                            " MeasurementParameters WHERE (" + queryPrm + ") AND FetchDataMethodFlag = " + ((byte)FetchingMethodEnum.Historical).ToString() + periodQuery?.ToString();
                        readQuery = new SelectQuery(query);
                        using (var reader = dataAgent.ExecuteReader(readQuery))
                        {
                            BuildElectericalParametersFetching(reader, fe2NetCircuitIL4List, ref result, ref msrPrmSetForInitSyncUtill, ref listOfDics);
                        }
                    }
                }
                // Channel parameters are read once for all channels. The select adds
                // SupportChannelType to the columns and passes the whole channel map to a separate
                // builder.
                if (channels.Count > 0)
                {
                    var queryPrm = PrepareChannelInnerQuery();
                    var query = "SELECT Parameter,Quantity,Interval,SupportChannelType,SupportInstant,FetchingHistoricalPeriod FROM " +
                    " MeasurementParameters WHERE (" + queryPrm + ") AND FetchDataMethodFlag = " + ((byte)FetchingMethodEnum.Historical).ToString() + periodQuery?.ToString();
                    var readQuery = new SelectQuery(query);
                    using (var reader = dataAgent.ExecuteReader(readQuery))
                    {
                        BuildChannelParametersWithoutElectricalParametersFetching(reader, channels, ref result, ref msrPrmSetForInitSyncUtill, ref listOfDics);
                    }
                }
                dataAgent.CommitTransaction();
            }
            return result;
        }
        /// <summary>
        /// Runs the same feeder and channel reads as the other overload, but also restricts the
        /// result to the given groups and calculation bases. With fewer than 40 groups the
        /// restriction is added in SQL, otherwise it is applied in memory by GetFilteredPrms.
        /// </summary>
        public override Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetHistoricalMeasuerementParams(Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, float prmInterval,
            IntervalSynchronized syncEnum, List<Group> groupList, List<CalculationBase> calcBaseList, out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            Dictionary<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>> listOfDics = null;

            msrPrmSetForInitSyncUtill = new Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.IL1InitializationAtUTCSync] = new HashSet<MeasurementParameterBase>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.IL2InitializationAtUTCSync] = new HashSet<MeasurementParameterBase>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.L1InitializationAtUTCSync] = new HashSet<MeasurementParameterBase>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.L2InitializationAtUTCSync] = new HashSet<MeasurementParameterBase>();

            var result = new Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>>();
            List<string> channelTypePrm, sourceNetworkCircuitPrm, circuitNetworkPrm, sourceNetworkCircuitIL4Prm;
            var periodQuery = new StringBuilder();
            FilterHistoricalPrmsByFetchingPeriod(periodQuery, prmInterval, syncEnum);
            var filterGB = false;
            // With fewer than 40 groups the filter is built in SQL. groupList[i] is paired with
            // calcBaseList[i], so calcBaseList needs at least as many entries as groupList. Each
            // pair requires the name to contain the group between underscores and also to contain
            // the calculation base text.
            if (groupList.Count < 40)
            {
                filterGB = true;
                periodQuery.Append(" AND (");
                for (int i = 0; i < groupList.Count; ++i)
                {
                    // ESCAPE '\' makes \_ match a literal underscore rather than any single
                    // character. Example: groups [G1] and bases [C1] produce AND ((Parameter LIKE
                    // '%\_G1\_%' ESCAPE '\' AND Parameter LIKE '%C1%') ) once the trailing OR is
                    // removed.
                    periodQuery.Append("(Parameter LIKE '%\\_").Append(groupList[i]).Append("\\_%' ESCAPE '\\' AND Parameter LIKE '%").Append(calcBaseList[i]).Append("%') OR ");
                }
                // Removing three characters drops the final "OR " and keeps the space before it.
                // With an empty group list the clause becomes AND (FALSE), so every select in this
                // call returns no rows.
                if (groupList.Count > 0)
                    periodQuery = periodQuery.Remove(periodQuery.Length - 3, 3);
                else
                    periodQuery.Append("FALSE");
                periodQuery.Append(")");
            }
            else
            {
                // With 40 or more groups no SQL filter is added. Instead listOfDics is created and
                // handed to the builders, and GetFilteredPrms narrows the result afterwards with
                // filterGB false.
                listOfDics = new Dictionary<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>>();
            }
            using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                foreach (var fe2Top in feederToTopology)
                {
                    var topology = fe2Top.Value;
                    var isEmpty = !notEmptyFeeders.Contains(fe2Top.Key);
                    // The out variables are named in a different order than in the other overload,
                    // but each position is used for the same select there and here.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topology, isEmpty, out channelTypePrm, out sourceNetworkCircuitPrm, out circuitNetworkPrm, out sourceNetworkCircuitIL4Prm);

                    var queryPrm = PrepareSourceNetworkFeederInnerQuery(channelTypePrm, null, false);
                    // The group clause was appended to periodQuery, so it narrows this select and
                    // every following one, the channel select included.
                    var query = "SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM " +
                        " MeasurementParameters WHERE (" + queryPrm + ") AND FetchDataMethodFlag = " + ((byte)FetchingMethodEnum.Historical).ToString() + periodQuery?.ToString();
                    var readQuery = new SelectQuery(query);
                    using (var reader = dataAgent.ExecuteReader(readQuery))
                    {
                        BuildElectericalParametersFetching(reader, new List<uint> { 1u }, ref result, ref msrPrmSetForInitSyncUtill, ref listOfDics);
                    }
                    var fe2NetCircuitList = new List<uint>();
                    if (feederToNetworkMap.TryGetValue(fe2Top.Key, out var netID))
                    {
                        fe2NetCircuitList.Add(netID);
                        queryPrm = PrepareSourceNetworkFeederInnerQuery(sourceNetworkCircuitPrm, null, true);
                        query = "SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM " +
                            " MeasurementParameters WHERE (" + queryPrm + ") AND FetchDataMethodFlag = " + ((byte)FetchingMethodEnum.Historical).ToString() + periodQuery?.ToString();
                        readQuery = new SelectQuery(query);
                        using (var reader = dataAgent.ExecuteReader(readQuery))
                        {
                            BuildElectericalParametersFetching(reader, fe2NetCircuitList, ref result, ref msrPrmSetForInitSyncUtill, ref listOfDics);
                        }
                    }
                    if (!isEmpty)
                    {
                        var fe2NetCircuitIL4List = new List<uint> { fe2Top.Key };
                        queryPrm = PrepareSourceNetworkFeederInnerQuery(circuitNetworkPrm, sourceNetworkCircuitIL4Prm, true);
                        query = "SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM " +
                            " MeasurementParameters WHERE (" + queryPrm + ") AND FetchDataMethodFlag = " + ((byte)FetchingMethodEnum.Historical).ToString() + periodQuery?.ToString();
                        readQuery = new SelectQuery(query);
                        using (var reader = dataAgent.ExecuteReader(readQuery))
                        {
                            BuildElectericalParametersFetching(reader, fe2NetCircuitIL4List, ref result, ref msrPrmSetForInitSyncUtill, ref listOfDics);
                        }
                    }
                }
                if (channels.Count > 0)
                {
                    var queryPrm = PrepareChannelInnerQuery();
                    var query = "SELECT Parameter,Quantity,Interval,SupportChannelType,SupportInstant,FetchingHistoricalPeriod FROM " +
                        " MeasurementParameters WHERE (" + queryPrm + ") AND FetchDataMethodFlag = " + ((byte)FetchingMethodEnum.Historical).ToString() + periodQuery?.ToString();
                    var readQuery = new SelectQuery(query);
                    using (var reader = dataAgent.ExecuteReader(readQuery))
                    {
                        BuildChannelParametersWithoutElectricalParametersFetching(reader, channels, ref result, ref msrPrmSetForInitSyncUtill, ref listOfDics);
                    }
                }
                // Every select has run before the commit, and the filtering below works only on
                // the dictionaries already built in memory.
                dataAgent.CommitTransaction();
                // filterGB tells GetFilteredPrms whether SQL already applied the group filter, and
                // listOfDics is non-null only when it did not.
                result = GetFilteredPrms(groupList, calcBaseList, listOfDics, result, filterGB);
            }
            return result;
        }
        #endregion Queries

    }
}

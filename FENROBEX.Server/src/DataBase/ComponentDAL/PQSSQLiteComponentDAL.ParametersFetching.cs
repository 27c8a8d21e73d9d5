/*
 * Reads and writes the MeasurementParameters table of a SQLite database for the
 * PQSSQLiteComponentDAL partial class. InsertParameters stores a batch of parameter definitions in
 * one multi-value insert, and UpdateDataFetchMethodAllParametersList runs a batch of parameterised
 * updates built from parameter groups. The fetching methods open one SQLiteDataAgent and begin a
 * transaction. For each feeder in feederToTopology they run up to three selects whose name filters
 * come from TopologyParametersUtil, then one select for channel parameters when channels are
 * given; each reader is handed to a builder method that adds the rows to collections passed by
 * ref. The historical overloads keep only rows with FetchDataMethodFlag 2 that pass a period
 * filter, and the second overload also narrows them by group and calculation base, either in SQL
 * or afterwards in memory.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.Configurations.Utils;
using FENROBEX.Server.Managers.DataFetcher;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Turns the parameters into one column-wise batch. Each loop pass appends to all thirteen
        /// lists, so index i of every list belongs to the i-th parameter and the lists always share
        /// one length and order. An empty collection still produces the query, with empty value
        /// lists.
        /// </summary>
        public override void InsertParameters(IEnumerable<ParameterOfUnit> paramCollection)
        {
            ScriptQuery query;
            List<ScriptQuery> LqueryColl = new List<ScriptQuery>();

            List<string> paramName = new List<string>();
            List<byte> quantity = new List<byte>();
            List<string> syncInterval = new List<string>();
            List<byte> isInstant = new List<byte>();
            List<byte> supportFetchMethod = new List<byte>();
            List<byte> fetchMethod = new List<byte>();
            List<byte> isRes2 = new List<byte>();
            List<byte> isRes3 = new List<byte>();
            List<float> fetchPeriod = new List<float>();
            List<float> fetchHistoricalPeriod = new List<float>();
            List<byte> suppotCh = new List<byte>();
            List<byte> prmType = new List<byte>();
            List<string> prmDesc= new List<string>();

            foreach (ParameterOfUnit param in paramCollection)
            {
                paramName.Add(param.ParameterName);
                quantity.Add(param.Quantity);
                syncInterval.Add(param.SyncInterval);
                // Convert.ToByte throws OverflowException for a numeric value outside 0 to 255 and
                // maps a bool to 0 or 1. The explicit (byte) casts on SupportInstant and
                // SupportFetching do not check the range in an unchecked context.
                isInstant.Add((byte)param.SupportInstant);
                supportFetchMethod.Add((byte)param.SupportFetching);
                fetchMethod.Add(Convert.ToByte(param.FetchingMethod));
                fetchPeriod.Add(param.FetchPeriod);
                fetchHistoricalPeriod.Add(param.FetchHistoricalPeriod);
                isRes2.Add(Convert.ToByte(param.IsResolution2));
                isRes3.Add(Convert.ToByte(param.IsResolution3));
                suppotCh.Add(Convert.ToByte(param.SupportChannelType));
                prmType.Add(Convert.ToByte(param.ParamType));
                prmDesc.Add(param.ParamDetails);
            }

            // INSERT OR IGNORE makes SQLite skip a row that would break a uniqueness or primary
            // key constraint instead of failing, so inserting an existing parameter again leaves
            // the stored row as it was. The @names here must match the names given to
            // AddMultiValueParameter below, including the spelling supprotFetchMethod. ParamType
            // is written to the FENROBEXType column.
            query = new ScriptQuery("INSERT OR IGNORE INTO MeasurementParameters "
            + "(Parameter,Quantity,Interval,SupportInstant,SupportFetchingMethod,FetchDataMethodFlag,"
            + "FetchingPeriod,FetchingHistoricalPeriod,Resolution_2,Resolution_3,SupportChannelType,FENROBEXType,Details) VALUES "
            + "(@paramName,@quantity,@syncInterval,@isInstant,@supprotFetchMethod,@fetchMethod,@fetchPeriod,"
            + "@fetchHistoricalPeriod,@isRes2,@isRes3,@supportCh,@prmType,@desc)");

            // The DBDataType given for each list must match its element type: String for the name,
            // interval and details, Byte for the flags and enums, and Float for the two periods.
            query.AddMultiValueParameter("paramName", DBDataType.String, 0, paramName);
            query.AddMultiValueParameter("quantity", DBDataType.Byte, 0, quantity);
            query.AddMultiValueParameter("syncInterval", DBDataType.String, 0, syncInterval);
            query.AddMultiValueParameter("isInstant", DBDataType.Byte, 0, isInstant);
            query.AddMultiValueParameter("supprotFetchMethod", DBDataType.Byte, 0, supportFetchMethod);
            query.AddMultiValueParameter("fetchMethod", DBDataType.Byte, 0, fetchMethod);
            query.AddMultiValueParameter("fetchPeriod", DBDataType.Float, 0, fetchPeriod);
            query.AddMultiValueParameter("fetchHistoricalPeriod", DBDataType.Float, 0, fetchHistoricalPeriod);
            query.AddMultiValueParameter("isRes2", DBDataType.Byte, 0, isRes2);
            query.AddMultiValueParameter("isRes3", DBDataType.Byte, 0, isRes3);
            query.AddMultiValueParameter("supportCh", DBDataType.Byte, 0, suppotCh);
            query.AddMultiValueParameter("prmType", DBDataType.Byte, 0, prmType);
            query.AddMultiValueParameter("desc", DBDataType.String, 0, prmDesc);

            LqueryColl.Add(query);

            // The counter is raised before the agent is created and lowered after the using block
            // has disposed it, so it brackets the time this method holds a SQLiteDataAgent.
            _connectionCounter++;
            using (SQLiteDataAgent sqlDataAgent = new SQLiteDataAgent(base.ConnectionString))
            {
                sqlDataAgent.ExecuteNonQuery(LqueryColl);
            }
            _connectionCounter--;

        }

        /// <summary>
        /// Gets its statements from CreateUpdateQueriesFromParameterAndFetchingMethod, which
        /// returns SQL strings and appends their parameter dictionaries to Lparams through the ref
        /// argument. All statements then run in one ExecuteNonQuery call on a single agent.
        /// </summary>
        public override void UpdateDataFetchMethodAllParametersList(List<ParametersGroupData> groupsOfParameters)
        {
            List<ParameterKeywordsAndFetchingMethod> Lparameters = GetParametersKeywords(groupsOfParameters);

            List<string> strQ            = new List<string>();
            List<Dictionary<string, string>> Lparams = new List<Dictionary<string, string>>();

            foreach (ParameterKeywordsAndFetchingMethod param in Lparameters)
            {
                strQ.AddRange(CreateUpdateQueriesFromParameterAndFetchingMethod(param, ref Lparams));
            }

            List<ScriptQuery> q = new List<ScriptQuery>();
            // Statement i is bound with the dictionary at index i of Lparams, so the helper must
            // add exactly one dictionary per returned string, in the same order. If Lparams is
            // shorter, this loop throws ArgumentOutOfRangeException; extra dictionaries are never
            // read.
            for (int i = 0; i < strQ.Count; i++)
            {
                ScriptQuery query = new ScriptQuery(strQ[i]);
                foreach (KeyValuePair<string, string> item in Lparams[i])
                {
                    query.AddParameter(item.Key, item.Value);
                }
                q.Add(query);
            }

            _connectionCounter++;
            using (SQLiteDataAgent sqlDataAgent = new SQLiteDataAgent(base.ConnectionString))
            {
                sqlDataAgent.ExecuteNonQuery(q);
            }
            _connectionCounter--;
        }

        #region ParametersFetching

        
        /// <summary>
        /// Collects the historical parameters to fetch, keyed by FetchParametersInfo, and fills
        /// msrPrmSetForInitSyncUtill with the rows sorted by their SupportInstant category.
        /// paramsByGroupCalc stays null in this overload, so the builders receive no per-group map.
        /// </summary>
        public override Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetHistoricalMeasuerementParams(
                                                                    Dictionary<uint, ChannelTypeEnum> channels,
                                                                    List<uint> notEmptyFeeders,
                                                                    Dictionary<uint, TopologyEnum> feederToTopology,
                                                                    Dictionary<uint, uint> feederToNetworkMap,
                                                                    float prmInterval,
                                                                    IntervalSynchronized syncEnum,
                                                                    out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            Dictionary<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>> paramsByGroupCalc = null;
            msrPrmSetForInitSyncUtill = new Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>>();

            // All four categories are created up front, so the caller receives every key even when
            // no row matches.
            msrPrmSetForInitSyncUtill.Add(SupportInstantParameterEnum.OnInstantVIF_OnSync, new HashSet<MeasurementParameterBase>());
            msrPrmSetForInitSyncUtill.Add(SupportInstantParameterEnum.OnInstantVIF_OnSync_And_OnInstantPQ, new HashSet<MeasurementParameterBase>());
            msrPrmSetForInitSyncUtill.Add(SupportInstantParameterEnum.OnInstantPQ_OnSync, new HashSet<MeasurementParameterBase>());
            msrPrmSetForInitSyncUtill.Add(SupportInstantParameterEnum.None, new HashSet<MeasurementParameterBase>());

            Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> prmDict = new Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>>();
            HashSet<StandardMeasurementParameter> parameters = new HashSet<StandardMeasurementParameter>();

            StringBuilder strBuild = new StringBuilder();
            // Appends the period conditions for prmInterval and syncEnum to strBuild. The same
            // text is added directly after FetchDataMethodFlag = 2 in every select below, so it
            // must either be empty or begin with its own conjunction.
            FilterHistoricalPrmsByFetchingPeriod(strBuild, prmInterval, syncEnum);

            List<string> prefixes, postfixes, tempPostfixes, tempPrefixes;
            // One agent and one transaction serve all selects of the call. The finally block
            // disposes the agent whether or not the commit is reached.
            SQLiteDataAgent sqlDataAgent = new SQLiteDataAgent(base.ConnectionString);

            try
            {
                sqlDataAgent.OpenConnection();
                sqlDataAgent.BeginTransaction();

                // For each feeder, up to three selects add to prmDict and the category sets. The
                // first matches tempPrefixes and uses the fixed id 1. The second matches
                // tempPostfixes and uses the feeder's network id, and runs only when
                // feederToNetworkMap has one. The third matches prefixes and postfixes and uses
                // the feeder's own id, and runs only when the feeder is in notEmptyFeeders.
                foreach (var feederTopology in feederToTopology)
                {
                    TopologyEnum topology = feederTopology.Value;
                    // A feeder missing from notEmptyFeeders counts as empty.
                    // TopologyParametersUtil also receives that flag, and the feeder-level select
                    // below is skipped for such a feeder.
                    bool isEmpty = !notEmptyFeeders.Contains(feederTopology.Key);

                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topology, isEmpty, out tempPrefixes, out tempPostfixes,
                                                                                    out prefixes, out postfixes);

                    string innerQuery = PrepareSourceNetworkFeederInnerQuery(tempPrefixes);
                    // Reads Parameter, Quantity, Interval, SupportInstant and
                    // FetchingHistoricalPeriod for rows whose name matches innerQuery, whose
                    // FetchDataMethodFlag is 2 and which pass the period text.
                    string queryStr = ("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM "
                                    + "MeasurementParameters WHERE (" + innerQuery + ")"
                                    + " AND FetchDataMethodFlag = 2" + strBuild?.ToString());
                    SelectQuery query = new SelectQuery(queryStr);

                    // Each reader is disposed before the next ExecuteReader call, so only one
                    // reader is open on the connection at a time.
                    using (DbDataReader reader = sqlDataAgent.ExecuteReader(query))
                    {
                        // This select passes the fixed id list {1} instead of a network or feeder
                        // id. It runs again for every feeder, so the builder may receive the same
                        // rows several times.
                        BuildElectericalParametersFetching(reader, new List<uint>() { 1 }, ref prmDict, ref msrPrmSetForInitSyncUtill, ref paramsByGroupCalc);
                    }


                    List<uint> networkList = new List<uint>();
                    // A feeder with no entry in feederToNetworkMap gets no network-level select.
                    if (feederToNetworkMap.TryGetValue(feederTopology.Key, out uint networkId))
                    {
                        networkList.Add(networkId);
                        innerQuery = PrepareSourceNetworkFeederInnerQuery(tempPostfixes, null, true);
                        queryStr = ("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM "
                                    + "MeasurementParameters WHERE (" + innerQuery + ")"
                                    + " AND FetchDataMethodFlag = 2" + strBuild?.ToString());
                        query = new SelectQuery(queryStr);

                        List<StandardMeasurementParameter> lst2 = new List<StandardMeasurementParameter>();
                        using (DbDataReader reader = sqlDataAgent.ExecuteReader(query))
                        {
                            BuildElectericalParametersFetching(reader, networkList, ref prmDict, ref msrPrmSetForInitSyncUtill, ref paramsByGroupCalc);
                        }
                    }

                    if (!isEmpty)
                    {
                        List<uint> feederList = new List<uint>();
                        feederList.Add(feederTopology.Key);

                        innerQuery = PrepareSourceNetworkFeederInnerQuery(prefixes, postfixes, true);
                        queryStr = ("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM "
                                + "MeasurementParameters WHERE (" + innerQuery + ")"
                                + " AND FetchDataMethodFlag = 2" + strBuild?.ToString());

                        query = new SelectQuery(queryStr);
                        using (DbDataReader reader = sqlDataAgent.ExecuteReader(query))
                        {
                            BuildElectericalParametersFetching(reader, feederList, ref prmDict,
                                                               ref msrPrmSetForInitSyncUtill, ref paramsByGroupCalc);
                        }
                    }
                }


                // Channel parameters
                if (channels.Count > 0)
                {
                    // Channel parameters are read once for all channels, after the feeder loop.
                    // This select also returns SupportChannelType, and the builder receives it
                    // together with the channels map. With no channels the select is skipped.
                    string innerQuery = PrepareChannelInnerQuery();
                    string queryStr = "SELECT Parameter,Quantity,Interval,SupportChannelType,SupportInstant,FetchingHistoricalPeriod FROM " +
                                        "MeasurementParameters WHERE (" + innerQuery + ")" +
                                        " AND FetchDataMethodFlag = 2" + strBuild?.ToString();

                    SelectQuery query = new SelectQuery(queryStr);
                    using (DbDataReader reader = sqlDataAgent.ExecuteReader(query))
                    {
                        BuildChannelParametersWithoutElectricalParametersFetching(reader, channels, ref prmDict,
                                                                                  ref msrPrmSetForInitSyncUtill, ref paramsByGroupCalc);
                    }
                }

                // The commit comes after every reader is closed. If any step throws, the commit is
                // skipped and the finally block only disposes the agent.
                sqlDataAgent.CommitTransaction();

            }
            finally
            {
                sqlDataAgent?.Dispose();
            }

            return prmDict;
        }

        /// <summary>
        /// Runs the same fetch as the overload above, then narrows it to the pairs formed by
        /// groupList[i] and calcBaseList[i]. calcBaseList must therefore have at least as many
        /// entries as groupList.
        /// </summary>
        public override Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetHistoricalMeasuerementParams(
                                                                    Dictionary<uint, ChannelTypeEnum> channels,
                                                                    List<uint> notEmptyFeeders,
                                                                    Dictionary<uint, TopologyEnum> feederToTopology,
                                                                    Dictionary<uint, uint> feederToNetworkMap,
                                                                    float prmInterval,
                                                                    IntervalSynchronized syncEnum, List<Group> groupList, List<CalculationBase> calcBaseList,
                                                                    out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            Dictionary<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>> paramsByGroupCalc = null;
            msrPrmSetForInitSyncUtill = new Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>>();

            msrPrmSetForInitSyncUtill.Add(SupportInstantParameterEnum.OnInstantVIF_OnSync, new HashSet<MeasurementParameterBase>());
            msrPrmSetForInitSyncUtill.Add(SupportInstantParameterEnum.OnInstantVIF_OnSync_And_OnInstantPQ, new HashSet<MeasurementParameterBase>());
            msrPrmSetForInitSyncUtill.Add(SupportInstantParameterEnum.OnInstantPQ_OnSync, new HashSet<MeasurementParameterBase>());
            msrPrmSetForInitSyncUtill.Add(SupportInstantParameterEnum.None, new HashSet<MeasurementParameterBase>());

            Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> prmDict = new Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>>();
            HashSet<StandardMeasurementParameter> parameters = new HashSet<StandardMeasurementParameter>();

            StringBuilder strBuild = new StringBuilder();
            FilterHistoricalPrmsByFetchingPeriod(strBuild, prmInterval, syncEnum);
            bool onBroadCast = false;

            // With fewer than 40 groups, the pair filter is written into the SQL of every select.
            // With 40 or more, no SQL filter is added; paramsByGroupCalc is created instead, so
            // the builders receive a map and GetFilteredPrms can filter in memory. onBroadCast
            // records which path was taken.
            if (groupList.Count < 40)
            {
                onBroadCast = true;
                strBuild.Append(" AND (");
                for (int i = 0; i < groupList.Count; i++)
                {
                    // Each pair requires the name to contain the group's string form between
                    // underscores and the calculation base's string form anywhere in it. The
                    // underscores are escaped with a backslash because a bare _ matches any single
                    // character in LIKE. For group G and base C the appended text is (Parameter
                    // LIKE '%\_G\_%' ESCAPE '\' AND Parameter LIKE '%C%') followed by OR and a
                    // space.
                    strBuild.Append("(Parameter LIKE '%\\_" + groupList[i] + "\\_%' ESCAPE '\\' AND Parameter LIKE '%" + calcBaseList[i] + "%') OR ");
                }
                // Drops the trailing "OR " (3 characters) left by the last pair, keeping the space
                // before the closing parenthesis. An empty groupList writes 1=0 instead, so no
                // pair matches.
                if (groupList.Count == 0)
                    strBuild.Append("1=0 OR ");
                strBuild = strBuild.Remove(strBuild.Length - 3, 3);
                strBuild.Append(")");
            }
            else
            {
                paramsByGroupCalc = new Dictionary<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>>();
            }

            List<string> prefixes, postfixes, tempPostfixes, tempPrefixes;
            SQLiteDataAgent sqlDataAgent = new SQLiteDataAgent(base.ConnectionString);
           
            try
            {
                sqlDataAgent.OpenConnection();
                sqlDataAgent.BeginTransaction();

                // Runs the same three selects per feeder as the first overload; on the SQL-filter
                // path each one also carries the group filter.
                foreach (var feederTopology in feederToTopology)
                {
                    TopologyEnum topology = feederTopology.Value;
                    bool isEmpty = !notEmptyFeeders.Contains(feederTopology.Key);

                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topology, isEmpty, out tempPrefixes, out tempPostfixes, 
                                                                                    out prefixes, out postfixes);

                    string innerQuery = PrepareSourceNetworkFeederInnerQuery(tempPrefixes);
                    string queryStr = ("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM " 
                                    + "MeasurementParameters WHERE (" + innerQuery + ")" 
                                    + " AND FetchDataMethodFlag = 2" + strBuild?.ToString());
                    SelectQuery query = new SelectQuery(queryStr);

                    using (DbDataReader reader = sqlDataAgent.ExecuteReader(query))
                    {
                        // The fixed id list {1} is used here as in the first overload, and the
                        // group filter does not change which ids are passed.
                        BuildElectericalParametersFetching(reader, new List<uint>() { 1 }, ref prmDict, ref msrPrmSetForInitSyncUtill, ref paramsByGroupCalc);
                    }


                    List<uint> networkList = new List<uint>();
                    if (feederToNetworkMap.TryGetValue(feederTopology.Key, out uint networkId))
                    {
                        networkList.Add(networkId);
                        innerQuery = PrepareSourceNetworkFeederInnerQuery(tempPostfixes, null, true);
                        queryStr = ("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM "
                                    + "MeasurementParameters WHERE (" + innerQuery + ")"
                                    + " AND FetchDataMethodFlag = 2" + strBuild?.ToString());
                        query = new SelectQuery(queryStr);

                        List<StandardMeasurementParameter> lst2 = new List<StandardMeasurementParameter>();
                        using (DbDataReader reader = sqlDataAgent.ExecuteReader(query)) 
                        {
                            BuildElectericalParametersFetching(reader, networkList, ref prmDict, ref msrPrmSetForInitSyncUtill, ref paramsByGroupCalc);
                        }
                    }

                    if (!isEmpty)
                    {
                        List<uint> feederList = new List<uint>();
                        feederList.Add(feederTopology.Key);

                        innerQuery = PrepareSourceNetworkFeederInnerQuery(prefixes, postfixes, true);
                        queryStr = ("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM "
                            + "MeasurementParameters WHERE (" + innerQuery + ")"
                            + " AND FetchDataMethodFlag = 2" + strBuild?.ToString());

                        query = new SelectQuery(queryStr);
                        using (DbDataReader reader = sqlDataAgent.ExecuteReader(query))
                        {
                            BuildElectericalParametersFetching(reader, feederList, ref prmDict,
                                                               ref msrPrmSetForInitSyncUtill, ref paramsByGroupCalc);
                        }
                    }
                }


                // Channel parameters
                if (channels.Count > 0)
                {
                    // The channel select carries the same period text and, on the SQL-filter path,
                    // the same group filter as the feeder selects.
                    string innerQuery = PrepareChannelInnerQuery();
                    string queryStr = "SELECT Parameter,Quantity,Interval,SupportChannelType,SupportInstant,FetchingHistoricalPeriod FROM " +
                                        "MeasurementParameters WHERE (" + innerQuery + ")" +
                                        " AND FetchDataMethodFlag = 2" + strBuild?.ToString();
                    
                    SelectQuery query = new SelectQuery(queryStr);
                    using (DbDataReader reader = sqlDataAgent.ExecuteReader(query))
                    {
                        BuildChannelParametersWithoutElectricalParametersFetching(reader, channels, ref prmDict, 
                                                                                  ref msrPrmSetForInitSyncUtill, ref paramsByGroupCalc);
                    }
                }

                // Committed before filtering, because GetFilteredPrms works only on rows already
                // in memory.
                sqlDataAgent.CommitTransaction();

                // Receives paramsByGroupCalc, which is null on the SQL-filter path and is the map
                // created above on the in-memory path; its result replaces prmDict.
                // msrPrmSetForInitSyncUtill is not passed, so on the in-memory path its sets still
                // hold rows for every group.
                prmDict = GetFilteredPrms(groupList, calcBaseList, paramsByGroupCalc, prmDict, onBroadCast);
            }
            finally
            {
                sqlDataAgent?.Dispose();
            }

            return prmDict;
        }

        /// <summary>
        /// Collects the parameters whose FetchDataMethodFlag is 4, or 7 when isNoneAndDelete is
        /// true. It uses the same feeder, network and channel selects as the historical fetch, with
        /// no period or group filter, and reads only Parameter, Quantity and Interval, plus
        /// SupportChannelType for channels. All rows go into one HashSet, so a parameter found by
        /// several selects is kept once when the copies compare equal.
        /// </summary>
        public override HashSet<StandardMeasurementParameter> GetParametersForRecalcRes1(
                                                                    Dictionary<uint, ChannelTypeEnum> channels,
                                                                    List<uint> notEmptyFeeders,                                                                   
                                                                    Dictionary<uint, TopologyEnum> feederToTopology,
                                                                    Dictionary<uint, uint> feederToNetworkMap,
                                                                    bool isNoneAndDelete = false)
        {
            HashSet<StandardMeasurementParameter> parameters = new HashSet<StandardMeasurementParameter>();
            SelectQuery query = null;
            List<string> prefixes, postfixes, tempPostfixes, tempPrefixes;

            int fetchingMethod = 4;
            if(isNoneAndDelete)
            {
                fetchingMethod = 7;
            }

            // Unlike the historical fetches, this method brackets its agent with
            // _connectionCounter. The counter is lowered only after the finally block has disposed
            // the agent.
            _connectionCounter++;
            SQLiteDataAgent sqlDataAgent = new SQLiteDataAgent(base.ConnectionString);
            
            try
            {
                sqlDataAgent.OpenConnection();
                sqlDataAgent.BeginTransaction();
                foreach (var feederTopology in feederToTopology)
                {
                    bool isEmpty = !notEmptyFeeders.Contains(feederTopology.Key);
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(feederTopology.Value, isEmpty, out tempPrefixes, out tempPostfixes,
                                                                                    out prefixes, out postfixes);
                    
                    string innerQuery = PrepareSourceNetworkFeederInnerQuery(tempPrefixes);
                    // Uses the same fixed id 1 as the historical fetch. The flag value is the only
                    // condition beside the name match.
                    query = new SelectQuery("SELECT Parameter,Quantity,Interval FROM MeasurementParameters WHERE (" + 
                                             innerQuery + ") AND FetchDataMethodFlag =" + fetchingMethod.ToString());
                    using (DbDataReader reader = sqlDataAgent.ExecuteReader(query))
                    {
                        BuildElectericalParameters(reader, new List<uint>() { 1 }, ref parameters);
                    }


                    List<uint> networkList = new List<uint>();
                    // As above, the network-level select runs only when the feeder has a network
                    // in feederToNetworkMap.
                    if (feederToNetworkMap.TryGetValue(feederTopology.Key, out uint networkId))
                    {
                        networkList.Add(networkId);
                        innerQuery = PrepareSourceNetworkFeederInnerQuery(tempPostfixes, null, true);
                        query = new SelectQuery("SELECT Parameter,Quantity,Interval FROM MeasurementParameters WHERE (" +
                                                 innerQuery + ") AND FetchDataMethodFlag =" + fetchingMethod.ToString());

                        using (DbDataReader reader = sqlDataAgent.ExecuteReader(query))
                        {
                            BuildElectericalParameters(reader, networkList, ref parameters);
                        }
                    }

                    // Empty feeders get no feeder-level select, so their own parameters are not
                    // collected.
                    if (!isEmpty)
                    {
                        List<uint> feederList = new List<uint>();
                        feederList.Add(feederTopology.Key);
                        StringBuilder strBuild = new StringBuilder();
                        
                        innerQuery = PrepareSourceNetworkFeederInnerQuery(prefixes, postfixes, true);

                        query = new SelectQuery("SELECT Parameter,Quantity,Interval FROM MeasurementParameters WHERE (" +
                                                innerQuery + ") AND FetchDataMethodFlag =" + fetchingMethod.ToString());
                        using (DbDataReader reader = sqlDataAgent.ExecuteReader(query))
                        {
                            BuildElectericalParameters(reader, feederList, ref parameters);
                        }
                    }
                }

                // With no channels the channel select is skipped. Channel rows go into the same
                // set as the feeder rows.
                if (channels.Count > 0)
                {
                    string innerQuery = PrepareChannelInnerQuery();
                    query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportChannelType FROM MeasurementParameters WHERE (" +
                                             innerQuery + ") AND FetchDataMethodFlag =" + fetchingMethod.ToString());
                    using (DbDataReader reader = sqlDataAgent.ExecuteReader(query))
                    {
                        BuildChannelParametersWithoutElectricalParameters(reader, channels, ref parameters);
                    }
                }

                // The commit follows the last reader; the set is returned only when no step has
                // thrown.
                sqlDataAgent.CommitTransaction();
            }
            finally
            {
                sqlDataAgent?.Dispose();
            }
            _connectionCounter--;

            return parameters;
        }


        #endregion

    }
}

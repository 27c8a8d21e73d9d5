/*
 * Collects, from the measurement-parameters table, the parameters that a recalculation or a
 * historical periodic fetch must read for a set of feeders, their topologies and networks, and a
 * set of channels. Each method opens one SQL connection and one transaction. For every feeder it
 * runs up to three SELECTs: a feeder query, a network query when the feeder maps to a network, and
 * a connect query when the feeder is listed in notEmptyFeeders. It then runs one channel query
 * when any channels are given. Topology prefixes and postfixes from TopologyParametersUtil become
 * WHERE text through PrepareSourceNetworkFeederInnerQuery or PrepareChannelInnerQuery, and each
 * reader goes to a Build method that adds rows by ref into a collection shared by every query of
 * the call.
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.Configurations.Utils;
using FENROBEX.Server.Managers.DataFetcher;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        #region GetParameters For ReCalc and historical periodic

        /// <summary>
        /// Returns historical-fetch parameters keyed by FetchParametersInfo, and through the out
        /// argument fills Channel and Network sets. Only rows whose FetchDataMethodFlag equals
        /// Historical are read, narrowed further by a period filter derived from prmInterval and
        /// syncEnum and by the group/calc filter. Every Build...Fetching call receives the same
        /// serverParamSet, out dictionary and temp store by ref.
        /// </summary>
        public override Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetHistoricalMeasuerementParams(
            Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap,
            float prmInterval, IntervalSynchronized syncEnum, List<Group> groupList, List<CalculationBase> calcBaseList,
            out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            // Stays null when the group/calc filter goes into SQL. With 40 or more pairs it
            // becomes the in-memory store that the Build calls fill, keyed by fetch info, group
            // and calculation base, for GetFilteredPrms to pick from.
            Dictionary<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>> calcParamDictTemp = null;
            // Result being built: every Build...Fetching call adds to it by ref, and
            // GetFilteredPrms may replace it before it is returned.
            Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> serverParamSet = new Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>>();
            HashSet<StandardMeasurementParameter> msrParamsForCalc = new HashSet<StandardMeasurementParameter>();
            // Both keys are created up front, so the Build...Fetching calls receive a dictionary
            // whose Channel and Network sets already exist.
            msrPrmSetForInitSyncUtill = new Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.Channel] = new HashSet<MeasurementParameterBase>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.Network] = new HashSet<MeasurementParameterBase>();

            // Shared WHERE suffix appended unchanged to every SELECT below, so the period and
            // group conditions apply to feeder, network, connect and channel queries alike.
            var intParamTimesInnerQuery = new StringBuilder();

            // Writes the fetching-period condition, derived from prmInterval and syncEnum, into
            // the suffix before any group clause is added.
            FilterHistoricalPrmsByFetchingPeriod(intParamTimesInnerQuery, prmInterval, syncEnum);

            bool whereConditionNeeded = false;
            #region filter by calc when it is worth it
            // With fewer than 40 group/calc pairs the filter is done in SQL as one OR of LIKE
            // pairs. At 40 or more the SQL carries no group clause, and rows are collected into
            // calcParamDictTemp so they can be selected in memory afterwards, which keeps the
            // query text from growing with the list.
            if (groupList.Count < 40)
            {
                whereConditionNeeded = true;
                intParamTimesInnerQuery.Append(" AND (");
                for (int i = 0; i < groupList.Count; i++)
                {
                    // groupList and calcBaseList are paired by index, so calcBaseList needs at
                    // least as many entries as groupList. [_] is a literal underscore in SQL
                    // Server LIKE, so a row matches when its Parameter contains the group's text
                    // between two underscores and the calc base's text anywhere. Each term ends
                    // with "OR " so the trim below can drop the last one.
                    intParamTimesInnerQuery.Append("(Parameter LIKE '%[_]").Append(groupList[i]).Append("[_]%' AND Parameter LIKE '%").Append(calcBaseList[i]).Append("%') OR ");
                }
                // Without this, an empty list would leave " AND (" followed by nothing. "1=0"
                // makes the clause match no rows instead: " AND (1=0 OR " trims to " AND (1=0 )".
                if (groupList.Count == 0)
                    intParamTimesInnerQuery.Append("1=0 OR ");
                // Drops the last three characters, the trailing "OR ", before closing the bracket.
                // With two pairs, " AND ((a) OR (b) OR " becomes " AND ((a) OR (b) )".
                intParamTimesInnerQuery = intParamTimesInnerQuery.Remove(intParamTimesInnerQuery.Length - 3, 3);
                intParamTimesInnerQuery.Append(")");
            }
            else
            {
                calcParamDictTemp = new Dictionary<FetchParametersInfo, Dictionary<Group, Dictionary<CalculationBase, List<MeasurementParameterBase>>>>();
            }
            #endregion

            // One connection and one transaction cover every query of the call. The commit comes
            // only after all readers have been consumed.
            using (var db = new SqlDataAgent(ConnectionString))
            {
                db.OpenConnection();
                db.BeginTransaction();

                // Each feeder contributes up to three queries, and all of their readers feed the
                // same collections.
                foreach (var feederToTopologyItem in feederToTopology)
                {
                    var topo = feederToTopologyItem.Value;
                    #region GetParamPrefixPostfix
                    // A feeder absent from notEmptyFeeders counts as same-network. That choice
                    // changes the prefixes and postfixes returned below and skips the connect
                    // query.
                    bool isSameNetwork = !notEmptyFeeders.Contains(feederToTopologyItem.Key);
                    List<string> feederPrefixes, sourcePrefixes, feederPostfixes, sourcePostfixes;
                    // Out order here is sourcePostfixes, feederPostfixes, sourcePrefixes,
                    // feederPrefixes. The first list builds the feeder query, the second builds
                    // the network query, and the two prefix lists together build the connect
                    // query.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topo, isSameNetwork, out sourcePostfixes, out feederPostfixes, out sourcePrefixes, out feederPrefixes);
                    string electricalFeederQueryCondition = PrepareSourceNetworkFeederInnerQuery(sourcePostfixes, null, false);
                    #endregion
                    #region feeder parameters (post cahnges)
                    var selectInnerQueryFeeder = $"SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM " +
                        $" {MEASUREMENT_PARAMS} " +
                        $" WHERE ({electricalFeederQueryCondition}) AND FetchDataMethodFlag = {(int)FetchParameterDataMethod.Historical}" + intParamTimesInnerQuery;
                    var selectIntroQueryFeeder = new SelectQuery(selectInnerQueryFeeder);
                    // Feeder-side rows are built with a fixed id of 1, not the feeder key. Network
                    // rows get the mapped network number, and connect rows get the feeder key.
                    var feeders = new List<uint> { 1 };
                    using (var reader = db.ExecuteReader(selectIntroQueryFeeder))
                        BuildElectericalParametersFetching(reader, feeders, ref serverParamSet, ref msrPrmSetForInitSyncUtill, ref calcParamDictTemp);
                    #endregion
                    #region Network parameters (post changes)
                    // Holds at most one network number, which is added only when the feeder is
                    // mapped.
                    var networks = new List<uint>();
                    #region Network info
                    uint networkNum;
                    // The network query runs only for feeders present in feederToNetworkMap.
                    // Unmapped feeders get feeder rows and, when listed in notEmptyFeeders,
                    // connect rows.
                    if (feederToNetworkMap.TryGetValue(feederToTopologyItem.Key, out networkNum))
                    {
                        networks.Add(networkNum);

                        string electricalSourceNetworkQueryCondition = PrepareSourceNetworkFeederInnerQuery(feederPostfixes, null, true);

                        string selectInnerQuerySource = $"SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM " +
                        $" {MEASUREMENT_PARAMS} " +
                        $" WHERE ({electricalSourceNetworkQueryCondition}) AND FetchDataMethodFlag = {(int)FetchParameterDataMethod.Historical}" + intParamTimesInnerQuery;
                        var selectIntroQuerySource = new SelectQuery(selectInnerQuerySource);
                        var rpListSource = new List<StandardMeasurementParameter>();
                        using (var reader = db.ExecuteReader(selectIntroQuerySource))
                            BuildElectericalParametersFetching(reader, networks, ref serverParamSet, ref msrPrmSetForInitSyncUtill, ref calcParamDictTemp);
                    }

                    #endregion
                    #region Connect

                    // Connect rows are read only for feeders listed in notEmptyFeeders. They match
                    // on source and feeder prefixes together and are built with the feeder key.
                    if (!isSameNetwork)
                    {
                        var connectSource = new List<uint>();
                        connectSource.Add(feederToTopologyItem.Key);

                        string electricalConnectQueryCondition = PrepareSourceNetworkFeederInnerQuery(sourcePrefixes, feederPrefixes, true);

                        string selectInnerQueryConnect = $"SELECT Parameter,Quantity,Interval,SupportInstant,FetchingHistoricalPeriod FROM " +
                        $" {MEASUREMENT_PARAMS} " +
                        $" WHERE ({electricalConnectQueryCondition}) AND FetchDataMethodFlag = {(int)FetchParameterDataMethod.Historical}" + intParamTimesInnerQuery;
                        var selectIntroQueryConnect = new SelectQuery(selectInnerQueryConnect);
                        using (var reader = db.ExecuteReader(selectIntroQueryConnect))
                            BuildElectericalParametersFetching(reader, connectSource, ref serverParamSet, ref msrPrmSetForInitSyncUtill, ref calcParamDictTemp);
                    }
                    #endregion

                }
                #endregion
                #region Channels

                // Channel rows are read once per call, not per feeder, and only when channels were
                // given. This query also selects SupportChannelType, which the channel builder
                // reads alongside the channels map.
                if (channels.Count > 0)
                {
                    string electricalChannelQueryCondition = PrepareChannelInnerQuery();
                    string selectInnerQueryChannel = $"SELECT Parameter,Quantity,Interval,SupportChannelType,SupportInstant,FetchingHistoricalPeriod FROM " +
                    $" {MEASUREMENT_PARAMS} " +
                    $" WHERE ({electricalChannelQueryCondition}) AND FetchDataMethodFlag = {(int)FetchParameterDataMethod.Historical}" + intParamTimesInnerQuery;
                    var selectIntroQueryChannel = new SelectQuery(selectInnerQueryChannel);

                    using (var reader = db.ExecuteReader(selectIntroQueryChannel))
                        BuildChannelParametersWithoutElectricalParametersFetching(reader, channels, ref serverParamSet, ref msrPrmSetForInitSyncUtill, ref calcParamDictTemp);
                }
                #endregion
                // The commit happens before filtering, so GetFilteredPrms works on collected data
                // only. It receives the in-memory store (null when SQL already filtered) and the
                // flag telling which case applies.
                db.CommitTransaction();
                serverParamSet = GetFilteredPrms(groupList, calcBaseList, calcParamDictTemp, serverParamSet, whereConditionNeeded);
            }

            return serverParamSet;
        }

        /// <summary>
        /// Returns the parameters whose FetchDataMethodFlag equals the chosen value, gathered into
        /// one HashSet from the feeder, network, connect and channel queries, with no period or
        /// group filter.
        /// </summary>
        public override HashSet<StandardMeasurementParameter> GetParametersForRecalcRes1(Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, bool isNoneAndDelete = false)
        {
            var rpList = new HashSet<StandardMeasurementParameter>();
            SelectQuery selectQuery = null;
            // The queries test the flag with equality, not a bit test. By default only rows
            // flagged exactly DeleteOnInserted match; with isNoneAndDelete, only rows whose flag
            // is exactly the OR of OnInterval, Historical and DeleteOnInserted match.
            var fetchDataMethodFlags = (int)FetchParameterDataMethod.DeleteOnInserted;
            if (isNoneAndDelete) //true in case of isActive is false
                fetchDataMethodFlags = (int)(FetchParameterDataMethod.OnInterval | FetchParameterDataMethod.Historical | FetchParameterDataMethod.DeleteOnInserted);

            // Raised before the connection is created and lowered after the using block has
            // disposed it, so it counts uses of the connection in progress.
            _connectionCounter++;
            using (var db = new SqlDataAgent(ConnectionString))
            {
                db.OpenConnection();
                db.BeginTransaction();

                // Same per-feeder pattern as the historical method, but every query ends with the
                // flag equality instead of the period and group suffix.
                foreach (var feederToTopologyItem in feederToTopology)
                {
                    bool isSameNetwork = !notEmptyFeeders.Contains(feederToTopologyItem.Key);
                    var topo = feederToTopologyItem.Value;

                    #region GetParamPrefixPostfix
                    List<string> feederPrefixes, sourcePrefixes, feederPostfixes, sourcePostfixes;
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topo, isSameNetwork, out sourcePostfixes, out feederPostfixes, out sourcePrefixes, out feederPrefixes);
                    string electricalFeederQueryCondition = PrepareSourceNetworkFeederInnerQuery(sourcePostfixes, null, false);
                    #endregion
                    #region feeder parameters
                    // selectQuery is reassigned for each query, and each instance is executed
                    // right after it is built.
                    selectQuery = new SelectQuery($"SELECT Parameter,Quantity,Interval FROM {MEASUREMENT_PARAMS} WHERE ({electricalFeederQueryCondition}) AND FetchDataMethodFlag ={fetchDataMethodFlags}");

                    var feeders = new List<uint> { 1 };
                    using (var reader = db.ExecuteReader(selectQuery))
                        BuildElectericalParameters(reader, feeders, ref rpList);
                    #endregion
                    #region Network parameters (post changes)
                    var networks = new List<uint>();
                    #region Network info
                    uint networkNum;
                    // Network rows are read only for feeders that have a network number, and they
                    // are built with that number.
                    if (feederToNetworkMap.TryGetValue(feederToTopologyItem.Key, out networkNum))
                    {
                        networks.Add(networkNum);

                        string electricalSourceNetworkQueryCondition = PrepareSourceNetworkFeederInnerQuery(feederPostfixes, null, true);

                        selectQuery = new SelectQuery($"SELECT Parameter,Quantity,Interval FROM {MEASUREMENT_PARAMS} WHERE ({electricalSourceNetworkQueryCondition}) AND FetchDataMethodFlag ={fetchDataMethodFlags}");

                        using (var reader = db.ExecuteReader(selectQuery))
                            BuildElectericalParameters(reader, networks, ref rpList);
                    }

                    #endregion
                    #region Connect
                    //non manegd feeders
                    if (!isSameNetwork)
                    {
                        var connectSource = new List<uint>();
                        // Connect rows are built with the feeder key, unlike the feeder query,
                        // which always uses 1.
                        connectSource.Add(feederToTopologyItem.Key);
                        var sb = new StringBuilder();

                        string electricalConnectQueryCondition = PrepareSourceNetworkFeederInnerQuery(sourcePrefixes, feederPrefixes, true);

                        selectQuery = new SelectQuery($"SELECT Parameter,Quantity,Interval FROM {MEASUREMENT_PARAMS} WHERE ({electricalConnectQueryCondition}) AND FetchDataMethodFlag ={fetchDataMethodFlags}");

                        using (var reader = db.ExecuteReader(selectQuery))
                            BuildElectericalParameters(reader, connectSource, ref rpList);
                    }
                    #endregion
                }
                #endregion
                #region Channels
                // One channel query per call, reading SupportChannelType for the channel builder.
                if (channels.Count > 0)
                {
                    string electricalChannelQueryCondition = PrepareChannelInnerQuery();
                    selectQuery = new SelectQuery($"SELECT Parameter,Quantity,Interval,SupportChannelType FROM {MEASUREMENT_PARAMS} WHERE ({electricalChannelQueryCondition}) AND FetchDataMethodFlag ={fetchDataMethodFlags}");
                    using (var reader = db.ExecuteReader(selectQuery))
                        BuildChannelParametersWithoutElectricalParameters(reader, channels, ref rpList);
                }
                #endregion
                db.CommitTransaction();
            }
            _connectionCounter--;
            return rpList;
        }

        /// <summary>
        /// Overload that narrows results to the given group/calc pairs instead of filtering on
        /// FetchDataMethodFlag; its queries carry no flag condition. Below 40 pairs, rows go
        /// straight into rpList. Otherwise they go into rpDict, and only the requested pairs are
        /// copied into rpList after the connection closes.
        /// </summary>
        public override HashSet<StandardMeasurementParameter> GetParametersForRecalcRes1(Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, List<Group> groupList, List<CalculationBase> calcBaseList)
        {
            var rpList = new HashSet<StandardMeasurementParameter>();
            Dictionary<Group, Dictionary<CalculationBase, List<StandardMeasurementParameter>>> rpDict = null;
            SelectQuery selectQuery = null;

            bool whereConditionNeeded = false;
            // Stays null at 40 or more pairs. It then interpolates as empty text, so each WHERE
            // reduces to the topology condition alone.
            string gcCondition = null;
            var sb = new StringBuilder();
            #region filter by calc when it is worth it
            if (groupList.Count < 40)
            {
                whereConditionNeeded = true;
                sb.Append(" AND (");
                for (int i = 0; i < groupList.Count; i++)
                {
                    sb.Append("(Parameter LIKE '%[_]").Append(groupList[i]).Append("[_]%' AND Parameter LIKE '%").Append(calcBaseList[i]).Append("%') OR ");
                }
                if (groupList.Count == 0)
                    sb.Append("1=0 OR ");
                // Same trim as in the historical method: removes the trailing "OR " so the clause
                // closes as " AND ((a) OR (b) )".
                sb = sb.Remove(sb.Length - 3, 3);
                sb.Append(")");
                gcCondition = sb.ToString();
            }
            else
            {
                // Holds every row keyed by group, then by calculation base. It is filled by the
                // dictionary overloads of the Build methods and read by the union step after the
                // queries.
                rpDict = new Dictionary<Group, Dictionary<CalculationBase, List<StandardMeasurementParameter>>>();
            }
            #endregion


            using (var db = new SqlDataAgent(ConnectionString))
            {
                db.OpenConnection();
                db.BeginTransaction();

                foreach (var feederToTopologyItem in feederToTopology)
                {
                    bool isSameNetwork = !notEmptyFeeders.Contains(feederToTopologyItem.Key);
                    var topo = feederToTopologyItem.Value;

                    #region GetParamPrefixPostfix
                    List<string> feederPrefixes, sourcePrefixes, feederPostfixes, sourcePostfixes;
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topo, isSameNetwork, out sourcePostfixes, out feederPostfixes, out sourcePrefixes, out feederPrefixes);
                    string electricalFeederQueryCondition = PrepareSourceNetworkFeederInnerQuery(sourcePostfixes, null, false);
                    #endregion
                    #region feeder parameters
                    // The outer brackets wrap the topology condition and the optional " AND (...)"
                    // group clause together.
                    selectQuery = new SelectQuery($"SELECT Parameter,Quantity,Interval FROM {MEASUREMENT_PARAMS} WHERE (({electricalFeederQueryCondition}) {gcCondition})");

                    var feeders = new List<uint> { 1 };
                    using (var reader = db.ExecuteReader(selectQuery))
                    {
                        // whereConditionNeeded picks the Build overload here and in every query
                        // below. Rows go to rpList when SQL already filtered and to rpDict
                        // otherwise, so both choices must stay in step with how gcCondition was
                        // set.
                        if (whereConditionNeeded)
                            BuildElectericalParameters(reader, feeders, ref rpList);
                        else
                            BuildElectericalParameters(reader, feeders, ref rpDict);
                    }
                    #endregion
                    #region Network parameters (post changes)
                    var networks = new List<uint>();
                    #region Network info
                    uint networkNum;
                    if (feederToNetworkMap.TryGetValue(feederToTopologyItem.Key, out networkNum))
                    {
                        networks.Add(networkNum);

                        string electricalSourceNetworkQueryCondition = PrepareSourceNetworkFeederInnerQuery(feederPostfixes, null, true);

                        selectQuery = new SelectQuery($"SELECT Parameter,Quantity,Interval FROM  {MEASUREMENT_PARAMS}  WHERE (({electricalSourceNetworkQueryCondition}) {gcCondition})");

                        using (var reader = db.ExecuteReader(selectQuery))
                        {
                            if (whereConditionNeeded)
                                BuildElectericalParameters(reader, networks, ref rpList);
                            else
                                BuildElectericalParameters(reader, networks, ref rpDict);
                        }
                    }
                    #endregion
                    #region Connect
                    //non manegd feeders
                    if (!isSameNetwork)
                    {
                        var connectSource = new List<uint>();
                        connectSource.Add(feederToTopologyItem.Key);
                        sb = new StringBuilder();

                        string electricalConnectQueryCondition = PrepareSourceNetworkFeederInnerQuery(sourcePrefixes, feederPrefixes, true);

                        selectQuery = new SelectQuery($"SELECT Parameter,Quantity,Interval FROM  {MEASUREMENT_PARAMS}  WHERE (({electricalConnectQueryCondition}) {gcCondition})");

                        using (var reader = db.ExecuteReader(selectQuery))
                        {
                            if (whereConditionNeeded)
                                BuildElectericalParameters(reader, connectSource, ref rpList);
                            else
                                BuildElectericalParameters(reader, connectSource, ref rpDict);
                        }
                    }
                    #endregion

                }

                #endregion
                #region Channels
                // The channel query uses the same group clause and the same rpList-or-rpDict
                // choice as the feeder queries.
                if (channels.Count > 0)
                {
                    string electricalChannelQueryCondition = PrepareChannelInnerQuery();
                    selectQuery = new SelectQuery($"SELECT Parameter,Quantity,Interval,SupportChannelType FROM  {MEASUREMENT_PARAMS}  WHERE (({electricalChannelQueryCondition}) {gcCondition})");
                    using (var reader = db.ExecuteReader(selectQuery))
                    {
                        if (whereConditionNeeded)
                            BuildChannelParametersWithoutElectricalParameters(reader, channels, ref rpList);
                        else
                            BuildChannelParametersWithoutElectricalParameters(reader, channels, ref rpDict);
                    }
                }
                #endregion

                db.CommitTransaction();
            }
            // Runs only in the in-memory case. For each index pair, it looks up the group and then
            // the calculation base in rpDict and unions that list into rpList. A pair with no rows
            // adds nothing, and repeated pairs or shared parameters collapse in the HashSet.
            if (!whereConditionNeeded)
            {
                #region UnionWithAllGroupCalc

                List<StandardMeasurementParameter> curPrmList;
                Dictionary<CalculationBase, List<StandardMeasurementParameter>> listDict;
                for (int i = 0; i < groupList.Count; i++)
                {
                    if (rpDict.TryGetValue(groupList[i], out listDict) && listDict.TryGetValue(calcBaseList[i], out curPrmList))
                    {
                        rpList.UnionWith(curPrmList);
                    }
                }
                #endregion
            }
            // In the SQL-filtered case rpList was filled directly by the Build calls and is
            // already complete.
            return rpList;
        }

        /// <summary>
        /// Returns parameter names as strings for the requested resolution. It reads rows whose
        /// FetchDataMethodFlag is not None and whose resolution test equals OnInterval. Each Build
        /// call also receives resolutionNum and intervalSynchronized.
        /// </summary>
        public override HashSet<string> GetParametersForRecalcRes(Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, byte resolutionNum, IntervalSynchronized intervalSynchronized = IntervalSynchronized.IS15MIN)
        {
            // Names collected from all queries. Being strings in a HashSet, the same name found
            // for several feeders is kept once.
            HashSet<string> calcGroupParametersSet = new HashSet<string>();
            Dictionary<uint, Tuple<TagConfigEnum, string>> uniqueRulesIdsWithOrigin = new Dictionary<uint, Tuple<TagConfigEnum, string>>();

            SelectQuery selectQuery = null;
            // For resolutions other than 2 and 3, the text becomes " AND 1 = " followed by
            // OnInterval's integer value. That compares two constants and reads no column. For 2
            // or 3 it tests Resolution_2 or Resolution_3 against that value.
            string fetchDataMethodFlagsCondition = " AND 1 = ";

            if (resolutionNum == 2)
            {
                fetchDataMethodFlagsCondition = " AND Resolution_2 = ";
            }
            else if (resolutionNum == 3)
            {
                fetchDataMethodFlagsCondition = " AND Resolution_3 = ";
            }

            _connectionCounter++;
            using (var db = new SqlDataAgent(ConnectionString))
            {
                db.OpenConnection();
                db.BeginTransaction();

                foreach (var feederToTopologyItem in feederToTopology)
                {
                    var topo = feederToTopologyItem.Value;
                    bool isSameNetwork = !notEmptyFeeders.Contains(feederToTopologyItem.Key);
                    #region GetParamPrefixPostfix
                    List<string> feederPrefixes, sourcePrefixes, feederPostfixes, sourcePostfixes;
                    // Here the first out list is stored as feederPostfixes and the second as
                    // sourcePostfixes, the reverse of the other methods' names. By position, the
                    // same lists still drive the feeder and network queries.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topo, isSameNetwork, out feederPostfixes, out sourcePostfixes, out sourcePrefixes, out feederPrefixes);
                    string electricalFeederQueryCondition = PrepareSourceNetworkFeederInnerQuery(feederPostfixes, null, false);
                    #endregion
                    #region feeder parameters
                    // With resolutionNum 2 the condition reads "FetchDataMethodFlag <>{None} AND
                    // Resolution_2 = {OnInterval}", with the enum values inserted as integers.
                    selectQuery = new SelectQuery($"SELECT Parameter,Quantity,Interval FROM {MEASUREMENT_PARAMS} WHERE ({electricalFeederQueryCondition}) AND FetchDataMethodFlag <>{(int)FetchParameterDataMethod.None}{fetchDataMethodFlagsCondition}{(int)FetchParameterDataMethod.OnInterval}");
                    var feeders = new List<uint> { 1 };
                    using (var reader = db.ExecuteReader(selectQuery))
                        BuildElectericalParameters(reader, feeders, resolutionNum, intervalSynchronized, ref calcGroupParametersSet);
                    #endregion
                    #region Network parameters (post changes)
                    var networks = new List<uint>();
                    #region Network info
                    uint networkNum;
                    // Network rows are read only when the feeder is mapped, and they are built
                    // with the mapped network number.
                    if (feederToNetworkMap.TryGetValue(feederToTopologyItem.Key, out networkNum))
                    {
                        networks.Add(networkNum);

                        string electricalSourceNetworkQueryCondition = PrepareSourceNetworkFeederInnerQuery(sourcePostfixes, null, true);

                        selectQuery = new SelectQuery($"SELECT Parameter,Quantity,Interval FROM {MEASUREMENT_PARAMS} WHERE ({electricalSourceNetworkQueryCondition}) AND FetchDataMethodFlag <>{(int)FetchParameterDataMethod.None}{fetchDataMethodFlagsCondition}{(int)FetchParameterDataMethod.OnInterval}");

                        var rpListSource = new List<StandardMeasurementParameter>();
                        using (var reader = db.ExecuteReader(selectQuery))
                            BuildElectericalParameters(reader, networks, resolutionNum, intervalSynchronized, ref calcGroupParametersSet);
                    }

                    #endregion
                    #region Connect
                    //non manegd feeders
                    if (!isSameNetwork)
                    {
                        var connectSource = new List<uint>();
                        // Connect rows, read only for feeders in notEmptyFeeders, are built with
                        // the feeder key.
                        connectSource.Add(feederToTopologyItem.Key);

                        string electricalConnectQueryCondition = PrepareSourceNetworkFeederInnerQuery(sourcePrefixes, feederPrefixes, true);

                        selectQuery = new SelectQuery($"SELECT Parameter,Quantity,Interval FROM {MEASUREMENT_PARAMS} WHERE ({electricalConnectQueryCondition}) AND FetchDataMethodFlag <>{(int)FetchParameterDataMethod.None}{fetchDataMethodFlagsCondition}{(int)FetchParameterDataMethod.OnInterval}");

                        using (var reader = db.ExecuteReader(selectQuery))
                            BuildElectericalParameters(reader, connectSource, resolutionNum, intervalSynchronized, ref calcGroupParametersSet);
                    }
                    #endregion

                }
                #endregion
                #region Channels

                // One channel query per call. The channel builder also gets resolutionNum and
                // intervalSynchronized.
                if (channels.Count > 0)
                {
                    string electricalChannelQueryCondition = PrepareChannelInnerQuery();
                    selectQuery = new SelectQuery($"SELECT Parameter,Quantity,Interval,SupportChannelType FROM {MEASUREMENT_PARAMS} WHERE ({electricalChannelQueryCondition}) AND FetchDataMethodFlag <>{(int)FetchParameterDataMethod.None}{fetchDataMethodFlagsCondition}{(int)FetchParameterDataMethod.OnInterval}");
                    using (var reader = db.ExecuteReader(selectQuery))
                        BuildChannelParameters(reader, channels, resolutionNum, intervalSynchronized, ref calcGroupParametersSet);
                }
                #endregion
                db.CommitTransaction();
            }
            // Lowered only after the using block has disposed the connection, mirroring the
            // increment made before it was created.
            _connectionCounter--;
            return calcGroupParametersSet;
        }
        #endregion
    }
}

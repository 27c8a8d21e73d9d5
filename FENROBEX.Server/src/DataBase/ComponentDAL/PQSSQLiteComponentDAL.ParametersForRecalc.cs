/*
 * Collects measurement parameter entries from the SQLite MeasurementParameters table, either for
 * recalculation at a resolution or for a fetch method. Each method opens one connection and
 * transaction. For every feeder in feederToTopology it gets four pattern lists from
 * TopologyParametersUtil and runs up to three queries: source patterns passed to the builders with
 * id 1, network-line patterns passed with the feeder's mapped id, and, for feeders in
 * notEmptyFeeders, feeder patterns passed with the feeder's own key. A channel query follows when
 * channels is non-empty, and both fetch methods then add custom parameters.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.Configurations.Utils;
using FENROBEX.Server.Managers.DataFetcher;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Returns parameter objects for recalculation, limited to group/calculation-base pairs
        /// where groupList[i] pairs with calcBaseList[i]. calcBaseList therefore needs at least as
        /// many items as groupList, or the indexing throws. With under 40 pairs, the pairs become
        /// an extra SQL filter and rows go straight into returnValue. With 40 or more, no SQL
        /// filter is added, rows go into resDict, and only the requested pairs are copied out after
        /// the transaction. These queries carry no resolution or fetch-method test.
        /// </summary>
        public override HashSet<StandardMeasurementParameter> GetParametersForRecalcRes1(Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, List<Group> groupList, List<CalculationBase> calcBaseList)
        {
            var returnValue = new HashSet<StandardMeasurementParameter>();
            // Created only on the 40-or-more path and stays null otherwise; it is read only when
            // emptyFeeder is false, which is exactly the case where it exists.
            Dictionary<Group, Dictionary<CalculationBase, List<StandardMeasurementParameter>>> resDict = null;
            SelectQuery query = null;
            // True when the group filter is written into SQL (fewer than 40 groups). It selects
            // the HashSet builder overloads instead of the dictionary ones and skips the final
            // merge.
            var emptyFeeder = false;
            // Stays null for 40 or more groups. Concatenating null into a C# string adds nothing,
            // so the queries then end in ") )" with no group test.
            string extraInrQuery = null;
            var sb = new StringBuilder();
            //Adding proper query if the group list is smaller than 40 - will save lots of memory (list of all parameters that are under the feeders)
            if (groupList.Count < 40)
            {
                emptyFeeder = true;
                sb.Append(" AND (");
                for (var i = 0; i < groupList.Count; i++)
                {
                    // Each pair adds (Parameter LIKE '%\_G\_%' ESCAPE '\' AND Parameter LIKE
                    // '%C%') OR, where G and C are the string forms of the group and calculation
                    // base. The escape makes both underscores literal, so G must sit between two
                    // underscores in the name, while C may appear anywhere. Pairs are joined by
                    // OR, so a row needs to match only one pair.
                    sb.Append("(Parameter LIKE '%\\_").Append(groupList[i]).Append("\\_%' ESCAPE '\\' AND Parameter LIKE '%").Append(calcBaseList[i]).Append("%') OR ");
                }
                // Removes the "OR " left after the last pair, so the clause ends in a trailing
                // space before the closing parenthesis. For example, two pairs become " AND ((...)
                // OR (...) )". An empty groupList writes 1=0 instead, so no pair matches.
                if (groupList.Count == 0)
                    sb.Append("1=0 OR ");
                sb = sb.Remove(sb.Length - 3, 3);
                sb.Append(")");
                // The finished clause is reused unchanged in every query below, feeder and channel
                // alike.
                extraInrQuery = sb.ToString();
            }
            else
            {
                // For 40 or more groups, matching rows are kept per group and calculation base and
                // are filtered in memory after the queries, instead of through a long SQL clause.
                resDict = new Dictionary<Group, Dictionary<CalculationBase, List<StandardMeasurementParameter>>>();
            }
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                // All reads share this connection and transaction, which is committed only after
                // the channel query; an exception leaves the using block without reaching the
                // commit.
                dataAgent.BeginTransaction();
                foreach (var feederAndTopologyItem in feederToTopology)
                {
                    bool isGetFromSource;
                    List<string> isGetFromSourceFeederPrefix;
                    List<string> postfixForIsGetFromSource;
                    List<string> isGetFromFeederPrefix;
                    List<string> postfixForIsGetFromFeeder;
                    // A feeder missing from notEmptyFeeders is read only through the source and
                    // network-line patterns; the feeder-level query below runs only for listed
                    // feeders.
                    isGetFromSource = !notEmptyFeeders.Contains(feederAndTopologyItem.Key);
                    // The out lists are used by position: the first feeds the source query, the
                    // second the network-line query, and the third and fourth together the feeder
                    // query. The other methods here give these slots different local names, but
                    // the positions keep the same roles.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(feederAndTopologyItem.Value, isGetFromSource, out isGetFromSourceFeederPrefix, out postfixForIsGetFromSource, out isGetFromFeederPrefix, out postfixForIsGetFromFeeder);
                    // Source query: the first list only, no second list, and false for the last
                    // flag; its rows are handed on with feeder id 1.
                    var queryStr = PrepareSourceNetworkFeederInnerQuery(isGetFromSourceFeederPrefix, null, false);
                    // The inner clause gets its own parentheses so its OR terms stay grouped
                    // before the appended group filter is ANDed on.
                    query = new SelectQuery("SELECT Parameter,Quantity,Interval FROM MeasurementParameters WHERE ((" + queryStr + ") " + extraInrQuery + ")");
                    using (var dr = dataAgent.ExecuteReader(query))
                    {
                        if (emptyFeeder)
                        {
                            BuildElectericalParameters(dr, new List<uint> { 1 }, ref returnValue);
                        }
                        else
                        {
                            BuildElectericalParameters(dr, new List<uint> { 1 }, ref resDict);
                        }
                    }
                    var originalLinesFeeders = new List<uint>();
                    uint value;
                    // Only feeders with an entry in feederToNetworkMap get this query, and its
                    // rows are passed with the mapped value rather than the feeder key. For
                    // example, a map entry 7 -> 3 hands the rows on with feeder list {3}.
                    if (feederToNetworkMap.TryGetValue(feederAndTopologyItem.Key, out value))
                    {
                        originalLinesFeeders.Add(value);
                        // The second list with true for the last flag, unlike the source query.
                        queryStr = PrepareSourceNetworkFeederInnerQuery(postfixForIsGetFromSource, null, true);
                        query = new SelectQuery("SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE ((" + queryStr + ") " + extraInrQuery + ")");
                        using (var dr = dataAgent.ExecuteReader(query))
                        {
                            if (emptyFeeder)
                            {
                                BuildElectericalParameters(dr, originalLinesFeeders, ref returnValue);
                            }
                            else
                            {
                                BuildElectericalParameters(dr, originalLinesFeeders, ref resDict);
                            }
                        }
                    }
                    // Feeders listed in notEmptyFeeders get a third query, built from the third
                    // and fourth lists together, with the feeder's own key as its id.
                    if (!isGetFromSource)
                    {
                        var feeders = new List<uint>();
                        feeders.Add(feederAndTopologyItem.Key);
                        queryStr = PrepareSourceNetworkFeederInnerQuery(isGetFromFeederPrefix, postfixForIsGetFromFeeder, true);
                        query = new SelectQuery("SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE ((" + queryStr + ") " + extraInrQuery + ")");
                        using (var dr = dataAgent.ExecuteReader(query))
                        {
                            if (emptyFeeder)
                            {
                                BuildElectericalParameters(dr, feeders, ref returnValue);
                            }
                            else
                            {
                                BuildElectericalParameters(dr, feeders, ref resDict);
                            }
                        }
                    }
                }
                // Channel parameters are read once for all channels, not per feeder.
                // PrepareChannelInnerQuery takes no arguments, so the channels map reaches only
                // the builder. The query also selects SupportChannelType. An empty map skips the
                // query.
                if (channels.Count > 0)
                {
                    var queryStr = PrepareChannelInnerQuery();
                    query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportChannelType FROM  MeasurementParameters  WHERE ((" + queryStr + ") " + extraInrQuery + ")");
                    using (var dr = dataAgent.ExecuteReader(query))
                    {
                        if (emptyFeeder)
                        {
                            BuildChannelParametersWithoutElectricalParameters(dr, channels, ref returnValue);
                        }
                        else
                        {
                            BuildChannelParametersWithoutElectricalParameters(dr, channels, ref resDict);
                        }
                    }
                }
                //No need for communication test parameters
                dataAgent.CommitTransaction();
            }
            #region Technical Parameters when there are few mdanets for fetch
            // Merge for the 40-or-more path: for each index i, the list stored under groupList[i]
            // and then calcBaseList[i] is added to the set. Pairs with no stored rows are skipped
            // through TryGetValue, and entries the set treats as equal collapse.
            if (!emptyFeeder)
            { 
                for (var i = 0; i < groupList.Count; i++)
                {
                    Dictionary<CalculationBase, List<StandardMeasurementParameter>> calcBaseAndParamClctn;
                    List<StandardMeasurementParameter> prmClt;
                    if (resDict.TryGetValue(groupList[i], out calcBaseAndParamClctn) && calcBaseAndParamClctn.TryGetValue(calcBaseList[i], out prmClt))
                    {
                        returnValue.UnionWith(prmClt);
                    }
                }
            }
            #endregion
            return returnValue;
        }

        /// <summary>
        /// Returns parameter name strings for recalculation at one resolution, with no group
        /// filter. Only rows whose FetchDataMethodFlag is not 0 are read. resolutionNum 2 or 3 also
        /// requires Resolution_2 or Resolution_3 to equal 1; any other value leaves the always-true
        /// 1 = 1 test. resolutionNum and intervalSynchronized are also passed to every builder
        /// call.
        /// </summary>
        public override HashSet<string> GetParametersForRecalcRes(Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, byte resolutionNum, IntervalSynchronized intervalSynchronized = IntervalSynchronized.AllValues)
        {
            var returnValue = new HashSet<string>();
            SelectQuery query = null;
            // Each query appends "1" to this fragment, giving " AND 1 = 1", " AND Resolution_2 =
            // 1" or " AND Resolution_3 = 1".
            string extraInrQuery = " AND 1 = ";
            if (resolutionNum == 2)
            {
                extraInrQuery = " AND Resolution_2 = ";
            }
            else if (resolutionNum == 3)
            {
                extraInrQuery = " AND Resolution_3 = ";
            }
            // Raised before the connection opens and lowered after it is disposed, so the counter
            // spans the whole read.
            _connectionCounter++;
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                foreach (var feederAndTopologyItem in feederToTopology)
                {
                    var topology = feederAndTopologyItem.Value;
                    bool getMeasurementFromSourceNetwork;
                    List<string> existingFromSourcePrefix;
                    List<string> postfixForSynFromSource;
                    List<string> synchronizedFromLineFeeders;
                    List<string> lineFeederPostfix;
                    getMeasurementFromSourceNetwork = !notEmptyFeeders.Contains(feederAndTopologyItem.Key);
                    // Despite the local names, the slots keep their roles: the second out goes
                    // into synchronizedFromLineFeeders for the network-line query, and the third
                    // and fourth go into postfixForSynFromSource and lineFeederPostfix for the
                    // feeder query.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topology, getMeasurementFromSourceNetwork, out existingFromSourcePrefix, out synchronizedFromLineFeeders, out postfixForSynFromSource, out lineFeederPostfix);
                    var queryStr = PrepareSourceNetworkFeederInnerQuery(existingFromSourcePrefix, null, false);
                    // With resolutionNum 2 the condition ends "AND FetchDataMethodFlag <>0 AND
                    // Resolution_2 = 1"; with resolutionNum 1 it ends "AND FetchDataMethodFlag <>0
                    // AND 1 = 1".
                    query = new SelectQuery("SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE (" + queryStr + ") AND FetchDataMethodFlag <>0" + extraInrQuery + "1");
                    // Source-pattern rows are handed on with feeder id 1, as in the other methods.
                    var feeders = new List<uint> { 1 };
                    using (var dr = dataAgent.ExecuteReader(query))
                    {
                        BuildElectericalParameters(dr, feeders, resolutionNum, intervalSynchronized, ref returnValue);
                    }
                    var lineFeeders = new List<uint>();
                    uint value;
                    // A mapped feeder's network-line rows are passed with the mapped value, not
                    // the feeder key.
                    if (feederToNetworkMap.TryGetValue(feederAndTopologyItem.Key, out value))
                    {
                        lineFeeders.Add(value);
                        queryStr = PrepareSourceNetworkFeederInnerQuery(synchronizedFromLineFeeders, null, true);
                        query = new SelectQuery("SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE (" + queryStr + ") AND FetchDataMethodFlag <>0" + extraInrQuery + "1");
                        using (var dr = dataAgent.ExecuteReader(query))
                        {
                            BuildElectericalParameters(dr, lineFeeders, resolutionNum, intervalSynchronized, ref returnValue);
                        }
                    }
                    // Only feeders in notEmptyFeeders reach this query, which uses the feeder's
                    // own key.
                    if (!getMeasurementFromSourceNetwork)
                    {
                        var sourceFeeders = new List<uint>();
                        sourceFeeders.Add(feederAndTopologyItem.Key);
                        queryStr = PrepareSourceNetworkFeederInnerQuery(postfixForSynFromSource, lineFeederPostfix, true);
                        query = new SelectQuery("SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE (" + queryStr + ") AND FetchDataMethodFlag <>0" + extraInrQuery + "1");
                        using (var dr = dataAgent.ExecuteReader(query))
                        {
                            BuildElectericalParameters(dr, sourceFeeders, resolutionNum, intervalSynchronized, ref returnValue);
                        }
                    }
                }
                // Channel rows also need the non-zero fetch flag and the resolution test.
                // SupportChannelType is selected for BuildChannelParameters.
                if (channels.Count > 0)
                {
                    var queryStr = PrepareChannelInnerQuery();
                    query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportChannelType FROM  MeasurementParameters  WHERE (" + queryStr + ") AND FetchDataMethodFlag <>0" + extraInrQuery + "1");
                    using (var dr = dataAgent.ExecuteReader(query))
                    {
                        BuildChannelParameters(dr, channels, resolutionNum, intervalSynchronized, ref returnValue);
                    }
                }
                //No need for communication test parameters
                dataAgent.CommitTransaction();
            }
            // Lowered only after the commit and dispose have completed.
            _connectionCounter--;
            return returnValue;
        }

        /// <summary>
        /// Combines the resolution test of the overload above with the group/calculation-base limit
        /// of GetParametersForRecalcRes1, and returns name strings. Its queries test the resolution
        /// column and, under 40 pairs, the group clause; they test no FetchDataMethodFlag.
        /// groupList[i] still pairs with calcBaseList[i], so calcBaseList must be at least as long.
        /// </summary>
        public override HashSet<string> GetParametersForRecalcRes(Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, byte resolutionNum, List<Group> groupList, List<CalculationBase> calcBaseList, IntervalSynchronized intervalSynchronized = IntervalSynchronized.AllValues)
        {
            Dictionary<Group, Dictionary<CalculationBase, List<string>>> resDict = null;
            var returnValue = new HashSet<string>();
            SelectQuery query = null;
            string extraInrQuery = " AND 1 = ";
            if (resolutionNum == 2)
            {
                extraInrQuery = " AND Resolution_2 = ";
            }
            else if (resolutionNum == 3)
            {
                extraInrQuery = " AND Resolution_3 = ";
            }
            // Same role as in GetParametersForRecalcRes1: true means the group clause is in SQL
            // and rows go straight into returnValue.
            var emptyFeeder = false;
            // Left empty for 40 or more groups, so sb.ToString() then adds nothing to the queries.
            var sb = new StringBuilder();
            //Adding proper query if the group list is smaller than 40 - will save lots of memory (list of all parameters that are under the feeders)
            if (groupList.Count < 40)
            {
                emptyFeeder = true;
                sb.Append(" AND (");
                for (var i = 0; i < groupList.Count; i++)
                {
                    sb.Append("(Parameter LIKE '%\\_").Append(groupList[i]).Append("\\_%' ESCAPE '\\' AND Parameter LIKE '%").Append(calcBaseList[i]).Append("%') OR ");
                }
                if (groupList.Count == 0)
                    sb.Append("1=0 OR ");
                // With zero groups, " AND (1=0 OR " is trimmed to " AND (1=0 " and closed as " AND
                // (1=0 )". No row passes, so every query returns nothing.
                sb = sb.Remove(sb.Length - 3, 3);
                sb.Append(")");
            }
            else
            {
                // For 40 or more groups, names are gathered per group and calculation base, then
                // picked by pair after the transaction.
                resDict = new Dictionary<Group, Dictionary<CalculationBase, List<string>>>();
            }
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                foreach (var feederAndTopologyItem in feederToTopology)
                {
                    var topology = feederAndTopologyItem.Value;
                    bool getMeasurementFromSourceNetwork;
                    List<string> existingFromSourcePrefix;
                    List<string> postfixForSynFromSource;
                    List<string> synchronizedFromLineFeeders;
                    List<string> lineFeederPostfix;
                    getMeasurementFromSourceNetwork = !notEmptyFeeders.Contains(feederAndTopologyItem.Key);
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topology, getMeasurementFromSourceNetwork, out existingFromSourcePrefix, out synchronizedFromLineFeeders, out postfixForSynFromSource, out lineFeederPostfix);
                    var queryStr = PrepareSourceNetworkFeederInnerQuery(existingFromSourcePrefix, null, false);
                    // With resolutionNum 3 and one pair this reads "WHERE ((inner)  AND
                    // Resolution_3 = 1 AND ((pair) ))". The outer parentheses hold the whole
                    // condition, so the pattern, resolution and group tests are all ANDed.
                    query = new SelectQuery("SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE ((" + queryStr + ") " + extraInrQuery + "1" + sb.ToString() + ")");
                    // Source-pattern rows are handed on with feeder id 1.
                    var feeders = new List<uint> { 1 };
                    using (var dr = dataAgent.ExecuteReader(query))
                    {
                        if (emptyFeeder)
                        {
                            BuildElectericalParameters(dr, feeders, resolutionNum, intervalSynchronized, ref returnValue);
                        }
                        else
                        {
                            BuildElectericalParameters(dr, feeders, resolutionNum, intervalSynchronized, ref resDict);
                        }
                    }
                    var lineFeeders = new List<uint>();
                    uint value;
                    // Network-line rows use the mapped id from feederToNetworkMap.
                    if (feederToNetworkMap.TryGetValue(feederAndTopologyItem.Key, out value))
                    {
                        lineFeeders.Add(value);
                        queryStr = PrepareSourceNetworkFeederInnerQuery(synchronizedFromLineFeeders, null, true);
                        query = new SelectQuery("SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE ((" + queryStr + ") " + extraInrQuery + "1" + sb.ToString() + ")");
                        using (var dr = dataAgent.ExecuteReader(query))
                        {
                            if (emptyFeeder)
                            {
                                BuildElectericalParameters(dr, lineFeeders, resolutionNum, intervalSynchronized, ref returnValue);
                            }
                            else
                            {
                                BuildElectericalParameters(dr, lineFeeders, resolutionNum, intervalSynchronized, ref resDict);
                            }
                        }
                    }
                    // The feeder's own query runs only for feeders in notEmptyFeeders and uses the
                    // third and fourth out lists.
                    if (!getMeasurementFromSourceNetwork)
                    {
                        var sourceFeeders = new List<uint>();
                        sourceFeeders.Add(feederAndTopologyItem.Key);
                        queryStr = PrepareSourceNetworkFeederInnerQuery(postfixForSynFromSource, lineFeederPostfix, true);
                        query = new SelectQuery("SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE ((" + queryStr + ") " + extraInrQuery + "1" + sb.ToString() + ")");
                        using (var dr = dataAgent.ExecuteReader(query))
                        {
                            if (emptyFeeder)
                            {
                                BuildElectericalParameters(dr, sourceFeeders, resolutionNum, intervalSynchronized, ref returnValue);
                            }
                            else
                            {
                                BuildElectericalParameters(dr, sourceFeeders, resolutionNum, intervalSynchronized, ref resDict);
                            }
                        }
                    }
                }
                // The channel query carries the same resolution and group filters as the feeder
                // queries.
                if (channels.Count > 0)
                {
                    var queryStr = PrepareChannelInnerQuery();
                    query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportChannelType FROM  MeasurementParameters  WHERE ((" + queryStr + ") " + extraInrQuery + "1" + sb.ToString() + ")");
                    using (var dr = dataAgent.ExecuteReader(query))
                    {
                        if (emptyFeeder)
                        {
                            BuildChannelParameters(dr, channels, resolutionNum, intervalSynchronized, ref returnValue);
                        }
                        else
                        {
                            BuildChannelParameters(dr, channels, resolutionNum, intervalSynchronized, ref resDict);
                        }
                    }
                }
                //No need for communication test parameters
                dataAgent.CommitTransaction();
            }
            #region Technical Parameters when there are few mdanets for fetch
            // Runs only on the 40-or-more path, where resDict exists.
            if (!emptyFeeder)
            {
                // Same pairwise merge as in GetParametersForRecalcRes1, but over string lists, so
                // a name stored under several pairs appears once in the result.
                for (var i = 0; i < groupList.Count; i++)
                {
                    Dictionary<CalculationBase, List<string>> calcBaseAndParamClctn;
                    List<string> prmClt;
                    if (resDict.TryGetValue(groupList[i], out calcBaseAndParamClctn) && calcBaseAndParamClctn.TryGetValue(calcBaseList[i], out prmClt))
                    {
                        returnValue.UnionWith(prmClt);
                    }
                }
            }
            #endregion
            return returnValue;
        }

        #region GetMeasuerementPrm

        /// <summary>
        /// Gets the instant measuerement prm.
        /// </summary>
        /// <param name="channels">The channels.</param>
        /// <param name="notEmptyFeeders">The not empty feeders.</param>
        /// <param name="feederToTopology">The feeder to topology.</param>
        /// <param name="feederToNetworkMap">The feeder to network map.</param>
        /// <param name="isReportPrmReq">if set to <c>true</c> [is report PRM req].</param>
        /// <param name="defaultFetchConfig">The default fetch configuration.</param>
        /// <param name="defaultSyncConfig">The default synchronize configuration.</param>
        /// <param name="isEnergyWithoutCounters">if set to <c>true</c> [is energy without counters].</param>
        /// <param name="msrPrmSetForInitSyncUtill">The MSR PRM set for initialise synchronize utill.</param>
        /// <returns>Measurement Prm Dictionary according to fetch interval</returns>
        public override Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetInstantMeasuerementPrm(Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap,
            bool isReportPrmReq, float defaultFetchConfig, float defaultSyncConfig, bool isEnergyWithoutCounters,
            out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            // Both keys are created before any query runs, so each set starts empty. The builders
            // receive this dictionary by ref together with returnValue, which is keyed by
            // FetchParametersInfo.
            msrPrmSetForInitSyncUtill = new Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.InstantWithSynch] = new HashSet<MeasurementParameterBase>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.InstantWithEnergySynch] = new HashSet<MeasurementParameterBase>();
            var returnValue = new Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>>();
            SelectQuery query = null;
            List<string> feederPrefix;
            List<string> linePrefix;
            List<string> linePostFix;
            List<string> postfix;
            // isReportPrmReq picks FETCH_REPORT, otherwise FETCH_INSTANT. The enum's numeric value
            // is written into each query as "FetchDataMethodFlag = n", so only rows stored with
            // exactly that method are read.
            short fetchingMethodFlag = isReportPrmReq ? (short)FetchingMethodEnum.FETCH_REPORT : (short)FetchingMethodEnum.FETCH_INSTANT;
            _connectionCounter++;
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                //Adding the electrical parameters for all the feeders
                foreach (KeyValuePair<uint, TopologyEnum> feederAndTopologyItem in feederToTopology)
                {
                    var topology = feederAndTopologyItem.Value;
                    bool getMeasurementFromSourceNetwork;
                    getMeasurementFromSourceNetwork = !notEmptyFeeders.Contains(feederAndTopologyItem.Key);
                    // The out lists keep their positional roles: postfix for the source query,
                    // linePostFix for the network-line query, and feederPrefix with linePrefix for
                    // the feeder query.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topology, getMeasurementFromSourceNetwork, out postfix, out linePostFix, out feederPrefix, out linePrefix);
                    var queryStr = PrepareSourceNetworkFeederInnerQuery(postfix, null, false);
                    // Rows must also have SupportInstant above 0. SupportInstant and
                    // FetchingPeriod are selected for the builder, which also receives
                    // defaultFetchConfig, defaultSyncConfig and isEnergyWithoutCounters.
                    query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + queryStr + ") AND SupportInstant > 0 AND FetchDataMethodFlag = " + fetchingMethodFlag + "");

                    using (var dr = dataAgent.ExecuteReader(query))
                    {
                        // The id is passed here as a single value rather than a list, 1 for source
                        // rows. The two trailing arguments are empty strings in every
                        // BuildInstantElectricalParameters call in this file.
                        BuildInstantElectricalParameters(dr, 1, defaultFetchConfig, defaultSyncConfig, isEnergyWithoutCounters, ref returnValue, ref msrPrmSetForInitSyncUtill, "", "");
                    }

                    uint mdanetId;
                    // Network-line rows are passed with the mapped id held in mdanetId.
                    if (feederToNetworkMap.TryGetValue(feederAndTopologyItem.Key, out mdanetId))
                    {
                        queryStr = PrepareSourceNetworkFeederInnerQuery(linePostFix, null, true);
                        query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + queryStr + ") AND SupportInstant > 0 AND FetchDataMethodFlag = " + fetchingMethodFlag + "");

                        using (var dr = dataAgent.ExecuteReader(query))
                        {
                            BuildInstantElectricalParameters(dr, mdanetId, defaultFetchConfig, defaultSyncConfig, isEnergyWithoutCounters, ref returnValue, ref msrPrmSetForInitSyncUtill, "", "");
                        }
                    }
                    // Only feeders in notEmptyFeeders get this query, and its rows carry the
                    // feeder key itself.
                    if (!getMeasurementFromSourceNetwork)
                    {

                        queryStr = PrepareSourceNetworkFeederInnerQuery(feederPrefix, linePrefix, true);
                        query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + queryStr + ") AND SupportInstant > 0 AND FetchDataMethodFlag = " + fetchingMethodFlag + "");

                        using (var dr = dataAgent.ExecuteReader(query))
                        {
                            BuildInstantElectricalParameters(dr, feederAndTopologyItem.Key, defaultFetchConfig, defaultSyncConfig, isEnergyWithoutCounters, ref returnValue, ref msrPrmSetForInitSyncUtill, "", "");
                        }
                    }
                }
                //Adding the channel
                if (channels.Count > 0)
                {
                    var queryStr = PrepareChannelInnerQuery();
                    // Channel rows need the same SupportInstant and fetch-method tests, and the
                    // query also selects SupportChannelType.
                    query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,SupportChannelType,FetchingPeriod FROM  MeasurementParameters  WHERE (" + queryStr + ") AND SupportInstant > 0 AND FetchDataMethodFlag = " + fetchingMethodFlag + "");

                    using (var dr = dataAgent.ExecuteReader(query))
                    {
                        BuildInstantChannelParameters(dr, channels, defaultFetchConfig, defaultSyncConfig, ref returnValue, ref msrPrmSetForInitSyncUtill);
                    }
                }
                //Adding the custom parameters
                query = new SelectQuery(PrepareCustomInnerQuery(true));

                // Custom parameters are read once per call, even when feederToTopology and
                // channels are both empty. The whole statement comes from
                // PrepareCustomInnerQuery(true) and not from the filters built above.
                using (var dr = dataAgent.ExecuteReader(query))
                {
                    BuildInstantCustomParameters(dr, defaultFetchConfig, defaultSyncConfig, ref returnValue, ref msrPrmSetForInitSyncUtill);
                }

                //No need for communication test parameters
                dataAgent.CommitTransaction();
            }
            // Lowered after the connection is disposed, matching the increment before it opened.
            _connectionCounter--;
            return returnValue;
        }

        /// <summary>
        /// Gets the period measuerement prm.
        /// </summary>
        /// <param name="channels">The channels.</param>
        /// <param name="notEmptyFeeders">The not empty feeders.</param>
        /// <param name="feederToTopology">The feeder to topology.</param>
        /// <param name="feederToNetworkMap">The feeder to network map.</param>
        /// <param name="fetchingMethodEnum">The fetching method enum.</param>
        /// <param name="customPrmsString">The custom PRMs.</param>
        /// <returns>Measurement Prm Dictionary according to fetch interval</returns>
        public override HashSet<MeasurementParameterBase> GetMeasuerementPrm(Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, FetchingMethodEnum fetchingMethodEnum, out string customPrmsString)
        {
            // Returns one flat set for the given fetch method. Unlike GetInstantMeasuerementPrm,
            // the queries have no SupportInstant test and the builders get no fetch or sync
            // defaults. Custom parameters come back separately through customPrmsString.
            var returnValue = new HashSet<MeasurementParameterBase>();
            SelectQuery query = null;
            List<string> feederPrefix;
            List<string> linePrefix;
            List<string> linePostFix;
            List<string> postfix;
            // The enum's numeric value goes straight into the SQL, so rows must hold exactly that
            // FetchDataMethodFlag.
            short fetchingMethodFlag = (short)fetchingMethodEnum;

            _connectionCounter++;
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                //Adding the electrical parameters for all the feeders
                foreach (KeyValuePair<uint, TopologyEnum> feederAndTopologyItem in feederToTopology)
                {
                    var topology = feederAndTopologyItem.Value;
                    bool getMeasurementFromSourceNetwork;
                    getMeasurementFromSourceNetwork = !notEmptyFeeders.Contains(feederAndTopologyItem.Key);
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topology, getMeasurementFromSourceNetwork, out postfix, out linePostFix, out feederPrefix, out linePrefix);
                    var queryStr = PrepareSourceNetworkFeederInnerQuery(postfix, null, false);
                    // SupportInstant and FetchingPeriod are still selected for the builder, though
                    // no row is filtered on SupportInstant.
                    query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + queryStr + ") AND FetchDataMethodFlag = " + fetchingMethodFlag + "");

                    using (var dr = dataAgent.ExecuteReader(query))
                    {
                        // Source rows are handed on with id 1, and the overload without the ref
                        // sync dictionary is used.
                        BuildInstantElectricalParameters(dr, 1, ref returnValue, "", "");
                    }

                    uint mdanetId;
                    // Only feeders present in feederToNetworkMap get the network-line query, and
                    // it uses the mapped id.
                    if (feederToNetworkMap.TryGetValue(feederAndTopologyItem.Key, out mdanetId))
                    {
                        queryStr = PrepareSourceNetworkFeederInnerQuery(linePostFix, null, true);
                        query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + queryStr + ") AND FetchDataMethodFlag = " + fetchingMethodFlag + "");

                        using (var dr = dataAgent.ExecuteReader(query))
                        {
                            BuildInstantElectricalParameters(dr, mdanetId, ref returnValue, "", "");
                        }
                    }
                    // The feeder's own query, using the feeder key, runs only when the feeder is
                    // in notEmptyFeeders.
                    if (!getMeasurementFromSourceNetwork)
                    {

                        queryStr = PrepareSourceNetworkFeederInnerQuery(feederPrefix, linePrefix, true);
                        query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + queryStr + ") AND FetchDataMethodFlag = " + fetchingMethodFlag + "");

                        using (var dr = dataAgent.ExecuteReader(query))
                        {
                            BuildInstantElectricalParameters(dr, feederAndTopologyItem.Key, ref returnValue, "", "");
                        }
                    }
                }
                //Adding the channel
                if (channels.Count > 0)
                {
                    var queryStr = PrepareChannelInnerQuery();
                    // The channel query needs only the fetch-method match; the channels map goes
                    // to the builder.
                    query = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,SupportChannelType,FetchingPeriod FROM  MeasurementParameters  WHERE (" + queryStr + ") AND FetchDataMethodFlag = " + fetchingMethodFlag + "");

                    using (var dr = dataAgent.ExecuteReader(query))
                    {
                        BuildInstantChannelParameters(dr, channels, ref returnValue);
                    }
                }
                //Adding the custom parameters
                query = new SelectQuery(PrepareCustomInnerQuery(fetchingMethodFlag));
                // The custom query is built from the numeric fetch flag, and customPrmsString is
                // assigned from this reader, so the out value is set on every normal return.
                using (var dr = dataAgent.ExecuteReader(query))
                {
                    customPrmsString = BuildInstantCustomParameters(dr);
                }

                //No need for communication test parameters
                dataAgent.CommitTransaction();

            }
            // Lowered after the commit and dispose, pairing with the increment before the
            // connection opened.
            _connectionCounter--;
            return returnValue;
        }

        #endregion
    }
}

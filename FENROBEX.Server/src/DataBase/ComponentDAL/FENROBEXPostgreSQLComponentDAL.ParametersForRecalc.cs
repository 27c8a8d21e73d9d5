/*
 * Collects the measurement parameters that apply to a set of feeders, their networks and their
 * channels by querying the MeasurementParameters table on PostgreSQL, for historical
 * recalculation, for one resolution, or for instant fetching. Each method opens one data agent and
 * one transaction. For every feeder in the topology map it runs up to three reads: network-level
 * parameters, parameters of the feeder's mapped network, and the feeder's own parameters when the
 * feeder is not empty. It then runs one channel read when any channel is given, and commits.
 * TopologyParametersUtil supplies the name prefix and postfix lists that
 * PrepareSourceNetworkFeederInnerQuery turns into WHERE conditions, and each reader is handed to a
 * Build helper together with one result collection shared across the whole call. Overloads that
 * take group and calculation-base lists keep only the listed pairs, filtering either in SQL or in
 * memory after the reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System.Data.Common;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Managers.Configurations.Utils;
using System.Collections.Concurrent;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Server.Common;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.DataBase.DBFramework;
using MathNet.Numerics.LinearAlgebra;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        /// <summary>
        /// Gathers the parameters to recalculate historically for the given feeders and channels,
        /// as StandardMeasurementParameter objects. Every query is limited to one
        /// FetchDataMethodFlag value, chosen by isNoneAndDelete. All reads share one connection and
        /// one transaction, and all rows go into the single set that is returned.
        /// </summary>
        public override HashSet<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter> GetParametersForRecalcRes1(Dictionary<uint, FENROBEX.Data.Configurations.Enums.ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, bool isNoneAndDelete = false)
        {
            HashSet<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter> standardMeasurementParameters = new HashSet<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>();

            FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery selectDataQuery = null;

            List<string> networkParameterPrefix;
            List<string> networkParameterPostfix;
            List<string> feederParameterPrefix;
            List<string> feederParameterPostfix;

            // The flag is compared with '=' in every query below, so a call returns either the
            // CALC_HISTORICAL rows or the NONE_AND_DELETE rows, never both.
            int operator_flag = (int)(FetchingMethodEnum.CALC_HISTORICAL);

            if (isNoneAndDelete)
            {
                operator_flag = (int)(FetchingMethodEnum.NONE_AND_DELETE);
            }


            // _connectionCounter is raised before the agent is created and lowered only after the
            // using block ends normally.
            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                // One transaction spans every read of this call and is committed only after the
                // channel read.
                dataAgent.BeginTransaction();

                // Each entry pairs a feeder id with its topology, and each entry can cause up to
                // three queries. The network-level query runs again for every feeder, so
                // parameters reached from several feeders show up more than once before they reach
                // the set.
                foreach (var networkType in feederToTopology)
                {
                    // A feeder that is missing from notEmptyFeeders counts as empty. Emptiness
                    // changes both the lists the util returns and whether the feeder query below
                    // runs at all.
                    bool isFeederEmpty = !notEmptyFeeders.Contains(networkType.Key);

                    // The four out lists are filled in order: network prefixes, network postfixes,
                    // feeder prefixes, feeder postfixes. They are reassigned on every iteration,
                    // so nothing carries over from one feeder to the next.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(networkType.Value, isFeederEmpty, out networkParameterPrefix, out networkParameterPostfix, out feederParameterPrefix, out feederParameterPostfix);
                    // network parameters(electrical parameter)
                    string selectParams = PrepareSourceNetworkFeederInnerQuery(networkParameterPrefix, null, false);
                    // The inner conditions are wrapped in parentheses before the flag test is
                    // ANDed on. This keeps any OR inside them from escaping the flag filter,
                    // giving a form like "WHERE (cond1 OR cond2) AND FetchDataMethodFlag =<flag>".
                    selectDataQuery = new SelectQuery(
                        "SELECT Parameter,Quantity,Interval FROM MeasurementParameters WHERE (" + selectParams + ") AND FetchDataMethodFlag =" + operator_flag.ToString()
                        );
                    // Each reader is disposed by its using block before the next query runs on the
                    // same agent.
                    using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                    {
                        // Network-level rows are tagged with the single id SourceTypeEnum.Network
                        // instead of a real network id.
                        BuildElectericalParameters(dbDataReader, new List<uint>() { (uint)SourceTypeEnum.Network }, ref standardMeasurementParameters);
                    }

                    var feederList = new List<uint>();
                    uint networkId = 0;
                    // The network-postfix query runs only when the feeder maps to a network. Its
                    // rows are tagged with that network id, so two feeders on the same network
                    // produce the same tagged rows.
                    if (feederToNetworkMap.TryGetValue(networkType.Key, out networkId))
                    {
                        feederList.Add(networkId);
                        // network parameters(electrical parameter)
                        string selectParams2 = PrepareSourceNetworkFeederInnerQuery(networkParameterPostfix, null, true);
                        selectDataQuery = new SelectQuery(
                                "SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE (" + selectParams2 + ") AND FetchDataMethodFlag =" + operator_flag.ToString()
                            );
                        using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                        {
                            BuildElectericalParameters(dbDataReader, feederList, ref standardMeasurementParameters);
                        }
                    }

                    // Feeder-specific rows come from the feeder prefix and postfix lists together,
                    // and they are tagged with the feeder's own id (the dictionary key).
                    if (!isFeederEmpty)
                    {
                        var feederList2 = new List<uint>();
                        feederList2.Add(networkType.Key);

                        StringBuilder selectParams3 = new StringBuilder();
                        // feeder parameters(electrical parameter)                    
                        string selectParams4 = PrepareSourceNetworkFeederInnerQuery(feederParameterPrefix, feederParameterPostfix, true);
                        selectDataQuery = new SelectQuery(
                                "SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE (" + selectParams4 + ") AND FetchDataMethodFlag =" + operator_flag.ToString()
                            );

                        using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                        {
                            BuildElectericalParameters(dbDataReader, feederList2, ref standardMeasurementParameters);
                        }
                    }
                }

                // channel & system parameters
                if (channels.Count > 0)
                {
                    // The channel query also selects SupportChannelType, which the channel builder
                    // receives along with the channel-to-type map. It runs once for all channels,
                    // not once per feeder.
                    string selectParamsChannel = PrepareChannelInnerQuery(); //parameters for all channels
                    selectDataQuery = new SelectQuery(
                    "SELECT Parameter,Quantity,Interval,SupportChannelType FROM  MeasurementParameters  WHERE (" + selectParamsChannel + ") AND FetchDataMethodFlag =" + operator_flag.ToString()
                        );
                    using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                    {
                        // This builder is the one named WithoutElectricalParameters; the
                        // resolution overloads further down use BuildChannelParameters instead.
                        BuildChannelParametersWithoutElectricalParameters(dbDataReader, channels, ref standardMeasurementParameters);
                    }
                }

                // The commit is reached only when every read succeeded; an exception leaves the
                // using block without it.
                dataAgent.CommitTransaction();
            }

            // Lowered only on this normal path, so it balances the increment when no exception was
            // thrown.
            _connectionCounter--;
            return standardMeasurementParameters;
        }


        /// <summary>
        /// Same feeder, network and channel walk as the overload above, with two differences. It
        /// has no FetchDataMethodFlag condition, and it keeps only parameters that match one of the
        /// (groupList[i], calcBaseList[i]) pairs. With fewer than 40 pairs the match is done in
        /// SQL; otherwise every matching row is built into a Group to CalculationBase map, and the
        /// listed pairs are picked out after commit. calcBaseList must have at least as many
        /// entries as groupList, or the indexer throws.
        /// </summary>
        public override HashSet<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter> GetParametersForRecalcRes1(Dictionary<uint, FENROBEX.Data.Configurations.Enums.ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, List<FENROBEX.Data.Measurements.Enums.Group> groupList, List<FENROBEX.Data.Measurements.Enums.CalculationBase> calcBaseList)
        {
            HashSet<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter> standardMeasurementParameters = new HashSet<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>();

            // Stays null on the SQL-filter path; it is created and read only when there are 40 or
            // more groups.
            Dictionary<FENROBEX.Data.Measurements.Enums.Group, Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase, List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>>> standardMeasurementParameterDictionary = null;

            FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery selectDataQuery = null;

            List<string> networkParameterPrefix;
            List<string> networkParameterPostfix;
            List<string> feederParameterPrefix;
            List<string> feederParameterPostfix;

            // True means the group/calc-base filter was written into SQL and the rows go straight
            // into the set; false means the dictionary path is taken.
            bool isExtendedGroupAndCalcBase = false;
            var customizedSelectSql = (string)null;

            var sqlBuilder = new StringBuilder();
            // Example: 39 groups give 39 OR'ed LIKE pairs in SQL, while 40 groups skip the SQL
            // filter, read every row the other conditions allow, and filter in memory.
            if (groupList.Count < 40)
            {
                isExtendedGroupAndCalcBase = true;
                // first parenthesis close in .net between upper and this sql query

                // ESCAPE '\' is style that specify escape symbol in PostgreSQL. So, this must be selected when communicating with PostgreSQL.
                // Resultantly, Oracle has no ESCAPE.
                sqlBuilder.Append(" AND (");
                // Entries are paired by index, so groupList[i] only ever combines with
                // calcBaseList[i]. A repeated pair just repeats an OR clause and does not change
                // the result.
                for (int i = 0; i < groupList.Count; i++)
                {
                    // In the C# literal "\\_" becomes \_ in SQL. With ESCAPE '\' that matches a
                    // literal underscore, so the group name must sit between two underscores
                    // inside Parameter, while the calculation base may appear anywhere in it.
                    sqlBuilder
                        .Append("(")
                        .Append("Parameter LIKE '%\\_").Append(groupList[i]).Append("\\_%' ESCAPE '\\'")
                        .Append(" AND ")
                        .Append("Parameter LIKE '%").Append(calcBaseList[i]).Append("%'")
                        .Append(") OR ");
                }
                // This drops the trailing "OR " left by the last clause, and the space before it
                // stays. If groupList is empty, FALSE is written instead, so no pair matches, as
                // in the dictionary path.
                if (groupList.Count > 0)
                {
                    sqlBuilder = sqlBuilder.Remove(sqlBuilder.Length - 3, 3);
                }
                else
                {
                    sqlBuilder.Append("FALSE");
                }
                // parenthesis close
                sqlBuilder.Append(")");

                // Example with one pair (G, C): " AND ((Parameter LIKE '%\_G\_%' ESCAPE '\' AND
                // Parameter LIKE '%C%') )". It is appended after the inner conditions inside the
                // outer parentheses.
                customizedSelectSql = sqlBuilder.ToString();
            }
            else
            {
                // On this path customizedSelectSql stays null. Concatenating null yields an empty
                // string, so each WHERE below becomes "((inner) )" with no group filter.
                standardMeasurementParameterDictionary = new Dictionary<FENROBEX.Data.Measurements.Enums.Group, Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase, List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>>>();
            }

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                foreach (var networkType in feederToTopology)
                {
                    bool isFeederEmpty = !notEmptyFeeders.Contains(networkType.Key);

                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(networkType.Value, isFeederEmpty, out networkParameterPrefix, out networkParameterPostfix, out feederParameterPrefix, out feederParameterPostfix);
                    // network parameters(electrical parameter)
                    string selectParams = PrepareSourceNetworkFeederInnerQuery(networkParameterPrefix, null, false);
                    // Gives "((inner) AND ((pair1) OR (pair2) ))" on the SQL path or "((inner) )"
                    // on the dictionary path. Unlike the overload above, no FetchDataMethodFlag
                    // test is added here.
                    selectDataQuery = new SelectQuery(
                        "SELECT Parameter,Quantity,Interval FROM MeasurementParameters WHERE ((" + selectParams + ") " + customizedSelectSql + ")"
                        );
                    using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                    {
                        // The same reader feeds either the flat set (already filtered in SQL) or
                        // the nested dictionary (filtered after commit), depending on the path
                        // fixed before the connection opened.
                        if (isExtendedGroupAndCalcBase)
                        {
                            BuildElectericalParameters(dbDataReader, new List<uint>() { (uint)SourceTypeEnum.Network }, ref standardMeasurementParameters);
                        }
                        else
                        {
                            BuildElectericalParameters(dbDataReader, new List<uint>() { (uint)SourceTypeEnum.Network }, ref standardMeasurementParameterDictionary);
                        }
                    }

                    // network parameters (electrical parameter)
                    var feederList = new List<uint>();
                    uint networkId = 0;
                    // As above, network-postfix rows are tagged with the mapped network id, and
                    // this query is skipped when the feeder has no network mapping.
                    if (feederToNetworkMap.TryGetValue(networkType.Key, out networkId))
                    {
                        feederList.Add(networkId);
                        string selectParams2 = PrepareSourceNetworkFeederInnerQuery(networkParameterPostfix, null, true);
                        selectDataQuery = new SelectQuery(
                                "SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE ((" + selectParams2 + ") " + customizedSelectSql + ")"
                            );
                        using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                        {
                            if (isExtendedGroupAndCalcBase)
                            {
                                BuildElectericalParameters(dbDataReader, feederList, ref standardMeasurementParameters);
                            }
                            else
                            {
                                BuildElectericalParameters(dbDataReader, feederList, ref standardMeasurementParameterDictionary);
                            }
                        }
                    }

                    // Feeder rows use the feeder prefix and postfix lists and are tagged with the
                    // feeder key; empty feeders skip this query.
                    if (!isFeederEmpty)
                    {
                        var feederList2 = new List<uint>();
                        feederList2.Add(networkType.Key);

                        // feeder parameters(electrical parameter)                    
                        StringBuilder otherNetworkParams = new StringBuilder();
                        string selectParams4 = PrepareSourceNetworkFeederInnerQuery(feederParameterPrefix, feederParameterPostfix, true);
                        selectDataQuery = new SelectQuery(
                                "SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE ((" + selectParams4 + ") " + customizedSelectSql + ")"
                            );

                        using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                        {
                            if (isExtendedGroupAndCalcBase)
                            {
                                BuildElectericalParameters(dbDataReader, feederList2, ref standardMeasurementParameters);
                            }
                            else
                            {
                                BuildElectericalParameters(dbDataReader, feederList2, ref standardMeasurementParameterDictionary);
                            }
                        }
                    }
                }

                // channel & system parameters
                if (channels.Count > 0)
                {
                    // The channel query gets the same group/calc-base suffix as the electrical
                    // queries, so channel parameters are narrowed by the same pairs.
                    string selectParamsChannel = PrepareChannelInnerQuery(); //parameters for all channels
                    selectDataQuery = new SelectQuery(
                    "SELECT Parameter,Quantity,Interval,SupportChannelType FROM  MeasurementParameters  WHERE ((" + selectParamsChannel + ") " + customizedSelectSql + ")"
                        );
                    using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                    {
                        if (isExtendedGroupAndCalcBase)
                        {
                            BuildChannelParametersWithoutElectricalParameters(
                                dbDataReader,
                                channels, 
                                ref standardMeasurementParameters);
                        }
                        else
                        {
                            BuildChannelParametersWithoutElectricalParameters(
                                dbDataReader,
                                channels, 
                                ref standardMeasurementParameterDictionary);
                        }
                    }
                }

                // The in-memory selection below runs after the commit, so the connection is
                // already released when the dictionary is walked.
                dataAgent.CommitTransaction();
            }

            // Dictionary path only: for each index i the list under groupList[i] and then
            // calcBaseList[i] is merged into the result. A pair missing at either level adds
            // nothing.
            if (!isExtendedGroupAndCalcBase)
            {
                for (int i = 0; i < groupList.Count; i++)
                {
                    List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter> TestStandardMeasurementParameters;
                    Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase, List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>> calcBaseToStdMsrParamList;
                    if (standardMeasurementParameterDictionary.TryGetValue(groupList[i], out calcBaseToStdMsrParamList))
                    {
                        if (calcBaseToStdMsrParamList.TryGetValue(calcBaseList[i], out TestStandardMeasurementParameters))
                        {
                            // UnionWith keeps set semantics, so pairs whose lists share entries do
                            // not add duplicates, as far as StandardMeasurementParameter equality
                            // allows.
                            standardMeasurementParameters.UnionWith(TestStandardMeasurementParameters);
                        }
                    }
                }
            }
            // Unlike the other recalc overloads, this one does not touch _connectionCounter.
            return standardMeasurementParameters;
        }
        /// <summary>
        /// Returns parameter names (strings) rather than objects, for one resolution. Every query
        /// excludes rows whose FetchDataMethodFlag equals NO_FETCH_AND_CALC and adds a resolution
        /// column test. The resolution number and intervalSynchronized are also passed to each
        /// builder, along with the same shared string set.
        /// </summary>
        public override HashSet<string> GetParametersForRecalcRes(Dictionary<uint, FENROBEX.Data.Configurations.Enums.ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, byte resolutionNum, FENROBEX.Data.Measurements.Enums.IntervalSynchronized intervalSynchronized = IntervalSynchronized.ALL)
        {
            HashSet<string> standardMeasurementParameters = new HashSet<string>();

            FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery selectDataQuery = null;

            // The fragment is completed later with true.ToString(), which is "True". Resolution 2
            // yields " AND Resolution_2 = True" and resolution 3 yields " AND Resolution_3 =
            // True". Any other value yields " AND TRUE = True", which PostgreSQL treats as always
            // true, so no column limits the rows.
            string TestResultantion = " AND TRUE = ";
            if (resolutionNum == 2)
            {
                TestResultantion = " AND Resolution_2 = ";
            }
            else
            if (resolutionNum == 3)
            {
                TestResultantion = " AND Resolution_3 = ";
            }

            // Raised here and lowered after the using block, as in the first overload.
            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                List<string> networkParameterPrefix;
                List<string> networkParameterPostfix;
                List<string> feederParameterPrefix;
                List<string> feederParameterPostfix;
                foreach (var networkType in feederToTopology)
                {
                    var topology = networkType.Value;
                    bool isFeederEmpty = !notEmptyFeeders.Contains(networkType.Key);

                    // The first and third out values land in variables whose names are swapped
                    // compared with the overloads above. The first value (network prefixes) is
                    // still used for the network query and the third (feeder prefixes) for the
                    // feeder query, so the conditions match the earlier methods.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topology, isFeederEmpty, out feederParameterPrefix, out networkParameterPostfix, out networkParameterPrefix, out feederParameterPostfix);

                    // network parameters(electrical parameter)
                    string selectParams = PrepareSourceNetworkFeederInnerQuery(feederParameterPrefix, null, false);
                    // Example for resolution 2: "WHERE (inner) AND FetchDataMethodFlag <><n> AND
                    // Resolution_2 = True", where n is the integer value of NO_FETCH_AND_CALC.
                    selectDataQuery = new SelectQuery(
                        "SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE (" + selectParams + ") AND FetchDataMethodFlag <>" + ((int)(FetchingMethodEnum.NO_FETCH_AND_CALC)).ToString() + TestResultantion + true.ToString()
                        );
                    // A one-element list holding the Network source id tags the network-level
                    // rows, as in the first overload.
                    List<uint> SourceTypeFlagListing = new List<uint>() { (uint)FENROBEX.Data.Configurations.Enums.SourceTypeEnum.Network };
                    using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                    {
                        // This builder overload also receives the resolution and
                        // interval-synchronization filter, so rows can be narrowed again beyond
                        // the SQL conditions.
                        BuildElectericalParameters(dbDataReader, SourceTypeFlagListing, (int)resolutionNum, intervalSynchronized, ref standardMeasurementParameters);
                    }

                    List<uint> SpecificFeederListing = new List<uint>();
                    uint networkId = 0;
                    // Mapped network rows use the network-postfix list and are tagged with the
                    // network id, and only feeders present in feederToNetworkMap run this query.
                    if (feederToNetworkMap.TryGetValue(networkType.Key, out networkId))
                    {
                        SpecificFeederListing.Add(networkId);
                        string selectParams2 = PrepareSourceNetworkFeederInnerQuery(networkParameterPostfix, null, true);

                        selectDataQuery = new SelectQuery(
                        "SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE (" + selectParams2 + ") AND FetchDataMethodFlag <>" + ((int)(FetchingMethodEnum.NO_FETCH_AND_CALC)).ToString() + TestResultantion + true.ToString()
                            );
                        List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter> standardMeasurementParameterListADR = new List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>();
                        using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                        {
                            BuildElectericalParameters(dbDataReader, SpecificFeederListing, (int)resolutionNum, intervalSynchronized, ref standardMeasurementParameters);
                        }
                    }

                    // Only feeders listed in notEmptyFeeders reach this query.
                    if (!isFeederEmpty)
                    {
                        var feederList2 = new List<uint>();
                        feederList2.Add(networkType.Key);

                        // feeder parameters(electrical parameter)                    
                        string selectParams4 = PrepareSourceNetworkFeederInnerQuery(networkParameterPrefix, feederParameterPostfix, true);
                        // networkParameterPrefix holds the third out value, the feeder prefixes,
                        // so this combines the feeder prefix and postfix lists as the feeder query
                        // does above.
                        selectDataQuery = new SelectQuery(
                                "SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE (" + selectParams4 + ") AND FetchDataMethodFlag <>" + ((int)(FetchingMethodEnum.NO_FETCH_AND_CALC)).ToString() + TestResultantion + true.ToString()
                            );

                        using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                        {
                            BuildElectericalParameters(dbDataReader, feederList2, (int)resolutionNum, intervalSynchronized, ref standardMeasurementParameters);
                        }
                    }
                }

                // channel & system parameters
                if (channels.Count > 0)
                {
                    string selectParamsChannel = PrepareChannelInnerQuery(); //parameters for all channels
                    // The channel query uses the same fetch-method and resolution conditions as
                    // the electrical queries.
                    selectDataQuery = new SelectQuery(
                    "SELECT Parameter,Quantity,Interval,SupportChannelType FROM  MeasurementParameters  WHERE (" + selectParamsChannel + ") AND FetchDataMethodFlag <>" + ((int)(FetchingMethodEnum.NO_FETCH_AND_CALC)).ToString() + TestResultantion + true.ToString()
                        );
                    using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                    {
                        // BuildChannelParameters also takes the resolution and interval filter.
                        // Because the result is a string set, a name that several channels or
                        // feeders produce is stored once.
                        BuildChannelParameters(dbDataReader, channels,
                        (int)resolutionNum, intervalSynchronized, ref standardMeasurementParameters);
                    }
                }

                // All reads commit together; an exception in any of them skips the commit.
                dataAgent.CommitTransaction();
            }

            // Balances the increment on the normal path only.
            _connectionCounter--;
            return standardMeasurementParameters;
        }

        /// <summary>
        /// String-name version of the group-filtered overload, combining the resolution test of the
        /// previous method with the (group, calculation base) pair filter. Neither path here adds a
        /// FetchDataMethodFlag condition. calcBaseList must be at least as long as groupList,
        /// because it is indexed by the same i.
        /// </summary>
        public override HashSet<string> GetParametersForRecalcRes(Dictionary<uint, FENROBEX.Data.Configurations.Enums.ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, byte resolutionNum, List<FENROBEX.Data.Measurements.Enums.Group> groupList, List<FENROBEX.Data.Measurements.Enums.CalculationBase> calcBaseList, FENROBEX.Data.Measurements.Enums.IntervalSynchronized intervalSynchronized = IntervalSynchronized.ALL)
        {
            // Created only when there are 40 or more groups. It maps group to calculation base to
            // a list of names, and is read after commit.
            Dictionary<FENROBEX.Data.Measurements.Enums.Group, Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase, List<string>>> standardMeasurementParameterDictionary = null;
            HashSet<string> standardMeasurementParameters = new HashSet<string>();

            FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery selectDataQuery = null;

            // Same mapping as before: 2 and 3 pick a Resolution column, and any other value gives
            // the always-true " AND TRUE = " test.
            string TestResultantion = " AND TRUE = ";
            if (resolutionNum == 2)
            {
                TestResultantion = " AND Resolution_2 = ";
            }
            else
            if (resolutionNum == 3)
            {
                TestResultantion = " AND Resolution_3 = ";
            }

            bool isExtendedGroupAndCalcBase = false;
            var customizedSelectSql = (string)null;

            var sqlBuilder = new StringBuilder();
            // Fewer than 40 groups puts the pair filter into SQL; 40 or more fetches more rows and
            // selects the pairs in memory.
            if (groupList.Count < 40)
            {
                isExtendedGroupAndCalcBase = true;

                // ESCAPE '\' is style that specify escape symbol in PostgreSQL. So, this must be selected when communicating with PostgreSQL.
                sqlBuilder.Append(" AND (");
                // The group must appear between literal underscores (\_ escaped via ESCAPE '\'),
                // and the calculation base anywhere in the Parameter name.
                for (int i = 0; i < groupList.Count; i++)
                {
                    sqlBuilder
                        .Append("(")
                        .Append("Parameter LIKE '%\\_").Append(groupList[i]).Append("\\_%' ESCAPE '\\'")
                        .Append(" AND ")
                        .Append("Parameter LIKE '%").Append(calcBaseList[i]).Append("%'")
                        .Append(") OR ");
                }
                // This strips the trailing "OR " left by the last clause. An empty groupList
                // writes FALSE instead, so no pair matches.
                if (groupList.Count > 0)
                {
                    sqlBuilder = sqlBuilder.Remove(sqlBuilder.Length - 3, 3);
                }
                else
                {
                    sqlBuilder.Append("FALSE");
                }
                // parenthesis close
                sqlBuilder.Append(")");

                // Example for one pair (G, C): " AND ((Parameter LIKE '%\_G\_%' ESCAPE '\' AND
                // Parameter LIKE '%C%') )".
                customizedSelectSql = sqlBuilder.ToString();
            }
            else
            {
                // customizedSelectSql stays null here, and concatenation turns it into an empty
                // string.
                standardMeasurementParameterDictionary = new Dictionary<FENROBEX.Data.Measurements.Enums.Group, Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase, List<string>>>();
            }

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                List<string> networkParameterPrefix;
                List<string> networkParameterPostfix;
                List<string> feederParameterPrefix;
                List<string> feederParameterPostfix;
                foreach (var networkType in feederToTopology)
                {
                    var topology = networkType.Value;
                    bool isFeederEmpty = !notEmptyFeeders.Contains(networkType.Key);

                    // The names of the first and third out variables are swapped as in the
                    // previous method. The first value still feeds the network query and the third
                    // feeds the feeder query.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topology, isFeederEmpty, out feederParameterPrefix, out networkParameterPostfix, out networkParameterPrefix, out feederParameterPostfix);

                    // network parameters(electrical parameter)
                    string selectParams = PrepareSourceNetworkFeederInnerQuery(feederParameterPrefix, null, false);
                    // string + bool appends "True". Example for resolution 3 on the SQL path:
                    // "((inner)  AND Resolution_3 = True AND ((pair) ))". On the dictionary path
                    // it is "((inner)  AND Resolution_3 = True)".
                    selectDataQuery = new SelectQuery(
                        "SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE ((" + selectParams + ") " + TestResultantion + true + customizedSelectSql + ")"
                        );
                    List<uint> SourceTypeFlagListing = new List<uint>() { (uint)FENROBEX.Data.Configurations.Enums.SourceTypeEnum.Network };
                    using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                    {
                        // The path is fixed before the connection opens: rows go into the flat
                        // string set when SQL already filtered them, and into the nested
                        // dictionary otherwise.
                        if (isExtendedGroupAndCalcBase)
                        {
                            BuildElectericalParameters(dbDataReader, SourceTypeFlagListing, (int)resolutionNum, intervalSynchronized, ref standardMeasurementParameters);
                        }
                        else
                        {
                            BuildElectericalParameters(dbDataReader, SourceTypeFlagListing, (int)resolutionNum, intervalSynchronized, ref standardMeasurementParameterDictionary);
                        }
                    }

                    List<uint> SpecificFeederListing = new List<uint>();
                    uint networkId = 0;
                    // The mapped network query runs only for mapped feeders, and its rows are
                    // tagged with the network id.
                    if (feederToNetworkMap.TryGetValue(networkType.Key, out networkId))
                    {
                        SpecificFeederListing.Add(networkId);
                        string selectParams2 = PrepareSourceNetworkFeederInnerQuery(networkParameterPostfix, null, true);

                        selectDataQuery = new SelectQuery(
                        "SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE ((" + selectParams2 + ") " + TestResultantion + true + customizedSelectSql + ")"
                            );
                        List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter> standardMeasurementParameterListADR = new List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>();
                        using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                        {
                            if (isExtendedGroupAndCalcBase)
                            {
                                BuildElectericalParameters(dbDataReader, SpecificFeederListing, (int)resolutionNum, intervalSynchronized, ref standardMeasurementParameters);
                            }
                            else
                            {
                                BuildElectericalParameters(dbDataReader, SpecificFeederListing, (int)resolutionNum, intervalSynchronized, ref standardMeasurementParameterDictionary);
                            }
                        }
                    }

                    // Empty feeders skip their own parameter query, so only network-level and
                    // mapped network names are gathered for them.
                    if (!isFeederEmpty)
                    {
                        var feederList2 = new List<uint>();
                        feederList2.Add(networkType.Key);

                        // feeder parameters(electrical parameter)                    
                        string selectParams4 = PrepareSourceNetworkFeederInnerQuery(networkParameterPrefix, feederParameterPostfix, true);
                        selectDataQuery = new SelectQuery(
                                "SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE ((" + selectParams4 + ") " + TestResultantion + true + customizedSelectSql + ")"
                            );

                        using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                        {
                            if (isExtendedGroupAndCalcBase)
                            {
                                BuildElectericalParameters(dbDataReader, feederList2, (int)resolutionNum, intervalSynchronized, ref standardMeasurementParameters);
                            }
                            else
                            {
                                BuildElectericalParameters(dbDataReader, feederList2, (int)resolutionNum, intervalSynchronized, ref standardMeasurementParameterDictionary);
                            }
                        }
                    }
                }

                // channel & system parameters
                if (channels.Count > 0)
                {
                    string selectParamsChannel = PrepareChannelInnerQuery(); //parameters for all channels

                    // The channel query carries the resolution test and, on the SQL path, the same
                    // pair filter.
                    selectDataQuery = new SelectQuery(
                    "SELECT Parameter,Quantity,Interval,SupportChannelType FROM  MeasurementParameters  WHERE ((" + selectParamsChannel + ") " + TestResultantion + true + customizedSelectSql + ")"
                        );
                    using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                    {
                        // The same path switch applies to the channel rows.
                        if (isExtendedGroupAndCalcBase)
                        {
                            BuildChannelParameters(dbDataReader, channels,
                        (int)resolutionNum, intervalSynchronized, ref standardMeasurementParameters);
                        }
                        else
                        {
                            BuildChannelParameters(dbDataReader, channels,
                        (int)resolutionNum, intervalSynchronized, ref standardMeasurementParameterDictionary);

                        }
                    }
                }

                // The dictionary is complete at commit; the pair selection below only reads it.
                dataAgent.CommitTransaction();
            }

            // For each index, the names under groupList[i] and calcBaseList[i] are merged; a pair
            // with no entry adds nothing.
            if (!isExtendedGroupAndCalcBase)
            {
                for (int i = 0; i < groupList.Count; i++)
                {
                    List<string> TestStandardMeasurementParameters;
                    Dictionary<FENROBEX.Data.Measurements.Enums.CalculationBase, List<string>> calcBaseToStdMsrParamList;
                    if (standardMeasurementParameterDictionary.TryGetValue(groupList[i], out calcBaseToStdMsrParamList))
                    {
                        if (calcBaseToStdMsrParamList.TryGetValue(calcBaseList[i], out TestStandardMeasurementParameters))
                        {
                            // Being a string set, names shared by several pairs are kept once.
                            standardMeasurementParameters.UnionWith(TestStandardMeasurementParameters);
                        }
                    }
                }
            }
            // This overload leaves _connectionCounter unchanged.
            return standardMeasurementParameters;
        }


        /// <summary>
        /// Builds the parameter sets used for instant fetching. They are grouped by
        /// FetchParametersInfo in the return value, and by instant-support kind in the out map.
        /// Every query asks for rows with SupportInstant above zero and one FetchDataMethodFlag
        /// value, 3 when report parameters are requested and 1 otherwise. After the feeder and
        /// channel reads, custom parameters are always read as well, even with no channels.
        /// </summary>
        public override Dictionary<FetchParametersInfo, HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>> GetInstantMeasuerementPrm(Dictionary<uint, FENROBEX.Data.Configurations.Enums.ChannelTypeEnum> channels, List<uint> notEmptyFeeders, Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, bool isReportPrmReq, float defaultFetchConfig, float defaultSyncConfig, bool isEnergyWithoutCounters, out Dictionary<FENROBEX.Data.Measurements.Enums.SupportInstantParameterEnum, HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            Dictionary<FetchParametersInfo, HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>> fetchingPrmAndReportPrmSetDic = new Dictionary<FetchParametersInfo, HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>>();
            // The out map is created here with both the Supported and SupportedOneTime keys
            // holding empty sets, so callers can index either key even when no rows are found.
            msrPrmSetForInitSyncUtill = new Dictionary<FENROBEX.Data.Measurements.Enums.SupportInstantParameterEnum, HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>>();
            msrPrmSetForInitSyncUtill[FENROBEX.Data.Measurements.Enums.SupportInstantParameterEnum.Supported] = new HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>();
            msrPrmSetForInitSyncUtill[FENROBEX.Data.Measurements.Enums.SupportInstantParameterEnum.SupportedOneTime] = new HashSet<FENROBEX.Data.Measurements.MeasurementParameterBase>();
            FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery selectDataQuery = null;
            List<string> networkParameterPrefix;
            List<string> networkParameterPostfix;
            List<string> feederParameterPrefix;
            List<string> feederParameterPostfix;
            short fetchDataMethodValue;
            // The value is compared with '=' in every electrical and channel query, so one call
            // returns either report rows (3) or fetching rows (1), not both.
            if (isReportPrmReq)
            {
                fetchDataMethodValue = 3;  //reportprm
            }
            else
            {
                fetchDataMethodValue = 1;  //fetchingprm
            }
            Dictionary<uint, Tuple<TagConfigEnum, string>> cpTagSettingDict = new Dictionary<uint, Tuple<TagConfigEnum, string>>();



            // Raised before the agent is created and lowered only after a normal exit from the
            // using block.
            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();

                foreach (var networkType in feederToTopology)
                {
                    var topology = networkType.Value;
                    StringBuilder otherNetworkParams = new StringBuilder();
                    bool isFeederEmpty = !notEmptyFeeders.Contains(networkType.Key);

                    // As in the resolution methods, the first out value is held in
                    // feederParameterPrefix and is used for the network query, and the third is
                    // held in networkParameterPrefix and is used for the feeder query.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topology, isFeederEmpty, out feederParameterPrefix, out networkParameterPostfix, out networkParameterPrefix, out feederParameterPostfix);

                    // network parameters(electrical parameter)
                    string selectParams = PrepareSourceNetworkFeederInnerQuery(feederParameterPrefix, null, false); ;
                    // These queries also select SupportInstant and FetchingPeriod, which the
                    // instant builder receives with the default fetch and sync settings.
                    selectDataQuery = new SelectQuery(
                        "SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + selectParams + ") AND SupportInstant > 0 AND FetchDataMethodFlag = " + fetchDataMethodValue.ToString()
                        );
                    using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                    {
                        // Unlike the recalc methods, the instant builder takes one source id
                        // instead of a list, plus two string arguments that are passed as empty
                        // strings here. Network-level rows use the Network source id.
                        BuildInstantElectricalParameters(dbDataReader, (uint)FENROBEX.Data.Configurations.Enums.SourceTypeEnum.Network, defaultFetchConfig, defaultSyncConfig, isEnergyWithoutCounters, ref fetchingPrmAndReportPrmSetDic, ref msrPrmSetForInitSyncUtill, "", "");
                    }

                    uint networkId = 0;
                    // When the feeder maps to a network, that network's postfix parameters are
                    // read and tagged with networkId.
                    if (feederToNetworkMap.TryGetValue(networkType.Key, out networkId))
                    {
                        string selectParams2 = PrepareSourceNetworkFeederInnerQuery(networkParameterPostfix, null, true); ;
                        selectDataQuery = new SelectQuery(
                            "SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + selectParams2 + ") AND SupportInstant > 0 AND FetchDataMethodFlag = " + fetchDataMethodValue.ToString()
                            );

                        using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                        {
                            BuildInstantElectricalParameters(dbDataReader, networkId, defaultFetchConfig, defaultSyncConfig, isEnergyWithoutCounters, ref fetchingPrmAndReportPrmSetDic, ref msrPrmSetForInitSyncUtill, "", "");
                        }
                    }

                    // Non-empty feeders add their own instant parameters, tagged with the feeder
                    // key.
                    if (!isFeederEmpty)
                    {
                        string selectParams4 = PrepareSourceNetworkFeederInnerQuery(networkParameterPrefix, feederParameterPostfix, true);
                        selectDataQuery = new SelectQuery(
                                "SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + selectParams4 + ") AND SupportInstant > 0 AND FetchDataMethodFlag = " + fetchDataMethodValue.ToString()
                            );

                        using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                        {
                            BuildInstantElectricalParameters(dbDataReader, networkType.Key, defaultFetchConfig, defaultSyncConfig, isEnergyWithoutCounters, ref fetchingPrmAndReportPrmSetDic, ref msrPrmSetForInitSyncUtill, "", "");
                        }
                    }
                }

                // channel & system parameters
                if (channels.Count > 0)
                {
                    string selectParamsChannel = PrepareChannelInnerQuery(); //parameters for all channels
                    // SupportChannelType is selected in addition for channel rows, and the channel
                    // builder gets the channel-to-type map but not isEnergyWithoutCounters.
                    selectDataQuery = new SelectQuery(
                        "SELECT Parameter,Quantity,Interval,SupportInstant,SupportChannelType,FetchingPeriod FROM  MeasurementParameters  WHERE (" + selectParamsChannel + ") AND SupportInstant > 0 AND FetchDataMethodFlag = " + fetchDataMethodValue.ToString()
                        );
                    using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                    {
                        BuildInstantChannelParameters(dbDataReader, channels, defaultFetchConfig, defaultSyncConfig, ref fetchingPrmAndReportPrmSetDic, ref msrPrmSetForInitSyncUtill);
                    }
                }

                //custom parameters
                selectDataQuery = new SelectQuery(PrepareCustomInnerQuery(true));
                // Custom parameters are read whether or not any feeder or channel query ran. The
                // query text comes entirely from PrepareCustomInnerQuery(true), so the
                // SupportInstant and flag conditions above are not added here.
                using (var dbDataReader = dataAgent.ExecuteReader(selectDataQuery))
                {
                    BuildInstantCustomParameters(dbDataReader, defaultFetchConfig, defaultSyncConfig, ref fetchingPrmAndReportPrmSetDic, ref msrPrmSetForInitSyncUtill);
                }

                // Committed only after the custom read succeeds, so all four kinds of reads share
                // one transaction.
                dataAgent.CommitTransaction();
            }

            _connectionCounter--;
            // The out map has already been filled alongside this dictionary by the same builder
            // calls.
            return fetchingPrmAndReportPrmSetDic;
        }
    }
}

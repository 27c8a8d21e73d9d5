/*
 * Works out which measurement parameters apply to a set of feeders, networks and channels by
 * querying the MeasurementParameters table, and in one method the Historicaly_DataMapping table.
 * Each public method opens a SqlDataAgent connection and begins a transaction. For each feeder it
 * gets four support-unit lists from TopologyParametersUtil and runs up to three queries: the
 * source set tagged with UID 1, network+feeder when the feeder has a network mapping, and
 * source+feeder when the feeder is listed in notEmptyFeeders. Channel and custom-parameter queries
 * follow, and every reader goes to a Build* helper that adds to a result collection shared across
 * the whole call. The transaction is committed before the result is returned.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.Configurations.Utils;
using FENROBEX.Server.Managers.DataFetcher;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        #region Recalc Res

        /// <summary>
        /// Returns the parameter name strings for resolution recalculation, filtered by resolution
        /// column and by the (group, calculation base) pairs in groupList and calcBaseList, which
        /// are read index by index. calcBaseList therefore needs at least as many entries as
        /// groupList. With fewer than 40 groups the pair filter is written into the SQL and the
        /// rows go straight into the result set. Otherwise rows are collected per group and
        /// calculation base and joined with the result afterwards.
        /// </summary>
        public override HashSet<string> GetParametersForRecalcRes(
            Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology,
            Dictionary<uint, uint> feederToNetworkMap,
            byte resolutionNum,
            List<Group> groupList,
            List<CalculationBase> calcBaseList,
            IntervalSynchronized intervalSynchronized = IntervalSynchronized.Sync)
        {
            #region Fields

            // Filled only in the 40-or-more-groups mode, where BuildElectericalParameters sorts
            // rows by group and calculation base instead of into a flat set. It stays null in the
            // SQL-filter mode.
            Dictionary<Group, Dictionary<CalculationBase, List<string>>> groupCalcBaseToRelevantParameter = null;
            // The result set, returned as is. Being a HashSet, a name produced by several feeders
            // or queries appears once.
            var measurementParametersStrings = new HashSet<string>();
            // Reused for every query in the method, and each query replaces the previous one.
            SelectQuery selectQuery = null;


            // Only resolutions 2 and 3 add a column filter. For any other value the "1" appended
            // after it gives the always-true " AND 1 = 1".
            string resolutionString = " AND 1 = ";
            // Resolution_2 and Resolution_3 are the only column names this method can put into the
            // SQL.
            if (resolutionNum == 2)
            {
                resolutionString = " AND Resolution_2 = ";
            }
            else if (resolutionNum == 3)
            {
                resolutionString = " AND Resolution_3 = ";
            }



            // Picks the mode for every later Build call and for the union step at the end. true
            // means the pair filter is in the SQL text.
            bool isStaticVariableParameter = false;
            var groupCalcBaseString = new StringBuilder();
            // Below 40 pairs the filter is built as SQL. For example, with two groups G1/G2 and
            // bases C1/C2 the clause becomes " AND ((Parameter LIKE '%[_]G1[_]%' AND Parameter
            // LIKE '%C1%') OR (Parameter LIKE '%[_]G2[_]%' AND Parameter LIKE '%C2%'))", using
            // each value's string form.
            if (groupList.Count < 40)
            {
                isStaticVariableParameter = true;
                groupCalcBaseString.Append(" AND (");

                for (int i = 0; i < groupList.Count; i++)
                {
                    // In SQL Server LIKE, [_] matches a literal underscore, so the group's text
                    // has to sit between two underscores in the name. The calculation base only
                    // has to appear somewhere in it.
                    groupCalcBaseString.Append("(Parameter LIKE '%[_]")
                        .Append(groupList[i])
                        .Append("[_]%' AND Parameter LIKE '%")
                        .Append(calcBaseList[i])
                        .Append("%') OR ");
                }

                // Drops the trailing "OR " (three characters) so the clause ends on the last pair.
                // An empty groupList writes 1=0 instead, so no pair matches.
                if (groupList.Count == 0)
                    groupCalcBaseString.Append("1=0 OR ");
                // Worked example: with one pair the builder holds " AND ((…) OR " before this
                // call, and " AND ((…)" after it. The next line then closes the outer parenthesis.
                groupCalcBaseString.Remove(groupCalcBaseString.Length - 3, 3);
                groupCalcBaseString.Append(")");
            }
            else
            {
                // In this mode groupCalcBaseString stays empty, so the queries carry no group
                // filter and fetch every row that matches by resolution.
                groupCalcBaseToRelevantParameter = new Dictionary<Group, Dictionary<CalculationBase, List<string>>>();
            }
            #endregion

            // A single connection and transaction serves all the queries in this method, and the
            // commit below ends it.
            using (SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();
                sqlDataAgent.BeginTransaction();

                #region Measurement Parameters
                #region Electrical parameters

                foreach (var feederToTopo in feederToTopology)
                {
                    var topo = feederToTopo.Value;
                    // A feeder missing from notEmptyFeeders is treated as source-only. This
                    // changes the support-unit lists returned below and skips the source+feeder
                    // query.
                    bool isOnlySource = !notEmptyFeeders.Contains(feederToTopo.Key);

                    List<string> allowedSupportUnits;
                    List<string> networkAllowedSupportUnits;
                    List<string> sourceAllowedSupportUnits;
                    List<string> generalSupportUnits;

                    // Fills all four lists for this topology. The three queries below each use a
                    // different list: allowedSupportUnits alone, then networkAllowedSupportUnits
                    // with a null general list and true, then sourceAllowedSupportUnits with
                    // generalSupportUnits and true.
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topo, isOnlySource, out allowedSupportUnits, out networkAllowedSupportUnits, out sourceAllowedSupportUnits, out generalSupportUnits);
                    var querySourceNetwork = PrepareSourceNetworkFeederInnerQuery(allowedSupportUnits);
                    // The int 1 is concatenated onto resolutionString. With resolutionNum 2 and
                    // the SQL filter in use, the WHERE reads "((inner)  AND Resolution_2 = 1 AND
                    // (pairs…))".
                    selectQuery = new SelectQuery("SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE ((" + querySourceNetwork + ") " + resolutionString + 1 + groupCalcBaseString + ")");

                    //Calculate source+Feeder   network+Feeder  network+source 
                    List<uint> feeders = new List<uint>() { 1 };
                    // This first query is tagged with the fixed UID 1 passed in feeders, not with
                    // the feeder's own key.
                    using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                    {
                        // There are two overloads of BuildElectericalParameters: one adds names to
                        // the flat HashSet, the other sorts them into the group/calculation-base
                        // dictionary. The same choice recurs after every query.
                        if (isStaticVariableParameter)
                        {
                            BuildElectericalParameters(dr, feeders, resolutionNum,intervalSynchronized, ref measurementParametersStrings);
                        }
                        else
                        {
                            BuildElectericalParameters(dr, feeders, resolutionNum, intervalSynchronized, ref groupCalcBaseToRelevantParameter);
                        }
                    }

                    //Network+Feeder
                    var networkFeeders = new List<uint>();


                    uint networkUID;
                    // The network+feeder query runs only when this feeder has a network mapping.
                    // Its rows are tagged with the network UID.
                    if (feederToNetworkMap.TryGetValue(feederToTopo.Key, out networkUID))
                    {
                        networkFeeders.Add(networkUID);
                        var queryNetworkFeeder = PrepareSourceNetworkFeederInnerQuery(networkAllowedSupportUnits, null, true);
                        selectQuery = new SelectQuery("SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE ((" + queryNetworkFeeder + ") " + resolutionString + 1 + groupCalcBaseString + ")");

                        using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                        {
                            if (isStaticVariableParameter)
                            {
                                BuildElectericalParameters(dr, networkFeeders, resolutionNum, intervalSynchronized, ref measurementParametersStrings);
                            }
                            else
                            {
                                BuildElectericalParameters(dr, networkFeeders,resolutionNum, intervalSynchronized, ref groupCalcBaseToRelevantParameter);
                            }
                        }
                    }

                    // The source+feeder query runs only for feeders with content. Its rows are
                    // tagged with the feeder's own key.
                    if (!isOnlySource)
                    {
                        var sourceFeeders = new List<uint>();
                        sourceFeeders.Add(feederToTopo.Key);
                        var queryNetworkFeeder = PrepareSourceNetworkFeederInnerQuery(sourceAllowedSupportUnits, generalSupportUnits, true);

                        selectQuery = new SelectQuery("SELECT Parameter,Quantity,Interval FROM  MeasurementParameters  WHERE ((" + queryNetworkFeeder + ") " + resolutionString + 1 + groupCalcBaseString + ")");
                        //Source + Feeder
                        using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                        {
                            if (isStaticVariableParameter)
                            {
                                BuildElectericalParameters(dr, sourceFeeders, resolutionNum, intervalSynchronized, ref measurementParametersStrings);
                            }
                            else
                            {
                                BuildElectericalParameters(dr, sourceFeeders, resolutionNum, intervalSynchronized, ref groupCalcBaseToRelevantParameter);
                            }
                        }
                    }
                }
                #endregion

                #region Channels

                // Channels are queried once for the whole call, not once per feeder. This query
                // also selects SupportChannelType, which BuildChannelParameters reads together
                // with the channels map.
                if (channels.Count > 0)
                {
                    var channelQueryString = PrepareChannelInnerQuery();
                    selectQuery = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportChannelType FROM  MeasurementParameters  WHERE ((" + channelQueryString + ") " + resolutionString + 1 + groupCalcBaseString + ")");

                    using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                    {
                        if (isStaticVariableParameter)
                        {
                            BuildChannelParameters(dr, channels, resolutionNum, intervalSynchronized, ref measurementParametersStrings);
                        }
                        else
                        {
                            BuildChannelParameters(dr, channels,resolutionNum, intervalSynchronized, ref groupCalcBaseToRelevantParameter);
                        }
                    }
                }
                #endregion
                #endregion

                // Committing ends the transaction before the reader results are combined. The
                // queries are SELECTs only.
                sqlDataAgent.CommitTransaction();
            }

            #region Union Results
            // Runs only in dictionary mode. For each index i it takes the names stored under
            // groupList[i] and then calcBaseList[i]. A pair with no collected rows adds nothing,
            // and names shared by several pairs collapse in the set.
            if(!isStaticVariableParameter)
            {
                Dictionary<CalculationBase, List<string>> calcBaseToRelevantParameter;
                List<string> RelevantParameters;
                for (int i = 0; i < groupList.Count; i++)
                {
                    if (groupCalcBaseToRelevantParameter.TryGetValue(groupList[i], out calcBaseToRelevantParameter))
                    {
                        if (calcBaseToRelevantParameter.TryGetValue(calcBaseList[i], out RelevantParameters))
                        {
                            measurementParametersStrings.UnionWith(RelevantParameters);
                        }
                    }
                }
            }
            #endregion

            return measurementParametersStrings;
        }

        #endregion

        /// <summary>
        /// Collects the instant-capable parameters (SupportInstant &gt; 0) for the given feeders,
        /// networks, channels and custom parameters, grouped by FetchParametersInfo. At the same
        /// time it splits them into CALCULATED and DIRECTLY_FETCHED sets in
        /// msrPrmSetForInitSyncUtill. defaultFetchConfig, defaultSyncConfig and
        /// isEnergyWithoutCounters are passed through to the Build helpers unchanged. No resolution
        /// or group filter applies here.
        /// </summary>
        public override Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>> GetInstantMeasuerementPrm(
            Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology,
            Dictionary<uint, uint> feederToNetworkMap,
            bool isReportPrmReq, float defaultFetchConfig, float defaultSyncConfig,
            bool isEnergyWithoutCounters,
            out Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>> msrPrmSetForInitSyncUtill)
        {
            #region Fields
            var measurementParametersSet = new Dictionary<FetchParametersInfo, HashSet<MeasurementParameterBase>>();
            msrPrmSetForInitSyncUtill = new Dictionary<SupportInstantParameterEnum, HashSet<MeasurementParameterBase>>();
            // Both keys are created up front, so callers can index either one even when no query
            // returns rows for it.
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.CALCULATED] = new HashSet<MeasurementParameterBase>();
            msrPrmSetForInitSyncUtill[SupportInstantParameterEnum.DIRECTLY_FETCHED] = new HashSet<MeasurementParameterBase>();
            SelectQuery selectQuery = null;


            List<string> networkAllowedSupportUnits;
            List<string> sourceAllowedSupportUnits;
            List<string> allowedSupportUnits;
            List<string> generalSupportUnits;

            short fetchMethodFlag;
            // Report requests select rows flagged DisplayInLVS and all other requests select
            // Binary rows. The flag is written into each query as its short value.
            if (isReportPrmReq)
                fetchMethodFlag = (short)FetchingMethodEnum.DisplayInLVS;
            else
                fetchMethodFlag = (short)FetchingMethodEnum.Binary;


            #endregion

            // Raised before the connection opens and lowered after the using block closes it. The
            // other counter-keeping methods in this class follow the same pattern.
            _connectionCounter++;
            using (SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();
                sqlDataAgent.BeginTransaction();

                #region Electrical parameters

                foreach (var feederToTopo in feederToTopology)
                {

                    var topo = feederToTopo.Value;
                    bool isOnlySource = !notEmptyFeeders.Contains(feederToTopo.Key);

                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topo, isOnlySource, out allowedSupportUnits, out networkAllowedSupportUnits, out sourceAllowedSupportUnits, out generalSupportUnits);
                    var querySourceNetwork = PrepareSourceNetworkFeederInnerQuery(allowedSupportUnits);
                    // Unlike the recalc queries, these filter on SupportInstant > 0 and the fetch
                    // method flag. They also select FetchingPeriod, which the instant builders
                    // read.
                    selectQuery = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + querySourceNetwork + ") AND SupportInstant > 0 AND FetchDataMethodFlag = " + fetchMethodFlag);

                    using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                    {
                        // The source query is tagged with UID 1, as in the other methods. The two
                        // dictionaries are passed by ref and filled across every query in the
                        // call.
                        BuildInstantElectricalParameters(dr, 1, defaultFetchConfig, defaultSyncConfig, isEnergyWithoutCounters, ref measurementParametersSet,ref msrPrmSetForInitSyncUtill);
                    }

                    uint networkUID;
                    if (feederToNetworkMap.TryGetValue(feederToTopo.Key, out networkUID))
                    {
                        var queryNetworkFeeder = PrepareSourceNetworkFeederInnerQuery(networkAllowedSupportUnits, null, true);
                        selectQuery = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + queryNetworkFeeder + ") AND SupportInstant > 0 AND FetchDataMethodFlag = " + fetchMethodFlag);
                        using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                        {
                            // Rows from the network query are tagged with the network UID found
                            // for this feeder.
                            BuildInstantElectricalParameters(dr,networkUID, defaultFetchConfig, defaultSyncConfig, isEnergyWithoutCounters, ref measurementParametersSet, ref msrPrmSetForInitSyncUtill);
                        }
                    }

                    if (!isOnlySource)
                    {
                        var queryNetworkFeeder = PrepareSourceNetworkFeederInnerQuery(sourceAllowedSupportUnits, generalSupportUnits, true);
                        selectQuery = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + queryNetworkFeeder + ") AND SupportInstant > 0 AND FetchDataMethodFlag = " + fetchMethodFlag);
                        using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                        {
                            // Source+feeder rows are tagged with the feeder's own key, and only
                            // feeders listed in notEmptyFeeders reach this branch.
                            BuildInstantElectricalParameters(dr, feederToTopo.Key, defaultFetchConfig, defaultSyncConfig, isEnergyWithoutCounters, ref measurementParametersSet, ref msrPrmSetForInitSyncUtill);
                        }
                    }
                }
                #endregion

                #region Channels

                if (channels.Count > 0)
                {
                    var channelQueryString = PrepareChannelInnerQuery();
                    selectQuery = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,SupportChannelType,FetchingPeriod FROM  MeasurementParameters  WHERE (" + channelQueryString + ") AND SupportInstant > 0 AND FetchDataMethodFlag = " + fetchMethodFlag);

                    using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                    {
                        // The channel builder gets the whole channels map and matches rows to
                        // channels through the SupportChannelType column selected above.
                        BuildInstantChannelParameters(dr, channels, defaultFetchConfig, defaultSyncConfig, ref measurementParametersSet, ref msrPrmSetForInitSyncUtill);
                    }
                }
                #endregion

                #region Custom Parameters
                // The custom query always runs, whether or not any feeders or channels were given,
                // and its text comes entirely from PrepareCustomInnerQuery.
                var customQueryString = PrepareCustomInnerQuery(isInstant: true);
                selectQuery = new SelectQuery(customQueryString);
                using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                {
                    BuildInstantCustomParameters(dr, defaultFetchConfig, defaultSyncConfig, ref measurementParametersSet, ref msrPrmSetForInitSyncUtill);
                }
                #endregion

                // Commit follows the custom query, so every read above happens inside one
                // transaction.
                sqlDataAgent.CommitTransaction();
            }
            _connectionCounter--;

            return measurementParametersSet;
        }

        /// <summary>
        /// Same walk as GetInstantMeasuerementPrm, with two differences: there is no SupportInstant
        /// filter, and the fetch method comes straight from the argument. Results go into one flat
        /// set, and the custom parameters come back only as the string produced by
        /// BuildInstantCustomParameters.
        /// </summary>
        public override HashSet<MeasurementParameterBase> GetMeasuerementPrm(
            Dictionary<uint, ChannelTypeEnum> channels,
            List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology,
            Dictionary<uint, uint> feederToNetworkMap, 
            FetchingMethodEnum fetchingMethodEnum,
            out string customPrmsString)
        {
            #region Fields
            var measurementParametersSet = new HashSet<MeasurementParameterBase>();
            SelectQuery selectQuery = null;


            List<string> networkAllowedSupportUnits;
            List<string> sourceAllowedSupportUnits;
            List<string> allowedSupportUnits;
            List<string> generalSupportUnits;

            // The enum value is cast to short and written into every query, including the custom
            // one built below.
            short fetchMethodFlag = (short)fetchingMethodEnum;


            #endregion

            _connectionCounter++;
            using (SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();
                sqlDataAgent.BeginTransaction();

                #region Electrical parameters

                foreach (var feederToTopo in feederToTopology)
                {

                    var topo = feederToTopo.Value;
                    bool isOnlySource = !notEmptyFeeders.Contains(feederToTopo.Key);

                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topo, isOnlySource, out allowedSupportUnits, out networkAllowedSupportUnits, out sourceAllowedSupportUnits, out generalSupportUnits);
                    var querySourceNetwork = PrepareSourceNetworkFeederInnerQuery(allowedSupportUnits);
                    selectQuery = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + querySourceNetwork + ") AND FetchDataMethodFlag = " + fetchMethodFlag);

                    using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                    {
                        // This overload takes no fetch or sync defaults and fills a single set.
                        // Rows are tagged with UID 1, as in the other methods.
                        BuildInstantElectricalParameters(dr, 1, ref measurementParametersSet);
                    }

                    uint networkUID;
                    if (feederToNetworkMap.TryGetValue(feederToTopo.Key, out networkUID))
                    {
                        var queryNetworkFeeder = PrepareSourceNetworkFeederInnerQuery(networkAllowedSupportUnits, null, true);
                        selectQuery = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + queryNetworkFeeder + ") AND FetchDataMethodFlag = " + fetchMethodFlag);
                        using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                        {
                            // Network rows are tagged with the network UID found for this feeder.
                            BuildInstantElectricalParameters(dr, networkUID, ref measurementParametersSet);
                        }
                    }

                    if (!isOnlySource)
                    {
                        var queryNetworkFeeder = PrepareSourceNetworkFeederInnerQuery(sourceAllowedSupportUnits, generalSupportUnits, true);
                        selectQuery = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,FetchingPeriod FROM  MeasurementParameters  WHERE (" + queryNetworkFeeder + ") AND FetchDataMethodFlag = " + fetchMethodFlag);
                        using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                        {
                            // Source+feeder rows are tagged with the feeder key.
                            BuildInstantElectricalParameters(dr, feederToTopo.Key, ref measurementParametersSet);
                        }
                    }
                }
                #endregion

                #region Channels

                if (channels.Count > 0)
                {
                    var channelQueryString = PrepareChannelInnerQuery();
                    selectQuery = new SelectQuery("SELECT Parameter,Quantity,Interval,SupportInstant,SupportChannelType,FetchingPeriod FROM  MeasurementParameters  WHERE (" + channelQueryString + ") AND FetchDataMethodFlag = " + fetchMethodFlag);

                    using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                    {
                        // There is one channel query per call, matched against the whole channels
                        // map.
                        BuildInstantChannelParameters(dr, channels, ref measurementParametersSet);
                    }
                }
                #endregion

                #region Custom Parameters
                // This overload of PrepareCustomInnerQuery receives the fetch method flag, so the
                // custom rows are selected by the same flag as the queries above.
                var customQueryString = PrepareCustomInnerQuery(fetchMethodFlag);
                selectQuery = new SelectQuery(customQueryString);
                using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                {
                    // The out parameter is assigned inside the using block. It is the only value
                    // this method takes from the custom rows.
                    customPrmsString = BuildInstantCustomParameters(dr);
                }
                #endregion

                sqlDataAgent.CommitTransaction();
            }
            _connectionCounter--;

            return measurementParametersSet;
        }


        /// <summary>
        /// Adds the supported standard parameter names for the given feeders and channels to
        /// standardParameters, and returns the custom parameters as a string. Query templates are
        /// two-element lists, a prefix and a suffix, with the topology- or channel-specific
        /// condition placed between them. Unlike the other methods, channels are queried once per
        /// feeder, with that feeder's key, network UID and topology.
        /// </summary>
        public override void GetSupportedMeasurementParameters(Dictionary<uint, ChannelTypeEnum> channels, List<uint> notEmptyFeeders,
            Dictionary<uint, TopologyEnum> feederToTopology, Dictionary<uint, uint> feederToNetworkMap, bool isInstant, long startTime,
            long endTime, bool isIgnoreParameterCalculationStatus,bool isRealTimeOperation,  ref HashSet<string> standardParameters, out string customParameters)
        {
            var factoryRegParameters = new List<string>();
            var channelRegParameters = new List<string>();
            var measurementParameters = new HashSet<string>();
            // Stays empty when no fetch-method filter applies. Worked cases for non-instant calls:
            // ignore unset and a range at or above BINARY_MAXIMUM_DURATION gives the first filter
            // below; a shorter range gives the second; ignore set with a long range leaves it
            // empty, so no flag filter is used.
            var flagString = string.Empty;

            //In interval data we take only the regular parameters and not all the maximum values unless the user check it
            if (!isIgnoreParameterCalculationStatus &&
                (endTime - startTime) >= GlobalConfigurations.BINARY_MAXIMUM_DURATION.TicksTelroLor)
            {
                // This drops rows whose FetchDataMethodFlag is 0 or 7 and keeps every other flag
                // value.
                flagString = "AND FetchDataMethodFlag != 0 AND FetchDataMethodFlag != 7";
            }

            //When fetching instaneous we take only instance parameters
            //In interval and custom we can take all the parameter and do not need to take account of instance column 
            if (isInstant)
            {
                // Instant templates require SupportInstant > 0 and never use flagString. They
                // select SupportInstant, which the instant builders read.
                factoryRegParameters = new List<string> { "SELECT Parameter,Quantity, SupportInstant FROM MeasurementParameters WHERE (", ") AND SupportInstant > 0" };
                channelRegParameters = new List<string> { "SELECT Parameter, Quantity, SupportChannelType, SupportInstant FROM MeasurementParameters WHERE (", ") AND SupportInstant > 0" };
            }
            else if ((endTime - startTime) < GlobalConfigurations.BINARY_MAXIMUM_DURATION.TicksTelroLor)
            {
                // For short ranges, rows flagged 0 or 7 are kept only when Parameter does not
                // match the LIKE pattern '%_B10MIN_%'. This replaces the stricter filter from
                // above, which only applies to long ranges.
                flagString = "AND ((FetchDataMethodFlag != 0 AND FetchDataMethodFlag != 7) OR (Parameter NOT LIKE '%_B10MIN_%'))";
            }

            if (!isInstant)
            {
                // Non-instant templates select FetchDataMethodFlag and append the chosen
                // flagString after the closing parenthesis of the inner condition.
                factoryRegParameters = new List<string> { "SELECT Parameter,Quantity,FetchDataMethodFlag FROM MeasurementParameters WHERE (", ") " + flagString };
                channelRegParameters = new List<string> { "SELECT Parameter, Quantity, SupportChannelType, FetchDataMethodFlag FROM MeasurementParameters WHERE (", ") " + flagString };
            }

            // Shared by every channel builder call in this method, across all feeders and the site
            // case, so entries added for one feeder remain visible to the next.
            var tagTypeUIDToTagMapping = new Dictionary<Tuple<uint, uint>, Tuple<TagConfigEnum, string>>();
            SelectQuery selectQuery = null;
            
            _connectionCounter++;
            using (SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();
                sqlDataAgent.BeginTransaction();

                #region Electrical parameters

                // Each pass runs the source, network+feeder and source+feeder queries, then the
                // channel query for this feeder, all on the one open transaction.
                foreach (var feederToTopo in feederToTopology)
                {
                    var topo = feederToTopo.Value;

                    bool isOnlySource = !notEmptyFeeders.Contains(feederToTopo.Key);
                    
                    List<string> networkAllowedSupportUnits;
                    List<string> sourceAllowedSupportUnits;
                    List<string> allowedSupportUnits;
                    List<string> generalSupportUnits;

                    
                    TopologyParametersUtil.GetParametersPostfixAndPrefixForTopology(topo, isOnlySource, out allowedSupportUnits, out networkAllowedSupportUnits, out sourceAllowedSupportUnits, out generalSupportUnits);

                    var querySourceNetwork = PrepareSourceNetworkFeederInnerQuery(allowedSupportUnits);
                    // The inner condition goes between the template's prefix and suffix, so the
                    // suffix closes its parenthesis.
                    selectQuery = new SelectQuery(factoryRegParameters[0] + querySourceNetwork + factoryRegParameters[1]);
                    //Calculate source+Feeder   network+Feeder  network+source 
                    uint networkUID;
                    using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                    {
                        // The instant builder takes isRealTimeOperation and the standard set only.
                        // The interval builder also fills measurementParameters, which is used
                        // later by RemoveAutoCalcParametersIfBaseParametersDontExists.
                        if (isInstant)
                            BuildInstantElectricalParameters(dr,
                                1, ref standardParameters, isRealTimeOperation);
                        else
                            BuildElectericalParameters(dr, 1, ref standardParameters, ref measurementParameters);
                    }


                    //Network+Feeder
                    networkUID = 0;
                    // TryGetValue sets networkUID to 0 when the feeder has no mapping. That 0 is
                    // what the channel builder below receives for unmapped feeders.
                    if (feederToNetworkMap.TryGetValue(feederToTopo.Key, out networkUID))
                    {
                        var queryNetworkFeeder = PrepareSourceNetworkFeederInnerQuery(networkAllowedSupportUnits, null, true);
                        selectQuery = new SelectQuery(factoryRegParameters[0] + queryNetworkFeeder + factoryRegParameters[1]);
                        using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                        {
                            if (isInstant)
                                BuildInstantElectricalParameters(dr, networkUID, ref standardParameters, isRealTimeOperation, NETWORK_STR, FEEDER_STR);
                            else
                                BuildElectericalParameters(dr, networkUID, ref standardParameters, ref measurementParameters, NETWORK_STR, FEEDER_STR);
                        }
                    }
                    if (!isOnlySource)
                    {
                        //Source+Feeder
                        var queryNetworkFeeder = PrepareSourceNetworkFeederInnerQuery(sourceAllowedSupportUnits, generalSupportUnits, true);
                        selectQuery = new SelectQuery(factoryRegParameters[0] + queryNetworkFeeder + factoryRegParameters[1]);
                        using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                        {
                            if (isInstant)
                                BuildInstantElectricalParameters(dr, feederToTopo.Key, ref standardParameters, isRealTimeOperation);
                            else
                                BuildElectericalParameters(dr, feederToTopo.Key, ref standardParameters, ref measurementParameters);
                        }
                    }

                    #region Channels

                    // The same channel query runs again for every feeder. Each run passes that
                    // feeder's key, network UID and topology, so channel names are built per
                    // feeder.
                    if (channels.Count > 0)
                    {
                        var channelQueryString = PrepareChannelInnerQuery();
                        selectQuery = new SelectQuery(channelRegParameters[0] + channelQueryString + channelRegParameters[1]);
                        using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                        {
                            if (isInstant)
                                BuildInstantChannelParameters(dr, channels, feederToTopo.Key, networkUID, topo, isRealTimeOperation, ref tagTypeUIDToTagMapping, ref standardParameters);
                            else
                                BuildChannelParameters(dr, endTime, channels, feederToTopo.Key, networkUID, topo, ref tagTypeUIDToTagMapping, ref standardParameters, ref measurementParameters);
                        }
                    }
                    #endregion
                }
                #endregion

                // When no feeders are given but channels are, the channel query still runs once,
                // with feeder 0, network 0 and TopologyEnum.OnlySource.
                if (feederToTopology.Count == 0 && channels.Count > 0) //Fetch site case
                {
                    var channelQueryString = PrepareChannelInnerQuery();
                    selectQuery = new SelectQuery(channelRegParameters[0] + channelQueryString + channelRegParameters[1]);
                    using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                    {
                        if (isInstant)
                            BuildInstantChannelParameters(dr, channels, 0, 0,
                                                           TopologyEnum.OnlySource, isRealTimeOperation, ref tagTypeUIDToTagMapping, ref standardParameters);
                        else
                            BuildChannelParameters(dr, endTime, channels, 0, 0, TopologyEnum.OnlySource, ref tagTypeUIDToTagMapping, ref standardParameters, ref measurementParameters);
                    }
                }

                // Runs after every electrical and channel builder, so it sees the complete
                // standardParameters and measurementParameters sets. It runs before the custom
                // query, which does not touch these sets.
                RemoveAutoCalcParametersIfBaseParametersDontExists(ref standardParameters, ref measurementParameters);

                #region Custom Parameters
                // The custom query depends only on isInstant, not on the feeders, channels or time
                // range.
                var customQueryString = PrepareCustomInnerQuery(isInstant);
                selectQuery = new SelectQuery(customQueryString);
                using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                {
                    if (isInstant)
                        customParameters = BuildInstantCustomParameters(dr);
                    else
                        customParameters = BuildCustomParameters(dr);
                }
                #endregion

                sqlDataAgent.CommitTransaction();
                // These calls run before the using block ends. The using statement disposes the
                // agent again when it exits.
                sqlDataAgent.CloseConnection();
                sqlDataAgent.Dispose();
            }
            _connectionCounter--;

        }

        /// <summary>
        /// Runs only the non-instant custom-parameter query and returns the string built from its
        /// rows. startTime and endTime do not enter the query.
        /// </summary>
        public override string GetAllCustomParameters(long startTime, long endTime)
        {
            #region Fields
            SelectQuery selectQuery = null;
            string customParametersString = string.Empty;
            #endregion

            _connectionCounter++;
            using (SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();
                sqlDataAgent.BeginTransaction();

                #region Custom Parameters

                // false selects the non-instant form, the same one
                // GetSupportedMeasurementParameters uses for interval requests.
                var customQueryString = PrepareCustomInnerQuery(false);
                selectQuery = new SelectQuery(customQueryString);

                using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectQuery))
                {
                    customParametersString = BuildCustomParameters(dr);
                }
                #endregion
                #region Commit
                sqlDataAgent.CommitTransaction();
                sqlDataAgent.CloseConnection();
                sqlDataAgent.Dispose();
                #endregion

            }
            _connectionCounter--;
            return customParametersString;
        }



        /// <summary>
        /// Lists the standard parameters found in Historicaly_DataMapping, meaning names that start
        /// with STD, each with the quantities seen for it. It also returns the custom parameters
        /// string. Unlike the other methods it does not touch _connectionCounter.
        /// </summary>
        public override void GetAllMeasurementParametersThatHaveData(out List<string> standardParameters, out string customParameters)
        {

            // Maps each normalised parameter to the set of quantities its stored names carried.
            Dictionary<MeasurementParameterBase, HashSet<QuantityEnum>> measurementsParametersToQuantityList = new Dictionary<MeasurementParameterBase, HashSet<QuantityEnum>>();
            using (SqlDataAgent sqlDataAgent = new SqlDataAgent(ConnectionString))
            {
                sqlDataAgent.OpenConnection();
                sqlDataAgent.BeginTransaction();

                SelectQuery selectOfHistoricalMeasurementParameter = new SelectQuery("SELECT ParameterName FROM Historicaly_DataMapping WHERE ParameterName LIKE 'STD%'");
                
                using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectOfHistoricalMeasurementParameter))
                {
                    while (dr.Read())
                    {
                        // Each name is parsed whole through the factory overload without split,
                        // typed as REAL4.
                        var mParameter = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(
                                        dr.GetString(0), FENROBEXType.REAL4, null,true);

                        // The parsed quantity is saved first, then the parameter is reset to Sync
                        // and QAVG. The normalised object becomes the dictionary key, so names
                        // that then compare equal share one quantity set.
                        QuantityEnum prevQuantity = mParameter.Quantity;
                        mParameter.SyncInterval = new SyncInterval(IntervalSynchronized.Sync);
                        mParameter.Quantity = QuantityEnum.QAVG;

                        HashSet<QuantityEnum> quantityList;
                        if (!measurementsParametersToQuantityList.TryGetValue(mParameter, out quantityList))
                        {
                            quantityList = new HashSet<QuantityEnum>();
                            measurementsParametersToQuantityList[mParameter] = quantityList;
                        }

                        quantityList.Add(prevQuantity);
                    } 
                }
                standardParameters = new List<string>();
                // Builds one string per key: the code without its quantity, followed by "#" and
                // each quantity seen. For example, QMIN and QMAX give "code#QMIN#QMAX".
                foreach (var key in measurementsParametersToQuantityList)
                {
                    string param = key.Key.BuildCodeStrWithoutQuantity();
                    foreach (var item in key.Value)
                    {
                        // Seeing QAVG overrides whatever has been appended so far and yields
                        // "code#QMIN#QMAX#QAVG". The result is therefore the same whichever order
                        // the HashSet returns its quantities.
                        if (item == QuantityEnum.QAVG)
                        {
                            param = key.Key.BuildCodeStrWithoutQuantity() + "#QMIN#QMAX#QAVG";
                            break;
                        }
                        else
                            param = param + "#" + item.ToString();
                    }     
                    standardParameters.Add(param);
                }

                #region Custom Parameters
                // The custom parameters are read through the same transaction after the standard
                // list is built, using the non-instant query form.
                SelectQuery selectCustomParameterString = new SelectQuery(PrepareCustomInnerQuery(false));
                using (DbDataReader dr = sqlDataAgent.ExecuteReader(selectCustomParameterString))
                {

                    customParameters = BuildCustomParameters(dr);
                }
                #endregion

                #region Commit
                // No explicit close follows. The connection ends when the using block disposes the
                // agent.
                sqlDataAgent.CommitTransaction();
                #endregion
            }
        }
    }
}

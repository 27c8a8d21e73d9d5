/*
 * Reads, summarizes and deletes rows of the PostgreSQL Compliance table, and turns event filter
 * groups into SQL text that is appended to a WHERE clause. Each data method builds its SQL string,
 * opens a fresh PostgreSQLDataAgent, and copies the reader rows into lists or a dictionary; the
 * reading methods raise the shared _connectionCounter before that work and lower it afterwards.
 * The filter builders walk every FiltersGroup and let AddCommonFiltersQuery, AddFilterQuery and
 * AddFeederOrNetworkFilter append one " AND (...)" condition per filter present. They then rewrite
 * each group's first " AND " into "(", join the groups with OR, and wrap the whole result in " AND
 * (...)". Text values placed inside quotes first pass through EscapeSqlStringLiteral.
 */
using Common.Logging;
using Npgsql;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using TelroLor;
using FENROBEX.AddOn.HostView;
using FENROBEX.CommonTask;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Server.DataBase.Data;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        #region OverrideFunctions

        /// <summary>
        /// Returns every compliance row whose EndTime equals the table's largest EndTime, so rows
        /// for different sources, feeders and networks of the last period all come back together.
        /// When the table is empty the list stays empty and complianceEndTime stays Int64.MinValue.
        /// </summary>
        public override void GetLastCompliances(out List<ComplianceAndMeasurePoint> complianceAndMeasurePointList,
            out long complianceEndTime)
        {
            // Int64.MinValue is the result when no row is read; any row read replaces it.
            complianceEndTime = Int64.MinValue;
            complianceAndMeasurePointList = new List<ComplianceAndMeasurePoint>();

            uint feederIDInQuery, networkIDInQuery;
            long endTimeInQuery;
            String complianceNameInQuery, xmlContentInQuery;
            ComplianceAndMeasurePoint compliance;

            // The column order here fixes the reader indexes 0 to 5 used below, so reordering the
            // SELECT list means changing those GetXxx calls too.
            var selectQuery =
               new SelectQuery(
                   "SELECT ComplianceName, Source, Feeder, Network, EndTime, XMLResult " +
                   "FROM Compliance WHERE EndTime = (SELECT MAX(EndTime) FROM Compliance)");

            // The counter is raised before the agent's using block and lowered after it, so it
            // counts calls that are inside that block.
            _connectionCounter++;
            using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        complianceNameInQuery = reader.GetString(0);
                        // The Source column is read as a signed 32-bit value and cast to uint when
                        // the object is built, as are Feeder and Network.
                        var groupIDInQuery = reader.GetInt32(1);
                        feederIDInQuery = (uint) reader.GetInt32(2);
                        networkIDInQuery = (uint)reader.GetInt32(3);
                        endTimeInQuery = reader.GetInt64(4);
                        xmlContentInQuery = reader.GetString(5);

                        // The subquery makes all rows share one EndTime, so overwriting this on
                        // every row still leaves that single value.
                        complianceEndTime = endTimeInQuery;
                        // The constructor takes the source ID first, then feeder, network,
                        // compliance name and XML result.
                        compliance = new ComplianceAndMeasurePoint((uint) groupIDInQuery, feederIDInQuery,
                            networkIDInQuery, complianceNameInQuery, xmlContentInQuery);
                        complianceAndMeasurePointList.Add(compliance);
                    }
                }
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Selects summaries of one compliance type whose period overlaps the requested range:
        /// StartTime &lt; endTimeTicks and startTimeTicks &lt; EndTime. With start=100 and end=200,
        /// a row spanning 150–250 is included, while rows spanning 200–300 or 50–100 are not,
        /// because both comparisons are strict.
        /// </summary>
        public override void GetComplianceSummaryInTimeRange(String complianceType, long startTimeTicks, long endTimeTicks,
            bool isOnlyPartialSummary, out List<String> partialSummaryXML, out List<String> fullSummaryXML)
        {
            partialSummaryXML = new List<String>();
            fullSummaryXML = new List<String>();

            String queryStr;
            // In partial mode only the chapter summary column is selected, so column 1 does not
            // exist and must not be read; the check at the reading loop mirrors this flag.
            if (isOnlyPartialSummary)
            {
                // complianceType is placed inside quotes after its single quotes are doubled; the
                // tick values are concatenated as plain numbers.
                queryStr =
                    "SELECT XMLOnlyChapterSummary FROM Compliance WHERE ComplianceName = '" + EscapeSqlStringLiteral(complianceType) +
                    "' AND StartTime < " + endTimeTicks + " AND " + startTimeTicks + " < EndTime";
            }
            else
            {
                queryStr = "SELECT XMLOnlyChapterSummary,XMLFullSummary FROM Compliance WHERE ComplianceName = '" +
                           EscapeSqlStringLiteral(complianceType) + "' AND StartTime < " + endTimeTicks + " AND " + startTimeTicks +
                           " < EndTime";
            }
            String xmlFullSummaryStr, xmlOnlyChapterXMLStr;
            var selectQuery = new SelectQuery(queryStr);

            _connectionCounter++;
            using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        // Column 0 is the chapter summary in both query variants, so it is always
                        // read.
                        xmlOnlyChapterXMLStr = reader.GetString(0);
                        partialSummaryXML.Add(xmlOnlyChapterXMLStr);
                        // Full summaries are collected only when the second column was selected;
                        // in that case entry i of both lists comes from the same row.
                        if (!isOnlyPartialSummary)
                        {
                            xmlFullSummaryStr = reader.GetString(1);
                            fullSummaryXML.Add(xmlFullSummaryStr);
                        }
                    }
                }
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Unlike the overlap test in GetComplianceSummaryInTimeRange, this selects rows by end
        /// time only, in the half-open range (startTimeTicks, endTimeTicks], and narrows them to
        /// one source, network and feeder. With start=100 and end=200, a row ending at 200 is
        /// included, one ending at 100 is not, and a row from 50 to 150 is included although it
        /// began before the range.
        /// </summary>
        public override void GetComplianceSummaryAtMsrPointInTimeRange(string complianceType, long startTimeTicks,
            long endTimeTicks, UInt32 sourceID, UInt32 networkID, UInt32 feederID, bool isOnlyPartialSummary,
            out List<String> partialSummaryXML, out List<String> fullSummaryXML)
        {
            partialSummaryXML = new List<String>();
            fullSummaryXML = new List<String>();
            String queryStr;
            if (isOnlyPartialSummary)
            {
                // The unsigned IDs are concatenated as decimal numbers; ORDER BY StartTime makes
                // both output lists chronological.
                queryStr =
                    "SELECT XMLOnlyChapterSummary FROM Compliance WHERE ComplianceName = '" + EscapeSqlStringLiteral(complianceType) +
                    "' AND EndTime <= " + endTimeTicks + " AND " + startTimeTicks + " < EndTime AND Source = " +
                    sourceID + " AND Network = " + networkID + " AND Feeder = " + feederID + " ORDER BY StartTime";
            }
            else
            {
                queryStr = "SELECT XMLOnlyChapterSummary,XMLFullSummary FROM Compliance WHERE ComplianceName = '" +
                    EscapeSqlStringLiteral(complianceType) + "' AND EndTime <= " + endTimeTicks + " AND " + startTimeTicks + " < EndTime AND Source = " +
                    sourceID + " AND Network = " + networkID + " AND Feeder = " + feederID + " ORDER BY StartTime";
            }
            String xmlFullSummaryStr, xmlOnlyChapterXMLStr;
            var selectQuery = new SelectQuery(queryStr);

            _connectionCounter++;
            using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        xmlOnlyChapterXMLStr = reader.GetString(0);
                        // Both lists are filled row by row, so in full mode they stay
                        // index-aligned and in StartTime order.
                        partialSummaryXML.Add(xmlOnlyChapterXMLStr);
                        if (!isOnlyPartialSummary)
                        {
                            xmlFullSummaryStr = reader.GetString(1);
                            fullSummaryXML.Add(xmlFullSummaryStr);
                        }
                    }
                }
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Groups the chapter summaries of every compliance type whose period overlaps the range,
        /// using the same strict overlap test as GetComplianceSummaryInTimeRange. The key is
        /// ComplianceName. With no ORDER BY, each list follows the order in which the database
        /// returns rows, and no matching rows gives an empty dictionary.
        /// </summary>
        public override Dictionary<string, List<string>> GetAllCompliancePartialSummaryInTimeRange(long startTimeTicks,
            long endTimeTicks)
        {
            List<String> complianceList;
            Dictionary<String, List<String>> complianceListDict = new Dictionary<String, List<String>>();

            String complianceName, xmlOnlyChapterSummary;

            var selectQuery = new SelectQuery(
                    "SELECT ComplianceName,XMLOnlyChapterSummary FROM Compliance WHERE StartTime < " + endTimeTicks + " AND " + startTimeTicks + " < EndTime");

            _connectionCounter++;
            using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        complianceName = reader.GetString(0);
                        xmlOnlyChapterSummary = reader.GetString(1);

                        // Add the data
                        if (!complianceListDict.TryGetValue(complianceName, out complianceList))
                        {
                            complianceList = new List<String>();
                            complianceListDict.Add(complianceName, complianceList);
                        }
                        complianceList.Add(xmlOnlyChapterSummary);

                    }
                }
            }
            _connectionCounter--;
            return complianceListDict;
        }

        /// <summary>
        /// Deletes compliance rows in a time range, limited to the given names when
        /// complianceStringContainer is not null; a null container applies no name restriction, so
        /// every name is affected.
        /// </summary>
        public override void RemoveComplianceInTimeRange(long startTimeTicks, long endTimeTicks, List<string> complianceStringContainer, bool isDeleteOverlapCompliance)
        {
            String queryStr = null;
            string complianceStringInQueryStr = "";
            if (complianceStringContainer != null)
            {
                List<string> complianceStringNameList = new List<string>();
                for (int i = 0; i < complianceStringContainer.Count; i++)
                {
                    // Each name is escaped and quoted, then joined with commas; for example ["A",
                    // "B'C"] becomes 'A','B''C'.
                    complianceStringNameList.Add("'" + EscapeSqlStringLiteral(complianceStringContainer[i]) + "'");
                }
                string complianceStringNameStr = string.Join(",", complianceStringNameList);
                // The trailing AND lets the time condition follow directly.
                complianceStringInQueryStr = " ComplianceName IN (" + complianceStringNameStr + ") AND ";
            }
            // In overlap mode any row touching the range is removed (StartTime < end and EndTime >
            // start); otherwise only rows lying entirely inside [start, end] are removed. With
            // start=100 and end=200, a row from 150 to 250 goes only in overlap mode, while a row
            // from 120 to 180 goes in both.
            if (isDeleteOverlapCompliance)
            {
                queryStr = "DELETE FROM Compliance WHERE " + complianceStringInQueryStr + " StartTime < " + endTimeTicks + " AND EndTime > " + startTimeTicks;
            }
            else
            {
                queryStr = "DELETE FROM Compliance WHERE " + complianceStringInQueryStr + " StartTime >= " + startTimeTicks + " AND EndTime <= " + endTimeTicks;
            }
            var scriptQuery =
                new ScriptQuery(queryStr);

            using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(scriptQuery);
            }
        }

        /// <summary>
        /// Reports whether a connection can be opened: true when opening and disposing the agent
        /// raise no exception, false on any exception. No query is run.
        /// </summary>
        public override bool TryOpenConnection()
        {
            try
            {
                using (DataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
                {
                    dataAgent.OpenConnection();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Issues CREATE EXTENSION for pg_freespacemap. Any exception is swallowed, including
        /// PostgreSQL's error when the extension already exists, so the caller is never told
        /// whether it ran.
        /// </summary>
        public void AddFreeSpaceExtension()
        {
            string fsQuery = "CREATE EXTENSION pg_freespacemap";
            try
            {
                using (var dataAgent = new PostgreSQLDataAgent(ConnectionString))
                {
                    dataAgent.ExecuteNonQuery(new ScriptQuery(fsQuery));
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, e.g. O'Brien
        /// becomes O''Brien. A null value is returned as null, which string concatenation turns
        /// into empty text.
        /// </summary>
        private static string EscapeSqlStringLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        #region Parment Function

        public override string GetSQLParamStr()
        {
            return "@DA";
        }

        /// <summary>
        /// Chooses the mapping parameter class for a table type. Both min/max types get a
        /// historical parameter carrying the name, channel, attribute and type; Status uses only
        /// the name; Channel uses only the channel. Events and every other value throw
        /// NotSupportedException, so a null parameter is never returned.
        /// </summary>
        private MappingParameterBase GetParameter(TableType type, ParameterAttribute attribute, string parameterName, short channel)
        {
            MappingParameterBase parameter = null;
            switch (type)
            {
                case TableType.StandardMinMax:
                case TableType.SpecialMinMax:
                    parameter = new MappingHistoricalParameter(parameterName, channel, attribute, type);
                    break;

                case TableType.Status:
                    parameter = new MappingStatusParameter(parameterName);
                    break;

                case TableType.Channel:
                    parameter = new MappingChannelParameter(channel);
                    break;

                // The default label shares the Events body, so any table type added later throws
                // until it gets its own case.
                default:
                case TableType.Events:
                    throw new NotSupportedException();
            }

            return parameter;
        }
        #endregion

        #region FilterQuery

        /// <summary>
        /// Builds one parenthesized group per FiltersGroup, with the group's conditions joined by
        /// AND and the groups joined by OR. For example, two groups with conditions A, B and C give
        /// " AND (((A) AND (B)) OR ((C)))". The result is empty when no group yields a condition.
        /// </summary>
        private StringBuilder BuildPQFiltersQuery(FiltersGroupContainer eventFilterContainer)
        {
            var stringifyEventFilter = new StringBuilder();

            foreach (var eventFilter in eventFilterContainer.FilterGroups)
            {
                var filterQuery = new StringBuilder();
                var channelsFilter = eventFilter.GetFilter(FilterTypeEnum.CHANNELS) as ChannelsFilter;
                if (channelsFilter != null)
                {
                    var channelSet = channelsFilter.GetChannels();
                    String channelQueryStr = null;
                    // Each channel adds its own AND clause, so a row must hold every listed
                    // channel in one of its four channel columns; channels {1,2} give " AND (CH_a
                    // =1 OR …) AND (CH_a =2 OR …)". An empty set leaves channelQueryStr null, and
                    // appending null to a StringBuilder adds nothing.
                    foreach (var channelId in channelSet)
                    {
                        channelQueryStr = channelQueryStr + " AND (CH_a =" + channelId + " OR CH_b =" + channelId +
                            " OR CH_c =" + channelId + " OR CH_d =" + channelId + ") ";
                    }
                    filterQuery.Append(channelQueryStr);
                }

                var deviationFilter = eventFilter.GetFilter(FilterTypeEnum.Devaition) as DeviationFilter;
                if (deviationFilter != null)
                {
                    var minMaxValueList = deviationFilter.MinMaxValueList;
                    var valueList = deviationFilter.ValueList;
                    // The total count tells AddFilterQuery which item is last, so it knows where
                    // to close the parenthesis.
                    var filterValuesCounter = minMaxValueList.Count + valueList.Count;
                    AddFilterQuery(filterQuery, "Deviation", minMaxValueList, valueList, filterValuesCounter);

                }

                var durationFilter = eventFilter.GetFilter(FilterTypeEnum.DURATION) as DurationFilter;
                if (durationFilter != null)
                {
                    var minMaxValueList = durationFilter.MinMaxValueList;
                    var valueList = durationFilter.ValueList;
                    var filterValuesCounter = minMaxValueList.Count + valueList.Count;
                    var valuesCounter = 0;
                    // Duration is written inline because the SQL uses each value's TicksTelroLor
                    // rather than the value itself. Ranges become BETWEEN and single values become
                    // equalities, all ORed within one parenthesis that the last item closes; one
                    // pair and one value give " AND (Duration BETWEEN x AND y OR Duration = z)".
                    if (filterValuesCounter > 0)
                    {
                        filterQuery.Append(" AND (");
                    }
                    foreach (var durationMinMaxPair in minMaxValueList)
                    {
                        filterQuery.Append("Duration BETWEEN " + durationMinMaxPair.MinValue.TicksTelroLor + " AND " + durationMinMaxPair.MaxValue.TicksTelroLor);
                        valuesCounter++;
                        if (valuesCounter < filterValuesCounter)
                        {
                            filterQuery.Append(" OR ");
                        }
                        else
                        {
                            filterQuery.Append(")");
                        }
                    }
                    foreach (var durationValue in valueList)
                    {
                        filterQuery.Append("Duration = " + durationValue.TicksTelroLor);
                        valuesCounter++;
                        if (valuesCounter < filterValuesCounter)
                        {
                            filterQuery.Append(" OR ");
                        }
                        else
                        {
                            filterQuery.Append(")");
                        }
                    }

                }

                var configurationIdFilter = eventFilter.GetFilter(FilterTypeEnum.ConfigurationID) as ConfigIDFilter;
                if (configurationIdFilter != null)
                {
                    var minMaxValueList = configurationIdFilter.MinMaxValueList;
                    var valueList = configurationIdFilter.ValueList;
                    var filterValuesCounter = minMaxValueList.Count + valueList.Count;
                    AddFilterQuery(filterQuery, "Event_Configuration_ID", minMaxValueList, valueList, filterValuesCounter);
                }

                var phasesFilter = eventFilter.GetFilter(FilterTypeEnum.PHASES) as PhasesFilter;
                if (phasesFilter != null)
                {
                    // The single phase byte is matched against either the voltage or the current
                    // phase column.
                    var phaseId = phasesFilter.Phases.BytePhases;
                    filterQuery.Append(" AND (VoltagePhases = " + phaseId + " OR CurrentPhases = " + phaseId + ")");
                }

                var userTagFilter = eventFilter.GetFilter(FilterTypeEnum.USER_TAG) as UserTagFilter;
                if (userTagFilter != null)
                {
                    var minMaxValueList = userTagFilter.MinMaxValueList;
                    var valueList = userTagFilter.ValueList;
                    var filterValuesCounter = minMaxValueList.Count + valueList.Count;
                    AddFilterQuery(filterQuery, "UserTag", minMaxValueList, valueList, filterValuesCounter);
                }

                var feederFilter = eventFilter.GetFilter(FilterTypeEnum.Feeder) as FeederFilter;
                if (feederFilter != null)
                {
                    var minMaxValueList = feederFilter.FeedersMinMaxRanges;
                    var valueList = feederFilter.FeedersSet;
                    var filterValuesCounter = minMaxValueList.Count + valueList.Count;
                    // A feeder matches when any of the three feeder columns holds it, so all three
                    // column names are passed to AddFeederOrNetworkFilter.
                    const string feederAFilterName = "Feeder_a";
                    const string feederBFilterName = "Feeder_b";
                    const string feederCFilterName = "Feeder_c";

                    AddFeederOrNetworkFilter(filterQuery, minMaxValueList, valueList, feederAFilterName,
                        feederBFilterName, feederCFilterName, filterValuesCounter);
                }

                var networkFilter = eventFilter.GetFilter(FilterTypeEnum.Network) as NetworkFilter;
                if (networkFilter != null)
                {
                    var minMaxValueList = networkFilter.NetworkMinMaxRanges;
                    var valueList = networkFilter.NetworkSet;
                    var filterValuesCounter = minMaxValueList.Count + valueList.Count;
                    const string networkAFilterName = "Network_a";
                    const string networkBFilterName = "Network_b";
                    const string networkCFilterName = "Network_c";

                    AddFeederOrNetworkFilter(filterQuery, minMaxValueList, valueList, networkAFilterName,
                    networkBFilterName, networkCFilterName, filterValuesCounter);
                }

                var startTimeFilter = eventFilter.GetFilter(FilterTypeEnum.START_EVENT) as StartEventFilter;
                if (startTimeFilter != null)
                {
                    // With a start-event filter present, rows whose EndTime equals
                    // EventsDataUtility.StartEventEndTime() are excluded only when
                    // IsFilterStartEvent() is true. Without such a filter they are always
                    // excluded, so a group with no other filters still yields this one condition.
                    if (startTimeFilter.IsFilterStartEvent())
                    {
                        filterQuery.Append(" AND (EndTime != ")
                            .Append(EventsDataUtility.StartEventEndTime().TicksTelroLor).Append(")");
                    }
                }
                else
                {
                    filterQuery.Append(" AND (EndTime != ").Append(EventsDataUtility.StartEventEndTime().TicksTelroLor).Append(")");
                }

                var isAggregatedFilter = eventFilter.GetFilter(FilterTypeEnum.IS_AGGREGATED) as IsAggregatedFilter;
                // Only a filter whose isAggregated is false adds a condition; a true value or a
                // missing filter leaves aggregated and non-aggregated rows alike.
                if (isAggregatedFilter != null && !isAggregatedFilter.isAggregated)
                {
                    filterQuery.Append(" AND (IsAggregated = false)");
                }

                // The conditions shared with BuildSystemFiltersQuery are appended last to the same
                // builder.
                AddCommonFiltersQuery(filterQuery, eventFilter);

                if (filterQuery.Length > 0)
                {
                    // Every condition starts with " AND ", so replacing the first five characters
                    // turns the leading AND into an opening parenthesis that ") OR " then closes:
                    // " AND (A) AND (B)" becomes "((A) AND (B)) OR ".
                    filterQuery.Replace(" AND ", "(", 0, 5);
                    filterQuery.Append(") OR ");
                    stringifyEventFilter.Append(filterQuery);
                }
            }

            if (stringifyEventFilter.Length > 0)
            {
                // The prefix opens the outer group, and replacing the final four characters " OR "
                // with ")" closes it, so the text can follow an existing WHERE condition.
                stringifyEventFilter.Insert(0, " AND (");
                stringifyEventFilter.Replace(" OR ", ")", stringifyEventFilter.Length - 4, 4);
            }

            return stringifyEventFilter;

        }

        /// <summary>
        /// Uses the same per-group AND and between-group OR shape as BuildPQFiltersQuery but
        /// applies only the common filters, so channel, duration, feeder and the other PQ-only
        /// filters in a group are ignored.
        /// </summary>
        private StringBuilder BuildSystemFiltersQuery(FiltersGroupContainer eventFilter)
        {
            var stringifyEventFilter = new StringBuilder();
            foreach (var filterGroup in eventFilter.FilterGroups)
            {
                var filterQuery = new StringBuilder();
                AddCommonFiltersQuery(filterQuery, filterGroup);

                if (filterQuery.Length > 0)
                {
                    filterQuery.Replace(" AND ", "(", 0, 5);
                    filterQuery.Append(") OR ");
                    stringifyEventFilter.Append(filterQuery);
                }
            }

            if (stringifyEventFilter.Length > 0)
            {
                stringifyEventFilter.Insert(0, " AND (");
                stringifyEventFilter.Replace(" OR ", ")", stringifyEventFilter.Length - 4, 4);
            }
            return stringifyEventFilter;
        }

        /// <summary>
        /// Appends one " AND (...)" condition for each common filter present in the group. Event
        /// index and device index use the Ev_Events-qualified column names.
        /// </summary>
        private void AddCommonFiltersQuery(StringBuilder filterQuery, FiltersGroup eventFilter)
        {
            var classFilter = eventFilter.GetFilter(FilterTypeEnum.CLASS) as ClassFilter;
            if (classFilter != null)
            {
                var minMaxValueList = classFilter.MinMaxValueList;
                var valueList = classFilter.ValueList;
                var filterValuesCounter = minMaxValueList.Count + valueList.Count;
                AddFilterQuery(filterQuery, "Class", minMaxValueList, valueList, filterValuesCounter);
                
            }

            var severityFilter = eventFilter.GetFilter(FilterTypeEnum.SEVERITY) as SeverityFilter;
            if (severityFilter != null)
            {
                var minMaxValueList = severityFilter.MinMaxValueList;
                var valueList = severityFilter.ValueList;
                var filterValuesCounter = minMaxValueList.Count + valueList.Count;
                AddFilterQuery(filterQuery, "Severity", minMaxValueList, valueList, filterValuesCounter);
                
            }

            var eventIdFilter = eventFilter.GetFilter(FilterTypeEnum.EventIndex) as SystemIndexFilter;
            if (eventIdFilter != null)
            {
                var minMaxValueList = eventIdFilter.MinMaxValueList;
                var valueList = eventIdFilter.ValueList;
                var filterValuesCounter = minMaxValueList.Count + valueList.Count;
                AddFilterQuery(filterQuery, "Ev_Events.ID", minMaxValueList, valueList, filterValuesCounter);
                
            }

            var eventDeviceFilter = eventFilter.GetFilter(FilterTypeEnum.DEVICE_INDEX) as DeviceIndexFilter;
            if (eventDeviceFilter != null)
            {
                var minMaxValueList = eventDeviceFilter.MinMaxValueList;
                var valueList = eventDeviceFilter.ValueList;
                var filterValuesCounter = minMaxValueList.Count + valueList.Count;
                AddFilterQuery(filterQuery, "Ev_Events.DeviceID", minMaxValueList, valueList, filterValuesCounter);
                
            }

            var eventStatusFilter = eventFilter.GetFilter(FilterTypeEnum.EVENT_STATUS) as EventStatusFilter;
            if (eventStatusFilter != null)
            {
                var minMaxValueList = eventStatusFilter.MinMaxValueList;
                var valueList = eventStatusFilter.ValueList;
                var filterValuesCounter = minMaxValueList.Count + valueList.Count;
                AddFilterQuery(filterQuery, "EventStatus", minMaxValueList, valueList, filterValuesCounter);
            }

            var generatedByFilter = eventFilter.GetFilter(FilterTypeEnum.GENERATED_BY) as GeneratedByFilter;
            if (generatedByFilter != null)
            {
                var valueList = generatedByFilter.ValueList;
                var filterValuesCounter = valueList.Count;
                var valuesCounter = 0;
                // GeneratedBy values are strings, so they are escaped and quoted into an IN list:
                // ["a","b"] gives " AND (GeneratedBy IN ('a','b'))". An empty list adds nothing.
                if (filterValuesCounter > 0)
                {
                    filterQuery.Append(" AND (");
                    filterQuery.Append("GeneratedBy IN ('");
                    foreach (var generatedByValue in valueList)
                    {
                        filterQuery.Append(EscapeSqlStringLiteral(generatedByValue));
                        valuesCounter++;
                        if (valuesCounter < filterValuesCounter)
                        {
                            filterQuery.Append("','");
                        }
                        else
                        {
                            filterQuery.Append("'))");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one OR group for a column, with ranges first as BETWEEN and then all single
        /// values in one IN list. Values are formatted with the invariant culture so decimals use
        /// '.'. For Class with pair (1,3) and values 5 and 7 the result is " AND (Class BETWEEN 1
        /// AND 3 OR Class IN (5,7))"; a range alone gives " AND (Class BETWEEN 1 AND 3)". The
        /// closing parentheses rely on filterValuesCounter being the sum of both list counts.
        /// </summary>
        private void AddFilterQuery<T>(StringBuilder filterQuery, String filterName, List<MinMaxPair<T>> minMaxValueList, List<T> valueList, int filterValuesCounter)
        {
            var valuesCounter = 0;
            if (filterValuesCounter > 0)
            {
                filterQuery.Append(" AND (");
            }
            foreach (var minValueObj in minMaxValueList)
            {
                filterQuery.Append(filterName).Append(" BETWEEN ").Append(System.Convert.ToString(minValueObj.MinValue, System.Globalization.CultureInfo.InvariantCulture)).Append(" AND ").Append(System.Convert.ToString(minValueObj.MaxValue, System.Globalization.CultureInfo.InvariantCulture));
                valuesCounter++;
                if (valuesCounter < filterValuesCounter)
                {
                    filterQuery.Append(" OR ");
                }
                else
                {
                    filterQuery.Append(")");
                }
            }
            // The IN list opens only when single values remain after the ranges; with no values
            // the last range has already closed the group.
            if (valuesCounter < filterValuesCounter)
            {
                filterQuery.Append(filterName + " IN (");
            }
            foreach (var valueObj in valueList)
            {
                filterQuery.Append(System.Convert.ToString(valueObj, System.Globalization.CultureInfo.InvariantCulture));
                valuesCounter++;
                if (valuesCounter < filterValuesCounter)
                {
                    filterQuery.Append(",");
                }
                else
                {
                    // The first parenthesis closes the IN list and the second closes the group
                    // opened by " AND (".
                    filterQuery.Append("))");
                }
            }
        }

        /// <summary>
        /// Works like AddFilterQuery but tests each range and ID against three columns at once.
        /// Range (1,2) plus ID 4 gives " AND (X_a BETWEEN 1 AND 2 OR X_b BETWEEN 1 AND 2 OR X_c
        /// BETWEEN 1 AND 2 OR X_a IN (4) OR X_b IN (4) OR X_c IN (4))".
        /// </summary>
        private void AddFeederOrNetworkFilter<T>(StringBuilder filterQuery, List<MinMaxPair<T>> minMaxValueList, HashSet<T> valueList, String filterAName, String filterBName, String filterCName, int filterValuesCounter)
        {
            var valuesCounter = 0;
            if (filterValuesCounter > 0)
            {
                filterQuery.Append(" AND (");
            }
            foreach (var minValueObj in minMaxValueList)
            {
                filterQuery.Append(filterAName).Append(" BETWEEN ").Append(minValueObj.MinValue.ToString()).Append(" AND ").Append(minValueObj.MaxValue.ToString());
                filterQuery.Append(" OR ");
                filterQuery.Append(filterBName).Append(" BETWEEN ").Append(minValueObj.MinValue.ToString()).Append(" AND ").Append(minValueObj.MaxValue.ToString());
                filterQuery.Append(" OR ");
                filterQuery.Append(filterCName).Append(" BETWEEN ").Append(minValueObj.MinValue.ToString()).Append(" AND ").Append(minValueObj.MaxValue.ToString());
                valuesCounter++;
                if (valuesCounter < filterValuesCounter)
                {
                    filterQuery.Append(" OR ");
                }
                else
                {
                    filterQuery.Append(")");
                }
            }
            // The three IN builders are created only when single IDs remain; otherwise they stay
            // null and the final append is skipped, because the last range has already closed the
            // group.
            StringBuilder feederAIDs = null, feederBIDs = null, feederCIDs = null;
            if (valuesCounter < filterValuesCounter)
            {
                feederAIDs = new StringBuilder();
                feederBIDs = new StringBuilder();
                feederCIDs = new StringBuilder();

                feederAIDs.Append(filterAName + " IN (");
                feederBIDs.Append(filterBName + " IN (");
                feederCIDs.Append(filterCName + " IN (");
            }
            foreach (var feederId in valueList)
            {
                feederAIDs.Append(feederId);
                feederBIDs.Append(feederId);
                feederCIDs.Append(feederId);

                valuesCounter++;
                if (valuesCounter < filterValuesCounter)
                {
                    feederAIDs.Append(",");
                    feederBIDs.Append(",");
                    feederCIDs.Append(",");
                }
                else
                {
                    feederAIDs.Append(")");
                    feederBIDs.Append(")");
                    feederCIDs.Append(")");
                }
            }
            if (feederAIDs != null)
            {
                // The three IN lists are ORed, and the closing parenthesis ends the group opened
                // by " AND (".
                filterQuery.Append(feederAIDs + " OR " + feederBIDs + " OR " + feederCIDs + ")");
            }
        }

        /// <summary>
        /// Writes identical range and equality conditions into two builders in step, so both get
        /// the same text, e.g. " AND (X BETWEEN 1 AND 3 OR X = 5)" for one pair and one value.
        /// Single values become ORed equalities rather than an IN list.
        /// </summary>
        private void AddPQAndSystemFilterQuery<T>(StringBuilder PQFilterQuery, StringBuilder systemFilterQuery, String filterName, List<MinMaxPair<T>> minMaxValueList, List<T> valueList, int filterValuesCounter)
        {
            var valuesCounter = 0;
            if (filterValuesCounter > 0)
            {
                PQFilterQuery.Append(" AND (");
                systemFilterQuery.Append(" AND (");
            }
            foreach (var minValueObj in minMaxValueList)
            {
                PQFilterQuery.Append(filterName).Append(" BETWEEN ").Append(minValueObj.MinValue.ToString()).Append(" AND ").Append(minValueObj.MaxValue.ToString());
                systemFilterQuery.Append(filterName).Append(" BETWEEN ").Append(minValueObj.MinValue.ToString()).Append(" AND ").Append(minValueObj.MaxValue.ToString());
               
                valuesCounter++;
                if (valuesCounter < filterValuesCounter)
                {
                    PQFilterQuery.Append(" OR ");
                    systemFilterQuery.Append(" OR ");
                }
                else
                {
                    PQFilterQuery.Append(")");
                    systemFilterQuery.Append(")");
                }
            }
            foreach (var valueObj in valueList)
            {
                PQFilterQuery.Append(filterName + " = " + valueObj);
                systemFilterQuery.Append(filterName + " = " + valueObj);
                valuesCounter++;
                if (valuesCounter < filterValuesCounter)
                {
                    PQFilterQuery.Append(" OR ");
                    systemFilterQuery.Append(" OR ");

                }
                else
                {
                    PQFilterQuery.Append(")");
                    systemFilterQuery.Append(")");
                }
            }

        }
        #endregion
    }
}

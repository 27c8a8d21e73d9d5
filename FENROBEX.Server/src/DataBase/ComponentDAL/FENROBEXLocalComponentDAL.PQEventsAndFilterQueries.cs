/*
 * Stores power-quality events and event-detection configurations, and turns event filter groups
 * into SQL text for event queries. The update, delete and insert methods each build parameterized
 * scripts and run them through one DataAgent from GetDataAgent, disposed before the method
 * returns. BuildPQFiltersQuery walks each FiltersGroup and appends one " AND (...)" fragment per
 * filter it finds, then adds the shared filters through AddCommonFiltersQuery;
 * BuildSystemFiltersQuery uses only that shared part. Both send range and value lists through
 * AddFilterQuery or AddFeederOrNetworkFilter, OR the groups together and return text that starts
 * with " AND (" so it can follow an existing condition.
 */
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Filters = FENROBEX.Data.Events.Filters;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {

        /// <summary>
        /// Writes every event back to two tables with one script per event, updating the common row
        /// and the power-quality row that share the event's SystemIndex.
        /// </summary>
        public virtual void UpdatePQEvent(List<PQEvent> pqEventList)
        {
            // An empty list returns before any DataAgent is created, so no connection is made.
            if (pqEventList.Count == 0)
                return;
            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();

            StringBuilder sb = new StringBuilder();
            // The two UPDATE statements share @id, so a single parameter set updates both rows of
            // the same event; the SQL text is built once and reused by every ScriptQuery below.
            sb.Append("UPDATE ").Append(EVENTS_TABLE).Append(" SET DeviceID=@deviceID,EventStatus=@eventStatus,Note=@note,Attachments=@attachments,IsMasked=@isMasked WHERE ID = @id;");
            sb.Append("UPDATE ").Append(PQ_EVENT_TABLE).Append(" SET StartTime=@startTime,EndTime=@endTime,Duration=@duration,Severity=@severity,Value=@val,Deviation=@deviation,");
            sb.Append("ActivateThreshold=@activateThreshold,CH_a=@ch_a,CH_b=@ch_b,CH_c=@ch_c,CH_d=@ch_d,Feeder_a=@feeder_a,Feeder_b=@feeder_b,Feeder_c=@feeder_c,Network_a=@network_a,Network_b=@network_b,Network_c=@network_c,");
            sb.Append("VoltagePhases=@voltagePhases,CurrentPhases=@currentPhases,IsAggregated=@isAggregated,IDSet=@idSet WHERE ID = @id;");
            string query = sb.ToString();

            foreach (PQEvent pqEvent in pqEventList)
            {
                HashSet<int> channelSet = pqEvent.Channels;
                // The table has four fixed channel slots, CH_a to CH_d. The first four channels in
                // the set's enumeration order fill them, later ones are dropped and empty slots
                // keep 0, so {5, 9} is stored as 5, 9, 0, 0.
                int[] resultChannels = new int[4];

                int index = 0;
                foreach (int val in channelSet)
                {
                    // The loop keeps running past the fourth channel but writes nothing more,
                    // which keeps the index inside the array.
                    if (index < 4)
                    {
                        resultChannels[index] = val;
                        index++;
                    }
                }

                HashSet<uint> networkSet = pqEvent.Networks;
                // Networks have three slots, Network_a to Network_c; the break stops after the
                // third value, and unused slots stay 0.
                uint[] resultNetworks = new uint[3];

                index = 0;
                foreach (uint val in networkSet)
                {
                    if (index >= 3)
                        break;
                    resultNetworks[index] = val;
                    index++;
                }

                HashSet<uint> feederSet = pqEvent.Feeders;
                // Feeders follow the same three-slot rule as networks, so {4} is stored as
                // Feeder_a = 4, Feeder_b = 0, Feeder_c = 0.
                uint[] resultFeeders = new uint[3];

                index = 0;
                foreach (uint val in feederSet)
                {
                    if (index >= 3)
                        break;
                    resultFeeders[index] = val;
                    index++;
                }

                // Both branches end with the event's own value, since a NaN threshold is kept as
                // NaN and any other value is copied, so the parameter always equals
                // ActivateThreshold.
                float activateThreshold = float.NaN;

                if (!float.IsNaN(pqEvent.ActivateThreshold))
                    activateThreshold = pqEvent.ActivateThreshold;

                // A missing phase object is stored as 0 rather than passed as null; the same rule
                // applies to current phases below.
                byte voltagePhases = 0;
                if (pqEvent.VoltagePhases != null)
                    voltagePhases = pqEvent.VoltagePhases.BytePhases;

                byte currentPhases = 0;
                if (pqEvent.CurrentPhases != null)
                    currentPhases = pqEvent.CurrentPhases.BytePhases;

                // The index set is saved as comma-separated text, so {12, 15} becomes "12,15";
                // with no set the IDSet column gets null.
                string indexSetStr = null;
                if (pqEvent.SystemIndexSet != null)
                    indexSetStr = String.Join<long>(",", pqEvent.SystemIndexSet);
                else
                    indexSetStr = null;

                ScriptQuery scriptQuery = new ScriptQuery(query);
                // The "id" parameter feeds both WHERE clauses, so the event's SystemIndex picks
                // the row in each table.
                scriptQuery.AddParameter("id", pqEvent.SystemIndex);
                scriptQuery.AddParameter("deviceID", pqEvent.DeviceIndex);
                scriptQuery.AddParameter("eventStatus", (int)pqEvent.Status);
                scriptQuery.AddParameter("note", pqEvent.Note);
                scriptQuery.AddParameter("attachments", pqEvent.Attachments);
                scriptQuery.AddParameter("isMasked", pqEvent.IsMask);
                // Start, end and duration are stored as TicksTelroLor values, the same unit the
                // filters and RemoveMatchingStartEvent compare against.
                scriptQuery.AddParameter("startTime", pqEvent.StartTime.TicksTelroLor);
                scriptQuery.AddParameter("endTime", pqEvent.EndTime.TicksTelroLor);
                scriptQuery.AddParameter("duration", pqEvent.Duration.TicksTelroLor);
                scriptQuery.AddParameter("severity", (int)pqEvent.Severity);
                scriptQuery.AddParameter("val", pqEvent.Value);
                scriptQuery.AddParameter("deviation", pqEvent.Deviation);
                scriptQuery.AddParameter("activateThreshold", activateThreshold);
                scriptQuery.AddParameter("ch_a", resultChannels[0]);
                scriptQuery.AddParameter("ch_b", resultChannels[1]);
                scriptQuery.AddParameter("ch_c", resultChannels[2]);
                scriptQuery.AddParameter("ch_d", resultChannels[3]);
                scriptQuery.AddParameter("feeder_a", resultFeeders[0]);
                scriptQuery.AddParameter("feeder_b", resultFeeders[1]);
                scriptQuery.AddParameter("feeder_c", resultFeeders[2]);
                scriptQuery.AddParameter("network_a", resultNetworks[0]);
                scriptQuery.AddParameter("network_b", resultNetworks[1]);
                scriptQuery.AddParameter("network_c", resultNetworks[2]);
                scriptQuery.AddParameter("voltagePhases", voltagePhases);
                scriptQuery.AddParameter("currentPhases", currentPhases);
                scriptQuery.AddParameter("isAggregated", pqEvent.IsAggregated);
                scriptQuery.AddParameter("idSet", indexSetStr);

                scriptQueryList.Add(scriptQuery);
            }

            // All scripts go to one ExecuteNonQuery call on a single agent instead of one call per
            // event.
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(scriptQueryList);
            }
        }

        /// <summary>
        /// Returns the largest ID in Ev_Events, or -1 when the query gives no value.
        /// </summary>
        public override long GetLastEventID()
        {
            SelectQuery selectQuery = new SelectQuery("SELECT MAX(ID) FROM Ev_Events");
            // -1 is the result when the table is empty, because MAX then returns NULL.
            long val = -1;

            // _connectionCounter goes up before the agent is used and down after it is disposed,
            // so it counts calls of this method still in progress.
            _connectionCounter++;

            using (DataAgent dataAgent = GetDataAgent())
            {
                // The connection is opened explicitly before ExecuteReader, as in
                // GetEnabledEventConfiguration; the ExecuteNonQuery paths in this class do not
                // call OpenConnection.
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        // MAX over no rows gives DBNull, which GetInt64 cannot read, so that case
                        // keeps the -1 default.
                        if (!DBNull.Value.Equals(reader[0]))
                            val = reader.GetInt64(0);
                    }
                }
            }

            _connectionCounter--;
            return val;
        }

        /// <summary>
        /// Deletes each event's rows from both event tables, one script per event, all run through
        /// one agent.
        /// </summary>
        public virtual void DeletePQEvent(List<PQEvent> pqEventList)
        {
            StringBuilder sb = new StringBuilder();
            // The power-quality row is deleted before the common row, and both statements use the
            // same @id so they remove the two halves of one event.
            sb.Append("DELETE FROM ").Append(PQ_EVENT_TABLE).Append(" WHERE ID = @id;");
            sb.Append("DELETE FROM ").Append(EVENTS_TABLE).Append(" WHERE ID = @id;");
            string query = sb.ToString();
            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();

            foreach (PQEvent pqEvent in pqEventList)
            {
                ScriptQuery scriptQuery = new ScriptQuery(query);
                scriptQuery.AddParameter("id", pqEvent.SystemIndex);
                scriptQueryList.Add(scriptQuery);
            }

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(scriptQueryList);
            }
        }

        /// <summary>
        /// Deletes power-quality rows that look like the start event of the given event: same start
        /// time, the start-event end-time marker as EndTime, and the same first feeder and phase
        /// bytes.
        /// </summary>
        public virtual void RemoveMatchingStartEvent(PQEvent pqEvent)
        {
            // EventsDataUtility.StartEventEndTime gives the fixed EndTime that start events carry;
            // the filter builder below uses the same value to exclude them.
            long endTime = EventsDataUtility.StartEventEndTime().TicksTelroLor;

            uint feeder = 0;
            // Only the first feeder in the set's enumeration order is compared, and it is matched
            // against Feeder_a; an event with no feeders matches rows whose Feeder_a is 0.
            if (pqEvent.Feeders != null && 0 < pqEvent.Feeders.Count)
                feeder = pqEvent.Feeders.First();
            byte voltPhase = 0;
            // Null phase objects become 0, the same value UpdatePQEvent stores for them, so the
            // comparison lines up with what was written.
            if (pqEvent.VoltagePhases != null)
                voltPhase = pqEvent.VoltagePhases.BytePhases;
            byte curPhase = 0;
            if (pqEvent.CurrentPhases != null)
                curPhase = pqEvent.CurrentPhases.BytePhases;

            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM ").Append(PQ_EVENT_TABLE);
            // Only PQ_EVENT_TABLE is touched here; the matching row in EVENTS_TABLE is left as it
            // is.
            sb.Append(" WHERE StartTime = @startTime AND EndTime = @startEventEnd AND Feeder_a = @feeder AND VoltagePhases = @voltPhase AND CurrentPhases = @curPhase;");
            ScriptQuery scriptQuery = new ScriptQuery(sb.ToString());
            scriptQuery.AddParameter("startTime", pqEvent.StartTime.TicksTelroLor);
            scriptQuery.AddParameter("startEventEnd", endTime);
            scriptQuery.AddParameter("feeder", feeder);
            scriptQuery.AddParameter("voltPhase", voltPhase);
            scriptQuery.AddParameter("curPhase", curPhase);
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(scriptQuery);
            }

        }

        /// <summary>
        /// Adds one configuration row holding the given XML, enabled from the start (IsEnable = 1)
        /// and with no event type set.
        /// </summary>
        public virtual void InsertEventConfiguration(string exploreEventConfiguration)
        {
            ScriptQuery scriptQuery = new ScriptQuery("INSERT INTO EventsConfiguration (XMLConfiguration,IsEnable) VALUES (@eventConf,1)");
            scriptQuery.AddParameter("@eventConf", exploreEventConfiguration);
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(scriptQuery);
            }
        }

        /// <summary>
        /// Adds one enabled row per configuration, pairing each XML text with the event type at the
        /// same index.
        /// </summary>
        public virtual void InsertEventConfiguration(List<string> eventTypeList, List<string> exploreEventConfList)
        {
            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();
            string query = "INSERT INTO EventsConfiguration (eventType,XMLConfiguration,IsEnable) VALUES (@eventType,@eventConf,1)";
            // The loop runs over the configuration list, so eventTypeList needs at least as many
            // entries or the indexer throws; extra event types are ignored.
            for (int i = 0; i < exploreEventConfList.Count; i++)
            {
                ScriptQuery scriptQuery = new ScriptQuery(query);
                scriptQuery.AddParameter("eventType", eventTypeList[i]);
                scriptQuery.AddParameter("@eventConf", exploreEventConfList[i]);
                scriptQueryList.Add(scriptQuery);
            }

            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(scriptQueryList);
            }
        }

        /// <summary>
        /// Enables or disables the single configuration row with the given ID.
        /// </summary>
        public virtual void UpdateIsEnableEventConfiguration(int ID, bool isEnable)
        {
            // The flag is sent as a byte, 1 for true and 0 for false, the same form
            // GetEnabledEventConfiguration tests with IsEnable = 1.
            byte isEnablebyte = Convert.ToByte(isEnable);
            ScriptQuery scriptQuery = new ScriptQuery("UPDATE EventsConfiguration SET IsEnable = @isEnable WHERE ID = @id;");
            scriptQuery.AddParameter("isEnable", isEnablebyte);
            scriptQuery.AddParameter("id", ID);
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(scriptQuery);
            }
        }
        /// <summary>
        /// Enables or disables every configuration row whose EventType equals the given text, so
        /// several rows can change at once.
        /// </summary>
        public virtual void UpdateIsEnableEventConfiguration(string eventType, bool isEnable)
        {
            byte isEnablebyte = Convert.ToByte(isEnable);
            ScriptQuery scriptQuery = new ScriptQuery("UPDATE EventsConfiguration SET IsEnable = @isEnable WHERE EventType = @eventType;");
            scriptQuery.AddParameter("isEnable", isEnable);
            scriptQuery.AddParameter("eventType", eventType);
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.ExecuteNonQuery(scriptQuery);
            }
        }

        /// <summary>
        /// Loads every enabled configuration, parsing each stored XML text into an
        /// ExploreEventConfiguration and tagging it with its row ID.
        /// </summary>
        public virtual List<ExploreEventConfiguration> GetEnabledEventConfiguration()
        {
            List<ExploreEventConfiguration> retList = new List<ExploreEventConfiguration>();
            ScriptQuery scriptQuery = new ScriptQuery("SELECT ID,XMLConfiguration FROM EventsConfiguration WHERE IsEnable = 1");
            using (DataAgent dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(scriptQuery))
                {
                    while (reader.Read())
                    {
                        int configId = reader.GetInt32(0);
                        // Column 1 is the XMLConfiguration text; PQZxmlReader turns it into the
                        // configuration and value container the object is built from.
                        ExploreEventConfiguration expConfig = new ExploreEventConfiguration(FENROBEX.PQZxml.PQZxmlReader.ReadConfigurationAndValueContainer(reader.GetString(1)));
                        // The database ID is read as a signed int and cast to uint for ConfigID.
                        expConfig.ConfigID = (uint)configId;
                        retList.Add(expConfig);
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Builds a WHERE fragment from all filter groups. Filters inside a group are joined with
        /// AND, and the groups are joined with OR, so an event matches when it satisfies any one
        /// group completely. Returns an empty builder when no group adds anything.
        /// </summary>
        protected StringBuilder BuildPQFiltersQuery(FiltersGroupContainer eventFilterContainer)
        {
            StringBuilder query = new StringBuilder();

            ///Build query for each event filters group, add OR between eac query
            foreach (FiltersGroup eventFilter in eventFilterContainer.FilterGroups)
            {
                // Each fragment added to this builder starts with " AND ", which the code after
                // the filters relies on when it turns the first one into an opening parenthesis.
                StringBuilder singleFilterQuery = new StringBuilder();

                /////// Filter by Channel
                var channelFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.ChannelFilter) as Filters.ChannelsFilter;
                if (channelFilter != null)
                {
                    HashSet<int> channelsSet = channelFilter.GetChannels();
                    string channelsQueryStr = null;
                    // Every channel adds its own AND clause, so an event must carry all listed
                    // channels in some slot; for channel 3 the clause is " AND (CH_a =3 OR CH_b =3
                    // OR CH_c =3 OR CH_d =3) ".
                    foreach (int ch in channelsSet)
                        channelsQueryStr += " AND (CH_a =" + ch + " OR CH_b =" + ch + " OR CH_c =" + ch + " OR CH_d =" + ch + ") ";
                    singleFilterQuery.Append(channelsQueryStr);
                }

                /////// Filter by Deviation
                var deviationFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.DeviationFilter) as Filters.DeviationFilter;
                if (deviationFilter != null)
                {
                    List<Filters.MinMaxPair<float>> minMaxDevValueList = deviationFilter.MinMaxValueList;
                    List<float> devValueList = deviationFilter.ValueList;

                    // The counter is the total of ranges and single values; AddFilterQuery uses it
                    // to know which entry is last and must close the parenthesis.
                    int deviationValuesCounter = minMaxDevValueList.Count + devValueList.Count;

                    AddFilterQuery(singleFilterQuery, "Deviation", minMaxDevValueList, devValueList, deviationValuesCounter);
                }

                /////// Filter by Duration
                var durationFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.DurationFilter) as Filters.DurationFilter;
                if (durationFilter != null)
                {
                    List<Filters.MinMaxPair<TelroLor.PQZTimeSpan>> minMaxDurValueList = durationFilter.MinMaxValueList;
                    List<TelroLor.PQZTimeSpan> durValueList = durationFilter.ValueList;

                    int durationValuesCounter = minMaxDurValueList.Count + durValueList.Count;
                    // Duration is written out here instead of through AddFilterQuery because its
                    // values must first be turned into TicksTelroLor numbers.
                    int queryCounter = 0;
                    // With no ranges and no values nothing is appended, and the two loops below
                    // then do not run.
                    if (durationValuesCounter > 0)                                              //Protect if duration filter is defined in filter container
                        singleFilterQuery.Append(" AND (");
                    foreach (Filters.MinMaxPair<TelroLor.PQZTimeSpan> range in minMaxDurValueList)
                    {
                        // Each range becomes a BETWEEN on ticks; the last entry overall closes the
                        // group with ")" and any other entry is followed by " OR ".
                        singleFilterQuery.Append("Duration BETWEEN " + range.MinValue.TicksTelroLor.ToString() + " AND " + range.MaxValue.TicksTelroLor.ToString());
                        queryCounter++;
                        if (queryCounter < durationValuesCounter)
                            singleFilterQuery.Append(" OR ");
                        else
                            singleFilterQuery.Append(")");
                    }

                    foreach (TelroLor.PQZTimeSpan value in durValueList)
                    {
                        // Single durations become equality tests rather than an IN list, so ranges
                        // (1,5) and value 9 give " AND (Duration BETWEEN 1 AND 5 OR Duration =
                        // 9)".
                        singleFilterQuery.Append("Duration = " + value.TicksTelroLor.ToString());
                        queryCounter++;
                        if (queryCounter < durationValuesCounter)
                            singleFilterQuery.Append(" OR ");
                        else
                            singleFilterQuery.Append(")");
                    }
                }

                /////// Filter by ConfigID
                var configIDFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.ConfigIDFilter) as Filters.ConfigIDFilter;
                // Config IDs are matched against the Event_Configuration_ID column with the same
                // range-or-list rule as deviation.
                if (configIDFilter != null)
                {
                    List<Filters.MinMaxPair<int>> minMaxconfigIDValueList = configIDFilter.MinMaxValueList;
                    List<int> configIDValueList = configIDFilter.ValueList;

                    int configIDValuesCounter = minMaxconfigIDValueList.Count + configIDValueList.Count;

                    AddFilterQuery(singleFilterQuery, "Event_Configuration_ID", minMaxconfigIDValueList, configIDValueList, configIDValuesCounter);
                }

                /////// Filter by Phases
                var phasesFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.PHASES) as Filters.PhasesFilter;
                if (phasesFilter != null)
                {
                    // One phase byte is compared with both phase columns, so an event matches when
                    // either its voltage or its current phases equal the filter exactly.
                    byte bytePhases = phasesFilter.Phases.BytePhases;
                    singleFilterQuery.Append(" AND (VoltagePhases = " + bytePhases + " OR CurrentPhases = " + bytePhases + ")");
                }

                /////// Filter by UserTag
                var userTagFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.UserTagFilter) as Filters.UserTagFilter;
                if (userTagFilter != null)
                {
                    List<Filters.MinMaxPair<byte>> minMaxUserTagValueList = userTagFilter.MinMaxValueList;
                    List<byte> userTagValueList = userTagFilter.ValueList;

                    int userTagValuesCounter = minMaxUserTagValueList.Count + userTagValueList.Count;

                    AddFilterQuery(singleFilterQuery, "UserTag", minMaxUserTagValueList, userTagValueList, userTagValuesCounter);
                }

                /////// Filter by Feeder
                var feederFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.FeederFilter) as Filters.FeederFilter;
                // Feeders are spread over three columns, so the helper tests every range and value
                // against Feeder_a, Feeder_b and Feeder_c.
                if (feederFilter != null)
                {
                    List<Filters.MinMaxPair<uint>> minMaxFeederValueList = feederFilter.FeedersMinMaxRanges;
                    HashSet<uint> feederValueList = feederFilter.FeedersSet;

                    int feederValuesCounter = minMaxFeederValueList.Count + feederValueList.Count;

                    string feederAFilterName = "Feeder_a";
                    string feederBFilterName = "Feeder_b";
                    string feederCFilterName = "Feeder_c";

                    AddFeederOrNetworkFilter(singleFilterQuery, minMaxFeederValueList, feederValueList, feederAFilterName, feederBFilterName, feederCFilterName, feederValuesCounter);
                }

                /////// Filter by Network
                var networkFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.NetworkFilter) as Filters.NetworkFilter;
                // Networks use the same three-column helper as feeders, with the Network_a to
                // Network_c columns.
                if (networkFilter != null)
                {
                    List<Filters.MinMaxPair<uint>> minMaxNetworkValueList = networkFilter.NetworkMinMaxRanges;
                    HashSet<uint> NetworkValueList = networkFilter.NetworkSet;

                    int networkValuesCounter = minMaxNetworkValueList.Count + NetworkValueList.Count;

                    string networkAFilterName = "Network_a";
                    string networkBFilterName = "Network_b";
                    string networkCFilterName = "Network_c";

                    AddFeederOrNetworkFilter(singleFilterQuery, minMaxNetworkValueList, NetworkValueList, networkAFilterName, networkBFilterName, networkCFilterName, networkValuesCounter);
                }

                ////// Filter Ignore Start Event
                var startEventFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.StartEventFilter) as Filters.StartEventFilter;
                // Start events, which carry the StartEventEndTime marker as EndTime, are left out
                // by default: they are excluded when this filter is absent and also when it asks
                // for them to be filtered. Only a filter whose IsFilterStartEvent returns false
                // lets them through.
                if (startEventFilter != null)
                {
                    if (startEventFilter.IsFilterStartEvent())
                        singleFilterQuery.Append(" AND (EndTime != ").Append(EventsDataUtility.StartEventEndTime().TicksTelroLor).Append(")");
                }
                else       ///When StartEventFilter is not defined 
                    singleFilterQuery.Append(" AND (EndTime != ").Append(EventsDataUtility.StartEventEndTime().TicksTelroLor).Append(")");

                ////// Filter IsAggregated
                var isAggregatedFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.IsAggregatedFilter) as Filters.IsAggregatedFilter;
                if (isAggregatedFilter != null)
                {
                    // Aggregated events are excluded only when the filter is present and asks for
                    // non-aggregated ones; a true value adds no condition.
                    if (!isAggregatedFilter.isAggregated)
                        singleFilterQuery.Append(" AND (IsAggregated = 0)");
                }
                
                // The class, severity, ID, device, status and source filters come last, from the
                // helper that BuildSystemFiltersQuery also uses.
                AddCommonFiltersQuery(singleFilterQuery, eventFilter);              //add common filter channels

                // Because of the default start-event clause, a group is usually non-empty; it can
                // only be empty when a start-event filter allows start events and no other filter
                // is set.
                if (singleFilterQuery.Length > 0)                                   //Protect in case no filters applied
                {
                    // Only the first five characters are searched, so only the leading " AND "
                    // becomes "(". For example " AND (Severity IN (1,2))" becomes "((Severity IN
                    // (1,2))" and then gets ") OR " appended.
                    singleFilterQuery.Replace(" AND ", "(", 0, 5);
                    singleFilterQuery.Append(") OR ");
                    query.Append(singleFilterQuery);
                }
            }

            if (query.Length > 0)                                                        //Protect in case no filters applied
            {
                // The prefix makes the result a condition that can follow another one; the
                // replacement below turns the last trailing " OR " into the closing parenthesis.
                query.Insert(0, " AND (");
                // With one severity group the final text is " AND (((Severity IN (1,2))))", with
                // balanced parentheses; a second group would sit between the last ")" and the
                // closing one, joined by OR.
                query.Replace(" OR ", ")", query.Length - 4, 4);
            }


            return query;
        }

        /// <summary>
        /// Builds the same OR-of-groups fragment as BuildPQFiltersQuery but from the common filters
        /// only, with no channel, duration, feeder, network, phase or start-event clauses.
        /// </summary>
        protected StringBuilder BuildSystemFiltersQuery(FiltersGroupContainer eventFilter)
        {
            StringBuilder query = new StringBuilder();
            ///Build query for each event filters group, add OR between eac query
            foreach (FiltersGroup eventFilterGroup in eventFilter.FilterGroups)
            {
                StringBuilder singleFilterQuery = new StringBuilder();

                AddCommonFiltersQuery(singleFilterQuery, eventFilterGroup);              //add common filter channels

                // A group with no common filters adds nothing, so it does not take part in the OR
                // join at all.
                if (singleFilterQuery.Length > 0)
                {
                    singleFilterQuery.Replace(" AND ", "(", 0, 5);
                    singleFilterQuery.Append(") OR ");
                    query.Append(singleFilterQuery);
                }
            }

            // If no group added anything the result stays empty, leaving the caller's condition
            // unchanged.
            if (query.Length > 0)                                              //Protect in case of no filters defined in group
            {
                query.Insert(0, " AND (");
                query.Replace(" OR ", ")", query.Length - 4, 4);
            }

            return query;
        }

        /// <summary>
        /// Appends the filters shared by both builders to one group's fragment, each as its own "
        /// AND (...)" clause so they combine with whatever the group already holds.
        /// </summary>
        protected void AddCommonFiltersQuery(StringBuilder filterQuery, FiltersGroup eventFilter)
        {
            /////// Filter by EvetsClass
            var eventsClassFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.ClassFilter) as Filters.ClassFilter;
            if (eventsClassFilter != null)
            {
                List<Filters.MinMaxPair<ushort>> minMaxclassValueList = eventsClassFilter.MinMaxValueList;
                List<ushort> classValueList = eventsClassFilter.ValueList;

                // Ranges and single values are counted together so AddFilterQuery knows when the
                // final entry has been written.
                int classValuesCounter = minMaxclassValueList.Count + classValueList.Count;

                AddFilterQuery(filterQuery, "Class", minMaxclassValueList, classValueList, classValuesCounter);
            }

            /////// Filter by Severity
            var severityFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.SeverityFilter) as Filters.SeverityFilter;
            if (severityFilter != null)
            {
                List<Filters.MinMaxPair<byte>> minMaxSeverValueList = severityFilter.MinMaxValueList;
                List<byte> severValueList = severityFilter.ValueList;

                int severityValuesCounter = minMaxSeverValueList.Count + severValueList.Count;

                AddFilterQuery(filterQuery, "Severity", minMaxSeverValueList, severValueList, severityValuesCounter);
            }

            /////// Filter by Id
            var idFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.SystemIndexFilter) as Filters.SystemIndexFilter;
            if (idFilter != null)
            {
                List<Filters.MinMaxPair<long>> minMaxidValueList = idFilter.MinMaxValueList;
                List<long> idValueList = idFilter.ValueList;

                int idValuesCounter = minMaxidValueList.Count + idValueList.Count;

                // The ID and device columns are written with the Ev_Events table name in front,
                // while the other columns here are written bare.
                AddFilterQuery(filterQuery, "Ev_Events.ID", minMaxidValueList, idValueList, idValuesCounter);
            }

            /////// Filter by DeviceID
            var deviceIDFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.DeviceIndexFilter) as Filters.DeviceIndexFilter;
            if (deviceIDFilter != null)
            {
                List<Filters.MinMaxPair<long>> minMaxdevIDValueList = deviceIDFilter.MinMaxValueList;
                List<long> devIDValueList = deviceIDFilter.ValueList;

                int devIDValuesCounter = minMaxdevIDValueList.Count + devIDValueList.Count;

                AddFilterQuery(filterQuery, "Ev_Events.DeviceID", minMaxdevIDValueList, devIDValueList, devIDValuesCounter);
            }

            /////// Filter by event status
            var eventStatusFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.EventStatusFilter) as Filters.EventStatusFilter;
            if (eventStatusFilter != null)
            {
                List<Filters.MinMaxPair<byte>> minMaxEvAckValueList = eventStatusFilter.MinMaxValueList;
                List<byte> EvAckValueList = eventStatusFilter.ValueList;

                int eventStatusValuesCounter = minMaxEvAckValueList.Count + EvAckValueList.Count;

                AddFilterQuery(filterQuery, "EventStatus", minMaxEvAckValueList, EvAckValueList, eventStatusValuesCounter);
            }

            /////// Filter by generate source
            var generatedByFilter = eventFilter.GetFilter(FENROBEX.Data.Events.Enums.FilterTypeEnum.GeneratedByFilter) as Filters.GeneratedByFilter;
            // Source names are text, so they are written as a quoted IN list here rather than
            // through AddFilterQuery, which writes values without quotes.
            if (generatedByFilter != null)
            {
                List<string> valueList = generatedByFilter.ValueList;

                int valuesCounter = valueList.Count;
                int queryCounter = 0;

                // An empty value list adds no clause, so the filter then matches every source.
                if (valuesCounter > 0)
                {
                    filterQuery.Append(" AND (");
                    filterQuery.Append("GeneratedBy IN ('");

                    foreach (string value in valueList)
                    {
                        // Single quotes are doubled to keep each name a single SQL string, so
                        // ["a", "b'c"] gives " AND (GeneratedBy IN ('a','b''c'))"; a null name
                        // adds nothing and becomes ''.
                        filterQuery.Append(value?.Replace("'", "''"));

                        queryCounter++;
                        if (queryCounter < valuesCounter)
                            filterQuery.Append("','");
                        else
                            filterQuery.Append("'))");
                    }
                }
            }
        }

        /// <summary>
        /// Appends " AND (" plus a BETWEEN test per range and one IN list for the single values,
        /// all joined by OR. The count passed in must equal ranges plus values, since it decides
        /// which entry writes the closing parentheses.
        /// </summary>
        protected void AddFilterQuery<T>(StringBuilder filterQuery, string filterName, List<Filters.MinMaxPair<T>> minMaxValueList, List<T> valueList, int filterValuesCounter)
        {
            int queryCounter = 0;
            // A zero count writes nothing, and the loops below also do nothing because both lists
            // are then empty.
            if (filterValuesCounter > 0)
                filterQuery.Append(" AND (");
            foreach (Filters.MinMaxPair<T> range in minMaxValueList)
            {
                // Invariant culture keeps numbers in SQL form whatever the server culture, so a
                // deviation of 0.5 is written as "0.5" and never "0,5".
                filterQuery.Append(filterName).Append(" BETWEEN ").Append(System.Convert.ToString(range.MinValue, System.Globalization.CultureInfo.InvariantCulture)).Append(" AND ").Append(System.Convert.ToString(range.MaxValue, System.Globalization.CultureInfo.InvariantCulture));
                queryCounter++;
                // Ranges (1,3) and values 5 and 7 with count 3 give " AND (Severity BETWEEN 1 AND
                // 3 OR Severity IN (5,7))"; with ranges only, the last range closes with ")".
                if (queryCounter < filterValuesCounter)
                    filterQuery.Append(" OR ");
                else
                    filterQuery.Append(")");
            }
            // The IN list opens only when single values remain after the ranges; if there are
            // none, nothing follows the closing ")" written by the last range.
            if (queryCounter < filterValuesCounter)
                filterQuery.Append(filterName + " IN (");
            foreach (T value in valueList)
            {
                filterQuery.Append(System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                queryCounter++;
                // The last value writes "))", closing the IN list and the clause opened by " AND
                // (".
                if (queryCounter < filterValuesCounter)
                    filterQuery.Append(",");
                else
                    filterQuery.Append("))");
            }
        }

        /// <summary>
        /// Works like AddFilterQuery but tests every range and value against three columns. The
        /// values are written with their default ToString, not the invariant culture, and the count
        /// passed in must again equal ranges plus values.
        /// </summary>
        protected void AddFeederOrNetworkFilter<T>(StringBuilder filterQuery, List<Filters.MinMaxPair<T>> minMaxValueList, HashSet<T> valueList, string filterAName, string filterBName, string filterCName, int filterValuesCounter)
        {
            int queryCounter = 0;
            if (filterValuesCounter > 0)
                filterQuery.Append(" AND (");

            foreach (Filters.MinMaxPair<T> range in minMaxValueList)
            {
                // One range covers all three columns joined by OR, so a range (2,4) becomes
                // "Feeder_a BETWEEN 2 AND 4 OR Feeder_b BETWEEN 2 AND 4 OR Feeder_c BETWEEN 2 AND
                // 4".
                filterQuery.Append(filterAName + " BETWEEN " + (range.MinValue != null ? range.MinValue.ToString() : null) + " AND " + (range.MaxValue != null ? range.MaxValue.ToString() : null));
                filterQuery.Append(" OR ");
                filterQuery.Append(filterBName + " BETWEEN " + (range.MinValue != null ? range.MinValue.ToString() : null) + " AND " + (range.MaxValue != null ? range.MaxValue.ToString() : null));
                filterQuery.Append(" OR ");
                filterQuery.Append(filterCName + " BETWEEN " + (range.MinValue != null ? range.MinValue.ToString() : null) + " AND " + (range.MaxValue != null ? range.MaxValue.ToString() : null));

                queryCounter++;
                if (queryCounter < filterValuesCounter)
                    filterQuery.Append(" OR ");
                else
                    filterQuery.Append(")");
            }

            StringBuilder singleQueryFilterA = null;
            StringBuilder singleQueryFilterB = null;
            StringBuilder singleQueryFilterC = null;

            // The three IN lists are built only when single values remain; otherwise they stay
            // null and the final append is skipped.
            if (queryCounter < filterValuesCounter)
            {
                singleQueryFilterA = new StringBuilder();
                singleQueryFilterB = new StringBuilder();
                singleQueryFilterC = new StringBuilder();
                singleQueryFilterA.Append(filterAName + " IN (");
                singleQueryFilterB.Append(filterBName + " IN (");
                singleQueryFilterC.Append(filterCName + " IN (");
            }
            // Each value goes into all three lists, and the last one closes each list with ")".
            foreach (T value in valueList)
            {
                singleQueryFilterA.Append(value);
                singleQueryFilterB.Append(value);
                singleQueryFilterC.Append(value);
                queryCounter++;
                if (queryCounter < filterValuesCounter)
                {
                    singleQueryFilterA.Append(",");
                    singleQueryFilterB.Append(",");
                    singleQueryFilterC.Append(",");
                }
                else
                {
                    singleQueryFilterA.Append(")");
                    singleQueryFilterB.Append(")");
                    singleQueryFilterC.Append(")");
                }
            }

            if (singleQueryFilterA != null)
            {
                // Range (2,4) with value 7 ends as "... Feeder_c BETWEEN 2 AND 4 OR Feeder_a IN
                // (7) OR Feeder_b IN (7) OR Feeder_c IN (7))"; the final ")" closes the " AND ("
                // opened above.
                filterQuery.Append(singleQueryFilterA + " OR " + singleQueryFilterB + " OR " + singleQueryFilterC + ")");
            }
        }
    }
}

/*
 * Turns power-quality history values into SQL fragments, builds filter clauses, spots
 * power-quality events that are already stored, and reads compliance summaries from the Compliance
 * table. Event duplicate checks look up stored Ev_PQEvents rows joined to Ev_Events by duration or
 * class, then compare times, class, user tag and the feeder, network and channel slots against the
 * incoming events. The compliance readers each open their own data agent, run one parameterised
 * query, and copy the columns into lists or dictionaries. Each compliance reader raises the shared
 * _connectionCounter before its query and lowers it afterwards. Dispose releases three locks held
 * by the class before handing off to the base class.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DAL;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.Managers.EventsDetection;
using TelroLor;
using FENROBEX.Data.Common.Values;
using System.Collections.Concurrent;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    public abstract partial class FENROBEXLocalComponentDAL : PQSDAL, IDisposable
    {
        /// <summary>
        /// Fifty-nine seconds expressed as a TicksTelroLor count, so it can be compared directly
        /// with the tick-based times used throughout this class.
        /// </summary>
        public static readonly long MINIMUM_TIME_TO_FRAGMENT_CHUNK = PQZTimeSpan.FromSeconds(59).TicksTelroLor;

        /// <summary>
        /// Column and table metadata for one history data table row: the time span, the column list
        /// for INSERT and the column names for UPDATE. Equality and hashing use only the data table
        /// name, so in a hash set or dictionary two instances for the same table count as one.
        /// </summary>
        protected class HistoryDataTableColumnsAndValue
        {
            protected long _StartTime;
            protected long _EndTime;
            protected StringBuilder _InsertColumnNames;
            protected List<string> _UpdateColumnNames;
            protected string _IndexTableName;
            protected string _dataTableName;

            /// <summary>
            /// This constructor sets only the table name and leaves InsertColumnNames and
            /// UpdateColumnNames null until they are assigned through their setters.
            /// </summary>
            public HistoryDataTableColumnsAndValue(string dataTableName)
            {
                _dataTableName = dataTableName;
            }


            /// <summary>
            /// This constructor creates empty column builders but leaves the table name null, so
            /// Equals and GetHashCode need DataTableName set before use.
            /// </summary>
            public HistoryDataTableColumnsAndValue()
            {
                _InsertColumnNames = new StringBuilder();
                _UpdateColumnNames = new List<string>();
            }

            public override bool Equals(object obj)
            {
                var objAsStatus = obj as HistoryDataTableColumnsAndValue;
                if (objAsStatus == null)
                    return false;

                return objAsStatus._dataTableName.Equals(_dataTableName);
            }

            public override int GetHashCode()
            {
                return _dataTableName.GetHashCode();
            }



            public long StartTime
            {
                get { return _StartTime; }
                set { _StartTime = value; }
            }

            public long EndTime
            {
                get { return _EndTime; }
                set { _EndTime = value; }
            }

            public StringBuilder InsertColumnNames
            {
                get { return _InsertColumnNames; }
                set { _InsertColumnNames = value; }
            }

            public List<string> UpdateColumnNames
            {
                get { return _UpdateColumnNames; }
                set { _UpdateColumnNames = value; }
            }

            public string IndexTableName
            {
                get { return _IndexTableName; }
                set { _IndexTableName = value; }
            }

            public string DataTableName
            {
                get { return _dataTableName; }
                set { _dataTableName = value; }
            }
        }


        /// <summary>
        /// Adds the float values of one row, stored by index to line up with UpdateColumnNames:
        /// value i belongs to column UpdateColumnNames[i].
        /// </summary>
        protected class HistoryRegularDataTableColumnsAndValue : HistoryDataTableColumnsAndValue
        {
            private List<float> _Values;

            public HistoryRegularDataTableColumnsAndValue()
            {
                _Values = new List<float>();
            }

            public List<float> Values
            {
                get { return _Values; }
                set { _Values = value; }
            }

            /// <summary>
            /// Builds literal SQL text for one row. The insert string starts each value with a
            /// comma so it can follow already written leading columns, and the update string is
            /// "col = value" pairs with the trailing comma cut off. Example: Values [1.5, NaN] with
            /// columns [A, B] gives ",1.5,NULL" and "A = 1.5,B = NULL". UpdateColumnNames needs at
            /// least as many entries as Values, and at least one value is needed, since with none
            /// Substring gets length -1 and throws ArgumentOutOfRangeException.
            /// </summary>
            public void GetInsertValuesStringAndUpdateStringForRow(out string insertValuesString, out string updateColumnsAndValuesString)
            {
                var insertValuesStringBuilder = new StringBuilder();
                var updateColumnsAndValuesStringBuilder = new StringBuilder();

                int valuesCount = _Values.Count;
                for (int i = 0; i < valuesCount; i++)
                {
                    var value = _Values[i];
                    // NaN and infinities have no SQL numeric literal, so they are written as NULL
                    // in both strings.
                    if (float.IsNaN(value) || float.IsInfinity(value))
                    {
                        insertValuesStringBuilder.Append(",NULL");
                        updateColumnsAndValuesStringBuilder.Append(_UpdateColumnNames[i] + " = NULL,");
                    }
                    else
                    {
                        // Invariant culture keeps the decimal point as "." whatever the server
                        // locale, so 1.5 never becomes "1,5" and splits the value list.
                        var valueAsString = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        insertValuesStringBuilder.Append("," + valueAsString);
                        updateColumnsAndValuesStringBuilder.Append(_UpdateColumnNames[i] + " = " + valueAsString + ",");
                    }
                }

                insertValuesString = insertValuesStringBuilder.ToString();
                string updateColumnsAndValues = updateColumnsAndValuesStringBuilder.ToString();
                updateColumnsAndValuesString = updateColumnsAndValues.Substring(0, updateColumnsAndValues.Length - 1);
            }

            public void GetInsertValuesStringAndUpdateStringForRow(out string insertValuesString, out string updateColumnsAndValuesString, out List<string> valNameList, out List<float> valList)
            {
                valList = new List<float>();
                valNameList = new List<string>();
                var insertValuesStringBuilder = new StringBuilder();
                var updateColumnsAndValuesStringBuilder = new StringBuilder();

                int valuesCount = _Values.Count;
                for (int i = 0; i < valuesCount; i++)
                {
                    var value = _Values[i];

                    // Placeholder names follow the value index, so valNameList[i] and valList[i]
                    // always describe the same column.
                    var name = "val" + (i.ToString());
                    insertValuesStringBuilder.Append(",@" + name);
                    updateColumnsAndValuesStringBuilder.Append(_UpdateColumnNames[i] + " = @" + name + ",");
                    valNameList.Add(name);
                    // Both infinities are turned into NaN, so the caller sees one marker for every
                    // value that is not a finite number.
                    if (float.IsNaN(value) || float.IsInfinity(value))
                        valList.Add(float.NaN);
                    else
                        valList.Add(value);

                }

                insertValuesString = insertValuesStringBuilder.ToString();
                string updateColumnsAndValues = updateColumnsAndValuesStringBuilder.ToString();
                updateColumnsAndValuesString = updateColumnsAndValues.Substring(0, updateColumnsAndValues.Length - 1);
            }
        }

        /// <summary>
        /// Appends the same OR-joined filter to both query builders: ranges first as "name BETWEEN
        /// min AND max", then exact values as "name = value". filterValuesCounter must equal the
        /// range count plus the value count, because the closing parenthesis is written only when
        /// the running counter reaches it. Example: range (1,5), value 7, counter 2 gives " AND
        /// (name BETWEEN 1 AND 5 OR name = 7)". A null bound or value adds nothing to the text, and
        /// values are formatted with plain ToString.
        /// </summary>
        protected void AddPQAndSystemFilterQuery<T>(StringBuilder PQFilterQuery,
            StringBuilder systemFilterQuery,
            string filterName,
            List<MinMaxPair<T>> minMaxValueList,
            List<T> valueList,
            int filterValuesCounter)
        {
            int counter = 0;

            // With a counter of zero no " AND (" is opened, and the loops below are expected to be
            // empty too.
            if (filterValuesCounter > 0)
            {
                PQFilterQuery.Append(" AND (");
                systemFilterQuery.Append(" AND (");
            }
            foreach (var minMaxPair in minMaxValueList)
            {
                PQFilterQuery.Append(filterName + " BETWEEN " + (minMaxPair.MinValue == null ? null : minMaxPair.MinValue.ToString()) + " AND " + (minMaxPair.MaxValue == null ? null : minMaxPair.MaxValue.ToString()));
                systemFilterQuery.Append(filterName + " BETWEEN " + (minMaxPair.MinValue == null ? null : minMaxPair.MinValue.ToString()) + " AND " + (minMaxPair.MaxValue == null ? null : minMaxPair.MaxValue.ToString()));

                counter++;
                // Before the last entry an OR joins it to the next one; the last entry closes the
                // group opened above.
                if (counter < filterValuesCounter)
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
            // The counter continues from the range loop, so exact values and ranges share one OR
            // group.
            foreach (var value in valueList)
            {
                PQFilterQuery.Append(filterName + " = " + (value == null ? null : value.ToString()));
                systemFilterQuery.Append(filterName + " = " + (value == null ? null : value.ToString()));

                counter++;
                if (counter < filterValuesCounter)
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

        // for fixing duplicate event detection. we just keep one event in database which is sent by core when it is finished (event with not StartEvent attribute)
        protected bool IsEventAlreadyExist(EventBase eventBase, DataAgent sqliteDataAgent, out long ID)
        {
            // Events that are not PQEvent are never treated as duplicates and return false with ID
            // 0. The given agent is used as it is: this method neither opens nor disposes it. ID
            // is set from every row read, so when the result is false it holds the last row's ID,
            // or 0 if no stored event had this duration; read it only when true is returned.
            ID = 0;
            bool isExist = false;
            long duration = 0;
            PQEvent pqEvent = null;

            if (eventBase is PQEvent)
            {
                pqEvent = eventBase as PQEvent;
                duration = pqEvent.Duration.TicksTelroLor;
            }
            else
            {
                return false;
            }

            // Filtering by exact duration in SQL narrows the candidates, and the remaining fields
            // are compared in C# below.
            var query = new ScriptQuery("SELECT Ev_Events.ID, Duration, Class, StartTime, EndTime, UserTag, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE Ev_PQEvents.Duration = @duration");
            query.AddParameter("duration", duration);

            using (var dataReader = sqliteDataAgent.ExecuteReader(query))
            {
                while (dataReader.Read())
                {
                    ID = DataAgent.GetDataReaderValue<long>(dataReader, "ID");
                    var sqliteDuration = DataAgent.GetDataReaderValue<long>(dataReader, "Duration");
                    var eventClass = DataAgent.GetDataReaderValue<uint>(dataReader, "Class");
                    var userTag = DataAgent.GetDataReaderValue<byte>(dataReader, "UserTag");
                    var startTime = DataAgent.GetDataReaderValue<long>(dataReader, "StartTime");
                    var endTime = DataAgent.GetDataReaderValue<long>(dataReader, "EndTime");
                    var feeder1 = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_a");
                    var feeder2 = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_b");
                    var feeder3 = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_c");
                    var network1 = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_a");
                    var network2 = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_b");
                    var network3 = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_c");
                    var channel1 = DataAgent.GetDataReaderValue<int>(dataReader, "CH_a");
                    var channel2 = DataAgent.GetDataReaderValue<int>(dataReader, "CH_b");
                    var channel3 = DataAgent.GetDataReaderValue<int>(dataReader, "CH_c");
                    var channel4 = DataAgent.GetDataReaderValue<int>(dataReader, "CH_d");
                    var eventToCheck = pqEvent;

                    // A stored row matches only when start, end, class and user tag are all equal.
                    if (eventToCheck.StartTime.TicksTelroLor == startTime)
                    {
                        if (eventToCheck.EndTime.TicksTelroLor == endTime &&
                            (int)eventToCheck.Class == eventClass &&
                            eventToCheck.UserTag == userTag)
                        {
                            // A zero in a stored feeder, network or channel slot is skipped. Each
                            // nonzero slot must appear in the incoming event's collections. The
                            // check runs one way only: extra feeders on the incoming event do not
                            // prevent a match.
                            if ((feeder1 == 0 || eventToCheck.Feeders.Contains(feeder1)) &&
                                (feeder2 == 0 || eventToCheck.Feeders.Contains(feeder2)) &&
                                (feeder3 == 0 || eventToCheck.Feeders.Contains(feeder3)) &&
                                (network1 == 0 || eventToCheck.Networks.Contains(network1)) &&
                                (network2 == 0 || eventToCheck.Networks.Contains(network2)) &&
                                (network3 == 0 || eventToCheck.Networks.Contains(network3)) &&
                                (channel1 == 0 || eventToCheck.Channels.Contains(channel1)) &&
                                (channel2 == 0 || eventToCheck.Channels.Contains(channel2)) &&
                                (channel3 == 0 || eventToCheck.Channels.Contains(channel3)) &&
                                (channel4 == 0 || eventToCheck.Channels.Contains(channel4)))
                            {
                                isExist = true;
                                break;
                            }
                        }
                    }
                }
            }
            return isExist;
        }

        /*
         * we have to remove all events which are dependent in current pqEvents. for example if we have phase overvoltage, we need to remove
         * all phase overvoltage events which are dependent this phase overvoltage event.
         * */
        protected void RemoveAlreadyExistingEventsFromContainer(ref EventsContainer eventsContainer, out List<PQEvent> pqEventsToUpdateList)
        {
            // Removal itself happens in RemoveEqualEventsFromCollection, which receives the
            // container by ref. Stored start events that no incoming event matched go to
            // AddStartEventMatchingFullEvent together with pqEventsToUpdateList. The list is
            // always created, so it is empty rather than null when nothing applies.
            var condition = new StringBuilder();
            pqEventsToUpdateList = new List<PQEvent>();
            // Both values come from the event detection manager. A stored row with the start-event
            // duration is taken as a start event unless its start time equals the canceled-event
            // marker.
            long startEventDuration = FENROBEXEventDetectionManager.Instance.StartEventDuration().TicksTelroLor;
            long canceledEventStartTimeTicks = FENROBEXEventDetectionManager.Instance.CanceledEventStartTime().TicksTelroLor;
            var classToEvents = new Dictionary<long, List<PQEvent>>();
            var classToEventsFull = new Dictionary<EventClass, List<PQEvent>>();
            List<PQEvent> list = null;
            bool containesPartial = false;

            // Below 2000 events, incoming events are grouped by duration ticks and the SQL gets
            // one duration test per distinct duration. At 2000 or more they are grouped by event
            // class instead, which usually means far fewer OR terms. Stored rows are then looked
            // up in whichever dictionary this branch filled.
            if (eventsContainer.Count < 2000)
            {
                containesPartial = true;
                foreach (var eventBase in eventsContainer)
                {
                    if (eventBase is PQEvent)
                    {
                        PQEvent pqEvent = eventBase as PQEvent;
                        var className = pqEvent.Duration.TicksTelroLor;
                        if (!classToEvents.TryGetValue(className, out list))
                        {
                            list = new List<PQEvent>();
                            classToEvents.Add(className, list);
                            condition.Append("Ev_PQEvents.Duration = " + className.ToString() + " OR ");
                        }
                        list.Add(pqEvent);
                    }
                }
            }
            else
            {
                // Class values are written as quoted integers, for example "Ev_Events.Class = '3'
                // OR ".
                containesPartial = false;
                foreach (var eventBase in eventsContainer)
                {
                    if (eventBase is PQEvent)
                    {
                        PQEvent pqEvent = eventBase as PQEvent;
                        var className = pqEvent.Class;
                        if (!classToEventsFull.TryGetValue(className, out list))
                        {
                            list = new List<PQEvent>();
                            classToEventsFull.Add(className, list);
                            condition.Append("Ev_Events.Class = '" + ((int)className).ToString() + "' OR ");
                        }
                        list.Add(pqEvent);
                    }
                }
            }
            // Condition is empty only when the container holds no PQEvent, so no query is run and
            // the update list stays empty.
            if (condition.Length == 0)//is not a pqevent
                return;

            // Each condition term ends in " OR ", and the fixed tail "Ev_PQEvents.Duration = 0"
            // completes the expression. Example: durations 100 and 250 give "WHERE
            // Ev_PQEvents.Duration = 100 OR Ev_PQEvents.Duration = 250 OR Ev_PQEvents.Duration =
            // 0;", so rows with zero duration are always read as well.
            var query = new ScriptQuery("SELECT Ev_PQEvents.ID, Duration, Class, StartTime, EndTime,Event_Configuration_ID, IsAggregated, UserTag, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID WHERE " + condition.ToString() + "Ev_PQEvents.Duration = 0;");
            using (var dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (var dataReader = dataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {
                        // Any exception while reading or matching one row is caught here, so that
                        // row is skipped and the loop goes on with the next.
                        try
                        {
                            var ID = DataAgent.GetDataReaderValue<long>(dataReader, "ID");
                            var sqliteDuration = DataAgent.GetDataReaderValue<long>(dataReader, "Duration");
                            var eventClass = DataAgent.GetDataReaderValue<uint>(dataReader, "Class");
                            var eventConfigurationID = DataAgent.GetDataReaderValue<int>(dataReader, "Event_Configuration_ID");
                            var userTag = DataAgent.GetDataReaderValue<byte>(dataReader, "UserTag");
                            var sqliteStartTime = DataAgent.GetDataReaderValue<long>(dataReader, "StartTime");
                            var sqliteEndTime = DataAgent.GetDataReaderValue<long>(dataReader, "EndTime");
                            var feeder1 = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_a");
                            var feeder2 = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_b");
                            var feeder3 = DataAgent.GetDataReaderValue<uint>(dataReader, "Feeder_c");
                            var network1 = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_a");
                            var network2 = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_b");
                            var network3 = DataAgent.GetDataReaderValue<uint>(dataReader, "Network_c");
                            var channel1 = DataAgent.GetDataReaderValue<int>(dataReader, "CH_a");
                            var channel2 = DataAgent.GetDataReaderValue<int>(dataReader, "CH_b");
                            var channel3 = DataAgent.GetDataReaderValue<int>(dataReader, "CH_c");
                            var channel4 = DataAgent.GetDataReaderValue<int>(dataReader, "CH_d");
                            var sqliteVoltagePhases = DataAgent.GetDataReaderValue<short>(dataReader, "VoltagePhases");
                            var sqliteCurrentPhases = DataAgent.GetDataReaderValue<short>(dataReader, "CurrentPhases");
                            var sqliteIsAggregated = DataAgent.GetDataReaderValue<bool>(dataReader, "IsAggregated");
                            bool isFound = false;

                            // The lookup key must follow the grouping chosen above: duration ticks
                            // in the small-container case, event class otherwise.
                            if (containesPartial)
                            {
                                if (classToEvents.TryGetValue(sqliteDuration, out list))
                                    isFound = RemoveEqualEventsFromCollection(list, eventClass, sqliteIsAggregated, eventConfigurationID, userTag, sqliteDuration, sqliteStartTime, sqliteEndTime, feeder1, feeder2, feeder3, network1, network2, network3, sqliteVoltagePhases, sqliteCurrentPhases, channel1, channel2, channel3, channel4, ref eventsContainer);
                            }
                            else
                            {
                                if (classToEventsFull.TryGetValue((EventClass)eventClass, out list))
                                    isFound = RemoveEqualEventsFromCollection(list, eventClass, sqliteIsAggregated, eventConfigurationID, userTag, sqliteDuration, sqliteStartTime, sqliteEndTime, feeder1, feeder2, feeder3, network1, network2, network3, sqliteVoltagePhases, sqliteCurrentPhases, channel1, channel2, channel3, channel4, ref eventsContainer);
                            }



                            // This runs only when no incoming event was removed for this row, the
                            // row has the start-event duration, and its start time is not the
                            // canceled marker.
                            if (!isFound && startEventDuration == sqliteDuration && canceledEventStartTimeTicks != sqliteStartTime)
                            {
                                AddStartEventMatchingFullEvent(eventsContainer, pqEventsToUpdateList, ID, eventClass, eventConfigurationID, userTag, sqliteStartTime, feeder1, feeder2, feeder3, network1, network2, network3, channel1, channel2, channel3, channel4, sqliteVoltagePhases, sqliteCurrentPhases, sqliteIsAggregated);
                            }
                        }
                        catch (Exception)
                        {
                        }



                    }
                }
            }
        }

        /// <summary>
        /// Finds the stored compliance with exactly this name, measure point and time span. The
        /// uint identifiers are widened to long for the parameters. Each row overwrites the output,
        /// so with several matches the last one read is returned. The result is true once any row
        /// held a non-null summary.
        /// </summary>
        public virtual bool TryGetComplianceInExactTimeRangeInMeasurePoint(string complianceName, long startTime, long endTime, uint source, uint network, uint feeder, out byte[] complianceSummaryXML)
        {
            bool isResultGathered = false;
            complianceSummaryXML = null;

            var selectQuery = new SelectQuery("SELECT XMLFullSummary FROM Compliance WHERE ComplianceName = @complianceName AND Source = @source AND Network = @network AND Feeder = @feeder AND StartTime = @startTime AND EndTime = @endTime;");
            selectQuery.AddParameter("complianceName", complianceName);
            selectQuery.AddParameter("source", (long)source);
            selectQuery.AddParameter("network", (long)network);
            selectQuery.AddParameter("feeder", (long)feeder);
            selectQuery.AddParameter("startTime", startTime);
            selectQuery.AddParameter("endTime", endTime);
            // The shared connection counter is raised for the length of this read and lowered
            // after the agent is disposed.
            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (var dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dataReader.Read())
                    {
                        complianceSummaryXML = DataAgent.GetDataReaderValue<byte[]>(dataReader, "XMLFullSummary");
                        if (complianceSummaryXML != null)
                            isResultGathered = true;
                    }
                }
            }
            _connectionCounter--;
            return isResultGathered;
        }

        /// <summary>
        /// Returns every compliance row sharing the latest EndTime, together with that time. On an
        /// empty table the list is empty and complianceEndTime stays long.MinValue.
        /// </summary>
        public virtual void GetLastCompliances(out List<ComplianceAndMeasurePoint> complianceAndMeasurePointList, out long complianceEndTime)
        {
            complianceEndTime = long.MinValue;
            complianceAndMeasurePointList = new List<ComplianceAndMeasurePoint>();
            // The columns are read by position below, so their order in this SELECT must match
            // indices 0 to 5.
            var query = new SelectQuery("SELECT ComplianceName, Source, Feeder, Network, EndTime, XMLResult FROM Compliance WHERE EndTime = (SELECT MAX(EndTime) FROM Compliance)");

            _connectionCounter++;
            using (var dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (var dataReader = dataAgent.ExecuteReader(query))
                {
                    while (dataReader.Read())
                    {
                        // Source, feeder and network are read as Int32 and cast to uint, which
                        // keeps their bit pattern.
                        string complianceName = dataReader.GetString(0);
                        uint source = (uint)dataReader.GetInt32(1);
                        uint feeder = (uint)dataReader.GetInt32(2);
                        uint network = (uint)dataReader.GetInt32(3);
                        long endTime = dataReader.GetInt64(4);
                        string xmlResult = dataReader.GetString(5);
                        complianceEndTime = endTime;
                        var complianceAndMeasurePoint = new ComplianceAndMeasurePoint(source, feeder, network, complianceName, xmlResult);
                        complianceAndMeasurePointList.Add(complianceAndMeasurePoint);
                    }
                }
            }
            _connectionCounter--;
        }

        /// <summary>
        /// Collects the chapter summaries, and unless only partial summaries are asked for the full
        /// summaries too, of every compliance of one type that overlaps the range. Both conditions
        /// are strict, so a span that only touches the range is left out. Example: stored [10,20]
        /// and range [20,30] give 10 &lt; 30 true and 20 &lt; 20 false, so it is excluded. In the
        /// full case the two lists are parallel; in the partial case fullSummaryXML stays empty.
        /// </summary>
        public virtual void GetComplianceSummaryInTimeRange(string complianceType, long startTimeTicks, long endTimeTicks, bool isOnlyPartialSummary, out List<string> partialSummaryXML, out List<string> fullSummaryXML)
        {
            partialSummaryXML = new List<string>();
            fullSummaryXML = new List<string>();
            string query;
            // The partial query reads one column, so reading index 1 below is guarded by the same
            // flag.
            if (isOnlyPartialSummary)
                query = "SELECT XMLOnlyChapterSummary FROM Compliance WHERE ComplianceName = @complianceType AND StartTime < @endTime AND @startTime < EndTime;";
            else
                query = "SELECT XMLOnlyChapterSummary,XMLFullSummary FROM Compliance WHERE ComplianceName = @complianceType AND StartTime < @endTime AND @startTime < EndTime;";


            var selectQuery = new SelectQuery(query);
            selectQuery.AddParameter("complianceType", complianceType);
            selectQuery.AddParameter("startTime", startTimeTicks);
            selectQuery.AddParameter("endTime", endTimeTicks);
            _connectionCounter++;

            using (var dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (var dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dataReader.Read())
                    {
                        var xml = dataReader.GetString(0);
                        partialSummaryXML.Add(xml);
                        if (!isOnlyPartialSummary)
                        {
                            var fullSummary = dataReader.GetString(1);
                            fullSummaryXML.Add(fullSummary);
                        }

                    }
                }
            }


            _connectionCounter--;
        }

        /// <summary>
        /// Unlike the range method above, a compliance is chosen by its EndTime lying in (start,
        /// end], and only at the given measure point. The results are ordered by StartTime.
        /// Example: for range [100,200] EndTime 200 is included, while EndTime 100 and EndTime 250
        /// are not, even if that span overlaps the range.
        /// </summary>
        public virtual void GetComplianceSummaryAtMsrPointInTimeRange(string complianceType, long startTimeTicks, long endTimeTicks, uint sourceID, uint networkID, uint feederID, bool isOnlyPartialSummary, out List<string> partialSummaryXML, out List<string> fullSummaryXML)
        {
            partialSummaryXML = new List<string>();
            fullSummaryXML = new List<string>();


            string query;
            // Only the selected columns change between the two queries; the filter and ordering
            // are the same.
            if (isOnlyPartialSummary)
                query = "SELECT XMLOnlyChapterSummary FROM Compliance WHERE ComplianceName = @complianceType AND EndTime <= @endTime AND @startTime < EndTime AND Source = @sourceID AND Network = @networkID AND Feeder = @feederID ORDER BY StartTime;";
            else
                query = "SELECT XMLOnlyChapterSummary,XMLFullSummary FROM Compliance WHERE ComplianceName = @complianceType AND EndTime <= @endTime AND @startTime < EndTime AND Source = @sourceID AND Network = @networkID AND Feeder = @feederID ORDER BY StartTime;";

            var selectQuery = new SelectQuery(query);

            selectQuery.AddParameter("complianceType", complianceType);
            selectQuery.AddParameter("startTime", startTimeTicks);
            selectQuery.AddParameter("endTime", endTimeTicks);
            selectQuery.AddParameter("sourceID", (long)sourceID);
            selectQuery.AddParameter("networkID", (long)networkID);
            selectQuery.AddParameter("feederID", (long)feederID);
            _connectionCounter++;


            using (var dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (var dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dataReader.Read())
                    {
                        var partialSummary = dataReader.GetString(0);
                        partialSummaryXML.Add(partialSummary);

                        if (!isOnlyPartialSummary)
                        {
                            var fullSummary = dataReader.GetString(1);
                            fullSummaryXML.Add(fullSummary);
                        }

                    }
                }
            }


            _connectionCounter--;
        }

        /// <summary>
        /// Groups the chapter summaries of every compliance type that overlaps the range, using the
        /// same strict overlap test as GetComplianceSummaryInTimeRange. Each list keeps reader
        /// order, and types with no overlapping row are absent rather than mapped to an empty list.
        /// </summary>
        public virtual Dictionary<string, List<string>> GetAllCompliancePartialSummaryInTimeRange(long startTimeTicks, long endTimeTicks)
        {
            var complianceTypeToXML = new Dictionary<string, List<string>>();
            var selectQuery = new SelectQuery("SELECT ComplianceName,XMLOnlyChapterSummary FROM Compliance WHERE StartTime < @endTime AND @startTime < EndTime");
            selectQuery.AddParameter("startTime", startTimeTicks);
            selectQuery.AddParameter("endTime", endTimeTicks);

            _connectionCounter++;

            using (var dataAgent = GetDataAgent())
            {
                dataAgent.OpenConnection();
                using (var dataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (dataReader.Read())
                    {
                        var complianceName = dataReader.GetString(0);
                        var xml = dataReader.GetString(1);
                        List<string> xmlList;
                        // The list for a compliance name is created on first sight and reused for
                        // its later rows.
                        if (!complianceTypeToXML.TryGetValue(complianceName, out xmlList))
                        {
                            xmlList = new List<string>();
                            complianceTypeToXML.Add(complianceName, xmlList);
                        }
                        xmlList.Add(xml);
                    }
                }
            }


            _connectionCounter--;
            return complianceTypeToXML;
        }

        /// <summary>
        /// The three locks are disposed before base.Dispose, so they must not be used after this
        /// call.
        /// </summary>
        public override void Dispose()
        {
            _mappingHistoricalLock.Dispose();
            _mappingBinariesLock.Dispose();
            _configurationCacheLock.Dispose();
            base.Dispose();
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Npgsql;
using NpgsqlTypes;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using static FENROBEX.Server.DataBase.DAL.PQSDAL;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Managers.EventsDetection;
using static FENROBEX.Server.Managers.EventsDetection.FENROBEXEventDetectionManager;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationGroups;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using System.Data.SqlClient;
using TelroLor;
using System.Security.AccessControl;
using System.Security.Principal;
using FENROBEX.PQZBinary;
using System.Xml.Serialization;
using FENROBEX.Common;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// Name: FENROBEXPostgreSQLComponentDAL
    /// Purpose: Serves as a Data Access Layer(DAL) for DataBaseComponent.Responsible for executing all executable actions on for the postgreSQL database
    /// </summary>
    /// This class is still an adnvanced version of the FENROBEXLocalComponentDAL class
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        #region Events

        #region Query Methods
        #region Main Methods
        
        /// <summary>
        /// Checks if the received event already exists in the database
        /// </summary>
        /// <param name="eventBase">the event to check if it already exists in the database</param>
        /// <param name="postgreSQLDataAgent">The postgrSql data agent</param>
        /// <param name="ID">the ID of the existing matching event in the database</param>
        /// <returns>if the event already exists</returns>
        private bool IsEventAlreadyExist(EventBase eventBase, PostgreSQLDataAgent postgreSQLDataAgent, out long ID)
        {
            // ID is overwritten with every row read, so when no match is found it holds the last
            // row's ID (or 0 if there were no rows); callers must trust the return value, not ID.
            ID = 0;
              
            //hold the returned boolean value to mark if found an existing event in the database
            bool returnValue = false;

            long eventBaseDuration = 0;
            PQEvent pqEvent = null;
            //prepare the attributes and parameters for finding the event in the database
            if (eventBase is PQEvent)
            {
                pqEvent = eventBase as PQEvent;

                //get the duration of the event in ticks
                eventBaseDuration = pqEvent.Duration.TicksTelroLor;
            }
            else
            {
                // Only PQEvent instances can be matched here; any other EventBase is reported as
                // not existing.
                return false;
            }

            


            // Rows are pre-filtered by exact duration in ticks, so only stored events of identical
            // length are compared field by field below.
            ScriptQuery query = new ScriptQuery("SELECT Ev_Events.ID, Duration, Class, StartTime, EndTime, UserTag, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c " +
                                                "FROM Ev_PQEvents " +
                                                "INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID " +
                                                "WHERE Ev_PQEvents.Duration = " + eventBaseDuration.ToString());

            using (DbDataReader reader = postgreSQLDataAgent.ExecuteReader(query))
            {
                long chA;
                long chB;
                long chC;
                long chD;

                long feederA;
                long feedeB;
                long feedeC;

                long networkA;
                long networkB;
                long networkC;


                uint eventBaseEventClass;
                byte eventBaseUserTag;

                long eventStartTime;
                long eventEndTime;

                while (reader.Read())
                {
                    //get the attributes and parameters of every PQ event in the database
                    ID = DataAgent.GetDataReaderValue<long>(reader, "ID");
                    // The duration is already fixed by the WHERE clause, so the value read here is
                    // not needed for the comparison.
                    DataAgent.GetDataReaderValue<long>(reader, "Duration");
                    eventBaseEventClass = DataAgent.GetDataReaderValue<uint>(reader, "Class");
                    eventBaseUserTag = DataAgent.GetDataReaderValue<byte>(reader, "UserTag");

                    eventStartTime = DataAgent.GetDataReaderValue<long>(reader, "StartTime");
                    eventEndTime = DataAgent.GetDataReaderValue<long>(reader, "EndTime");

                    feederA = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_a");
                    feedeB = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_b");
                    feedeC = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_c");

                    networkA = DataAgent.GetDataReaderValue<uint>(reader, "Network_a");
                    networkB = DataAgent.GetDataReaderValue<uint>(reader, "Network_b");
                    networkC = DataAgent.GetDataReaderValue<uint>(reader, "Network_c");


                    chA = DataAgent.GetDataReaderValue<int>(reader, "CH_a");
                    chB = DataAgent.GetDataReaderValue<int>(reader, "CH_b");
                    chC = DataAgent.GetDataReaderValue<int>(reader, "CH_c");
                    chD = DataAgent.GetDataReaderValue<int>(reader, "CH_d");

                    //check if the event already exists
                    PQEvent eventBaseInstance = pqEvent;
                    // A zero feeder, network or channel column marks an unused slot and matches
                    // anything. A non-zero one must be present in the event's own collection. For
                    // example, CH_a = 2 with CH_b..CH_d = 0 matches any event whose Channels
                    // contains 2.
                    if (eventBaseInstance.StartTime.TicksTelroLor == eventStartTime &&
                        eventBaseInstance.EndTime.TicksTelroLor == eventEndTime &&
                        (int)eventBaseInstance.Class == eventBaseEventClass &&
                        eventBaseInstance.UserTag == eventBaseUserTag &&

                        (feederA == 0 || eventBaseInstance.Feeders.Contains((uint)feederA)) &&
                        (feedeB == 0 || eventBaseInstance.Feeders.Contains((uint)feedeB)) &&
                        (feedeC == 0 || eventBaseInstance.Feeders.Contains((uint)feedeC)) &&

                        (networkA == 0 || eventBaseInstance.Networks.Contains((uint)networkA)) &&
                        (networkB == 0 || eventBaseInstance.Networks.Contains((uint)networkB)) &&
                        (networkC == 0 || eventBaseInstance.Networks.Contains((uint)networkC)) &&

                        (chA == 0 || eventBaseInstance.Channels.Contains((int)chA)) &&
                        (chB == 0 || eventBaseInstance.Channels.Contains((int)chB)) &&
                        (chC == 0 || eventBaseInstance.Channels.Contains((int)chC)) &&
                        (chD == 0 || eventBaseInstance.Channels.Contains((int)chD))
                        )
                    {
                        //found an existing event matching the received PQ event in the database
                        returnValue = true;
                        // The first matching row is enough; ID then holds that row's ID.
                        break;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Removes already existning events from the received EventsContainer
        /// </summary>
        /// <param name="eventsContainer">The EventsContainer containng the PQEvents, from which the already exists PQEvents should be removed</param>
        private void RemoveAlreadyExistingEventsFromContainer(ref EventsContainer eventsContainer, out List<PQEvent> pqEventsToUpdateList)
        {
            // Collects one "... OR " term per distinct duration or class; the query below closes
            // the chain.
            StringBuilder queryInnerParams = new StringBuilder();
            pqEventsToUpdateList = new List<PQEvent>();
            // Duration and start time that identify a stored start event. They are used further
            // down to pair stored start events with full events in the batch.
            long intervaltoFetch = FENROBEXEventDetectionManager.Instance.StartEventDuration().TicksTelroLor;
            long canceledEventStartTime = FENROBEXEventDetectionManager.Instance.CanceledEventStartTime().TicksTelroLor;

            Dictionary<long, List<PQEvent>> durationToPQEventsList = new Dictionary<long, List<PQEvent>>();
            Dictionary<EventClass, List<PQEvent>> classToPQEventsList = new Dictionary<EventClass, List<PQEvent>>();
            List<PQEvent> currentList = null;
            bool isDurationDictionary = false;



            // Smaller batches are grouped by exact duration, larger ones by event class. Both the
            // WHERE terms and the in-memory lookup follow the same choice, so isDurationDictionary
            // must agree with the dictionary that was filled.
            if (eventsContainer.Count < TIME_TO_WAIT_FOR_DELETE_ATTEMPT_IN_MS)
            {
                isDurationDictionary = true;

                foreach (EventBase eventBase in eventsContainer)
                {
                    if (eventBase is PQEvent)
                    {
                        PQEvent pqEvent = eventBase as PQEvent;

                        //get the duration of the event in ticks
                        long eventBaseDuration = pqEvent.Duration.TicksTelroLor;

                        // Each distinct duration adds a single WHERE term, however many events
                        // share it.
                        if (durationToPQEventsList.TryGetValue(eventBaseDuration, out currentList) == false)
                        {
                            //create an empty list and push it to the dictionary
                            currentList = new List<PQEvent>();
                            durationToPQEventsList.Add(eventBaseDuration, currentList);
 
                            queryInnerParams.Append("Ev_PQEvents.Duration = " + eventBaseDuration.ToString() + " OR ");
                        }

                        currentList.Add(pqEvent);
                    }
                }
            }
            else
            {
                isDurationDictionary = false;

                foreach (EventBase eventBase in eventsContainer)
                {
                    if (eventBase is PQEvent)
                    {
                        PQEvent pqEvent = eventBase as PQEvent;

                        EventClass pqEventClass = pqEvent.Class;

                        if (classToPQEventsList.TryGetValue(pqEventClass, out currentList) == false)
                        {
                            //create an empty list and push it to the dictionary
                            currentList = new List<PQEvent>();
                            classToPQEventsList.Add(pqEventClass, currentList);

                            // The class is written by its numeric value, matching the stored column.
                            queryInnerParams.Append("Ev_Events.Class = " + ((int)pqEventClass).ToString() + " OR ");
                        }

                        currentList.Add(pqEvent);
                    }
                }
            }

            // No PQEvent in the batch means no WHERE terms, so no database round trip is made.
            if(queryInnerParams.Length == 0)
            {
                //no pq events at all at the received events data
                return;
            }

            // The trailing "Ev_PQEvents.Duration = 0" closes the OR chain built above. It also
            // means stored zero-duration events are always fetched and compared.
            ScriptQuery query = new ScriptQuery("SELECT Ev_PQEvents.ID, Duration, Class, StartTime, EndTime,Event_Configuration_ID, IsAggregated, UserTag, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c, VoltagePhases, CurrentPhases " +
                                                "FROM Ev_PQEvents " +
                                                "INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID " +
                                                "WHERE " + queryInnerParams.ToString() + "Ev_PQEvents.Duration = 0;");

            using (PostgreSQLDataAgent postgreSQLDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                postgreSQLDataAgent.OpenConnection();

                using (DbDataReader reader = postgreSQLDataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        // A row that fails to read or compare is skipped on its own, and the
                        // remaining rows are still processed.
                        try
                        {
                            //get the attributes and parameters of every PQ event in the database
                            long eventID = DataAgent.GetDataReaderValue<long>(reader, "ID");
                            long eventBaseDuration = DataAgent.GetDataReaderValue<long>(reader, "Duration");
                            uint eventBaseEventClass = DataAgent.GetDataReaderValue<uint>(reader, "Class");
                            int eventConfigurationID = DataAgent.GetDataReaderValue<int>(reader, "Event_Configuration_ID");

                            byte eventBaseUserTag = DataAgent.GetDataReaderValue<byte>(reader, "UserTag");

                            long eventStartTime = DataAgent.GetDataReaderValue<long>(reader, "StartTime");
                            long eventEndTime = DataAgent.GetDataReaderValue<long>(reader, "EndTime");

                            uint feederA = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_a");
                            uint feedeB = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_b");
                            uint feedeC = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_c");

                            uint networkA = DataAgent.GetDataReaderValue<uint>(reader, "Network_a");
                            uint networkB = DataAgent.GetDataReaderValue<uint>(reader, "Network_b");
                            uint networkC = DataAgent.GetDataReaderValue<uint>(reader, "Network_c");

                            int chA = DataAgent.GetDataReaderValue<int>(reader, "CH_a");
                            int chB = DataAgent.GetDataReaderValue<int>(reader, "CH_b");
                            int chC = DataAgent.GetDataReaderValue<int>(reader, "CH_c");
                            int chD = DataAgent.GetDataReaderValue<int>(reader, "CH_d");

                            short phaseV = DataAgent.GetDataReaderValue<short>(reader, "VoltagePhases");
                            short phaseC = DataAgent.GetDataReaderValue<short>(reader, "CurrentPhases");

                            bool isAggregated = DataAgent.GetDataReaderValue<bool>(reader, "IsAggregated");
                            //could be only one match
                            bool isFoundPair = false;

                            // Only the batch events in the same bucket as this stored row (same
                            // duration or same class) are compared against it.
                            if (isDurationDictionary)
                            {
                                if (durationToPQEventsList.TryGetValue(eventBaseDuration, out currentList))
                                {
                                    isFoundPair = RemoveEqualEventsFromCollection(currentList, eventBaseEventClass, isAggregated, eventConfigurationID, eventBaseUserTag, eventBaseDuration, eventStartTime, eventEndTime, feederA, feedeB, feedeC, networkA, networkB, networkC, phaseV, phaseC, chA, chB, chC, chD, ref eventsContainer);
                                }
                            }
                            else
                            {

                                // The stored class number is cast back to EventClass so it can be
                                // looked up in the class-keyed dictionary.
                                if (classToPQEventsList.TryGetValue((EventClass)eventBaseEventClass, out currentList))
                                {
                                    isFoundPair = RemoveEqualEventsFromCollection(currentList, eventBaseEventClass, isAggregated, eventConfigurationID, eventBaseUserTag, eventBaseDuration, eventStartTime, eventEndTime, feederA, feedeB, feedeC, networkA, networkB, networkC, phaseV, phaseC, chA, chB, chC, chD, ref eventsContainer);
                                }

                            }
                            // When nothing in the batch equals this stored row, the row may still
                            // be a stored start event waiting for its full event.
                            if (isFoundPair == false)
                            {
                                // The row is treated as a start event only when its duration
                                // equals the start-event duration and its start time is not the
                                // canceled-event marker. Matching batch events are then collected
                                // into pqEventsToUpdateList.
                                if (intervaltoFetch == eventBaseDuration && canceledEventStartTime != eventStartTime)
                                {
                                    AddStartEventMatchingFullEvent(eventsContainer, pqEventsToUpdateList, eventID, eventBaseEventClass, eventConfigurationID, eventBaseUserTag, eventStartTime, feederA, feedeB, feedeC, networkA, networkB, networkC, chA, chB, chC, chD, phaseV, phaseC, isAggregated);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the inner query for getting values of feeders or networks
        /// The query also return the STD of all requested postfixes.
        /// Example : for postfixes (A, B) the query
        /// will contain Parameter LIKE 'STD%A' ESCAPE '\' OR Parameter LIKE 'STD%B' ESCAPE '\' OR ....
        /// </summary>
        /// <param name="postfixList">List of all requested postfixes</param>
        /// <param name="prefix">List of all requested prefixes</param>
        /// <returns>the inner query</returns>
        private string PrepareSourceNetworkFeederInnerQuery(List<string> postfixList, List<string> prefix, bool isIncludeMulti)
        {
            StringBuilder sb = new StringBuilder();

            if (isIncludeMulti)
            {
                //add the std of all requested postfixes
                foreach (string postfix in postfixList)
                {
                    //build the escaped LIKE _ character needed for postgre naming since the wildcard for underline in postre is '\_' (single character underline is a single wildcard in like statement)
                    string postfixStr = postfix.Replace("'", "''").Replace("_", @"\_");


                    // Each postfix matches both the STD and the MULTI_STD forms of the parameter
                    // name.
                    sb.Append("Parameter LIKE 'STD%" + postfixStr + "' ESCAPE '\\' OR Parameter LIKE 'MULTI_STD%" + postfixStr + "' ESCAPE '\\' OR "); ;
                }
            }
            else
            {
                //add the std of all requested postfixes
                foreach (string postfix in postfixList)
                {
                    //build the escaped LIKE _ character needed for postgre naming since the wildcard for underline in postre is '\_' (single character underline is a single wildcard in like statement)
                    string postfixStr = postfix.Replace("'", "''").Replace("_", @"\_");


                    sb.Append("Parameter LIKE 'STD%" + postfixStr + "' ESCAPE '\\' OR "); ;
                }
            }

            //when the inner query is for custom parameters, there is no need to get STD of some values,
            //since all of the data fetched for the pqz channels already sums parameters in a certain way,
            //example: for a 3 phase feeder the fetched value is the summation of all 3 phases
            //there is only one way to get the natural TRIV of the specific network\feeder, and this way is to get
            //only the specific value (only one prefix each time)
            //process tha prefix too
            if (prefix != null)
            {
                //create the custom parameter values if needed (only for custom intervals)
                foreach (string prefixValue in prefix)
                {
                    // Prefix terms use no ESCAPE clause, so any "_" in a prefix still acts as a
                    // wildcard. A null prefix value becomes an empty prefix, which matches every
                    // parameter.
                    sb.Append("Parameter LIKE '" + (prefixValue ?? string.Empty).Replace("'", "''") + "%' OR ");
                }
            }
            //return the query without the last and part - The last ' OR '
            string returnValue = sb.ToString();
            // This drops the final "OR " and leaves a trailing space. If there are no postfixes
            // and no prefixes, the string is empty and Remove throws ArgumentOutOfRangeException.
            return returnValue.Remove(returnValue.Count() - 3);
        }
        /// <summary>
        /// Prepares the inner query for channels timewise parameters
        /// The query will return the STD of any phase of the received channel
        /// Example: get STD_A_CH_1 STD_B_CH_1 STD_NEUTRAL_CH_1 for lN and std_CH_1 for FN
        /// There is no need for a channel prefix since there is only one way to get channel timewise values per channel
        /// (STD)
        /// </summary>
        /// <returns>inner query</returns>
        private string PrepareChannelInnerQuery()
        {
            // The escaped underscores make "_CH_" literal, and "#" is matched as a literal
            // character, not as a wildcard.
            return "Parameter LIKE 'STD%\\_CH\\_#' ESCAPE '\\' OR Parameter LIKE 'MULTI_STD%\\_CH\\_#' ESCAPE '\\'";
        }
        /// <summary>
        /// Prepares the inner query for all custom parameters
        /// The custom parameters are the parameters that as not existed in the predefined R/C in any type (Network, feeder, PQZIP channel, Event) and are not WaveForm parameters
        /// </summary>
        /// <param name="isInstant">Flag to mark if get only Instant parameters</param>
        /// <returns>inner query</returns>
        private string PrepareCustomInnerQuery(bool isInstant)
        {
            string query = null;

            //prepare the inner query
            if (isInstant)
            {
                // Predefined parameters start with STD or MULTI_STD, so excluding both leaves only
                // custom parameters. SupportInstant > 0 narrows the result to instant-capable
                // ones.
                query = "SELECT Parameter, Quantity, FENROBEXType, Details, SupportInstant, Interval, FetchingPeriod FROM " +
                    //get all non STD parameters (the STD parameters are the predefined parameters)
                    " MeasurementParameters " +
                    " WHERE Parameter NOT LIKE 'STD%' AND Parameter NOT LIKE 'MULTI\\_STD%' ESCAPE '\\' AND SupportInstant > 0";
            }
            else
            {
                query = "SELECT Parameter, Quantity, FENROBEXType, Details, SupportInstant, Interval, FetchingPeriod FROM " +
                    //get all non STD parameters (the STD parameters are the predefined parameters)
                    " MeasurementParameters " +
                    " WHERE Parameter NOT LIKE 'STD%' AND Parameter NOT LIKE 'MULTI\\_STD%' ESCAPE '\\'";
            }

            return query;
        }

        private string PrepareCustomInnerQuery(short fetchMethod)
        {
            // Same custom-parameter filter as above, limited to one fetch method by its numeric
            // flag.
            string query = "SELECT Parameter, Quantity, FENROBEXType, Details, SupportInstant, Interval, FetchingPeriod " +
                    " FROM MeasurementParameters WHERE Parameter NOT LIKE 'STD%' AND Parameter NOT LIKE 'MULTI\\_STD%' " +
                    "ESCAPE '\\' AND FetchDataMethodFlag = " + fetchMethod.ToString();

            return query;
        }

        /// <summary>
        /// Creates list of update queries from the received ParameterKeywordsAndFetchingMethod list of keywords for one fetching method
        /// </summary>
        /// <param name="paramAndFetchMethod">the list of lists of keywords for which the update query will use to update the parameters that contains these keywords</param>
        /// <returns> The list of UPDATE query that can be exectuted by PQSDB server</returns>
        private List<string> CreateUpdateQueriesFromParameterAndFetchingMethod(ParameterKeywordsAndFetchingMethod paramAndFetchMethod)
        {
            List<string> returnValue = new List<string>();

            // A null or empty keyword list yields no queries rather than an UPDATE without a
            // keyword filter.
            if (paramAndFetchMethod.KeyWords == null || paramAndFetchMethod.KeyWords.Count == 0)
            {
                return returnValue;
            }

            for (int i = 0; i < paramAndFetchMethod.KeyWords.Count; i++)
            {
                // Empty keyword groups are skipped, because CreateUpdateQueryFromParameterKeywords
                // reads keywords[0] and needs at least one keyword.
                if(paramAndFetchMethod.KeyWords[i].Count > 0)
                {
                    string updateQuery = CreateUpdateQueryFromParameterKeywords(paramAndFetchMethod.FetchingMethod, paramAndFetchMethod.KeyWords[i]);
                    returnValue.Add(updateQuery);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Creates Update query string from the received keywords
        /// Example: given the keywords Trig and POW, the return value will be: UPDATE MeasurementParameters SET FetchDataMethodFlag = [method] WHERE Parameter LIKE '%\_Trig\_%' ESCAPE '\' AND Parameter LIKE '%\_POW\_%' ESCAPE '\'
        /// </summary>
        /// <param name="keywords">the list of keywords for which the update query will use to update the parameters that contains these keywords</param>
        /// <returns> The UPDATE query that can be exectuted by PQSDB server</returns>
        private string CreateUpdateQueryFromParameterKeywords(FetchingMethodEnum fetchingMethod, List<string> keywords)
        {
            StringBuilder whereQuery = new StringBuilder();
            // Each keyword must appear wrapped in underscores, and every keyword is ANDed in. A
            // null keyword becomes '%\_\_%', which matches any name containing two adjacent
            // underscores.
            whereQuery.Append("UPDATE MeasurementParameters SET FetchDataMethodFlag = " + ((short)fetchingMethod).ToString() +
                " WHERE Parameter LIKE '%\\_" + (keywords[0] ?? string.Empty).Replace("'", "''") + "\\_%' ESCAPE '\\'");

            if (keywords.Count > 1)
            {
                for (int i = 1; i < keywords.Count; i++)
                {
                    whereQuery.Append(" AND Parameter LIKE '%\\_" + (keywords[i] ?? string.Empty).Replace("'", "''") + "\\_%' ESCAPE '\\'");
                }
            }

            
            return whereQuery.ToString();
        }

        /// <summary>
        /// Gets the PostgreSQL DB type from the IDataBase DBDataType
        /// </summary>
        /// <param name="dataType">the IDataBase DBDataType</param>
        /// <returns>the PostgreSQL DB type</returns>
        private NpgsqlDbType GetPostgreSQLType(DBDataType dataType)
        {
            // Maps the abstract column type to the Npgsql parameter type. An unlisted type throws
            // NotSupportedException, so any new DBDataType needs a case here.
            switch (dataType)
            {
                //Bigint   -
                case DBDataType.Integer:

                    return NpgsqlDbType.Integer;

                case DBDataType.Long:

                    return NpgsqlDbType.Bigint;
      
                //Varchar
                case DBDataType.String:

                    return NpgsqlDbType.Varchar;

                //Double     -
                //Real       -
                case DBDataType.Real:

                    return NpgsqlDbType.Real;

                //Real
                case DBDataType.Float:

                    return NpgsqlDbType.Real;

                //Real
                case DBDataType.Double:

                    // Float and Double are sent with the same 4-byte Real type as Real.
                    return NpgsqlDbType.Real;

                //Timestamp
                case DBDataType.DateTime:

                    return NpgsqlDbType.Timestamp;

                //Boolean
                case DBDataType.Boolean:

                    return NpgsqlDbType.Boolean;

                //BYTE
                case DBDataType.ByteArray:

                    return NpgsqlDbType.Bytea;

                case DBDataType.Decimal:

                    return NpgsqlDbType.Numeric;

                case DBDataType.Byte:

                    // PostgreSQL has no one-byte integer type, so Byte is sent as Smallint.
                    return NpgsqlDbType.Smallint;

                default:

                    throw new NotSupportedException("The type " + dataType + " is not suported.");
            }

        }
        /// <summary>
        /// Gets Dictionary of table names as key to values as a list of ColumnValue
        /// </summary>
        /// <param name="tableNameAndColumnNameList">list of TableNameAndColumnName</param>
        /// <param name="values">the <text>byte[]</text></param>
        private Dictionary<string, List<ColumnAndValue>> GetTableNameToColumnAndValueDictionary(List<TableNameAndColumnName> tableNameAndColumnNameList, List<byte[]> values)
        {
            //Build a dictionary from the signature tables names to the value list
            HashSet<string> tableNamesHashSet = new HashSet<string>();

            // values is read by the same index as tableNameAndColumnNameList, so it must have at
            // least as many entries.
            for (int i = 0; i < tableNameAndColumnNameList.Count; i++)
            {
                tableNamesHashSet.Add(tableNameAndColumnNameList[i].TableName);
            }

            Dictionary<string, List<ColumnAndValue>> tableNameToColumnAndValues = new Dictionary<string, List<ColumnAndValue>>();

            foreach (string signatureTableName in tableNamesHashSet)
            {
                List<ColumnAndValue> columnAndValueList = new List<ColumnAndValue>();
                tableNameToColumnAndValues.Add(signatureTableName, columnAndValueList);

            }
            //Insert all the values to the matching list
            for (int i = 0; i < tableNameAndColumnNameList.Count; i++)
            {
                string tableName = tableNameAndColumnNameList[i].TableName;

                // The original position i is kept with each value, so callers can restore the
                // input order after grouping by table.
                ColumnAndValue columnAndValue = new ColumnAndValue(tableNameAndColumnNameList[i].ColumnName, values[i], i);

                tableNameToColumnAndValues[tableName].Add(columnAndValue);
            }

            return tableNameToColumnAndValues;
        }

        private Dictionary<string, List<ColumnAndValues>> GetTableNameToColumnAndValueDictionary(List<TableNameAndColumnName> tableNameAndColumnNameList, List<List<byte[]>> valueMatrix)
        {
            //Build a dictionary from the signature tables names to the value list
            HashSet<string> tableNamesHashSet = new HashSet<string>();

            for (int i = 0; i < tableNameAndColumnNameList.Count; i++)
            {
                tableNamesHashSet.Add(tableNameAndColumnNameList[i].TableName);
            }

            Dictionary<string, List<ColumnAndValues>> tableNameToColumnAndValues = new Dictionary<string, List<ColumnAndValues>>();

            foreach (string signatureTableName in tableNamesHashSet)
            {
                List<ColumnAndValues> columnAndValueList = new List<ColumnAndValues>();
                tableNameToColumnAndValues.Add(signatureTableName, columnAndValueList);

            }
            //Insert all the values to the matching list
            for (int i = 0; i < tableNameAndColumnNameList.Count; i++)
            {
                string tableName = tableNameAndColumnNameList[i].TableName;

                // valueMatrix[i] holds all the values of column i, so the matrix must have one row
                // per column entry.
                ColumnAndValues columnAndValue = new ColumnAndValues(tableNameAndColumnNameList[i].ColumnName, valueMatrix[i]);

                tableNameToColumnAndValues[tableName].Add(columnAndValue);
            }

            return tableNameToColumnAndValues;
        }

        /// <summary>
        /// Gets table name to column name dictionary from the multiple DB components.
        /// </summary>
        private Dictionary<string, List<string>> GetTableNameToColumnDictionary(List<TableNameAndColumnName> tableNameAndColumnNameList)
        {

            Dictionary<string, List<string>> tableNameToColumnDictionary = new Dictionary<string, List<string>>();

            // Columns keep their input order within each table, and a duplicate pair is added
            // twice.
            foreach (TableNameAndColumnName tableNameIndex in tableNameAndColumnNameList)
            {
                List<string> valuesList = null;

                if (tableNameToColumnDictionary.TryGetValue(tableNameIndex.TableName, out valuesList))
                {
                    string value = tableNameIndex.ColumnName;
                    valuesList.Add(value);
                }
                else
                {
                    string value = tableNameIndex.ColumnName;
                    string key = tableNameIndex.TableName;

                    valuesList = new List<string>();
                    valuesList.Add(value);
                    tableNameToColumnDictionary.Add(key, valuesList);
                }
            }

            return tableNameToColumnDictionary;
        }

        /// <summary>
        /// Returns list containing all of the valid configuration (with highest version) + ID with highest value
        /// Note: assuming the general list received contains one configuration with one ID
        /// </summary>
        /// <returns>list containing all of the valid configuration (with highest version) + ID with highest value
        /// </returns>
        private List<ConfigurationAndID> ReturnListWithValidConfiguration(List<ConfigurationAndID> configurationAndIDList, out int highestIDValue)
        {
            // Reading index 0 throws on an empty list. Callers must pass at least one entry.
            ConfigurationAndID currentLatestConfig = configurationAndIDList[0];
            List<ConfigurationAndID> filteredList = new List<ConfigurationAndID>();
            filteredList.Add(currentLatestConfig);
            int currentHighestID = currentLatestConfig.ID;

            // Only entries whose ID is higher than every earlier one are kept. For example, IDs 3,
            // 1, 5, 4, 7 keep 3, 5, 7 and return highestIDValue 7.
            for (int i = 1; i < configurationAndIDList.Count; i++)
            {
                ConfigurationAndID configToCheck = configurationAndIDList[i];
                if (currentHighestID < configToCheck.ID)
                {
                    filteredList.Add(configToCheck);
                    currentHighestID = configToCheck.ID;
                }
            }

            highestIDValue = currentHighestID;
            return filteredList;
        }

        /// <summary>
        /// Returns list containing all of the valid configuration (with highest version) 
        /// Note: assuming the general list received contains one configuration with one ID
        /// </summary>
        /// <returns>list containing all of the valid configuration (with highest version) 
        /// </returns>
        private List<ConfigurationValueAndTimes<BaseValue>> ReturnListWithValidConfiguration(List<ConfigurationAndID> configurationAndIDList)
        {
            // Same filtering rule as the overload above, returning the configuration values
            // instead of the pairs. It also throws on an empty list.
            ConfigurationAndID currentLatestConfig = configurationAndIDList[0];
            List<ConfigurationValueAndTimes<BaseValue>> filteredList = new List<ConfigurationValueAndTimes<BaseValue>>();

            ConfigurationValueAndTimes<BaseValue> configAndTime = currentLatestConfig.ConfigAndTime;
            filteredList.Add(configAndTime);
            int currentHighestID = currentLatestConfig.ID;

            for (int i = 1; i < configurationAndIDList.Count; i++)
            {
                ConfigurationAndID configToCheck = configurationAndIDList[i];
                if (currentHighestID < configToCheck.ID)
                {
                    configAndTime = configToCheck.ConfigAndTime;
                    filteredList.Add(configAndTime);
                    currentHighestID = configToCheck.ID;
                }
            }

            return filteredList;
        }


        /// <summary>
        /// Checks if any historical calculations are existing at the given time range for the received calc group.
        /// </summary>
        public override bool IsRecordsExistsInGroupAtTimeRange(long startTimeInTicks, long endTimeInTicks, int calcGroup)
        {

            StringBuilder queryBuilder = new StringBuilder();
            // Two ranges overlap when each starts before the other ends. Strict comparisons mean
            // ranges that only touch at an edge do not count.
            queryBuilder.Append("SELECT COUNT(*) FROM ")
                 .Append(HISTORICAL_CALC)
                 .Append(" WHERE RecalcGroup = ").Append(calcGroup)
                 .Append(" AND startTime < ").Append(endTimeInTicks)
                 .Append(" AND EndTime > ").Append(startTimeInTicks);

            var query = new ScriptQuery(queryBuilder.ToString());
            using (PostgreSQLDataAgent fenrobexDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                fenrobexDataAgent.OpenConnection();

                using (DbDataReader reader = fenrobexDataAgent.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        int count = reader.GetInt32(0);
                        if (0 < count)
                        {
                            //found required data
                            return true;
                        }
                    }
                }
            }

            //no records found
            return false;

        }

        /// <summary>
        /// Returns the calculated duration in ticks inside [startTimeInTicks, endTimeInTicks] for
        /// the given resolutions, or 0 when no row overlaps.
        /// </summary>
        public override double GetTotalCalcDurationAtTimeRange(long startTimeInTicks, long endTimeInTicks, int calcGroup, params int[] res)
        {
            double returnValue = 0;

            //prepare the resolutions query string
            string resString = string.Join(",", res);

            StringBuilder queryBuilder = new StringBuilder();
            queryBuilder.Append(@"SELECT MIN(StartTime), MAX(EndTime), SUM(EndTime-StartTime) FROM ")
                 .Append(HISTORICAL_CALC)
                 .Append(" WHERE RecalcGroup = ").Append(calcGroup)
                 .Append(" AND Resolution IN (").Append(resString).Append(")")
                 .Append(" AND StartTime < ").Append(endTimeInTicks)
                 .Append(" AND EndTime > ").Append(startTimeInTicks);

            var query = new ScriptQuery(queryBuilder.ToString());
            using (PostgreSQLDataAgent fenrobexDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                fenrobexDataAgent.OpenConnection();

                using (DbDataReader reader = fenrobexDataAgent.ExecuteReader(query))
                {
                    // MIN returns NULL when no row matches, which is checked before reading the
                    // columns.
                    if (reader.Read() && false == reader.IsDBNull(0))
                    {
                        long minStartTimeInTicks = reader.GetInt64(0);
                        long maxEndTimeInTicks = reader.GetInt64(1);

                        //get the initial calculcation duration
                        returnValue = reader.GetDouble(2);


                        // Trims the parts of the first and last rows that lie outside the range.
                        // For example, range 100..200 with rows 50..150 and 160..250 gives a SUM
                        // of 190. Subtracting 50 for the start and 50 for the end leaves 90, the
                        // covered 50 + 40.
                        if (minStartTimeInTicks < startTimeInTicks)
                        {
                            //remove precentage from the total
                            long overlapPercenatge = startTimeInTicks - minStartTimeInTicks;
                            // Only the row that reaches furthest out on each side is trimmed. Rows
                            // that overlap each other are summed in full, so the result is an
                            // estimate and not an exact union.
                            returnValue -= overlapPercenatge;
                        }
                        if (endTimeInTicks < maxEndTimeInTicks)
                        {
                            //remove precentage from the total
                            long overlapPercenatge = maxEndTimeInTicks - endTimeInTicks;
                            returnValue -= overlapPercenatge;
                        }
                        //may heppen if there is a minute between intervals
                        if (returnValue < 0)
                        {
                            returnValue = 0;
                        }
                    }
                }
            }

            return returnValue;

        }

        public override bool IsSomeOfResolutionsExistsInGroup(HashSet<int> resolutions, int calcGroup)
        {
            StringBuilder queryBuilder = new StringBuilder();

            //prepare the resoltuions query string
            string resString = string.Join(",", resolutions);

            queryBuilder.Append("SELECT COUNT(*) FROM ")
                 .Append(HISTORICAL_CALC)
                 .Append(" WHERE RecalcGroup = ").Append(calcGroup)
                 .Append(" AND Resolution IN (").Append(resString).Append(")");

            var query = new ScriptQuery(queryBuilder.ToString());
            using (PostgreSQLDataAgent fenrobexDataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                fenrobexDataAgent.OpenConnection();

                using (DbDataReader reader = fenrobexDataAgent.ExecuteReader(query))
                {
                    if (reader.Read())
                    {
                        int count = reader.GetInt32(0);
                        if (0 < count)
                        {
                            //found required data
                            return true;
                        }
                    }
                }
            }

            //no records found
            return false;
        }

        public override void GetBinaryTimeInTicks(long minTimeID, out long startTimeInTicks)
        {
            // -1 means no Binary_Index row has this TimeID. If several rows match, the last one
            // read wins.
            startTimeInTicks = -1;
            SelectQuery query = new SelectQuery("SELECT StartTime FROM Binary_Index WHERE TimeID = " + minTimeID.ToString());
            using (PostgreSQLDataAgent pgsql = new PostgreSQLDataAgent(ConnectionString))
            {
                pgsql.OpenConnection();

                using (DbDataReader reader = pgsql.ExecuteReader(query))
                {

                    while (reader.Read())
                    {
                        startTimeInTicks = reader.GetInt64(0);
                    }
                }
            }
        }
        
        public override void GetTimeInTicks(long minTimeID, string sync, out long startTimeInTicks)
        {
            // -1 is also returned when sync is not in _indexMappingCache, in which case no query
            // is run.
            startTimeInTicks = -1;
            int val;
            if (_indexMappingCache.TryGetValue(sync, out val))
            {
                string indexTableName = GetIndexTableName(val);
                // The table name comes from the cached index mapping and not from caller text, and
                // minTimeID is a number.
                SelectQuery query = new SelectQuery("SELECT StartTime FROM " + indexTableName + " WHERE TimeID = " + minTimeID.ToString());
                using (PostgreSQLDataAgent pgsql = new PostgreSQLDataAgent(ConnectionString))
                {
                    pgsql.OpenConnection();

                    using (DbDataReader reader = pgsql.ExecuteReader(query))
                    {

                        while (reader.Read())
                        {
                            startTimeInTicks = reader.GetInt64(0);
                        }
                    }
                }
            }
        }
        #endregion Main Methods
        #endregion
        #endregion
    }
}

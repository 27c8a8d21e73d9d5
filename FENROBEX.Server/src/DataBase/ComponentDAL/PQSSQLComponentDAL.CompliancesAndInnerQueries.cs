/*
 * Reads and writes the Compliance table on SQL Server, and also holds helpers for spotting
 * duplicate events and for building measurement-parameter SQL filters. Each database method opens
 * its own SqlDataAgent on ConnectionString, so the methods here share no connection or
 * transaction. The only shared instance state they touch is _connectionCounter, which the two
 * single-query compliance getters raise and lower around their read. A compliance row is
 * identified by ComplianceName plus a Source, Feeder and Network measure point, and stores
 * StartTime and EndTime as long ticks that the getters compare to find the latest result per
 * group. The private string builders return SQL fragments or whole SELECT texts for callers to
 * embed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Text;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.PowerQuality;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using TelroLor;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// Component data access layer class for SQL database
    /// </summary>
    public partial class PQSSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        #region Members

        public override void ShrinkLogFile()
        {
            // In sys.master_files, type = 1 selects the transaction log files of the current
            // database; if there are several, the loop keeps the last name read.
            SelectQuery selectQuery = new SelectQuery("SELECT name FROM sys.master_files WHERE database_id = db_id() AND type = 1");
            string logFileName = "";
            // Any failure in the lookup or in the shrink is caught and ignored, so callers get no
            // signal whether the shrink took place.
            try
            {
                using (SqlDataAgent dataAgent = new SqlDataAgent(this.ConnectionString))
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            logFileName = reader.GetString(0);
                        }
                    }

                    // An empty name means no log row was found, and then nothing is shrunk.
                    if (!String.IsNullOrEmpty(logFileName))
                    {
                        // DBCC SHRINKFILE with a target of 5 asks SQL Server to shrink the log
                        // toward 5 MB; the command goes through ExecuteReader and its result rows
                        // are not read.
                        selectQuery = new SelectQuery("DBCC SHRINKFILE(@logFileName, 5)");
                        selectQuery.AddParameter("logFileName", logFileName);
                        dataAgent.ExecuteReader(selectQuery);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Writes a batch of compliance results for one measure point in a single transaction: a
        /// row whose start already exists is updated, and every other input is inserted. The five
        /// lists are parallel and indexed by the same counter, so they must match
        /// XMLOnlyChapterSummaryList in length and be sorted by ascending start.
        /// startComplianceTimeTicksList must not be empty, because First() throws on an empty list.
        /// </summary>
        public override void InsertOrUpdateCompliance(string complianceName, List<long> startComplianceTimeTicksList, List<long> endComplianceTimeTicksList, uint source, uint feeder, uint network, List<string> XMLOnlyChapterSummaryList, List<byte[]> complianceFullDataList)
        {
            // Fetches existing rows whose EndTime lies between the first input's start and the
            // last input's end, ordered by StartTime so they can be merged against the sorted
            // input.
            string query = "SELECT StartTime FROM Compliance WHERE ComplianceName = @complianceName AND EndTime <= @endTime AND @startTime <= EndTime AND Source = @source AND Network = @network AND Feeder = @feeder ORDER BY StartTime";
            int countComplianceToInsert = XMLOnlyChapterSummaryList.Count;
            int complianceCounter = 0;
            long tmpStartComplianceTimeTicks = 0;
            if (complianceCounter < countComplianceToInsert)
            {
                // The merge key is the start time parsed from the chapter summary XML, while the
                // written and matched StartTime comes from startComplianceTimeTicksList. An update
                // therefore only hits a row when the listed start and end also equal that row's
                // values.
                tmpStartComplianceTimeTicks = PowerQualityUtility.ParseComplianceOnlyChapterStringForGeneralComplianceResult(XMLOnlyChapterSummaryList[complianceCounter]).StartComplianceTime.TicksTelroLor;
            }
            var selectQuery = new ScriptQuery(query);
            selectQuery.AddParameter("complianceName", complianceName);
            selectQuery.AddParameter("startTime", startComplianceTimeTicksList.First());
            selectQuery.AddParameter("endTime", endComplianceTimeTicksList.Last());
            selectQuery.AddParameter("source", source);
            selectQuery.AddParameter("network", network);
            selectQuery.AddParameter("feeder", feeder);
            List<ScriptQuery> scriptsToExec = new List<ScriptQuery>();

            using (SqlDataAgent dataAgent = new SqlDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();
                // The transaction begins before the read, so the lookup and every write are
                // committed together at the end.
                dataAgent.BeginTransaction();
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        long compTimeTicks = (long)reader.GetInt64(0);

                        // Once every input has been placed, the remaining database rows need no
                        // action.
                        if (complianceCounter >= countComplianceToInsert)
                        {
                            break;
                        }

                        // Merge step: inputs are consumed while they start at or before the
                        // current database row, and later inputs wait for the next row. Example:
                        // database starts 10 and 30, inputs 10, 20, 30 and 40. Row 10 updates
                        // input 10. Row 30 inserts input 20 and updates input 30. Input 40 is left
                        // for the tail loop.
                        while (tmpStartComplianceTimeTicks <= compTimeTicks)
                        {
                            if (tmpStartComplianceTimeTicks == compTimeTicks)
                            {
                                // An equal start means the row already exists, so both summaries
                                // are overwritten; the row is matched on name, exact start and
                                // end, and measure point.
                                selectQuery = new ScriptQuery("UPDATE Compliance SET XMLFullSummary=@fullSummary, XMLOnlyChapterSummary = @chapterSummary WHERE ComplianceName = @complianceName AND StartTime = @startTime AND EndTime = @endTime AND Source = @source AND Network = @network AND Feeder = @feeder;");
                                selectQuery.AddParameter("fullSummary", complianceFullDataList[complianceCounter]);
                                selectQuery.AddParameter("chapterSummary", XMLOnlyChapterSummaryList[complianceCounter]);
                                selectQuery.AddParameter("complianceName", complianceName);
                                selectQuery.AddParameter("startTime", startComplianceTimeTicksList[complianceCounter]);
                                selectQuery.AddParameter("endTime", endComplianceTimeTicksList[complianceCounter]);
                                selectQuery.AddParameter("source", source);
                                selectQuery.AddParameter("network", network);
                                selectQuery.AddParameter("feeder", feeder);
                                scriptsToExec.Add(selectQuery);
                            }
                            else if (tmpStartComplianceTimeTicks < compTimeTicks)
                            {
                                // An input that starts earlier than the current row has no stored
                                // row and is inserted. VALUES is positional, so its order must
                                // follow the Compliance table's column order.
                                selectQuery = new ScriptQuery("INSERT INTO Compliance VALUES (@complianceName,@startTime,@endTime,@source,@feeder,@network,@chapterSummary,@fullSummary)");
                                selectQuery.AddParameter("complianceName", complianceName);
                                selectQuery.AddParameter("startTime", startComplianceTimeTicksList[complianceCounter]);
                                selectQuery.AddParameter("endTime", endComplianceTimeTicksList[complianceCounter]);
                                selectQuery.AddParameter("source", source);
                                selectQuery.AddParameter("network", network);
                                selectQuery.AddParameter("feeder", feeder);
                                selectQuery.AddParameter("fullSummary", complianceFullDataList[complianceCounter]);
                                selectQuery.AddParameter("chapterSummary", XMLOnlyChapterSummaryList[complianceCounter]);
                                scriptsToExec.Add(selectQuery);
                            }

                            complianceCounter++;
                            if (complianceCounter >= countComplianceToInsert)
                            {
                                break;
                            }

                            // The next input is parsed only after the bound check, so no index
                            // past the end of the list is read.
                            tmpStartComplianceTimeTicks = PowerQualityUtility.ParseComplianceOnlyChapterStringForGeneralComplianceResult(XMLOnlyChapterSummaryList[complianceCounter]).StartComplianceTime.TicksTelroLor;
                        }
                    }

                    // Inputs that start after the last existing row are inserted here, and so are
                    // all inputs when no rows matched.
                    while (complianceCounter < countComplianceToInsert)
                    {
                        selectQuery = new ScriptQuery("INSERT INTO Compliance VALUES (@complianceName,@startTime,@endTime,@source,@feeder,@network,@chapterSummary,@fullSummary)");
                        selectQuery.AddParameter("complianceName", complianceName);
                        selectQuery.AddParameter("startTime", startComplianceTimeTicksList[complianceCounter]);
                        selectQuery.AddParameter("endTime", endComplianceTimeTicksList[complianceCounter]);
                        selectQuery.AddParameter("source", source);
                        selectQuery.AddParameter("network", network);
                        selectQuery.AddParameter("feeder", feeder);
                        selectQuery.AddParameter("fullSummary", complianceFullDataList[complianceCounter]);
                        selectQuery.AddParameter("chapterSummary", XMLOnlyChapterSummaryList[complianceCounter]);
                        scriptsToExec.Add(selectQuery);
                        complianceCounter++;
                    }
                }

                // The writes run only after the reader has been disposed, so the connection has no
                // open reader while they execute.
                dataAgent.ExecuteNonQuery(scriptsToExec);
                dataAgent.CommitTransaction();
            }
        }

        /// <summary>
        /// Returns the latest EndTime for every stored combination of compliance name and measure
        /// point, with one dictionary entry per GROUP BY group.
        /// </summary>
        public override Dictionary<ComplianceAndMeasurePoint, PQZDateTime> GetAllLastCompliances()
        {
            var res = new Dictionary<ComplianceAndMeasurePoint, PQZDateTime>();
            uint source, network;
            long endTime;
            string complianceName;
            ComplianceAndMeasurePoint key;

            SelectQuery selectQuery = new SelectQuery("SELECT ComplianceName, Source, Feeder, Network, MAX(EndTime) FROM Compliance GROUP BY ComplianceName,Source,Feeder,Network");

            using (SqlDataAgent dataAgent = new SqlDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        complianceName = reader.GetString(0);
                        // Column 1 is Source and column 2 is Feeder, whatever the local names say.
                        // Passing them first and second gives the constructor the same Source,
                        // Feeder, Network order that GetLastRelevantComplianceInTimeRange uses.
                        int feaderInt = reader.GetInt32(1);
                        source = (uint)reader.GetInt32(2);
                        network = (uint)reader.GetInt32(3);
                        endTime = reader.GetInt64(4);

                        key = new ComplianceAndMeasurePoint((uint)feaderInt, source, network, complianceName, null);
                        PQZDateTime value = new PQZDateTime(endTime);
                        // Add throws on a duplicate key; the grouping yields one row per name and
                        // measure point.
                        res.Add(key, value);
                    }

                    return res;
                }
            }
        }

        /// <summary>
        /// Returns the chapter summary XML of the compliance with the greatest EndTime for one name
        /// and measure point, or null when none is stored.
        /// </summary>
        public override string GetLastComplianceInMsrPoint(string complianceName, uint source, uint feeder, uint network)
        {
            string lastComplianceFullSummary = null;
            // The table variable holds the single maximum EndTime; the join then fetches the row,
            // or rows, with that end time for the same name and point.
            SelectQuery selectQuery = new SelectQuery(
                "DECLARE @LastComplianceTime TABLE (EndTime bigint); " +
                "INSERT INTO @LastComplianceTime(EndTime) " +
                "(SELECT MAX(EndTime) AS MaxEndTime FROM Compliance " +
                "WHERE ComplianceName = @complianceName AND Source = @source AND Feeder = @feeder " +
                "AND Network = @network GROUP BY ComplianceName,Source,Feeder,Network); " +
                "SELECT C1.XMLOnlyChapterSummary FROM Compliance C1 " +
                "INNER JOIN @LastComplianceTime C2 ON C1.EndTime = C2.EndTime WHERE " +
                "ComplianceName = @complianceName AND Source = @source " +
                "AND Feeder = @feeder AND Network = @network; "
                );
            selectQuery.AddParameter("complianceName", complianceName);
            selectQuery.AddParameter("source", source);
            selectQuery.AddParameter("feeder", feeder);
            selectQuery.AddParameter("network", network);

            // _connectionCounter is raised for the length of the query and lowered just before the
            // value is returned.
            _connectionCounter++;

            using (SqlDataAgent dataAgent = new SqlDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    // If several rows share the maximum EndTime, the summary of the last row read
                    // is returned.
                    while (reader.Read())
                    {
                        lastComplianceFullSummary = reader.GetString(0);
                    }

                    _connectionCounter--;
                    return lastComplianceFullSummary;
                }
            }
        }

        /// <summary>
        /// Returns the chapter summary of the latest-ending compliance for every stored name and
        /// measure point, one string per joined row, in the order SQL Server returns them.
        /// </summary>
        public override List<string> GetLastComplianceInAllMsrPoint()
        {
            string lastComplianceFullSummary = null;
            var res = new List<string>();
            // Joining on all four key columns and MaxEndTime ties each summary to its own group; a
            // group with two rows at the same maximum end yields two strings.
            SelectQuery selectQuery = new SelectQuery(
                "DECLARE @LastCompliancesInfo TABLE (ComplianceName nvarchar(80), Source int, Feeder int, Network int, MaxEndTime bigint); " +
                "INSERT INTO @LastCompliancesInfo (ComplianceName, Source, Feeder, Network, MaxEndTime) " +
                "(SELECT ComplianceName,Source,Feeder,Network,MAX(EndTime) FROM Compliance GROUP BY ComplianceName,Source,Feeder,Network); " +
                "SELECT C1.XMLOnlyChapterSummary FROM Compliance C1 " +
                "INNER JOIN @LastCompliancesInfo C2 ON C1.EndTime = C2.MaxEndTime AND " +
                "C1.ComplianceName = C2.ComplianceName AND C1.Source = C2.Source AND C1.Feeder = C2.Feeder " +
                "AND C1.Network = C2.Network; "
                );

            _connectionCounter++;

            using (SqlDataAgent dataAgent = new SqlDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        lastComplianceFullSummary = reader.GetString(0);
                        res.Add(lastComplianceFullSummary);
                    }

                    _connectionCounter--;
                    return res;
                }
            }
        }

        /// <summary>
        /// For each requested name and measure point, returns the chapter summary of the row with
        /// the latest StartTime. Only rows whose EndTime falls inside the range, bounds included,
        /// are considered.
        /// </summary>
        public override List<string> GetLastRelevantComplianceInTimeRange(long startTimeTicks, long endTimeTicks, List<ComplianceAndMeasurePoint> complianceAndMeasurePointList)
        {
            var res = new List<string>();
            var complianceNameAndEndTime = new Dictionary<ComplianceAndMeasurePoint, Tuple<long, string>>();
            StringBuilder complianceNames = new StringBuilder();

            int nameIndex = 0;
            // Builds one placeholder per list entry. Three entries give
            // '@complianceName0,@complianceName1,@complianceName2' once the trailing comma is
            // removed. An empty list makes Remove receive index -1 and throw.
            foreach (ComplianceAndMeasurePoint compAndMsrPoint in complianceAndMeasurePointList)
            {
                complianceNames.Append("@complianceName").Append(nameIndex).Append(",");
                nameIndex++;
            }

            string complianceNamesAsLine = complianceNames.Remove(complianceNames.Length - 1, 1).ToString();

            // The SQL filters by name and time only; measure points are checked in memory below.
            var selectQuery = new SelectQuery("SELECT StartTime, Source, Feeder, Network, ComplianceName, XMLOnlyChapterSummary FROM Compliance WHERE " +
                                                "ComplianceName IN (" + complianceNamesAsLine + ") AND EndTime BETWEEN @startTime AND @endTime;");
            selectQuery.AddParameter("startTime", startTimeTicks);
            selectQuery.AddParameter("endTime", endTimeTicks);
            for (int i = 0; i < complianceAndMeasurePointList.Count; i++)
            {
                selectQuery.AddParameter("complianceName" + i, complianceAndMeasurePointList[i].ComplianceName);
            }

            using (SqlDataAgent dataAgent = new SqlDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        long curStartTime = (long)reader.GetInt64(0);
                        uint curSource = (uint)reader.GetInt32(1);
                        uint curFeeder = (uint)reader.GetInt32(2);
                        uint curNetwork = (uint)reader.GetInt32(3);
                        string complianceName = reader.GetString(4);
                        string chapterSummary = reader.GetString(5);

                        // The key is built from the row in Source, Feeder, Network order so that
                        // Equals can compare it with the requested entries.
                        var tmpComplianceInfo = new ComplianceAndMeasurePoint(curSource, curFeeder, curNetwork, complianceName, null);

                        // A row whose name was requested but whose measure point was not is
                        // dropped here.
                        if (complianceAndMeasurePointList.Find(x => x.Equals(tmpComplianceInfo)) != null)
                        {
                            Tuple<long, string> tmpComAndEndTime;
                            if (!complianceNameAndEndTime.TryGetValue(tmpComplianceInfo, out tmpComAndEndTime))
                            {
                                tmpComAndEndTime = new Tuple<long, string>(curStartTime, chapterSummary);
                                complianceNameAndEndTime.Add(tmpComplianceInfo, tmpComAndEndTime);
                            }
                            else
                            {
                                // Keeps the later start for each key, and on an equal start the
                                // first row read stays. Example: starts 100 and then 250 for one
                                // key leave the summary of the row that starts at 250.
                                if (tmpComAndEndTime.Item1 < curStartTime)
                                {
                                    tmpComAndEndTime = new Tuple<long, string>(curStartTime, chapterSummary);
                                    complianceNameAndEndTime[tmpComplianceInfo] = tmpComAndEndTime;
                                }
                            }
                        }
                    }

                    // Output order follows the dictionary's enumeration, not time order or input
                    // order.
                    foreach (Tuple<long, string> tup in complianceNameAndEndTime.Values)
                    {
                        res.Add(tup.Item2);
                    }

                    return res;
                }
            }
        }

        /// <summary>
        /// Returns the latest EndTime for each name and measure point combination allowed by both
        /// filters. Returns null when either filter is null or empty.
        /// </summary>
        public override Dictionary<ComplianceAndMeasurePoint, PQZDateTime> GetLastCompliances(ListValuesContainer<string> complianceNameList, List<Tuple<uint, uint, uint>> sourceFeederNetworkList)
        {
            if (complianceNameList == null || complianceNameList.Count == 0)
            {
                return null;
            }

            if (sourceFeederNetworkList == null || sourceFeederNetworkList.Count == 0)
            {
                return null;
            }

            StringBuilder complianceNameToConcat = new StringBuilder();
            int nameIndex = 0;
            foreach (string complianceName in complianceNameList)
            {
                // Names become parameter placeholders joined by OR. With names A and B the clause
                // is 'ComplianceName = @complianceName0 OR ComplianceName = @complianceName1' once
                // the final four-character ' OR ' is cut.
                complianceNameToConcat.Append("ComplianceName = @complianceName" + nameIndex.ToString() + " OR ");
                nameIndex++;
            }

            string resultStringComplianceName = complianceNameToConcat.Remove(complianceNameToConcat.Length - 4, 4).ToString();

            StringBuilder measurPointToConcat = new StringBuilder();

            foreach (Tuple<uint, uint, uint> sourceFeederNetwork in sourceFeederNetworkList)
            {
                uint source = sourceFeederNetwork.Item1;
                uint feeder = sourceFeederNetwork.Item2;
                uint network = sourceFeederNetwork.Item3;
                // Measure point numbers are written into the SQL text as literals. Each tuple
                // becomes a parenthesised test of Source, Feeder and Network, and the tests are
                // joined by OR.
                measurPointToConcat.Append("(Source = " + source.ToString() + " AND Feeder = " + feeder.ToString() + " AND Network = " + network.ToString() + ") OR ");
            }

            string resultStringMeasPoint = measurPointToConcat.Remove(measurPointToConcat.Length - 4, 4).ToString();

            var res = new Dictionary<ComplianceAndMeasurePoint, PQZDateTime>();
            SelectQuery selectQuery = new SelectQuery("SELECT ComplianceName, Source, Feeder, Network, MAX(EndTime) FROM Compliance WHERE (" + resultStringComplianceName + ") AND (" + resultStringMeasPoint + ") GROUP BY ComplianceName,Source,Feeder,Network");
            // Placeholders are bound in the same enumeration order used to build them, so index i
            // names the same compliance in both loops.
            nameIndex = 0;
            foreach (string complianceName in complianceNameList)
            {
                selectQuery.AddParameter("complianceName" + nameIndex.ToString(), complianceName);
                nameIndex++;
            }

            using (SqlDataAgent dataAgent = new SqlDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                {
                    while (reader.Read())
                    {
                        string complianceName = reader.GetString(0);
                        // As in GetAllLastCompliances, column 1 is Source and column 2 is Feeder,
                        // whatever the local names say.
                        int feaderInt = reader.GetInt32(1);
                        uint source = (uint)reader.GetInt32(2);
                        uint network = (uint)reader.GetInt32(3);

                        long endTime = reader.GetInt64(4);

                        ComplianceAndMeasurePoint key = new ComplianceAndMeasurePoint((uint)feaderInt, source, network, complianceName, null);
                        PQZDateTime value = new PQZDateTime(endTime);
                        res.Add(key, value);
                    }

                    return res;
                }
            }
        }

        /// <summary>
        /// Deletes compliance rows in the time range in batches of
        /// MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK rows, optionally limited to the listed names. A null
        /// list applies the delete to every name.
        /// </summary>
        public override void RemoveComplianceInTimeRange(long startTimeTicks, long endTimeTicks, List<string> complianceStringContainer, bool isDeleteOverlapCompliance)
        {
            var sb = new StringBuilder();
            string strFilterByComplianceName = "";

            if (complianceStringContainer != null)
            {
                var formattedStringContainer = new List<string>();
                for (int i = 0; i < complianceStringContainer.Count; i++)
                {
                    formattedStringContainer.Add("@complianceName" + i.ToString());
                }

                string compNames = String.Join(",", formattedStringContainer);

                strFilterByComplianceName = " ComplianceName IN (" + compNames + ") AND ";
            }

            // Overlap mode removes any row that intersects the range, using strict comparisons, so
            // a row ending exactly at startTimeTicks or starting exactly at endTimeTicks survives.
            // The other mode removes only rows lying entirely inside the range, bounds included.
            if (isDeleteOverlapCompliance)
            {
                sb.Append("DELETE TOP (").
                    Append(MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK).
                    Append(") FROM Compliance WHERE ").
                    Append(strFilterByComplianceName).
                    Append(" StartTime < @endTime AND EndTime > @startTime; ");
            }
            else
            {
                sb.Append("DELETE TOP (").
                    Append(MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK).
                    Append(") FROM Compliance WHERE ").
                    Append(strFilterByComplianceName).
                    Append(" StartTime >= @startTime AND EndTime <= @endTime; ");
            }

            // @@ROWCOUNT reflects the DELETE just before it, so the loop repeats the same bounded
            // DELETE until one affects no rows. Example: 2500 matching rows and a batch size of
            // 1000 take deletes of 1000, 1000, 500 and a final 0.
            sb.Append(" WHILE (@@ROWCOUNT > 0) ").
                Append(" BEGIN ");

            if (isDeleteOverlapCompliance)
            {
                sb.Append("DELETE TOP (").
                Append(MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK).
                Append(") FROM Compliance WHERE ").
                Append(strFilterByComplianceName).
                Append(" StartTime < @endTime AND EndTime > @startTime;");
            }
            else
            {
                sb.Append("DELETE TOP (").
                    Append(MAX_NUM_OF_ROWS_TO_DELETE_IN_BULK).
                    Append(") FROM Compliance WHERE ").
                    Append(strFilterByComplianceName).
                    Append(" StartTime >= @startTime AND EndTime <= @endTime; ");
            }

            sb.Append(" END; ");

            var scriptQuery = new ScriptQuery(sb.ToString());
            scriptQuery.AddParameter("startTime", startTimeTicks);
            scriptQuery.AddParameter("endTime", endTimeTicks);
            if (complianceStringContainer != null)
            {
                for (int i = 0; i < complianceStringContainer.Count; i++)
                {
                    scriptQuery.AddParameter("complianceName" + i.ToString(), complianceStringContainer[i]);
                }
            }

            using (SqlDataAgent dataAgent = new SqlDataAgent(this.ConnectionString))
            {
                dataAgent.ExecuteNonQueryWithoutTransaction(scriptQuery);
            }
        }

        /// <summary>
        /// Reports whether a connection to ConnectionString can be opened. The agent is disposed
        /// right after opening, and any exception maps to false.
        /// </summary>
        public override bool TryOpenConnection()
        {
            try
            {
                using (DataAgent dataAgent = new SqlDataAgent(this.ConnectionString))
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

        public override string GetSQLParamStr()
        {
            return "@DA";
        }

        /// <summary>
        /// Maps a table type to its mapping parameter object. Both historical types keep the name,
        /// channel, attribute and type; status keeps only the name; trigger keeps only the channel.
        /// Any other type throws NotSupportedException.
        /// </summary>
        private MappingParameterBase GetParameter(TableType type, ParameterAttribute attribute, string parameterName, short channel)
        {
            MappingParameterBase param = null;

            switch (type)
            {
                case TableType.Historical:
                case TableType.HistoricalAvg:
                    param = new MappingHistoricalParameter(parameterName, channel, attribute, type);
                    break;
                case TableType.Status:
                    param = new MappingStatusParameter(parameterName);
                    break;
                case TableType.Trigger:
                    param = new MappingChannelParameter(channel);
                    break;
                default:
                    throw new NotSupportedException();
            }

            return param;
        }

        /// <summary>
        /// Looks for a stored PQ event that matches the given one. Input that is not a PQEvent
        /// returns false with ID 0.
        /// </summary>
        private bool IsEventAlreadyExist(EventBase eventBase, out long ID)
        {
            ID = 0;
            bool isEventAlreadyExist = false;
            long duration = 0;
            PQEvent pqEvent;

            if (eventBase is PQEvent)
            {
                pqEvent = eventBase as PQEvent;
                duration = pqEvent.Duration.TicksTelroLor;
            }
            else
            {
                return false;
            }

            // Candidates are narrowed in SQL by exact duration, written into the text as a number;
            // the other fields are compared row by row below.
            ScriptQuery sq = new ScriptQuery("SELECT Ev_Events.ID, Duration, Class, StartTime, EndTime, UserTag, CH_a, CH_b, CH_c, CH_d, Feeder_a, Feeder_b, Feeder_c, Network_a, Network_b, Network_c " +
                                             "FROM Ev_PQEvents INNER JOIN Ev_Events ON Ev_PQEvents.ID = Ev_Events.ID " +
                                             "WHERE Ev_PQEvents.Duration = " + duration.ToString());

            using (SqlDataAgent dataAgent = new SqlDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();

                using (DbDataReader reader = dataAgent.ExecuteReader(sq))
                {
                    while (reader.Read())
                    {
                        // ID is assigned for every candidate read, so after a false result it may
                        // hold the last candidate's ID rather than 0.
                        ID = DataAgent.GetDataReaderValue<long>(reader, "ID");
                        long existingDuration = DataAgent.GetDataReaderValue<long>(reader, "Duration");
                        uint classType = DataAgent.GetDataReaderValue<uint>(reader, "Class");
                        byte userTag = DataAgent.GetDataReaderValue<byte>(reader, "UserTag");
                        long startTime = DataAgent.GetDataReaderValue<long>(reader, "StartTime");
                        long sndEndTime = DataAgent.GetDataReaderValue<long>(reader, "EndTime");

                        uint feederA = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_a");
                        uint feederB = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_b");
                        uint feederC = DataAgent.GetDataReaderValue<uint>(reader, "Feeder_c");
                        uint networkA = DataAgent.GetDataReaderValue<uint>(reader, "Network_a");
                        uint networkB = DataAgent.GetDataReaderValue<uint>(reader, "Network_b");
                        uint networkC = DataAgent.GetDataReaderValue<uint>(reader, "Network_c");
                        int chA = DataAgent.GetDataReaderValue<int>(reader, "CH_a");
                        int chB = DataAgent.GetDataReaderValue<int>(reader, "CH_b");
                        int chC = DataAgent.GetDataReaderValue<int>(reader, "CH_c");
                        int chD = DataAgent.GetDataReaderValue<int>(reader, "CH_d");

                        PQEvent other = pqEvent;

                        if (other.StartTime.TicksTelroLor != startTime)
                        {
                            continue;
                        }

                        if (other.EndTime.TicksTelroLor != sndEndTime)
                        {
                            continue;
                        }

                        if (other.Class != (EventClass)classType)
                        {
                            continue;
                        }

                        if (other.UserTag != userTag)
                        {
                            continue;
                        }

                        // Zero marks an unused feeder, network or channel slot. Each non-zero
                        // stored value must appear in the event's set, but the event may hold
                        // extra values, so a stored event that uses fewer points still counts as a
                        // match.
                        if (feederA != 0 && !other.Feeders.Contains(feederA))
                        {
                            continue;
                        }
                        if (feederB != 0 && !other.Feeders.Contains(feederB))
                        {
                            continue;
                        }
                        if (feederC != 0 && !other.Feeders.Contains(feederC))
                        {
                            continue;
                        }
                        if (networkA != 0 && !other.Networks.Contains(networkA))
                        {
                            continue;
                        }
                        if (networkB != 0 && !other.Networks.Contains(networkB))
                        {
                            continue;
                        }
                        if (networkC != 0 && !other.Networks.Contains(networkC))
                        {
                            continue;
                        }
                        if (chA != 0 && !other.Channels.Contains(chA))
                        {
                            continue;
                        }
                        if (chB != 0 && !other.Channels.Contains(chB))
                        {
                            continue;
                        }
                        if (chC != 0 && !other.Channels.Contains(chC))
                        {
                            continue;
                        }
                        if (chD != 0 && !other.Channels.Contains(chD))
                        {
                            continue;
                        }

                        // The first candidate that passes every check ends the search.
                        isEventAlreadyExist = true;
                        break;
                    }

                    return isEventAlreadyExist;
                }
            }
        }


        /// <summary>
        /// Prepares query inner query like this:
        /// "Parameter LIKE 'STD%[_]VRMS[_]a' OR Parameter LIKE 'STD%[_]VRMS[_]b' OR Parameter LIKE 'STD%[_]VRMS[_]c'"
        /// </summary>
        /// <param name="postfixList">List of post strings to concat after the mask 'STD%'</param>
        /// <param name="prefix">Prefix strings that the parameter contain to fetch</param>
        /// <param name="isIncludeMulti">True if thr MULTI_ parameters included in the inner query</param>        
        /// <returns>Standard inner query string</returns>        
        private string PrepareSourceNetworkFeederInnerQuery(List<string> postfixList, List<string> prefix = null, bool isIncludeMulti = false)
        {
            StringBuilder sb = new StringBuilder();

            if (isIncludeMulti)
            {
                foreach (string postfix in postfixList)
                {
                    // Underscore is a single-character wildcard in SQL Server LIKE, so it is
                    // bracketed to match literally; '_VRMS_a' becomes the pattern
                    // 'STD%[_]VRMS[_]a'.
                    string postfixWithoutUnderlseScorePattern = postfix.Replace("_", "[_]");
                    sb.Append("Parameter LIKE 'STD%" + postfixWithoutUnderlseScorePattern + "' OR Parameter LIKE 'MULTI_STD%" + postfixWithoutUnderlseScorePattern + "' OR ");
                }
            }
            else
            {
                foreach (string postfix in postfixList)
                {
                    string postfixWithoutUnderlseScorePattern = postfix.Replace("_", "[_]");
                    sb.Append("Parameter LIKE 'STD%" + postfixWithoutUnderlseScorePattern + "' OR ");
                }
            }

            // Prefixes are used as written with a trailing %, and their underscores are not
            // escaped.
            if (prefix != null)
            {
                foreach (string pref in prefix)
                {
                    sb.Append("Parameter LIKE '" + pref + "%' OR ");
                }
            }

            string retVal = sb.ToString();

            // Dropping the last three characters removes the trailing 'OR ' and leaves a space
            // behind. If both lists are empty the string is empty and Remove throws.
            return retVal.Remove(retVal.Count() - 3);
        }

        /// <summary>
        /// Prepares the custom parameters query with the condition:
        /// "Parameter NOT LIKE 'STD%'"
        /// </summary>
        /// <param name="isInstant">If true the function return only the instant data measrurements parameters</param>
        /// <returns>Custom query string</returns>
        private string PrepareCustomInnerQuery(bool isInstant)
        {
            string retVal;

            // Both variants exclude standard and multi-standard names; the instant variant also
            // requires SupportInstant to be above zero.
            if (isInstant)
            {
                retVal = "SELECT Parameter, Quantity, FENROBEXType, Details, SupportInstant, Interval, FetchingPeriod FROM MeasurementParameters " +
                        "WHERE Parameter NOT LIKE 'STD%' AND Parameter NOT LIKE 'MULTI_STD%' AND SupportInstant > 0";
            }
            else
            {
                retVal = "SELECT Parameter, Quantity, FENROBEXType, Details, SupportInstant, Interval, FetchingPeriod FROM MeasurementParameters " +
                     "WHERE Parameter NOT LIKE 'STD%' AND Parameter NOT LIKE 'MULTI_STD%'";
            }

            return retVal;
        }

        /// <summary>
        /// Prepares the custom parameters query with the condition:
        /// "Parameter NOT LIKE 'STD%'"
        /// </summary>
        /// <param name="fetchMethod">Return only the parameters that have the same the fetachMethod</param>
        /// <returns>Custom query string</returns>
        private string PrepareCustomInnerQuery(short fetchMethod)
        {
            // fetchMethod is written into the SQL text as a number and compared with
            // FetchDataMethodFlag.
            return "SELECT Parameter, Quantity, FENROBEXType, Details, SupportInstant, Interval, FetchingPeriod FROM MeasurementParameters " +
                     "WHERE Parameter NOT LIKE 'STD%' AND Parameter NOT LIKE 'MULTI_STD%' AND FetchDataMethodFlag = " + fetchMethod.ToString();
        }

        /// <summary>
        /// Prepares query inner query like this:
        /// "Parameter LIKE 'STD%[_]CH[_]#'"
        /// </summary>        
        /// <returns>Channel inner query string</returns>
        private string PrepareChannelInnerQuery()
        {
            // '#' is not a wildcard in SQL Server LIKE, so each pattern matches a literal '#'
            // after the escaped '_CH_'.
            return "Parameter LIKE 'STD%[_]CH[_]#' OR Parameter LIKE 'MULTI_STD%[_]CH[_]#'";
        }

        /// <summary>
        /// Converts structure of ParameterKeywordsAndFetchingMethod to SQL queries with Where condition. E.g. If we have
        /// KeyWords && FetchingMethod = Standard and KeyWords structure contains two rows on keywords the result is two
        /// queries that each one of them check paramter string contains one of the row elements.
        /// </summary>
        /// <param name="paramAndFetchMethod">Keywords rows and the fetching method</param>
        /// <param name="prmNameToValListMap">Receives the parameter values of each created query</param>
        /// <returns>The created update queries</returns>
        private List<string> CreateUpdateQueriesFromParameterAndFetchingMethod(ParameterKeywordsAndFetchingMethod paramAndFetchMethod, ref List<Dictionary<string, string>> prmNameToValListMap)
        {
            List<string> retVal = new List<string>();

            // A null or empty KeyWords returns an empty list and leaves the caller's map list
            // untouched.
            if (paramAndFetchMethod.KeyWords == null || paramAndFetchMethod.KeyWords.Count == 0)
            {
                return retVal;
            }

            for (int i = 0; i < paramAndFetchMethod.KeyWords.Count; i++)
            {
                // Empty keyword rows are skipped, so positions in the returned list need not match
                // positions in KeyWords.
                if (paramAndFetchMethod.KeyWords[i].Count > 0)
                {
                    string query = CreateUpdateQueryFromParameterKeywords(paramAndFetchMethod.FetchingMethod, paramAndFetchMethod.KeyWords[i], out var prmNameToVal);
                    // The map is appended to the caller's list in the same step as its query. The
                    // query at index i is therefore paired with the map at index i plus the number
                    // of maps the list already held.
                    prmNameToValListMap.Add(prmNameToVal);
                    retVal.Add(query);
                }
            }

            return retVal;
        }

        #endregion
    }
}

/*
 * Reads and deletes rows of the Compliance table in an SQLite database, and builds the SQL text,
 * parameter maps and grouping structures that the rest of this partial class works with. Each
 * public database method creates its own SQLiteDataAgent from ConnectionString, runs one command
 * batch and disposes the agent. Four of them increment the shared _connectionCounter before
 * opening and decrement it after disposal. "Latest compliance" lookups pick rows by the largest
 * EndTime per name and measurement point, or by the largest StartTime in the time-range variant.
 * The private helpers emit LIKE conditions and whole SELECT or UPDATE statements for
 * MeasurementParameters, regroup table and column lists into dictionaries, and keep configuration
 * entries whose IDs strictly increase.
 */
namespace FENROBEX.Server.DataBase.ComponentDAL
{
    using DAL;
    using Data;
    using DBFramework.Queries;
    using DBFramework;
    using DBFramework.DataAgents;
    using TelroLor;
    using AddOn;
    using FENROBEX.Data.Common.Values;
    using FENROBEX.Data.Configurations.ConfigurationGroups.ParametersSelection;
    using FENROBEX.Data.Configurations.ConfigurationValues;
    using FENROBEX.Data.Measurements.Enums;
    using static FENROBEX.Server.DataBase.DAL.PQSDAL;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data;
    using System.Linq;
    using System.Text;

    public partial class PQSSQLiteComponentDAL : FENROBEXLocalComponentDAL
    {
        #region public overrided functions

        /// <summary>
        /// Returns the XMLOnlyChapterSummary of the row with the greatest EndTime for one name,
        /// source, feeder and network, or null when no row matches. The batch stores that single
        /// maximum in a scratch table, joins back on it to fetch the summary, and then drops the
        /// table. If several rows share that EndTime, each is read and the last one read wins.
        /// </summary>
        public override string GetLastComplianceInMsrPoint(string complianceName, uint source, uint feeder, uint network)
        {
            string xml = null;

            // The scratch table is a regular table with a fixed name, so the leading DROP TABLE IF
            // EXISTS keeps CREATE from failing when an earlier batch left it behind.
            SelectQuery query = new SelectQuery("DROP TABLE IF EXISTS LastComplianceTime; CREATE TABLE LastComplianceTime(EndTime bigint); " +
                                                "INSERT INTO LastComplianceTime (EndTime) SELECT MAX(EndTime) AS MaxEndTime FROM Compliance WHERE ComplianceName = @complianceName AND Source = @source AND Feeder = @feeder AND Network = @network GROUP BY ComplianceName,Source,Feeder,Network; " +
                                                "SELECT C1.XMLOnlyChapterSummary FROM Compliance C1 INNER JOIN LastComplianceTime C2 ON C1.EndTime = C2.EndTime WHERE C1.ComplianceName = @complianceName AND C1.Source = @source AND C1.Feeder = @feeder AND C1.Network = @network; " +
                                                "DROP TABLE LastComplianceTime;");
            query.AddParameter("complianceName", complianceName);
            query.AddParameter("source", source);
            query.AddParameter("feeder", feeder);
            query.AddParameter("network", network);

            // The counter is raised before the connection opens and lowered only after the agent
            // is disposed, so while the call runs it counts this connection as in use.
            ++_connectionCounter;
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var reader = dataAgent.ExecuteReader(query))
                {
                    // The loop overwrites xml on each row rather than collecting rows, so only the
                    // final row's summary is returned.
                    while (reader.Read())
                    {
                        xml = reader.GetString(0);
                    }
                }
            }
            --_connectionCounter;

            return xml;
        }

        /// <summary>
        /// Returns the newest summary for every distinct combination of compliance name, source,
        /// feeder and network. The scratch table holds one MAX(EndTime) per group, and the join
        /// matches all five columns, so each group contributes its own latest row. A group with
        /// tied maxima contributes one entry per tied row. An empty Compliance table yields an
        /// empty list.
        /// </summary>
        public override List<string> GetLastComplianceInAllMsrPoint()
        {
            string xml = null;

            List<string> xmlStr = new List<string>();

            // The join must match on name, source, feeder and network as well as EndTime; with
            // EndTime alone, another group's row that happens to share the timestamp would also be
            // returned.
            SelectQuery query = new SelectQuery("DROP TABLE IF EXISTS LastCompliancesInfo; CREATE TABLE LastCompliancesInfo(ComplianceName nvarchar, Source int, Feeder int, Network int, MaxEndTime bigint); " +
                                                "INSERT INTO LastCompliancesInfo (ComplianceName, Source, Feeder, Network, MaxEndTime) SELECT ComplianceName,Source,Feeder,Network,MAX(EndTime) FROM Compliance GROUP BY ComplianceName,Source,Feeder,Network; " +
                                                "SELECT C1.XMLOnlyChapterSummary FROM Compliance C1 INNER JOIN LastCompliancesInfo C2 ON C1.EndTime = C2.MaxEndTime AND C1.ComplianceName = C2.ComplianceName AND C1.Source = C2.Source AND C1.Feeder = C2.Feeder AND C1.Network = C2.Network; " +
                                                "DROP TABLE LastCompliancesInfo; ");

            ++_connectionCounter;
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        xml = reader.GetString(0);
                        xmlStr.Add(xml);
                    }
                }
            }
            --_connectionCounter;

            return xmlStr;
        }

        /// <summary>
        /// Maps every compliance name and measurement point to its latest EndTime, computed in a
        /// single GROUP BY query with no scratch table. GROUP BY returns each name, source, feeder
        /// and network combination once, so each combination produces one key. Dictionary.Add
        /// throws ArgumentException only if two of these keys compare equal.
        /// </summary>
        public override Dictionary<ComplianceAndMeasurePoint, PQZDateTime> GetAllLastCompliances()
        {
            string complianceName = null;
            PQZDateTime endTime = default(PQZDateTime);
            ComplianceAndMeasurePoint compAndMsrPoint = null;
            uint feeder, network;
            long endTimeTicks;

            Dictionary<ComplianceAndMeasurePoint, PQZDateTime> result = new Dictionary<ComplianceAndMeasurePoint, PQZDateTime>();

            SelectQuery query = new SelectQuery("SELECT ComplianceName, Source, Feeder, Network, MAX(EndTime) FROM Compliance GROUP BY ComplianceName,Source,Feeder,Network");

            ++_connectionCounter;
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        complianceName = reader.GetString(0);
                        // Source, feeder and network are stored as integers and read with
                        // GetInt32, then cast to uint to build the key.
                        int sourceInt = reader.GetInt32(1);
                        feeder = (uint)reader.GetInt32(2);
                        network = (uint)reader.GetInt32(3);
                        endTimeTicks = reader.GetInt64(4);

                        // The fifth constructor argument is passed as null in every key built
                        // here; the time is kept as the dictionary value instead.
                        compAndMsrPoint = new ComplianceAndMeasurePoint((uint)sourceInt, feeder, network, complianceName, null);
                        endTime = new PQZDateTime(endTimeTicks);
                        result.Add(compAndMsrPoint, endTime);
                    }
                }
            }
            --_connectionCounter;

            return result;
        }

        /// <summary>
        /// Returns, for each requested measurement point, the summary of the compliance run with
        /// the largest StartTime among runs whose EndTime lies in [startTimeTicks, endTimeTicks];
        /// BETWEEN includes both ends. SQL filters only by name and EndTime, and the source, feeder
        /// and network are matched in memory against the requested list. Example: two matching rows
        /// for one point with StartTime 100 and 200 leave only the row with 200. The result follows
        /// dictionary enumeration order, and this method does not touch _connectionCounter.
        /// </summary>
        public override List<string> GetLastRelevantComplianceInTimeRange(long startTimeTicks, long endTimeTicks, List<ComplianceAndMeasurePoint> complianceAndMeasurePointList)
        {
            Tuple<long, string> maxStartTimeAndXmlStr;

            List<string> result = new List<string>();
            Dictionary<ComplianceAndMeasurePoint, Tuple<long, string>> dict = new Dictionary<ComplianceAndMeasurePoint, Tuple<long, string>>();

            StringBuilder complianceNames = new StringBuilder();
            // Builds "@complianceName0,@complianceName1,..." with one placeholder per list entry,
            // in the same order that the parameters are added below.
            for (int i = 0; i < complianceAndMeasurePointList.Count; i++)
            {
                complianceNames.Append("@complianceName").Append(i).Append(",");
            }
            // Drops the trailing comma. An empty list leaves the builder empty, and Remove(-1, 1)
            // then throws ArgumentOutOfRangeException before any query runs.
            string inQuery = complianceNames.Remove(complianceNames.Length - 1, 1).ToString();

            SelectQuery query = new SelectQuery("SELECT StartTime, Source, Feeder, Network, ComplianceName, XMLOnlyChapterSummary FROM Compliance WHERE ComplianceName IN (" + inQuery + ") AND EndTime BETWEEN @startTime AND @endTime;");
            for (int i = 0; i < complianceAndMeasurePointList.Count; i++)
            {
                query.AddParameter("complianceName" + i, complianceAndMeasurePointList[i].ComplianceName);
            }
            query.AddParameter("startTime", startTimeTicks);
            query.AddParameter("endTime", endTimeTicks);

            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();

                using (var reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        long startTime = reader.GetInt64(0);
                        uint source = (uint)reader.GetInt32(1);
                        uint feeder = (uint)reader.GetInt32(2);
                        uint network = (uint)reader.GetInt32(3);
                        string complianceName = reader.GetString(4);
                        string xmlString = reader.GetString(5);

                        ComplianceAndMeasurePoint cam = new ComplianceAndMeasurePoint(source, feeder, network, complianceName, null);

                        // A row whose name was requested but whose source, feeder or network
                        // differs is skipped here; the match relies on
                        // ComplianceAndMeasurePoint.Equals.
                        if (complianceAndMeasurePointList.Find(x => x.Equals(cam)) != null)
                        {
                            if (!dict.TryGetValue(cam, out maxStartTimeAndXmlStr))
                            {
                                maxStartTimeAndXmlStr = new Tuple<long, string>(startTime, xmlString);
                                dict.Add(cam, maxStartTimeAndXmlStr);
                            }
                            else
                            {
                                // The comparison is strict, so among rows with equal StartTime the
                                // one read first is kept.
                                if (maxStartTimeAndXmlStr.Item1 < startTime)
                                {
                                    maxStartTimeAndXmlStr = new Tuple<long, string>(startTime, xmlString);
                                    dict[cam] = maxStartTimeAndXmlStr;
                                }
                            }
                        }
                    }
                }
            }

            foreach (Tuple<long, string> maxStartTimeStrToNumPair in dict.Values)
            {
                result.Add(maxStartTimeStrToNumPair.Item2);
            }

            return result;
        }

        /// <summary>
        /// Returns the latest EndTime for each combination of a requested compliance name and a
        /// requested source, feeder and network triple. It returns null, not an empty dictionary,
        /// when either list is null or empty. Names are bound as parameters, while the triples are
        /// written into the SQL as numbers. The WHERE clause ANDs the two OR groups, so every name
        /// is paired with every triple.
        /// </summary>
        public override Dictionary<ComplianceAndMeasurePoint, PQZDateTime> GetLastCompliances(ListValuesContainer<string> complianceNameList, List<Tuple<uint, uint, uint>> sourceFeederNetworkList)
        {
            if (complianceNameList == null || complianceNameList.Count == 0 || sourceFeederNetworkList == null || sourceFeederNetworkList.Count == 0)
            {
                return null;
            }

            StringBuilder complianceNameQueryForIn = new StringBuilder();
            List<string> complianceNameValues = new List<string>();
            foreach (string complianceName in complianceNameList)
            {
                // Placeholders are numbered by how many names have been added so far, so they line
                // up with the indexes used when the parameters are bound below.
                string paramName = "complianceName" + complianceNameValues.Count;
                complianceNameQueryForIn.Append("ComplianceName = @" + paramName + " OR ");
                complianceNameValues.Add(complianceName);
            }
            // Removes the trailing " OR " (four characters). Example: two names give
            // "ComplianceName = @complianceName0 OR ComplianceName = @complianceName1".
            string complianceNameQueryIn = complianceNameQueryForIn.Remove(complianceNameQueryForIn.Length - 4, 4).ToString();

            StringBuilder sourceFeederNetworkListQueryIn = new StringBuilder();
            foreach (Tuple<uint, uint, uint> sourceFeederNetworkTuple in sourceFeederNetworkList)
            {
                uint source = sourceFeederNetworkTuple.Item1;
                uint feeder = sourceFeederNetworkTuple.Item2;
                uint network = sourceFeederNetworkTuple.Item3;
                // Values are uint, so only digits enter the SQL. Example: triples (1,2,3) and
                // (1,2,4) yield "(Source = 1 AND Feeder = 2 AND Network = 3) OR (Source = 1 AND
                // Feeder = 2 AND Network = 4)" once the last " OR " is removed.
                sourceFeederNetworkListQueryIn.Append("(Source = " + source + " AND Feeder = " + feeder + " AND Network = " + network + ") OR ");
            }
            string sourceFeederNetworkListQueryInString = sourceFeederNetworkListQueryIn.Remove(sourceFeederNetworkListQueryIn.Length - 4, 4).ToString();

            Dictionary<ComplianceAndMeasurePoint, PQZDateTime> result = new Dictionary<ComplianceAndMeasurePoint, PQZDateTime>();

            SelectQuery query = new SelectQuery("SELECT ComplianceName, Source, Feeder, Network, MAX(EndTime) FROM Compliance WHERE (" + complianceNameQueryIn + ") AND (" + sourceFeederNetworkListQueryInString + ") GROUP BY ComplianceName,Source,Feeder,Network");
            for (int i = 0; i < complianceNameValues.Count; i++)
            {
                query.AddParameter("complianceName" + i, complianceNameValues[i]);
            }

            ++_connectionCounter;
            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (var reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        string complianceName = reader.GetString(0);
                        int source = reader.GetInt32(1);
                        uint feeder = (uint)reader.GetInt32(2);
                        uint network = (uint)reader.GetInt32(3);
                        long endTimeTicks = reader.GetInt64(4);

                        ComplianceAndMeasurePoint compAndMsrPoint = new ComplianceAndMeasurePoint((uint)source, feeder, network, complianceName, null);
                        PQZDateTime endTime = new PQZDateTime(endTimeTicks);
                        result.Add(compAndMsrPoint, endTime);
                    }
                }
            }
            --_connectionCounter;

            return result;
        }

        /// <summary>
        /// Deletes compliance rows in a time range, limited to the given names unless the list is
        /// null, in which case every name is affected. In overlap mode, a row is removed if its
        /// interval overlaps the range at all; the strict comparisons mean a row that only touches
        /// the range at an endpoint stays. Example: range 100 to 200 with a row from 200 to 300
        /// keeps the row. Otherwise only rows lying wholly inside the range, endpoints included,
        /// are removed.
        /// </summary>
        public override void RemoveComplianceInTimeRange(long startTimeTicks, long endTimeTicks, List<string> complianceStringContainer, bool isDeleteOverlapCompliance)
        {
            string deleteSQLString = null;
            string complianceNamesIN = "";

            if (complianceStringContainer != null)
            {
                List<string> complianceInContainer = new List<string>();

                for (int i = 0; i < complianceStringContainer.Count; i++)
                {
                    // Placeholder i pairs with complianceStringContainer[i] when the parameters
                    // are bound below.
                    complianceInContainer.Add("@complianceName" + i);
                }

                string conditionStr = string.Join(",", complianceInContainer);
                // The trailing AND lets the time condition follow directly; when the list is null
                // this string stays empty and the statement has only the time condition.
                complianceNamesIN = " ComplianceName IN (" + conditionStr + ") AND ";
            }

            if (isDeleteOverlapCompliance)
            {
                deleteSQLString = "DELETE FROM Compliance WHERE " + complianceNamesIN + " StartTime < @endTime AND EndTime > @startTime;";
            }
            else
            {
                deleteSQLString = "DELETE FROM Compliance WHERE " + complianceNamesIN + " StartTime >= @startTime AND EndTime <= @endTime;";
            }

            ScriptQuery query = new ScriptQuery(deleteSQLString);
            if (complianceStringContainer != null)
            {
                for (int i = 0; i < complianceStringContainer.Count; i++)
                {
                    query.AddParameter("complianceName" + i, complianceStringContainer[i]);
                }
            }
            query.AddParameter("startTime", startTimeTicks);
            query.AddParameter("endTime", endTimeTicks);

            using (var dataAgent = new SQLiteDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Reports whether a connection can be opened with ConnectionString. Any exception, from
        /// either opening or disposal, gives false, and the connection is closed again at once.
        /// </summary>
        public override bool TryOpenConnection()
        {
            try
            {
                using (DataAgent dataAgent = new SQLiteDataAgent(ConnectionString))
                {
                    dataAgent.OpenConnection();
                }

                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        public override string GetSQLParamStr()
        {
            return "@DA";
        }

        #endregion public overrided functions
        #region Server Administrator Functions

        #region Private functions

        /// <summary>
        /// Prepare inner queries for all men mem max and align functions, it prepares it from inputs
        /// </summary>
        /// <param name="postfixList">Base value in perameters list</param>
        /// <param name="prefix">prefix containt all necessary strings</param>
        /// <param name="isIncludeMulti">Add variation include muti include in it</param>
        /// <returns>Inner query string for ion MEasurementPerameters</returns>
        private string PrepareSourceNetworkFeederInnerQuery(List<string> postfixList, List<string> prefix = null, bool isIncludeMulti = false)
        {
            // The result is a run of OR-joined LIKE conditions without a WHERE keyword, for the
            // caller to embed in a larger statement.
            StringBuilder query = new StringBuilder();

            if (isIncludeMulti)
            {
                foreach (string item in postfixList)
                {
                    // An underscore in LIKE matches any single character, so each underscore in
                    // the postfix is escaped with a backslash, which the ESCAPE clause then treats
                    // as literal. Example: "V_A" gives "Parameter LIKE 'STD%V\_A' ESCAPE '\'".
                    string postfix = item.Replace("_", "\\_");
                    query.Append("Parameter LIKE 'STD%" + postfix + "' ESCAPE '\\' OR Parameter LIKE 'MULTI_STD%" + postfix + "' ESCAPE '\\' OR ");
                }
            }
            else
            {
                foreach (string item in postfixList)
                {
                    string postfix = item.Replace("_", "\\_");
                    query.Append("Parameter LIKE 'STD%" + postfix + "' ESCAPE '\\' OR ");
                }
            }

            if (prefix != null)
            {
                foreach (string item in prefix)
                {
                    // Prefix items are used as written with only a trailing % added, and this
                    // pattern has no ESCAPE clause.
                    query.Append("Parameter LIKE '" + item + "%' OR ");
                }
            }

            string queryStr = query.ToString();
            // Removes the final "OR " and leaves a trailing space behind. If postfixList is empty
            // and prefix is null or empty, the string is empty and Remove(-3) throws
            // ArgumentOutOfRangeException; a null postfixList throws when the loop starts.
            return queryStr.Remove(queryStr.Count() - 3);
        }
        
        /// <summary>
        /// Prepare inner queries for channel, it has no parameter and prepares it from constants
        /// </summary>
        /// <returns>Inner query string for ion MEasurementPerameters</returns>
        private string PrepareChannelInnerQuery()
        {
            // A fixed pair of conditions in the same form as PrepareSourceNetworkFeederInnerQuery
            // produces. The verbatim string keeps each backslash as a single character, so '\' is
            // the escape character and "\_" is a literal underscore.
            return @"Parameter LIKE 'STD%\_CH\_#' ESCAPE '\' OR Parameter LIKE 'MULTI_STD%\_CH\_#' ESCAPE '\'";
        }

        /// <summary>
        /// Prepare inner queries for customize measurement names if new smes added to rsk library,
        /// it has only input instant or not
        /// </summary>
        /// <param name="isInstant">True if inner query needs on instant</param>
        /// <returns>Inner query string for ion MEasurementPerameters</returns>
        private string PrepareCustomInnerQuery(bool isInstant)
        {
            // Unlike the other fragment builders, this returns a complete SELECT of seven columns,
            // covering parameters not prefixed STD or MULTI_STD; the instant variant also requires
            // SupportInstant > 0.
            string innerQueryStr;
            if (isInstant)
            {
                innerQueryStr = @"SELECT Parameter, Quantity, FENROBEXType, Details, SupportInstant, Interval, FetchingPeriod FROM " +
                                @" " + "MeasurementParameters" + @" " +
                                @" WHERE Parameter NOT LIKE 'STD%' AND Parameter NOT LIKE 'MULTI\_STD%' ESCAPE '\'" +
                                @" AND SupportInstant > 0";
            }
            else
            {
                innerQueryStr = @"SELECT Parameter, Quantity, FENROBEXType, Details, SupportInstant, Interval, FetchingPeriod FROM " +
                                @" " + "MeasurementParameters" + @" " +
                                @" WHERE Parameter NOT LIKE 'STD%' AND Parameter NOT LIKE 'MULTI\_STD%' ESCAPE '\'";
            }

            return innerQueryStr;
        }

        /// <summary>
        /// Prepare inner queries for customize measurement names if new smes added to rsk library, it has only fetch method
        /// </summary>
        /// <param name="fetchMethod">A number indicating on fetch method</param>
        /// <returns>Inner query string for ion MEasurementPerameters</returns>
        private string PrepareCustomInnerQuery(short fetchMethod)
        {
            // fetchMethod is a short written into the SQL as a number, so only digits and a
            // possible minus sign enter the text.
            return @"SELECT Parameter, Quantity, FENROBEXType, Details, SupportInstant, Interval, FetchingPeriod FROM " + 
                    "MeasurementParameters" +
                    @" WHERE Parameter NOT LIKE 'STD%' AND Parameter NOT LIKE 'MULTI\_STD%' ESCAPE '\'" + 
                    @" AND FetchDataMethodFlag = " + fetchMethod.ToString();
        }

        /// <summary>
        /// Prepare a query to update enable or disable necssary measurements in MeasurementParameter table (component with all parameter names)
        /// </summary>
        /// <param name="paramAndFetchMethod">Class containes all necessary keywords for query</param>
        /// <param name="prmNameToValListMap">A dictionary of commands and values for command prepares from outputs and put it in this list</param>
        /// <returns>List of update query strings</returns>
        private List<string> CreateUpdateQueriesFromParameterAndFetchingMethod(ParameterKeywordsAndFetchingMethod paramAndFetchMethod,
            ref List<Dictionary<string, string>> prmNameToValListMap)
        {
            // Builds one UPDATE per non-empty keyword list and appends its parameter map to
            // prmNameToValListMap in the same order. The k-th query returned therefore pairs with
            // the k-th map added by this call. Empty inner lists are skipped, so query positions
            // need not equal KeyWords indexes. With null or no keywords, the method returns an
            // empty list and leaves the map list unchanged; prmNameToValListMap must not be null.
            List<string> queries = new List<string>();

            if (paramAndFetchMethod.KeyWords == null || paramAndFetchMethod.KeyWords.Count == 0)
            {
                return queries;
            }

            for (int i = 0; i < paramAndFetchMethod.KeyWords.Count; i++)
            {
                if (paramAndFetchMethod.KeyWords[i].Count > 0)
                {
                    Dictionary<string, string> prmToValMap;
                    string queryStr = CreateUpdateQueryFromParameterKeywords(paramAndFetchMethod.FetchingMethod, paramAndFetchMethod.KeyWords[i], out prmToValMap);

                    prmNameToValListMap.Add(prmToValMap);
                    queries.Add(queryStr);
                }
            }

            return queries;
        }

        /// <summary>
        /// Prepare query for update queries in measurement parameter collection from inputs
        /// </summary>
        /// <param name="fetchingMethod">Fetch method for query</param>
        /// <param name="keywords">Commands for query</param>
        /// <param name="prmNameToValMap">Output value which can return from function</param>
        /// <returns>Query string</returns>
        private string CreateUpdateQueryFromParameterKeywords(FetchingMethodEnum fetchingMethod, List<string> keywords, out Dictionary<string, string> prmNameToValMap)
        {
            // Builds a single UPDATE that sets FetchDataMethodFlag on every parameter whose name
            // contains each keyword enclosed by underscores; the conditions are ANDed, so all
            // keywords must appear. Example: keywords ["V","AVG"] bind prmName0 = "%\_V\_%" and
            // prmName1 = "%\_AVG\_%". The fetch method is stored as the text of its short value.
            // keywords[0] is read unconditionally, so an empty list throws
            // ArgumentOutOfRangeException.
            prmNameToValMap = new Dictionary<string, string>();

            StringBuilder queryStr = new StringBuilder();
            queryStr.Append(@"UPDATE " + "MeasurementParameters" + @" SET FetchDataMethodFlag = @fetchMethod WHERE Parameter LIKE @prmName0 ESCAPE '\'");
            prmNameToValMap.Add("fetchMethod", ((short)fetchingMethod).ToString());
            prmNameToValMap.Add("prmName0", @"%\_" + keywords[0] + @"\_%");
            if (keywords.Count > 1)
            {
                for (int i = 1; i < keywords.Count; i++)
                {
                    string paramName = "prmName" + i.ToString();
                    queryStr.Append(@" AND Parameter LIKE @" + paramName + @" ESCAPE '\'");
                    prmNameToValMap.Add(paramName, @"%\_" + keywords[i] + @"\_%");
                }
            }

            return queryStr.ToString();
        }

        /// <summary>
        /// Retrun SQLite type from a type from DBDataType type
        /// </summary>
        /// <param name="dataType">Type for covert to sqlite type</param>
        /// <returns>Converted data type</returns>
        private DbType GetSQLiteType(DBDataType dataType)
        {
            // Real and Float both map to DbType.Double; any DBDataType not listed throws
            // NotSupportedException.
            switch (dataType)
            {
                case DBDataType.Integer:
                    return DbType.Int32;

                case DBDataType.Long:
                    return DbType.Int64;

                case DBDataType.String:
                    return DbType.String;

                case DBDataType.Real:
                    return DbType.Double;

                case DBDataType.Float:
                    return DbType.Double;

                case DBDataType.DateTime:
                    return DbType.DateTime;

                case DBDataType.Boolean:
                    return DbType.Boolean;

                case DBDataType.ByteArray:
                    return DbType.Binary;

                case DBDataType.Decimal:
                    return DbType.Decimal;

                default:
                    throw new NotSupportedException("The type " + dataType.ToString() + " is not suported.");
            }
        }

        /// <summary>
        /// Convert the usefull data structure which prepared from outputs
        /// </summary>
        /// <param name="tableNameAndColumnNameList">A list with column name and values which prepares from outputs</param>
        /// <param name="values">A list with values which prepares from outputs</param>
        /// <returns>A converted data structure for insert query</returns>
        private Dictionary<string, List<ColumnAndValue>> GetTableNameToColumnAndValueDictionary(List<TableNameAndColumnName> tableNameAndColumnNameList, List<byte[]> values)
        {
            // Every distinct table gets an empty list first, so the second pass can index the
            // dictionary directly without checking for the key.
            HashSet<string> tableNameSet = new HashSet<string>();
            for (int i = 0; i < tableNameAndColumnNameList.Count; i++)
            {
                tableNameSet.Add(tableNameAndColumnNameList[i].TableName);
            }

            Dictionary<string, List<ColumnAndValue>> tableNameToColumnAndValueDictionary = new Dictionary<string, List<ColumnAndValue>>();
            foreach (string tableName in tableNameSet)
            {
                List<ColumnAndValue> columnAndValueList = new List<ColumnAndValue>();
                tableNameToColumnAndValueDictionary.Add(tableName, columnAndValueList);
            }

            for (int i = 0; i < tableNameAndColumnNameList.Count; i++)
            {
                string tableName = tableNameAndColumnNameList[i].TableName;
                // ID records the entry's position i in the input list, and values[i] must exist
                // for each entry or an ArgumentOutOfRangeException is thrown. Example:
                // [(A,x),(B,y),(A,z)] gives A with x (ID 0) and z (ID 2), and B with y (ID 1).
                ColumnAndValue colAndVal = new ColumnAndValue(tableNameAndColumnNameList[i].ColumnName, values[i], i);
                tableNameToColumnAndValueDictionary[tableName].Add(colAndVal);
            }

            return tableNameToColumnAndValueDictionary;
        }

        /// <summary>
        /// Convert the usefull data structure which prepared from outputs
        /// </summary>
        /// <param name="tableNameAndColumnNameList">A list with column name and values which prepares from outputs</param>
        /// <param name="valueMatrix">Two-layered list with values which prepares from outputs</param>
        /// <returns>A converted data structure for insert query</returns>
        private Dictionary<string, List<ColumnAndValues>> GetTableNameToColumnAndValueDictionary(List<TableNameAndColumnName> tableNameAndColumnNameList, List<List<byte[]>> valueMatrix)
        {
            HashSet<string> tableNameSet = new HashSet<string>();
            for (int i = 0; i < tableNameAndColumnNameList.Count; i++)
            {
                tableNameSet.Add(tableNameAndColumnNameList[i].TableName);
            }

            Dictionary<string, List<ColumnAndValues>> tableNameToColumnAndValueDictionary = new Dictionary<string, List<ColumnAndValues>>();
            foreach (string tableName in tableNameSet)
            {
                List<ColumnAndValues> columnAndValueList = new List<ColumnAndValues>();
                tableNameToColumnAndValueDictionary.Add(tableName, columnAndValueList);
            }

            for (int i = 0; i < tableNameAndColumnNameList.Count; i++)
            {
                string tableName = tableNameAndColumnNameList[i].TableName;
                // Same grouping as the overload above, but each column carries the whole list
                // valueMatrix[i] and no ID; valueMatrix must have an entry for each column.
                ColumnAndValues colAndVal = new ColumnAndValues(tableNameAndColumnNameList[i].ColumnName, valueMatrix[i]);
                tableNameToColumnAndValueDictionary[tableName].Add(colAndVal);
            }

            return tableNameToColumnAndValueDictionary;
        }

        /// <summary>
        /// Convert a list of column and table names to a dictionary of table names to a list of column names
        /// </summary>
        /// <param name="tableNameAndColumnNameList">Table name and column name list</param>
        /// <returns>A dictionary of table names to a list of column names</returns>
        private Dictionary<string, List<string>> GetTableNameToColumnDictionary(List<TableNameAndColumnName> tableNameAndColumnNameList)
        {
            Dictionary<string, List<string>> tableNameToColumnDictionary = new Dictionary<string, List<string>>();

            // Groups column names by table in a single pass and keeps each table's columns in
            // input order. A repeated column for the same table is added again.
            foreach (TableNameAndColumnName tblAndCol in tableNameAndColumnNameList)
            {
                List<string> columns = null;
                if (tableNameToColumnDictionary.TryGetValue(tblAndCol.TableName, out columns))
                {
                    columns.Add(tblAndCol.ColumnName);
                }
                else
                {
                    string t = tblAndCol.ColumnName;
                    string t2 = tblAndCol.TableName;
                    columns = new List<string>();
                    columns.Add(t);
                    tableNameToColumnDictionary.Add(t2, columns);
                }
            }

            return tableNameToColumnDictionary;
        }

        /// <summary>
        /// Keeps the first entry and then each later entry whose ID is higher than every ID kept so
        /// far, so kept IDs strictly increase. Example: IDs 3, 1, 5, 4, 7 keep 3, 5 and 7, and
        /// highestIDValue is 7, which is always the largest ID in the input. An empty list throws
        /// at index 0.
        /// </summary>
        private List<ConfigurationAndID> ReturnListWithValidConfiguration(List<ConfigurationAndID> configurationAndIDList, out int highestIDValue)
        {
            ConfigurationAndID currentConfigAndID = configurationAndIDList[0];

            List<ConfigurationAndID> resultConfigurationAndIDList = new List<ConfigurationAndID>();
            resultConfigurationAndIDList.Add(currentConfigAndID);

            int highestIDOfResultConfigurationAndIDList = currentConfigAndID.ID;

            for (int i = 1; i < configurationAndIDList.Count; i++)
            {
                ConfigurationAndID configurationAndID = configurationAndIDList[i];
                if (highestIDOfResultConfigurationAndIDList < configurationAndID.ID)
                {
                    resultConfigurationAndIDList.Add(configurationAndID);
                    highestIDOfResultConfigurationAndIDList = configurationAndID.ID;
                }
            }

            highestIDValue = highestIDOfResultConfigurationAndIDList;

            return resultConfigurationAndIDList;
        }

        /// <summary>
        /// Applies the same strictly increasing ID filter as the overload above, but returns the
        /// ConfigAndTime of each kept entry and does not report the highest ID. Example: IDs 3, 1,
        /// 5 return the values from the entries with IDs 3 and 5.
        /// </summary>
        private List<ConfigurationValueAndTimes<BaseValue>> ReturnListWithValidConfiguration(List<ConfigurationAndID> configurationAndIDList)
        {
            ConfigurationAndID currentConfigAndID = configurationAndIDList[0];

            List<ConfigurationValueAndTimes<BaseValue>> resultConfigurationList = new List<ConfigurationValueAndTimes<BaseValue>>();
            ConfigurationValueAndTimes<BaseValue> configAndTime = currentConfigAndID.ConfigAndTime;
            resultConfigurationList.Add(configAndTime);

            int highestIDOfResultConfigurationAndIDList = currentConfigAndID.ID;

            for (int i = 1; i < configurationAndIDList.Count; i++)
            {
                ConfigurationAndID configurationAndID = configurationAndIDList[i];
                if (highestIDOfResultConfigurationAndIDList < configurationAndID.ID)
                {
                    ConfigurationValueAndTimes<BaseValue> configAndTimeForConfigAndID = configurationAndID.ConfigAndTime;
                    resultConfigurationList.Add(configAndTimeForConfigAndID);
                    highestIDOfResultConfigurationAndIDList = configurationAndID.ID;
                }
            }

            return resultConfigurationList;
        }

        #endregion Private functions
        #region Private functions classes

        /// <summary>
        /// Column and it's corespondents value
        /// </summary>
        private class ColumnAndValue
        {
            private string _ColumnName;
            private byte[] _Value;
            /// <summary>
            /// Position of this column in the list it was built from, as set by
            /// GetTableNameToColumnAndValueDictionary.
            /// </summary>
            private int _ID;

            public ColumnAndValue(string columnName, byte[] value, int id)
            {
                _ColumnName = columnName;
                _Value = value;
                _ID = id;
            }

            /// <summary>
            /// Despite the plural name, this returns the single column name given to the
            /// constructor.
            /// </summary>
            public string ColumnNames
            {
                get { return _ColumnName; }
            }

            public byte[] Value
            {
                get { return _Value; }
            }

            public int ID
            {
                get { return _ID; }
            }
        }

        /// <summary>
        /// Column and it's corespondents values
        /// </summary>
        private class ColumnAndValues
        {
            private string _ColumnName;
            private List<byte[]> _ValueList;

            public ColumnAndValues(string columnName, List<byte[]> valueList)
            {
                _ColumnName = columnName;
                _ValueList = valueList;
            }

            public string ColumnNames
            {
                get { return _ColumnName; }
            }

            public List<byte[]> ValueList
            {
                get { return _ValueList; }
            }
        }

        #endregion Private functions classes
        #region Classes used for Insert dynamic history values into the database

        private class HistoryDataTableColumnsAndValues
        {
            private const string _paramName = "p";

            protected StringBuilder _InsertColumnNames;
            protected List<string> _ColumnParams;
            protected List<string> _UpdateColumnNames;

            /// <summary>
            /// Stays null until the setter assigns it.
            /// </summary>
            protected string _IndexTableName;

            public HistoryDataTableColumnsAndValues()
            {
                _InsertColumnNames = new StringBuilder();
                _ColumnParams = new List<string>();
                _UpdateColumnNames = new List<string>();
            }

            public StringBuilder InsertColumnNames
            {
                get
                {
                    return _InsertColumnNames;
                }
                set
                {
                    _InsertColumnNames = value;
                }
            }

            public List<string> UpdateColumnNames
            {
                get
                {
                    return _UpdateColumnNames;
                }
                set
                {
                    _UpdateColumnNames = value;
                }
            }

            /// <summary>
            /// Auto-property that stays 0 until set; the constructor does not initialise it.
            /// </summary>
            public int NumOfColumnsInTable
            {
                get;
                set;
            }

            public string IndexTableName
            {
                get
                {
                    return _IndexTableName;
                }
                set
                {
                    _IndexTableName = value;
                }
            }

            /// <summary>
            /// Returns the placeholder as written in SQL text; GetParamName returns the same name
            /// without "@", the form this class's code passes to AddParameter elsewhere.
            /// </summary>
            public string GetColumnParam(int columnNum)
            {
                return "@" + _paramName + columnNum.ToString();
            }

            public string GetParamName(int columnNum)
            {
                return _paramName + columnNum.ToString();
            }
        }

        private partial class HistoryRegularDataTableColumnsAndValues : HistoryDataTableColumnsAndValues
        {
            private List<List<float>> _Values;

            public HistoryRegularDataTableColumnsAndValues()
                : base()
            {
                _Values = new List<List<float>>();
            }

            public List<List<float>> Values
            {
                get
                {
                    return _Values;
                }
                set
                {
                    _Values = value;
                }
            }
        }

        private class HistoryHarmonicDataTableColumnsAndValue : HistoryDataTableColumnsAndValue
        {
            private List<string> _StrValues;

            private List<short> _ID;

            private List<byte[]> _ByteArrayValues;

            public HistoryHarmonicDataTableColumnsAndValue()
                : base()
            {
                _StrValues = new List<string>();
                _ID = new List<short>();
                _ByteArrayValues = new List<byte[]>();
            }

            public List<string> StrValues
            {
                get { return _StrValues; }
                set { _StrValues = value; }
            }

            public List<short> IDList
            {
                get { return _ID; }
                set { _ID = value; }
            }

            public List<byte[]> ByteArrayValues
            {
                get
                {
                    return _ByteArrayValues;
                }
                set
                {
                    _ByteArrayValues = value;
                }
            }

            /// <summary>
            /// Builds two SQL fragments from _StrValues, one for an insert value list and one for
            /// an update SET list. Each value is written verbatim, so it must already be a valid
            /// SQL literal; null becomes NULL. Example: values ["1.5", null] with update columns
            /// ["H1","H2"] give ",1.5,NULL" and "H1 = 1.5,H2 = NULL". _UpdateColumnNames needs at
            /// least as many entries as _StrValues.
            /// </summary>
            public void GetInsertValuesStringAndUpdateStringForRow(out string insertValuesString, out string updateColumnsAndValuesString)
            {
                StringBuilder insertVals = new StringBuilder();
                StringBuilder updateColumnsAndValues = new StringBuilder();

                int _NumOfColumnsVal = _StrValues.Count;

                for (int i = 0; i < _NumOfColumnsVal; i++)
                {
                    string val = _StrValues[i];
                    if (val != null)
                    {
                        // Every value carries a leading comma, so the insert string starts with a
                        // comma and is meant to follow earlier values in the same VALUES list.
                        insertVals.Append("," + val);
                        updateColumnsAndValues.Append(_UpdateColumnNames[i] + " = " + val + ",");
                    }
                    else
                    {
                        insertVals.Append(",NULL");
                        updateColumnsAndValues.Append(_UpdateColumnNames[i] + " = NULL,");
                    }
                }

                insertValuesString = insertVals.ToString();

                string updateValsStr = updateColumnsAndValues.ToString();

                // Cuts the trailing comma from the update list. With no values, the string is
                // empty and Substring(0, -1) throws ArgumentOutOfRangeException.
                updateColumnsAndValuesString = updateValsStr.Substring(0, updateValsStr.Length - 1);
            }
        }
        #endregion Classes used for Insert dynamic history values into the database
        #endregion Server Administrator Functions
    }
}

/*
 * Reads and deletes rows of the Map_Providers table in PostgreSQL and builds the text of
 * event-filter conditions to be appended to an existing SQL WHERE clause. The map provider methods
 * each open their own PostgreSQLDataAgent from ConnectionString, run one statement and close it,
 * so they share no state between calls. The filter builders work in layers: the Add helpers each
 * append one fragment that starts with " AND (" to a StringBuilder, the per-group loop ANDs these
 * fragments and wraps the group in parentheses, and the outer builders OR the groups together and
 * prefix the whole with " AND (". Every fragment must begin with " AND " because the group step
 * rewrites exactly those first five characters.
 */
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Map;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using TelroLor;
using FENROBEX.Data;
using Npgsql;
using System.Data.SQLite;
using System.Data.Common;
using System.Text;
using System.Globalization;

namespace FENROBEX.Server.DataBase.ServerDAL
{
    public partial class FENROBEXPostgreSQLServerDAL : FENROBEXServerDAL
    {
        /// <summary>
        /// Returns the provider for one map code, or null when no row matches; if several rows
        /// match, each row builds a new MapProvider and the last one read is returned.
        /// </summary>
        public override FENROBEX.Data.Map.MapProvider GetMapProvider(string mapCode)
        {
            // The code is put inside a quoted SQL literal, so EscapeSqlLiteral doubles any single
            // quote first to keep the literal closed in the right place.
            String sqlQuery = @"SELECT Status,License FROM Map_Providers WHERE Map_Code = '" + EscapeSqlLiteral(mapCode) + "';";
            bool isEnable = false;
            String license = null;
            FENROBEX.Data.Map.MapProvider mapProvider = null;

            FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery selectQuery =
                        new FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery(sqlQuery);

            // The using block disposes the agent, and the finally below closes the connection
            // whether or not reading throws.
            using (FENROBEX.Server.DataBase.DBFramework.DataAgents.PostgreSQLDataAgent dataAgent =
                new FENROBEX.Server.DataBase.DBFramework.DataAgents.PostgreSQLDataAgent(this.ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            // Column 0 is Status as selected above; GetBoolean expects the column
                            // to hold a boolean.
                            isEnable = reader.GetBoolean(0);
                            // License may be NULL in the table; GetString would throw on DBNull,
                            // so the check leaves license as null instead.
                            if (!DBNull.Value.Equals(reader[1]))
                            {
                                license = reader.GetString(1);
                            }

                            mapProvider = new MapProvider(mapCode, isEnable, license);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }

            return mapProvider;
        }

        /// <summary>
        /// Returns every provider, or only the enabled ones when isOnlyEnable is true; an empty
        /// list, never null, comes back when no row matches.
        /// </summary>
        public override List<MapProvider> GetMapProviders(bool isOnlyEnable)
        {
            String sqlQuery;
            if (isOnlyEnable)
            {
                // true.ToString() yields "True", which PostgreSQL reads as its boolean TRUE
                // literal, so the filter is Status = True.
                sqlQuery = @"SELECT Map_Code,Status,License FROM Map_Providers WHERE Status = " + true.ToString();
            }
            else
            {
                sqlQuery = @"SELECT Map_Code,Status,License FROM Map_Providers";
            }

            bool isEnable;
            String license;
            FENROBEX.Data.Map.MapProvider mapProvider;
            List<MapProvider> mapProviders = new List<FENROBEX.Data.Map.MapProvider>();

            FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery selectQuery =
                        new FENROBEX.Server.DataBase.DBFramework.Queries.SelectQuery(sqlQuery);

            using (FENROBEX.Server.DataBase.DBFramework.DataAgents.PostgreSQLDataAgent dataAgent =
                new FENROBEX.Server.DataBase.DBFramework.DataAgents.PostgreSQLDataAgent(this.ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            String mapCode = reader.GetString(0);
                            isEnable = reader.GetBoolean(1);
                            // license is declared outside the loop, so it is reset to null on a
                            // NULL row; without the else branch a row with no license would carry
                            // the previous row's license.
                            if (!DBNull.Value.Equals(reader[2]))
                            {
                                license = reader.GetString(2);
                            }
                            else
                            {
                                license = null;
                            }

                            mapProvider = new MapProvider(mapCode, isEnable, license);
                            mapProviders.Add(mapProvider);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }

            return mapProviders;
        }

        /// <summary>
        /// Deletes every Map_Providers row whose Map_Code equals the given code after quote
        /// escaping; no row matching is not an error.
        /// </summary>
        public override void RemoveMapProvider(string mapCode)
        {
            FENROBEX.Server.DataBase.DBFramework.Queries.ScriptQuery scriptQuery = new ScriptQuery(@"DELETE FROM Map_Providers WHERE Map_Code = '" + EscapeSqlLiteral(mapCode) + "'");

            using (FENROBEX.Server.DataBase.DBFramework.DataAgents.PostgreSQLDataAgent dataAgent =
                new FENROBEX.Server.DataBase.DBFramework.DataAgents.PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.ExecuteNonQuery(scriptQuery);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. a'b
        /// becomes a''b; a null value gives null back through the null-conditional call.
        /// </summary>
        private static String EscapeSqlLiteral(String value)
        {
            return value?.Replace("'", "''");
        }


        // returens string builder in format that can be added to the EV_Events filter
        // the format is: " AND (XXX.a BETWEEN ... OR XXX.a BETWEEN... OR ... YYY.a IN (... OR XXX.b BETWEEN ...
        // our filter data structure is: list of FilterGroup, where filter group is a list of filters and a correlation (second flag - not used)
        // this function goes over the filter group list and bulid a query that OR the groups
        // for each filter in the group is take the appropriate fileds from the filter group
        // e.g.
        // if the data supplied for "class filter lis adn value list is: min1-max1, min1-max2, val1, val2" and the filter anme is CLASSS
        // the query built for these filters  is "CLASSS BETWEEN [min1] AND [max1] OR CLASSS BETWEEN [min2] AND [max2] OR CLASSS IN (XXX,YYY))"
        private StringBuilder BuildPQFiltersQuery(FENROBEX.Data.Events.Filters.FiltersGroupContainer eventFilterContainer)
        {
            StringBuilder filterQuery = new StringBuilder(); // this is the query - all joined by or
            // Each group produces its own AND-joined condition; groups that add no fragment are
            // skipped, so they do not create an empty "()" term.
            foreach (FENROBEX.Data.Events.FiltersGroup activeFilterGroup in eventFilterContainer.FilterGroups)
            {
                StringBuilder oneFilterGroupQP = new StringBuilder();

                // The as cast gives null when the group holds no filter of that kind or one of
                // another class, and the filter is then left out.
                FENROBEX.Data.Events.Filters.ChannelsFilter ch = activeFilterGroup.GetFilter(FilterTypeEnum.ChannelVoltageChannels) as FENROBEX.Data.Events.Filters.ChannelsFilter;
                if (ch != null)
                {
                    HashSet<int> activeChanns = ch.GetChannels();
                    String channelQueryStr = null;

                    foreach (var activeCh in activeChanns)
                    {
                        // Each channel gets its own AND clause, so a row must carry every selected
                        // channel in one of CH_a to CH_d; e.g. channels {2,5} give " AND (CH_a =2
                        // OR ... CH_d =2)  AND (CH_a =5 OR ... CH_d =5) ".
                        channelQueryStr = channelQueryStr + " AND (CH_a =" + activeCh + " OR CH_b =" + activeCh + " OR CH_c =" + activeCh + " OR CH_d =" + activeCh + ") ";
                    }
                    // With an empty channel set channelQueryStr stays null, and appending a null
                    // string adds nothing to the builder.
                    oneFilterGroupQP.Append(channelQueryStr);
                }
                FENROBEX.Data.Events.Filters.DeviationFilter dev = activeFilterGroup.GetFilter(FilterTypeEnum.DEVIATION) as FENROBEX.Data.Events.Filters.DeviationFilter;
                if (dev != null)
                {
                    List<FENROBEX.Data.Events.Filters.MinMaxPair<float>> minMaxValueList = dev.MinMaxValueList;
                    List<float> valueList = dev.ValueList;
                    int filterValuesCounter = minMaxValueList.Count + valueList.Count;
                    // The counter passed is the total of ranges plus single values, which
                    // AddFilterQuery uses to know where to place the closing parentheses.
                    AddFilterQuery<float>(oneFilterGroupQP, "Deviation", minMaxValueList, valueList, filterValuesCounter);

                }

                // Duration is built inline rather than through AddFilterQuery because the bounds
                // are PQZTimeSpan values written as their TicksTelroLor number, and single values
                // are written as "Duration = x" terms joined by OR instead of an IN list.
                FENROBEX.Data.Events.Filters.DurationFilter dur = activeFilterGroup.GetFilter(FilterTypeEnum.DurationMilliseconds) as FENROBEX.Data.Events.Filters.DurationFilter;
                if (dur != null)
                {
                    List<FENROBEX.Data.Events.Filters.MinMaxPair<PQZTimeSpan>> durMinMaxList = dur.MinMaxValueList;
                    List<PQZTimeSpan> durValueList = dur.ValueList;
                    int filterValuesCounter = durMinMaxList.Count + durValueList.Count;
                    // counter runs across both loops, so only the very last term, range or value,
                    // appends the closing ")"; e.g. one range and one value give " AND (Duration
                    // BETWEEN a AND b OR Duration = c)".
                    int counter = 0;
                    if (filterValuesCounter > 0)
                    {
                        oneFilterGroupQP.Append(" AND (");
                    }
                    foreach (MinMaxPair<PQZTimeSpan> item in durMinMaxList)
                    {
                        oneFilterGroupQP.Append("Duration BETWEEN " + item.MinValue.TicksTelroLor + " AND " + item.MaxValue.TicksTelroLor);

                        counter++;
                        if (counter < filterValuesCounter)
                            oneFilterGroupQP.Append(" OR ");
                        else
                            oneFilterGroupQP.Append(")");

                    }
                    foreach (PQZTimeSpan item in durValueList)
                    {
                        oneFilterGroupQP.Append("Duration = " + item.TicksTelroLor);
                        counter++;
                        if (counter < filterValuesCounter)
                            oneFilterGroupQP.Append(" OR ");
                        else
                            oneFilterGroupQP.Append(")");
                    }

                }
                FENROBEX.Data.Events.Filters.ConfigIDFilter eventConfigID = activeFilterGroup.GetFilter(FilterTypeEnum.EventAssociatedProfileID) as FENROBEX.Data.Events.Filters.ConfigIDFilter;
                if (eventConfigID != null)
                {
                    List<FENROBEX.Data.Events.Filters.MinMaxPair<int>> minMaxValueList = eventConfigID.MinMaxValueList;
                    List<int> valueList = eventConfigID.ValueList;
                    int filterValuesCounter = minMaxValueList.Count + valueList.Count;

                    // Profile IDs use the generic helper with the Event_Configuration_ID column,
                    // giving e.g. " AND (Event_Configuration_ID BETWEEN 1 AND 4 OR
                    // Event_Configuration_ID IN (9))".
                    AddFilterQuery<int>(oneFilterGroupQP, "Event_Configuration_ID", minMaxValueList, valueList, filterValuesCounter);

                }

                FENROBEX.Data.Events.Filters.PhasesFilter phasesFilter = activeFilterGroup.GetFilter(FilterTypeEnum.AffectedPhase) as FENROBEX.Data.Events.Filters.PhasesFilter;
                if (phasesFilter != null)
                {
                    // Phases is matched as one exact byte value with no parentheses; it still
                    // starts with " AND " so the group rewrite below works when it is the first
                    // fragment.
                    byte bytePhases = phasesFilter.Phases.BytePhases;
                    oneFilterGroupQP.Append(" AND Phases = " + bytePhases);

                }
                FENROBEX.Data.Events.Filters.UserTagFilter userTag = activeFilterGroup.GetFilter(FilterTypeEnum.USER_TAG) as FENROBEX.Data.Events.Filters.UserTagFilter;
                if (userTag != null)
                {
                    List<FENROBEX.Data.Events.Filters.MinMaxPair<byte>> minMaxValueList = userTag.MinMaxValueList;
                    List<byte> valueList = userTag.ValueList;
                    int filterValuesCounter = minMaxValueList.Count + valueList.Count;
                    AddFilterQuery<byte>(oneFilterGroupQP, "UserTag", minMaxValueList, valueList, filterValuesCounter);
                }
                FENROBEX.Data.Events.Filters.FeederFilter feederFilter = activeFilterGroup.GetFilter(FilterTypeEnum.Feeder) as FENROBEX.Data.Events.Filters.FeederFilter;
                if (feederFilter != null)
                {
                    List<FENROBEX.Data.Events.Filters.MinMaxPair<uint>> minMaxValueList = feederFilter.FeedersMinMaxRanges;
                    IReadOnlyCollection<uint> valueList = feederFilter.FeedersSet;
                    int filterValuesCounter = minMaxValueList.Count + valueList.Count;

                    // Feeder ranges and values are tested against three columns, a match in any of
                    // Feeder_a, Feeder_b or Feeder_c being enough.
                    String filterAName = "Feeder_a";
                    String filterBName = "Feeder_b";
                    String filterCName = "Feeder_c";

                    AddFeederOrNetworkFilter<uint>(oneFilterGroupQP, minMaxValueList, valueList, filterAName, filterBName, filterCName, filterValuesCounter);
                }
                FENROBEX.Data.Events.Filters.NetworkFilter networkFilter = activeFilterGroup.GetFilter(FilterTypeEnum.Network) as FENROBEX.Data.Events.Filters.NetworkFilter;
                if (networkFilter != null)
                {
                    List<FENROBEX.Data.Events.Filters.MinMaxPair<uint>> minMaxValueList = networkFilter.NetworkMinMaxRanges;
                    IReadOnlyCollection<uint> valueList = networkFilter.NetworkSet;
                    int filterValuesCounter = minMaxValueList.Count + valueList.Count;

                    // Network filters use the same three-column form as feeders, over the
                    // Network_a to Network_c columns.
                    String filterAName = "Network_a";
                    String filterBName = "Network_b";
                    String filterCName = "Network_c";

                    AddFeederOrNetworkFilter<uint>(oneFilterGroupQP, minMaxValueList, valueList, filterAName, filterBName, filterCName, filterValuesCounter);
                }

                // The common filters are appended last, so they share this group's AND chain with
                // the filters above.
                AddCommonFiltersQuery(oneFilterGroupQP, activeFilterGroup);

                if (oneFilterGroupQP.Length > 0)
                {
                    // Replacing the first five characters " AND " with "(" turns the leading AND
                    // into the group's opening parenthesis; e.g. " AND (Class IN (1)) AND Phases =
                    // 3" becomes "((Class IN (1)) AND Phases = 3", and the appended ") OR " closes
                    // the group.
                    oneFilterGroupQP.Replace(" AND ", "(", 0, 5);
                    oneFilterGroupQP.Append(") OR ");
                    filterQuery.Append(oneFilterGroupQP);
                }
            }


            if (filterQuery.Length > 0)
            {
                filterQuery.Insert(0, " AND (");
                // The trailing " OR " of the last group is turned into the closing ")" of the
                // outer parenthesis opened by the insert; e.g. two groups G1 and G2 give " AND
                // ((G1) OR (G2))", and no groups with fragments give an empty builder.
                filterQuery.Replace(" OR ", ")", filterQuery.Length - 4, 4);
            }

            return filterQuery;
        }


        // the functionality is the same as the function BuildPQFiltersQuery except that it filter only common filters of the events and does not include PQ filter
        // our filter data structure is: list of FilterGroup, where filter group is a list of filters and a correlation (second flag - not used)
        // this function goes over the filter group list and bulid a query that OR the groups
        // e.g. 
        // if the data supplied for "class filter lis adn value list is: min1-max1, min1-max2, val1, val2" and the filter anme is CLASSS
        // the query built for these filters  is "CLASSS BETWEEN [min1] AND [max1] OR CLASSS BETWEEN [min2] AND [max2] OR CLASSS IN (XXX,YYY))"
        private StringBuilder BuildSystemFiltersQuery(FENROBEX.Data.Events.Filters.FiltersGroupContainer eventFilterContainer)
        {
            StringBuilder filterQuery = new StringBuilder(); // this is the query - all joined by or


            // Same grouping and wrapping as BuildPQFiltersQuery, but each group contributes only
            // the common filters from AddCommonFiltersQuery.
            foreach (FENROBEX.Data.Events.FiltersGroup activeFilterGroup in eventFilterContainer.FilterGroups)
            {
                StringBuilder oneFilterGroupSystem = new StringBuilder();

                AddCommonFiltersQuery(oneFilterGroupSystem, activeFilterGroup);

                // A group whose common filters are all absent or empty adds nothing, and the
                // Replace below would otherwise act on an empty builder.
                if (oneFilterGroupSystem.Length > 0)
                {
                    oneFilterGroupSystem.Replace(" AND ", "(", 0, 5);
                    oneFilterGroupSystem.Append(") OR ");
                    filterQuery.Append(oneFilterGroupSystem);
                }
            }


            if (filterQuery.Length > 0)
            {
                filterQuery.Insert(0, " AND (");
                // As in BuildPQFiltersQuery, the last " OR " becomes the closing ")", giving for
                // one group e.g. " AND (((Severity IN (2))))".
                filterQuery.Replace(" OR ", ")", filterQuery.Length - 4, 4);
            }

            return filterQuery;
        }

        /// <summary>
        /// Appends the filters shared by both builders: class, severity, system and device index,
        /// status and generated-by; each adds its own " AND (...)" fragment only when it holds at
        /// least one range or value.
        /// </summary>
        private void AddCommonFiltersQuery(StringBuilder filterQuery, FiltersGroup filterGroup)
        {
            FENROBEX.Data.Events.Filters.ClassFilter cl = filterGroup.GetFilter(FilterTypeEnum.EventClass) as FENROBEX.Data.Events.Filters.ClassFilter;
            if (cl != null)
            {
                List<FENROBEX.Data.Events.Filters.MinMaxPair<ushort>> minMaxValueList = cl.MinMaxValueList;
                List<ushort> valueList = cl.ValueList;
                int filterValuesCounter = minMaxValueList.Count + valueList.Count;
                AddFilterQuery<ushort>(filterQuery, "Class", minMaxValueList, valueList, filterValuesCounter);
            }

            FENROBEX.Data.Events.Filters.SeverityFilter sev = filterGroup.GetFilter(FilterTypeEnum.SEVERITY) as FENROBEX.Data.Events.Filters.SeverityFilter;
            if (sev != null)
            {
                List<FENROBEX.Data.Events.Filters.MinMaxPair<byte>> minMaxValueList = sev.MinMaxValueList;
                List<byte> valueList = sev.ValueList;
                int filterValuesCounter = minMaxValueList.Count + valueList.Count;
                AddFilterQuery<byte>(filterQuery, "Severity", minMaxValueList, valueList, filterValuesCounter);
            }
 
            FENROBEX.Data.Events.Filters.SystemIndexFilter systIndexFilter = filterGroup.GetFilter(FilterTypeEnum.SYSTEM_INDEX) as FENROBEX.Data.Events.Filters.SystemIndexFilter;
            if (systIndexFilter != null)
            {
                List<FENROBEX.Data.Events.Filters.MinMaxPair<long>> minMaxValueList = systIndexFilter.MinMaxValueList;
                List<long> valueList = systIndexFilter.ValueList;
                int filterValuesCounter = minMaxValueList.Count + valueList.Count;
                // The ID columns are qualified with the Ev_Events table name, so the surrounding
                // query is expected to select from Ev_Events, where a bare ID could be ambiguous.
                AddFilterQuery<long>(filterQuery, "Ev_Events.ID", minMaxValueList, valueList, filterValuesCounter);

            }

            FENROBEX.Data.Events.Filters.DeviceIndexFilter devIndexFilter = filterGroup.GetFilter(FilterTypeEnum.DEVICE_INDEX) as FENROBEX.Data.Events.Filters.DeviceIndexFilter;
            if (devIndexFilter != null)
            {
                List<FENROBEX.Data.Events.Filters.MinMaxPair<long>> minMaxValueList = devIndexFilter.MinMaxValueList;
                List<long> valueList = devIndexFilter.ValueList;
                int filterValuesCounter = minMaxValueList.Count + valueList.Count;
                AddFilterQuery<long>(filterQuery, "Ev_Events.DeviceID", minMaxValueList, valueList, filterValuesCounter);
            }
   
            FENROBEX.Data.Events.Filters.EventStatusFilter eventStatusFilter = filterGroup.GetFilter(FilterTypeEnum.EventStatusIndex) as FENROBEX.Data.Events.Filters.EventStatusFilter;
            if (eventStatusFilter != null)
            {
                List<FENROBEX.Data.Events.Filters.MinMaxPair<byte>> minMaxValueList = eventStatusFilter.MinMaxValueList;
                List<byte> valueList = eventStatusFilter.ValueList;
                int filterValuesCounter = minMaxValueList.Count + valueList.Count;
                AddFilterQuery<byte>(filterQuery, "EventStatus", minMaxValueList, valueList, filterValuesCounter);             
            }

            FENROBEX.Data.Events.Filters.GeneratedByFilter generatedByFilter = filterGroup.GetFilter(FilterTypeEnum.EventGeneratedBy) as FENROBEX.Data.Events.Filters.GeneratedByFilter;
            if (generatedByFilter != null)
            {
                // GeneratedBy holds text, so it is handled inline with quoted, escaped values and
                // has no range part.
                List<String> valueList = generatedByFilter.ValueList;

                int filterValuesCounter = valueList.Count;
                int counter = 0;
                if (filterValuesCounter > 0)
                {
                    filterQuery.Append(" AND (");
                    // The opening quote of the first value is written here, and each value after
                    // it is separated by "','"; e.g. values a and b give " AND (GeneratedBy IN
                    // ('a','b'))".
                    filterQuery.Append("GeneratedBy IN ('");
                }
                foreach (String item in valueList)
                {
                    filterQuery.Append(EscapeSqlLiteral(item));
                    counter++;
                    if (counter < filterValuesCounter)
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
        
        /// <summary>
        /// Appends " AND (" then each range as "name BETWEEN min AND max" joined by OR, then the
        /// single values as one "name IN (...)" list; filterValuesCounter must equal the two list
        /// counts added, since the closing parentheses are placed when counter reaches it.
        /// </summary>
        private void AddFilterQuery<T>(StringBuilder filterQuery, String filterName, List<FENROBEX.Data.Events.Filters.MinMaxPair<T>> minMaxValueList, List<T> valueList, int filterValuesCounter)
        {
            int counter = 0;
            // When both lists are empty nothing at all is written, so the caller's builder is
            // unchanged and no empty "()" appears.
            if (filterValuesCounter > 0)
            {
                filterQuery.Append(" AND (");
            }
            foreach (FENROBEX.Data.Events.Filters.MinMaxPair<T> item in minMaxValueList)
            {
                // Invariant culture keeps the SQL numeric format fixed, e.g. a float 1.5 is
                // written "1.5" and not with a comma under a culture that uses one.
                filterQuery.Append(filterName + " BETWEEN " + Convert.ToString(item.MinValue, CultureInfo.InvariantCulture) + " AND " + Convert.ToString(item.MaxValue, CultureInfo.InvariantCulture));
                counter++;
                // A range that is the last term closes the group with ")"; otherwise OR leads into
                // the next range or into the IN list.
                if (counter < filterValuesCounter)
                    filterQuery.Append(" OR ");
                else
                    filterQuery.Append(")");

            }
            // The IN list opens only when single values remain after the ranges; e.g. range 1-3
            // with values 5 and 6 gives " AND (Class BETWEEN 1 AND 3 OR Class IN (5,6))".
            if (counter < filterValuesCounter)
                filterQuery.Append(filterName + " IN (");
            foreach (T item in valueList)
            {
                filterQuery.Append(Convert.ToString(item, CultureInfo.InvariantCulture));
                counter++;
                if (counter < filterValuesCounter)
                    filterQuery.Append(",");
                else
                    filterQuery.Append("))");
            }
        }

        /// <summary>
        /// Appends one fragment that matches a range or value against any of three columns; e.g.
        /// range 1-5 with values {7,9} gives " AND (A BETWEEN 1 AND 5 OR B BETWEEN 1 AND 5 OR C
        /// BETWEEN 1 AND 5 OR A IN (7,9) OR B IN (7,9) OR C IN (7,9))" with the given column names.
        /// </summary>
        private void AddFeederOrNetworkFilter<T>(StringBuilder filterQuery, List<FENROBEX.Data.Events.Filters.MinMaxPair<T>> minMaxValueList, IReadOnlyCollection<T> valueList, String filterAName, String filterBName, String filterCName, int filterValuesCounter)
        {
            int counter = 0;
            if (filterValuesCounter > 0)
            {
                filterQuery.Append(" AND (");
            }
            foreach (FENROBEX.Data.Events.Filters.MinMaxPair<T> item in minMaxValueList)
            {
                filterQuery.Append(filterAName + " BETWEEN " + item.MinValue + " AND " + item.MaxValue);
                filterQuery.Append(" OR ");
                filterQuery.Append(filterBName + " BETWEEN " + item.MinValue + " AND " + item.MaxValue);
                filterQuery.Append(" OR ");
                filterQuery.Append(filterCName + " BETWEEN " + item.MinValue + " AND " + item.MaxValue);

                counter++;
                // After the three BETWEEN terms of a range, OR joins the next term; the last
                // range, when no values follow, closes the fragment's parenthesis.
                if (counter < filterValuesCounter)
                    filterQuery.Append(" OR ");
                else
                    filterQuery.Append(")");

            }
            StringBuilder aValueListQuery = null;
            StringBuilder bValueListQuery = null;
            StringBuilder cValueListQuery = null;
            // The three IN lists are created only when values remain; when the value list is not
            // empty the counter is always below the total here, so the builders exist before the
            // loop below uses them.
            if (counter < filterValuesCounter)
            {
                aValueListQuery = new StringBuilder();
                bValueListQuery = new StringBuilder();
                cValueListQuery = new StringBuilder();

                aValueListQuery.Append(filterAName + " IN (");
                bValueListQuery.Append(filterBName + " IN (");
                cValueListQuery.Append(filterCName + " IN (");
            }
            foreach (T item in valueList)
            {
                // The same value goes into all three lists, which are kept separate so each column
                // gets its own complete IN (...) term.
                aValueListQuery.Append(item);
                bValueListQuery.Append(item);
                cValueListQuery.Append(item);
                counter++;
                if (counter < filterValuesCounter)
                {
                    aValueListQuery.Append(",");
                    bValueListQuery.Append(",");
                    cValueListQuery.Append(",");
                }
                else
                {
                    aValueListQuery.Append(")");
                    bValueListQuery.Append(")");
                    cValueListQuery.Append(")");
                }
            }

            // The lists are joined with OR and the extra ")" closes the parenthesis opened by "
            // AND (" at the start, since the value lists close only their own IN parentheses.
            if (aValueListQuery != null)
            {
                filterQuery.Append(aValueListQuery + " OR " + bValueListQuery + " OR " + cValueListQuery);
                filterQuery.Append(")");
            }
        }

        /// <summary>
        /// Writes one identical condition into two builders at once, ranges as BETWEEN terms and
        /// single values as "name = value", all joined by OR in one " AND (...)" group per builder;
        /// the counter, shared across both loops, must reach filterValuesCounter on the last term
        /// so that both builders get their closing ")".
        /// </summary>
        private void AddPQAndSystemFilterQuery<T>(StringBuilder PQFilterQuery, StringBuilder systemFilterQuery, String filterName, List<FENROBEX.Data.Events.Filters.MinMaxPair<T>> minMaxValueList, List<T> valueList, int filterValuesCounter)
        {
            int counter = 0;
            if (filterValuesCounter > 0)
            {
                PQFilterQuery.Append(" AND (");
                systemFilterQuery.Append(" AND (");
            }
            foreach (FENROBEX.Data.Events.Filters.MinMaxPair<T> item in minMaxValueList)
            {
                PQFilterQuery.Append(filterName + " BETWEEN " + item.MinValue + " AND " + item.MaxValue);
                systemFilterQuery.Append(filterName + " BETWEEN " + item.MinValue + " AND " + item.MaxValue);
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
            foreach (T item in valueList)
            {
                PQFilterQuery.Append(filterName + " = " + item);
                systemFilterQuery.Append(filterName + " = " + item);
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
    }
}

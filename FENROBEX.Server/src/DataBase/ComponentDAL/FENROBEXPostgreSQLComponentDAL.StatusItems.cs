/*
 * Keeps per-parameter status tables in PostgreSQL, where each table holds one row per item with
 * Items as primary key, a Status string and optional AdditionalFields, and StatusMapTable records
 * which parameter maps to which table. InsertStatusItemIntoMapTable creates a status table and its
 * mapping row, and BuildStatusCache later reads StatusMapTable back into _statusCache and
 * _tableNumberOfColumnsStatusCache. The other methods each open their own PostgreSQLDataAgent, run
 * the statements they build, and close it, mostly bracketing the work with _connectionCounter
 * increments and decrements. Lookups that compare many names load them into a session temporary
 * table on one open connection and transaction, query it, then drop it. Text values placed inside
 * SQL literals go through EscapeSqlLiteral first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using System.Data.Common;

using FENROBEX.Server.DataBase.DBFramework.DataAgents;

using FENROBEX.Data.File;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Data.FileProcess;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Server.DataBase.ComponentDAL
{
    /// <summary>
    /// Component Data Layer for PostgreSQL
    /// </summary>
    public partial class FENROBEXPostgreSQLComponentDAL : FENROBEXLocalComponentDAL
    {
        #region FENROBEXLocalComponentDAL overridden functions

        /// <summary>
        /// Stores the StatusItem to the Database
        /// </summary>
        /// <param name="statusItem"></param>
        protected override List<StatusItem> InsertStatusItemsIntoItemsTable(List<StatusItem> statusItemsList, TableNameAndColumnName tableNameAndColumnName)
        {
            // The returned list is a new list holding the same item references as the input. An
            // empty input returns an empty list and makes no database call.
            List<StatusItem> tempList = new List<StatusItem>();
            if (statusItemsList.Count > 0)
            {
                //Parameters.
                List<string> items = new List<string>();
                List<string> status = new List<string>();
                List<string> additionalField = new List<string>();
                List<ScriptQuery> queries = new List<ScriptQuery>();
                string query;

                // Builds three parallel lists, so index i in each list belongs to the i-th status
                // item; the multi-value parameters rely on this matching order.
                foreach (var statusItem in statusItemsList)
                {
                    items.Add(statusItem.ItemName);
                    status.Add(statusItem.Status);
                    additionalField.Add(statusItem.FieldString);
                }
                // A single INSERT is written once with three multi-value parameters. Because Items
                // is the table's primary key (see InsertStatusItemIntoMapTable), a name that
                // already exists makes PostgreSQL reject the insert.
                query = "INSERT INTO " + tableNameAndColumnName.TableName + "(Items, Status, " + "AdditionalFields) VALUES (@item,@status,@additionalField)";
                // Every input item is returned, since nothing here filters the list; a failed
                // insert surfaces as an exception instead.
                tempList.AddRange(statusItemsList);
                ScriptQuery scriptQuery = new ScriptQuery(query);
                scriptQuery.AddMultiValueParameter("item", DBDataType.String, 0, items);
                scriptQuery.AddMultiValueParameter("status", DBDataType.String, 0, status);
                scriptQuery.AddMultiValueParameter("additionalField", DBDataType.String, 0, additionalField);

                queries.Add(scriptQuery);
                //Connection Counter is to count how many connections are being used.
                _connectionCounter++;
                // The using block disposes the agent as soon as the statement finishes.
                using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                    dataAgent.ExecuteNonQuery(queries);
                _connectionCounter--;
            }
           
            return tempList;
        }

        /// <summary>
        /// Update the Status of a Status Item
        /// </summary>
        /// <param name="statusItem"></param>
        protected override void UpdateStatusItemInItemsTable(StatusItem statusItem, TableNameAndColumnName tableNameAndColumnName)
        {
            //prepare query
            ScriptQuery scriptQuery = new ScriptQuery(("UPDATE " + tableNameAndColumnName.TableName + " SET Status = '" + EscapeSqlLiteral(statusItem.Status) + "' WHERE Items = '" + EscapeSqlLiteral(statusItem.ItemName) + "'").ToString());
            //Connection Counter is to count how many connections are being used.
            _connectionCounter++;
            
            
            // Only Status changes and AdditionalFields is left as stored. Items is the primary
            // key, so at most one row matches, and a name that is absent updates nothing without
            // raising an error.
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                dataAgent.ExecuteNonQuery(scriptQuery);
            _connectionCounter--;
        }

        /// <summary>
        /// Delete the Status from StatusDatabase
        /// </summary>
        /// <param name="statusItem"></param>
        protected override void DeleteStatusItemInItemsTable(StatusItem statusItem, TableNameAndColumnName tableNameAndColumnName)
        {
            //prepare query
            ScriptQuery scriptQuery = new ScriptQuery(("DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Items = '" + EscapeSqlLiteral(statusItem.ItemName) + "'").ToString());
            //Connection Counter is to count how many connections are being used.
            _connectionCounter++;
           
            // Deletes the row with this name whatever its current status.
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                dataAgent.ExecuteNonQuery(scriptQuery);
            _connectionCounter--;
        }
        /// <summary>
        /// Bulk form of the delete, removing every listed name in one statement through an IN list.
        /// </summary>
        protected override void DeleteStatusItemInItemsTable(IEnumerable<StatusItem> statusItem, TableNameAndColumnName tableNameAndColumnName)
        {
            // Names are escaped here, before joining, so quotes inside a name cannot end the
            // literal early.
            var items = statusItem.Select(x => EscapeSqlLiteral(x.ItemName));

            // Builds the IN list in three steps: for names a and b'c, Join gives a','b''c, and the
            // two quote additions turn it into 'a','b''c'. With no items the result is '', so the
            // statement becomes IN ('') and matches only an empty name.
            string conf = string.Join("','", items);
            conf = conf.Insert(0, "'");
            conf = conf + "'";

            //prepare query
            ScriptQuery scriptQuery = new ScriptQuery("DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Items IN (" + conf + ")");
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                dataAgent.ExecuteNonQuery(scriptQuery);
        }
        /// <summary>
        /// Only a MappingStatusParameter adds statements; for any other parameter type the query
        /// list stays empty when it is passed to the agent.
        /// </summary>
        protected override void InsertStatusItemIntoMapTable(MappingParameterBase parameter, TableNameAndColumnName tableNameAndColumnName)
        {
            ScriptQuery scriptQuery;
            List<ScriptQuery> queries = new List<ScriptQuery>();
            string filteredTablequeries = string.Empty;
            //Prepare the first Query.
            if (parameter is MappingStatusParameter)
            {
                Data.MappingStatusParameter statusParameter = ((Data.MappingStatusParameter)parameter);
                // IF NOT EXISTS lets this run again for a table that already exists. The primary
                // key on Items is what makes duplicate inserts and the single-row updates
                // elsewhere behave as described. PostgreSQL rejects any item name longer than 100
                // characters.
                scriptQuery = new ScriptQuery("CREATE TABLE IF NOT EXISTS " + tableNameAndColumnName.TableName +
                    " (Items varchar(100), Status varchar(40), AdditionalFields varchar, CONSTRAINT PK_" + tableNameAndColumnName.TableName + " PRIMARY KEY (Items)); ");
               queries.Add(scriptQuery);

                // The mapping row stores the enum name of TableType, which BuildStatusCache parses
                // back with Enum.TryParse. ON CONFLICT (ParameterName) DO NOTHING keeps the first
                // mapping for a parameter name, and PostgreSQL accepts that clause only when
                // ParameterName has a unique index or constraint.
                scriptQuery = new ScriptQuery("INSERT INTO StatusMapTable(ParameterName, TableType, TableName) VALUES ('" +
                    EscapeSqlLiteral(statusParameter.TableName) + "','" + statusParameter.TableType.ToString() + "','" + EscapeSqlLiteral(tableNameAndColumnName.TableName) + "')" +
                    " ON CONFLICT (ParameterName) DO NOTHING");
                // Both statements go to the agent in one call, and the list order makes the table
                // exist before its mapping row is written.
                queries.Add(scriptQuery);

            }


            //Connection Counter is to count how many connections are being used.
            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                dataAgent.ExecuteNonQuery(queries);
            _connectionCounter--;
        }

        /// <summary>
        /// Returns the StatusItems that have given Status Item Names
        /// </summary>
        /// <param name="statusItemsNames">Names of the Items to be retrieved</param>
        /// <returns></returns> 
        protected override List<StatusItem> GetStatusItemsByName(List<string> statusItemsNames, TableNameAndColumnName tableNameAndColumnName)
        {
            // Below this limit the names become a parameterised IN list; at or above it they are
            // loaded into a temporary table and joined.
            int MAX_NUM = MAX_CONF_NUM_IN_SINGLE_INSERT;
            List<StatusItem> returnList = new List<StatusItem>();

            // This path needs at least one name. With an empty list and a positive limit, the
            // builder stays empty and Remove is called with start index -1, which throws
            // ArgumentOutOfRangeException.
            if (MAX_NUM > statusItemsNames.Count)
            {
                //Add parameters.
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < statusItemsNames.Count; i++)
                {
                    // For three names this appends "@items0,@items1,@items2," and the next step
                    // trims the trailing comma.
                    stringBuilder.Append("@items").Append(i).Append(",");
                }
                string queryPart = stringBuilder.Remove(stringBuilder.Length - 1, 1).ToString();

                // Placeholder i matches parameter "items" + i, added in the loop below, so both
                // loops must run over the same count.
                SelectQuery selectQuery = new SelectQuery(("SELECT * FROM " + tableNameAndColumnName.TableName + " WHERE Items IN (" + queryPart + ")").ToString());
                for (int i = 0; i < statusItemsNames.Count; i++)
                {
                    selectQuery.AddParameter("items" + i.ToString(), statusItemsNames[i]);
                }

                //Connection Counter is to count how many connections are being used.
                _connectionCounter++;
                // The connection is opened explicitly because the reader needs it to stay open
                // while rows are read. The finally block closes and disposes it on both success
                // and failure.
                PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
                List<StatusItem> statusItems = new List<StatusItem>();
                dataAgent.OpenConnection();
                try
                {
                    using (DbDataReader dbDataReader = dataAgent.ExecuteReader(selectQuery))
                    {
                        //Prepare Ordinals for Parameters
                        int itemColOrd = dbDataReader.GetOrdinal("Items");
                        int statusColOrd = dbDataReader.GetOrdinal("Status");
                        int statusFieldOrd = dbDataReader.GetOrdinal("AdditionalFields");

                        //Retrieve All fields
                        while (dbDataReader.Read())
                        {
                            string itemName = dbDataReader.GetString(itemColOrd);
                            String status = dbDataReader.GetString(statusColOrd);
                            string fieldString = null;
                            // AdditionalFields may be NULL and then stays null in the StatusItem.
                            // Items and Status are read with GetString, which expects non-null
                            // values.
                            if (!DBNull.Value.Equals(dbDataReader[statusFieldOrd]))
                            {
                                fieldString = dbDataReader.GetString(statusFieldOrd);
                            }
                            var item = new StatusItem(itemName, status, fieldString);

                            statusItems.Add(item);
                        }
                    }

                    // Returning inside try still runs the finally block, so the connection is
                    // closed before the caller receives the list.
                    return statusItems;
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();
                    _connectionCounter--;
                }
            }
            else{
                //Join operation is more faster than IN operation!

                List<ScriptQuery> queries = new List<ScriptQuery>();

                // The temporary table exists only in this database session. For that reason,
                // creating it, filling it and the join all run through one ExecuteReader call on
                // the same open connection inside one transaction.
                ScriptQuery scriptQuery = new ScriptQuery("CREATE TEMP TABLE TempTable(Items varchar(100));");
                queries.Add(scriptQuery);

                scriptQuery = new ScriptQuery("INSERT INTO TempTable (Items) VALUES (@Items);");
                queries.Add(scriptQuery);
                // The parameter is added after the query object was put in the list. The list
                // holds a reference to that same object, so the parameter still applies when the
                // list runs.
                scriptQuery.AddMultiValueParameter("Items", DBDataType.String, 0, statusItemsNames);

                // The join returns an Items column from both tables. The join condition makes both
                // hold the same value, so whichever one GetOrdinal("Items") picks gives the same
                // name. Unlike the IN path, a name repeated in the input appears once per repeat
                // in the result, because TempTable has no key.
                scriptQuery = new ScriptQuery("SELECT * FROM " + tableNameAndColumnName.TableName + " INNER JOIN TempTable ON TempTable.Items = " + tableNameAndColumnName.TableName + ".Items");
                queries.Add(scriptQuery);

                using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                {
                    dataAgent.OpenConnection();
                    dataAgent.BeginTransaction();
                    using (DbDataReader dbDataReader = dataAgent.ExecuteReader(queries))
                    {
                        int itemColOrd = dbDataReader.GetOrdinal("Items");
                        int statusColOrd = dbDataReader.GetOrdinal("Status");
                        int statusFieldOrd = dbDataReader.GetOrdinal("AdditionalFields");

                        while (dbDataReader.Read())
                        {
                            string itemName = dbDataReader.GetString(itemColOrd);
                            String status = dbDataReader.GetString(statusColOrd);
                            string fieldString = null;
                            if (!DBNull.Value.Equals(dbDataReader[statusFieldOrd]))
                            {
                                fieldString = dbDataReader.GetString(statusFieldOrd);
                            }
                            var item = new StatusItem(itemName, status, fieldString);

                            returnList.Add(item);
                        }
                    }
                    // Dropping the table frees its name. If it stayed, a later CREATE TEMP TABLE
                    // TempTable on the same session would fail because the table already exists.
                    scriptQuery = new ScriptQuery("DROP TABLE TempTable");
                    dataAgent.ExecuteNonQuery(scriptQuery);
                    dataAgent.CommitTransaction();
                }
            }
            return returnList;
        }

        /// <summary>
        /// Counts rows whose name ends with the extension, since the pattern has a leading % but no
        /// trailing one. ".xml" matches "in/a.xml" but not "in/a.xml.bak". Only quotes are escaped,
        /// so % or _ inside the extension still act as LIKE wildcards.
        /// </summary>
        protected override int GetStatusItemsNumberWithSpecificExtension(string fileExtension, TableNameAndColumnName tableNameAndColumnName)
        {
            int returnValue = 0;

            SelectQuery scriptQuery = new SelectQuery(("SELECT COUNT(*) FROM " + tableNameAndColumnName.TableName + " WHERE Items LIKE '%" + EscapeSqlLiteral(fileExtension) + "'").ToString());

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader dbDataReader = dataAgent.ExecuteReader(scriptQuery))
                {
                    // COUNT(*) yields one row; the guard leaves the result at 0 if no row is read.
                    if (dbDataReader.Read())
                    {
                        returnValue = dbDataReader.GetInt32(0);

                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Get the Items from given list which does not exist in Status Items
        /// </summary>
        /// <param name="statusItemsList">List of item path to be checked</param>
        /// <returns>Path of the items which dont exist</returns>
        protected override List<string> GetItemsThatDoNotExist(List<string> statusItemsList, TableNameAndColumnName tableNameAndColumnName)
        {
            // Returns the input names that have no row in the status table, using a temporary
            // table and EXCEPT.
            List<string> returnList = new List<string>();

            string tempNames = string.Empty;
            // An empty input returns an empty list without opening a connection.
            if (statusItemsList.Count > 0)
            {
                List<ScriptQuery> queries = new List<ScriptQuery>();
                ScriptQuery scriptQuery = new ScriptQuery("CREATE TEMP TABLE StatusTemp(Items varchar(100)); ");
                queries.Add(scriptQuery);

                //10 100 0.07
                //15 200 0.10
                //20 300 0.12
                //30 1K 0.28
                //40 2.5K 0.51
                //50 5K 1.0
                //If item count is less than threshold use union insert if not use single inserts.
                if (statusItemsList.Count < 40)
                {
                    // For a, b and c this builds "INSERT INTO StatusTemp SELECT 'a' UNION SELECT
                    // 'b' UNION SELECT 'c'". UNION removes duplicates, so repeated names are
                    // stored once.
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append("INSERT INTO StatusTemp SELECT ");
                    int unionCount = statusItemsList.Count;
                    int tempCount = 0;
                    foreach (string path in statusItemsList)
                    {
                        stringBuilder.Append("'" + EscapeSqlLiteral(path) + "'");
                        tempCount++;
                        // The separator is added after every name except the last, so the
                        // statement never ends in a dangling UNION SELECT.
                        if (tempCount != unionCount)
                            stringBuilder.Append(" UNION SELECT ");
                    }
                    scriptQuery = new ScriptQuery(stringBuilder.ToString());
                    queries.Add(scriptQuery);
                }
                else
                {
                    // Larger inputs are passed as one multi-value parameter. This path keeps
                    // duplicate names in the temporary table.
                    List<string> items = new List<string>();
                    foreach (string path in statusItemsList)
                    {
                        items.Add(path);
                    }

                    scriptQuery = new ScriptQuery("INSERT INTO StatusTemp VALUES (@itemName)");
                    scriptQuery.AddMultiValueParameter("itemName", DBDataType.String, 0, items);
                    queries.Add(scriptQuery);
                }

                // EXCEPT without ALL returns each missing name once, whichever insert branch
                // filled StatusTemp. Names are compared as exact strings against Items.
                scriptQuery = new ScriptQuery("SELECT * FROM StatusTemp EXCEPT SELECT Items FROM " + tableNameAndColumnName.TableName);
                queries.Add(scriptQuery);

                //Connection Counter is to count how many connections are being used.
                _connectionCounter++;
                // One connection and transaction cover the create, insert, select and drop, so
                // every statement sees the same session-scoped StatusTemp.
                PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                try
                {
                    using (DbDataReader dbDataReader = dataAgent.ExecuteReader(queries))
                    {
                        string tempName = string.Empty;
                        while (dbDataReader.Read())
                        {
                            tempName = dbDataReader.GetString(0);
                            returnList.Add(tempName);
                        }

                    }
                    // Drops StatusTemp before the commit in finally, so the same session can
                    // create it again on a later call.
                    scriptQuery = new ScriptQuery("DROP TABLE StatusTemp");
                    dataAgent.ExecuteNonQuery(scriptQuery);
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    dataAgent.CommitTransaction();
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();
                    _connectionCounter--;
                }
            }

            return returnList;
        }
        /// <summary>
        /// Same EXCEPT lookup as the string overload, but it maps the missing names back to the
        /// caller's StatusItem objects.
        /// </summary>
        protected override List<StatusItem> GetItemsThatDoNotExist(List<StatusItem> statusItemsList, TableNameAndColumnName tableNameAndColumnName)
        {
            List<StatusItem> itemsList = new List<StatusItem>();
            if (statusItemsList.Count > 0)
            {
                Dictionary<string, StatusItem> tempDict = new Dictionary<string, StatusItem>();
                string tempNames = string.Empty;
                foreach (StatusItem item in statusItemsList)
                {
                    // Dictionary.Add throws ArgumentException when two items share an ItemName, so
                    // input names must be unique before any database work starts.
                    tempDict.Add(item.ItemName, item);
                } 

                tempNames = string.Empty;
                List<ScriptQuery> queries = new List<ScriptQuery>();
                ScriptQuery scriptQuery = new ScriptQuery("CREATE TEMP TABLE StatusTemp(Items varchar(100)); ");
                queries.Add(scriptQuery);

                //10 100 0.07
                //15 200 0.10
                //20 300 0.12
                //30 1K 0.28
                //40 2.5K 0.51
                //50 5K 1.0
                //If item count is less than threshold use union insert if not use single inserts.
                if (statusItemsList.Count < 40)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append("INSERT INTO StatusTemp SELECT ");
                    int unionCount = statusItemsList.Count;
                    int tempCount = 0;
                    foreach (StatusItem item in statusItemsList)
                    {
                        // Doubles quotes inline, in the same way EscapeSqlLiteral does, before the
                        // name is placed in a literal.
                        string tempName = item.ItemName.Replace("'", "''");
                        stringBuilder.Append("'" + tempName + "'");
                        tempCount++;
                        if (tempCount != unionCount)
                            stringBuilder.Append(" UNION SELECT ");
                    }
                    scriptQuery = new ScriptQuery(stringBuilder.ToString());
                    queries.Add(scriptQuery);
                }
                else
                {
                    // Item names are copied into a plain string list to serve as the multi-value
                    // parameter.
                    List<string> items = new List<string>();
                    foreach (StatusItem statusItem in statusItemsList)
                    {
                        items.Add(statusItem.ItemName);
                    }

                    scriptQuery = new ScriptQuery("INSERT INTO StatusTemp VALUES (@itemName)");
                    scriptQuery.AddMultiValueParameter("itemName", DBDataType.String, 0, items);
                    queries.Add(scriptQuery);
                }
                  // Returns each name that is in StatusTemp but not in the status table, with
                  // duplicates removed.
                  scriptQuery = new ScriptQuery("SELECT * FROM StatusTemp EXCEPT SELECT Items FROM " + tableNameAndColumnName.TableName);
                  queries.Add(scriptQuery);

                //Connection Counter is to count how many connections are being used.
                _connectionCounter++;
                PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                try
                {
                    using (DbDataReader dbDataReader = dataAgent.ExecuteReader(queries))
                    {
                        string tempName = string.Empty;
                        while (dbDataReader.Read())
                        {
                            tempName = dbDataReader.GetString(0);
                            // Every name returned comes from StatusTemp, which was filled from
                            // this input, so the key is present in tempDict and the original
                            // object is returned.
                            StatusItem tempStatusItem = tempDict[tempName];
                            itemsList.Add(tempStatusItem);

                        }

                    }
                    // Frees the StatusTemp name in this session before the transaction is
                    // committed.
                    scriptQuery = new ScriptQuery("DROP TABLE StatusTemp");
                    dataAgent.ExecuteNonQuery(scriptQuery);
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    dataAgent.CommitTransaction();
                    dataAgent.CloseConnection();
                    dataAgent.Dispose();
                    _connectionCounter--;
                }
            }
            return itemsList;
        }
        /// <summary>
        /// Returns Status Items With Specific Status
        /// </summary>
        /// <param name="status">Status of the Items that will be retrieved</param>
        /// <returns></returns>
        protected override List<StatusItem> GetStatusItemByStatus(string status, TableNameAndColumnName tableNameAndColumnName)
        {
            //Prepare query
            SelectQuery scriptQuery = new SelectQuery(("SELECT * FROM " + tableNameAndColumnName.TableName + " WHERE Status = '" + EscapeSqlLiteral(status) + "';").ToString());

            //Connection Counter is to count how many connections are being used.
            _connectionCounter++;
            // The connection is opened inside try so the finally block also covers a failed open.
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            StatusItem tempStatusItem = null;

            List<StatusItem> statusItems = new List<StatusItem>();
            try
            {
                dataAgent.OpenConnection();
                using (DbDataReader dbDataReader = dataAgent.ExecuteReader(scriptQuery))
                {
                    //Prepare Ordinals for Parameters
                    int itemColOrd = dbDataReader.GetOrdinal("Items");
                    int statusColOrd = dbDataReader.GetOrdinal("Status");
                    int statusFieldOrd = dbDataReader.GetOrdinal("AdditionalFields");
                    // These hold the current row's values and are overwritten on every row.
                    string itemName = string.Empty;
                    String itemStatus = string.Empty;

                    //Retrieve all rows
                    while (dbDataReader.Read())
                    {
                        string fieldString = null;
                        // A NULL AdditionalFields gives a StatusItem with a null field string.
                        if (!DBNull.Value.Equals(dbDataReader[statusFieldOrd]))
                        {
                            fieldString = dbDataReader.GetString(statusFieldOrd);
                        }
                        itemName = dbDataReader.GetString(itemColOrd);
                        itemStatus = dbDataReader.GetString(statusColOrd);
                        tempStatusItem = new StatusItem(itemName, itemStatus, fieldString);

                        statusItems.Add(tempStatusItem);
                    }
                }

                // May return an empty list when no row has this status; the finally block still
                // closes the connection.
                return statusItems;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
        }
        /// <summary>
        /// Deletes by name alone and sends the same statement as the single-item
        /// DeleteStatusItemInItemsTable.
        /// </summary>
        protected override void RemoveStatusItemByName(StatusItem statusItem, TableNameAndColumnName tableNameAndColumnName)
        {
            //Prepare query
            ScriptQuery scriptQuery = new ScriptQuery(("DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Items = '" + EscapeSqlLiteral(statusItem.ItemName) + "'").ToString());

            //Connection Counter is to count how many connections are being used.
            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                dataAgent.ExecuteNonQuery(scriptQuery);
            _connectionCounter--;
        }

        /// <summary>
        /// Remove the items which hold given status
        /// </summary>
        /// <param name="status">Status Of the Items</param>
        protected override void RemoveStatusItemByStatus(string status, TableNameAndColumnName tableNameAndColumnName)
        {
            //prepare query
            ScriptQuery scriptQuery = new ScriptQuery(("DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Status = '" + EscapeSqlLiteral(status) + "'").ToString());

            //Connection Counter is to count how many connections are being used.
            _connectionCounter++;
            // Removes every row with this exact status; if none match, nothing changes.
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                dataAgent.ExecuteNonQuery(scriptQuery);
            _connectionCounter--;
        }

        protected override void RemoveStatusItemByStatusAndName(StatusItem statusItem, TableNameAndColumnName tableNameAndColumnName)
        {
            //prepare query
            ScriptQuery scriptQuery = new ScriptQuery(("DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Status = '" + EscapeSqlLiteral(statusItem.Status) + "' AND Items = '" + EscapeSqlLiteral(statusItem.ItemName) + "'").ToString());

            //Connection Counter is to count how many connections are being used.
            _connectionCounter++;
            // A row is removed only when both values match, so an item stored under a different
            // status is kept.
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                dataAgent.ExecuteNonQuery(scriptQuery);
            _connectionCounter--;
        }
        /// <summary>
        /// Deletes rows whose status is in the given set, filtered by how the name relates to the
        /// extension and, optionally, a folder text.
        /// </summary>
        protected override void RemoveStatusItemByStatusAndExtension(string fileExtension, string customFolder, string[] statuses, TableNameAndColumnName tableNameAndColumnName, bool isRemoveOtherFileExtensions)
        {
            // The statuses Processed and Failed become 'Processed','Failed'. An empty array gives
            // '' and so matches only an empty status.
            string conf = string.Join("','", statuses.Select(EscapeSqlLiteral));
            conf = conf.Insert(0, "'");
            conf = conf + "'";
            string queryStr;
            // With ".csv" and stored names in/a.csv, in/b.txt and in/c.csv.bak: the true branch
            // deletes only in/b.txt, because it keeps any name containing ".csv" anywhere. The
            // false branch deletes only in/a.csv, because it needs ".csv" at the end.
            if (isRemoveOtherFileExtensions)
            {
                // When a folder is given, only names that contain that text anywhere are
                // candidates for deletion.
                if (customFolder != null)
                    queryStr = "DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Status IN (" + conf + ") AND Items LIKE '%" + EscapeSqlLiteral(customFolder) + "%' "
                        + "AND Items NOT LIKE '%" + EscapeSqlLiteral(fileExtension) + "%'";
                else
                    queryStr = "DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Status IN (" + conf + ") AND Items NOT LIKE '%" + EscapeSqlLiteral(fileExtension) + "%'";
            }
            else
            {
                queryStr = "DELETE FROM " + tableNameAndColumnName.TableName + " WHERE Status IN (" + conf + ") AND Items LIKE '%" + EscapeSqlLiteral(fileExtension) + "'";
            }

            // The status set and patterns are fixed now; the statement runs as one DELETE.
            ScriptQuery scriptQuery = new ScriptQuery(queryStr);

            //Connection Counter is to count how many connections are being used.
            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                dataAgent.ExecuteNonQuery(scriptQuery);
            _connectionCounter--;
        }
        /// <summary>
        /// Removes every row but keeps the table and its StatusMapTable entry, so the mapping stays
        /// usable.
        /// </summary>
        protected override void ClearStatusItemTable(TableNameAndColumnName tableNameAndColumnName)
        {
            //Prepare Query
            ScriptQuery scriptQuery = new ScriptQuery(("DELETE FROM " + tableNameAndColumnName.TableName).ToString());

            //Connection Counter is to count how many connections are being used.
            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                dataAgent.ExecuteNonQuery(scriptQuery);
            _connectionCounter--;
        }

        public override void ClearStatusItemTables(List<MappingStatusParameter> mappingStatusParameters)
        {

            //Prepare Query
            string queryStr = string.Empty;
            // Tables A and B produce "DELETE FROM A;DELETE FROM B;", which is sent as one script
            // on one connection.
            foreach (Data.MappingStatusParameter statusParameter in mappingStatusParameters)
            {
                queryStr = queryStr + "DELETE FROM " + statusParameter.TableName + ";";
            }

            // Each listed table is emptied but not dropped, and the mapping rows stay in place.
            ScriptQuery scriptQuery = new ScriptQuery(queryStr.ToString());

            //Connection Counter is to count how many connections are being used.
            _connectionCounter++;
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString))
                dataAgent.ExecuteNonQuery(scriptQuery);
            _connectionCounter--;
        }

        /// <summary>
        /// Builds Status Mapping Cache for mappings between Mapping Parameters and Table Names
        /// </summary>
        protected override void BuildStatusCache()
        {

            //Prepare query
            SelectQuery selectQuery = new SelectQuery(("SELECT ParameterName, TableType, TableName FROM StatusMapTable").ToString());
            //Connection Counter is to count how many connections are being used.
            _connectionCounter++;
            // Reads every mapping row and adds entries to the two caches without clearing them
            // first.
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            try
            {
                dataAgent.OpenConnection();

                using (DbDataReader dbDataReader = dataAgent.ExecuteReader(selectQuery))
                {
                    //Retrieve all items
                    while (dbDataReader.Read())
                    {
                        TableType tableType;
                        string columnName = string.Empty;
                        // Columns are read by position, so the indexes must follow the SELECT
                        // order: ParameterName, TableType, TableName.
                        string paramaterName = dbDataReader.GetString(0);
                        string tableTypeString = dbDataReader.GetString(1);
                        string tableName = dbDataReader.GetString(2);

                        // The stored text comes from TableType.ToString() in
                        // InsertStatusItemIntoMapTable, so it parses back to the same enum value.
                        if (!Enum.TryParse(tableTypeString, out tableType))
                        {
                            //parsing wrong, this should never happen.
                            throw new ArgumentException("Wrong Enum");
                        }
                        //We use status cache to use already created objects as key. (this improves performance)
                        MappingParameterBase parameter = GetParameter(tableType, Data.ParameterAttribute.None, paramaterName, -1);
                        // The column name is left empty for status tables; only the table name is
                        // used.
                        TableNameAndColumnName tableNameAndColumnName = new TableNameAndColumnName(tableName, columnName);
                        _statusCache.Add(parameter, tableNameAndColumnName);

                        //Keep track of number of tables mapped to specific column. This is required when deleting a table.
                        int numberOfColumns = 1;
                        // This counts how many parameters share one table name. Two parameters
                        // mapped to table T give T the value 2. The first occurrence is set to
                        // 1, because TryGetValue finds nothing.
                        if (_tableNumberOfColumnsStatusCache.TryGetValue(tableName, out numberOfColumns))
                        {
                            numberOfColumns++;
                        }
                        else
                        {
                            numberOfColumns = 1;
                        }
                        // The indexer adds the table name on its first occurrence and overwrites
                        // the count afterwards.
                        _tableNumberOfColumnsStatusCache[tableName] = numberOfColumns;
                    }

                } 
                // The finally block closes the connection on this return as well as after an
                // exception.
                return;
            }
            catch
            {
                throw;
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
        }
        /// <summary>
        /// Splits the file list by whether a file's name matches an item already marked Processed
        /// or ProcessedWithWarning. The method returns the unmatched files and puts the matched
        /// ones in alreadyExistFileList.
        /// </summary>
        protected override IEnumerable<FileInfo> GetItemsThatDoNotProcessed(IEnumerable<FileInfo> fileList, TableNameAndColumnName tableNameAndColumnName, out List<FileInfo> alreadyExistFileList)
        {
            var statusItemsList = new List<string>();
            var fileInfoNotInItemsList = new List<FileInfo>();
           
            // The out list is assigned before any database work, as C# requires on each normal
            // return.
            alreadyExistFileList = new List<FileInfo>();
            
            // Statuses are stored as enum names, so the two literals are produced from the
            // FileProcessStatus values.
            SelectQuery scriptQuery = new SelectQuery("SELECT Items FROM " + tableNameAndColumnName.TableName + " WHERE Status = '"
                + FileProcessStatus.Processed.ToString() + "' OR Status = '" + FileProcessStatus.ProcessedWithWarning.ToString() + "'");

            //Connection Counter is to count how many connections are being used.
            _connectionCounter++;
            PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(this.ConnectionString);
            dataAgent.OpenConnection();
            try
            {
                using (DbDataReader dbDataReader = dataAgent.ExecuteReader(scriptQuery))
                {
                    string tempName = string.Empty;
                    //Retrieve all rows and find all existed items that processed either with status Processed or ProcessedWithWarning

                    while (dbDataReader.Read())
                    {
                        tempName = dbDataReader.GetString(0);
                        // Path.GetFileName drops the directory part, so stored "in/x/a.csv"
                        // matches a FileInfo named "a.csv" in any folder.
                        statusItemsList.Add(Path.GetFileName(tempName));
                    }
                }
                //Find all Items that do not exist in file system
                foreach (var file in fileList)
                {
                    string fileName = file.Name;
                    // List.Contains scans the whole list for each file, so the work grows with
                    // files times processed rows.
                    if (statusItemsList.Contains(fileName))
                    {
                        alreadyExistFileList.Add(file);
                    }
                    else
                    {
                        fileInfoNotInItemsList.Add(file);
                    }
                }

                return fileInfoNotInItemsList;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                dataAgent.CloseConnection();
                dataAgent.Dispose();
                _connectionCounter--;
            }
        }
        #endregion FENROBEXLocalDAL overridden functions

        /// <summary>
        /// Doubles single quotes so a value can be placed inside an SQL string literal.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            // Turns it's into it''s, which PostgreSQL reads back as it's inside a literal. A null
            // value stays null, and string concatenation then inserts it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}

/*
 * Stores and reads task results, their file attachments, line and electric diagram records, and
 * map providers in PostgreSQL. Each method creates its own PostgreSQLDataAgent from
 * ConnectionString, builds a ScriptQuery or SelectQuery, and either runs it or maps the returned
 * rows onto domain objects. Results live in Tasks_Results, and attachments live in
 * Tasks_Results_Attach keyed by the ResultID that InsertTaskResult gets back from the database.
 * The readers that join these two tables get one row per attachment and fold those rows into a
 * single FENROBEXTaskResult. RemoveTask deletes attachments, then results, then the task row, all
 * inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.PQZxml;
using FENROBEX.Server.Common.Tasks;
using FENROBEX.Server.DataBase.DBFramework.DataAgents;
using FENROBEX.Server.DataBase.DBFramework.Queries;
using FENROBEX.Data.Map;


namespace FENROBEX.Server.DataBase.ServerDAL
{
    public partial class FENROBEXPostgreSQLServerDAL : FENROBEXServerDAL
    {

        #region Implementation Functions

        /// <summary>
        /// Writes one Tasks_Results row and reads its generated id back in the same script. It then
        /// writes one Tasks_Results_Attach row per attachment, each pointing at that id, and
        /// returns the id. The method returns -1 when the insert script yields no row.
        /// </summary>
        public override long InsertTaskResult(FENROBEXTaskResult taskResult, IEnumerable<TaskAttachment> attachments)
        {

            string taskID = taskResult.TaskID.ToString();
            string result = taskResult.ResultStatus.ToString();
            // The selected components and tags are stored as XML, which GetTaskResult and the
            // other readers turn back into objects with TaskXMLUtility.ReadTaskComponentsAndTags.
            string conf = TaskXMLUtility.WriteTaskComponentsAndTags(taskResult.TaskComponentsAndTags, true);
            // Start and end are placed in the SQL text as quoted literals. The readers below read
            // these columns back with GetInt64.
            string taskStart = taskResult.TaskStart.ToString();
            string taskEnd = taskResult.TaskEnd.ToString();
            string message = taskResult.ResultMessage;
            // ResultMessage must not be null here, because Replace is called on it directly.
            message = message.Replace("'", "");
            // Appending SELECT lastval() makes the script return the sequence value that this
            // INSERT just produced on the same connection, so no second lookup is needed to find
            // the new ResultID.
            string query = "INSERT INTO Tasks_Results (TaskID, Result, Components_Conf, TaskStartTime, TaskEndTime, ResultMessage, AdditionalData) VALUES ('" + taskID + "','" + result + "',@conf,'" + taskStart + "','" + taskEnd + "',@message, @additionalData);  SELECT lastval(); ";
            // Keeps -1 if the reader returns no row. Attachment rows built below would then carry
            // ResultID -1.
            long rID = -1;

            // ResultParameters are serialized into the AdditionalData column. ReadResultParameters
            // reverses this when reading.
            string parameters = PQZxmlWriter.WriteParameterAndValueContainer(taskResult.ResultParameters);

            ScriptQuery getResultQuery = new ScriptQuery(query);
            getResultQuery.AddParameter("conf", conf);
            getResultQuery.AddParameter("message", message);
            parameters = parameters.Replace("'", "");
            getResultQuery.AddParameter("additionalData", parameters);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                // The connection is opened explicitly before ExecuteReader, as every reading
                // method here does.
                dataAgent.OpenConnection();
                
                using (DbDataReader reader = dataAgent.ExecuteReader(getResultQuery))
                {
                    while (reader.Read())
                    {
                        // The script yields a single lastval row, so this loop assigns rID exactly
                        // once.
                        rID = reader.GetInt64(0);
                    }
                }
            }
            

            // A null attachment collection skips this block. An empty collection leaves query
            // empty, so the check further down skips the second round trip.
            if (attachments != null)
            {
                query = String.Empty;
                Dictionary<string, string> attachParameters = new Dictionary<string, string>();
                int attachIndex = 0;
                foreach (TaskAttachment attch in attachments)
                {
                    string name = attch.FullPath;
                    string type = attch.AttachedType;
                    string list = String.Empty;
                    // Builds a comma-separated GUID list. For example, components a and b give
                    // "a,b,", and the trailing comma is then cut to "a,b". With no components the
                    // list stays empty.
                    foreach (Guid guid in attch.RelatedComponents)
                    {
                        list = list + guid.ToString() + ",";
                    }
                    if (list.Length > 0)
                        list = list.Substring(0, list.Length - 1);
                    name = name.Replace("'", "");
                    // A null AttachedType is stored as an empty string. FullPath has no null guard
                    // and must be set.
                    type = (type ?? String.Empty).Replace("'", "");
                    list = list.Replace("'", "");
                    // Each attachment gets its own parameter names, such as attachName0 and
                    // attachName1, so all INSERTs can share one script and one parameter set
                    // without names clashing.
                    string nameParam = "attachName" + attachIndex.ToString();
                    string typeParam = "attachType" + attachIndex.ToString();
                    string listParam = "attachList" + attachIndex.ToString();
                    attachIndex++;
                    attachParameters.Add(nameParam, name);
                    attachParameters.Add(typeParam, type);
                    attachParameters.Add(listParam, list);
                    // The new ResultID is written into the SQL text, so every attachment row links
                    // to the result inserted above.
                    query = query + " INSERT INTO Tasks_Results_Attach (ResultID, AttachFullName, AttachType, AttachComponentsList) VALUES ('" + rID.ToString() + "',@" + nameParam + ",@" + typeParam + ",@" + listParam + "); ";
                }

                if (!query.Equals(string.Empty))
                {
                    getResultQuery = new ScriptQuery(query);
                    foreach (KeyValuePair<string, string> attachParameter in attachParameters)
                    {
                        getResultQuery.AddParameter(attachParameter.Key, attachParameter.Value);
                    }
                    // The attachment script runs on a second agent, with no transaction spanning
                    // both steps. If this call throws, the Tasks_Results row written above stays
                    // in place.
                    using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
                    {
                      
                        dataAgent.ExecuteNonQuery(getResultQuery);
                    }
                }
            }

            return rID;
        }

        /// <summary>
        /// Returns every stored result of the task, without attachments, as a list that is empty
        /// when the task has none. taskID must parse as a Guid, otherwise the Guid constructor
        /// throws FormatException before any query runs.
        /// </summary>
        public override IEnumerable<FENROBEXTaskResult> GetTaskResult(string taskID)
        {
            Guid tID = new Guid(taskID);

            // The Guid is formatted again with ToString, so the WHERE clause compares against the
            // same text form that InsertTaskResult writes.
            string query = "SELECT ResultID, Result, Components_Conf, TaskStartTime, TaskEndTime, ResultMessage, AdditionalData FROM Tasks_Results WHERE TaskID = '" + tID.ToString() + "';";

            List<FENROBEXTaskResult> taskResultsList = new List<FENROBEXTaskResult>();
            
            SelectQuery selectQuery = new SelectQuery(query);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            long rID = reader.GetInt64(0);
                            // Result holds the enum name written by InsertTaskResult. Enum.Parse
                            // throws if the column holds a name TaskStatus does not define.
                            TaskStatus result = (TaskStatus)Enum.Parse(typeof(TaskStatus), reader.GetString(1));

                            string conf = reader.GetString(2);
                            long taskStart = reader.GetInt64(3);
                            long taskEnd = reader.GetInt64(4);
                            string message = reader.GetString(5);

                            TaskSelectedComponentsAndTags taskComponentAndTags =
                                TaskXMLUtility.ReadTaskComponentsAndTags(conf);

                            // Column 6 is AdditionalData. A NULL, empty or unparsable value turns
                            // into an empty container rather than an exception.
                            var parameters = ReadResultParameters(reader, 6);

                            FENROBEXTaskResult taskResult = new FENROBEXTaskResult(rID, tID, result, message, taskStart, taskEnd, taskComponentAndTags, parameters);

                            taskResultsList.Add(taskResult);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    // The connection is closed here whether reading succeeded or threw, and the
                    // agent is disposed afterwards by the using block.
                    dataAgent.CloseConnection();
                }
            }

            return taskResultsList;
        }
        /// <summary>
        /// Turns the XML in column index into a parameter container. The method never returns null:
        /// a NULL column, empty text or any exception from the parser all leave the empty container
        /// created first.
        /// </summary>
        private static ConfigurationParameterAndValueContainer ReadResultParameters(DbDataReader reader, int index)
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();

            if (reader.IsDBNull(index))
                return container;

            try
            {
                string text = reader.GetString(index);
                if (string.IsNullOrEmpty(text))
                    return container;

                // If the reader throws, this assignment never happens and the empty container from
                // above is returned.
                container = PQZxmlReader.ReadConfigurationAndValueContainer(text);

            }
            catch (Exception)
            {
            }

            return container;
        }

        /// <summary>
        /// Returns the task's newest result, meaning the one with the largest ResultID, together
        /// with the names of all its attachments. Returns null when the task has no results.
        /// </summary>
        public override FENROBEXTaskResult GetLastTaskResult(string taskID)
        {
            Guid tID =  new Guid(taskID);

            // The LEFT JOIN returns one row per attachment. A result without attachments still
            // appears once, with NULL in AttachFullName.
            string query = "SELECT A.ResultID, Result, Components_Conf, TaskStartTime, TaskEndTime, ResultMessage, AttachFullName, AdditionalData FROM Tasks_Results A LEFT JOIN Tasks_Results_Attach B ON A.ResultID = B.ResultID WHERE A.ResultID = (SELECT MAX(ResultID) FROM Tasks_Results WHERE TaskID = '" + tID.ToString() + "') AND TaskID = '" + tID.ToString() + "'; ";

            FENROBEXTaskResult taskResult = null;

            string name = String.Empty;

            SelectQuery selectQuery = new SelectQuery(query);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            long rID = reader.GetInt64(0);
                            TaskStatus result = (TaskStatus) Enum.Parse(typeof (TaskStatus), reader.GetString(1));

                            string conf = reader.GetString(2);
                            long taskStart = reader.GetInt64(3);
                            long taskEnd = reader.GetInt64(4);
                            string message = reader.GetString(5);
                            // Column 6 is NULL only when the result has no attachments. In that
                            // case name stays empty and no attachment is added.
                            if (!reader.IsDBNull(6))
                            {
                                name = reader.GetString(6);
                            }

                            TaskSelectedComponentsAndTags taskComponentAndTags =
                                TaskXMLUtility.ReadTaskComponentsAndTags(conf);

                            FENROBEXResultAttachment attchment = null;

                            if (!String.IsNullOrEmpty(name))
                                attchment = new FENROBEXResultAttachment(name, null);

                            var additionalData = ReadResultParameters(reader, 7);

                            // All rows carry the same result columns. The first row builds the
                            // object and later rows only add attachments. For example, three
                            // attachments give three rows and one result with three attachments.
                            if (taskResult == null)
                            {
                                taskResult = new FENROBEXTaskResult(rID, tID, result, message, taskStart, taskEnd,
                                    taskComponentAndTags, additionalData);
                            }

                            if (attchment != null)
                            {
                                taskResult.AddAttachment(attchment);
                            }
                        }
                    }
            }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }

            return taskResult;
        }

        /// <summary>
        /// Loads a single result by its id, with its attachment names, using the same join and
        /// row-folding as GetLastTaskResult. Returns null when no row matches.
        /// </summary>
        public override FENROBEXTaskResult GetTaskResultByID(long resultID)
        {
            string query = "SELECT A.ResultID, Result, Components_Conf, TaskStartTime, TaskEndTime, ResultMessage, AttachFullName, AdditionalData FROM Tasks_Results A LEFT JOIN Tasks_Results_Attach B ON A.ResultID = B.ResultID WHERE A.ResultID  = '" + resultID.ToString() + "';";

            FENROBEXTaskResult taskResult = null;

            string name = string.Empty;
            // The query does not select TaskID, so the returned result carries Guid.Empty as its
            // task id.
            Guid tID = Guid.Empty;

            SelectQuery selectQuery = new SelectQuery(query);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            // Overwrites the parameter with the column value. The WHERE clause
                            // makes the two equal.
                            resultID = reader.GetInt64(0);
                            TaskStatus result = (TaskStatus)Enum.Parse(typeof(TaskStatus), reader.GetString(1));

                            string conf = reader.GetString(2);
                            long taskStart = reader.GetInt64(3);
                            long taskEnd = reader.GetInt64(4);
                            string message = reader.GetString(5);
                            if (!reader.IsDBNull(6))
                            {
                                name = reader.GetString(6);
                            }

                            TaskSelectedComponentsAndTags taskComponentAndTags =
                                TaskXMLUtility.ReadTaskComponentsAndTags(conf);

                            FENROBEXResultAttachment attchment = null;

                            if (!String.IsNullOrEmpty(name))
                                attchment = new FENROBEXResultAttachment(name, null);

                            if (taskResult == null)
                            {
                                // AdditionalData is parsed only once, on the first row, because
                                // every joined row repeats the same value.
                                var additionalData = ReadResultParameters(reader, 7);

                                taskResult = new FENROBEXTaskResult(resultID, tID, result, message, taskStart, taskEnd,
                                    taskComponentAndTags, additionalData);
                            }

                            if (attchment != null)
                            {
                                taskResult.AddAttachment(attchment);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }

            return taskResult;
        }

        /// <summary>
        /// Returns the task's results whose time span overlaps the window from startTime to
        /// endTime, each with its attachment names. The collection is empty when nothing overlaps.
        /// </summary>
        public override IEnumerable<FENROBEXTaskResult> GetTaskResultInTime(string taskID, long startTime, long endTime)
        {
            Guid tID = new Guid(taskID);

            // Overlap means starting before the window ends and ending after it starts. For a
            // window of 100 to 200, a result spanning 150 to 250 matches, but one spanning 50 to
            // 100 does not, because 100 is not greater than 100.
            string query =
                "SELECT A.ResultID, Result, Components_Conf, TaskStartTime, TaskEndTime, ResultMessage, AttachFullName, AdditionalData FROM Tasks_Results A LEFT OUTER JOIN Tasks_Results_Attach B ON A.ResultID = B.ResultID " +
                "WHERE TaskID = '" + tID.ToString() + "' AND TaskStartTime <  " + endTime.ToString() +
                " AND TaskEndTime > " + startTime.ToString() + ";";

            // Keyed by ResultID so that the several joined rows of one result collapse into one
            // object, even when rows of different results arrive interleaved.
            Dictionary<long, FENROBEXTaskResult> taskResultsList = new Dictionary<long, FENROBEXTaskResult>();

            SelectQuery selectQuery = new SelectQuery(query);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            long rID = reader.GetInt64(0);
                            TaskStatus result = (TaskStatus)Enum.Parse(typeof(TaskStatus), reader.GetString(1));

                            string conf = reader.GetString(2);
                            long taskStart = reader.GetInt64(3);
                            long taskEnd = reader.GetInt64(4);
                            string message = reader.GetString(5);
                            // name is reset for every row here, because consecutive rows may
                            // belong to different results.
                            string name = string.Empty;
                            FENROBEXResultAttachment attchment = null;

                            if (!reader.IsDBNull(6))
                            {
                                name = reader.GetString(6);
                            }

                            TaskSelectedComponentsAndTags taskComponentAndTags =
                                TaskXMLUtility.ReadTaskComponentsAndTags(conf);

                            if (!string.IsNullOrEmpty(name))
                                attchment = new FENROBEXResultAttachment(name, null);

                            FENROBEXTaskResult taskResult = null;

                            // The first row seen for a ResultID creates and registers the result.
                            // Later rows with that id reuse it and only add their attachment.
                            if (!taskResultsList.TryGetValue(rID, out taskResult))
                            {

                                var additionalData = ReadResultParameters(reader, 7);

                                taskResult = new FENROBEXTaskResult(rID, tID, result, message, taskStart, taskEnd,
                                    taskComponentAndTags, additionalData);
                                taskResultsList.Add(rID, taskResult);
                            }

                            if (attchment != null)
                            {
                                taskResult.AddAttachment(attchment);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }

            // The dictionary's value collection is returned directly, with one entry per distinct
            // ResultID.
            return taskResultsList.Values;
        }

        /// <summary>
        /// Reports whether at least one Tasks_Results row references the task. COUNT always returns
        /// a single row, so count is read once.
        /// </summary>
        public override bool IsTaskHasResults(Guid taskID)
        {
            string query = "SELECT COUNT(TaskID) FROM Tasks_Results WHERE TaskID = '" + taskID.ToString() + "'";
            int count = 0;

            SelectQuery selectQuery = new SelectQuery(query);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            count = reader.GetInt32(0);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }

            return count > 0;
        }

        /// <summary>
        /// Returns the Task_Conf text of the Tasks row with this ID, or null when no such row
        /// exists.
        /// </summary>
        public override string GetTaskAddOnConfiguration(Guid taskID)
        {
            string query = "SELECT Task_Conf FROM Tasks WHERE ID = '" + taskID.ToString() + "';";

            string configurations = null;

            SelectQuery selectQuery = new SelectQuery(query);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                try
                {
                    dataAgent.OpenConnection();
                    using (DbDataReader reader = dataAgent.ExecuteReader(selectQuery))
                    {
                        while (reader.Read())
                        {
                            configurations = reader.GetString(0);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }

            return configurations;
        }

        /// <summary>
        /// Deletes a task together with all its results and their attachment rows, on one
        /// connection and inside one transaction opened before the first query.
        /// </summary>
        public override void RemoveTask(Guid taskID)
        {
            long ResultID = -1;
            string attachmentResult = "SELECT ResultID FROM Tasks_Results WHERE TaskID = '" + taskID.ToString() + "'";
            ScriptQuery selectResult = new ScriptQuery(attachmentResult);
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                // The probe runs inside the transaction and only decides whether the result
                // deletes are added to the script. ResultID ends as the last id read, or -1 when
                // the task has no results.
                using (DbDataReader reader = dataAgent.ExecuteReader(selectResult))
                {
                    // Any ResultID read shows the task has results. All of the task's results
                    // and their attachments are deleted below.
                    while (reader.Read())
                    {
                        ResultID = reader.GetInt64(0);
                    }
                }

                attachmentResult = String.Empty;
                if (ResultID != -1)
                {
                    // Attachments go first because their subquery finds the task's ResultIDs
                    // through Tasks_Results, and the next statement removes those rows.
                    attachmentResult = attachmentResult + "DELETE FROM Tasks_Results_Attach WHERE ResultID IN (SELECT ResultID FROM Tasks_Results WHERE TaskID = @taskID); ";
                    attachmentResult = attachmentResult + "DELETE FROM Tasks_Results WHERE TaskID = @taskID; ";
                }

                // The task row itself is deleted last, whether or not the task had results.
                attachmentResult = attachmentResult + "; DELETE FROM Tasks WHERE ID = '" + taskID.ToString() + "';";


                selectResult = new ScriptQuery(attachmentResult);
                // One taskID parameter serves both result deletes. It is bound even when those
                // statements were left out.
                selectResult.AddParameter("taskID", taskID.ToString());
                dataAgent.ExecuteNonQuery(selectResult);
                // The commit runs only after the whole delete script has executed without
                // throwing.
                dataAgent.CommitTransaction();
            }
        }

        /// <summary>
        /// Deletes one result row and its attachment rows in a single script, inside a transaction.
        /// An id that matches nothing deletes nothing.
        /// </summary>
        public override void RemoveTaskResult(long taskResultID)
        {
            string query = "DELETE FROM Tasks_Results WHERE ResultID = " + taskResultID.ToString() + "; ";

            query = query + "DELETE FROM Tasks_Results_Attach WHERE ResultID = " + taskResultID.ToString() + "; ";
            ScriptQuery selectResult = new ScriptQuery(query);
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                dataAgent.BeginTransaction();
                selectResult = new ScriptQuery(query);
                dataAgent.ExecuteNonQuery(selectResult);
                dataAgent.CommitTransaction();
            }
        }

        /// <summary>
        /// Upserts a line diagram keyed by ID. A second call with the same guid replaces Name, Type
        /// and FilePath instead of failing. ON CONFLICT (ID) needs a unique index or constraint on
        /// ID.
        /// </summary>
        public override void InsertOrUpdateDiagramImage(Guid guidID, string imageName, string imageType, string imagePath)
        {

            string ID = guidID.ToString();

            ScriptQuery query =
                new ScriptQuery(
                    "INSERT INTO Line_Diagrams (ID, Name, Type, FilePath) VALUES (@id,@imageName,@imageType,@imagePath) ON CONFLICT (ID) DO UPDATE SET Name = @imageName, Type = @imageType, FilePath = @imagePath;");
            query.AddParameter("id", ID);
            query.AddParameter("imageName", imageName);
            query.AddParameter("imageType", imageType);
            query.AddParameter("imagePath", imagePath);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Fills three parallel lists, where index i of each list comes from the same Line_Diagrams
        /// row. The file path is not included, and GetDiagramPath fetches it by id. An empty table
        /// gives three empty lists.
        /// </summary>
        public override void GetAllDiagramDetails(out List<string> guidIDList, out List<string> imageNameList, out List<string> imageTypeList)

        {
            guidIDList = (new List<string>());
            imageNameList = (new List<string>());
            imageTypeList = (new List<string>());

            SelectQuery query = new SelectQuery("SELECT ID,Name,Type FROM Line_Diagrams".ToString());


            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        string gdID = reader.GetString(0);
                        string name = reader.GetString(1);
                        string type = reader.GetString(2);


                        guidIDList.Add(gdID);
                        imageNameList.Add(name);
                        imageTypeList.Add(type);

                    }
                }
            }


        }

        /// <summary>
        /// Returns the stored FilePath for the diagram, or null when no row matches.
        /// </summary>
        public override string GetDiagramPath(Guid guidID)
        {
            string ID = guidID.ToString();

            SelectQuery query = new SelectQuery("SELECT FilePath FROM Line_Diagrams WHERE ID = @id".ToString());
            query.AddParameter("ID", ID);

            string pathResult = null;

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        pathResult = reader.GetString(0);
                    }
                }
            }

            return pathResult;
        }

        /// <summary>
        /// Deletes the line diagram row with this id. An unknown id deletes nothing.
        /// </summary>
        public override void DeleteDiagramImage(Guid guidID)
        {
            string ID = guidID.ToString();

            ScriptQuery query = new ScriptQuery("DELETE FROM Line_Diagrams WHERE ID = @id;");
            query.AddParameter("id", ID);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// With a non-empty name this upserts the whole electric diagram record. With a null or
        /// empty name it only updates Type and FilePath of an existing row, keeping its stored
        /// Name. If no row has that id, nothing is written.
        /// </summary>
        public override void InsertOrUpdateElectricDiagram(Guid guidID, string diagramName, string diagramType, string diagramPath)
        {
            {
                string ID = guidID.ToString();

                ScriptQuery query;
                if (!String.IsNullOrEmpty(diagramName))
                {
                    query =
                        new ScriptQuery(
                            "INSERT INTO Electric_Diagrams (ID, Name, Type, FilePath) VALUES (@id,@diagramName,@diagramType,@diagramPath)  ON CONFLICT (ID) DO UPDATE SET Name = @diagramName, Type = @diagramType, FilePath = @diagramPath;");
                    query.AddParameter("diagramName", diagramName);
                }
                else
                {
                    query =
                        new ScriptQuery(
                            "UPDATE Electric_Diagrams SET Type = @diagramType, FilePath = @diagramPath WHERE ID = @id;");
                }


                query.AddParameter("id", ID);
                query.AddParameter("diagramType", diagramType);
                query.AddParameter("diagramPath", diagramPath);
                using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
                {
                    dataAgent.ExecuteNonQuery(query);
                }
            }
        }

        /// <summary>
        /// Like GetAllDiagramDetails, but rows whose Name is NULL are skipped, so the three lists
        /// stay parallel and only contain named diagrams.
        /// </summary>
        public override void GetAllElectricDiagramsDetails(out List<string> guidIDList, out List<string> diagramNamesList, out List<string> diagramTypesList)
        {
            guidIDList = new List<string>();
            diagramNamesList = new List<string>();
            diagramTypesList = new List<string>();

            SelectQuery query = new SelectQuery("SELECT ID,Name,Type FROM Electric_Diagrams".ToString());

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        string gdID = reader.GetString(0);

                        // Only Name is checked for NULL. Type is read with GetString, so a NULL
                        // Type in a named row would throw.
                        if (!reader.IsDBNull(1))
                        {
                            string name = reader.GetString(1);
                            string type = reader.GetString(2);


                            guidIDList.Add(gdID);
                            diagramNamesList.Add(name);
                            diagramTypesList.Add(type);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Returns the electric diagram's FilePath, or null when no row matches.
        /// </summary>
        public override string GetElectricDiagramPath(Guid guidID)
        {
            string ID = guidID.ToString();

            SelectQuery query =
                new SelectQuery("SELECT FilePath FROM Electric_Diagrams WHERE ID = @id".ToString());
            query.AddParameter("ID", ID);

            string pathResult = null;

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.OpenConnection();
                using (DbDataReader reader = dataAgent.ExecuteReader(query))
                {
                    while (reader.Read())
                    {
                        pathResult = reader.GetString(0);
                    }
                }
            }

            return pathResult;
        }

        /// <summary>
        /// Deletes the electric diagram row with this id. An unknown id deletes nothing.
        /// </summary>
        public override void DeleteElectricDiagram(Guid guidID)
        {
            string ID = guidID.ToString();

            ScriptQuery query = new ScriptQuery("DELETE FROM Electric_Diagrams WHERE ID = @id;");
            query.AddParameter("id", ID);

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Inserts one map provider row. The values have no column list, so they are positional:
        /// code, enabled flag, license.
        /// </summary>
        public override void InsertMapProvider(MapProvider mapProvider)
        {

            string mapCode = mapProvider.MapCode;
            bool isEnabled = mapProvider.IsEnabled;
            string license = mapProvider.License;

            // bool.ToString gives True or False, which PostgreSQL reads as boolean literals, so
            // the flag is written into the SQL text instead of being bound as a parameter.
            string sql = "INSERT INTO Map_Providers VALUES (@mapCode," + isEnabled.ToString() + ",@license)";

            ScriptQuery query = new ScriptQuery(sql);
            query.AddParameter("mapCode", mapCode);
            query.AddParameter("license", license);
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Inserts every provider in the list. It builds one ScriptQuery each and passes all of
        /// them to the agent in a single ExecuteNonQuery call.
        /// </summary>
        public override void LoadMapProviders(List<MapProvider> mapProviderList)
        {
            int count = mapProviderList.Count;
          
            List<ScriptQuery> scriptQueryList = new List<ScriptQuery>();

            for (int i = 0; i < count; i++)
            {

                string mapCode = mapProviderList[i].MapCode;
                bool isEnabled = mapProviderList[i].IsEnabled;
                string license = mapProviderList[i].License;
                // Parameter names carry the list index, such as mapCode0 and license0, so each
                // query keeps its own distinct names.
                string param = "license" + i.ToString();
                string codeParam = "mapCode" + i.ToString();

                ScriptQuery query = new ScriptQuery("INSERT INTO Map_Providers VALUES (@" + codeParam + "," + isEnabled.ToString() + ",@"+ param+")");
                query.AddParameter(codeParam, mapCode);
                query.AddParameter(param, license);

                scriptQueryList.Add(query);

            }

            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(scriptQueryList);
            }
        }

        /// <summary>
        /// Updates the status and license of the provider whose Map_Code matches. A code that
        /// matches no row changes nothing.
        /// </summary>
        public override void UpdateMapProvider(MapProvider mapProvider)
        {
            string mapCode = mapProvider.MapCode;
            bool isEnabled = mapProvider.IsEnabled;
            string license = mapProvider.License;

            string sql = "UPDATE Map_Providers SET Status = " + isEnabled.ToString() + ", License = @license WHERE Map_Code = @mapCode";

            ScriptQuery query = new ScriptQuery(sql);
            query.AddParameter("license", license);
            query.AddParameter("mapCode", mapCode);
            using (PostgreSQLDataAgent dataAgent = new PostgreSQLDataAgent(ConnectionString))
            {
                dataAgent.ExecuteNonQuery(query);
            }
        }
        #endregion Implementation Functions


    }
}

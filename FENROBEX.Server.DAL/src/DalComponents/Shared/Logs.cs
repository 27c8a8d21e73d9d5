/*
 * Stores and reads log entries through database stored procedures, as the logs part of the server
 * data access layer. Each method checks its arguments and builds a StoredProcedure carrying only
 * the parameters it has values for. It then opens a DataAgent connection, runs the procedure and
 * closes the connection in a finally block. Tag and filter lists reach the database as one
 * comma-separated string, and the read methods copy rows into a new list, so no matching rows
 * gives an empty list rather than null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.DAL.Database;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.Server.DAL.DalComponents.Interfaces;

namespace FENROBEX.Server.DAL.DalComponents.Shared
{
    public class Logs : DbDALComponent, ILogs
    {
        #region VARIABLES
  
        /// <summary>
        /// Lower bound for start times sent to the delete procedure; DeleteLogs raises any earlier
        /// StartTime, such as DateTime.MinValue, to this date.
        /// </summary>
        readonly DateTime MIN_SQL_DATETIME = new DateTime(1754, 1, 1);
        #endregion

        #region CONSTRUCTOR

        /// <summary>
        /// Built by the owning DbServerDAL, which passes itself as Parent; protected internal
        /// limits construction to this assembly and to subclasses.
        /// </summary>
        protected internal Logs(Database.DbServerDAL Parent) : base(Parent) { }
       
        #endregion
        
        #region PROPERTIES
        
        public new Database.DbServerDAL Parent
        {
            get { return (Database.DbServerDAL)base.Parent; }
        }
        #endregion

        #region IMPLEMENTATIONS
        /// <summary>
        /// Inserts one entry, joining the ToString text of each LogTag with commas; unlike the
        /// string overload it always sends Keywords, as an empty string when Tags is null or empty.
        /// </summary>
        public void InsertLog(string UserName, string Message, DateTime Time, string Component, LogType Type, ICollection<LogTag> Tags)
        {
            // Message and Component are required, while UserName is passed through unchecked and
            // may be null.
            if (string.IsNullOrEmpty(Message))
                throw new ArgumentNullException("Message can't be null or empty");

            if (string.IsNullOrEmpty(Component))
                throw new ArgumentNullException("Component can't be null or empty");

            StringBuilder sb = new StringBuilder();
            if (Tags != null)
            {
                foreach (LogTag Tag in Tags)
                {
                    sb.Append(Tag.ToString());
                    sb.Append(",");
                }
                // Drops the trailing comma: for tags A and B the builder holds "A,B," and becomes
                // "A,B". The length check skips this for an empty collection.
                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);
            }
            string keys = sb.ToString();
            using (DataAgent DA = NewDataAgent())
            {
                StoredProcedure SP;
                SP = new StoredProcedure("Log_LogEntries_INSERT");
                SP.Parameters.AddInputParam("UserName", UserName);
                SP.Parameters.AddInputParam("ComponentName", 255, Component);
                SP.Parameters.AddInputParam("Time", Time);
                SP.Parameters.AddInputParam("Level", (int)Type);
                SP.Parameters.AddInputParam("Message", Message);
                SP.Parameters.AddInputParam("Keywords", (object)keys);
                // The connection is opened only after the procedure is fully built, so the
                // argument checks above never leave a connection open.
                DA.OpenConnection();
                try
                {
                    DA.ExecuteNonQuery(SP);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new Exception();
                }
                finally
                {
                    // Closing in finally releases the connection whether the call succeeds or
                    // throws; the enclosing using then disposes the agent.
                    DA.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Same insert as the LogTag overload, but takes the tag strings as given and leaves out
        /// the Keywords parameter entirely when the joined list is empty.
        /// </summary>
        public void InsertLog(string UserName, string Message, DateTime Time, string Component, LogType Type, ICollection<string> Tags)
        {
            if (string.IsNullOrEmpty(Message))
                throw new ArgumentNullException("Message can't be null or empty");

            if (string.IsNullOrEmpty(Component))
                throw new ArgumentNullException("Component can't be null or empty");

            string Taglist = string.Empty;
            if(Tags != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (string Tag in Tags)
                {
                    sb.Append(Tag);
                    sb.Append(",");
                }
                // For example, tags {"io","net"} give "io,net".
                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);
                Taglist = sb.ToString();
            }
            using (DataAgent DA = NewDataAgent())
            {
                StoredProcedure SP;
                SP = new StoredProcedure("Log_LogEntries_INSERT");
                SP.Parameters.AddInputParam("UserName", UserName);
                SP.Parameters.AddInputParam("ComponentName", 255, Component);
                SP.Parameters.AddInputParam("Time", Time);
                SP.Parameters.AddInputParam("Level", (int)Type);
                SP.Parameters.AddInputParam("Message", Message);

                // Null Tags, an empty collection or a single empty tag all leave Taglist empty, so
                // no Keywords is sent; two empty tags leave "," and that is sent.
                if (!string.IsNullOrEmpty(Taglist))
                    SP.Parameters.AddInputParam("Keywords", Taglist);

                DA.OpenConnection();
                try
                {
                    DA.ExecuteNonQuery(SP);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new Exception();
                }
                finally
                {
                    DA.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Deletes the entries matching whichever of start, end and type are set; each null filter
        /// is left out of the procedure call.
        /// </summary>
        public void DeleteLogs(DateTime? StartTime, DateTime? EndTime, LogType? Type)
        {
            // Rejects the range only when both ends are set and reversed; a lifted comparison with
            // a null operand is false, so an open end on either side passes.
            if (StartTime > EndTime && EndTime.HasValue && StartTime.HasValue)
                throw new ArgumentNullException("EndTime must be greater than StartTime");

            // A null StartTime also compares false here and stays null, so it is still left out
            // below.
            if (StartTime < MIN_SQL_DATETIME)
                StartTime = MIN_SQL_DATETIME;

            using (DataAgent DA = NewDataAgent())
            {
                StoredProcedure SP;
                SP = new StoredProcedure("Log_LogEntries_DELETE");

                if (StartTime.HasValue)
                    SP.Parameters.AddInputParam("StartTime", StartTime.Value);

                if (EndTime.HasValue)
                    SP.Parameters.AddInputParam("EndTime", EndTime.Value);

                if (Type.HasValue)
                    SP.Parameters.AddInputParam("Type", (int)Type.Value);

                DA.OpenConnection();
                try
                {
                    DA.ExecuteNonQuery(SP);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new Exception();
                }
                finally
                {
                    DA.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Returns entries filtered by the required minimum level and by any of the optional time
        /// window, row limit, keyword list and component list; each filter that is set becomes one
        /// procedure parameter.
        /// </summary>
        public List<FENROBEXLogEntry> GetLogEntries(List<string> physicalNames, DateTime? start, DateTime? end, int? maxResults, LogType MinimumSeverity, List<string> keywords)
        {
            if (start > end && end.HasValue && start.HasValue)
                throw new ArgumentNullException("EndTime must be greater than StartTime");

            List<FENROBEXLogEntry> LogEntries = new List<FENROBEXLogEntry>();
            // Both lists are joined with commas; the IsNullOrEmpty checks below drop the Keywords
            // or Components parameter whenever its joined string is empty.
            string key=StringUtils.CollectionToString(keywords,",");
            string pys = StringUtils.CollectionToString(physicalNames,",");
            using (DataAgent DA = NewDataAgent())
            {
                StoredProcedure SP;
                SP = new StoredProcedure("Log_LogEntries_GET");
                SP.Parameters.AddInputParam("MinLevel", (int)MinimumSeverity);
                if (start.HasValue)
                    SP.Parameters.AddInputParam("StartTime", start.Value);

                if (end.HasValue)
                    SP.Parameters.AddInputParam("EndTime", end.Value);

                // maxResults is sent as Top; when it is null no row limit is passed.
                if (maxResults.HasValue)
                    SP.Parameters.AddInputParam("Top", maxResults.Value);

                if(!string.IsNullOrEmpty(key))
                    SP.Parameters.AddInputParam("Keywords", key);

                if (!string.IsNullOrEmpty(pys))
                    SP.Parameters.AddInputParam("Components", pys);

                DA.OpenConnection();
                try
                {
                    using (System.Data.Common.DbDataReader DR = DA.ExecuteReader(SP))
                    {
                        if (DR.HasRows)
                        {
                            while (DR.Read())
                            {
                                FENROBEXLogEntry LogEntry = new FENROBEXLogEntry();
                                LogEntry.LogID = DataAgent.GetDataReaderValue<int>(DR, "ID");
                                LogEntry.Component = DataAgent.GetDataReaderValue<string>(DR, "ComponentName");
                                // LevelID is read as a byte and then cast to LogType, whereas
                                // InsertLog sends Level as an int.
                                LogEntry.Type = (LogType)DataAgent.GetDataReaderValue<byte>(DR, "LevelID");
                                LogEntry.Time = DataAgent.GetDataReaderValue<DateTime>(DR, "Time");
                                LogEntry.Message = DataAgent.GetDataReaderValue<string>(DR, "Message");
                                // Tags are never read here, so every returned entry keeps Tags as
                                // null.
                                LogEntry.AdditionalData = DataAgent.GetDataReaderValue<byte[]>(DR, "AdditionalData");
                                LogEntry.UserName = DataAgent.GetDataReaderValue<string>(DR, "UserName");
                                LogEntries.Add(LogEntry);
                            }
                        }
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new Exception();
                }
                finally
                {
                    DA.CloseConnection();
                }
            }
            return LogEntries;
        }

        /// <summary>
        /// Returns one string per row of Log_KeywordTranslation_GET, optionally limited to a time
        /// window; the range check and connection handling match the other methods.
        /// </summary>
        public List<string> GetLogTags(DateTime? start, DateTime? end)
        {
            if (start > end && end.HasValue && start.HasValue)
                throw new ArgumentNullException("EndTime must be greater than StartTime");

            List<string> Tags = new List<string>();
            using (DataAgent DA = NewDataAgent())
            {
                StoredProcedure SP;
                SP = new StoredProcedure("Log_KeywordTranslation_GET");

                if (start.HasValue)
                    SP.Parameters.AddInputParam("StartTime", start.Value);

                if (end.HasValue)
                    SP.Parameters.AddInputParam("EndTime", end.Value);

                DA.OpenConnection();
                try
                {
                    using (System.Data.Common.DbDataReader DR = DA.ExecuteReader(SP))
                    {
                        if (DR.HasRows)
                        {
                            while (DR.Read())
                            {
                                string Tag;
                                // Rows are added in reader order with no de-duplication, so a
                                // keyword the procedure returns more than once appears more than
                                // once.
                                Tag = DataAgent.GetDataReaderValue<string>(DR, "KeywordString");
                                Tags.Add(Tag);
                            }
                        }
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new Exception();
                }
                finally
                {
                    DA.CloseConnection();
                }
            }
            return Tags;
        }
        #endregion
    }
}

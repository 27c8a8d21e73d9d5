/*
 * Reads and writes the node's event-export data through stored procedures: a buffer of event IDs
 * waiting for export, each event's export status, and the export definitions kept per event code.
 * Each public method creates its own DataAgent in a using block, builds one StoredProcedure, runs
 * it, and wraps a CouldNotRunStoredProcedureException in one of the nested exception types, which
 * put the failing ID or code into their Data dictionary. Methods that consume a reader open the
 * connection first and close it in a finally block after the reader has been disposed. The three
 * definition readers share one column layout: code, graph margin, resolution, comma-separated
 * parameters and file-format name, with NULL mapped to null. SetEventDefinitions writes a whole
 * list inside one transaction.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Node.DAL.ExportEventsCore;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.DAL.Database;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Enums;
using DataException = FENROBEX.DAL.Database.DataException;

namespace FENROBEX.Node.DAL.Database
{
    /// <summary>
    /// The class declares no fields, and each method creates and disposes its own DataAgent, so
    /// calls share no connection or transaction.
    /// </summary>
    public class ExportEvents : DbNodeDALComponent, IExportEvents
    {
        /// <summary>
        /// Only code in this assembly or a derived class can construct it, and the parent DAL is
        /// handed to the base class.
        /// </summary>
        protected internal ExportEvents(DbNodeDAL Parent)
            :base(Parent){}

        #region IExportEvents Members

        /// <summary>
        /// Inserts an event ID for export, to the exported events buffer.
        /// </summary>
        /// <param name="EventID">The event ID to insert.</param>
        public void InsertEventID(int EventID)
        {
            // Unlike the reader-based methods below, the non-query calls have no explicit
            // OpenConnection and CloseConnection pair around them.
            using (DataAgent dataAgent = this.NewDataAgent())
            {
                StoredProcedure sp = new StoredProcedure("EvExp_ExportEvents_InsertEvent");
                sp.Parameters.AddInputParam("EventID", EventID);

                try
                {
                    dataAgent.ExecuteNonQuery(sp);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // Only stored-procedure failures are wrapped, and the event ID goes into both
                    // the message and the exception's Data under "EventID".
                    throw new InsertEventException(EventID, ex);
                }
            }
        }
        /// <summary>
        /// Gets the next event to export from the export buffer.
        /// </summary>
        /// <returns>The next event to export, or null if no events for export exist.</returns>
        public int? GetNextEventID()
        {
            using (DataAgent dataAgent = this.NewDataAgent())
            {
                StoredProcedure sp = new StoredProcedure("EvExp_ExportEvents_GetNextEvent");                

                // The connection is opened explicitly so that it stays open while the reader below
                // is consumed; the finally block closes it only after the inner using has disposed
                // the reader.
                dataAgent.OpenConnection();

                try
                {
                    using (System.Data.Common.DbDataReader reader = dataAgent.ExecuteReader(sp))
                    {
                        // An empty result set and a NULL first column both give null, so the
                        // caller cannot tell the two cases apart.
                        if (!reader.Read())
                            return null;

                        if (reader.IsDBNull(0))
                            return null;

                        // GetInt32 needs a 32-bit integer column; a value of another type raises
                        // the reader's own exception, which the catch below does not wrap.
                        return reader.GetInt32(0);
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new GetNextEventException (ex);
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }
        }
        /// <summary>
        /// Removes an event ID from the exported events buffer.
        /// </summary>
        /// <param name="EventID">The event ID to remove.</param>
        public void RemoveEventID(int EventID)
        {
            using (DataAgent dataAgent = this.NewDataAgent())
            {
                StoredProcedure sp = new StoredProcedure("EvExp_ExportEvents_RemoveEvent");
                sp.Parameters.AddInputParam("EventID", EventID);

                try
                {
                    dataAgent.ExecuteNonQuery(sp);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    throw new RemoveEventException (EventID, ex);
                }
            }
        }
        /// <summary>
        /// The status is sent as the enum's underlying integer, so renumbering EventStatus members
        /// changes what is stored.
        /// </summary>
        public void ChangeEventStatus (int prmEventID, EventStatus NewStatus)
        {
            using (DataAgent dataAgent = this.NewDataAgent())
            {
                StoredProcedure sp = new StoredProcedure("EvExp_ExportEvents_ChangeEventStatus");
                sp.Parameters.AddInputParam("EventID", prmEventID);
                sp.Parameters.AddInputParam("Status", (int) NewStatus);

                try
                {
                    dataAgent.ExecuteNonQuery(sp);
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // The wrapping exception records both the event ID and the requested status.
                    throw new ChangeEventStatusException (prmEventID, NewStatus, ex);
                }
            }
        }

        /// <summary>
        /// Gets an events export definition.
        /// </summary>
        /// <param name="EventID">The ID of the event for which to get the export definitions.</param>
        /// <returns>The event definition of the event with the specified ID, or null if none found.</returns>
        public EventDef GetEventDefinition(int EventID)
        {
            using (DataAgent dataAgent = this.NewDataAgent())
            {
                StoredProcedure sp = new StoredProcedure("EvExp_EventDefinition_GetByEventID");
                sp.Parameters.AddInputParam("EventID", EventID);

                dataAgent.OpenConnection();

                try
                {
                    using (System.Data.Common.DbDataReader reader = dataAgent.ExecuteReader(sp))
                    {
                        if (!reader.Read())
                            return null;

                        #region Get parameters

                        // Column 0 is cast straight to EventCode with no range check, so an
                        // unknown number becomes an undefined enum value rather than an error.
                        EventCode eventCode = (EventCode)reader.GetInt32(0);
                        long? graphMargin;
                        int? resolution;
                        List<string> parameters;
                        FileFormatType? format;

                        // Columns 1 to 4 are optional, and each DBNull becomes null in the
                        // EventDef rather than a default value.
                        if (reader.IsDBNull(1))
                            graphMargin = null;
                        else
                            graphMargin = reader.GetInt64(1);

                        if (reader.IsDBNull(2))
                            resolution = null;
                        else
                            resolution = reader.GetInt32(2);

                        if (reader.IsDBNull(3))
                            parameters = null;
                        else
                        {
                            string paramsStr = reader.GetString(3);
                            // Split keeps every piece as it is: "V1,I1" gives two entries, "V1,
                            // I1" keeps the leading space in " I1", and an empty string gives a
                            // list holding one empty string rather than an empty list.
                            parameters = new List<string>(paramsStr.Split(','));
                        }

                        if (reader.IsDBNull(4))
                            format = null;
                        else
                        {
                            string formatStr = reader.GetString(4);

                            // Enum.IsDefined with a string matches member names exactly and
                            // case-sensitively, so an unknown name, a name in another case or a
                            // numeric string gives a null format instead of letting Enum.Parse
                            // throw.
                            if (!Enum.IsDefined(typeof(FileFormatType), formatStr))
                                format = null;
                            else
                                format = (FileFormatType)Enum.Parse(typeof(FileFormatType), formatStr);
                        }

                        #endregion

                        // The constructor takes format before parameters, which is the reverse of
                        // the column order.
                        return new EventDef (eventCode, graphMargin, resolution, format, parameters);
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // The int overload of the exception is chosen here, so the ID is stored under
                    // "EventID".
                    throw new GetEventDefinitionException (EventID, ex);
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }
        }
        /// <summary>
        /// Gets an events export definition.
        /// </summary>
        /// <param name="EventCode">The code of the event for which to get the export definitions.</param>
        /// <returns>The event definition of the event with the specified code, or null if none found.</returns>
        public EventDef GetEventDefinition(EventCode EventCode)
        {
            using (DataAgent dataAgent = this.NewDataAgent())
            {
                StoredProcedure sp = new StoredProcedure("EvExp_EventDefinition_GetByEventDefID");
                // The lookup is by definition ID, and the EventCode is sent as its integer value.
                sp.Parameters.AddInputParam("EventDefID", (int) EventCode);

                dataAgent.OpenConnection();

                try
                {
                    using (System.Data.Common.DbDataReader reader = dataAgent.ExecuteReader(sp))
                    {
                        if (!reader.Read())
                            return null;

                        #region Get parameters                        

                        // Column 0 is not read here; the EventDef gets the code that was passed
                        // in, while columns 1 to 4 are parsed exactly as in the ID-based overload.
                        long? graphMargin;
                        int? resolution;
                        List<string> parameters;
                        FileFormatType? format;

                        if (reader.IsDBNull(1))
                            graphMargin = null;
                        else
                            graphMargin = reader.GetInt64(1);

                        if (reader.IsDBNull(2))
                            resolution = null;
                        else
                            resolution = reader.GetInt32(2);

                        if (reader.IsDBNull(3))
                            parameters = null;
                        else
                        {
                            string paramsStr = reader.GetString(3);
                            parameters = new List<string>(paramsStr.Split(','));
                        }

                        if (reader.IsDBNull(4))
                            format = null;
                        else
                        {
                            string formatStr = reader.GetString(4);

                            if (!Enum.IsDefined(typeof(FileFormatType), formatStr))
                                format = null;
                            else
                                format = (FileFormatType)Enum.Parse(typeof(FileFormatType), formatStr);
                        }

                        #endregion

                        return new EventDef(EventCode, graphMargin, resolution, format, parameters);
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // The EventCode overload of the exception is chosen here, so the code's name
                    // text is stored under "EventCode".
                    throw new GetEventDefinitionException (EventCode, ex);
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }
        }
        /// <summary>
        /// Gets all events export definitions.
        /// </summary>
        /// <returns>A list of all event definitions.</returns>
        public List<EventDef> GetAllEventsDefinitions()
        {
            using (DataAgent dataAgent = this.NewDataAgent())
            {
                StoredProcedure sp = new StoredProcedure("EvExp_EventDefinition_GetAll");

                dataAgent.OpenConnection();

                try
                {
                    using (System.Data.Common.DbDataReader reader = dataAgent.ExecuteReader(sp))
                    {
                        // The list is created before any row is read, so an empty result set
                        // returns an empty list and never null.
                        List<EventDef> result = new List<EventDef>();

                        // Each row is parsed with the same column rules as the single-definition
                        // readers, and an exception on any row discards the rows already read.
                        while (reader.Read())
                        {
                            EventCode eventCode = (EventCode) reader.GetInt32(0);
                            long? graphMargin;
                            int? resolution;
                            List<string> parameters;
                            FileFormatType? format;

                            if (reader.IsDBNull(1))
                                graphMargin = null;
                            else
                                graphMargin = reader.GetInt64(1);

                            if (reader.IsDBNull(2))
                                resolution = null;
                            else
                                resolution = reader.GetInt32(2);

                            if (reader.IsDBNull(3))
                                parameters = null;
                            else
                            {
                                string paramsStr = reader.GetString(3);
                                parameters = new List<string>(paramsStr.Split(','));
                            }

                            if (reader.IsDBNull(4))
                                format = null;
                            else
                            {
                                string formatStr = reader.GetString(4);

                                if (!Enum.IsDefined(typeof(FileFormatType), formatStr))
                                    format = null;
                                else
                                    format = (FileFormatType)Enum.Parse(typeof(FileFormatType), formatStr);
                            }

                            result.Add(new EventDef (eventCode, graphMargin, resolution, format, parameters));
                        }

                        return result;
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // The parameterless exception overload is used because no single event is
                    // involved.
                    throw new GetEventDefinitionException (ex);
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }
        }
        /// <summary>
        /// Gets all events' codes, according to events that appear in the events definition database table.
        /// </summary>
        /// <returns>A list of all event codes.</returns>
        public List<EventCode> GetAllEventsCodes()
        {
            // Only column 0 of each row is read, and nothing here removes duplicate codes.
            using (DataAgent dataAgent = this.NewDataAgent())
            {
                StoredProcedure sp = new StoredProcedure("EvExp_EventDefinition_GetAllEventDefIDs");

                dataAgent.OpenConnection();

                try
                {
                    using (System.Data.Common.DbDataReader reader = dataAgent.ExecuteReader(sp))
                    {
                        List<EventCode> result = new List<EventCode>();

                        while (reader.Read())
                        {
                            EventCode eventCode = (EventCode)reader.GetInt32(0);
                            result.Add(eventCode);

                        }

                        // An empty table gives an empty list.
                        return result;
                    }
                }
                catch (DataAgent.CouldNotRunStoredProcedureException ex)
                {
                    // This read reuses the general definition exception, so a handler cannot tell
                    // it apart from a GetAllEventsDefinitions failure by type alone.
                    throw new GetEventDefinitionException(ex);
                }
                finally
                {
                    dataAgent.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Sets the event definitions used for event files export.
        /// </summary>
        /// <param name="Defs">The event definitions to set.</param>
        public void SetEventDefinitions(List<EventDef> Defs)
        {
            // Null and empty lists are rejected before any connection is opened, so no transaction
            // is started for them.
            if (Defs == null)
                throw new ArgumentNullException("Defs");
            if (Defs.Count == 0)
                throw new ArgumentException("No event definitions were assigned to be updated", "Defs");

            using (DataAgent dataAgent = this.NewDataAgent())
            {
                dataAgent.OpenConnection();

                // All definitions are written in one transaction: if the third of five fails, the
                // first two are rolled back as well and nothing is committed.
                dataAgent.BeginTransaction();

                try
                {
                    foreach (EventDef def in Defs)
                    {
                        // A new StoredProcedure is built for each definition, so parameters from
                        // one definition never carry over to the next.
                        StoredProcedure sp = new StoredProcedure("EvExp_EventDefinition_Set");
                        sp.Parameters.AddInputParam("EventDefID", (int)def.EventCode);

                        // A null GraphMargin or Resolution is left out of the parameter list
                        // entirely rather than sent as a NULL value.
                        if (def.GraphMargin != null)
                            sp.Parameters.AddInputParam("GraphMargin", def.GraphMargin.Value);
                        if (def.Resolution != null)
                            sp.Parameters.AddInputParam("Resolution", def.Resolution);
                        // A null or empty parameter list is also left out; otherwise the list is
                        // passed with a comma separator, the same separator the readers split on.
                        if (def.Parameters != null && def.Parameters.Count > 0)
                            sp.Parameters.AddInputParam("ParametersList", Server.Common.StringUtils.CollectionToString<string>(def.Parameters, ",", "", ""));

                        try
                        {
                            dataAgent.ExecuteNonQuery(sp);
                        }
                        catch (DataAgent.CouldNotRunStoredProcedureException ex)
                        {
                            // The failure is wrapped with the code of the definition that failed,
                            // and the outer catch then rolls back and rethrows it.
                            throw new SetEventDefinitionException (def.EventCode, ex);
                        }
                    }

                    // The commit runs only after every definition in the list has been written
                    // without error.
                    dataAgent.CommitTransaction();
                }
                catch
                {
                    // Every failure, including a SetEventDefinitionException, is rolled back here
                    // and is then rethrown to the caller.
                    dataAgent.RollbackTransaction();
                    throw;
                }
                finally
                {
                    // The connection is closed whether the transaction was committed or rolled
                    // back.
                    dataAgent.CloseConnection();
                }
            }
        }

        #endregion

        #region Exceptions

        /// <summary>
        /// Each nested exception derives from the DAL's DataException and puts its identifying
        /// values into Exception.Data, so handlers can read them without parsing the message.
        /// </summary>
        public class InsertEventException : DataException
        {
            public InsertEventException(int EventID, Exception InnerException)
                : base(string.Format("Could not insert event {0} to export list.", EventID), InnerException)
            {
                this.Data.Add("EventID", EventID);
            }
        }
        /// <summary>
        /// This exception carries no Data entries, because no event ID is known before the next
        /// event is read.
        /// </summary>
        public class GetNextEventException : DataException
        {
            public GetNextEventException(Exception InnerException)
                :base("Could not fetch the next event for export", InnerException)
            {}
        }
        public class RemoveEventException : DataException
        {
            public RemoveEventException(int EventID, Exception InnerException)
                : base(string.Format("Could not remove event {0} from export list.", EventID), InnerException)
            {
                this.Data.Add("EventID", EventID);
            }
        }
        public class GetEventDefinitionException : DataException
        {
            public GetEventDefinitionException(Exception InnerException)
                : base("Could not get events export definitions.", InnerException)
            { }
            public GetEventDefinitionException(int EventID, Exception InnerException)
                : base(string.Format("Could not get export definitions for event {0}.", EventID), InnerException)
            {
                this.Data.Add("EventID", EventID);
            }
            /// <summary>
            /// The code's ToString() text is stored, which is the member name for a defined code
            /// and the number for an undefined one.
            /// </summary>
            public GetEventDefinitionException(Server.Common.Data.Event.EventCode EventCode, Exception InnerException)
                : base(string.Format("Could not get export definitions for Code '{0}'.", EventCode.ToString()), InnerException)
            {
                this.Data.Add("EventCode", EventCode.ToString());
            }
        }
        public class SetEventDefinitionException : DataException
        {
            public SetEventDefinitionException(Server.Common.Data.Event.EventCode EventCode, Exception InnerException)
                : base(string.Format("Could not set export definitions for Code '{0}'.", EventCode.ToString()), InnerException)
            {
                this.Data.Add("EventCode", EventCode.ToString());
            }
        }
        public class ChangeEventStatusException : DataException
        {
            public ChangeEventStatusException(int EventID, EventStatus NewStatus, Exception InnerException)
                : base(string.Format("Could not change the status of event {0}.", EventID), InnerException)
            {
                this.Data.Add("EventID", EventID);
                // The status is stored under the key "NewSattus" as the enum value itself, not as
                // a string.
                this.Data.Add("NewSattus", NewStatus);
            }
        }

        #endregion


    }
}

/*
 * Builds and runs the stored-procedure call that reads events for an event request, and returns
 * the resulting data reader. GetEventsData picks the procedure from the request's runtime type and
 * adds a parameter for each filter the request sets. It then appends fields that only PQ or job
 * requests carry and executes through the supplied DataAgent. A failure to run the procedure is
 * rethrown as GetEventException carrying the request.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

using FENROBEX.DAL.Request;
using FENROBEX.DBFramework;
using FENROBEX.DBFramework.StoredProcedures;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.DAL.Database.Sql
{
    public class SqlEvents : Events
    {
        public SqlEvents(DbDAL Parent) : base(Parent)
        {
        }

        protected override DbDataReader GetEventsData(EventRequest Request, DataAgent DataAgent)
        {
            string StorePocedureName;

            // Subclasses are tested before the base EventRequest, so this order matters: testing
            // EventRequest first would send every request to the generic procedure.
            if(Request is PQEventRequest)
            {
                StorePocedureName = "Ev_PQEvents_GET";
            }
            else if(Request is SystemEventRequest)
            {
                StorePocedureName = "Ev_SystemEvents_GET";
            }
            else if(Request is JobEventRequest)
            {
                StorePocedureName = "Ev_JobEvents_GET";
            }
            else if(Request is EventRequest)
            {
                StorePocedureName = "Ev_Events_GET";
            }
            else
            {
                throw new NotSupportedException("Event of type '{0}' is not supported by DAL".With(Request.GetType()));
            }

            StoredProcedure SP;
            SP = new StoredProcedure(StorePocedureName);
            SPParameters Parameters = SP.Parameters;

            // An empty collection adds no parameter at all rather than an empty list. IDs are
            // joined with commas, so IDs 3, 7 and 9 are sent as "3,7,9" in a string parameter
            // sized 4000.
            if (Request.EventIDs.Count > 0)
            {
                Parameters.AddInputParam("EventIDs", 4000, Request.EventIDs.CollectionToString(","));
            }

            if(Request.EventCodes.Count > 0)
            {
                // Event codes are cast to their integer enum values before joining, so codes with
                // values 10 and 20 are sent as "10,20" under the name EventDefIDs.
                List<int> EventCodes = new List<int>(Request.EventCodes.Count);
                foreach(EventCode EventCode in Request.EventCodes)
                {
                    EventCodes.Add((int) EventCode);
                }

                Parameters.AddInputParam("EventDefIDs", 4000, EventCodes.CollectionToString(","));
            }

            if (Request.StartTime != null)
            {
                Parameters.AddInputParam("StartTime", Request.StartTime);
            }

            if (Request.EndTime != null)
            {
                Parameters.AddInputParam("EndTime", Request.EndTime);
            }

            // EventTimeOption is always sent as its integer value, unlike the optional time bounds
            // above it.
            Parameters.AddInputParam("EventTimeOption", (int) Request.EventTimeOption);

            if(Request.Components.Count > 0)
            {
                string Components;
                Components = Request.Components.CollectionToString(",");
                Parameters.AddInputParam("ComponentsIDs", 2000, Components);
            }

            if(Request.SourceEventIDs.Count > 0) 
            {
                string EventTypeIDs = Request.SourceEventIDs.CollectionToString<int>(",");
                Parameters.AddInputParam("SourceEventIDs", 2000, EventTypeIDs);
            }

            // Status is always passed, and always as the constant 0.
            const int Status = 0;
            Parameters.AddInputParam("Status", Status);

            if(Request.FromSeverity != null)
            {
                Parameters.AddInputParam("FromSeverity", Request.FromSeverity.Value);
            }

            if (Request.ToSeverity != null)
            {
                Parameters.AddInputParam("ToSeverity", Request.ToSeverity.Value);
            }

            if (Request.MaxNumberOfEvents != null)
            {
                Parameters.AddInputParam("MaxNumberOfEvents", Request.MaxNumberOfEvents.Value);
            }

            if(Request.MaxNumberOfEventsPerEventDef != null)
            {
                Parameters.AddInputParam("MaxNumberOfEventsPerEventDef", Request.MaxNumberOfEventsPerEventDef.Value);
            }

            // A skip count of zero or less adds no parameter, so only positive values reach the
            // procedure.
            if(Request.NumberOfEventsToSkip != null && Request.NumberOfEventsToSkip > 0)
            {
                Parameters.AddInputParam("NumberOfEventsToSkip", Request.NumberOfEventsToSkip.Value);
            }

            // Each sort field and direction is sent as its integer enum value, and only when set.
            if(Request.PrimarySortField != null)
            {
                Parameters.AddInputParam("PrimarySortField", (int) Request.PrimarySortField.Value);
            }

            if(Request.PrimarySortDirection != null)
            {
                Parameters.AddInputParam("PrimarySortDirection", (int) Request.PrimarySortDirection.Value);
            }

            if (Request.SecondarySortField != null)
            {
                Parameters.AddInputParam("SecondarySortField", (int)Request.SecondarySortField.Value);
            }

            if (Request.SecondarySortDirection != null)
            {
                Parameters.AddInputParam("SecondarySortDirection", (int)Request.SecondarySortDirection.Value);
            }

            // The quality range and phases are sent only for PQ requests, and the job name and
            // instance only for job requests. The two type tests are independent of the procedure
            // choice above.
            if (Request is PQEventRequest)
            {
                PQEventRequest PQRequest = Request as PQEventRequest;

                if(PQRequest.FromQuality != null)
                {
                    Parameters.AddInputParam("FromQuality", PQRequest.FromQuality);
                }

                if (PQRequest.ToQuality != null)
                {
                    Parameters.AddInputParam("ToQuality", PQRequest.ToQuality);
                }

                if(PQRequest.Phases != null)
                {
                    Parameters.AddInputParam("Phases", PQRequest.Phases);
                }
            }

            if(Request is JobEventRequest)
            {
                JobEventRequest JobEventRequest = Request as JobEventRequest;

                // A null or empty job name adds no parameter.
                if(!string.IsNullOrEmpty(JobEventRequest.JobName))
                {
                    Parameters.AddInputParam("JobName", (object) JobEventRequest.JobName);
                }

                if(JobEventRequest.JobInstanceID.HasValue)
                {
                    Parameters.AddInputParam("JobInstanceID", JobEventRequest.JobInstanceID);
                }
            }

            // Only CouldNotRunStoredProcedureException is wrapped, and any other exception passes
            // through unchanged.
            try
            {
                return DataAgent.ExecuteReader(SP);
            } 
            catch (DataAgent.CouldNotRunStoredProcedureException Exc)
            {
                throw new GetEventException(Request, Exc);
            }
        }
    }
}

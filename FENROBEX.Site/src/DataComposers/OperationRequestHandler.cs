/*
 * Runs a batch of site administration requests one operation at a time and collects one result
 * entry per handled operation into a single response. The site is controlled through its own
 * members: lifecycle, components and their map placement, database status and statistics, the
 * event manager and event tracker, scheduled or event-triggered jobs, and event templates. Most
 * branches log the action under the requesting user's name. Starting, pausing and stopping the
 * event services happen under one static lock shared by every call. Any exception stops the batch
 * and is passed back to the caller as a service fault.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ServiceModel;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.Site;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Site;
using FENROBEX.Logger;
using FENROBEX.Server.Common.Jobs;
using FENROBEX.Site.Common.Configuration;
using System.Diagnostics;

using FENROBEX.Site.DAL;
using FENROBEX.Server.Common.Jobs.SchedulerTriggeredJobs;
using FENROBEX.Server.Common.Jobs.EventTriggeredJobs;
using FENROBEX.Server.Common.Data.EventTemplates;

namespace FENROBEX.Site.DataComposers
{
    /// <summary>
    /// Stateless dispatcher whose only shared state is the service-state lock, so concurrent calls
    /// from different request threads interact only through that lock and through the site object
    /// they are given.
    /// </summary>
    public static class OperationRequestHandler
    {
        #region Fields

        // A useful locker object to use when synchronizing threads about service state and initialization.
        static private object _ServiceStateLock = new object();

        #endregion Fields

        #region Methods

        /// <summary>
        /// Walks the request's operations in order and switches on each operation type; handled
        /// operations append an entry keyed by their type, so the response lists results in request
        /// order. Results are returned only if every operation completes without throwing.
        /// </summary>
        internal static SiteOperationResponse DoOperation(SiteOperationRequest OperationRequest, FENROBEXSite Site)
        {
            // Created once per call and filled by every case below, so it holds results for all
            // operations in the batch.
            SiteOperationResponse response = new SiteOperationResponse();

            foreach (OperationRequest<OperationRequestType>.Operation op in OperationRequest.Operations)
            {
                // The try wraps a single operation, but both catch blocks rethrow, so a failure
                // ends the whole batch. Changes made by earlier operations are not undone.
                try
                {
                    OperationRequestType opType = op.OperationType;
                    #region switch
                    switch (opType)
                    {
                        case OperationRequestType.Site_Start:
                            #region 0x00000000

                            // Start and Stop take no arguments and report a null payload, unlike
                            // Restart, which reports a status string.
                            Site.Start();
                            response.AddOperationResponse(op.OperationType, null);

                            #endregion 0x00000000

                            break;
                        case OperationRequestType.Site_Stop:
                            #region 0x00000001

                            Site.Stop();
                            response.AddOperationResponse(op.OperationType, null);

                            #endregion 0x00000001

                            break;
                        case OperationRequestType.Site_Restart:
                            #region 0x00000002

                            // Timeout is optional and is the total budget shared by the stop and
                            // start phases, not a budget for each.
                            TimeSpan timeout;
                            if (!op.TryGetArgument<TimeSpan>("Timeout", out timeout))
                            {
                                // Set defaults.
                                timeout = TimeSpan.FromSeconds(30.0);
                            }

                            // Measures how much of the budget the stop phase uses, so the start
                            // phase only gets what is left.
                            Stopwatch stopwatch = new Stopwatch();
                            stopwatch.Start();

                            // A false result from StopSync is reported as "Timeout" and the start
                            // phase is skipped.
                            if (!Site.StopSync(timeout))
                            {
                                response.AddOperationResponse(op.OperationType, "Timeout");
                                // This break leaves the switch, not the loop, so the next
                                // operation in the batch still runs.
                                break;
                            }

                            // Remaining budget is the original minus the elapsed stop time. With
                            // the default 30 s and a 12 s stop, the start phase gets 18 s; if the
                            // stop used more than the budget, the result is negative and is
                            // reported as "Timeout".
                            timeout -= stopwatch.Elapsed;
                            // Restarting the stopwatch means the next reading covers only the
                            // start phase, so the second subtraction does not count the stop time
                            // twice.
                            stopwatch.Restart();
                            if (timeout < TimeSpan.Zero)
                            {
                                response.AddOperationResponse(op.OperationType, "Timeout");
                                break;
                            }

                            // Gets only the budget left after stopping; a false result means the
                            // site did not finish starting in that time.
                            if (!Site.StartSync(timeout))
                            {
                                response.AddOperationResponse(op.OperationType, "Timeout");
                                break;
                            }

                            // Continuing the example, an 18 s remainder minus a 10 s start leaves
                            // 8 s, which is still non-negative, so "OK" is reported.
                            timeout -= stopwatch.Elapsed;
                            if (timeout < TimeSpan.Zero)
                            {
                                response.AddOperationResponse(op.OperationType, "Timeout");
                                break;
                            }

                            response.AddOperationResponse(op.OperationType, "OK");

                            #endregion 0x00000002

                            break;
                        case OperationRequestType.Site_AttachComponent:
                            #region 0x00000003

                            // Get Component information.
                            FENROBEXSiteComponentData componentData;
                            // A missing or mistyped ComponentData argument is answered with
                            // "InvalidArgument" and no component is added; the batch goes on.
                            if (!op.TryGetArgument<FENROBEXSiteComponentData>("ComponentData", out componentData))
                            {
                                response.AddOperationResponse(op.OperationType, "InvalidArgument");
                                break;
                            }

                            // The component collection is reached directly through the site's
                            // field, not through a site method.
                            Site._Components.AddComponent(componentData);
                            response.AddOperationResponse(op.OperationType, "OK");

                            #endregion 0x00000003

                            break;
                        case OperationRequestType.Site_UpdateComponent:
                            #region 0x00000005

                            // Get Component information.
                            FENROBEXSiteComponentData updateComponentData;
                            // Same argument rule as attach: without valid ComponentData nothing is
                            // updated.
                            if (!op.TryGetArgument<FENROBEXSiteComponentData>("ComponentData", out updateComponentData))
                            {
                                response.AddOperationResponse(op.OperationType, "InvalidArgument");
                                break;
                            }

                            Site._Components.UpdateComponent(updateComponentData);
                            response.AddOperationResponse(op.OperationType, "OK");

                            #endregion 0x00000005

                            break;
                        case OperationRequestType.Site_DetachComponent:
                            #region 0x00000004

                            // Get registration information.
                            string physicalName;
                            // A null or empty physical name is rejected before any removal is
                            // tried, because the name is the only key passed to RemoveComponent.
                            if (!op.TryGetArgument<string>("PhysicalName", out physicalName) || string.IsNullOrEmpty(physicalName))
                            {
                                response.AddOperationResponse(op.OperationType, "InvalidArgument");
                                break;
                            }
                            Site._Components.RemoveComponent(physicalName);
                            response.AddOperationResponse(op.OperationType, "OK");

                            #endregion 0x00000004

                            break;
                        case OperationRequestType.Site_UpdateComponentMapLocation:
                            #region 0x00000006

                            string lookupComponentPhysicalName;
                            double x1;
                            double y1;
                            double x2;
                            double y2;
                            // The checks short-circuit from left to right, so the first missing
                            // argument stops the rest. The name must also be non-empty, and all
                            // four coordinates must be present.
                            if (!op.TryGetArgument<string>("PhysicalName", out lookupComponentPhysicalName) || string.IsNullOrEmpty(lookupComponentPhysicalName) || !op.TryGetArgument<double>("X1", out x1) || !op.TryGetArgument<double>("Y1", out y1) || !op.TryGetArgument<double>("X2", out x2) || !op.TryGetArgument<double>("Y2", out y2))
                            {
                                response.AddOperationResponse(op.OperationType, "InvalidArgument");
                                // This log line runs even when the name itself was missing;
                                // concatenating a null string gives an empty piece, so the message
                                // still builds.
                                Site.Logger.Report(LogType.Information, "Failed to update component " + lookupComponentPhysicalName + " map location.", SolsaVelLog.TagList(new LogTag[] { LogTag.Subsystem }), OperationRequest.UserName);
                            }
                            else
                            {
                                // Receives the two corner points in the same X1, Y1, X2, Y2 order
                                // as the argument names.
                                Site._Components.UpdateComponentMapData(lookupComponentPhysicalName, x1, y1, x2, y2);
                                response.AddOperationResponse(op.OperationType, "OK");
                                Site.Logger.Report(LogType.Information, "Updated component " + lookupComponentPhysicalName + " map location.", SolsaVelLog.TagList(new LogTag[] { LogTag.Subsystem }), OperationRequest.UserName);
                            }

                            #endregion 0x00000006

                            break;
                        case OperationRequestType.DAL_RebuildIndexes:
                            #region 0x00000011

                            // Only the start is reported: the response payload is null and the log
                            // says rebuilding was initiated.
                            Site.DAL.RebuildAllIndexes();
                            response.AddOperationResponse(op.OperationType, null);
                            Site.Logger.Report(LogType.Information, "Initiated rebuilding of indices.", SolsaVelLog.TagList(new LogTag[] { LogTag.Subsystem }), OperationRequest.UserName);

                            #endregion 0x00000011

                            break;
                        case OperationRequestType.DATABASE_UpdateLastDatabaseStatus:
                            #region 0x0000001f

                            // The result of a live connection check decides which status is
                            // stored. A good check updates only the last-good time, and a bad
                            // check updates only the last-error time, both in UTC.
                            if (Site.CheckDatabaseConnection())
                            {
                                var databaseDal = Site.DAL;
                                databaseDal.LastDatabaseStatusImproved = FENROBEX.DBFramework.DatabaseStatus.Good;
                                databaseDal.TimeOfLastGoodDatabaseConnection = DateTime.UtcNow;
                            }
                            else
                            {
                                var databaseDal = Site.DAL;
                                databaseDal.LastDatabaseStatusImproved = FENROBEX.DBFramework.DatabaseStatus.Bad;
                                databaseDal.TimeOfLastDatabaseConnectionError = DateTime.UtcNow;
                            }

                            #endregion 0x0000001f

                            break;
                        case OperationRequestType.DATABASE_GetDatabaseStatistics:
                            #region 0x00000020

                            // The statistics object itself is the payload, so the caller receives
                            // data rather than a status string.
                            response.AddOperationResponse(op.OperationType, Site.GetDatabaseDataStatistics());
                            Site.Logger.Report(LogType.Information, "Requested database statistics.", SolsaVelLog.TagList(new LogTag[] { LogTag.Subsystem }), OperationRequest.UserName);

                            #endregion 0x00000020

                            break;
                        case OperationRequestType.EventManager_StartService:
                            #region 0x0000000B

                            // The shared lock keeps the stored initialization status and the real
                            // service state changing together. Without it, a concurrent stop could
                            // record one state while the service ends up in the other.
                            lock (_ServiceStateLock)
                            {
                                // Passes Auto_Stopped then Auto_Start with the event manager's
                                // setting key; the pause and stop cases pass the same pair in
                                // reverse order.
                                Site.ChangeServiceInitializationStatus(FENROBEX.SolsaVel.SolsaVelServiceInitializationStatus.Auto_Stopped, FENROBEX.SolsaVel.SolsaVelServiceInitializationStatus.Auto_Start, ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_MANAGER);
                                Site.EventManager.Start();
                            }
                            response.AddOperationResponse(op.OperationType, null);

                            #endregion 0x0000000B

                            break;
                        case OperationRequestType.EventManager_PauseService:
                            #region 0x0000000C

                            lock (_ServiceStateLock)
                            {
                                // Pause records the same status change as Stop, so the stored
                                // setting does not tell a paused manager from a stopped one.
                                Site.ChangeServiceInitializationStatus(FENROBEX.SolsaVel.SolsaVelServiceInitializationStatus.Auto_Start, FENROBEX.SolsaVel.SolsaVelServiceInitializationStatus.Auto_Stopped, ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_MANAGER);
                                Site.EventManager.Pause();
                            }
                            response.AddOperationResponse(op.OperationType, null);

                            #endregion 0x0000000C

                            break;
                        case OperationRequestType.EventManager_StopService:
                            #region 0x0000000D

                            lock (_ServiceStateLock)
                            {
                                Site.ChangeServiceInitializationStatus(FENROBEX.SolsaVel.SolsaVelServiceInitializationStatus.Auto_Start, FENROBEX.SolsaVel.SolsaVelServiceInitializationStatus.Auto_Stopped, ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_MANAGER);
                                Site.EventManager.Stop();
                            }
                            response.AddOperationResponse(op.OperationType, null);

                            #endregion 0x0000000D

                            break;
                        case OperationRequestType.EventTracker_StartService:
                            #region 0x0000000E

                            lock (_ServiceStateLock)
                            {
                                // Same pattern as the event manager, but keyed to the event
                                // tracker's setting and acting on the tracker reached through the
                                // site's field.
                                Site.ChangeServiceInitializationStatus(FENROBEX.SolsaVel.SolsaVelServiceInitializationStatus.Auto_Stopped, FENROBEX.SolsaVel.SolsaVelServiceInitializationStatus.Auto_Start, ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_TRACKER);
                                Site._EventTracker.Start();
                            }
                            response.AddOperationResponse(op.OperationType, null);

                            #endregion 0x0000000E

                            break;
                        case OperationRequestType.EventTracker_PauseService:
                            #region 0x0000000F

                            lock (_ServiceStateLock)
                            {
                                // As with the event manager, pausing the tracker stores the same
                                // Auto_Stopped status as stopping it.
                                Site.ChangeServiceInitializationStatus(FENROBEX.SolsaVel.SolsaVelServiceInitializationStatus.Auto_Start, FENROBEX.SolsaVel.SolsaVelServiceInitializationStatus.Auto_Stopped, ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_TRACKER);
                                Site._EventTracker.Pause();
                            }
                            response.AddOperationResponse(op.OperationType, null);

                            #endregion 0x0000000F

                            break;
                        case OperationRequestType.EventTracker_StopService:
                            #region 0x00000010

                            lock (_ServiceStateLock)
                            {
                                Site.ChangeServiceInitializationStatus(FENROBEX.SolsaVel.SolsaVelServiceInitializationStatus.Auto_Start, FENROBEX.SolsaVel.SolsaVelServiceInitializationStatus.Auto_Stopped, ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_TRACKER);
                                Site._EventTracker.Stop();
                            }
                            response.AddOperationResponse(op.OperationType, null);

                            #endregion 0x00000010

                            break;
                        case OperationRequestType.Jobs_AssignJob:
                            #region 0x00000012

                            // Grab the required arguments.
                            JobTypeEnum jobType = op.GetArgument<JobTypeEnum>("JobType");
                            // These arguments are read with GetArgument, not TryGetArgument.
                            // Anything it throws for a bad argument is turned into a fault by the
                            // catch below, rather than an "InvalidArgument" entry.
                            string jobDescription = op.GetArgument<string>("JobDescription");
                            Dictionary<string, object> jobData = op.GetArgument<Dictionary<string, object>>("JobData");
                            JobParametersBase jobParameters = op.GetArgument<JobParametersBase>("JobParameters");
                            // Read as object because the trigger's runtime type picks which
                            // AssignJob overload is used.
                            object triggerDetail = op.GetArgument<object>("TriggerDetail");

                            bool isEventTriggeredJob = false;

                            // Process assigning job based on the trigger type.
                            string jobId;
                            // Each type test comes before its as-cast, so the cast value passed on
                            // is never null in either branch.
                            if (triggerDetail is SchedulerTrigger)
                            {
                                jobId = Site.Jobs.AssignJob(jobType, jobDescription, jobData, jobParameters, triggerDetail as SchedulerTrigger);
                                isEventTriggeredJob = false;
                            }
                            else if (triggerDetail is EventTrigger)
                            {
                                jobId = Site.Jobs.AssignJob(jobType, jobDescription, jobData, jobParameters, triggerDetail as EventTrigger);
                                isEventTriggeredJob = true;
                            }
                            else
                            {
                                // Any other trigger type, null included, assigns no job; the catch
                                // below turns this exception into a fault and the rest of the
                                // batch does not run.
                                throw new ArgumentException("TriggerDetail");
                            }
                            // The new job's ID is the payload, so callers can use it later for
                            // remove, update, stop or info requests.
                            response.AddOperationResponse(op.OperationType, jobId);

                            // Only the log message differs between the two trigger kinds; both use
                            // the Event tag.
                            if (isEventTriggeredJob)
                            {
                                Site.Logger.Report(LogType.Information, "Assigned new event based task of type " + jobType, SolsaVelLog.TagList(new LogTag[] { LogTag.Event }), OperationRequest.UserName);
                            }
                            else
                            {
                                Site.Logger.Report(LogType.Information, "Assigned new scheduled task of type " + jobType, SolsaVelLog.TagList(new LogTag[] { LogTag.Event }), OperationRequest.UserName);
                            }

                            #endregion 0x00000012

                            break;
                        case OperationRequestType.Jobs_RemoveJob:
                            #region 0x00000016

                            string jID = op.GetArgument<string>("JobID");
                            // The JobID argument is passed to RemoveJob unchecked, and the log
                            // below records the same ID.
                            Site.Jobs.RemoveJob(jID);
                            response.AddOperationResponse(op.OperationType, null);
                            Site.Logger.Report(LogType.Information, "Deleted task with ID: " + jID, SolsaVelLog.TagList(new LogTag[] { LogTag.Event }), OperationRequest.UserName);

                            #endregion 0x00000016

                            break;
                        case OperationRequestType.Jobs_UpdateJobDescription:
                            #region 0x00000013

                            string jobIDForDescription = op.GetArgument<string>("JobID");
                            string newDescription = op.GetArgument<string>("JobDescription");
                            // Only the description changes; data, parameters and trigger are left
                            // alone.
                            Site.Jobs.UpdateJobDescription(jobIDForDescription, newDescription);

                            response.AddOperationResponse(op.OperationType, null);
                            Site.Logger.Report(LogType.Information, "Updated task description task [ID: " + jobIDForDescription, SolsaVelLog.TagList(new LogTag[] { LogTag.Event, LogTag.Control }), OperationRequest.UserName);

                            #endregion 0x00000013

                            break;
                        case OperationRequestType.Jobs_UpdateJobData:
                            #region 0x00000014

                            string jobIDForData = op.GetArgument<string>("JobID");
                            Dictionary<string, object> jobDataNew = op.GetArgument<Dictionary<string, object>>("JobData");
                            JobParametersBase jobParameters1 = op.GetArgument<JobParametersBase>("JobParameters");
                            // Job data and job parameters are replaced together in one call.
                            Site.Jobs.UpdateJobData(jobIDForData, jobDataNew, jobParameters1);

                            response.AddOperationResponse(op.OperationType, null);
                            Site.Logger.Report(LogType.Information, "Updated task configuration [ID: " + jobIDForData, SolsaVelLog.TagList(new LogTag[] { LogTag.Event, LogTag.Control }), OperationRequest.UserName);

                            #endregion 0x00000014

                            break;
                        case OperationRequestType.Jobs_UpdateJobTrigger:
                            #region 0x00000015

                            string jobIDForTrigger = op.GetArgument<string>("JobID");
                            object triggerDetail1 = op.GetArgument<object>("TriggerDetail");
                            // Scheduler triggers are checked against running jobs first; event
                            // triggers are applied without that check.
                            if (triggerDetail1 is SchedulerTrigger)
                            {
                                // Jobs are matched by comparing the status entry's Name to the
                                // requested JobID.
                                var jobs = Site.Jobs.GetJobsStatus();
                                bool isfail = false;
                                foreach (var job in jobs)
                                {
                                    // Each executing match adds its own "fail" entry and log line;
                                    // the loop does not stop at the first match.
                                    if (job.Name == jobIDForTrigger && job.IsExecuting)
                                    {
                                        response.AddOperationResponse(op.OperationType, "fail");
                                        isfail = true;
                                        Site.Logger.Report(LogType.Information, "Failed to update task trigger [ID: " + jobIDForTrigger, SolsaVelLog.TagList(new LogTag[] { LogTag.Event, LogTag.Control }), OperationRequest.UserName);
                                    }
                                }
                                // The schedule is changed only if no matching job was executing.
                                if (!isfail)
                                {
                                    Site.Jobs.UpdateJobTrigger(jobIDForTrigger, triggerDetail1 as SchedulerTrigger);
                                    Site.Logger.Report(LogType.Information, "Updated task schedule [ID: " + jobIDForTrigger, SolsaVelLog.TagList(new LogTag[] { LogTag.Event, LogTag.Control }), OperationRequest.UserName);
                                }
                            }
                            else if (triggerDetail1 is EventTrigger)
                            {
                                // Event triggers are replaced without checking whether the job is
                                // currently running.
                                Site.Jobs.UpdateJobTrigger(jobIDForTrigger, triggerDetail1 as EventTrigger);
                                Site.Logger.Report(LogType.Information, "Updated task trigger [ID: " + jobIDForTrigger, SolsaVelLog.TagList(new LogTag[] { LogTag.Event, LogTag.Control }), OperationRequest.UserName);
                            }
                            // Appended after whichever trigger branch ran, with a null payload.
                            response.AddOperationResponse(op.OperationType, null);

                            #endregion 0x00000015

                            break;
                        case OperationRequestType.Jobs_GetJobInfo:
                            #region 0x00000019

                            string id = op.GetArgument<string>("JobID");
                            // Whatever GetJobInfo returns for the ID is used directly as the
                            // payload.
                            response.AddOperationResponse(op.OperationType, Site.Jobs.GetJobInfo(id));

                            #endregion 0x00000019

                            break;
                        case OperationRequestType.Jobs_StopJob:
                            #region 0x00000018

                            string jobId1 = op.GetArgument<string>("JobID");
                            int jobInstanceID;
                            // JobInstanceID is optional: when it is present only that instance is
                            // stopped, and when it is absent every instance of the job is stopped.
                            if (op.TryGetArgument<int>("JobInstanceID", out jobInstanceID))
                            {
                                // Stop specific instance of specified job
                                Site.Jobs.StopJob_OneInstance(jobId1, jobInstanceID);
                                // Both branches log a message and then fall through to the same
                                // null response entry.
                                Site.Logger.Report(LogType.Information, "Attempted to stop task [ID: " + jobId1, SolsaVelLog.TagList(new LogTag[] { LogTag.Event }), OperationRequest.UserName);
                            }
                            else
                            {
                                // Stop all instances of specified job
                                Site.Jobs.StopJob_AllInstances(jobId1);
                                Site.Logger.Report(LogType.Information, "Failed to stop task [ID: " + jobId1, SolsaVelLog.TagList(new LogTag[] { LogTag.Event }), OperationRequest.UserName);
                            }
                            response.AddOperationResponse(op.OperationType, null);

                            #endregion 0x00000018

                            break;
                        case OperationRequestType.EventsTemplates_InsertTemplate:
                            #region 0x0000001b

                            EventTemplate templateNew = op.GetArgument<EventTemplate>("Template");
                            // The store returns the new template's integer ID, which is sent back
                            // as a string, unlike the other template cases, which return "OK" or
                            // the template.
                            int retID = Site.InsertEventTemplate(templateNew);
                            response.AddOperationResponse(op.OperationType, retID.ToString());

                            // The log line uses the template's name from the request and the ID
                            // the store returned.
                            Site.Logger.Report(LogType.Information, "Created a new template, " + templateNew.Name + ", [ID: " + retID.ToString() + "]", SolsaVelLog.TagList(new LogTag[] { LogTag.Event, LogTag.Control }), OperationRequest.UserName);

                            #endregion 0x0000001b

                            break;
                        case OperationRequestType.EventsTemplates_UpdateTemplate:
                            #region 0x0000001c

                            EventTemplate templateUp = op.GetArgument<EventTemplate>("Template");
                            // The template is identified by its own ID property; no separate ID
                            // argument is read.
                            Site.UpdateEventTemplate(templateUp);
                            response.AddOperationResponse(op.OperationType, "OK");

                            Site.Logger.Report(LogType.Information, "Updated template, " + templateUp.Name + ", [ID: " + templateUp.ID.ToString() + "]", SolsaVelLog.TagList(new LogTag[] { LogTag.Event, LogTag.Control }), OperationRequest.UserName);

                            #endregion 0x0000001c

                            break;
                        case OperationRequestType.EventsTemplates_DeleteTemplate:
                            #region 0x0000001d

                            string templateID = op.GetArgument<string>("TemplateID");
                            // The ID comes in as a string. int.Parse throws on non-numeric or
                            // out-of-range text, for example "12a", and that exception becomes a
                            // fault through the catch below.
                            int templateIDn = int.Parse(templateID);
                            Site.DeleteEventTemplate(templateIDn);

                            response.AddOperationResponse(op.OperationType, "OK");

                            Site.Logger.Report(LogType.Information, "Deleted template [ID: " + templateIDn.ToString() + "]", SolsaVelLog.TagList(new LogTag[] { LogTag.Event }), OperationRequest.UserName);
                            #endregion 0x0000001d

                            break;
                        case OperationRequestType.EventsTemplates_GetTemplate:
                            #region 0x0000001e

                            string templateidret = op.GetArgument<string>("TemplateID");
                            // Same string-to-int conversion as delete, with the same failure path
                            // for text that is not a valid integer.
                            int templateInumber = int.Parse(templateidret);
                            EventTemplate templateRetr = Site.GetEventTemplate(templateInumber);
                            // The retrieved template object is the payload, so the caller gets the
                            // whole template and not a status.
                            response.AddOperationResponse(op.OperationType, templateRetr);

                            #endregion 0x0000001e

                            break;
                        // Operation types not listed above are skipped silently and add no entry
                        // to the response.
                        default:
                            break;
                    }
                    #endregion switch
                }
                catch (FaultException)
                {
                    // Faults thrown further down pass through unchanged, so their specific fault
                    // details reach the client instead of being rewrapped.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other exception is turned into a fault carrying only its message and the
                    // UnknownError code, so the client does not see the original exception type or
                    // stack trace.
                    throw new FaultException<FENROBEXFault>(new FENROBEXFault(ex.Message, FENROBEXFaultCode.UnknownError));
                }
            }

            // Reached only when every operation in the batch completed without an exception.
            return response;
        }

        #endregion Methods
    }
}

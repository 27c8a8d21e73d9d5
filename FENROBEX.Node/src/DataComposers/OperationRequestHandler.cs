/*
 * Executes batches of node control requests. For each operation in a NodeOperationRequest it
 * switches on the operation type, calls the matching method on the node, its file fetcher, data
 * coordinator, event manager or data layer, and appends a result to one NodeOperationResponse.
 * Service start and stop cases share one static lock, so status changes and Start/Stop calls from
 * concurrent requests do not interleave. Data-editing cases catch exceptions from their inner call
 * and report True or False. Any other exception ends the batch: the operation gets an "Error"
 * entry and the method throws a FaultException, so the caller receives a fault instead of the
 * response.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Diagnostics;
using FENROBEX.Node.Common;
using FENROBEX.Node.Common.Configuration;
using FENROBEX.Node.DAL;
using FENROBEX.SolsaVel;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Node.PQZIPExporter;
using FENROBEX.Server.Common.Node;
using FENROBEX.Server.Common.RequestResponse.Node;
using FENROBEX.DBFramework;
using FENROBEX.PQZIPExporter;
using FENROBEX.Logger;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Threading;


namespace FENROBEX.Node.DataComposers
{
    /// <summary>
    /// Holds no state apart from the static lock and the export lists, so every call of DoOperation
    /// works only through the node passed in.
    /// </summary>
    public static class OperationRequestHandler
    {

        #region Private Fields

        /// <summary>
        /// Shared by every caller of DoOperation and used for the file fetcher, data coordinator
        /// and event manager alike, so a status change and its Start or Stop call cannot interleave
        /// with another request's start or stop of any of these services.
        /// </summary>
        static object _ServiceStateLock = new object();
        /// <summary>
        /// Fixed set of measured quantities included in every PQZIP export; each export copies it
        /// into a new list, and the request cannot add or remove parameters.
        /// </summary>
        static readonly BinaryParameter[] SupportedParametersForExport = new BinaryParameter[]
        {
            BinaryParameter.V1,
            BinaryParameter.V2,
            BinaryParameter.V3,
            BinaryParameter.VAB,
            BinaryParameter.VBC,
            BinaryParameter.VCA,
            BinaryParameter.VAVGLN,
            BinaryParameter.I1,
            BinaryParameter.I2,
            BinaryParameter.I3,
            BinaryParameter.IAVG,
            BinaryParameter.KWA,
            BinaryParameter.KWB,
            BinaryParameter.KWC,
            BinaryParameter.KW,
            BinaryParameter.PF,
            BinaryParameter.Frequency
        };

        /// <summary>
        /// Event categories passed to every PQZIP export, copied into a fresh list per export like
        /// the parameter array above.
        /// </summary>
        static readonly EventType[] SupportedEventTypesForExport = new EventType[]
        {
            // Sags, swells, interruptions, transients and waveforms are G4K_PQ events; digital,
            // activation and unknown events are G4K_SYSTEM ones.
            EventType.G4K_SYSTEM,
            EventType.G4K_PQ
        };
        #endregion

        #region Public Methods

        /// <summary>
        /// Called by our message receiver to perform requested operation(s).
        /// </summary>
        public static NodeOperationResponse DoOperation(NodeOperationRequest Request, FENROBEXNode Node)
        {
            // One response collects the results of all operations in the request, in the order
            // they are processed.
            NodeOperationResponse response = new NodeOperationResponse();

            // Operations run one after another on the calling thread; an exception that escapes a
            // case stops the loop, so later operations in the same request are not run.
            foreach (OperationRequest<OperationRequestType>.Operation operation in Request.Operations)
            {
                // The outer try turns any exception that escapes a case, including one thrown
                // while reading arguments, into a fault for the whole request.
                try
                {
                    OperationRequestType opType = operation.OperationType;

                    // There is no default branch: an operation type not listed here adds nothing
                    // to the response and raises no error.
                    switch (opType)
                    {
                        // Node.Start and Node.Stop run without the shared lock, unlike the
                        // per-service start and stop cases below.
                        case OperationRequestType.Node_Start:
                            {
                                Node.Start();
                                // Start and stop cases add a null result as acknowledgment;
                                // failures reach the outer catch and become faults.
                                response.AddOperationResponse(operation.OperationType, null);

                                break;
                            }

                        case OperationRequestType.Node_Stop:
                            {
                                Node.Stop();
                                response.AddOperationResponse(operation.OperationType, null);

                                break;
                            }

                        case OperationRequestType.FileFetcher_StartService:
                            {
                                // The status change and Start run together under the shared lock;
                                // an exception from either leaves the lock and becomes a fault for
                                // the request.
                                lock (_ServiceStateLock)
                                {
                                    // Arguments in order are Manual_Stopped, Manual_Start, then
                                    // the FTP file fetcher's config key; the stop case below
                                    // passes the same two statuses swapped.
                                    Node.ChangeServiceInitializationStatus(SolsaVelServiceInitializationStatus.Manual_Stopped,
                                        SolsaVelServiceInitializationStatus.Manual_Start, ConfigParams.SERVICE_INITIALIZATION_STATUS__FTP_FILE_FETCHER);

                                    Node._Comp_FTPAutoFileFetcher.Start();

                                    // The request's user name goes into the log entry along with
                                    // the System and User tags.
                                    Node.Logger.Report(LogType.Info, "Enabled downloading.",
                                        SolsaVelLog.TagList(LogTag.System, LogTag.User), Request.UserName);
                                }

                                // The response entry is added only after the lock is released.
                                response.AddOperationResponse(operation.OperationType, null);

                                break;
                            }

                        case OperationRequestType.FileFetcher_StopService:
                            {
                                lock (_ServiceStateLock)
                                {
                                    Node.ChangeServiceInitializationStatus(SolsaVelServiceInitializationStatus.Manual_Start,
                                        SolsaVelServiceInitializationStatus.Manual_Stopped, ConfigParams.SERVICE_INITIALIZATION_STATUS__FTP_FILE_FETCHER);

                                    Node._Comp_FTPAutoFileFetcher.Stop();

                                    Node.Logger.Report(LogType.Info, "Disabled downloading.",
                                        SolsaVelLog.TagList(LogTag.System, LogTag.User), Request.UserName);
                                }

                                response.AddOperationResponse(operation.OperationType, null);

                                break;
                            }

                        case OperationRequestType.FileFetcher_ConnectNow:
                            {
                                // GetFile is called without taking the shared lock and without
                                // changing the service status.
                                Node._Comp_FTPAutoFileFetcher.GetFile();

                                response.AddOperationResponse(operation.OperationType, null);
                                Node.Logger.Report(LogType.Info, "Attempted to force connection.",
                                    SolsaVelLog.TagList(LogTag.System), Request.UserName);

                                break;
                            }
                        case OperationRequestType.FileFetcher_Refresh:
                            {
                                // Refresh takes no arguments, and the case reports a null result.
                                Node._Comp_FTPAutoFileFetcher.Refresh();

                                response.AddOperationResponse(operation.OperationType, null);

                                break;
                            }
                        case OperationRequestType.FileFetcher_ResetPQZIPDirs:
                            {
                                // The reset is acknowledged with a null result and then logged
                                // under the Upload and System tags.
                                Node._Comp_FTPAutoFileFetcher.ResetPQZIPDirectories();

                                response.AddOperationResponse(operation.OperationType, null);

                                Node.Logger.Report(LogType.Info, "Reset PQZIP Directories.",
                                                SolsaVelLog.TagList(LogTag.Upload, LogTag.System), Request.UserName);
                                break;
                            }
                        case OperationRequestType.DataCoordinator_StartService:
                            {
                                lock (_ServiceStateLock)
                                {
                                    // Same pattern as the file fetcher, using the data
                                    // coordinator's config key: status switch first, then Start,
                                    // both inside the shared lock.
                                    Node.ChangeServiceInitializationStatus(SolsaVelServiceInitializationStatus.Manual_Stopped,
                                        SolsaVelServiceInitializationStatus.Manual_Start, ConfigParams.SERVICE_INITIALIZATION_STATUS__DATA_COORDINATOR);

                                    Node._Comp_DataCoordinator.Start();
                                    Node.Logger.Report(LogType.Info, "Enabled data processing.", SolsaVelLog.TagList(LogTag.Nodes), Request.UserName);
                                }

                                response.AddOperationResponse(operation.OperationType, null);

                                break;
                            }

                        case OperationRequestType.DataCoordinator_StopService:
                            {
                                lock (_ServiceStateLock)
                                {
                                    // Statuses are swapped relative to the start case, then Stop
                                    // runs, still under the lock.
                                    Node.ChangeServiceInitializationStatus(SolsaVelServiceInitializationStatus.Manual_Start,
                                        SolsaVelServiceInitializationStatus.Manual_Stopped, ConfigParams.SERVICE_INITIALIZATION_STATUS__DATA_COORDINATOR);

                                    Node._Comp_DataCoordinator.Stop();
                                    Node.Logger.Report(LogType.Info, "Disabled data processing.", SolsaVelLog.TagList(LogTag.Nodes), Request.UserName);
                                }

                                response.AddOperationResponse(operation.OperationType, null);


                                break;
                            }

                        case OperationRequestType.DataCoordinator_ParseNow:
                            {
                                // ProcessFile and then RecalcSummaries run in that order within
                                // this one operation; an exception from either goes to the outer
                                // catch.
                                Node._Comp_DataCoordinator.ProcessFile();
                                Node._Comp_DataCoordinator.RecalcSummaries();

                                response.AddOperationResponse(operation.OperationType, null);
                                Node.Logger.Report(LogType.Info, "Attempted to force file parsing.", SolsaVelLog.TagList(LogTag.Nodes), Request.UserName);

                                break;
                            }
                        case OperationRequestType.DataCoordinator_Refresh:
                            {
                                Node._Comp_DataCoordinator.Refresh();

                                response.AddOperationResponse(operation.OperationType, null);

                                break;
                            }

                        case OperationRequestType.DataCoordinator_RecalculateRecords:
                            {
                                // Arguments are read outside the inner try, so an exception while
                                // reading StartTime or EndTime becomes a fault rather than a False
                                // result.
                                DateTime start = operation.GetArgument<DateTime>("StartTime");
                                // The invariant culture gives the same month/day/year, 24-hour
                                // text on every machine, and " UTC" is appended as text without
                                // checking the value's Kind; the string is used only in log
                                // messages.
                                string startAsString = String.Format("{0} UTC", start.ToString(System.Globalization.CultureInfo.InvariantCulture));

                                DateTime end = operation.GetArgument<DateTime>("EndTime");
                                string endAsString = String.Format("{0} UTC", end.ToString(System.Globalization.CultureInfo.InvariantCulture));

                                // result is assigned on both paths, so this case always answers
                                // with a definite outcome.
                                bool result;
                                try
                                {
                                    // The range is passed on as received; this case does not check
                                    // that start precedes end.
                                    Node._Comp_DataCoordinator.AddRecalcRecords(start, end);
                                    result = true;

                                    Node.Logger.Report(LogType.Info, $"Initiated recalculate of data between {startAsString} and {endAsString}", SolsaVelLog.TagList(LogTag.Nodes, LogTag.Upload), Request.UserName);
                                }
                                catch (Exception ex)
                                {
                                    result = false;

                                    // Only the exception message goes into the log entry, not the
                                    // exception object.
                                    Node.Logger.Report(LogType.Error, $"Failed to perform recalculate of data between {startAsString} and {endAsString}  Exception : {ex.Message}", SolsaVelLog.TagList(LogTag.Nodes, LogTag.Upload), Request.UserName);
                                }


                                // bool.ToString yields "True" or "False", the same strings as
                                // bool.TrueString and bool.FalseString used by the cases below.
                                response.AddOperationResponse(operation.OperationType, result.ToString());
                                break;
                            }
                        case OperationRequestType.DataCoordinator_DeleteData:
                            {
                                DateTime start = operation.GetArgument<DateTime>("StartTime");
                                string startAsString = String.Format("{0} UTC",start.ToString(System.Globalization.CultureInfo.InvariantCulture));

                                DateTime end = operation.GetArgument<DateTime>("EndTime");
                                string endAsString = String.Format("{0} UTC", end.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                
                                try
                                {
                                    // The request is logged before the deletion runs, so the log
                                    // shows the attempt even if DeleteData then throws.
                                    Node.Logger.Report(LogType.Info, $"Request Received Deleting data between {startAsString} and {endAsString}", SolsaVelLog.TagList(LogTag.Nodes, LogTag.Upload), Request.UserName);
                                    
                                    Node._Comp_DataCoordinator.DeleteData(start, end);

                                    // True is added only after DeleteData returns without
                                    // throwing.
                                    response.AddOperationResponse(operation.OperationType, bool.TrueString);
                                }
                                catch (Exception ex)
                                {
                                    response.AddOperationResponse(operation.OperationType, bool.FalseString);

                                    // This Report overload also receives the exception object
                                    // alongside its message.
                                    Node.Logger.Report(LogType.Error, $"Failed to delete data between {startAsString} and {endAsString} ex: {ex.Message}", SolsaVelLog.TagList(LogTag.Nodes, LogTag.Upload), ex, Request.UserName);
                                }

                                break;
                            }
                        case OperationRequestType.SwitchPhases:
                            {
                                DateTime start = operation.GetArgument<DateTime>("StartTime");
                                string startAsString = String.Format("{0} UTC", start.ToString(System.Globalization.CultureInfo.InvariantCulture));

                                DateTime end = operation.GetArgument<DateTime>("EndTime");
                                // The end time is formatted with the current culture's short date
                                // and short time patterns rather than the invariant culture; it is
                                // used only in log text.
                                string endAsString = end.ToShortDateString() + " " + end.ToShortTimeString() + " UTC";

                                // Source and destination parameters are passed to SwitchPhases in
                                // that order after the range.
                                BinaryParameter sourceP = operation.GetArgument<BinaryParameter>("SourceParam");
                                BinaryParameter destP = operation.GetArgument<BinaryParameter>("DestParam");

                                try
                                {
                                    Node._Comp_DataCoordinator.SwitchPhases(start, end, sourceP, destP);

                                    response.AddOperationResponse(operation.OperationType, bool.TrueString);

                                    // Success is logged only after the True entry has been added.
                                    Node.Logger.Report(LogType.Info, $"Switched phase {sourceP.ToString()} to phase {destP.ToString()} between {startAsString} and {endAsString}", SolsaVelLog.TagList(LogTag.Nodes, LogTag.Upload), Request.UserName);
                                }
                                catch (Exception ex)
                                {
                                    response.AddOperationResponse(operation.OperationType, bool.FalseString);

                                    Node.Logger.Report(LogType.Error, $"Failed to switch phase {sourceP.ToString()} to phase {destP.ToString()} between {startAsString} and {endAsString}  Exception : {ex.Message}", SolsaVelLog.TagList(LogTag.Nodes, LogTag.Upload), Request.UserName);
                                }

                                break;
                            }
                        case OperationRequestType.DataCoordinator_UpdateFactorValues:
                            {
                                DateTime start = operation.GetArgument<DateTime>("StartTime");
                                string startAsString = String.Format("{0} UTC", start.ToString(System.Globalization.CultureInfo.InvariantCulture));

                                DateTime end = operation.GetArgument<DateTime>("EndTime");
                                string endAsString = end.ToShortDateString() + " " + end.ToShortTimeString() + " UTC";

                                // Maps each parameter to the float factor applied to it over the
                                // range.
                                var updatedValues = operation.GetArgument<Dictionary<FENROBEX.Server.Common.Data.Enums.BinaryParameter, float>>("FactorValues");
                                // Keys is read here, outside the inner try, so a null dictionary
                                // throws a NullReferenceException that the outer catch turns into
                                // a fault.
                                string usedParameters = StringUtils.CollectionToString(updatedValues.Keys, ",");


                                try
                                {

                                    // The dictionary is passed on to the data coordinator as
                                    // received.
                                    Node._Comp_DataCoordinator.UpdateFactorValues(start, end, updatedValues);

                                    response.AddOperationResponse(operation.OperationType, bool.TrueString);
                                    Node.Logger.Report(LogType.Info, $"Added factors to parameters {usedParameters} between {startAsString} and {endAsString}", SolsaVelLog.TagList(LogTag.Nodes, LogTag.Upload), Request.UserName);
                                }
                                catch (Exception ex)
                                {
                                    response.AddOperationResponse(operation.OperationType, bool.FalseString);

                                    Node.Logger.Report(LogType.Error, $"Failed to add factors to parameters {usedParameters} between {startAsString} and {endAsString}  Exception : {ex.Message}", SolsaVelLog.TagList(LogTag.Nodes, LogTag.Upload), Request.UserName);
                                }
                                break;
                            }
                        case OperationRequestType.DataCoordinator_DeleteNullRows:
                            {
                                // The table names are handed to DeleteNullRows as received; their
                                // contents are not checked here.
                                List<string> tablesToCheck = operation.GetArgument<List<string>>("TableList");

                                try
                                {
                                    Node._Comp_DataCoordinator.DeleteNullRows(tablesToCheck);

                                    response.AddOperationResponse(operation.OperationType, bool.TrueString);
                                    Node.Logger.Report(LogType.Info, $"Deleting null records from database.", SolsaVelLog.TagList(LogTag.Upload, LogTag.Database), Request.UserName);
                                }
                                catch (Exception ex)
                                {
                                    response.AddOperationResponse(operation.OperationType, bool.FalseString);

                                    Node.Logger.Report(LogType.Error, $"Failed to Delete null rows {ex.Message}", SolsaVelLog.TagList(LogTag.Nodes, LogTag.Upload), Request.UserName);
                                }

                                break;
                            }
                        case OperationRequestType.EventManager_StartService:
                            {
                                lock (_ServiceStateLock)
                                {
                                    // Status switch under the event manager's config key, then
                                    // Start; unlike the other services, no log entry is written
                                    // for this case.
                                    Node.ChangeServiceInitializationStatus(SolsaVelServiceInitializationStatus.Manual_Stopped,
                                        SolsaVelServiceInitializationStatus.Manual_Start, ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_MANAGER);

                                    Node.EventManager.Start();
                                }

                                response.AddOperationResponse(operation.OperationType, null);
                                break;
                            }
                        case OperationRequestType.EventManager_StopService:
                            {
                                lock (_ServiceStateLock)
                                {
                                    Node.ChangeServiceInitializationStatus(SolsaVelServiceInitializationStatus.Manual_Start,
                                        SolsaVelServiceInitializationStatus.Manual_Stopped, ConfigParams.SERVICE_INITIALIZATION_STATUS__EVENT_MANAGER);

                                    // Stop runs after the statuses are swapped back, also without
                                    // a log entry.
                                    Node.EventManager.Stop();
                                }

                                response.AddOperationResponse(operation.OperationType, null);
                                break;
                            }

                        // The DAL is cast to IDatabaseMaintenance for the rebuild; if it does not
                        // implement that interface, the cast throws InvalidCastException, which
                        // the outer catch turns into a fault.
                        case OperationRequestType.DAL_RebuildIndexes:
                            {
                                ((IDatabaseMaintenance)Node.DAL).RebuildAllIndexes();

                                response.AddOperationResponse(operation.OperationType, null);

                                break;
                            }

                        case OperationRequestType.ResetNodeRecovery:
                        {
                            // Only a null acknowledgment is added; no node method is called.
                            response.AddOperationResponse(operation.OperationType, null);

                            break;
                        }

                        case OperationRequestType.DAL_GetFirstAvailableBinaryDataStartTime:
                            {
                                // The three lookups below share one shape: read the range, then
                                // ask the DAL for the first available start time in it.
                                DateTime start = operation.GetArgument<DateTime>("StartTime");
                                DateTime end = operation.GetArgument<DateTime>("EndTime");
                                DateTime? startDate;
                                try
                                {
                                    startDate = Node.DAL.GetFirstAvailableBinaryDataStartTime(start, end);
                                }
                                catch
                                {
                                    // Any exception from the lookup is swallowed and
                                    // DateTime.MinValue is reported, so a failed lookup is
                                    // answered like a value instead of a fault and the batch
                                    // continues.
                                    startDate = DateTime.MinValue;
                                }
                                // The nullable DateTime is added as the result object, so whatever
                                // the DAL returns, including null if it does, goes to the caller.
                                response.AddOperationResponse(operation.OperationType, startDate);

                                break;
                            }

                        case OperationRequestType.DAL_GetFirstAvailableEventStartTime:
                            {
                                DateTime start = operation.GetArgument<DateTime>("StartTime");
                                DateTime end = operation.GetArgument<DateTime>("EndTime");
                                DateTime? startDate;
                                try
                                {
                                    startDate = Node.DAL.GetFirstAvailableEventStartTime(start, end);
                                }
                                catch
                                {
                                    startDate = DateTime.MinValue;
                                }
                                response.AddOperationResponse(operation.OperationType, startDate);

                                break;
                            }

                        case OperationRequestType.DAL_GetFirstAvailableEventBasedDataStartTime:
                            {
                                DateTime start = operation.GetArgument<DateTime>("StartTime");
                                DateTime end = operation.GetArgument<DateTime>("EndTime");
                                DateTime? startDate;
                                try
                                {
                                    startDate = Node.DAL.GetFirstAvailableEventBasedDataStartTime(start, end);
                                }
                                catch
                                {
                                    startDate = DateTime.MinValue;
                                }
                                response.AddOperationResponse(operation.OperationType, startDate);

                                break;
                            }

                        case OperationRequestType.DATABASE_UpdateLastDatabaseStatus:
                            {
                                // The outcome of the connection check decides which status and
                                // which timestamp are written on the DAL.
                                bool connectionExists = Node.CheckDatabaseConnection();

                                if (connectionExists)
                                {
                                    // A working connection sets the status to Initial and stamps
                                    // the time of the last good connection in UTC.
                                    Node.DAL.LastDatabaseStatusImproved = DatabaseStatus.Initial;
                                    Node.DAL.TimeOfLastGoodDatabaseConnection = DateTime.UtcNow;
                                }
                                else
                                {
                                    // A failed check sets Critical and stamps the error time
                                    // instead; the other timestamp keeps its previous value.
                                    Node.DAL.LastDatabaseStatusImproved = DatabaseStatus.Critical;
                                    Node.DAL.TimeOfLastDatabaseConnectionError = DateTime.UtcNow;
                                }

                                // This case adds no entry to the response.
                                break;
                            }

                        case OperationRequestType.DATABASE_GetDatabaseStatistics:
                            {
                                // The statistics object is returned directly as the operation's
                                // result.
                                response.AddOperationResponse(operation.OperationType, Node.GetDatabaseDataStatistics());
                                Node.Logger.Report(LogType.Info, "Requested database statistics.", SolsaVelLog.TagList(LogTag.Upload), Request.UserName);
                                break;
                            }

                        case OperationRequestType.PQZIPExporter_Export:
                            {

                                // A new exporter is created for each request over the node's DAL,
                                // and IncludeDigitalIO is turned on for every export.
                                FENROBEX.PQZIPExporter.PQZIPExporter exporter = new FENROBEX.PQZIPExporter.PQZIPExporter(Node.DAL);
                                exporter.IncludeDigitalIO = true;

                                // Export writes the whole archive into this in-memory stream, so
                                // the archive is held in memory before it is copied out.
                                MemoryStream zipStream = new MemoryStream();

                                List<BinaryParameter> supportedBinaryParams = SupportedParametersForExport.ToList();
                                List<EventType> supportedEventTypes = SupportedEventTypesForExport.ToList();

                                DateTime requestedStart, requestedEnd;
                                DateTime actualBinaryStart = DateTime.MinValue;
                                DateTime actualBinaryEnd = DateTime.MinValue;

                                // The requested range and the three option arguments are read
                                // outside any inner try, so an exception while reading them
                                // becomes a fault.
                                requestedStart = operation.GetArgument<DateTime>("StartTime");
                                requestedEnd = operation.GetArgument<DateTime>("EndTime");

                                bool includeFileHeader = operation.GetArgument<bool>("IncludeFileHeader");
                                bool includeDefaultInfoRecord = operation.GetArgument<bool>("IncludeDefaultInfoRecord");

                                DataTimeOption option = operation.GetArgument<DataTimeOption>("DataTimeOption");

                                // Export returns true on success and, through the out parameters,
                                // supplies the actual first and last binary data times, which are
                                // reported alongside the requested range.
                                if (exporter.Export(supportedBinaryParams, supportedEventTypes, requestedStart, requestedEnd, zipStream, includeFileHeader, includeDefaultInfoRecord, option, out actualBinaryStart, out actualBinaryEnd))
                                {

                                    // ToArray copies the stream's contents into the byte array
                                    // sent in the response.
                                    byte[] tempData = zipStream.ToArray();
                                    PQZIPDataResponse pqzipDataResponse = new PQZIPDataResponse();
                                    pqzipDataResponse.RequestedStartTime = requestedStart;
                                    pqzipDataResponse.RequestedEndTime = requestedEnd;
                                    pqzipDataResponse.ActualBinaryStartTime = actualBinaryStart;
                                    pqzipDataResponse.ActualBinaryEndTime = actualBinaryEnd;
                                    pqzipDataResponse.PQZIPData = tempData;
                                    response.AddOperationResponse(operation.OperationType, pqzipDataResponse);
                                  }
                                else
                                {
                                    // On a false return the result is the string "Error" instead
                                    // of a PQZIPDataResponse, so callers must check the result's
                                    // type.
                                    response.AddOperationResponse(operation.OperationType, "Error");
                                }

                                break;
                            }

                        case OperationRequestType.PQZIPFile_Delete:
                            {
                                bool result = true;

                                // The file name is passed to RemoveFile unchanged.
                                String fileToDelete = operation.GetArgument<string>("Filename");

                                try
                                {
                                    Node.DAL.PQZipFiles.RemoveFile(fileToDelete);

                                    Node.Logger.Report(LogType.Info, $"Deleted PQZIP file {fileToDelete}", SolsaVelLog.TagList(LogTag.Database, LogTag.Upload), Request.UserName);
                                }
                                catch
                                {
                                    // Any exception from RemoveFile is swallowed; the result
                                    // becomes false and a log entry records the file name.
                                    result = false;

                                    Node.Logger.Report(LogType.Info, $"Failed to delete PQZIP file {fileToDelete}", SolsaVelLog.TagList(LogTag.Database, LogTag.Upload), Request.UserName);
                                }


                                // The bool itself is added, unlike the data-editing cases, which
                                // send "True" or "False" strings.
                                response.AddOperationResponse(operation.OperationType, result);

                                break;
                            }
                    }
                }
                catch (FaultException)
                {
                    // A FaultException is already a service fault, so the entry is marked "Error"
                    // and the same exception is rethrown unchanged; neither catch returns the
                    // response, so its entries reach no caller.
                    response.AddOperationResponse(operation.OperationType, "Error");
                    throw;
                }
                catch (Exception e)
                {
                    // Any other exception is wrapped in a FaultException<FENROBEXFault> carrying
                    // only its message and the Unknown code.
                    response.AddOperationResponse(operation.OperationType, "Error");
                    throw (new FaultException<FENROBEXFault>(
                        new FENROBEXFault(e.Message, FENROBEXFaultCode.Unknown)));
                }
            }

            // Reached only when every operation finished without an escaping exception.
            return response;
        }

        #endregion
    }
}

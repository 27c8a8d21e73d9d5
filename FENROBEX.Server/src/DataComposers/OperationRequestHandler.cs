/*
 * Runs a batch of administrative operations sent to the server and gathers their results into one
 * response. DoOperation works through the request's operations in order and switches on each
 * operation type. It reads typed arguments by name through TryGetArgument, calls the matching
 * method on the FENROBEXServer it was given, and for most types adds a success flag or a data
 * object to one shared ServerOperationResponse. Most cases catch their own failures and report
 * false or null. An unknown type, or an exception that a case lets escape, becomes a FENROBEXFault
 * and ends the whole batch. Actions are logged through Server.Logger with tags and the name of the
 * requesting user.
 */
namespace FENROBEX.Server.DataComposers
{
    // -----------------------------------------------------------------------------------------------------------------
    // System Imports    
    // -----------------------------------------------------------------------------------------------------------------
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Security.Cryptography.X509Certificates;
    // -----------------------------------------------------------------------------------------------------------------
    // FENROBEX Imports
    // -----------------------------------------------------------------------------------------------------------------
    using FENROBEX.Server.Common.Configuration;
    using FENROBEX.Server.Common.Exceptions;
    using FENROBEX.Server.Common.Jobs;
    using FENROBEX.Server.Common.NotificationMessages;
    using FENROBEX.Server.Common.SolsaVel;
    using FENROBEX.Server.Common.RequestResponse.Common;
    using FENROBEX.Server.Common.RequestResponse.Server;
    using FENROBEX.DAL;
    using FENROBEX.Logger;
    using FENROBEX.Server.Common.Server;


    /// <summary>
    /// Every call works only on the request and the server passed to DoOperation. Results are
    /// handed back through the returned response, not kept here.
    /// </summary>
    public static class OperationRequestHandler
    {
        // PRAGMA MARK - Internal Static Variable
        private static Object _ServiceStateLock = new Object();


        // PRAGMA MARK - Internal Static Functions
        internal static ServerOperationResponse DoOperation(
            ServerOperationRequest OperationRequest,
            FENROBEXServer Server)
        {
            // One response object collects the entries of all operations in request order. It is
            // returned only after the last operation has run. If any operation ends in a fault,
            // the entries of the operations already run are never sent, although their effects on
            // the server remain. For example, a batch of Import_Components followed by an
            // unsupported type runs the import, then returns a fault instead of the import's true.
            ServerOperationResponse oOpResponse =
                new ServerOperationResponse();

            // process all operation requests
            foreach(OperationRequest<OperationRequestType>.Operation oOperation in
                OperationRequest.Operations)
            {
                // Each operation has its own try, so the catches at the end of the loop see only
                // exceptions that a case lets escape. Examples are the unsupported type, or a
                // failure in a step that has no handler of its own.
                try
                {
                    // Variables declared in one case share the scope of the whole switch. That is
                    // why later cases use distinct names such as SizeEventID, and why
                    // GetJobOutputFileForNotification reuses Offset and DataLength from
                    // GetJobOutputFile. ResetServiceHost, TestDatabaseConnection,
                    // SetMovingStatusOfComponent and InitializeComponent add no entry, so the
                    // response may hold fewer entries than the request has operations.
                    switch(oOperation.OperationType)
                    {
                        // ImportComponents
                        case OperationRequestType.Import_Components:
                            // Starts as true and becomes false only if ImportComponents throws.
                            // The exception itself is dropped and not logged here, and the batch
                            // moves on.
                            bool ImportComponentsSuccess = true;
                            try
                            {
                                Server.ImportComponents();
                            }
                            catch
                            {
                                ImportComponentsSuccess = false;
                            }

                            // Add operation response
                            oOpResponse.AddOperationResponse(
                                oOperation.OperationType,
                                ImportComponentsSuccess);
                            break;

                        // DeleteLogEntries
                        case OperationRequestType.DeleteLogEntries:
                            // The nullable values stay null when their argument is missing, and
                            // the two text fields stay empty. This way both the success message
                            // and the failure message can be built, whatever point the steps below
                            // reach.
                            bool DeleteLogEntriesSuccess = true;
                            DateTime? StartDate = null;
                            String StartDateTime = String.Empty;
                            DateTime? EndDate = null;
                            String EndDateTime = String.Empty;
                            LogType? MessageLogType = null;
                            try
                            {
                                // retrieve Start Date
                                DateTime dtOpDate;

                                // The date is passed on as received. The " UTC" suffix is only
                                // text in the log message and does not convert the value.
                                // ToShortDateString and ToShortTimeString format with the server's
                                // current culture.
                                if (oOperation.TryGetArgument<DateTime>("StartDate",
                                    out dtOpDate))
                                {
                                    StartDate = dtOpDate;
                                    StartDateTime = 
                                        StartDate.Value.ToShortDateString() + " " +
                                        StartDate.Value.ToShortTimeString() + " UTC";
                                }

                                // Handled the same way as StartDate. A missing EndDate leaves
                                // EndDate null and EndDateTime empty, so the message then ends in
                                // "and ."
                                if (oOperation.TryGetArgument<DateTime>("EndDate",
                                    out dtOpDate))
                                {
                                    EndDate = dtOpDate;
                                    EndDateTime =
                                        EndDate.Value.ToShortDateString() + " " +
                                        EndDate.Value.ToShortTimeString() + " UTC";
                                }

                                // retrieve message log type
                                LogType lpMessageLogType;

                                // Without a LogType argument, MessageLogType stays null and is
                                // passed to DeleteLogEntries as null. In the messages, ToString on
                                // an empty nullable gives an empty string, so the text reads "of
                                // type  between".
                                if (oOperation.TryGetArgument<LogType>(
                                    "LogType",
                                    out lpMessageLogType))
                                {
                                    MessageLogType = lpMessageLogType;
                                }


                                // remove log entries
                                Server.DeleteLogEntries(
                                    StartDate,
                                    EndDate,
                                    MessageLogType);

                                // log informational entry that log entries were removed
                                Server.Logger.Report(
                                    LogType.Informational,
                                    "Removed log entries of type " +
                                        MessageLogType.ToString() + " between " +
                                        StartDateTime + " and " + EndDateTime + ".",
                                    SolsaVelLog.TagList(
                                        LogTag.Maintenance,
                                        LogTag.Database),
                                        OperationRequest.UserName);
                            }
                            catch(System.Exception ex)
                            {
                                // log error that operation has failed
                                DeleteLogEntriesSuccess = false;

                                // The failure is logged as an error with the exception attached
                                // and the same range text as the success message. The exception is
                                // not rethrown, so the batch goes on with the next operation.
                                Server.Logger.Report(
                                    LogType.Error,
                                    "Failed to remove log entries of type " + MessageLogType +
                                        " between " + StartDateTime + " and " + EndDateTime + ".",
                                    SolsaVelLog.TagList(
                                        LogTag.Maintenance,
                                        LogTag.Database),
                                        ex,
                                        OperationRequest.UserName);
                            }

                            // Add operation response
                            oOpResponse.AddOperationResponse(
                                oOperation.OperationType,
                                DeleteLogEntriesSuccess);
                            break;
                         
                        // DisableNotification
                        case OperationRequestType.DisableNotification:
                            // Becomes false if reading the argument, the server call or the
                            // success log throws.
                            bool DisableNotificationSucces = true; 
                            NotifyMessage NotifyMessage = null; 

                            try 
                            {
                                // The return value is not checked. Any failure that follows is
                                // caught below, which is why the catch tests NotifyMessage before
                                // it reads the ID.
                                oOperation.TryGetArgument<NotifyMessage>(
                                    "Notification",
                                    out NotifyMessage);

                                Server.DisbleNotification(NotifyMessage);

                                // Reached only after the server call has returned. The ID read
                                // here belongs to the notification that was passed to it.
                                Server.Logger.Report(LogType.Informational,
                                    "Disabled notification with ID " +
                                        NotifyMessage.NotifyMessageID + ".",
                                    SolsaVelLog.TagList(LogTag.Notifications, LogTag.Database),
                                    OperationRequest.UserName);
                            }
                            catch
                            {
                                DisableNotificationSucces = false;

                                // Picks the message by whether a notification object was obtained.
                                // The ID is read only when the object exists, so the failure log
                                // cannot itself throw on a null reference.
                                if (NotifyMessage != null)
                                {
                                    Server.Logger.Report(LogType.Informational,
                                        "Failed to disable notification with ID " +
                                            NotifyMessage.NotifyMessageID + ".",
                                        SolsaVelLog.TagList(LogTag.Notifications, LogTag.Database),
                                        OperationRequest.UserName);
                                }
                                else
                                {
                                    Server.Logger.Report(LogType.Informational,
                                        "Failed to disable notification.",
                                        SolsaVelLog.TagList(LogTag.Notifications, LogTag.Database),
                                        OperationRequest.UserName);
                                }
                            }
                           
                            // add operation response
                            oOpResponse.AddOperationResponse(
                                oOperation.OperationType,
                                DisableNotificationSucces);

                            break;

                        // SetSecurityOnOff
                        case OperationRequestType.SetSecurityOnOff:
                            // EnableSecurity starts false so that the catch can pick a message
                            // even when the argument was never read.
                            bool SetSecurityOnOffSuccess = true;
                            bool EnableSecurity = false;
                            try
                            {
                                // When the argument is missing, nothing changes and nothing is
                                // logged, and the response still reports true for this operation.
                                if (oOperation.TryGetArgument<bool>("EnableSecurity", out EnableSecurity))
                                {
                                    // Setting IsSecurityEnabled is the only step that changes the
                                    // server. The log line follows only if the setter returns
                                    // without throwing.
                                    Server.IsSecurityEnabled = EnableSecurity;

                                    if (EnableSecurity)
                                    {
                                        Server.Logger.Report(LogType.Informational,
                                            "Turned security on.",
                                            SolsaVelLog.TagList(LogTag.Security),
                                            OperationRequest.UserName);
                                    }
                                    else
                                    {
                                        Server.Logger.Report(LogType.Informational,
                                            "Turned security off.",
                                            SolsaVelLog.TagList(LogTag.Security),
                                            OperationRequest.UserName);
                                    }
                                }
                            }
                            catch
                            {
                                SetSecurityOnOffSuccess = false;

                                // The message follows the requested value. An exception from the
                                // setter is reported as a failure to reach that state, for example
                                // "Failed to turn security on." when true was requested.
                                if (EnableSecurity)
                                {
                                    Server.Logger.Report(LogType.Informational,
                                        "Failed to turn security on.",
                                        SolsaVelLog.TagList(LogTag.Security),
                                        OperationRequest.UserName);
                                }
                                else
                                {
                                    Server.Logger.Report(LogType.Informational,
                                        "Failed to turn security off.",
                                        SolsaVelLog.TagList(LogTag.Security),
                                        OperationRequest.UserName);
                                }
                            }

                            // Add operation response
                            oOpResponse.AddOperationResponse(
                                oOperation.OperationType,
                                SetSecurityOnOffSuccess);
                            break;

                        // SetAsPrimarySecurityServer
                        case OperationRequestType.SetAsPrimarySecurityServer:
                            // Both arguments start with defaults so that the failure messages can
                            // still be built if reading them throws.
                            bool SetAsPrimarySecurityServerSuccess = true;
                            bool SetAsPrimarySecurityServer = false;
                            Uri PrimarySecurityServerURL = null;
                            try
                            {
                                // The return values of both reads are not checked. The flag and
                                // the URL are passed to SetAsPrimarySecurityServer together, as
                                // they stand after the reads.
                                oOperation.TryGetArgument<bool>("SetAsPrimarySecurityServer",
                                    out SetAsPrimarySecurityServer);
                                oOperation.TryGetArgument<Uri>("PrimaryServerURL",
                                    out PrimarySecurityServerURL);

                                // The flag chooses between making this server a primary security
                                // server and stopping it from acting as one. The URL is passed in
                                // both cases.
                                Server.SetAsPrimarySecurityServer(
                                    SetAsPrimarySecurityServer,
                                    PrimarySecurityServerURL);

                                // The log text includes the URL. A missing URL shows as empty
                                // text.
                                if (SetAsPrimarySecurityServer)
                                    Server.Logger.Report(LogType.Informational,
                                        "Set server at " + PrimarySecurityServerURL +
                                            " as a Primary Security Server.",
                                        SolsaVelLog.TagList(LogTag.Security),
                                        OperationRequest.UserName);
                                else
                                    Server.Logger.Report(LogType.Informational,
                                        "Disabled server at " + PrimarySecurityServerURL +
                                            " from acting as a Primary Security Server.",
                                        SolsaVelLog.TagList(LogTag.Security),
                                        OperationRequest.UserName);
                            }
                            catch
                            {
                                // The failure message names the requested direction, matching the
                                // success messages above, and the batch continues with the next
                                // operation.
                                SetAsPrimarySecurityServerSuccess = false;

                                if (SetAsPrimarySecurityServer)
                                    Server.Logger.Report(LogType.Informational,
                                        "Failed to set server at " + PrimarySecurityServerURL +
                                            " as a Primary Security Server.",
                                        SolsaVelLog.TagList(LogTag.Security),
                                        OperationRequest.UserName);
                                else
                                    Server.Logger.Report(LogType.Informational,
                                        "Failed to disable server at " + PrimarySecurityServerURL +
                                            " from acting as a Primary Security Server.",
                                        SolsaVelLog.TagList(LogTag.Security),
                                        OperationRequest.UserName);
                            }

                            // Add operation response
                            oOpResponse.AddOperationResponse(
                                oOperation.OperationType,
                                SetAsPrimarySecurityServerSuccess);
                            break;

                        // ResetServiceHost
                        case OperationRequestType.ResetServiceHost:
                            // The host is closed and initialised before the guarded open. If
                            // either of these two calls throws, the catches at the end of the loop
                            // turn the exception into a fault, and this case writes no log entry.
                            Server.CloseServiceHost();
                            Server.InitServiceHost();
                            // A failure to reopen the host is logged as an error and then ends
                            // the batch. No entry is added to the response.
                            try
                            {
                                Server.OpenServiceHost();
                            }
                            catch(System.Exception ex)
                            {
                                Server.Logger.Report(
                                    LogType.Error,
                                    "Failed to reopen service host during reset.",
                                    SolsaVelLog.TagList(LogTag.General),
                                    ex,
                                    OperationRequest.UserName);
                                // Rethrowing leaves the exception to the handlers at the end of
                                // the loop. A FaultException passes through unchanged, and any
                                // other type is wrapped as a FENROBEXFault with the SystemError
                                // code.
                                throw;
                            }

                            // Reached only when the open succeeded. This case reports success only
                            // through this log line, never through the response.
                            Server.Logger.Report(LogType.Informational,
                                "Reset of service host.",
                                SolsaVelLog.TagList(LogTag.General),
                                OperationRequest.UserName);
                            break;

                        // TestDatabaseConnection
                        case OperationRequestType.TestDatabaseConnection:
                            // Records the result in the DAL's status fields instead of adding a
                            // response entry. Each branch stamps only its own UTC time, so the
                            // last good connection and the last error keep separate times. For
                            // example, a failed check leaves TimeOfLastGoodDatabaseConnection at
                            // its earlier value. An exception from CheckDatabaseConnection ends
                            // the batch as a fault.
                            if (Server.CheckDatabaseConnection())
                            {
                                Server.DAL.LastDatabaseStatusImproved =
                                    FENROBEX.DBFramework.DatabaseStatus.Connected;
                                Server.DAL.TimeOfLastGoodDatabaseConnection =
                                    DateTime.UtcNow;
                            }
                            else
                            {
                                Server.DAL.LastDatabaseStatusImproved =
                                    FENROBEX.DBFramework.DatabaseStatus.Disconnected;
                                Server.DAL.TimeOfLastDatabaseConnectionError =
                                    DateTime.UtcNow;
                            }
                            break;



                        // GetDatabaseDataStatistics
                        case OperationRequestType.GetDatabaseDataStatistics:
                            // The statistics object itself becomes the entry. This case has no
                            // inner try, so an exception from GetDatabaseDataStatistics ends the
                            // batch as a fault, and no log line is written.
                            oOpResponse.AddOperationResponse(
                                oOperation.OperationType,
                                Server.GetDatabaseDataStatistics());
                            Server.Logger.Report(LogType.Informational,
                                "Retrieved database statistics.",
                                SolsaVelLog.TagList(LogTag.Database),
                                OperationRequest.UserName);
                            break;

                        // SetMovingStatusOfComponent
                        /********************************************************************
                         * ! This function is used to signify that a component is involved  *
                         * in a server configuration change process.                        *
                         ********************************************************************/
                        case OperationRequestType.SetMovingStatusOfComponent:
                            // extract physical name of component out of request
                            string PhysicalName;
                            // The return value is not checked. PhysicalName is passed to
                            // SetComponentMovingStatus as the read left it.
                            oOperation.TryGetArgument<string>("PhysicalName", out PhysicalName);

                            // extract new moving status of the component out of request
                            string NewStatus = String.Empty;
                            oOperation.TryGetArgument<string>("Status", out NewStatus);

                            // An empty or missing status skips the update, so the component's
                            // moving status is left unchanged and no response entry is added
                            // either way.
                            if (!String.IsNullOrEmpty(NewStatus))
                            {
                                // convert string status into SolsaVelStatus
                                SolsaVelStatus TempStatus;
                                // The text must match a SolsaVelStatus member name or a numeric
                                // value. The comparison is case-sensitive, because this overload
                                // takes no ignoreCase flag.
                                Enum.TryParse<SolsaVelStatus>(NewStatus, out TempStatus);

                                // update the moving status of the component
                                Server.SetComponentMovingStatus(PhysicalName, TempStatus);
                            }

                            break;

                        // InitializeComponent
                        case OperationRequestType.InitializeComponent:
                            // extract component descriptor out of request
                            SolsaVelDescriptor SolsaVelDescriptor;
                            // The descriptor is passed to InitComponent as the read left it. No
                            // entry is added, and an exception from InitComponent ends the batch
                            // as a fault.
                            oOperation.TryGetArgument<SolsaVelDescriptor>("ComponentDescriptor",
                                out SolsaVelDescriptor);

                            Server.InitComponent(SolsaVelDescriptor);

                            break;

                        // GetJobOutputFile
                        case OperationRequestType.GetJobOutputFile:
                            OutputFileData Data = null;

                            // The zero set here is overwritten by the out parameter of the read
                            // below.
                            int EventID = new Int32();

                            String SitePhysicalName = String.Empty;

                            long Offset;
                            int DataLength;

                            oOperation.TryGetArgument<int>("EventID", out EventID);
                            oOperation.TryGetArgument<String>("SitePhysicalName", out SitePhysicalName);

                            // A missing Offset falls back to -1 and a missing DataLength falls
                            // back to 1. Both values go to GetJobOutputFile unchanged.
                            if (!oOperation.TryGetArgument<long>("Offset", out Offset))
                                Offset = -1;

                            if (!oOperation.TryGetArgument<int>("DataLength", out DataLength))
                                DataLength = 1;

                            // get the output files
                            try
                            {
                                // Any exception is swallowed and the entry becomes null. A null
                                // entry therefore stands both for a null result and for a failed
                                // read.
                                Data = Server.GetJobOutputFile(
                                    EventID,
                                    SitePhysicalName,
                                    Offset,
                                    DataLength);
                            }
                            catch
                            {
                                Data = null;
                            }

                            // Add operation response
                            oOpResponse.AddOperationResponse(
                                oOperation.OperationType,
                                Data);
                            break;
                        // GetJobOutputFileForNotification
                        case OperationRequestType.GetJobOutputFileForNotification:
                            OutputFileData NotificationOutputFileData = null;
                            
                            int NotificationID = new Int32();
                            // Reads the notification ID instead of an event and site. The file is
                            // then picked by name from the notification's list of output files.
                            oOperation.TryGetArgument<int>("NotificationID", out NotificationID);

                            String FileName = String.Empty;
                            oOperation.TryGetArgument<String>("FileName",
                                out FileName);

                            // Offset and DataLength are the variables declared in the
                            // GetJobOutputFile case. The reads and the same -1 and 1 fallbacks
                            // assign them afresh here.
                            if (!oOperation.TryGetArgument<long>("Offset", out Offset))
                                Offset = -1;

                            if (!oOperation.TryGetArgument<int>("DataLength", out DataLength))
                                DataLength = 1;

                            // NOTE: This conversion is done only for maintaining compatibilitiy with version 3, and will
                            //       no longer be supported in subsequent versions of FENROBEX Framework.
                            List<OutputFileData> NotificationFilesData = null;

                            try
                            {
                                // This overload takes the notification ID and returns a list. The
                                // loop keeps the first entry whose Name equals FileName, compared
                                // ordinally and case-sensitively, and stops there. If no name
                                // matches, the entry stays null.
                                NotificationFilesData = Server.GetJobOutputFile(
                                    NotificationID,
                                    Offset,
                                    DataLength);

                                foreach (OutputFileData TempOutputFileData in NotificationFilesData)
                                {
                                    // FileName is the receiver of Equals. If the read left it
                                    // null, this call throws, and a null list also throws in the
                                    // foreach. Either way the catch gives a null entry instead of
                                    // a fault.
                                    if (FileName.Equals(TempOutputFileData.Name))
                                    {
                                        NotificationOutputFileData = TempOutputFileData;
                                        break;
                                    }
                                }
                            }
                            catch
                            {
                                NotificationOutputFileData = null;
                            }

                            // Add operation response
                            oOpResponse.AddOperationResponse(
                                oOperation.OperationType,
                                NotificationOutputFileData);
                            break;

                        // GetJobOutputFileSize
                        case OperationRequestType.GetJobOutputFileSize:
                            // Follows the GetJobOutputFile case, but only the size is asked for,
                            // so no Offset or DataLength arguments are read.
                            OutputFileData FileData = null;

                            int SizeEventID = new Int32();

                            String SizeSitePhysicalName = String.Empty;

                            oOperation.TryGetArgument<int>("EventID", out SizeEventID);
                            oOperation.TryGetArgument<String>("SitePhysicalName", out SizeSitePhysicalName);

                            // get the output files
                            try
                            {
                                // A failure gives a null entry, not a fault, and the batch
                                // continues.
                                FileData = Server.GetJobOutputFileSize(
                                    SizeEventID,
                                    SizeSitePhysicalName);
                            }
                            catch
                            {
                                FileData = null;
                            }

                            // Add operation response
                            oOpResponse.AddOperationResponse(
                                oOperation.OperationType,
                                FileData);
                            break;

                        // GetJobOutputFileSizeForNotification
                        case OperationRequestType.GetJobOutputFileSizeForNotification:
                             OutputFileData NotificationFileData = null;

                             int SizeNotificationID = new Int32();
                             // Follows GetJobOutputFileForNotification with the sizes of the
                             // notification's files in place of their data.
                             oOperation.TryGetArgument<int>("NotificationID", out SizeNotificationID);

                             String SizeFileName = String.Empty;
                             oOperation.TryGetArgument<String>("FileName", out SizeFileName);

                             // NOTE: This conversion is done only for maintaining compatibilitiy with version 3, and will
                             //       no longer be supported in subsequent versions of FENROBEX Framework.

                             List<OutputFileData> NotificationFileSizesData = null;

                             // get the output files
                             try
                             {
                                 // Picks the first file whose Name equals SizeFileName, using the
                                 // same case-sensitive, first-match rule. A missing match, a null
                                 // list or a null name all end in a null entry.
                                 NotificationFileSizesData = Server.GetJobOutputFileSize(
                                     SizeNotificationID);

                                 foreach (OutputFileData TempOutputFileData in NotificationFileSizesData)
                                 {
                                     if (SizeFileName.Equals(TempOutputFileData.Name))
                                     {
                                         NotificationFileData = TempOutputFileData;
                                         break;
                                     }
                                 }
                             }
                             catch
                             {
                                 NotificationFileData = null;
                             }

                            // Add operation response
                             oOpResponse.AddOperationResponse(
                                 oOperation.OperationType,
                                 NotificationFileData);
                             break;

                        // CheckForExistingUsername
                        case OperationRequestType.CheckForExistingUsername:
                            // get the operation arguments
                            string Username; // username
                            // The argument key is "UserName" with a capital N. The value is passed
                            // to the DAL as the read left it.
                            oOperation.TryGetArgument<String>("UserName", out Username);

                            // call the DAL to check for existing username
                            bool UsernameExisted = true;
                            // An exception is reported as false, the same answer given for a name
                            // that is not in use.
                            try
                            {
                                UsernameExisted = Server.DAL.SecurityCheckIfUserNameExist(Username);
                            }
                            catch
                            {
                                UsernameExisted = false;
                            }

                            // build response
                            oOpResponse.AddOperationResponse(
                                oOperation.OperationType,
                                UsernameExisted);

                            break;


                        // InstallDefaultCertificates
                        case OperationRequestType.InstallDefaultCertificates:
                            bool CertificateInstalled;
                            try
                            {
                                // The server's own flag becomes the entry. An exception also
                                // yields false, so the response does not tell a refused install
                                // from a failed one.
                                CertificateInstalled = Server.InstallDefaultCertificates();
                            }
                            catch
                            {
                                CertificateInstalled = false;
                            }

                            // build response
                            oOpResponse.AddOperationResponse(
                                oOperation.OperationType,
                                CertificateInstalled);
                            break;

                        // UpdateRecipientAck
                        case OperationRequestType.UpdateRecipientAck:
                            int    NotifyID;
                            int    RecipientID;
                            DateTime TimeOfAck;
                            // The return values of the three reads are not checked. The ID,
                            // recipient and acknowledgement time are passed to UpdateRecipientAck
                            // as they stand.
                            oOperation.TryGetArgument<int>("NotificationID",
                                out NotifyID);
                            oOperation.TryGetArgument<int>("RecipientID",
                                out RecipientID);
                            oOperation.TryGetArgument<DateTime>("TimeOfAck",
                                out TimeOfAck);

                            bool RecipientUpdatedResult;
                            try
                            {
                                // The server's own result becomes the entry. An exception becomes
                                // false, so the batch continues with the next operation.
                                RecipientUpdatedResult =
                                    Server.UpdateRecipientAck(NotifyID, RecipientID, TimeOfAck);
                            }
                            catch
                            {
                                RecipientUpdatedResult = false;
                            }

                            oOpResponse.AddOperationResponse(
                                oOperation.OperationType,
                                RecipientUpdatedResult);
                            break;

                        // Not Supported Operation
                        default:
                            // The handlers at the end of the loop wrap this in a FENROBEXFault
                            // with the SystemError code. One unknown type therefore stops every
                            // operation after it.
                            throw new NotSupportedException();
                    }
                }
                catch(FaultException)
                {
                    // FaultException and its generic subclasses, including
                    // FaultException<FENROBEXFault>, pass through unchanged, so a fault raised
                    // deeper is not wrapped twice.
                    throw;
                }
                catch(Exception e)
                {
                    // Only the message of any other exception is kept. Its type and stack trace
                    // are not placed in the fault.
                    throw new FaultException<FENROBEXFault>(
                        new FENROBEXFault(
                            e.Message,
                            Common.Exceptions.FENROBEXFaultCode.SystemError));
                }
            }

            // Reached only when no operation let an exception escape. Every entry added above is
            // then sent together.
            return oOpResponse;
        }
    }
}

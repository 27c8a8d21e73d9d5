/*
 * Serves six kinds of operation requests that act on file-fetcher components: reading part of an
 * event attachment, validating a connection, forcing a scan, removing fetched files and folders,
 * building an investigation component from an uploaded zip, and starting an FTP download and
 * upload. Each method first decides whether the target can be handled locally, through a
 * SolsaVelsManager lookup or IsRunningServer. If it cannot, the request goes to
 * SendOperationRequestToRemoteServer or straight to the remote server. Local work is delegated to
 * the shared FENROBEXFileFetcherManager, SolsaVelsManager and FENROBEXSecurityManager instances.
 * Failures inside the try blocks come back as records carrying a PQZStatus instead of being
 * thrown: ErrorException passes its own status through and other exceptions become ErrorUnknown.
 */
using Common.Logging;
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.File;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Network.Certificate;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Security;
using FENROBEX.Service;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.Security;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using FENROBEX.FTP;
using FENROBEX.Server.Managers.FileFetcher;
using FENROBEX.Server.Managers.Notifications;

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        #region OperationRequest

        /// <summary>
        /// Returns a byte range of a file attached to an event on a local physical component,
        /// together with an MD5 of the returned bytes. objectGuid must have a value, because .Value
        /// is read before any other check.
        /// </summary>
        private FENROBEXRecordBase DownloadFileFromEvent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase defaultRecord;
            SolsaVel component;
            // The lookup result selects one of three paths: local physical read, forwarding for a
            // remote component, or RecordNotExist for any other component type or an unknown guid.
            if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out component))
            {
                if ((component is FENROBEXPhysicalComponent))
                {
                    FENROBEXPhysicalComponent localComp = (component as FENROBEXPhysicalComponent);
                    // This container stays empty and is used only by the
                    // UnauthorizedAccessException response below.
                    ConfigurationParameterAndValueContainer responseCfgContainer = new ConfigurationParameterAndValueContainer();
                    try
                    {
                        string filePath = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.IncomingFilePathList);
                        long offsetLocation = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.OffsetLocation);
                        int numberOfBytesToRead = operationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.NumberOfBytesToRead);
                        // The event this id finds must list filePath among its attachments before
                        // anything is read.
                        uint EventID = operationConfiguration.GetConfigurationValue<uint>(StandardConfigurationEnum.EventID);    //Added to check if the event contains the attachment.
                        
                        //Added fthe checj if event contain attachemnt
                        var thisEvent = localComp.GetPqEventByID(EventID); ;

                        // A path is read only when the event exists, has an attachment list that
                        // contains the exact path string, and the file is on disk. Every other
                        // case is answered with FileNotFound and no data.
                        if (thisEvent == null || thisEvent.Attachments == null || !thisEvent.Attachments.Contains(filePath) || !File.Exists(filePath))
                        {
                            defaultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.FileNotFound, null);
                            return defaultRecord;
                        }

                        FileInfo fileInfo = new FileInfo(filePath);
                        // Both values equal to -1 means the whole file. For example, a 5000-byte
                        // file becomes offset 0 and count 5000. If only one of them is -1, both
                        // are passed to ReadData unchanged.
                        if ((offsetLocation == -1) && (numberOfBytesToRead == -1))
                        {
                            offsetLocation = 0;
                            numberOfBytesToRead = (int)fileInfo.Length;
                        }

                        byte[] data;
                        // The stream is opened read-only and closed before the hash is computed.
                        using (FileStream fs = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
                        {
                            data = FileUtil.ReadData(fs, offsetLocation, numberOfBytesToRead);
                        }
                        // The hash is computed over the bytes actually read, so for a partial
                        // range it describes that chunk, not the whole file.
                        string md5 = FileUtil.GetFileMD5Hash(data);
                        ConfigurationParameterAndValueContainer operationResponseConfigurationContainer = new ConfigurationParameterAndValueContainer();
                        var dataValueList = new FENROBEX.Data.Common.Values.ListValuesContainer<byte>(data);
                        operationResponseConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.SelectedData, dataValueList);
                        operationResponseConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.FileMD5Hash, md5);
                        // The success record is built with Guid.Empty as its object guid, while
                        // every failure record in this method carries objectGuid.
                        defaultRecord = new OperationResponseRecord(new Guid?(Guid.Empty), operationType, PQZStatus.OK, operationResponseConfigurationContainer);
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        // Access denied on the file is reported with the
                        // FormatEncyptionPasswordFileNotExist status and the empty container, and
                        // is not logged.
                        defaultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.FormatEncyptionPasswordFileNotExist, responseCfgContainer);
                    }
                    catch (IOException e)
                    {
                        // FileNotFoundException derives from IOException. A file removed between
                        // the existence check and the open therefore lands here and is reported as
                        // FileNotFound without logging.
                        defaultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.FileNotFound, null);
                    }
                    catch (ErrorException e)
                    {
                        // Only the ErrorException and generic branches write to the message log.
                        defaultRecord = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus, null);
                        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), EventLogEntryType.Error);
                    }
                    catch (Exception e)
                    {
                        defaultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorUnknown, null);
                        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
                    }
                }
                else if ((component is FENROBEXRemoteComponent))
                {
                    // The unchanged request configuration is sent to the server that owns the
                    // remote component.
                    defaultRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
                else
                {
                    // The component exists but is neither physical nor remote.
                    defaultRecord = new ErrorRecord(objectGuid, PQZStatus.RecordNotExist);
                }
            }
            else
            {
                defaultRecord = new ErrorRecord(objectGuid, PQZStatus.RecordNotExist);
            }
            return defaultRecord;
        }

        /// <summary>
        /// Asks the file fetcher manager to test the connection described by the configuration and
        /// returns whatever status it reports. When the server certificate is rejected, the
        /// certificate data is attached so the caller receives it along with the error status.
        /// </summary>
        private FENROBEXRecordBase ValidateConnection(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase defaultRecord;
            //Check if the server is not "under maintenance"
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    // A status that is not OK returned here still produces a normal response
                    // record. Only exceptions take the catch paths.
                    PQZStatus responseStatus = FENROBEXFileFetcherManager.Instance.ValidateConnection(operationConfiguration);
                    ConfigurationParameterAndValueContainer operationResponseConfigurationContainer = new ConfigurationParameterAndValueContainer();
                    defaultRecord = new OperationResponseRecord(objectGuid, operationType, responseStatus, operationResponseConfigurationContainer);
                }
                catch (ErrorException e)
                {
                    defaultRecord = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus, null);

                    // Certificate data is added only for this one status. Other ErrorException
                    // statuses just return and log the status.
                    if (e.ErrorStatus == PQZStatus.SSLModuleServerCertificateRejected)
                    {
                        //Handle server certificate for SSL/SFTP
                        string fullCertStr;
                        // The SSL certificate cached under the exception's URI is read and removed
                        // in one call. A repeated validation of the same URI only finds a
                        // certificate if one has been cached again.
                        if (FENROBEXSecurityManager.Instance.TryGetAndRemoveCertificate(e.URI, out fullCertStr)) //Try get certificate from cache and remove from cache
                        {
                            ((OperationResponseRecord)defaultRecord).OperationConfigurationResult.AddParamWithValue(StandardConfigurationEnum.HttpsServerCertificate, fullCertStr);
                        }

                        // For SFTP, the server fingerprint carried by the exception is wrapped in
                        // a CertificateObj and turned into the same string form used for
                        // certificates.
                        if (!string.IsNullOrEmpty(e.SFTPFingerPrint))
                        {
                            CertificateObj certificateData = new CertificateObj()
                            {
                                FingerPrint = e.SFTPFingerPrint
                            };
                            string certFullStr = CertificateUtility.GetFullStrFromCertificate(certificateData);
                            ((OperationResponseRecord)defaultRecord).OperationConfigurationResult.AddParamWithValue(StandardConfigurationEnum.SFTPServerCertificate, certFullStr); //Get certificate from the exception
                        }


                        //Create server event
                        string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                        // The event is tied to this server's guid and carries the URI and the
                        // status name as parameters, with the name of the user who owns the
                        // session.
                        SystemEvent sysEvent = new SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid, EventClass.ConnectionStatusChanged, PQZDateTime.UtcNowTelroLor, new List<string>() { e.URI, e.ErrorStatus.ToString() }, (byte)EventSeverity.Error, string.Empty, userName);
                    }
                    // Logged for every ErrorException, whether or not it was a certificate
                    // rejection.
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    defaultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorUnknown, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
                }
            }
            else
            {
                defaultRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return defaultRecord;
        }

        /// <summary>
        /// Asks the file fetcher manager to scan a local physical component right away. A guid that
        /// does not resolve to a local physical component is forwarded with no configuration.
        /// </summary>
        private FENROBEXRecordBase FileFetcherForceScan(OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase defaultRecord;
            FENROBEXPhysicalComponent component;
            if (SolsaVelsManager.Instance.TryGetPhysicalComponent(objectGuid.Value, out component))
            {
                try
                {
                    FENROBEXFileFetcherManager.Instance.TryToForceScan(component);
                    // This overload takes no status argument, and the operation type is the fixed
                    // FILE_FETCHER_FORCE_SCAN value rather than the operationType parameter.
                    defaultRecord = new OperationResponseRecord(objectGuid, OperationType.FILE_FETCHER_FORCE_SCAN, null);
                }
                catch (ErrorException e)
                {
                    defaultRecord = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    defaultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorUnknown, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
                }
            }
            else
            {
                defaultRecord = SendOperationRequestToRemoteServer(operationType, null, objectGuid);
            }

            return defaultRecord;
        }
        /// <summary>
        /// Removes the fetched files and folders of a local physical component. On success it
        /// raises and stores an IncomingFilePaths info event for that component under the
        /// requesting user's name.
        /// </summary>
        private FENROBEXRecordBase FileFetcherRemoveDirectoriesAndFiles(OperationType operationType, Guid? objectGuid, Guid sessionID)
        {
            FENROBEXRecordBase defaultRecord;
            FENROBEXPhysicalComponent component;
            // As with the force scan, a guid that does not resolve to a local physical component
            // is forwarded with a null configuration.
            if (SolsaVelsManager.Instance.TryGetPhysicalComponent(objectGuid.Value, out component))
            {
                try
                {
                    // Reading .Result blocks this thread until the removal task finishes. An
                    // exception inside the task arrives wrapped in an AggregateException, which is
                    // not an ErrorException, so it is reported as ErrorUnknown.
                    if (FENROBEXFileFetcherManager.Instance.TryToRemoveFilesAndFolders(component).Result)
                    {
                        defaultRecord = new OperationResponseRecord(objectGuid, OperationType.FileFetcherRemoveDirectoriesAndFiles, PQZStatus.OK, null);
                        //Create server event
                        string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                        // The event has an empty parameter list and uses the component's guid, not
                        // the server guid.
                        SystemEvent sysEvent = new SystemEvent(objectGuid.Value, EventClass.IncomingFilePaths, PQZDateTime.UtcNowTelroLor, new List<string>(), (byte)EventSeverity.Info, string.Empty, userName);
                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(sysEvent);
                    }
                    else
                    {
                        // A false result from the removal produces this status, and no event is
                        // raised.
                        defaultRecord = new OperationResponseRecord(objectGuid, OperationType.FileFetcherRemoveDirectoriesAndFiles, PQZStatus.ErrorWhileRemovingFiles, null);
                    }
                }
                catch (ErrorException e)
                {
                    defaultRecord = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    defaultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorUnknown, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
                }
            }
            else
            {
                defaultRecord = SendOperationRequestToRemoteServer(operationType, null, objectGuid);
            }

            return defaultRecord;
        }

        /// <summary>
        /// Builds a new local file-fetcher component from a zip of recording files, waits until its
        /// binary data has a start time, and returns the component guid, the data time range and
        /// the parameters found in the files. The work is done only when IsRunningServer holds;
        /// otherwise the whole configuration is forwarded.
        /// </summary>
        private async Task<FENROBEXRecordBase> CreateInvestigationProcess(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase record = null;

            //Check if the server is not "under maintenance"
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    //Get Zip data from configuration parameter IncomingFile
                    Dictionary<string, byte[]> filesData = FilesCompressor.ExtractZipData(operationConfiguration.GetConfigurationValue<FENROBEX.Data.Common.Values.ListValuesContainer<byte>>(StandardConfigurationEnum.IncomingFile).ToArray());

                    //Get InvestigationTimeSpan to read configuration
                    long invTimePan = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.InvestigationTimePan);
                    // The span is added to the current UTC time. The result is used only to build
                    // the component name.
                    PQZTimeSpan invPqzTimeSpan = new PQZTimeSpan(invTimePan);
                    PQZDateTime dt = PQZDateTime.UtcNowTelroLor + invPqzTimeSpan;

                    WriteMessageLog("Request mananger : Finished to read configuration", EventLogEntryType.Information);
                    //Define unit type
                    ConfigurationParameterAndValueContainer localCfg = new ConfigurationParameterAndValueContainer();
                    // An empty archive creates no component and returns FileExtensionNotSupported
                    // from the else branch.
                    if (filesData.Count > 0)
                    {
                        // Only the first key the dictionary yields decides the unit type. For
                        // example, an archive with a .cfg and a .dat entry becomes a G4 component
                        // with the COMTRADE subtype.
                        FileInfo details = new FileInfo(filesData.Keys.First());
                        //Use the file extension to recognize the equipment type (.pqz or .cfg)
                        string detectUnitType;
                        // The extension is lower-cased, so ".PQZ" matches ".pqz". An unsupported
                        // extension returns before any component is added.
                        switch (details.Extension.ToLower())
                        {
                            case ".pqz":
                                detectUnitType = "G5";
                                break;
                            case ".pqzip":
                                detectUnitType = "G4";
                                break;
                            case ".cfg":
                            case ".dat":
                                detectUnitType = "G4";   //Comtrade files - use G4 driver but setup component to filter
                                localCfg.AddParamWithValue(CustomConfigurationEnum.ComponentSubType.ToString(), FENROBEXType.STRING, "COMTRADE");
                                break;
                            default:
                                return new ErrorRecord(objectGuid, PQZStatus.FileExtensionNotSupported);
                        }
                        WriteMessageLog("Request mananger : Finished to define unit type " + detectUnitType, EventLogEntryType.Information);
                        
                        //UnitType
                        localCfg.AddParamWithValue(StandardConfigurationEnum.STD_UNIT_TYPE, (byte)QueryUnitTypeEnum.FileFetcher);
                        //UnitName
                        localCfg.AddParamWithValue(StandardConfigurationEnum.UnitName, detectUnitType);
                                                               
                        // The component is configured with the local database type.
                        localCfg.AddParamWithValue(StandardConfigurationEnum.DataBaseType, DataBaseType.Local.ToString());

                        //Create component name
                        localCfg.AddParamWithValue(StandardConfigurationEnum.ComponentName, "Investigation_" + dt.DateTime.ToString("dd/MM/yyyy hh:mm"));

                        //Add user Session ID
                        localCfg.AddParamWithValue(StandardConfigurationEnum.UserSessionID, sessionID.ToString());
                        WriteMessageLog("Request mananger : Finished to create component configuration" + detectUnitType, EventLogEntryType.Information);
                        WriteMessageLog("Request mananger : Try to create component configuration", EventLogEntryType.Information);

                        // AddComponent creates and registers the component from this
                        // configuration. The result is then used as a physical component.
                        SolsaVel localComp = SolsaVelsManager.Instance.AddComponent(localCfg, sessionID);
                        var localPhysicalComp = localComp as FENROBEXPhysicalComponent;
                        // The extracted files are handed to the new component. The loop below
                        // polls until the component reports a start time for binary data built
                        // from them.
                        localPhysicalComp.TransferFilesToIncomingFolder(filesData);

                        //We should wait for binary data to be ready for start and end time
                        Stopwatch sw = new Stopwatch();
                        sw.Start();
                        PQZDateTime? dtStart = localPhysicalComp.GetBinaryDataStartTime();
                        // Polling stops at the first non-null start time or when the stopwatch
                        // passes TIMEOUT_FOR_INVESTIGATION_FILE_PROCESSING. The await frees the
                        // thread between polls.
                        while (!dtStart.HasValue && sw.Elapsed < TIMEOUT_FOR_INVESTIGATION_FILE_PROCESSING)
                        {
                            await Task.Delay(MAX_NUMBER_OF_HANDLED_REQUESTS);
                            dtStart = localPhysicalComp.GetBinaryDataStartTime();
                        }

                        // On timeout, the component just created is deleted before
                        // CompFatalProcessing is returned.
                        if (!dtStart.HasValue)
                        {
                            SolsaVelsManager.Instance.DeleteComponent(localPhysicalComp.CompGuid, true, false, sessionID);
                            return new OperationResponseRecord(objectGuid, OperationType.CREATE_INVESTIGATION_PROCESS, PQZStatus.CompFatalProcessing, null);
                        }

                        // The end time is read once, after the start time has become available.
                        PQZDateTime? dtEnd = localPhysicalComp.GetBinaryDataEndTime();

                        HashSet<string> localLoad;
                        string sSupportedEvents;
                        string sSupportedVersion;
                        // The supported parameters are queried over the ticks from the data start
                        // to the data end. Any of the three outputs may come back null or empty,
                        // and the checks below handle that.
                        localPhysicalComp.GetAllSupportedParameters(dtStart.Value.TicksTelroLor, dtEnd.Value.TicksTelroLor, out localLoad, out sSupportedEvents, out sSupportedVersion);

                        // Builds server configuration container
                        ConfigurationParameterAndValueContainer responseConfiguration = new ConfigurationParameterAndValueContainer();
                        // The response carries the new component's guid and the start and end
                        // times as values.
                        responseConfiguration.AddParamWithValue(StandardConfigurationEnum.ComponentGuid, localPhysicalComp.CompGuid.ToString());
                        responseConfiguration.AddParamWithValue(StandardConfigurationEnum.BinaryDataStartTime, dtStart.Value);
                        responseConfiguration.AddParamWithValue(StandardConfigurationEnum.BinaryDataEndTime, dtEnd.Value);

                        if (localLoad != null)
                        {
                            FENROBEX.Data.Common.Values.ListValuesContainer<string> loadList = new FENROBEX.Data.Common.Values.ListValuesContainer<string>();
                            loadList.AddRange(localLoad.ToList());
                            // Load names are sent as a VSTRING list built from the set, so each
                            // name appears once.
                            responseConfiguration.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.HasLoad, new FENROBEX.Data.Common.Values.FENROBEXValue<FENROBEX.Data.Common.Values.ListValuesContainer<string>>(loadList, FENROBEXType.VSTRING)));
                        }
                        //Comtrade does not have an event type so this paramter is not always populated
                        if (!string.IsNullOrEmpty(sSupportedEvents))
                        {
                            responseConfiguration.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.SupportedEventTypes, new FENROBEX.Data.Common.Values.FENROBEXValue<string>(sSupportedEvents, FENROBEXType.STRING)));
                        }
                        //Comtrade contains no capture type data for col2 measurements
                        if (!string.IsNullOrEmpty(sSupportedVersion))
                        {
                            responseConfiguration.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.VSupported, new FENROBEX.Data.Common.Values.FENROBEXValue<string>(sSupportedVersion, FENROBEXType.STRING)));
                        }

                        // The success record uses the overload that takes no explicit status.
                        record = new OperationResponseRecord(objectGuid, operationType, responseConfiguration);
                    }
                    else
                    {
                        // Reached when the archive had no entries.
                        record = new ErrorRecord(objectGuid, PQZStatus.FileExtensionNotSupported);
                    }
                }
                catch (ErrorException e)
                {
                    // An exception thrown after AddComponent returns here without the component
                    // being deleted in this method.
                    record = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception e)
                {
                    record = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorUnknown, null);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
                }
            }
            else
            {
                record = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return record;
        }

        /// <summary>
        /// Registers a progress entry for each requested file on a local physical component and
        /// starts the FTP transfer on a background task. It returns OK as soon as the task is
        /// started, without waiting for it to finish.
        /// </summary>
        private FENROBEXRecordBase DownloadAndUploadFTPFiles(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase defaultRecord;
            try
            {
                SolsaVel qsComp;
                // Unlike the other handlers, the lookup sits inside the try, so exceptions from it
                // are also turned into response records.
                if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out qsComp))
                {
                    var localComp = qsComp as FENROBEXPhysicalComponent;
                    if (localComp != null)
                    {
                        //Get all others component cfgs configuration
                        string deviceURL = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ServerURL);
                        string deviceUrlPortStr;
                        // The port is optional. When it is missing, TryGetConfigurationValue
                        // leaves the string null or empty and the URL is used as given.
                        operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.HTTPPort, out deviceUrlPortStr);
                        string ftpUserName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_USER_NAME);
                        string ftpPAssword = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_PASSWORD);
                        string dataFetchMethod = string.Empty;
                        // The transfer method is optional too and is passed on as read.
                        operationConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.DataTransferMethod, out dataFetchMethod);
                        FENROBEX.Data.Common.Values.ListValuesContainer<string> srcObjectPath = operationConfiguration.GetConfigurationValue<FENROBEX.Data.Common.Values.ListValuesContainer<string>>(StandardConfigurationEnum.DevicePathList);
                        Dictionary<string, UploadDownloadFileProgress> filesPorogressCollection = new Dictionary<string, UploadDownloadFileProgress>();
                        
                        // For example, URL "host" with port "2121" becomes "host:2121".
                        if (!string.IsNullOrEmpty(deviceUrlPortStr))
                        {
                            deviceURL += ":" + deviceUrlPortStr;
                        }

                        // Entries are keyed by file name only. Two paths with the same name in
                        // different folders make Dictionary.Add throw, which the generic catch
                        // reports as ErrorUnknown.
                        foreach (string path in srcObjectPath)
                        {
                            var fileName = Path.GetFileName(path);
                            // Every entry starts at zero progress with NotStarted and NoError, and
                            // keeps the full source path for the transfer.
                            UploadDownloadFileProgress makeFTPProgress = new UploadDownloadFileProgress(fileName, 0, FileProcessStatus.NotStarted, ParseErrorEnum.NoError);
                            makeFTPProgress.FilePath = path;

                            filesPorogressCollection.Add(fileName, makeFTPProgress);
                        }

                        // The collection is assigned before the task starts, so the task and any
                        // reader of the component see the full file list from the beginning.
                        localComp.DownloadFilesProgressCollection = filesPorogressCollection;

                        // The task is not awaited. Exceptions inside it never reach the catch
                        // blocks here, and the OK response only means the transfer was started.
                        Task.Factory.StartNew(() =>
                        {
                            FENROBEXFileFetcherManager.Instance.DownloadAndUploadFilesToComponent(localComp, deviceURL, ftpUserName, ftpPAssword, dataFetchMethod);
                        });

                        ConfigurationParameterAndValueContainer component = new ConfigurationParameterAndValueContainer();

                        // The response has an empty configuration container.
                        defaultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, component);
                    }
                    else if ((qsComp is FENROBEXRemoteComponent))
                    {
                        FENROBEXRemoteComponent remoteComp = (qsComp as FENROBEXRemoteComponent);
                        // The original configuration is sent to the remote server in a new request
                        // aimed at the remote component's guid.
                        OperationRequestRecord record = new OperationRequestRecord(new Guid?(remoteComp.CompGuid), OperationType.DownloadAndUploadFTPFiles, operationConfiguration);
                        FENROBEXRequest records = new FENROBEXRequest();
                        records.AddRecord(record);
                        // The first record of the remote response is returned directly, skipping
                        // the defaultRecord path. Exceptions from the call are still caught below.
                        return remoteComp.RemoteServer.Request(records, null).GetRecord(0);
                    }
                    else
                    {
                        //fail
                        defaultRecord = new ErrorRecord(objectGuid, PQZStatus.FormatUnknownType);
                    }
                }
                else
                {
                    // No component is registered under this guid.
                    defaultRecord = new ErrorRecord(objectGuid, PQZStatus.RecordNotExist);
                }
            }
            catch (ErrorException e)
            {
                // Covers ErrorException thrown by the lookup, the configuration reads or the
                // remote request, and reports its status.
                defaultRecord = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus, null);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                // Any other exception, including the duplicate-key case above, becomes
                // ErrorUnknown and is logged.
                defaultRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.ErrorUnknown, null);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
            }
            return defaultRecord;
        }

        #endregion
    }
}

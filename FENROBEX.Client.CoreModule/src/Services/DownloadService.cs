/*
 * Downloads files from servers in chunks of 1,048,576 bytes and reports progress through callbacks
 * supplied by the caller. A report attachment can be fetched in two ways. In the first,
 * StartDownloadTaskAttachment sends one chunk request and DownloadAttachmentCallback writes the
 * returned bytes into the caller's stream; while bytes remain, the callback calls
 * StartDownloadTaskAttachment again with the advanced offset, carrying its state in an object
 * array. In the second, DownloadTaskAttachment awaits each chunk in a loop and returns the whole
 * attachment in a MemoryStream. DownloadFileFromEvent first asks the server for an event file's
 * size, then loops over chunk requests and hands each response to ParseFileResponse, which writes
 * to the settings stream and advances the offset by reference. Failures and cancellations are
 * reported with NaN as the progress value, together with a status code.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;

namespace FENROBEX.Client.CoreModule.Services
{
    /// <summary>
    /// MEF exports this class as IDownloadService with the Shared policy, so importers from the
    /// same container get one instance. No per-download state is kept in fields: offsets, streams
    /// and tokens live in locals, parameters or the callback state array, so separate downloads do
    /// not share progress.
    /// </summary>
    [Export(typeof(IDownloadService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DownloadService : IDownloadService
    {
        #region fields
        /// <summary>
        /// The service references below are set once by the importing constructor and never
        /// reassigned.
        /// </summary>
        IEventAggregator _eventAggregator;
        ICommunicationService _communicationService;
        ILoggerFacade _logger;
        IDataService _dataService;

        /// <summary>
        /// This is the number of bytes asked for in each chunk request. A 2,621,440-byte file
        /// therefore takes three requests, returning 1,048,576, 1,048,576 and 524,288 bytes.
        /// </summary>
        const int ATTACHMENT_DOWNLOAD_CHANK_SIZE = 1024 * 1024;

        #endregion
        #region c-tor
        /// <summary>
        /// MEF calls this constructor and supplies the four imported services.
        /// </summary>
        [ImportingConstructor]
        public DownloadService(IEventAggregator eventAggregator, ICommunicationService communicationService, ILoggerFacade logger, IDataService dataService)
        {
            _eventAggregator = eventAggregator;
            _communicationService = communicationService;
            _logger = logger;
            _dataService = dataService;
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Sends a request for one chunk starting at fileOffset. The reply arrives in
        /// DownloadAttachmentCallback, which calls this method again until the offset reaches
        /// fileSize, so this method starts the download and also drives each later chunk. The
        /// caller owns fileStream, and this code never disposes it.
        /// </summary>
        public void StartDownloadTaskAttachment(ServerCompositeKey serverKey, string filePath, long resultID, Guid taskID, Stream fileStream, long fileSize, long fileOffset, CancellationToken ct, Action<double, PQZStatus> progressCallback)
        {
            // The server is looked up again on every chunk, because the callback re-enters this
            // method each time.
            var server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                progressCallback(double.NaN, PQZStatus.RecordNotFound);
                _logger.Log($"TaskService.StartDownloadAttachment:Server with  {serverKey.ToString()} does not exist", Category.Debug, Priority.Medium);
                return;
            }
            var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            var readConfigurationContainer = new ConfigurationParameterAndValueContainer();

            readConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_FILE_PATH_NAME, filePath);
            readConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_RESULT_ID_INT8, resultID);
            readConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_FILE_OFFSET_INT8, fileOffset);
            // The value sent here is the chunk length to read, not the attachment's total size.
            // The total size stays on the client and is used only to compute percent and decide
            // when to stop.
            readConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_FILE_SIZE_INT4, ATTACHMENT_DOWNLOAD_CHANK_SIZE);
            var readRequestOperationRecord = new FENROBEX.Data.RecordsContainer.Records.OperationRequestRecord(server.ID, OperationType.DownloadReportAttachment, readConfigurationContainer);
            request.AddRecord(readRequestOperationRecord);

            // The order of this array must match the indices DownloadAttachmentCallback uses to
            // unpack it: callback at 0, through to the token at 8. Adding or reordering entries
            // requires changing both places.
            object[] data = new object[] { progressCallback, taskID, serverKey, fileStream, fileSize, fileOffset, resultID, filePath, ct };

            // The request is built first, but it is sent only if cancellation has not been
            // requested. Otherwise the caller receives CancelationRequested and no network call is
            // made.
            if (ct.IsCancellationRequested)
            {
                progressCallback(double.NaN, PQZStatus.CancelationRequested);
                return;
            }
            // The state array is passed as user data, and DownloadAttachmentCallback receives it
            // back through the data parameter.
            _communicationService.RequestAsync(request, server.RootServer.URL, DownloadAttachmentCallback, data, null);
        }

        /// <summary>
        /// Completion callback for one attachment chunk. It is checked in this order: cancellation,
        /// transport status, error record, missing operation result, then missing blob. Each check
        /// ends the chain with a NaN progress report. On success it writes the chunk and either
        /// requests the next one or stops.
        /// </summary>
        private void DownloadAttachmentCallback(FENROBEXResponse response, Guid id, object data, PQZStatus status)
        {
            object[] args = data as object[];

            // The casts below assume the array layout built in StartDownloadTaskAttachment.
            var callback = args[0] as Action<double, PQZStatus>;
            var taskID = (Guid)args[1];
            var serverKey = (ServerCompositeKey)args[2];
            var fileStream = (Stream)args[3];
            var fileSize = (long)args[4];
            var fileOffset = (long)args[5];
            var resultID = (long)args[6];
            var filePath = (string)args[7];

            var ct = (CancellationToken)args[8];

            try
            {
                if (ct.IsCancellationRequested)
                {
                    callback(double.NaN, PQZStatus.CancelationRequested);
                    return;
                }
                if (status != PQZStatus.OK)
                {
                    callback(double.NaN, status);
                    return;
                }
                // Only the first record of the response is inspected.
                var responseRecord = response.GetRecord(0);

                if (responseRecord is FENROBEX.Data.RecordsContainer.Records.ErrorRecord)
                {
                    var errorRecord = responseRecord as FENROBEX.Data.RecordsContainer.Records.ErrorRecord;
                    callback.Invoke(double.NaN, errorRecord.Status);
                    return;
                }

                var operationResponseRecord = responseRecord as OperationResponseRecord;
                if ((operationResponseRecord == null) || (operationResponseRecord.OperationConfigurationResult == null))
                {
                    callback.Invoke(double.NaN, PQZStatus.RecordNotFound);
                    return;
                }

                var resultConfigurationResult = operationResponseRecord.OperationConfigurationResult;
                var dataContainer = resultConfigurationResult.GetConfigurationValue<ListValuesContainer<byte>>(StandardConfigurationEnum.STD_VALUE_BLOB);

                if (dataContainer == null)
                {
                    callback.Invoke(double.NaN, PQZStatus.RecordNotFound);
                    return;
                }

                // The bytes are copied out of the container into an array because Stream.Write
                // takes a byte array.
                var buff = new byte[dataContainer.Count];
                // This fileOffset is a local copy. Advancing it here affects only the offset
                // passed to the next request. Example: fileSize 2,621,440 and a first chunk of
                // 1,048,576 bytes give an offset of 1,048,576 and 40 percent.
                fileOffset += dataContainer.Count;
                double percent = 100d * (fileOffset) / fileSize;

                // The cap keeps progress at 100 when the server returns more bytes in total than
                // fileSize stated.
                if (percent > 100)
                {
                    percent = 100;
                }

                var i = 0;

                foreach (byte val in dataContainer)
                {
                    buff[i] = val;
                    i++;
                }

                fileStream.Write(buff, 0, dataContainer.Count);
                // Progress is reported only after the chunk has been written, so a report of 100
                // means the last bytes are already in the stream. No separate completion signal is
                // sent; this final progress report is the last callback of a successful download.
                callback.Invoke(percent, PQZStatus.OK);

                // If cancellation arrives after a write, the stream keeps the chunks already
                // written and no further request is made.
                if (ct.IsCancellationRequested)
                {
                    callback.Invoke(double.NaN, PQZStatus.CancelationRequested);
                    return;
                }

                // The chain stops once fileOffset is no longer less than fileSize. It stops
                // silently, because the progress callback above has already been invoked.
                if (fileOffset < fileSize)
                {
                    StartDownloadTaskAttachment(serverKey, filePath, resultID, taskID, fileStream, fileSize, fileOffset, ct, callback);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from writing to the caller's stream, is only logged
                // here. The caller sees RecordNotFound rather than the exception.
                _logger.Log(ex.Message, Category.Exception, Priority.Medium);
                callback.Invoke(double.NaN, PQZStatus.RecordNotFound);
            }
        }

        /// <summary>
        /// Downloads an event file in two phases: a size query, then a loop of chunk requests
        /// written to downloadFileFromEventSettings.Stream. The settings' cancellation token source
        /// is used both to cancel the awaits and for explicit checks between chunks.
        /// </summary>
        public async Task DownloadFileFromEvent(DownloadFileFromEventSettings downloadFileFromEventSettings)
        {
            // fileSize is filled from the server's FILE_FRAGMENT_SIZE value. It is the loop bound
            // and the denominator for percent.
            var fileSize = 0L;
            var fileOffset = 0L;

            // The root server is found by URL. It supplies the session ID, while requests are sent
            // to the URL in the settings.
            var server = _dataService.GetRootServerByURL(downloadFileFromEventSettings.ServerUrl);

            if (server == null)
            {
                downloadFileFromEventSettings.Callback(DownloadFileFromEventState.Error, PQZStatus.RecordNotFound, double.NaN);
                _logger.Log($"DownloadService.DownloadFileFromEvent:Server with  {downloadFileFromEventSettings.ServerUrl} does not exist", Category.Debug, Priority.Medium);
                return;
            }
            //Get size
            FENROBEXRequest sizeRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            ConfigurationParameterAndValueContainer sizeCfg = new ConfigurationParameterAndValueContainer();
            sizeCfg.AddParamWithValue(StandardConfigurationEnum.STD_FILE_NAME, downloadFileFromEventSettings.FileName);
            // The size query uses STD_FILE_NAME and EVENT_ID. The chunk requests below use a
            // different key set for the same file name and event ID.
            sizeCfg.AddParamWithValue(StandardConfigurationEnum.EVENT_ID, (uint)downloadFileFromEventSettings.EventConfigurationID);
            var sizeCmd = new FENROBEX.Data.RecordsContainer.Records.OperationRequestRecord(downloadFileFromEventSettings.CompID, FENROBEX.Data.RecordsContainer.OperationType.GetFileSizeFromEvent, sizeCfg);
            sizeRequest.AddRecord(sizeCmd);
            var fileResponse = await _communicationService.RequestAsync(sizeRequest, downloadFileFromEventSettings.ServerUrl, downloadFileFromEventSettings.CancellationTokenSource.Token);
            // Any non-OK status from the size query is reported to the callback as RecordNotFound,
            // not as the actual status.
            if (fileResponse.ResponseStatus != PQZStatus.OK)
            {
                downloadFileFromEventSettings.Callback(DownloadFileFromEventState.Error, PQZStatus.RecordNotFound, double.NaN);
                _logger.Log($"DownloadService.DownloadFileFromEvent: failed to get file size from the server", Category.Debug, Priority.Medium);
                return;
            }
            // An error record instead of an OperationResponseRecord is reported like a missing size.
            var sizeRequestResult = (fileResponse.Response.GetRecord(0) as OperationResponseRecord);
            // The long stored under FILE_FRAGMENT_SIZE is treated as the total byte count to
            // download.
            if (sizeRequestResult == null || !sizeRequestResult.OperationConfigurationResult.TryGetConfigurationValue<long>(StandardConfigurationEnum.FILE_FRAGMENT_SIZE, out fileSize))
            {
                downloadFileFromEventSettings.Callback(DownloadFileFromEventState.Error, PQZStatus.RecordNotFound, double.NaN);
                _logger.Log($"DownloadService.DownloadFileFromEvent: FILE_FRAGMENT_SIZE does not exist", Category.Debug, Priority.Medium);
                return;
            }

            // Only the chunk loop is inside this try. Exceptions thrown during the size phase are
            // not caught here and reach the caller through the returned Task.
            try
            {
                // Because this is a do-while, at least one chunk request is sent even when the
                // reported size is zero.
                do
                {
                    //File Response
                    var serverSession = server.RootServer.SessionID;
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), serverSession);
                    ConfigurationParameterAndValueContainer cfg = new ConfigurationParameterAndValueContainer();
                    cfg.AddParamWithValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.IncomingFilePathList, downloadFileFromEventSettings.FileName);
                    cfg.AddParamWithValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.EventID, (uint)downloadFileFromEventSettings.EventConfigurationID);
                    // The offset is the sum of the bytes ParseFileResponse has written so far, so
                    // each request continues exactly where the previous chunk ended.
                    cfg.AddParamWithValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.OffsetLocation, fileOffset);
                    cfg.AddParamWithValue(FENROBEX.Data.Configurations.Enums.StandardConfigurationEnum.NumberOfBytesToRead, ATTACHMENT_DOWNLOAD_CHANK_SIZE);
                    var sendCmd = new FENROBEX.Data.RecordsContainer.Records.OperationRequestRecord(downloadFileFromEventSettings.CompID, FENROBEX.Data.RecordsContainer.OperationType.DownloadFileFromEvent, cfg);
                    request.AddRecord(sendCmd);

                    // This check runs before each chunk is sent. If cancellation was already
                    // reported after the previous chunk's write, the callback receives
                    // CancelationRequested a second time here.
                    if (downloadFileFromEventSettings.CancellationTokenSource.IsCancellationRequested)
                    {
                        downloadFileFromEventSettings.Callback(DownloadFileFromEventState.Error, PQZStatus.CancelationRequested, double.NaN);
                        return;
                    }
                    var fileResponse2 = await _communicationService.RequestAsync(request, downloadFileFromEventSettings.ServerUrl, downloadFileFromEventSettings.CancellationTokenSource.Token);
                    // fileOffset is passed by ref so the parse step advances the loop. When
                    // ParseFileResponse has reported an error, the download ends here.
                    if (!ParseFileResponse(fileResponse2, downloadFileFromEventSettings, fileSize, ref fileOffset))
                        return;

                } while (fileOffset < fileSize);
                // Completed is sent after the loop even when cancellation was reported after the
                // last chunk was written, so callers may get an Error callback followed by Completed.
                downloadFileFromEventSettings.Callback(DownloadFileFromEventState.Completed, PQZStatus.OK, 100f);
            }
            catch (Exception ex)
            {
                // The callback receives RecordNotFound, and the exception message is only logged.
                _logger.Log(ex.Message, Category.Exception, Priority.Medium);
                downloadFileFromEventSettings.Callback(DownloadFileFromEventState.Error, PQZStatus.RecordNotFound, double.NaN);
            }
        }

        /// <summary>
        /// Handles one event-attachment chunk: checks cancellation and response status, writes the
        /// blob to the settings stream and advances fileOffset. Every failure is signalled by
        /// callback and returns false.
        /// </summary>
        private bool ParseFileResponse(FENROBEXResultStatusPair<FENROBEXResponse> fileResponse, DownloadFileFromEventSettings downloadFileFromEventSettings, long fileSize, ref long fileOffset)
        {
            // Cancellation is checked again after the await, because the response may arrive after
            // the token has been cancelled.
            if (downloadFileFromEventSettings.CancellationTokenSource.IsCancellationRequested)
            {
                downloadFileFromEventSettings.Callback(DownloadFileFromEventState.Error, PQZStatus.CancelationRequested, double.NaN);
                return false;
            }

            // Unlike the size phase, the actual transport status is passed through to the callback
            // here.
            if (fileResponse.ResponseStatus != PQZStatus.OK)
            {
                downloadFileFromEventSettings.Callback(DownloadFileFromEventState.Error, fileResponse.ResponseStatus, double.NaN);
                return false;
            }

            var responseRecord = fileResponse.Response.GetRecord(0);

            if (responseRecord is FENROBEX.Data.RecordsContainer.Records.ErrorRecord)
            {
                var errorRecord = responseRecord as FENROBEX.Data.RecordsContainer.Records.ErrorRecord;
                downloadFileFromEventSettings.Callback(DownloadFileFromEventState.Error, errorRecord.Status, double.NaN);
                return false;
            }

            var operationResponseRecord = responseRecord as OperationResponseRecord;
            if ((operationResponseRecord == null) || (operationResponseRecord.OperationConfigurationResult == null))
            {
                downloadFileFromEventSettings.Callback(DownloadFileFromEventState.Error, PQZStatus.RecordNotFound, double.NaN);
                return false;
            }

            var resultConfigurationResult = operationResponseRecord.OperationConfigurationResult;
            // The chunk bytes are read from SelectedData. The attachment download reads them from
            // STD_VALUE_BLOB instead.
            var dataContainer = resultConfigurationResult.GetConfigurationValue<ListValuesContainer<byte>>(StandardConfigurationEnum.SelectedData);

            if (dataContainer == null)
            {
                downloadFileFromEventSettings.Callback(DownloadFileFromEventState.Error, PQZStatus.RecordNotFound, double.NaN);
                return false;
            }

            var buff = new byte[dataContainer.Count];
            // The offset is advanced through ref, and the caller's loop condition depends on it.
            // Example: fileSize 1,500,000 gives 1,048,576 after the first chunk, about 69.9
            // percent, and the loop continues. After the next 451,424 bytes it reaches 1,500,000,
            // which is 100 percent, and the loop ends.
            fileOffset += dataContainer.Count;
            double percent = 100d * (fileOffset) / fileSize;

            if (percent > 100)
            {
                percent = 100;
            }

            var i = 0;

            foreach (byte val in dataContainer)
            {
                buff[i] = val;
                i++;
            }

            downloadFileFromEventSettings.Stream.Write(buff, 0, dataContainer.Count);
            downloadFileFromEventSettings.Callback(DownloadFileFromEventState.Progress, PQZStatus.OK, percent);

            // Cancellation detected after a write is reported, but the method still returns true.
            // The caller therefore goes on to its loop condition instead of returning at once.
            if (downloadFileFromEventSettings.CancellationTokenSource.IsCancellationRequested)
            {
                downloadFileFromEventSettings.Callback(DownloadFileFromEventState.Error, PQZStatus.CancelationRequested, double.NaN);
            }
            return true;
        }

        /// <summary>
        /// Awaits chunk requests in a loop and collects the whole attachment in a MemoryStream. On
        /// success the stream is returned with OK. Every other exit returns a null stream, so
        /// callers must check the stream as well as the status.
        /// </summary>
        public async Task<Tuple<Stream, PQZStatus>> DownloadTaskAttachment(ServerCompositeKey serverKey, string filePath, long fileSize, long resultID, Guid taskID, CancellationToken ct, Action<double, PQZStatus> progressCallback)
        {
            var isFinished = false;
            // The capacity is preallocated from fileSize through an int cast. fileSize must
            // therefore fit in an int, because a negative capacity makes the MemoryStream
            // constructor throw.
            var stream = new MemoryStream((int)fileSize);

            var server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                progressCallback(double.NaN, PQZStatus.RecordNotFound);
                _logger.Log($"TaskService.StartDownloadAttachment:Server with  {serverKey.ToString()} does not exist", Category.Debug, Priority.Medium);
                return new Tuple<Stream, PQZStatus>(null, PQZStatus.RecordNotFound);
            }
            var fileOffset = 0L;

            PQZStatus status = PQZStatus.OK;
            // isFinished is set only when fileOffset equals fileSize exactly. Cancellation ends
            // the loop through the returns inside the body.
            while (!isFinished || ct.IsCancellationRequested)
            {
                FENROBEXRequest request = BuildAttachFileRequest(filePath, resultID, server, fileOffset);

                var fileResponse = await _communicationService.RequestAsync(request, server.RootServer.URL, ct);

                if (ct.IsCancellationRequested)
                {
                    progressCallback(double.NaN, PQZStatus.CancelationRequested);
                    // On cancellation, the callback receives CancelationRequested, but the
                    // returned tuple carries OK with a null stream.
                    return new Tuple<Stream, PQZStatus>(null, PQZStatus.OK);
                }

                if (fileResponse.ResponseStatus != PQZStatus.OK)
                {
                    progressCallback(double.NaN, fileResponse.ResponseStatus);
                    return new Tuple<Stream, PQZStatus>(null, fileResponse.ResponseStatus);
                }

                var responseRecord = fileResponse.Response.GetRecord(0);

                if (responseRecord is FENROBEX.Data.RecordsContainer.Records.ErrorRecord)
                {
                    var errorRecord = responseRecord as FENROBEX.Data.RecordsContainer.Records.ErrorRecord;
                    progressCallback(double.NaN, errorRecord.Status);
                    return new Tuple<Stream, PQZStatus>(null, errorRecord.Status);
                }

                var operationResponseRecord = responseRecord as OperationResponseRecord;
                if ((operationResponseRecord == null) || (operationResponseRecord.OperationConfigurationResult == null))
                {
                    progressCallback(double.NaN, PQZStatus.RecordNotFound);
                    // The callback and the returned tuple can differ here. The callback always
                    // receives RecordNotFound, while the tuple carries the record's own Status
                    // when only the configuration result is missing.
                    return new Tuple<Stream, PQZStatus>(null, operationResponseRecord == null ? PQZStatus.RecordNotFound : operationResponseRecord.Status);
                }

                var resultConfigurationResult = operationResponseRecord.OperationConfigurationResult;
                var dataContainer = resultConfigurationResult.GetConfigurationValue<ListValuesContainer<byte>>(StandardConfigurationEnum.STD_VALUE_BLOB);

                if (dataContainer == null)
                {
                    progressCallback(double.NaN, PQZStatus.RecordNotFound);
                    // A missing blob is reported to the callback as RecordNotFound but is returned
                    // to the caller as GeneralFailure.
                    return new Tuple<Stream, PQZStatus>(null, PQZStatus.GeneralFailure);
                }

                var buff = new byte[dataContainer.Count];

                var i = 0;

                foreach (byte val in dataContainer)
                {
                    buff[i] = val;
                    i++;
                }

                stream.Write(buff, 0, dataContainer.Count);
                // Unlike the callback-based path, the offset is advanced after the write. Percent
                // is then computed and capped at 100 in the same way.
                fileOffset += dataContainer.Count;

                double percent = 100d * (fileOffset) / fileSize;

                if (percent > 100)
                {
                    percent = 100;
                }

                progressCallback(percent, PQZStatus.OK);

                if (fileOffset == fileSize)
                {
                    isFinished = true;
                }

                if (ct.IsCancellationRequested)
                {
                    progressCallback(double.NaN, PQZStatus.CancelationRequested);
                    return new Tuple<Stream, PQZStatus>(null, PQZStatus.OK);
                }
            }

            if (status != PQZStatus.OK)
            {
                stream.Dispose();
                stream = null;
            }

            // After the writes, the MemoryStream's position is at its end. Callers must seek to
            // the start before reading it.
            return new Tuple<Stream, PQZStatus>(stream, status);
        }

        /// <summary>
        /// Builds the same single-record attachment chunk request that StartDownloadTaskAttachment
        /// builds inline. fileOffset selects where the server starts reading, and the chunk
        /// constant limits the length of the read.
        /// </summary>
        private static FENROBEXRequest BuildAttachFileRequest(string filePath, long resultID, Server server, long fileOffset)
        {
            var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            var readConfigurationContainer = new ConfigurationParameterAndValueContainer();

            readConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_FILE_PATH_NAME, filePath);
            readConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_RESULT_ID_INT8, resultID);
            readConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_FILE_OFFSET_INT8, fileOffset);
            readConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_FILE_SIZE_INT4, ATTACHMENT_DOWNLOAD_CHANK_SIZE);
            var readRequestOperationRecord =
                new FENROBEX.Data.RecordsContainer.Records.OperationRequestRecord(server.ID,
                    OperationType.DownloadReportAttachment,
                    readConfigurationContainer);
            // The request carries exactly one operation record, which matches the reader taking
            // only record 0 of the response.
            request.AddRecord(readRequestOperationRecord);
            return request;
        }
        #endregion
    }
}

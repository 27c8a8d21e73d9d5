using Android.App;
using Android.Content;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Fragments;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Mobile.Core.Services
{
    /// <summary>
    /// Download Attachment service to download attachment file into user's device
    /// </summary>
    [Service]
    internal class DownloadAttachmentIntentService : IntentService
    {
        /// <summary>
        /// Chunk size of 32 KiB; the loop advances the offset by this amount, so a 100000-byte file
        /// takes 4 requests at 0, 32768, 65536 and 98304.
        /// </summary>
        private const int FILE_BYTE_NUM_TO_BULK_LOAD = 32768;
        private long _eventID;
        private string _fileName;
        private string _fileFullPath;
        private long _fileSizeInBytes;
        private Guid _compGuid;
        private bool _isFinished;
        private bool _isFinishedSavingFile;

        public DownloadAttachmentIntentService() : base ("DownloadAttachmentIntentService")
        {

        }

        /// <summary>
        /// Call when service starts.
        /// </summary>
        /// <param name="intent"></param>
        protected override void OnHandleIntent(Intent intent)
        {
            _eventID = intent.GetLongExtra("eventID", 0);
            _fileName = intent.GetStringExtra("attachmentFileName");
            _fileFullPath = intent.GetStringExtra("attachmentFilePath");
            var compID = intent.GetStringExtra("compID");
            // Throws if the compID extra is missing or not a valid GUID.
            _compGuid = Guid.Parse(compID);

            // Flag to track if service should be finishing. onDestroy change the flag to true.
            _isFinished = false;
            _isFinishedSavingFile = false;
            // Blocks on the async call; the IntentService runs this on its own worker thread, not
            // the UI thread.
            var result = GetFileSize().Result;
            if (result == PQZStatus.OK)
            {
                // A file size of 0, or a size that could not be read, skips the loop and reports
                // 100 immediately.
                for (int curByte = 0; curByte < _fileSizeInBytes; curByte += FILE_BYTE_NUM_TO_BULK_LOAD)
                {
                    // Set by OnDestroy to stop between chunks; a chunk already requested is still
                    // completed.
                    if (_isFinished)
                    {
                        return;
                    }

                    // Progress is reported before each chunk is fetched, e.g. offset 65536 of
                    // 131072 gives 50.
                    float progress = ((float)curByte / (float)_fileSizeInBytes) * 100;

                    UpdateProgress(progress, result);

                    var response = GetNextFileData(curByte).Result;
                    result = response.Item1;
                    if (result == PQZStatus.OK)
                    {
                        // Chunks are appended in order, so a failed chunk must end the download
                        // rather than skip ahead.
                        if (curByte == 0)
                        {
                            DeleteFile();
                        }
                        result = SaveDataToFile(response.Item2);
                        if (result != PQZStatus.OK)
                        {
                            UpdateProgress(progress, result);
                            return;
                        }
                    }
                    else
                    {
                        UpdateProgress(progress, result);
                        return;
                    }
                }
                UpdateProgress(100, result);
                // Must be set only after all chunks are saved, so OnDestroy keeps the completed
                // file and deletes only partial ones.
                _isFinishedSavingFile = true;
            }
            else
            {
                UpdateProgress(0, result);
            }

        }

        /// <summary>
        /// Stop the download and delete the file in the user's device if saving it was not finished.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            _isFinished = true;
            if (!_isFinishedSavingFile)
            {
                // Removes a partial file; since chunks are appended, a leftover would otherwise
                // corrupt the next download of the same name.
                DeleteFile();
            }
            
        }
        #region Update Progress

        /// <summary>
        /// Update the progress bar by sending an event through FENROBEXApplication
        /// </summary>
        /// <param name="progress">The progress dislay percentage</param>
        /// <param name="status">PQZstatus of downloading attachment result returned from server, it is success sign if result is success</param>
        private void UpdateProgress(float progress, PQZStatus status)
        {
            var progressInfo = new ProgressInfo(progress, status);
            FENROBEXApplication.Instance.LoadEventAttachmentProgress = progressInfo;
            FENROBEXApplication.Instance.RaiseUpdateAttachmentProgressEvent();

        }
        #endregion

        #region Get File Size

        /// <summary>
        /// Get file size of the download file.
        /// </summary>
        /// <returns>PQZStatus of getting size of download file result returned from server</returns>
        private async Task<PQZStatus> GetFileSize()
        {
            // Create a Request object
            var request = CreateFileInfoRequest();

            var result = await Core.Communication.FENROBEXCommunicationUtils.SendResponseAsync(FENROBEXApplication.Instance.ServiceURL, request, FENROBEXApplication.REGULAR_REQUEST_TIMEOUT);

            if(result.Item2 == PQZStatus.OK)
            {
                var operationResponseRecord = result.Item1.GetRecord(0) as OperationResponseRecord;
                if (operationResponseRecord != null)
                {
                    // If the size value is missing, _fileSizeInBytes keeps its previous value and
                    // Success is still returned.
                    operationResponseRecord.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.SIZE_IN_BYTES_UINT64, out _fileSizeInBytes);
                }
                else
                {
                    // Check if error record
                    var errorRecord = result.Item1.GetRecord(0) as ErrorRecord;
                    if (errorRecord != null)
                    {
                        return errorRecord.Status;
                    }
                    return PQZStatus.FAIL;
                }
            }
            else
            {
                return result.Item2;
            }

            return PQZStatus.OK;
        }

        /// <summary>
        /// Create file info request to send to getting file size.
        /// </summary>
        /// <returns>FENROBEXRequest object</returns>
        private FENROBEXRequest CreateFileInfoRequest()
        {
            // Returns null when there is no session ID, and that null is passed on to the send
            // call.
            FENROBEXRequest request = null;

            if (FENROBEXApplication.Instance.ServiceSessionID.HasValue)
            {
                Guid sessionID = (Guid)FENROBEXApplication.Instance.ServiceSessionID;

                var configContainer = new ConfigurationParameterAndValueContainer();

                configContainer.AddParamWithValue(StandardConfigurationEnum.IDS_PATH_NAME_STRING, _fileFullPath);
                // The event ID is narrowed to uint, so values above uint.MaxValue are truncated.
                configContainer.AddParamWithValue(StandardConfigurationEnum.IDS_WAVE_ID_UINT32, (uint)_eventID);
                    
                OperationRequestRecord reqOpRecord = new OperationRequestRecord(_compGuid, OperationType.Get_Attachment_File_Info, configContainer);

                request = new FENROBEXRequest(Guid.NewGuid(), sessionID);
                request.AddRecord(reqOpRecord);
            }

            return request;
        }

        #endregion

        #region Get File Data
        /// <summary>
        /// Send request to server and retrieve the next FILE_BYTE_NUM_TO_BULK_LOAD of bytes.
        /// </summary>
        /// <param name="byteOffset"></param>
        /// <returns></returns>
        private async Task<Tuple<PQZStatus, byte[]>> GetNextFileData(long byteOffset)
        {
            ListValuesContainer<byte> data = null;
            // Create a Request object
            var request = LoadNextFileData(byteOffset);

            var result = await Core.Communication.FENROBEXCommunicationUtils.SendResponseAsync(FENROBEXApplication.Instance.ServiceURL, request, FENROBEXApplication.REGULAR_REQUEST_TIMEOUT);

            if (result.Item2 == PQZStatus.OK)
            {
                var operationResponseRecord = result.Item1.GetRecord(0) as OperationResponseRecord;
                if (operationResponseRecord != null)
                {
                    operationResponseRecord.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.ATTACH_FILE_BINARY_DATA_SET, out data);
                }
                else
                {
                    // Check if error record
                    var errorRecord = result.Item1.GetRecord(0) as ErrorRecord;
                    if (errorRecord != null)
                    {
                        return new Tuple<PQZStatus, byte[]> (errorRecord.Status, null);
                    }
                    return new Tuple<PQZStatus, byte[]>(PQZStatus.FAIL, null);
                }
            }
            else
            {
                return new Tuple<PQZStatus, byte[]>(result.Item2, null); 
            }
            
            if(data != null)
            {
                return new Tuple<PQZStatus, byte[]>(PQZStatus.OK, data.ToArray());
            }
            // A successful response without data gives a null array; SaveDataToFile then throws
            // inside its try and returns Fail_IO.
            return new Tuple<PQZStatus, byte[]>(PQZStatus.OK, null);
        }

        /// <summary>
        /// Create request to send to load file data.
        /// </summary>
        /// <param name="byteOffset">Specify number of bytes from beginning of file</param>
        /// <returns></returns>
        private FENROBEXRequest LoadNextFileData(long byteOffset)
        {
            FENROBEXRequest request = null;

            if (FENROBEXApplication.Instance.ServiceSessionID.HasValue)
            {
                Guid sessionID = (Guid)FENROBEXApplication.Instance.ServiceSessionID;

                var configContainer = new ConfigurationParameterAndValueContainer();

                configContainer.AddParamWithValue(StandardConfigurationEnum.IDS_PATH_NAME_STRING, _fileFullPath);
                configContainer.AddParamWithValue(StandardConfigurationEnum.IDS_BYTE_NUM_TO_START, byteOffset);
                configContainer.AddParamWithValue(StandardConfigurationEnum.IDS_BYTE_NUM_TO_LOAD, FILE_BYTE_NUM_TO_BULK_LOAD);
                configContainer.AddParamWithValue(StandardConfigurationEnum.IDS_WAVE_ID_UINT32, (uint)_eventID);

                OperationRequestRecord reqOpRecord = new OperationRequestRecord(_compGuid, OperationType.Get_Attachment_Asynchronously, configContainer);

                request = new FENROBEXRequest(Guid.NewGuid(), sessionID);
                request.AddRecord(reqOpRecord);
            }

            return request;
        }
        #endregion

        #region Save File In User's Device
        /// <summary>
        /// Delete the file in user's device in case it is not finsihed.
        /// </summary>
        private void DeleteFile()
        {
            string myDocumentsDirectory = LoadAttachmentsDialogFragment.DIRECTORY;
            string localFileFullPath = myDocumentsDirectory + Java.IO.File.Separator + _fileName;

            // Refuses to delete a file name that resolves outside the attachments directory, e.g.
            // one containing "..".
            if (!IsInsideDirectory(myDocumentsDirectory, localFileFullPath))
            {
                return;
            }

            if (System.IO.File.Exists(localFileFullPath))
            {
                System.IO.File.Delete(localFileFullPath);
            }
        }

        /// <summary>
        /// Save the downloaded data to user's device.
        /// </summary>
        /// <param name="byteArray">downloaded data</param>
        /// <returns></returns>
        private PQZStatus SaveDataToFile(byte[] byteArray)
        {
            try
            {
                string myDocumentsDirectory = LoadAttachmentsDialogFragment.DIRECTORY;
                string localFileFullPath = myDocumentsDirectory + Java.IO.File.Separator + _fileName;

                if (!IsInsideDirectory(myDocumentsDirectory, localFileFullPath))
                {
                    return PQZStatus.Fail_IO;
                }

                if (!Directory.Exists(myDocumentsDirectory))
                {
                    Directory.CreateDirectory(myDocumentsDirectory);
                }

                // Append mode builds the file chunk by chunk; an earlier file with the same
                // name is removed before the first chunk is saved.
                using (var stream = new FileStream(localFileFullPath, FileMode.Append))
                {
                    stream.Write(byteArray, 0, byteArray.Length);
                }
            }
            catch (Exception)
            {
                return PQZStatus.Fail_IO;
            }

            return PQZStatus.OK;
        }

        /// <summary>
        /// Check that the resolved file path lies within the given directory.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string filePath)
        {
            string baseFull = Path.GetFullPath(directory + Java.IO.File.Separator);
            // Ensures a trailing separator so that a sibling such as "/docs2/a" does not match the
            // base "/docs".
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            string fileFull = Path.GetFullPath(filePath);
            // The path must be strictly longer than the base, so the directory itself never counts
            // as inside.
            return fileFull.Length > baseFull.Length && fileFull.StartsWith(baseFull, StringComparison.Ordinal);
        }
        #endregion

    }
}

/*
 * Receives files from a device in offset-addressed chunks: each chunk is written into a temporary
 * file, and once the written length reaches the declared size and the MD5 matches, the file moves
 * into the incoming folder. Per-file transfer state is reported by combining live entries in
 * _filesProgress, the _downloadFilesProgressCollection and status rows read from the files table.
 * Compliance, event-detection and history queries mostly pass straight through to _DAL; when
 * _isExternalDB is set, several of them instead read configurations or operation results through
 * DeviceGateway. TryGetRemoteComponent resolves the paired remote component and records the
 * outcome in TransferDataStatus. DeleteComponent stops the component, closes its gateways on a
 * background task and clears _DAL, so the DAL-backed methods here must not be called after it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using FENROBEX.AddOn.HostView;
using FENROBEX.CommonTask;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID;
using FENROBEX.Data.Configurations.ElectricalMapping.ByID;
using FENROBEX.Data.File;
using FENROBEX.Data.Events;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PowerQuality;
using FENROBEX.Security;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.FileProcess;
using FENROBEX.Server.Managers.Compliance;
using FENROBEX.Server.Managers.Components;

using TelroLor;

using FENROBEX.Translator;

namespace FENROBEX.Server.Components
{
	public partial class FENROBEXPhysicalComponent : FENROBEXLocalComponent
	{
        #region public functions
        #region files progress functions

        /// <summary>
        /// write buffer to incoming file (in proceass of transfer file from device to server)
        /// </summary>
        public int TransferFileToIncomingFolder(string fileName, byte[] data, long Offset,long fileSize, string clientMD5Hash,bool doMD5OnBuffer, bool isDataCompress)
        {
            // Handles one chunk per call. The chunk is written at Offset into a temporary file in
            // the temp folder. Its MD5 is checked either per chunk or, when the last chunk
            // arrives, over the whole file. A finished file is then moved into the incoming
            // folder. The return value is the number of bytes actually written, which is the
            // decompressed length, so it can differ from data.Length when isDataCompress is set.
            try
            {
                byte[] dataToWrite = null;
                

                // Decompression happens before anything else, so the file offset arithmetic, the
                // per-chunk MD5 and the returned length all use the decompressed bytes, not the
                // bytes received.
                if (isDataCompress == true)
                {
                    dataToWrite = FENROBEX.Compression.Compressor.DeCompressBytesToBytes(data, FENROBEX.Compression.CompressionAlgorithm.LZ4);
                }
                else
                {
                    dataToWrite = data;
 
                }

                string tempFolderPath = SolsaVelsManager.Instance.GetTempFolderPath(this);
                string incomingFolderPath = SolsaVelsManager.Instance.GetIncomingFolderPath(this);
                FileInfo fileInfo = new FileInfo(fileName);
                string fileExt = fileInfo.Extension;
                // The temporary name swaps the file's extension for UPLOADING_FORMAT, so a partly
                // written file in the temp folder never carries its final extension.
                string uploadingFileName = fileName.Replace(fileExt, UPLOADING_FORMAT);


                string tempFilePath = Path.Combine(tempFolderPath, uploadingFileName);
                // Path.Combine returns the second argument unchanged when it is rooted, and ".."
                // segments can climb out of the folder; the containment check rejects both before
                // any file is created.
                if (IsPathInsideFolder(tempFolderPath, tempFilePath) == false)
                {
                    throw new ArgumentException("Invalid file name", nameof(fileName));
                }

                // Only the chunk at offset 0 creates or truncates the temporary file, so a
                // transfer restarted from zero discards stale content. Every later chunk needs the
                // file to exist already, because FileMode.Open below throws if it does not.
                if (Offset == 0)
                {
                    File.Create(tempFilePath).Close();
                }

                using (FileStream fs = new FileStream(tempFilePath, FileMode.Open, FileAccess.ReadWrite,
                    FileShare.Read))
                {
                    // Seeking to the caller's offset lets a chunk be rewritten in place after a
                    // retry instead of being appended. FileShare.Read lets other readers open the
                    // file while it is being written.
                    fs.Seek(Offset,SeekOrigin.Begin);
                    fs.Write(dataToWrite, 0, dataToWrite.Length);
                }

               

                // Example: a 1024-byte chunk at offset 4096 gives 5120. The transfer counts as
                // finished only when this equals fileSize exactly.
                long newOffset = Offset + dataToWrite.Length;

                
                //validate md5
                if (doMD5OnBuffer == true)
                {
                    // In per-chunk mode, clientMD5Hash must describe this chunk alone, and it is
                    // required on every chunk, not only the last.
                    if (string.IsNullOrEmpty(clientMD5Hash) == true)
                    {
                        throw new ErrorException(PQZStatus.FAILED_TO_GET_FILE_MD5, "fail to get MD5 hash");
                    }

                    string md5Hash = FileUtil.GetFileMD5Hash(dataToWrite);
                    // The first comparison uses the strings as given. On a mismatch both are
                    // stripped of dashes and lower-cased and compared again, so "AB-CD-…" and
                    // "abcd…" count as equal.
                    if(clientMD5Hash != md5Hash)
                    {
                        // The catch turns any failure in this block, including the throw just
                        // inside it, into the same FAILED_TO_VALIDATE_FILE_MD5 error.
                        try
                        {
                            md5Hash = md5Hash.Replace("-", "");
                            md5Hash = md5Hash.ToLower();

                            clientMD5Hash = clientMD5Hash.Replace("-", "");
                            clientMD5Hash = clientMD5Hash.ToLower();
                            
                            if (md5Hash != clientMD5Hash)
                            {
                                throw new ErrorException(PQZStatus.FAILED_TO_VALIDATE_FILE_MD5, "fail to validate MD5 hash");
                            }
                        }
                        catch
                        {
                            throw new ErrorException(PQZStatus.FAILED_TO_VALIDATE_FILE_MD5, "fail to validate MD5 hash");
                        }
                    }
                }
                else if (newOffset == fileSize)
                {
                    if (string.IsNullOrEmpty(clientMD5Hash) == true)
                    {
                        throw new ErrorException(PQZStatus.FAILED_TO_GET_FILE_MD5, "fail to get MD5 hash");
                    }

                    string md5Hash = FileUtil.GetFileMD5Hash(tempFilePath);
                    if (clientMD5Hash != md5Hash)
                    {
                        throw new ErrorException(PQZStatus.FAILED_TO_VALIDATE_FILE_MD5, "fail to validate MD5 hash");
                    }
                }

                // Every MD5 failure throws before this point, so a rejected file stays in the temp
                // folder under its temporary name and is not moved.
                if (newOffset == fileSize)
                {
                    string longFileName = fileName.Replace(UPLOADING_FORMAT, fileExt);
                    // The destination gets the same containment check as the temporary path.
                    // File.Move throws if a file with that name already exists in the incoming
                    // folder.
                    string incomingPath = Path.Combine(incomingFolderPath, longFileName);       
                    if (IsPathInsideFolder(incomingFolderPath, incomingPath) == false)
                    {
                        throw new ArgumentException("Invalid file name", nameof(fileName));
                    }

                    //move to incomming
                    File.Move(tempFilePath, incomingPath);
                }

                return dataToWrite.Length;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Cancel file transfer, delete file from tempFolder if exist
        /// </summary>
        /// <param name="fileName">the file name (without uploading extension)</param>
        public void CancelTransferFile(string fileName)
        {
            // Builds the same temporary name as TransferFileToIncomingFolder, so a cancel removes
            // exactly the partial file of that transfer. Nothing happens if the temp folder does
            // not exist.
            string tempFolderPath = SolsaVelsManager.Instance.GetTempFolderPath(this);
            if (Directory.Exists(tempFolderPath))
            {
                FileInfo fileInfo = new FileInfo(fileName);
                string fileExt = fileInfo.Extension;
                string uploadingFileName = fileName.Replace(fileExt, UPLOADING_FORMAT);
                string tempFile = Path.Combine(tempFolderPath, uploadingFileName);
                if (IsPathInsideFolder(tempFolderPath, tempFile) == false)
                {
                    throw new ArgumentException("Invalid file name", nameof(fileName));
                }

                // A failed delete is not thrown to the caller. It is raised and stored as a system
                // error event carrying the exception message. An invalid name, checked above,
                // still throws ArgumentException.
                try
                {
                    if (File.Exists(tempFile))
                    {
                        File.Delete(tempFile);
                    }
                }
                catch (Exception e)
                {   
                    string strErr = "Fail to delete file :";

                    Data.Events.SystemEvent sEvent = new Data.Events.SystemEvent(this._compID, EventClass.SYSTEM_FENROBEX_ERROR_EVENT, PQZDateTime.UtcNowTelroLor, (byte)120, strErr + " " + e.Message, "", "", "");

                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(sEvent);
                }
            }
        }

        /// <summary>
        /// Both paths are resolved to absolute form, and the folder gets a trailing separator
        /// before the prefix test. Example: folder "C:\tmp" becomes "C:\tmp\", so "C:\tmp2\a" is
        /// rejected while "C:\tmp\a" passes. The test ignores case. An empty folder path is treated
        /// as the current directory.
        /// </summary>
        private static bool IsPathInsideFolder(string folderPath, string filePath)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folderPath) ? "." : folderPath);
            if (baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) == false)
            {
                baseFull += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <param name="bytesDownloaded">number of read bytes</param>
        /// <param name="downloadTime">average download file time</param>
        public void AverageDownloadTimeCalc(long bytesDownloaded,double downloadTime)
		{
			// The totals accumulate over every call for the component's lifetime. The average is
			// total bytes divided by total time, not a mean of per-call rates. Example: 1000 bytes
			// in 2 then 3000 bytes in 2 gives 4000 / 4 = 1000.
			_totalBytesDownloaded += bytesDownloaded;
			_totalDownloadTime += downloadTime;
			_averageDownloadPerSecond = (double)((double)_totalBytesDownloaded/_totalDownloadTime);
		}

		/// <summary>
		/// subsscribe the file transfer 
		/// </summary>
		public void SubscribeFileTransfer(string fileName,int receiveBufferLength, EventHandler<CompletedProcessEventArgs> completedPercentageFileProgEvent, out long completedSendBytes)
		{
            // Only files that already have a progress entry get the handler attached. For any
            // other name nothing is subscribed and completedSendBytes is 0, so the caller starts
            // counting from zero.
            if (_filesProgress.ContainsKey(fileName) == true)
			{
				FileProgress fileProg = _filesProgress[fileName];
				fileProg.CompletedPercentageFileProgressEvent += completedPercentageFileProgEvent;
				fileProg.AddSubscriber();
                completedSendBytes = fileProg.CompletedSendBytes;
            }	
            else
            {
                completedSendBytes = 0;
            }
		}

		/// <summary>
		/// Detaching works only with the same delegate instance passed to SubscribeFileTransfer.
		/// The subscriber count is decremented alongside it. An unknown file name is ignored.
		/// </summary>
		public void UnSubscribeFileTransfer(string fileName,EventHandler<CompletedProcessEventArgs> completedPercentageFileProgEvent)
		{
			if(_filesProgress.ContainsKey(fileName)==true)
			{
				FileProgress fileProg = _filesProgress[fileName];
				fileProg.CompletedPercentageFileProgressEvent -= completedPercentageFileProgEvent;
				fileProg.RemoveSubscriber();
			}
		}

		/// <summary>
		/// An untracked file reports 0, the same value as a tracked file that has not started.
		/// </summary>
		public double GetFileProgress(string fileName)
		{
			FileProgress fileProg ;
			if (_filesProgress.TryGetValue(fileName, out fileProg))
			{
				return fileProg.GetFileProgress();

			}
			return 0;
		}

        public bool TryGetFileProgress(string fileName, out FileProgress fileProgress)
        {
            return _filesProgress.TryGetValue(fileName, out fileProgress);
        }

        /// <summary>
        /// get files progress by input list of file names
        /// </summary>
        public List<UploadDownloadFileProgress> GetFilesProgress(List<string> filesName)
        {
            // Each name is resolved in three tiers: a live progress entry, then the download
            // progress collection, then a status row from the files table. The result is therefore
            // not in input order: tracked and download entries come first, then names found in the
            // database, then names found nowhere. An empty input list returns an empty list.
            List<UploadDownloadFileProgress> progressFile = new List<UploadDownloadFileProgress>();
            List<string> fetchFiles = new List<string>();
            
            if (filesName.Count > 0)
            {
                foreach (string fileName in filesName)
                {
                    UploadDownloadFileProgress uploadDownloadFileProgress = null;

                    if (_filesProgress.TryGetValue(fileName,out FileProgress fileProgress))
                    {
                        float progress = (float)fileProgress.GetFileProgress();
                        // With file processing disabled, even a file with live progress reports 0
                        // and NON_PROCESSING.
                        if (this.IsComponentFileProcessEnable == true)
                        {
                            uploadDownloadFileProgress = new UploadDownloadFileProgress(fileName, progress, FileProcessStatus.READY, ParseErrorEnum.NONE);
                        }
                        else
                        {
                            uploadDownloadFileProgress = new UploadDownloadFileProgress(fileName, 0, FileProcessStatus.NON_PROCESSING, ParseErrorEnum.NONE);
                        }
                        
                        progressFile.Add(uploadDownloadFileProgress);
                    }
                    else if (_downloadFilesProgressCollection.TryGetValue(fileName,out uploadDownloadFileProgress))
                    {    
                        progressFile.Add(uploadDownloadFileProgress);
                    }
                    else
                    {
                        fetchFiles.Add(fileName);
                    }

                }

                if (fetchFiles.Count > 0)
                {
                   // All names not tracked in memory are looked up in a single query against the
                   // files table.
                   List<StatusItem> statusItems = GetStatusItemsByName(fetchFiles, new MappingStatusParameter(FILES_TABLE_NAME));

                    
                    foreach (StatusItem statusItem in statusItems)
                    {
                       
                        // The status row's FieldString holds the parse error; text that does not
                        // parse as ParseErrorEnum is reported as NONE.
                        bool r = Enum.TryParse(statusItem.FieldString, out ParseErrorEnum parseError);
                        if (r == false)
                        {
                            parseError = ParseErrorEnum.NONE;
                        }

                        // Removing each returned name leaves fetchFiles holding only the names
                        // with no database row, which the final loop reports.
                        fetchFiles.Remove(statusItem.ItemName);

                        UploadDownloadFileProgress uploadDownloadFileProgress;

                        // The four settled statuses (Processed, EXISTS, TEST_FILE and
                        // NON_PROCESSED) report 100. Any other stored status reports 0, as READY
                        // or NON_PROCESSING depending on whether file processing is enabled.
                        if (statusItem.Status == FileProcessStatus.Processed.ToString())
                        {
                            uploadDownloadFileProgress =
                                new UploadDownloadFileProgress(statusItem.ItemName, 100, FileProcessStatus.Processed,
                                    parseError);
                        }
                        else if (statusItem.Status == FileProcessStatus.EXISTS.ToString())
                        {
                            uploadDownloadFileProgress =
                                new UploadDownloadFileProgress(statusItem.ItemName, 100, FileProcessStatus.EXISTS,
                                    parseError);
                        }
                        else if (statusItem.Status == FileProcessStatus.TEST_FILE.ToString())
                        {
                            uploadDownloadFileProgress =
                                new UploadDownloadFileProgress(statusItem.ItemName, 100, FileProcessStatus.TEST_FILE,
                                    parseError);
                        }
                        else if (statusItem.Status == FileProcessStatus.NON_PROCESSED.ToString())
                        {
                            uploadDownloadFileProgress =
                                new UploadDownloadFileProgress(statusItem.ItemName, 100, FileProcessStatus.NON_PROCESSED,
                                    parseError);
                        }
                        else if (this.IsComponentFileProcessEnable == true)
                        {
                            uploadDownloadFileProgress =
                                new UploadDownloadFileProgress(statusItem.ItemName, 0, FileProcessStatus.READY,
                                    parseError);
                        }
                        else
                        {
                            uploadDownloadFileProgress =
                                new UploadDownloadFileProgress(statusItem.ItemName, 0, FileProcessStatus.NON_PROCESSING,
                                    parseError);
                        }
                        progressFile.Add(uploadDownloadFileProgress);
                    }

                    // A name found neither in memory nor in the database is reported as NEW when
                    // processing is enabled, otherwise as NON_PROCESSING.
                    foreach (string fileName in fetchFiles)
                    {                 
                        UploadDownloadFileProgress uploadDownloadFileProgress;
                        if (this.IsComponentFileProcessEnable == true)
                        {
                            uploadDownloadFileProgress =
                                new UploadDownloadFileProgress(fileName, 0, FileProcessStatus.NEW,
                                    ParseErrorEnum.NONE);
                        }
                        else
                        {
                            uploadDownloadFileProgress =
                                new UploadDownloadFileProgress(fileName, 0, FileProcessStatus.NON_PROCESSING,
                                    ParseErrorEnum.NONE);
                        }
                        progressFile.Add(uploadDownloadFileProgress);
                    }
                }
            }
            return progressFile;
        }

        public bool IsFileProcessed(string fileName)
        {
            // Only the first returned status row is examined. A null or empty result, or any
            // status other than Processed, gives false.
            List<StatusItem> statusItems = GetStatusItemsByName(new List<string>() {fileName},
                new MappingStatusParameter(FILES_TABLE_NAME));

            if (statusItems != null && statusItems.Count > 0)
            {
                StatusItem statusItem = statusItems.First();

                if (statusItem.Status == FileProcessStatus.Processed.ToString())
                {
                    return true;
                }
            }
            return false;
        }
        #endregion 

        /// <summary>
        /// this function calculates compliance for old data.
        /// </summary>
        public void BuildComplianceForOldData()
        {
            // Only external-database components do this work. It runs on the thread pool and the
            // method returns at once, so the caller neither waits for it nor sees its exceptions.
            if (_isExternalDB == true)
            {
                Task.Run((() =>
                {
                    BuildComplianceForExternalDeviceOldData();
                }));
                
            }
        }

        #region compliance analytics functions

        /// <summary>
        /// get all compliances in measurement points
        /// </summary>
        public override Dictionary<ComplianceAndMeasurePoint, PQZDateTime> GetAllLastCompliances()
		{
			// This and the other compliance pass-throughs need _DAL, which DeleteComponent sets to
			// null.
			return _DAL.GetAllLastCompliances();
		}

		/// <summary>
		/// get last Compliance in msr point.
		/// </summary>
		public override string GetLastComplianceInMsrPoint(string complianceName, uint source, uint feeder, uint network)
		{
			return _DAL.GetLastComplianceInMsrPoint(complianceName, source, feeder, network);
		}

		/// <summary>
		/// get last Compliance In All Msr Point
		/// </summary>
		public override List<string> GetLastComplianceInAllMsrPoint()
		{
			return _DAL.GetLastComplianceInAllMsrPoint();
		}

		public override List<string> GetLastRelevantComplianceInTimeRange(
			long startTimeTicks,
			long endTimeTicks,
			List<ComplianceAndMeasurePoint> complianceAndMeasurePointList)
		{
			return _DAL.GetLastRelevantComplianceInTimeRange(startTimeTicks, endTimeTicks, complianceAndMeasurePointList);
		}

		public override bool TryGetComplianceInExactTimeRangeInMeasurePoint(string complianceName,
			long startTime,
			long endTime,
			uint source,
			uint network,
			uint feeder,
			out byte[] complianceSummaryXML)
		{
			return _DAL.TryGetComplianceInExactTimeRangeInMeasurePoint(complianceName,
				startTime, endTime, source, network, feeder, out complianceSummaryXML);
		}

		public override void GetComplianceSummaryAtMsrPointInTimeRange(
			string complianceType,
			long startTimeTicks,
			long endTimeTicks,
			uint sourceID,
			uint networkID,
			uint feederID,
			bool isOnlyPartialSummary,
			out List<string> partialSummaryXML,
			out List<string> fullSummaryXML)
		{
			_DAL.GetComplianceSummaryAtMsrPointInTimeRange(complianceType, startTimeTicks, endTimeTicks,
				sourceID, networkID, feederID, isOnlyPartialSummary, out partialSummaryXML, out fullSummaryXML);
		}

		/// <summary>
		/// GetDataAvalilablePercentage
		/// </summary>
		public override double GetDataAvalilablePercentage(long compliancePrmStartTimeTicks,
			long compliancePrmEndTimeTicks)
		{
			double dataAvalilablePercentage = 0;
            // An external database asks the device for the percentage through an operation request
            // carrying the history start and end times, then reads the answer back from the
            // returned container. Otherwise the percentage is computed locally from the same tick
            // range.
            if (_isExternalDB == true)
            {
                ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
                container.AddParamWithValue(StandardConfigurationEnum.HISTORY_START_TIME,
                    new PQZDateTime(compliancePrmStartTimeTicks));
                container.AddParamWithValue(StandardConfigurationEnum.HISTORY_END_TIME, new PQZDateTime(compliancePrmEndTimeTicks));

                container = DeviceGateway.OperationRequest(OperationType.GetPercentageOfAvailableData,container,true, false);
                container.TryGetConfigurationValue(StandardConfigurationEnum.AVAILABLE_DATA_PERCENTAGE,out dataAvalilablePercentage);
                return dataAvalilablePercentage;
                
            }
            else
            {
                return GetDataPercentageTimeRange(compliancePrmStartTimeTicks, compliancePrmEndTimeTicks);
            }

            
        }

		public override List<ComplianceMsrPointData> GetMostUpdatedMeasurementPoints()
		{
            // In the external-database case, channel topology and nominal voltage are read first
            // for scenario 1, then for 10. The loop stops at the first scenario that yields a
            // nominal voltage. The result is always a single measurement point with source, feeder
            // and network IDs of 1.
            if (_isExternalDB == true)
            {

                // scenarioConfigurations is used only for its keys; the values read are stored in
                // staticConfigurations.
                Dictionary<StandardConfigurationEnum, ConfigurationParameterAndValue> scenarioConfigurations = new Dictionary<StandardConfigurationEnum, ConfigurationParameterAndValue>();
                Dictionary<StandardConfigurationEnum, ConfigurationParameterAndValue> staticConfigurations = new Dictionary<StandardConfigurationEnum, ConfigurationParameterAndValue>();
                scenarioConfigurations[StandardConfigurationEnum.CHANNEL_TOPOLOGY] = null;
                scenarioConfigurations[StandardConfigurationEnum.NOMINAL_VOLTAGE] = null;
                staticConfigurations.Add(StandardConfigurationEnum.CHANNEL_TOPOLOGY, null);
                staticConfigurations.Add(StandardConfigurationEnum.NOMINAL_VOLTAGE, null);
                List<uint> scenarios = new List<uint>() { 1, 10 };
				
                for (int i = 0; i < scenarios.Count; i++)
				{
					foreach (KeyValuePair<StandardConfigurationEnum, ConfigurationParameterAndValue> config in scenarioConfigurations)
					{
                        ConfigurationParameterBase confBase = null;
                        switch (config.Key)
                        {
                            case StandardConfigurationEnum.NOMINAL_VOLTAGE:
                                confBase = new ChannelConfiguration(StandardConfigurationEnum.NOMINAL_VOLTAGE, FENROBEXType.REAL8, scenarios[i]);
                                break;
                            case StandardConfigurationEnum.CHANNEL_TOPOLOGY:
                                confBase = new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TOPOLOGY, FENROBEXType.UINT1, scenarios[i]);
                                break;
                        }


                        ConfigurationParameterAndValue confValue;
                        // Each parameter is read from wherever the configuration manager says it
                        // is held: the device for device-held configurations, otherwise the last
                        // value stored in the local DAL.
                        if (FENROBEXConfigurationManager.Instance.IsConfigurationDevice(confBase,this.UnitType))
                        {
                            if (this.DeviceGateway == null) throw new Exception("Device gateway not exists!");
                            confValue = DeviceGateway.GetLastConfiguration(confBase);
                        }
                        else
                        {
                            confValue = _DAL.GetLastConfiguration(confBase, out long timeStamp);
                        }
                        staticConfigurations[config.Key] = confValue;
                    }
					// When scenario 1 has no nominal voltage, scenario 10 overwrites both entries.
					// The topology used is therefore always from the same scenario as the voltage
					// read last.
					if (staticConfigurations[StandardConfigurationEnum.NOMINAL_VOLTAGE] != null)
						break;
                }

                List<ComplianceMsrPointData> result = new List<ComplianceMsrPointData>();
                TopologyEnum topology = (TopologyEnum)((staticConfigurations[StandardConfigurationEnum.CHANNEL_TOPOLOGY].ConfigurationValue) as FENROBEXValue<byte>).Value;
                // The device's topology value is converted to the compliance topology before it
                // goes into the result.
                topology = this._DAL.PQZTopologyToComplianceTopology(topology);
                double nominalVoltage = ((staticConfigurations[StandardConfigurationEnum.NOMINAL_VOLTAGE].ConfigurationValue) as FENROBEXValue<double>).Value;
                result.Add(new ComplianceMsrPointData(1, 1, 1, nominalVoltage, topology));

                return result;
            }
            else
            {
                return _DAL.GetMostUpdatedMeasurementPoints();
            }


        }



        /// <summary>
        /// Remove Compliance In Time Range
        /// </summary>
        public override void RemoveComplianceInTimeRange(
			long startTimeTicks,
			long endTimeTicks,
			List<string> complianceStringContainer,
			bool isDeleteOverlapCompliance)
		{
			_DAL.RemoveComplianceInTimeRange(startTimeTicks, endTimeTicks, complianceStringContainer, isDeleteOverlapCompliance);
		}

		public List<ExploreEventConfiguration> GetEnabledEventConfiguration()
		{
			return _DAL.GetEnabledEventConfiguration();
		}

		/// <summary>
		/// get Prm DataPercentage
		/// </summary>
		public override double GetPrmDataPercentage(PQZDateTime reqStartTime,
			PQZDateTime reqEndTime)
		{
			// Continuous history tables are removed first. Aggregation3 is then preferred, then
			// Aggregation2, and otherwise the first remaining table; its interval length and index
			// drive the row count below.
			List<Tuple<int, SyncInterval>> allHistoryLogTable = _DAL.GetAllHistoryIndex();
			allHistoryLogTable.RemoveAll(p => p.Item2.SyncIntervalEnum == IntervalSynchronized.Continues);

			double timeRangeInSeconds = 0;
			//Get Resolution that is given to SLA by the range start and end times
			int tableIndex = 0;
			double intervalInSeconds = 0;
			if (allHistoryLogTable.Count > 0)
			{
				IEnumerable<Tuple<int, SyncInterval>> allHistoryTable = allHistoryLogTable.Where(p => p.Item2.SyncIntervalEnum == IntervalSynchronized.Aggregation3);

                if (allHistoryTable == null || allHistoryTable.Count() == 0)
                {
                    allHistoryTable = allHistoryLogTable.Where(p => p.Item2.SyncIntervalEnum == IntervalSynchronized.Aggregation2);

                    if (allHistoryTable == null || allHistoryTable.Count() == 0)
                    {
                        intervalInSeconds = allHistoryLogTable.First().Item2.TimeIntervalInSec;
                        tableIndex = allHistoryLogTable.First().Item1;
                    }
                    else
                    {
                        intervalInSeconds = allHistoryTable.First().Item2.TimeIntervalInSec;
                        tableIndex = allHistoryTable.First().Item1;
                    }
                }
                else
                {
                    intervalInSeconds = allHistoryTable.First().Item2.TimeIntervalInSec;
                    tableIndex = allHistoryTable.First().Item1;
                }

                
                // The percentage is covered time over requested time. Example: a 600 s interval
                // with 36 rows over a 43200 s range gives 36 × 600 / 43200 × 100 = 50. When no
                // non-continuous table exists, or the interval is 0, the result is 0.
                if (intervalInSeconds != 0)
                {
                    //Calculate Number of seconds with data

                    //Get Number of rows on sql for this time range
                    long countRows = _DAL.GetNumOfRowsOfIndexTable(tableIndex, reqStartTime.TicksTelroLor, reqEndTime.TicksTelroLor);
                    timeRangeInSeconds = ((countRows * intervalInSeconds) / (reqEndTime - reqStartTime).TotalSeconds) * 100;
                    return timeRangeInSeconds;
                }
				
			}
			return 0;
		}
		#endregion

		#region EventDetection

		public override void GetChannelsOfVdc(uint feederID,long startTime, long endTime,out List<IDAndStartEndTimes> result)
		{
			_DAL.GetChannelsOfVdc(feederID,startTime, endTime,out result);
		}

		/// <summary>
		/// Get Channel Configurations from Time to Time 
		/// </summary>
		public override bool GetChannelConfigurations(uint channelID, long startTime, long endTime,
			out IDConfigurationCollectionByTime<BaseValue> channelConfig)
		{
			// The external-database case merges two sources: the stored channel configurations
			// from the DAL, plus an IS_CHANNEL_ON value fetched from the device for the range.
			// This path returns true whether or not the device returned anything.
			if (_isExternalDB == true)
			{
                ConfigurationParameterBase channelConfigurationStatus = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IS_CHANNEL_ON);

                List<ConfigurationParameterBase> parameterBases = new List<ConfigurationParameterBase>() { channelConfigurationStatus };
                Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> resultConfiguration = DeviceGateway.GetConfigurationsInTimeRange(new PQZDateTime(startTime),
                    new PQZDateTime(endTime), parameterBases);

                // A null collection from the DAL is replaced with an empty one, so the device
                // value below always has somewhere to go.
                _DAL.GetChannelConfigurations(channelID, startTime, endTime, out channelConfig);
                if (channelConfig == null)
                {
                    channelConfig = new IDConfigurationCollectionByTime<BaseValue>();
                }



                // Only the first entry the device dictionary yields is added, stamped with that
                // entry's time.
                if (resultConfiguration.Count > 0)
                {
                    PQZDateTime timeStamp = resultConfiguration.First().Key;

                    ConfigurationValueAndTimes<BaseValue> newConfValueAndTime = new ConfigurationValueAndTimes<BaseValue>(resultConfiguration.First().Value.GetConfigurationValue(channelConfigurationStatus).ConfigurationValue, timeStamp.TicksTelroLor);

                    channelConfig.Add(StandardConfigurationEnum.IS_CHANNEL_ON, newConfValueAndTime);
                }

                return true;
            }
            else
            {
               return base.GetChannelConfigurations(channelID, startTime, endTime, out channelConfig);
            }
		}

        public override bool TryGetNetworkNominalOfNetworkInTimeStamp(uint networkID, uint feederID, 
            long startTimeTicks, long endTimeTicks, out double networkNominal, bool isPreferLineToLine = false)
        {
            // For an external database, the nominal voltage comes from scenarios 1 and 10 via
            // GetConfsFromExternalDB. networkID, feederID and isPreferLineToLine are not used on
            // this path, and it returns true.
            if (this._isExternalDB == true)
            {
                Dictionary<StandardConfigurationEnum, ConfigurationParameterAndValue> scenarioConfigurations =
                    new Dictionary<StandardConfigurationEnum, ConfigurationParameterAndValue>();
                scenarioConfigurations[StandardConfigurationEnum.NOMINAL_VOLTAGE] = null;

                List<uint> scenarios = new List<uint>() { 1, 10 };

                this.GetConfsFromExternalDB(startTimeTicks, endTimeTicks, scenarios, ref scenarioConfigurations);



                networkNominal = ((scenarioConfigurations[StandardConfigurationEnum.NOMINAL_VOLTAGE].ConfigurationValue) as FENROBEXValue<double>).Value;

                return true;
            }
            else
            {
                return base.TryGetNetworkNominalOfNetworkInTimeStamp(networkID, feederID, startTimeTicks, endTimeTicks, out networkNominal, isPreferLineToLine);
            }
        }

      

        #endregion


        public void ShrinkLogFile()
		{
			_DAL.ShrinkLogFile();
		}

		public PQZStatus TryGetRemoteComponent(out FENROBEXRemoteComponent comp)
		{
			// comp stays null on the first two failure paths. Every path also sets
			// TransferDataStatus, so a call to this method changes that status as a side effect.
			comp = null;
			FENROBEXRemoteServer server;
			if (SolsaVelsManager.Instance.TryGetRemoteServer(_remoteServerId, out server) == false)
			{
                TransferDataStatus = TransferDataStatus.FailedToConnect;
                return PQZStatus.NO_SERVER_FOUND_ERROR;
			}

			// A server that exists but is not running as master is treated as unreachable, even if
			// it holds the component.
			if (server.Status != ServerStatus.MasterServerRun)
			{
                TransferDataStatus = TransferDataStatus.FailedToConnect;
                return PQZStatus.SERVER_NOT_RUN;
			}

			if (server.TryGetComponent(_remoteComponentId, out comp) == true)
			{
                TransferDataStatus = TransferDataStatus.Connected;
                return PQZStatus.OK;
			}
			
			// A server that is found and running but does not have the component reports
			// ComponentDoesNotExist. The returned code is still NO_SERVER_FOUND_ERROR.
			TransferDataStatus = TransferDataStatus.ComponentDoesNotExist;
			return PQZStatus.NO_SERVER_FOUND_ERROR;
		}

		public Guid GetRemoteComponentID()
		{
			return _remoteComponentId;
		}

		public bool IsRemoteComponentCanRecieveData()
		{
			FENROBEXRemoteComponent comp;
			// This is true only when the full lookup succeeds. Because it calls
			// TryGetRemoteComponent, each check also updates TransferDataStatus.
			return this.TryGetRemoteComponent(out comp) == PQZStatus.OK ? true : false;
		}

        public override void DeleteComponent(string dbFolder)
        {
            // The status is set to stopped before any cleanup, so it holds even if the DAL
            // deletion below throws.
            _componentStatus = ComponentStatus.Stoped;
            try
            {
                if (this.DeviceGateway != null)
                {
                    // Real-time parameters are stopped and the connections closed on a background
                    // task that is not awaited, so the DAL deletion below can run at the same
                    // time. Errors while closing are swallowed, and the finally block clears both
                    // gateways either way.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            StopRealTimeParameters();
                            DeviceGateway.CloseConnection();
                            FileFetchGateway?.CloseConnection();
                        }
                        catch
                        {
                            //ignored
                        }
                        finally
                        {
                            DeviceGateway = null;
                            FileFetchGateway = null;
                        }
                    });
                }

                _DAL.DeleteComponent(dbFolder);
                // After this, every method in this class that goes through _DAL will fail on this
                // component.
                _DAL = null;
            }
            catch
            {
                throw;
            }
        }


        public override void CalculateHistoryTimes()
		{
			// The unit type is matched by upper-cased substring, and the order of checks matters.
			// Any name containing "PQZIP" also contains "PQZ", so the first branch must be tested
			// before the second to get the THD-based times.
			string unitType = this.UnitType.ToUpper();
            if (unitType.Contains("G4") 
                || unitType.Contains("PQZIP") 
                || unitType.Contains(COMTRADE_CONVERTER_NAME)
                || unitType.Contains("G5"))
            {
                base._historyStartTime = this._DAL.GetHistoricalDataStartTimeFromRmsFunParameter("THD");
                base._historyEndTime = this._DAL.GetHistoricalDataEndTimeFromRmsFunParameter("THD");
            }
            else if (unitType.Contains("PURE") 
                || unitType.Contains("PQZ"))
            {
                base._historyStartTime = this._DAL.GetHistoricalDataStartTimeFromRmsFunParameter("RMS");
                base._historyEndTime = this._DAL.GetHistoricalDataEndTimeFromRmsFunParameter("RMS");
            }
            else
            {
                // Other unit types use the DAL's general history range for a local database. An
                // external database instead reads the device's HISTORY_START_TIME and
                // HISTORY_END_TIME configurations through DeviceGateway.
                if (_isExternalDB == false)
                {
                    base._historyStartTime = this._DAL.GetHistoricalDataStartTime();
                    base._historyEndTime = this._DAL.GetHistoricalDataEndTime();
                }
                else
                {
                    ConfigurationParameterAndValue confVal = DeviceGateway.GetLastConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.HISTORY_START_TIME));
                    base._historyStartTime = ((confVal.ConfigurationValue) as FENROBEXValue<PQZDateTime>).Value;

                    confVal = DeviceGateway.GetLastConfiguration(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.HISTORY_END_TIME));
                    base._historyEndTime = ((confVal.ConfigurationValue) as FENROBEXValue<PQZDateTime>).Value;
                }
            }

            
        }

        public override void CalculateBinaryTimes()
		{
			// The binary data range always comes from the local DAL, regardless of unit type or
			// external database.
			_binaryStartTime = _DAL.GetBinaryDataStartTime();
			_binaryEndTime = _DAL.GetBinaryDataEndTime();
		}
		#endregion
	}
}

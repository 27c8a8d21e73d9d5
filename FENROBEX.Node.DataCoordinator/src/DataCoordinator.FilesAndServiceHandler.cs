using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using FENROBEX.Server.Common.PQZIP;
using FENROBEX.Node.Common;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.ToStorage;
using FENROBEX.Node.Common.Configuration;
using System.Globalization;
using System.Collections.Generic;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Event;
using System.Linq;
using FENROBEX.Server.Common.Threading;
using FENROBEX.Server.Common.Node.DataCoordinator;
using FENROBEX.Node.MathTools;
using FENROBEX.Logger;
using FENROBEX.PQZIP;
using FENROBEX.Node.DAL;

namespace FENROBEX.Node.DataCoordinator
{
	public partial class DataCoordinator : BackgroundServiceHandler
	{
        public class DataCoordinatorServiceArguments
        {
            public string PhysicalName;

            public FENROBEX.Node.DAL.INodeDAL DAL;

            public TimeSpan Summary2BinDuration;

            public TimeSpan Summary3BinDuration;

            public TimeSpan Summary2HarmonicsBinDuration;

            public TimeSpan Summary3HarmonicsBinDuration;

            public string DataRootDirectory;

            public SolsaVelLog Logger;
        }

        private enum LastError
        {
            /// <summary>
            /// When there is no Error
            /// </summary>
            NoError,
            /// <summary>
            /// If the auto truncate is disabled and an insert data failed the State will be  Data server is full.
            /// </summary>
            Databasefull,
            /// <summary>
            /// If the database free disk space is too small agter truncating the database then the State will be  ErrorNoFreeSpaceInRemote.
            /// </summary>
            NotEnoughDatabseFreeDiskSpace,
            /// <summary>
            /// Error accessing the Database.
            /// </summary>
            DatabaseError,
            /// <summary>
            /// The BadFiles directory is Full.
            /// </summary>
            BadFilesFolderIsFull,
            
        }


		private void DoDeleteOldFilesFromBackupDirectory()
		{
			// Get the current information about the directory size if its unknown yet
			if(!_LastBackupDirectoryFileSize.HasValue)
			{
				DoComputeBackupDirectoryFileSize();
			}

			// Calculate the max file size of the backup directory. It is 95% of the maximum size in mega bytes (1024 ^2) provided in the xml
			Int64 MaxBackupDirectoryFileSize = ((Int64)this.BackupPQZIPsDirectoryMaxSize) * (Int64)(1024 * 1024 * 0.95);

			// Calculate the amount of space we need to delete
			Int64 FileSpaceToDelete = _LastBackupDirectoryFileSize.Value - MaxBackupDirectoryFileSize;

			// If the calculation resulted with a negative value then set the field to zero
			if(FileSpaceToDelete < 0)
			{
				// If the folder is already under the limit, the target is zero and the loop below
				// deletes nothing.
				FileSpaceToDelete = 0;
			}

			// Lets find the old files to delete
			string FullBackupDirectory = this.FullPQZIPBackupDirectory;
			DirectoryInfo FullBackupDirectoryInfo = new DirectoryInfo(FullBackupDirectory);

			// Check that it exists
			if(!FullBackupDirectoryInfo.Exists)
			{
				// If the backup folder does not exist, there is nothing to trim and the cached
				// size is left unchanged.
				return;
			}

			// Get the list of existing files
			FileInfo[] PQZIPFiles = FullBackupDirectoryInfo.GetFiles();
			if (PQZIPFiles.Length == 0)
			{
				return;
			}


			// We are going to build a PQZIP file collection, but we need to prepere a list of PQZI file records first
			List<PQZIPFileRecord> PQZIPFilesList = new List<PQZIPFileRecord>();

			// Convert all the files in the folder to PQZIPFileRecords
			foreach (FileInfo PQZIPFile in PQZIPFiles)
			{
				// Make sure it has a proper extention
				if(PQZIPFile.Extension != ".PQZip")
				{
					// This is messed up!
					_Logger.Report(LogType.Error, "Wrong file in Backup folder", SolsaVelLog.TagList(LogTag.DataCoordinator), "system");
					
					// Attempt to delete it
					try
					{
						PQZIPFile.Delete();
					}
					catch
					{
						_Logger.Report(LogType.Fatal, "Error removeing wrong file from backup folder", SolsaVelLog.TagList(LogTag.DataCoordinator), "system");
					}
			 		
					
					// Continue with the list
					continue;
				}


				// Push the file to the list
				PQZIPFileRecord FileRecord = new PQZIPFileRecord(PQZIPFile.FullName, PQZIPFile.Length, PQZIPFile.CreationTimeUtc, false);
				PQZIPFilesList.Add(FileRecord);

			}

			// create the collection
			PQZIPFileRecordCollection RecordCollection = new PQZIPFileRecordCollection(PQZIPFilesList);
            
			_Logger.Report(LogType.Debug, "Cleaning old backup files", SolsaVelLog.TagList(LogTag.DataCoordinator), "system");

			// Do a while loop untill we finished deleting till the needed size
			Int64 DeletedSize = 0;
			int i = 0;
			// The oldest files are deleted one at a time until enough bytes are freed. Each pass
			// removes one record, so the loop ends when the collection is empty even if the target
			// is never reached.
			while (DeletedSize < FileSpaceToDelete && RecordCollection.FileCount > 0)
			{
				// Build the full file path to delete
				FileInfo Fi = new FileInfo(Path.Combine(FullBackupDirectory, RecordCollection.OldestFile.Name));

				// A file can vanish between the listing and this check. Only files that still
				// exist add to the deleted total and lower the cached size, so a missing file is
				// dropped from the collection without changing either.
				if (Fi.Exists)
				{
					// increase the counter of deleted size
					DeletedSize += Fi.Length;

					// Decrease our file size counter that is kept in here to prevent recalculation often
					_LastBackupDirectoryFileSize -= Fi.Length;

					// Delete the file
					Fi.Delete();
				}

				// Remove it from the referenced collection
				RecordCollection.RemoveFile(RecordCollection.OldestFile.Name);

				// Increase the iteration counter
				i++;
			}
		}

        /// <summary>
        /// Updates the member: _LastPQZipDirectoryFileSize.
        /// </summary>
        private void DoComputePQZipDirectoryFileSize()
        {
            string FullDirectoryPath = this.FullPQZIPDirectory;

            // Validate that the directory exists before trying to perform anything
            if (!Directory.Exists(FullDirectoryPath))
            {
                _LastPQZIPDirectoryFileSize = 0;
                return;
            }

            _Logger.Report(LogType.Debug, "Computing incoming folder size", SolsaVelLog.TagList(LogTag.DataCoordinator), "system");

            DirectoryInfo FolderInfo = new DirectoryInfo(FullDirectoryPath);

            // Get all the file infos
            FileInfo[] FilesInDirectory = FolderInfo.GetFiles();

            // Run all the files and keep a sum of their sizes
            Int64 DirectorySize = 0;

            for (int i = 0; i < FilesInDirectory.Length; i++)
            {
                // Make sure the file still exists
                if (File.Exists(FilesInDirectory[i].FullName))
                {
                    // Make sure its a PQZIP - thsi can be the Actives or Downloads folder
                    if (String.Compare(FilesInDirectory[i].Extension, ".PQZip", true) == 0)
                    {
                        // Only .PQZip files are counted here, with a case-insensitive comparison.
                        // The other size helpers count every file.
                        DirectorySize += FilesInDirectory[i].Length;
                    }

                }
            }

            // Update the member
            _LastPQZIPDirectoryFileSize = DirectorySize;
        }

        /// <summary>
        /// Updates the member: _LastBadPQZipDirectoryFileSize.
        /// </summary>
        private void DoComputeBadFilesDirectoryFileSize()
        {
            string BadDirectoryPath = this.FullBadPQZIPDirectory;
            // Validate that the directory exists before trying to perform anything
            if (!Directory.Exists(BadDirectoryPath))
            {
                _LastBadPQZipDirectoryFileSize = 0;
                return;
            }

            _Logger.Report(LogType.Debug, "Computing bad files folder size", SolsaVelLog.TagList(LogTag.DataCoordinator), "system");

            // GetDirectorySize counts every file at the top level, of any extension, and does not
            // include subfolders.
            _LastBadPQZipDirectoryFileSize = GetDirectorySize(BadDirectoryPath);
        }

        /// <summary>
        /// Updates the memberv: _LastBackupDirectoryFileSize.
        /// </summary>
        private void DoComputeBackupDirectoryFileSize()
        {
            string BackupDirectoryPath = this.FullPQZIPBackupDirectory;
            // Validate that the directory exists before trying to perform anything
            if (!Directory.Exists(BackupDirectoryPath))
            {
                _LastBackupDirectoryFileSize = 0;
                return;
            }

            _Logger.Report(LogType.Debug, "Computing backup folder size", SolsaVelLog.TagList(LogTag.DataCoordinator), "system");

            _LastBackupDirectoryFileSize = GetDirectorySize(BackupDirectoryPath);
        }

		private void DoTruncateData()
		{

            //If autotruncate is disabled or ne limit has been set return
            if (!this.IsTruncateDataAutomatically || (!LimitDataSizeInDatabase && !LimitDataTimeInDatabase))
            {
                return;
            }

			bool NeedTruncate = false;

			// Start with time check
			TimeSpan CurrentDatabaseTime = TimeSpan.Zero;
            // If the database time cannot be read, the time check is skipped. The size check below
            // still runs.
            if (_DAL.DataTimeInDatabase != null)
			{
                CurrentDatabaseTime = _DAL.DataTimeInDatabase.Value;

                // Truncation by time starts only when the data is older than the limit plus the
                // threshold. This keeps the database from being truncated on every small
                // overshoot.
                if (this.LimitDataTimeInDatabase && CurrentDatabaseTime > this.MaxDataTimeInDatabase + this.DATA_TIME_THRESHOLD_TO_TRUNCATE)
				{
					// Truncate time is required!
					NeedTruncate = true;
				}

			}
			else
			{
				_Logger.Report(LogType.Fatal, "Can't get database time for truncating data", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.Database), "system");
			}

			// Check size now
			double dMaxDataSizeInDatabase = this.MaxDataSizeInDatabase;
			// Above 250 the fixed margin is subtracted. At 250 or below, 3% is taken off instead,
			// so small limits are not wiped out by the fixed margin. For example, a limit of 200
			// becomes 194.
			if (dMaxDataSizeInDatabase > 250)
			{
				dMaxDataSizeInDatabase -= DATA_SIZE_TO_TRUNCATE_MARGIN;
			}
			else
			{
				dMaxDataSizeInDatabase *= 0.97;
			}

			bool bNeedSizeTruncate = false;
			if (this.LimitDataSizeInDatabase && _DAL.DataSizeInDatabase > dMaxDataSizeInDatabase)
			{
				bNeedSizeTruncate = true;
			}
			else
			{
				bNeedSizeTruncate = false;
			}


			// If both are fine then don't bother doing anything
			if (!NeedTruncate && !bNeedSizeTruncate)
			{
				return;
			}

			bool TruncateDone = false;

			// Time truncation takes precedence. When it runs, the size check is ignored on this
			// pass, and a size overshoot is handled on a later run once the sizes have been
			// recomputed.
			if (NeedTruncate)
			{
				// Pe careful of not going too far below the thresholds.
				// Our goal is to truncate only to the point where we will be in a positive atmosphere against the thresholds.
				// If our size for example if 45 days and theres a 7 day margin, then just truncating the data to 44 days and 23 hours will keep us safe in the threshold for a while.
				TimeSpan TimeDiffToTruncate = CurrentDatabaseTime - this.MaxDataTimeInDatabase;

				// Limit the max change
				if (TimeDiffToTruncate > this.DATA_TIME_CHUNK_TO_TRUNCATE)
				{
					// For example, if the data exceeds the limit by three days and the chunk is
					// one day, only one day is removed on this pass.
					TimeDiffToTruncate = this.DATA_TIME_CHUNK_TO_TRUNCATE;
				}

				// Lets update the state for Admin inspection
				_DataCoordinatorCurrentStatus = DataCoordinatorStatus.TruncatingData_ByTime;

				// Truncate!!!
				_Logger.Report(LogType.Debug, "Truncateing " + TimeDiffToTruncate.TotalHours + " hours from the database", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.Database), "system");
				_DAL.TruncateData(TimeDiffToTruncate);

				TruncateDone = true;
			}

			if (!TruncateDone)
			{
				if (bNeedSizeTruncate)
				{
					// Lets update the state for Admin inspection
					_DataCoordinatorCurrentStatus = DataCoordinatorStatus.TruncatingData_BySize;

					// Our truncate will be done in a partition of the size of the database
					_Logger.Report(LogType.Debug, "Truncateing " + (DATA_SIZE_PERCENT_CHUNK_TO_TRUNCATE * 100) + "% of the database", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.Database), "system");
					_DAL.TruncateData(DATA_SIZE_PERCENT_CHUNK_TO_TRUNCATE);

					TruncateDone = true;
				}
			}

			if (TruncateDone)
			{
                // After a truncation these operations are queued so that the cached database space
                // and data size reflect the new state.
                Run(DataCoordinatorOperation.ProcessFile);
                Run(DataCoordinatorOperation.ComputeBackupDirectoryFileSize);
                Run(DataCoordinatorOperation.TruncateData);
			}

		}

        private void DoDeleteData()
        {
            //Is the delete data set.
            if (_DeleteData_IsSet)
            {
                try
                {
                    _DataCoordinatorCurrentStatus = DataCoordinatorStatus.DeletingData;
                    _Logger.Report(LogType.Info, "Started To Delete data between " + _DeleteData_Start.ToString(CultureInfo.InvariantCulture) + " UTC and " + _DeleteData_End.ToString(CultureInfo.InvariantCulture) + " UTC", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.Database), "system");

                    _DAL.DeleteData(_DeleteData_Start.Ticks, _DeleteData_End.Ticks);
                    
                    // Inject data to our local database recalc queue
                    _DAL.Summaries.InsertRecalcRecordsBasedOnExistingRecords(_DeleteData_Start - TimeSpan.FromMinutes(10), _DeleteData_Start + TimeSpan.FromMinutes(10), SummaryResolution.Summary1);
                    _DAL.Summaries.InsertRecalcRecordsBasedOnExistingRecords(_DeleteData_End - TimeSpan.FromMinutes(10), _DeleteData_End + TimeSpan.FromMinutes(10), SummaryResolution.Summary1);

                    _Logger.Report(LogType.Info, "Ended Delete data between " + _DeleteData_Start.ToString(CultureInfo.InvariantCulture) + " UTC and " + _DeleteData_End.ToString(CultureInfo.InvariantCulture) + " UTC", SolsaVelLog.TagList(LogTag.DataCoordinator, LogTag.Database), "system");
                
                }
                finally 
                {
                    // The request is cleared even when the delete throws. A failed delete is not
                    // retried unless it is requested again.
                    _DeleteData_IsSet = false;
                }
            }

        }

        private bool IsEventSupportedForExport(EventCode EventCode)
        {
            //If this is the first time the event, bring the list of supported events from the server
            if (_SupportedEventsToExport == null)
            {
                List<EventCode> EventsCodesList = _DAL.ExportEvents.GetAllEventsCodes();
                _SupportedEventsToExport = new Dictionary<EventCode, object>();
                // Dictionary.Add throws if the list contains the same code twice.
                EventsCodesList.ForEach((code) => _SupportedEventsToExport.Add(code, null));
            }


            return _SupportedEventsToExport.ContainsKey(EventCode);
        }

        
        private void InitializeMathProcessor()
        {
            if (_MPFileBinaryProcess == null)
            {
				_MPFileBinaryProcess = new FENROBEX.Node.MathTools.MathProcessor(_Logger, FENROBEX.Server.Common.FENROBEXGlobal.SummaryProcessingScheduler, null);
            }
        }

        /// <summary>
        /// Synchronize two hours.
        /// </summary>
        private long GetSynchronizeTwoHours(long StartTime)
        {
            // Rounds the time down to the start of an even hour. For example, 13:45 becomes 12:00
            // and 14:10 becomes 14:00. Minutes and seconds are always dropped, and the DateTime
            // kind is not carried over.
            DateTime start = new DateTime(StartTime);
            int hour = start.Hour;
            if (hour % 2 == 1)
            {
                start = start.Subtract(TimeSpan.FromHours(1));
            }
            DateTime newStart = new DateTime(start.Year, start.Month, start.Day, start.Hour, 0, 0);
            long rr = newStart.Ticks;
            return rr;
        }

        private Dictionary<string, List<string>> GetParametersListByGroup(List<SupportedParameter> SupportedList)
        {
            Dictionary<string, List<string>> ParamterListByGroup = new Dictionary<string, List<string>>();
            List<string> ParamValues;
            foreach (SupportedParameter param in SupportedList)
            {
                ParamValues = null;
                // Parameters are grouped by their table name, and names keep the order in which
                // they appear in the supported list.
                ParamterListByGroup.TryGetValue(param.ParameterTable, out ParamValues );
                if (ParamValues == null)
                {
                    ParamValues = new List<string>();
                    ParamValues.Add(param.ParameterName);
                    ParamterListByGroup.Add(param.ParameterTable, ParamValues);
                }
                else
                {
                    ParamValues.Add(param.ParameterName);
                }
            }


            return ParamterListByGroup;
        }

        private void DeletePQZipFile(string FullPath)
        {
            //Get size for the counter.
            Int64 Length = new FileInfo(FullPath).Length;

            //Delete PQZIP file.
            File.Delete(FullPath);

            //Subtract size from counter.
            if (_LastPQZIPDirectoryFileSize != null)
                _LastPQZIPDirectoryFileSize -= Length;


        }

        private void MovePQZipFileToBadFilesDirectory(string SourceFullPath)
        {
            string FileName = Path.GetFileName(SourceFullPath);
            Int64 Length = new FileInfo(SourceFullPath).Length;

            string DestFullPath = Path.Combine(this.FullBadPQZIPDirectory, FileName);

            //Delete exiced file if needed.
            if (File.Exists(DestFullPath))
                File.Delete(DestFullPath);

            File.Move(SourceFullPath, DestFullPath);

            //In case that the File "Move" is actually a copy + del error.
            if (File.Exists(SourceFullPath))
                File.Delete(SourceFullPath);

            //Add size to DestinationFolder
            if (_LastBadPQZipDirectoryFileSize != null)
                _LastBadPQZipDirectoryFileSize += Length;

            //Subtract size from SourceFolder
            if (_LastPQZIPDirectoryFileSize != null)
                _LastPQZIPDirectoryFileSize -= Length;

        }

        private void MovePQZipFileToBackupDirectory(string SourceFullPath)
        {
            string FileName = Path.GetFileName(SourceFullPath);

            // The copy overwrites any backup with the same name. The source file stays in the
            // incoming folder.
            File.Copy(SourceFullPath, Path.Combine(this.FullPQZIPBackupDirectory, FileName), true);

            //Add file size to DestinationFolder
            Int64 Length = new FileInfo(SourceFullPath).Length;
            if (_LastBackupDirectoryFileSize != null)
                _LastBackupDirectoryFileSize += Length;

            //Subtract file size from SourceFolder
            if (_LastPQZIPDirectoryFileSize != null)
                _LastPQZIPDirectoryFileSize -= Length;
        }

        private static Int64 GetDirectorySize(string DirectoryName)
        {
            DirectoryInfo FolderInfo = new DirectoryInfo(DirectoryName);

            // Get all the file infos
            FileInfo[] FilesInDirectory = FolderInfo.GetFiles();

            // Run all the files and keep a sum of their sizes
            Int64 DirectorySize = 0;

            for (int i = 0; i < FilesInDirectory.Length; i++)
            {
                DirectorySize += FilesInDirectory[i].Length;
            }

            return DirectorySize;
        }

        private void GetNextFileToBeParsed(string FullPQZIPDirectory, out string FileName, out string FolderName)
        {
            FileName = null;
            FolderName = null;
            try
            {
                if (!Directory.Exists(FullPQZIPDirectory))
                {
                    // A missing incoming folder returns null for both outputs.
                    return;
                }
                string[] Folders = null;

                bool bLoop = true;
                string SearchFolder = FullPQZIPDirectory;
                while (bLoop)
                {
                    // The search always descends into the first subdirectory at each level until
                    // it reaches a folder with no subfolders. Files are therefore taken from the
                    // deepest branch before its parents.
                    Folders = Directory.GetDirectories(SearchFolder, "*.*", SearchOption.TopDirectoryOnly);
                    if (Folders != null && Folders.Length > 0)
                        //We take the first folder to parse.
                        SearchFolder = Folders[0];
                    else
                        bLoop = false;
                }


                PQZIPFileRecordCollection FilesPopertiesFromDB = GetFileList(SearchFolder);

                // The deepest folder has no .PQZip or .LTPQZip files. Any other files are moved
                // aside. If the folder is empty and is not the incoming root, it is deleted, so
                // the next search can reach its siblings.
                if (FilesPopertiesFromDB.FileCount == 0 )
                {
                        string[] Files = Directory.GetFiles(SearchFolder, "*.*");

                        if ( Files.Length > 0 )
                        {
                           //If there are files move it manualy into the bad PQZIP Directory.
                            for (int i = 0; i < Files.Length; i++)
                            {
                                FileInfo Fi = new FileInfo(Files[i]);

                                //If this is not a downlodaing file.
                                if (!Fi.Extension.Contains(@"Downloading"))
                                {
                                    try
                                    {
                                        string FolderPath = Path.Combine(this._DataRootDirectory, BadPQZIPsDirectory);
                                        string NewFullName = Path.Combine(FolderPath, Fi.Name);

                                        // If a file with the same name is already in the bad files
                                        // folder, the incoming copy is deleted instead of being
                                        // moved, because File.Move cannot overwrite.
                                        if (File.Exists(NewFullName))
                                        {
                                            //If the file alredy exists - delete it - its garbage
                                            File.Delete(Fi.FullName);
                                        }
                                        else
                                        {
                                            //Move
                                            Fi.MoveTo(NewFullName);
                                        }
                                        // Another search is queued so that processing continues
                                        // after this cleanup, since no file name is returned on
                                        // this pass.
                                        Run(DataCoordinatorOperation.ProcessFile);
                                        _Logger.Report(LogType.Debug, "Moving file " + Fi.FullName + " to Bad Files folder", SolsaVelLog.TagList(LogTag.DataCoordinator), "system");
                                    }
                                    catch (Exception Error)
                                    {
                                        _Logger.Report(LogType.Error, "Could not move file " + Fi.FullName + " to Bad Files folder", SolsaVelLog.TagList(LogTag.DataCoordinator), Error, "system");
                                    }
                                }

                            }
                        }
                        else if (Folders != null && Folders.Length == 0 && SearchFolder != FullPQZIPDirectory)
                        {
                            //If im ere its time to delete this sub folder.
                            try
                            {
                                _Logger.Report(LogType.Debug, "Deleting directory " + SearchFolder, SolsaVelLog.TagList(LogTag.DataCoordinator), "system");
                                Directory.Delete(SearchFolder);
                                Run(DataCoordinatorOperation.ProcessFile);
                            }
                            catch (Exception Error)
                            {
                                _Logger.Report(LogType.Error, "Could not delete directory " + SearchFolder, SolsaVelLog.TagList(LogTag.DataCoordinator), Error, "system");
                            }
                        }

                        return;
                }


                // Choose the oldest file to insert to the server
                FileName = FilesPopertiesFromDB.OldestFile.Name;
                FolderName = SearchFolder;

            }
            catch (Exception Error)
            {
                // Any failure leaves both outputs null, so the caller sees the same result as an
                // empty folder.
                _Logger.Report(LogType.Fatal, "Could not get the next file to be parsed", SolsaVelLog.TagList(LogTag.DataCoordinator), Error, "system");
                FileName = null;
                FolderName = null;
            }


        }

        private PQZIPFileRecordCollection GetFileList(string Folder)
        {
            string[] Files = Directory.GetFiles(Folder, "*.PQZip");
            string[] LtFiles = Directory.GetFiles(Folder, "*.LTPQZip");

            List<PQZIPFileRecord> CreatedFileRecords = new List<PQZIPFileRecord>(Files.Length + LtFiles.Length);

            foreach (string FilePath in Files)
            {
                FileInfo Fi = new FileInfo(FilePath);
                // Records here store only the file name, with local creation time, which is why
                // the folder is returned separately.
                PQZIPFileRecord Record = new PQZIPFileRecord(Fi.Name, Fi.Length, Fi.CreationTime, false);
                CreatedFileRecords.Add(Record);
            }

            foreach (string FilePath in LtFiles)
            {
                FileInfo Fi = new FileInfo(FilePath);

                PQZIPFileRecord LtRecord = new PQZIPFileRecord(Fi.Name, Fi.Length, Fi.CreationTime, false);
                
                CreatedFileRecords.Add(LtRecord);
            }
                        
            PQZIPFileRecordCollection FilesPopertiesFromDB = new PQZIPFileRecordCollection(CreatedFileRecords);
            return FilesPopertiesFromDB;
        }

        

        #region Folder Watcher

        private void DisableFolderWatcher()
        {
            lock(_SyncFolderWatcher)
            {
                if (_FolderWatcher != null)
                {
                    try
                    {
                        _FolderWatcher.EnableRaisingEvents = false;
                    }
                    catch (Exception Error)
                    {
                        _Logger.Report(LogType.Fatal, "Error with FolderWatcher", SolsaVelLog.TagList(LogTag.DataCoordinator), Error, "system");
                    }
                }
            }
            
        }

        private void EnbableFolderWatcher()
        {
            lock(_SyncFolderWatcher)
            {
                if (_FolderWatcher == null)
                {
                    RefreshFolderWatcher();
                }
                else
                {
                    try
                    {
                        _FolderWatcher.EnableRaisingEvents = true;
                    }
                    catch (Exception Error)
                    {
                        _Logger.Report(LogType.Fatal, "Error with FolderWatcher", SolsaVelLog.TagList(LogTag.DataCoordinator), Error, "system");
                    }
                }
            }
           
        }

        private void RefreshFolderWatcher()
        {
            lock(_SyncFolderWatcher)
            {
                try
                {
                    string pqzipDirectory = this.FullPQZIPDirectory;

                    // Validate that the directory exists before trying to perform anything
                    if (!Directory.Exists(pqzipDirectory))
                    {
                        // If the incoming folder is missing, any existing watcher is turned off
                        // and no new watcher is created. The next refresh creates one once the
                        // folder exists.
                        if (_FolderWatcher != null)
                        {
                            _FolderWatcher.EnableRaisingEvents = false;
                        }
    
                        return;
                    }

                    if (_FolderWatcher == null)
                    {
                        _FolderWatcher = new FileSystemWatcher();
                        _FolderWatcher.Path = pqzipDirectory;

                        _FolderWatcher.IncludeSubdirectories = false;
                        // Only file-name changes at the top level of the incoming folder raise
                        // events, so files created in subfolders do not trigger a search.
                        _FolderWatcher.NotifyFilter = NotifyFilters.FileName;

                        _FolderWatcher.Changed += new FileSystemEventHandler(this.FolderWatcher_FolderChanged);
                        _FolderWatcher.Created += new FileSystemEventHandler(this.FolderWatcher_FolderChanged);
                        _FolderWatcher.Renamed += new RenamedEventHandler(this.FolderWatcher_FolderChanged);
                    }
                    else
                    {
                        // Events are disabled before the path changes and enabled again at the
                        // end.
                        _FolderWatcher.EnableRaisingEvents = false;
                        _FolderWatcher.Path = pqzipDirectory;
                    }

                    _FolderWatcher.EnableRaisingEvents = true;
                }
                catch (Exception Error)
                {
                    _Logger.Report(LogType.Fatal, "Error with FolderWatcher", SolsaVelLog.TagList(LogTag.DataCoordinator), Error, "system");
                }
            }
        }  


        /// <summary>
        /// Called when a new file was stored in the incoming folder
        /// </summary>
        private void FolderWatcher_FolderChanged(object source, FileSystemEventArgs e)
        {
            // The short wait gives the writer time to finish the file before the search runs. It
            // also blocks the watcher's event thread for that long.
            Thread.Sleep(MAX_TICKS_DIFFRENT_FO_FOLLOW_PQBINARIES);

            // New file has been detected in the incoming folder
            Run(DataCoordinatorOperation.ProcessFile);
        }

        #endregion

		
        /// <summary>
        /// Disposes this object, stopping background threads and releasing resources
        /// </summary>
        protected override void OnDisposing()
        {
            base.OnDisposing();

            if (_FolderWatcher != null)
            {
                _FolderWatcher.Dispose();
            }
        }

        private void Run(DataCoordinatorOperation Op)
        {
            // Values outside the defined operations are rejected before they reach the base
            // scheduler.
            if (!Enum.IsDefined(Op.GetType(), Op))
            {
                throw new ArgumentException("Op is not defined");
            }

            base.Run((int)Op);
        }

        #region BackgroundServiceHandler Overrides

        protected override HandlersCollection GetHandlers()
        {
            return this.AutoGenerateHandlers(typeof(DataCoordinatorOperation));
        }

        protected override void OnIdle()
        {
            //Null the Supported Events in case we got a new Event upadte.
            _SupportedEventsToExport = null;

            // The last recorded error is turned into the status that is shown while the service is
            // idle.
            switch(_LastError)
            {
                case LastError.NoError:
                        _DataCoordinatorCurrentStatus = DataCoordinatorStatus.Idle;
                   break;
                case LastError.BadFilesFolderIsFull:
                        _DataCoordinatorCurrentStatus = DataCoordinatorStatus.Idle_BadFilesFolderIsFull;
                    break;
                case LastError.DatabaseError:
                        _DataCoordinatorCurrentStatus = DataCoordinatorStatus.Idle_DatabaseError;
                    break;
                case LastError.Databasefull:
                        _DataCoordinatorCurrentStatus = DataCoordinatorStatus.Idle_Databasefull;
                    break;
                case LastError.NotEnoughDatabseFreeDiskSpace:
                        _DataCoordinatorCurrentStatus = DataCoordinatorStatus.Idle_NotEnoughDatabseFreeDiskSpace;
                    break;
                default:
                    _Logger.Report(LogType.Warning, "Enumerator unknown: " + _LastError.ToString(), SolsaVelLog.TagList(LogTag.DataCoordinator), "system");
                    _DataCoordinatorCurrentStatus = DataCoordinatorStatus.Idle;
                    break;
            }

        }

        protected override void OnThreadStarting()
        {
            // Refresh watcher of the PQZIP directory to reflect the changes in the settings
            RefreshFolderWatcher();
        }





        protected override void OnPausing()
        {
            // Disable the folder watcher until an activation
            DisableFolderWatcher();
        }

        protected override void OnResume()
        {
            //Enable the folder watcher
            EnbableFolderWatcher();

            // Reinitialize the things that are done by background tasks to make sure we have the latest data
            Run(DataCoordinatorOperation.ProcessFile);

            Run(DataCoordinatorOperation.ComputePQZipDirectoryFileSize);

            Run(DataCoordinatorOperation.ComputeBadFilesDirectoryFileSize);

            Run(DataCoordinatorOperation.ComputeBackupDirectoryFileSize);

            Run(DataCoordinatorOperation.ProcessFile);
        }

        protected override void OnStopping()
        {
            // Make sure the folder watcher is removed
            DisableFolderWatcher();

            // The math processor is dropped so that InitializeMathProcessor creates a new one on
            // the next start.
            _MPFileBinaryProcess = null;

            //Run the base 
            base.OnStopping();
        }

        protected override void OnStatusChanged(BackgroundServiceStatus NewStatus, BackgroundServiceStatus OldStatus)
        {
            //Run the base OnStaut changed function
            base.OnStatusChanged(NewStatus, OldStatus);

            //Re-identify the list of folders to parse and refresh the computed sizes
            Run(DataCoordinatorOperation.ProcessFile);

            Run(DataCoordinatorOperation.ComputePQZipDirectoryFileSize);

            Run(DataCoordinatorOperation.ComputeBadFilesDirectoryFileSize);

            Run(DataCoordinatorOperation.ComputeBackupDirectoryFileSize);

            Run(DataCoordinatorOperation.ProcessFile);

            Run(DataCoordinatorOperation.CalculateSummaries);

            Run(DataCoordinatorOperation.TruncateData);
        }

        protected override void OnException(int Op, Exception ex)
        {
            string OperationName = this.GetOpName(Op, typeof(DataCoordinatorOperation));
            _Logger.Report(LogType.Fatal, "Data Coordinator could not execute operation" + OperationName, SolsaVelLog.TagList(LogTag.DataCoordinator), "system");
        }

        #endregion

	}
}

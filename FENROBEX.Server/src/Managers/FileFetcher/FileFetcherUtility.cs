/*
 * Static helpers that convert file records to and from status items and path strings, build
 * prefix-stripped records from DirectoryInfo and FileInfo arrays, and split records into folders
 * and files. They also filter records by a time window or by a file-count and duration budget. The
 * filters read each record's creation time, and for some scan orders its duration and truncated
 * flag, through PQZipUtils or BralevexPQFileUtils as ScanOrder picks. The two name-based orders
 * skip filtering. Every method is static and keeps no state, but one of them changes the list it
 * is given.
 */
using FENROBEX.Data.File;
using FENROBEX.Data.File.Common;
using TelroLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FENROBEX.Server.Managers.FileFetcher
{
    public class FileFetcherUtility
    {
        /// <summary>
        /// Each record's FullName becomes the item name, and every item gets the same status; an
        /// empty list gives an empty result.
        /// </summary>
        public static List<StatusItem> FromFileRecordToStatusItem(List<FileRecord> fileRecordList, string status = null)
        {
            List<StatusItem> lstStatusItem = new List<StatusItem>();
            foreach (var item in fileRecordList)
                lstStatusItem.Add(new StatusItem(item.FullName, status, null));
            return lstStatusItem;
        }

        public static StatusItem FromFileRecordToStatusItem(FileRecord fileRecord, string status = null)
        {
            return new StatusItem(fileRecord.FullName, status, null);
        }

        /// <summary>
        /// Every record built here gets the same isFolder flag, so one call yields only folders or
        /// only files.
        /// </summary>
        public static List<FileRecord> FromStatusItemToFileRecord(List<StatusItem> statusItemList, bool isFolder)
        {
            List<FileRecord> fileRecord = new List<FileRecord>();
            foreach (var item in statusItemList)
                fileRecord.Add(new FileRecord(item.ItemName, isFolder));
            return fileRecord;
        }

        public static List<string> FromFileRecordToStringList(List<FileRecord> fileRecordList)
        {
            List<String> stringList = new List<string>();
            foreach (var item in fileRecordList)
                stringList.Add(item.FullName);
            return stringList;
        }

        /// <summary>
        /// The prefix is cut by length alone, so it must be the leading part of every FullName, and
        /// Substring throws when it is longer. Example: prefix C:\data with C:\data\2021\03 gives
        /// \2021\03, then /2021/03.
        /// </summary>
        public static List<FileRecord> ConvertFromDirectoryInfoToFileRecord(DirectoryInfo[] directoris, string prefix)
        {
            List<FileRecord> directoryList = new List<FileRecord>();
            foreach (var directory in directoris)
            {
                string directoryFullString = directory.FullName;
                string directoryStringWithoutPrefix = directoryFullString.Substring(prefix.Length);
                directoryStringWithoutPrefix = directoryStringWithoutPrefix.Replace("\\", "/"); // because ftp format
                directoryList.Add(new FileRecord(directoryStringWithoutPrefix, true));
            }
            return directoryList;
        }

        public static List<FileRecord> ConvertFromFileInfoToFileRecord(FileInfo[] files, string prefix)
        {
            List<FileRecord> fileRecordList = new List<FileRecord>();

            foreach (FileInfo file in files)
            {
                string filePafileFullStringrentFolder = file.FullName;
                // Unlike the folder conversion, backslashes are kept here, so file paths stay in
                // their local separator form.
                string fileFullStringWithoutPrefix = filePafileFullStringrentFolder.Substring(prefix.Length);
                fileRecordList.Add(new FileRecord(fileFullStringWithoutPrefix, false));
            }
            return fileRecordList;
        }

        public static List<FileRecord> GetAllFolderType(List<FileRecord> filesAndFolders)
        {
            List<FileRecord> folderType = new List<FileRecord>();
            foreach (var item in filesAndFolders)
            {
                if (item.IsFolder)
                    folderType.Add(item);
            }
            return folderType;
        }

        /// <summary>
        /// The margin grows with the range: up to 10 minutes gives 1 minute, up to 3 hours gives 5,
        /// up to 12 hours gives 15, and anything longer gives 30. For example, a 2-hour range
        /// returns 5 minutes.
        /// </summary>
        public static PQZTimeSpan GetFileStartSafeMargin(PQZTimeSpan timeRange)
        {
            if (timeRange <= PQZTimeSpan.FromMinutes(10))
                return PQZTimeSpan.FromMinutes(1);
            else if (timeRange > PQZTimeSpan.FromMinutes(10) && timeRange <= PQZTimeSpan.FromHours(3))
                return PQZTimeSpan.FromMinutes(5);
            else if (timeRange > PQZTimeSpan.FromHours(3) && timeRange <= PQZTimeSpan.FromHours(12))
                return PQZTimeSpan.FromMinutes(15);
            else
                return PQZTimeSpan.FromMinutes(30);

        }

        /// <summary>
        /// Both flags start true and are only ever cleared. Removal goes through FileRecord's
        /// Equals and changes the caller's list, which comes back holding the folders that have no
        /// status item.
        /// </summary>
        public static List<FileRecord> GetFoldersNotInDBAndGetIfAllFoldersWasScanned
            (List<StatusItem> statusItemsList, List<FileRecord> fileRecordList, out bool isAllFolderScanned,out bool isAllFolderInDB)
        {
            isAllFolderScanned = true;
            isAllFolderInDB = true;
            foreach (var item in statusItemsList)
            {
                FolderItemStatus status;
                // A status that fails to parse, null included, leaves the enum's zero value, which
                // is then compared to ScanCompleted like any other value.
                Enum.TryParse<FolderItemStatus>(item.Status, out status);
                if (status != FolderItemStatus.ScanCompleted)
                    isAllFolderScanned = false;

                FileRecord fileRecord = new FileRecord(item.ItemName, true);
                fileRecordList.Remove(fileRecord);
            }
            // A leftover folder has no status item, so it can't count as scanned either.
            if (fileRecordList.Count > 0) // if db does not have all folders
            {
                isAllFolderInDB = false;
                isAllFolderScanned = false;
            }
            return fileRecordList;
        }
        
        public static List<FileRecord> GetAllFileType(List<FileRecord> filesAndFolders)
        {
            List<FileRecord> lstCurrentFiles = new List<FileRecord>();
            foreach (var item in filesAndFolders)
            {
                if (!item.IsFolder)
                    lstCurrentFiles.Add(item);
            }
            return lstCurrentFiles;
        }

        public static List<FileRecord> GetAllFilesInTimeRange(List<FileRecord> files, PQZDateTime StartTime, PQZDateTime EndTime, ScanOrder order)
        {
            if (StartTime == PQZDateTime.MinValue && EndTime == PQZDateTime.MaxValue)
                return files;

            List<FileRecord> fileInsideTimeRange = new List<FileRecord>();
            PQZDateTime creationTime = PQZDateTime.MinValue;
            PQZTimeSpan duration = PQZTimeSpan.MinValue;
            bool isTruncated = false;

            foreach (FileRecord fr in files)
            {
                // The switch runs inside the loop, so for the two name-based orders or an unknown
                // order the whole input is returned at the first record; an empty input returns a
                // new empty list.
                switch (order)
                {
                    case ScanOrder.AscendingFromStartTime:
                    case ScanOrder.DescendingFromEndTime:
                        return files;
                    case ScanOrder.AscendingFromStartTimeByCreationTime:
                    case ScanOrder.DescendingFromEndTimeByCreationTime:
                    case ScanOrder.PeriodNAmount: //always pqzip                        
                        PQZipUtils.GetCreationDate(fr, out creationTime, out duration, out isTruncated);
                        break;
                    case ScanOrder.BralevexPQ:
                        // Only creationTime is set here; with this order, duration stays at
                        // MinValue and isTruncated stays false for the whole call.
                        BralevexPQFileUtils.GetCreationDate(fr, out creationTime);
                        break;
                    default: return files;

                }
                // A record with a real creation time at or before EndTime is kept if it starts at
                // StartTime or later, or still runs at StartTime. Example: with a window of 10:00
                // to 12:00, a file from 09:50 lasting 15 minutes ends at 10:05 and is kept, while
                // one from 09:30 ends at 09:45 and is dropped.
                if (creationTime <= EndTime && creationTime > PQZDateTime.MinValue)
                {
                    if (creationTime >= StartTime)
                        fileInsideTimeRange.Add(fr);
                    else if ((creationTime + duration) >= StartTime)
                        fileInsideTimeRange.Add(fr);
                }
                else if(isTruncated)
                {
                    // Truncated records that fail the window test are kept anyway, including ones
                    // that start after EndTime.
                    fileInsideTimeRange.Add(fr);
                }
            }
            return fileInsideTimeRange;
        }

        /// <summary>
        /// Records are taken in list order while the count stays under maxNumberOfFiles and the
        /// running duration stays strictly under maxDuration. Example: with limits of 3 files and
        /// 60 minutes, durations of 20, 20 and 30 take two files, since 40 plus 30 is not under 60.
        /// </summary>
        public static List<FileRecord> GetFilesAccordingToNumberOrDuration(List<FileRecord> files, int maxNumberOfFiles, PQZTimeSpan maxDuration, ScanOrder order, out List<FileRecord> badFilesList)
        {
            List<FileRecord> fileNotExceedingMax = new List<FileRecord>();
            badFilesList = new List<FileRecord>();
            PQZDateTime creationTime = PQZDateTime.MinValue;
            // For the name-based orders and the BralevexPQ order, duration stays zero, so only the
            // file count limits them.
            PQZTimeSpan duration = PQZTimeSpan.Zero;
            PQZTimeSpan totalDuration = PQZTimeSpan.Zero;
            bool isTruncated = false;
            foreach (FileRecord fr in files)
            {
                switch (order)
                {
                    case ScanOrder.AscendingFromStartTime:
                    case ScanOrder.DescendingFromEndTime:
                        duration = PQZTimeSpan.Zero;
                        break;

                    case ScanOrder.AscendingFromStartTimeByCreationTime:
                    case ScanOrder.DescendingFromEndTimeByCreationTime:
                    case ScanOrder.PeriodNAmount:
                        PQZipUtils.GetCreationDate(fr, out creationTime, out duration, out isTruncated);
                        break;
                    case ScanOrder.BralevexPQ:
                        BralevexPQFileUtils.GetCreationDate(fr, out creationTime);
                        break;
                    default:
                        duration = PQZTimeSpan.Zero;
                        break;
                }


                if (fileNotExceedingMax.Count < maxNumberOfFiles && totalDuration+duration < maxDuration)
                {
                    fileNotExceedingMax.Add(fr);
                    totalDuration += duration;
                }
                else
                {
                    // A record too long on its own goes to badFilesList and scanning continues,
                    // even once the count limit is full; any other overflow ends the scan. With a
                    // zero maxDuration and zero-length records, every record lands here.
                    if (duration >= maxDuration)
                    {
                        badFilesList.Add(fr);
                        continue;
                    }
                    break;
                }
            }
            return fileNotExceedingMax;
        }

        /// <summary>
        /// Returns the records outside the window; the full range returns an empty list.
        /// </summary>
        public static List<FileRecord> GetAllFilesNotInTimeRange(List<FileRecord> files, PQZDateTime start, PQZDateTime end, ScanOrder order)
        {
            List<FileRecord> filesNotInTimeRange = new List<FileRecord>();

            if (start == PQZDateTime.MinValue && end == PQZDateTime.MaxValue)
                return filesNotInTimeRange;

            PQZDateTime creationTime = PQZDateTime.MinValue;
            PQZTimeSpan duration = default(PQZTimeSpan);
            bool isTruncated = false;

            foreach (FileRecord fr in files)
            {
                // As in GetAllFilesInTimeRange, the name-based orders return at the first record,
                // while an unknown order leaves creationTime at MinValue.
                switch (order)
                {
                    case ScanOrder.AscendingFromStartTime:
                    case ScanOrder.DescendingFromEndTime:
                        return filesNotInTimeRange;
                    case ScanOrder.AscendingFromStartTimeByCreationTime:
                    case ScanOrder.DescendingFromEndTimeByCreationTime:
                    case ScanOrder.PeriodNAmount:
                        PQZipUtils.GetCreationDate(fr, out creationTime, out duration, out isTruncated);
                        break;
                    case ScanOrder.BralevexPQ:
                        BralevexPQFileUtils.GetCreationDate(fr, out creationTime);
                        break;
                }
                // Records whose name has F as its second character take the folder path: they
                // count as out of range only when created past end or before start, the Min and
                // Max sentinels never count, and they skip the overlap test. An empty FullName
                // makes Substring(1) throw.
                if (fr.FullName.Substring(1).StartsWith(@"F"))//it is a folder
                {
                    if (creationTime > end && creationTime < PQZDateTime.MaxValue)
                        filesNotInTimeRange.Add(fr);
                    if (creationTime < start && creationTime > PQZDateTime.MinValue)
                        filesNotInTimeRange.Add(fr);
                    continue;
                }
                // A file is out of range when its span from creation to GetEndDate has zero
                // overlap with the window, or when its creation time was not read; truncated files
                // are never reported here.
                PQZTimeSpan span = PQZipUtils.GetIntersection(creationTime, fr.GetEndDate(), start, end);
                if (!isTruncated)
                {
                    if (span == PQZTimeSpan.Zero || creationTime == PQZDateTime.MinValue)
                        filesNotInTimeRange.Add(fr);
                }
            }
            return filesNotInTimeRange;
        }
    }
}

/*
 * Converts file and folder records between FileRecord, StatusItem, path strings and
 * DirectoryInfo/FileInfo arrays, splits them into folders and files, and picks the files a scan
 * should take. The time filters read each file's start and, where available, its duration through
 * PQZipUtils or BralevexPQFileUtils, chosen by ScanOrder; Alphabetic and Index orders skip any
 * time check. The folder check matches stored status items to folder records by full name. The
 * methods share no state and need no call order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.Data.File.Common;
using TelroLor;


namespace FENROBEX.Data.File
{
    public class FileFetcherUtility
    {

        public static List<StatusItem> FromFileRecordToStatusItem(List<FileRecord> fileRecordList, string status = null)
        {
            List<StatusItem> statusItemList = new List<StatusItem>();
            foreach (FileRecord fileRecord in fileRecordList)
            {
                statusItemList.Add(new StatusItem(fileRecord.FullName, status, null));
            }
            return statusItemList;
        }

        public static StatusItem FromFileRecordToStatusItem(FileRecord fileRecord, string status = null)
        {
            return new StatusItem(fileRecord.FullName, status, null);

        }

        /// <summary>
        /// Every produced record gets the same isFolder flag, so the input should hold only folders
        /// or only files.
        /// </summary>
        public static List<FileRecord> FromStatusItemToFileRecord(List<StatusItem> statusItemList, bool isFolder)
        {
            List<FileRecord> fileRecordList = new List<FileRecord>();

            foreach (StatusItem statusItem in statusItemList)
            {
                fileRecordList.Add(new FileRecord(statusItem.ItemName, isFolder));
            }
            return fileRecordList;
        }

        public static List<string> FromFileRecordToStringList(List<FileRecord> fileRecordList)
        {
            List<string> folderPath = new List<string>();
            foreach (FileRecord fileRecord in fileRecordList)
            {
                folderPath.Add(fileRecord.FullName);
            }
            return folderPath;
        }

        /// <summary>
        /// The prefix is cut by length only, without checking that the path starts with it, and
        /// backslashes become '/'. For example, prefix C:\data\ and directory C:\data\a\b give
        /// folder a/b. A FullName shorter than the prefix makes Substring throw.
        /// </summary>
        public static List<FileRecord> ConvertFromDirectoryInfoToFileRecord(DirectoryInfo[] directoris, string prefix)
        {
            List<FileRecord> returnList = new List<FileRecord>();
            foreach (DirectoryInfo file in directoris)
            {
                string trimDir = file.FullName.Substring(prefix.Length);
                trimDir = trimDir.Replace("\\", "/");
                returnList.Add(new FileRecord(trimDir, true));
            }
            return returnList;
        }

        /// <summary>
        /// Cuts the prefix the same way as the directory version but keeps backslashes, so only
        /// folder paths get '/'.
        /// </summary>
        public static List<FileRecord> ConvertFromFileInfoToFileRecord(FileInfo[] files, string prefix)
        {
            List<FileRecord> returnList = new List<FileRecord>();
            foreach (FileInfo file in files)
            {
                string trimDir = file.FullName.Substring(prefix.Length);
                returnList.Add(new FileRecord(trimDir, false));
            }
            return returnList;
        }


        public static List<FileRecord> GetAllFolderType(List<FileRecord> files)
        {
            List<FileRecord> returnList = new List<FileRecord>();
            foreach (FileRecord folder in files)
            {
                if (folder.IsFolder)
                {
                    returnList.Add(folder);
                }
            }
            return returnList;
        }

        /// <summary>
        /// get the margin that should calculate when arriving next
        /// start date and can be avoid.
        /// 1. if timerange <= 10min return 1 min
        /// 2. if timerange > 10min <= 3 hours return 5 min
        /// 3. if timerage > 3hour <= 12 return 15
        /// 4. return 30
        /// </summary>
        /// <param name="timeRange"></param>
        /// <returns></returns>
        public static PQZTimeSpan GetFileStartSafeMargin(PQZTimeSpan timeRange)
        {
            // Each boundary belongs to the lower band: exactly 10 minutes gives 1 minute, exactly
            // 3 hours gives 5, exactly 12 hours gives 15, and 13 hours gives 30; zero or negative
            // ranges give 1.
            if (timeRange <= PQZTimeSpan.FromMinutes(10))
            {
                return PQZTimeSpan.FromMinutes(1);
            }

            else if (timeRange > PQZTimeSpan.FromMinutes(10) && timeRange <= PQZTimeSpan.FromHours(3))
            {
                return PQZTimeSpan.FromMinutes(5);
            }
            else if (timeRange > PQZTimeSpan.FromHours(3) && timeRange <= PQZTimeSpan.FromHours(12))
            {
                return PQZTimeSpan.FromMinutes(15);
            }
            return PQZTimeSpan.FromMinutes(30);
        }

        /// <summary>
        /// extract the folders from fileRecordList that are not in the statusItemsList and set the
        /// out argument when all folder is scanned as true on the StatusItem that match the file list
        /// </summary>
        /// <param name="statusItemsList">statusItemList</param>
        /// <param name="fileRecordList">all folders to match</param>
        /// <param name="isAllFolderScanned">out all the scanned as true</param>
        /// <param name="isAllFolderInDB">all folder are save on db</param>
        /// <returns></returns>
        public static List<FileRecord> GetFoldersNotInDBAndGetIfAllFoldersWasScanned(List<StatusItem> statusItemsList, List<FileRecord> fileRecordList, out bool isAllFolderScanned, out bool isAllFolderInDB)
        {
            //initaliaze the out arguments
            isAllFolderScanned = true;
            isAllFolderInDB = true;

            // fileRecordList is changed in place and returned. Each status item removes the first
            // record whose FullName equals its ItemName, since FileRecord equality compares
            // FullName only and ignores the folder flag.
            foreach (StatusItem statusItem in statusItemsList)
            {
                FolderItemStatus folderStatus;
                // When Status does not parse, TryParse leaves folderStatus at the enum's default
                // value, and that value decides the scanned check.
                Enum.TryParse(statusItem.Status, out folderStatus);
                if (folderStatus != FolderItemStatus.Scanned)
                {
                    isAllFolderScanned = false;
                }

                FileRecord fileRecord = new FileRecord(statusItem.ItemName, true);
                fileRecordList.Remove(fileRecord);
            }
            //if we have elements in the list of fileRecord its means that not all folders are in db
            if (fileRecordList.Count > 0)
            {
                // A leftover folder has no status item, so it cannot count as scanned either.
                // Example: items A and B, both Scanned, with folders A, B and C return [C] with
                // both flags false. Folders A and B alone return an empty list with both flags
                // true.
                isAllFolderInDB = false;
                isAllFolderScanned = false;
            }
            return fileRecordList;
        }


        public static List<FileRecord> GetAllFileType(List<FileRecord> files)
        {
            List<FileRecord> returnList = new List<FileRecord>();
            foreach (FileRecord item in files)
            {
                if (!item.IsFolder)
                {
                    returnList.Add(item);
                }
            }
            return returnList;
        }



        public static List<FileRecord> GetAllFilesInTimeRange(List<FileRecord> files, PQZDateTime StartTime, PQZDateTime EndTime, ScanOrder order)
        {

            // The full range means no filtering, so the input list object itself is returned.
            if (StartTime == PQZDateTime.MinValue && EndTime == PQZDateTime.MaxValue)
                return files;

            List<FileRecord> returnList = new List<FileRecord>();

            PQZDateTime startTimeFromFile = PQZDateTime.MinValue;
            PQZTimeSpan durationFromFile = PQZTimeSpan.MinValue;
            foreach (FileRecord file in files)
            {
                bool isMoreThenOneDay = false;
                switch (order)
                {
                    case ScanOrder.Alphabetic:
                    case ScanOrder.Index:
                        // The whole input is returned at the first record, so these orders are
                        // never filtered; an empty input gives the new empty list.
                        return files;
                    case ScanOrder.Time:
                    case ScanOrder.PQZip:
                    case ScanOrder.PQZ:

                        PQZipUtils.GetCreationDate(file, out startTimeFromFile, out durationFromFile, out isMoreThenOneDay);
                        break;
                    case ScanOrder.BralevexPQ:
                        BralevexPQFileUtils.GetCreationDate(file, out startTimeFromFile);
                        break;


                }

                // A file is kept when it has a start above MinValue that is no later than EndTime,
                // and it either starts at or after StartTime or still runs at StartTime. Example:
                // for 10:00–12:00, a file starting 09:30 and lasting 45 minutes ends at 10:15 and
                // is kept; one starting at 12:30 is dropped.
                if (startTimeFromFile <= EndTime && startTimeFromFile > PQZDateTime.MinValue)
                {
                    if (startTimeFromFile >= StartTime)
                    {
                        returnList.Add(file);
                    }
                    else if ((startTimeFromFile + durationFromFile) >= StartTime)
                    {
                        returnList.Add(file);
                    }
                }
            }
            return returnList;

        }

        public static List<FileRecord> GetFilesAccordingToNumberOrDuration(List<FileRecord> files, int maxNumberOfFiles, PQZTimeSpan maxDuration, ScanOrder order, out List<FileRecord> badFilesList)
        {
            List<FileRecord> returnList = new List<FileRecord>();
            badFilesList = new List<FileRecord>();
            PQZDateTime startTimeFromFile = PQZDateTime.MinValue;
            // BralevexPQ never sets the duration, so for that order, as for Alphabetic and Index,
            // only the count limits the result when maxDuration is positive.
            PQZTimeSpan durationFromFile = PQZTimeSpan.Zero;
            PQZTimeSpan calcDuration = PQZTimeSpan.Zero;
            foreach (FileRecord file in files)
            {
                switch (order)
                {
                    case ScanOrder.Alphabetic:
                    case ScanOrder.Index:
                        durationFromFile = PQZTimeSpan.Zero;//in the alphabetic and index order the record are load sorted
                        break;
                    case ScanOrder.Time:
                    case ScanOrder.PQZip:
                    case ScanOrder.PQZ:
                        bool isMoreThenOneDay;
                        PQZipUtils.GetCreationDate(file, out startTimeFromFile, out durationFromFile, out isMoreThenOneDay);
                        break;
                    case ScanOrder.BralevexPQ:
                        BralevexPQFileUtils.GetCreationDate(file, out startTimeFromFile);
                        break;
                }
                // Files are taken in order while the count is below maxNumberOfFiles and the
                // running total stays strictly below maxDuration. A file that alone reaches
                // maxDuration goes to badFilesList; any other misfit ends the scan. Example:
                // limits of 3 files and 60 minutes with durations 20, 30, 90 and 15 return the
                // first two and flag the 90-minute file. The scan stops at 15, since 50 + 15 is
                // not below 60.
                if (returnList.Count < maxNumberOfFiles && calcDuration + durationFromFile < maxDuration)
                {
                    returnList.Add(file);
                    calcDuration += durationFromFile;
                    continue;
                }
                // With maxDuration zero, every zero-duration file lands here, so Alphabetic and
                // Index orders return nothing and list all files as bad.
                if (durationFromFile >= maxDuration)
                {
                    badFilesList.Add(file);
                    continue;
                }
                break;

            }
            return returnList;
        }

        public static List<FileRecord> GetAllFilesNotInTimeRange(List<FileRecord> files, PQZDateTime start, PQZDateTime end, ScanOrder order)
        {
            List<FileRecord> returnList = new List<FileRecord>();

            // With the full range nothing lies outside it, and the Alphabetic and Index orders
            // below also give an empty list.
            if (start == PQZDateTime.MinValue && end == PQZDateTime.MaxValue)
            {
                return returnList;
            }
            PQZDateTime startTimeFromFile = PQZDateTime.MinValue;
            PQZTimeSpan durationFromFile;
            foreach (FileRecord file in files)
            {
                switch (order)
                {
                    case ScanOrder.Alphabetic:
                    case ScanOrder.Index:
                        return returnList;
                    case ScanOrder.Time:
                    case ScanOrder.PQZip:
                    case ScanOrder.PQZ:
                        bool isMoreThenOneDay;
                        PQZipUtils.GetCreationDate(file, out startTimeFromFile, out durationFromFile, out isMoreThenOneDay);
                        break;
                    case ScanOrder.BralevexPQ:
                        BralevexPQFileUtils.GetCreationDate(file, out startTimeFromFile);
                        break;
                }

                // Records whose second character is 'F' are judged by start alone, outside the
                // MinValue and MaxValue sentinels. An empty FullName makes Substring(1) throw.
                if (file.FullName.Substring(1).StartsWith("F"))
                {
                    if (startTimeFromFile > end && startTimeFromFile < PQZDateTime.MaxValue)
                    {
                        returnList.Add(file);
                    }
                    if (startTimeFromFile < start && startTimeFromFile > PQZDateTime.MinValue)
                    {
                        returnList.Add(file);
                    }
                }
                else if (PQZipUtils.GetIntersection(startTimeFromFile, file.GetEndDate(), start, end) == PQZTimeSpan.Zero)
                {
                    // Other records span from their start to GetEndDate, which is the stored
                    // CreationTime if set, the PQZipUtils directory end for folders, or MaxValue;
                    // they are kept when the intersection is zero.
                    returnList.Add(file);
                }
            }
            return returnList;
        }
    }
}

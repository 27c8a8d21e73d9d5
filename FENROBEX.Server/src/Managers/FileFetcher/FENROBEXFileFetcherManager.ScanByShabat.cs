/*
 * Scans one device component for folders and files, and records in the component's item store
 * which files still need fetching and which folders are Scanned or Pending. Connection, filter and
 * path settings come first from the component's last configuration, and the extension filter is
 * normalised. For NewestFist scans of four unit types, the /PQZ tree is listed to build several
 * starting directories; otherwise the single configured path is used. For each starting directory,
 * the current folder is listed, its unrecorded files are inserted, its status is written, and the
 * next oldest folder is taken from a FileRecordCollection until all folders are done or the
 * service stops. _FolderToFetch, col and the SFTP session are shared by all passes, and the
 * finally block closes the session and stamps the scanning time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.File;
using FENROBEX.Data.File.Common;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.FTP;
using FENROBEX.FTP.Common;
using FENROBEX.Server.Components;
using FENROBEX.Server.Components.Enums;
using FENROBEX.Server.Managers.DataFetcher;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using TelroLor;

namespace FENROBEX.Server.Managers.FileFetcher
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;

    #region Public Classes
    public sealed partial class FENROBEXFileFetcherManager : FENROBEXService
    {
        #region MainMethod
        /// <summary>
        /// localComponent supplies every setting and holds the item store that results are written
        /// into. type selects the listing transport used inside the loop, and scanOrder is handed
        /// to each listing and to each FileRecordCollection. Failures do not reach the caller,
        /// because the outer catch logs them and the scan then ends.
        /// </summary>
        public async Task ScanByShabat(FENROBEXPhysicalComponent localComponent, FetchTypeEnum type, ScanOrder scanOrder)
        {
            // Ends the inner while loop for the current starting directory. It is reset to false
            // each time the next starting directory is taken up.
            bool foldersAreAllScanned = false;
            // Holds the folders found at the current level, sorted for picking the next one. It is
            // replaced whenever a listing returns subfolders, and it is created fresh when files
            // are handled at a starting directory itself.
            FileRecordCollection col = null;
            // The folder being scanned, relative to the starting directory. Null means the
            // starting directory itself, which changes how the next listing is built and how the
            // scan ends.
            FileRecord _FolderToFetch = null;
            List<FileRecord> folders = null;
            List<FileRecord> filesToFetch = null;
            string directory = null;
            string ipAddress = String.Empty;
            string configIPAddress = String.Empty;
            string port = null;
            string communicationFtpUser = null;
            string communicationFtpPass = null;
            bool isSupportPQZStructure = false;
            bool isDisplayFilesLog = false;
            List<string> extensionsFilter = new List<string>();
            // Remembers the name of each invalid index folder already reported. Each such folder
            // then raises at most one InvalidIndexFileDir event per call, even across passes and
            // starting directories.
            HashSet<string> InvalidIndexFilerecords = new HashSet<string>();

            // The address is trimmed so that stray spaces in configuration do not end up in the
            // host part of the FTP path built later.
            localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.DeviceIPAddress, out ipAddress);
            if (!string.IsNullOrEmpty(ipAddress))
            {
                ipAddress = ipAddress.Trim();
            }

            // Keeps the host without a port. The SFTP listing takes the host and the port
            // separately, while the FTP path uses the joined form built below.
            configIPAddress = ipAddress;

            localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.DeviceServicePort, out port);

            // Appends the port when one is configured. For example, host "devhost" with port
            // "2121" becomes "devhost:2121".
            if (!string.IsNullOrEmpty(port))
            {
                ipAddress += ":" + port;
            }

            localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.CommunicationFtpUser, out communicationFtpUser); // Get user from configuration
            localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.CommunicationFtpPass, out communicationFtpPass); // Get pass from configuration

            ListValuesContainer<string> compatibleExtensionsList;
            if (localComponent.TryGetLastConfiguration<ListValuesContainer<string>>(StandardConfigurationEnum.LisDeviceCompatibleExtensions, out compatibleExtensionsList)) // Get compatible extension from configuration
            {
                extensionsFilter.AddRange(compatibleExtensionsList);
            }

            // get enable pqz structure
            if (!localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.EnablePQZStructure, out isSupportPQZStructure))
            {
                isSupportPQZStructure = false;
            }

            // Defaults to true when the setting is absent, so file listings are logged unless they
            // are switched off. The flag is passed to every listing call.
            if (!localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.NotificationFileFetching, out isDisplayFilesLog))
            {
                isDisplayFilesLog = true;
            }

            // Rewrites each configured extension into dotted upper case and appends a companion
            // extension where one is known. The loop runs backwards, so entries appended at the
            // end are never visited again. Trace for ["pcd","mdr"]: "mdr" becomes ".MDR" plus
            // ".REC", then "pcd" becomes ".PCD" plus ".PCDB", giving
            // [".MDR",".REC",".PCD",".PCDB"].
            for (int extensionIndex = extensionsFilter.Count - 1; 0 <= extensionIndex; extensionIndex--)
            {
                string extensionFiliter = "." + extensionsFilter[extensionIndex].ToUpperInvariant();
                extensionsFilter.Remove(extensionsFilter[extensionIndex]);
                extensionsFilter.Add(extensionFiliter);

                string companionExtension = null;
                // The match uses the enum member names, so it only works because the filter was
                // upper-cased on the line above.
                if (extensionFiliter == "." + KnownFilesExtensionsEnum.PQZDAEV.ToString())
                {
                    companionExtension = "." + KnownFilesExtensionsEnum.CEEI.ToString();
                }
                if (extensionFiliter == "." + KnownFilesExtensionsEnum.PCD.ToString())
                {
                    companionExtension = "." + KnownFilesExtensionsEnum.PCDB.ToString();
                }
                if (extensionFiliter == "." + KnownFilesExtensionsEnum.MDR.ToString())
                {
                    companionExtension = "." + KnownFilesExtensionsEnum.REC.ToString();
                    byte recordFileFormat;
                    // When RecordFileFormat is 1, the ".MDR" entry just added is swapped for
                    // ".REC" with no companion. ["mdr"] therefore ends as [".REC"] alone.
                    if (localComponent.TryGetLastConfiguration<byte>(StandardConfigurationEnum.RecordFileFormat, out recordFileFormat) && recordFileFormat == 1)
                    {
                        extensionsFilter.Remove(extensionFiliter);
                        extensionFiliter = "." + KnownFilesExtensionsEnum.REC.ToString();
                        extensionsFilter.Add(extensionFiliter);
                        companionExtension = null;
                    }
                }
                if (companionExtension != null)
                {
                    extensionsFilter.Add(companionExtension);
                }
            }

            bool useGateway = false;
            if (!localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.UseGatewayFileFetching, out useGateway))
            {
                useGateway = false;
            }

            localComponent.GetLastConfiguration<bool>(StandardConfigurationEnum.IsFolderScanned);
            // The root path of the scan. It is reassigned per starting directory inside the loop
            // and is used to build every folder path.
            string deviceDirectoryPath = localComponent.GetLastConfiguration<string>(StandardConfigurationEnum.DeviceDirectoryPath);

            bool ScanFilesOnly = false;
            if (!localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.ScanFilesOnly, out ScanFilesOnly))
            {
                ScanFilesOnly = false;
            }

            // One SFTP session object is threaded by ref through every listing call in this
            // method. The finally block disposes whatever session is left when the scan ends.
            WinSCP.Session sessionSFTP = null;
            try
            {
                // By default the only starting directory is the configured path.
                // customPathDirectories stays empty in that case, so customDirectory stays null
                // and the device key stays "index".
                List<string> deviceDirectoryPathList = new List<string>() { deviceDirectoryPath };
                List<string> customPathDirectories = new List<string>();
                string customDirectory = null;

                // For NewestFist order on these four unit types, the single path is replaced by a
                // list of PQZ source folders and their non-timestamp subfolders. Each of them
                // becomes its own starting directory.
                if (scanOrder == ScanOrder.NewestFist && (localComponent.UnitType == ComponentUnitTypeEnum.Cisco_SMU_CRG_.ToString() || localComponent.UnitType == ComponentUnitTypeEnum.Comtrade_DAC_.ToString() || localComponent.UnitType == ComponentUnitTypeEnum.FIRGraf8_DAC_.ToString() || localComponent.UnitType == ComponentUnitTypeEnum.Microsoft_SCADA_.ToString()))
                {
                    // PQZIP transports address the tree without the "/mnt" prefix, so the prefix
                    // is also stripped from the configured path. For example, "/mnt/PQZ/PQZDA_"
                    // becomes "/PQZ/PQZDA_".
                    string directoryPrefix = "/mnt";
                    if (type == FetchTypeEnum.PQZIP || type == FetchTypeEnum.PQZIP_DIRECTORY)
                    {
                        directoryPrefix = "";
                        deviceDirectoryPath = deviceDirectoryPath.Replace("/mnt", "");
                    }
                    HashSet<string> sourceToFetch = new HashSet<string>();
                    deviceDirectoryPathList.Clear();
                    // This first listing of the /PQZ folder only reveals whether the PQZDAEV_ and
                    // PQZDASUM_ folders exist. A null folder list ends the scan before any
                    // starting directory is tried.
                    var files = GetFilesAndFolders(localComponent, type, null, extensionsFilter, ipAddress, directoryPrefix + "/PQZ", useGateway, communicationFtpUser, communicationFtpPass, isDisplayFilesLog, ScanFilesOnly, port, configIPAddress, scanOrder, ref sessionSFTP);
                    List<FileRecord> filesList = files.Item3;
                    if (filesList == null) return;

                    // Chooses the sources to scan. A configured PQZDASUM_ path is kept alone when
                    // that folder exists. A configured /PQZ or PQZDAEV_ path expands to PQZDA_
                    // plus whichever of PQZDAEV_ and PQZDASUM_ exist. Any other path is kept and
                    // gains those two when present. The HashSet drops repeats.
                    if (filesList.FirstOrDefault(x => x.FullName.Contains("PQZDASUM_")) != null && deviceDirectoryPath.Contains(directoryPrefix + "/PQZ/PQZDASUM_"))
                    {
                        sourceToFetch.Add(deviceDirectoryPath);
                    }
                    else if (deviceDirectoryPath.Equals(directoryPrefix + "/PQZ") || deviceDirectoryPath.Equals(directoryPrefix + "/PQZ/PQZDAEV_"))
                    {
                        sourceToFetch.Add(directoryPrefix + "/PQZ/PQZDA_");
                        if (filesList.FirstOrDefault(x => x.FullName.Contains("PQZDAEV_")) != null)
                        {
                            sourceToFetch.Add(directoryPrefix + "/PQZ/PQZDAEV_");
                        }
                        if (filesList.FirstOrDefault(x => x.FullName.Contains("PQZDASUM_")) != null)
                        {
                            sourceToFetch.Add(directoryPrefix + "/PQZ/PQZDASUM_");
                        }
                    }
                    else
                    {
                        sourceToFetch.Add(deviceDirectoryPath);
                        if (filesList.FirstOrDefault(x => x.FullName.Contains("PQZDAEV_")) != null)
                        {
                            sourceToFetch.Add(directoryPrefix + "/PQZ/PQZDAEV_");
                        }

                        if (filesList.FirstOrDefault(x => x.FullName.Contains("PQZDASUM_")) != null)
                        {
                            sourceToFetch.Add(directoryPrefix + "/PQZ/PQZDASUM_");
                        }
                    }

                    // Each source is added to both lists together, and every later removal also
                    // hits both lists. The lists therefore stay index-aligned, which the lookup by
                    // deviceDirectoryNum relies on.
                    foreach (string th in sourceToFetch)
                    {
                        deviceDirectoryPathList.Add(th);
                        customPathDirectories.Add(th);
                        try
                        {
                            // A source whose listing throws is skipped with continue. It still
                            // stays in both lists, so the main loop will try it again as a
                            // starting directory.
                            files = GetFilesAndFolders(localComponent, type, null, extensionsFilter, ipAddress, th, useGateway, communicationFtpUser, communicationFtpPass, isDisplayFilesLog, ScanFilesOnly, port, configIPAddress, scanOrder, ref sessionSFTP);
                        }
                        catch (Exception)
                        { continue; }

                        // A true first item ends the whole scan at once. The finally block still
                        // runs.
                        if (files.Item1) return;
                        filesList = files.Item3;

                        if (filesList == null) continue;
                        // PQZDASUM_ itself is taken off both lists, so only its subfolders, added
                        // below, are scanned as starting directories.
                        if (th.Equals(directoryPrefix + "/PQZ/PQZDASUM_"))
                        {
                            deviceDirectoryPathList.Remove(th);
                            customPathDirectories.Remove(th);
                        }
                        foreach (var item in filesList)
                        {
                            bool isTimeStampDirectory;
                            // Timestamp folders stay under their parent and are scanned there. Any
                            // other subfolder becomes a starting directory of its own.
                            PQZipUtils.GetTSFromDirectory(item.FullName, out isTimeStampDirectory);
                            if (!isTimeStampDirectory)
                            {
                                // The leading slash is trimmed because Path.Combine returns the
                                // second part alone when that part is rooted. The backslash
                                // replace keeps the result in forward-slash form on every
                                // platform. For example, "/mnt/PQZ/PQZDASUM_" with "/X" gives
                                // "/mnt/PQZ/PQZDASUM_/X".
                                string mod = item.FullName.TrimStart(new[] { '/' });
                                string th1 = Path.Combine(th, mod).Replace('\\', '/');
                                deviceDirectoryPathList.Add(th1);
                                customPathDirectories.Add(th1);
                            }
                        }
                    }
                }

                int deviceDirectoryNum = 0;
                // Walks the starting directories by index. Inside the loop, the index also picks
                // the matching custom path.
                while (deviceDirectoryNum < deviceDirectoryPathList.Count)
                {
                    deviceDirectoryPath = deviceDirectoryPathList[deviceDirectoryNum];
                    foldersAreAllScanned = false;
                    // The key for the component's HighestIndexFile maps. It is "index" for the
                    // plain configured path, and the custom path when the PQZ list is in use.
                    string theDevice = "index";
                    if (customPathDirectories.Count > 0)
                    {
                        customDirectory = customPathDirectories[deviceDirectoryNum];
                        theDevice = customDirectory;
                    }
                    // Each pass lists the starting directory, or _FolderToFetch under it, and then
                    // processes the result. The loop also stops once the service reports Stopped.
                    while (!foldersAreAllScanned && _serviceStatus != FENROBEXServiceStatusEnum.Stopped)
                    {
                        // Stamps this component's last fetching time on every pass, before the
                        // listing is made.
                        FENROBEXDataFetcherManager.Instance.ComponentsToLastFetchingTime[localComponent.CompGuid] = PQZDateTime.UtcNowTelroLor;
                        // The tuple's second item is the listed directory, the third holds the
                        // subfolders, and the fourth holds the files.
                        var files = GetFilesAndFolders(localComponent, type, _FolderToFetch, extensionsFilter, ipAddress, deviceDirectoryPathList[deviceDirectoryNum], useGateway, communicationFtpUser, communicationFtpPass, isDisplayFilesLog, ScanFilesOnly, port, configIPAddress, scanOrder, ref sessionSFTP);
                        if (files.Item1) return;
                        directory = files.Item2;
                        folders = files.Item3;
                        filesToFetch = files.Item4;
                        // Both start as the custom path. A slash is added only when neither the
                        // path nor the first listed name supplies one, so joining them gives a
                        // valid path. For example, "/mnt/PQZ/PQZDA_" with folder "A" gives
                        // "/mnt/PQZ/PQZDA_/A". groupDevice serves file names, and
                        // devicePathWithForwardSlack serves folder names.
                        string groupDevice = customDirectory;
                        string devicePathWithForwardSlack = customDirectory;
                        if (customDirectory != null)
                        {

                            if (folders.Count > 0)
                            {
                                if (!devicePathWithForwardSlack.EndsWith("/") && !folders.First().FullName.StartsWith("/"))
                                {
                                    devicePathWithForwardSlack = customDirectory + "/";
                                }
                            }
                            else
                            {
                                // When the listing holds no folders, the slash check uses the
                                // current folder instead, when one is set.
                                if (_FolderToFetch != null && !devicePathWithForwardSlack.EndsWith("/") && !_FolderToFetch.FullName.StartsWith("/"))
                                {
                                    devicePathWithForwardSlack = customDirectory + "/";
                                }
                            }


                            if (filesToFetch.Count > 0)
                            {
                                if (!groupDevice.EndsWith("/") && !filesToFetch.First().FullName.StartsWith("/"))
                                {
                                    groupDevice = customDirectory + "/";
                                }
                            }
                            // At the first starting directory's top level, any subfolder that is
                            // itself another starting directory is dropped. That subfolder is then
                            // scanned only once, under its own entry.
                            if (_FolderToFetch == null && folders != null && deviceDirectoryNum == 0)
                            {
                                folders.RemoveAll(folderName =>
                                {
                                    string modFolderName = folderName.FullName.TrimStart(new[] { '/' });
                                    string pathModFolder = Path.Combine(deviceDirectoryPathList[deviceDirectoryNum], modFolderName).Replace('\\', '/');
                                    return customPathDirectories.Contains(pathModFolder);
                                });
                            }

                        }
                        // fetch file
                        if (filesToFetch != null)
                        {
                            // Files are processed when the listing holds any. A listing with no
                            // subfolders is processed too, so an empty leaf folder still gets its
                            // status written and the next folder gets picked.
                            if (filesToFetch.Count > 0 || folders.Count == 0)
                            {
                                // Each round handles the current folder's files, writes that
                                // folder's status, then takes and lists the next oldest folder.
                                // The loop stops when col runs out of folders, or when the listing
                                // holds subfolders, which are handled by the folder block below.
                                do
                                {
                                    #region Custom options
                                    // Stays true unless the time filter drops files. That
                                    // difference later decides whether the folder is marked
                                    // Scanned or Pending.
                                    bool wasAllFilesScanned = true;

                                    if (filesToFetch.Count > 0)
                                    {
                                        // remove if it contain custom
                                        if (IsFilesContainCustom(filesToFetch, groupDevice) && 0 < filesToFetch.Count)
                                        {
                                            foreach (FileRecord itemToRemove in filesToFetch)
                                            {
                                                itemToRemove.FullName = itemToRemove.FullName.Replace(groupDevice, "");
                                            }
                                        }

                                        // A new collection is started only at the starting
                                        // directory itself. Inside a folder, col still holds the
                                        // parent level's folders, which pick the next folder to
                                        // scan.
                                        if (_FolderToFetch == null)
                                            col = new FileRecordCollection();

                                        col.InitializeSortedFileList(filesToFetch, scanOrder);
                                        // The prefix is added back to each name before the
                                        // database lookup, and only the files the component does
                                        // not yet hold under _FileParam come back.
                                        List<StatusItem> fetchedFilesList = FileFetcherUtility.FromFileRecordToStatusItem(AddCustomFolderPrefixIfNeeded(filesToFetch, customDirectory, groupDevice), null);
                                        List<StatusItem> fetchedFilesListItemNotInDB = localComponent.GetItemsNotInDB(fetchedFilesList, _FileParam);
                                        List<FileRecord> customFileRecordListNotInDB = FileFetcherUtility.FromStatusItemToFileRecord(fetchedFilesListItemNotInDB, false);

                                        if (customDirectory != null)
                                        {
                                            if (0 < customFileRecordListNotInDB.Count)
                                            {
                                                foreach (FileRecord itemToRemove in customFileRecordListNotInDB)
                                                {
                                                    // The returned records get the prefix stripped
                                                    // again, so they match the listed names.
                                                    itemToRemove.FullName = itemToRemove.FullName.Replace(groupDevice, "");
                                                }
                                            }
                                        }

                                        foreach (var item in customFileRecordListNotInDB)
                                        {
                                            // Copies each file's listed CreationTime onto its
                                            // record, ready for the time filter. Each returned
                                            // record must match a listed file by name, because
                                            // First has no fallback.
                                            item.CreationTime = filesToFetch.Where(f => f.FullName == item.FullName).First().CreationTime;
                                        }
                                        //find all the file that are not in DB and are after the latest in the DB

                                        var allValidFilesForSelectedTimeLine = customFileRecordListNotInDB;
                                        bool useFilter;
                                        // When the time filter is off or not configured, every new
                                        // file is kept. When any file falls outside the range, the
                                        // folder is marked Pending instead of Scanned.
                                        localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.EnableTimeFilter, out useFilter);
                                        if (useFilter)
                                        {
                                            PQZDateTime earliestTimeStamp;
                                            PQZDateTime latestTimeStamp;
                                            FindStartAndEndTimeLimit(localComponent, out latestTimeStamp, out earliestTimeStamp);
                                            allValidFilesForSelectedTimeLine = FileFetcherUtility.GetAllFilesInTimeRange(customFileRecordListNotInDB, latestTimeStamp, earliestTimeStamp, scanOrder);
                                            if (allValidFilesForSelectedTimeLine.Count != customFileRecordListNotInDB.Count)
                                            {
                                                wasAllFilesScanned = false;
                                            }
                                        }

                                        // col keeps only the files that will be recorded.
                                        col.RemoveAllFilesExcept(allValidFilesForSelectedTimeLine);

                                        if (allValidFilesForSelectedTimeLine.Count > 0)
                                        {
                                            fetchedFilesList = FileFetcherUtility.FromFileRecordToStatusItem(AddCustomFolderPrefixIfNeeded(allValidFilesForSelectedTimeLine, customDirectory, groupDevice), FileItemStatus.NotScanned.ToString());
                                            //remove temp file name
                                            fetchedFilesList.RemoveAll(f => f.ItemName.EndsWith("temp.pqz"));
                                            // New files are stored with the NotScanned status,
                                            // under their full custom-prefixed names.
                                            localComponent.InsertItems(fetchedFilesList, _FileParam);
                                        }
                                    }
                                    #endregion
                                    // Subfolders at this level end the round straight away. They
                                    // are then handled by the folder block below. If the current
                                    // folder was col's highest-index file, that mark is cleared
                                    // first.
                                    if (folders.Count > 0)
                                    {
                                        if (col.HighestIndexFile != null && col.HighestIndexFile.Equals(_FolderToFetch))
                                        {
                                            col.ResetHighestIndexFile();
                                            break;
                                        }
                                        else { break; }
                                    }

                                    // At the starting directory with no subfolders, nothing is
                                    // left to walk, so this starting directory is finished.
                                    if (_FolderToFetch == null)
                                    {
                                        foldersAreAllScanned = true;

                                        break;
                                    }

                                    List<StatusItem> currentDirectoryStatusItemList = new List<StatusItem>();
                                    StatusItem currentDirectoryStatusItem = null;
                                    string previousStatus = String.Empty;
                                    if (wasAllFilesScanned)
                                    {
                                        previousStatus = FolderItemStatus.Scanned.ToString();
                                    }
                                    else
                                    {
                                        previousStatus = FolderItemStatus.Pending.ToString();
                                    }

                                    // The current folder's status item is built as Scanned or
                                    // Pending, according to the file filtering above.
                                    currentDirectoryStatusItem = FileFetcherUtility.FromFileRecordToStatusItem(_FolderToFetch, previousStatus);


                                    // When the current folder is col's newest one, the work
                                    // depends on col's highest-index file. If that file is set and
                                    // is a different entry, only the folder status is written.
                                    // Otherwise the per-device highest index record is updated,
                                    // and this starting directory is finished.
                                    if (col.NewestDirectory.Equals(_FolderToFetch))
                                    {
                                        if (col.HighestIndexFile != null && !col.HighestIndexFile.Equals(_FolderToFetch))
                                        {
                                            if (customDirectory != null)
                                            {
                                                // In custom mode, the stored folder name carries the
                                                // custom path prefix.
                                                currentDirectoryStatusItemList.Add(new StatusItem(devicePathWithForwardSlack + currentDirectoryStatusItem.ItemName, currentDirectoryStatusItem.Status, currentDirectoryStatusItem.FieldString));
                                            }

                                            else
                                            {
                                                currentDirectoryStatusItemList.Add(currentDirectoryStatusItem);
                                            }
                                            localComponent.InsertItems(currentDirectoryStatusItemList, _DirectoryParam);

                                        }
                                        else
                                        {
                                            string devicePathText;
                                            bool containsValue = localComponent.HighestIndexFile.TryGetValue(theDevice, out devicePathText);

                                            // The stored name exists and differs from col's
                                            // highest-index file, so it is replaced, and BadFile
                                            // items are removed against the new name.
                                            if (containsValue && col.HighestIndexFile != null && devicePathText != col.HighestIndexFile.FullName)
                                            {
                                                localComponent.HighestIndexFile[theDevice] = col.HighestIndexFile.FullName;
                                                localComponent.RemoveFileItemByStatusAndExtension(localComponent.HighestIndexFile[theDevice], customDirectory, true, new string[] { FileItemStatus.BadFile.ToString() });
                                            }
                                            else if (!containsValue)
                                            {
                                                // When no name is stored yet, col's highest-index
                                                // file is recorded without any removal. When col has
                                                // none, the newest folder is recorded instead, and
                                                // BadFile items are removed against it.
                                                if (col.HighestIndexFile != null)
                                                {
                                                    localComponent.HighestIndexFile[theDevice] = col.HighestIndexFile.FullName;
                                                }
                                                else
                                                {
                                                    localComponent.HighestIndexFile[theDevice] = col.NewestDirectory.FullName;
                                                    localComponent.RemoveFileItemByStatusAndExtension(localComponent.HighestIndexFile[theDevice], customDirectory, true, new string[] { FileItemStatus.BadFile.ToString() });
                                                }
                                            }

                                            foldersAreAllScanned = true;
                                        }

                                        // Leaving the newest folder clears _FolderToFetch, so the
                                        // next listing targets the starting directory again.
                                        col.RemoveDirectory(_FolderToFetch);
                                        _FolderToFetch = null;

                                    }
                                    else
                                    {
                                        // A folder that is not the newest is dropped from col and
                                        // its status is written. The round then goes on to the
                                        // next oldest folder.
                                        col.RemoveDirectory(_FolderToFetch);
                                        if (customDirectory != null)
                                        {
                                            currentDirectoryStatusItemList.Add(new StatusItem(devicePathWithForwardSlack + currentDirectoryStatusItem.ItemName, currentDirectoryStatusItem.Status, currentDirectoryStatusItem.FieldString));
                                        }

                                        else
                                        {
                                            currentDirectoryStatusItemList.Add(currentDirectoryStatusItem);
                                        }
                                        localComponent.InsertItems(currentDirectoryStatusItemList, _DirectoryParam);
                                    }

                                    // When folders remain, the oldest becomes current and is
                                    // listed right here by the chosen transport. The do-while then
                                    // processes that listing.
                                    if (col.DirectoryCount > 0)
                                    {
                                        //take next oldest directory
                                        _FolderToFetch = col.OldestDirectory;

                                        switch (type)
                                        {
                                            case FetchTypeEnum.PQZIP:
                                            case FetchTypeEnum.PQZIP_DIRECTORY:
                                                {
                                                    // FTP_PREFIX, the host with its port, the base path
                                                    // and the folder name are joined. For example, base
                                                    // "/PQZ/PQZDA_" with folder "/A" gives FTP_PREFIX +
                                                    // "devhost:2121/PQZ/PQZDA_/A".
                                                    directory = FTP_PREFIX + ipAddress + deviceDirectoryPath + _FolderToFetch.FullName;

                                                    if (useGateway)
                                                    {
                                                        // A dedicated file fetch gateway is preferred, and
                                                        // the device gateway is used when none is set.
                                                        FENROBEXDeviceGateway fetchGateway = localComponent.FileFetchGateway;
                                                        if (fetchGateway == null)
                                                        {
                                                            fetchGateway = localComponent.DeviceGateway;
                                                        }
                                                        if (fetchGateway != null)
                                                        {
                                                            bool enableTimeFilter;
                                                            localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.EnableTimeFilter, out enableTimeFilter);
                                                            PQZDateTime timeFilterStart;
                                                            localComponent.TryGetLastConfiguration<PQZDateTime>(StandardConfigurationEnum.TimeFilterStartTime, out timeFilterStart);
                                                            PQZDateTime timeFilterEnd;
                                                            localComponent.TryGetLastConfiguration<PQZDateTime>(StandardConfigurationEnum.TimeFilterEndTime, out timeFilterEnd);
                                                            string timeZoneId;
                                                            localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.TimeZoneId, out timeZoneId);

                                                            // The gateway request carries the credentials, the
                                                            // full folder path, the time filter settings, the
                                                            // time zone, the normalised extension list and the
                                                            // folder name.
                                                            ConfigurationParameterAndValueContainer operationRequestContainer = new ConfigurationParameterAndValueContainer();
                                                            operationRequestContainer.AddParamWithValue<string>(StandardConfigurationEnum.DeviceIPAddress, ipAddress);
                                                            operationRequestContainer.AddParamWithValue<string>(StandardConfigurationEnum.CommunicationFtpUser, communicationFtpUser);
                                                            operationRequestContainer.AddParamWithValue<string>(StandardConfigurationEnum.CommunicationFtpPass, communicationFtpPass);
                                                            operationRequestContainer.AddParamWithValue<string>(StandardConfigurationEnum.DeviceDirectoryPath, directory);
                                                            operationRequestContainer.AddParamWithValue<bool>(StandardConfigurationEnum.EnableTimeFilter, enableTimeFilter);
                                                            operationRequestContainer.AddParamWithValue<PQZDateTime>(StandardConfigurationEnum.TimeFilterStartTime, timeFilterStart);
                                                            operationRequestContainer.AddParamWithValue<PQZDateTime>(StandardConfigurationEnum.TimeFilterEndTime, timeFilterEnd);
                                                            operationRequestContainer.AddParamWithValue<string>(StandardConfigurationEnum.TimeZoneId, timeZoneId);
                                                            operationRequestContainer.AddParamWithValue<ListValuesContainer<string>>(StandardConfigurationEnum.LisDeviceCompatibleExtensions, new ListValuesContainer<string>(extensionsFilter));
                                                            if (_FolderToFetch != null)
                                                            {
                                                                operationRequestContainer.AddParamWithValue<string>(new StandardConfiguration(StandardConfigurationEnum.STD_FILE_NAME, FENROBEXType.STRING), _FolderToFetch.FullName);
                                                            }

                                                            try
                                                            {
                                                                operationRequestContainer = fetchGateway.OperationRequest(OperationType.Operation255, operationRequestContainer, true, false);
                                                                // Status becomes Running after a successful listing,
                                                                // but Disabled and Offline are never overwritten.
                                                                // The same rule repeats after each transport below.
                                                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.Disabled && localComponent.FileFetcherStatus != FileFetcherStatusEnum.Offline)
                                                                {
                                                                    localComponent.FileFetcherStatus = FileFetcherStatusEnum.Running;
                                                                }
                                                            }
                                                            catch (Exception ce)
                                                            {
                                                                // A gateway failure propagates to the outer catch,
                                                                // which logs it and ends the scan.
                                                                throw ce;
                                                            }

                                                            // The gateway answers with one FilesCollection
                                                            // string. It is parsed into records and then split
                                                            // into folders and files.
                                                            List<FileRecord> filesList = FileRecordUtility.ParseFilesRecordsString(operationRequestContainer.GetConfigurationValue<string>(StandardConfigurationEnum.FilesCollection));
                                                            folders = FileFetcherUtility.GetAllFolderType(filesList);
                                                            filesToFetch = FileFetcherUtility.GetAllFileType(filesList);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            List<string> errorList = null;
                                                            // The last path argument is the base path. The
                                                            // directory flag is set only for PQZIP_DIRECTORY.
                                                            // The filter is the normalised extension list.
                                                            List<FileRecord> fetchedFileList = FTPClient.List(communicationFtpUser,
                                                                communicationFtpPass, directory, deviceDirectoryPath, _FTPKeepAlive, isDisplayFilesLog, extensionsFilter, type == FetchTypeEnum.PQZIP_DIRECTORY, out errorList, ScanFilesOnly, 30, false);

                                                            if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.Disabled && localComponent.FileFetcherStatus != FileFetcherStatusEnum.Offline)
                                                            {
                                                                localComponent.FileFetcherStatus = FileFetcherStatusEnum.Running;
                                                            }

                                                            folders = FileFetcherUtility.GetAllFolderType(fetchedFileList);
                                                            filesToFetch = FileFetcherUtility.GetAllFileType(fetchedFileList);

                                                            // Errors the FTP client collected without throwing
                                                            // are passed to PrintErrors, and the scan continues.
                                                            PrintErrors(localComponent, errorList);
                                                        }
                                                        catch (FTPClientException fe)
                                                        {
                                                            // The FTP error status is stored on the component
                                                            // before deciding whether the scan ends.
                                                            localComponent.FTPError = fe.ErrorStatus;

                                                            switch (fe.ErrorStatus)
                                                            {
                                                                // Connection failures and invalid paths end the
                                                                // scan, and the FTP error is still recorded on the
                                                                // component.
                                                                case FTPErrorEnum.E_CONNECTION_FAILED:
                                                                case FTPErrorEnum.INVALID_PATH:
                                                                    throw fe;
                                                                // These statuses also end the scan through the outer
                                                                // catch.
                                                                case FTPErrorEnum.E_UNKNOWN:
                                                                case FTPErrorEnum.E_LOGIN_FAILED:
                                                                case FTPErrorEnum.DOWNLOAD_FAILED:
                                                                case FTPErrorEnum.FOLDER_DOWNLOAD_FAILED:
                                                                case FTPErrorEnum.E_ACCESS_DENIED:
                                                                case FTPErrorEnum.E_CERTIFICATE_REJECTED:
                                                                    throw fe;
                                                                // Any other status is swallowed, and the do-while
                                                                // goes on.
                                                                default:
                                                                    break;
                                                            }
                                                        }
                                                    }
                                                }

                                                break;
                                            case FetchTypeEnum.SFTP_IMPLICIT_FOLDER_FILE:
                                                {
                                                    int portNumber = 0;
                                                    // A missing or non-numeric port leaves portNumber at
                                                    // 0.
                                                    int.TryParse(port, out portNumber);

                                                    List<FileRecord> fetchedFileList = null;
                                                    List<string> errorList = null;
                                                    try
                                                    {
                                                        // SFTP lists the current folder by its own full
                                                        // name. The base path is used only when no folder is
                                                        // set.
                                                        if (_FolderToFetch != null)
                                                        {
                                                            directory = _FolderToFetch.FullName;
                                                        }
                                                        else
                                                        {
                                                            directory = deviceDirectoryPath;
                                                        }

                                                        // The known SSH fingerprints from the security
                                                        // manager are passed along with the listing request.
                                                        string clientAuthenticationPublicCert = FENROBEXSecurityManager.Instance.GetListOfSHHFingerPrints();
                                                        fetchedFileList = SFTPClient.List(
                                                                    communicationFtpUser,
                                                                    communicationFtpPass,
                                                                    configIPAddress,
                                                                    portNumber,
                                                                    directory,
                                                                    deviceDirectoryPath,
                                                                    extensionsFilter,
                                                                    clientAuthenticationPublicCert,
                                                                    scanOrder,
                                                                    ref sessionSFTP,
                                                                    out errorList,
                                                                    true,
                                                                    600);

                                                        if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.Disabled && localComponent.FileFetcherStatus != FileFetcherStatusEnum.Offline)
                                                        {
                                                            localComponent.FileFetcherStatus = FileFetcherStatusEnum.Running;
                                                        }
                                                    }
                                                    catch (Exception se)
                                                    {
                                                        // The SftpClientError event is raised only when the
                                                        // status is not already FileTransferError. Repeated
                                                        // failures therefore do not raise repeated events.
                                                        if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.FileTransferError)
                                                        {
                                                            SystemEvent sev = new SystemEvent(localComponent.CompGuid, EventClass.SftpClientError, PQZDateTime.UtcNowTelroLor, new List<string>() { se.Message }, 120, string.Empty, "", "", "", EventStatusEnum.Unread);
                                                            FENROBEXEventManager.Instance.RaiseAndStoreEvent(sev);
                                                        }

                                                        // A Disabled status is kept. Otherwise the status
                                                        // becomes FileTransferError before the error is
                                                        // rethrown.
                                                        if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.Disabled)
                                                        {
                                                            localComponent.FileFetcherStatus = FileFetcherStatusEnum.FileTransferError;
                                                        }

                                                        throw se;
                                                    }

                                                    folders = FileFetcherUtility.GetAllFolderType(fetchedFileList);
                                                    filesToFetch = FileFetcherUtility.GetAllFileType(fetchedFileList);
                                                    PrintErrors(localComponent, errorList);
                                                }
                                                break;
                                            case FetchTypeEnum.GATEWAY_DIRECTORY:
                                                {
                                                    // Only the joined path and the extension list are
                                                    // sent, always through the device gateway.
                                                    directory = deviceDirectoryPath + _FolderToFetch.FullName;
                                                    ConfigurationParameterAndValueContainer operationRequestContainer = new ConfigurationParameterAndValueContainer();
                                                    operationRequestContainer.AddParamWithValue<string>(StandardConfigurationEnum.DeviceDirectoryPath, directory);
                                                    operationRequestContainer.AddParamWithValue<ListValuesContainer<string>>(StandardConfigurationEnum.LisDeviceCompatibleExtensions, new ListValuesContainer<string>(extensionsFilter));

                                                    try
                                                    {
                                                        // Both progress messages are written with the Error
                                                        // entry type.
                                                        WriteMessageLog("Before gateway scan files request - File Fetcher", EventLogEntryType.Error);
                                                        operationRequestContainer = localComponent.DeviceGateway.OperationRequest(OperationType.Operation255, operationRequestContainer, true, false);
                                                        WriteMessageLog("After gateway scan files request - File Fetcher", EventLogEntryType.Error);
                                                        if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.Disabled && localComponent.FileFetcherStatus != FileFetcherStatusEnum.Offline)
                                                        {
                                                            localComponent.FileFetcherStatus = FileFetcherStatusEnum.Running;
                                                        }
                                                    }
                                                    catch (Exception ce)
                                                    {
                                                        WriteMessageLog(String.Format("File Fetcher - error scan request from gateway GUID: {0}, IP: {1} {2}", localComponent.CompGuid, ipAddress, ce), EventLogEntryType.Error);
                                                        throw ce;
                                                    }

                                                    List<FileRecord> filesList = FileRecordUtility.ParseFilesRecordsString(operationRequestContainer.GetConfigurationValue<string>(StandardConfigurationEnum.FilesCollection));
                                                    folders = FileFetcherUtility.GetAllFolderType(filesList);
                                                    filesToFetch = FileFetcherUtility.GetAllFileType(filesList);
                                                }
                                                break;
                                            case FetchTypeEnum.LOCAL_DIRECTORY:
                                                {
                                                    // The local file system is read with DirectoryInfo,
                                                    // which returns only the folder's direct subfolders
                                                    // and files. Names are converted relative to the
                                                    // base path.
                                                    directory = deviceDirectoryPath + _FolderToFetch.FullName;
                                                    DirectoryInfo directoryInfo = new DirectoryInfo(directory);

                                                    DirectoryInfo[] folderList = directoryInfo.GetDirectories();
                                                    FileInfo[] filesList = directoryInfo.GetFiles();
                                                    folders = FileFetcherUtility.ConvertFromDirectoryInfoToFileRecord(folderList, deviceDirectoryPath);
                                                    filesToFetch = FileFetcherUtility.ConvertFromFileInfoToFileRecord(filesList, deviceDirectoryPath);
                                                }
                                                break;
                                            case FetchTypeEnum.USB_DEVICE_DIRECTORY:// Pen Driver
                                            case FetchTypeEnum.ALIAN_DIRECTORY:
                                                {
                                                    ComponentUnitTypeEnum componentType;
                                                    // A UnitType that does not parse leaves
                                                    // componentType at the enum's default value, which
                                                    // sends the request down the gateway branch unless
                                                    // that default is an SMU type.
                                                    Enum.TryParse<ComponentUnitTypeEnum>(localComponent.UnitType, out componentType);
                                                    #region SMU Function

                                                    if (componentType == ComponentUnitTypeEnum.Cisco_SMU_ || componentType == ComponentUnitTypeEnum.Cisco_SMU_CRG_)
                                                    {
                                                        // Bare "/PQZ/PQZDA_" gets the "/mnt" prefix. This
                                                        // changes the base path for the rest of this
                                                        // starting directory.
                                                        if (deviceDirectoryPath == "/PQZ/PQZDA_")
                                                        {
                                                            deviceDirectoryPath = ("/mnt" + deviceDirectoryPath);
                                                        }
                                                        directory = deviceDirectoryPath + _FolderToFetch.FullName;

                                                        bool fetchSucceeded = false;
                                                        uint pageIndex = 1u;
                                                        // Lists the folder page by page, starting from page
                                                        // 1. ParseHTTPResponse sets fetchSucceeded and the
                                                        // next page index, and the loop repeats until it
                                                        // reports success. Afterwards, folders and
                                                        // filesToFetch hold what its last call set.
                                                        while (!fetchSucceeded)
                                                        {
                                                            ConfigurationParameterAndValueContainer requestParameters = new ConfigurationParameterAndValueContainer();
                                                            requestParameters.AddParamWithValue<string>(new StandardConfiguration(StandardConfigurationEnum.STD_FILE_NAME, FENROBEXType.STRING), directory);
                                                            requestParameters.AddParamWithValue<uint>(new StandardConfiguration(StandardConfigurationEnum.PageIndex, FENROBEXType.UINT4), pageIndex);
                                                            OperationRequestRecord listDirectoryRequest = new OperationRequestRecord(null, OperationType.HttpListDirectory, requestParameters);
                                                            FENROBEXRequest shortPullRequest = new FENROBEXRequest();
                                                            shortPullRequest.AddRecord(listDirectoryRequest);
                                                            byte gatewayConnectionType = 0;
                                                            localComponent.TryGetLastConfiguration<byte>(StandardConfigurationEnum.STD_GATEWAY_CONNECTION_TYPE, out gatewayConnectionType);

                                                            try
                                                            {
                                                                FENROBEXResponse response = localComponent.DeviceGateway.RequestDevice(shortPullRequest, true, false, (GatewayConnectionTypeEnum)gatewayConnectionType, DeviceGatewayRequestAproach.RequestDevice);
                                                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.Disabled && localComponent.FileFetcherStatus != FileFetcherStatusEnum.Offline)
                                                                {
                                                                    localComponent.FileFetcherStatus = FileFetcherStatusEnum.Running;
                                                                }
                                                                ParseHTTPResponse(response, _FolderToFetch.FullName, extensionsFilter, out folders, out filesToFetch, out fetchSucceeded, out pageIndex);
                                                            }
                                                            catch (Exception ce)
                                                            {
                                                                // A failure raises the event once, as in the SFTP
                                                                // branch, then sets FileTransferError and rethrows.
                                                                // A Disabled fetcher is the exception, where the
                                                                // scan simply returns.
                                                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.FileTransferError)
                                                                {
                                                                    SystemEvent sev = new SystemEvent(localComponent.CompGuid, EventClass.SftpClientError, PQZDateTime.UtcNowTelroLor, new List<string>() { ce.Message }, 120, string.Empty, "", "", "", EventStatusEnum.Unread);
                                                                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(sev);
                                                                }

                                                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.Disabled)
                                                                {
                                                                    localComponent.FileFetcherStatus = FileFetcherStatusEnum.FileTransferError;
                                                                    throw;
                                                                }
                                                                else
                                                                {
                                                                    // Returns when the fetcher is Disabled. Any other
                                                                    // failure is rethrown and ends the scan.
                                                                    return;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    #endregion

                                                    #region Gateway Function
                                                    else
                                                    {
                                                        // For other unit types, the gateway is asked by
                                                        // serial number and MAC address, each added only
                                                        // when it is non-empty. The request also carries the
                                                        // time filter, the extension list and the folder
                                                        // name, but no directory path.
                                                        FENROBEXDeviceGateway fetchGateway = localComponent.FileFetchGateway;
                                                        if (fetchGateway == null)
                                                        {
                                                            fetchGateway = localComponent.DeviceGateway;
                                                        }
                                                        if (fetchGateway != null)
                                                        {
                                                            bool enableTimeFilter;
                                                            PQZDateTime timeFilterStart;
                                                            PQZDateTime timeFilterEnd;
                                                            string timeZoneId;
                                                            string deviceSerialNumber = string.Empty;
                                                            string deviceMacAddress = string.Empty;
                                                            localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.DeviceSerialNumber, out deviceSerialNumber);
                                                            localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.DeviceMacAddress, out deviceMacAddress);
                                                            localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.EnableTimeFilter, out enableTimeFilter);
                                                            localComponent.TryGetLastConfiguration<PQZDateTime>(StandardConfigurationEnum.TimeFilterStartTime, out timeFilterStart);
                                                            localComponent.TryGetLastConfiguration<PQZDateTime>(StandardConfigurationEnum.TimeFilterEndTime, out timeFilterEnd);
                                                            localComponent.TryGetLastConfiguration<string>(StandardConfigurationEnum.TimeZoneId, out timeZoneId);

                                                            ConfigurationParameterAndValueContainer operationRequestContainer = new ConfigurationParameterAndValueContainer();
                                                            if (!string.IsNullOrEmpty(deviceSerialNumber))
                                                            {
                                                                operationRequestContainer.AddParamWithValue<string>(StandardConfigurationEnum.DeviceSerialNumber, deviceSerialNumber);
                                                            }
                                                            if (!string.IsNullOrEmpty(deviceMacAddress))
                                                            {
                                                                operationRequestContainer.AddParamWithValue<string>(StandardConfigurationEnum.DeviceMacAddress, deviceMacAddress);
                                                            }
                                                            operationRequestContainer.AddParamWithValue<bool>(StandardConfigurationEnum.EnableTimeFilter, enableTimeFilter);
                                                            operationRequestContainer.AddParamWithValue<PQZDateTime>(StandardConfigurationEnum.TimeFilterStartTime, timeFilterStart);
                                                            operationRequestContainer.AddParamWithValue<PQZDateTime>(StandardConfigurationEnum.TimeFilterEndTime, timeFilterEnd);
                                                            operationRequestContainer.AddParamWithValue<string>(StandardConfigurationEnum.TimeZoneId, timeZoneId);
                                                            operationRequestContainer.AddParamWithValue<ListValuesContainer<string>>(StandardConfigurationEnum.LisDeviceCompatibleExtensions, new ListValuesContainer<string>(extensionsFilter));
                                                            if (_FolderToFetch != null)
                                                            {
                                                                operationRequestContainer.AddParamWithValue<string>(new StandardConfiguration(StandardConfigurationEnum.STD_FILE_NAME, FENROBEXType.STRING), _FolderToFetch.FullName);
                                                            }

                                                            try
                                                            {
                                                                operationRequestContainer = fetchGateway.OperationRequest(OperationType.Operation255, operationRequestContainer, true, false);
                                                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.Disabled && localComponent.FileFetcherStatus != FileFetcherStatusEnum.Offline)
                                                                {
                                                                    localComponent.FileFetcherStatus = FileFetcherStatusEnum.Running;
                                                                }
                                                            }
                                                            catch (Exception ce)
                                                            {
                                                                throw ce;
                                                            }

                                                            List<FileRecord> filesList = FileRecordUtility.ParseFilesRecordsString(operationRequestContainer.GetConfigurationValue<string>(StandardConfigurationEnum.FilesCollection));
                                                            folders = FileFetcherUtility.GetAllFolderType(filesList);
                                                            filesToFetch = FileFetcherUtility.GetAllFileType(filesList);
                                                        }
                                                    }
                                                    #endregion
                                                }
                                                break;
                                            default:
                                                // An unknown fetch type ends the scan through the
                                                // outer catch.
                                                throw new Exception("Not valid scaning type");
                                        }
                                    }

                                    // After every round, the whole scan stops when the fetcher is
                                    // Disabled or fetching is switched off.
                                    if (localComponent.FileFetcherStatus == FileFetcherStatusEnum.Disabled || !localComponent.GetLastConfiguration<bool>(StandardConfigurationEnum.EnableFetching))
                                    {
                                        return;
                                    }
                                    bool useKeepAliveWithServer;
                                    // Also stops when UseKeepAliveWithServer is configured and
                                    // false. An absent setting lets the scan continue.
                                    if (localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.UseKeepAliveWithServer, out useKeepAliveWithServer) && !useKeepAliveWithServer)
                                    {
                                        return;
                                    }
                                } while (col.DirectoryCount > 0);
                            }
                        }

                        // Subfolders found at this level replace col, and the oldest folder not
                        // yet recorded becomes the next one to list.
                        if (folders != null && folders.Count > 0)
                        {
                            if (!localComponent.GetLastConfiguration<bool>(StandardConfigurationEnum.EnableFetching))
                            {
                                return;
                            }

                            bool wasHighestIndex = false;
                            FileRecord highestFile = null;
                            // The highest-index state is carried over from the old col only when
                            // inside a folder. At a starting directory, the new collection starts
                            // without it.
                            if (_FolderToFetch != null)
                            {
                                highestFile = col.HighestIndexFile;
                                wasHighestIndex = col.IsHigherIndexExist;
                            }

                            col = new FileRecordCollection(folders, scanOrder, wasHighestIndex, highestFile);

                            if (col.HasInvalidIndexFiles)
                            {
                                // Each invalid index folder is reported once per call. The HashSet
                                // filters out names already reported.
                                foreach (var ifile in col.InvalidIndexFileRecords)
                                {
                                    if (!InvalidIndexFilerecords.Contains(ifile.FullName))
                                    {
                                        SystemEvent sev = new SystemEvent(localComponent.CompGuid, EventClass.InvalidIndexFileDir, PQZDateTime.UtcNowTelroLor, new List<string>() { ifile.FullName }, 120, string.Empty, "", "", "", EventStatusEnum.Unread);
                                        FENROBEXEventManager.Instance.RaiseAndStoreEvent(sev);
                                        InvalidIndexFilerecords.Add(ifile.FullName);
                                    }
                                }
                            }

                            List<FileRecord> folderFileRecords;

                            if (customDirectory != null)
                            {
                                // In custom mode, prefixed copies are built for the database
                                // lookup, so the records in folders keep their relative names.
                                folderFileRecords = new List<FileRecord>();
                                foreach (FileRecord orginalFileRecord in folders)
                                {
                                    string customPathFullName = devicePathWithForwardSlack + orginalFileRecord.FullName;
                                    folderFileRecords.Add(new FileRecord(customPathFullName, true));
                                }
                            }
                            else
                            {
                                folderFileRecords = folders;
                            }

                            List<string> folderListString = FileFetcherUtility.FromFileRecordToStringList(folderFileRecords);
                            List<StatusItem> folderItemListInDB = localComponent.GetStatusItemsByName(folderListString, _DirectoryParam);

                            // This is the same list unless custom mode returned items. In that
                            // case it is rebuilt with the prefix removed, so the names match the
                            // relative folder names. For example, "/mnt/PQZ/PQZDA_/A" becomes "A".
                            List<StatusItem> folderItemListInDBCLoned = folderItemListInDB;
                            if (customDirectory != null)
                            {
                                if (0 < folderItemListInDB.Count)
                                {
                                    folderItemListInDBCLoned = new List<StatusItem>();
                                    foreach (StatusItem DBFolderitem in folderItemListInDB)
                                    {
                                        var processedItemname = DBFolderitem.ItemName.Replace(devicePathWithForwardSlack, "");
                                        folderItemListInDBCLoned.Add(new StatusItem(processedItemname, DBFolderitem.Status, DBFolderitem.FieldString));
                                    }
                                }

                                if (0 < folderFileRecords.Count)
                                {
                                    foreach (FileRecord itemToRemove in folderFileRecords)
                                    {
                                        // Stripping the copies back to relative form matches them
                                        // against the stripped database items. Replace removes
                                        // every occurrence of the prefix, not just the leading
                                        // one.
                                        itemToRemove.FullName = itemToRemove.FullName.Replace(devicePathWithForwardSlack, "");
                                    }
                                }

                            }

                            List<FileRecord> missingDirectories = FileFetcherUtility.GetFoldersNotInDBAndGetIfAllFoldersWasScanned(folderItemListInDBCLoned, folderFileRecords, out bool directoryAlreadyInDB, out bool isAllFoldersScanned);

                            // When every listed subfolder is already recorded as scanned, the
                            // current folder is written as Scanned if it was already in the
                            // database and as Pending otherwise. Its subfolder items are then
                            // deleted under their prefixed names, and the scan returns to the
                            // starting directory. At the starting directory itself, this means the
                            // starting directory is finished.
                            if (isAllFoldersScanned)
                            {
                                if (_FolderToFetch != null)
                                {

                                    StatusItem fulldirToFetch;
                                    if (directoryAlreadyInDB)
                                    {
                                        fulldirToFetch = FileFetcherUtility.FromFileRecordToStatusItem(_FolderToFetch, FolderItemStatus.Scanned.ToString());
                                    }
                                    else
                                    {
                                        fulldirToFetch = FileFetcherUtility.FromFileRecordToStatusItem(_FolderToFetch, FolderItemStatus.Pending.ToString());
                                    }

                                    List<StatusItem> fullDirToFetchFetch = new List<StatusItem>();
                                    if (customDirectory != null)
                                    {
                                        fullDirToFetchFetch.Add(new StatusItem(devicePathWithForwardSlack + fulldirToFetch.ItemName, fulldirToFetch.Status, fulldirToFetch.FieldString));
                                    }
                                    else
                                    {
                                        fullDirToFetchFetch.Add(fulldirToFetch);
                                    }

                                    localComponent.InsertItems(fullDirToFetchFetch, _DirectoryParam);
                                    localComponent.DeleteItemStatus(folderItemListInDB, _DirectoryParam);

                                    _FolderToFetch = null;

                                }
                                else
                                {
                                    foldersAreAllScanned = true;
                                }
                            }
                            else
                            {
                                // Otherwise col keeps only the folders the database lacks.
                                col.RemoveAllDirectoriesExcept(missingDirectories);

                                bool useFilter;
                                localComponent.TryGetLastConfiguration<bool>(StandardConfigurationEnum.EnableTimeFilter, out useFilter);
                                if (useFilter && IsCanFilterFoldersByTime(scanOrder, type))
                                {

                                    PQZDateTime earliestTimeStamp;
                                    PQZDateTime latestTimeStamp;
                                    // Folders outside the time range are collected here. Only when
                                    // IsCanFilterFoldersByTime allows it for this order and type.
                                    FindStartAndEndTimeLimit(localComponent, out earliestTimeStamp, out latestTimeStamp);

                                    var allInvalidFolders = FileFetcherUtility.GetAllFilesNotInTimeRange(missingDirectories, earliestTimeStamp, latestTimeStamp, ScanOrder.BottomtUp);

                                    if (0 < allInvalidFolders.Count)
                                    {
                                        List<StatusItem> folderStatusInvalid = new List<StatusItem>();

                                        FileRecordCollection investigateInvalidFolders = new FileRecordCollection(allInvalidFolders, scanOrder, wasHighestIndex, highestFile);

                                        if (investigateInvalidFolders.HasInvalidIndexFiles)
                                        {
                                            foreach (var ifile in investigateInvalidFolders.InvalidIndexFileRecords)
                                            {
                                                if (!InvalidIndexFilerecords.Contains(ifile.FullName))
                                                {
                                                    SystemEvent sev = new SystemEvent(localComponent.CompGuid, EventClass.InvalidIndexFileDir, PQZDateTime.UtcNowTelroLor, new List<string>() { ifile.FullName }, 120, string.Empty, "", "", "", EventStatusEnum.Unread);
                                                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(sev);
                                                    InvalidIndexFilerecords.Add(ifile.FullName);
                                                }
                                            }
                                        }

                                        // The newest out-of-range folder stays in col for scanning
                                        // only when it is also col's newest folder, and the check
                                        // set has no highest-index file or col's highest-index
                                        // file is that same folder.
                                        var folderStatus = investigateInvalidFolders.NewestDirectory;
                                        if (col.NewestDirectory.Equals(folderStatus))
                                        {
                                            if (investigateInvalidFolders.HighestIndexFile == null || col.HighestIndexFile.Equals(folderStatus))
                                            {
                                                allInvalidFolders.Remove(folderStatus);
                                            }
                                        }

                                        // The remaining out-of-range folders are stored as Pending
                                        // and taken out of col. They stay on record without being
                                        // listed.
                                        if (0 < allInvalidFolders.Count)
                                        {
                                            if (customDirectory != null)
                                            {
                                                foreach (FileRecord invalidFolder in allInvalidFolders)
                                                {
                                                    var directoryStatus = new StatusItem(devicePathWithForwardSlack + invalidFolder.FullName, FolderItemStatus.Pending.ToString(), null);
                                                    folderStatusInvalid.Add(directoryStatus);
                                                }
                                            }

                                            else
                                            {
                                                foreach (FileRecord invalidFolder in allInvalidFolders)
                                                {
                                                    var directoryStatus = new StatusItem(invalidFolder.FullName, FolderItemStatus.Pending.ToString(), null);
                                                    folderStatusInvalid.Add(directoryStatus);
                                                }
                                            }
                                            localComponent.InsertItems(folderStatusInvalid, _DirectoryParam);
                                            col.RemoveDirectories(allInvalidFolders);
                                        }

                                    }
                                }

                                // With more than one folder and no highest-index mark yet, col
                                // chooses one, and its name is stored per device key.
                                if (1 < col.DirectoryCount && !col.IsHigherIndexExist)
                                {
                                    col.SetHighestIndexFile();
                                    localComponent.CurrentHighestIndexFile[theDevice] = col.HighestIndexFile.FullName;
                                }

                                // The oldest remaining folder is listed on the next pass of the
                                // while loop.
                                _FolderToFetch = col.OldestDirectory;
                            }
                        }
                    }

                    // Moves on to the next starting directory once this one is finished or the
                    // service has stopped.
                    deviceDirectoryNum++;
                }
            }
            catch (Exception se)
            {
                // Every error that reaches here is logged with the component's GUID and then ends
                // the scan, without rethrowing.
                WriteMessageLog(String.Format("File Fetcher - {0}. Exception: {1}", localComponent.CompGuid, se), EventLogEntryType.Error);
            }
            finally
            {
                // Runs on every exit, including the early returns. It closes any SFTP session and
                // stamps the component's last scanning time.
                sessionSFTP?.Dispose();
                localComponent.LastScanningTime = PQZDateTime.UtcNowTelroLor;
            }
        }

        #endregion
    }
    #endregion
}

/*
 * Installer custom-action helpers that copy default configuration files, add-ons and settings into
 * a machine-wide ProgramData folder and into per-user roaming AppData folders during setup.
 * Several upgrade steps share one pattern: GetServerVersion reads the ServerVersion element from
 * an installed config, that value is compared with the installer's version, and files are replaced
 * when the config is missing or the installed copy is not newer. Otherwise only missing files are
 * added and files listed for removal are deleted. Copy sources come from Windows Installer session
 * properties such as APPDIR and AI_SETUPEXEPATH, while destinations come from Environment special
 * folders. GetLocalServerVersion(Session) caches the per-user version in a session property, so
 * later calls skip the file read.
 */
using CopyFilesOnStartup;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.VisualBasic.Devices;
using FENROBEX.Compression;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;

namespace CustomActionCommon
{

    /// <summary>
    /// Holds only constants besides its static methods, so the methods share state only through the
    /// file system and the installer session.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Application-edition folder under APPDIR; GetMainDirectory picks it when isService is
        /// false.
        /// </summary>
        public const string MAIN_APP_DIRECTORY = "FENROBEX Sapphire";
        /// <summary>
        /// Service-edition folder under APPDIR; GetMainDirectory picks it when isService is true.
        /// </summary>
        private const string MAIN_APP_DIRECTORY_SERVICE = "FENROBEXSapphireService";
        /// <summary>
        /// Product folder name joined to both the roaming per-user root and the ProgramData root in
        /// the paths built here.
        /// </summary>
        public const string FENROBEX_DIRECTORY_NAME = "FENROBEX";
        /// <summary>
        /// Client settings file; UpgradeConfFileLogLevel and UpgradeClientConfFileLink edit it by
        /// plain text replacement.
        /// </summary>
        private const string CLIENT_WRS_CONF_FILE_NAME = "FENROBEXClient.wrs";
        private const string ADDONS_DIRECTORY_NAME = "AddOns";
        private const string ADDONSUI_DIRECTORY_NAME = "AddOnsUI";
        /// <summary>
        /// Service config in ProgramData whose ServerVersion element decides whether service-side
        /// files are replaced.
        /// </summary>
        private const string SERVER_CONFIGURATION_FILE_NAME = "FENROBEX.config";
        /// <summary>
        /// Per-user config in roaming AppData; its ServerVersion gates per-user upgrades and tells
        /// GetUserAppData(Session) which profile matches.
        /// </summary>
        private const string LOCAL_SERVER_CONFIGURATION_FILE_NAME = "FENROBEXLocal.config";
        /// <summary>
        /// Name of the default-files folder, used both beside the setup executable and under the
        /// main install directory as a copy source.
        /// </summary>
        private const string FENROBEX_IN_PROGRAM_FILES = "FENROBEX_Default_Files";
        /// <summary>
        /// Event log source for most entries written here; a few entries use "Application" instead.
        /// </summary>
        private const string CUSTOM_ACTIONS_EVENT_LOG = "MsiInstaller";
        /// <summary>
        /// Relative path under the AddOns folder, joined to both the roaming root and the
        /// ProgramData root by CopyModbusMapping.
        /// </summary>
        private const string MODBUS_MAPPING_GATEWAY_FOLDER = "Gateway\\Modbus\\Configurations\\Mappings";
        /// <summary>
        /// Session property name that caches the per-user server version between custom-action
        /// calls.
        /// </summary>
        private const string LOCAL_SERVER_VERSION = "LOCAL_SERVER_VERSION";
        /// <summary>
        /// Its presence tells ExctractMKlFiles that the archive was already unpacked.
        /// </summary>
        private const string MKL_FILE_NAME = "mkl_custom.dll";
        /// <summary>
        /// Event ID 1024, written with every event-log entry in this class.
        /// </summary>
        public const int EVENT_VIEWER_ID = 1024;

        /// <summary>
        /// Upgrade existing Service's FENROBEX sub directory (AddOns, Logs etc)
        /// </summary>
        /// <param name="session"></param>
        /// <param name="directoryName"></param>
        /// <param name="upgradeVersion">the version we want to upgrade to - in the setup Installer</param>
        /// <param name="alweysReplaceFromProgramData"></param>
        /// <param name="versionToFileToDeleteMap"></param>
        /// <param name="serverVersion">the version we want to upgrade from - the customer's version</param>
        /// <returns>
        /// true if the directory was replaced - when FENROBEX.config does not exist,
        /// upgradeVersion is bigger or equal to serverVersion, or alweysReplaceFromProgramData is set.
        /// otherwise old files are deleted and the default files are copied into the existing directory
        /// and false is returned.
        /// </returns>
        public static bool UpgradeServiceDirectory(Session session, string directoryName, Version upgradeVersion, bool alweysReplaceFromProgramData, Dictionary<Version, List<string>> versionToFileToDeleteMap, out Version serverVersion)
        {
            // The return value; it stays false unless the full rebuild below runs.
            bool shouldReplaceDirectory = false;
            // Although it is named target, this is the copy source: the directoryName folder
            // inside the default-files folder beside the setup executable.
            string targetDirectory = Path.Combine(GetLocalDefaultConfsDirectory(session), directoryName);
            string programDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FENROBEX_DIRECTORY_NAME);
            string serviceConfigFilePath = Path.Combine(programDataPath, SERVER_CONFIGURATION_FILE_NAME);
            // Stays null when the service config is missing, so callers must accept a null out
            // value.
            serverVersion = null;
            // Set to true when the folder should be rebuilt from the defaults.
            bool isExists = false;
            if (!File.Exists(serviceConfigFilePath))
            {
                isExists = true;
            }
            else
            {
                serverVersion = GetServerVersion(serviceConfigFilePath);
                // A missing FENROBEX.config, or an installer version at least as new as the installed
                // server, means the whole folder is rebuilt from the defaults.
                if (upgradeVersion >= serverVersion)
                {
                    isExists = true;
                }
            }

            string destinationDirectory = Path.Combine(programDataPath, directoryName);
            // alweysReplaceFromProgramData forces the rebuild even when the installed service is
            // newer.
            if (isExists || alweysReplaceFromProgramData)
            {
                //  delete the directory and insert all new files into it.
                if (Directory.Exists(destinationDirectory))
                {
                    // The delete is recursive, so files a user added to this folder are not kept
                    // either.
                    Directory.Delete(destinationDirectory, true);
                }

                // Uses the private two-argument copy; the target was just removed, so no overwrite
                // is needed.
                CopyDirectory(targetDirectory, destinationDirectory);
                shouldReplaceDirectory = true;
            }

            // Reached only when the config exists, the installed version is newer and no replace
            // was forced, so serverVersion is non-null here.
            if (!shouldReplaceDirectory)
            {
                if (versionToFileToDeleteMap != null)
                {
                    // Removes files listed for versions at or after the installed version before
                    // the defaults are merged in.
                    DeleteSomeOldFiles(destinationDirectory, versionToFileToDeleteMap, serverVersion);
                }
                // The merge goes through CopyFilesUtility rather than this class's private
                // CopyDirectory, passing false as the third argument.
                CopyFilesUtility.CopyDirectory(targetDirectory, destinationDirectory, false);
            }

            return shouldReplaceDirectory;
        }

        /// <summary>
        /// Upgrade Existing Service setting File (FENROBEXClient.wrs)
        /// upgrdae according to upgradeVersion given
        /// </summary>
        /// <param name="session"></param>
        /// <param name="fileName"></param>
        /// <param name="upgradeVersion"></param>
        public static void UpgradeServiceFile(Session session, string fileName, Version upgradeVersion)
        {
            // The source is the running user's roaming folder, not the setup folder.
            string sourceClientFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME, fileName);
            // The destination root is the machine-wide ProgramData folder.
            string appdataFENROBEXPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            appdataFENROBEXPath = Path.Combine(appdataFENROBEXPath, FENROBEX_DIRECTORY_NAME);
            string serviceConfigFilePath = Path.Combine(appdataFENROBEXPath, SERVER_CONFIGURATION_FILE_NAME);
            bool isExists = false;
            // Uses the same gate as UpgradeServiceDirectory: copy when the service config is
            // missing or the installed version is not newer than upgradeVersion.
            if (!File.Exists(serviceConfigFilePath))
            {
                isExists = true;
            }
            else
            {
                Version serverVersion = GetServerVersion(serviceConfigFilePath);
                if (upgradeVersion >= serverVersion)
                {
                    isExists = true;
                }
            }

            if (isExists)
            {
                string destinationClientFilePath = Path.Combine(appdataFENROBEXPath, fileName);
                if (File.Exists(destinationClientFilePath))
                {
                    // The old copy is deleted first because File.Copy without an overwrite flag
                    // throws when the target exists.
                    File.Delete(destinationClientFilePath);
                }
                // Copies from the current user's roaming FENROBEX folder, which must already hold the
                // file, into ProgramData FENROBEX.
                File.Copy(sourceClientFilePath, destinationClientFilePath);
            }
        }


        /// <summary>
        /// Returns true unless the setup runs from a folder directly inside the current user's
        /// roaming product folder. When that roaming folder does not exist, the result is true.
        /// </summary>
        public static bool IsSetupInstalledToCustomLocation(Session session)
        {
            string appdataFENROBEXPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME);
            // This is false only when the setup executable's parent folder is exactly the current
            // user's roaming FENROBEX folder. The comparison is case-sensitive.
            if (Directory.Exists(appdataFENROBEXPath) && Directory.GetParent(GetLocalDirectoryLocation(session)).FullName.Equals(appdataFENROBEXPath))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides whether setup files live somewhere other than the roaming product folder. The
        /// location goes out in setupCustomLocation and the roaming folder that matched goes out in
        /// appdataFENROBEXPath. The service path tests the setup executable's folder and the client
        /// path tests APPDIR.
        /// </summary>
        public static bool IsClientSetupInstalledToCustomLocation(Session session, bool isClientSetup, out string setupCustomLocation,out string appdataFENROBEXPath)
        {
            setupCustomLocation = null;
            appdataFENROBEXPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME);
            if (!isClientSetup)
            {
                // Example: with the setup executable in <roaming
                // root>\FENROBEX_DIRECTORY_NAME\Setup, the parent equals appdataFENROBEXPath and
                // the method returns false.
                string localDirectory = GetLocalDirectoryLocation(session);
                setupCustomLocation = localDirectory;
                DirectoryInfo parent = Directory.GetParent(localDirectory);
                // Full paths are compared ordinally, so case matters.
                if (parent.FullName.Equals(appdataFENROBEXPath))
                {
                    return false;
                }
                // check if the user manual changed the %appdata% value..
                else if(parent.FullName.EndsWith("AppData\\Roaming\\FENROBEX"))
                {
                    // This branch covers another profile's roaming folder. The path becomes the
                    // profile whose local config matches ProductVersion, or an empty string when
                    // none matches, and the result is still false.
                    appdataFENROBEXPath = GetUserAppData(session);                    
                    return false;
                }
            }
            else
            {
                // For the client setup, APPDIR itself is compared, not its parent.
                setupCustomLocation = session["APPDIR"];
                // Trailing backslashes are removed so that an APPDIR ending in "\" still equals
                // the roaming FENROBEX path.
                if (setupCustomLocation.TrimEnd('\\').Equals(appdataFENROBEXPath))
                {
                    return false;
                }
            }

            // True means a custom location, which setupCustomLocation now holds.
            return true;
        }

        /// <summary>
        /// Default-files folder beside the setup executable; the service upgrade methods copy from
        /// it.
        /// </summary>
        public static string GetLocalDefaultConfsDirectory(Session session)
        {
            return Path.Combine(GetLocalDirectoryLocation(session), FENROBEX_IN_PROGRAM_FILES);
        }

        /// <summary>
        /// Reads the AI_SETUPEXEPATH session property and returns the folder holding that
        /// executable; an empty property makes the FileInfo constructor throw.
        /// </summary>
        public static string GetLocalDirectoryLocation(Session session)
        {
            FileInfo fileInfo = new FileInfo(session["AI_SETUPEXEPATH"]);
            return fileInfo.Directory.FullName;
        }

        /// <summary>
        /// Searches every profile folder under the users root for a per-user config whose
        /// ServerVersion text equals this installer's reordered ProductVersion. It returns that
        /// profile's roaming product folder, or an empty string.
        /// </summary>
        public static string GetUserAppData(Session session)
        {
            string ret = string.Empty;
            // Reorders the version as Major.0.Minor.Build, so ProductVersion 5.3.120 becomes
            // 5.0.3.120. ProductVersion needs at least three parts, because with two the Build is
            // -1 and the four-part constructor throws.
            string buildVersion = session["ProductVersion"];
            Version version = new Version(buildVersion);
            buildVersion = new Version(version.Major, 0, version.Minor, version.Build).ToString();
            // Splits on both separators. Example: C:\Users\<user>\AppData\Roaming gives five
            // parts, the loop keeps parts 0 and 1, and folderToSearch becomes C:\Users.
            string[] currentPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).Split(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            string folderToSearch = currentPath[0];
            // The loop drops the last three parts (user, AppData, Roaming), so the roaming folder
            // must sit exactly three levels below the profiles root.
            for (int i = 1; i < currentPath.Length - 3; i++)
            {
                folderToSearch = folderToSearch + "\\" + currentPath[i];

            }
            EventLog.WriteEntry(CUSTOM_ACTIONS_EVENT_LOG, "Directory to search " + folderToSearch, EventLogEntryType.Information, EVENT_VIEWER_ID);

            // Returns the first profile whose FENROBEXLocal.config version matches the build version.
            // An empty string means no profile matched.
            foreach (string directory in Directory.GetDirectories(folderToSearch))
            {
                // Rebuilds each profile's AppData\Roaming\FENROBEX path from the last two parts of the
                // current user's roaming path. Because the directory name is already absolute,
                // Path.Combine discards folderToSearch.
                string appdataFENROBEXPath = Path.Combine(folderToSearch, directory, currentPath[currentPath.Length - 2], currentPath[currentPath.Length - 1], FENROBEX_DIRECTORY_NAME);
                string localServerConfigFilePath = Path.Combine(appdataFENROBEXPath, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                if (File.Exists(localServerConfigFilePath))
                {
                    // The tag is found by text search rather than XML parsing. 15 is the length of
                    // "<ServerVersion>", so the substring is the text between the tags; a file
                    // lacking either tag gives a negative index and Substring throws.
                    string configString = File.ReadAllText(localServerConfigFilePath);
                    int startServerVersionIndex = configString.IndexOf("<ServerVersion>");
                    int endServerVersionIndex = configString.IndexOf("</ServerVersion>");
                    string serverVersion = configString.Substring(startServerVersionIndex + 15, endServerVersionIndex - startServerVersionIndex - 15);
                    if (buildVersion == serverVersion)
                    {
                        ret = appdataFENROBEXPath;
                        // Stops at the first match, in the order GetDirectories returns.
                        break;
                    }
                }
            }
            EventLog.WriteEntry("MsiInstaller", "Find directory : " + folderToSearch, EventLogEntryType.Information,1024);
            return ret;
        }

        /// <summary>
        /// Removes the named add-on folders from the roaming AddOns folder, found through the
        /// installer's AppDataFolder property rather than Environment.
        /// </summary>
        public static void DeleteClientDirectoryAddOns(Session session, List<string> addonsToDelete)
        {
            RemoveSeletcedAddOns(Path.Combine(session["AppDataFolder"], FENROBEX_DIRECTORY_NAME, ADDONS_DIRECTORY_NAME), addonsToDelete);
        }

        /// <summary>
        /// Merges add-ons from the given roaming product folder into a custom install location. The
        /// named add-ons are first removed from the custom AddOns folder, then AddOns and AddOnsUI
        /// are copied across through CopyFilesUtility. AddOnsUI has no removal step.
        /// </summary>
        public static void CopyToCustomDirectoryAddOns(Session session, string appDataFENROBEX,string customSetupLocation, List<string> addonsToDelete)
        {
            string appdataAddOns = Path.Combine(appDataFENROBEX, ADDONS_DIRECTORY_NAME);
            string customAddOnsDir = Path.Combine(customSetupLocation, ADDONS_DIRECTORY_NAME);
            RemoveSeletcedAddOns(customAddOnsDir, addonsToDelete);
            CopyFilesUtility.AddOnesCopyOrOverwriteExistingDirecotry(appdataAddOns, customAddOnsDir,null,null);
            string appdataAddOnsUI = Path.Combine(appDataFENROBEX, ADDONSUI_DIRECTORY_NAME);
            string customAddOnsUI = Path.Combine(customSetupLocation, ADDONSUI_DIRECTORY_NAME);
            CopyFilesUtility.AddOnesCopyOrOverwriteExistingDirecotry(appdataAddOnsUI, customAddOnsUI,null,null);
        }

        /// <summary>
        /// Brings the setup folder's AddOns and AddOnsUI into ProgramData with this class's own
        /// merge, after the named add-ons are removed.
        /// </summary>
        public static void UpgradeServiceDirectoryAddOns(Session session, List<string> addonsToDelete)
        {
            string localDirectoryLocation = GetLocalDirectoryLocation(session);
            string appdataFENROBEXPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            appdataFENROBEXPath = Path.Combine(appdataFENROBEXPath, FENROBEX_DIRECTORY_NAME);
            string source = Path.Combine(localDirectoryLocation, ADDONS_DIRECTORY_NAME);
            string destination = Path.Combine(appdataFENROBEXPath, ADDONS_DIRECTORY_NAME);
            RemoveSeletcedAddOns(destination, addonsToDelete);
            // Null version maps make every add-on folder in the source replace its counterpart
            // unconditionally.
            AddOnesCopyOrOverwriteExistingDirecotry(source, destination,null,null);

            string sourceAddOnsUI = Path.Combine(localDirectoryLocation, ADDONSUI_DIRECTORY_NAME);
            string destinationAddOnsUI = Path.Combine(appdataFENROBEXPath, ADDONSUI_DIRECTORY_NAME);
            AddOnesCopyOrOverwriteExistingDirecotry(sourceAddOnsUI, destinationAddOnsUI,null,null);
        }

        /// <summary>
        /// Copy the mapping files that exist in ProgramData (Service)
        /// but not in AppData into AppData
        /// </summary>
        public static void CopyModbusMapping()
        {
            EventLog.WriteEntry(CUSTOM_ACTIONS_EVENT_LOG, "Copy mapping maps " , EventLogEntryType.Information, EVENT_VIEWER_ID);

            string mappingFolderClient = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                FENROBEX_DIRECTORY_NAME, ADDONS_DIRECTORY_NAME, MODBUS_MAPPING_GATEWAY_FOLDER);

            string mappingFolderService = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                FENROBEX_DIRECTORY_NAME, ADDONS_DIRECTORY_NAME, MODBUS_MAPPING_GATEWAY_FOLDER);
            
            // Nothing happens when ProgramData has no mapping folder. Only its top-level files are
            // considered; subfolders are not copied.
            if (Directory.Exists(mappingFolderService))
            {
                DirectoryInfo serviceDirInfo = new DirectoryInfo(mappingFolderService);
                Directory.CreateDirectory(mappingFolderClient);
                DirectoryInfo clientDirInfo = new DirectoryInfo(mappingFolderClient);
                FileInfo[] serviceMappingFiles = serviceDirInfo.GetFiles();
                FileInfo[] clientMappingFiles = clientDirInfo.GetFiles();
                foreach (FileInfo serviceMappingFile in serviceMappingFiles)
                {
                    bool isFileExistsInClient = false;
                    // Names are compared with ordinal ==, so case matters.
                    foreach (FileInfo clientMappingFile in clientMappingFiles)
                    {
                        if (serviceMappingFile.Name == clientMappingFile.Name)
                        {
                            isFileExistsInClient = true;
                            break;
                        }
                    }
                    
                    // Only mappings missing from the client are copied, so client-edited files
                    // with the same name are kept. The client folder is created first if it
                    // does not exist.
                    if (!isFileExistsInClient)
                    {
                        string destinationFilePath = Path.Combine(mappingFolderClient, serviceMappingFile.Name);
                        File.Copy(serviceMappingFile.FullName, destinationFilePath);


                    }
                }
            }
        }

        /// <summary>
        /// Deletes the current user's roaming AddOnsUI folder and everything in it; a missing
        /// folder is ignored.
        /// </summary>
        public static void DeleteClientDirectoryAddOnsUI(Session session)
        {
            string addOnsAppdataUIPQSPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME, ADDONSUI_DIRECTORY_NAME);
            if (Directory.Exists(addOnsAppdataUIPQSPath))
            {
                Directory.Delete(addOnsAppdataUIPQSPath, true);
            }
        }

        /// <summary>
        /// Decide if we want to override fileName in AppData
        /// by the version from configurationFile in AppData (serverVersion) and upgradeVersion
        /// the version are retrived in the setup instaleer file.
        /// upgradeVersion >= serverVersion
        /// </summary>
        /// <param name="session">the installer</param>
        /// <param name="fileName">the file name</param>
        /// <param name="upgradeVersion">the version we want to upgrade to - in the setup Installer</param>
        public static void UpgradeFileInAppData(Session session, string fileName, Version upgradeVersion)
        {
            // The source default file sits under APPDIR's application folder, not beside the setup
            // executable.
            string originalFilePath = GetMainDirectory(session);
            originalFilePath = Path.Combine(originalFilePath, FENROBEX_IN_PROGRAM_FILES, fileName);
            string appdataFENROBEXPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME);
            // The whole step is skipped when the user's roaming product folder is absent, so a
            // first install gets no copy here.
            if (Directory.Exists(appdataFENROBEXPath))
            {
                string localServerConfigFilePath = Path.Combine(appdataFENROBEXPath, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                Version serverVersion = GetServerVersion(localServerConfigFilePath);
                bool isExists = false;
                // Copies when the per-user config is missing or its version is not newer than
                // upgradeVersion.
                if (File.Exists(localServerConfigFilePath))
                {
                    serverVersion = GetServerVersion(localServerConfigFilePath);
                    if (upgradeVersion >= serverVersion)
                    {
                        isExists = true;
                    }
                }
                else
                {
                    isExists = true;
                }

                if (isExists)
                {
                    string destinationFilePath = Path.Combine(appdataFENROBEXPath, fileName);
                    if (File.Exists(destinationFilePath))
                    {
                        File.Delete(destinationFilePath);
                    }
                    // File.Copy throws if the default file is missing from the install directory.
                    File.Copy(originalFilePath, destinationFilePath);
                }
            }
        }

        /// <summary>
        /// Adds default files from APPDIR's default-files folder into the user's roaming copy of
        /// directoryName, through AddFilesThatNotExistsToUserDirectory.
        /// </summary>
        public static void AddFilesThatNotExistsToAppData(Session session, string directoryName, bool isDirectoryDeleted, Dictionary<Version, List<string>> versionToFilesToDeleteMap, Version serverVersion)
        {
            string mainDirectory = GetMainDirectory(session);
            string sourceDirectory = Path.Combine(mainDirectory, FENROBEX_IN_PROGRAM_FILES, directoryName);
            AddFilesThatNotExistsToUserDirectory(sourceDirectory, directoryName, isDirectoryDeleted, versionToFilesToDeleteMap , serverVersion);
        }

        /// <summary>
        /// Returns the per-user server version. The local config is read once and its text is
        /// stored in the LOCAL_SERVER_VERSION session property, and later calls parse the stored
        /// text. Returns null when neither the property nor the file exists; appDataFENROBEXPath is
        /// set in every case.
        /// </summary>
        public static Version GetLocalServerVersion(Session session,out string appDataFENROBEXPath)
        {
            string localServerVersion = session[LOCAL_SERVER_VERSION];
            string appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            appDataFENROBEXPath = Path.Combine(appdataPath, FENROBEX_DIRECTORY_NAME);
            if (string.IsNullOrEmpty(localServerVersion))
            {
                if (Directory.Exists(appDataFENROBEXPath))
                {
                    string localServerConfigFilePath = Path.Combine(appDataFENROBEXPath, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                    if (File.Exists(localServerConfigFilePath))
                    {
                        Version serverVersion =  GetServerVersion(localServerConfigFilePath);
                        session[LOCAL_SERVER_VERSION] = serverVersion.ToString();
                        return serverVersion;
                    }
                }
                return null;
            }
            else
            {
                // new Version throws when the stored property text is malformed.
                return new Version(localServerVersion);
            }
        }
		
        /// <summary>
        /// mainDirectory is the copy source. When isDirectoryDeleted is false, the user's folder is
        /// kept: listed old files are deleted and only missing top-level files are added. When it
        /// is true, the whole source tree is copied in.
        /// </summary>
        public static void AddFilesThatNotExistsToUserDirectory(string mainDirectory, string directoryName, bool isDirectoryDeleted, Dictionary<Version, List<string>> versionToFilesToDeleteMap, Version serverVersion)
        {
            string appdataFENROBEXPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string upgradeClientDir = Path.Combine(appdataFENROBEXPath, FENROBEX_DIRECTORY_NAME, directoryName);
            if (!isDirectoryDeleted)
            {
                if (versionToFilesToDeleteMap != null)
                {
                    DeleteSomeOldFiles(upgradeClientDir, versionToFilesToDeleteMap, serverVersion);
                }
                CopyNotExistsFiles(mainDirectory, upgradeClientDir);
                return;
            }
            // The two-argument copy does not overwrite, so the target is expected to have been
            // removed already.
            CopyDirectory(mainDirectory, upgradeClientDir);
        }

        /// <summary>
        /// Changes logging from Info to Error in the user's client settings and local config. This
        /// runs when the roaming product folder exists and its local config is missing or not newer
        /// than upgradeVersion.
        /// </summary>
        public static void UpgradeConfFileLogLevel(Session session,Version upgradeVersion)
        {
            // The parameterless overload returns the current user's roaming root; it does not run
            // the profile search in GetUserAppData(Session).
            string userAppData =  GetUserAppData();
            string appdataFENROBEXPath = Path.Combine(userAppData, FENROBEX_DIRECTORY_NAME);
            bool isExists = false;
            if (Directory.Exists(appdataFENROBEXPath))
            {
                string localServerConfigFilePath = Path.Combine(appdataFENROBEXPath, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                Version serverVersion = null;
                if (File.Exists(localServerConfigFilePath))
                {
                    serverVersion = GetServerVersion(localServerConfigFilePath);
                    if (upgradeVersion >= serverVersion)
                    {
                        isExists = true;
                    }
                }
                else
                {
                    isExists = true;
                }
            }

            if (isExists)
            {
                // Upgrade .wrs conf file
                string destinationFilePath = Path.Combine(userAppData, FENROBEX_DIRECTORY_NAME, CLIENT_WRS_CONF_FILE_NAME);
                if (File.Exists(destinationFilePath))
                {
                    string data = File.ReadAllText(destinationFilePath);
                    // Only this exact text, without spaces, is changed; any other level or
                    // formatting is left as it is.
                    data = data.Replace("<DebugLogLevel>Info</DebugLogLevel>", "<DebugLogLevel>Error</DebugLogLevel>");
                    TextWriter tw2 = new StreamWriter(destinationFilePath, false);
                    // WriteLine adds a line break at the end of the file on each rewrite.
                    tw2.WriteLine(data);
                    tw2.Close();

                }

                // Upgrade .config conf file
                destinationFilePath = Path.Combine(userAppData, FENROBEX_DIRECTORY_NAME, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                if (File.Exists(destinationFilePath))
                {
                    string data = File.ReadAllText(destinationFilePath);
                    data = data.Replace("<LogLevel>Info</LogLevel>", "<LogLevel>Error</LogLevel>");
                    // The whole file is overwritten, since false as the second StreamWriter
                    // argument means no append.
                    TextWriter tw2 = new StreamWriter(destinationFilePath, false);
                    tw2.WriteLine(data);
                    tw2.Close();

                }
            }
        }

        /// <summary>
        /// Rewrites download and version-check link text in the client settings file under the main
        /// install directory.
        /// </summary>
        public static void UpgradeClientConfFileLink(Session session, Version upgradeVersion)
        {
            string programFilesPath = GetMainDirectory(session);
            string appdataFENROBEXPath = Path.Combine(programFilesPath, FENROBEX_DIRECTORY_NAME);
            string destinationFilePath = Path.Combine(programFilesPath, FENROBEX_DIRECTORY_NAME, CLIENT_WRS_CONF_FILE_NAME);
            bool isExists = false;
            // APPDIR\FENROBEX Sapphire\FENROBEX is checked here, not roaming AppData. The link update runs
            // only when that folder exists and is not newer than the installer.
            if (Directory.Exists(appdataFENROBEXPath))
            {
                string localServerConfigFilePath = Path.Combine(appdataFENROBEXPath, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                Version serverVersion = null;
                if (File.Exists(localServerConfigFilePath))
                {
                    serverVersion = GetServerVersion(localServerConfigFilePath);
                    if (upgradeVersion >= serverVersion)
                    {
                        isExists = true;
                    }
                }
                else
                {
                    isExists = true;
                }
            }
            if (isExists && File.Exists(destinationFilePath))
            {
                string data = File.ReadAllText(destinationFilePath);
                // Each replacement swaps one exact old link string for its newer form; a file that
                // already holds the newer text is unchanged.
                data = data.Replace("https://support.vendor.example/files/releases/vendor sapphire setup.zip", "https://downloads.vendor.example/Sapphire_Setup.zip");
                data = data.Replace("https://support.vendor.example/files/version/identify.xml", "https://support.vendor.example/files/version/identify_3.xml");
                data = data.Replace("https://support.vendor.example/files/version/identify_2.xml", "https://support.vendor.example/files/version/identify_3.xml");
                TextWriter tw2 = new StreamWriter(destinationFilePath, false);
                tw2.WriteLine(data);
                tw2.Close();

            }
        }

        /// <summary>
        /// Copies a default file into ProgramData under the usual version gate. It then walks every
        /// profile and deletes the same file from each user's roaming product folder whose local
        /// config is missing or not newer than upgradeVersion.
        /// </summary>
        public static void UpgradeFile(Session session, string fileName, Version upgradeVersion)
        {
            string originalFilePath = GetMainDirectory(session);
            originalFilePath = Path.Combine(originalFilePath, FENROBEX_IN_PROGRAM_FILES, fileName);
            string appdataFENROBEXPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            appdataFENROBEXPath = Path.Combine(appdataFENROBEXPath, FENROBEX_DIRECTORY_NAME);
            string serviceConfigFilePath = Path.Combine(appdataFENROBEXPath, SERVER_CONFIGURATION_FILE_NAME);
            bool isExists = false;
            if (!File.Exists(serviceConfigFilePath))
            {
                isExists = true;
            }
            else
            {
                Version serverVersion = GetServerVersion(serviceConfigFilePath);
                if (upgradeVersion >= serverVersion)
                {
                    isExists = true;
                }
            }

            if (isExists)
            {
                string destinationFilePath = Path.Combine(appdataFENROBEXPath, fileName);
                if (File.Exists(destinationFilePath))
                {
                    File.Delete(destinationFilePath);
                }
                File.Copy(originalFilePath, destinationFilePath);
            }

            // Splits on the main separator only. For C:\Users\<user>\AppData\Roaming,
            // folderToSearch is C:\Users and parts 3 and 4 are AppData and Roaming; fewer than
            // five parts makes the indexing throw.
            string[] currentPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).Split(Path.DirectorySeparatorChar);
            string folderToSearch = currentPath[0] + "\\" + currentPath[1];
            foreach (string directory in Directory.GetDirectories(folderToSearch))
            {
                // Each profile's roaming product folder is rebuilt from the profile directory plus
                // the same two trailing parts.
                string appdataFENROBEXPath1 = Path.Combine(directory, currentPath[3], currentPath[4], FENROBEX_DIRECTORY_NAME);
                if (Directory.Exists(appdataFENROBEXPath1))
                {
                    string localServerConfigFilePath = Path.Combine(appdataFENROBEXPath1, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                    Version serverVersion = GetServerVersion(localServerConfigFilePath);
                    bool isExists1 = false;
                    if (File.Exists(localServerConfigFilePath))
                    {
                        serverVersion = GetServerVersion(localServerConfigFilePath);
                        if (upgradeVersion >= serverVersion)
                        {
                            isExists1 = true;
                        }
                    }
                    else
                    {
                        isExists1 = true;
                    }

                    // In other profiles the file is only deleted, not replaced.
                    if (isExists1)
                    {
                        string destinationFilePath1 = Path.Combine(appdataFENROBEXPath1, fileName);
                        if (File.Exists(destinationFilePath1))
                        {
                            File.Delete(destinationFilePath1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies only the top-level files of mainDirectory that the target lacks; subfolders and
        /// existing files are left untouched.
        /// </summary>
        private static void CopyNotExistsFiles(string mainDirectory, string upgradeDirectory)
        {
            if (!Directory.Exists(upgradeDirectory))
            {
                Directory.CreateDirectory(upgradeDirectory);
            }

            string[] defaultFENROBEXFiles = Directory.GetFiles(mainDirectory);
            foreach (string item in defaultFENROBEXFiles)
            {
                FileInfo fileInfo = new FileInfo(item);
                string destinationPath = Path.Combine(upgradeDirectory, fileInfo.Name);
                if (!File.Exists(destinationPath))
                {
                    File.Copy(Path.Combine(mainDirectory, fileInfo.Name), destinationPath);
                }
            }
        }

        /// <summary>
        /// Example: serverVersion 5.1 with the map {5.0: [a.xml], 5.2: [b.xml]} deletes b.xml only,
        /// because 5.0 is below 5.1. Names that are not on disk are skipped, so a name listed under
        /// several keys is harmless.
        /// </summary>
        private static void DeleteSomeOldFiles(string upgradeDirectory, Dictionary<Version, List<string>> versionToFilesToDeleteMap, Version serverVersion)
        {
            foreach (KeyValuePair<Version, List<string>> pair in versionToFilesToDeleteMap)
            {
                if (pair.Key >= serverVersion)
                {
                    foreach (string fileToDelete in pair.Value)
                    {
                        string path = Path.Combine(upgradeDirectory, fileToDelete);
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Streams the XML and returns the value Version.TryParse gives for the last ServerVersion
        /// element read. A missing file or absent element leaves the default 0.0, which any
        /// installer version is at least equal to, so callers then replace files. An exception
        /// stops reading and keeps what was found so far.
        /// </summary>
        public static Version GetServerVersion(string configurationFilePath)
        {
            Version retVal = new Version();

            if (File.Exists(configurationFilePath))
            {
                XmlTextReader parser = null;
                try
                {
                    parser = new XmlTextReader(configurationFilePath);
                    // A null XmlResolver stops external DTD or entity references from being
                    // fetched while reading.
                    parser.XmlResolver = null;
                    while (parser.Read())
                    {
                        parser.MoveToElement();
                        if (parser.Name == "ServerVersion")
                        {
                            // ReadElementString consumes the element, so the next Read continues
                            // after it.
                            Version.TryParse(parser.ReadElementString(), out retVal);
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    if (parser != null)
                    {
                        parser.Close();
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads the version the same way as GetServerVersion, from the current user's roaming
        /// local config.
        /// </summary>
        public static Version GetLocalServerVersion()
        {
            string configurationFilePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME), LOCAL_SERVER_CONFIGURATION_FILE_NAME);            
            Version retVal = new Version();

            if (File.Exists(configurationFilePath))
            {
                XmlTextReader parser = null;
                try
                {
                    parser = new XmlTextReader(configurationFilePath);
                    parser.XmlResolver = null;
                    while (parser.Read())
                    {
                        parser.MoveToElement();
                        if (parser.Name == "ServerVersion")
                        {
                            Version.TryParse(parser.ReadElementString(), out retVal);
                        }
                    }
                }
                catch
                {
                }
                finally
                {       
                    if (parser != null)
                    {
                        parser.Close();                        
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads the version the same way as GetServerVersion, from the ProgramData service config.
        /// </summary>
        public static Version GetServiceServerVersion()
        {
            string configurationFilePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FENROBEX_DIRECTORY_NAME), SERVER_CONFIGURATION_FILE_NAME);
            Version retVal = new Version();

            if (File.Exists(configurationFilePath))
            {
                XmlTextReader parser = null;
                try
                {
                    parser = new XmlTextReader(configurationFilePath);
                    parser.XmlResolver = null;
                    while (parser.Read())
                    {
                        parser.MoveToElement();
                        if (parser.Name == "ServerVersion")
                        {
                            Version.TryParse(parser.ReadElementString(), out retVal);
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    if (parser != null)
                    {
                        parser.Close();
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// The current user's roaming root plus the product folder.
        /// </summary>
        public static string GetFENROBEXUserAppData()
        {
            return Path.Combine(GetUserAppData(), FENROBEX_DIRECTORY_NAME);
        }

        public static string GetUserAppData()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        /// <summary>
        /// The ProgramData root plus the product folder.
        /// </summary>
        public static string GetFENROBEXCommonAppData()
        {
            return Path.Combine(GetCommonAppData(), FENROBEX_DIRECTORY_NAME);
        }

        public static string GetCommonAppData()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
        
        /// <summary>
        /// unzip the zip file included in fileName
        /// in the setup file
        /// into the main directory, when mkl_custom.dll does not exist yet
        /// 
        /// fileName = compressedMKLCustom.z
        /// isService = is the install config is service
        /// </summary>
        public static void ExctractMKlFiles(Session session, string fileName, bool isService)
        {
            // The archive and its output both live in the main install directory of the chosen
            // edition.
            string programFilesPath = GetMainDirectory(session, isService);
            string sourceFilePath = Path.Combine(programFilesPath, fileName);

            string destinationFilePath = Path.Combine(programFilesPath, MKL_FILE_NAME);

            EventLog.WriteEntry("Application", "ExctractMKlFiles: mklZipFileName: " + sourceFilePath + ", mklFileName: " + destinationFilePath, EventLogEntryType.Information, EVENT_VIEWER_ID);
            // Extraction runs once: when MKL_FILE_NAME is present, nothing is extracted, even if
            // the archive changed.
            if (File.Exists(sourceFilePath) && !File.Exists(destinationFilePath))
            {
                EventLog.WriteEntry("Application", "ExctractMKlFiles: Start Extract", EventLogEntryType.Information, EVENT_VIEWER_ID);
                // The result maps entry names to bytes; each entry becomes a file named by its key
                // under the install directory.
                Dictionary<string, byte[]> extractedFiles = FENROBEX.Compression.FilesCompressor.ExtractZipData(File.ReadAllBytes(sourceFilePath));
                foreach (var item in extractedFiles)
                {
                    string extrFilePath = Path.Combine(programFilesPath, item.Key);
                    if (File.Exists(extrFilePath))
                    {
                        // An existing file with the same name is replaced.
                        File.Delete(extrFilePath);
                    }

                    File.WriteAllBytes(extrFilePath, item.Value);
                }
            }
        }

        /// <summary>
        /// The same default-files folder name, under APPDIR's application folder rather than beside
        /// the setup executable.
        /// </summary>
        public static string GetDefaultsFilesDirectory(Session session)
        {
            return Path.Combine(GetMainDirectory(session),FENROBEX_IN_PROGRAM_FILES);
        }

        /// <summary>
        /// return The installation directory - eg: APPDIR (the install directory variable)
        /// and the default file name - eg "FENROBEX Sapphire" or "FENROBEXSapphireService"
        /// is passed the install directory and the file name
        /// return Path.Combine(a,b)
        /// </summary>
        /// <param name="session">The installer instance</param>
        /// <param name="isService">is the initial setup type is service</param>
        /// <returns></returns>
        public static string GetMainDirectory(Session session, bool isService=false)
        {
            // Both editions install beneath APPDIR, in "FENROBEX Sapphire" or "FENROBEXSapphireService".
            string retVal = session["APPDIR"];
            if (isService)
            {
                retVal = Path.Combine(retVal, MAIN_APP_DIRECTORY_SERVICE);
            }
            else
            {
                retVal = Path.Combine(retVal, MAIN_APP_DIRECTORY);
            }
            return retVal;
        }

        /// <summary>
        /// Uses the Visual Basic file system helper, which creates the target and copies the whole
        /// tree; this overload does not overwrite existing files.
        /// </summary>
        private static void CopyDirectory(string sourceDirectory, string targetDirectory)
        {
            var computer = new Computer();
            computer.FileSystem.CopyDirectory(sourceDirectory, targetDirectory);
        }

        /// <summary>
        /// Merges a two-level tree of vendor folders that hold add-on folders. When the target
        /// exists, each add-on folder is replaced whole, subject to the version maps, and files
        /// lying directly in the source root or vendor folders are not copied. When the target is
        /// absent, the whole tree is copied.
        /// </summary>
        private static void AddOnesCopyOrOverwriteExistingDirecotry(string sourceDirectory, string targetDirectory, Dictionary<string, Version> sourceAddOnsVersionMap, Dictionary<string, Version> targetAddOnsVersionMap)
        {
            if (Directory.Exists(targetDirectory))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(sourceDirectory);
                DirectoryInfo[] vendorsDirInfo = directoryInfo.GetDirectories();
                foreach (DirectoryInfo vendorDirInfo in vendorsDirInfo)
                {
                    DirectoryInfo[] addonDirInfos = vendorDirInfo.GetDirectories();
                    foreach (DirectoryInfo addonDirInfo in addonDirInfos)
                    {
                        string targetPath = null;
                        targetPath = Path.Combine(targetDirectory, vendorDirInfo.Name, addonDirInfo.Name);
                        // With both maps given, an add-on is replaced only when its installed
                        // version is lower, or when either map lacks its name. Example: installed
                        // 2.0 with source 2.1 is replaced, while installed 2.1 with source 2.1 is
                        // kept. The maps are keyed by add-on folder name only; callers in this
                        // class pass null.
                        if (sourceAddOnsVersionMap != null && targetAddOnsVersionMap != null)
                        {
                            Version zipFileAddOnVersion;
                            bool isExistsInZipFileAddOnVersionMap = sourceAddOnsVersionMap.TryGetValue(addonDirInfo.Name, out zipFileAddOnVersion);
                            Version installedAddOnVersion;
                            bool isExistsInInstalledAddOnVersionMap = targetAddOnsVersionMap.TryGetValue(addonDirInfo.Name, out installedAddOnVersion);
                            if (isExistsInZipFileAddOnVersionMap && isExistsInInstalledAddOnVersionMap)
                            {
                                if (installedAddOnVersion < zipFileAddOnVersion)
                                {
                                    CopyAddOnDirectory(addonDirInfo.FullName, targetPath);
                                }
                            }
                            else
                            {
                                CopyAddOnDirectory(addonDirInfo.FullName, targetPath);
                            }
                        }
                        else
                        {
                            CopyAddOnDirectory(addonDirInfo.FullName, targetPath);
                        }
                    }
                }

            }
            else
            {
                CopyDirectory(sourceDirectory, targetDirectory, true);
            }
        }

        /// <summary>
        /// Deletes the target add-on folder, trying up to three times with five-second pauses, then
        /// copies the source over it with overwrite.
        /// </summary>
        private static void CopyAddOnDirectory(string sourcePath, string targetPath)
        {
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    if (Directory.Exists(targetPath))
                    {
                        Directory.Delete(targetPath, true);
                    }

                    break;
                }
                catch (Exception ex)
                {
                    EventLog.WriteEntry(CUSTOM_ACTIONS_EVENT_LOG, string.Format("Exception in delete AddOn custom action try {0}, sourceDirectory: {1} targetDirectory: {2} {3}",i,sourcePath, targetPath, ex), EventLogEntryType.Error, EVENT_VIEWER_ID);
                    // After the third failed delete the exception is rethrown and nothing is
                    // copied. Example: two failures then a success cost ten seconds of waiting.
                    if (i == 2)
                    {
                        throw ex;
                    }
                    Thread.Sleep(5000);
                }
            }

            try
            {
                // Copy failures are logged and not rethrown, so the caller goes on to the next
                // add-on.
                CopyDirectory(sourcePath, targetPath, true);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(CUSTOM_ACTIONS_EVENT_LOG, "Exception in CopyDirectory AddOn custom action, sourceDirectory: " + sourcePath + " targetDirectory: " + targetPath + "  " + ex.ToString(), EventLogEntryType.Error, EVENT_VIEWER_ID);
            }
        }

        /// <summary>
        /// Names are relative to targetDirectory and may include a vendor subfolder. A null list or
        /// missing target does nothing, and a failed delete is logged while the remaining names
        /// continue.
        /// </summary>
        private static void RemoveSeletcedAddOns(string targetDirectory, List<string> addonsToDelete)
        {
            if (addonsToDelete != null)
            {
                if (Directory.Exists(targetDirectory))
                {
                    foreach (string addonName in addonsToDelete)
                    {
                        string filePath = Path.Combine(targetDirectory, addonName);
                        if (Directory.Exists(filePath))
                        {
                            try
                            {
                                Directory.Delete(filePath, true);
                            }
                            catch (Exception ex)
                            {
                                EventLog.WriteEntry("Application", "Exception in Delete AddOns custom action: " + filePath + " " + ex.Message, EventLogEntryType.Error, EVENT_VIEWER_ID);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This overload passes overwrite through; with true, existing files in the target are
        /// replaced.
        /// </summary>
        private static void CopyDirectory(string sourceDirectory, string targetDirectory, bool overwrite)
        {
            var computer = new Computer();
            computer.FileSystem.CopyDirectory(sourceDirectory, targetDirectory, overwrite);
        }

        /// <summary>
        /// Makes sure the user's roaming copy of fileName exists. If it is missing, the default
        /// from APPDIR's default-files folder is copied in and false is returned, meaning no merge
        /// is needed. If it exists, true is returned with both paths so the caller can merge custom
        /// settings. The roaming product folder must already exist, or File.Copy throws.
        /// </summary>
        public static bool IsUpgradeCustomConfigurationsNeededApplication(Session session, string fileName, out string originalFilePath, out string updateFilePath)
        {
            originalFilePath = GetMainDirectory(session);
            originalFilePath = Path.Combine(originalFilePath, FENROBEX_IN_PROGRAM_FILES, fileName);
            string appdataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            updateFilePath = Path.Combine(appdataPath, FENROBEX_DIRECTORY_NAME, fileName);
            if (!File.Exists(updateFilePath))
            {
                File.Copy(originalFilePath, updateFilePath);
                return false;
            }

            // no need to copy , its already exists
            return true;
        }

        /// <summary>
        /// The service counterpart: the source is beside the setup executable and the destination
        /// is in ProgramData, with the same meaning for the return value. Note that fileName comes
        /// before session in the parameter list.
        /// </summary>
        public static bool IsUpgradeCustomConfigurationsNeededService(string fileName, Session session, out string originalFilePath, out string updateFilePath)
        {
            originalFilePath = GetLocalDefaultConfsDirectory(session);
            originalFilePath = Path.Combine(originalFilePath, fileName);
            string commonAppdataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            updateFilePath = Path.Combine(commonAppdataPath, FENROBEX_DIRECTORY_NAME, fileName);
            if (!File.Exists(updateFilePath))
            {
                File.Copy(originalFilePath, updateFilePath);
                return false;
            }

            // no need to copy , its already exists
            return true;
        }
    }
}

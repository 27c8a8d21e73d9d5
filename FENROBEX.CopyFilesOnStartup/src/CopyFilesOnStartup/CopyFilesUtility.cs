/*
 * Manages files and folders during an install or upgrade. It reads the ServerVersion recorded in
 * XML configs: the machine-wide FENROBEX.config under CommonApplicationData and the per-user
 * FENROBEXLocal.config under roaming AppData. It compares that version with an upgrade version to
 * decide whether to delete, replace or top up files from the shipped defaults under a setup
 * directory. DeleteUserDirectoryIfRequired returns the deletion flag and installed version that
 * AddFilesThatNotExistsToAppData takes as inputs. ScanAddOns fills the name-to-version maps that
 * UpgradeServiceDirectoryAddOns uses to replace individual add-on folders. Progress and errors go
 * to the Windows event log, and no state is held between calls apart from the files on disk.
 */
using FENROBEX.AddOn.Views.Version;
using FENROBEX.Compression;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;

namespace CopyFilesOnStartup
{
    /// <summary>
    /// Holds only constants, so each method works from its arguments and the machine's and current
    /// user's special folders. Calls affect each other only through the files they read and write.
    /// </summary>
    public static class CopyFilesUtility
    {
        /// <summary>
        /// Client install subfolder under a setup directory. GetMainDirectory appends it when
        /// isService is false, so shipped defaults are read from setupDirectory\FENROBEX
        /// Sapphire\FENROBEX_Default_Files.
        /// </summary>
        public const string MAIN_APP_DIRECTORY = "FENROBEX Sapphire";
        /// <summary>
        /// Service counterpart of MAIN_APP_DIRECTORY. GetMainDirectory uses it only when isService
        /// is true, which in this class happens through ExtractFile.
        /// </summary>
        private const string MAIN_APP_DIRECTORY_SERVICE = "FENROBEXSapphireService";

        private const string FENROBEX_DIRECTORY_NAME = "FENROBEX";
        /// <summary>
        /// Client settings file that UpgradeConfFileLogLevel and UpgradeClientConfFileLink edit in
        /// place by text replacement.
        /// </summary>
        private const string CLIENT_WRS_CONF_FILE_NAME = "FENROBEXClient.wrs";
        private const string ADDONS_DIRECTORY_NAME = "AddOns";
        private const string ADDONSUI_DIRECTORY_NAME = "AddOnsUI";
        /// <summary>
        /// Machine-wide config under CommonApplicationData. Its ServerVersion element decides the
        /// machine-wide upgrade checks.
        /// </summary>
        private const string SERVER_CONFIGURATION_FILE_NAME = "FENROBEX.config";
        /// <summary>
        /// Per-user config under roaming AppData and the version source for per-user decisions.
        /// GetUserAppData also uses it to match a profile to a product version.
        /// </summary>
        private const string LOCAL_SERVER_CONFIGURATION_FILE_NAME = "FENROBEXLocal.config";

        /// <summary>
        /// Folder of shipped default files next to the installed application. IsRunningFromSetup
        /// also treats its presence as the sign of a setup location.
        /// </summary>
        private const string FENROBEX_IN_PROGRAM_FILES = "FENROBEX_Default_Files";
        /// <summary>
        /// Event source for most log entries. ScanAddOns, RemoveSeletcedAddOns and the add-on
        /// replace decisions write under "Application" instead.
        /// </summary>
        private const string CUSTOM_ACTIONS_EVENT_LOG = "MsiInstaller";

        /// <summary>
        /// Relative path below an AddOns folder. CopyModbusMapping joins it to both the
        /// machine-wide and the per-user AddOns folder.
        /// </summary>
        private const string MODBUS_MAPPING_GATEWAY_FOLDER = @"Gateway\Modbus\Configurations\Mappings";


        /// <summary>
        /// Event IDs: 1024 for general custom-action entries, 1026 for add-on replacement
        /// decisions, and 1025 for failures inside CopyAddOnDirectory.
        /// </summary>
        public const int EVENT_VIEWER_CUSTOM_ACTION_ID = 1024;
        public const int EVENT_VIEWER_ADDON_REPLACE = 1026;
        internal const int EVENT_VIEWER_ID = 1025;

        #region Version Software check Proccess

        #region Phase 1 - Replace exist files on appdata
        /// <summary>
        /// Overwrites the machine-wide copy of fileName with the current user's per-user copy. It
        /// does this when there is no machine-wide FENROBEX.config, or when upgradeVersion is at
        /// least the version recorded in that file.
        /// </summary>
        public static void UpgradeServiceFile(string fileName, Version upgradeVersion)
        {
            // The source is the roaming folder of whichever account runs the code, so the file
            // copied depends on that account.
            string userFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME, fileName);

            string serviceFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            serviceFilePath = Path.Combine(serviceFilePath, FENROBEX_DIRECTORY_NAME);

            string serverConfFilePath = Path.Combine(serviceFilePath, SERVER_CONFIGURATION_FILE_NAME);
            bool isVersionUpgraded = false;
            // Without a machine-wide config there is no version to compare, so the copy goes
            // ahead.
            if (!File.Exists(serverConfFilePath))
            {
                isVersionUpgraded = true;
            }
            else
            {
                Version curServerVersion = GetServerVersion(serverConfFilePath);
                // An equal version also copies. For example, upgradeVersion 3.2 against a recorded
                // 3.2 copies, while against 3.3 it skips. A config without a ServerVersion element
                // reads as 0.0, which every version passes.
                if (upgradeVersion >= curServerVersion)
                {
                    isVersionUpgraded = true;
                }
            }

            if (isVersionUpgraded)
            {
                string serviceFileDestinationPath = Path.Combine(serviceFilePath, fileName);
                // File.Copy without an overwrite flag throws when the target exists, so the old
                // file is removed first.
                if (File.Exists(serviceFileDestinationPath))
                {
                    File.Delete(serviceFileDestinationPath);
                }
                // Throws if the user has no copy of fileName under their roaming FENROBEX folder.
                File.Copy(userFilePath, serviceFileDestinationPath);
            }
        }

        public static string GetLocalDirectoryLocation()
        {
            // CodeBase is a file URI of the executing assembly, and UriBuilder.Path is its
            // percent-escaped path. UnescapeDataString turns sequences such as %20 back into
            // characters, so the returned folder matches the real one on disk.
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));

        }

        /// <summary>
        /// Searches every user profile for a roaming FENROBEX folder whose FENROBEXLocal.config
        /// records productVersion, and returns that folder. Returns an empty string when none
        /// matches.
        /// </summary>
        public static string GetUserAppData(string productVersion)
        {
            string pathToReturn = string.Empty;
            string newProductVersion = productVersion;
            var parsedVersion = new Version(newProductVersion);
            // The version is reshaped to Major.0.Minor.Build because it is compared as text with
            // the config value below: 5.2.7 becomes 5.0.2.7. productVersion needs at least three
            // parts, since with two Build is -1 and the Version constructor throws.
            newProductVersion = new Version(parsedVersion.Major, 0, parsedVersion.Minor, parsedVersion.Build).ToString();
            string[] array = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).Split(new char[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar });
            string usersDirectory = array[0];
            // The loop keeps all but the last three segments. With five segments only i = 1 runs,
            // so usersDirectory becomes C:\Users, the folder holding every profile.
            for (int i = 1; i < array.Length - 3; i++)
            {
                usersDirectory += "\\" + array[i];
            }
            EventLog.WriteEntry(CUSTOM_ACTIONS_EVENT_LOG, "Directory to search" + usersDirectory, EventLogEntryType.Information, EVENT_VIEWER_CUSTOM_ACTION_ID);
            // Every folder under that parent is tried, including ones that are not profiles. Those
            // simply lack the config and are skipped.
            IEnumerable<string> directories = Directory.EnumerateDirectories(usersDirectory);
            foreach (string directory in directories)
            {
                // EnumerateDirectories returns full paths, so Path.Combine keeps directory as the
                // root. The last two segments of the current user's path (AppData\Roaming in the
                // example) are then appended to reach each profile's FENROBEX folder.
                string curPath = Path.Combine(usersDirectory, directory, array[array.Length - 2], array[array.Length - 1], FENROBEX_DIRECTORY_NAME);
                string curServerConfFilePath = Path.Combine(curPath, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                if (File.Exists(curServerConfFilePath))
                {
                    string text = File.ReadAllText(curServerConfFilePath);
                    // The version is found by plain text search rather than XML parsing. 15 is the
                    // length of the opening tag, so the substring is the text between the tags.
                    // Both tags must be present, because an index of -1 makes Substring throw.
                    int startServerVersion = text.IndexOf("<ServerVersion>");
                    int endServerVersion = text.IndexOf("</ServerVersion>");
                    string serverVersion = text.Substring(startServerVersion + 15, endServerVersion - startServerVersion - 15);
                    // The match is exact text, so whitespace inside the tags or a differently
                    // formatted version gives no match. The first matching profile ends the
                    // search.
                    if (newProductVersion == serverVersion)
                    {
                        pathToReturn = curPath;
                        break;
                    }
                }
            }

            EventLog.WriteEntry(CUSTOM_ACTIONS_EVENT_LOG, "Find directory : " + usersDirectory, EventLogEntryType.Information, EVENT_VIEWER_CUSTOM_ACTION_ID);
            return pathToReturn;
        }


        public static void DeleteClientDirectoryAddOns(string appdataFolder, List<string> addonsToDelete)
        {
            // FENROBEX\AddOns is appended to appdataFolder, so the caller passes the roaming
            // AppData root itself rather than its FENROBEX subfolder.
            string destinationAddOnsClientDirectory = Path.Combine(appdataFolder, FENROBEX_DIRECTORY_NAME, ADDONS_DIRECTORY_NAME);
            RemoveSeletcedAddOns(destinationAddOnsClientDirectory, addonsToDelete);
        }

        public static void CopyModbusMapping()
        {
            EventLog.WriteEntry(CUSTOM_ACTIONS_EVENT_LOG, "Copy mapping maps ", EventLogEntryType.Information, EVENT_VIEWER_CUSTOM_ACTION_ID);
            // Defaults come from the machine-wide AddOns tree and go to the current user's tree.
            // Without a machine-wide mapping folder nothing happens.
            string destinationModbusMapping = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME, ADDONS_DIRECTORY_NAME, MODBUS_MAPPING_GATEWAY_FOLDER);
            string sourceModbusMapping = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FENROBEX_DIRECTORY_NAME, ADDONS_DIRECTORY_NAME, MODBUS_MAPPING_GATEWAY_FOLDER);
            if (Directory.Exists(sourceModbusMapping))
            {
                DirectoryInfo sourceDirInfo = new DirectoryInfo(sourceModbusMapping);
                Directory.CreateDirectory(destinationModbusMapping);
                DirectoryInfo destinationDirInfo = new DirectoryInfo(destinationModbusMapping);

                FileInfo[] sourceFiles = sourceDirInfo.GetFiles();
                // GetFiles throws if the user's mapping folder does not exist, so it is created
                // above when missing.
                FileInfo[] destinationFiles = destinationDirInfo.GetFiles();
                // Only files whose name is absent from the user's folder are copied, so mappings
                // the user edited or added are kept. For example, source {a.xml, b.xml} and user
                // {a.xml} copies only b.xml. The name test is case-sensitive, and subfolders are
                // not copied.
                foreach (FileInfo sourceFile in sourceFiles)
                {
                    bool isExists = false;
                    foreach (FileInfo destinationFile in destinationFiles)
                    {
                        if (sourceFile.Name == destinationFile.Name)
                        {
                            isExists = true;
                            break;
                        }
                    }

                    if (!isExists)
                    {
                        string pathToMappingFile = Path.Combine(destinationModbusMapping, sourceFile.Name);
                        File.Copy(sourceFile.FullName, pathToMappingFile);
                    }
                }
            }
        }

        public static void DeleteClientDirectoryAddOnsUI()
        {
            // Removes the user's whole AddOnsUI tree recursively. A missing folder is a no-op.
            string destinationAddOnsClientDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME, ADDONSUI_DIRECTORY_NAME);
            if (Directory.Exists(destinationAddOnsClientDirectory))
            {
                Directory.Delete(destinationAddOnsClientDirectory, true);
            }
        }



        /// <summary>
        /// Replaces fileName in the user's roaming FENROBEX folder with the shipped default. This
        /// only happens if that folder already exists and its local config is not newer than
        /// upgradeVersion.
        /// </summary>
        public static void UpgradeFileInAppData(string setupDirectory, string fileName, Version upgradeVersion)
        {
            string sourcePath = GetMainDirectory(setupDirectory);
            // The default file comes from setupDirectory\FENROBEX
            // Sapphire\FENROBEX_Default_Files\fileName.
            sourcePath = Path.Combine(sourcePath, FENROBEX_IN_PROGRAM_FILES, fileName);

            string appdataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME);
            // A user without a roaming FENROBEX folder is left alone, and nothing is created here.
            if (Directory.Exists(appdataFolder))
            {
                string localConfFilePath = Path.Combine(appdataFolder, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                Version appdataServerVersion = GetServerVersion(localConfFilePath);
                bool isVersionUpgraded = false;
                if (File.Exists(localConfFilePath))
                {
                    appdataServerVersion = GetServerVersion(localConfFilePath);
                    // The same rule as the machine-wide check applies: an equal or older recorded
                    // version is replaced, and a newer one is kept.
                    if (upgradeVersion >= appdataServerVersion)
                    {
                        isVersionUpgraded = true;
                    }
                }
                else
                {
                    isVersionUpgraded = true;
                }
                if (isVersionUpgraded)
                {
                    string destinationPath = Path.Combine(appdataFolder, fileName);
                    if (File.Exists(destinationPath))
                    {
                        File.Delete(destinationPath);
                    }
                    // The delete just before is needed because File.Copy is called without
                    // overwrite.
                    File.Copy(sourcePath, destinationPath);
                }
            }
        }

        public static void AddFilesThatNotExistsToAppData(string mainDirectory, string directoryName, bool isDirectoryDeleted, Dictionary<Version, List<string>> versionToFilesToDeleteMap, Version serverVersion)
        {
            // The source becomes mainDirectory\FENROBEX_Default_Files\directoryName. The
            // destination is the same directoryName under the user's roaming FENROBEX folder.
            mainDirectory = Path.Combine(mainDirectory, FENROBEX_IN_PROGRAM_FILES, directoryName);
            AddFilesThatNotExistsToUserDirectory(mainDirectory, directoryName, isDirectoryDeleted, versionToFilesToDeleteMap, serverVersion);
        }

        /// <summary>
        /// This overload has no version-specific deletions. It also never does the
        /// missing-files-only merge, because the three-argument
        /// AddFilesThatNotExistsToUserDirectory copies the whole tree in both cases.
        /// </summary>
        public static void AddFilesThatNotExistsToAppData(string mainDirectory, string directoryName, bool isDirectoryDeleted)
        {
            mainDirectory = Path.Combine(mainDirectory, FENROBEX_IN_PROGRAM_FILES, directoryName);
            AddFilesThatNotExistsToUserDirectory(mainDirectory, directoryName, isDirectoryDeleted);
        }

        /// <summary>
        /// Deletes fenrobexDataPath\directoryName when no installed version is known, when
        /// upgradeVersion is at least curInstalledVersion, or when isAlwaysReplaceFromAppData is
        /// set. Returns true when the caller should treat the folder as gone and copy it fresh.
        /// This is true even if the folder never existed.
        /// </summary>
        internal static bool DeleteUserDirectoryIfRequired(string fenrobexDataPath, string directoryName, Version upgradeVersion, Version curInstalledVersion, bool isAlwaysReplaceFromAppData)
        {
            bool isDeleteDirectory = false;
            // A known installed version triggers deletion only when the upgrade is at least as
            // new, or when forced. For example, upgradeVersion 4.1 with installed 4.0 deletes and
            // returns true. Installed 4.2 without the force flag returns false.
            if (curInstalledVersion != null)
            {
                if (upgradeVersion >= curInstalledVersion)
                {
                    isDeleteDirectory = true;
                }
                if (isDeleteDirectory || isAlwaysReplaceFromAppData)
                {
                    string userDirectoryPath = Path.Combine(fenrobexDataPath, directoryName);
                    if (Directory.Exists(userDirectoryPath))
                    {
                        Directory.Delete(userDirectoryPath, true);
                        // Both branches return true: a folder that never existed counts the same
                        // as a deleted one, so the caller copies everything.
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else
            {
                // An unknown installed version is always treated as a fresh install, so the folder
                // is removed if present.
                string userDirectoryPath = Path.Combine(fenrobexDataPath, directoryName);
                if (Directory.Exists(userDirectoryPath))
                {
                    Directory.Delete(userDirectoryPath, true);
                    return true;
                }
                else
                {
                    return true;
                }
            }

            // This is reached only when the installed version is newer than upgradeVersion and
            // isAlwaysReplaceFromAppData is false.
            return false;
        }

        /// <summary>
        /// Same rule as the internal overload, but it reads the installed version from the user's
        /// FENROBEXLocal.config. That version is passed back so callers can pick version-specific
        /// deletions. serverVersion stays null when the config or the FENROBEX folder is missing.
        /// </summary>
        public static bool DeleteUserDirectoryIfRequired(string directoryName, Version upgradeVersion, bool isAlwaysReplaceFromAppData, out Version serverVersion)
        {
            string fenrobexDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME);
            // Set before any branch, so the out value is defined on every return, including the
            // first-install path.
            serverVersion = null;
            if (Directory.Exists(fenrobexDataPath))
            {
                string localConfFilePath = Path.Combine(fenrobexDataPath, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                bool isDeleteDirectory = false;

                if (File.Exists(localConfFilePath))
                {
                    // GetServerVersion returns 0.0 when the element is absent and null when its
                    // text is unparsable, so serverVersion can be either.
                    serverVersion = GetServerVersion(localConfFilePath);
                    if (upgradeVersion >= serverVersion)
                    {
                        isDeleteDirectory = true;
                    }
                }
                else
                {
                    // No local config means the version is unknown, so the folder is rebuilt.
                    isDeleteDirectory = true;
                }

                if (isDeleteDirectory || isAlwaysReplaceFromAppData)
                {
                    string userDirectoryPath = Path.Combine(fenrobexDataPath, directoryName);
                    if (Directory.Exists(userDirectoryPath))
                    {
                        Directory.Delete(userDirectoryPath, true);
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else
            {
                // No roaming FENROBEX folder at all means a first install, so the caller copies
                // everything.
                return true;
            }
            // This is reached only when the config records a version newer than upgradeVersion and
            // replacement is not forced.
            return false;
        }

        public static void AddFilesThatNotExistsToUserDirectory(string mainDirectory, string directoryName, bool isDirectoryDeleted, Dictionary<Version, List<string>> versionToFilesToDeleteMap, Version serverVersion)
        {
            string userDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME, directoryName);

            // isDirectoryDeleted follows DeleteUserDirectoryIfRequired. When false, the kept
            // folder is pruned and topped up. When true, the folder is gone and is copied whole
            // with overwrite.
            if (!isDirectoryDeleted)
            {
                if (versionToFilesToDeleteMap != null)
                {
                    // Version-listed files are removed before the top-up, so any of them that
                    // still has a shipped default is copied fresh by CopyNotExistsFiles.
                    DeleteSomeOldFiles(userDirectoryPath, versionToFilesToDeleteMap, serverVersion);
                }
                // Only top-level files are added, and none are overwritten. Subfolders of
                // mainDirectory are not copied on this path.
                CopyNotExistsFiles(mainDirectory, userDirectoryPath);
            }
            else
            {
                CopyDirectory(mainDirectory, userDirectoryPath, true);
            }
        }

        public static void AddFilesThatNotExistsToUserDirectory(string mainDirectory, string directoryName, bool isDirectoryDeleted)
        {
            string userDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME, directoryName);

            // Both branches copy the full tree. Only the overwrite flag differs, and it follows
            // isDirectoryDeleted.
            if (!isDirectoryDeleted)
            {
                CopyDirectory(mainDirectory, userDirectoryPath, false);
            }
            else
            {
                CopyDirectory(mainDirectory, userDirectoryPath, true);
            }
        }


        /// <summary>
        /// Lowers Info logging to Error in the client .wrs file and in FENROBEXLocal.config under
        /// the setup folder's FENROBEX subfolder. This happens only when that folder exists and its
        /// local config is not newer than upgradeVersion.
        /// </summary>
        public static void UpgradeConfFileLogLevel(string setupDirectory, Version upgradeVersion)
        {
            string sourceDirectory = GetMainDirectory(setupDirectory);
            // appdataFolder here is setupDirectory\FENROBEX Sapphire\FENROBEX. The roaming AppData
            // folder is not touched by this method.
            string appdataFolder = Path.Combine(sourceDirectory, FENROBEX_DIRECTORY_NAME);

            bool isUpgrade = false;
            // If that folder is missing, isUpgrade stays false and neither file is edited.
            if (Directory.Exists(appdataFolder))
            {
                string localConfFilePath = Path.Combine(appdataFolder, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                Version appdataServerVersion = null;
                if (File.Exists(localConfFilePath))
                {
                    appdataServerVersion = GetServerVersion(localConfFilePath);
                    if (upgradeVersion >= appdataServerVersion)
                    {
                        isUpgrade = true;
                    }
                }
                else
                {
                    isUpgrade = true;
                }
            }

            if (isUpgrade)
            {
                string filePath = Path.Combine(sourceDirectory, FENROBEX_DIRECTORY_NAME, CLIENT_WRS_CONF_FILE_NAME);
                if (File.Exists(filePath))
                {
                    string text = File.ReadAllText(filePath);
                    // Only this exact text, with no inner whitespace, is replaced, and any other
                    // level stays as is. Running again changes nothing, because Error no longer
                    // matches.
                    text = text.Replace("<DebugLogLevel>Info</DebugLogLevel>", "<DebugLogLevel>Error</DebugLogLevel>");
                    using (StreamWriter writer = new StreamWriter(filePath, false))
                    {
                        // WriteLine appends a line break, so each rewrite adds one trailing
                        // newline to the file.
                        writer.WriteLine(text);
                    }
                }

                filePath = Path.Combine(sourceDirectory, FENROBEX_DIRECTORY_NAME, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                if (File.Exists(filePath))
                {
                    string text = File.ReadAllText(filePath);
                    // The same literal replacement is applied to the LogLevel element of the local
                    // config.
                    text = text.Replace("<LogLevel>Info</LogLevel>", "<LogLevel>Error</LogLevel>");
                    using (StreamWriter writer = new StreamWriter(filePath, false))
                    {
                        writer.WriteLine(text);
                    }
                }
            }
        }

        public static void UpgradeClientConfFileLink(string setupDirectory, Version upgradeVersion)
        {
            string sourceDirectory = GetMainDirectory(setupDirectory);
            string appdataFolder = Path.Combine(sourceDirectory, FENROBEX_DIRECTORY_NAME);
            string configurationPath = Path.Combine(sourceDirectory, FENROBEX_DIRECTORY_NAME, CLIENT_WRS_CONF_FILE_NAME);

            bool isUpgrade = false;
            // The gating is identical to UpgradeConfFileLogLevel and uses the same folder under
            // the setup directory.
            if (Directory.Exists(appdataFolder))
            {
                string localConfFilePath = Path.Combine(appdataFolder, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                Version appdataServerVersion = null;
                if (File.Exists(localConfFilePath))
                {
                    appdataServerVersion = GetServerVersion(localConfFilePath);
                    if (upgradeVersion >= appdataServerVersion)
                    {
                        isUpgrade = true;
                    }
                }
                else
                {
                    isUpgrade = true;
                }
            }

            if (isUpgrade)
            {
                if (File.Exists(configurationPath))
                {
                    string text = File.ReadAllText(configurationPath);
                    // Three exact-text substitutions swap the download and version-check addresses
                    // for replacement ones. Two of the old version-check addresses map to the same
                    // new one, and any other text stays untouched.
                    text = text.Replace("https://support.vendor.example/files/releases/sapphire setup.zip", "https://cdn.vendor.example/Sapphire_Setup.zip");
                    text = text.Replace("https://support.vendor.example/files/version/identify.xml", "https://support.vendor.example/files/version/identify_3.xml");
                    text = text.Replace("https://support.vendor.example/files/version/identify_2.xml", "https://support.vendor.example/files/version/identify_3.xml");
                    using (StreamWriter writer = new StreamWriter(configurationPath, false))
                    {
                        writer.WriteLine(text);
                    }
                }
            }

        }

        public static void UpgradeFile(string setupDirectory, string fileName, Version upgradeVersion)
        {
            string sourcePath = GetMainDirectory(setupDirectory);
            sourcePath = Path.Combine(sourcePath, FENROBEX_IN_PROGRAM_FILES, fileName);

            string serviceFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            serviceFilePath = Path.Combine(serviceFilePath, FENROBEX_DIRECTORY_NAME);

            string serverConfFilePath = Path.Combine(serviceFilePath, SERVER_CONFIGURATION_FILE_NAME);
            bool isVersionUpgraded = false;
            // The machine-wide copy is handled first, gated by FENROBEX.config with the same
            // equal-or-older rule.
            if (!File.Exists(serverConfFilePath))
            {
                isVersionUpgraded = true;
            }
            else
            {
                Version curServerVersion = GetServerVersion(serverConfFilePath);
                if (upgradeVersion >= curServerVersion)
                {
                    isVersionUpgraded = true;
                }
            }

            if (isVersionUpgraded)
            {
                string destinationPath = Path.Combine(serviceFilePath, fileName);
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }
                // The delete just before is needed because File.Copy without overwrite throws on
                // an existing target.
                File.Copy(sourcePath, destinationPath);
            }


            string[] array = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).Split(new char[] { System.IO.Path.DirectorySeparatorChar });
            IEnumerable<string> directories = Directory.EnumerateDirectories(array[0] + "\\" + array[1]);

            foreach (string directory in directories)
            {
                string curPath = Path.Combine(directory, array[3], array[4], FENROBEX_DIRECTORY_NAME);
                // Profiles without a FENROBEX folder are skipped.
                if (Directory.Exists(curPath))
                {
                    string curServerConfFilePath = Path.Combine(curPath, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                    Version curServerVersion = GetServerVersion(curServerConfFilePath);

                    isVersionUpgraded = false;
                    if (File.Exists(curServerConfFilePath))
                    {
                        curServerVersion = GetServerVersion(curServerConfFilePath);
                        if (upgradeVersion >= curServerVersion)
                        {
                            isVersionUpgraded = true;
                        }
                    }
                    else
                    {
                        isVersionUpgraded = true;
                    }

                    // Per-user copies are only deleted here, and this method copies nothing back
                    // into the profiles.
                    if (isVersionUpgraded)
                    {
                        string curDestinationPath = Path.Combine(curPath, fileName);
                        if (File.Exists(curDestinationPath))
                        {
                            File.Delete(curDestinationPath);
                        }
                    }
                }
            }
        }
        #endregion


        internal static string GetAppDataFENROBEX()
        {
            string appdataFENROBEX = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME);
            return appdataFENROBEX;
        }

        private static void CopyNotExistsFiles(string mainDirectory, string upgradeDirectory)
        {
            // Creating the destination first lets the copy loop run on a first install.
            if (!Directory.Exists(upgradeDirectory))
            {
                Directory.CreateDirectory(upgradeDirectory);
            }
            // Only top-level files are considered, and existing destination files are never
            // overwritten. For example, source {a, b} and destination {a} copies only b.
            string[] mainFiles = Directory.GetFiles(mainDirectory);
            foreach (string mainFile in mainFiles)
            {
                FileInfo fi = new FileInfo(mainFile);
                string destinationPath = Path.Combine(upgradeDirectory, fi.Name);
                if (!File.Exists(destinationPath))
                {
                    File.Copy(Path.Combine(mainDirectory, fi.Name), destinationPath);
                }
            }
        }

        private static void DeleteSomeOldFiles(string upgradeDirectory, Dictionary<Version, List<string>> versionToFilesToDeleteMap, Version serverVersion)
        {
            // Each key is a version whose listed files are removed when the key is at or above the
            // installed serverVersion. For example, installed 3.0 with keys 2.5, 3.0 and 3.1
            // deletes the files of 3.0 and 3.1 and keeps those of 2.5. Files already absent are
            // skipped.
            foreach (KeyValuePair<Version, List<string>> kvPair in versionToFilesToDeleteMap)
            {
                if (kvPair.Key >= serverVersion)
                {
                    foreach (string fileName in kvPair.Value)
                    {
                        string filePath = Path.Combine(upgradeDirectory, fileName);
                        if (File.Exists(filePath))
                        {
                            File.Delete(filePath);
                        }
                    }
                }
            }
        }


        public static Version GetServerVersion(string configurationFilePath)
        {
            // Starting at 0.0 means a missing file, missing element or XML error yields 0.0, which
            // compares at or below every version.
            Version returnValue = new Version();
            if (File.Exists(configurationFilePath))
            {
                System.Xml.XmlTextReader xReader = null;
                try
                {
                    xReader = new System.Xml.XmlTextReader(configurationFilePath);
                    // With a null resolver, external entities and DTD references are not fetched
                    // while reading.
                    xReader.XmlResolver = null;
                    while (xReader.Read())
                    {
                        xReader.MoveToElement();
                        // Every ServerVersion element is parsed, so the last one in the document
                        // wins. An unparsable value makes TryParse set returnValue to null, and
                        // that null is returned.
                        if (xReader.Name == "ServerVersion")
                        {
                            Version.TryParse(xReader.ReadElementString(), out returnValue);
                        }
                    }
                }
                catch { }
                finally
                {
                    if (xReader != null)
                    {
                        xReader.Close();
                    }
                }
            }
            return returnValue;
        }

        internal static Version GetLocalServerVersion(string directoryPath, out string configurationFilePath)
        {
            // The out path is set before the existence check, so it is filled on every return.
            configurationFilePath = Path.Combine(directoryPath, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
            if (!File.Exists(configurationFilePath))
            {
                // Unlike GetServerVersion, a missing file or element gives null here. Malformed
                // XML or version text throws instead of being swallowed.
                return null;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(configurationFilePath);

            // The tag name is the enum member's name, ServerVersion, and only the first match is
            // used.
            var configurationNodes = doc.GetElementsByTagName(FENROBEX.Data.Network.Certificate.Enums.ConfsEnum.ServerVersion.ToString());
            if (configurationNodes != null && 0 < configurationNodes.Count)
            {
                return new Version(configurationNodes[0].InnerText);
            }

            return null;
        }

        /// <summary>
        /// Reads ServerVersion from the current user's FENROBEXLocal.config with the same 0.0
        /// default and error handling as GetServerVersion.
        /// </summary>
        public static Version GetLocalServerVersion()
        {
            string appdataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME);
            string localConfFilePath = Path.Combine(appdataFolder, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
            // The body mirrors GetServerVersion for the current user's local config path,
            // including the null result on unparsable text.
            Version returnValue = new Version();
            if (File.Exists(localConfFilePath))
            {
                System.Xml.XmlTextReader xReader = null;
                try
                {
                    xReader = new System.Xml.XmlTextReader(localConfFilePath);
                    xReader.XmlResolver = null;
                    while (xReader.Read())
                    {
                        xReader.MoveToElement();
                        if (xReader.Name == "ServerVersion")
                        {
                            Version.TryParse(xReader.ReadElementString(), out returnValue);
                        }
                    }
                }
                catch { }
                finally
                {
                    if (xReader != null)
                    {
                        xReader.Close();
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Reads ServerVersion from the machine-wide FENROBEX.config with the same 0.0 default and
        /// error handling as GetServerVersion.
        /// </summary>
        public static Version GetServiceServerVersion()
        {
            string appdataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FENROBEX_DIRECTORY_NAME);
            string localConfFilePath = Path.Combine(appdataFolder, SERVER_CONFIGURATION_FILE_NAME);
            // The body mirrors GetServerVersion for the machine-wide config path, including the
            // null result on unparsable text.
            Version returnValue = new Version();
            if (File.Exists(localConfFilePath))
            {
                System.Xml.XmlTextReader xReader = null;
                try
                {
                    xReader = new System.Xml.XmlTextReader(localConfFilePath);
                    xReader.XmlResolver = null;
                    while (xReader.Read())
                    {
                        xReader.MoveToElement();
                        if (xReader.Name == "ServerVersion")
                        {
                            Version.TryParse(xReader.ReadElementString(), out returnValue);
                        }
                    }
                }
                catch { }
                finally
                {
                    if (xReader != null)
                    {
                        xReader.Close();
                    }
                }
            }
            return returnValue;
        }

        public static void ExtractFile(string setupDirectory, string fileName, bool isService)
        {
            // isService picks the service or the client install folder under setupDirectory. The
            // archive is read from that folder and its entries are written back into it.
            string directory = GetMainDirectory(setupDirectory, isService);
            string packedFile = Path.Combine(directory, fileName);
            // The whole archive is read into memory. Each entry's key is the target file name
            // relative to that folder, and its value is the bytes written.
            foreach (var item in FilesCompressor.ExtractZipData(System.IO.File.ReadAllBytes(packedFile)))
            {
                packedFile = Path.Combine(directory, item.Key);
                // An existing file of the same name is removed first, so extraction replaces
                // earlier files.
                if (File.Exists(packedFile))
                {
                    File.Delete(packedFile);
                }
                File.WriteAllBytes(packedFile, item.Value);
            }
        }

        private static string GetMainDirectory(string setupDirectory, bool isService = false)
        {
            // For example, setupDirectory C:\Setup gives C:\Setup\FENROBEX Sapphire, or
            // C:\Setup\FENROBEXSapphireService for the service.
            string mainDirectory = setupDirectory;
            if (isService)
            {
                mainDirectory = Path.Combine(mainDirectory, MAIN_APP_DIRECTORY_SERVICE);
            }
            else
            {
                mainDirectory = Path.Combine(mainDirectory, MAIN_APP_DIRECTORY);
            }
            return mainDirectory;
        }

        public static void CopyDirectory(string sourceDirectory, string targetDirectory, bool overwrite)
        {
            // Every tree copy in this class goes through here. The third argument is always true,
            // and only overwrite varies.
            DirectoryUtils.DirectoryCopy(sourceDirectory, targetDirectory, true, overwrite);
        }

        public static void UpgradeServiceDirectoryAddOns(string sourcePath, string targetPath, Dictionary<string, Version> sourceAddOnsVersionMap, Dictionary<string, Version> targetAddOnsVersionMap, List<string> addonsToDelete)
        {
            //addons
            string sourceAddOnsDirectory = Path.Combine(sourcePath, ADDONS_DIRECTORY_NAME);
            string targetAddOnsDirectory = Path.Combine(targetPath, ADDONS_DIRECTORY_NAME);

            // Each name in addonsToDelete is combined with the target AddOns folder, so it can be
            // a relative path below it. A missing AddOns folder skips removal.
            if (Directory.Exists(targetAddOnsDirectory))
            {
                RemoveSeletcedAddOns(targetAddOnsDirectory, addonsToDelete);
            }
            // The same maps serve AddOns and AddOnsUI and are keyed by add-on folder name, so a UI
            // folder follows the version of its same-named add-on.
            AddOnesCopyOrOverwriteExistingDirecotry(sourceAddOnsDirectory, targetAddOnsDirectory, sourceAddOnsVersionMap, targetAddOnsVersionMap);

            //addons ui
            string sourceAddOnsUIDirectory = Path.Combine(sourcePath, ADDONSUI_DIRECTORY_NAME);
            string targetAddOnsUIDirectory = Path.Combine(targetPath, ADDONSUI_DIRECTORY_NAME);
            // AddOnsUI gets no removal step, only version-based copying.
            AddOnesCopyOrOverwriteExistingDirecotry(sourceAddOnsUIDirectory, targetAddOnsUIDirectory, sourceAddOnsVersionMap, targetAddOnsVersionMap);
        }

        public static void ScanAddOns(string addonsParentDirectory, MyScanAddons.AssemblyLoader assemblyLoader, ref Dictionary<string, Version> addOnsVersionMap)
        {
            string addonsPath = Path.Combine(addonsParentDirectory, ADDONS_DIRECTORY_NAME);
            // Without an AddOns folder the map is left unchanged.
            if (!Directory.Exists(addonsPath))
            {
                return;
            }
            EventLog.WriteEntry("Application", "ScanAddOns: addonsPath: " + addonsPath, EventLogEntryType.Information, EVENT_VIEWER_CUSTOM_ACTION_ID);

            foreach (string containerTypePath in Directory.GetDirectories(addonsPath))
            {
                // Type folders are matched by the end of their full path. Any other folder, such
                // as Pipeline, is not scanned, so its add-ons get no version entry.
                if (containerTypePath.EndsWith("Converters"))
                {
                    ScanAddonsGroup(containerTypePath, "Converter.dll", assemblyLoader, ref addOnsVersionMap);
                }
                else if (containerTypePath.EndsWith("Gateway"))
                {
                    ScanAddonsGroup(containerTypePath, "Gateway.dll", assemblyLoader, ref addOnsVersionMap);
                }
                else if (containerTypePath.EndsWith("Tasks"))
                {
                    ScanTaskAddons(containerTypePath, "Task.dll", assemblyLoader, ref addOnsVersionMap);
                }
            }

        }

        private static void ScanAddonsGroup(string directory, string postfixToSearch, MyScanAddons.AssemblyLoader assemblyLoader, ref Dictionary<string, Version> addOnsVersionMap)
        {
            foreach (string addOnDir in Directory.GetDirectories(directory))
            {
                // The first file ending in the suffix is taken. Directory.GetFiles has no
                // guaranteed order, so with several matches the pick is not fixed. Folders without
                // a match are skipped.
                IEnumerable<string> files = Directory.GetFiles(addOnDir).Where(f => f.EndsWith(postfixToSearch));
                if (0 < files.Count())
                {
                    string pathToDll = files.First();
                    assemblyLoader.LoadAssembly(pathToDll);
                    assemblyLoader.AddAddOnVersion(pathToDll, addOnDir, ref addOnsVersionMap);
                }
            }
        }

        private static void ScanTaskAddons(string directory, string postfixToSearch, MyScanAddons.AssemblyLoader assemblyLoader, ref Dictionary<string, Version> addOnsVersionMap)
        {
            foreach (string addOnDir in Directory.GetDirectories(directory))
            {
                string[] allPath = Directory.GetFiles(addOnDir);
                IEnumerable<string> files = allPath.Where(f => f.EndsWith(postfixToSearch));
                if (1 < files.Count()) // account for common dll
                {
                    // Contains checks the whole path, so every match with Common anywhere in it is
                    // dropped. For example, XTask.dll and CommonTask.dll leave XTask.dll. If all
                    // matches contain Common, the folder yields no entry.
                    files = files.Where(x => !(x.Contains("Common")));
                }
                else
                {
                    //network type is not "tasks" so search for "Tasks"
                    IEnumerable<string> secondTry = allPath.Where(f => f.EndsWith("Tasks.dll"));
                    // A name ending in Tasks.dll does not end in Task.dll, so it is only found
                    // here. When present, it replaces even a single Task.dll match. With neither
                    // kind, files stays empty and nothing is recorded.
                    if (0 < secondTry.Count())
                    {
                        files = secondTry;
                    }
                }
                if (0 < files.Count())
                {
                    string pathToDll = files.First();
                    assemblyLoader.LoadAssembly(pathToDll);
                    assemblyLoader.AddAddOnVersion(pathToDll, addOnDir, ref addOnsVersionMap);
                }
            }
        }

        private static bool IsAddonItem(Type t)
        {
            // True only for concrete classes implementing IAddOnVersion; interfaces and abstract
            // types are excluded.
            Type addOnClass = typeof(IAddOnVersion);
            return t.IsClass && !t.IsAbstract && addOnClass.IsAssignableFrom(t);
        }

        public static void AddOnesCopyOrOverwriteExistingDirecotry(string sourceDirectory, string targetDirectory, Dictionary<string, Version> sourceAddOnsVersionMap, Dictionary<string, Version> targetAddOnsVersionMap)
        {
            // An existing target is merged add-on by add-on, while a missing target is copied as
            // one whole tree.
            if (Directory.Exists(targetDirectory))
            {
                DirectoryInfo sourceDir = new DirectoryInfo(sourceDirectory);
                foreach (DirectoryInfo addOnType in sourceDir.GetDirectories())
                {
                    if (addOnType.Name.Equals("Pipeline"))
                    {
                        string targetPipelineDirectory = Path.Combine(targetDirectory, addOnType.Name);
                        // With a source version map, an existing Pipeline folder is left entirely
                        // untouched. Without one, Pipeline add-ons are replaced like the rest.
                        if (sourceAddOnsVersionMap != null && Directory.Exists(targetPipelineDirectory))
                        {
                            continue;
                        }
                    }

                    // Only add-ons present in the source are visited, so add-ons that exist only
                    // in the target survive.
                    foreach (DirectoryInfo addOn in addOnType.GetDirectories())
                    {
                        string destDir;
                        destDir = Path.Combine(targetDirectory, addOnType.Name, addOn.Name);

                        // With both maps and both versions known, an add-on is replaced only when
                        // the target is strictly older: 2.0 against 2.1 is replaced, while 2.1
                        // against 2.1 or a newer target is kept. If either version is unknown it
                        // is replaced, and without both maps every add-on is replaced.
                        if (sourceAddOnsVersionMap != null && targetAddOnsVersionMap != null)
                        {
                            Version newAddOnVersion, existAddOnVersion;
                            bool isAddOnSourceVersionExists = sourceAddOnsVersionMap.TryGetValue(addOn.Name, out newAddOnVersion);
                            bool isAddOnTargetVersionExists = targetAddOnsVersionMap.TryGetValue(addOn.Name, out existAddOnVersion);
                            if (isAddOnSourceVersionExists && isAddOnTargetVersionExists)
                            {
                                if (existAddOnVersion < newAddOnVersion)
                                {
                                    EventLog.WriteEntry("Application", $"addon: {addOn.Name}, source version: {newAddOnVersion}, target version {existAddOnVersion} need to replace addon!", EventLogEntryType.Information, EVENT_VIEWER_ADDON_REPLACE);
                                    CopyAddOnDirectory(addOn.FullName, destDir);
                                }
                            }
                            else
                            {
                                EventLog.WriteEntry("Application", $"addon: {addOn.Name}, isAddOnSourceVersionExists: {isAddOnSourceVersionExists}, isAddOnTargetVersionExists: {isAddOnTargetVersionExists} need to replace addon!", EventLogEntryType.Warning, EVENT_VIEWER_ADDON_REPLACE);
                                CopyAddOnDirectory(addOn.FullName, destDir);
                            }
                        }
                        else
                        {
                            CopyAddOnDirectory(addOn.FullName, destDir);
                        }
                    }
                }
            }
            else
            {
                EventLog.WriteEntry("Application", "CopyDirectory: sourceDirectory: " + sourceDirectory + ", targetDirectory: " + targetDirectory, EventLogEntryType.Information, EVENT_VIEWER_CUSTOM_ACTION_ID);
                CopyDirectory(sourceDirectory, targetDirectory, true);
            }
        }

        private static void CopyAddOnDirectory(string sourcePath, string targetPath)
        {
            // A failed delete is retried after 5 seconds. The third failure is logged and
            // rethrown, which stops the whole add-on copy.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    if (Directory.Exists(targetPath))
                    {
                        Directory.Delete(targetPath, true);
                    }
                }
                catch (Exception ex)
                {
                    EventLog.WriteEntry(CUSTOM_ACTIONS_EVENT_LOG, $"Exception in delete AddOn try {i}, sourceDirectory: {sourcePath} targetDirectory: {targetPath} {ex}", EventLogEntryType.Error, EVENT_VIEWER_ID);
                    if (i == (3 - 1))
                    {
                        throw ex;
                    }
                    Thread.Sleep(5000);
                    continue;
                }
                // Leaves the retry loop after the first successful delete.
                break;
            }
            try
            {
                // A copy failure is logged but not rethrown, so the caller moves on to the next
                // add-on and this target may be left missing or partly copied.
                CopyDirectory(sourcePath, targetPath, true);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(CUSTOM_ACTIONS_EVENT_LOG, "Exception in CopyDirectory AddOn, sourceDirectory: " + sourcePath + " targetDirectory: " + targetPath + "  " + ex.ToString(), EventLogEntryType.Error, EVENT_VIEWER_ID);
            }
        }


        internal static bool IsRunningFromSetup(string runningInDirectory)
        {
            // The default-files folder marks a setup location, and its existence is the whole
            // test.
            string checkForAddOnsPath = Path.Combine(runningInDirectory, FENROBEX_IN_PROGRAM_FILES);
            if (!Directory.Exists(checkForAddOnsPath))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike the public overload, this one replaces every add-on without version checks and
        /// skips no Pipeline folder. Its retry and error handling match CopyAddOnDirectory, but it
        /// logs under the custom-action event ID.
        /// </summary>
        private static void AddOnesCopyOrOverwriteExistingDirecotry(string sourceDirectory, string targetDirectory)
        {
            if (Directory.Exists(targetDirectory))
            {
                DirectoryInfo sourceDir = new DirectoryInfo(sourceDirectory);
                foreach (DirectoryInfo addOnType in sourceDir.GetDirectories())
                {
                    foreach (DirectoryInfo addOn in addOnType.GetDirectories())
                    {
                        string destDir = null;

                        destDir = Path.Combine(targetDirectory, addOnType.Name, addOn.Name);

                        for (int i = 0; i < 3; i++)
                        {
                            try
                            {
                                if (Directory.Exists(destDir))
                                {
                                    Directory.Delete(destDir, true);
                                }
                            }
                            catch (Exception ex)
                            {
                                EventLog.WriteEntry(CUSTOM_ACTIONS_EVENT_LOG, $"Exception in delete AddOn custom action try {i}, sourceDirectory: {sourceDirectory} targetDirectory: {targetDirectory} inner source: {addOn.FullName} inner Target: {destDir} {ex}", EventLogEntryType.Error, EVENT_VIEWER_CUSTOM_ACTION_ID);
                                if (i == (3 - 1))
                                {
                                    throw ex;
                                }
                                Thread.Sleep(5000);
                                continue;
                            }
                            break;
                        }
                        try
                        {
                            CopyDirectory(addOn.FullName, destDir, true);
                        }
                        catch (Exception ex)
                        {
                            EventLog.WriteEntry(CUSTOM_ACTIONS_EVENT_LOG, "Exception in CopyDirectory AddOn custom action, sourceDirectory: " + addOn.FullName + " targetDirectory: " + destDir + "  " + ex.ToString(), EventLogEntryType.Error, EVENT_VIEWER_CUSTOM_ACTION_ID);
                        }
                    }
                }
            }
            else
            {
                CopyDirectory(sourceDirectory, targetDirectory, true);
            }
        }

        private static void RemoveSeletcedAddOns(string targetDirectory, List<string> addonsToDelete)
        {
            // delete addons
            if (addonsToDelete != null)
            {
                foreach (string addonName in addonsToDelete)
                {
                    string destDir = Path.Combine(targetDirectory, addonName);
                    if (Directory.Exists(destDir))
                    {
                        try
                        {
                            Directory.Delete(destDir, true);
                        }
                        catch (Exception ex)
                        {
                            EventLog.WriteEntry("Application", "Exception in Delete AddOns custom action: " + destDir + " " + ex.Message, EventLogEntryType.Error, EVENT_VIEWER_CUSTOM_ACTION_ID);
                        }
                    }
                }
            }
        }


        public static bool IsUpgradeCustomConfigurationsNeededApplication(string setupDirectory, string fileName, string targetFENROBEXDirectory, out string originalFilePath, out string updateFilePath, out Version serverVersion)
        {
            // The default is read directly from setupDirectory\FENROBEX_Default_Files, without the
            // FENROBEX Sapphire subfolder that GetMainDirectory adds elsewhere.
            originalFilePath = Path.Combine(setupDirectory, FENROBEX_IN_PROGRAM_FILES, fileName);
            serverVersion = null;
            updateFilePath = Path.Combine(targetFENROBEXDirectory, fileName);
            // For a missing target, the default is copied and false is returned because there is
            // nothing to merge; serverVersion stays null.
            if (!File.Exists(updateFilePath))
            {
                File.Copy(originalFilePath, updateFilePath);
                return false;
            }
            string serverConfigurationFileName;
            // The config is chosen by location: a target under CommonApplicationData uses the
            // machine-wide FENROBEX.config, and any other target uses FENROBEXLocal.config.
            // Contains is case-sensitive.
            if (targetFENROBEXDirectory.Contains(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)))
            {
                serverConfigurationFileName = Path.Combine(targetFENROBEXDirectory, SERVER_CONFIGURATION_FILE_NAME);
            }
            else
            {
                serverConfigurationFileName = Path.Combine(targetFENROBEXDirectory, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
            }
            // When the chosen config is missing, serverVersion stays null. Otherwise it holds what
            // GetServerVersion read, which is 0.0 when the element is absent or null when its text
            // is unparsable, and true is returned either way.
            if (File.Exists(serverConfigurationFileName))
            {
                serverVersion = GetServerVersion(serverConfigurationFileName);
            }
            return true;
        }

        #endregion
    }
}

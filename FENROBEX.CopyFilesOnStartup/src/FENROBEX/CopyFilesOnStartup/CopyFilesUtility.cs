/*
 * Upgrades the per-unit XML files under the user's FENROBEX folder, for two folders:
 * UnitsConfiguration and UnitParameters. Each public Upgrade method first calls
 * CopyFilesUtility.DeleteUserDirectoryIfRequired, whose boolean result decides whether the merge
 * step runs. It then calls AddFilesThatNotExistsToAppData with a version-keyed list of file names.
 * When existing files are kept, each default file from the install's FENROBEX_Default_Files folder
 * is merged into the user file of the same name: default entries the user file lacks are added,
 * entries listed for older installed versions are removed, and the file is rewritten only if
 * something changed. Failures go to the Windows Application event log.
 */
using Microsoft.Win32;
using CopyFilesOnStartup;
using FENROBEX.AddOn.Views.Version;
using FENROBEX.Data.Configurations.ConfigurationGroups;
using FENROBEX.PQZxml;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace FENROBEX.CopyFilesOnStartup
{
    /// <summary>
    /// Handles the UnitsConfiguration folder; all members are static, so no instance state is
    /// shared between calls.
    /// </summary>
    public class UpgradeUnitConfigurations
    {
        public const string MAIN_APP_DIRECTORY = "FENROBEX Sapphire";
        public const string FENROBEX_DIRECTORY = "FENROBEX";
        private const string FENROBEX_IN_PROGRAM_FILES = "FENROBEX_Default_Files";
        /// <summary>
        /// Relative path joined both under the install's default-files folder and under BaseDir;
        /// the backslash separator ties it to Windows paths.
        /// </summary>
        public const string CONFIGURATION_DIRECTORY_NAME = @"Configurations\UnitsConfiguration";
        /// <summary>
        /// File names used as keys of the removal table; lookups use the dictionary's default
        /// ordinal comparison against FileInfo.Name, so case and the .xml extension must match
        /// exactly.
        /// </summary>
        private const string G4_FIX_FILE_NAME = "G4_Fix.xml";
        private const string COMMON_FILE_NAME = "Common.xml";
        private const string SEL_FILE_NAME = "SEL735.xml";
        private const string Modbus_FILE_NAME = "Modbus.xml";
        private const string Kron_FILE_NAME = "Kron.xml";
        private const string G5_FILE_NAME = "G5.xml";
        private const string G5_AUTO_FETCH_FILE_NAME = "G5_Auto_Fetch_Data.xml";
        private const string G3_FILE_NAME = "G3.xml";
        private const string PURE_3_PHASE = "Pure_3_Phase.xml";
        private const string PURE_SINGLE_PHASE = "Pure_Single_Phase.xml";
        private const string PURE_SINGLE_PHASE_VOLTAGE_ONLY = "Pure_Single_Phase_Only_Voltage.xml";

        /// <summary>
        /// Passed as the version threshold to DeleteUserDirectoryIfRequired; how it is compared
        /// happens inside that method.
        /// </summary>
        public static readonly Version UPGRADE_SERVER_VERSION = new Version(1, 0, 0, 82);
        /// <summary>
        /// Upper bound, exclusive, for deleting the Pure configuration files; see the check in
        /// UpgradeClientUnitConfigurations.
        /// </summary>
        public static readonly Version UPGRADE_PURE_CONFIGURATIONS = new Version(1, 0, 2, 1);
        /// <summary>
        /// Version-keyed lists of file names, handed unchanged with the local version to
        /// AddFilesThatNotExistsToAppData.
        /// </summary>
        public static readonly Dictionary<Version, List<string>> FILES_TO_DELETE = new Dictionary<Version, List<string>>
        {
            { new Version(1,0,4,29), new List<string>{"Investigate.xml", "Investigate_Comtrade.xml", "Investigate_PQDIF.xml", "Investigate_PQZ.xml", "Investigate_PQZ_Pure.xml", "Investigate_PQZ_Server.xml", "Investigate_PQZIP.xml", "Investigate_Tubitak.xml", "TestIEC.xml", "Pure_3_Phase.xml", "Common.xml", "BMR.xml" } },
            { new Version(1,0,5,10), new List <string> { "G3.xml", "BMR.xml"} }
        };

        /// <summary>
        /// In development (SCADA_ENV equals "development") this is the FENROBEX folder in the bin
        /// folder next to the nearest .sln file; otherwise it is the FENROBEX folder under the
        /// roaming application data.
        /// </summary>
        public static string BaseDir
        {
            get
            {
                string appEnv = Environment.GetEnvironmentVariable("SCADA_ENV");
                // The match is exact and case-sensitive, so "Development" or an unset variable
                // selects the roaming application data path.
                if (!string.IsNullOrEmpty(appEnv) && (appEnv == "development"))
                {
                    // The solution folder is found by walking up from the process's current
                    // directory until a folder holding a .sln file is reached.
                    return Path.Combine(TryGetSolutionDirectoryInfo().FullName, "bin", FENROBEX_DIRECTORY);
                }

                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY);
            }
        }

        /// <summary>
        /// Runs the delete check, the Pure file cleanup, the copy of missing defaults and the merge
        /// in that order, and returns true only if none of them throws.
        /// </summary>
        public static bool UpgradeClientUnitConfigurations(string mainAppSourceDirectory, bool isFromCustomAction, string appDataFENROBEXDirectory = null, Version localVersion = null)
        {
            try
            {
                // Its result is kept and decides below whether existing user files are merged with
                // the defaults or left to the copy step alone.
                bool deleteExistsFiles = CopyFilesUtility.DeleteUserDirectoryIfRequired(appDataFENROBEXDirectory, CONFIGURATION_DIRECTORY_NAME, UPGRADE_SERVER_VERSION, localVersion, false);

                // Built from BaseDir, so when SCADA_ENV is development the cleanup and merge act
                // on the solution's bin folder instead of application data.
                var replacePath = Path.Combine(BaseDir, CONFIGURATION_DIRECTORY_NAME);
                if(localVersion != null && localVersion < UPGRADE_PURE_CONFIGURATIONS)
                {
                    DeletePuresConfigurations(replacePath);
                }

                CopyFilesUtility.AddFilesThatNotExistsToAppData(mainAppSourceDirectory, CONFIGURATION_DIRECTORY_NAME, deleteExistsFiles, FILES_TO_DELETE, localVersion);

                // When deleteExistsFiles is true the merge is skipped entirely.
                if (!deleteExistsFiles)
                {
                    string sourcePath = Path.Combine(mainAppSourceDirectory, FENROBEX_IN_PROGRAM_FILES, CONFIGURATION_DIRECTORY_NAME);
                    UpgradeNotExistsConfigurationsAndRemoveNotNeededConfigurations(replacePath, sourcePath, localVersion);
                }

            }
            catch (Exception ex)
            {
                // Any exception from the steps above, including one thrown while merging a single
                // file, ends the whole upgrade here; the caller only sees false.
                EventLog.WriteEntry("Application", $"Exception in configurations UnitsConfiguration custom action: {ex.Message}", EventLogEntryType.Error, 1024);
                return false;
            }

            return true;
        }




        /// <summary>
        /// Merges each default configuration file into the user file of the same name; parsing and
        /// writing use PQZxmlReader and PQZxmlWriter, and any exception propagates to the caller.
        /// </summary>
        public static void UpgradeNotExistsConfigurationsAndRemoveNotNeededConfigurations(string replacePath, string sourcePath, Version localServerVersion)
        {
            // Receives the reader's message of every read; each read overwrites it.
            string _langIndicator = null;
            // The removal table is rebuilt on every call, so edits to it take effect without any
            // cached state.
            Dictionary<Version, Dictionary<string, List<string>>> removeConfigurations = BuildConfigurationThatWeNeedeToRemove();

            // Snapshot of the user folder taken once; Directory.GetFiles throws if replacePath
            // does not exist.
            var confFilesNameToDelete = Directory.GetFiles(replacePath);
            foreach (var sourceFilePath in Directory.GetFiles(sourcePath))
            {
                var sourceFileName = new FileInfo(sourceFilePath).Name;
                foreach (var currentConfillePath in confFilesNameToDelete)
                {
                    var currentConfFileName = new FileInfo(currentConfillePath).Name;
                    // Ordinal, case-sensitive name match; a default file with no user counterpart,
                    // or the reverse, is not touched here.
                    if (sourceFileName == currentConfFileName)
                    {
                        // The default stream stays open until the possible rewrite below has
                        // finished, while the user file's read stream is closed before it is
                        // reopened for writing.
                        using (var defaultFileStream = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
                        {
                            bool isFileChanged = false;
                            List<ConfigurationOfUnit> currentConfigurations;
                            using (var currentFileStream = new FileStream(currentConfillePath, FileMode.Open, FileAccess.Read))
                            {
                                var defaultConfigurations = PQZxmlReader.BuildUnitConfiguration(defaultFileStream, out _langIndicator);
                                currentConfigurations = PQZxmlReader.BuildUnitConfiguration(currentFileStream, out _langIndicator);



                                //start
                                foreach (var removeItem in removeConfigurations)
                                {
                                    if (removeItem.Key >= localServerVersion)
                                    {
                                        if (removeItem.Value.TryGetValue(currentConfFileName, out List<string> removeConfigs))
                                        {
                                            // Keys such as "Pure_Single_Phase.xml" include the .xml
                                            // extension, as FileInfo.Name does.
                                            if(currentConfFileName == PURE_SINGLE_PHASE)
                                                EventLog.WriteEntry("Application", $"UnitsConfiguration custom action first conf to remove: {removeConfigs[0]}", EventLogEntryType.Warning, 1024);

                                            // Entries are matched on their ParameterCode against
                                            // the list for this file; RemoveAll returns how many
                                            // were dropped, which marks the file as changed.
                                            var removeCount = currentConfigurations.RemoveAll(p => removeConfigs.Contains(p.configurationAndValue.ConfigurationParameter.ParameterCode));
                                            if (currentConfFileName == PURE_SINGLE_PHASE)
                                                EventLog.WriteEntry("Application", $"UnitsConfiguration custom action num of conf to remove: {removeCount}", EventLogEntryType.Warning, 1024);
                                            if (0 < removeCount)
                                            {
                                                isFileChanged = true;
                                            }
                                        }
                                    }
                                }



                                // Runs after the removals, so a code still present in the default
                                // file is added back; Contains relies on ConfigurationOfUnit's own
                                // equality.
                                foreach (var defaultConfig in defaultConfigurations)
                                {
                                    if (!currentConfigurations.Contains(defaultConfig))
                                    {
                                        currentConfigurations.Add(defaultConfig);
                                        isFileChanged = true;
                                    }
                                }
                            }
                            //end using. writing to file

                            if (isFileChanged)
                            {
                                // FileMode.Create truncates the existing file, so no trailing
                                // bytes of the old file stay after the written data.
                                using (var stream = new FileStream(currentConfillePath, FileMode.Create, FileAccess.Write))
                                {
                                    // Writes the whole merged list, in its current order:
                                    // surviving user entries first, newly added defaults after
                                    // them.
                                    PQZxmlWriter.WriteUnitConfigurations(currentConfigurations, stream);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the four listed files when present; File.Exists returns false for a missing
        /// folder, so an absent folder causes no exception here.
        /// </summary>
        public static void DeletePuresConfigurations(string unitCOnfigurationPath)
        {
            var file = Path.Combine(unitCOnfigurationPath, "Pure_Single_Phase.xml");
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            file = Path.Combine(unitCOnfigurationPath, "Pure_Single_Phase_Only_Voltage.xml");
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            file = Path.Combine(unitCOnfigurationPath, "Pure_3_Phase.xml");
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            file = Path.Combine(unitCOnfigurationPath, "Investigate_PQZ_Pure.xml");
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Builds the version-keyed removal table; it currently holds a single version entry.
        /// </summary>
        private static Dictionary<Version, Dictionary<string, List<string>>> BuildConfigurationThatWeNeedeToRemove()
        {
            var removeConfigurations = new Dictionary<Version, Dictionary<string, List<string>>>();
            AddConfsToRemoveTillVersion(removeConfigurations, new Version(1, 0, 5, 2));

            return removeConfigurations;
        }

        /// <summary>
        /// Adds one entry for version, mapping each file name to the parameter codes to remove; a
        /// second call with the same version, or a repeated file name, makes Dictionary.Add throw.
        /// </summary>
        private static void AddConfsToRemoveTillVersion(Dictionary<Version, Dictionary<string, List<string>>> removeConfigurations, Version version)
        {
            Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
            removeConfigurations.Add(version, dict);
            //G4 Configurations
            dict.Add(G4_FIX_FILE_NAME, new List<string>());
            dict[G4_FIX_FILE_NAME].Add("GATEWAY_CODE");
            dict[G4_FIX_FILE_NAME].Add("STD_MODBUS_GATEWAY_PORT");
            dict[G4_FIX_FILE_NAME].Add("STD_GATEWAY_SLAVE_ID");
            dict[G4_FIX_FILE_NAME].Add("MODBUS_GATEWAY_MAPPING_CODES");

            //sel configurations
            dict.Add(SEL_FILE_NAME, new List<string>());
            dict[SEL_FILE_NAME].Add("STD_DEVICE_WEBSITE_PORT");
            dict[SEL_FILE_NAME].Add("STD_TIME_BETWEEN_FETCH_INSTANT_DATA_USING_SUMMARY_BUILDER_IN_SECONDS");
            dict[SEL_FILE_NAME].Add("STD_IEC61850_GATEWAY_PORT");

            //modbus configurations
            dict.Add(Modbus_FILE_NAME, new List<string>());
            dict[Modbus_FILE_NAME].Add("STD_TIME_BETWEEN_FETCH_INSTANT_DATA_USING_SUMMARY_BUILDER_IN_SECONDS");

            //kron configurations
            dict.Add(Kron_FILE_NAME, new List<string>());
            dict[Kron_FILE_NAME].Add("STD_TIME_BETWEEN_FETCH_INSTANT_DATA_USING_SUMMARY_BUILDER_IN_SECONDS");

            //G5 configurations
            dict.Add(G5_FILE_NAME, new List<string>());
            dict[G5_FILE_NAME].Add("STD_TIME_BETWEEN_FETCH_INSTANT_DATA_USING_SUMMARY_BUILDER_IN_SECONDS");
            dict[G5_FILE_NAME].Add("STD_FETCH_DATA_METHOD_TYPE");
            dict[G5_FILE_NAME].Add("STD_DEVICE_ENABLE_SECURE_COMMUNICATION");
            dict[G5_FILE_NAME].Add("STD_VALIDATE_CERTIFICATE_AUTHORITY");

            //G3 configurations
            dict.Add(G3_FILE_NAME, new List<string>());
            dict[G3_FILE_NAME].Add("STD_TIME_BETWEEN_FETCH_INSTANT_DATA_USING_SUMMARY_BUILDER_IN_SECONDS");

            //Common configurations
            dict.Add(COMMON_FILE_NAME, new List<string>());
            dict[COMMON_FILE_NAME].Add("STD_COMPONENT_CONFIGURATION_UPDATE_PASSWORD");
            dict[COMMON_FILE_NAME].Add("STD_COMPONENT_CONFIGURATION_UPDATE_USER_NAME");
            dict[COMMON_FILE_NAME].Add("STD_COMPONENT_CONFIGURATION_UPDATE_PATH");
            dict[COMMON_FILE_NAME].Add("STD_COMPONENT_CONFIGURATION_UPDATE_PORT");
            dict[COMMON_FILE_NAME].Add("STD_COMPONENT_CONFIGURATION_UPDATE_IP");
            dict[COMMON_FILE_NAME].Add("STD_COMPONENT_CONFIGURATION_UPDATE_CONNECTION_TYPE");
            dict[COMMON_FILE_NAME].Add("STD_COMPONENT_UPGRADE_PASSWORD");
            dict[COMMON_FILE_NAME].Add("STD_COMPONENT_UPGRADE_USER_NAME");
            dict[COMMON_FILE_NAME].Add("STD_COMPONENT_UPGRADE_PATH");
            dict[COMMON_FILE_NAME].Add("STD_COMPONENT_UPGRADE_PORT");
            dict[COMMON_FILE_NAME].Add("STD_COMPONENT_UPGRADE_IP");
            dict[COMMON_FILE_NAME].Add("STD_COMPONENT_UPGRADE_CONNECTION_TYPE");

            //Pure single phase configurations
            var files = new List<string>() { PURE_SINGLE_PHASE, PURE_SINGLE_PHASE_VOLTAGE_ONLY };
            // Both Pure single-phase files get the same list of codes.
            for (int i = 0; i < files.Count; i++)
            {
                var file = files[i];
                dict.Add(file, new List<string>());
                dict[file].Add("STD_ENABLE_DATA_ACQUISITION");
                dict[file].Add("STD_DEVICE_WEBSITE_PORT");
                dict[file].Add("STD_FETCH_DATA_METHOD_TYPE");
                dict[file].Add("STD_FILE_DOWNLOAD_ENABLE");
                dict[file].Add("STD_DEVICE_IP");
                dict[file].Add("STD_FILE_FETCHER_FTP_PORT");
                dict[file].Add("STD_FILE_PROCESS_BINARY_OVERLAP_USE_NEWEST");
                dict[file].Add("STD_FILE_DOWNLOAD_IS_LIMIT_TIME_RANGE");
                dict[file].Add("STD_FILE_DOWNLOAD_TIME_RANGE_START");
                dict[file].Add("STD_FILE_DOWNLOAD_TIME_RANGE_END");
                dict[file].Add("STD_TIME_BETWEEN_SCANS_IN_MINUTES");
                dict[file].Add("STD_COMPONENT_BACKUP_FILES");
                dict[file].Add("STD_COMPONENT_BACKUP_FILES_DIRECTORY");
                dict[file].Add("STD_COMPONENT_BACKUP_FILES_DIRECTORY_MAX_SIZE_IN_MB");
                dict[file].Add("STD_LIMIT_DOWNLOAD_SCHEDULE_ENABLE");
                dict[file].Add("STD_LIMIT_DOWNLOAD_SCHEDULE");
                dict[file].Add("STD_DEVICE_USER_NAME");
                dict[file].Add("STD_DEVICE_PASSWORD");
                dict[file].Add("STD_FILE_FETCHER_FTP_USER_NAME");
                dict[file].Add("STD_FILE_FETCHER_FTP_PASSWORD");
                dict[file].Add("STD_FILE_DOWNLOAD_DIRECTORY_PATH");
                dict[file].Add("STD_FETCHING_DATA_IS_SUPPORT_MULTIPLE_FTP_CONNECTIONS");
                dict[file].Add("GATEWAY_CODE");
                dict[file].Add("STD_PQZ_GATEWAY_PORT");
                dict[file].Add("STD_COMPONENT_UPGRADE_IP");
                dict[file].Add("STD_COMPONENT_UPGRADE_PORT");
                dict[file].Add("STD_COMPONENT_UPGRADE_PATH");
                dict[file].Add("STD_COMPONENT_UPGRADE_USER_NAME");
                dict[file].Add("STD_COMPONENT_UPGRADE_PASSWORD");
                dict[file].Add("STD_COMPONENT_CONFIGURATION_UPDATE_IP");
                dict[file].Add("STD_COMPONENT_CONFIGURATION_UPDATE_PORT");
                dict[file].Add("STD_COMPONENT_CONFIGURATION_UPDATE_PATH");
                dict[file].Add("STD_COMPONENT_CONFIGURATION_UPDATE_USER_NAME");
                dict[file].Add("STD_COMPONENT_CONFIGURATION_UPDATE_PASSWORD");
                dict[file].Add("STD_VALIDATE_CERTIFICATE_AUTHORITY");
            }

            //3 Phase
            files = new List<string>() { G5_AUTO_FETCH_FILE_NAME, PURE_3_PHASE };
            // These two files only drop the certificate validation setting.
            for (int i = 0; i < files.Count; i++)
            {
                var file = files[i];
                dict.Add(file, new List<string>());
                dict[file].Add("STD_VALIDATE_CERTIFICATE_AUTHORITY");
            }
        }

        /// <summary>
        /// Returns the first folder, starting from currentPath or the current directory, that
        /// contains a .sln file, or null when no ancestor has one.
        /// </summary>
        private static DirectoryInfo TryGetSolutionDirectoryInfo(string currentPath = null)
        {
            var directory = new DirectoryInfo(
                currentPath ?? Directory.GetCurrentDirectory());
            while (directory != null && !directory.GetFiles("*.sln").Any())
                directory = directory.Parent;
            return directory;
        }
    }

    /// <summary>
    /// Handles the UnitParameters folder with the same steps as the configuration upgrade, but
    /// merges parameter lists and catches failures per file.
    /// </summary>
    public class UpgradeUnitParameters
    {
        public const string MAIN_APP_DIRECTORY = "FENROBEX Sapphire";
        public const string FENROBEX_DIRECTORY = "FENROBEX";
        private const string FENROBEX_IN_PROGRAM_FILES = "FENROBEX_Default_Files";
        public const string CONFIGURATION_DIRECTORY_NAME = @"Configurations\UnitParameters";

        /// <summary>
        /// Passed as the version threshold to DeleteUserDirectoryIfRequired.
        /// </summary>
        public static readonly Version UPGRADE_SERVER_VERSION = new Version(1,0,1,8);
        /// <summary>
        /// File names passed with the local version to AddFilesThatNotExistsToAppData.
        /// </summary>
        public static readonly Dictionary<Version, List<string>> DELETE_UNIT_PARAMETERS = new Dictionary<Version, List<string>>
        {
            { new Version(1,0,4,29), new List<string>{"Pure_3_Phase", "Investigate_PQZIP.xml", "Investigate_PQZ_Server.xml", "Investigate_PQZ_Pure.xml", "Investigate_PQZ.xml", "Investigate_PQDIF_For_Binary.xml", "Investigate_PQDIF.xml", "Investigate_Comtrade.xml", "Pure_Single_Phase", "Pure_Single_Phase_Only_Voltage", "BMR.xml"} }
        };
        /// <summary>
        /// Parameter names removed from user files when the key version is at or above the
        /// installed version; they are compared to ParameterName with exact string equality.
        /// </summary>
        private static readonly Dictionary<Version, List<string>> PARAMETERS_TO_DELETE = new Dictionary<Version, List<string>>
        {
            { new Version(1,0,4,29), new List<string>{"STD_IL15_BHCYC_CH_#", "STD_IL30_BHCYC_CH_#", "STD_TDD15_BHCYC_CH_#", "STD_TDD30_BHCYC_CH_#"} }
        };

        /// <summary>
        /// Returns false after logging with event id 1025 if any step throws; per-file merge
        /// failures are caught further down and do not reach this catch.
        /// </summary>
        public static bool UpgradeClientUnitParameters(string mainAppDirectory, bool isFromCustomAction, string appDataFENROBEXDirectory = null, Version localVersion = null)
        {
            try
            {
                bool deleteExistsFiles = CopyFilesUtility.DeleteUserDirectoryIfRequired(appDataFENROBEXDirectory, CONFIGURATION_DIRECTORY_NAME, UPGRADE_SERVER_VERSION, localVersion, false);

                CopyFilesUtility.AddFilesThatNotExistsToAppData(mainAppDirectory, CONFIGURATION_DIRECTORY_NAME, deleteExistsFiles, DELETE_UNIT_PARAMETERS, localVersion);

                if (!deleteExistsFiles)
                {
                    // Built from roaming application data directly, not from BaseDir, so SCADA_ENV
                    // does not change this target folder.
                    var replacePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY, CONFIGURATION_DIRECTORY_NAME);
                    var sourcePath = mainAppDirectory;
                    sourcePath = Path.Combine(sourcePath, FENROBEX_IN_PROGRAM_FILES, CONFIGURATION_DIRECTORY_NAME);
                    UpdateUnitParameters(replacePath, sourcePath, localVersion);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Application", $"Exception in configurations UnitParameters custom action: {ex.Message}", EventLogEntryType.Error, 1025);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Merges default parameter files into same-named user files; unlike the configuration
        /// merge, a failure on one pair is logged and the loop moves on to the next file.
        /// </summary>
        public static void UpdateUnitParameters(string replacePath, string sourcePath, Version localVersion)
        {
            var confFilesNameToDelete = Directory.GetFiles(replacePath);
            foreach (var sourceFilePath in Directory.GetFiles(sourcePath))
            {
                var sourceFileName = new FileInfo(sourceFilePath).Name;
                foreach (var currentConfillePath in confFilesNameToDelete)
                {
                    // Scoped to one file pair, so a parse or write error on one file leaves the
                    // others to be processed.
                    try
                    {
                        var currentConfFileName = new FileInfo(currentConfillePath).Name;
                        if (sourceFileName == currentConfFileName)
                        {
                            using (var defaultFileStream = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
                            {
                                bool isFileChanged = false;
                                List<Data.Measurements.ParameterOfUnit.ParameterOfUnit> currentParamsOfUnit;
                                using (var currentFileStream = new FileStream(currentConfillePath, FileMode.Open, FileAccess.Read))
                                {
                                    var defaultParamsOfUnit = FENROBEX.Data.Measurements.ParameterOfUnit.ParameterOfUnitUtils.ReadParameterOfUnits(defaultFileStream);
                                    currentParamsOfUnit = FENROBEX.Data.Measurements.ParameterOfUnit.ParameterOfUnitUtils.ReadParameterOfUnits(currentFileStream);
                                    // Defaults are added first, using ParameterOfUnit's equality
                                    // for Contains.
                                    foreach (var defaultConfig in defaultParamsOfUnit)
                                    {
                                        if (!currentParamsOfUnit.Contains(defaultConfig))
                                        {
                                            currentParamsOfUnit.Add(defaultConfig);
                                            isFileChanged = true;
                                        }
                                    }


                                    {
                                        foreach (var deletePrmOfLocalVer in PARAMETERS_TO_DELETE)
                                        {
                                            if (deletePrmOfLocalVer.Key >= localVersion)
                                            {
                                                foreach (var prmsToDel in deletePrmOfLocalVer.Value)
                                                {
                                                    if (currentParamsOfUnit.RemoveAll(p => p.ParameterName.Equals(prmsToDel)) > 0)
                                                    {
                                                        isFileChanged = true;
                                                    }
                                                }
                                            }                                             
                                        }
                                    }
                                }


                                if (isFileChanged)
                                {
                                    // The existing file is removed and then recreated, so the file
                                    // holds only the merged list.
                                    if(File.Exists(currentConfillePath))
                                    {
                                        File.Delete(currentConfillePath);
                                    }
                                    using (var stream = new FileStream(currentConfillePath, FileMode.Create, FileAccess.Write))
                                    {
                                        Data.Measurements.ParameterOfUnit.ParameterOfUnitUtils.WriteParammeterOfUnits(currentParamsOfUnit, stream);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs under event id 1024 with the source file name, then continues with
                        // the next candidate.
                        EventLog.WriteEntry("Application", $"Fail to update parameters of :  {sourceFileName}. Exception in configurations UnitsConfiguration custom action: {ex.Message}", EventLogEntryType.Error, 1024);
                    }
                }
            }
        }
    }
}

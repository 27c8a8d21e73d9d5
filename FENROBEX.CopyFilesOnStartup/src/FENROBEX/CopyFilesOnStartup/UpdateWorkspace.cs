/*
 * Patches the client workspace file under the FENROBEX base folder when the local server version
 * is at or below a fixed threshold. BaseDir picks the folder from an environment variable.
 * UpdateClientWorkspace takes the version from its argument or, if none is given, from the local
 * config file, and then applies fixed text replacements. Any exception is logged to the
 * Application event log, and the method returns false instead of throwing.
 */
using CopyFilesOnStartup;
using System;
using System.IO;
using System.Linq;

namespace FENROBEX.CopyFilesOnStartup
{
    public class UpdateWorkspace
    {
        public const string FENROBEX_DIRECTORY_NAME = @"FENROBEX";
        public const string FENROBEX_CLIENT_WORKSPACE_NAME = @"FENROBEXClient.wrs";
        public const string LOCAL_SERVER_CONFIGURATION_FILE_NAME = @"FENROBEXLocal.config";
        public static readonly Version UPGRADE_SERVER_VERSION = new Version(1, 0, 2, 24);

        /// <summary>
        /// With SCADA_ENV set to "development" the base is the FENROBEX folder in the "bin" folder
        /// next to the nearest solution file; otherwise it is the roaming application data
        /// FENROBEX folder.
        /// </summary>
        public static string BaseDir
        {
            get
            {
                // Only the exact value "development" selects the solution-relative folder; any
                // other or missing value falls through to roaming AppData.
                string s = Environment.GetEnvironmentVariable("SCADA_ENV");
                if (!string.IsNullOrEmpty(s) && s == "development")
                {
                    // The search starts at the current working directory, so the result depends on
                    // where the process was started.
                    var slnInfo = TryGetSolutionDirectoryInfo();
                    return Path.Combine(slnInfo.FullName, "bin", FENROBEX_DIRECTORY_NAME);
                }

                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FENROBEX_DIRECTORY_NAME);

            }
        }

        /// <summary>
        /// Returns true when no exception occurred, including when the folder or the workspace file
        /// is missing and nothing is changed.
        /// </summary>
        public static bool UpdateClientWorkspace(Version localVersion = null)
        {
            try
            {
                string appDataFENROBEXDirectory = BaseDir;
                if (Directory.Exists(appDataFENROBEXDirectory))
                {
                    string clientWorkspaceFile = Path.Combine(appDataFENROBEXDirectory, FENROBEX_CLIENT_WORKSPACE_NAME);

                    // Stays false when the config file is absent and no version was passed, so the
                    // workspace is then left untouched.
                    bool isNeedUpdate = false; //need to update only if local version <= UPGRADE_SERVER_VERSION
                    if (localVersion == null)
                    {
                        string localServerConfigurationFile = Path.Combine(appDataFENROBEXDirectory, LOCAL_SERVER_CONFIGURATION_FILE_NAME);
                        Version localServerVersion = null;
                        if (File.Exists(localServerConfigurationFile))
                        {
                            localServerVersion = CopyFilesUtility.GetServerVersion(localServerConfigurationFile);
                            if (UpdateWorkspace.UPGRADE_SERVER_VERSION >= localServerVersion)
                            {
                                isNeedUpdate = true;
                            }
                        }
                    }
                    else if (UpdateWorkspace.UPGRADE_SERVER_VERSION >= localVersion)
                    {
                        isNeedUpdate = true;
                    }

                    // The workspace file must already exist; it is never created here.
                    if (File.Exists(clientWorkspaceFile) && isNeedUpdate)
                    {
                        string fileText = File.ReadAllText(clientWorkspaceFile);
                        // Each replace matches an exact literal, so text with different spacing or
                        // attribute order is left unchanged.
                        fileText = fileText.Replace("<DebugLogLevel>Info</DebugLogLevel>", "<DebugLogLevel>Error</DebugLogLevel>");

                        // Both older check-version link forms are redirected to the same newer
                        // link, so running the patch twice gives the same result.
                        fileText = fileText.Replace("<CheckNewVersionLink URL=\"https://support.vendor.example/files/version/identify.xml\" />", "<CheckNewVersionLink URL=\"https://support.vendor.example/files/version/identify_3.xml\" />");
                        fileText = fileText.Replace("<CheckNewVersionLink URL=\"https://support.vendor.example/files/version/identify_2.xml\" />", "<CheckNewVersionLink URL=\"https://support.vendor.example/files/version/identify_3.xml\" />");

                        fileText = fileText.Replace("<DownloadNewVersionLink URL=\"https://support.vendor.example/files/releases/sapphire setup.zip\" />", "<DownloadNewVersionLink URL=\"https://downloads.vendor.example/Sapphire_Setup.zip\" />");
                        File.WriteAllText(clientWorkspaceFile, fileText);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, with event ID 1024.
                System.Diagnostics.EventLog.WriteEntry("Application", $"Exception in ClientWorkspace custom action: {ex.Message}", System.Diagnostics.EventLogEntryType.Error, 1024);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks up from the given path, or else from the current directory, until it reaches a
        /// directory that directly holds a .sln file. It returns null after passing the root.
        /// </summary>
        private static DirectoryInfo TryGetSolutionDirectoryInfo(string currentPath = null)
        {
            var directory = new DirectoryInfo(
                currentPath ?? Directory.GetCurrentDirectory());
            // GetFiles here checks only the directory itself, not its subfolders.
            while (directory != null && !directory.GetFiles("*.sln").Any())
            {
                directory = directory.Parent;
            }

            return directory;
        }
    }
}

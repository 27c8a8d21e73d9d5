/*
 * Refreshes the Configurations\Filters folder in the user's data. The folder may be deleted based
 * on the local version, and files missing from the user copy are then added from the application
 * directory.
 */
using CopyFilesOnStartup;
using System;
using System.Diagnostics;

namespace FENROBEX.CopyFilesOnStartup
{
    public class UpgradeFilters
    {
        public const string CONFIGURATION_DIRECTORY_NAME = @"Configurations\Filters";
        /// <summary>
        /// Version threshold that DeleteUserDirectoryIfRequired compares with the local version.
        /// </summary>
        public static readonly Version UPGRADE_SERVER_VERSION = new Version(1, 0, 1, 0);

        /// <summary>
        /// Returns false after logging only the exception message with event ID 1024.
        /// </summary>
        public static bool UpgradeClientFilters(string mainAppSourceDirectory, bool isFromCustomAction, string appDataFENROBEXDirectory = null, Version localVersion = null)
        {
            try
            {
                bool isUserDirectoryDeleted = CopyFilesUtility.DeleteUserDirectoryIfRequired(appDataFENROBEXDirectory, CONFIGURATION_DIRECTORY_NAME, UPGRADE_SERVER_VERSION, localVersion, false);
                // No file-deletion map is passed, but localVersion is still forwarded.
                CopyFilesUtility.AddFilesThatNotExistsToAppData(mainAppSourceDirectory, CONFIGURATION_DIRECTORY_NAME, isUserDirectoryDeleted, null, localVersion);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Application", $"Exception in configurations Filters custom action: {ex.Message}", EventLogEntryType.Error, 1024);
                return false;
            }

            return true;
        }
    }
}

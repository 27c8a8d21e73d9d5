/*
 * Refreshes the Configurations\Icons folder in the user's data. The folder may be deleted based on
 * the local version, and files missing from the user copy are then added from the application
 * directory.
 */
using CopyFilesOnStartup;
using System;
using System.Diagnostics;

namespace FENROBEX.CopyFilesOnStartup
{
    public class UpgradeIcons
    {
        public const string CONFIGURATION_DIRECTORY_NAME = @"Configurations\Icons";
        /// <summary>
        /// Version threshold that DeleteUserDirectoryIfRequired compares with the local version.
        /// </summary>
        public static readonly Version UPGRADE_SERVER_VERSION = new Version(1, 0, 1, 2);

        /// <summary>
        /// Returns false after logging only the exception message with event ID 1024.
        /// </summary>
        public static bool UpgradeClientIcons(string mainAppSourceDirectory, bool isFromCustomAction, string appDataFENROBEXDirectory = null, Version localVersion = null)
        {
            try
            {
                bool isUserDirectoryDeleted = CopyFilesUtility.DeleteUserDirectoryIfRequired(appDataFENROBEXDirectory, CONFIGURATION_DIRECTORY_NAME, UPGRADE_SERVER_VERSION, localVersion, false);
                // Only the deletion result is forwarded; localVersion is not passed to this step.
                CopyFilesUtility.AddFilesThatNotExistsToAppData(mainAppSourceDirectory, CONFIGURATION_DIRECTORY_NAME, isUserDirectoryDeleted);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Application", $"Exception in configurations Icons custom action: {ex.Message}", EventLogEntryType.Error, 1024);
                return false;
            }

            return true;
        }
    }
}

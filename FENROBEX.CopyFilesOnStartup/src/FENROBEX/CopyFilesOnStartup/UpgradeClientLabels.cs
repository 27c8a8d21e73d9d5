/*
 * Refreshes the Labels configuration folder in the user's data. The folder is deleted first when
 * the local version calls for it, and files missing from the user copy are then added from the
 * application directory.
 */
using CopyFilesOnStartup;
using System;
using System.Diagnostics;

namespace FENROBEX.CopyFilesOnStartup
{
    public class UpgradeClientLabels
    {
        public const string CONFIGURATION_DIRECTORY_NAME = @"Configurations\Labels";
        /// <summary>
        /// Version threshold that DeleteUserDirectoryIfRequired compares with the local version.
        /// </summary>
        public static readonly Version UPGRADE_SERVER_VERSION = new Version(1, 0, 0, 59);

        /// <summary>
        /// Returns false after logging any exception. Unlike some sibling upgraders, localVersion
        /// is not passed on to the file-adding step.
        /// </summary>
        public static bool UpgradeLables(string mainAppSourceDirectory, bool isFromCustomAction, string appDataFENROBEXDirectory = null, Version localVersion = null)
        {
            try
            {
                bool isUserDirectoryDeleted = CopyFilesUtility.DeleteUserDirectoryIfRequired(appDataFENROBEXDirectory, CONFIGURATION_DIRECTORY_NAME, UPGRADE_SERVER_VERSION, localVersion, true);
                // The deletion result is passed on so the add step knows whether the user folder
                // was cleared.
                CopyFilesUtility.AddFilesThatNotExistsToAppData(mainAppSourceDirectory, CONFIGURATION_DIRECTORY_NAME, isUserDirectoryDeleted);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Application", $"Exception in configurations Labels custom action: {ex.Message}", EventLogEntryType.Error, 1024);
                return false;
            }

            return true;
        }
    }
}

/*
 * Refreshes the Compliance folder in the user's data. The folder may be deleted based on the local
 * version, and missing files are then added from the application directory, together with a
 * per-version list of files to remove.
 */
using CopyFilesOnStartup;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FENROBEX.CopyFilesOnStartup
{
    public class UpgradeCompliance
    {
        public const string COMPLIANCE_DIRECTORY_NAME = @"Compliance";
        /// <summary>
        /// Version threshold passed to DeleteUserDirectoryIfRequired along with the local version.
        /// </summary>
        public static readonly Version UPGRADE_SERVER_VERSION = new Version(1, 0, 1, 1);
        /// <summary>
        /// Each entry pairs a version with file names; CopyFilesUtility receives the whole map
        /// together with localVersion.
        /// </summary>
        public static readonly Dictionary<Version, List<string>> FILES_TO_DELETE = new Dictionary<Version, List<string>>{
                { new Version(1, 0, 4, 29), new List<string> { "IEEE519DedicatedSystem.xml", "IEEE519GeneralSystem.xml", "IEEE519SpecialApplication.xml" }}};

        /// <summary>
        /// Returns false after logging only the exception message.
        /// </summary>
        public static bool UpgradeClientCompliance(string mainAppSourceDirectory, bool isFromCustomAction, string appDataFENROBEXDirectory = null, Version localVersion = null)
        {
            try
            {
                bool isUserDirectoryDeleted = CopyFilesUtility.DeleteUserDirectoryIfRequired(appDataFENROBEXDirectory, COMPLIANCE_DIRECTORY_NAME, UPGRADE_SERVER_VERSION, localVersion, false);
                // Receives both the deletion result and the version-keyed file list, so it can
                // handle folders that were cleared and folders that were kept.
                CopyFilesUtility.AddFilesThatNotExistsToAppData(mainAppSourceDirectory, COMPLIANCE_DIRECTORY_NAME, isUserDirectoryDeleted, FILES_TO_DELETE, localVersion);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Application", $"Exception in compliance custom action: {ex.Message}", EventLogEntryType.Error, 1024);
                return false;
            }

            return true;
        }
    }
}

/*
 * Refreshes the Events folder in the user's data. The folder may be deleted based on the local
 * version, and missing files are then added from the application directory, together with a
 * version-keyed list of channel files to remove.
 */
using CopyFilesOnStartup;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace FENROBEX.CopyFilesOnStartup
{
    public class UpgradeEvents
    {
        public const string EVENTS_DIRECTORY_NAME = @"Events";
        /// <summary>
        /// Version threshold for DeleteUserDirectoryIfRequired; it equals the first key in
        /// FILES_TO_DELETE.
        /// </summary>
        public static readonly Version UPGRADE_SERVER_VERSION = new Version(1, 0, 0, 79);
        public static readonly Dictionary<Version, List<string>> FILES_TO_DELETE = new Dictionary<Version, List<string>>{
                { new Version(1, 0, 0, 79), new List<string> { "LongCurrentDistortionH0_10_Channels.xml", "LongCurrentDistortionH11_16_Channels.xml",
                        "LongCurrentDistortionH17_22_Channels.xml", "LongCurrentDistortionH23_34_Channels.xml", "LongCurrentDistortionH35_Channels.xml", "LongCurrentDistortionTDD_Channels.xml",
                        "LongCurrentDistortionTHD_Channels.xml"} },
                { new Version(1, 0, 4, 29), new List<string> { "DIP_Channels.xml", "InrushCurrent_Channels.xml"} }
        };

        /// <summary>
        /// Returns false after logging only the exception message with event ID 1024.
        /// </summary>
        public static bool UpgradeClientsEvents(string mainAppSourceDirectory, bool isFromCustomAction, string appDataFENROBEXDirectory = null, Version localVersion = null)
        {
            try
            {
                bool isUserDirectoryDeleted = CopyFilesUtility.DeleteUserDirectoryIfRequired(appDataFENROBEXDirectory, EVENTS_DIRECTORY_NAME, UPGRADE_SERVER_VERSION, localVersion, false);
                CopyFilesUtility.AddFilesThatNotExistsToAppData(mainAppSourceDirectory, EVENTS_DIRECTORY_NAME, isUserDirectoryDeleted, FILES_TO_DELETE, localVersion);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Application", $"Exception in Events custom action: {ex.Message}", EventLogEntryType.Error, 1024);
                return false;
            }

            return true;
        }
    }
}

/*
 * Brings a user's roaming FENROBEX data up to the version shipped with an installation in a custom
 * location. UpgradeUserData compares the setup directory's server version with the AppData copy.
 * When the AppData copy is missing or older, it runs every per-folder upgrader through
 * UpdateUserAppDataFromCustomSetupLocation and then records the new version. Add-ons are copied
 * afterwards in each branch where a setup version was found. Progress text goes to the optional
 * callback, and decisions go to the Application event log.
 */
using CopyFilesOnStartup;
using System;
using System.IO;

namespace FENROBEX.CopyFilesOnStartup
{
    public class UpgardeUserFilesAndAddOns
    {
        public static void UpgradeUserData(Action<string> callback = null)
        {
            // Wraps the callback so that a null callback makes every progress message a no-op.
            Action<string> waitLogAction = delegate (string s) { callback?.Invoke(s); };

            string deviceFENROBEXDir = CopyFilesUtility.GetLocalDirectoryLocation();
            // Returns without doing anything unless CopyFilesUtility accepts the directory as a
            // setup run.
            if (!CopyFilesUtility.IsRunningFromSetup(deviceFENROBEXDir))
                return;

            DirectoryInfo customDirectoryPath = Directory.GetParent(deviceFENROBEXDir);
            string appDataFENROBEXPath = CopyFilesUtility.GetAppDataFENROBEX();
            // The upgrade runs only when the parent of the setup directory is neither the AppData
            // FENROBEX path nor a path ending in AppData\Roaming\FENROBEX. Both comparisons are
            // case-sensitive, so a path that differs only in letter case counts as custom.
            // Example: a parent of D:\Tools\FENROBEX takes this branch.
            if (!appDataFENROBEXPath.Equals(customDirectoryPath.FullName) && !customDirectoryPath.FullName.EndsWith(@"AppData\Roaming\FENROBEX"))
            {
                waitLogAction(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_StartUpdateClientFiles", "Start Updating Client Files"));

                System.Diagnostics.EventLog.WriteEntry("Application", "Custom Setup", System.Diagnostics.EventLogEntryType.Information, 1024);
                string setupLocalServerConfigurationFile;
                // A null result means no usable version was found in the setup directory, and the
                // warning branch below is taken.
                Version setupServerVersion = CopyFilesUtility.GetLocalServerVersion(deviceFENROBEXDir, out setupLocalServerConfigurationFile);
                if (setupServerVersion != null)
                {
                    if (Directory.Exists(appDataFENROBEXPath))
                    {
                        string appDataFENROBEXLocalServerConfigurationFile;
                        Version appDataFENROBEXVersion = CopyFilesUtility.GetLocalServerVersion(appDataFENROBEXPath, out appDataFENROBEXLocalServerConfigurationFile);
                        // A missing AppData version is handled like a fresh copy: null is passed
                        // to the upgraders as the local version.
                        if (appDataFENROBEXVersion == null)
                        {
                            System.Diagnostics.EventLog.WriteEntry("Application", $"Custom Setup: appDataFENROBEXVersion is null, setupServerVersion: {setupServerVersion}, need to copy files!", System.Diagnostics.EventLogEntryType.Information, 1024);

                            waitLogAction(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_StartCopyFiles", "Start copy files"));
                            UpdateUserAppDataFromCustomSetupLocation(deviceFENROBEXDir, appDataFENROBEXPath, appDataFENROBEXVersion);
                            UpdateFENROBEXLocalVersion.UpdateLocalServerVersion(appDataFENROBEXLocalServerConfigurationFile, setupServerVersion);
                        }
                        else if (appDataFENROBEXVersion < setupServerVersion)
                        {
                            System.Diagnostics.EventLog.WriteEntry("Application", $"Custom Setup: appDataFENROBEXVersion: {appDataFENROBEXVersion} setupServerVersion: {setupServerVersion} need to update user files!", System.Diagnostics.EventLogEntryType.Information, 1024);

                            waitLogAction(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_StartCopyFiles", "Start copy files"));
                            UpdateUserAppDataFromCustomSetupLocation(deviceFENROBEXDir, appDataFENROBEXPath, appDataFENROBEXVersion);
                            // The version is written after the copy, so the next start sees the
                            // data as current.
                            UpdateFENROBEXLocalVersion.UpdateLocalServerVersion(appDataFENROBEXLocalServerConfigurationFile, setupServerVersion);
                        }
                        else
                        {
                            System.Diagnostics.EventLog.WriteEntry("Application", $"Custom Setup: appDataFENROBEXVersion: {appDataFENROBEXVersion} setupServerVersion: {setupServerVersion}", System.Diagnostics.EventLogEntryType.Information, 1024);
                        }


                        // Add-ons are checked even when the user files were already current.
                        waitLogAction(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_StartCopyAddOns", "Start copy addons"));
                        // copy add-ons
                        UpgradeAddOns.CopyAddOnsIfNeeded(deviceFENROBEXDir, appDataFENROBEXPath);
                    }
                    else
                    {
                        System.Diagnostics.EventLog.WriteEntry("Application", $"Custom Setup: First Time Run By This User. setupServerVersion: {setupServerVersion} need to copy files!", System.Diagnostics.EventLogEntryType.Information, 1024);
                        waitLogAction(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_StartCopyFiles", "Start copy files"));
                        // The user has no AppData folder yet, so every upgrader runs with a null
                        // local version.
                        UpdateUserAppDataFromCustomSetupLocation(deviceFENROBEXDir, appDataFENROBEXPath, null);
                        UpdateFENROBEXLocalVersion.UpdateLocalServerVersion(setupLocalServerConfigurationFile, setupServerVersion);

                        waitLogAction(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_StartCopyAddOns", "Start copy addons"));
                        // copy add-ons
                        CopyFilesUtility.UpgradeServiceDirectoryAddOns(deviceFENROBEXDir, appDataFENROBEXPath, null, null, UpgradeAddOns.ADD_ONS_TO_DELETE);
                    }
                }
                else
                {
                    System.Diagnostics.EventLog.WriteEntry("Application", "setupServerVersion is null, appDataFENROBEXPath: " + appDataFENROBEXPath + ", customDirectoryPath: " + customDirectoryPath.FullName, System.Diagnostics.EventLogEntryType.Warning, 1024);
                }
            }
            else
            {
                System.Diagnostics.EventLog.WriteEntry("Application", "Default Setup Path", System.Diagnostics.EventLogEntryType.Information, 1024);
            }
        }

        /// <summary>
        /// Runs each folder upgrader in a fixed order, then the custom configuration merge, then
        /// the workspace patch. Each call catches and logs its own exceptions and returns false.
        /// Those results are ignored here, so a failed step still lets the caller raise the stored
        /// version.
        /// </summary>
        private static void UpdateUserAppDataFromCustomSetupLocation(string runningInDirectory, string appDataFENROBEXPath, Version appDataFENROBEXVersion)
        {
            // false is passed as isFromCustomAction to every upgrader that takes it.
            UpgradeUnitParameters.UpgradeClientUnitParameters(runningInDirectory, false, appDataFENROBEXPath, appDataFENROBEXVersion);
            UpgradeUnitConfigurations.UpgradeClientUnitConfigurations(runningInDirectory, false, appDataFENROBEXPath, appDataFENROBEXVersion);
            UpgradeTimeZoneMap.UpgradeClientTimeZoneMap(runningInDirectory, false, appDataFENROBEXPath, appDataFENROBEXVersion);
            UpgradeTags.UpgradeClientTags(runningInDirectory, false, appDataFENROBEXPath, appDataFENROBEXVersion);
            UpgradeProtocolMapping.UpgradeClientProtocolMapping(runningInDirectory, false, appDataFENROBEXPath, appDataFENROBEXVersion);
            UpgradeIcons.UpgradeClientIcons(runningInDirectory, false, appDataFENROBEXPath, appDataFENROBEXVersion);
            UpgradeFilters.UpgradeClientFilters(runningInDirectory, false, appDataFENROBEXPath, appDataFENROBEXVersion);
            UpgradeEvents.UpgradeClientsEvents(runningInDirectory, false, appDataFENROBEXPath, appDataFENROBEXVersion);
            UpgradeCompliance.UpgradeClientCompliance(runningInDirectory, false, appDataFENROBEXPath, appDataFENROBEXVersion);
            UpgradeClientLabels.UpgradeLables(runningInDirectory, false, appDataFENROBEXPath, appDataFENROBEXVersion);
            UpgradeCustomConfiguration.UpgradeClientCustomConfiguration(runningInDirectory, appDataFENROBEXPath);
            // Passing the AppData version makes the workspace patch skip reading the config file,
            // unless that version is null.
            UpdateWorkspace.UpdateClientWorkspace(appDataFENROBEXVersion);
        }

    }
}

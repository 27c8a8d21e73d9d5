/*
 * Merges configuration parameters between two custom configuration XML files located by
 * CopyFilesUtility. UpgradeClientCustomConfiguration decides whether a merge is needed and
 * supplies both paths and the local server version. UpdateCustomConfigurationFile then drops
 * parameter codes listed for old versions from the update file, appends parameters found only in
 * the original file, and rewrites the update file only when something changed.
 */
using CopyFilesOnStartup;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FENROBEX.Data.Configurations;
using FENROBEX.PQZxml;

namespace FENROBEX.CopyFilesOnStartup
{
    public class UpgradeCustomConfiguration
    {
        /// <summary>
        /// A relative file path, despite the constant's name, combined with the source and target
        /// directories by CopyFilesUtility.
        /// </summary>
        public const string CONFIGURATION_DIRECTORY_NAME = @"Configurations\CustomConfiguration.xml";

        public static bool UpgradeClientCustomConfiguration(string mainAppSourceDirectory, string targetDirectory)
        {
            try
            {
                string originalFilePath;
                string updateFilePath;
                Version localServerVersion;
                // Does nothing and returns true when CopyFilesUtility reports that no upgrade is
                // needed.
                if (CopyFilesUtility.IsUpgradeCustomConfigurationsNeededApplication(mainAppSourceDirectory, CONFIGURATION_DIRECTORY_NAME, targetDirectory, out originalFilePath, out updateFilePath, out localServerVersion))
                {
                    UpdateCustomConfigurationFile(originalFilePath, updateFilePath, localServerVersion);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Application", $@"Exception in Configurations\CustomConfiguration custom action: {ex.Message}", EventLogEntryType.Error, 1024);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads both files into lists, applies the removals and then the merge to the update list,
        /// and writes that list back to updateFilePath.
        /// </summary>
        private static void UpdateCustomConfigurationFile(string originalFilePath, string updateFilePath, Version localServerVersion)
        {
            bool isChanged = false;
            // Keys are the highest local versions each removal list applies to.
            Dictionary<Version, List<string>> removeConfigurations = BuildConfigurationThatWeNeedToRemove();

            List<ConfigurationParameterBase> updateConfigurations = new List<ConfigurationParameterBase>();

            // Both files are opened for read only and closed when this block ends, before
            // updateFilePath is reopened for writing below.
            using (FileStream originalFile = new FileStream(originalFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (FileStream updateFile = new FileStream(updateFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                List<ConfigurationParameterBase> originalConfigurations = new List<ConfigurationParameterBase>(PQZxmlReader.ReadConfigurationList(originalFile));
                updateConfigurations = new List<ConfigurationParameterBase>(PQZxmlReader.ReadConfigurationList(updateFile));

                foreach (KeyValuePair<Version, List<string>> removeConfsForServer in removeConfigurations)
                {
                    Version serverVersion = removeConfsForServer.Key;
                    if(localServerVersion != null && serverVersion >= localServerVersion)
                    {
                        var confsToRemove = removeConfsForServer.Value;
                        // Codes are matched by exact, case-sensitive string equality on
                        // ParameterCode.
                        var removedCount = updateConfigurations.RemoveAll(p => confsToRemove.Contains(p.ParameterCode));
                        if (0 < removedCount)
                        {
                            isChanged = true;
                        }
                    }
                }

                // compare and synch new params
                foreach (ConfigurationParameterBase confParam in originalConfigurations)
                {
                    // Contains relies on the equality defined by ConfigurationParameterBase, not
                    // on ParameterCode alone.
                    if (!updateConfigurations.Contains(confParam))
                    {
                        updateConfigurations.Add(confParam);
                        isChanged = true;
                    }
                }
            }
            
            // An unchanged merge leaves the file's bytes and timestamp untouched.
            if (isChanged)
            {
                // update file
                using (FileStream updateFile = new FileStream(updateFilePath, FileMode.Create))
                {
                    PQZxmlWriter.WriteConfigurationParametersListToStream(updateConfigurations,
                        updateFile, false, true, false);
                }
            }
        }

        /// <summary>
        /// Holds one removal list, for 1.0.5.10. Adding a second call with the same version would
        /// throw, because Dictionary.Add rejects duplicate keys.
        /// </summary>
        private static Dictionary<Version, List<string>> BuildConfigurationThatWeNeedToRemove()
        {
            Dictionary<Version, List<string>> removeConfigurations = new Dictionary<Version, List<string>>();
            AddConfsToRemoveTillVersion(removeConfigurations, new Version(1, 0, 5, 10));

            return removeConfigurations;
        }

        private static void AddConfsToRemoveTillVersion(Dictionary<Version, List<string>> removeConfigurations, Version version)
        {
            List<string> toRemove = new List<string>();
            // The list is stored before it is filled; since the dictionary holds the same list
            // object, the 56 codes added below are visible through it.
            removeConfigurations.Add(version, toRemove);

            toRemove.Add("G3_ALARM_STATUS");
            toRemove.Add("G3_GROUP_STATUS");
            toRemove.Add("G3_CONTROL_MODE");
            toRemove.Add("G3_CONTROL_MODE_DEVICE_CONFIGURATIONS");
            toRemove.Add("G3_TEST_STATUS");
            toRemove.Add("G3_FAULT_STATUS");
            toRemove.Add("G3_CAPACITORS_ENABLED");
            toRemove.Add("G3_UPSTREAM_COMPENSATION");
            toRemove.Add("G3_ACTIVE_PHASES");
            toRemove.Add("G3_Error7_Mode");
            toRemove.Add("G3_Error7_Mode_DEVICE_CONFIGURATIONS");
            toRemove.Add("G3_GroupArrangement");
            toRemove.Add("G3_WelderControl");
            toRemove.Add("G3_Inverse_IMain");
            toRemove.Add("G3_Operation_mode");
            toRemove.Add("G3_Operation_mode_GENERAL");
            toRemove.Add("G3_Scan_mode");
            toRemove.Add("G3_Installation_completed");
            toRemove.Add("G3_Installation_completed_DEVICE_CONFIGURATIONS");
            toRemove.Add("G3_Error3_disable");
            toRemove.Add("G3_Error3_disable_DEVICE_CONFIGURATIONS");
            toRemove.Add("G3_Error3_disable_DEVICE_CONFIGURATIONS_SYSTEM_STRUCTURE_SUMMARY");
            toRemove.Add("G3_Error5_disable");
            toRemove.Add("G3_Error5_disable_DEVICE_CONFIGURATIONS");
            toRemove.Add("G3_Error6_status");
            toRemove.Add("G3_Main_Feeder_type");
            toRemove.Add("G3_MV_Measurements_option");
            toRemove.Add("G3_MCT_type");
            toRemove.Add("G3_Im1");
            toRemove.Add("G3_Im2");
            toRemove.Add("G3_Im3");
            toRemove.Add("G3_Ic1");
            toRemove.Add("G3_Ic2");
            toRemove.Add("G3_Ic3");
            toRemove.Add("G3_Error10_Mode");
            toRemove.Add("G3_Error10_Mode_DEVICE_CONFIGURATIONS");
            toRemove.Add("G3_ControlThreshold");
            toRemove.Add("G3_CompensationMode");
            toRemove.Add("G3_CompensationMode_DEVICE_CONFIGURATIONS");
            toRemove.Add("G3_COMPENSATION_LOAD_SHARING");
            toRemove.Add("G3_COMPENSATION_LOAD_SHARING_DEVICE_CONFIGURATIONS");
            toRemove.Add("G3_Inhibit_signal_enable");
            toRemove.Add("G3_Inhibit_signal_enable_DEVICE_CONFIGURATIONS");
            toRemove.Add("G3_Inhibit_signal_enable_DEVICE_CONFIGURATIONS_SITE_INSTALLATION");
            toRemove.Add("G3_CONTROL_OPERATION_MODE");
            toRemove.Add("G3_CONTROL_OPERATION_MODE_GENERAL");
            toRemove.Add("G3_PrimaryV_cntrl_Enable");
            toRemove.Add("G3_AuxPF_Enable");
            toRemove.Add("G3_AuxPF_Enable_SET");
            toRemove.Add("G3_StarVar_kVArLimitMode");
            toRemove.Add("G3_CONTROL_OPERATION_MODE_SET");
            toRemove.Add("G3_CAPACITOR_CONNECTION");
            toRemove.Add("G3_CAPACITOR_CONNECTION_U_MODEL");
            toRemove.Add("G3_Sampling_Configuration");
            toRemove.Add("G3_TargetUpdateFaultAction");
            toRemove.Add("G3_TargetUpdateFaultAction_SET");
        }
    }
}

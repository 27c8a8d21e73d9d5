/*
 * Two installer custom actions upgrade unit configuration files, one for the client install and
 * one for the service data folder. Each pulls paths and versions from the shared Utility helpers
 * and passes them to UpgradeUnitConfigurations. Any exception is written to the Windows event log
 * and returned to the installer as a failure.
 */
using System;
using System.IO;
using System.Diagnostics;
using Microsoft.Deployment.WindowsInstaller;
using FENROBEX.CopyFilesOnStartup;
using CustomActionCommon;

namespace UpgradeUnitConfigurationsCustomAction
{
    public class CustomActions
    {
        /// <summary>
        /// Resolves the main install directory and the local server version. The same call also
        /// returns the service configuration path through its out parameter, and all three are
        /// passed to the client upgrade.
        /// </summary>
        [CustomAction]
        public static ActionResult UpgradeClientUnitConfigurations(Session session)
        {
            string serviceConfigsFullPath;

            session.Log("Begin UpgradeTemplates");

            try
            {
                string mainDirectory = Utility.GetMainDirectory(session);
                Version  localServerVersion = Utility.GetLocalServerVersion(session, out serviceConfigsFullPath);

                UpgradeUnitConfigurations.UpgradeClientUnitConfigurations(mainDirectory, true, serviceConfigsFullPath, localServerVersion);
            }
            catch (Exception ex)
            {
                // The exception text goes to the Application event log with event id 1024 rather
                // than to the session log.
                EventLog.WriteEntry("Application", string.Format("Exception in configurations UnitsConfiguration custom action: {0}", ex), EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        /// <summary>
        /// Works on the shared UnitsConfiguration folder under CommonApplicationData.
        /// </summary>
        [CustomAction]
        public static ActionResult UpgradeServiceUnitConfigurations(Session session)
        {
            session.Log("Begin UpgradeTemplates");

            string updateConfigurationsDirectoryPath;
            Version serviceServerConfigurationsVersion = null;
            try
            {
                updateConfigurationsDirectoryPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"FENROBEX\Configurations\UnitsConfiguration");

                // Pure configurations are deleted first, only when the installed service is older
                // than UPGRADE_PURE_CONFIGURATIONS.
                if (Utility.GetServiceServerVersion() < UpgradeUnitConfigurations.UPGRADE_PURE_CONFIGURATIONS)
                {
                    UpgradeUnitConfigurations.DeletePuresConfigurations(updateConfigurationsDirectoryPath);
                }

                // When UpgradeServiceDirectory returns false, the folder is reconciled with the
                // local default configurations instead, using the version it reported through its
                // out parameter.
                if (!Utility.UpgradeServiceDirectory(session, @"Configurations\UnitsConfiguration", UpgradeUnitConfigurations.UPGRADE_SERVER_VERSION, false, UpgradeUnitConfigurations.FILES_TO_DELETE, out serviceServerConfigurationsVersion))
                {
                    string newConfigurationsDirectory = Utility.GetLocalDefaultConfsDirectory(session);
                    newConfigurationsDirectory = Path.Combine(newConfigurationsDirectory, @"Configurations\UnitsConfiguration");
                    UpgradeUnitConfigurations.UpgradeNotExistsConfigurationsAndRemoveNotNeededConfigurations(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"FENROBEX\Configurations\UnitsConfiguration"), newConfigurationsDirectory, serviceServerConfigurationsVersion);
                }
            }
            catch (Exception ex)
            {
                // Handled as in the client action, but logged under the MsiInstaller source.
                EventLog.WriteEntry("MsiInstaller", string.Format("Exception in configurations UnitsConfiguration custom action: {0}", ex), EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }
    }
}

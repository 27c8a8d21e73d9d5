/*
 * Two Windows Installer custom actions each resolve a source directory and a configuration
 * directory and pass both to one shared upgrade routine. The client action pairs the product's
 * main directory with per-user application data. The service action pairs the local installation
 * directory with shared application data. Exceptions are written to the Windows event log and
 * reported as a failed action.
 */
using CustomActionCommon;
using Microsoft.Deployment.WindowsInstaller;
using FENROBEX.CopyFilesOnStartup;
using System;
using System.Diagnostics;

namespace UpgradeCustomConfigurationCustomActions
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult UpgradeClientCustomConfiguration(Session session)
        {
            session.Log("Begin UpgradeCustomConfiguration");
            try
            {
                //Get the directory that the product is being installed in.
                string mainDirectory = CustomActionCommon.Utility.GetMainDirectory(session, false);

                //Get the path where the user-specific configuration should be located.
                string configDirectory = CustomActionCommon.Utility.GetFENROBEXUserAppData();

                UpgradeCustomConfiguration.UpgradeClientCustomConfiguration(mainDirectory, configDirectory);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, as an error with event ID 1024, in the
                // event log rather than the installer session log.
                EventLog.WriteEntry("Application", "Exception in Configurations\\CustomConfiguration custom action: " + ex.Message, EventLogEntryType.Error, 1024);
                // Returning Failure tells Windows Installer the action failed, which normally
                // aborts the installation.
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult UpgradeServiceCustomConfiguration(Session session)
        {
            session.Log("Begin UpgradeCustomConfiguration");
            try
            {
                //Get the local directory of the installation.
                string mainDirectory = CustomActionCommon.Utility.GetLocalDirectoryLocation(session);

                //Get the path where the shared configuration should be located.
                string configDirectory = CustomActionCommon.Utility.GetFENROBEXCommonAppData();

                // Both actions call the same upgrade method, so only the two directories differ.
                UpgradeCustomConfiguration.UpgradeClientCustomConfiguration(mainDirectory, configDirectory);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("MsiInstaller", "Exception in Configurations\\CustomConfiguration custom action: " + ex.Message, EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }
    }
}

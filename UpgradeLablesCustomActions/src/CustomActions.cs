/*
 * Two Windows Installer custom actions upgrade label configuration, one for the client and one for
 * the service. Each logs its start to the installer session and hands the work to shared helpers.
 * Any exception is written to the Windows event log and returned as a Failure result.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Diagnostics;

namespace UpgradeLablesCustomActions
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult UpgradeClientLables(Session session)
        {
            session.Log("Begin UpgradeLables");
            string exceptionOut;
            try
            {
                string tableExportLocation = CustomActionCommon.Utility.GetMainDirectory(session, false);
                // The out string filled by the version lookup is not checked here; it is passed
                // unchanged to the label upgrade.
                var localServerVersion = CustomActionCommon.Utility.GetLocalServerVersion(session, out exceptionOut);
                FENROBEX.CopyFilesOnStartup.UpgradeClientLabels.UpgradeLables(tableExportLocation, true, exceptionOut, localServerVersion);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, with event id 1024, and not its stack
                // trace.
                EventLog.WriteEntry("Application", "Exception in configurations Labels custom action: " + ex.Message, EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult UpgradeServiceLables(Session session)
        {
            session.Log("Begin UpgradeLables");
            Version previousVersion;
            try
            {
                // The service variant upgrades the Configurations\Labels subfolder, built with the
                // platform path separator, and uses the version constant taken from the
                // client-label upgrader.
                CustomActionCommon.Utility.UpgradeServiceDirectory(session, System.IO.Path.Combine("Configurations", "Labels"), FENROBEX.CopyFilesOnStartup.UpgradeClientLabels.UPGRADE_SERVER_VERSION, true, null, out previousVersion);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("MsiInstaller", "Exception in configurations Labels custom action: " + ex.Message, EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }
    }
}

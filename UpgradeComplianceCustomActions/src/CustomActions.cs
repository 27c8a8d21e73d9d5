/*
 * Two Windows Installer custom actions run compliance upgrades, one for the client and one for the
 * service. Each reports an exception by writing its message to the Windows event log and returning
 * Failure, so the installer treats the action as failed rather than stopping on an unhandled
 * error.
 */
using CustomActionCommon;
using Microsoft.Deployment.WindowsInstaller;
using FENROBEX.CopyFilesOnStartup;
using System;
using System.Diagnostics;

namespace UpgradeComplianceCustomActions
    {
    public class CustomActions
        {
        [CustomAction]
        public static ActionResult UpgradeClientCompliance(Session session)
            {
            session.Log("Begin UpgradCompliance");
            string localCalypsoVersion;
            try
                {
                string mainDir = Utility.GetMainDirectory(session);
                // Also fills localCalypsoVersion through the out parameter. Both versions and the
                // main directory then go to the client compliance upgrade.
                var localServerVersion = Utility.GetLocalServerVersion(session, out localCalypsoVersion);
                UpgradeCompliance.UpgradeClientCompliance(mainDir, true, localCalypsoVersion, localServerVersion);
                }
            catch (Exception e)
                {
                // Logs only the exception message, under the "Application" source with event id
                // 1024.
                EventLog.WriteEntry("Application", "Exception in compliance custom action: " + e.Message, EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
                }

            return ActionResult.Success;
            }

        [CustomAction]
        public static ActionResult UpgradeServiceCompliance(Session session)
            {
            session.Log("Begin UpgradCompliance");
            Version localVersion;
            try
                {
                // Delegates the service upgrade, passing "Compliance" with the server version and
                // file-deletion list constants from UpgradeCompliance.
                Utility.UpgradeServiceDirectory(session, "Compliance", UpgradeCompliance.UPGRADE_SERVER_VERSION, false, UpgradeCompliance.FILES_TO_DELETE, out localVersion);
                }
            catch (Exception e)
                {
                // Same reporting as the client action, but under the "MsiInstaller" source.
                EventLog.WriteEntry("MsiInstaller", "Exception in compliance custom action: " + e.Message, EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
                }

            return ActionResult.Success;
            }
        }
    }

/*
 * Two Windows Installer custom actions upgrade tag configurations, one for the client install and
 * one for the service. Each logs to the installer session, hands the work to shared helpers, and
 * turns any exception into an error event-log entry and a Failure result.
 */
using Microsoft.Deployment.WindowsInstaller;
using FENROBEX.CopyFilesOnStartup;
using System;
using System.Diagnostics;
using CustomActionCommon;

namespace UpgradeTagsCustomActions
{
    public class CustomActions
    {        
        [CustomAction]
        public static ActionResult UpgradeClientTags(Session session)
        {
            session.Log("Begin UpgradeTags");

            string previousVersion = null;
            try
            {
                var mainFolder = Utility.GetMainDirectory(session, false);                
                // The version is returned both as a Version and, through the out parameter, as the
                // raw string; both go to the client upgrade.
                Version previousInstalledClientVersion = Utility.GetLocalServerVersion(session, out previousVersion);

                UpgradeTags.UpgradeClientTags(mainFolder, isFromCustomAction: true, previousVersion, previousInstalledClientVersion);
            }
            catch (Exception ex)
            {
                // Only the message is logged, under the Application source, with event id 1024.
                EventLog.WriteEntry("Application",
                        "Exception in configurations Tags custom action: " + ex.Message,
                        EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult UpgradeServiceTags(Session session)
        {
            session.Log("Begin UpgradeTags");
            Version previousVersion = null;
            try
            {
                // The folder is given relative to the service directory.
                Utility.UpgradeServiceDirectory(session, "Configurations\\Tags", UpgradeTags.UPGRADE_SERVER_VERSION, false, null, out previousVersion);
            }
            catch (Exception ex)
            {
                // This action logs under the MsiInstaller source rather than Application.
                EventLog.WriteEntry("MsiInstaller",
                        "Exception in configurations Tags custom action: " + ex.Message,
                        EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }
    }
}

/*
 * Windows Installer custom actions that upgrade icon files, one for the client's main directory
 * and one for the service's icon configuration directory. Each action logs its start to the
 * installer session and hands the work to shared helpers. Any exception is caught, written as an
 * Error entry to the Windows event log, and reported to the installer as a failed action.
 */
using CustomActionCommon;
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;

namespace UpgradeIconsCustomActions
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult UpgradeClientIcons(Session session)
        {
            session.Log("Begin UpgradeIcons");

            try
            {
                string log;
                string mainDirectory = Utility.GetMainDirectory(session, false);
                // The log text from reading the server version is passed on to the client icon
                // upgrade.
                Version currentVersion = Utility.GetLocalServerVersion(session, out log);

                /// Client
                FENROBEX.CopyFilesOnStartup.UpgradeIcons.UpgradeClientIcons(mainDirectory, true, log, currentVersion);       
            }
            catch (Exception e)
            {
                System.Diagnostics.EventLog.WriteEntry("Application", "Exception in UpgradeIcons custom action: " + e.Message, System.Diagnostics.EventLogEntryType.Error, 1024);
                // Returning Failure instead of rethrowing lets the installer handle the error.
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult UpgradeServiceIcons(Session session)
        {
            session.Log("Begin UpgradeIcons");

            Version oldVersion;
            try
            {
                // The relative path Configurations\Icons and the icon upgrader's server version
                // constant are passed to the shared directory upgrade.
                Utility.UpgradeServiceDirectory(session, Path.Combine("Configurations", "Icons"), FENROBEX.CopyFilesOnStartup.UpgradeIcons.UPGRADE_SERVER_VERSION, false, null, out oldVersion);
            }
            catch (Exception e)
            {
                System.Diagnostics.EventLog.WriteEntry("MsiInstaller", "Exception in configurations ProtocolMapping custom action: " + e.Message, System.Diagnostics.EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }
    }
}

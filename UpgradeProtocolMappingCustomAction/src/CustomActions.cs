/*
 * Windows Installer custom actions that upgrade protocol mapping configuration, one for the client
 * install and one for the service install. Each logs a start message to the installer session and
 * hands the work to shared helpers. Any exception is written to the Windows event log as an error
 * with event ID 1024 and returned as Failure; otherwise the action returns Success.
 */
using System;
using System.Diagnostics;
using Microsoft.Deployment.WindowsInstaller;
using UpgradeProtocolMappingCustomAction;

namespace UpgradeProtocolMappingCustomAction
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult UpgradeClientProtocolMapping(Session session)
        {
            session.Log("Begin UpgradeProtocolMapping");
            string localServerVersionFile = null;
            try
            {
                string mainDirectory = CustomActionCommon.Utility.GetMainDirectory(session);
                // The out parameter fills localServerVersionFile, which is passed to the upgrade
                // call together with the version read here.
                Version clientVersion = CustomActionCommon.Utility.GetLocalServerVersion(session, out localServerVersionFile);
                FENROBEX.CopyFilesOnStartup.UpgradeProtocolMapping.UpgradeClientProtocolMapping(
                    mainDirectory,
                    true,
                    localServerVersionFile,
                    clientVersion);
            }
            catch (Exception ex)
            {
                // The client action writes under the "Application" source, while the service
                // action below uses "MsiInstaller".
                EventLog.WriteEntry("Application", "Exception in configurations ProtocolMapping custom action: " + ex.Message,
                    EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }
        [CustomAction]
        public static ActionResult UpgradeServiceProtocolMapping(Session session)
        {
            session.Log("Begin UpgradeProtocolMapping");
            Version serverVersion;
            try
            {
                // The relative "Configurations\\ProtocolMapping" path and the
                // UPGRADE_SERVER_VERSION constant are passed to the shared directory upgrade
                // helper.
                CustomActionCommon.Utility.UpgradeServiceDirectory(session,
                    "Configurations\\ProtocolMapping",
                    FENROBEX.CopyFilesOnStartup.UpgradeProtocolMapping.UPGRADE_SERVER_VERSION,
                    true,
                    null,
                    out serverVersion);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("MsiInstaller", "Exception in configurations ProtocolMapping custom action: " + ex.Message,
                    EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }
    }
}

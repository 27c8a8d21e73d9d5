/*
 * Windows Installer custom actions that upgrade the Events component, one for clients and one for
 * the service directory. Each logs a start message to the installer session and hands the work to
 * shared helpers. Any exception becomes an event log error with ID 1024 and an
 * ActionResult.Failure returned to the installer.
 */
using System;

using System.Diagnostics;
using CustomActionCommon;
using FENROBEX.CopyFilesOnStartup;
using Microsoft.Deployment.WindowsInstaller;

namespace UpgradeEventsCustomActions
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult UpgradeClientsEvents(Session session)
        {
            session.Log("Begin UpgradeEvents");
            string localClientsDir = null;
            try
            {
                string mainDir = Utility.GetMainDirectory(session, false);
                // One call returns both the local server version and, through the out parameter,
                // the clients directory, and both are passed on.
                Version localSystemsVersion = Utility.GetLocalServerVersion(session, out localClientsDir);
                UpgradeEvents.UpgradeClientsEvents(mainDir, isFromCustomAction: true, localClientsDir, localSystemsVersion);
            }
            catch (System.Exception e)
            {
                EventLog.WriteEntry("Application", "Exception in Events custom action: " + e.Message, EventLogEntryType.Error, 1024); // event 1024
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult UpgradeServiceEvents(Session session)
        {
            session.Log("Begin UpgradeEvents");
            Version localVersionNumber = null;

            try
            {
                // The helper gets the component name, target upgrade version and list of files to
                // delete.
                Utility.UpgradeServiceDirectory(session, "Events", UpgradeEvents.UPGRADE_SERVER_VERSION, false, UpgradeEvents.FILES_TO_DELETE, out localVersionNumber);
            }
            catch (Exception e)
            {
                // Unlike the clients action, the error is written under the MsiInstaller event
                // source.
                EventLog.WriteEntry("MsiInstaller", "Exception in Events custom action: " + e.Message, EventLogEntryType.Error, 1024); // event 1024
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }
    }
}

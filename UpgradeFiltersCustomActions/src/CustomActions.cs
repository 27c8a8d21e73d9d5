/*
 * Two Windows Installer custom actions upgrade filter configuration, one for the client and one
 * for the service. Each logs a start message to the session and hands the work to helper calls.
 * Any exception is written to the event log as an error with event ID 1024 and returned as
 * Failure, so the installer sees Success only when the helpers return without throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CustomActionCommon;
using Microsoft.Deployment.WindowsInstaller;

namespace UpgradeFiltersCustomActions
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult UpgradeClientFilters(Session session)
        {
            session.Log("Begin UpgradeTags");
          
            try
            {
                string clientUpdateFolder = null;
                string mainDirectory = Utility.GetMainDirectory(session);
                // clientUpdateFolder is passed as out and left null until this call sets it; it is
                // then handed to the filter upgrade.
                Version localClientVersion = Utility.GetLocalServerVersion(session, out clientUpdateFolder);
                // Receives the main directory, the folder and version from the previous call, and
                // a literal true.
                FENROBEX.CopyFilesOnStartup.UpgradeFilters.UpgradeClientFilters(mainDirectory, true, clientUpdateFolder, localClientVersion);
            }
            catch (Exception e)
            {
                // The first argument is the event source name, not a log name.
                EventLog.WriteEntry("Application", "Exception in configurations Filters custom action: " + e.Message, EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }
            
            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult UpgradeServiceFilters(Session session)
        {
            session.Log("Begin UpgradeTags");
            
            try
            {
                // Starts as null and is filled through the out argument; the value is not read
                // after the call.
                Version serverVersion = null;
                // The relative path is escaped as a single backslash. The cast gives the null
                // argument a fixed type for overload resolution.
                Utility.UpgradeServiceDirectory(
                    session, 
                    "Configurations\\Filters", 
                    FENROBEX.CopyFilesOnStartup.UpgradeFilters.UPGRADE_SERVER_VERSION, 
                    false,
                    (Dictionary<Version, List<string>>)null,
                    out serverVersion);

            }
            catch (Exception e)
            {
                // Uses the event source MsiInstaller, whereas the client action uses Application.
                EventLog.WriteEntry("MsiInstaller", "Exception in configurations Filters custom action: " + e.Message, EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }
            
            return ActionResult.Success;
        }
    }
}

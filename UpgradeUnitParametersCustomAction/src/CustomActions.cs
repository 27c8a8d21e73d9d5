/*
 * Windows Installer custom actions that upgrade the unit parameter configuration, one for the
 * client and one for the service. The client action gets the main directory, the local server
 * version and the platform directory, then hands all three to the shared upgrade routine. The
 * service action first calls UpgradeServiceDirectory, and only when that returns false does it
 * merge the default unit parameters into the machine-wide copy. In both actions any exception is
 * written to the Windows event log and returned to the installer as Failure.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Diagnostics;
using System.IO;

namespace UpgradeUnitParametersCustomAction
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult UpgradeClientUnitParameters(Session session)
        {
            string platformDir = null;
            try
            {
                string mainDir = CustomActionCommon.Utility.GetMainDirectory(session, false);
                // The platform directory comes back through the out argument alongside the
                // version, and both feed the upgrade call.
                Version serverVer = CustomActionCommon.Utility.GetLocalServerVersion(session, out platformDir);
                FENROBEX.CopyFilesOnStartup.UpgradeUnitParameters.UpgradeClientUnitParameters(mainDir, true, platformDir, serverVer);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Application", "Exception in configurations UnitParameters custom action: " + ex.Message, EventLogEntryType.Error, 0x400);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }
        [CustomAction]
        public static ActionResult UpgradeServiceUnitParameters(Session session)
        {
            session.Log("Begin UpgradeUnitParameters");

            // Starts null and is filled by UpgradeServiceDirectory's out argument, then passed
            // unchanged to UpdateUnitParameters.
            Version ver = null;//check if there is was unit parameters before

            try
            {
                // Only a false result leads to the merge below.
                if (!CustomActionCommon.Utility.UpgradeServiceDirectory(session, @"Configurations\UnitParameters",
                    FENROBEX.CopyFilesOnStartup.UpgradeUnitParameters.UPGRADE_SERVER_VERSION, false, FENROBEX.CopyFilesOnStartup.UpgradeUnitParameters.DELETE_UNIT_PARAMETERS, out ver))
                {
                    //need to update unit parameters
                    string defConfs = CustomActionCommon.Utility.GetLocalDefaultConfsDirectory(session);
                    defConfs = Path.Combine(defConfs, @"Configurations\UnitParameters");
                    // The target is the unit parameters folder under the all-users application
                    // data folder, and defConfs is the source.
                    FENROBEX.CopyFilesOnStartup.UpgradeUnitParameters.UpdateUnitParameters(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                            @"FENROBEX\Configurations\UnitParameters"), defConfs, ver);
                }
            }
            catch (Exception ex)
            {
                // Logged under the MsiInstaller source, while the client action logs under
                // Application.
                EventLog.WriteEntry("MsiInstaller", "Exception in configurations UnitParameters custom action: " + ex.Message, EventLogEntryType.Error, 0x400);
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }
    }
}

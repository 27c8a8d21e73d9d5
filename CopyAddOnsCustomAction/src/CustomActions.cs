using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Diagnostics;
using System.IO;

namespace CopyAddOnsCustomAction
{
    public class CustomActions
    {

        //
        // Copy addons from Install direectory to service directory on startup
        //

        [CustomAction]
        public static ActionResult CopyAddOns(Session session)
        {
            session.Log("Begin CopyAddOns");

            try
            {
                // Get Client installation location
                CustomActionCommon.Utility.GetLocalDirectoryLocation(session);

                // The service data folder is always FENROBEX under the machine-wide application
                // data folder, for example C:\ProgramData\FENROBEX. It does not depend on where the
                // client was installed.
                string _serviceDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "FENROBEX");

                // Installation identical but just in case for custom installation location, read address from registry

                String _destinationDirectory;
                String _sourceDirectory;

                // Check client folder directory

                if (CustomActionCommon.Utility.IsClientSetupInstalledToCustomLocation(session, false, out _sourceDirectory, out _destinationDirectory))
                {
                    // In the custom-location case the service folder is refreshed from the source
                    // directory returned by the check. The same ADD_ONS_TO_DELETE list is used as
                    // in the other branch.
                    CopyFilesOnStartup.CopyFilesUtility.UpgradeServiceDirectoryAddOns(_sourceDirectory, _serviceDirectory, null, null, FENROBEX.CopyFilesOnStartup.UpgradeAddOns.ADD_ONS_TO_DELETE);
                }
                else
                {
                    // When the check returns false, _destinationDirectory is used as the source
                    // instead. Both out values are still assigned by the check even in this
                    // branch.
                    CopyFilesOnStartup.CopyFilesUtility.UpgradeServiceDirectoryAddOns(_destinationDirectory, _serviceDirectory, null, null, FENROBEX.CopyFilesOnStartup.UpgradeAddOns.ADD_ONS_TO_DELETE);


                }

                // Don't need explicit error handling because service will log error during startup
            }
            catch (Exception ex)
            {
                // This writes the full exception, including the stack trace, under the
                // MsiInstaller source. Returning Failure reports the action as failed to Windows
                // Installer.
                EventLog.WriteEntry("MsiInstaller", "Exception in Copy AddOns custom action: " + ex.ToString(), EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult ClientAddOns(Session session)
        {
            session.Log("Begin ClientAddOns");

            try
            {

                // Delete addons from client installation directory

                CustomActionCommon.Utility.DeleteClientDirectoryAddOns(session, FENROBEX.CopyFilesOnStartup.UpgradeAddOns.ADD_ONS_TO_DELETE);

                // Installation identical but just in case for custom installation location, read address from registry

                // Update addons in directory

                string _parentDirectory;
                string _destinationDirectory;

                // Outdated add-ons are deleted first, before anything is copied. This check runs
                // with true, while CopyAddOns passes false.
                if (CustomActionCommon.Utility.IsClientSetupInstalledToCustomLocation(session, true, out _parentDirectory, out _destinationDirectory))
                {

                    // Add-ons are copied from the FENROBEX Sapphire subfolder of the returned
                    // parent directory.
                    string _sourceDirectory = Path.Combine(_parentDirectory, "FENROBEX Sapphire");
                    CustomActionCommon.Utility.CopyToCustomDirectoryAddOns(session, _destinationDirectory, _sourceDirectory, FENROBEX.CopyFilesOnStartup.UpgradeAddOns.ADD_ONS_TO_DELETE);
                }

            }
            catch (Exception ex)
            {
                // Unlike CopyAddOns, only the exception message is logged here, under the
                // Application source, with event id 1024.
                EventLog.WriteEntry("Application", "Exception in Copy AddOns custom action: " + ex.Message, EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult CopyModbusMapping(Session session)
        {
            session.Log("Begin CopyModbusMapping");

            try
            {
                CustomActionCommon.Utility.CopyModbusMapping();

            }
            catch (Exception ex)
            {
                // The message reuses the Copy AddOns wording, so this entry cannot be told apart
                // from ClientAddOns by its text.
                EventLog.WriteEntry("Application", "Exception in Copy AddOns custom action: " + ex.Message, EventLogEntryType.Error, 1024);
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

    }
}

/*
 * Two Windows Installer custom actions hand the installer session to a shared extraction helper
 * for "mkl.zip", differing in the boolean flag passed and in a start event. Each turns any thrown
 * exception into an Application event log error and a Failure result, otherwise Success.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using CustomActionCommon;

namespace ExtractMKLZip
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult ExtractMKLZip(Session session)
        {
            session.Log("Begin ExtractMKLZip");

            try
            {
                // Only this action writes a start entry to the event log; both actions use event
                // ID 1024.
                System.Diagnostics.EventLog.WriteEntry("Application", "Start ExtractMKLZip ",
                                System.Diagnostics.EventLogEntryType.Information, 1024);
                Utility.ExctractMKlFiles(session, "mkl.zip" , false);
                      
            }

            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("Application", "Error ExtractMKLZip " + ex,
                                System.Diagnostics.EventLogEntryType.Error, 1024);

                // The exception text goes to the event log only, not to the session log.
                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }

        [CustomAction]
        public static ActionResult ExtractMKLZipService(Session session)
        {
            // This action logs the same begin text as ExtractMKLZip, so the session log does not
            // show which one ran.
            session.Log("Begin ExtractMKLZip");

            try
            {

                // Passes true where ExtractMKLZip passes false.
                Utility.ExctractMKlFiles(session, "mkl.zip", true);

            }

            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("Application", "Error ExtractMKLZip " + ex,
                                System.Diagnostics.EventLogEntryType.Error, 1024);

                return ActionResult.Failure;
            }

            return ActionResult.Success;
        }
    }
}

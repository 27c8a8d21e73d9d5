using System;
using System.ServiceProcess;
using System.IO;
using System.Threading;
using Microsoft.Deployment.WindowsInstaller;
using System.Security.Principal;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Management;

namespace StopService
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult StopService(Session session)
        {
            session.Log("Begin stop service");
            try
            {
                string path;
                var isGetInstallationFolder = GetServiceInstalationFolder(out path);
                // The service stop and rename check run only when a folder was found; if the
                // service is missing, only the finish entry is logged and the action still
                // succeeds.
                if (!string.IsNullOrEmpty(path))
                {
                    StopService(path, isGetInstallationFolder);
                }
                EventLog.WriteEntry("MsiInstaller", "Finished StopService custom action", EventLogEntryType.Information, 3000, 1);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("MsiInstaller", string.Format("Exception in StopService custom action: {0}", ex.ToString()), EventLogEntryType.Error, 3000);
                // Any exception thrown while stopping the service ends up here and fails the
                // installer action.
                return ActionResult.Failure;
            }
            return ActionResult.Success;
        }

        /// <summary>
        /// Get Service current binary file path
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool GetServiceInstalationFolder(out string path)
        {
            //service name
            path = string.Empty;
            try
            {
                string serviceName = "FENROBEX5Service";
                //To get the service installation directory
                using (ManagementObject _mgObject = new ManagementObject("Win32_Service.Name='" + serviceName + "'"))
                {
                    //Get the service object
                    _mgObject.Get();
                    //Get the path name of the service’s image file
                    _mgObject["PathName"].ToString();
                    path = _mgObject["PathName"].ToString();
                    //Here service path name received with surrounding quotes, we need to remove them so that we can recognize the path hierarchy
                    path = path.Remove(0, 1);
                    // Assumes PathName is wrapped in exactly one pair of quotes; an unquoted path
                    // would lose its first and last characters.
                    path = path.Remove(path.Length - 1, 1);
                    //use file information class to directory path and assign it
                    var fileInfo = new FileInfo(path);
                    path = fileInfo.DirectoryName;
                }
            }
            catch (Exception ex)
            {
                // Path may still be empty here, or may hold the raw PathName, depending on which
                // step failed.
                EventLog.WriteEntry("MsiInstaller", "Service not found, path: " + path + ", " + ex.ToString(), EventLogEntryType.Error, 3000, 1);
                //Can't able to get the exact installation directory since servive is not present
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stop FENROBEX Winservice
        /// </summary>
        /// <param name="installDirectory"></param>
        /// <param name="isGetInstallationFolder"></param>
        public static void StopService(string installDirectory, bool isGetInstallationFolder)
        {
            var serviceController = new ServiceController("FENROBEX Sapphire");
            if (serviceController.Status != ServiceControllerStatus.Stopped)
            {
                //Stop service
                serviceController.Stop();
                serviceController = new ServiceController("FENROBEX Sapphire");

                //waitng till service is stop
                var stopDeadline = DateTime.UtcNow.AddMinutes(5);
                while (serviceController.Status != ServiceControllerStatus.Stopped)
                {
                    if (DateTime.UtcNow > stopDeadline)
                    {
                        throw new System.TimeoutException("FENROBEX Sapphire service did not reach Stopped state in time, status: " + serviceController.Status);
                    }
                    // A fresh controller is created each pass because an existing
                    // ServiceController keeps the status it first read until Refresh is called.
                    // A service that does not reach Stopped before the deadline fails the action.
                    serviceController = new ServiceController("FENROBEX Sapphire");
                    Thread.Sleep(TimeSpan.FromSeconds(5));
                }
                // After the status first reads Stopped, a further 10 seconds pass before the
                // rename check, giving the process time to release its files.
                Thread.Sleep(TimeSpan.FromSeconds(10));
            }

            if (isGetInstallationFolder)
            {
                bool renameFile = false;
                // The dll is moved away and back as a lock test: the move fails while any process
                // still holds the file open.
                var filePath = Path.Combine(installDirectory, "FENROBEX.Server.dll");
                var renameFilePath = Path.Combine(installDirectory, "FENROBEX.Server_Test.dll");
                if (File.Exists(filePath))
                {
                    // At most 3 attempts, each failure followed by a 15 second pause, so a locked
                    // file costs up to about 51 seconds before giving up.
                    for (int i = 0; !renameFile && i < 3; i++)
                    {
                        try
                        {
                            //Rename the win binary
                            File.Move(filePath, renameFilePath);
                            Thread.Sleep(TimeSpan.FromSeconds(2));
                            File.Move(renameFilePath, filePath);
                            renameFile = true;
                        }
                        catch
                        {
                            Thread.Sleep(TimeSpan.FromSeconds(15));
                        }
                    }
                }

                if (!renameFile)
                {
                    EventLog.WriteEntry("MsiInstaller", "Fail to rename FENROBEX.Server.dll file location : " + installDirectory, EventLogEntryType.Error, 3000, 1);
                }
                else
                {
                    EventLog.WriteEntry("MsiInstaller", "Successfully renamed FENROBEX.Server.dll file location : " + installDirectory, EventLogEntryType.Information, 3000, 1);
                }
            }
            else
            {
                // This branch is reached only if a path was set but the lookup then threw.
                EventLog.WriteEntry("MsiInstaller", "StopService failed to get correct install directory, installDirectory: " + installDirectory, EventLogEntryType.Error, 3000, 1);
            }
            
        }
    }
}

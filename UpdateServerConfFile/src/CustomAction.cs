/*
 * Rewrites the update number stored in a configuration file under the machine-wide application
 * data folder during a Windows Installer custom action. The path is built first. Then the text
 * between the first "UpdateNumber>" and the next '<' is replaced with an installer property value,
 * and the file is written back. Errors go to the Application event log and do not fail the
 * install.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;

namespace UpdateServerConfFile
{
    /// <summary>
    /// Custom action methods for the Custom Actions project.
    /// </summary>
    public class CustomAction
    { 
        private const string BASE_DATA_DIRECTORY_POSTFIX = @"FENROBEX";
        private const string MANAGER_CONFIGURATION_FILE_NAME = @"FENROBEX.config";
        [CustomAction]
        public static ActionResult ReplaceUpdateVersionInServiceConfFile(Session session)
        {
            session.Log("Begin ReplaceUpdateVersionInConfFile");
            try
            {
                // Resolves to CommonApplicationData\FENROBEX\FENROBEX.config; if that file is
                // absent, nothing is changed.
                var FENROBEXUpdateServerDataPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), BASE_DATA_DIRECTORY_POSTFIX), MANAGER_CONFIGURATION_FILE_NAME);

                if (File.Exists(FENROBEXUpdateServerDataPath))
                {
                    var fenrobexData = File.ReadAllText(FENROBEXUpdateServerDataPath);
                    var startIndex = fenrobexData.IndexOf("UpdateNumber>");
                    if (startIndex != -1)
                    {
                        startIndex += "UpdateNumber>".Length;
                        var endIndex = startIndex;
                        // If no '<' follows, the index runs past the end and the exception is
                        // handled by the catch below.
                        while (fenrobexData[endIndex] != '<')
                        {
                            endIndex++;
                        }

                        var version = session["ServiceUpdateNum"];
                        // For "<UpdateNumber>12</UpdateNumber>" and ServiceUpdateNum "13", the
                        // result is "<UpdateNumber>13</UpdateNumber>".
                        var oldVersion = fenrobexData.Substring(startIndex, endIndex - startIndex);
                        // Replaces only the value of the first match found above.
                        fenrobexData = fenrobexData.Substring(0, startIndex) + version + fenrobexData.Substring(startIndex + oldVersion.Length);
                        File.WriteAllText(FENROBEXUpdateServerDataPath, fenrobexData);
                    }
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Application", string.Format("Exception in ReplaceUpdateVersionInConfFile custom action: {0}", ex), EventLogEntryType.Error, 1024);
            }

            // Success is returned even after an exception, so the installation goes on when the
            // file cannot be updated.
            return ActionResult.Success;
        }
    }
}

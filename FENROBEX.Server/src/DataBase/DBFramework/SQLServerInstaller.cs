/*
 * Installs a SQL Server instance by running its setup executable silently, and checks the registry
 * for existing instances. InstallSQLInstance first validates its arguments and administrator
 * membership, then refuses if the FENROBEX service already exists. It builds the setup command
 * line with a quoted instance name and sa password and runs the process with a 45-minute limit,
 * collecting stderr as it arrives. A non-zero exit code becomes an exception; its message comes
 * from stderr, or from a table of known codes when stderr is empty. The nested exception types
 * share one abstract base.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Security.Principal;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using FENROBEX.Data.Common;
using FENROBEX.Server.DataBase.DBFramework;

namespace FENROBEX.Server.DataBase.DBFramework
{
    /// <summary>
    /// Controls the SQL Express Server role and silent installer.
    /// </summary>
    public static class SQLServerInstaller
    {

        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE whose direct subkey names IsSQLInstanceExists
        /// compares with an instance name.
        /// </summary>
        private const string SQL_REGESTRY = @"Software\Microsoft\Microsoft SQL Server\";

        /// <summary>
        /// Upper bound on the setup run; WaitForExit receives it as 2,700,000 milliseconds.
        /// </summary>
        private readonly static TimeSpan TIMEOUT = TimeSpan.FromMinutes(45);

        /// <summary>
        /// Runs the SQL Server setup silently with SQL authentication; needs administrator rights
        /// and refuses to run if the FENROBEX instance already exists.
        /// </summary>
        public static void InstallSQLInstance(WindowsIdentity UserIdentity, string FilePath, string InstanceName, string saPassword)
        {
            // The checks run in this order and the first that fails throws: path, file existence,
            // instance name, sa password, then administrator role.
            if (string.IsNullOrEmpty(FilePath))
            {
                throw new ArgumentNullException("filePath");
            }

            if (!File.Exists(FilePath))
            {
                throw new ArgumentException("Installation file was not found", FilePath);
            }

            if (string.IsNullOrEmpty(InstanceName))
            {
                throw new ArgumentNullException("instanceName");
            }

            if (string.IsNullOrEmpty(saPassword))
            {
                throw new ArgumentNullException("saPassword");
            }

            // Role membership is checked for the identity passed in, not for the identity the
            // process runs under.
            bool isUserAdministrator = new WindowsPrincipal(UserIdentity).IsInRole(WindowsBuiltInRole.Administrator);
            if (!isUserAdministrator)
            {
                throw new ArgumentException("Current user has no administrator rights");
            }

            System.Diagnostics.Trace.WriteLine("FENROBEX - Installing SQL Server Instance");

            // Declared outside the try so finally can close it. If something throws before
            // assignment, Close on null throws NullReferenceException, which the empty catch
            // absorbs.
            Process process = null;
            try
            {

                // This check always looks for the FENROBEX instance, whatever InstanceName is passed.
                if (SQLExpressDetection.IsFENROBEXInstanceInstalled())
                {
                    throw new ArgumentException("SQL Express instance is already installed.", "instanceName");
                }

                //Compose installer arguments
                string arguments = @"/qs /ACTION=Install /FEATURES=SQL,Tools /INSTANCENAME=" + QuoteArgument(InstanceName) +
                             " /SECURITYMODE=SQL /SAPWD=" + QuoteArgument(saPassword) + " /IAcceptSQLServerLicenseTerms=true /SQLSVCSTARTUPTYPE=Automatic /SQLSYSADMINACCOUNTS=" + "\"" + @"Builtin\Administrators" + "\"" +
                             " /TCPENABLED=1 /BROWSERSVCSTARTUPTYPE=Automatic /AGTSVCSTARTUPTYPE=Automatic /SQLCOLLATION=" + "SQL_Latin1_General_CP1_CS_AS" +
                             " /ISSVCACCOUNT=" + "\"" + @"NT AUTHORITY\NetworkService" + "\"" + " /SQLSVCACCOUNT=" + "\"" + @"NT AUTHORITY\SYSTEM" + "\"";

                // Windows version 6.1 (Windows 7 / Server 2008 R2) gets the same switches without
                // /SQLSVCACCOUNT.
                OperatingSystem os = Environment.OSVersion;
                if (os.Version.Major == 6 && os.Version.Minor == 1)
                {
                    arguments = @"/qs /ACTION=Install /FEATURES=SQL,Tools /INSTANCENAME=" + QuoteArgument(InstanceName) + " /SECURITYMODE=SQL" +
                             " /SAPWD=" + QuoteArgument(saPassword) + " /IAcceptSQLServerLicenseTerms=true /SQLSVCSTARTUPTYPE=Automatic /SQLSYSADMINACCOUNTS=" + "\"" + @"Builtin\Administrators" + "\"" +
                             " /TCPENABLED=1 /BROWSERSVCSTARTUPTYPE=Automatic /AGTSVCSTARTUPTYPE=Automatic /SQLCOLLATION=" + "SQL_Latin1_General_CP1_CS_AS" +
                             " /ISSVCACCOUNT=" + "\"" + @"NT AUTHORITY\NetworkService" + "\"";
                }

                // UseShellExecute must be false for stderr redirection to be allowed.
                process = new Process();
                ProcessStartInfo psi = new ProcessStartInfo(FilePath, arguments);
                psi.UseShellExecute = false;
                psi.RedirectStandardError = true;
                psi.CreateNoWindow = true;
                process.StartInfo = psi;
                System.Text.StringBuilder errorOutput = new System.Text.StringBuilder();
                // The handler runs on a thread-pool thread, so both the appends and the later read
                // lock the builder. The final event with null Data marks the end of the stream and
                // is skipped.
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (e.Data != null)
                    {
                        lock (errorOutput)
                        {
                            errorOutput.AppendLine(e.Data);
                        }
                    }
                };
                // BeginErrorReadLine must come after Start; it starts the asynchronous reads that
                // feed the handler.
                process.Start();
                process.BeginErrorReadLine();

                // Stderr is read asynchronously while waiting, so the installer cannot block on a full pipe.
                if (!process.WaitForExit((int)TIMEOUT.TotalMilliseconds))
                {
                    // On timeout the setup process keeps running; finally only closes the Process
                    // object.
                    throw new InvalidOperationException("SQL Installer timeout expired");
                }
                // After a timed wait returns true, this parameterless wait lets the asynchronous
                // stderr reading finish, so errorOutput is complete before it is read.
                process.WaitForExit();

                //Check if installer terminated successfully
                int exitCode = process.ExitCode;
                if (exitCode != 0)
                {
                    string errorMessage = string.Empty;

                    lock (errorOutput)
                    {
                        errorMessage = errorOutput.ToString();
                    }
                    // Known codes are translated only when setup wrote nothing to stderr;
                    // otherwise the stderr text is the message. Example: exit 1602 with empty
                    // stderr throws "SQL Installer exit with error code: 1602. Message: SQL
                    // installation was canceled by the user".
                    if (errorMessage.Length == 0)
                    {
                        switch (exitCode)
                        {
                            case 70038:
                                errorMessage = "Windows MSI 3.1 or higher is not installed";
                                break;
                            case 28086:
                                errorMessage = "An instance with the same name is already installed";
                                break;
                            case 1308:
                            case 1309:
                                errorMessage = "SQL installation files are corrupted";
                                break;
                            case 1602:
                                errorMessage = "SQL installation was canceled by the user";
                                break;
                            // 3010 raises InstallSQLInstanceRestartRequired only on this
                            // empty-stderr path. If stderr has text, the same code ends in the
                            // generic InvalidOperationException.
                            case 3010:
                                errorMessage = "A system reboot is required.";

                                System.Diagnostics.Trace.WriteLine("A system reboot is required.");
                                throw new InstallSQLInstanceRestartRequired(errorMessage);

                            default:
                                errorMessage = "Unknown error";
                                break;
                        }
                    }

                    throw new InvalidOperationException("SQL Installer exit with error code: " + exitCode + ". Message: " + errorMessage);
                }

                System.Diagnostics.Trace.WriteLine("SQL Server Instance was installed successfully");
            }
            finally
            {
                try
                {
                    process.Close();
                }
                catch { }
            }
        }

        /// <summary>
        /// Wraps a value in double quotes for the Windows command line. Backslashes before a quote
        /// are doubled and the quote is escaped. Trailing backslashes are doubled so they cannot
        /// escape the closing quote. Examples: ab"c becomes "ab\"c", and dir\ becomes "dir\\".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Only the backslashes at the very end are doubled here; ones in the middle not
            // followed by a quote stay as they are.
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }


        /// <summary>
        /// This method returns true if instance exists
        /// </summary>
        public static bool IsSQLInstanceExists(string instanceName)
        {
            // The name must be non-empty and at most 255 characters. The lookup then compares it,
            // ignoring case, with the subkey names directly under the SQL Server key. Example:
            // "fenrobex" matches a subkey named FENROBEX.
            if (string.IsNullOrEmpty(instanceName))
            {
                throw new ArgumentNullException("instanceName");
            }

            if (instanceName.Length > 255)
            {
                throw new ArgumentOutOfRangeException("Instance name is longer than the maximum length allowed (255 characters)", instanceName);
            }

            bool isFound = false;
            try
            {
                // Opened read-only. A missing key returns false, and so does a key with no
                // subkeys.
                using (RegistryKey localMachineParentKey = Registry.LocalMachine.OpenSubKey(SQL_REGESTRY, false))
                {
                    // if we didn't find an existing instance of sql server instance
                    if (localMachineParentKey == null) return false;

                    string[] subKeyNames = localMachineParentKey.GetSubKeyNames();
                    // if we didn't find an existing instance of sql on this machine 
                    if (subKeyNames.Length == 0) return false;

                    foreach (string subKeyName in subKeyNames)
                    {
                        // ToLower uses the current culture; the loop stops at the first match.
                        if (subKeyName.ToLower() == instanceName.ToLower())
                        {
                            isFound = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Every failure, including a registry access error, is wrapped so callers deal
                // with one exception type and keep the cause as the inner exception.
                throw new IsSQLInstanceExistsException("Failed to check if SQL Express instance already installed.", exc);

            }

            return isFound;
        }


        /// <summary>
        /// Base class for all exceptions
        /// </summary>
        [Serializable]
        public abstract class SQLExpressInstallerException : Exception
        {
            /// <summary>
            /// Both constructors only forward to Exception. The base is abstract, so only the
            /// derived types can be created and thrown.
            /// </summary>
            public SQLExpressInstallerException(string message, Exception innerException) :
                base(message, innerException)
            {
            }

            public SQLExpressInstallerException(string message) :
                base(message)
            {
            }
        }

        [Serializable]
        public class InstallSQLInstanceException : SQLExpressInstallerException
        {
            public InstallSQLInstanceException(string message, Exception innerException) :
                base(message, innerException)
            {
            }
        }

        [Serializable]
        public class InstallSQLInstanceRestartRequired : SQLExpressInstallerException
        {
            /// <summary>
            /// Thrown by InstallSQLInstance for exit code 3010 with empty stderr, to signal that a
            /// reboot is required.
            /// </summary>
            public InstallSQLInstanceRestartRequired(string message) :
                base(message)
            {
            }
        }

        [Serializable]
        public class IsSQLInstanceExistsException : SQLExpressInstallerException
        {
            /// <summary>
            /// Carries whatever IsSQLInstanceExists caught as its inner exception.
            /// </summary>
            public IsSQLInstanceExistsException(string message, Exception innerException) :
                base(message, innerException)
            {
            }
        }
        }
    }

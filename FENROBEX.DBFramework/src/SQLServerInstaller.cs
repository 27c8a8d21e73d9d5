using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32;
using System.Management;
using System.ServiceProcess;

namespace FENROBEX.DBFramework
{
	public static class SQLServerInstaller
	{
        public abstract class SQLExpressInstallerException : Exception
        {
            public SQLExpressInstallerException(string message, Exception innerException) : base(message, innerException) { }
            public SQLExpressInstallerException(string message) : base(message) { }
        }


        public class InstallSQLInstanceException : SQLExpressInstallerException
        {
			public InstallSQLInstanceException(string message, Exception innerException) : base(message, innerException) { }
        }


		/// <summary>
		/// A requires restart exception
		/// </summary>
		public class InstallSQLInstanceRestartRequired : SQLExpressInstallerException
		{
			public InstallSQLInstanceRestartRequired(string message) : base(message) { }
		}


		public class IsSQLInstanceExistsException : SQLExpressInstallerException
		{
			public IsSQLInstanceExistsException(string message, Exception innerException) : base(message, innerException) { }
		}

		/// <summary>
		/// The installer is waited on for at most 45 minutes before the timeout is reported.
		/// </summary>
		private static readonly TimeSpan TIMEOUT = TimeSpan.FromMinutes(45);

        // Registy that contains all SQL instances
        private const string SQL_REGESTRY = @"Software\Microsoft\Microsoft SQL Server\";


        /// <summary>
        /// Installs the SQL instance.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="instanceName">Name of the instance.</param>
        /// <param name="saPassword">The sa password.</param>
        public static void InstallSQLInstance(WindowsIdentity UserIdentity, string FilePath, string InstanceName, string saPassword)
        {
            if (string.IsNullOrEmpty(FilePath))
            {
                throw new ArgumentNullException("filePath");
            }
            if (!File.Exists(FilePath))
            {
                // The path is passed as the paramName argument, so it appears as the parameter
                // name in the exception.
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

            // Install the instance must run with administrator priveleges
            WindowsPrincipal principal = new WindowsPrincipal(UserIdentity);

            // This checks the given identity, not the running process, so the setup process can
            // still lack elevation.
            if (principal.IsInRole(WindowsBuiltInRole.Administrator) == false)
            {
                throw new ArgumentException("Current user has no administrator rights");
            }

            Trace.WriteLine("FENROBEX - Installing SQL Server Instance");

            const string arguments = @"/qs /ACTION=Install /FEATURES=SQL,Tools /INSTANCENAME={0} /SECURITYMODE=SQL /SAPWD={1} /IAcceptSQLServerLicenseTerms=true /SQLSVCSTARTUPTYPE=Automatic /SQLSYSADMINACCOUNTS=""Builtin\Administrators"" /TCPENABLED=1 /BROWSERSVCSTARTUPTYPE=Automatic /AGTSVCSTARTUPTYPE=Automatic /SQLCOLLATION=SQL_Latin1_General_CP1_CS_AS /ISSVCACCOUNT=""NT AUTHORITY\NetworkService"" /SQLSVCACCOUNT=""NT AUTHORITY\SYSTEM""";
            // Both values are quoted so a name or password with spaces or quotes stays one
            // installer argument.
            string param = string.Format(arguments, QuoteArgument(InstanceName), QuoteArgument(saPassword));
            
            // When running on Windows Server 2008 R2 we cannot use the SQLSVCAccount because its "Not supported".
            OperatingSystem os = Environment.OSVersion;
            // Version 6.1 is Windows 7 and Windows Server 2008 R2; the arguments there omit
            // /SQLSVCACCOUNT.
            if (os.Version.Major == 6 && os.Version.Minor == 1)
            {
                param = string.Format(@"/qs /ACTION=Install /FEATURES=SQL,Tools /INSTANCENAME={0} /SECURITYMODE=SQL /SAPWD={1} /IAcceptSQLServerLicenseTerms=true /SQLSVCSTARTUPTYPE=Automatic /SQLSYSADMINACCOUNTS=""Builtin\Administrators"" /TCPENABLED=1 /BROWSERSVCSTARTUPTYPE=Automatic /AGTSVCSTARTUPTYPE=Automatic /SQLCOLLATION=SQL_Latin1_General_CP1_CS_AS /ISSVCACCOUNT=""NT AUTHORITY\NetworkService""", QuoteArgument(InstanceName), QuoteArgument(saPassword));
            }

            Process installProcess = null;
            try
            {
                // Check if instance already installed
                if (SQLExpressDetection.IsFENROBEXInstanceInstalled())
                {
                    // This check looks only for the fixed FENROBEX service, not for InstanceName.
                    throw new ArgumentException("SQL Express instance is already installed.", "instanceName");
                }

                // Run the SQLExpress installer
                installProcess = new Process();
                ProcessStartInfo info = new ProcessStartInfo(FilePath, param);
                info.UseShellExecute = false;
                info.RedirectStandardError = true;
                info.CreateNoWindow = true;

                installProcess.StartInfo = info;
                StringBuilder errorOutput = new StringBuilder();
                installProcess.ErrorDataReceived += (sender, e) =>
                {
                    if (e.Data != null)
                    {
                        lock (errorOutput)
                        {
                            errorOutput.AppendLine(e.Data);
                        }
                    }
                };
                installProcess.Start();
                installProcess.BeginErrorReadLine();
                
                // Wait up to 45 min for the installation process to end
                bool exited = installProcess.WaitForExit((int)TIMEOUT.TotalMilliseconds);
                
				// Throw an exception in case of timeout
                if (!exited)
                {
					throw new InvalidOperationException("SQL Installer timeout expired");                    
                }
                // Let the asynchronous error reader finish before its text is used
                installProcess.WaitForExit();


				// Throw an exception in case of failed installation
				int exitCode = installProcess.ExitCode;
				if (exitCode != 0)
				{
					// Try to get the error message
					string errorMessage = string.Empty;
					// The text from standard error wins; the exit-code table below is used only
					// when it is empty.
					lock (errorOutput)
					{
						errorMessage = errorOutput.ToString();
					}
					if (errorMessage.Length == 0)
					{
						switch (exitCode)
						{
							case 1308: // (ERROR_ALREADY_EXISTS) – Source file or destination alreadyexists.
							case 1309: // (ERROR_BAD_PATH_NAME) – The specified path or file name isincorrect.
								errorMessage = "SQL installation files are corrupted";
								break;
							case 1602:
								errorMessage = "SQL installation was canceled by the user";
								break;
							// Exit code 3010 is the only case that raises the restart exception;
							// every other non-zero code becomes InvalidOperationException.
							case 3010: // A restart is required.
								errorMessage = "A system reboot is required.";
								Trace.WriteLine("A system reboot is required.");
								throw new InstallSQLInstanceRestartRequired(errorMessage);
							case 28086: // Instance already exists
								errorMessage = "An instance with the same name is already installed";
								break;
							case 70038: // Windows Installer not installed or not identified
								errorMessage = "Windows MSI 3.1 or higher is not installed";
								break;
							default:
								errorMessage = "Unknown error";
								break;
						}
					}

					throw new InvalidOperationException("SQL Installer exit with error code: " + exitCode + ". Message: " + errorMessage);
				}

                Trace.WriteLine("SQL Server Instance was installed successfully");
            }
            finally
            {
                try
                {
                    // installProcess is still null when the instance check throws; the empty catch
                    // hides that and any Close failure.
                    installProcess.Close();
                }
                catch
                {
                }
            }
        }


		/// <summary>
		/// Wraps a value in quotes so that it is passed to the installer as a single argument.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>The quoted value.</returns>
		private static string QuoteArgument(string value)
		{
			// This follows the Windows command-line rules: backslashes are doubled only before a
			// quote or the closing quote, so a\"b becomes "a\\\"b" and a\ becomes "a\\".
			StringBuilder builder = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char c in value)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
				backslashes = 0;
				builder.Append(c);
			}
			// Trailing backslashes are doubled so the closing quote is not escaped.
			builder.Append('\\', backslashes * 2);
			builder.Append('"');
			return builder.ToString();
		}


		/// <summary>
		/// Determines whether the specified instance name is exists.
		/// </summary>
		/// <param name="instanceName">Name of the instance.</param>
		/// <returns>
		/// 	<c>true</c> if [is SQL instance exists] [the specified instance name]; otherwise, <c>false</c>.
		/// </returns>
        public static bool IsSQLInstanceExists(string instanceName)
        {
            if (string.IsNullOrEmpty(instanceName))
            {
                throw new ArgumentNullException("instanceName");
            }
            if (instanceName.Length > 255)
            {
                throw new ArgumentOutOfRangeException("instanceName", "Instance name is longer than the maximum length allowed (255 characters)");       
            }

            bool result = false;
           
            try
            {
                // Get all instances names
                using(RegistryKey subKey = Registry.LocalMachine.OpenSubKey(SQL_REGESTRY, false))
                {
					// Check if has any item in the key
					if (subKey == null)
					{
						return false;
					}

					string[] instancesNames = subKey.GetSubKeyNames();
					if (instancesNames.Length == 0)
					{
						return false;
					}


					foreach (string instance in instancesNames)
					{
						// Names are compared case-insensitively in the current culture.
						if (instance.ToLower().Equals(instanceName.ToLower()))
						{
							result = true;
							break;
						}
					}
                }
			}
			catch (Exception exp)
			{
				// Registry access failures are wrapped, but null input and over-long names throw
				// directly before the try.
				throw new IsSQLInstanceExistsException("Failed to check if SQL Express instance already installed.", exp);
			}


			return result;
		}
	}
}

// Stand-in for WiX DTF's Session, the handle Windows Installer gives a custom action: msi.dll and its
// installer host exist only on Windows. Whoever plays the installer's part (a test, a small program)
// makes the session, sets its properties and calls the custom action. Log writes each line to the file
// that the MsiLogFileLocation property names (as msiexec /l does), else to the console.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Deployment.WindowsInstaller
{
    public sealed class Session
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>
        /// A property that was never set reads as the empty string, as in Windows Installer.
        /// </summary>
        public string this[string property]
        {
            get
            {
                string value;
                return properties.TryGetValue(property, out value) ? value : string.Empty;
            }
            set { properties[property] = value; }
        }

        public void Log(string msg)
        {
            string line = string.Format("Action {0:HH:mm:ss}: {1}", DateTime.Now, msg);
            string logFile = this["MsiLogFileLocation"];
            if (string.IsNullOrEmpty(logFile))
            {
                Console.WriteLine(line);
            }
            else
            {
                File.AppendAllText(logFile, line + Environment.NewLine);
            }
        }
    }
}

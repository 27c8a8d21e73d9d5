/*
 * Rewrites the executable's configuration file so that the flat-file, rolling flat-file and XML
 * trace listeners in its "loggingConfiguration" section write into a given folder, each keeping
 * its own file name.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Configuration;

namespace FENROBEX.Logger
{
    public static class LoggerExtenders
    {
        /// <summary>
        /// Moves the files of the file based trace listeners in the application configuration into the given folder.
        /// </summary>
        public static void SetLoggerFilePath(string FilePath)
        {
            string filePath = FilePath;


            Configuration config =
                ConfigurationManager.OpenExeConfiguration(
                ConfigurationUserLevel.None);

            // Without a config file, or later without a logging section, the method returns before
            // anything is changed or saved.
            if (!config.HasFile)
            {
                return;
            }

            LoggingSettings logSettings =
                (LoggingSettings)config.GetSection(
                "loggingConfiguration");

            if (logSettings == null)
            {
                return;
            }

            // Listeners of any other type pass through unchanged.
            foreach (TraceListenerData listener in logSettings.TraceListeners)
            {
                FlatFileTraceListenerData flatFile = listener as FlatFileTraceListenerData;
                XmlTraceListenerData xmlTrace = listener as XmlTraceListenerData;
                RollingFlatFileTraceListenerData rollFiles = listener as RollingFlatFileTraceListenerData;

                if (flatFile != null)
                {
                    // Only the directory part is replaced: with folder "out", the file name
                    // logs\trace.log becomes out\trace.log.
                    flatFile.FileName = Path.Combine(
                        filePath, Path.GetFileName(flatFile.FileName));

                }
                if (rollFiles != null)
                {
                    rollFiles.FileName = Path.Combine(
                        filePath, Path.GetFileName(rollFiles.FileName));

                }
                if (xmlTrace != null)
                {
                    xmlTrace.FileName = Path.Combine(
                        filePath, Path.GetFileName(xmlTrace.FileName));
                }
            }

            // Writes the changed listener paths back to the configuration file on disk.
            config.Save();
        }
    }
}

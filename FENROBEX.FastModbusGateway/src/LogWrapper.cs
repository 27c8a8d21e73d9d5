/*
 * Sends diagnostic and error messages to the FENROBEX Logger and configures that logger from a
 * Logger.xml file next to the assembly that holds OperationStatus. InitLogger reads /Item/Value
 * and turns debug diagnostics on only when that text is exactly "true"; any other text turns them
 * off.
 */
using System;
using System.IO;
using System.Reflection;
using FENROBEX.Logging;
using System.Xml;

namespace FENROBEX.FastModbusGateway
{
    /// <summary>
    /// Wrapper around logging
    /// </summary>
    internal static class LogWrapper
    {
        /// <summary>
        /// Logs informational messages (called "Diag" messages)
        /// </summary>
        /// <param name="msg"></param>
        public static void Information(string msg)
        {
            Logger.LogDiagnostic(msg);
        }

        /// <summary>
        /// Log exception
        /// </summary>
        /// <param name="ex"></param>
        public static void Error(Exception ex, string str)
        {
            Logger.LogError(str, LogLevelEnum.Error, ex);
          }

        public static void Error(string str)
        {
            Logger.LogError(str, LogLevelEnum.Error);
        }

        /// <summary>
        /// Reads Logger.xml for custom log settings
        /// Inintializes log for use
        /// </summary>
        public static void InitLogger()
        {
            InnerInitLogger();
        }

        private static void InnerInitLogger()
        {
            var doc = new XmlDocument();
            var filePath = GetPath();
            doc.Load(filePath);
            // If /Item/Value is absent, SelectSingleNode returns null and reading InnerText
            // throws; a missing file makes Load throw. Neither is caught here.
            var nodeValue = doc.SelectSingleNode("/Item/Value").InnerText;
            LogLevelEnum diagLevel;
            // The comparison is case-sensitive and does not trim, so "True" or " true" leaves
            // diagnostics off.
            if (nodeValue == "true")
            {
                diagLevel = LogLevelEnum.Debug;
            }
            else
            {
                diagLevel = LogLevelEnum.Off;
            }
            Logger.InitLog(null, false, null, true, diagLevel);
        }

        private static string GetPath()
        {
            var builder = new UriBuilder(Assembly.GetAssembly(typeof(OperationStatus)).CodeBase);
            // CodeBase is a URI, so its path is unescaped (for example %20 back to a space) before
            // the directory is taken.
            return Path.Combine(Path.GetDirectoryName(Uri.UnescapeDataString(builder.Path)), "Logger.xml");
        }
    }
}

/*
 * Resolves the manufacturer name, application caption and version once, in the static constructor,
 * so every reader sees fixed values. Each value is read separately and falls back to its default
 * when the setting is missing or any exception occurs. The caption is formatted last because it
 * embeds the resolved version.
 */
#pragma warning disable 1591

using System;
using System.Configuration;
using System.Reflection;

namespace FENROBEX.PQZIP.Viewer
{
    public static class Globals
    {
        #region [ Members ]
        #region [ Default ]

        private static string DEFAULT_MANUFACTURERNAME = "Company";
        private static string DEFAULT_APPLICATIONCAPTION = "Client {0}";
        private static Version DEFAULT_VERSION = new Version(0, 0, 0, 0);

        #endregion

        public static readonly string ManufacturerName;
        public static readonly string ApplicationCaption;
        public static readonly Version ApplicationVersion;

        #endregion

        #region [ Methods ]

        static Globals()
        {
            try
            {
                // The ?? handles an absent key, and the catch handles configuration that cannot be
                // read.
                ManufacturerName = ConfigurationManager.AppSettings["ManufacturerName"] ?? DEFAULT_MANUFACTURERNAME;
            }
            catch
            {
                ManufacturerName = DEFAULT_MANUFACTURERNAME;
            }

            try
            {
                ApplicationCaption = ConfigurationManager.AppSettings["ApplicationCaption"] ?? DEFAULT_APPLICATIONCAPTION;
            }
            catch
            {
                ApplicationCaption = DEFAULT_APPLICATIONCAPTION;
            }

            try
            {
                ApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version;
            }
            catch
            {
                ApplicationVersion = DEFAULT_VERSION;
            }

            ApplicationCaption = string.Format(ApplicationCaption, ApplicationVersion.ToString() + " (Beta)");
        }

        #endregion
    }
}

#pragma warning restore 1591

/*
 * Holds process-wide client state in one static class: update versions and download settings,
 * fixed local endpoint addresses, data-directory paths, time bounds for controls, the application
 * type and the load flags for the license dialog. Paths are rooted at BaseDir, which is the
 * solution's bin folder when SCADA_ENV is "development" and the user's application-data folder
 * otherwise. The cached application type and the load flags share one lock object. SetClientLoaded
 * and SetLocalServiceLoaded, called in either order, together enable CanLicenseDialogBeLoaded, and
 * SetLicensePopupLoaded lets a single caller claim the popup.
 */
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Permissions.Enums;
using TelroLor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace FENROBEX.Client.Infrastructers.Globals
{
    static public class FENROBEXClientGlobals
    {
        public static System.Version LastVersionG5 { get; set; }
        public static System.Version LastVersionPure { get; set; }
        public static System.Version LastVersionG4 { get; set; }
        public static string DownloadURLG5 { get; set; }
        public static string DownloadURLPure { get; set; }
        public static string DownloadURLG4 { get; set; }
        public static string BlackList { get; set; }
        public static Dictionary<System.Version, Dictionary<string, System.Tuple<System.Version, string, string>>> SapphireToAddOnesVersion { get; set; }

        private const string BASE_DATA_DIRECTORY_POSTFIX = "FENROBEX";
        private const string CONFIGURATION_FOLDER = "Configurations";
        public static string FENROBEXClientConfigFileName = "FENROBEXClient.config";
        private const string PROTOCOL_MAPPING = "ProtocolMapping";
        /// <summary>
        /// ApplicationType's lazy initialization and the load-flag setters and checks use this
        /// monitor.
        /// </summary>
        private static object _lock = new object();
        /// <summary>
        /// Public backing cache for ApplicationType; if a value is assigned here before the first
        /// read, it is returned as is and the assembly attribute is never read.
        /// </summary>
        public static FENROBEXApplicationType? _fenrobexApplicationType;
        /// <summary>
        /// Computed once during type initialization, so a later change to SCADA_ENV does not move
        /// it; outside development it is the ApplicationData folder plus
        /// FENROBEX\Configurations\ProtocolMapping.
        /// </summary>
        public static string ProtocolMappingPath = Path.Combine(BaseDir, BASE_DATA_DIRECTORY_POSTFIX, CONFIGURATION_FOLDER, PROTOCOL_MAPPING);

        /// <summary>
        /// Earliest PQZ control time: 1970-01-01 00:00 UTC minus the offset GetUtcOffset returns
        /// for that instant, so an offset of +02:00 gives 1969-12-31 22:00. Below
        /// PQZDateTime.MinValue the minimum is used instead, and the chosen value is then passed
        /// through ConvertFromUTC.
        /// </summary>
        public static PQZDateTime MIN_CONTROL_PQZ_TIME =>
               LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) - LocalizationSettings.Instance.UtcOffset.GetUtcOffset(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TimeSpanDateTimeFormat < PQZDateTime.MinValue.DateTime ?
               PQZDateTime.MinValue : new PQZDateTime(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) - LocalizationSettings.Instance.UtcOffset.GetUtcOffset(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TimeSpanDateTimeFormat));

        /// <summary>
        /// Upper bound built the same way from 2100-01-01 00:00 UTC and clamped to
        /// PQZDateTime.MaxValue; the result is returned without a ConvertFromUTC step.
        /// </summary>
        public static PQZDateTime MAX_CONTROL_PQZ_TIME => (new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc) - LocalizationSettings.Instance.UtcOffset.GetUtcOffset(new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TimeSpanDateTimeFormat > PQZDateTime.MaxValue.DateTime ?
               PQZDateTime.MaxValue : new PQZDateTime(new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc) - LocalizationSettings.Instance.UtcOffset.GetUtcOffset(new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TimeSpanDateTimeFormat));

        /// <summary>
        /// The 1970 bound as a plain DateTime, with no clamping: the offset for that instant is
        /// subtracted and the result is passed through ConvertFromUTC.
        /// </summary>
        public static DateTime MIN_CONTROL_DATETIME
        {
            get
            {

                PQZTimeSpan tempOffset = LocalizationSettings.Instance.UtcOffset.GetUtcOffset(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                DateTime result = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc) - tempOffset.TimeSpanDateTimeFormat;
                return LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(result);
            }
        }

        public static DateTime MAX_CONTROL_DATETIME
        {
            get
            {
                PQZTimeSpan tempOffset = LocalizationSettings.Instance.UtcOffset.GetUtcOffset(new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc));
                DateTime result = new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc) - tempOffset.TimeSpanDateTimeFormat;
                return LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(result);
            }
        }

        public static string FENROBEXInnerServerURL = "net.pipe://localhost/FENROBEX5Local";
        public static string FENROBEXLocalServerURLPRefix = @"http://localhost";
        public static string FENROBEXLocalServerIPPRefix = @"http://127.0.0.1";

        /// <summary>
        /// Evaluated again on every read. In development it appends bin to the nearest ancestor of
        /// the working directory that holds a .sln file; otherwise it is the roaming
        /// application-data folder.
        /// </summary>
        public static string BaseDir
        {
            get
            {
                string fenrobexEnv = Environment.GetEnvironmentVariable("SCADA_ENV");
                if (!string.IsNullOrEmpty(fenrobexEnv) && fenrobexEnv == "development")
                {
                    return Path.Combine(TryGetSolutionDirectoryInfo().FullName, "bin");
                }

                return Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            }
        }

        public static string COMPLIANCE_NAME_TEMPLATE = "Common_ComplianceName_";
        public static string FENROBEXClientLocalListenURL = @"net.pipe://localhost/FENROBEX5ClientLocal";
        public static string MIN_VERSION_FOR_CONFIGURATION_HEADERS = "1.0.5.7";
        /// <summary>
        /// Also fixed at type initialization; it is BaseDir plus FENROBEX plus the file name, and
        /// reassigning FENROBEXClientConfigFileName later does not change it.
        /// </summary>
        public static string FENROBEXClientConfigFilePath = Path.Combine(BaseDir, BASE_DATA_DIRECTORY_POSTFIX, FENROBEXClientConfigFileName);
        public static FENROBEXApplicationType ApplicationType
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once a value is cached,
                // and the inner test stops a thread that waited on the lock from reading the
                // attribute again.
                if (!_fenrobexApplicationType.HasValue)
                {
                    lock (_lock)
                    {
                        if (!_fenrobexApplicationType.HasValue)
                        {
                            // The attribute is read from the assembly that contains this class,
                            // not from the entry executable.
                            Assembly assembly = Assembly.GetExecutingAssembly();
                            try
                            {
                                var att = assembly.GetCustomAttributes(typeof(FENROBEX.Data.Common.Attributes.ServerTypeAttribute), false)[0];
                                if (att != null)
                                {
                                    _fenrobexApplicationType = ((FENROBEX.Data.Common.Attributes.ServerTypeAttribute)att).Type;
                                    return _fenrobexApplicationType.Value;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Failures while reading the attribute are logged and not
                                // rethrown.
                                UILoggerUtils.LogException(ex, false);
                            }
                        }
                    }
                }

                return _fenrobexApplicationType.Value;
            }
        }

        private static bool _isLicensePopupLoaded;

        /// <summary>
        /// Test-and-set: returns the previous flag and leaves it true, so the first caller gets
        /// false and every later caller gets true.
        /// </summary>
        public static bool SetLicensePopupLoaded()
        {
            var ret = false;
            lock (_lock)
            {
                ret = _isLicensePopupLoaded;
                _isLicensePopupLoaded = true;
            }
            return ret;
        }

        /// <summary>
        /// True only after both SetClientLoaded and SetLocalServiceLoaded have run, in either
        /// order; neither flag is cleared anywhere in this class.
        /// </summary>
        public static bool CanLicenseDialogBeLoaded()
        {
            var ret = false;
            lock (_lock)
            {
                ret = _isClientLoaded && _isLocalServerClientLoaded;
            }

            return ret;
        }

        private static bool _isClientLoaded = false;

        public static bool IsClientLoaded
        {
            get
            {
                return _isClientLoaded;
            }
        }

        static bool _isLocalServerClientLoaded = false;

        public static void SetLocalServiceLoaded()
        {
            lock (_lock)
            {
                _isLocalServerClientLoaded = true;
            }
        }

        public static void SetClientLoaded()
        {
            lock (_lock)
            {
                _isClientLoaded = true;
            }

        }

        /// <summary>
        /// Walks up parent directories from currentPath, or from the working directory when it is
        /// null, until one contains a *.sln file; returns null if none matches up to the root.
        /// </summary>
        private static DirectoryInfo TryGetSolutionDirectoryInfo(string currentPath = null)
        {
            var directory = new DirectoryInfo(
                currentPath ?? Directory.GetCurrentDirectory());
            while (directory != null && !directory.GetFiles("*.sln").Any())
            {
                directory = directory.Parent;
            }
            return directory;
        }
    }
}

/*
 * Holds application-wide state and helpers for the management client. The static constructor fills
 * in branding text, the assembly version, OS info, refresh flags, the log and the help path; the
 * rest of the class is mostly read-only helpers. Branding comes from an XML label file next to the
 * executable, with built-in defaults as a fallback, and the resulting caption is formatted with
 * the assembly version. Environment helpers query the registry, Windows services, DNS and the exe
 * configuration. Time helpers convert between UTC and a local offset chosen by the IsSystemTime
 * setting: either the system time zone or a stored tick count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FENROBEX.Logger;
using System.Globalization;
using System.Net;
using System.Data;
using DevExpress.XtraEditors.Repository;
using System.Data.SqlClient;
using DevExpress.XtraEditors;
using Microsoft.Win32;
using System.Drawing;
using System.IO;
using System.Xml;
using System.ServiceProcess;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Proxy;
using FENROBEX.Server.Common.Security;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.ServiceModel.Configuration;
using System.ServiceModel.Channels;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;

namespace FENROBEX.Client.Winform
{
    public static partial class Globals
    {
        #region Different DOTNET Framework Versions Definitions

        /// <summary>
        /// Values produced by GetDotNetFrameworkVersions and tested by IsFrameworkInstalled.
        /// </summary>
        public enum DotNetFramework { V1_1, V2_0, V3_0, V3_5, V4_0}
        public enum MethodOfCommunication { HTTP, HTTPS, NamedPipe }

        /// <summary>
        /// Result of GetOperationSystemInfo; UNKNOWN covers every platform and version number it
        /// does not map.
        /// </summary>
        public enum WindowsVersion
        {
            WIN_7, 
            VISTA, 
            VISTA_SP2, 
            XP, 
            WIN2008, 
            WIN2003, 
            WIN2000, 
            WIN_ME, 
            WIN_98SE, 
            WIN_98, 
            WIN_95, 
            WIN_NT4, 
            WIN_NT351,
            UNKNOWN
        }
        /// <summary>
        /// Registry subkey names are parsed to decimals and compared for exact equality with these
        /// constants, so a value that matches none of them is simply not reported.
        /// </summary>
        public const decimal DOTNET_FW_V1_1 = 1.14322M;
        public const decimal DOTNET_FW_V2 = 2.050727M;
        public const decimal DOTNET_FW_V3 = 3.0M;
        public const decimal DOTNET_FW_V3_5 = 3.5M;
        public const decimal DOTNET_FW_V4 = 4.0M;

        public static string Default_Server = "SELVATOR_$$$$$$$$$$";
        #endregion

        public const string APPLICATION_TITLE = "PQSCADA Management Studio";

        public static bool RestartRequired = false;

        #region Security Elements
        //Set the default SecurityMode
        public static FENROBEX.Server.Common.Security.SecurityMode SecurityMode =
            Properties.Settings.Default.SecurityLevel == 0 ? FENROBEX.Server.Common.Security.SecurityMode.Low :
            Properties.Settings.Default.SecurityLevel == 1 ? FENROBEX.Server.Common.Security.SecurityMode.Medium :
            FENROBEX.Server.Common.Security.SecurityMode.High;
        public static bool IgnoreSSLErrors = false;
        public static bool IsCertificateValid = false;

        /// <summary>
        /// Filled in by the static constructor from the label file or the defaults below;
        /// ApplicationCaption also gets the assembly version substituted for its {0} placeholder.
        /// </summary>
        public static string ApplicationCaption = string.Empty;
        public static string ManufacturerName = string.Empty;
        public static string DefaultApplicationSkin = string.Empty;

        #endregion
        
        #region FENROBEX superlabel Definitions
        public const string DEFAULT_MANUFACTURERNAME = "Company";
        public const string DEFAULT_APPLICATIONCAPTION = "FENROBEX Management Studio {0}";
        public const string DEFAULT_SKIN = "DorratorSkin";
        #endregion

        /// <summary>
        /// Runs once, before Globals is first used, and after the static field initializers such as
        /// SecurityMode. The label data must be loaded before the caption is formatted, because the
        /// caption read from the file (or the default) is itself the format string.
        /// </summary>
        static Globals()
        {
            LoadFENROBEXLabelData(out ManufacturerName, out ApplicationCaption, out DefaultApplicationSkin);
            ApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // A caption from the label file without {0} is kept as is. One containing braces that
            // are not a valid format item would make string.Format throw here, inside the type
            // initializer.
            ApplicationCaption = string.Format(ApplicationCaption, ApplicationVersion.ToString());
            // Captured once at startup; OSVersion and GetOperationSystemInfo both read this
            // snapshot.
            _OSVersion = Environment.OSVersion;
            // Sets a DevExpress-wide static, so it affects every repository item editor in the
            // process, not just those of one form.
            RepositoryItem.EditValueChangedFiringDelay = 2000;

            // Debug, unofficial and custom-language modes start off, while every status,
            // repository, time, notification and refresh activity starts enabled.
            IsDebugMode = false;
            IsUnofficialMode = false;
            IsCustomLanguage = false;
            ActivateStatusUpdate = true;
            ActivateRepositoryUpdate = true;
            ActivateTimeUpdate = true;
            ActivateNotificationMonitoring = true;
            ActivateTreelistRefresh = true;
            AllowManagerStatusRefresh = true;
            AllowServerStatusRefresh = true;
            AllowComponentsStatusRefresh = true;
            ActivateComponentsRefresh = true;
            AllowServerRefresh = true;
            AllowComponentsRefresh = true;

            Log = new SolsaVelLog("Management");

            string startupPath = Application.StartupPath;
            // The help file is resolved relative to the executable's folder, not the current
            // working directory.
            HelpNamespace = Path.Combine(startupPath, DEFAULT_HELP_FILE_PATH);
            UserGuid = null;
        }

        /// <summary>
        /// This function loads the default application label skin, and captions
        /// </summary>
        /// <param name="ManufacturerName"></param>
        /// <param name="ApplicationCaption"></param>
        /// <param name="DefaultApplicationSkin"></param>
        public static void LoadFENROBEXLabelData(out string ManufacturerName, out string ApplicationCaption, out string DefaultApplicationSkin)
        {
            // Defaults are assigned first, so any element missing from the file keeps its default
            // value.
            ManufacturerName = DEFAULT_MANUFACTURERNAME;
            ApplicationCaption = DEFAULT_APPLICATIONCAPTION;
            DefaultApplicationSkin = DEFAULT_SKIN;

            string filepath = Application.StartupPath;
            string fullpath = Path.Combine(filepath, Globals.FENROBEX_LABEL);

            if (File.Exists(fullpath))
            {
                try
                {
                    using (XmlReader reader = XmlReader.Create(fullpath))
                    {
                        // Element names are matched at any nesting depth. If an element appears
                        // more than once, the last occurrence wins.
                        while (reader.Read())
                        {
                            reader.MoveToElement();
                            switch (reader.Name)
                            {
                                case "ManufacturerName":
                                    ManufacturerName = reader.ReadElementString();
                                    break;
                                case "ApplicationCaption":
                                    ApplicationCaption = reader.ReadElementString();
                                    break;
                                case "DefaultApplicationSkin":
                                    DefaultApplicationSkin = reader.ReadElementString();
                                    break;
                            }
                        }
                    }
                }
                catch
                {
                    // Any read or parse error resets all three values, discarding any that were
                    // read successfully before the error.
                    ManufacturerName = DEFAULT_MANUFACTURERNAME;
                    ApplicationCaption = DEFAULT_APPLICATIONCAPTION;
                    DefaultApplicationSkin = DEFAULT_SKIN;
                }
            }
            else
            {
                ManufacturerName = DEFAULT_MANUFACTURERNAME;
                ApplicationCaption = DEFAULT_APPLICATIONCAPTION;
                DefaultApplicationSkin = DEFAULT_SKIN;
            }
        }

        private static OperatingSystem _OSVersion;
        public static OperatingSystem OSVersion
        {
            get { return Globals._OSVersion; }
        }

        /// <summary>
        /// Returns the lowercased executable path registered for the http shell open command. If
        /// the registry key is absent, OpenSubKey yields null and the following call throws; the
        /// finally block still runs and closes a key that was opened.
        /// </summary>
        public static string GetDefaultBrowser()
        {
            string browser = string.Empty;
            RegistryKey key = null;
            try
            {
                key = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command");
                browser = key.GetValue(null).ToString().ToLower();
                // A value ending in "exe" is taken as a bare path. Otherwise a leading quote and
                // trailing arguments are assumed: for "\"c:\\b.exe\" %1", LastIndexOf(".exe") is
                // 5, so Substring(1, 8) returns c:\b.exe.
                if (!browser.EndsWith("exe"))
                {
                    //get rid of the enclosing quotes
                    browser = browser.Substring(1, browser.LastIndexOf(".exe") + 3);
                }
            }
            finally
            {
                if (key != null) key.Close();
            }
            return browser;
        }

        /// <summary>
        /// Maps the platform and version captured at startup to a WindowsVersion. Any combination
        /// not matched below falls through to UNKNOWN.
        /// </summary>
        public static WindowsVersion GetOperationSystemInfo()
        {
            switch (Globals._OSVersion.Platform)
            {
                case PlatformID.Win32Windows:
                    {
                        int minor;

                        minor = Globals._OSVersion.Version.Minor;
                        // For the Win9x platform, minor 0 means 95, 10 means 98 and 90 means ME;
                        // any other minor breaks out to UNKNOWN.
                        switch (minor)
                        {
                            case 0:
                                return WindowsVersion.WIN_95;

                            case 10:
                                int revision;
                                revision = Globals._OSVersion.Version.Revision;
                                if (revision.ToString() == "2222A")
                                {
                                    return WindowsVersion.WIN_98SE;
                                }
                                return WindowsVersion.WIN_98;

                            case 90:
                                return WindowsVersion.WIN_ME;
                        }
                        break;
                    }
                case PlatformID.Win32NT:
                    // For NT, majors 3 and 4 map directly. Any major above 6 is UNKNOWN.
                    switch (Globals._OSVersion.Version.Major)
                    {
                        case 3:
                            return WindowsVersion.WIN_NT351;
                        case 4:
                            return WindowsVersion.WIN_NT4;
                        case 5:
                            // Under major 5, minor 0 is WIN2000, minor 1 is XP and every higher
                            // minor is WIN2003.
                            if (Globals._OSVersion.Version.Minor == 0)
                            {
                                return WindowsVersion.WIN2000;
                            }
                            else if (Globals._OSVersion.Version.Minor == 1)
                            {
                                return WindowsVersion.XP;
                            }
                            else
                            {
                                return WindowsVersion.WIN2003;
                            }
                        case 6:
                            // Under major 6, minor 0 is Vista, and it becomes VISTA_SP2 when the
                            // revision's high 16 bits equal 2. Every other minor is reported as
                            // WIN_7.
                            if (Globals._OSVersion.Version.Minor == 0)
                            {
                                if (Globals._OSVersion.Version.MajorRevision == 2)
                                {
                                    return WindowsVersion.VISTA_SP2;
                                }

                                return WindowsVersion.VISTA;
                            }
                            else
                            {
                                return WindowsVersion.WIN_7;
                            }
                    }
                    break;
            }
            return WindowsVersion.UNKNOWN;
        }

        /// <summary>
        /// Lists the known framework versions found as "v"-prefixed subkeys of the setup registry
        /// key, in registry enumeration order. Names that parse to a value outside the five
        /// constants are ignored. If the key is absent, OpenSubKey returns null and the method
        /// throws.
        /// </summary>
        public static List<DotNetFramework> GetDotNetFrameworkVersions()
        {
            RegistryKey installed_versions = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP");
            string[] version_names = installed_versions.GetSubKeyNames();

            List<DotNetFramework> DotNet_List = new List<DotNetFramework>();
            for (int i = 0; i < version_names.Length; i++)
            {
                // Subkeys not starting with "v" (case-insensitive) are skipped.
                if (!version_names[i].StartsWith("v", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                decimal Value = 0;
                // Decimal.TryParse uses the current culture, so names like "v3.5" usually parse
                // here, but names with more than one dot fail and take the branch below.
                if (Decimal.TryParse(version_names[i].Remove(0, 1), out Value))
                {
                    int SP = Convert.ToInt32(installed_versions.OpenSubKey(version_names[i]).GetValue("SP", 0));
                    if (Value == DOTNET_FW_V1_1)
                    {
                        DotNet_List.Add(DotNetFramework.V1_1);
                    }
                    else if (Value == DOTNET_FW_V2)
                    {
                        DotNet_List.Add(DotNetFramework.V2_0);
                    }
                    else if (Value == DOTNET_FW_V3)
                    {
                        DotNet_List.Add(DotNetFramework.V3_0);
                    }
                    else if (Value == DOTNET_FW_V3_5)
                    {
                        DotNet_List.Add(DotNetFramework.V3_5);
                    }
                    else if (Value == DOTNET_FW_V4)
                    {
                        DotNet_List.Add(DotNetFramework.V4_0);
                    }
                }
                else
                {
                    // For a name with two dots, the second dot is dropped: "v1.2.345" becomes
                    // "1.2345". This lets a three-part version compare against a single decimal
                    // constant.
                    string StringValue = version_names[i].Remove(0, 1);
                    string[] containedValues;
                    if (StringValue.LastIndexOf(".") > 1)
                    {
                        containedValues = StringValue.Split('.');
                        StringValue = containedValues[0] + "." + containedValues[1] + containedValues[2];
                    }
                    // Parsed with the invariant culture. A string that still is not a decimal
                    // throws FormatException out of the whole method.
                    decimal DecimalValue = Convert.ToDecimal(StringValue, CultureInfo.InvariantCulture);
                    if (DecimalValue == DOTNET_FW_V1_1)
                    {
                        DotNet_List.Add(DotNetFramework.V1_1);
                    }
                    else if (DecimalValue == DOTNET_FW_V2)
                    {
                        DotNet_List.Add(DotNetFramework.V2_0);
                    }
                    else if (DecimalValue == DOTNET_FW_V3)
                    {
                        DotNet_List.Add(DotNetFramework.V3_0);
                    }
                    else if (DecimalValue == DOTNET_FW_V3_5)
                    {
                        DotNet_List.Add(DotNetFramework.V3_5);
                    }
                    else if (DecimalValue == DOTNET_FW_V4)
                    {
                        DotNet_List.Add(DotNetFramework.V4_0);
                    }
                }
            }
            return DotNet_List;
        }

        /// <summary>
        /// Re-reads the registry on every call rather than caching, and any registry exception from
        /// GetDotNetFrameworkVersions propagates.
        /// </summary>
        public static bool IsFrameworkInstalled(DotNetFramework framework)
        {
            List<DotNetFramework> frameworksList = GetDotNetFrameworkVersions();
            foreach (var item in frameworksList)
            {
                if (item == framework)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// These URL properties return the stored constants unchanged; nothing is computed per
        /// call.
        /// </summary>
        public static string ServerHttpURL
        {
            get
            {
                return LOCAL_SERVER_URL;
            }
        }

        public static string ServerNetPipeURL
        {
            get
            {
                return SERVER_NAMEDPIPE_URL;
            }
        }

        public static string ManagerURL
        {
            get 
            { 
                return LOCAL_MANAGER_URL; 
            }
        }

        private static string ManagerSecureURL
        {
            get 
            { 
                return MANAGER_HTTPS_URL; 
            }
        }

        /// <summary>
        /// Returns the first installed service whose ServiceName matches exactly (case-sensitive),
        /// or null when none does.
        /// </summary>
        public static ServiceController GetService(string serviceName)
        {
            ServiceController[] services = ServiceController.GetServices();
            foreach (ServiceController service in services)
            {
                if (service.ServiceName == serviceName)
                {
                    return service;
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves the host's own name through DNS, so the result depends on name resolution, and
        /// it can hold both IPv4 and IPv6 entries.
        /// </summary>
        public static List<IPAddress> GetAllLocalMachineAddresses(bool includeLocalIP)
        {
            List<IPAddress> addressList = new List<IPAddress>();
            string strMachineName = Dns.GetHostName();
            addressList.AddRange(Dns.GetHostAddresses(strMachineName));
            
            //This address might be duplicated
            if (includeLocalIP)
            {
                addressList.Add(IPAddress.Loopback);
            }

            return addressList;
        }

        /// <summary>
        /// Determines if Server And Client are on the same local machine
        /// </summary>
        /// <param name="serverIP"></param>
        /// <returns></returns>
        public static bool CheckIfServerAndClientOnSameMachine(IPAddress serverIP)
        {
            List<IPAddress> localIPList = Globals.GetAllLocalMachineAddresses(true);

            //Check if the server IP is one of the local IPs
            return localIPList.Exists(i => i.ToString() == serverIP.ToString());
        }

        /// <summary>
        /// Determines if Server And Client are on the same local machine
        /// </summary>
        /// <param name="Address"></param>
        /// <returns></returns>
        public static bool CheckIfServerAndClientOnSameMachine(Uri address)
        {
            // Resolves the URI's host and returns true as soon as any of its addresses is local.
            // An empty resolution yields false, and DNS failures propagate as exceptions.
            foreach (IPAddress serverIP in Dns.GetHostAddresses(address.DnsSafeHost))
            {
                //Check if the server IP is one of the local IPs
                bool sameMachine = CheckIfServerAndClientOnSameMachine(serverIP);

                if (sameMachine)
                {
                    return true;
                }
            }

            return false;
        }

        public static IPAddress GetIPAddressOfMachine(string url)
        {
            IPAddress returnIP = null;

            List<IPAddress> addressList = new List<IPAddress>(); 
            string strMachineName = Dns.GetHostName();
            addressList.AddRange(Dns.GetHostAddresses(strMachineName));
            
            Uri serverAddress = new Uri(url);
            IPAddress[] serverIPList = Dns.GetHostAddresses(serverAddress.DnsSafeHost);

            // Returns the first IPv4 address among the local host's resolved addresses, or null if
            // there is none.
            foreach (IPAddress addr in addressList)
            {
                if (addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    returnIP = addr;
                    break;
                }
            }
            return returnIP;
        }

        /// <summary>
        /// Returns true only when the exe configuration's "clientEndpointBehavior" names a client
        /// certificate find value that is non-empty and installed in the LocalMachine store. Every
        /// exception, including a missing behavior or section, is swallowed and reported as false.
        /// </summary>
        public static bool CheckIfClientCertificatesInstalled()
        {
            try
            {
                System.Configuration.Configuration conf =
                    System.Configuration.ConfigurationManager.OpenExeConfiguration(
                    System.Configuration.ConfigurationUserLevel.None);

                ServiceModelSectionGroup serviceModel = ServiceModelSectionGroup.GetSectionGroup(conf);
                try
                {
                    EndpointBehaviorElement EndpointBehaviorConfigElement;
                    // If the behavior is not configured, the indexer yields null and the next line
                    // throws. The inner catch turns that into false.
                    EndpointBehaviorConfigElement = ((EndpointBehaviorElement)
                        (serviceModel.Behaviors.EndpointBehaviors["clientEndpointBehavior"]));
                    System.Configuration.PropertyInformation propertyInformation
                        = EndpointBehaviorConfigElement.ElementInformation.Properties["clientCredentials"];
                    if (propertyInformation == null)
                    {
                        return (false);
                    }

                    ClientCredentialsElement ClientCredentials;
                    ClientCredentials = propertyInformation.Value as ClientCredentialsElement;
                    string ClientCertificateText = ClientCredentials.ClientCertificate.FindValue;

                    if (!String.IsNullOrEmpty(ClientCertificateText) &&
                        SSLCertificate.IsCertificateInstalled(ClientCertificateText, StoreLocation.LocalMachine))
                    {
                        return (true);
                    }
                }
                catch
                {
                }
            }
            catch
            {
            }

            return (false);
        }

        /// <summary>
        /// This function is used to obtain the correct time with the correct offset
        /// </summary>
        /// <returns></returns>
        public static DateTime GetCurrentTimeWithCorrectOffset()
        {
            // Uses GetGMTOffset, so the result follows the IsSystemTime setting. The returned
            // DateTime keeps Kind Utc even though it represents local wall time.
            return DateTime.UtcNow + GetGMTOffset();
        }

        /// <summary>
        /// Always uses the system time zone, ignoring the IsSystemTime and GMTOffset settings.
        /// </summary>
        public static TimeSpan GetSystemGMTOffset()
        {
            TimeSpan tsOffSet = System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now);
            return tsOffSet;
        }

        /// <summary>
        /// Calculates the time of current time zone
        /// </summary>
        /// <param name="Offset">The current time zone offset</param>
        /// <returns></returns>
        public static DateTime CalculateCurrentTime(TimeSpan Offset)
        {
            // Adding a TimeSpan keeps the Kind of UtcNow, so the result is still marked Utc.
            return DateTime.UtcNow + Offset;
        }

        /// <summary>
        /// Convert the time span into GMT format
        /// </summary>
        /// <param name="Time">Represents a span of time</param>
        /// <returns></returns>
        public static string ConvertTimeSpanToGMTFormat(TimeSpan Time)
        {
            string TimeGMTFormat = string.Empty;

            // Only the Hours and Minutes components are used, and the sign comes from the whole
            // span. -5:30 gives "-05:30"; a span of 1 day 2 hours gives "+02:00", because days and
            // seconds are dropped.
            String HumanRepresentation = Math.Abs(Time.Hours).ToString("D2") + ":" +
                                         Math.Abs(Time.Minutes).ToString("D2");
            if (Time >= TimeSpan.Zero)
            {
                TimeGMTFormat = "+" + HumanRepresentation;
            }
            else
            {
                TimeGMTFormat = "-" + HumanRepresentation;
            }
            return TimeGMTFormat;
        }

        /// <summary>
        /// This function is used to convert the date from local time to UTC
        /// </summary>
        /// <param name="Date">The date to convert</param>
        /// <returns></returns>
        public static DateTime FromLocalTimeToUTC(DateTime Date)
        {
            //Don't change the min/max value
            if (Date == DateTime.MaxValue || Date == DateTime.MinValue)
            {
                // MinValue and MaxValue pass through unchanged, so they still work as sentinels.
                // It also keeps Add from going out of range at these extremes; dates just inside
                // the limits can still throw.
                return Date;
            }

            // The offset is taken for the current moment, not for Date, so a date in the other
            // daylight-saving period is shifted by today's offset. Example: 14:00 with +02:00
            // becomes 12:00. The stored GMTOffset setting is a tick count, e.g. 108,000,000,000
            // ticks is 3 hours.
            if (FENROBEX.Client.Winform.Properties.Settings.Default.IsSystemTime)
            {
                //Add the Time Zone of the  UTC
                Date = Date.Add(-TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now));
            }
            else
            {
                //Add the Time Zone of the UTC
                TimeSpan GMTOffset = new TimeSpan(Properties.Settings.Default.GMTOffset);
                Date = Date.Add(-GMTOffset);
            }
            return Date;
        }

        /// <summary>
        /// This function is used to convert the time from local time to UTC
        /// </summary>
        /// <param name="Time">the time to convert</param>
        /// <returns></returns>
        public static TimeSpan FromLocalTimeToUTC(TimeSpan Time)
        {
            //Don't change the min/max value
            if (Time == TimeSpan.MaxValue || Time == TimeSpan.MinValue)
            {
                // Same sentinel rule as the DateTime overload, applied to TimeSpan extremes.
                return Time;
            }

            // The result is not wrapped to a day: 01:00 with a +02:00 offset becomes a negative
            // span of -01:00.
            if (FENROBEX.Client.Winform.Properties.Settings.Default.IsSystemTime)
            {
                //Add the Time Zone of the  UTC
                Time = Time.Add(-TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now));
            }
            else
            {
                //Add the Time Zone of the UTC
                TimeSpan GMTOffset = new TimeSpan(Properties.Settings.Default.GMTOffset);
                Time = Time.Add(-GMTOffset);
            }
            return Time;
        }

        /// <summary>
        /// This function is used to convert the date from UTC to local time
        /// </summary>
        /// <param name="Date">date to convert</param>
        /// <returns></returns>
        public static DateTime FromUTCToLocalTime(DateTime Date)
        {
            //Don't change the min/max value
            if (Date == DateTime.MaxValue || Date == DateTime.MinValue)
            {
                // Sentinel dates are returned untouched, mirroring FromLocalTimeToUTC, so a round
                // trip preserves them.
                return Date;
            }

            // Adds the same offset that FromLocalTimeToUTC subtracts. A round trip therefore
            // restores the value, as long as the setting and current offset do not change in
            // between.
            if (FENROBEX.Client.Winform.Properties.Settings.Default.IsSystemTime)
            {
                //Add the Time Zone of the UTC
                Date = Date.Add(TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now));
            }
            else
            {
                //Add the Time Zone of the UTC
                TimeSpan GMTOffset = new TimeSpan(Properties.Settings.Default.GMTOffset);
                Date = Date.Add(GMTOffset);
            }
            return Date;
        }

        /// <summary>
        /// This function is used to convert the time from UTC to local
        /// </summary>
        /// <param name="Time">time to convert</param>
        /// <returns></returns>
        public static TimeSpan FromUTCToLocalTime(TimeSpan Time)
        {
            //Don't change the min/max value
            if (Time == TimeSpan.MaxValue || Time == TimeSpan.MinValue)
            {
                // Extreme spans are returned unchanged, so the offset addition below cannot
                // overflow at these values.
                return Time;
            }

            // 23:00 with a +02:00 offset becomes 1.01:00:00, a span longer than a day, not 01:00.
            if (FENROBEX.Client.Winform.Properties.Settings.Default.IsSystemTime)
            {
                //Add the Time Zone of the UTC
                Time = Time.Add(TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now));
            }
            else
            {
                //Add the Time Zone of the UTC
                TimeSpan GMTOffset = new TimeSpan(Properties.Settings.Default.GMTOffset);
                Time = Time.Add(GMTOffset);
            }
            return Time;
        }

        /// <summary>
        /// This function is used to return the GMT offset
        /// </summary>
        /// <returns></returns>
        public static TimeSpan GetGMTOffset()
        {
            // Single source of the offset used by GetCurrentTimeWithCorrectOffset. It mirrors the
            // branch choice of the conversion methods above.
            if (FENROBEX.Client.Winform.Properties.Settings.Default.IsSystemTime)
            {
                return System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.Now);
            }
            else
            {
                return new TimeSpan(Properties.Settings.Default.GMTOffset);
            }
        }
        /// <summary>
        /// Grows the target button to fit its content while keeping the gap to the button on its
        /// right, so the button expands leftwards. Example: target at X=100, width 75, right button
        /// at X=185 gives a gap of 10; a best width of 90 moves the target to X=85.
        /// </summary>
        public static void ResizeAndMoveButtonControl(SimpleButton targetButton,
                                                      SimpleButton buttonOnRight)
        {
            Point targetLocation = targetButton.Location;

            int destLeftEdge =
                buttonOnRight.Location.X -
                (targetLocation.X + targetButton.Width); ;

            Size bestSize = targetButton.CalcBestSize();
            // The width never shrinks below the current width, and the height is kept, so only
            // widening happens.
            bestSize.Width = Math.Max(bestSize.Width, targetButton.Width);
            bestSize.Height = targetButton.Height;
            targetButton.Size = bestSize;

            int newDestX = buttonOnRight.Location.X - destLeftEdge - bestSize.Width;
            Point newTargetLocation = new Point(newDestX, targetButton.Location.Y);
            targetButton.Location = newTargetLocation;
        }

        /// <summary>
        /// Measured with GDI TextRenderer, matching how WinForms controls draw text.
        /// </summary>
        public static int CalculateTextLengthInPixels(string text, Font font)
        {
            return TextRenderer.MeasureText(text, font).Width;
        }

        /// <summary>
        /// Removes only the exact lowercase tags "&lt;br&gt;", "&lt;h3&gt;" and "&lt;/h3&gt;".
        /// Other tags and other letter casings are left as they are, and a null text throws.
        /// </summary>
        public static string ClearHTMLTags(string text)
        {
            if (text.Contains("<br>"))
            {
                text = text.Replace("<br>", "");
            }

            if (text.Contains("<h3>"))
            {
                text = text.Replace("<h3>", "");
            }

            if (text.Contains("</h3>"))
            {
                text = text.Replace("</h3>", "");
            }

            return text;
        }

        /// <summary>
        /// This function is used to save the data from the source file
        /// </summary>
        /// <param name="basicName"></param>
        /// <param name="FileData"></param>
        /// <returns></returns>
        public static string SaveDataToTempFile(string basicName, byte[] FileData)
        {
            string returnString = string.Empty;

            // A new GUID prefix makes each call write a distinct file in the user's temp folder,
            // even for the same basicName.
            string actualFileName = Guid.NewGuid().ToString() + "_" + basicName;
            string tempPath;

            // Exceptions are logged and not rethrown, so callers get no exception on a failed
            // write.
            try
            {
                tempPath = Path.GetTempPath();
                returnString = Path.Combine(tempPath, actualFileName);
                File.WriteAllBytes(returnString, FileData);
            }
            catch
            {
                Globals.Log.Report(LogType.Error, "Failed to write file data to Windows temporary folder.", "system");
            }
            return returnString;
        }

        /// <summary>
        /// Returns true only for SslPolicyErrors.None; every other value, including combined flags,
        /// ends as false.
        /// </summary>
        private static bool IsValid(System.Net.Security.SslPolicyErrors policyErrors)
        {
            bool isValid = false;

            switch (policyErrors)
            {
                case System.Net.Security.SslPolicyErrors.None:
                    isValid = true; //No error, so we return true
                    break;

                case System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable:
                    isValid = false;
                    break;

                case System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors:
                    isValid = false;
                    break;

                case System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch:
                    isValid = false;
                    break;

                default:

                    if (policyErrors == (System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch
                                        | System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors))
                    {
                        isValid = true;
                    }

                    isValid = false;
                    break;
            }

            return isValid;
        }

        /// <summary>
        /// This function is used to find the specific binding from the URL
        /// </summary>
        /// <param name="url"></param>
        /// <param name="bindingString"></param>
        /// <returns></returns>
        public static Nullable<FENROBEXProxyFactory.Bindings> ExtractBindingFromUrl(Uri url, out string bindingString)
        {
            // bindingString is cleared first, so it is empty whenever null is returned.
            bindingString = string.Empty;

            if (url == null)
            {
                return null;
            }
            else if (url.ToString().ToLower().StartsWith("https"))
            {
                // "https" is tested before "http" because every https URL also starts with "http".
                // The comparison is case-insensitive through ToLower.
                bindingString = "https";
                return FENROBEXProxyFactory.Bindings.Https;
            }
            else if (url.ToString().ToLower().StartsWith("http"))
            {
                bindingString = "http";
                return FENROBEXProxyFactory.Bindings.BasicHttp;
            }
            else
            {
                // Any scheme other than http or https, not only net.pipe, is treated as the named
                // pipe binding.
                bindingString = "net.pipe";
                return FENROBEXProxyFactory.Bindings.NamedPipes;
            }
        }

        public static string GetData()
        {
            return DATA;
        }
    }
}

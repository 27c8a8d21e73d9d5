/*
 * Holds the server's settings in memory and moves them to and from a configuration store through
 * an IServerDAL. The constructor first fills every field from the constants. Load then overwrites
 * most of them with stored values, and Save writes most of them back, each under its own
 * ConfigParams key. The two host address strings are parsed into Uri objects when they are
 * assigned, so a malformed address fails at that point. Aliases and DirectAccess start empty and
 * are never read or written by Load or Save.
 */
using FENROBEX.Server.Common.Configuration;
using FENROBEX.Server.DAL;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace FENROBEX.Server
{
    /// <summary>
    /// Construct with a DAL, then call Load to replace the defaults with stored values. Save can
    /// run at any point after construction, because every property it reads has already been
    /// initialized by the constructor.
    /// </summary>
    public class FENROBEXServerConfiguration
    {
        #region Constants 

        // General
        private const string DEFAULT_VirtualName = "FENROBEX Server";
        /// <summary>
        /// The two address defaults must be absolute URIs, because the constructor passes them
        /// through setters that call new Uri, which throws for a relative string.
        /// </summary>
        private const string DEFAULT_HttpBaseHostAdressURI = "http://localhost/FENROBEX";
        private const string DEFAULT_NamedPipeHostAdressURI = "net.pipe://localhost/FENROBEX";
        /// <summary>
        /// ComponentsFile is set from this default but never persisted, so it keeps this value
        /// unless code assigns the property.
        /// </summary>
        private const string DEFAULT_ComponentsDirectory = "SolsaVels";
        private const string DEFAULT_ComponentsFile = "SolsaVels.xml";
        private const string DEFAULT_LoggerPath = "Logs";
        /// <summary>
        /// DataSourceType is saved and loaded as a plain string; no check here limits it to known
        /// values.
        /// </summary>
        private const string DEFAULT_DataSourceType = "None";
        private const string DEFAULT_DataSourceConnectionString = "";
        private const bool DEFAULT_EnableBasicHttpHost = true;
        private const bool DEFAULT_EnableNamedPipeHost = true;
        private const bool DEFAULT_EnableComponentScan = true;
        private const bool DEFAULT_EnableServerPublicize = true;

        // Database Maintenance
        private const bool DEFAULT_DatabaseMaintenance = true;
        /// <summary>
        /// Of the four maintenance steps, only reindexing is enabled by default.
        /// </summary>
        private const bool DEFAULT_DatabaseMaintenance_DoReindex = true;
        private const bool DEFAULT_DatabaseMaintenance_DoTruncateLog = false;
        private const bool DEFAULT_DatabaseMaintenance_DoShrinkLog = false;
        private const bool DEFAULT_DatabaseMaintenance_DoShrinkDatabase = false;

        // Security
        private const bool DEFAULT_Security_IsSecurityEnabled = false;
        private const bool DEFAULT_Security_IsPrimarySecurityServer = true;
        /// <summary>
        /// In C# a const of type Uri can only be null, so any non-null URL must come from Load or
        /// the property setter.
        /// </summary>
        private const Uri DEFAULT_Security_PrimarySecurityServerURL = null;
        private const string DEFAULT_Security_PrimarySecurityServerPhysicalName = null;
        private const string DEFAULT_Security_AdminPassword = null;



        #endregion Constants

        #region Private Variables

        /// <summary>
        /// Save and Load both reach the store only through this object's Configuration member. The
        /// constructor keeps the reference without checking it for null.
        /// </summary>
        private IServerDAL _DAL;

        private string _VirtualName;

        private string _HttpBaseHostAdressURIString;
        /// <summary>
        /// Updated by the HttpBaseHostAdressURIString setter, right after the string is stored.
        /// </summary>
        private Uri _HttpBaseHostAdressURI;

        private string _NamedPipeHostAdressURIString;
        private Uri _NamedPipeHostAdressURI;

        private string _ComponentsDirectory;
        private string _ComponentsFile;
        private string _LoggerPath;

        private string _DataSourceType;
        private string _DataSourceConnectionString;

        private bool _EnableBasicHttpHost;
        private bool _EnableNamedPipeHost;
        private bool _EnableComponentScan;
        private bool _EnableServerPublicize;

        private bool _DatabaseMaintenance;
        private bool _DatabaseMaintenance_DoReindex;
        private bool _DatabaseMaintenance_DoTruncateLog;
        private bool _DatabaseMaintenance_DoShrinkLog;
        private bool _DatabaseMaintenance_DoShrinkDatabase;

        private bool _IsSecurityEnabled;
        private bool _IsPrimarySecurityServer;
        private Uri _PrimarySecurityServerURL;
        private string _PrimarySecurityServerPhysicalName;
        /// <summary>
        /// Created empty in the constructor and never replaced. Callers change the instance
        /// returned by Aliases, and these entries exist only in memory.
        /// </summary>
        private Dictionary<string, string> _Aliases;
        /// <summary>
        /// Like _Aliases, this set is created once, changed by callers through the DirectAccess
        /// property, and never persisted.
        /// </summary>
        private HashSet<string> _DirectAccess;
        /// <summary>
        /// Held and saved exactly as assigned, with no transformation in this class.
        /// </summary>
        private string _AdminPassword;

        #endregion Private Variables

        #region Public Property

        public string VirtualName { get { return _VirtualName; } set { _VirtualName = value; } }

        public string HttpBaseHostAdressURIString
        {
            get { return _HttpBaseHostAdressURIString; }
            // The string is stored before parsing. When new Uri throws for null or non-absolute
            // input, the new string is kept, the Uri field keeps its old value, and the exception
            // reaches the caller.
            set { _HttpBaseHostAdressURIString = value; _HttpBaseHostAdressURI = new Uri(value); }
        }

        /// <summary>
        /// Parses the stored string again on every read, so each call returns a separate Uri
        /// instance.
        /// </summary>
        public Uri HttpBaseHostAdressURI { get { return new Uri(_HttpBaseHostAdressURIString); } }

        public string NamedPipeHostAdressURIString
        {
            get { return _NamedPipeHostAdressURIString; }
            // Same order as the HTTP setter: the string is stored first, then parsing may throw.
            set { _NamedPipeHostAdressURIString = value; _NamedPipeHostAdressURI = new Uri(value); }
        }

        /// <summary>
        /// Also builds a new Uri from the string on each read.
        /// </summary>
        public Uri NamedPipeHostAdressURI { get { return new Uri(_NamedPipeHostAdressURIString); } }

        public string ComponentsDirectory { get { return _ComponentsDirectory; } set { _ComponentsDirectory = value; } }
        public string ComponentsFile { get { return _ComponentsFile; } set { _ComponentsFile = value; } }
        public string LoggerPath { get { return _LoggerPath; } set { _LoggerPath = value; } }

        public string DataSourceConnectionString { get { return _DataSourceConnectionString; } set { _DataSourceConnectionString = value; } }
        public string DataSourceType { get { return _DataSourceType; } set { _DataSourceType = value; } }

        public bool EnableBasicHttpHost { get { return _EnableBasicHttpHost; } set { _EnableBasicHttpHost = value; } }
        public bool EnableNamedPipeHost { get { return _EnableNamedPipeHost; } set { _EnableNamedPipeHost = value; } }
        public bool EnableComponentScan { get { return _EnableComponentScan; } set { _EnableComponentScan = value; } }
        public bool EnableServerPublicize { get { return _EnableServerPublicize; } set { _EnableServerPublicize = value; } }

        public bool DatabaseMaintenance { get { return _DatabaseMaintenance; } set { _DatabaseMaintenance = value; } }
        public bool DatabaseMaintenance_DoReindex { get { return _DatabaseMaintenance_DoReindex; } set { _DatabaseMaintenance_DoReindex = value; } }
        public bool DatabaseMaintenance_DoTruncateLog { get { return _DatabaseMaintenance_DoTruncateLog; } set { _DatabaseMaintenance_DoTruncateLog = value; } }
        public bool DatabaseMaintenance_DoShrinkLog { get { return _DatabaseMaintenance_DoShrinkLog; } set { _DatabaseMaintenance_DoShrinkLog = value; } }
        public bool DatabaseMaintenance_DoShrinkDatabase { get { return _DatabaseMaintenance_DoShrinkDatabase; } set { _DatabaseMaintenance_DoShrinkDatabase = value; } }

        /// <summary>
        /// Get-only: the collection itself cannot be swapped, but its contents can be changed
        /// through this reference.
        /// </summary>
        public Dictionary<string, string> Aliases { get { return _Aliases; } }
        public HashSet<string> DirectAccess { get { return _DirectAccess; } }

        public bool IsSecurityEnabled { get { return _IsSecurityEnabled; } set { _IsSecurityEnabled = value; } }
        public bool IsPrimarySecurityServer { get { return _IsPrimarySecurityServer; } set { _IsPrimarySecurityServer = value; } }
        public Uri PrimarySecurityServerURL { get { return _PrimarySecurityServerURL; } set { _PrimarySecurityServerURL = value; } }
        public string PrimarySecurityServerPhysicalName { get { return _PrimarySecurityServerPhysicalName; } set { _PrimarySecurityServerPhysicalName = value; } }

        public string AdminPassword { get { return _AdminPassword; } set { _AdminPassword = value; } }

        #endregion Public Property

        #region Constructor

        public FENROBEXServerConfiguration(IServerDAL DAL)
        {
            _DAL = DAL;


            _VirtualName = DEFAULT_VirtualName;
            // Uses the setter, not the field, so _HttpBaseHostAdressURI is parsed here too.
            HttpBaseHostAdressURIString = DEFAULT_HttpBaseHostAdressURI;
            NamedPipeHostAdressURIString = DEFAULT_NamedPipeHostAdressURI;
            _ComponentsDirectory = DEFAULT_ComponentsDirectory;
            _ComponentsFile = DEFAULT_ComponentsFile;
            _LoggerPath = DEFAULT_LoggerPath;

            _DataSourceType = DEFAULT_DataSourceType;
            _DataSourceConnectionString = DEFAULT_DataSourceConnectionString;

            _EnableBasicHttpHost = DEFAULT_EnableBasicHttpHost;
            _EnableNamedPipeHost = DEFAULT_EnableNamedPipeHost;
            _EnableComponentScan = DEFAULT_EnableComponentScan;
            _EnableServerPublicize = DEFAULT_EnableServerPublicize;

            _DatabaseMaintenance = DEFAULT_DatabaseMaintenance;
            _DatabaseMaintenance_DoReindex = DEFAULT_DatabaseMaintenance_DoReindex;
            _DatabaseMaintenance_DoTruncateLog = DEFAULT_DatabaseMaintenance_DoTruncateLog;
            _DatabaseMaintenance_DoShrinkLog = DEFAULT_DatabaseMaintenance_DoShrinkLog;
            _DatabaseMaintenance_DoShrinkDatabase = DEFAULT_DatabaseMaintenance_DoShrinkDatabase;


            _IsSecurityEnabled = DEFAULT_Security_IsSecurityEnabled;
            _IsPrimarySecurityServer = DEFAULT_Security_IsPrimarySecurityServer;
            _PrimarySecurityServerURL = DEFAULT_Security_PrimarySecurityServerURL;

            _AdminPassword = DEFAULT_Security_AdminPassword;


            // Both collections are created here and nowhere else, so Aliases and DirectAccess
            // never return null.
            _Aliases = new Dictionary<string,string>();
            _DirectAccess = new HashSet<string>();
        }

        #endregion Constructor



        /// <summary>
        /// Writes each setting as a string, one key per call. Booleans go through bool.ToString, so
        /// they are stored as "True" or "False". ComponentsFile, DataSourceConnectionString,
        /// Aliases and DirectAccess are not written. There is no try block, so if one call throws,
        /// the keys before it stay written and the later ones are skipped.
        /// </summary>
        public void Save()
        {
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.VirtualName, VirtualName);
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.BaseVirtualDirectoryURL, HttpBaseHostAdressURIString);
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.NamedPipeVirtualDirectoryURL, NamedPipeHostAdressURIString);
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.COMPONENTS_DIRECTORY, ComponentsDirectory);

            // Each flag is converted to text here; Load reads the same key back with
            // GetConfiguration<bool>, leaving the parsing to the DAL.
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.ENABLE_BASIC_HTTP_HOST, EnableBasicHttpHost.ToString());
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.ENABLE_NAMED_PIPE_HOST, EnableNamedPipeHost.ToString());
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.EnableComponentDirectoryScan, EnableComponentScan.ToString());
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.ENABLE_SERVER_PUBLICIZE, EnableServerPublicize.ToString());

            _DAL.Configuration.SetConfiguration<string>(ConfigParams.LoggerFileLocation, LoggerPath);
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.DATA_SOURCE_TYPE, DataSourceType);

            _DAL.Configuration.SetConfiguration<string>(ConfigParams.DatabaseMaintenance, DatabaseMaintenance.ToString());
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.DATABASE_MAINTENANCE_DO_REINDEX, DatabaseMaintenance_DoReindex.ToString());
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.DATABASE_MAINTENANCE_DO_TRUNCATELOG, DatabaseMaintenance_DoTruncateLog.ToString());
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.DATABASE_MAINTENANCE_DO_SHRINKLOG, DatabaseMaintenance_DoShrinkLog.ToString());
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.DATABASE_MAINTENANCE_DO_SHRINKDATABASE, DatabaseMaintenance_DoShrinkDatabase.ToString());

            _DAL.Configuration.SetConfiguration<string>(ConfigParams.EnableSecurity, IsSecurityEnabled.ToString());
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.IsPrimarySecurityServer, IsPrimarySecurityServer.ToString());
            // Calling ToString on a null Uri would throw, so a missing URL is written as null.
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.PrimarySecurityServerURL, PrimarySecurityServerURL == null ? null : PrimarySecurityServerURL.ToString());
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.PrimarySecurityServerPhysicalName, PrimarySecurityServerPhysicalName);

            // The admin password is written exactly as held, with the other security keys.
            _DAL.Configuration.SetConfiguration<string>(ConfigParams.AdminPassword, AdminPassword);
        }

        /// <summary>
        /// Reads back the keys that Save writes, asking the DAL for string, bool or Uri as each
        /// field needs. All reads share one try with an empty catch, so the first read that throws
        /// silently ends loading. Fields read before it hold stored values; the rest keep whatever
        /// they held, such as constructor defaults. ComponentsFile and DataSourceConnectionString
        /// are never read, so they keep their current values.
        /// </summary>
        public void Load()
        {
            try
            {
                _VirtualName = _DAL.Configuration.GetConfiguration<string>(ConfigParams.VirtualName);
                // Goes through the setter so the Uri field is refreshed. A stored value that is
                // null or not absolute throws here. The catch swallows it, and every setting after
                // this line stays unloaded.
                HttpBaseHostAdressURIString = _DAL.Configuration.GetConfiguration<string>(ConfigParams.BaseVirtualDirectoryURL);
                NamedPipeHostAdressURIString = _DAL.Configuration.GetConfiguration<string>(ConfigParams.NamedPipeVirtualDirectoryURL);
                _ComponentsDirectory = _DAL.Configuration.GetConfiguration<string>(ConfigParams.COMPONENTS_DIRECTORY);

                _LoggerPath = _DAL.Configuration.GetConfiguration<string>(ConfigParams.LoggerFileLocation);
                _DataSourceType = _DAL.Configuration.GetConfiguration<string>(ConfigParams.DATA_SOURCE_TYPE);

                // From here on, each flag depends on the DAL turning the stored text, for example
                // "True", into a bool.
                _EnableBasicHttpHost = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.ENABLE_BASIC_HTTP_HOST);
                _EnableNamedPipeHost = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.ENABLE_NAMED_PIPE_HOST);
                _EnableComponentScan = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.EnableComponentDirectoryScan);
                _EnableServerPublicize = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.ENABLE_SERVER_PUBLICIZE);

                _DatabaseMaintenance = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DatabaseMaintenance);
                _DatabaseMaintenance_DoReindex = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATABASE_MAINTENANCE_DO_REINDEX);
                _DatabaseMaintenance_DoTruncateLog = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATABASE_MAINTENANCE_DO_TRUNCATELOG);
                _DatabaseMaintenance_DoShrinkLog = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATABASE_MAINTENANCE_DO_SHRINKLOG);
                _DatabaseMaintenance_DoShrinkDatabase = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATABASE_MAINTENANCE_DO_SHRINKDATABASE);

                // The security settings are loaded last, so a failure in any earlier read leaves
                // them at their previous values.
                _IsSecurityEnabled = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.EnableSecurity);
                _IsPrimarySecurityServer = _DAL.Configuration.GetConfiguration<bool>(ConfigParams.IsPrimarySecurityServer);
                // Read directly as a Uri, while Save wrote it through ToString; how the text
                // becomes a Uri is up to the DAL.
                _PrimarySecurityServerURL = _DAL.Configuration.GetConfiguration<Uri>(ConfigParams.PrimarySecurityServerURL);
                _PrimarySecurityServerPhysicalName = _DAL.Configuration.GetConfiguration<string>(ConfigParams.PrimarySecurityServerPhysicalName);

                // Loaded as stored. Because this is the final read, it only runs when every
                // earlier read succeeded.
                _AdminPassword = _DAL.Configuration.GetConfiguration<string>(ConfigParams.AdminPassword);
            }
            catch { }
        }
    }
}

/*
 * Keeps the server's configuration metadata in memory: custom parameter definitions read from
 * CustomConfiguration.xml, per-unit-type parameter definitions built from a tree of XML files,
 * tree and map icons, and tag and filter lists. The single instance is created lazily. Init
 * computes the folder paths, then BeforeStart loads each source in its own try block, so one
 * failing source only logs an error. Parameter values are stored through SolsaVelsManager's
 * ServerDAL, and changes raise system events. The custom list, tags and filters each have a
 * reader-writer lock, and a separate lock serialises writes of the custom XML file.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationGroups;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.PowerQuality;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Tag;
using FENROBEX.Service;
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Common;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Server.Components;
using FENROBEX.PQZxml;
using FENROBEX.Data.Events;
using Microsoft.Win32;
using FENROBEX.Data.License;
using FENROBEX.CommonTask;
using FENROBEX.Data.Network.Certificate;
using TelroLor;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Security;
using FENROBEX.MyAnalytics;
using System.Text.RegularExpressions;
using System.Threading;
using System.Linq;
using System.Reflection;

namespace FENROBEX.Server.Managers.Configurations
{
    /// <summary>
    /// Derives from FENROBEXService, whose lifecycle drives Init, BeforeStart and OnStop here. The
    /// constructor registers one periodic operation with the base class. Callers reach the one
    /// instance through the Instance property.
    /// </summary>
    public class FENROBEXConfigurationManager : FENROBEXService
    {
        /// <summary>
        /// The integer value of LoadConfigFile is the id under which the periodic
        /// configuration-file reload is registered through AddOperation.
        /// </summary>
        private enum FENROBEXConfigurationManagerOperation
        {
            LoadConfigFile
        }

        /// <summary>
        /// Declared volatile so that the unlocked first null check in Instance does not see a
        /// half-built object that another thread is still constructing.
        /// </summary>
        private static volatile FENROBEXConfigurationManager _Instance = null;
        private static readonly object _Lock = new object();

        /// <summary>
        /// Holds custom parameter definitions, whose Details carry allowed values and group. Reads
        /// copy the list under _customConfigurationLock. Replacements do Remove then Add, relying
        /// on ConfigurationParameterBase equality, so a newer definition with the same identity
        /// swaps out the stored object and moves it to the end of the list.
        /// </summary>
        private List<ConfigurationParameterBase> _customConfigurations;
        /// <summary>
        /// Keyed by unit file name without extension. The entry "Common" comes from a file of that
        /// name and is merged into most per-unit queries below. BuildUnitsConfiguration walks
        /// subfolders, so the names in every subfolder share this one key space.
        /// </summary>
        private Dictionary<string, GroupConfigurationContainer> _unitsConfiguration;
        /// <summary>
        /// Uses the same keys as _unitsConfiguration, and holds only the parameters whose
        /// ConfigurationOfUnit is flagged IsDeviceParameter.
        /// </summary>
        private Dictionary<string, HashSet<ConfigurationParameterBase>> _unitsDeviceConfiguration;
        /// <summary>
        /// Keyed by the file name with its extension, for example "Meter.xml", unlike the two maps
        /// above. Each list keeps only the entries that carry VisibilityConditions. The indexer
        /// assignment means a later file with the same name replaces the earlier list.
        /// </summary>
        private Dictionary<string, List<ConfigurationOfUnit>> _conditionDeviceConfigurations; 
        /// <summary>
        /// This class only stores the container; it is read and replaced through the
        /// DeviceConditionalConfigurationsAndVals property.
        /// </summary>
        private ConfigurationParameterAndValueContainer _deviceConditionalConfigurationsAndVals;

        /// <summary>
        /// Icon bytes keyed by file name without extension. GetTreeIconByUnitType and
        /// GetMapIconByUnitType fall back to the "PQ" entry when a name is not found.
        /// </summary>
        private Dictionary<string, List<byte>> _treeUnitIconsData;
        private Dictionary<string, List<byte>> _mapUnitIconsData;
        private List<ConfigurationParameterBase> _tagsList;
        private List<ConfigurationParameterBase> _filterssList;

        private string _baseFolderName;
        private string _custommConfigurationXMLPath;
        private string _tagsXMLPath;
        private string _filtersXMLPath;
        private string _unitsConfigurationFolderPath;
        private string _iconsTreeFolderPath;
        private string _iconsMapFolderPath;
        private string _complianceFolderPath;
        private string _paramConfFilePath;
        private string _protocolMappingPath;
        private string _eventsConfigurationsFolderPath;
        /// <summary>
        /// Matches a trailing run of digits, such as the "3" in "X_Y_Z_3". IsConfigurationEditable
        /// uses it to recognise indexed parameter codes and map them back to their base code.
        /// </summary>
        private Regex numberPostfix = new Regex(@"(\d+)$");
        /// <summary>
        /// Serialises writes of CustomConfiguration.xml. It is separate from
        /// _customConfigurationLock, which guards only the in-memory list, so file writing does not
        /// hold the list lock.
        /// </summary>
        private object _customConfigurationFileLock = new object();

        /// <summary>
        /// Sets how often the LoadConfigFile operation runs. Whether a given run actually reloads
        /// is decided at that moment by ConfigurationFilesOpp from a stored flag.
        /// </summary>
        private readonly PQZTimeSpan PERIODIC_TIME_FOR_CONFIGURATIONS_FILE_LOAD = PQZTimeSpan.FromHours(4);

        /// <summary>
        /// Guards _customConfigurations. The other two locks guard _tagsList and _filterssList, so
        /// tag and filter work does not block custom-parameter readers.
        /// </summary>
        private ReaderWriterLockSlim _customConfigurationLock;
        private ReaderWriterLockSlim _tagsLock;
        private ReaderWriterLockSlim _filtersLock;
        /// <summary>
        /// Lists the SQL viewer parameters that ValidateConfigurations drops from the PQ_SQL group.
        /// This filter is not applied on the creation path.
        /// </summary>
        private HashSet<ConfigurationParameterBase> _sqlLigtDBfilter;
        /// <summary>
        /// Each of the three sets below is filled by BuildUnitsConfiguration from
        /// ComponentUnitTypeEnum attributes. A unit file whose name does not parse as an enum
        /// member never enters any of them.
        /// </summary>
        private HashSet<string> _unitTypeThatInnerBrand;
        private HashSet<string> _unitTypeInvestigations;
        private HashSet<string> _unitTypeUseSummaryIfBinaryExists;

        /// <summary>
        /// Collects custom parameters passed to AddOrUpdateCustomParameters while the service is
        /// not running. LoadCustomConfiguration re-applies them over the file contents, so they win
        /// over entries of the same identity. The list is never cleared, so they are re-applied on
        /// every load.
        /// </summary>
        private List<ConfigurationParameterBase> _customConfigurationsThatWereLoadedBeforeServiceStarteed;
        private const string CONFIGURATION_FOLDER = "Configurations";
        private const string UNITS_FOLDER = "UnitsConfiguration";
        private const string COMPLIANCE_FOLDER = @"Managers\Compliance\ComplianceTypes";
        private const string ICONS_FOLDER = "Icons";
        private const string ICONS_TREE = "Tree";
        private const string ICONS_MAP = "Map";
        private const string EVENTS_CONFIFURATIONS_FOLDER = "EventsConfigurations";
        private const string CUSTOM_CONFIGURATION_XML_FILE_NAME = "CustomConfiguration.xml";
        private const string COMMON_CONFIGURATION_NAME = "Common";

        private const string G5_AUTO_FETCH_CONFIGURATION_NAME = "G5_Auto_Fetch_Data";
        private const string INVESTIGATE_NAME = "Investigate";
        private const string UNIT_PARAMETERS = "UnitParameters";
        private const string PROTOCOL_MAPPING = "ProtocolMapping";
        private const string PARAM_XML_FILE = "ParamFile.xml";

        private const string COMPLIANCE_DIRECTORY = "Compliance";
        private const string EVENTS_DIRECTORY = "Events";
        private const string TAGS_DIRECTORY = "Tags";
        private const string TAGS_CONFIGURATION_XML_FILE_NAME = "Tags.xml";
        private const string FILTERS_DIRECTORY = "Filters";
        private const string FILTERS_CONFIGURATION_XML_FILE_NAME = "Filters.xml";
        private const string PQZ_CONVERTER = "PQZ";

        /// <summary>
        /// Joins several unit types into one extensions string, for example "Meter$Addon".
        /// BuildConverterWithVersion also treats a converter name that already contains '$' as
        /// already versioned.
        /// </summary>
        private const char UNIT_TYPE_SEPARATOR = '$';
        private const string DEFAULT_ICON_TYPE_NAME = "PQ";
        private const string WHITELIST_FILE_NAME = "WhiteList.xml";
        private const char ADD_ON_SEPARATOR = '$';
        private const string GROUP_NOT_EXISTS = "GroupNotDefined";

        private const int BUFFER_SIZE = 16 * 1024;
        /// <summary>
        /// Sets the diagram download chunk: 100 * 1024 = 102400 bytes per call to
        /// GetLineDiagramByID or GetElectricDiagramByID.
        /// </summary>
        private const long FILE_CHUNK_SIZE = 100 * 1024;
        private const string CONVERTER_PARAMETER = "CONVERTER_TYPE";
        private const string GATEWAY_PARAMETER = "GATEWAY_CODE";
        private const string CONVETER_PQZIP_CODE = "PQZIP";
        private const string GATEWAY_PQZ_CODE = "PQZ";

        /// <summary>
        /// Creates every collection empty, so the getters return empty results rather than throwing
        /// before BeforeStart has loaded anything. The protocol mapping path is set here rather
        /// than in Init, so ProtocolMappingFolder is valid as soon as the instance exists.
        /// </summary>
        private FENROBEXConfigurationManager()
            : base(FENROBEXServiceType.ConfigurationManager.ToString())
        {
            _customConfigurations = new List<ConfigurationParameterBase>();
            _unitsConfiguration = new Dictionary<string, GroupConfigurationContainer>();
            _unitsDeviceConfiguration = new Dictionary<string, HashSet<ConfigurationParameterBase>>();
            _treeUnitIconsData = new Dictionary<string, List<byte>>();
            _mapUnitIconsData = new Dictionary<string, List<byte>>();
            _customConfigurationLock = new ReaderWriterLockSlim();
            _tagsLock = new ReaderWriterLockSlim();
            _filtersLock = new ReaderWriterLockSlim();
            _unitTypeThatInnerBrand = new HashSet<string>();
            _unitTypeInvestigations = new HashSet<string>();
            _unitTypeUseSummaryIfBinaryExists = new HashSet<string>();

            _sqlLigtDBfilter = new HashSet<ConfigurationParameterBase>();
            _tagsList = new List<ConfigurationParameterBase>();
            _filterssList = new List<ConfigurationParameterBase>();
            _conditionDeviceConfigurations = new Dictionary<string, List<ConfigurationOfUnit>>();
            _deviceConditionalConfigurationsAndVals = new ConfigurationParameterAndValueContainer();

            // Fills the PQ_SQL filter with the mapping objects, which are matched later by HashSet
            // equality against the parameters of each unit configuration.
            _sqlLigtDBfilter.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SQL_ON_DATA_BASE_VIEWER));
            _sqlLigtDBfilter.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SQL_ON_EVENT_VIEWER));
            _sqlLigtDBfilter.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SQL_ON_REAL_TIME_VIEWER));
            
            
            _protocolMappingPath = Path.Combine(FENROBEXGlobalConfigurations.Instance.BaseAppDataDirectory, CONFIGURATION_FOLDER, PROTOCOL_MAPPING);
            _customConfigurationsThatWereLoadedBeforeServiceStarteed = new List<ConfigurationParameterBase>();
            // Registers ConfigurationFilesOpp with the base service to run every
            // PERIODIC_TIME_FOR_CONFIGURATIONS_FILE_LOAD (four hours) under the LoadConfigFile id.
            AddOperation((int)FENROBEXConfigurationManagerOperation.LoadConfigFile, ConfigurationFilesOpp, PERIODIC_TIME_FOR_CONFIGURATIONS_FILE_LOAD, false);
        }

        /// <summary>
        /// Reads the stored FENROBEX_WATCH_CONFIGURATIONS_FILE_LOAD flag and reloads the global
        /// configuration file only when it is true. When no value is stored,
        /// TryGetLastConfiguration leaves the flag false and nothing happens. The empty catch keeps
        /// any exception inside this method, so the periodic call never throws to its caller.
        /// </summary>
        private void ConfigurationFilesOpp()
        {
            try
            {
                bool isWatchConfigurationFile;
                TryGetLastConfiguration(StandardConfigurationEnum.FENROBEX_WATCH_CONFIGURATIONS_FILE_LOAD, out isWatchConfigurationFile);

                if (isWatchConfigurationFile)
                    FENROBEXGlobalConfigurations.Instance.LoadConfigurationFile();
            }
            catch (Exception)
            {

            }
        }

        // This function returns a clone of the custom configurations
        private List<ConfigurationParameterBase> GetCustomConfigurations()
        {
            // The read lock lets many readers copy at once while writers wait. The copy holds the
            // same parameter objects, so callers can enumerate it without holding the lock, but
            // changes to an element's Details are visible to everyone.
            _customConfigurationLock.EnterReadLock();
            try
            {
                return new List<ConfigurationParameterBase>(_customConfigurations);
            }
            finally { _customConfigurationLock.ExitReadLock(); }
        }

        #region getters

        #region singleton
        /// <summary>
        /// Double-checked locking: the first check avoids taking _Lock once the instance exists,
        /// and the second check stops two threads that both saw null from each constructing an
        /// instance.
        /// </summary>
        public static FENROBEXConfigurationManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new FENROBEXConfigurationManager();
                        }
                    }
                }
                return _Instance;
            }
        }
        #endregion



        /// <summary>
        /// Must run before BeforeStart, because every loader there reads these paths. For example,
        /// the tags file resolves to BaseAppDataDirectory\Configurations\Tags\Tags.xml. The
        /// compliance and events folders sit directly under the base folder, not under
        /// Configurations.
        /// </summary>
        public override void Init()
        {
            _baseFolderName = FENROBEXGlobalConfigurations.Instance.BaseAppDataDirectory;
            _unitsConfigurationFolderPath = Path.Combine(_baseFolderName, CONFIGURATION_FOLDER, UNITS_FOLDER);
            _iconsTreeFolderPath = Path.Combine(_baseFolderName, CONFIGURATION_FOLDER, ICONS_FOLDER, ICONS_TREE);
            _iconsMapFolderPath = Path.Combine(_baseFolderName, CONFIGURATION_FOLDER, ICONS_FOLDER, ICONS_MAP);
            _paramConfFilePath = Path.Combine(_baseFolderName, CONFIGURATION_FOLDER, UNIT_PARAMETERS);
            _custommConfigurationXMLPath = Path.Combine(_baseFolderName, CONFIGURATION_FOLDER, CUSTOM_CONFIGURATION_XML_FILE_NAME);
            _tagsXMLPath = Path.Combine(_baseFolderName, CONFIGURATION_FOLDER, TAGS_DIRECTORY, TAGS_CONFIGURATION_XML_FILE_NAME);
            _filtersXMLPath = Path.Combine(_baseFolderName, CONFIGURATION_FOLDER, FILTERS_DIRECTORY, FILTERS_CONFIGURATION_XML_FILE_NAME);

            _complianceFolderPath = Path.Combine(_baseFolderName, COMPLIANCE_DIRECTORY);
            _eventsConfigurationsFolderPath = Path.Combine(_baseFolderName, EVENTS_DIRECTORY);

        }

        /// <summary>
        /// The order matters. Custom parameters load first, because BuildUnitsConfiguration copies
        /// their Details into unit parameters, and LoadTags and LoadFilters drop custom entries
        /// that are not in the custom list. Converter and gateway values are refreshed last, once
        /// the custom list is present. Each step has its own try block, so a missing file only logs
        /// an error.
        /// </summary>
        protected override void BeforeStart()
        {
            try
            {
                WriteMessageLog("FENROBEX Configuration Manager - Build custom configuration", EventLogEntryType.Information);
                LoadCustomConfiguration(_custommConfigurationXMLPath);
            }
            catch (Exception ex)
            {
                WriteMessageLog("FENROBEX Configuration Manager -Fail to load configurations: " + ex.Message, EventLogEntryType.Error);
            }

            try
            {
                WriteMessageLog("FENROBEX Configuration Manager - Build unit configuration", EventLogEntryType.Information);
                // The maps are cleared before rebuilding because BuildUnitsConfiguration inserts
                // with Dictionary.Add, which would throw on keys left over from an earlier start.
                _unitsConfiguration.Clear();
                _unitsDeviceConfiguration.Clear();
                BuildUnitsConfiguration(_unitsConfigurationFolderPath);
            }
            catch (Exception ex)
            {
                WriteMessageLog("FENROBEX Configuration Manager -Fail to load configurations: " + ex.Message, EventLogEntryType.Error);
            }

            try
            {
                WriteMessageLog("FENROBEX Configuration Manager - Load icons", EventLogEntryType.Information);
                LoadIcons();
            }
            catch (Exception ex)
            {
                WriteMessageLog("FENROBEX Configuration Manager -Fail to load icons: " + ex.Message, EventLogEntryType.Error);
            }

            try
            {
                WriteMessageLog("FENROBEX Configuration Manager - Load tags", EventLogEntryType.Information);
                LoadTags(_tagsXMLPath);
            }
            catch (Exception ex)
            {
                WriteMessageLog("FENROBEX Configuration Manager -Fail to load tags: " + ex.Message, EventLogEntryType.Error);
            }

            try
            {
                WriteMessageLog("FENROBEX Configuration Manager - Load filters", EventLogEntryType.Information);
                LoadFilters(_filtersXMLPath);
            }
            catch (Exception ex)
            {
                WriteMessageLog("FENROBEX Configuration Manager -Fail to load tags: " + ex.Message, EventLogEntryType.Error);
            }

            try
            {
                WriteMessageLog("FENROBEX Configuration Manager - Update custom configuration optional values", EventLogEntryType.Information);
                UpdateCustomConfigurationOptionalValues();
            }
            catch (Exception ex)
            {
                WriteMessageLog("FENROBEX Configuration Manager -Fail to Update custom configuration optional values: " + ex.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Returning true lets this manager run without a license check.
        /// </summary>
        public override bool IsManagerCanRunWithoutLicense
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Clears the custom list under its write lock. It also empties the unit configuration map
        /// and the tree icons. LoadIcons adds tree icons with Add, which throws on existing keys,
        /// so the tree map has to be empty before the next BeforeStart. Map icons, tags and filters
        /// are left unchanged.
        /// </summary>
        protected override void OnStop()
        {
            _customConfigurationLock.EnterWriteLock();
            _customConfigurations.Clear();
            _customConfigurationLock.ExitWriteLock();
            _unitsConfiguration.Clear();
            _treeUnitIconsData.Clear();
        }

        /// <summary>
        /// Refreshes the allowed values of the converter-type and gateway-code custom parameters
        /// from the add-on manager. This updates only the in-memory list, not the XML file.
        /// </summary>
        private void UpdateCustomConfigurationOptionalValues()
        {
            /// Update converter types 
            UpdateConvertersTypes();
            UpdateGatewayTypes();
        }

        /// <summary>
        /// Swaps the stored definition for newCustom, or simply appends it when no equal entry
        /// exists. The whole swap happens under the write lock, so readers never see the entry
        /// missing. Nothing is saved to the file here.
        /// </summary>
        private void ReplaceCustomConfiguration(ConfigurationParameterBase newCustom)
        {
            _customConfigurationLock.EnterWriteLock();
            _customConfigurations.Remove(newCustom);
            _customConfigurations.Add(newCustom);
            _customConfigurationLock.ExitWriteLock();
        }

        /// <summary>
        /// FileShare.Read lets other readers open the file at the same time. A missing file makes
        /// the FileStream constructor throw before the lock is taken, and the current list is kept.
        /// A parse failure inside the lock resets the list to empty and logs the error.
        /// </summary>
        private void LoadCustomConfiguration(string customConfigurationPath)
        {
            using (FileStream fs = new FileStream(customConfigurationPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                _customConfigurationLock.EnterWriteLock();
                try
                {
                    _customConfigurations = new List<ConfigurationParameterBase>(PQZxmlReader.ReadConfigurationList(fs));
                }
                catch (Exception ex)
                {
                    _customConfigurations = new List<ConfigurationParameterBase>();
                    WriteMessageLog("Fail to load custom configurations : " + ex.Message, EventLogEntryType.Error);
                }
                finally
                {
                    _customConfigurationLock.ExitWriteLock();
                }
            }

            // Re-applies parameters that were queued before the service ran, replacing any equal
            // entries just read from the file.
            if (_customConfigurationsThatWereLoadedBeforeServiceStarteed.Count > 0)
            {
                foreach (var customConfig in _customConfigurationsThatWereLoadedBeforeServiceStarteed)
                {
                    _customConfigurations.Remove(customConfig);
                    _customConfigurations.Add(customConfig);
                }
            }
        }


        /// <summary>
        /// Reads UpdateNumberAttribute from the executing assembly and returns its UpdateNumber. It
        /// returns 0 when the attribute is absent, and also when reading it throws, after logging
        /// the exception.
        /// </summary>
        internal int GetUpdateNumber()
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            int versionNumber = 0;

            try
            {
                var attributes = assembly.GetCustomAttributes(typeof(UpdateNumberAttribute));

                if (attributes != null && attributes.Count() > 0)
                {
                    var att = attributes.First();
                    if (att != null)
                        versionNumber = (att as UpdateNumberAttribute).UpdateNumber;
                }
            }
            catch (Exception ex)
            {
                WriteMessageLog(ex.ToString(), EventLogEntryType.Error);
            }

            return versionNumber;
        }

        /// <summary>
        /// Returns the same UpdateNumber widened to double, with 0 as the fallback.
        /// </summary>
        internal double GetUpdateNumberExtended()
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            double versionNumber = 0;

            try
            {
                var attributes = assembly.GetCustomAttributes(typeof(UpdateNumberAttribute));

                if (attributes != null && attributes.Count() > 0)
                {
                    var att = attributes.First();
                    if (att != null)
                        versionNumber = (att as UpdateNumberAttribute).UpdateNumber;
                }
            }
            catch (Exception ex)
            {
                WriteMessageLog(ex.ToString(), EventLogEntryType.Error);
            }

            return versionNumber;
        }

        /// <summary>
        /// Formats the attribute's Version() with Utils.ConvertUpdateVersionToString. It returns
        /// "0" when the attribute is absent or reading it fails.
        /// </summary>
        internal string GetUpdateNumberString()
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string versionNumber = "0";

            try
            {
                var attributes = assembly.GetCustomAttributes(typeof(UpdateNumberAttribute));

                if (attributes != null && attributes.Count() > 0)
                {
                    var att = attributes.First();
                    if (att != null)
                        versionNumber = FENROBEX.Data.Common.Utils.ConvertUpdateVersionToString((att as UpdateNumberAttribute).Version());
                }
            }
            catch (Exception ex)
            {
                WriteMessageLog(ex.ToString(), EventLogEntryType.Error);
            }

            return versionNumber;
        }

        #region For tags

        /// <summary>
        /// Returns true only when a new tag was appended, which is the signal AddTag uses to
        /// rewrite the file. An existing custom tag that is still defined is swapped for the new
        /// object to refresh it, yet false is still returned. A new custom tag with no matching
        /// custom definition is refused.
        /// </summary>
        private bool TryToAddTagToList(ConfigurationParameterBase newTag)
        {
            _tagsLock.EnterWriteLock();
            try
            {
                if (_tagsList.Contains(newTag))
                {
                    if (newTag is CustomConfiguration && _customConfigurations.Contains(newTag))
                    {
                        _tagsList.Remove(newTag);
                        _tagsList.Add(newTag);
                    }
                    return false;
                }
                else
                {
                    if (newTag is CustomConfiguration && !_customConfigurations.Contains(newTag))
                        return false;

                    _tagsList.Add(newTag);
                    return true;
                }
            }
            finally { _tagsLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Returns false when the tag is not in the list. It also returns false for a custom tag
        /// whose definition has been removed from the custom list, in which case the tag stays in
        /// the list.
        /// </summary>
        private bool TryToRemoveTagFromList(ConfigurationParameterBase tag)
        {
            _tagsLock.EnterWriteLock();
            try
            {
                if (!_tagsList.Contains(tag))
                    return false;
                else
                {
                    if (tag is CustomConfiguration && !_customConfigurations.Contains(tag))
                        return false;

                    _tagsList.Remove(tag);
                    return true;
                }
            }
            finally { _tagsLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Replaces the whole tag list with the file contents. Each custom tag takes its Details
        /// from the current custom definition, and custom tags with no definition are dropped.
        /// Standard tags get null Details. Because GetAllTaggebleConfigurationParameters calls
        /// this, the file is re-read on every such request.
        /// </summary>
        private void LoadTags(string tagsConfigurations)
        {
            using (FileStream fs = new FileStream(tagsConfigurations, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                _tagsLock.EnterWriteLock();
                try
                {
                    _tagsList = new List<ConfigurationParameterBase>(PQZxmlReader.ReadConfigurationList(fs));
                    List<ConfigurationParameterBase> customsToRemove = new List<ConfigurationParameterBase>();

                    foreach (ConfigurationParameterBase conf in _tagsList)
                    {
                        if (conf is CustomConfiguration)
                        {
                            if (_customConfigurations.Contains(conf)) //This if return true also to tag that was load when file was created.
                                conf.Details = _customConfigurations[_customConfigurations.IndexOf(conf)].Details;
                            else
                                customsToRemove.Add(conf);
                        }
                        else
                            conf.Details = null;
                    }

                    // Removal happens after the loop because changing a List while foreach
                    // enumerates it throws InvalidOperationException.
                    foreach (var customConf in customsToRemove)
                        _tagsList.Remove(customConf);
                }
                finally { _tagsLock.ExitWriteLock(); }
            }
        }

        /// <summary>
        /// Follows the same rules as LoadTags for the filter list under _filtersLock: custom
        /// entries take their Details from the current definition or are dropped, and standard
        /// entries get null Details.
        /// </summary>
        private void LoadFilters(string filtersConfigurations)
        {
            using (FileStream fs = new FileStream(filtersConfigurations, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                _filtersLock.EnterWriteLock();
                try
                {
                    _filterssList = new List<ConfigurationParameterBase>(PQZxmlReader.ReadConfigurationList(fs));
                    List<ConfigurationParameterBase> customsToRemove = new List<ConfigurationParameterBase>();

                    foreach (ConfigurationParameterBase conf in _filterssList)
                    {
                        if (conf is CustomConfiguration)
                        {
                            if (_customConfigurations.Contains(conf)) //This if return true also to tag that was load when file was created.
                                conf.Details = _customConfigurations[_customConfigurations.IndexOf(conf)].Details;
                            else
                                customsToRemove.Add(conf);
                        }
                        else
                            conf.Details = null;
                    }

                    // Removed after the loop for the same reason as in LoadTags.
                    foreach (var customConf in customsToRemove)
                        _filterssList.Remove(customConf);
                }
                finally { _filtersLock.ExitWriteLock(); }
            }
        }

        /// <summary>
        /// The file must already exist, because both opens use FileMode.Open. The first open
        /// truncates the file to zero length so the rewrite leaves no stale bytes behind. The list
        /// is then written under the tag write lock.
        /// </summary>
        private void WriteTags(string tagsConfigurations)
        {
            // Delete the contents of the existing xml file. We will re-write it.
            using (FileStream existing_fs = System.IO.File.Open(tagsConfigurations, FileMode.Open))
            {
                existing_fs.SetLength(0);
                existing_fs.Close();
            }
            // Write the contents of the xml file.
            using (FileStream fs = new FileStream(tagsConfigurations, FileMode.Open, FileAccess.Write, FileShare.Write))
            {
                _tagsLock.EnterWriteLock();
                try
                {
                    PQZxmlWriter.WriteConfigurationParametersListToStream(_tagsList, fs, false, false, false);
                }
                finally { _tagsLock.ExitWriteLock(); }
            }
        }

        #endregion


        /// <summary>
        /// FileMode.Create creates the file or truncates an existing one. Any failure is only
        /// logged with a generic message, so callers do not learn that the save failed. Callers
        /// hold _customConfigurationFileLock around this call.
        /// </summary>
        private void SaveCustomConfiguration(string customConfigurationPath)
        {
            try
            {
                using (FileStream fs = new FileStream(customConfigurationPath, FileMode.Create))
                {
                    PQZxmlWriter.WriteConfigurationParametersListToStream(_customConfigurations, fs, false, true, false);
                }
            }
            catch
            {
                string eventMessage = "Fail to change custom configuration";
                WriteMessageLog(eventMessage, EventLogEntryType.Error);
            }
        }



        /// <summary>
        /// Parses every file directly in the folder, then recurses into each subfolder. A file that
        /// fails is logged and skipped, and the other files still load. A base name already loaded,
        /// for example "Meter.xml" in two subfolders, makes Dictionary.Add throw, so the second
        /// file is logged and not stored.
        /// </summary>
        private void BuildUnitsConfiguration(string UnitsConfigurationPath)
        {
            try
            {
                string[] filesGilePath = System.IO.Directory.GetFiles(UnitsConfigurationPath);
                string unitType = default(string);

                foreach (string fileName in filesGilePath)
                {
                    try
                    {
                        using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                        {
                            WriteMessageLog(string.Format("FENROBEX Configuration Manager - Build configuration of unit : {0}", fileName), EventLogEntryType.Information);

                            List<ConfigurationOfUnit> configurationOfUnits = PQZxmlReader.BuildUnitConfiguration(fs, out unitType);
                            ///// Getting Configuration with VisibilityCondition

                            List<ConfigurationOfUnit> conditionedConfigOfUnits =
                           new List<ConfigurationOfUnit>(configurationOfUnits.FindAll(delegate (ConfigurationOfUnit conf) { return conf.VisibilityConditions != null; }));

                            // Splitting on backslash leaves the file name with its extension as
                            // the last segment, for example "...\UnitsConfiguration\Sub\Meter.xml"
                            // gives "Meter.xml".
                            var conditionKey = fileName.Split("\\".ToCharArray());
                            if (conditionKey != null && conditionKey.Count() > 0)
                            {
                                _conditionDeviceConfigurations[conditionKey.Last()] = conditionedConfigOfUnits;
                            }

                            GroupConfigurationContainer commonConfigurations = new GroupConfigurationContainer();
                            HashSet<ConfigurationParameterBase> deviceConfigurations = new HashSet<ConfigurationParameterBase>();


                            foreach (ConfigurationOfUnit config in configurationOfUnits)
                            {
                                ConfigurationParameterBase configParameter = config.configurationAndValue.ConfigurationParameter;
                                // A custom parameter takes the Details of its stored definition,
                                // so unit configurations share the current allowed values and
                                // group. Each lookup copies the custom list under the read lock.
                                if ((configParameter is CustomConfiguration) && TryGetCustomParameter(configParameter, out ConfigurationParameterBase val))
                                {
                                    configParameter.Details = val.Details;
                                }

                                // The group is chosen in order: the group set on the unit entry,
                                // then the parameter's Details.Group, then "GroupNotDefined". For
                                // example, an entry with an empty group whose Details.Group is
                                // "PQ_SQL" lands in "PQ_SQL".
                                string gp = GROUP_NOT_EXISTS;
                                if (!string.IsNullOrEmpty(config.Group))
                                {
                                    gp = config.Group;
                                }
                                else if (configParameter.Details != null && !string.IsNullOrEmpty(configParameter.Details.Group))
                                {
                                    gp = configParameter.Details.Group;
                                }

                                commonConfigurations.AddConfiguration(gp, config);

                                if (config.IsDeviceParameter)
                                {
                                    deviceConfigurations.Add(configParameter);
                                }
                            }

                            // The key drops the extension, so "Meter.xml" is stored under "Meter".
                            var comp = Path.GetFileNameWithoutExtension(fileName);

                            _unitsConfiguration.Add(comp, commonConfigurations);
                            _unitsDeviceConfiguration.Add(comp, deviceConfigurations);

                            // Only names that parse as ComponentUnitTypeEnum have their attributes
                            // checked. The matching type is added to the inner-brand,
                            // investigation or summary-if-binary set for each attribute that is
                            // present.
                            if (Enum.TryParse(comp, out ComponentUnitTypeEnum componentUnitType))
                            {
                                if (AttributeHelper.IsComponentInternal(componentUnitType))
                                    _unitTypeThatInnerBrand.Add(comp);
                                if (AttributeHelper.IsComponentInvestigation(componentUnitType))
                                    _unitTypeInvestigations.Add(comp);
                                if (AttributeHelper.IsComponentUseSummaryIfBinaryExists(componentUnitType))
                                    _unitTypeUseSummaryIfBinaryExists.Add(comp);

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteMessageLog(string.Format("FENROBEX Configuration Manager - Faill to build configuration of unit : {0} ex: {1}", fileName, ex.Message), EventLogEntryType.Error);
                    }
                }

                // Each subfolder path is rebuilt as the parent path plus its last segment, and is
                // processed by the same rules through recursion.
                string[] foldersPath = System.IO.Directory.GetDirectories(UnitsConfigurationPath);
                foreach (var folderName in foldersPath)
                {
                    BuildUnitsConfiguration(UnitsConfigurationPath + "\\" + folderName.Split("\\".ToCharArray()).Last());
                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Does a linear search with Equals over a snapshot of the custom list. On a match it
        /// returns the stored definition, which carries the Details. Otherwise it sets the output
        /// to null and returns false.
        /// </summary>
        private bool TryGetCustomParameter(ConfigurationParameterBase config, out ConfigurationParameterBase customConfiguration)
        {
            customConfiguration = null;

            foreach (ConfigurationParameterBase customParam in GetCustomConfigurations())
            {
                if (customParam.Equals(config))
                {
                    customConfiguration = customParam;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles standard parameters that need a side effect instead of a plain database write. A
        /// true result tells SetInstanceConfiguration to skip its own store. The four host settings
        /// are applied only for master-admin sessions, but still return true otherwise, so another
        /// session changes nothing. doResetserviceHost is set only when a value actually changes.
        /// </summary>
        private bool SetSpecialConfiguration(ConfigurationParameterAndValue paramAndValue, Guid SessionID, out bool doResetserviceHost)
        {

            doResetserviceHost = false;
            if (paramAndValue.ConfigurationParameter is StandardConfiguration)
            {
                StandardConfiguration configuration = paramAndValue.ConfigurationParameter as StandardConfiguration;
                switch (configuration.ParameterEnum)
                {
                    case StandardConfigurationEnum.THUMBPRINT:
                        {
                            if (FENROBEXSecurityManager.Instance.IsSessionIsMatserAdmin(SessionID))
                            {
                                // The string is parsed into a certificate, and only its thumbprint
                                // is compared and stored.
                                string certificateValue = (paramAndValue.ConfigurationValue as FENROBEXValue<string>).Value;
                                CertificateObj cert = CertificateUtility.GetCertificateFromString(certificateValue);

                                if (FENROBEXGlobalConfigurations.Instance.Thumbprint != cert.Thumbprint)
                                {
                                    FENROBEXGlobalConfigurations.Instance.Thumbprint = cert.Thumbprint;
                                    doResetserviceHost = true;
                                }
                            }
                            return true;
                        }

                    case StandardConfigurationEnum.HTTPS_ENABLE:
                        {
                            if (FENROBEXSecurityManager.Instance.IsSessionIsMatserAdmin(SessionID))
                            {
                                var isHttpsEnable = (paramAndValue.ConfigurationValue as FENROBEXValue<bool>).Value;
                                if (FENROBEXGlobalConfigurations.Instance.IsHttpsEnable != isHttpsEnable)
                                {
                                    FENROBEXGlobalConfigurations.Instance.IsHttpsEnable = isHttpsEnable;
                                    doResetserviceHost = true;
                                }
                            }

                            return true;
                        }
                    // A new HTTP port requests a host reset only while HTTPS is disabled, since
                    // that is the port in use. For example, with HTTPS enabled, changing 80 to
                    // 8080 stores the port without a reset. HTTPS_PORT below applies the mirror
                    // rule.
                    case StandardConfigurationEnum.HTTP_PORT:
                        {
                            if (FENROBEXSecurityManager.Instance.IsSessionIsMatserAdmin(SessionID))
                            {
                                var httpPort = (paramAndValue.ConfigurationValue as FENROBEXValue<int>).Value;
                                if (FENROBEXGlobalConfigurations.Instance.ServiceHttpPort != httpPort)
                                {
                                    FENROBEXGlobalConfigurations.Instance.ServiceHttpPort = httpPort;
                                    if (!FENROBEXGlobalConfigurations.Instance.IsHttpsEnable)
                                        doResetserviceHost = true;
                                }
                            }
                            return true;
                        }
                    case StandardConfigurationEnum.HTTPS_PORT:
                        {
                            if (FENROBEXSecurityManager.Instance.IsSessionIsMatserAdmin(SessionID))
                            {
                                var httpsPort = (paramAndValue.ConfigurationValue as FENROBEXValue<int>).Value;
                                if (FENROBEXGlobalConfigurations.Instance.ServiceHttpsPort != httpsPort)
                                {
                                    FENROBEXGlobalConfigurations.Instance.ServiceHttpsPort = httpsPort;
                                    if (FENROBEXGlobalConfigurations.Instance.IsHttpsEnable)
                                        doResetserviceHost = true;
                                }
                            }
                            return true;
                        }

                    // This case has no session check. A string value is encrypted with TripleDES,
                    // and anything else becomes an empty string. The result is stored through
                    // SetConfiguration, which also raises a 25202 change event carrying the
                    // encrypted text.
                    case StandardConfigurationEnum.DATA_BASE_PASSWORD:
                        {
                            FENROBEXValue<string> fenrobexValue = paramAndValue.ConfigurationValue as FENROBEXValue<string>;
                            string sEncrypt;
                            if (fenrobexValue != null)
                            {
                                sEncrypt = FENROBEX.Security.Encryption.EncryptWithTripleDES(fenrobexValue.Value);
                            }
                            else
                            {
                                sEncrypt = String.Empty;
                            }

                            this.SetConfiguration(
                                new ConfigurationParameterAndValue(StandardConfigurationEnum.DATA_BASE_PASSWORD,
                                    new FENROBEXValue<string>(sEncrypt, FENROBEXType.STRING)), PQZDateTime.UtcNowTelroLor);
                            return true;
                        }

                    // Stores the new fingerprint. An empty or null value also clears the
                    // fingerprints held by the security manager.
                    case StandardConfigurationEnum.SSH_FINGERPRINT:
                        {
                            string sshFingerprint = (paramAndValue.ConfigurationValue as FENROBEXValue<string>).Value;
                            this.SetConfiguration(new ConfigurationParameterAndValue(StandardConfigurationEnum.SSH_FINGERPRINT, new FENROBEXValue<string>(sshFingerprint, FENROBEXType.STRING)), PQZDateTime.UtcNowTelroLor);

                            if(string.IsNullOrEmpty(sshFingerprint))
                            {
                                FENROBEXSecurityManager.Instance.CleanSSHFingerprints();
                            }
                            return true;
                        }

                    // Copies the flag into the global configuration, then enables or disables
                    // analytics to match.
                    case StandardConfigurationEnum.FENROBEX_OLD_ANALYSIS_ENABLE:
                        {
                            bool oldAnalysisEnabled = (paramAndValue.ConfigurationValue as FENROBEXValue<bool>).Value;
                            FENROBEXGlobalConfigurations.Instance.IsAnalyticsEnabled = oldAnalysisEnabled;

                            if (oldAnalysisEnabled)
                                ScadaAnalytics.TryEnableAnalytics();
                            else
                                ScadaAnalytics.TryDisableAnalytics();

                            return true;
                        }

                    // Any other standard parameter goes back to the caller for a normal database
                    // write.
                    default:
                        return false;
                }
            }

            // Non-standard (custom) parameters are never handled here.
            return false;
        }
        /// <summary>
        /// Reads each icon file whole into memory. Tree icons use Add, so two files with the same
        /// base name, for example "PQ.png" and "PQ.ico", throw and stop the remaining icons from
        /// loading. Map icons skip duplicates and keep the first file. A missing folder makes
        /// Directory.GetFiles throw, which BeforeStart logs.
        /// </summary>
        private void LoadIcons()
        {
            string[] iconsPathTree = System.IO.Directory.GetFiles(_iconsTreeFolderPath);
            foreach (string iconPath in iconsPathTree)
            {
                using (FileStream fs = new FileStream(iconPath, FileMode.Open, FileAccess.Read))
                {
                    byte[] iconArray = new byte[fs.Length];
                    fs.Read(iconArray, 0, (int)fs.Length);

                    string name = Path.GetFileNameWithoutExtension(iconPath);
                    _treeUnitIconsData.Add(name, new List<byte>(iconArray));
                }
            }

            string[] iconsPathMap = System.IO.Directory.GetFiles(_iconsMapFolderPath);
            foreach (string iconPath in iconsPathMap)
            {
                using (FileStream fs = new FileStream(iconPath, FileMode.Open, FileAccess.Read))
                {
                    byte[] iconArray = new byte[fs.Length];
                    fs.Read(iconArray, 0, (int)fs.Length);

                    string name = Path.GetFileNameWithoutExtension(iconPath);
                    if (!_mapUnitIconsData.ContainsKey(name))
                        _mapUnitIconsData.Add(name, new List<byte>(iconArray));
                }
            }
        }

        /// <summary>
        /// Only STD_UNIT_TYPE has runtime values. Its list is built from GetUnitTypes, so it
        /// follows the loaded unit files and the server-type filter.
        /// </summary>
        private bool TryGetValuesFromSpecialConfiguration(StandardConfigurationEnum configEnum, out List<BaseValue> values)
        {
            values = null;

            if (configEnum == StandardConfigurationEnum.STD_UNIT_TYPE)
            {
                 values = new List<BaseValue>();
                foreach (var unitType in Instance.GetUnitTypes())
                {
                    FENROBEXValue<string> unitTypeValue = new FENROBEXValue<string>(unitType);
                    values.Add(unitTypeValue);
                }
                return true;
            }
           
            return false;
        }

        /// <summary>
        /// Any custom parameter is valid. Five named or numbered standard parameters, together with
        /// STATE, are rejected. UpdateDeviceConfigurationFromComponent uses this check to keep them
        /// out of the unit file.
        /// </summary>
        private bool CheckIfThisIsValidParameter(ConfigurationParameterBase config)
        {
            StandardConfiguration standardConfig = config as StandardConfiguration;
            if (standardConfig == null)
                return true;

            if (standardConfig.ParameterEnum == StandardConfigurationEnum.CONNECT)
                return false;
            if (standardConfig.ParameterEnum == StandardConfigurationEnum.UnitID)
                return false;
            if((int)standardConfig.ParameterEnum == 720)
                return false;
            if (standardConfig.ParameterEnum == StandardConfigurationEnum.STATE)
                return false;
            if ((int)standardConfig.ParameterEnum == 132)
                return false;
            if ((int)standardConfig.ParameterEnum == 133)
                return false;
            if ((int)standardConfig.ParameterEnum == 134)
                return false;
            return true;
        }

        /// <summary>
        /// For one standard parameter the change event omits the value, and
        /// SetInstanceConfiguration switches to event class 25207.
        /// </summary>
        private bool DoWriteConfValueToEventForConfiguration(ConfigurationParameterBase conf)
        {
            StandardConfiguration standardConfig = conf as StandardConfiguration;
            if (standardConfig != null && (int)standardConfig.ParameterEnum == 790)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false for one standard parameter, for which SetInstanceConfiguration raises no
        /// change event at all.
        /// </summary>
        private bool DoWriteEventForConfigurationChanged(ConfigurationParameterBase conf)
        {
            StandardConfiguration standardConfig = conf as StandardConfiguration;
            if (standardConfig != null && (int)standardConfig.ParameterEnum == 346)
            {
                return false;
            }
            return true;
        }
        private List<ParameterOfUnit> LoadDeviceParametersFromFile(Stream fs)
        {
            return ParameterOfUnitUtils.ReadParameterOfUnits(fs);
        }

        /// <summary>
        /// Parses every file in the folder and keys each result by its ComplianceCode. A parse
        /// error, or a repeated code rejected by Dictionary.Add, raises a
        /// LOCAL_COMPLIANCE_PARSING_PROBLEM_27105 event with the file name and message and logs it.
        /// Scanning then continues with the next file.
        /// </summary>
        private Dictionary<string, ComplianceData> ScanComplianceDir(string complianceDir)
        {
            Dictionary<string, ComplianceData> complianceNames = new Dictionary<string, ComplianceData>();
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(complianceDir);
            foreach (var fileInfo in directory.GetFiles())
            {

                try
                {
                    using (Stream fs = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
                    {
                        ComplianceData complianceClass = LoadComplianceFromFile(fs);
                        complianceNames.Add(complianceClass.ComplianceCode, complianceClass);
                    }
                }
                catch(Exception ex)
                {
                    SystemEvent newSystemEvent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.LOCAL_COMPLIANCE_PARSING_PROBLEM_27105, PQZDateTime.UtcNowTelroLor, new List<string> { fileInfo.Name, ex.Message }, 120);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(newSystemEvent);
                    base.WriteMessageLog(ex.Message, EventLogEntryType.Error);
                }


            }
            return complianceNames;
        }

        /// <summary>
        /// Matches on file name without extension with a case-sensitive Equals, not on
        /// ComplianceCode, and stops at the first match. Returns null when no file matches. Parse
        /// errors and a missing folder throw to the caller.
        /// </summary>
        private ComplianceData GetComplianceData(string complianceDir, string complianceName)
        {
            ComplianceData ret = null;
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(complianceDir);

            foreach (var file in directory.GetFiles())
            {
                if (Path.GetFileNameWithoutExtension(file.Name).Equals(complianceName))
                {
                    using (Stream fs = new FileStream(file.FullName, FileMode.Open))
                    {
                        ret = LoadComplianceFromFile(fs);
                    }
                    break;
                }
            }

            return ret;
        }

        #endregion


        #region update configurations function

        /// <summary>
        /// An indexed code drops its last two underscore segments. For "X_Y_Z_3", split gives four
        /// parts and the loop keeps i &lt; 2, so the result is "X_Y". For "X_3" the loop keeps
        /// nothing and the original config is checked. Tags are always editable. A missing unit
        /// type or Common entry makes it non-editable, as does either container marking it so.
        /// </summary>
        public bool IsConfigurationEditable(ConfigurationParameterBase config, string unitType)
        {
            string configKey = config.ToString();
            if (numberPostfix.IsMatch(configKey))
            {
                var splittedConfigKey = configKey.Split(new char[] { '_' });
                string realConfigKey = "";
                for (int i = 0; i < splittedConfigKey.Length - 2; i++)
                {
                    realConfigKey = realConfigKey + splittedConfigKey[i] + "_";
                }
                if (realConfigKey.Length > 0)
                {
                    realConfigKey = realConfigKey.Remove(realConfigKey.Length - 1);
                    config = ConfigurationParametersUtils.GetConfigurationBase(config.ParameterType, realConfigKey);
                }
            }

            if (FENROBEXTagManager.Instance.IsConfigurationIsTag(config))
                return true;

            GroupConfigurationContainer configurationsOfGroup;
            if (!_unitsConfiguration.TryGetValue(unitType, out configurationsOfGroup))
            {
                return false;
            }

            if (configurationsOfGroup.IsNotConfigurationEditable(config))
            {
                return false;
            }

            GroupConfigurationContainer configurationsOfDefaultGroup;
            if (!_unitsConfiguration.TryGetValue(COMMON_CONFIGURATION_NAME, out configurationsOfDefaultGroup))
            {
                return false;
            }

            if (configurationsOfDefaultGroup.IsNotConfigurationEditable(config))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// True only when the unit type is loaded and its own file flags the parameter as a device
        /// parameter. Common's device parameters sit under the "Common" key and are not merged in.
        /// </summary>
        public bool IsConfigurationDevice(ConfigurationParameterBase config, string unitType)
        {
            HashSet<ConfigurationParameterBase> deviceConfigOfComp;
            return _unitsDeviceConfiguration.TryGetValue(unitType, out deviceConfigOfComp) && deviceConfigOfComp.Contains(config);
        }



        /// <summary>
        /// On a client, a type that parses as an enum member is listed only if it has no parent
        /// component, is not an investigation type, is licensed and is not PQZIP. A name that does
        /// not parse is listed unless it is "Common" or contains "Investigate". Other server types
        /// list only enum types that support push. The order follows dictionary enumeration.
        /// </summary>
        public IEnumerable<string> GetUnitTypes()
        {
            List<string> result = new List<string>();

            foreach(var componentType in _unitsConfiguration.Keys)
            {
                if (FENROBEXGlobalConfigurations.Instance.ServerType == FENROBEXApplicationType.Client)
                {
                    if (Enum.TryParse(componentType, out ComponentUnitTypeEnum clientUnitType))
                    {
                        if (string.IsNullOrEmpty(AttributeHelper.GetParentComponent(clientUnitType))
                            && !AttributeHelper.IsComponentInvestigation(clientUnitType)
                            && FENROBEXLicenseManager.Instance.IsUnitSupported(componentType)
                            && clientUnitType != ComponentUnitTypeEnum.PQZIP)
                        {
                            result.Add(componentType);
                        }
                    }
                    else if (componentType != COMMON_CONFIGURATION_NAME && !componentType.Contains(INVESTIGATE_NAME))
                        result.Add(componentType);                    
                }
                else
                {
                    if (Enum.TryParse(componentType, out ComponentUnitTypeEnum componentUnitType))
                    {
                        if (AttributeHelper.IsSupportedPush(componentUnitType))
                        {
                            result.Add(componentType);
                        }
                    }                    
                }
            }
            
            return result;
        }

        #endregion
        #region get files folders

        /// <summary>
        /// Returns the cached list itself, not a copy, so a caller that changes it changes the
        /// cache. Returns null when neither the name nor "PQ" is present.
        /// </summary>
        public List<byte> GetTreeIconByUnitType(string iconName)
        {
            List<byte> iconContent;
            if (!_treeUnitIconsData.TryGetValue(iconName, out iconContent))
            {
                _treeUnitIconsData.TryGetValue(DEFAULT_ICON_TYPE_NAME, out iconContent);
            }
            return iconContent;
        }

        /// <summary>
        /// Follows the same fallback as the tree lookup, using the map icon cache.
        /// </summary>
        public List<byte> GetMapIconByUnitType(string iconName)
        {
            List<byte> iconContent;
            if (!_mapUnitIconsData.TryGetValue(iconName, out iconContent))
            {
                _mapUnitIconsData.TryGetValue(DEFAULT_ICON_TYPE_NAME, out iconContent);
            }
            return iconContent;
        }

        /// <summary>
        /// Builds the path from deviceType plus ".xml" inside UnitParameters. IsPathInsideFolder
        /// refuses names that resolve outside that folder, such as "..\x". A refused or missing
        /// file leaves the list null, and it still goes to RemoveUnlicencedParameters by reference.
        /// </summary>
        public List<ParameterOfUnit> GetParameterDetailsList(string deviceType)
        {
            string deviceFileName = deviceType + ".xml";
            string paraFilePath = Path.Combine(_paramConfFilePath, deviceFileName);
            List<ParameterOfUnit> paraDetails = null;
            if (IsPathInsideFolder(_paramConfFilePath, paraFilePath) && File.Exists(paraFilePath))
            {
                using (FileStream fs = new FileStream(paraFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    paraDetails = LoadDeviceParametersFromFile(fs);
                }
            }
            FENROBEXLicenseManager.Instance.RemoveUnlicencedParameters(ref paraDetails);
            return paraDetails;
        }

        public static List<string> GetEventsConfigurationsOfUnitType(string deviceType, out string[] eventConfigurationsFiles)
        {
            eventConfigurationsFiles = null;
            return null;
        }

        /// <summary>
        /// Reads each file in the events folder whole and keys it by full path. A failure part way
        /// through logs the error and returns the files read so far.
        /// </summary>
        public Dictionary<string, string> GetEventsConfigurations()
        {
            Dictionary<string, string> filesPathToContent = new Dictionary<string, string>();
            try
            {
                var filesPath = Directory.GetFiles(_eventsConfigurationsFolderPath);

                foreach (string filePath in filesPath)
                {

                    using (StreamReader reader = new StreamReader(filePath))
                    {
                        string eventConfiguration = reader.ReadToEnd();
                        filesPathToContent.Add(filePath, eventConfiguration);
                    }
                }
            }
            catch (Exception ex)
            {
                string errorMessage = "Fail to load events configuration. Exception: " + ex.Message;
                WriteMessageLog(errorMessage, EventLogEntryType.Error);
            }
            return filesPathToContent;
        }

        /// <summary>
        /// Does the same as the overload above, but for a folder the caller supplies.
        /// </summary>
        public Dictionary<string, string> GetEventsConfigurations(string eventsFolderPath)
        {
            Dictionary<string, string> filesPathToContent = new Dictionary<string, string>();
            try
            {
                var filesPath = Directory.GetFiles(eventsFolderPath);

                foreach (string filePath in filesPath)
                {

                    using (StreamReader reader = new StreamReader(filePath))
                    {
                        string eventConfiguration = reader.ReadToEnd();
                        filesPathToContent.Add(filePath, eventConfiguration);
                    }
                }
            }
            catch (Exception ex)
            {
                string errorMessage = "Fail to load events configuration. Exception: " + ex.Message;
                WriteMessageLog(errorMessage, EventLogEntryType.Error);
            }
            return filesPathToContent;
        }

        /// <summary>
        /// Returns null when the compliance folder does not exist, and otherwise a dictionary that
        /// may be empty.
        /// </summary>
        public Dictionary<string, ComplianceData> GetComplianceNameToComplianceObjDictionary()
        {
            Dictionary<string, ComplianceData> complianceNameToComplianceClass = null;
            if (Directory.Exists(_complianceFolderPath))
            {
                complianceNameToComplianceClass = ScanComplianceDir(_complianceFolderPath);
            }

            return complianceNameToComplianceClass;
        }

        /// <summary>
        /// True only when a file with that base name was found and parsed.
        /// </summary>
        public bool TryGetComplianceClass(string complianceName, out ComplianceData complianceData)
        {
            complianceData = GetComplianceData(_complianceFolderPath, complianceName);
            if (complianceData != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// These three checks read sets filled once by BuildUnitsConfiguration, so they reflect the
        /// unit files loaded at start.
        /// </summary>
        public bool IsUnitInnerBrand(string unitType)
        {
            return _unitTypeThatInnerBrand.Contains(unitType);
        }

        public bool IsUnitInvestigation(string unitType)
        {
            return _unitTypeInvestigations.Contains(unitType);
        }

        public bool IsUnitUseSummaryIfBinaryExists(string unitType)
        {
            return _unitTypeUseSummaryIfBinaryExists.Contains(unitType);
        }
        #endregion

        #region get/set instance Parameters and values

        /// <summary>
        /// Returns the stored set itself for a known type, and a new empty set otherwise, so
        /// callers never receive null.
        /// </summary>
        public HashSet<ConfigurationParameterBase> GetDeviceConfigurationForUnitType(string unitType)
        {
            HashSet<ConfigurationParameterBase> unitsDeviceConfigurationsList;
            if (_unitsDeviceConfiguration.TryGetValue(unitType, out unitsDeviceConfigurationsList))
            {
                return unitsDeviceConfigurationsList;
            }
            return new HashSet<ConfigurationParameterBase>();
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy.
        /// </summary>
        public Dictionary<string, List<ConfigurationOfUnit>> GetAllConditionConfigurations()
        {
            return _conditionDeviceConfigurations;
        }

        public ConfigurationParameterAndValueContainer DeviceConditionalConfigurationsAndVals
        {
            get
            {
                return _deviceConditionalConfigurationsAndVals;
            }
            set
            {
                _deviceConditionalConfigurationsAndVals = value;
            }
        }

        /// <summary>
        /// Adds Common's entries first, then each type named in the extensions string, group by
        /// group. unitType is used only when unitTypeExtensions is empty. For "Meter$Addon", both
        /// "Meter" and "Addon" must be loaded. A single unknown type returns null for the whole
        /// call, even if Common was found.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetAllUnitConfiguration(string unitType, string unitTypeExtensions = null)
        {
            ConfigurationParameterAndValueContainer allConfigurations = new ConfigurationParameterAndValueContainer();

            GroupConfigurationContainer commonUnitConfigurations;
            if (_unitsConfiguration.TryGetValue(COMMON_CONFIGURATION_NAME, out commonUnitConfigurations))
            {
                allConfigurations.AddRange(commonUnitConfigurations.GetAllConfigurations());
            }

            GroupConfigurationContainer unitConfigurations = new GroupConfigurationContainer();
            if (string.IsNullOrEmpty(unitTypeExtensions))
            {
                unitTypeExtensions = unitType;
            }

            foreach (string extensionType in unitTypeExtensions.Split(UNIT_TYPE_SEPARATOR))
            {
                GroupConfigurationContainer configurationsOfUnit;
                if (!_unitsConfiguration.TryGetValue(extensionType, out configurationsOfUnit))
                {
                    return null;
                }

                foreach (string group in configurationsOfUnit.GetGroups())
                {
                    unitConfigurations.AddConfigurations(group, configurationsOfUnit.GetConfigurationsOfUnitByGroup(group));
                }
            }

            allConfigurations.AddRange(unitConfigurations.GetAllConfigurations());
            return allConfigurations;
        }

        /// <summary>
        /// Adds Common's mandatory-on-creation entries, then the unit's own. Returns null when the
        /// unit type is not loaded.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetAllUnitMandatoryOnCreationConfiguration(string unitType)
        {
            ConfigurationParameterAndValueContainer allConfigurations = new ConfigurationParameterAndValueContainer();

            GroupConfigurationContainer commonUnitConfigurations;
            if (_unitsConfiguration.TryGetValue(COMMON_CONFIGURATION_NAME, out commonUnitConfigurations))
            {
                allConfigurations.AddRange(commonUnitConfigurations.GetAllMandatoryOnCreationConfigurations());
            }

            GroupConfigurationContainer configurationsOfUnit;
            if (!_unitsConfiguration.TryGetValue(unitType, out configurationsOfUnit))
            {
                return null;
            }

            allConfigurations.AddRange(configurationsOfUnit.GetAllMandatoryOnCreationConfigurations());
            return allConfigurations;
        }

        /// <summary>
        /// Writes a component's current values back as the defaults for its unit type. It updates
        /// the in-memory container, rewrites the unit XML when that file sits directly in the units
        /// folder, and then rewrites the unit's parameter file. Throws ERROR_COMPONENT_NOT_FOUND
        /// when the component or its unit type is unknown.
        /// </summary>
        public void UpdateDeviceConfigurationFromComponent(Guid componentID)
        {
            FENROBEXPhysicalComponent physicalComponent;
            if (!SolsaVelsManager.Instance.TryGetPhysicalComponent(componentID, out physicalComponent))
                throw new ErrorException(PQZStatus.ERROR_COMPONENT_NOT_FOUND);

            string unitType = physicalComponent.UnitType;

            GroupConfigurationContainer componentConfiguration;

            if (!_unitsConfiguration.TryGetValue(unitType, out componentConfiguration))
                throw new ErrorException(PQZStatus.ERROR_COMPONENT_NOT_FOUND);

            List<string> groups = componentConfiguration.GetGroups();
            List<ConfigurationParameterBase> deviceConfigurationOfCompinent = new List<ConfigurationParameterBase>();

            foreach (var g in groups)
            {
                // The parameters are collected before the removals below, so the common-parameter
                // step later skips every parameter this unit defines, including the ones removed
                // here.
                var componetConfigurationFromGroup = componentConfiguration.GetConfigurationFromGroup(g).GetAllConfigurationsParameter();
                deviceConfigurationOfCompinent.AddRange(componetConfigurationFromGroup);

                //Remove unused configuration parameteres
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONNECT));
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UnitID));
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STATE));
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PROTOCOL_SPEC_CONF));
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.BINARY_VALUES));
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.BINARY_VALUES_LENGTH));
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NOT_IMPORTANT_BINARY_VALUES));
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.NOT_IMPORTANT_BINARY_VALUES_LENGTH));
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.AUTO_FETCH_DATA));
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ENABLE_MEASUREMENTS));
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ENABLE_EVENTS));
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PQZIP_SERIAL_NUMBER));
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LATEST_RECORD_TIME_STAMP));
                componetConfigurationFromGroup.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IS_SNAP_SHOT_SUPPORTED));

                // This parameter is matched by its ParameterCode string rather than by the mapping
                // object.
                ConfigurationParameterBase configParameter =
                    componetConfigurationFromGroup.FirstOrDefault(x => x.ParameterCode == StandardConfigurationEnum.PQZIP_CONFIG_FILE.ToString());

                if(configParameter != null)
                {
                    componetConfigurationFromGroup.Remove(configParameter);
                }

                // Fetches the component's last values for the remaining parameters and overwrites
                // them in the stored group container.
                Dictionary<ConfigurationParameterBase, BaseValue> updatedConfigurations
                   = physicalComponent.GetLastConfiguration(componetConfigurationFromGroup);
                componentConfiguration.UpdateGroupConfigurations(g, updatedConfigurations);
            }


            List<ConfigurationOfUnit> commonConfigurationOfComponent = new List<ConfigurationOfUnit>();
            // Requires a loaded "Common" entry, since the indexer throws KeyNotFoundException
            // otherwise. Common parameters that this unit does not define are examined one by one.
            foreach (ConfigurationOfUnit commonConfigOfUnit in _unitsConfiguration[COMMON_CONFIGURATION_NAME].GetAllUnitConfigurations())
            {
                if (!deviceConfigurationOfCompinent.Contains(commonConfigOfUnit.configurationAndValue.ConfigurationParameter))
                {
                    var updatedValue = physicalComponent.GetLastConfiguration(commonConfigOfUnit.configurationAndValue.ConfigurationParameter);
                    //filter invalid parameteres if this case happend this Configuration parameter eventually will be deleted
                    if (commonConfigOfUnit.configurationAndValue.ConfigurationValue != null && !commonConfigOfUnit.configurationAndValue.ConfigurationValue.Equals(updatedValue.ConfigurationValue) && CheckIfThisIsValidParameter(updatedValue.ConfigurationParameter))
                    {
                        ConfigurationOfUnit updatedConfigOfUnit = new ConfigurationOfUnit(updatedValue
                        , commonConfigOfUnit.IsMandatoryOnCreations
                        , commonConfigOfUnit.IsWriteable
                        , commonConfigOfUnit.Group
                        , commonConfigOfUnit.IsDeviceParameter
                        , commonConfigOfUnit.Header
                        , commonConfigOfUnit.OrderID);
                        var group = commonConfigOfUnit.Group;
                        if (string.IsNullOrEmpty(group))
                        {
                            group = updatedConfigOfUnit.configurationAndValue.ConfigurationParameter.Details.Group;
                        }
                        componentConfiguration.AddConfiguration(group, updatedConfigOfUnit);
                    }
                }
            }

            List<ConfigurationOfUnit> configuration = componentConfiguration.GetAllUnitConfigurations().ToList();

            string unitTypeFilePath = Path.Combine(_unitsConfigurationFolderPath, unitType + ".xml");

            // The unit file is replaced by deleting it and writing the updated configuration. When
            // no file of that name exists at the top level, nothing is written.
            if (File.Exists(unitTypeFilePath))
            {
                File.Delete(unitTypeFilePath);

                using (FileStream fs = new FileStream(unitTypeFilePath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    PQZxmlWriter.WriteUnitConfigurations(configuration, fs);
                }
            }

            List<ParameterOfUnit> unitParameters = physicalComponent.GetAllComponentParameters();

            // Keeps only the component parameters that appear in the unit type's parameter list,
            // using the list's Contains.
            List<ParameterOfUnit> decTypeParameterList = GetParameterDetailsList(unitType);      
           var allowedParameters = new List<ParameterOfUnit>(unitParameters.Count);
            foreach(var param in unitParameters)
            {
                if (decTypeParameterList.Contains(param))
                {
                    allowedParameters.Add(param);
                }
            }

            string unitParameterFileName = unitType + ".xml";
            string paraFilePath = Path.Combine(_paramConfFilePath, unitParameterFileName);

            // Throws when the parameter file does not exist. By this point the unit XML has
            // already been rewritten.
            if (!File.Exists(paraFilePath))
                throw new ErrorException(PQZStatus.ERROR_COMPONENT_NOT_FOUND);

            File.Delete(paraFilePath);

            using (FileStream fs = new FileStream(paraFilePath, FileMode.OpenOrCreate, FileAccess.Write))
            {
                ParameterOfUnitUtils.WriteParammeterOfUnits(allowedParameters, fs);
            }
        }

        /// <summary>
        /// For each parameter, a special handler runs first, or else the value is written to the
        /// database. Any handler that asks for a reset sets doResetServer. The user name is
        /// resolved from the session on first need and reused for later parameters. The input
        /// container is returned unchanged.
        /// </summary>
        public ConfigurationParameterAndValueContainer SetInstanceConfiguration(ConfigurationParameterAndValueContainer confParameters, Guid sessionID, string userName, out bool doResetServer)
        {
            var serverDAL = SolsaVelsManager.Instance.ServerDAL;

            doResetServer = false;
            foreach (ConfigurationParameterAndValue paramAndValue in confParameters)
            {
                bool doReset = false;
                if (!SetSpecialConfiguration(paramAndValue, sessionID, out doReset))
                {
                    SetInstanceConfigurationInDataBase(paramAndValue);
                } 
                else if (doReset)
                {
                    doResetServer = true;
                }
                if (DoWriteEventForConfigurationChanged(paramAndValue.ConfigurationParameter))
                {
                    EventClass eventClass = EventClass.CONFIGURATION_PARAMETER_CHANGED_25202;
                    if (String.IsNullOrEmpty(userName))
                        userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                    
                    List<string> paramsString = new List<string>();
                    paramsString.Add(paramAndValue.ConfigurationParameter.ToString());
                    if (DoWriteConfValueToEventForConfiguration(paramAndValue.ConfigurationParameter))
                    {
                        paramsString.Add(paramAndValue.ConfigurationValue.ToString());
                    }
                    else
                    {
                        eventClass = EventClass.CONFIGURATION_PARAMETER_CHANGED_25207;
                    }
                    
                    // The event carries the parameter name, plus its value unless it is
                    // suppressed, and the parameter itself is attached through AddConfiguration.
                    SystemEvent newSystemEvent = new SystemEvent(serverDAL.ServerGuid, eventClass, PQZDateTime.UtcNowTelroLor, paramsString, 30, string.Empty, userName, status: EventStatusEnum.Unmarked);
                    newSystemEvent.AddConfiguration(paramAndValue);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(newSystemEvent);
                }

            }
            return confParameters;
        }

        /// <summary>
        /// Writes with the current UTC ticks and raises no event. SetInstanceConfiguration raises
        /// the events itself.
        /// </summary>
        public ConfigurationParameterAndValue SetInstanceConfigurationInDataBase(ConfigurationParameterAndValue paramAndValue)
        {
            if (paramAndValue == null)
                throw new ArgumentNullException("Parameter and Value is null");

            var serverDAL = SolsaVelsManager.Instance.ServerDAL;

            try
            {
                serverDAL.SetConfiguration(paramAndValue.ConfigurationParameter, paramAndValue.ConfigurationValue, PQZDateTime.UtcNowTelroLor.TicksTelroLor);
            }
            catch
            {
                throw;
            }

            return paramAndValue;
        }

        /// <summary>
        /// Writes with the caller's timestamp. Every successful write then raises a 25202 change
        /// event with the parameter and value text.
        /// </summary>
        public ConfigurationParameterAndValue SetConfiguration(ConfigurationParameterAndValue value, PQZDateTime timestamp)
        {
            if (value == null)
                throw new ArgumentNullException("Parameter and Value is null");

            var serverDAL = SolsaVelsManager.Instance.ServerDAL;

            try
            {
                serverDAL.SetConfiguration(value.ConfigurationParameter, value.ConfigurationValue, timestamp.TicksTelroLor);
            }
            catch
            {
                throw;
            }

            List<string> paramsString = new List<string>();
            paramsString.Add(value.ConfigurationParameter.ToString());
            paramsString.Add(value.ConfigurationValue.ToString());

            SystemEvent newSystemEvent = new SystemEvent(serverDAL.ServerGuid, EventClass.CONFIGURATION_PARAMETER_CHANGED_25202, PQZDateTime.UtcNowTelroLor, paramsString, status: EventStatusEnum.Unmarked);
            newSystemEvent.AddConfiguration(value);
            FENROBEXEventManager.Instance.RaiseAndStoreEvent(newSystemEvent);

            return value;
        }

        public ConfigurationParameterAndValue GetLastConfiguration(ConfigurationParameterBase confParameter)
        {
            return SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration(confParameter);
        }

        /// <summary>
        /// Returns default(T) when nothing is stored. Otherwise it casts to FENROBEXValue&lt;T&gt;,
        /// so asking for T = int on a stored FENROBEXValue&lt;bool&gt; throws InvalidCastException.
        /// </summary>
        public T GetLastConfiguration<T>(ConfigurationParameterBase confParameter)
        {
            var configurationParameterAndValue = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration(confParameter);
            if (configurationParameterAndValue.ConfigurationValue is NoValue)
            {
                return default(T);
            }
            return ((FENROBEXValue<T>)configurationParameterAndValue.ConfigurationValue).Value;
        }
        /// <summary>
        /// Returns false with default(T) when the value is null or NoValue. A mismatched T still
        /// throws InvalidCastException here.
        /// </summary>
        public bool TryGetLastConfiguration<T>(ConfigurationParameterBase confParameter, out T value)
        {
            var configurationParameterAndValue = SolsaVelsManager.Instance.ServerDAL.GetLastConfiguration(confParameter);
            if (configurationParameterAndValue.ConfigurationValue is NoValue || configurationParameterAndValue.ConfigurationValue == null)
            {
                value = default(T);
                return false;
            }
            else
            {
                var val = (FENROBEXValue<T>)configurationParameterAndValue.ConfigurationValue;
                value = val.Value;
                return true;
            }
        }


        /// <summary>
        /// Resolves the enum through StandardConfigurationMapping, then follows the same rules as
        /// the generic overload above.
        /// </summary>
        public T GetLastConfiguration<T>(StandardConfigurationEnum standardCOnfiguration)
        {
            var config = StandardConfigurationMapping.Instance[standardCOnfiguration];
            return GetLastConfiguration<T>(config);
        }
        /// <summary>
        /// Catches every exception, whether from the mapping lookup, the database or a cast, logs
        /// it and returns false. This lets the periodic ConfigurationFilesOpp read its flag without
        /// throwing.
        /// </summary>
        public bool TryGetLastConfiguration<T>(StandardConfigurationEnum standardCOnfiguration, out T value)
        {
            bool isSucess = false;
            value = default(T);
            try
            {
                var config = StandardConfigurationMapping.Instance[standardCOnfiguration];
                isSucess = TryGetLastConfiguration<T>(config, out value);
            }
            catch (Exception e)
            {
                isSucess = false;
                WriteMessageLog(e.ToString(), EventLogEntryType.Error);
            }
            return isSucess;
        }

        public ConfigurationParameterAndValueContainer GetAllConfiguration()
        {
            return SolsaVelsManager.Instance.ServerDAL.GetAllConfiguration();
        }

        /// <summary>
        /// Fetches the parameters' stored values between the two times and regroups them into one
        /// container per timestamp.
        /// </summary>
        public Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> GetBaseConfiguration(List<ConfigurationParameterBase> configuration, PQZDateTime startTime, PQZDateTime endTime)
        {
            return ConfigurationParametersUtils.ConvertParamAndValuesToTimeAndParams(SolsaVelsManager.Instance.ServerDAL.GetConfigurationByTime(configuration, startTime.TicksTelroLor, endTime.TicksTelroLor));
        }
        #endregion

        /// <summary>
        /// Requires CONVERTER_TYPE in the custom list, since GetConfigurationWithDetails returns
        /// null when it is absent. The stored definition's allowed values become the add-on
        /// converter codes plus "PQZ", changed in place and then re-inserted through
        /// ReplaceCustomConfiguration.
        /// </summary>
        public void UpdateConvertersTypes()
        {
            var convertersTypes = FENROBEXAddOnManager.Instance.GetConvertersCodes();

            List<BaseValue> convertersCodesAsFENROBEXValue = new List<BaseValue>();

            foreach (var converterType in convertersTypes)
            {
                FENROBEXValue<string> converterValue = new FENROBEXValue<string>(converterType);
                convertersCodesAsFENROBEXValue.Add(converterValue);
            }

            // add only PQZ type, because we currently do not parse PQZIP
            convertersCodesAsFENROBEXValue.Add(new FENROBEXValue<string>(PQZ_CONVERTER));

            var converterTypeConfiguration = new CustomConfiguration(CustomConfigurationEnum.CONVERTER_TYPE, FENROBEXType.STRING);
            var converterTypeConfigurationWithNewPossibleValues = GetConfigurationWithDetails(converterTypeConfiguration);
            converterTypeConfigurationWithNewPossibleValues.Details.Values = convertersCodesAsFENROBEXValue;
            ReplaceCustomConfiguration(converterTypeConfigurationWithNewPossibleValues);
        }

        /// <summary>
        /// Works like UpdateConvertersTypes for GATEWAY_CODE, except that no fixed code is appended
        /// to the gateway list.
        /// </summary>
        public void UpdateGatewayTypes()
        {
            var gatewaysTypes = FENROBEXAddOnManager.Instance.GetGatewaysCodes();

            List<BaseValue> gatewaysTypesAsFENROBEXValue = new List<BaseValue>();

            foreach (var gatewayType in gatewaysTypes)
            {
                FENROBEXValue<string> gatewayValue = new FENROBEXValue<string>(gatewayType);
                gatewaysTypesAsFENROBEXValue.Add(gatewayValue);
            }

            var gatewayTypeconfiguration = new CustomConfiguration(CustomConfigurationEnum.GATEWAY_CODE, FENROBEXType.STRING);
            var gatewayTypeconfigurationWithNewPossibleValues = GetConfigurationWithDetails(gatewayTypeconfiguration);
            gatewayTypeconfigurationWithNewPossibleValues.Details.Values = gatewaysTypesAsFENROBEXValue;
            ReplaceCustomConfiguration(gatewayTypeconfigurationWithNewPossibleValues);
        }

        public ComplianceData LoadComplianceFromFile(Stream fs)
        {
            return FENROBEX.PowerQuality.PowerQualityUtility.ParseComplianceStream(fs);
        }

        /// <summary>
        /// A standard parameter returns the shared mapping object. For STD_UNIT_TYPE its
        /// Details.Values is overwritten with the current unit types, which every holder of that
        /// object sees. A custom parameter returns the stored definition, or null when none exists.
        /// </summary>
        public ConfigurationParameterBase GetConfigurationWithDetails(ConfigurationParameterBase configuration)
        {
            ConfigurationParameterBase configurationWithDetails = null;

            StandardConfiguration stdConfig = configuration as StandardConfiguration;
            if (stdConfig != null)
            {
                configurationWithDetails = StandardConfigurationMapping.Instance[stdConfig.ParameterEnum];
                List<BaseValue> values;
                if (TryGetValuesFromSpecialConfiguration(stdConfig.ParameterEnum, out values))
                {
                    configurationWithDetails.Details.Values = values;
                }
                return configurationWithDetails;
            }

            TryGetCustomParameter(configuration, out configurationWithDetails);

            return configurationWithDetails;
        }

        /// <summary>
        /// Looks only in the unit's own container, not in Common, and throws ArgumentException when
        /// the unit type is not loaded.
        /// </summary>
        public FENROBEX.Data.Configurations.ConfigurationParameterAndValue GetConfigurationDefaultValueOfUnit(FENROBEX.Data.Configurations.ConfigurationParameterBase config, string unitType)
        {
            GroupConfigurationContainer configurationsOfUnit;
            if (!_unitsConfiguration.TryGetValue(unitType, out configurationsOfUnit))
            {
                throw new ArgumentException("no unit type");
            }
            return configurationsOfUnit.GetConfigurationValue(config);
        }

        /// <summary>
        /// While the service is Running, each parameter replaces its equal entry and the file is
        /// saved. Otherwise the parameters are queued for LoadCustomConfiguration, because the
        /// in-memory list would be replaced when the file loads at start.
        /// </summary>
        public void AddOrUpdateCustomParameters(IEnumerable<ConfigurationParameterBase> customParameters)
        {
            /// the process below is done for loading tags that were added by the user. 
            ////In the scenario that the user addes a Tag and the service is down, the data will not be updated in the list
            
            if (_serviceStatus == FENROBEXServiceStatusEnum.Running)
            {
                _customConfigurationLock.EnterWriteLock();
                try
                {
                    foreach (ConfigurationParameterBase custom in customParameters)
                    {
                        _customConfigurations.Remove(custom);
                        _customConfigurations.Add(custom);
                    }
                }
                finally { _customConfigurationLock.ExitWriteLock(); } 

                lock (_customConfigurationFileLock)
                {
                    SaveCustomConfiguration(_custommConfigurationXMLPath);
                }
            }
            else
            {
                _customConfigurationsThatWereLoadedBeforeServiceStarteed.AddRange(customParameters);
            }
           
        }

        /// <summary>
        /// Each parameter replaces its stored definition and raises a 25203 event listing its
        /// values. Values "A" and "B" build "A ,B ,", and the final Remove drops only the last
        /// comma, giving "A ,B ". Details must not be null. The file is saved once after the loop,
        /// and then the tag manager is updated.
        /// </summary>
        public void UpdateCustomParameters(IEnumerable<ConfigurationParameterBase> customParameters, string userName)
        {
            ConfigurationParameterAndValueContainer container = new ConfigurationParameterAndValueContainer();
            foreach (var conf in customParameters)
            {
                ReplaceCustomConfiguration(conf);
                container.Add(conf, null);

                List<string> paramsString = new List<string>();
                paramsString.Add(conf.ParameterCode);
                string valuesToString = string.Empty;
                if (conf.Details.Values != null && conf.Details.Values.Count > 0)
                {
                    foreach (var val in conf.Details.Values)
                    {
                        valuesToString += val.ToString();
                        valuesToString += " ,";
                    }
                    valuesToString = valuesToString.Remove(valuesToString.Length - 1);
                }
                paramsString.Add(valuesToString);
                SystemEvent newSystemEvent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.CONFIGURATION_PARAMETER_CHANGED_25203, PQZDateTime.UtcNowTelroLor, paramsString, 30, string.Empty, userName, status: EventStatusEnum.Unmarked);
                FENROBEXEventManager.Instance.RaiseAndStoreEvent(newSystemEvent);
            }

            lock (_customConfigurationFileLock)
            {
                SaveCustomConfiguration(_custommConfigurationXMLPath);
            }

            FENROBEXTagManager.Instance.UpdateCustomParameter(customParameters);
        }

        /// <summary>
        /// Removes by equality under the write lock, then saves the file. Tags that point to a
        /// removed parameter are not changed here.
        /// </summary>
        public void RemoveCustomParameters(IEnumerable<ConfigurationParameterBase> customParameters)
        {
            _customConfigurationLock.EnterWriteLock();
            try
            {
                foreach (ConfigurationParameterBase conf in customParameters)
                {
                    _customConfigurations.Remove(conf);
                }
            }
            finally { _customConfigurationLock.ExitWriteLock(); }

            lock (_customConfigurationFileLock)
            {
                SaveCustomConfiguration(_custommConfigurationXMLPath);
            }
        }

        /// <summary>
        /// Returns empty names, and names already containing '$', unchanged. Otherwise it returns
        /// the first allowed converter value that contains the name as a substring. For example,
        /// "ABC" with values ["ABC$2", "PQZ"] gives "ABC$2". It falls back to the input when
        /// nothing matches. Requires a CONVERTER_TYPE definition.
        /// </summary>
        public string BuildConverterWithVersion(string converterName)
        {
            if (string.IsNullOrEmpty(converterName))
                return converterName;

            if (converterName.Contains(UNIT_TYPE_SEPARATOR.ToString()))
                return converterName;

            CustomConfiguration customConfiguration = new CustomConfiguration(CustomConfigurationEnum.CONVERTER_TYPE , FENROBEXType.STRING);

            ConfigurationParameterBase customConfigurationFromList = null;


            TryGetCustomParameter(customConfiguration, out customConfigurationFromList);

            foreach (FENROBEXValue<string> val in customConfigurationFromList.Details.Values)
            {
                if (val.Value.Contains(converterName))
                    return val.Value;
            }


            return converterName;
        }

        /// <summary>
        /// Returns a copy of the list, taken under the read lock.
        /// </summary>
        public List<ConfigurationParameterBase> CustomConfiguration {
            get { return GetCustomConfigurations(); }
        }

        public string ComplianceStandardsFolder
        {
            get
            {
                return _complianceFolderPath;
            }
        }



        /// <summary>
        /// Built on BaseCommonAppDataDirectory, whereas ComplianceStandardsFolder uses
        /// BaseAppDataDirectory.
        /// </summary>
        public string ServiceComplianceStandardsFolder
        {
            get
            {
                return Path.Combine(FENROBEXGlobalConfigurations.Instance.BaseCommonAppDataDirectory, COMPLIANCE_DIRECTORY);
            }
        }

        public string ProtocolMappingFolder
        {
            get
            {
                return _protocolMappingPath;
            }
        }

        public string WhiteListPath
        {
            get
            {
                return Path.Combine(FENROBEXGlobalConfigurations.Instance.BaseCommonAppDataDirectory, WHITELIST_FILE_NAME);
            }
        }

        #region For PQ Tag
        /// <summary>
        /// Rewrites the tags file only when TryToAddTagToList reports a new entry.
        /// </summary>
        public void AddTag(ConfigurationParameterBase newTag)
        {
            if (TryToAddTagToList(newTag))
                WriteTags(_tagsXMLPath);
        }

        /// <summary>
        /// Rewrites the file only when an entry was actually removed.
        /// </summary>
        public void RemoveTag(ConfigurationParameterBase tag)
        {
            if (TryToRemoveTagFromList(tag))
                WriteTags(_tagsXMLPath);
        }

        /// <summary>
        /// Reloads the file first, so the result reflects the file on disk. It returns a copy so
        /// callers cannot change the stored list.
        /// </summary>
        public IEnumerable<ConfigurationParameterBase> GetAllTaggebleConfigurationParameters()
        {
            LoadTags(_tagsXMLPath);
            return new List<ConfigurationParameterBase>(_tagsList);
        }

        #region For PQFilter
        /// <summary>
        /// Returns the filters plus any tag that the tag manager currently reports. The HashSet
        /// removes equal entries, so a tag that is also a filter appears once.
        /// </summary>
        public IEnumerable<ConfigurationParameterBase> GetAllFilterConfigurationParameters()
        {
            HashSet<ConfigurationParameterBase> configs = new HashSet<ConfigurationParameterBase>(_filterssList);
            HashSet<ConfigurationParameterBase> configsOnlyTags = new HashSet<ConfigurationParameterBase>(FENROBEXTagManager.Instance.GetTags());
            foreach (var config in _tagsList)
            {
                if (configsOnlyTags.Contains(config))
                {
                    configs.Add(config);
                }
            }
                return configs;
        }
        #endregion
        #endregion



        public string GetEventConfFolderPath()
        {
            return _eventsConfigurationsFolderPath;
        }
        

        /// <summary>
        /// Puts Common's entries for the group before the unit's, then applies license and PQ_SQL
        /// filtering. Returns null when the unit type is not loaded.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetUnitConfigurationsByGroup(string unitType, string Group)
        {
            GroupConfigurationContainer commonUnitConfigurations;
            _unitsConfiguration.TryGetValue(COMMON_CONFIGURATION_NAME, out commonUnitConfigurations);

            GroupConfigurationContainer configurationsOfUnit;
            if (!_unitsConfiguration.TryGetValue(unitType, out configurationsOfUnit))
            {
                return null;
            }

            ConfigurationParameterAndValueContainer unitAndCommonGroupConfigurations = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterAndValueContainer unitGroupConfigurations = configurationsOfUnit.GetConfigurationFromGroup(Group);
            ConfigurationParameterAndValueContainer commonGroupConfigurations = null;
            if (commonUnitConfigurations != null)
            {
                commonGroupConfigurations = commonUnitConfigurations.GetConfigurationFromGroup(Group);
            }

            if (commonGroupConfigurations != null)
            {
                unitAndCommonGroupConfigurations.AddRange(commonGroupConfigurations);
            }
            if (unitGroupConfigurations != null)
            {
                unitAndCommonGroupConfigurations.AddRange(unitGroupConfigurations);
            }

            return ValidateConfigurations(unitAndCommonGroupConfigurations, Group);
        }
        /// <summary>
        /// String.Split always returns at least one element, so a string without '$' is treated as
        /// a single type. Types that are not loaded are skipped silently, unlike
        /// GetAllUnitConfiguration. Common's group entries come before the units' entries.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetCommonUnitConfigurationsByGroup(string unitTypeExtensions, string Group)
        {
            GroupConfigurationContainer commonUnitConfigurations;
            _unitsConfiguration.TryGetValue(COMMON_CONFIGURATION_NAME, out commonUnitConfigurations);

            ConfigurationParameterAndValueContainer unitAndCommonGroupConfigurations = new ConfigurationParameterAndValueContainer();
            string[] unitTypes = unitTypeExtensions.Split(UNIT_TYPE_SEPARATOR); 
            if (unitTypes.Count() == 0)
                unitTypes[0] = unitTypeExtensions;

            foreach (string unitType in unitTypes)
            {
                GroupConfigurationContainer configurationsOfUnit;
                if (_unitsConfiguration.TryGetValue(unitType, out configurationsOfUnit))
                {
                    unitAndCommonGroupConfigurations.AddRange(configurationsOfUnit.GetCommonConfigurationFromGroup(Group));
                }
            }

            ConfigurationParameterAndValueContainer unitGroupConfigurations = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterAndValueContainer commonGroupConfigurations = null;
            if (commonUnitConfigurations != null)
            {
                commonGroupConfigurations = commonUnitConfigurations.GetCommonConfigurationFromGroup(Group);
            }

            if (commonGroupConfigurations != null)
            {
                unitGroupConfigurations.AddRange(commonGroupConfigurations);
            }
            if (unitAndCommonGroupConfigurations != null)
            {
                unitGroupConfigurations.AddRange(unitAndCommonGroupConfigurations);
            }

            return ValidateConfigurations(unitGroupConfigurations, Group);
        }

        /// <summary>
        /// Collects the group-and-header entries of each listed type, then Common's. OrderBy is
        /// stable, so at equal OrderID the unit entries stay ahead of Common's. Read-only entries
        /// get a read-only status set on the stored value object itself.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetUnitConfigurationsByGroupAndHeader(string unitTypeExtensions, string group, string header)
        {
            GroupConfigurationContainer commonUnitConfigurations;
            _unitsConfiguration.TryGetValue(COMMON_CONFIGURATION_NAME, out commonUnitConfigurations);


            List<ConfigurationOfUnit> outConfigurationOfUnit = new List<ConfigurationOfUnit>();
            string[] unitTypes = unitTypeExtensions.Split(UNIT_TYPE_SEPARATOR);
            if (unitTypes.Count() == 0)
                unitTypes[0] = unitTypeExtensions;

            foreach (string unitType in unitTypes)
            {
                GroupConfigurationContainer configurationsOfUnit;
                if (_unitsConfiguration.TryGetValue(unitType, out configurationsOfUnit))
                {
                    outConfigurationOfUnit.AddRange(configurationsOfUnit.GetConfigurationsOfUnitByGroupAndHeader(group, header));
                }
            }

            if (commonUnitConfigurations != null)
            {
                outConfigurationOfUnit.AddRange(commonUnitConfigurations.GetConfigurationsOfUnitByGroupAndHeader(group, header));
            }

            outConfigurationOfUnit = outConfigurationOfUnit.OrderBy(p => p.OrderID).ToList();

            var outParameterAndValuesContainer = new ConfigurationParameterAndValueContainer();
            foreach (ConfigurationOfUnit outConfOfUnit in outConfigurationOfUnit)
            {
                outParameterAndValuesContainer.Add(outConfOfUnit.configurationAndValue);
                if (!outConfOfUnit.IsWriteable)
                {
                    outConfOfUnit.configurationAndValue.Status = PQZStatus.UNDABLE_TO_WRITE_TO_USE_READ_ONLY_MODE_2018;
                }
            }

            return ValidateConfigurations(outParameterAndValuesContainer, group);
        }
        /// <summary>
        /// Returns the union of the unit's and Common's headers for the group. The order comes from
        /// the HashSet and is not defined.
        /// </summary>
        public List<string> GetUnitHeadersByGroup(string unitType, string Group)
        {
            GroupConfigurationContainer commonUnitConfigurations;
            _unitsConfiguration.TryGetValue(COMMON_CONFIGURATION_NAME, out commonUnitConfigurations);

            GroupConfigurationContainer configurationsOfUnit;
            if (!_unitsConfiguration.TryGetValue(unitType, out configurationsOfUnit))
            {
                return null;
            }

            HashSet<string> headers = new HashSet<string>();
            HashSet<string> commonUnitHeaders = null;
            HashSet<string> unitHeaders = configurationsOfUnit.GetHeadersFromGroup(Group);

            if (commonUnitConfigurations != null)
            {
                commonUnitHeaders = commonUnitConfigurations.GetHeadersFromGroup(Group);
            }
            if (unitHeaders != null)
                foreach (var header in unitHeaders)
                {
                    headers.Add(header);
                }
            if (commonUnitHeaders != null)
                foreach (var header in commonUnitHeaders)
                {
                    headers.Add(header);
                }
            return headers.ToList();
        }

        /// <summary>
        /// Keeps only parameters the license allows. On creation, the FILE_SERVER choice of
        /// DataBaseType is removed unless the license is Partial or Full, and added back when it
        /// is, changing the shared Details. Otherwise, in the PQ_SQL group, the SQL viewer
        /// parameters are dropped.
        /// </summary>
        private ConfigurationParameterAndValueContainer ValidateConfigurations(ConfigurationParameterAndValueContainer unitAndCommonGroupConfigurations, string group, bool onCreation = false)
        {
            var finalConfiguration = new ConfigurationParameterAndValueContainer();

            foreach (ConfigurationParameterAndValue conf in unitAndCommonGroupConfigurations.GetAllConfigurationsParameterAndValues())
            {
                if (FENROBEXLicenseManager.Instance.IsConfigurationAllowedOnComponent(conf.ConfigurationParameter))
                {
                    bool needToAdd = true;
                    if (onCreation)
                    {
                        if (conf.ConfigurationParameter.Equals(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DataBaseType)) && conf.ConfigurationParameter.Details != null && conf.ConfigurationParameter.Details.Values != null)
                        {
                            FENROBEXValue<string> val = new FENROBEXValue<string>(DataBaseType.FILE_SERVER.ToString());
                            if (FENROBEXLicenseManager.Instance.GetServerLicense().LicenseType != FENROBEXLicenseType.PartialLicense
                             && FENROBEXLicenseManager.Instance.GetServerLicense().LicenseType != FENROBEXLicenseType.FullLicense)
                            {
                                conf.ConfigurationParameter.Details.Values.Remove(val);
                            }
                            else
                            {
                                if (!conf.ConfigurationParameter.Details.Values.Contains(val))
                                {
                                    conf.ConfigurationParameter.Details.Values.Add(val);
                                }
                            }
                        }
                    }
                    else if (group == ConfigurationGroupEnum.PQ_SQL.ToString())
                    {
                        needToAdd = !_sqlLigtDBfilter.Contains(conf.ConfigurationParameter);
                    }

                    if (needToAdd)
                    {
                        finalConfiguration.Add(conf);
                    }
                }
            }
            return finalConfiguration;
        }

        /// <summary>
        /// Returns the union of the unit's and Common's groups, without ADDITIONAL_FIELDS. Returns
        /// null when the unit type is not loaded.
        /// </summary>
        public HashSet<string> GetUnitGroups(string unitType)
        {
            GroupConfigurationContainer commonUnitConfigurations;
            _unitsConfiguration.TryGetValue(COMMON_CONFIGURATION_NAME, out commonUnitConfigurations);

            GroupConfigurationContainer configurationsOfUnit;
            if (!_unitsConfiguration.TryGetValue(unitType, out configurationsOfUnit))
            {
                return null;
            }


            List<string> commonUnitGroups = null;
            List<string> unitGroups = configurationsOfUnit.GetGroups();
            if (commonUnitConfigurations != null)
            {
                commonUnitGroups = commonUnitConfigurations.GetGroups();
            }
            HashSet<string> outlist = new HashSet<string>();

            foreach (var group in unitGroups)
            {
                outlist.Add(group);
            }

            if (commonUnitGroups != null)
            {
                foreach (var group in commonUnitGroups)
                {
                    outlist.Add(group);
                }
            }

            outlist.Remove(ConfigurationGroupEnum.ADDITIONAL_FIELDS.ToString());

            return outlist;
        }

        /// <summary>
        /// Builds the same union from mandatory-on-creation groups. PQ_SQL is also removed when the
        /// license does not allow database configuration at creation.
        /// </summary>
        public HashSet<string> GetUnitMandatoryOnCreationGroups(string unitType)
        {
            GroupConfigurationContainer commonUnitConfigurations;
            _unitsConfiguration.TryGetValue(COMMON_CONFIGURATION_NAME, out commonUnitConfigurations);

            GroupConfigurationContainer configurationsOfUnit;
            if (!_unitsConfiguration.TryGetValue(unitType, out configurationsOfUnit))
            {
                return null;
            }


            List<string> commonUnitGroups = null;
            List<string> unitGroups = configurationsOfUnit.GetMandatoryOnCreationGroups();
            if (commonUnitConfigurations != null)
            {
                commonUnitGroups = commonUnitConfigurations.GetMandatoryOnCreationGroups();
            }
            HashSet<string> outlist = new HashSet<string>();

            foreach (var group in unitGroups)
            {
                outlist.Add(group);
            }

            if (commonUnitGroups != null)
            {
                foreach (var group in commonUnitGroups)
                {
                    outlist.Add(group);
                }
            }

            outlist.Remove(ConfigurationGroupEnum.ADDITIONAL_FIELDS.ToString());

            // Check for license
            if (!FENROBEXLicenseManager.Instance.SupportConfigurationOfDBOnCreateComponent)
            {
                outlist.Remove(ConfigurationGroupEnum.PQ_SQL.ToString());
            }

            return outlist;
        }

        /// <summary>
        /// Merges Common's and the unit's mandatory entries for the group, and validates them in
        /// creation mode.
        /// </summary>
        public ConfigurationParameterAndValueContainer GetUnitMandatoryOnCreationConfigurationsByGroup(string unitType, string Group)
        {
            GroupConfigurationContainer commonUnitConfigurations;
            _unitsConfiguration.TryGetValue(COMMON_CONFIGURATION_NAME, out commonUnitConfigurations);

            GroupConfigurationContainer configurationsOfUnit;
            if (!_unitsConfiguration.TryGetValue(unitType, out configurationsOfUnit))
            {
                return null;
            }

            ConfigurationParameterAndValueContainer unitAndCommonGroupConfigurations = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterAndValueContainer unitGroupConfigurations = configurationsOfUnit.GetMandatoryOnCreationConfigurationFromGroup(Group);
            ConfigurationParameterAndValueContainer commonGroupConfigurations = null;
            if (commonUnitConfigurations != null)
            {
                commonGroupConfigurations = commonUnitConfigurations.GetMandatoryOnCreationConfigurationFromGroup(Group);
            }

            if (commonGroupConfigurations != null)
            {
                unitAndCommonGroupConfigurations.AddRange(commonGroupConfigurations);
            }
            if (unitGroupConfigurations != null)
            {
                unitAndCommonGroupConfigurations.AddRange(unitGroupConfigurations);
            }
            return ValidateConfigurations(unitAndCommonGroupConfigurations, Group, true);
        }

        /// <summary>
        /// Refuses a type already loaded and names that resolve outside the units folder. The
        /// folder is based on CurrentDirectory rather than the BaseAppDataDirectory that Init uses.
        /// StreamWriter overwrites an existing file. The maps are not updated, so the new type
        /// appears only after BuildUnitsConfiguration runs again.
        /// </summary>
        public void AddNewUnitTypeConfiguration(string unitType, string unitConfigurationXML)
        {
            if (_unitsConfiguration.ContainsKey(unitType))
                throw new ArgumentException("Type already exist");

            string unitsFolder = Path.Combine(FENROBEXGlobalConfigurations.Instance.CurrentDirectory, CONFIGURATION_FOLDER, UNITS_FOLDER);
            string unitFilePath = Path.Combine(unitsFolder, unitType + ".xml");
            if (!IsPathInsideFolder(unitsFolder, unitFilePath))
                throw new ArgumentException("Invalid unit type");

            using (StreamWriter fs = new StreamWriter(unitFilePath))
            {
                fs.Write(unitConfigurationXML);
            }
        }

        /// <summary>
        /// Normalises both paths and appends a separator to the folder, so "C:\cfg\P" does not
        /// match "C:\cfg\PX\a.xml". For example, "C:\cfg\P\..\x.xml" resolves to "C:\cfg\x.xml",
        /// which is not inside, so the result is false. The comparison ignores case.
        /// </summary>
        private static bool IsPathInsideFolder(string folder, string path)
        {
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Receives the file in chunks. Offset 0 creates or truncates a temp file named by lineID,
        /// and each chunk is written at its offset. A 250000-byte file sent as 102400-byte chunks
        /// completes when offset 204800 plus 45200 equals fileSize. Only that final chunk moves the
        /// file into place and records it in the database, so it must arrive last.
        /// </summary>
        public void UploadLineDiagram(Guid lineID, string lineName, string lineType, long fileSize, long fileOffset, byte[] fileData)
        {
            string tempFilePath = Path.Combine(SolsaVelsManager.Instance.GetTempFolderPath(),lineID.ToString());           
            if (fileOffset == 0)
            {
                File.Create(tempFilePath).Close();
            }
            using (FileStream fs = new FileStream(tempFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
            {
                fs.Seek(fileOffset, SeekOrigin.Begin);
                fs.Write(fileData, 0, fileData.Length);
            }

            if (fileOffset + fileData.Length == fileSize)
            {
                string imagePath = Path.Combine(SolsaVelsManager.Instance.GetLineDiagramsFolderPath(), lineID.ToString());
                if (File.Exists(imagePath))
                {
                    File.Delete(imagePath);
                }
                File.Move(tempFilePath, imagePath);
                SolsaVelsManager.Instance.ServerDAL.InsertOrUpdateDiagramImage(lineID,lineName,lineType,imagePath);
            }
        }

        /// <summary>
        /// Deletes the file first, then the database record. If the file delete throws, the record
        /// stays.
        /// </summary>
        public void DeleteLineDiagramByID(Guid lineDiagramGuid)
        {
            File.Delete(SolsaVelsManager.Instance.ServerDAL.GetDiagramPath(lineDiagramGuid));
            SolsaVelsManager.Instance.ServerDAL.DeleteDiagramImage(lineDiagramGuid);
        }


        /// <summary>
        /// Joins each name, type and id as "name@type@id", assuming the three lists line up by
        /// index.
        /// </summary>
        public List<string> GetAllLineDiagrams()
        {
            List<string> namesToIds = new List<string>();
            List<string> names = new List<string>();
            List<string> ids = new List<string>();
            List<string> types = new List<string>();
            SolsaVelsManager.Instance.ServerDAL.GetAllDiagramDetails(out names , out types, out ids);
            for (int i = 0; i < names.Count; i++)
            {
                namesToIds.Add(names[i] + "@" + types[i] + "@" + ids[i]);
            }

            return namesToIds;
        }

        /// <summary>
        /// Reads one chunk of up to 102400 bytes starting at fileOffset into a buffer of full chunk
        /// size. For a 250000-byte file at offset 204800, only the first 45200 bytes are data and
        /// the rest stay zero. fileSize tells the caller when to stop.
        /// </summary>
        public void GetLineDiagramByID(Guid id, int fileOffset, out byte[] data, out long fileSize)
        {
            data = null;
            fileSize = 0;
            using (FileStream fs = new FileStream(SolsaVelsManager.Instance.ServerDAL.GetDiagramPath(id), FileMode.Open, FileAccess.Read))
            {
                   data = new byte[FILE_CHUNK_SIZE];
                   fs.Seek(fileOffset, SeekOrigin.Begin);
                   fs.Read(data, 0, (int)FILE_CHUNK_SIZE);
                   fileSize = fs.Length;
            }
        }

        /// <summary>
        /// Uses the same chunked scheme as UploadLineDiagram, with the electric diagrams folder and
        /// its own database record.
        /// </summary>
        public void UploadElectricDiagram(Guid diagramID, string diagramName, string diagramType, long fileSize, long fileOffset, byte[] fileData)
        {
            string tempFilePath = Path.Combine(SolsaVelsManager.Instance.GetTempFolderPath(), diagramID.ToString());
            if (fileOffset == 0)
            {
                File.Create(tempFilePath).Close();
            }
            using (FileStream fs = new FileStream(tempFilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
            {
                fs.Seek(fileOffset, SeekOrigin.Begin);
                fs.Write(fileData, 0, fileData.Length);
            }

            if (fileOffset + fileData.Length == fileSize)
            {
                string imagePath = Path.Combine(SolsaVelsManager.Instance.GetElectricDiagramsFolderPath(), diagramID.ToString());
                if (File.Exists(imagePath))
                {
                    File.Delete(imagePath);
                }
                File.Move(tempFilePath, imagePath);
                SolsaVelsManager.Instance.ServerDAL.InsertOrUpdateElectricDiagram(diagramID, diagramName, diagramType, imagePath);
            }
        }

        /// <summary>
        /// As with line diagrams, the file is deleted before the database record.
        /// </summary>
        public void DeleteElectricDiagramByID(Guid electricDiagramGuid)
        {
            File.Delete(SolsaVelsManager.Instance.ServerDAL.GetElectricDiagramPath(electricDiagramGuid));
            SolsaVelsManager.Instance.ServerDAL.DeleteElectricDiagram(electricDiagramGuid);
        }

        /// <summary>
        /// Returns one chunk of the electric diagram, with the same fixed-size buffer rules as
        /// GetLineDiagramByID.
        /// </summary>
        public void GetElectricDiagramByID(Guid id, int fileOffset, out byte[] data, out long fileSize)
        {
            data = null;
            fileSize = 0;
            using (FileStream fs = new FileStream(SolsaVelsManager.Instance.ServerDAL.GetElectricDiagramPath(id), FileMode.Open, FileAccess.Read))
            {
                data = new byte[FILE_CHUNK_SIZE];
                fs.Seek(fileOffset, SeekOrigin.Begin);
                fs.Read(data, 0, (int)FILE_CHUNK_SIZE);
                fileSize = fs.Length;
            }
        }

        /// <summary>
        /// Builds the same "name@type@id" strings from the electric diagram details.
        /// </summary>
        public List<string> GetAllElectricDiagrams()
        {
            List<string> namesToIds = new List<string>();
            List<string> names = new List<string>();
            List<string> ids = new List<string>();
            List<string> types = new List<string>();
            SolsaVelsManager.Instance.ServerDAL.GetAllElectricDiagramsDetails(out names, out types, out ids);
            for (int i = 0; i < names.Count; i++)
            {
                namesToIds.Add(names[i] + "@" + types[i] + "@" + ids[i]);
            }

            return namesToIds;
        }
    }
}

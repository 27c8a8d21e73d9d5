/*
 * Builds the component and server sets of the manager, discovers databases and devices, and loads
 * a serial-number white list. Connection settings from _serverDAL become per-component data access
 * objects for the stated database type, and the resulting components are sorted into connected,
 * needing-upgrade and failed groups. Virtual components are then linked to member components taken
 * from the first two groups. Disk scans look for SQLite component and server databases and skip
 * components already present in _localComponents or _componentsNoDataBase. Device scans either
 * query a gateway add-on or send a UDP broadcast and parse the raw replies into PhysicalDevice
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Collections;
using FENROBEX.Server.DataBase.ComponentDAL;
using FENROBEX.Server.DataBase.ServerDAL;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Components;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Component;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.AddOn.AddOnWrappers;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Data.Device;
using FENROBEX.Data.Configurations;
using System.IO;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events;
using System.Xml;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using System.Net;
using System.Net.Sockets;
using System.Text;
using FENROBEX.Server.Components.VirtualComponent;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Service;

namespace FENROBEX.Server.Managers.Components
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class SolsaVelsManager : FENROBEXService
    {
        #region privates

        /// <summary>
        /// Shared instance of the manager; being volatile, a reference written by one thread is
        /// seen by reads on other threads without taking _Lock.
        /// </summary>
        private static volatile SolsaVelsManager _Instance = null;
        /// <summary>
        /// Private, read-only monitor object, so no outside code can lock on it and interfere with
        /// the instance guard.
        /// </summary>
        private static readonly Object _Lock = new Object();

        private enum SolsaVelsManagerOperation
        {
            RefreshRemoteComponentsList,
            RefreshRemoteComponentsData,
            RefreshRemoteServerList,
            RefreshRemoteServerStatus,
            CheckBackupfilesDirectory,
            RefreshServerDAL,
            RefreshServerWhiteList
        }

        #endregion

        #region private methods
        /// <summary>
        /// Retries components that failed earlier. Their connection settings are fetched from the
        /// server DAL for the given ids, and the ref list is then replaced by the ids that failed
        /// again. For example, if three ids go in and one still fails, the caller's list holds only
        /// that one id afterwards.
        /// </summary>
        private void TryToToInitDALNotConnectedComps(out List<FENROBEXLocalComponent> connectedComponents, out List<FENROBEXLocalComponent> needUpgradeComponents, ref List<Guid> notConnectedComponents)
        {
            // Each tuple carries the component id, its connection string and its database type,
            // and that is the shape InitCompDALAndDivideToGroups expects.
            var componensConfiguration = _serverDAL.GetComponentConnectionStrAndDBType(notConnectedComponents);
            InitCompDALAndDivideToGroups(componensConfiguration, out connectedComponents, out needUpgradeComponents, out notConnectedComponents);
        }

        /// <summary>
        /// Sorts each configured component into exactly one of three outputs: connected, needing a
        /// database upgrade, or not connected. Any exception while building a component moves its
        /// id to notConnectedComponents and raises a COMPONENT_NOT_CONNECTED event. A component
        /// whose database reports no version ends up in none of the lists. Virtual components are
        /// wired to their members only after the loop, because members may come later in the input
        /// than the virtual component that references them.
        /// </summary>
        private void InitCompDALAndDivideToGroups(List<Tuple<Guid, string, DataBaseType>> componensConfiguration, out List<FENROBEXLocalComponent> connectedComponents, out List<FENROBEXLocalComponent> needUpgradeComponents
                                                                                                                                        , out List<Guid> notConnectedComponents)
        {
            connectedComponents = new List<FENROBEXLocalComponent>();
            needUpgradeComponents = new List<FENROBEXLocalComponent>();
            notConnectedComponents = new List<Guid>();
            // Virtual components are collected here so that their members can be resolved once all
            // physical components have been built.
            List<FENROBEXVirtualComponent> virtualComponents = new List<FENROBEXVirtualComponent>();
            foreach (var comp in componensConfiguration)
            {
                try
                {
                    FENROBEXLocalComponentDAL t_comDAL = null;
                    // For a type with no case, or an empty case, t_comDAL stays null. The calls
                    // that follow then throw, and the catch below reports the component as not
                    // connected.
                    switch (comp.Item3)
                    {
                        case DataBaseType.SqlServer:
                            t_comDAL = new PQSSQLComponentDAL(comp.Item2);
                            break;
                        case DataBaseType.PostgreSQL:
                            t_comDAL = new FENROBEXPostgreSQLComponentDAL(comp.Item2);
                            break;
                        case DataBaseType.SQLite:
                            t_comDAL = new PQSSQLiteComponentDAL(comp.Item2);
                            break;
                        case DataBaseType.MySQL:
                            break;
                        case DataBaseType.Oracle:
                            break;
                    }
                    // The component type is read from the database itself and must be known before
                    // Init.
                    var compType = GetComponentTypeFromDB(t_comDAL);
                    t_comDAL.Init(compType, false);
                    string t_brand;
                    // The STD_UNIT_TYPE value (the brand) decides whether the component is virtual
                    // or physical, and whether it counts as an inner-brand or investigation unit.
                    t_comDAL.TryGetLastConfiguration(StandardConfigurationEnum.STD_UNIT_TYPE, out t_brand);
                    bool t_isIndependentResource = FENROBEXConfigurationManager.Instance.IsUnitInnerBrand(t_brand);
                    bool t_isUnitInvestigation = FENROBEXConfigurationManager.Instance.IsUnitInvestigation(t_brand);
                    FENROBEXLocalComponent t_comp = null;
                    // A WF brand marks a virtual component. Its member ids must be stored under
                    // UNIT_MEMBERS_ID_LIST, and a missing list aborts this component through the
                    // catch.
                    if (t_brand == ComponentUnitTypeEnum.WF.ToString())
                    {
                        ListValuesContainer<string> compContainer;
                        if(!t_comDAL.TryGetLastConfiguration(StandardConfigurationEnum.UNIT_MEMBERS_ID_LIST, out compContainer))
                        {
                            throw new ErrorException(PQZStatus.NULL_PARAMETER, "Must set component type");
                        }
                        var compNamesList = compContainer.ToList();
                        var lst = new List<Guid>();
                        foreach (var item in compNamesList)
                        {
                            // new Guid throws on a malformed member id, and the catch then marks
                            // the whole virtual component as not connected.
                            Guid compId = new Guid(item);
                            lst.Add(compId);
                        }

                        t_comp = new FENROBEXVirtualComponent(comp.Item1, t_comDAL, lst);
                        virtualComponents.Add(t_comp as FENROBEXVirtualComponent);
                    }
                    else
                    {
                        t_comp = new FENROBEXPhysicalComponent(comp.Item1, t_comDAL, t_isIndependentResource, t_brand, t_isUnitInvestigation);
                    }
                    string dbVersionStr;
                    t_comDAL.TryGetLastConfiguration(StandardConfigurationEnum.STD_DB_VERSION, out dbVersionStr);
                    // Version compares its parts numerically, so a stored "2.10" counts as newer
                    // than "2.9". A stored version below COMPONENT_DB_VERSION queues the component
                    // for upgrade without initialising it. A malformed version string throws and
                    // lands in the catch.
                    if (!string.IsNullOrEmpty(dbVersionStr))
                    {
                        var dbVersion = new Version(dbVersionStr);
                        if (dbVersion < COMPONENT_DB_VERSION)
                        {
                            needUpgradeComponents.Add(t_comp);
                            continue;
                        }
                        else
                        {
                            // Channel configuration must be built before Initiate. The Log handler
                            // is attached only for components that reach the connected group.
                            t_comDAL.BuildChannelConfiguration();
                            t_comp.Initiate();
                            t_comp.Log += WriteMessageLog;
                            connectedComponents.Add(t_comp);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The event carries the component id and the exception message as its
                    // arguments, so the failure stays visible after the component is dropped from
                    // this pass.
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid, EventClass.COMPONENT_NOT_CONNECTED
                                                                                     , TelroLor.PQZDateTime.UtcNowTelroLor, new List<string> { comp.Item1.ToString(), ex.Message }
                                                                                     , (byte)120, string.Empty, string.Empty, string.Empty, string.Empty, EventStatusEnum.ACTIVE));
                    notConnectedComponents.Add(comp.Item1);
                    continue;
                }
            }
            // Members are looked up first among connected components and then among those needing
            // an upgrade. Ids found in neither group are left out, so a virtual component may be
            // initialised with fewer members than it lists.
            foreach (var item in virtualComponents)
            {
                var cmpGuids = item.GetAllComponentsGuids();
                var components = new List<SolsaVel>();
                foreach (var guid in cmpGuids)
                {
                    var cmp = connectedComponents.Find(p => p.CompGuid == guid);
                    if (cmp == null)
                    {
                        cmp = needUpgradeComponents.Find(p => p.CompGuid == guid);
                    }
                    if (cmp != null)
                    {
                        components.Add(cmp);
                    }
                }
                item.InitComponentsInVirtualComp(components);
            }
        }

        /// <summary>
        /// Get remote server list.
        /// </summary>
        /// <returns>remote serverss list.</returns>
        public List<FENROBEXRemoteServer> GetRemoteServersFromServerDAL()
        {
            // Builds one FENROBEXRemoteServer from each four-item tuple returned by the server
            // DAL, in the order the DAL returns them.
            var guidList = _serverDAL.GetLastConfiguration<ListValuesContainer<string>>(StandardConfigurationEnum.WEB_CERT_WHITE_LIST);
            var servers = new List<FENROBEXRemoteServer>();
            foreach (var item in _serverDAL.GetRemoteServers())
            {
                var server = new FENROBEXRemoteServer(item.Item1, item.Item2, item.Item3, item.Item4);
                servers.Add(server);
            }


            return servers;
        }
        #endregion

        /// <summary>
        /// Wraps a guid as a one-entry configuration container under the COMPONENT_GUID parameter.
        /// Guid.ToString() gives the hyphenated 36-character form, so this string value round-trips
        /// through new Guid(string).
        /// </summary>
        public static ConfigurationParameterAndValueContainer GetGuidAsConfigurationValue(Guid guid)
        {
            var valuesContainer = new ConfigurationParameterAndValueContainer();
            ConfigurationParameterBase param = StandardConfigurationMapping.Instance[StandardConfigurationEnum.COMPONENT_GUID];
            FENROBEXValue<string> val = new FENROBEXValue<string>(guid.ToString(), FENROBEXType.STRING);
            ConfigurationParameterAndValue paramAndValue = new ConfigurationParameterAndValue(param, val);
            valuesContainer.Add(paramAndValue);
            return valuesContainer;
        }

        /// <summary>
        /// Lists SQLite component databases under ComponentsBaseDirectory that are not yet loaded.
        /// Each result is a database file path with ".sqlite" removed. Entries that cannot be read
        /// are skipped silently.
        /// </summary>
        private List<string> GetExistingComponentsSQLite()
        {
            var components = new List<string>();
            var dirs = new List<string>(Directory.GetDirectories(ComponentsBaseDirectory));
            // The filter tests the full directory path returned by GetDirectories, not just the
            // folder name.
            dirs.RemoveAll(p => !p.Contains("Comp_"));
            foreach (var dir in dirs)
            {
                try
                {
                    var compDir = new DirectoryInfo(dir);
                    // Drops the five-character "Comp_" prefix, so a folder named Comp_ followed by
                    // a guid yields that guid. A name that does not parse throws, and the catch
                    // skips that folder.
                    var guidString = compDir.Name.Substring(5, compDir.Name.Length - 5);
                    var comGuid = new Guid(guidString);
                    // Components already loaded, or known to have no database, are not reported
                    // again.
                    if (_localComponents.ContainsKey(comGuid) || _componentsNoDataBase.Contains(comGuid))
                    {
                        continue;
                    }
                    var dbFolder = System.IO.Path.Combine(compDir.FullName, DB_FOLDER);
                    if (!Directory.Exists(dbFolder))
                    {
                        continue;
                    }
                    var files = new List<string>(Directory.GetFiles(dbFolder));
                    files.RemoveAll(p => !p.EndsWith(".sqlite"));
                    if (files.Count > 0)
                    {
                        // Only the first .sqlite file in the database folder is used, and its full
                        // path is returned without the extension.
                        components.Add(files.First().Replace(".sqlite", ""));
                    }
                }
                catch
                {
                    continue;
                }
            }
            return components;
        }

        /// <summary>
        /// Recursively collects ComponentInfo for every SQLite file under directoryPath that
        /// belongs to a component not yet known. Files are handled before subfolders, so results
        /// from the top level come first. A missing directory yields an empty list, and a file that
        /// throws is skipped.
        /// </summary>
        private List<ComponentInfo> GetExistingComponentsSQLiteFromDirectory(string directoryPath, List<ConfigurationParameterBase> configPrmList)
        {
            var components = new List<ComponentInfo>();
            if (!Directory.Exists(directoryPath))
            {
                return components;
            }
            var filesList = Directory.GetFiles(directoryPath);
            var subfoldersList = Directory.GetDirectories(directoryPath);
            foreach (var filePath in filesList)
            {
                try
                {
                    ComponentInfo compInfo;
                    if (TryGetComponentInfoFromFile(filePath, configPrmList, out compInfo))
                    {
                        components.Add(compInfo);
                    }
                }
                catch (Exception ex)
                {
                    continue;
                }
            }
            foreach (var subFolder in subfoldersList)
            {
                components.AddRange(GetExistingComponentsSQLiteFromDirectory(subFolder, configPrmList));
            }
            return components;
        }

        /// <summary>
        /// Applies three filters in order: the file name must parse to a component id, the id must
        /// not already be known, and the database manager must be able to read the component info
        /// from the file. Any failure returns false with compInfo null.
        /// </summary>
        private bool TryGetComponentInfoFromFile(string filePath, List<ConfigurationParameterBase> configPrmList, out ComponentInfo compInfo)
        {
            compInfo = null;
            Guid compID;
            if(!TryGetComponentIDFromFile(filePath, out compID))
            {
                return false;
            }
            if(_localComponents.ContainsKey(compID) || _componentsNoDataBase.Contains(compID) )
            {
                return false;
            }
            if(!FENROBEXDataBaseManager.Instance.TryGetComponentInfoFromSqlitePath(filePath, configPrmList, out compInfo))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Extracts a component id from a .sqlite file name, with the extension matched
        /// case-insensitively. For a name made of "Comp_", a guid and ".sqlite", the first five and
        /// last seven characters are stripped, which leaves the guid. Shorter names are left
        /// untrimmed, and Guid.TryParse rejects anything that is not a guid.
        /// </summary>
        private bool TryGetComponentIDFromFile(string filePath, out Guid compID)
        {
            compID = Guid.Empty;
            if (filePath.ToLower().EndsWith(".sqlite"))
            {
                string guidString;
                var fileName = new FileInfo(filePath).Name;
                if (fileName.Length > 6)
                {
                    guidString = fileName.Remove(0, 5);
                }
                else
                {
                    guidString = fileName;
                }
                if (guidString.Length > 8)
                {
                    guidString = guidString.Remove(guidString.Length - 7, 7);
                }
                if (!Guid.TryParse(guidString, out compID))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        

        /// <summary>
        /// Works like GetExistingComponentsSQLite for servers under ServersBaseDirectory, with a
        /// seven-character "Server_" prefix. It does no filtering against known servers.
        /// </summary>
        private List<string> GetExistingServersSQLite()
        {

            var servers = new List<string>();
            var dirs = new List<string>(Directory.GetDirectories(ServersBaseDirectory));
            dirs.RemoveAll(p => !p.Contains("Server_"));
            foreach (var dir in dirs)
            {
                try
                {
                    var compDir = new DirectoryInfo(dir);
                    var guidString = compDir.Name.Substring(7, compDir.Name.Length - 7);
                    // The guid is parsed only to validate the folder name. A bad name throws, and
                    // the catch skips that folder.
                    var serverGuid = new Guid(guidString);
                    var dbFolder = System.IO.Path.Combine(compDir.FullName, DB_FOLDER);
                    if (!Directory.Exists(dbFolder))
                    {
                        continue;
                    }
                    var files = new List<string>(Directory.GetFiles(dbFolder));
                    files.RemoveAll(p => !p.EndsWith(".sqlite"));
                    if (files.Count > 0)
                    {
                        servers.Add(files.First().Replace(".sqlite", ""));
                    }
                }
                catch
                {
                    continue;
                }
            }
            return servers;
        }

        /// <summary>
        /// Rebuilds the global white list from the XML file at WhiteListPath. If the file is
        /// absent, the existing WhiteList is left unchanged. If the file exists, the dictionary is
        /// reset first, and each UnitConfiguraion element is then read by ReadUnitSerials. A
        /// failure while reading is logged and keeps any entries read so far. A failure outside
        /// that block sets WhiteList to null.
        /// </summary>
        private void LoadWhiteList()
        {
            try
            {
                if (File.Exists(FENROBEXConfigurationManager.Instance.WhiteListPath))
                {
                    FENROBEXGlobalConfigurations.Instance.WhiteList = new Dictionary<string, HashSet<string>>();
                    XmlTextReader whiteListReader = null;
                    try
                    {
                        whiteListReader = new XmlTextReader(FENROBEXConfigurationManager.Instance.WhiteListPath);
                        // With no resolver, external DTDs and entities referenced by the file are
                        // not fetched.
                        whiteListReader.XmlResolver = null;
                        while (whiteListReader.Read())
                        {
                            whiteListReader.MoveToElement();
                            if (whiteListReader.Name == "UnitConfiguraion")
                            {
                                ReadUnitSerials(whiteListReader);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteMessageLog("Fail to load white list. ex : " + ex.ToString(), EventLogEntryType.Error);
                    }
                }
            }
            catch
            {
                WriteMessageLog("Fail to load white list", EventLogEntryType.Error);
                FENROBEXGlobalConfigurations.Instance.WhiteList = null;

            }

        }

        /// <summary>
        /// Reads one UnitConfiguraion element into a serial set keyed by unit type. SerialNumber
        /// values are added to the set. On UnitType, any serials already stored for that type are
        /// merged in, and the set is stored under the type. The set is stored by reference, so
        /// serials read after UnitType still end up in the stored set. Any other element name ends
        /// the unit.
        /// </summary>
        private void ReadUnitSerials(XmlTextReader tw)
        {
            HashSet<string> t_hSet = new HashSet<string>();
            tw.ReadStartElement();
            string unitBreand = string.Empty;
            string deviceSerial = string.Empty;
            while (tw.Read())
            {
                switch (tw.Name)
                {
                    case "SerialNumber":
                        deviceSerial = tw.ReadElementString();
                        t_hSet.Add(deviceSerial);
                        // continue skips the dictionary write below, so only a UnitType entry
                        // stores the set.
                        continue;

                    case "UnitType":
                        unitBreand = tw.ReadElementString();
                        HashSet<string> t_serials;
                        if (FENROBEXGlobalConfigurations.Instance.WhiteList.TryGetValue(unitBreand, out t_serials))
                        {
                            foreach (var item in t_serials)
                            {
                                t_hSet.Add(item);
                            }
                        }
                        break;
                    default:
                        // Any other node closes the unit element and returns to LoadWhiteList's
                        // loop.
                        tw.ReadEndElement();
                        return;
                }

                FENROBEXGlobalConfigurations.Instance.WhiteList[unitBreand] = t_hSet;
            }
        }

        /// <summary>
        /// Compare between string and physical string if they contain the same type / generation.
        /// </summary>
        /// <param name="deviceScadaType"> Type in string.</param>
        /// <param name="physicalType">physical type in string.</param>
        /// <returns>indication if the literal type is the same as physical type.</returns>
        private bool IsTheSameGenerationOrType(string deviceScadaType, string physicalType)
        {
            // G4_FIX, G4_PORTABLE and PURE_3_PHASE_UNIT_TYPE accept only their listed physical
            // types. Any other requested type matches by substring, so it matches every physical
            // type that contains it.
            switch (deviceScadaType)
            {
                case G4_FIX:
                    switch (physicalType)
                    {
                        case G4_FIX_10:
                            break;
                        case G4_FIX_20:
                            break;
                        case G4_FIX_30:
                            break;
                        case G4_FIX_00:
                            break;
                        default:
                            return false;
                    }
                    break;

                case G4_PORTABLE:
                    switch (physicalType)
                    {
                        case G4_PORTABLE_4:
                            break;
                        case G4_PORTABLE_3:
                            break;
                        default:
                            return false;
                    }
                    break;

                case PURE_3_PHASE_UNIT_TYPE:
                    if (physicalType == PURE_3_PHASE_DEVICE || physicalType == PURE_3_PHASE_DEVICE_2)
                    {
                        break;
                    }
                    return false;

                default:
                    return physicalType.Contains(deviceScadaType);
            }

            return true;
        }

        #region scan for devices



        /// <summary>
        /// Chooses the scan method by unit type. "G3" is asked of the Telbetec gateway add-on, and
        /// every other value, including null or empty, uses the UDP broadcast scan.
        /// </summary>
        internal ConfigurationParameterAndValue ScanNetworkForDevices(string unitType)
        {
            ConfigurationParameterAndValue configAndVal = null;
            if(unitType == "G3")
            {
                configAndVal = ScanTelbetecDevices(unitType);
            }
            else
            {
                configAndVal = ScanG4_5_Devices(unitType);
            }
            return configAndVal;
        }

        /// <summary>
        /// Sends a single SCAN_TELBETEC_NETWORK operation with an empty parameter container to the
        /// gateway and reads only the first response record. An ErrorRecord, or a response status
        /// other than OK, is thrown as an ErrorException with that status. On success, the
        /// DEVICE_ROTARY_SWITCH_VALUE entry of the result is returned.
        /// </summary>
        private ConfigurationParameterAndValue ScanTelbetecDevices(string unitType)
        {
            GatewayWrapper gateway =  FENROBEXAddOnManager.Instance.GetGatewayByName(TELBETEC_GATEWAY);
            if(gateway == null)
            {
                throw new ErrorException(PQZStatus.ERROR_MULTI_INTEGRATION, "Telbetec gateway is not found");
            }
            FENROBEXRequest fenrobexRequest = new FENROBEXRequest();
            OperationRequestRecord operationRequesRecord = new OperationRequestRecord(null, OperationType.SCAN_TELBETEC_NETWORK, new ConfigurationParameterAndValueContainer());
            fenrobexRequest.AddRecord(operationRequesRecord);

            var response = gateway.RequestGateway(fenrobexRequest);
            var resRecord = response.GetRecord(0);
            if(resRecord is ErrorRecord)
            {
                ErrorRecord errorRecord = resRecord as ErrorRecord;
                throw new ErrorException(errorRecord.Status, "Error");
            }
            OperationResponseRecord opRes = resRecord as OperationResponseRecord;
            if (opRes.Status != PQZStatus.OK)
            {
                throw new ErrorException(opRes.Status, "Error");
            }
            return opRes.OperationConfigurationResult.GetConfigurationValue(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DEVICE_ROTARY_SWITCH_VALUE));
        }

        /// <summary>
        /// Broadcasts for devices and returns their string forms as a VSTRING list under
        /// NETWORK_DEVICE_LIST. An empty unitType keeps every device, and otherwise only devices
        /// passing IsTheSameGenerationOrType are kept. Any exception during the scan is rethrown as
        /// ERROR_MULTI_INTEGRATION with the original message.
        /// </summary>
        private ConfigurationParameterAndValue ScanG4_5_Devices(string unitType)
        {
            var devicesStringList = new List<string>();
            try
            {
                var devices = BroadcastToSelectedNetwork();
                foreach (var item in devices)
                {
                    if (string.IsNullOrEmpty(unitType))
                    {
                        devicesStringList.Add(item.ToString());
                    }
                    else if (IsTheSameGenerationOrType(unitType, item.DeviceType))
                    {
                        devicesStringList.Add(item.ToString());
                    }
                }

            }
            catch (Exception ex)
            {
                throw new ErrorException(PQZStatus.ERROR_MULTI_INTEGRATION, ex.Message);
            }

            FENROBEXValue<ListValuesContainer<string>> t_parameterValue = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(devicesStringList), FENROBEXType.VSTRING);

            return new ConfigurationParameterAndValue(StandardConfigurationEnum.NETWORK_DEVICE_LIST, t_parameterValue);
        }

        /// <summary>
        /// Broadcast to Manager network.
        /// </summary>
        /// <returns>set of devices.</returns>
        public IEnumerable<PhysicalDevice> BroadcastToSelectedNetwork()
        {
            #region signature bytes creation

            // The packet is four fixed header bytes followed by the ASCII bytes of SIGNATURE, so
            // its length is SIGNATURE.Length + 4.
            byte[] data = new byte[SIGNATURE.Length + 4];
            data[0] = 0x00;
            data[1] = 0x0c;
            data[2] = 0x01;
            data[3] = 0x01;
            byte[] dataAsByteArray = Encoding.ASCII.GetBytes(SIGNATURE);
            for (int i = 4; i < SIGNATURE.Length + 4; i++)
            {
                data[i] = dataAsByteArray[i - 4];
            }
            #endregion

            var responses = new List<byte[]>();
            var availableDevices = new HashSet<PhysicalDevice>();


            var stopWatch = new Stopwatch();
            stopWatch.Start();
            bool isTimedOut = false;
            byte[] receivedBytes = new byte[1024];
            try
            {
                var addressList = Dns.GetHostAddresses(Dns.GetHostName());
                foreach (var ipAddress in addressList)
                {
                    if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
                    {
                        // The timer restarts for each address, giving each interface its own
                        // window of about 2000 ms to collect replies.
                        stopWatch.Reset();
                        stopWatch.Start();
                        isTimedOut = false;
                        var localEP = new IPEndPoint(ipAddress, PORT);

                        using (var udpClient = new UdpClient(localEP))
                        {
                            udpClient.EnableBroadcast = true;
                            udpClient.Client.SendTimeout = 2000;
                            udpClient.Client.ReceiveTimeout = 2000;

                            var sendEndPoint = new IPEndPoint(IPAddress.Broadcast, PORT);
                            try
                            {
                                // A send failure skips only this address. Exceptions elsewhere in
                                // the outer try end the whole scan, and the method then returns
                                // the empty set.
                                udpClient.Send(data, data.Length, sendEndPoint);
                            }
                            catch (Exception ex)
                            {
                                continue;
                            }
                            var isFristTime = true;
                            while (!isTimedOut)
                            {
                                try
                                {
                                    // Receive replaces localEP with the sender's endpoint. A
                                    // socket timeout ends the loop for this address.
                                    receivedBytes = udpClient.Receive(ref localEP);

                                }
                                catch (SocketException ex)
                                {
                                    if (ex.SocketErrorCode == SocketError.TimedOut)
                                    {
                                        isTimedOut = true;
                                    }
                                }
                                // The first datagram received on each address is not kept. Later
                                // datagrams are kept only if they are longer than 31 bytes, which
                                // TryParseDevice needs to reach its text fields.
                                if (!isFristTime && !isTimedOut && receivedBytes.Length > 31)
                                {
                                    try
                                    {
                                        responses.Add(receivedBytes);
                                    }
                                    catch (Exception ex)
                                    {
                                        Trace.TraceError(ex.Message);
                                    }
                                }
                                isFristTime = false;
                                var elapsed = stopWatch.Elapsed;
                                // The elapsed-time check ends listening even when replies keep
                                // arriving before each 2000 ms receive timeout.
                                if (2000 < elapsed.TotalMilliseconds)
                                {
                                    isTimedOut = true;
                                    stopWatch.Stop();
                                }
                            }
                        }
                    }
                }
                // Replies are parsed only after all interfaces have been scanned. Unparseable
                // replies are dropped, and devices go into a HashSet, so repeats are merged as far
                // as PhysicalDevice equality allows.
                foreach (var item in responses)
                {
                    PhysicalDevice device;
                    if (TryParseDevice(item, out device))
                        availableDevices.Add(device);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            return availableDevices;
        }

        /// <summary>
        /// Try to parse device information after device responded.
        /// </summary>
        /// <param name="data">parsing data.</param>
        /// <param name="device">physical device.</param>
        /// <returns>indication if device parsed successfully.</returns>
        private bool TryParseDevice(byte[] data, out PhysicalDevice device)
        {
            device = null;
            if (data == null)
            {
                return false;
            }

            if (data.Length < 31)
            {
                return false;
            }

            // Fixed layout: bytes 13 to 16 hold the IPv4 address as decimal octets, and bytes 25
            // to 30 hold the MAC address as dot-separated hex. For example, MAC bytes 0x00 0x1A
            // 0x2B 0x3C 0x4D 0x5E become "00.1A.2B.3C.4D.5E".
            var mac = $"{data[25]:X2}.{data[26]:X2}.{data[27]:X2}.{data[28]:X2}.{data[29]:X2}.{data[30]:X2}";
            var ip = data[13] + "." + data[14] + "." + data[15] + "." + data[16];
            // From byte 31 on, the reply is UTF-8 text in NUL-separated fields: the device id, a
            // second field, and an optional software version. Fewer than two fields means the
            // reply is not a device.
            var split = Encoding.UTF8.GetString(data, 31, data.Length - 31).Split('\0');
            if (split.Length < 2)
            {
                return false;
            }

            var id = split[0];
            var ticket = split[1];
            string softwareVersion = string.Empty;
            if (split.Length > 2)
            {
                softwareVersion = split[2];
            }

            device = new PhysicalDevice(ip, id, ticket, softwareVersion, mac);
            return true;
        }
        #endregion

        /// <summary>
        /// Returns the certificate white list stored in the server configuration, or an empty list
        /// while no server DAL is set.
        /// </summary>
        internal IEnumerable<string> GetWhiteListCertificates()
        {
            if (_serverDAL != null)
            {
                return _serverDAL.GetLastConfiguration<ListValuesContainer<string>>(StandardConfigurationEnum.WEB_CERT_WHITE_LIST);
            }
            return new List<string>();
        }
    }
}

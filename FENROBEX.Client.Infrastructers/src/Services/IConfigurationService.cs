/*
 * Declares the client-side contract for reading and changing configuration on servers addressed by
 * ServerCompositeKey, covering components, tags, devices, databases, diagrams and operations. Many
 * members return FENROBEXResultStatusPair or PQZStatus, so callers get a status together with any
 * data. Some operations come in callback, Task and synchronous forms. Because those overloads
 * differ only in their parameter lists, the types and order of the arguments decide which one
 * binds. Members that span several servers take or return a dictionary from server key to
 * component ids, so the output of one can be passed to another.
 */
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation;
using FENROBEX.Client.Infrastructers.Data.Workspace;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Component;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Device.G3;
using FENROBEX.Data.ElectricalDiagram;
using FENROBEX.Data.ImageMap;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.RecordsContainer;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Client.Infrastructers.Services
{
    /// <summary>
    /// Interface which expose all service
    /// which can be used by client.
    /// </summary>
    public interface IConfigurationService
    {
        /// <summary>
        /// Uses a callback instead of a Task, and the result comes back through it. The dictionary
        /// maps string keys to configuration containers, and the PQZStatus arrives beside it, so
        /// callers should check the status before using the dictionary.
        /// </summary>
        void GetUnitMandatoryConfigurationOnCreationComponentAsync(ServerCompositeKey serverKey, string unitType, Action<Dictionary<string, ConfigurationParameterAndValueContainer> ,PQZStatus> callback);
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetLicenseConfiguration(ServerCompositeKey serverKey);
        /// <summary>
        /// The parameter named _serverKey plays the same role as serverKey in the other members,
        /// and only its name differs.
        /// </summary>
        Task<FENROBEXResultStatusPair<IEnumerable<LoggedUser>>> GetLoggedUsers(ServerCompositeKey _serverKey);
        /// <summary>
        /// Gets the g3 screen from the device.
        /// </summary>
        /// <param name="serverKey">The server key.</param>
        /// <param name="componentID">The component identifier.</param>
        /// <param name="buttonIndex">Index of the button.</param>
        /// <returns></returns>
        Task<FENROBEXResultStatusPair<byte[]>> GetG3Screen(ServerCompositeKey serverKey, Guid componentID, int buttonIndex);
        /// <summary>
        /// Sends the operation.
        /// </summary>
        /// <param name="_serverKey">The server key.</param>
        /// <param name="operationType">Type of the operation.</param>
        /// <param name="configurations">The configurations.</param>
        /// <returns></returns>
        Task<Tuple<PQZStatus, ConfigurationParameterAndValueContainer>> SendOperation(ServerCompositeKey _serverKey, OperationType operationType, ConfigurationParameterAndValueContainer configurations);
        /// <summary>
        /// Attaches the existing server database.
        /// </summary>
        /// <param name="serverKey">The server key.</param>
        /// <param name="dBType">Type of the database.</param>
        /// <param name="dBURL">The database URL.</param>
        /// <param name="dBServerName">Name of the database server.</param>
        /// <param name="dBServerPassword">The database server password.</param>
        /// <param name="useWindowsAuth">if set to <c>true</c> [use windows authentication].</param>
        /// <param name="dBGuid">The database unique identifier.</param>
        /// <returns>Result of operation</returns>
        Task<PQZStatus> AttachExistingServerDB(ServerCompositeKey serverKey, DataBaseType dBType, string dBURL, string dBServerName, string dBServerPassword, bool useWindowsAuth, Guid dBGuid);
        /// <summary>
        /// Gets all fetched from device parameters.
        /// </summary>
        /// <param name="compID">The component identifier.</param>
        /// <param name="server">The server.</param>
        /// <param name="includeAll">if set to <c>true</c> [include all].</param>
        /// <returns></returns>
        Task<ParameterRecalcObject> GetAllFetchedFromDeviceParameters(Guid compID, Server server, bool includeAll = false);
        /// <summary>
        /// Updates the common components pq configurations.
        /// </summary>
        /// <param name="serverCompositeKey">The server configuration container.</param>
        /// <param name="componentIDs">The component identifiers.</param>
        /// <param name="dataSource">The changed configurations.</param>
        Task<FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>> UpdateCommonComponentsConfigurationAsync(ServerCompositeKey serverCompositeKey, IEnumerable<Guid> componentIDs, ComponentChangedConfiguration dataSource);
        /// <summary>
        /// This overload and the Task overload below share a name and their first two parameters,
        /// and they differ only by the trailing callback. Passing a callback selects this form, in
        /// which the result pair is delivered to the callback and the method itself returns
        /// nothing.
        /// </summary>
        void AddComponentAsync(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurationParameterAndValueContainer, Action<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> callback);
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> AddComponentAsync(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurationParameterAndValueContainer);
        /// <summary>
        /// Uses the callback style, so the unit type names and the status reach the caller together
        /// through the Action rather than as a return value.
        /// </summary>
        void GetUnitTypesAsync(ServerCompositeKey serverKey, Action<IEnumerable<string> ,PQZStatus> callback);
        /// <summary>
        /// Both the input and the output are grouped by server key. Each server's entry in the
        /// result wraps per-component containers keyed by Guid, so a caller can find a component's
        /// values by looking up its server first and then its id.
        /// </summary>
        Task<IEnumerable<ObjectConfigurationContainer<ServerCompositeKey, IEnumerable<ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>>>>> GetInstantParametersOfComponents(Dictionary<ServerCompositeKey, IEnumerable<Guid>> serversAndComponents);
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetListOfDevicesAsync(ServerCompositeKey key, string deviceType);
        /// <summary>
        /// Takes two server keys, a root and a target, and the configuration is created or updated
        /// for the server identified by them. The enumerable of strings is passed in unnamed, and
        /// the isUpdatedConf flag is supplied by the caller alongside it.
        /// </summary>
        Task<FENROBEXResultStatusPair<ConfigurationParameterBase>> CreateUpdateCustomConfiguration(ServerCompositeKey _rootServerKey, ServerCompositeKey _serverKey, string configurationName, string description, bool isExtendable, bool isEditable, IEnumerable<string> enumerable, bool isUpdatedConf);
        /// <summary>
        /// Returns a Task with a status pair. The overload below with the same name takes an extra
        /// callback that receives an Exception in place of a PQZStatus.
        /// </summary>
        Task<FENROBEXResultStatusPair<IEnumerable<ConfigurationParameterBase>>> GetTaggebleConfigurationParametersAsync(ServerCompositeKey rootServerKey, ServerCompositeKey serverKey);
        /// <summary>
        /// Synchronous and returns the container directly, with no status pair, so the return type
        /// carries no failure status. GetTagsOfRootServer below has the same signature and differs
        /// only by name.
        /// </summary>
        ConfigurationParametersAndValuesContainer GetTagsOfServer(ServerCompositeKey serverKey);
        ConfigurationParametersAndValuesContainer GetTagsOfRootServer(ServerCompositeKey serverKey);
        Task<FENROBEXResultStatusPair<G3ProductTypeEnum>> GetG3ProductType(ServerCompositeKey serverKey, Guid _componentID);
        /// <summary>
        /// The callback receives the parameters together with an Exception, which differs from the
        /// status-based reporting of the Task overload above.
        /// </summary>
        void GetTaggebleConfigurationParametersAsync(ServerCompositeKey rootServerKey, ServerCompositeKey serverCompositeKey, Action<IEnumerable<ConfigurationParameterBase>, Exception> callback);
        /// <summary>
        /// Synchronous and blocks the caller until a PQZStatus is produced.
        /// UpdateServerConfigurationAsync below is the Task form and returns a result pair.
        /// </summary>
        PQZStatus UpdateServerConfigurations(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer serverConfigurations);
        /// <summary>
        /// Gets the remote servers.
        /// </summary>
        /// <param name="parentServerKey">The parent server key.</param>
        /// <returns>List of remote servers</returns>
        IEnumerable<Server> GetRemoteServers(ServerCompositeKey parentServerKey);
        /// <summary>
        /// Deletes the secondary server.
        /// </summary>
        /// <param name="serverCompositeKey">The server composite key.</param>
        /// <returns>result of operation.</returns>
        PQZStatus DeleteSecondaryServer(ServerCompositeKey serverCompositeKey);
        /// <summary>
        /// Because the parameter is passed by ref, the implementation can replace the caller's
        /// reference and not just change the object it points to. The caller must therefore pass an
        /// assignable variable and read it again after the call.
        /// </summary>
        void GetServerConfiguration(ServerCompositeKey serverCompositeKey, ref IServerConfigurationDataSource serverConfiguration);

        /// <summary>
        /// Returns every tag parameter with its list of values. The addedTags argument limits or
        /// extends which parameters are considered.
        /// </summary>
        Dictionary<ConfigurationParameterBase, List<FENROBEX.Data.Common.Values.BaseValue>> GetTagsWithComponentValues(ServerCompositeKey rootServerKey, ServerCompositeKey serverKey, IEnumerable<ConfigurationParameterBase> addedTags);
        Server GetServer(ServerCompositeKey serverKey);
        /// <summary>
        /// Takes only the server and component, while the line-diagram variant below also needs a
        /// lineDiagramID to know which diagram's coordinates to remove.
        /// </summary>
        PQZStatus RemoveComponetGeographicCoordinates(ServerCompositeKey serverCompositeKey, Guid guid);
        PQZStatus RemoveComponetLineDiagramCoordinates(ServerCompositeKey serverCompositeKey, Guid componentGuid, Guid lineDiagramID);
        PQZStatus RemoveComponentElectricDiagram(ServerCompositeKey serverCompositeKey, Guid componentGuid);
        void InvokeRefreshOfServer(ServerCompositeKey _serverKey);
        /// <summary>
        /// unitType defaults to an empty string, so callers that omit it pass "" and not null.
        /// </summary>
        Task<FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>> GetConfigurationOfGateway(ServerCompositeKey _serverKey, IEnumerable<Guid> components, ConfigurationParameterAndValue gateway, string unitType="");
        /// <summary>
        /// The CancellationToken lets the caller abort a long import. The callback reports progress
        /// per component as a Guid, a status, a double and a state value. destinationPath defaults
        /// to null when it is not given.
        /// </summary>
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> CreateComponentBasedOnExistingDB(ServerCompositeKey serverKey, string filePAth, System.Threading.CancellationToken token, Action<Guid, PQZStatus, double, AddComponentOnBasedOnExistingDBState> addComponentBasedOnFileCallback, string destinationPath = null);
        Task<FENROBEXResultStatusPair<IEnumerable<ComponentInfo>>> GetDetachedDatabasesFromServer(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer operationConfiguration);
        /// <summary>
        /// Follows the same cancellation and progress-callback pattern as
        /// CreateComponentBasedOnExistingDB. The componentsToAdd can come from the ComponentInfo
        /// list returned by GetDetachedDatabasesFromServer above.
        /// </summary>
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> AddComponentsWithExistingDataBases(ServerCompositeKey serverKey, IEnumerable<ComponentInfo>  componentsToAdd, ConfigurationParameterAndValueContainer container, System.Threading.CancellationToken token, Action<Guid, PQZStatus, double, AddComponentOnBasedOnExistingDBState> AddComponentBasedOnFileCallback);
        PQZStatus UpdateEventConfiguration(ServerCompositeKey serverKey, string fileContent, string fileName);
        /// <summary>
        /// The result has the same dictionary shape as the input of
        /// GetInstantParametersOfComponents and of GetElectricalMap, so it can be passed to them
        /// directly.
        /// </summary>
        Task<Dictionary<ServerCompositeKey, IEnumerable<Guid>>> GetServersAndComponentsSupportedConfigurationsBaseOnConverterType(string converterCode);
        Task<Dictionary<ServerCompositeKey, IEnumerable<Guid>>> GetServersAndComponentsSupportedConfigurationsBaseOnFileExtention(string filesExtention);
        Task<FENROBEXResultStatusPair<IEnumerable<G3DeviceInfo>>> GetG3Devices(ServerCompositeKey serverKey, string gatewayCode);
        PQZStatus SaveConfigurationsOfComponentAsDefault(ServerCompositeKey serverKey, Guid componentId);
        /// <summary>
        /// Takes a Server object rather than a key. It returns a per-component status keyed by
        /// Guid, so some components can fail while others succeed.
        /// </summary>
        Task<FENROBEXResultStatusPair<Dictionary<Guid, PQZStatus>>> ClearOldRecalcRecords(Server server, IEnumerable<Guid> components);
        Task<FENROBEXResultStatusPair<IEnumerable<string>>> GetDBNamesOfServer(ServerCompositeKey server, DataBaseType databaseType, string DBURL, string userName, string password, string unitType);
        /// <summary>
        /// Takes the same connection arguments as GetDBNamesOfServer plus dbName, so the name list
        /// from that call can supply the dbName here.
        /// </summary>
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetDeviceAndFeederMapFromExternalDB(ServerCompositeKey server, DataBaseType databaseType, string DBURL, string userName, string password, string unitType, string dbName);
        Task<PQZStatus> TestDBSettings(ServerCompositeKey serverKey, DBSettings dBSettings);
        /// <summary>
        /// The TestConnectionType argument chooses which kind of test runs against the given
        /// configurations.
        /// </summary>
        Task<PQZStatus> TestFetchConfiguration(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurations, TestConnectionType testType);
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> UpdateServerConfigurationAsync(ServerChangedConfiguration serverConfiguration);

        IEnumerable<ConfigurationParameterBase> GetWritebleTagsOfServer(ServerCompositeKey _serverKey);
        /// <summary>
        /// Four SendOperation members exist. This one is synchronous, and the two async overloads
        /// below take the same types but in a different order. The order of OperationType and the
        /// container therefore decides whether a call gets a Tuple with a container back or only a
        /// PQZStatus.
        /// </summary>
        PQZStatus SendOperation(ServerCompositeKey serverKey, Guid component, ConfigurationParameterAndValueContainer configuration, OperationType operation);
        /// <summary>
        /// OperationType comes before the container here. The result Tuple carries both a status
        /// and a returned configuration container.
        /// </summary>
        Task<Tuple<PQZStatus, ConfigurationParameterAndValueContainer>> SendOperationAsync(ServerCompositeKey serverKey, Guid compID, OperationType operation, ConfigurationParameterAndValueContainer configuration);
        /// <summary>
        /// The container comes before OperationType here, and this overload returns only a status.
        /// </summary>
        Task<PQZStatus> SendOperationAsync(ServerCompositeKey serverKey, Guid component, ConfigurationParameterAndValueContainer configuration, OperationType operation);
        Task<FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>> GetConfiguration(BaseDataSourceConfiguration configuration);
        Task<FENROBEXResultStatusPair<IEnumerable<string>>> GetGroupsOfComponents(ServerCompositeKey sk, IEnumerable<Guid> comps);
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetUnitConfigurationsOfComponent(ServerCompositeKey serverKey, Guid componentID);
        /// <summary>
        /// Despite its plural name, the components parameter is a single Guid.
        /// </summary>
        Task<FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>> UpdateUnitConfigurationAsync(ServerCompositeKey serverKey, Guid components, ComponentChangedConfiguration componentDataSource);
        Task<FENROBEXResultStatusPair<IEnumerable<ComponentConfigurationContainer>>> GetPQConfigurations(ComponentDataSourceConfiguration componentDataSourceConfiguration);
        Task<FENROBEXResultStatusPair<IEnumerable<Tuple<ConfigurationParameterBase, PQZStatus>>>> UpdateComponentPQConfigurations(PQComponentConfigurations pQComponentConfigurations);
        Task<FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>> GetG3DeviceConfiguration(BaseDataSourceConfiguration configuration);
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetComponentConfiguration(List<ConfigurationParameterBase> configurations,ServerCompositeKey server, Guid componentID);
        /// <summary>
        /// The overload without a componentID targets the server itself. The one below adds a Guid
        /// to target one component.
        /// </summary>
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetInstantConfigurations(ServerCompositeKey serverKey, IEnumerable<ConfigurationParameterBase> configurations);
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetInstantConfigurations(ServerCompositeKey serverKey, Guid componentID, IEnumerable<ConfigurationParameterBase> configurations);
        /// <summary>
        /// Mirrors the GetInstantConfigurations pair, with one form for the server and one for a
        /// single component. Both return a result container.
        /// </summary>
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> SetInstantConfigurations(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurations);
        Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> SetInstantConfigurations(ServerCompositeKey serverKey, Guid compID, ConfigurationParameterAndValueContainer configurations);
        Task<FENROBEXResultStatusPair<IEnumerable<ImageMap>>> GetImagelDiagramsAsync(ServerCompositeKey serverKey);
        Task<FENROBEXResultStatusPair<IEnumerable<FENROBEX.Data.ElectricalDiagram.ElectricalDiagram>>> GetElectricalDiagramsAsync(ServerCompositeKey serverKey);
        /// <summary>
        /// The isImage flag is passed with the id, so the same call serves both image and non-image
        /// content. The bytes come back in the result pair.
        /// </summary>
        Task<FENROBEXResultStatusPair<byte[]>> GetImageChunkAndAppendToMemory(ServerCompositeKey _serverKey, Guid iD, bool isImage);
        Task<FENROBEXResultStatusPair<string>> GetExistingDBServices(ServerCompositeKey serverKey, DataBaseType dBType, string dBURL, string dBServerName, string dBServerPassword, bool useWindowsAuth);
        /// <summary>
        /// Takes no server key. Each tuple carries its own string, Guid and long, so a single call
        /// can cover events from several sources. The bool applies to every entry in the list.
        /// </summary>
        Task<PQZStatus> MaskUnmaskEvents(List<Tuple<string, Guid, long>> selectedEvents, bool setUnsetMask);
        /// <summary>
        /// Takes one server key together with a dictionary of server keys to component ids. The
        /// result maps each Guid to a string.
        /// </summary>
        Task<FENROBEXResultStatusPair<Dictionary<Guid, string>>> GetElectricalMap(ServerCompositeKey serverKey, Dictionary<ServerCompositeKey, IEnumerable<Guid>> component);
        Task<FENROBEXResultStatusPair<IEnumerable<FENROBEX.Data.TOU.TOUConfigurationData>>> GetServerTous(Infrastructers.Data.ServerCompositeKey serverKey);
        /// <summary>
        /// Has the same signature as GetAllHeadersAndConfigurationsByGroup below, and the two
        /// differ only by name. The result is keyed by group string.
        /// </summary>
        Task<FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>> GetHeadersAndConfigurationsByGroup(BaseDataSourceConfiguration configuration);
        Task<FENROBEXResultStatusPair<Dictionary<string, ConfigurationParameterAndValueContainer>>> GetAllHeadersAndConfigurationsByGroup(BaseDataSourceConfiguration configuration);
        /// <summary>
        /// Returns void with no Task or status, so callers receive no completion or result from it.
        /// </summary>
        void RefreshDeviceVersions(ServerCompositeKey serverCompositeKey);
        /// <summary>
        /// Returns a plain Task with no result. It takes a Server object rather than a key, and the
        /// container holds the configuration that is examined.
        /// </summary>
        Task ChangeConfigurationDetailsOfGatewayIfNeeded(ConfigurationParameterAndValueContainer container, Server server);
    }
}

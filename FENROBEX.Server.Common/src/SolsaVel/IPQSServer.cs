using System.Collections.Generic;
using System.ServiceModel;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.Security;
using FENROBEX.Server.Common.Server;
using FENROBEX.Server.Common.NotificationService;
using FENROBEX.Server.Common.Reports;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.Proxy;
using System;
using System.Net;

namespace FENROBEX.Server.Common.SolsaVel
{
    /// <summary>
    /// Base Interface for a FENROBEX Server.
    /// </summary>
    /// <remarks>
    /// Server handles all most all other communication 
    /// with Server Itself, such as Request, Controlling 
    /// the ICD Service or ICD App Itself.
    /// </remarks>
    [ServiceContractAttribute(Namespace = "FENROBEXServer")]
    public interface IPQSServer : ISolsaVelBase
    {
        /// <summary>
        /// Requests: 
        /// "version": Version of the ICD Data Service Currently Running
        /// "current.time": Returns Local Time as a string
        /// "current.time.utc": Returns UTC Time as a string
        /// "browse.all": Returns a Collection of Channel key values.
        /// "browse.type": Returns a Collection of Channel key values based on collection name specified.
        /// "setting": Returns Time Span of Daily Boundary setting.
        /// "exist": Tests the existance of a channel based on key.
        /// "get.meta.from.tag": Returns Meta Data from tagname specified.  Can Return Either a Collection, or a Single Time Point.
        /// "get.meta.from.single.key": Returns Meta Data from key specified.  Can Return either a Collection, or a Single Time Point.
        /// "get.meta.from.multiple.keys": Returns Meta Data from multiple keys specified.  Can Return either a Collection, or a Single Time Point.
        /// "get.meta.from.selected.key.values": Returns Meta Data from selected key value.  Can Return either a Collection or a Single Time Point.
        /// "get.meta.from.last.key.value": Returns Last Value of Meta Data based on channel name specified
        /// "get.daily.maximum": Returns Daily Maximum as a table of channels for multiple months from which date.
        /// "get.daily.minimum": Returns Daily Minimum as a table of channels for multiple months from which date.
        /// "get.daily.average": Returns Daily Average as a table of channels for multiple months from which date.
        /// "get.monthly.maximum": Returns Monthly Maximum as a table of channels for multiple months from which date.
        /// "get.monthly.minimum": Returns Monthly Minimum as a table of channels for multiple months from which date.
        /// "get.monthly": Returns Monthly Values as a table of channels for multiple months from which date.
        /// "check.data.consistency": Returns Percentage Complete of Consistency > 1.
        /// "recalc.derived": Puts a time window in View for Recalculation.
        /// "tblTagGroup.insert": Inserts new Tag Group.
        /// "tblTagGroup.update": Updates exisiting Tag Group.
        /// "tblTagGroup.delete": Deletes exisiting Tag Group.
        /// "tblTagGroup.select.all": Returns a list of Tag Groups.
        /// "tblSPCFlag.select.all": Returns a list of SPC Flags used for Statistical Process Control.
        /// "get.temp.file": Gets Temp Filename 
        /// "test.xml.response.data.continuous.greaterthan": Gets Channel Name
        /// "data.waveform.nearest.time.range": Gets Waveform data on/around day
        /// "data.waveform.periodic": Gets Waveform data for time range
        /// "data.event": Get Event from Database
        /// "event.send": Send Notification Message
        /// "data.reference.active": Gets All Channels and Time Series Streams for meters in this site/node/server
        /// "data.instruments.periodic": Gets Instrumentation Channels for site/node/server
        /// "get.database.construct.path": Used to Construct Database Path, User must be authorized to call this
        /// "set.pqdi.file": Transfers PQDI File to Upload Directory and makes an Event.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        string Request(string Request);

        #region [ Descriptor Operations ]

        /// <summary>
        /// Called to Get the Version of the Server
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        Version GetVersion();

        #endregion

        #region [ Server Operations ]

        /// <summary>
        /// Called to Test if client is communicating with this server
        /// or the primary security server
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        bool CheckIfServerAndClientOnSameMachine(List<IPAddress> clientIPs);

        /// <summary>
        /// Creates a node under ParentPhysicalName on a new database. SystemUsername and
        /// SystemPassword are the system credentials, while UserName and Password are the database
        /// login.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        SolsaVelDescriptor CreateNodeWithNewDB
            (string ParentPhysicalName
            , string SystemUsername
            , string SystemPassword
            , DBFramework.DataSourceType DataSourceType
            , string DatabaseInstanceName
            , string UserName
            , string Password);

        /// <summary>
        /// Same as CreateNodeWithNewDB, but attaches to an existing database named by DatabaseName
        /// and takes the node's PhysicalName explicitly.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        SolsaVelDescriptor CreateNodeWithExistingDB
            (string ParentPhysicalName
            , string SystemUsername
            , string SystemPassword
            , string PhysicalName
            , DBFramework.DataSourceType DataSourceType
            , string DatabaseInstanceName
            , string DatabaseName
            , string UserName
            , string Password);

        /// <summary>
        /// Creates a site under ParentPhysicalName on a new database. The credential pairs have the
        /// same roles as in the node operations.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        SolsaVelDescriptor CreateSiteWithNewDB
            (string ParentPhysicalName
            , string SystemUsername
            , string SystemPassword
            , DBFramework.DataSourceType DataSourceType
            , string DatabaseInstanceName
            , string UserName
            , string Password);

        /// <summary>
        /// Creates a site on an existing database, with an explicit PhysicalName and DatabaseName.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        SolsaVelDescriptor CreateSiteWithExistingDB
            (string ParentPhysicalName
            , string SystemUsername
            , string SystemPassword
            , string PhysicalName
            , DBFramework.DataSourceType DataSourceType
            , string DatabaseInstanceName
            , string DatabaseName
            , string UserName
            , string Password);

        /// <summary>
        /// Called to Get Component Descriptor Information
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        SolsaVelDescriptor GetLocalComponentDescriptor(string PhysicalName);

        #endregion

        #region [ Component Operations ]

        /// <summary>
        /// Builds a component descriptor from key/value data and returns it. GetComponentData is
        /// the reverse operation, returning a component's data as key/value pairs.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        SolsaVelDescriptor AddComponentData(Dictionary<string, string> data);

        /// <summary>
        /// Initialises the component described by compDesc, for example a descriptor returned by
        /// one of the Create operations.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void InitComponent(SolsaVelDescriptor compDesc);

        /// <summary>
        /// Returns the component's data as string key/value pairs, the same shape that
        /// AddComponentData accepts.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        Dictionary<string, string> GetComponentData(string PhysicalName);

        /// <summary>
        /// The two flags decide whether the component's database and its base directory are deleted
        /// along with it.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void RemoveComponent(string PhysicalName, bool DeleteDatabase, bool DeleteBaseDirectory);

        /// <summary>
        /// Returns the components visible to userID. Through the out parameter it also gives parent
        /// component data as a string-to-string map.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract] 
        List<SolsaVelDescriptor> GetLocalComponents(int userID, out Dictionary<string, string> parentComponents);

        /// <summary>
        /// Looks up a component's name from its physical name.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        string GetComponentName(string PhysicalName);

        /// <summary>
        /// Changes the database connection of the component named by PhysicalName and returns the
        /// updated descriptor.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        SolsaVelDescriptor UpdateComponentConnectionString(
            string PhysicalName,
            string DatabaseServerName,
            string DatabaseName,
            DBFramework.DataSourceType DataSourceType,
            string UserName,
            string Password);

        /// <summary>
        /// Timeout bounds how long the device search waits for responses.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        List<Network.Device.DeviceInfo> FindDevices(TimeSpan Timeout);

        /// <summary>
        /// Network SQL Server discovery, the same as on IPQSManager.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        List<Network.Database.DatabaseServerInfo> FindSQLServerNetworkEngines();

        /// <summary>
        /// Local SQL Server discovery, the same as on IPQSManager.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        List<Network.Database.DatabaseServerInfo> FindSQLServerLocalEngines();

        /// <summary>
        /// Lists the databases reachable on ServerName with the given login.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        List<DBFramework.DatabaseInfo> FindSQLServerDatabaseList(
            string ServerName,
            string UserName,
            string Password);

        /// <summary>
        /// Returns whether the named database can be reached with the given login.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        bool CheckSQLDatabaseConnection(
            string DatabaseInstanceName,
            string DatabaseName,
            string UserName,
            string Password);

        /// <summary>
        /// Returns the utility port's state, as changed by OpenUtilityPort and CloseUtilityPort.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        bool IsUtilityPortOpen();

        /// <summary>
        /// Opens the utility port, whose state IsUtilityPortOpen reports.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void OpenUtilityPort();

        /// <summary>
        /// Closes the utility port opened by OpenUtilityPort.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        void CloseUtilityPort();

        /// <summary>
        /// Upgrades the database of the single component named by PhysicalName.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        void UpgradeDatabase(string PhysicalName);

        /// <summary>
        /// Progress can be followed with GetComponentBeingUpgraded and GetComponentsToBeUpgraded.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void UpgradeAllComponents();

        /// <summary>
        /// Returns the component currently being upgraded, as a string.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        string GetComponentBeingUpgraded();

        /// <summary>
        /// Returns the components that still need an upgrade.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        List<string> GetComponentsToBeUpgraded();

        /// <summary>
        /// Returns the component's events that match the EventRequest.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        List<Data.Event.EventBase> GetComponentEvents(string PhysicalName, EventRequest EventRequest);

        /// <summary>
        /// Returns one SolsaVelStatus value for the component.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        SolsaVelStatus GetComponentStatus(string PhysicalName);

        /// <summary>
        /// Returns a hash, as a string, of a remote file attached to the notification.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        string CheckRemoteFileHashByNotification(int NotificationID, string FileName);

        /// <summary>
        /// Returns a hash of the remote file linked to the event on the given site.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        string CheckRemoteFileHashByEventID(int EventID, string SitePhysicalName);

        /// <summary>
        /// Returns the database engine name as a string. GetDataSourceType returns the typed value.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        string GetDatabaseEngineName();

        /// <summary>
        /// Returns the typed DataSourceType of the database.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        DBFramework.DataSourceType GetDataSourceType();

        /// <summary>
        /// The flags control whether attachment content and paths are included. The result comes
        /// back through the out parameter.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void GetNotificationAttachments(int NotificationID, bool IncludeAttachment, bool IncludePath, out ICollection<Attachment> Attachments);

        /// <summary>
        /// Returns the parameters of the report for the component named by physicalName.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        ICollection<ReportParameter> GetReportParameters(string physicalName, ReportInfo report);

        /// <summary>
        /// Returns the report's default output format.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        string GetDefaultOutputFormat(string physicalName, ReportInfo report);

        /// <summary>
        /// Returns every output format the report supports.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        List<string> GetAllSupportedOutputFormats(string physicalName, ReportInfo report);

        /// <summary>
        /// Checks the password against the password security rules and returns the result as a
        /// bool.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        bool CheckPasswordSecurity(string password);

        /// <summary>
        /// Returns an AuthenticationCode. userID is nullable and is passed back through the out
        /// parameter.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        AuthenticationCode ValidateUser(Credentials userCredentials, out int? userID);

        /// <summary>
        /// Returns the UserData that matches the given credentials.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        UserData GetUser(Credentials userCredentials);

        /// <summary>
        /// Returns the data of the active user with this ID.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        UserData GetActiveUserData(int userID);

        /// <summary>
        /// The caller's credentials come first. Components are removed by name.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void DeleteUserComponents(Credentials userCredentials, List<string> componentsToRemove);
        
        /// <summary>
        /// Keys are component names. The int values go with them as the dictionary's values.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void AddUserComponents(Credentials userCredentials, Dictionary<string, int> components);

        /// <summary>
        /// Voids the user given by userID, acting with the caller's credentials.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void VoidUser(Credentials userCredentials, int userID);

        /// <summary>
        /// Adds a user from the given UserData.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        void AddUserData(UserData userData);

        /// <summary>
        /// Takes the modifying user and the modified user, and returns an AuthenticationCode.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        AuthenticationCode ModifyUserData(UserData ModifierUserData, UserData ModifiedUserData);

        /// <summary>
        /// Adds a user group with a name and a description.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        void AddUserGroup(string userGroupName, string userGroupDesc);

        /// <summary>
        /// Adds the listed ServerOperation actions to the group groupID.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void AddAction(List<ServerOperation> actionIDs, int groupID);

        /// <summary>
        /// Logs out the user by username.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void LogOut(string username);

        /// <summary>
        /// Checks the action on the named component for these credentials and returns an
        /// AuthenticationCode.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        AuthenticationCode AuthorizeAction(Credentials userCredentials, string componentPhysicalName, ServerOperation actionID);

        /// <summary>
        /// Tells whether userID has to log in.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        bool IsLoginRequired(int userID);

        /// <summary>
        /// Returns the primary security server's status as a SolsaVelStatus.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        SolsaVelStatus GetPrimarySecurityServerStatus();

        /// <summary>
        /// Sets the admin password for the given username.
        /// </summary>
        [FaultContract(typeof(FENROBEXFault))]
        [OperationContract]
        void UpdateAdminPassword(string username, string password);

        /// <summary>
        /// Tells whether certificates are installed on the server's machine.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        bool CheckIfCertificatesInstalledOnServerMachine();

        #endregion
    }
}

/*
 * Answers requests for lists of objects (components, remote servers, users, groups and tasks) by
 * dispatching on the requested object type and returning one response record. For components and
 * remote servers, each handler first checks whether the target GUID names this running server. If
 * it does, the handler builds a dictionary from object GUID to a container of configuration
 * values, using the SolsaVelsManager singleton. If it does not, the handler looks up a remote
 * server by that GUID, forwards an ObjectsRequestRecord in a new request under that server's
 * session, and returns the first record of its reply. Many failures come back as an ErrorRecord or
 * as an ObjectsResponseRecord with FAIL status, while unsupported object types throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Service;
using FENROBEX.Data.Configurations;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Data.Permissions;

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
     public partial class FENROBEXRequestManager : FENROBEXService
        {

         /// <summary>
         /// Routes an objects request to the handler for its object type and returns whatever
         /// record that handler produces.
         /// </summary>
         private FENROBEXRecordBase HandleObjectsRequest(ObjectType objectType, ObjectFilterType objectFilterType, ConfigurationParameterAndValueContainer filterConfiguration, List<ConfigurationParameterBase> aditionalConfiguration, Guid sessionID, Guid? objectGuid)
          {
              // This check runs before any dispatch, so with no server DAL every object type, even
              // an unsupported one, gets the does-not-exist record instead of an exception.
              if (SolsaVelsManager.Instance.ServerDAL == null)
              { return CreateServerDoesNotExistRecord(objectGuid); }
              switch (objectType)
              {
                  case ObjectType.DirectlyConnectedRemoteServers:
                            return GetServerDirectRemoteServers(objectGuid, objectFilterType, aditionalConfiguration);

                  
                          
                  // All seven component-list types share one handler, and objectType is passed on
                  // so the manager query can tell which components qualify.
                  case ObjectType.physicalComponents:
                  case ObjectType.RemoteComponents:
                  case ObjectType.AllComponents:
                  case ObjectType.VirtualComponents:
                  case ObjectType.PhysicalAndVirtualComponents:
                  case ObjectType.SelectedComponents:
                  case ObjectType.AllComponentsWithCoordinates:

                      return GetComponentsAndConfigurations(objectType, objectFilterType, filterConfiguration, aditionalConfiguration, sessionID, objectGuid);
                  

                  case ObjectType.AllRemoteServers:
                            return GetAllRemoteServers(objectFilterType, objectGuid);

                  // Export is listed on its own but gets the same NotSupportedException as the
                  // default branch.
                  case ObjectType.Export:
                      throw new NotSupportedException("Not supported object : " + objectType.ToString());
                  case ObjectType.Users:
                      return GetUsers(objectType, objectFilterType, filterConfiguration, aditionalConfiguration, objectGuid, sessionID);
                  case ObjectType.Groups:
                      return GetGroups(objectType, objectFilterType, filterConfiguration, aditionalConfiguration, objectGuid, sessionID);

                  case ObjectType.Tasks:
                      return GetTasksConfigurations(objectFilterType, filterConfiguration, aditionalConfiguration, objectGuid);

                  default:

                      throw new NotSupportedException("Not supported object : " + objectType.ToString());

              }

          }//HandleObjectsRequest

         /// <summary>
         /// Builds the component list for a request. Locally, the filter type picks which
         /// SolsaVelsManager query selects the components, and aditionalConfigurations decides
         /// whether each entry carries values or is null. Remotely, the request is forwarded and
         /// the returned entries are filtered and re-stamped with this session's permission levels.
         /// </summary>
         private FENROBEXRecordBase GetComponentsAndConfigurations(ObjectType objectType, ObjectFilterType filterType, ConfigurationParameterAndValueContainer filterConfigurations, List<ConfigurationParameterBase> aditionalConfigurations, Guid sessionID, Guid? objectGuid)
         {
             FENROBEXRecordBase response = null;


             if (IsRunningServer(objectGuid))
             {
                 try
                 {
                     List<SolsaVel> resComponents = null;
                     // NoFilter still passes filterConfigurations to the query. An unknown filter
                     // throws here and is caught by the outer catch, so it yields a FAIL response
                     // rather than an exception.
                     switch (filterType)
                     {
                         case ObjectFilterType.ConfigurationOnly:
                             resComponents = SolsaVelsManager.Instance.GetComponentsWithExistingConfiguration(objectType, filterConfigurations, sessionID);
                             break;
                         case ObjectFilterType.ConfigurationAndValue:
                             resComponents = SolsaVelsManager.Instance.GetComponentsWithExistingConfigurationAndValue(objectType, filterConfigurations, sessionID);
                             break;
                         case ObjectFilterType.NoFilter:
                             resComponents = SolsaVelsManager.Instance.GetComponents(objectType, filterConfigurations, sessionID);
                             break;
                         default:
                             throw new NotSupportedException("Not supported filter : " + filterType.ToString());
                     }


                     // The capacity is only sized to the selected components; status entries added
                     // further down may grow the dictionary past it.
                     Dictionary<Guid, ConfigurationParameterAndValueContainer> resObjctsAndConfigurations = new Dictionary<Guid, ConfigurationParameterAndValueContainer>(resComponents.Count);
                     // When the parameter list is null no values are fetched, and each component
                     // maps to a null container, so the response carries GUIDs without values.
                     if (aditionalConfigurations != null)
                     {
                         foreach (var c in resComponents)
                         {
                             try
                             {

                                 // Blacklisted components are skipped here; they reappear below
                                 // with a BlackListed status only when ComponentStatus was
                                 // requested.
                                 if (c.IsInBlackList) continue;
                                 // The requested parameters are passed as a set built afresh for
                                 // each component, and the component returns its latest values for
                                 // them in this session.
                                 var configResponse = c.GetLastConfiguration(new HashSet<ConfigurationParameterBase>(aditionalConfigurations), sessionID);
                                 resObjctsAndConfigurations.Add(c.CompGuid, configResponse);



                             }
                             catch (Exception ex)
                             {
                                 // A failure on one component is logged as a warning and only that
                                 // component is left out, so the others still appear in the
                                 // response.
                                 WriteMessageLog("fail to get component data. component ID : " + c.CompGuid.ToString() + " ex : " + ex?.ToString(), System.Diagnostics.EventLogEntryType.Warning);
                                 continue;
                             }
                         }

                         // Status-only entries are appended only when ComponentStatus is among the
                         // requested parameters. Example: three components are selected and one is
                         // blacklisted. With one no-database GUID, one component needing upgrade,
                         // and the blacklisted one returned by GetBlackedListComponents, the
                         // dictionary ends with two value entries and three status entries.
                         if (aditionalConfigurations.Contains(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ComponentStatus)))
                         {
                             var noDBGuids = SolsaVelsManager.Instance.GetNoDataBaseComponents();
                             ConfigurationParameterAndValueContainer noDBcommunication = new ConfigurationParameterAndValueContainer();
                             // One container is built here and used for every no-database GUID,
                             // holding only the NoDbConnection status.
                             noDBcommunication.AddParamWithValue(StandardConfigurationEnum.ComponentStatus, (byte)ComponentStatus.NoDbConnection);
                             foreach (var item in noDBGuids)
                             {
                                 resObjctsAndConfigurations.Add(item, noDBcommunication);
                             }
                             // Each upgrade entry gets its own container holding the NeedToUpgrade
                             // status and the software version taken from the tuple's second item.
                             var needToUpgrade = SolsaVelsManager.Instance.GetNeedUpgradeComponents();
                             foreach (var item in needToUpgrade)
                             {
                                 var guid = item.Item1;
                                 var existSoftwareVersion = item.Item2;
                                 ConfigurationParameterAndValueContainer communication = new ConfigurationParameterAndValueContainer();
                                 communication.AddParamWithValue(StandardConfigurationEnum.ComponentStatus, (byte)ComponentStatus.NeedToUpgrade);
                                 communication.AddParamWithValue(StandardConfigurationEnum.SoftwareVersion, existSoftwareVersion);
                                 resObjctsAndConfigurations.Add(guid, communication);
                             }
                             // Blacklisted entries follow the same shape as upgrade entries, with
                             // a status and the software version from the tuple's second item.
                             foreach (var item in SolsaVelsManager.Instance.GetBlackedListComponents())
                             {
                                 var guid = item.Item1;
                                 var softwareVersion = item.Item2;
                                 ConfigurationParameterAndValueContainer communication = new ConfigurationParameterAndValueContainer();
                                 communication.AddParamWithValue(StandardConfigurationEnum.ComponentStatus, (byte)ComponentStatus.BlackListed);
                                 communication.AddParamWithValue(StandardConfigurationEnum.SoftwareVersion, softwareVersion);
                                 resObjctsAndConfigurations.Add(guid, communication);
                             }
                         }
                     }//if
                     else
                     {
                         foreach (var c in resComponents)
                         {
                             resObjctsAndConfigurations.Add(c.CompGuid, null);
                         }
                     }
                     // Status is set to OK only after the dictionary is complete; the
                     // per-component failures logged above do not change it.
                     response = new ObjectsResponseRecord(objectGuid, objectType, filterType, resObjctsAndConfigurations);
                     (response as ObjectsResponseRecord).Status = FENROBEX.Data.Common.PQZStatus.OK;



                 }
                 catch (Exception ex)
                 {
                     // Any exception in the local path, including an unknown filter, yields a
                     // response with no objects, marked FAIL.
                     response = new ObjectsResponseRecord(objectGuid, objectType, filterType);
                     (response as ObjectsResponseRecord).Status = FENROBEX.Data.Common.PQZStatus.FAIL;
                 }
             }//if
             else
             {
                 // Here objectGuid is used as the GUID of a remote server known to
                 // SolsaVelsManager; the TryGet result is not checked, and remoteServer is tested
                 // for null instead.
                 FENROBEXRemoteServer remoteServer;
                 SolsaVelsManager.Instance.TryGetRemoteServer(objectGuid.Value, out remoteServer);

                 if (remoteServer != null)
                 {
                     // Only a connected server is queried; any other status is handed back to the
                     // caller inside an ErrorRecord.
                     FENROBEX.Data.Common.PQZStatus remoteSeverStatus = IsRemoteServerConnected(remoteServer);
                     if (remoteSeverStatus == FENROBEX.Data.Common.PQZStatus.OK)
                     {
                         // The forwarded request gets a fresh request GUID and the remote server's
                         // own session, and carries the original filter and parameter lists.
                         FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteServer.SessionID);
                         ObjectsRequestRecord keys = new ObjectsRequestRecord(objectGuid, objectType, filterType, filterConfigurations, aditionalConfigurations);
                         request.AddRecord(keys);
                         FENROBEXResponse remoteResponse = remoteServer.Request(request);

                         // Only the first record of the reply is used, and an ErrorRecord from the
                         // remote side is passed through as it is.
                         if (remoteResponse.GetRecord(0) is ErrorRecord)
                         {
                             response = (ErrorRecord)remoteResponse.GetRecord(0);
                         }
                         else
                         {
                             ObjectsResponseRecord remoteServerResponse = remoteResponse.GetRecord(0) as ObjectsResponseRecord;

                             if (remoteServerResponse != null)
                             {
                                 Dictionary<Guid, ConfigurationParameterAndValueContainer> objectsAndConfigurations = new Dictionary<Guid, ConfigurationParameterAndValueContainer>();
                                 // A remote entry is kept only if this session has a known
                                 // permission level for that component and that level is not
                                 // RemoteRequestForbidden; other entries are dropped without
                                 // logging.
                                 foreach (var keyVal in remoteServerResponse.ObjectsAndConfigurations)
                                 {
                                     PermissionLevel permissionLevel;
                                     if (FENROBEXSecurityManager.Instance.TryGetComponentPermissionLevel(sessionID, keyVal.Key, out permissionLevel))
                                     {
                                         if (permissionLevel != PermissionLevel.RemoteRequestForbidden)
                                         {
                                             ConfigurationParameterAndValueContainer ConfigurationContainer = new ConfigurationParameterAndValueContainer(keyVal.Value);
                                             var permissionLevelConfigurationParameter = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PERMISSION_LEVEL);
                                             // The permission level is overwritten only when the
                                             // remote entry already carries that parameter, so
                                             // entries without it do not gain one.
                                             if (ConfigurationContainer.Contains(permissionLevelConfigurationParameter))
                                             {
                                                 ConfigurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_PERMISSION_LEVEL, (byte)permissionLevel);
                                             }
                                             objectsAndConfigurations.Add(keyVal.Key, ConfigurationContainer);
                                         }
                                     }
                                 }
                                 // The remote record itself is returned, with its dictionary
                                 // replaced by the filtered one.
                                 remoteServerResponse.ObjectsAndConfigurations = objectsAndConfigurations;
                                 response = remoteServerResponse;
                             }
                             else
                             {
                                 // A first record that is neither an error nor an objects response
                                 // is returned unchanged.
                                 response = remoteResponse.GetRecord(0);
                             }
                         }
                     }
                     else
                     {
                         response = new ErrorRecord(objectGuid, remoteSeverStatus);
                     }
                 }
                 else
                 {
                     // A GUID that matches no known remote server is reported as
                     // ComponentDoesNotExist.
                     response = new ErrorRecord(objectGuid, FENROBEX.Data.Common.PQZStatus.ComponentDoesNotExist);
                 }
             }

             return response;
         }//GetComponentsAndConfigurations

         /// <summary>
         /// Lists the remote servers directly connected to this server, with one container per
         /// server GUID. The local branch does not read aditionalConfiguration and fills the same
         /// fixed set of parameters for every server. The remote branch forwards the request
         /// without first checking the connection status.
         /// </summary>
         private FENROBEXRecordBase GetServerDirectRemoteServers(Guid? objectGuid, ObjectFilterType filterType, List<ConfigurationParameterBase> aditionalConfiguration)
         {
             FENROBEXRecordBase response = null;
             if (IsRunningServer(objectGuid))
             {
                 var resComponents = SolsaVelsManager.Instance.GetDirectlyConnectedRemoteServers();
                 Dictionary<Guid, ConfigurationParameterAndValueContainer> resObjctsAndConfigurations = new Dictionary<Guid, ConfigurationParameterAndValueContainer>(resComponents.Count);

                 // The parameter definitions are looked up once, outside the loop, and reused for
                 // each server.
                 var NORsName = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SerialNumber);
                 var grouvpName = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.LocationDescription);
                 var permissionLevelName = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_PERMISSION_LEVEL);
                 var cpuName = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CpuUsage);
                 var memoryName = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MemoryUsage);
                 var hostName = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Host);
                 foreach (var c in resComponents)
                 {
                     // The server's Status goes under the permission-level parameter as a one-byte
                     // UINT1 value, and its URI under the serial-number parameter.
                     ConfigurationParameterAndValue communication = new ConfigurationParameterAndValue(permissionLevelName, new FENROBEXValue<byte>((byte)c.Status, FENROBEX.Data.Configurations.Enums.FENROBEXType.UINT1), FENROBEX.Data.Common.PQZStatus.OK);
                     ConfigurationParameterAndValue name = new ConfigurationParameterAndValue(NORsName, new FENROBEXValue<string>(c.URI, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING), FENROBEX.Data.Common.PQZStatus.OK);
                     ConfigurationParameterAndValueContainer configurationValues = new ConfigurationParameterAndValueContainer();
                     configurationValues.Add(communication);
                     configurationValues.Add(name);
                     // The runtime values are optional. If any lookup returns a value of another
                     // type, the cast gives null, reading Value throws, and the error is logged.
                     // In that case none of CPU, memory or host is added, because all three adds
                     // come after all three reads.
                     try
                     {

                         FENROBEXValue<int> CPU = c.GetLastConfiguration(cpuName) as FENROBEXValue<int>;
                         FENROBEXValue<double> memory = c.GetLastConfiguration(memoryName) as FENROBEXValue<double>;
                         FENROBEXValue<string> host = c.GetLastConfiguration(hostName) as FENROBEXValue<string>;
                         ConfigurationParameterAndValue CPUValue = new ConfigurationParameterAndValue(cpuName, new FENROBEXValue<int>(CPU.Value, FENROBEX.Data.Configurations.Enums.FENROBEXType.INT4), FENROBEX.Data.Common.PQZStatus.OK);
                         ConfigurationParameterAndValue memoryValue = new ConfigurationParameterAndValue(memoryName, new FENROBEXValue<double>(memory.Value, FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL8), FENROBEX.Data.Common.PQZStatus.OK);
                         ConfigurationParameterAndValue hostValue = new ConfigurationParameterAndValue(hostName, new FENROBEXValue<string>(host.Value, FENROBEX.Data.Configurations.Enums.FENROBEXType.STRING), FENROBEX.Data.Common.PQZStatus.OK);
                         configurationValues.Add(CPUValue);
                         configurationValues.Add(memoryValue);
                         configurationValues.Add(hostValue);
                     }
                     catch (Exception ex)
                     {
                         WriteMessageLog(ex.ToString(), System.Diagnostics.EventLogEntryType.Error);
                     }
                     resObjctsAndConfigurations.Add(c.ServerGuid, configurationValues);
                     // The location description is added for every server under its own parameter,
                     // whatever happened to the runtime values above.
                     var groupNameValue = c.GetLastConfiguration(grouvpName);
                     configurationValues.Add(grouvpName, groupNameValue);
                 }

                 response = new ObjectsResponseRecord(objectGuid, ObjectType.DirectlyConnectedRemoteServers, filterType, resObjctsAndConfigurations);
             }
             else
             {
                 FENROBEXRemoteServer remoteServer;
                 SolsaVelsManager.Instance.TryGetRemoteServer(objectGuid.Value, out remoteServer);


                 if (remoteServer != null)
                 {
                     // Any exception while forwarding is reported as ComponentDoesNotExist, the
                     // same status as an unknown GUID.
                     try
                     {
                         FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteServer.SessionID);
                         // The filter configuration is sent as null, so only the filter type and
                         // the extra parameter list reach the remote server.
                         ObjectsRequestRecord keys = new ObjectsRequestRecord(objectGuid, ObjectType.DirectlyConnectedRemoteServers, filterType, null, aditionalConfiguration);
                         request.AddRecord(keys);
                         response = remoteServer.Request(request).GetRecord(0);

                     }
                     catch
                     {
                         response = new ErrorRecord(objectGuid, FENROBEX.Data.Common.PQZStatus.ComponentDoesNotExist);
                     }
                 }
                 else
                 {
                     response = new ErrorRecord(objectGuid, FENROBEX.Data.Common.PQZStatus.ComponentDoesNotExist);
                 }
             }

             return response;
         }//GetServerDirectRemoteServers

         /// <summary>
         /// Lists every remote server known here as GUIDs with empty containers; the filter type is
         /// echoed in the reply but does not change which servers are included.
         /// </summary>
         private FENROBEXRecordBase GetAllRemoteServers(ObjectFilterType filterType, Guid? objectGuid)
         {
             FENROBEXRecordBase response = null;
             if (IsRunningServer(objectGuid))
             {
                 var resComponents = SolsaVelsManager.Instance.GetAllRemoteServers();
                 Dictionary<Guid, ConfigurationParameterAndValueContainer> resObjctsAndConfigurations = new Dictionary<Guid, ConfigurationParameterAndValueContainer>(resComponents.Count);
                 foreach (var remoteSever in resComponents)
                 {
                     // Each server gets an empty container rather than null, so entries carry no
                     // values.
                     resObjctsAndConfigurations.Add(remoteSever.ServerGuid, new ConfigurationParameterAndValueContainer());
                 }
                 // The reply is labelled DirectlyConnectedRemoteServers even though AllRemoteServers was requested.
                 response = new ObjectsResponseRecord(objectGuid, ObjectType.DirectlyConnectedRemoteServers, filterType, resObjctsAndConfigurations);
             }
             else
             {
                 FENROBEXRemoteServer remoteServer;
                 SolsaVelsManager.Instance.TryGetRemoteServer(objectGuid.Value, out remoteServer);

                 if (remoteServer != null)
                 {
                     // Unlike the directly-connected listing, this path queries the remote server
                     // only when its connection status is OK.
                     FENROBEX.Data.Common.PQZStatus remoteSeverStatus = IsRemoteServerConnected(remoteServer);
                     if (remoteSeverStatus == FENROBEX.Data.Common.PQZStatus.OK)
                     {
                         FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteServer.SessionID);
                         // The forwarded request keeps AllRemoteServers as its type and sends no
                         // filter configuration and no extra parameters.
                         ObjectsRequestRecord keys = new ObjectsRequestRecord(objectGuid, ObjectType.AllRemoteServers, filterType, null, null);
                         request.AddRecord(keys);
                         response = remoteServer.Request(request).GetRecord(0);
                     }
                     else
                     {
                         response = new ErrorRecord(objectGuid, remoteSeverStatus);
                     }
                 }
                 else
                 {
                     response = new ErrorRecord(objectGuid, FENROBEX.Data.Common.PQZStatus.ComponentDoesNotExist);
                 }

             }
             return response;
         }//GetAllRemoteServers
    }
    }

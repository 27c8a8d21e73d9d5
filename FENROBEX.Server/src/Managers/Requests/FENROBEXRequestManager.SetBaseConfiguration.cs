/*
 * Applies base configuration values, grouped by timestamp, to one of three targets: the running
 * local server, a loaded component or a registered remote server. SetBaseConfiguration picks the
 * target from the object guid and checks the session's rights. Local and remote servers need an
 * admin session, while components need ReadWrite permission. It then calls the matching helper
 * once per timestamp and collects the results into a BaseConfigurationRecord. A refusal returns an
 * ErrorRecord at once, and an exception becomes an ErrorRecord carrying its status or FAILED. For
 * remote servers, each value the remote server reports as OK also raises a configuration-changed
 * event on this server.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    /// <summary>
    /// Manages all requests on the server
    /// </summary>
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        #region Properties
        private static readonly Object _Lock = new Object();

        #endregion

        #region Private Methods
        /// <summary>
        /// Set base configuration of server component or remote server
        /// </summary>
        /// <param name="objectGuid">Object Guid of the server component</param>
        /// <param name="recordStartTime">Record start time</param>
        /// <param name="recordEndTime">Record end time</param>
        /// <param name="parameterValuesAndTime">Container of parameters, values and corresponding time</param>
        /// <param name="sessionID">ID of the current session</param>
        /// <returns>FENROBEXRecordBase</returns>
        private FENROBEX.Data.RecordsContainer.Records.FENROBEXRecordBase SetBaseConfiguration(Guid? objectGuid, PQZDateTime recordStartTime, PQZDateTime recordEndTime, Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> parameterValuesAndTime, Guid sessionID)
        {
            // Without a server data access layer, a does-not-exist record is returned before any
            // permission check.
            if (SolsaVelsManager.Instance.ServerDAL == null)
            {
                return CreateServerDoesNotExistRecord(objectGuid);
            }

            FENROBEXRecordBase baseConfigurationRecord = null;

            try
            {
                // Keyed by the same timestamps as the input dictionary, so every Add here gets a
                // distinct key.
                Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> resultsAndTime = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();

                // Only a guid that IsRunningServer rejects reaches the component and remote-server
                // lookups, which read objectGuid.Value. A null guid there throws, and the general
                // catch turns that into FAILED.
                if (IsRunningServer(objectGuid))
                {
                    // Setting the local server's configuration requires an admin session. A
                    // non-admin session gets ACCESS_DENIED and nothing is applied.
                    if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                    {
                        foreach (KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer> kvp in parameterValuesAndTime)
                        {
                            ConfigurationParameterAndValueContainer results = SetBaseConfigurationForLocalServer(kvp.Value, kvp.Key, sessionID);
                            resultsAndTime.Add(kvp.Key, results);
                        }
                    }
                    else
                    {
                        return new ErrorRecord(objectGuid, PQZStatus.ACCESS_DENIED);
                    }
                }
                else
                {
                    SolsaVel component;
                    if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out component))
                    {
                        PermissionLevel permissionLevel;
                        // When no permission level can be found, the request is refused with
                        // ACCESS_DENIED, the same result as a read-only permission.
                        if (FENROBEXSecurityManager.Instance.TryGetComponentPermissionLevel(sessionID, objectGuid.Value, out permissionLevel))
                        {
                            // The user name is passed on as the author of the changes applied to
                            // the component.
                            string generatedBy = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                            if (permissionLevel == PermissionLevel.ReadWrite)
                            {
                                foreach (KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer> kvp in parameterValuesAndTime)
                                {
                                    // For components the helper returns only the entries the
                                    // component did not report on. The record therefore lists
                                    // rejected parameters, not a status for every one.
                                    ConfigurationParameterAndValueContainer results = SetBaseConfigurationForComponent(component, kvp.Key, kvp.Value, generatedBy);
                                    resultsAndTime.Add(kvp.Key, results);
                                }
                            }
                            else
                            {
                                return new ErrorRecord(objectGuid, PQZStatus.ACCESS_DENIED);
                            }
                        }
                        else
                        {
                            return new ErrorRecord(objectGuid, PQZStatus.ACCESS_DENIED);
                        }
                    }
                    else
                    {
                        FENROBEXRemoteServer remoteServer;
                        // This lookup is reached only when no component matches the guid. When
                        // neither a component nor a remote server matches, the result is
                        // INVALID_COMPONENT.
                        if (SolsaVelsManager.Instance.TryGetRemoteServer(objectGuid.Value, out remoteServer))
                        {
                            //Set remote server configurations.
                            if (FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                            {
                                // The connection is checked once before the loop, and any status
                                // other than OK is returned as the error.
                                PQZStatus status = IsRemoteServerConnected(remoteServer);
                                if (status == PQZStatus.OK)
                                {
                                    foreach (KeyValuePair<PQZDateTime, ConfigurationParameterAndValueContainer> kvp in parameterValuesAndTime)
                                    {
                                        // Each timestamp is sent to the remote server as its own
                                        // request.
                                        ConfigurationParameterAndValueContainer results = SetBaseConfigurationForRemoteServer(remoteServer, recordStartTime, recordEndTime, kvp.Key, kvp.Value);
                                        resultsAndTime.Add(kvp.Key, results);
                                    }
                                }
                                else
                                {
                                    return new ErrorRecord(objectGuid, status);
                                }
                            }
                            else
                            {
                                return new ErrorRecord(objectGuid, PQZStatus.ACCESS_DENIED);
                            }
                        }
                        else
                        {
                            return new ErrorRecord(objectGuid, PQZStatus.INVALID_COMPONENT);
                        }
                    }
                }

                // Reached only when every timestamp was handled. If an exception occurs partway,
                // the partial results are discarded, but values already applied for earlier
                // timestamps are not undone here.
                baseConfigurationRecord = new BaseConfigurationRecord(objectGuid, recordStartTime, recordEndTime, resultsAndTime);
            }
            catch (ErrorException ex)
            {
                //Component not found or not loaded
                baseConfigurationRecord = new ErrorRecord(objectGuid, ex.ErrorStatus);
            }
            catch (Exception)
            {
                // Any exception other than ErrorException becomes FAILED, which also covers casts
                // and lookups that throw in the helpers.
                baseConfigurationRecord = new ErrorRecord(objectGuid, PQZStatus.FAILED);
            }

            return baseConfigurationRecord;
        }
        
        /// <summary>
        /// Set base as a configuration for a component and get remaining configurations that are not set
        /// </summary>
        /// <param name="component">Component object</param>
        /// <param name="timeStamp">Timestamp</param>
        /// <param name="parameterValues">Dictionary of parameters and values </param>
        /// <returns>Result of setting configurations</returns>
        private ConfigurationParameterAndValueContainer SetBaseConfigurationForComponent(SolsaVel component, PQZDateTime timeStamp, ConfigurationParameterAndValueContainer parameterValues, string generatedBy)
        {
            ConfigurationParameterAndValueContainer remainings = new ConfigurationParameterAndValueContainer();
            // The returned container is used only to check which parameters it contains. The
            // status values inside it are not read.
            ConfigurationParameterAndValueContainer statuses = component.SetConfigurations(parameterValues, timeStamp, generatedBy);
            foreach (ConfigurationParameterAndValue cpv in parameterValues.GetAllConfigurationsParameterAndValues())
            {
                // Example: if A and B are sent and the component reports on A only, B is marked
                // INVALID_CONFIGURATION_NAME and returned. The status is written onto the caller's
                // own entry object.
                if (!statuses.Contains(cpv.ConfigurationParameter))
                {
                    cpv.Status = PQZStatus.INVALID_CONFIGURATION_NAME;
                    remainings.Add(cpv);
                }
            }

            return remainings;
        }

        /// <summary>
        /// Set configuration for local server
        /// </summary>
        /// <param name="parameterValues">Dictionary of parameters and values </param>
        /// <param name="timeStamp">Timestamp</param>
        /// <param name="sessionID">ID of the current session</param>
        ///  <returns>Result of setting configurations</returns>
        private ConfigurationParameterAndValueContainer SetBaseConfigurationForLocalServer(ConfigurationParameterAndValueContainer parameterValues, PQZDateTime timeStamp, Guid sessionID)
        {
            ConfigurationParameterAndValueContainer results = new ConfigurationParameterAndValueContainer();
            foreach (ConfigurationParameterAndValue cpv in parameterValues.GetAllConfigurationsParameterAndValues())
            {
                // Each parameter is set on its own through the configuration manager. The result
                // holds whatever that manager returns, one entry per input.
                results.Add(FENROBEXConfigurationManager.Instance.SetConfiguration(cpv, timeStamp));
            }
            return results;
        }

        /// <summary>
        /// Set base as a configuration for a remote server and get the configurations it returns
        /// </summary>
        /// <param name="remoteServer">Remote server object</param>
        /// <param name="recordStartTime">Record start time</param>
        /// <param name="recordEndTime">Record end time</param>
        /// <param name="timeStamp">Timestamp</param>
        /// <param name="parameterValues">Dictionary of parameters and values </param>
        /// <returns>Result of setting configurations</returns>
        private ConfigurationParameterAndValueContainer SetBaseConfigurationForRemoteServer(FENROBEXRemoteServer remoteServer, PQZDateTime recordStartTime, PQZDateTime recordEndTime, PQZDateTime timeStamp, ConfigurationParameterAndValueContainer parameterValues)
        {
            // Each call builds a new request id and sends it under the remote server's existing
            // session.
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), remoteServer.SessionID);
            Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> parameterValuesAndTime = new Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>();
            parameterValuesAndTime.Add(timeStamp, parameterValues);
            // The forwarded record carries just this one timestamp and targets the remote server's
            // own guid.
            BaseConfigurationRecord baseConfigurationRecord = new BaseConfigurationRecord(remoteServer.ServerGuid, recordStartTime, recordEndTime, parameterValuesAndTime);
            request.AddRecord(baseConfigurationRecord);
            FENROBEXResponse results = remoteServer.Request(request);

            // The first record of the response is cast to InstantConfigurationRecord. Any other
            // record type throws InvalidCastException, which SetBaseConfiguration turns into
            // FAILED.
            InstantConfigurationRecord realResult = (InstantConfigurationRecord)results.GetRecord(0);
            foreach (ConfigurationParameterAndValue cpv in realResult.Configuration)
            {
                // Only entries the remote server accepted raise an event. Events carry the
                // parameter name and value as text, and are stamped with the current time rather
                // than the configuration's timestamp.
                if (cpv.Status == PQZStatus.OK)
                {
                    //Raise Configuration change event here
                    List<string> parameters = new List<string>();
                    parameters.Add(cpv.ConfigurationParameter.ToString());
                    parameters.Add(cpv.ConfigurationValue.ToString());
                    SystemEvent ev = new SystemEvent(remoteServer.ServerGuid, EventClass.CONFIGURATION_CHANGED, PQZDateTime.UtcNowTelroLor, parameters, 30, string.Empty);
                    ev.AddConfiguration(cpv);
                    FENROBEXEventManager.Instance.RaiseAndStoreEvent(ev);
                }
            }

            // The remote server's full list is returned, including entries whose status is not OK.
            return realResult.Configuration;
        }
        #endregion
    }
}

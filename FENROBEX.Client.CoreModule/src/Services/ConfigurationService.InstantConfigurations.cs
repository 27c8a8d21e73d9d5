/*
 * Fetches and changes configuration values on servers and their components by sending one-record
 * requests to a server's root. Every method follows the same path: it looks the server up through
 * _dataService by its key, builds a request with a fresh Guid and the root server's session, adds
 * a single record, and sends it with _communicationService to the root server's URL. It then reads
 * only the first record of the reply. An error record passes its status back, the expected record
 * type supplies the result, and other cases become Client_Invalid_Record or
 * Client_Invalid_Configuration.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Interactivity;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.CommonUI.Data;


#endregion

namespace FENROBEX.Client.CoreModule.Services
{
    public partial class ConfigurationService : IConfigurationService
    {

        #region Methods

        /// <summary>
        /// Returns the instant configuration of the first component in the configuration as a list
        /// of client-side parameter-and-value wrappers. The list is empty whenever the status is
        /// not OK.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>> GetG3DeviceConfiguration(BaseDataSourceConfiguration configuration)
        {
            // An unknown server key yields an empty list with Client_Invalid_Configuration, before
            // any request is built.
            var server = _dataService.GetServer(configuration.ServerKey);
            var con = new UpdateConfigurationResponceObject();
            var values = new List<IClientConfigurationParameterAndValue>();
            // The as-cast gives null for any other configuration type; that null is only used
            // later, inside the try, where the resulting exception is caught.
            var dataConfiguration = configuration as ComponentDataSourceConfiguration;

            if (server == null)
                return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(values, PQZStatus.Client_Invalid_Configuration);

            try
            {
                // Like the other methods, this request uses the root server's session and is sent
                // to the root server's URL.
                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);


                // The operation is sent with an empty container; the values come back in the
                // reply's OperationConfigurationResult.
                var configurationContainer = new ConfigurationParameterAndValueContainer();

                // Only the first component of the configuration is queried. If the configuration
                // is not a ComponentDataSourceConfiguration or has no components, this throws, and
                // the catch below turns that into an empty list with Client_Invalid_Record.
                var operationRequestRecord = new OperationRequestRecord(dataConfiguration.Components.First(), OperationType.GET_INSTANT_CONFIGURATION, configurationContainer);

                request.AddRecord(operationRequestRecord);

                var result = await _communicationService.RequestAsync(
                    request, server.RootServer.URL).ConfigureAwait(false);

                // A transport failure returns early with an empty list and the response status;
                // any later exception is logged and reported as Client_Invalid_Record with an
                // empty list.
                if (result.ResponseStatus != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(
                        values, result.ResponseStatus);

                // Only the first record of the reply is examined; any further records are ignored.
                var record = result.Response.GetRecord(0);
                // A server-side error record ends the call with its own status and the still-empty
                // list.
                if (record is ErrorRecord)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(
                        values, ((ErrorRecord)record).Status);
                }


                // Any record that is neither an error nor an OperationResponseRecord is reported
                // as Client_Invalid_Record.
                if (!(record is OperationResponseRecord responceRecord)) return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(
                    values, PQZStatus.Client_Invalid_Record);

                // Each returned parameter-and-value is wrapped in a
                // ClientConfigurationParameterAndValue, keeping the order in which
                // GetAllConfigurationsParameterAndValues yields them.
                foreach (var item in responceRecord.OperationConfigurationResult.GetAllConfigurationsParameterAndValues())
                {
                    values.Add(new ClientConfigurationParameterAndValue(item));
                }

            }
            catch (Exception e)
            {
                // Any values already added are dropped, because a new empty list is returned
                // instead of values.
                UILoggerUtils.LogException(e);
                return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(
                    new List<IClientConfigurationParameterAndValue>(), PQZStatus.Client_Invalid_Record);
            }

            // Reached only when the request completed without an exception.
            return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(values, PQZStatus.OK);
        }


        /// <summary>
        /// Requests the license configuration of a server through a request built by
        /// DataServiceUtils.BuildGetLicenseRequest. This method has no try/catch, so an exception
        /// from the lookup, the request or the reply surfaces through the returned Task.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetLicenseConfiguration(ServerCompositeKey serverKey)
        {
            var server = _dataService.GetServer(serverKey);
            if (server == null)
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Client_Invalid_Configuration);

            var request = DataServiceUtils.BuildGetLicenseRequest(
                server.ID, server.RootServer.SessionID);
            
            var result = await _communicationService.RequestAsync(
                request, server.RootServer.URL).ConfigureAwait(false);

            // A reply with no records is logged and reported as Client_Invalid_Record with a null
            // container.
            if (result.Response.RecordsCount == 0)
            {
                UILoggerUtils.LogError("CoreModule.DataService.RefreshLicense." +
                    "OnRefreshLicenseArrivedCallback:Empty record");
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, 
                    PQZStatus.Client_Invalid_Record);
            }

            var record = result.Response.GetRecord(0);
            // An error record is logged with its status code, and that status is returned with a
            // null container.
            if (record is ErrorRecord)
            {
                var errorRecord = (ErrorRecord)record;
                UILoggerUtils.LogError("CoreModule.DataService.RefreshLicense." +
                    "OnRefreshLicenseArrivedCallback: Error record code = " + errorRecord.Status.ToString());
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null,
                    errorRecord.Status);
            }

            // Only an InstantConfigurationRecord carries the license values; its Configuration is
            // returned as is with OK.
            if (record is InstantConfigurationRecord)
            {
                var configurationRecord = record as InstantConfigurationRecord;
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(configurationRecord.Configuration, 
                    PQZStatus.OK);
            }


            // Any other record type falls through to here.
            return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null,
                PQZStatus.Client_Invalid_Record);
        }


        /// <summary>
        /// 获取一个组件服务器的配置项目
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetComponentConfiguration(
            List<ConfigurationParameterBase> configurations,ServerCompositeKey serverKey, Guid componentID)
        {
            // Reads the listed parameters from one component, addressing the record to componentID
            // rather than to the server. The reply is handled exactly as in
            // GetLicenseConfiguration: an empty reply gives Client_Invalid_Record, an error record
            // gives its status, and an InstantConfigurationRecord gives its Configuration.
            var server = _dataService.GetServer(serverKey);
            if (server == null)
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Client_Invalid_Configuration);

            var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

            // The record names the component and carries the parameters whose values are wanted.
            var getInstantConfigurationRecord = new GetInstantConfigurationRecord(componentID, configurations);

            request.AddRecord(getInstantConfigurationRecord);

            var result = await _communicationService.RequestAsync(
                request, server.RootServer.URL).ConfigureAwait(false);

            // Unlike the methods below, the reply is judged by its record count rather than by
            // ResponseStatus.
            if (result.Response.RecordsCount == 0)
            {
                UILoggerUtils.LogError("CoreModule.DataService.RefreshLicense." +
                    "OnRefreshLicenseArrivedCallback:Empty record");
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null,
                    PQZStatus.Client_Invalid_Record);
            }

            // Only the first record is read.
            var record = result.Response.GetRecord(0);
            if (record is ErrorRecord)
            {
                var errorRecord = (ErrorRecord)record;
                UILoggerUtils.LogError("CoreModule.DataService.RefreshLicense." +
                    "OnRefreshLicenseArrivedCallback: Error record code = " + errorRecord.Status.ToString());
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null,
                    errorRecord.Status);
            }

            // Other record types fall through to Client_Invalid_Record below.
            if (record is InstantConfigurationRecord)
            {
                var configurationRecord = record as InstantConfigurationRecord;
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(configurationRecord.Configuration,
                    PQZStatus.OK);
            }


            return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null,
                PQZStatus.Client_Invalid_Record);

        }


        /// <summary>
        /// Runs an operation on the server itself, with the record addressed to server.ID. The
        /// result is a Tuple whose first item is the status and whose second is the container, the
        /// reverse of FENROBEXResultStatusPair's order.
        /// </summary>
        public async Task<Tuple<PQZStatus,ConfigurationParameterAndValueContainer>> SendOperation(ServerCompositeKey serverKey, OperationType operation, ConfigurationParameterAndValueContainer configuration)
        {
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>(PQZStatus.Client_Invalid_Configuration, null);

                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                // The target is the server's own ID; SendOperationAsync is the variant that
                // targets a given component.
                var operationRequestRecord = new OperationRequestRecord(server.ID, operation, configuration);

                request.AddRecord(operationRequestRecord);

                var result = await _communicationService.RequestAsync(
                    request, server.RootServer.URL).ConfigureAwait(false);

                // A transport-level failure returns its status with a null container.
                if (result.ResponseStatus != PQZStatus.OK) return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>(result.ResponseStatus, null);


                var record = result.Response.GetRecord(0);
                // A missing first record is treated as an invalid reply.
                if (record == null)
                {
                    return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>
                        (PQZStatus.Client_Invalid_Record, null);
                }
                // An error record's status is returned with a null container.
                if (record is ErrorRecord)
                {
                    return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>
                        ((record as ErrorRecord).Status, null);
                }

                // Only an OperationResponseRecord is accepted as a result; any other type gives
                // Client_Invalid_Record.
                var configurationRecord = record as OperationResponseRecord;
                if (configurationRecord == null)
                {
                    return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>
                        (PQZStatus.Client_Invalid_Record, null);
                }

                // The status is the one the server put in the response record rather than a fixed
                // OK, so callers must check Item1 even when a container is present.
                return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>(configurationRecord.Status, configurationRecord.OperationConfigurationResult);

            }
            catch (Exception e)
            {
                // Any exception, from the lookup through reading the reply, is logged and reported
                // as Client_Invalid_Record with no container.
                UILoggerUtils.LogException(e);
                return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>
                    (PQZStatus.Client_Invalid_Record, null);
            }
        }

        /// <summary>
        /// Same flow and result shape as SendOperation, but the record is addressed to compID, so
        /// the operation runs on that component instead of on the server.
        /// </summary>
        public async Task<Tuple<PQZStatus, ConfigurationParameterAndValueContainer>> SendOperationAsync(ServerCompositeKey serverKey, Guid compID, OperationType operation, ConfigurationParameterAndValueContainer configuration)
        {
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>(
                        PQZStatus.Client_Invalid_Configuration, null);

                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                // compID is passed through unchanged; nothing here checks that it belongs to the
                // server found by serverKey.
                var operationRequestRecord = new OperationRequestRecord(compID, operation, configuration);

                request.AddRecord(operationRequestRecord);

                var result = await _communicationService.RequestAsync(
                    request, server.RootServer.URL).ConfigureAwait(false);

                // A transport failure returns its status with a null container.
                if (result.ResponseStatus != PQZStatus.OK)
                    return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>(result.ResponseStatus, null);


                // The first record decides the result, exactly as in SendOperation.
                var record = result.Response.GetRecord(0);
                if (record == null)
                {
                    return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>
                        (PQZStatus.Client_Invalid_Record, null);
                }
                if (record is ErrorRecord)
                {
                    return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>
                        ((record as ErrorRecord).Status, null);
                }

                var configurationRecord = record as OperationResponseRecord;
                if (configurationRecord == null)
                {
                    return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>
                        (PQZStatus.Client_Invalid_Record, null);
                }

                // As in SendOperation, the response record's own status is passed back together
                // with its OperationConfigurationResult.
                return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>(configurationRecord.Status, configurationRecord.OperationConfigurationResult);

            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
                return new Tuple<PQZStatus, ConfigurationParameterAndValueContainer>
                    (PQZStatus.Client_Invalid_Record, null);
            }
        }
        

        /// <summary>
        /// Reads the given parameters from the server itself. Passing Guid.Empty as the component
        /// makes the helper address the record to server.ID.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetInstantConfigurations(ServerCompositeKey serverKey, IEnumerable<ConfigurationParameterBase> configurations)
        {
            try
            {
                // For example, the call GetInstantConfigurations(key, list) becomes
                // GetComponentServerConfigurations(key, list, Guid.Empty), and that builds
                // GetInstantConfigurationRecord(server.ID, list).
                var configuration = await GetComponentServerConfigurations(serverKey, configurations, Guid.Empty).ConfigureAwait(false);

                return configuration;
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
            // Reached only if an exception escapes the helper; the default value of the result
            // type is returned rather than a status pair built here.
            return default(FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>);
        }
        /// <summary>
        /// 获取一个组件服务器的配置项目
        /// </summary>
        private async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetComponentServerConfigurations(ServerCompositeKey serverKey, IEnumerable<ConfigurationParameterBase> configurations, Guid componentID)
        {
            // Shared by both GetInstantConfigurations overloads. Every outcome, including an
            // exception, is turned into a status pair with a null container unless the status is
            // OK.
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Client_Invalid_Configuration);

                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                GetInstantConfigurationRecord getInstantConfigurationRecord;
                // Guid.Empty means the server itself. A component ID of Guid.Empty therefore
                // always reads the server's values, even when it comes through the overload that
                // takes a component ID.
                if (componentID == Guid.Empty)
                {
                    getInstantConfigurationRecord = new GetInstantConfigurationRecord(server.ID, configurations);
                }
                else
                {
                    getInstantConfigurationRecord = new GetInstantConfigurationRecord(componentID, configurations);
                }
                request.AddRecord(getInstantConfigurationRecord);

                var result = await _communicationService.RequestAsync(
                    request, server.RootServer.URL).ConfigureAwait(false);

                // A transport failure returns its status with a null container.
                if (result.ResponseStatus != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, result.ResponseStatus);
                

                var record = result.Response.GetRecord(0);
                // A missing first record gives Client_Invalid_Record.
                if (record == null)
                {
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Client_Invalid_Record);
                }
                // An error record's status is passed back unchanged.
                if (record is ErrorRecord)
                {
                    var errorRecord = record as ErrorRecord;
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, errorRecord.Status);
                }

                // The reply must be an InstantConfigurationRecord; an OperationResponseRecord or
                // any other type counts as invalid here.
                var configurationRecord = record as InstantConfigurationRecord;
                if (configurationRecord == null)
                {
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Client_Invalid_Record);
                }

                // The container is taken from the reply record as is.
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(configurationRecord.Configuration,PQZStatus.OK);

            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Client_Invalid_Record);
            }
        }


        /// <summary>
        /// Reads parameters from a specific component through the shared helper. The helper catches
        /// its own exceptions, so no try block is needed here.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetInstantConfigurations(ServerCompositeKey serverKey, Guid componentID, IEnumerable<ConfigurationParameterBase> configurations)
        {
            var configuration = await GetComponentServerConfigurations(serverKey, configurations, componentID);

            return configuration;
        }



        /// <summary>
        /// Writes the given parameter values to the server itself, addressed by server.ID. On
        /// success it returns the configuration that the server sends back in its reply.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> SetInstantConfigurations(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurations)
        {
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Client_Invalid_Configuration);

                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                // The whole container is sent in a single SetInstantConfigurationRecord.
                var setInstantConfigurationRecord = new SetInstantConfigurationRecord(server.ID, configurations);

                request.AddRecord(setInstantConfigurationRecord);

                var result = await _communicationService.RequestAsync(
                    request, server.RootServer.URL).ConfigureAwait(false);

                // A transport failure returns its status with a null container.
                if (result.ResponseStatus != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, result.ResponseStatus);
                
                
                // Only the first reply record is read; a null record gives Client_Invalid_Record.
                var record = result.Response.GetRecord(0);
                if (record == null)
                {
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Client_Invalid_Record);
                }
                // An error record reports why the server refused the write.
                if (record is ErrorRecord)
                {
                    var errorRecord = record as ErrorRecord;
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, errorRecord.Status);
                }

                // A successful write is expected to answer with an InstantConfigurationRecord; any
                // other record type is reported as Client_Invalid_Record.
                var configurationRecord = record as InstantConfigurationRecord;
                if (configurationRecord == null)
                {
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Client_Invalid_Record);
                }

                // The returned container is the server's reply, which can differ from the
                // configurations that were sent.
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(configurationRecord.Configuration,PQZStatus.OK);

            }
            catch (Exception e)
            {
                // Exceptions are logged and reported as Client_Invalid_Record with a null
                // container.
                UILoggerUtils.LogException(e);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Client_Invalid_Record);
            }
        }

        #endregion
    }
}

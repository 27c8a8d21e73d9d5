/*
 * Fetches instant configurations of components from servers, clears a component's line-diagram or
 * geographic coordinates on its server, publishes an electrical-diagram removal event, refreshes a
 * server and lists the devices of a category. Each server-facing method first resolves the server
 * through _dataService and then builds a FENROBEXRequest with a new Guid and the root server's
 * session ID. It adds one or more records to that request, sends it through _communicationService
 * and turns the response records into a PQZStatus. Most methods catch exceptions and report them
 * as Server_Communication_WrongResponse instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Data.LineDiagram.Utils;

namespace FENROBEX.Client.CoreModule.Services
{
    public partial class ConfigurationService : IConfigurationService
    {

        /// <summary>
        /// Sends one request per server key and awaits them all together with Task.WhenAll, so the
        /// results come back in the order the dictionary is enumerated. GetParametersOfComponents
        /// catches its own exceptions, so a failing server gives a container carrying a bad status
        /// and does not fault the other servers. An empty dictionary yields an empty array.
        /// </summary>
        public async Task<IEnumerable<ObjectConfigurationContainer<ServerCompositeKey, IEnumerable<ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>>>>>
            GetInstantParametersOfComponents(Dictionary<ServerCompositeKey, IEnumerable<Guid>> serversAndComponents)
        {
            var result = await Task.WhenAll(MergerComponentsUnderTheSameRootServers(serversAndComponents).Select(serv => GetParametersOfComponents(serv.Key, serv.Value)).ToArray());

            return result;
        }

        /// <summary>
        /// Returns the given dictionary itself, so each key in it produces its own request.
        /// </summary>
        private Dictionary<ServerCompositeKey, IEnumerable<Guid>> MergerComponentsUnderTheSameRootServers
            (Dictionary<ServerCompositeKey, IEnumerable<Guid>> serversAndComponents)
        {
            return serversAndComponents;
        }

        /// <summary>
        /// Packs every component guid into a single request, one GetDeviceConfiguration_Instant
        /// record each, so three guids become three records in one round trip. An unknown server, a
        /// non-OK transport status or any exception yields a container for the server key with a
        /// null component list.
        /// </summary>
        private async Task<ObjectConfigurationContainer<ServerCompositeKey, IEnumerable<ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>>>>
            GetParametersOfComponents(ServerCompositeKey serverKey, IEnumerable<Guid> components)
        {
            try
            {
                Server server = _dataService.GetServer(serverKey);

                if (server == null)
                {
                    return new ObjectConfigurationContainer<ServerCompositeKey, IEnumerable<ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>>>(serverKey, PQZStatus.Server_Communication_WrongResponse, null);
                }

                // The session ID is taken from the root server, even when serverKey names a server
                // below it.
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                foreach (Guid component in components)
                {
                    OperationRequestRecord rec = new OperationRequestRecord(component, OperationType.GetDeviceConfiguration_Instant, null);
                    request.AddRecord(rec);
                }
                // This request goes to the server's own URL, while the other requests in this file
                // are posted to server.RootServer.URL.
                var responseAndStatus = await _communicationService.RequestAsync(request, server.URL);
                if (responseAndStatus.ResponseStatus != PQZStatus.OK)
                {
                    return new ObjectConfigurationContainer<ServerCompositeKey, IEnumerable<ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>>>(serverKey, responseAndStatus.ResponseStatus, null);
                }
                List<ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>> parametersOfComponents = new List<ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>>();
                // Every response record becomes one entry, error records included, so a component
                // that failed is reported through its own status while the server-level status
                // stays OK.
                foreach (FENROBEXRecordBase rec in responseAndStatus.Response.GetRecords())
                {
                    var configurationOfRecord = ParseComponentResponse(rec);
                    parametersOfComponents.Add(configurationOfRecord);
                }

                return new ObjectConfigurationContainer<ServerCompositeKey, IEnumerable<ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>>>(serverKey, responseAndStatus.ResponseStatus, parametersOfComponents);

            }
            catch (Exception ex)
            {
                // Logging at low priority and returning a status instead of throwing keeps the
                // Task.WhenAll in GetInstantParametersOfComponents from faulting.
                _logger.Log("ConfigurationService.GetParametersOfComponents: " + ex.Message, Category.Exception, Priority.Low);

                return new ObjectConfigurationContainer<ServerCompositeKey, IEnumerable<ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>>>(serverKey, PQZStatus.Server_Communication_WrongResponse, null);

            }

        }

        /// <summary>
        /// Maps an ErrorRecord to its status with no configuration, and an OperationResponseRecord
        /// to its status and configuration result. Any other record type is reported as
        /// WrongResponse. The object ID of the record is used as the container key in every case.
        /// </summary>
        private ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer> ParseComponentResponse(FENROBEXRecordBase rec)
        {
            if (rec is ErrorRecord)
            {
                ErrorRecord errorRec = rec as ErrorRecord;
                return new ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>(rec.ObjectID.Value, errorRec.Status, null);
            }
            else
                if (rec is OperationResponseRecord)
            {
                OperationResponseRecord responseRec = rec as OperationResponseRecord;
                return new ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>(responseRec.ObjectID.Value, responseRec.Status,
                     responseRec.OperationConfigurationResult);

            }
            //Defult state
            return new ObjectConfigurationContainer<Guid, ConfigurationParameterAndValueContainer>(rec.ObjectID.Value, PQZStatus.Server_Communication_WrongResponse, null);
        }

        /// <summary>
        /// A single code can expand into several parameters through the split factory. A code that
        /// throws is logged and skipped, and the remaining codes are still processed.
        /// </summary>
        private List<MeasurementParameterBase> ProduceMeasurmentParametersFromStringArray(IEnumerable<string> parameterCodes)
        {
            List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>();
            foreach (string paramCode in parameterCodes)
            {
                try
                {
                    parameters.AddRange(MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(paramCode));
                }
                catch (Exception ex)
                {

                    UILoggerUtils.LogException(ex, false);
                }
            }
            return parameters;
        }

        /// <summary>
        /// Sends no request to the server. It only checks that the server is known and then
        /// publishes RemoveComponentFromElectricalDiagramEvent, returning OK once the event is
        /// published. An unknown server returns CantFindActiveDevice, whereas the coordinate
        /// methods below return Err_NoDataOrDeletedSinceLastLookup in that case.
        /// </summary>
        public PQZStatus RemoveComponentElectricDiagram(ServerCompositeKey serverCompositeKey, Guid componentGuid)
        {
            PQZStatus retVal = PQZStatus.OK;

            Server server = _dataService.GetServer(serverCompositeKey);
            if (server == null)
            {
                _logger.Log("Server " + serverCompositeKey + " does not exist", Category.Debug, Priority.Medium);
                return PQZStatus.CantFindActiveDevice;
            }

            // This so that the client will identify the need for the server to update via the microsoft Event 
            _eventAggregator.GetEvent<RemoveComponentFromElectricalDiagramEvent>().Publish(new RemoveComponentFromMapArgs(serverCompositeKey, componentGuid));

            return retVal;
        }

        /// <summary>
        /// Removes one diagram by sending the component's complete remaining set of line-diagram
        /// locations as LineDiagramParameter. For example, a component placed on diagrams A and B,
        /// with A removed, gets only B's (X, Y) written. If lineDiagramID is absent, Remove does
        /// nothing and the unchanged set is sent.
        /// </summary>
        public PQZStatus RemoveComponetLineDiagramCoordinates(ServerCompositeKey serverCompositeKey, Guid componentGuid, Guid lineDiagramID)
        {
            PQZStatus retVal = PQZStatus.OK;
            Server server = _dataService.GetServer(serverCompositeKey);
            if (server == null)
            {
                _logger.Log("Server " + serverCompositeKey + " does not exist", Category.Debug, Priority.Medium);
                return PQZStatus.Err_NoDataOrDeletedSinceLastLookup;
            }
            try
            {
                Dictionary<Guid, LineDiagramLocation> lineDiagramLocations = new Dictionary<Guid, LineDiagramLocation>();
                Component component;
                // The component must already be cached on the local server object. Otherwise the
                // method returns WrongResponse without sending anything.
                if (server.TryGetComponent(componentGuid, out component))
                {
                    lineDiagramLocations = component.GetLineDiagramLocations();
                }
                else
                {
                    return PQZStatus.Server_Communication_WrongResponse;
                }

                lineDiagramLocations.Remove(lineDiagramID);

                Dictionary<Guid, Tuple<double, double>> locations = new Dictionary<Guid, Tuple<double, double>>();

                foreach (KeyValuePair<Guid, LineDiagramLocation> pair in lineDiagramLocations)
                {
                    locations[pair.Key] = new Tuple<double, double>(pair.Value.LocationX, pair.Value.LocationY);
                }

                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                ConfigurationParameterAndValueContainer conf = new ConfigurationParameterAndValueContainer();

                string configurationString = ComponentLineDiagramXMLUtility.WriteComponentLocations(locations, true);
                conf.AddParamWithValue(StandardConfigurationEnum.LineDiagramParameter, configurationString);

                SetInstantConfigurationRecord rec = new SetInstantConfigurationRecord(componentGuid, conf);
                request.AddRecord(rec);

                // This is a synchronous request, so the caller blocks until the server answers.
                var responseAndStatus = _communicationService.Request(request, server.RootServer.URL);
                if (responseAndStatus.ResponseStatus == PQZStatus.OK)
                {
                    // Only the first record is read, because exactly one record was sent.
                    FENROBEXRecordBase baseResponseRec = responseAndStatus.Response.GetRecord(0);
                    if (baseResponseRec is ErrorRecord)
                    {
                        retVal = (baseResponseRec as ErrorRecord).Status;
                    }
                    else
                    {
                        // If the record is neither an ErrorRecord nor an
                        // InstantConfigurationRecord, confRec is null, and the following access
                        // throws into the catch below, which returns WrongResponse.
                        InstantConfigurationRecord confRec = baseResponseRec as InstantConfigurationRecord;
                        if (confRec.Configuration != null)
                        {
                            // First() throws on an empty parameter list, and that exception also
                            // ends in the catch as WrongResponse. The null check that follows only
                            // handles a null first element.
                            var parameter = confRec.Configuration.GetAllConfigurationsParameterAndValues().First();
                            if (parameter != null)
                            {
                                retVal = parameter.Status;
                            }
                            else
                            {
                                retVal = PQZStatus.Server_Communication_WrongResponse;
                            }
                        }
                        else
                        {
                            retVal = PQZStatus.Server_Communication_WrongResponse;
                        }
                    }
                }
                else
                {
                    retVal = PQZStatus.Server_Communication_WrongResponse;
                }
            }
            catch (Exception ex)
            {
                retVal = PQZStatus.Server_Communication_WrongResponse;
                UILoggerUtils.LogException(ex, false);
            }

            return retVal;
        }

        /// <summary>
        /// Clears the geographic location on the server. The locally cached component is reset to
        /// ComponentLocation.Empty only after the server reports OK for the parameter, so the cache
        /// is never cleared when the server rejected the change. Building the request happens
        /// outside the try block, and only the exchange with the server is guarded.
        /// </summary>
        public PQZStatus RemoveComponetGeographicCoordinates(ServerCompositeKey serverCompositeKey, Guid componentID)
        {
            Server server = _dataService.GetServer(serverCompositeKey);
            if (server == null)
            {
                _logger.Log("Server " + serverCompositeKey + " does not exist", Category.Debug, Priority.Medium);
                return PQZStatus.Err_NoDataOrDeletedSinceLastLookup;
            }

            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

            var retVal = PQZStatus.OK;
            ConfigurationParameterAndValueContainer conf = new ConfigurationParameterAndValueContainer();

            // A GeoPoint of two NaN values is what gets written to the server to clear the
            // location.
            conf.AddParamWithValue(StandardConfigurationEnum.GeoPoint, new ListValuesContainer<double>(new List<double> { double.NaN, double.NaN }));

            SetInstantConfigurationRecord rec = new SetInstantConfigurationRecord(componentID, conf);
            request.AddRecord(rec);
            try
            {
                var responseAndStatus = _communicationService.Request(request, server.RootServer.URL);
                if (responseAndStatus.ResponseStatus == PQZStatus.OK)
                {
                    FENROBEXRecordBase baseResponseRec = responseAndStatus.Response.GetRecord(0);
                    if (baseResponseRec is ErrorRecord)
                    {
                        retVal = (baseResponseRec as ErrorRecord).Status;
                    }
                    else
                    {
                        InstantConfigurationRecord confRec = baseResponseRec as InstantConfigurationRecord;
                        if (confRec.Configuration != null)
                        {
                            var parameter = confRec.Configuration.GetAllConfigurationsParameterAndValues().First();
                            if (parameter != null)
                            {
                                Component component;
                                if (parameter.Status == PQZStatus.OK)
                                {
                                    // If the component is not cached locally, nothing is reset,
                                    // but the server's status is still returned.
                                    if (server.TryGetComponent(componentID, out component))
                                    {
                                        component.SetGeographicLocation(ComponentLocation.Empty);
                                    }
                                }
                                retVal = parameter.Status;
                            }
                            else
                            {
                                retVal = PQZStatus.Server_Communication_WrongResponse;
                            }
                        }
                        else
                        {
                            retVal = PQZStatus.Server_Communication_WrongResponse;
                        }
                    }
                }
                else
                {
                    retVal = PQZStatus.Server_Communication_WrongResponse;
                }
            }
            catch (Exception ex)
            {
                retVal = PQZStatus.Server_Communication_WrongResponse;
                UILoggerUtils.LogException(ex, false);
            }

            return retVal;
        }

        /// <summary>
        /// The server refresh runs first, and the tag refresh runs only if the server can still be
        /// resolved afterwards. Exceptions from either step are logged and not rethrown.
        /// </summary>
        public void InvokeRefreshOfServer(ServerCompositeKey serverKey)
        {
            try
            {
                _dataService.InvokeServerRefresh(serverKey);
                var theServer = _dataService.GetServer(serverKey);
                if (theServer != null)
                {
                    _dataService.InvokeTagRefresh(theServer);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Asks the server, with a record addressed to server.ID, for its components of the
        /// category passed as BaseComponentTypeGuid. On success it returns the operation's
        /// configuration result together with the record's status. An unknown server, a null record
        /// or an exception gives a null result with WrongResponse, while transport and error-record
        /// statuses are passed through as they are.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> GetListOfDevicesAsync(ServerCompositeKey serverKey, string deviceType)
        {
            try
            {
                Server server = _dataService.GetServer(serverKey);
                if (server == null)
                {
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Server_Communication_WrongResponse);
                }

                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                ConfigurationParameterAndValueContainer conf = new ConfigurationParameterAndValueContainer();
                conf.AddParamWithValue(StandardConfigurationEnum.BaseComponentTypeGuid, deviceType);
                OperationRequestRecord rec = new OperationRequestRecord(server.ID, OperationType.GetListOfComponentsInGivenCategory, conf);
                request.AddRecord(rec);

                var responseAndStatus = await _communicationService.RequestAsync(request, server.RootServer.URL);
                if (responseAndStatus.ResponseStatus != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, responseAndStatus.ResponseStatus);
                }

                FENROBEXRecordBase baseRecord = responseAndStatus.Response.GetRecord(0);
                if (baseRecord == null)
                {
                    _logger.Log("ConfigurationService.GetListOfDevicesAsync: Record is null", Category.Exception, Priority.Low);
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Server_Communication_WrongResponse);
                }
                else if (baseRecord is ErrorRecord)
                {
                    ErrorRecord errorRec = baseRecord as ErrorRecord;
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, errorRec.Status);
                }

                // A record of any other type leaves responseRec null, and the next line then
                // throws into the catch, which returns WrongResponse.
                OperationResponseRecord responseRec = baseRecord as OperationResponseRecord;

                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(responseRec.OperationConfigurationResult, responseRec.Status);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.Server_Communication_WrongResponse);
            }
        }
    }
}

/*
 * Saves component coordinates to servers. For each server key it looks up the server through the
 * data service and builds one FENROBEXRequest on that server's session. The geographic save adds
 * one SetInstantConfigurationRecord per component and the line diagram save adds one per diagram;
 * the request then goes to the server URL through the communication service. On an OK response the
 * geographic save also updates the cached components and publishes ComponentsLocationChangedEvent.
 * Both saves return a PQZStatus and turn any exception into WCF_GENERAL_ERROR.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LineDiagram.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace FENROBEX.Client.OverviewModule.Services
{
    /// <summary>
    /// The Shared creation policy makes MEF give the same instance to every importer of
    /// IOverviewService.
    /// </summary>
    [Export(typeof(IOverviewService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class OverviewService:IOverviewService
    {
        private readonly ICommunicationService _communicationService;
        private readonly IDataService _dataService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IMapProviderService _mapProviderService;
        private ILoggerFacade _logger;

        /// <summary>
        /// MEF supplies all five services when it composes this part.
        /// </summary>
        [ImportingConstructor]
        public OverviewService(IEventAggregator eventAggregator, ICommunicationService communicationService, ILoggerFacade logger, IDataService dataService, IMapProviderService mapProviderService)
        {

            _communicationService = communicationService;
            _dataService = dataService;
            _eventAggregator = eventAggregator;
            _mapProviderService = mapProviderService;
            _logger = logger;
        }

        /// <summary>
        /// Saves latitude and longitude pairs per server. On an OK response it applies them to the
        /// in-memory components and publishes the change; otherwise it returns the server's status.
        /// </summary>
        public PQZStatus SaveGeoMapComponentsCoordinates(Dictionary<ServerCompositeKey, List<Tuple<Guid, ComponentLocation>>> componentLocations)
        {
            try
            {
                foreach (var serverdata in componentLocations)
                {
                    // Keys for which the data service returns null are skipped without error.
                    var server = _dataService.GetServer(serverdata.Key);

                    if(server!=null)
                    {

                        // A new Guid identifies this request, which is tied to the root server's
                        // session ID.
                        var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                        List<Tuple<Guid, ComponentLocation, ServerCompositeKey>> listofcomponentlocationswithserverKey = new List<Tuple<Guid, ComponentLocation, ServerCompositeKey>>();

                        foreach (var location in serverdata.Value)
                        {

                            var config = new ConfigurationParameterAndValueContainer();
                            // Coordinates are stored as a two-item list with latitude first, so a
                            // location at 45.1, 7.6 becomes [45.1, 7.6].
                            config.AddParamWithValue(StandardConfigurationEnum.PROCESS_DIAGRAM_COMPONENTS_COORDINATES, new ListValuesContainer<double>(new List<double>() { location.Item2.Latitude, location.Item2.Longitude }));

                            var updRecord = new SetInstantConfigurationRecord(location.Item1, config);
                            request.AddRecord(updRecord);
                            // Keeps each ID, location and server key so the same data can update
                            // local components and fill the event once the request succeeds.
                            listofcomponentlocationswithserverKey.Add(new Tuple<Guid, ComponentLocation, ServerCompositeKey>(location.Item1, location.Item2, serverdata.Key));
                        }

                        var ev = new ComponentsLocationChangedArgs(listofcomponentlocationswithserverKey);

                        // All records for this server travel in this one request to the root
                        // server URL.
                        var result = _communicationService.Request(request, server.RootServer.URL);

                        // Local components change only after the server accepts the batch, so a
                        // failed save leaves the client's locations unchanged.
                        if (result.ResponseStatus == PQZStatus.OK)
                        {
                            foreach(var item in listofcomponentlocationswithserverKey)
                            {
                                Component component;
                                // Components not found in the server's cache are skipped; their
                                // coordinates were still sent to the server.
                                if (server.TryGetComponent(item.Item1, out component))
                                {
                                    component.SetGeographicLocation(item.Item2);
                                }
                            }

                            _eventAggregator.GetEvent<ComponentsLocationChangedEvent>().Publish(ev);
                            // Both branches return, so only the first entry whose server is found
                            // is sent; later server keys in the dictionary are not reached in this
                            // call.
                            return PQZStatus.OK;
                        }
                        else
                        {
                            return result.ResponseStatus;
                        }

                    }
                }
            }
            catch(Exception ex)
            {
                // An exception from the lookup, from building the request or from the call is
                // logged and reported as WCF_GENERAL_ERROR.
                ex.LogException();
                return PQZStatus.WCF_GENERAL_ERROR;
            }

            // Reached when the dictionary is empty or no key resolves to a server; both cases
            // return OK.
            return PQZStatus.OK;

        }


        /// <summary>
        /// Saves component positions for each line diagram of a server as one configuration record
        /// per diagram. As with the geographic save, the first server that is found decides the
        /// returned status.
        /// </summary>
        public PQZStatus SaveLineDiagramComponentsCoordinates(Dictionary<ServerCompositeKey, Dictionary<Guid, Dictionary<Guid, LineDiagramLocation>>> componentLocationsOnLineDiagrams)
        {
            try
            {
                foreach (var serverdata in componentLocationsOnLineDiagrams)
                {
                    var server = _dataService.GetServer(serverdata.Key);

                    if (server != null)
                    {


                        var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                        Dictionary<Guid, LineDiagramLocation> updatedLocation = new Dictionary<Guid, LineDiagramLocation>();

                        // Each outer key here is a diagram ID, and its inner dictionary maps
                        // component IDs to their locations on that diagram.
                        foreach (var llocation in serverdata.Value)//cycle for images
                        {
                            // The helper also writes changed locations into updatedLocation, which
                            // all diagrams of this server share.
                            var updateConf = CreateUpdateLineDiagramPerComponentRecord(llocation, ref updatedLocation);
                            request.AddRecord(updateConf);
                        }

                        var result = _communicationService.Request(request, server.RootServer.URL);

                        if (result.ResponseStatus == PQZStatus.OK)
                        {
                            var ev = new ComponentsLineDiagramLocationChangedArgs(updatedLocation) { Server = serverdata.Key };

                           

                            return PQZStatus.OK;
                        }
                        else
                        {
                            return result.ResponseStatus;
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogException();
                // An exception is logged and mapped to WCF_GENERAL_ERROR, the same as in the
                // geographic save.
                return PQZStatus.WCF_GENERAL_ERROR;
            }
            return PQZStatus.OK;
        }

        /// <summary>
        /// Builds one record aimed at the diagram ID, whose value is XML listing each component's X
        /// and Y on that diagram.
        /// </summary>
        private static SetInstantConfigurationRecord CreateUpdateLineDiagramPerComponentRecord(KeyValuePair<Guid, Dictionary<Guid, LineDiagramLocation>> item, ref Dictionary<Guid, LineDiagramLocation> updatedLocation)
        {
            Dictionary<Guid, Tuple<double, double>> updates = new Dictionary<Guid, Tuple<double, double>>();

            var diagramID = item.Key;
            foreach (var componentLocation in item.Value)
            {
                var componentID = componentLocation.Key;
                var componentData = componentLocation.Value;

                // Only changed entries go into updatedLocation, keyed by diagram ID. With several
                // changed components on one diagram, the last one visited is the value kept.
                if (componentData.IsChanged)
                {
                    updatedLocation[diagramID] = componentData;

                }

                // Each component is written whether IsChanged is set or not. For example, A at
                // (10, 20) and B at (30, 40) both appear even if only A moved.
                updates[componentID] = new Tuple<double, double>(componentData.LocationX, componentData.LocationY);
            }

            // ComponentLineDiagramXMLUtility serializes the component ID to (X, Y) map into the
            // XML value.
            var xmlVal = ComponentLineDiagramXMLUtility.WriteComponentLocations(updates, true);

            var config = new ConfigurationParameterAndValueContainer();
            config.AddParamWithValue(StandardConfigurationEnum.COMPONENT_LOCATION_ON_LINE_DIAGRAM_COLLECTION, xmlVal);

            // The record is addressed to the diagram rather than to the components, under
            // COMPONENT_LOCATION_ON_LINE_DIAGRAM_COLLECTION.
            var updRecordForImage = new SetInstantConfigurationRecord(diagramID, config);
            return updRecordForImage;
        }

    }
}

/*
 * Loads and adds power-quality component settings on a server by exchanging request and response
 * records. AddComponentAsync adds a component. When the server answers with an invalid
 * certificate, it asks subscribers of a certificate validation event for approval, reports the
 * acceptance and retries the add once. GetPQComponentConfigurations sends one batch holding a
 * record for each component plus a trailing server record and fills each component's container
 * from the replies. It then sends follow-up batches for compliance configurations and, when only
 * one component is requested, for energy feeder settings. Records in a response are matched to
 * records in the request by position, so the order in which records are added matters.
 * GetUnitTypesAsync fetches the unit type list and reports it through a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events.CertificateValidation;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Network.Certificate;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using System.Threading;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using System.ComponentModel.Composition;
using FENROBEX.PQZxml;
using FENROBEX.Data.Configurations.ElectricalMapping;

namespace FENROBEX.Client.CoreModule.Services
{
    public partial class ConfigurationService : IConfigurationService
    {
         /// <summary>
         /// Returns the data service result unchanged unless its status is InvalidCertificate and
         /// the response carries a certificate string. In that case the result is either the
         /// retried add or an empty container carrying the failed status of the certificate
         /// acceptance operation. When no subscriber approves the certificate, the
         /// InvalidCertificate result is returned as it came.
         /// </summary>
         public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> AddComponentAsync(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer componentConfiguration)
         {
             FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> resObject = await _dataService.AddComponentAsync(serverKey, componentConfiguration);
             string certString;
             if (resObject.ResponseStatus == Data.Common.PQZStatus.InvalidCertificate)
             {
                 if (resObject.Response.TryGetConfigurationValue<string>(StandardConfigurationEnum.Certificate, out certString))
                 {
                     CertificateObj certObj = CertificateUtility.GetCertificateFromFullString(certString);

                     CertificateValidationArgs args = new CertificateValidationArgs { CertificateObj = certObj };
                     // Approved is read right after Publish returns, so only a subscriber that
                     // sets it during the publish call can approve the certificate.
                     _eventAggregator.GetEvent<CertificateValidationEvent>().Publish(args);

                     if (args.Approved)
                     {
                         ConfigurationParameterAndValueContainer acceptParam = new ConfigurationParameterAndValueContainer();
                         acceptParam.AddParamWithValue(StandardConfigurationEnum.Certificate, certString);
                         Server server = GetServer(serverKey);
                         // The same certificate string is sent back to the server as a
                         // CertificateAccepted operation before the add is attempted again.
                         var resOfCommand = await SendOperation(server.GetServerCompositeKey(), Data.RecordsContainer.OperationType.CertificateAccepted, acceptParam);
                         if (resOfCommand.Item1 == Data.Common.PQZStatus.OK)
                         {
                             // The add is retried only once. If the server still reports
                             // InvalidCertificate, this second result is returned without another
                             // validation round.
                             resObject = await _dataService.AddComponentAsync(serverKey, componentConfiguration);
                         }
                         else
                         {
                             resObject = new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(new ConfigurationParameterAndValueContainer(), resOfCommand.Item1);
                         }

                     }
                 }
             }

             return resObject;
         }


        /// <summary>
        /// Despite its name, this method returns at once and reports through callback. The callback
        /// receives the unit type list with OK, or null with a failure status. It throws
        /// ArgumentException when the data service does not know the server key.
        /// </summary>
        public void GetUnitTypesAsync(ServerCompositeKey serverKey, Action<IEnumerable<string>, Data.Common.PQZStatus> callback)
        {
            Server server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                throw new ArgumentException("Server is not exist");
            }

            // The request holds a single record, so its reply is read at index 0.
            int recordID = 0;
            ConfigurationParameterBase cpb = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_UNIT_TYPES);
            GetInstantConfigurationRecord getInstantConfigurationRecord = new GetInstantConfigurationRecord
                (server.ID, new List<ConfigurationParameterBase> { cpb });

            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            request.AddRecord(getInstantConfigurationRecord);

            _communicationService.RequestAsync(request,
                                               server.RootServer.URL,
                                               delegate (FENROBEXResponse resp, Guid id, object state, Data.Common.PQZStatus status)
                                               {
                                                   // A transport failure passes the request status to
                                                   // the callback, while an ErrorRecord passes its own
                                                   // status.
                                                   if (status == Data.Common.PQZStatus.OK)
                                                   {
                                                       FENROBEXRecordBase fenrobexRecord = resp.GetRecord(recordID);
                                                       if (fenrobexRecord is ErrorRecord)

                                                       {
                                                           callback(null, (fenrobexRecord as ErrorRecord).Status);
                                                       }
                                                       else
                                                       {
                                                           if (resp.GetRecord(recordID) is InstantConfigurationRecord)
                                                           {
                                                               InstantConfigurationRecord record = resp.GetRecord(recordID) as InstantConfigurationRecord;
                                                               // A missing, empty or unreadable configuration, or a
                                                               // reply of another record type, is reported as
                                                               // NotSupported rather than as an error.
                                                               if (record != null && record.Configuration != null && record.Configuration.Count > 0)
                                                               {
                                                                   ListValuesContainer<string> lvc;

                                                                   if (record.Configuration.TryGetConfigurationValue(cpb, out lvc))
                                                                   {
                                                                       callback(lvc, status);
                                                                   }
                                                                   else
                                                                   {
                                                                       callback(null, Data.Common.PQZStatus.NotSupported);
                                                                   }
                                                               }
                                                               else
                                                               {
                                                                   callback(null, Data.Common.PQZStatus.NotSupported);
                                                               }
                                                           }
                                                           else
                                                           {
                                                               callback(null, Data.Common.PQZStatus.NotSupported);
                                                           }
                                                       }
                                                   }
                                                   else
                                                   {
                                                       callback(null, status);
                                                   }
                                               },
                                               server,
                                               null);
        }


 
        /// <summary>
        /// Fills componentsResultObjects in place for the requested IDs and returns OK once the
        /// main request succeeds, even if the compliance or energy follow-ups fail. Only
        /// cancellation, a missing or never connected server, or a failed main request return
        /// another status. Components whose IDs are not keys of componentsResultObjects are still
        /// queried, but their replies are dropped.
        /// </summary>
        public async Task<Data.Common.PQZStatus> GetPQComponentConfigurations(ServerCompositeKey serverKey,
                                                                            IDictionary<Guid, ComponentConfigurationContainer> componentsResultObjects,
                                                                            IEnumerable<Guid> componentsIDS, CancellationToken cToken)
        {
            Server server = _dataService.GetServer(serverKey);

            if (server == null || server.ConnectionState == Client.Infrastructers.Enums.ConnectionState.NeverConnected)
            {
                // A server that has never connected is reported as NotSupported without sending
                // any request.
                return Data.Common.PQZStatus.NotSupported;
            }


            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

            // Component records come first, in the order of componentsIDS. For example, IDs A and
            // B become records 0 and 1.
            foreach (Guid componentID in componentsIDS)
            {
                GetInstantConfigurationRecord rec = CreatePQComponentRequest(componentID);
                {
                    req.AddRecord(rec);
                }
            }

            if (cToken.IsCancellationRequested)
            {
                return Data.Common.PQZStatus.Cancelled;
            }

            // The server record is appended last and becomes index 2 in the A and B example. The
            // parsing below relies on the response keeping this position.
            CreateServerPQRequest(server, req);


            if (cToken.IsCancellationRequested)
            {
                return Data.Common.PQZStatus.Cancelled;
            }
            // cToken is also passed to the request, and cancellation is checked again after the
            // request completes.
            var mainRequestPair = await _communicationService.RequestAsync(req, server.RootServer.URL, cToken, null, true, "Get PQ Compliance and Events");

            if (cToken.IsCancellationRequested)
            {
                return Data.Common.PQZStatus.Cancelled;
            }

            // A failed main request returns its status before any container is touched.
            if (mainRequestPair.ResponseStatus != Data.Common.PQZStatus.OK)
            {
                return mainRequestPair.ResponseStatus;
            }

            //Parse Main procedure
            var List = new List<FENROBEXRecordBase>();
            // This copy of the response records is used only to reach the last one, the server
            // record.
            List.AddRange(mainRequestPair.Response.GetRecords());


            Dictionary<Tuple<Guid, int>, string> complincesPerComponentMap = new Dictionary<Tuple<Guid, int>, string>();
            var complianceConfigurationRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

            // The loop stops one short of RecordsCount so the trailing server record is not
            // treated as a component. With three records, only indices 0 and 1 are visited.
            for (int i = 0; i < mainRequestPair.Response.RecordsCount - 1; i++)
            {
                if (cToken.IsCancellationRequested)
                {
                    return Data.Common.PQZStatus.Cancelled;
                }

                var rec = mainRequestPair.Response.GetRecord(i);

                // ErrorRecord replies, records without an ObjectID and IDs with no container are
                // skipped silently.
                if (!(rec is ErrorRecord) && rec is InstantConfigurationRecord)
                {
                    ComponentConfigurationContainer container;
                    if (rec.ObjectID.HasValue && componentsResultObjects.TryGetValue(rec.ObjectID.Value, out container))
                    {
                        try
                        {
                            InstantConfigurationRecord iRec = rec as InstantConfigurationRecord;
                            SetPQConfigurations(complincesPerComponentMap, complianceConfigurationRequest, rec, container, iRec);
                            
                        }
                        catch (Exception ex)
                        {
                            // A failure while parsing one component is logged, and the loop moves
                            // on to the next component.
                            UILoggerUtils.LogException(ex, false);
                        }
                    }
                }
            }

            // Server-wide event data is read from the last response record.
            var supportedEvents = TryGetEventsSupportedOnServer(List.Last());
            if (supportedEvents != null && componentsResultObjects.Count > 0)
            {
                // Server event settings are stored only on the first container enumerated, not on
                // every component.
                var cmc = componentsResultObjects.First().Value;
                cmc.EventConfigurations = SetEventConfigurations(List.Last());

                if (cmc.EventsCodesRunningOnServer == null)
                {
                    cmc.EventsCodesRunningOnServer = new Dictionary<int, string>();
                }

                foreach (var t in supportedEvents)
                {
                    // Events aggregated PerCurve are left out. For the rest, Item1 is the key and
                    // Item2 the stored value. A repeated code overwrites the earlier entry, and
                    // keys left from earlier calls are kept.
                    if (t.Item4 != AggregationEnum.PerCurve)
                    {
                        cmc.EventsCodesRunningOnServer[t.Item1] = t.Item2;
                    }
                }
                
            }

            // SetPQConfigurations filled this compliance batch during the loop. The batch is
            // skipped when no component listed compliance types, and its failure status is not
            // returned.
            if (complianceConfigurationRequest.RecordsCount > 0)
            {
                var res = await _communicationService.RequestAsync(complianceConfigurationRequest, server.RootServer.URL, cToken
                                   , null, true, "PQ get compliance configurations");

                if (res.ResponseStatus == Data.Common.PQZStatus.OK)
                {
                    ParseComplianceConfigurationRequest(res.Response, complincesPerComponentMap, componentsResultObjects);
                }

            }

            // Energy feeder settings are fetched only when exactly one component was requested.
            // componentsIDS is enumerated again here and below, so it must yield the same sequence
            // each time.
            if (componentsIDS.Count() == 1)
            {
                FENROBEXRequest req2 = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                GetInstantConfigurationRecord rec2 = new GetInstantConfigurationRecord(componentsIDS.First(), new List<ConfigurationParameterBase> { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ENERGY_FEEDER_CONFIGURATIONS) });
                { 
                    req2.AddRecord(rec2);
                }
                
                // This lookup passes false where the other requests pass true, and it sends no
                // description text.
                var res2 = await _communicationService.RequestAsync(req2, server.RootServer.URL, cToken
                                   , null, false);
                if (res2.ResponseStatus == Data.Common.PQZStatus.OK)
                {
                    if (res2.Response.GetRecord(0) is InstantConfigurationRecord)
                    {
                        string energyFeederConfiguration;
                        // An absent or empty feeder configuration ends the method with OK and
                        // leaves EnergySettings untouched.
                        if ((res2.Response.GetRecord(0) as InstantConfigurationRecord).Configuration.TryGetConfigurationValue< string>(StandardConfigurationEnum.ENERGY_FEEDER_CONFIGURATIONS, out energyFeederConfiguration) && !String.IsNullOrEmpty(energyFeederConfiguration) )
                        {
                            SystemElectricalMap systemElectricalMap = new SystemElectricalMap(energyFeederConfiguration);

                            List<ConfigurationParameterBase> instantCPBs = new List<ConfigurationParameterBase>();
                            var availableFeeders = systemElectricalMap.GetAvailableFeeders();
                            // Each feeder adds three parameters, so two feeders give six
                            // parameters in one record.
                            if (availableFeeders.Count() > 0)
                            {
                                foreach (var feeder in availableFeeders)
                                {


                                    instantCPBs.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.NETWORK_FEEDER_ADD_SUB_ACTIVE_POWER, FENROBEXType.REAL4, feeder, false));
                                    instantCPBs.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.NETWORK_FEEDER_ADD_SUB_ACTIVE_ENERGY, FENROBEXType.Int16, feeder, false));
                                    instantCPBs.Add(new NetworkFeederConfiguration(StandardConfigurationEnum.NETWORK_FEEDER_ADD_SUB_REACTIVE_ENERGY, FENROBEXType.INT4, feeder, false));
                                }

                                // req2 is rebuilt rather than extended, so the feeder request
                                // holds one record, which is read back at index 0.
                                req2 = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                                req2.AddRecord(new GetInstantConfigurationRecord(componentsIDS.First(), instantCPBs));


                                res2 = await _communicationService.RequestAsync(req2, server.RootServer.URL, cToken
                                                   , null, true, "PQ Energy settings");


                                if (res2.ResponseStatus == Data.Common.PQZStatus.OK)
                                {
                                    if (res2.Response.GetRecord(0) is InstantConfigurationRecord)
                                    {
                                        // The indexer is used here rather than TryGetValue, so the
                                        // single requested ID must be a key of
                                        // componentsResultObjects.
                                        componentsResultObjects[componentsIDS.First()].EnergySettings = (res2.Response.GetRecord(0) as InstantConfigurationRecord).Configuration;
                                    }
                                }
                            }
                        }
                    }

                }
            }
            return Data.Common.PQZStatus.OK; ;
        }

        /// <summary>
        /// Fills one component's container from its reply and queues that component's compliance
        /// requests. The whole reply configuration replaces any earlier value under the
        /// PowerQuality key. rec.ObjectID must have a value, which the caller checks before
        /// calling.
        /// </summary>
        private void SetPQConfigurations(Dictionary<Tuple<Guid, int>, string> complincesPerComponentMap, FENROBEXRequest complianceConfigurationRequest, FENROBEXRecordBase rec
                                                    , ComponentConfigurationContainer container, InstantConfigurationRecord iRec)
        {
            Guid id = rec.ObjectID.Value;

            container.Configurations["PowerQuality"] = iRec.Configuration;

            container.SupportedMeasurementParameters = ParseSupportedParameters(iRec);
            CreateComplianceConfigurationRequest(complincesPerComponentMap, complianceConfigurationRequest, iRec, id);


            container.EventsRunningOnComponents = ParseRunningEventsOnComponent(iRec);
        }

        /// <summary>
        /// Returns the event configuration list parsed from the Event_Configuration string. It
        /// returns a new empty list when the record is not an InstantConfigurationRecord, has no
        /// configuration, or lacks that value.
        /// </summary>
        private List<EventConfigurationStruct> SetEventConfigurations(FENROBEXRecordBase record)
        {
            InstantConfigurationRecord iRecord = record as InstantConfigurationRecord;
            if (iRecord != null && iRecord.Configuration != null)
            {
                string eventConfigurationString;
                    if (iRecord.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.Event_Configuration, out eventConfigurationString))
                    {
                        return PQZxmlReader.ReadEventConfigurationStruct(eventConfigurationString);
                    }
                    else
                    {
                        return new List<EventConfigurationStruct>();
                    }


            }
            return new List<EventConfigurationStruct>();
        }

     

        /// <summary>
        /// Matches each map entry to the compliance response by record position. The key's Item1 is
        /// the component ID, the key's Item2 is the index in the compliance request, and the value
        /// is the compliance method name. Only OperationResponseRecord replies with OK status are
        /// stored, keyed by method name and replacing any earlier entry for that name. Because the
        /// try wraps the whole loop, an exception is logged and the remaining entries are
        /// abandoned.
        /// </summary>
        private void ParseComplianceConfigurationRequest(FENROBEXResponse fenroBexResponse, Dictionary<Tuple<Guid, int>, string> complincesPerComponentMap
                                                , IDictionary<Guid, ComponentConfigurationContainer> componentsResultObjects)
        {
            try
            {
                foreach (var cPerIndex in complincesPerComponentMap)
                {
                    var res = fenroBexResponse.GetRecord(cPerIndex.Key.Item2) as OperationResponseRecord;
                    ComponentConfigurationContainer container;
                    if (res != null && res.Status == Data.Common.PQZStatus.OK &&
                        componentsResultObjects.TryGetValue(cPerIndex.Key.Item1, out container))
                    {
                        // The dictionary is created only when missing, so a container reused
                        // across calls keeps its earlier compliance entries.
                        if (container.ComplianceConfigurations == null)
                        {
                            container.ComplianceConfigurations = new Dictionary<string, ConfigurationParameterAndValueContainer>();
                        }

                        container.ComplianceConfigurations[cPerIndex.Value] = res.OperationConfigurationResult;
                    }
                }

            }

            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }


        /// <summary>
        /// Appends one GetComplianceConfigurationsAndEventsID operation for each compliance type
        /// name of the component and records that record's index in the shared request. Indices run
        /// across components: a first component with two names gets 0 and 1, and the next
        /// component's first name gets 2. Returns the number of records added, or 0 when
        /// STD_COMPLIANCE_TYPES is absent.
        /// </summary>
        private static int CreateComplianceConfigurationRequest(Dictionary<Tuple<Guid, int>, string> complincesPerComponentMap, FENROBEXRequest complianceConfigurationRequest, InstantConfigurationRecord iRec, Guid componentID)
        {
            ListValuesContainer<string> lvc;
            int currentIndex = 0;
            if (iRec.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPLIANCE_TYPES,
                                                           out lvc))
            {
                foreach (string l in lvc)
                {
                    ConfigurationParameterAndValueContainer p = new ConfigurationParameterAndValueContainer();
                    p.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_METHODNAME, l);
                    complianceConfigurationRequest.AddRecord(new OperationRequestRecord(iRec.ObjectID,
                                                                                        Data.RecordsContainer.OperationType.GetComplianceConfigurationsAndEventsID,
                                                                                        p));
                    // RecordsCount - 1 is the position of the record just added, which
                    // ParseComplianceConfigurationRequest uses to find its reply.
                    complincesPerComponentMap[new Tuple<Guid, int>(componentID,
                                                                   complianceConfigurationRequest.RecordsCount - 1)] = l;
                    currentIndex++;
                }
            }
            return currentIndex;
        }

        /// <summary>
        /// Returns the parameters decoded from MEASUREMENT__SUPPORTED_PARAMETERS, or an empty list
        /// when that value is absent.
        /// </summary>
        private static List<ParameterOfUnit> ParseSupportedParameters(InstantConfigurationRecord iRec)
        {
            List<ParameterOfUnit> liParamsOfunit = new List<ParameterOfUnit>();
            string parametersSupport;
            if
                (iRec.Configuration.TryGetConfigurationValue(StandardConfigurationEnum.MEASUREMENT__SUPPORTED_PARAMETERS
                                                   , out parametersSupport))
            {
                var liParams = ParameterOfUnitUtils.ReadParameterOfUnits(parametersSupport);
                liParamsOfunit.AddRange(liParams);
            }

            return liParamsOfunit;
        }

        /// <summary>
        /// Appends the server-level record that asks for the server PQ configuration and the event
        /// configuration. GetPQComponentConfigurations calls this after adding all component
        /// records, so this record ends up last.
        /// </summary>
        private static void CreateServerPQRequest(Server server, FENROBEXRequest req)
        {
            List<ConfigurationParameterBase> cpbs = new List<ConfigurationParameterBase>();

            var cpb2 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PQ_Server_CONFIGURATION);
            cpbs.Add(cpb2);
            var cpb3 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Event_Configuration);
            cpbs.Add(cpb3);
            GetInstantConfigurationRecord rec = new GetInstantConfigurationRecord(server.ID, cpbs);
            {
                req.AddRecord(rec);
            }
        }
      
        /// <summary>
        /// Builds the per-component record asking for compliance types, compliance configurations,
        /// supported measurement parameters, events running on the unit and the
        /// Code_SWS_UPDATES_PROFILE value, in that order.
        /// </summary>
        private static GetInstantConfigurationRecord CreatePQComponentRequest(Guid componentID)
        {
            List<ConfigurationParameterBase> cpbs = new List<ConfigurationParameterBase>();

            var cpb1 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_COMPLIANCE_TYPES);
            var cpb2 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Compliance_Configurations);
            var cpb3 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EVENTS_RUNNING_ON_UNIT_FOR_PQ);
            var cpb5 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MEASUREMENT__SUPPORTED_PARAMETERS);
            var cpb4 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Event_Configuration);
            var cpb6 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Code_SWS_UPDATES_PROFILE);
           
            cpbs.Add(cpb1);
            cpbs.Add(cpb2);
            cpbs.Add(cpb5);
            cpbs.Add(cpb3);
            cpbs.Add(cpb6);
            return new GetInstantConfigurationRecord(componentID, cpbs);
        }
        /// <summary>
        /// Builds a component record that asks only for the supported measurement parameters.
        /// </summary>
        private static GetInstantConfigurationRecord CreateSupportedParametersComponentRequest(Guid componentID)
        {
            List<ConfigurationParameterBase> cpbs = new List<ConfigurationParameterBase>();

          
            var cpb5 = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.MEASUREMENT__SUPPORTED_PARAMETERS);
           
            cpbs.Add(cpb5);
            return new GetInstantConfigurationRecord(componentID, cpbs);
        }
    }
}

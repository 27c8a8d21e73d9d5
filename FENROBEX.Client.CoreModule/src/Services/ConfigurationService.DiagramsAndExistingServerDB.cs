/*
 * Sends configuration, diagram and database requests to a server and turns the replies into status
 * codes and payloads. Each method first looks up the server by key through _dataService. It then
 * builds a FENROBEXRequest with a fresh ID, a session ID and one record, and sends it with
 * _communicationService.RequestAsync to the root server's URL. Only the first record of each
 * response is read: an ErrorRecord becomes its own status, and the expected response record
 * becomes the payload. GetImageChunkAndAppendToMemory repeats this exchange with a growing offset
 * until the reported length has been received.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Common;
using System.ComponentModel.Composition;
using FENROBEX.Data.Common.Values;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.ElectricalDiagram;
using System.IO;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.ImageMap;
using FENROBEX.Security;

namespace FENROBEX.Client.CoreModule.Services
{
    /// <summary>
    /// class responsible for providing the configuration of the servers
    /// </summary>
    public partial class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// set the configurations of the server
        /// </summary>
        /// <returns>the result of the operation as ConfigurationParameterAndValueContainer</returns>
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> SetInstantConfigurations(ServerCompositeKey serverKey, 
                                                                                    Guid compID,
                                                                                    ConfigurationParameterAndValueContainer configurations)
        {
            // Sends one SetInstantConfigurationRecord for the component and expects the applied
            // configuration back in an InstantConfigurationRecord. Every failure gives a null
            // payload with a status that shows where it stopped. Exceptions, including any raised
            // inside RequestAsync, are logged and reported as MediatorRequestUnknown.
            try
            {
                // The server is looked up first, so an unknown key becomes
                // MediatorIsUnknownSession before any request is built. The session ID and the URL
                // both come from this server's RootServer.
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.MediatorIsUnknownSession);

                // Each call gets a new request ID and carries the root server's session ID, even
                // when serverKey names a child server.
                var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                
                //SetInstantConfigurationRecord contains the component ID and the desired configurations.
                var record = new SetInstantConfigurationRecord(compID, configurations);
                fenrobexRequest.AddRecord(record);

                // The response body is read only when the transport-level status is OK; any other
                // status is passed back as it is.
                var methodWithRes = await _communicationService.RequestAsync(fenrobexRequest, server.RootServer.URL);
                
                if (methodWithRes.ResponseStatus != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, methodWithRes.ResponseStatus);

                // Only the first record of the response is looked at; any later records are
                // ignored.
                var rec = methodWithRes.Response.GetRecord(0);
                // A response with no first record is treated as an unrecognized reply.
                if (rec == null)
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.MediatorRequestUnknown);


                // When the server reports a failure as an ErrorRecord, that record's own status is
                // returned instead of a generic code.
                if (rec is ErrorRecord)
                {
                    var errorRecord = rec as ErrorRecord;
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, errorRecord.Status);
                }

                // Any record type other than InstantConfigurationRecord becomes null here and is
                // reported as MediatorRequestUnknown.
                var res = rec as InstantConfigurationRecord; //InstantConfigurationRecord contains the configuration.
                if (res == null)
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.MediatorRequestUnknown);

                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(res.Configuration, PQZStatus.OK);
            }
            catch(Exception e)
            {
                UILoggerUtils.LogException(e);
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.MediatorRequestUnknown);
            }
        }

        /// <summary>
        /// Gets existed electrical diagrams on the server
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ElectricalDiagram>>> GetElectricalDiagramsAsync(ServerCompositeKey serverKey)
        {
            // Asks only for the list of diagram descriptors, so each diagram is built with null
            // FileData. GetImageChunkAndAppendToMemory with isImage false requests bytes by
            // ELECTRIC_DIAGRAM_UNIQUE_ID.
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return new FENROBEXResultStatusPair<IEnumerable<ElectricalDiagram>>(null, PQZStatus.MediatorIsUnknownSession);

                // The operation record has no target ID and no parameters; the operation type
                // alone selects what the server returns.
                var opRecord = new OperationRequestRecord(null, OperationType.DownloadElectricDiagramData, null);
                var req = new FENROBEXRequest();
                req.ID = Guid.NewGuid();
                req.AddRecord(opRecord);
                req.SessionID = server.RootServer.SessionID;
                // The list is created before the request so the two mismatch branches below can
                // return it empty rather than null.
                List<ElectricalDiagram> res = new List<ElectricalDiagram>();

                var methodWithRes = await _communicationService.RequestAsync(req, server.RootServer.URL);

                if (methodWithRes.ResponseStatus != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<IEnumerable<ElectricalDiagram>>(null, methodWithRes.ResponseStatus);

                // A null first record fails both type tests below and ends as
                // MediatorRequestUnknown.
                var rec = methodWithRes.Response.GetRecord(0);

                if (rec is ErrorRecord)
                {
                    var errorRecord = rec as ErrorRecord;
                    return new FENROBEXResultStatusPair<IEnumerable<ElectricalDiagram>>(null, errorRecord.Status);
                }

                // The operation's own status is not checked here; the result depends only on
                // whether the expected list value is present.
                if (rec is OperationResponseRecord)
                {
                    var opResp = (rec as OperationResponseRecord);
                    var config = opResp.OperationConfigurationResult;
                    if (config != null)
                    {
                        // Each list entry is one string that joins ID, name and type with '@'.
                        var diagramValues = config.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.ELECTRIC_DIAGRAM_LIST);
                        if (diagramValues != null)
                        {
                            foreach (var diagramValue in diagramValues.ToList())
                            {
                                // For example, "<guid>@Feeder A@Panel" splits into three parts and
                                // becomes one diagram with name "Feeder A" and type "Panel". An
                                // entry whose name contains '@' splits into four parts and is
                                // skipped without notice, and so is one with fewer than three
                                // parts.
                                var pairs = diagramValue.Split('@');
                                if (pairs.Length == 3)
                                {
                                    // new Guid throws a FormatException when the first part is not
                                    // a GUID. That drops the whole list, because the catch returns
                                    // null with MediatorRequestUnknown.
                                    ElectricalDiagram electricalDiagram = new ElectricalDiagram(new Guid(pairs[0]), //ID 
                                                                                                 pairs[1],          //Name
                                                                                                 pairs[2],          //Type
                                                                                                 null);             //FileData
                                    res.Add(electricalDiagram);
                                }
                            }
                            // Skipped entries do not change the status, so OK can come with fewer
                            // diagrams than the server listed, or with none.
                            return new FENROBEXResultStatusPair<IEnumerable<ElectricalDiagram>>(res, PQZStatus.OK);
                        }
                        else
                            return new FENROBEXResultStatusPair<IEnumerable<ElectricalDiagram>>(res, PQZStatus.ConfigurationParameterTypeMissmatched);
                    }
                    else
                        return new FENROBEXResultStatusPair<IEnumerable<ElectricalDiagram>>(res, PQZStatus.ConfigurationParameterTypeMissmatched);

                }
                else
                    return new FENROBEXResultStatusPair<IEnumerable<ElectricalDiagram>>(null, PQZStatus.MediatorRequestUnknown);
            }
            catch (Exception e)
            {
                // Any exception, including a bad GUID in a single entry, throws away the diagrams
                // already parsed.
                UILoggerUtils.LogException(e, false);
                return new FENROBEXResultStatusPair<IEnumerable<ElectricalDiagram>>(null, PQZStatus.MediatorRequestUnknown);
            }
        }


        /// <summary>
        /// Gets existed images on the server
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<ImageMap>>> GetImagelDiagramsAsync(ServerCompositeKey serverKey)
        {
            // Works like GetElectricalDiagramsAsync but reads PQ_ELECTRIC_DIAGRAM_LIST into
            // ImageMap objects. Apart from a few early exits, every outcome goes to one final
            // return, so most failures hand back the empty or partly filled list with a non-OK
            // status rather than null.
            List<ImageMap> res = new List<ImageMap>();
            // Starts as OK and is overwritten by whichever branch fails; it is returned together
            // with res at the end.
            PQZStatus status = PQZStatus.OK;

            // The lookup runs outside the try, so an exception here reaches the caller instead of
            // becoming a status.
            var server = _dataService.GetServer(serverKey);
            if (server == null)
                return new FENROBEXResultStatusPair<IEnumerable<ImageMap>>(null, PQZStatus.MediatorIsUnknownSession);
            try
            {
                var opRecord = new OperationRequestRecord(null, OperationType.DownloadLineDiagrams, null);
                var req = new FENROBEXRequest();
                req.ID = Guid.NewGuid();
                req.AddRecord(opRecord);
                // Unlike the other methods here, this request carries the server's own SessionID
                // rather than its RootServer's, while it is still sent to the root URL.
                req.SessionID = server.SessionID;

                var methodWithRes = await _communicationService.RequestAsync(req, server.RootServer.URL);

                if (methodWithRes.ResponseStatus != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<IEnumerable<ImageMap>>(null, methodWithRes.ResponseStatus);

                var rec = methodWithRes.Response.GetRecord(0);
                // An ErrorRecord does not return early; its status is kept and the empty list is
                // returned at the end.
                if(rec is ErrorRecord)
                {
                    var errorRecord = rec as ErrorRecord;
                    status = errorRecord.Status;
                }
                else if (rec is OperationResponseRecord)
                {
                    var opResp = (rec as OperationResponseRecord);
                    // A non-OK operation status is replaced by ConfigurationResultError with a
                    // null payload, so the server's specific code is not passed on.
                    if(opResp.Status != PQZStatus.OK)
                        return new FENROBEXResultStatusPair<IEnumerable<ImageMap>>(null, PQZStatus.ConfigurationResultError);
                    var config = opResp.OperationConfigurationResult;
                    if (config != null)
                    {
                        var diagramValues = config.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.PQ_ELECTRIC_DIAGRAM_LIST);
                        if (diagramValues != null)
                        {
                            foreach (var diagramValue in diagramValues.ToList())
                            {
                                // Uses the same three-part '@' format of ID, name and type;
                                // entries with any other part count are skipped.
                                var pairs = diagramValue.Split('@');
                                if (pairs.Length == 3)
                                {
                                    // A malformed GUID throws; the catch keeps every ImageMap
                                    // added before it and returns them with
                                    // MediatorRequestUnknown.
                                    ImageMap imageMap = new ImageMap(new Guid(pairs[0]),
                                                                     pairs[1],
                                                                     pairs[2],
                                                                     null);
                                    res.Add(imageMap);
                                }
                            }
                        }
                        else
                            status = PQZStatus.ConfigurationResultError;
                    }
                    else
                        status = PQZStatus.ConfigurationResultError;
                }
                else
                    status = PQZStatus.MediatorRequestFormatIsIncorrect;

            }
            catch (Exception e)
            {
                // The exception is not rethrown; the list built so far is still returned below
                // with this status.
                status = PQZStatus.MediatorRequestUnknown;
                UILoggerUtils.LogException(e, false);
            }

            return new FENROBEXResultStatusPair<IEnumerable<ImageMap>>(res, status);
        }

        /// <summary>
        /// Get  images byte chunk and append it to the memory stream
        /// </summary>
        public async Task<FENROBEXResultStatusPair<byte[]>> GetImageChunkAndAppendToMemory(ServerCompositeKey serverKey,
                                                                                     Guid id,
                                                                                     bool isImage)
        {
            // Downloads one diagram or image in pieces. Each request names the item and the number
            // of bytes already received. Each reply carries the next chunk and the total LENGTH.
            // The chunks are appended in order to a memory stream, whose contents are returned
            // once the offset reaches the length.
            byte[] arrayRes = null;
            // The stream collects every chunk, while arrayRes only ever holds the most recent one.
            var imageMemoryStream = new MemoryStream();
            // Stays 0 until the first reply reports LENGTH.
            long fileSize = 0;
            long fileOffset = 0;
            // Forces one request at the start, when both counters are 0 and fileOffset < fileSize
            // is false.
            bool isFirst = true;
            PQZStatus status = PQZStatus.OK;

            var server = _dataService.GetServer(serverKey);
            if (server == null)
                return new FENROBEXResultStatusPair<byte[]>(null, PQZStatus.MediatorIsUnknownSession);

            try
            {
                // Example: a LENGTH of 250000 with 100000-byte chunks sends offsets 0, 100000 and
                // 200000; after the third chunk the offset is 250000 and the loop stops. A
                // reported length of 0 stops after the first request.
                while (isFirst || fileOffset < fileSize)
                {
                    if (isFirst)
                        isFirst = false;

                    // A new parameter container is built on each pass because the offset changes
                    // every time.
                    ConfigurationParameterAndValueContainer config = new ConfigurationParameterAndValueContainer();

                    // isImage selects both the ID key and, below, the operation type. True sends
                    // PQ_ELECTRIC_DIAGRAM_UNIQUE_ID with DownloadLineDiagram; false sends
                    // ELECTRIC_DIAGRAM_UNIQUE_ID with DownloadElectricDiagram.
                    StandardConfigurationEnum param = isImage ? StandardConfigurationEnum.PQ_ELECTRIC_DIAGRAM_UNIQUE_ID : StandardConfigurationEnum.ELECTRIC_DIAGRAM_UNIQUE_ID;
                    config.Add(param, new FENROBEXValue<string>(id.ToString(), FENROBEXType.STRING));
                    // The offset goes out as an INT8 value, matching the long counter kept here.
                    config.Add(StandardConfigurationEnum.OFFSET, new FENROBEXValue<long>(fileOffset, FENROBEXType.INT8));
                    
                    OperationType opType = OperationType.DownloadLineDiagram;
                    if (!isImage)
                        opType = OperationType.DownloadElectricDiagram;
                                        
                    var operationRecord = new OperationRequestRecord(null, opType, config);
                    var req = new FENROBEXRequest();
                    req.ID = Guid.NewGuid();
                    req.AddRecord(operationRecord);
                    req.SessionID = server.RootServer.SessionID;

                    var methodWithRes = await _communicationService.RequestAsync(req, server.RootServer.URL); //request ImageByID
                    
                    if (methodWithRes.ResponseStatus != PQZStatus.OK)
                        return new FENROBEXResultStatusPair<byte[]>(null, methodWithRes.ResponseStatus);

                    var rec = methodWithRes.Response.GetRecord(0);

                    if (rec is ErrorRecord)
                    {
                        var errorRecord = rec as ErrorRecord;
                        return new FENROBEXResultStatusPair<byte[]>(null, errorRecord.Status);
                    }

                    if (rec is OperationResponseRecord)
                    {
                        var opResp = (rec as OperationResponseRecord);

                        // A failed operation returns its own status, and the bytes received so far
                        // are thrown away.
                        if (opResp.Status != PQZStatus.OK)
                            return new FENROBEXResultStatusPair<byte[]>(null, opResp.Status);

                        var operationConfigurationResult = opResp.OperationConfigurationResult;
                        if (operationConfigurationResult != null)
                        {
                            // Both kinds of item read their chunk bytes from
                            // ELECTRIC_DIAGRAM_DATA. LENGTH is read again on every reply, so the
                            // latest value sets the loop bound.
                            var data = operationConfigurationResult.GetConfigurationValue<ListValuesContainer<byte>>(StandardConfigurationEnum.ELECTRIC_DIAGRAM_DATA);
                            fileSize = operationConfigurationResult.GetConfigurationValue<long>(StandardConfigurationEnum.LENGTH);
                            if (data != null)
                            {
                                // The byte list is copied into an array because MemoryStream.Write
                                // takes a byte array.
                                arrayRes = new byte[data.Count];
                                var counter = 0;
                                foreach (byte dt in data)
                                {
                                    arrayRes[counter] = dt;
                                    counter++;
                                }
                                imageMemoryStream.Write(arrayRes, 0, arrayRes.Length);

                                // The offset grows by the number of bytes received, not by a fixed
                                // size, so the server decides the length of each chunk.
                                fileOffset += data.Count;
                            }
                            else
                                return new FENROBEXResultStatusPair<byte[]>(null, PQZStatus.ConfigurationResultError);
                        }
                        else
                            return new FENROBEXResultStatusPair<byte[]>(null, PQZStatus.ConfigurationResultError);
                    }
                }


            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
                return new FENROBEXResultStatusPair<byte[]>(null, PQZStatus.MediatorRequestUnknown);
            }

            // ToArray copies the stream's whole contents, which are all chunks in the order they
            // were requested.
            return new FENROBEXResultStatusPair<byte[]>(imageMemoryStream.ToArray(), status);
        }

        /// <summary>
        /// to attach the existing database on the destination server connecting for it by information written in the configurations
        /// </summary>
        public async Task<PQZStatus> AttachExistingServerDB(ServerCompositeKey serverKey,
                                                                                  DataBaseType dBType,
                                                                                  string dBURL,
                                                                                  string dBServerName,
                                                                                  string dBServerPassword,
                                                                                  bool useWindowsAuth,
                                                                                  Guid dBGuid)
        {
            // Asks the server to attach a database and returns the operation's status directly,
            // with no payload.
            PQZStatus res = PQZStatus.OK;
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return PQZStatus.MediatorIsUnknownSession;

                var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                ConfigurationParameterAndValueContainer configuration = new ConfigurationParameterAndValueContainer();
                // The database type is sent as its enum name and the GUID as its string form,
                // whatever the type.
                configuration.AddParamWithValue(StandardConfigurationEnum.DataBaseType, dBType.ToString());
                configuration.AddParamWithValue(StandardConfigurationEnum.DBGuid, dBGuid.ToString());

                // Only MSSQL, EMBEDDED and SQLEXPRESS carry the URL, server name, password and
                // Windows authentication flag; any other type sends just the type and the GUID.
                if (dBType == DataBaseType.MSSQL || dBType == DataBaseType.EMBEDDED || dBType == DataBaseType.SQLEXPRESS)
                {
                    // The password is sent only in TripleDES-encrypted form, while the server name
                    // is sent as given.
                    var encryptedPassword = Encryption.EncryptWithTripleDES(dBServerPassword);
                    configuration.AddParamWithValue(StandardConfigurationEnum.STD_DB_URL, dBURL);
                    configuration.AddParamWithValue(StandardConfigurationEnum.DBServer, dBServerName);
                    configuration.AddParamWithValue(StandardConfigurationEnum.STD_DB_PASSWORD, encryptedPassword);
                    configuration.AddParamWithValue(StandardConfigurationEnum.UseWindowsAuthentication, useWindowsAuth);
                }

                // The operation is addressed to this server's ID, while the request itself goes
                // through the root server.
                var opRecord = new OperationRequestRecord(server.ID, OperationType.AttachDB, configuration);
                fenrobexRequest.AddRecord(opRecord);

                var methodWithRes = await _communicationService.RequestAsync(fenrobexRequest, server.RootServer.URL);
                
                if (methodWithRes.ResponseStatus != PQZStatus.OK)
                    return methodWithRes.ResponseStatus;

                var rec = methodWithRes.Response.GetRecord(0);

                if (rec is ErrorRecord)
                {
                    var errorRecord = rec as ErrorRecord;
                    return errorRecord.Status;
                }

                var opResp = rec as OperationResponseRecord;
                if (opResp == null)
                    return PQZStatus.MediatorRequestUnknown;
                // With a valid OperationResponseRecord, the operation's own status is the result,
                // whether or not it is OK.
                res = opResp.Status;
            }
            catch(Exception)
            {
                // Exceptions are caught without logging and reported as MediatorRequestUnknown.
                res = PQZStatus.MediatorRequestUnknown;
            }
            return res;
        }

        /// <summary>
        /// to get the list of the existing database services written in configuration of the server
        /// </summary>
        public async Task<FENROBEXResultStatusPair<string>> GetExistingDBServices(ServerCompositeKey serverKey,
                                                                          DataBaseType dBType,
                                                                          string dBURL,
                                                                          string dBServerName,
                                                                          string dBServerPassword,
                                                                          bool useWindowsAuth)
        {
            // Sends the same connection details as AttachExistingServerDB, without a database
            // GUID, under GetAvailableDBServerList. On success it returns the server's
            // DBServicesList string.
            try
            {
                var server = _dataService.GetServer(serverKey);
                if (server == null)
                    return new FENROBEXResultStatusPair<string>(null ,PQZStatus.MediatorIsUnknownSession);

                var fenrobexRequest = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                
                ConfigurationParameterAndValueContainer configuration = new ConfigurationParameterAndValueContainer();
                configuration.AddParamWithValue(StandardConfigurationEnum.DataBaseType, dBType.ToString());
                if (dBType == DataBaseType.MSSQL || dBType == DataBaseType.EMBEDDED || dBType == DataBaseType.SQLEXPRESS)
                {
                    configuration.AddParamWithValue(StandardConfigurationEnum.STD_DB_URL, dBURL);
                    configuration.AddParamWithValue(StandardConfigurationEnum.UseWindowsAuthentication, useWindowsAuth);
                    // If the server reports support for encrypted credentials, both the name and
                    // the password are TripleDES-encrypted and EncryptedCredentials is added as
                    // true. Otherwise both are sent in plain text and no flag is added.
                    if (server.SupportEncriptedCredentials())
                    {
                        var encryptedString = Encryption.EncryptWithTripleDES(dBServerName);
                        configuration.AddParamWithValue(StandardConfigurationEnum.DBServer, encryptedString);
                        encryptedString = Encryption.EncryptWithTripleDES(dBServerPassword);
                        configuration.AddParamWithValue(StandardConfigurationEnum.STD_DB_PASSWORD, encryptedString);
                        configuration.AddParamWithValue(StandardConfigurationEnum.EncryptedCredentials, true);
                    }
                    else
                    {
                        configuration.AddParamWithValue(StandardConfigurationEnum.DBServer, dBServerName);
                        configuration.AddParamWithValue(StandardConfigurationEnum.STD_DB_PASSWORD, dBServerPassword);
                    }
                }

                var opRecord = new OperationRequestRecord(server.ID, OperationType.GetAvailableDBServerList, configuration);
                fenrobexRequest.AddRecord(opRecord);

                var methodWithRes = await _communicationService.RequestAsync(fenrobexRequest, server.RootServer.URL);

                if (methodWithRes.ResponseStatus != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<string>(null, methodWithRes.ResponseStatus);

                var rec = methodWithRes.Response.GetRecord(0);
                if (rec is ErrorRecord)
                {
                    var errorRecord = rec as ErrorRecord;
                    return new FENROBEXResultStatusPair<string>(null, errorRecord.Status);
                }

                var opResp = rec as OperationResponseRecord;
                if (opResp == null)
                    return new FENROBEXResultStatusPair<string>(null, PQZStatus.MediatorRequestUnknown);

                if (opResp.Status != PQZStatus.OK)
                    return new FENROBEXResultStatusPair<string>(null, opResp.Status);

                // A missing DBServicesList value is logged and falls through to the final return,
                // so a reply whose operation status is OK still yields MediatorRequestUnknown.
                string res;
                if (opResp.OperationConfigurationResult.TryGetConfigurationValue<string>(StandardConfigurationEnum.DBServicesList,out res))
                    return new FENROBEXResultStatusPair<string>(res, PQZStatus.OK);
                else
                    UILoggerUtils.LogError($"GetExistingDBServices: there is no available services");
                    
            }
            catch (Exception e)
            {
                // Exceptions are logged and then also fall through to the final return.
                UILoggerUtils.LogException(e, false);
            }

            // Reached only after a missing services list or an exception.
            return new FENROBEXResultStatusPair<string>(null, PQZStatus.MediatorRequestUnknown);
        }
    }
}

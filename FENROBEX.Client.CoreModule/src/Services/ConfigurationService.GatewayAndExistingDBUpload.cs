/*
 * Reads a gateway's configuration from a server, and creates a component by uploading an existing
 * database file to a server. GetConfigurationOfGateway sends one GetConfigurationData request. It
 * may refresh the serial-port choices through ChangeConfigurationDetailsOfGatewayIfNeeded. It then
 * either flattens the returned container or queries each component and merges the answers through
 * ParseGatewayConfigurationsPerComponentResponse, SetErrorConf and SetConfigurationValue.
 * CreateComponentBasedOnExistingDB hashes the file, then sends it in compressed chunks built by
 * CreateRquest, reporting progress through a callback. On cancellation it tells the server to drop
 * the transfer through CreateCancelRequest. Failures come back as status pairs instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Microsoft.Practices.Prism.Logging;
using Microsoft.VisualBasic;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data.Configurations.MultipleComponentConfiguration;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PowerQuality;
using FENROBEX.Security;
using FENROBEX.Service;

namespace FENROBEX.Client.CoreModule.Services
{
    public partial class ConfigurationService : IConfigurationService
    {
        /// <summary>
        /// Makes up to three round trips: the gateway configuration, an optional serial-port list,
        /// and an optional per-component query. Each failure becomes a null result paired with a
        /// status: UnexpectedError for an unknown server, a null record or an exception, and the
        /// server's own status otherwise. When components are given, each returned item carries one
        /// value per component ID.
        /// </summary>
        public async Task<FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>> GetConfigurationOfGateway(ServerCompositeKey serverKey, IEnumerable<Guid> components, ConfigurationParameterAndValue gateway, string unitType = "")
        {
            var server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(null, PQZStatus.UnexpectedError);
            }


            var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
            var param = new ConfigurationParameterAndValueContainer();
            param.Add(gateway);

            // Only the first component's ID goes into this request as ObjectID; any further
            // components are used only in the per-component request below.
            if (components != null && components.Count() > 0)
            {
                param.AddParamWithValue(StandardConfigurationEnum.ObjectID, components.First().ToString());
            }

            var auxiliaryRecord = new OperationRequestRecord(server.ID, OperationType.GetConfigurationData, param);
            request.AddRecord(auxiliaryRecord);

            try
            {
                var res = await _communicationService.RequestAsync(request, server.RootServer.URL);
                if (res.ResponseStatus != PQZStatus.OK)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(null, res.ResponseStatus);
                }

                // Only the first record of the response is read; it is either an ErrorRecord or an
                // OperationResponseRecord.
                var record = res.Response.GetRecord(0);
                if (record == null)
                {
                    _logger.Log("ConfigurationService.GetConfigurationOfGateway: Record is null", Category.Exception, Priority.Low);
                    UILoggerUtils.LogError("");
                    return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(null, PQZStatus.UnexpectedError);
                }
                if (record is ErrorRecord)
                {
                    var errorRecord = record as ErrorRecord;
                    return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(null, errorRecord.Status);
                }

                List<IClientConfigurationParameterAndValue> resultList;

                OperationResponseRecord opeResponseRec = record as OperationResponseRecord;
                var container = opeResponseRec.OperationConfigurationResult;
                // An empty configuration ends the call early with an empty list and OK, so no
                // serial-port or per-component requests are sent.
                if (container.Count == 0)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(new List<IClientConfigurationParameterAndValue>(), PQZStatus.OK);
                }

                // For this one unitType value a GC_SerialPort entry with value COM1 is added to
                // the container, so the serial-port refresh below then has a parameter to work on.
                if (unitType == "Schneider PM1120H")
                {
                    container.AddParamWithValue(StandardConfigurationEnum.GC_SerialPort, "COM1");
                }
                await ChangeConfigurationDetailsOfGatewayIfNeeded(container, server);

                // A fresh request ID is used for the second round trip, under the same root-server
                // session as the first.
                request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                resultList = null;
                if (components != null && components.Count() > 0)
                {
                    foreach (Guid comp in components)
                    {
                        // Every component is asked for the same parameter set, namely the
                        // parameters returned by the gateway request, so the merged result lines
                        // up per parameter.
                        var instantConfigurationRecord = new GetInstantConfigurationRecord(comp, opeResponseRec.OperationConfigurationResult.GetAllConfigurationsParameter());
                        request.AddRecord(instantConfigurationRecord);
                    }
                    res = await _communicationService.RequestAsync(request, server.RootServer.URL);
                    if (res.ResponseStatus != PQZStatus.OK)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(null, res.ResponseStatus);
                    }

                    // res is passed by ref but is only read there; the merge uses container for
                    // the default values.
                    resultList = ParseGatewayConfigurationsPerComponentResponse(ref res, container);
                }
                else
                {
                    // Without components the gateway values are copied one to one into client
                    // objects, with no second request.
                    resultList = new List<IClientConfigurationParameterAndValue>();
                    foreach (var config in container.GetAllConfigurationsParameterAndValues())
                    {
                        resultList.Add(new ClientConfigurationParameterAndValue(config.ConfigurationParameter, config.ConfigurationValue));
                    }
                }

                return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(resultList, PQZStatus.OK);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return new FENROBEXResultStatusPair<IEnumerable<IClientConfigurationParameterAndValue>>(null, PQZStatus.UnexpectedError);
            }
        }

        /// <summary>
        /// Replaces the allowed values of the GC_SerialPort parameter with the ports the server
        /// reports as available. It acts only when the container holds that parameter with non-null
        /// Details. It changes nothing when the reply is not OK, is empty, is not an
        /// InstantConfigurationRecord or lists no ports. Exceptions from the request are not caught
        /// here; GetConfigurationOfGateway's try block catches them.
        /// </summary>
        public async Task ChangeConfigurationDetailsOfGatewayIfNeeded(ConfigurationParameterAndValueContainer container, Server server)
        {
            var instantConfigurationComPorts = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.GC_SerialPort);

            if (container != null && container.Contains(instantConfigurationComPorts) &&
                container[instantConfigurationComPorts].ConfigurationParameter != null &&
                container[instantConfigurationComPorts].ConfigurationParameter.Details != null)
            {
                var availableComPortsConf = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ListAvailableComPorts);
                var request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                // A null object ID is passed because the port list is asked of the server itself,
                // not of a component.
                var getAvailableComPortsRecord = new GetInstantConfigurationRecord(null);
                getAvailableComPortsRecord.AddCnfiguration(availableComPortsConf);
                request.AddRecord(getAvailableComPortsRecord);

                var res = await _communicationService.RequestAsync(request, server.RootServer.URL);
                if (res.ResponseStatus == PQZStatus.OK &&
                    res.Response != null &&
                    res.Response.RecordsCount > 0)
                {
                    var data = res.Response.GetRecord(0) as InstantConfigurationRecord;
                    if (data != null)
                    {
                        var availableComPorts = data.Configuration;
                        ListValuesContainer<string> availableComPortConfVal;
                        if (availableComPorts != null &&
                            availableComPorts.Count > 0 &&
                            availableComPorts.TryGetConfigurationValue(availableComPortsConf, out availableComPortConfVal) &&
                            availableComPortConfVal.Count > 0)
                        {
                            // The old values are cleared only after a non-empty list has arrived,
                            // so a failed query never leaves the parameter with no choices.
                            container[instantConfigurationComPorts].ConfigurationParameter.Details.Values.Clear();

                            foreach (var item in availableComPortConfVal)
                            {
                                container[instantConfigurationComPorts].ConfigurationParameter.Details.Values.Add(new FENROBEXValue<String>(item.ToString(), FENROBEXType.STRING));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one entry per configuration parameter by walking every record against every
        /// parameter in container. For example, two component records and three parameters make six
        /// calls and leave three entries, each with two object IDs. The output order is the
        /// dictionary's enumeration order.
        /// </summary>
        private List<IClientConfigurationParameterAndValue> ParseGatewayConfigurationsPerComponentResponse(ref FENROBEXResultStatusPair<FENROBEXResponse> res,
                                                                                                             ConfigurationParameterAndValueContainer container)
        {
            Dictionary<ConfigurationParameterBase, MultipleConfigurationParameterAndValue> result = new Dictionary<ConfigurationParameterBase, MultipleConfigurationParameterAndValue>();

            foreach (var recordConf in res.Response.GetRecords())
            {
                foreach (var config in container.GetAllConfigurationsParameterAndValues())
                {
                    // Error config
                    if (recordConf is ErrorRecord)
                    {
                        SetErrorConf(result, recordConf as ErrorRecord, config);
                    }
                    //Actual Conf
                    else
                    {
                        ConfigurationParameterAndValue paramValue;
                        // Any record that is not an ErrorRecord is treated as an
                        // InstantConfigurationRecord.
                        if ((recordConf as InstantConfigurationRecord).Configuration.TryGetValue(config.ConfigurationParameter, out paramValue))
                        {
                            // The gateway container's value is passed as the default, so a
                            // component that answers with no value still shows the gateway's
                            // value.
                            SetConfigurationValue(result, recordConf, config.ConfigurationParameter, paramValue.ConfigurationValue, config.ConfigurationValue);
                        }
                        else
                        {
                            // A parameter the component did not return at all takes the gateway
                            // value.
                            SetConfigurationValue(result, recordConf, config.ConfigurationParameter, config.ConfigurationValue, config.ConfigurationValue);
                        }
                    }
                }
            }

            List<IClientConfigurationParameterAndValue> finalResult = new List<IClientConfigurationParameterAndValue>();
            foreach (var conf in result.Values)
            {
                finalResult.Add(conf);
            }
            return finalResult;
        }

        /// <summary>
        /// Records a failed component: its object ID gets a null value. The entry's Status takes
        /// this error's status. When several components fail, the last error processed wins.
        /// </summary>
        private void SetErrorConf(Dictionary<ConfigurationParameterBase, MultipleConfigurationParameterAndValue> results,
                                                ErrorRecord errorRecord, ConfigurationParameterAndValue paramAndVal)
        {
            MultipleConfigurationParameterAndValue conf;
            if (results.TryGetValue(paramAndVal.ConfigurationParameter, out conf))
            {
                conf.AddValue(errorRecord.ObjectID.Value, null);

                conf.Status = errorRecord.Status;
            }
            else
            {
                // The first sighting of a parameter creates the entry from the failing record's
                // object ID, so that component is the entry's first member.
                conf = new MultipleConfigurationParameterAndValue(errorRecord.ObjectID.Value, new ClientConfigurationParameterAndValue(paramAndVal, false, true));
                conf.Status = errorRecord.Status;
                results[paramAndVal.ConfigurationParameter] = conf;
            }
        }

        /// <summary>
        /// Adds one component's value for a parameter, creating the entry on first use. A null
        /// value, or one equal to a NoValue of the parameter's type, is replaced by defaultValue.
        /// So a component answering NoValue for an INT8 parameter shows the gateway's value
        /// instead.
        /// </summary>
        private static void SetConfigurationValue(Dictionary<ConfigurationParameterBase, MultipleConfigurationParameterAndValue> results,
                                                FENROBEXRecordBase recordConf,
                                                ConfigurationParameterBase parameter, BaseValue paramvalue, BaseValue defaultValue)
        {
            MultipleConfigurationParameterAndValue conf;

            BaseValue valueToSet = null;
            if (paramvalue == null || paramvalue.Equals(new NoValue(parameter.ParameterType)))
            {
                valueToSet = defaultValue;
            }
            else
            {
                valueToSet = paramvalue;
            }

            if (results.TryGetValue(parameter, out conf))
            {
                conf.AddValue(recordConf.ObjectID.Value, valueToSet);
            }
            else
            {
                conf = new MultipleConfigurationParameterAndValue(recordConf.ObjectID.Value, new ClientConfigurationParameterAndValue(parameter, valueToSet));
                results[parameter] = conf;
            }
        }

        //Add component
        public async Task<FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> CreateComponentBasedOnExistingDB(ServerCompositeKey serverKey, string filePAth,
                                                    CancellationToken token, Action<Guid, PQZStatus, double, AddComponentOnBasedOnExistingDBState> addComponentBasedOnFileCallback,
                                                    string destinationPath = null)
        {
            var server = _dataService.GetServer(serverKey);
            if (server == null)
            {
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.NoSuchServer);
            }

            ConfigurationParameterAndValueContainer resultContainer = null;

            // The hashing, reading and sending run on a worker thread, and the inner lambda makes
            // every return value for the call.
            return await Task.Run(async () =>
            {
                try
                {
                    using (FileStream fs = new FileStream(filePAth, FileMode.Open, FileAccess.Read))
                    {
                        // Cancellation caught here sends no cancel request, because nothing has
                        // reached the server yet.
                        if (token.IsCancellationRequested)
                        {
                            return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.RequestCanceled);
                        }

                        var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
                        // ComputeHash reads the stream to its end, so the position is reset to 0
                        // afterwards, before chunking starts; without that the loop would send
                        // nothing.
                        byte[] checksum = md5.ComputeHash(fs);
                        // The same GUID name goes with every chunk and with a cancel request, so
                        // the server can tie them to one transfer.
                        string fileTempName = Guid.NewGuid().ToString();
                        string hashString = BitConverter.ToString(checksum);
                        fs.Position = 0;
                        var buffer = new byte[FILE_CHUNK_SIZE];
                        while (fs.Length != fs.Position)
                        {
                            // The offset is taken before the read, so it marks where this chunk
                            // starts in the uncompressed file.
                            var offset = fs.Position;

                            int readBytes = fs.Read(buffer, 0, (int)FILE_CHUNK_SIZE);
                            // A short read marks the last chunk, so the buffer is trimmed to the
                            // bytes actually read. FileUploaded at 100 is reported here, before
                            // that chunk is sent. A file whose length is an exact multiple of the
                            // chunk size never enters this branch.
                            if (readBytes < FILE_CHUNK_SIZE)
                            {
                                buffer = ReArrangeBuffer(buffer, readBytes);
                                addComponentBasedOnFileCallback(Guid.Empty, PQZStatus.OK, 100, AddComponentOnBasedOnExistingDBState.FileUploaded);
                            }

                            var request = CreateRquest(fileTempName, server, fs, hashString, buffer, offset, destinationPath);

                            if (token.IsCancellationRequested)
                            {
                                // The cancel request's result is not checked; RequestCanceled is
                                // returned whatever the server answers.
                                var requestCancel = CreateCancelRequest(fileTempName, server);
                                await _communicationService.RequestAsync(requestCancel, server.RootServer.URL);
                                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.RequestCanceled);
                            }
                            var res = await _communicationService.RequestAsync(request, server.RootServer.URL);
                            // Cancellation is checked again after the send, so a chunk that
                            // finished while the token was set still triggers the server-side
                            // cancel.
                            if (token.IsCancellationRequested)
                            {
                                var requestCancel = CreateCancelRequest(fileTempName, server);
                                await _communicationService.RequestAsync(requestCancel, server.RootServer.URL);
                                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.RequestCanceled);
                            }
                            if (res.ResponseStatus != PQZStatus.OK)
                            {
                                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, res.ResponseStatus);
                            }

                            var record = res.Response.GetRecord(0);
                            if (record != null)
                            {
                                if (record is ErrorRecord)
                                {
                                    var errorRecord = record as ErrorRecord;
                                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, errorRecord.Status);
                                }
                            }

                            // While bytes remain, progress is the share of the file read so far,
                            // rounded to two decimals. For example, 1,000 of 4,000 bytes gives
                            // 0.25 and reports 25.
                            if (fs.Length != fs.Position)
                            {
                                var factor = (double)fs.Position / (double)fs.Length;
                                addComponentBasedOnFileCallback(Guid.Empty, PQZStatus.OK, Math.Round((100 * factor), 2), AddComponentOnBasedOnExistingDBState.FileUploading);
                            }
                            else
                            {
                                // Only the last chunk's response carries the resulting
                                // configuration, as an OperationResponseRecord. A non-OK status
                                // there is returned together with that container.
                                var reducedRecord = record as OperationResponseRecord;
                                resultContainer = reducedRecord.OperationConfigurationResult;
                                if (reducedRecord.Status != PQZStatus.OK)
                                {
                                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(resultContainer, reducedRecord.Status);

                                }
                            }
                        };
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                    return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.UnexpectedError);
                }

                // Reached only after every chunk is sent without error or cancellation.
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(resultContainer, PQZStatus.OK);
            });
        }

        /// <summary>
        /// Asks the server to stop the transfer known by the temporary name. It uses the server's
        /// SessionID, the same session as the chunk requests.
        /// </summary>
        private FENROBEXRequest CreateCancelRequest(string fileTempName, Server server)
        {
            ConfigurationParameterAndValueContainer param = new ConfigurationParameterAndValueContainer();
            param.Add(StandardConfigurationEnum.STD_FILE_NAME, new FENROBEXValue<string>(fileTempName, FENROBEXType.STRING));
            var requestRecord = new OperationRequestRecord(null, OperationType.CancelFileTransferring, param);
            var request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
            request.AddRecord(requestRecord);
            return request;
        }

        /// <summary>
        /// Copies the first readBytes bytes into a new array of exactly that size; for example, 300
        /// bytes read gives a 300-byte array.
        /// </summary>
        private static byte[] ReArrangeBuffer(byte[] buffer, int readBytes)
        {
            var arrangedBuffer = new byte[readBytes];
            Array.Copy(buffer, arrangedBuffer, readBytes);
            buffer = arrangedBuffer;
            return buffer;
        }

        /// <summary>
        /// Builds one CreateGateWay request for a chunk. The first argument receives the temporary
        /// name, not the file path. Each chunk is GZip-compressed on its own. The offset and total
        /// length refer to the uncompressed file, and the checksum is the hyphenated hex MD5 of the
        /// whole file. The stream is used only for its Length.
        /// </summary>
        private static FENROBEXRequest CreateRquest(string filePAth, Server server, FileStream fs, string hashString, byte[] buffer, long offset, string destinationPath)
        {
            var contents = new ListValuesContainer<byte>(Compressor.CompressBytesToBytes(buffer, CompressionAlgorithm.GZip));

            ConfigurationParameterAndValueContainer param = new ConfigurationParameterAndValueContainer();

            param.Add(StandardConfigurationEnum.STD_FILE_NAME, new FENROBEXValue<string>(filePAth, FENROBEXType.STRING));
            param.Add(StandardConfigurationEnum.STD_FILE_OFFSET, new FENROBEXValue<long>(offset, FENROBEXType.INT8));
            param.Add(StandardConfigurationEnum.File_Total_Length, new FENROBEXValue<long>(fs.Length, FENROBEXType.INT8));
            param.Add(StandardConfigurationEnum.SpecificFIleChecksum, new FENROBEXValue<string>(hashString, FENROBEXType.STRING));
            param.AddParamWithValue(StandardConfigurationEnum.Contents, contents);
            // The destination Path is sent only when one is given; otherwise the request carries
            // no Path parameter.
            if (!string.IsNullOrEmpty(destinationPath))
            {
                param.Add(StandardConfigurationEnum.Path, new FENROBEXValue<string>(destinationPath, FENROBEXType.STRING));
            }

            var requestRecord = new OperationRequestRecord(null, OperationType.CreateGateWay, param);
            var request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
            request.AddRecord(requestRecord);
            return request;
        }
    }
}

/*
 * Uploads an add-on file to a server in compressed chunks, asks a server to uninstall an add-on,
 * and reads back the list of add-ons that can be uninstalled. Each operation looks up the server
 * through the data service by its composite key. It then sends a single-record request to the root
 * server's URL through the communication service and reads the first record of the response.
 * Install reports only through its callback, with a stage, a status and a percentage. Uninstall
 * returns a status, and the listing returns whatever entries parsed. Exceptions are caught and
 * logged in every method rather than thrown.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SystemModule.Enums;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.AddOns;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Security.Cryptography;


namespace FENROBEX.Client.SystemModule.Services
{
    /// <summary>
    /// Exported to MEF as IInstallAddonService with a shared creation policy, so importers in one
    /// container receive the same instance; it keeps no per-call state, only the two injected
    /// services.
    /// </summary>
    [Export(typeof(IInstallAddonService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class InstallAddonService : IInstallAddonService
    {
        private IDataService _dataService;
        private ICommunicationService _communicationService;
        /// <summary>
        /// Upload chunk size of 512,000 bytes; a 1,200,000-byte file goes out as chunks of 512,000,
        /// 512,000 and 176,000 bytes at offsets 0, 512,000 and 1,024,000.
        /// </summary>
        private const  long FILE_CHUNK_SIZE = 0x7D000;
        [ImportingConstructor]
        public InstallAddonService(ICommunicationService communicationService, IDataService dataService)
        {
            _dataService = dataService;
            _communicationService = communicationService;
        }

        /// <summary>
        /// Sends the file one chunk per request and reports progress through progressCallback. The
        /// request for the final chunk is reported as InstallingAddon, and a successful reply to it
        /// as InstallFinished. A non-OK transport status, an ErrorRecord or a non-OK
        /// OperationResponseRecord reports InstallFailed and stops any further chunks being sent.
        /// </summary>
        public void InstallAddon(ServerCompositeKey serverKey, string addonFilePath, Action<InstallAddonStage, PQZStatus, double> progressCallback)
        {
            var server = _dataService.GetServer(serverKey);

            // With no server for the key, failure is reported with ParticipantIsInTimeout and NaN
            // as progress, and the file is never opened.
            if (server == null)
            {
                progressCallback(InstallAddonStage.InstallFailed, PQZStatus.ParticipantIsInTimeout, Double.NaN);
                return;
            }

            try
            {

                UILoggerUtils.Log("Start read addon", LogLevel.Info);
                using (FileStream fs = new FileStream(addonFilePath, FileMode.Open, FileAccess.Read))
                {
                    // The MD5 of the whole file, as hyphen-separated hex pairs, is sent with every
                    // chunk as the upload job ID, so all chunks of one file carry the same value.
                    string hashString = BitConverter.ToString((new MD5CryptoServiceProvider().ComputeHash(fs)));
                    // Hashing reads the stream to its end, so it must be rewound before chunking;
                    // otherwise the loop condition fails at once and nothing is sent.
                    fs.Position = 0;
                    // offset is the start of the chunk being sent; it advances by the bytes read
                    // only after the request is built, so each request carries its own chunk's
                    // starting position.
                    long offset = fs.Position;
                    byte[] buffer = new byte[FILE_CHUNK_SIZE];
                    System.IO.FileInfo fileinfo = new FileInfo(addonFilePath);
                    while (fs.Length > fs.Position)
                    {
                        UILoggerUtils.Log("Read file length " + fs.Length + " position " + fs.Position, LogLevel.Info);
                        int len = fs.Read(buffer, 0, (int)FILE_CHUNK_SIZE);
                        // A short read, normally the last chunk, is trimmed so the compressed
                        // payload holds only the bytes actually read.
                        if (len < FILE_CHUNK_SIZE)
                        {
                            byte[] buffer2 = new byte[len];
                            System.Array.Copy(buffer, buffer2, len);
                            buffer = buffer2;
                        }

                        var request = CreateRequest(server, fs, hashString, offset, buffer, fileinfo);


                        // Progress is reported before the chunk is sent, as position over length
                        // times 100; in the 1,200,000-byte example the first chunk reports about
                        // 42.7, and the last reports 100 with stage InstallingAddon.
                        if (fs.Length == fs.Position)
                        {
                            progressCallback(InstallAddonStage.InstallingAddon, PQZStatus.OK, ((double)(fs.Position)) / ((double)(fs.Length)) * 100);
                        }
                        else
                        {
                            progressCallback(InstallAddonStage.UploadingSetupFile, PQZStatus.OK, ((double)(fs.Position)) / ((double)(fs.Length)) * 100);
                        }


                        var responseStatusPair = _communicationService.Request(request, server.RootServer.URL, default(TimeSpan?), false, null);
                        offset += len;

                        if (responseStatusPair.ResponseStatus != PQZStatus.OK)
                        {
                            UILoggerUtils.Log(responseStatusPair.ResponseStatus.ToString(), LogLevel.Error);
                            progressCallback(InstallAddonStage.InstallFailed, responseStatusPair.ResponseStatus, 0);
                            break;
                        }


                        // Only the first record of the response is examined; a record of any other
                        // type neither stops the loop nor reports anything.
                        var record = responseStatusPair.Response.GetRecord(0);
                        if (record is ErrorRecord)
                        {
                            var er = record as ErrorRecord;
                            progressCallback(InstallAddonStage.InstallFailed, er.Status, 0);
                            break;
                        }

                        if (record is OperationResponseRecord)
                        {
                            var op = record as OperationResponseRecord;
                            if (op.Status != PQZStatus.OK)
                            {
                                progressCallback(InstallAddonStage.InstallFailed, op.Status, 0);
                                break;
                            }
                            // InstallFinished is reported only once the reply to the last chunk is
                            // OK.
                            if (fs.Length == fs.Position)
                            {
                                progressCallback(InstallAddonStage.InstallFinished, PQZStatus.OK, 0);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as from opening a missing file, are logged and reported as
                // InstallFailed with zero progress.
                UILoggerUtils.LogException(ex);
                progressCallback(InstallAddonStage.InstallFailed, PQZStatus.OK, 0);

            }
        }

        /// <summary>
        /// Builds one INSTALL_ADD_ON request for a chunk. The bytes are Snappy-compressed and sent
        /// with the file name, the chunk offset, the total file length and the hash, under a new
        /// request ID and the server's session ID.
        /// </summary>
        private static FENROBEXRequest CreateRequest(Server server, FileStream fs, string hashString, long offset, byte[] buffer, System.IO.FileInfo fi)
        {
            var bList = new ListValuesContainer<Byte>(Compressor.CompressBytesToBytes(buffer, CompressionAlgorithm.Snappy));

            ConfigurationParameterAndValueContainer paramContainer = new ConfigurationParameterAndValueContainer();
            paramContainer.Add(StandardConfigurationEnum.AddOnFileName, new FENROBEXValue<string>(fi.Name, FENROBEXType.STRING));
            paramContainer.Add(StandardConfigurationEnum.AddOnFileLocationPosition, new FENROBEXValue<Int64>(offset, FENROBEXType.INT8));
            paramContainer.Add(StandardConfigurationEnum.AddOnFileLength, new FENROBEXValue<Int64>(fs.Length, FENROBEXType.INT8));
            paramContainer.Add(StandardConfigurationEnum.AddOnFileUploadJobID, new FENROBEXValue<string>(hashString, FENROBEXType.STRING));
            paramContainer.AddParamWithValue(StandardConfigurationEnum.AddOnByteArray, bList);


            OperationRequestRecord opRecord = new OperationRequestRecord(null, OperationType.INSTALL_ADD_ON, paramContainer);

            FENROBEXRequest request = new FENROBEXRequest()
            {
                ID = Guid.NewGuid()

            };
            request.AddRecord(opRecord);
            request.SessionID = server.SessionID;
            return request;
        }


        /// <summary>
        /// Asks the server to uninstall one add-on, whose string form is sent as the only job ID,
        /// and returns the status from the response. ParticipantIsInTimeout is returned for a
        /// missing server, an exception, or a first response record that is neither an ErrorRecord
        /// nor an OperationResponseRecord.
        /// </summary>
        public PQZStatus UninstallAddOn(ServerCompositeKey serverKey, AddOnDetails addon)
        {
            Server server = _dataService.GetServer(serverKey);

            if (server == null)
            {
                return PQZStatus.ParticipantIsInTimeout;
            }
            try
            {
                ListValuesContainer<string> addOns = new ListValuesContainer<string>();
                addOns.Add(addon.ToString());

                ConfigurationParameterAndValueContainer paramContainer = new ConfigurationParameterAndValueContainer();
                paramContainer.Add(StandardConfigurationEnum.AddOnJobIDs, new FENROBEXValue<ListValuesContainer<string>>(addOns, FENROBEXType.VSTRING));
                paramContainer.AddParamWithValue(StandardConfigurationEnum.IsRequestFromFENROBEXRemote, true);

                OperationRequestRecord opRecord = new OperationRequestRecord(null, OperationType.UNINSTALL_ADD_ON, paramContainer);

                FENROBEXRequest request = new FENROBEXRequest();
                request.ID = Guid.NewGuid();
                request.AddRecord(opRecord);
                request.SessionID = server.SessionID;

                var responseStatusPair = _communicationService.Request(request, server.RootServer.URL, default(TimeSpan?), false, null);

                // A non-OK transport status is returned before the response body is looked at.
                if (responseStatusPair.ResponseStatus != PQZStatus.OK)
                {
                    return responseStatusPair.ResponseStatus;
                }
                var record = responseStatusPair.Response.GetRecord(0);
                if (record is ErrorRecord)
                {
                    return (record as ErrorRecord).Status;
                }

                if (record is OperationResponseRecord)
                {
                    return (record as OperationResponseRecord).Status;
                }

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return PQZStatus.ParticipantIsInTimeout;
        }



        /// <summary>
        /// Queries the server's UninstallAddonList instant configuration and parses each string
        /// into AddOnDetails. Entries that fail to parse are logged and skipped. Any other
        /// exception, including one from a response whose first record isn't an
        /// InstantConfigurationRecord, is logged and returns what was collected so far.
        /// </summary>
        public IEnumerable<AddOnDetails> GetCurrentlyInstaslledAddons(ServerCompositeKey serverKey)
        {
            List<AddOnDetails> ret = new List<AddOnDetails>();
            try
            {
                var server = _dataService.GetServer(serverKey);
                // This request uses the root server's session ID, while install and uninstall use
                // the server's own.
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);
                var parm = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UninstallAddonList);
                var rec = new GetInstantConfigurationRecord(server.ID, new List<ConfigurationParameterBase>() { parm });
                request.AddRecord(rec);
                var responseStatusPair = _communicationService.Request(request, server.RootServer.URL, default(TimeSpan?), false, null);


                var record = responseStatusPair.Response.GetRecord(0) as InstantConfigurationRecord;
                ListValuesContainer<string> addons = record.Configuration.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.UninstallAddonList);
                if (record.Configuration.TryGetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.UninstallAddonList, out addons))
                {
                    foreach (string a in addons)
                    {
                        try
                        {
                            AddOnDetails ad = new AddOnDetails(a);
                            ret.Add(ad);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return ret;
        }
    }
}

using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.AddOn.HostView;
using FENROBEX.AddOn.HostView.Gateway;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using Xunit;

// One gateway test at a time: Mono 6.8 crashes now and then (SIGSEGV in mono_assembly_load_reference) when several
// tests load the add-ins' assemblies at the same moment.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FENROBEX.Gateways.Tests
{
    /// <summary>
    /// The server's side of one gateway add-in, as FENROBEXAddOnManager and FENROBEXDeviceGateway drive it: the add-in
    /// is found in the gateway add-ins folder (<repo>/bin/FENROBEX/AddOns/Gateway in development) and activated through
    /// the pipeline's adapters; it is initialized with the host's request handlers, which answer a component's
    /// configuration request with the component's settings, as the server does from its records; then it is opened,
    /// a connection is opened for the component and requests go to it as PQZ binary (IGateway.RequestDevice).
    /// </summary>
    internal sealed class GatewayHost : IDisposable
    {
        private static readonly string AddOnsFolder = Path.Combine(RepositoryFolder(), "bin", "FENROBEX", "AddOns");
        private static readonly string PipelineFolder = Path.Combine(AddOnsFolder, "Pipeline");
        private static readonly string GatewayFolder = Path.Combine(AddOnsFolder, "Gateway");

        /// <summary>The files put in the add-in's folder, each with the shipped file it replaced (null where none).</summary>
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();

        /// <summary>
        /// The gateway add-in, activated in this domain, with files (a device's map...) put in its folder first, as
        /// the installer puts them there.
        /// </summary>
        public GatewayHost(string addOnCode, params KeyValuePair<string, string>[] files)
        {
            foreach (KeyValuePair<string, string> file in files)
            {
                string path = Path.Combine(GatewayFolder, addOnCode, file.Key);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                _files.Add(path, File.Exists(path) ? File.ReadAllBytes(path) : null);
                File.WriteAllText(path, file.Value);
            }
            Assert.Empty(AddInStore.Update(PipelineFolder));
            AddInStore.UpdateAddIns(GatewayFolder);
            AddInToken token = AddInStore.FindAddIns(typeof(IGateway), PipelineFolder, GatewayFolder)
                .Single(t => t.QualificationData[AddInSegmentType.AddIn]["AddOnCode"] == addOnCode);
            Gateway = token.Activate<IGateway>(AppDomain.CurrentDomain);
            Gateway.Initialize(string.Empty, null, null, RequestBinary, RequestXml);
        }

        public IGateway Gateway { get; }

        public Guid ComponentID { get; } = Guid.NewGuid();

        public Guid ConnectionID { get; private set; }

        /// <summary>The component's settings the server keeps and hands the gateway when it asks.</summary>
        public ConfigurationParameterAndValueContainer Settings { get; } = new ConfigurationParameterAndValueContainer();

        /// <summary>Everything the gateway sent to the server.</summary>
        public List<FENROBEXRecordsContainer> HostRequests { get; } = new List<FENROBEXRecordsContainer>();

        public void Set<T>(StandardConfigurationEnum setting, FENROBEXType type, T value)
        {
            Settings.Add(new StandardConfiguration(setting, type), new FENROBEXValue<T>(value, type));
        }

        public void Set<T>(CustomConfigurationEnum setting, FENROBEXType type, T value)
        {
            Settings.Add(new CustomConfiguration(setting, type), new FENROBEXValue<T>(value, type));
        }

        /// <summary>Open, then a connection for the component (FENROBEXDeviceGateway.GetConnectionID).</summary>
        public IOperationStatus OpenConnection()
        {
            Assert.Equal(StatusCode.Success, Gateway.Open().StatusCode);
            IOperationStatus status = Gateway.OpenConnection(ComponentID, (c, r, x, s, e) => { }, (c, r, b, s, e) => { }, (c, x, s, e) => { }, (c, b, s, e) => { }, out Guid connectionID);
            ConnectionID = connectionID;
            return status;
        }

        /// <summary>One record to the device through the connection; the reply's records as the server reads them.</summary>
        public FENROBEXRecordBase Request(FENROBEXRecordBase record)
        {
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            request.AddRecord(record);
            IOperationStatus status = Gateway.RequestDevice(ConnectionID, request.ID, PQZBinaryWriter.WriteMessage(request), out byte[] response);
            Assert.True(status.StatusCode == StatusCode.Success, status.StatusDescription);
            return PQZBinaryReader.ReadMessage(response).GetRecord(0);
        }

        private byte[] RequestBinary(byte[] request)
        {
            return PQZBinaryWriter.WriteMessage(Answer(PQZBinaryReader.ReadMessage(request)));
        }

        private string RequestXml(string request)
        {
            return PQZxmlWriter.WriteMessage(Answer(PQZxmlReader.ReadMessage(request)), true);
        }

        private FENROBEXResponse Answer(FENROBEXRecordsContainer request)
        {
            lock (HostRequests)
            {
                HostRequests.Add(request);
            }
            FENROBEXResponse response = new FENROBEXResponse(Guid.NewGuid());
            foreach (FENROBEXRecordBase record in request.GetRecords().OfType<GetInstantConfigurationRecord>())
            {
                response.AddRecord(new InstantConfigurationRecord(record.ObjectID, Settings));
            }
            return response;
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, byte[]> file in _files)
            {
                if (file.Value == null)
                {
                    File.Delete(file.Key);
                }
                else
                {
                    File.WriteAllBytes(file.Key, file.Value);
                }
            }
        }

        private static string RepositoryFolder()
        {
            DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (directory != null && !directory.GetFiles("*.sln").Any())
            {
                directory = directory.Parent;
            }
            return directory.FullName;
        }
    }
}

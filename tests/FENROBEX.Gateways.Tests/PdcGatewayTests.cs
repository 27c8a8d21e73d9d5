using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using GSF.PhasorProtocols;
using GSF.TimeSeries;
using GSF.Units.EE;
using Xunit;

namespace FENROBEX.Gateways.Tests
{
    /// <summary>
    /// The PDC gateway (FENROBEX.PDC.Gateway with FENROBEX.PDC) against a PMU speaking IEEE C37.118 over TCP: it reads
    /// the PMU's configuration frame, turns the PMU's real-time data on and answers the server's instant data request
    /// with the last values.
    /// </summary>
    public class PdcGatewayTests
    {
        [Fact]
        public void PdcGatewayReadsThePmusConfigurationAndItsMeasurements()
        {
            using (PmuDevice device = new PmuDevice())
            using (GatewayHost host = Connect(device))
            {

                StandardConfiguration station = new StandardConfiguration(StandardConfigurationEnum.StationName, FENROBEXType.STRING);
                InstantConfigurationRecord configuration = Assert.IsType<InstantConfigurationRecord>(host.Request(new GetInstantConfigurationRecord(host.ComponentID, new[] { station })));
                Assert.Equal("STATION1", configuration.Configuration.GetConfigurationValue<string>(station));

                // The gateway names a channel "station.label.value"; the last value the PMU sent is the reading.
                CustomMeasurementParameter voltage = new CustomMeasurementParameter("STATION1.VA.Magnitude", FENROBEXType.REAL4, new SyncInterval(IntervalSynchronized.IS1SEC), CalculationBase.BU, QuantityEnum.QAVG, AvgCalculationType.RootMeanSquare,
                    details: new MeasurmentsParameterDetails(new StandartUnits(UnitsEnum.STD_VOLT), ""));
                MeasurementParameterAndValue reading = null;
                for (Stopwatch watch = Stopwatch.StartNew(); reading == null && watch.Elapsed.TotalSeconds < 10; Thread.Sleep(100))
                {
                    InstantDataRecord data = Assert.IsType<InstantDataRecord>(host.Request(new GetInstantDataRecord(host.ComponentID, new MeasurementParameterBase[] { voltage })));
                    reading = data.MeasurementContainer.GetAllMeasurementsParameterAndValues().SingleOrDefault();
                }
                Assert.NotNull(reading);
                Assert.Equal(230f, ((FENROBEXValue<float>)reading.MeasurementValue).Value);
            }
        }

        [Fact]
        public void PdcGatewaySendsThePmuTheRealTimeDataCommandItIsAskedFor()
        {
            using (PmuDevice device = new PmuDevice())
            using (GatewayHost host = Connect(device))
            {
                // The command and the data parsers each end their start by turning real-time data on.
                for (Stopwatch watch = Stopwatch.StartNew(); device.Commands.Count(c => c == (byte)DeviceCommand.EnableRealTimeData) < 2 && watch.Elapsed.TotalSeconds < 10; Thread.Sleep(100)) { }

                // The user's command, then the C37.118 command frame (CMD) the PMU must receive for it.
                foreach ((PMUCommandTypeEnum command, DeviceCommand sent) in new[] { (PMUCommandTypeEnum.DisableRealTimeData, DeviceCommand.DisableRealTimeData), (PMUCommandTypeEnum.EnableRealTimeData, DeviceCommand.EnableRealTimeData) })
                {
                    int received = device.Commands.Count;
                    ConfigurationParameterAndValueContainer operation = new ConfigurationParameterAndValueContainer();
                    operation.Add(new StandardConfiguration(StandardConfigurationEnum.CommandToSend, FENROBEXType.UINT1), new FENROBEXValue<byte>((byte)command, FENROBEXType.UINT1));
                    OperationResponseRecord response = Assert.IsType<OperationResponseRecord>(host.Request(new OperationRequestRecord(host.ComponentID, OperationType.SEND_PMU_COMMAND, operation)));
                    Assert.Equal(PQZStatus.OK, response.Status);
                    for (Stopwatch watch = Stopwatch.StartNew(); device.Commands.Count == received && watch.Elapsed.TotalSeconds < 10; Thread.Sleep(100)) { }
                    Assert.Equal((byte)sent, device.Commands.Last());
                }
            }
        }

        /// <summary>The gateway with a connection open to the PMU.</summary>
        private static GatewayHost Connect(PmuDevice device)
        {
            GatewayHost host = new GatewayHost("PMU");
            // The PMU's settings the gateway requires, then where and how it talks to it (TCP both for commands and data).
            host.Set(StandardConfigurationEnum.DeviceAddresses, FENROBEXType.STRING, "127.0.0.1");
            host.Set(StandardConfigurationEnum.DevicePMUDataFormat, FENROBEXType.UINT1, (byte)1);
            host.Set(StandardConfigurationEnum.DevicePMUCoordinateFormat, FENROBEXType.UINT1, (byte)2);
            host.Set(StandardConfigurationEnum.DevicePMUDataRateForPublishedOutputData, FENROBEXType.UINT2, (ushort)50);
            host.Set(StandardConfigurationEnum.STD_DEVICE_IP, FENROBEXType.STRING, "127.0.0.1");
            host.Set(StandardConfigurationEnum.DeviceId, FENROBEXType.UINT2, PmuDevice.IDCode);
            host.Set(StandardConfigurationEnum.ServerPort, FENROBEXType.UINT2, (ushort)device.Port);
            host.Set(StandardConfigurationEnum.ConnectionPort, FENROBEXType.UINT2, (ushort)device.Port);
            host.Set(StandardConfigurationEnum.CommandProtocol, FENROBEXType.UINT1, (byte)CommunicationProtocol.Tcp);
            host.Set(StandardConfigurationEnum.DataProtocol, FENROBEXType.UINT1, (byte)CommunicationProtocol.Tcp);
            Assert.Equal(AddOn.HostView.StatusCode.Success, host.OpenConnection().StatusCode);
            return host;
        }

        /// <summary>
        /// A PMU (IDCODE 7, station STATION1, one voltage phasor VA in floating point and rectangular form, 50 frames a
        /// second): it answers a command for configuration frame 2 with it, and a command turning real-time data on by
        /// sending data frames, 50 a second (VA 230 V, 50.01 Hz).
        /// </summary>
        private sealed class PmuDevice : TcpDevice
        {
            public const ushort IDCode = 7;

            /// <summary>The CMD of each command frame received, in order.</summary>
            public ConcurrentQueue<byte> Commands { get; } = new ConcurrentQueue<byte>();

            protected override void Serve(NetworkStream stream)
            {
                ConfigurationCell cell = new ConfigurationCell { IDCode = IDCode, StationName = "STATION1", Format = 0x0A, NominalFrequency = LineFrequency.Hz50 };
                cell.PhasorDefinitions.Add(new ChannelDefinition { Label = "VA", PhasorType = PhasorType.Voltage });
                ConfigurationFrame configuration = new ConfigurationFrame { IDCode = IDCode, FrameRate = 50, Timestamp = DateTime.UtcNow };
                configuration.Cells.Add(cell);
                while (true)
                {
                    byte[] command = Read(stream, 18);
                    Commands.Enqueue(command[15]);
                    byte[] reply = new byte[0];
                    if (command[15] == (byte)DeviceCommand.SendConfigurationFrame2)
                        reply = configuration.BinaryImage();
                    else if (command[15] == (byte)DeviceCommand.EnableRealTimeData)
                        new Thread(() =>
                        {
                            try
                            {
                                while (true)
                                {
                                    byte[] frame = Data(configuration, cell, DateTime.UtcNow);
                                    lock (stream) stream.Write(frame, 0, frame.Length);
                                    Thread.Sleep(20);
                                }
                            }
                            catch (Exception) { }
                        }) { IsBackground = true }.Start();
                    lock (stream) stream.Write(reply, 0, reply.Length);
                }
            }

            private static byte[] Data(ConfigurationFrame configuration, ConfigurationCell cell, DateTime time)
            {
                DataCell data = new DataCell { ConfigurationCell = cell, FrequencyValue = new ChannelValue { Measurements = new IMeasurement[] { new Measurement { Value = 50.01 }, new Measurement() } } };
                data.PhasorValues.Add(new ChannelValue { Definition = (ChannelDefinition)cell.PhasorDefinitions[0], Real = 230 });
                DataFrame frame = new DataFrame { IDCode = IDCode, Timestamp = time, ConfigurationFrame = configuration };
                frame.Cells.Add(data);
                return frame.BinaryImage();
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer.Records;
using Xunit;

namespace FENROBEX.Gateways.Tests
{
    /// <summary>
    /// The Modbus gateways (FENROBEX.ModbusGateway, FENROBEX.FastModbusGateway) against a Modbus TCP device: the
    /// component's map (a file of the add-in's Configurations/Mappings) tells which registers hold a reading and a
    /// setting.
    /// </summary>
    public class ModbusGatewayTests
    {
        // The device's RMS voltage (float at 100) and its nominal voltage setting (float at 200), both function 3.
        private static readonly MeasurementParameterBase Voltage = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_RMS_IS1SEC_QAVG_CH_1");
        private static readonly StandardConfiguration Nominal = new StandardConfiguration(StandardConfigurationEnum.VoltageNominal, FENROBEXType.REAL8);

        private static KeyValuePair<string, string> Map(string name)
        {
            string item = "<Item><ParamName>{0}</ParamName><ValueSize>4</ValueSize><ValueType>REAL4</ValueType><FC>3</FC><ReadAdress>{1}</ReadAdress><ValueTypeInScada>REAL4</ValueTypeInScada></Item>";
            return new KeyValuePair<string, string>("Configurations/Mappings/" + name + ".xml",
                "<ModbusMap><Parameters>" + string.Format(item, Voltage.BuidCodeFromParameter(), 100) + string.Format(item, Nominal, 200) + "</Parameters></ModbusMap>");
        }

        private static ModbusDevice Meter()
        {
            ModbusDevice device = new ModbusDevice();
            device.SetFloat(100, 231.5f);
            device.SetFloat(200, 230f);
            return device;
        }

        private static void ReadsTheSettingAndTheReading(GatewayHost host)
        {
            Assert.Equal(AddOn.HostView.StatusCode.Success, host.OpenConnection().StatusCode);

            InstantConfigurationRecord settings = Assert.IsType<InstantConfigurationRecord>(host.Request(new GetInstantConfigurationRecord(host.ComponentID, new[] { Nominal })));
            Assert.Equal(230.0, settings.Configuration.GetConfigurationValue<double>(Nominal));

            InstantDataRecord data = Assert.IsType<InstantDataRecord>(host.Request(new GetInstantDataRecord(host.ComponentID, new[] { Voltage })));
            Assert.Equal(231.5f, ((FENROBEXValue<float>)data.MeasurementContainer.GetAllMeasurementsParameterAndValues().Single().MeasurementValue).Value);
        }

        [Fact]
        public void ModbusGatewayReadsTheDevicesRegisters()
        {
            using (ModbusDevice device = Meter())
            using (GatewayHost host = Modbus(device.Port))
            {
                ReadsTheSettingAndTheReading(host);
            }
        }

        [Fact]
        public void ModbusGatewayReportsADeviceThatDoesNotAnswerAsAnErrorRecord()
        {
            int port;
            using (ModbusDevice device = new ModbusDevice())
            {
                port = device.Port;
            }
            using (GatewayHost host = Modbus(port))
            {
                // The connection is only the device's address: opening it succeeds, the reading fails.
                Assert.Equal(AddOn.HostView.StatusCode.Success, host.OpenConnection().StatusCode);
                ErrorRecord error = Assert.IsType<ErrorRecord>(host.Request(new GetInstantConfigurationRecord(host.ComponentID, new[] { Nominal })));
                Assert.Equal(PQZStatus.GENERAL_ERROR, error.Status);
            }
        }

        [Fact]
        public void FastModbusGatewayReadsTheDevicesRegisters()
        {
            using (ModbusDevice device = Meter())
            using (GatewayHost host = Modbus(device.Port, "FastModbusGateway"))
            {
                // FastModbus asks for its map's name typed List, as its own device settings give it.
                host.Set(CustomConfigurationEnum.MODBUS_GATEWAY_MAPPING_CODES, FENROBEXType.List, "TestMeter");
                // Without a connection type it takes the device for a serial one.
                host.Set(StandardConfigurationEnum.STD_MODBUS_CONNECTION_TYPE, FENROBEXType.INT4, (int)ModbusConnectionTypeEnum.TCP);
                ReadsTheSettingAndTheReading(host);
            }
        }

        private static GatewayHost Modbus(int port, string addOnCode = "Modbus")
        {
            GatewayHost host = new GatewayHost(addOnCode, Map("TestMeter"));
            host.Set(StandardConfigurationEnum.STD_DEVICE_IP, FENROBEXType.STRING, "127.0.0.1");
            host.Set(StandardConfigurationEnum.STD_MODBUS_GATEWAY_PORT, FENROBEXType.UINT4, (uint)port);
            host.Set(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID, FENROBEXType.INT4, 1);
            host.Set(CustomConfigurationEnum.MODBUS_GATEWAY_MAPPING_CODES, FENROBEXType.STRING, "TestMeter");
            host.Set(CustomConfigurationEnum.MODBUS_NUM_BIT_FC3, FENROBEXType.INT4, 16);
            // A zone id the machine knows: an empty one reaches the gateway as no value (PQZ XML writes "" as no values).
            host.Set(StandardConfigurationEnum.TimeZoneId, FENROBEXType.STRING, "UTC");
            host.Set(StandardConfigurationEnum.STD_MAX_NUM_REGISTERS_UNION_IN_REQUEST, FENROBEXType.INT4, 100);
            host.Set(StandardConfigurationEnum.STD_MODBUS_GATEWAY_TIME_PARSE, FENROBEXType.STRING, "None");
            return host;
        }
    }
}

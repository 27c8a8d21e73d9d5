using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer.Records;
using Xunit;

namespace FENROBEX.Gateways.Tests
{
    /// <summary>
    /// The Jalrino UF2 gateway (FENROBEX.Jalrino.Gateway): live readings and settings come over Modbus TCP by the
    /// add-in's map (Configurations/Mappings/JalrinoUF2.xml); the archive protocol (JalrinoService) is used only for
    /// stored data.
    /// </summary>
    public class JalrinoGatewayTests
    {
        private static readonly MeasurementParameterBase Voltage = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_RMS_IS1SEC_QAVG_CH_1");
        private static readonly StandardConfiguration Nominal = new StandardConfiguration(StandardConfigurationEnum.VoltageNominal, FENROBEXType.REAL8);

        [Fact]
        public void JalrinoGatewayReadsTheDevicesRegisters()
        {
            // Function 4: without the addressing settings the connection takes 16-bit registers for it.
            string item = "<Item><ParamName>{0}</ParamName><ValueSize>4</ValueSize><ValueType>REAL4</ValueType><FC>4</FC><ReadAdress>{1}</ReadAdress><ValueTypeInScada>REAL4</ValueTypeInScada></Item>";
            string map = "<ModbusMap><Parameters>" + string.Format(item, Voltage.BuidCodeFromParameter(), 100) + string.Format(item, Nominal, 200) + "</Parameters></ModbusMap>";
            using (ModbusDevice device = new ModbusDevice())
            using (GatewayHost host = new GatewayHost("Jalrino UF2", new KeyValuePair<string, string>("Configurations/Mappings/JalrinoUF2.xml", map)))
            {
                device.SetFloat(100, 231.5f);
                device.SetFloat(200, 230f);
                // TryCreateConnection hands these to the connection by position: the log user name is its time zone,
                // the transaction id its register limit.
                host.Set(StandardConfigurationEnum.NETWORK_SERVER_URI, FENROBEXType.STRING, "127.0.0.1");
                host.Set(StandardConfigurationEnum.GATEWAY_COM_PORT, FENROBEXType.UINT4, (uint)device.Port);
                host.Set(StandardConfigurationEnum.STD_GATEWAY_SLAVE_ID, FENROBEXType.INT4, 1);
                host.Set(StandardConfigurationEnum.IGNORE_CERTIFICATE_CHECKS, FENROBEXType.BOOL, false);
                host.Set(StandardConfigurationEnum.IS_SECURE_CONNECTION, FENROBEXType.BOOL, false);
                host.Set(StandardConfigurationEnum.COMMUNICATION_LOG_USERNAME, FENROBEXType.STRING, "UTC");
                host.Set(StandardConfigurationEnum.GATEWAY_TRANSACTION_ID, FENROBEXType.INT4, 100);
                host.Set(StandardConfigurationEnum.COMMUNICATION_LOG_ENABLED, FENROBEXType.BOOL, false);
                host.Set(StandardConfigurationEnum.RESPONSE_TIMESTAMP_TIMEZONE_FORMAT_IDENTIFIER, FENROBEXType.STRING, "None");
                host.Set(StandardConfigurationEnum.REPORT_TIMESTAMPS_OFFSET_FORMAT, FENROBEXType.BOOL, true);
                Assert.Equal(AddOn.HostView.StatusCode.Success, host.OpenConnection().StatusCode);

                InstantConfigurationRecord settings = Assert.IsType<InstantConfigurationRecord>(host.Request(new GetInstantConfigurationRecord(host.ComponentID, new[] { Nominal })));
                Assert.Equal(230.0, settings.Configuration.GetConfigurationValue<double>(Nominal));
                InstantDataRecord data = Assert.IsType<InstantDataRecord>(host.Request(new GetInstantDataRecord(host.ComponentID, new[] { Voltage })));
                Assert.Equal(231.5f, ((FENROBEXValue<float>)data.MeasurementContainer.GetAllMeasurementsParameterAndValues().Single().MeasurementValue).Value);
            }
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using Xunit;

namespace FENROBEX.Gateways.Tests
{
    /// <summary>
    /// The Telbetec G3 gateway (FENROBEX.Telbetec.Gateway) on its serial port: opening the component's connection asks
    /// the controller for its identity (registers 0-5), then live readings are read from the registers of the add-in's
    /// map (Configurations/Mappings, here one DSP float: a mantissa word over 2^15 and a power of two).
    /// </summary>
    public class TelbetecGatewayTests
    {
        private static readonly MeasurementParameterBase Voltage = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_RMS_IS1SEC_QAVG_CH_1");

        [Fact]
        public void TelbetecGatewayReadsTheControllersRegistersOverItsSerialPort()
        {
            string map = "<TelbetecMap><Parameters><Parameter><ParamName>" + Voltage.BuidCodeFromParameter() + "</ParamName><Type>DSP_FLOAT</Type><Address>40</Address><IsWritable>false</IsWritable></Parameter></Parameters></TelbetecMap>";
            using (TelbetecDevice device = new TelbetecDevice(7))
            using (GatewayHost host = new GatewayHost("Telbetec", new KeyValuePair<string, string>("Configurations/Mappings/Telbetec.xml", map)))
            {
                // 231.5 = 29632 / 2^15 * 2^8.
                device.Registers[40] = 29632;
                device.Registers[41] = 8;
                // The box code keeps its default (0): in the host's XML answer FENROBEX.Data gives SerialNumber, which
                // FENROBEX.Telbetec.Gateway reads as the box code (UINT2), the type STRING.
                host.Set(StandardConfigurationEnum.PortName, FENROBEXType.STRING, device.PortName);
                host.Set(StandardConfigurationEnum.BaudRate, FENROBEXType.INT4, 9600);
                Assert.Equal(AddOn.HostView.StatusCode.Success, host.OpenConnection().StatusCode);

                InstantDataRecord data = Assert.IsType<InstantDataRecord>(host.Request(new GetInstantDataRecord(host.ComponentID, new[] { Voltage })));
                Assert.Equal(231.5f, ((FENROBEXValue<float>)data.MeasurementContainer.GetAllMeasurementsParameterAndValues().Single().MeasurementValue).Value);
            }
        }

        [Fact]
        public void TelbetecGatewayPutsTheOperatingModeItFoundBackAfterAnLcmTest()
        {
            string map = "<TelbetecMap><Parameters>"
                + Register("G3_Operation_mode", "WORD", 100) + Register("G3_GroupsInstalled", "WORD", 101)
                + Register("G3_MANUAL_CONNECTED_STEPS", "WORD", 102) + Register("G3_TOTAL_CONNECTED_CAPS", "DSP_FLOAT", 104)
                + Register("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_1", "DSP_FLOAT", 110) + Register("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_2", "DSP_FLOAT", 112)
                + Register("G3_REAPWR_ISCYC_BCYC_QSAMPLE_UP123_FEEDER_3", "DSP_FLOAT", 114) + "</Parameters></TelbetecMap>";
            using (TelbetecDevice device = new TelbetecDevice(7))
            using (GatewayHost host = new GatewayHost("Telbetec", new KeyValuePair<string, string>("Configurations/Mappings/Telbetec.xml", map)))
            {
                // The controller runs in operating mode 2, neither manual start (1) nor 0, with 6 groups installed.
                device.Registers[100] = 2;
                device.Registers[101] = 6;
                host.Set(StandardConfigurationEnum.PortName, FENROBEXType.STRING, device.PortName);
                host.Set(StandardConfigurationEnum.BaudRate, FENROBEXType.INT4, 9600);
                Assert.Equal(AddOn.HostView.StatusCode.Success, host.OpenConnection().StatusCode);

                // The test switches the controller to manual start and back; its readings (all 0 here) come back as the result.
                Assert.IsType<OperationResponseRecord>(host.Request(new OperationRequestRecord(host.ComponentID, OperationType.RunLcmTest, null)));
                Assert.Equal(2, device.Registers[100]);
            }
        }

        private static string Register(string name, string type, int address)
        {
            return "<Parameter><ParamName>" + name + "</ParamName><Type>" + type + "</Type><Address>" + address + "</Address><IsWritable>true</IsWritable></Parameter>";
        }
    }
}

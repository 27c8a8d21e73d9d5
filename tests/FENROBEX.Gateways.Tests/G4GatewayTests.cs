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
    /// The G4 JSON gateway (FENROBEX.Json.G4) against a G4 meter's web pages: it signs in, then asks getConfData for
    /// the codes its map (a file of the add-in's Configurations/Mappings) gives the reading and the setting.
    /// </summary>
    public class G4GatewayTests
    {
        private static readonly MeasurementParameterBase Voltage = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_RMS_IS1SEC_QAVG_CH_1");
        private static readonly StandardConfiguration Nominal = new StandardConfiguration(StandardConfigurationEnum.VoltageNominal, FENROBEXType.REAL8);

        private static string Meter(string page) =>
            page.StartsWith("/goform/signIn?g4pwd=secret&") ? "{\"jsonData\":{\"cID\":\"7\",\"unID\":\"9\",\"websError\":0}}"
            : page == "/goform/getConfData?cID=7&unID=9&rqCnt=1&a0=17" ? "{\"jsonData\":{\"a0\":231.5}}"
            : page == "/goform/getConfData?cID=7&unID=9&rqCnt=1&a0=35" ? "{\"jsonData\":{\"a0\":\"230\"}}"
            : null;

        [Fact]
        public void G4GatewaySignsInAndReadsTheMetersValues()
        {
            string map = "<Map><Item><ParamName>" + Voltage.BuidCodeFromParameter() + "</ParamName><Code>17</Code><ValueType>REAL4</ValueType></Item>" +
                "<Item IsConfiguration=\"true\"><ParamName>" + Nominal + "</ParamName><Code>35</Code><ValueType>REAL8</ValueType></Item></Map>";
            using (HttpDevice device = new HttpDevice(Meter))
            using (GatewayHost host = new GatewayHost("Json_G4", new KeyValuePair<string, string>("Configurations/Mappings/G4.xml", map)))
            {
                host.Set(StandardConfigurationEnum.STD_DEVICE_IP, FENROBEXType.STRING, "127.0.0.1");
                host.Set(StandardConfigurationEnum.J_PORT, FENROBEXType.STRING, device.Port.ToString());
                host.Set(StandardConfigurationEnum.STD_PASSWORD, FENROBEXType.STRING, "secret");
                Assert.Equal(AddOn.HostView.StatusCode.Success, host.OpenConnection().StatusCode);

                InstantConfigurationRecord settings = Assert.IsType<InstantConfigurationRecord>(host.Request(new GetInstantConfigurationRecord(host.ComponentID, new[] { Nominal })));
                Assert.Equal(230.0, settings.Configuration.GetConfigurationValue<double>(Nominal));
                InstantDataRecord data = Assert.IsType<InstantDataRecord>(host.Request(new GetInstantDataRecord(host.ComponentID, new[] { Voltage })));
                Assert.Equal(231.5f, ((FENROBEXValue<float>)data.MeasurementContainer.GetAllMeasurementsParameterAndValues().Single().MeasurementValue).Value);
            }
        }
    }
}

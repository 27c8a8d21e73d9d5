using System;
using System.IO;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Gateways.Tests;
using FENROBEX.PQZxml;
using FENROBEX.Server.Common.GlobalConfigurations;
using Xunit;

namespace FENROBEX.LocalService.Tests
{
    // A G4 meter (the default unit type G4_Fix, read through the G4 JSON gateway) added to the started local server with
    // the settings FENROBEX.Client.SetupModule's add-component wizard sends: the unit type's mandatory groups and their
    // settings as the server gives them, the meter's address on this machine and its password. A client's instant data
    // request for the new component is answered with the meter's reading. The meter's map goes into the gateway's
    // folder before the server starts (the gateway reads its maps when it opens, beside the empty map it ships) and is
    // removed afterwards.
    public partial class LocalServerTests
    {
        [Fact]
        public void ADeviceAddedByTheClientIsReadThroughItsGatewayForTheClient()
        {
            WithG4Meter((meter, voltage) =>
            {
                using (var local = new LocalServer(DataBaseType.SQLite))
                {
                    Guid session = local.LogIn();
                    Assert.Equal(231.5f, ReadInstant(local, session, local.AddG4Meter(session, "G4", meter.Port), voltage));
                }
            });
        }

        // The meter's map in the gateway's folder beside the one it ships (removed afterwards): the voltage, by default
        // the parameter a client asks for, read from the meter's code 17; and the fake meter answering it, 231.5 V, while
        // answering() is true.
        private static void WithG4Meter(Action<HttpDevice, MeasurementParameterBase> test, string parameter = "STD_RMS_IS1SEC_QAVG_CH_1", Func<bool> answering = null)
        {
            MeasurementParameterBase voltage = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(parameter);
            string map = Path.Combine(FENROBEXGlobalConfigurations.TryGetSolutionDirectoryInfo().FullName, "bin", "FENROBEX", "AddOns", "Gateway", "Json_G4", "Configurations", "Mappings", "G4.xml");
            File.WriteAllText(map, "<Map><Item><ParamName>" + voltage.BuidCodeFromParameter() + "</ParamName><Code>17</Code><ValueType>REAL4</ValueType></Item></Map>");
            try
            {
                using (var meter = new HttpDevice(page => answering?.Invoke() == false ? null : page.StartsWith("/goform/signIn?g4pwd=secret&") ? "{\"jsonData\":{\"cID\":\"7\",\"unID\":\"9\",\"websError\":0}}"
                    : page == MeterRead ? "{\"jsonData\":{\"a0\":231.5}}" : null))
                    test(meter, voltage);
            }
            finally
            {
                File.Delete(map);
            }
        }

        // The meter's reading of code 17, as the gateway asks for it.
        private const string MeterRead = "/goform/getConfData?cID=7&unID=9&rqCnt=1&a0=17";

        private static float ReadInstant(LocalServer local, Guid session, Guid component, MeasurementParameterBase parameter)
        {
            var read = new FENROBEXRequest(Guid.NewGuid(), session);
            read.AddRecord(new GetInstantDataRecord(component, new[] { parameter }));
            var data = Assert.IsType<InstantDataRecord>(((FENROBEXResponse)PQZxmlReader.ReadMessage(local.Server.RequestXML(PQZxmlWriter.WriteMessage(read, true)))).GetRecord(0));
            return ((FENROBEXValue<float>)data.MeasurementContainer.GetAllMeasurementsParameterAndValues().Single().MeasurementValue).Value;
        }
    }
}

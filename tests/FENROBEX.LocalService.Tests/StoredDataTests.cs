using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Gateways.Tests;
using FENROBEX.PQZxml;
using FENROBEX.Server.Service;
using TelroLor;
using Xunit;

namespace FENROBEX.LocalService.Tests
{
    // The server's own periodic fetch of a G4 meter added as in DeviceComponentTests (the default unit type G4_Fix enables
    // data acquisition and instant fetching, types channel 1 as voltage and lists its voltage as an instant parameter): with no client request for
    // it, the value is read from the meter and stored in the component's database, and a client's historical request
    // (GetBaseDataRecord, as FENROBEX.Client.InvestigationModule's investigation service sends it) for a time range
    // answers it.
    public partial class LocalServerTests
    {
        [Fact]
        public void TheServerFetchesAMeterByItselfAndAnswersTheStoredValueToAHistoricalRequest()
        {
            WithG4Meter((meter, voltage) =>
            {
                using (var local = new LocalServer(DataBaseType.SQLite))
                {
                    PQZDateTime start = PQZDateTime.UtcNowTelroLor;
                    Guid session = local.LogIn();
                    Guid component = local.AddG4Meter(session, "G4", meter.Port);

                    FENROBEXRecordBase answer = null;
                    for (Stopwatch wait = Stopwatch.StartNew(); wait.Elapsed < TimeSpan.FromSeconds(30); Thread.Sleep(2000))
                    {
                        var read = new FENROBEXRequest(Guid.NewGuid(), session);
                        read.AddRecord(new GetBaseDataRecord(component, start.TicksTelroLor, PQZDateTime.UtcNowTelroLor.TicksTelroLor,
                            new List<MeasurementParameterBase> { voltage }, CalculationTypeEnum.ALL_DATA));
                        answer = ((FENROBEXResponse)PQZxmlReader.ReadMessage(local.Server.RequestXML(PQZxmlWriter.WriteMessage(read, true)))).GetRecord(0);
                        if (answer is BaseDataRecord stored && stored.MeasurementContainer.GetAllMeasurementsParameterAndValues().Any(v => v.MeasurementValues?.Any(m => m.ToString() == "231.5") == true))
                            break;
                    }
                    Assert.Contains(meter.Requests, r => r == MeterRead);
                    var values = Assert.IsType<BaseDataRecord>(answer).MeasurementContainer.GetAllMeasurementsParameterAndValues();
                    // One reading on the request's one-second grid, the other seconds holes.
                    Assert.Contains(values.Single().MeasurementValues, v => v.ToString() == "231.5");
                }
            }, "STD_RMS_IS1SEC_BCYC_QAVG_CH_1");
        }

        // The error path: the server's fetch has read the meter (the component is Connected), then the meter stops
        // answering. The fetch's own failure stores no event (the gateway's ErrorRecord only ends the request); a
        // client's instant read that fails stores the component's Communication event, and a client's events request
        // reads it back from the component's database.
        [Fact]
        public void AMeterThatStopsAnsweringLeavesACommunicationEventInTheComponentDatabase()
        {
            bool answering = true;
            WithG4Meter((meter, voltage) =>
            {
                using (var local = new LocalServer(DataBaseType.SQLite))
                {
                    PQZDateTime start = PQZDateTime.UtcNowTelroLor;
                    Guid session = local.LogIn();
                    Guid component = local.AddG4Meter(session, "G4", meter.Port);
                    for (Stopwatch wait = Stopwatch.StartNew(); wait.Elapsed < TimeSpan.FromSeconds(20) && !meter.Requests.Contains(MeterRead); Thread.Sleep(500)) { }
                    Thread.Sleep(1000);
                    answering = false;

                    var read = new FENROBEXRequest(Guid.NewGuid(), session);
                    read.AddRecord(new GetInstantDataRecord(component, new[] { voltage }));
                    var data = Assert.IsType<InstantDataRecord>(((FENROBEXResponse)PQZxmlReader.ReadMessage(local.Server.RequestXML(PQZxmlWriter.WriteMessage(read, true)))).GetRecord(0));
                    Assert.Equal(PQZStatus.ClientOffline, data.MeasurementContainer.GetAllMeasurementsParameterAndValues().Single().Status);

                    FENROBEXRecordBase answer = null;
                    for (Stopwatch wait = Stopwatch.StartNew(); wait.Elapsed < TimeSpan.FromSeconds(10); Thread.Sleep(1000))
                    {
                        var events = new FENROBEXRequest(Guid.NewGuid(), session);
                        events.AddRecord(new GetEventsRecord(component, start.TicksTelroLor, PQZDateTime.UtcNowTelroLor.TicksTelroLor));
                        answer = ((FENROBEXResponse)PQZxmlReader.ReadMessage(local.Server.RequestXML(PQZxmlWriter.WriteMessage(events, true)))).GetRecord(0);
                        if ((answer as EventsRecord)?.GetEventsContainer().Any(e => e.Class == EventClass.Communication) == true)
                            break;
                    }
                    Assert.Contains(Assert.IsType<EventsRecord>(answer).GetEventsContainer(), e => e is SystemEvent && e.Class == EventClass.Communication);
                }
            }, "STD_RMS_IS1SEC_BCYC_QAVG_CH_1", () => answering);
        }
    }
}

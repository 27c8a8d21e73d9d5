using System;
using System.Collections.Generic;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;
using FENROBEX.LocalService.Tests;
using TelroLor;
using Xunit;

namespace FENROBEX.Investigation.Tests
{
    public class InvestigationQueryTests
    {
        // The investigation chart's query for one component over a day, built as InvestigationService's
        // CreateGetChartMeasurementDataRequestList builds it (one GetBaseDataRecord per component), in the PQZ XML
        // the client sends in the master admin's session to the started local server, which looks the component up (none here).
        [Fact]
        public void TheQueryForAComponentAndADayReachesTheServerWhichAnswersIt()
        {
            Guid component = Guid.NewGuid();
            var start = new PQZDateTime(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            var activePower = new NetworkFeederMeasurementParameter(0, 0, 1, PhaseMeasurementEnum.UP123, Group.ACTPWR,
                new SyncInterval(IntervalSynchronized.IS10MIN), CalculationBase.B10MIN, QuantityEnum.QAVG);
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out uint? timeZoneID, out long utcOffsetInMinutes);
            using var local = new LocalServer(DataBaseType.SQLite);
            var request = new FENROBEXRequest(Guid.NewGuid(), local.LogIn());
            request.AddRecord(new GetBaseDataRecord(component, start.TicksTelroLor, start.AddDays(1).TicksTelroLor, new List<MeasurementParameterBase> { activePower },
                CalculationTypeEnum.ExcludingBadData, 0, utcOffsetInMinutes, null, false, timeZoneID, false, true, FlaggingApproachEnum.PolyPhase, true));
            string xml = PQZxmlWriter.WriteMessage(request, true);

            var read = (GetBaseDataRecord)((FENROBEXRequest)PQZxmlReader.ReadMessage(xml)).GetRecord(0);
            Assert.Equal(component, read.ObjectID);
            Assert.Equal(start.TicksTelroLor, read.StartTime);
            Assert.Equal(start.AddDays(1).TicksTelroLor, read.EndTime);
            Assert.Equal(Group.ACTPWR, ((NetworkFeederMeasurementParameter)read.Parameters[0]).Group);

            var answer = (FENROBEXResponse)PQZxmlReader.ReadMessage(local.Server.RequestXML(xml));
            Assert.Equal(PQZStatus.No_Such_Object, ((ErrorRecord)answer.GetRecord(0)).Status);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using TelroLor;
using Xunit;

namespace FENROBEX.Formats.Tests
{
    public class PQZBinaryTests
    {
        [Fact]
        public void GetBaseDataRequestIsWrittenAndReadBack()
        {
            var start = new PQZDateTime(2024, 1, 1);
            var record = new GetBaseDataRecord(Guid.NewGuid(), start.TicksTelroLor, (start + PQZTimeSpan.FromHours(1)).TicksTelroLor,
                new List<MeasurementParameterBase> { PQZxmlTests.Rms(1), PQZxmlTests.Rms(2) }, CalculationTypeEnum.FORCE_DB_DATA, 100,
                isMondayStartOfWeek: true, flaggingApproach: FlaggingApproachEnum.ByChannel);
            var request = new FENROBEXRequest(Guid.NewGuid(), Guid.NewGuid());
            request.AddRecord(record);

            var read = PQZBinaryReader.ReadMessage(PQZBinaryWriter.WriteMessage(request));

            Assert.IsType<FENROBEXRequest>(read);
            var readRecord = Assert.IsType<GetBaseDataRecord>(read.GetRecords().Single());
            Assert.Equal(new object[] { record.ObjectID, record.StartTime, record.EndTime, record.CalculationType, record.WhishedPoints, true, FlaggingApproachEnum.ByChannel },
                new object[] { readRecord.ObjectID, readRecord.StartTime, readRecord.EndTime, readRecord.CalculationType, readRecord.WhishedPoints, readRecord.IsMondayStartOfWeek, readRecord.FlaggingApproach });
            Assert.Equal(record.Parameters, readRecord.Parameters);
        }

        [Fact]
        public void StatisticsResponseKeepsRegularAndWaveCycleValuesAndOnlyTheStatusOfAFailedOne()
        {
            PQZxmlTests.AssertStatisticsResponse(PQZBinaryReader.ReadMessage(PQZBinaryWriter.WriteMessage(PQZxmlTests.StatisticsResponse())));
        }

        [Fact]
        public void AnEventWithADescriptionIsWrittenTheSameEachTime()
        {
            var start = new PQZDateTime(2024, 3, 1, 10, 0, 0);
            var sag = new PQEvent(start, start + PQZTimeSpan.FromSeconds(2), PQZTimeSpan.FromSeconds(2), EventClass.EVENT_CLASSIFICATION_UNBALANCE,
                1, 0, 7, 3.5f, 2.1f, new int[0], new uint[0], new uint[0], new EventPhases(), "", 0, 42, Guid.NewGuid()) { Description = "Feeder 7" };
            var response = new FENROBEXResponse(Guid.NewGuid());
            response.AddRecord(new EventsRecord(sag.ObjectID, PQZStatus.OK, start.TicksTelroLor, start.TicksTelroLor,
                EventRequestTypeEnum.DETAILED_EVENT_STRUCTURE_WITH_MASK_AGGREGATION, 1, new EventsContainer(new List<EventBase> { sag })));

            byte[] first = PQZBinaryWriter.WriteMessage(response);

            Assert.Equal(first, PQZBinaryWriter.WriteMessage(response));
            Assert.Equal("Feeder 7", sag.Description);
        }
    }
}

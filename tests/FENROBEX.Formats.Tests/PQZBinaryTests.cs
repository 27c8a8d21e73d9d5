using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Configurations.Enums;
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
    }
}

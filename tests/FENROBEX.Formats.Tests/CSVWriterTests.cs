using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.CSVEngine.Writer;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using Xunit;

namespace FENROBEX.Formats.Tests
{
    public class CSVWriterTests
    {
        [Fact]
        public void DataIsWrittenUnderItsHeadersWithStatusAndAHoleAsNaN()
        {
            var compID = Guid.NewGuid();
            var start = new PQZDateTime(2024, 1, 1);
            var times = new List<PQZDateTime> { start, start + PQZTimeSpan.FromMinutes(10) };
            var parameters = new List<MeasurementParameterBase> { PQZxmlTests.Rms(1), PQZxmlTests.Rms(2) };
            var values = new MeasurementParameterAndValuesContainer();
            values.Add(parameters[0], new List<BaseValue> { new BaseDataValue<float>(230.5f, FENROBEXType.REAL4), new BaseDataValue<float>(231.25f, FENROBEXType.REAL4) });
            values.Add(parameters[1], new List<BaseValue> { new BaseDataValue<float>(229f, FENROBEXType.REAL4), new BaseDataValue<float>(0f, FENROBEXType.REAL4, DataValueStatus.HOLE) });
            var container = new FENROBEXRecordsContainer(new List<FENROBEXRecordBase>
            {
                new BaseDataRecord(compID, PQZStatus.OK, start, times[1], start, times[1], times, values)
            });
            string path = Path.GetTempFileName();
            File.Delete(path);
            var writer = new CSVWriter(path, ",");

            writer.WriteHeadersToFile(new List<List<MeasurementParameterBase>> { parameters }, new List<string> { "Site" }, out List<string> headerLog, true);
            writer.WriteDataToFile(container, new List<List<MeasurementParameterBase>> { parameters }, new List<Guid> { compID },
                PQZTimeSpan.FromHours(0), true, true, out List<string> dataLog, null, true);

            string[] lines = File.ReadAllLines(path);
            File.Delete(path);
            Assert.Empty(headerLog);
            Assert.Empty(dataLog);
            Assert.Equal(3, lines.Length);
            Assert.StartsWith("Date and Time,", lines[0]);
            Assert.EndsWith(",Status", lines[0]);
            Assert.Equal("2024-01-01T00:00:00.0000000Z,230.5,1,229,1", lines[1]);
            Assert.Equal("2024-01-01T00:10:00.0000000Z,231.25,1,NaN,0", lines[2]);
        }
    }
}

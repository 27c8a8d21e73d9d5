using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Protocols.PQDIF;
using Xunit;

namespace FENROBEX.PQDIF.Tests
{
    public class PQDIFConverterTests
    {
        [Fact]
        public void PQDIFFileIsReadIntoPQZRecords()
        {
            FENROBEXRecordsContainer records = new PQSPQDIFEngine(null, null, null, null, Guid.Empty).CreateRecordsFromPQDIFDataFile(new MemoryStream(PQDIFFiles.OneDayOfV1N()), out List<string> log);

            Assert.Empty(log);
            BaseDataRecord data = records.GetRecords().OfType<BaseDataRecord>().Single();
            MeasurementParameterAndValues first = data.MeasurementContainer.GetAllMeasurementsParameterAndValues().First();
            // Twelve values a day: the two-hour interval and base, and a plain value (no quantity).
            Assert.Equal("V1N_IS2HOUR_B2HOUR_NONE", first.MeasurementParameter.ToString());
            Assert.Equal(12, first.MeasurementValues.Count);
        }
    }
}

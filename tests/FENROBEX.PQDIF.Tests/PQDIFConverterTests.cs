using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.AddOn.Views.Converter;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Protocols.PQDIF;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQDif;
using FENROBEX.PQDif.Data;
using FENROBEX.PQDif.PQDifBinary;
using FENROBEX.PQDIFToPQZConverter;
using Xunit;

namespace FENROBEX.PQDIF.Tests
{
    public class PQDIFConverterTests
    {
        /// <summary>
        /// A PQDIF file with one day of a V1N channel, as 136's writer makes it.
        /// </summary>
        private static MemoryStream PQDIFFile()
        {
            DataParameter parameter = new DataParameter(false) { ChannelName = "V1N", PhaseID = Phase.ID_PHASE_AN };
            parameter.__GenerateRandomData();
            DataParameterList list = new DataParameterList { parameter };
            list.StartTime = list.CreateTime = list.TriggeredTime = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            list.EndTime = list.StartTime.AddDays(1);
            MemoryStream stream = new MemoryStream();
            using (PQDifWriter writer = new PQDifWriter(stream, true) { Title = "test" })
            {
                writer.WriteHeader();
                writer.WriteData(list, true, true);
            }
            return new MemoryStream(stream.ToArray());
        }

        [Fact]
        public void PQDIFFileIsReadIntoPQZRecords()
        {
            FENROBEXRecordsContainer records = new PQSPQDIFEngine(null, null, null, null, Guid.Empty).CreateRecordsFromPQDIFDataFile(PQDIFFile(), out List<string> log);

            Assert.Empty(log);
            BaseDataRecord data = records.GetRecords().OfType<BaseDataRecord>().Single();
            MeasurementParameterAndValues first = data.MeasurementContainer.GetAllMeasurementsParameterAndValues().First();
            // Twelve values a day: the two-hour interval and base, and a plain value (no quantity).
            Assert.Equal("V1N_IS2HOUR_B2HOUR_NONE", first.MeasurementParameter.ToString());
            Assert.Equal(12, first.MeasurementValues.Count);
        }

        [Fact]
        public void ConverterHandsOutRecordsUntilTheFileEnds()
        {
            PQDIFConverter converter = new PQDIFConverter();
            Stream record = new MemoryStream();
            Assert.Equal(StatusCode.Success, converter.InitiateConverter(null, new[] { PQDIFFile() }, out Guid id).Code);

            List<long> records = new List<long>();
            IOperationStatus status;
            while ((status = converter.GetNextRecord(id, ref record, out List<string> log)).Code == StatusCode.Success && records.Count < 10)
            {
                records.Add(record.Length);
                record = new MemoryStream();
            }
            Assert.Equal(StatusCode.NoMoreRecords, status.Code);
            Assert.NotEmpty(records.Where(length => length > 0));
            // The task is gone after the end of the file.
            Assert.Equal("Input file has incorrect arguments", converter.GetNextRecord(id, ref record, out _).Description);
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using Group = FENROBEX.Data.Measurements.Enums.Group;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.ExcelEngine;
using TelroLor;
using Xunit;

namespace FENROBEX.Tasks.Data.Tests
{
    public class ExcelEngineTests
    {
        private static List<List<string>> Rows(SpreadsheetDocument doc, string sheetName)
        {
            var sheet = doc.WorkbookPart.Workbook.Descendants<Sheet>().Single(s => s.Name == sheetName);
            var part = (WorksheetPart)doc.WorkbookPart.GetPartById(sheet.Id);
            return part.Worksheet.Descendants<Row>().Select(r => r.Elements<Cell>().Select(c => c.CellValue?.Text).ToList()).ToList();
        }

        [Fact]
        public void ConfigurationAndDataSheetsAreWrittenAndReadBack()
        {
            string path = Path.Combine(Path.GetTempPath(), "excel-" + Guid.NewGuid().ToString("N") + ".xlsx");
            Guid file = Guid.NewGuid(), comp = Guid.NewGuid();
            var start = new PQZDateTime(2024, 1, 2, 3, 0, 0);
            var engine = new FENROBEXExcelEngine();
            engine.SetWritterForFileID(file, path);
            engine.CreateConfigurationFirstPage(file, new List<Guid> { comp }, new List<string> { "Feeder A" }, start.TicksTelroLor, (start + PQZTimeSpan.FromHours(1)).TicksTelroLor,
                PQZTimeSpan.FromHours(2), new[] { ResolutionTypeData.OneSecond }, null, null, null);

            var parameter = new ChannelMeasurementParameter(1, Group.RMS, new SyncInterval(IntervalSynchronized.IS10MIN), CalculationBase.B200MS, QuantityEnum.QAVG, AvgCalculationType.RMS);
            var values = new MeasurementParameterAndValuesContainer();
            values.Add(parameter, new List<BaseValue> { new BaseDataValue<float>(230.5f, FENROBEXType.REAL4), new BaseDataValue<float>(231.25f, FENROBEXType.REAL4) });
            var times = new List<PQZDateTime> { start, start + PQZTimeSpan.FromMinutes(10) };
            var records = new FENROBEXRecordsContainer(new List<FENROBEXRecordBase>
            {
                new InstantConfigurationRecord(comp),
                new BaseDataRecord(comp, PQZStatus.OK, start, times[1], start, times[1], times, values)
            });
            engine.WriteDataToWorksheet(file, records, new List<string> { "Feeder A" }, new List<SystemElectricalMappingByTime> { new SystemElectricalMappingByTime() }, true, "Data", false, out List<string> log);
            engine.DisposeComponentWriter(file);
            Assert.Empty(log);

            using (var doc = SpreadsheetDocument.Open(path, false))
            {
                var conf = Rows(doc, "Configuration");
                Assert.Contains(conf, r => r[0] == "Components Name:" && r[1] == "Feeder A");
                Assert.Contains(conf, r => r[0] == "Components Physical Name:" && r[1] == comp.ToString());
                Assert.Contains(conf, r => r[0] == "Time Offset:" && r[1] == "GMT +02:00");
                Assert.Contains(conf, r => r[0] == "Low Resolution:" && r[1] == "1 Second");

                var data = Rows(doc, "Data");
                Assert.Equal(3, data.Count);
                Assert.Equal(new[] { "230.5", "231.25" }, data.Skip(1).Select(r => r[1]));
            }
        }

        [Fact]
        public void DataValuesAreWrittenWithAPointUnderACommaDecimalCulture()
        {
            string path = Path.Combine(Path.GetTempPath(), "excel-" + Guid.NewGuid().ToString("N") + ".xlsx");
            Guid file = Guid.NewGuid(), comp = Guid.NewGuid();
            var start = new PQZDateTime(2024, 1, 2, 3, 0, 0);
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var engine = new FENROBEXExcelEngine();
                engine.SetWritterForFileID(file, path);
                var parameter = new ChannelMeasurementParameter(1, Group.RMS, new SyncInterval(IntervalSynchronized.IS10MIN), CalculationBase.B200MS, QuantityEnum.QAVG, AvgCalculationType.RMS);
                var values = new MeasurementParameterAndValuesContainer();
                values.Add(parameter, new List<BaseValue> { new BaseDataValue<float>(230.5f, FENROBEXType.REAL4), new BaseDataValue<float>(231.25f, FENROBEXType.REAL4) });
                var times = new List<PQZDateTime> { start, start + PQZTimeSpan.FromMinutes(10) };
                var records = new FENROBEXRecordsContainer(new List<FENROBEXRecordBase>
                {
                    new InstantConfigurationRecord(comp),
                    new BaseDataRecord(comp, PQZStatus.OK, start, times[1], start, times[1], times, values)
                });
                engine.WriteDataToWorksheet(file, records, new List<string> { "Feeder A" }, new List<SystemElectricalMappingByTime> { new SystemElectricalMappingByTime() }, true, "Data", false, out List<string> log);
                engine.DisposeComponentWriter(file);
                Assert.Empty(log);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            using (var doc = SpreadsheetDocument.Open(path, false))
            {
                var data = Rows(doc, "Data");
                Assert.Equal(new[] { "230.5", "231.25" }, data.Skip(1).Select(r => r[1]));
            }
        }
    }
}

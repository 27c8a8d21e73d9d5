using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Site.Common.Report.EnergyReport;
using FENROBEX.Site.Common.TOU_Data;
using FENROBEX.Site.EnergyCollections;
using OfficeOpenXml;
using Xunit;

namespace FENROBEX.Site.Tests
{
    /// <summary>
    /// The site's time-of-use energy: a TOU calendar file read back, energy readings split across
    /// its tariffs, and the energy workbook written from them.
    /// </summary>
    public class EnergyTouTests
    {
        static readonly DateTime Day = new DateTime(2024, 3, 4);

        /// <summary>
        /// A version 1.0 TOU file with CRC-32 authentication: tariffs 1 OffPeak and 2 Peak, switching
        /// to Peak at 08:30 and back to OffPeak at 20:00.
        /// </summary>
        static byte[] TouFile(byte minor = 0)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Encoding.ASCII.GetBytes("TOUE"));
            writer.Write(new byte[] { 1, minor, 0, 0, 2 });
            writer.Write(Day.Ticks);
            foreach (string text in new[] { "Author", "Test calendar" }) { writer.Write(text.Length); writer.Write(Encoding.UTF8.GetBytes(text)); }
            writer.Write(0);
            writer.Write(2);
            foreach (var tariff in new[] { Tuple.Create(1, "OffPeak"), Tuple.Create(2, "Peak") }) { writer.Write(tariff.Item1); writer.Write(tariff.Item2.Length); writer.Write(Encoding.UTF8.GetBytes(tariff.Item2)); }
            writer.Write(3);
            foreach (var change in new[] { Tuple.Create(0.0, 1), Tuple.Create(8.5, 2), Tuple.Create(20.0, 1) }) { writer.Write(Day.AddHours(change.Item1).Ticks); writer.Write(change.Item2); }
            uint crc = 0xFFFFFFFF;
            foreach (byte b in stream.ToArray())
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            writer.Write(~crc);
            return stream.ToArray();
        }

        static TOUBinaryReader ReadTou(byte[] file)
        {
            TOUBinaryReader reader = new TOUBinaryReader("1.0");
            reader.ReadBinary(new MemoryStream(file));
            return reader;
        }

        [Fact]
        public void HourlyReadingsOfADayAreSplitByTariffAndWrittenToTheEnergyWorkbook()
        {
            TOUBinaryReader calendar = ReadTou(TouFile());
            List<Tariff> tariffs = new List<Tariff>(calendar.TariffDictionary.Values);
            var meters = new Dictionary<CodeEnergyType, TariffEnergyMeter>();
            foreach (CodeEnergyType type in Enum.GetValues(typeof(CodeEnergyType)))
            {
                TariffEnergyMeter meter = new TariffEnergyMeter(calendar.TariffRecordsCollection, tariffs, TimeSpan.Zero);
                for (int hour = 0; hour < 24; hour++)
                {
                    DateTime start = Day.AddHours(hour), end = start.AddHours(1);
                    meter.AddValue(1f, start, end, CodesAggregationType.Sum);
                    foreach (KeyValuePair<Tariff, double> share in calendar.TariffRecordsCollection.GetTariffCollection(start, end))
                        meter.AddValue(start, share.Value / 100, share.Key);
                }
                meters.Add(type, meter);
            }
            string folder = Path.Combine(Path.GetTempPath(), "FENROBEX.Site.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string template = Path.Combine(folder, "EnergyTemplate.xlsx"), output = Path.Combine(folder, "Energy_Node1.xlsx");
            using (ExcelPackage package = new ExcelPackage()) { package.Workbook.Worksheets.Add("Data"); package.SaveAs(new FileInfo(template)); }

            EPPlusEnergyReport report = new EPPlusEnergyReport(template, "Site", "calendar.xml",
                new Dictionary<string, Dictionary<CodeEnergyType, TariffEnergyMeter>> { { "Node1", meters } }, tariffs, Day, Day.AddDays(1), TimeSpan.Zero);
            report.CreateSingleWorkbook("Node1");
            report.Save(output);
            report.Close();

            using (ExcelPackage written = new ExcelPackage(new FileInfo(output)))
            {
                ExcelWorksheet data = written.Workbook.Worksheets["Data"];
                Assert.Equal("Node1", data.Cells[2, 2].Value);
                Assert.Equal(24, Convert.ToInt32(data.Cells[10, 2].Value));
                // Totals table: rows 15 and 16. The 08:00-09:00 reading is half OffPeak, half Peak.
                Assert.Equal("OffPeak", data.Cells[15, 1].Value);
                Assert.Equal(12.5, Convert.ToDouble(data.Cells[15, 3].Value), 4);
                Assert.Equal("Peak", data.Cells[16, 1].Value);
                Assert.Equal(11.5, Convert.ToDouble(data.Cells[16, 7].Value), 4);
                // Records from row 19, one per hour: 08:00 falls under both tariffs.
                Assert.Equal("OffPeak", data.Cells[19, 7].Value);
                Assert.Equal(1.0, Convert.ToDouble(data.Cells[27, 2].Value), 4);
                Assert.Equal("More than one tariff are exist!", data.Cells[27, 7].Value);
                Assert.Equal("Peak", data.Cells[28, 7].Value);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ATouFileWhoseChecksumDoesNotMatchIsRejected()
        {
            byte[] file = TouFile();
            file[file.Length - 10] ^= 0xFF;

            FormatException error = Assert.Throws<FormatException>(() => ReadTou(file));
            Assert.Contains("Authentication failed", error.Message);
        }

        [Fact]
        public void ATouFileOfAnUnreadVersionIsRejected()
        {
            FormatException error = Assert.Throws<FormatException>(() => ReadTou(TouFile(2)));
            Assert.Contains("Unsupported version", error.Message);
        }

        [Fact]
        public void APeriodOverSeveralSwitchesSharesAllItsTimeAndSumsARecurringTariff()
        {
            Tariff offPeak = new Tariff(1, "OffPeak"), peak = new Tariff(2, "Peak");
            TariffRecordCollection calendar = new TariffRecordCollection();
            foreach (var change in new[] { Tuple.Create(0.0, offPeak), Tuple.Create(8.5, peak), Tuple.Create(20.0, offPeak), Tuple.Create(32.5, peak), Tuple.Create(44.0, offPeak) })
                calendar.Add(new TariffRecord(Day.AddHours(change.Item1).Ticks, DateTime.MinValue.Ticks, change.Item2));

            // Each whole day: 8.5 + 4 hours OffPeak, 11.5 hours Peak; the second day ends after the last switch.
            foreach (DateTime start in new[] { Day, Day.AddDays(1) })
            {
                Dictionary<Tariff, double> shares = calendar.GetTariffCollection(start, start.AddDays(1));
                Assert.Equal(12.5 / 24 * 100, shares[offPeak], 6);
                Assert.Equal(11.5 / 24 * 100, shares[peak], 6);
            }
        }

        [Fact]
        public void DailyEnergyIsKeyedByTheLocalDayAndMissingTariffsArePaddedWithZero()
        {
            TOUBinaryReader calendar = ReadTou(TouFile());
            List<Tariff> tariffs = new List<Tariff>(calendar.TariffDictionary.Values);
            TariffEnergyMeter meter = new TariffEnergyMeter(calendar.TariffRecordsCollection, tariffs, TimeSpan.FromHours(2));

            // 23:00-23:30 UTC is 01:00 local time on the next day.
            meter.AddValue(4f, Day.AddHours(23), Day.AddHours(23.5), CodesAggregationType.OneDay);
            meter.FillEmptyTariffs(CodesAggregationType.OneDay);

            Dictionary<Tariff, float> nextDay = meter.DailyEnergyPerTariffValues[Day.AddDays(1).Ticks];
            Assert.Equal(4f, nextDay[tariffs[0]]);
            Assert.Equal(0f, nextDay[tariffs[1]]);
            Assert.Throws<Exception>(() => meter.FillEmptyTariffs(CodesAggregationType.Sum));
        }
    }
}

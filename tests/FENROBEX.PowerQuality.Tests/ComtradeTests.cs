using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FENROBEX.ComtradeEngine;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;
using Xunit;

namespace FENROBEX.PowerQuality.Tests
{
    public class ComtradeTests
    {
        private const int Samples = 320; // 10 cycles of 50 Hz at 1600 samples per second

        private static string Cfg(string firstChannel = "VA,A") =>
            "STATION,REC1,1999\r\n4,3A,1D\r\n" +
            "1," + firstChannel + ",,V,0.5,0,0,-32767,32767,1,1,P\r\n" +
            "2,VB,B,,V,0.5,0,0,-32767,32767,1,1,P\r\n" +
            "3,VC,C,,V,0.5,0,0,-32767,32767,1,1,P\r\n" +
            "1,Trip,,,0\r\n50\r\n1\r\n1600," + Samples + "\r\n" +
            "01/01/2020,10:00:00.000000\r\n01/01/2020,10:00:00.000000\r\nASCII\r\n1\r\n";

        // Three phases of 325 V peak (650 codes of 0.5 V), and a trip bit that rises at sample 65.
        private static string Dat()
        {
            var sb = new StringBuilder();
            for (int i = 0; i < Samples; i++)
            {
                sb.Append(i + 1).Append(',').Append(i * 625);
                for (int phase = 0; phase < 3; phase++)
                    sb.Append(',').Append((int)Math.Round(650 * Math.Sin(2 * Math.PI * i / 32 - phase * 2 * Math.PI / 3)));
                sb.Append(',').Append(i >= 64 ? 1 : 0).Append("\r\n");
            }
            return sb.ToString();
        }

        private static MemoryStream Text(string text) => new MemoryStream(Encoding.ASCII.GetBytes(text));

        private static List<float[]> Waveforms(FENROBEXRecordsContainer records) =>
            records.GetRecords().OfType<BaseDataRecord>().First().MeasurementContainer.GetAllMeasurementsParameterAndValues()
                .Where(p => p.MeasurementParameter.ToString().StartsWith("STD_WAVE"))
                .Select(p => p.GetBaseDataValue<float>().Select(v => v.Value).ToArray()).ToList();

        [Fact]
        public void ComtradeFileIsParsedWrittenAndParsedBack()
        {
            var records = new FENROBEXComtradeEngine().CreateRecordsFromCOMTRADEConfAndData(Text(Cfg()), Text(Dat()), out List<string> log);
            List<float[]> original = Waveforms(records);
            Assert.Equal(3, original.Count);
            Assert.Equal(325f, original[0][8]);      // 650 codes * 0.5 V at the peak of phase A

            // The export request the server sends, and the device data the export reads: each
            // virtual channel on its physical channel, the A/D factor and DC offsets.
            BaseDataRecord data = records.GetRecords().OfType<BaseDataRecord>().First();
            var request = new ConfigurationParameterAndValueContainer();
            request.AddParamWithValue(CustomConfigurationEnum.TaskSampleRate.ToString(), FENROBEXType.INT4, 1600);
            request.AddParamWithValue(StandardConfigurationEnum.STD_NOMINAL_FREQUENCY, 50.0);
            request.AddParamWithValue(StandardConfigurationEnum.STD_COMTRADE_EVENT_START_TIME, data.StartTime);
            request.AddParamWithValue(StandardConfigurationEnum.STD_COMTRADE_EVENT_END_TIME, data.EndTime);
            request.AddParamWithValue(StandardConfigurationEnum.STD_UTC_OFFSET, 0L);
            request.AddParamWithValue(CustomConfigurationEnum.ComtradeTaskRequestedSignals.ToString(), FENROBEXType.STRING, "V1N,V2N,V3N");
            foreach (var conf in records.GetRecords().OfType<BaseConfigurationRecord>().First().TimeToConfigurationContainerDictionary.Values)
            {
                conf.AddParamWithValue(StandardConfigurationEnum.STD_PQZ_A2D_NORM_FACTOR, 2u);
                for (uint physical = 33; physical <= 35; physical++)
                    conf.Add(new ChannelConfiguration(StandardConfigurationEnum.STD_COMTRADE_DC_OFFSET, FENROBEXType.REAL4, physical), new FENROBEXValue<float>(0f, FENROBEXType.REAL4));
            }
            var mapping = new SystemElectricalMappingByTime();
            for (uint virtualChannel = 1; virtualChannel <= 3; virtualChannel++)
            {
                var physicals = new ChannelMappingSortedByTime();
                physicals.AddPhysicalChannel(StandardConfigurationEnum.STD_VIR_ID_A, 32 + virtualChannel, data.StartTime.TicksTelroLor, data.EndTime.TicksTelroLor);
                physicals.AddFactor(StandardConfigurationEnum.STD_VIR_COEF_A, 1, data.StartTime.TicksTelroLor, data.EndTime.TicksTelroLor);
                mapping.AddVirtualToPhysical(virtualChannel, physicals);
            }

            var cfg = new MemoryStream();
            var dat = new MemoryStream();
            new FENROBEXComtradeEngine().CreateCOMTRADEFilesFromPQZ(PQZxmlWriter.WriteParameterAndValueContainer(request, true, false), records, mapping, cfg, dat, out log);
            string[] cfgLines = Encoding.ASCII.GetString(cfg.ToArray()).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            Assert.Equal("3,3A,0D", cfgLines[1]);

            var back = new FENROBEXComtradeEngine().CreateRecordsFromCOMTRADEConfAndData(new MemoryStream(cfg.ToArray()), new MemoryStream(dat.ToArray()), out log);
            List<float[]> written = Waveforms(back);
            Assert.Equal(3, written.Count);
            for (int channel = 0; channel < 3; channel++)
            {
                Assert.Equal(Samples, written[channel].Length);
                for (int i = 0; i < Samples; i++)
                    Assert.InRange(written[channel][i] - original[channel][i], -0.1f, 0.1f);
            }
        }

        [Fact]
        public void ValidationReportsUnknownChannelsAndUnreadableConfigurations()
        {
            var engine = new FENROBEXComtradeEngine();
            Assert.Equal(PQZStatus.OK, engine.ValidateConfAndeData(Text(Cfg()), Text(Dat()), out var configurations, out var time));
            Assert.NotNull(configurations);

            // A channel whose name has no known signal tag is kept as a physical channel only.
            Assert.Equal(PQZStatus.COMTRADE_CONFIG_FILE_PARSED_PARTLY, new FENROBEXComtradeEngine().ValidateConfAndeData(Text(Cfg("XYZ,")), Text(Dat()), out configurations, out time));

            Assert.Equal(PQZStatus.COMTRADE_FAIL_TO_PARSE_CONFIG_FILE, new FENROBEXComtradeEngine().ValidateConfAndeData(Text("STATION\r\nthree channels\r\n"), Text(Dat()), out configurations, out time));
        }

        [Fact]
        public void DataLineWithMissingFieldIsRejected()
        {
            string[] lines = Dat().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            lines[5] = lines[5].Substring(0, lines[5].LastIndexOf(','));
            Assert.Throws<ParsingException>(() => new FENROBEXComtradeEngine().CreateRecordsFromCOMTRADEConfAndData(Text(Cfg()), Text(string.Join("\r\n", lines)), out List<string> log));
        }
    }
}

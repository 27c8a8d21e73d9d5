using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;
using TelroLor;
using Xunit;

namespace FENROBEX.Formats.Tests
{
    public class PQZxmlTests
    {
        internal static MeasurementParameterBase Rms(uint channel)
        {
            return new ChannelMeasurementParameter(channel, Group.RMS, new SyncInterval(IntervalSynchronized.IS10MIN), CalculationBase.B200MS, QuantityEnum.QAVG, AvgCalculationType.RMS);
        }

        [Fact]
        public void GetBaseDataRequestIsWrittenAndReadBack()
        {
            var start = new PQZDateTime(2024, 1, 1);
            var record = new GetBaseDataRecord(Guid.NewGuid(), start.TicksTelroLor, (start + PQZTimeSpan.FromHours(1)).TicksTelroLor,
                new List<MeasurementParameterBase> { Rms(1), Rms(2) }, CalculationTypeEnum.FORCE_DB_DATA, 100);
            var request = new FENROBEXRequest(Guid.NewGuid(), Guid.NewGuid());
            request.AddRecord(record);

            string xml = PQZxmlWriter.WriteMessage(request, true);
            var read = PQZxmlReader.ReadMessage(xml);

            Assert.IsType<FENROBEXRequest>(read);
            var readRecord = Assert.IsType<GetBaseDataRecord>(read.GetRecords().Single());
            Assert.Equal(new object[] { record.ObjectID, record.StartTime, record.EndTime, record.CalculationType, record.WhishedPoints },
                new object[] { readRecord.ObjectID, readRecord.StartTime, readRecord.EndTime, readRecord.CalculationType, readRecord.WhishedPoints });
            Assert.Equal(record.Parameters, readRecord.Parameters);
        }

        /// <summary>A statistics response with a regular value, a wave-cycle value and a failed value.</summary>
        internal static FENROBEXResponse StatisticsResponse()
        {
            var info = new StatisticsMeasurementInfo { Count = 3, AvgValue = 1.5f, MinValue = 1, MaxValue = 2, StdDeviation = 0.5f, CountFlagged = 1 };
            var samples = new[] { new WaveCycStatValueSampleData(), new WaveCycStatValueSampleData() };
            samples[0].AddIndexAndCounter(5, 3);
            samples[1].AddIndexAndCounter(7, 1);
            samples[1].AddIndexAndCounter(8, 2);
            var waveInfo = new WaveCycleStatisticMeasurmentInfo { Nominal = 230, MaxPossibleBucketIndex = 1024, MinRange = -400, MaxRange = 400, NumOfWaveSamples = 2 };
            var start = new PQZDateTime(2024, 1, 1);
            var response = new FENROBEXResponse(Guid.NewGuid());
            response.AddRecord(new StatisticsRecord(null, start, start + PQZTimeSpan.FromHours(1), CalculationTypeEnum.AUTOMATIC, GetStatisticModeEnum.LINEAR,
                true, false, false, 3, new List<StatisticsParameterValue>
                {
                    new RegularStatisticParameterValue(Rms(1), PQZStatus.OK, new List<uint> { 1, 0, 2 }, 1f, 2f, info, info),
                    new WaveCycleStatisticParameterValue(Rms(2), PQZStatus.OK, waveInfo, samples),
                    new RegularStatisticParameterValue(Rms(3), PQZStatus.NO_DATA),
                }));
            return response;
        }

        internal static void AssertStatisticsResponse(FENROBEXRecordsContainer read)
        {
            var values = Assert.IsType<StatisticsRecord>(read.GetRecords().Single()).StatisticsValues;
            Assert.Equal(3, values.Count);
            var regular = Assert.IsType<RegularStatisticParameterValue>(values[0]);
            Assert.Equal(new uint[] { 1, 0, 2 }, regular.Values);
            Assert.Equal(new[] { 1.5f, 1f, 2f, 0.5f }, new[] { regular.GlobalStatistics.AvgValue, regular.RangeStatistics.MinValue, regular.HighRange, regular.GlobalStatistics.StdDeviation });
            var wave = Assert.IsType<WaveCycleStatisticParameterValue>(values[1]);
            Assert.Equal(new[] { 230f, -400f }, new[] { wave.Info.Nominal, wave.Info.MinRange });
            Assert.Equal(3u, wave.Data[0].SampleData[5]);
            Assert.Equal(new Dictionary<uint, uint> { { 7, 1 }, { 8, 2 } }, wave.Data[1].SampleData);
            Assert.Equal(PQZStatus.NO_DATA, values[2].Status);
        }

        [Fact]
        public void StatisticsResponseKeepsRegularAndWaveCycleValuesAndOnlyTheStatusOfAFailedOne()
        {
            AssertStatisticsResponse(PQZxmlReader.ReadMessage(PQZxmlWriter.WriteMessage(StatisticsResponse(), true)));
        }

        [Fact]
        public void TaskConfigurationUpdatedWithMoreParametersReadsBackWhole()
        {
            var task = new ConfigurationParameterAndValueContainer();
            task.AddParamWithValue(StandardConfigurationEnum.STD_NAME, "Export");
            var added = new ConfigurationParameterAndValueContainer();
            added.AddParamWithValue(StandardConfigurationEnum.TASK_TEMP_FOLDER_590, "/tmp/reports");

            string xml = PQZxmlWriter.UpdateTaskConfigurations(PQZxmlWriter.WriteParameterAndValueContainer(task), added, false, false);

            var read = PQZxmlReader.ReadConfigurationAndValueContainer(xml);
            Assert.Equal(2, read.Count);
            string folder;
            Assert.True(read.TryGetConfigurationValue(StandardConfigurationEnum.TASK_TEMP_FOLDER_590, out folder));
            Assert.Equal("/tmp/reports", folder);
        }
    }
}

using System;
using System.Linq;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Server.MathProcessor.Data;
using TelroLor;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>The class A aggregation: its interval records, set up, fed and read back on plain groups.</summary>
    public class ClassAAggregationTests
    {
        private static SignalAggregation NewAggregation()
        {
            return new SignalAggregation(new ChannelSignalIdentifiear(Tuple.Create(1u, Guid.NewGuid()), false));
        }

        [Fact]
        public void AnRmsAggregateReportsTheRootMeanSquareAsItsBinaryAverage()
        {
            // 3 and 4 for one second each: sqrt((9 + 16) / 2), not the mean square 12.5.
            double expected = Math.Sqrt(12.5);

            var scalar = new CalculatedDataAggregation(2, AvgCalculationType.RMS);
            scalar.AddQuantity(QuantityEnum.Vector);
            scalar.AddQuantity(QuantityEnum.QAVG);
            scalar.SummUp(3, 1, false);
            scalar.SummUp(4, 1, false);
            Assert.Equal(expected, scalar.GetBinaryComputedSignal(null).GetAvg(), 6);

            var harmonic = new CalculatedDataAggregationHarmonic(2, AvgCalculationType.RMS);
            harmonic.AddQuantity(QuantityEnum.Vector);
            harmonic.AddQuantity(QuantityEnum.QAVG);
            harmonic.SummUp(3, 1, false);
            harmonic.SummUp(4, 1, false);
            Assert.Equal(expected, harmonic.GetBinaryComputedSignal(null).GetAvg(), 6);

            var allHarmonics = new CalculatedDataAggregationAllHarmonic(50, 2, AvgCalculationType.RMS);
            allHarmonics.AddQuantity(QuantityEnum.Vector);
            allHarmonics.AddQuantity(QuantityEnum.QAVG);
            allHarmonics.SummUp(3, 3, 1);
            allHarmonics.SummUp(3, 4, 1);
            allHarmonics.AddDuration(2);
            var parameter = new ChannelMeasurementParameter(1, Group.HRMS, new SyncInterval(IntervalSynchronized.IS10MIN),
                CalculationBase.BAUTO, QuantityEnum.QAVG, AvgCalculationType.RMS, 3);
            Assert.Equal(expected, allHarmonics.GetBinaryComputedSignalsAllHarmonics(parameter).Single().GetAvg(), 6);
        }

        [Fact]
        public void TheSubgroupPercentageTenMinuteRecordsCanBeSetUpTogetherInEitherOrder()
        {
            SignalAggregation allFirst = NewAggregation();
            allFirst.InitializeCalculatedDataSubGroupAllHRMSPercentage10MinAggregation(QuantityEnum.QAVG, 0, AvgCalculationType.RMS);
            allFirst.InitializeCalculatedDataSubGroupHRMSPercentage10MinAggregation(3, QuantityEnum.QAVG, 0, AvgCalculationType.RMS);
            Assert.NotNull(allFirst.CalculatedDataSubGroupHRMSPercentage10MinAggregation(3));

            SignalAggregation singleFirst = NewAggregation();
            singleFirst.InitializeCalculatedDataSubGroupHRMSPercentage10MinAggregation(3, QuantityEnum.QAVG, 0, AvgCalculationType.RMS);
            singleFirst.InitializeCalculatedDataSubGroupAllHRMSPercentage10MinAggregation(QuantityEnum.QAVG, 0, AvgCalculationType.RMS);
            Assert.NotNull(singleFirst.CalculatedDataSubGroupAllHRMSPercentage10MinAggregation);
        }

        [Fact]
        public void GroupsWithoutDataStillCloseTheTenMinuteIntervalTheyCross()
        {
            SignalAggregation aggregation = NewAggregation();
            aggregation.InitializeCalculatedDataRMS10MinAggregation(QuantityEnum.QAVG, 0, AvgCalculationType.RMS);

            // Ten 200 ms groups from 12:09:59 to 12:10:01; the fifth ends on the 12:10 boundary.
            long start = new PQZDateTime(2024, 1, 1, 12, 9, 59).TicksTelroLor;
            long step = PQZTimeSpan.FromMilliseconds(200).TicksTelroLor;
            for (int i = 0; i < 10; i++)
            {
                aggregation.NextGroup(null, false, 230, start + i * step, start + (i + 1) * step);
                aggregation.CalculateNoNextGroup();
            }

            Assert.False(aggregation.CalculatedDataRMS10MinAggregation.IsEmpty);
        }
    }
}

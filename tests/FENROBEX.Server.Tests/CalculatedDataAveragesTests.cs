using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.CalculatedData;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>The math processor's accumulators, summed over plain intervals and read back.</summary>
    public class CalculatedDataAveragesTests
    {
        private static ChannelMeasurementParameter Parameter(Group group, AvgCalculationType avgType, int? harmonicNum = null)
        {
            return new ChannelMeasurementParameter(1, group, new SyncInterval(IntervalSynchronized.IS10MIN),
                CalculationBase.BAUTO, QuantityEnum.QAVG, avgType, harmonicNum);
        }

        [Fact]
        public void AnRmsAverageOfHarmonicZeroKeepsTheDcLevelWithItsSign()
        {
            var harmonic = new CalculatedDataHarmonic(1, AvgCalculationType.RMS);
            harmonic.AddQuantity(QuantityEnum.QAVG);
            harmonic.SummUpZeroHarmonic(-4, 1, true);
            var average = harmonic.GetSummaryComputedSignal(Parameter(Group.HRMS, AvgCalculationType.RMS, 0))[0];
            Assert.Equal(-4, (double)average.Value, 6);
        }

        [Fact]
        public void ALinearAverageIsTheTimeWeightedMeanOfItsValues()
        {
            var linear = new BaseCalculatedData(1, AvgCalculationType.Linear);
            linear.AddQuantity(QuantityEnum.QAVG);
            linear.SummUp(2, 1, false);
            linear.SummUp(4, 1, true);
            var average = linear.GetSummaryComputedSignal(Parameter(Group.RMS, AvgCalculationType.Linear))[0];
            Assert.Equal(3, (double)average.Value, 6);
        }

        [Fact]
        public void AnInterharmonicVectorIsSummedAgainAfterItsFirstIntervalCloses()
        {
            var interHarmonic = new CalculatedDataInterHarmonicBase(AvgCalculationType.Arithmetic);
            interHarmonic.AddQuantity(QuantityEnum.Vector);
            interHarmonic.SummUp(1, 0, 0, 1, true);
            interHarmonic.SummUp(2, 0, 0, 1, true);
            Assert.Equal(2, interHarmonic.StatusList.Count);
        }
    }
}

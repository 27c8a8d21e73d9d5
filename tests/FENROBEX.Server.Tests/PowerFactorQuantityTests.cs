using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.CalculatedData;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>The math processor's power factor, asked with the quantity a client request carries (QAVG).</summary>
    public class PowerFactorQuantityTests
    {
        [Fact]
        public void AnAveragePowerFactorIsTheTimeWeightedMeanOfItsValues()
        {
            var pf = new CalculatedDataPowerFactor(1, AvgCalculationType.Arithmetic, false);
            pf.AddQuantity(QuantityEnum.QAVG);
            pf.SummUp(0.9, 2, false);
            pf.SummUp(0.8, 2, true);
            var parameter = new ChannelMeasurementParameter(1, Group.PF, new SyncInterval(IntervalSynchronized.IS10MIN),
                CalculationBase.BAUTO, QuantityEnum.QAVG, AvgCalculationType.Arithmetic);
            Assert.Equal(0.85, (double)pf.GetSummaryComputedSignal(parameter)[0].Value, 6);
        }
    }
}

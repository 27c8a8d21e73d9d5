using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.GatewayUtilities;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using Xunit;

namespace FENROBEX.Data.Tests
{
    public class MeasurementTests
    {
        [Fact]
        public void ParameterCodeAndSyncIntervalsReadBackFromTheirMap()
        {
            var rms = new ChannelMeasurementParameter(3, Group.RMS, new SyncInterval(IntervalSynchronized.IS10MIN), CalculationBase.B200MS, QuantityEnum.QAVG, AvgCalculationType.RMS);
            var map = new Dictionary<MeasurementParameterBase, List<SyncInterval>>
            {
                { rms, new List<SyncInterval> { new SyncInterval(IntervalSynchronized.IS1MIN), new SyncInterval(2.5) } }
            };

            string xml = MsrPrmToIntervalsUtility.GetXMLMsrPrmSyncIntervalMapString(map);
            var read = MsrPrmToIntervalsUtility.ParseMsrPrmSyncMapString(xml).Single();

            Assert.Equal(rms.BuidCodeFromParameter(), read.Key.BuidCodeFromParameter());
            Assert.Equal(new[] { new SyncInterval(IntervalSynchronized.IS1MIN), new SyncInterval(2.5) }, read.Value);
            Assert.Equal(60, read.Value[0].TimeIntervalInSec);
            Assert.Equal(IntervalSynchronized.ISX, read.Value[1].SyncIntervalEnum);
        }
    }
}

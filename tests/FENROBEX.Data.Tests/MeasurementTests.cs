using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.GatewayUtilities;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Synchronize;
using TelroLor;
using FENROBEX.Data.PowerQuality.Enums;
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

        [Fact]
        public void AParameterWithNoIntervalsKeepsTheNextOneInTheMap()
        {
            var first = new ChannelMeasurementParameter(3, Group.RMS, new SyncInterval(IntervalSynchronized.IS10MIN), CalculationBase.B200MS, QuantityEnum.QAVG, AvgCalculationType.RMS);
            var second = new ChannelMeasurementParameter(4, Group.RMS, new SyncInterval(IntervalSynchronized.IS10MIN), CalculationBase.B200MS, QuantityEnum.QAVG, AvgCalculationType.RMS);
            var map = new Dictionary<MeasurementParameterBase, List<SyncInterval>>
            {
                { first, new List<SyncInterval>() },
                { second, new List<SyncInterval> { new SyncInterval(IntervalSynchronized.IS1MIN) } }
            };

            var read = MsrPrmToIntervalsUtility.ParseMsrPrmSyncMapString(MsrPrmToIntervalsUtility.GetXMLMsrPrmSyncIntervalMapString(map));

            Assert.Equal(2, read.Count);
            Assert.Empty(read.Single(p => p.Key.BuidCodeFromParameter() == first.BuidCodeFromParameter()).Value);
            Assert.Equal(new[] { new SyncInterval(IntervalSynchronized.IS1MIN) }, read.Single(p => p.Key.BuidCodeFromParameter() == second.BuidCodeFromParameter()).Value);
        }

        [Fact]
        public void AnEmptyParameterListSavedToAStreamLoadsBack()
        {
            var saved = new MemoryStream();
            ParameterOfUnitUtils.WriteParammeterOfUnits(new List<ParameterOfUnit>(), saved);
            Assert.Empty(ParameterOfUnitUtils.ReadParameterOfUnits(new MemoryStream(saved.ToArray())));
        }

        [Fact]
        public void SourceModePowerFactorIsNormalisedAndShown()
        {
            var point = new BaseDataValue<float>(-1.5f, FENROBEXType.REAL4, DataValueStatus.OK);
            Assert.Equal(0.5f, PowerFactorParametersUtils.NormalizedCapIndPoint(point, Group.PFSOURCE, QuantityEnum.QMAX).Value);
            string units;
            Assert.Equal(0.5, PowerFactorParametersUtils.GetPFDisplayValue(point, Group.PFTRUESOURCE, out units), 6);
        }

        [Fact]
        public void WeekGridStartsAtMidnightOfTheWeekStart()
        {
            var wednesday = new PQZDateTime(2024, 5, 8, 10, 0, 0);
            List<long> starts = SynchronizeUtils.BuildFinalTimeList(wednesday.TicksTelroLor, wednesday.AddDays(1).TicksTelroLor, PQZTimeSpan.FromDays(7),
                new SyncInterval(IntervalSynchronized.IS1WEEK), 0, false, out List<long> ends, out long _);

            Assert.Equal(new PQZDateTime(2024, 5, 5).TicksTelroLor, starts.Single());
            Assert.Equal(new PQZDateTime(2024, 5, 12).TicksTelroLor, ends.Single());
        }

        [Fact]
        public void ComplianceResultsEachHaveTheirOwnValue()
        {
            var values = System.Enum.GetValues(typeof(ComplianceResultEnum)).Cast<int>().ToList();
            Assert.Equal(values.Count, values.Distinct().Count());
        }
    }
}

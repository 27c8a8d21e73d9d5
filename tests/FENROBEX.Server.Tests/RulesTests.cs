using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.Compliance;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.EventsDetection;
using TelroLor;
using Xunit;

namespace FENROBEX.Server.Tests
{
    /// <summary>One rule each of the event detection and of the compliance manager, on data given here.</summary>
    public class RulesTests
    {
        [Fact]
        public void EventSearchKeepsTheWholeRangesThatOverlapBinaryRecordings()
        {
            // Summary ranges (sorted) against binary recordings [40,60) and [100,110); ends are exclusive.
            TimeRangeContainer summary = new TimeRangeContainer(new List<long> { 0, 10, 60, 95, 120 }, new List<long> { 10, 50, 100, 105, 130 });
            TimeRangeContainer overlapping = new TimeRangeContainer();
            FENROBEXEventDetectionManager.GetOverlapTimeRange(summary, overlapping,
                new List<Tuple<long, long>> { Tuple.Create(40L, 60L), Tuple.Create(100L, 110L) });
            Assert.Equal(new List<long> { 10, 95 }, overlapping.StartTimeList);
            Assert.Equal(new List<long> { 50, 105 }, overlapping.EndTimeList);
        }

        [Fact]
        public void ACompliancePeriodIsSyncedOnlyForRangesLongerThanOneEvaluationPeriod()
        {
            const long Day = 86400L * 1000000000L; // PQZ ticks are nanoseconds
            string name = "DayRule" + Guid.NewGuid().ToString("N");
            // As the server starts: global settings (local server), the configuration folders, then the
            // compliance manager loads every definition in the compliance folder, keyed by its Code.
            FENROBEXGlobalConfigurations.Instance.Initiate(true);
            FENROBEXConfigurationManager.Instance.Init();
            string file = Path.Combine(FENROBEXConfigurationManager.Instance.ComplianceStandardsFolder, name + ".xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // A definition's elements are read in a fixed order (PowerQualityUtility.ParseComplianceString).
            File.WriteAllText(file, "<ComplianceDefinition><Code>" + name + "</Code><ComplianceName>One day</ComplianceName>"
                + "<EvaluationPeriod>" + Day + "</EvaluationPeriod><SlidingWindow>" + Day + "</SlidingWindow>"
                + "<SyncByTimeSinceMidnight>0</SyncByTimeSinceMidnight><MinDataAvailability>0</MinDataAvailability>"
                + "<NumOfMinToCalcAvg>10</NumOfMinToCalcAvg><IsNeedEventsTableSummary>False</IsNeedEventsTableSummary>"
                + "<Version>1.0</Version><TaskCode>ReportGeneric</TaskCode><TaskVersion>1.0</TaskVersion><EventsIDList />"
                + "<ConfigurationsForReport><ConfigType>NominalVoltage</ConfigType><ConfigVal>230</ConfigVal></ConfigurationsForReport>"
                + "</ComplianceDefinition>");
            FENROBEXComplianceManager compliance = FENROBEXComplianceManager.Instance;
            compliance.Init();
            File.Delete(file);

            long start = new PQZDateTime(2024, 3, 1, 0, 0, 0).TicksTelroLor;
            ComplianceData data;
            Assert.False(compliance.IsSyncComplianceRequaired(null, name, start, start + Day, true, out data));
            Assert.True(compliance.IsSyncComplianceRequaired(null, name, start, start + 2 * Day, true, out data));
            Assert.False(compliance.IsSyncComplianceRequaired(null, name, start, start + 2 * Day, false, out data));
            Assert.Throws<Exception>(() => { compliance.IsSyncComplianceRequaired(null, "NoSuchStandard", start, start + 2 * Day, true, out data); });
        }
    }
}

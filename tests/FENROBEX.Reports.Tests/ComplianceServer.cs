using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.AdditionalInfo;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Priredor.Results;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using TelroLor;

namespace FENROBEX.Reports.Tests
{
    /// <summary>
    /// What the server answers a report task about one component: its name, the compliance definitions
    /// (BackupSystemCompliance), the compliance it computed over the measurements (CalcCompliance), and the
    /// measurements themselves for the report's charts (GetBaseData), built with the real record classes.
    /// </summary>
    internal sealed class ComplianceServer
    {
        public static readonly PQZDateTime Start = new PQZDateTime(2024, 3, 4, 0, 0, 0);
        public static readonly PQZDateTime End = Start.AddDays(7);

        public readonly Guid Component = Guid.NewGuid();
        public const string ComponentName = "Feeder A";

        /// <summary>The 10-minute RMS voltage V1N of the component's feeder 1, nominal 230 V.</summary>
        public static readonly NetworkFeederMeasurementParameter Voltage = new NetworkFeederMeasurementParameter(0, 1, 1,
            PhaseMeasurementEnum.UV1N, Group.RMS, new SyncInterval(IntervalSynchronized.IS10MIN), CalculationBase.BU, QuantityEnum.QAVG, AvgCalculationType.Arithmetic);

        /// <summary>The measured 10-minute values, one per interval from Start.</summary>
        public float[] Measurements;
        public string ComplianceName = "NRS 048";
        public float LowLimit = 207f, HighLimit = 253f;
        /// <summary>A compliance over a pre-production and a production period (Priredor's), here the same week.</summary>
        public bool TwoPeriods;

        public FENROBEXRecordBase Answer(FENROBEXRecordBase record)
        {
            var instant = record as GetInstantConfigurationRecord;
            if (instant != null)
            {
                var values = new ConfigurationParameterAndValueContainer();
                if (instant.ObjectID == Component)
                {
                    values.AddParamWithValue(StandardConfigurationEnum.STD_NAME, ComponentName);
                }
                return new InstantConfigurationRecord(instant.ObjectID, values);
            }
            var data = record as GetBaseDataRecord;
            if (data != null)
            {
                // The measurements of each asked parameter, one per 10 minutes from Start.
                var values = new MeasurementParameterAndValuesContainer();
                foreach (MeasurementParameterBase parameter in data.Parameters)
                {
                    values.Add(parameter, Measurements.Select(v => (BaseValue)new BaseDataValue<float>(v, FENROBEXType.REAL4)).ToList());
                }
                List<PQZDateTime> times = Enumerable.Range(0, Measurements.Length).Select(i => Start.AddMinutes(10 * i)).ToList();
                return new BaseDataRecord(data.ObjectID, PQZStatus.OK, Start, End, Start, End, times, values);
            }
            var operation = record as OperationRequestRecord;
            if (operation != null && operation.OperationType == OperationType.BackupSystemCompliance)
            {
                var result = new ConfigurationParameterAndValueContainer();
                result.AddParamWithValue(StandardConfigurationEnum.INT_CLEANED_COMPLIANCE_PARAMETERS, PowerQualityUtility.GetXMLComplianceString(Definitions()));
                return new OperationResponseRecord(operation.ObjectID, operation.OperationType, PQZStatus.OK, result);
            }
            if (operation != null && operation.OperationType == OperationType.GetManyCompliance)
            {
                var result = new ConfigurationParameterAndValueContainer();
                result.AddParamWithValue(StandardConfigurationEnum.STD_COMPLIANCE_STATE_SUMMARY_RESULT, new ListValuesContainer<string>(new[] { PowerQualityUtility.GetXMLComplianceFullSummaryString(Summary()) }));
                result.AddParamWithValue(StandardConfigurationEnum.STD_COMPLIANCE_REPORT_ADITIONAL_INFO, ComplianceAdditionalConfUtility.GetXMLComplianceString(ReportInfo()));
                return new OperationResponseRecord(operation.ObjectID, operation.OperationType, PQZStatus.OK, result);
            }
            if (operation != null && operation.OperationType == OperationType.CalcCompliance)
            {
                var result = new ConfigurationParameterAndValueContainer();
                result.AddParamWithValue(StandardConfigurationEnum.TaskOutComplianceResult, new ListValuesContainer<string>(new[] { PowerQualityUtility.GetXMLComplianceFullSummaryString(Summary()) }));
                result.AddParamWithValue(StandardConfigurationEnum.TaskOutHeirarchyGuiProperties, EventsMappingUtility.GetEventClassToConfsString(new Dictionary<EventClass, List<uint>>()));
                result.AddParamWithValue(StandardConfigurationEnum.TaskInAdditionalInfo, ComplianceAdditionalConfUtility.GetXMLComplianceString(ReportInfo()));
                return new OperationResponseRecord(operation.ObjectID, operation.OperationType, PQZStatus.OK, result);
            }
            if (operation != null && operation.OperationType == OperationType.GetComponentConfigurationResult)
            {
                var result = new ConfigurationParameterAndValueContainer();
                result.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_PARM_DESC_LOCATION_RESULT_CONFIG, PowerQualityUtility.GetXMLCompliancePrmsDescriptions(new ComplianceTypePrmsDesc()));
                return new OperationResponseRecord(operation.ObjectID, operation.OperationType, PQZStatus.OK, result);
            }
            return null;
        }

        private static ComplianceData Definitions()
        {
            PQZTimeSpan week = PQZTimeSpan.FromDays(7);
            return new ComplianceData("NRS", "NRS 048", new Version(1, 0), "NRS", new Version(1, 0), week, week, week, PQZTimeSpan.Zero, 0f,
                new List<ComplianceParam>(), false, false, true, false, new List<uint>(), new ConfigurationParameterAndValueContainer(),
                new Dictionary<string, float> { { "NominalVoltage", 230f } }, PQZTimeSpan.Zero, 100, new List<string>(), string.Empty, ReportInfo(), null);
        }

        /// <summary>
        /// The compliance of the voltage the server computes from the measurements: the share of intervals inside
        /// LowLimit..HighLimit, Pass when all are inside; NoData over a period without measurements.
        /// </summary>
        private ComplianceSummary Summary()
        {
            var chapters = new List<ComplianceBaseParamSummary>();
            ComplianceResultEnum result = ComplianceResultEnum.NoData;
            if (Measurements.Length > 0)
            {
                int valid = Measurements.Count(v => v >= LowLimit && v <= HighLimit);
                result = valid == Measurements.Length ? ComplianceResultEnum.Pass : ComplianceResultEnum.Fail;
                StatisticSummary statistic = TwoPeriods
                    ? new PriredorSummary(result, 100f, 100f, Measurements.Min(), Measurements.Max(), result, Measurements.Min(), Measurements.Max(),
                        Measurements.Length, Measurements.Length, Measurements.Length, 230f, valid, 100f * valid / Measurements.Length, Limit(LowLimit), Limit(HighLimit), 1f, 0f)
                    : new ProbSummary(result, 100f, 100f, Measurements.Min(), Measurements.Max(), result, Measurements.Min(), Measurements.Max(),
                        Measurements.Length, Measurements.Length, Measurements.Length, valid, 100f * valid / Measurements.Length, 230f, Limit(LowLimit), Limit(HighLimit));
                var rule = new ComplianceStatisticRuleSummary(result, 100f, 100f, new FENROBEX.Data.TimeRange(Start, End),
                    new Dictionary<MeasurementParameterBase, StatisticSummary> { { Voltage, statistic } }) { SectionName = TwoPeriods ? "Voltage" : null };
                var chart = new StatisticChartSummaryInfo(ChartTypeEnum.RegularChart, false, true, new List<short> { 0 }, new List<MeasurementParameterBase> { Voltage }, null) { ChartTitleCode = "VoltageTrend" };
                chapters.Add(new ComplianceStatisticParamSummary(
                    new Dictionary<SyncInterval, Tuple<long, long>> { { Voltage.SyncInterval, Tuple.Create(Start.TicksTelroLor, End.TicksTelroLor) } },
                    result, 100f, "VoltageVariation", "Voltage variation", true, PQZTimeSpan.FromDays(7),
                    new List<UIElementSummaryInfo> { chart }, new List<ComplianceStatisticRuleSummary> { rule }, true, ShowingResultSummaryConditionEnum.ShowAlways)
                    { SecondTimeRangeMap = TwoPeriods ? Tuple.Create(Start.TicksTelroLor, End.TicksTelroLor) : null });
            }
            float availability = Measurements.Length > 0 ? 100f : 0f;
            if (TwoPeriods)
            {
                return new ComplianceSummaryPriredor(ComplianceName, result, availability, string.Empty, PQZTimeSpan.FromDays(7), new Version(1, 0),
                    Start, End, 230f, 1, 1, 0, TopologyEnum.SinglePhase, Start, End, 230f, 1, 1, 0, TopologyEnum.SinglePhase, PQZTimeSpan.FromDays(7), false,
                    new Dictionary<TimeRangeInTicks, ComplianceResultEnum>(), chapters, new ConfigurationParameterAndValueContainer());
            }
            return new ComplianceSummary(ComplianceName, result, availability, string.Empty, PQZTimeSpan.FromDays(7), new Version(1, 0),
                Start, End, 230f, 1, 1, 0, TopologyEnum.SinglePhase, PQZTimeSpan.FromDays(7), false,
                new Dictionary<TimeRangeInTicks, ComplianceResultEnum>(), chapters, new ConfigurationParameterAndValueContainer());
        }

        private static AdditionalReportInfo ReportInfo()
        {
            return new AdditionalReportInfo(true, false, true, 0, null, new ConfigurationParameterAndValueContainer());
        }

        private static RuleLimit Limit(float value)
        {
            return new RuleLimit(value, value, ComplianceLimitTypeEnum.ConstLimit, RuleLimitForPresentaionEnum.DefinedLimit, RuleLimitForPresentaionEnum.DefinedLimit);
        }
    }
}

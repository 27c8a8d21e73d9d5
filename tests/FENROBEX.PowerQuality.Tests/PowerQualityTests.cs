using System.Collections.Generic;
using FENROBEX.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.AdditionalInfo;
using FENROBEX.PowerQuality.CommonHelpers;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using Xunit;

namespace FENROBEX.PowerQuality.Tests
{
    public class PowerQualityTests
    {
        [Fact]
        public void RuleRangeWrittenAndParsedJudgesValuesInsideAndOutsideItsLimits()
        {
            var definitions = new ComplianceTypePrmsDesc();
            definitions.PrmCodeToNominalRangeDescriptionMap["L-N_VRMS"] = new Dictionary<ValRange, PrmDescriptionCodeInfo>
            {
                { new ValRange { MinVal = 207, MaxVal = 253, RangeType = RangeEnum.IncludeMin }, new PrmDescriptionCodeInfo("PQLIB_DESC_VRMS_OK", "230") },
            };

            ComplianceTypePrmsDesc parsed = PowerQualityUtility.ParseCompliancePrmsDescriptions(PowerQualityUtility.GetXMLCompliancePrmsDescriptions(definitions));

            Assert.Equal("PQLIB_DESC_VRMS_OK", parsed.FindPrmDescForNominalNetwork("L-N_VRMS", 230).DescriptionCode);
            Assert.NotNull(parsed.FindPrmDescForNominalNetwork("L-N_VRMS", 207));   // the minimum is included
            Assert.Null(parsed.FindPrmDescForNominalNetwork("L-N_VRMS", 253));      // the maximum is not
            Assert.Null(parsed.FindPrmDescForNominalNetwork("L-N_VRMS", 260));
            Assert.Null(parsed.FindPrmDescForNominalNetwork("FREQ", 230));
        }

        [Fact]
        public void ReportAdditionalInfoWrittenAndParsedKeepsEveryChapter()
        {
            var info = new AdditionalReportInfo(true, false, false, 4, null, null);
            info.PrmCodeToAdditionalInfoMap["THD_V"] = new AdditionalReportChapterInfo { IsShowTrendForDailyFailedHarmonic = true };
            info.PrmCodeToAdditionalInfoMap["THD_I"] = new AdditionalReportChapterInfo { IsShowTrendForFailedHarmonicInAllComplianceTimeRnage = true };

            AdditionalReportInfo parsed = ComplianceAdditionalConfUtility.ParseReportAdditionalInfoString(ComplianceAdditionalConfUtility.GetXMLComplianceString(info));

            Assert.Equal(new[] { "THD_I", "THD_V" }, new SortedSet<string>(parsed.PrmCodeToAdditionalInfoMap.Keys));
            Assert.True(parsed.PrmCodeToAdditionalInfoMap["THD_V"].IsShowTrendForDailyFailedHarmonic);
        }

        [Fact]
        public void EventMappingWrittenAndParsedKeepsAClassWithoutConfigurations()
        {
            var map = new Dictionary<EventClass, List<uint>>
            {
                { EventClass.EVENT_CLASSIFICATION_STD_DEVICE_INFO_STARTUP_SEQUENCE_INITIATED, new List<uint> { 3, 17 } },
                { EventClass.EVENT_CLASSIFICATION_STD_DEVICE_INFO_STARTUP_SEQUENCE_DONE, new List<uint>() },
            };

            Dictionary<EventClass, List<uint>> parsed = EventsMappingUtility.ParseEventClassToConfseString(EventsMappingUtility.GetEventClassToConfsString(map));

            Assert.Equal(new uint[] { 3, 17 }, parsed[EventClass.EVENT_CLASSIFICATION_STD_DEVICE_INFO_STARTUP_SEQUENCE_INITIATED]);
            Assert.Empty(parsed[EventClass.EVENT_CLASSIFICATION_STD_DEVICE_INFO_STARTUP_SEQUENCE_DONE]);
        }

        [Fact]
        public void ParameterResultTakesTheWorstRuleResult()
        {
            var result = ComplianceResultEnum.NotChecked;
            UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.Pass, ref result);
            Assert.Equal(ComplianceResultEnum.Pass, result);

            UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.Fail, ref result);
            UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.Pass, ref result);
            Assert.Equal(ComplianceResultEnum.Fail, result);

            UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.Error, ref result);
            UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.Fail, ref result);
            Assert.Equal(ComplianceResultEnum.Error, result);
        }

        [Fact]
        public void CustomResultCodeCountsAsTheResultItStandsFor()
        {
            var custom = new Dictionary<int, CustomResultInfo> { { 1000, new CustomResultInfo("Out of contract", ComplianceResultEnum.Fail) } };
            var result = ComplianceResultEnum.Pass;

            UpdateRes.UpdateComplianceRuleOrParamResult((ComplianceResultEnum)1000, ref result, custom);
            Assert.Equal(1000, (int)result);

            // A later Pass does not lower the stored custom fail.
            UpdateRes.UpdateComplianceRuleOrParamResult(ComplianceResultEnum.Pass, ref result, custom);
            Assert.Equal(1000, (int)result);
        }

        [Fact]
        public void ParameterSelectionWrittenAndParsedKeepsTheFirstParameter()
        {
            var selection = new ComplianceParametersSelection();
            selection.ComplianceParamSelectionMap["FLICKER"] = true;
            selection.ComplianceParamSelectionMap["500_EVENTS"] = false;

            ComplianceParametersSelection parsed = PowerQualityUtility.ParseSelectedComplianceParameters(PowerQualityUtility.GetXMLComplianceParametersStr(selection));

            Assert.Equal(new[] { "500_EVENTS", "FLICKER" }, new SortedSet<string>(parsed.ComplianceParamSelectionMap.Keys));
            Assert.True(parsed.ComplianceParamSelectionMap["FLICKER"]);
        }

        [Fact]
        public void PercentileChartGivesTheVoltageQuantityTheStatisticMaximum()
        {
            var voltage = new NetworkFeederMeasurementParameter(0, 1, 1, PhaseMeasurementEnum.UV1N, Group.RMS, new SyncInterval(IntervalSynchronized.IS10MIN),
                CalculationBase.Rms10_400Hz, QuantityEnum.QAVG, AvgCalculationType.Arithmetic);
            var highLimit = new RuleLimit(253, 253, ComplianceLimitTypeEnum.ConstLimit, RuleLimitForPresentaionEnum.DefinedLimit, RuleLimitForPresentaionEnum.DefinedLimit);
            var statistic = new ProbSummary(ComplianceResultEnum.Pass, 100, 100, 220, 249, ComplianceResultEnum.Pass, 221, 248,
                1008, 1008, 1008, 1008, 100, 230, null, highLimit);
            var summary = new ComplianceStatisticRuleSummary(ComplianceResultEnum.Pass, 100, 95, null,
                new Dictionary<MeasurementParameterBase, StatisticSummary> { { voltage, statistic } });

            List<MeasurementParameterAndValues> chart = HarmonicChartHelper.GetPercentileDataForChart(new List<ComplianceStatisticRuleSummary> { summary })[95];

            Assert.Equal(248f, ((BaseDataValue<float>)chart.Find(p => p.MeasurementParameter.Quantity == QuantityEnum.V).MeasurementValues[0]).Value);
            Assert.Equal(0f, ((BaseDataValue<float>)chart.Find(p => p.MeasurementParameter.Quantity == QuantityEnum.AT).MeasurementValues[0]).Value);
        }
    }
}

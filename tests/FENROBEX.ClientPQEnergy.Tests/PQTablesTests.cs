using System.Collections.Generic;
using FENROBEX.Client.PQModule.ViewModels;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using TelroLor;
using Xunit;

namespace FENROBEX.ClientPQEnergy.Tests
{
    /// <summary>
    /// The PQ module's compliance tables.
    /// </summary>
    public class PQTablesTests
    {
        [Fact]
        public void HarmonicsTableWhoseFirstRuleHasNoParametersStillGetsItsCaptions()
        {
            // The first rule of the harmonics compliance parameter came back without any parameter.
            var emptyRule = new ComplianceStatisticRuleSummary(ComplianceResultEnum.Pass, 100f, 95f, null,
                new Dictionary<MeasurementParameterBase, StatisticSummary>());
            var harmonics = new ComplianceStatisticParamSummary(null, ComplianceResultEnum.Pass, 100f, "HARMONICS", "Harmonics", false,
                PQZTimeSpan.Zero, new List<UIElementSummaryInfo>(), new List<ComplianceStatisticRuleSummary> { emptyRule }, true,
                ShowingResultSummaryConditionEnum.ShowAlways);

            var table = new MultiHarmonicsTableViewModel(harmonics, null, new List<ComplianceStatisticRuleSummary>());

            Assert.Equal("Regulation Max", table.RegulationMaxCaption);
            Assert.Equal("Measured Max", table.MeasuredMaxCaption);
            Assert.Equal("Harmonic", table.HarmonicCaption);
            Assert.Equal(new[] { "1", "2", "3" }, new[] { table.Phase1Caption, table.Phase2Caption, table.Phase3Caption });
        }

        [Fact]
        public void IntervalTableOfARuleWithoutLowLimitIsScaledAndGetsItsUnits()
        {
            // A voltage rule with a high limit of 110% of nominal and no low limit at all.
            var highLimit = new RuleLimit(110f, 253f, ComplianceLimitTypeEnum.NominalPercentLimit,
                RuleLimitForPresentaionEnum.DefinedLimit, RuleLimitForPresentaionEnum.DefinedLimit);
            var voltage = new ProbSummary(ComplianceResultEnum.Pass, 100f, 100f, 225f, 250f, ComplianceResultEnum.Pass, 226f, 249f,
                1008, 1008, 1008, 1008, 100f, 230f, null, highLimit);
            var rule = new ComplianceStatisticRuleSummary(ComplianceResultEnum.Pass, 100f, 95f, null,
                new Dictionary<MeasurementParameterBase, StatisticSummary>
                {
                    { MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_RMS_IS1SEC_QAVG_CH_1"), voltage }
                });

            var table = new OnlyMaxLimitsIntervalRulesViewModel(new[] { rule });

            Assert.Equal("Regulation Max [%]", table.RegulationMaxCaption);
            Assert.Equal("Measured Max [%]", table.MeasuredMaxCaption);
        }
    }
}

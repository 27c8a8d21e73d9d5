using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.PQModule.Utils;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using TelroLor;

namespace FENROBEX.Client.PQModule.ViewModels
{
    /// <seealso cref="FENROBEX.Client.PQModule.ViewModels.RuleTableBaseViewModel" />
    public class MultiHarmonicsTableViewModel : RuleTableBaseViewModel
    {
        /// <summary>
        /// The p1 caption
        /// </summary>
        private string _p1Caption;

        /// <summary>
        /// Gets or sets the phase1 caption.
        /// </summary>
        /// <value>
        /// The phase1 caption.
        /// </value>
        public string Phase1Caption
        {
            get { return _p1Caption; }
            set { _p1Caption = value; }
        }

        /// <summary>
        /// Gets or sets the phase2 caption.
        /// </summary>
        /// <value>
        /// The phase2 caption.
        /// </value>
        public string Phase2Caption { get; set; }

        /// <summary>
        /// Gets or sets the phase3 caption.
        /// </summary>
        /// <value>
        /// The phase3 caption.
        /// </value>
        public string Phase3Caption { get; set; }
        /// <summary>
        /// Gets or sets the regulation maximum caption.
        /// </summary>
        /// <value>
        /// The regulation maximum caption.
        /// </value>
        public string RegulationMaxCaption { get; set; }

        /// <summary>
        /// Gets or sets the measured maximum caption.
        /// </summary>
        /// <value>
        /// The measured maximum caption.
        /// </value>
        public string MeasuredMaxCaption { get; set; }

        /// <summary>
        /// Gets the show date.
        /// </summary>
        /// <value>
        /// The show date.
        /// </value>
        public bool ShowDate { get; private set; }

        /// <summary>
        /// Gets or sets the harmonic caption.
        /// </summary>
        /// <value>
        /// The harmonic caption.
        /// </value>
        public string HarmonicCaption { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultiHarmonicsTableViewModel"/> class.
        /// </summary>
        /// <param name="parameterSummary">The parameter summary.</param>
        /// <param name="summary">The summary.</param>
        /// <param name="rulesData">The rules data.</param>
        /// <param name="showDatePerRow">if set to <c>true</c> [show date per row].</param>
        /// <param name="isHarmonics">if set to <c>true</c> holds harmonics else voltage unbalance.</param>
        public MultiHarmonicsTableViewModel(ComplianceStatisticParamSummary parameterSummary, ComplianceSummary summary, List<ComplianceStatisticRuleSummary> rulesData, bool showDatePerRow = false, bool isHarmonics = true)
        {
            // The whole build is wrapped so a malformed summary only logs; rows added before the
            // failure stay in Rules and the table shows a partial result.
            try
            {
                // Voltage versus current is decided once from the first rule of the summary; null
                // means no rule had a first parameter, and InitPhases then falls back to plain
                // "1", "2", "3" captions.
                bool? isVoltage = IsVoltageHarmonic(parameterSummary);
                ShowDate = showDatePerRow;
                InitPhases(summary, isVoltage);
                // The largest value across all rules picks one unit prefix shared by every row and
                // caption, so all columns are scaled the same way.
                float? maxVal = rulesData.GetComplianceStatisticSummaryMaxValue();
                string units = GetUnits(parameterSummary);
                string prefix = NumericFormatUtils.GetPrefixKey(maxVal);

                // The prefix is added even when the units are "%", so a percentage caption can
                // gain a prefix here, unlike IntervalRulesViewModel.
                units = prefix + units;
                string regMax = TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_RegulationMax", "Regulation Max");
                string measMax = TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_MeasuredMax", "Measured Max");
                // With no units the brackets are left out entirely, so the caption never reads
                // "Regulation Max []".
                if (string.IsNullOrEmpty(units))
                {
                    RegulationMaxCaption = regMax;
                    MeasuredMaxCaption = measMax;
                }
                else
                {
                    RegulationMaxCaption = regMax + " [" + units + "]";
                    MeasuredMaxCaption = measMax + " [" + units + "]";
                }
                // The first column holds the day in per-day tables and the harmonic number
                // otherwise; the same flag later chooses the sort order.
                if (showDatePerRow)
                {
                    HarmonicCaption = TranslationManager.Instance.TranslateOrSetDefault("PQ_EventsTableSlidingWindow_Day", "Day");
                }
                else
                {
                    HarmonicCaption = TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_HarmonicNumberCaption", "Harmonic");
                }

                foreach (ComplianceStatisticRuleSummary ruleResult in rulesData)
                {
                    if (isHarmonics)
                    {
                        // Each key is cast to NetworkFeederMeasurementParameter with no check, so
                        // any other parameter type throws here and ends the build. Grouping by
                        // harmonic number gives one row per harmonic, with up to three phases in
                        // that row.
                        var groupRes = ruleResult.ParamToStatisticRes.Keys.GroupBy(n => (n as NetworkFeederMeasurementParameter).HarmonicNum);
                        foreach (var group in groupRes)
                        {
                            var newRow = CreateRow(showDatePerRow, maxVal, ruleResult, group, group.Key);
                            Rules.Add(newRow);
                        }
                    }
                    else
                    {
                        // For voltage unbalance all of the rule's parameters go into a single row
                        // with no harmonic number.
                        var newRow = CreateRow(showDatePerRow, maxVal, ruleResult, ruleResult.ParamToStatisticRes.Keys);
                        Rules.Add(newRow);
                    }
                }

                // Rows are sorted once after they are all added; SortRows can sort them again
                // later with another comparer.
                if (!showDatePerRow)
                {
                    Rules.Sort(new HarmonicsComparer());
                }
                else
                {
                    Rules.Sort(new DateComparer());
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Creates the row.
        /// </summary>
        /// <param name="showDatePerRow">if set to <c>true</c> [show date per row].</param>
        /// <param name="maxVal">The maximum value.</param>
        /// <param name="rule">The rule.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="harmonics">The harmonics.</param>
        /// <returns>FENROBEX.Client.PQModule.ViewModels.MultiharmonicRowViewModel.</returns>
        private static MultiharmonicRowViewModel CreateRow(bool showDatePerRow, float? maxVal, ComplianceStatisticRuleSummary rule, IEnumerable<MeasurementParameterBase> parameters, int? harmonics = null)
        {
            // Each phase slot keeps the last matching parameter, so if a group has two parameters
            // for the same phase only the later one is shown.
            MeasurementParameterBase paramPhase1 = null, paramPhase2 = null, paramPhase3 = null;
            foreach (var item in parameters)
            {
                FindParameters(item, ref paramPhase1, ref paramPhase2, ref paramPhase3);
            }

            StatisticSummary phase1Stat, phase2Stat, phase3Stat;
            phase1Stat = null;
            phase2Stat = null;
            phase3Stat = null;
            // A phase with no parameter, or with no statistic for it, is passed as null, and the
            // row leaves that phase cell empty.
            if (paramPhase1 != null)
            {
                rule.ParamToStatisticRes.TryGetValue(paramPhase1, out phase1Stat);
            }
            if (paramPhase2 != null)
            {
                rule.ParamToStatisticRes.TryGetValue(paramPhase2, out phase2Stat);
            }
            if (paramPhase3 != null)
            {
                rule.ParamToStatisticRes.TryGetValue(paramPhase3, out phase3Stat);
            }

                        // The row date is always the rule's start time, even in harmonic tables
                        // where no date column is shown; DateComparer sorts on it.
                        return new MultiharmonicRowViewModel(harmonics, phase1Stat, phase2Stat, phase3Stat, rule, maxVal, showDatePerRow) { Date = rule.RuleTimeRange.StartTime };
        }

        /// <summary>
        /// Sorts the rows.
        /// </summary>
        /// <param name="comparer">The comparer.</param>
        public void SortRows(IComparer<NotificationObject> comparer)
        {
            try
            {
                // Any exception from the comparer is only logged, and the list may then be left
                // partly sorted.
                Rules.Sort(comparer);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Gets the units.
        /// </summary>
        /// <param name="parameterSummary">The parameter summary.</param>
        /// <returns>System.String.</returns>
        private string GetUnits(ComplianceStatisticParamSummary parameterSummary)
        {
            string units = string.Empty;
            // Units come from the first rule in the statistic list, or, when that list is empty,
            // from the first time-range rule; if neither has a rule the result is an empty string.
            if (parameterSummary.StatisticRulesSummaryList.Any() == false)
            {

                if (parameterSummary.ComplianceStatisticRuleSummaryForTimeRangeList != null && parameterSummary.ComplianceStatisticRuleSummaryForTimeRangeList.Count > 0)
                {
                    units = GetUnits(parameterSummary.ComplianceStatisticRuleSummaryForTimeRangeList.First());
                }
                return units;
            }

            units = GetUnits(parameterSummary.StatisticRulesSummaryList.First());
            return units;
        }

        /// <summary>
        /// Gets the units.
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <returns>System.String.</returns>
        private static string GetUnits(ComplianceStatisticRuleSummary rule)
        {
            string units = string.Empty;
            // A rule with no parameters has no limit to read the limit type from, so no units are
            // given.
            if (rule.ParamToStatisticRes.Any() == false)
            {
                return string.Empty;
            }

            RuleLimitTypeEnum limitType;
            // Only the limit type of the first parameter's low limit (its high limit when it has
            // none) is used, and it is assumed to hold for the whole rule. Absolute limits take the
            // parameter's own units, Percentage limits take "%", and any other type gives no units.
            StatisticSummary first = rule.ParamToStatisticRes.Values.First();
            (first.LowLimit ?? first.HighLimit).GetLimitForPresentation(out limitType);
            if (limitType == RuleLimitTypeEnum.Absolute)
            {
                units = rule.ParamToStatisticRes.Keys.First().GetUnits();
            }
            else if (limitType == RuleLimitTypeEnum.Percentage)
            {
                units = "%";
            }

            return units;
        }

        /// <summary>
        /// Determines whether rule summary is associated to voltage .
        /// </summary>
        /// <param name="rule">The rule.</param>
        /// <returns>System.Nullable&lt;System.Boolean&gt; whether voltage or not.</returns>
        public bool? IsVoltage(ComplianceStatisticRuleSummary rule)
        {
            // Both operands check the same value, so this is only a null check on the rule.
            if (rule != null && rule != null)
            {
                // A rule with no parameters gives a null first parameter, and so a null result.
                MeasurementParameterBase firstParam = rule.ParamToStatisticRes.Keys.FirstOrDefault();
                if (firstParam != null)
                {
                    // A single-phase parameter counts as not voltage, and any other phase type
                    // counts as voltage. The unchecked cast throws for parameter types other than
                    // NetworkFeederMeasurementParameter.
                    if ((firstParam as NetworkFeederMeasurementParameter).Phase.GetType<PhaseTypeEnum>() == PhaseTypeEnum.Single)
                    {
                        return false;
                    }

                    return true;
                }
            }

            return null;
        }

        /// <summary>
        /// Determines whether the harmonic parameter summary associated to voltage .
        /// </summary>
        /// <param name="parameterSummary">The parameter summary.</param>
        /// <returns>System.Nullable&lt;System.Boolean&gt; whether voltage or not.</returns>
        private bool? IsVoltageHarmonic(ComplianceStatisticParamSummary parameterSummary)
        {
            // The statistic list is tried first and the time-range list only if the first gives
            // null, the same order GetUnits uses.
            bool? isVoltage = null;
            if (parameterSummary.StatisticRulesSummaryList.Count > 0)
            {
                isVoltage = IsVoltage(parameterSummary.StatisticRulesSummaryList[0]);
            }

            if (isVoltage != null)
            {
                return isVoltage;
            }

            if (parameterSummary.ComplianceStatisticRuleSummaryForTimeRangeList != null && parameterSummary.ComplianceStatisticRuleSummaryForTimeRangeList.Count > 0)
            {
                isVoltage = IsVoltage(parameterSummary.ComplianceStatisticRuleSummaryForTimeRangeList[0]);
            }

            return isVoltage;
        }

        /// <summary>
        /// Finds the parameters.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="paramPhase1">The parameter phase1.</param>
        /// <param name="paramPhase2">The parameter phase2.</param>
        /// <param name="paramPhase3">The parameter phase3.</param>
        private static void FindParameters(MeasurementParameterBase item, ref MeasurementParameterBase paramPhase1, ref MeasurementParameterBase paramPhase2, ref MeasurementParameterBase paramPhase3)
        {
            NetworkFeederMeasurementParameter param = item as NetworkFeederMeasurementParameter;
            if (param != null)
            {
                // The slot depends on the phase's position, not on its kind. For example, VA,
                // Velocity and AN all fill column 1, matching the caption sets chosen in
                // InitPhases. Phases not listed here are dropped from the row.
                switch (param.Phase)
                {
                    case PhaseMeasurementEnum.A:
                    case PhaseMeasurementEnum.UV1N:
                    case PhaseMeasurementEnum.Velocity:
                    case PhaseMeasurementEnum.AN:
                        paramPhase1 = item;
                        break;
                    case PhaseMeasurementEnum.B:
                    case PhaseMeasurementEnum.UV2N:
                    case PhaseMeasurementEnum.Damping:
                    case PhaseMeasurementEnum.BN:
                        paramPhase2 = item;
                        break;
                    case PhaseMeasurementEnum.C:
                    case PhaseMeasurementEnum.UV3N:
                    case PhaseMeasurementEnum.DampingRatio:
                    case PhaseMeasurementEnum.CN:
                        paramPhase3 = item;
                        break;
                }
            }
        }

        /// <summary>
        /// Inits the phases.
        /// </summary>
        /// <param name="summary">The summary.</param>
        /// <param name="isVoltage">The is voltage.</param>
        private void InitPhases(ComplianceSummary summary, bool? isVoltage)
        {
            if (isVoltage == null)
            {
                Phase1Caption = "1";
                Phase2Caption = "2";
                Phase3Caption = "3";
                return;
            }

            // Topologies that are not listed keep null captions. Equilibrium and ProtectionFactor
            // set only the first caption, since those tables fill just one phase column.
            switch (summary.ComplianceTopology)
            {
                case TopologyEnum.TwoPhaseVerticalPhaseAngel:
                    Phase1Caption = isVoltage.Value ? PhaseMeasurementEnum.A.Description() : PhaseMeasurementEnum.Velocity.Description();
                    Phase2Caption = isVoltage.Value ? PhaseMeasurementEnum.B.Description() : PhaseMeasurementEnum.Damping.Description();
                    Phase3Caption = isVoltage.Value ? PhaseMeasurementEnum.C.Description() : PhaseMeasurementEnum.DampingRatio.Description();
                    break;
                case TopologyEnum.TwoPhaseHorizontalPhaseAngel:
                    Phase1Caption = isVoltage.Value ? PhaseMeasurementEnum.UV1N.Description() : PhaseMeasurementEnum.AN.Description();
                    Phase2Caption = isVoltage.Value ? PhaseMeasurementEnum.UV2N.Description() : PhaseMeasurementEnum.BN.Description();
                    Phase3Caption = isVoltage.Value ? PhaseMeasurementEnum.UV3N.Description() : PhaseMeasurementEnum.CN.Description();
                    break;
                case TopologyEnum.Equilibrium:
                    Phase1Caption = isVoltage.Value ? PhaseMeasurementEnum.UV1N.Description() : PhaseMeasurementEnum.AN.Description();
                    break;
                case TopologyEnum.ProtectionFactor:
                    Phase1Caption = isVoltage.Value ? PhaseMeasurementEnum.A.Description() : PhaseMeasurementEnum.Velocity.Description();
                    break;
            }
        }

        /// <summary>
        /// Gets all headers.
        /// </summary>
        /// <returns>System.String[].</returns>
        public override string[] GetAllHeaders()
        {
            // The header order follows the row's column order. The three repeated caption pairs
            // are the per-phase measured and result columns, which get no phase name here.
            return new string[]
            {
                this.HarmonicCaption,
                TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_PercentageCaption", "Percentage"),
                this.RegulationMaxCaption,
                this.MeasuredMaxCaption,
                this.MeasuredMaxCaption,
                this.MeasuredMaxCaption,
                TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_Result", "Result"),
                TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_Result", "Result"),
                TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_Result", "Result"),
            };
        }

        /// <seealso cref="System.Collections.Generic.IComparer{Microsoft.Practices.Prism.ViewModel.NotificationObject}" />
        internal class HarmonicsComparer : IComparer<NotificationObject>
        {
            /// <summary>
            /// Compares two harmonics.
            /// </summary>
            /// <param name="x">The x.</param>
            /// <param name="y">The y.</param>
            /// <returns>A signed number indicating the relative values of <paramref name="x" /> and <paramref name="y" />.</returns>
            public int Compare(NotificationObject x, NotificationObject y)
            {
                MultiharmonicRowViewModel xRes = x as MultiharmonicRowViewModel;
                MultiharmonicRowViewModel yRes = y as MultiharmonicRowViewModel;
                if (xRes == null)
                {
                    return -1;
                }

                if (yRes == null)
                {
                    return 1;
                }

                int xHarmonic, yHarmonic;
                if (int.TryParse(xRes.Harmonic, out xHarmonic) && int.TryParse(yRes.Harmonic, out yHarmonic))
                {
                    if (xHarmonic == yHarmonic)
                    {
                        return xRes.PercentageVal.CompareTo(yRes.PercentageVal);
                    }

                    return xHarmonic.CompareTo(yHarmonic);
                }

                return xRes.Harmonic.CompareTo(yRes.Harmonic);
            }
        }

        /// <seealso cref="System.Collections.Generic.IComparer{Microsoft.Practices.Prism.ViewModel.NotificationObject}" />
        internal class DateComparer : IComparer<NotificationObject>
        {
            /// <summary>
            /// Compares two rows by date.
            /// </summary>
            /// <param name="x">The x.</param>
            /// <param name="y">The y.</param>
            /// <returns>A signed number indicating the relative values of <paramref name="x" /> and <paramref name="y" />.</returns>
            public int Compare(NotificationObject x, NotificationObject y)
            {
                MultiharmonicRowViewModel xRes = x as MultiharmonicRowViewModel;
                MultiharmonicRowViewModel yRes = y as MultiharmonicRowViewModel;
                if (xRes == null)
                {
                    return -1;
                }

                if (yRes == null)
                {
                    return 1;
                }

                return xRes.Date.TicksTelroLor.CompareTo(yRes.Date.TicksTelroLor);
            }
        }
    }
}

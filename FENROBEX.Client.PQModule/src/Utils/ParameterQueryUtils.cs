/*
 * Builds lists of measurement-parameter requests over a time range from compliance statistic
 * summaries, and sorts UI summary elements by chart type. The public builders gather parameters in
 * one of two ways: one representative per phase carrying a harmonic range, or de-duplicated
 * clones. PrepareParametersForSending then turns each gathered parameter into a magnitude copy and
 * an angle copy. Both copies share one SyncInterval from GetSync, which divides the range into a
 * fixed number of points: 1 for harmonics and 300 otherwise. The two chart-type predicates stand
 * apart from the request builders.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.PQModule.Utils
{
    public static class ParameterQueryUtils
    {
        /// <summary>
        /// Gathers every parameter key from all rules, groups them by phase after casting each to
        /// NetworkFeederMeasurementParameter, and keeps one representative per phase. Each
        /// representative's harmonic range reflects how many parameters share that phase.
        /// </summary>
        public static List<MeasurementParameterBase> CreateHarmonicsRequest(ComplianceStatisticParamSummary statistic,
                                                                            PQZDateTime start, PQZDateTime end)
        {
            var result = new List<MeasurementParameterBase>();
            var rule = statistic.StatisticRulesSummaryList.First();

            List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>();

            foreach (ComplianceStatisticRuleSummary statisticRuleSummary in statistic.StatisticRulesSummaryList)
            {
                parameters.AddRange(statisticRuleSummary.ParamToStatisticRes.Keys);
            }

            var groupedByPhase = parameters.GroupBy(p => ((NetworkFeederMeasurementParameter)p).Phase);
            var param = new List<MeasurementParameterBase>();
            foreach (var grp in groupedByPhase)
            {
                var first = grp.First();
                // For example, a phase group of 5 parameters yields harmonics 2 through 6. These
                // values are written onto the parameter object taken from the statistic itself;
                // copies are only made later, in PrepareParametersForSending.
                first.MinimumHarmonicNum = 2;
                first.MaximumHarmonicNum = grp.Count() + 1;
                param.Add(first);
            }

            // A point count of 1 makes the sync interval equal to the whole start-to-end span in
            // seconds.
            PrepareParametersForSending(result, param, 1, start, end);
            return result;
        }

        public static List<MeasurementParameterBase> CreateMeasurementParameters(ComplianceStatisticParamSummary statistic,
                                                                          PQZDateTime start,
                                                                          PQZDateTime end)
        {
            var parametersToSend = new List<MeasurementParameterBase>();

            // De-duplicates across rules first, so a parameter listed under several rules is
            // requested once.
            var parametersSet = ExctractParameters(statistic);
            PrepareParametersForSending(parametersToSend, parametersSet, 300, start, end);

            return parametersToSend;
        }

        /// <summary>
        /// Unlike the statistic overload, the given list is not de-duplicated; every entry is
        /// expanded as it stands.
        /// </summary>
        public static List<MeasurementParameterBase> CreateMeasurementParameters(List<MeasurementParameterBase> statistic,
                                                                PQZDateTime start,
                                                                PQZDateTime end)
        {
            var parametersToSend = new List<MeasurementParameterBase>();

            PrepareParametersForSending(parametersToSend, statistic, 300, start, end);

            return parametersToSend;
        }

        public static SyncInterval GetSync(PQZDateTime start, PQZDateTime end, int numOfPoints)
        {
            // A zero count is rejected before the division below.
            if (numOfPoints == 0)
            {
                throw new ArgumentException("numOfPoints");
            }

            // For example, a one-hour range split into 300 points gives an interval of 12 seconds.
            var ts = (end - start).TotalSeconds / numOfPoints;

            return new SyncInterval(ts);
        }

        #region Utils

        private static void PrepareParametersForSending(List<MeasurementParameterBase> parametersToSend,
                                                        IEnumerable<MeasurementParameterBase> parameters,
                                                        int researchPointSize,
                                                        PQZDateTime start,
                                                        PQZDateTime end)
        {
            SyncInterval sync = null;

            sync = GetSync(start, end, researchPointSize);

            // Appends to the caller's list rather than replacing it. Each input adds two entries,
            // magnitude then angle, and both reference the same SyncInterval instance. Inputs are
            // cloned, so their Quantity is left unchanged.
            foreach (var parameter in parameters)
            {
                var magnitude = parameter.Clone() as MeasurementParameterBase;
                magnitude.Quantity = QuantityEnum.Magnitude;
                magnitude.SyncInterval = sync;

                parametersToSend.Add(magnitude);

                var angle = parameter.Clone() as MeasurementParameterBase;
                angle.Quantity = QuantityEnum.Angle;
                angle.SyncInterval = sync;

                parametersToSend.Add(angle);
            }
        }

        private static HashSet<MeasurementParameterBase> ExctractParameters(ComplianceStatisticParamSummary statistic)
        {

            HashSet<MeasurementParameterBase> result = new HashSet<MeasurementParameterBase>();



            foreach (ComplianceStatisticRuleSummary statisticRuleSummary in statistic.StatisticRulesSummaryList)
            {
                foreach (MeasurementParameterBase parameter in statisticRuleSummary.ParamToStatisticRes.Keys)
                {
                    // Membership follows the parameter type's equality, so equal parameters from
                    // different rules produce a single clone. The HashSet does not guarantee
                    // enumeration order.
                    if (!result.Contains(parameter))
                    {
                        var p = parameter.Clone() as MeasurementParameterBase;

                        result.Add(p);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true only for the four listed chart types; any element that is not a
        /// ChartSummaryInfo gives false.
        /// </summary>
        internal static bool IsStatisticChartType(UIElementSummaryInfo elementSummaryInfo)
        {
            if (elementSummaryInfo is ChartSummaryInfo)
            {
                ChartTypeEnum type = (elementSummaryInfo as ChartSummaryInfo).ChartType;

                switch (type)
                {
                    case ChartTypeEnum.VoltageStaticVA:
                    case ChartTypeEnum.VoltageStaticVP:
                    case ChartTypeEnum.TotalStaticVH:
                    case ChartTypeEnum.EvStVA:
                        return true;
                    default:
                        return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only for the nine listed event chart types; any element that is not a
        /// ChartSummaryInfo gives false.
        /// </summary>
        internal static bool IsEventChartType(UIElementSummaryInfo e)
        {
            if (e is ChartSummaryInfo)
            {
                switch ((e as ChartSummaryInfo).ChartType)
                {
                    case ChartTypeEnum.VoltageEvgVAC:
                    case ChartTypeEnum.VoltageEvgVRC:
                    case ChartTypeEnum.VoltageEvmVAC:
                    case ChartTypeEnum.VoltageEvmVRC:
                    case ChartTypeEnum.CurrentEvgIAC:
                    case ChartTypeEnum.CurrentEvgIRC:
                    case ChartTypeEnum.CurrentEvmIAC:
                    case ChartTypeEnum.CurrentEvmIRC:
                    case ChartTypeEnum.EvTAC:
                        return true;
                    default:
                        return false;
                }
            }

            return false;
        }
        #endregion
    }
}

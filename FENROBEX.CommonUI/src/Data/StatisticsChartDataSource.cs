/*
 * Adds statistics options to a measurement-parameters chart and fills each parameter's
 * StatisticsData from the component statistics a server returns. UpdateComponent first runs
 * ValidateData. It sets a status and clears the data of every parameter when the component result
 * is missing, failed, without configuration or of another type. For a valid result, each parameter
 * is cloned and adjusted for power-factor display and resolution, then looked up among the
 * returned statistics values. Its ranges, statistics, values and nominal are copied in, or its
 * data is cleared when no usable value is found.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.Measurements.Utils;
using System;
using System.Collections.Generic;

namespace FENROBEX.CommonUI.Data
{
    public class StatisticsChartDataSource : MeasurementParametersChartDataSource
    {
        /// <summary>
        /// Default percentage bounds, low 5 and high 95, set by the public constructor.
        /// </summary>
        private const int DEFAULT_PERCENTAGE_LOW = 5;
        private const int DEFAULT_PERCENTAGE_HIGH = 95;

        public StatisticsChartDataSource(ChartDisplayType type, uint numberOfRanges, bool includeFlaggedData = true)
            : base(type)
        {
            // MinRange and MaxRange are left null here, while the copy constructor carries them
            // over from the source.
            this.CalculationType = CalculationTypeEnum.Interpolar;
            this.Mode = GetStatisticModeEnum.DenormBestFit;
            this.AutoRoundRange = false;
            this.AutoDetectRange = true;
            this.NumOfRanges = numberOfRanges;
            this.PercentageLow = DEFAULT_PERCENTAGE_LOW;
            this.PercentageHigh = DEFAULT_PERCENTAGE_HIGH;
            this.StatisticsChartState = StatisticsChartStateEnum.Global;
            this.IncludeFlaggedData = includeFlaggedData;
        }

        protected StatisticsChartDataSource(StatisticsChartDataSource other)
           : base(other)
        {
            this.CalculationType = other.CalculationType;
            this.Mode = other.Mode;
            this.AutoRoundRange = other.AutoRoundRange;
            this.AutoDetectRange = other.AutoDetectRange;
            this.NumOfRanges = other.NumOfRanges;
            this.PercentageLow = other.PercentageLow;
            this.PercentageHigh = other.PercentageHigh;
            this.MinRange = other.MinRange;
            this.MaxRange = other.MaxRange;
            this.IncludeFlaggedData = other.IncludeFlaggedData;
            this.StatisticsChartState = other.StatisticsChartState;
        }

        public StatisticsChartStateEnum StatisticsChartState { get; set; }
        public CalculationTypeEnum CalculationType { get; set; }
        public GetStatisticModeEnum Mode { get; set; }
        public bool AutoRoundRange { get; set; }
        public bool AutoDetectRange { get; set; }
        public bool IncludeFlaggedData { get; set; }
        public uint NumOfRanges { get; set; }
        public float PercentageLow { get; set; }
        public float PercentageHigh { get; set; }
        public float? MinRange { get; set; }
        public float? MaxRange { get; set; }

        public override void SetResolution(SyncInterval resolution)
        {
            // Every resolution change turns AutoDetectRange back on, even if it had been switched
            // off.
            base.SetResolution(resolution);
            this.AutoDetectRange = true;
        }

        protected override void UpdateComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData, PowerFactorDisplayModeEnum powerFactorDisplay)
        {
            ComponentStatisticsData compStatisticsData; 
            var validationResult = ValidateData(seriesContainer, compData, out compStatisticsData);
            if (!validationResult)
            {
                return;
            }

            foreach (var parameterDataSource in seriesContainer.GetParameterDataSourceList())
            {
                // The adjustments below act on the Clone() result, not on
                // parameterDataSource.Parameter itself.
                var param = parameterDataSource.Parameter.Clone() as MeasurementParameterBase;
                if (powerFactorDisplay == PowerFactorDisplayModeEnum.Source)
                {
                    param = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(param);
                }

                // Matches the C1200ms-to-IS3SEC substitution in SetResolution, so parameters at
                // that resolution are looked up with IS3SEC.
                if (this.ParentViewDataSource.Resolution.SyncIntervalEnum == FENROBEX.Data.Measurements.Enums.IntervalSynchronized.C1200ms)
                {
                    param.SyncInterval = new SyncInterval(FENROBEX.Data.Measurements.Enums.IntervalSynchronized.IS3SEC);
                }

                // The lookup compares against the adjusted clone, so both adjustments above decide
                // which statistics value matches. A found value that is not a
                // RegularStatisticParameterValue is handled like a missing one.
                var statisticsValue = compStatisticsData.StatisticsValues.Find(x => x.Parameter == param);
                var statValue = statisticsValue as RegularStatisticParameterValue;
                var data = parameterDataSource.Data as StatisticsData;

                if (data != null && statValue != null)
                {
                    parameterDataSource.Status = statValue.Status;
                    data.LowRange = statValue.LowRange;
                    data.HighRange = statValue.HighRange;
                    data.RangeStatistics = statValue.RangeStatistics;
                    data.GlobalStatistics = statValue.GlobalStatistics;
                    data.Values = statValue.Values;

                    if (statValue.Parameter.Nominal.HasValue)
                    {
                        // A nominal of 0 is skipped, so data.Nominal keeps its earlier value
                        // instead of becoming 0.
                        if (statValue.Parameter.Nominal != 0)
                        {
                            data.Nominal = statValue.Parameter.Nominal.Value;
                        }
                    }
                }
                else
                {
                    // Takes the status of a value that was found but is unusable, or NO_DATA when
                    // none matched. Data is cleared only when it is a StatisticsData.
                    parameterDataSource.Status = statisticsValue?.Status ?? PQZStatus.NO_DATA;
                    if (data != null)
                    {
                        data.Clear();
                    }
                }
            }
        }

        public override object Clone()
        {
            return new StatisticsChartDataSource(this);
        }
        
        /// <summary>
        /// The first failing check sets the status; later checks do not overwrite it. For example,
        /// a non-Ok status with a null Configuration keeps that status.
        /// </summary>
        private bool ValidateData(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData, out ComponentStatisticsData statisticsData)
        {
            bool retVal = true;
            IEnumerable<MeasurementParameterDataSource> paramSourceList = seriesContainer.GetParameterDataSourceList();

            // A missing component result sets NO_DATA on every parameter and returns at once with
            // a null out value.
            if (compData == null)
            {
                foreach (var parameterDataSource in paramSourceList)
                {
                    parameterDataSource.Status = PQZStatus.NO_DATA;
                    parameterDataSource.Data.Clear();
                }

                statisticsData = null;
                return false;
            }

            // Either branch here leaves retVal false, which also keeps the type check below from
            // running.
            if (compData.Status != PQZStatus.OK)
            {
                foreach (var parameterDataSource in paramSourceList)
                {
                    parameterDataSource.Status = compData.Status;
                    parameterDataSource.Data.Clear();
                }

                retVal = false;
            }

            else if (compData.Configuration == null)
            {
                foreach (var parameterDataSource in paramSourceList)
                {
                    parameterDataSource.Status = PQZStatus.NO_DATA;
                    parameterDataSource.Data.Clear();
                }

                retVal = false;
            }

            // The out value is assigned from the cast even when validation has already failed, so
            // callers must go by the return value.
            statisticsData = compData.Configuration as ComponentStatisticsData;
            // A configuration of a type other than ComponentStatisticsData gives InvalidRequest on
            // every parameter.
            if (retVal && statisticsData == null)
            {
                foreach (var parameterDataSource in paramSourceList)
                {
                    parameterDataSource.Status = PQZStatus.InvalidRequest;
                    parameterDataSource.Data.Clear();
                }

                retVal = false;
            }

            return retVal;
        }
    }
}

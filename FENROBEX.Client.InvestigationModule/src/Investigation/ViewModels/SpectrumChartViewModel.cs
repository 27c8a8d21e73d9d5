/*
 * Shows one spectrum of values per parameter key for a component. It draws through the base chart
 * path or, when flagged data is excluded, through a local path that collapses every good
 * measurement to a single value. GetChartData and UpdateComponent test the same
 * ChartDisplaySettings.IncludeFlaggedData condition, so the way data is queried and the way its
 * result is drawn stay paired. In the local path, UpdateComponentWithoutFlaggedData reduces each
 * measurement and then asks GetPoints for the min, max or average points of each chart parameter.
 * GetPoints turns every split parameter key into one point and fills missing entries with NaN.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Interactivity;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class SpectrumChartViewModel : ParametersChartViewModel
    {
        /// <summary>
        /// Point count passed to the investigation service when flagged data is included; the query
        /// that excludes flagged data passes 0 instead.
        /// </summary>
        private const int WHISHED_NUMBER_OF_POINTS = 1;

        public SpectrumChartViewModel(IEventAggregator eventAggregator, ILoggerFacade logger,
            IInvestigationService investigationService, IInvestigationDialogController investigationDialogController,
            ChartDataSourceBase seriesContainerDataSource, InvestigationViewViewModelBase parentInvestigationViewVM)
            : base(eventAggregator, logger, investigationService, investigationDialogController, seriesContainerDataSource, parentInvestigationViewVM)
        {
            AvailableBehaviors = new List<Behavior>() { new SpectrumChartBehavior() };
        }

        protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
        {
            // If the data source or its display settings are null, this condition fails and the
            // query with flagged data included is used.
            if (ParametersChartDataSource != null
                && ParametersChartDataSource.ChartDisplaySettings != null
                && !ParametersChartDataSource.ChartDisplaySettings.IncludeFlaggedData)
            {
                return await _investigationService.GetInvestigationViewChartMeasurementDataAsync(ParametersChartDataSource, _currentQueryCancellationTokenSource.Token, 0, false);
            }

            return await _investigationService.GetInvestigationViewChartMeasurementDataAsync(ParametersChartDataSource, _currentQueryCancellationTokenSource.Token, WHISHED_NUMBER_OF_POINTS);
        }

        protected override void UpdateComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            // The test matches GetChartData: data fetched without flagged points is reduced by
            // UpdateComponentWithoutFlaggedData, and all other data goes to the base drawing. A
            // null data source or null settings falls through to the base.
            if (ParametersChartDataSource != null
                && ParametersChartDataSource.ChartDisplaySettings != null
                && !ParametersChartDataSource.ChartDisplaySettings.IncludeFlaggedData)
            {
                UpdateComponentWithoutFlaggedData(seriesContainer, compData);
                return;
            }

            base.UpdateComponent(seriesContainer, compData);
        }

        /// <summary>
        /// Builds a replacement data set holding one timestamp and one value per good measurement,
        /// then fills each SeriesData of the container from it.
        /// </summary>
        private void UpdateComponentWithoutFlaggedData(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            // ValidateData comes from the base class; when it fails, this method draws nothing.
            if (!ValidateData(seriesContainer, compData, out ComponentMeasurementParametersData compMeasurementData))
            {
                return;
            }

            // Only the first timestamp of the fetched data is kept, to match the single value that
            // each measurement is reduced to.
            var allMeasurementTimes = new ComponentMeasurementParametersData
            {
                DataTimeStamps = new List<PQZDateTime> { compMeasurementData.DataTimeStamps.First() },
                MeasurementContainer = new MeasurementParameterAndValuesContainer()
            };

            // Find max/min value for each good measurement.
            foreach (var measurementAndValues in compMeasurementData.MeasurementContainer.GetAllMeasurementsParameterAndValues())
            {
                // Measurements whose status is not OK are left out of the new container, so
                // GetPoints later finds no key for them and draws NaN.
                if (measurementAndValues.Status != PQZStatus.OK)
                {
                    continue;
                }

                // The new container is given the clone rather than the parameter object held by
                // the fetched data.
                var param = measurementAndValues.MeasurementParameter.Clone() as MeasurementParameterBase;

                if (param == null)
                {
                    continue;
                }

                try
                {
                    // Only REAL4 values with Good or Inferred status take part, so other types and
                    // other statuses are dropped before the reduction.
                    var values = measurementAndValues.MeasurementValues.Where(
                        x =>
                        {
                            if (x.Type != FENROBEXType.REAL4)
                            {
                                return false;
                            }

                            var floatValue = x as BaseDataValue<float>;

                            if (floatValue.Status == DataValueStatus.Good
                                || floatValue.Status == DataValueStatus.Inferred)
                            {
                                return true;
                            }

                            return false;
                        }).ToList();

                    // Despite its name, this variable holds the reduced value for every quantity,
                    // not only the minimum.
                    BaseDataValue<float> min = null;

                    // MAX quantities keep the largest good value, MIN quantities the smallest and
                    // AVG and VAL quantities their mean. Other quantities get no value here, so they
                    // fall back to 0.
                    if (param.Quantity == QuantityEnum.QMAX)
                    {
                        // Max and Min compare the value objects themselves. On an empty list they
                        // return null for this reference type, which leads to the 0 fallback
                        // below.
                        min = values.Max() as BaseDataValue<float>;
                    }
                    if (param.Quantity == QuantityEnum.QMIN)
                    {
                        min = values.Min() as BaseDataValue<float>;
                    }
                    if (param.Quantity == QuantityEnum.QAVG || param.Quantity == QuantityEnum.VAL)
                    {
                        // Average throws on an empty list, and the catch below skips that parameter.
                        min = new BaseDataValue<float>(values.Average(x => ((BaseDataValue<float>)x).Value), FENROBEXType.REAL4, DataValueStatus.Good);
                    }

                    // Example: a QMAX parameter whose good values are 3, 7 and 5 yields one value,
                    // 7. With no good values, Max returns null and the stored value becomes 0.
                    var hourlyData = new MeasurementParameterAndValues(param,
                        new List<BaseValue>() { (min != null ? (BaseValue)min : new BaseDataValue<float>(0, FENROBEXType.REAL4, DataValueStatus.Good)) }, PQZStatus.OK);

                    allMeasurementTimes.MeasurementContainer.Add(hourlyData);
                }
                catch (Exception ex)
                {
                    // A failure in one parameter is logged and only that parameter is skipped; the
                    // others still go into the container.
                    UILoggerUtils.LogException(ex);
                    continue;
                }

            }

            // From here on, every series reads the collapsed data instead of the fetched data.
            compMeasurementData = allMeasurementTimes;

            // The time sync object is given the collapsed data, so it sees only the single kept
            // timestamp.
            UpdateTimeSyncObject(compMeasurementData);

            foreach (var seriesParameterDataSource in seriesContainer.GetParameterDataSourceList())
            {
                // Sources whose Data is not SeriesData are skipped without changing their status.
                if (!(seriesParameterDataSource.Data is SeriesData seriesData))
                {
                    continue;
                }

                switch (seriesParameterDataSource.Quantity)
                {
                    // When only one of the two lookups is OK, its points fill both edges of the
                    // band. Example: QMIN OK and QMAX NO_MEASUREMENTS_AVAILABLE gives pointsMax =
                    // pointsMin and status OK. When both fail, the status is taken from QMAX.
                    case QuantityType.MinMax:
                    {
                        var statusAndPointsMin = GetPoints(compMeasurementData, seriesParameterDataSource.Parameter, QuantityEnum.QMIN);
                        var statusAndPointsMax = GetPoints(compMeasurementData, seriesParameterDataSource.Parameter, QuantityEnum.QMAX);

                        var pointsMin = statusAndPointsMin.Item2;
                        var pointsMax = statusAndPointsMax.Item2;

                        seriesParameterDataSource.Status = PQZStatus.OK;

                        if (statusAndPointsMin.Item1 == PQZStatus.OK &&
                            statusAndPointsMax.Item1 != PQZStatus.OK)
                        {
                            pointsMax = statusAndPointsMin.Item2;
                        }

                        if (statusAndPointsMin.Item1 != PQZStatus.OK &&
                            statusAndPointsMax.Item1 == PQZStatus.OK)
                        {
                            pointsMin = statusAndPointsMax.Item2;
                        }
                        else if (statusAndPointsMin.Item1 != PQZStatus.OK &&
                                 statusAndPointsMax.Item1 != PQZStatus.OK)
                        {
                            seriesParameterDataSource.Status = statusAndPointsMax.Item1;
                        }
                        else
                        {
                            seriesParameterDataSource.Status = PQZStatus.OK;
                        }

                        seriesData.AssignData(pointsMin, pointsMax);

                        // The band's nominal is taken from the QMIN parameter.
                        seriesData.Nominal = GetNominal(compMeasurementData, seriesParameterDataSource.Parameter, QuantityEnum.QMIN);
                        break;
                    }
                    case QuantityType.Avg:
                    {
                        // Avg and Value pass the status from GetPoints straight through, with no
                        // fallback to another quantity.
                        var statusAndPoints = GetPoints(compMeasurementData, seriesParameterDataSource.Parameter, QuantityEnum.QAVG);
                        seriesParameterDataSource.Status = statusAndPoints.Item1;

                        var sPoints = statusAndPoints.Item2;
                        seriesData.AssignData(sPoints);
                        seriesData.Nominal = GetNominal(compMeasurementData, seriesParameterDataSource.Parameter, QuantityEnum.QAVG);
                        break;
                    }
                    case QuantityType.Value:
                    {
                        var statusAndPoints = GetPoints(compMeasurementData, seriesParameterDataSource.Parameter, QuantityEnum.VAL);
                        seriesParameterDataSource.Status = statusAndPoints.Item1;

                        var sPoints = statusAndPoints.Item2;

                        seriesData.AssignData(sPoints);
                        seriesData.Nominal = GetNominal(compMeasurementData, seriesParameterDataSource.Parameter, QuantityEnum.VAL);
                        break;
                    }
                    // Min and max are paired as in MinMax, but the error status is set only when
                    // the average lookup fails too. With both edges failing and an OK average, the
                    // status stays OK.
                    case QuantityType.MinMaxAvg:
                    {
                        var statusAndPointsMin = GetPoints(compMeasurementData, seriesParameterDataSource.Parameter, QuantityEnum.QMIN);
                        var statusAndPointsMax = GetPoints(compMeasurementData, seriesParameterDataSource.Parameter, QuantityEnum.QMAX);
                        var statusAndPointsAvg = GetPoints(compMeasurementData, seriesParameterDataSource.Parameter, QuantityEnum.QAVG);

                        var pointsMin = statusAndPointsMin.Item2;
                        var pointsMax = statusAndPointsMax.Item2;
                        // The average points are drawn alongside the band.
                        var pointsAvg = statusAndPointsAvg.Item2;

                        seriesParameterDataSource.Status = PQZStatus.OK;

                        if (statusAndPointsMin.Item1 == PQZStatus.OK &&
                            statusAndPointsMax.Item1 != PQZStatus.OK)
                        {
                            pointsMax = statusAndPointsMin.Item2;
                        }

                        if (statusAndPointsMin.Item1 != PQZStatus.OK &&
                            statusAndPointsMax.Item1 == PQZStatus.OK)
                        {
                            pointsMin = statusAndPointsMax.Item2;
                        }
                        else if (statusAndPointsMin.Item1 != PQZStatus.OK &&
                                 statusAndPointsMax.Item1 != PQZStatus.OK &&
                                 statusAndPointsAvg.Item1 != PQZStatus.OK)
                        {
                            seriesParameterDataSource.Status = statusAndPointsMax.Item1;
                        }
                        else
                        {
                            seriesParameterDataSource.Status = PQZStatus.OK;
                        }

                        seriesData.AssignData(pointsMin, pointsMax, false, 2000, pointsAvg);

                        seriesData.Nominal = GetNominal(compMeasurementData, seriesParameterDataSource.Parameter, QuantityEnum.QMIN);
                        break;
                    }
                    // Other quantity types keep their current data and status.
                    default:
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one point per key that the parameter splits into, re-targeted at the requested
        /// quantity. Points follow key order after any leading padding.
        /// </summary>
        protected override Tuple<PQZStatus, List<Point>> GetPoints(ComponentMeasurementParametersData measurementData, MeasurementParameterBase parameter, QuantityEnum quantity)
        {
            // Working on a clone lets the quantity and the power factor group change without
            // touching the series' own parameter.
            MeasurementParameterBase parameterWithDifferentQuantity = parameter.Clone() as MeasurementParameterBase;
            parameterWithDifferentQuantity.Quantity = quantity;

            // In WithoutSign mode the lookup may switch to another power factor parameter group,
            // so the keys are built from that group.
            if (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.WithoutSign)
            {
                parameterWithDifferentQuantity = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(parameterWithDifferentQuantity);
            }

            // The parameter code is split into separate keys, and each key is looked up on its own
            // below.
            var parameterKeys = MeasurementParameterFactory.GenerateNewMesurmentParameterWithSplit(parameterWithDifferentQuantity.BuidCodeFromParameter());
            var points = new List<Point>();

            // With no timestamps there is nothing to draw. The method returns an empty list with
            // the status of the first stored measurement, or NO_MEASUREMENTS_AVAILABLE when none
            // is stored.
            if (measurementData.DataTimeStamps.Count == 0)
            {
                if (measurementData.MeasurementContainer.Count > 0)
                {
                    return new Tuple<PQZStatus, List<Point>>(measurementData.MeasurementContainer.GetAllMeasurementsParameterAndValues().First().Status, points);
                }

                return new Tuple<PQZStatus, List<Point>>(PQZStatus.NO_MEASUREMENTS_AVAILABLE, points);
            }

            // Leading NaN points put the first key at index MinimumHarmonicNum. Example: a value
            // of 2 adds two NaN points, and the first key lands at index 2.
            if (parameterWithDifferentQuantity.MinimumHarmonicNum != null && parameterWithDifferentQuantity.MinimumHarmonicNum > 0)
            {
                for (var i = 0; i < parameterWithDifferentQuantity.MinimumHarmonicNum; i++)
                {
                    points.Add(new Point(float.NaN, DataValueStatus.Good));
                }
            }

            // Every key adds exactly one point, so a gap stays in place as NaN instead of shifting
            // the later points.
            foreach (var parameterKey in parameterKeys)
            {
                if (!measurementData.MeasurementContainer.TryGetValue(parameterKey, out var values))
                 {
                    points.Add(new Point(float.NaN, DataValueStatus.Good));
                    continue;
                }

                if (values.Status != PQZStatus.OK)
                {
                    points.Add(new Point(float.NaN, DataValueStatus.Good));
                    continue;
                }

                var measurementValues = measurementData.MeasurementContainer.GetMeasurementValues<float>(parameterKey);

                if (measurementValues == null || measurementValues.Count == 0)
                {
                    points.Add(new Point(float.NaN, DataValueStatus.Good));
                    continue;
                }

                // Only the first value of each key is used, and a null, infinite or Bad value
                // becomes NaN. Every point, gap or not, is stored with Good status.
                if (measurementValues[0] == null || float.IsInfinity(measurementValues[0].Value) ||
                    measurementValues[0].Status == DataValueStatus.Bad)
                {
                    points.Add(new Point(float.NaN, DataValueStatus.Good));
                    continue;
                }

                points.Add(new Point(measurementValues[0].Value, DataValueStatus.Good));
            }

            // Whenever timestamps exist, the status is OK, even if every point is NaN.
            return new Tuple<PQZStatus, List<Point>>(PQZStatus.OK, points);
        }
    }
}

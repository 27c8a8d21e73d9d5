/*
 * Fills a cyclic histogram chart from measurement results: UpdateData takes the first parameter
 * series data source, and ValidateData walks the result tree, reading only the first entry at each
 * level. Any non-OK status found on the way is copied to the data source and its data cleared. An
 * exception during validation or copying marks the data source WrongData and clears it instead.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements.Statistics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.CommonUI.Data
{
    public class CyclicHistogramChartDataSource : MeasurementParametersChartDataSource
    {
        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="chartType">Chart display type</param>
        public CyclicHistogramChartDataSource(ChartDisplayType chartType) : base(chartType) { }

        #endregion

        #region Methods

        /// <summary>
        /// Updates the cyclic histogram chart data source
        /// </summary>
        /// <param name="data">Current result data</param>
        /// <param name="powerFactorDisplay">Availability of cos data</param>
        public override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data,
            PowerFactorDisplayModeEnum powerFactorDisplay)
        {
            // Taken outside the try block, so an empty series list throws to the caller instead of
            // setting WrongData.
            MeasurementParameterDataSource dataSource = GetAllParameterSeriesDataSourceList().First();
            try
            {
                // A null result means ValidateData has already set the status and cleared the
                // data, so nothing is copied.
                WaveCycleStatisticParameterValue statisticData = ValidateData(data, dataSource);
                if (statisticData != null)
                {
                    // If Data is not a CyclicHistogramData, the as cast yields null and the next
                    // line throws, which ends in WrongData.
                    CyclicHistogramData cycHistData = dataSource.Data as CyclicHistogramData;
                    cycHistData.Data = statisticData.Data;
                    cycHistData.Info = statisticData.Info;
                }
            }
            catch
            {
                dataSource.Status = PQZStatus.WrongData;
                dataSource.Data.Clear();
            }
        }

        /// <summary>
        /// Validates the current data that it is correct WaveCycleStatisticParameterValue structure
        /// </summary>
        /// <param name="data">Current result data</param>
        /// <param name="paramDataSource">Measurement parameter data source for validated info status</param>
        /// <returns>Wave cycle statistics data</returns>
        private static WaveCycleStatisticParameterValue ValidateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data,
            MeasurementParameterDataSource paramDataSource)
        {
            // An empty but non-null sequence passes this check and makes First throw, which ends
            // in WrongData.
            if (data == null)
            {
                paramDataSource.Status = PQZStatus.EmptyResult;
                paramDataSource.Data.Clear();
                return null;
            }
            ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> firstContainer = data.First();
            // A container's non-OK status is passed to the data source unchanged.
            if (firstContainer.Status != PQZStatus.OK)
            {
                paramDataSource.Status = firstContainer.Status;
                paramDataSource.Data.Clear();
                return null;
            }
            ObjectConfigurationContainer<Guid, IComponentData> secondContainer = firstContainer.Configuration.First();
            if (secondContainer.Status != PQZStatus.OK)
            {
                paramDataSource.Status = secondContainer.Status;
                paramDataSource.Data.Clear();
                return null;
            }
            // A component that is not ComponentStatisticsData makes the cast yield null, so the
            // property access throws.
            StatisticsParameterValue stats = (secondContainer.Configuration as ComponentStatisticsData).StatisticsValues.First();
            if (!(stats is WaveCycleStatisticParameterValue))
            {
                // A null first value fails the type test and gets EmptyResult, while any other
                // statistics type keeps its own status.
                paramDataSource.Status = stats != null ? stats.Status : PQZStatus.EmptyResult;
                paramDataSource.Data.Clear();
                return null;
            }

            WaveCycleStatisticParameterValue statisticData = stats as WaveCycleStatisticParameterValue;
            // Only this path sets OK, after which UpdateData copies Data and Info.
            paramDataSource.Status = PQZStatus.OK;
            return statisticData;
        }

        #endregion
    }
}

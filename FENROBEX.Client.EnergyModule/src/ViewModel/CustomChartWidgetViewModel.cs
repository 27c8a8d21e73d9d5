/*
 * Builds and exposes the series behind an energy chart widget. RebuildChart asks the overridable
 * BuildSeries for the primary series and, when the resolution asks for a comparison, for a second
 * set from the compare proxy. It stores both in the widget's WidgetChartData and fires that
 * object's change notification on the dispatcher thread. The public accessors read those lists
 * through one flat index, in which primary series come first and compare series follow. Subclasses
 * pick the parameters, grouping and pivot by overriding GetSelectedParametes, GetGroupedBy and
 * GetPivotBy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements;

using FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    [Serializable]
    public class CustomChartWidgetViewModel : CustomWidgetBaseViewModel
    {
        private WidgetChartData ChartData => WidgetData.Item2 as WidgetChartData;

        /// <summary>
        /// Returns the units of the series at a flat index, or an empty string when no series
        /// matches; exceptions from the lookup are not caught here.
        /// </summary>
        public string GetUnits(int seriesIndex)
        {
            var result = string.Empty;

            var series = GetSeriesByIndex(seriesIndex);

            if (series != null)
            {
                result = series.Units;
            }

            return result;
        }

        /// <summary>
        /// With a non-empty compare list and n primary series, indices 0..n-1 pick a primary
        /// series, and n..2n-1 pick compare entry index-n if that entry exists. For example, with 3
        /// primary and 3 compare series, index 4 gives compare entry 1. Without compare series the
        /// index addresses the primary list directly, and anything out of range yields null.
        /// </summary>
        private SeriesBase GetSeriesByIndex(int seriesIndex)
        {

            SeriesBase series = null;

            var currentData = WidgetData.Item2 as WidgetChartData;

            if (currentData.EnergyCompareToSeries != null && currentData.EnergyCompareToSeries.Count > 0)
            {
                var numSeries = currentData.EnergySeries.Count();

                if (seriesIndex >= 0 && seriesIndex < numSeries)
                {
                    series = currentData.EnergySeries[seriesIndex];
                }
                else if (seriesIndex >= numSeries && seriesIndex < numSeries * 2 && seriesIndex - numSeries < currentData.EnergyCompareToSeries.Count)
                {
                    series = currentData.EnergyCompareToSeries[seriesIndex - numSeries];
                }
            }
            else if (currentData.EnergySeries.Count() > seriesIndex)
            {
                series = currentData.EnergySeries.ElementAt(seriesIndex);
            }

            return series;
        }

        /// <summary>
        /// Returns the values of the indexed series as text. It returns an empty string when no
        /// series matches, or when the lookup or conversion throws, in which case the exception is
        /// logged.
        /// </summary>
        public string GeSeries(int seriesIndex)
        {
            var result = string.Empty;

            try
            {
                var series = GetSeriesByIndex(seriesIndex);
                result = series != null
                    ? series.GetValuesAsString()
                    : string.Empty;
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            return result;
        }

        public bool GetCompare(int seriesIndex)
        {
            var result = false;

            try
            {
                result = IsCompareSeries(seriesIndex);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Returns true only for positions n..2n-1 when a non-empty compare list exists. It judges
        /// by position alone and does not check the compare list's length the way GetSeriesByIndex
        /// does.
        /// </summary>
        private bool IsCompareSeries(int seriesIndex)
        {
            var currentData = WidgetData.Item2 as WidgetChartData;

            if (currentData.EnergyCompareToSeries != null && currentData.EnergyCompareToSeries.Count > 0)
            {
                var numSeries = currentData.EnergySeries.Count();

                if (seriesIndex >= 0 && seriesIndex < numSeries)
                {
                    return false;
                }
                if (seriesIndex >= numSeries && seriesIndex < numSeries * 2)
                {
                    return true;
                }
            }
            else if (currentData.EnergySeries.Count() > seriesIndex)
            {
                return false;
            }

            return false;
        }

        public override async Task RebuildChart(ResolutionObject resolution, string notificationMessage)
        {
            try
            {
                // An empty primary list means nothing is drawn yet, so the notification message is
                // shown on the dispatcher thread while the series load.
                if (ChartData.EnergySeries.Count == 0)
                {
                    _dispatcher.Invoke(() =>
                    {
                        VisualState = WizardVisualState.NotificationMessage;
                        NotificationMessage = notificationMessage;
                    });
                }
               
                // Task.Run unwraps the async BuildSeries, so the primary fetch starts on a
                // thread-pool thread; the compare fetch below is awaited directly.
                ChartData.EnergySeries = await  Task.Run(()=> BuildSeries(false));
                if (resolution.CompareTo)
                {
                    ChartData.EnergyCompareToSeries = await BuildSeries(true);                    
                }
                else
                {
                    // Assigning an empty list rather than null sends the index lookups into their
                    // primary-only branches.
                    ChartData.EnergyCompareToSeries = new List<SeriesBase>();
                }
                
                // The change notification goes out on the dispatcher only after both lists have
                // been assigned.
                _dispatcher.Invoke(() =>
                {
                    ChartData.FireChanges();
                });
            }
            catch (Exception ex)
            {
                // Failures anywhere above, including inside BuildSeries, set the error state with
                // a translated message and are logged.
                VisualState = WizardVisualState.Error;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Energy_FailToBuildChart_Message", "Fail to build chart");
                UILoggerUtils.LogException(ex);
            }
        }
        /// <summary>
        /// Holds the parameters for the latest measurement request; it is cleared and refilled
        /// under _paramToCalcLock on each BuildSeries call.
        /// </summary>
        private List<FENROBEX.Data.Measurements.MeasurementParameterBase> _paramToCalc = new List<MeasurementParameterBase>();
        private readonly object _paramToCalcLock = new object();

        /// <summary>
        /// Charge parameters go to the cost request, while Natural, Energy and every other group go
        /// to the measurement request. Measurement series are added first, so they come first in
        /// the flat index. A non-OK status ends the build with whatever was gathered so far: a
        /// failed measurement request returns an empty list and skips the cost request. When no
        /// parameters are selected, no request is made.
        /// </summary>
        protected virtual async Task<List<SeriesBase>> BuildSeries(bool isCompare)
        {
            var parametersData = new List<SelectedParametersData>();
            var chargeParamsData = new List<SelectedParametersData>();

            foreach (var paramData in GetSelectedParametes())
            {
                switch (paramData.ParameterGroup)
                {
                    case EnergyParameterType.Natural:
                    case EnergyParameterType.Energy:
                        {
                            parametersData.Add(paramData);
                            break;
                        }
                    case EnergyParameterType.Charge:
                        {
                            chargeParamsData.Add(paramData);
                            break;
                        }
                    default:
                        {
                            parametersData.Add(paramData);
                            break;
                        }
                }
            }

            var proxy = _energyCommunication.GetProxy(isCompare);
            var series = new List<SeriesBase>();

            if (parametersData.Count > 0)
            {
                // Only parameters whose PhaseCharge is a PhaseViewModel are sent, so the request
                // can carry an empty list even when parametersData has entries.
                lock (_paramToCalcLock)
                {
                    _paramToCalc.Clear();
                    foreach (var currParamData in parametersData)
                    {
                        if (currParamData.PhaseCharge is PhaseViewModel)
                        {
                            _paramToCalc.Add(currParamData.MeasurementParameter);
                        }
                    }
                }

                var result = await proxy.GetEnergyMeasurementSeries(GetGroupedBy(), GetPivotBy(), _paramToCalc);
                if (result.ResponseStatus != PQZStatus.OK)
                    return series;

                series.AddRange(result.Response);
            }

            if (chargeParamsData.Count > 0)
            {
                var result = await proxy.GetEnergyCostSeries(GetGroupedBy(), GetPivotBy(EnergyParameterType.Charge), chargeParamsData);
                if (result.ResponseStatus != PQZStatus.OK)
                    return series;

                series.AddRange(result.Response);
            }

            return series;
        }

        /// <summary>
        /// Charge maps to ChargeParameters; any other group, or no group, maps to Parameters.
        /// </summary>
        protected virtual GroupingType GetPivotBy(EnergyParameterType? paramType = null)
        {
            if (paramType.HasValue && paramType.HasValue && paramType.Value == EnergyParameterType.Charge)
            {
                return GroupingType.ChargeParameters;
            }

            return GroupingType.Parameters;
        }

        /// <summary>
        /// Ignores the argument, so rows are always grouped by time stamp.
        /// </summary>
        protected virtual GroupingType GetGroupedBy(EnergyParameterType? paramType = null)
        {
            return GroupingType.TimeStamp;
        }

        /// <summary>
        /// Returns an empty selection by default, so this class on its own fetches no series.
        /// </summary>
        protected virtual IEnumerable<SelectedParametersData> GetSelectedParametes()
        {
            return Enumerable.Empty<SelectedParametersData>();
        }
    }
}

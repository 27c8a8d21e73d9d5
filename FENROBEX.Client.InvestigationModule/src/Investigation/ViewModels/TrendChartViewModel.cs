/*
 * Trend chart view model that adds a per-parameter summary of minimum, maximum, average and
 * nominal values, and can raise an event that marks the chart as the last one.
 * GetTrendChartSummary first builds one SUM entry for each parameter of each component on each
 * server. It then queries the service and fills each entry of a component whose data came back OK.
 * For each entry, SetComponentParametersSummaryData calls GetSummaryPoint three times on one
 * cloned parameter. GetSummaryPoint sets that clone's quantity before each lookup, so the calls
 * must stay in order. IsLast is a plain property, and SetTrendChartAsLast only raises the event
 * without setting it.
 */
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Investigation.ViewModels.Wizard;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interactivity;


namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// TrendChartViewModel class.
    /// </summary>
    public class TrendChartViewModel : ParametersChartViewModel
    {
        /// <summary>
        /// Raised only by SetTrendChartAsLast; the args carry the isLast flag passed in.
        /// </summary>
        public event EventHandler<ShowHideAxisXArgs> SetTrendChartAsLastEvent;

        public TrendChartViewModel(    Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator,
            Microsoft.Practices.Prism.Logging.ILoggerFacade logger,
            IInvestigationService investigationService,
            IInvestigationDialogController investigationDialogController,
            ChartDataSourceBase chartDataSource,
            InvestigationViewViewModelBase parentInvestigationViewVM) :
            base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
        {
            // Replaces the behavior list with a single TrendChartBehavior.
            AvailableBehaviors = new List<Behavior>
            {
                new TrendChartBehavior()
            };
        }

        /// <summary>
        /// Returns an entry for every parameter in the chart, whatever the query result; entries of
        /// components without OK data keep no Data and no Status.
        /// </summary>
        public async Task<List<MeasurementParameterDataSource>> GetTrendChartSummary()
        {
            // A token source of its own is used, not the chart's current-query token, and nothing
            // here cancels it, so this query runs to its end.
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>> response =
                            await _investigationService.GetTrendChartSummaryDataAsync(ParametersChartDataSource, tokenSource.Token);

            // The result list is built from the chart's parameters before the query result is
            // checked, so a failed query still returns a full list of entries with no data.
            List<MeasurementParameterDataSource> result = CreateTrenSummaryResultList();
            // When the whole response fails, no entry gets Data or Status, and the caller gets the
            // bare list.
            if (response.ResponseStatus != PQZStatus.OK)
            {
                return result;
            }

            // The response nests per-server containers keyed by string, each holding per-component
            // containers keyed by Guid. Only entries whose status is OK at both levels are used.
            foreach (ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> serverContainer in response.Response)
            {
                if (serverContainer.Status == PQZStatus.OK)
                {
                    foreach (ObjectConfigurationContainer<Guid, IComponentData> compData in serverContainer.Configuration)
                    {
                        if (compData.Status == PQZStatus.OK)
                        {
                            // The as-cast yields null for any other configuration type, and
                            // SetComponentParametersSummaryData then leaves those entries
                            // untouched.
                            ComponentMeasurementParametersData compMeasurementData = compData.Configuration as ComponentMeasurementParametersData;
                            // Summary data is matched to parameters by component ID only; a
                            // component whose data did not succeed keeps its entries unchanged.
                            IEnumerable<MeasurementParameterDataSource> componentParameters = result.Where(x => x.ComponentID == compData.Key);
                            SetComponentParametersSummaryData(compMeasurementData, componentParameters);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks servers, then their components, then each component's parameters, so entries come
        /// out grouped by server and component in that order.
        /// </summary>
        private List<MeasurementParameterDataSource> CreateTrenSummaryResultList()
        {
            List<MeasurementParameterDataSource> retVal = new List<MeasurementParameterDataSource>();

            // Reused as the out target for every server. A server with no component set, or a
            // component with no parameter container, is skipped.
            HashSet<Guid> compsContainer;
            foreach (string serverURL in ParametersChartDataSource.GetServersURLs())
            {
                if (_chartDataSource.TryGetServerComponents(serverURL, out compsContainer))
                {
                    foreach (Guid compID in compsContainer)
                    {
                        ComponentParametersContainer compParamsContainer;
                        if (ParametersChartDataSource.TryGetParameterContainer(compID, out compParamsContainer))
                        {
                            IEnumerable<MeasurementParameterDataSource> paramsList = compParamsContainer.GetParameterDataSourceList();
                            // Components with no parameters add no summary entries.
                            if (paramsList == null || paramsList.Count() == 0)
                            {
                                continue;
                            }
                            foreach (MeasurementParameterDataSource param in paramsList)
                            {
                                // A fresh descriptor per entry, so entries do not share descriptor
                                // objects.
                                ParameterDescriptor descr = new ParameterDescriptor();
                                descr.Channel = param.Channel;
                                descr.ChannelType = param.ChannelType;
                                descr.ChannelName = param.ChannelName;
                                descr.CustomUnits = param.CustomUnits;
                                descr.Feeder = param.Feeder;
                                descr.FeederName = param.FeederName;
                                // Summary entries copy the channel and feeder details but use the
                                // SUM quantity in place of the parameter's own quantity.
                                MeasurementParameterDataSource summaryParam = new MeasurementParameterDataSource(serverURL, compID, param.Parameter, QuantityType.Sum, descr, null, true);

                                retVal.Add(summaryParam);
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Does nothing when either argument is null. Otherwise each parameter gets a new
        /// SummaryData, even when no data container exists.
        /// </summary>
        private static void SetComponentParametersSummaryData(ComponentMeasurementParametersData measurementData, IEnumerable<MeasurementParameterDataSource> componentParameters)
        {
            if (componentParameters != null && measurementData != null)
            {
                foreach (MeasurementParameterDataSource parameter in componentParameters)
                {
                    SummaryData summaryData = new SummaryData();
                    parameter.Data = summaryData;
                    // Without a container there is nothing to look up, so the entry is marked
                    // NO_DATA and the lookups below are skipped.
                    if (measurementData.MeasurementContainer == null)
                    {
                        parameter.Status = PQZStatus.NO_DATA;
                        continue;
                    }
                    float point;
                    PQZStatus pointStatus;
                    // The parameter is cloned because GetSummaryPoint overwrites its Quantity, and
                    // that must not change the series' own parameter.
                    MeasurementParameterBase param = parameter.Parameter.Clone() as MeasurementParameterBase;
                    // In Direction mode the clone goes through
                    // ChangePowerFactorParameterGroupIfNeeded, and the returned parameter is used
                    // for every lookup below, including the nominal one.
                    if (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.Direction)
                    {
                        param = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(param);
                    }
                    // Status is overwritten after each quantity, so the final status is the one
                    // from the average lookup.
                    GetSummaryPoint(measurementData, param, QuantityEnum.QMIN, out point, out pointStatus);
                    summaryData.Min = point;
                    parameter.Status = pointStatus;
                    GetSummaryPoint(measurementData, param, QuantityEnum.QMAX, out point, out pointStatus);
                    summaryData.Max = point;
                    parameter.Status = pointStatus;
                    GetSummaryPoint(measurementData, param, QuantityEnum.QAVG, out point, out pointStatus);
                    summaryData.Avg = point;
                    parameter.Status = pointStatus;
                    MeasurementParameterAndValues paramValues;
                    // This lookup uses the clone as the last GetSummaryPoint call left it, with
                    // Quantity set to QAVG. So the nominal comes from the average entry.
                    if (measurementData.MeasurementContainer.TryGetValue(param, out paramValues))
                    {
                        // set nominal value
                        if (paramValues.MeasurementParameter.Nominal != null && paramValues.MeasurementParameter.Nominal.Value != 0.0f && !float.IsNaN(paramValues.MeasurementParameter.Nominal.Value))
                        {
                            // Nominal is set only when present, non-zero and not NaN; for example,
                            // a nominal of 0 or NaN leaves summaryData.Nominal at its default.
                            summaryData.Nominal = paramValues.MeasurementParameter.Nominal.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requires a non-null MeasurementContainer, which the caller checks. The status is NO_DATA
        /// for a missing key, the entry's own status for a failed entry, NoValues for an OK entry
        /// with no values, and OK otherwise.
        /// </summary>
        private static void GetSummaryPoint(ComponentMeasurementParametersData measurementData, MeasurementParameterBase param, QuantityEnum quantity, out float value, out PQZStatus status)
        {
            // The clone's quantity selects which summary value the container lookup returns; the
            // same clone is reused for min, max and average.
            param.Quantity = quantity;
            // The value stays NaN when the data is missing, failed, infinite or corrupted, and
            // only the first value is read.
            value = float.NaN;
            status = PQZStatus.OK;

            MeasurementParameterAndValues paramValues;
            // The key includes the quantity just set on param, so each call can hit a different
            // entry.
            if (measurementData.MeasurementContainer.TryGetValue(param, out paramValues))
            {
                if (paramValues.Status == PQZStatus.OK)
                {
                    List<BaseDataValue<float>> values = measurementData.MeasurementContainer.GetMeasurementValues<float>(param);

                    // Both a null list and an empty list give NoValues, and value stays NaN.
                    if (values != null && values.Count > 0)
                    {
                        BaseDataValue<float> vv = values.First();
                        // A null, infinite or corrupted first value leaves NaN while the status
                        // stays OK, so callers cannot tell it apart from a good value by status
                        // alone.
                        if (vv != null && !float.IsInfinity(vv.Value) && vv.Status != DataValueStatus.Corrupted)
                        {
                            value = vv.Value;
                        }
                    }
                    else
                    {
                        status = PQZStatus.NoValues;
                    }
                }
                else
                {
                    status = paramValues.Status;
                }
            }
            else
            {
                status = PQZStatus.NO_DATA;
            }
        }

        /// <summary>
        /// Not changed by SetTrendChartAsLast; whoever calls that must set this separately if both
        /// should agree.
        /// </summary>
        public bool IsLast { get; set; }

        /// <summary>
        /// Raises SetTrendChartAsLastEvent with the given flag; with no subscribers it does
        /// nothing.
        /// </summary>
        public void SetTrendChartAsLast(bool isLast)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null call.
            EventHandler<ShowHideAxisXArgs> eve = SetTrendChartAsLastEvent;
            if (eve != null)
            {
                eve(this, new ShowHideAxisXArgs(isLast));
            }
        }


    }
}

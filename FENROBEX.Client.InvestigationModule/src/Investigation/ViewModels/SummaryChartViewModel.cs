/*
 * Chart view model for a summary table of measurement parameters. It queries summary data for one
 * point per parameter. For each component, it writes the minimum, maximum, average and nominal
 * into a SummaryData object on every parameter series. It builds a component tree from the data
 * source's component IDs. CreateWorkspace then turns each parameter series into a
 * SummaryItemViewModel row, and RecalculateWorkspace repeats that step to refresh the rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.Views;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Events;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Translator;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Interactivity;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Client.Infrastructers.Data;
using DevExpress.Xpf.Grid;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class SummaryChartViewModel : ParametersChartViewModel
    {
        #region Constants
        /// <summary>
        /// This value is passed to the summary query in GetChartData as the number of points wanted
        /// per parameter.
        /// </summary>
        private const int WHISHED_NUMBER_OF_POINTS = 1;
        #endregion

        #region Constructors
        public SummaryChartViewModel(IEventAggregator eventAggregator, ILoggerFacade logger, IInvestigationService investigationService, IInvestigationDialogController investigationDialogController, ChartDataSourceBase chartDataSource, InvestigationViewViewModelBase parentInvestigationViewVM)
            : base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
        {
            // The summary behavior is the only interaction behavior offered on this chart.
            AvailableBehaviors = new List<Behavior>()
                                     {
                                         new SummaryChartBehavior()
                                     };

            DisplayMeasurementParameterSortingTypes = false;
        }
        #endregion

        #region Properties
        public ObservableCollection<SummaryItemViewModel> SummaryItems { get; set; }
        #endregion

        protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
        {
            // The token comes from the current query's cancellation source, so cancelling that
            // source reaches this query.
            return await this._investigationService.GetInvestigationViewChartSummaryDataAsync(this.ParametersChartDataSource, this._currentQueryCancellationTokenSource.Token, SummaryChartViewModel.WHISHED_NUMBER_OF_POINTS);
        }

        protected override bool ValidateData(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData, out ComponentMeasurementParametersData measurementData)
        {
            // Statistics data is accepted without base validation. It is paired with a newly
            // constructed measurement data object, not one taken from compData.
            if (compData.Configuration is ComponentStatisticsData)
            {
                measurementData = new ComponentMeasurementParametersData();
                return true;
            }

            return base.ValidateData(seriesContainer, compData, out measurementData);
        }

        protected override void UpdateComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            ComponentMeasurementParametersData measurementData;

            // Invalid data returns early, leaving each series' existing SummaryData and Status as
            // they were.
            if (!this.ValidateData(seriesContainer, compData, out measurementData))
            {
                return;
            }

            this.UpdateTimeSyncObject(measurementData);

            foreach (MeasurementParameterDataSource parameterSeries in seriesContainer.GetParameterDataSourceList())
            {
                SummaryData data = parameterSeries.Data as SummaryData;

                // The first update attaches a new SummaryData to the series. Later updates
                // overwrite fields of the same object, so a field that is not written this time
                // keeps its earlier value.
                if (data == null)
                {
                    data = new SummaryData();
                    parameterSeries.Data = data;
                }

                // Without a measurement container, the series is marked not applicable and its
                // Min, Max and Avg are left unchanged.
                if (measurementData.MeasurementContainer == null)
                {
                    parameterSeries.Status = PQZStatus.CompoentStateNotApplicable;
                }

                else
                {
                    float value; PQZStatus status;
                    // A clone is used because GetPoint writes Quantity into the parameter it
                    // receives. Passing the series' own parameter would change the series
                    // definition.
                    MeasurementParameterBase param = parameterSeries.Parameter.Clone() as MeasurementParameterBase;
                    // In capacitor/inductor display mode, the lookup key may be swapped to a
                    // different power factor parameter group.
                    if(FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode == FENROBEX.CommonUI.Enums.PowerFactorDisplayModeEnum.CapacitorInductor)
                    {
                        param = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(param);
                    }

                    // Each GetPoint call overwrites Status, so the series ends with the status of
                    // the average lookup. For example, minimum OK, maximum not applicable and
                    // average OK leave Status as OK.
                    SummaryChartViewModel.GetPoint(measurementData, param, QuantityEnum.QMIN, out value, out status);
                    data.Min = value;
                    parameterSeries.Status = status;

                    SummaryChartViewModel.GetPoint(measurementData, param, QuantityEnum.QMAX, out value, out status);
                    data.Max = value;
                    parameterSeries.Status = status;

                    SummaryChartViewModel.GetPoint(measurementData, param, QuantityEnum.QAVG, out value, out status);
                    data.Avg = value;
                    parameterSeries.Status = status;

                    MeasurementParameterAndValues parameterValues;
                    // After the three GetPoint calls, param.Quantity is QAVG, so the nominal is
                    // read from the entry stored under the average key.
                    if (measurementData.MeasurementContainer.TryGetValue(param, out parameterValues))
                    {
                        if (parameterValues.MeasurementParameter.Nominal.HasValue)
                        {
                            // A nominal of zero or NaN is not stored. This keeps the division by
                            // Nominal in the summary rows from using it, and any earlier nominal
                            // stays in place.
                            if (parameterValues.MeasurementParameter.Nominal.Value != 0 && float.IsNaN(parameterValues.MeasurementParameter.Nominal.Value) == false)
                            {
                                data.Nominal = parameterValues.MeasurementParameter.Nominal.Value;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up one quantity of a parameter and returns its first value with a status. A
        /// missing entry gives NaN with not applicable. A non-OK entry passes its own status
        /// through. A group type other than REAL4 or UINT1 gives component not supported. An OK
        /// entry with no usable value gives NaN with OK. This method changes the caller's parameter
        /// by setting its Quantity.
        /// </summary>
        private static void GetPoint(ComponentMeasurementParametersData measurementData, MeasurementParameterBase param, QuantityEnum quantity, out float value, out PQZStatus status)
        {
            param.Quantity = quantity;
            value = float.NaN;
            status = PQZStatus.OK;

            // REAL4 is the type assumed when the parameter is not a StandardMeasurementParameter.
            FENROBEXType type = FENROBEXType.REAL4;

            MeasurementParameterAndValues parameterValues;
            if (measurementData.MeasurementContainer.TryGetValue(param, out parameterValues))
            {
                if (parameterValues.Status == PQZStatus.OK)
                {
                    StandardMeasurementParameter standardParam = parameterValues.MeasurementParameter as StandardMeasurementParameter;
                    if (standardParam != null)
                    {
                        type = MeasurementParameterFactory.GetTypeFromGroup(standardParam.Group);
                    }

                    if (type == FENROBEXType.REAL4)
                    {
                        List<BaseDataValue<float>> valuesList = measurementData.MeasurementContainer.GetMeasurementValues<float>(param);
                        if (valuesList != null && valuesList.Count > 0)
                        {
                            // Only the first value is read, which matches the single point
                            // requested per parameter.
                            BaseDataValue<float> val = valuesList.First();

                            // Infinite and Empty values are skipped, so the result stays NaN while
                            // the status stays OK.
                            if (val != null && float.IsInfinity(val.Value) == false)
                            {
                                if (val.Status != DataValueStatus.Empty)
                                {
                                    value = val.Value;
                                    return;
                                }
                            }
                        }
                    }
                    else if (type == FENROBEXType.UINT1)
                    {
                        List<BaseDataValue<byte>> valuesList = measurementData.MeasurementContainer.GetMeasurementValues<byte>(param);
                        if (valuesList != null && valuesList.Count > 0)
                        {
                            BaseDataValue<byte> val = valuesList.First();

                            if (val != null)
                            {
                                if (val.Status != DataValueStatus.Empty)
                                {
                                    // The byte value widens implicitly to float, so a stored 5 is
                                    // returned as 5.0.
                                    value = val.Value;
                                    return;
                                }
                            }
                        }
                    }
                    else
                    {
                        status = PQZStatus.CompoentStateComponentNotSupported;
                        return;
                    }
                }
                else
                {
                    status = parameterValues.Status;
                    return;
                }
            }
            else
            {
                status = PQZStatus.CompoentStateNotApplicable;
            }

            return;
        }

        /// <summary>
        /// Rebuilds the component tree after clearing the cached tree items. It adds one node, with
        /// name and image, per component ID that has a parameter container; IDs without one are
        /// skipped. With no IDs at all, the tree is left empty.
        /// </summary>
        protected override void CreateTree()
        {
            ClearTreeCachedItems();

            IEnumerable<Guid> ids = _chartDataSource.GetAllComponentsIDs();

            if (ids == null || ids.Count() == 0)
            {
                return;
            }

            foreach (Guid id in ids)
            {
                ComponentParametersContainer componentViewData;
                if (ParametersChartDataSource.TryGetParameterContainer(id, out componentViewData))
                {
                    string componentName = GetComponentName(componentViewData.ServerURL, componentViewData.ComponentID);

                    InvestigationComponentTreeItemViewModel node = new InvestigationComponentTreeItemViewModel(componentViewData.ServerURL,
                                                                                                                componentViewData.ComponentID,
                                                                                                                componentName,
                                                                                                                this.ParametersChartDataSource.ID,
                                                                                                                this.ParametersChartDataSource.ParentViewDataSource.ID,
                                                                                                                _investigationService);
                    node.ImageSource = _investigationService.GetComponentImage(componentViewData.ServerURL,componentViewData.ComponentID);
                    _componentIDToTreeBranchMap.Add(id, node);
                    ComponentsNodes.Add(node);
                }
            }
        }

        protected override void CreateWorkspace()
        {
            base.CreateWorkspace();

            // An existing collection is cleared rather than replaced, so anything already bound to
            // this instance sees the new rows.
            if (SummaryItems == null)
            {
                SummaryItems = new ObservableCollection<SummaryItemViewModel>();
            }
            else
            {
                SummaryItems.Clear();
            }

            IEnumerable<MeasurementParameterDataSource> parameterDataSourceList= ParametersChartDataSource.GetAllParameterSeriesDataSourceList();

            // Only in individual-components mode is each row's normalization flag computed from
            // its units code. In other modes the flag keeps its default of false, and raw values
            // are shown.
            if (this.ChartDisplaySettings.DisplayMode == ChartDisplayMode.IndividualComponents)
            {
                bool isComponentMode;
                foreach (MeasurementParameterDataSource dataSource in parameterDataSourceList)
                {
                    isComponentMode = CommonChartUtils.IsUnitNorminalizationAllowed(dataSource.GetUnitsCode());

                    // The feeder prefix is shown in the parameter name only when the component has
                    // at least two feeders.
                    bool isPrefixAllowed = IsComponentHasAtleastTwoFeeders(dataSource.ServerURL, dataSource.ComponentID);
                    string componentName = GetComponentName(dataSource.ServerURL, dataSource.ComponentID);
                    SummaryItemViewModel item = new SummaryItemViewModel(dataSource, componentName, isPrefixAllowed, isComponentMode);

                    SummaryItems.Add(item);
                }
            }
            else
            {
                foreach (MeasurementParameterDataSource dataSource in parameterDataSourceList)
                {
                    string componentName = GetComponentName(dataSource.ServerURL, dataSource.ComponentID);
                    bool isPrefixAllowed = IsComponentHasAtleastTwoFeeders(dataSource.ServerURL, dataSource.ComponentID);
                    SummaryItemViewModel item = new SummaryItemViewModel(dataSource, componentName, isPrefixAllowed);

                    SummaryItems.Add(item);
                }
            }
        }

        protected override void ClearWorkspace()
        {
            // Rows are cleared after the base workspace is cleared. The collection instance is
            // kept for later rebuilds.
            base.ClearWorkspace();

            if (SummaryItems != null)
            {
                SummaryItems.Clear();
            }
        }

        /// <summary>
        /// Runs CreateWorkspace again, so every row re-reads the SummaryData now on its series and
        /// the current display settings.
        /// </summary>
        public void RecalculateWorkspace()
        {
            this.CreateWorkspace();
        }
    }
}

/*
 * Drives a scatter chart that plots one measurement parameter against another. Each X/Y pair in
 * the chart data source gets a tree node with an X branch and a Y branch, and all pairs are sent
 * together to the investigation service to fetch values. Results come back grouped per server and
 * then per component. UpdateData walks them and writes statuses and point lists into the X and Y
 * series and an optional filter series; UpdateStatusAndStatusMessage then turns the failures into
 * a chart-level status. Adding or removing a pair updates the data source, then the tree map, then
 * listeners, while the add/remove wizard swaps in a whole new data source under the same ID and
 * rebuilds the tree before requerying.
 */
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Data.Common;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.InvestigationModule.Behaviors;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Measurements;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Enums;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System;
using System.Linq;
using TelroLor;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// Chart view model whose data source is expected to be a ScatterParametersChartDataSource and
    /// whose parent view is expected to be an InvestigationViewViewModel; the typed properties
    /// below cast to these.
    /// </summary>
    public class ScatterParametersChartViewModel : ChartViewModelBase
    {
        /// <summary>
        /// Point count requested from the service only when the parent view's resolution is five
        /// minutes; every other case sends zero.
        /// </summary>
        protected const int MUX_NUM_OF_POINTS = 100000;

        /// <summary>
        /// These captions are instance fields, so they are translated once per view model when it
        /// is built, with the second argument as the default text.
        /// </summary>
        protected readonly string CHANNEL_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel");
        protected readonly string HARMONIC = TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic");
        protected readonly string FAILED_TO_GET_DATA = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_FailedToGetData", "Failed to get data");
        protected readonly string DATA_ARRIVED_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_DataArrived", "Data arrived");

        /// <summary>
        /// Links each X/Y pair to the tree node built for it, so RemoveXYDataSourceFromTree can
        /// find and drop exactly that node. It is keyed by the pair object, so lookups follow that
        /// type's equality.
        /// </summary>
        private Dictionary<MeasurementParametersXYDataSource, ScatterParameterSeriesTreeViewModel> paramDSToTreeItemMap;
        /// <summary>
        /// Backing field for DeltaYDataSource; it is only replaced through the property so the
        /// visibility flag is refreshed.
        /// </summary>
        private ObservableCollection<ParamAndValueItem> _deltaYDataSource;


        #region Constructors
        public ScatterParametersChartViewModel(IEventAggregator eventAggregator,
                                               ILoggerFacade logger,
                                               IInvestigationService investigationService,
                                               IInvestigationDialogController investigationDialogController,
                                               ChartDataSourceBase chartDataSource,
                                               InvestigationViewViewModelBase parentInvestigationViewVM)
            : base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
        {
            // The map must exist before CreateTree runs below, because AddXYDataSourceToTree
            // writes into it.
            paramDSToTreeItemMap = new Dictionary<MeasurementParametersXYDataSource, ScatterParameterSeriesTreeViewModel>();
            AddRemoveInvestigationParametersCommand = new DelegateCommand(AddRemoveInvestigationParameters);
            // The scatter chart offers a single attachable behavior to its view.
            AvailableBehaviors = new List<System.Windows.Interactivity.Behavior>() { new ScatterParametersChartBehavior() };
            DeltaYDataSource = new ObservableCollection<ParamAndValueItem>();
            // Workspace first, then tree. CreateTree reads the chart data source that the base
            // constructor has already stored.
            CreateWorkspace();
            CreateTree();

            // When the saved settings have the filter on, a query is started through the parent
            // view at once. IsQueryRunning is set before the command executes.
            if (chartDataSource.ChartDisplaySettings.IsFilterOn)
            {
                ParentInvestigationView.IsQueryRunning = true;
                ParentInvestigationView.QueryCommand.Execute();
            }
        }
        #endregion

        /// <summary>
        /// True only when the collection exists and has at least one row; null and empty both hide
        /// the grid.
        /// </summary>
        public bool IsDeltaYGridExist
        {
            get { return DeltaYDataSource != null && DeltaYDataSource.Count > 0; }
        }

        public ObservableCollection<ParamAndValueItem> DeltaYDataSource
        {
            get { return _deltaYDataSource; }
            // Assigning a new collection tells bindings to re-read IsDeltaYGridExist. Adding or
            // removing items in the same collection does not raise that from here, so ShowGrid
            // must be called instead.
            set
            {
                _deltaYDataSource = value;
                RaisePropertyChanged("IsDeltaYGridExist");
            }
        }

        /// <summary>
        /// Typed view of the base chart data source; it yields null if the stored source is of
        /// another type.
        /// </summary>
        public ScatterParametersChartDataSource ScatterParametersChartDataSource
        {
            get { return _chartDataSource as ScatterParametersChartDataSource; }
        }

        /// <summary>
        /// Typed view of the parent view model, used for queries and for deleting this chart; it
        /// yields null if the parent is of another type.
        /// </summary>
        public InvestigationViewViewModel ParentInvestigationView
        {
            get { return _parentInvestigationViewVM as InvestigationViewViewModel; }
        }

        public DelegateCommand AddRemoveInvestigationParametersCommand { get; private set; }

        /// <summary>
        /// Lets callers refresh the grid's visibility after they edit DeltaYDataSource in place.
        /// </summary>
        public void ShowGrid()
        {
            RaisePropertyChanged("IsDeltaYGridExist");
        }

        /// <summary>
        /// Marks the pair visible, adds it to the data source, builds its tree node and then
        /// notifies listeners. DisplayName is refreshed before the event because an auto-built name
        /// lists every pair.
        /// </summary>
        public void AddXYParameter(MeasurementParametersXYDataSource xyDS)
        {
            xyDS.SetIsVisible(true);
            ScatterParametersChartDataSource.AddDataSourceItem(xyDS);
            AddXYDataSourceToTree(xyDS);

            RaisePropertyChanged("DisplayName");

            AddRemoveScatterParameterArgs args = new AddRemoveScatterParameterArgs();
            args.Action = AddRemoveParameterActionType.Add;
            args.XYParameterDS = xyDS;
            RaiseChartAddRemoveParameterEvent(args);
        }

        /// <summary>
        /// Removes the pair from the data source before the tree so that IsEmpty sees the removal.
        /// If pairs remain, the name is refreshed and listeners get a Remove event. If none remain,
        /// the parent view deletes this chart by ID and no event is raised.
        /// </summary>
        public void RemoveXYParameter(MeasurementParametersXYDataSource xyDS)
        {
            ScatterParametersChartDataSource.RemoveDataSourceItem(xyDS);
            RemoveXYDataSourceFromTree(xyDS);

            if (!ScatterParametersChartDataSource.IsEmpty())
            {
                RaisePropertyChanged("DisplayName");

                AddRemoveScatterParameterArgs args = new AddRemoveScatterParameterArgs();
                args.Action = AddRemoveParameterActionType.Remove;
                args.XYParameterDS = xyDS;
                RaiseChartAddRemoveParameterEvent(args);
            }
            else
            {
                ParentInvestigationView.DeleteInvestigationViewChart(ID);
            }
        }

        /// <summary>
        /// Picks the point count from the parent's resolution and hands the whole scatter data
        /// source to the service with the current query's cancellation token, so cancelling that
        /// query cancels this fetch. The result is grouped by a string server key, then by
        /// component GUID.
        /// </summary>
        protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
        {
            int numOfPoints = 0;
            // With no resolution, or any resolution other than five minutes, numOfPoints stays
            // zero.
            if (_parentInvestigationViewVM.SelectedResolution.HasValue)
            {
                if (_parentInvestigationViewVM.SelectedResolution.Value == IntervalSynchronized.Minutes_05)
                {
                    numOfPoints = MUX_NUM_OF_POINTS;
                }
            }

            return await _investigationService.GetInvestigationViewChartScatterParametersDataAsync(ScatterParametersChartDataSource,
                                                                                                   _currentQueryCancellationTokenSource.Token,
                                                                                                   numOfPoints);
        }

        /// <summary>
        /// Each server group is handled on its own. An OK group is passed down to per-component
        /// handling; any other status is written onto the pairs instead.
        /// </summary>
        protected override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data)
        {
            foreach (var serverCompsData in data)
            {
                if (serverCompsData.Status == PQZStatus.OK)
                {
                    UpdateDataSource(serverCompsData.Configuration);
                }
                else
                {
                    // For a failed server group, the pair-level status is set on every pair in the
                    // chart. An X or Y series takes the status only when its server URL equals the
                    // group key.
                    foreach (var xyDS in ScatterParametersChartDataSource.XYDataSourceList)
                    {
                        xyDS.Status = serverCompsData.Status;
                        if (serverCompsData.Key == xyDS.XDataSource.ServerURL)
                        {
                            xyDS.XDataSource.Status = serverCompsData.Status;
                        }

                        if (serverCompsData.Key == xyDS.YDataSource.ServerURL)
                        {
                            xyDS.YDataSource.Status = serverCompsData.Status;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each component result, every pair is checked. A series changes only when its
        /// component ID equals the result's key, although a failed result also stamps its status on
        /// each pair.
        /// </summary>
        private void UpdateDataSource(IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>> compDataList)
        {
            foreach (var compData in compDataList)
            {
                // Null when the payload is not measurement-parameter data; that case is reported
                // as DataNotExist below.
                var measurementData = compData.Configuration as ComponentMeasurementParametersData;

                foreach (var xyDS in ScatterParametersChartDataSource.XYDataSourceList)
                {
                    // Three cases per pair: a failed component result, an OK result without
                    // measurement data, and an OK result with data.
                    if (compData.Status != PQZStatus.OK)
                    {
                        xyDS.Status = compData.Status;
                        if (compData.Key == xyDS.XDataSource.ComponentID)
                        {
                            xyDS.XDataSource.Status = compData.Status;
                        }

                        if (compData.Key == xyDS.YDataSource.ComponentID)
                        {
                            xyDS.YDataSource.Status = compData.Status;
                        }
                    }
                    else if (measurementData == null)
                    {
                        // An OK status with no usable payload marks only the matching series as
                        // missing data and leaves the pair status unchanged.
                        if (compData.Key == xyDS.XDataSource.ComponentID)
                        {
                            xyDS.XDataSource.Status = PQZStatus.DataNotExist;
                        }

                        if (compData.Key == xyDS.YDataSource.ComponentID)
                        {
                            xyDS.YDataSource.Status = PQZStatus.DataNotExist;
                        }
                    }
                    else
                    {
                        // The power-factor display mode is read from the global workspace on every
                        // pass, so a change to it applies on the next data update.
                        PowerFactorDisplayModeEnum powerFactorDisplayModeEnum = FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;

                        // Called once for X and once for Y. Each call gets the component key and a
                        // single series, so a pair whose two sides share one component is handled
                        // twice in the same pass.
                        InvestigationUtils.UpdateXorYDataSource(compData.Key, measurementData, xyDS, xyDS.XDataSource, powerFactorDisplayModeEnum);
                        InvestigationUtils.UpdateXorYDataSource(compData.Key, measurementData, xyDS, xyDS.YDataSource, powerFactorDisplayModeEnum);
                    }
                }

                // The filter series is refreshed only when measurement data arrived and the chart
                // has a filter parameter chosen.
                if (measurementData != null && ScatterParametersChartDataSource.FilterParamSource != null && ScatterParametersChartDataSource.FilterParamSource.Parameter != null)
                {
                    UpdateFilterDataSource(compData.Key, measurementData);
                }
            }
        }

        /// <summary>
        /// Fills the filter series from the component whose ID matches the filter source. A missing
        /// parameter, a non-OK parameter status or an empty value list returns early and leaves the
        /// existing filter series as it was.
        /// </summary>
        private void UpdateFilterDataSource(Guid compID, ComponentMeasurementParametersData measurementData)
        {
            if (compID == ScatterParametersChartDataSource.FilterParamSource.CompID)
            {
                MeasurementParameterBase measureParameter = ScatterParametersChartDataSource.FilterParamSource.Parameter.Parameter;

                MeasurementParameterAndValues measurementParamAndValues;
                // The container is null-checked before lookup. The filter parameter key is used as
                // stored, with no power-factor substitution.
                if (measurementData.MeasurementContainer != null && measurementData.MeasurementContainer.TryGetValue(measureParameter, out measurementParamAndValues))
                {
                    if (measurementParamAndValues.Status != PQZStatus.OK)
                    {
                        return;
                    }

                    // The float values and the shared timestamp list come from the same payload;
                    // their positions are paired below.
                    List<BaseDataValue<float>> values = measurementData.MeasurementContainer.GetMeasurementValues<float>(measureParameter);
                    List<PQZDateTime> timeStamp = measurementData.DataTimeStamps;

                    if (values == null || values.Count == 0)
                    {
                        return;
                    }

                    List<Point> points = new List<Point>();
                    // One point per timestamp, taken from values at the same position, so values
                    // must hold at least as many entries as there are timestamps. Null, infinite
                    // or NA values become NaN points, which keeps every slot aligned with its
                    // time; for example, values 1.5, NA, 2.0 give points 1.5, NaN, 2.0.
                    for (int i = 0; i < timeStamp.Count; i++)
                    {
                        if (values[i] == null || Double.IsInfinity(values[i].Value) || values[i].Status == DataValueStatus.NA)
                        {
                            points.Add(new Point(Single.NaN));
                        }
                        else
                        {
                            points.Add(new Point(values[i].Value));
                        }
                    }

                    // Created on first use with an empty SeriesData, so later updates reuse the
                    // same series object.
                    if (ScatterParametersChartDataSource.FilterDataSourceList == null)
                    {
                        ScatterParametersChartDataSource.FilterDataSourceList = new MeasurementParameterDataSource(ScatterParametersChartDataSource.FilterParamSource.Parameter);
                        ScatterParametersChartDataSource.FilterDataSourceList.Data = new SeriesData(null);
                    }
                    SeriesData data = ScatterParametersChartDataSource.FilterDataSourceList.Data as SeriesData;
                    // AssignData takes the new point list, with null as its second argument.
                    data.AssignData(points, null);
                    // Nominal is copied only when it is present, non-zero and not NaN. Otherwise
                    // the series keeps whatever nominal it already had.
                    if (measurementParamAndValues.MeasurementParameter.Nominal.HasValue)
                    {
                        if (measurementParamAndValues.MeasurementParameter.Nominal.Value != 0 &&
                            !Single.IsNaN(measurementParamAndValues.MeasurementParameter.Nominal.Value))
                        {
                            data.Nominal = measurementParamAndValues.MeasurementParameter.Nominal.Value;
                        }
                    }
                    // The filter series is marked OK only after its data and nominal are in place.
                    ScatterParametersChartDataSource.FilterDataSourceList.Status = PQZStatus.OK;
                }
            }
        }

        private void UpdateXorYDataSource(Guid compID, ComponentMeasurementParametersData measurementData, MeasurementParametersXYDataSource xyDS, MeasurementParameterDataSource dataSource)
        {
            if (compID == dataSource.ComponentID)
            {
                MeasurementParameterBase measureParameter = dataSource.Parameter;
                if (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.Natural)
                {
                    measureParameter = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(measureParameter);
                }

                MeasurementParameterAndValues measurementParamAndValues;
                if (measurementData.MeasurementContainer.TryGetValue(measureParameter, out measurementParamAndValues))
                {
                    if (measurementParamAndValues.Status != PQZStatus.OK)
                    {
                        xyDS.Status = measurementParamAndValues.Status;
                        dataSource.Status = measurementParamAndValues.Status;
                        if (dataSource.Data != null)
                        {
                            dataSource.Data.Clear();
                        }
                        return;
                    }

                    List<BaseDataValue<float>> values = measurementData.MeasurementContainer.GetMeasurementValues<float>(measureParameter);
                    List<PQZDateTime> timeStamp = measurementData.DataTimeStamps;

                    if (values == null || values.Count == 0)
                    {
                        xyDS.Status = measurementParamAndValues.Status;
                        dataSource.Status = measurementParamAndValues.Status;
                        if (dataSource.Data != null)
                        {
                            dataSource.Data.Clear();
                        }
                        return;
                    }

                    List<Point> points = new List<Point>();
                    for (int i = 0; i < timeStamp.Count; i++)
                    {
                        if (values[i] == null || Double.IsInfinity(values[i].Value) || values[i].Status == DataValueStatus.NA)
                        {
                            points.Add(new Point(Single.NaN));
                        }
                        else
                        {
                            points.Add(new Point(values[i].Value));
                        }
                    }

                    SeriesData data = dataSource.Data as SeriesData;
                    data.AssignData(points, null);
                    if (measurementParamAndValues.MeasurementParameter.Nominal.HasValue)
                    {
                        if (measurementParamAndValues.MeasurementParameter.Nominal.Value != 0 &&
                            !Single.IsNaN(measurementParamAndValues.MeasurementParameter.Nominal.Value))
                        {
                            data.Nominal = measurementParamAndValues.MeasurementParameter.Nominal.Value;
                        }
                    }
                    dataSource.Status = PQZStatus.OK;
                }
            }
        }
        
        /// <summary>
        /// Builds one new scatter data source per pair, each holding that pair alone, the same
        /// chart type and parent view, and its own Clone of the display settings. The same pair
        /// objects are passed in, and each is forced visible first. This chart itself is otherwise
        /// left unchanged.
        /// </summary>
        public override IEnumerable<ChartDataSourceBase> SplitToCharts()
        {
            List<ChartDataSourceBase> charts = new List<ChartDataSourceBase>();

            foreach (var xyDS in ScatterParametersChartDataSource.XYDataSourceList)
            {
                xyDS.SetIsVisible(true);
                var newChart = new ScatterParametersChartDataSource(ScatterParametersChartDataSource.ChartType);
                newChart.AddDataSourceItem(xyDS);
                newChart.ParentViewDataSource = ScatterParametersChartDataSource.ParentViewDataSource;
                newChart.ChartDisplaySettings = (ChartDisplaySettings)ScatterParametersChartDataSource.ChartDisplaySettings.Clone();
                charts.Add(newChart);
            }

            return charts;
        }

        #region Abstract/Virtual methods
        protected override void CreateWorkspace()
        {

        }

        protected override void ClearWorkspace()
        {

        }

        /// <summary>
        /// Rebuilds the tree from the current pairs. Cached items and the pair-to-node map are
        /// cleared before every pair is re-added.
        /// </summary>
        protected override void CreateTree()
        {
            ClearTreeCachedItems();
            paramDSToTreeItemMap.Clear();
            foreach (var xyDS in ScatterParametersChartDataSource.XYDataSourceList)
            {
                AddXYDataSourceToTree(xyDS);
            }
        }

        /// <summary>
        /// The top node for a pair carries the X side's server and component plus this chart and
        /// its view. Its two children are the X branch and then the Y branch.
        /// </summary>
        private void AddXYDataSourceToTree(MeasurementParametersXYDataSource xyDS)
        {
            ScatterParameterSeriesTreeViewModel treeItem = new ScatterParameterSeriesTreeViewModel(xyDS.XDataSource.ServerURL,
                                                                                                   xyDS.XDataSource.ComponentID,
                                                                                                   ScatterParametersChartDataSource.ID,
                                                                                                   ScatterParametersChartDataSource.ParentViewDataSource.ID,
                                                                                                   xyDS,
                                                                                                   InvestigationTreeItemType.ScatterParametersChart.Description(),
                                                                                                   null,
                                                                                                   this,
                                                                                                   null);
            CommonInvestigationTreeViewModel xParamTreeItem = CreateTreeBranch(SeriesXYType.X, xyDS.XDataSource);
            treeItem.Children.Add(xParamTreeItem);
            CommonInvestigationTreeViewModel yParamTreeItem = CreateTreeBranch(SeriesXYType.Y, xyDS.YDataSource);
            treeItem.Children.Add(yParamTreeItem);

            // The node goes into ComponentsNodes and is recorded in the map, replacing any earlier
            // entry for the same pair.
            ComponentsNodes.Add(treeItem);
            paramDSToTreeItemMap[xyDS] = treeItem;
        }

        /// <summary>
        /// Does nothing when the pair has no recorded node.
        /// </summary>
        private void RemoveXYDataSourceFromTree(MeasurementParametersXYDataSource xyDS)
        {
            ScatterParameterSeriesTreeViewModel treeItem;
            if (paramDSToTreeItemMap.TryGetValue(xyDS, out treeItem))
            {
                paramDSToTreeItemMap.Remove(xyDS);
                ComponentsNodes.Remove(treeItem);
            }
        }

        /// <summary>
        /// Builds one side's branch: a node labelled X or Y, under it the component node with its
        /// name and image, and under that the parameter subtree chosen by the parameter's runtime
        /// type.
        /// </summary>
        private CommonInvestigationTreeViewModel CreateTreeBranch(SeriesXYType seriesXYType, MeasurementParameterDataSource dataSource)
        {
            string seriesXYDescription = seriesXYType.Description();

            string serverURL = dataSource.ServerURL;
            Guid componentID = dataSource.ComponentID;
            Guid chartID = ScatterParametersChartDataSource.ID;
            Guid viewID = ScatterParametersChartDataSource.ParentViewDataSource.ID;

            CommonInvestigationTreeViewModel xyTreeItem = new CommonInvestigationTreeViewModel(serverURL, componentID, chartID, viewID,
                                                                                               InvestigationTreeItemType.ScatterParametersChart,
                                                                                               seriesXYDescription, null, null);

            string compName = GetComponentName(serverURL, componentID);
            InvestigationComponentTreeItemViewModel componentTreeItem = new InvestigationComponentTreeItemViewModel(serverURL, componentID, compName, chartID, viewID, _investigationService, null);
            componentTreeItem.ImageSource = _investigationService.GetComponentImage(serverURL, componentID);

            CommonInvestigationTreeViewModel parameterTreeItem = null;
            // Anything that is neither a feeder nor a channel parameter goes to the custom
            // builder. That builder returns null for non-custom types, which leaves the component
            // node without children.
            if (dataSource.Parameter is NetworkFeederMeasurementParameter)
            {
                parameterTreeItem = CreateNetworkFeederParameterTreeItem(dataSource);
            }
            else if (dataSource.Parameter is ChannelMeasurementParameter)
            {
                parameterTreeItem = CreateChannelMeasurementParameterTreeItem(dataSource);
            }
            else
            {
                parameterTreeItem = CreateCustomMeasurementParameterTreeItem(dataSource);
            }

            if (parameterTreeItem != null)
            {
                componentTreeItem.Children.Add(parameterTreeItem);
            }

            xyTreeItem.Children.Add(componentTreeItem);
            return xyTreeItem;
        }

        /// <summary>
        /// Builds group, then phase, then an optional harmonic level, then the parameter node
        /// labelled by its calculation base. The whole subtree is wrapped in a feeder node only
        /// when the component has at least two feeders. For example, harmonic 5 on a two-feeder
        /// component gives feeder, group, phase, Harmonic 5, parameter.
        /// </summary>
        private CommonInvestigationTreeViewModel CreateNetworkFeederParameterTreeItem(MeasurementParameterDataSource dataSource)
        {
            NetworkFeederMeasurementParameter feederParameter = dataSource.Parameter as NetworkFeederMeasurementParameter;
            if (feederParameter == null)
            {
                return null;
            }

            string serverURL = dataSource.ServerURL;
            Guid componentID = dataSource.ComponentID;
            Guid chartID = ScatterParametersChartDataSource.ID;
            Guid viewID = ScatterParametersChartDataSource.ParentViewDataSource.ID;

            CommonInvestigationTreeViewModel groupTreeItem = new CommonInvestigationTreeViewModel(serverURL, componentID, chartID, viewID,
                                                                                                  InvestigationTreeItemType.ParameterGroup,
                                                                                                  feederParameter.Group.Description(), null, null);
            CommonInvestigationTreeViewModel phaseTreeItem = new CommonInvestigationTreeViewModel(serverURL, componentID, chartID, viewID,
                                                                                                  InvestigationTreeItemType.Phase,
                                                                                                  feederParameter.Phase.Description(), null, null);

            CommonInvestigationTreeViewModel parentTreeItem = phaseTreeItem;
            // The harmonic level appears only when the parameter is harmonic and carries a number.
            // The parameter node then hangs under that level instead of directly under the phase.
            if (dataSource.Parameter.IsHarmonicParameter && dataSource.Parameter.HarmonicNum.HasValue)
            {
                int harmonicNum = dataSource.Parameter.HarmonicNum.Value;
                parentTreeItem = new InvestigationValueTreeItem<int>(serverURL, componentID, chartID, viewID,
                                                                     InvestigationTreeItemType.Harmonic,
                                                                     harmonicNum,
                                                                     HARMONIC + " " + harmonicNum.ToString(),
                                                                     phaseTreeItem, null);
                phaseTreeItem.Children.Add(parentTreeItem);
            }

            CommonInvestigationTreeViewModel parameterTreeItem = new ParameterTreeItemViewmodel(serverURL, componentID, chartID, viewID,
                                                                                                dataSource,
                                                                                                dataSource.Parameter.CalcultionBase.Description(),
                                                                                                parentTreeItem, this, null);
            parentTreeItem.Children.Add(parameterTreeItem);
            groupTreeItem.Children.Add(phaseTreeItem);

            // Components with fewer than two feeders skip the feeder level and return the group
            // node directly.
            if (IsComponentHasAtleastTwoFeeders(serverURL, componentID))
            {
                return new CommonInvestigationTreeViewModel(serverURL, componentID, chartID, viewID,
                                                            InvestigationTreeItemType.Feeder,
                                                            dataSource.GetFeederNameOrSetDefault(), null, null)
                {
                    Children = { groupTreeItem }
                };
            }

            return groupTreeItem;
        }

        /// <summary>
        /// Same shape as the feeder branch, with a channel node in place of the phase and no feeder
        /// wrapper.
        /// </summary>
        private CommonInvestigationTreeViewModel CreateChannelMeasurementParameterTreeItem(MeasurementParameterDataSource dataSource)
        {
            ChannelMeasurementParameter channelParameter = dataSource.Parameter as ChannelMeasurementParameter;
            if (channelParameter == null)
            {
                return null;
            }

            string serverURL = dataSource.ServerURL;
            Guid componentID = dataSource.ComponentID;
            Guid chartID = ScatterParametersChartDataSource.ID;
            Guid viewID = ScatterParametersChartDataSource.ParentViewDataSource.ID;

            CommonInvestigationTreeViewModel groupTreeItem = new CommonInvestigationTreeViewModel(serverURL, componentID, chartID, viewID,
                                                                                                  InvestigationTreeItemType.ParameterGroup,
                                                                                                  channelParameter.Group.Description(), null, null);
            CommonInvestigationTreeViewModel channelTreeItem = new CommonInvestigationTreeViewModel(serverURL, componentID, chartID, viewID,
                                                                                                    InvestigationTreeItemType.Channel,
                                                                                                    dataSource.GetChannelNameOrSetDefault(), null, null);

            CommonInvestigationTreeViewModel parentTreeItem = channelTreeItem;
            // As in the feeder branch, a harmonic level is inserted between the channel and the
            // parameter only when a harmonic number is present.
            if (dataSource.Parameter.IsHarmonicParameter && dataSource.Parameter.HarmonicNum.HasValue)
            {
                int harmonicNum = dataSource.Parameter.HarmonicNum.Value;
                parentTreeItem = new InvestigationValueTreeItem<int>(serverURL, componentID, chartID, viewID,
                                                                     InvestigationTreeItemType.Harmonic,
                                                                     harmonicNum,
                                                                     HARMONIC + " " + harmonicNum.ToString(),
                                                                     channelTreeItem, null);
                channelTreeItem.Children.Add(parentTreeItem);
            }

            CommonInvestigationTreeViewModel parameterTreeItem = new ParameterTreeItemViewmodel(serverURL, componentID, chartID, viewID,
                                                                                                dataSource,
                                                                                                dataSource.Parameter.CalcultionBase.Description(),
                                                                                                parentTreeItem, this, null);
            parentTreeItem.Children.Add(parameterTreeItem);
            groupTreeItem.Children.Add(channelTreeItem);

            return groupTreeItem;
        }

        /// <summary>
        /// A custom parameter gets only a group node, labelled by translating the name from
        /// GetGroupName with null as the default, with the parameter node under it.
        /// </summary>
        private CommonInvestigationTreeViewModel CreateCustomMeasurementParameterTreeItem(MeasurementParameterDataSource dataSource)
        {
            CustomMeasurementParameter customParameter = dataSource.Parameter as CustomMeasurementParameter;
            if (customParameter == null)
            {
                return null;
            }

            string serverURL = dataSource.ServerURL;
            Guid componentID = dataSource.ComponentID;
            Guid chartID = ScatterParametersChartDataSource.ID;
            Guid viewID = ScatterParametersChartDataSource.ParentViewDataSource.ID;

            CommonInvestigationTreeViewModel groupTreeItem = new CommonInvestigationTreeViewModel(serverURL, componentID, chartID, viewID,
                                                                                                  InvestigationTreeItemType.ParameterGroup,
                                                                                                  TranslationManager.Instance.TranslateOrSetDefault(customParameter.GetGroupName(), null),
                                                                                                  null, null);
            CommonInvestigationTreeViewModel parameterTreeItem = new ParameterTreeItemViewmodel(serverURL, componentID, chartID, viewID,
                                                                                                dataSource,
                                                                                                dataSource.Parameter.CalcultionBase.Description(),
                                                                                                groupTreeItem, this, null);
            groupTreeItem.Children.Add(parameterTreeItem);

            return groupTreeItem;
        }
        #endregion

        /// <summary>
        /// A name set on the data source wins. Otherwise the chart type description is followed by
        /// one chunk per pair. When X and Y share a component, that component's name appears once
        /// after both parameter details; otherwise each side carries its own component name. Chunks
        /// for consecutive pairs are appended with no separator between them.
        /// </summary>
        protected override string CreateDisplayName()
        {
            string chartDataSourceDisplayName = _chartDataSource.DisplayName;
            if (!string.IsNullOrEmpty(chartDataSourceDisplayName))
            {
                return chartDataSourceDisplayName;
            }
            else
            {
                string chartTypesDescrition = _chartDataSource.ChartType.Description() + ": ";
                foreach (var xyDS in ScatterParametersChartDataSource.XYDataSourceList)
                {
                    if (xyDS.XDataSource.ComponentID == xyDS.YDataSource.ComponentID)
                    {
                        string compName = GetComponentName(xyDS.XDataSource.ServerURL, xyDS.XDataSource.ComponentID);

                        chartTypesDescrition = chartTypesDescrition
                            + GetParameterDitails(xyDS.XDataSource) + ", "
                            + GetParameterDitails(xyDS.YDataSource) + ", "
                            + compName;
                    }
                    else
                    {
                        string xSide = GetParameterDitails(xyDS.XDataSource);
                        xSide = xSide + ", " + GetComponentName(xyDS.XDataSource.ServerURL, xyDS.XDataSource.ComponentID);

                        string ySide = GetParameterDitails(xyDS.YDataSource);
                        ySide = ySide + ", " + GetComponentName(xyDS.YDataSource.ServerURL, xyDS.YDataSource.ComponentID);
                        chartTypesDescrition = chartTypesDescrition + xSide + ", " + ySide;
                    }
                }

                return chartTypesDescrition;
            }
        }

        /// <summary>
        /// Short text for one side. A feeder parameter gives its group and phase, a channel
        /// parameter gives the channel caption, number and group, and anything else gives its
        /// translated group name.
        /// </summary>
        private string GetParameterDitails(MeasurementParameterDataSource paramDataSource)
        {
            string details = string.Empty;
            if (paramDataSource.Parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter feederParameter = paramDataSource.Parameter as NetworkFeederMeasurementParameter;
                details = feederParameter.Group.Description();
                details = details + " " + feederParameter.Phase.Description();
            }
            else if (paramDataSource.Parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter channelParameter = paramDataSource.Parameter as ChannelMeasurementParameter;
                details = CHANNEL_CAPTION + " " + channelParameter.ChannelNumber.ToString() + " " + channelParameter.Group.Description();
            }
            else
            {
                details = TranslationManager.Instance.TranslateOrSetDefault(paramDataSource.Parameter.GetGroupName(), null);
            }

            return details;
        }

        /// <summary>
        /// Counts failures per series, not per pair, so a chart of N pairs has 2N series. If every
        /// series is OK, the result is the arrived message with OK status; if all 2N fail, the
        /// status is Fail; anything in between is PartialFail. For example, three pairs with only
        /// one Y side failing give a count of 1 of 6 and PartialFail.
        /// </summary>
        protected override void UpdateStatusAndStatusMessage()
        {
            int failedSeriesCount = 0;

            string status = string.Empty;

            HashSet<string> failedCompNames = new HashSet<string>();
            // Keyed by component display name, so components that share a name are merged into one
            // entry.
            Dictionary<string, HashSet<PQZStatus>> compStatusMap = new Dictionary<string, HashSet<PQZStatus>>();

            foreach (var xyDS in ScatterParametersChartDataSource.XYDataSourceList)
            {
                if (xyDS.XDataSource.Status != PQZStatus.OK)
                {
                    failedSeriesCount++;
                    var compName = GetComponentName(xyDS.XDataSource.ServerURL, xyDS.XDataSource.ComponentID);

                    HashSet<PQZStatus> results;
                    if (!compStatusMap.TryGetValue(compName, out results))
                    {
                        results = new HashSet<PQZStatus>();
                        compStatusMap[compName] = results;
                    }

                    results.Add(xyDS.XDataSource.Status);
                    failedCompNames.Add(compName);
                }

                if (xyDS.YDataSource.Status != PQZStatus.OK)
                {
                    failedSeriesCount++;
                    var compName = GetComponentName(xyDS.YDataSource.ServerURL, xyDS.YDataSource.ComponentID);

                    HashSet<PQZStatus> results;
                    if (!compStatusMap.TryGetValue(compName, out results))
                    {
                        results = new HashSet<PQZStatus>();
                        compStatusMap[compName] = results;
                    }

                    results.Add(xyDS.YDataSource.Status);
                    failedCompNames.Add(compName);
                }
            }

            // On success only the message and status are set; the tooltip keeps its previous text.
            if (failedSeriesCount == 0)
            {
                StatusMessage = DATA_ARRIVED_MSG;
                Status = ChartDataStatus.OK;
                return;
            }

            status = FAILED_TO_GET_DATA;

            if (failedCompNames.Count > 0)
            {
                string from = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_From", "from");

                status += " " + from + ":";

                // Each failing component is listed once with the first status in its set. Any
                // further distinct statuses for it are not shown, and the set's enumeration order
                // decides which status comes first.
                foreach (var pair in compStatusMap)
                {
                    status += " " + pair.Key + " " + pair.Value.First().Description() + " ;";
                }
            }

            StatusMessage = status;
            StatusMessageTooltip = status;

            // if failed series count is equal to the number of series failed status
            if (failedSeriesCount == ScatterParametersChartDataSource.XYDataSourceList.Count * 2)
            {
                Status = ChartDataStatus.Fail;
            }
            else //partial fail
            {
                Status = ChartDataStatus.PartialFail;
            }
        }

        /// <summary>
        /// Opens the add/remove wizard with the parent view's components, time range, resolution,
        /// component names and chart type. It also passes new pair objects built around the current
        /// X and Y sources.
        /// </summary>
        private void AddRemoveInvestigationParameters()
        {
            var addRemoveParametersWizardViewModel = new FENROBEX.Client.Investigation.ViewModels.Wizard.AddInvestigationDataSource();
            addRemoveParametersWizardViewModel.SelectedComponents = _chartDataSource.ParentViewDataSource.SelectedComponents;
            addRemoveParametersWizardViewModel.StartTime = _chartDataSource.ParentViewDataSource.StartTime;
            addRemoveParametersWizardViewModel.EndTime = _chartDataSource.ParentViewDataSource.EndTime;
            addRemoveParametersWizardViewModel.Resolution = _chartDataSource.ParentViewDataSource.Resolution;
            addRemoveParametersWizardViewModel.ChartType = _chartDataSource.ChartType;
            addRemoveParametersWizardViewModel.ComponentsNamesMap = _chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap;
            addRemoveParametersWizardViewModel.XYDataSourceList = new List<MeasurementParametersXYDataSource>();
            foreach (var xyDS in ScatterParametersChartDataSource.XYDataSourceList)
            {
                addRemoveParametersWizardViewModel.XYDataSourceList.Add(new MeasurementParametersXYDataSource(xyDS.XDataSource, xyDS.YDataSource, null, null));
            }

            // A null result leaves the chart exactly as it was.
            var newChart = InvestigationDialogController.AddRemoveInvestigationParametersWizardCommand.Invoke(addRemoveParametersWizardViewModel);

            if (newChart != null)
            {
                // The new source takes over this chart's ID, name, parent view and the same
                // display settings object, so it can stand in for the old one.
                newChart.ID = _chartDataSource.ID;
                newChart.DisplayName = _chartDataSource.DisplayName;
                newChart.ParentViewDataSource = _chartDataSource.ParentViewDataSource;
                newChart.ChartDisplaySettings = _chartDataSource.ChartDisplaySettings;

                // The container swap uses the old instance before _chartDataSource is reassigned
                // to the new one.
                _chartDataSource.ParentViewDataSource.ChartsContainer.Remove(_chartDataSource);
                _chartDataSource.ParentViewDataSource.ChartsContainer.Add(newChart);
                _chartDataSource = newChart;

                // Rebuilt after the swap so that the tree and the display name reflect the new
                // pairs.
                CreateWorkspace();
                CreateTree();

                RaisePropertyChanged("DisplayName");

                // Tells listeners that the chart title may have changed.
                ChartOptionsEventArgs args = new ChartOptionsEventArgs();
                args.IsChartTitleUpdated = true;
                RaiseChartOptionsUpdatedEvent(args);

                // If the view's selected time changed, a full view query runs. Otherwise only this
                // chart fetches again, with both flags passed as true.
                if (ParentInvestigationView.IsSelectedTimeChanged)
                {
                    ParentInvestigationView.IsQueryRunning = true;
                    ParentInvestigationView.QueryCommand.Execute();
                } else
                {
                    GetInvestigationViewChartData(true, true);
                }
            }
        }
        #region Events
        public delegate void ChartAddRemoveParameter(AddRemoveScatterParameterArgs addRemoveParameterArgs);
        /// <summary>
        /// Raised after a pair is added, and after one is removed when pairs remain; it carries the
        /// action and the pair.
        /// </summary>
        public event ChartAddRemoveParameter ChartAddRemoveParameterEvent;
        private void RaiseChartAddRemoveParameterEvent(AddRemoveScatterParameterArgs addRemoveParameterArgs)
        {
            // The handler is copied to a local before the null check, so a handler removed between
            // the check and the call cannot cause a null invocation.
            var LocalEvent = ChartAddRemoveParameterEvent;
            if (LocalEvent != null)
            {
                LocalEvent(addRemoveParameterArgs);
            }
        }
        #endregion
    }
}

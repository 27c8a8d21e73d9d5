/*
 * Backs one investigation chart that plots measurement parameters and also lists them in a
 * component tree. Parameters arrive through AddParameter, RemoveParameter or the add/remove
 * wizard. Each change updates the chart data source, the flat Workspace list and the tree, then
 * refreshes the display name and notifies listeners. A query goes through GetChartData, and
 * UpdateData routes each server's and component's reply to UpdateComponent, which validates it,
 * syncs the time axis once and turns stored values into chart points per quantity. CreateTree
 * rebuilds the tree in the layout the sorting type selects, while
 * _dataSourceToParameterTreeItemMap ties each data source to its leaf node so single parameters
 * can later be spliced in or detached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Translator;
using TimeSpan = TelroLor.PQZTimeSpan;
using DateTime = TelroLor.PQZDateTime;
using Group = FENROBEX.Data.Measurements.Enums.Group;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// The same parameters are held in three places that must stay in step: the chart data source,
    /// Workspace, and the tree with its two lookup maps. Every path that changes one of them
    /// updates or rebuilds the others as well. These paths are AddParameter, RemoveParameter, the
    /// wizard and a sorting change.
    /// </summary>
    public class ParametersChartViewModel : ChartViewModelBase
    {
        #region Delegates

        /// <summary>
        /// Subscribers receive an AddRemoveParameterArgs. Add events carry the parameter's
        /// resolution as it was on entry to AddParameter. Remove events carry only the action and
        /// the data source.
        /// </summary>
        public delegate void ChartAddRemoveParameter(AddRemoveParameterArgs addRemoveParameterArgs);

        #endregion /Delegates

        #region Members

        /// <summary>
        /// These translated words are appended to display names, error text and tree labels, each
        /// time preceded by a single space.
        /// </summary>
        protected readonly string VOLTAGE = TranslationManager.Instance.TranslateOrSetDefault("Common_Voltage", "Voltage");
        protected readonly string CURRENT = TranslationManager.Instance.TranslateOrSetDefault("Common_Current", "Current");
        protected readonly string HARMONIC = TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic");

        protected readonly string CONNECTION_FAILURE = " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_ConnectionFailure", "Connection failure") + " - ";
        protected readonly string GENERAL_ERROR = " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_GeneralError", "General error") + " - ";

        /// <summary>
        /// On success this text is used both as the status message and as its tooltip.
        /// </summary>
        protected readonly string DATA_ARRIVED_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_DataArrived", "Data arrived");
        /// <summary>
        /// The {0} placeholder is filled by UpdateStatusAndStatusMessage. It receives the
        /// translated word for, a colon, and the per-component error text built by
        /// BuildErrorMessage.
        /// </summary>
        protected readonly string FAILED_TO_GET_DATA = " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_RequestFailedMessage",
                                                                                                    "The requested information could not be retrieved {0}. Use the tooltip to learn more about possible reasons.");

        /// <summary>
        /// The &amp;#x0a; sequences are XML character references kept as literal text in this C#
        /// string. C# itself does not turn them into line breaks.
        /// </summary>
        protected readonly string FAILED_TO_GET_DATA_TOOLTIP = " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_FaildToGetDataTooltip", "The reason why the requested information could not be retrieved may be related to: &#x0a;&#x0a; 1. The database doesn't contain the requested information for the selected time range &#x0a; Verify that your database contains data for the requested time range &#x0a;&#x0a; 2. The requested parameter/s aren't calculated for the selected time range &#x0a; Verify that the component power quality parameter calculation is set according to the requested time range &#x0a;&#x0a; 3. The requested parameter/s are being calculated by the PQSCADA server and aren't ready yet for the selected time range &#x0a; Check the component status on the system section &#x0a;&#x0a; 4. Connection failure &#x0a; Check the PQSCADA server status on the system section"
);


        /// <summary>
        /// Maps each parameter data source to the leaf tree node that shows it. Every tree-building
        /// method registers its leaves here with Add, so a data source may appear only once per
        /// build. RemoveParameterFromTree reads the map to find the node to detach.
        /// ClearTreeCachedItems and CleanUp empty it.
        /// </summary>
        protected Dictionary<MeasurementParameterDataSource, CommonInvestigationTreeViewModel> _dataSourceToParameterTreeItemMap;

        #endregion

        #region Constructors

        public ParametersChartViewModel(IEventAggregator eventAggregator, ILoggerFacade logger, IInvestigationService investigationService,
            IInvestigationDialogController investigationDialogController, ChartDataSourceBase chartDataSource, InvestigationViewViewModelBase parentInvestigationViewVM)
            : base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
        {
            // The command calls the wizard method directly, with no argument and no can-execute
            // condition.
            AddRemoveInvestigationParametersCommand = new DelegateCommand(AddRemoveInvestigationParameters);

            // Workspace and the map must exist before CreateWorkspace and CreateTree run below,
            // because both methods write to them. The two flags are set first for the same reason:
            // tree leaves read EnableParametersCheckUncheckFeature as they are created.
            Workspace = new ObservableCollection<MeasurementParameterDataSource>();
            _dataSourceToParameterTreeItemMap = new Dictionary<MeasurementParameterDataSource, CommonInvestigationTreeViewModel>();

            DisplayMeasurementParameterSortingTypes = true;
            EnableParametersCheckUncheckFeature = true;

            // CreateWorkspace fills the list from the data source given to the base constructor.
            // CreateTree then builds the component branches for the sorting type currently stored
            // in the display settings.
            CreateWorkspace();
            CreateTree();
        }

        #endregion /Constructors

        #region Events

        /// <summary>
        /// Raised from AddParameter after every add. It is raised from RemoveParameter only when
        /// the chart still holds parameters after the removal.
        /// </summary>
        public event ChartAddRemoveParameter ChartAddRemoveParameterEvent;

        #endregion /Events

        #region Properties

        /// <summary>
        /// Gets the parameter chart data source, representing underlying data object through the parametric chart view model. 
        /// </summary>
        public MeasurementParametersChartDataSource ParametersChartDataSource => _chartDataSource as MeasurementParametersChartDataSource;

        /// <summary>
        /// Gets the WorkSpace
        /// </summary>
        public ObservableCollection<MeasurementParameterDataSource> Workspace { get; private set; }

        public DelegateCommand AddRemoveInvestigationParametersCommand { get; private set; }

        /// <summary>
        /// A new sequence is built on every read from the MeasurementParameterSortingType values
        /// and their descriptions. Nothing is cached.
        /// </summary>
        public IEnumerable<ValueAndDescription> MeasurementParameterSortingTypes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<MeasurementParameterSortingType>(); }
        }

        /// <summary>
        /// The value is kept in ChartDisplaySettings, not in a field. It therefore travels with
        /// those settings when SplitToCharts clones them or the wizard hands them to a new data
        /// source.
        /// </summary>
        public MeasurementParameterSortingType SelectedMeasurementParameterSortingType
        {
            get { return ChartDisplaySettings.ParametersSortingType; }
            // Changing the sorting type rebuilds the whole tree and notifies listeners before
            // raising PropertyChanged.
            set
            {
                // The setting is stored before CreateTree because BuildComponentTreeBranch and
                // CheckIfNeedToInsertRemoveParameter read it back through this property's getter.
                // Reversing the order would rebuild the tree with the old layout.
                ChartDisplaySettings.ParametersSortingType = value;
                CreateTree();
                // Listeners are told the new sorting type only after the tree has been rebuilt.
                RaiseChartOptionsUpdatedEvent(new ChartOptionsEventArgs()
                {
                    ParameterSortingType = value
                });
                RaisePropertyChanged(nameof(SelectedMeasurementParameterSortingType));
            }
        }

        public bool DisplayMeasurementParameterSortingTypes { get; set; }

        /// <summary>
        /// Read each time a parameter leaf is created. True gives the leaf an IsCheckSettings built
        /// with true for both arguments, and false gives it null. A change affects only nodes built
        /// afterwards, so it must be set before CreateTree to apply to the whole tree.
        /// </summary>
        public bool EnableParametersCheckUncheckFeature { get; set; }

        #endregion /Properties

        #region Methods

        internal void SetOffset(double maxLength)
        {

        }
        /// <summary>
        /// By the time the Add event fires, the data source, Workspace and tree already contain the
        /// parameter and DisplayName has been refreshed. Handlers can therefore read the updated
        /// chart state.
        /// </summary>
        public void AddParameter(MeasurementParameterDataSource parameterSeriesDataSource)
        {
            // The resolution is cloned before anything else runs. The Add event then carries the
            // value the parameter had on entry, not a shared reference.
            var orignalResoultion = (SyncInterval)parameterSeriesDataSource.Parameter.SyncInterval.Clone();
            // The parameter is marked visible before it is stored, so it is drawn as soon as it is
            // part of the chart.
            parameterSeriesDataSource.SetIsVisible(true);

            ParametersChartDataSource.AddDataSourceItem(parameterSeriesDataSource);
            Workspace.Add(parameterSeriesDataSource);

            AddParameterToTree(parameterSeriesDataSource);

            RaisePropertyChanged(nameof(DisplayName));

            RaiseChartAddRemoveParameterEvent(new AddRemoveParameterArgs()
            {
                Action = AddRemoveParameterActionType.Add,
                ParameterDataSource = parameterSeriesDataSource,
                ParameterOriginalResolution = orignalResoultion,
            });
        }

        /// <summary>
        /// Removal runs in the same order as addition: data source, Workspace, then tree. The
        /// emptiness check comes after all three, so the chart is deleted only once its data source
        /// holds nothing.
        /// </summary>
        public void RemoveParameter(MeasurementParameterDataSource parameterSeriesDataSource)
        {
            ParametersChartDataSource.RemoveDataSourceItem(parameterSeriesDataSource);
            Workspace.Remove(parameterSeriesDataSource);

            RemoveParameterFromTree(parameterSeriesDataSource);

            // Removing the last parameter deletes the whole chart. The display-name refresh and
            // the Remove event are then skipped.
            if (ParametersChartDataSource.IsEmpty())
            {
                ParentInvestigationView.DeleteInvestigationViewChart(ID);
                return;
            }

            RaisePropertyChanged(nameof(DisplayName));

            RaiseChartAddRemoveParameterEvent(new AddRemoveParameterArgs()
            {
                Action = AddRemoveParameterActionType.Remove,
                ParameterDataSource = parameterSeriesDataSource
            });
        }

        /// <summary>
        /// Import/export per feeder yields two names, one for each direction. Quantities not listed
        /// yield an empty list.
        /// </summary>
        public List<String> CreateDisplayNameForSingleParameter(MeasurementParameterDataSource paramDataSource)
        {
            // Each name comes from the private overload that takes a quantity and uses that
            // quantity's description instead of the parameter's own. For example, an
            // ApparentPowerImpAndExpPerFeeder parameter yields two strings that differ only in the
            // quantity text, IE_Imp then IE_Exp. ApperentPower maps to IE_Exp alone.
            List<String> paramDisplayNames = new List<string>();
            switch (paramDataSource.Quantity)
            {
                case QuantityType.ApparentPowerImpAndExpPerFeeder:
                    paramDisplayNames.Add(CreateDisplayNameForSingleParameter(paramDataSource, QuantityEnum.IE_Imp));
                    paramDisplayNames.Add(CreateDisplayNameForSingleParameter(paramDataSource, QuantityEnum.IE_Exp));
                    break;
                case QuantityType.ActiveReactivePower:
                    paramDisplayNames.Add(CreateDisplayNameForSingleParameter(paramDataSource, QuantityEnum.PQ));
                    break;
                case QuantityType.ApperentPower:
                    paramDisplayNames.Add(CreateDisplayNameForSingleParameter(paramDataSource, QuantityEnum.IE_Exp));
                    break;
                case QuantityType.PF:
                    paramDisplayNames.Add(CreateDisplayNameForSingleParameter(paramDataSource, QuantityEnum.PF));
                    break;
                case QuantityType.PowerFactorDisplayMode:
                    paramDisplayNames.Add(CreateDisplayNameForSingleParameter(paramDataSource, QuantityEnum.TPF));
                    break;
                case QuantityType.RMS:
                    paramDisplayNames.Add(CreateDisplayNameForSingleParameter(paramDataSource, QuantityEnum.RMS));
                    break;
            }
            return paramDisplayNames;
        }
        /// <summary>
        /// The base cleanup runs first. Afterwards this class's own data-source-to-node map and the
        /// Workspace list are emptied.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            _dataSourceToParameterTreeItemMap.Clear();
            Workspace.Clear();
        }

        /// <summary>
        /// Only four resolutions produce a non-zero expected length. Any other resolution, or no
        /// selected resolution at all, passes 0 to the service. The final argument passed is always
        /// false here.
        /// </summary>
        protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
        {
            var contentLength = 0;

            if (this._parentInvestigationViewVM.SelectedResolution.HasValue)
            {
                if (this._parentInvestigationViewVM.SelectedResolution.Value == IntervalSynchronized.SumAll ||
                    this._parentInvestigationViewVM.SelectedResolution.Value == IntervalSynchronized.PQA ||
                    this._parentInvestigationViewVM.SelectedResolution.Value == IntervalSynchronized.MSAR ||
                    this._parentInvestigationViewVM.SelectedResolution.Value == IntervalSynchronized.EN50160)
                {
                    // The division result is cast to int, which truncates toward zero. For
                    // example, a 1000 s range at a 600 s interval gives 1.67, which is stored as
                    // 1.
                    var optionalSyncIntervalObj = new SyncInterval(this._parentInvestigationViewVM.SelectedResolution.Value);
                    // Sets the expected point count for the fixed-interval resolutions. For
                    // example, a one-day range of 86400 s at a 600 s interval gives 144. For any
                    // other resolution the count stays 0.
                    contentLength = (int)((this._parentInvestigationViewVM.ViewDataSource.EndTime - this._parentInvestigationViewVM.ViewDataSource.StartTime).TotalSeconds / optionalSyncIntervalObj.TimeIntervalInSec);
                }

            }

            // The current query's cancellation token is passed so that a newer query can cancel
            // this one.
            return await _investigationService.GetInvestigationViewChartMeasurementDataAsync(ParametersChartDataSource, _currentQueryCancellationTokenSource.Token, contentLength, false);
        }
        /// <summary>
        /// Walks the reply one server at a time. Each server entry holds one container per
        /// component ID. A server-level failure is handled first, and only a server with OK status
        /// has its component entries read.
        /// </summary>
        protected override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data)
        {
            // Declared once outside the loop and reused as the out target for every failed server.
            HashSet<Guid> allComponentIDsInDataSource;
            foreach (var serverAndData in data)
            {
                // A failed server marks every parameter of every component known for that server,
                // not just the components present in the reply.
                if (serverAndData.Status != PQZStatus.OK)
                {
                    //chart status/statusMessage will be updated on parent
                    if (_chartDataSource.TryGetServerComponents(serverAndData.Key, out allComponentIDsInDataSource))
                    {
                        foreach (var compID in allComponentIDsInDataSource)
                        {
                            ComponentParametersContainer seriesContainer;
                            // Component IDs with no parameter container in this chart are skipped
                            // without error.
                            if (ParametersChartDataSource.TryGetParameterContainer(compID, out seriesContainer))
                            {
                                OnGetError(serverAndData, seriesContainer);
                            }
                        }
                    }
                    // The failed server's own component entries are never read, even if some of
                    // them carry data.
                    continue;
                }

                // Components in the reply that are not in this chart are ignored.
                foreach (var compData in serverAndData.Configuration)
                {
                    ComponentParametersContainer seriesContainer;
                    if (ParametersChartDataSource.TryGetParameterContainer(compData.Key, out seriesContainer))
                    {
                        // A component with OK status gets a full point update. Any other status
                        // goes to OnGetErrorPerComponent, which only sets statuses.
                        if (compData.Status == PQZStatus.OK)
                        {
                            UpdateComponent(seriesContainer, compData);
                        }
                        else
                        {
                            OnGetErrorPerComponent(seriesContainer, compData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Per-component failures only set the status. Previously loaded data is left in place.
        /// </summary>
        protected virtual void OnGetErrorPerComponent(ComponentParametersContainer seriesContainer,
            ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            foreach (var paramDataSource in seriesContainer.GetParameterDataSourceList())
            {
                paramDataSource.Status = compData.Status;
            }
        }

        /// <summary>
        /// Applies the server's status to every parameter of one component. This method and
        /// OnGetErrorPerComponent are both virtual, so a derived chart can change how failures
        /// appear.
        /// </summary>
        protected virtual void OnGetError(ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> serverAndData, ComponentParametersContainer seriesContainer)
        {
            foreach (var paramDataSource in seriesContainer.GetParameterDataSourceList())
            {
                paramDataSource.Status = serverAndData.Status;
                // A server error clears the parameter data as well as setting its status, so stale
                // points from an earlier query are not shown.
                paramDataSource.Data.Clear();
            }
        }

        /// <summary>
        /// Converts one component's reply into series points. Each parameter's Quantity decides
        /// which stored quantities are looked up and how many point lists go to AssignData. A
        /// quantity without a case in the switch leaves that data source untouched.
        /// </summary>
        protected virtual void UpdateComponent(ComponentParametersContainer seriesContainer,
            ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            // When validation fails, the parameter statuses and data have already been set inside
            // ValidateData.
            if (!ValidateData(seriesContainer, compData, out ComponentMeasurementParametersData measurementData))
            {
                return;
            }

            // The time axis is synchronized from the first valid component before any series is
            // filled.
            UpdateTimeSyncObject(measurementData);

            //for each parameter in series container, update series points
            foreach (var paramsDataSource in seriesContainer.GetParameterDataSourceList())
            {
                // Parameters whose data is not SeriesData are skipped and keep their earlier
                // status and points.
                var seriesData = paramsDataSource.Data as SeriesData;
                if (seriesData == null)
                    continue;

                // Receives the status and points for the single-series cases. GetPoints returns a
                // null list whenever the status is not OK.
                Tuple<PQZStatus, List<Point>> resultSeriesPoints;

                switch (paramsDataSource.Quantity)
                {
                    case QuantityType.ApparentPowerImpAndExpPerFeeder:
                        // Both lookups run before any status is decided, so each list is available
                        // as a fallback for the other.
                        var ImpPoints = GetPoints(measurementData, paramsDataSource.Parameter,
                            QuantityEnum.IE_Imp);
                        var ExpPoints = GetPoints(measurementData, paramsDataSource.Parameter,
                            QuantityEnum.IE_Exp);

                        var pointsImp = ImpPoints.Item2;
                        var pointsExp = ExpPoints.Item2;

                        // The status is first set to OK and then settled by the checks below.
                        paramsDataSource.Status = PQZStatus.OK;
                        // If one of import and export fails, the other one's points are reused for
                        // both, so the series still has two point lists.
                        if (ImpPoints.Item1 == PQZStatus.OK && ExpPoints.Item1 != PQZStatus.OK)
                        {
                            // For example, with import OK and export NoDataFound, the export list
                            // becomes the import list. The next check then falls through to the
                            // else branch, and the status stays OK.
                            pointsExp = ImpPoints.Item2;
                        }
                        // The status becomes a failure only when both import and export fail. It
                        // then takes the export status.
                        if (ImpPoints.Item1 != PQZStatus.OK && ExpPoints.Item1 == PQZStatus.OK)
                        {
                            pointsImp = ExpPoints.Item2;
                        }
                        else if (ImpPoints.Item1 != PQZStatus.OK && ExpPoints.Item1 != PQZStatus.OK)
                        {
                            paramsDataSource.Status = ExpPoints.Item1;
                        }
                        else
                        {
                            paramsDataSource.Status = PQZStatus.OK;
                        }
                        ((SeriesData)paramsDataSource.Data).AssignData(pointsImp, pointsExp, false);
                        // The nominal is read from the import quantity and is shared by both
                        // series.
                        seriesData.Nominal = GetNominal(measurementData, paramsDataSource.Parameter, QuantityEnum.IE_Imp);

                        break;

                    case QuantityType.ActiveReactivePower:
                        resultSeriesPoints = GetPoints(measurementData, paramsDataSource.Parameter,
                            QuantityEnum.PQ);

                        // The status comes straight from the single lookup. AssignData receives
                        // null as the second list because this quantity has only one series.
                        paramsDataSource.Status = resultSeriesPoints.Item1;
                        var points3 = resultSeriesPoints.Item2;

                        ((SeriesData)paramsDataSource.Data).AssignData(points3, null, false);
                        // seriesData and paramsDataSource.Data refer to the same object, so the
                        // nominal set here belongs to the series just assigned.
                        seriesData.Nominal = GetNominal(measurementData, paramsDataSource.Parameter, QuantityEnum.PQ);
                        break;

                    case QuantityType.PowerFactorDisplayMode:
                        resultSeriesPoints = GetPoints(measurementData, paramsDataSource.Parameter,
                            QuantityEnum.TPF);

                        // Power factor display mode reads the TPF quantity. In native-meter mode,
                        // GetPoints may also change the parameter's group before the lookup.
                        paramsDataSource.Status = resultSeriesPoints.Item1;
                        var points8 = resultSeriesPoints.Item2;

                        ((SeriesData)paramsDataSource.Data).AssignData(points8, null, false);
                        seriesData.Nominal = GetNominal(measurementData, paramsDataSource.Parameter, QuantityEnum.TPF);

                        break;
                    // This mirrors the import/export handling and also fetches PQ points. The
                    // status fails only when import, export and PQ all fail.
                    case QuantityType.IEImpORIEExpPerFeeder:
                        // Three lookups run, and all three lists are passed to AssignData together
                        // with the constant 2000.
                        var PointsImp = GetPoints(measurementData, paramsDataSource.Parameter,
                            QuantityEnum.IE_Imp);
                        var PointsExp = GetPoints(measurementData, paramsDataSource.Parameter,
                            QuantityEnum.IE_Exp);
                        var PointsPQ = GetPoints(measurementData, paramsDataSource.Parameter,
                            QuantityEnum.PQ);

                        var pointsImpValues = PointsImp.Item2;
                        var pointsExpValues = PointsExp.Item2;
                        var pointsPQValues = PointsPQ.Item2;

                        // For example, if import and export both fail while PQ succeeds, neither
                        // list is replaced and both stay null. The else branch then sets OK, so
                        // only the PQ list carries points.
                        paramsDataSource.Status = PQZStatus.OK;
                        if (PointsImp.Item1 == PQZStatus.OK && PointsExp.Item1 != PQZStatus.OK)
                        {
                            pointsExpValues = PointsImp.Item2;
                        }
                        if (PointsImp.Item1 != PQZStatus.OK && PointsExp.Item1 == PQZStatus.OK)
                        {
                            pointsImpValues = PointsExp.Item2;
                        }
                        else if (PointsImp.Item1 != PQZStatus.OK && PointsExp.Item1 != PQZStatus.OK && PointsPQ.Item1 != PQZStatus.OK)
                        {
                            paramsDataSource.Status = PointsExp.Item1;
                        }
                        else
                        {
                            paramsDataSource.Status = PQZStatus.OK;
                        }
                        ((SeriesData)paramsDataSource.Data).AssignData(pointsImpValues, pointsExpValues, false, 2000, pointsPQValues);
                        // As in the import/export case, the nominal is read from the import
                        // quantity whichever lists were filled.
                        seriesData.Nominal = GetNominal(measurementData, paramsDataSource.Parameter, QuantityEnum.IE_Imp);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns false whenever the data cannot be drawn. In most false cases every parameter of
        /// the component gets a status and cleared data, and any exception thrown while checking
        /// also yields false.
        /// </summary>
        protected virtual bool ValidateData(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData, out ComponentMeasurementParametersData measurementData)
        {
            // Starts valid and can only switch to false. The checks are not chained, so several of
            // them may run in turn, and the last one to set statuses decides what the parameters
            // show.
            bool isDataValid = true;
            measurementData = null;

            try
            {
                var allParamsDataSources = seriesContainer.GetParameterDataSourceList();
                if (compData == null)
                {
                    foreach (var paramsDataSource in allParamsDataSources)
                    {
                        paramsDataSource.Status = PQZStatus.NoDataFound;
                        paramsDataSource.Data.Clear();
                    }
                    isDataValid = false;
                }

                // When compData is null, reading its Status here throws. The catch below turns
                // that into a false result, and the NoDataFound statuses set above remain.
                if (compData.Status != PQZStatus.OK)
                {
                    foreach (var paramsDataSource in allParamsDataSources)
                    {
                        paramsDataSource.Status = compData.Status;
                        paramsDataSource.Data.Clear();
                    }
                    isDataValid = false;
                }

                // When Configuration is null, the cast below also yields null. The Failure branch
                // then runs next, and its status replaces the NoDataFound set here.
                if (compData.Configuration == null)
                {
                    foreach (var paramsDataSource in allParamsDataSources)
                    {
                        paramsDataSource.Status = PQZStatus.NoDataFound;
                        paramsDataSource.Data.Clear();
                    }
                    isDataValid = false;
                }

                measurementData = compData.Configuration as ComponentMeasurementParametersData;
                if (measurementData == null)
                {
                    foreach (var paramsDataSource in allParamsDataSources)
                    {
                        paramsDataSource.Status = PQZStatus.Failure;
                        paramsDataSource.Data.Clear();
                    }
                    isDataValid = false;
                }
                else if (measurementData.MeasurementContainer == null || (measurementData.MeasurementContainer.Count > 0 && measurementData.MeasurementContainer.GetAllMeasurementsParameterAndValues().All(x => x.Status == PQZStatus.FailedToDecompressData)))
                {
                    // A missing container, or a non-empty one where every measurement failed to
                    // decompress, returns false without touching the parameters' statuses or data.
                    isDataValid = false;
                }
                else if (measurementData.MeasurementContainer != null && measurementData.MeasurementContainer.Count > 0)
                {
                    // When every measurement is EmptyData, the parameters are marked and cleared,
                    // but the data still counts as valid. UpdateComponent therefore still runs.
                    if (measurementData.MeasurementContainer.GetAllMeasurementsParameterAndValues().All(x => x.Status == PQZStatus.EmptyData))
                    {
                        foreach (var paramsDataSource in allParamsDataSources)
                        {
                            paramsDataSource.Status = PQZStatus.EmptyData;
                            paramsDataSource.Data.Clear();
                        }
                    }
                }
            }
            catch (Exception)
            {

                isDataValid = false;
            }



            // An existing but empty container passes every check and returns true. UpdateComponent
            // then runs, and each GetPoints lookup reports NoDataFound.
            return isDataValid;
        }

        /// <summary>
        /// The query parameter is a clone with the requested quantity set, so the caller's
        /// parameter is never changed. Lookup misses return NoDataFound, and a non-success entry
        /// returns its own status. In both cases the point list is null.
        /// </summary>
        protected virtual Tuple<PQZStatus, List<Point>> GetPoints(
            ComponentMeasurementParametersData measurementData, MeasurementParameterBase parameter,
            QuantityEnum quantity)
        {
            // The list starts empty, and FillPoints appends to it further down.
            List<Point> pointsRMS = new List<Point>();

            try
            {
                //1.create a measurement parameter
                MeasurementParameterBase queryMeasurementParameter = parameter.Clone() as MeasurementParameterBase;
                // In native-meter power-factor mode, outside Statistics charts, the parameter
                // group may be replaced before lookup. The data is therefore fetched under the
                // group the meter reports.
                if (ChartType != ChartDisplayType.Statistics && FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.NativeMeterDisplay)
                {
                    queryMeasurementParameter = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(queryMeasurementParameter);
                }
                if (queryMeasurementParameter != null)
                {
                    // Only the clone's quantity changes. This lets UpdateComponent look up one
                    // parameter under IE_Imp, IE_Exp and PQ in turn without altering it.
                    queryMeasurementParameter.Quantity = quantity;

                    //2.load data from contaner
                    if (measurementData.MeasurementContainer == null)
                        return new Tuple<PQZStatus, List<Point>>(PQZStatus.NoDataFound, null);

                    MeasurementParameterAndValues parameterAndValues;
                    // The clone, with its quantity set, is the lookup key into the measurement
                    // container.
                    if (!measurementData.MeasurementContainer.TryGetValue(queryMeasurementParameter, out parameterAndValues))
                    {
                        return new Tuple<PQZStatus, List<Point>>(PQZStatus.NoDataFound, null);
                    }

                    if (parameterAndValues.Status != PQZStatus.OK)
                        return new Tuple<PQZStatus, List<Point>>(parameterAndValues.Status, null);

                    Group Group;
                    // A standard parameter's own group decides the stored value type read below.
                    if (queryMeasurementParameter is StandardMeasurementParameter spar)
                    {
                        Group = spar.Group;
                    }
                    else
                    {
                        // Non-standard parameters are read with the RMS group's value type.
                        Group = Group.RMS;
                    }
                    List<BaseDataValue<float>> baseValuesRMS;

                    // Byte-typed groups are widened to float and tagged UInt8Extended, so
                    // FillPoints can handle every group as float.
                    if (MeasurementParameterFactory.GetTypeFromGroup(Group) == FENROBEXType.UINT1)
                    {
                        // Each byte is copied into a float that keeps its status. For example, a
                        // stored 200 becomes 200f tagged UInt8Extended.
                        var uInt8ValueRMS = measurementData.MeasurementContainer.GetMeasurementValues<byte>(queryMeasurementParameter);
                        baseValuesRMS = new List<BaseDataValue<float>>();
                        for (var i = 0; i < uInt8ValueRMS.Count; i++)
                        {
                            float valueRMS = uInt8ValueRMS[i].Value;
                            baseValuesRMS.Add(new BaseDataValue<float>(valueRMS, FENROBEXType.UInt8Extended, uInt8ValueRMS[i].Status));
                        }
                    }
                    else
                    {
                        // Every other group is read as float values directly.
                        baseValuesRMS = measurementData.MeasurementContainer.GetMeasurementValues<float>(queryMeasurementParameter);
                    }

                    // One timestamp list serves every quantity of this component, so every series
                    // gets points at the same instants.
                    var timeContainerRMS = measurementData.DataTimeStamps;

                    // An entry that exists but holds no values is reported as EmptyData. This
                    // differs from a missing entry, which is reported as NoDataFound.
                    if (baseValuesRMS == null || baseValuesRMS.Count == 0)
                        return new Tuple<PQZStatus, List<Point>>(PQZStatus.EmptyData, null);

                    // FillPoints appends through the ref parameter. The list instance created at
                    // the top is the one returned.
                    FillPoints(ref pointsRMS, baseValuesRMS, timeContainerRMS);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown.
                UILoggerUtils.LogException(ex);
            }
            return new Tuple<PQZStatus, List<Point>>(PQZStatus.OK, pointsRMS);
        }

        /// <summary>
        /// One point is produced per timestamp, so baseValues must hold at least as many entries as
        /// timeContainer. Null values, infinities and connection-failure values become NaN points
        /// that keep their timestamp and status.
        /// </summary>
        protected static void FillPoints(ref List<Point> points, List<BaseDataValue<float>> baseValues, List<DateTime> timeContainer)
        {
            // For example, the values 1.5, +Infinity and 2.0 with three timestamps produce the
            // points 1.5, NaN and 2.0. Each point keeps its value's status and its matching
            // timestamp.
            for (int i = 0; i < timeContainer.Count; i++)
            {
                if (baseValues[i] == null || float.IsInfinity(baseValues[i].Value) || baseValues[i].Status == DataValueStatus.ConnectionFailure)
                {
                    // A null value has no status of its own, so its point gets the default
                    // DataValueStatus.
                    Point p = new Point(float.NaN, baseValues[i] != null ? baseValues[i].Status : default(DataValueStatus));
                    p.UtcTimeStamp = timeContainer[i];
                    points.Add(p);
                }
                else
                {
                    Point p = new Point(baseValues[i].Value, baseValues[i].Status);
                    p.UtcTimeStamp = timeContainer[i];
                    points.Add(p);
                }
            }
        }

        /// <summary>
        /// Returns the stored nominal only when it is present, non-zero and not NaN, and 1
        /// otherwise. The result is therefore never 0 or NaN.
        /// </summary>
        protected float GetNominal(ComponentMeasurementParametersData measurementData,
            MeasurementParameterBase parameter,
            QuantityEnum quantity)
        {
            //1.create a measurement parameter
            MeasurementParameterBase queryMeasurementParameter = parameter.Clone() as MeasurementParameterBase;
            // Starts at 1, so every path without a usable stored nominal ends with 1.
            var nominal = 1f;
            if (queryMeasurementParameter != null)
            {
                queryMeasurementParameter.Quantity = quantity;
            }
            //2.load data from contaner
            MeasurementParameterAndValues parameterAndValues;
            if (measurementData.MeasurementContainer != null &&
                measurementData.MeasurementContainer.TryGetValue(queryMeasurementParameter,
                out parameterAndValues))
            {
                // For example, a stored nominal of 230 is returned as 230. A stored 0, a NaN or no
                // value at all gives 1.
                nominal = parameterAndValues.MeasurementParameter.Nominal.HasValue && parameterAndValues.MeasurementParameter.Nominal.Value != 0f && !float.IsNaN(parameterAndValues.MeasurementParameter.Nominal.Value) ? parameterAndValues.MeasurementParameter.Nominal.Value : 1f;
            }
            return nominal;
        }

        /// <summary>
        /// Only the first data with at least two timestamps sets the sync object. Later calls
        /// return early once IsSyncWithData is set, and histograms never sync.
        /// </summary>
        protected virtual void UpdateTimeSyncObject(ComponentMeasurementParametersData measurementData)
        {
            if (TimeSyncObj.IsSyncWithData || ChartType == ChartDisplayType.Histogram)
                return;

            // With fewer than two timestamps no step can be derived, so the sync object stays
            // unset and a later component in the same reply can still set it.
            if (measurementData.DataTimeStamps != null && measurementData.DataTimeStamps.Count > 1)
            {
                TimeSyncObj.IsSyncWithData = true;
                TimeSyncObj.StartTimeOfData = measurementData.DataTimeStamps[0];
                // The step is taken from the first two timestamps, so the data is assumed to be
                // evenly spaced.
                TimeSyncObj.Step = (measurementData.DataTimeStamps[1] - measurementData.DataTimeStamps[0]);
                TimeSyncObj.NumberOfPoints = measurementData.DataTimeStamps.Count;
                // The end time is the start plus step times count. For example, 10 points at a 600
                // s step end 6000 s after the start, one step past the last timestamp.
                TimeSyncObj.EndTimeOfData = TimeSyncObj.StartTimeOfData.AddPQZDateTimeTicks(TimeSyncObj.Step.TicksTelroLor * measurementData.DataTimeStamps.Count);
                // The parent view then adjusts its start and end time to the range just recorded.
                ParentInvestigationView.SetStartAndEndTimeAccordingToData();
            }
        }

        /// <summary>
        /// Each parameter becomes its own chart with a cloned copy of the display settings. The
        /// data source objects themselves are shared, not copied, and each is made visible.
        /// </summary>
        public override IEnumerable<ChartDataSourceBase> SplitToCharts()
        {
            List<ChartDataSourceBase> chartDataSources = new List<ChartDataSourceBase>();

            foreach (var paramDataSource in ParametersChartDataSource.GetAllParameterSeriesDataSourceList())
            {
                paramDataSource.SetIsVisible(true);
                // Each new data source keeps the original chart type and parent view. Its
                // DisplayName is not set here.
                var newParametersChartDataSource = new MeasurementParametersChartDataSource(ParametersChartDataSource.ChartType);
                newParametersChartDataSource.AddDataSourceItem(paramDataSource);
                newParametersChartDataSource.ParentViewDataSource = ParametersChartDataSource.ParentViewDataSource;
                // Cloning lets each split chart change its sorting or display options without
                // affecting the others.
                newParametersChartDataSource.ChartDisplaySettings = (ChartDisplaySettings)ParametersChartDataSource.ChartDisplaySettings.Clone();

                chartDataSources.Add(newParametersChartDataSource);
            }

            return chartDataSources;
        }

        /// <summary>
        /// Adds the specified parameter series data source to the workspace.
        /// </summary>
        public void AddParameterSeriesDataSource(MeasurementParameterDataSource parameterDataSource)
        {
            Workspace.Add(parameterDataSource);
        }

        /// <summary>
        /// Opens the add/remove wizard prefilled with this chart's current selection. A null result
        /// means nothing changed.
        /// </summary>
        protected virtual void AddRemoveInvestigationParameters()
        {
            // The wizard input is built from the parent view's components, time range and
            // resolution, plus this chart's type, its selected parameters per component, the view
            // type and the component names map.
            var addInvestigationDataSource = new Wizard.AddInvestigationDataSource();
            addInvestigationDataSource.SelectedComponents = _chartDataSource.ParentViewDataSource.SelectedComponents;
            addInvestigationDataSource.StartTime = _chartDataSource.ParentViewDataSource.StartTime;
            addInvestigationDataSource.EndTime = _chartDataSource.ParentViewDataSource.EndTime;
            addInvestigationDataSource.Resolution = _chartDataSource.ParentViewDataSource.Resolution;
            addInvestigationDataSource.ChartType = _chartDataSource.ChartType;
            addInvestigationDataSource.SelectedParametersPerComponent = ParametersChartDataSource.GetComponentsWithSelectedParametersContainer();
            addInvestigationDataSource.ViewDisplayType = _parentInvestigationViewVM.ViewDataSource.ViewType;
            addInvestigationDataSource.ComponentsNamesMap = _chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap;
            // Only statistics charts have a range count, so NumOfRanges is copied only when the
            // data source is of that type.
            if (_chartDataSource is StatisticsChartDataSource)
            {
                addInvestigationDataSource.StatisticNumOfRanges = (_chartDataSource as StatisticsChartDataSource).NumOfRanges;
            }
            var newChart = InvestigationDialogController.AddRemoveInvestigationParametersWizardCommand(addInvestigationDataSource);

            if (newChart != null)
            {
                // The new data source takes over this chart's ID, name, parent and settings, and
                // replaces the old one in the parent's container. The workspace and tree are then
                // rebuilt from it.
                newChart.ID = _chartDataSource.ID;
                newChart.DisplayName = _chartDataSource.DisplayName;
                newChart.ParentViewDataSource = _chartDataSource.ParentViewDataSource;
                // Unlike SplitToCharts, the settings object is handed over as the same reference,
                // not a clone, so the current sorting type carries across.
                newChart.ChartDisplaySettings = _chartDataSource.ChartDisplaySettings;

                newChart.ParentViewDataSource.ChartsContainer.Remove(_chartDataSource);
                newChart.ParentViewDataSource.ChartsContainer.Add(newChart);
                // The swap must happen before CreateWorkspace and CreateTree, because both read
                // _chartDataSource to rebuild their content.
                _chartDataSource = newChart;
                CreateWorkspace();
                CreateTree();

                RaisePropertyChanged(nameof(DisplayName));

                RaiseChartOptionsUpdatedEvent(new ChartOptionsEventArgs() { IsChartTitleUpdated = true });
                // If the view's time selection changed, the whole view is re-queried. Otherwise
                // only this chart reloads.
                if (ParentInvestigationView.IsSelectedTimeChanged)
                {
                    ParentInvestigationView.IsQueryRunning = true;
                    ParentInvestigationView.QueryCommand.Execute();
                }
                else
                {
                    GetInvestigationViewChartData(true, true);
                }
            }
        }

        /// <summary>
        /// A user-set display name always wins. Otherwise the name is the chart type plus either
        /// one parameter's full description or a per-component summary.
        /// </summary>
        protected override string CreateDisplayName()
        {
            string displayName = _chartDataSource.DisplayName;

            if (!string.IsNullOrEmpty(displayName))
            {
                return displayName;
            }

            // Without a user-set name, the base text is the chart type's enum description. When
            // there are no components, it is returned alone.
            displayName = EnumHelper.Description(ChartType);

            var compIDs = _chartDataSource.GetAllComponentsIDs();
            if (compIDs == null || compIDs.Count() == 0)
            {
                return displayName;
            }

            // The single-parameter form applies only when there is exactly one component and it
            // holds exactly one parameter.
            ParametersChartDataSource.TryGetParameterContainer(compIDs.ElementAt(0), out ComponentParametersContainer paramContainer);

            // For example, one component holding one channel parameter gives the chart type, a
            // colon and that parameter's full description. One component with two parameters, or
            // any two components, uses the per-component summary instead.
            if (compIDs.Count() == 1 && paramContainer.Count() == 1)
            {
                displayName = displayName + ": " + CreateDisplayNameForSingleParameter(paramContainer);
            }
            else
            {
                displayName = displayName + ": " + CreateDisplayNameForMultiParameters(compIDs);
            }

            return displayName;
        }

        /// <summary>
        /// Only the first parameter of the first non-empty collection is described, checked in the
        /// order channel, feeder, custom.
        /// </summary>
        private string CreateDisplayNameForSingleParameter(ComponentParametersContainer paramContainer)
        {
            var result = string.Empty;

            // The channel, feeder and custom forms differ mainly in their middle part. Channels
            // add a channel name, feeders add a phase and possibly a feeder name, and custom
            // parameters resolve their group name by parsing or translation.
            if (paramContainer.ChannelsParams.Count > 0)
            {
                KeyValuePair<ChannelMeasurementParameter, MeasurementParameterDataSource>
                    pair =
                        paramContainer.ChannelsParams
                            .First();
                ChannelMeasurementParameter parameter = pair.Key;
                MeasurementParameterDataSource dataSource = pair.Value;
                result += EnumHelper.Description(parameter.Group);
                result = result + " " + dataSource.GetChannelNameOrSetDefault();
                if (dataSource.ChannelType != null)
                {
                    if (dataSource.ChannelType.Value == ChannelTypeEnum.Voltage)
                    {
                        result = result + " " + VOLTAGE;
                    }
                    else if (dataSource.ChannelType.Value == ChannelTypeEnum.Current)
                    {
                        result = result + " " + CURRENT;
                    }
                }

                // A single harmonic number takes precedence over a range. A range is shown only
                // when both bounds are set, as in Harmonic 2-40.
                if (parameter.HarmonicNum.HasValue)
                {
                    result = result + " " + HARMONIC + " " + parameter.HarmonicNum.Value.ToString();
                }
                else if (parameter.MinimumHarmonicNum.HasValue)
                {
                    if (parameter.MaximumHarmonicNum.HasValue)
                    {
                        result = result + " " + HARMONIC + " " +
                                 parameter.MinimumHarmonicNum.Value.ToString() + "-" +
                                 parameter.MaximumHarmonicNum.Value.ToString();
                    }
                }
                result = result + " (" + EnumHelper.Description(parameter.CalcultionBase) + ")";
                result = result + " " + EnumHelper.Description(dataSource.Quantity);
                // For example, a channel parameter with harmonic 5 reads: group, channel name,
                // Voltage, Harmonic 5, the calculation base in brackets, the quantity, then a
                // colon and the component name.
                result = result + ": " + GetComponentName(paramContainer.ServerURL, paramContainer.ComponentID);
            }
            else if (paramContainer.NetworkFeedersParams.Count > 0)
            {
                KeyValuePair<NetworkFeederMeasurementParameter, MeasurementParameterDataSource> pair =
                    paramContainer.NetworkFeedersParams
                        .First();
                NetworkFeederMeasurementParameter parameter = pair.Key;
                MeasurementParameterDataSource dataSource = pair.Value;

                result += EnumHelper.Description(parameter.Group);
                // A NotAvailable phase adds no phase text. Its phase type is still read below to
                // choose between the Voltage and Current words.
                if (parameter.Phase != PhaseMeasurementEnum.NotAvailable)
                {
                    result = result + " " + EnumHelper.Description(parameter.Phase);
                }
                PhaseTypeEnum phaseType = AttributeHelper.GetType<PhaseTypeEnum>(parameter.Phase);

                if (phaseType == PhaseTypeEnum.Voltage)
                {
                    result = result + " " + VOLTAGE;
                }
                else if (phaseType == PhaseTypeEnum.Current)
                {
                    result = result + " " + CURRENT;
                }
                if (parameter.HarmonicNum.HasValue)
                {
                    result = result + " " + HARMONIC + " " + parameter.HarmonicNum.Value.ToString();
                }
                else if (parameter.MinimumHarmonicNum.HasValue)
                {
                    if (parameter.MaximumHarmonicNum.HasValue)
                    {
                        result = result + " " + HARMONIC + " " +
                                 parameter.MinimumHarmonicNum.Value.ToString() + "-" +
                                 parameter.MaximumHarmonicNum.Value.ToString();
                    }
                }
                result = result + " (" + EnumHelper.Description(parameter.CalcultionBase) + ")";
                result = result + " " + EnumHelper.Description(dataSource.Quantity);
                // The feeder and custom forms put a comma before the component name, while the
                // channel form above uses a colon.
                result = result + ", " + GetComponentName(paramContainer.ServerURL, paramContainer.ComponentID);
                bool isMultiFeeder = false;
                SystemElectricalMap map;
                this._chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.SystemElectricalMapPerComponent
                    .TryGetValue(
                        dataSource.ComponentID, 
                        out map);
                // The feeder name is appended only when the component's electrical map has more
                // than one feeder.
                if (map != null && map.FeedersCount > 1)
                {
                    isMultiFeeder = true;
                }
                if (isMultiFeeder)
                {
                    result = result + " - " + dataSource.GetFeederNameOrSetDefault();
                }
            }
            else if (paramContainer.CustomParams.Count > 0)
            {
                KeyValuePair<CustomMeasurementParameter, MeasurementParameterDataSource> pair =
                    paramContainer.CustomParams
                        .First();
                CustomMeasurementParameter parameter = pair.Key;
                MeasurementParameterDataSource dataSource = pair.Value;

                string groupString = parameter.GetGroupName();
                // Group names that parse as a Group enum use its description. Any other name is
                // passed through the translator.
                if (Enum.TryParse(groupString, out Group group))
                {
                    result += EnumHelper.Description(group);
                }
                else
                {
                    result += TranslationManager.Instance.Translate(groupString, null).ToString();
                }

                if (parameter.HarmonicNum.HasValue)
                {
                    // Interpolating the nullable harmonic number prints its value, for example
                    // Harmonic 7.
                    result = $"{result} {HARMONIC} {parameter.HarmonicNum}";
                }
                else if (parameter.MinimumHarmonicNum.HasValue && parameter.MaximumHarmonicNum.HasValue)
                {
                    result = $"{result} {HARMONIC} {parameter.MinimumHarmonicNum}-{parameter.MaximumHarmonicNum}";
                }

                result = $"{result} ({EnumHelper.Description(parameter.CalcultionBase)}) {EnumHelper.Description(dataSource.Quantity)}, {GetComponentName(paramContainer.ServerURL, paramContainer.ComponentID)}";
            }

            return result;
        }

        private string CreateDisplayNameForMultiParameters(IEnumerable<Guid> compIDs)
        {
            var result = string.Empty;
            foreach (var compID in compIDs)
            {
                if (ParametersChartDataSource.TryGetParameterContainer(compID, out ComponentParametersContainer paramContainer))
                {
                    var parameters = paramContainer.GetParameterDataSourceList();
                    // Each component's parameters are summarized by group through
                    // CreateParametersDisplayName before the component name is appended.
                    result += CreateParametersDisplayName(parameters);
                    result = result + ", " + GetComponentName(paramContainer.ServerURL, paramContainer.ComponentID);

                    // With several components, each entry ends with ";", including the last one.
                    if (compIDs.Count() > 1)
                    {
                        // For example, two components give text of the form A, C1;B, C2; with no
                        // space after each semicolon. A single component gets no semicolon.
                        result = result + ";";
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds one segment per parameter group. Each segment names the group and adds Voltage
        /// and/or Current when any parameter in the group has that type, joined by a comma when
        /// both apply. The outer spaces are trimmed.
        /// </summary>
        private string CreateParametersDisplayName(IEnumerable<MeasurementParameterDataSource> parameters)
        {
            var prefix = string.Empty;
            // LINQ GroupBy returns groups in the order their names first appear, so segments
            // follow the order of the parameters passed in.
            foreach (var parameterGroup in parameters.GroupBy(x => x.Parameter.GetGroupName()))
            {
                string parameterGroupName = parameterGroup.Key;
                if (Enum.TryParse(parameterGroupName, out Group group))
                {
                    prefix = prefix + " " + EnumHelper.Description(group);
                }
                else
                {
                    prefix = prefix + " " + TranslationManager.Instance.Translate(parameterGroupName, null).ToString();
                }

                bool isVoltage = false;
                bool isCurrent = false;
                // The flags start false for each group and can only turn true. One voltage and one
                // current parameter in the same group therefore produce both words.
                foreach (var parameterDataSource in parameterGroup)
                {
                    GetParameterVoltageOrCurrent(ref isVoltage, ref isCurrent, parameterDataSource);
                }

                // For example, a group with both kinds yields its name followed by Voltage, a
                // comma and Current. A group with only current parameters yields its name followed
                // by Current.
                if (isVoltage)
                {
                    prefix = prefix + " " + VOLTAGE;
                    if (isCurrent)
                        prefix += ",";
                }
                if (isCurrent)
                {
                    prefix = prefix + " " + CURRENT;
                }

                prefix += " ";
            }
            // Trimming removes the leading space of the first segment and the trailing space of
            // the last. The spaces between segments are kept as built.
            prefix = prefix.TrimStart();
            prefix = prefix.TrimEnd();
            return prefix;
        }

        /// <summary>
        /// Custom parameters, and channel parameters without a channel type, set neither flag. The
        /// flags are passed by ref so the caller can collect them across a whole group.
        /// </summary>
        private void GetParameterVoltageOrCurrent(ref bool isVoltage, ref bool isCurrent,
            MeasurementParameterDataSource parameterDataSource)
        {
            if (parameterDataSource.Parameter is ChannelMeasurementParameter)
            {
                if (parameterDataSource.ChannelType != null)
                {
                    if (parameterDataSource.ChannelType.Value == ChannelTypeEnum.Voltage)
                    {
                        isVoltage = true;
                    }
                    else if (parameterDataSource.ChannelType.Value == ChannelTypeEnum.Current)
                    {
                        isCurrent = true;
                    }
                }
            }
            else if (parameterDataSource.Parameter is NetworkFeederMeasurementParameter)
            {
                // For a feeder parameter, voltage or current is decided by the PhaseTypeEnum that
                // AttributeHelper.GetType returns for its phase value.
                var phaseType =
                    AttributeHelper.GetType<PhaseTypeEnum>(((NetworkFeederMeasurementParameter)
                        parameterDataSource.Parameter).Phase);

                if (phaseType == PhaseTypeEnum.Voltage)
                {
                    isVoltage = true;
                }
                else if (phaseType == PhaseTypeEnum.Current)
                {
                    isCurrent = true;
                }
            }
        }

        /// <summary>
        /// OK when every parameter succeeded. Fail when none succeeded, and PartialFail otherwise.
        /// Both failure states show the same message and tooltip.
        /// </summary>
        protected override void UpdateStatusAndStatusMessage()
        {
            // These sequences are lazy, so each Count() and the Except below re-run the filter
            // over the current list.
            IEnumerable<MeasurementParameterDataSource> parameterSeriesDataSourceList = ParametersChartDataSource.GetAllParameterSeriesDataSourceList();
            // Only OK counts as success. EmptyData, NoDataFound and every other status are treated
            // as failures here.
            IEnumerable<MeasurementParameterDataSource> paramsWithoutFailedOrError = parameterSeriesDataSourceList.Where(x => x.Status == PQZStatus.OK);
            // Except also drops duplicates, so a data source listed twice is counted once among
            // the failures.
            IEnumerable<MeasurementParameterDataSource> paramsWithFailedOrError = parameterSeriesDataSourceList.Except(paramsWithoutFailedOrError);

            // A chart with no parameters has no failures, so it reports OK with the data-arrived
            // text.
            if (paramsWithFailedOrError.Count() == 0)
            {
                StatusMessage = DATA_ARRIVED_MSG;
                StatusMessageTooltip = DATA_ARRIVED_MSG;
                Status = ChartDataStatus.OK;
                return;
            }

            // For example, with one failed parameter on one component, the inserted text is the
            // translated word for, a colon, that component's group summary, a dash and the status
            // description.
            var params_Str = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_For", "for") + ": " + BuildErrorMessage(paramsWithFailedOrError);
            var failedMessage = string.Format(FAILED_TO_GET_DATA, params_Str);
            StatusMessage = failedMessage;
            StatusMessageTooltip = FAILED_TO_GET_DATA_TOOLTIP;
            // For example, three parameters with one failed give PartialFail, and three with all
            // failed give Fail.
            if (paramsWithoutFailedOrError == null || paramsWithoutFailedOrError.Count() == 0)
            {
                Status = ChartDataStatus.Fail;
                return;
            }
            Status = ChartDataStatus.PartialFail;
        }

        protected string BuildErrorMessage(IEnumerable<MeasurementParameterDataSource> errorParams)
        {
            // 200 is only the builder's starting capacity. Longer messages grow it as needed.
            var strBuilder = new System.Text.StringBuilder(200);

            // Failed parameters are grouped by component ID. Each group becomes one segment that
            // ends with a space.
            foreach (var paramsGroupedByComponents in errorParams.GroupBy(x => x.ComponentID))
            {
                // The set collapses repeated statuses, and its size decides whether one status is
                // shown or one per parameter.
                var compErrors = new HashSet<PQZStatus>();
                foreach (var item in paramsGroupedByComponents)
                {
                    compErrors.Add(item.Status);
                }

                strBuilder.Append(CreateParametersDisplayName(paramsGroupedByComponents));
                strBuilder.Append(" - ");

                // A component whose failed parameters share one status shows it once. Otherwise
                // every parameter's status is appended in turn, with no separator.
                if (compErrors.Count == 1)
                {
                    strBuilder.Append(EnumHelper.Description(compErrors.First()));
                }
                else
                {
                    // For example, the statuses NoDataFound, NoDataFound and EmptyData give a set
                    // of two. All three descriptions are then appended back to back, so the
                    // repeated one appears twice.
                    foreach (var item in paramsGroupedByComponents)
                    {
                        strBuilder.Append(EnumHelper.Description(item.Status));
                    }
                }

                strBuilder.Append(" ");

            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Builds a summary like CreateDisplayNameForMultiParameters but takes the parameters
        /// directly and looks up each component's server URL. When that lookup fails, the
        /// component's name is left out.
        /// </summary>
        protected string CreateMultipleComponentsInfoString(IEnumerable<MeasurementParameterDataSource> parameters)
        {
            string compsInfo = string.Empty;
            if (parameters.Count() > 0)
            {
                var paramsFilteredByComp = parameters.GroupBy(x => x.ComponentID);
                foreach (var item in paramsFilteredByComp)
                {
                    compsInfo = compsInfo + CreateParametersDisplayName(item);
                    if (_chartDataSource.TryGetServerURL(item.Key, out string serverURL))
                    {
                        compsInfo = compsInfo + ": " + GetComponentName(serverURL, item.Key);
                    }

                    // paramsFilteredByComp is a deferred grouping, so this Count() regroups the
                    // whole parameter list on every pass.
                    if (paramsFilteredByComp.Count() > 1)
                    {
                        compsInfo = compsInfo + ";";
                    }
                }
            }
            return compsInfo;
        }

        /// <summary>
        /// Describes a parameter as it would appear with the given quantity, instead of its own.
        /// </summary>
        private string CreateDisplayNameForSingleParameter(MeasurementParameterDataSource paramDataSource, QuantityEnum quantity)
        {
            var result = string.Empty;

            // The type checks run in channel, feeder, custom order. Any other parameter type
            // yields an empty string.
            if (paramDataSource.Parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter parameter = (ChannelMeasurementParameter)paramDataSource.Parameter;

                result += EnumHelper.Description(parameter.Group);
                result = result + " " + paramDataSource.GetChannelNameOrSetDefault();
                if (paramDataSource.ChannelType != null)
                {
                    if (paramDataSource.ChannelType.Value == ChannelTypeEnum.Voltage)
                    {
                        result = result + " " + VOLTAGE;
                    }
                    else if (paramDataSource.ChannelType.Value == ChannelTypeEnum.Current)
                    {
                        result = result + " " + CURRENT;
                    }
                }

                if (parameter.HarmonicNum.HasValue)
                {
                    result = result + " " + HARMONIC + " " + parameter.HarmonicNum.Value.ToString();
                }
                else if (parameter.MinimumHarmonicNum.HasValue)
                {
                    if (parameter.MaximumHarmonicNum.HasValue)
                    {
                        result = result + " " + HARMONIC + " " +
                                 parameter.MinimumHarmonicNum.Value.ToString() + "-" +
                                 parameter.MaximumHarmonicNum.Value.ToString();
                    }
                }

                result = result + " (" + EnumHelper.Description(parameter.CalcultionBase) + ")";
                // The quantity argument replaces the data source's own Quantity in the text. This
                // is what gives one import/export parameter separate Imp and Exp names.
                result = result + " " + EnumHelper.Description(quantity);
                // Unlike the container-based overload, this channel form puts a comma before the
                // component name.
                result = result + ", " + GetComponentName(paramDataSource.ServerURL, paramDataSource.ComponentID);
            }
            else if (paramDataSource.Parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter parameter = (NetworkFeederMeasurementParameter)paramDataSource.Parameter;


                result += EnumHelper.Description(parameter.Group);

                if (parameter.Phase != PhaseMeasurementEnum.NotAvailable)
                    result = result + " " + EnumHelper.Description(parameter.Phase);

                PhaseTypeEnum phaseType = AttributeHelper.GetType<PhaseTypeEnum>(parameter.Phase);

                if (phaseType == PhaseTypeEnum.Voltage)
                {
                    result = result + " " + VOLTAGE;
                }
                else if (phaseType == PhaseTypeEnum.Current)
                {
                    result = result + " " + CURRENT;
                }

                if (parameter.HarmonicNum.HasValue)
                {
                    result = result + " " + HARMONIC + " " + parameter.HarmonicNum.Value.ToString();
                }
                else if (parameter.MinimumHarmonicNum.HasValue)
                {
                    if (parameter.MaximumHarmonicNum.HasValue)
                    {
                        result = result + " " + HARMONIC + " " +
                                 parameter.MinimumHarmonicNum.Value.ToString() + "-" +
                                 parameter.MaximumHarmonicNum.Value.ToString();
                    }
                }

                result = result + " (" + EnumHelper.Description(parameter.CalcultionBase) + ")";
                result = result + " " + EnumHelper.Description(quantity);
                result = result + ", " + GetComponentName(paramDataSource.ServerURL, paramDataSource.ComponentID);

                // A component with no entry in the electrical map gets no feeder name, the same as
                // a single-feeder component.
                bool isMultiFeeder = false;
                SystemElectricalMap map;
                this._chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.SystemElectricalMapPerComponent
                    .TryGetValue(
                        paramDataSource.ComponentID, 
                        out map);
                if (map != null && map.FeedersCount > 1)
                {
                    isMultiFeeder = true;
                }
                if (isMultiFeeder)
                {
                    result = result + " - " + paramDataSource.GetFeederNameOrSetDefault();
                }
            }
            else if (paramDataSource.Parameter is CustomMeasurementParameter)
            {
                CustomMeasurementParameter parameter = (CustomMeasurementParameter)paramDataSource.Parameter;

                string groupString = parameter.GetGroupName();
                if (Enum.TryParse(groupString, out Group group))
                {
                    result += EnumHelper.Description(group);
                }
                else
                {
                    result += TranslationManager.Instance.Translate(groupString, null).ToString();
                }

                if (parameter.HarmonicNum.HasValue)
                {
                    result = $"{result} {HARMONIC} {parameter.HarmonicNum}";
                }
                else if (parameter.MinimumHarmonicNum.HasValue && parameter.MaximumHarmonicNum.HasValue)
                {
                    result = $"{result} {HARMONIC} {parameter.MinimumHarmonicNum}-{parameter.MaximumHarmonicNum}";
                }

                result = $"{result} ({EnumHelper.Description(parameter.CalcultionBase)}) {EnumHelper.Description(quantity)}, {GetComponentName(paramDataSource.ServerURL, paramDataSource.ComponentID)}";
            }

            return result;
        }

        #region Chart Workspace and Tree



        /// <summary>
        /// The workspace is rebuilt from the data source. Within each component, parameters are
        /// added in channel, feeder, custom order, and each container's multi-feeder flag is
        /// refreshed.
        /// </summary>
        protected override void CreateWorkspace()
        {
            // Clearing first means a null or empty component list leaves Workspace empty instead
            // of holding stale entries.
            Workspace.Clear();
            IEnumerable<Guid> compIDs = _chartDataSource.GetAllComponentsIDs();
            if (compIDs == null || compIDs.Count() == 0)
                return;

            // Parameters from all components are collected before any is added, so Workspace is
            // filled in one pass in component order.
            List<MeasurementParameterDataSource> allParametersDataSource = new List<MeasurementParameterDataSource>();

            foreach (Guid compID in compIDs)
            {
                if (ParametersChartDataSource.TryGetParameterContainer(compID, out ComponentParametersContainer paramContainer))
                {
                    var channelParams = paramContainer.ChannelsParams.Values;
                    if (channelParams != null)
                    {
                        allParametersDataSource.AddRange(channelParams);
                    }

                    var networkParams = paramContainer.NetworkFeedersParams.Values;
                    if (networkParams != null)
                    {
                        allParametersDataSource.AddRange(networkParams);
                    }

                    var customParams = paramContainer.CustomParams.Values;
                    if (customParams != null)
                    {
                        allParametersDataSource.AddRange(customParams);
                    }

                    // The flag is recomputed on every rebuild from the feeder check for this
                    // component.
                    paramContainer.ComponentHasAtLeastTwoFeeders = IsComponentHasAtleastTwoFeeders(paramContainer.ServerURL, paramContainer.ComponentID);
                }
            }

            foreach (var paramDataSource in allParametersDataSource)
            {
                // AddParameterSeriesDataSource only appends to Workspace. Nothing here touches the
                // tree or raises events.
                AddParameterSeriesDataSource(paramDataSource);
            }
        }

        protected override void ClearWorkspace()
        {
            if (Workspace != null)
            {
                Workspace.Clear();
            }

        }

        /// <summary>
        /// Only the first workspace item is counted, so all parameters are assumed to have the same
        /// point count. The result is 0 when the workspace is empty or has no SeriesData.
        /// </summary>
        protected int GetCurrentWorkspacePointsCountPerParameter()
        {
            int pointsCount = 0;
            if (Workspace != null && Workspace.Count > 0)
            {
                // First() is the earliest item added. After CreateWorkspace, that is the first
                // parameter of the first component in channel, feeder, custom order.
                var seriesData = Workspace.First().Data as SeriesData;
                if (seriesData != null && seriesData.Points != null)
                {
                    pointsCount = seriesData.Points.Count;
                }
            }
            return pointsCount;
        }

        protected override void CreateTree()
        {
            // The caches are cleared first because the dictionaries below are filled with Add.
            // Rebuilding without clearing would throw on duplicate component IDs and data sources.
            ClearTreeCachedItems();
            // Components without a parameter container are skipped and get no branch.
            var compIDs = _chartDataSource.GetAllComponentsIDs();
            if (compIDs == null || compIDs.Count() == 0)
                return;

            foreach (var compID in compIDs)
            {
                if (ParametersChartDataSource.TryGetParameterContainer(compID, out ComponentParametersContainer paramContainer))
                {
                    CommonInvestigationTreeViewModel compTreeBranch = BuildComponentTreeBranch(paramContainer);
                    // The branch is recorded by component ID so AddParameterToTree can later merge
                    // new parameters into it instead of creating a second component node.
                    _componentIDToTreeBranchMap.Add(compID, compTreeBranch);
                    ComponentsNodes.Add(compTreeBranch);

                }
            }

        }


        protected override void ClearTreeCachedItems()
        {
            // This class's map is cleared before the base class clears its own caches.
            _dataSourceToParameterTreeItemMap.Clear();
            base.ClearTreeCachedItems();
        }

        #region Tree Insert/Remove parameters

        private void AddParameterToTree(MeasurementParameterDataSource parameterSeriesDataSource)
        {
            // The tree shows only the parameter kinds selected by the sorting type. A parameter
            // whose kind is not displayed is neither inserted nor removed, and the workspace and
            // data source are still updated by the caller.
            if (!CheckIfNeedToInsertRemoveParameter(parameterSeriesDataSource))
                return;

            // The temporary container holds only the new parameter, so the branch built from it
            // has exactly one node per level.
            var parameters = new List<MeasurementParameterDataSource>() { parameterSeriesDataSource };
            var parameterContainer = new ComponentParametersContainer(parameterSeriesDataSource.ServerURL, parameterSeriesDataSource.ComponentID, parameters);

            // A one-parameter branch is built with the same grouping rules as the full tree. Its
            // first child chain is then merged into the existing component branch, if there is
            // one.
            CommonInvestigationTreeViewModel compTreeBranch = BuildComponentTreeBranch(parameterContainer);

            // When the component branch already exists, the new branch's component node is dropped
            // and only its child chain is spliced in. The leaf was registered in
            // _dataSourceToParameterTreeItemMap while the branch was built, so a later removal
            // finds the spliced node.
            CommonInvestigationTreeViewModel tryToGetExistCompTreeBranch;
            if (!_componentIDToTreeBranchMap.TryGetValue(parameterSeriesDataSource.ComponentID, out tryToGetExistCompTreeBranch))
            {
                _componentIDToTreeBranchMap.Add(parameterSeriesDataSource.ComponentID, compTreeBranch);
                ComponentsNodes.Add(compTreeBranch);
            }
            else
            {
                // The branch built above has exactly one path, so its first child carries the
                // whole chain down to the new parameter node.
                FindPlaceToInsertParameterTreeItem(tryToGetExistCompTreeBranch, compTreeBranch.Children.First());
            }
        }

        private void RemoveParameterFromTree(MeasurementParameterDataSource parameterSeriesDataSource)
        {
            // Using the same sorting check as insertion keeps removal in line with what the tree
            // currently shows.
            if (!CheckIfNeedToInsertRemoveParameter(parameterSeriesDataSource))
                return;

            if (_dataSourceToParameterTreeItemMap.TryGetValue(parameterSeriesDataSource,
                out CommonInvestigationTreeViewModel parameterTreeItemVM))
            {
                // The variable named parameter holds the parent of the node being removed, and it
                // moves up one level on each pass.
                var parameter = parameterTreeItemVM.Parent;

                // Climbs from the parameter node, removing it from its parent. Each parent left
                // with no children is removed in turn, so no empty group, channel or harmonic
                // nodes remain.
                while (parameter != null)
                {
                    // For example, take Component > Group > Channel > Param, where Param is the
                    // channel's only child. Param is removed, the emptied Channel is removed from
                    // Group, the emptied Group is removed from Component, and the walk continues
                    // from Component.
                    parameter.Children.Remove(parameterTreeItemVM);
                    if (parameter.Children.Count > 0)
                    {
                        break;
                    }
                    parameterTreeItemVM = parameter;
                    parameter = parameter.Parent;
                }

                // A null parent means the walk removed everything up to the component node. The
                // whole component branch is then dropped from the root list and from the branch
                // map.
                if (parameter == null)
                {
                    ComponentsNodes.Remove(parameterTreeItemVM);
                    _componentIDToTreeBranchMap.Remove(parameterSeriesDataSource.ComponentID);
                }

                // The map entry is removed whether the walk stopped at a non-empty parent or
                // reached the top.
                _dataSourceToParameterTreeItemMap.Remove(parameterSeriesDataSource);
            }
        }

        /// <summary>
        /// Mirrors the switch in BuildComponentTreeBranch. DisplayAll accepts every parameter, and
        /// each other sorting type accepts only its own parameter kind. Any other sorting value
        /// returns false.
        /// </summary>
        private bool CheckIfNeedToInsertRemoveParameter(MeasurementParameterDataSource parameterDataSource)
        {
            bool result = false;

            if (SelectedMeasurementParameterSortingType == MeasurementParameterSortingType.DisplayAll)
            {
                result = true;
            }
            else if (parameterDataSource.Parameter is ChannelMeasurementParameter &&
                     SelectedMeasurementParameterSortingType ==
                     MeasurementParameterSortingType.DisplayPerChannel)
            {
                result = true;
            }
            else if (parameterDataSource.Parameter is NetworkFeederMeasurementParameter &&
                     SelectedMeasurementParameterSortingType ==
                     MeasurementParameterSortingType.DisplayPerNetworkFeeder)
            {
                result = true;
            }
            else if (parameterDataSource.Parameter is CustomMeasurementParameter &&
                     SelectedMeasurementParameterSortingType ==
                     MeasurementParameterSortingType.DisplayCustomParameters)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Walks down the existing tree, matching nodes by GetCode one level at a time. Where no
        /// match exists, or the new chain ends, the rest of the new chain is attached under the
        /// current node. Matching levels are reused, not duplicated.
        /// </summary>
        private void FindPlaceToInsertParameterTreeItem(CommonInvestigationTreeViewModel rootTreeItemVM, CommonInvestigationTreeViewModel parameterTreeItemVM)
        {
            bool isInMapAlready = false;
            CommonInvestigationTreeViewModel parameterInMapTreeItemVM = null;
            foreach (var child in rootTreeItemVM.Children)
            {
                // Only the current node's direct children are compared, so a match is searched one
                // depth level at a time.
                if (child.GetCode() == parameterTreeItemVM.GetCode())
                {
                    isInMapAlready = true;
                    parameterInMapTreeItemVM = child;
                    break;
                }
            }

            // The walk recurses only while a matching node exists and the new chain still has a
            // deeper level. A matching leaf with no children is added as a sibling.
            if (isInMapAlready && parameterTreeItemVM.Children != null && parameterTreeItemVM.Children.Count > 0)
            {
                FindPlaceToInsertParameterTreeItem(parameterInMapTreeItemVM, parameterTreeItemVM.Children.First());
            }
            else
            {
                // The attached node's Parent is set to the current node. The nodes below it keep
                // the parents they got when the new chain was built.
                parameterTreeItemVM.Parent = rootTreeItemVM;
                rootTreeItemVM.Children.Add(parameterTreeItemVM);
            }
        }

        #endregion /Tree Insert/Remove

        #region Tree UI build

        /// <summary>
        /// DisplayAll stacks the channel, feeder and custom subtrees, in that order, under one
        /// component node. A sorting value outside the switch leaves the component node with no
        /// children.
        /// </summary>
        private CommonInvestigationTreeViewModel BuildComponentTreeBranch(ComponentParametersContainer paramsContainer)
        {
            var compName = GetComponentName(paramsContainer.ServerURL, paramsContainer.ComponentID);
            // The component name and image are looked up for every branch built, including the
            // one-parameter branches made by AddParameterToTree.
            var compTreeItem = new InvestigationComponentTreeItemViewModel(paramsContainer.ServerURL, paramsContainer.ComponentID, compName, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, _investigationService, null);
            compTreeItem.ImageSource = _investigationService.GetComponentImage(paramsContainer.ServerURL, paramsContainer.ComponentID);
            switch (SelectedMeasurementParameterSortingType)
            {
                case MeasurementParameterSortingType.DisplayPerChannel:
                    AddChannelParamsToTree(paramsContainer, compTreeItem);
                    break;
                case MeasurementParameterSortingType.DisplayPerNetworkFeeder:
                    AddNetworkParamsToTree(paramsContainer, compTreeItem);
                    break;
                case MeasurementParameterSortingType.DisplayCustomParameters:
                    AddCustomParamsToTree(paramsContainer, compTreeItem);
                    break;
                case MeasurementParameterSortingType.DisplayAll:
                    AddChannelParamsToTree(paramsContainer, compTreeItem);
                    AddNetworkParamsToTree(paramsContainer, compTreeItem);
                    AddCustomParamsToTree(paramsContainer, compTreeItem);
                    break;
            }
            return compTreeItem;
        }

        /// <summary>
        /// Channel parameters are nested as group, channel, then harmonic or calculation base, then
        /// the parameter leaf.
        /// </summary>
        private void AddChannelParamsToTree(ComponentParametersContainer paramsContainer, InvestigationComponentTreeItemViewModel treeItemVM)
        {
            foreach (var paramsGroupByGroup in paramsContainer.ChannelsParams.Values.ToList().GroupBy(x => x.Parameter.GetGroupName()))
            {
                Group group;
                // When the key is not a Group name, TryParse leaves the default Group. The label
                // and the harmonic check then use that default.
                Enum.TryParse(paramsGroupByGroup.Key, out group);

                CommonInvestigationTreeViewModel groupTreeItemVM = new InvestigationValueTreeItem<String>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.Group, paramsGroupByGroup.Key.ToString(), EnumHelper.Description(group), treeItemVM);
                var isHarmonic = AttributeHelper.IsHarmonic(group);
                // Channel nodes are keyed by the channel number and labelled with the first
                // parameter's channel name.
                foreach (var paramsGroupByChannel in paramsGroupByGroup.GroupBy(x => x.Channel.Value))
                {
                    CommonInvestigationTreeViewModel channelTreeItemVM = new InvestigationValueTreeItem<uint>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.Channel, paramsGroupByChannel.Key, paramsGroupByChannel.First().GetChannelNameOrSetDefault(), groupTreeItemVM);
                    if (isHarmonic)
                    {
                        foreach (var groupByHarmonic in paramsGroupByChannel.GroupBy(x => x.Parameter.HarmonicNum))
                        {
                            CreateChannelHarmonicTreeItems(paramsContainer, channelTreeItemVM, groupByHarmonic);
                        }
                    }
                    else
                    {
                        // The calculation-base grouping decides whether a base level is needed
                        // under this channel.
                        var groupByCalcBase = paramsGroupByChannel.GroupBy(x => x.Parameter.CalcultionBase);

                        // The calculation-base level is skipped only when every parameter in the
                        // channel shares a single base and that base is PQP. In that case the
                        // parameters attach directly to the channel node. Any other mix gets one
                        // calculation-base node per base.
                        if (groupByCalcBase.Count() == 1 && groupByCalcBase.First().Key == CalculationBase.PQP)
                        {
                            foreach (var param in groupByCalcBase.First())
                            {
                                bool isCheckable = EnableParametersCheckUncheckFeature;
                                IsCheckSettings isCheckSettings = isCheckable ? new IsCheckSettings(isCheckable, isCheckable) : null;
                                CommonInvestigationTreeViewModel paramTreeItemVM = new ParameterTreeItemViewmodel(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, param, EnumHelper.Description(param.Quantity), channelTreeItemVM, this, isCheckSettings);
                                // Dictionary.Add throws if the same data source is mapped twice.
                                // Each data source must therefore appear only once across the tree
                                // being built.
                                _dataSourceToParameterTreeItemMap.Add(param, paramTreeItemVM);
                                channelTreeItemVM.Children.Add(paramTreeItemVM);
                            }
                        }
                        else
                        {
                            foreach (var paramsGroupByCalcBase in paramsGroupByChannel.GroupBy(x => x.Parameter.CalcultionBase))
                            {
                                // CreateCalcBaseTreeItem builds the base node, fills it with
                                // leaves and registers them. Attaching the node is left to the
                                // caller.
                                CommonInvestigationTreeViewModel paramTreeItemVM = CreateCalcBaseTreeItem(channelTreeItemVM, paramsContainer, paramsGroupByCalcBase);
                                channelTreeItemVM.Children.Add(paramTreeItemVM);
                            }
                        }
                    }
                    // Each node is attached to its parent only after its own children have been
                    // filled.
                    groupTreeItemVM.Children.Add(channelTreeItemVM);
                }
                treeItemVM.Children.Add(groupTreeItemVM);
            }
        }

        /// <summary>
        /// Called once for each harmonic-number grouping within one channel.
        /// </summary>
        private void CreateChannelHarmonicTreeItems(ComponentParametersContainer paramsContainer, CommonInvestigationTreeViewModel channelTreeItemVM, IGrouping<int?, MeasurementParameterDataSource> groupOfParamsByHarmonic)
        {
            CommonInvestigationTreeViewModel harmonicTreeItemVM;
            // Parameters without a single harmonic number get one harmonic node each. The label is
            // the min-max range, or an empty suffix when either bound is missing.
            if (!groupOfParamsByHarmonic.Key.HasValue)
            {
                // One harmonic node and one calculation-base node are created per parameter, and
                // here the base node is created even for PQP. Two parameters with the same range
                // therefore get two separate harmonic nodes.
                foreach (var param in groupOfParamsByHarmonic)
                {
                    string harmonicStr = string.Empty;
                    if (param.Parameter.MinimumHarmonicNum.HasValue && param.Parameter.MaximumHarmonicNum.HasValue)
                    {
                        // For example, a parameter with minimum 2 and maximum 40 gets 2-40 as both
                        // the node key and the label suffix.
                        harmonicStr = param.Parameter.MinimumHarmonicNum.Value.ToString() + "-" + param.Parameter.MaximumHarmonicNum.Value.ToString();
                    }

                    harmonicTreeItemVM = new InvestigationValueTreeItem<string>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.Harmonic, harmonicStr, HARMONIC + " " + harmonicStr, channelTreeItemVM);
                    CommonInvestigationTreeViewModel calcBaseTreeItemVM = new InvestigationValueTreeItem<CalculationBase>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.CalcBase, param.Parameter.CalcultionBase, EnumHelper.Description(param.Parameter.CalcultionBase), harmonicTreeItemVM);
                    bool isCheckable = EnableParametersCheckUncheckFeature;
                    IsCheckSettings isCheckSettings = isCheckable ? new IsCheckSettings(isCheckable, isCheckable) : null;
                    CommonInvestigationTreeViewModel paramTreeItemVM = new ParameterTreeItemViewmodel(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, param, EnumHelper.Description(param.Quantity), calcBaseTreeItemVM, this, isCheckSettings);
                    _dataSourceToParameterTreeItemMap.Add(param, paramTreeItemVM);
                    calcBaseTreeItemVM.Children.Add(paramTreeItemVM);
                    harmonicTreeItemVM.Children.Add(calcBaseTreeItemVM);
                    channelTreeItemVM.Children.Add(harmonicTreeItemVM);
                }
            }
            else
            {
                // All parameters that share this harmonic number share one harmonic node.
                harmonicTreeItemVM = new InvestigationValueTreeItem<int>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.Harmonic, groupOfParamsByHarmonic.Key.Value, HARMONIC + " " + groupOfParamsByHarmonic.Key.Value.ToString(), channelTreeItemVM);
                var calcBaseGroupedOfParamsTreeItemVM =
                    groupOfParamsByHarmonic.GroupBy(x => x.Parameter.CalcultionBase);
                // As in the channel branch, a harmonic holding only PQP parameters gets its
                // parameters as direct children, with no calculation-base node in between.
                if (calcBaseGroupedOfParamsTreeItemVM.Count() == 1 && calcBaseGroupedOfParamsTreeItemVM.First().Key == CalculationBase.PQP)
                {
                    foreach (var param in calcBaseGroupedOfParamsTreeItemVM.First())
                    {
                        bool isCheckable = EnableParametersCheckUncheckFeature;
                        IsCheckSettings isCheckSettings = isCheckable ? new IsCheckSettings(isCheckable, isCheckable) : null;
                        CommonInvestigationTreeViewModel paramTreeItemVM = new ParameterTreeItemViewmodel(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, param, EnumHelper.Description(param.Quantity), harmonicTreeItemVM, this, isCheckSettings);
                        _dataSourceToParameterTreeItemMap.Add(param, paramTreeItemVM);
                        harmonicTreeItemVM.Children.Add(paramTreeItemVM);
                    }
                    channelTreeItemVM.Children.Add(harmonicTreeItemVM);
                    return;
                }
                foreach (var paramsGroupByCalcBase in calcBaseGroupedOfParamsTreeItemVM)
                {
                    CommonInvestigationTreeViewModel paramTreeItemVM = CreateCalcBaseTreeItem(harmonicTreeItemVM, paramsContainer, paramsGroupByCalcBase);
                    harmonicTreeItemVM.Children.Add(paramTreeItemVM);
                }
                channelTreeItemVM.Children.Add(harmonicTreeItemVM);
            }
        }

        /// <summary>
        /// Feeder parameters are nested as optional feeder, group, phase, then harmonic or
        /// calculation base, then the leaf. The method is virtual, so a derived chart can replace
        /// this layout.
        /// </summary>
        protected virtual void AddNetworkParamsToTree(ComponentParametersContainer paramsContainer, InvestigationComponentTreeItemViewModel treeItemVM)
        {
            foreach (var paramsGroupByFeeder in paramsContainer.NetworkFeedersParams.Values.ToList().GroupBy(x => x.Feeder))
            {
                // feederTreeItemVM starts as the component node and is replaced only when a feeder
                // level is added.
                CommonInvestigationTreeViewModel feederTreeItemVM = treeItemVM;
                // A separate feeder node is created only when the component has at least two
                // feeders. Otherwise the group nodes hang directly under the component node, so
                // tree depth depends on the feeder count.
                if (IsComponentHasAtleastTwoFeeders(paramsContainer.ServerURL, paramsContainer.ComponentID))
                {

                    // Feeder nodes are keyed by the feeder value's text and labelled with the
                    // first parameter's feeder name.
                    feederTreeItemVM = new InvestigationValueTreeItem<String>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.NetworkFeeder, paramsGroupByFeeder.Key.ToString(), paramsGroupByFeeder.First().GetFeederNameOrSetDefault(), treeItemVM);
                    treeItemVM.Children.Add(feederTreeItemVM);

                }
                foreach (var paramsGroupByGroup in paramsGroupByFeeder.GroupBy(x => x.Parameter.GetGroupName()))
                {
                    Group group;
                    Enum.TryParse(paramsGroupByGroup.Key, out group);
                    CommonInvestigationTreeViewModel groupTreeItemVM = new InvestigationValueTreeItem<String>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.Group, paramsGroupByGroup.Key.ToString(), EnumHelper.Description(group), feederTreeItemVM);
                    var isHarmonic = AttributeHelper.IsHarmonic(group);
                    // The cast requires every entry in NetworkFeedersParams to hold a
                    // NetworkFeederMeasurementParameter.
                    foreach (var paramsGroupByPhase in paramsGroupByGroup.GroupBy(x => ((NetworkFeederMeasurementParameter)x.Parameter).Phase))
                    {
                        CommonInvestigationTreeViewModel phaseTreeItemVM = new InvestigationValueTreeItem<PhaseMeasurementEnum>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.Phase, paramsGroupByPhase.Key, EnumHelper.Description(paramsGroupByPhase.Key), groupTreeItemVM);
                        if (isHarmonic)
                        {
                            foreach (var groupByHarmonic in paramsGroupByPhase.GroupBy(x => x.Parameter.HarmonicNum))
                            {
                                CreateNetworkFeederHarmonicTreeItems(paramsContainer, phaseTreeItemVM, groupByHarmonic);
                            }
                        }
                        else
                        {
                            var groupByCalcBase = paramsGroupByPhase.GroupBy(x => x.Parameter.CalcultionBase);

                            // This is the same PQP shortcut as in the channel branch. A phase
                            // holding only PQP parameters gets its leaves as direct children.
                            if (groupByCalcBase.Count() == 1 && groupByCalcBase.First().Key == CalculationBase.PQP)
                            {
                                foreach (var param in groupByCalcBase.First())
                                {
                                    bool isCheckable = EnableParametersCheckUncheckFeature;
                                    IsCheckSettings isCheckSettings = isCheckable ? new IsCheckSettings(isCheckable, isCheckable) : null;
                                    CommonInvestigationTreeViewModel paramTreeItemVM = new ParameterTreeItemViewmodel(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, param, EnumHelper.Description(param.Quantity), phaseTreeItemVM, this, isCheckSettings);
                                    _dataSourceToParameterTreeItemMap.Add(param, paramTreeItemVM);
                                    phaseTreeItemVM.Children.Add(paramTreeItemVM);
                                }
                            }
                            else
                            {
                                foreach (var paramsGroupByCalcBase in paramsGroupByPhase.GroupBy(x => x.Parameter.CalcultionBase))
                                {
                                    CommonInvestigationTreeViewModel paramTreeItemVM = CreateCalcBaseTreeItem(phaseTreeItemVM, paramsContainer, paramsGroupByCalcBase);
                                    phaseTreeItemVM.Children.Add(paramTreeItemVM);
                                }
                            }
                        }
                        groupTreeItemVM.Children.Add(phaseTreeItemVM);
                    }
                    feederTreeItemVM.Children.Add(groupTreeItemVM);
                }
            }
        }

        /// <summary>
        /// The feeder version of the harmonic builder. In the range case it adds a calculation-base
        /// node only for non-PQP parameters, unlike the channel version.
        /// </summary>
        private void CreateNetworkFeederHarmonicTreeItems(ComponentParametersContainer paramsContainer, CommonInvestigationTreeViewModel phaseTreeItemVM, IGrouping<int?, MeasurementParameterDataSource> groupOfParamsByHarmonic)
        {
            CommonInvestigationTreeViewModel harmonicTreeItemVM;

            if (!groupOfParamsByHarmonic.Key.HasValue)
            {
                foreach (var param in groupOfParamsByHarmonic)
                {
                    string harmonicStr = string.Empty;
                    if (param.Parameter.MinimumHarmonicNum.HasValue && param.Parameter.MaximumHarmonicNum.HasValue)
                    {
                        harmonicStr = param.Parameter.MinimumHarmonicNum.Value.ToString() + "-" + param.Parameter.MaximumHarmonicNum.Value.ToString();
                    }

                    harmonicTreeItemVM = new InvestigationValueTreeItem<string>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.Harmonic, harmonicStr, "Harmonic " + harmonicStr, phaseTreeItemVM);

                    CommonInvestigationTreeViewModel parentForParam = harmonicTreeItemVM;
                    // Here the calculation-base node is added only for non-PQP parameters. PQP
                    // parameters sit directly under their harmonic node.
                    if (param.Parameter.CalcultionBase != CalculationBase.PQP)
                    {
                        parentForParam = new InvestigationValueTreeItem<CalculationBase>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.CalcBase, param.Parameter.CalcultionBase, EnumHelper.Description(param.Parameter.CalcultionBase), harmonicTreeItemVM);
                        harmonicTreeItemVM.Children.Add(parentForParam);
                    }
                    bool isCheckable = EnableParametersCheckUncheckFeature;
                    IsCheckSettings isCheckSettings = isCheckable ? new IsCheckSettings(isCheckable, isCheckable) : null;
                    CommonInvestigationTreeViewModel paramTreeItemVM = new ParameterTreeItemViewmodel(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, param, EnumHelper.Description(param.Quantity), parentForParam, this, isCheckSettings);
                    _dataSourceToParameterTreeItemMap.Add(param, paramTreeItemVM);
                    parentForParam.Children.Add(paramTreeItemVM);
                    // The harmonic node is attached once per parameter, after its own child is in
                    // place.
                    phaseTreeItemVM.Children.Add(harmonicTreeItemVM);
                }
            }
            else
            {
                harmonicTreeItemVM = new InvestigationValueTreeItem<int>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.Harmonic, groupOfParamsByHarmonic.Key.Value, HARMONIC + " " + groupOfParamsByHarmonic.Key.Value.ToString(), phaseTreeItemVM);
                var calcBaseGroupedOfParamsTreeItemVM =
                    groupOfParamsByHarmonic.GroupBy(x => x.Parameter.CalcultionBase);
                if (calcBaseGroupedOfParamsTreeItemVM.Count() == 1 && calcBaseGroupedOfParamsTreeItemVM.First().Key == CalculationBase.PQP)
                {
                    foreach (var param in calcBaseGroupedOfParamsTreeItemVM.First())
                    {
                        bool isCheckable = EnableParametersCheckUncheckFeature;
                        IsCheckSettings isCheckSettings = isCheckable ? new IsCheckSettings(isCheckable, isCheckable) : null;
                        CommonInvestigationTreeViewModel paramTreeItemVM = new ParameterTreeItemViewmodel(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, param, EnumHelper.Description(param.Quantity), harmonicTreeItemVM, this, isCheckSettings);
                        _dataSourceToParameterTreeItemMap.Add(param, paramTreeItemVM);
                        harmonicTreeItemVM.Children.Add(paramTreeItemVM);
                    }
                }
                else
                {
                    foreach (var paramsGroupByCalcBase in calcBaseGroupedOfParamsTreeItemVM)
                    {
                        CommonInvestigationTreeViewModel paramTreeItemVM = CreateCalcBaseTreeItem(harmonicTreeItemVM, paramsContainer, paramsGroupByCalcBase);
                        harmonicTreeItemVM.Children.Add(paramTreeItemVM);
                    }
                }
                phaseTreeItemVM.Children.Add(harmonicTreeItemVM);
            }
        }

        /// <summary>
        /// Custom parameters have no channel or phase level: group, then harmonic or calculation
        /// base, then the leaf. The group label always goes through the translator, even when the
        /// name matches a Group value.
        /// </summary>
        private void AddCustomParamsToTree(ComponentParametersContainer paramsContainer, InvestigationComponentTreeItemViewModel treeItemVM)
        {
            foreach (var paramsGroupByGroup in paramsContainer.CustomParams.Values.ToList().GroupBy(x => x.Parameter.GetGroupName()))
            {
                var groupString = TranslationManager.Instance.Translate(paramsGroupByGroup.Key, null).ToString();
                CommonInvestigationTreeViewModel groupTreeItemVM =
                    new InvestigationValueTreeItem<string>(
                        paramsContainer.ServerURL, 
                        paramsContainer.ComponentID, 
                        this.ParametersChartDataSource.ID, 
                        this.ParametersChartDataSource.ParentViewDataSource.ID, 
                        InvestigationTreeItemType.Group,
                        paramsGroupByGroup.Key, 
                        groupString, 
                        treeItemVM);

                // Parameters are split by whether they have a harmonic number. Both sets go under
                // the same group node, harmonic nodes first.
                List<MeasurementParameterDataSource> paramsWithoutHarmoncis = new List<MeasurementParameterDataSource>();
                foreach (var item in paramsGroupByGroup)
                {
                    if (!item.Parameter.HarmonicNum.HasValue)
                    {
                        paramsWithoutHarmoncis.Add(item);
                    }
                }
                // The Except above leaves only parameters that have a HarmonicNum, so every group
                // passed here has a key value.
                foreach (var groupByHarmonic in paramsGroupByGroup.Except(paramsWithoutHarmoncis).GroupBy(x => x.Parameter.HarmonicNum))
                {
                    CreateCustomHarmonicTreeItems(paramsContainer, groupTreeItemVM, groupByHarmonic);
                }
                // Parameters with no harmonic number are grouped only by calculation base under
                // the group node. A calculation-base node is always created here, even for a lone
                // PQP base.
                foreach (var paramsGroupByCalcBase in paramsWithoutHarmoncis.GroupBy(x => x.Parameter.CalcultionBase))
                {
                    CommonInvestigationTreeViewModel paramTreeItemVM = CreateCalcBaseTreeItem(groupTreeItemVM, paramsContainer, paramsGroupByCalcBase);
                    groupTreeItemVM.Children.Add(paramTreeItemVM);
                }
                treeItemVM.Children.Add(groupTreeItemVM);
            }
        }

        /// <summary>
        /// Same layout as the feeder harmonic builder, but attached under a custom group node
        /// instead of a phase node.
        /// </summary>
        private void CreateCustomHarmonicTreeItems(ComponentParametersContainer paramsContainer, CommonInvestigationTreeViewModel groupTreeItemVM, IGrouping<int?, MeasurementParameterDataSource> groupOfParamsByHarmonic)
        {
            CommonInvestigationTreeViewModel harmonicTreeItemVM;

            if (!groupOfParamsByHarmonic.Key.HasValue)
            {
                foreach (var param in groupOfParamsByHarmonic)
                {
                    string harmonicStr = string.Empty;
                    if (param.Parameter.MinimumHarmonicNum.HasValue && param.Parameter.MaximumHarmonicNum.HasValue)
                    {
                        harmonicStr = param.Parameter.MinimumHarmonicNum.Value.ToString() + "-" + param.Parameter.MaximumHarmonicNum.Value.ToString();
                    }

                    harmonicTreeItemVM = new InvestigationValueTreeItem<string>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.Harmonic, harmonicStr, "Harmonic " + harmonicStr, groupTreeItemVM);

                    CommonInvestigationTreeViewModel parentForParam = harmonicTreeItemVM;
                    if (param.Parameter.CalcultionBase != CalculationBase.PQP)
                    {
                        parentForParam = new InvestigationValueTreeItem<CalculationBase>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.CalcBase, param.Parameter.CalcultionBase, EnumHelper.Description(param.Parameter.CalcultionBase), harmonicTreeItemVM);
                        harmonicTreeItemVM.Children.Add(parentForParam);
                    }
                    bool isCheckable = EnableParametersCheckUncheckFeature;
                    IsCheckSettings isCheckSettings = isCheckable ? new IsCheckSettings(isCheckable, isCheckable) : null;
                    CommonInvestigationTreeViewModel paramTreeItemVM = new ParameterTreeItemViewmodel(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, param, EnumHelper.Description(param.Quantity), parentForParam, this, isCheckSettings);
                    _dataSourceToParameterTreeItemMap.Add(param, paramTreeItemVM);
                    parentForParam.Children.Add(paramTreeItemVM);
                    groupTreeItemVM.Children.Add(harmonicTreeItemVM);
                }
            }
            else
            {
                harmonicTreeItemVM = new InvestigationValueTreeItem<int>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.Harmonic, groupOfParamsByHarmonic.Key.Value, "Harmonic " + groupOfParamsByHarmonic.Key.Value.ToString(), groupTreeItemVM);
                var calcBaseGroupedOfParamsTreeItemVM =
                    groupOfParamsByHarmonic.GroupBy(x => x.Parameter.CalcultionBase);
                if (calcBaseGroupedOfParamsTreeItemVM.Count() == 1 && calcBaseGroupedOfParamsTreeItemVM.First().Key == CalculationBase.PQP)
                {
                    foreach (var param in calcBaseGroupedOfParamsTreeItemVM.First())
                    {
                        bool isCheckable = EnableParametersCheckUncheckFeature;
                        IsCheckSettings isCheckSettings = isCheckable ? new IsCheckSettings(isCheckable, isCheckable) : null;
                        CommonInvestigationTreeViewModel paramTreeItemVM = new ParameterTreeItemViewmodel(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, param, EnumHelper.Description(param.Quantity), harmonicTreeItemVM, this, isCheckSettings);
                        _dataSourceToParameterTreeItemMap.Add(param, paramTreeItemVM);
                        harmonicTreeItemVM.Children.Add(paramTreeItemVM);
                    }
                }
                else
                {
                    foreach (var paramsGroupByCalcBase in calcBaseGroupedOfParamsTreeItemVM)
                    {
                        CommonInvestigationTreeViewModel paramTreeItemVM = CreateCalcBaseTreeItem(harmonicTreeItemVM, paramsContainer, paramsGroupByCalcBase);
                        harmonicTreeItemVM.Children.Add(paramTreeItemVM);
                    }
                }
                groupTreeItemVM.Children.Add(harmonicTreeItemVM);
            }
        }

        /// <summary>
        /// Every parameter in the grouping becomes a checkable or plain leaf under one new node,
        /// and each leaf is added to _dataSourceToParameterTreeItemMap. The returned node has its
        /// Parent set but is not yet in that parent's Children.
        /// </summary>
        private CommonInvestigationTreeViewModel CreateCalcBaseTreeItem(CommonInvestigationTreeViewModel parent, ComponentParametersContainer paramsContainer, IGrouping<CalculationBase, MeasurementParameterDataSource> groupOfParamsByCalcBase)
        {
            CommonInvestigationTreeViewModel calcBaseTreeItemVM = new InvestigationValueTreeItem<CalculationBase>(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, InvestigationTreeItemType.CalcBase, groupOfParamsByCalcBase.Key, EnumHelper.Description(groupOfParamsByCalcBase.Key), parent);

            foreach (var param in groupOfParamsByCalcBase)
            {
                bool isCheckable = EnableParametersCheckUncheckFeature;
                IsCheckSettings isCheckSettings = isCheckable ? new IsCheckSettings(isCheckable, isCheckable) : null;
                CommonInvestigationTreeViewModel paramTreeItemVM = new ParameterTreeItemViewmodel(paramsContainer.ServerURL, paramsContainer.ComponentID, this.ParametersChartDataSource.ID, this.ParametersChartDataSource.ParentViewDataSource.ID, param, EnumHelper.Description(param.Quantity), calcBaseTreeItemVM, this, isCheckSettings);
                _dataSourceToParameterTreeItemMap.Add(param, paramTreeItemVM);
                calcBaseTreeItemVM.Children.Add(paramTreeItemVM);
            }

            return calcBaseTreeItemVM;
        }

        #endregion /Tree UI build
        #endregion /Chart Workspace and Tree

        #region Chart Data

        /// <summary>
        /// Called from AddParameter and RemoveParameter only after the data source, Workspace and
        /// tree already reflect the change.
        /// </summary>
        private void RaiseChartAddRemoveParameterEvent(AddRemoveParameterArgs addRemoveParameterArgs)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var e = ChartAddRemoveParameterEvent;
            e?.Invoke(addRemoveParameterArgs);
        }

        #endregion /Chart Data

        #endregion /Methods


    }
}

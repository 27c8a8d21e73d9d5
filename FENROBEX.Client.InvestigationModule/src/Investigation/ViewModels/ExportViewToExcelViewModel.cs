/*
 * Runs a dialog that exports the current view layout to an Excel (.xlsx) workbook kept in memory,
 * then lets the user open it from a temp file or save it through a save dialog. The ExportState
 * value drives the dialog: each assignment reconfigures the button captions, button visibility and
 * status text, and raises change notifications for them. Export first moves to Processing. It may
 * then clone the view's trend charts and reload their data at a chosen resolution through the
 * investigation service, before running the Excel export on a background task that writes into the
 * shared MemoryStream. Close disposes that stream and the cancellation source and then raises
 * RequestClose, so opening or saving must happen before Close.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// Dialog view model whose three buttons (left, middle, right) change meaning with ExportState;
    /// the host view listens to RequestClose and can check CanClose before closing.
    /// </summary>
    public class ExportViewToExcelViewModel : NotificationObject, ICloseViewModel
    {
        #region Fields
        private ExportDataState _state;
        private IViewLayoutProvider _viewLayoutProvider;
        /// <summary>
        /// Export output buffer: DoExport fills it, and OpenFile and SaveFile copy it out after
        /// rewinding. Close disposes it and sets it to null.
        /// </summary>
        MemoryStream _stream;
        IInvestigationService _investigationService;
        /// <summary>
        /// Its token is passed to each chart data request; Cancel triggers it while Processing, and
        /// Close disposes it and sets it to null.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Target point count behind the Automatic resolution and the list of offered resolutions;
        /// a one-hour view gives 3600 s / 10,000,000 = 0.00036 s per point.
        /// </summary>
        private readonly int WISHED_NUMBER_OF_POINTS = 10000000;
        /// <summary>
        /// Sentinel entry in the resolution list meaning "keep the view's own data";
        /// GetTrendsDataAccordingTrendOptions returns null instead of reloading when it is
        /// selected.
        /// </summary>
        private readonly string VIEW_RESOLUTION_VALUE = "view";
        private readonly string VIEW_RESOLUTION_DESCRIPTION = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ExportViewToExcel_Description_ViewResolution", "View");
        /// <summary>
        /// Starts as Resolution, and the setter ignores null, so GetTrendsDataAccordingTrendOptions
        /// can read .Value without a null check.
        /// </summary>
        private TrendOptionType? _trendOptionType = TrendOptionType.Resolution;

        #endregion

        #region Ctor

        /// <summary>
        /// The layout provider is stored before InitData runs, because entering BeforeStart reads
        /// its ViewDataSource to decide whether trend options are enabled.
        /// </summary>
        public ExportViewToExcelViewModel(IViewLayoutProvider viewLayoutProvider)
        {
            _viewLayoutProvider = viewLayoutProvider;

            var locator = ServiceLocator.Current;
            _investigationService = locator.GetInstance<IInvestigationService>();

            LeftButtonCommand = new DelegateCommand(InvokeLeftCommand);
            RightButtonCommand = new DelegateCommand(InvokeRightCommand);
            MiddleCommand = new DelegateCommand(InvokeMiddleCommand);

            _stream = new MemoryStream();
            _cancellationTokenSource = new CancellationTokenSource();

            InitData();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Trend options
        /// </summary>

        public int WishedNumberOfPoints { get; set; } = 1;
        /// <summary>
        /// Used only by GetTrendResolutionInSeconds for the Time option, where it divides or
        /// multiplies the base unit depending on the unit chosen.
        /// </summary>
        public decimal NumberOfSamples { get; set; } = 1;

        /// <summary>
        /// Recomputed on entering BeforeStart and forced false in Processing; its change
        /// notification comes from SetExportDataAccordingToState, not from this property.
        /// </summary>
        public bool IsTrendOptionsEnabled { get; set; }

        public TrendOptionType? SelectedTrendOptionType
        {
            get
            {
                return _trendOptionType;
            }
            set
            {

                // A null from the binding is ignored, so the previous option stays selected.
                if (value.HasValue)
                {
                    _trendOptionType = value.Value;
                }
            }
        }

        /// <summary>
        /// A new collection is built on each read. Each entry's Value is the enum name, so
        /// GetTrendsDataAccordingTrendOptions can parse it back with Enum.TryParse, and the "view"
        /// sentinel is appended after the interval entries.
        /// </summary>
        public ObservableCollection<ValueAndDescription<string>> AvaliableResolutions
        {
            get
            {
                ObservableCollection<ValueAndDescription<string>> avaliableResolutions = new ObservableCollection<ValueAndDescription<string>>();
                foreach (IntervalSynchronized intervalSynchronized in GetAvailableResolutions())
                {
                    var valueAndDescription = new ValueAndDescription<string>();
                    valueAndDescription.Value = intervalSynchronized.ToString();
                    valueAndDescription.Description = EnumHelper.Description(intervalSynchronized);

                    avaliableResolutions.Add(valueAndDescription);
                }

                var avaliableViewResolution = new ValueAndDescription<string>();
                avaliableViewResolution.Value = VIEW_RESOLUTION_VALUE;
                avaliableViewResolution.Description = VIEW_RESOLUTION_DESCRIPTION;

                avaliableResolutions.Add(avaliableViewResolution);

                return avaliableResolutions;
            }
        }

        /// <summary>
        /// Holds either an IntervalSynchronized name or VIEW_RESOLUTION_VALUE; entering BeforeStart
        /// resets it to the view value.
        /// </summary>
        public string SelectedResolution { get; set; }

        public IEnumerable<ValueAndDescription> AvaliableSamplesResolutionTypes
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<ExportSamplesResolutionType>();
            }
        }

        public ExportSamplesResolutionType SelectedSamplesResolutionType { get; set; }

        /// <summary>
        /// Every assignment, including one with the same value, reruns
        /// SetExportDataAccordingToState before the notification, so buttons and text always match
        /// the new state.
        /// </summary>
        public ExportDataState ExportState
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
                SetExportDataAccordingToState();
                RaisePropertyChanged("ExportState");
            }
        }

        /// <summary>
        /// Status text for the user: set per state, or to an exception message when writing the
        /// file fails.
        /// </summary>
        public string StateDescription { get; set; }


        /// <summary>
        /// Buttons content
        /// </summary>
        public String LeftButtonCaption { get; set; }
        public String RightButtonCaption { get; set; }
        public String MiddleButtonCaption { get; set; }
        /// <summary>
        /// Left opens the exported file, Middle exports or saves depending on state, and Right
        /// cancels or closes.
        /// </summary>
        public System.Windows.Input.ICommand LeftButtonCommand { get; set; }
        public System.Windows.Input.ICommand RightButtonCommand { get; set; }
        public System.Windows.Input.ICommand MiddleCommand { get; set; }
        public bool LeftButtonVisibility { get; set; }
        public bool RightButtonVisibility { get; set; }
        public bool MiddleButtonVisibility { get; set; }

        #endregion

        #region public members
        public event EventHandler RequestClose;

        /// <summary>
        /// Closing is refused only while an export is Processing; every other state, including
        /// unknown values, allows it.
        /// </summary>
        public bool CanClose
        {
            get
            {
                switch (ExportState)
                {
                    case ExportDataState.Processing:
                        return false;
                    case ExportDataState.BeforeStart:
                    case ExportDataState.Successful:
                    case ExportDataState.Failed:
                    case ExportDataState.CanceledByUser:
                        return true;
                    default:
                        break;
                }

                return true;
            }
        }

        /// <summary>
        /// While Processing, the token is canceled and the state becomes CanceledByUser before the
        /// dialog closes. A dialog already in CanceledByUser matches the default case, so this call
        /// does nothing there.
        /// </summary>
        public void Cancel()
        {
            switch (ExportState)
            {
                case ExportDataState.Processing:
                    _cancellationTokenSource.Cancel();
                    ExportState = ExportDataState.CanceledByUser;
                    Close();
                    break;
                case ExportDataState.BeforeStart:
                case ExportDataState.Successful:
                case ExportDataState.Failed:
                    Close();
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region private members

        private void InitData()
        {
            ExportState = ExportDataState.BeforeStart;
        }

        /// <summary>
        /// Maps each state to captions, visibility and status text, and throws
        /// NotSupportedException for an unlisted state. Processing changes only the right caption
        /// and the middle button, so left and right visibility keep the BeforeStart values. All
        /// touched properties are then announced in one RaisePropertyChanged call.
        /// </summary>
        private void SetExportDataAccordingToState()
        {
            switch (ExportState)
            {
                case ExportDataState.BeforeStart:
                    SelectedResolution = VIEW_RESOLUTION_VALUE;
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");
                    MiddleButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_Export_Caption", "Export");
                    RightButtonVisibility = true;
                    MiddleButtonVisibility = true;
                    LeftButtonVisibility = false;
                    // Trend options are offered only when the view holds at least one trend chart,
                    // since only trend charts are reloaded at another resolution.
                    IsTrendOptionsEnabled = IsAtleastOneTrendChartExistsInView();
                    break;
                case ExportDataState.Processing:
                    StateDescription = TranslationManager.Instance.TranslateOrSetDefault("Common_Export_Exporting", "Exporting...");
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");
                    MiddleButtonVisibility = false;
                    IsTrendOptionsEnabled = false;
                    break;
                case ExportDataState.Failed:
                    // Failed shows the generic CommonError description, not the exception that
                    // caused it.
                    StateDescription = EnumHelper.Description(PQZStatus.CommonError);
                    LeftButtonVisibility = false;
                    RightButtonVisibility = true;
                    MiddleButtonVisibility = false;
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                    break;
                case ExportDataState.Successful:
                    StateDescription = TranslationManager.Instance.TranslateOrSetDefault("Common_OpenOrSaveFileCaption", "Open or save file");

                    LeftButtonVisibility = true;
                    RightButtonVisibility = true;
                    MiddleButtonVisibility = true;
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                    LeftButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_OpenCaption", "Open");
                    MiddleButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_SaveButtonCaption", "Save");
                    break;
                case ExportDataState.CanceledByUser:
                    StateDescription = TranslationManager.Instance.TranslateOrSetDefault("Common_OperationCancelledCaption", "Operation is cancelled");
                    LeftButtonVisibility = false;
                    MiddleButtonVisibility = false;
                    RightButtonVisibility = true;
                    RightButtonCaption = TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                    break;
                default:
                  throw new NotSupportedException(ExportState.ToString());
            }
            RaisePropertyChanged(nameof(LeftButtonCaption), nameof(LeftButtonVisibility)
            , nameof(RightButtonCaption)
            , nameof(RightButtonVisibility)
            , nameof(MiddleButtonCaption)
            , nameof(MiddleButtonVisibility)
            , nameof(StateDescription)
            , nameof(IsTrendOptionsEnabled));
        }

        private void InvokeLeftCommand()
        {
            OpenFile();
        }
        /// <summary>
        /// Writes the buffer to a new GUID-named .xlsx file in the temp folder and opens it through
        /// the shell with Process.Start, then closes the dialog. CreateNew fails if the name
        /// already exists, and any exception leaves the dialog open with the message shown.
        /// </summary>
        private void OpenFile()
        {
            var tempPathLocation = Path.GetTempPath();
            try
            {
                string fileFullPath = Path.Combine(tempPathLocation, Guid.NewGuid().ToString() + ".xlsx");
                using (System.IO.FileStream fileStream = new System.IO.FileStream(fileFullPath, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write))
                {
                    // The export leaves the position at the end of the data, and CopyTo copies
                    // from the current position, so without this rewind the file would be empty.
                    _stream.Position = 0;
                    _stream.CopyTo(fileStream);
                }

                Process.Start(fileFullPath);
                Close();
            }
            catch (Exception ex)
            {
                StateDescription = ex.Message;
            }
        }

        /// <summary>
        /// Before or during export this routes to Cancel, which only closes in BeforeStart. After
        /// export it closes directly.
        /// </summary>
        private void InvokeRightCommand()
        {
            switch (ExportState)
            {
                case ExportDataState.BeforeStart:
                case ExportDataState.Processing:
                    Cancel();
                    break;
                case ExportDataState.CanceledByUser:
                case ExportDataState.Successful:
                case ExportDataState.Failed:
                    Close();
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Disposing and nulling makes a repeated Close skip the disposals. RequestClose is raised
        /// last, and any exception is logged rather than rethrown.
        /// </summary>
        private void Close()
        {
            try
            {
                if (_stream != null)
                {
                    _stream.Dispose();
                    _stream = null;
                }

                if (_cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Dispose();
                    _cancellationTokenSource = null;
                }
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Other states do nothing here, and in those states SetExportDataAccordingToState hides
        /// the middle button.
        /// </summary>
        private void InvokeMiddleCommand()
        {
            switch (ExportState)
            {
                case ExportDataState.BeforeStart:
                    Export();
                    break;
                case ExportDataState.Successful:
                    SaveFile();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This is async void with no awaiting caller, so every exception is caught here and turned
        /// into the Failed state. Processing is set first to hide the middle button and disable
        /// trend options during the work.
        /// </summary>
        private async void Export()
        {
            try
            {
                ExportState = ExportDataState.Processing;

                IEnumerable<MeasurementParametersChartDataSource> trendCharts = await GetTrendsDataAccordingTrendOptions();

                var result = await DoExport(_viewLayoutProvider, trendCharts);

                // Any non-OK export status is shown as CanceledByUser, not Failed.
                ExportState = result == PQZStatus.OK ? ExportDataState.Successful : ExportDataState.CanceledByUser;
            }
            catch
            {
                ExportState = ExportDataState.Failed;
            }
        }

        /// <summary>
        /// Builds the trend charts passed to the exporter. It returns null when the option is
        /// Resolution with the "view" entry. Otherwise it clones every trend chart, applies the
        /// chosen interval and reloads its data through the investigation service one chart at a
        /// time.
        /// </summary>
        private async Task<IEnumerable<MeasurementParametersChartDataSource>> GetTrendsDataAccordingTrendOptions()
        {
            List<MeasurementParametersChartDataSource> trendCharts = null;
            TrendOptionType trendOptionType = _trendOptionType.Value;

            //view
            if (trendOptionType == TrendOptionType.Resolution && SelectedResolution == VIEW_RESOLUTION_VALUE)
            {
                return trendCharts;
            }

            SyncInterval syncInterval = null;
            // Stays 0 unless the WishedNumberOfPoints option is chosen; only then is a point count
            // sent to the service.
            int wishedNumberOfPoints = 0;
            switch (trendOptionType)
            {
                case TrendOptionType.Resolution:
                    IntervalSynchronized selectedIntervalResolution;
                    // If SelectedResolution does not parse, syncInterval stays null and the cloned
                    // charts keep their own resolution.
                    if (Enum.TryParse<IntervalSynchronized>(SelectedResolution, out selectedIntervalResolution))
                    {
                        if (selectedIntervalResolution == IntervalSynchronized.Automatic)
                        {
                            // Automatic spreads the view's span over WISHED_NUMBER_OF_POINTS; a
                            // 24-hour view gives 86400 / 10,000,000 = 0.00864 s.
                            TelroLor.PQZTimeSpan duration = _viewLayoutProvider.ViewDataSource.EndTime - _viewLayoutProvider.ViewDataSource.StartTime;
                            syncInterval = new SyncInterval(duration.TotalSeconds / WISHED_NUMBER_OF_POINTS);
                        }
                        else
                        {
                            syncInterval = new SyncInterval(selectedIntervalResolution);
                        }
                    }
                    break;
                case TrendOptionType.Time:
                    // The interval comes from the chosen unit and NumberOfSamples, as computed by
                    // GetTrendResolutionInSeconds.
                    syncInterval = new SyncInterval(GetTrendResolutionInSeconds());
                    break;
                case TrendOptionType.WishedNumberOfPoints:
                    // For a one-hour view and 1000 wished points, the interval is 3600 / 1000 =
                    // 3.6 s, and 1000 is also passed on to the data request.
                    syncInterval = new SyncInterval((_viewLayoutProvider.ViewDataSource.EndTime - _viewLayoutProvider.ViewDataSource.StartTime).TotalSeconds / WishedNumberOfPoints);
                    wishedNumberOfPoints = WishedNumberOfPoints;
                    break;
                default:
                    break;
            }

            trendCharts = new List<MeasurementParametersChartDataSource>();

            foreach (var chart in _viewLayoutProvider.ViewDataSource.ChartsContainer)
            {
                if (chart.ChartType != ChartDisplayType.Trend)
                {
                    continue;
                }

                // Cloning keeps the view's own charts unchanged. The parent is set to the live
                // view data source for the clone.
                var trendChart = (MeasurementParametersChartDataSource)chart.Clone();
                trendChart.ParentViewDataSource = _viewLayoutProvider.ViewDataSource;

                if (syncInterval != null)
                {
                    trendChart.SetResolution(syncInterval);
                }
                trendCharts.Add(trendChart);
            }

            // Requests run one after another with the shared cancellation token. A non-OK response
            // leaves that chart's cloned data as it was.
            foreach (var chartDS in trendCharts)
            {
                var res = await _investigationService.GetInvestigationViewChartMeasurementDataAsync(chartDS, _cancellationTokenSource.Token, wishedNumberOfPoints);

                if (res.ResponseStatus == PQZStatus.OK)
                {
                    UpdateData(chartDS, res.Response);
                }
            }


            return trendCharts;
        }

        /// <summary>
        /// Converts the chosen unit and NumberOfSamples into seconds per point. Millisecond and
        /// units of one second or longer divide the unit by the count: Millisecond with 2 gives
        /// 0.0005 s, and Minute with 4 gives 15 s. Cycle units multiply one mains cycle by the
        /// count: Cycle_50 with 3 gives 0.06 s. An unlisted unit returns 0.
        /// </summary>
        private float GetTrendResolutionInSeconds()
        {
            float resolutionInSeconds = 0;
            switch (SelectedSamplesResolutionType)
            {
                case ExportSamplesResolutionType.Millisecond:

                    resolutionInSeconds = (float)(0.001 / (double)NumberOfSamples);
                    break;
                case ExportSamplesResolutionType.Cycle_60:
                    resolutionInSeconds = (float)((1d / 60d) * (double)NumberOfSamples);
                    break;
                case ExportSamplesResolutionType.Cycle_50:
                    resolutionInSeconds = (float)((1d / 50d) * (double)NumberOfSamples);
                    break;
                case ExportSamplesResolutionType.Second:
                    resolutionInSeconds = (float)(1d / (double)NumberOfSamples);
                    break;
                case ExportSamplesResolutionType.Minute:
                    resolutionInSeconds = (float)(60d / (double)NumberOfSamples);
                    break;
                case ExportSamplesResolutionType.Hour:
                    resolutionInSeconds = (float)(3600d / (double)NumberOfSamples);
                    break;
                case ExportSamplesResolutionType.Day:
                    resolutionInSeconds = (float)(86400d / (double)NumberOfSamples);
                    break;
                default:
                    break;
            }
            return resolutionInSeconds;
        }

        /// <summary>
        /// Applies a service response to a cloned chart. An item with a failed status marks every
        /// parameter source of its server components with that status and clears their data. An OK
        /// item updates each listed component whose container the chart has.
        /// </summary>
        void UpdateData(MeasurementParametersChartDataSource chartDS, IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data)
        {
            foreach (var item in data)
            {
                HashSet<Guid> componentIds;
                if (item.Status != PQZStatus.OK)
                {
                    if (chartDS.TryGetServerComponents(item.Key, out componentIds))
                    {
                        foreach (var compId in componentIds)
                        {
                            if (chartDS.TryGetParameterContainer(compId, out var parameterContainer))
                            {
                                foreach (var mpds in parameterContainer.GetParameterDataSourceList())
                                {
                                    mpds.Status = item.Status;
                                    mpds.Data.Clear();
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (var compData in item.Configuration)
                    {
                        if (chartDS.TryGetParameterContainer(compData.Key, out var parameterContainer))
                        {
                            UpdateComponent(parameterContainer, compData);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fills each series of one component from its measurement data after ValidateData passes.
        /// Series whose Data is not a SeriesData are skipped.
        /// </summary>
        protected virtual void UpdateComponent(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
        {
            if (!ValidateData(seriesContainer, compData, out ComponentMeasurementParametersData measurementData))
            {
                return;
            }

            foreach (MeasurementParameterDataSource parameterDataSource in seriesContainer.GetParameterDataSourceList())
            {
                SeriesData wrapper = parameterDataSource.Data as SeriesData;

                if (wrapper == null)
                {
                    // Data is not loaded for this series
                    continue;
                }

                // Value series carry P90 as the main line and Avrg as the second line, and each
                // falls back to the other when only one of them loaded.
                switch (parameterDataSource.Quantity)
                {
                    case QuantityType.Value:
                        Tuple<PQZStatus, List<Point>> P90_Points = GetPoints(measurementData: measurementData, parameter: parameterDataSource.Parameter, quantity: QuantityEnum.P90);
                        Tuple<PQZStatus, List<Point>> Avrg_Points = GetPoints(measurementData: measurementData, parameter: parameterDataSource.Parameter, quantity: QuantityEnum.Avrg);

                        List<Point> points = P90_Points.Item2;
                        List<Point> points2nd = Avrg_Points.Item2;
                        parameterDataSource.Status = PQZStatus.OK;

                        // P90 loaded but Avrg did not, so both lines show P90.
                        if (P90_Points.Item1 == PQZStatus.OK && Avrg_Points.Item1 != PQZStatus.OK)
                        {
                            points2nd = P90_Points.Item2;
                        }

                        // If only Avrg loaded, both lines show Avrg, since points2nd already holds
                        // it. If neither loaded, the series takes Avrg's status and is given null
                        // lists.
                        if (P90_Points.Item1 != PQZStatus.OK && Avrg_Points.Item1 == PQZStatus.OK)
                        {
                            points = Avrg_Points.Item2;
                        }
                        else if (P90_Points.Item1 != PQZStatus.OK && Avrg_Points.Item1 != PQZStatus.OK)
                        {
                            parameterDataSource.Status = Avrg_Points.Item1;
                        }
                        else
                        {
                            parameterDataSource.Status = PQZStatus.OK;
                        }

                        wrapper.AssignData(points, points2nd);
                        // The nominal is always read with the P90 quantity, whichever line
                        // actually supplied the points.
                        wrapper.Nominal = GetNominal(measurementData, parameterDataSource.Parameter, QuantityEnum.P90);

                        break;
                    // Measurement and Total series each carry one line, taken from PeekOrDip and
                    // QTOTAL respectively, and take that lookup's status.
                    case QuantityType.Measurement:
                        var tplPoints = GetPoints(measurementData: measurementData, parameter: parameterDataSource.Parameter, quantity: QuantityEnum.PeekOrDip);
                        parameterDataSource.Status = tplPoints.Item1;
                        List<Point> peakOrDipPoints = tplPoints.Item2;
                        wrapper.AssignData(peakOrDipPoints);
                        wrapper.Nominal = GetNominal(measurementData, parameterDataSource.Parameter, QuantityEnum.PeekOrDip);
                        break;
                    case QuantityType.Total:
                        var total_Points = GetPoints(measurementData: measurementData, parameter: parameterDataSource.Parameter, quantity: QuantityEnum.QTOTAL);
                        parameterDataSource.Status = total_Points.Item1;
                        List<Point> totalPoints = total_Points.Item2;
                        wrapper.AssignData(totalPoints);
                        wrapper.Nominal = GetNominal(measurementData, parameterDataSource.Parameter, QuantityEnum.QTOTAL);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// A null compData marks all series INVALID_RESPONSE and returns at once. Otherwise the
        /// checks run in sequence, so a later failing check overwrites an earlier status. A null
        /// Configuration also fails the cast, so it always ends as ProcessingFailed. A non-OK
        /// status with usable data returns false but still outputs measurementData.
        /// </summary>
        protected bool ValidateData(ComponentParametersContainer seriesContainer, ObjectConfigurationContainer<Guid, IComponentData> compData, out ComponentMeasurementParametersData measurementData)
        {
            bool result = true;
            IEnumerable<MeasurementParameterDataSource> parameterDataSourceList = seriesContainer.GetParameterDataSourceList();

            if (compData == null)
            {
                foreach (MeasurementParameterDataSource parameterDataSource in parameterDataSourceList)
                {
                    parameterDataSource.Status = PQZStatus.INVALID_RESPONSE;
                    parameterDataSource.Data.Clear();
                }

                measurementData = null;
                return false;
            }

            if (compData.Status != PQZStatus.OK)
            {
                foreach (MeasurementParameterDataSource parameterDataSource in parameterDataSourceList)
                {
                    parameterDataSource.Status = compData.Status;
                    parameterDataSource.Data.Clear();
                }

                result = false;
            }

            if (compData.Configuration == null)
            {
                foreach (MeasurementParameterDataSource parameterDataSource in parameterDataSourceList)
                {
                    parameterDataSource.Status = PQZStatus.INVALID_RESPONSE;
                    parameterDataSource.Data.Clear();
                }

                result = false;
            }

            measurementData = (compData.Configuration as ComponentMeasurementParametersData);

            if (measurementData == null)
            {
                foreach (MeasurementParameterDataSource parameterDataSource in parameterDataSourceList)
                {
                    parameterDataSource.Status = PQZStatus.ProcessingFailed;
                    parameterDataSource.Data.Clear();
                }

                result = false;
            }

            return result;
        }

        /// <summary>
        /// Clones the parameter and, in Compensation power-factor mode, lets
        /// PowerFactorParametersUtils remap it before the quantity is set. Missing containers or
        /// keys give INVALID_RESPONSE, a stored non-OK status is passed through, and null or empty
        /// values give NO_DATA. If the clone is not a MeasurementParameterBase, the result is OK
        /// with an empty list.
        /// </summary>
        protected virtual Tuple<PQZStatus, List<Point>> GetPoints(ComponentMeasurementParametersData measurementData, MeasurementParameterBase parameter, QuantityEnum quantity)
        {
            var points = new List<Point>();

            var parameter2nd = parameter.Clone() as MeasurementParameterBase;
            if (FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode == PowerFactorDisplayModeEnum.Compensation)
            {
                parameter2nd = PowerFactorParametersUtils.ChangePowerFactorParameterGroupIfNeeded(parameter2nd);
            }

            if (parameter2nd != null)
            {
                parameter2nd.Quantity = quantity;

                if (measurementData.MeasurementContainer == null)
                {
                    return new Tuple<PQZStatus, List<Point>>(PQZStatus.INVALID_RESPONSE, null);
                }

                MeasurementParameterAndValues parameterAndValues;
                if (!measurementData.MeasurementContainer.TryGetValue(parameter2nd, out parameterAndValues))
                {
                    return new Tuple<PQZStatus, List<Point>>(PQZStatus.INVALID_RESPONSE, null);
                }

                if (parameterAndValues.Status != PQZStatus.OK)
                {
                    return new Tuple<PQZStatus, List<Point>>(parameterAndValues.Status, null);
                }

                var dataValues = measurementData.MeasurementContainer.GetMeasurementValues<float>(parameter2nd);
                var timeStamps = measurementData.DataTimeStamps;

                if (dataValues == null || dataValues.Count == 0)
                {
                    return new Tuple<PQZStatus, List<Point>>(PQZStatus.NO_DATA, null);
                }

                // One point is made per timestamp, indexing dataValues by the same position, so
                // the values list must have an entry for each timestamp.
                for (int i = 0; i < timeStamps.Count; i++)
                {
                    // Null, infinite or Invalid values become NaN points so gaps keep their
                    // position. A null value is tagged Invalid, and the others keep their own
                    // status.
                    if (dataValues[i] == null || float.IsInfinity(dataValues[i].Value) || dataValues[i].Status == DataValueStatus.Invalid)
                    {
                        points.Add(new Point(float.NaN, dataValues[i] == null ? DataValueStatus.Invalid : dataValues[i].Status));
                    }
                    else
                    {
                        points.Add(new Point(dataValues[i].Value, dataValues[i].Status));
                    }
                }
            }
            return new Tuple<PQZStatus, List<Point>>(PQZStatus.OK, points);
        }

        /// <summary>
        /// Returns 1 unless the stored parameter has a nominal that is set, non-zero and not NaN.
        /// </summary>
        protected float GetNominal(ComponentMeasurementParametersData measurementData, MeasurementParameterBase parameter, QuantityEnum quantity)
        {
            var parameter2nd = parameter.Clone() as MeasurementParameterBase;
            float nominal = 1;

            if (parameter2nd != null)
            {
                parameter2nd.Quantity = quantity;
            }

            MeasurementParameterAndValues parameterAndValues;
            if (measurementData.MeasurementContainer != null && measurementData.MeasurementContainer.TryGetValue(parameter2nd, out parameterAndValues))
            {
                if (parameterAndValues.MeasurementParameter.Nominal.HasValue
                    && parameterAndValues.MeasurementParameter.Nominal.Value != 0
                    && !float.IsNaN(parameterAndValues.MeasurementParameter.Nominal.Value))
                {
                    nominal = parameterAndValues.MeasurementParameter.Nominal.Value;
                }
            }
            return nominal;
        }


        /// <summary>
        /// Runs the Excel export on a Task.Factory task, writing into the shared buffer with the
        /// workspace scale units. An exception becomes CommonError, so the task itself does not
        /// fault.
        /// </summary>
        private async Task<PQZStatus> DoExport(IViewLayoutProvider viewLayoutProvider, IEnumerable<MeasurementParametersChartDataSource> trendCharts)
        {
            return await Task.Factory.StartNew(() =>
            {
                var result = PQZStatus.OK;
                try
                {
                    result = ExportDataFactory.Create(ExportDataType.Excel).ExportFromView(_stream, viewLayoutProvider, FENROBEXClientWorkspace.Instance.InvestigationSettings.ScaleUnits, null, trendCharts);
                }
                catch (Exception)
                {
                    result = PQZStatus.CommonError;
                }

                return result;
            });
        }

        /// <summary>
        /// Offers the view's display name as the file name. FileMode.Create replaces an existing
        /// file. Dismissing the dialog leaves it open in Successful, and a write exception shows
        /// its message without closing.
        /// </summary>
        private void SaveFile()
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = _viewLayoutProvider.ViewDataSource.DisplayName;
            saveFileDialog.DefaultExt = ".xlsx";
            saveFileDialog.Filter = "Excel documents (.xlsx)|*.xlsx";

            // Show save file dialog box
            bool? result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                // Save document
                string filenameFullPath = saveFileDialog.FileName;

                try
                {
                    using (System.IO.FileStream fileStream = new System.IO.FileStream(filenameFullPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                    {
                        _stream.Position = 0;
                        _stream.CopyTo(fileStream);
                    }
                    Close();

                }
                catch (Exception ex)
                {
                    StateDescription = ex.Message;
                }
            }
        }

        /// <summary>
        /// The helper picks the intervals suited to the view's span, limited by the workspace
        /// setting for sub-minute resolutions. Automatic is then added, and the HashSet ignores it
        /// if it is already present.
        /// </summary>
        private HashSet<IntervalSynchronized> GetAvailableResolutions()
        {
            int numberOfPoints = WISHED_NUMBER_OF_POINTS;
            DateTime startDate = _viewLayoutProvider.ViewDataSource.StartTime.DateTime;
            DateTime endDate = _viewLayoutProvider.ViewDataSource.EndTime.DateTime;
            var resultIntervalSynchronized = IntervalSynchronizedUtils.GetIntervalSynchronizedFromTimeInterval(startDate, endDate, numberOfPoints, FENROBEXClientWorkspace.Instance.InvestigationSettings.MaxDurationHoursForResolutionsLessThanOneMinute);
            resultIntervalSynchronized.Add(IntervalSynchronized.Automatic);
            return resultIntervalSynchronized;
        }

        /// <summary>
        /// Stops at the first trend chart found; a view with no charts returns false.
        /// </summary>
        private bool IsAtleastOneTrendChartExistsInView()
        {
            foreach (var chart in _viewLayoutProvider.ViewDataSource.ChartsContainer)
            {
                if (chart.ChartType != ChartDisplayType.Trend)
                {
                    continue;
                }

                return true;
            }

            return false;
        }
        #endregion
    }
}

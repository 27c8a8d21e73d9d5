/*
 * Base view model for dashboard chart widgets. The nested factory picks a concrete widget subclass
 * from the data source's widget type, then wires in the parent dashboard, the row container, the
 * controller and the communication objects. The export path and the parameter-change path both
 * re-resolve the widget's data source by ID from the dashboard's widget list. They then await the
 * virtual RebuildChart and move VisualState and NotificationMessage through busy and done states.
 * Chart images are made by briefly resizing the chart's parent Grid to the configured export size
 * and then restoring it; the clipboard copy reuses that export.
 */
using DevExpress.Xpf.Charts;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.CommonUI.Data.Energy.DataSource;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Utils;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class CustomWidgetBaseViewModel : VisualStateViewModel
    {
        /// <summary>
        /// Sets the protected controller and communication fields that ExportChartData and
        /// AddRemoveParam dereference, so widgets used by those paths need to come from here.
        /// </summary>
        public static class Factory
        {
            public static CustomWidgetBaseViewModel CreateWidget(CustomDashboardViewModel cDash, WidgetDataSource widgetDataSource, CustomWidgetContainerViewModel rowParent, IEnergyController energyController, IEnergyCommunication energyCommunication)
            {
                CustomWidgetBaseViewModel widget = null;
                // Any widget type not listed falls back to the plain base class, whose
                // RebuildChart does nothing.
                switch (widgetDataSource.WidgetType)
                {
                    case WidgetType.Trends:
                        widget = new CustomTrendWidgetViewModel();
                        break;
                    case WidgetType.Bars:
                        widget = new CustomBarsWidgetViewModel();
                        break;
                    case WidgetType.Pie:
                        widget = new CustomPieWidgetViewModel();   
                        break;
                    case WidgetType.Table:
                        widget = new CustomTableWidgetViewModel();
                        break;
                    case WidgetType.Billing:
                        widget = new CustomBillingWidgetViewModel(new Tuple<CustomDashboardDatasource, WidgetDataSource>(cDash.GetCustomDashboardDatasource(), widgetDataSource));
                        break;
                    default:
                        widget = new CustomWidgetBaseViewModel();
                        break;
                }

                widget.Parent = cDash;

                // WidgetData is filled here only if it is still null after construction, so a
                // constructor that already set it, as the billing one is handed the same pair,
                // keeps its own value.
                if (widget.WidgetData == null)
                    widget.WidgetData = new Tuple<CustomDashboardDatasource, WidgetDataSource>(cDash.GetCustomDashboardDatasource(), widgetDataSource);

                widget._energyCommunication = energyCommunication;
                widget._energyController = energyController;
                widget.RowParent = rowParent;

                return widget;
            }
        }

        public CustomWidgetBaseViewModel()
        {

        }

        /// <summary>
        /// Being async void, the caller cannot await this or see its exceptions; every exception is
        /// logged instead. If the layout has no chart data yet, the chart is rebuilt first and the
        /// export follows.
        /// </summary>
        public async void ExportChartData(IChartLayoutProvider layout, ExportDataType type)
        {
            try
            {
                if (layout.ChartDataSource == null)
                {
                    if (IsOnSoftLoad)
                        Parent.ApplyOnSoftLoad();

                    // Looks the WidgetDataSource up again by WidgetID in the dashboard datasource,
                    // so the current instance is used; if no widget has that ID, Item2 becomes
                    // null.
                    WidgetData = new Tuple<CustomDashboardDatasource, WidgetDataSource>(WidgetData.Item1, WidgetData.Item1.Widgets.Where(w => { return w.WidgetID == WidgetData.Item2.WidgetID; }).FirstOrDefault());

                    await RebuildChart(WidgetData.Item1.Resolution, TranslationManager.Instance.TranslateOrSetDefault("Energy_CreatingExportData_Msg_ExportingData", "Creating data for exporting..."));

                    VisualState = WizardVisualState.Success;
                    NotificationMessage = "";
                }

                // Runs whether or not a rebuild was needed above.
                _energyController.ExportChartDataCommand.Invoke(layout, type);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        protected IEnergyController _energyController;
        protected CustomWidgetChartDataSourceBase _gridDataSource;
        /// <summary>
        /// Raises GridDataSource on every set, even when the value is unchanged.
        /// </summary>
        public CustomWidgetChartDataSourceBase GridDataSource { get { return _gridDataSource; } set { _gridDataSource = value; RaisePropertyChanged("GridDataSource"); } }
        protected IEnergyCommunication _energyCommunication;
        /// <summary>
        /// Dispatcher.CurrentDispatcher belongs to the thread that constructs the widget; Refresh
        /// and AddRemoveParam marshal their UI updates back onto it.
        /// </summary>
        protected Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        public CustomDashboardViewModel Parent { get; set; }

        public CustomWidgetContainerViewModel RowParent { get; set; }

        public Tuple<CustomDashboardDatasource, WidgetDataSource> WidgetData { get; set; }

        /// <summary>
        /// Requires WidgetData and its Item2 to be non-null; otherwise reading it throws a
        /// NullReferenceException.
        /// </summary>
        public WidgetType Type { get { return WidgetData.Item2.WidgetType; } }

        public CustomWidgetBaseViewModel WidgetBaseVM { get { return this; } }

        public bool IsOnSoftLoad { get; set; }

        private bool _showCloseOption;
        public bool ShowCloseOption { get { return _showCloseOption; } set { _showCloseOption = value; RaisePropertyChanged("ShowCloseOption"); } }

        public int GridRow { get; set; }
        public int GridColumn { get; set; }
        public int RowSpan { get; set; }
        public int ColumnSpan { get; set; }

        /// <summary>
        /// Left and right both depend only on ColumnSpan &gt; 0, top and bottom only on RowSpan
        /// &gt; 0; none of these flags notify on their own, so UpdateLocation raises them.
        /// </summary>
        public bool CanAddLeft
        {
            get
            {
                return ColumnSpan > 0;
            }
        }

        public bool CanAddRight
        {
            get
            {
                return ColumnSpan > 0;
            }
        }

        public bool CanAddTop
        {
            get
            {
                return RowSpan > 0;
            }
        }

        public bool CanAddBottom
        {
            get
            {
                return RowSpan > 0;
            }
        }

        /// <summary>
        /// The position properties are plain auto-properties with no notification, so after
        /// GridRow, GridColumn or a span changes, this must be called to refresh bindings,
        /// including the derived CanAdd flags.
        /// </summary>
        public void UpdateLocation()
        {
            RaisePropertyChanged(nameof(GridColumn), nameof(GridRow), nameof(RowSpan), nameof(ColumnSpan), "CanAddLeft", "CanAddRight", "CanAddTop", "CanAddBottom");
        }

        /// <summary>
        /// Returns at once: a pool task waits 50 ms, then on the captured dispatcher tells the data
        /// source to fire its changes; a missing WidgetData or Item2 is skipped and exceptions are
        /// logged.
        /// </summary>
        public void Refresh()
        {
            Task.Run(async () =>
            {
                await Task.Delay(50);

                _dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (WidgetData != null && WidgetData.Item2 != null)
                            WidgetData.Item2.FireChanges();
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                });
            });
        }

        /// <summary>
        /// Renders the chart into memory through Export, decodes it as a GDI+ Bitmap and places it
        /// on the clipboard; the true flag to SetDataObject keeps the data there after the
        /// application exits.
        /// </summary>
        public void CopyChartToClipboard(ChartControl cc)
        {
            using (var ms = new MemoryStream())
            {
                Export(ms, cc);

                // Export leaves the position at the end of the stream, and the Bitmap constructor
                // reads from the current position.
                ms.Seek(0, SeekOrigin.Begin);

                //Export image to clipboard
                var data = new DataObject();
                var bitmap = new System.Drawing.Bitmap(ms);
                data.SetData(DataFormats.Bitmap, bitmap, true);
                Clipboard.SetDataObject(data, true);
            }
        }

        public IEnergyController EnergyController
        {
            get { return _energyController; }
        }

        public IChartLayoutProvider Behavior { get; set; }

        public void Export(Stream stream, ChartControl cc)
        {
            // Example: with settings of 1920 by 1080 and a parent grid of 800 by 400, the grid is
            // set to 1920 by 1080, exported, then set back to 800 by 400.
            int exportWidthInPx = FENROBEX.Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            int exportHeightInPx = FENROBEX.Client.Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;

            double originalWidth = exportWidthInPx;
            double originalHeight = exportHeightInPx;

            Grid grid = null;

            try
            {
                // Only a direct Grid parent is resized; any other parent leaves the chart exported
                // at its current size.
                grid = VisualTreeHelper.GetParent(cc) as Grid;

                if (grid != null)
                {
                    // An auto-sized grid reads NaN here, and writing NaN back in the finally block
                    // returns it to automatic sizing.
                    originalWidth = grid.Width;
                    originalHeight = grid.Height;
                    grid.Width = exportWidthInPx;
                    grid.Height = exportHeightInPx;
                    // UpdateLayout forces a synchronous measure and arrange, so ExportToImage sees
                    // the new size.
                    grid.UpdateLayout();
                }
                cc.ExportToImage(stream);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the stream holds only what was written
                // before the failure.
                UILoggerUtils.LogException(ex);
            }
            finally
            {
                //Restore original size.
                if (grid != null)
                {
                    grid.Width = originalWidth;
                    grid.Height = originalHeight;
                    grid.UpdateLayout();
                }
            }
        }

        public string GetSupportedFileTypesFilter()
        {
            // File-dialog filter made of description|pattern pairs, one pair for each of the six
            // image formats.
            return "JPEG Image (.jpeg)|*.jpeg|" +
                    "Png Image (.png)|*.png|" +
                    "Bitmap Image (.bmp)|*.bmp|" +
                    "Gif Image (.gif)|*.gif|" +
                    "Tiff Image (.tiff)|*.tiff|" +
                    "Wmf Image (.wmf)|*.wmf";
        }


        /// <summary>
        /// The base implementation completes at once without doing anything; subclasses override it
        /// to build their chart for the given resolution.
        /// </summary>
        public virtual async Task RebuildChart(ResolutionObject resolution, string notificationMessage)
        {
        }

        public async void AddRemoveParam()
        {
            // Opens the dashboard wizard for this widget through the controller; a false result
            // leaves the widget untouched.
            if (!_energyController.AddWidgetToDashboardWizard(WidgetData.Item1, WidgetData.Item2.WidgetID))
                return;

            try
            {
                if (IsOnSoftLoad)
                    Parent.ApplyOnSoftLoad();

                // Re-resolves the data source by WidgetID, as in ExportChartData, so the chart is
                // rebuilt from the instance the wizard left in the dashboard.
                WidgetData = new Tuple<CustomDashboardDatasource, WidgetDataSource>(WidgetData.Item1, WidgetData.Item1.Widgets.Where(w => { return w.WidgetID == WidgetData.Item2.WidgetID; }).FirstOrDefault());

                _dispatcher.Invoke(() =>
                {
                    VisualState = WizardVisualState.Busy;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_GettingChartData", "Getting chart data...");
                });

                await RebuildChart(WidgetData.Item1.Resolution, TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_Msg_BuildingChart", "Building chart..."));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            // Sits after the catch, so the widget leaves the busy state even when the rebuild
            // threw.
            _dispatcher.Invoke(() =>
            {
                VisualState = WizardVisualState.Success;
                NotificationMessage = "";
            });
        }

        /// <summary>
        /// key holds the root server URL, the component GUID and the feeder number. The result is
        /// null when the server or component is not found. Example: a display name "X", component
        /// "C" and feeder 3 named "Main" give "X, C - Main". With includeFeederName false the
        /// result is "X, C - ". A null name map gives "X, C - Feeder 3". A number missing from the
        /// map sets feederName to null, which string.Format prints as empty.
        /// </summary>
        protected string GetFeederSeriesName(Tuple<string, Guid, uint> key, MeasurementParameterBase param, bool includeFeederName = true)
        {
            string name = string.Empty;

            Server rootServer = Parent.GetDataService().GetRootServerByURL(key.Item1);

            if (rootServer == null) return null;

            if (!rootServer.TryGetComponent(key.Item2, out Component comp)) return null;

            string feederName = string.Empty;

            if (includeFeederName)
            {
                var feederAndNames = comp.GetFeedersAndNames();

                if (feederAndNames != null)
                    feederAndNames.TryGetValue(key.Item3, out feederName);
                else
                    feederName = "Feeder " + key.Item3;
            }
            string parameterName = GetParameterDisplayName(param);

            return string.Format("{0}, {1} - {2}", parameterName, comp.GetVirtualName(), feederName);
        }

        /// <summary>
        /// Only a NetworkFeederMeasurementParameter gets a real name: its group description,
        /// followed by the phase description unless the phase is None; any other parameter gives
        /// "N/A".
        /// </summary>
        protected string GetParameterDisplayName(MeasurementParameterBase param)
        {
            string parameterName = string.Empty;

            if (param is NetworkFeederMeasurementParameter)
            {
                var networkParam = param as NetworkFeederMeasurementParameter;

                parameterName = parameterName + networkParam.Group.Description();

                if (networkParam.Phase != FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum.None)
                    parameterName = parameterName + " " + networkParam.Phase.Description();
            }
            else
                parameterName = "N/A";

            return parameterName;
        }
    }
}

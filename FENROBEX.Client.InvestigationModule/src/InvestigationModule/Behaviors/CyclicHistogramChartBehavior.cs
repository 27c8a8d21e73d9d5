/*
 * Attaches to a WPF Grid, finds the chart named "Chart" and its CyclicHistogramChartViewModel, and
 * keeps the chart's axes and legend in step with the view model's data status. On attach it loads
 * a style dictionary, binds the tools menu, subscribes to view model and aggregator events, and
 * then either asks the view model for data or processes what it already holds. View model events
 * can be raised off the UI thread, so they are queued through the dispatcher captured at attach
 * time. Clipboard copy, file save and the stream-based image providers all go through one export
 * path. That path resizes the chart's parent Grid to the target size, renders the chart to a
 * bitmap with the legend name blanked, and then restores the previous size.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DataGridAView = DevExpress.Xpf.Grid.GridControl;
using ColumnAView = DevExpress.Xpf.Grid.GridColumn;
using Mindscape.WpfElements.Charting;
using FENROBEX.Client.Investigation;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Interfaces;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using System.Drawing;
using Microsoft.Win32;
using DevExpress.Xpf.Core;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class CyclicHistogramChartBehavior
        : Behavior<Grid>, INotifyPropertyChanged, IExportChartToImage, IChartLayoutProvider, IImageProvider, IWidgetCommonLayoutProvider
    {
        /// <summary>
        /// Pack URI relative to this assembly; InitInternals loads it into _resources.
        /// </summary>
        protected const string LOCAL_STYLE_PATH = "/FENROBEX.Client.InvestigationModule;component/Resources/Styles/Styles.xaml";
        /// <summary>
        /// Enlarges the clipboard canvas over the configured export size, so the rendered chart
        /// sits inside a white margin.
        /// </summary>
        protected const float CLIPBOARD_IMAGE_SIZE_RATIO = 1.12f;

        /// <summary>
        /// Captured from the associated Grid in OnAttached; every cross-thread call and every
        /// export step is marshalled through it.
        /// </summary>
        protected Dispatcher _dispatcher;
        /// <summary>
        /// Assigned only when the Grid's DataContext is a CyclicHistogramChartViewModel, and nulled
        /// on detach; handlers test it before use.
        /// </summary>
        protected ChartViewModelBase _chartViewModel;

        //dynamic elements
        protected ResourceDictionary _resources;

        /// <summary>
        /// Looked up by name in the associated Grid's namescope.
        /// </summary>
        protected Chart _chart;


        #region Construction
        public CyclicHistogramChartBehavior()
        { }

        /// <summary>
        /// Yields null if the view model is another type; InitBehaivior only ever stores this type,
        /// so it is non-null whenever _chartViewModel is.
        /// </summary>
        protected CyclicHistogramChartViewModel CyclicHistogramChartVM
        {
            get { return _chartViewModel as CyclicHistogramChartViewModel; }
        }
        #endregion

        #region Behavior
        protected override void OnAttached()
        {
            // The dispatcher must be set before InitBehaivior, because initialization can already
            // lead to queued or direct chart updates.
            _dispatcher = AssociatedObject.Dispatcher;
            InitBehaivior();
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            // Unsubscribing first matters because UnSubscribeFromEvents only detaches handlers
            // from fields that are still non-null; nulling them afterwards makes any dispatcher
            // call still queued return early.
            UnSubscribeFromEvents();
            _chart = null;
            _chartViewModel = null;
            base.OnDetaching();
        }

        protected void InitBehaivior()
        {
            // Each early return leaves the behavior inert with no subscriptions, so a later detach
            // removes nothing harmful.
            Grid mainContainerGrid = this.AssociatedObject;
            if (mainContainerGrid == null)
                return;

            _chart = (Chart)mainContainerGrid.FindName("Chart");
            if (_chart == null)
                return;

            _chartViewModel = mainContainerGrid.DataContext as CyclicHistogramChartViewModel;
            if (_chartViewModel == null)
                return;

            InitInternals();

            CreateChartToolsPanel();
            SubscibeToEvents();

            // With a pending request, the result arrives later through ChartDataUpdatedEvent;
            // otherwise the existing data is processed at once on the current thread.
            if (_chartViewModel.ISNeedSendRequestForDataOnLoading)
                _chartViewModel.GetInvestigationViewChartData(true, false);
            else
                ChartDataUpdatedEventHandlerAsync();
        }
        #endregion

        #region Initialization
        private void InitInternals()
        {
            Uri resourceLocator = new Uri(LOCAL_STYLE_PATH, UriKind.Relative);
            _resources = Application.LoadComponent(resourceLocator) as ResourceDictionary;
        }
        #endregion

        #region Event Subscriptiom
        /// <summary>
        /// Virtual; an override that adds subscriptions needs a matching removal in
        /// UnSubscribeFromEvents.
        /// </summary>
        protected virtual void SubscibeToEvents()
        {
            _chartViewModel.ChartDataUpdatedEvent += ChartDataUpdatedEventHandler;
            _chartViewModel.ChartOptionsUpdatedEvent += ChartOptionsUpdatedEventHandler;
            _chartViewModel.NotifyChartBehaviorQueryStartedEvent += NotifyChartBehaviorQueryStartedEventHandler;
            _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Subscribe(ChartManipulationEventHandler);
            // Handling the wheel in the preview phase stops it before the chart's own handlers see
            // it.
            _chart.PreviewMouseWheel += _chart_PreviewMouseWheel;
  
        }

        protected virtual void UnSubscribeFromEvents()
        {
            if (_chartViewModel != null)
            {
                _chartViewModel.ChartDataUpdatedEvent -= ChartDataUpdatedEventHandler;
                _chartViewModel.ChartOptionsUpdatedEvent -= ChartOptionsUpdatedEventHandler;
                _chartViewModel.NotifyChartBehaviorQueryStartedEvent -= NotifyChartBehaviorQueryStartedEventHandler;
                _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Unsubscribe(ChartManipulationEventHandler);
            }
            if (_chart != null)
            {
                _chart.PreviewMouseWheel -= _chart_PreviewMouseWheel;
            }
        }
        #endregion

        #region Event Handlers
        //need to handle this call and redirect it to the Main UI Thread
        //otherwise we get the following exception in runtime:
        //The calling thread cannot access this object because a different thread owns it
        //this is because DependencyProperty is DependencyObject (DependencyObject is also used in collections)
        //which is created on the UI thread and has always an Owner Thread which is the UI Thread
        //so every manipulation with it can be done only an Owner Thread in other words the Main Thread 
        protected void ChartDataUpdatedEventHandler(object sender, EventArgs args)
        {
            // BeginInvoke queues the update and returns at once, so the raising thread never waits
            // on the UI.
            _dispatcher.BeginInvoke(new Action(ChartDataUpdatedEventHandlerAsync), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Runs synchronously on the UI thread, either queued by ChartDataUpdatedEventHandler or
        /// called directly from InitBehaivior.
        /// </summary>
        protected void ChartDataUpdatedEventHandlerAsync()
        {
            try
            {
                // Guards against an update that was queued before the behavior detached.
                if (_chartViewModel == null || AssociatedObject == null)
                    return;
                // The chart takes no input while it is cleared and its elements shown or hidden.
                _chart.IsEnabled = false;

                ClearChartItems();
                SetChartElementsVisibilityAccordingToChartStatus();
                
                _chart.IsEnabled = true;
                // The loading flag is cleared, and the parent told, only after visibility reflects
                // the new status.
                _chartViewModel.IsDataLoading = false;
                _chartViewModel.NotifyParentViewLoadingDataFinished();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// Empty body; it is still called on every data update and whenever a query starts.
        /// </summary>
        protected void ClearChartItems()
        {
        }

        //need to handle this call and redirect it to the Main UI Thread
        protected void ChartOptionsUpdatedEventHandler(ChartOptionsEventArgs chartOptions)
        {
            // The options object is passed as the argument of the queued call.
            _dispatcher.BeginInvoke(new Action<ChartOptionsEventArgs>(ChartOptionsUpdatedEventHandlerThredSafe), DispatcherPriority.Normal, chartOptions);
        }

        protected void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
        {
            try
            {
                // The flags are independent, so one event can trigger several actions, run in this
                // order: reset zoom, clipboard, image export, Excel export. A null flag counts as
                // false.
                if (chartOptions.ResetZoom.HasValue && chartOptions.ResetZoom.Value)
                {
                    // The routed command is executed with the chart as its target.
                    ChartCommands.ResetZoom.Execute(null, _chart);
                }
                if (chartOptions.CopyChartToClipboard.HasValue && chartOptions.CopyChartToClipboard.Value)
                {
                    CopyChartToClipboard();
                }
                if (chartOptions.ExportChartToImage.HasValue && chartOptions.ExportChartToImage.Value)
                {
                    ExportChartToImage();
                }
                if (chartOptions.ExportChartToMSExcel.HasValue && chartOptions.ExportChartToMSExcel.Value)
                {
                    ExportChart(ExportDataType.Excel);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        protected void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
        {
            // Ignores events raised for other investigation views; matching events trigger nothing
            // further here.
            if (chartManipulationEventArgs.InvestigationViewID != _chartViewModel.ParentViewID)
                return;
        }

        private void NotifyChartBehaviorQueryStartedEventHandler(object sender, EventArgs e)
        {
            ClearChartItems();
        }
        
        private void _chart_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the event handled stops its routing.
            e.Handled = true;
        }
        #endregion

        protected virtual void CreateChartToolsPanel()
        {
            ContentControl toolsPanel = (ContentControl)AssociatedObject.FindName("chartToolsPanelContentControl");
            if (toolsPanel == null)
                return;

            // The menu is part of the ContentControl's template, so it is found through
            // Template.FindName with the control as the templated parent.
            Menu toolMenu = (Menu)toolsPanel.Template.FindName("chartToolsMenu", toolsPanel);
            if (toolMenu != null)
            {
                // The path resolves against the menu's DataContext, set next, so the items come
                // from the view model's ToolsPanelMenuItems.
                Binding menuItemsBinding = new Binding("ToolsPanelMenuItems");
                toolMenu.DataContext = CyclicHistogramChartVM;
                toolMenu.SetBinding(ItemsControl.ItemsSourceProperty, menuItemsBinding);
            }
        }

        #region Export
        private void CopyChartToClipboard()
        {
            // Canvas size is the export setting times 1.12; for example, 1000×500 px gives a
            // 1120×560 canvas.
            int imageWidth = (int)(Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx * CLIPBOARD_IMAGE_SIZE_RATIO);
            int imageHeight = (int)(Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx * CLIPBOARD_IMAGE_SIZE_RATIO);

            try
            {
                using (MemoryStream exportStream = new MemoryStream())
                {
                    // Renders at the default export size and PNG format; the stream is rewound so
                    // decoding starts at the first byte.
                    this.Export(exportStream);
                    exportStream.Seek(0, SeekOrigin.Begin);

                    System.Drawing.Bitmap bmpFinal = new System.Drawing.Bitmap(imageWidth, imageHeight);
                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmpFinal);
                    g.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.Color.White), 0, 0, imageWidth, imageHeight);

                    // Drawn at the top-left over the white fill, so any canvas area beyond the
                    // rendered image stays white.
                    g.DrawImage(System.Drawing.Image.FromStream(exportStream), 0, 0);

                    // The true argument keeps the data on the clipboard after the application
                    // exits.
                    Clipboard.SetDataObject(bmpFinal, true);
                }
            }
            catch
            { }
        }

        protected void ExportChartToImage()
        {
            // Passes this behavior, which implements IExportChartToImage through SaveAs and
            // GetSupportedFileTypesFilter, to the dialog controller.
            _chartViewModel.InvestigationDialogController.ExportChartToImageCommand(this);
        }

        private void Export(Stream stream, BitmapEncoder encoder, int? width, int? height)
        {
            // A null or non-positive size falls back to the settings; for example, width 0 uses
            // ExportImageWidthInPx.
            int imageWidth = width.HasValue && width.Value > 0 ? width.Value : Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
            int imageHeight = height.HasValue && height.Value > 0 ? height.Value : Infrastructers.Data.FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;

            // Invoke blocks until the resize has run and returns the previous size as an object,
            // which is cast back here.
            Tuple<int, int> oldSize = (Tuple<int, int>)_dispatcher.Invoke(new Func<int, int, Tuple<int, int>>(ChangeContainerSize), DispatcherPriority.Normal, imageWidth, imageHeight);
            // Background priority lets pending work at higher priorities, including layout and
            // render, run before the bitmap is taken.
            _dispatcher.Invoke(
                new Action<Stream, int, int, BitmapEncoder>(RenderChartToImage),
                DispatcherPriority.Background,
                stream, imageWidth, imageHeight, encoder);

            // Restores the size returned by the first call, reusing the same resize routine.
            _dispatcher.Invoke(new Func<int, int, Tuple<int, int>>(ChangeContainerSize), DispatcherPriority.Normal, oldSize.Item1, oldSize.Item2);
        }

        /// <summary>
        /// A non-positive width or height sets NaN, which returns that dimension to automatic
        /// sizing. The result is null when the chart's parent is not a Grid or the change throws.
        /// </summary>
        private Tuple<int, int> ChangeContainerSize(int width, int height)
        {
            Tuple<int, int> oldSizeTuplet = null;
            try
            {
                Grid parent = VisualTreeHelper.GetParent(_chart) as Grid;
                if (parent != null)
                {
                    // The previous size is read before any change and truncated to int.
                    oldSizeTuplet = new Tuple<int, int>((int)parent.Width, (int)parent.Height);
                    if (width > 0)
                        parent.Width = width;
                    else
                        parent.Width = Double.NaN;

                    if (height > 0)
                        parent.Height = height;
                    else
                        parent.Height = Double.NaN;

                    // Forces measure and arrange so the new size takes effect before rendering.
                    parent.UpdateLayout();
                }
            }
            catch { }

            return oldSizeTuplet;
        }

        private void RenderChartToImage(Stream stream, int imageWidth, int imageHeight, BitmapEncoder encoder = null)
        {
			// The legend name is saved and blanked for the image; the finally block restores it
			// even if rendering throws.
			string legendText = CyclicHistogramChartVM.LegendName;
            try
            {
                CyclicHistogramChartVM.SetLegendName(string.Empty);

                //******* DO NOT MOVE THIS CALL
                //********************************
                Grid parent = VisualTreeHelper.GetParent(_chart) as Grid;
                if (parent != null)
                {
                    parent.UpdateLayout();
                }
                // Pixel size is scaled by the DPI ratio, and the height also loses the export
                // margin; for example, 800×600 with a ratio of 1 gives 800 by 600 minus that
                // margin.
                imageWidth = (int)(imageWidth * Globals.DEFAULT_DPI_RATIO);
                imageHeight = (int)(imageHeight * Globals.DEFAULT_DPI_RATIO) - Globals.EXPORT_GRID_HEIGHT_MARGIN;
                RenderTargetBitmap targetBitmap = new RenderTargetBitmap(
                    imageWidth,
                    imageHeight,
                    Globals.DEFAULT_DPI,
                    Globals.DEFAULT_DPI,
                    PixelFormats.Pbgra32);
                // Renders the chart element itself, not the parent Grid, into the bitmap.
                targetBitmap.Render(_chart);

                // Export and GetImage pass null, so they always produce PNG.
                if (encoder == null)
                    encoder = new PngBitmapEncoder();

                // A single frame is added, and the whole encoded image is written to the caller's
                // stream.
                encoder.Frames.Add(BitmapFrame.Create(targetBitmap));
                encoder.Save(stream);
            }
            catch { }
            finally
            {
                CyclicHistogramChartVM.SetLegendName(legendText);
            }
         
        }

        protected void ExportChart(ExportDataType exportDataType)
        {
            _chartViewModel.InvestigationDialogController.ExportChartDataCommand(this, exportDataType);
        }
        #endregion

        #region Chart Visibililty Functions
        /// <summary>
        /// depending on the status of the viewmodel it shows or collapses chart elements
        /// </summary>
        protected void SetChartElementsVisibilityAccordingToChartStatus()
        {
            // Fail hides both axes and the legend; any other status shows them again.
            if (_chartViewModel.Status == ChartDataStatus.Fail)
            {
                _chart.XAxis.Visibility = Visibility.Collapsed;
                _chart.YAxis.Visibility = Visibility.Collapsed;
                _chartViewModel.SetChartLegendVisibility(false);
            }
            else
            {
                if (_chart.XAxis.Visibility == Visibility.Collapsed)
                {
                    _chart.XAxis.Visibility = Visibility.Visible;
                }

                if (_chart.YAxis.Visibility == Visibility.Collapsed)
                {
                    _chart.YAxis.Visibility = Visibility.Visible;
                }

                _chartViewModel.SetChartLegendVisibility(true);
            }
        }
        #endregion

        #region INPC
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
        #endregion

        #region IExportChartToImage
        /// <summary>
        /// The encoder is chosen before any stream opens, so an unsupported extension such as
        /// "chart.jpg" throws into the outer catch and no file is created.
        /// </summary>
        public void SaveAs(string filePath)
        {
            try
            {

                BitmapEncoder encoder = GetBitmapEncoder(filePath);

                using (MemoryStream exportStream = new MemoryStream())
                {
                    this.Export(exportStream, encoder, null, null);
                    exportStream.Seek(0, SeekOrigin.Begin);
                    // FileMode.Create overwrites an existing file of the same name.
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                    {
                        // The buffered image is copied whole from the memory stream into the file.
                        byte[] bytes = new byte[exportStream.Length];
                        exportStream.Read(bytes, 0, (int)exportStream.Length);
                        fileStream.Write(bytes, 0, bytes.Length);
                    }
                }

            }
            catch
            { }
        }

        private static BitmapEncoder GetBitmapEncoder(string filePath)
        {
            // The match is exact and case-sensitive: ".PNG" or ".tif" falls to the default case
            // and throws.
            string ext = System.IO.Path.GetExtension(filePath);
            BitmapEncoder encoder = new PngBitmapEncoder();
            switch (ext)
            {
                case ".png":
                    encoder = new PngBitmapEncoder();
                    break;

                case ".tiff":
                    encoder = new TiffBitmapEncoder();
                    break;

                default:
                    throw new NotSupportedException("Wrong Extension");
            }

            return encoder;
        }

        public string GetSupportedFileTypesFilter()
        {
            // The two filter entries match the two extensions GetBitmapEncoder accepts.
            return "Png Image (.png)|*.png" + "|Tiff Image (.tiff)|*.tiff";
        }
        #endregion

        #region IImageProvider
        /// <summary>
        /// Renders at the configured export size as PNG.
        /// </summary>
        public void Export(Stream stream)
        {
            Export(stream, null, null, null);
        }

        /// <summary>
        /// imageNumber is not used; a null or non-positive width or height falls back to the
        /// settings.
        /// </summary>
        public void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
        {
            Export(stream, null, width, height);
        }
        #endregion

        #region IChartLayoutProvider        

        /// <summary>
        /// Pass-through to the view model's display settings.
        /// </summary>
        public ChartDisplayMode ChartDisplayMode
        {
            get { return _chartViewModel.ChartDisplaySettings.DisplayMode; }
        }

        public ChartDataSourceBase ChartDataSource
        {
            get { return _chartViewModel.ChartDataSource; }
        }

        public string ChartDisplayName
        {
            get { return _chartViewModel.DisplayName; }
        }

        /// <summary>
        /// Always completes synchronously with null, since the body contains no await.
        /// </summary>
        public async Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            return null;
        }
        #endregion

    }
}

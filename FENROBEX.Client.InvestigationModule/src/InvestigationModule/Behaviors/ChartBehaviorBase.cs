/*
 * Attaches to a WPF Grid and drives the DevExpress ChartControl named "chart" inside it. It reads
 * a ChartViewModelBase from the Grid's DataContext and builds the diagram, legend, crosshair,
 * title, axes and tools menu, then subscribes to view-model and event-aggregator events. Data and
 * option changes can arrive on any thread, so they are queued onto the Grid's dispatcher at
 * Background priority before being handed to the derived class's abstract handlers. Y axes are
 * tracked by units code in a shared map that the labelling, axis-settings and visibility code all
 * read. Zoom and scroll rebuild X labels at once and rebuild Y labels after a short timer;
 * detaching unsubscribes and cleans up the adorners.
 */
using FENROBEX.CommonUI.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Input;
using DevExpress.Xpf.Charts;
using System.Windows.Media;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Windows.Interactivity;
using System.Windows.Markup;
using System.IO;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.Core;
using FENROBEX.CommonUI.ViewModels;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Translator;
using TelroLor;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents.TimeRangeMeasure;
using FENROBEX.Client.Infrastructers.CustomControls;
using System.Threading.Tasks;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Client.Infrastructers.Data;
using System.Timers;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Investigation.Utils;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Investigation;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using System.Collections;
using FENROBEX.Data.Common.Units;
using FENROBEX.Client.Investigation.Interfaces;
using FENROBEX.Data;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.CommonUI.Data;
using System.Drawing.Imaging;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
	/// <summary>
	/// Abstract base for chart behaviors. Derived classes supply the data refresh, axis min/max
	/// recalculation, X label generation, crosshair drawing and display-mode switching. This class
	/// owns the wiring between the chart control, its view model, the shared event aggregator and
	/// the export interfaces it implements.
	/// </summary>
	public abstract class ChartBehaviorBase : Behavior<Grid>, INotifyPropertyChanged, IExportChartToImage, IChartLayoutProvider, IImageProvider, IWidgetCommonLayoutProvider, IAxisSettingsProvider
    {
		protected const int NUMBER_OF_DISPLAYING_POINTS_ON_AXIS_X = 6;
		protected const float ONE_HUNDRED_PERCENTAGE = 100;
		/// <summary>
		/// Target label count passed to CommonChartUtils.CalculateStep when a Y axis has no manual
		/// step, both for drawn labels and for the auto settings returned by
		/// GetAxisCurrentSettings.
		/// </summary>
		protected const int DEFAULT_NUMBER_OF_LABELS = 8;
		/// <summary>
		/// Debounce interval in milliseconds. A zoom starts this timer, and Y labels are recomputed
		/// only when it elapses, so a rapid series of zooms restarts it and yields one
		/// recalculation.
		/// </summary>
		protected const int DEFAULT_ZOOMING_TIME_IN_MILLISECONDS = 200;
		protected const int DEFAULT_SCROLING_TIME_IN_MILLISECONDS = 200;
		/// <summary>
		/// With no points, GetAxisXRangeMaxValue ends the X range at this value minus one, that is
		/// 9, so an empty chart still has a non-degenerate axis to label.
		/// </summary>
		protected const double MAX_X_RANGE_CHART_HAS_NO_POINTS = 10;

		/// <summary>
		/// The format string is read once when the instance is built, so later localization changes
		/// do not reach an existing behavior.
		/// </summary>
		protected readonly string CROSSHAIR_DATE_TIME_FORMAT = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.TimeWithMiliseconds);
		protected readonly string NOMINAL_CAPTION = TranslationManager.Instance.TranslateOrSetDefault("Common_Caption_Nominal", "Nominal");

		/// <summary>
		/// The associated Grid's dispatcher, captured in OnAttached. Timer callbacks, view-model
		/// events and image requests all marshal through it.
		/// </summary>
		protected Dispatcher _dispatcher;
		/// <summary>
		/// Assigned in InitBehaivior only when the Grid's DataContext is a ChartViewModelBase.
		/// Every handler subscribed there dereferences it directly.
		/// </summary>
		protected ChartViewModelBase _chartViewModel;
		/// <summary>
		/// Mirrors the last mode applied by SetChartNavigationMode. ClearChartItems reads it to
		/// decide whether to reset the X whole range. CalculateAxisYCustomLabels applies saved axis
		/// settings only while it is Auto.
		/// </summary>
		protected NavigationModeEnum _navigationMode = NavigationModeEnum.Auto;
		/// <summary>
		/// Point count read by GetAxisXRangeMaxValue and GetNumberOfPoints. The abstract
		/// UpdateNumberOfPointsInChart is the hook derived classes use to refresh it.
		/// </summary>
		protected double _chartNumberOfPoints;
		protected ChartControl _chart;
		/// <summary>
		/// Both adorners are created lazily the first time Auto navigation is applied. They stop
		/// listening in Manual mode and are cleaned up and released in OnDetaching.
		/// </summary>
		protected DrillInDiagramAdorner _diagramAdoner;
		protected DrillInAndCloneViewDiagramAdorner _cloneViewAdoner;
		/// <summary>
		/// The key is a units code, or "Nominal" when normalization folds several units onto one
		/// axis. The Y-label, axis-settings menu, zoom reset and failure-visibility code all look
		/// axes up here. ClearChartItems empties both maps.
		/// </summary>
		protected Dictionary<string, AxisY2D> _unitsToYAxisMap;
		protected Dictionary<string, AxisX2D> _unitsToXAxisMap;
		/// <summary>
		/// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the elapsed
		/// handlers go through _dispatcher. Each zoom or scroll disposes the previous instance and
		/// creates a new one.
		/// </summary>
		protected Timer _zoomingTimer;
		protected Timer _scrolingTimer;
		/// <summary>
		/// Legend renames for time-range items. It is created in InitBehaivior, pruned and updated
		/// by the rename dialog flow, and published to other views through RenameTimeRangeEvent.
		/// </summary>
		protected List<LegendItemDisplayName> _timeRangeItemsList;

		/// <summary>
		/// Despite its name, it is always invoked on the dispatcher thread: either queued by
		/// ChartDataUpdatedEventHandler or called directly by
		/// ChartDisplayModeChangedByParentEventHandler.
		/// </summary>
		protected abstract void ChartDataUpdatedEventHandlerAsync();
		protected abstract void SetAxisVisibility(string unitsCode);
		protected abstract void RecalculateAxisYMinMax(string unitsCode);
		protected abstract void RecalculateAxisXMinMax(string unitsCode);
		protected abstract void chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e);
		protected abstract List<CustomAxisLabel> CalculateAxisLabels(double minValue, double maxValue);
		protected abstract void SetChartDisplayMode(ChartDisplayMode chartDisplayMode);
		protected abstract void UpdateNumberOfPointsInChart();
		public abstract AxisSettings GetAxisAutoSettings(string unitsCode, bool isAxisY = true);
        public ObservableCollection<string> Test { get; set; } = new ObservableCollection<string>() { "ddf", "ddd" };

        /// <summary>
        /// The maps exist from construction, so ClearChartItems, ResetZoom and the label loops can
        /// run before any axis is registered.
        /// </summary>
        public ChartBehaviorBase()
		{
			_unitsToYAxisMap = new Dictionary<string, AxisY2D>();
			_unitsToXAxisMap = new Dictionary<string, AxisX2D>();
		}

		/// <summary>
		/// Returns null until InitBehaivior gets past its view-model check and creates the list.
		/// </summary>
		public List<LegendItemDisplayName> TimeRangeLegendItems
		{
			get
			{
				return _timeRangeItemsList;
			}
		}

		/// <summary>
		/// Holds the single "Tools" root built in CreateChartToolsPanel. ContentlMenuItems is that
		/// root's Children collection, so the tools menu and the chart context menu show the same
		/// items, and SetToolsMenu rebuilds both in place.
		/// </summary>
		public ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems { get; set; }
		public ObservableCollection<BaseMenuItemViewModel> ContentlMenuItems { get; set; }

		public double GetNumberOfPoints()
		{
			return _chartNumberOfPoints;
		}

		#region Attached / Detaching
		/// <summary>
		/// The dispatcher must be captured before InitBehaivior. Init may run the data update path
		/// right away, and that path queues its work through _dispatcher.
		/// </summary>
		protected override void OnAttached()
		{
			_dispatcher = AssociatedObject.Dispatcher;
			InitBehaivior();
			base.OnAttached();
		}
		/// <summary>
		/// Events are removed first so that no queued handler reaches the adorners while they are
		/// being cleaned up and set to null.
		/// </summary>
		protected override void OnDetaching()
		{
			UnSubscribeFromEvents();

			if (_diagramAdoner != null)
			{
				_diagramAdoner.CleanUp();
				_diagramAdoner = null;
			}

			if (_cloneViewAdoner != null)
			{
				_cloneViewAdoner.CleanUp();
				_cloneViewAdoner = null;
			}

			base.OnDetaching();
		}
		#endregion //Attached / Detaching
		#region Init

		#region Init Behavior
		/// <summary>
		/// Each early return leaves the behavior inert, with no subscriptions and no chart
		/// structures. The order matters: axes need the diagram from SetChartDiagram, and
		/// SetToolsMenu (called inside CreateChartToolsPanel) reads the crosshair state set by
		/// SetChartCrosshair and the X axis created by CreateAxisX.
		/// </summary>
		protected virtual void InitBehaivior()
		{
			Grid associatedObject = AssociatedObject;
			if (associatedObject == null) return;

			_chart = (ChartControl)AssociatedObject.FindName("chart");
			if (_chart == null) return;

			_chartViewModel = associatedObject.DataContext as ChartViewModelBase;
			if (_chartViewModel == null) return;
			// Lets the view model ask for the chart's width. GetChartWidth goes through
			// Dispatcher.Invoke, so the view model may call it from any thread.
			_chartViewModel.GetChartWidth = GetChartWidth;

			_timeRangeItemsList = new List<LegendItemDisplayName>();

			SetChartDiagram();
			SetChartTitle(_chartViewModel.DisplayName);
			SetChartLegend();
			SetChartCrosshair();
			SetChartNavigationMode(_chartViewModel.NavigationMode);
			
			CreateAxisX();
			CreateAxisY();
			SetAdditionalStructures();
			CreateChartToolsPanel();
			SubscibeToEvents();

			// Either asks the view model to fetch data, which later raises ChartDataUpdatedEvent,
			// or runs the update path directly with null arguments when no request is needed. Both
			// routes end in ChartDataUpdatedEventHandlerAsync on the dispatcher.
			if (_chartViewModel.ISNeedSendRequestForDataOnLoading)
				_chartViewModel.GetInvestigationViewChartData(true, true);
			else
				ChartDataUpdatedEventHandler(null, null);
		}
		#endregion
		#region subscribtion
		/// <summary>
		/// The aggregator events are shared by all investigation views. Their handlers compare
		/// ParentViewID themselves to ignore traffic meant for other views.
		/// </summary>
		protected virtual void SubscibeToEvents()
		{
			_chartViewModel.ChartDataUpdatedEvent += ChartDataUpdatedEventHandler;			
			_chartViewModel.EventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(TryUpdateChartLegend);
			_chartViewModel.ChartOptionsUpdatedEvent += ChartOptionsUpdatedEventHandler;
			_chartViewModel.NotifyChartBehaviorQueryStartedEvent += NotifyChartBehaviorQueryStartedEventHandler;
			_chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Subscribe(ChartManipulationEventHandler);
			_chart.MouseDoubleClick += chart_MouseDoubleClick;
			_chartViewModel.EventAggregator.GetEvent<RenameTimeRangeEvent>().Subscribe(RenameLegendTimeFrameEventHandler);
        }

		protected virtual void UnSubscribeFromEvents()
		{
			if (_chartViewModel != null)
			{
				_chartViewModel.ChartDataUpdatedEvent -= ChartDataUpdatedEventHandler;
				_chartViewModel.ChartOptionsUpdatedEvent -= ChartOptionsUpdatedEventHandler;
				_chartViewModel.NotifyChartBehaviorQueryStartedEvent -= NotifyChartBehaviorQueryStartedEventHandler;
				_chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Unsubscribe(ChartManipulationEventHandler);
				_chartViewModel.EventAggregator.GetEvent<ServerDataUpdatedEvent>().Unsubscribe(TryUpdateChartLegend);
				_chart.MouseDoubleClick -= chart_MouseDoubleClick;
            }
		}

		/// <summary>
		/// Returns the pixel x of diagram argument 0 minus the chart's left padding, as computed by
		/// CalculateChartOffset. It is NaN when that position cannot be determined.
		/// </summary>
		internal double GetChartOffset()
		{
			return CalculateChartOffset();
		}

		/// <summary>
		/// Pads this chart so its plot area starts at maxOffset, the largest offset among the
		/// charts being aligned. Example: maxOffset 80 and an own offset of 50 give a left padding
		/// of 30. A NaN offset takes the whole 80, and a negative difference clamps to 0. Because
		/// CalculateChartOffset subtracts the current padding, repeated calls give the same result
		/// rather than accumulating.
		/// </summary>
		internal void SetChartOffSet(double maxOffset)
		{
			double currentOffset = CalculateChartOffset();
			double finalOffset = 0;
			if (double.IsNaN(currentOffset))
				finalOffset = maxOffset;
			else
			{
				finalOffset = maxOffset - currentOffset;
				if (finalOffset < 0)
				{
					finalOffset = 0;
				}
			}
			// Padding is assigned only when it differs, so an unchanged offset causes no extra
			// layout pass.
			if (_chart.Padding.Left != finalOffset && finalOffset >= 0)
			{
				_chart.Padding = new Thickness(finalOffset, 0, 0, 0);
			}
		}

		/// <summary>
		/// May be raised from any thread. BeginInvoke returns at once and runs the refresh at
		/// Background priority, behind input and rendering. An exception is logged, so one failed
		/// refresh does not propagate into the dispatcher loop.
		/// </summary>
		protected void ChartDataUpdatedEventHandler(object sender, EventArgs args)
		{
			_dispatcher.BeginInvoke(new Action(() =>
				{
					try
					{
						ChartDataUpdatedEventHandlerAsync();
					}
					catch (Exception ex)
					{
						UILoggerUtils.LogException(ex);
					}
				}), DispatcherPriority.Background);
		}

		/// <summary>
		/// Hook called for every ServerDataUpdatedEvent. The base implementation does nothing.
		/// </summary>
		protected virtual void TryUpdateChartLegend(BaseDataUpdatedEventArgs args)
		{
		}

		/// <summary>
		/// Queues the options change onto the dispatcher at Background priority. The actual work is
		/// in ChartOptionsUpdatedEventHandlerThredSafe.
		/// </summary>
		protected void ChartOptionsUpdatedEventHandler(ChartOptionsEventArgs chartOptions)
		{
			_dispatcher.BeginInvoke(new Action<ChartOptionsEventArgs>(ChartOptionsUpdatedEventHandlerThredSafe), DispatcherPriority.Background, chartOptions);
		}

		/// <summary>
		/// Each flag in the arguments is applied independently, so one event can change several
		/// things. The tools menu is rebuilt every time, because its captions reflect legend,
		/// crosshair and grid-line state.
		/// </summary>
		protected virtual void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
		{
			try
			{
				if (chartOptions.IsLegendBoxVisibilityChanged)
				{
					if (_chartViewModel.ChartDisplaySettings.IsLegendBoxVisible)
					{
						_chart.Legend.Visibility = Visibility.Visible;
					}
					else
					{
						_chart.Legend.Visibility = Visibility.Collapsed;
					}
				}

				if (chartOptions.NavigationMode.HasValue)
				{
					SetChartNavigationMode(chartOptions.NavigationMode.Value);
				}

				if (chartOptions.IsChartTitleUpdated.HasValue)
				{
					SetChartTitle(_chartViewModel.DisplayName);
				}

				if (chartOptions.IsChartDisplayModeChanged)
				{
					ChartDisplayModeChangedByParentEventHandler();
				}

				// The new brush is read from settings already updated by the caller.
				// SetAxisYInterlaced then turns interlacing on only for a white background.
				if (chartOptions.IsBackgroundColorChanged)
				{
					(_chart.Diagram as XYDiagram2D).DefaultPane.DomainBrush = new SolidColorBrush(_chartViewModel.ChartDisplaySettings.BackgroundColor);
					SetAxisYInterlaced();
				}
				SetToolsMenu();
			}
			catch (Exception ex)
			{
				UILoggerUtils.LogException(ex);
			}
		}

		/// <summary>
		/// Only SetChartOffsetEventArgs is acted on here. Other manipulation args, and any args for
		/// a different investigation view, are ignored.
		/// </summary>
		protected void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
		{
			if (chartManipulationEventArgs.InvestigationViewID != _chartViewModel.ParentViewID)
				return;
			if (chartManipulationEventArgs is SetChartOffsetEventArgs)
			{
				var args = chartManipulationEventArgs as SetChartOffsetEventArgs;
				SetChartOffsetEventArgsHandler(args);
			}
		}

		/// <summary>
		/// Renames legend custom items whose current text equals an entry's old name, taking only
		/// the first match per entry. Empty new names are skipped. When the item's Tag is a
		/// RangeMeasurement, its CustomName is updated too, so the name is kept on the measurement
		/// as well as on the legend.
		/// </summary>
		protected void RenameLegendTimeFrameEventHandler(RenameTimeRangeEventArgs renameTimeRangeEventArgs)
		{
			if (_chartViewModel != null)
				if (renameTimeRangeEventArgs.SourceViewID != _chartViewModel.ParentViewID)
					return;
			if (renameTimeRangeEventArgs != null)
			{
				foreach (var timeRange in renameTimeRangeEventArgs.TimeRangeList)
				{
					var currentTimeRange = _chart.Legend.CustomItems.FirstOrDefault(x => x.Text.Equals(timeRange.OldLegendName));

					if (currentTimeRange != null)
					{
						if (!string.IsNullOrEmpty(timeRange.NewLegendName))
						{
							currentTimeRange.Text = timeRange.NewLegendName;
							if (currentTimeRange.Tag != null)
							{
								RangeMeasurement measurement = currentTimeRange.Tag as RangeMeasurement;
								if (measurement != null)
								{
									measurement.CustomName = timeRange.NewLegendName;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// A new query starting clears series, axes and label maps, so old data is not shown while
		/// the new data loads.
		/// </summary>
		private void NotifyChartBehaviorQueryStartedEventHandler(object sender, EventArgs e)
		{
			ClearChartItems();
		}

		protected virtual void chart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
            
        }
		#endregion
		#region main structures creation
		/// <summary>
		/// The diagram must exist before CreateAxisX and CreateAxisY run. The zoom and scroll
		/// handlers attached here drive the X label rebuild and the Y label debounce timers.
		/// </summary>
		protected virtual void SetChartDiagram()
		{
			_chart.Padding = new Thickness(0, 0, 5, 0);

			XYDiagram2D diagram = new XYDiagram2D();
			diagram.NavigationOptions = new NavigationOptions();
			diagram.Zoom += diagram_Zoom;
			diagram.Scroll += diagram_Scroll;
			diagram.DefaultPane = new Pane();
			diagram.DefaultPane.DomainBrush = new SolidColorBrush(_chartViewModel.ChartDisplaySettings.BackgroundColor);
			_chart.Diagram = diagram;
			_chart.Diagram.SizeChanged += Diagram_SizeChanged;
		}

		/// <summary>
		/// When the crosshair is enabled, ShowArgumentLine is switched off and back on after each
		/// diagram resize, which makes the chart apply the argument line again at the new size.
		/// With the crosshair disabled or unset, nothing happens.
		/// </summary>
		private void Diagram_SizeChanged(object sender, SizeChangedEventArgs e)
		{
		    if (_chart.CrosshairEnabled.HasValue)
		    {
                if (_chart.CrosshairEnabled.Value) {
		            _chart.CrosshairOptions.ShowArgumentLine = false;
                    _chart.CrosshairOptions.ShowArgumentLine = true;
                }
            }
		}

		/// <summary>
		/// Dispatcher.Invoke blocks the caller until the UI thread has read ActualWidth. When
		/// called on the UI thread itself, it runs inline.
		/// </summary>
		protected double GetChartWidth()
		{
			return _dispatcher.Invoke<double>(() => _chart.ActualWidth);
		}

		/// <summary>
		/// Side margins are zero so the first and last points sit on the plot edges. Labels on this
		/// axis come from CalculateAxisLabels as custom labels rather than from automatic ticks.
		/// </summary>
		protected virtual void CreateAxisX()
		{
			XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
			if (diagram == null) return;

			diagram.AxisX = new AxisX2D
			{
				GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible,
				TickmarksMinorVisible = false,
				WholeRange = new Range() { SideMarginsValue = 0 },
				VisualRange = new Range() { SideMarginsValue = 0 },
				Label = new AxisLabel()
			};
		}

		/// <summary>
		/// The primary Y axis starts with automatic ranges. LayoutUpdated is hooked, and
		/// interlacing is applied to match the current background.
		/// </summary>
		protected virtual void CreateAxisY()
		{
			XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
			if (diagram == null) return;

			AxisY2D yAxisPrimary = new AxisY2D
			{
				GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible,
				TickmarksMinorVisible = false,
				WholeRange = new Range(),
				VisualRange = new Range(),
				Label = new AxisLabel()

			};
			yAxisPrimary.LayoutUpdated += axisY2D_LayoutUpdated;
			diagram.AxisY = yAxisPrimary;
			SetAxisYInterlaced();
		}

		/// <summary>
		/// Only widens the whole and visual range so they include [minP, maxP]; it never shrinks
		/// them. Inputs of float.MaxValue/float.MinValue or NaN, such as the (NaN, NaN) from
		/// CalculateMinMaxAxisValues for no data, leave the axis untouched. Example: an existing
		/// range of 0..10 with new data from -2..8 becomes -2..10.
		/// </summary>
		protected void SetAxis2DMinMax(Axis2D axis2D, float minP, float maxP)
		{
			bool isValuesChanged = false;
			if (minP != float.MaxValue && !float.IsNaN(minP) && maxP != float.MinValue && !float.IsNaN(maxP))
			{
				float minValue;

				if (axis2D.WholeRange.MinValue != null)
				{
					minValue = Convert.ToSingle(axis2D.WholeRange.MinValue);
					if (minP < minValue)
					{
						minValue = minP;
						isValuesChanged = true;
					}
				}
				else
				{
					minValue = minP;
					isValuesChanged = true;
				}

				float maxValue;

				if (axis2D.WholeRange.MaxValue != null)
				{
					maxValue = (float)axis2D.WholeRange.MaxValue;
					if (maxP > maxValue)
					{
						maxValue = maxP;
						isValuesChanged = true;
					}
				}
				else
				{
					maxValue = maxP;
					isValuesChanged = true;
				}

				if (isValuesChanged)
				{

					// A zero-width range is widened so the axis can be drawn. A range of 0 becomes
					// -0.5..0.5. A value of 200 becomes 199..201, because 0.5% of 200 is 1.
					if (minValue == maxValue)
					{// minValue == maxValue == 0
						if (minValue == 0)
						{
							minValue = -0.5f;
							maxValue = 0.5f;
						}
						else
						{
							maxValue = maxValue + (Math.Abs(maxValue) * 0.005f);
							minValue = minValue - (Math.Abs(minValue) * 0.005f);
						}
					}
					// Each range is reset to automatic and then pinned to the new bounds. Setting
					// the visual range to the same bounds as the whole range shows the full
					// widened span.
					axis2D.WholeRange.SetAuto();
					axis2D.WholeRange.SetMinMaxValues(minValue, maxValue);
					axis2D.VisualRange.SetAuto();
					axis2D.VisualRange.SetMinMaxValues(minValue, maxValue);

				}
			}
		}

		/// <summary>
		/// X arguments run from index 0 to n-1, so the range ends at n-1. Examples: 0 points give
		/// 9, 1 point gives 1 (a zero-width range is avoided), and 5 points give 4.
		/// </summary>
		protected virtual double GetAxisXRangeMaxValue()
		{
			double maxValue = 0;
			if (_chartNumberOfPoints == 0)
				maxValue = MAX_X_RANGE_CHART_HAS_NO_POINTS - 1;
			else if (_chartNumberOfPoints == 1)
				maxValue = 1;
			else
				maxValue = _chartNumberOfPoints - 1;
			return maxValue;
		}

		/// <summary>
		/// Interlacing is used only on a white background. Every other color turns it off.
		/// </summary>
		protected void SetAxisYInterlaced()
		{
			XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
			if (_chartViewModel.ChartDisplaySettings.BackgroundColor == Colors.White && diagram.AxisY != null)
				diagram.AxisY.Interlaced = true;
			else
				diagram.AxisY.Interlaced = false;
		}
		#endregion
		#endregion
		#region Cleanup and cleaning
		/// <summary>
		/// Exceptions from clearing are swallowed, so callers can always call Cleanup.
		/// </summary>
		public void Cleanup()
		{
			try
			{
				ClearChartItems();
			}
			catch (Exception)
			{
			}
		}

		public void CleanAdorner()
		{
			if (_cloneViewAdoner != null)
			{
				_cloneViewAdoner.ResetDiagramAdorner();
			}
		}

		public void ShowAdorner()
		{
			if (_cloneViewAdoner != null)
			{
				_cloneViewAdoner.ShowDiagramAdorner();
			}
		}

		public void HideAdorner()
		{
			if (_cloneViewAdoner != null)
			{
				_cloneViewAdoner.HideDiagramAdorner();
			}
		}

		/// <summary>
		/// Maps the slave view's start and end times into the master's numeric X range, using the
		/// whole range of the X axis. It converts those values to pixels with DiagramToPoint and
		/// subtracts the left padding before resizing the clone-view adorner. Nothing happens
		/// without the clone adorner, the chart or an XY diagram.
		/// </summary>
		public void ResizeAdorner(PQZDateTime masterStartTime, PQZDateTime masterEndTime, PQZDateTime slaveStartTime, PQZDateTime slaveEndTime)
		{
			if (_cloneViewAdoner != null)
			{
				if (_chart == null)
					return;

				XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
				if (diagram != null)
				{
					float minRange = 0, maxRange = 0;
					GetAxisMinMax(diagram.AxisX, true, out minRange, out maxRange);
					double slaveStartRange = DateTimeUtils.MapPQZDateTimeToNumeric(masterStartTime, masterEndTime, slaveStartTime, minRange, maxRange);

					double padding = _chart.Padding.Left;
					double slaveEndRange = DateTimeUtils.MapPQZDateTimeToNumeric(masterStartTime, masterEndTime, slaveEndTime, minRange, maxRange);

					var ptStart = diagram.DiagramToPoint(slaveStartRange, 0);
					var ptEnd = diagram.DiagramToPoint(slaveEndRange, 0);

					if (ptStart != null && ptEnd != null)
					{
						_cloneViewAdoner.ResizeDiagramAdorner(ptStart.Point.X - padding, ptEnd.Point.X - padding);
					}
				}
			}
		}

		/// <summary>
		/// Removes all series and secondary Y axes and hides the primary Y axis. The X whole range
		/// is reset only in Auto navigation, so a manual zoom keeps its range. The unit maps are
		/// emptied, so derived classes must register axes again on the next data update.
		/// </summary>
		protected virtual void ClearChartItems()
		{
			if (_chart == null)
                return;
			XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
			if (diagram != null)
			{
				diagram.Series.Clear();
				diagram.SecondaryAxesY.Clear();
				if (diagram.AxisY != null)
				{
					diagram.AxisY.Visible = false;
					diagram.AxisY.WholeRange.SetAuto();
				}
				if (diagram.AxisX != null)
				{
					diagram.AxisX.CustomLabels.Clear();
					if (_navigationMode == NavigationModeEnum.Auto)
						diagram.AxisX.WholeRange.SetAuto();
				}
			}
			_unitsToYAxisMap.Clear();
			_unitsToXAxisMap.Clear();

		}
		#endregion
		#region Chart title
		/// <summary>
		/// Rebuilds the title from scratch each time. Both the context-menu item and a double-click
		/// switch it into edit mode.
		/// </summary>
		protected void SetChartTitle(string titleName)
		{
			_chart.Titles.Clear();

			DevExpress.Xpf.Charts.Title titleToSet = new DevExpress.Xpf.Charts.Title();
			ContextMenu menu = new ContextMenu();
			MenuItem renameMenuTitle = new MenuItem
			{
				Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_EditChartTitleMenuItemTitle", "Edit chart title")
			};
			renameMenuTitle.Click += RenameMenuTitle_Clicked;
			menu.Items.Add(renameMenuTitle);
			titleToSet.ContextMenu = menu;
			titleToSet.Content = titleName;
			titleToSet.PreviewMouseDoubleClick += title_PreviewMouseDoubleClick;
			titleToSet.HorizontalAlignment = HorizontalAlignment.Left;
			titleToSet.FontSize = 12;
			titleToSet.FontWeight = FontWeights.Bold;
			titleToSet.Margin = new Thickness(30, 0, 0, 0);

			_chart.Titles.Add(titleToSet);
		}

		/// <summary>
		/// Unhooks this menu item and the double-click handler of every current title before
		/// MakeTitleEditable replaces them, so the old title objects keep no handlers.
		/// </summary>
		private void RenameMenuTitle_Clicked(object sender, RoutedEventArgs e)
		{
			MenuItem createdMenu = sender as MenuItem;
			if (createdMenu != null)
				createdMenu.Click -= RenameMenuTitle_Clicked;
			if (_chart.Titles != null)
			{
				foreach (DevExpress.Xpf.Charts.Title currentTitle in _chart.Titles)
				{
					currentTitle.PreviewMouseDoubleClick -= title_PreviewMouseDoubleClick;
				}
			}
			MakeTitleEditable();
		}

		private void title_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			DevExpress.Xpf.Charts.Title titleToSet = sender as DevExpress.Xpf.Charts.Title;
			if (titleToSet != null)
			{
				titleToSet.PreviewMouseDoubleClick -= title_PreviewMouseDoubleClick;
				if (titleToSet.ContextMenu != null)
				{
					foreach (MenuItem menu in titleToSet.ContextMenu.Items)
					{
						menu.Click -= RenameMenuTitle_Clicked;
					}
				}
			}

			MakeTitleEditable();
		}

		/// <summary>
		/// Replaces the title with one whose template is a TextBox parsed from XAML at runtime,
		/// capped at 100 characters. The current name is selected and focused. Enter, Escape or
		/// losing focus ends editing. If any step throws, the normal title is restored.
		/// </summary>
		private void MakeTitleEditable()
		{
			try
			{
				_chart.Titles.Clear();
				DevExpress.Xpf.Charts.Title titleToSet = new DevExpress.Xpf.Charts.Title();

				MemoryStream stream = new MemoryStream(Encoding.ASCII.GetBytes("<ControlTemplate>" +
					"<TextBox Name=\"renameTitleTextBox\" MinWidth=\"300\" MaxLength=\"100\" Margin=\"30,0,0,0\" FontSize=\"12\" FontWeight = \"Bold\" />" +
					"</ControlTemplate>"));
				ParserContext context = new ParserContext();
				context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
				context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
				ControlTemplate template = (ControlTemplate)XamlReader.Load(stream, context);

				template.TargetType = typeof(DevExpress.Xpf.Charts.Title);
				titleToSet.Template = template;
				titleToSet.ApplyTemplate();

				// FindName on the template works only after ApplyTemplate has built the visual
				// tree above.
				TextBox txtBox = (TextBox)titleToSet.Template.FindName("renameTitleTextBox", titleToSet);
				titleToSet.HorizontalAlignment = HorizontalAlignment.Left;
				_chart.Titles.Add(titleToSet);
				txtBox.Text = _chartViewModel.DisplayName;
				txtBox.SelectionStart = 0;
				txtBox.SelectionLength = txtBox.Text.Length;
				txtBox.Focus();
				txtBox.PreviewKeyDown += renameTitleTextBox_PreviewKeyDown;
				txtBox.PreviewLostKeyboardFocus += renameTitleTextBox_PreviewLostKeyboardFocus;
			}
			catch
			{
				SetChartTitle(_chartViewModel.DisplayName);
			}
		}
		/// <summary>
		/// Keys other than Escape and Enter pass through for normal typing. Escape discards the
		/// edit. Enter commits only non-blank text; on blank text the box stays in edit mode with
		/// its handlers attached.
		/// </summary>
		private void renameTitleTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if ((e.Key != Key.Escape) && (e.Key != Key.Return))
			{
				return;
			}

			if (e.Key == Key.Escape)
			{
				TextBox textBoxTitle = sender as TextBox;
				if (textBoxTitle != null)
				{
					textBoxTitle.PreviewKeyDown -= renameTitleTextBox_PreviewKeyDown;
					textBoxTitle.PreviewLostKeyboardFocus -= renameTitleTextBox_PreviewLostKeyboardFocus;
				}
				SetChartTitle(_chartViewModel.DisplayName);
				return;
			}

			if (e.Key == Key.Return)
			{
				TextBox textBoxTitle = sender as TextBox;
				if (textBoxTitle != null && !(string.IsNullOrEmpty(textBoxTitle.Text.Trim())))
				{
					textBoxTitle.PreviewKeyDown -= renameTitleTextBox_PreviewKeyDown;
					textBoxTitle.PreviewLostKeyboardFocus -= renameTitleTextBox_PreviewLostKeyboardFocus;
					_chartViewModel.DisplayName = textBoxTitle.Text;
					SetChartTitle(_chartViewModel.DisplayName);
				}
			}
		}
		/// <summary>
		/// On focus loss, non-blank text is committed. Blank text reverts to the existing
		/// DisplayName. In both cases the normal title is rebuilt.
		/// </summary>
		private void renameTitleTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			TextBox textBoxTitle = sender as TextBox;
			if (textBoxTitle != null && !(string.IsNullOrEmpty(textBoxTitle.Text.Trim())))
			{
				textBoxTitle.PreviewKeyDown -= renameTitleTextBox_PreviewKeyDown;
				textBoxTitle.PreviewLostKeyboardFocus -= renameTitleTextBox_PreviewLostKeyboardFocus;
				_chartViewModel.DisplayName = textBoxTitle.Text;
			}
			SetChartTitle(_chartViewModel.DisplayName);
		}
		#endregion
		#region Tools Panel
		/// <summary>
		/// The tools menu and the chart context menu both bind to properties of this behavior (it
		/// is set as their DataContext). Because both property values are assigned before the
		/// bindings are created, no change notification is needed. The context menu is built only
		/// if the chart has none. FindResource throws when "MenuItemStyle" is missing, which the
		/// catch logs.
		/// </summary>
		protected void CreateChartToolsPanel()
		{
			var toolsPanel = (ContentControl)AssociatedObject.FindName("chartToolsPanelContentControl");
			if (toolsPanel == null)
				return;

			var toolsMenu = (Menu)toolsPanel.Template.FindName("chartToolsMenu", toolsPanel);
			if (toolsMenu != null)
			{
				ToolsPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>();
				var root = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ToolsMenuItemTitle", "Tools"), null, null);
				ContentlMenuItems = root.Children;
				ToolsPanelMenuItems.Add(root);

				var binding = new Binding("ToolsPanelMenuItems");
				toolsMenu.DataContext = this;
				toolsMenu.SetBinding(ItemsControl.ItemsSourceProperty, binding);

				SetToolsMenu();
			}
			try
			{
				if (this._chart.ContextMenu == null)
				{
					var style = AssociatedObject.FindResource("MenuItemStyle") as Style;
					this._chart.ContextMenu = new ContextMenu();
					if (style != null)
					{
						this._chart.ContextMenu.ItemContainerStyle = style;
					}
					var binding = new Binding("ContentlMenuItems");
					this._chart.ContextMenu.DataContext = this;
					this._chart.ContextMenu.SetBinding(ItemsControl.ItemsSourceProperty, binding);
				}
			}
			catch (Exception ex)
			{
				UILoggerUtils.LogException(ex);
			}
		}

		/// <summary>
		/// Rebuilds the root's children in place, in this order: legend toggle, crosshair toggle,
		/// background color, grid lines, export, the display-mode toggle when the chart type allows
		/// it, and the axis settings when at least one Y axis is registered. Each toggle's caption
		/// reflects the current state, and its command flips that state and calls this method
		/// again.
		/// </summary>
		protected virtual void SetToolsMenu()
		{
			if (ToolsPanelMenuItems == null)
				return;

			var toolsMenu = ToolsPanelMenuItems.First();
			toolsMenu.Children.Clear();

			var showLengedBox = _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible;
			string showLegendBoxCaption = string.Empty;
			ICommand showLegendBoxCommand = null;

			if (showLengedBox)
			{
				showLegendBoxCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLegendMenuItemTitle", "Hide legend box");
				showLegendBoxCommand = new DelegateCommand(() => { HideLegendBox(true); });
			}
			else
			{
				showLegendBoxCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowLegendMenuItemTitle", "Show legend box");
				showLegendBoxCommand = new DelegateCommand(() => { ShowLegendBox(true); });
			}

			var legendBox = new BaseMenuItemViewModel(showLegendBoxCaption, showLegendBoxCommand, null);
			toolsMenu.Children.Add(legendBox);

			var isCrosshairVisible = _chart.CrosshairEnabled.HasValue && _chart.CrosshairEnabled.Value;
			string crosshairMenuItemTitle = string.Empty;
			ICommand crosshairMenuItemCommand = null;

			if (isCrosshairVisible)
			{
				crosshairMenuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideCrosshairMenuItemTitle", "Hide crosshair");
				crosshairMenuItemCommand = new DelegateCommand(HideCrosshair);
			}
			else
			{
				crosshairMenuItemTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowCrosshairMenuItemTitle", "Show crosshair");
				crosshairMenuItemCommand = new DelegateCommand(ShowCrosshair);
			}

			var crosshair = new BaseMenuItemViewModel(crosshairMenuItemTitle, crosshairMenuItemCommand, null);
			toolsMenu.Children.Add(crosshair);

			var changeBackgroundColor = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ChangeBackgroundColorMenuItemTitle", "Change background color"),
																new DelegateCommand(ChangeBackgroundColor), null);
			toolsMenu.Children.Add(changeBackgroundColor);

			// The grid-line caption follows the X axis. With no XY diagram or X axis it defaults
			// to the "Hide" caption.
			bool isAxisXGridLinesVisible = true;
			XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
			if (diagram != null && diagram.AxisX != null)
				isAxisXGridLinesVisible = diagram.AxisX.GridLinesVisible;
			var showHideAxisGridLines = new BaseMenuItemViewModel(isAxisXGridLinesVisible ? TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideGridLinesMenuItemTitle", "Hide grid lines") :
																							TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowGridLinesMenuItemTitle", "Show grid lines"),
																new DelegateCommand(ShowHideAxisGridLines), null);
			toolsMenu.Children.Add(showHideAxisGridLines);

			var exportMenu = CreateExportMenuItem();
			toolsMenu.Children.Add(exportMenu);

			if (CommonChartUtils.IsChartNorminalizationAllowed(_chartViewModel.ChartType))
			{
				var nominalizeMenu = CreateRegularNormalizedDisplayMode();
				toolsMenu.Children.Add(nominalizeMenu);
			}

			if (CommonInvestigationUtils.IsAxisYSettingsFeatureSupported(_chartViewModel.ChartType) && _unitsToYAxisMap.Count > 0)
			{
				var axisSettingsMenu = CreateAxisSettingsMenuItem();
				toolsMenu.Children.Add(axisSettingsMenu);
			}
		}

		/// <summary>
		/// Publishes a request to split this chart within its parent view. The request is handled
		/// by subscribers of ChartManipulationEvent.
		/// </summary>
		protected void SplitToCharts()
		{
			var splitToCharts = new SplitToChartsEventArgs();
			splitToCharts.InvestigationViewID = _chartViewModel.ParentViewID;
			splitToCharts.ChartID = _chartViewModel.ID;
			_chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Publish(splitToCharts);
		}

		/// <summary>
		/// Offers the display mode opposite to the current one: Normalized offers Regular, and any
		/// other mode offers Normalized.
		/// </summary>
		private BaseMenuItemViewModel CreateRegularNormalizedDisplayMode()
		{
			string caption = string.Empty;
			ChartDisplayMode newDisplayMode = ChartDisplayMode.Regular;
			if (_chartViewModel.ChartDisplaySettings.DisplayMode == ChartDisplayMode.Normalized)
			{
				caption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_RegularDisplayMode", "Regular display mode");
				newDisplayMode = ChartDisplayMode.Regular;
			}
			else
			{
				caption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItem_NormalizedDisplayMode", "Normalized display mode");
				newDisplayMode = ChartDisplayMode.Normalized;
			}
			return new BaseMenuItemViewModel(caption, new DelegateCommand(() => SetChartDisplayMode(newDisplayMode)), null);
		}

		/// <summary>
		/// Adds one entry per registered Y axis. Units folded into normalization are shown as a
		/// single "Nominal" entry, guarded by isNorminalAxisExists. When the units code parses as
		/// UnitsEnum, its description is used as the title; otherwise the raw code is shown.
		/// </summary>
		protected virtual BaseMenuItemViewModel CreateAxisSettingsMenuItem()
		{
			string axisSettingsTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_AxisSettingsTitle", "Axis Y settings");
			string axisCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AxisSettings_AxisCaption", "Axis");
			BaseMenuItemViewModel rootMenuItem = new BaseMenuItemViewModel(axisSettingsTitle, null, null);

			bool isNorminalAxisExists = false;
			foreach (var units in _unitsToYAxisMap.Keys)
			{
				string unitsCode = units;
				if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, units))
					unitsCode = UnitsEnum.Nominal.ToString();

				string unitsTitle = unitsCode;
				UnitsEnum unitsEnum = UnitsEnum.PowerFactor;
				if (Enum.TryParse(unitsCode, out unitsEnum))
				{
					unitsTitle = unitsEnum.Description();
				}
				if (unitsEnum != UnitsEnum.Nominal || (unitsEnum == UnitsEnum.Nominal && !isNorminalAxisExists))
				{
					// Visible is a nullable bool here. Only axes explicitly set to false are left
					// out; null and true are listed. When units are remapped to Nominal, the map
					// must contain a Nominal key, because the indexer throws otherwise.
					if (((bool?)_unitsToYAxisMap[unitsCode].Visible).HasValue && ((bool?)_unitsToYAxisMap[unitsCode].Visible).HasValue && _unitsToYAxisMap[unitsCode].Visible == false)
					{
						continue;
					}

					string unitsTitleString = string.Empty;
					if (!string.IsNullOrWhiteSpace(unitsTitle))
					{
						unitsTitleString = " [" + unitsTitle + "]";
					}

					// The command passes this behavior, which implements IAxisSettingsProvider, to
					// the dialog controller together with the units code captured for this entry.
					BaseMenuItemViewModel menuItem = new BaseMenuItemViewModel(axisCaption + unitsTitleString,
																					new DelegateCommand(() => _chartViewModel.InvestigationDialogController.AxisSettingsCommand.Invoke(unitsCode, this, true)), null);
					rootMenuItem.Children.Add(menuItem);

					if (unitsEnum == UnitsEnum.STD_CAP_IND)  // CAP/IND axis cannot be changed in ChartControl
					{
						menuItem.IsEnabled = false;
					}

					if (unitsEnum == UnitsEnum.Nominal)
						isNorminalAxisExists = true;
				}
			}
			return rootMenuItem;
		}

		/// <summary>
		/// Builds the Export submenu: clipboard copy, export to an image file through the dialog
		/// controller, and export to Excel.
		/// </summary>
		private BaseMenuItemViewModel CreateExportMenuItem()
		{
			BaseMenuItemViewModel exportMenu = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_Export", "Export"), null, null);

			BaseMenuItemViewModel copyChartToClipboard = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_CopyChartToClipboard", "Copy chart to clipboard"),
																					new DelegateCommand(CopyChartToClipboard), null);
			exportMenu.Children.Add(copyChartToClipboard);

			BaseMenuItemViewModel exportChartToImage = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportChartToImage", "Export chart to image"),
																					new DelegateCommand(ExportChartToImage), null);
			exportMenu.Children.Add(exportChartToImage);

			BaseMenuItemViewModel exportChartToExcel = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportChartToExcel", "Export chart to Excel"), new DelegateCommand(
																						() => { ExportChart(ExportDataType.Excel); }), null);
			exportMenu.Children.Add(exportChartToExcel);
			return exportMenu;
		}

		/// <summary>
		/// Passing true stores the visibility in the display settings, for user actions. Passing
		/// false changes only the screen, as the status-driven path does. The menu is rebuilt so
		/// its caption flips.
		/// </summary>
		protected void ShowLegendBox(bool saveState)
		{
			if (saveState)
			{
				_chartViewModel.ChartDisplaySettings.IsLegendBoxVisible = true;
			}
			_chart.Focus();
			_chart.Legend.Visibility = Visibility.Visible;
			SetToolsMenu();
		}

		protected void HideLegendBox(bool saveState)
		{
			if (saveState)
			{
				_chartViewModel.ChartDisplaySettings.IsLegendBoxVisible = false;
			}
			_chart.Focus();
			_chart.Legend.Visibility = Visibility.Collapsed;
			SetToolsMenu();
		}

		/// <summary>
		/// On a failed load, the legend is hidden without saving and every registered Y axis is
		/// hidden. Otherwise a legend that settings want shown but that is collapsed, for example
		/// after an earlier failure, is shown again.
		/// </summary>
		protected virtual void SetChartElementsVisibilityAccordingToChartStatus()
		{
			if (_chartViewModel.Status == ChartDataStatus.Fail)
			{
				HideLegendBox(false);
				foreach (AxisY2D currentAxisY in _unitsToYAxisMap.Values)
					currentAxisY.Visible = false;
			}
			else if (_chartViewModel.ChartDisplaySettings.IsLegendBoxVisible && _chart.Legend.Visibility == Visibility.Collapsed)
			{
				ShowLegendBox(false);
			}
		}

		/// <summary>
		/// Persists the choice, enables the crosshair and its argument line, and refreshes the
		/// menu. A TrendChartBehavior also enables its crosshair-mode menu item.
		/// </summary>
		protected void ShowCrosshair()
		{
			_chartViewModel.ChartDisplaySettings.IsCrosshairVisible = true;
			_chart.CrosshairEnabled = true;
			_chart.CrosshairOptions.ShowArgumentLine = true;
			SetToolsMenu();
			if (this is TrendChartBehavior)
				(this as TrendChartBehavior).CrosshairModeMenuItemEnabled = true;
		}

		protected void HideCrosshair()
		{
			_chartViewModel.ChartDisplaySettings.IsCrosshairVisible = false;
			_chart.CrosshairEnabled = false;
			_chart.CrosshairOptions.ShowArgumentLine = false;
			SetToolsMenu();
			if (this is TrendChartBehavior)
				(this as TrendChartBehavior).CrosshairModeMenuItemEnabled = false;
		}
		/// <summary>
		/// A null result from the color command leaves the background unchanged. Otherwise the pane
		/// brush and the stored setting are updated, and interlacing is re-evaluated for the new
		/// color.
		/// </summary>
		private void ChangeBackgroundColor()
		{
			Color? selectedColor = _chartViewModel.InvestigationDialogController.GetColorCommand.Invoke(_chartViewModel.ChartDisplaySettings.BackgroundColor);
			if (selectedColor != null)
			{
				(_chart.Diagram as XYDiagram2D).DefaultPane.DomainBrush = new SolidColorBrush(selectedColor.Value);
				_chartViewModel.ChartDisplaySettings.BackgroundColor = selectedColor.Value;
				SetAxisYInterlaced();
			}

		}

		/// <summary>
		/// A single stored flag drives grid lines on both axes. The flag is flipped first and then
		/// copied to each axis that exists.
		/// </summary>
		protected void ShowHideAxisGridLines()
		{
			XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;

			if (diagram != null)
			{
				_chartViewModel.ChartDisplaySettings.IsGridLinesVisible = !_chartViewModel.ChartDisplaySettings.IsGridLinesVisible;

				if (diagram.AxisX != null)
					diagram.AxisX.GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible;
				if (diagram.AxisY != null)
					diagram.AxisY.GridLinesVisible = _chartViewModel.ChartDisplaySettings.IsGridLinesVisible;
				SetToolsMenu();
			}
		}

		/// <summary>
		/// The image comes from the view model's layout provider, which may be this behavior or
		/// another chart. It is decoded into a Bitmap and divided by DEFAULT_DPI_RATIO.
		/// RenderChartToImage multiplies its pixel size by the same ratio, so when this behavior is
		/// the provider the clipboard image returns to the configured export size. Passing true to
		/// SetDataObject keeps the data on the clipboard after the application exits.
		/// </summary>
		protected void CopyChartToClipboard()
		{
			System.Drawing.Bitmap bitmap;
			int imageHeight = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;
			int imageWidth = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
			try
			{
                if (_chartViewModel != null)
                {
					using (MemoryStream stream = new MemoryStream())
					{
						((IImageProvider)_chartViewModel.GetChartLayoutProvider()).GetImage(stream, imageWidth, imageHeight, null);
						bitmap = new System.Drawing.Bitmap(stream);
						bitmap = InvestigationViewViewModelBase.ResizeImage(bitmap, (int)(bitmap.Width / Globals.DEFAULT_DPI_RATIO), (int)(bitmap.Height / Globals.DEFAULT_DPI_RATIO));
						DataObject imageObject = new DataObject();
						imageObject.SetData(DataFormats.Bitmap, bitmap, true);
						Clipboard.SetDataObject(imageObject, true);
					}
                }
            }
			catch (Exception ex)
			{
				UILoggerUtils.LogException(ex);
			}
		}

		protected void ExportChartToImage()
		{
            _chartViewModel.InvestigationDialogController.ExportChartToImageCommand.Invoke(this);
        }

		protected void ExportChart(ExportDataType exportDataType)
		{
            _chartViewModel.InvestigationDialogController.ExportChartDataCommand.Invoke(this, exportDataType);
        }

		#endregion Tools Panel
		#region legend
		/// <summary>
		/// The crosshair label sits 60 pixels below the mouse. Drawing its content is left to the
		/// derived class's chart_CustomDrawCrosshair.
		/// </summary>
		protected virtual void SetChartCrosshair()
		{
			_chart.CrosshairEnabled = _chartViewModel.ChartDisplaySettings.IsCrosshairVisible;
			_chart.CrosshairOptions = new CrosshairOptions()
			{
				CommonLabelPosition = new CrosshairMousePosition() { Offset = new System.Windows.Point() { X = 0, Y = 60 } }
			};
			_chart.CustomDrawCrosshair += chart_CustomDrawCrosshair;
		}

		/// <summary>
		/// The legend sits below the plot, left-aligned and horizontal, with a 30-pixel left margin
		/// matching the title. Its context menu hides it or opens the rename dialog, and a
		/// double-click also opens the rename dialog.
		/// </summary>
		protected virtual void SetChartLegend()
		{
			Legend legend = new Legend();
			legend.HorizontalPosition = HorizontalPosition.Left;
			legend.VerticalPosition = DevExpress.Xpf.Charts.VerticalPosition.BottomOutside;
			legend.IndentFromDiagram = new Thickness(0);
			legend.Margin = new Thickness(30, 0, 0, 0);
			legend.Orientation = Orientation.Horizontal;
			legend.Padding = new Thickness(0);
			legend.FontSize = 12;
			legend.FontWeight = FontWeights.Bold;

			ContextMenu menu = new ContextMenu();
			MenuItem hideLegendMenuItem = new MenuItem();
			hideLegendMenuItem.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideLegendMenuItemTitle", "Hide legend box");
			hideLegendMenuItem.Click += hideLegendMenuItem_Click;
			menu.Items.Add(hideLegendMenuItem);
			MenuItem renameLegendItemsMenuItem = new MenuItem();
			renameLegendItemsMenuItem.Header = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_RenameLegendItemsMenuItemTitle", "Rename legend items");
			renameLegendItemsMenuItem.Click += renameLegendItemsMenuItem_Click;
			menu.Items.Add(renameLegendItemsMenuItem);
			legend.ContextMenu = menu;

			_chart.Legend = legend;
			_chart.Legend.Visibility = _chartViewModel.ChartDisplaySettings.IsLegendBoxVisible ? Visibility.Visible : Visibility.Collapsed;
			_chart.Legend.PreviewMouseDoubleClick += Legend_PreviewMouseDoubleClick;
		}

		private void Legend_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			renameLegendItemsMenuItem_Click(sender, e);
		}

		/// <summary>
		/// HideLegendBox saves the hidden state and already rebuilds the menu.
		/// </summary>
		protected void hideLegendMenuItem_Click(object sender, RoutedEventArgs e)
		{
			HideLegendBox(true);
			SetToolsMenu();
		}

		/// <summary>
		/// Collects series names and legend custom items as (original, current) pairs. Time-range
		/// items take their original name from the RangeMeasurement tag; other items use their text
		/// for both. After the dialog is confirmed, series are renamed, the time-range renames are
		/// copied into the shared list, and the list is published, so every view in the same
		/// parent, including this one, renames matching legend items.
		/// </summary>
		protected virtual void renameLegendItemsMenuItem_Click(object sender, RoutedEventArgs e)
		{
            try
            {
                List<string> seriesDisplayNames = new List<string>();
                List<Tuple<string, string>> oldAndCurrentSeriesDisplayNamePairs = new List<Tuple<string, string>>();

                var currentTimeRangeItems = new List<string>();

                XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;

                if (diagram != null)
                {
                    foreach (var seriesItem in diagram.Series)
                    {
                        seriesDisplayNames.Add(seriesItem.DisplayName);
                    }
                }

                if(_chart.Legend != null && _chart.Legend.CustomItems != null && _chart.Legend.CustomItems.Count > 0)
                {
                    foreach(var customLegendItem in _chart.Legend.CustomItems)
                    {                        
                        var timeRange = customLegendItem.Tag as RangeMeasurement;
                        if(timeRange != null && timeRange.OriginalName != null)
                        {
                            currentTimeRangeItems.Add(timeRange.OriginalName);
                            oldAndCurrentSeriesDisplayNamePairs.Add(new Tuple<string, string>(timeRange.OriginalName, customLegendItem.Text));
                        }
                        else
                        {
                            oldAndCurrentSeriesDisplayNamePairs.Add(new Tuple<string, string>(customLegendItem.Text, customLegendItem.Text)); 
                        }
                    }
                }
               
                // Time ranges no longer present in the legend are dropped. Example: if the list
                // holds originals A and B but the legend now has only A, the entry for B is
                // removed before the dialog sees the list.
                _timeRangeItemsList.RemoveAll(x => !currentTimeRangeItems.Contains(x.OriginalLegendName));

                var view = new RenameLegendItemsView();
                var viewModel = new RenameLegendItemsViewModel(seriesDisplayNames, oldAndCurrentSeriesDisplayNamePairs, _timeRangeItemsList);

                view.DataContext = viewModel;
                view.ShowDialog();
                if (viewModel.SaveChanges != null && (bool)viewModel.SaveChanges && viewModel.LegendItems != null && viewModel.LegendItems.Count > 0)
                {
                    var customNameList = viewModel.LegendItems;                   
                    var timeRangeItemsList = viewModel.TimeRangeItems;

                    // Series are matched by index. The dialog's LegendItems must be in the same
                    // order as diagram.Series, and a series is renamed only when its current name
                    // still equals that entry's old name.
                    for (int i = 0; i < diagram.Series.Count; i++)
                    {
                        var item = diagram.Series[i];
                        if (item.DisplayName.Equals(customNameList[i].OldLegendName))
                        {
                            if (!string.IsNullOrEmpty(customNameList[i].NewLegendName))
                            {
                                CreateCustomNameForLegendItem(customNameList[i], item);
                                item.DisplayName = customNameList[i].NewLegendName;
                            }
                        }
                    }

                    foreach (var timeRange in timeRangeItemsList)
                    {
                        // Only entries already in the shared list are updated, matched by old
                        // name. Empty new names are ignored.
                        var currentTimeRange = _timeRangeItemsList.FirstOrDefault(x => x.OldLegendName.Equals(timeRange.OldLegendName));

                        if (currentTimeRange != null)
                        {
                            if (!string.IsNullOrEmpty(timeRange.NewLegendName))
                            {
                                currentTimeRange.NewLegendName = timeRange.NewLegendName;
                            }
                        }
                    }
                 
                    if (_chartViewModel != null)
                    {   
                        var rangeArgs = new RenameTimeRangeEventArgs();
                        rangeArgs.SourceViewID = _chartViewModel.ParentViewID;
                        rangeArgs.TimeRangeList = _timeRangeItemsList;
                        _chartViewModel.EventAggregator.GetEvent<RenameTimeRangeEvent>().Publish(rangeArgs);

						// OldLegendName is advanced to the new name only after a 2-second delay on
						// a thread-pool thread. Handlers of the event just published match legend
						// text against OldLegendName, so they still find the previous name; the
						// next rename then matches the renamed text.
						Task.Run(async () => {
							await Task.Delay(TimeSpan.FromSeconds(2));
							foreach (var item in timeRangeItemsList)
							{
								var finalTimeRange = _timeRangeItemsList.FirstOrDefault(x => x.OldLegendName.Equals(item.OldLegendName) && item.OriginalLegendName.Equals(x.OriginalLegendName));
								if (finalTimeRange != null && !string.IsNullOrEmpty(item.NewLegendName) && !item.OldLegendName.Equals(item.NewLegendName))
								{
									finalTimeRange.OldLegendName = item.NewLegendName;
								}
							}
						});
					}
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Copies a series rename onto the matching measurement parameter's CustomName, so the name
        /// is kept on the data source. A parameter without a custom name is matched by its
        /// generated legend name; one with a custom name is matched by that name. Data sources of
        /// other types are left unchanged.
        /// </summary>
        protected virtual void CreateCustomNameForLegendItem(LegendItemDisplayName legendDisplayName, DevExpress.Xpf.Charts.Series item)
		{
			if (ChartDataSource is MeasurementParametersChartDataSource)
			{
				var dateSource = ChartDataSource as MeasurementParametersChartDataSource;
				if (dateSource != null)
				{
					var containers = dateSource.GetComponentsWithSelectedParametersContainer();
					foreach (var componentsWithSelectedParametersContainer in containers.GetAllComponents())
					{
						HashSet<MeasurementParameterDataSource> components;
						containers.TryGetComponentSelectedParameters(componentsWithSelectedParametersContainer, out components);

						foreach (var measurementParameter in components)
						{
							var nameToCompare = CommonInvestigationUtils.CreateParameterLegendName(_chartViewModel.ChartDataSource, measurementParameter);
							if (string.IsNullOrEmpty(measurementParameter.CustomName))
							{
								if (item.DisplayName.Equals(nameToCompare))
								{
									measurementParameter.CustomName = legendDisplayName.NewLegendName;
								}
							}
							else if (item.DisplayName.Equals(measurementParameter.CustomName))
							{
								measurementParameter.CustomName = legendDisplayName.NewLegendName;
							}
						}
					}
				}
			}
		}

		#endregion
		#region navigation mode
		/// <summary>
		/// Changes are batched between BeginInit and EndInit. Manual mode enables axis navigation
		/// and stops both adorners. Auto mode resets the zoom, disables navigation, and creates
		/// both adorners on first use, adds them to the diagram's adorner layer and starts them.
		/// The clone adorner is also wired to the view model's visibility callback.
		/// </summary>
		protected virtual void SetChartNavigationMode(NavigationModeEnum navigationMode)
		{
			XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
			if (diagram != null)
			{
				diagram.BeginInit();

				if (navigationMode == NavigationModeEnum.Manual)
				{
					_navigationMode = NavigationModeEnum.Manual;
					diagram.EnableAxisXNavigation = true;
					diagram.EnableAxisYNavigation = true;
					// The handler is removed before being added, so it stays subscribed exactly
					// once however often the mode is set. It swallows wheel input in both modes.
					diagram.PreviewMouseWheel -= diagram_PreviewMouseWheel;
					diagram.PreviewMouseWheel += diagram_PreviewMouseWheel;

					if (_diagramAdoner != null)
					{
						_diagramAdoner.StopLisining();
					}

					if (_cloneViewAdoner != null)
					{
						_cloneViewAdoner.StopLisining();
					}
				}
				else
				{
					_navigationMode = NavigationModeEnum.Auto;

					ResetZoom(diagram);

					diagram.EnableAxisXNavigation = false;
					diagram.EnableAxisYNavigation = false;
					diagram.PreviewMouseWheel -= diagram_PreviewMouseWheel;
					diagram.PreviewMouseWheel += diagram_PreviewMouseWheel;

					AdornerLayer adonerLayer = AdornerLayer.GetAdornerLayer(diagram);

					if (_diagramAdoner == null)
					{
						_diagramAdoner = new DrillInDiagramAdorner(diagram);
						_diagramAdoner.ParentChart = _chart;
						adonerLayer.Add(_diagramAdoner);
					}
					_diagramAdoner.StartLisining();

					if (_cloneViewAdoner == null)
					{
						_cloneViewAdoner = new DrillInAndCloneViewDiagramAdorner(diagram);
						_chartViewModel.OnVisibilityChangedHandler = new Action<bool>(_cloneViewAdoner.HideShowAdorner);
						_cloneViewAdoner.ParentChart = _chart;
						adonerLayer.Add(_cloneViewAdoner);
					}
					_cloneViewAdoner.StartLisining();
				}
				diagram.EndInit();
			}
		}

		/// <summary>
		/// Returns every axis to its automatic visual range. X labels are recomputed for
		/// 0..GetAxisXRangeMaxValue(). Each Y axis's labels are recomputed from its whole range,
		/// because the visual range may still hold the old zoomed values.
		/// </summary>
		protected virtual void ResetZoom(XYDiagram2D diagram)
		{
			if (diagram.AxisX != null)
			{
				diagram.AxisX.VisualRange.SetAuto();
				diagram.AxisX.CustomLabels.Clear();

				double maxRange = GetAxisXRangeMaxValue();
				List<CustomAxisLabel> labels = CalculateAxisLabels(0, maxRange);
				diagram.AxisX.CustomLabels.AddRange(labels);
			}

			foreach (string units in _unitsToXAxisMap.Keys)
			{
				_unitsToXAxisMap[units].VisualRange.SetAuto();	
			}
			foreach (string units in _unitsToYAxisMap.Keys)
			{
				_unitsToYAxisMap[units].VisualRange.SetAuto();
				CalculateAxisYCustomLabels(units, true);				
			}
           
        }

		/// <summary>
		/// Marking the event handled stops the diagram from zooming or scrolling with the mouse
		/// wheel.
		/// </summary>
		protected void diagram_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			e.Handled = true;
		}

		/// <summary>
		/// Returns early when neither the X nor the Y range changed. Any pending timer is stopped,
		/// unhooked and disposed before a new one starts, so Y labels are rebuilt once, 200 ms
		/// after the last zoom, while X labels are rebuilt immediately.
		/// </summary>
		protected virtual void diagram_Zoom(object sender, XYDiagram2DZoomEventArgs e)
		{
			if (e.OldXRange.Min == e.NewXRange.Min && e.OldXRange.Max == e.NewXRange.Max && e.OldYRange.Min == e.NewYRange.Min && e.OldYRange.Max == e.NewYRange.Max)
				return;
			if (_zoomingTimer != null)
			{
				_zoomingTimer.Stop();
				_zoomingTimer.Elapsed -= _zoomingTimer_Elapsed;
				_zoomingTimer.Dispose();
			}
			_zoomingTimer = new System.Timers.Timer(DEFAULT_ZOOMING_TIME_IN_MILLISECONDS);
			_zoomingTimer.Elapsed += _zoomingTimer_Elapsed;
			_zoomingTimer.Start();
	
			ZoomOnAxisX(sender, e);
		}

		/// <summary>
		/// Runs on a thread-pool thread. The handler unhooks itself because the timer repeats by
		/// default, limiting it to one recalculation. Invoke blocks the pool thread until the UI
		/// thread has rebuilt the Y labels, and exceptions are logged there.
		/// </summary>
		protected void _zoomingTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			_zoomingTimer.Elapsed -= _zoomingTimer_Elapsed;
			_dispatcher.Invoke(new Action(() => {
				try 
					{ CalculateAxisYCustomLabels(); } 
				catch (Exception ex)
					{ UILoggerUtils.LogException(ex); } }), DispatcherPriority.Background);
		}

		/// <summary>
		/// Rebuilds X labels for the new X range via the derived CalculateAxisLabels. A Y-only zoom
		/// leaves the X labels untouched. If no labels result, the axis is left with none.
		/// </summary>
		protected virtual void ZoomOnAxisX(object sender, XYDiagram2DZoomEventArgs e)
		{
			double oldMinValue = (double)e.OldXRange.MinValue,
				   oldMaxValue = (double)e.OldXRange.MaxValue,
				   newMinValue = (double)e.NewXRange.MinValue,
				   newMaxValue = (double)e.NewXRange.MaxValue;
			if (oldMinValue == newMinValue && oldMaxValue == newMaxValue)
				return;

			List<CustomAxisLabel> labels = CalculateAxisLabels(newMinValue, newMaxValue);
			XYDiagram2D diagram = sender as XYDiagram2D;
			diagram.AxisX.CustomLabels.Clear();
			if (labels.Count > 0)
			{
				diagram.BeginInit();
				diagram.AxisX.CustomLabels.AddRange(labels);
				diagram.EndInit();
			}
		}

		/// <summary>
		/// Same debounce as diagram_Zoom, using its own timer, followed by an immediate X label
		/// rebuild.
		/// </summary>
		protected virtual void diagram_Scroll(object sender, XYDiagram2DScrollEventArgs e)
		{
			if (e.OldXRange.Min == e.NewXRange.Min && e.OldXRange.Max == e.NewXRange.Max && e.OldYRange.Min == e.NewYRange.Min && e.OldYRange.Min == e.NewYRange.Min)
				return;			

			if (_scrolingTimer != null)
			{
				_scrolingTimer.Stop();
                _scrolingTimer.Elapsed -= _scrolingTimer_Elapsed;
                _scrolingTimer.Dispose();
			}
			_scrolingTimer = new System.Timers.Timer(DEFAULT_SCROLING_TIME_IN_MILLISECONDS);
			_scrolingTimer.Elapsed += _scrolingTimer_Elapsed;
			_scrolingTimer.Start();
			
			ScrollOnAxisX(sender, e);
		}

		/// <summary>
		/// Like the zoom timer handler: unhooks itself so the repeating timer triggers once, then
		/// recomputes all Y labels on the dispatcher.
		/// </summary>
		private void _scrolingTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			_scrolingTimer.Elapsed -= _scrolingTimer_Elapsed;
			_dispatcher.Invoke(new Action(() => { 
				try 
					{ CalculateAxisYCustomLabels(); } 
				catch (Exception ex) 
					{ UILoggerUtils.LogException(ex); } }), DispatcherPriority.Background);
		}

		/// <summary>
		/// Same as ZoomOnAxisX but for scroll arguments: X labels are regenerated for the new X
		/// range, or cleared if the derived class returns none.
		/// </summary>
		protected virtual void ScrollOnAxisX(object sender, XYDiagram2DScrollEventArgs e)
		{
			double oldMinValue = (double)e.OldXRange.MinValue,
				   oldMaxValue = (double)e.OldXRange.MaxValue,
				   newMinValue = (double)e.NewXRange.MinValue,
				   newMaxValue = (double)e.NewXRange.MaxValue;
			if (oldMinValue == newMinValue && oldMaxValue == newMaxValue)
				return;

			List<CustomAxisLabel> labels = CalculateAxisLabels(newMinValue, newMaxValue);
			XYDiagram2D diagram = sender as XYDiagram2D;
			diagram.AxisX.CustomLabels.Clear();
			if (labels.Count > 0)
			{
				diagram.BeginInit();
				diagram.AxisX.CustomLabels.AddRange(labels);
				diagram.EndInit();
			}
		}

		/// <summary>
		/// Recomputes labels for every registered Y axis from its current visual range.
		/// </summary>
		protected void CalculateAxisYCustomLabels()
		{
			foreach (string units in _unitsToYAxisMap.Keys)
			{
				this.CalculateAxisYCustomLabels(units);
			}		
		}

		/// <summary>
		/// In Normalized mode, units that allow normalization are read from the shared Nominal
		/// axis, which must then be in the map. Hidden axes are skipped. Saved axis settings pin
		/// both ranges and the step only in Auto navigation. Non-auto settings also remove side
		/// margins, so exactly Min..Max is shown. Otherwise the range comes from GetAxisMinMax.
		/// </summary>
		protected virtual void CalculateAxisYCustomLabels(string unitsCode, bool forceTakeWholeRange = false)
		{			
			string modifiedUnitsCode = unitsCode;
			
			if (CommonChartUtils.IsNorminalizationAllowed(_chartViewModel.ChartDisplaySettings.DisplayMode, _chartViewModel.ChartType, modifiedUnitsCode))
				modifiedUnitsCode = UnitsEnum.Nominal.ToString();
			
			AxisY2D currentAxisY = _unitsToYAxisMap[modifiedUnitsCode];
			float minRange, maxRange;		
			float? manualStep = null;

			if (currentAxisY.Visible == null || currentAxisY.Visible == true)
			{
				AxisSettings axisSettings;
				if (_chartViewModel.ChartDisplaySettings.UnitsToAxisSettingsMap.TryGetValue(modifiedUnitsCode, out axisSettings) && this._navigationMode == NavigationModeEnum.Auto)
				{
					minRange = axisSettings.Min;
					maxRange = axisSettings.Max;
					manualStep = axisSettings.Step;
					if (currentAxisY.WholeRange != null)
						currentAxisY.WholeRange.SetMinMaxValues(minRange, maxRange);
					if (currentAxisY.VisualRange != null)
						currentAxisY.VisualRange.SetMinMaxValues(minRange, maxRange);
					if (!axisSettings.IsAutoSettings)
					{
						currentAxisY.WholeRange.AutoSideMargins = false;
						currentAxisY.WholeRange.SideMarginsValue = 0;

						currentAxisY.VisualRange.AutoSideMargins = false;
						currentAxisY.VisualRange.SideMarginsValue = 0;
					}
				}
				else
				{
                    GetAxisMinMax(currentAxisY, forceTakeWholeRange, out minRange, out maxRange);
                }
                
                List<CustomAxisLabel> labels = CalculateYXAxisLabels(modifiedUnitsCode, minRange, maxRange, manualStep);
                currentAxisY.CustomLabels.BeginInit();
                currentAxisY.CustomLabels.Clear();
                currentAxisY.CustomLabels.AddRange(labels);
                currentAxisY.CustomLabels.EndInit();
            }
		}

		/// <summary>
		/// Prefers the actual visual range. It falls back to the whole range when a bound is
		/// missing, NaN or infinite, when the range is exactly 0..1 (an axis not yet sized to
		/// data), or when forced.
		/// </summary>
		protected static void GetAxisMinMax(Axis2D axis, bool forceTakeWholeRange, out float minRange, out float maxRange)
		{
			minRange = axis.VisualRange.ActualMinValue == null ? float.NaN : Convert.ToSingle(axis.VisualRange.ActualMinValue);
			maxRange = axis.VisualRange.ActualMaxValue == null ? float.NaN : Convert.ToSingle(axis.VisualRange.ActualMaxValue);
			if (float.IsNaN(minRange) || float.IsInfinity(minRange) ||
				float.IsNaN(maxRange) || float.IsInfinity(maxRange) ||
				(minRange == 0 && maxRange == 1) || forceTakeWholeRange)	// Initial values should be taken from whole range
			{
				minRange = Convert.ToSingle(axis.WholeRange.ActualMinValue);
				maxRange = Convert.ToSingle(axis.WholeRange.ActualMaxValue);
			}
		}
		/// <summary>
		/// Calculates and creates axis labels with units
		/// </summary>
		/// <param name="min">minimum value of axis range</param>
		/// <param name="max">maximum value of axis range</param>
		/// <param name="manualStep">manual Axis Step</param>
		protected List<CustomAxisLabel> CalculateYXAxisLabels(string units, float min, float max, float? manualStep = null)
		{
			string unitsDisplayName = units;
			// Try to resolve units Descrition for known no localized units (if Description Attribute exists).
			UnitsEnum resolvedUnitsEnum;
			if(Enum.TryParse(units, out resolvedUnitsEnum))
			{
				unitsDisplayName = resolvedUnitsEnum.Description();
			}

			List<CustomAxisLabel> labels = new List<CustomAxisLabel>();
			float step;
			if (manualStep.HasValue)
				step = manualStep.Value;
			else
				step = CommonChartUtils.CalculateStep(min, max, DEFAULT_NUMBER_OF_LABELS);
			float maxPoint = CommonChartUtils.FindFirstRoundedPoint(max, step);
			double point = maxPoint;
			// If the units code did not parse, resolvedUnitsEnum holds the enum's default value
			// here and falls into the general branch with the raw code as the display name.
			if (resolvedUnitsEnum == UnitsEnum.STD_CAP_IND)
			{
				CreateCapIndLabels(min, step, maxPoint, labels);
			}
			else if (resolvedUnitsEnum == UnitsEnum.PowerFactor && (min == 0f && max == 0f || (min == 0f && max == 1f) || (min == 1f && max == 1f)))
			{
				CustomAxisLabel label = new CustomAxisLabel(0d, "0");
				labels.Add(label);
				label = new CustomAxisLabel(1d, "1");
				labels.Add(label);
			}
			else
			{

				if (resolvedUnitsEnum == UnitsEnum.DegreesRad)
				{
					unitsDisplayName = CommonChartUtils.GetAngleDescription(FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode);
				}

				// Nominal (percentage) axes use the percentage decimal places; all others use the
				// general number decimal places.
				ushort accuracy = resolvedUnitsEnum == UnitsEnum.Nominal ? LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces :
																			LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;

				double minPoint = min;
				if (Math.Abs(max - min) > 0)
				{
					while (point > minPoint)
					{
						string pointLabel = NumericFormatUtils.Format(point, unitsDisplayName, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), accuracy);
						CustomAxisLabel label = new CustomAxisLabel(point, pointLabel);
						labels.Add(label);
						point -= step;
					}
				}
				else
				{
					string pointLabel = NumericFormatUtils.Format(minPoint, unitsDisplayName, LocalizationSettings.Instance.NumberFormatSettings.GetCulture(), accuracy);
					CustomAxisLabel label = new CustomAxisLabel(minPoint, pointLabel);
					labels.Add(label);
				}
			}
			return labels;
		}

		/// <summary>
		/// The axis value is kept as is, and only the text is converted. In CosPhi mode the text is
		/// 1 - |p|: p = 0.2 gives "0.8 CAP" and p = -0.2 gives "0.8 IND". In percentage mode p is
		/// shifted by 2 toward zero first: p = 0.5 gives temp -1.5, text -0.5 CAP; p = -0.5 gives
		/// temp 1.5, text -0.5 IND. Any other display mode adds no labels.
		/// </summary>
		protected virtual void CreateCapIndLabels(float min, float step, float maxPoint, List<CustomAxisLabel> labels)
		{
			string unitsDisplayName = string.Empty;
			float originalPoint = maxPoint;
			double point = originalPoint;
			float tempPoint;
			float pointInSelectedMode = originalPoint;
            int accuracy = LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
            var cultureInfo = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();

            var powerFactorDiplayMode = FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;

			if (powerFactorDiplayMode == PowerFactorDisplayModeEnum.CosPhi)
			{
				while (point > min)
				{
					tempPoint = (float)point;
					pointInSelectedMode = (float)(1f - Math.Abs(tempPoint));
					// Rounding to 6 places removes the float error that builds up from subtracting
					// the step repeatedly before the value is formatted.
					pointInSelectedMode = (float)Math.Round(pointInSelectedMode, 6);
					if (tempPoint <= -1f || (tempPoint < 1f && tempPoint > 0))
					{ 
						unitsDisplayName = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
					}
					else
					{
						unitsDisplayName = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
					}
					double pointValue = (float)Math.Round(point, 6);
                    string pointLabel = Math.Round(pointInSelectedMode, accuracy).ToString(cultureInfo) + " " + unitsDisplayName;
					CustomAxisLabel label = new CustomAxisLabel(pointValue, pointLabel);
					labels.Add(label);
					point -= step;
				}
			}
			else if (powerFactorDiplayMode == PowerFactorDisplayModeEnum.PercentageOfCapInd)
			{
				while (point > min)
				{
					if(point < 0)
					{ 
						tempPoint = (float)(point) + 2f;
					}
					else
					{
						tempPoint = (float)(point) - 2f;
					}

					if (point < 0)
					{ 
						pointInSelectedMode = 1f - tempPoint;
					}
                    else
					{ 
						pointInSelectedMode = tempPoint + 1f;
					}

					pointInSelectedMode = (float)Math.Round(pointInSelectedMode, 6);
					if (tempPoint <= -1f || (tempPoint < 1f && tempPoint > 0))
					{ 
						unitsDisplayName = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Cap", "CAP");
					}
					else
					{
						unitsDisplayName = TranslationManager.Instance.TranslateOrSetDefault("Common_UnitsEnum_Ind", "IND");
					}

					double pointValue = (float)Math.Round(point, 6);
                    string pointLabel = Math.Round(pointInSelectedMode, accuracy).ToString(cultureInfo) + " " + unitsDisplayName;
					CustomAxisLabel label = new CustomAxisLabel(pointValue, pointLabel);
					labels.Add(label);
					point -= step;
				}
			}
		}
		#endregion
		#region Side Logic
		/// <summary>
		/// Hook for derived classes to build extra structures during init. It runs after the axes
		/// exist and before the tools panel and subscriptions.
		/// </summary>
		protected virtual void SetAdditionalStructures()
		{
			return;
		}

		protected void axisY2D_LayoutUpdated(object sender, EventArgs e)
		{
			if (_navigationMode != NavigationModeEnum.Manual && CommonInvestigationUtils.IsCanSyncWithOtherCharts(_chartViewModel.ChartType) &&
				_chartViewModel.IsVisible && _chartViewModel.IsChartsDataLoading == false)
			{
			}
		}

		/// <summary>
		/// Acts only for visible charts whose type can sync with others, and ignores an infinite or
		/// NaN max offset. The formula is the same as in SetChartOffSet, but the padding is
		/// assigned even when it is unchanged.
		/// </summary>
		private void SetChartOffsetEventArgsHandler(SetChartOffsetEventArgs setChartOffsetArgs)
		{
			if (!_chartViewModel.IsVisible)
				return;
		    if (!CommonInvestigationUtils.IsCanSyncWithOtherCharts(_chartViewModel.ChartType))
		        return;

            double maxOffset = setChartOffsetArgs.MaxOffset;
			if (Double.IsInfinity(maxOffset) || Double.IsNaN(maxOffset))
				return;
			double currentOffset = CalculateChartOffset();
			double finalOffset = 0;
			if (double.IsNaN(currentOffset))
				finalOffset = maxOffset;
			else
			{
				finalOffset = maxOffset - currentOffset;
				if (finalOffset < 0)
				{
					finalOffset = 0;
				}
			}
			if (finalOffset >= 0)
			{
				_chart.Padding = new Thickness(finalOffset, 0, 0, 0);
			}
		}

		/// <summary>
		/// Publishes only when the offset moved by more than one pixel. Example: stored 40 and
		/// current 40.6 publish nothing; a current 42 is stored and announced, so the other charts
		/// can realign.
		/// </summary>
		protected void CalculateAndUpdateChartOffset()
		{
			double currentOffset = CalculateChartOffset();
			if (Math.Abs(_chartViewModel.ChartOffset - currentOffset) <= 1)
				return;
			_chartViewModel.ChartOffset = currentOffset;
			var updateOffset = new ChartOffsetUpdatedEventArgs();
			updateOffset.InvestigationViewID = _chartViewModel.ParentViewID;
			updateOffset.ChartID = _chartViewModel.ID;
			_chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Publish(updateOffset);
		}

		/// <summary>
		/// Returns 0 with no chart, and NaN when the diagram is not XY. It also returns 0 when
		/// every series is empty or there are no series, and NaN when argument 0 has no finite
		/// pixel position. Otherwise it returns that pixel x minus the left padding, clamped at 0.
		/// </summary>
		protected double CalculateChartOffset()
		{

			if (_chart == null)
				return 0;

			XYDiagram2D diagram = _chart.Diagram as XYDiagram2D;
			if (diagram == null) return double.NaN;

			if (diagram.Series.All(x => x.Points.Count == 0))
				return 0;

			var firstPoint = diagram.DiagramToPoint(0, 0);

			if (double.IsNaN(firstPoint.Point.X) || double.IsInfinity(firstPoint.Point.X))
			{
				return double.NaN;
			}
			double offset = 0;
			offset = firstPoint.Point.X - _chart.Padding.Left;
			if (offset < 0)
				offset = 0;
			return offset;
		}

		/// <summary>
		/// Runs the full data update synchronously. It is reached from the options handler, which
		/// already runs on the dispatcher.
		/// </summary>
		protected virtual void ChartDisplayModeChangedByParentEventHandler()
		{
			ChartDataUpdatedEventHandlerAsync();
		}

		/// <summary>
		/// Y values of NaN are ignored. Null input, empty input or all-NaN input gives (NaN, NaN),
		/// which SetAxis2DMinMax treats as "no change".
		/// </summary>
		protected static Tuple<float, float> CalculateMinMaxAxisValues(IEnumerable<FENROBEX.CommonUI.Data.Point> points)
		{
			if (points == null || points.Count() == 0)
			{
				return new Tuple<float, float>(float.NaN, float.NaN);
			}
			var filteredPoints = points.Where(p => !float.IsNaN(p.Y));
			if (filteredPoints == null || filteredPoints.Count() == 0)
			{
				return new Tuple<float, float>(float.NaN, float.NaN);
			}
			var min = filteredPoints.Min(p => p.Y);
			var max = filteredPoints.Max(p => p.Y);
			return new Tuple<float, float>(min, max);
		}

		#endregion Side Logic

		#region Events

		#region IExportChartToImage
		/// <summary>
		/// The parent Grid is temporarily set to the configured export size and laid out again, so
		/// the chart renders at that size. The finally block restores the previous Width and
		/// Height, including NaN for auto-sized grids, even when the catch returns early. Export
		/// errors are swallowed.
		/// </summary>
		public void SaveAs(string filePath)
		{
			int imageWidth = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
			int imageHeight = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;
			double actualWidth = imageWidth;
			double actualHeight = imageHeight;
			Grid parentGrid = null;

			try
			{
				parentGrid = VisualTreeHelper.GetParent(_chart) as Grid;
				if (parentGrid != null)
				{
					actualWidth = parentGrid.Width;
					actualHeight = parentGrid.Height;
					parentGrid.Width = imageWidth;
					parentGrid.Height = imageHeight;
					parentGrid.UpdateLayout();
				}
				_chart.ExportToImage(filePath);
			}
			catch
			{
				return;
			}
			finally
			{
				if (parentGrid != null)
				{
					parentGrid.Width = actualWidth;
					parentGrid.Height = actualHeight;
					parentGrid.UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Same temporary resize and restore as SaveAs, but the image is written to the given
		/// stream.
		/// </summary>
		public void Export(Stream stream)
		{
			int imageWidth = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
			int imageHeight = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;
			double actualWidth = imageWidth;
			double actualHeight = imageHeight;
			Grid parentGrid = null;

			try
			{
				parentGrid = VisualTreeHelper.GetParent(_chart) as Grid;
				if (parentGrid != null)
				{
					actualWidth = parentGrid.Width;
					actualHeight = parentGrid.Height;
					parentGrid.Width = imageWidth;
					parentGrid.Height = imageHeight;
					parentGrid.UpdateLayout();
				}
				_chart.ExportToImage(stream);
			}
			catch
			{
				return;
			}
			finally
			{
				if (parentGrid != null)
				{
					parentGrid.Width = actualWidth;
					parentGrid.Height = actualHeight;
					parentGrid.UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Description|pattern pairs in the format used by standard file dialogs, listing the image
		/// types offered for export.
		/// </summary>
		public string GetSupportedFileTypesFilter()
		{
			return @"JPEG Image (.jpeg)|*.jpeg|Png Image (.png)|*.png|Bitmap Image (.bmp)|*.bmp|Gif Image (.gif)|*.gif|Tiff Image (.tiff)|*.tiff|Wmf Image (.wmf)|*.wmf";
		}

		/// <summary>
		/// Non-positive or missing sizes fall back to the export settings. A hidden chart is made
		/// visible for the render, and the crosshair is turned off. After the grid resize, the
		/// pixel size is multiplied by DEFAULT_DPI_RATIO, the height is reduced by
		/// EXPORT_GRID_HEIGHT_MARGIN, and the result is rendered at DEFAULT_DPI and saved as PNG.
		/// The finally block restores visibility, the crosshair per settings, the argument line and
		/// the grid size.
		/// </summary>
		protected virtual void RenderChartToImage(Stream stream, int? width = null, int? height = null)
		{
			int imageWidth = width.HasValue && width.Value > 0 ? width.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx;
			int imageHeight = height.HasValue && height.Value > 0 ? height.Value : FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx;
			double actualWidth = imageWidth;
			double actualHeight = imageHeight;
			Grid parentGrid = null;
			bool needCloseAfter = false;

			try
			{
				if (!_chartViewModel.IsVisible)
				{
					_chartViewModel.IsVisible = true;
					needCloseAfter = true;
				}
				_chart.CrosshairEnabled = false;
				_chart.CrosshairOptions.ShowArgumentLine = false;
				parentGrid = VisualTreeHelper.GetParent(_chart) as Grid;
				if (parentGrid != null)
				{
					actualWidth = parentGrid.Width;
					actualHeight = parentGrid.Height;
					parentGrid.Width = imageWidth;
					parentGrid.Height = imageHeight;
					parentGrid.UpdateLayout();
				}
				imageWidth = (int)(imageWidth * Globals.DEFAULT_DPI_RATIO);
				imageHeight = (int)(imageHeight * Globals.DEFAULT_DPI_RATIO) - Globals.EXPORT_GRID_HEIGHT_MARGIN;
				RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(imageWidth, imageHeight, Globals.DEFAULT_DPI, Globals.DEFAULT_DPI, System.Windows.Media.PixelFormats.Pbgra32);
				renderTargetBitmap.Render(_chart);
				PngBitmapEncoder encoder = new PngBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
				encoder.Save(stream);
			}
			catch
			{
				return;
			}
			finally
			{
				if (needCloseAfter)
				{
					_chartViewModel.IsVisible = false;
				}
				if (_chartViewModel.ChartDisplaySettings.IsCrosshairVisible)
					_chart.CrosshairEnabled = true;
				_chart.CrosshairOptions.ShowArgumentLine = true;
				if (parentGrid != null)
				{
					parentGrid.Width = actualWidth;
					parentGrid.Height = actualHeight;
					parentGrid.UpdateLayout();
				}
			}
		}

		#endregion
		#region IImageProvider
		/// <summary>
		/// Runs the render on the UI thread at Background priority and blocks the caller until the
		/// PNG has been written to the stream.
		/// </summary>
		public void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
		{
			_dispatcher.Invoke(new Action<Stream, int?, int?>(RenderChartToImage), DispatcherPriority.Background, stream, width, height);
		}
		#endregion
		#region INotifyPropertyChanged 
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Copying the delegate to a local before the null check means a handler removed on another
		/// thread cannot cause a null call between check and invoke.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
				handler(this, e);
			}
		}
        #endregion
        #region IChartLayoutProvider

        public ChartDisplayMode ChartDisplayMode { get { return _chartViewModel.ChartDisplaySettings.DisplayMode; } }
		public ChartDataSourceBase ChartDataSource { get { return _chartViewModel.ChartDataSource; } }
		public string ChartDisplayName { get { return _chartViewModel.DisplayName; } }
		/// <summary>
		/// Returns the workspace's current angle mode or power-factor display mode for exports. Any
		/// other requested type yields null.
		/// </summary>
		public async virtual Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
		{
			if (additionalDataType == ExportAdditionalDataType.Angle)
			{
				return FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode;
			}
			else if (additionalDataType == ExportAdditionalDataType.PowerFactor)
			{
				return FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;
			}
			return null;
		}
        #endregion IChartLayoutProvider

        #region IAxisSettingsProvider
        /// <summary>
        /// Saved settings are returned as the stored object itself. Otherwise auto settings are
        /// built from the axis's current range, with a step aimed at DEFAULT_NUMBER_OF_LABELS. The
        /// units code must then be in the Y axis map, because the indexer throws otherwise.
        /// </summary>
        public virtual AxisSettings GetAxisCurrentSettings(string unitsCode, bool isAxisY = true)
        {
            if (_chartViewModel.ChartDisplaySettings.UnitsToAxisSettingsMap.ContainsKey(unitsCode))
            {
				return _chartViewModel.ChartDisplaySettings.UnitsToAxisSettingsMap[unitsCode];
            }
            float minRange, maxRange;
			float manualStep;
			GetAxisMinMax(_unitsToYAxisMap[unitsCode], false, out minRange, out maxRange);
			manualStep = CommonChartUtils.CalculateStep(minRange, maxRange, DEFAULT_NUMBER_OF_LABELS);
			return new AxisSettings() { Min = minRange, Max = maxRange, Step = manualStep, IsAutoSettings = true };
        }

        /// <summary>
        /// Auto settings delete any saved entry and, only if one existed, recompute the axis range
        /// through the derived class and relabel. Manual settings are stored, as the passed
        /// instance, and applied only when no entry exists or Min, Max or Step differs, so an
        /// unchanged dialog result causes no relabel.
        /// </summary>
        public virtual void ApplyAxisSettings(string unitsCode, AxisSettings axisSettings, bool isAxisY = true)
        {
            if (axisSettings.IsAutoSettings)
            {
                if (_chartViewModel.ChartDisplaySettings.UnitsToAxisSettingsMap.ContainsKey(unitsCode))
				{
                    _chartViewModel.ChartDisplaySettings.UnitsToAxisSettingsMap.Remove(unitsCode);
                    RecalculateAxisYMinMax(unitsCode);
                    CalculateAxisYCustomLabels(unitsCode);
                }
            }
            else
            {
                if (!_chartViewModel.ChartDisplaySettings.UnitsToAxisSettingsMap.ContainsKey(unitsCode) || 
                    (_chartViewModel.ChartDisplaySettings.UnitsToAxisSettingsMap.ContainsKey(unitsCode) &&
                    (_chartViewModel.ChartDisplaySettings.UnitsToAxisSettingsMap[unitsCode].Max != axisSettings.Max || 
                    _chartViewModel.ChartDisplaySettings.UnitsToAxisSettingsMap[unitsCode].Min != axisSettings.Min || 
                    _chartViewModel.ChartDisplaySettings.UnitsToAxisSettingsMap[unitsCode].Step != axisSettings.Step)))
				{
					_chartViewModel.ChartDisplaySettings.UnitsToAxisSettingsMap[unitsCode] = axisSettings;
                    CalculateAxisYCustomLabels(unitsCode);
                }
            }
        }
        #endregion IAxisSettingsProvider

        #endregion //Events
    }
}

/*
 * View model for a real-time investigation view. It builds chart view models from the view data
 * source and drives a repeating query loop. IsQueryRunning is the on/off switch: set it true and
 * execute QueryCommand, and RunQuery subscribes to each chart's data-updated event and requests
 * data. ChartDataUpdatedEventHandler counts the charts down; once all have answered and the query
 * is still running, it waits an interval based on the resolution and schedules RunQuery again on
 * the dispatcher. If RunQuery runs while IsQueryRunning is false, it stops the charts and enters
 * pause mode, so the next running round resets the trend charts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Interfaces;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Utils;
using TelroLor;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;

namespace FENROBEX.Client.Investigation.ViewModels
{
	public class RealTimeInvestigationViewViewModel : InvestigationViewViewModelBase
	{
		private RealTimeInvestigationViewContainerViewModel _investegationRTViewContainer;

		/// <summary>
		/// Set by a stop round and cleared after the next start round; while set, that start round
		/// resets every trend chart.
		/// </summary>
		protected bool _inPauseMode;

		public RealTimeInvestigationViewContainerViewModel Parent => _investegationRTViewContainer;

		public override Nullable<IntervalSynchronized> SelectedResolution
		{
			get
			{
				return _selectedResolution;
			}
			set
			{
				_selectedResolution = value;
				RaisePropertyChanged("SelectedResolution");
				// Every chart other than a RealTimeWaveFormChartViewModel is cast to
				// IRealTimeBehaviour and its session stopped; waveform charts keep running.
				foreach (ChartViewModelBase item in ChartsContainer)
				{
					if (!(item is RealTimeWaveFormChartViewModel))
					{
						((IRealTimeBehaviour)item).StopRealTimeSession();
					}
				}
			}
		}

		public override DateTime SelectedStartDate
		{
			get
			{
				IUtcOffsetSettings utcOffset = LocalizationSettings.Instance.UtcOffset;
				PQZDateTime startTime = ViewDataSource.StartTime;
				// The time is rebuilt from TicksTelroLor, its TicksDateTimeFormat ticks are read
				// as UTC, and the result is shifted by the configured UTC offset. Assignments to
				// this property are ignored, since the date always comes from ViewDataSource.
				startTime = new PQZDateTime(startTime.TicksTelroLor);
				return utcOffset.ConvertFromUTC(new DateTime(startTime.TicksDateTimeFormat, DateTimeKind.Utc));
			}
			set
			{
			}
		}

		public override DateTime SelectedEndDate
		{
			get
			{
				IUtcOffsetSettings utcOffset = LocalizationSettings.Instance.UtcOffset;
				PQZDateTime endTime = ViewDataSource.EndTime;
				endTime = new PQZDateTime(endTime.TicksTelroLor);
				return utcOffset.ConvertFromUTC(new DateTime(endTime.TicksDateTimeFormat, DateTimeKind.Utc));
			}
			set
			{
			}
		}

		public override bool IsQueryRunning
		{
			get
			{
				return base.IsQueryRunning;
			}
			set
			{
				// Keeps _isDataLoading and every chart's IsDataLoading in step with the query
				// flag.
				base.IsQueryRunning = value;
				_isDataLoading = value;
				foreach (ChartViewModelBase item in ChartsContainer)
				{
					item.IsDataLoading = _isQueryRunning;
					if (item.ChartType == ChartDisplayType.Trend)
					{
						RealTimeTrendChartViewModel realTimeTrendChartViewModel = item as RealTimeTrendChartViewModel;
						if (realTimeTrendChartViewModel != null)
						{
							// Zoom is turned off while querying and back on when stopped. The
							// ChartType test and the cast must both match, or the chart's zoom is
							// left unchanged.
							realTimeTrendChartViewModel.EnableDisableZoom(!_isQueryRunning);
						}
					}
					if (item.ChartType == ChartDisplayType.RealTimeWaveform)
					{
						RealTimeWaveFormChartViewModel realTimeWaveFormChartViewModel = item as RealTimeWaveFormChartViewModel;
						if (realTimeWaveFormChartViewModel != null)
						{
							realTimeWaveFormChartViewModel.EnableDisableZoom(!_isQueryRunning);
						}
					}
				}
				// These commands and the export menu item depend on the query state, so their
				// enabled state is re-evaluated.
				AddNewInvestigationViewChartCommand.RaiseCanExecuteChanged();
				NormalizeChartsCommand.RaiseCanExecuteChanged();
				ChangeChartsBackgroundColorCommand.RaiseCanExecuteChanged();
				ShowHideLegendCommand.RaiseCanExecuteChanged();
				SetIsEnabledExportMenuItem();
			}
		}

		public RealTimeInvestigationViewViewModel(IEventAggregator eventAggregator, ILoggerFacade logger, IInvestigationService investigationService, IInvestigationDialogController investigationDialogController, InvestigationViewDataSource viewDataSource, InvestigationViewModel investigationsViewsHolder, CreationMode mode, RealTimeInvestigationViewContainerViewModel investegationViewContainer)
			: base(eventAggregator, logger, investigationService, investigationDialogController, viewDataSource, investigationsViewsHolder, mode, investegationViewContainer)
		{
			// QueryCommand can execute only while a resolution is selected.
			QueryCommand = new DelegateCommand(QueryCommandHandler, CanExecuteQueryCommandHandler);
			_investegationRTViewContainer = investegationViewContainer;
			// InitData must run before InitMenus, because the top panel menu looks for trend
			// charts in ChartsContainer.
			InitData();
			InitMenus();
			// Views loaded from a workspace start paused. Other modes set IsQueryRunning first so
			// that RunQuery takes its start branch.
			if (mode != CreationMode.LoadFromWorkspace)
			{
				IsQueryRunning = true;
				QueryCommand.Execute();
			}
		}

		protected override void CloneView()
		{
			CloneInvestigationViewContainerEventArgs cloneInvestigationViewContainerEventArgs = new CloneInvestigationViewContainerEventArgs();
			cloneInvestigationViewContainerEventArgs.InvestigationViewID = _investegationRTViewContainer.MasterVM.ID;
			// The master view's data source is cloned, and its charts are told not to request data
			// on load; the clone is then published as a ChartManipulationEvent.
			cloneInvestigationViewContainerEventArgs.MasterViewDataSource = (InvestigationViewDataSource)_investegationRTViewContainer.MasterVM.ViewDataSource.Clone();
			foreach (ChartDataSourceBase item in cloneInvestigationViewContainerEventArgs.MasterViewDataSource.ChartsContainer)
			{
				item.ISNeedSendRequestForDataOnLoading = false;
			}
			_eventAggregator.GetEvent<ChartManipulationEvent>().Publish(cloneInvestigationViewContainerEventArgs);
		}

		protected override void InitData()
		{
			if (_viewDataSource != null)
			{
				DisplayName = _viewDataSource.DisplayName;
				SetAvailableResolutions();
				// SetAvailableResolutions clears _selectedResolution, so the stored resolution is
				// applied after it; otherwise QueryCommand could not execute.
				_selectedResolution = _viewDataSource.Resolution.SyncIntervalEnum;
				InitCharts();
				RaisePropertyChanged("IsViewTopPanelEnabled");
			}
		}

		protected override void InitMenus()
		{
			InitTabHeaderMenuItems();
			InitViewTopPanelMenuItems();
		}

		protected override void SetAvailableResolutions(int whishedPoints = 0)
		{
			// Offers a fixed list of five resolutions whatever whishedPoints is, and clears the
			// current selection.
			_availableResolutions = new List<ValueAndDescription>
			{
				new ValueAndDescription
				{
					Value = IntervalSynchronized.Oneminute,
					Description = EnumHelper.Description(IntervalSynchronized.Oneminute)
				},
				new ValueAndDescription
				{
					Value = IntervalSynchronized.Fiveminutes,
					Description = EnumHelper.Description(IntervalSynchronized.Fiveminutes)
				},
				new ValueAndDescription
				{
					Value = IntervalSynchronized.Onehour,
					Description = EnumHelper.Description(IntervalSynchronized.Onehour)
				},
				new ValueAndDescription
				{
					Value = IntervalSynchronized.Onehalfhour,
					Description = EnumHelper.Description(IntervalSynchronized.Onehalfhour)
				},
				new ValueAndDescription
				{
					Value = IntervalSynchronized.Oneday,
					Description = EnumHelper.Description(IntervalSynchronized.Oneday)
				}
			};
			_selectedResolution = null;
			RaisePropertyChanged("AvailableResolutions", "SelectedResolution");
		}

		protected override void InitCharts()
		{
			if (_viewDataSource != null && _viewDataSource.ChartsContainer != null && _viewDataSource.ChartsContainer.Count != 0)
			{
				foreach (ChartDataSourceBase item in _viewDataSource.ChartsContainer)
				{
					// Each chart is registered by its data source ID and hooked to the
					// query-started notification; the first chart is then selected and expanded.
					ChartViewModelBase chartViewModelBase = _chartFactory.CreateChart(item);
					chartViewModelBase.NotifyParentViewQueryStartedEvent += ChartDataQueryStartedEventHandler;
					_chartsViewModelMap.Add(item.ID, chartViewModelBase);
					ChartsContainer.Add(chartViewModelBase);
				}
				if (ChartsContainer.Count > 0)
				{
					SelectedItem = ChartsContainer[0];
					ChartsContainer[0].IsExpanded = true;
				}
			}
		}

		public override void SetStartAndEndTimeAccordingToData()
		{
		}

		protected override void ChangeName()
		{
			try
			{
				string text = _investigationDialogController.RenameCommand(DisplayName);
				// The rename is applied only when the new name is non-blank and differs from the
				// container's name. Both the container and this view take the new name, and any
				// exception is logged instead of thrown.
				if (!string.IsNullOrWhiteSpace(text) && !_investegationRTViewContainer.DisplayName.Equals(text))
				{
					_investegationRTViewContainer.DisplayName = text;
					DisplayName = text;
				}
			}
			catch (Exception ex)
			{
				UILoggerUtils.LogException(ex);
			}
		}

		protected override void NormalizeChartsCommandHandler()
		{
			// The new mode is Normalized when the stored mode is non-zero and Regular when it is
			// zero. It is applied to every chart and stored, then the menu is rebuilt.
			ChartDisplayMode chartDisplayMode = ((_viewDataSource.ViewDisplaySettings.ChartDisplayMode != 0) ? ChartDisplayMode.Normalized : ChartDisplayMode.Regular);
			foreach (ChartViewModelBase item in ChartsContainer)
			{
				item.SetChartDisplayMode(chartDisplayMode);
			}
			_viewDataSource.ViewDisplaySettings.ChartDisplayMode = chartDisplayMode;
			InitViewTopPanelMenuItems();
		}

		public override void CleanUp()
		{
			// Clearing the flag first means a pending data-updated handler will not schedule
			// another round during cleanup.
			IsQueryRunning = false;
			base.CleanUp();
		}

		protected override void InitViewTopPanelMenuItems()
		{
			base.InitViewTopPanelMenuItems();
			if (ViewTopPanelMenuItems == null)
			{
				return;
			}
			// The crosshair item is added under the first top panel item, and only when at least
			// one trend chart exists; its header reflects TrendChartHorizontalCrosshairMode.
			BaseMenuItemViewModel toPanelMenuItem = ViewTopPanelMenuItems.First();
			bool flag = false;
			foreach (ChartViewModelBase item in ChartsContainer)
			{
				if (item.ChartType == ChartDisplayType.Trend)
				{
					flag = true;
					break;
				}
			}
			if (flag)
			{
				string header = string.Empty;
				header = ((TrendChartHorizontalCrosshairMode != 0) ? TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_VerticalAndHorizontalCrosshairModeMenuItemTitle", "Vertical + Horizontal crosshair") : TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_VerticalCrosshairModeMenuItemTitle", "Vertical crosshair"));
				BaseMenuItemViewModel item2 = new BaseMenuItemViewModel(header, ChangeCrosshairModeCommand, null);
				toPanelMenuItem.Children.Add(item2);
			}
			SetIsEnabledExportMenuItem();
			RaisePropertyChanged("ViewTopPanelMenuItems");
			_investigationViewContainer.RefreshTopMenuPanel();
		}

		private bool CanExecuteQueryCommandHandler()
		{
			bool result = true;
			if (!_selectedResolution.HasValue)
			{
				result = false;
			}
			return result;
		}

		private void QueryCommandHandler()
		{
			// RunQuery is scheduled on the synchronization context of the calling thread, so it
			// runs on that thread and not on the thread pool.
			Dispatcher.CurrentDispatcher.Invoke((Action)delegate
			{
				Task.Factory.StartNew(RunQuery, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
			}, DispatcherPriority.Background);
		}

		private void RunQuery()
		{
			// Stop branch: each trend chart's time ranges are re-enabled and its session stopped,
			// handlers are detached so late results are not counted, and each chart's query is
			// cancelled.
			if (!_isQueryRunning)
			{
				foreach (ChartViewModelBase item in ChartsContainer)
				{
					RealTimeTrendChartViewModel realTimeTrendChartViewModel = item as RealTimeTrendChartViewModel;
					if (realTimeTrendChartViewModel != null)
					{
						realTimeTrendChartViewModel.EnableDisableTimeRanges(enable: true);
						realTimeTrendChartViewModel.StopRealTimeSession();
					}
					item.ChartDataUpdatedEvent -= ChartDataUpdatedEventHandler;
					item.CancelChartDataQuery();
				}
				_isDataLoading = false;
				_currentLoadingItemsCounter = 0;
				_currentQueryItemsCount = 0;
				_inPauseMode = true;
			}
			else
			{
				// Without a selected resolution, the start branch does nothing and no round
				// begins.
				if (!_selectedResolution.HasValue)
				{
					return;
				}
				_viewDataSource.Resolution = CommonInvestigationUtils.CalculateRealTimeResolution(_selectedResolution.Value);
				// _currentQueryItemsCount is counted down by ChartDataUpdatedEventHandler. With 3
				// charts, the third update brings it to 0 and triggers the next round.
				_currentQueryItemsCount = ChartsContainer.Count;
				_currentLoadingItemsCounter = ChartsContainer.Count;
				_isDataLoading = true;
				InvalidateTimeSyncObject();
				foreach (ChartViewModelBase item in ChartsContainer)
				{
					RealTimeTrendChartViewModel realTimeTrendChartViewModel = item as RealTimeTrendChartViewModel;
					if (realTimeTrendChartViewModel != null)
					{
						realTimeTrendChartViewModel.EnableDisableTimeRanges(enable: false);
						if (_inPauseMode)
						{
							// Trend charts are reset only when resuming after a pause, not on
							// every periodic round.
							realTimeTrendChartViewModel.ResetChart(true, false);
						}
					}
					RealTimeChartViewModelBase realTimeChartViewModelBase = item as RealTimeChartViewModelBase;
					if (realTimeChartViewModelBase != null)
					{
						realTimeChartViewModelBase.IsDataJustRequested = true;
					}
					// The handler is attached before data is requested, so even an immediate reply
					// is counted.
					item.ChartDataUpdatedEvent += ChartDataUpdatedEventHandler;
					item.GetInvestigationViewChartData(false, true);
				}
				_inPauseMode = false;
				IsSelectedTimeChanged = false;
			}
		}

		private void ChartDataUpdatedEventHandler(object sender, EventArgs e)
		{
			ChartViewModelBase chartViewModelBase = sender as ChartViewModelBase;
			if (chartViewModelBase == null)
			{
				return;
			}
			// The handler detaches itself, so each chart counts once per round.
			chartViewModelBase.ChartDataUpdatedEvent -= ChartDataUpdatedEventHandler;
			_currentQueryItemsCount--;
			// Another round is scheduled only when this was the last chart of the round and the
			// query is still running.
			if (_currentQueryItemsCount != 0 || !IsQueryRunning)
			{
				return;
			}
			Task.Run(delegate
			{
				// The wait happens on a pool thread so the UI is not blocked. RunQuery is then
				// marshalled back through _dispatcher, and its exceptions are logged rather than
				// thrown.
				Thread.Sleep(CommonInvestigationUtils.GetRefreshTimeAccordingResolution(_selectedResolution));
				_dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)delegate
				{
					try
					{
						RunQuery();
					}
					catch (Exception ex)
					{
						UILoggerUtils.LogException(ex);
					}
				});
			});
		}
	}
}

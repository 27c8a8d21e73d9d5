/*
 * A WPF interactivity behavior, attached to the Grid that hosts an events chart, takes over a
 * DevExpress GridControl named "eventsGrid" and shows the event rows that the EventsChartViewModel
 * keeps in its Workspace. On attach it loads a resource dictionary, builds the columns, table
 * view, mask/unmask context menu and Tools menu, then subscribes to view-model events and either
 * requests data or shows the data already loaded. Each data update is marshalled to the UI
 * dispatcher and rebuilds per-component row caches plus a set of filtered rows. Tree check/uncheck
 * messages from the event aggregator add rows to or remove rows from that set and push feeder
 * filters into the component's events container. The visible column order is written back to
 * ColumnsToDisplay on every layout pass and reapplied when columns are created. The same instance
 * serves export through its layout and additional-data provider members.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Annotations;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonTask;
using FENROBEX.CommonUI.Converters;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Translator;
using DevExpress.XtraGrid;
using DevExpress.Xpf.Core;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Threading;
using System.Text;
using System.ComponentModel;
using DevExpress.Xpf.Editors.Settings;
using FENROBEX.CommonUI;
using System.Windows.Interactivity;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
  /// <summary>
  /// Attached to the parent Grid, not to the GridControl. The grid and the tools panel are found by
  /// name inside the parent. All state lives in fields set in InitBehaivior, and OnDetaching
  /// releases it.
  /// </summary>
  public class EventsChartBehavior : Behavior<Grid>, INotifyPropertyChanged, IChartLayoutProvider, IImageProvider, IWidgetCommonLayoutProvider
  {
    #region Fields

    /// <summary>
    /// Relative pack URI of the resource dictionary that InitInternals loads. The cell templates
    /// and the header, cell and row styles used when columns and the table view are built are
    /// looked up by key in it.
    /// </summary>
    protected const string LOCAL_STYLE_PATH = "/FENROBEX.Client.InvestigationModule;component/Resources/Styles/Styles.xaml";
    /// <summary>
    /// Percentage proposed in the data-availability dialog when no availability filter is active. A
    /// setting of 0 means the filter is off.
    /// </summary>
    protected const double DEFAULT_COMPONENTS_DATA_AVAILABILITY_PERCENTAGE = 80;

    /// <summary>
    /// Dispatcher of the associated Grid, captured on attach. Handlers that can run on a background
    /// thread post through it, and GetAdditionalData uses its synchronous Invoke to read the grid.
    /// </summary>
    protected Dispatcher _dispatcher;
    /// <summary>
    /// Taken from the container's DataContext, so it holds either an EventsChartViewModel or null.
    /// OnDetaching sets it to null. Most members dereference it without a check and so assume the
    /// behavior is still attached.
    /// </summary>
    protected ChartViewModelBase _chartViewModel;

    protected ResourceDictionary _resources;

    /// <summary>
    /// Stays null when no element named "eventsGrid" exists. InitBehaivior then stops and the
    /// behavior does nothing.
    /// </summary>
    protected GridControl _grid;

    #region Filtration
    // Filtration will be per feeder filtration per component so in order to filter component we should filter all npmonents feeders
    protected HashSet<EventItemViewModel> _filteredRows;
    /// <summary>
    /// For each component ID, the feeder numbers currently unchecked in the tree. Unchecking a
    /// component or a feeder node adds to it, and checking removes from it. ClearChartItems does
    /// not clear it, so it survives data reloads.
    /// </summary>
    protected Dictionary<Guid, HashSet<uint>> _compIDToFilteredFeedersMap;

    // Stores the pq events rows indexes of each component.
    protected Dictionary<Guid, HashSet<EventItemViewModel>> _componentsPQEventsMap;

    /// <summary>
    /// Filled in InsertItemToCache with exactly the same PQ rows as _componentsPQEventsMap. PQ and
    /// custom component nodes read this map, while feeder nodes and the unchecked-feeder/channel
    /// nodes read the other one.
    /// </summary>
    protected Dictionary<Guid, HashSet<EventItemViewModel>> _componentsPQEventRowIndexesMap;
    /// <summary>
    /// Per-component rows of system events. Toggling a SystemEvent tree node filters or unfilters
    /// the whole set at once.
    /// </summary>
    protected Dictionary<Guid, HashSet<EventItemViewModel>> _componentsSystemEventRowIndexesMap;
    /// <summary>
    /// Per-component rows of IO events, used the same way for IOEvent tree nodes.
    /// </summary>
    protected Dictionary<Guid, HashSet<EventItemViewModel>> _componentsIOEventRowIndexesMap;
    /// <summary>
    /// Per-component rows of custom events. Custom component nodes and custom feeder nodes read it.
    /// </summary>
    protected Dictionary<Guid, HashSet<EventItemViewModel>> _componentsCustomEventRowIndexesMap;

    /// <summary>
    /// Every row of the current Workspace, whatever its filter state. Its Count minus
    /// _filteredRows.Count is the number reported by UpdateEventsNumberMessage.
    /// </summary>
    protected HashSet<EventItemViewModel> _rowIndexToEventDSMap;

    #endregion Filtration

    #endregion Fields

    #region Constructor

    /// <summary>
    /// All setup waits until OnAttached, because AssociatedObject, its Dispatcher and its
    /// DataContext are not available before then.
    /// </summary>
    public EventsChartBehavior()
    {
    }

    #endregion Constructor

    #region Properties

    /// <summary>
    /// Holds the single top-level "Tools" item, which the tools menu's ItemsSource binds to. It
    /// stays null when no tools panel is found, and SetToolsMenu then does nothing.
    /// </summary>
    public ObservableCollection<BaseMenuItemViewModel> ToolsPanelMenuItems { get; set; }

    /// <summary>
    /// InitBehaivior only assigns an EventsChartViewModel, so this is that same object, or null
    /// before attach and after detach.
    /// </summary>
    protected EventsChartViewModel EventsChartVM => _chartViewModel as EventsChartViewModel;

    #endregion Properties

    #region Attaching

    protected override void OnAttached()
    {
      // Captured before InitBehaivior so that any handler subscribed there can already marshal
      // calls onto the UI thread.
      _dispatcher = AssociatedObject.Dispatcher;
      InitBehaivior();

      base.OnAttached();
    }

    protected override void OnDetaching()
    {
      // Must run before _chartViewModel is cleared below, because UnSubscribeFromEvents skips
      // everything when the view model is null.
      UnSubscribeFromEvents();

      if (_grid != null)
      {
        // LayoutUpdated is hooked in InitBehaivior, and the sort and double-click handlers in
        // InitGrid. All three are removed here so the grid keeps no reference to this behavior.
        _grid.LayoutUpdated -= Grid_LayoutUpdated;
        _grid.CustomColumnSort -= _grid_CustomColumnSort;
        _grid.MouseDoubleClick -= _grid_MouseDoubleClick;
      }

      _grid = null;

      _chartViewModel = null;

      base.OnDetaching();
    }
  
    /// <summary>
    /// Each early return leaves the behavior inert. The order matters. InitInternals must come
    /// first, since column and view creation read templates from _resources and the data build
    /// needs the caches. Subscriptions come before the data request so that the reply event is not
    /// missed.
    /// </summary>
    protected void InitBehaivior()
    {
      Grid container = AssociatedObject;

      if (container == null)
        return;

      // FindName resolves within the container's namescope, so the grid must be declared inside
      // that Grid under this exact name.
      _grid = (GridControl)container.FindName("eventsGrid"); // Find grid as behavior is on parent
      if (_grid == null)
        return;

      // WARNING: chartVM is not set if parent grid is not in VS. chartVM need to be attached in code
      _chartViewModel = container.DataContext as EventsChartViewModel;
      if (_chartViewModel == null)
        return;

      // Creates the caches and loads _resources, which the next four calls depend on.
      InitInternals();
      InitGrid();

      // Columns are created and repositioned from the stored ColumnsToDisplay before LayoutUpdated
      // is hooked. That handler rewrites the list from the grid, so running it during construction
      // would replace the saved layout with a partial one.
      CreateGridColumns();
      CreateTableView();
      CreateChartToolsPanel();

      SubscibeToEvents();

      // Fired when ColumnsToDisplay has effect and when the order of the columns is changed
      _grid.LayoutUpdated += Grid_LayoutUpdated;

      // Get events
      if (_chartViewModel.ISNeedSendRequestForDataOnLoading)
        _chartViewModel.GetInvestigationViewChartData(true, false);
      else
        ChartDataUpdatedEventHandlerAsync();
    }

    /// <summary>
    /// Rebuilds ColumnsToDisplay from the grid on every layout pass. Only visible columns with
    /// string headers are kept, ordered by VisibleIndex. The header-less toggle column is therefore
    /// never stored. Example: visible headers "Type" at index 1 and "Start" at index 2 store
    /// ["Type", "Start"].
    /// </summary>
    private void Grid_LayoutUpdated(object sender, EventArgs e)
    {
      EventsChartDataSource eventsChartDS = _chartViewModel.ChartDataSource as EventsChartDataSource;
      if (eventsChartDS == null)
        return;

      // Save new column layout
      eventsChartDS.ColumnsToDisplay.Clear();
      // Hidden columns carry VisibleIndex -1 and sort first, but the Visible check below drops
      // them.
      List<GridColumn> columns = _grid.Columns.OrderBy(column => column.VisibleIndex).ToList();
      foreach (GridColumn column in columns)
      {
        if (column.Visible && column.Header is string)
          eventsChartDS.ColumnsToDisplay.Add(((string)column.Header));
      }
    }

    #endregion Attaching

    #region Subscription

    /// <summary>
    /// Virtual so a derived behavior can add subscriptions. Any addition needs a matching removal
    /// in UnSubscribeFromEvents.
    /// </summary>
    protected virtual void SubscibeToEvents()
    {
      _chartViewModel.ChartDataUpdatedEvent += ChartDataUpdatedEventHandler;
      _chartViewModel.ChartOptionsUpdatedEvent += ChartOptionsUpdatedEventHandler;
      _chartViewModel.NotifyChartBehaviorQueryStartedEvent += NotifyChartBehaviorQueryStartedEventHandler;
      // The aggregator event is shared by every investigation view. ChartManipulationEventHandler
      // and FilterChartByTreeEventHandler filter it by view ID and chart ID.
      _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Subscribe(ChartManipulationEventHandler);
    }

    protected virtual void UnSubscribeFromEvents()
    {
      if (_chartViewModel != null)
      {
        _chartViewModel.ChartDataUpdatedEvent -= ChartDataUpdatedEventHandler;
        _chartViewModel.ChartOptionsUpdatedEvent -= ChartOptionsUpdatedEventHandler;
        _chartViewModel.NotifyChartBehaviorQueryStartedEvent -= NotifyChartBehaviorQueryStartedEventHandler;
        // Mirrors SubscibeToEvents one for one, so handlers do not keep firing into a detached
        // behavior.
        _chartViewModel.EventAggregator.GetEvent<ChartManipulationEvent>().Unsubscribe(ChartManipulationEventHandler);
      }
    }

    #endregion Subscription

    #region Event handlers

    protected void ChartDataUpdatedEventHandler(object sender, EventArgs args)
    {
      // WARNING! Do not update grid from backgournd thread. Use BeginInvoke as this function can be executed from the background thread.
      _dispatcher.BeginInvoke((Action)ChartDataUpdatedEventHandlerAsync, DispatcherPriority.Normal);
    }

    /// <summary>
    /// Full redraw from Workspace. It clears the caches, rebuilds them together with the visible
    /// list, assigns ItemsSource, rebuilds the Tools menu (whose titles depend on settings) and
    /// updates the event count. InitBehaivior and the tool handlers call it directly on the UI
    /// thread; otherwise it is reached through the dispatcher.
    /// </summary>
    protected void ChartDataUpdatedEventHandlerAsync()
    {
      // A queued dispatcher call can run after OnDetaching. By then _chartViewModel is null, and
      // this check turns the call into a no-op.
      if (_chartViewModel == null || AssociatedObject == null)
        return;

      try
      {
        // The grid is disabled and in BeginInit during the rebuild so it does not react to
        // intermediate states. The finally block always ends init and re-enables it, even when an
        // exception is logged.
        _grid.IsEnabled = false;
        _grid.BeginInit();

        // Clear cached events
        ClearChartItems();

        // Add new events
        ObservableCollection<EventItemViewModel> rowsSource = BuidEventViewModelList();
        _grid.ItemsSource = rowsSource;
        SetToolsMenu();

        // Example: 120 rows in Workspace with 20 filtered reports 100 events.
        EventsChartVM.UpdateEventsNumberMessage(_rowIndexToEventDSMap.Count - _filteredRows.Count);
      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex);
      }
      finally
      {
        _grid.EndInit();
        _grid.IsEnabled = true;
        // Cleared in finally so the loading state and the parent notification happen even if
        // building the rows failed.
        _chartViewModel.IsDataLoading = false;
        _chartViewModel.NotifyParentViewLoadingDataFinished();
      }
    }

    /// <summary>
    /// Empties every row cache and the filtered set, but keeps _compIDToFilteredFeedersMap. It is
    /// called at the start of each rebuild and when a new query starts, so no cache keeps rows from
    /// the previous Workspace.
    /// </summary>
    protected void ClearChartItems()
    {
      // Clear component events map
      _componentsPQEventsMap.Clear();

      _componentsPQEventRowIndexesMap.Clear();
      _componentsSystemEventRowIndexesMap.Clear();
      _componentsIOEventRowIndexesMap.Clear();
      _componentsCustomEventRowIndexesMap.Clear();
      _rowIndexToEventDSMap.Clear();
      _filteredRows.Clear();
    }

    protected void ChartOptionsUpdatedEventHandler(ChartOptionsEventArgs chartOptions)
    {
      // Posts the options to the UI thread with Normal priority, like the data handler above.
      _dispatcher.BeginInvoke((Action<ChartOptionsEventArgs>)ChartOptionsUpdatedEventHandlerThredSafe, DispatcherPriority.Normal, chartOptions);
    }

    protected void ChartOptionsUpdatedEventHandlerThredSafe(ChartOptionsEventArgs chartOptions)
    {
    }

    /// <summary>
    /// Ignores messages meant for other investigation views. Only FilterChartByTreeEventArgs is
    /// acted on.
    /// </summary>
    protected void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
    {
      if (chartManipulationEventArgs.InvestigationViewID != _chartViewModel.ParentViewID)
        return;

      if (chartManipulationEventArgs is FilterChartByTreeEventArgs)
      {
        // Handle selected event only if it is not from attached view
        FilterChartByTreeEventArgs filterChartByTreeEventArgs = chartManipulationEventArgs as FilterChartByTreeEventArgs;

        FilterChartByTreeEventHandler(filterChartByTreeEventArgs);
      }
    }

    /// <summary>
    /// Turns one tree check or uncheck into a change of visible rows. It picks the rows affected by
    /// the node type, updates the component's container filter and the unchecked-feeder map, then
    /// moves those rows into or out of _filteredRows and rebuilds ItemsSource from Workspace. When
    /// no matching cache entry exists, compEvents stays null, no row changes, and the grid is still
    /// rebuilt.
    /// </summary>
    private void FilterChartByTreeEventHandler(FilterChartByTreeEventArgs filterChartByTreeEventArgs)
    {
      // Same view but another chart. Each chart handles only its own messages.
      if (filterChartByTreeEventArgs.ChartID != _chartViewModel.ID)
        return;

      HashSet<EventItemViewModel> compEvents = null;

      switch (filterChartByTreeEventArgs.TreeItemType)
      {
        case InvestigationTreeItemType.PQEvent:
        case InvestigationTreeItemType.CustomEvent:
          {
            _componentsPQEventRowIndexesMap.TryGetValue(filterChartByTreeEventArgs.ComponentID, out compEvents);
         
            // For custom events, the rows to toggle come from the custom map, not the PQ map.
            if (filterChartByTreeEventArgs.TreeItemType == InvestigationTreeItemType.CustomEvent)
            {
             _componentsCustomEventRowIndexesMap.TryGetValue(filterChartByTreeEventArgs.ComponentID, out compEvents);
            }

            // Checking the component node clears every feeder previously recorded as unchecked
            // from the container's filter, then empties that record, so the component's events are
            // fully shown again.
            if (filterChartByTreeEventArgs.IsChecked)
            {
              ComponentEventsContainer eventsContainer;
              if (((_chartViewModel as EventsChartViewModel).ChartDataSource as EventsChartDataSource).TryGetEventsContainer(filterChartByTreeEventArgs.ComponentID, out eventsContainer))
              {
                HashSet<uint> eventNetworks;
                HashSet<uint> eventFeeders;

                if (filterChartByTreeEventArgs.TreeItemType == InvestigationTreeItemType.CustomEvent)
                {
                  eventsContainer.GetCustomEventsNetworkAndFeeders(out eventNetworks, out eventFeeders);

                }
                else
                {
                  eventsContainer.GetPQEventsNetworkAndFeeders(out eventNetworks, out eventFeeders);
                }

                // When network will be checked array is cleared and when it unchecked feeders array is surely initiazliad
                HashSet<UInt32> selectedFeeders;
                // The map entry may be absent when no feeder was ever unchecked for this
                // component. Nothing needs removing in that case.
                if (_compIDToFilteredFeedersMap.TryGetValue(filterChartByTreeEventArgs.ComponentID, out selectedFeeders))
                {
                  foreach (UInt32 selectedFeeder in selectedFeeders)
                  {
                    if (filterChartByTreeEventArgs.TreeItemType == InvestigationTreeItemType.CustomEvent)
                    {
                      // The second argument is the total number of feeders that the container
                      // reports for this event type.
                      eventsContainer.EventFilter.RemoveCustomFeederFromFilter(selectedFeeder, eventFeeders.Count);
                    }
                    else
                    {
                      eventsContainer.EventFilter.RemoveFeederFromFilter(selectedFeeder, eventFeeders.Count);
                    }
                    
                  }
                  // Emptied in place, so the dictionary entry stays and later feeder toggles keep
                  // adding to the same set.
                  selectedFeeders.Clear();
                }
              }
            }
            else
            {
              // Unchecking the component marks every feeder of its PQ events as unchecked and adds
              // each one to the container filter. Example: events on feeders {1,2} and {2,3}
              // record {1,2,3}.
              HashSet<EventItemViewModel> compEventsCollection;
              if (_componentsPQEventsMap.TryGetValue(filterChartByTreeEventArgs.ComponentID, out compEventsCollection))
              {
                HashSet<UInt32> feedersToFilter = new HashSet<uint>();
                foreach (EventItemViewModel eventVM in compEventsCollection)
                {
                  PQEvent pqEvent = eventVM.EventDataSource.Event as PQEvent;
                  if (pqEvent.Feeders != null)
                  {
                    feedersToFilter.UnionWith(pqEvent.Feeders);
                  }
                }

                // Replaces any earlier set for the component, so feeders unchecked one by one
                // before are covered by the full union.
                _compIDToFilteredFeedersMap[filterChartByTreeEventArgs.ComponentID] = feedersToFilter;
              }
              
              // Update filter if we had non checked network this means filter map exists
              ComponentEventsContainer eventsContainer;
              if (((_chartViewModel as EventsChartViewModel).ChartDataSource as EventsChartDataSource).TryGetEventsContainer(filterChartByTreeEventArgs.ComponentID, out eventsContainer))
              {
                HashSet<uint> networkIDs;
                HashSet<uint> feeders;

                if (filterChartByTreeEventArgs.TreeItemType == InvestigationTreeItemType.CustomEvent)
                {
                  eventsContainer.GetCustomEventsNetworkAndFeeders(out networkIDs, out feeders);
                }
                else
                {
                  eventsContainer.GetPQEventsNetworkAndFeeders(out networkIDs, out feeders);
                }
                HashSet<uint> selectedFeeders;
                if (_compIDToFilteredFeedersMap.TryGetValue(filterChartByTreeEventArgs.ComponentID, out selectedFeeders))
                {
                  foreach (UInt32 selectedFeeder in selectedFeeders)
                  {
                    if (filterChartByTreeEventArgs.TreeItemType == InvestigationTreeItemType.CustomEvent)
                    {
                      eventsContainer.EventFilter.AddCustomFeederToFilter(selectedFeeder, feeders.Count);
                    }
                    else
                    {
                      eventsContainer.EventFilter.AddFeederToFilter(selectedFeeder, feeders.Count);
                    }
                    
                  }
                }

                
              }
            }
          }
          break;
        // Feeder node: Value carries the feeder number. EventType selects the PQ or custom cache,
        // and only rows whose Feeders contain that number are considered.
        case InvestigationTreeItemType.Feeder:
          {
            compEvents = new HashSet<EventItemViewModel>();

            UInt32 feeder = (UInt32)filterChartByTreeEventArgs.Value;

            HashSet<EventItemViewModel> compEventsCache = null;
            // Any other EventType leaves compEventsCache null. No rows change then, and the filter
            // switch further down also ignores it.
            switch (filterChartByTreeEventArgs.EventType)
            {
              case InvestigationTreeItemType.PQEvent:
                _componentsPQEventsMap.TryGetValue(filterChartByTreeEventArgs.ComponentID, out compEventsCache);
                break;
              case InvestigationTreeItemType.CustomEvent:
                _componentsCustomEventRowIndexesMap.TryGetValue(filterChartByTreeEventArgs.ComponentID, out compEventsCache);
                break;
            }

            if (compEventsCache != null)
            {
              foreach (EventItemViewModel eventVM in compEventsCache)
              {
                PQEvent pqEvent = eventVM.EventDataSource.Event as PQEvent;
                // Rows whose event is not a PQEvent have no feeder list and are skipped.
                if (pqEvent == null)
                  continue;
                if (pqEvent.Feeders != null && pqEvent.Feeders.Contains(feeder))
                {
                  if (!filterChartByTreeEventArgs.IsChecked)
                  {
                    // Check if event is on another selected feeder...
                    bool isOnOtherNonFilteredFeeder = true;

                    HashSet<uint> selectedFeedersForComponent;

                    _compIDToFilteredFeedersMap.TryGetValue(filterChartByTreeEventArgs.ComponentID, out selectedFeedersForComponent);

                    foreach (uint eventFeeder in pqEvent.Feeders)
                    {
                      if (eventFeeder != feeder &&
                          (selectedFeedersForComponent == null || (selectedFeedersForComponent != null && !selectedFeedersForComponent.Contains(eventFeeder))))
                      {
                        isOnOtherNonFilteredFeeder = false;
                        break;
                      }
                    }
                    // If event is not on another checked feeder the event should be filtered out
                    if (isOnOtherNonFilteredFeeder)
                    {
                      compEvents.Add(eventVM);
                    }

                    // Update feeder state in filter map
                    UpdateFilteredFeedersMap(filterChartByTreeEventArgs.ComponentID, feeder, !filterChartByTreeEventArgs.IsChecked);
                  }
                  else
                  {
                    // Checking a feeder shows every row on it again, even rows whose other feeders
                    // remain unchecked.
                    compEvents.Add(eventVM);
                    // Update feeder state in filter map
                    UpdateFilteredFeedersMap(filterChartByTreeEventArgs.ComponentID, feeder, !filterChartByTreeEventArgs.IsChecked);
                  }
                }
              }
            }

            // Update the ComponentListEventsContainer filter
            ComponentEventsContainer eventsContainer;
            // The container filter is updated whether or not any row matched, so the component
            // filter follows the tree even for feeders with no cached rows.
            if (((_chartViewModel as EventsChartViewModel).ChartDataSource as EventsChartDataSource).TryGetEventsContainer(filterChartByTreeEventArgs.ComponentID, out eventsContainer))
            {
              HashSet<uint> networkIDs;
              HashSet<uint> feeders = new HashSet<uint>();

              switch (filterChartByTreeEventArgs.EventType)
              {
                case InvestigationTreeItemType.PQEvent:
                  eventsContainer.GetPQEventsNetworkAndFeeders(out networkIDs, out feeders);

                  if (!filterChartByTreeEventArgs.IsChecked)
                  {
                    eventsContainer.EventFilter.AddFeederToFilter(feeder, feeders.Count);
                  }
                  else
                  {
                    eventsContainer.EventFilter.RemoveFeederFromFilter(feeder, feeders.Count);
                  }

                  break;
                case InvestigationTreeItemType.CustomEvent:
                  eventsContainer.GetCustomEventsNetworkAndFeeders(out networkIDs, out feeders);

                  if (!filterChartByTreeEventArgs.IsChecked)
                  {
                    eventsContainer.EventFilter.AddCustomFeederToFilter(feeder, feeders.Count);
                  }
                  else
                  {
                    eventsContainer.EventFilter.RemoveCustomFeederFromFilter(feeder, feeders.Count);
                  }
                  break;
              }

              
            }

            break;
          }

        // Rows of the component that have no feeders but at least one channel. They are filtered
        // or unfiltered together.
        case InvestigationTreeItemType.UncheckedFeederEvents:
          {
            compEvents = new HashSet<EventItemViewModel>();
            HashSet<EventItemViewModel> pqEvents;
            if (_componentsPQEventsMap.TryGetValue(filterChartByTreeEventArgs.ComponentID, out pqEvents))
            {
              foreach (var pqEvent in pqEvents)
              {
                PQEvent evnt = pqEvent.EventDataSource.Event as PQEvent;
                if (evnt == null)
                  continue;

                if (evnt.Feeders == null || evnt.Feeders.Count == 0)
                {
                  if (evnt.Channels != null && evnt.Channels.Count > 0)
                  {
                    compEvents.Add(pqEvent);
                  }
                }
              }
            }
            break;
          }
        // Value carries a channel index here. The rows affected are those without feeders whose
        // Channels contain that index.
        case InvestigationTreeItemType.UncheckedChannelEvents:
          {
            compEvents = new HashSet<EventItemViewModel>();
            int channelIndex = (int)filterChartByTreeEventArgs.Value;
            HashSet<EventItemViewModel> pqEvents;
            if (_componentsPQEventsMap.TryGetValue(filterChartByTreeEventArgs.ComponentID, out pqEvents))
            {
              foreach (EventItemViewModel pqEvent in pqEvents)
              {
                PQEvent evnt = pqEvent.EventDataSource.Event as PQEvent;
                if (evnt == null)
                  continue;

                if (evnt.Feeders == null || evnt.Feeders.Count == 0)
                {
                  if (evnt.Channels != null && evnt.Channels.Contains(channelIndex))
                  {
                    compEvents.Add(pqEvent);
                  }
                }
              }
            }
            break;
          }
        // System and IO nodes toggle the component's whole set. compEvents stays null when the
        // component has no such rows.
        case InvestigationTreeItemType.SystemEvent:
          _componentsSystemEventRowIndexesMap.TryGetValue(filterChartByTreeEventArgs.ComponentID, out compEvents);
          break;
        case InvestigationTreeItemType.IOEvent:
          _componentsIOEventRowIndexesMap.TryGetValue(filterChartByTreeEventArgs.ComponentID, out compEvents);
          break;
      }

      // The view model's component filter is updated only when at least one row is affected.
      if (compEvents != null && compEvents.Count > 0)
      {
        EventsChartVM.UpdateComponentEventFilter(filterChartByTreeEventArgs);
      }

      // Rows are moved in the filtered set before the rebuild, which reads that set.
      UpdateFilteredRows(filterChartByTreeEventArgs.IsChecked, compEvents);
      // Rebuilds from the cached sets instead of recomputing IsNeedFilterEvent. Masked rows are
      // excluded here only when HideMaskedEvents is set.
      _grid.ItemsSource = ReBuidEventViewModelList();
      EventsChartVM.UpdateEventsNumberMessage(_rowIndexToEventDSMap.Count - _filteredRows.Count);
    }

    /// <summary>
    /// Checked removes the rows from _filteredRows and unchecked adds them. Because it is a
    /// HashSet, repeated adds or removals of the same row change nothing. A null set is a no-op.
    /// </summary>
    private void UpdateFilteredRows(bool isChecked, HashSet<EventItemViewModel> compEvents)
    {
      if (compEvents == null)
        return;

      if (isChecked)
      {
        // Remove from filtered
        foreach (EventItemViewModel eventDS in compEvents)
        {
          _filteredRows.Remove(eventDS);
        }
      }
      else
      {
        // Add to filtered
        foreach (EventItemViewModel eventDS in compEvents)
        {
          _filteredRows.Add(eventDS);
        }
      }
    }

    // WARNING! Whis function is only called if the feeder is selected and needed to be updated in filter map
    private void UpdateFilteredFeedersMap(Guid compID, uint feeder, bool isFiltered)
    {
      if (isFiltered)
      {
        // Add filtered feeder to map
        if (_compIDToFilteredFeedersMap.ContainsKey(compID))
        {
          _compIDToFilteredFeedersMap[compID].Add(feeder);
        }
        else
        {
          _compIDToFilteredFeedersMap[compID] = new HashSet<uint> { feeder };
        }
      }
      else
      {
        // remove feeder from filter map
        HashSet<uint> feeders;
        if (_compIDToFilteredFeedersMap.TryGetValue(compID, out feeders))
        {
          feeders.Remove(feeder);
        }
      }
    }

    /// <summary>
    /// Drops the row caches as soon as a query begins. The next ChartDataUpdatedEvent rebuilds them
    /// from the new Workspace.
    /// </summary>
    private void NotifyChartBehaviorQueryStartedEventHandler(object sender, EventArgs e)
    {
      ClearChartItems();
    }

    #endregion Event handlers

    #region Grid events

    /// <summary>
    /// Both handlers are removed again in OnDetaching.
    /// </summary>
    private void InitGrid()
    {
      _grid.CustomColumnSort += _grid_CustomColumnSort;
      _grid.MouseDoubleClick += _grid_MouseDoubleClick;
    }

    private void _grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Double click to single selected row expand
      if (_grid != null)
      {
        // The row is selected before validation. int.MinValue is DevExpress's invalid row handle,
        // which occurs when the click is not on a row.
        int rowHandle = _grid.View.GetRowHandleByMouseEventArgs(e);
        _grid.SelectItem(rowHandle);

        // Group rows carry no EventItemViewModel, so only data rows run the action.
        if (rowHandle != int.MinValue && !_grid.IsGroupRowHandle(rowHandle))
        {
          var eventDataVM = _grid.GetRow(rowHandle) as EventItemViewModel;
          if (eventDataVM != null)
          {
            // Delegates to the row's own action handler, so a double click has the same effect as
            // that row's action button.
            eventDataVM.EventActionButtonCommandHandler();
          }
        }
      }
    }

    /// <summary>
    /// Only columns with SortMode Custom reach this handler: MS, StartTime, EndTime, ID and
    /// Comments. The two time columns are recognised by Name and compared through their
    /// ITimeOrderViewModel time properties. All others are compared numerically when both values
    /// parse as double, and as strings otherwise.
    /// </summary>
    private void _grid_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
    {
      if (e.Column.Name == "StartTime")
      {
        try
        {
          var timeOrder1 = _grid.GetRowByListIndex(e.ListSourceRowIndex1) as ITimeOrderViewModel;
          var timeOrder2 = _grid.GetRowByListIndex(e.ListSourceRowIndex2) as ITimeOrderViewModel;

          if (timeOrder1 != null && timeOrder2 != null)
          {
            int result = timeOrder1.StartTimePQZ.CompareTo(timeOrder2.StartTimePQZ);
            e.Result = result;
          }
          else
          {
            // Rows that do not expose ITimeOrderViewModel fall back to a culture-sensitive
            // comparison of the displayed values.
            e.Result = e.Value1.ToString().CompareTo(e.Value2.ToString());
          }

        }
        catch (Exception ex)
        {
          // Any exception during row lookup or comparison also falls back to the string
          // comparison, so sorting still completes.
          e.Result = e.Value1.ToString().CompareTo(e.Value2.ToString());
        }
        // Handled must be set, or the grid ignores e.Result and uses its own comparison.
        e.Handled = true;
      }
      else if (e.Column.Name == "EndTime")
      {
        try
        {
          var timeOrder1 = _grid.GetRowByListIndex(e.ListSourceRowIndex1) as ITimeOrderViewModel;
          var timeOrder2 = _grid.GetRowByListIndex(e.ListSourceRowIndex2) as ITimeOrderViewModel;

          if (timeOrder1 != null && timeOrder2 != null)
          {
            int result = timeOrder1.EndTimePQZ.CompareTo(timeOrder2.EndTimePQZ);
            e.Result = result;
          }
          else
          {
            e.Result = e.Value1.ToString().CompareTo(e.Value2.ToString());
          }

        }
        catch (Exception ex)
        {
          e.Result = e.Value1.ToString().CompareTo(e.Value2.ToString());
        }
        e.Handled = true;
      }
      else
      {
        // Numeric columns are sorted as strings by default. Handle numeric sorting here.
        if (e.Value1 != null && e.Value2 != null)
        {
          double value1;
          double value2;
          if (double.TryParse(e.Value1.ToString(), out value1) && double.TryParse(e.Value2.ToString(), out value2))
          {
            if (value1 > value2)
            {
              e.Result = 1;
            }
            else if (value1 == value2)
            {
              e.Result = 0;
            }
            else
            {
              e.Result = -1;
            }
          }
          else
          {
            // Default comparison
            e.Result = e.Value1.ToString().CompareTo(e.Value2.ToString());
          }
        }
        else if (e.Value1 == null && e.Value2 == null)
        {
          e.Result = 0;
        }
        else if (e.Value1 == null && e.Value2 != null)
        {
          e.Result = -1;
        }
        else if (e.Value1 != null && e.Value2 == null)
        {
          e.Result = 1;
        }

        e.Handled = true;
      }
    }

    private void _grid_CustomRowFilter(object sender, RowFilterEventArgs e)
    {
      // Cannot be used for filtration as it calls for all the rows on each set item event
    }

    /// <summary>
    /// Builds the columns in a fixed order. A header-less toggle column is fixed at VisibleIndex 0,
    /// followed by one data column per EventColumnType field. Each data column goes through
    /// HideColumnIfNeeded, and ChangeColumnPositionIfNeeded then applies the stored order.
    /// </summary>
    private void CreateGridColumns()
    {
      // Without a header, this column is never written to ColumnsToDisplay, never hidden by it and
      // never moved by it, so it stays first.
      GridColumn column = new GridColumn();
      column.Width = 30;
      column.AllowResizing = DevExpress.Utils.DefaultBoolean.False;
      column.AllowMoving = DevExpress.Utils.DefaultBoolean.False;
      column.AllowGrouping = DevExpress.Utils.DefaultBoolean.False;
      column.AllowSorting = DevExpress.Utils.DefaultBoolean.False;
      // Comes from _resources, so InitInternals must have run.
      column.CellTemplate = (DataTemplate)_resources["optimizedToggleButtonCellTemplate"];

      column.VisibleIndex = 0;
      column.Visible = true;

      _grid.Columns.Add(column);

      {
        column = new GridColumn();
        column.Width = 40;
        column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
        // FieldName is the enum member's name. GetAdditionalData parses it back with Enum.TryParse
        // to report the visible columns.
        column.FieldName = ((EventColumnType)EventColumnType.Icon).ToString();
        column.Header = EnumHelper.Description(EventColumnType.Icon);

        column.EditSettings = new TextEditSettings();
        column.EditSettings.HorizontalContentAlignment = EditSettingsHorizontalAlignment.Left;

        HideColumnIfNeeded(column);

        _grid.Columns.Add(column);
      }
      {
        column = new GridColumn();
        column.Width = 140;
        column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
        column.FieldName = ((EventColumnType)EventColumnType.EventType).ToString();
        column.Header = EnumHelper.Description(EventColumnType.EventType);
        HideColumnIfNeeded(column);

        _grid.Columns.Add(column);
      }      
      {
        column = new GridColumn();
        column.Width = 115;
        column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
        column.FieldName = ((EventColumnType)EventColumnType.MS).ToString();
        column.Header = EnumHelper.Description(EventColumnType.MS);
        // Custom sort mode routes sorting to _grid_CustomColumnSort. This column takes the
        // numeric-or-string path.
        column.SortMode = ColumnSortMode.Custom;

        HideColumnIfNeeded(column);

        _grid.Columns.Add(column);
      }
      {
        column = new GridColumn();
        column.Width = 45;
        column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
        column.FieldName = ((EventColumnType)EventColumnType.Network).ToString();
        column.Header = EnumHelper.Description(EventColumnType.Network);

        HideColumnIfNeeded(column);

        _grid.Columns.Add(column);
      }
      {
        column = new GridColumn();
        column.Width = 50;
        column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
        column.FieldName = ((EventColumnType)EventColumnType.Feeders).ToString();
        column.Header = EnumHelper.Description(EventColumnType.Feeders);

        column.EditSettings = new TextEditSettings();
        column.EditSettings.HorizontalContentAlignment = EditSettingsHorizontalAlignment.Left;

        HideColumnIfNeeded(column);

        _grid.Columns.Add(column);
      }
      {
        column = new GridColumn();
        column.Width = 160;
        column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
        column.FieldName = ((EventColumnType)EventColumnType.StartTime).ToString();
        column.Header = EnumHelper.Description(EventColumnType.StartTime);
        // Name is set only on StartTime and EndTime. The custom sort handler identifies the time
        // columns by Name.
        column.Name = ((EventColumnType)EventColumnType.StartTime).ToString();
        column.SortMode = ColumnSortMode.Custom;
        HideColumnIfNeeded(column);

        _grid.Columns.Add(column);
      }

      {
        column = new GridColumn();
        column.Width = 160;
        column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
        column.FieldName = ((EventColumnType)EventColumnType.EndTime).ToString();
        column.Header = EnumHelper.Description(EventColumnType.EndTime);
        column.Name = ((EventColumnType)EventColumnType.EndTime).ToString();
        column.SortMode = ColumnSortMode.Custom;
        HideColumnIfNeeded(column);

        _grid.Columns.Add(column);
      }

      {
        column = new GridColumn();
        column.Width = 95;
        column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
        column.FieldName = ((EventColumnType)EventColumnType.Duration).ToString();
        column.Header = EnumHelper.Description(EventColumnType.Duration);
        HideColumnIfNeeded(column);

        _grid.Columns.Add(column);
      }      

      {
        column = new GridColumn();
        column.Width = 55;
        column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
        column.FieldName = ((EventColumnType)EventColumnType.ID).ToString();
        column.Header = EnumHelper.Description(EventColumnType.ID);
        // Goes through the numeric path, so IDs sort by value and not as text.
        column.SortMode = ColumnSortMode.Custom;
        HideColumnIfNeeded(column);

        _grid.Columns.Add(column);
      }
      {
        column = new GridColumn();
        column.Width = 110;
        column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
        column.FieldName = ((EventColumnType)EventColumnType.Comments).ToString();
        column.Header = EnumHelper.Description(EventColumnType.Comments);
        column.SortMode = ColumnSortMode.Custom;
        HideColumnIfNeeded(column);

        _grid.Columns.Add(column);
      }

      {
        column = new GridColumn();
        column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
        column.FieldName = ((EventColumnType)EventColumnType.User).ToString();
        column.Header = EnumHelper.Description(EventColumnType.User);
        HideColumnIfNeeded(column);

        _grid.Columns.Add(column);
      }
      {
        column = new GridColumn();
        column.HorizontalHeaderContentAlignment = HorizontalAlignment.Left;
        column.FieldName = ((EventColumnType)EventColumnType.KnowledgebaseLink).ToString();
        column.Header = EnumHelper.Description(EventColumnType.KnowledgebaseLink);
        HideColumnIfNeeded(column);

        _grid.Columns.Add(column);
      }

      ChangeColumnPositionIfNeeded();
    }

    /// <summary>
    /// Hides a column whose header is missing from a stored layout. A list with zero or one entry
    /// counts as no stored layout, so every column stays visible. Example: ["Type","Start"] hides
    /// all data columns except those two.
    /// </summary>
    private void HideColumnIfNeeded(GridColumn column)
    {
      if (_chartViewModel != null && _chartViewModel.ChartDataSource != null)
      {
        EventsChartDataSource eventChartDS = _chartViewModel.ChartDataSource as EventsChartDataSource;
        if (eventChartDS != null && column.Header != null && column.Header is string &&
            eventChartDS.ColumnsToDisplay != null && eventChartDS.ColumnsToDisplay.Count > 1 &&
            !eventChartDS.ColumnsToDisplay.Contains(column.Header))
        {
          column.VisibleIndex = -1;
          column.Visible = false;
        }
      }
    }

    /// <summary>
    /// Gives each stored header the VisibleIndex of its list position plus one, leaving index 0 to
    /// the toggle column. Headers that match no column are skipped. Any exception is logged and the
    /// creation order is kept.
    /// </summary>
    private void ChangeColumnPositionIfNeeded()
    {
      try
      {
        // move column
        if (_chartViewModel != null && _chartViewModel.ChartDataSource != null)
        {
          EventsChartDataSource eventChartDS = _chartViewModel.ChartDataSource as EventsChartDataSource;
          if (eventChartDS != null && eventChartDS.ColumnsToDisplay != null && eventChartDS.ColumnsToDisplay.Count > 1)
          {
            // move columns
            for (int index = 0; index < eventChartDS.ColumnsToDisplay.Count; index++)
            {
              string column = eventChartDS.ColumnsToDisplay[index];

              int columnIndex = _grid.Columns.ToList().FindIndex(x => x.Header is string && (string)x.Header == column);
              if (columnIndex != -1)
              {
                // Make header consistent with column order. So the columns order will be as they were before saving to the user settings
                _grid.Columns[columnIndex].VisibleIndex = index + 1;
              }
            }
          }
        }

      }
      catch (Exception ex)
      {
        UILoggerUtils.LogException(ex);
      }
    }

    /// <summary>
    /// Table view setup: row navigation, multiple-row selection, no editing or search panel, and
    /// always-visible row details. Styles come from _resources. The mask and unmask context menu
    /// acts on the selected rows.
    /// </summary>
    private void CreateTableView()
    {
      TableView view = new TableView();

      // BEST FIT PARAMETERS
      view.AllowBestFit = true;
      view.BestFitMode = BestFitMode.Smart;

      view.ShowSearchPanelFindButton = false;
      view.ShowSearchPanelMode = ShowSearchPanelMode.Never;
      view.AllowEditing = false;
      view.ColumnHeaderContentStyle = (Style)_resources["tableHeaderContentStyle"];
      view.CellStyle = (Style)_resources["optimizedTableCellContentStyle"];
      view.RowStyle = (Style)_resources["tableRowSlaveSelectedContentStyle"];
      view.RowDetailsTemplate = (DataTemplate)_resources["expandableRowDetailTemplate"];

      // Disabling navigation to cell allow to select the whole row when clicking on the cells
      view.NavigationStyle = GridViewNavigationStyle.Row;



      // The expandable detail template is always shown, without waiting for a user action.
      view.RowDetailsVisibilityMode = RowDetailsVisibilityMode.Visible;

      _grid.View = view;
      // Multiple-row selection lets a single mask or unmask command cover many rows.
      _grid.SelectionMode = MultiSelectMode.MultipleRow;

      // Mask/Unmask context menu
      MenuItem maskMenuItem = new MenuItem() { Header = "Mask events", Tag = "SelectAll" };
      MenuItem unmaskMenuItem = new MenuItem() { Header = "Unmask events", Tag = "UnselectAll" };
      ContextMenu contextMenu = new ContextMenu();
      contextMenu.Items.Add(maskMenuItem);
      contextMenu.Items.Add(unmaskMenuItem);
      view.ContextMenu = contextMenu;
      maskMenuItem.Click += maskSelectedEvents;
      unmaskMenuItem.Click += UnmaskSelectedEvents;
    }

    private void UnmaskSelectedEvents(object sender, RoutedEventArgs e)
    {
      MaskUnmaskEvents(false);
    }

    /// <summary>
    /// Collects the identifiers of every event behind the selected rows, each tuple once, in
    /// selection order. One row can contribute several tuples through GetAllEvents. Repeated row
    /// handles are skipped.
    /// </summary>
    private List<Tuple<string, Guid, long>> GetSelectedEvents()
    {
      List<Tuple<string, Guid, long>> selectedEvents = new List<Tuple<string, Guid, long>>();
      HashSet<Tuple<string, Guid, long>> eventsHashSet = new HashSet<Tuple<string, Guid, long>>();

      var unique = new HashSet<int>();

      foreach (int orgGridRowIdx in _grid.GetSelectedRowHandles())
      {
        if (unique.Contains(orgGridRowIdx))
        {
          continue;
        }
        unique.Add(orgGridRowIdx);
        var row = _grid.GetRow(orgGridRowIdx) as EventItemViewModel;
        if (row != null)
        {
          foreach (var rowEvent in row.GetAllEvents())
          {
            if (!eventsHashSet.Contains(rowEvent))
            {
              eventsHashSet.Add(rowEvent);
              selectedEvents.Add(rowEvent);
            }
          }
        }
      }

      return selectedEvents;
    }

    /// <summary>
    /// Sends the selected events to the dialog controller. On OK or NoConnection, it re-runs the
    /// parent view's query to reload the rows. Any other status leaves the grid as it is.
    /// </summary>
    private void MaskUnmaskEvents(bool maskUnmask)
    {
      var selectedEvents = GetSelectedEvents();
      var res = _chartViewModel.InvestigationDialogController.MaskUnmaskEvents(selectedEvents, maskUnmask);
      if (res == PQZStatus.OK || res == PQZStatus.NoConnection) // 131 = No Connection, 0 = Success
      {
        // Refresh current chart
        try
        {
          // Set before the query runs so the parent view shows the running state.
          _chartViewModel.ParentInvestigationView.IsQueryRunning = true;
          _chartViewModel.ParentInvestigationView.QueryCommand.Execute();
        }
        catch (Exception ex)
        {
          UILoggerUtils.LogException(ex);
        }
      }
    }

    private void maskSelectedEvents(object sender, RoutedEventArgs e)
    {
      MaskUnmaskEvents(true);
    }

    #endregion Grid events

    #region Chart tools panel

    /// <summary>
    /// The tools menu sits inside the content control's template, so it is found through
    /// Template.FindName. Its DataContext is set to this behavior so the binding path resolves to
    /// ToolsPanelMenuItems.
    /// </summary>
    protected virtual void CreateChartToolsPanel()
    {
      var chartToolsPanelContentControl = (ContentControl)AssociatedObject.FindName("chartToolsPanelContentControl");

      if (chartToolsPanelContentControl == null)
        return;

      var toolsMenu = (Menu)chartToolsPanelContentControl.Template.FindName("chartToolsMenu", chartToolsPanelContentControl);

      if (toolsMenu != null)
      {
        ToolsPanelMenuItems = new ObservableCollection<BaseMenuItemViewModel>();
        BaseMenuItemViewModel toolsMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ToolsMenuItemTitle", "Tools"),
                                                                        null, null);

        // The collection is filled before the binding is created, so the binding sees it without a
        // property-change notification.
        ToolsPanelMenuItems.Add(toolsMenuItem);

        var menuItemBinding = new Binding("ToolsPanelMenuItems");
        toolsMenu.DataContext = this;
        toolsMenu.SetBinding(ItemsControl.ItemsSourceProperty, menuItemBinding);

        SetToolsMenu();
      }
    }

    /// <summary>
    /// Rebuilds the children of the single Tools item on every data redraw. Several titles describe
    /// the action a click would perform, and that action depends on the current display settings.
    /// </summary>
    protected void SetToolsMenu()
    {
      if (ToolsPanelMenuItems == null)
        return;

      // Assumes the one item added in CreateChartToolsPanel is still first.
      BaseMenuItemViewModel toolsMenu = ToolsPanelMenuItems.First();
      toolsMenu.Children.Clear();

      // Export menu item
      BaseMenuItemViewModel exportMenuItem = CreateExportMenuItem();
      toolsMenu.Children.Add(exportMenuItem);

      // Save as default menu item
      BaseMenuItemViewModel saveAsDefaultMenuItem = CreateSaveAsDefaultMenuItem();
      toolsMenu.Children.Add(saveAsDefaultMenuItem);

      // Aggregate/Separate Events menu item
      string title = string.Empty;
      // The title names the opposite of the current state, because clicking toggles it.
      if (!_chartViewModel.ChartDisplaySettings.IsPQEventsAggregated)
      {
        title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_AggregatePQEventsMenuItemTitle", "Aggregate PQ events");
      }
      else
      {
        title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SeparatePQEventsMenuItemTitle", "Separate PQ events");
      }
      BaseMenuItemViewModel aggregateSeparatePQEvents = new BaseMenuItemViewModel(title, new DelegateCommand(AggregateSeparatePQEventsCommandHandler), null);
      toolsMenu.Children.Add(aggregateSeparatePQEvents);

      // Oldest/Newest Events menu item
      BaseMenuItemViewModel displayOldestNeweatEvents = CreateDisplayOldestNewestEvents();
      toolsMenu.Children.Add(displayOldestNeweatEvents);

      // Set maximum events to display menu item
      BaseMenuItemViewModel setMaximumEventsMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_StatisticsChart_ToolsPanel_MenuItemTitle_SetMaximumEventsToDisplay", "Set maximum events to display"),
                                                            new DelegateCommand(SetMaxEventsToDisplay), null);
      toolsMenu.Children.Add(setMaximumEventsMenuItem);



      // Hide/Show Masked PQ events menu item
      if (!_chartViewModel.ChartDisplaySettings.HideMaskedEvents)
      {
        title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_HideMaskedPQEventsMenuItemTitle", "Hide masked events");
      }
      else
      {
        title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ShowMaskedPQEventsMenuItemTitle", "Show masked events");
      }
      BaseMenuItemViewModel showHideMaskedPQEvents = new BaseMenuItemViewModel(title, new DelegateCommand(ShowHideMakedPQEventsCommandHandler), null);
      toolsMenu.Children.Add(showHideMaskedPQEvents);

      // Setzero/Filter component data availability menu item
      title = string.Empty;
      // A percentage of 0 means no availability filter, so the item offers to add one. Otherwise
      // it offers to remove it.
      if (_chartViewModel.ChartDisplaySettings.SelectedDataAvailabilityPercentageToShowEvents == 0)
      {
        title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_FilterEventsByDataAvailabilityMenuItemTitle", "Filter events by component data availability");
      }
      else
      {
        title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_RemoveDataAvailabilityFilterMenuItemTitle", "Remove data availability filter");
      }
      BaseMenuItemViewModel filterRemovefilterEventsByDataAvailability = new BaseMenuItemViewModel(title, new DelegateCommand(FilterEventsByComponentDataAvailabilityHandler), null);
      toolsMenu.Children.Add(filterRemovefilterEventsByDataAvailability);
    }

    private BaseMenuItemViewModel CreateExportMenuItem()
    {
      return new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_ExportChartToExcel", "Export chart to Excel"),
        new DelegateCommand(() =>
        {
          ExportChart(ExportDataType.Excel);
        }), null);
    }

    private BaseMenuItemViewModel CreateSaveAsDefaultMenuItem()
    {
      return new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Chart_ToolsPanel_SaveAsDefaultColumnsOrder", "Save columns order as default"),
        new DelegateCommand(() =>
        {
          SaveColumnsOrderAsDefault(_chartViewModel);
        }), null);
    }

    /// <summary>
    /// Stores the current layout as "Columns" followed by "$" and each header, saves the workspace,
    /// and tells the user that it applies to new investigations. Example: ["Type","Start"] becomes
    /// "Columns$Type$Start". Layouts with one entry or fewer are not saved, matching the Count &gt;
    /// 1 rule in HideColumnIfNeeded.
    /// </summary>
    private void SaveColumnsOrderAsDefault(ChartViewModelBase chartViewModel)
    {
      EventsChartViewModel eventsChartViewModel = chartViewModel as EventsChartViewModel;
      if (eventsChartViewModel == null)
        return;
      EventsChartDataSource eventsChartDataSource = eventsChartViewModel.ChartDataSource as EventsChartDataSource;
      if (eventsChartDataSource == null)
        return;

      // Get column layout
      if (eventsChartDataSource.ColumnsToDisplay != null && eventsChartDataSource.ColumnsToDisplay.Count > 1)
      {
        StringBuilder displayColumns = new StringBuilder("Columns");
        foreach (var column in eventsChartDataSource.ColumnsToDisplay)
        {
          displayColumns.Append("$" + column); // $ to separate column names. $ is prohibited in column names
        }

        FENROBEXClientWorkspace.Instance.DefaultColumnsToDisplayEventChart = displayColumns.ToString();
        FENROBEXClientWorkspace.Instance.Save();

        // Show message
        var dlg = new Infrastructers.View.Dialogs.MessageWindow(TranslationManager.Instance.TranslateOrSetDefault("Setup_ClientSettingsTreeItemType_InvestigationSettings", "Investigation Settings"),
          TranslationManager.Instance.TranslateOrSetDefault("Setup_ClientSettings_InvestigationSettingsChanged", "Investigation settings are changed . The changes will take effect on creating new investigation"), MessageWindowButtonType.OK);
        dlg.ShowDialog();
      }
    }

    protected void ExportChart(ExportDataType exportDataType)
    {
      // Passes this behavior to the controller, which can then read columns and rows back through
      // the provider members below.
      _chartViewModel.InvestigationDialogController.ExportChartDataCommand(this, exportDataType);
    }

    /// <summary>
    /// The target order is captured when the menu is built. SetToolsMenu rebuilds the menu after
    /// each redraw, so the item stays in sync with the setting.
    /// </summary>
    private BaseMenuItemViewModel CreateDisplayOldestNewestEvents()
    {
      string title = string.Empty;
      EventsOrderType newEventsOrder = EventsOrderType.MostRecentFirst;
      if (_chartViewModel.ChartDisplaySettings.EventsOrder == EventsOrderType.MostRecentFirst)
      {
        title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_EventsOrderType_OldestFirst", "Display oldest events first");
        newEventsOrder = EventsOrderType.OldestFirst;
      }
      else
      {
        title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_EventsOrderType_NewestFirst", "Display newest events first");
        newEventsOrder = EventsOrderType.MostRecentFirst;
      }

      return new BaseMenuItemViewModel(title, new DelegateCommand(() =>
      {
        SetEventsOrderType(newEventsOrder);
      }), null);
    }

    /// <summary>
    /// Changing the order needs a new data request. The result arrives through
    /// ChartDataUpdatedEvent.
    /// </summary>
    private void SetEventsOrderType(EventsOrderType eventsOrder)
    {
      _chartViewModel.ChartDisplaySettings.EventsOrder = eventsOrder;
      _chartViewModel.GetInvestigationViewChartData(true, true);
    }

    /// <summary>
    /// int.MinValue from the controller is treated as cancel. An unchanged value also skips the new
    /// request.
    /// </summary>
    private void SetMaxEventsToDisplay()
    {
      int maxEvents = _chartViewModel.InvestigationDialogController.SetMaxEventsToDisplayCommand(EventsChartVM.ChartDisplaySettings.MaximumNumberOfEvents);

      if (maxEvents != int.MinValue && maxEvents != EventsChartVM.ChartDisplaySettings.MaximumNumberOfEvents)
      {
        EventsChartVM.ChartDisplaySettings.MaximumNumberOfEvents = maxEvents;
        _chartViewModel.GetInvestigationViewChartData(true, true);
      }
    }

    /// <summary>
    /// Turning aggregation on first asks for the aggregation duration. Cancelling leaves every
    /// setting unchanged. Turning it off skips the dialog. In both cases the Workspace is rebuilt
    /// locally and redrawn without a new query.
    /// </summary>
    private void AggregateSeparatePQEventsCommandHandler()
    {
      if (!_chartViewModel.ChartDisplaySettings.IsPQEventsAggregated)
      {
        // Open aggregation duration settings windows
        double aggregationDuration;
        if (_chartViewModel.DialogController.OpenEventAggregationDuration(_chartViewModel.ChartDisplaySettings.EventAggregatedDuration, out aggregationDuration))
        {
          _chartViewModel.ChartDisplaySettings.EventAggregatedDuration = aggregationDuration;
        }
        else
        {
          return;
        }
      }
      _chartViewModel.ChartDisplaySettings.IsPQEventsAggregated = !_chartViewModel.ChartDisplaySettings.IsPQEventsAggregated;
      EventsChartVM.RebuildWorkspace();
      ChartDataUpdatedEventHandlerAsync();
    }

    /// <summary>
    /// Toggles HideMaskedEvents, clears the per-template feeder selection, and rebuilds and redraws
    /// locally. BuidEventViewModelList passes the new flag to IsNeedFilterEvent.
    /// </summary>
    private void ShowHideMakedPQEventsCommandHandler()
    {
      _chartViewModel.ChartDisplaySettings.HideMaskedEvents = !_chartViewModel.ChartDisplaySettings.HideMaskedEvents;
      // Reset filtering when show/hide masked events
      EventsChartDataSource eventsChartDataSource = _chartViewModel.ChartDataSource as EventsChartDataSource;
      if (eventsChartDataSource != null && eventsChartDataSource.ComponentSelectedFeedersByTemplate != null)
        eventsChartDataSource.ComponentSelectedFeedersByTemplate.Clear();

      EventsChartVM.RebuildWorkspace();
      ChartDataUpdatedEventHandlerAsync();
    }

    /// <summary>
    /// With no filter active, it asks for a percentage, proposing 80. A returned value that is
    /// null, 0 or unchanged leaves the setting as it is. With a filter active, it resets the
    /// setting to 0. Both paths then request new data, even after a cancelled dialog.
    /// </summary>
    private void FilterEventsByComponentDataAvailabilityHandler()
    {
      if (_chartViewModel.ChartDisplaySettings.SelectedDataAvailabilityPercentageToShowEvents == 0)
      {
        double? availabilityPercentage = _chartViewModel.InvestigationDialogController.FilterEventsByComponentDataAvailabilityCommand(DEFAULT_COMPONENTS_DATA_AVAILABILITY_PERCENTAGE);

        if (availabilityPercentage != null && availabilityPercentage != 0 && availabilityPercentage != EventsChartVM.ChartDisplaySettings.SelectedDataAvailabilityPercentageToShowEvents)
        {
          EventsChartVM.ChartDisplaySettings.SelectedDataAvailabilityPercentageToShowEvents = (double)availabilityPercentage;
        }
      }
      else
      {
        _chartViewModel.ChartDisplaySettings.SelectedDataAvailabilityPercentageToShowEvents = 0;
      }
      _chartViewModel.GetInvestigationViewChartData(true, true);
    }

    #endregion Chart tools panel

    #region Support functions

    /// <summary>
    /// Loads the resource dictionary and creates every cache. It must run before columns, the view
    /// or any data build touch them.
    /// </summary>
    private void InitInternals()
    {
      Uri uri = new Uri(LOCAL_STYLE_PATH, UriKind.Relative);
      _resources = Application.LoadComponent(uri) as ResourceDictionary;

      _filteredRows = new HashSet<EventItemViewModel>();
      _componentsPQEventsMap = new Dictionary<Guid, HashSet<EventItemViewModel>>();
      _compIDToFilteredFeedersMap = new Dictionary<Guid, HashSet<uint>>();
      _componentsPQEventRowIndexesMap = new Dictionary<Guid, HashSet<EventItemViewModel>>();
      _componentsSystemEventRowIndexesMap = new Dictionary<Guid, HashSet<EventItemViewModel>>();
      _componentsIOEventRowIndexesMap = new Dictionary<Guid, HashSet<EventItemViewModel>>();
      _componentsCustomEventRowIndexesMap = new Dictionary<Guid, HashSet<EventItemViewModel>>();
      _rowIndexToEventDSMap = new HashSet<EventItemViewModel>();
    }

    /// <summary>
    /// Full build. It walks the Workspace, caches each row by event type and component, and asks
    /// the data source whether the row is filtered (including masked rows when hiding them).
    /// Filtered rows go into _filteredRows and the rest are returned in Workspace order.
    /// ClearChartItems must run first, or rows accumulate.
    /// </summary>
    private ObservableCollection<EventItemViewModel> BuidEventViewModelList()
    {
      List<EventItemViewModel> eventViewModels = new List<EventItemViewModel>();

      for (int rowIndex = 0; rowIndex < EventsChartVM.Workspace.Count; rowIndex++)
      {
        EventItemViewModel eventDataSource = EventsChartVM.Workspace[rowIndex];

        // Cache row indexes with required conditions.
        InsertItemToCache(eventDataSource, rowIndex);

        if (EventsChartVM.EventsChartDataSource.IsNeedFilterEvent(eventDataSource.EventDataSource, _chartViewModel.ChartDisplaySettings.HideMaskedEvents))
        {
          _filteredRows.Add(eventDataSource);
        }
        else
        {
          eventViewModels.Add(eventDataSource);
        }
      }
      return new ObservableCollection<EventItemViewModel>(eventViewModels);
    }

    /// <summary>
    /// Cheaper rebuild for tree toggles. It reuses _filteredRows as it stands and applies only the
    /// masked check, keeping Workspace order.
    /// </summary>
    private ObservableCollection<EventItemViewModel> ReBuidEventViewModelList()
    {
      ObservableCollection<EventItemViewModel> eventViewModels = new ObservableCollection<EventItemViewModel>();

      for (int rowIndex = 0; rowIndex < EventsChartVM.Workspace.Count; rowIndex++)
      {
        EventItemViewModel eventDataSource = EventsChartVM.Workspace[rowIndex];
        // Example: a masked row that is not in the filtered set is shown only while
        // HideMaskedEvents is false.
        if (!_filteredRows.Contains(eventDataSource) &&
            (!eventDataSource.IsMasked || !_chartViewModel.ChartDisplaySettings.HideMaskedEvents))
        {
          eventViewModels.Add(eventDataSource);
        }
      }
      return eventViewModels;
    }

    /// <summary>
    /// Every row goes into the all-rows set. PQ rows also go into both per-component PQ maps, and
    /// system, IO and custom rows into their own map. Rows of any other type are only counted.
    /// </summary>
    private void InsertItemToCache(EventItemViewModel eventDataSource, int rowIndex)
    {
      _rowIndexToEventDSMap.Add(eventDataSource);

      switch (eventDataSource.EventDataSource.GetEventType())
      {
        case EventType.PQEvent:

          // Mapping from component to pq events
          if (_componentsPQEventRowIndexesMap.ContainsKey(eventDataSource.EventDataSource.ComponentID))
          {
            _componentsPQEventRowIndexesMap[eventDataSource.EventDataSource.ComponentID].Add(eventDataSource);
          }
          else
          {
            _componentsPQEventRowIndexesMap[eventDataSource.EventDataSource.ComponentID] = new HashSet<EventItemViewModel> { eventDataSource };
          }

          if (_componentsPQEventsMap.ContainsKey(eventDataSource.EventDataSource.ComponentID))
          {
            _componentsPQEventsMap[eventDataSource.EventDataSource.ComponentID].Add(eventDataSource);
          }
          else
          {
            _componentsPQEventsMap[eventDataSource.EventDataSource.ComponentID] = new HashSet<EventItemViewModel> { eventDataSource };
          }
          break;
        case EventType.SystemEvent:
          if (_componentsSystemEventRowIndexesMap.ContainsKey(eventDataSource.EventDataSource.ComponentID))
          {
            _componentsSystemEventRowIndexesMap[eventDataSource.EventDataSource.ComponentID].Add(eventDataSource);
          }
          else
          {
            _componentsSystemEventRowIndexesMap[eventDataSource.EventDataSource.ComponentID] = new HashSet<EventItemViewModel> { eventDataSource };
          }
          break;
        case EventType.IOEvent:
          if (_componentsIOEventRowIndexesMap.ContainsKey(eventDataSource.EventDataSource.ComponentID))
          {
            _componentsIOEventRowIndexesMap[eventDataSource.EventDataSource.ComponentID].Add(eventDataSource);
          }
          else
          {
            _componentsIOEventRowIndexesMap[eventDataSource.EventDataSource.ComponentID] = new HashSet<EventItemViewModel> { eventDataSource };
          }
          break;
        case EventType.CustomEvent:
          if (_componentsCustomEventRowIndexesMap.ContainsKey(eventDataSource.EventDataSource.ComponentID))
          {
            _componentsCustomEventRowIndexesMap[eventDataSource.EventDataSource.ComponentID].Add(eventDataSource);
          }
          else
          {
            _componentsCustomEventRowIndexesMap[eventDataSource.EventDataSource.ComponentID] = new HashSet<EventItemViewModel> { eventDataSource };
          }
          break;
        default:
          break;
      }
    }
    #endregion Support functions

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
      // Copying the delegate to a local first means a handler removed between the null check and
      // the call cannot cause a null invocation.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        var e = new PropertyChangedEventArgs(propertyName);
        handler(this, e);
      }
    }

    #endregion

    #region IChartLayoutProvider

    /// <summary>
    /// Read-only pass-throughs to the view model for layout and export consumers. They need the
    /// behavior to be attached.
    /// </summary>
    public ChartDisplayMode ChartDisplayMode => _chartViewModel.ChartDisplaySettings.DisplayMode;

    public ChartDataSourceBase ChartDataSource => _chartViewModel.ChartDataSource;

    public string ChartDisplayName => _chartViewModel.DisplayName;

    #endregion // IChartLayoutProvider

    #region IImageProvider

    public void GetImage(Stream stream, int? width = null, int? height = null, int? imageNumber = null)
    {
    }

    #endregion IImageProvider

    #region IWidgetCommonLayoutProvider

    /// <summary>
    /// Export queries this, possibly from a non-UI thread, so every grid read goes through the
    /// synchronous _dispatcher.Invoke. The initial await makes the method return an incomplete task
    /// before any work starts.
    /// </summary>
    public async Task<object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
    {
      await Task.Delay(1);

      switch (additionalDataType)
      {
        case ExportAdditionalDataType.VisibleColumnsEvents:
          {
            List<GridColumn> columns = null;
            List<EventColumnType> visibleColumns = new List<EventColumnType>();
            _dispatcher.Invoke(() =>
            {
              try
              {
                // Visible columns in display order. Columns whose FieldName is not an
                // EventColumnType name are skipped, and the header-less toggle column has no such
                // name.
                columns = _grid.Columns.OrderBy(column => column.VisibleIndex).ToList();
                foreach (GridColumn column in columns)
                {
                  if (column.Visible && Enum.TryParse(column.FieldName.ToString(), out EventColumnType eventType))
                  {
                    visibleColumns.Add(eventType);
                  }
                }
              }
              catch (Exception ex)
              {
                UILoggerUtils.LogException(ex);
              }
            });

            return visibleColumns;
          }
        case ExportAdditionalDataType.AllEvents:
          {
            List<EventDataSource> events = new List<EventDataSource>();
            _dispatcher.Invoke(() =>
            {
              try
              {
                var tableView = _grid.View as TableView;

                // Reads row handles from 0 up to MaximumNumberOfEvents - 1 in the grid's current
                // sorted and filtered order. Results that are null or not EventItemViewModel are
                // skipped. Example: a maximum of 500 with 120 shown rows yields 120 events.
                for (int rowIndex = 0; rowIndex < EventsChartVM.ChartDisplaySettings.MaximumNumberOfEvents; rowIndex++)
                {
                  var cachedRow = tableView.DataControl.GetRow(rowIndex);
                  if (cachedRow != null && cachedRow is EventItemViewModel)
                  {
                    EventItemViewModel eventVM = cachedRow as EventItemViewModel;
                    events.Add(eventVM.EventDataSource);
                  }
                }
              }
              catch (Exception ex)
              {
                UILoggerUtils.LogException(ex);
              }
            });

            return events;
          }

        case ExportAdditionalDataType.IsHideMaskedEvents:
          // Returned boxed, so the caller must cast the object back to bool.
          return EventsChartVM.ChartDisplaySettings.HideMaskedEvents;
      }

      // Any other request type gets an empty column list.
      return new List<EventColumnType>();
    }

    #endregion //IWidgetCommonLayoutProvider
  }
}

/*
 * Base view model for event-table charts. It asks the investigation service for event data per
 * server, then writes each component's events, or its failure status, into the events containers
 * held by the chart data source and into the matching component tree item. UpdateData walks each
 * server's result. UpdateComponent calls ValidateData before it stores any events.
 * UpdateStatusAndStatusMessage later reads those same containers back to pick OK, PartialFail or
 * Fail. CreateDisplayName builds a title from the component names, and subclasses supply only the
 * default name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Translator;

namespace FENROBEX.Client.Investigation.ViewModels
{
	public abstract class EventsChartBasedViewModel : ChartViewModelBase
	{
		protected readonly string FAILED_TO_GET_DATA = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_FailedToGetData", "Failed to get data");

		protected readonly string DATA_ARRIVED_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_DataArrived", "Data arrived");

		protected readonly string DEAULT_DISPLAY_NAME = TranslationManager.Instance.TranslateOrSetDefault("Investigation_EventChart_DefaultDisplayNameTitle", "Events Table");

		protected readonly string NO_DATA_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_EventChart_NoDataMsg", "No events for selected time range");

		private bool _isNeedAddRemoveInvestigationEvents;

		public bool IsNeedAddRemoveInvestigationEvents
		{
			get
			{
				return _isNeedAddRemoveInvestigationEvents;
			}
			set
			{
				_isNeedAddRemoveInvestigationEvents = value;
				// The raised property name matches this property's name, so bindings to
				// IsNeedAddRemoveInvestigationEvents get a change notice.
				RaisePropertyChanged("IsNeedAddRemoveInvestigationEvents");
			}
		}

		/// <summary>
		/// Uses an as-cast, so it yields null when the data source given to the base is not an
		/// EventsChartDataSource.
		/// </summary>
		public EventsChartDataSource EventsChartDataSource => _chartDataSource as EventsChartDataSource;

		public InvestigationViewViewModel ParentInvestigationView => _parentInvestigationViewVM as InvestigationViewViewModel;

		public EventsChartBasedViewModel(IEventAggregator eventAggregator, ILoggerFacade logger, IInvestigationService investigationService, IInvestigationDialogController investigationDialogController, ChartDataSourceBase chartDataSource, InvestigationViewViewModelBase parentInvestigationViewVM)
			: base(eventAggregator, logger, investigationService, investigationDialogController, chartDataSource, parentInvestigationViewVM)
		{
			EventAggregator.GetEvent<ChartManipulationEvent>().Subscribe(ChartManipulationEventHandler);
		}

		protected void ChartManipulationEventHandler(ChartManipulationEventArgsBase chartManipulationEventArgs)
		{
		}

		/// <summary>
		/// Returns an empty list, so splitting this chart produces no new charts.
		/// </summary>
		public override IEnumerable<ChartDataSourceBase> SplitToCharts()
		{
			return new List<ChartDataSourceBase>();
		}

		protected override void UpdateData(IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>> data)
		{
			foreach (ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>> datum in data)
			{
				// A non-zero server status means the whole server failed. Every events container
				// of that server's components is cleared and takes the server's status, and that
				// server's configuration entries are skipped.
				if (datum.Status != 0)
				{
					HashSet<Guid> value = null;
					// A server with no registered component set is skipped completely, including
					// its configuration.
					if (!_chartDataSource.TryGetServerComponents(datum.Key, out value))
					{
						continue;
					}
					{
						foreach (Guid item in value)
						{
							if (EventsChartDataSource.TryGetEventsContainer(item, out var eventsContainer))
							{
								eventsContainer.ClearContainer();
								eventsContainer.Status = datum.Status;
							}
						}
						continue;
					}
				}
				// On the success path, a component with no events container in the data source is
				// ignored.
				foreach (ObjectConfigurationContainer<Guid, IComponentData> configuration in datum.Configuration)
				{
					if (EventsChartDataSource.TryGetEventsContainer(configuration.Key, out var eventsContainer2))
					{
						UpdateComponent(eventsContainer2, configuration);
					}
				}
			}
		}

		protected override async Task<FENROBEXResultStatusPair<IEnumerable<ObjectConfigurationContainer<string, IEnumerable<ObjectConfigurationContainer<Guid, IComponentData>>>>>> GetChartData()
		{
			// The request is cancellable through _currentQueryCancellationTokenSource, which must
			// already exist when this runs.
			return await _investigationService.GetInvestigationViewChartEventDataAsync(EventsChartDataSource, _currentQueryCancellationTokenSource.Token);
		}

		protected async Task<List<Tuple<string, Guid, uint, double>>> GetCustomerParam(List<Tuple<string, Guid, uint>> feedersList)
		{
			return await _investigationService.GetCustomerServedParameter(feedersList);
		}

		protected void UpdateComponent(ComponentEventsContainer eventsContainer, ObjectConfigurationContainer<Guid, IComponentData> compData)
		{
			// On failure, ValidateData has already set the container status and, where possible,
			// the tree item status, so there is nothing left to do here.
			if (!ValidateData(eventsContainer, compData, out var eventsData))
			{
				return;
			}
			List<EventDataSource> list = new List<EventDataSource>();
			foreach (EventBase evt in eventsData.EventsContainer)
			{
				EventDataSource item = new EventDataSource(eventsContainer.ServerURL, eventsContainer.ComponentID, evt, null, true);
				list.Add(item);
			}
			// The container is cleared before SetData, so the previous query's events are dropped
			// first.
			eventsContainer.ClearContainer();
			eventsContainer.SetData(list, eventsData.TotalEventsNumber);
			eventsContainer.Status = PQZStatus.OK;
			// The tree item is updated only when the component's map entry is an
			// InvestigationComponentTreeItemViewModel.
			if (_componentIDToTreeBranchMap.TryGetValue(eventsContainer.ComponentID, out var value) && value is InvestigationComponentTreeItemViewModel investigationComponentTreeItemViewModel)
			{
				investigationComponentTreeItemViewModel.UpdateComponentStatus(PQZStatus.OK);
			}
		}

		protected bool ValidateData(ComponentEventsContainer eventsContainer, ObjectConfigurationContainer<Guid, IComponentData> compData, out ComponentEventsData eventsData)
		{
			bool result = true;
			eventsData = null;
			// A component with no InvestigationComponentTreeItemViewModel in the map is marked
			// INVALID_COMPONENT on its container only, because there is no tree item to update.
			if (!_componentIDToTreeBranchMap.TryGetValue(eventsContainer.ComponentID, out var value) || !(value is InvestigationComponentTreeItemViewModel))
			{
				eventsContainer.ClearContainer();
				eventsContainer.Status = PQZStatus.INVALID_COMPONENT;
				return false;
			}
			InvestigationComponentTreeItemViewModel investigationComponentTreeItemViewModel = value as InvestigationComponentTreeItemViewModel;
			if (compData == null)
			{
				eventsContainer.ClearContainer();
				eventsContainer.Status = PQZStatus.INVALID_COMPONENT;
				investigationComponentTreeItemViewModel.UpdateComponentStatus(PQZStatus.INVALID_COMPONENT);
				return false;
			}
			// A failed component status returns at once; the later checks do not return early,
			// so a later check can overwrite the status; data that is not ComponentEventsData
			// finally reports VersionMismatch.
			if (compData.Status != 0)
			{
				eventsContainer.ClearContainer();
				eventsContainer.Status = compData.Status;
				investigationComponentTreeItemViewModel.UpdateComponentStatus(compData.Status);
				return false;
			}
			if (compData.Configuration == null)
			{
				eventsContainer.ClearContainer();
				eventsContainer.Status = PQZStatus.INVALID_COMPONENT;
				investigationComponentTreeItemViewModel.UpdateComponentStatus(PQZStatus.INVALID_COMPONENT);
				result = false;
			}
			eventsData = compData.Configuration as ComponentEventsData;
			if (eventsData == null)
			{
				eventsContainer.ClearContainer();
				eventsContainer.Status = PQZStatus.VersionMismatch;
				investigationComponentTreeItemViewModel.UpdateComponentStatus(PQZStatus.VersionMismatch);
				result = false;
			}
			// True only when every check passed, and in that case eventsData is non-null.
			return result;
		}

		protected override string CreateDisplayName()
		{
			// A display name already set on the data source takes precedence over a generated one.
			string text = _chartDataSource.DisplayName;
			if (!string.IsNullOrEmpty(text))
			{
				return text;
			}
			IEnumerable<Guid> allComponentsIDs = _chartDataSource.GetAllComponentsIDs();
			string defaultName = GetDefaultName();
			// With no components, the title is just the subclass's default name.
			if (allComponentsIDs == null || allComponentsIDs.Count() == 0)
			{
				return defaultName;
			}
			text = defaultName;
			IEnumerable<string> serversURLs = ((ChartDataSourceBase)EventsChartDataSource).GetServersURLs();
			List<string> list = new List<string>();
			// Each server that has a component set is paired with every component ID from all
			// servers, and names that come back empty are dropped.
			foreach (string item in serversURLs)
			{
				HashSet<Guid> value = null;
				if (!((ChartDataSourceBase)EventsChartDataSource).TryGetServerComponents(item, out value))
				{
					continue;
				}
				foreach (Guid componentID in allComponentsIDs)
				{
					string componentName = GetComponentName(item, componentID);
					if (!string.IsNullOrEmpty(componentName))
					{
						list.Add(componentName);
					}
				}
			}
			if (list.Count > 0)
			{
				text += ":";
			}
			// Example with default "Events Table": names A and B give "Events Table: A; B;", a
			// single name A gives "Events Table: A", and no names gives "Events Table".
			bool flag = list.Count > 1;
			foreach (string foundName in list)
			{
				text = text + " " + foundName;
				if (flag)
				{
					text += ";";
				}
			}
			return text;
		}

		protected abstract string GetDefaultName();

		protected override void UpdateStatusAndStatusMessage()
		{
			// flag records that some container has a non-zero status, and hasEvents that some
			// container is non-empty.
			IEnumerable<Guid> allComponentsIDs = ((ChartDataSourceBase)EventsChartDataSource).GetAllComponentsIDs();
			bool flag = false;
			bool hasEvents = false;
			string text = string.Empty;
			List<Tuple<string, PQZStatus>> list = new List<Tuple<string, PQZStatus>>();
			foreach (Guid item in allComponentsIDs)
			{
				if (EventsChartDataSource.TryGetEventsContainer(item, out var compEventsContainer))
				{
					// A container counts toward hasEvents whenever it holds events, even if its
					// status is a failure.
					int num = compEventsContainer.Count();
					if (compEventsContainer.Status != 0)
					{
						flag = true;
						string componentName = GetComponentName(compEventsContainer.ServerURL, compEventsContainer.ComponentID);
						list.Add(new Tuple<string, PQZStatus>(componentName, compEventsContainer.Status));
					}
					if (num != 0)
					{
						hasEvents = true;
					}
				}
			}
			// With no failed component, the status is OK and the message only tells "no events"
			// apart from "data arrived"; the tooltip is left unchanged.
			if (!flag)
			{
				if (!hasEvents)
				{
					StatusMessage = NO_DATA_MSG;
				}
				else
				{
					StatusMessage = DATA_ARRIVED_MSG;
				}
				Status = ChartDataStatus.OK;
				return;
			}
			// Example: failures on A and B give "Failed to get data from: A <descA>; B <descB>;",
			// while a single failure gets no trailing semicolon.
			text = FAILED_TO_GET_DATA;
			text = text + " " + TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_From", "from") + ":";
			if (list.Count > 1)
			{
				foreach (Tuple<string, PQZStatus> failedComponent in list)
				{
					text = text + " " + failedComponent.Item1 + " " + EnumHelper.Description(failedComponent.Item2) + ";";
				}
			}
			else if (list.Count == 1)
			{
				text = text + " " + list[0].Item1 + " " + EnumHelper.Description(list[0].Item2);
			}
			StatusMessage = text;
			StatusMessageTooltip = text;
			// Fail when no container holds events, PartialFail when some data did arrive despite
			// failures.
			if (!hasEvents)
			{
				Status = ChartDataStatus.Fail;
			}
			else
			{
				Status = ChartDataStatus.PartialFail;
			}
		}

		protected override void ClearTreeCachedItems()
		{
			// After this, ValidateData treats every component as invalid until the map is filled
			// again.
			_componentIDToTreeBranchMap.Clear();
			ComponentsNodes.Clear();
		}
	}
}

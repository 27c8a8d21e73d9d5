/*
 * Keeps the client-side cache of scheduled tasks and logged task runs for one server and time
 * range, and turns each fresh server snapshot into a list of added, updated and removed changes.
 * SetData compares incoming lists against the two dictionaries, keyed by TaskID, and updates them
 * in place. SetTasks and SetTasksResults instead replace a dictionary outright. All reads and
 * writes of the dictionaries happen under _lock. Query methods copy the values under the lock and
 * then filter the copy, by components, tags or nothing, outside it.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Tag;
using FENROBEX.Data.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.Schedule.Data
{
    public partial class TaskDataSource
	{
		/// <summary>
		/// Logged tasks by TaskID. Each value keeps its instances, which FilterTaskInstances
		/// matches by StartTime.
		/// </summary>
		private Dictionary<Guid, TaskLogData> _tasksWithLoggedData;
		private Dictionary<Guid, TaskListData> _tasks;
		/// <summary>
		/// Guards both dictionaries. Callers get copies, so they can enumerate without holding it.
		/// </summary>
		private object _lock;

		public TaskDataSource()
		{
			_tasksWithLoggedData = new Dictionary<Guid, TaskLogData>();
			_tasks = new Dictionary<Guid, TaskListData>();
			_lock = new object();
		}

		/// <summary>
		/// The time range the cached data was fetched for. IsEmpty and WithinTheSameRange read only
		/// these values.
		/// </summary>
		public DateTime? Start { get; set; }
		public DateTime? End { get; set; }
		public ServerCompositeKey ServerKey { get; set; }

		/// <summary>
		/// Diffs both incoming lists in one locked step, so readers never see one dictionary
		/// updated and the other not. Returns null when neither list produced a change. A null list
		/// counts as "no data" and changes nothing.
		/// </summary>
		public TasksDiffResult? SetData(IEnumerable<TaskLogData> logTasks, IEnumerable<TaskListData> tasks)
		{
			TasksDiffResult? results = null;

			lock (_lock)
			{
				List<TaskInstancesStatus> changesFromLogTasks = FilterTaskInstances(logTasks, _tasksWithLoggedData);
				// The lambda keeps the incoming task as it is, so an updated scheduled task simply
				// replaces the old one.
				List<ValueUpdatedStatusContainer<TaskListData>> new_tasks_list = ProcessUpdates(tasks, _tasks, (old, newTask) => { return newTask; });

				if (changesFromLogTasks.Count > 0 || new_tasks_list.Count > 0)
				{
					results = new TasksDiffResult()
					{
						LogTasks = changesFromLogTasks,
						Tasks = new_tasks_list
					};
				}
			}

			return results;
		}

		/// <summary>
		/// Compares a new logged-task snapshot with the cache and updates the cache as it goes.
		/// Results come in three groups: removed tasks first, then changed ones, then added ones.
		/// Added and removed entries carry null instance lists. An updated entry carries the new,
		/// changed and vanished instances.
		/// </summary>
		private List<TaskInstancesStatus> FilterTaskInstances(IEnumerable<TaskLogData> newlogTasks, Dictionary<Guid, TaskLogData> currentTasksWithLoggedDataContainer)
		{
			List<TaskInstancesStatus> list = new List<TaskInstancesStatus>();
			if (newlogTasks == null)
			{
				return list;
			}

			List<TaskLogData> currentTasksWithLoggedData = new List<TaskLogData>(currentTasksWithLoggedDataContainer.Values);
			// Intersect and Except use TaskLogData's own equality and return items from the left
			// sequence, so this holds the incoming objects. The list above is a snapshot, so
			// removals from the container below don't change these lazy sequences.
			IEnumerable<TaskLogData> tasksThatWasAlreadyProcessed = newlogTasks.Intersect(currentTasksWithLoggedData);
			IEnumerable<TaskLogData> tasksNew = newlogTasks.Except(tasksThatWasAlreadyProcessed);
			IEnumerable<TaskLogData> tasksDeleted = currentTasksWithLoggedData.Except(tasksThatWasAlreadyProcessed);
			foreach (TaskLogData deletedTask in tasksDeleted)
			{
				currentTasksWithLoggedDataContainer.Remove(deletedTask.TaskID);
				list.Add(new TaskInstancesStatus(deletedTask,
					null,
					null,
					null,
					DataUpdatedStatus.Removed,
					ServerKey));
			}

			foreach (TaskLogData taskAlreadyProcessed in tasksThatWasAlreadyProcessed)
			{
				TaskLogData currentTaskState;
				// Both parts must hold. If the TaskID is missing, or HaveTheSameState reports no
				// change, instance diffing is skipped, but the entry is still overwritten below.
				if (currentTasksWithLoggedDataContainer.TryGetValue(taskAlreadyProcessed.TaskID, out currentTaskState) == true &&
					taskAlreadyProcessed.HaveTheSameState(currentTaskState) == false)
				{
					List<TaskInstanceStatus> updatedInstances = new List<TaskInstanceStatus>();
					List<TaskInstanceStatus> deletedInstances = new List<TaskInstanceStatus>();
					List<TaskInstanceStatus> newInstances = new List<TaskInstanceStatus>();
					// Instances are matched by StartTime only. If two old instances share a
					// StartTime, the later one wins. Example: old instances at 100 and 200, new at
					// 200 and 300. The one at 200 is updated if it differs, 300 is new, and 100 is
					// deleted.
					Dictionary<long, TaskInstanceStatus> oldInstancessMap = new Dictionary<long, TaskInstanceStatus>();
					foreach (TaskInstanceStatus item in currentTaskState.TaskInstances)
					{
						oldInstancessMap[item.StartTime] = item;
					}
					foreach (TaskInstanceStatus instance in taskAlreadyProcessed.TaskInstances)
					{
						TaskInstanceStatus oldInstance;
						if (oldInstancessMap.TryGetValue(instance.StartTime, out oldInstance))
						{
							if (instance.IsTheSame(oldInstance) == false)
							{
								updatedInstances.Add(instance);
							}

							// Removing each matched instance leaves only the vanished ones in the
							// map for the deleted list.
							oldInstancessMap.Remove(instance.StartTime);
						}
						else
						{
							newInstances.Add(instance);
						}
					}
					foreach (TaskInstanceStatus oldInstance in oldInstancessMap.Values)
					{
						deletedInstances.Add(oldInstance);
					}
					// A task whose state differs but whose instances all match is not reported.
					if (updatedInstances.Count > 0 || deletedInstances.Count > 0 || newInstances.Count > 0)
					{
						var taskWithChanges = new TaskInstancesStatus(taskAlreadyProcessed,
							updatedInstances,
							newInstances,
							deletedInstances,
							DataUpdatedStatus.Updated,
							ServerKey);

						list.Add(taskWithChanges);
					}
				}

				// Always stores the incoming object, so the next diff compares against the latest
				// snapshot.
				currentTasksWithLoggedDataContainer[taskAlreadyProcessed.TaskID] = taskAlreadyProcessed;
			}

			foreach (TaskLogData taskNew in tasksNew)
			{
				currentTasksWithLoggedDataContainer[taskNew.TaskID] = taskNew;
				list.Add(new TaskInstancesStatus(taskNew,
					null,
					null,
					null,
					DataUpdatedStatus.Added,
					ServerKey));
			}

			return list;
		}

		/// <summary>
		/// Builds a new TaskLogData holding only the instances that are new or changed compared
		/// with old, again matched by StartTime. DeletedInstances is set only when some old
		/// instances have no match; otherwise it is left as the constructor sets it.
		/// </summary>
		private TaskLogData ProceessUpdatedTask(TaskLogData old, TaskLogData newTask)
		{
			TaskLogData task = new TaskLogData(newTask.TaskID, newTask.TaskName, newTask.TriggerType, newTask.TaskComponentsAndTags, newTask.TaskAddOnCode);
			List < TaskInstanceStatus > updatedInstances = new List<TaskInstanceStatus>();
			Dictionary<long, TaskInstanceStatus> oldInstancessMap = new Dictionary<long, TaskInstanceStatus>();
			foreach (TaskInstanceStatus item in old.TaskInstances)
			{
				oldInstancessMap[item.StartTime] = item;
			}

			foreach (TaskInstanceStatus instance in newTask.TaskInstances)
			{
				TaskInstanceStatus oldInstance;
				if (oldInstancessMap.TryGetValue(instance.StartTime, out oldInstance))
				{
					if (instance.IsTheSame(oldInstance) == false)
					{
						updatedInstances.Add(instance);
					}

					oldInstancessMap.Remove(instance.StartTime);
				}
				else
				{
					updatedInstances.Add(instance);
				}
			}

			foreach (TaskInstanceStatus instanceNew in updatedInstances)
			{
				task.TaskInstances.Add(instanceNew);
			}

			if (oldInstancessMap.Count > 0)
			{
				List<TaskInstanceStatus> deletedInstances = new List<TaskInstanceStatus>();
				foreach (TaskInstanceStatus instanceDeleted in oldInstancessMap.Values)
				{
					deletedInstances.Add(instanceDeleted);
				}

				task.DeletedInstances = deletedInstances;
			}

			return task;
		}

		/// <summary>
		/// Reflects only whether a range is set, not whether any tasks are cached.
		/// </summary>
		public bool IsEmpty()
		{
			return !(Start.HasValue && End.HasValue);
		}

		public IEnumerable<TaskLogData> GetLoggedTasks()
		{
			return GetTaskImpl(_tasksWithLoggedData);
		}

		public IEnumerable<TaskListData> GetTasks()
		{
			lock (_lock)
			{
				// A copy is returned so the caller can enumerate after the lock is released.
				return new List<TaskListData>(_tasks.Values);
			}
		}

		public void ClearAll()
		{
			lock (_lock)
			{
				_tasks.Clear();
				_tasksWithLoggedData.Clear();
			}
		}

		public void ClearLogged()
		{
			// Clears under _lock.
			lock (_lock)
			{
				_tasksWithLoggedData.Clear();
			}
		}

		private IEnumerable<TaskLogData> GetTaskImpl(Dictionary<Guid, TaskLogData> tasksMap)
		{
			List<TaskLogData> data = new List<TaskLogData>();
			lock (_lock)
			{
				data.AddRange(tasksMap.Values);
			}

			return data;
		}

		/// <summary>
		/// Generic version of the diff for whole tasks, without instance detail. Removed tasks come
		/// first, then changed ones, then added ones. Unchanged tasks produce nothing. Stored and
		/// reported values are the same CloneData copy, a separate object from the incoming one.
		/// </summary>
		private List<ValueUpdatedStatusContainer<T>> ProcessUpdates<T>(IEnumerable<T> updatedTasksFromServer, Dictionary<Guid, T> oldTaskMap, Func<T, T, T> processUpdatedTask) where T: TaskBaseData
		{
			List<ValueUpdatedStatusContainer<T>> results = new List<ValueUpdatedStatusContainer<T>>();
			if (updatedTasksFromServer == null)
			{
				return results;
			}

			List<T> currentTasksWithLoggedData = new List<T>(oldTaskMap.Values);
			IEnumerable<T> tasksThatWasAlreadyProcessed = updatedTasksFromServer.Intersect(currentTasksWithLoggedData);
			IEnumerable<T> tasksNew = updatedTasksFromServer.Except(tasksThatWasAlreadyProcessed);
			IEnumerable<T> tasksDeleted = currentTasksWithLoggedData.Except(tasksThatWasAlreadyProcessed);
			foreach (T deletedTask in tasksDeleted)
			{
				oldTaskMap.Remove(deletedTask.TaskID);
				results.Add(new ValueUpdatedStatusContainer<T>(deletedTask,
					DataUpdatedStatus.Removed,
					ServerKey));
			}

			foreach (T taskAlreadyProcessed in tasksThatWasAlreadyProcessed)
			{
				// IsTaskChanged is false for IDs missing from the map, so the indexer on the next
				// line can't throw.
				if (IsTaskChanged(taskAlreadyProcessed, oldTaskMap) == true)
				{
					T processedTask = processUpdatedTask(oldTaskMap[taskAlreadyProcessed.TaskID], taskAlreadyProcessed);
					T taskCopy = CloneData(processedTask);
					results.Add(new ValueUpdatedStatusContainer<T>(taskCopy,
						DataUpdatedStatus.Updated,
						ServerKey));
					// The map is updated only for changed tasks. Unchanged ones keep their
					// existing stored copy.
					oldTaskMap[taskAlreadyProcessed.TaskID] = taskCopy;
				}
			}

			foreach (T taskNew in tasksNew)
			{
				T taskCopy = CloneData(taskNew);
				oldTaskMap[taskNew.TaskID] = taskCopy;
				results.Add(new ValueUpdatedStatusContainer<T>(taskCopy,
					DataUpdatedStatus.Added,
					ServerKey));
			}

			return results;
		}

		/// <summary>
		/// Copy of a task for the map and the report: a scheduled task with its compliance code, a
		/// logged task with its own list of instances.
		/// </summary>
		private static T CloneData<T>(T task) where T : TaskBaseData
		{
			// The checks go from the most specific type to the least. Any other TaskBaseData
			// subtype is returned as it is, not copied.
			TaskListData listTask = task as TaskListData;
			if (listTask != null)
			{
				TaskListData copy = new TaskListData(listTask.TaskID, listTask.TaskName, listTask.TaskStatus, listTask.TriggerType, listTask.TaskComponentsAndTags, listTask.TaskAddOnCode, listTask.Progress, listTask.IsPopupNeeded, listTask.NextExecutionTime, listTask.LastInstance);
				copy.ComplianceCode = listTask.ComplianceCode;
				return copy as T;
			}

			TaskLogData logTask = task as TaskLogData;
			if (logTask != null)
			{
				TaskLogData copy = new TaskLogData(logTask.TaskID, logTask.TaskName, logTask.TriggerType, logTask.TaskComponentsAndTags, logTask.TaskAddOnCode);
				// The copy gets its own instance list, but the instance objects and the
				// DeletedInstances list are shared with the source.
				copy.TaskInstances.AddRange(logTask.TaskInstances);
				copy.DeletedInstances = logTask.DeletedInstances;
				return copy as T;
			}

			return task;
		}

		/// <summary>
		/// Returns true only when the ID is cached and HaveTheSameState reports a difference.
		/// </summary>
		private bool IsTaskChanged<T>(T task, Dictionary<Guid, T> taskMap) where T: TaskBaseData
		{
			T oldTask;
			if (taskMap.TryGetValue(task.TaskID, out oldTask) == true)
			{
				return oldTask.HaveTheSameState(task) == false;
			}

			return false;
		}



		/// <summary>
		/// Needs exact equality of both bounds. Overlapping or contained ranges return false.
		/// </summary>
		public bool WithinTheSameRange(DateTime utcStartTime, DateTime utcEndTime)
		{
			if (Start != null && End != null)
			{
				if (Start == utcStartTime && End == utcEndTime)
				{
					return true;
				}
			}
			return false;
		}

		public IEnumerable<TaskLogData> GetLoggedTasks(IEnumerable<Guid> componentsIDs, TagMap tagMap)
		{
			return GetTasksListByComponents<TaskLogData>(componentsIDs, _tasksWithLoggedData, tagMap);
		}

		public IEnumerable<TaskListData> GetTasks(IEnumerable<Guid> componentsIDs, TagMap tagMap)
		{
			return GetTasksListByComponents<TaskListData>(componentsIDs, _tasks, tagMap);
		}

		/// <summary>
		/// A task matches when any of its selected components is in componentsIDs. Only when none
		/// match, and a tagMap is given, does it try its tags: a tag matches when tagMap resolves
		/// it to at least one of the requested components. Results keep snapshot order, and each
		/// task appears once.
		/// </summary>
		private IEnumerable<T> GetTasksListByComponents<T>(IEnumerable<Guid> componentsIDs, Dictionary<Guid, T> tasksMap, TagMap tagMap) where T : TaskBaseData
		{
			List<T> tasksListFromMap = null;
			lock (_lock)
			{
				tasksListFromMap = new List<T>(tasksMap.Values);
			}

			List<T> tasksFound = new List<T>();
			foreach (T task in tasksListFromMap)
			{
				bool containsTaskOnSelectedComponents = false;
				TaskSelectedComponentsAndTags selectedCompAndTags = task.TaskComponentsAndTags;
				foreach (FENROBEX.Data.Tasks.ExportDataTask.ComponentMeasurementPoint component in selectedCompAndTags.SelectedComponents)
				{
					if (componentsIDs.Contains(component.SelectedCompID))
					{
						// Needed because several components of the same task can match.
						if (tasksFound.Contains(task) == false)
						{
							tasksFound.Add(task);
						}
						containsTaskOnSelectedComponents = true;
					}
				}

				if (containsTaskOnSelectedComponents == false)
				{
					if (tagMap != null)
					{
						foreach (ConfigurationParametersAndValuesContainer tag in selectedCompAndTags.Tags)
						{
							if (tagMap.GetComponentsWithTags(tag).Intersect(componentsIDs).Count() > 0)
							{
								tasksFound.Add(task);
								// Stops at the first matching tag, so the task is added only once.
								break;
							}
						}
					}
				}
			}

			return tasksFound;
		}

		public IEnumerable<TaskListData> GetTasks(IEnumerable<ConfigurationParameterAndValue> tags)
		{
			return GetTasksByTags(tags, _tasks);
		}

		public IEnumerable<TaskLogData> GetLoggedTasks(IEnumerable<ConfigurationParameterAndValue> tags)
		{
			return GetTasksByTags(tags, _tasksWithLoggedData);
		}

		/// <summary>
		/// A task matches when at least one of its tags contains every requested parameter with the
		/// requested value. With an empty tagsAndValues, any task with at least one tag matches.
		/// Tasks with null TaskComponentsAndTags never match.
		/// </summary>
		private IEnumerable<T> GetTasksByTags<T>(IEnumerable<ConfigurationParameterAndValue> tagsAndValues, Dictionary<Guid, T> taskMap) where T : TaskBaseData
		{
			List<T> tasksListFromMap = null;
			lock (_lock)
			{
				tasksListFromMap = new List<T>(taskMap.Values);
			}

			return tasksListFromMap.FindAll((t) => {
				TaskSelectedComponentsAndTags tagsAndComponents = t.TaskComponentsAndTags;
				if (tagsAndComponents != null)
				{
					foreach (ConfigurationParametersAndValuesContainer tag in tagsAndComponents.Tags)
					{
						bool containsCurrentTag = true;
						foreach (ConfigurationParameterAndValue tagAndValue in tagsAndValues)
						{
							if (tag.ContainsConfigurationParameter(tagAndValue.ConfigurationParameter) == false)
							{
								containsCurrentTag = false;
								break;
							}

							if (tag.GetConfigurationParameterValues(tagAndValue.ConfigurationParameter).Contains(tagAndValue.ConfigurationValue) == false)
							{
								containsCurrentTag = false;
								break;
							}
						}

						if (containsCurrentTag == true)
						{
							return true;
						}
					}
					
					return false;
				}

				return false;
			});
		}

		/// <summary>
		/// Replaces the scheduled-task cache. It is cleared first, so a non-OK status or null
		/// response leaves it empty. Duplicate TaskIDs keep the last task. Incoming objects are
		/// stored as they are, not cloned.
		/// </summary>
		internal void SetTasks(FENROBEXResultStatusPair<IEnumerable<TaskListData>> tasks)
		{
			lock (_lock)
			{
				_tasks.Clear();
				if (tasks.ResponseStatus == PQZStatus.OK && tasks.Response != null)
				{
					foreach (TaskListData task in tasks.Response)
					{
						_tasks[task.TaskID] = task;
					}
				}
			}
		}

		/// <summary>
		/// Same replace rule as SetTasks, for the logged-task cache.
		/// </summary>
		internal void SetTasksResults(FENROBEXResultStatusPair<IEnumerable<TaskLogData>> loggedTasks)
		{
			lock (_lock)
			{
				_tasksWithLoggedData.Clear();
				if (loggedTasks.ResponseStatus == PQZStatus.OK && loggedTasks.Response != null)
				{
					foreach (TaskLogData task in loggedTasks.Response)
					{
						_tasksWithLoggedData[task.TaskID] = task;
					}
				}
			}
		}
	}
}

/*
 * Declares the contract the schedule module uses for tasks on a server identified by a
 * ServerCompositeKey: listing supported task groups and types, fetching tasks and task logs by
 * time window, tag or component, and creating, running, stopping and deleting tasks. Several
 * lookups come in two forms, one that reports through a callback and one that returns a Task.
 * Results carry a PQZStatus, and the batch operations add a status for each task Guid alongside
 * the overall one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FENROBEX.AddOn.TaskUI.HostView;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Schedule.Data;
using FENROBEX.Client.Schedule.Delegates;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Tasks;

namespace FENROBEX.Client.ScheduleModule.Services
{
    public interface ITaskService
    {

        void GetTaskGroupsSupported(ServerCompositeKey serverKey, Action<PQZStatus, List<string>> callback);
        void GetTaskTypesSupported(ServerCompositeKey serverKey, string taskGroup, Action<PQZStatus, List<string>> callback);

        /// <summary>
        /// The callback form and the Task-returning overload below take the same server key and UTC
        /// window; the Task form yields everything as one TasksAndResults value.
        /// </summary>
        void GetTasksOfCurrentServer(ServerCompositeKey serverKey,
            DateTime utcStartTime, DateTime utcEndTime, GetTasksCallbakForServer callback);

        Task<TasksAndResults> GetTasksOfCurrentServer(ServerCompositeKey serverKey, DateTime utcStartTime, DateTime utcEndTime);

        Task<TasksAndResults> GetTasksByTag(ServerCompositeKey serverKey,
            DateTime utcStartTime, DateTime utcEndTime, IEnumerable<ConfigurationParameterAndValue> tags);

        void GetTasksByTag(
            ServerCompositeKey serverKey, DateTime utcStartTime, DateTime utcEndTime,
            IEnumerable<ConfigurationParameterAndValue> tagsAndValues,
            GetTasksCallbakForServer callback);

        /// <summary>
        /// The callback gets the ServerCompositeKey back along with the logs, so a shared callback
        /// can tell which server a reply belongs to.
        /// </summary>
        void GetLoggedTasksByComponents(ServerCompositeKey serverCompositeKey, IEnumerable<Guid> components,
            DateTime start, DateTime end,
            Action<IEnumerable<TaskLogData>, PQZStatus, ServerCompositeKey> callback);

        void GetLoggedTasksOfServer(ServerCompositeKey serverCompositeKey,
            DateTime start, DateTime end,
            Action<IEnumerable<TaskLogData>, PQZStatus, ServerCompositeKey> callback);

        /// <summary>
        /// The callback receives an overall status plus one (Guid, PQZStatus) pair per task, so
        /// individual failures can be told apart from the overall result.
        /// </summary>
        void DeleteTasks(ServerCompositeKey serverKey,
            IEnumerable<Guid> tasks,
            Action<PQZStatus, IEnumerable<Tuple<Guid, PQZStatus>>> mainCallback);

        /// <summary>
        /// The single-task delete and stop calls return their status directly instead of through a
        /// callback.
        /// </summary>
        PQZStatus DeleteTask(ServerCompositeKey serverKey, Guid task);
        PQZStatus StopTask(ServerCompositeKey serverKey, Guid task);

        /// <summary>
        /// Takes one task Guid and the client's configuration container; the callback receives a
        /// status and the configuration as a string.
        /// </summary>
        void GetTaskConfigurations(ServerCompositeKey serverKey,
            Guid tasks, ConfigurationParameterAndValueContainer clientConfigurations,
            Action<PQZStatus, string> configurationsCallback);
        Task<FENROBEXResultStatusPair<FENROBEXResponse>> GetTaskConfigurationAsync(ServerCompositeKey serverKey, Guid tasks);

        /// <summary>
        /// Takes no callback and returns nothing, so the caller gets no status for this run;
        /// RunTasks reports a status per task.
        /// </summary>
        void RunTask(ServerCompositeKey serverCompositeKey, Guid guid);
        Task<FENROBEXResultStatusPair<FENROBEXResponse>> CreateNewTask(
             ServerCompositeKey serverKey, 
             ConfigurationParameterAndValueContainer taskConfiguration);

        void RunTasks(ServerCompositeKey serverKey, 
            IEnumerable<Guid> tasks,
            Action<PQZStatus, IEnumerable<Tuple<Guid, PQZStatus>>> taskRunningCallback);
        /// <summary>
        /// Task results are addressed by a long ID, not by the task Guid used elsewhere.
        /// </summary>
        PQZStatus DeleteTaskResult(ServerCompositeKey serverKey, long taskResultID);

        Task<TasksAndResults> GetTasksOfComponents(ServerCompositeKey serverKey, IEnumerable<Guid> componentsIDs,
            DateTime utcStartTime, DateTime utcEndTime);
        Task<Tuple<PQZStatus, IEnumerable<TaskLogData>, ServerCompositeKey>> GetLoggedTasksByComponents(ServerCompositeKey serverKey,
            IEnumerable<Guid> components, DateTime start, DateTime end);

        /// <summary>
        /// The log data and the list data each come back as a separate result-status pair, next to
        /// an overall status and the echoed server key.
        /// </summary>
        Task<Tuple<PQZStatus, ServerCompositeKey, 
            FENROBEXResultStatusPair<IEnumerable<TaskLogData>>, FENROBEXResultStatusPair<IEnumerable<TaskListData>>>> 
            GetTasksByTagAsync(
            ServerCompositeKey serverKey,
            DateTime utcStartTime, DateTime utcEndTime,IEnumerable<ConfigurationParameterAndValue> tags);

        Task<Tuple<PQZStatus, IEnumerable<TaskLogData>, ServerCompositeKey>>
            GetLoggedTasksOfServerAsync(ServerCompositeKey serverKey, DateTime startTime, DateTime endTime);

        /// <summary>
        /// Returns a status paired with a UI factory for the given task type code and version.
        /// </summary>
        Task<Tuple<PQZStatus, TaskUIFactory_HostView>>
            
            GetTaskUIAsync(string taskTypeCode, string taskVersion,ServerCompositeKey serverKey, Action<string> uploadTaskCallback);
        
    }
}

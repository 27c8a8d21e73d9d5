/*
 * Declares the client-side contract for operations on a server chosen by a ServerCompositeKey:
 * recalculation, event and configuration updates, diagram deletion, test mail and SMS sends, TOU
 * storage, file downloads and server tasks. Members mix synchronous calls with Task-returning
 * ones. Many report a bare PQZStatus or wrap their result in a FENROBEXResultStatusPair, while
 * others return plain strings, tuples or bools. Downloads and task polling take callbacks for
 * progress and a CancellationToken for stopping.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.TOU.Utils.XMLStreamer;
using TelroLor;

namespace FENROBEX.Client.SystemModule.Services
{
    public interface ISystemService
    {
        /// <summary>
        /// The result pairs each component Guid with its own PQZStatus, so outcomes can differ
        /// between the components of one call.
        /// </summary>
        Task<FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, PQZStatus>>>> Recalculate(ServerCompositeKey parentServerKey, IEnumerable<Guid> componentIDs, PQZDateTime start, PQZDateTime end, RecalcOptions options, bool clearOldValues, bool ignoreFetchFromDevice);
        ConfigurationParameterAndValueContainer GetServerEventDefinitions(ServerCompositeKey key);
        PQZStatus SetEnableDisableConfigurations(ServerCompositeKey sk, Guid selectedID, StandardConfigurationEnum standardConfigurationEnum, bool isEnabled);
        Task<PQZStatus> UploadLineDiagramConfiguration(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurations);
        Task<PQZStatus> DeleteLineDiagramResult(ServerCompositeKey serverKey, Guid guid);
        Task<PQZStatus> DeleteElectricDiagramResult(ServerCompositeKey serverKey, Guid guid);
        Task<PQZStatus> SendTestMailConifuration(ServerCompositeKey serverKey,ConfigurationParameterAndValueContainer configurations);
        PQZStatus ForceFetch(ServerCompositeKey serverKey, Guid component);
        Task<FENROBEXResultStatusPair<IEnumerable<SystemEvent>>> FetchEvents(ServerCompositeKey serverKey, IEnumerable<Guid> components, EventLogFilter filter);
        Task<PQZStatus> SendTestSmsConifuration(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer configurations);
        System.Threading.Tasks.Task<FENROBEXResultStatusPair<SelectServerResponse>> SelectServer(ServerCompositeKey sk, string selectedGroup);
        Task<FENROBEXResultStatusPair<SelectComponentResponse>> SelectComponents(ServerCompositeKey sk, IEnumerable<Guid> comps, string selectedGroup);
        Task<FENROBEXResultStatusPair<IEnumerable<BillingStatusObj>>> GetServerTous(ServerCompositeKey serverKey);
        /// <summary>
        /// isAggregated defaults to false, so callers that pass only three arguments get the
        /// non-aggregated case.
        /// </summary>
        Task<PQZStatus> CreateOrUpdateEvent(ServerCompositeKey serverKey, ConfigurationParameterAndValueContainer eventConfigurations, bool isNewEvent, bool isAggregated = false);
        /// <summary>
        /// statusesWithDetails is a HashSet, so duplicate Guids collapse into one entry; each
        /// result tuple pairs a Guid with its parameter container.
        /// </summary>
        Task<FENROBEXResultStatusPair<IEnumerable<Tuple<Guid, ConfigurationParameterAndValueContainer>>>> GetComponentStatuses(BaseDataSourceConfiguration configuration, HashSet<Guid> statusesWithDetails, List<ConfigurationParameterBase> parametersToRetrieve);
        /// <summary>
        /// ProgressCallback takes two doubles and a bool, and StatusCallback takes a string;
        /// DownloadAddOn uses the same callback shapes.
        /// </summary>
        Task<string> DownloadNewVersion(ComponentUnitTypeEnum unitType, Action<double, double, bool> ProgressCallback, Action<string> StatusCallback, CancellationToken cancel);
        Task<string> DownloadAddOn(string addOnPath, Action<double, double, bool> ProgressCallback, Action<string> StatusCallback, CancellationToken cancel);
        Task<string> SendDataToServer(ServerCompositeKey serverKey, string filePath, CancellationToken cancel);
        Task<Tuple<Guid, string>> CreateTaskOnServer(ServerCompositeKey serverKey, List<Guid> compIDs, string unitType, string serverFilePath, bool doRunNow, DateTime scheduleTime, CancellationToken cancel);
        bool IsRootServerSecurityStateValid(ServerCompositeKey serverKey, SecurityActions action);
        /// <summary>
        /// TaskStatus is fully qualified because both System.Threading.Tasks and
        /// FENROBEX.Data.Tasks.Enums are imported, which would make the short name ambiguous; here
        /// ProgressCallback takes a single double.
        /// </summary>
        Task<Tuple<FENROBEX.Data.Tasks.Enums.TaskStatus, List<Tuple<Guid, string>>>> GetTaskProgress(ServerCompositeKey serverKey, Guid taskID, Action<double> ProgressCallback, CancellationToken cancel);
        Task<PQZStatus> SaveOrUpdateTOUConfiguration(ServerCompositeKey serverKey, Guid touID, string touName, string tou);
        Task<PQZStatus> RemoveTUOConfiguration(ServerCompositeKey serverKey, Guid touConfigurationID, string touName);
        /// <summary>
        /// The return type is a nullable bool, so callers must handle null as a third outcome
        /// besides true and false.
        /// </summary>
        bool? IsAdmin(ServerCompositeKey serverKey);
    }
}

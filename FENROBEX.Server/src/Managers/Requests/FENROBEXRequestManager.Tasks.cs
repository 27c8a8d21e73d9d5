using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Compression;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Server.Managers.AddOn;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using FENROBEX.Server.Managers.Tasks;
using TelroLor;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;

namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        #region Tasks

        #region 5. Delete Task
        /// <summary>
        /// Deletes a task for the session's user. The task to delete is not read here; the whole
        /// operation configuration goes to the task manager together with the user name and
        /// session.
        /// </summary>
        private FENROBEXRecordBase DeleteTask(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid? objectGuid,
            Guid sessionID)
        {
            FENROBEXRecordBase response;
            // True means objectGuid names this server, so the work is done here; false means the
            // request is relayed unchanged and the remote answer is returned as is.
            if (IsRunningServer(objectGuid) == true)
            {
                try
                {
                    // The user name is resolved before the delete is attempted. If the session
                    // lookup throws, DeleteTask never runs and the caller gets an error response
                    // instead.
                    string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);

                    FENROBEXTaskManager.Instance.DeleteTask(operationConfiguration, userName, sessionID);
                    // The response is created only after the task manager returns, so an exception
                    // during the delete can never leave a success record behind.
                    response = new OperationResponseRecord(objectGuid, operationType);
                    
                }
                catch (ErrorException exact)
                {
                    // An ErrorException carries its own status, which is passed on to the caller
                    // unchanged. This catch must stay above the general Exception catch, because
                    // C# rejects a catch clause that an earlier, broader one already covers.
                    response = new OperationResponseRecord(objectGuid, operationType, exact.ErrorStatus);
                    // The exception is concatenated through its ToString, so the log holds the
                    // message and stack trace, followed by the status code.
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + exact
                                    + ". Error Status : " + exact.ErrorStatus,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    // Any exception without a status, such as a null reference inside the manager,
                    // is reported to the caller only as GENERAL_ERROR; the details appear in the
                    // log alone.
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + ex,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                // Forwarding sits outside the try block, so an exception raised while relaying is
                // not turned into a response here and reaches this method's caller.
                response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }
        #endregion

        #region 5. Delete Task Result
        /// <summary>
        /// Deletes a stored task result. As with DeleteTask, the whole configuration is handed to
        /// the task manager, which picks out what to delete; no session or user is involved.
        /// </summary>
        private FENROBEXRecordBase DeleteTaskResult(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid? objectGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(objectGuid) == true)
            {
                try
                {
                    // No value is returned, so on success the response holds just objectGuid and
                    // the operation type.
                    FENROBEXTaskManager.Instance.DeleteTaskResult(operationConfiguration);
                    response = new OperationResponseRecord(objectGuid, operationType);

                }
                catch (ErrorException exact)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, exact.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + exact
                                    + ". Error Status : " + exact.ErrorStatus,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + ex,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }
        #endregion

        #region 6. Run Task
        /// <summary>
        /// Starts one task, identified by the TaskGuid string in the configuration, on the local
        /// server.
        /// </summary>
        private FENROBEXRecordBase RunTask(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid? objectGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(objectGuid) == true)
            {
                try
                {
                    string taskGuidStr = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.TaskGuid);
                    // new Guid throws FormatException when the text is not a GUID (for example
                    // "abc") and ArgumentNullException when it is null. Both are caught below and
                    // answered with GENERAL_ERROR, not a specific status.
                    Guid taskID = new Guid(taskGuidStr);
                    // The task ID is parsed before this call, so a malformed ID never reaches the
                    // task manager.
                    FENROBEXTaskManager.Instance.RunSingleTask(taskID);
                    response = new OperationResponseRecord(objectGuid, operationType);

                }
                catch (ErrorException exact)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, exact.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + exact
                                    + ". Error Status : " + exact.ErrorStatus,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + ex,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }
        #endregion

        #region 7. Stop Task
        /// <summary>
        /// Stops one task using the same TaskGuid parsing as RunTask. Only the task manager call
        /// differs.
        /// </summary>
        private FENROBEXRecordBase StopTask(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid? objectGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(objectGuid) == true)
            {
                try
                {
                    string taskGuidStr = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.TaskGuid);
                    Guid taskID = new Guid(taskGuidStr);
                    // As in RunTask, the success record is built only once StopTask returns
                    // without throwing.
                    FENROBEXTaskManager.Instance.StopTask(taskID);
                    response = new OperationResponseRecord(objectGuid, operationType);

                }
                catch (ErrorException exact)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, exact.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + exact
                                    + ". Error Status : " + exact.ErrorStatus,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + ex,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }
        #endregion

        #region 8. Get Task Configurations 
        /// <summary>
        /// Returns a task's stored configuration container. The null initializer is never returned,
        /// because every branch below assigns response.
        /// </summary>
        private FENROBEXRecordBase GetTaskConfigurations(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid? objectGuid)
        {
            FENROBEXRecordBase response = null;
            if (IsRunningServer(objectGuid) == true)
            {
                try
                {
                    string taskGuidStr = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.TaskGuid);
                    Guid taskID = new Guid(taskGuidStr);
                    // The container returned by the task manager is placed in the response as is,
                    // with no new container built around it.
                    var configurationContainer = FENROBEXTaskManager.Instance.GetTaskConfigurations(taskID);
                    response = new OperationResponseRecord(objectGuid, operationType, configurationContainer);
                }
                catch (ErrorException exact)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, exact.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + exact
                                    + ". Error Status : " + exact.ErrorStatus,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + ex,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }
        #endregion

        #region 9. Get Task UI Plugin
        /// <summary>
        /// Sends an add-on's compressed UI folder in pieces: the caller passes an offset and a
        /// chunk size and gets back those bytes plus the total length. Repeating the call with
        /// increasing offsets lets the caller read the whole array.
        /// </summary>
        private FENROBEXRecordBase GetTaskUI(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid? objectGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(objectGuid) == true)
            {
                try
                {
                    string addOnGuidStr = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ADD_ON_GUID);
                    long offset = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.OFFSET);
                    // All three values are read before anything is fetched, so a missing key fails
                    // the request before the add-on manager is called.
                    int chunkSize = operationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.CHUNK_SIZE);


                    // The full compressed array is fetched on every call and then sliced, so each
                    // chunk request costs one full fetch.
                    var uiCompressData = FENROBEXAddOnManager.Instance.GetAddOnUICompressFolder(addOnGuidStr);
                    // An offset equal to the array length is accepted and yields an empty chunk,
                    // which the caller can treat as the end of the data. Offsets past the end, and
                    // negative ones, are rejected.
                    if (offset < 0 || offset > uiCompressData.Length)
                    {
                        throw new ArgumentOutOfRangeException(nameof(offset));
                    }
                    // A chunk size of zero passes this check and returns zero bytes; only negative
                    // sizes are rejected.
                    if (chunkSize < 0)
                    {
                        throw new ArgumentOutOfRangeException(nameof(chunkSize));
                    }
                    int sendChunkSize = chunkSize;

                    // Shortens the last chunk to the bytes that remain. Example: length 1000,
                    // offset 900, chunkSize 256 gives 1000 - 900 = 100, which is less than 256, so
                    // 100 bytes are sent.
                    if (uiCompressData.Length - offset < chunkSize)
                    {
                        // Casting offset to int cannot lose data here, because the check above
                        // keeps offset at or below the array's int length.
                        sendChunkSize = uiCompressData.Length - (int)offset;
                    }
                    byte[] sendChunk = new byte[sendChunkSize];
                    // Uses the Array.Copy overload that takes a long source index. sendChunkSize
                    // never exceeds the bytes remaining after offset, so the copy stays in bounds.
                    Array.Copy(uiCompressData, offset, sendChunk, 0, sendChunkSize);
                    // The chunk is sent as a byte list tagged VINT1 under the TASK_UI key.
                    var uiCompressDataList = new FENROBEXValue<ListValuesContainer<byte>>(new ListValuesContainer<byte>(sendChunk.ToList()), FENROBEXType.VINT1);
                    ConfigurationParameterAndValue UIData = new ConfigurationParameterAndValue(StandardConfigurationEnum.TASK_UI, uiCompressDataList);

                    ConfigurationParameterAndValueContainer configurationContainer = new ConfigurationParameterAndValueContainer();
                    configurationContainer.Add(UIData);
                    // The total length is sent with every chunk, so the caller can learn the full
                    // size from the first reply and know when its offset has reached the end.
                    configurationContainer.AddParamWithValue(StandardConfigurationEnum.DATA_FILE_LENGTH, (long)uiCompressData.Length);
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, configurationContainer);
                }
                catch (ErrorException exact)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, exact.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + exact
                                    + ". Error Status : " + exact.ErrorStatus,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    // The ArgumentOutOfRangeException thrown by the range checks above lands here,
                    // so a bad offset or chunk size reaches the caller only as GENERAL_ERROR.
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + ex,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }
        #endregion

        #region 10. Get Tasks Log data by Log Time
        /// <summary>
        /// Returns, as XML, the log of tasks in a time window, filtered by the calling session.
        /// </summary>
        private FENROBEXRecordBase GetTasksLogDataByTime(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid sessionID,
            Guid? objectGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(objectGuid) == true)
            {
                try
                {
                    PQZDateTime assignedSessionTimeStart = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.ASSIGNED_SESSION_LOG_TIME_START);
                    PQZDateTime assignedSessionTimeEnd = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.ASSIGNED_SESSION_LOG_TIME_END);

                    // Both PQZDateTime bounds are converted to their TicksTelroLor values before
                    // reaching the task manager, which works in raw ticks.
                    var tasksLog = FENROBEXTaskManager.Instance.GetTasksLog(assignedSessionTimeStart.TicksTelroLor, 
                        assignedSessionTimeEnd.TicksTelroLor,
                        sessionID);
                    // The log list is serialized to one XML string.
                    string tasksLogStr = TaskXMLUtility.WrtiteTaskLogToXML(tasksLog, true);

                    ConfigurationParameterAndValueContainer configurationContainer = new ConfigurationParameterAndValueContainer();
                    // The log XML is stored under CSA_TASKS_LIST, the same key the task list
                    // handlers use, so a caller reads that key for both kinds of answer.
                    configurationContainer.AddParamWithValue(StandardConfigurationEnum.CSA_TASKS_LIST, tasksLogStr);
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, configurationContainer);
                }
                catch (ErrorException exact)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, exact.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + exact
                                    + ". Error Status : " + exact.ErrorStatus,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + ex,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }
        #endregion

        #region 11. Get Tasks List
        /// <summary>
        /// Returns every task visible to the session as a status XML string.
        /// </summary>
        private FENROBEXRecordBase GetTasksList(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid sessionID,
            Guid? objectGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(objectGuid) == true)
            {
                try
                {
                    // The session ID is passed through so the task manager can select the tasks
                    // for that session.
                    var tasksList = FENROBEXTaskManager.Instance.GetTasksList(sessionID);
                    string tasksListStr = TaskXMLUtility.WrtiteTaskListStatusToXML(tasksList, true);

                    ConfigurationParameterAndValueContainer configurationContainer = new ConfigurationParameterAndValueContainer();
                    configurationContainer.AddParamWithValue(StandardConfigurationEnum.CSA_TASKS_LIST, tasksListStr);
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, configurationContainer);
                }
                catch (ErrorException exact)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, exact.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + exact
                                    + ". Error Status : " + exact.ErrorStatus,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + ex,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }
        #endregion

        #region 12. Get Task list
        /// <summary>
        /// Returns the status of a single task in the same XML format as GetTasksList.
        /// </summary>
        private FENROBEXRecordBase GetTaskList(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid? objectGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(objectGuid) == true)
            {
                try
                {
                    Guid taskID = new Guid(operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.TaskGuid));
                    var taskData = FENROBEXTaskManager.Instance.GetTaskList(taskID);
                    // The single result is wrapped in a one-item list so the same list writer, and
                    // so the same XML layout, serves both the one-task and the all-tasks answers.
                    string taskDataStr = TaskXMLUtility.WrtiteTaskListStatusToXML(new List<TaskListData>() {taskData}, true);

                    ConfigurationParameterAndValueContainer configurationContainer = new ConfigurationParameterAndValueContainer();
                    configurationContainer.AddParamWithValue(StandardConfigurationEnum.CSA_TASKS_LIST, taskDataStr);
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, configurationContainer);
                }
                catch (ErrorException exact)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, exact.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + exact
                                    + ". Error Status : " + exact.ErrorStatus,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + ex,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }
        #endregion

        #region 13. Get Task Log data
        /// <summary>
        /// Returns the log data of one task for the session, as XML.
        /// </summary>
        private FENROBEXRecordBase GetTaskLogData(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid sessionID,
            Guid? objectGuid)
        {
            FENROBEXRecordBase response;
            if (IsRunningServer(objectGuid) == true)
            {
                try
                {
                    Guid taskID = new Guid(operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.TaskGuid));
                    var taskLogData = FENROBEXTaskManager.Instance.GetTaskLogData(taskID, sessionID);
                    // Wrapped in a one-item list for the same reason as in GetTaskList, so the
                    // output matches the shape of GetTasksLogDataByTime.
                    string taskDataStr = TaskXMLUtility.WrtiteTaskLogToXML(new List<TaskLogData>() { taskLogData }, true);

                    ConfigurationParameterAndValueContainer configurationContainer = new ConfigurationParameterAndValueContainer();
                    configurationContainer.AddParamWithValue(StandardConfigurationEnum.CSA_TASKS_LIST, taskDataStr);
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, configurationContainer);
                }
                catch (ErrorException exact)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, exact.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + exact
                                    + ". Error Status : " + exact.ErrorStatus,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + ex,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }
        #endregion

        #region 14. Get Next Execution Time
        /// <summary>
        /// Computes when a task described by the configuration would next run. There is no
        /// IsRunningServer check, so this is always computed on the server that receives the
        /// request and is never forwarded.
        /// </summary>
        private FENROBEXRecordBase GetNextExecutionTime(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid? objectGuid)
        {
            FENROBEXRecordBase response;
            try
            {
                bool isContinuous;
                long timeToCancel;
                // Returns the next execution time and, through the out parameters, the cancel time
                // and the continuous flag. All three are raw tick values or flags, packed below.
                long nextExecutionTime = FENROBEXTaskManager.Instance.GetNextExecutionTime(operationConfiguration, out timeToCancel, out isContinuous);

                ConfigurationParameterAndValueContainer configurationContainer = new ConfigurationParameterAndValueContainer();
                // The tick values are wrapped back into PQZDateTime so the caller receives
                // date-time values rather than bare numbers.
                configurationContainer.AddParamWithValue(StandardConfigurationEnum.TASK_NEXT_EXECUTIION_TIME, new PQZDateTime(nextExecutionTime));
                configurationContainer.AddParamWithValue(StandardConfigurationEnum.TASK_TIME_TO_CANCEL, new PQZDateTime(timeToCancel));
                configurationContainer.AddParamWithValue(StandardConfigurationEnum.TASK_IS_CONTINUOUS, isContinuous);

                // The success record carries Guid.Empty, whereas both error records below carry
                // objectGuid.
                response = new OperationResponseRecord(Guid.Empty, operationType, PQZStatus.OK, configurationContainer);
            }
            catch (ErrorException exact)
            {
                response = new OperationResponseRecord(objectGuid, operationType, exact.ErrorStatus);
                base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                + ". Exception : " + exact
                                + ". Error Status : " + exact.ErrorStatus,
                                System.Diagnostics.EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR);
                base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                + ". Exception : " + ex,
                                System.Diagnostics.EventLogEntryType.Error);
            }
            return response;
        }
        #endregion

        #region 15. Get Attachment Size In Bytes
        /// <summary>
        /// Returns the size of one attachment of a task result, found by the result ID and the
        /// attachment's file name.
        /// </summary>
        private FENROBEXRecordBase GetAttachmentSizeInBytes(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid? objectGuid)
        {
            // IsRunningServer is evaluated here, before HandleTaskRequest runs, and the lambda
            // reads the configuration and objectGuid only when the request is handled locally.
            return HandleTaskRequest(operationConfiguration, operationType, objectGuid, IsRunningServer(objectGuid), () =>
            {
                long resultID = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.STD_RESULT_ID_INT8);
                string fileName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_FILE_PATH_NAME);

                long fileSize;
                // A missing file is reported through the Try result, not an exception, so
                // FileNotFound is returned without a log entry.
                if (!FENROBEXTaskManager.Instance.TryGetFileSizeInBytes(resultID, fileName, out fileSize))
                {
                    return new OperationResponseRecord(objectGuid, operationType, PQZStatus.FileNotFound);
                }

                ConfigurationParameterAndValueContainer configurationContainer = new ConfigurationParameterAndValueContainer();
                // The size is sent as a long under the INT8 key, so files larger than 2 GB fit.
                configurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_FILE_SIZE_INT8, fileSize);
                return new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, configurationContainer);
            });
        }
        #endregion

        #region 16. Download Attachment
        /// <summary>
        /// Returns a chunk of one attachment of a task result with the MD5 hash of that chunk; an
        /// offset and size of -1 each ask for the whole file.
        /// </summary>
        private FENROBEXRecordBase DownloadAttachment(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid? objectGuid)
        {
            // Serves attachment bytes; the offset and size are passed as given, and the task
            // manager interprets them.
            return HandleTaskRequest(operationConfiguration, operationType, objectGuid, IsRunningServer(objectGuid), () =>
            {
                long resultID = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.STD_RESULT_ID_INT8);
                string fileName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_FILE_PATH_NAME);
                long offset = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.STD_FILE_OFFSET_INT8);
                int dataSize = operationConfiguration.GetConfigurationValue<int>(StandardConfigurationEnum.STD_FILE_SIZE_INT4);

                byte[] data;
                string md5;
                // The task manager fills data and md5 through out parameters. A null data array is
                // the only sign, checked here, that the file was not found.
                FENROBEXTaskManager.Instance.DownloadAttachment(resultID, fileName, offset, dataSize, out data, out md5);
                if (data == null)
                {
                    return new OperationResponseRecord(objectGuid, operationType, PQZStatus.FileNotFound);
                }

                ConfigurationParameterAndValueContainer configurationContainer = new ConfigurationParameterAndValueContainer();
                // The bytes and their MD5 string go out together, so the caller can check each
                // chunk it receives.
                configurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_VALUE_BLOB, new ListValuesContainer<byte>(data));
                configurationContainer.AddParamWithValue(StandardConfigurationEnum.FileMD5Hash, md5);
                return new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, configurationContainer);
            });
        }
        #endregion

        #region 17. Get Task Available Data In Percents
        /// <summary>
        /// Returns how much of the task parameters' historical data the component (objectGuid) holds
        /// in the time range, in percent: the lowest percentage of the parameters, or the
        /// component's whole historical data when no parameter is given.
        /// </summary>
        private FENROBEXRecordBase GetTaskAvailableDataInPercents(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid? objectGuid)
        {
            // Passes true instead of calling IsRunningServer, so this request is always answered
            // here and never forwarded. objectGuid is used as a component ID, not as a server ID.
            return HandleTaskRequest(operationConfiguration, operationType, objectGuid, true, () =>
            {
                // objectGuid.Value throws InvalidOperationException when objectGuid is null, which
                // ends as GENERAL_ERROR. A component of another type makes the as cast yield null
                // and is answered with COMPONENT_NOT_FOUND.
                FENROBEXLocalComponent component = SolsaVelsManager.Instance.GetComponent(objectGuid.Value) as FENROBEXLocalComponent;
                if (component == null)
                {
                    return new OperationResponseRecord(objectGuid, operationType, PQZStatus.COMPONENT_NOT_FOUND);
                }

                // Both bounds are required: a missing value makes the call throw and fail the
                // request. Only the parameter list below is optional.
                long startTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STD_TASK_START_TIME).TicksTelroLor;
                long endTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STD_TASK_END_TIME).TicksTelroLor;
                string parametersXml;
                // The return value of TryGetConfigurationValue is ignored; what decides the path
                // below is whether parametersXml is null or empty.
                operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_COMPONENTS_SUPPORTED_PARAMETERS, out parametersXml);

                float percents;
                // A null or empty string skips XML parsing and leads to the whole-component
                // percentage. A string that parses to an empty set takes the same path through the
                // Count check below.
                HashSet<MeasurementParameterBase> parameters = string.IsNullOrEmpty(parametersXml) ? null : TaskXMLUtility.ReadTaskParameters(parametersXml);
                if (parameters != null && parameters.Count > 0)
                {
                    // The lowest percentage among the parameters is reported, so the answer
                    // reflects the least covered parameter. Example: {A: 80, B: 95} gives 80. If
                    // the result dictionary is empty, DefaultIfEmpty makes Min return 0 instead of
                    // throwing.
                    percents = component.GetHistoricalPrmDataPercentage(startTime, endTime, parameters.ToList()).Values.DefaultIfEmpty(0).Min();
                }
                else
                {
                    // With no parameters given, the component's overall historical coverage for
                    // the range is used.
                    percents = component.GetHistoricalDataPercentageInTimeRange(startTime, endTime);
                }

                ConfigurationParameterAndValueContainer configurationContainer = new ConfigurationParameterAndValueContainer();
                configurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_AVAILABLE_DATA_IN_PERCENTS, percents);
                return new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, configurationContainer);
            });
        }
        #endregion

        #region 18. Test Task FTP
        /// <summary>
        /// Checks the output folder (server folder or FTP folder with its credentials) that a task
        /// would write to; the answer's status is the result.
        /// </summary>
        private FENROBEXRecordBase TestTaskFTP(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid? objectGuid)
        {
            // ValidateOutputPath's return value becomes the response status directly, and no
            // container is attached, so a caller reads the status alone.
            return HandleTaskRequest(operationConfiguration, operationType, objectGuid, IsRunningServer(objectGuid), () =>
                new OperationResponseRecord(objectGuid, operationType, FENROBEXTaskManager.Instance.ValidateOutputPath(operationConfiguration)));
        }
        #endregion

        #region 19. Get Task Required Notifications
        /// <summary>
        /// Returns the mail addresses and phone numbers a task notifies (STD_TASK_RQUIRED_NOTIFICATIONS).
        /// </summary>
        private FENROBEXRecordBase GetTaskRequiredNotifications(
            ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType,
            Guid? objectGuid)
        {
            // Reads one value out of a stored task configuration.
            return HandleTaskRequest(operationConfiguration, operationType, objectGuid, IsRunningServer(objectGuid), () =>
            {
                // The task ID is read from STD_TASK_ID here, while the other single-task handlers
                // read TaskGuid, so callers must fill this key for this request.
                Guid taskID = new Guid(operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_ID));
                string notifications;
                // Fetches the task's full configuration and looks up the notifications value in
                // it. An absent value is answered with RecordNotExist, without an exception or log
                // entry.
                if (!FENROBEXTaskManager.Instance.GetTaskConfigurations(taskID).TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS, out notifications))
                {
                    return new OperationResponseRecord(objectGuid, operationType, PQZStatus.RecordNotExist);
                }

                ConfigurationParameterAndValueContainer configurationContainer = new ConfigurationParameterAndValueContainer();
                configurationContainer.AddParamWithValue(StandardConfigurationEnum.STD_TASK_RQUIRED_NOTIFICATIONS, notifications);
                return new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, configurationContainer);
            });
        }
        #endregion

        /// <summary>
        /// Answers a task request here when isLocal (else forwards it to the server it names), turning
        /// an ErrorException into its status and any other exception into GENERAL_ERROR, as the
        /// task requests above do.
        /// </summary>
        private FENROBEXRecordBase HandleTaskRequest(ConfigurationParameterAndValueContainer operationConfiguration,
            OperationType operationType, Guid? objectGuid, bool isLocal, Func<FENROBEXRecordBase> handle)
        {
            // handle runs only in the local branch and is never called when the request is
            // forwarded. A lambda that returns its own non-OK record, such as FileNotFound, passes
            // that record through unlogged.
            FENROBEXRecordBase response;
            if (isLocal)
            {
                try
                {
                    // Any exception thrown inside the lambda, including from reading configuration
                    // values, is caught by the two clauses below.
                    response = handle();
                }
                catch (ErrorException exact)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, exact.ErrorStatus);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + exact
                                    + ". Error Status : " + exact.ErrorStatus,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    response = new OperationResponseRecord(objectGuid, operationType, PQZStatus.GENERAL_ERROR);
                    base.WriteMessageLog("Operation request fail : " + operationType.ToString()
                                    + ". Exception : " + ex,
                                    System.Diagnostics.EventLogEntryType.Error);
                }
            }
            else
            {
                // As in the inline handlers, forwarding is outside the try block, so a failure
                // while relaying propagates to the caller.
                response = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return response;
        }

        #endregion
    }
}

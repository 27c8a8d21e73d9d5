using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Statuses;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Service;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.DataComposer;
using FENROBEX.Server.Managers.PushData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Threading.Tasks;
using FENROBEX.Data.Configurations.Enums;
using System.Threading;
using System.Diagnostics;
using System.Net.Sockets;
using FENROBEX.Data.Common.Values;
using System.IO;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Common.Scheduler;
using FENROBEX.Server.Common;
using TelroLor;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common.DebugData;
using System.Diagnostics.CodeAnalysis;
#if !WITHOUT_RELIABILITY_INDICES
#endif

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class FENROBEXRequestManager : FENROBEXService
	{
        #region private members
        private readonly TimeSpan TIMEOUT_FOR_INVESTIGATION_FILE_PROCESSING = TimeSpan.FromMinutes(5);
        #endregion private members
        #region ctor
        private FENROBEXRequestManager():base(FENROBEXServiceType.RequestManager.ToString())
        {
        }
        #endregion ctor
        #region public methods

        public static FENROBEXRequestManager Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (_Lock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new FENROBEXRequestManager();
                        }
                    }
                }
                return _Instance;
            }
        }



        public override void Init()
        {
            this._requestCounter = 0;
        }
        public override bool IsManagerCanRunWithoutLicense
        {
            get
            {
                return true;
            }
        }
        public void InitiateWithFENROBEXManager(FENROBEXManager manager)
        {
            this._manager = manager;
        }

        public Func<FENROBEXRequest, PQZStatus> NoifyChangesDelegateToEnterprisesService { get; set; }
        public Func<FENROBEXRequest, PQZStatus> NotifyChangesDelegateToLocalServices { get; set; }
        public Func<bool> HasEnterprisesInstalledOnLocalMachine { get; set; }

        private PQZStatus FireChangesToLocalServices(FENROBEXRequest rq)
        {
            if (this.NotifyChangesDelegateToLocalServices != null)
            {
                return this.NotifyChangesDelegateToLocalServices(rq);
            }
            return PQZStatus.LocalServerIsNotRegisteredInGroup;
        }

        public PQZStatus FireChangesToEnterpisesService(FENROBEXRequest rq)
        {
            if (this.NoifyChangesDelegateToEnterprisesService != null)
            {
                return this.NoifyChangesDelegateToEnterprisesService(rq);
            }
            this.WriteMessageLog("No services to notify , the notify delegate is NULL", EventLogEntryType.Error);
            return PQZStatus.LocalServerIsNotRegisteredInGroup;
        }

        public FENROBEXResponse Request(FENROBEXRequest request)
        {
            if (request == null)
                throw new ArgumentNullException("Request");
            if (request is FENROBEXKeepAlive)
            {
                return HandleKeepAliveRequest((FENROBEXKeepAlive)request);
            }
            Guid requestId = request.ID;

            FENROBEXResponse response = new FENROBEXResponse(requestId);

            if (this._manager.Status == RunningStatus.Stop)
            {
                foreach (var rec in request.GetRecords())
                {
                    response.AddRecord(new ErrorRecord(null, PQZStatus.ServiceIsNotRunning));
                }
                return response;
            }
            TaskFactory taskFactory = new TaskFactory(PQTaskScheduler.RequestHandlerInstance);
            List<Task> handleAllRequestTasks = new List<Task>();
            var inputArr = request.GetRecords();
            for (int i = 0; i < inputArr.Count; i++)
            {
                FENROBEXRecordBase requestRec = inputArr[i];
                requestRec.RecordIndex = i;
                requestRec.SessionID = request.SessionID;
                bool needToSkip = false;
                if (request.DeviceID != null)
                {
                    SolsaVel component;
                    var exist = SolsaVelsManager.Instance.TryGetComponent(request.DeviceID.Value, true, true, out component);
                    if (!exist)
                    {
                        ErrorRecord newRecord = new ErrorRecord(null, PQZStatus.ObjectIDNotExists);
                        response.AddRecordWithIndex(newRecord, i);
                        needToSkip = true;
                        continue;
                    }
                    requestRec.ObjectID = request.DeviceID;
                }
                if (!needToSkip)
                {
					var theTask = taskFactory.StartNew((ReqRecordObj) => 
                    {
                        if (ReqRecordObj is FENROBEXRecordBase)
                        {
                            var rec = (FENROBEXRecordBase)ReqRecordObj;
                            try
                            {
                                Thread.CurrentThread.Priority = ThreadPriority.Highest;
                                var responseRec = this.HandleRequest(rec);
                                response.AddRecordWithIndex(responseRec,rec.RecordIndex);
                            }
                            catch
                            {
                                throw;
                            }
                            
                            
                        }
					}
					, requestRec, TaskCreationOptions.LongRunning);
                    handleAllRequestTasks.Add(theTask);
                }
            }
            Task.WaitAll(handleAllRequestTasks.ToArray());
            return response;
        }
		public async Task<FENROBEXResponse> RequestAsync(FENROBEXRequest request)
        {
            if (request is FENROBEXKeepAlive)
            {
                return HandleKeepAliveRequest((FENROBEXKeepAlive)request);
            }
            Guid requestId = request.ID;
            FENROBEXResponse response = new FENROBEXResponse(requestId);

            if (this._manager.Status == RunningStatus.Stop)
            {
                foreach (var rec in request.GetRecords())
                {
                    response.AddRecord(new ErrorRecord(null, PQZStatus.ServiceIsNotRunning));
                }
                return response;
            }

            var inputArr = request.GetRecords();
            Task[] handleAllRequestTasks = new Task[inputArr.Count];
            for (int i = 0; i < inputArr.Count; i++)
            {
                if (this._requestCounter > MAX_NUMBER_OF_HANDLED_REQUESTS) //something went wrong on server
                {
                    this.InsertErrorRecord(i, response);
                    this.WriteMessageLog("Server can not receive more records",EventLogEntryType.Error);
                    this._manager.ResetServers();
                    continue;
                }
                this._requestCounter++;
                if (this._requestCounter > NUMBER_OF_REQUESTS_TO_PRINT)
                {
                    this.WriteMessageLog("Number of open requests : " + this._requestCounter.ToString(), EventLogEntryType.Warning);
                }
                try
                {
                    FENROBEXRecordBase requestRec = inputArr[i];
                    requestRec.RecordIndex = i;
                    requestRec.SessionID = request.SessionID;
                    handleAllRequestTasks[i] = HandleRequestAsyncAction(requestRec,response);
                }
                catch
                {
                    this.WriteMessageLog("Server fail to reponse the record", EventLogEntryType.Error);
                    this.InsertErrorRecord(i, response);
                }
                finally
                {
                    this._requestCounter--;
                }
            }
            await Task.WhenAll(handleAllRequestTasks.Where(t => t != null)).ConfigureAwait(false);
            return response;
        }
        
        public IdentifyResponse IdentifyRequest(RunningStatus status)
        {
            try
            {
                return this.HandleIdentifyRequest(status);
            }
            catch
            {
                throw;
            }
        }
        #endregion
        #region private methods

		private async Task HandleRequestAsyncAction(FENROBEXRecordBase requesRec, FENROBEXResponse response)
        {
            Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
            var responseRec = await HandleRequestAsync(requesRec).ConfigureAwait(false);
            response.AddRecordWithIndex(responseRec, requesRec.RecordIndex);
        }
        private void InsertErrorRecord(int recordIndex, FENROBEXResponse response)
        {
            var errRec = new ErrorRecord(null, PQZStatus.ErrorInRequestHandling);
            response.AddRecord(errRec);
            response.AddRecordWithIndex(errRec, recordIndex);
        }
        private IdentifyResponse HandleIdentifyRequest(RunningStatus status)
        {
            Version serverVersion = FENROBEXGlobalConfigurations.Instance.ServerVersion;
            Guid serverGuid = FENROBEXGlobalConfigurations.Instance.ServerGuid;
            return new IdentifyResponse(Guid.NewGuid(), serverVersion, serverGuid, status);
        }

        private FENROBEXResponse HandleKeepAliveRequest(FENROBEXKeepAlive request)
        {
            return FENROBEXPushDataManager.Instance.KeepAlive(request.SenderID, request.TimeOutInMilliseconds);
        }

        private FENROBEXRecordBase IsFrequencyExists(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase operationResponseRecord = null;
            FENROBEXLocalComponent component;
            if (SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out component))
            {
                try
                {
                    PQZDateTime startTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.START_TIME);
                    PQZDateTime endTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.END_TIME);

                    bool isFrequencyExists = component.CheckIfFrequencyExists(startTime.TicksTelroLor, endTime.TicksTelroLor);

                    // returned value
                    ConfigurationParameterAndValueContainer operRecordConfig = new ConfigurationParameterAndValueContainer();
                    operRecordConfig.Add(new StandardConfiguration(StandardConfigurationEnum.FREQUENCY_EXISTS, FENROBEXType.BOOL),
                        new FENROBEXValue<bool>(isFrequencyExists, FENROBEXType.BOOL));

                    operationResponseRecord = new OperationResponseRecord(objectGuid, OperationType.IsFrequencyExists, operRecordConfig);
                }
                catch (ErrorException ex)
                {
                    operationResponseRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    operationResponseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.UnidentifiedError);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                operationResponseRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }

            return operationResponseRecord;
        }

        public FENROBEXRecordBase ReloadConfFile(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase operationResponseRecord = null;

            if (IsRunningServer(objectGuid))
            {
                try
                {
                    FENROBEXGlobalConfigurations.Instance.LoadConfigurationFile();
                    operationResponseRecord = new OperationResponseRecord(objectGuid, OperationType.RELOAD_CONF_FILE);
                }
                catch (ErrorException ex)
                {
                    operationResponseRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    operationResponseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.UnidentifiedError);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                operationResponseRecord = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return operationResponseRecord;
        }

        private FENROBEXRecordBase TestComponent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase operationResponseRecord;
            try
            {
                string RequestsTestFilePath = Path.Combine(SolsaVelsManager.Instance.ServersBaseDirectory, "RequestsTypePrint.txt");
                try
                {
                    if (File.Exists(RequestsTestFilePath))
                    {
                        File.Delete(RequestsTestFilePath);
                    }
                    // Create the file.
                    using (File.CreateText(RequestsTestFilePath))
                    { }
                }
                catch { }

                operationResponseRecord = new OperationResponseRecord(objectGuid, OperationType.TestComponent, PQZStatus.OK);
            }
            catch (ErrorException ex)
            {
                operationResponseRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : "+ex.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                operationResponseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.UnidentifiedError);
                this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }
            return operationResponseRecord;
        }

        private FENROBEXRecordBase DebugBinaryDataComponent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase operationResponseRecord = null;
            FENROBEXLocalComponent component;
            if (SolsaVelsManager.Instance.TryGetLocalComponent(objectGuid.Value, out component))
            {
                try
                {
                    PQZDateTime startTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.START_TIME);
                    PQZDateTime endTime = operationConfiguration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.END_TIME);

                    DebugOperationEnum debugOperationType;
                    if (!Enum.TryParse<DebugOperationEnum>(operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.DEBUG_OPERATION_TYPE), out debugOperationType))
                    {
                        operationResponseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.MissingConfigurationParameter);
                        this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : missing configuration 'STD_PRM_DEBUG_TYPE'. Error Status : " + PQZStatus.MissingConfigurationParameter.ToString(), EventLogEntryType.Error);
                        return operationResponseRecord;
                    }
                    Tuple<List<bool>, List<string>> debugResult = DataComposerManager.Instance.DebugData(component, startTime.TicksTelroLor, endTime.TicksTelroLor, debugOperationType, operationConfiguration).Result;

                    // returned value
                    ConfigurationParameterAndValueContainer operRecordConfig = new ConfigurationParameterAndValueContainer();
                    List<string> boolItems = new List<string>();

                    List<string> strItems = debugResult.Item2;

                    for (int i = 0; i < debugResult.Item1.Count; i++)
                    {
                        boolItems.Add(debugResult.Item1[i].ToString());
                    }
                    FENROBEXValue<ListValuesContainer<string>> boolRes = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(boolItems), FENROBEXType.VSTRING);
                    operRecordConfig.Add(new StandardConfiguration(StandardConfigurationEnum.BOOLEAN_RESULTS, FENROBEXType.VSTRING), boolRes);

                    FENROBEXValue<ListValuesContainer<string>> strRes = new FENROBEXValue<ListValuesContainer<string>>(new ListValuesContainer<string>(strItems), FENROBEXType.VSTRING);
                    operRecordConfig.Add(new StandardConfiguration(StandardConfigurationEnum.STRING_RESULTS, FENROBEXType.VSTRING), strRes);

                    operationResponseRecord = new OperationResponseRecord(objectGuid, operationType, operRecordConfig);
                }
                catch (ErrorException ex)
                {
                    operationResponseRecord = new OperationResponseRecord(objectGuid, operationType, ex.ErrorStatus);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex + ". Error Status : " + ex.ErrorStatus.ToString(), EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    operationResponseRecord = new OperationResponseRecord(objectGuid, operationType, PQZStatus.UnidentifiedError);
                    this.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                operationResponseRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return operationResponseRecord;

        }

        private bool IsOperationNeedServerDataBase(OperationType operation)
        {
            switch (operation)
            {
                case OperationType.GetFENROBEXDevices:
                case OperationType.FlickerDataExplorer:
                    return false;

                case OperationType.SearchEvents:
                    return true;

                case OperationType.DataPlotsCalculationsRequest:
                    return true;

                case OperationType.APLotsCalculationsRequest:
                    return false;

                case OperationType.HistogramCalculationsRequest:
                    return true;

                case OperationType.BinningCalculationRequest:
                    return true;

                case OperationType.LimitCalculationRequest:
                    return true;

                case OperationType.CalculationHarmonicsRequest:
                    return true;

                case OperationType.ExportComponentData:
                    return false;

                case OperationType.CalculationMetricsRequest:
                    return false;

                case OperationType.DebugBinaryData:
                    return false;

                case OperationType.TestComponent:
                    return true;

                case OperationType.ResetComponent:
                    return false;

                case OperationType.AnalysisDataReport:
                    return true;

                case OperationType.CalcScatterPlots:
                    return true;

                case OperationType.GetServerStatistics:
                    return false;

                case OperationType.GetComponentInfo:
                    return false;

                default:
                    throw new NotSupportedException("not suppoerted operation : " + operation.ToString());
            }
        }
        #endregion
    }
}

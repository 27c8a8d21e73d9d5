/*
 * Turns a set of uploaded measurement files into a new investigation. It creates an
 * investigation-level component on the local server, uploads the files into it, waits for the
 * server to report their measurement time window, and then builds one InvestigationDataSource with
 * chart views for that window. Build drives the sequence CreateComponent, optional preset check,
 * upload, BuildDataSource and CreateDataSource, checking the cancellation token between steps.
 * Whenever a step after creation is cancelled or does not succeed, Build deletes the component
 * through RemoveInvestigation. The early steps store the component ID, server and component name
 * in base-class fields that the later steps read, so the steps must run in this order. Virtual
 * hooks let derived builders add preset checks, naming variants, different margins and a wait for
 * summary data.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.Infrastructers.Events.UploadFilesEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace FENROBEX.Client.Investigation.Data.FileToInvestigationBuilder
{
    public class ComponentBasedFileBuilder : FileBuilderBase
    {
        protected readonly IInvestigationDialogController _investigationDialogController;
        protected readonly ITransferFilesService _uploadService;
        protected const int DEFAULT_VIEW_INDEX = 1;

        /// <summary>
        /// Fraction of the file's time span that AddMargins adds on each side of the window.
        /// </summary>
        protected const double MARGIN_WINDOW_FIVE_PRECENTAGE = 0.05;
        protected const long MARGIN_WINDOW_ONE_SECOND = 10000000L;
        protected static readonly string FTP_PREFIX = "ftp://";

        /// <summary>
        /// Total polling budget in BuildDataSource. One stopwatch covers both the time-window wait
        /// and the optional summary wait.
        /// </summary>
        protected readonly TimeSpan TIMEOUT_FOR_INVESTIGATION_FILE_PROCESSING = TimeSpan.FromMinutes(5);

        public ComponentBasedFileBuilder(UploadFilesObject filesToUpload, CancellationToken cancellationToken)
            : base(filesToUpload, cancellationToken)
        {
            // Both services are resolved from the service locator, so the container must already
            // be configured when a builder is constructed.
            _investigationDialogController = ServiceLocator.Current.GetInstance<IInvestigationDialogController>();
            _uploadService = ServiceLocator.Current.GetInstance<ITransferFilesService>();
        }

        /// <summary>
        /// Builds a new investigation
        /// </summary>
        public override FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>> Build()
        {
            // Starts as an empty pair. It is replaced either by BuildDataSource's result or by a
            // Failure pair from the catch block.
            var result = new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>();

            // A cancellation at this point needs no cleanup, because no component has been created
            // yet.
            if (CancellationToken.IsCancellationRequested)
            {
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
            }

            try
            {
                var createCompResult = CreateComponent(_fileType);

                if (createCompResult.ResponseStatus != PQZStatus.OK)
                {
                    // Creation failed, so the server's status is returned as is. There is nothing
                    // to remove.
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, createCompResult.ResponseStatus);
                }

                // The returned pair carries the new component's server-side configuration. Its
                // CommonID string becomes _componentID, which every later request and
                // RemoveInvestigation use. Guid.Parse throws on a malformed ID, and the catch
                // below turns that into Failure.
                var compIDStr = createCompResult.Response.GetConfigurationValue<string>(StandardConfigurationEnum.CommonID);
                _componentID = Guid.Parse(compIDStr);

                var dataService = _investigationService.GetDataService();

                // _server must be set here, because BuildDataSource and CreateDataSource read its
                // SessionID and URL for every request.
                _server = dataService.GetLocalServer();

                // From here on a component exists on the server, so each cancellation exit deletes
                // it before returning.
                if (CancellationToken.IsCancellationRequested)
                {
                    RemoveInvestigation(_componentID.Value);
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
                }

                // Refreshes the local server's view so the new component is known before presets
                // or uploads target it.
                dataService.InvokeServerRefresh(_server.GetServerCompositeKey());

                if (CancellationToken.IsCancellationRequested)
                {
                    RemoveInvestigation(_componentID.Value);
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
                }

                // Only builders that override NeedCheckForAPreset reach this branch, since the
                // default returns false. Reading .Result blocks this thread until the preset task
                // completes.
                if (NeedCheckForAPreset())
                {
                    var checkForPacketResult = TestandSetPresetConfiguration().Result;
                    switch (checkForPacketResult)
                    {
                        case PQZStatus.OK:
                            {
                                // A preset was applied, so the server view is refreshed again
                                // before the upload starts.
                                dataService.InvokeServerRefresh(_server.GetServerCompositeKey());
                            }
                            break;
                        case PQZStatus.CanceledOperationFromCancellationToke:
                            {
                                RemoveInvestigation(_componentID.Value);
                                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
                            }
                        default:
                            {
                                RemoveInvestigation(_componentID.Value);
                                // Any other status is passed to the caller unchanged, after the
                                // component has been deleted.
                                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, checkForPacketResult);
                            }
                    }
                }

                if (CancellationToken.IsCancellationRequested)
                {
                    RemoveInvestigation(_componentID.Value);
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
                }

                // Sends the files into the new component. BuildDataSource then polls the server
                // until processing of these files exposes a measurement window.
                _uploadService.UploadFiles(_server.GetServerCompositeKey(), _componentID.Value, _filesToUpload);

                if (CancellationToken.IsCancellationRequested)
                {
                    RemoveInvestigation(_componentID.Value);
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
                }

                // No preset configuration is passed on this path. The argument is forwarded to
                // CreateDataSource.
                result = BuildDataSource(null);

                // An error state on this path is reported with the cancellation status, after the
                // component has been removed.
                if (CancellationToken.IsCancellationRequested || InErrorState)
                {
                    RemoveInvestigation(_componentID.Value);
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
                }

                // A non-OK result still goes back to the caller with its own status. Only the
                // server component is removed.
                if (result.ResponseStatus != PQZStatus.OK)
                {
                    RemoveInvestigation(_componentID.Value);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step are logged and reported as Failure. This includes
                // Guid.Parse and First() on an empty record list inside BuildDataSource.
                UILoggerUtils.LogException(ex);
                result = new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Failure);
            }

            return result;
        }

        /// <summary>
        /// Default hook that reports OK without doing anything. It runs only when
        /// NeedCheckForAPreset returns true.
        /// </summary>
        protected virtual async Task<PQZStatus> TestandSetPresetConfiguration()
        {
            return PQZStatus.OK;
        }

        protected virtual bool NeedCheckForAPreset()
        {
            return false;
        }

        /// <summary>
        /// IsPureComponent and IsServerComponent choose the PQZ caption and URL-suffix variants in
        /// CreateComponent. Pure is tested first, so if both return true the pure variant wins.
        /// </summary>
        protected virtual bool IsPureComponent()
        {
            return false;
        }

        protected virtual bool IsServerComponent()
        {
            return false;
        }

        /// <summary>
        /// Builds the configuration for a new investigation-level component and asks the data
        /// service to add it under the local server. The configuration holds the hierarchy level,
        /// creation reason, display name, UTC offset, URL suffix and, for some formats, a reader
        /// code. The method also sets _componentName, which CreateDataSource later passes to the
        /// chart views.
        /// </summary>
        private FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> CreateComponent(SupportedFileFormatType fileType)
        {
            var configContainer = new ConfigurationParameterAndValueContainer();
            configContainer.AddParamWithValue(StandardConfigurationEnum.HierarcyLevel, (byte)HierarchyLevel.Investigation);
            configContainer.AddParamWithValue(StandardConfigurationEnum.CreationReason, DataBaseType.Investigation.ToString());
            // The current UTC time shifted by the configured offset. It is used only as the
            // timestamp in the component name.
            var utcNow = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(PQZDateTime.UtcNowTelroLor).DateTime;

            var isPureComponent = IsPureComponent();
            var isServerComponent = IsServerComponent();

            // Default caption. It is kept for NONE and for any file type that has no case in this
            // switch.
            var typeStr = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationByDragAndDrop_InvestigationCaption", "Investigation");
            switch (fileType)
            {
                case SupportedFileFormatType.PQZIP:
                case SupportedFileFormatType.PqzipV2:
                    typeStr = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationByDragAndDrop_PQZIP_Type", "PQZIP");
                    break;
                case SupportedFileFormatType.PQZ:
                case SupportedFileFormatType.PqzSimaris:
                    {
                        if (isPureComponent)
                        {
                            typeStr = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationByDragAndDrop_PQZ_PURE_Type", "Pure PQZ");
                        }
                        else if (isServerComponent)
                        {
                            typeStr = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationByDragAndDrop_PQZ_SERVER_Type", "Sapphire export PQZ");
                        }
                        else
                        {
                            typeStr = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationByDragAndDrop_PQZ_Type", "PQZ");
                        }
                    }
                    break;
                case SupportedFileFormatType.COMTRADE:
                    typeStr = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationByDragAndDrop_COMTRADE_Type", "COMTRADE");
                    break;
                case SupportedFileFormatType.PQDIF:
                    typeStr = TranslationManager.Instance.TranslateOrSetDefault("Investigation_AddInvestigationByDragAndDrop_PQDIF_Type", "PQDIF");
                    break;
                case SupportedFileFormatType.NONE:
                    break;
            }

            // Example: a PQDIF file gives the translated PQDIF caption, a space, and the current
            // local time in the long date-time format of the configured format provider.
            var name = typeStr + " " + utcNow.ToString(LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.LongDateTime, true));

            _componentName = name;

            configContainer.AddParamWithValue(StandardConfigurationEnum.STD_NAME, name);

            var utOffset = LocalizationSettings.Instance.UtcOffset.GetUtcOffset();
            // The offset is stored as a tick count, not as a TimeSpan.
            configContainer.AddParamWithValue(StandardConfigurationEnum.STD_UTC_OFFSET, utOffset.TicksTelroLor);

            // Looked up from attributes on the file type. Only the PQZ, COMTRADE and PQDIF cases
            // below store this value.
            var componentReaderCode = FENROBEX.Data.Common.Attributes.AttributeHelper.GetConverterCode(fileType);

            // The URL suffix and reader code depend on the file type. PqzSimaris and NONE have no
            // case here, and PqambStandard adds nothing, so those components get neither key.
            // PQZIP gets only a suffix.
            switch (fileType)
            {
                case SupportedFileFormatType.PQZIP:
                case SupportedFileFormatType.PqzipV2:
                    configContainer.AddParamWithValue(StandardConfigurationEnum.UrlSuffix, "Investigate_PQZIP");
                    break;
                case SupportedFileFormatType.PQZ:
                    {
                        if (isPureComponent)
                        {
                            configContainer.AddParamWithValue(StandardConfigurationEnum.UrlSuffix, "Investigate_PQZ_Pure");
                        }
                        else if (isServerComponent)
                        {
                            configContainer.AddParamWithValue(StandardConfigurationEnum.UrlSuffix, "Investigate_PQZ_Server");
                        }
                        else
                        {
                            configContainer.AddParamWithValue(StandardConfigurationEnum.UrlSuffix, "Investigate_PQZ");
                        }

                        // Within the PQZ case, the reader code is added for every variant, after
                        // the suffix has been chosen.
                        configContainer.AddParamWithValue(CustomConfigurationEnum.ComponentReaderCode.ToString(), FENROBEXType.STRING, componentReaderCode);
                    }
                    break;
                case SupportedFileFormatType.COMTRADE:
                    {
                        configContainer.AddParamWithValue(StandardConfigurationEnum.UrlSuffix, "Investigate_Comtrade");
                        configContainer.AddParamWithValue(CustomConfigurationEnum.ComponentReaderCode.ToString(), FENROBEXType.STRING, componentReaderCode);

                        break;
                    }
                case SupportedFileFormatType.PQDIF:
                    configContainer.AddParamWithValue(StandardConfigurationEnum.UrlSuffix, "Investigate_PQDIF");
                    configContainer.AddParamWithValue(CustomConfigurationEnum.ComponentReaderCode.ToString(), FENROBEXType.STRING, componentReaderCode);
                    break;
                // Galrebex uses a fixed reader code instead of the attribute-derived one.
                case SupportedFileFormatType.Galrebex:
                    configContainer.AddParamWithValue(StandardConfigurationEnum.UrlSuffix, "Investigate_Galrebex");
                    configContainer.AddParamWithValue(CustomConfigurationEnum.ComponentReaderCode.ToString(), FENROBEXType.STRING, "Bralevex");
                    break;
                case SupportedFileFormatType.PqambStandard:
                    break;
            }

            var dataService = _investigationService.GetDataService();
            var compServerKey = dataService.GetLocalServer().GetServerCompositeKey();
            // The component is added to the local server, the same server that Build later stores
            // in _server.
            return dataService.AddComponent(compServerKey, configContainer);
        }

        /// <summary>
        /// Deletes a component created by Build and refreshes the server view. Guid.Empty means
        /// there is nothing to delete. Listeners are told to cancel upload and processing before
        /// the delete runs. Exceptions are logged and swallowed so that Build's cancellation exits
        /// still return their status.
        /// </summary>
        private void RemoveInvestigation(Guid compID, bool raiseCancelUploadAndProcessFilesEvent = true)
        {
            if (compID.Equals(Guid.Empty))
            {
                return;
            }

            try
            {
                var dataService = _investigationService.GetDataService();
                var serverCompositeKey = dataService.GetLocalServer().GetServerCompositeKey();
                if (raiseCancelUploadAndProcessFilesEvent)
                {
                    RaiseCancelUploadAndProcessFiles(compID, serverCompositeKey);
                }
                dataService.DeleteComponent(serverCompositeKey, compID, true);
                dataService.InvokeServerRefresh(serverCompositeKey);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Publishes the cancel request through the event aggregator with the server key and
        /// component ID. An exception during publishing is logged and does not stop the removal
        /// that follows.
        /// </summary>
        private void RaiseCancelUploadAndProcessFiles(Guid compID, ServerCompositeKey serverKey)
        {
            var cancelEventArgs = new CancelUploadAndProcessFilesEventArgs();
            cancelEventArgs.ServerKey = serverKey;
            cancelEventArgs.CompID = compID;
            try
            {
                _eventAggregator.GetEvent<CancelUploadAndProcessFilesEvent>().Publish(cancelEventArgs);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Polls the server until it reports the component's measurement window, widens that window
        /// with AddMargins, and optionally waits for summary data. It then derives a chart
        /// resolution and hands off to CreateDataSource. Cancellation returns the cancel status. An
        /// error state, or no window within the budget, returns Failure.
        /// </summary>
        protected virtual FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>> BuildDataSource(ConfigurationParameterAndValueContainer presetConfigurations)
        {
            // MinValue marks the start time as not yet known. The loop below ends as soon as the
            // server returns any other value, or when the five-minute budget is spent.
            var waitForRecordsStime = PQZDateTime.MinValue;
            var waitForRecordsEtime = PQZDateTime.MaxValue;

            // The stopwatch is not restarted before the summary loop, so both loops share one
            // five-minute budget counted from here.
            var sw = new Stopwatch();
            sw.Start();

            //Retrieve the start and end time
            while (waitForRecordsStime == PQZDateTime.MinValue && sw.Elapsed < TIMEOUT_FOR_INVESTIGATION_FILE_PROCESSING)
            {
                if (CancellationToken.IsCancellationRequested)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
                }

                if (InErrorState)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Failure);
                }

                // The sleep comes before each request, so every iteration costs at least two
                // seconds and the first answer cannot arrive sooner.
                Thread.Sleep(2000);

                var configList = new List<ConfigurationParameterBase>()
                    {
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Measurement_Window_Start_Time),
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Measurement_Window_End_Time)
                    };

                // Requests only the two window parameters of this component, within the session of
                // the stored server.
                var reqConfiguration = new GetInstantConfigurationRecord(_componentID.Value, configList);
                var req = new FENROBEXRequest(Guid.NewGuid(), _server.SessionID);
                req.AddRecord(reqConfiguration);

                if (CancellationToken.IsCancellationRequested)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
                }

                var repPair = _investigationService.GetCommunicationService().Request(req, _server.URL);

                if (repPair.ResponseStatus == PQZStatus.OK)
                {
                    // Only the first record is read. An empty record list makes First throw; this
                    // method does not catch that, so Build's catch turns it into Failure. A non-OK
                    // status simply leads to another poll.
                    var repConfiguration = repPair.Response.GetRecords().First() as InstantConfigurationRecord;

                    if (repConfiguration != null)
                    {
                        waitForRecordsStime = repConfiguration.Configuration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.Measurement_Window_Start_Time);
                        waitForRecordsEtime = repConfiguration.Configuration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.Measurement_Window_End_Time);
                    }
                }

                if (CancellationToken.IsCancellationRequested)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
                }
            }

            // If the start time is still MinValue here, the budget ran out without the server
            // reporting a window.
            if (waitForRecordsStime == PQZDateTime.MinValue)
            {
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Failure);
            }

            var startTime = PQZDateTime.MaxValue;
            var endTime = PQZDateTime.MinValue;
            // The window read from the server passes through unchanged, and only the out values
            // carry the padded window used from here on.
            AddMargins(ref waitForRecordsStime, ref waitForRecordsEtime, out startTime, out endTime);

            //We need to wait untill summaries arrives, the timeout is same size as the record wait timeout :)
            if (DoNeedToWaitForSummaryData(startTime, endTime))
            {
                // Runs only when a derived builder overrides DoNeedToWaitForSummaryData. If the
                // budget runs out before the flag turns true, the method continues and builds the
                // data source anyway.
                var summaryArrived = false;
                while (!summaryArrived && sw.Elapsed < TIMEOUT_FOR_INVESTIGATION_FILE_PROCESSING)
                {
                    if (CancellationToken.IsCancellationRequested)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
                    }

                    if (InErrorState)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Failure);
                    }

                    Thread.Sleep(2000);

                    var configList = new List<ConfigurationParameterBase>()
                    {
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.InstantSummaryConfigurationsIsReceived)
                    };

                    var reqConfiguration = new GetInstantConfigurationRecord(_componentID.Value, configList);
                    var req = new FENROBEXRequest(Guid.NewGuid(), _server.SessionID);
                    req.AddRecord(reqConfiguration);

                    if (CancellationToken.IsCancellationRequested)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
                    }

                    var repPair = _investigationService.GetCommunicationService().Request(req, _server.URL);

                    if (repPair.ResponseStatus == PQZStatus.OK)
                    {
                        var repConfiguration = repPair.Response.GetRecords().First() as InstantConfigurationRecord;

                        if (repConfiguration != null)
                        {
                            // The loop ends once the server reports that the instant summary
                            // configurations have been received.
                            summaryArrived = repConfiguration.Configuration.GetConfigurationValue<bool>(StandardConfigurationEnum.InstantSummaryConfigurationsIsReceived);
                        }
                    }

                    if (CancellationToken.IsCancellationRequested)
                    {
                        return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
                    }
                }
            }

            var result = FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>.Empty;
            try
            {
                // The resolution spreads the padded span over the wished number of points. For
                // example, a 110-second span with 1,000 points gives an interval of 0.11 seconds.
                var maxPts = Globals.GetWishedNumOfPoints(null);
                var tspan = endTime - startTime;
                var resolution = new SyncInterval(tspan.TotalSeconds / maxPts);

                result = CreateDataSource(resolution, startTime, endTime, presetConfigurations);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Failure);
            }

            if (CancellationToken.IsCancellationRequested)
            {
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
            }

            return result;
        }

        /// <summary>
        /// Asks the server, through an operation request bounded by the padded times, for the
        /// component's calculated measurement-parameter configuration. It then builds a single
        /// InvestigationDataSource bound to this server and component. The response must carry an
        /// OperationResponseRecord with a non-null configuration and a non-empty electrical
        /// mapping; otherwise the method returns Failure.
        /// </summary>
        protected virtual FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>> CreateDataSource(SyncInterval resolution, PQZDateTime startTime, PQZDateTime endTime, ConfigurationParameterAndValueContainer presetConfigurations)
        {
            InvestigationDataSource result;
            try
            {
                var reqConfigParams = new ConfigurationParameterAndValueContainer();

                reqConfigParams.AddParamWithValue(StandardConfigurationEnum.BD_Trip_From, startTime);
                reqConfigParams.AddParamWithValue(StandardConfigurationEnum.BD_Trip_To, endTime);


                // The padded start and end times travel as BD_Trip_From and BD_Trip_To in the
                // request parameters.
                var operationReq = new OperationRequestRecord(_componentID.Value, OperationType.RequestCalculatedConfiguration_MeasParam_Investigation, reqConfigParams);

                var req = new FENROBEXRequest(Guid.NewGuid(), _server.SessionID);

                req.AddRecord(operationReq);

                var repPair = _investigationService.GetCommunicationService().Request(req, _server.URL);

                ConfigurationParameterAndValueContainer resultConfigs = null;
                var successGetconfigss = false;
                if (repPair.ResponseStatus == PQZStatus.OK)
                {
                    var repConfiguration = repPair.Response.GetRecords().First() as OperationResponseRecord;

                    if (repConfiguration != null)
                    {
                        resultConfigs = repConfiguration.OperationConfigurationResult;
                        if (resultConfigs != null)
                        {
                            successGetconfigss = true;
                        }
                    }
                }

                if (!successGetconfigss)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Failure);
                }

                var selectedMeasParams = resultConfigs.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.Selected_Measurment_Parameters);
                var componentElectricalMapping = resultConfigs.GetConfigurationValue<string>(StandardConfigurationEnum.ComponentElectricalMapping);
                SystemElectricalMap systemElectricalMap = null;
                if (!string.IsNullOrEmpty(componentElectricalMapping))
                {
                    systemElectricalMap = new SystemElectricalMap(componentElectricalMapping);
                }

                // A null or empty mapping string leaves the map unset, which ends the build with
                // Failure.
                if (systemElectricalMap == null)
                {
                    return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Failure);
                }

                // The set holds one pair of server URL and component ID, which identifies where
                // this data source's data lives.
                result = new InvestigationDataSource(new HashSet<Tuple<string, Guid>>()
                {
                    new Tuple<string, Guid>(_server.URL, _componentID.Value)
                });

                // Fills result with views for the selected parameters, using the electrical map,
                // the resolution and the padded window. The file type and _componentName, set in
                // CreateComponent, are passed along too.
                MeasurementParametersChartUtils.BuildInvestigationViewsForFileType(selectedMeasParams,
                systemElectricalMap,
                resolution,
                _server.URL,
                _componentID.Value,
                _fileType,
                startTime,
                endTime,
                result,
                _componentName);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.Failure);
            }

            // Cancellation is checked once more after the views are built, so a late cancel still
            // discards the result.
            if (CancellationToken.IsCancellationRequested)
            {
                return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(null, PQZStatus.CanceledOperationFromCancellationToke);
            }

            // Success returns a list with exactly one data source.
            return new FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>>(new List<InvestigationDataSource>() { result }, PQZStatus.OK);
        }

        /// <summary>
        /// Widens the window by five percent of its length on each side. The ref inputs are left
        /// unchanged; only the out values are written, and the initial assignments below are
        /// overwritten.
        /// </summary>
        protected virtual void AddMargins(ref PQZDateTime binaryStartTime, ref PQZDateTime binaryEndTime, out PQZDateTime startTime, out PQZDateTime endTime)
        {
            startTime = PQZDateTime.MaxValue;
            endTime = PQZDateTime.MinValue;

            var tStartBinary = binaryStartTime.TicksTelroLor;
            var tEndBinary = binaryEndTime.TicksTelroLor;

            // Example: a start tick of 1,000 and an end tick of 3,000 give a span of 2,000 and a
            // margin of 100, so the result runs from 900 to 3,100. The cast drops any fractional
            // tick.
            var window = (long)((tEndBinary - tStartBinary) * MARGIN_WINDOW_FIVE_PRECENTAGE);

            startTime = new PQZDateTime(tStartBinary - window);
            endTime = new PQZDateTime(tEndBinary + window);
        }

        /// <summary>
        /// The default returns false, so no summary wait happens. Derived builders override it to
        /// make BuildDataSource poll for InstantSummaryConfigurationsIsReceived.
        /// </summary>
        protected virtual bool DoNeedToWaitForSummaryData(PQZDateTime startTime, PQZDateTime endTime)
        {
            return false;
        }
    }
}

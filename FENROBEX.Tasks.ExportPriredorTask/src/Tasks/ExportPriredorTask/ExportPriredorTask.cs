/*
 * Produces a PDF compliance report that sets one component's feeder, labelled pre-prod, beside a
 * second one, labelled prod, as a System.AddIn report task. Run reads the task XML and applies the
 * culture, number format, language and colour settings. It splits each component setting at '#'
 * into a GUID and a feeder number, and builds a new configuration container that
 * RunTaskOnComponent sends to the compliance engine through _xmlRequest. RunTaskOnComponent turns
 * the returned summaries into measurement requests, fetches chart data for both feeders, builds a
 * PriredorMasterReport chapter by chapter and exports it, recording each path in the outputFiles
 * map that Run then moves or uploads. Progress, state and cancellation go through the shared
 * _taskState, _stopTask, _outputs and _outputDirectory members, which Run, the builders and the
 * output helpers all read or write.
 */
using DevExpress.XtraCharts;
using DevExpress.XtraReports.UI;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.CommonReport;
using FENROBEX.CommonReport.Output;
using FENROBEX.CommonTask;
using FENROBEX.CommonUI.ParameterColorManager;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask.Data;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PQZxml;
using TelroLor;
using System;
using System.AddIn;
using System.AddIn.Contract;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FENROBEX.Translator;

namespace FENROBEX.Tasks.ExportPriredorTask
{
    /// <summary>
    /// The System.AddIn pipeline finds this task through the attribute, under the name
    /// ExportPriredor.
    /// </summary>
    [AddIn("ExportPriredor", Description = "", Version = "1.0.0.0", Publisher = "")]
    public class ExportPriredorTask : BaseReportTask
    {
        private const string DEFAULT_BASE_MESSAGES_DIRECTORY = "Messages";
        /// <summary>
        /// Name of the assembly that holds this task's message resources; the LocalAssemblyName
        /// override below is how the base class obtains it.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportPriredorMessages.dll";
        /// <summary>
        /// Resource path of the default-language message XML inside that assembly, returned by the
        /// LocalDefaultLanguageResourcePathInAssembly override.
        /// </summary>
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.ExportPriredorMessages.Messages.FENROBEXPriredor.xml";
        /// <summary>
        /// Used in three places: as the task directory passed to AddVendorPicture, as the
        /// complianceTypeStr argument of BuildPriredorReport, and as the value of ReportName, which
        /// Run also hands to the notification builder.
        /// </summary>
        private const string COMPLIANCE_DIRECTORY = "Priredor";
        /// <summary>
        /// Compliance definition parsed by LoadComplianceAndDescription. Run serializes it to XML
        /// for STD_COMPLIANCE_TYPES, so it has to be loaded before that step.
        /// </summary>
        private ComplianceData ComplianceClass { get; set; }
        protected ComplianceTypePrmsDesc ComplianceDescription { get; set; }
        protected override string LocalAssemblyName { get { return LOCAL_ASSEMBLY_NAME; } }
        protected override string LocalDefaultLanguageResourcePathInAssembly { get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY; } }

        /// <summary>
        /// Every argument is forwarded to BaseReportTask; all of the task's work starts in Run.
        /// </summary>
        public ExportPriredorTask(Action<byte[], Action<byte[]>> binaryAsyncRequest,
                                Action<string, Action<string>> xmlAsyncRequest,
                                Func<byte[], byte[]> binaryRequest,
                                Func<string, string> xmlRequest,
                                Guid taskID,
                                string taskName,
                                string preTranslationStr)
            : base(binaryAsyncRequest, xmlAsyncRequest, binaryRequest, xmlRequest, taskID, taskName, preTranslationStr)
        {

        }

        /// <summary>
        /// Starts the task action based on the <paramref name="xmlConfiguration"/>
        /// </summary>
        /// <param name="xmlConfiguration"></param>
        public override void Run(string xmlConfiguration)
        {

            // Stays empty on every path here and is only handed to the notification builder at the
            // end of Run.
            string errorStr = "";

            #region 1. Read configurations from XML message
            // Run has three stages: read and apply the configuration, run the comparison for the
            // single pre-prod/prod pair, then set the final state and notifications. The
            // MinValue/MaxValue defaults are overwritten by the reads below; if a read throws, the
            // outer catch ends Run before the defaults are used.
            PQZDateTime eventStartTime = PQZDateTime.MinValue;
            PQZDateTime eventEndTime = PQZDateTime.MaxValue;
            PQZDateTime evaluationStartTime = PQZDateTime.MinValue;
            PQZDateTime evaluationEndTime = PQZDateTime.MaxValue;
            TaskTriggerType currTaskTriggerType = TaskTriggerType.Manual;
            // Collects per-feeder failures as (component GUID, feeder number, message). Tuple
            // equality compares the items, so when pre-prod and prod name the same component and
            // feeder, the two entries added for a failure collapse into one and the final
            // description lists that feeder once. Any entry turns the final state into Error.
            HashSet<Tuple<Guid, uint, string>> taskOuput = new HashSet<Tuple<Guid, uint, string>>();
            Dictionary<Guid, Tuple<string, List<string>>> outputFiles = new Dictionary<Guid, Tuple<string, List<string>>>(); // key: feederID , value: tuple<Virtual name, outputsPath> 
            EventBase eventBase = null;
            PQZTimeSpan? eventClientUTCOffset = null; //the utcOffset is in minutes
            try
            {
                // The whole task message is parsed once here, and every later setting is read from
                // this container. A message that fails to parse throws into the outer catch, which
                // ends the task in the Error state.
                ConfigurationParameterAndValueContainer configurationRequest = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration, null);

                GetTaskTriggerFromConfigurations(configurationRequest);
                // The trigger type is stored as a byte and cast to TaskTriggerType; its only later
                // use is as an argument of GetEmailSMSNotificationMessage.
                currTaskTriggerType = (TaskTriggerType)configurationRequest.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
                // The four compliance times are custom configurations of type PQZTIME. The event
                // times become STD_TIME_RANGE_START/END and the evaluation times become
                // CALCULATION_TIME_RANGE_START/END in the engine request built further down.
                var customConfiguration = new CustomConfiguration(CustomConfigurationEnum.COMPLIANCE_EVENT_START_TIME, FENROBEXType.PQZTIME);
                eventStartTime = configurationRequest.GetConfigurationValue<PQZDateTime>(customConfiguration);

                customConfiguration = new CustomConfiguration(CustomConfigurationEnum.COMPLIANCE_EVENT_END_TIME, FENROBEXType.PQZTIME);
                eventEndTime = configurationRequest.GetConfigurationValue<PQZDateTime>(customConfiguration);

                customConfiguration = new CustomConfiguration(CustomConfigurationEnum.COMPLIANCE_EVALUATION_START_TIME, FENROBEXType.PQZTIME);
                evaluationStartTime = configurationRequest.GetConfigurationValue<PQZDateTime>(customConfiguration);

                customConfiguration = new CustomConfiguration(CustomConfigurationEnum.COMPLIANCE_EVALUATION_END_TIME, FENROBEXType.PQZTIME);
                evaluationEndTime = configurationRequest.GetConfigurationValue<PQZDateTime>(customConfiguration);

                // Has to run before GetXMLComplianceString below, which reads ComplianceClass. It
                // loads at most once per task instance because it checks _complianceTypePrmsDesc
                // first.
                LoadComplianceAndDescription();

                OutputRecordsTypeData outputRecordsTypeData = GetOutputRecordsData(configurationRequest);

                string parametersColorSetting;
                // Parameter colours are optional. When present, they initialise the
                // ParameterColorManager singleton before any chart is built.
                if (configurationRequest.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_PARAMETERS_COLOR_CONFIGURATION, out parametersColorSetting))
                {
                    ParameterColorManager.Instance.InitByXmlString(parametersColorSetting);
                }

                // SetCultureData is given the evaluation start time. It returns the offset that
                // RunTaskOnComponent passes to the chart and report builders and adds to the start
                // time used in output file names.
                PQZTimeSpan eventClientUTCOffsetValue = SetCultureData(configurationRequest, evaluationStartTime);

                uint numbersDecimalPlaces;
                string stringValue;
                // The order matters here. The custom culture name is replaced first, a new
                // NumbersFormatSettings is then created from it, and only after that are the
                // decimal places set on the new object. Setting them earlier would lose them when
                // the settings object is replaced.
                if (configurationRequest.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_NUMERIC_CUSTOM_CULTURE, out stringValue)) //first - cahnge if custom culture
                {
                    _numericCustomCultureName = stringValue;
                }
                LocalizationSettings.Instance.NumberFormatSettings = new NumbersFormatSettings(NumbersFormatEnum.Locale, _numericCustomCultureName);
                // Decimal places default to 3 for numbers and 2 for percentages when the message
                // omits them. The uint values are narrowed to ushort without a check, so 65536
                // becomes 0.
                if (configurationRequest.TryGetConfigurationValue<uint>(StandardConfigurationEnum.STD_NUMERIC_DECIMAL_POINTS, out numbersDecimalPlaces))
                {
                    LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces = (ushort)numbersDecimalPlaces;
                }
                else
                {
                    LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces = 3;
                }
                uint percentageDecimalPlaces;
                if (configurationRequest.TryGetConfigurationValue<uint>(StandardConfigurationEnum.STD_PRECENTAGE_DECIMAL_POINTS, out percentageDecimalPlaces))
                {
                    LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces = (ushort)percentageDecimalPlaces;
                }
                else
                {
                    LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces = 2;
                }

                string language = string.Empty;
                // The lookup result is ignored: InitializeLanguageManager gets whatever the out
                // parameter holds, so a missing acronym is not rejected at this point.
                configurationRequest.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_LANGUAGE_ACRONYM, out language);
                InitializeLanguageManager(language);

                Guid preProdComponentGuid;
                Guid prodComponentGuid;
                // Each component setting is a string of the form GUID#feeder, for example a GUID
                // followed by '#2'. After Split('#'), element 0 is the GUID text and element 1 is
                // the feeder number.
                customConfiguration = new CustomConfiguration(CustomConfigurationEnum.PRIREDOR_COMPLIANCE_PREPROD_COMPONENT_ID, FENROBEXType.STRING);
                string preProdComponentStr = configurationRequest.GetConfigurationValue<string>(customConfiguration);
                customConfiguration = new CustomConfiguration(CustomConfigurationEnum.PRIREDOR_COMPLIANCE_PROD_COMPONENT_ID, FENROBEXType.STRING);
                string prodComponentStr = configurationRequest.GetConfigurationValue<string>(customConfiguration);

                string[] preProdComponentArr = preProdComponentStr.Split('#');
                string[] prodComponentArr = prodComponentStr.Split('#');

                string preProdComponentStrWithoutFeeder = preProdComponentArr[0];
                string prodComponentStrWithoutFeeder = prodComponentArr[0];
                // Guid.TryParse leaves Guid.Empty when the text is not a GUID, and the result is
                // not checked. UInt32.Parse is strict: a string with no '#' makes index 1 fall
                // outside the array, and non-numeric feeder text throws FormatException. Both
                // cases end in the outer catch with the Error state.
                Guid.TryParse(preProdComponentStrWithoutFeeder, out preProdComponentGuid);
                Guid.TryParse(prodComponentStrWithoutFeeder, out prodComponentGuid);
                uint preProdFeeder = UInt32.Parse(preProdComponentArr[1]);
                uint prodFeeder = UInt32.Parse(prodComponentArr[1]);
                // Stays null for the whole run; every selection check below treats null as meaning
                // all parameters are selected.
                ComplianceParametersSelection complianceParametersSelection = null;

                // Runs before RunTaskOnComponent, which creates _outputDirectory if needed and
                // writes the PDF into it.
                SetOutputDirectory(configurationRequest);
                bool takeTemplateLogoAsImage;
                // The logo flag defaults to true when it is absent and is forwarded unchanged in
                // the engine request.
                if (!configurationRequest.TryGetConfigurationValue<bool>(StandardConfigurationEnum.TAKE_TEMPLATE_LOGO_AS_IMAGE, out takeTemplateLogoAsImage))
                    takeTemplateLogoAsImage = true;

                //mandatory fields
                ConfigurationParameterAndValueContainer newconfigurationRequest = new ConfigurationParameterAndValueContainer();
                // The engine request is a new container, not the incoming one, so only these
                // values and the feeder numbers added below reach the compliance engine.
                // STD_FILE_NAME carries the prod GUID text without its feeder suffix.
                newconfigurationRequest.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_FILE_NAME, new FENROBEXValue<string>(prodComponentStrWithoutFeeder, FENROBEXType.STRING)));
                newconfigurationRequest.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_TIME_RANGE_START, new FENROBEXValue<PQZDateTime>(eventStartTime, FENROBEXType.PQZTIME)));
                newconfigurationRequest.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_TIME_RANGE_END, new FENROBEXValue<PQZDateTime>(eventEndTime, FENROBEXType.PQZTIME)));
                newconfigurationRequest.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.CALCULATION_TIME_RANGE_START, new FENROBEXValue<PQZDateTime>(evaluationStartTime, FENROBEXType.PQZTIME)));
                newconfigurationRequest.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.CALCULATION_TIME_RANGE_END, new FENROBEXValue<PQZDateTime>(evaluationEndTime, FENROBEXType.PQZTIME)));
                string complianceClassXML = PowerQualityUtility.GetXMLComplianceString(ComplianceClass, true);
                newconfigurationRequest.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_COMPLIANCE_TYPES, new FENROBEXValue<string>(complianceClassXML, FENROBEXType.STRING)));
                newconfigurationRequest.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.TAKE_TEMPLATE_LOGO_AS_IMAGE, new FENROBEXValue<bool>(takeTemplateLogoAsImage, FENROBEXType.BOOL)));
                // Progress values are percentages. 5 is reported up front, and 95 is the share
                // handed to RunTaskOnComponent as singleCompProgressOutOfTotal, which becomes the
                // first element of every later progress report.
                double totalProgress = 0.0;
                HanldeEngineProgressChange(new double[] { 0.05 * 100 });
                totalProgress = 0.95 * 100;
                List<EventToOutputs> eventFeedersList = new List<EventToOutputs>();
                // Only period reports are supported. Any other OutputRecordsTypeData ends the task
                // at once with the Error state and the text 'Task is not periodic.'
                if (outputRecordsTypeData is PeriodOnlyOutputRecordsTypeData)
                {
                    FENROBEXValue<uint> preProdFeederValue = new FENROBEXValue<uint>(preProdFeeder, FENROBEXType.UINT4);
                    // The pre-prod feeder goes into the request as
                    // STD_COMPONENT_PROD_FEEDER_NUMBER and the prod feeder as
                    // STD_COMPONENT_STD_FEEDER_NUMBER.
                    newconfigurationRequest.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_COMPONENT_PROD_FEEDER_NUMBER, preProdFeederValue));

                    FENROBEXValue<uint> prodFeederValue = new FENROBEXValue<uint>(prodFeeder, FENROBEXType.UINT4);
                    newconfigurationRequest.Add(new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_COMPONENT_STD_FEEDER_NUMBER, prodFeederValue));
                    try
                    {
                        // The request container is passed on and may be edited: for long
                        // evaluation periods, GetMainComplianceForLongEvaluationPeriod replaces
                        // its STD_TIME_RANGE_START and STD_TIME_RANGE_END entries. outputFiles is
                        // passed by ref and gains the exported PDF path on success.
                        TaskStateCode taskStateCode =
                            RunTaskOnComponent(eventClientUTCOffsetValue, preProdFeeder, prodFeeder, newconfigurationRequest, preProdComponentGuid,
                                                     prodComponentGuid, totalProgress, complianceParametersSelection, complianceClassXML, ref outputFiles);
                        // Cancellation is checked before the state switch. A stopped run therefore
                        // reports cancellation instead of a failure code, and it skips saving the
                        // outputs.
                        if (_stopTask)
                        {
                            base.HandleCancelled();
                            return;
                        }

                        // These four codes end the task immediately with a fixed message and no
                        // output handling. Any other non-success code falls through and is
                        // recorded below against both feeders.
                        switch (taskStateCode)
                        {
                            case TaskStateCode.FinishedWithErrors:
                                HandleEngineStateChange(taskStateCode, "System failure while computing compliance");
                                return;
                            case TaskStateCode.TimeIntresetOverflow:
                                HandleEngineStateChange(taskStateCode, "Time range is too long for report");
                                return;
                            case TaskStateCode.NoInnerNetworkData:
                                HandleEngineStateChange(taskStateCode, "Selected feeder does not have network");
                                return;
                            case TaskStateCode.TopologyNotMatch:
                                HandleEngineStateChange(taskStateCode, "Topology of components not match");
                                return;
                        }
                        // The recorded message is whatever _taskState.Description holds at this
                        // point.
                        if (taskStateCode != TaskStateCode.FinishedSuccessfully)
                        {
                            taskOuput.Add(new Tuple<Guid, uint, string>(preProdComponentGuid, preProdFeeder, _taskState.Description));
                            taskOuput.Add(new Tuple<Guid, uint, string>(prodComponentGuid, prodFeeder, _taskState.Description));
                        }
                    }
                    catch (Exception e)
                    {
                        taskOuput.Add(new Tuple<Guid, uint, string>(preProdComponentGuid, preProdFeeder, "Task Inner Exception: " + e.Message));
                        taskOuput.Add(new Tuple<Guid, uint, string>(prodComponentGuid, prodFeeder, "Task Inner Exception: " + e.Message));
                    }

                    #region save output files
                    try
                    {
                        // Remote export is chosen by the mere presence of EXPORT_TO_REMOTE, not by
                        // its value; otherwise the files are moved to the configured custom path.
                        if (configurationRequest.Contains(StandardConfigurationEnum.EXPORT_TO_REMOTE))
                        {
                            HandleFTPOutputRequests(configurationRequest, outputFiles);
                        }
                        else
                        {
                            HandleMoveFilesToCustomPath(configurationRequest, outputFiles);
                            // The report's output names the file where the move put it.
                            foreach (PQReportOutput output in _outputs.Where(o => outputFiles.ContainsKey(o.RelatedComponents.First())))
                                output.OutputFullName = outputFiles[output.RelatedComponents.First()].Item2.Last();
                        }
                    }
                    catch (Exception)
                    {
                        _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfullyFailToSaveOutputs", "Task finished successfully fail to save the outputs");
                    }
                    #endregion
                }
                else //other eventsOverPeriod
                {
                    HandleEngineStateChange(TaskStateCode.Error, "Task is not periodic.");
                    return;
                }
            }
            catch (Exception ex)
            {
                _taskState.Progress = 100;
                HandleEngineStateChange(TaskStateCode.Error, "Error with task configurations or with compliance engine. Ex: " + ex.Message);
                return;
            }

            // The final state is FinishedSuccessfully unless taskOuput has entries. With errors,
            // each entry appends a line made of the translated 'Feeder' word, the feeder number
            // and the message. With the default text, feeder 3 and message 'X', the line is
            // 'Feeder3: X', because no separator is inserted between the word and the number.
            TaskStateCode tempTaskStateCode = TaskStateCode.FinishedSuccessfully;
            _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
            _taskState.Progress = 100;
            if (taskOuput.Count != 0)
            {
                tempTaskStateCode = TaskStateCode.Error;
                _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskHadErrors", "Task finished with errors");
                foreach (Tuple<Guid, uint, string> tuple in taskOuput)
                {
                    _taskState.Description += "\n";
                    _taskState.Description += TranslationManager.Instance.TranslateOrSetDefault("Common_StandardConfiguration_STD_FEEDER", "Feeder");
                    _taskState.Description += tuple.Item2.ToString() + ": " + tuple.Item3;
                }
            }
            // Collects Item1 of each outputFiles entry, which is the pre-prod virtual name, one
            // per component key. The list goes to the notification builder.
            List<string> retrunedMails = new List<string>();
            foreach (KeyValuePair<Guid, Tuple<string, List<string>>> item in outputFiles)
            {
                retrunedMails.Add(item.Value.Item1);
            }
            string emailNotificationMessage = "";
            string smsNotificationMessage = "";
            // The notifications are built after the description is final, so the e-mail and SMS
            // texts include the error list. eventBase and eventClientUTCOffset are null here,
            // since this task builds no event report.
            GetEmailSMSNotificationMessage(retrunedMails, _taskName, GetReportVersion(), currTaskTriggerType,
                                    _taskState.Description, "Report", ReportName, out emailNotificationMessage,
                                    out smsNotificationMessage, eventBase, errorStr, eventClientUTCOffset);
            _taskState.EmailNotificationMessage = emailNotificationMessage;
            _taskState.SMSNotificationMessage = smsNotificationMessage;
            HandleEngineStateChange(tempTaskStateCode, _taskState.Description);

            #endregion 3. Output of the task
        }

        #region Run

        /// <summary>
        /// Runs the whole comparison for one pre-prod/prod pair and returns a state code for Run's
        /// switch. It gets the pre-prod compliance summaries from the engine and derives a main
        /// summary. From that summary's statistics chapters it builds measurement requests for both
        /// feeders, fetches chart data for each side, resolves display names and exports the PDF.
        /// _stopTask is checked between stages and yields Stopped. Exceptions are not caught here;
        /// they reach Run, which records them against both feeders.
        /// </summary>
        protected TaskStateCode RunTaskOnComponent(PQZTimeSpan clientUTCOffset,
                                                   uint preProdFeeder,
                                                   uint prodFeeder,
                                                   ConfigurationParameterAndValueContainer configurationRequest,
                                                   Guid preProdComponentPhysicalName,
                                                   Guid prodComponentPhysicalName,
                                                   double singleCompProgressOutOfTotal,
                                                   ComplianceParametersSelection complianceParametersSelection,
                                                   string complianceClass,
                                                   ref Dictionary<Guid, Tuple<string, List<string>>> outputFiles)
        {
            OperationResponseRecord manyComplianceStatesRecord;
            // Starts at 50, the share of progress set aside for computing summaries; the branches
            // below replace it.
            double calcSingleCompliancePercent = 0.5 * 100;
            // Only the pre-prod GUID is sent; the prod feeder reaches the engine through the
            // feeder numbers in configurationRequest. Any code other than FinishedSuccessfully is
            // returned unchanged for Run to interpret.
            TaskStateCode callComplianceTaskStateCode = RequestComplianceData(preProdComponentPhysicalName, configurationRequest,
                                                                           OperationType.GetManyCompliance, out manyComplianceStatesRecord);

            if (callComplianceTaskStateCode != TaskStateCode.FinishedSuccessfully)
            {
                return callComplianceTaskStateCode;
            }

            ComplianceSummary complianceSummaryAllTimeRangeMain;
            List<ComplianceSummary> complianceSummaryAllTimeRangeList;
            AdditionalReportInfo reportAdditionalInfo;
            string additionalInfoStr;
            ListValuesContainer<string> resultComplianceOverview;


            // Maps a parameter code to its chart descriptors. It is filled while the requests are
            // prepared, and AddChartsToReport later pairs each entry with the chart info at the
            // same index.
            Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToPrmData =
                new Dictionary<string, List<CompliancePrmChartInfo>>(); //this is the data that need for table of compliance parameters - from feeder_compliance table

            Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> preProdTimeIntervalToRegularMeasureSetMap;
            Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> preProdTimeIntervalToHarmonicMeasureSetMap;
            Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> preProdTimeIntervalToScatterMeasureSetMap;
            Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, ComplianceStatisticsPrmData>> complianceChapterAndStatisticChartToPreProdData;
            Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> prodTimeIntervalToRegularMeasureSetMap;
            Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> prodTimeIntervalToHarmonicMeasureSetMap;
            Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> prodTimeIntervalToScatterMeasureSetMap;
            Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, ComplianceStatisticsPrmData>> complianceChapterAndStatisticChartToProdData;

            FENROBEXResponse resPreProdComplianceData = null;
            Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> ComplianceChapterAndChartToPreProdResMap = null;
            Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> ComplianceChapterAndStatisticChartToPreProdResMap = null;

            Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> ComplianceChapterAndChartToProdResMap = null;
            Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> ComplianceChapterAndStatisticChartToProdResMap = null;
            FENROBEXResponse resProdComplianceData = null;

            string preProdCompVirualName = null;
            string preProdSC_compType = null;
            string preProdFeederName = null;
            string prodCompVirualName = null;
            string prodSC_compType = null;
            string prodFeederName = null;

            // NoDataFound is handled like OK and still leads to a report. Any other status yields
            // FinishedWithErrors, which Run reports as a system failure.
            if (manyComplianceStatesRecord.Status == PQZStatus.OK ||
                manyComplianceStatesRecord.Status == PQZStatus.NoDataFound)
            {
                #region 1. Get Summary Information
                complianceSummaryAllTimeRangeMain = null;
                complianceSummaryAllTimeRangeList = new List<ComplianceSummary>();

                var manyComplianceStatesConf = manyComplianceStatesRecord.OperationConfigurationResult;
                reportAdditionalInfo = null;
                if (manyComplianceStatesConf.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_COMPLIANCE_REPORT_ADITIONAL_INFO, out additionalInfoStr))
                {
                    reportAdditionalInfo = ComplianceAdditionalConfUtility.ParseReportAdditionalInfoString(additionalInfoStr);
                }
                // Holds one summary string per sub-period. A short evaluation period gives exactly
                // one, and that one also serves as the main summary.
                resultComplianceOverview = manyComplianceStatesConf.GetConfigurationValue<ListValuesContainer<string>>
                                                            (StandardConfigurationEnum.STD_COMPLIANCE_STATE_SUMMARY_RESULT); // get the result summaries from complince exe

                #region convert results sumaries result to ComplianceSummary
                //take the totoal portion from 50 and split it equaly by number of sum results + 1
                if (resultComplianceOverview.Count == 1)
                {
                    complianceSummaryAllTimeRangeMain = PowerQualityUtility.ParseComplianceFullSummaryString(resultComplianceOverview.First());
                    complianceSummaryAllTimeRangeList.Add(complianceSummaryAllTimeRangeMain);
                    complianceSummaryAllTimeRangeMain.AdditionalReportInfo = reportAdditionalInfo;
                    calcSingleCompliancePercent = 50;
                    HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, calcSingleCompliancePercent });
                    // A summary with NetworkDataNotFound produces a header-only report through
                    // BuildNoDataAndConfigReport instead of charts, and that method's state code
                    // is returned directly.
                    if (complianceSummaryAllTimeRangeMain.Result == ComplianceResultEnum.NetworkDataNotFound)
                    {
                        return BuildNoDataAndConfigReport(clientUTCOffset, configurationRequest, preProdComponentPhysicalName,
                                                          preProdFeeder, prodComponentPhysicalName, prodFeeder,
                                                          singleCompProgressOutOfTotal, complianceParametersSelection,
                                                          complianceSummaryAllTimeRangeMain, complianceSummaryAllTimeRangeMain.ReportImagePath);
                    }
                }
                else //number of results is greater than 1 - handle the longer period which there is more than one sub-results
                {
                    // Every sub-period summary goes into the list used for the per-period tables.
                    // With zero summaries the list stays empty and the First() call in
                    // GetMainComplianceForLongEvaluationPeriod throws, which Run records for both
                    // feeders.
                    for (int i = 0; i < resultComplianceOverview.Count; i++)
                    {
                        ComplianceSummary tempComSummary = PowerQualityUtility.ParseComplianceFullSummaryString(resultComplianceOverview[i]);
                        complianceSummaryAllTimeRangeList.Add(tempComSummary);
                    }
                    calcSingleCompliancePercent = 50.0 / (resultComplianceOverview.Count + 1);
                    HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, (calcSingleCompliancePercent * resultComplianceOverview.Count) });
                    // Asks the engine for one summary across the whole span of the sub-periods and
                    // stores it as the main summary. It also rewrites the time range inside
                    // configurationRequest, and that range later sets the start time in the file
                    // name at the PDF export step.
                    GetMainComplianceForLongEvaluationPeriod(configurationRequest, preProdComponentPhysicalName,
                                                             singleCompProgressOutOfTotal, calcSingleCompliancePercent,
                                                             complianceSummaryAllTimeRangeList, ref complianceSummaryAllTimeRangeMain);
                    complianceSummaryAllTimeRangeMain.AdditionalReportInfo = reportAdditionalInfo;
                }
                if (_stopTask)
                {
                    return TaskStateCode.Stopped;
                }
                #endregion
                #endregion

                #region 2.  Get compliance data (data to MapBreakDown)
                // Each side keeps separate request maps for regular, harmonic and scatter charts,
                // plus a map for statistic-chart data. The pre-prod maps are filled for the first
                // synchronised time range and the prod maps for SecondTimeRangeMap.
                complianceParamNameToPrmData = new Dictionary<string, List<CompliancePrmChartInfo>>();
                preProdTimeIntervalToRegularMeasureSetMap = new Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>>(); //node name to list of MsrParamDataInfo
                preProdTimeIntervalToHarmonicMeasureSetMap = new Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>>(); //node name to list of MsrParamDataInfo
                preProdTimeIntervalToScatterMeasureSetMap = new Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>>();
                complianceChapterAndStatisticChartToPreProdData = new Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, ComplianceStatisticsPrmData>>(); //node name to list of MsrParamDataInfo, without timezon

                prodTimeIntervalToRegularMeasureSetMap = new Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>>(); //node name to list of MsrParamDataInfo
                prodTimeIntervalToHarmonicMeasureSetMap = new Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>>(); //node name to list of MsrParamDataInfo
                prodTimeIntervalToScatterMeasureSetMap = new Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>>();
                complianceChapterAndStatisticChartToProdData = new Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, ComplianceStatisticsPrmData>>(); //node name to list of MsrParamDataInfo, without timezone

                // Only Statistics chapters that are selected and not Hidden produce data requests;
                // other chapter types add nothing to the maps.
                foreach (ComplianceBaseParamSummary compBaseParamSummary in complianceSummaryAllTimeRangeMain.ParamsSummaryList)
                {
                    if (compBaseParamSummary.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                    {
                        //skip the not selected compliance params 
                        bool compIsSelected;
                        if (complianceParametersSelection == null
                            || !complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue((compBaseParamSummary.ParamCode.ToString()), out compIsSelected)
                            || compIsSelected)
                        {
                            ComplianceStatisticParamSummary complianceStatisticParamSummaryOfMainCompliance = compBaseParamSummary as ComplianceStatisticParamSummary;
                            if (complianceStatisticParamSummaryOfMainCompliance.ComplianceResultType != ComplianceResultEnum.Hidden)
                            {
                                // Both sides pass the same literal key, and it is the same for
                                // every parameter; later calls read .First().Value from the
                                // string-keyed maps.
                                string prmCodeToDifferPreProdDataRequests = "prmCode";
                                // Has to run before the TryGetValue below: it fills
                                // complianceParamNameToPrmData for this parameter, and the prod
                                // preparation reuses that chart list. The pre-prod range is the
                                // first entry of SyncIntervalToComplianceTimeRangeMap.
                                PrepareComplianceResForDataRequestsAndForBuildingReport(prmCodeToDifferPreProdDataRequests, complianceParamNameToPrmData, ref preProdTimeIntervalToRegularMeasureSetMap, ref preProdTimeIntervalToHarmonicMeasureSetMap, ref complianceChapterAndStatisticChartToPreProdData, ref preProdTimeIntervalToScatterMeasureSetMap, complianceStatisticParamSummaryOfMainCompliance, complianceStatisticParamSummaryOfMainCompliance.SyncIntervalToComplianceTimeRangeMap.First().Value);
                                List<CompliancePrmChartInfo> prmChartList;
                                complianceParamNameToPrmData.TryGetValue(complianceStatisticParamSummaryOfMainCompliance.ParamCode, out prmChartList);

                                string prmCodeToDifferProdDataRequests = "prmCode";
                                // The prod side uses SecondTimeRangeMap as its range and
                                // prodFeeder as its feeder; PrepareComplianceResForDataRequests
                                // writes that feeder into each parameter.
                                PrepareComplianceResForDataRequests(prmCodeToDifferProdDataRequests, ref prodTimeIntervalToRegularMeasureSetMap, ref prodTimeIntervalToHarmonicMeasureSetMap, ref prodTimeIntervalToScatterMeasureSetMap, complianceStatisticParamSummaryOfMainCompliance, prmChartList, complianceStatisticParamSummaryOfMainCompliance.SecondTimeRangeMap, prodFeeder);
                            }
                        }
                    }
                }
                #endregion
                if (_stopTask)
                {
                    return TaskStateCode.Stopped;
                }

                #region Get Main Frame Configurations
                // Scatter input is taken from the first prod scatter entry only and is passed to
                // both fetches below. When no chart was a scatter chart, an empty map is passed
                // instead.
                Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>> timeIntervalToMsrPrmSetToData;///this is the data that need for scatter chart of compliance parameters - from msr data
                if (prodTimeIntervalToScatterMeasureSetMap.Count > 0)
                {
                    timeIntervalToMsrPrmSetToData = prodTimeIntervalToScatterMeasureSetMap.First().Value;
                }
                else
                {
                    timeIntervalToMsrPrmSetToData = new Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>();
                }

                // Fetches pre-prod and then prod chart data, with the same summary and the same
                // scatter input. The First() on the regular map throws when no selected statistics
                // chapter added a regular request, and Run then records the exception for both
                // feeders.
                GetDataForReportCharts(preProdComponentPhysicalName, clientUTCOffset.TicksTelroLor, singleCompProgressOutOfTotal,
                                       preProdTimeIntervalToRegularMeasureSetMap.First().Value,
                                       preProdTimeIntervalToHarmonicMeasureSetMap, complianceChapterAndStatisticChartToPreProdData,
                                       timeIntervalToMsrPrmSetToData, out ComplianceChapterAndChartToPreProdResMap,
                                       out ComplianceChapterAndStatisticChartToPreProdResMap, out resPreProdComplianceData,
                                       complianceSummaryAllTimeRangeMain);

                GetDataForReportCharts(prodComponentPhysicalName, clientUTCOffset.TicksTelroLor, singleCompProgressOutOfTotal,
                                       prodTimeIntervalToRegularMeasureSetMap.First().Value,
                                       prodTimeIntervalToHarmonicMeasureSetMap, complianceChapterAndStatisticChartToProdData,
                                       timeIntervalToMsrPrmSetToData, out ComplianceChapterAndChartToProdResMap,
                                       out ComplianceChapterAndStatisticChartToProdResMap, out resProdComplianceData,
                                       complianceSummaryAllTimeRangeMain);

                if (_stopTask)
                {
                    return TaskStateCode.Stopped;
                }

                // When pre-prod and prod are the same component and feeder, the names are reused
                // instead of sending a second configuration query.
                GetReportConfigurations(preProdComponentPhysicalName, preProdFeeder, out preProdCompVirualName, out preProdSC_compType, out preProdFeederName);

                if (preProdComponentPhysicalName != prodComponentPhysicalName || preProdFeeder != prodFeeder)
                {
                    GetReportConfigurations(prodComponentPhysicalName, prodFeeder, out prodCompVirualName, out prodSC_compType, out prodFeederName);
                }
                else
                {
                    prodCompVirualName = preProdCompVirualName;
                    prodSC_compType = preProdSC_compType;
                    prodFeederName = preProdFeederName;
                }
                #endregion

                #region 4. Build PQ report
                HandleEngineStateChange(TaskStateCode.CreateLayout, "Build PQ Report");
                HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, 0.05 * 100 });
                // This flag is passed as isPageBreakFromLastPrm. Starting at true means
                // BuildPriredorReport adds no page break before the first statistics chapter.
                bool isAllDataFound = true;
                if (_stopTask)
                {
                    return TaskStateCode.Stopped;
                }
                // Each chapter's progress step is 25 divided by the chapter count, so 10 chapters
                // give 2.5 each. Skipped chapters count in the divisor but report nothing.
                var numOfSteps = complianceSummaryAllTimeRangeMain.ParamsSummaryList.Count;
                var calcPercentForSingleStep = (25.0 / numOfSteps);
                PriredorMasterReport compReport = BuildPriredorReport(clientUTCOffset, preProdComponentPhysicalName, COMPLIANCE_DIRECTORY, singleCompProgressOutOfTotal, complianceParametersSelection, complianceSummaryAllTimeRangeMain, complianceSummaryAllTimeRangeList, complianceParamNameToPrmData, ComplianceChapterAndChartToPreProdResMap, ComplianceChapterAndChartToProdResMap, preProdCompVirualName, preProdFeederName, preProdSC_compType, prodCompVirualName, prodFeederName, prodSC_compType, ref isAllDataFound, calcPercentForSingleStep, complianceSummaryAllTimeRangeMain.ReportImagePath);
                if (_stopTask)
                {
                    return TaskStateCode.Stopped;
                }
                // The output name uses STD_TIME_RANGE_START from the request, shifted by the
                // client offset. After a long-period request, that value is the first sub-period's
                // start.
                long dataStartTimeLong = (configurationRequest.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STD_TIME_RANGE_START) + clientUTCOffset).TicksTelroLor;
                PQReportOutput output = BuildPriredorOutput(complianceSummaryAllTimeRangeMain.ComplianceName, preProdComponentPhysicalName, preProdCompVirualName, dataStartTimeLong);
                _outputs.Add(output);

                // The output directory is created only here, just before the PDF is written.
                if (!Directory.Exists(_outputDirectory))
                {
                    Directory.CreateDirectory(_outputDirectory);
                }
                
                compReport.ExportToPdf(output.OutputFullName);
                Tuple<string, List<string>> preProdOutputFiles;
                // outputFiles is keyed by the pre-prod component GUID, not by feeder. Item1 is the
                // pre-prod virtual name, and Item2 gathers every PDF path written for that
                // component.
                if (!outputFiles.TryGetValue(preProdComponentPhysicalName, out preProdOutputFiles))
                {
                    preProdOutputFiles = new Tuple<string, List<string>>(preProdCompVirualName, new List<string>());
                    outputFiles.Add(preProdComponentPhysicalName, preProdOutputFiles);
                }
                preProdOutputFiles.Item2.Add(output.OutputFullName);

                if (_stopTask)
                {
                    return TaskStateCode.Stopped;
                }

                // Reports a final 10 within the component's share once the export is done.
                HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, 0.1 * 100 });
                #endregion
            }
            else
            {
                return TaskStateCode.FinishedWithErrors;
            }
            return TaskStateCode.FinishedSuccessfully;
        }

        #endregion


        #region protected functions

        /// <summary>
        /// Builds the master report. HandleMasterReport adds the header and page info. Then each
        /// selected statistics chapter, in ParamsSummaryList order, adds one sub-report, with page
        /// breaks between them. isPageBreakFromLastPrm carries state between iterations and back to
        /// the caller, and chapterPercentOutOfTotal is reported once per statistics chapter.
        /// </summary>
        private PriredorMasterReport BuildPriredorReport(PQZTimeSpan clientUTCOffset, Guid componentPhysicalName, string complianceTypeStr, double singleCompProgressOutOfTotal,
                                                     ComplianceParametersSelection complianceParametersSelection, ComplianceSummary complianceSummaryAllTimeRangeMain,
                                                     List<ComplianceSummary> complianceSummaryAllTimeRangeList, Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToPrmData,
                                                     Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> preProdResComplianceData, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> prodResComplianceData,
                                                     string preProdComponentVirualName, string preProdFeederName, string preProdComponentUnitType,
                                                     string prodComponentVirualName, string prodFeederName, string prodComponentUnitType,
                                                     ref bool isPageBreakFromLastPrm, double chapterPercentOutOfTotal, string reportImagePath)
        {
            PriredorMasterReport masterReport = HandleMasterReport(clientUTCOffset, complianceParametersSelection, complianceSummaryAllTimeRangeMain, null,
                                                                 preProdComponentVirualName, preProdFeederName, preProdComponentUnitType,
                                                                 prodComponentVirualName, prodFeederName, prodComponentUnitType, reportImagePath);
            // Set before the chapter loop because HandleStatisticPrm reads _networkNominal through
            // GetPrmDesc for every chapter description.
            _networkNominal = complianceSummaryAllTimeRangeMain.NetworkNominal;

            // iterate on all compliance chapters
            for (int complianceChapterNum = 0; complianceChapterNum < complianceSummaryAllTimeRangeMain.ParamsSummaryList.Count; complianceChapterNum++)
            {
                // the current compliance chapter summary  
                ComplianceBaseParamSummary complianceBaseParamSummary = complianceSummaryAllTimeRangeMain.ParamsSummaryList[complianceChapterNum];

                // These result types are skipped entirely, including the page-break handling and
                // progress, so they leave isPageBreakFromLastPrm unchanged.
                if (complianceBaseParamSummary.ComplianceResultType == ComplianceResultEnum.Hidden
                    || complianceBaseParamSummary.ComplianceResultType == ComplianceResultEnum.Description
                    || complianceBaseParamSummary.ComplianceResultType == ComplianceResultEnum.NotApplicable)
                {
                    continue;
                }

                // if we are not in the first compliance chapter, we should make a page break before we start working on the next chapter
                if (!isPageBreakFromLastPrm && complianceBaseParamSummary.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                {
                    masterReport.AddPageBreakToMasterReport();
                }

                //statistic compliance parameter 
                if (complianceBaseParamSummary.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                {
                    //skip the not selected compliance params
                    bool compIsSelected;
                    if (complianceParametersSelection == null
                        || !complianceParametersSelection.ComplianceParamSelectionMap.TryGetValue((
                            complianceBaseParamSummary.ParamCode.ToString()), out compIsSelected)
                        || compIsSelected)
                    {
                        StatisticParamReportBase statisticParamReport = HandleStatisticPrm(clientUTCOffset,
                            complianceSummaryAllTimeRangeMain,
                            complianceSummaryAllTimeRangeList,
                            complianceParamNameToPrmData,
                            preProdResComplianceData,
                            prodResComplianceData,
                            complianceChapterNum); //the actual statistic compliance chapter implementation

                        // Null means the chapter had neither rules summaries nor time ranges. It
                        // is left out of the report, but still gets the trailing page break and
                        // the progress report below.
                        if (statisticParamReport != null)
                        {
                            masterReport.AddSubReprtToMasterReport(statisticParamReport, false); // add the compliance chapter to the master report
                        }
                    }
                }

                // Also runs for unselected statistics chapters, so each of them adds a page break
                // and reports progress even without a sub-report.
                if (complianceBaseParamSummary.ComplianceParameterType == ComplianceParameterEnum.Statistics)
                {
                    isPageBreakFromLastPrm = true;
                    HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, chapterPercentOutOfTotal });
                    masterReport.AddPageBreakToMasterReport();
                }
                else
                {
                    isPageBreakFromLastPrm = false;
                }
            }
            return masterReport;
        }


        /// <summary>
        /// Builds a report with only header and page info when the engine finds no network data. It
        /// queries name, feeder name and unit type for the pre-prod component, and for the prod
        /// component too when the GUID or feeder differs, then exports the PDF under the base
        /// naming scheme. The path is added to _outputs but not to outputFiles, so Run's move or
        /// upload step and the notification name list do not include it.
        /// </summary>
        protected TaskStateCode BuildNoDataAndConfigReport(PQZTimeSpan clientUTCOffset, ConfigurationParameterAndValueContainer configurationRequest, Guid preProdComponentPhysicalName,
                                                              uint preProdFeederID,
                                                              Guid prodComponentPhysicalName,
                                                              uint prodFeederID,
                                                              double singleCompProgressOutOfTotal,
                                                              ComplianceParametersSelection complianceParametersSelection,
                                                              ComplianceSummary complianceSummaryAllTimeRangeMain,
                                                              string reportImagePath)
        {

            #region get preProd configuraion
            // One instant-configuration query returns the name, feeder name and SCADA unit type.
            // Name and unit type are read with GetConfigurationValue; only the feeder name has a
            // fallback.
            var confs = new List<ConfigurationParameterBase>();
            StandardConfiguration currConf = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING);
            confs.Add(currConf);
            NetworkFeederConfiguration feederConf = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_FEEDER,
                                                                                   FENROBEXType.STRING, preProdFeederID,
                                                                                   false /*indication if to subtract 1 or not*/);
            confs.Add(feederConf);
            currConf = new StandardConfiguration(StandardConfigurationEnum.STD_SCADA_PROD_UNIT_TYPE, FENROBEXType.STRING);
            confs.Add(currConf);

            GetInstantConfigurationRecord preProdGetConfigRecord = new GetInstantConfigurationRecord(preProdComponentPhysicalName, confs);
            var preNoDataConfigReqR = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            preNoDataConfigReqR.AddRecord(preProdGetConfigRecord);

            string configXML = PQZxmlWriter.WriteMessage(preNoDataConfigReqR, true);
            var configQueryResultRequese = _xmlRequest(configXML);
            var configQueryResult = PQZxmlReader.ReadMessage(configQueryResultRequese);
            InstantConfigurationRecord queryRecord = configQueryResult.GetRecord(0) as InstantConfigurationRecord;

            string preProdName = queryRecord.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_NAME);

            string preFeeder;
            // If the feeder has no name, its number is shown instead, for example '2'.
            if (!queryRecord.Configuration.TryGetConfigurationValue<string>(feederConf, out preFeeder))
            {
                preFeeder = preProdFeederID.ToString();
            }

            string preProdComponentUnitType = queryRecord.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_SCADA_PROD_UNIT_TYPE);
            #endregion

            #region get prod configuration
            string prodName;
            string prodFeeder;
            string prodComponentUnitType;
            // confs still holds the three pre-prod entries, so the prod query carries six
            // configurations. The feeder name is read back with the new feederConf built for
            // prodFeederID.
            if (preProdComponentPhysicalName != prodComponentPhysicalName
             || preProdFeederID != prodFeederID)
            {
                currConf = new StandardConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING);
                confs.Add(currConf);
                feederConf = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_FEEDER,
                                                                                       FENROBEXType.STRING, prodFeederID,
                                                                                       false /*indication if to subtract 1 or not*/);
                confs.Add(feederConf);
                currConf = new StandardConfiguration(StandardConfigurationEnum.STD_SCADA_PROD_UNIT_TYPE, FENROBEXType.STRING);
                confs.Add(currConf);
                GetInstantConfigurationRecord prodGetConfigRecord = new GetInstantConfigurationRecord(prodComponentPhysicalName, confs);
                var prodNodataConfigReqR = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
                prodNodataConfigReqR.AddRecord(prodGetConfigRecord);

                configXML = PQZxmlWriter.WriteMessage(prodNodataConfigReqR, true);
                configQueryResultRequese = _xmlRequest(configXML);
                configQueryResult = PQZxmlReader.ReadMessage(configQueryResultRequese);
                queryRecord = configQueryResult.GetRecord(0) as InstantConfigurationRecord;

                prodName = queryRecord.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_NAME);
                if (!queryRecord.Configuration.TryGetConfigurationValue<string>(feederConf, out prodFeeder))
                {
                    prodFeeder = prodFeederID.ToString();
                }

                prodComponentUnitType = queryRecord.Configuration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_SCADA_PROD_UNIT_TYPE);
            }
            else
            {
                prodName = preProdName;
                prodFeeder = preFeeder;
                prodComponentUnitType = preProdComponentUnitType;
            }
            #endregion

            // Reports 5, 10, 25 and 10 within the component's share around building and exporting
            // this shorter report.
            HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, 0.05 * 100 });
            var masterReport = HandleMasterReport(clientUTCOffset, complianceParametersSelection, complianceSummaryAllTimeRangeMain,
                                                  null, preProdName, preFeeder, preProdComponentUnitType, prodName, prodFeeder,
                                                  prodComponentUnitType, reportImagePath);
            HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, 0.1 * 100 });
            HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, 0.25 * 100 });
            // The start time for the file name is the request's STD_TIME_RANGE_START plus the
            // client offset, as in RunTaskOnComponent.
            long dataStartTimeLong = (configurationRequest.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STD_TIME_RANGE_START) + clientUTCOffset).TicksTelroLor;
            // This uses the base BuildOutput, not BuildPriredorOutput, so this PDF follows the
            // base naming scheme.
            PQReportOutput output = BuildOutput(complianceSummaryAllTimeRangeMain.ComplianceName, preProdComponentPhysicalName, preProdName, dataStartTimeLong);
            _outputs.Add(output);
            // Uses the master report's ExportReportToPDF, where RunTaskOnComponent calls
            // ExportToPdf.
            masterReport.ExportReportToPDF(output.OutputFullName);

            HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, 0.1 * 100 });
            return TaskStateCode.FinishedSuccessfully;
        }


        /// <summary>
        /// Loads the compliance definition once. While _complianceTypePrmsDesc is still null, it
        /// parses the first file in the Compliance folder and maps each parameter code to its
        /// nominal-range descriptions. Directory.GetFiles returns files in no guaranteed order, so
        /// that folder is meant to hold a single definition. An empty folder makes First() throw,
        /// which ends in Run's outer catch.
        /// </summary>
        private void LoadComplianceAndDescription()
        {
            if (this._complianceTypePrmsDesc == null)
            {
                DirectoryInfo configDirectory = new DirectoryInfo(GetComplianceFilePath());
                {
                    using (Stream fileStream = new FileStream(configDirectory.GetFiles().First().FullName, FileMode.Open, FileAccess.Read))
                    {
                        var complianceClass = PowerQualityUtility.ParseComplianceStream(fileStream);

                        ComplianceTypePrmsDesc tmpComplianceTypePrmsDesc = new ComplianceTypePrmsDesc();

                        for (int i = 0; i < complianceClass.ComplianceParamList.Count; i++)
                        {
                            ComplianceParam complianceParamTmp = complianceClass.ComplianceParamList[i];
                            tmpComplianceTypePrmsDesc.PrmCodeToNominalRangeDescriptionMap.Add(complianceParamTmp.ComplianceParamCode, complianceParamTmp.NominalRangeToDescriptionInfoMap);
                        }
                        // Both values are assigned only after the whole file has parsed, so a
                        // failure leaves them unset and the next call tries again.
                        ComplianceClass = complianceClass;
                        this._complianceTypePrmsDesc = tmpComplianceTypePrmsDesc;
                    }
                }
            }
        }

        /// <summary>
        /// Get the path for the full ComplianceClass 
        /// </summary>
        /// <returns></returns>
        private string GetComplianceFilePath()
        {
            // Resolves the folder next to the assembly that defines ComplianceRegularPrmData.
            // CodeBase gives a file URI, Uri.LocalPath turns it into a file-system path, and
            // 'Compliance' is appended to that path's directory.
            return Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ComplianceRegularPrmData)).CodeBase).LocalPath), "Compliance");
        }

        /// <summary>
        /// Creates the master report with the vendor picture, then adds the comparison header and
        /// the page info. Both callers pass null for confVals. AdditionalReportInfo on the summary
        /// has to be non-null, since its FooterTag is read directly; RunTaskOnComponent sets it
        /// from the optional STD_COMPLIANCE_REPORT_ADITIONAL_INFO value.
        /// </summary>
        protected PriredorMasterReport HandleMasterReport(PQZTimeSpan clientUTCOffset, ComplianceParametersSelection complianceParametersSelection, ComplianceSummary complianceSummaryAllTimeRangeMain,
                                                                        string[] confVals, string preProdComponentVirualName, string preProdFeederName,
                                                                        string preProdComponentUnitType,
                                                                        string prodComponentVirualName, string prodFeederName, string prodComponentUnitType, string userImageURL)
        {
            // The cast to PriredorMasterReport only works because BuildMasterReport in this class
            // creates that type.
            var masterReport = (PriredorMasterReport)AddVendorPicture(complianceSummaryAllTimeRangeMain, COMPLIANCE_DIRECTORY, userImageURL);
            string reportVersion = GetReportVersion();
            masterReport.AddComplianceHeader(complianceSummaryAllTimeRangeMain, clientUTCOffset, preProdComponentVirualName, prodComponentVirualName,
                                              preProdFeederName, prodFeederName,
                                              preProdComponentUnitType, prodComponentUnitType, complianceParametersSelection, reportVersion, _preTranslationStr, this);
            masterReport.AddCompliancePageInfo(complianceSummaryAllTimeRangeMain.ComplianceName, complianceSummaryAllTimeRangeMain.AdditionalReportInfo.FooterTag,
                                               confVals, _preTranslationStr, this);
            return masterReport;
        }

        /// <summary>
        /// Builds a unique PDF path under _outputDirectory. Characters in _specialCharNotAllowed
        /// become '_', apostrophes are dropped, and GetNextFileFullName is applied until no file of
        /// that name exists. The output's related component is compID, and its description is
        /// 'Report' followed by the compliance name.
        /// </summary>
        private PQReportOutput BuildPriredorOutput(string complianceName, Guid compID, string compVirtualName, long startTime, long? eventID = null)
        {
            var baseOutputName = BuildPriredorFileName(compID, _taskName, compVirtualName, startTime, "pdf", eventID);
            foreach (var t in _specialCharNotAllowed)
            {
                baseOutputName = baseOutputName.Replace(t, '_');
            }
            baseOutputName = baseOutputName.Replace("'", string.Empty);
            var outputFileName = Path.Combine(_outputDirectory, baseOutputName);
            while (File.Exists(outputFileName))
            {
                outputFileName = GetNextFileFullName(outputFileName);
            }

            return new PQReportOutput(compID, outputFileName, "Report" + complianceName);
        }

        /// <summary>
        /// Composes taskName_PreProdComp_name_handle_ followed by the date as dd_MM_yy and the time
        /// as HH_mm_ss, then an optional _duration and _postFix, then the extension. The handle is
        /// the first four characters of the GUID text: task 'T', name 'North' and a GUID starting
        /// '1a2b' give 'T_PreProdComp_North_1a2b_', then the date and time parts and '.pdf'.
        /// </summary>
        private string BuildPriredorFileName(Guid compID, string taskName, string compVN, long dataStartTimeTicks,
                                        string extension, long? eventID = null, string postFix = "", long? durationInSeconds = null)
        {

            compVN = ValidateString(compVN);

            var handle = compID.ToString().Substring(0, 4);

            // The caller has already added the client offset to these ticks, so the date and time
            // in the name are in client time.
            var dataStartTimePQZ = new PQZDateTime(dataStartTimeTicks);

            var newFileName = taskName + "_PreProdComp_" + compVN + "_" + handle + "_";
            newFileName += dataStartTimePQZ.ToString("dd_MM_yy") + "_" + dataStartTimePQZ.ToString("HH_mm_ss");
            if (durationInSeconds != null)
            {
                newFileName += "_" + durationInSeconds.ToString();
            }

            if (!(String.IsNullOrEmpty(postFix)))
                newFileName += "_" + postFix;

            newFileName += "." + extension;
            return newFileName;
        }

        /// <summary>
        /// Builds one chapter's sub-report: a translated header and description, then one table per
        /// period summary whose result for this chapter is a reportable type, then the charts.
        /// complianceChapterNum indexes both the main summary and every period summary, so all
        /// summaries must list their parameters in the same order. Returns null when the chapter
        /// has neither rules summaries nor synchronised time ranges.
        /// </summary>
        protected StatisticParamReportBase HandleStatisticPrm(PQZTimeSpan clientUTCOffset,
                                                                   ComplianceSummary complianceSummaryAllTimeRangeMain,
                                                                   List<ComplianceSummary> complianceSummaryAllTimeRangeList,
                                                                   Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToPrmData,
                                                                   Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> preProdParamNameToPrmData,
                                                                   Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> prodParamNameToPrmData,
                                                                   int complianceChapterNum, string preTranslationStr)
        {
            string Uni;
            ComplianceStatisticParamSummary complianceStatisticParamSummaryOfMainCompliance =
                complianceSummaryAllTimeRangeMain.ParamsSummaryList[complianceChapterNum] as ComplianceStatisticParamSummary;

            if (complianceStatisticParamSummaryOfMainCompliance.StatisticRulesSummaryList == null &&
                complianceStatisticParamSummaryOfMainCompliance.SyncIntervalToComplianceTimeRangeMap == null)
            {
                return null;
            }

            PriredorStatisticParamReport statisticParamReport = (PriredorStatisticParamReport)BuildStatisticSubReport();

            //add compliance parameter header
            string paramName = TranslateOrSetDefault(preTranslationStr + '_' + complianceStatisticParamSummaryOfMainCompliance.ParamCode,
                complianceStatisticParamSummaryOfMainCompliance.ParamDisplayName);
            string prmDesc = GetPrmDesc(preTranslationStr, complianceStatisticParamSummaryOfMainCompliance, _networkNominal);
            statisticParamReport.AddComplianceParamHeader(paramName, prmDesc);

            //this is the values table
            for (int i = 0; i < complianceSummaryAllTimeRangeList.Count; i++)
            {
                ComplianceSummary currComplianceSummaryForPeriod = complianceSummaryAllTimeRangeList[i];
                ComplianceStatisticParamSummary statisticPrmOfCurrPeriod =
                    currComplianceSummaryForPeriod.ParamsSummaryList[complianceChapterNum] as ComplianceStatisticParamSummary;

                // Only these eight result types produce a table for the period; Hidden,
                // Description, NotApplicable and any other type give none.
                if (statisticPrmOfCurrPeriod.ComplianceResultType == ComplianceResultEnum.Success ||
                    statisticPrmOfCurrPeriod.ComplianceResultType == ComplianceResultEnum.Fail ||
                    statisticPrmOfCurrPeriod.ComplianceResultType == ComplianceResultEnum.NominalRange ||
                    statisticPrmOfCurrPeriod.ComplianceResultType == ComplianceResultEnum.Flicker ||
                    statisticPrmOfCurrPeriod.ComplianceResultType == ComplianceResultEnum.SagSwell ||
                    statisticPrmOfCurrPeriod.ComplianceResultType == ComplianceResultEnum.Harmonic ||
                    statisticPrmOfCurrPeriod.ComplianceResultType == ComplianceResultEnum.Transient ||
                    statisticPrmOfCurrPeriod.ComplianceResultType == ComplianceResultEnum.TransientRMSChange)
                {
                    //0  = preProd, 1 = prod
                    Tuple<long, long> preProdTimeRange = statisticPrmOfCurrPeriod.SyncIntervalToComplianceTimeRangeMap.First().Value;
                    // Each period table shows both ranges: pre-prod from the first synchronised
                    // interval and prod from SecondTimeRangeMap.
                    long preProdStartTime = preProdTimeRange.Item1;
                    long preProdEndTime = preProdTimeRange.Item2;
                    Tuple<long, long> prodTimeRange = statisticPrmOfCurrPeriod.SecondTimeRangeMap;
                    long prodStartTime = prodTimeRange.Item1;
                    long prodEndTime = prodTimeRange.Item2;

                    // A non-harmonic parameter gets a probability table only when
                    // IsCompliancePrmHaveTable holds. A harmonic parameter gets a harmonic table,
                    // with the unit forced to '%' for Voltage_THD and the 'F3' format, which in
                    // .NET numeric formatting means three fixed decimals.
                    if (!statisticPrmOfCurrPeriod.IsCompliancePrmOfHarmonicType())
                    {
                        if (statisticPrmOfCurrPeriod.IsCompliancePrmHaveTable())
                        {
                            Uni = GetMsrPrmsUnitType(statisticPrmOfCurrPeriod, GraphicElementEnum.Table);
                            statisticParamReport.AddPriredorProbTable(preProdStartTime, preProdEndTime, prodStartTime, prodEndTime,
                                                                    statisticPrmOfCurrPeriod.StatisticRulesSummaryList, statisticPrmOfCurrPeriod, clientUTCOffset,
                                                                    true, false, preTranslationStr, this);
                        }
                    }
                    else if (statisticPrmOfCurrPeriod.IsCompliancePrmHaveTable())
                    {
                        // The unit check looks only at the first parameter of the first rules
                        // summary; a parameter that is not a feeder parameter falls back to
                        // GetMsrPrmsUnitType.
                        var msrPrm = statisticPrmOfCurrPeriod.StatisticRulesSummaryList.First().ParamToStatisticRes.First().Key as NetworkFeederMeasurementParameter;
                        if (msrPrm != null && msrPrm.Group == Group.Voltage_THD)
                        {
                            Uni = "%";
                        }
                        else
                        {
                            Uni = GetMsrPrmsUnitType(statisticPrmOfCurrPeriod, GraphicElementEnum.Table);
                        }

                        statisticParamReport.AddPriredorHarmonicTable(preProdStartTime, preProdEndTime, prodStartTime, prodEndTime,
                                                                    clientUTCOffset,
                                                                    statisticPrmOfCurrPeriod.StatisticRulesSummaryList,
                                                                    Uni, currComplianceSummaryForPeriod.ComplianceTopology,
                                                                    "F3", false, preTranslationStr, this);
                    }
                }
            }

            // The charts are added after all the period tables.
            AddChartsToReport(clientUTCOffset, statisticParamReport, complianceStatisticParamSummaryOfMainCompliance, complianceSummaryAllTimeRangeMain, complianceParamNameToPrmData, preProdParamNameToPrmData, prodParamNameToPrmData, preTranslationStr);

            return statisticParamReport;
        }

        /// <summary>
        /// Adds the charts of one chapter. prmChartList, taken from the parameter-code map, is
        /// walked by index and paired with the entry of InfoForChartList at the same index, so both
        /// lists must stay aligned. If there is no entry for the code, no charts are added. A
        /// regular chart yields a pre-prod and a prod chart, a Priredor harmonic chart yields a
        /// single chart, and a static table adds its stored DataTable.
        /// </summary>
        protected void AddChartsToReport(PQZTimeSpan clientUTCOffset, StatisticParamReportBase statisticParamReport,
                                         ComplianceStatisticParamSummary complianceStatisticParamSummaryOfMainCompliance,
                                         ComplianceSummary complianceSummaryAllTimeRangeMain,
                                         Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToPrmData,
                                         Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> preProdParamNameToPrmData, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> prodParamNameToPrmData,
                                         string preTranslationStr)
        {
            string msrPrmsUnit;
            // isRelaxation is always true for AddChart; the separate includeRelaxation flag below
            // decides whether BuildDataTable adds relaxation data.
            const bool isRelaxation = true;

            List<uint> eventsFlaggedIDs = complianceSummaryAllTimeRangeMain.FlaggedEventsIDs;

            List<CompliancePrmChartInfo> prmChartList;
            complianceParamNameToPrmData.TryGetValue(complianceStatisticParamSummaryOfMainCompliance.ParamCode, out prmChartList);

            List<Color> colorList = null;
            List<string> msrPrmGroupNameListNone = null;
            float prmChartHighestValOfTwoSeries = 0;
            float prmChartLowestValOfTwoSeries = 0;
            float prmChartNominalVal = 0;
            bool dataTableIndication = false;

            if (prmChartList != null)
            {
                for (int prmChartListIndex = 0; prmChartListIndex < prmChartList.Count; prmChartListIndex++)
                {
                    var infoForChart = complianceStatisticParamSummaryOfMainCompliance.InfoForChartList[prmChartListIndex];
                    if (infoForChart is ChartSummaryInfo)
                    {
                        ChartSummaryInfo chartSummaryInfo = infoForChart as ChartSummaryInfo;
                        switch (chartSummaryInfo.ChartType)
                        {
                            // Regular Line \ Column Chart
                            case ChartTypeEnum.RegularChart:
                                {
                                    if (complianceStatisticParamSummaryOfMainCompliance.IsCompliancePrmHaveChart())
                                    {
                                        ComplianceRegularPrmData complianceRegularPrmData = (ComplianceRegularPrmData)prmChartList[prmChartListIndex];

                                        // Regular charts are drawn only when the chapter did not
                                        // fail.
                                        if (complianceStatisticParamSummaryOfMainCompliance.ComplianceResultType != ComplianceResultEnum.Fail)
                                        {
                                            string preProdName = TranslateOrSetDefault(preTranslationStr + "_Pre_Prod", "Pre-Prod");
                                            string prodName = TranslateOrSetDefault(preTranslationStr + "_Prod", "Prod");

                                            msrPrmsUnit = MsrPrmTranslator.GetMsrPrmUnits(complianceRegularPrmData.MsrPrmSet.First());
                                            bool includeRelaxation = false;
                                            // Relaxation data is included only for unitless
                                            // parameters, that is, when the unit text equals the
                                            // description of UnitsEnum.STD_NONE.
                                            if (msrPrmsUnit == Translator.EnumHelper.Description(UnitsEnum.STD_NONE))
                                            {
                                                includeRelaxation = true;
                                            }

                                            //Build Pre Prod Data Table
                                            FENROBEXResponse resPreProdRelaxationData = GetChartCorrectResponse(complianceStatisticParamSummaryOfMainCompliance, preProdParamNameToPrmData);
                                            Tuple<long, long> preProdTimeRange = complianceStatisticParamSummaryOfMainCompliance.SyncIntervalToComplianceTimeRangeMap.First().Value;
                                            long dataStartTime = preProdTimeRange.Item1;
                                            long dataEndTime = preProdTimeRange.Item2;

                                            DataTable dataTable = BuildDataTable(dataStartTime,
                                                                dataEndTime,
                                                                clientUTCOffset,
                                                                resPreProdRelaxationData,
                                                                complianceRegularPrmData,
                                                                msrPrmsUnit,
                                                                complianceRegularPrmData.MsrPrmSet,
                                                                includeRelaxation,
                                                                eventsFlaggedIDs,
                                                                out colorList,
                                                                out msrPrmGroupNameListNone,
                                                                out prmChartHighestValOfTwoSeries,
                                                                out prmChartLowestValOfTwoSeries,
                                                                out prmChartNominalVal,
                                                                out dataTableIndication,
                                                                false);
                                            // Both charts share the translated title with a space
                                            // and the pre-prod or prod label appended; with the
                                            // default labels, a title 'Voltage' gives 'Voltage
                                            // Pre-Prod' and 'Voltage Prod'.
                                            string chartTitle = TranslateOrSetDefault(preTranslationStr + "_" + chartSummaryInfo.ChartTitleCode, chartSummaryInfo.ChartTitleCode);
                                            string preProdChartTitle = $"{chartTitle} {preProdName}";
                                            string prodChartTitle = $"{chartTitle} {prodName}";

                                            statisticParamReport.AddChart(dataTable, chartSummaryInfo, complianceRegularPrmData, msrPrmGroupNameListNone, colorList,
                                                preProdChartTitle, msrPrmsUnit, prmChartHighestValOfTwoSeries,
                                                prmChartLowestValOfTwoSeries, prmChartNominalVal, false, isRelaxation,
                                                complianceSummaryAllTimeRangeMain.AdditionalReportInfo, this, preTranslationStr, dataTableIndication);

                                            //Build Prod Data Table
                                            dataStartTime = complianceStatisticParamSummaryOfMainCompliance.SecondTimeRangeMap.Item1;
                                            dataEndTime = complianceStatisticParamSummaryOfMainCompliance.SecondTimeRangeMap.Item2;
                                            FENROBEXResponse resProdRelaxationData = GetChartCorrectResponse(complianceStatisticParamSummaryOfMainCompliance, prodParamNameToPrmData);

                                            dataTable = BuildDataTable(dataStartTime,
                                                                dataEndTime,
                                                                clientUTCOffset,
                                                                resProdRelaxationData,
                                                                complianceRegularPrmData,
                                                                msrPrmsUnit,
                                                                complianceRegularPrmData.SecondaryMsrPrmSet,
                                                                includeRelaxation,
                                                                eventsFlaggedIDs,
                                                                out colorList,
                                                                out msrPrmGroupNameListNone,
                                                                out prmChartHighestValOfTwoSeries,
                                                                out prmChartLowestValOfTwoSeries,
                                                                out prmChartNominalVal,
                                                                out dataTableIndication,
                                                                false);
                                            statisticParamReport.AddChart(dataTable, chartSummaryInfo, complianceRegularPrmData, msrPrmGroupNameListNone, colorList,
                                                        prodChartTitle, msrPrmsUnit, prmChartHighestValOfTwoSeries,
                                                        prmChartLowestValOfTwoSeries, prmChartNominalVal, false, isRelaxation,
                                                        complianceSummaryAllTimeRangeMain.AdditionalReportInfo, this, preTranslationStr, dataTableIndication);
                                        }
                                    }

                                    break;
                                }

                            // Harmonics Chart
                            case ChartTypeEnum.PriredorHarmonicChart:
                                if (complianceStatisticParamSummaryOfMainCompliance.IsCompliancePrmHaveChart())
                                {
                                    CompliancePriredorHarmonicPrmData priredorHarmonicPrmData = (CompliancePriredorHarmonicPrmData)prmChartList[prmChartListIndex];

                                    // On failure the harmonic chart is skipped when the first
                                    // harmonic has no rules, or when that harmonic's first rule
                                    // has a NaN HighLimit. continue moves on to the next chart
                                    // index.
                                    if (complianceStatisticParamSummaryOfMainCompliance.ComplianceResultType == ComplianceResultEnum.Fail)
                                    {
                                        if (priredorHarmonicPrmData.HarmonicNumToRuleMap.First().Value == null)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            if (float.IsNaN(priredorHarmonicPrmData.HarmonicNumToRuleMap.First().Value.First().HighLimit))
                                            {
                                                continue;
                                            }
                                        }
                                    }

                                    //Statistic harmonic chart contains per phase data, therefore - series' colors are the same for all series' 
                                    if (0 < complianceStatisticParamSummaryOfMainCompliance.StatisticRulesSummaryList.Count)
                                    {
                                        MeasurementParameterBase firstMsrPrm = complianceStatisticParamSummaryOfMainCompliance.StatisticRulesSummaryList.First().ParamToStatisticRes.First().Key;
                                        NetworkFeederMeasurementParameter networkFeederMsrPrm = firstMsrPrm as NetworkFeederMeasurementParameter;
                                        if (networkFeederMsrPrm != null && networkFeederMsrPrm.Group == Group.Voltage_THD)
                                        {
                                            msrPrmsUnit = "%";
                                        }
                                        else
                                        {
                                            msrPrmsUnit = MsrPrmTranslator.GetMsrPrmUnits(firstMsrPrm);
                                        }
                                        Dictionary<MeasurementParameterBase, StatisticSummary> currStatisticMap = complianceStatisticParamSummaryOfMainCompliance.StatisticRulesSummaryList.First().ParamToStatisticRes;
                                        // The limit line always uses colour index 1, and the
                                        // series colour comes from the first phase parameter found
                                        // by GetSeriesColor.
                                        Color lineColor = CustomStyles.SeriesColorArray[1];
                                        Color seriesColor = GetSeriesColor(currStatisticMap);

                                        string chartTitle = TranslateOrSetDefault(preTranslationStr + "_" + chartSummaryInfo.ChartTitleCode, chartSummaryInfo.ChartTitleCode);
                                        ((PriredorStatisticParamReport)statisticParamReport).AddPriredorHarmonicChart(priredorHarmonicPrmData, lineColor, seriesColor, chartTitle,
                                                                  msrPrmsUnit, isRelaxation, preTranslationStr, this);
                                    }
                                }

                                break;

                            // Static Table
                            case ChartTypeEnum.StaticTable:
                                // A static table with an empty title code gets a null title.
                                string chartTitlee = null;
                                if (!string.IsNullOrEmpty(chartSummaryInfo.ChartTitleCode))
                                    chartTitlee = TranslateOrSetDefault(preTranslationStr + "_" + chartSummaryInfo.ChartTitleCode, chartSummaryInfo.ChartTitleCode);
                                DataTable statisticTblInput = chartSummaryInfo.StaticTable;
                                statisticParamReport.AddStaticTable(statisticTblInput, chartSummaryInfo.StaticTableHeader, chartTitlee, preTranslationStr, this);
                                break;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the colour, at index 0, of the first feeder parameter on L1, L2, L3 or LN.
        /// SeriesColorArray[0] is kept when the map is empty, when no phase matches, or when a
        /// non-feeder parameter comes first, since that ends the scan. The map's enumeration order
        /// decides which parameter counts as first.
        /// </summary>
        private Color GetSeriesColor(Dictionary<MeasurementParameterBase, StatisticSummary> msrPrmToStatisticSummaryMap)
        {
            Color seriesColor = CustomStyles.SeriesColorArray[0];
            foreach (var pair in msrPrmToStatisticSummaryMap)
            {
                NetworkFeederMeasurementParameter networkFeederMeasurementParameter = pair.Key as NetworkFeederMeasurementParameter;
                if (networkFeederMeasurementParameter == null)
                {
                    break;
                }

                if (networkFeederMeasurementParameter.Phase == PhaseMeasurementEnum.L1
                    || networkFeederMeasurementParameter.Phase == PhaseMeasurementEnum.L2
                    || networkFeederMeasurementParameter.Phase == PhaseMeasurementEnum.L3
                    || networkFeederMeasurementParameter.Phase == PhaseMeasurementEnum.LN)
                {
                    seriesColor = SetSeriesColor(pair.Key, 0);
                    break; //take the first msr prm color
                }
            }
            return seriesColor;
        }

        /// <summary>
        /// Builds the measurement requests of one chapter into the given maps, one entry per chart
        /// info in InfoForChartList, all over compliancePrmTimeRange. chartIndex ties each chart
        /// info to the prmChartList entry at the same position. Regular and harmonic charts change
        /// the chapter's own measurement parameter objects (quantity and feeder number), and those
        /// changes remain for later code that reads the same summary.
        /// </summary>
        protected void PrepareComplianceResForDataRequests(string prmCodeToDifferDataRequests, ref Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> timeIntervalToRegularMeasureSetMap,
                                                                ref Dictionary<ComplianceChapterAndChartCode, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> timeIntervalToHarmonicMeasureSetMap,
                                                                ref Dictionary<string, Dictionary<TimeRangeInTicks, HashSet<MeasurementParameterBase>>> timeIntervalToScatterMeasureSetMap,
                                                                ComplianceStatisticParamSummary complianceStatisticParamSummary,
                                                                List<CompliancePrmChartInfo> prmChartList, Tuple<long, long> compliancePrmTimeRange, uint prodFeeder)
        {
            long startTimeTicks = compliancePrmTimeRange.Item1;
            long endTimeTicks = compliancePrmTimeRange.Item2;
            TimeRangeInTicks tempTimeRange = new TimeRangeInTicks(startTimeTicks, endTimeTicks);

            //a single compliance parameter can contain only same type of charts - mixing between Regular and Harmnocis and Scatter is not allowed
            int chartIndex = 0;
            HashSet<MeasurementParameterBase> msrPrmHashSet;
            foreach (UIElementSummaryInfo chartSummaryInfoBase in complianceStatisticParamSummary.InfoForChartList)
            {
                ChartSummaryInfo chartSummaryInfo = (ChartSummaryInfo)chartSummaryInfoBase;
                switch (chartSummaryInfo.ChartType)
                {
                    // Regular Chart 
                    case ChartTypeEnum.RegularChart:
                        {
                            StatisticChartSummaryInfo statisticChartSummaryInfo = chartSummaryInfo as StatisticChartSummaryInfo;
                            ComplianceRegularPrmData complianceRegularPrmData = prmChartList[chartIndex] as ComplianceRegularPrmData;

                            //add secondary msrPrms from msr charts that that was already defined in the ComplianceRules
                            msrPrmHashSet = new HashSet<MeasurementParameterBase>();
                            // Each parameter is set in place to average quantity and to
                            // prodFeeder, then a clone with minimum quantity is added, so the set
                            // holds an Avg and a Min for each one. The clone is taken after the
                            // feeder is set, so both share prodFeeder. The as-cast means every
                            // parameter here must be a NetworkFeederMeasurementParameter.
                            foreach (MeasurementParameterBase prm in statisticChartSummaryInfo.MsrPrmsListA)
                            {
                                prm.Quantity = QuantityEnum.QAVG;
                                NetworkFeederMeasurementParameter currNetworkFrdrMsrPrm = prm as NetworkFeederMeasurementParameter;
                                currNetworkFrdrMsrPrm.FeederNumber = prodFeeder;
                                MeasurementParameterBase prodNetworkFrdrMsrPrm = (MeasurementParameterBase)(prm.Clone());
                                prodNetworkFrdrMsrPrm.Quantity = QuantityEnum.QMIN;

                                msrPrmHashSet.Add(prm);
                                msrPrmHashSet.Add(prodNetworkFrdrMsrPrm);
                            }
                            // This same set object becomes SecondaryMsrPrmSet, which
                            // AddChartsToReport uses for the prod chart. ChangeMsrPrmSync then
                            // adapts it to NUMBER_OF_POINTS_IN_GRAPH before the request is queued.
                            complianceRegularPrmData.SecondaryMsrPrmSet = msrPrmHashSet;

                            ChangeMsrPrmSync(tempTimeRange, NUMBER_OF_POINTS_IN_GRAPH, ref msrPrmHashSet);
                            PrepareMapBeforeBuildRecord(prmCodeToDifferDataRequests, tempTimeRange, msrPrmHashSet, ref timeIntervalToRegularMeasureSetMap);
                        }
                        break;

                    // Harmonics Chart
                    case ChartTypeEnum.HarmonicChart:
                        {
                            // Harmonic requests are keyed by chapter code plus chart title and
                            // carry the min/max type, and their sync interval is not changed here.
                            // Only HarmonicChart matches this case; PriredorHarmonicChart entries
                            // match no case and add no request, though chartIndex still advances.
                            StatisticChartSummaryInfo statisticChartSummaryInfo = chartSummaryInfo as StatisticChartSummaryInfo;
                            msrPrmHashSet = new HashSet<MeasurementParameterBase>();
                            foreach (MeasurementParameterBase prm in statisticChartSummaryInfo.MsrPrmsListA) //add secondary msrPrms from msr charts that that was already defined in the ComplianceRules
                            {
                                prm.Quantity = QuantityEnum.QAVG;
                                NetworkFeederMeasurementParameter currNetworkFrdrMsrPrm = prm as NetworkFeederMeasurementParameter;
                                currNetworkFrdrMsrPrm.FeederNumber = prodFeeder;
                                MeasurementParameterBase prodNetworkFrdrMsrPrm = (MeasurementParameterBase)(prm.Clone());
                                prodNetworkFrdrMsrPrm.Quantity = QuantityEnum.QMIN;

                                msrPrmHashSet.Add(prm);
                                msrPrmHashSet.Add(prodNetworkFrdrMsrPrm);
                            }
                            ComplianceChapterAndChartCode chapterAndChart = new ComplianceChapterAndChartCode(complianceStatisticParamSummary.ParamCode, chartSummaryInfo.ChartTitleCode);
                            chapterAndChart.HarmonicChartMinMaxType = statisticChartSummaryInfo.HarmonicChartMinMaxType;

                            PrepareMapBeforeBuildRecord(chapterAndChart, tempTimeRange, msrPrmHashSet, ref timeIntervalToHarmonicMeasureSetMap);
                            break;
                        }
                    // Scatter Chart
                    case ChartTypeEnum.Scatter:
                        {
                            StatisticChartSummaryInfo statisticChartSummaryInfo = chartSummaryInfo as StatisticChartSummaryInfo;
                            msrPrmHashSet = new HashSet<MeasurementParameterBase>();
                            // A scatter chart needs an X list and a Y parameter with the same sync
                            // interval. Clones are used, so the summary's objects are not changed
                            // here, and a mismatch skips the chart through continue.
                            if (0 < statisticChartSummaryInfo.MsrPrmsListA.Count && statisticChartSummaryInfo.MsrPrmB != null)
                            {
                                var firstByXMsrPrm = ((MeasurementParameterBase)(statisticChartSummaryInfo.MsrPrmsListA.First().Clone()));
                                MeasurementParameterBase secondByYMsrPrm = ((MeasurementParameterBase)(statisticChartSummaryInfo.MsrPrmB.Clone()));
                                if (!secondByYMsrPrm.SyncInterval.Equals(firstByXMsrPrm.SyncInterval))
                                {
                                    continue;
                                }
                                msrPrmHashSet.Add(firstByXMsrPrm);
                                msrPrmHashSet.Add(secondByYMsrPrm);

                                // Scatter data is capped at 100000 points. A range computed at,
                                // say, 150000 points is passed to ChangeMsrPrmSync with 100000 as
                                // the target, while 100000 or fewer is requested as it is.
                                double msrPrmNumOfPoints = tempTimeRange.MsrPrmNumOfPoints(firstByXMsrPrm.SyncInterval.TimeIntervalInSec);
                                if (msrPrmNumOfPoints > 100000)
                                {
                                    ChangeMsrPrmSync(tempTimeRange, 100000, ref msrPrmHashSet);
                                }
                                PrepareMapBeforeBuildRecord(prmCodeToDifferDataRequests, tempTimeRange, msrPrmHashSet, ref timeIntervalToScatterMeasureSetMap);
                            }
                            break;
                        }
                }
                chartIndex++;
            }
        }

        /// <summary>
        /// Sends one GetCompliance request for the pre-prod component with the given configuration
        /// and maps the response status to a task state. A response without an operation record
        /// gives FinishedWithErrors, and a stop request gives Stopped before the status is
        /// examined. Three statuses map to their own codes; every other status counts as
        /// FinishedSuccessfully, and the caller reads the record's Status itself.
        /// </summary>
        protected TaskStateCode RequestComplianceData(Guid preProdComponentPhysicalName, Guid prodComponentPhysicalName,
            ConfigurationParameterAndValueContainer configurationRequest, out OperationResponseRecord responseRecordManyCompliance)
        {
            OperationRequestRecord requestCompliance = new OperationRequestRecord(preProdComponentPhysicalName, OperationType.GetCompliance, configurationRequest);

            FENROBEXRequest getManyComplianceReq = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            getManyComplianceReq.AddRecord(requestCompliance);

            string manyComplianceRequestXML = PQZxmlWriter.WriteMessage(getManyComplianceReq, true);
            FENROBEXResponse managementRequestResults = (FENROBEXResponse)PQZxmlReader.ReadMessage(_xmlRequest(manyComplianceRequestXML));

            responseRecordManyCompliance = managementRequestResults.GetRecord(0) as OperationResponseRecord;

            if (responseRecordManyCompliance == null)
            {
                return TaskStateCode.FinishedWithErrors;
            }
            if (_stopTask)
            {
                return TaskStateCode.Stopped;
            }
            if (responseRecordManyCompliance.Status == PQZStatus.ComputeComplianceTimeOverflow)
            {
                return TaskStateCode.TimeIntresetOverflow;
            }
            if (responseRecordManyCompliance.Status == PQZStatus.NetworkDataNotFound)
            {
                return TaskStateCode.NoInnerNetworkData;
            }
            if (responseRecordManyCompliance.Status == PQZStatus.ComponentSpecFileNotMatcheComponentTopology)
            {
                return TaskStateCode.ComponentSpecFileNotMatchTopology;
            }

            return TaskStateCode.FinishedSuccessfully;
        }

        /// <summary>
        /// Extracts one record's harmonic values for the given parameter set, sorted by
        /// SortHarmonicMsrPrm, together with legend names and colours. The group comes from the
        /// first parameter in the set's enumeration order. Every record must be a BaseDataRecord,
        /// since the result of the as-cast is used directly.
        /// </summary>
        public List<MeasurementParameterAndValues> BuildSortedPriredorHarmonicDataTable(long prmStartTime, long prmEndTime,
                                                                                FENROBEXResponse resComplianceData, HashSet<MeasurementParameterBase> complianceMsrPrmSet, TopologyEnum TopologyEnumType,
                                                                                out List<Color> colorList, out List<string> msrPrmGroupNameList)
        {
            msrPrmGroupNameList = new List<string>();
            BaseDataRecord timedDataRecord;
            MeasurementParameterAndValues msrValuesAndPrmTemp = default(MeasurementParameterAndValues);

            // ToList fixes one enumeration order, so index 0 and the later indexes refer to the
            // same parameters throughout.
            List<MeasurementParameterBase> complianceMsrPrmList = complianceMsrPrmSet.ToList();
            List<MeasurementParameterAndValues> itemList = new List<MeasurementParameterAndValues>();
            colorList = new List<Color>();
            string groupCode = complianceMsrPrmList.First().GetGroupName();
            var complianceMsrPrmCount = complianceMsrPrmSet.Count;

            foreach (FENROBEXRecordBase rec in resComplianceData.GetRecords())
            {
                timedDataRecord = rec as BaseDataRecord;

                //gets only the msrPrm that belongs to the requested msrPrmGroup
                if (timedDataRecord.MeasurementContainer.GetAllMeasurementsParameter().Where(p => p.GetGroupName().Equals(groupCode)).Count() > 0)
                {
                    // Once a record holds the group and the first parameter, whichever other
                    // parameters it also holds are added, and the break ignores all later records.
                    if (timedDataRecord.MeasurementContainer.TryGetValue(complianceMsrPrmList.First(), out msrValuesAndPrmTemp))
                    {
                        itemList.Add(msrValuesAndPrmTemp);
                        for (int msrPrmCount = 1; msrPrmCount < complianceMsrPrmCount; msrPrmCount++)
                        {
                            if (timedDataRecord.MeasurementContainer.TryGetValue(complianceMsrPrmList[msrPrmCount], out msrValuesAndPrmTemp))
                            {
                                itemList.Add(msrValuesAndPrmTemp);
                            }
                        }
                        break;
                    }
                }
            }

            SortHarmonicMsrPrm comparer = new SortHarmonicMsrPrm(); //Sort by Phase/ProOrStat and then harmonic number
            itemList.Sort(comparer);

            //add the msrPrms names for the graph legend - sorted by TopologyEnum
            string currPrmName;
            Color currPrmColor;
            // For the legend, three-phase topologies take indexes 0, 2 and 4. After sorting by
            // harmonic, phase and Min before Avg, these are one entry per phase when each phase
            // has a Min and an Avg. Fewer than five items throws ArgumentOutOfRangeException.
            // Single-phase and delta take index 0 only, and any other topology leaves both lists
            // empty.
            switch (TopologyEnumType)
            {
                case TopologyEnum.Scada_ThreePhaseToGround_SinglePhasePMs:
                case TopologyEnum.Scada_ThreePhaseToGround_ThreePhasePMs:
                    currPrmName = MsrPrmTranslator.GetMsrPrmNameForGraphLegend(itemList[0].MeasurementParameter, false);
                    msrPrmGroupNameList.Add(currPrmName);
                    currPrmColor = SetSeriesColor(itemList[0].MeasurementParameter, 0);
                    colorList.Add(currPrmColor);

                    currPrmName = MsrPrmTranslator.GetMsrPrmNameForGraphLegend(itemList[2].MeasurementParameter, false);
                    msrPrmGroupNameList.Add(currPrmName);
                    currPrmColor = SetSeriesColor(itemList[2].MeasurementParameter, 1);
                    colorList.Add(currPrmColor);

                    currPrmName = MsrPrmTranslator.GetMsrPrmNameForGraphLegend(itemList[4].MeasurementParameter, false);
                    msrPrmGroupNameList.Add(currPrmName);
                    currPrmColor = SetSeriesColor(itemList[4].MeasurementParameter, 2);
                    colorList.Add(currPrmColor);
                    break;

                case TopologyEnum.Scada_SinglePhaseToGround_SinglePhasePMs:
                case TopologyEnum.EmphasysReport_Delta_ThreePhasePMs:
                    currPrmName = MsrPrmTranslator.GetMsrPrmNameForGraphLegend(itemList[0].MeasurementParameter, false);
                    msrPrmGroupNameList.Add(currPrmName);
                    currPrmColor = SetSeriesColor(itemList[0].MeasurementParameter, 0);
                    colorList.Add(currPrmColor);
                    break;
            }

            return itemList;
        }

        /// <summary>
        /// Gets one summary covering all sub-periods, from the first summary's start to the last
        /// one's end. It rewrites STD_TIME_RANGE_START and STD_TIME_RANGE_END in the caller's
        /// configurationRequest in place, sends a GetManyCompliance request and reports
        /// calcSingleCompliancePercent. Only an OK response replaces
        /// complianceSummaryAllTimeRangeMain; any other status leaves it as it was passed in.
        /// </summary>
        protected override void GetMainComplianceForLongEvaluationPeriod(
            ConfigurationParameterAndValueContainer configurationRequest, Guid componentPhysicalName,
            double singleCompProgressOutOfTotal, double calcSingleCompliancePercent,
            List<ComplianceSummary> complianceSummaryAllTimeRangeList,
            ref ComplianceSummary complianceSummaryAllTimeRangeMain)
        {

            var startTime = complianceSummaryAllTimeRangeList.First().StartComplianceTime;
            var endTime = complianceSummaryAllTimeRangeList.Last().EndComplianceTime;
            ConfigurationParameterAndValue configurationRequestStart = default(ConfigurationParameterAndValue);

            StandardConfiguration configurationStartTime = new StandardConfiguration(StandardConfigurationEnum.STD_TIME_RANGE_START, FENROBEXType.PQZTIME);
            // Removing before adding keeps a single start entry in the container. The key given to
            // Remove is a new configuration built from the same enum and type.
            configurationRequest.Remove(configurationStartTime);
            FENROBEXValue<PQZDateTime> startDateTQSValue = new FENROBEXValue<PQZDateTime>(startTime, FENROBEXType.PQZTIME);
            configurationRequestStart = new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_TIME_RANGE_START, startDateTQSValue);
            configurationRequest.Add(configurationRequestStart);


            StandardConfiguration configurationEndTime = new StandardConfiguration(StandardConfigurationEnum.STD_TIME_RANGE_END, FENROBEXType.PQZTIME);
            configurationRequest.Remove(configurationEndTime);
            FENROBEXValue<PQZDateTime> endDateTQSValue = new FENROBEXValue<PQZDateTime>(endTime, FENROBEXType.PQZTIME);
            configurationRequestStart = new ConfigurationParameterAndValue(StandardConfigurationEnum.STD_TIME_RANGE_END, endDateTQSValue);
            configurationRequest.Add(configurationRequestStart);

            OperationRequestRecord requestCompliance = new OperationRequestRecord(componentPhysicalName, OperationType.GetManyCompliance, configurationRequest);

            FENROBEXRequest getManyComplianceReq = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            getManyComplianceReq.AddRecord(requestCompliance);

            string manyComplianceRequestXML = PQZxmlWriter.WriteMessage(getManyComplianceReq, true);
            FENROBEXResponse managementRequestResults = (FENROBEXResponse)PQZxmlReader.ReadMessage(_xmlRequest(manyComplianceRequestXML));

            HanldeEngineProgressChange(new double[] { singleCompProgressOutOfTotal, calcSingleCompliancePercent });
            OperationResponseRecord compResponseRecordOneComplianceMainPeriod = managementRequestResults.GetRecord(0) as OperationResponseRecord;

            //handle the case where there is result
            if (compResponseRecordOneComplianceMainPeriod.Status == PQZStatus.OK)
            {
                // Only the first summary string of the response is parsed; since the request spans
                // the whole period, it becomes the main summary.
                string result = compResponseRecordOneComplianceMainPeriod.OperationConfigurationResult.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.STD_COMPLIANCE_STATE_SUMMARY_RESULT).First();

                complianceSummaryAllTimeRangeMain = PowerQualityUtility.ParseComplianceFullSummaryString(result);
            }
        }

        #endregion
        #region Abstract functions

        /// <summary>
        /// Creates the master report type for this task, in portrait unless asked otherwise; 40 is
        /// passed through to the constructor unchanged.
        /// </summary>
        protected override MasterReportBase BuildMasterReport(bool reportInLandscape = false)
        {
            return new PriredorMasterReport(CustomStyles.ControlStyleContainer.Values, 40, reportInLandscape);
        }

        /// <summary>
        /// HandleStatisticPrm casts this result to PriredorStatisticParamReport, and
        /// AddChartsToReport does the same for harmonic charts, so this factory must keep returning
        /// that type.
        /// </summary>
        protected override StatisticParamReportBase BuildStatisticSubReport()
        {
            return new PriredorStatisticParamReport(CustomStyles.ControlStyleContainer.Values, 40);
        }

        /// <summary>
        /// Returns null, and HandleEventsPrms below is empty: this task builds no event chapters.
        /// </summary>
        protected override EventParamReportBase BuildEventSubReport()
        {
            return null;
        }

        protected override MasterReportBase AddVendorPicture(ComplianceSummary complianceSummaryAllTimeRangeMain,
                                                             string taskDirectoryPath, string userImageURL, bool reportInLandscape = false)
        {
            return (HandleMasterPrmCommonVendorPicture(complianceSummaryAllTimeRangeMain, taskDirectoryPath, userImageURL, reportInLandscape));
        }

        /// <summary>
        /// This overload adds the task's own translation prefix. It is the one BuildPriredorReport
        /// calls.
        /// </summary>
        protected StatisticParamReportBase HandleStatisticPrm(PQZTimeSpan clientUTCOffset, ComplianceSummary complianceSummaryAllTimeRangeMain, List<ComplianceSummary> complianceSummaryAllTimeRangeList,
            Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToRegularPrmData, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> preProdResComplianceData,
            Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> prodResComplianceData, int complianceChapterNum)
        {
            return HandleStatisticPrm(clientUTCOffset, complianceSummaryAllTimeRangeMain, complianceSummaryAllTimeRangeList, complianceParamNameToRegularPrmData,
                                      preProdResComplianceData, prodResComplianceData, complianceChapterNum, _preTranslationStr);
        }

        protected override void HandleEventsPrms(Guid compGuid, ComplianceSummary complianceSummary, PQZTimeSpan clientUTCOffset, MasterReportBase masterReport,
            List<ComplianceBaseParamSummary> complianceEventParamSummaryList)
        {
        }

        /// <summary>
        /// The base overload returns null here; BuildPriredorReport calls the seven-argument
        /// overload, which takes no component GUID.
        /// </summary>
        protected override StatisticParamReportBase HandleStatisticPrm(PQZTimeSpan clientUTCOffset, Guid componentPhysicalName, ComplianceSummary complianceSummaryAllTimeRangeMain, List<ComplianceSummary> complianceSummaryAllTimeRangeList,
            Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToRegularPrmData, Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndChartToResData,
            Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndStatisticChartToResData, FENROBEXResponse resComplianceScatterData, int complianceChapterNum)
        {
            return null;
        }

        /// <summary>
        /// Fixed version string written into the report header and passed to the notification
        /// builder.
        /// </summary>
        protected override string GetReportVersion()
        {
            return "1.0.0.14";
        }
        #endregion

        /// <summary>
        /// The report name is the same text as the compliance directory constant.
        /// </summary>
        public override string ReportName
        {
            get { return COMPLIANCE_DIRECTORY; }
        }

        /// <summary>
        /// Orders harmonic samples by harmonic number, then feeder parameters before channel
        /// parameters, then by phase or channel number, and last Min before Avg.
        /// BuildSortedPriredorHarmonicDataTable picks legend entries at fixed indexes 0, 2 and 4 of
        /// the sorted list, so a change to this order changes which parameters name and colour the
        /// legend.
        /// </summary>
        public class SortHarmonicMsrPrm : IComparer<MeasurementParameterAndValues>
        {
            public int Compare(MeasurementParameterAndValues first, MeasurementParameterAndValues second)
            {
                if (first.MeasurementParameter.HarmonicNum > second.MeasurementParameter.HarmonicNum)
                {
                    return 1;
                }
                if (first.MeasurementParameter.HarmonicNum < second.MeasurementParameter.HarmonicNum)
                {
                    return -1;
                }

                // Phases are compared by the numeric order of their PhaseMeasurementEnum values.
                if (first.MeasurementParameter is NetworkFeederMeasurementParameter && second.MeasurementParameter is NetworkFeederMeasurementParameter)
                {
                    NetworkFeederMeasurementParameter firstFeederPrm = first.MeasurementParameter as NetworkFeederMeasurementParameter;
                    NetworkFeederMeasurementParameter secondFeederPrm = second.MeasurementParameter as NetworkFeederMeasurementParameter;
                    if (firstFeederPrm.Phase > secondFeederPrm.Phase)
                    {
                        return 1;
                    }
                    if (firstFeederPrm.Phase < secondFeederPrm.Phase)
                    {
                        return -1;
                    }
                    return CompareQuantity(first, second);
                }
                if (first.MeasurementParameter is NetworkFeederMeasurementParameter)
                {
                    return -1;
                }
                if (second.MeasurementParameter is NetworkFeederMeasurementParameter)
                {
                    return 1;
                }

                // Any pair that reaches this point has no feeder parameter. Both must then be
                // ChannelMeasurementParameter, or the null result of the as-cast throws on
                // ChannelNumber.
                ChannelMeasurementParameter firstChannelPrm = first.MeasurementParameter as ChannelMeasurementParameter;
                ChannelMeasurementParameter secondChannelPrm = second.MeasurementParameter as ChannelMeasurementParameter;
                if (firstChannelPrm.ChannelNumber > secondChannelPrm.ChannelNumber)
                {
                    return 1;
                }
                if (firstChannelPrm.ChannelNumber < secondChannelPrm.ChannelNumber)
                {
                    return -1;
                }
                return CompareQuantity(first, second);
            }

            /// <summary>
            /// Min sorts before Avg; every other pair, such as equal quantities, returns 0.
            /// List.Sort is unstable, so tied items may come out in any order.
            /// </summary>
            private static int CompareQuantity(MeasurementParameterAndValues first, MeasurementParameterAndValues second)
            {
                if (first.MeasurementParameter.Quantity == QuantityEnum.QAVG && second.MeasurementParameter.Quantity == QuantityEnum.QMIN)
                {
                    return 1;
                }
                if (first.MeasurementParameter.Quantity == QuantityEnum.QMIN && second.MeasurementParameter.Quantity == QuantityEnum.QAVG)
                {
                    return -1;
                }
                return 0;
            }
        }
    }
}

/*
 * Computes the distance to a line fault from recorded waveforms and exports the result as PDF
 * reports. Run parses the task configuration into a FaultDataContainer through TryParse, then
 * calls RunReport once per event, or window after window over the period. RunReport fetches
 * samples for one or both line ends with GetRawData and finds fault events with FindFault, with
 * MergeEvents pairing the two ends. It then runs the engine from CreateFaultEngine and writes the
 * report through CreateOutput. Fields carry shared state: _outputs collects report files,
 * _taskState is republished through TaskStateChanged, _stopTask is polled for cancellation, and
 * numberOfSamplesPerCalc is fixed by the first fetch.
 */
using DevExpress.XtraReports.UI;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.AddOn.Views.Tasks.Events;
using FENROBEX.CommonReport;
using FENROBEX.CommonReport.Output;
using FENROBEX.CommonUI.ParameterColorManager;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks.ExportDataTask;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.Data.Triggers;
using FENROBEX.Data.Triggers.Event;
using FENROBEX.Tasks.ExportFaultLocationCommon.Algorithm;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using FENROBEX.Tasks.ExportFaultLocationCommon.Utils;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Threading.Tasks;

namespace FENROBEX.Tasks.FaultLocationTasks
{
    public partial class FaultLocationTask : BaseTask, ITask, IDisposable
    {
        #region Members

        /// <summary>
        /// Raised by HandleEngineStateChange, HandleCancelled and HanldeEngineProgressChange, with
        /// the same args object each time. The args wrap _taskState, so a handler reads whatever
        /// state code, description and progress were set just before the raise.
        /// </summary>
        public event EventHandler<TaskStateChangendArgs> TaskStateChanged;

        /// <summary>
        /// The one mutable state record for this task. Run and RunReport write StateCode,
        /// Description, Progress, the email and SMS messages, and AdditionalData into it. Each
        /// state event publishes it as it stands at that moment.
        /// </summary>
        private PQReportTaskState _taskState;

        /// <summary>
        /// Built once in the constructor around _taskState and reused for every raise of
        /// TaskStateChanged.
        /// </summary>
        private TaskStateChangendArgs _taskStateChangeEventArgs;

        /// <summary>
        /// Every report produced by this instance, fault reports and error reports alike, in
        /// creation order. GetOutput hands out this list itself. RunReport also reads its Count:
        /// once a report exists, a later window with no fault ends the scan quietly instead of as
        /// an error.
        /// </summary>
        private List<PQReportOutput> _outputs;

        private Guid _taskID;

        private string _preTranslationStr;

        /// <summary>
        /// Percent defaults that the constructor copies into _sagThreashold and _swellThreashold.
        /// The swell value, 5, replaces the field initializer of 20.
        /// </summary>
        private const double DEFAULT_THREASHOLD_FOR_SAG_IN_PERCENT = 20;
        private const double DEFAULT_THREASHOLD_FOR_SWELL_IN_PERCENT = 5;
        /// <summary>
        /// Name of the default message resource inside LOCAL_ASSEMBLY_NAME. Both constants reach
        /// the base class through the two overrides below, and GetLanguageDirectories reuses them
        /// to build the message paths.
        /// </summary>
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.FaultLocationMessages.Messages.FaultLocation.xml";
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.FaultLocationMessages.dll";
        /// <summary>
        /// Both strings go into the email and SMS notification text that RunReport builds after
        /// each report.
        /// </summary>
        private const string TASK_TYPE = "Fault location";
        private const string TASK_GROUP = "Report";

        /// <summary>
        /// The symmetrical-component operator a = 1∠120°, about -0.5 + 0.866j. GetRawData
        /// multiplies phase phasors by it to form the positive- and negative-sequence values.
        /// </summary>
        private static Complex a_coeff = new Complex(Math.Cos(2 * Math.PI / 3), Math.Sin(2 * Math.PI / 3));
        /// <summary>
        /// a² = 1∠240°, about -0.5 - 0.866j, which is the conjugate of a_coeff.
        /// </summary>
        private static Complex a_sqr_coeef = new Complex(Math.Cos(4 * Math.PI / 3), Math.Sin(4 * Math.PI / 3));

        /// <summary>
        /// GetRawData refuses report windows longer than this with RawdataRangeTooLong, before any
        /// request is sent.
        /// </summary>
        static PQZTimeSpan MAX_REPORT_DURATION = PQZTimeSpan.FromSeconds(60.0);

        /// <summary>
        /// Length of each chunk GetRawData requests. The fetch starts 200 ms before the report
        /// start, so a full 60 s window needs two chunks: 60 s, then the last 0.2 s.
        /// </summary>
        static PQZTimeSpan MAX_RAW_REQUEST_DURATION = PQZTimeSpan.FromSeconds(60.0);

        /// <summary>
        /// Static and mutable, so one value is shared by every task instance. It is the margin in
        /// GetCurrentFaultThreshold and in FindFault's user-nominal override: a nominal of 200
        /// gives a threshold of 230.
        /// </summary>
        static double CurrentFaultThresholdPercentage = 15;

        /// <summary>
        /// Percent margin above prefault or nominal current. The constructor replaces the
        /// initializer 20 with 5. FindLimitsBasedOnPreviousValues and FindStartTime divide it by
        /// 100, so a prefault magnitude of 200 gives 210. FindSuspectedArea uses it as a plain
        /// factor.
        /// </summary>
        private float _swellThreashold = 20;
        /// <summary>
        /// Set to 20 by the constructor from DEFAULT_THREASHOLD_FOR_SAG_IN_PERCENT.
        /// </summary>
        private float _sagThreashold;

        /// <summary>
        /// -1 means the samples per cycle are not yet known. GetRawData sets it from the first
        /// chunk it processes and uses it as the window step from then on, across every later
        /// RunReport call on this instance.
        /// </summary>
        private int numberOfSamplesPerCalc = -1;
        /// <summary>
        /// One value with several roles. CalculateIprev compares against it to choose the
        /// four-cycle averaging mode, and GetRawData divides the window by it.
        /// FindStableAreaStandardDeviation trims this many cycles from each end. FindSuspectedArea
        /// uses it as minutes, and IsFaultFinished as a one-sample look-ahead.
        /// </summary>
        private const int WINDOWOFFSET = 1;

        private int EVENT_MARGIN_MS = 200;
        private int EVENT_BASE_DURATION_MS = 500;
        private const int MIN_STABILITY_AREA_DURATION = 4;
        /// <summary>
        /// Number of fetch attempts per line end in RunReport, with WAIT_FOR_DATA_IN_ML between
        /// attempts.
        /// </summary>
        private const int REATEMPT = 60;
        /// <summary>
        /// In milliseconds. Run waits this long once before fetching data for a non-SCADA event,
        /// and RunReport sleeps this long between failed fetch attempts.
        /// </summary>
        private const int WAIT_FOR_DATA_IN_ML = 2000;

        /// <summary>
        /// InitNominalsAndThresholds copies these into every WaveformDataObject as the current,
        /// phase-voltage and voltage-difference limits. How they are applied is left to
        /// WaveformDataObject.
        /// </summary>
        private double CURRENT_FAULT_LIMIT = 15;
        private double VOLTAGE_PHASE_FAULT_LIMIT = -5;
        private double VOLTAGE_DIFF_FAULT_LIMIT = -1;

        /// <summary>
        /// CreateOutput and CreateErrorOutput replace each of these characters with '_' in report
        /// file names. They are the characters Windows does not allow in a file name. The
        /// apostrophe is stripped separately.
        /// </summary>
        protected readonly List<char> _specialCharNotAllowed = new List<char>() { '\\', '/', ':', '*', '?', '\"', '<', '>', '|' };

        #endregion

        #region private functions

        /// <summary>
        /// Fills a FaultDataContainer from the task configuration and completes it with topology,
        /// frequency and line name read from the server. Lookups run in a fixed order, and the
        /// first missing or unparsable required value returns false. The algorithm type decides
        /// which measurement points and impedances are required. Any exception, including one from
        /// a server helper, also returns false with the exception text and is logged.
        /// </summary>
        bool TryParse(ConfigurationParameterAndValueContainer taskConfiguration, out FaultDataContainer dataContainer, out string errorMessage)
        {
            // The container is created before the try, so even a failed parse hands Run a partly
            // filled object. Run names the error PDF from its ReportStartTime and places it in its
            // OutputDirectory.
            dataContainer = new FaultDataContainer() { };
            errorMessage = string.Empty;
            // Only the catch sets res to false. Every validation failure returns false at once,
            // with errorMessage set except on the input-mode paths.
            bool res = true;

            try
            {
                #region Base XML params

                // Optional. When present, it initializes the shared ParameterColorManager
                // singleton from the XML string.
                if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.Color, out string colorXml))
                {
                    ParameterColorManager.Instance.InitByXmlString(colorXml);
                }

                SetPrecision(taskConfiguration);

                string language = string.Empty;
                // A missing language leaves the string empty. InitializeLanguageManager still
                // installs a translation provider, so messages translated later in this run come
                // from whatever that provider loads.
                taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_LANGUAGE, out language);
                InitializeLanguageManager(_taskName, language);

                // All PDFs of this run, fault reports and error reports alike, are written into
                // this directory.
                dataContainer.OutputDirectory = SetOutputDirectory(taskConfiguration);

                // The trigger object serves both the event-name lookup and the start and end times
                // below.
                var trigger = GetTaskTriggerFromConfigurations(taskConfiguration);

                TaskTriggerType triggerType = (TaskTriggerType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE);
                dataContainer.TriggerType = triggerType;

                if (triggerType == TaskTriggerType.EventTrigger)
                {
                    if (trigger is FENROBEXEventTrigger eTrigger)
                    {
                        // The event name is looked up only when the trigger lists selected events
                        // and the configuration holds both an EventID and the component XML.
                        if (eTrigger != null && eTrigger.SelectedEvents != null && eTrigger.SelectedEvents.Count > 0
                            && taskConfiguration.TryGetConfigurationValue<long>(StandardConfigurationEnum.EventID, out long eventID)
                            && taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS, out string componentsTagsXml))
                        {
                            // The first selected component is taken as the event source. Its Guid
                            // and the EventID then select the event whose description becomes the
                            // name.
                            Guid eventSourceGuid = TaskXMLUtility.ReadTaskComponentsAndTags(componentsTagsXml).SelectedComponents.First().SelectedCompID;
                            dataContainer.TriggeredEventName = GetEventNameFromSupportedEvents(eventSourceGuid, eventID);
                        }
                    }
                }

                // These are the period limits from the trigger. Run later replaces them with the
                // event window on the event path, and moves the start forward during the repeated
                // scan.
                ReadStartEndTimeFromTriggerConfigurations(triggerType, taskConfiguration, trigger, out long startTime, out long endTime);

                dataContainer.ReportStartTime = new PQZDateTime(startTime);
                dataContainer.ReportEndTime = new PQZDateTime(endTime);

                // Besides returning the client time offset, SetCultureData installs the global
                // date and time format provider.
                dataContainer.ClientOffset = SetCultureData(taskConfiguration, dataContainer.ReportStartTime);

                #endregion

                #region Task map configuration

                // The algorithm code is required and decides which of the blocks below apply.
                if (!taskConfiguration.TryGetConfigurationValue<byte>(new CustomConfiguration("FAULT_LOCATION_ALGORITHM_CODE_ID", FENROBEXType.UINT1), out byte methodCode))
                {
                    errorMessage = "Input parsing:The method is not selected";
                    return false;
                }

                float nominal = float.NaN;
                // The nominal line current is read here as REAL4 and again below as REAL8 under
                // the same key, and whichever lookup succeeds last sets CurrentNominal. When
                // neither succeeds, CurrentNominal is not set here, and DefineCurrentNominal later
                // fetches per-phase nominals from the server instead.
                if (taskConfiguration.TryGetConfigurationValue<float>(new CustomConfiguration("FAULT_LOCATION_LINE_CURRENT_NOMINAL", FENROBEXType.REAL4), out nominal))
                    dataContainer.CurrentNominal = nominal;

                // A code outside the handled values passes both switches here unchanged. RunReport
                // rejects it with NotSupportedException.
                dataContainer.AlgorithType = (AlgorithmType)methodCode;

                switch (dataContainer.AlgorithType)
                {
                    // The one-ended methods need a single measurement point: a component Guid
                    // given as a string, and a feeder number.
                    case AlgorithmType.TakagiOneEnd:
                    case AlgorithmType.TakagiOnceEndWithAngleCorrection:
                    case AlgorithmType.Simple:
                    case AlgorithmType.OneEndedSI:
                        {
                            if (!taskConfiguration.TryGetConfigurationValue<string>(new CustomConfiguration("FAULT_LOCATION_S1_COMPONENT_ID", FENROBEXType.STRING), out string componentSection))
                            {
                                errorMessage = "Input parsing:Failed to find components";
                                return false;
                            }

                            if (!Guid.TryParse(componentSection, out var guid))
                            {
                                errorMessage = $"Input parsing:Failed to parse comonent ID: {guid}";
                                return false;
                            }

                            dataContainer.SourceMeasurementPoint.ID = guid;

                            if (!taskConfiguration.TryGetConfigurationValue<uint>(new CustomConfiguration("FAULT_LOCATION_S1_COMPONEN_FEEDER_ID", FENROBEXType.UINT4), out uint feeder1))
                            {
                                errorMessage = $"Input parsing:Failed to find feeder";
                                return false;
                            }

                            // The feeder selects the channels in every later waveform, RMS and
                            // configuration request for this point.
                            dataContainer.SourceMeasurementPoint.Feeder = feeder1;

                            break;
                        }
                    // The two-ended methods read both points in
                    // ParseUtils.ParseDualMeasurementPoints. It gets errorMessage by ref so it can
                    // set the reason.
                    case AlgorithmType.TwoEndedSimple:
                    case AlgorithmType.TwoEndedNegativeSequenceImpedance:
                        {
                            if (!ParseUtils.ParseDualMeasurementPoints(taskConfiguration, dataContainer, ref errorMessage))
                                return false;

                            break;
                        }
                }

                // Line_Length is required. It becomes the length of section 0 and is the factor
                // that turns per-unit distances into the lengths written to events and to
                // AdditionalData.
                if (!taskConfiguration.TryGetConfigurationValue<double>(new CustomConfiguration("FAULT_LOCATION_LINE_LENGTH_ID", FENROBEXType.REAL8), out var length))
                {
                    errorMessage = "Input parsing:The method is not selected";
                    return false;
                }

                dataContainer.Line_Length = length;

                if (taskConfiguration.TryGetConfigurationValue<double>(new CustomConfiguration("FAULT_LOCATION_LINE_CURRENT_NOMINAL", FENROBEXType.REAL8), out var currentN))
                    dataContainer.CurrentNominal = currentN;

                if (!taskConfiguration.TryGetConfigurationValue<byte>(new CustomConfiguration("FAULT_LOCATION_FAULT_TYPE_ID", FENROBEXType.UINT1), out var faultType))
                    dataContainer.FaultType = FaultType.None;

                // This cast runs even when the lookup fails, so a missing value becomes
                // (FaultType)0 rather than None.
                dataContainer.FaultType = (FaultType)faultType;

                // This path reports through SetInvalidinputResult and leaves errorMessage empty.
                if (!taskConfiguration.TryGetConfigurationValue(new CustomConfiguration("FAULT_LOCATION_INPUT_MODE", FENROBEXType.UINT1), out byte inputTypeC))
                {
                    SetInvalidinputResult("FAULT_LOCATION_INPUT_MODE");
                    return false;
                }

                FaultLocationInputMode inputModeC = (FaultLocationInputMode)inputTypeC;

                // Section 0 takes this mode directly. The extra sections below start as new
                // Impedance objects, and their parse receives a suffixed INPUT_MODE code instead.
                dataContainer.LineImpedances[0].InputMethod = inputModeC;

                int numberOfSections = 1;

                // A failed lookup can overwrite numberOfSections, so it is reset to 1.
                if (!taskConfiguration.TryGetConfigurationValue(new CustomConfiguration("FAULT_LOCATION_NUMBER_OF_LINE_SECTIONS", FENROBEXType.INT4), out numberOfSections))
                    numberOfSections = 1;

                bool zParseRes = false;

                // Section 0 is parsed from the unsuffixed impedance codes. A failure here ends the
                // parse before any extra section is read.
                zParseRes = ParseUtils.Parse_R1R0X1X0_Configurations(R_X_ParametersCodes.LineImpedance, taskConfiguration, dataContainer.LineImpedances[0]);

                if (!zParseRes)
                {
                    errorMessage = "Input parsing:Failed to parse line inpedance";
                    return false;
                }

                dataContainer.LineImpedances[0].SectionLength = dataContainer.Line_Length;

                // Sections are appended in index order, 1 to n-1, after section 0. FindFaultIndex
                // sums their Z1 in list order to form section boundaries, so this order stands for
                // the order along the line.
                if (numberOfSections > 1)
                {
                    R_X_ParametersCodes codes = R_X_ParametersCodes.LineImpedance;
                    for (int i = 1; i < numberOfSections; i++)
                    {
                        // Extra sections use the base codes with the suffix "_i". Section 0 uses
                        // the unsuffixed codes and the whole Line_Length.
                        R_X_ParametersCodes currentCodes = new R_X_ParametersCodes(string.Format("{0}_{1}", codes.INPUT_MODE, i),
                                                            string.Format("{0}_{1}", codes.R1_CODE, i),
                                                            string.Format("{0}_{1}", codes.R0_CODE, i),
                                                            string.Format("{0}_{1}", codes.X1_CODE, i),
                                                            string.Format("{0}_{1}", codes.X0_CODE, i));

                        Impedance impedance = new Impedance();
                        if (ParseUtils.Parse_R1R0X1X0_Configurations(currentCodes, taskConfiguration, impedance))
                        {
                            // For example, section 2 reads its length from
                            // "FAULT_LOCATION_LINE_LENGTH_ID_2". Every extra section must have
                            // one, or the parse fails.
                            CustomConfiguration sectionLenghtCodeI = new CustomConfiguration(string.Format("{0}_{1}", "FAULT_LOCATION_LINE_LENGTH_ID", i), FENROBEXType.REAL8);

                            if (!taskConfiguration.TryGetConfigurationValue<double>(sectionLenghtCodeI, out double thL))
                            {
                                errorMessage = "Input parsing:Failed to parse section  length";
                                return false;
                            }

                            impedance.SectionLength = thL;

                            dataContainer.LineImpedances.Add(impedance);
                        }
                        else
                        {
                            errorMessage = "Input parsing:Failed to parse line inpedance";
                            return false;
                        }
                    }
                }

                if (!zParseRes)
                {
                    errorMessage = "Input parsing:Failed to parse line inpedance";
                    return false;
                }

                // Source (S) and remote (R) impedances are read next. The required set depends on
                // the algorithm.
                switch (dataContainer.AlgorithType)
                {
                    case AlgorithmType.Simple:
                    case AlgorithmType.TakagiOneEnd:
                    case AlgorithmType.TwoEndedSimple:
                        {
                            // For these three types, the R impedance is parsed only after the S
                            // parse succeeds. Both keep the input method they were created with.
                            zParseRes = ParseUtils.Parse_R1R0X1X0_Configurations(R_X_ParametersCodes.SImpedance, taskConfiguration, dataContainer.SImpedance);

                            if (zParseRes)
                            {
                                zParseRes = ParseUtils.Parse_R1R0X1X0_Configurations(R_X_ParametersCodes.RImpedance, taskConfiguration, dataContainer.RImpedance);
                            }

                            break;
                        }
                    // These cases read the same FAULT_LOCATION_INPUT_MODE key as the line and set
                    // it on the S impedance only. The R impedance keeps the input method it was
                    // created with.
                    case AlgorithmType.OneEndedSI:
                    case AlgorithmType.TwoEndedNegativeSequenceImpedance:
                        {
                            if (!taskConfiguration.TryGetConfigurationValue(new CustomConfiguration("FAULT_LOCATION_INPUT_MODE", FENROBEXType.UINT1), out byte inputType1))
                            {
                                SetInvalidinputResult("FAULT_LOCATION_INPUT_MODE");
                                return false;
                            }

                            var inputMode1 = (FaultLocationInputMode)inputType1;

                            dataContainer.SImpedance.InputMethod = inputMode1;

                            zParseRes = ParseUtils.Parse_R1R0X1X0_Configurations(R_X_ParametersCodes.SImpedance, taskConfiguration, dataContainer.SImpedance);
                            if (!zParseRes)
                            {
                                errorMessage = "Input parsing:Failed to parse s1 inpedance";
                                return false;
                            }

                            zParseRes = ParseUtils.Parse_R1R0X1X0_Configurations(R_X_ParametersCodes.RImpedance, taskConfiguration, dataContainer.RImpedance);
                            if (!zParseRes)
                            {
                                errorMessage = "Input parsing:Failed to parse s2 inpedance";
                                return false;
                            }

                            break;
                        }
                    // Same as the previous case, plus a required correction factor stored in
                    // LocationCorrection.
                    case AlgorithmType.TakagiOnceEndWithAngleCorrection:
                        {
                            double correctionFactor = double.NaN;

                            if (!taskConfiguration.TryGetConfigurationValue<double>(new CustomConfiguration("FAULT_LOCATION_LOCAL_CORRECTION", FENROBEXType.REAL8), out correctionFactor))
                            {
                                errorMessage = "Input parsing:Failed to parse correction factor";
                                return false;
                            }

                            dataContainer.LocationCorrection = correctionFactor;

                            if (!taskConfiguration.TryGetConfigurationValue(new CustomConfiguration("FAULT_LOCATION_INPUT_MODE", FENROBEXType.UINT1), out byte inputType1))
                            {
                                SetInvalidinputResult("FAULT_LOCATION_INPUT_MODE");
                                return false;
                            }

                            var inputMode1 = (FaultLocationInputMode)inputType1;

                            dataContainer.SImpedance.InputMethod = inputMode1;

                            zParseRes = ParseUtils.Parse_R1R0X1X0_Configurations(R_X_ParametersCodes.SImpedance, taskConfiguration, dataContainer.SImpedance);
                            if (!zParseRes)
                            {
                                errorMessage = "Input parsing:Failed to parse s1 inpedance";
                                return false;
                            }

                            zParseRes = ParseUtils.Parse_R1R0X1X0_Configurations(R_X_ParametersCodes.RImpedance, taskConfiguration, dataContainer.RImpedance);
                            if (!zParseRes)
                            {
                                errorMessage = "Input parsing:Failed to parse s2 inpedance";
                                return false;
                            }

                            break;
                        }
                }

                // Topology is read once, for the S point's feeder, and copied to both ends.
                // GetTopology reports OK with Isolated when the feeder has no entry, so only a
                // server error record fails here.
                var topologyData = GetTopology(dataContainer.ReportStartTime, dataContainer.ReportEndTime, dataContainer.SourceMeasurementPoint);
                if (topologyData.Item1 != PQZStatus.OK)
                {
                    errorMessage = "Input parsing:Failed to find topology";
                    return false;
                }

                dataContainer.SourceMeasurementPoint.Topology = topologyData.Item2;
                dataContainer.RMeasurementPoint.Topology = topologyData.Item2;

                // Frequency comes from the S point's configuration over the report period.
                // GetRawData needs it to count samples per cycle.
                Tuple<double, PQZStatus> freqData = GetFrequency(dataContainer.SourceMeasurementPoint, dataContainer.ReportStartTime, dataContainer.ReportEndTime);

                if (freqData.Item2 != PQZStatus.OK)
                {
                    errorMessage = "Failed to find frequency";
                    return false;
                }

                // The line name is empty when the server answers with an error record.
                dataContainer.LineName = GetLineName(dataContainer.SourceMeasurementPoint);
                dataContainer.Frequency = freqData.Item1;
                #endregion
            }
            catch (Exception ex)
            {
                res = false;
                errorMessage = ex.Message;
                UILoggerUtils.LogError("Fault location error: " + errorMessage);
            }

            return res;
        }

        /// <summary>
        /// Reads the component's LineName configuration with a single instant-configuration
        /// request. An error record gives an empty name, and so does a record of any other type.
        /// </summary>
        private string GetLineName(MeasurementPointBaseInfo measPoint)
        {
            List<ConfigurationParameterBase> parameters = new List<ConfigurationParameterBase>() { new CustomConfiguration("LineName", FENROBEXType.STRING) };

            FENROBEXRequest request = new FENROBEXRequest();
            string lineName = string.Empty;

            // The request holds a single record asking for the LineName parameter only.
            GetInstantConfigurationRecord record1 = new GetInstantConfigurationRecord(measPoint.ID, parameters);
            request.AddRecord(record1);

            byte[] reqBytes = PQZBinaryWriter.WriteMessage(request);
            // The same synchronous round trip as SendRequest: serialize, call _binaryRequest, and
            // deserialize the reply.
            FENROBEXResponse res = PQZBinaryReader.ReadMessage(_binaryRequest(reqBytes)) as FENROBEXResponse;

            // The request carries one record, so only record 0 of the reply is read.
            FENROBEXRecordBase recordRes = res.GetRecord(0);
            if (recordRes is ErrorRecord)
            {
                return string.Empty;
            }

            if (recordRes is InstantConfigurationRecord record)
            {
                record.Configuration.TryGetConfigurationValue<string>(new CustomConfiguration("LineName", FENROBEXType.STRING), out lineName);
            }

            return lineName;
        }

        /// <summary>
        /// Looks up one event by its system index on the given component and returns its
        /// Description. The time range spans long.MinValue to long.MaxValue, so only the index
        /// filter limits the search, and at most one event is requested. A miss, or a logged
        /// exception, gives an empty string.
        /// </summary>
        private string GetEventNameFromSupportedEvents(Guid compID, long eventID)
        {
            string eventName = string.Empty;
            FENROBEXRequest request = new FENROBEXRequest();

            SystemIndexFilter indexFilter = new SystemIndexFilter();
            indexFilter.AddSingleValue(eventID);

            FiltersGroupContainer fliterGroupContainer = new FiltersGroupContainer();
            FiltersGroup fliterGroup = new FiltersGroup();
            fliterGroup.AddFilter(indexFilter);
            fliterGroupContainer.AddFilterGroup(fliterGroup);

            GetEventsRecord rec = new GetEventsRecord(compID, long.MinValue, long.MaxValue, EventRequestTypeEnum.SupportedRetrivalWithEventCount, 1, LimitTypeEnum.Count, SegmentationTypeEnum.None, fliterGroupContainer);

            request.AddRecord(rec);

            try
            {
                var res = RequestFromServer(request);
                if (res.GetRecord(0) is EventsRecord evRec)
                {
                    var evCont = evRec.GetEventsContainer();
                    if (evCont.Count > 0)
                    {
                        if (evCont.First() is PQEvent ev)
                        {
                            eventName = ev.Description;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            return eventName;
        }

        /// <summary>
        /// The base class loads this task's messages through these two overrides.
        /// </summary>
        protected override string LocalAssemblyName => LOCAL_ASSEMBLY_NAME;

        protected override string LocalDefaultLanguageResourcePathInAssembly => LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY;


        #endregion
        #region Constructors

        /// <summary>
        /// Stores the request delegates for this class and the base class. _binaryRequest carries
        /// every synchronous server call made here. It also creates the single state object and the
        /// args object that every later state event reuses.
        /// </summary>
        public FaultLocationTask(Action<byte[], Action<byte[]>> binaryAsyncRequest,
                                Action<string, Action<string>> xmlAsyncRequest,
                                Func<byte[], byte[]> binaryReques,
                                Func<string, string> xmlRequest,
                                Guid taskID,
                                string taskName,
                                string preTranslationStr)
        {
            _binaryAsyncRequest = binaryAsyncRequest;
            _xmlAsyncRequest = xmlAsyncRequest;
            _binaryRequest = binaryReques;
            _xmlRequest = xmlRequest;
            _outputs = new List<PQReportOutput>();
            _taskID = taskID;
            _taskName = taskName;
            _preTranslationStr = preTranslationStr;

            _taskState = new PQReportTaskState(taskID, taskName);
            _taskStateChangeEventArgs = new TaskStateChangendArgs(_taskState);

            // The swell margin goes from the initializer 20 to 5 here, and the sag margin is set
            // to 20.
            _swellThreashold = (float)DEFAULT_THREASHOLD_FOR_SWELL_IN_PERCENT;
            _sagThreashold = (float)DEFAULT_THREASHOLD_FOR_SAG_IN_PERCENT;
        }

        #endregion

        #region BaseTask overrides

        /// <summary>
        /// The export-events setting is itself an XML string holding a second container. The event
        /// lists come from its EventsAndCustomEvents value, and the margins from PreMargin and
        /// PostMargin. Run reads this only on the WaveformOnly path.
        /// </summary>
        protected override void GetEventsDataFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration,
            out List<EventClass> eventsToRecordsList,
            out List<Tuple<EventClass, uint>> customEvents, out long preMargin, out long postMargin)
        {
            var eventConfig = PQZxmlReader.ReadConfigurationAndValueContainer(taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ExportEventsConfiguration));

            EventXMLUtility.ReadEventsAndCustomEVents(eventConfig.GetConfigurationValue<string>(StandardConfigurationEnum.EventsAndCustomEvents), out eventsToRecordsList, out customEvents);

            preMargin = eventConfig.GetConfigurationValue<long>(StandardConfigurationEnum.PreMargin);
            postMargin = eventConfig.GetConfigurationValue<long>(StandardConfigurationEnum.PostMargin);
        }

        /// <summary>
        /// Performs one execution of the task and ends each exit with a state change to Cancelled,
        /// Error or FinishedSuccessfully, with progress 100. The event-trigger path reports one
        /// event. Otherwise the WaveformOnly export reports each stored event of the period, and
        /// any other export type scans the period window after window. An uncaught exception ends
        /// as Error with the exception text.
        /// </summary>
        public void Run(string xmlConfiguration)
        {
            try
            {
                TaskStateCode taskState = TaskStateCode.Started;

                // The run announces Started at 0 % before reading any configuration.
                _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskStartedToRun", "Task started to run");
                _taskState.Progress = 0;
                HandleEngineStateChange(taskState, _taskState.Description);
                // Cancellation is checked at a few fixed points of Run, before each stored event,
                // and before each fetch attempt inside RunReport.
                if (_stopTask) { HandleCancelled(); return; }

                ConfigurationParameterAndValueContainer taskConfiguration = PQZxmlReader.ReadConfigurationAndValueContainer(xmlConfiguration);
                PQEvent evRec = null;
                long evemtIndex = -1;
                string eventSource = string.Empty;
                Guid eventSourceGuid = Guid.Empty;
                ConfigurationParameterAndValueContainer additionalConfigurations = new ConfigurationParameterAndValueContainer();

                // The event ID is optional. When present, it and the source string are copied into
                // additionalConfigurations, which RunReport later writes into AdditionalData. An
                // unparsable source leaves eventSourceGuid empty, which keeps the run off the
                // event path below.
                if (taskConfiguration.TryGetConfigurationValue<long>(StandardConfigurationEnum.EventID, out evemtIndex))
                {
                    if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.EventSourceGuid, out eventSource))
                    {
                        Guid.TryParse(eventSource, out eventSourceGuid);
                    }

                    additionalConfigurations.AddParamWithValue(StandardConfigurationEnum.EventID, evemtIndex);
                    additionalConfigurations.AddParamWithValue(StandardConfigurationEnum.EventSourceGuid, eventSource);
                }
                else
                {
                    // -1 marks "no event". RunReport and FinishWithError update an event only when
                    // the index is above 0.
                    evemtIndex = -1;
                }

                byte triggerTypeByte;
                // A missing trigger type counts as Immediate.
                TaskTriggerType trigger = TaskTriggerType.Immediate;
                if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_TRIGGER_TYPE, out triggerTypeByte))
                {
                    trigger = (TaskTriggerType)triggerTypeByte;
                }

                FaultDataContainer dataContainer;
                string errorMessage;

                // The event path needs the event trigger, an event index and a parsed source Guid
                // together. Otherwise the period is processed as a whole below.
                if (trigger == TaskTriggerType.EventTrigger && evemtIndex != -1 && eventSourceGuid != Guid.Empty)
                {
                    evRec = GetEventFromEventID(eventSourceGuid, evemtIndex);

                    // Without a configured value, start events are skipped and only other events
                    // are processed.
                    StartEventTriggerType eventStartTrigger = StartEventTriggerType.WithoutStartEvent;
                    if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_TASK_START_EVENT_TRIGGER_TYPE, out byte startEventTriggerType))
                    {
                        eventStartTrigger = (StartEventTriggerType)startEventTriggerType;
                    }

                    // Events that fail the start-event filter end as a silent success with no
                    // report.
                    if (eventStartTrigger == StartEventTriggerType.OnlyStartEvent && !EventsDataUtility.IsStartEvent(evRec) ||
                        eventStartTrigger == StartEventTriggerType.WithoutStartEvent && EventsDataUtility.IsStartEvent(evRec))
                    {
                        string finishedTaskDescription = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
                        _taskState.Progress = 100;
                        HandleEngineStateChange(TaskStateCode.FinishedSuccessfully, finishedTaskDescription);
                        return;
                    }

                    if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_TASK_COMPONENTS_AND_TAGS, out string TaskComponentsAndTagsDictionaryXMLString))
                    {
                        // Only selected components whose ID equals the event source are checked.
                        // When the XML is missing, the feeder check is skipped and processing
                        // continues.
                        List<ComponentMeasurementPoint> sectionsToProcess = TaskXMLUtility.ReadTaskComponentsAndTags(TaskComponentsAndTagsDictionaryXMLString).SelectedComponents.Where(x => x.SelectedCompID == eventSourceGuid).ToList();

                        // The event is processed when any of its feeders matches a selected feeder
                        // of the source component. With no match, the run ends as a success
                        // without a report.
                        bool isCorrectFeeder = false;
                        foreach (ComponentMeasurementPoint cmp in sectionsToProcess)
                        {
                            if (evRec.Feeders.Contains(cmp.FeederID))
                            {
                                isCorrectFeeder = true;
                            }
                        }

                        if (!isCorrectFeeder)
                        {
                            string finishedTaskDescription = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
                            _taskState.Progress = 100;
                            HandleEngineStateChange(TaskStateCode.FinishedSuccessfully, finishedTaskDescription);
                            return;
                        }
                    }
                }

                if (_stopTask) { HandleCancelled(); return; }

                // A parse failure still produces an error PDF, added to _outputs, and ends the run
                // as Error with the parse message.
                if (!TryParse(taskConfiguration, out dataContainer, out errorMessage))
                {
                    WriteLog(errorMessage, EventLogEntryType.Error);
                    var report = CreateErrorOutput(errorMessage, dataContainer);
                    _outputs.Add(report);

                    _taskState.Progress = 100;
                    HandleEngineStateChange(TaskStateCode.Error, errorMessage);

                    return;
                }

                // Progress becomes 5 % after parsing; the description is still the Started text.
                _taskState.Progress = 5;
                HandleEngineStateChange(taskState, _taskState.Description);
                if (_stopTask) { HandleCancelled(); return; }
                #region validation of event critiria and data
                PQZDateTime startTime = new PQZDateTime(), endTime = new PQZDateTime();

                if (trigger == TaskTriggerType.EventTrigger)
                {
                    // A null event, meaning the server had no match, skips the report. The run
                    // still ends as FinishedSuccessfully below.
                    if (evRec != null)
                    {
                        // The event window starts 200 ms before the event and spans 500 ms. It is
                        // cut at the event end when a finished event is shorter than that.
                        startTime = evRec.StartTime.Add(PQZTimeSpan.FromMilliseconds(-EVENT_MARGIN_MS));

                        endTime = startTime.Add(PQZTimeSpan.FromMilliseconds(EVENT_BASE_DURATION_MS));
                        //check duration
                        if (!EventsDataUtility.IsStartEvent(evRec))
                        {
                            // Example: an event starting at 12:00:00.000 gives a window from
                            // 11:59:59.800 to 12:00:00.300. A finished event of 100 ms cuts the
                            // end to its own end time, 12:00:00.100.
                            if (evRec.Duration.TotalMilliseconds < EVENT_BASE_DURATION_MS)
                            {
                                endTime = evRec.EndTime;
                            }
                        }

                        // These replace the period read in TryParse, so RunReport fetches only
                        // this window.
                        dataContainer.ReportStartTime = startTime;
                        dataContainer.ReportEndTime = endTime;

                        // Events not raised by SCADA may precede their archived samples, so the
                        // code waits 2 s before fetching.
                        if (evRec.IsGeneratedByScada == null || evRec.IsGeneratedByScada != null && evRec.IsGeneratedByScada.Value == false)
                        {
                            // wait for enough samples in archive
                            System.Threading.Tasks.Task.Delay(WAIT_FOR_DATA_IN_ML).Wait();
                        }

                        bool isFinishedWithError = false;

                        bool isCancelled = false;
                        // The event's system index and the S point ID let RunReport write the
                        // distance back onto this event.
                        RunReport(taskState, evRec.SystemIndex, dataContainer.SourceMeasurementPoint.ID.ToString(), dataContainer, additionalConfigurations, taskConfiguration, out isFinishedWithError, out isCancelled, true, trigger);

                        if (isCancelled)
                        {
                            HandleCancelled();
                            return;
                        }

                        if (isFinishedWithError)
                        {
                            _taskState.Progress = 100;
                            HandleEngineStateChange(TaskStateCode.Error, EnumHelper.Description(TaskStateCode.Error));
                            return;
                        }
                    }

                    // This is reached even when the event was not found, so success here does not
                    // mean a report exists.
                    taskState = TaskStateCode.FinishedSuccessfully;
                    _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
                    _taskState.Progress = 100;
                    HandleEngineStateChange(taskState, _taskState.Description);
                }
                else
                {
                    // A missing export type counts as EventsOnlyWithoutWaveform, which takes the
                    // repeated scan in the else branch below.
                    ExportDataRecordsType exportDataType = ExportDataRecordsType.EventsOnlyWithoutWaveform;
                    if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.ExportDataTypes, out byte exportDataTypeByte))
                    {
                        exportDataType = (ExportDataRecordsType)exportDataTypeByte;
                    }

                    if (exportDataType == ExportDataRecordsType.WaveformOnly)
                    {
                        // Only the event lists are used; the margins are not read here.
                        GetEventsDataFromConfigurations(taskConfiguration, out var eventsToRecordsList, out var customEvents, out var preMargin, out var postMargin);

                        // Events are requested over the period from TryParse, before the loop
                        // changes the container's times.
                        var events = GetEventsFromComponent(dataContainer.SourceMeasurementPoint.ID, dataContainer.ReportStartTime.TicksTelroLor, dataContainer.ReportEndTime.TicksTelroLor, eventsToRecordsList, customEvents);

                        // The period end is kept because the loop overwrites ReportEndTime for
                        // every event.
                        PQZDateTime periodEndTime = dataContainer.ReportEndTime;
                        foreach (var ev in events)
                        {
                            if (_stopTask) { HandleCancelled(); return; }

                            // Each event is reported over its own window on the parsed container,
                            // as the repeated scan below does; a copy would lose the parsed
                            // settings (algorithm, output folder, nominals). A start event has no
                            // end yet (its end time is MaxValue), so its window ends with the period.
                            dataContainer.ReportStartTime = ev.StartTime;
                            dataContainer.ReportEndTime = EventsDataUtility.IsStartEvent(ev) ? periodEndTime : ev.EndTime;

                            bool isFinishedWithError = false;

                            bool isCancelled = false;
                            // Passing the event's system index and the S point ID makes each
                            // successful report also update that event with its distance.
                            RunReport(taskState, ev.SystemIndex,
                                                dataContainer.SourceMeasurementPoint.ID.ToString(),
                                                dataContainer,
                                                additionalConfigurations,
                                                taskConfiguration,
                                                out isFinishedWithError,
                                                out isCancelled,
                                                runAsBasedOnEvent: true,
                                                trigger);


                            // The first cancellation or error stops the remaining events. Reports
                            // already made stay in _outputs.
                            if (isCancelled)
                            {
                                HandleCancelled();
                                return;
                            }

                            if (isFinishedWithError)
                            {
                                _taskState.Progress = 100;
                                HandleEngineStateChange(TaskStateCode.Error, EnumHelper.Description(TaskStateCode.Error));
                                return;
                            }
                        }

                        taskState = TaskStateCode.FinishedSuccessfully;
                        _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
                        _taskState.Progress = 100;
                        HandleEngineStateChange(taskState, _taskState.Description);
                    }
                    else
                    {
                        // Holds the stability-area end index of the last fault found, in the cycle
                        // numbering of the latest fetch.
                        int indexchange = 0;

                        // Progress jumps to 70 % before the scan and does not change again until
                        // the end.
                        _taskState.Progress = 70;
                        HandleEngineStateChange(taskState, _taskState.Description);

                        // Repeated scan: after each fault, the start moves to 220 ms past the last
                        // stable-area end. The scan stops when no fault is found, fewer than 5
                        // cycles remain, or less than 120 ms is left.
                        do
                        {
                            bool isFinishedWithError = false;
                            bool isCancelled = false;
                            // evemtIndex is normally -1 here, so no event is updated unless the
                            // configuration named one.
                            RunReport(taskState,
                                evemtIndex,
                                eventSource,
                                dataContainer,
                                additionalConfigurations,
                                taskConfiguration,
                                out isFinishedWithError,
                                out isCancelled,
                                runAsBasedOnEvent: false, taskTriggerType: trigger);

                            if (isCancelled)
                            {
                                HandleCancelled();
                                return;
                            }

                            if (isFinishedWithError)
                            {
                                _taskState.Progress = 100;
                                HandleEngineStateChange(TaskStateCode.Error, EnumHelper.Description(TaskStateCode.Error));

                                return;
                            }

                            if (dataContainer.DetectedFaults.Count > 0)
                            {
                                // For example, a last stability area ending at cycle 40 moves the
                                // next window's start to 220 ms after that cycle's time stamp. The
                                // window's end stays at the period end.
                                indexchange = dataContainer.DetectedFaults.Last().Single_Event_Stability_Area_End;

                                dataContainer.ReportStartTime = new PQZDateTime(dataContainer.SourceData.CommonTimeVector[indexchange].TicksTelroLor + PQZTimeSpan.FromMilliseconds(220).TicksTelroLor);
                            }

                            // With 50 cycles fetched, an index of 45 or more stops the scan.
                            if (dataContainer.DetectedFaults == null ||
                                dataContainer.DetectedFaults.Count == 0 ||
                                indexchange + 5 >= dataContainer.SourceData.CommonTimeVector.Count)
                            {
                                break;
                            }

                        } while (dataContainer.ReportStartTime.TicksTelroLor + PQZTimeSpan.FromMilliseconds(120).TicksTelroLor < dataContainer.ReportEndTime.TicksTelroLor);

                        // The scan ends as a success once a window finds nothing after an earlier
                        // report. A window with no fault before any report has already ended as
                        // Error inside the loop.
                        taskState = TaskStateCode.FinishedSuccessfully;
                        _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskFinishedsuccessfully", "Task finished successfully");
                        _taskState.Progress = 100;
                        HandleEngineStateChange(taskState, _taskState.Description);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Only the message is logged, but the state description carries the full exception
                // text.
                UILoggerUtils.LogError("Fault location error: " + ex.Message);
                _taskState.Progress = 100;
                HandleEngineStateChange(TaskStateCode.Error, "Failed to execute the task. Ex: " + ex.ToString());
            }
        }

        /// <summary>
        /// Same index lookup as GetEventNameFromSupportedEvents, with a StartEventFilter added to
        /// the same filter group and PQZDateTime's full range as the time limits. It returns the
        /// event itself, or null on a miss or a logged exception.
        /// </summary>
        private PQEvent GetEventFromEventID(Guid compID, long eventID)
        {
            FENROBEXRequest request = new FENROBEXRequest();

            SystemIndexFilter indexFilter = new SystemIndexFilter();
            StartEventFilter startEvFilter = new StartEventFilter(false);
            indexFilter.AddSingleValue(eventID);

            FiltersGroupContainer fliterGroupContainer = new FiltersGroupContainer();
            FiltersGroup fliterGroup = new FiltersGroup();
            fliterGroup.AddFilter(indexFilter);
            fliterGroup.AddFilter(startEvFilter);

            fliterGroupContainer.AddFilterGroup(fliterGroup);

            GetEventsRecord rec = new GetEventsRecord(compID, PQZDateTime.MinValue.TicksTelroLor, PQZDateTime.MaxValue.TicksTelroLor, EventRequestTypeEnum.SupportedRetrivalWithEventCount, 1, LimitTypeEnum.Count, SegmentationTypeEnum.None, fliterGroupContainer);

            request.AddRecord(rec);

            try
            {
                var res = RequestFromServer(request);
                if (res.GetRecord(0) is EventsRecord evRec)
                {
                    var evCont = evRec.GetEventsContainer();
                    if (evCont.Count > 0)
                    {
                        if (evCont.First() is PQEvent ev)
                        {
                            return ev;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            return null;
        }

        /// <summary>
        /// Produces one report for the window now set in dataContainer. It fetches samples, finds
        /// fault events, computes the distance, exports the PDF, updates the triggering event, and
        /// fills the notification text and AdditionalData. A failure adds an error report through
        /// FinishWithError and sets isFinishedWithError; cancellation sets isCancelled and makes no
        /// report. When an earlier report exists, a window without faults returns with neither flag
        /// set and with an empty DetectedFaults.
        /// </summary>
        private void RunReport(TaskStateCode taskCode,
                               long eventIndex,
                               string eventSource,
                               FaultDataContainer dataContainer,
                               ConfigurationParameterAndValueContainer additionalConfigurations,
                               ConfigurationParameterAndValueContainer taskConfiguration,
                               out bool isFinishedWithError,
                               out bool isCancelled,
                               bool runAsBasedOnEvent = false, TaskTriggerType taskTriggerType = TaskTriggerType.Immediate)
        {
            isFinishedWithError = false;
            isCancelled = false;

            // Passed to AlgorithmUtils.CalculateValue for every phasor. It is true when the line
            // has more than one impedance section.
            bool isMultiSection = dataContainer.LineImpedances.Count > 1;

            switch (dataContainer.AlgorithType)
            {
                case AlgorithmType.TakagiOneEnd:
                case AlgorithmType.TakagiOnceEndWithAngleCorrection:
                case AlgorithmType.Simple:
                case AlgorithmType.OneEndedSI:
                    {
                        #region Source Data

                        // The retry loop runs at least once, so rawDataS1 is set before the checks
                        // below unless cancellation returned first.
                        Tuple<PQZStatus, WaveformDataObject> rawDataS1 = null;

                        // Data may still be arriving in the archive, so the fetch is retried up to
                        // 60 times, 2 s apart. That can take about 2 minutes per end.
                        for (int i = 0; i < REATEMPT; i++)
                        {
                            if (_stopTask)
                            {
                                isCancelled = true;
                                return;
                            }
                            // Each attempt fetches the whole window again. A result counts only
                            // with status OK and at least one zero-sequence phasor, that is, at
                            // least one whole cycle.
                            rawDataS1 = GetRawData(dataContainer.ReportStartTime, dataContainer.ReportEndTime, dataContainer.SourceMeasurementPoint, dataContainer.Frequency, isMultiSection);
                            if (rawDataS1.Item1 == PQZStatus.OK && rawDataS1.Item2.I0Vector.Count > 0)
                            {
                                break;
                            }

                            System.Threading.Thread.Sleep(WAIT_FOR_DATA_IN_ML);
                        }

                        // After the retries, a bad server status and an empty result give
                        // different error texts.
                        if (rawDataS1.Item1 != PQZStatus.OK)
                        {
                            isFinishedWithError = true;
                            FinishWithError(eventIndex, eventSource, dataContainer, EnumHelper.Description(rawDataS1.Item1));
                            return;
                        }
                        else if (rawDataS1.Item2.I0Vector.Count == 0)
                        {
                            isFinishedWithError = true;
                            FinishWithError(eventIndex, eventSource, dataContainer, EnumHelper.Description(PQZStatus.RawdataNotFoundPerIndex));
                            return;
                        }

                        // The samples are stored before detection, because FindFaultIndex, the
                        // distance engine and the report read them from the container.
                        dataContainer.SourceData = rawDataS1.Item2;

                        // Besides the events, FindFault writes the fault start time, end time and
                        // type into the container, and the fault index range into rawData.
                        var faultDatasourceArreas = FindFault(rawDataS1.Item2, dataContainer, dataContainer.SourceMeasurementPoint);

                        // In the repeated-window loop, a miss after a report was already produced
                        // ends the scan quietly. The empty DetectedFaults list is what stops the
                        // do-while in Run.
                        if (_outputs.Count > 0 && faultDatasourceArreas.Item1 != PQZStatus.OK)
                        {
                            //one or others were detected already
                            dataContainer.DetectedFaults = new List<FaultEvent>();
                            return;
                        }

                        // Without an earlier report, a failed detection is an error whose text is
                        // the detection status.
                        if (faultDatasourceArreas.Item1 != PQZStatus.OK)
                        {
                            isFinishedWithError = true;
                            FinishWithError(eventIndex, eventSource, dataContainer, EnumHelper.Description(faultDatasourceArreas.Item1));
                            return;
                        }
                        else if (faultDatasourceArreas.Item2.Count == 0)
                        {
                            isFinishedWithError = true;
                            FinishWithError(eventIndex, eventSource, dataContainer, TranslationManager.Instance.TranslateOrSetDefault("Fault_Task_Failed_To_Find_Fault_Error", "Failed to find fault"));
                            return;
                        }

                        dataContainer.DetectedFaults = faultDatasourceArreas.Item2;
                        #endregion

                        break;
                    }
                case AlgorithmType.TwoEndedSimple:
                case AlgorithmType.TwoEndedNegativeSequenceImpedance:
                    {
                        Tuple<PQZStatus, WaveformDataObject> rawDataS1 = null;
                        Tuple<PQZStatus, WaveformDataObject> rawDataS2Input2 = null;

                        // needExit stays true only when every attempt failed. In that case the
                        // error text is RawdataNotFoundPerIndex, whatever status the server gave.
                        bool needExit = true;

                        for (int i = 0; i < REATEMPT; i++)
                        {
                            if (_stopTask)
                            {
                                isCancelled = true;
                                return;
                            }
                            rawDataS1 = GetRawData(dataContainer.ReportStartTime, dataContainer.ReportEndTime, dataContainer.SourceMeasurementPoint, dataContainer.Frequency, isMultiSection);
                            if (rawDataS1.Item1 == PQZStatus.OK && rawDataS1.Item2.I0Vector.Count > 0)
                            {
                                needExit = false;
                                break;
                            }

                            System.Threading.Thread.Sleep(WAIT_FOR_DATA_IN_ML);
                        }

                        if (rawDataS1.Item1 != PQZStatus.OK || needExit)
                        {
                            isFinishedWithError = true;

                            if (needExit)
                            {
                                FinishWithError(eventIndex, eventSource, dataContainer, EnumHelper.Description(PQZStatus.RawdataNotFoundPerIndex));
                            }
                            else
                            {
                                FinishWithError(eventIndex, eventSource, dataContainer, EnumHelper.Description(rawDataS1.Item1));
                            }
                            return;
                        }
                        else if (rawDataS1.Item2.I0Vector.Count == 0)
                        {
                            isFinishedWithError = true;
                            FinishWithError(eventIndex, eventSource, dataContainer, EnumHelper.Description(PQZStatus.RawdataNotFoundPerIndex));

                            return;
                        }

                        // read the input 
                        needExit = true;

                        for (int i = 0; i < REATEMPT; i++)
                        {
                            if (_stopTask)
                            {
                                isCancelled = true;
                                return;
                            }
                            rawDataS2Input2 = GetRawData(dataContainer.ReportStartTime, dataContainer.ReportEndTime, dataContainer.RMeasurementPoint, dataContainer.Frequency, isMultiSection);
                            if (rawDataS2Input2.Item1 == PQZStatus.OK && rawDataS2Input2.Item2.I0Vector.Count > 0)
                            {
                                needExit = false;
                                break;
                            }

                            System.Threading.Thread.Sleep(WAIT_FOR_DATA_IN_ML);
                        }

                        if (rawDataS2Input2.Item1 != PQZStatus.OK || needExit)
                        {
                            isFinishedWithError = true;
                            if (needExit)
                            {
                                FinishWithError(eventIndex, eventSource, dataContainer, EnumHelper.Description(PQZStatus.RawdataNotFoundPerIndex));
                            }
                            else
                            {
                                FinishWithError(eventIndex, eventSource, dataContainer, EnumHelper.Description(rawDataS2Input2.Item1));
                            }
                            return;
                        }
                        else if (rawDataS2Input2.Item2.I0Vector.Count == 0)
                        {
                            isFinishedWithError = true;
                            FinishWithError(eventIndex, eventSource, dataContainer, EnumHelper.Description(PQZStatus.RawdataNotFoundPerIndex));
                            return;
                        }

                        dataContainer.SourceData = rawDataS1.Item2;

                        // RData holds the remote end's phasors. FindFaultIndex and the two-ended
                        // engines index it with the same cycle numbers as SourceData.
                        dataContainer.RData = rawDataS2Input2.Item2;

                        // Each end is analysed on its own. Both calls write the fault times and
                        // type into the shared container, so the values from the R end are the
                        // ones left.
                        var faultDatasourceArreas1 = FindFault(rawDataS1.Item2, dataContainer, dataContainer.SourceMeasurementPoint);
                        var faultdRremoteArreas2 = FindFault(rawDataS2Input2.Item2, dataContainer, dataContainer.RMeasurementPoint);

                        if (faultDatasourceArreas1.Item1 == PQZStatus.OK && faultdRremoteArreas2.Item1 == PQZStatus.OK)
                        {
                            // One empty FaultEvent is preallocated per slot, using the larger of
                            // the two counts.
                            int upperIndex = Math.Max(faultdRremoteArreas2.Item2.Count, faultDatasourceArreas1.Item2.Count);
                            // left is true when the S end found no more events than the R end, so
                            // MergeEvents always gets the shorter list first. Example: S with 1
                            // event and R with 3 gives three slots, with S passed first.
                            bool left = false;

                            if (faultDatasourceArreas1.Item2.Count <= faultdRremoteArreas2.Item2.Count)
                            {
                                left = true;
                            }

                            List<FaultEvent> faultEvents = new List<FaultEvent>();

                            // add counts the slots MergeEvents filled.
                            int add = 0;

                            for (int i = 0; i < upperIndex; i++)
                            {
                                faultEvents.Add(new FaultEvent());
                            }

                            if (left)
                            {
                                add = MergeEvents(faultDatasourceArreas1, faultdRremoteArreas2, faultEvents);
                            }
                            else
                            {
                                add = MergeEvents(faultdRremoteArreas2, faultDatasourceArreas1, faultEvents);
                            }

                            // Zero overlapping events of equal type is reported as missing data
                            // for the two ends.
                            if (add == 0)
                            {
                                isFinishedWithError = true;
                                FinishWithError(eventIndex, eventSource, dataContainer, EnumHelper.Description(PQZStatus.RawdataNotFoundPerIndex));
                                return;
                            }

                            // This trims the preallocated placeholder events that no merge filled,
                            // so only real overlaps remain.
                            if (faultEvents.Count > add)
                            {
                                while (faultEvents.Count > add)
                                {
                                    faultEvents.RemoveAt(faultEvents.Count - 1);
                                }
                            }

                            // DetectedFaults now holds the merged overlaps, whose indices are
                            // cycle numbers shared by both ends.
                            dataContainer.DetectedFaults = faultEvents;
                        }
                        else
                        {
                            // Either end failing detection ends quietly when an earlier report
                            // exists, and as an error otherwise.
                            if (_outputs.Count > 0)
                            {//one or others were detected already
                                dataContainer.DetectedFaults = new List<FaultEvent>();
                                return;
                            }
                            else
                            {
                                isFinishedWithError = true;
                                FinishWithError(eventIndex, eventSource, dataContainer, TranslationManager.Instance.TranslateOrSetDefault("Fault_Task_Failed_To_Find_Fault_Error", "Failed to find fault"));
                                return;
                            }
                        }

                        // The section index is computed only for multi-section lines and only on
                        // the two-ended path. It uses the merged events.
                        if (dataContainer.LineImpedances.Count > 1)
                        {
                            dataContainer.MultiSectionFaultIndex = FindFaultIndex(dataContainer);
                        }

                        break;
                    }
                default:
                    {
                        throw new NotSupportedException(dataContainer.AlgorithType.ToString());
                    }
            }

            // The distance result is expressed per unit of line length. It is multiplied by
            // Line_Length before being written to the event.
            var algorithmEngine = CreateFaultEngine(SendRequest, dataContainer);

            // The engine received SendRequest and the container when it was created. The distance
            // checks below read the container only after this call.
            algorithmEngine.CalulateDistanceVector();

            // Names and device types for the report are filled only now. A failure there is only
            // logged, and the report still goes ahead.
            FillAdditionalData(dataContainer);

            // A two-ended result at exactly 0 or at the full line length counts as a failed
            // estimate.
            if (dataContainer.GetDistance() == 0 || dataContainer.GetDistance() == dataContainer.GetLineLength())
            {
                // For the one-ended methods, a distance of exactly 0 or of the full length still
                // produces a report.
                switch (dataContainer.AlgorithType)
                {
                    case AlgorithmType.TwoEndedSimple:
                    case AlgorithmType.TwoEndedNegativeSequenceImpedance:
                        {
                            isFinishedWithError = true;
                            FinishWithError(eventIndex, eventSource, dataContainer, EnumHelper.Description(PQZStatus.RawdataNotFoundPerIndex));
                            return;
                        }
                }
            }

            // The report describes the first detected event only. A null result means building or
            // exporting the report threw; CreateOutput has then already written an error PDF
            // itself, and FinishWithError adds another.
            var outBase = CreateOutput(dataContainer, dataContainer.DetectedFaults.First());
            if (outBase == null)
            {
                isFinishedWithError = true;
                FinishWithError(eventIndex, eventSource, dataContainer, EnumHelper.Description(PQZStatus.GENERAL_ERROR));
                return;
            }
            _outputs.Add(outBase);

            // The event receives the distance in line-length units: a per-unit result of 0.25 on a
            // line of length 40 is written as 10.
            if (eventIndex > 0 && !string.IsNullOrEmpty(eventSource))
            {
                UpdateEventWithDistance(eventIndex, dataContainer.GetDistance() * dataContainer.Line_Length, new Guid(eventSource), dataContainer);
            }

            EventBase selectedEvent = null;
            string id = "";
            PQZTimeSpan? offset = null;
            HashSet<EventBase> events = null;

            // These are read again from the configuration, not taken from eventIndex. A run
            // without a configured event therefore has no selected event and no offset in its
            // notifications.
            if (taskConfiguration.TryGetConfigurationValue<long>(StandardConfigurationEnum.EventID, out var eventIndex1) &&
                                taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.EventSourceGuid, out var eventSource1))
            {
                var eventSourceGuid = new Guid(eventSource1);
                // GetEventBySystemIndex fills the event set and the id string used in the
                // notification text.
                GetEventBySystemIndex(eventSourceGuid, eventIndex1, out events, out id);

                // "events is object" is a null test. The first event supplies the start time for
                // the client offset.
                if (events is object && events.Count > 0)
                {
                    selectedEvent = events.First();
                    offset = GetOffsetFromConfigurations(taskConfiguration, new PQZDateTime(selectedEvent.StartTime.TicksTelroLor));
                }
            }

            string emailMessage = "", smsMessage = "";

            // The source point's virtual name, filled by FillAdditionalData above, names the
            // affected component in the messages.
            GetEmailSMSNotificationMessage(new List<string>() { dataContainer.SourceMeasurementPoint.VirtualName },
                                            _taskName,
                                            "1.0.0.21",
                                            taskTriggerType,
                                            _taskState.Description,
                                            TASK_GROUP,
                                            TASK_TYPE,
                                            out emailMessage,
                                            out smsMessage,
                                            selectedEvent,
                                            id,
                                            offset);

            // These are stored on the shared state and published with the next state change, which
            // Run raises after this method returns.
            _taskState.EmailNotificationMessage = emailMessage;
            _taskState.SMSNotificationMessage = smsMessage;

            try
            {
                // Each fault is written as "distance#type", with the distance scaled by
                // Line_Length and the type as its byte value. A result of 0.25 per unit on a line
                // of length 40 with type byte 3 gives "10#3".
                ListValuesContainer<string> values = new ListValuesContainer<string>();

                foreach (var fault in dataContainer.DetectedFaults)
                {
                    string str = string.Format("{0}#{1}", fault.GetDistance() * dataContainer.Line_Length, (byte)fault.FaultType);
                    values.Add(str);
                }

                // additionalConfigurations is the same object for every RunReport call of one Run.
                // The repeated scan and the WaveformOnly loop therefore add this value to it again
                // on each report.
                additionalConfigurations.AddParamWithValue(StandardConfigurationEnum.FaultLocationDetected, values);

                string xmlConfigurationForAdditionalData = PQZxmlWriter.WriteParameterAndValueContainer(additionalConfigurations);

                _taskState.AdditionalData = xmlConfigurationForAdditionalData;
            }
            catch (Exception ex)
            {
                WriteLog(ex.ToString(), EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Estimates which line section holds the fault, averaged over every cycle of the chosen
        /// stable area. It uses the negative-sequence quantities from both ends. For the BCGCA and
        /// BCGAB types it compares the positive-sequence reactance seen from S against the
        /// cumulative section reactances instead.
        /// </summary>
        private int FindFaultIndex(FaultDataContainer dataContainer)
        {
            // -1 is returned when no fault was detected.
            int section = -1;

            if (dataContainer.DetectedFaults.Count == 0)
            {
                return section;
            }

            // FindEvent supplies the event whose stability area is examined.
            FaultEvent faultEvent = FindEvent(dataContainer);

            int i = 0;
            List<int> lodgedSections = new List<int>();

            // The end index is excluded, so an area [10, 14) gives four votes.
            for (int j = faultEvent.Single_Event_Stability_Area_Start; j < faultEvent.Single_Event_Stability_Area_End; j++)
            {
                if (faultEvent.FaultType != FaultType.BCGCA && faultEvent.FaultType != FaultType.BCGAB)
                {
                    // The same index j is read from both ends, so the two fetches are treated as
                    // aligned cycle by cycle.
                    Complex UfIndexS = dataContainer.SourceData.V2Vector[j];
                    Complex IfIndexS = dataContainer.SourceData.I2Vector[j];

                    Complex UfIndexR = dataContainer.RData.V2Vector[j];
                    Complex IfIndexR = dataContainer.RData.I2Vector[j];

                    // Both lists are indexed by section. Item1 is read as that section's voltage
                    // and Item2 as its current.
                    var UsIndexSections = AlgorithmUtils.CreateSectionVoltagesFromSToR(dataContainer, UfIndexS, IfIndexS);
                    var UusIndexSections = AlgorithmUtils.CreateVoltageSectionsFomRToS(dataContainer, UfIndexR, IfIndexR);

                    // i is reset so that each cycle votes section 0 when no section qualifies.
                    i = 0;

                    for (int x = 0; x < UusIndexSections.Count; x++)
                    {
                        Complex UsIndex = UsIndexSections[x].Item1;
                        Complex UusIndex = UusIndexSections[x].Item1;

                        double usMagn = UsIndex.Magnitude;
                        double uusMagn = UusIndex.Magnitude;

                        // A section is picked where the voltage projected from S is not above the
                        // one projected from R, and the R-side current is smaller. The value stays
                        // 0 when no section qualifies.
                        if (usMagn <= uusMagn)
                        {
                            double iusMagn = UusIndexSections[x].Item2.Magnitude;
                            double iSMagn = UsIndexSections[x].Item2.Magnitude;

                            if (iusMagn < iSMagn)
                            {
                                i = x;
                                break;
                            }
                        }
                    }

                    // One vote per cycle; the votes are averaged below to give the section.
                    lodgedSections.Add(i);
                }
                else
                {
                    Complex UfIndexS = dataContainer.SourceData.V1Vector[j];
                    Complex IfIndexS = dataContainer.SourceData.I1Vector[j];

                    Complex UfIndexR = dataContainer.RData.V1Vector[j];
                    Complex IfIndexR = dataContainer.RData.I1Vector[j];

                    // The apparent positive-sequence impedance seen from the S end. Only its
                    // reactance is compared with the section boundaries.
                    Complex impedanceS = (dataContainer.SourceData.V1Vector[j]
                                         / dataContainer.SourceData.I1Vector[j]);

                    double imXS = impedanceS.Imaginary;

                    var imX = new List<double>();
                    Complex totalimX = Complex.Zero;
                    foreach (Impedance impedance in dataContainer.LineImpedances)
                    {
                        totalimX += impedance.Z1;

                        imX.Add(totalimX.Imaginary);
                    }

                    // The leading 0 turns imX into section boundaries. For example, with Z1
                    // imaginary parts 2 and 3, imX becomes [0, 2, 5].
                    imX.Insert(0, 0);

                    i = 0;

                    // Example: an imXS of 3 with boundaries [0, 2, 5] falls in section 1. A
                    // reactance below 0, or at or beyond the total, keeps section 0.
                    for (int x = 0; x < dataContainer.LineImpedances.Count; x++)
                    {
                        if (imXS >= imX[x] && imXS < imX[x + 1])
                        {
                            i = x;
                            break;
                        }
                    }

                    lodgedSections.Add(i);
                }
            }

            if (lodgedSections.Count > 0)
            {
                // The average of the section indices is truncated toward zero. For example, [0, 1,
                // 1] averages 0.67 and gives section 0.
                section = (int)lodgedSections.Average();
            }
            return section;
        }

        /// <summary>
        /// Prefers the first event that is not three-phase. It falls back to DetectedFaults[0] when
        /// every event is three-phase.
        /// </summary>
        private static FaultEvent FindEvent(FaultDataContainer dataContainer)
        {
            // Index 0 is read without a count check, because FindFaultIndex returns early on an
            // empty list before calling here.
            FaultEvent faultEvent = dataContainer.DetectedFaults[0];

            if (faultEvent.ThreePhaseEvent())
            {
                for (int i = 1; i < dataContainer.DetectedFaults.Count; i++)
                {
                    if (!dataContainer.DetectedFaults[i].ThreePhaseEvent())
                    {
                        faultEvent = dataContainer.DetectedFaults[i];
                        break;
                    }
                }
            }

            return faultEvent;
        }

        /// <summary>
        /// Pairs events of equal fault type from the two ends whose stability areas overlap, and
        /// writes each overlap into faultEvents[add]. The first list must be the shorter one,
        /// because faultEvents holds only Max(count) slots.
        /// </summary>
        private static int MergeEvents(Tuple<PQZStatus, List<FaultEvent>> getFaultSourceArreas, Tuple<PQZStatus, List<FaultEvent>> getFaultRArreas, List<FaultEvent> faultEvents)
        {
            int add = 0;

            // Each source event is compared with the remote events in list order.
            for (int i = 0; i < getFaultSourceArreas.Item2.Count; i++)
            {
                var faultSourceRange = getFaultSourceArreas.Item2[i];

                var LphaseS = faultSourceRange.FaultType;

                // The source window opens at the stability-area start of the source event.
                int lgSourceInitialThreshold = faultSourceRange.Single_Event_Stability_Area_Start;

                for (int j = 0; j < getFaultRArreas.Item2.Count; j++)
                {
                    var fauiltRRange = getFaultRArreas.Item2[j];

                    var LphaseR = fauiltRRange.FaultType;

                    // The remote side starts from StartIndex, while the source side starts from
                    // Single_Event_Stability_Area_Start. Both ends close on
                    // Single_Event_Stability_Area_End.
                    int lgRInitialThreshold = fauiltRRange.StartIndex;

                    // Only events of the same fault type are paired.
                    if (LphaseR == LphaseS)
                    {
                        int lgSourceFinalThreshold = faultSourceRange.Single_Event_Stability_Area_End;
                        int lgRFinalThreshold = fauiltRRange.Single_Event_Stability_Area_End;

                        // An overlap test for two ranges: the source start comes before the remote
                        // end, and the source end after the remote start. S [10, 20] and R [15,
                        // 25] overlap; S [10, 20] and R [20, 30] do not.
                        if (lgSourceInitialThreshold < lgRFinalThreshold && lgSourceFinalThreshold > lgRInitialThreshold)
                        {
                            if (lgRInitialThreshold >= lgSourceInitialThreshold
                                  && lgRFinalThreshold <= lgSourceFinalThreshold
                            )
                            {
                                // The remote range lies inside the source range, so the remote
                                // range and its times are taken.
                                faultEvents[add].FaultType = LphaseS;
                                faultEvents[add].Single_Event_Stability_Area_Start = lgRInitialThreshold;
                                faultEvents[add].Single_Event_Stability_Area_End = lgRFinalThreshold;
                                faultEvents[add].StartTime = fauiltRRange.StartTime;
                                faultEvents[add].EndTime = fauiltRRange.EndTime;
                                add++;
                            }
                            else if (lgSourceInitialThreshold >= lgRInitialThreshold
                                && lgSourceFinalThreshold <= lgRFinalThreshold)
                            {
                                // The source range lies inside the remote range, so the source
                                // range and its times are taken.
                                faultEvents[add].FaultType = LphaseS;
                                faultEvents[add].Single_Event_Stability_Area_Start = lgSourceInitialThreshold;
                                faultEvents[add].Single_Event_Stability_Area_End = lgSourceFinalThreshold;
                                faultEvents[add].StartTime = faultSourceRange.StartTime;
                                faultEvents[add].EndTime = faultSourceRange.EndTime;
                                add++;
                            }
                            else if (lgSourceInitialThreshold >= lgRInitialThreshold
                                && lgSourceFinalThreshold >= lgRFinalThreshold)
                            {
                                // The overlap runs from the source start to the remote end, with
                                // the start time of S and the end time of R. For example, S [15,
                                // 25] and R [10, 20] give [15, 20].
                                faultEvents[add].FaultType = LphaseS;
                                faultEvents[add].Single_Event_Stability_Area_Start = lgSourceInitialThreshold;
                                faultEvents[add].Single_Event_Stability_Area_End = lgRFinalThreshold;
                                faultEvents[add].StartTime = faultSourceRange.StartTime;
                                faultEvents[add].EndTime = fauiltRRange.EndTime;
                                add++;
                            }
                            else if (lgRInitialThreshold >= lgSourceInitialThreshold
                                && lgRFinalThreshold > lgSourceFinalThreshold)
                            {
                                // In this partial-overlap case, StartTime and EndTime keep the
                                // defaults of the new FaultEvent.
                                faultEvents[add].FaultType = LphaseS;
                                // For example, S [10, 20] and R [15, 25] give [15, 20].
                                faultEvents[add].Single_Event_Stability_Area_Start = lgRInitialThreshold;
                                faultEvents[add].Single_Event_Stability_Area_End = lgSourceFinalThreshold;
                                add++;
                            }
                        }
                        else
                        {
                            // A same-type remote event that does not overlap ends the search for
                            // this source event, so the remote list is assumed to be in time
                            // order.
                            break;
                        }
                    }
                }
            }

            // The number of filled slots. RunReport trims the list to this count.
            return add;
        }

        /// <summary>
        /// Adds an error PDF to _outputs and, for a run tied to an event, writes distance 0 to that
        /// event with no fault list. It leaves the task state alone: the caller sets
        /// isFinishedWithError, and Run reports Error.
        /// </summary>
        private void FinishWithError(long eventIndex, string eventSource, FaultDataContainer dataContainer, string error)
        {
            var report = CreateErrorOutput(error, dataContainer);
            _outputs.Add(report);

            if (eventIndex > 0 && !string.IsNullOrEmpty(eventSource))
            {
                UpdateEventWithDistance(eventIndex, 0, new Guid(eventSource), null);
            }
        }

        /// <summary>
        /// Finds the fault window in the per-cycle phasors and splits it into fault-type events. On
        /// success it also sets StartFaultIndex and EndFaultIndex, the prefault current, and the
        /// container's fault times and type.
        /// </summary>
        private Tuple<PQZStatus, List<FaultEvent>> FindFault(WaveformDataObject rawData, FaultDataContainer dataContainer, MeasurementPointBaseInfo mpi)
        {
            PQZStatus status = PQZStatus.GENERAL_ERROR;

            List<FaultEvent> faultAreas = new List<FaultEvent>();

            int startMinIndex = 0;
            // Default window end, replaced once the per-phase ends are known.
            int endMinIndex = rawData.IAVector.Count;

            // The nominals and limits must be on rawData before its thresholds are read just
            // below.
            status = InitNominalsAndThresholds(rawData,
                              dataContainer);


            if (status != PQZStatus.OK)
            {
                return new Tuple<PQZStatus, List<FaultEvent>>(status,
                                                                faultAreas);
            }

            // A coarse start from rawData's own phase and phase-to-phase thresholds. The per-phase
            // thresholds below refine it.
            startMinIndex = FindStartFaultIndex(rawData,
                                                rawData.GetCurrentFaultThreshold(),
                                                rawData.GetCurrentPTPFaultThreshold());

            // When no current crosses a threshold, the result is reported as
            // RecordIsOutOfRetention.
            if (startMinIndex < 0)
            {
                UILoggerUtils.LogError("Error in fault location report start min index: " + startMinIndex.ToString() + " Number of cycles in data: " + rawData.CommonTimeVector?.Count.ToString());
                return new Tuple<PQZStatus, List<FaultEvent>>(PQZStatus.RecordIsOutOfRetention,
                                                                faultAreas);
            }

            // The thresholds come from pre-fault current scaled by the swell percentage. A
            // user-set nominal overrides every phase with nominal × 1.15.
            Dictionary<PhaseMeasurementEnum, double> currentThresholdsBasedOnPrevCurrent = FindLimitsBasedOnPreviousValues(rawData,
                                                                                                                            startMinIndex);

            if (rawData.UserCurrentNominal != null)
            {
                foreach (var key in currentThresholdsBasedOnPrevCurrent.Keys.ToList())
                {
                    currentThresholdsBasedOnPrevCurrent[key] = rawData.UserCurrentNominal.Value * (1 + CurrentFaultThresholdPercentage / 100.0);
                }
            }

            // Each phase gets its own start from its prefault-based threshold.
            var finalStartFaultIndexes = FindFinalStartIndexes(rawData,
                                                     currentThresholdsBasedOnPrevCurrent,
                                                     startMinIndex);

            // No phase crossed its threshold.
            if (finalStartFaultIndexes.Count == 0)
            {
                return new Tuple<PQZStatus, List<FaultEvent>>(PQZStatus.RawdataNotFoundPerIndex,
                                                                faultAreas);
            }

            Dictionary<PhaseMeasurementEnum, int> finalEndThresholds = null;

            // Each phase that has a start gets the first later cycle that falls back below the
            // same threshold.
            finalEndThresholds = FindFinalEndIndexes(rawData,
                                                         currentThresholdsBasedOnPrevCurrent,
                                                         finalStartFaultIndexes);

            // The window spans the earliest phase start and the latest phase end. When no phase
            // ends, it runs to the last cycle.
            startMinIndex = finalStartFaultIndexes.Values.Min();

            if (finalEndThresholds.Count == 0)
            {
                endMinIndex = rawData.CommonTimeVector.Count - 1;
            }
            else
            {
                endMinIndex = finalEndThresholds.Values.Max();
            }

            rawData.StartFaultIndex = startMinIndex;
            rawData.EndFaultIndex = endMinIndex;

            // The prefault current needs the first section's K and the final start index, so this
            // call must come after startMinIndex is narrowed.
            rawData.CalculatePrefaultCurrent(dataContainer.LineImpedances[0].K,
                                             startMinIndex);

            FaultArea fArea = new FaultArea();
            fArea.StartIndex = startMinIndex;
            fArea.EndIndex = endMinIndex;
            // Start and end are cycle indices into CommonTimeVector, and the times are those
            // cycles' time stamps.
            fArea.StartTime = rawData.CommonTimeVector[startMinIndex];
            fArea.EndTime = rawData.CommonTimeVector[endMinIndex];

            // FindFaultTypes computes prefault values from fArea.StartIndex, classifies every
            // cycle of the window, and splits the window into events.
            faultAreas = FindFaultTypes(dataContainer,
                                    rawData,
                                    fArea
                                    );

            // These are written on every call, so a two-ended run keeps the values from the second
            // end.
            dataContainer.FaultStartTime = rawData.CommonTimeVector[startMinIndex];
            dataContainer.FaultEndTime = rawData.CommonTimeVector[endMinIndex];

            if (faultAreas != null && faultAreas.Count > 0)
            {
                // The container takes the type of the last detected event.
                dataContainer.FaultType = faultAreas.Last().FaultType;
            }

            // status is still the OK from InitNominalsAndThresholds, even when the event list is
            // empty.
            return new Tuple<PQZStatus, List<FaultEvent>>(status,
                                                            faultAreas);
        }

        /// <summary>
        /// Loads per-phase nominals when no user nominal exists, and copies nominals and fault
        /// limits onto rawData. It fails only when the server nominal lookup fails. With a user
        /// nominal, SystemPhaseNominals is set to null.
        /// </summary>
        private PQZStatus InitNominalsAndThresholds(WaveformDataObject rawData, FaultDataContainer dataContainer)
        {
            Dictionary<PhaseMeasurementEnum, double> phaseNominals = null;

            var status = DefineCurrentNominal(dataContainer, out phaseNominals);

            if (status != PQZStatus.OK)
            {
                return status;
            }

            rawData.SystemPhaseNominals = phaseNominals;

            rawData.UserCurrentNominal = dataContainer.CurrentNominal;

            rawData.UserVoltagePhaseNominal = dataContainer.VoltageNominal;

            rawData.CurrentFaultThresholdPercentage = CURRENT_FAULT_LIMIT;
            rawData.VoltageFaultThresholdPercentage = VOLTAGE_PHASE_FAULT_LIMIT;
            rawData.VoltageDiffThreshold = VOLTAGE_DIFF_FAULT_LIMIT;

            rawData.SystemPhaseNominals = phaseNominals;
            return status;
        }

        /// <summary>
        /// For each phase that has a start, the end is the first cycle from that start whose
        /// magnitude is below the threshold, or the last cycle when it never drops. Example: a
        /// threshold of 115 and magnitudes 300, 310, 90 from the start give the third of them.
        /// Phases without a start get no entry.
        /// </summary>
        private static Dictionary<PhaseMeasurementEnum, int> FindFinalEndIndexes(WaveformDataObject rawData, Dictionary<PhaseMeasurementEnum, double> currentThresholdsBasedOnPrevCurrent, Dictionary<PhaseMeasurementEnum, int> finalStartFaultIndexes)
        {
            Dictionary<PhaseMeasurementEnum, int> finalEndFaultIndexes = new Dictionary<PhaseMeasurementEnum, int>();

            List<Tuple<List<Complex>, PhaseMeasurementEnum, double>> list = new List<Tuple<List<Complex>, PhaseMeasurementEnum, double>>();

            list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IAVector, PhaseMeasurementEnum.IA, currentThresholdsBasedOnPrevCurrent[PhaseMeasurementEnum.IA]));
            list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IBVector, PhaseMeasurementEnum.IB, currentThresholdsBasedOnPrevCurrent[PhaseMeasurementEnum.IB]));
            list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.ICVector, PhaseMeasurementEnum.IC, currentThresholdsBasedOnPrevCurrent[PhaseMeasurementEnum.IC]));
            list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IABVector, PhaseMeasurementEnum.LL_IA, currentThresholdsBasedOnPrevCurrent[PhaseMeasurementEnum.LL_IA]));
            list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IBCVector, PhaseMeasurementEnum.LL_IB, currentThresholdsBasedOnPrevCurrent[PhaseMeasurementEnum.LL_IB]));
            list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.ICAVector, PhaseMeasurementEnum.LL_IC, currentThresholdsBasedOnPrevCurrent[PhaseMeasurementEnum.LL_IC]));

            foreach (var value in list)
            {
                var items = value.Item1;

                double threshold = value.Item3;

                PhaseMeasurementEnum phase = value.Item2;

                int finalStartIndex = -1;

                if (finalStartFaultIndexes.TryGetValue(phase, out finalStartIndex))
                {
                    int finalEndIndex = -1;

                    for (int i = finalStartIndex; i < items.Count; i++)
                    {
                        if (items[i].Magnitude < threshold)
                        {
                            finalEndIndex = i;
                            break;
                        }
                    }

                    if (finalEndIndex < 0)
                    {
                        finalEndIndex = items.Count - 1;
                    }

                    finalEndFaultIndexes[phase] = finalEndIndex;
                }
            }

            return finalEndFaultIndexes;
        }

        /// <summary>
        /// For each of the six currents, the start is the first cycle from the search origin whose
        /// magnitude exceeds that phase's threshold. A phase that never exceeds it is left out, so
        /// the result can hold fewer than six entries.
        /// </summary>
        private static Dictionary<PhaseMeasurementEnum, int> FindFinalStartIndexes(WaveformDataObject rawData, Dictionary<PhaseMeasurementEnum, double> currentThresholdsBasedOnPrevCurrent, int initialStartIndex)
        {
            Dictionary<PhaseMeasurementEnum, int> finalStartFaultIndexes = new Dictionary<PhaseMeasurementEnum, int>();

            List<Tuple<List<Complex>, PhaseMeasurementEnum, double>> list = new List<Tuple<List<Complex>, PhaseMeasurementEnum, double>>();

            list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IAVector, PhaseMeasurementEnum.IA, currentThresholdsBasedOnPrevCurrent[PhaseMeasurementEnum.IA]));
            list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IBVector, PhaseMeasurementEnum.IB, currentThresholdsBasedOnPrevCurrent[PhaseMeasurementEnum.IB]));
            list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.ICVector, PhaseMeasurementEnum.IC, currentThresholdsBasedOnPrevCurrent[PhaseMeasurementEnum.IC]));
            list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IABVector, PhaseMeasurementEnum.LL_IA, currentThresholdsBasedOnPrevCurrent[PhaseMeasurementEnum.LL_IA]));
            list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IBCVector, PhaseMeasurementEnum.LL_IB, currentThresholdsBasedOnPrevCurrent[PhaseMeasurementEnum.LL_IB]));
            list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.ICAVector, PhaseMeasurementEnum.LL_IC, currentThresholdsBasedOnPrevCurrent[PhaseMeasurementEnum.LL_IC]));

            foreach (var value in list)
            {
                var items = value.Item1;

                double threshold = value.Item3;

                PhaseMeasurementEnum phase = value.Item2;

                // The search starts 5 cycles before the coarse start, clamped to 0, so a phase
                // that crossed slightly earlier is still caught.
                int minInitialThresholdIndex = initialStartIndex - 5;

                if (minInitialThresholdIndex < 0)
                    minInitialThresholdIndex = 0;

                for (int i = minInitialThresholdIndex; i < items.Count; i++)
                {
                    if (items[i].Magnitude > threshold)
                    {
                        finalStartFaultIndexes[phase] = i;

                        break;
                    }
                }
            }

            return finalStartFaultIndexes;
        }

        /// <summary>
        /// Each of the six currents gets a threshold of its prefault magnitude times (1 + swell /
        /// 100). With the swell margin of 5, a prefault magnitude of 200 gives 210. The prefault
        /// value is CalculateIprev's average of the cycles before startMinIndex.
        /// </summary>
        private Dictionary<PhaseMeasurementEnum, double> FindLimitsBasedOnPreviousValues(WaveformDataObject rawData, int startMinIndex)
        {
            Dictionary<PhaseMeasurementEnum, double> result = new Dictionary<PhaseMeasurementEnum, double>();

            try
            {
                #region list of waveforms
                List<Tuple<List<Complex>, PhaseMeasurementEnum, double>> list = new List<Tuple<List<Complex>, PhaseMeasurementEnum, double>>();

                list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IAVector, PhaseMeasurementEnum.IA, 0));
                list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IBVector, PhaseMeasurementEnum.IB, 0));
                list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.ICVector, PhaseMeasurementEnum.IC, 0));
                list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IABVector, PhaseMeasurementEnum.LL_IA, 0));
                list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IBCVector, PhaseMeasurementEnum.LL_IB, 0));
                list.Add(new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.ICAVector, PhaseMeasurementEnum.LL_IC, 0));
                #endregion

                foreach (var value in list)
                {
                    // Any exception leaves this dictionary partly filled. FindFinalStartIndexes
                    // then indexes all six keys and would throw.
                    Complex Iprev = CalculateIprev(startMinIndex, value.Item1, 1);

                    result[value.Item2] = Iprev.Magnitude * (1 + _swellThreashold / 100);
                }
            }
            catch (Exception) { }

            return result;
        }

        /// <summary>
        /// Returns the prefault phasor of each current, or of each voltage, keyed by the phase
        /// enum: IA to LL_IC for currents, UV1N to LL_VC for voltages. FindFaultTypes stores the
        /// two results as PreFaultCurrents and PreFaultVoltage.
        /// </summary>
        private static Dictionary<PhaseMeasurementEnum, Complex> FindPreviousValues(WaveformDataObject rawData, int startMinIndex, bool isCurrent, int windowOffset)
        {
            Dictionary<PhaseMeasurementEnum, Complex> previousIa = new Dictionary<PhaseMeasurementEnum, Complex>();

            #region list of waveforms
            List<Tuple<List<Complex>, PhaseMeasurementEnum, double>> list = null;

            if (isCurrent)
            {
                list = new List<Tuple<List<Complex>, PhaseMeasurementEnum, double>>() {
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IAVector, PhaseMeasurementEnum.IA, 0),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IBVector, PhaseMeasurementEnum.IB, 0),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.ICVector, PhaseMeasurementEnum.IC, 0),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IABVector, PhaseMeasurementEnum.LL_IA, 0),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IBCVector, PhaseMeasurementEnum.LL_IB, 0),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.ICAVector, PhaseMeasurementEnum.LL_IC, 0),
               };
            }
            else
            {
                list = new List<Tuple<List<Complex>, PhaseMeasurementEnum, double>>() {
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.VAVector, PhaseMeasurementEnum.UV1N, 0),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.VBVector, PhaseMeasurementEnum.UV2N, 0),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.VCVector, PhaseMeasurementEnum.UV3N, 0),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.VABVector, PhaseMeasurementEnum.LL_VA, 0),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.VBCVector, PhaseMeasurementEnum.LL_VB, 0),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.VCAVector, PhaseMeasurementEnum.LL_VC, 0),
               };
            }
            #endregion

            foreach (var value in list)
            {
                Complex Iprev = CalculateIprev(startMinIndex, value.Item1, windowOffset);

                previousIa[value.Item2] = Iprev;
            }

            return previousIa;
        }

        /// <summary>
        /// Averages a phasor list before startMinIndex. With WINDOWOFFSET it averages indices
        /// [start-5, start-2], which is 4 cycles when start ≥ 6, and uses values[0] alone when
        /// start is 0.
        /// </summary>
        private static Complex CalculateIprev(int startMinIndex, List<Complex> values, int windowOffset)
        {
            Complex result = Complex.Zero;
            int count = 0;

            if (windowOffset == WINDOWOFFSET)
            {
                // For a start of 3, minIndex clamps to 0 and the loop averages indices 0 and 1.
                int minIndex = startMinIndex - 5;
                if (minIndex < 0)
                    minIndex = 0;

                if (startMinIndex == 0)
                {
                    result += values[0];
                    count++;
                }
                else
                {
                    // The bound start - 1 skips the cycle just before the fault, so a partly
                    // faulted cycle does not bias the prefault value.
                    for (int i = minIndex; i < startMinIndex - 1; i++)
                    {
                        result += values[i];
                        count++;
                    }
                }
            }
            else
            {
                // Any offset other than WINDOWOFFSET returns values[0] from either branch.
                if (startMinIndex - windowOffset > 0)
                {
                    result += values[0];

                    count++;
                }
                else
                {
                    result = values[0];

                    count = 1;
                }
            }

            // When startMinIndex is 1, the loop runs zero times, count stays 0, and the division
            // gives NaN.
            result /= count;

            return result;
        }

        /// <summary>
        /// Returns the earliest cycle index where any phase or line-to-line current exceeds its
        /// threshold, or -1 when none does.
        /// </summary>
        private static int FindStartFaultIndex(WaveformDataObject rawData, double phaseThreshold, double phaseToPhaseThreshold)
        {
            List<int> possibleStartIndexes = new List<int>();

            // IA, IB and IC use the phase threshold, and the three differences use the
            // phase-to-phase one.
            List<Tuple<List<Complex>, PhaseMeasurementEnum, double>> list = new List<Tuple<List<Complex>, PhaseMeasurementEnum, double>>() {
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IAVector, PhaseMeasurementEnum.IA, phaseThreshold),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IBVector, PhaseMeasurementEnum.IB, phaseThreshold),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.ICVector, PhaseMeasurementEnum.IC, phaseThreshold),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IABVector, PhaseMeasurementEnum.LL_IA, phaseToPhaseThreshold),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.IBCVector, PhaseMeasurementEnum.LL_IB, phaseToPhaseThreshold),
                 new Tuple<List<Complex>, PhaseMeasurementEnum, double>(rawData.ICAVector, PhaseMeasurementEnum.LL_IC, phaseToPhaseThreshold),
               };

            foreach (var value in list)
            {
                int startFaultIndex = -1;

                startFaultIndex = FindFaultStartIndex(value.Item3, value.Item1);

                if (startFaultIndex >= 0)
                {
                    possibleStartIndexes.Add(startFaultIndex);
                }
            }

            // Fallback: a self-made nominal is taken from the 3 cycles before the first jump above
            // 1.5×, or from the first cycle when that jump comes early. The phase-to-phase
            // threshold is √3 larger. For example, a nominal of 100 gives 115 for a phase and
            // about 199.2 phase-to-phase.
            if (possibleStartIndexes.Count == 0)
            {
                foreach (var value in list)
                {
                    int counter = 0;
                    int startFaultIndex = -1;
                    double currentNominal = 0;
                    for (int i = 0; i < value.Item1.Count - 1; i++)
                    {
                        // Example: magnitudes 100, 100, 100, 100, 100, 400 jump at i = 4. counter
                        // becomes 3, and the nominal averages indices 3, 2 and 1, giving 100.
                        // Without any jump, counter stays 0 and the first cycle is used.
                        if (value.Item1[i + 1].Magnitude > value.Item1[i].Magnitude * 1.5)
                        {
                            if (i > 0)
                            {
                                counter = i - 1;
                            }
                            else
                            {
                                counter = i;
                            }

                            break;
                        }
                    }

                    if (counter < 3)
                    {
                        currentNominal = value.Item1.First().Magnitude;
                    }
                    else
                    {
                        double sum = 0.0;

                        for (int a = 0; a < 3; a++)
                        {
                            sum += value.Item1[counter - a].Magnitude;
                        }

                        currentNominal = sum / 3;
                    }

                    if (value.Item2 == PhaseMeasurementEnum.IA || value.Item2 == PhaseMeasurementEnum.IB || value.Item2 == PhaseMeasurementEnum.IC)
                    {
                        currentNominal = GetCurrentFaultThreshold(currentNominal);
                    }
                    else
                    {
                        currentNominal = GetPTPCurrentFaultThreshold(currentNominal);
                    }

                    startFaultIndex = FindFaultStartIndex(currentNominal, value.Item1);

                    // Fallback hits before index 2 are ignored because too few prefault cycles
                    // precede them.
                    if (startFaultIndex >= 2)
                    {
                        possibleStartIndexes.Add(startFaultIndex);
                    }
                }
            }

            if (possibleStartIndexes.Count == 0)
            {
                return -1;
            }

            // The earliest crossing over all phases wins.
            return possibleStartIndexes.Min();
        }

        /// <summary>
        /// Adds the static CurrentFaultThresholdPercentage margin: 100 becomes 115.
        /// </summary>
        private static double GetCurrentFaultThreshold(double currentNominal)
        {
            return currentNominal * (1 + CurrentFaultThresholdPercentage / 100);
        }

        private static double GetPTPCurrentFaultThreshold(double currentNominal)
        {
            return GetCurrentFaultThreshold(currentNominal) * Math.Sqrt(3);
        }

        /// <summary>
        /// Returns the first index whose magnitude is strictly above the threshold, or -1 when none
        /// is.
        /// </summary>
        private static int FindFaultStartIndex(double phaseThreshold, List<Complex> values)
        {
            int startFaultIndex = -1;

            for (int i = 0; i < values.Count; i++)
            {
                if (values[i].Magnitude > phaseThreshold)
                {
                    startFaultIndex = i;

                    break;
                }
            }

            return startFaultIndex;
        }

        /// <summary>
        /// With a user nominal, no request is made and phaseNominals stays null. Otherwise the
        /// server's nominals are returned with the request status.
        /// </summary>
        private PQZStatus DefineCurrentNominal(FaultDataContainer dataContainer, out Dictionary<PhaseMeasurementEnum, double> phaseNominals)
        {
            phaseNominals = null;
            if (dataContainer.CurrentNominal == null)
            {
                var measParamsRes = GetNominals(dataContainer.SourceMeasurementPoint, dataContainer.ReportStartTime, dataContainer.ReportEndTime);

                if (measParamsRes.Item1 == PQZStatus.OK)
                {
                    phaseNominals = measParamsRes.Item2;
                }
                return measParamsRes.Item1;
            }
            return PQZStatus.OK;
        }

        /// <summary>
        /// Classifies every cycle of the fault window, both ends included, then groups the cycles
        /// into events and gives each event a stable area. The value kept per cycle is a voltage
        /// magnitude chosen by the type: the faulted phase voltage, the line voltage of the pair,
        /// the largest phase voltage for BCGAB and BCGCA, or 0 for None. CalculateFaultEvents turns
        /// these values into MaxCurrent and AVGCurrent.
        /// </summary>
        private List<FaultEvent> FindFaultTypes(FaultDataContainer dataContainer, WaveformDataObject sourceData, FaultArea faultAreas)
        {
            List<FaultEvent> faultdetectedFaultEvents = null;

            // The prefault values must be set before GetFaultCycleSample reads them for every
            // cycle.
            sourceData.PreFaultCurrents = FindPreviousValues(sourceData, faultAreas.StartIndex, true, WINDOWOFFSET);
            sourceData.PreFaultVoltage = FindPreviousValues(sourceData, faultAreas.StartIndex, false, WINDOWOFFSET);

            List<Tuple<FaultType, int, double, bool>> faultTypePerCycle = new List<Tuple<FaultType, int, double, bool>>();

            for (int i = faultAreas.StartIndex; i <= faultAreas.EndIndex; i++)
            {
                FaultTypeCalcSample faultCalculation = GetFaultCycleSample(sourceData, i, dataContainer);

                FaultType fault = faultCalculation.GetFaultType(dataContainer, sourceData);
                double avgMaxCurrent = 0;

                switch (fault)
                {
                    case FaultType.aTog:
                        {
                            avgMaxCurrent = sourceData.VAVector[i].Magnitude;
                            break;
                        }
                    case FaultType.bTog:
                        {
                            avgMaxCurrent = sourceData.VBVector[i].Magnitude;
                            break;
                        }
                    case FaultType.cTog:
                        {
                            avgMaxCurrent = sourceData.VCVector[i].Magnitude;
                            break;
                        }
                    case FaultType.aTob:
                    case FaultType.cToaTog:
                        {
                            avgMaxCurrent = sourceData.VABVector[i].Magnitude;
                            break;
                        }
                    case FaultType.bToc:
                    case FaultType.aTobTog:
                        {
                            avgMaxCurrent = sourceData.VBCVector[i].Magnitude;
                            break;
                        }
                    case FaultType.cToa:
                    case FaultType.bTocTog:
                        {
                            avgMaxCurrent = sourceData.VCAVector[i].Magnitude;
                            break;
                        }
                    case FaultType.BCGAB:
                    case FaultType.BCGCA:
                        {
                            avgMaxCurrent = Math.Max(Math.Max(sourceData.VAVector[i].Magnitude, sourceData.VBVector[i].Magnitude), sourceData.VCVector[i].Magnitude);
                            break;
                        }
                    case FaultType.None:
                    default:
                        {
                            break;
                        }
                }

                faultTypePerCycle.Add(new Tuple<FaultType, int, double, bool>(fault, i, avgMaxCurrent, faultCalculation.Indication));
            }

            faultdetectedFaultEvents = CalculateFaultEvents(faultTypePerCycle, sourceData);

            for (int eCount = 0; eCount < faultdetectedFaultEvents.Count; eCount++)
            {
                FindStableFaultArea(sourceData, faultdetectedFaultEvents, eCount);
            }

            return faultdetectedFaultEvents;
        }

        /// <summary>
        /// Trims WINDOWOFFSET cycles from each end of the event, so [5, 20] becomes [6, 19].
        /// </summary>
        private static void FindStableAreaStandardDeviation(WaveformDataObject sourceData, List<FaultEvent> faultdetectedFaultEvents, int eCount)
        {
            faultdetectedFaultEvents[eCount].Single_Event_Stability_Area_Start = faultdetectedFaultEvents[eCount].StartIndex + WINDOWOFFSET;
            faultdetectedFaultEvents[eCount].Single_Event_Stability_Area_End = faultdetectedFaultEvents[eCount].EndIndex - WINDOWOFFSET;
        }

        /// <summary>
        /// Picks the stable area of one event from the current magnitude that matches its type. It
        /// writes the area back with Stable_Fault, which is 1 when a long enough window was found,
        /// and with the tolerance reached.
        /// </summary>
        private static void FindStableFaultArea(WaveformDataObject sourceData, List<FaultEvent> faultdetectedFaultEvents, int eCount)
        {
            FaultType PhaseType = faultdetectedFaultEvents[eCount].FaultType;
            int sIndex = faultdetectedFaultEvents[eCount].StartIndex;
            int eIndex = faultdetectedFaultEvents[eCount].EndIndex;
            int eventIndexRange = eIndex - sIndex;

            // The two n-by-n arrays are sized by the whole time vector, not by the event, so
            // memory grows with the square of the cycle count. 60 s at 50 Hz is about 3000 cycles,
            // which gives two arrays of roughly 9 million doubles each.
            double[,] I_Index_Between_Threshold = new double[sourceData.CommonTimeVector.Count, sourceData.CommonTimeVector.Count];
            double[,] Index_Range = new double[sourceData.CommonTimeVector.Count, sourceData.CommonTimeVector.Count];
            List<Complex> mag;
            double minStableRange = 2;

            // Events reaching here are never None, because CalculateFaultEvents drops them.
            if (PhaseType == FaultType.aTog)
            {
                mag = sourceData.IAVector;
            }
            else if (PhaseType == FaultType.bTog)
            {
                mag = sourceData.IBVector;
            }
            else if (PhaseType == FaultType.cTog)
            {
                mag = sourceData.ICVector;
            }
            else if (PhaseType == FaultType.aTob || PhaseType == FaultType.cToaTog)
            {
                mag = sourceData.IABVector;
            }
            else if (PhaseType == FaultType.bToc || PhaseType == FaultType.aTobTog)
            {
                mag = sourceData.IBCVector;
            }
            else if (PhaseType == FaultType.cToa || PhaseType == FaultType.bTocTog)
            {
                mag = sourceData.ICAVector;
            }
            else if (PhaseType == FaultType.BCGAB || PhaseType == FaultType.BCGCA)
            {
                mag = sourceData.IABVector;
            }
            else
            {
                mag = null;
            }

            // This sets the minimum stable length from the event length. For example, 4 to 5
            // cycles need 2, 6 to 9 cycles need 3, and anything longer needs 4.
            double minNoOfCycles;

            if (eventIndexRange <= minStableRange)
            {
                minNoOfCycles = 1;
            }
            else if (eventIndexRange > minStableRange && eventIndexRange <= 3)
            {
                minNoOfCycles = 1;
            }
            else if (eventIndexRange > 3 && eventIndexRange <= 5)
            {
                minNoOfCycles = 2;
            }
            else if (eventIndexRange > 5 && eventIndexRange <= 7)
            {
                minNoOfCycles = 3;
            }
            else if (eventIndexRange > 7 && eventIndexRange <= 9)
            {
                minNoOfCycles = 3;
            }
            else
            {
                minNoOfCycles = 4;
            }

            // The starting tolerance for the relative spread is 0.05 %. csf keeps this first value
            // as the step.
            double oldcsf = 0.0005;
            double csf = oldcsf;

            int count = 0;
            int loop = 0;
            int stableEvent = 0;

            int max_temp_loop = 200;  // Maximum loop counts to prevent too long or infinite loop
            int no_of_cycles = 0, i = 0, j = 0, minStartIndex = 0, maxStopIndex = 0, counter = 0;
            double avgCurrent = 0, maxCurrent = 0, minCurrent = 0, temp1 = 0, difference = 0, diffcurrent = 0;

            // This searches for the widest window [i, j] inside the event whose relative current
            // spread, (max - min) / avg, equals the minimum spread or is below the tolerance. If
            // that window spans fewer than minNoOfCycles, the tolerance grows by csf and the
            // search repeats, for at most 200 passes.
            while ((loop == 0) && (count < max_temp_loop))
            {
                count++;
                // Events of two or fewer cycles skip the search. A range of exactly 2 takes the
                // whole event, and a shorter range collapses to its start index. Stable_Fault
                // stays 0 in both cases.
                if (eventIndexRange <= minStableRange)
                {
                    loop = 1;
                    if (eventIndexRange == minStableRange)
                    {
                        minStartIndex = sIndex;
                        maxStopIndex = eIndex;
                        stableEvent = 0;
                    }
                    else
                    {
                        minStartIndex = sIndex;
                        maxStopIndex = sIndex;
                        stableEvent = 0;
                    }
                }
                else
                {
                    // Example: magnitudes 100, 101 and 99 over a window give an average of 100 and
                    // a spread of (101 - 99) / 100 = 0.02.
                    for (i = sIndex; i <= eIndex; i++)
                    {
                        for (j = i + 1; j <= eIndex; j++)
                        {
                            avgCurrent = 0;
                            maxCurrent = 0;
                            minCurrent = 100000000;
                            no_of_cycles = 0;

                            for (counter = i; counter <= j; counter++)
                            {
                                avgCurrent = avgCurrent + mag[counter].Magnitude;
                                no_of_cycles = no_of_cycles + 1;
                                if (mag[counter].Magnitude >= maxCurrent)
                                {
                                    maxCurrent = mag[counter].Magnitude;
                                }
                                if (mag[counter].Magnitude <= minCurrent)
                                {
                                    minCurrent = mag[counter].Magnitude;
                                }
                            }
                            avgCurrent = avgCurrent / no_of_cycles;
                            diffcurrent = maxCurrent - minCurrent;
                            diffcurrent = diffcurrent / avgCurrent;
                            I_Index_Between_Threshold[i, j] = diffcurrent;
                        }
                    }
                    // minCurrent is reused here to hold the smallest spread over all windows.
                    minCurrent = 100000000;
                    for (i = faultdetectedFaultEvents[eCount].StartIndex; i < eIndex + 1; i++)
                    {
                        for (j = i + 1; j < eIndex + 1; j++)
                        {
                            if (I_Index_Between_Threshold[i, j] <= minCurrent)
                            {
                                minCurrent = I_Index_Between_Threshold[i, j];

                            }
                        }
                    }
                    // Index_Range keeps the windows admitted in earlier passes, so a growing
                    // tolerance only adds windows.
                    for (i = sIndex; i <= eIndex; i++)
                    {
                        for (j = i + 1; j <= eIndex; j++)
                        {
                            // The exact equality with minCurrent keeps the single best-matching
                            // window even when the tolerance has not yet grown enough to admit any
                            // window.
                            if ((I_Index_Between_Threshold[i, j] == minCurrent) || (I_Index_Between_Threshold[i, j] < oldcsf))
                            {
                                Index_Range[i, j] = j - i;
                            }
                        }
                    }
                    temp1 = 0;
                    for (i = sIndex; i <= eIndex; i++)
                    {
                        for (j = i + 1; j <= eIndex; j++)
                        {

                            // Using >= means that among windows of equal length, the last one in
                            // scan order wins.
                            if (Index_Range[i, j] >= temp1)
                            {
                                temp1 = Index_Range[i, j];

                                minStartIndex = i;
                                maxStopIndex = j;
                            }
                        }
                    }
                    // The width in cycles; the window [10, 13] gives 3.
                    difference = maxStopIndex - minStartIndex;
                    if (difference < minNoOfCycles)
                    {
                        // The tolerance grows linearly: 0.0005, 0.001, 0.0015, and so on. After
                        // the full 200 passes it can reach 0.1005.
                        oldcsf = oldcsf + csf;
                        loop = 0;
                    }
                    else
                    {
                        stableEvent = 1;
                        loop = 1;

                    }
                }
            }

            // After 200 passes without success, the last chosen window is still written, with
            // Stable_Fault 0.
            faultdetectedFaultEvents[eCount].Single_Event_Stability_Area_Start = minStartIndex;
            faultdetectedFaultEvents[eCount].Single_Event_Stability_Area_End = maxStopIndex;
            faultdetectedFaultEvents[eCount].Stable_Fault = stableEvent;
            faultdetectedFaultEvents[eCount].Current_Stability_Factor = oldcsf;
        }

        /// <summary>
        /// Collapses the per-cycle types into runs of equal type. It keeps only defined types that
        /// last at least MINIMUM_STAIBLE_FAULT_LEN. It needs at least one cycle, because index 0 is
        /// read unconditionally.
        /// </summary>
        private static List<FaultEvent> CalculateFaultEvents(List<Tuple<FaultType, int, double, bool>> faultTypePerCycle, WaveformDataObject sourceData)
        {
            FaultType fault = faultTypePerCycle[0].Item1;

            int startIndex = 0;
            bool indicate = false;
            int counter = 0;
            double maxCurrent = 0;
            double avg = 0;

            List<FaultEvent> detectedFaultEvents = new List<FaultEvent>();

            // Example: the types A, A, B, B, B give a run of A over positions 0 to 1 and a run of
            // B over positions 2 to 4.
            for (int i = 0; i < faultTypePerCycle.Count; i++)
            {
                // On a type change, the finished run is closed at i - 1. The run's own
                // accumulators are not restarted, so the first run starts with counter 0 and avg 0
                // and includes cycle 0 twice.
                if (fault != faultTypePerCycle[i].Item1)
                {
                    FaultEvent fe = new FaultEvent();

                    // StartIndex and EndIndex take the cycle index from Item2, while startIndex
                    // and i are positions in the list.
                    fe.StartIndex = faultTypePerCycle[startIndex].Item2;
                    fe.EndIndex = faultTypePerCycle[i - 1].Item2;
                    fe.FaultType = fault;
                    fe.MaxCurrent = maxCurrent;
                    fe.Indicate = indicate;
                    fe.StartTime = sourceData.CommonTimeVector[fe.StartIndex];
                    fe.EndTime = sourceData.CommonTimeVector[fe.EndIndex];
                    fe.AVGCurrent = avg / counter;

                    detectedFaultEvents.Add(fe);

                    fault = faultTypePerCycle[i].Item1;

                    startIndex = i;
                    indicate = false;

                    if (faultTypePerCycle[i].Item4)
                    {
                        indicate = true;
                    }

                    counter = 1;
                    maxCurrent = faultTypePerCycle[i].Item3;
                    avg = faultTypePerCycle[i].Item3;

                    // When the change happens on the last cycle, a one-cycle run is closed here,
                    // because the else branch will not run for it.
                    if (i == faultTypePerCycle.Count - 1)
                    {
                        fe = new FaultEvent();

                        fe.StartIndex = faultTypePerCycle[startIndex].Item2;
                        fe.EndIndex = faultTypePerCycle[i].Item2;
                        fe.FaultType = fault;
                        fe.MaxCurrent = maxCurrent;
                        fe.StartTime = sourceData.CommonTimeVector[fe.StartIndex];
                        fe.EndTime = sourceData.CommonTimeVector[fe.EndIndex];
                        fe.Indicate = indicate;
                        fe.AVGCurrent = avg / counter;

                        detectedFaultEvents.Add(fe);
                    }
                }
                else
                {
                    counter++;
                    maxCurrent = Math.Max(maxCurrent, faultTypePerCycle[i].Item3);
                    avg = avg + faultTypePerCycle[i].Item3;

                    if (faultTypePerCycle[i].Item4)
                    {
                        indicate = true;
                    }

                    if (i == faultTypePerCycle.Count - 1)
                    {
                        FaultEvent fe = new FaultEvent();

                        fe.StartIndex = faultTypePerCycle[startIndex].Item2;
                        fe.EndIndex = faultTypePerCycle[i].Item2;
                        fe.FaultType = fault;
                        fe.MaxCurrent = maxCurrent;
                        fe.Indicate = indicate;
                        fe.StartTime = sourceData.CommonTimeVector[fe.StartIndex];
                        fe.EndTime = sourceData.CommonTimeVector[fe.EndIndex];
                        fe.AVGCurrent = avg / counter;

                        detectedFaultEvents.Add(fe);
                    }
                }
            }

            List<FaultEvent> faultWithDurations = new List<FaultEvent>();

            // Runs of type None, and runs shorter than MINIMUM_STAIBLE_FAULT_LEN, are dropped
            // here.
            foreach (var fe in detectedFaultEvents)
            {
                if (fe.FaultType != FaultType.None &&
                    fe.GetCycleDuration() >= FaultCalcUtils.MINIMUM_STAIBLE_FAULT_LEN)
                {
                    faultWithDurations.Add(fe);
                }
            }

            return faultWithDurations;
        }

        /// <summary>
        /// Collects, for one cycle, the amplitude and angle change of each voltage and current
        /// against its prefault value, plus angle differences between phases in the same cycle.
        /// FaultTypeCalcSample.GetFaultType then decides the type from these numbers.
        /// </summary>
        private FaultTypeCalcSample GetFaultCycleSample(WaveformDataObject sourceData, int stableIndex, FaultDataContainer dataContainer)
        {
            FaultTypeCalcSample faultSource1
                = new FaultTypeCalcSample();

            // Voltage amplitude changes are always measured against the prefault voltages.
            faultSource1.DeltaAmplitudeVA = SetDeltaAmplitude(stableIndex, sourceData.PreFaultVoltage[PhaseMeasurementEnum.UV1N], sourceData.VAVector[stableIndex]);
            faultSource1.DeltaAmplitudeVB = SetDeltaAmplitude(stableIndex, sourceData.PreFaultVoltage[PhaseMeasurementEnum.UV2N], sourceData.VBVector[stableIndex]);
            faultSource1.DeltaAmplitudeVC = SetDeltaAmplitude(stableIndex, sourceData.PreFaultVoltage[PhaseMeasurementEnum.UV3N], sourceData.VCVector[stableIndex]);
            faultSource1.DeltaAmplitudeVAB = SetDeltaAmplitude(stableIndex, sourceData.PreFaultVoltage[PhaseMeasurementEnum.LL_VA], sourceData.VABVector[stableIndex]);
            faultSource1.DeltaAmplitudeVBC = SetDeltaAmplitude(stableIndex, sourceData.PreFaultVoltage[PhaseMeasurementEnum.LL_VB], sourceData.VBCVector[stableIndex]);
            faultSource1.DeltaAmplitudeVCA = SetDeltaAmplitude(stableIndex, sourceData.PreFaultVoltage[PhaseMeasurementEnum.LL_VC], sourceData.VCAVector[stableIndex]);

            double currentNominal = 0.0;

            // With a user nominal, the current amplitude changes are taken against that nominal as
            // a real phasor: a nominal of 100 and a sample of 250 give +150. The current angle
            // changes still use the prefault phasors.
            if (dataContainer.CurrentNominal != null)
            {
                currentNominal = dataContainer.CurrentNominal.Value;

                faultSource1.DeltaAmplitudeIA = SetDeltaAmplitude(stableIndex, currentNominal, sourceData.IAVector[stableIndex]);
                faultSource1.DeltaAmplitudeIB = SetDeltaAmplitude(stableIndex, currentNominal, sourceData.IBVector[stableIndex]);
                faultSource1.DeltaAmplitudeIC = SetDeltaAmplitude(stableIndex, currentNominal, sourceData.ICVector[stableIndex]);
            }
            else
            {
                faultSource1.DeltaAmplitudeIA = SetDeltaAmplitude(stableIndex, sourceData.PreFaultCurrents[PhaseMeasurementEnum.IA], sourceData.IAVector[stableIndex]);
                faultSource1.DeltaAmplitudeIB = SetDeltaAmplitude(stableIndex, sourceData.PreFaultCurrents[PhaseMeasurementEnum.IB], sourceData.IBVector[stableIndex]);
                faultSource1.DeltaAmplitudeIC = SetDeltaAmplitude(stableIndex, sourceData.PreFaultCurrents[PhaseMeasurementEnum.IC], sourceData.ICVector[stableIndex]);
            }

            faultSource1.DeltaPhaseVA = SetDeltaPhase(stableIndex, sourceData.PreFaultVoltage[PhaseMeasurementEnum.UV1N], sourceData.VAVector[stableIndex]);
            faultSource1.DeltaPhaseVB = SetDeltaPhase(stableIndex, sourceData.PreFaultVoltage[PhaseMeasurementEnum.UV2N], sourceData.VBVector[stableIndex]);
            faultSource1.DeltaPhaseVC = SetDeltaPhase(stableIndex, sourceData.PreFaultVoltage[PhaseMeasurementEnum.UV3N], sourceData.VCVector[stableIndex]);
            faultSource1.DeltaPhaseVAB = SetDeltaPhase(stableIndex, sourceData.PreFaultVoltage[PhaseMeasurementEnum.LL_VA], sourceData.VABVector[stableIndex]);
            faultSource1.DeltaPhaseVBC = SetDeltaPhase(stableIndex, sourceData.PreFaultVoltage[PhaseMeasurementEnum.LL_VB], sourceData.VBCVector[stableIndex]);
            faultSource1.DeltaPhaseVCA = SetDeltaPhase(stableIndex, sourceData.PreFaultVoltage[PhaseMeasurementEnum.LL_VC], sourceData.VCAVector[stableIndex]);

            faultSource1.DeltaPhaseIA = SetDeltaPhase(stableIndex, sourceData.PreFaultCurrents[PhaseMeasurementEnum.IA], sourceData.IAVector[stableIndex]);
            faultSource1.DeltaPhaseIB = SetDeltaPhase(stableIndex, sourceData.PreFaultCurrents[PhaseMeasurementEnum.IB], sourceData.IBVector[stableIndex]);
            faultSource1.DeltaPhaseIC = SetDeltaPhase(stableIndex, sourceData.PreFaultCurrents[PhaseMeasurementEnum.IC], sourceData.ICVector[stableIndex]);

            // Angle differences between phases in this same cycle, such as VA against VB, in
            // degrees.
            faultSource1.DeltaPhaseVAtoVB = SetDeltaPhase(stableIndex, sourceData.VAVector[stableIndex], sourceData.VBVector[stableIndex]);
            faultSource1.DeltaPhaseVBtoVC = SetDeltaPhase(stableIndex, sourceData.VBVector[stableIndex], sourceData.VCVector[stableIndex]);
            faultSource1.DeltaPhaseVCtoVA = SetDeltaPhase(stableIndex, sourceData.VCVector[stableIndex], sourceData.VAVector[stableIndex]);
            faultSource1.DeltaPhaseVABtoVBC = SetDeltaPhase(stableIndex, sourceData.VABVector[stableIndex], sourceData.VBCVector[stableIndex]);
            faultSource1.DeltaPhaseVBCtoVCA = SetDeltaPhase(stableIndex, sourceData.VBCVector[stableIndex], sourceData.VCAVector[stableIndex]);
            faultSource1.DeltaPhaseVCAtoVAB = SetDeltaPhase(stableIndex, sourceData.VCAVector[stableIndex], sourceData.VABVector[stableIndex]);

            faultSource1.DeltaPhaseIAtoIB = SetDeltaPhase(stableIndex, sourceData.IAVector[stableIndex], sourceData.IBVector[stableIndex]);
            faultSource1.DeltaPhaseIBtoIC = SetDeltaPhase(stableIndex, sourceData.IBVector[stableIndex], sourceData.ICVector[stableIndex]);
            faultSource1.DeltaPhaseICtoIA = SetDeltaPhase(stableIndex, sourceData.ICVector[stableIndex], sourceData.IAVector[stableIndex]);
            faultSource1.DeltaPhaseIABtoIBC = SetDeltaPhase(stableIndex, sourceData.IABVector[stableIndex], sourceData.IBCVector[stableIndex]);
            faultSource1.DeltaPhaseIBCtoICA = SetDeltaPhase(stableIndex, sourceData.IBCVector[stableIndex], sourceData.ICAVector[stableIndex]);
            faultSource1.DeltaPhaseICAtoIAB = SetDeltaPhase(stableIndex, sourceData.ICAVector[stableIndex], sourceData.IABVector[stableIndex]);

            faultSource1.DeltaPhaseVBCtoVB = SetDeltaPhase(stableIndex, sourceData.VBCVector[stableIndex], sourceData.VBVector[stableIndex]);
            faultSource1.DeltaPhaseVCAtoVA = SetDeltaPhase(stableIndex, sourceData.VCAVector[stableIndex], sourceData.VAVector[stableIndex]);
            faultSource1.DeltaPhaseVCAtoVC = SetDeltaPhase(stableIndex, sourceData.VCAVector[stableIndex], sourceData.VCVector[stableIndex]);
            faultSource1.DeltaPhaseVABtoVA = SetDeltaPhase(stableIndex, sourceData.VABVector[stableIndex], sourceData.VAVector[stableIndex]);

            return faultSource1;
        }

        /// <summary>
        /// Complex.Phase is in radians within (-π, π], so both angles are turned into degrees
        /// first. Example: a prefault angle of 170° and a sample angle of -170° give 340.
        /// </summary>
        private double SetDeltaPhase(int stableIndex, Complex preFault, Complex value)
        {
            double arg1 = (value.Phase / Math.PI) * 180;

            double arg = (preFault.Phase / Math.PI) * 180;
            // Prefault angle minus sample angle, in degrees. It is not wrapped, so the result can
            // fall outside ±180.
            double newArg = arg - arg1;
            double deltaPhase = newArg;

            return deltaPhase;
        }

        private double SetDeltaAmplitude(int stableIndex, Complex preFault, Complex value)
        {
            double samplecurrent = 0;

            double magnitudePreFault = preFault.Magnitude;

            samplecurrent = value.Magnitude;

            // The result is the percent change from prefault. For example, a prefault of 100 and a
            // sample of 80 give -20. A zero prefault magnitude gives an infinity or NaN.
            double differance = -1 * (magnitudePreFault - samplecurrent);
            double diffPercentage = differance / magnitudePreFault * 100;

            return diffPercentage;
        }

        /// <summary>
        /// Fetches instantaneous waveforms in chunks of at most 60 s and turns each window of one
        /// cycle into phasors. It builds phase, line-to-line and symmetrical-component vectors of
        /// equal length, all aligned to CommonTimeVector.
        /// </summary>
        private Tuple<PQZStatus, WaveformDataObject> GetRawData(PQZDateTime reportStartTime, PQZDateTime reportEndTime, MeasurementPointBaseInfo sourceMeasurementPoint, double frequency, bool isMultiSection)
        {
            PQZStatus status = PQZStatus.OK;
            WaveformDataObject rawData = new WaveformDataObject();


            // For example, a 61 s window is refused at once.
            if (reportEndTime - reportStartTime > MAX_REPORT_DURATION)
            {
                WriteLog("Report time range too long :"
                        + (reportEndTime - reportStartTime).ToString(),
                    EventLogEntryType.Error
                    );

                return new Tuple<PQZStatus, WaveformDataObject>(PQZStatus.RawdataRangeTooLong, rawData);
            }

            // An empty or reversed window is refused.
            if (reportStartTime > reportEndTime || reportStartTime == reportEndTime)
            {
                WriteLog("Invalid time rage :"
                        + reportStartTime.ToString()
                        + " " + reportEndTime.ToString()
                    , type: EventLogEntryType.Error);

                return new Tuple<PQZStatus, WaveformDataObject>(PQZStatus.DataRetrievalError, rawData);
            }

            try
            {
                // The fetch starts 200 ms before the report start, so prefault cycles exist ahead
                // of the fault.
                PQZDateTime dayTrackTime = new PQZDateTime(reportStartTime.TicksTelroLor - PQZTimeSpan.FromMilliseconds(200).TicksTelroLor);

                // All six waveforms use the BCYC calculation base and the point's feeder.
                CalculationBase waveformCalctype = CalculationBase.BCYC;
                var waveformCurrentA = AlgorithmUtils.CreateWaveform(PhaseMeasurementEnum.UI1, sourceMeasurementPoint.Feeder, waveformCalctype);
                var waveformCurrentB = AlgorithmUtils.CreateWaveform(PhaseMeasurementEnum.UI2, sourceMeasurementPoint.Feeder, waveformCalctype);
                var waveformCurrentC = AlgorithmUtils.CreateWaveform(PhaseMeasurementEnum.UI3, sourceMeasurementPoint.Feeder, waveformCalctype);

                var waveformVoltageA = AlgorithmUtils.CreateWaveform(PhaseMeasurementEnum.UV1N, sourceMeasurementPoint.Feeder, waveformCalctype);
                var waveformVoltageB = AlgorithmUtils.CreateWaveform(PhaseMeasurementEnum.UV2N, sourceMeasurementPoint.Feeder, waveformCalctype);
                var waveformVoltageC = AlgorithmUtils.CreateWaveform(PhaseMeasurementEnum.UV3N, sourceMeasurementPoint.Feeder, waveformCalctype);

                List<PQZDateTime> pqZDateTimes = new List<PQZDateTime>();

                do
                {
                    // Each chunk ends 60 s after its start, clipped to the report end.
                    PQZDateTime localEndTime = dayTrackTime.Add(MAX_RAW_REQUEST_DURATION);

                    if (localEndTime > reportEndTime)
                    {
                        localEndTime = reportEndTime;
                    }

                    List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>()
                                            {
                                                    waveformCurrentA,
                                                    waveformCurrentB,
                                                    waveformCurrentC,
                                                    waveformVoltageA,
                                                    waveformVoltageB,
                                                    waveformVoltageC
                                            };

                    // A server error record yields a null record, and reading it below lands in
                    // the catch as GENERAL_ERROR.
                    var returnRecordRes = GetMeasurementParameters(dayTrackTime,
                                                                    localEndTime,
                                                                    sourceMeasurementPoint.ID,
                                                                    sourceMeasurementPoint.Feeder,
                                                                    CalculationTypeEnum.Average,
                                                                    parameters);

                    MeasurementParameterAndValues measurementParameterAndValuesIA, measurementParameterAndValuesIB, measurementParameterAndValuesIC;
                    MeasurementParameterAndValues measurementParameterAndValuesVA, measurementParameterAndValuesVB, measurementParameterAndValuesVC;

                    // Any missing phase ends the whole fetch with RawdataNotFoundPerIndex. Phasors
                    // from earlier chunks stay in rawData, but CommonTimeVector is not set.
                    if (returnRecordRes.Item1.MeasurementContainer.TryGetValue(waveformCurrentA, out measurementParameterAndValuesIA) == false)
                    {
                        return new Tuple<PQZStatus, WaveformDataObject>(PQZStatus.RawdataNotFoundPerIndex, rawData);
                    }

                    if (returnRecordRes.Item1.MeasurementContainer.TryGetValue(waveformCurrentB, out measurementParameterAndValuesIB) == false)
                    {
                        return new Tuple<PQZStatus, WaveformDataObject>(PQZStatus.RawdataNotFoundPerIndex, rawData);
                    }

                    if (returnRecordRes.Item1.MeasurementContainer.TryGetValue(waveformCurrentC, out measurementParameterAndValuesIC) == false)
                    {
                        return new Tuple<PQZStatus, WaveformDataObject>(PQZStatus.RawdataNotFoundPerIndex, rawData);
                    }

                    if (returnRecordRes.Item1.MeasurementContainer.TryGetValue(waveformVoltageA, out measurementParameterAndValuesVA) == false)
                    {
                        return new Tuple<PQZStatus, WaveformDataObject>(PQZStatus.RawdataNotFoundPerIndex, rawData);
                    }

                    if (returnRecordRes.Item1.MeasurementContainer.TryGetValue(waveformVoltageB, out measurementParameterAndValuesVB) == false)
                    {
                        return new Tuple<PQZStatus, WaveformDataObject>(PQZStatus.RawdataNotFoundPerIndex, rawData);
                    }

                    if (returnRecordRes.Item1.MeasurementContainer.TryGetValue(waveformVoltageC, out measurementParameterAndValuesVC) == false)
                    {
                        return new Tuple<PQZStatus, WaveformDataObject>(PQZStatus.RawdataNotFoundPerIndex, rawData);
                    }

                    if (returnRecordRes.Item1.DataTimeStamps.Count == 0)
                    {
                        return new Tuple<PQZStatus, WaveformDataObject>(PQZStatus.RawdataNotFoundPerIndex, rawData);
                    }

                    // Each chunk overwrites the Full* fields, so only the last chunk's raw samples
                    // remain. The phasor vectors keep accumulating across chunks.
                    rawData.FullTimeVector = returnRecordRes.Item1.DataTimeStamps;

                    rawData.FullWaveformIA = measurementParameterAndValuesIA;
                    rawData.FullWaveformIB = measurementParameterAndValuesIB;
                    rawData.FullWaveformIC = measurementParameterAndValuesIC;

                    rawData.FullWaveformVA = measurementParameterAndValuesVA;
                    rawData.FullWaveformVB = measurementParameterAndValuesVB;
                    rawData.FullWaveformVC = measurementParameterAndValuesVC;

                    // Samples per cycle are measured for each chunk from its IA samples, its time
                    // span and the frequency.
                    int sampleCount = AlgorithmUtils.GetNumberOfSamplesPerCycleFromWaveform(measurementParameterAndValuesIA.MeasurementValues, returnRecordRes.Item1.StartTime, returnRecordRes.Item1.EndTime, frequency);

                    // Samples per cycle are fixed on the first fetch for the task's lifetime, so
                    // later runs reuse the same window step.
                    if (numberOfSamplesPerCalc < 0)
                        numberOfSamplesPerCalc = sampleCount;

                    int step = 0;

                    // With WINDOWOFFSET at 1, the step equals one cycle.
                    int windowSize = numberOfSamplesPerCalc / WINDOWOFFSET;

                    // The window advances by one cycle, because WINDOWOFFSET is 1. For example,
                    // 256 samples per cycle gives steps of 256.
                    for (int i = step; i + sampleCount < measurementParameterAndValuesIA.MeasurementValues.Count; i = i + windowSize)
                    {
                        // Only whole windows are used: 1024 samples at 256 per cycle give windows
                        // at 0, 256 and 512, since 768 + 256 is not below 1024. Each phasor is
                        // stamped with the time of its window's first sample.
                        pqZDateTimes.Add(returnRecordRes.Item1.DataTimeStamps[i]);

                        Complex valueIA = AlgorithmUtils.CalculateValue(measurementParameterAndValuesIA, i, sampleCount, isMultiSection);
                        Complex valueIB = AlgorithmUtils.CalculateValue(measurementParameterAndValuesIB, i, sampleCount, isMultiSection);
                        Complex valueIC = AlgorithmUtils.CalculateValue(measurementParameterAndValuesIC, i, sampleCount, isMultiSection);

                        Complex valueVA = AlgorithmUtils.CalculateValue(measurementParameterAndValuesVA, i, sampleCount, isMultiSection);
                        Complex valueVB = AlgorithmUtils.CalculateValue(measurementParameterAndValuesVB, i, sampleCount, isMultiSection);
                        Complex valueVC = AlgorithmUtils.CalculateValue(measurementParameterAndValuesVC, i, sampleCount, isMultiSection);

                        //phase - to phase 
                        Complex valueIAB = valueIA - valueIB;
                        // Line-to-line values are plain phasor differences, so in a balanced
                        // system each has √3 times the phase magnitude.
                        Complex valueIBC = valueIB - valueIC;
                        Complex valueICA = valueIC - valueIA;

                        Complex valueVAB = valueVA - valueVB;
                        Complex valueVBC = valueVB - valueVC;
                        Complex valueVCA = valueVC - valueVA;

                        //calculate I012
                        Complex valueI0 = (valueIA + valueIB + valueIC) / 3;
                        // Symmetrical components use a = 1∠120° and a² = 1∠240°. I1 = (IA + a·IB +
                        // a²·IC) / 3, and I2 swaps the two coefficients.
                        Complex valueI1 = (valueIA + a_coeff * valueIB + a_sqr_coeef * valueIC) / 3;
                        Complex valueI2 = (valueIA + a_sqr_coeef * valueIB + a_coeff * valueIC) / 3;

                        //calculate U012
                        Complex valueU0 = (valueVA + valueVB + valueVC) / 3;
                        // The voltage sequence values use the same a and a² as the currents.
                        Complex valueU1 = (valueVA + a_coeff * valueVB + a_sqr_coeef * valueVC) / 3;
                        Complex valueU2 = (valueVA + a_sqr_coeef * valueVB + a_coeff * valueVC) / 3;

                        // Every vector grows by one entry per window, so all of them stay the same
                        // length as the time list.
                        rawData.IAVector.Add(valueIA);
                        rawData.IBVector.Add(valueIB);
                        rawData.ICVector.Add(valueIC);

                        rawData.IABVector.Add(valueIAB);
                        rawData.IBCVector.Add(valueIBC);
                        rawData.ICAVector.Add(valueICA);

                        rawData.VAVector.Add(valueVA);
                        rawData.VBVector.Add(valueVB);
                        rawData.VCVector.Add(valueVC);

                        rawData.VABVector.Add(valueVAB);
                        rawData.VBCVector.Add(valueVBC);
                        rawData.VCAVector.Add(valueVCA);

                        rawData.I0Vector.Add(valueI0);
                        rawData.I1Vector.Add(valueI1);
                        rawData.I2Vector.Add(valueI2);

                        rawData.V0Vector.Add(valueU0);
                        rawData.V1Vector.Add(valueU1);
                        rawData.V2Vector.Add(valueU2);
                    }

                    // The next chunk starts exactly 60 s later, and the loop stops once that
                    // passes the report end.
                    dayTrackTime = dayTrackTime.Add(MAX_RAW_REQUEST_DURATION);
                }
                while (dayTrackTime < reportEndTime);

                // Set only after all chunks succeed, so early returns leave it unset.
                rawData.CommonTimeVector = pqZDateTimes;
            }
            catch (Exception ex)
            {
                // Any exception returns GENERAL_ERROR together with whatever was collected so far.
                status = PQZStatus.GENERAL_ERROR;
                WriteLog(ex.ToString(), EventLogEntryType.Error);
            }

            return new Tuple<PQZStatus, WaveformDataObject>(status, rawData);
        }

        /// <summary>
        /// Returns the first sample equal to 0, or the sample after the first change from negative
        /// to positive, or -1 when neither occurs. Every value is read as
        /// FENROBEXValue&lt;float&gt;.
        /// </summary>
        private int FindFirstStartOfCycle(List<BaseValue> measurementValues)
        {
            for (int i = 0; i < measurementValues.Count; i++)
            {
                if (i < measurementValues.Count - 1)
                {
                    var value1 = measurementValues[i] as FENROBEXValue<float>;
                    var value2 = measurementValues[i + 1] as FENROBEXValue<float>;

                    if (value1.Value == 0)
                    {
                        return i;
                    }

                    if (value2.Value == 0)
                    {
                        return i + 1;
                    }

                    if (value1.Value < 0 && value2.Value > 0 || value1.Value < 0 && value2.Value > 0)
                    {
                        return i + 1;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// One-ended runs fill the S point and copy its name and device type onto the container.
        /// Two-ended runs fill both points. Exceptions are only logged.
        /// </summary>
        private void FillAdditionalData(FaultDataContainer dataContainer)
        {
            try
            {
                switch (dataContainer.AlgorithType)
                {
                    case AlgorithmType.TakagiOneEnd:
                    case AlgorithmType.TakagiOnceEndWithAngleCorrection:
                    case AlgorithmType.Simple:
                    case AlgorithmType.OneEndedSI:
                        {
                            FillMeasurementPointConfigurations(dataContainer.SourceMeasurementPoint);
                            dataContainer.OneEndVirtualName = dataContainer.SourceMeasurementPoint.VirtualName;
                            dataContainer.DeviceType = dataContainer.SourceMeasurementPoint.DeviceType;
                            break;
                        }
                    case AlgorithmType.TwoEndedSimple:
                    case AlgorithmType.TwoEndedNegativeSequenceImpedance:
                        {
                            FillMeasurementPointConfigurations(dataContainer.SourceMeasurementPoint);
                            FillMeasurementPointConfigurations(dataContainer.RMeasurementPoint);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogError("Fault location error: " + ex.Message);
            }
        }

        /// <summary>
        /// Asks in one request for the component name, its device type and the feeder name. A
        /// device type that parses as ComponentUnitTypeEnum is replaced by that value's
        /// description, and other strings are kept as they are. Absent values leave the point
        /// unchanged.
        /// </summary>
        private void FillMeasurementPointConfigurations(MeasurementPointBaseInfo baseInfo)
        {
            FENROBEXRequest request = new FENROBEXRequest();

            ConfigurationParameterBase feederName = new NetworkFeederConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.STRING, baseInfo.Feeder, false);
            ConfigurationParameterBase name = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.STD_NAME);
            ConfigurationParameterBase deviceType = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.DeviceType);

            GetInstantConfigurationRecord record1 = new GetInstantConfigurationRecord(baseInfo.ID, new List<ConfigurationParameterBase>() { name, deviceType, feederName });

            request.AddRecord(record1);

            byte[] reqBytes = PQZBinaryWriter.WriteMessage(request);
            FENROBEXResponse res = PQZBinaryReader.ReadMessage(_binaryRequest(reqBytes)) as FENROBEXResponse;

            FENROBEXRecordBase recordRes = res.GetRecord(0);

            if (recordRes is InstantConfigurationRecord instantRec)
            {

                if (instantRec != null)
                {
                    if (instantRec.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_NAME, out string virtualName))
                    {
                        baseInfo.VirtualName = virtualName;
                    }

                    if (instantRec.Configuration.TryGetConfigurationValue<string>(StandardConfigurationEnum.DeviceType, out string devType))
                    {
                        if (Enum.TryParse<ComponentUnitTypeEnum>(devType, out ComponentUnitTypeEnum resType))
                        {
                            baseInfo.DeviceType = EnumHelper.Description(resType);
                        }
                        else
                        {
                            baseInfo.DeviceType = devType;
                        }

                    }
                    if (instantRec.Configuration.TryGetConfigurationValue<string>(feederName, out string fName))
                    {
                        baseInfo.FeederName = fName;
                    }
                }
            }
        }

        /// <summary>
        /// Calls assignMethod only when the parameter is non-null and present in the record.
        /// </summary>
        private void FillValues(NetworkFeederMeasurementParameter waveformCurrentA, BaseDataRecord record, Action<MeasurementParameterAndValues> assignMethod)
        {
            if (waveformCurrentA != null && record.MeasurementContainer.TryGetValue(waveformCurrentA, out MeasurementParameterAndValues paramAndVAlues))
            {
                assignMethod(paramAndVAlues);
            }
        }

        /// <summary>
        /// An instantaneous waveform parameter with 10-period sync and linear averaging. The
        /// overload below lets the caller choose the base, quantity and sync.
        /// </summary>
        protected NetworkFeederMeasurementParameter CreateWaveform(PhaseMeasurementEnum phase, uint feeder)
        {
            return new NetworkFeederMeasurementParameter(0, 0, feeder, phase, Group.Waveform, new SyncInterval(IntervalSynchronized.Sync10Periods), CalculationBase.Base10Period, QuantityEnum.Instantaneous, AvgCalculationType.Linear);
        }

        protected NetworkFeederMeasurementParameter CreateWaveform(PhaseMeasurementEnum phase, uint feeder, CalculationBase cb, QuantityEnum q, SyncInterval sync)
        {
            return new NetworkFeederMeasurementParameter(0, 0, feeder, phase, Group.Waveform, sync, cb, q);
        }

        /// <summary>
        /// Maps each algorithm type to its distance engine, and every engine gets the same request
        /// function and container. Any other type throws NotSupportedException.
        /// </summary>
        private BaseAlgorithmEngine CreateFaultEngine(Func<FENROBEXRequest, FENROBEXResponse> sendRequest, FaultDataContainer dataContainer)
        {
            switch (dataContainer.AlgorithType)
            {
                case AlgorithmType.Simple:
                    {
                        return new SimpleAlgorithmEngine(SendRequest, dataContainer);
                    }
                case AlgorithmType.TakagiOneEnd:
                    {
                        return new TakagiOneTerminalEngine(SendRequest, dataContainer);
                    }
                case AlgorithmType.TakagiOnceEndWithAngleCorrection:
                    {
                        return new TakagiOneTerminalModifiedEngine(SendRequest, dataContainer);
                    }
                case AlgorithmType.TwoEndedNegativeSequenceImpedance:
                    {
                        return new TwoEndedSourceImpedanceEngine(SendRequest, dataContainer);
                    }
                case AlgorithmType.TwoEndedSimple:
                    {
                        return new SimpleTwoEndMethodEngine(SendRequest, dataContainer);
                    }
                case AlgorithmType.OneEndedSI:
                    {
                        return new OneEndSourceImpedance(SendRequest, dataContainer);
                    }
                default: { throw new NotSupportedException(); }
            }
        }

        /// <summary>
        /// Sends an UpdateEventWithData operation for the event on the given component, carrying
        /// AdditionalData XML with the distance. When a container with faults is given, the XML
        /// also holds the "distance#type" list. Errors while building the list are swallowed so the
        /// distance is still sent, and the reply is not read.
        /// </summary>
        private void UpdateEventWithDistance(long eventID, double faultDistance, Guid opbjectID, FaultDataContainer dataContainer = null)
        {
            ConfigurationParameterAndValueContainer additionalDataParam = new ConfigurationParameterAndValueContainer();
            additionalDataParam.AddParamWithValue(StandardConfigurationEnum.FaultLocationDistance, faultDistance);

            try
            {
                if (dataContainer != null)
                {
                    if (dataContainer.DetectedFaults != null && dataContainer.DetectedFaults.Count > 0)
                    {
                        ListValuesContainer<string> values = new ListValuesContainer<string>();

                        foreach (var fault in dataContainer.DetectedFaults)
                        {
                            string str = string.Format("{0}#{1}", fault.GetDistance() * dataContainer.Line_Length, (byte)fault.FaultType);
                            values.Add(str);
                        }

                        additionalDataParam.AddParamWithValue(StandardConfigurationEnum.FaultLocationDetected, values);
                    }

                }
            }
            catch
            {

            }
            string xmlConfigurationForAdditionalData = PQZxmlWriter.WriteParameterAndValueContainer(additionalDataParam);

            ConfigurationParameterAndValueContainer opParam = new ConfigurationParameterAndValueContainer();
            opParam.AddParamWithValue(StandardConfigurationEnum.EventID, eventID);
            opParam.AddParamWithValue(StandardConfigurationEnum.AdditionalData, xmlConfigurationForAdditionalData);

            var mRecord = new OperationRequestRecord(opbjectID, OperationType.UpdateEventWithData, opParam);

            FENROBEXRequest request = new FENROBEXRequest();
            request.AddRecord(mRecord);
            SendRequest(request);
        }

        /// <summary>
        /// Reads the point's frequency configuration over the window and uses the first entry of
        /// the time-to-configuration map. An empty map or a missing value gives
        /// ConfigurationParameterWasntFound with NaN, and an error record passes its own status on.
        /// </summary>
        private Tuple<double, PQZStatus> GetFrequency(MeasurementPointBaseInfo measPoint, PQZDateTime start, PQZDateTime end)
        {
            var configParam = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.Frequency);

            List<ConfigurationParameterBase> cParams = new List<ConfigurationParameterBase>() { configParam };

            PQZStatus status = PQZStatus.OK;

            FENROBEXRequest request = new FENROBEXRequest();
            double frequency = double.NaN;

            GetBaseConfigurationRecord record1 = new GetBaseConfigurationRecord(measPoint.ID, start, end, cParams, false);
            request.AddRecord(record1);

            byte[] reqBytes = PQZBinaryWriter.WriteMessage(request);
            FENROBEXResponse res = PQZBinaryReader.ReadMessage(_binaryRequest(reqBytes)) as FENROBEXResponse;

            FENROBEXRecordBase recordRes = res.GetRecord(0);
            if (recordRes is ErrorRecord)
            {
                status = (recordRes as ErrorRecord).Status;
            }
            else if (recordRes is BaseConfigurationRecord bRecord)
            {
                if (bRecord.TimeToConfigurationContainerDictionary.Count == 0)
                {
                    return new Tuple<double, PQZStatus>(frequency, PQZStatus.ConfigurationParameterWasntFound);
                }

                if (!bRecord.TimeToConfigurationContainerDictionary.First().Value.TryGetConfigurationValue<double>(configParam, out frequency))
                {
                    status = PQZStatus.ConfigurationParameterWasntFound;
                }
                else
                {
                    status = PQZStatus.OK;
                }
            }

            return new Tuple<double, PQZStatus>(frequency, status);
        }

        /// <summary>
        /// Parses the electrical systems map from the first configuration entry and returns the
        /// topology of the point's feeder. A missing map or feeder gives Isolated with status OK,
        /// and an error record gives Isolated with its status.
        /// </summary>
        private Tuple<PQZStatus, TopologyEnum> GetTopology(PQZDateTime startTime, PQZDateTime endTime, MeasurementPointBaseInfo measPoint)
        {
            FENROBEXRequest request = new FENROBEXRequest();

            List<ConfigurationParameterBase> cParams = new List<ConfigurationParameterBase>() { StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.ElectricalSystemsMap) };

            GetBaseConfigurationRecord record1 = new GetBaseConfigurationRecord(measPoint.ID, startTime, endTime, cParams, false);
            request.AddRecord(record1);

            byte[] reqBytes = PQZBinaryWriter.WriteMessage(request);
            FENROBEXResponse res = PQZBinaryReader.ReadMessage(_binaryRequest(reqBytes)) as FENROBEXResponse;

            FENROBEXRecordBase recordRes = res.GetRecord(0);
            if (recordRes is ErrorRecord)
            {
                return new Tuple<PQZStatus, TopologyEnum>(((ErrorRecord)recordRes).Status, TopologyEnum.Isolated);
            }

            if (recordRes is BaseConfigurationRecord bRecord)
            {
                if (bRecord.TimeToConfigurationContainerDictionary.First().Value.TryGetConfigurationValue<string>(StandardConfigurationEnum.ElectricalSystemsMap, out string xmlNetworkConfig))
                {
                    // Only the topology-per-feeder map is used from this call; the other maps are
                    // read and then dropped.
                    XMLSystemElectricalMappingUtils.ReadNetworksWithFeedersMap(xmlNetworkConfig, out Dictionary<uint, TopologyEnum> topologyPerFeeder, out Dictionary<uint, List<uint>> networkFeedersMap, out List<uint> islandedFeeders, out Dictionary<ChannelTypeEnum, List<uint>> ChannelTypeFeedersMap, out Dictionary<uint, TagConfigEnum> feederTagConfigMap, out Dictionary<uint, string> feederNominalVoltageMap, out Dictionary<uint, string> feederNominalPhaseVoltageMap, out Dictionary<uint, string> feederNominalCurrentMap, out Dictionary<uint, Data.Common.Units.UnitBase> feederVMagnitudeUnitMap, out HashSet<uint> invalidNetworks);

                    if (topologyPerFeeder.TryGetValue(measPoint.Feeder, out TopologyEnum top))
                    {
                        return new Tuple<PQZStatus, TopologyEnum>(PQZStatus.OK, top);
                    }
                }
            }

            return new Tuple<PQZStatus, TopologyEnum>(PQZStatus.OK, TopologyEnum.Isolated);
        }

        /// <summary>
        /// Sends one base-data request with the HonorTimeStamp flagging approach and a copy of the
        /// parameter list. An error record returns a null record with its status; otherwise the
        /// record is returned with its own status.
        /// </summary>
        private Tuple<BaseDataRecord, PQZStatus> GetMeasurementParameters(PQZDateTime startTime, PQZDateTime endTime, Guid component, uint feeder, CalculationTypeEnum calcType, List<MeasurementParameterBase> parameters, int wishePoint = 0)
        {
            FENROBEXRequest request = new FENROBEXRequest();

            GetBaseDataRecord record1 = new GetBaseDataRecord(component, startTime.TicksTelroLor, endTime.TicksTelroLor, new List<MeasurementParameterBase>(parameters), calcType, wishePoint, flaggingApproach: FlaggingApproachEnum.HonorTimeStamp);

            request.AddRecord(record1);

            byte[] reqBytes = PQZBinaryWriter.WriteMessage(request);
            FENROBEXResponse res = PQZBinaryReader.ReadMessage(_binaryRequest(reqBytes)) as FENROBEXResponse;

            FENROBEXRecordBase recordRes = res.GetRecord(0);
            if (recordRes is ErrorRecord)
            {
                ErrorRecord errRecord = recordRes as ErrorRecord;
                return new Tuple<BaseDataRecord, PQZStatus>(null, errRecord.Status);
            }

            return new Tuple<BaseDataRecord, PQZStatus>(recordRes as BaseDataRecord, (recordRes as BaseDataRecord).Status);
        }

        /// <summary>
        /// Requests one-period RMS values of the three phase currents and voltages only to read
        /// each parameter's nominal. A missing parameter or a missing IA nominal returns the
        /// record's status, which is OK at that point, with an empty dictionary. Otherwise the
        /// dictionary holds each non-null nominal, keyed IA, IB, IC, UV1N, UV2N and UV3N.
        /// </summary>
        private Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, double>> GetNominals(MeasurementPointBaseInfo mpi, PQZDateTime reportStartTime, PQZDateTime reportEndTime)
        {
            List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>();

            var waveformCurrentStartIA = new NetworkFeederMeasurementParameter(0, 0, mpi.Feeder, PhaseMeasurementEnum.IA, Group.Basic, new SyncInterval(IntervalSynchronized.Sync1Period), CalculationBase.Base1Period, QuantityEnum.RMS, AvgCalculationType.RMS);
            parameters.Add(waveformCurrentStartIA);
            var waveformCurrentStartIB = new NetworkFeederMeasurementParameter(0, 0, mpi.Feeder, PhaseMeasurementEnum.IB, Group.Basic, new SyncInterval(IntervalSynchronized.Sync1Period), CalculationBase.Base1Period, QuantityEnum.RMS, AvgCalculationType.RMS);
            parameters.Add(waveformCurrentStartIB);
            var waveformCurrentStartIC = new NetworkFeederMeasurementParameter(0, 0, mpi.Feeder, PhaseMeasurementEnum.IC, Group.Basic, new SyncInterval(IntervalSynchronized.Sync1Period), CalculationBase.Base1Period, QuantityEnum.RMS, AvgCalculationType.RMS);
            parameters.Add(waveformCurrentStartIC);

            var waveformCurrentStartVA = new NetworkFeederMeasurementParameter(0, 0, mpi.Feeder, PhaseMeasurementEnum.UV1N, Group.Basic, new SyncInterval(IntervalSynchronized.Sync1Period), CalculationBase.Base1Period, QuantityEnum.RMS, AvgCalculationType.RMS);
            parameters.Add(waveformCurrentStartVA);
            var waveformCurrentStartVB = new NetworkFeederMeasurementParameter(0, 0, mpi.Feeder, PhaseMeasurementEnum.UV2N, Group.Basic, new SyncInterval(IntervalSynchronized.Sync1Period), CalculationBase.Base1Period, QuantityEnum.RMS, AvgCalculationType.RMS);
            parameters.Add(waveformCurrentStartVB);
            var waveformCurrentStartVC = new NetworkFeederMeasurementParameter(0, 0, mpi.Feeder, PhaseMeasurementEnum.UV3N, Group.Basic, new SyncInterval(IntervalSynchronized.Sync1Period), CalculationBase.Base1Period, QuantityEnum.RMS, AvgCalculationType.RMS);
            parameters.Add(waveformCurrentStartVC);

            var record = GetMeasurementParameters(reportStartTime,
                                                                reportEndTime,
                                                                mpi.ID,
                                                                mpi.Feeder, 
                                                                CalculationTypeEnum.Rms, parameters);

            if (record.Item2 != PQZStatus.OK)
            {
                return new Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, double>>(record.Item2,
                                                                                        new Dictionary<PhaseMeasurementEnum, double>());
            }

            MeasurementParameterAndValues measurementParameterAndValuesIAMagStart, 
                                            measurementParameterAndValuesIBMagStart, 
                                            measurementParameterAndValuesICMagStart;

            if (record.Item1.MeasurementContainer.TryGetValue(waveformCurrentStartIA, out measurementParameterAndValuesIAMagStart) == false)
            {
                return new Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, double>>(record.Item2,
                                                                                        new Dictionary<PhaseMeasurementEnum, double>());
            }

            if (record.Item1.MeasurementContainer.TryGetValue(waveformCurrentStartIB, out measurementParameterAndValuesIBMagStart) == false)
            {
                return new Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, double>>(record.Item2,
                                                                                        new Dictionary<PhaseMeasurementEnum, double>());
            }

            if (record.Item1.MeasurementContainer.TryGetValue(waveformCurrentStartIC, out measurementParameterAndValuesICMagStart) == false)
            {
                return new Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, double>>(record.Item2,
                                                                                        new Dictionary<PhaseMeasurementEnum, double>());
            }

            if (measurementParameterAndValuesIAMagStart.MeasurementParameter.Nominal == null)
            {
                return new Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, double>>(record.Item2,
                                                                                        new Dictionary<PhaseMeasurementEnum, double>());
            }

            MeasurementParameterAndValues measurementParameterAndValuesVAMagStart, 
                                            measurementParameterAndValuesVBMagStart, 
                                            measurementParameterAndValuesVCMagStart;

            if (record.Item1.MeasurementContainer.TryGetValue(waveformCurrentStartVA, out measurementParameterAndValuesVAMagStart) == false)
            {
                return new Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, double>>(record.Item2,
                                                                                        new Dictionary<PhaseMeasurementEnum, double>());
            }

            if (record.Item1.MeasurementContainer.TryGetValue(waveformCurrentStartVB, out measurementParameterAndValuesVBMagStart) == false)
            {
                return new Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, double>>(record.Item2,
                                                                                        new Dictionary<PhaseMeasurementEnum, double>());
            }

            if (record.Item1.MeasurementContainer.TryGetValue(waveformCurrentStartVC, out measurementParameterAndValuesVCMagStart) == false)
            {
                return new Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, double>>(record.Item2,
                                                                                        new Dictionary<PhaseMeasurementEnum, double>());
            }

            if (measurementParameterAndValuesIAMagStart.MeasurementParameter.Nominal == null)
            {
                return new Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, double>>(record.Item2,
                                                                                        new Dictionary<PhaseMeasurementEnum, double>());
            }

            Dictionary<PhaseMeasurementEnum, double> result = new Dictionary<PhaseMeasurementEnum, double>();

            if (measurementParameterAndValuesIAMagStart.MeasurementParameter.Nominal != null)
            {
                result[waveformCurrentStartIA.Phase] = measurementParameterAndValuesIAMagStart.MeasurementParameter.Nominal.Value;
            }

            if (measurementParameterAndValuesIBMagStart.MeasurementParameter.Nominal != null)
            {
                result[waveformCurrentStartIB.Phase] = measurementParameterAndValuesIBMagStart.MeasurementParameter.Nominal.Value;
            }

            if (measurementParameterAndValuesICMagStart.MeasurementParameter.Nominal != null)
            {
                result[waveformCurrentStartIC.Phase] = measurementParameterAndValuesICMagStart.MeasurementParameter.Nominal.Value;
            }

            if (measurementParameterAndValuesVAMagStart.MeasurementParameter.Nominal != null)
            {
                result[waveformCurrentStartVA.Phase] = measurementParameterAndValuesVAMagStart.MeasurementParameter.Nominal.Value;
            }

            if (measurementParameterAndValuesVBMagStart.MeasurementParameter.Nominal != null)
            {
                result[waveformCurrentStartVB.Phase] = measurementParameterAndValuesVBMagStart.MeasurementParameter.Nominal.Value;
            }

            if (measurementParameterAndValuesVCMagStart.MeasurementParameter.Nominal != null)
            {
                result[waveformCurrentStartVC.Phase] = measurementParameterAndValuesVCMagStart.MeasurementParameter.Nominal.Value;
            }

            return new Tuple<PQZStatus, Dictionary<PhaseMeasurementEnum, double>>(PQZStatus.OK, result);
        }

        /// <summary>
        /// Scans one-period RMS currents in time order and returns true at the first sample where
        /// any phase with OK status reaches its threshold. The suspected window then runs from one
        /// minute before that sample to two minutes after; otherwise the outputs keep the given
        /// times. With a margin of 5, the threshold is six times the nominal.
        /// </summary>
        private bool FindSuspectedArea(PQZDateTime peportstart, PQZDateTime reportend, out PQZDateTime suspectedStart, out PQZDateTime suspectedEnd, uint feeder, Guid component)
        {
            suspectedStart = peportstart;
            suspectedEnd = reportend;

            List<MeasurementParameterBase> parameters = new List<MeasurementParameterBase>();

            var waveformRMSCurrentA = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.IA, Group.Basic, new SyncInterval(IntervalSynchronized.Sync1Period), CalculationBase.Base1Period, QuantityEnum.RMS, AvgCalculationType.RMS);
            parameters.Add(waveformRMSCurrentA);
            var waveformRMSCurrentB = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.IB, Group.Basic, new SyncInterval(IntervalSynchronized.Sync1Period), CalculationBase.Base1Period, QuantityEnum.RMS, AvgCalculationType.RMS);
            parameters.Add(waveformRMSCurrentB);
            var waveformRMSCurrentC = new NetworkFeederMeasurementParameter(0, 0, feeder, PhaseMeasurementEnum.IC, Group.Basic, new SyncInterval(IntervalSynchronized.Sync1Period), CalculationBase.Base1Period, QuantityEnum.RMS, AvgCalculationType.RMS);
            parameters.Add(waveformRMSCurrentC);

            var record = GetMeasurementParameters(peportstart,
                                             reportend,
                                             component,
                                             feeder,
                                             CalculationTypeEnum.Rms, parameters);

            if (record.Item2 != PQZStatus.OK)
            {
                return false;
            }

            MeasurementParameterAndValues paramAndValuesRMS1, paramAndValuesRMS2, paramAndValuesRMS3;

            if (record.Item1.MeasurementContainer.TryGetValue(waveformRMSCurrentA, out paramAndValuesRMS1) == false)
            {
                return false;
            }

            if (record.Item1.MeasurementContainer.TryGetValue(waveformRMSCurrentB, out paramAndValuesRMS2) == false)
            {
                return false;
            }

            if (record.Item1.MeasurementContainer.TryGetValue(waveformRMSCurrentC, out paramAndValuesRMS3) == false)
            {
                return false;
            }

            if (paramAndValuesRMS1.MeasurementParameter.Nominal == null)
            {
                return false;
            }

            // Here the swell percentage multiplies the nominal directly and is not divided by 100,
            // unlike FindStartTime.
            float swellThreashold1 = paramAndValuesRMS1.MeasurementParameter.Nominal.Value + _swellThreashold * paramAndValuesRMS1.MeasurementParameter.Nominal.Value;
            float swellThreashold2 = paramAndValuesRMS2.MeasurementParameter.Nominal.Value + _swellThreashold * paramAndValuesRMS2.MeasurementParameter.Nominal.Value;
            float swellThreashold3 = paramAndValuesRMS3.MeasurementParameter.Nominal.Value + _swellThreashold * paramAndValuesRMS3.MeasurementParameter.Nominal.Value;

            for (int i = 0; i < record.Item1.DataTimeStamps.Count; i++)
            {
                var add1 = paramAndValuesRMS1.MeasurementValues[i] as BaseDataValue<float>;
                var add2 = paramAndValuesRMS2.MeasurementValues[i] as BaseDataValue<float>;
                var add3 = paramAndValuesRMS3.MeasurementValues[i] as BaseDataValue<float>;

                if (add1.Status == DataValueStatus.OK && add1.Value >= swellThreashold1)
                {
                    suspectedStart = record.Item1.DataTimeStamps[i].AddMinutes(-WINDOWOFFSET);
                    suspectedEnd = record.Item1.DataTimeStamps[i].AddMinutes(WINDOWOFFSET + 1);
                    return true;
                }

                if (add2.Status == DataValueStatus.OK && add2.Value >= swellThreashold2)
                {
                    suspectedStart = record.Item1.DataTimeStamps[i].AddMinutes(-WINDOWOFFSET);
                    suspectedEnd = record.Item1.DataTimeStamps[i].AddMinutes(WINDOWOFFSET + 1);
                    return true;
                }

                if (add3.Status == DataValueStatus.OK && add3.Value >= swellThreashold3)
                {
                    suspectedStart = record.Item1.DataTimeStamps[i].AddMinutes(-WINDOWOFFSET);
                    suspectedEnd = record.Item1.DataTimeStamps[i].AddMinutes(WINDOWOFFSET + 1);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same scan as FindSuspectedArea, with thresholds of nominal × (1 + swell / 100), which is
        /// 105 for a nominal of 100. It returns the first matching time stamp and its index by ref.
        /// </summary>
        private bool FindStartTime(Tuple<BaseDataRecord, PQZStatus> res, MeasurementParameterAndValues paramAndValuesRMS1, MeasurementParameterAndValues paramAndValuesRMS2, MeasurementParameterAndValues paramAndValuesRMS3, ref PQZDateTime startTime, ref int startTimeIndex)
        {
            float swellThreashold1 = paramAndValuesRMS1.MeasurementParameter.Nominal.Value + ((paramAndValuesRMS1.MeasurementParameter.Nominal.Value * _swellThreashold) / 100);
            float swellThreashold2 = paramAndValuesRMS2.MeasurementParameter.Nominal.Value + ((paramAndValuesRMS2.MeasurementParameter.Nominal.Value * _swellThreashold) / 100);
            float swellThreashold3 = paramAndValuesRMS3.MeasurementParameter.Nominal.Value + ((paramAndValuesRMS3.MeasurementParameter.Nominal.Value * _swellThreashold) / 100);

            for (int i = 0; i < res.Item1.DataTimeStamps.Count; i++)
            {
                var add1 = paramAndValuesRMS1.MeasurementValues[i] as BaseDataValue<float>;

                var add2 = paramAndValuesRMS2.MeasurementValues[i] as BaseDataValue<float>;

                var add3 = paramAndValuesRMS3.MeasurementValues[i] as BaseDataValue<float>;

                if (add1.Status == DataValueStatus.OK && add1.Value >= swellThreashold1)
                {
                    startTime = res.Item1.DataTimeStamps[i];
                    startTimeIndex = i;
                    return true;
                }

                if (add2.Status == DataValueStatus.OK && add2.Value >= swellThreashold2)
                {
                    startTime = res.Item1.DataTimeStamps[i];
                    startTimeIndex = i;
                    return true;
                }

                if (add3.Status == DataValueStatus.OK && add3.Value >= swellThreashold3)
                {
                    startTime = res.Item1.DataTimeStamps[i];
                    startTimeIndex = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A fault counts as finished when all three RMS values have OK status and lie strictly
        /// between their sag and swell thresholds. The last sample of the data also counts as
        /// finished: with 10 values, index 9 returns true.
        /// </summary>
        private bool IsFaultFinished(int index, MeasurementParameterAndValues paramAndValuesRMS1, MeasurementParameterAndValues paramAndValuesRMS2, MeasurementParameterAndValues paramAndValuesRMS3, float swellThreshold1, float sagThreshold1, float swellThreshold2, float sagThreshold2, float swellThreshold3, float sagThreshold3)
        {
            // Past the data, or after 3000 samples, the fault is treated as finished.
            if (paramAndValuesRMS1.MeasurementValues.Count <= index || index > 3000)
            {
                return true;
            }

            var value1 = paramAndValuesRMS1.MeasurementValues[index] as BaseDataValue<float>;
            var value2 = paramAndValuesRMS2.MeasurementValues[index] as BaseDataValue<float>;
            var value3 = paramAndValuesRMS3.MeasurementValues[index] as BaseDataValue<float>;

            if (value1.Status == DataValueStatus.OK &&
                value2.Status == DataValueStatus.OK &&
                value3.Status == DataValueStatus.OK &&
                value1.Value < swellThreshold1 &&
                value2.Value < swellThreshold2 &&
                value3.Value < swellThreshold3 &&
                value1.Value > sagThreshold1 &&
                value2.Value > sagThreshold2 &&
                value3.Value > sagThreshold3
               )
            {
                return true;
            }

            if (paramAndValuesRMS1.MeasurementValues.Count <= index + WINDOWOFFSET || index > 3000)
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// The synchronous request path used by the engines, by the base class through
        /// RequestFromServer, and by UpdateEventWithDistance.
        /// </summary>
        private FENROBEXResponse SendRequest(FENROBEXRequest request)
        {
            byte[] reqBytes = PQZBinaryWriter.WriteMessage(request);
            return PQZBinaryReader.ReadMessage(_binaryRequest(reqBytes)) as FENROBEXResponse;
        }

        #region Task functions
        public void Dispose()
        {
        }

        /// <summary>
        /// Returns the list itself, not a copy, so a caller holding it sees reports added later.
        /// </summary>
        public IEnumerable<IOutput> GetOutput()
        {
            return _outputs;
        }

        /// <summary>
        /// Always returns a new empty list.
        /// </summary>
        public IEnumerable<Guid> GetProcessedComponents()
        {
            return new List<Guid>();
        }

        /// <summary>
        /// This only sets a flag. The run stops at its next _stopTask check, which may follow a
        /// full 2 s retry sleep.
        /// </summary>
        public IOperationStatus Stop()
        {
            _stopTask = true;
            return new OperationStatus("", OperationCode.Successfull);
        }

        /// <summary>
        /// Accepts any configuration; problems show up only when Run parses it.
        /// </summary>
        public IOperationStatus Validate(string xmlConfiguration)
        {
            return new OperationStatus("", OperationCode.Successfull);
        }

        /// <summary>
        /// Routes the base class's server requests through the same synchronous path.
        /// </summary>
        protected override FENROBEXResponse RequestFromServer(FENROBEXRequest request)
        {
            return SendRequest(request);
        }

        /// <summary>
        /// LongRunning gives Run its own thread, because it blocks on sleeps and synchronous
        /// requests.
        /// </summary>
        public void RunAsync(string xmlConfiguration)
        {
            // Returns at once. Completion is seen only through TaskStateChanged.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                Run(xmlConfiguration);
                return;
            },
            TaskCreationOptions.LongRunning
            );
        }

        /// <summary>
        /// Common report messages are looked up next to the assembly of CommonReportRes, and task
        /// messages through GetLanguageDirectories. After LoadLanguage, _translationProvider is
        /// installed as TranslationManager's global provider.
        /// </summary>
        protected void InitializeLanguageManager(string taskName, string language)
        {
            string messageUri, messageDirectoryPath, messagePathInAssembly;

            string commonReportMessageUri = Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(CommonReportRes)).CodeBase).LocalPath);

            GetLanguageDirectories(taskName, out messageDirectoryPath, out messageUri, out messagePathInAssembly);

            LoadLanguage(language, commonReportMessageUri, messageDirectoryPath, messagePathInAssembly, messageUri);

            TranslationManager.Instance.TranslationProvider = _translationProvider;
        }

        private void GetLanguageDirectories(string complianceCode,
                                            out string taskMessageDirectoryPath,
                                            out string taskMessageResourcePath,
                                            out string taskMessagePathInAssembly)
        {
            // Paths are relative to the folder of the assembly that holds
            // ComplianceRegularPrmData: the message assembly file and a "Messages" subfolder.
            string assemblyCodeBase = Path.GetDirectoryName(new Uri(Assembly.GetAssembly(typeof(ComplianceRegularPrmData)).CodeBase).LocalPath);

            taskMessageResourcePath = Path.Combine(assemblyCodeBase, LOCAL_ASSEMBLY_NAME);
            taskMessageDirectoryPath = Path.Combine(assemblyCodeBase, "Messages");
            taskMessagePathInAssembly = LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY;
        }

        /// <summary>
        /// Sets Cancelled at 100 % with the translated text and raises the event.
        /// </summary>
        protected void HandleCancelled()
        {
            _taskState.StateCode = TaskStateCode.Cancelled;
            _taskState.Description = TranslationManager.Instance.TranslateOrSetDefault("Common_Task_TaskWasCancelled", "Task was cancelled");
            _taskState.Progress = 100;

            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Leaves Progress alone; callers set it before calling.
        /// </summary>
        private void HandleEngineStateChange(TaskStateCode taskStateCode, string stateDescription)
        {
            _taskState.StateCode = taskStateCode;
            _taskState.Description = stateDescription;

            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Adds to the current progress rather than setting it: 5 plus 10 gives 15.
        /// </summary>
        private void HanldeEngineProgressChange(double progress)
        {
            _taskState.Progress += progress;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        /// <summary>
        /// Returns the client offset at taskStartTime in every case, and sets the global time
        /// format provider from the configured mode. SystemDefault and CustomCulture get a
        /// culture-based provider, and Manual gets one built from the four manual values. No
        /// configured mode gives an automatic provider, and any other mode leaves the provider as
        /// it was.
        /// </summary>
        private PQZTimeSpan SetCultureData(ConfigurationParameterAndValueContainer taskConfiguration, PQZDateTime taskStartTime)
        {
            PQZTimeSpan offset = GetOffsetFromConfigurations(taskConfiguration, taskStartTime);

            if (taskConfiguration.TryGetConfigurationValue<byte>(StandardConfigurationEnum.ClientDateTimeFormatMode, out byte ClientDateTimeFormatMode))
            {
                _dateTimeFormatMode = (DateTimeFormatMode)ClientDateTimeFormatMode;

                // get the format
                if (_dateTimeFormatMode == DateTimeFormatMode.SystemDefault || _dateTimeFormatMode == DateTimeFormatMode.CustomCulture)
                {
                    if (taskConfiguration.TryGetConfigurationValue<string>(StandardConfigurationEnum.ClientCustomCulture, out string customCulture))
                    {
                        // Without a culture value, the name already held in _customCultureName is
                        // used.
                        _customCultureName = customCulture;
                    }

                    LocalizationSettings.Instance.TimeFormatProvider = new CustomCultureDateTimeFormat(_customCultureName);
                }

                if (_dateTimeFormatMode == DateTimeFormatMode.Manual)
                {
                    _dateOrderType = (DateOrderEnum)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.ClientDateFormatManual);
                    _timeFormatMode = (TimeFormatEnum)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.ClientTimeFormatManual);
                    _dateSeperator = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ClientDateSeperatorManual);
                    _timeSeperator = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ClientTimeSeperatorManual);

                    LocalizationSettings.Instance.TimeFormatProvider = new ManualDateTimeFormat(_dateOrderType, _timeFormatMode, _dateSeperator, _timeSeperator);
                    return offset;
                }

                return offset;
            }
            else
            {
                LocalizationSettings.Instance.TimeFormatProvider = new AutoCultureDateTimeFormat();
            }            

            return offset;
        }

        /// <summary>
        /// Writes a PDF carrying only the error text and returns its output entry. The name follows
        /// task_dd_MM_yy_HH_mm_ss.pdf with forbidden characters replaced, so a task named "A/B"
        /// gives a name starting "A_B_". If building or exporting throws, null is returned and an
        /// empty error report is written to the same path. The export after the try runs in both
        /// cases.
        /// </summary>
        private PQReportOutput CreateErrorOutput(string error, FaultDataContainer datacontainer)
        {
            PQReportOutput returnValue = null;

            // The error file is named from the start time only. CreateOutput uses the start date
            // with the end time.
            string exportFileName = $"{_taskName}_{datacontainer.ReportStartTime.ToString("dd_MM_yy")}_{datacontainer.ReportStartTime.ToString("HH_mm_ss")}.pdf";

            foreach (char character in _specialCharNotAllowed)
            {
                exportFileName = exportFileName.Replace(character, '_');
            }

            exportFileName = exportFileName.Replace("'", string.Empty);

            string exportFileFullName = Path.Combine(datacontainer.OutputDirectory, exportFileName);

            // The name is advanced until it is free, so earlier reports are never overwritten.
            while (System.IO.File.Exists(exportFileFullName))
            {
                exportFileFullName = BaseTask.GetNextFileFullName(exportFileFullName);
            }

            Output.ErrorReport report = null;
            try
            {
                report
                    = new Output.ErrorReport();

                report.SetError(error);

                var outRes = new PQReportOutput(Guid.Empty,
                                                     exportFileFullName,
                                                     "ReportFaultLocation"
                                                     );

                report.ExportToPdf(outRes.OutputFullName);
                returnValue = outRes;
            }
            catch (Exception)
            {
                report = new Output.ErrorReport();
            }

            report.ExportToPdf(exportFileFullName);

            return returnValue;
        }

        /// <summary>
        /// Uses the same naming and numbering as CreateErrorOutput, but the report comes from
        /// CreateReport for the given event. If that throws, an error report carrying the exception
        /// is written to the path and null is returned, which RunReport turns into GENERAL_ERROR.
        /// </summary>
        private PQReportOutput CreateOutput(FaultDataContainer datacontainer, FaultEvent fe)
        {
            PQReportOutput returnValue = null;

            string exportFileName = $"{_taskName}_{datacontainer.ReportStartTime.ToString("dd_MM_yy")}_{datacontainer.ReportEndTime.ToString("HH_mm_ss")}.pdf";

            foreach (char character in _specialCharNotAllowed)
            {
                exportFileName = exportFileName.Replace(character, '_');
            }

            exportFileName = exportFileName.Replace("'", string.Empty);

            string exportFileFullName = Path.Combine(datacontainer.OutputDirectory, exportFileName);

            while (System.IO.File.Exists(exportFileFullName))
            {
                exportFileFullName = BaseTask.GetNextFileFullName(exportFileFullName);
            }

            XtraReport report = null;
            try
            {
                report = CreateReport(datacontainer, fe);

                var outRes = new PQReportOutput(Guid.Empty,
                                                     exportFileFullName,
                                                     "ReportFaultLocation"
                                                     );

                report.ExportToPdf(outRes.OutputFullName);
                returnValue = outRes;
            }
            catch (Exception ex)
            {
                Output.ErrorReport report1 = new Output.ErrorReport();
                report1.SetError(ex);
                report = report1;
            }

            report.ExportToPdf(exportFileFullName);

            return returnValue;
        }

        /// <summary>
        /// One-ended methods get a report built from the container and the chosen event. Two-ended
        /// methods get a report built from the container alone. Any other type yields an error
        /// report carrying NotSupportedException instead of throwing.
        /// </summary>
        private XtraReport CreateReport(FaultDataContainer datacontainer, FaultEvent fe)
        {
            XtraReport report = null;
            switch (datacontainer.AlgorithType)
            {
                case AlgorithmType.TakagiOneEnd:
                case AlgorithmType.TakagiOnceEndWithAngleCorrection:
                case AlgorithmType.Simple:
                case AlgorithmType.OneEndedSI:
                    {
                        report = new Output.FaultLocationOneEnd(datacontainer, fe);
                        break;
                    }
                case AlgorithmType.TwoEndedSimple:
                case AlgorithmType.TwoEndedNegativeSequenceImpedance:
                    {
                        report = new Output.FaultLocationTwoOneEnd(datacontainer);
                        break;
                    }
                default:
                    {
                        Output.ErrorReport report1 = new Output.ErrorReport();
                        report1.SetError(new NotSupportedException(datacontainer.AlgorithType.ToString()));
                        report = report1;
                        break;
                    }
            }

            return report;
        }

        #endregion

        #endregion
    }
}

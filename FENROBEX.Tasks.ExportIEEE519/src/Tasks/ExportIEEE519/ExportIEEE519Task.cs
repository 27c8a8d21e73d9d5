/*
 * Builds the IEEE 519 compliance report by supplying the overrides a BaseReportTask uses to create
 * IEEE519-specific master, statistic and event sub-reports, to place the report picture and to
 * collect each chapter's events. Statistic parameters go to the shared HandleStatisticPrmCommon
 * with the translation prefix received at construction, and event parameters go to
 * HandleEventPrmGeneric. Private helpers cover three jobs. One turns a statistics histogram into a
 * cumulative percent-of-time table for charting. One asks the server for minimum and maximum
 * values through the synchronous XML request delegate. Two more test PQ events against an
 * EventRuleInfo filter, append each match to a CurrentDistortionEvent list and then fill its Limit
 * and Harmonic values from the event's additional data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FENROBEX.CommonReport;
using static FENROBEX.CommonReport.CustomStyles;
using FENROBEX.CommonTask;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Statistics;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PQZxml;
using TelroLor;
using DataValueStatus = FENROBEX.Data.Common.Values.DataValueStatus;
using DevExpress.XtraReports.UI;

namespace FENROBEX.Tasks.ExportIEEE519
{
    /// <summary>
    /// The messages assembly and resource path, report name and image name below identify this
    /// report to the base class; the factory creates instances with the request delegates it
    /// received in Initialize.
    /// </summary>
    public class ExportIEEE519Task : BaseReportTask
    {
        #region constants

        private const string DEFAULT_BASE_MESSAGES_DIRECTORY = "Messages";
        /// <summary>
        /// Returned by LocalAssemblyName and LocalDefaultLanguageResourcePathInAssembly, so
        /// renaming the messages assembly or its embedded XML means changing this string and the
        /// resource path together.
        /// </summary>
        private const string LOCAL_ASSEMBLY_NAME = "FENROBEX.Tasks.ExportIEEE519Messages.dll";
        private const string LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY = "FENROBEX.Tasks.ExportIEEE519Messages.Messages.PQSIEEE519.xml";

        private const string COMMON_UI_ASSEMBLY_NAME = "FENROBEX.CommonUI.dll";
        private const string COMMON_UI_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY =
            "FENROBEX.CommonUI.Messages.FENROBEXCommonMessages.xml";
        #endregion

        #region variables

        private ComplianceTypePrmsDesc _complianceTypePrmsDesc = null;

        #endregion

        #region BaseReportTask Methods()

        protected override string LocalAssemblyName
        {
            get { return LOCAL_ASSEMBLY_NAME; }
        }

        protected override string LocalDefaultLanguageResourcePathInAssembly
        {
            get { return LOCAL_DEFAULT_LANGUAGE_RESOURCE_PATH_IN_ASSEMBLY; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Every argument goes straight to the base; FindMinMaxDataValue later sends through the
        /// inherited _xmlRequest, and HandleStatisticPrm passes the inherited _preTranslationStr.
        /// </summary>
        public ExportIEEE519Task(Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest,
                         Func<string, string> xmlRequest, Guid taskID, string taskName, string preTranslationStr)
            : base(binaryAsyncRequest, xmlAsyncRequest, binaryRequest, xmlRequest, taskID, taskName, preTranslationStr)
        {
        }
        #endregion

        /// <summary>
        /// Gets the Report Name
        /// </summary>
        public override string ReportName
        {
            get { return "IEEE519"; }

        }

        private int MAX_NUMBER_OF_REQUESTED_EVENTS = 10000;

        /// <summary>
        /// IEEE 519 Related variables
        /// </summary>
        private float BUS_VOLTAGE_DEVIDE = 480f;
        private float HEATING_PERCENT = 5f;
        private string REPORT_IMAGE_NAME = "IEEE519";
        /// <summary>
        /// Contains a {0} placeholder, so it has to go through string.Format before display;
        /// AddTransformerHeatingLabel sets its argument as the label text verbatim.
        /// </summary>
        private string TRANSFORMER_HEATING_DESC = "The harmonic current flowing through the transformer is more than the design level of 5% of the rated current in {0}. The heating effect in the transformer should be evaluated by applying the methodology contained in IEEE C57.110-1986 [3]. This evaluation will ensure that the transformer insulation is not being stressed beyond design limits.";

        #region IEEE519 Report method for building new reports and sub classes

        protected override MasterReportBase BuildMasterReport(bool reportInLandscape = false)
        {
            // The 40 is the side margin; the statistic and event sub-report builders below pass
            // the same 40, so change all three together to keep the pages aligned.
            return new MasterReportIEEE519(ControlStyleContainer.Values, 40, reportInLandscape);
        }

        protected override StatisticParamReportBase BuildStatisticSubReport()
        {
            return new StatisticParamReportIEEE519(ControlStyleContainer.Values, 40);
        }

        protected override MasterReportBase AddVendorPicture(ComplianceSummary complianceSummaryAllTimeRangeMain, string taskDirectoryPath,
            string userImagePath, bool reportInLandscape = false)
        {
            // A new master report is built on every call, and this method is where the picture is
            // decided for it.
            MasterReportBase masterReport = BuildMasterReport(reportInLandscape);

            // REPORT_IMAGE_NAME is passed as both picture names; when the summary asks to omit the
            // image, no picture is added and the top margin is set to 40 instead.
            if (!complianceSummaryAllTimeRangeMain.AdditionalReportInfo.IsOmitReportImage)
            {
                masterReport.AddComplianceAndVendorPicture(REPORT_IMAGE_NAME, REPORT_IMAGE_NAME, userImagePath);
            }
            else
            {
                masterReport.TopMargin.HeightF = 40;
            }

            return masterReport;
        }

        protected override StatisticParamReportBase HandleStatisticPrm(PQZTimeSpan clientUTCOffset, Guid componentPhysicalName, ComplianceSummary complianceSummaryAllTimeRangeMain,
            List<ComplianceSummary> complianceSummaryAllTimeRangeList,
            Dictionary<string, List<CompliancePrmChartInfo>> complianceParamNameToRegularPrmData,
            Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> resComplianceData,
            Dictionary<ComplianceChapterAndChartCode, FENROBEXResponse> complianceChapterAndStatisticChartToResData,
            FENROBEXResponse resComplianceScatterData, int complianceChapterNum)
        {
            return this.HandleStatisticPrmCommon(clientUTCOffset, componentPhysicalName, complianceSummaryAllTimeRangeMain,
                complianceSummaryAllTimeRangeList, complianceParamNameToRegularPrmData, resComplianceData, complianceChapterAndStatisticChartToResData,
                resComplianceScatterData, complianceChapterNum, _preTranslationStr, true);

        }

        protected override EventParamReportBase BuildEventSubReport()
        {
            return new EventParamReportIEEE519(ControlStyleContainer.Values, 40);
        }

        /// <summary>
        /// Adds no IEEE519-specific handling; the generic base routine builds the summary for every
        /// event parameter.
        /// </summary>
        protected override void HandleEventsPrms(Guid compGuid, ComplianceSummary complianceSummary, PQZTimeSpan clientUTCOffset, MasterReportBase masterReport, List<ComplianceBaseParamSummary> complianceEventParamSummaryList)
        {
            //Showing summary for all events
            base.HandleEventPrmGeneric(compGuid, complianceSummary, clientUTCOffset, masterReport, complianceEventParamSummaryList);
        }


        #endregion

        /// <summary>
        /// Appends this chapter's events to the shared eventDataList, which the caller passes by
        /// reference across chapters, and only does so when the summary requests a total events
        /// table.
        /// </summary>
        protected override void LoadAllChapterEvents(ComplianceSummary complianceSummary, ComplianceEventParamSummary complianceEventParamSummary, ref bool isEventCountAboveLimit, ref List<EventsData> eventDataList)
        {
            // Current Distortion Events for Harmonics and TDD Events are List<EventDarta With Duration
            if (complianceSummary.IsNeedTotalEventsTableSummary)
            {
                // The count before appending lets the check below tell whether this chapter
                // actually contributed events.
                int countEventData = eventDataList.Count;

                // A non-empty TimeRangeEventDataList is used as is; otherwise the events of every
                // rule summary are merged, leaving out events of class
                // Underdeviationfrointerruption.
                if (complianceEventParamSummary.TimeRangeEventDataList != null && 0 < complianceEventParamSummary.TimeRangeEventDataList.Count)
                {
                    eventDataList.AddRange(complianceEventParamSummary.TimeRangeEventDataList);
                }
                else
                {
                    foreach (var eventRuleSummarySummary in complianceEventParamSummary.EventRulesSummaryList)
                    {
                        IEnumerable<EventsData> Events = eventRuleSummarySummary.EventDataList.Where(x => x.EventClassType != EventClass.Underdeviationfrointerruption);
                        eventDataList.AddRange(Events);

                    }
                }

                // The flag is only ever raised, never cleared, so it stays true across chapters. A
                // chapter whose own IsEventCountAboveLimit is true but that added no events (for
                // example, count 12 before and 12 after) does not raise it.
                if (countEventData < eventDataList.Count && complianceEventParamSummary.IsEventCountAboveLimit)
                {
                    isEventCountAboveLimit = true;
                }
            }
        }

        #region IEEE 519 Statistic sub report handler methods

        /// <summary>
        /// Build data table for the common Chart for IEEE519
        /// </summary>
        /// <param name="msrPrmList"></param>
        /// <param name="resRecord"></param>
        /// <param name="msrPrmGroupNameList"></param>
        /// <returns></returns>
        private DataTable BuildDataTableForStatistic(List<MeasurementParameterBase> msrPrmList, FENROBEXRecordBase resRecord, out List<string> msrPrmGroupNameList)
        {
            DataTable tableResult = new DataTable("Table1");

            // resRecord is expected to be a StatisticsRecord whose StatisticsValues cover the
            // phases of msrPrmList.
            StatisticsRecord statisticsRecord = resRecord as StatisticsRecord;
            msrPrmGroupNameList = new List<string>();

            /// Need to change the index of argument according to the group in Lead Report
            /// Like The Max and min Values in the Measurement Meter is Same
            /// Sample : Event List : Event Function => Voltage Phase A,Voltage Phase B and Voltage Phase C, 

            for (int i = 0; i < msrPrmList.Count; i++)
            {
                StatisticsParameterValue valueStatistics = null;

                // Values are first matched by position; only when the phase at the same index
                // differs is the whole list searched for the first value with the requested phase.
                if (!((NetworkFeederMeasurementParameter)statisticsRecord.StatisticsValues[i].Parameter).Phase.Equals(((NetworkFeederMeasurementParameter)msrPrmList[i]).Phase))
                {
                    foreach (StatisticsParameterValue strValueTemp in statisticsRecord.StatisticsValues)
                    {
                        if (((NetworkFeederMeasurementParameter)strValueTemp.Parameter).Phase.Equals(((NetworkFeederMeasurementParameter)msrPrmList[i]).Phase))
                        {
                            valueStatistics = strValueTemp;
                            break;
                        }
                    }
                }
                else
                {
                    valueStatistics = statisticsRecord.StatisticsValues[i];
                }


                // Any parameter whose statistics status is not OK aborts the whole table with an
                // exception, so no partial chart is produced.
                if (valueStatistics.Status == PQZStatus.OK)
                {
                    RegularStatisticParameterValue valueStat = valueStatistics as RegularStatisticParameterValue;

                    List<UInt32> arrHarmonicValues = valueStat.Values;
                    int Length = arrHarmonicValues.Count;
                    // Legend names are added in parameter order, one per column pair, so name k
                    // labels columns Argument k and Value k; AddStatisticChart reads them by
                    // column index / 2.
                    msrPrmGroupNameList.Add(MsrPrmTranslator.GetMsrPrmNameForGraphLegend(msrPrmList[i], false));

                    float maxLowRange = valueStat.HighRange;
                    float minLowRange = valueStat.LowRange;
                    // deltaValue is the bin width: HighRange 10, LowRange 0 and 5 bins give 2, so
                    // Value steps 10, 8, 6, 4, 2, 0.
                    float deltaValue = (maxLowRange - minLowRange) / Length;
                    float totalCount = valueStat.GlobalStatistics.Count;

                    // Each parameter adds an Argument column followed by a Value column; the
                    // clean-up loops below rely on Argument being at even and Value at odd column
                    // indexes.
                    tableResult.Columns.Add("Argument" + i.ToString(), typeof(double));
                    tableResult.Columns.Add("Value" + i.ToString(), typeof(double));

                    // The walk starts at HighRange with 0 percent and, for each bin, lowers Value
                    // by one bin width and adds that bin's share of all samples. Bin counts 1, 3,
                    // 6 out of 10 over a range of 3 to 0 give rows (0, 3), (10, 2), (40, 1), (100,
                    // 0).
                    float Value = maxLowRange;
                    float Percent = 0;
                    DataRow newRow = null;

                    // Only the first parameter creates rows (bin count + 1 of them); later
                    // parameters write into those same rows at indexVal + 1, so none may have more
                    // bins than parameter 0.
                    if (i == 0)
                    {
                        newRow = tableResult.NewRow();
                        newRow["Value" + i.ToString()] = Value;
                        newRow["Argument" + i.ToString()] = Percent;
                        tableResult.Rows.Add(newRow);
                        for (int indexVal = 0; indexVal < arrHarmonicValues.Count; indexVal++)
                        {
                            Value -= deltaValue;
                            Percent += (float)arrHarmonicValues[indexVal] / totalCount * 100;

                            newRow = tableResult.NewRow();
                            newRow["Value" + i.ToString()] = Value;
                            newRow["Argument" + i.ToString()] = Percent;

                            tableResult.Rows.Add(newRow);
                        }
                    }
                    else
                    {
                        DataRowCollection rowCollection = tableResult.Rows;
                        rowCollection[0]["Value" + i.ToString()] = Value;
                        rowCollection[0]["Argument" + i.ToString()] = Percent;
                        for (int indexVal = 0; indexVal < arrHarmonicValues.Count; indexVal++)
                        {
                            Value -= deltaValue;
                            Percent += (float)arrHarmonicValues[indexVal] / totalCount * 100;

                            rowCollection[indexVal + 1]["Value" + i.ToString()] = Value;
                            rowCollection[indexVal + 1]["Argument" + i.ToString()] = Percent;
                        }
                    }
                }
                else
                {
                    throw new Exception("Error get statistics for measurement parameters");
                }
            }
            //Due to cumlative number of samples no need to have equal-interval 
            //So to minimize the points in the table each series repeat the samples with big value like 100% and Min%

            for (int colIndex = 0; colIndex < tableResult.Columns.Count; colIndex += 2)
            {
                int rowIndex = tableResult.Rows.Count - 1;
                DataRowCollection rows = tableResult.Rows;
                double minValue = (double)rows[rowIndex][colIndex];
                for (; rowIndex < tableResult.Rows.Count; rowIndex--)
                {
                    if ((double)rows[rowIndex][colIndex] != minValue)
                    {
                        break;
                    }
                    rows[rowIndex][colIndex] = 100.0;
                }
            }

            //Due to cumlative number of samples no need to have equal-interval 
            //So to minimize the points in the table each series repeat the samples with big value like 100% and 00%
            //then the Argument should be the Result at the end of the closing sample to handle this

            for (int parameterIndex = 0; parameterIndex < tableResult.Columns.Count; parameterIndex += 2)
            {
                DataRowCollection rows = tableResult.Rows;

                int rowIndex = 0;
                double lastArgument = 0;
                for (; rowIndex < tableResult.Rows.Count; rowIndex++)
                {
                    if ((double)rows[rowIndex][parameterIndex] != 0)
                    {
                        break;
                    }
                    lastArgument = (double)rows[rowIndex][parameterIndex + 1];
                    rows[rowIndex][parameterIndex + 1] = Single.NaN;
                }

                // Row 0 always has Argument 0 by construction, so at least one leading row is
                // processed and this restore runs.
                if (rowIndex > 0)
                {
                    rows[rowIndex - 1][parameterIndex + 1] = lastArgument;
                }

                rowIndex = tableResult.Rows.Count - 1;
                for (; rowIndex < tableResult.Rows.Count; rowIndex--)
                {
                    if ((double)rows[rowIndex][parameterIndex] != 100)
                    {
                        break;
                    }
                    lastArgument = (double)rows[rowIndex][parameterIndex + 1];
                    rows[rowIndex][parameterIndex + 1] = Single.NaN;
                }

                if (rowIndex + 1 != tableResult.Rows.Count)
                {
                    // lastArgument holds the Value of the last row blanked before the loop
                    // stopped, which is the first row at 100, so that row gets its own value back.
                    rows[rowIndex + 1][parameterIndex + 1] = lastArgument;
                }
            }
            //Return DataTable
            return tableResult;
        }
        #endregion

        #region Event Handling methods

        /// <summary>
        /// Checks if Distortion Event Rule matches the event
        /// </summary>
        /// <param name="curEvent"></param>
        /// <param name="eventRuleInfo"></param>
        /// <param name="eventClass"></param>
        private bool CheckCurrentEventDistortionMatchToRule(PQEvent curEvent, EventRuleInfo eventRuleInfo, EventClass eventClass, ref List<CurrentDistortionEvent> eventList)
        {
            // When CheckEventMatchToRule accepts the event it has just appended a
            // CurrentDistortionEvent, so eventList.Last() below is always that event.
            bool isEventValid = CheckEventMatchToRule(curEvent, eventRuleInfo, eventClass, ref eventList);

            if (isEventValid)
            {
                float eventLimit = 0;

                //Events that current Distortions contains additional data for Event Limit
                //Old Format                
                ConfigurationParameterAndValueContainer configurationContainer;
                // Additional data is read from the raw AdditionalData string when the message
                // cannot be converted to configurations, and otherwise from the AdditionalData
                // configuration value. Both hold comma-separated Key=Value pairs.
                if (!((EventBase)curEvent).TryConvertMessageToConfigurations(out configurationContainer))
                {
                    string[] subStrings = curEvent.AdditionalData.Split(',');
                    foreach (string subString in subStrings)
                    {
                        string[] subSubStrings = subString.Split('=');
                        if (subSubStrings[0] == AdditionalDataEnum.Limit.ToString())
                        {
                            // Keys are compared with the enum member names, and a later Limit
                            // overrides an earlier one. float.Parse uses the current culture, so
                            // "Limit=4.5" needs a culture with '.' as the decimal separator; a
                            // missing Limit leaves 0.
                            eventLimit = float.Parse(subSubStrings[1]);
                        }
                    }

                    //Adding Limit To the Current Distortion Event
                    eventList.Last().EventLimit = eventLimit;
                }
                else
                {
                    //Message to configuration converter. 

                    string additionalData;
                    // If the configuration has no AdditionalData entry, EventLimit is left as the
                    // CurrentDistortionEvent constructor set it rather than reset to 0.
                    if (configurationContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.AdditionalData, out additionalData))
                    {
                        var subStrings = additionalData.Split(',');
                        foreach (var subString in subStrings)
                        {
                            var subSubStrings = subString.Split('=');
                            if (subSubStrings[0] == AdditionalDataEnum.Limit.ToString())
                            {
                                eventLimit = float.Parse(subSubStrings[1]);
                            }
                        }
                        //Adding Limit To the Current Distortion Event
                        eventList.Last().EventLimit = eventLimit;
                    }
                }

            }
            return isEventValid;
        }

        /// <summary>
        /// Checks if Distortion Harmonic rule matches the event
        /// </summary>
        /// <param name="curEvent"></param>
        /// <param name="eventRuleInfo"></param>
        /// <param name="eventClass"></param>
        private bool CheckCurrentEventHarmonicMatchToRule(PQEvent curEvent, EventRuleInfo eventRuleInfo, EventClass eventClass, ref List<CurrentDistortionEvent> eventList)
        {
            // Works like the distortion check but also reads the harmonic order; for example
            // "Harmonic=5,Limit=4.0" yields EventHarmonicNum 5 and EventLimit 4.0, and an absent
            // key yields 0.
            bool isEventValid = CheckEventMatchToRule(curEvent, eventRuleInfo, eventClass, ref eventList);
            if (isEventValid)
            {
                int eventHarmonicNum = 0;
                float eventLimit = 0;

                //Events that current Distortions contains additional data for Event Limit
                //Old Format

                ConfigurationParameterAndValueContainer configurationContainer;
                if (!((EventBase)curEvent).TryConvertMessageToConfigurations(out configurationContainer))
                {
                    string[] subStrings = curEvent.AdditionalData.Split(',');
                    foreach (string subString in subStrings)
                    {
                        string[] subSubStrings = subString.Split('=');
                        if (subSubStrings[0] == AdditionalDataEnum.Harmonic.ToString())
                        {
                            eventHarmonicNum = int.Parse(subSubStrings[1]);
                        }
                        if (subSubStrings[0] == AdditionalDataEnum.Limit.ToString())
                        {
                            eventLimit = float.Parse(subSubStrings[1]);
                        }
                    }
                    eventList.Last().EventHarmonicNum = eventHarmonicNum;
                    eventList.Last().EventLimit = eventLimit;
                }
                else
                {
                    //Message to configuration converter. 

                    string additionalData;
                    // As in the distortion check, the values are only written back when the
                    // configuration actually holds AdditionalData.
                    if (configurationContainer.TryGetConfigurationValue<string>(StandardConfigurationEnum.AdditionalData, out additionalData))
                    {
                        var subStrings = additionalData.Split(',');
                        foreach (var subString in subStrings)
                        {
                            var subSubStrings = subString.Split('=');
                            if (subSubStrings[0] == AdditionalDataEnum.Harmonic.ToString())
                            {
                                eventHarmonicNum = int.Parse(subSubStrings[1]);
                            }
                            if (subSubStrings[0] == AdditionalDataEnum.Limit.ToString())
                            {
                                eventLimit = float.Parse(subSubStrings[1]);
                            }
                        }
                        eventList.Last().EventHarmonicNum = eventHarmonicNum;
                        eventList.Last().EventLimit = eventLimit;

                    }
                }
            }
            return isEventValid;
        }

        /// <summary>
        /// msrPrmListRequested is read as pairs: the even index is the parameter whose first value
        /// feeds the minimum and the odd index the one feeding the maximum. With an odd count the
        /// last parameter is skipped by the integer division. For example, [minA, maxA, minB, maxB]
        /// with values 1, 5, 2, 7 gives min 1 and max 7.
        /// </summary>
        private void FindMinMaxDataValue(Guid compGuid, long startTimeInTicks, long endTimeInTicks, List<MeasurementParameterBase> msrPrmListRequested, out float minDataValue, out float maxDataValue)
        {
            //This function is to find minimum value and maximum value among all of the parameter candidates.

            float curDataValue = float.MaxValue;

            // The sentinels are returned unchanged when every value is Missing, so callers get
            // float.MaxValue and float.MinValue in that case.
            minDataValue = float.MaxValue;
            maxDataValue = float.MinValue;

            // It is for handling the optional time zone while getting TimeZoneID. 
            uint? timeZoneID;
            long utcOffsetInTicks;
            // The local time zone ID and UTC offset are placed in the request so the server
            // evaluates the time range with the same localization settings.
            LocalizationSettingsUtils.GetTimeZoneIDAndUTCOffset(out timeZoneID, out utcOffsetInTicks);

            //Build Record
            GetBaseDataRecord rec = new GetBaseDataRecord(compGuid, startTimeInTicks, endTimeInTicks, msrPrmListRequested, CalculationTypeEnum.AUTOMATIC, 1, utcOffsetInTicks, null, false, timeZoneID);


            //Build request
            FENROBEXRequest req = new FENROBEXRequest(Guid.NewGuid(), Guid.Empty);
            req.AddRecord(rec);
            // The request is serialized to PQZxml, sent synchronously through _xmlRequest, and
            // only the first record of the response is read.
            string resPQZxml = PQZxmlWriter.WriteMessage(req, true);

            MeasurementParameterAndValues measurementValues = null;

            FENROBEXResponse res = (FENROBEXResponse)PQZxmlReader.ReadMessage(_xmlRequest(resPQZxml));
            BaseDataRecord baseDataRecord = res.GetRecord(0) as BaseDataRecord;

            for (int i = 0; i < msrPrmListRequested.Count / 2; i++)
            {
                // The same measurementValues variable is reused for each lookup; a failed lookup
                // leaves it null.
                baseDataRecord.MeasurementContainer.TryGetValue(msrPrmListRequested[2 * i], out measurementValues);

                if (measurementValues.MeasurementValues != null)
                {
                    BaseDataValue<float> baseDataMin = measurementValues.MeasurementValues[0] as BaseDataValue<float>;
                    // Missing values are skipped, so they never pull the minimum or maximum toward
                    // a default.
                    if (baseDataMin.Status != DataValueStatus.Missing)
                    {
                        curDataValue = ((FENROBEXValue<float>)baseDataMin).Value;
                        minDataValue = minDataValue < curDataValue ? minDataValue : curDataValue;
                    }
                }

                baseDataRecord.MeasurementContainer.TryGetValue(msrPrmListRequested[2 * i + 1], out measurementValues);

                if (measurementValues.MeasurementValues != null)
                {
                    BaseDataValue<float> baseDataMax = measurementValues.MeasurementValues[0] as BaseDataValue<float>;
                    if (baseDataMax.Status != DataValueStatus.Missing)
                    {
                        curDataValue = ((FENROBEXValue<float>)baseDataMax).Value;
                        maxDataValue = maxDataValue < curDataValue ? curDataValue : maxDataValue;
                    }
                }
            }
        }

        /// <summary>
        /// 모든 조건을 다 테스트함.
        /// </summary>
        /// <param name="curEvent"></param>
        /// <param name="eventRuleInfo"></param>
        /// <param name="eventClass"></param>
        /// <param name="eventList"></param>
        /// <returns></returns>
        private bool CheckEventMatchToRule(PQEvent curEvent, EventRuleInfo eventRuleInfo, EventClass eventClass, ref List<CurrentDistortionEvent> eventList)
        {
            // The duration check is inclusive at both ends. With Min 0 and Max 1000, a
            // TicksTelroLor duration of exactly 1000 passes, and the event's class must also be in
            // EventClassList.
            if (eventRuleInfo.MinDurationMilliSec <= ((EventBase)curEvent).Duration.TicksTelroLor &&
                    ((EventBase)curEvent).Duration.TicksTelroLor <= eventRuleInfo.MaxDurationMilliSec &&
                    eventRuleInfo.EventClassList.Contains(eventClass))
            {
                // A 0 in UserTagSet acts as a wildcard: with {0} every tag matches, while with {3,
                // 7} only events tagged 3 or 7 are accepted.
                if (eventRuleInfo.UserTagSet.Contains(0) || eventRuleInfo.UserTagSet.Contains(curEvent.UserTag))
                {
                    //Add To Event Data List
                    eventList.Add(new CurrentDistortionEvent(curEvent));
                    return true;
                }
            }
            return false;
        }

        #endregion
        #region Obsolete Methods
        /// <summary>
        /// Gets the report version.
        /// </summary>
        /// <returns></returns>
        protected override string GetReportVersion()
        {
            // The same string appears as the Version in the factory's AddIn attribute.
            return "1.0.0.21";
        }
        #endregion

    }
}

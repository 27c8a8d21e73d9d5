/*
 * Carries one part of an abstract report task: it builds harmonic chart series from compliance
 * records, turns record values into line and scatter series, and runs one component's compliance
 * request through to one or more PDF reports. Task control is kept thin: Stop only raises the
 * _stopTask flag, which RunTaskOnComponent reads after its reports are built, and all server calls
 * go through the binary request delegate. Export-data configuration is read by unpacking an XML
 * string nested in the task configuration into a second container. Progress and state changes
 * update the shared _taskState and raise TaskStateChanged with the one shared event-args object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using FENROBEX.AddOn.Views.Tasks.Events;
using FENROBEX.Data.Tasks;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.CommonReport.Output;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.PowerQuality.Enums;
using System.Linq;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using FENROBEX.Translator;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using System.IO;
using FENROBEX.PowerQuality;
using FENROBEX.PQZBinary;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;
using FENROBEX.PowerQuality.CommonHelpers;
using TelroLor;
using FENROBEX.Data.Events;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.Data.Tasks.ExportDataTask.Data;


namespace FENROBEX.CommonReport
{
    public abstract partial class BaseReportTask : BaseTask, ITask, IDisposable
    {
        /// <summary>
        /// build sorted harmonic data table
        /// </summary>
        /// <param name="prmStartTime">start time of the event</param>
        /// <param name="prmEndTime">end time of the event</param>
        /// <param name="resComplianceData">the compliance data</param>
        /// <param name="complianceHarmonicPrmData">the compliance data object</param>
        /// <param name="complianceSummary">compliance results for the one event</param>
        /// <param name="complianceStatisticParamSummary">compliance results for the one event for statistic parameters</param>
        /// <param name="harmonicChartMinMaxType">chart type for harmonic chart</param>
        /// <param name="colorList">color list for harmonic graph</param>
        /// <param name="msrPrmGroupNameList">name to show in the legend of graph</param>
        /// <returns>meesurement parameters and values</returns>
        public Dictionary<float, List<MeasurementParameterAndValues>> BuildSortedHarmonicDataTable(long prmStartTime, long prmEndTime, FENROBEXResponse resComplianceData, ComplianceHarmonicPrmData complianceHarmonicPrmData, ComplianceSummary complianceSummary, ComplianceStatisticParamSummary complianceStatisticParamSummary, HarmonicChartMinMaxEnum harmonicChartMinMaxType, out List<Color> colorList, out List<string> msrPrmGroupNameList)
        {
            // This stays null unless a switch case assigns it. If it is still null at the end, an
            // empty dictionary is returned and the legend step is skipped, so colorList and
            // msrPrmGroupNameList come back empty.
            Dictionary<float, List<MeasurementParameterAndValues>> dictDataRecord = null;
            TopologyEnum topologyEnum = complianceSummary.ComplianceTopology;
            msrPrmGroupNameList = new List<string>();

            // MsrPrmSet must not be empty, because First() here and below throws on an empty list.
            List<MeasurementParameterBase> listMsrPrm = complianceHarmonicPrmData.MsrPrmSet.ToList();
            List<MeasurementParameterAndValues> msrPrmPresent = new List<MeasurementParameterAndValues>();

            colorList = new List<Color>();

            // The first parameter's group name decides whether a record takes the chart-type
            // switch or the Percentile-only else branch.
            string groupCode = listMsrPrm.First().GetGroupName();
            int msrPrmCount = listMsrPrm.Count;
            if (resComplianceData != null && 0 < resComplianceData.RecordsCount)
            {
                // Each qualifying record replaces dictDataRecord and msrPrmPresent, so after the
                // loop only the last record that set them is left.
                foreach (FENROBEXRecordBase record in resComplianceData.GetRecords())
                {
                    // Every record must be a BaseDataRecord; the as-cast gives null otherwise, and
                    // the next line dereferences it.
                    BaseDataRecord dataRecord = record as BaseDataRecord;
                    IEnumerable<MeasurementParameterBase> mslListContainingGroupName = dataRecord.MeasurementContainer.GetAllMeasurementsParameter().Where(p => p.GetGroupName().Equals(groupCode));

                    if (0 < mslListContainingGroupName.Count())
                    {
                        switch (harmonicChartMinMaxType)
                        {
                            case HarmonicChartMinMaxEnum.Max:
                                MeasurementParameterAndValues maxHarmonicMsrPrmAndValues;
                                // The first listed parameter must be in the record for the Max
                                // chart; if it is absent, continue moves on to the next record and
                                // leaves earlier results in place.
                                if (!dataRecord.MeasurementContainer.TryGetValue(listMsrPrm.First(), out maxHarmonicMsrPrmAndValues))
                                {
                                    continue;
                                }

                                // A new dictionary and a new msrPrmPresent list are made for every
                                // matching record. The list goes in under key
                                // -1 before the values are appended, so the appended values show
                                // up in the dictionary too.
                                msrPrmPresent = new List<MeasurementParameterAndValues>();
                                dictDataRecord = new Dictionary<float, List<MeasurementParameterAndValues>>();
                                dictDataRecord.Add(-1, msrPrmPresent);

                                msrPrmPresent.Add(maxHarmonicMsrPrmAndValues);
                                // Parameters missing from the record are skipped rather than
                                // padded, so a position in msrPrmPresent matches listMsrPrm only
                                // when every earlier parameter was found; with six parameters and
                                // the second one missing, position 2 holds the fourth.
                                for (int i = 1; i < msrPrmCount; i++)
                                {
                                    if (dataRecord.MeasurementContainer.TryGetValue(listMsrPrm[i], out maxHarmonicMsrPrmAndValues))
                                    {
                                        msrPrmPresent.Add(maxHarmonicMsrPrmAndValues);
                                    }
                                }
                                break;
                            case HarmonicChartMinMaxEnum.Depiction:
                                MeasurementParameterAndValues msrPrmAndValues;
                                if (!dataRecord.MeasurementContainer.TryGetValue(listMsrPrm.First(), out msrPrmAndValues))
                                {
                                    continue;
                                }
                                dictDataRecord = new Dictionary<float, List<MeasurementParameterAndValues>>();

                                // The helper's list is stored under key -1 and also becomes
                                // msrPrmPresent, so the legend step below reads the same list
                                // object.
                                List<MeasurementParameterAndValues> data = HarmonicChartHelper.FilterDataRecordFlaggedData(dataRecord, listMsrPrm);
                                dictDataRecord.Add(-1, data);

                                KeyValuePair<float, List<MeasurementParameterAndValues>> keyValue = dictDataRecord.First();
                                msrPrmPresent = keyValue.Value;
                                break;

                            case HarmonicChartMinMaxEnum.Percentile:
                                // Percentile data depend only on the statistic summary, not on the
                                // record, so the same call appears again in both else branches.
                                // The returned dictionary must hold at least one entry, because
                                // First() throws otherwise.
                                dictDataRecord = HarmonicChartHelper.GetPercentileDataForChart(complianceStatisticParamSummary.StatisticRulesSummaryList);
                                KeyValuePair<float, List<MeasurementParameterAndValues>> keyValuePair = dictDataRecord.First();
                                msrPrmPresent = keyValuePair.Value;
                                break;

                            // Any other chart type leaves the dictionary and msrPrmPresent as they
                            // were.
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // A record without the group still yields percentile data, because those
                        // data do not come from the record.
                        if (harmonicChartMinMaxType == HarmonicChartMinMaxEnum.Percentile)
                        {
                            dictDataRecord = HarmonicChartHelper.GetPercentileDataForChart(complianceStatisticParamSummary.StatisticRulesSummaryList);
                            KeyValuePair<float, List<MeasurementParameterAndValues>> keyValuePair = dictDataRecord.First();
                            msrPrmPresent = keyValuePair.Value;
                        }
                    }
                }
            }
            else
            {
                // With no response or no records, only the Percentile chart can be built; for Max
                // or Depiction the null check below returns an empty dictionary.
                if (harmonicChartMinMaxType == HarmonicChartMinMaxEnum.Percentile)
                {
                    dictDataRecord = HarmonicChartHelper.GetPercentileDataForChart(complianceStatisticParamSummary.StatisticRulesSummaryList);
                    KeyValuePair<float, List<MeasurementParameterAndValues>> keyValuePair = dictDataRecord.First();
                    msrPrmPresent = keyValuePair.Value;
                }
            }
            if (dictDataRecord == null)
            {
                return new Dictionary<float, List<MeasurementParameterAndValues>>();
            }
            // sort the collection by measurement parameter
            SortHarmonicMsrPrm sortMP = new SortHarmonicMsrPrm();
            // Each list is sorted in place. In every case msrPrmPresent refers to one of these
            // lists, so the fixed positions read below see the sorted order.
            foreach (KeyValuePair<float, List<MeasurementParameterAndValues>> keyValuePair in dictDataRecord)
            {
                List<MeasurementParameterAndValues> data = keyValuePair.Value;
                data.Sort(sortMP);
            }

            switch (topologyEnum)
            {
                // The three-series topologies take their legends from sorted positions 0, 2 and 4,
                // which become series indices 0, 1 and 2. msrPrmPresent must therefore hold at
                // least five entries.
                case TopologyEnum.ThreePhase4WireWye:
                case TopologyEnum.SplitPhase:
                    string legendMsrPrmName;

                    legendMsrPrmName = MsrPrmTranslator.GetMsrPrmNameForGraphLegend(msrPrmPresent[0].MeasurementParameter, false);
                    msrPrmGroupNameList.Add(legendMsrPrmName);
                    Color sColor = SetSeriesColor(msrPrmPresent[0].MeasurementParameter, 0);
                    colorList.Add(sColor);

                    legendMsrPrmName = MsrPrmTranslator.GetMsrPrmNameForGraphLegend(msrPrmPresent[2].MeasurementParameter, false);
                    msrPrmGroupNameList.Add(legendMsrPrmName);
                    sColor = SetSeriesColor(msrPrmPresent[2].MeasurementParameter, 1);
                    colorList.Add(sColor);

                    legendMsrPrmName = MsrPrmTranslator.GetMsrPrmNameForGraphLegend(msrPrmPresent[4].MeasurementParameter, false);
                    msrPrmGroupNameList.Add(legendMsrPrmName);
                    sColor = SetSeriesColor(msrPrmPresent[4].MeasurementParameter, 2);
                    colorList.Add(sColor);
                    break;
                // Single and Delta2Wire topologies get one legend and one color, taken from
                // position 0.
                case TopologyEnum.Single:
                case TopologyEnum.Delta2Wire:
                    legendMsrPrmName = MsrPrmTranslator.GetMsrPrmNameForGraphLegend(msrPrmPresent[0].MeasurementParameter, false);
                    msrPrmGroupNameList.Add(legendMsrPrmName);
                    sColor = SetSeriesColor(msrPrmPresent[0].MeasurementParameter, 0);
                    colorList.Add(sColor);
                    break;
                // Other topologies get no legend names or colors, but their data are still
                // returned.
                default:
                    break;
            }

            // For Max and Depiction the only key is -1; for Percentile the keys are whatever the
            // helper produced.
            return dictDataRecord;
        }

        public IOperationStatus Stop()
        {
            // Only the flag is set and success is returned at once. The running work notices the
            // flag when RunTaskOnComponent checks it after its reports are built.
            _stopTask = true;
            return new OperationStatus(String.Empty, OperationCode.Successfull);
        }

        public IOperationStatus Suspend()
        {
            throw new NotImplementedException();
        }

        public IOperationStatus Resume()
        {
            throw new NotImplementedException();
        }

        public IOperationStatus Validate(string xmlConfiguration)
        {
            return new OperationStatus(String.Empty, OperationCode.Successfull);
        }

        public IOperationStatus Notify(string request)
        {
            throw new NotImplementedException();
        }

        public IOperationStatus Notify(byte[] request)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IOutput> GetOutput()
        {
            // The _outputs field is returned directly, not a copy.
            return _outputs;
        }

        public IEnumerable<Guid> GetProcessedComponents()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Every base-class server request takes the binary path.
        /// </summary>
        protected override FENROBEXResponse RequestFromServer(FENROBEXRequest request)
        {
            return (RequestBinaryFromServer(request));
        }

        public FENROBEXResponse RequestBinaryFromServer(FENROBEXRequest request)
        {
            try
            {
                byte[] msgarr = PQZBinaryWriter.WriteMessage(request, null);
                // The request is serialised to the binary message format, sent through the
                // _binaryRequest delegate, and the reply is read back. If the reply is not an
                // FENROBEXResponse, the result is null.
                return PQZBinaryReader.ReadMessage(_binaryRequest(msgarr), null, false) as FENROBEXResponse;
            }
            catch
            {
                throw;
            }
        }

        public string Request(string request)
        {
            throw new NotImplementedException();
        }

        public byte[] Request(byte[] request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// HanldeEngineProgressChange, HandleEngineStateChange and HandleCancelled invoke this
        /// event without a null check, so a subscriber must be attached before any of them runs.
        /// </summary>
        public event EventHandler<TaskStateChangendArgs> TaskStateChanged;

        public void Dispose()
        {
        }

        #region EXPORT_DATA_METHODS
        protected override OutputRecordsTypeData GetOutputRecordsData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            // The records type is stored as a byte and cast to the enum. PeriodOnly and ALL share
            // one branch, and any other byte value throws NotSupportedException.
            ExportDataRecordsType dataRecordsType = (ExportDataRecordsType)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.TaskInDataRecordsType);
            switch (dataRecordsType)
            {
                case ExportDataRecordsType.PeriodOnly:
                case ExportDataRecordsType.ALL:
                    return CreatePeriodOnlyOutputRecordsTypeData(taskConfiguration);
                case ExportDataRecordsType.EventsOnly:
                    return CreateEventsOnlyOutputRecordsTypeData(taskConfiguration);
                default:
                    throw new NotSupportedException("ExportDataRecordsType not supported");
            }
        }

        protected override PeriodOnlyOutputRecordsTypeData CreatePeriodOnlyOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            // The period-only data are built with null for all six constructor arguments, and
            // taskConfiguration is not read.
            return new PeriodOnlyOutputRecordsTypeData(null, null, null, null, null, null);
        }

        protected override EventsOnlyOutputRecordsTypeData CreateEventsOnlyOutputRecordsTypeData(ConfigurationParameterAndValueContainer taskConfiguration)
        {
            List<EventClass> eventsToRecord;
            List<Tuple<EventClass, uint>> customEvents;
            long preMargin;
            long postMargin;

            // The event list, custom events and both margins come from the nested export-data
            // configuration; the last three constructor arguments are null.
            GetEventsDataFromConfigurations(taskConfiguration, out eventsToRecord, out customEvents, out preMargin, out postMargin);

            return new EventsOnlyOutputRecordsTypeData(eventsToRecord, customEvents, preMargin, postMargin, null, null, null);
        }
        protected override void GetEventsDataFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration,
            out List<EventClass> eventsToRecordsList, out List<Tuple<EventClass, uint>> customEvents, out Int64 preMargin, out Int64 postMargin)
        {
            // The export-data settings are held as an XML string inside the task configuration.
            // That string is parsed into its own container, and the events and margins are read
            // from this container, not from taskConfiguration.
            ConfigurationParameterAndValueContainer exportDataConfigurationContainer = PQZxmlReader.ReadConfigurationAndValueContainer(
                taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.TaskInExportDataConfigurationsXmlRequest), null);


            // The events string is split into plain event classes and custom events, each custom
            // event paired with a uint.
            EventXMLUtility.ReadEventsAndCustomEVents(exportDataConfigurationContainer.GetConfigurationValue<string>(StandardConfigurationEnum.Events), out eventsToRecordsList, out customEvents);
            preMargin = exportDataConfigurationContainer.GetConfigurationValue<Int64>(StandardConfigurationEnum.PreMargin);
            postMargin = exportDataConfigurationContainer.GetConfigurationValue<Int64>(StandardConfigurationEnum.PostMargin);
        }

        protected override void GetEventsParametersFromConfigurations(ConfigurationParameterAndValueContainer taskConfiguration, out Dictionary<ResolutionTypeData,
            HashSet<MeasurementParameterBase>> highResParameters, out HashSet<MeasurementParameterBase> waveformResParameters, out ResolutionTypeData? waveformResParametersType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Report tasks take their parameters and networks from the compliance definitions the
        /// server returns, not from the task configuration, so the export-data lookups are not used.
        /// </summary>
        protected override HashSet<MeasurementParameterBase> GetTaskParametersFromConfigurations(TaskTriggerType triggerType, ConfigurationParameterAndValueContainer taskConfiguration)
        {
            throw new NotImplementedException();
        }

        protected override Dictionary<Guid, SystemElectricalMappingByTime> GetElectricalMapFromServer(long startTime, long endTime, IEnumerable<Guid> comps)
        {
            throw new NotImplementedException();
        }
        #endregion

        protected PQReportOutput BuildOutput(string complianceName, Guid compID, string compVirtualName, Int64 startTime, long? eventID = null)
        {
            // The PDF name comes from the component, task name, virtual name, start time and
            // optional event ID. Each disallowed character is then replaced with '_' and
            // apostrophes are removed.
            string fileName = BuildFileName(compID, _taskName, compVirtualName, startTime, "pdf", eventID);
            foreach (var ch in _specialCharNotAllowed)
            {
                fileName = fileName.Replace(ch, '_');
            }
            fileName = fileName.Replace("'", string.Empty);
            string fullFileName = Path.Combine(_outputDirectory, fileName);
            // An existing file is never reused. The name is advanced until no file of that name
            // exists, so this loop ends only if GetNextFileFullName returns a new name each time.
            while (File.Exists(fullFileName))
            {
                fullFileName = GetNextFileFullName(fullFileName);
            }

            // The output's group string is TASK_GROUP with the compliance name appended.
            return new PQReportOutput(compID, fullFileName, TASK_GROUP + complianceName);
        }

        /// <summary>
        /// Each argument is a percentage of the one before it, starting from 100. For (50, 20):
        /// 100·50/100 = 50, then 50·20/100 = 10, so progress goes up by 10 points; called with no
        /// arguments, it adds the full 100.
        /// </summary>
        protected void HanldeEngineProgressChange(params double[] list)
        {
            int count = list.Count();
            double progressToAdd = 100;
            for (int i = 0; i < count; i++)
            {
                progressToAdd *= list[i];
                progressToAdd /= 100;
            }
            // Progress accumulates and is not capped here.
            _taskState.Progress += progressToAdd;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        protected void HandleEngineStateChange(TaskStateCode taskStateCode, String stateDescription)
        {
            // Code and description are both set before the event is raised, so handlers see them
            // updated together.
            _taskState.StateCode = taskStateCode;
            _taskState.Description = stateDescription;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }


        #region PRIVATE_DATA_CONVERT_METHODS
        private static List<List<float>> GetMsrPrmsData(BaseDataRecord baseData, List<MeasurementParameterBase> msrPrmList, string units, bool isCapInd,
            bool isCanHaveFlaggedEvents, out float minDataValue, out float maxDataValue, out bool hasFlaggedData)
        {
            // One inner list is produced for each parameter found in the record. Parameters the
            // record lacks are skipped, so output positions match msrPrmList only when all are
            // present.
            int parameterCount = msrPrmList.Count;

            // The bounds start at the opposite extremes. If no value is read, min stays
            // float.MaxValue and max stays float.MinValue.
            maxDataValue = float.MinValue;
            minDataValue = float.MaxValue;
            MeasurementParameterAndValues measurementParameterAndValues;
            List<List<float>> listValues = new List<List<float>>(parameterCount);


            List<float> flaggedValues = null;

            hasFlaggedData = false;

            for (int i = 0; i < parameterCount; i++)
            {
                if (baseData.MeasurementContainer.TryGetValue(msrPrmList[i], out measurementParameterAndValues))
                {
                    List<BaseValue> baseValues = measurementParameterAndValues.MeasurementValues;
                    List<float> innerList;

                    if (baseValues != null)
                    {
                        // The flagged series is sized from the first non-null value list and
                        // starts as all NaN, so only flagged points are drawn.
                        if (flaggedValues == null)
                        {
                            flaggedValues = new List<float>();

                            for (int j = 0; j < baseValues.Count; j++)
                            {
                                flaggedValues.Add(float.NaN);
                            }
                        }

                        innerList = new List<float>(baseValues.Count);
                        // Each value must be a BaseDataValue<float>, because the as-cast result is
                        // dereferenced without a null check.
                        for (int j = 0; j < baseValues.Count; j++)
                        {
                            BaseValue baseValue = baseValues[j];
                            float floatValue = float.MinValue;
                            BaseDataValue<float> floatDataValue =
                                baseValue as BaseDataValue<float>;
                            // A value marked NotExist becomes NaN, leaving a gap in the series,
                            // and it does not affect the bounds.
                            if (floatDataValue.Status == DataValueStatus.NotExist)
                            {
                                floatValue = float.NaN;
                            }
                            else
                            {
                                floatValue = floatDataValue.Value;
                                if (!float.IsNaN(floatValue))
                                {
                                    // NaN values are kept in the series but kept out of the
                                    // bounds. The bounds span all parameters, not each one
                                    // separately.
                                    maxDataValue = maxDataValue > floatValue ? maxDataValue : floatValue;
                                    minDataValue = minDataValue < floatValue ? minDataValue : floatValue;
                                }

                                if (floatDataValue.Status == DataValueStatus.Flagged && isCanHaveFlaggedEvents)
                                {
                                    hasFlaggedData = true;
                                    // A flagged point is marked at the running maximum reached so
                                    // far across all parameters, not at the final maximum. With
                                    // values 3 and 7 followed by a flagged 5, the marker is placed
                                    // at 7.
                                    flaggedValues[j] = maxDataValue;
                                }
                            }

                            innerList.Add(floatValue);
                        }
                    }
                    else
                    {
                        innerList = new List<float>();
                    }

                    listValues.Add(innerList);
                }
            }

            // The flagged series is added as one extra last list, only if some value was flagged
            // and isCanHaveFlaggedEvents is true.
            if (hasFlaggedData)
            {
                listValues.Add(flaggedValues);
            }

            return listValues;
        }

        private void GetMsrPrmsDataForScatterChart(MeasurementParameterAndValues msrPrmAndValueAxisX
            , MeasurementParameterAndValues msrPrmAndValueAxisY, out List<float> msrPrmValListX, out List<float> msrPrmValListY
            , out float minDataValueAxisX, out float maxDataValueAxisX, out float minDataValueAxisY, out float maxDataValueAxisY)
        {
            maxDataValueAxisY = float.MinValue;
            minDataValueAxisY = float.MaxValue;
            maxDataValueAxisX = float.MinValue;
            minDataValueAxisX = float.MaxValue;
            msrPrmValListY = null;
            msrPrmValListX = null;

            List<BaseValue> baseValuesAxisY = msrPrmAndValueAxisY.MeasurementValues;
            List<BaseValue> baseValuesAxisX = msrPrmAndValueAxisX.MeasurementValues;

            // If either value list is null, or their counts differ, both output lists stay null
            // and the bounds keep their start values.
            if (baseValuesAxisX != null && baseValuesAxisY != null)
            {
                if (baseValuesAxisX.Count != baseValuesAxisY.Count)
                {
                    return;
                }
                msrPrmValListY = new List<float>(baseValuesAxisY.Count);
                msrPrmValListX = new List<float>(baseValuesAxisX.Count);
                for (int j = 0; j < baseValuesAxisY.Count; j++)
                {
                    BaseValue baseValueAxisY = baseValuesAxisY[j];
                    BaseValue baseValueAxisX = baseValuesAxisX[j];
                    float floatValueAxisY = float.MinValue;
                    float floatValueAxisX = float.MinValue;
                    BaseDataValue<float> floatDataValueAxisY = baseValueAxisY as BaseDataValue<float>;
                    BaseDataValue<float> floatDataValueAxisX = baseValueAxisX as BaseDataValue<float>;

                    // X and Y are paired by index. A pair is kept only when both values exist and
                    // neither is NaN, so the two lists stay the same length and aligned point for
                    // point.
                    if (floatDataValueAxisX.Status != DataValueStatus.NotExist && floatDataValueAxisY.Status != DataValueStatus.NotExist)
                    {
                        floatValueAxisY = floatDataValueAxisY.Value;
                        floatValueAxisX = floatDataValueAxisX.Value;

                        if (!float.IsNaN(floatValueAxisX) && !float.IsNaN(floatValueAxisY))
                        {
                            // The bounds cover kept pairs only. If no pair is kept, the lists are
                            // empty and the bounds keep their start values.
                            maxDataValueAxisY = maxDataValueAxisY > floatValueAxisY ? maxDataValueAxisY : floatValueAxisY;
                            minDataValueAxisY = minDataValueAxisY < floatValueAxisY ? minDataValueAxisY : floatValueAxisY;
                            maxDataValueAxisX = maxDataValueAxisX > floatValueAxisX ? maxDataValueAxisX : floatValueAxisX;
                            minDataValueAxisX = minDataValueAxisX < floatValueAxisX ? minDataValueAxisX : floatValueAxisX;
                            msrPrmValListY.Add(floatValueAxisY);
                            msrPrmValListX.Add(floatValueAxisX);
                        }
                    }


                }
            }
        }
        #endregion

        protected void HandleCancelled()
        {
            _taskState.StateCode = TaskStateCode.Cancelled;
            _taskState.Description = TranslateOrSetDefault(
                "FENROBEX.Tasks.ExportExcelTask_ExportExcelTask_Cancelled", "Task was cancelled");
            // Progress is set to 100 so the progress display completes even though the task was
            // cancelled.
            _taskState.Progress = 100;
            TaskStateChanged(this, _taskStateChangeEventArgs);
        }

        protected virtual TaskStateCode RunTaskOnComponent(PQZTimeSpan clientUTCOffset, uint feeder
            , ConfigurationParameterAndValueContainer configurationRequest, Guid componentPhysicalName
            , string complianceTypeStr, double singleCompProgressOutOfTotal, ComplianceParametersSelection complianceParametersSelection
            , long? eventid, bool isBuildReportForEachEvaluation, ComplianceData complianceData, ref Dictionary<Guid, Tuple<string, List<string>>> outputFiles)
        {
            // This percentage is the share of one component's progress that is set aside for the
            // compliance calculation.
            double calcComplanceProgrssPercent = CALC_COMPLIANCE_PERCENT; //In percents out of single component
            PQZDateTime startTimeDateTime = configurationRequest.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.STD_COMPLIANCE_START_TIME);

            OperationResponseRecord opResponseRecord;
            // Any request outcome other than FinishedSuccessfully is returned unchanged, and no
            // report is built.
            TaskStateCode complianceRequestStatus = RequestComplianceData(componentPhysicalName, configurationRequest, OperationType.CalcCompliance, out opResponseRecord);
            if (complianceRequestStatus != TaskStateCode.FinishedSuccessfully)
            {
                return complianceRequestStatus;
            }

            // Results are parsed only for OK or a raw status of 601; any other status ends as
            // FinishedWithErrors.
            if (opResponseRecord.Status == PQZStatus.OK || (int)opResponseRecord.Status == 601)
            {
                ComplianceSummary complianceSummary = null;
                List<ComplianceSummary> reportSummaryList = new List<ComplianceSummary>();
                ConfigurationParameterAndValueContainer complianceConfigurationResult = opResponseRecord.OperationConfigurationResult;
                // Each string in this list is one serialized compliance summary, and the number of
                // strings chooses which of the three report branches below runs.
                ListValuesContainer<string> complianceResults = complianceConfigurationResult.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.TaskOutComplianceResult);
                Dictionary<EventClass, List<uint>> responseGuiProperties = EventsMappingUtility.ParseEventClassToConfseString(complianceConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.TaskOutHeirarchyGuiProperties));

                ListValuesContainer<uint> flaggedEvents = null;
                string parsedAdditionalInfoFromRequest = null;
                AdditionalReportInfo parsedAdditional = null;
                // Flagged events and additional report info are optional; when they are absent,
                // the summaries are left without them.
                complianceConfigurationResult.TryGetConfigurationValue<ListValuesContainer<uint>>(StandardConfigurationEnum.TaskInFlaggedEvents, out flaggedEvents);
                if (complianceConfigurationResult.TryGetConfigurationValue<string>(StandardConfigurationEnum.TaskInAdditionalInfo, out parsedAdditionalInfoFromRequest))
                {
                    parsedAdditional = ComplianceAdditionalConfUtility.ParseReportAdditionalInfoString(parsedAdditionalInfoFromRequest);
                }

                // A single summary produces one report. Progress goes up by the compliance share
                // of this component's share; with a 40 percent component share and a 25 percent
                // compliance share, that is 10 points.
                if (complianceResults.Count == 1)
                {
                    complianceSummary = PowerQualityUtility.ParseComplianceFullSummaryString(complianceResults.First());
                    complianceSummary.AdditionalReportInfo = parsedAdditional;
                    reportSummaryList.Add(complianceSummary);
                    if (flaggedEvents != null)
                    {
                        complianceSummary.FlaggedEventsIDs = new List<uint>(flaggedEvents);
                    }
                    AddReportAdditionalInfo(complianceSummary, parsedAdditional);
                    calcComplanceProgrssPercent = CALC_COMPLIANCE_PERCENT;
                    HanldeEngineProgressChange(singleCompProgressOutOfTotal, calcComplanceProgrssPercent);
                    // A summary with no data gets a report built by BuildNoDataAndConfigReport,
                    // and that report's status is returned in place of the normal report.
                    if (complianceSummary.Result == ComplianceResultEnum.NoData)
                    {
                        return BuildNoDataAndConfigReport(clientUTCOffset, configurationRequest, componentPhysicalName, feeder
                            , complianceTypeStr, singleCompProgressOutOfTotal, complianceParametersSelection, complianceSummary
                            , complianceSummary.ReportImagePath);
                    }
                    TaskStateCode retStatus = BuildReport(complianceSummary, complianceParametersSelection, clientUTCOffset, feeder, componentPhysicalName, complianceTypeStr
                            , eventid, singleCompProgressOutOfTotal, startTimeDateTime, responseGuiProperties, reportSummaryList, complianceData, ref outputFiles);

                    if (retStatus != TaskStateCode.FinishedSuccessfully)
                    {
                        return retStatus;
                    }


                }
                else if (!isBuildReportForEachEvaluation)
                {
                    // All summaries are parsed into one list, and that list is passed to a single
                    // combined report.
                    for (int i = 0; i < complianceResults.Count; i++)
                    {
                        ComplianceSummary reportSummary = PowerQualityUtility.ParseComplianceFullSummaryString(complianceResults[i]);
                        if (flaggedEvents != null)
                        {
                            reportSummary.FlaggedEventsIDs = new List<uint>(flaggedEvents);
                        }
                        reportSummaryList.Add(reportSummary);
                    }
                    // The compliance share is split into Count + 1 parts. Count parts are added
                    // now, and the last part is passed on for the main-summary calculation; with a
                    // 30 percent share and two results, each part is 10 and 20 is added here.
                    calcComplanceProgrssPercent = CALC_COMPLIANCE_PERCENT / (complianceResults.Count + 1);
                    HanldeEngineProgressChange(singleCompProgressOutOfTotal, calcComplanceProgrssPercent * complianceResults.Count);

                    // complianceSummary is still null at this point and is filled in by reference;
                    // it must be set before the report is built from it.
                    GetMainComplianceForLongEvaluationPeriod(configurationRequest, componentPhysicalName, singleCompProgressOutOfTotal,
                        calcComplanceProgrssPercent, reportSummaryList, ref complianceSummary);
                    AddReportAdditionalInfo(complianceSummary, parsedAdditional);
                    TaskStateCode retStatus = BuildReport(complianceSummary, complianceParametersSelection, clientUTCOffset, feeder
                        , componentPhysicalName, complianceTypeStr, eventid, singleCompProgressOutOfTotal
                        , startTimeDateTime, responseGuiProperties, reportSummaryList, complianceData, ref outputFiles);

                    if (retStatus != TaskStateCode.FinishedSuccessfully)
                    {
                        return retStatus;
                    }
                }
                else
                {
                    // Each evaluation gets its own report and an equal slice of the component's
                    // progress share. Building stops at the first report that does not finish
                    // successfully.
                    singleCompProgressOutOfTotal = singleCompProgressOutOfTotal / complianceResults.Count;
                    for (int i = 0; i < complianceResults.Count; i++)
                    {

                        ComplianceSummary reportSummary = PowerQualityUtility.ParseComplianceFullSummaryString(complianceResults[i]);
                        if (flaggedEvents != null)
                        {
                            reportSummary.FlaggedEventsIDs = new List<uint>(flaggedEvents);
                        }
                        AddReportAdditionalInfo(reportSummary, parsedAdditional);
                        // Each report's summary list holds only its own summary, so no report sees
                        // the other evaluations.
                        TaskStateCode retStatus = BuildReport(reportSummary, complianceParametersSelection, clientUTCOffset, feeder
                            , componentPhysicalName, complianceTypeStr, eventid, singleCompProgressOutOfTotal
                            , startTimeDateTime, responseGuiProperties, new List<ComplianceSummary> { reportSummary }, complianceData, ref outputFiles);

                        if (retStatus != TaskStateCode.FinishedSuccessfully)
                        {
                            return retStatus;
                        }
                    }
                }
                // The stop flag is read only here, after all reports are built, so a stop
                // requested during building still returns Cancelled once building ends.
                if (_stopTask)
                {
                    return TaskStateCode.Cancelled;
                }

                return TaskStateCode.FinishedSuccessfully;
            }
            else
            {
                return TaskStateCode.FinishedWithErrors;
            }
        }
    }
}

/*
 * Collects compliance results for each component and measurement point and hands them to the PQ
 * summary builder. It also fetches one event by its ID, applies the client's date-time format
 * settings, and turns server data records into chart tables or X/Y value lists.
 * BuildComplianceSummaryReportForMultipleComponents reuses a single configuration container: it
 * clears and refills it for every request, so settings needed later are copied out before the loop
 * starts. BuildDataTable and GetChartData both choose records whose start time lies within four
 * seconds of the requested start. BuildDataTable scales values by GetMultiplyFactor, using the
 * power of the largest value. SetCultureData writes instance fields and
 * LocalizationSettings.Instance, so any formatting done afterwards depends on it.
 */
using TelroLor;
using FENROBEX.AddOn.Views.Tasks;
using FENROBEX.Common;
using FENROBEX.Data;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events.Filters;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Tasks.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;

namespace FENROBEX.CommonReport
{
	public abstract partial class BaseReportTask: BaseTask, ITask, IDisposable
	{
        /// <summary>
        /// Returns the first non-success state from RequestComplianceData. It returns
        /// FinishedWithErrors when a record status is neither OK nor the nominal-based warning, and
        /// Cancelled when _stopTask is set after a point is processed. Otherwise it returns
        /// FinishedSuccessfully, even when building the report throws. Summaries are keyed by
        /// (component ID, measurement point), and outputFiles is filled by
        /// BuildPQSummaryReportForMultipleComponents.
        /// </summary>
        private TaskStateCode BuildComplianceSummaryReportForMultipleComponents (PQZDateTime startTime, PQZDateTime endTime, PQZTimeSpan clientUTCOffset, ConfigurationParameterAndValueContainer configurationRequest, string complianceTypeStr, double singleCompProgressOutOfTotal, ComplianceParametersSelection complianceParametersSelection, long? eventID, bool v, ref Dictionary<Guid, Tuple<string, List<string>>> outputFiles, Dictionary<Guid, List<uint>> compGuidToMsrPointsMap, bool isInLandscape = false)
		{
			Dictionary<Tuple<Guid, uint>, List <ComplianceSummary>> allComplianceSummaries = new Dictionary<Tuple<Guid, uint>, List<ComplianceSummary>>();
			// Passed to the report builder as it stands; nothing in this method adds entries to
			// it.
			Dictionary<Tuple<Guid, uint>, Tuple<string, string>> TODChartData = new Dictionary<Tuple<Guid, uint>, Tuple<string, string>>();

            // Read before the loop because configurationRequest is cleared at the start of every
            // iteration.
            PQZDateTime timeStampCriterions = configurationRequest.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.COMPLIANCE_REQUEST_TIME_STAMP_CRITERIA);

			// Holds the flag-events setting so it survives each Clear() and can be re-added to
			// every request. If the incoming request lacks the key, this container stays empty and
			// nothing is added.
			ConfigurationParameterAndValueContainer flaggedEventsContainer = new ConfigurationParameterAndValueContainer();
			bool isIncludeFlaggedEventsInReport = false;
			if (configurationRequest.TryGetConfigurationValue(StandardConfigurationEnum.COMPLIANCE_USE_FLAG_EVENTS_FROM_FILTERS, out isIncludeFlaggedEventsInReport))
				flaggedEventsContainer.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_USE_FLAG_EVENTS_FROM_FILTERS, isIncludeFlaggedEventsInReport);

			foreach (KeyValuePair<Guid, List<uint>> compGuidToMsrPoints in compGuidToMsrPointsMap)
			{
				var compID = compGuidToMsrPoints.Key;
				var measurementPoints = compGuidToMsrPoints.Value;

                // A null point list is treated as the single measurement point 0, so the component
                // is still requested once.
                if (measurementPoints == null)
                    measurementPoints = new List<uint> { 0 };

				foreach (var measurementPoint in measurementPoints)
				{
					//Get compliance full summary output by using recived criteria
					configurationRequest.Clear();
                    configurationRequest.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_FROM_TIME, startTime);
                    configurationRequest.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_TO_TIME, endTime);
                    configurationRequest.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_TYPE, complianceTypeStr);
                    // The measurement point is sent as the selected slip window number of the
                    // compliance calculation.
                    configurationRequest.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_CALCULATION_SELECTED_SLIP_WINDOW_NUMBER, measurementPoint);
                    configurationRequest.AddParamWithValue(StandardConfigurationEnum.COMPLIANCE_IS_EXPORTING_FILES, true);
					configurationRequest.AddRange(flaggedEventsContainer);

					OperationResponseRecord complianceSummaryRecord;
					double fullSummaryPercent = CALC_COMPLIANCE_PERCENT;
					TaskStateCode chartAndInfoDataTaskState = RequestComplianceData(compID, configurationRequest, OperationType.GET_INFORMATION, out complianceSummaryRecord);


					// additionalReportInfo stays null when the result carries no
					// calculation-information entry. Otherwise the same parsed object is shared by
					// every summary built for this point.
					string additionalConf;
					AdditionalReportInfo additionalReportInfo = null;
					if (complianceSummaryRecord.OperationConfigurationResult.TryGetConfigurationValue(StandardConfigurationEnum.COMPLIANCE_CALCULATION_INFORMATION, out additionalConf))
						additionalReportInfo = ComplianceAdditionalConfUtility.ParseReportAdditionalInfoString(additionalConf);

                    if (chartAndInfoDataTaskState != TaskStateCode.FinishedSuccessfully)
						return chartAndInfoDataTaskState;

					if (complianceSummaryRecord.Status == PQZStatus.OK || complianceSummaryRecord.Status == PQZStatus.WARN_MAIN_SIGNAL_VIOLATION_WITH_RESULTS_BASED_ON_NOMINAL)
					{
						ComplianceSummary complianceSummary = null;
						List<ComplianceSummary> complianceSummaryArray = new List<ComplianceSummary>();

						// Get Full Summary
						ConfigurationParameterAndValueContainer gotConfigurationValues = complianceSummaryRecord.OperationConfigurationResult;
						ListValuesContainer<string> complianceFullSummaryStrList = gotConfigurationValues.GetConfigurationValue<ListValuesContainer<string>>(StandardConfigurationEnum.COMPLIANCE_SUMMARY_EXPORTER);
						ListValuesContainer<uint> GotflaggedEvents = null;
						gotConfigurationValues.TryGetConfigurationValue<ListValuesContainer<uint>>(StandardConfigurationEnum.COMPLIANCE_FLAGGED_EVENTS_LIST, out GotflaggedEvents);

                        // With a single summary string, that summary alone is stored and progress
                        // is reported as the full CALC_COMPLIANCE_PERCENT.
                        if (complianceFullSummaryStrList.Count == 1)
						{
							complianceSummary = PowerQualityUtility.ParseComplianceFullSummaryString(complianceFullSummaryStrList.First());
							complianceSummaryArray.Add(complianceSummary);
							complianceSummary.AdditionalReportInfo = additionalReportInfo;
							if (GotflaggedEvents != null)
								complianceSummary.FlaggedEventsIDs = new List<uint>(GotflaggedEvents);
							allComplianceSummaries[new Tuple<Guid, uint>(compID, measurementPoint)] = complianceSummaryArray;
							fullSummaryPercent = CALC_COMPLIANCE_PERCENT;
                            HanldeEngineProgressChange(new[] { singleCompProgressOutOfTotal, fullSummaryPercent });
						}
						else
						{
							// With several strings (one per report type), each parsed summary gets
							// its own copy of the flagged event IDs and the shared additional
							// info.
							for (int i = 0; i < complianceFullSummaryStrList.Count; i++)
							{
								ComplianceSummary complianceSummaryOfOneReportType = PowerQualityUtility.ParseComplianceFullSummaryString(complianceFullSummaryStrList[i]);
								if (GotflaggedEvents != null)
									complianceSummaryOfOneReportType.FlaggedEventsIDs = new List<uint>(GotflaggedEvents);
								complianceSummaryOfOneReportType.AdditionalReportInfo = additionalReportInfo;
								complianceSummaryArray.Add(complianceSummaryOfOneReportType);
							}
							// The string count plus one splits CALC_COMPLIANCE_PERCENT into
							// shares, and one share per string is reported. For example, three
							// strings give a divisor of 4, and three of the four shares are
							// reported.
							fullSummaryPercent = CALC_COMPLIANCE_PERCENT / (complianceFullSummaryStrList.Count + 1);
                            HanldeEngineProgressChange(new[] { singleCompProgressOutOfTotal, fullSummaryPercent * complianceFullSummaryStrList.Count });
							allComplianceSummaries[new Tuple<Guid, uint>(compID, measurementPoint)] = complianceSummaryArray;
						}
						// Cancellation is checked only after a point has been fully processed and
						// stored.
						if (_stopTask)
							return TaskStateCode.Cancelled;
					}
					else
						return TaskStateCode.FinishedWithErrors;
				}
			}

            try
            {
                // The first summary of the first entry and the first entry's list are passed
                // together with the whole dictionary. If no entry was stored, First() throws
                // inside the try, and the method still returns FinishedSuccessfully.
                BuildPQSummaryReportForMultipleComponents(allComplianceSummaries.Values.First().First(), complianceParametersSelection, clientUTCOffset, complianceTypeStr, eventID, singleCompProgressOutOfTotal, timeStampCriterions, allComplianceSummaries.ElementAt(0).Value, ref outputFiles, allComplianceSummaries, TODChartData, isInLandscape);
            }
            catch
            {
            }
			return TaskStateCode.FinishedSuccessfully;
		}

		/// <summary>
		/// Looks up one event through a filter group that combines the system index equal to
		/// eventID with StartEventFilter(false). The query spans the full time range, so only the
		/// filters narrow the result. Returns the first item of the returned container when it is a
		/// PQEvent. Returns null when nothing matches, the record is not an EventsRecord, or the
		/// request throws; the exception is logged.
		/// </summary>
		protected PQEvent GetEventFromEventID(Guid compID, long eventID)
		{
			FENROBEXRequest request = new FENROBEXRequest();

			SystemIndexFilter systemIndexFilter = new SystemIndexFilter();
			StartEventFilter startEventFilter = new StartEventFilter(false);

			systemIndexFilter.AddSingleValue(eventID);

            FiltersGroupContainer fgContainer = new FiltersGroupContainer();
            FiltersGroup flitersGroup = new FiltersGroup();
            flitersGroup.AddFilter(systemIndexFilter);
            flitersGroup.AddFilter(startEventFilter);
            fgContainer.AddFilterGroup(flitersGroup);

            // MinValue and MaxValue ticks leave the time window open, and the count-based limit of
            // 1 is set by the 1, TILL and COUNT arguments.
            GetEventsRecord getEvent = new GetEventsRecord(
				compID,
				PQZDateTime.MinValue.TicksTelroLor,
				PQZDateTime.MaxValue.TicksTelroLor,
				EventRequestTypeEnum.ALL,
				1,
				LimitTypeEnum.TILL,
				SegmentationTypeEnum.COUNT,
				fgContainer
				);

			request.AddRecord(getEvent);

			try
			{
				// The as-cast yields null when record 0 is some other record type, which leads to
				// the null return below.
				EventsRecord record = RequestFromServer(request).GetRecord(0) as EventsRecord;
				if (record != null)
				{
					EventsContainer cont = record.GetEventsContainer();
					if (cont.Count > 0)
					{
						PQEvent evnt = cont.First() as PQEvent;
						if (evnt != null)
							return evnt;
					}
				}
			}
			catch (Exception ex)
			{
				WriteLog(ex.ToString(), EventLogEntryType.Error);
			}

			return null;
		}

		/// <summary>
		/// Every path returns the offset from GetOffsetFromConfigurations; the branches only decide
		/// the time format provider. If no format-mode key exists, the provider is set to auto
		/// culture. Invariant or specific mode sets a custom-culture provider. Manual mode builds a
		/// provider from four stored settings. Any other mode value leaves the current provider
		/// unchanged.
		/// </summary>
		protected PQZTimeSpan SetCultureData(ConfigurationParameterAndValueContainer taskConfiguration, PQZDateTime taskStartTime)
		{
            PQZTimeSpan gmtOffsetFromLocal = GetOffsetFromConfigurations(taskConfiguration, taskStartTime);

            byte dateFormatModeInt;
			if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.CLIENT_COPY_SETTINGS_DATE_TIME_FORMAT_MODE, out dateFormatModeInt))
			{
				_dateTimeFormatMode = (DateTimeFormatMode)dateFormatModeInt;
				if (_dateTimeFormatMode == DateTimeFormatMode.CULTURE_INVARIANT || _dateTimeFormatMode == DateTimeFormatMode.CULTURE_SPECIFIC)
				{
					string customCultureName;
					if (taskConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.CLIENT_COPY_SETTINGS_TIME_FORMAT_PROVIDER, out customCultureName))
						_customCultureName = customCultureName;
					LocalizationSettings.Instance.TimeFormatProvider = new CustomCultureDateTimeFormat(_customCultureName);
				}
				if (_dateTimeFormatMode == DateTimeFormatMode.Manual)
				{
					// These four values use GetConfigurationValue rather than the Try form, so
					// manual mode expects all four keys to be present.
					_dateOrderType = (DateOrderEnum)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.CLIENT_COPY_SETTINGS_DATE_ORDER);
					_timeFormatMode = (TimeFormatEnum)taskConfiguration.GetConfigurationValue<byte>(StandardConfigurationEnum.CLIENT_COPY_SETTINGS_TIME_FORMAT);
					_dateSeperator = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.CLIENT_COPY_SETTINGS_DATE_SEPERATOR);
					_timeSeperator = taskConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.CLIENT_COPY_SETTINGS_TIME_SEPERATOR);

					LocalizationSettings.Instance.TimeFormatProvider = new ManualDateTimeFormat(_dateOrderType, _timeFormatMode, _dateSeperator, _timeSeperator);
                    return gmtOffsetFromLocal;
				}
			}
			else
				LocalizationSettings.Instance.TimeFormatProvider = new AutoCultureDateTimeFormat();
            return gmtOffsetFromLocal;
		}

		/// <summary>
		/// Virtual so a derived report can change legend names. The base version delegates to
		/// MsrPrmTranslator.
		/// </summary>
		protected virtual string TranslateMeasurementParameter(MeasurementParameterBase prm, bool isShowHarmonicNum)
		{
			return MsrPrmTranslator.GetMsrPrmNameForGraphLegend(prm, isShowHarmonicNum);
		}

		/// <summary>
		/// Builds a table with a DateTime argument column and one double column per parameter,
		/// taken from the first data record that falls in the start-time window. It returns null
		/// when no record matches, when the record has no parameter of the first parameter's group,
		/// or when the value lists differ in length. The outputs report the data range, the scaled
		/// maximum basis, whether flagged data exists, and legend names and colors.
		/// </summary>
		public DataTable BuildDataTable(long prmStartTime, long prmEndTime, PQZTimeSpan GMTOffset, FENROBEXResponse resComplianceData, ComplianceRegularPrmData complianceRegularPrmData, string unitType, ICollection<MeasurementParameterBase> msrPrmSet, bool isCapInd, List<uint> flaggedEvents, out List<Color> colorList, out List<string> msrPrmGroupNameList, out float minDataValue, out float maxDataValue, out float maxValue, out bool hasFlagedData, bool isShowHarmonicNum = false)
		{
			MeasurementParameterAndValues measurementParmValues = null; ;
			DataTable dataTable = null;
			List<MeasurementParameterBase> msrPrmList;
			msrPrmList = msrPrmSet.ToList();
			msrPrmGroupNameList = new List<string>();
			colorList = new List<Color>();
			// Records must contain at least one parameter of this group; the first parameter
			// defines the group, so msrPrmSet must not be empty.
			string groupCode = msrPrmList.First().GetGroupName();
            hasFlagedData = false;

            // Sentinels chosen so that any real value replaces them.
            maxDataValue = float.MinValue;
			minDataValue = float.MaxValue;
			maxValue = float.MinValue;

            // Only the null check matters here. A non-null list, even an empty one, asks
            // GetMsrPrmsData to include flagged data.
            bool includeFlagedEvents = (flaggedEvents == null ? false : true);
        

            // maxValue starts as the largest non-NaN high limit, so the scale also covers the
            // limit line. For example, limits [NaN, 230, 253] give 253.
            if (complianceRegularPrmData != null)
            {
                RuleMinMaxLimits limits = complianceRegularPrmData.RuleLimits;
                int maxLength = limits.HighLimitList.Count;
                if (limits.HighLimitList != null)
                {
                    for (int l = 0; l < maxLength; l++)
                    {
                        if (!float.IsNaN(limits.HighLimitList[l]))
                            if (maxValue < limits.HighLimitList[l])
                                maxValue = limits.HighLimitList[l];
                    }
                }
            }

			foreach (FENROBEXRecordBase rec in resComplianceData.GetRecords())
			{
				BaseDataRecord dataRecord = rec as BaseDataRecord;
				if ( dataRecord != null )
				{
					// Matches records whose start lies in [prmStartTime - 4 s, prmStartTime + 4
					// s). The first matching record that yields data returns the table.
					if (prmStartTime <= dataRecord.StartTime.AddSeconds(4).TicksTelroLor && dataRecord.StartTime.AddSeconds(-4).TicksTelroLor < prmStartTime)
					{
                        var paramsOnGroup = dataRecord.MeasurementContainer.GetAllMeasurementsParameter().Where(p => p.GetGroupName().Equals(groupCode));
                        if (0 < paramsOnGroup.Count() && dataRecord.MeasurementContainer.TryGetValue(msrPrmList.First(), out measurementParmValues))
						{
							// This call overwrites minDataValue, maxDataValue and hasFlagedData
							// with values from this record.
							List<List<float>> completeValueList = GetMsrPrmsData(dataRecord, msrPrmList, unitType, isCapInd, includeFlagedEvents, out minDataValue, out maxDataValue, out hasFlagedData);

							if (completeValueList.Count > 0)
							{
								// Columns after the first fill rows already created for the first
								// list by row index, so every list must match the first list's
								// length.
								int regPrmSampleCount = completeValueList.First().Count;
								for (int i = 1; i < completeValueList.Count; i++)
								{
									bool lenghtDifference = (regPrmSampleCount != completeValueList[i].Count);
									if (lenghtDifference)
									{
										WriteLog("Compliance chart parameters have different values count! (maby some parameters not calculated)", EventLogEntryType.Warning);
										return null;
									}
								}

								// The scale basis is the larger of the highest limit and the
								// highest data value.
								if (maxValue < maxDataValue)
									maxValue = maxDataValue;

								float valuePower = 0;
								valuePower = NumericFormatUtils.GetValuePower(maxValue);

								// Example: if GetValuePower returns 1 for a non-percent unit, the
								// factor is 10^-3, and 15000 is stored as 15.
								double multiplyFactor = GetMultiplyFactor(unitType, valuePower);
								dataTable = new DataTable("Table1");
								
								// Column names are the header, the column index, "_" and the
								// quantity. Entries sharing an index are told apart only by their
								// quantity.
								string valueColumnName = VALUE_COLUMN_HEADER_NAME + 0 + "_" + msrPrmList[0].Quantity;
								dataTable.Columns.Add(ARGUMENT_COLUMN_HEADER_NAME, typeof(DateTime));
								dataTable.Columns.Add(valueColumnName, typeof(double));
								
								DataRow row = null;
								for (int sampleCounter = 0; sampleCounter < completeValueList[0].Count; sampleCounter++)
                                {
									row = dataTable.NewRow();
									row[VALUE_COLUMN_HEADER_NAME + 0 + "_" + msrPrmList[0].Quantity] = (double) ((float) completeValueList[0][sampleCounter] * multiplyFactor);
									// The timestamp is stored as UTC shifted by the client offset,
									// not as local machine time.
									row[ARGUMENT_COLUMN_HEADER_NAME] = dataRecord.DataTimeStamps[sampleCounter].DateTimeUTC + GMTOffset.TimeSpanDateTimeFormat;
									dataTable.Rows.Add(row);
								}
								
								int dataTableColumnCounter = 0;
								// Each column index is prmCounter / 2, so items 0 and 1 share
								// index 0, items 2 and 3 share index 1, and so on. Five parameters
								// give indexes 0, 0, 1, 1, 2. Parameters missing from the record
								// get no column.
								for (int prmCounter = 1, prmMaxCount = msrPrmList.Count; prmCounter < prmMaxCount; prmCounter++)
								{
									if (dataRecord.MeasurementContainer.TryGetValue(msrPrmList[prmCounter], out measurementParmValues))
									{
										// Only odd positions add a legend name and color, giving
										// one legend entry per index pair. For five parameters,
										// items 1 and 3 add entries, with color indexes 0 and 1.
										if (prmCounter % 2 == 1)
										{
											Color seriesColor = SetSeriesColor(msrPrmList[prmCounter], prmCounter / 2);

											msrPrmGroupNameList.Add(TranslateMeasurementParameter(msrPrmList[prmCounter], isShowHarmonicNum));
											colorList.Add(seriesColor);
										}

										DataRowCollection rows = dataTable.Rows;
										dataTableColumnCounter = prmCounter/2;
										string dataColumnName = VALUE_COLUMN_HEADER_NAME + dataTableColumnCounter + "_" + msrPrmList[prmCounter].Quantity;
										dataTable.Columns.Add(dataColumnName, typeof(double));
										for (int sampleCounter = 0; sampleCounter < completeValueList[prmCounter].Count; sampleCounter++)
                                        {
											rows[sampleCounter][dataColumnName] = (double) ((float) completeValueList[prmCounter][sampleCounter] * multiplyFactor);
										}
									}
                                }

                                // The flag series is the last list returned by GetMsrPrmsData. Its
                                // column uses the next index after the last parameter column and
                                // has no quantity suffix.
                                if (hasFlagedData)
                                {
                                    DataRowCollection rows = dataTable.Rows;
                                    string dataColumnName = VALUE_COLUMN_HEADER_NAME + ++dataTableColumnCounter;
                                    dataTable.Columns.Add(dataColumnName, typeof(double));
                                    for (int sampleCounter = 0; sampleCounter < completeValueList[completeValueList.Count - 1].Count; sampleCounter++)
                                    {
                                        rows[sampleCounter][dataColumnName] = (double)((float)completeValueList[completeValueList.Count - 1][sampleCounter] * multiplyFactor);
                                    }
                                }
									
								return dataTable;
							}
                        }
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Collects X and Y values for a scatter chart from records in the same ±4 s start window
		/// that hold both parameters. Each later matching record overwrites the outputs, and a null
		/// or empty result stops the scan at that record. With no match, the lists stay null and
		/// the ranges keep their sentinels.
		/// </summary>
		public void GetChartData(long prmStartTime, long prmEndTime, FENROBEXResponse resComplianceScatterData, MeasurementParameterBase complianceMsrPrmAxisX, MeasurementParameterBase complianceMsrPrmAxisY, out float minDataValueAxisX, out float maxDataValueAxisX, out float minDataValueY, out float maxDataValueY, out List<float> msrPrmValListX, out List<float> msrPrmValListY)
		{
			maxDataValueY = float.MinValue;
			minDataValueY = float.MaxValue;

			maxDataValueAxisX = float.MinValue;
			minDataValueAxisX = float.MaxValue;

            msrPrmValListY = null;
            msrPrmValListX = null;

			foreach (FENROBEXRecordBase rec in resComplianceScatterData.GetRecords())
			{
				BaseDataRecord dataRecord = rec as BaseDataRecord;
				MeasurementParameterAndValues paramValues = null, paramXValues = null;

				if (prmStartTime <= dataRecord.StartTime.AddSeconds(4).TicksTelroLor && dataRecord.StartTime.AddSeconds(-4).TicksTelroLor < prmStartTime
					&& dataRecord.MeasurementContainer.TryGetValue(complianceMsrPrmAxisX, out paramXValues) && dataRecord.MeasurementContainer.TryGetValue(complianceMsrPrmAxisY, out paramValues))
				{
                    GetMsrPrmsDataForScatterChart(paramXValues, paramValues, out msrPrmValListX, out msrPrmValListY, out minDataValueAxisX, out maxDataValueAxisX, out minDataValueY, out maxDataValueY);
                    if (msrPrmValListX == null || msrPrmValListY == null)
                        return;
                    if (msrPrmValListX.Count == 0 || msrPrmValListY.Count == 0)
                        return;
				}
			}

		}


		/// <summary>
		/// Percent values are never scaled. Otherwise the power is matched as text, so only the
		/// whole powers -4 to 4, except 0, change the factor, each step being 10^3. For example, -2
		/// gives 10^6, while 0 or 5 give 1.
		/// </summary>
		public static double GetMultiplyFactor(string unitType, float valuePower)
		{
			double multiplyFactor = 1;
			if (unitType != "%")
			{
				switch (valuePower.ToString())
				{
					case "-4":
						multiplyFactor = 1 * Math.Pow(10, 12);
						break;

					case "-3":
						multiplyFactor = 1 * Math.Pow(10, 9);
						break;

					case "-2":
						multiplyFactor = 1 * Math.Pow(10, 6);
						break;

					case "-1":
						multiplyFactor = 1 * Math.Pow(10, 3);
						break;

					case "1":
						multiplyFactor = 1 * Math.Pow(10, -3);
						break;

					case "2":
						multiplyFactor = 1 * Math.Pow(10, -6);
						break;

					case "3":
						multiplyFactor = 1 * Math.Pow(10, -9);
						break;


					case "4":
						multiplyFactor = 1 * Math.Pow(10, -12);
						break;

					default:
						multiplyFactor = 1;
						break;
				}
			}
			return multiplyFactor;
		}
		/// <summary>
		/// Formats the value with the percentage decimal places when the unit is "%", and with the
		/// general number decimal places otherwise.
		/// </summary>
		public static string GetValuePrecision(double value, System.Globalization.CultureInfo cultureInfo, string unitType)
		{
			if (unitType == "%")
				return NumericFormatUtils.FormatPercentValueWithoutUnits(value, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces);

			return NumericFormatUtils.FormatPercentValueWithoutUnits(value, cultureInfo, LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
		}
        /// <summary>
        /// Returns the same decimal-place count that the formatting overload above uses for this
        /// unit.
        /// </summary>
        public static ushort GetValuePrecision(string unitType)
        {
            if (unitType == "%")
                return LocalizationSettings.Instance.NumberFormatSettings.PrecentageDecimalPlaces;

            return LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces;
        }
	}
}

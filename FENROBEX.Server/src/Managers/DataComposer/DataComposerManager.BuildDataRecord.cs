/*
 * Builds one data record for a time-range request on a local component by gathering parameter
 * values from several sources onto one shared time axis. The request is validated and
 * time-shifted, and its parameters are sorted into regular ones and special-case groups. Regular
 * parameters are filled from raw binary data or from the DB. When the component prefers DB data
 * the DB goes first; otherwise the DB is a fallback for whatever the binary pass leaves unhandled.
 * Each pass hands on the time state (start times, response end times, last end time, sync
 * duration, sync flags), which the later special-parameter steps reuse. The filled container is
 * then rescaled by PT/CT ratios, peak-adjusted, flagged and size-checked before being returned
 * with the parameters to sync from the DB.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using TelroLor;
using FENROBEX.Service;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.MappingFiles;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;

namespace FENROBEX.Server.Managers.DataComposer
{
	public partial class DataComposerManager : FENROBEXService
	{
		/// <summary>
		/// This Method will build the data record for the given request, taking the data from the DB or from the binary data
		/// and handling the special parameters of the request
		/// </summary>
		/// <param name="requestRecord">The request record</param>
		/// <param name="localComp">Local component</param>
		/// <param name="maxNumberOfPointsForRequest">The maximum number of points allowed for the request</param>
		/// <param name="isTimeShiftRelevant">A bool value indicates if the time shift is relevant</param>
		/// <param name="doUseHistoricalScheduler">A bool value indicates if need to use historical scheduler or not</param>
		/// <param name="isAllowDevideOfEnergy">A bool value indicates if dividing of energy is allowed</param>
		/// <param name="dataProgress">The progress of the data handling</param>
		/// <param name="syncIntervalToUse">The sync interval to use for the DB data</param>
		/// <param name="ILValueFromCompliance">The IL value from compliance</param>
		/// <returns>The data record and the parameters that were synced from the DB</returns>
		private async Task<Tuple<BaseDataRecord, Dictionary<MeasurementParameterBase, SyncInterval>>> BuildDataRecordAsync(GetBaseDataRecord requestRecord, FENROBEXLocalComponent localComp,
			int maxNumberOfPointsForRequest, bool isTimeShiftRelevant, bool doUseHistoricalScheduler, bool isAllowDevideOfEnergy, RequestProgress.RequestDataProgress dataProgress,
			SyncInterval syncIntervalToUse, Dictionary<PhaseMeasurementEnum, double> ILValueFromCompliance)
		{
			// Times the whole build; it is stopped just before the record is returned.
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			// Filled only by the fallback DB loop from each composer's RequestsParamToSyncFromDB,
			// where a later entry for the same parameter overwrites an earlier one; returned as
			// the second item of the result tuple.
			Dictionary<MeasurementParameterBase, SyncInterval> paramsToSyncFromDB = new Dictionary<MeasurementParameterBase, SyncInterval>();
			// The single container that every composer and handler writes into; several later
			// steps return a container that replaces this reference, so always use the latest one.
			MeasurementParameterAndValuesContainer parametersContainer = new MeasurementParameterAndValuesContainer();
			// Raw difference of the request times, compared against the binary maximum duration to
			// decide whether binary data is tried at all.
			long requestDuration = requestRecord.EndTime - requestRecord.StartTime;
			// Checked before anything touches the component, because almost every later step calls
			// into it.
			if (localComp == null)
				throw new ErrorException(PQZStatus.COMPONENT_NOT_FOUND, "Can't find the local component");

			// Validation against the point limit runs before any time shifting or data access.
			ValidateRequest(requestRecord, maxNumberOfPointsForRequest);
			// Produces the time shift and two start/end pairs; both pairs go to every composer,
			// while the shifted startTime/endTime alone drive the binary-data checks and the
			// handlers below.
			InitShiftTimeOfRequest(localComp, requestRecord.StartTime, requestRecord.EndTime, isTimeShiftRelevant, out long timeShift, out long startTime, out long endTime, out var localStartTime, out var localEndTime);
			// Splits the request: wantedParametersSet holds the parameters the generic composers
			// build, and each special list is handled by its own step after the main passes; two
			// outputs are discarded.
			SortSpecialCaseParameters(requestRecord, localComp, out var pfParameters, out var ilParameters, out HashSet<MeasurementParameterBase> wantedParametersSet, out var tddParameters,
				out var hddParameters, out var angleAndImpAmpParameters, out var tifParameters, out var freqParameters, out _, out var demandParameters, out var unbalanceParameters,
				out var freqDeviationParameters, out var dfParameters, out _, out var isRemoveParametersWithoutReference, out var digitalIOParameters,
				out var threePhasePowerParameters, out var threePhasePowerReplacements);

			// Merged from every composer; used at the end to drop parameters whose reference is
			// reported missing, when isRemoveParametersWithoutReference is set.
			Dictionary<MeasurementParameterBase, bool> isReferenceParameterExists = new Dictionary<MeasurementParameterBase, bool>();
			// This list shrinks and grows as passes consume parameters or hand back ones they
			// could not build.
			List<MeasurementParameterBase> wantedParameters = wantedParametersSet.ToList();
			// Harmonic lists per parameter, merged from the binary and DB composers and passed to
			// the PF step.
			Dictionary<MeasurementParameterBase, HashSet<int>> harmonicsOfParameters = new Dictionary<MeasurementParameterBase, HashSet<int>>();
			// Set when the DB-first path runs, so the later DB pass for unhandled parameters is
			// skipped.
			bool isHandledFromDBFirst = false;
			// The success result is ignored; when the configuration is missing, the out value
			// stays false and binary data is tried first.
			localComp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.IS_DB_DATA_PREFERRED, out bool isDBDataPreferred);
			// Stays null until some pass produces a time axis. DB passes only fill it when it is
			// still empty, while the binary and special passes overwrite it.
			List<long> finalTimeList = null;
			// End time of the last time slot; used as the record end and as a fallback flagging
			// end.
			long lastEndTime = 0;
			// Merged from the composers and used by the PF step and by AddParametersWithoutData to
			// decide which empty parameters get placeholder entries.
			Dictionary<MeasurementParameterBase, bool> isDataExistsInSomeHarmonic = new Dictionary<MeasurementParameterBase, bool>();
			// This and the next three variables form the sync state that each pass overwrites and
			// each later handler reads, so their values always reflect the last pass that ran.
			bool noSyncNeeded = false;
			bool isNeedSyncCycleType = false;
			List<long> finalEndTimeList = new List<long>();
			PQZTimeSpan syncDuration = default(PQZTimeSpan);
			// Per calculation base, the value status list merged from the composers and the angle,
			// IO and PF handlers.
			Dictionary<CalculationBase, List<Tuple<DataValueStatus, double>>> dataStatusArray = new Dictionary<CalculationBase, List<Tuple<DataValueStatus, double>>>();
			TimeZoneInfo timeZone = null;
			// Without a time zone ID, composers receive a null zone.
			if (requestRecord.TimeZoneID.HasValue)
			{
				string timeZoneName = null;
				// The lookup result is not checked; the name is passed straight to the system
				// time-zone lookup.
				TimeZoneMapping.Instance.TryGetTimeZoneName(requestRecord.TimeZoneID.Value, out timeZoneName);
				timeZone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneName);
			}
			// Raw requests ignore cycle-type sync in the fallback DB pass; the summary fallback
			// below sets this too.
			bool isIgnoreCycleTypeSync = requestRecord.CalculationType == CalculationTypeEnum.Raw;

			// The generic path runs when there are regular, angle/impedance-amplitude or digital
			// IO parameters. Otherwise only an IL-only request builds a time axis, in the else-if
			// branch below.
			if (wantedParameters.Count > 0 || angleAndImpAmpParameters.Count > 0 || digitalIOParameters.Count > 0)
			{
				// Assigned on every branch below; the two flags defer the angle and IO handlers
				// until after the DB fallback.
				List<MeasurementParameterBase> unhandledParameters;
				bool hasAngleAndImpAmpParameters = false;
				bool hasDigitalIOParameters = false;

				// Binary data is skipped when the request is at least the binary maximum duration
				// or its calculation type is not Regular. Raw never takes this branch, whatever
				// its length. For example, a short Regular request goes to the binary/DB-first
				// branch, while a Regular request at or over the limit goes straight to the DB.
				if ((requestDuration >= GlobalConfigurations.BINARY_MAXIMUM_DURATION.TicksTelroLor || requestRecord.CalculationType != CalculationTypeEnum.Regular)
					&& requestRecord.CalculationType != CalculationTypeEnum.Raw)
				{
					// Every wanted parameter goes to the DB pass, and the angle and IO groups are
					// handled afterwards by their own handlers.
					unhandledParameters = wantedParameters;
					if (angleAndImpAmpParameters.Count > 0)
						hasAngleAndImpAmpParameters = true;
					if (digitalIOParameters.Count > 0)
						hasDigitalIOParameters = true;
				}
				else
				{
					if (isDBDataPreferred)
					{
						isHandledFromDBFirst = true;
						// The first iteration composes all wanted parameters; later iterations
						// hold only the parameters chosen for a retry.
						List<MeasurementParameterBase> parametersToCompose = wantedParameters;
						List<long> dbFinalTimeList = new List<long>();
						// Carried across iterations so each retry can move a component on to its
						// next sync option.
						Dictionary<MeasurementParameterBase, SkipSyncOptionsInfo> syncOptionsInfo = new Dictionary<MeasurementParameterBase, SkipSyncOptionsInfo>();
						// Loops until a pass leaves no parameter whose components all have a
						// further sync option to try.
						while (parametersToCompose.Count > 0)
						{
							FromDBParameterComposer dbComposer = new FromDBParameterComposer();
							dbComposer.RequestWishedNumOfPoints = requestRecord.WhishedPoints;
							dbComposer.localComp = localComp;
							// In the DB-first path cycle-type sync is never ignored, even for Raw
							// requests.
							dbComposer.IsIgnoreCycleTypeSync = false;
							dbComposer.PrameterTosSyncOptionsInfo = syncOptionsInfo;
							dbComposer.InitGeneralMembers(localComp, parametersToCompose, localStartTime, localEndTime, startTime, endTime, timeShift, requestRecord.WhishedPoints,
								requestRecord.UTCOffset, requestRecord.IsMaxNumOfPoints, requestRecord.IsMondayStartOfWeek, timeZone, false);
							if (dbComposer.InitCycleTypeTimeList)
							{
								// The cycle-type time list uses the sync interval of the request's
								// first parameter; Item1 holds slot start times and Item2 response
								// end times.
								Tuple<List<long>, List<long>> cycleTimes = await InitCycleTypeTimeList(localComp, startTime, endTime, requestRecord.WhishedPoints,
									requestRecord.Parameters.First().SyncInterval, doUseHistoricalScheduler, isTimeShiftRelevant, timeShift);
								dbComposer.FinalTimeList = cycleTimes.Item1;
								dbComposer.FinalResponseEndTimeList = cycleTimes.Item2;
								// The final end time is the last response end time, and the sync
								// duration is then zeroed because the cycle times set the slots.
								dbComposer.FinalEndTime = cycleTimes.Item2.Last();
								finalEndTimeList = dbComposer.FinalResponseEndTimeList;
								syncDuration = new PQZTimeSpan(0);
								isNeedSyncCycleType = true;
								noSyncNeeded = false;
							}
							else
							{
								isNeedSyncCycleType = false;
								finalEndTimeList = new List<long>();
								syncDuration = dbComposer.SyncDuration;
								noSyncNeeded = dbComposer.NoSyncNeeded;
							}

							// No summary mapping and no sync-interval override here, unlike the
							// fallback pass, which passes syncIntervalToUse.
							dbComposer.InitMapping(parametersToCompose, requestRecord.WhishedPoints, false, null);
							HandleParametersToBuildFromDBData(dbComposer, localComp, startTime, endTime, ref parametersContainer);
							// Removes what was just composed and adds back what the composer found
							// not valid, so the binary pass can still try those. Example: wanted
							// {A,B,C}, composed {A,B,C}, not valid {B} → wanted becomes {B}.
							wantedParameters = wantedParameters.Except(parametersToCompose).Union(dbComposer.NotValidParameters).ToList();
							dbFinalTimeList = dbComposer.FinalTimeList;
							lastEndTime = dbComposer.FinalEndTime;
							syncOptionsInfo = dbComposer.PrameterTosSyncOptionsInfo;
							// Merges each pass's reference-existence flags into the request-wide
							// map.
							FENROBEX.Data.Common.Utils.AddRange(isReferenceParameterExists, dbComposer.IsRefernceParameterForStatusExistsInRequest);

							// Rebuilt empty each time, so the loop ends unless the check below
							// finds retry candidates.
							parametersToCompose = new List<MeasurementParameterBase>();
							if (dbComposer.ParametersWithoutDataInRelevantSyncTimeToParameterComponents.Count > 0)
							{
								foreach (KeyValuePair<MeasurementParameterBase, List<MeasurementParameterBase>> pair in dbComposer.ParametersWithoutDataInRelevantSyncTimeToParameterComponents)
								{
									// A parameter is retried only when every component has a
									// sync-options entry with a next option. One component without
									// an entry stops it. Example: components X and Y, where X has
									// a next option and Y has no entry → not retried.
									bool isAllHaveNextOption = true;
									foreach (MeasurementParameterBase component in pair.Value)
									{
										if (syncOptionsInfo.TryGetValue(component, out SkipSyncOptionsInfo optionsInfo))
										{
											isAllHaveNextOption &= optionsInfo.IsExistsNextOption;
										}
										else
										{
											isAllHaveNextOption = false;
											break;
										}
									}
									if (isAllHaveNextOption)
										parametersToCompose.Add(pair.Key);
								}
							}
						}

						// finalTimeList is still null on this path, so the DB time list becomes
						// the time axis.
						if (finalTimeList == null || finalTimeList.Count <= 0)
							finalTimeList = dbFinalTimeList;
					}

					// A missing configuration means summary mapping is not used.
					if (!localComp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.IS_SUMMARY_MAPPING_USED, out bool isSummaryMappingUsed))
						isSummaryMappingUsed = false;

					// When the DB built everything, nothing is left unhandled and the DB time axis
					// stands.
					if (wantedParameters.Count <= 0 && angleAndImpAmpParameters.Count <= 0 && digitalIOParameters.Count <= 0)
					{
						unhandledParameters = new List<MeasurementParameterBase>();
					}
					else
					{
						// Checks binary coverage of the shifted range against
						// PERCENT_OF_ROW_DATA_THRESHOLD and also reports whether binary data is
						// partial.
						bool isEnoughBinaryData = localComp.IsEnoughBinaryData(startTime, endTime, PERCENT_OF_ROW_DATA_THRESHOLD, out bool isPartialBinaryData);
						// Insufficient binary data is still treated as enough unless some wanted
						// standard parameter's group exists in the historical mapping. In that
						// case the code falls through to the else branch below instead of the
						// binary composer.
						if (!isEnoughBinaryData)
						{
							isEnoughBinaryData = true;
							foreach (MeasurementParameterBase parameter in wantedParameters)
							{
								StandardMeasurementParameter standardParameter = parameter as StandardMeasurementParameter;
								if (standardParameter != null && localComp.IsGroupExistsInHistoricalMapping(standardParameter.Group))
								{
									isEnoughBinaryData = false;
									break;
								}
							}
						}

						// Binary data is used when it is enough, or when it is partial and the
						// component does not show summary data while binary data exists.
						if (isEnoughBinaryData || (!localComp.IsShowSummaryWhenBinaryExists && isPartialBinaryData))
						{
							// Angle and IO parameters join the binary composer's list here, so
							// their deferred-handler flags stay false on this branch.
							wantedParameters.AddRange(angleAndImpAmpParameters);
							wantedParameters.AddRange(digitalIOParameters);
							BinaryParameterComposer binaryComposer = new BinaryParameterComposer();
							binaryComposer.localComp = localComp;
							binaryComposer.InitGeneralMembers(localComp, wantedParameters, localStartTime, localEndTime, startTime, endTime, timeShift, requestRecord.WhishedPoints,
								requestRecord.UTCOffset, requestRecord.IsMaxNumOfPoints, requestRecord.IsMondayStartOfWeek, timeZone, isAllowDevideOfEnergy);
							if (binaryComposer.InitCycleTypeTimeList)
							{
								Tuple<List<long>, List<long>> cycleTimes = await InitCycleTypeTimeList(localComp, startTime, endTime, requestRecord.WhishedPoints,
									requestRecord.Parameters.First().SyncInterval, doUseHistoricalScheduler, isTimeShiftRelevant, timeShift);
								binaryComposer.FinalTimeList = cycleTimes.Item1;
								binaryComposer.FinalResponseEndTimeList = cycleTimes.Item2;
								// The final end time is set only when the cycle-type list has at
								// least one response end time.
								if (cycleTimes.Item2.Count > 0)
									binaryComposer.FinalEndTime = cycleTimes.Item2.Last();
							}

							binaryComposer.InitMapping(wantedParameters, requestRecord.WhishedPoints, isSummaryMappingUsed, null);
							// Writes binary-derived values into the shared container and reports
							// progress through dataProgress.
							await HandleBinaryStandardParametersAsync(binaryComposer, startTime, endTime, requestRecord, localComp, doUseHistoricalScheduler, parametersContainer, dataProgress).ConfigureAwait(false);
							FENROBEX.Data.Common.Utils.AddRange(harmonicsOfParameters, binaryComposer.ParametersAllHarmonicsToHarmonicsList);
							// Starts from the composer's own unhandled list, then adds every
							// wanted parameter that produced nothing so the DB fallback can try
							// it.
							unhandledParameters = binaryComposer.UnHandledParameters;

							foreach (MeasurementParameterBase parameter in wantedParameters)
							{
								StandardMeasurementParameter standardParameter = parameter as StandardMeasurementParameter;
								// An "all harmonics" parameter (HarmonicNum -1 or unset) counts as
								// present when any harmonic of it is in the container. The check
								// compares clones set to harmonic -1. Example: wanted V with all
								// harmonics while the container holds V h3 → matched, so not
								// unhandled.
								if (standardParameter != null && standardParameter.IsHarmonicParameter
									&& (standardParameter.HarmonicNum == -1 || !standardParameter.HarmonicNum.HasValue))
								{
									// An unset harmonic is turned into -1 on a clone so it
									// compares like the -1 clones of the container parameters.
									if (!standardParameter.HarmonicNum.HasValue)
										standardParameter = standardParameter.CloneWithDiffrentHarmonic(-1) as StandardMeasurementParameter;

									bool isExists = false;
									foreach (MeasurementParameterBase existingParameter in parametersContainer.GetAllMeasurementsParameter())
									{
										if ((existingParameter.CloneWithDiffrentHarmonic(-1) as StandardMeasurementParameter) == standardParameter)
										{
											isExists = true;
											break;
										}
									}
									if (!isExists)
										unhandledParameters.Add(parameter);
								}
								else if (!parametersContainer.GetAllMeasurementsParameter().Contains(parameter) && !unhandledParameters.Contains(parameter))
								{
									unhandledParameters.Add(parameter);
								}
							}

							// The binary composer's time axis and sync state replace whatever the
							// DB-first pass set.
							finalTimeList = binaryComposer.FinalTimeList;
							lastEndTime = binaryComposer.FinalEndTime;
							FENROBEX.Data.Common.Utils.AddRange(isDataExistsInSomeHarmonic, binaryComposer.IsDataExistsInSomeHarmonic);
							isNeedSyncCycleType = binaryComposer.IsNeededSyncOfCycleType;
							finalEndTimeList = binaryComposer.FinalResponseEndTimeList;
							syncDuration = binaryComposer.SyncDuration;
							FENROBEX.Data.Common.Utils.AddRange(dataStatusArray, binaryComposer.DataStatusArray);
							FENROBEX.Data.Common.Utils.AddRange(isReferenceParameterExists, binaryComposer.IsRefernceParameterForStatusExistsInRequest);

							// Selects the unhandled parameters in the digital/analog input/output,
							// relay output and counter input groups.
							IEnumerable<MeasurementParameterBase> ioParameters = unhandledParameters.Where(p => p is StandardMeasurementParameter &&
								(((StandardMeasurementParameter)p).Group == Group.DIGITAL_INPUT || ((StandardMeasurementParameter)p).Group == Group.DIGITAL_OUTPUT ||
								 ((StandardMeasurementParameter)p).Group == Group.ANALOG_INPUT || ((StandardMeasurementParameter)p).Group == Group.ANALOG_OUTPUT ||
								 ((StandardMeasurementParameter)p).Group == Group.RELAY_OUTPUT || ((StandardMeasurementParameter)p).Group == Group.COUNTER_INPUT));
							// These go through the binary IO handler only without summary mapping;
							// otherwise they stay unhandled for the DB pass.
							if (ioParameters.Count() > 0 && !isSummaryMappingUsed)
							{
								// A non-empty IO time list replaces the time axis and sets the
								// last end time to its final entry.
								HandleBinaryIOParameters(binaryComposer, startTime, endTime, timeShift, requestRecord.ObjectID.Value, ioParameters, ref parametersContainer, ref dataProgress, out List<long> ioFinalTimeList);
								if (ioFinalTimeList.Count > 0)
								{
									lastEndTime = ioFinalTimeList.Last();
									finalTimeList = ioFinalTimeList;
								}
								// Handled IO parameters are dropped so the DB pass does not
								// compose them again.
								unhandledParameters.RemoveAll(p => ioParameters.Contains(p));
							}

							// Sync state is read from the binary composer again after the IO step,
							// so it reflects the binary pass.
							syncDuration = binaryComposer.SyncDuration;
							isNeedSyncCycleType = binaryComposer.IsNeededSyncOfCycleType;
							finalEndTimeList = binaryComposer.FinalResponseEndTimeList;
							noSyncNeeded = binaryComposer.NoSyncNeeded;
						}
						else
						{
							// Binary data exists but is not sufficient, and summary data is not
							// shown alongside it. Only flicker PLT parameters go on to the DB;
							// everything else is left out, and the time axis is reset to empty.
							if (!localComp.IsShowSummaryWhenBinaryExists && localComp.GetBinaryDataStartTime().HasValue)
							{
								unhandledParameters = new List<MeasurementParameterBase>();
								finalTimeList = new List<long>();
								lastEndTime = 0;
								foreach (MeasurementParameterBase parameter in wantedParameters)
								{
									StandardMeasurementParameter standardParameter = parameter as StandardMeasurementParameter;
									if (standardParameter != null && standardParameter.Group == Group.FLICKER && standardParameter.CalcultionBase == CalculationBase.PLT)
										unhandledParameters.Add(standardParameter);
								}
							}
							else
							{
								// Summary fallback: every wanted parameter goes to the DB pass,
								// with cycle-type sync ignored.
								isIgnoreCycleTypeSync = true;
								unhandledParameters = wantedParameters;
							}

							if (angleAndImpAmpParameters.Count > 0)
								hasAngleAndImpAmpParameters = true;
							if (digitalIOParameters.Count > 0)
								hasDigitalIOParameters = true;
						}
					}
				}

				// The DB pass for unhandled parameters is skipped when the DB-first path already
				// ran, so the DB is not queried twice for the same parameters.
				if (unhandledParameters.Count > 0 || hasAngleAndImpAmpParameters || hasDigitalIOParameters)
				{
					if (unhandledParameters.Count > 0 && !isHandledFromDBFirst)
					{
						// Fallback DB loop for whatever the earlier passes left; its retry rule
						// matches the DB-first loop.
						List<MeasurementParameterBase> parametersToCompose = unhandledParameters;
						List<long> dbFinalTimeList = new List<long>();
						Dictionary<MeasurementParameterBase, SkipSyncOptionsInfo> syncOptionsInfo = new Dictionary<MeasurementParameterBase, SkipSyncOptionsInfo>();
						while (parametersToCompose.Count > 0)
						{
							FromDBParameterComposer dbComposer = new FromDBParameterComposer();
							dbComposer.RequestWishedNumOfPoints = requestRecord.WhishedPoints;
							dbComposer.localComp = localComp;
							dbComposer.IsIgnoreCycleTypeSync = isIgnoreCycleTypeSync;
							dbComposer.PrameterTosSyncOptionsInfo = syncOptionsInfo;
							// The composer is seeded with the existing time state so DB values
							// line up with the axis a binary pass may already have built.
							dbComposer.FinalTimeList = finalTimeList;
							dbComposer.FinalResponseEndTimeList = finalEndTimeList;
							dbComposer.FinalEndTime = lastEndTime;
							// The last response end time, when there is one, takes precedence over
							// lastEndTime as the final end time.
							if (finalEndTimeList != null && finalEndTimeList.Count > 0)
								dbComposer.FinalEndTime = finalEndTimeList.Last();

							dbComposer.InitGeneralMembers(localComp, parametersToCompose, localStartTime, localEndTime, startTime, endTime, timeShift, requestRecord.WhishedPoints,
								requestRecord.UTCOffset, requestRecord.IsMaxNumOfPoints, requestRecord.IsMondayStartOfWeek, timeZone, false);
							if (dbComposer.InitCycleTypeTimeList)
							{
								// Here the sync interval comes from the first parameter of the
								// current list, not from the request's first parameter.
								Tuple<List<long>, List<long>> cycleTimes = await InitCycleTypeTimeList(localComp, startTime, endTime, requestRecord.WhishedPoints,
									parametersToCompose.First().SyncInterval, doUseHistoricalScheduler, isTimeShiftRelevant, timeShift);
								dbComposer.FinalTimeList = cycleTimes.Item1;
								dbComposer.FinalResponseEndTimeList = cycleTimes.Item2;
								dbComposer.FinalEndTime = cycleTimes.Item2.Last();
							}

							// syncIntervalToUse overrides the sync interval of the DB mapping in
							// this pass.
							dbComposer.InitMapping(parametersToCompose, requestRecord.WhishedPoints, false, syncIntervalToUse);
							HandleParametersToBuildFromDBData(dbComposer, localComp, startTime, endTime, ref parametersContainer);
							FENROBEX.Data.Common.Utils.AddRange(harmonicsOfParameters, dbComposer.AllHarmonicParamToHarmonicListDBCase);
							dbFinalTimeList = dbComposer.FinalTimeList;
							lastEndTime = dbComposer.FinalEndTime;
							FENROBEX.Data.Common.Utils.AddRange(isDataExistsInSomeHarmonic, dbComposer.IsDataExistsInSomeHarmonic);
							FENROBEX.Data.Common.Utils.AddRange(isReferenceParameterExists, dbComposer.IsRefernceParameterForStatusExistsInRequest);
							parametersToCompose = new List<MeasurementParameterBase>();
							syncOptionsInfo = dbComposer.PrameterTosSyncOptionsInfo;

							// Same all-components-have-a-next-option rule as the DB-first loop
							// decides which parameters are retried.
							if (dbComposer.ParametersWithoutDataInRelevantSyncTimeToParameterComponents.Count > 0)
							{
								foreach (KeyValuePair<MeasurementParameterBase, List<MeasurementParameterBase>> pair in dbComposer.ParametersWithoutDataInRelevantSyncTimeToParameterComponents)
								{
									bool isAllHaveNextOption = true;
									foreach (MeasurementParameterBase component in pair.Value)
									{
										if (syncOptionsInfo.TryGetValue(component, out SkipSyncOptionsInfo optionsInfo))
										{
											isAllHaveNextOption &= optionsInfo.IsExistsNextOption;
										}
										else
										{
											isAllHaveNextOption = false;
											break;
										}
									}

									if (isAllHaveNextOption)
									{
										// A parameter carrying a harmonic list is retried as one
										// single-harmonic clone per harmonic. Each clone is
										// removed from the container so the retry replaces its
										// earlier result. Example: a list {3,5} → clones for h3
										// and h5.
										if (pair.Key.HarmonicList != null)
										{
											foreach (int harmonic in pair.Key.HarmonicList)
											{
												MeasurementParameterBase harmonicParameter = pair.Key.CloneWithDiffrentHarmonic(harmonic) as MeasurementParameterBase;
												// Clearing the list keeps each clone a
												// single-harmonic parameter.
												harmonicParameter.HarmonicList = null;
												parametersToCompose.Add(harmonicParameter);
												parametersContainer.Remove(harmonicParameter);
											}
										}
										else
										{
											parametersToCompose.Add(pair.Key);
											// The old result is removed so the retried pass writes
											// a fresh entry instead of keeping stale data.
											parametersContainer.Remove(pair.Key);
										}
									}
								}
							}

							// Each loop iteration overwrites the shared sync state with this
							// composer's values.
							noSyncNeeded = dbComposer.NoSyncNeeded;
							isNeedSyncCycleType = dbComposer.IsNeededSyncOfCycleType;
							syncDuration = dbComposer.SyncDuration;
							finalEndTimeList = dbComposer.FinalResponseEndTimeList;
							FENROBEX.Data.Common.Utils.AddRange(dataStatusArray, dbComposer.DataStatusArray);
							foreach (KeyValuePair<MeasurementParameterBase, SyncInterval> pair in dbComposer.RequestsParamToSyncFromDB)
								paramsToSyncFromDB[pair.Key] = pair.Value;
						}

						// The DB time list is used only when no earlier pass produced an axis.
						if (finalTimeList == null || finalTimeList.Count <= 0)
							finalTimeList = dbFinalTimeList;
					}

					if (hasAngleAndImpAmpParameters)
					{
						// The angle handler receives the whole time state and container and
						// returns updated versions, all of which replace the current ones.
						ResponseToSpecialParameter angleResponse = await HandleAngleParameters(angleAndImpAmpParameters, localComp, startTime, endTime, finalTimeList, localStartTime, localEndTime,
							requestRecord, finalEndTimeList, lastEndTime, noSyncNeeded, isNeedSyncCycleType, syncDuration, parametersContainer, dataStatusArray,
							doUseHistoricalScheduler, isTimeShiftRelevant, timeShift, timeZone);
						finalTimeList = angleResponse.finalTimeList;
						lastEndTime = angleResponse.lastEndTime;
						parametersContainer = angleResponse.parmatersContainer;
						syncDuration = angleResponse.syncDuration;
						isNeedSyncCycleType = angleResponse.isNeedSyncCycleType;
						finalEndTimeList = angleResponse.finalEndTimeList;
						noSyncNeeded = angleResponse.noSyncNeeded;
						FENROBEX.Data.Common.Utils.AddRange(dataStatusArray, angleResponse.dataStatusArray);
					}

					if (hasDigitalIOParameters)
					{
						// The digital virtual handler runs after the angle handler and likewise
						// replaces the time state and container.
						ResponseToSpecialParameter digitalIOResponse = await HandleDigitalVirtualParameters(digitalIOParameters, localComp, startTime, endTime, finalTimeList, localStartTime, localEndTime,
							requestRecord, finalEndTimeList, lastEndTime, noSyncNeeded, isNeedSyncCycleType, syncDuration, parametersContainer, dataStatusArray,
							doUseHistoricalScheduler, isTimeShiftRelevant, timeShift, timeZone);
						finalTimeList = digitalIOResponse.finalTimeList;
						lastEndTime = digitalIOResponse.lastEndTime;
						parametersContainer = digitalIOResponse.parmatersContainer;
						syncDuration = digitalIOResponse.syncDuration;
						isNeedSyncCycleType = digitalIOResponse.isNeedSyncCycleType;
						finalEndTimeList = digitalIOResponse.finalEndTimeList;
						noSyncNeeded = digitalIOResponse.noSyncNeeded;
						FENROBEX.Data.Common.Utils.AddRange(dataStatusArray, digitalIOResponse.dataStatusArray);
					}
				}
			}
			else if (ilParameters.Count > 0)
			{
				ResponseToBuildFinalTimeListForSpecialParamsOnlyInRequest specialResponse = await BuildFinalTimeListForSpecialParamsOnlyInRequest(localStartTime, localEndTime, startTime, endTime,
					requestRecord, localComp, ilParameters.First(), finalTimeList, finalEndTimeList, lastEndTime, noSyncNeeded, requestRecord.UTCOffset,
					requestRecord.IsMondayStartOfWeek, doUseHistoricalScheduler, isTimeShiftRelevant, timeShift, timeZone);
				finalTimeList = specialResponse.finalTimeList;
				finalEndTimeList = specialResponse.finalEndTimeList;
				isNeedSyncCycleType = specialResponse.isNeedSyncCycleType;
				lastEndTime = specialResponse.lastEndTime;
				noSyncNeeded = specialResponse.noSyncNeeded;
				syncDuration = specialResponse.syncDuration;
			}

			// Always runs, even with no PF parameters, and its returned state, including the
			// wanted list, replaces the current one.
			ResponseToSpecialParameter pfResponse = await CreateDataForPFParametersAVG(requestRecord, pfParameters, harmonicsOfParameters, localComp, localStartTime, localEndTime,
				startTime, endTime, timeZone, isTimeShiftRelevant, timeShift, isNeedSyncCycleType, finalEndTimeList, syncDuration, noSyncNeeded, doUseHistoricalScheduler,
				parametersContainer, wantedParameters, finalTimeList, lastEndTime, dataStatusArray, isDataExistsInSomeHarmonic);
			finalTimeList = pfResponse.finalTimeList;
			lastEndTime = pfResponse.lastEndTime;
			parametersContainer = pfResponse.parmatersContainer;
			wantedParameters = pfResponse.wantedParameters;
			noSyncNeeded = pfResponse.noSyncNeeded;
			isNeedSyncCycleType = pfResponse.isNeedSyncCycleType;
			syncDuration = pfResponse.syncDuration;
			finalEndTimeList = pfResponse.finalEndTimeList;

			if (demandParameters.Count > 0)
			{
				// The demand builder's time axis is used only when none exists yet; its container
				// always replaces the current one.
				Tuple<List<long>, List<long>, long, MeasurementParameterAndValuesContainer> demandResult = await BuildTimeListForEnergyCaseAndDemandNotClculatedInDBWithReqInDemandClc(localComp, localStartTime, localEndTime,
					demandParameters, parametersContainer, timeShift, syncDuration, startTime, endTime, noSyncNeeded, finalTimeList, finalEndTimeList,
					requestRecord.WhishedPoints, timeZone, requestRecord.UTCOffset, requestRecord.IsMondayStartOfWeek);
				if (finalTimeList == null || finalTimeList.Count == 0)
				{
					finalTimeList = demandResult.Item1;
					finalEndTimeList = demandResult.Item2;
					lastEndTime = demandResult.Item3;
				}
				parametersContainer = demandResult.Item4;
			}

			// The IL step always runs and returns the container used from here on.
			parametersContainer = await CreateDataForILParameters(localStartTime, localEndTime, startTime, endTime, timeShift, ilParameters, finalTimeList, finalEndTimeList,
				noSyncNeeded, requestRecord.WhishedPoints, localComp, requestRecord.UTCOffset, requestRecord.IsMondayStartOfWeek, isNeedSyncCycleType, syncDuration,
				parametersContainer, ILValueFromCompliance, timeZone);

			// TDD and then HDD values are generated from the current time axis; each returns a
			// container and wanted list that replace the current ones.
			Tuple<MeasurementParameterAndValuesContainer, List<MeasurementParameterBase>> tddResult = await GenerateGenericTDDByRMS(tddParameters, localComp, localStartTime, localEndTime,
				timeShift, requestRecord, isNeedSyncCycleType, syncDuration, ILValueFromCompliance, timeZone, parametersContainer, finalTimeList,
				wantedParameters);
			parametersContainer = tddResult.Item1;
			wantedParameters = tddResult.Item2;

			Tuple<MeasurementParameterAndValuesContainer, List<MeasurementParameterBase>> hddResult = await HandleVoltageDipGenerateParameters(hddParameters, localComp, localStartTime, localEndTime,
				timeShift, requestRecord, isNeedSyncCycleType, syncDuration, ILValueFromCompliance, timeZone, parametersContainer, finalTimeList,
				wantedParameters);
			parametersContainer = hddResult.Item1;
			wantedParameters = hddResult.Item2;

			// Unbalance is built after the IL step and replaces the container and wanted list.
			if (unbalanceParameters.Count > 0)
			{
				Tuple<MeasurementParameterAndValuesContainer, List<MeasurementParameterBase>> unbalanceResult = await CreateUnbalanceBasedOnIL(requestRecord, unbalanceParameters, parametersContainer, wantedParameters);
				parametersContainer = unbalanceResult.Item1;
				wantedParameters = unbalanceResult.Item2;
			}

			if (tifParameters.Count > 0)
			{
				// The TIF step replaces the time axis, end-time list and last end time; its
				// container argument is not reassigned here.
				Tuple<List<long>, List<long>, long> tifResult = await CreateTifParametersAsync(localStartTime, localEndTime, requestRecord.WhishedPoints, startTime, endTime,
					requestRecord, localComp, tifParameters, noSyncNeeded, doUseHistoricalScheduler, timeShift, syncDuration, isNeedSyncCycleType, finalTimeList,
					finalEndTimeList, lastEndTime, parametersContainer, timeZone, wantedParameters);
				finalTimeList = tifResult.Item1;
				finalEndTimeList = tifResult.Item2;
				lastEndTime = tifResult.Item3;
			}

			if (dfParameters.Count > 0)
				parametersContainer = await CreateDataForDFParameters(requestRecord, parametersContainer, dfParameters);

			// Frequency and IO parameters are updated after all data passes. Parameters that got
			// no data are then added with the current time count.
			UpdateDataOfFreqParameters(startTime, endTime, localComp, freqParameters, freqDeviationParameters, ref parametersContainer);
			localComp.UpdateDataOfIOPArameters(startTime, endTime, false, ref parametersContainer);
			AddParametersWithoutData(requestRecord.Parameters, ref parametersContainer, isDataExistsInSomeHarmonic, finalTimeList.Count);

			// Drops each parameter whose reference flag is false, but only when it is in the
			// container.
			if (isRemoveParametersWithoutReference)
			{
				foreach (KeyValuePair<MeasurementParameterBase, bool> pair in isReferenceParameterExists)
				{
					if (!pair.Value && parametersContainer.IsParameterExist(pair.Key))
						parametersContainer.Remove(pair.Key);
				}
			}

			// The record's time list; its count is the size every value list must match in the
			// size check below.
			List<PQZDateTime> times = new List<PQZDateTime>();
			for (int i = 0; i < finalTimeList.Count; i++)
			{
				PQZDateTime time = new PQZDateTime(finalTimeList[i]);
				times.Add(time);
			}

			localComp.GetPTAndCTAndVtoIRatio(out bool isPTRatio, out bool isCTRatio, out bool isVtoIRatio, out bool isNeutralCTRatio, out bool isPTPrimary, out bool isCTPrimary,
				out bool isSecondPTRatio, out bool isSecondCTRatio, out double ptPrimary, out double ptSecondary, out double ctPrimary, out double ctSecondary,
				out double vToIRatio, out double neutralCTRatio, out double secondPTRatio, out double secondCTRatio);
			// Ratio scaling runs only when at least one PT, CT, V-to-I, neutral CT or second ratio
			// is configured.
			if (isCTRatio || isPTRatio || isVtoIRatio || isNeutralCTRatio || isSecondPTRatio || isSecondCTRatio)
			{
				foreach (MeasurementParameterAndValues parameterAndValues in parametersContainer.GetAllMeasurementsParameterAndValues())
				{
					StandardMeasurementParameter standardParameter = parameterAndValues.MeasurementParameter as StandardMeasurementParameter;
					// Only OK standard parameters are scaled.
					if (parameterAndValues.Status == PQZStatus.OK && standardParameter != null)
					{
						NetworkFeederMeasurementParameter feederParameter = standardParameter as NetworkFeederMeasurementParameter;
						PhaseMeasurementEnum phase = PhaseMeasurementEnum.None;
						// The phase comes from the feeder parameter, or for a channel from its
						// last channel-tag configuration within the request times. It stays None
						// when neither applies or the lookup throws.
						if (feederParameter != null)
						{
							phase = feederParameter.Phase;
						}
						else
						{
							ChannelMeasurementParameter channelParameter = standardParameter as ChannelMeasurementParameter;
							if (channelParameter != null)
							{
								try
								{
									List<ConfigurationValueAndTimes<BaseValue>> channelTags = localComp.GetConfigurationByTime(new ChannelConfiguration(StandardConfigurationEnum.CHANNEL_TAG,
										FENROBEXType.UINT1, channelParameter.ChannelNumber), requestRecord.StartTime, requestRecord.EndTime);
									if (channelTags != null && channelTags.Count > 0)
										phase = TagPhaseUtils.ConvertTagToPhase((TagConfigEnum)(channelTags.Last().Value as FENROBEXValue<byte>).Value);
								}
								catch
								{
								}
							}
						}

						// The ratio depends on the parameter group and phase; a ratio of exactly 1
						// after float conversion leaves the values untouched.
						bool isRatioFound = localComp.GetRatioOfPTCTToMultDataAccordingToGroup(standardParameter.Group, phase, isPTRatio, isCTRatio, isVtoIRatio, isNeutralCTRatio,
							isPTPrimary, isCTPrimary, isSecondPTRatio, isSecondCTRatio, ptPrimary, ptSecondary, ctPrimary, ctSecondary, vToIRatio, neutralCTRatio,
							secondPTRatio, secondCTRatio, out double ratio);
						float floatRatio = (float)ratio;
						if (isRatioFound && floatRatio != 1f)
						{
							List<BaseValue> values = parameterAndValues.MeasurementValues;
							// For these list-valued groups, new value objects are built in which
							// only the first element is multiplied and the second is copied
							// unchanged, keeping each value's status.
							if (standardParameter.Group == Group.PHASOR || standardParameter.Group == Group.HARMONIC_PHASOR || (int)standardParameter.Group == NUMBER_OF_DIGITAL_SAMPLES_PER_CYCLE)
							{
								List<BaseValue> newValues = new List<BaseValue>();
								for (int i = 0; i < values.Count; i++)
								{
									ListValuesContainer<float> newValue = new ListValuesContainer<float>(new List<float>());
									BaseDataValue<ListValuesContainer<float>> listValue = values[i] as BaseDataValue<ListValuesContainer<float>>;
									newValue.Add(listValue.Value[0] * floatRatio);
									newValue.Add(listValue.Value[1]);
									newValues.Add(new BaseDataValue<ListValuesContainer<float>>(newValue, FENROBEXType.VREAL4, listValue.Status));
								}
								parameterAndValues.MeasurementValues = newValues;
							}
							else
							{
								// Scalar values are multiplied in place. Example: 100 with a ratio
								// of 20 → 2000.
								for (int i = 0; i < values.Count; i++)
								{
									BaseDataValue<float> floatValue = values[i] as BaseDataValue<float>;
									floatValue.Value = floatValue.Value * floatRatio;
								}
							}
						}
					}
				}
			}

			// Applies only when the configuration exists and is false; peak power, voltage and
			// current values are then divided by SQRT2 in place.
			if (localComp.TryGetLastConfiguration<bool>(StandardConfigurationEnum.IS_PEAK_VALUES_IN_AMPLITUDE, out bool isPeakValuesInAmplitude) && !isPeakValuesInAmplitude)
			{
				foreach (MeasurementParameterAndValues parameterAndValues in parametersContainer.GetAllMeasurementsParameterAndValues())
				{
					StandardMeasurementParameter standardParameter = parameterAndValues.MeasurementParameter as StandardMeasurementParameter;
					if (parameterAndValues.Status == PQZStatus.OK && standardParameter != null)
					{
						if (standardParameter.Group == Group.PEAK_POWER || standardParameter.Group == Group.PEAK_VOLTAGE || standardParameter.Group == Group.PEAK_CURRENT)
						{
							foreach (BaseValue value in parameterAndValues.MeasurementValues)
							{
								BaseDataValue<float> floatValue = value as BaseDataValue<float>;
								floatValue.Value = floatValue.Value / (float)SQRT2;
							}
						}
					}
				}
			}

			try
			{
				// Flagging runs only when there are times. It spans from the first time to the
				// last response end time, or to lastEndTime when no response end times exist.
				if (finalTimeList.Count > 0)
				{
					long flaggingEndTime = lastEndTime;
					if (finalEndTimeList.Count > 0)
						flaggingEndTime = finalEndTimeList.Last();
					UpdateFlagedEventData(parametersContainer, finalTimeList, finalTimeList.First(), flaggingEndTime, requestRecord.FlaggingApproach, localComp,
						requestRecord.SupportGroupFilters, requestRecord.Filter);
				}
			}
			catch
			{
			}

			foreach (MeasurementParameterAndValues parameterAndValues in parametersContainer.GetAllMeasurementsParameterAndValues())
			{
				// Any value list whose length differs from the time count is dropped and marked
				// DATA_SIZE_MISMATCH. Example: 96 times and 95 values → mismatch. Parameters with
				// null values are left as they are.
				if (parameterAndValues.MeasurementValues != null && parameterAndValues.MeasurementValues.Count != times.Count)
				{
					parameterAndValues.MeasurementValues = null;
					parameterAndValues.Status = PQZStatus.DATA_SIZE_MISMATCH;
				}
			}

			// Three-phase power replacements run after the size check, on the final container.
			ReplaceThreePhasePowerParameters(threePhasePowerParameters, threePhasePowerReplacements, ref parametersContainer);

			PQZDateTime recordStartTime;
			PQZDateTime recordEndTime;
			// With no times, the record spans the request's own unshifted start and end. Otherwise
			// it runs from the first time to lastEndTime.
			if (times.Count == 0)
			{
				recordStartTime = new PQZDateTime(requestRecord.StartTime);
				recordEndTime = new PQZDateTime(requestRecord.EndTime);
			}
			else
			{
				recordStartTime = times.First();
				recordEndTime = new PQZDateTime(lastEndTime);
			}

			// The record status is always OK; the two further time fields are set to zero.
			BaseDataRecord dataRecord = new BaseDataRecord(requestRecord.ObjectID, PQZStatus.OK, recordStartTime, recordEndTime, new PQZDateTime(0), new PQZDateTime(0), times, parametersContainer);
			stopwatch.Stop();
			return new Tuple<BaseDataRecord, Dictionary<MeasurementParameterBase, SyncInterval>>(dataRecord, paramsToSyncFromDB);
		}
	}
}

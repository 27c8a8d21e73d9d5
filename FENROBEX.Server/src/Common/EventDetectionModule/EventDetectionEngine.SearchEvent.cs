/*
 * Searches a component's historical measurement data between two times for events, using a
 * recursive state machine whose state lives in the CalculationEventDetails passed by ref. The Idle
 * state can run a low-resolution pre-detection over the range and hands any trigger to
 * SearchStart. SearchStart scans high-resolution chunks for an event start and recurses into
 * SearchEndOrCancel. SearchEndOrCancel looks for the end or a cancel and can drop into
 * SearchEndInLowRes to cover long events at low resolution. Counters, resume times and data
 * containers persist in the details between chunks, recursive calls and successive time records,
 * and every loop stops with an ErrorException when the component's historical-processing flag is
 * off.
 */
namespace FENROBEX.Server.Common.EventDetectionModule
{
	using System;
	using System.Collections.Generic;
	using FENROBEX.Server.Components;
	using FENROBEX.Server.DataBase.Data;
	using FENROBEX.Data.Events.Enums;
	using FENROBEX.Data.Exceptions;
	using FENROBEX.Server.Common.EventDetectionModule.Enums;
	using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
	using TelroLor;
	using FENROBEX.Data.Measurements.Enums;
	using FENROBEX.Data.Common;
	using FENROBEX.Data.Measurements;

	public partial class EventDetectionEngine
    {
		/// <summary>
		/// Entry point for every state, including the recursive calls made below, all of which pass
		/// the same details object and range. startDateTime is a local copy that the continuation
		/// check can move forward, and isNeedToIgnoreSummary can be switched off in the Idle
		/// branch; the recursive calls receive those changed values. The method returns with the
		/// state set for the caller. It throws ErrorException when the component disables
		/// historical processing, and NotSupportedException when start and end use different
		/// average references.
		/// </summary>
		public static void SearchEvent(FENROBEXLocalComponent comp, ExploreEventConfiguration eventConfiguration, 
			PQZDateTime startDateTime, PQZDateTime endDateTime, bool isNeedToIgnoreSummary, bool isNewInTimeCalcRecordExist, ref CalculationEventDetails calculationEventDetails)
		{
			// Read once here and used only by the HandlePreDetectionSubEngine calls in the Idle
			// and SearchEndInLowRes branches.
			Guid compGuid = comp.CompGuid;

			#region CheckStateMachineBeginToProcessData

			// Runs only while the flag is set and clears it at the end, so the recursive calls
			// below skip it. It decides whether this range continues where the previous record
			// stopped (a sequence) or starts fresh. The choice is recorded only through which
			// clear method is called and through a possibly moved startDateTime.
			if (calculationEventDetails.IsNeedToInitiateCalculationEvent)
            {
                // A newer in-time calculation record always forces the not-sequence reset,
                // whatever the stored end times are.
                if (isNewInTimeCalcRecordExist)
                {
                    calculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
                }
                else
                {
                    // The continuity test in this branch matches the one in the else branch below,
                    // so whether state was stored for the next record does not change which clear
                    // method is called.
                    if (calculationEventDetails.IsNeedToStoreStateForNextRecord)
                    {
                        // End times are stored as long TelroLor ticks and wrapped in PQZDateTime
                        // so they can be compared with the range bounds.
                        PQZDateTime eventEndPqzTime = new PQZDateTime(calculationEventDetails.EndTimeOfFinalSample);

                        // A continuation is possible only when the previous final sample lies
                        // inside the half-open range [start, end). A final sample exactly at
                        // endDateTime, or before startDateTime, takes the not-sequence path.
                        if (startDateTime <= eventEndPqzTime && eventEndPqzTime < endDateTime)
                        {
                            // long.MinValue is the "no high-resolution end recorded" sentinel, and
                            // it leads to a not-sequence reset.
                            if (calculationEventDetails.EndTimeOfHighResolution != long.MinValue)
                            {
                                PQZDateTime highResEnd = new PQZDateTime(calculationEventDetails.EndTimeOfHighResolution);

                                PQZTimeSpan duration;
                                // Sets the allowed gap after the last high-resolution sample: one
                                // sample interval from the start-detection details, or a fixed 20
                                // ms when those details do not exist yet.
                                if (calculationEventDetails.StartEventDetectionDetails != null)
                                {
                                    duration = PQZTimeSpan.FromPQZTicks(
                                        calculationEventDetails.StartEventDetectionDetails.IntervalBetweenSamplesDuration);
                                }
                                else
                                {
                                    duration = PQZTimeSpan.FromMilliseconds(20);
                                }

                                // Sequence test. For example, with a high-resolution end at
                                // 10:00:00.000 and a 20 ms interval, a range starting at
                                // 10:00:00.010 counts as continuous because it is below
                                // 10:00:00.020, while a start at 10:00:00.030 does not.
                                if (startDateTime < (highResEnd + duration))
                                {
                                    // In a sequence the search resumes from the previous final
                                    // sample, not from the requested start, so data already
                                    // covered by the last record is not scanned again. All later
                                    // uses of startDateTime in this call see the moved value.
                                    startDateTime = eventEndPqzTime;

	                                calculationEventDetails.ClearFieldsBetweenSequenceCalc();
                                }
                                else
                                {
									calculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
								}
                            }
                            else
                            {
								calculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
							}
                        }
                        else
                        {
                            calculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
                        }

                    }
                    else
                    {
                        // Same continuity test as in the stored-state branch: the final sample
                        // must lie in [start, end), and the range start must fall within one
                        // sample interval of the high-resolution end.
                        PQZDateTime eventEndPqzTime = new PQZDateTime(calculationEventDetails.EndTimeOfFinalSample);

                        if (startDateTime <= eventEndPqzTime && eventEndPqzTime < endDateTime)
                        {
                            if (calculationEventDetails.EndTimeOfHighResolution != long.MinValue)
                            {
                                PQZDateTime highResEnd = new PQZDateTime(calculationEventDetails.EndTimeOfHighResolution);

                                PQZTimeSpan duration;
                                if (calculationEventDetails.StartEventDetectionDetails != null)
                                {
                                    duration = PQZTimeSpan.FromPQZTicks(
                                        calculationEventDetails.StartEventDetectionDetails.IntervalBetweenSamplesDuration);
                                }
                                else
                                {
                                    duration = PQZTimeSpan.FromMilliseconds(20);
                                }

                                if (startDateTime < (highResEnd + duration))
                                {
                                    startDateTime = eventEndPqzTime;

	                                calculationEventDetails.ClearFieldsBetweenSequenceCalc();
                                }
                                else
                                {
									calculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
								}
                            }
                            else
                            {
								calculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
							}
                        }
                        else
                        {
                            calculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
                        }
                    }
                }

                // Cleared here so that re-entering through recursion with the same details does
                // not re-run the continuation decision.
                calculationEventDetails.IsNeedToInitiateCalculationEvent = false;
            }

            #endregion

            #region EventDetection

            // Idle: no event is open. Runs either the pre-detection sweep over the range or a
            // direct SearchStart over the whole range.
            if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.Idle)
            {
	            // Even when the caller asks to ignore the summary, it is used after all if the
	            // pre-detection parameter's historical data covers exactly 100 percent of the
	            // range. If the parameter is missing from the dictionary, TryGetValue leaves
	            // percent at 0, so the summary stays ignored.
	            if (isNeedToIgnoreSummary)
	            {
		            long startTimeInTicksTelroLor = startDateTime.TicksTelroLor;
		            long endTimeInTicksTelroLor = endDateTime.TicksTelroLor;
		            Dictionary<MeasurementParameterBase, float> percentages =
			            comp.GetHistoricalPrmDataPercentage(startTimeInTicksTelroLor, endTimeInTicksTelroLor,
				            new List<MeasurementParameterBase>()
				            {eventConfiguration.StartEventPreDetection.SpecificMsrPrm});

		            float percent;
		            percentages.TryGetValue(eventConfiguration.StartEventPreDetection.SpecificMsrPrm, out percent);
		            if (percent == 100)
		            {
			            isNeedToIgnoreSummary = false;
		            }
	            }

				// The low-resolution pre-detection path is taken only when the configuration
				// provides it and the summary is usable. Otherwise the else branch goes straight
				// to SearchStart for the whole range.
				if (eventConfiguration.IsEventPreDetectionAvailable && !isNeedToIgnoreSummary)
                {
                    // means we are at 10 hours sequence searching

                    PQZTimeSpan evaluatePeriod = endDateTime - startDateTime;
                    // The range and both bounds are converted once to TelroLor ticks.
                    // startDateTimeInTicksTelroLor then serves as the moving cursor of the chunk
                    // loop.
                    long evaluatePeriodInTicksTelroLor = evaluatePeriod.TicksTelroLor;
                    long startDateTimeInTicksTelroLor = startDateTime.TicksTelroLor;
                    long endTimeInTicksTelroLor = endDateTime.TicksTelroLor;
                    long loopEndTime;

                    var eventConfig = eventConfiguration.StartEventPreDetection;
                    MeasurementParameterBase eventConfigMsrPrm = eventConfig.SpecificMsrPrm;


                    // long.MinValue marks "not yet computed". The pre-detection sync interval is
                    // converted from seconds to ticks once and cached in the details. SearchStart
                    // and SearchEndOrCancel later use it as their step and evaluation period.
                    if (calculationEventDetails.PreMsrSyncIntervalInTicks == long.MinValue)
                    {
                        calculationEventDetails.PreMsrSyncInterval = eventConfiguration.StartEventPreDetection.SpecificMsrPrm.SyncInterval;

                        long preMsrSyncIntervalInTicks = PQZTimeSpan.FromSeconds(calculationEventDetails.PreMsrSyncInterval.TimeIntervalInSec).TicksTelroLor;
                        calculationEventDetails.PreMsrSyncIntervalInTicks = preMsrSyncIntervalInTicks;
                    }


                    // Built fresh on every pre-detection pass and stored into the pre-start
                    // details once all branches have added to it. Because it is a HashSet, adding
                    // the same quantity from several rules keeps one entry.
                    HashSet<QuantityEnum> newQuantitySetLowRes = new HashSet<QuantityEnum>();

                    // Created lazily and then reused, so values set in earlier calls stay on the
                    // same object.
                    if (calculationEventDetails.PreStartEventDetectionDetails == null)
                    {
                        calculationEventDetails.PreStartEventDetectionDetails = new EventDetectionDetails();
                    }

					// These four calls all fill the same pre-start details for the current range.
					// The hysteresis conversion receives the details by ref after the sample
					// intervals have been looked up.
					FindSpecificEventConfigurations(comp, eventConfiguration, startDateTimeInTicksTelroLor, endTimeInTicksTelroLor, calculationEventDetails);

                    var preStartEventDetectionDetails = calculationEventDetails.PreStartEventDetectionDetails;

                    FindConfListInTimeRange(eventConfiguration, comp, eventConfig, startDateTime.TicksTelroLor, endDateTime.TicksTelroLor, preStartEventDetectionDetails);

                    FindIntervalsBetweenDataSamples(comp, eventConfigMsrPrm, startDateTime.TicksTelroLor, endDateTime.TicksTelroLor, preStartEventDetectionDetails);

                    SuccessHysteresisFromTicksToNumOfSamples(eventConfig, ref preStartEventDetectionDetails);

					// For average or reference types, the logic operator decides the quantities.
					// Two-operand logics request RmsFund. AOnly and BOnly request both
					// InstFrequency and FundFrequency. A deviation counts as present only when its
					// configured value is not NaN.
					if (eventConfig.RefType == ReferenceTypeEnum.Ar || eventConfig.RefType == ReferenceTypeEnum.Ref)
                    {
                        if (eventConfig.LogicBetweenOperatorsType ==
                               LogicBetweenOperatorsEnum.ANotB
                            || eventConfig.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.AXorB
                            || eventConfig.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BAndA
                            || eventConfig.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BNotA
                            || eventConfig.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BOrA)
                        {
                            newQuantitySetLowRes.Add(QuantityEnum.RmsFund);

                            if (!float.IsNaN(eventConfig.DeviationValA))
                            {
                                preStartEventDetectionDetails.IsDeviationAExist = true;
                            }

                            if (!float.IsNaN(eventConfig.DeviationValB))
                            {
                                preStartEventDetectionDetails.IsDeviationBExist = true;
                            }

                            // Percent deviations are stored as ratios, for example 10 becomes
                            // 0.10. When IsDeviationInPercent is false, this method leaves the
                            // ratio fields as they were.
                            if (eventConfig.IsDeviationInPercent)
                            {
                                //deviation in % -> need to convert to ratio.
                                preStartEventDetectionDetails.DeviationARatio =
                                    eventConfig.DeviationValA / 100.0f;
                                preStartEventDetectionDetails.DeviationBRatio =
                                    eventConfig.DeviationValB / 100.0f;
                            }
                        }
                        else if (eventConfig.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.AOnly)
                        {
                            newQuantitySetLowRes.Add(QuantityEnum.InstFrequency);
                            newQuantitySetLowRes.Add(QuantityEnum.FundFrequency);

                            if (!float.IsNaN(eventConfig.DeviationValA))
                            {
                                preStartEventDetectionDetails.IsDeviationAExist = true;
                            }

                            if (eventConfig.IsDeviationInPercent)
                            {
                                //deviation in % -> need to convert to ratio.
                                preStartEventDetectionDetails.DeviationARatio =
                                    eventConfig.DeviationValA / 100.0f;
                            }
                        }
                        else if (eventConfig.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BOnly)
                        {
                            newQuantitySetLowRes.Add(QuantityEnum.InstFrequency);
                            newQuantitySetLowRes.Add(QuantityEnum.FundFrequency);

                            if (!float.IsNaN(eventConfig.DeviationValB))
                            {
                                preStartEventDetectionDetails.IsDeviationBExist = true;
                            }

                            if (eventConfig.IsDeviationInPercent)
                            {
                                //deviation in % -> need to convert to ratio.
                                preStartEventDetectionDetails.DeviationBRatio =
                                    eventConfig.DeviationValB / 100.0f;
                            }
                        }
                    }
                    else
                    {
                        // For other reference types with two-operand logic, both deviation flags
                        // follow NaN as above. Quantities come from the sub-engine first, then
                        // from each side's equality rule. Above-average rules add InstFrequency
                        // and below-average rules add FundFrequency.
                        if (eventConfig.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.ANotB
                            || eventConfig.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.AXorB
                            || eventConfig.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BAndA
                            || eventConfig.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BNotA
                            || eventConfig.LogicBetweenOperatorsType == LogicBetweenOperatorsEnum.BOrA)
                        {
                            if (!float.IsNaN(eventConfig.DeviationValA))
                            {
                                preStartEventDetectionDetails.IsDeviationAExist = true;
                            }

                            if (!float.IsNaN(eventConfig.DeviationValB))
                            {
                                preStartEventDetectionDetails.IsDeviationBExist = true;
                            }

                            if (eventConfig.IsDeviationInPercent)
                            {
                                //deviation in % -> need to convert to ratio.
                                preStartEventDetectionDetails.DeviationARatio =
                                    eventConfig.DeviationValA / 100.0f;
                                preStartEventDetectionDetails.DeviationBRatio =
                                    eventConfig.DeviationValB / 100.0f;
                            }


                            // RmsVariationCount, Oscillation, Inrush, Swell and Sag each add both
                            // frequency quantities. Regular adds nothing here and depends only on
                            // the equality rules that follow.
                            if (eventConfiguration.SubEngineType == SubEngineEnum.RmsVariationCount)
                            {
                                newQuantitySetLowRes.Add(QuantityEnum.InstFrequency);
                                newQuantitySetLowRes.Add(QuantityEnum.FundFrequency);
                            }
                            else if (eventConfiguration.SubEngineType == SubEngineEnum.Oscillation)
                            {
                                newQuantitySetLowRes.Add(QuantityEnum.InstFrequency);
                                newQuantitySetLowRes.Add(QuantityEnum.FundFrequency);
                            }
                            else if (eventConfiguration.SubEngineType == SubEngineEnum.Inrush
                                     || eventConfiguration.SubEngineType == SubEngineEnum.Swell ||
                                     eventConfiguration.SubEngineType == SubEngineEnum.Sag)
                            {
                                newQuantitySetLowRes.Add(QuantityEnum.InstFrequency);
                                newQuantitySetLowRes.Add(QuantityEnum.FundFrequency);
                            }

                            // Example with a Regular sub-engine: if A is
                            // AverageAboveDevAverageValue and B is
                            // AbsoluteValueBelowDevAverageValue, the set becomes {InstFrequency,
                            // FundFrequency}. If both sides use an above rule, it is just
                            // {InstFrequency}.
                            if (eventConfig.DevaitionEqualityA ==
                                DeviationEqualityEnum.AverageAboveDevAverageValue
                                || eventConfig.DevaitionEqualityA ==
                                DeviationEqualityEnum.AbsoluteValueAboveDevAverageValue)
                            {
                                newQuantitySetLowRes.Add(QuantityEnum.InstFrequency);
                            }
                            else if (eventConfig.DevaitionEqualityA ==
                                     DeviationEqualityEnum.AverageBelowDevAverageValue
                                     || eventConfig.DevaitionEqualityA ==
                                     DeviationEqualityEnum.AbsoluteValueBelowDevAverageValue)
                            {
                                newQuantitySetLowRes.Add(QuantityEnum.FundFrequency);
                            }

                            if (eventConfig.DevaitionEqualityB ==
                                DeviationEqualityEnum.AverageAboveDevAverageValue
                                || eventConfig.DevaitionEqualityB ==
                                DeviationEqualityEnum.AbsoluteValueAboveDevAverageValue)
                            {
                                newQuantitySetLowRes.Add(QuantityEnum.InstFrequency);
                            }
                            else if (eventConfig.DevaitionEqualityB ==
                                     DeviationEqualityEnum.AverageBelowDevAverageValue
                                     || eventConfig.DevaitionEqualityB ==
                                     DeviationEqualityEnum.AbsoluteValueBelowDevAverageValue)
                            {
                                newQuantitySetLowRes.Add(QuantityEnum.FundFrequency);
                            }



                        }
                        else if (eventConfig.LogicBetweenOperatorsType ==
                                 LogicBetweenOperatorsEnum.AOnly)
                        {
                            if (!float.IsNaN(eventConfig.DeviationValA))
                            {
                                preStartEventDetectionDetails.IsDeviationAExist = true;
                            }

                            if (eventConfig.IsDeviationInPercent)
                            {
                                //deviation in % -> need to convert to ratio.
                                preStartEventDetectionDetails.DeviationARatio =
                                    eventConfig.DeviationValA / 100.0f;

                            }

                            // Because this is an if/else-if chain, Oscillation with AOnly always
                            // takes both quantities and skips the equality checks for A.
                            if (eventConfiguration.SubEngineType == SubEngineEnum.Oscillation)
                            {
                                //we need even low res fund frequency to make it hi res and take the complex data from params
                                newQuantitySetLowRes.Add(QuantityEnum.InstFrequency);
                                newQuantitySetLowRes.Add(QuantityEnum.FundFrequency);
                            }
                            else if (eventConfig.DevaitionEqualityA ==
                                DeviationEqualityEnum.AverageAboveDevAverageValue
                                || eventConfig.DevaitionEqualityA ==
                                DeviationEqualityEnum.AbsoluteValueAboveDevAverageValue)
                            {
                                newQuantitySetLowRes.Add(QuantityEnum.InstFrequency);
                            }
                            else if (eventConfig.DevaitionEqualityA ==
                                     DeviationEqualityEnum.AverageBelowDevAverageValue
                                     || eventConfig.DevaitionEqualityA ==
                                     DeviationEqualityEnum.AbsoluteValueBelowDevAverageValue)
                            {
                                newQuantitySetLowRes.Add(QuantityEnum.FundFrequency);
                            }

                        }
                        else if (eventConfig.LogicBetweenOperatorsType ==
                                 LogicBetweenOperatorsEnum.BOnly)
                        {
                            if (!float.IsNaN(eventConfig.DeviationValB))
                            {
                                preStartEventDetectionDetails.IsDeviationBExist = true;
                            }

                            if (eventConfig.IsDeviationInPercent)
                            {
                                //deviation in % -> need to convert to ratio.
                                preStartEventDetectionDetails.DeviationBRatio =
                                    eventConfig.DeviationValB / 100.0f;
                            }

                            // BOnly has no sub-engine special case, so only B's equality rule
                            // chooses the quantity. An equality outside the four listed values
                            // adds nothing.
                            if (eventConfig.DevaitionEqualityB ==
                                DeviationEqualityEnum.AverageAboveDevAverageValue
                                || eventConfig.DevaitionEqualityB ==
                                DeviationEqualityEnum.AbsoluteValueAboveDevAverageValue)
                            {
                                newQuantitySetLowRes.Add(QuantityEnum.InstFrequency);
                            }
                            else if (eventConfig.DevaitionEqualityB ==
                                     DeviationEqualityEnum.AverageBelowDevAverageValue
                                     || eventConfig.DevaitionEqualityB ==
                                     DeviationEqualityEnum.AbsoluteValueBelowDevAverageValue)
                            {
                                newQuantitySetLowRes.Add(QuantityEnum.FundFrequency);
                            }
                        }
                    }

                    preStartEventDetectionDetails.QuantitySetLowRes = newQuantitySetLowRes;

                    // The interval count and chunk length are derived from the whole range. The
                    // returned evaluation period caps how much low-resolution data one loop
                    // iteration fetches.
                    double numberOfIntervalsInFullData = NumOfIntervalsInFullData(evaluatePeriodInTicksTelroLor, eventConfigMsrPrm);

                    long evaluationPeriodInTicksTelroLor = evaluatePeriodInTicksTelroLor;
                    evaluationPeriodInTicksTelroLor = CalcEvaluationPeriodForNumOfIntervals(eventConfigMsrPrm, evaluationPeriodInTicksTelroLor, 
	                    numberOfIntervalsInFullData, preStartEventDetectionDetails, maxMultBy: 1.0f);

                    // Walks the range in chunks of at most the evaluation period. For example, a
                    // 25-unit range with a 10-unit period gives [0,10), [10,20), [20,25). The
                    // cursor can also jump elsewhere when a start search ran.
                    while (startDateTimeInTicksTelroLor < endDateTime.TicksTelroLor)
                    {
                        long tenHoursLeftFromLoopStart = endTimeInTicksTelroLor - startDateTimeInTicksTelroLor;
                        if (tenHoursLeftFromLoopStart <= evaluationPeriodInTicksTelroLor)
                        {
                            loopEndTime = startDateTimeInTicksTelroLor + tenHoursLeftFromLoopStart;
                        }
                        else
                        {
                            loopEndTime = startDateTimeInTicksTelroLor + evaluationPeriodInTicksTelroLor;
                        }

						// Checked before each chunk. IsSearchStoppedByUser is set before throwing,
						// so a parent call that recursed here can also see the stop.
						if (!comp.IsComponentHistoricalProcessEnable)
						{
							calculationEventDetails.IsSearchStoppedByUser = true;
							throw new ErrorException(PQZStatus.CompInterruptedByUser, "Historical calculation flag disabled!");
						}

						bool isConstantInHighResDataDic = false;
                        ParameterDataContainer<float> lowResPreDetMergedData = new ParameterDataContainer<float>();

                        Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>> highResDataDictionary = null;

                        // Seeded from the stored success count so that partial hysteresis progress
                        // carries across chunks and calls. It is written back after pre-detection
                        // runs.
                        int preEventDetectionProtocolMsrPrmIndex = calculationEventDetails.NumOfIntervalsOfSuccessPreStartEvent;

                        // When a container from an earlier chunk exists, its first dictionary is
                        // offered to the low-resolution merge as constant data.
                        // TryGetDictionaryIndex's result becomes the flag, so a failed lookup
                        // passes false.
                        if (calculationEventDetails.ParameterDataContainer == null)
                        {
                            isConstantInHighResDataDic = false;
                        }
                        else
                        {
                            isConstantInHighResDataDic =
                                calculationEventDetails.ParameterDataContainer.TryGetDictionaryIndex(0, out highResDataDictionary);
                        }


                        lowResPreDetMergedData = GetMergedDataLowResolution(comp, startDateTimeInTicksTelroLor, loopEndTime, eventConfigMsrPrm,
                            newQuantitySetLowRes, isConstantInHighResDataDic, highResDataDictionary);

                        // A chunk without data at index 0 is skipped. The previous container stays
                        // in place, and the cursor moves to the chunk end.
                        if (!lowResPreDetMergedData.IsDataExist(0))
                        {
                            startDateTimeInTicksTelroLor = loopEndTime;
                            continue;
                        }

                        // Published so later states can read it. SearchStart uses this container
                        // being non-null to choose its windowed mode, and SearchEndInLowRes reads
                        // its dictionary.
                        calculationEventDetails.ParameterDataContainer = lowResPreDetMergedData;


                        // Pre-detection runs only when no restored state is pending. It may switch
                        // the state to SearchStart, which the check further down reacts to.
                        if (!calculationEventDetails.IsNeedToStoreStateForNextRecord)
                        {
                            HandlePreDetectionSubEngine(comp, eventConfiguration, ref calculationEventDetails, compGuid,
                                startDateTimeInTicksTelroLor, loopEndTime, eventConfig,
                                preStartEventDetectionDetails, lowResPreDetMergedData,
                                ref preEventDetectionProtocolMsrPrmIndex);

                            calculationEventDetails.NumOfIntervalsOfSuccessPreStartEvent = preEventDetectionProtocolMsrPrmIndex;
                        }

                        // Restores the previous record's state. If it was SearchStart or
                        // SearchEndOrCancel, the search enters SearchStart now. Only a SearchStart
                        // restore clears the restore flags here; a SearchEndOrCancel restore keeps
                        // them so SearchStart can route straight into the end search.
                        if (calculationEventDetails.IsNeedToStoreStateForNextRecord)
                        {
                            if (calculationEventDetails.CalculationEventStateTypeFromLastCalc == CalculationEventEnum.SearchStart ||
								calculationEventDetails.CalculationEventStateTypeFromLastCalc == CalculationEventEnum.SearchEndOrCancel)
                            {
                                calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;

                                if (calculationEventDetails.CalculationEventStateTypeFromLastCalc == CalculationEventEnum.SearchStart)
                                {
                                    calculationEventDetails.CalculationEventStateTypeFromLastCalc = CalculationEventEnum.Idle;
                                    calculationEventDetails.IsNeedToStoreStateForNextRecord = false;
                                }
                            }

                        }

                        // A trigger (or a restore) was found. The pre-start counter is reset, data
                        // before the trigger is truncated, and a SearchStart pass runs over the
                        // same range. The low-resolution cursor then resumes one sync interval
                        // after the PreEventStartTime left by that pass, rather than at the chunk
                        // end.
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
                        {
							if (!comp.IsComponentHistoricalProcessEnable)
							{
								throw new ErrorException(PQZStatus.CompInterruptedByUser, "Historical calculation flag disabled!");
							}

							// Reset before recursing so the next trigger needs its full
							// pre-detection hysteresis again.
							calculationEventDetails.NumOfIntervalsOfSuccessPreStartEvent = 0;

                            TruncateDataBeforeStartEventSearch(calculationEventDetails, lowResPreDetMergedData);

                            SearchEvent(comp, eventConfiguration, startDateTime, endDateTime,isNeedToIgnoreSummary, isNewInTimeCalcRecordExist, ref calculationEventDetails);

                            startDateTimeInTicksTelroLor =
                                calculationEventDetails.PreEventStartTime +
                                calculationEventDetails.PreMsrSyncIntervalInTicks;
                        }
                        else
                        {
                            startDateTimeInTicksTelroLor = loopEndTime;
                        }
                    }
                    

                    // EndTimeOfFinalSample becomes the later of the range end and the last
                    // searched high-resolution sample. For example, with a range ending at 12:00
                    // and a search that ran to 12:03, it is 12:03. The continuation check on the
                    // next call compares against these values.
                    if (endDateTime.TicksTelroLor < calculationEventDetails.SearchEventEndTime)
                    {
                        calculationEventDetails.EndTimeOfFinalSample = calculationEventDetails.SearchEventEndTime;
                    }
                    else
                    {
                        calculationEventDetails.EndTimeOfFinalSample = endDateTime.TicksTelroLor;
                    }

                    calculationEventDetails.EndTimeOfHighResolution = calculationEventDetails.SearchEventEndTime;

                    // The next pre-detection pass starts where this one finished.
                    calculationEventDetails.PreEventStartTime = calculationEventDetails.EndTimeOfFinalSample;

                    calculationEventDetails.IsSearchContinuos = true;

                    calculationEventDetails.ClearFieldsBeforeNextCalc();
                }
                else
                {
                    // Without pre-detection, the whole range is searched once at high resolution
                    // through SearchStart. The recursion leaves the state as that pass sets it.
                    calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchStart;
                    SearchEvent(comp, eventConfiguration, startDateTime, endDateTime, isNeedToIgnoreSummary, isNewInTimeCalcRecordExist, ref calculationEventDetails);

                    // meaning we already done the search session, and we did not open the 10 hours session.

                    calculationEventDetails.IsSearchContinuos = true;
                }


            }
            else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
            {
                // With pre-detection, the high-resolution search covers one low-resolution sync
                // interval per step around the trigger. Without it, it covers the whole range in
                // one period.
                long evaluatePeriodInTicksTelroLor = 0;
                if (eventConfiguration.IsEventPreDetectionAvailable)
                {
                    evaluatePeriodInTicksTelroLor = calculationEventDetails.PreMsrSyncIntervalInTicks;
                }
                else
                {
                    evaluatePeriodInTicksTelroLor = endDateTime.TicksTelroLor - startDateTime.TicksTelroLor;
                }
                

				var eventConfig = eventConfiguration.StartEventDetection;
                var startEventConfigMsrPrm = eventConfig.SpecificMsrPrm;
                List<EventDetection> cancelEventList = eventConfiguration.CancelEventList;

                // Counts low-resolution steps taken in this SearchStart pass; it is incremented
                // each time PreEventStartTime advances.
                calculationEventDetails.PreMsrPrmIndex = 0;

                bool isConstantInHighResDataDic = false;


                // Entering a low-resolution interval beyond the last high-resolution end means the
                // high-resolution data is not contiguous. Stabilization waiting and windowed
                // statistics are reset, and the flag is set so the first pass starts the
                // high-resolution search early by one window.
                if (eventConfiguration.IsEventPreDetectionAvailable
                    && calculationEventDetails.PreEventStartTime > calculationEventDetails.EndTimeOfHighResolution)
                {
                    calculationEventDetails.IsWaitingForStabilizationMode = false;

	                if (eventConfiguration.SubEngineType == SubEngineEnum.Regular)
					{
						if (eventConfig.RefType == ReferenceTypeEnum.Ar
							|| eventConfig.RefType == ReferenceTypeEnum.Ref)
						{
							calculationEventDetails.ClearAvgPrm();
							isConstantInHighResDataDic = true;
						}
					}


					if (eventConfiguration.SubEngineType == SubEngineEnum.RmsVariationCount)
					{
						calculationEventDetails.RVCObservationWindowStatistics.ClearWindowStatistics();
						isConstantInHighResDataDic = true;
					}

					if (eventConfiguration.SubEngineType == SubEngineEnum.Oscillation)
					{
						calculationEventDetails.OscillationDetails.ClearWindowStatistics();
						isConstantInHighResDataDic = true;
					}
				}

                var endEventConfig = eventConfiguration.EndEventDetection;

                // End details are created lazily so the same-parameter case can share merged data
                // with them during the start search.
                if (calculationEventDetails.EndEventDetectionDetails == null)
                {
                    calculationEventDetails.EndEventDetectionDetails = new EventDetectionDetails();
                }

				var endEventDetectionDetails = calculationEventDetails.EndEventDetectionDetails;

				bool isNeedToHandleCancelEvent = false;

                var startEventDetectionDetails = calculationEventDetails.StartEventDetectionDetails;

                // The start config is primary here and the end config is secondary. The call can
                // replace the start details and request cancel handling through its ref
                // parameters; both are written back right after.
                PrepareEventAndCancelDetection(comp, eventConfiguration, eventConfig, endEventConfig,
                    cancelEventList, startDateTime.TicksTelroLor, endDateTime.TicksTelroLor,
                    ref isNeedToHandleCancelEvent, ref startEventDetectionDetails, ref calculationEventDetails);

                calculationEventDetails.StartEventDetectionDetails = startEventDetectionDetails;

                

				// Captured here and passed by ref to the per-chunk cancel preparation.
				var cancelDetectionDetailsList = calculationEventDetails.CancelDetectionDetailsList;

                double numberOfIntervalsInFullData = NumOfIntervalsInFullData(evaluatePeriodInTicksTelroLor,
                    startEventDetectionDetails);


                long evaluationPeriodInTicksTelroLor = evaluatePeriodInTicksTelroLor;
                evaluationPeriodInTicksTelroLor = CalcEvaluationPeriodForNumOfIntervals(startEventConfigMsrPrm,
					evaluationPeriodInTicksTelroLor, numberOfIntervalsInFullData, startEventDetectionDetails, maxMultBy: 1.0f);


                // long.MinValue until the first pass sets a real start time.
                long highResStartTimeToSearch = long.MinValue;
                long loopEndTime;

                // Each iteration covers one low-resolution interval from PreEventStartTime when a
                // low-resolution container exists. It keeps going only while a start is partly
                // confirmed. Without a container, it runs a single pass over the whole range.
                while (true)
                {

                    if (calculationEventDetails.ParameterDataContainer != null)
                    {
                        // The high-resolution start is normally PreEventStartTime. If the
                        // requested range begins less than one minute after it, the range start is
                        // used instead. For example, PreEventStartTime 12:00:00 and range start
                        // 12:00:30 gives 12:00:30, while a range start of 12:02:00 keeps 12:00:00.
                        long lowResStart = calculationEventDetails.PreEventStartTime;
                        if (calculationEventDetails.PreEventStartTime < startDateTime.TicksTelroLor)
                        {
                            if (startDateTime.TicksTelroLor < (calculationEventDetails.PreEventStartTime + PQZTimeSpan.FromMinutes(1).TicksTelroLor))
                            {
                                //taking CA in the middle of the cycle
                                lowResStart = startDateTime.TicksTelroLor;
                            }
                        }

                        // On a normal pass, the part already scanned is skipped. If
                        // SearchEventEndTime lies within [lowResStart, lowResStart + period),
                        // scanning resumes there. A stored continuation time overrides both.
                        if (isConstantInHighResDataDic == false)
                        {
                            highResStartTimeToSearch = lowResStart;

							if (highResStartTimeToSearch <= calculationEventDetails.SearchEventEndTime
								&& (calculationEventDetails.SearchEventEndTime < lowResStart + evaluatePeriodInTicksTelroLor))
							{
								highResStartTimeToSearch = calculationEventDetails.SearchEventEndTime;
							}

							if (calculationEventDetails.EndTimeHighResToContinueWithSequenceSearch != long.MinValue)
                            {
                                highResStartTimeToSearch = calculationEventDetails.EndTimeHighResToContinueWithSequenceSearch;
                            }
                        }
                        else
                        {
                            // On the first pass after a reset, the start moves back by a history
                            // window so windowed statistics or averages are primed before
                            // lowResStart. Clearing the flag makes later passes use the normal
                            // rule.
                            if (eventConfiguration.SubEngineType == SubEngineEnum.RmsVariationCount)
                            {
                                long rvcObservationWindowOneSideInSamples =
                                    NumOfSamplesToDurationInTicks(eventConfig.IsMinimumHysteresisInTicks,
                                        eventConfig.MinimumHysteresisDuration,
                                        startEventDetectionDetails.IntervalBetweenSamplesDuration);


                                //make sides tbe same size, so we can track bas line. bas line is in the middle
                                highResStartTimeToSearch = lowResStart - rvcObservationWindowOneSideInSamples;
                                
                                isConstantInHighResDataDic = false;
                            }
                            else if (eventConfiguration.SubEngineType == SubEngineEnum.Oscillation)
                            {
                                long oscillationWindowOneSideInSamples =
                                    NumOfSamplesToDurationInTicks(eventConfig.IsMinimumHysteresisInTicks,
                                        eventConfig.MinimumHysteresisDuration,
                                        startEventDetectionDetails.IntervalBetweenSamplesDuration);

                                //make sides tbe same size, so we can track bas line. bas line is in the middle
                                highResStartTimeToSearch = lowResStart - oscillationWindowOneSideInSamples;

                                isConstantInHighResDataDic = false;
                            }
                            else if (eventConfiguration.SubEngineType == SubEngineEnum.Regular)
                            {
                                if (eventConfig.RefType == ReferenceTypeEnum.Ar
                                    || eventConfig.RefType == ReferenceTypeEnum.Ref)
                                {
                                    //before we started the sequence search and added to the current hi res(but also constant) the calculationEventDetails.-Num Of Intervals For Avg Clc before the start of it
                                    long numOfSamples =
                                        NumOfSamplesToDurationInTicks(false,
                                            eventConfig.NumOfIntervalsForAvgCalc,
                                            startEventDetectionDetails.IntervalBetweenSamplesDuration);
                                    // Regular average-reference search starts
                                    // NumOfIntervalsForAvgCalc samples early so the average is
                                    // complete at lowResStart.
                                    highResStartTimeToSearch = lowResStart - numOfSamples;
                                    isConstantInHighResDataDic = false;
                                }
                            }
                        }

                        // The window ends one evaluation period after PreEventStartTime, capped at
                        // the range end.
                        loopEndTime = calculationEventDetails.PreEventStartTime + evaluatePeriodInTicksTelroLor;

                        if (endDateTime.TicksTelroLor < loopEndTime)
                        {
                            loopEndTime = endDateTime.TicksTelroLor;
                        }
                    }
                    else
                    {
                        // for SetPointsReport only
                        highResStartTimeToSearch = startDateTime.TicksTelroLor;
                        // Starts at the range start, or at the last searched sample when that is
                        // the same time or later, so data is not scanned twice. The window spans
                        // to the range end.
                        if (highResStartTimeToSearch <= calculationEventDetails.SearchEventEndTime)
                        {
                            highResStartTimeToSearch = calculationEventDetails.SearchEventEndTime;
                        }

                        loopEndTime = endDateTime.TicksTelroLor;
                    }

                    // Runs once per window, before chunking, with that window's bounds; it may
                    // update both details objects through ref.
                    UpdateFrequencyParametersIfNeeded(comp, eventConfiguration, ref calculationEventDetails, eventConfig, endEventConfig, ref endEventDetectionDetails, ref startEventDetectionDetails, highResStartTimeToSearch, loopEndTime);

                    // Splits the window into chunks of at most the evaluation period, with the
                    // same arithmetic as the low-resolution loop.
                    while (highResStartTimeToSearch < loopEndTime)
                    {
                        var timeFromEndToScan = loopEndTime - highResStartTimeToSearch;
                        long chunkEndTime;
                        if (timeFromEndToScan <= evaluationPeriodInTicksTelroLor)
                        {
                            chunkEndTime = highResStartTimeToSearch + timeFromEndToScan;
                        }
                        else
                        {
                            chunkEndTime = highResStartTimeToSearch + evaluationPeriodInTicksTelroLor;
                        }

                        bool isConstantForCurInterval;
                        ParameterDataAndTimeRange<float> mergedData;
                        ParameterDataAndTimeRange<float> previousMergedData;

                        // When start and end use the same parameter, the previous chunk's data and
                        // last-sample time come from the shared fields; otherwise they come from
                        // the start details. The merged result is written to both places so either
                        // source is current for the next chunk.
                        long endTimeOfLastSampleInLastChunkProcessed = 0;
                        if (calculationEventDetails.IsMsrPrmOfStartAndEndSame)
                        {
                            previousMergedData = calculationEventDetails.prmDataAndTimeRangeInHighRes;
                            endTimeOfLastSampleInLastChunkProcessed = calculationEventDetails.StartTimeOfLastSampleInLastChunk;
                        }
                        else
                        {
                            previousMergedData = calculationEventDetails.StartEventDetectionDetails.ParameterDataAndTimeRange;
                            endTimeOfLastSampleInLastChunkProcessed = calculationEventDetails.StartEventDetectionDetails.StartTimeOfLastSampleInLastChunk;
                        }

                        GetMergedDataAndTimeRange(comp,
                            eventConfig.SpecificMsrPrm,
                            highResStartTimeToSearch, chunkEndTime,
                            calculationEventDetails.StartEventDetectionDetails.IntervalBetweenSamplesDuration,
                            previousMergedData, calculationEventDetails,
                            ref endTimeOfLastSampleInLastChunkProcessed,
                            out mergedData, out isConstantForCurInterval);

                        calculationEventDetails.StartEventDetectionDetails.StartTimeOfLastSampleInLastChunk = endTimeOfLastSampleInLastChunkProcessed;
                        calculationEventDetails.StartTimeOfLastSampleInLastChunk = endTimeOfLastSampleInLastChunkProcessed;

                        calculationEventDetails.prmDataAndTimeRangeInHighRes = mergedData;
                        calculationEventDetails.StartEventDetectionDetails.ParameterDataAndTimeRange = mergedData;

                        // Seeded from the stored count so a start whose hysteresis spans several
                        // chunks keeps its progress.
                        int startEventDetectionProtocolMsrPrmIndex = calculationEventDetails.NumOfIntervalsOfSuccessStartEvent;

                        // With a shared parameter, the end details see the same merged data. With
                        // different parameters, average references are accepted only when start
                        // and end share the same average.
                        if (calculationEventDetails.IsMsrPrmOfStartAndEndSame)
                        {
                            endEventDetectionDetails.ParameterDataAndTimeRange = mergedData;
                        }
                        else if (endEventConfig.RefType == ReferenceTypeEnum.Ar || endEventConfig.RefType == ReferenceTypeEnum.Ref)
                        {
                            if (!calculationEventDetails.IsRefIsSameAvgInStartAndEndEvent)
                            {
                                throw new NotSupportedException("Different average references for start and end event are not supported.");
                            }
                        }

                        // Detection is skipped only when restoring a record whose last state was
                        // SearchEndOrCancel; in that case the state switch below takes over. An
                        // empty or null merge moves the cursor to the chunk end.
                        if (!calculationEventDetails.IsNeedToStoreStateForNextRecord
                            || calculationEventDetails.CalculationEventStateTypeFromLastCalc == CalculationEventEnum.Idle
                            || calculationEventDetails.CalculationEventStateTypeFromLastCalc == CalculationEventEnum.SearchStart)
                        {
                            if (mergedData == null || mergedData.StartTimeList.Count == 0)
                            {
                                highResStartTimeToSearch = chunkEndTime;
                                continue;
                            }

                            if (isNeedToHandleCancelEvent)
                            {
                                PrepareCancelDetectionDef(comp, eventConfiguration, calculationEventDetails, eventConfig, endEventConfig,
                                    cancelEventList, calculationEventDetails.StartEventDetectionDetails,
                                    highResStartTimeToSearch, chunkEndTime,
                                    mergedData, ref cancelDetectionDetailsList, out isConstantForCurInterval);
                            }

                            // The restore flag is cleared before CheckEventType, which can move
                            // the state to SearchEndOrCancel.
                            calculationEventDetails.IsNeedToStoreStateForNextRecord = false;

                            CheckEventType(comp, eventConfiguration, eventConfig, endEventConfig, cancelEventList,
                                isNeedToHandleCancelEvent, highResStartTimeToSearch, chunkEndTime,
                                mergedData, ref startEventDetectionProtocolMsrPrmIndex, ref startEventDetectionDetails,
                                ref calculationEventDetails);
                            calculationEventDetails.NumOfIntervalsOfSuccessStartEvent = startEventDetectionProtocolMsrPrmIndex;
                            // The end time of the last merged sample becomes the resume point for
                            // the next chunk and for later states.
                            calculationEventDetails.SearchEventEndTime = mergedData.EndTimeList[mergedData.EndTimeList.Count - 1];
                        }

                        // A restored end search goes straight to SearchEndOrCancel without running
                        // start detection on this chunk.
                        if (calculationEventDetails.IsNeedToStoreStateForNextRecord && calculationEventDetails.CalculationEventStateTypeFromLastCalc == CalculationEventEnum.SearchEndOrCancel)
                        {
                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndOrCancel;
                        }

                        // For a fresh start, the minimum-hysteresis count is cast to int and seeds
                        // both event interval totals, and cancel flags are cleared. For a restore,
                        // the end search begins at the stored continuation time, and the restore
                        // fields go back to their Idle and long.MinValue sentinels.
                        if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
                        {
                            if (!calculationEventDetails.IsNeedToStoreStateForNextRecord)
                            {
                                calculationEventDetails.TotalNumOfIntervalsOfEvent = (int)startEventDetectionDetails.MinimumHysteresisDuration;
                                calculationEventDetails.NumOfValidIntervalsOfEvent = (int)startEventDetectionDetails.MinimumHysteresisDuration;
                                calculationEventDetails.IsEventCanceledByLogicProtocolCondition = false;
                                calculationEventDetails.IsEventCanceledNow = false;
                            }
                            else
                            {
                                calculationEventDetails.StartTimeToSearchEndEvent = calculationEventDetails.EndTimeHighResToContinueWithSequenceSearch;
                                calculationEventDetails.IsNeedToStoreStateForNextRecord = false;

                                calculationEventDetails.CalculationEventStateTypeFromLastCalc = CalculationEventEnum.Idle;
                                calculationEventDetails.EndTimeHighResToContinueWithSequenceSearch = long.MinValue;
                            }

                            // Reset so the next event needs its full start hysteresis. The
                            // recursive call then runs the end search and returns when the event
                            // ends or the range runs out.
                            calculationEventDetails.NumOfIntervalsOfSuccessStartEvent = 0;

                            SearchEvent(comp, eventConfiguration, startDateTime, endDateTime, isNeedToIgnoreSummary, isNewInTimeCalcRecordExist, ref calculationEventDetails);

							// A stop seen inside the recursive end search is re-thrown here, so
							// the start loop does not continue.
							if (calculationEventDetails.IsSearchStoppedByUser)
							{
								throw new ErrorException(PQZStatus.CompInterruptedByUser, "Historical calculation flag disabled!");
							}

							var currentEventConfig = eventConfiguration.StartEventDetection;
                            var currentStartEventDetectionDetails = startEventDetectionDetails;

                            UpdateAvgPrms(eventConfiguration, calculationEventDetails, isNeedToHandleCancelEvent, currentEventConfig, endEventConfig, currentStartEventDetectionDetails, endEventDetectionDetails);

                            // Scanning resumes at the event's final end or cancel time when one
                            // was recorded, and that value is consumed by resetting it to
                            // long.MinValue. Otherwise it resumes at the last searched sample.
                            if(calculationEventDetails.EventFinalEndOrCancelTime != long.MinValue)
                            {
                                highResStartTimeToSearch = calculationEventDetails.EventFinalEndOrCancelTime;
                                calculationEventDetails.SearchEventEndTime = highResStartTimeToSearch;
                                calculationEventDetails.EventFinalEndOrCancelTime = long.MinValue;
                            }
                            else
                            {
                                highResStartTimeToSearch = calculationEventDetails.SearchEventEndTime;
                            }

                            // The recursion may have advanced PreEventStartTime, so the window end
                            // is recomputed and capped at the range end again.
                            if (calculationEventDetails.ParameterDataContainer != null)
                            {
                                loopEndTime = calculationEventDetails.PreEventStartTime + evaluatePeriodInTicksTelroLor;

                                if (endDateTime.TicksTelroLor < loopEndTime)
                                {
                                    loopEndTime = endDateTime.TicksTelroLor;
                                }
                            }
                        }
                        else
                        {
                            highResStartTimeToSearch = calculationEventDetails.SearchEventEndTime;
                        }
                    }



                    // Leaves the outer loop when no start is partly confirmed or when there is no
                    // low-resolution container (the single-pass case). A pending partial start
                    // carries the search into the next interval.
                    if (calculationEventDetails.NumOfIntervalsOfSuccessStartEvent == 0 || calculationEventDetails.ParameterDataContainer == null)
                    {
                        break;
                    }

                    if (!comp.IsComponentHistoricalProcessEnable)
                    {
                        throw new ErrorException(PQZStatus.CompInterruptedByUser, "Historical calculation flag disabled!");
                    }

                    // At the range end, the final-sample and high-resolution end times are
                    // recorded for the next record's continuation check. The state returns to
                    // Idle, and the method returns without running the code after the loop.
                    if (endDateTime.TicksTelroLor <= highResStartTimeToSearch)
                    {
                        if (endDateTime.TicksTelroLor < calculationEventDetails.SearchEventEndTime)
                        {
                            calculationEventDetails.EndTimeOfFinalSample = calculationEventDetails.SearchEventEndTime;
                        }
                        else
                        {
                            calculationEventDetails.EndTimeOfFinalSample = endDateTime.TicksTelroLor;
                        }

                        calculationEventDetails.EndTimeOfHighResolution = calculationEventDetails.SearchEventEndTime;
                        calculationEventDetails.StoreStateIfNeeded();
                        calculationEventDetails.ClearNumberOfSuccessInEventsDetectionIfNeeded();

                        // we change at the end of dataevent detection
                        calculationEventDetails.CalculationEventStateType = CalculationEventEnum.Idle;
                        return;
                    }

                    // Advances by exactly one evaluation period, which is the sync interval when
                    // pre-detection exists.
                    calculationEventDetails.PreEventStartTime += evaluatePeriodInTicksTelroLor;
                    calculationEventDetails.PreMsrPrmIndex++;

					if ( eventConfiguration.StartEventPreDetection.RefType != ReferenceTypeEnum.Ar
					     && eventConfiguration.StartEventPreDetection.RefType != ReferenceTypeEnum.Ref)
					{	
						continue;
					}
                }

                if (!comp.IsComponentHistoricalProcessEnable)
                {
                    throw new ErrorException(PQZStatus.CompInterruptedByUser, "Historical calculation flag disabled!");
                }

                // After the loop, EndTimeOfFinalSample is the later of the last window end and the
                // last searched sample. Here the window end is used, not the range end.
                if (loopEndTime < calculationEventDetails.SearchEventEndTime)
                {
                    calculationEventDetails.EndTimeOfFinalSample = calculationEventDetails.SearchEventEndTime;
                }
                else
                {
                    calculationEventDetails.EndTimeOfFinalSample = loopEndTime;
                }

                calculationEventDetails.EndTimeOfHighResolution = calculationEventDetails.SearchEventEndTime;

                // State is stored only when the range was fully consumed. Either way, SearchStart
                // hands control back as Idle.
                if (endDateTime.TicksTelroLor <= highResStartTimeToSearch)
                {
                    calculationEventDetails.StoreStateIfNeeded();
                    calculationEventDetails.ClearNumberOfSuccessInEventsDetectionIfNeeded();
                    calculationEventDetails.ClearFieldsBeforeNextCalc();
                    // we change at the end of dataevent detection
                    calculationEventDetails.CalculationEventStateType = CalculationEventEnum.Idle;
                }
                else
                {
                    calculationEventDetails.CalculationEventStateType = CalculationEventEnum.Idle;
                }

            }
            else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
            {
                // Same period rule as SearchStart: one sync interval with pre-detection, otherwise
                // the whole range.
                long evaluatePeriodInTicksTelroLor = 0;
                if (eventConfiguration.IsEventPreDetectionAvailable)
                {
                    evaluatePeriodInTicksTelroLor = calculationEventDetails.PreMsrSyncIntervalInTicks;
                }
                else
                {
                    evaluatePeriodInTicksTelroLor = endDateTime.TicksTelroLor - startDateTime.TicksTelroLor;
                }

				// The end config is primary in this state, so PrepareEventAndCancelDetection,
				// UpdateAvgPrms and CheckEventType receive end first and start second, mirroring
				// the SearchStart calls.
				var eventConfig = eventConfiguration.EndEventDetection;
                MeasurementParameterBase endEventConfigMsrPrm = eventConfig.SpecificMsrPrm;
                List<EventDetection> cancelEventList = eventConfiguration.CancelEventList;

                bool isNeedToHandleCancelEvent = false;
                EventDetectionDetails endEventDetectionDetails = calculationEventDetails.EndEventDetectionDetails;


                var startEventConfig = eventConfiguration.StartEventDetection;
                var startEventDetectionDetails = calculationEventDetails.StartEventDetectionDetails;


                PrepareEventAndCancelDetection(comp, eventConfiguration, eventConfig, startEventConfig, cancelEventList,
                    startDateTime.TicksTelroLor, endDateTime.TicksTelroLor, ref isNeedToHandleCancelEvent,
                    ref endEventDetectionDetails, ref calculationEventDetails);


                EventDetectionDetails tempDetails = endEventDetectionDetails;
                calculationEventDetails.EndEventDetectionDetails = endEventDetectionDetails;
                List<CancelDetectionDetails> tempList = calculationEventDetails.CancelDetectionDetailsList;

                UpdateAvgPrms(eventConfiguration, calculationEventDetails, isNeedToHandleCancelEvent, eventConfig, startEventConfig,
                    tempDetails, startEventDetectionDetails);

                double numberOfIntervalsInFullData = NumOfIntervalsInFullData(evaluatePeriodInTicksTelroLor,
                    endEventDetectionDetails);


                long evaluationPeriodInTicksTelroLor = evaluatePeriodInTicksTelroLor;
                evaluationPeriodInTicksTelroLor = CalcEvaluationPeriodForNumOfIntervals(endEventConfigMsrPrm,
					evaluationPeriodInTicksTelroLor, numberOfIntervalsInFullData, tempDetails, maxMultBy: 1.0f);

                // Receives the constant flag from cancel preparation, which this state does not
                // read.
                var noMatterBool = false;

                // Seeded from the stored end success count so end hysteresis carries across chunks
                // and low-resolution intervals. It is written back after each CheckEventType.
                int endEventDetectionProtocolMsrPrmIndex = calculationEventDetails.NumOfIntervalsOfSuccessEndEvent;

				// Resume point for the end search, set by SearchStart on a restore or by the end
				// time of the start detection.
				long startTimeToSearchEndEvent = calculationEventDetails.StartTimeToSearchEndEvent;

                while (true)
                {
                    long loopEndTimeOld;
                    // The window is one period from PreEventStartTime, capped at the range end, or
                    // the whole remaining range without a low-resolution container.
                    if (calculationEventDetails.ParameterDataContainer != null)
                    {
                        var calcEndEventLoopTime = calculationEventDetails.PreEventStartTime + evaluatePeriodInTicksTelroLor;
                        loopEndTimeOld = endDateTime.TicksTelroLor < calcEndEventLoopTime ? endDateTime.TicksTelroLor : calcEndEventLoopTime;
                    }
                    else
                    {
                        loopEndTimeOld = endDateTime.TicksTelroLor;
                    }


					while (startTimeToSearchEndEvent < loopEndTimeOld)
					{
						var timeFromEndToScan = loopEndTimeOld - startTimeToSearchEndEvent;

						long loopEndTime;
						if (timeFromEndToScan <= evaluationPeriodInTicksTelroLor)
						{
							loopEndTime = startTimeToSearchEndEvent + timeFromEndToScan;
						}
						else
						{
							loopEndTime = startTimeToSearchEndEvent + evaluationPeriodInTicksTelroLor;
						}

						bool isConstantForCurInterval;
						ParameterDataAndTimeRange<float> mergedData;
						ParameterDataAndTimeRange<float> previousMergedData;

						long endTimeOfLastSampleInLastChunkProcessed = 0;
						// The shared fields are chosen by parameter equality here, while
						// SearchStart uses the IsMsrPrmOfStartAndEndSame flag. The merged result
						// is then written to both the shared fields and the end details.
						if (startEventConfig.SpecificMsrPrm.Equals(endEventConfigMsrPrm))
						{
							previousMergedData = calculationEventDetails.prmDataAndTimeRangeInHighRes;
							endTimeOfLastSampleInLastChunkProcessed = calculationEventDetails.StartTimeOfLastSampleInLastChunk;
						}
						else
						{
							previousMergedData = calculationEventDetails.EndEventDetectionDetails.ParameterDataAndTimeRange;
							endTimeOfLastSampleInLastChunkProcessed = calculationEventDetails.EndEventDetectionDetails.StartTimeOfLastSampleInLastChunk;
						}

						GetMergedDataAndTimeRange(comp,
							eventConfiguration.EndEventDetection.SpecificMsrPrm, startTimeToSearchEndEvent,
							loopEndTime, calculationEventDetails.EndEventDetectionDetails.IntervalBetweenSamplesDuration,
							previousMergedData, calculationEventDetails,
							ref endTimeOfLastSampleInLastChunkProcessed,
							out mergedData, out isConstantForCurInterval);

						calculationEventDetails.StartTimeOfLastSampleInLastChunk = endTimeOfLastSampleInLastChunkProcessed;
						calculationEventDetails.EndEventDetectionDetails.StartTimeOfLastSampleInLastChunk = endTimeOfLastSampleInLastChunkProcessed;

						calculationEventDetails.prmDataAndTimeRangeInHighRes = mergedData;
						calculationEventDetails.EndEventDetectionDetails.ParameterDataAndTimeRange = mergedData;

						// A shared parameter keeps the start details in step, so UpdateAvgPrms and
						// the next start search see the same samples.
						if (startEventConfig.SpecificMsrPrm.Equals(endEventConfigMsrPrm))
						{
							startEventDetectionDetails.ParameterDataAndTimeRange = mergedData;
						}
						else if (startEventConfig.RefType == ReferenceTypeEnum.Ar || startEventConfig.RefType == ReferenceTypeEnum.Ref)
						{
							if (!calculationEventDetails.IsRefIsSameAvgInStartAndEndEvent)
							{
								throw new NotSupportedException("Different average references for start and end event are not supported.");
							}
						}

						// An empty chunk only advances the cursor, and no detection runs on it.
						if (mergedData == null || mergedData.StartTimeList.Count == 0)
						{
							startTimeToSearchEndEvent = loopEndTime;
						}
						else
						{
							if (isNeedToHandleCancelEvent)
							{
								PrepareCancelDetectionDef(comp, eventConfiguration, calculationEventDetails, eventConfig, startEventConfig, 
									cancelEventList, calculationEventDetails.EndEventDetectionDetails, 
									startTimeToSearchEndEvent, loopEndTime,
									mergedData, ref tempList, out noMatterBool);
							}

							// CheckEventType can set the state back to SearchStart once the end
							// (or a cancel) is confirmed. It also updates the end success count
							// through ref.
							CheckEventType(comp, eventConfiguration, eventConfig, eventConfiguration.StartEventDetection, cancelEventList,
								isNeedToHandleCancelEvent, startTimeToSearchEndEvent, loopEndTime,
								mergedData, ref endEventDetectionProtocolMsrPrmIndex, ref endEventDetectionDetails,
								ref calculationEventDetails);
							calculationEventDetails.NumOfIntervalsOfSuccessEndEvent = endEventDetectionProtocolMsrPrmIndex;
							calculationEventDetails.SearchEventEndTime = mergedData.EndTimeList[mergedData.EndTimeList.Count - 1];

							// The event is over. Event and cancel counters are reset. A previously
							// cancelled event enters stabilization waiting, and cancel flags and
							// sub-engine event statistics are cleared. The method then returns to
							// the SearchStart call that recursed here.
							if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchStart)
							{
								calculationEventDetails.TotalNumOfIntervalsOfEvent = 0;
								calculationEventDetails.NumOfValidIntervalsOfEvent = 0;
								calculationEventDetails.NumOfIntervalsOfSuccessEndEvent = 0;

								for (var i = 0;
									i < calculationEventDetails.NumOfIntervalsOfSuccessCancelEventList.Count;
									i++)
								{
									calculationEventDetails.NumOfIntervalsOfSuccessCancelEventList[i] = 0;
								}

								if (calculationEventDetails.IsEventAlreadyCanceled)
								{
									calculationEventDetails.IsWaitingForStabilizationMode = true;
								}

								calculationEventDetails.IsEventAlreadyCanceled = false;
								calculationEventDetails.IsEventCanceledNow = false;
								calculationEventDetails.IsEventCanceledByLogicProtocolCondition = false;

								ResetValueAndDeviationCalculationAfterSuccess(ref calculationEventDetails);

								if (eventConfiguration.SubEngineType == SubEngineEnum.RmsVariationCount)
								{
									calculationEventDetails.RVCObservationWindowStatistics.ClearRVCEventStatistics();
								}

								if (eventConfiguration.SubEngineType == SubEngineEnum.Oscillation)
								{
									calculationEventDetails.OscillationDetails.ClearOscillationEventStatistics();
								}



								return;
							}

							// Continues from the last merged sample, which can differ from the
							// chunk end.
							startTimeToSearchEndEvent = calculationEventDetails.SearchEventEndTime;
						}

					}



					//if the loop ended without having 10 hours of the same param type
					if (calculationEventDetails.ParameterDataContainer == null)
					{
						break;
					}

					if (!comp.IsComponentHistoricalProcessEnable)
					{
						calculationEventDetails.IsSearchStoppedByUser = true;
						throw new ErrorException(PQZStatus.CompInterruptedByUser, "Historical calculation flag disabled!");
					}

					// The range ran out before the end was found. The continuation point is saved.
					// Unless the start event is removed, the last state is marked
					// SearchEndOrCancel so the next record resumes the end search through the
					// restore paths.
					if (endDateTime.TicksTelroLor <= startTimeToSearchEndEvent)
					{
						var removedStartEvent =  RemoveStartEventIfStartedAtTheBeginingOfSearchSession(calculationEventDetails);


						calculationEventDetails.EndTimeHighResToContinueWithSequenceSearch = calculationEventDetails.SearchEventEndTime;
						calculationEventDetails.EventFinalEndOrCancelTime = long.MinValue;

						if (removedStartEvent == false)
						{
							calculationEventDetails.CalculationEventStateTypeFromLastCalc =
								CalculationEventEnum.SearchEndOrCancel;
						}
						break;
					}

                    // Moves to the next low-resolution interval.
                    calculationEventDetails.PreEventStartTime += calculationEventDetails.PreMsrSyncIntervalInTicks;
                    calculationEventDetails.PreMsrPrmIndex++;

                    // Number of high-resolution samples per low-resolution sync interval. For
                    // example, a 600 s sync interval over a 20 ms sample interval gives 30000.
                    long moduloVal = PQZTimeSpan.FromSeconds(eventConfiguration.StartEventPreDetection.SpecificMsrPrm
                        .SyncInterval.TimeIntervalInSec).TicksTelroLor / calculationEventDetails.StartEventDetectionDetails.IntervalBetweenSamplesDuration;
                    // The search switches to the low-resolution end search only when the event can
                    // outlast one low-resolution interval, deviation is in percent, no end is
                    // partly confirmed, and the sub-engine is neither RmsVariationCount nor
                    // Oscillation. Regular also needs an end reference other than Ar or Ref.
                    if (calculationEventDetails.ParameterDataContainer != null
                        && moduloVal < calculationEventDetails.MaximumEventDuration
                        && eventConfiguration.IsDeviationIsPercent
                        && calculationEventDetails.NumOfIntervalsOfSuccessEndEvent == 0
                        && eventConfiguration.SubEngineType != SubEngineEnum.RmsVariationCount
						&& eventConfiguration.SubEngineType != SubEngineEnum.Oscillation)
                    {

                        if (eventConfiguration.SubEngineType != SubEngineEnum.Regular
                            || (eventConfiguration.EndEventDetection.RefType != ReferenceTypeEnum.Ar
                                && eventConfiguration.EndEventDetection.RefType != ReferenceTypeEnum.Ref))
                        {
                            // Marks where the gap begins. The recursive low-resolution search
                            // returns with PreEventStartTime moved to where it stopped.
                            long dataDetectionGapStart = calculationEventDetails.PreEventStartTime;

                            calculationEventDetails.CalculationEventStateType = CalculationEventEnum.SearchEndInLowRes;

                            SearchEvent(comp, eventConfiguration, startDateTime, endDateTime, isNeedToIgnoreSummary, isNewInTimeCalcRecordExist, ref calculationEventDetails);

                            // High-resolution end search resumes at the later of the last searched
                            // sample and the low-resolution stop point.
                            if (calculationEventDetails.PreEventStartTime < calculationEventDetails.SearchEventEndTime)
                            {
                                startTimeToSearchEndEvent = calculationEventDetails.SearchEventEndTime;
                            }
                            else
                            {

                                startTimeToSearchEndEvent = calculationEventDetails.PreEventStartTime;
                            }

                            // Accounts for the skipped stretch. The low-resolution valid count is
                            // lowered by one when positive, so 3 valid samples become 2. 2
                            // multiplied by a 600 s sync interval gives 1200 s, converted to
                            // high-resolution samples and added to the valid intervals. The whole
                            // gap is converted and added to the total.
                            if (dataDetectionGapStart < calculationEventDetails.PreEventStartTime)
                            {
                                long lengthOfGap = calculationEventDetails.PreEventStartTime - dataDetectionGapStart;

                                if ( 0 < calculationEventDetails.NumOfValidSamplesInLowRes)
                                {
									calculationEventDetails.NumOfValidSamplesInLowRes--;
								}


								long removedSamplesDuration = PQZTimeSpan.FromSeconds(calculationEventDetails.NumOfValidSamplesInLowRes
                                    * eventConfiguration.StartEventPreDetection.SpecificMsrPrm.SyncInterval.TimeIntervalInSec).TicksTelroLor;

                                long ignoredSamples = DurationInTicksToNumOfSamples(true,
																		removedSamplesDuration,
																		startEventDetectionDetails.IntervalBetweenSamplesDuration);
								
																			
								long gapToRemoveInSamples = DurationInTicksToNumOfSamples(true, lengthOfGap,
                                    startEventDetectionDetails.IntervalBetweenSamplesDuration);



                                
                                calculationEventDetails.NumOfValidIntervalsOfEvent += (int)ignoredSamples;
                                calculationEventDetails.TotalNumOfIntervalsOfEvent += (int)gapToRemoveInSamples;

                                if (eventConfiguration.SubEngineType == SubEngineEnum.RmsVariationCount)
                                {
                                    calculationEventDetails.RVCObservationWindowStatistics.ClearWindowStatistics();

                                    int rvcWindowOnOneSideInSamples = (int)DurationInTicksToNumOfSamples(startEventConfig.IsMinimumHysteresisInTicks, startEventConfig.MinimumHysteresisDuration, calculationEventDetails.StartEventDetectionDetails.IntervalBetweenSamplesDuration);

                                    calculationEventDetails.NumOfValidIntervalsOfEvent -= rvcWindowOnOneSideInSamples;
                                    calculationEventDetails.TotalNumOfIntervalsOfEvent -= rvcWindowOnOneSideInSamples;


                                    long rvcWindowOnOneSideInTicks = NumOfSamplesToDurationInTicks(startEventConfig.IsMinimumHysteresisInTicks, startEventConfig.MinimumHysteresisDuration, calculationEventDetails.StartEventDetectionDetails.IntervalBetweenSamplesDuration);
                                    startTimeToSearchEndEvent = calculationEventDetails.PreEventStartTime - rvcWindowOnOneSideInTicks;
                                }
                                else if (eventConfiguration.SubEngineType == SubEngineEnum.Regular)
                                {
                                    if (eventConfig.RefType == ReferenceTypeEnum.Ar
                                        || eventConfig.RefType == ReferenceTypeEnum.Ref)
                                    {
                                        calculationEventDetails.ClearAvgPrm();

                                        int minimumHysteresisDurationInSamples = (int)DurationInTicksToNumOfSamples(false, startEventConfig.MinimumHysteresisDuration, calculationEventDetails.StartEventDetectionDetails.IntervalBetweenSamplesDuration);

                                        calculationEventDetails.NumOfValidIntervalsOfEvent -= minimumHysteresisDurationInSamples;
                                        calculationEventDetails.TotalNumOfIntervalsOfEvent -= minimumHysteresisDurationInSamples;
                                        long minimumHysteresisDurationInTicks = NumOfSamplesToDurationInTicks(false,
                                            startEventConfig.MinimumHysteresisDuration, calculationEventDetails.StartEventDetectionDetails.IntervalBetweenSamplesDuration);
                                        startTimeToSearchEndEvent = calculationEventDetails.PreEventStartTime - minimumHysteresisDurationInTicks;
                                    }
                                }
                            }
                           


                            // Resets the low-resolution valid count for the next gap. When the
                            // low-resolution search reached the range end, the continuation is
                            // stored and the method returns immediately.
                            calculationEventDetails.NumOfValidSamplesInLowRes = 0;
                            if (endDateTime.TicksTelroLor <= calculationEventDetails.PreEventStartTime)
                            {
                                calculationEventDetails.EndTimeHighResToContinueWithSequenceSearch = startTimeToSearchEndEvent;
                                calculationEventDetails.SearchEventEndTime = calculationEventDetails.PreEventStartTime;
                                return;
                            }                            
                        }
                    }
                    
					if ( eventConfiguration.StartEventPreDetection.RefType != ReferenceTypeEnum.Ar
					     && eventConfiguration.StartEventPreDetection.RefType != ReferenceTypeEnum.Ref)
					{
						continue;
					}

                }

                // Consumed or unused by now, so it is reset to its sentinel for the next event.
                calculationEventDetails.EventFinalEndOrCancelTime = long.MinValue;
            }
            else if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndInLowRes)
            {
				// SearchEndInLowRes measures the pre-detection parameter. It builds end-detection
				// details from the pre-start details and resets the low-resolution cancel state
				// before scanning.
				MeasurementParameterBase endEventConfigMsrPrm = eventConfiguration.StartEventPreDetection.SpecificMsrPrm;


				EventDetectionDetails endEventDetectionDetails = BuildLowResEventDetectionFromPreStartEventDetection(calculationEventDetails);
	            InitCancelDetectionDetailsInLowRes(eventConfiguration, ref calculationEventDetails);


				// Outer windows have a fixed 10-hour length. The evaluation period derived from it
				// caps each chunk inside a window.
				PQZTimeSpan resolutionOf10h = PQZTimeSpan.FromHours(10);
	            long sampleDurationTicks = resolutionOf10h.TicksTelroLor;


                double numberOfIntervalsInFullData = NumOfIntervalsInFullData(sampleDurationTicks,
                    endEventConfigMsrPrm);

                long evaluationPeriodInTicksTelroLor = sampleDurationTicks;
                evaluationPeriodInTicksTelroLor = CalcEvaluationPeriodForNumOfIntervals(endEventConfigMsrPrm,
					evaluationPeriodInTicksTelroLor, numberOfIntervalsInFullData, endEventDetectionDetails, maxMultBy: 1.0f);



	            // Where the low-resolution search began. AddLowResCalcToEndEvent receives it on
	            // both exits.
	            long foundEventTime = calculationEventDetails.PreEventStartTime;
				long endTimeToSearchEndEvent = calculationEventDetails.PreEventStartTime;

	            // Walks windows of up to 10 hours, capped at the range end, and chunks within each
	            // window, until the end is found or the range is exhausted.
	            do
	            {
		            long loopEndTimeOld;
		            if (endDateTime.TicksTelroLor < (endTimeToSearchEndEvent + sampleDurationTicks))
		            {
			            loopEndTimeOld = endDateTime.TicksTelroLor;
		            }
		            else
		            {
			            loopEndTimeOld = endTimeToSearchEndEvent + sampleDurationTicks;
		            }

		            while (endTimeToSearchEndEvent < loopEndTimeOld)
		            {
			            var timeFromEndToScan = loopEndTimeOld - endTimeToSearchEndEvent;

			            long loopEndTime;
			            if (timeFromEndToScan <= evaluationPeriodInTicksTelroLor)
			            {
				            loopEndTime = endTimeToSearchEndEvent + timeFromEndToScan;
			            }
			            else
			            {
				            loopEndTime = endTimeToSearchEndEvent + evaluationPeriodInTicksTelroLor;
			            }

			            if (!comp.IsComponentHistoricalProcessEnable)
			            {
				            calculationEventDetails.IsSearchStoppedByUser = true;
				            throw new ErrorException(PQZStatus.CompInterruptedByUser, "Historical calculation flag disabled!");
			            }

			            bool isLowResConstantInDataContainer = false;
			            ParameterDataContainer<float> lowResMergedData = null;
			            
						Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>> lowResDictionary = null;

						// Starts at zero for every chunk, so low-resolution end hysteresis is
						// counted per chunk, not carried across chunks.
						int endEventDetectionProtocolMsrPrmIndex = 0;

						// On the first chunk, the existing low-resolution container is reused as
						// constant data when the quantities match pre-detection. Otherwise the
						// pre-detection quantities are fetched again and replace the main
						// container. Later chunks read the end container's dictionary and refresh
						// the main container only when the quantities differ.
						if (calculationEventDetails.ParameterDataContainerInEndEventLowRes == null)
						{
							if (calculationEventDetails.IsQuantitySameAsPreStartDetection)
							{
								//High Res was already merged. we are at a higher cal go take equal or less....
								isLowResConstantInDataContainer = true;
								calculationEventDetails.ParameterDataContainerInEndEventLowRes = calculationEventDetails.ParameterDataContainer;
								calculationEventDetails.ParameterDataContainerInEndEventLowRes.TryGetDictionaryIndex(0,
									out lowResDictionary);
							}
							else
							{
								Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>> highResDataDictionary = null;
								calculationEventDetails.ParameterDataContainer.TryGetDictionaryIndex(0, out highResDataDictionary);

								lowResMergedData = GetMergedDataLowResolution(comp, endTimeToSearchEndEvent, loopEndTime,
									endEventConfigMsrPrm,
									calculationEventDetails.PreStartEventDetectionDetails.QuantitySetLowRes, true, highResDataDictionary);

								calculationEventDetails.ParameterDataContainer = lowResMergedData;
								isLowResConstantInDataContainer = false;
							}
						}
						else
						{
							isLowResConstantInDataContainer = calculationEventDetails.ParameterDataContainerInEndEventLowRes.TryGetDictionaryIndex(0, out lowResDictionary);
							if (!calculationEventDetails.IsQuantitySameAsPreStartDetection)
							{
								Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>> highResDataDictionary = null;
								calculationEventDetails.ParameterDataContainer.TryGetDictionaryIndex(0, out highResDataDictionary);
								lowResMergedData = GetMergedDataLowResolution(comp, endTimeToSearchEndEvent, loopEndTime,
									endEventConfigMsrPrm,
									calculationEventDetails.PreStartEventDetectionDetails.QuantitySetLowRes, true, highResDataDictionary);

								calculationEventDetails.ParameterDataContainer = lowResMergedData;
							}
						}

						// Fetches the end-search quantities, passing the constant dictionary when
						// one was found.
						lowResMergedData = GetMergedDataLowResolution(comp, endTimeToSearchEndEvent, loopEndTime,
							endEventConfigMsrPrm,
							calculationEventDetails.EndEventInLowResDetectionDetails.QuantitySetLowRes, isLowResConstantInDataContainer, lowResDictionary);

		            	// A chunk without data only moves the cursor.
		            	if (!lowResMergedData.IsDataExist(0))
						{
							endTimeToSearchEndEvent = loopEndTime;
							continue;
						}

						calculationEventDetails.ParameterDataContainerInEndEventLowRes = lowResMergedData;


						// With matching quantities, the main container points at the end container
						// so both stay the same object.
						if (calculationEventDetails.IsQuantitySameAsPreStartDetection)
						{
							calculationEventDetails.ParameterDataContainer = calculationEventDetails.ParameterDataContainerInEndEventLowRes;
						}

						bool noMatterBool = false;
						var cancelDetectionDetailsInLowResList = calculationEventDetails.CancelDetectionDetailsInLowResList;

						// Prepares the low-resolution cancel list. Configurations and merged data
						// are passed as null here.
						PrepareCancelDetectionDef(comp, eventConfiguration, calculationEventDetails,
							null, null, eventConfiguration.CancelEventList,
							null,
							endTimeToSearchEndEvent, loopEndTime,
							null, ref cancelDetectionDetailsInLowResList, out noMatterBool);



						// Runs the pre-detection logic against the built end details. When it
						// moves the state to SearchEndOrCancel, the end is treated as found at low
						// resolution.
						HandlePreDetectionSubEngine(comp, eventConfiguration, ref calculationEventDetails,
							compGuid,
							endTimeToSearchEndEvent, loopEndTime, eventConfiguration.StartEventPreDetection,
							endEventDetectionDetails, lowResMergedData,
							ref endEventDetectionProtocolMsrPrmIndex);

						// Data before the found point is truncated and the low-resolution results
						// are added to the end event. Cancel flags are cleared, and control
						// returns to the high-resolution end search that recursed here.
						if (calculationEventDetails.CalculationEventStateType == CalculationEventEnum.SearchEndOrCancel)
						{
							TruncateDataBeforeStartEventSearch(calculationEventDetails, calculationEventDetails.ParameterDataContainer);

							AddLowResCalcToEndEvent(calculationEventDetails, foundEventTime);

							calculationEventDetails.IsEventCanceledNow = false;
							calculationEventDetails.IsEventAlreadyCanceled = false;
							return;
						}

						endTimeToSearchEndEvent = loopEndTime;
		            }

		            if (!comp.IsComponentHistoricalProcessEnable)
		            {
			            calculationEventDetails.IsSearchStoppedByUser = true;
			            throw new ErrorException(PQZStatus.CompInterruptedByUser, "Historical calculation flag disabled!");
		            }

	            } while (endDateTime.TicksTelroLor > endTimeToSearchEndEvent);

	            // The range was exhausted without a low-resolution end. PreEventStartTime becomes
	            // the last cursor, which is at or past the range end, so the caller's range-end
	            // check returns.
	            calculationEventDetails.EventFinalEndOrCancelTime = long.MinValue;
				calculationEventDetails.PreEventStartTime = endTimeToSearchEndEvent;
	            AddLowResCalcToEndEvent(calculationEventDetails, foundEventTime);

				calculationEventDetails.IsEventCanceledNow = false;
				calculationEventDetails.IsEventAlreadyCanceled = false;


			}

            #endregion
        }
	}
}

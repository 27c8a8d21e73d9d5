/*
 * Runs event detection for one measure point and event configuration, once for a fixed harmonic or
 * once per harmonic across a range. SearchEventsForHarmonicMsrPrm sets the configuration's
 * specific and reference parameters to each harmonic in turn and then calls SearchEvent.
 * SearchEvent hands the configuration to EventDetectionEngine and moves the events it found into
 * the caller's list. For the default and Fetch calculation types, per-measure-point
 * CalculationEventDetails live in a dictionary the caller owns, so detection state carries over
 * between calls. The configuration object is changed in place, so its parameters must be set
 * before each SearchEvent call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TelroLor;
using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.EventDetectionModule;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers.HistoryCalc;
using FENROBEX.Server.Managers.HistoryCalc.Enums;
using FENROBEX.Service;
using FENROBEX.Server.Managers.Data;
using MathNet.Numerics.LinearAlgebra.Double;
using System.Collections.Concurrent;
using Microsoft.SqlServer.Server;
using FENROBEX.Data.Events.Enums;

namespace FENROBEX.Server.Managers.EventsDetection
{
    public partial class FENROBEXEventDetectionManager : FENROBEXService
    {
        #region Privates
        
        /// <summary>
        /// The singleton instance is volatile so the unlocked null check in Instance sees a fully
        /// built object once another thread has published it.
        /// </summary>
        private static volatile FENROBEXEventDetectionManager instance = null;
        /// <summary>
        /// Lock object that guards creation of the singleton.
        /// </summary>
        private static object _Lock = new object();

        /// <summary>
        /// Treats two PQEvent objects as the same event when their SystemIndex values match,
        /// whatever their other fields hold. Equals and GetHashCode both use only SystemIndex, so
        /// the two stay consistent for hash-based collections.
        /// </summary>
        private class PQEventEqualityComparer : IEqualityComparer<PQEvent>
        {
            public bool Equals(PQEvent ev1, PQEvent ev2)
            {
                return ev1.SystemIndex == ev2.SystemIndex;
            }

            public int GetHashCode(PQEvent ev)
            {
                return ev.SystemIndex.GetHashCode();
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Lazily creates the single manager using double-checked locking. The outer check skips
        /// the lock once the instance exists. The inner check stops a second thread, which waited
        /// on the lock, from creating another instance.
        /// </summary>
        public static FENROBEXEventDetectionManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (_Lock)
                    {
                        if (instance == null)
                        {
                            instance = new FENROBEXEventDetectionManager();
                        }
                    }
                }

                return instance;
            }
        }

        #endregion        
               
        /// <summary>
        /// Runs SearchEvent once for each harmonic the start parameter covers, rewriting the shared
        /// configuration before every run. The status, map, event list and removal flag are passed
        /// through by ref, so each run adds to the same event list. The map also carries detection
        /// state from one harmonic to the next for the same measure point.
        /// </summary>
        private static void SearchEventsForHarmonicMsrPrm(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, bool isNewInTimeCalcRecordExist,
         PQZDateTime startTimeDate, PQZDateTime endTimeDate, MeasurePoint msrPoint, MeasurementParameterBase startEventDetectionMsrPrm,
         MeasurementParameterBase endEventDetectionMsrPrm, List<MeasurementParameterBase> cancelEventDetectionMsrPrmList, MeasurementParameterBase preStartEventDetectionMsrPrm,
         bool isRunRMSEvenWithoutSummaryPushMode, ref PQZStatus searchEventsStatus, ref Dictionary<MeasurePoint, CalculationEventDetails> msrPointToCalculationEventDetailsMap, ref List<EventBase> eventList, ref bool isCanRemoveAllCalcRecordsOfEvents, CalcHistoricalSourceTypeEnum calcType)
        {
            // A null HarmonicNum means the parameter covers a range. Both MinimumHarmonicNum and
            // MaximumHarmonicNum must then have values, because .Value throws on an empty
            // nullable.
            if (startEventDetectionMsrPrm.HarmonicNum == null)
            {
                // The range is inclusive: a minimum of 2 and a maximum of 5 gives four searches,
                // for harmonics 2, 3, 4 and 5. If the minimum is above the maximum, no search
                // runs.
                for (int harmonicNum = startEventDetectionMsrPrm.MinimumHarmonicNum.Value; harmonicNum <= startEventDetectionMsrPrm.MaximumHarmonicNum.Value; harmonicNum++)
                {
                    UpdateSpecificHarmonicMsrPrmForEventDetections(exploreEventConfiguration, startEventDetectionMsrPrm, endEventDetectionMsrPrm,
                         cancelEventDetectionMsrPrmList, preStartEventDetectionMsrPrm, harmonicNum);

                    SearchEvent(comp, exploreEventConfiguration, isNewInTimeCalcRecordExist,
                           startTimeDate, endTimeDate, msrPoint, isRunRMSEvenWithoutSummaryPushMode, ref searchEventsStatus, ref msrPointToCalculationEventDetailsMap, ref eventList, ref isCanRemoveAllCalcRecordsOfEvents, calcType);
                }
            }
            else
            {
                // A fixed harmonic gives exactly one search. The harmonic number is cast to int
                // for the clone calls.
                UpdateSpecificHarmonicMsrPrmForEventDetections(exploreEventConfiguration, startEventDetectionMsrPrm, endEventDetectionMsrPrm,
                         cancelEventDetectionMsrPrmList, preStartEventDetectionMsrPrm, (int)startEventDetectionMsrPrm.HarmonicNum.Value);

                SearchEvent(comp, exploreEventConfiguration, isNewInTimeCalcRecordExist,
                      startTimeDate, endTimeDate, msrPoint, isRunRMSEvenWithoutSummaryPushMode, ref searchEventsStatus, ref msrPointToCalculationEventDetailsMap, ref eventList, ref isCanRemoveAllCalcRecordsOfEvents, calcType);
            }
        }
        
        /// <summary>
        /// Puts the given parameters into the configuration unchanged, with no harmonic cloning.
        /// The pre-detection parameter is assigned even when it is null.
        /// </summary>
        private static void UpdateSpecificRegularMsrPrmForEventDetections(ExploreEventConfiguration exploreEventConfiguration, MeasurementParameterBase startEventDetectionMsrPrm,
            MeasurementParameterBase endEventDetectionMsrPrm, List<MeasurementParameterBase> cancelEventDetectionMsrPrmList,
            MeasurementParameterBase preStartEventDetectionMsrPrm)
        {
            exploreEventConfiguration.StartEventPreDetection.SpecificMsrPrm = preStartEventDetectionMsrPrm; ;
            exploreEventConfiguration.StartEventDetection.SpecificMsrPrm = startEventDetectionMsrPrm;
            exploreEventConfiguration.EndEventDetection.SpecificMsrPrm = endEventDetectionMsrPrm;

            // Each cancel entry takes the parameter at the same index, so
            // cancelEventDetectionMsrPrmList needs at least as many items as CancelEventList.
            if (exploreEventConfiguration.CancelEventList != null && exploreEventConfiguration.CancelEventList.Count > 0)
            {
                for (int i = 0; i < exploreEventConfiguration.CancelEventList.Count; i++)
                {
                    MeasurementParameterBase cancelEvenSpecificCancelEventDetectionMR = cancelEventDetectionMsrPrmList[i];
                    exploreEventConfiguration.CancelEventList[i].SpecificMsrPrm = cancelEvenSpecificCancelEventDetectionMR;
                }
            }
        }

        /// <summary>
        /// Sets every detection stage of the configuration to the given harmonic. The specific
        /// parameters are cloned from the arguments, so the caller's parameters are left as they
        /// were.
        /// </summary>
        private static void UpdateSpecificHarmonicMsrPrmForEventDetections(ExploreEventConfiguration exploreEventConfiguration, MeasurementParameterBase startEventDetectionMsrPrm,
            MeasurementParameterBase endEventDetectionMsrPrm, List<MeasurementParameterBase> cancelEventDetectionMsrPrmList,
            MeasurementParameterBase preStartEventDetectionMsrPrm, int harmonicNum)
        {
            // Unlike the regular variant, a null pre-detection parameter leaves the
            // configuration's current pre-detection parameter in place.
            if (preStartEventDetectionMsrPrm != null)
            {
                exploreEventConfiguration.StartEventPreDetection.SpecificMsrPrm = (MeasurementParameterBase)preStartEventDetectionMsrPrm.CloneWithDiffrentHarmonic(harmonicNum); ;
            }

            exploreEventConfiguration.StartEventDetection.SpecificMsrPrm = (MeasurementParameterBase)startEventDetectionMsrPrm.CloneWithDiffrentHarmonic(harmonicNum);
            exploreEventConfiguration.EndEventDetection.SpecificMsrPrm = (MeasurementParameterBase)endEventDetectionMsrPrm.CloneWithDiffrentHarmonic(harmonicNum);

            // Each reference parameter is overwritten on the configuration itself. On the next
            // loop iteration, the clone from the previous harmonic is cloned again, not an
            // untouched original.
            if (exploreEventConfiguration.StartEventPreDetection.RefMsrPrm != null)
            {
                exploreEventConfiguration.StartEventPreDetection.RefMsrPrm = (MeasurementParameterBase)exploreEventConfiguration.StartEventPreDetection.RefMsrPrm.CloneWithDiffrentHarmonic(harmonicNum);
            }

            if (exploreEventConfiguration.StartEventDetection.RefMsrPrm != null)
            {
                exploreEventConfiguration.StartEventDetection.RefMsrPrm = (MeasurementParameterBase)exploreEventConfiguration.StartEventDetection.RefMsrPrm.CloneWithDiffrentHarmonic(harmonicNum);
            }

            if (exploreEventConfiguration.EndEventDetection.RefMsrPrm != null)
            {
                exploreEventConfiguration.EndEventDetection.RefMsrPrm = (MeasurementParameterBase)exploreEventConfiguration.EndEventDetection.RefMsrPrm.CloneWithDiffrentHarmonic(harmonicNum);
            }
            
            // Cancel entries pair with cancelEventDetectionMsrPrmList by index, as in the regular
            // variant. Each entry's own reference parameter, when present, is also switched to the
            // harmonic.
            if (exploreEventConfiguration.CancelEventList != null && exploreEventConfiguration.CancelEventList.Count > 0)
            {
                for (var i = 0; i < exploreEventConfiguration.CancelEventList.Count; i++)
                {
                    MeasurementParameterBase cancelEvenSpecificCancelEventDetectionMR =
                        (MeasurementParameterBase)cancelEventDetectionMsrPrmList[i].CloneWithDiffrentHarmonic(harmonicNum);
                    if (exploreEventConfiguration.CancelEventList[i].RefMsrPrm != null)
                    {
                        exploreEventConfiguration.CancelEventList[i].RefMsrPrm = (MeasurementParameterBase)exploreEventConfiguration.CancelEventList[i].RefMsrPrm.CloneWithDiffrentHarmonic(harmonicNum);
                    }
                    exploreEventConfiguration.CancelEventList[i].SpecificMsrPrm = cancelEvenSpecificCancelEventDetectionMR;
                }
            }
        }
        
        /// <summary>
        /// Rebuilds a detection stage's reference parameter for a specific channel or
        /// network/feeder, keeping group, sync interval, calculation base, quantity and averaging
        /// type. The existing reference must be a StandardMeasurementParameter, or the cast throws.
        /// </summary>
        private static void BuildRefMsrPrm(uint channelID, uint feederID, uint networkID, EventDetection eventDetection)
        {
            StandardMeasurementParameter refMsrPrm = (StandardMeasurementParameter)eventDetection.RefMsrPrm;

            // A nonzero channelID picks a channel parameter. A zero channelID picks the
            // network/feeder form, which uses networkID and feederID instead.
            if (channelID > 0)
            {
                if (refMsrPrm.IsHarmonicParameter)
                {
                    // With no harmonic range on the old parameter, the single HarmonicNum is
                    // copied over. Otherwise the minimum and maximum are copied.
                    if (refMsrPrm.MinimumHarmonicNum == null && refMsrPrm.MaximumHarmonicNum == null)
                    {
                        eventDetection.RefMsrPrm = new ChannelMeasurementParameter(channelID, refMsrPrm.Group, refMsrPrm.SyncInterval, refMsrPrm.CalcultionBase
                            , refMsrPrm.Quantity, refMsrPrm.AvgType, refMsrPrm.HarmonicNum);
                    }
                    else
                    {
                        eventDetection.RefMsrPrm = new ChannelMeasurementParameter(channelID, refMsrPrm.Group, refMsrPrm.SyncInterval, refMsrPrm.CalcultionBase
                            , refMsrPrm.Quantity, refMsrPrm.AvgType, refMsrPrm.MinimumHarmonicNum, refMsrPrm.MaximumHarmonicNum);
                    }
                }
                else
                {
                    eventDetection.RefMsrPrm = new ChannelMeasurementParameter(channelID, refMsrPrm.Group, refMsrPrm.SyncInterval, refMsrPrm.CalcultionBase
                           , refMsrPrm.Quantity, refMsrPrm.AvgType);
                }
            }
            else
            {
                // This branch reads Phase and the other fields through msrParam, so the existing
                // reference must be a NetworkFeederMeasurementParameter here.
                NetworkFeederMeasurementParameter msrParam = refMsrPrm as NetworkFeederMeasurementParameter;

                if (refMsrPrm.IsHarmonicParameter)
                {
                    if (refMsrPrm.MinimumHarmonicNum == null && refMsrPrm.MaximumHarmonicNum == null)
                    {
                        eventDetection.RefMsrPrm = new NetworkFeederMeasurementParameter(1, networkID, feederID, msrParam.Phase, msrParam.Group, msrParam.SyncInterval, msrParam.CalcultionBase
                                , msrParam.Quantity, msrParam.AvgType, refMsrPrm.HarmonicNum);
                    }
                    else
                    {
                        eventDetection.RefMsrPrm = new NetworkFeederMeasurementParameter(1, networkID, feederID, msrParam.Phase, msrParam.Group, msrParam.SyncInterval, msrParam.CalcultionBase
                                , msrParam.Quantity, msrParam.AvgType, refMsrPrm.MinimumHarmonicNum, refMsrPrm.MaximumHarmonicNum);
                    }
                }
                else
                {
                    eventDetection.RefMsrPrm = new NetworkFeederMeasurementParameter(1, networkID, feederID, msrParam.Phase, msrParam.Group, msrParam.SyncInterval, msrParam.CalcultionBase
                                , msrParam.Quantity, msrParam.AvgType);
                }

            }
        }

        /// <summary>
        /// Runs the detection engine for one measure point. On success it moves the found events
        /// into eventList and sets searchEventsStatus to OK. ErrorException failures are logged and
        /// rethrown, or retried once without pre-detection. Any other exception is logged and
        /// swallowed.
        /// </summary>
        private static void SearchEvent(FENROBEXLocalComponent comp, ExploreEventConfiguration exploreEventConfiguration, bool isNewInTimeCalcRecordExist, PQZDateTime startTimeDate,
                                            PQZDateTime endTimeDate, MeasurePoint msrPoint, bool isNeedToIgnoreSummary,
                                            ref PQZStatus searchEventsStatus, ref Dictionary<MeasurePoint, CalculationEventDetails> msrPointToCalculationEventDetailsMap, ref List<EventBase> eventList, ref bool isCanRemoveAllCalcRecordsOfEvent, CalcHistoricalSourceTypeEnum calcType)
        {
            // With historical processing off, the method returns at once and leaves
            // searchEventsStatus, the event list and isCanRemoveAllCalcRecordsOfEvent unchanged.
            if (!comp.IsComponentHistoricalProcessEnable)
            {
                return;
            }

            // Set before detection runs, so the flag is already true on every later path, failures
            // included.
            isCanRemoveAllCalcRecordsOfEvent = true;

            CalculationEventDetails msrPointCalculationEventDetails = null;

            try
            {

                // For the enum's zero value and for Fetch, details are kept per measure point in
                // the map so later calls continue from earlier state. Other calculation types use
                // fresh details that are never stored.
                if (calcType == 0 || calcType == CalcHistoricalSourceTypeEnum.Fetch)
                {
                    // When details exist, the engine continues from them. The result is written
                    // back because the engine gets the details by ref and may replace the object.
                    if (msrPointToCalculationEventDetailsMap.TryGetValue(msrPoint, out msrPointCalculationEventDetails)) //für der Kanal oder der QE
                    {
                        EventDetectionEngine.SearchEvent(comp, exploreEventConfiguration, startTimeDate,
                                                      endTimeDate, isNeedToIgnoreSummary, isNewInTimeCalcRecordExist, ref msrPointCalculationEventDetails);
                        msrPointToCalculationEventDetailsMap[msrPoint] = msrPointCalculationEventDetails;
                    }
                    else
                    {
                        // On first sight of a measure point, new details are built from the
                        // configuration's engine and event class plus the point's channel, source,
                        // feeder and network IDs. They are then added to the map.
                        msrPointCalculationEventDetails = new CalculationEventDetails(exploreEventConfiguration.SubEngineType, exploreEventConfiguration.EventClassType, msrPoint.ChannelID, msrPoint.SourceID, msrPoint.FeederID, msrPoint.NetworkID);
                        EventDetectionEngine.SearchEvent(comp, exploreEventConfiguration, startTimeDate,
                                                      endTimeDate, isNeedToIgnoreSummary, isNewInTimeCalcRecordExist, ref msrPointCalculationEventDetails);

                        msrPointToCalculationEventDetailsMap.Add(msrPoint, msrPointCalculationEventDetails);
                    }
                }
                else
                {
                    msrPointCalculationEventDetails = new CalculationEventDetails(exploreEventConfiguration.SubEngineType, exploreEventConfiguration.EventClassType, msrPoint.ChannelID, msrPoint.SourceID, msrPoint.FeederID, msrPoint.NetworkID);
                    EventDetectionEngine.SearchEvent(comp, exploreEventConfiguration, startTimeDate,
                                                      endTimeDate, isNeedToIgnoreSummary, isNewInTimeCalcRecordExist, ref msrPointCalculationEventDetails);

                }

                // The found events are copied into the caller's list before PQEventList is
                // cleared, so the caller keeps them and the next search starts with an empty list.
                eventList.AddRange(new List<EventBase>(msrPointCalculationEventDetails.PQEventList));
                // Flags the details so the next engine call starts a new calculation event.
                msrPointCalculationEventDetails.IsNeedToInitiateCalculationEvent = true;
                msrPointCalculationEventDetails.PQEventList.Clear(); 
                searchEventsStatus = PQZStatus.OK;
            }
            catch (ErrorException ex)
            {
                // Exceptions thrown from this switch leave the method, because the sibling catch
                // (Exception) below does not handle exceptions raised inside this catch block.
                switch (ex.ErrorStatus)
                {
                    // These two statuses are rethrown as they are, with no log entry and without
                    // clearing the details.
                    case PQZStatus.CALC_FAILED_NOT_SEQUENCE_MEASUREMENT:
                    case PQZStatus.CALC_SUMMARY_EMPTY:
                        throw ex;
                    // This case and those below log a warning and clear the not-sequence fields of
                    // the details before rethrowing, so the next calculation does not continue
                    // from broken state.
                    case PQZStatus.CALC_EVENT_COUNT_ABOVE_THREASHOLD:
                        Instance.WriteMessageLog(string.Format(
                            "SearchEvent EVENT_COUNT_ABOVE_THREASHOLD, CompID: {0}, event confID: {1}, MsrPoint Ch: {2}, MsrPoint Feeder: {3}, startTimeDate: {4}, endTimeDate: {5}, Ex: {6}",
                            comp.CompGuid, exploreEventConfiguration.ConfigID, msrPoint.ChannelID, msrPoint.FeederID, startTimeDate, endTimeDate, ex), EventLogEntryType.Warning);
                        msrPointCalculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
                        throw ex;
                    case PQZStatus.CALC_FAILED_ACTUAL_TIME_DIFFERS_TOO_MUCH:
                        msrPointCalculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
                        throw ex;
                    case PQZStatus.MANY_HOLES_DUE_TO_PROBLEM_WITH_FREQUENCY:
                        Instance.WriteMessageLog(string.Format(
                            "SearchEvent MANY_HOLES_DUE_TO_PROBLEM_WITH_FREQUENCY, CompID: {0}, event confID: {1}, MsrPoint Ch: {2}, MsrPoint Feeder: {3}, startTimeDate: {4}, endTimeDate: {5}, Ex: {6}",
                            comp.CompGuid, exploreEventConfiguration.ConfigID, msrPoint.ChannelID, msrPoint.FeederID,  startTimeDate, endTimeDate, ex), EventLogEntryType.Warning);
                        msrPointCalculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
                        throw ex;
                    case PQZStatus.CALC_FAILED_EVENT_ERROR_IN_DATA_ORDER:
                        Instance.WriteMessageLog(string.Format(
                            "SearchEvent EVENT_ERROR_IN_DATA_ORDER, CompID: {0}, event confID: {1}, MsrPoint Ch: {2}, MsrPoint Feeder: {3}, startTimeDate: {4}, endTimeDate: {5}, Ex: {6}",
                            comp.CompGuid, exploreEventConfiguration.ConfigID, msrPoint.ChannelID, msrPoint.FeederID,  startTimeDate, endTimeDate, ex), EventLogEntryType.Warning);
                        msrPointCalculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
                        throw ex;
                    // For this status, the search may be retried once with pre-detection turned
                    // off.
                    case PQZStatus.CALC_FAILED_DIFFERENT_QUANTITY_WITH_DIFFERENT_AMOUNT_OF_VALUES:
                        Instance.WriteMessageLog(string.Format(
                            "SearchEvent DIFFERENT_QUANTITY_WITH_DIFFERENT_AMOUNT_OF_VALUES, CompID: {0}, event confID: {1}, MsrPoint Ch: {2}, MsrPoint Feeder: {3}, startTimeDate: {4}, endTimeDate: {5}, Ex: {6}",
                            comp.CompGuid, exploreEventConfiguration.ConfigID, msrPoint.ChannelID, msrPoint.FeederID,  startTimeDate, endTimeDate, ex), EventLogEntryType.Warning);
                        msrPointCalculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
                        // The retry needs pre-detection to be available and the summary to be in
                        // use. It is also skipped for rapid voltage change, undervoltage,
                        // overvoltage and interruption events, which rethrow straight away.
                        if (exploreEventConfiguration.IsEventPreDetectionAvailable == true && isNeedToIgnoreSummary == false && exploreEventConfiguration.EventClassType != EventClass.Rapid_Voltage_Change && exploreEventConfiguration.EventClassType != EventClass.Undervoltage && exploreEventConfiguration.EventClassType != EventClass.Overvoltage && exploreEventConfiguration.EventClassType != EventClass.Interruption)
                        {
                            msrPointCalculationEventDetails.IsNeedToInitiateCalculationEvent = true;
                            msrPointCalculationEventDetails.PQEventList.Clear();
                            // Pre-detection is turned off on the shared configuration only for the
                            // retry. It is turned back on after both success and failure.
                            exploreEventConfiguration.IsEventPreDetectionAvailable = false;
                            try
                            {

                                // For the default and Fetch types, the stored details are looked
                                // up again. Otherwise, and for a point not yet in the map, new
                                // details are built. Only the default and Fetch types store them.
                                if ((calcType == 0 || calcType == CalcHistoricalSourceTypeEnum.Fetch) && msrPointToCalculationEventDetailsMap.TryGetValue(msrPoint, out msrPointCalculationEventDetails)) //für der Kanal oder der QE
                                {
                                    EventDetectionEngine.SearchEvent(comp, exploreEventConfiguration, startTimeDate,
                                                                  endTimeDate, isNeedToIgnoreSummary, isNewInTimeCalcRecordExist, ref msrPointCalculationEventDetails);
                                    msrPointToCalculationEventDetailsMap[msrPoint] = msrPointCalculationEventDetails;
                                }
                                else
                                {
                                    msrPointCalculationEventDetails = new CalculationEventDetails(exploreEventConfiguration.SubEngineType, exploreEventConfiguration.EventClassType, msrPoint.ChannelID, msrPoint.SourceID, msrPoint.FeederID, msrPoint.NetworkID);
                                    EventDetectionEngine.SearchEvent(comp, exploreEventConfiguration, startTimeDate,
                                                                  endTimeDate, isNeedToIgnoreSummary, isNewInTimeCalcRecordExist, ref msrPointCalculationEventDetails);

                                    if (calcType == 0 || calcType == CalcHistoricalSourceTypeEnum.Fetch)
                                    {
                                        msrPointToCalculationEventDetailsMap.Add(msrPoint, msrPointCalculationEventDetails);
                                    }
                                }

                                // After a successful retry, the events move into the caller's list
                                // as on the normal path. searchEventsStatus is not set to OK on
                                // this path.
                                exploreEventConfiguration.IsEventPreDetectionAvailable = true;
                                eventList.AddRange(new List<EventBase>(msrPointCalculationEventDetails.PQEventList));
                                msrPointCalculationEventDetails.IsNeedToInitiateCalculationEvent = true;
                                msrPointCalculationEventDetails.PQEventList.Clear(); 
                            }
                            catch (Exception exLoadingSummary)
                            {
                                Instance.WriteMessageLog(string.Format("SearchEvent loadingSummaryEx, CompID: {0}, event confID: {1}, MsrPoint Ch: {2}, MsrPoint Feeder: {3}, startTimeDate: {4}, endTimeDate: {5}, Ex: {6}",
                            comp.CompGuid, exploreEventConfiguration.ConfigID, msrPoint.ChannelID, msrPoint.FeederID, startTimeDate, endTimeDate, exLoadingSummary), EventLogEntryType.Warning);
                                // If the retry fails, the retry's exception is logged,
                                // pre-detection is turned back on, the details are cleared, and
                                // the first ErrorException is rethrown, not the retry's.
                                exploreEventConfiguration.IsEventPreDetectionAvailable = true;
                                msrPointCalculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
                                throw ex;
                            }
                        }
                        else
                        {
                            throw ex;
                        }
                        // Reached only after a successful retry, so the method then returns
                        // normally.
                        break;
                    default:
                        Instance.WriteMessageLog(string.Format(
                            "SearchEvent, CompID: {0}, event confID: {1}, MsrPoint Ch: {2}, MsrPoint Feeder: {3}, startTimeDate: {4}, endTimeDate: {5}, Ex: {6}",
                            comp.CompGuid, exploreEventConfiguration.ConfigID, msrPoint.ChannelID, msrPoint.FeederID, startTimeDate, endTimeDate, ex), EventLogEntryType.Warning);
                        msrPointCalculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
                        throw ex;
                }

            }
            catch (Exception ex)
            {
                // Any other exception is logged and swallowed. The caller sees no failure, and
                // searchEventsStatus keeps its incoming value.
                Instance.WriteMessageLog(string.Format("SearchEvent , CompID: {0}, event confID: {1}, MsrPoint Ch: {2}, MsrPoint Feeder: {3}, startTimeDate: {4}, endTimeDate: {5}, Ex: {6}",
                            comp.CompGuid, exploreEventConfiguration.ConfigID, msrPoint.ChannelID, msrPoint.FeederID, startTimeDate, endTimeDate, ex), EventLogEntryType.Warning);
                // Clears the not-sequence fields so the next calculation for this point does not
                // continue from the failed state.
                msrPointCalculationEventDetails.ClearFieldsBetweenNotSequenceCalc();
            }
        }
    }
}

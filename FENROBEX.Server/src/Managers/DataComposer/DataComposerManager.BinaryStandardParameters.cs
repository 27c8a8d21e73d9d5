/*
 * Computes binary standard parameters for a requested time range and delivers them through the
 * data composer. GetDataObjectList asks the math processor utilities to split the range into data
 * objects. HandleBinaryStandardParametersAsync runs each object through a MathProcessor on a
 * chosen task scheduler and tracks, per parameter, the time gap since that parameter last
 * appeared. AggregateAndSyncDataForBinaryParameters extracts value and time lists, reshapes
 * half-cycle timings, and hands them to the composer; the composer then closes partial sync data,
 * pads with zeros and writes the final container. The remaining helpers estimate point counts from
 * a sync interval or calculation base, build parameters from DB data, and check that a request's
 * sync intervals and calculation bases are consistent.
 */
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Common.Scheduler;
using FENROBEX.Server.Components;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEX.Service.FENROBEXService
    {
        #region private methods

        /// <summary>
        /// Calculates requested number of points to return in response time line (according
        /// to requested sync interval)
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="duration"> time of request( endTime - startTime )</param>
        /// <param name="wishNumOfPoints"> whished number of points (if defined by requester)</param>
        /// <returns></returns>
        private long GetRequestedNumOfPointsInResponseTimeLine(FENROBEX.Data.Measurements.MeasurementParameterBase parameter, long duration, int wishNumOfPoints, int numOfParameters)
        {
            long requestedNumerOfRecordPoints;
            // A non-zero wished count wins over both interval paths, but it is still multiplied by
            // the parameter count at the end.
            if (wishNumOfPoints != 0)
            {
                //Calculate NumOfpoint if client ask for it.
                requestedNumerOfRecordPoints = wishNumOfPoints;
            }
            else
            {

                // For a synchronized interval the count is the duration divided by the interval
                // converted to nanoseconds. For example, a 10 s interval gives 1e10 ns, so a 60e9
                // ns duration yields 6 points.
                if (parameter.SyncInterval.SyncIntervalEnum != FENROBEX.Data.Measurements.Enums.IntervalSynchronized.ISN)
                {
                    //for sync intervals
                    double heuristicForOverHead = parameter.SyncInterval.TimeIntervalInSec;
                    double timeIntervalInNs = heuristicForOverHead * 1000000000;
                    requestedNumerOfRecordPoints = (int)(duration / timeIntervalInNs);

                }
                else //calculation base
                {
                    double timeIntervalInNs;
                    // Unsynchronized (ISN) parameters fall back to their calculation base. It may
                    // be replaced just below before its duration is looked up.
                    FENROBEX.Data.Measurements.Enums.CalculationBase calcBase = parameter.CalcultionBase;
                    // Only standard measurement parameters are checked for the substitution; other
                    // parameter types keep the BCYC base.
                    if (calcBase == FENROBEX.Data.Measurements.Enums.CalculationBase.BCYC)
                    {
                        FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter measurementParameter = parameter as FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter;
                        if (measurementParameter != null)
                        {
                            if (measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.I_Rms_1_2 ||
                                measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.U_Rms_1_2 ||
                                measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.U_DC_1_2)
                            {
                                // The half-cycle RMS and DC groups are counted at the B1024SPC
                                // interval instead of the BCYC interval.
                                calcBase = FENROBEX.Data.Measurements.Enums.CalculationBase.B1024SPC;
                            }
                        }
                    }

                    // Profile_Time_Format has no case in GetDurationFromCalcBase, so it is
                    // resolved here instead of reaching the long.MinValue default.
                    if (calcBase != FENROBEX.Data.Measurements.Enums.CalculationBase.Profile_Time_Format)
                    {
                        timeIntervalInNs = GetDurationFromCalcBase(calcBase);
                    }
                    else
                    {
                        //workaround- this calc base has no duration.
                        if (parameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.Natural_Wave ||
                            parameter.Quantity == FENROBEX.Data.Measurements.Enums.QuantityEnum.Profile)
                        {
                            // Both quantity branches currently assign the same 20,000,000 ns
                            // interval as BCYC.
                            timeIntervalInNs = 20000000;
                        }
                        else
                        {
                            timeIntervalInNs = 20000000;
                        }
                    }

                    // Example: a U_Rms_1_2 parameter under BCYC is counted at B1024SPC (19531 ns),
                    // so a 1e9 ns duration gives 51200 points. For a base that hits the default
                    // case, the divisor is long.MinValue and any positive duration truncates to 0.
                    requestedNumerOfRecordPoints = (long)(duration / timeIntervalInNs);

                }
            }
            // The per-parameter count is scaled by the number of parameters, e.g. 6 points × 3
            // parameters returns 18.
            return (long)(requestedNumerOfRecordPoints * numOfParameters);
        }

        /// <summary>
        /// get the duration of time BASED on Calcbase - As determend in the 100-004-6
        /// </summary>
        /// <param name="calcBase"></param>
        /// <returns></returns>
        private static long GetDurationFromCalcBase(FENROBEX.Data.Measurements.Enums.CalculationBase calcBase)
        {
            long timeIntervalInNs; ;
            // Maps each calculation base to its interval length in nanoseconds. The
            // sample-per-cycle bases start at 1,250,000 ns for B16SPC and halve with each
            // doubling. The fractional halves are truncated, giving 39062 for B512SPC and 19531
            // for B1024SPC. Leading zeros in these literals do not change their value, because C#
            // integer literals are always decimal.
            switch (calcBase)
            {
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B1DAY: //1 day in nsec is 
                    timeIntervalInNs = 86400000000000; //1day = 86400 sec
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B2HOUR: //2 Hour in nsec is 
                    timeIntervalInNs = 7200000000000;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B1HOUR: //Hour in nsec is 
                    timeIntervalInNs = 3600000000000;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B30MIN: //Half hour 30min in nsec is  
                    timeIntervalInNs = 1800000000000;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B15MIN: //.25 Hour in nsec is  
                    timeIntervalInNs = 900000000000;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B10MIN:
                    timeIntervalInNs = 600000000000;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B5MIN: //.083 Hour in nsec is  
                    timeIntervalInNs = 300000000000;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B1MIN:
                    timeIntervalInNs = 60000000000;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B10SEC:
                    timeIntervalInNs = 10000000000;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B3SEC: //.05 min in nsec is
                    timeIntervalInNs = 3000000000;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B200MS: //200 ms in nsec is  
                    timeIntervalInNs = 0200000000;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.BCYC:
                    timeIntervalInNs = 0020000000 * 1; //20000000;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.BHCYC:
                    timeIntervalInNs = 0010000000 * 1; //10000000;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B16SPC:
                    timeIntervalInNs = 0001250000;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B32SPC:
                    timeIntervalInNs = 0000625000; //1250000/2
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B64SPC:
                    timeIntervalInNs = 312500;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B128SPC:
                    timeIntervalInNs = 156250;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B256SPC:
                    timeIntervalInNs = 78125;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B512SPC:
                    timeIntervalInNs = 39062;
                    break;
                case FENROBEX.Data.Measurements.Enums.CalculationBase.B1024SPC:
                    timeIntervalInNs = 19531;
                    break;
                // Any base without a case returns long.MinValue as a sentinel. The caller divides
                // by it without checking, so the resulting point count collapses to zero.
                default:
                    return long.MinValue;
            }
            return timeIntervalInNs;
        }

        /// <summary>
        /// Builds the parameters that are taken from DB data.
        /// </summary>
        /// <param name="parametersComposer">Parameter composed that holds all parameters to compose</param>
        /// <param name="localComp">Local Component with db data and dynamic-calculations</param>
        /// <param name="requestedStartTime">requested start time</param>
        /// <param name="requestedEndTime">requested endtime</param>
        /// <param name="parmatersContainer">requested protocol object that returns with parameters containers</param>
        private void HandleParametersToBuildFromDBData(ParametersComposer.FromDBParameterComposer parametersComposer, FENROBEXLocalComponent localComp, long requestedStartTime, long requestedEndTime, ref FENROBEX.Data.Measurements.MeasurementParameterAndValuesContainer parmatersContainer)
        {
            // Each needed parameter is passed with no data, time or channel maps, the gap flag
            // false and the last-chunk flag true. This is unlike the per-chunk calls in
            // AggregateAndSyncDataForBinaryParameters, which pass computed lists.
            foreach (FENROBEX.Data.Measurements.MeasurementParameterBase parameterFromDB in parametersComposer.GetNeededParametersFromDBList())
            {
                parametersComposer.BuildParametersForOneRootParameter(
                    parameterFromDB,
                    null,
                    null,
                    null,
                    false,
                    true,
                    null,
                    null,
                    null,
                    false);
            }
            // Partial sync data must be closed before the final results are written into the
            // container; the binary path follows the same order.
            parametersComposer.ClosePartialSyncData();
            parametersComposer.InitFinalResultsInParameterContainer(ref parmatersContainer, localComp, requestedStartTime, requestedEndTime);
        }

        /// <summary>
        /// Gets the data and time lists of a parameter taken from DB data.
        /// </summary>
        /// <param name="param_calc_data"></param>
        /// <param name="dataList"></param>
        /// <param name="startTimeList"></param>
        /// <param name="endTimeList"></param>
        private void GetDataAndTimeListFromDBData(FENROBEX.Data.Measurements.ParameterDataAndTimeRange<float> param_calc_data, out List<double> dataList, out List<long> startTimeList, out List<long> endTimeList)
        {
            // The float historical values are widened to double one by one. The start and end time
            // lists are passed through as the container returns them.
            dataList = new List<double>();
            for (int j = 0; j < param_calc_data.HistoricalDataList.Count; j++)
            {
                dataList.Add((double)param_calc_data.HistoricalDataList[j]);
            }
            startTimeList = param_calc_data.StartTimeList;
            endTimeList = param_calc_data.EndTimeList;
        }

        #endregion

        #region Composer

        /// <summary>
        /// Manage the handling for the request of calculated parameters.
        /// </summary>
        /// <param name="stratTimeRequest"></param>
        /// <param name="endTimeRequest"></param>
        /// <param name="requestRecord"></param>
        private async Task HandleBinaryStandardParametersAsync(ParametersComposer.BinaryParameterComposer binaryComposer, long stratTimeRequest,
            long endTimeRequest, FENROBEX.Data.RecordsContainer.Records.GetBaseDataRecord requestRecord, FENROBEXLocalComponent localComp,
            bool doUseHistoricalScheduler, FENROBEX.Data.Measurements.MeasurementParameterAndValuesContainer parmatersContainer, RequestProgress.RequestDataProgress dataProgress)
        {

            // With no base parameters the method returns before any finalisation, so the container
            // is left untouched by this path.
            if (binaryComposer.BaseParameters.Count == 0)
            {
                return;
            }
            FENROBEX.Data.Measurements.SyncInterval sync = null;
            // The sync interval of the first requested parameter stands for the whole request. It
            // stays null when the request carries no parameters, and GetDataObjectList then only
            // uses a wished point count.
            if (requestRecord.Parameters != null && requestRecord.Parameters.Count > 0)
            {
                sync = requestRecord.Parameters.First().SyncInterval;
            }
            List<MathProcessor.MathProcessorDataObject> dataObjectList = GetDataObjectList(localComp, stratTimeRequest, endTimeRequest,
                requestRecord.WhishedPoints, binaryComposer.PossibleNotToCalcParameters200ms, binaryComposer.BaseParameters, true, sync);
            // GetDataObjectList returns null when no matching data exists. Replacing it with an
            // empty list lets the finalisation steps below still run and produce padded results.
            if (dataObjectList == null)
            {
                dataObjectList = new List<MathProcessor.MathProcessorDataObject>();
            }
            TaskScheduler taskScheduler;

            // Historical requests and live composer requests run their calculations on separate
            // scheduler instances.
            if (doUseHistoricalScheduler)
            {
                taskScheduler = Common.Scheduler.PQTaskScheduler.HistoricalDataMathProcessorCalculateInstance;
            }
            else
            {
                taskScheduler = Common.Scheduler.PQTaskScheduler.DataComposerMathProcessorCalculateInstance;
            }
            MathProcessor.MathProcessor mp = new MathProcessor.MathProcessor(taskScheduler,
                    true, true);
            bool isLastDataObject = false;
            Dictionary<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter, long> msrPrmToLastOccuranceMap =
                new Dictionary<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter, long>();
            // Each processed data object adds an equal share of 100 to the progress. With zero
            // objects the division gives infinity, but the loop body never runs.
            double recordProgress = 100d / dataObjectList.Count;
            for (int i = 0; i < dataObjectList.Count; i++)
            {
                MathProcessor.MathProcessorDataObject dataObject = dataObjectList[i];
                // An object is skipped entirely when it has nothing to calculate and no tolerance
                // parameters are requested.
                if (dataObject.RequestedCalculations.Count != 0 || binaryComposer.ToleranceParameters.Count != 0)
                {
                    try
                    {
                        Tuple<bool, List<Dictionary<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter, MathProcessor.ComputedSignals.IComputedSignal>>> itemTuple =
                        await mp.CalculateParametersAsync(dataObject).ConfigureAwait(false);
                        var calculateParameters = itemTuple.Item2;
                        // An empty first result dictionary means nothing was computed for this
                        // object. It is skipped without advancing progress.
                        if (calculateParameters.Count != 0 && calculateParameters[0].Count == 0)
                        {
                            continue;
                        }
                        List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter> msrPrmsList = new List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>();
                        if (calculateParameters.Count != 0)
                        {
                            msrPrmsList = calculateParameters[0].Keys.ToList();
                        }
                        // The first tuple element reports the calculation-base state. It is used
                        // as the initial gap flag for a parameter's first appearance and is also
                        // forwarded as the critical-reset flag.
                        bool isCalcBaseRequested = itemTuple.Item1;
                        Dictionary<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter, Tuple<bool, long>> msrPrmToIsGapMap = new Dictionary<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter, Tuple<bool, long>>();
                        List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter> measurementToProcess = new List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>();
                        measurementToProcess.AddRange(msrPrmsList);
                        for (int j = 0; j < measurementToProcess.Count; j++)
                        {
                            long lastTimeOccured;
                            // On a parameter's first appearance, its last occurrence is set to
                            // this object's end time and its gap duration to 0.
                            if (!msrPrmToLastOccuranceMap.TryGetValue(measurementToProcess[j], out lastTimeOccured))
                            {
                                msrPrmToLastOccuranceMap.Add(msrPrmsList[j], dataObject.RawData.EndTime.TicksTelroLor);
                                msrPrmToIsGapMap.Add(msrPrmsList[j], new Tuple<bool, long>(itemTuple.Item1, 0));
                            }
                            else
                            {
                                // On later appearances the gap is the absolute distance between
                                // the previous end and this object's start, in TicksTelroLor
                                // units. Above 1000 the parameter is marked as gapped with that
                                // duration; otherwise it is marked contiguous.
                                long duration = Math.Abs(lastTimeOccured - dataObject.RawData.StartTime.TicksTelroLor);
                                if (duration > 1000)
                                {
                                    msrPrmToIsGapMap[measurementToProcess[j]] = new Tuple<bool, long>(true, duration);
                                }
                                else
                                {
                                    msrPrmToIsGapMap[measurementToProcess[j]] = new Tuple<bool, long>(false, 0);
                                }
                                msrPrmToLastOccuranceMap[measurementToProcess[j]] = dataObject.RawData.EndTime.TicksTelroLor;
                            }
                        }
                        // The last-chunk flag is set only when the final index reaches this point.
                        // A final object skipped above never passes it on.
                        if (i == dataObjectList.Count - 1)
                        {
                            isLastDataObject = true;
                        }
                        if (msrPrmToIsGapMap.Count > 0)
                        {
                            // The first-chunk flag is tied to index 0, not to the first object
                            // actually processed.
                            AggregateAndSyncDataForBinaryParameters(binaryComposer, msrPrmToIsGapMap, calculateParameters, isLastDataObject,
                                i == 0, dataObject.ChannelsConfigurations, dataObject.NetFeedToChannels, dataObject.FeederToNetwork, binaryComposer.IsSpectrumRequest, isCalcBaseRequested);
                        }
                    }
                    catch
                    {//protect mathprocessor exceptions to not stop the daw
                        // A failing calculation skips only this object and does not advance
                        // progress.
                        continue;
                    }
                    dataProgress.Progress = dataProgress.Progress + recordProgress;
                }
            }
            // Finalisation order matters: partial sync data is closed, missing points are padded
            // with zeros, and only then are results written into the container for the requested
            // range.
            binaryComposer.ClosePartialSyncData();
            binaryComposer.PadParametersWithZeros();
            binaryComposer.InitFinalResultsInParameterContainer(ref parmatersContainer, localComp, stratTimeRequest, endTimeRequest);
        }

        /// <summary>
        /// Feeds one data object's computed signals into the binary composer, parameter by
        /// parameter, using the gap flags computed by the caller. A parameter that throws is
        /// skipped without affecting the others.
        /// </summary>
        private void AggregateAndSyncDataForBinaryParameters(ParametersComposer.BinaryParameterComposer binaryComposer,
            Dictionary<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter, Tuple<bool, long>> msrPrmToIsGapMap,
            List<Dictionary<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter, MathProcessor.ComputedSignals.IComputedSignal>> calculateParameters, bool isLastDataObject, bool isFirstDataObject,
            Dictionary<Tuple<uint, Guid>, MathProcessor.Data.ConfigurationsOfChannel> channelsConfigs,
            Dictionary<MathProcessor.Data.SignalIdentifier, Tuple<uint, Guid>> electricalToChannels,
            Dictionary<uint, uint> feederToNetwork, bool isSpectrum, bool isCriticalResetInMathProcessor)
        {
            foreach (var item in msrPrmToIsGapMap)
            {
                try
                {

                    //Handle each parameter of data object.
                    FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter measurementParameter = item.Key;

                    List<long> startTimeList, endTimeList;
                    List<FENROBEX.Data.Common.Values.BaseValue> dataList;

                    // Parameters in these groups are read with the phasor extractor; all others
                    // use the plain value/time extractor.
                    if (measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.PLL_Angle_45 ||
                        measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.Symmetric_Component_48 ||
                        measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.Voltage_16 ||
                        measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.Single_Voltage_25 ||
                        measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.Single_Current_22 ||
                        measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.Voltage_TI_124 ||
                        measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.Current_TI_127 ||
                        measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.Voltage_INH_128 ||
                        measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.Current_INH_116 ||
                        measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.Voltage_Digits_123 ||
                        measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.Current_Digits_120 ||
                        measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.Power_Value_19)
                    {
                        MathProcessor.Utils.GetDataAndTimeFromComputedSignalUtility.GetPhasorDataAndTimeList(calculateParameters,
                            measurementParameter, out startTimeList, out endTimeList, out dataList);
                    }
                    else
                    {
                        MathProcessor.Utils.GetDataAndTimeFromComputedSignalUtility.GetDataAndTimeList(calculateParameters,
                            measurementParameter, out startTimeList, out endTimeList, out dataList);
                    }
                    // Half-cycle parameters, except the V_AN_32 group, get their time lists
                    // reshaped before composing.
                    if (item.Key.CalcultionBase == FENROBEX.Data.Measurements.Enums.CalculationBase.BHCYC
                        && item.Key.Group != FENROBEX.Data.Measurements.Enums.Group.V_AN_32)
                    {
                        // A single half-cycle value in a middle chunk is not composed at all,
                        // since the reshaping below needs at least two points.
                        if (!isLastDataObject && dataList.Count == 1)
                        {
                            continue;
                        }
                        else///last and >1 or mid and >2
                        {
                            Tuple<bool, long> tupleIsGap;
                            // This lookup returns the same tuple as item.Value, which carries the
                            // gap flag and duration used by the frequency case.
                            msrPrmToIsGapMap.TryGetValue(item.Key, out tupleIsGap);
                            AjustTimesOfHalfCycleParameters(item.Key.Group, isFirstDataObject, tupleIsGap, ref startTimeList, ref endTimeList, ref dataList);
                        }
                    }
                    // The gap flag from the caller's map and the last-chunk flag let the composer
                    // decide how to join this chunk to the previous data.
                    binaryComposer.BuildParametersForOneRootParameter(measurementParameter, dataList, startTimeList, endTimeList, item.Value.Item1,
                        isLastDataObject, channelsConfigs, electricalToChannels, feederToNetwork, isCriticalResetInMathProcessor);
                }
                catch
                {
                    continue;
                }
            }
            // Padding and the all-harmonics selection run after every data object, not only the
            // last.
            binaryComposer.PadParametersWithZeros();
            binaryComposer.UpdateCollectionsWithFinalChoiseForAllHarmonicCase();
        }


        /// <summary>
        /// Reshapes half-cycle time and value lists in place through ref parameters. Frequency and
        /// non-frequency groups are handled differently, and the first chunk is treated differently
        /// from later chunks. Lists with one value or fewer are left unchanged.
        /// </summary>
        private static void AjustTimesOfHalfCycleParameters(FENROBEX.Data.Measurements.Enums.Group group, bool isFirstDataObject, Tuple<bool, long> isGapAndDuration,  ref List<long> startTimeList, ref List<long> endTimeList, ref List<FENROBEX.Data.Common.Values.BaseValue> dataList)
        {
            //Diff between first and follow data objects(other than first)
            if (group != FENROBEX.Data.Measurements.Enums.Group.Freq_3)
            {
                //for number of points in graph(v_rms_1_2_1) other than F. drop first point always
                if (isFirstDataObject)
                {
                    // In the first chunk the first value is split into two entries. For example,
                    // start [s0,s1,s2], end [e0,e1,e2] and data [d0,d1,d2] become start
                    // [s0,s1,e0,e1], end [s1,e0,e1,e2] and data [d0,d0,d1,d2].
                    if (dataList.Count > 1)
                    {
                        List<long> newStartTimeList = new List<long>();
                        List<long> newEndTimeList = new List<long>();
                        List<FENROBEX.Data.Common.Values.BaseValue> newDataList = new List<FENROBEX.Data.Common.Values.BaseValue>();
                        newStartTimeList.Add(startTimeList[0]);
                        newEndTimeList.Add(startTimeList[1]);
                        newStartTimeList.Add(startTimeList[1]);
                        newEndTimeList.Add(endTimeList[0]);
                        newDataList.Add(dataList[0]);
                        newDataList.Add(dataList[0]);
                        // Every later point starts at the previous point's end, so the intervals
                        // are contiguous.
                        for (int i = 1; i < endTimeList.Count; i++)
                        {
                            long value = endTimeList[i - 1];
                            newStartTimeList.Add(value);
                            newEndTimeList.Add(endTimeList[i]);
                            newDataList.Add(dataList[i]);
                        }
                        startTimeList = newStartTimeList;
                        endTimeList = newEndTimeList;
                        dataList = newDataList;
                    }
                }
                else//for start chunk , drop first point always
                {
                    // In later chunks only the start times change; each start moves to the next
                    // point's start. For example, start [s0,s1,s2] with end [e0,e1,e2] becomes
                    // start [s1,s2,e1], while ends and values stay the same.
                    if (dataList.Count > 1)
                    {
                        List<long> newStartTimeList = new List<long>();
                        for (int i = 0; i < startTimeList.Count - 1; i++)
                        {
                            long value = startTimeList[i + 1]; ;
                            newStartTimeList.Add(value);
                        }
                        newStartTimeList.Add(endTimeList[startTimeList.Count - 2]);
                        startTimeList = newStartTimeList;
                    }
                }
            }
            else//frequency
            {
                // For frequency every start after the first becomes the previous end. For example,
                // start [s0,s1,s2] and end [e0,e1,e2] become start [s0,e0,e1] with the ends
                // unchanged.
                if (dataList.Count > 1)
                {
                    List<long> newStartTimeList = new List<long>();
                    List<long> newEndTimeList = new List<long>();
                    List<FENROBEX.Data.Common.Values.BaseValue> newDataList = new List<FENROBEX.Data.Common.Values.BaseValue>();
                    newStartTimeList.Add(startTimeList[0]);
                    newEndTimeList.Add(endTimeList[0]);
                    newDataList.Add(dataList[0]);
                    for (int i = 1; i < endTimeList.Count; i++)
                    {
                        long value = endTimeList[i - 1];
                        newStartTimeList.Add(value);
                        newEndTimeList.Add(endTimeList[i]);
                        newDataList.Add(dataList[i]);
                    }
                    // A gap counts only when it was flagged and its duration exceeds
                    // MathProcessor.MIN_DURATION_FOR_GAP.
                    bool isGapTimebetweenObjects = (isGapAndDuration.Item1 && isGapAndDuration.Item2 > MathProcessor.MathProcessor.MIN_DURATION_FOR_GAP);
                    // In a later chunk without a gap, the first 512 entries of each list are
                    // removed. With fewer than 512 entries RemoveRange throws, and the caller's
                    // catch skips this parameter for this object.
                    if (!isFirstDataObject && !isGapTimebetweenObjects)
                    {
                        //drop the previous values so that there is no repetition (drops only in f)
                        newStartTimeList.RemoveRange(0, 512);
                        newEndTimeList.RemoveRange(0, 512);
                        newDataList.RemoveRange(0, 512);
                    }
                    startTimeList = newStartTimeList;
                    endTimeList = newEndTimeList;
                    dataList = newDataList;
                }
            }
        }

        private List<MathProcessor.MathProcessorDataObject> GetDataObjectList(FENROBEXLocalComponent localComp, long startTime, long endTime,
            int whishedNumOfPoints, Dictionary<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter, bool> posibleNotToCalculateParameters,
            List<FENROBEX.Data.Measurements.MeasurementParameterBase> standardParameters, bool calculateBinary, FENROBEX.Data.Measurements.SyncInterval syncInterval)
        {

            List<MathProcessor.MathProcessorDataObject> dataObjectList = null;
            try
            {
                bool calculateHalfCycleParametersInWaveform = false;
                // Ranges shorter than the threshold force half-cycle parameters to be calculated
                // in the waveform.
                if ((endTime - startTime) < this.THRESHOLD_TO_FORCE_CALCULATE_HALF_CYCLE_PARAMETERS_WAVEFORM)
                {
                    calculateHalfCycleParametersInWaveform = true;
                }
                int reuqestedNumOfPoints = 0;
                // The requested point count is the wished count if non-zero. Otherwise it is the
                // duration in seconds divided by the sync interval in seconds, e.g. 60 s over a 10
                // s interval gives 6. It stays 0 for ISN, a null interval or a zero duration.
                if (whishedNumOfPoints != 0)
                {
                    reuqestedNumOfPoints = whishedNumOfPoints;
                }
                else if (syncInterval != null)
                {
                    if (syncInterval.SyncIntervalEnum != FENROBEX.Data.Measurements.Enums.IntervalSynchronized.ISN)
                    {
                        double heuristicForOverHead = syncInterval.TimeIntervalInSec;
                        PQZTimeSpan duration = new PQZTimeSpan(endTime - startTime);
                        double timeDurationDouble = duration.TotalSeconds;
                        if (timeDurationDouble != 0)
                        {
                            reuqestedNumOfPoints = (int)(timeDurationDouble / heuristicForOverHead);
                        }
                    }
                }

                List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter> standarMeausurementParameters = new List<FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter>();
                foreach (FENROBEX.Data.Measurements.MeasurementParameterBase item in standardParameters)
                {
                    // The "as" cast puts a null entry in the list for any parameter that is not a
                    // standard measurement parameter.
                    standarMeausurementParameters.Add(item as FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter);
                }

                dataObjectList =
                  MathProcessor.Utils.DataObjectBuilderUtils.BuildMathProcessorDataObjects
                  (startTime, endTime, standarMeausurementParameters, localComp, reuqestedNumOfPoints, calculateBinary, false,
                  calculateHalfCycleParametersInWaveform, posibleNotToCalculateParameters, true, true, true, false);
                return dataObjectList;
            }
            catch (FENROBEX.Data.Exceptions.ErrorException e)
            {
                // No matching data is not treated as an error. The method returns null here,
                // because the assignment above never completed.
                if (e.ErrorStatus == FENROBEX.Data.Common.PQZStatus.ERR_NO_MATCHING_DATA)
                {
                    return dataObjectList;
                }
                // Any other ErrorException keeps its status. The catch below handles only other
                // exception types and turns them into ERR_INTERN_SERVER with an empty message.
                throw;
            }
            catch (Exception)
            {
                throw new FENROBEX.Data.Exceptions.ErrorException(FENROBEX.Data.Common.PQZStatus.ERR_INTERN_SERVER, "");
            }
        }

        /// <summary>
        /// Check that the requested parameters are syncronized
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private bool CheckRequestParametersSync(List<FENROBEX.Data.Measurements.MeasurementParameterBase> parameters)
        {
            // First() throws on an empty list. The check passes only when every parameter's sync
            // interval equals the first one's under Equals.
            FENROBEX.Data.Measurements.SyncInterval syncInterval = parameters.First().SyncInterval;
            foreach (FENROBEX.Data.Measurements.MeasurementParameterBase item in parameters)
            {
                if (!item.SyncInterval.Equals(syncInterval))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A- if the sync is IN then all parameters should have the same calcBase
        /// B- Also check if Group contain mathprocessor include groups and above mentioned validations so prevent them to mix!!!
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private bool CheckCalcBaseInRequestParametersWithSyncIN(List<FENROBEX.Data.Measurements.MeasurementParameterBase> parameters)
        {
            // An empty list passes. Otherwise the first parameter's calculation base becomes the
            // one every other parameter must match.
            if (parameters.Count == 0)
            {
                return true;
            }
            FENROBEX.Data.Measurements.Enums.CalculationBase calcBase = parameters.First().CalcultionBase;
            bool mathProcessorRequested = false;
            bool otherParameterRequested = false;
            // Under BCYC, the half-cycle RMS groups are processed by the math processor
            // while the others are not, so the two kinds may not be mixed in one request.
            if (calcBase == FENROBEX.Data.Measurements.Enums.CalculationBase.BCYC)
            {
                // Each parameter must share the BCYC base. A parameter that is not a standard
                // measurement parameter counts as an "other" parameter.
                foreach (FENROBEX.Data.Measurements.MeasurementParameterBase item in parameters)
                {
                    if (!item.CalcultionBase.Equals(calcBase))
                    {
                        return false;
                    }
                    FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter measurementParameter = item as FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter;
                    if (measurementParameter == null)
                    {
                        otherParameterRequested = true;
                    }
                    else if (measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.I_Rms_1_2 ||
                        measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.U_Rms_1_2 ||
                        measurementParameter.Group == FENROBEX.Data.Measurements.Enums.Group.U_DC_1_2)
                    {
                        mathProcessorRequested = true;
                    }
                    else
                    {
                        otherParameterRequested = true;
                    }

                }
                if (mathProcessorRequested && otherParameterRequested)
                {
                    return false;
                }
            }
            else
            {
                // For any base other than BCYC, only equality of the calculation bases is checked;
                // groups may mix.
                foreach (FENROBEX.Data.Measurements.MeasurementParameterBase item in parameters)
                {
                    if (!item.CalcultionBase.Equals(calcBase))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion
    }
}

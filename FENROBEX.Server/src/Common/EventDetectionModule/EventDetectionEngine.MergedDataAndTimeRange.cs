/*
 * Loads measurement history for event detection, merges it with history kept from earlier windows,
 * and tracks oscillation extrema. The GetDataAndTimeRange overloads shown here each fetch a time
 * window from the data composer and block until it returns. They turn every value into a float,
 * using NaN for missing data, and pair it with start and end ticks. The quantity-set overload
 * shares one pair of time lists across all quantities. The merge methods compare the last end time
 * of the old data with the window bounds, then either load fresh data, load only the part past the
 * old data, or drop old samples before the window start. SearchExtermum and SetMinValInWindow
 * update an OscillationDetailsInfo in place, one sample per call.
 */
using FENROBEX.CommonUI;
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.G4.Json;
using FENROBEX.PQZIP;
using FENROBEX.PQZxml;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData;
using FENROBEX.Server.Common.EventDetectionModule.EventConfigData.Oscillation;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.DataComposer;
using FENROBEX.Server.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    public partial class EventDetectionEngine
    {
        /// <summary>
        /// Feeds one sample into a peak/trough tracker that alternates between looking for a
        /// maximum and a minimum. While the sample keeps moving the current extremum further, it
        /// only replaces it. Once the sample has retreated from it by at least limitVal, the
        /// extremum is stored as a point and the search flips direction. Example with an absolute
        /// reference, SearchMax, CurExtermumVal 10, limit 2: a sample of 7 gives diff 3 ≥ 2, so
        /// Max(10) is stored, the search becomes SearchMin and 7 becomes the new running extremum.
        /// A NaN sample fails every comparison and changes nothing.
        /// </summary>
        private static void SearchExtermum(float limitVal, float val, long curSampleTime, ReferenceTypeEnum refType, OscillationDetailsInfo oscillationDetailsInfo)
        {
            EventConfigData.Oscillation.ExtermumEnum curExtermumPoint;
            float diffFromLastExtermum = 0, lastExtermumVal = 0;
            ExtermumSearchEnum curExtermumSearchType = oscillationDetailsInfo.ExtermumSearchType;
            if (curExtermumSearchType == ExtermumSearchEnum.SearchMax)
            {
                curExtermumPoint = EventConfigData.Oscillation.ExtermumEnum.Max;
                if (oscillationDetailsInfo.CurExtermumVal < val)
                {
                    oscillationDetailsInfo.CurExtermumVal = val;
                    oscillationDetailsInfo.CurExtermumTime = curSampleTime;
                }
                else
                {
                    // In the max search the reference for a percentage is the new sample itself,
                    // while the min branch below uses the stored extremum.
                    diffFromLastExtermum = oscillationDetailsInfo.CurExtermumVal - val;
                    lastExtermumVal = val;
                }
            }
            else
            {
                curExtermumPoint = EventConfigData.Oscillation.ExtermumEnum.Min;
                if (oscillationDetailsInfo.CurExtermumVal > val)
                {
                    oscillationDetailsInfo.CurExtermumVal = val;
                    oscillationDetailsInfo.CurExtermumTime = curSampleTime;
                }
                else
                {
                    diffFromLastExtermum = val - oscillationDetailsInfo.CurExtermumVal;
                    lastExtermumVal = oscillationDetailsInfo.CurExtermumVal;
                }
            }

            // Zero covers a sample equal to the extremum. Negative values cannot arise because the
            // branches above order the subtraction.
            if (0 < diffFromLastExtermum)
            {
                bool isOutOfBounds = false;
                float conditionValueToCompare = 0F;
                if (refType == ReferenceTypeEnum.PercentOfCurrentValue)
                {
                    // Relative retreat in percent. With a max of 10 and a sample of 7 this is
                    // |3/7|·100 ≈ 42.9. The division is in float, so a zero reference gives
                    // infinity instead of an exception.
                    conditionValueToCompare = (Math.Abs(diffFromLastExtermum / lastExtermumVal) * 100F);
                }
                else
                {
                    conditionValueToCompare = diffFromLastExtermum;
                }
                // The retreat is checked against limitVal with a bigger-or-equal test, so reaching
                // the limit exactly counts.
                EvaluateOperatorResult(DeviationEqualityEnum.BiggerOrEqual, conditionValueToCompare, limitVal, ref isOutOfBounds);
                if (isOutOfBounds)
                {
                    var curExtermumPointInfo = new EventConfigData.Oscillation.ExtermumPointInfo(oscillationDetailsInfo.CurExtermumTime, oscillationDetailsInfo.CurExtermumVal, curExtermumPoint);
                    oscillationDetailsInfo.ExtermumPoints.Add(curExtermumPointInfo);

                    // After a maximum is confirmed the next turning point must be a minimum, and
                    // the reverse. The current sample seeds the new search so that the retreat
                    // already seen is not lost.
                    oscillationDetailsInfo.ExtermumSearchType = curExtermumSearchType == ExtermumSearchEnum.SearchMax ? ExtermumSearchEnum.SearchMin : ExtermumSearchEnum.SearchMax;
                    oscillationDetailsInfo.CurExtermumVal = val;
                    oscillationDetailsInfo.CurExtermumTime = curSampleTime;
                }
            }
        }

        /// <summary>
        /// Lowers the window minimum only for values whose magnitude is above 0.1. Values in [-0.1,
        /// 0.1] and NaN are never taken, so readings near zero cannot become the minimum.
        /// </summary>
        private static void SetMinValInWindow(OscillationDetailsInfo oscillationDetailsInfo, float val)
        {
            if (oscillationDetailsInfo.MinValInWindow > val && 0.1 < Math.Abs(val))
            {
                oscillationDetailsInfo.MinValInWindow = val;
            }
        }


        /// <summary>
        /// Gets the data and time range.
        /// </summary>
        /// <param name="comp">The comp.</param>
        /// <param name="startTicks">The start ticks.</param>
        /// <param name="endTicks">The end ticks.</param>
        /// <param name="msrPrm">The MSR PRM.</param>
        /// <param name="quantitySet">The quantity set.</param>
        /// <param name="parameterDataContainer">The parameter data container.</param>
        private static void GetDataAndTimeRange(FENROBEXLocalComponent comp, long startTicks, long endTicks, MeasurementParameterBase msrPrm, HashSet<QuantityEnum> quantitySet, out ParameterDataContainer<float> parameterDataContainer)
        {
            // Requests one copy of msrPrm per quantity in the set. Every copy shares all other
            // settings, so the response for each can be looked up by its own parameter.
            List<MeasurementParameterBase> requestMeasurementsList = new List<MeasurementParameterBase>();


            // The container is created before the try block. A caller therefore gets an empty
            // container rather than null when a swallowed error occurs.
            parameterDataContainer = new ParameterDataContainer<float>();

            // This list fixes the order in which quantities are requested, paired with their data,
            // and handed to AddPrmListWithQuantity.
            List<QuantityEnum> parameterList = quantitySet.ToList();

            for (int i = 0; i < parameterList.Count; i++)
            {
                MeasurementParameterBase newMsrPrm = (MeasurementParameterBase)msrPrm.Clone(); ;
                QuantityEnum quantityEnum = parameterList[i];
                newMsrPrm.Quantity = quantityEnum;

                requestMeasurementsList.Add(newMsrPrm);
            }
           

            try
            {
                List<MeasurementParameterBase> measurementsToSend;

                measurementsToSend = new List<MeasurementParameterBase>();
                measurementsToSend.AddRange(requestMeasurementsList);

                // The component's time zone travels with the request alongside the tick bounds.
                uint componentTimeZoneID = comp.GetComponentTimeZoneID();

                // LastValue calculation with zero wished points, over the whole span from
                // startTicks to endTicks.
                GetBaseDataRecord getBaseDataRecord = new GetBaseDataRecord(comp.CompGuid, startTicks, endTicks, measurementsToSend, CalculationTypeEnum.LastValue, 0, long.MinValue, null, false, componentTimeZoneID); 

                // The request is built only to be serialized to s, which appears solely in the
                // error text thrown below.
                FENROBEXRecordsContainer FENROBEXRecordsContainer = new FENROBEXRequest();
                FENROBEXRecordsContainer.AddRecord(getBaseDataRecord);

                string s = PQZxmlWriter.WriteMessage(FENROBEXRecordsContainer, true);

                // Blocks on the asynchronous call and keeps only the first item of the returned
                // tuple.
                BaseDataRecord response = DataComposerManager.Instance.GetDataAsync(getBaseDataRecord).Result.Item1;

                 double freqQuantity;
               
                // Sync interval in seconds. Each sample is taken to last this long when its end
                // time is derived.
                freqQuantity = msrPrm.SyncInterval.TimeIntervalInSec;
             

                List<float> valueToAdd = null;
                List<long> startTimeList = new List<long>();
                List<long> endTimeList = new List<long>();
                List<DataValueStatus> statusList = null;

                // Stays false until the first quantity with values has been processed. Only that
                // quantity writes into the time lists.
                bool isFirstPrm = false;
                List<ParameterDataAndTimeRange<float>> paramList = new List<ParameterDataAndTimeRange<float>>();

                for (int srlNum = 0; srlNum < requestMeasurementsList.Count; srlNum++)
                {

                    // Looks the data up by the cloned request parameter.
                    response.MeasurementContainer.TryGetValue(requestMeasurementsList[srlNum], out MeasurementParameterAndValues retParamAndValuesData);
                    List<BaseValue> retValues = retParamAndValuesData.MeasurementValues;
                    valueToAdd = new List<float>();
                    statusList = new List<DataValueStatus>();

                    if (retValues != null)
                    {
                        for (int i = 0; i < retValues.Count; i++)
                        {
                            BaseValue currValue = retValues[i];
                            // A value whose type is neither REAL4 nor Number keeps float.MinValue
                            // and adds no status entry.
                            float retVal = float.MinValue;

                            // Missing-data samples become NaN so they still hold their slot in the
                            // value list and stay aligned with the timestamps.
                            if (currValue.Type == FENROBEXType.REAL4)
                            {
                                var tempVal = currValue as BaseDataValue<float>;
                                if (tempVal.Status == DataValueStatus.MissingData)
                                {
                                    retVal = float.NaN;
                                    statusList.Add(DataValueStatus.MissingData);
                                }
                                else
                                {
                                    retVal = ((FENROBEXValue<float>)tempVal).Value;
                                    statusList.Add(tempVal.Status);
                                }

                            }
                            else if (currValue.Type == FENROBEXType.Number)
                            {
                                var tempVal = currValue as BaseDataValue<double>;
                                if (tempVal.Status == DataValueStatus.MissingData)
                                {
                                    retVal = float.NaN;
                                    statusList.Add(DataValueStatus.MissingData);
                                }
                                else
                                {
                                    // Number values arrive as double and are narrowed to float.
                                    retVal = (float)((FENROBEXValue<double>)tempVal).Value;
                                    statusList.Add(tempVal.Status);
                                }
                            }

                            // Timestamps come from response.DataTimeStamps by sample index and are
                            // taken to be common to every quantity. End = start + sync interval,
                            // so with a 10 s interval a sample at t spans t to t+10 s.
                            if (isFirstPrm == false)
                            {
                                startTimeList.Add(response.DataTimeStamps[i].TicksTelroLor);
                                endTimeList.Add(response.DataTimeStamps[i].AddSeconds(freqQuantity).TicksTelroLor);
                            }

                            valueToAdd.Add(retVal);
                        }

                        isFirstPrm = true;
                        // Every entry gets the same startTimeList and endTimeList objects, but its
                        // own value and status lists. Appending to the shared time lists later
                        // must therefore happen only once.
                        ParameterDataAndTimeRange<float> paramAndTimeRange = new ParameterDataAndTimeRange<float>(startTimeList, endTimeList, valueToAdd, statusList);
                        paramList.Add(paramAndTimeRange);

                    }

                }

                // The container is filled before the count check below, so it holds the loaded
                // lists even when that check throws.
                parameterDataContainer.AddPrmListWithQuantity(paramList, parameterList);

                // Fewer entries than quantities means at least one quantity came back with null
                // values. This is reported with the parameter code, both tick bounds and the
                // serialized request.
                if (paramList.Count < parameterList.Count)
                {
                    throw new ErrorException(PQZStatus.UnKnownError, msrPrm.BuidCodeFromParameter() + "#" + startTicks + "#" + endTicks + "#" + s);
                }
            }

            catch (ErrorException e)
            {
                // Only NoDataFound and UnKnownError reach the caller. Any other ErrorException
                // status, and every other exception, ends the method with whatever the container
                // holds.
                switch (e.ErrorStatus)
                {
                    case PQZStatus.NoDataFound:
                        throw e;
                    case PQZStatus.UnKnownError:
                        throw e;
                    default:
                        break;
                }
            }

            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Gets the data and time range.
        /// </summary>
        /// <param name="comp">The comp.</param>
        /// <param name="startTicks">The start ticks.</param>
        /// <param name="endTicks">The end ticks.</param>
        /// <param name="msrPrm">The MSR PRM.</param>
        /// <param name="parameterDataAndTimeRange">The parameter data and time range.</param>
        private static void GetDataAndTimeRange(FENROBEXLocalComponent comp, long startTicks, long endTicks, MeasurementParameterBase msrPrm, out ParameterDataAndTimeRange<float> parameterDataAndTimeRange)
        {
            // Single-parameter load. The output stays null unless values are returned.
            List<MeasurementParameterBase> requestMeasurementsList = new List<MeasurementParameterBase>();
            requestMeasurementsList.Add(msrPrm);
          
            parameterDataAndTimeRange = null;
            try
            {
                 uint componentTimeZoneID = comp.GetComponentTimeZoneID();

                // No calculation and zero wished points, unlike the LastValue request of the
                // quantity-set overload.
                GetBaseDataRecord getBaseDataRecord = new GetBaseDataRecord(comp.CompGuid, startTicks, endTicks, requestMeasurementsList, CalculationTypeEnum.None, 0, long.MinValue, null, false, componentTimeZoneID);
                BaseDataRecord response = DataComposerManager.Instance.GetDataAsync(getBaseDataRecord).Result.Item1;

                // Used as the length of each sample when its end tick is derived.
                double freqQuantity = msrPrm.SyncInterval.TimeIntervalInSec;

                List<float> valueToAdd = null;
                List<long> startTimeList = new List<long>();
                List<long> endTimeList = new List<long>();
                List<DataValueStatus> statusList = new List<DataValueStatus>();
              
                for (int srlNum = 0; srlNum < requestMeasurementsList.Count; srlNum++)
                {
                    response.MeasurementContainer.TryGetValue(requestMeasurementsList[srlNum], out MeasurementParameterAndValues retParamAndValuesData);
                    List<BaseValue> retValues = retParamAndValuesData.MeasurementValues;
                    valueToAdd = new List<float>();
                    if (retValues != null)
                    {
                        for (int i = 0; i < retValues.Count; i++)
                        {
                            BaseValue currValue = retValues[i];
                            float retVal = float.MinValue;

                            if (currValue.Type == FENROBEXType.REAL4)
                            {
                                var tempVal = currValue as BaseDataValue<float>;
                                if (tempVal.Status == DataValueStatus.MissingData)
                                {
                                    retVal = float.NaN;
                                    statusList.Add(DataValueStatus.MissingData);
                                }
                                else
                                {
                                    retVal = ((FENROBEXValue<float>)tempVal).Value;
                                    statusList.Add(tempVal.Status);
                                }

                            }
                            else if (currValue.Type == FENROBEXType.Number)
                            {
                                var tempVal = currValue as BaseDataValue<double>;
                                if (tempVal.Status == DataValueStatus.MissingData)
                                {
                                    retVal = float.NaN;
                                    statusList.Add(DataValueStatus.MissingData);
                                }
                                else
                                {
                                    retVal = (float)((FENROBEXValue<double>)tempVal).Value;
                                    statusList.Add(tempVal.Status);
                                }
                            }

                            // End tick = timestamp + sync interval. For a 1 s interval, a sample
                            // at t spans t to t+1 s.
                            startTimeList.Add(response.DataTimeStamps[i].TicksTelroLor);
                            endTimeList.Add(response.DataTimeStamps[i].AddSeconds(freqQuantity).TicksTelroLor);
                            valueToAdd.Add(retVal);
                        }
                        // Built with the three-argument constructor, which receives the time and
                        // value lists only.
                        parameterDataAndTimeRange = new ParameterDataAndTimeRange<float>(startTimeList, endTimeList, valueToAdd);
                    }
                }
            }
            catch (ErrorException e)
            {
                // NoDataFound is passed on. Every other failure leaves the output as null or as
                // the range built so far.
                if (e.ErrorStatus == PQZStatus.NoDataFound)
                {
                    throw e;
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Gets the data and time range.
        /// </summary>
        /// <param name="comp">The comp.</param>
        /// <param name="startTicks">The start ticks.</param>
        /// <param name="endTicks">The end ticks.</param>
        /// <param name="msrPrm">The MSR PRM.</param>
        /// <param name="parameterDataAndTimeRange">The parameter data and time range.</param>
        private static void GetDataAndTimeRange(FENROBEXLocalComponent comp, long startTicks, long endTicks,
            MeasurementParameterBase msrPrm, out ParameterDataAndTimeRange<float> parameterDataAndTimeRange, int whishedPoints)
        {
            List<MeasurementParameterBase> requestMeasurementsList = new List<MeasurementParameterBase>();
            requestMeasurementsList.Add(msrPrm);
           

            parameterDataAndTimeRange = null;
            try
            {
                 uint componentTimeZoneID = comp.GetComponentTimeZoneID();

                // Same request as the previous overload, except that whishedPoints is passed to
                // the data composer.
                GetBaseDataRecord getBaseDataRecord = new GetBaseDataRecord(comp.CompGuid, startTicks, endTicks, requestMeasurementsList, CalculationTypeEnum.None, whishedPoints, long.MinValue, null, false, componentTimeZoneID);
              
                BaseDataRecord response = DataComposerManager.Instance.GetDataAsync(getBaseDataRecord).Result.Item1;


                List<float> valueToAdd = null;

                List<long> startTimeList = new List<long>();

                //for 'none' calculation type it will be enough in order to calculate the end times
                List<long> endTimeList = new List<long>();

               List<DataValueStatus> statusList = new List<DataValueStatus>();

                for (int srlNum = 0; srlNum < requestMeasurementsList.Count; srlNum++)
                {
                    response.MeasurementContainer.TryGetValue(requestMeasurementsList[srlNum], out MeasurementParameterAndValues retParamAndValuesData);
                    List<BaseValue> retValues = retParamAndValuesData.MeasurementValues;
                    valueToAdd = new List<float>();
                    if (retValues != null)
                    {
                        for (int i = 0; i < retValues.Count; i++)
                        {
                            BaseValue currValue = retValues[i];
                           float retVal = float.MinValue;

                            if (currValue.Type == FENROBEXType.REAL4)
                            {
                                var tempVal = currValue as BaseDataValue<float>;
                                if (tempVal.Status == DataValueStatus.MissingData)
                                {
                                    retVal = float.NaN;
                                    statusList.Add(DataValueStatus.MissingData);
                                }
                                else
                                {
                                    retVal = ((FENROBEXValue<float>)tempVal).Value;
                                    statusList.Add(tempVal.Status);
                                }

                            }
                            else if (currValue.Type == FENROBEXType.Number)
                            {
                                var tempVal = currValue as BaseDataValue<double>;
                                if (tempVal.Status == DataValueStatus.MissingData)
                                {
                                    retVal = float.NaN;
                                    statusList.Add(DataValueStatus.MissingData);
                                }
                                else
                                {
                                    retVal = (float)((FENROBEXValue<double>)tempVal).Value;
                                    statusList.Add(tempVal.Status);
                                }
                            }
                            // Here sample lengths are not fixed. Each sample ends where the next
                            // begins, and the last one ends at endTicks. With samples at t0, t1
                            // and t2 the ends are t1, t2 and endTicks.
                            startTimeList.Add(response.DataTimeStamps[i].TicksTelroLor);

                            //set the end time to the start of the next sample if possible - if not, to the end time that was received as parameter to the function
                            if (i < retValues.Count - 1)
                            {
                                endTimeList.Add(response.DataTimeStamps[i + 1].TicksTelroLor);
                            }
                            else
                            {
                                endTimeList.Add(endTicks);
                            }

                            valueToAdd.Add(retVal);
                        }

                        // As above, only time and value lists go into the constructor.
                        parameterDataAndTimeRange = new ParameterDataAndTimeRange<float>(startTimeList, endTimeList, valueToAdd);
                    }
                }
            }
            catch (ErrorException e)
            {
                // Only NoDataFound escapes. Other errors yield null or the partial range.
                if (e.ErrorStatus == PQZStatus.NoDataFound)
                {
                    throw e;
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Builds the quantity container for one window from the per-quantity map kept from the
        /// previous window. The map's first entry decides whether to reload, to load only the part
        /// after the old data, or to trim the old data. The returned container holds either freshly
        /// loaded data or the old map at index 0.
        /// </summary>
        private static ParameterDataContainer<float> GetMergedDataLowResolution(FENROBEXLocalComponent comp,
         long tempStartTimeTicks, long tempEndTimeTicks, MeasurementParameterBase msrPrm, HashSet<QuantityEnum> quantityTypeSet,
         bool isParameterDataExist, Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>> oldQuantityToPrmDataMap)
        {
            long startTimeToGetDataFrom, endTimeToGetDataUntil;
            ParameterDataContainer<float> quantityToDataMap = null;
            // isParameterDataExist false or an empty old map both force a full reload of the
            // window.
            if (isParameterDataExist && 0 < oldQuantityToPrmDataMap.Count)
            {
                // Only the first entry's end times are checked, so all quantities in the old map
                // are expected to cover the same span.
                var firstVal = oldQuantityToPrmDataMap.First();
                ParameterDataAndTimeRange<float> dataAndTimeRange = firstVal.Value;

                if (0 < dataAndTimeRange.EndTimeList.Count)
                {
                    // The old data ends at or before the window start, so none of it is reusable.
                    if (dataAndTimeRange.EndTimeList.Last() <= tempStartTimeTicks)
                    {
                        //the old data ends before the window - load new data
                        startTimeToGetDataFrom = tempStartTimeTicks;
                        endTimeToGetDataUntil = tempEndTimeTicks;
                        GetDataAndTimeRange(comp, startTimeToGetDataFrom, endTimeToGetDataUntil, msrPrm, quantityTypeSet, out quantityToDataMap);
                    }
                    else if (dataAndTimeRange.EndTimeList.Last() > tempStartTimeTicks && dataAndTimeRange.EndTimeList.Last() < tempEndTimeTicks)
                    {
                        // The old data ends inside the window. Only the remainder is fetched: for
                        // a window from 100 to 200 with old data ending at 150, the request covers
                        // 150 to 200.
                        startTimeToGetDataFrom = dataAndTimeRange.EndTimeList.Last();
                        endTimeToGetDataUntil = tempEndTimeTicks;
                        GetDataAndTimeRange(comp, startTimeToGetDataFrom, endTimeToGetDataUntil, msrPrm, quantityTypeSet, out quantityToDataMap);
                        // Trims the old data to the new window start, applied here only to the
                        // DC_Plus, DC_Minus and DC quantities.
                        UpdateOldMsrPrmDataAndTimeRange(tempStartTimeTicks, oldQuantityToPrmDataMap, QuantityEnum.DC_Plus);
                        UpdateOldMsrPrmDataAndTimeRange(tempStartTimeTicks, oldQuantityToPrmDataMap, QuantityEnum.DC_Minus);
                        UpdateOldMsrPrmDataAndTimeRange(tempStartTimeTicks, oldQuantityToPrmDataMap, QuantityEnum.DC);
                        // The loaded tail is appended to the trimmed old data (time lists shared by
                        // several quantities only once), which then goes in at index 0.
                        Dictionary<QuantityEnum, ParameterDataAndTimeRange<float>> tailQuantityToPrmDataMap;
                        // The freshly loaded map at index 0 supplies the tail. If it is absent,
                        // the trimmed old data goes in without extension.
                        if (quantityToDataMap.TryGetDictionaryIndex(0, out tailQuantityToPrmDataMap))
                        {
                            // Tracks list objects already extended. Time lists shared by several
                            // quantities, as the quantity-set load creates them, would otherwise
                            // receive the tail once per quantity.
                            HashSet<object> extendedLists = new HashSet<object>();
                            foreach (KeyValuePair<QuantityEnum, ParameterDataAndTimeRange<float>> quantityAndData in oldQuantityToPrmDataMap)
                            {
                                ParameterDataAndTimeRange<float> tailData;
                                if (!tailQuantityToPrmDataMap.TryGetValue(quantityAndData.Key, out tailData))
                                    continue;
                                // Quantities missing from the tail were skipped above. Their old
                                // lists stay unchanged.
                                if (extendedLists.Add(quantityAndData.Value.StartTimeList))
                                    quantityAndData.Value.StartTimeList.AddRange(tailData.StartTimeList);
                                if (extendedLists.Add(quantityAndData.Value.EndTimeList))
                                    quantityAndData.Value.EndTimeList.AddRange(tailData.EndTimeList);
                                quantityAndData.Value.HistoricalDataList.AddRange(tailData.HistoricalDataList);
                                quantityAndData.Value.StatusList.AddRange(tailData.StatusList);
                            }
                        }
                        // Index 0 now refers to the extended old map in place of the freshly
                        // loaded one.
                        quantityToDataMap.AddDictionaryInIndex(0, oldQuantityToPrmDataMap); //we need to add the 'old' data for the event detection iteration
                    }
                    else
                    {
                        //remove the old samples that are before the window start
                        quantityToDataMap = new ParameterDataContainer<float>();
                        // The old data reaches the window end, so nothing is loaded. Leading
                        // samples whose start tick precedes the window start are cut from all four
                        // lists of each quantity.
                        foreach (KeyValuePair<QuantityEnum, ParameterDataAndTimeRange<float>> quantityAndData in oldQuantityToPrmDataMap)
                        {
                            ParameterDataAndTimeRange<float> oldData = quantityAndData.Value;
                            int i = 0;
                            // Stops at the first sample starting at or after the window start. If
                            // none does, i equals the count and every sample is removed.
                            for (; i < oldData.HistoricalDataList.Count; i++)
                            {
                                if (tempStartTimeTicks <= oldData.StartTimeList[i])
                                {
                                    break;
                                }
                            }

                            // RemoveRange runs on the start, end, value and status lists together
                            // so their indexes stay aligned.
                            if (0 < i)
                            {
                                oldData.StartTimeList.RemoveRange(0, i);
                                oldData.EndTimeList.RemoveRange(0, i);
                                oldData.HistoricalDataList.RemoveRange(0, i);
                                oldData.StatusList.RemoveRange(0, i);
                            }
                        }
                        quantityToDataMap.AddDictionaryInIndex(0, oldQuantityToPrmDataMap);
                    }
                }
                else
                {
                    // Old data exists but has no end times, so the window is loaded in full.
                    GetDataAndTimeRange(comp, tempStartTimeTicks, tempEndTimeTicks, msrPrm, quantityTypeSet, out quantityToDataMap);
                }
            }
            else
            {
                //something happend with the converter/OPCS - we need to receive new history
                GetDataAndTimeRange(comp, tempStartTimeTicks, tempEndTimeTicks, msrPrm, quantityTypeSet, out quantityToDataMap);
            }

            return quantityToDataMap;
        }

        /// <summary>
        /// Single-parameter counterpart of GetMergedDataLowResolution. It uses half the sample
        /// interval as a tolerance when trimming. Old data ending at or before the window start, or
        /// no old data at all, causes a load through the overload that also takes the interval and
        /// event class and advances startTimeOfLastSampleInLastChunk. Old data ending inside the
        /// window is trimmed or copied but not extended. Old data reaching the window end is
        /// trimmed in place.
        /// </summary>
        private static void GetMergedDataAndTimeRange(FENROBEXLocalComponent comp, MeasurementParameterBase msrPrm, long tempStartTimeTicks, long tempEndTimeTicks, long intervalBetweenSamples,
           ParameterDataAndTimeRange<float> oldPrmDataAndTimeRange, CalculationEventDetails calculationEventDetails, ref long startTimeOfLastSampleInLastChunk,
            out ParameterDataAndTimeRange<float> newPrmDataAndTimeRange, out bool isDataNotLoaded)
        {
            //the regular case
            long startTimeToGetDataFrom;
            // Both bounds are assigned in each path but passed to a load only where a load
            // happens.
            long endTimeToGetDataUntil;
             isDataNotLoaded = false;

            //half of the interval between samples
             double halfInterval = intervalBetweenSamples * 0.5;

            // A null old range and an empty one are handled the same way, by a fresh load in the
            // final branch.
            if (null != oldPrmDataAndTimeRange && 0 < oldPrmDataAndTimeRange.StartTimeList.Count)
            {

                //the end of the data range is smaller than the current starttime, which means that we want to have 
                //a new data and not to merge it with the old one. So, in this case - we need to load new data
                if (oldPrmDataAndTimeRange.EndTimeList.Last() <= tempStartTimeTicks)
                {
                    // The whole window is reloaded, and the old range is discarded.
                    startTimeToGetDataFrom = tempStartTimeTicks;
                    endTimeToGetDataUntil = tempEndTimeTicks;

                    GetDataAndTimeRange(comp, startTimeToGetDataFrom, endTimeToGetDataUntil, intervalBetweenSamples, msrPrm, calculationEventDetails.EventClassType, ref startTimeOfLastSampleInLastChunk, out newPrmDataAndTimeRange);
                }
                else if (oldPrmDataAndTimeRange.EndTimeList.Last() > tempStartTimeTicks && oldPrmDataAndTimeRange.EndTimeList.Last() < tempEndTimeTicks) //we have some old data and this is the case where we should merge old and new data
                {

                    //Condition for no duplicate data merge
                    //we need to take the data from the last sample that we received previously up to the new window end time.
                    startTimeToGetDataFrom = oldPrmDataAndTimeRange.EndTimeList.Last();
                    // isDataNotLoaded becomes true only in this branch, where no request is made
                    // even though the old range ends before the window end.
                    endTimeToGetDataUntil = tempEndTimeTicks;
                    isDataNotLoaded = true;

                    //avoid clearing current window data 
                    if (tempStartTimeTicks - oldPrmDataAndTimeRange.StartTimeList.First() < oldPrmDataAndTimeRange.EndTimeList.Last() - tempStartTimeTicks)
                    {
                        //update old data with current window offset  
                        UpdateOldMsrPrmDataAndTimeRange(tempStartTimeTicks, halfInterval, oldPrmDataAndTimeRange);
                        // Used when the window start is closer to the first old sample than to the
                        // last end tick. Old data from 0 to 100 with a window start of 30 gives 30
                        // < 70, so the old range is trimmed and reused in place.
                        newPrmDataAndTimeRange = oldPrmDataAndTimeRange;
                    }
                    else
                    {
                        //we need currenet sync value+1, in order to communicate/evaluate correctly (including end time from the old value set)
                        List<float> valueToAdd = new List<float>();
                        // Otherwise, for example a window start of 80 on the same old data (80 <
                        // 20 is false), a new range with its own lists is filled from the old one
                        // by UpdateMsrPrmDataAndTimeRange.
                        List<long> startTimeList = new List<long>();
                        List<long> endTimeList = new List<long>();
                        List<DataValueStatus> statusList = new List<DataValueStatus>();
                        // The four empty lists are handed to the constructor so that the update
                        // call can fill them.
                        newPrmDataAndTimeRange = new ParameterDataAndTimeRange<float>(startTimeList, endTimeList, valueToAdd, statusList);

                         //update new current values - the part to be used in  the calculations - to be merged with older result values,
                         UpdateMsrPrmDataAndTimeRange(tempStartTimeTicks, halfInterval, newPrmDataAndTimeRange, oldPrmDataAndTimeRange);
                    }
                }
                else //avoid extreme values duplication in the same row of the old timestamps
                {
                      //update old data with current window offset
                    int i = 0;
                    // Finds the first sample whose start plus half an interval reaches the window
                    // start. With an interval of 10 and a window start of 100, a sample at 94 (99
                    // < 100) is dropped and one at 95 (exactly 100) is kept.
                    for (; i < oldPrmDataAndTimeRange.HistoricalDataList.Count; i++)
                    {
                        //compare to currrent window offset (mask) that influence the EndTime of the data which is located close to the beginning of the window
                        //explicit "<=" boundary, in the case of same DateTime, window first index should be "equal"
                        if (tempStartTimeTicks <= (oldPrmDataAndTimeRange.StartTimeList[i] + halfInterval))
                        {
                            break;
                        }
                    }

                    //we have the mask surrounded from both side
                    if (0 < i)
                    { 
                        // The four lists are cut by the same count to keep their indexes aligned.
                        oldPrmDataAndTimeRange.StartTimeList.RemoveRange(0, i);
                        oldPrmDataAndTimeRange.EndTimeList.RemoveRange(0, i);
                        oldPrmDataAndTimeRange.HistoricalDataList.RemoveRange(0, i);
                        oldPrmDataAndTimeRange.StatusList.RemoveRange(0, i);
                    }

                    // The old object itself is returned, so the caller's old and new references
                    // refer to the same range.
                    newPrmDataAndTimeRange = oldPrmDataAndTimeRange;
                }
            }
            else 
            {
                //we don't have history - we need to load new data
                startTimeToGetDataFrom = tempStartTimeTicks;
                // A fresh load of the full window, which also updates
                // startTimeOfLastSampleInLastChunk through ref.
                endTimeToGetDataUntil = tempEndTimeTicks;

                GetDataAndTimeRange(comp, startTimeToGetDataFrom, endTimeToGetDataUntil, intervalBetweenSamples, msrPrm, calculationEventDetails.EventClassType, ref startTimeOfLastSampleInLastChunk, out newPrmDataAndTimeRange);

                //compare to the first offset of the preloaded data
                if (newPrmDataAndTimeRange.StartTimeList.Count > 0 && newPrmDataAndTimeRange.StartTimeList[0] < calculationEventDetails.StartSearchTime.TicksTelroLor)
                {
                    // If the loaded data starts before the current search start, the search start
                    // moves to the first sample that is not missing. When every sample is missing,
                    // StartSearchTime stays as it was.
                    for (int i = 0; i < newPrmDataAndTimeRange.StatusList.Count; i++)
                    {
                        if (newPrmDataAndTimeRange.StatusList[i] != DataValueStatus.MissingData) //skip missing data
                        {
                            // The start tick of that sample becomes the new search start, even if
                            // it lies after the previous search start.
                            calculationEventDetails.StartSearchTime = new TelroLor.PQZDateTime(newPrmDataAndTimeRange.StartTimeList[i]);
                            break;
                        }
                    }
                }
            }
        }
    }
}

/*
 * Derives percentage values for TDD-keyed parameters by dividing each RMS reading already in the
 * results container by the TDD value in force for that reading's time. For each mapping entry it
 * fetches the TDD parameter in bulks of up to one month, one value per bulk, through
 * InitShiftTimeOfRequest and CreateDataForILParameters. It then walks the RMS readings alongside
 * finalStartTimeList to pick each reading's bulk. It adds one new record per mapping key to the
 * shared container. Last, it removes RMS parameters the request did not ask for and returns the
 * same container and list it was given.
 */
using Common.Logging;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Server.Managers.DataComposer
{
    /// <summary>
    /// Creating results data according to wanted parameters and restrictions
    /// </summary>
    public partial class DataComposerManager : FENROBEXService
    {
        private async Task<Tuple<MeasurementParameterAndValuesContainer, List<MeasurementParameterBase>>> GenerateGenericTDDByRMS(Dictionary<StandardMeasurementParameter, StandardMeasurementParameter> TDDToRMSNonFundamentalMapping, FENROBEXLocalComponent localComp, long startTimeILOriginal, long endTimeILOriginal, long timeShift, GetBaseDataRecord requestRecord, bool isNeededCycleTypeSync, PQZTimeSpan syncDuration, Dictionary<PhaseMeasurementEnum, double> ILValueFromCompliance, TimeZoneInfo timeZoneInfo, MeasurementParameterAndValuesContainer parmatersContainer, List<long> finalStartTimeList, List<MeasurementParameterBase> wantedParameters)
        {
            // Holds, per TDD query parameter, the list of (bulk start, bulk end, values)
            // intervals. It is built fresh on each call, so an entry is reused only when two
            // mapping keys produce an equal query parameter.
            Dictionary<StandardMeasurementParameter, List<Tuple<PQZDateTime, PQZDateTime, List<BaseDataValue<float>>>>> TDDIntervalsRelatedToRMSParams = new Dictionary<StandardMeasurementParameter, List<Tuple<PQZDateTime, PQZDateTime, List<BaseDataValue<float>>>>>();

            //===============================================================================================
            //first need to get back all TDD intervals from required IL include canceled measurements
            foreach (var TDDRMSParamKeyValue in TDDToRMSNonFundamentalMapping)
            {
                // The mapping key is cloned before its group and quantity are changed, so the key
                // itself stays unchanged for the record added later.
                var parameterType = TDDRMSParamKeyValue.Key.Clone() as StandardMeasurementParameter;
                parameterType.Group = Group.TDD;
                parameterType.Quantity = QuantityEnum.GENERAL;
                List<Tuple<PQZDateTime, PQZDateTime, List<BaseDataValue<float>>>> TDDTimesAndValues;
                //check if in local cache
                if (TDDIntervalsRelatedToRMSParams.TryGetValue(parameterType, out TDDTimesAndValues) == false)
                {
                    //need to get from complainer
                    PQZDateTime serverStartTimeOfMeasurements = PQZDateTime.MaxValue;
                    FENROBEX.Data.Configurations.ConfigurationParameterAndValue serverStartTimeOfMeasurementsValue;
                    // If the value read here is not a PQZDateTime, serverStartTimeOfMeasurements
                    // stays at MaxValue, and the shortening test below can never be true.
                    localComp.TryGetSpecialConfiguration(new StandardConfiguration(StandardConfigurationEnum.SERVER_START_TIME_OF_MEASUREMENTS, FENROBEXType.PQZTIME), null, out serverStartTimeOfMeasurementsValue, 0, 0);
                    FENROBEXValue<PQZDateTime> FENROBEXDateTimeMinusTime = serverStartTimeOfMeasurementsValue.ConfigurationValue as FENROBEXValue<PQZDateTime>;
                    if (FENROBEXDateTimeMinusTime != null)
                        serverStartTimeOfMeasurements = FENROBEXDateTimeMinusTime.Value;

                    TDDTimesAndValues = new List<Tuple<PQZDateTime, PQZDateTime, List<BaseDataValue<float>>>>();
                    //bulk not more then 1 month
                    PQZDateTime currentEndTime;
                    // Each pass starts where the previous bulk ended. For example, a range of two
                    // and a half months gives two one-month bulks and a half-month remainder.
                    for (PQZDateTime currentStartTime = new PQZDateTime(startTimeILOriginal); currentStartTime.TicksTelroLor < endTimeILOriginal; currentStartTime = currentEndTime)
                    {
                        bool isLastBuldkAndHastToBeShortened = false;
                        currentEndTime = new PQZDateTime(currentStartTime.TicksTelroLor);
                        // AddMonths returns a new value that must be assigned, so the end is one
                        // calendar month past the bulk start.
                        currentEndTime = currentEndTime.AddMonths(1);
                        if (currentEndTime.TicksTelroLor > endTimeILOriginal)
                            currentEndTime = new PQZDateTime(endTimeILOriginal);
                        // When the server start time falls strictly after the requested start and
                        // before this bulk's end, the bulk is cut at that time. The loop then
                        // stops, so nothing after the server start is fetched.
                        if (serverStartTimeOfMeasurements.TicksTelroLor < currentEndTime.TicksTelroLor && serverStartTimeOfMeasurements.TicksTelroLor > startTimeILOriginal)
                        {
                            currentEndTime = serverStartTimeOfMeasurements;
                            isLastBuldkAndHastToBeShortened = true;
                        }

                        // The interval is added before fetching, and each pass adds exactly one
                        // value to it. The First() calls further down rely on this.
                        TDDTimesAndValues.Add(new Tuple<PQZDateTime, PQZDateTime, List<BaseDataValue<float>>>(new PQZDateTime(currentStartTime.TicksTelroLor), new PQZDateTime(currentEndTime.TicksTelroLor), new List<BaseDataValue<float>>()));

                        //need to get back all the missing periods that returns from IL as not available 
                        long startTimeILShifted, endTimeILShifted, startTimeILShiftedSync, endTimeILShiftedSync, startTimeILShiftedSyncIndex;
                        InitShiftTimeOfRequest(localComp, currentStartTime.TicksTelroLor, currentEndTime.TicksTelroLor, true, out startTimeILShifted, out endTimeILShifted, out startTimeILShiftedSync, out endTimeILShiftedSync, out startTimeILShiftedSyncIndex);

                        // Each bulk is queried on its own for the single TDD parameter, with empty
                        // start-time lists and a fresh container. The results therefore never mix
                        // with parmatersContainer.
                        MeasurementParameterAndValuesContainer ILTDDParam_Value = await CreateDataForILParameters(currentStartTime.TicksTelroLor, currentEndTime.TicksTelroLor, endTimeILShifted, startTimeILShiftedSync, timeShift, new List<StandardMeasurementParameter>() { parameterType }, new List<long>(), new List<long>(), false, requestRecord.WhishedPoints, localComp, requestRecord.UTCOffset, requestRecord.IsMondayStartOfWeek, isNeededCycleTypeSync, syncDuration, new MeasurementParameterAndValuesContainer(), ILValueFromCompliance, timeZoneInfo);

                        MeasurementParameterAndValues ILTDDParam_ValueParameter = ILTDDParam_Value.GetMeasurementValue(parameterType);
                        if (ILTDDParam_ValueParameter.Status == PQZStatus.NO_DATA)
                        {
                            //all IL values are not available -> RMS results should be available 
                            TDDTimesAndValues.Last().Item3.Add(new BaseDataValue<float>(float.NaN, FENROBEXType.REAL4, DataValueStatus.Not_Available));
                        }
                        else
                        {
                            // Only the first returned value is kept as the TDD value for the whole
                            // bulk.
                            var currentOriginalTDDValue = ILTDDParam_ValueParameter.MeasurementValues.First() as BaseDataValue<float>;
                            TDDTimesAndValues.Last().Item3.Add(currentOriginalTDDValue);
                        }

                        if (isLastBuldkAndHastToBeShortened)
                            break;

                    }//end of for
                    TDDIntervalsRelatedToRMSParams[parameterType] = TDDTimesAndValues;

                }//end of if if (TDDIntervalsRelatedToRMSParams.TryGetValue(parameterType, out TDDTimesAndValues) == false)

                //need to calculate
                var realIL = parmatersContainer.GetMeasurementValue(TDDRMSParamKeyValue.Value);
                // No RMS data for the mapped parameter means the derived key is still added, with
                // NO_DATA status and no values.
                if (realIL == null)
                {
                    var newRecord = new MeasurementParameterAndValues(TDDRMSParamKeyValue.Key, null, PQZStatus.NO_DATA);
                    parmatersContainer.Add(newRecord);
                }
                else
                {
                    List<BaseValue> newILTDDParam_Values = new List<BaseValue>();
                    BaseDataValue<float> ILTDDSequalValue = null;
                    // Starting at 0 makes the first reading always run the interval lookup.
                    long ILTDDSequalEndTime = 0;
                    //calculation finalResult=(RMS from compliance/IL from TDD) as percentage, limited to the maximum percentage
                    int t = 0;
                    for (int k = 0; k < realIL.MeasurementValues.Count; k++)
                    {
                        DataValueStatus compliantStatus = DataValueStatus.Good;
                        float newCompliantValue = float.NaN;
                        var currentOriginalRMSValue = realIL.MeasurementValues[k] as BaseDataValue<float>;
                        if (currentOriginalRMSValue.Status == DataValueStatus.Not_Available)
                        {
                            // An unavailable RMS reading yields 0 with Not_Available status and
                            // skips the interval lookup.
                            newCompliantValue = 0;
                            compliantStatus = DataValueStatus.Not_Available;
                        }
                        else
                        {
                            #region find orginal TDD parameter for this 'X' period
                            long startTimeOfTDD = finalStartTimeList[k];
                            // Interval lookup runs only when this reading starts at or after the end of
                            // the interval last matched, so finalStartTimeList must be ascending
                            // and aligned index for index with realIL.MeasurementValues.
                            if (startTimeOfTDD >= ILTDDSequalEndTime)
                            {
                                // The interval at t is loaded first. If the scan below runs past
                                // the last interval, that value stays in use, so readings after
                                // the final bulk reuse the last bulk's TDD.
                                int cuurIndex = t;
                                if (cuurIndex < TDDTimesAndValues.Count)
                                    ILTDDSequalEndTime = TDDTimesAndValues[cuurIndex].Item2.TicksTelroLor;
                                if (cuurIndex < TDDTimesAndValues.Count)
                                    ILTDDSequalValue = TDDTimesAndValues[cuurIndex].Item3.First();
                                // The empty-body loop only advances cuurIndex to the first
                                // interval whose end lies after the reading's start time.
                                for (; cuurIndex < TDDTimesAndValues.Count && startTimeOfTDD >= TDDTimesAndValues[cuurIndex].Item2.TicksTelroLor; cuurIndex++)
                                {

                                }//end of for get correct IL TDD seqal

                                if (cuurIndex < TDDTimesAndValues.Count)
                                {
                                    t = cuurIndex;
                                    ILTDDSequalEndTime = TDDTimesAndValues[cuurIndex].Item2.TicksTelroLor;
                                    ILTDDSequalValue = TDDTimesAndValues[cuurIndex].Item3.First();
                                }

                            }
                            #endregion find orginal TDD parameter for this 'X' period

                            // A null value here happens when no intervals were built, for example
                            // when the start is not before the end.
                            if (ILTDDSequalValue == null || ILTDDSequalValue.Status == DataValueStatus.Not_Available)
                            {
                                newCompliantValue = 0;
                                compliantStatus = DataValueStatus.Not_Available;
                            }
                            else
                            {
                                var originalTDDValue = ILTDDSequalValue.Value;//original TDD from server
                                var compliantRMSValue = currentOriginalRMSValue.Value;//RMS(A+,B+,C+) from compliance
                                newCompliantValue = float.NaN;
                                // Example: an RMS of 3 and a TDD of 12 give 0.25 times
                                // PERCENT_PARAM_MAX_VALUE. An RMS of 15 with the same TDD gives
                                // 1.25 times, which is capped at PERCENT_PARAM_MAX_VALUE.
                                if (!float.IsNaN(compliantRMSValue) && !float.IsNaN(originalTDDValue) && originalTDDValue != 0)
                                {
                                    newCompliantValue = (compliantRMSValue / originalTDDValue) * PERCENT_PARAM_MAX_VALUE;//final calculation
                                    if (newCompliantValue > PERCENT_PARAM_MAX_VALUE)
                                        newCompliantValue = PERCENT_PARAM_MAX_VALUE;
                                }
                                else if (originalTDDValue == 0)
                                {
                                    newCompliantValue = PERCENT_PARAM_MAX_VALUE;
                                }
                                // The value is still produced, but any input that is not Good
                                // downgrades the result to DangerUsage.
                                if (currentOriginalRMSValue.Status != DataValueStatus.Good || ILTDDSequalValue.Status != DataValueStatus.Good)
                                {
                                    compliantStatus = DataValueStatus.DangerUsage;
                                }
                            }

                        }
                        // One output value is added per RMS reading, so the new record stays
                        // index-aligned with realIL and finalStartTimeList.
                        var newValue = new BaseDataValue<float>(newCompliantValue, FENROBEXType.REAL4, compliantStatus);
                        newILTDDParam_Values.Add(newValue);
                    }//end of for
                    // The record is marked OK even if every value in it is Not_Available.
                    var newRecord = new MeasurementParameterAndValues(TDDRMSParamKeyValue.Key, newILTDDParam_Values, PQZStatus.OK);
                    parmatersContainer.Add(newRecord);
                }
            }

            //eliminate unwanted params
            foreach (var parameterKeyValue in TDDToRMSNonFundamentalMapping)
            {
                // RMS parameters were fetched here only as inputs. Those not named in the request
                // are removed from both the container and wantedParameters, and the derived
                // TDD-keyed records stay.
                if (requestRecord.Parameters.Contains(parameterKeyValue.Value) == false)
                {
                    parmatersContainer.Remove(parameterKeyValue.Value);
                    wantedParameters.Remove(parameterKeyValue.Value);
                }
            }

            // Both objects returned are the same instances passed in, changed in place.
            return new Tuple<MeasurementParameterAndValuesContainer, List<MeasurementParameterBase>>(parmatersContainer, wantedParameters);

        }
    }
}

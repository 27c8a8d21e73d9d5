/*
 * Fetches historical measurement data for a component over a time window and turns it into
 * parallel lists of interval start ticks, end ticks and values for compliance calculations.
 * GetDataAndTimeRange rewrites the requested parameter into one query parameter (average or
 * as-defined) or a MAX/MIN pair, sends a single request to DataComposerManager, and fills four
 * lists whose entries share an index per interval. GetDataAndTimeRangeOfRefMsrPrm does the same
 * for a reference parameter with a caller-chosen quantity, but only when its sync interval matches
 * the original's and is not dynamic. GetAvgDataBeforeStartTime asks for one averaged point over
 * the minutes just before a start time. Every request is waited on synchronously through .Result,
 * and the first two methods report their outcome as a ComplianceResultEnum, turning any exception
 * into CalcFailed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Compression;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.PowerQuality.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.FTP;
using FENROBEX.G4.Json;
using FENROBEX.PowerQuality;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PQZIP;
using FENROBEX.Server.Common.EventDetectionModule.IEEE519;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers;
using FENROBEX.Server.Managers.DataComposer;
using FENROBEX.Service;
using TelroLor;

namespace FENROBEX.Server.Common.PowerQuality
{
    public partial class PowerQualityEngine
    {
        /// <summary>
        /// Gets start end end timestamp for calculation
        /// </summary>
        private static ComplianceResultEnum GetDataAndTimeRange(
            FENROBEXLocalComponent comp,
            long startTimeTicks,
            long endTimeTicks,
            MeasurementParameterBase msrPrm,
            bool doUseHistoricalScheduler,
            SyncInterval syncInterval,
            bool isMsrPrmExistsInSummary,
            ComplianceLimitTypeEnum complianceLimitTypeEnum,
            uint network,
            uint feeder,
            uint source,
            bool isTakePrmAsItDefined,
            out List<long> startTimeList,
            out List<long> endTimeList,
            out List<float> historicalDataMinList,
            out List<float> historicalDataMaxList,
            out MeasurementParameterBase updatedMsrPrm,
            CalculationTypeEnum calculationTypeEnum = CalculationTypeEnum.EnergyStudy,
            CalculatedConfigIEEE519Individual calculatedConfigIEEE519 = null)
        {
            // The output lists are created before any early return, so callers get empty, non-null
            // lists on NoData or CalcFailed. Every branch below appends to all four lists
            // together, so index i in each list refers to the same interval.
            startTimeList = new List<long>();
            endTimeList = new List<long>();
            historicalDataMaxList = new List<float>();
            historicalDataMinList = new List<float>();
            updatedMsrPrm = msrPrm;

            // Only the Harmonics and Interharmonics limit types set this flag. It is passed to
            // GetSampleFlag, which, together with the sync interval, calculation base and summary
            // flag, decides which query shape is built below.
            var forHarmonic = false;

            if (complianceLimitTypeEnum == ComplianceLimitTypeEnum.Harmonics || complianceLimitTypeEnum == ComplianceLimitTypeEnum.Interharmonics)
            {
                forHarmonic = true;
            }

            bool forNormalStudy, forHarmAndNormal;
            // The two flags set here select the branches used both when building the query
            // parameters and when reading the response. forNormalStudy also changes the request to
            // a single point that spans the whole window.
            GetSampleFlag(syncInterval, msrPrm.CalcultionBase, forHarmonic, 0, isMsrPrmExistsInSummary, out forNormalStudy, out forHarmAndNormal);

            // The IL map exists only when an IEEE519 configuration is supplied. Otherwise it stays
            // null and is forwarded as null to GetDataAsync as ILValueFromCompliance.
            Dictionary<PhaseMeasurementEnum, double> phaseToIlValMap = null;
            if (calculatedConfigIEEE519 != null)
            {
                phaseToIlValMap = calculatedConfigIEEE519.PhaseToIlValMap;
            }

            // Holds the parameters sent in one request. The average and as-defined branches add
            // one entry; the fallback adds two, MAX first and then MIN.
            var measurmentsParam = new List<MeasurementParameterBase>();

            try
            {
                // A network/feeder parameter is rebuilt rather than copied. Its network, feeder
                // and IED are replaced by the source values resolved from the network, feeder and
                // source arguments, its sync interval is replaced by syncInterval, and its phase,
                // group, calculation base, average type and harmonic number are kept.
                if (msrPrm is NetworkFeederMeasurementParameter)
                {
                    var networkMsr = (NetworkFeederMeasurementParameter)msrPrm;
                    var phase = networkMsr.Phase;
                    var group = networkMsr.Group;
                    uint sourceNetwork;
                    uint sourceFeeder;
                    uint sourceIED;
                    //get source
                    GetSourceNetworkFeeder(network, feeder, source, phase, group, out sourceNetwork, out sourceFeeder, out sourceIED);
                    var calcBase = networkMsr.CalcultionBase;
                    // QAVG is the quantity used by the first two branches. The as-defined branch
                    // keeps networkMsr.Quantity, and the fallback switches to QMAX and QMIN.
                    var quantity = QuantityEnum.QAVG;
                    var avaType = networkMsr.AvgType;

                    if (forHarmAndNormal) //if(harmonic summary set without Avg)
                    {
                        quantity = QuantityEnum.QAVG;
                        if (!networkMsr.HarmonicNum.HasValue)
                        {
                            updatedMsrPrm = new NetworkFeederMeasurementParameter(sourceNetwork, sourceFeeder, sourceIED,
                            phase, group, syncInterval, calcBase, quantity, avaType, harmonicNum: default(int?));
                        }
                        else
                        {
                            updatedMsrPrm = new NetworkFeederMeasurementParameter(sourceNetwork, sourceFeeder, sourceIED,
                            phase, group, syncInterval, calcBase, quantity, avaType, networkMsr.HarmonicNum);
                        }

                        measurmentsParam.Add(updatedMsrPrm);
                    }
                    else if (forNormalStudy) //if (harmonic summary set with Avg && standard summary set without Avg)
                    {
                        if (!networkMsr.HarmonicNum.HasValue)
                        {
                            updatedMsrPrm = new NetworkFeederMeasurementParameter(sourceNetwork, sourceFeeder, sourceIED,
                            phase, group, syncInterval, calcBase, quantity, avaType, harmonicNum: default(int?));
                        }
                        else
                        {
                            updatedMsrPrm = new NetworkFeederMeasurementParameter(sourceNetwork, sourceFeeder, sourceIED,
                            phase, group, syncInterval, calcBase, quantity, avaType, networkMsr.HarmonicNum);
                        }

                        measurmentsParam.Add(updatedMsrPrm);
                    }
                    else if (isTakePrmAsItDefined)
                    {
                        if (!networkMsr.HarmonicNum.HasValue)
                        {
                            updatedMsrPrm = new NetworkFeederMeasurementParameter(sourceNetwork, sourceFeeder, sourceIED,
                            phase, group, syncInterval, calcBase, networkMsr.Quantity, avaType, harmonicNum: default(int?));
                        }
                        else
                        {
                            updatedMsrPrm = new NetworkFeederMeasurementParameter(sourceNetwork, sourceFeeder, sourceIED,
                            phase, group, syncInterval, calcBase, networkMsr.Quantity, avaType, networkMsr.HarmonicNum);
                        }

                        measurmentsParam.Add(updatedMsrPrm);
                    }
                    else
                    {
                        // Fallback: both the MAX and the MIN of the same parameter are requested
                        // so that each interval yields a range. updatedMsrPrm reports the MAX
                        // parameter to the caller.
                        quantity = QuantityEnum.QMAX;
                        if (!networkMsr.HarmonicNum.HasValue)
                        {
                            var updatedParam1 = new NetworkFeederMeasurementParameter(sourceNetwork, sourceFeeder,
                                sourceIED, phase, group, syncInterval, calcBase, quantity, avaType,
                                harmonicNum: default(int?));
                            var updatedParam2 = new NetworkFeederMeasurementParameter(sourceNetwork, sourceFeeder,
                                sourceIED, phase, group, syncInterval, calcBase, QuantityEnum.QMIN, avaType,
                                harmonicNum: default(int?));
                            updatedMsrPrm = updatedParam1;

                            measurmentsParam.Add(updatedParam1);
                            measurmentsParam.Add(updatedParam2);
                        }
                        else
                        {
                            var updatedParam1 = new NetworkFeederMeasurementParameter(sourceNetwork, sourceFeeder,
                                sourceIED, phase, group, syncInterval, calcBase, quantity, avaType,
                                networkMsr.HarmonicNum);
                            var updatedParam2 = new NetworkFeederMeasurementParameter(sourceNetwork, sourceFeeder,
                                sourceIED, phase, group, syncInterval, calcBase, QuantityEnum.QMIN, avaType,
                                networkMsr.HarmonicNum);
                            updatedMsrPrm = updatedParam1;

                            measurmentsParam.Add(updatedParam1);
                            measurmentsParam.Add(updatedParam2);
                        }
                    }
                }
                else if (forHarmAndNormal || forNormalStudy)
                {
                    updatedMsrPrm = (MeasurementParameterBase)msrPrm.Clone();
                    updatedMsrPrm.Quantity = QuantityEnum.QMAX; // change the quantity to MAX
                    measurmentsParam.Add(updatedMsrPrm);
                }
                else if (isTakePrmAsItDefined)
                {
                    updatedMsrPrm = (MeasurementParameterBase)msrPrm.Clone();
                    measurmentsParam.Add(updatedMsrPrm);
                }
                else
                {
                    // The MAX and MIN clones are added in that order. The response reader below
                    // still checks each entry's quantity instead of relying on this order.
                    var updatedParam1 = (MeasurementParameterBase)msrPrm.Clone();
                    updatedParam1.Quantity = QuantityEnum.QMAX; // change the quantity to Max
                    updatedMsrPrm = updatedParam1;

                    var updatedParam2 = (MeasurementParameterBase)msrPrm.Clone();
                    updatedParam2.Quantity = QuantityEnum.QMIN; // change the quantity to Min

                    measurmentsParam.Add(updatedParam1);
                    measurmentsParam.Add(updatedParam2);
                }

                // The component's time zone is passed with the request. The utcOffset of
                // long.MinValue is left as given.
                var timeZoneId = comp.GetComponentTimeZoneID();
                GetBaseDataRecord getBaseDataRecord = null;
                // secondsToAdd is the width added to each returned timestamp to form the interval
                // end. With a 600-second sync interval, a point stamped T gets an end of T plus
                // 600 seconds.
                var secondsToAdd = syncInterval.TimeIntervalInSec;
                // Without forNormalStudy, whishedPoints is 0. With forNormalStudy, whishedPoints
                // is 1 and the end offset becomes the length of the whole requested window instead
                // of the sync interval.
                if (forNormalStudy == false)
                {
                    getBaseDataRecord = new GetBaseDataRecord(objectID: comp.CompGuid, startTime: startTimeTicks, endTime: endTimeTicks,
                                                             parameters: measurmentsParam, calculationType: calculationTypeEnum,
                                                             whishedPoints: 0, utcOffset: long.MinValue,
                                                             timeZoneID: timeZoneId,
                                                             isMaxNumOfPoints: false, isMondayStartOfWeek: false, flaggingApproach: FlaggingApproachEnum.ByUser, supportGroupFilter: true);
                }
                else
                {
                    // The window length comes from the tick difference. For example, a one-day
                    // window gives TotalSeconds 86400, so the single returned point's end lies
                    // 86400 seconds after its timestamp.
                    var spanTimeWindow = new PQZTimeSpan(endTimeTicks - startTimeTicks);
                    secondsToAdd = spanTimeWindow.TotalSeconds;

                    getBaseDataRecord = new GetBaseDataRecord(objectID: comp.CompGuid, startTime: startTimeTicks, endTime: endTimeTicks,
                                                             parameters: measurmentsParam, calculationType: calculationTypeEnum,
                                                             whishedPoints: 1, utcOffset: long.MinValue,
                                                             timeZoneID: timeZoneId,
                                                             isMaxNumOfPoints: false, isMondayStartOfWeek: false, flaggingApproach: FlaggingApproachEnum.ByUser, supportGroupFilter: true);
                }

                // The async call is blocked on through .Result, and only Item1, the record, is
                // used. Any exception raised here is caught below and reported as CalcFailed.
                var record = DataComposerManager.Instance.GetDataAsync(getBaseDataRecord, doUseHistoricalScheduler: doUseHistoricalScheduler,
                    isTimeShiftRelevant: true, isStatisticRequest: false, isAllowDevideOfEnergy: false,
                    ILValueFromCompliance: phaseToIlValMap, syncIntervalToUse: syncInterval).Result.Item1;


                // A null record returns NoData with all four lists still empty.
                if (record == null)
                {
                    return ComplianceResultEnum.NoData;
                }

                var measurmentParam = record.MeasurementContainer.GetAllMeasurementsParameterAndValues();

                // Only the first returned parameter is read, because these branches requested
                // exactly one parameter.
                if (forHarmAndNormal || forNormalStudy)
                {
                    //for harmonic return only first data record

                    var baseValueList = measurmentParam.First().MeasurementValues;
                    if (baseValueList != null)
                    {
                        //loop on all harmonic/normal study value and save their appropriate start/end time according to their index

                        for (int index = 0; index < baseValueList.Count; index++)
                        {
                            var value = baseValueList[index];
                            // A value that is not reported as available is skipped only when it is
                            // a float whose status is NoData or whose value is NaN. Any other
                            // unavailable value continues into the lists.
                            if (!value.IsDataVauleAvilable())
                            {
                                var dataVal = value as BaseDataValue<float>;
                                if (dataVal.Status == DataValueStatus.NoData || float.IsNaN(dataVal.Value))
                                {
                                    continue;
                                }
                            }
                            // Values at or above float.MaxValue are clamped before narrowing. A
                            // double of 1e40 becomes float.MaxValue, while 230.5 passes through
                            // Convert.ToSingle unchanged.
                            var val = value.GetValueDouble();
                            float j2FloatVal = val < float.MaxValue
                                ? Convert.ToSingle(val)
                                : float.MaxValue;

                            // DataTimeStamps is indexed with the same index as the values, so the
                            // two must line up one to one. The same value goes into both the max
                            // list and the min list, so the two lists are identical in this
                            // branch.
                            startTimeList.Add(record.DataTimeStamps[index].TicksTelroLor);
                            endTimeList.Add(record.DataTimeStamps[index].AddSeconds(secondsToAdd).TicksTelroLor);
                            historicalDataMaxList.Add(j2FloatVal);
                            historicalDataMinList.Add(j2FloatVal);
                        }
                    }
                }
                else if (isTakePrmAsItDefined)
                {
                    //for harmonic return only first data record

                    var baseValueList = measurmentParam.First().MeasurementValues;
                    // The as-defined parameter is read with the same per-index handling as above.
                    // Its value is whatever quantity the parameter itself carries.
                    if (baseValueList != null)
                    {
                        //loop on all harmonic/normal study value and save their appropriate start/end time according to their index

                        for (int index = 0; index < baseValueList.Count; index++)
                        {
                            var value = baseValueList[index];
                            if (!value.IsDataVauleAvilable())
                            {
                                var dataVal = value as BaseDataValue<float>;
                                if (dataVal.Status == DataValueStatus.NoData || float.IsNaN(dataVal.Value))
                                {
                                    continue;
                                }
                            }
                            var val = value.GetValueDouble();
                            float j2FloatVal = val < float.MaxValue
                                ? Convert.ToSingle(val)
                                : float.MaxValue;

                            startTimeList.Add(record.DataTimeStamps[index].TicksTelroLor);
                            endTimeList.Add(record.DataTimeStamps[index].AddSeconds(secondsToAdd).TicksTelroLor);
                            historicalDataMaxList.Add(j2FloatVal);
                            historicalDataMinList.Add(j2FloatVal);
                        }
                    }
                }
                else
                {
                    // The response order is not assumed: whichever of the first two entries has
                    // quantity QMAX becomes the max list. If the first entry is neither QMAX nor
                    // QMIN, nothing is appended and the method still returns
                    // CompleteWithoutViolation.
                    List<BaseValue> baseValuesMax = null;
                    List<BaseValue> baseValuesMin = null;
                    var currentParameter = measurmentParam.First();
                    if (currentParameter.MeasurementParameter.Quantity == QuantityEnum.QMAX)
                    {
                        baseValuesMax = currentParameter.MeasurementValues;
                        baseValuesMin = measurmentParam.ElementAt(1).MeasurementValues;
                    }
                    else if (currentParameter.MeasurementParameter.Quantity == QuantityEnum.QMIN)
                    {
                        baseValuesMin = currentParameter.MeasurementValues;
                        baseValuesMax = measurmentParam.ElementAt(1).MeasurementValues;
                    }

                    if (baseValuesMax != null)
                    {
                        // The max and min lists are paired by index, so differing counts would
                        // misalign intervals. The whole call fails instead.
                        if (baseValuesMax.Count != baseValuesMin.Count)
                        {
                            return ComplianceResultEnum.CalcFailed;
                        }

                        for (int index = 0; index < baseValuesMax.Count; index++)
                        {
                            var valueMax = baseValuesMax[index];
                            var valueMin = baseValuesMin[index];

                            // These defaults are appended unchanged when the value type is neither
                            // REAL4 nor REAL8.
                            float valueMaxDouble = float.MaxValue;
                            float valueMinDouble = float.MinValue;

                            // The type of the MAX value decides how both values are cast. The MIN
                            // value is assumed to have the same type.
                            if (valueMax.Type == FENROBEXType.REAL4)
                            {
                                var dataValueMax = valueMax as BaseDataValue<float>;

                                var dataValueMin = valueMin as BaseDataValue<float>;

                                // An interval where both values are NoData is skipped. If exactly
                                // one of them is NoData (the XOR), or either value is NaN, the
                                // whole call returns CalcFailed and discards the partial lists.
                                if (dataValueMax.Status == DataValueStatus.NoData && dataValueMin.Status == DataValueStatus.NoData)
                                {
                                    continue;

                                }
                                else if (dataValueMax.Status == DataValueStatus.NoData ^ dataValueMin.Status == DataValueStatus.NoData || (float.IsNaN(dataValueMin.Value) || float.IsNaN(dataValueMax.Value)))
                                {
                                    return ComplianceResultEnum.CalcFailed;
                                }
                                valueMaxDouble = dataValueMax.Value;
                                valueMinDouble = dataValueMin.Value;
                            }
                            else if (valueMax.Type == FENROBEXType.REAL8)
                            {
                                var dataValueMax = valueMax as BaseDataValue<double>;

                                var dataValueMin = valueMin as BaseDataValue<double>;

                                if (dataValueMax.Status == DataValueStatus.NoData && dataValueMin.Status == DataValueStatus.NoData)
                                {
                                    continue;
                                }
                                else if (dataValueMax.Status == DataValueStatus.NoData ^ dataValueMin.Status == DataValueStatus.NoData)
                                {
                                    return ComplianceResultEnum.CalcFailed;
                                }
                                valueMaxDouble = Convert.ToSingle(dataValueMax.Value);
                                valueMinDouble = Convert.ToSingle(dataValueMin.Value);
                            }

                            // The interval end is again the timestamp plus secondsToAdd, which
                            // here is always the sync interval length.
                            startTimeList.Add(record.DataTimeStamps[index].TicksTelroLor);
                            endTimeList.Add(record.DataTimeStamps[index].AddSeconds(secondsToAdd).TicksTelroLor);
                            historicalDataMaxList.Add(valueMaxDouble);
                            historicalDataMinList.Add(valueMinDouble);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return ComplianceResultEnum.CalcFailed;
            }
            // This is returned whenever no earlier exit happened, including when every interval
            // was skipped and the lists are empty.
            return ComplianceResultEnum.CompleteWithoutViolation;
        }


        /// <summary>
        /// Loads the reference parameter's values over the same window as a single value list plus
        /// the start tick of each interval; no end times are produced. The parameter is rebuilt
        /// with quantityEnum and syncIntervalOfRef before the request is sent.
        /// </summary>
        private static ComplianceResultEnum GetDataAndTimeRangeOfRefMsrPrm(
            FENROBEXLocalComponent comp,
            long startTimeTicks,
            long endTimeTicks,
            MeasurementParameterBase msrPrm,
            MeasurementParameterBase msrPrmRef,
            SyncInterval syncIntervalOfOrg,
            SyncInterval syncIntervalOfRef,
            QuantityEnum quantityEnum,
            uint network,
            uint feeder,
            uint source,
            bool isReplaceRefParamPhase,
            out List<long> startTimeList,
            out List<float> historicalDataList,
            out MeasurementParameterBase updatedMsrPrm)
        {
            startTimeList = new List<long>();
            historicalDataList = new List<float>();
            updatedMsrPrm = msrPrmRef;

            // The dynamic check comes first, so a dynamic reference interval returns
            // NotApplicableForDynamic even when the original interval is also dynamic.
            if (syncIntervalOfRef.SyncIntervalEnum == IntervalSynchronized.Dynamic)
            {
                return ComplianceResultEnum.NotApplicableForDynamic;
            }

            // Only the SyncIntervalEnum values are compared. If they differ, NoData is returned
            // with empty lists and no request is made.
            if (syncIntervalOfOrg.SyncIntervalEnum != syncIntervalOfRef.SyncIntervalEnum)
            {
                return ComplianceResultEnum.NoData;
            }

            try
            {
                if (msrPrmRef is NetworkFeederMeasurementParameter)
                {
                    var networkMsr = (NetworkFeederMeasurementParameter)msrPrmRef;

                    FENROBEX.Data.Measurements.Enums.PhaseMeasurementEnum phase;
                    // Taking the phase from msrPrm casts it to NetworkFeederMeasurementParameter.
                    // If it is another type, the cast throws and the catch below returns
                    // CalcFailed.
                    if (isReplaceRefParamPhase)
                    {
                        phase = ((NetworkFeederMeasurementParameter)msrPrm).Phase;
                    }
                    else
                    {
                        phase = networkMsr.Phase;
                    }

                    var group = networkMsr.Group;
                    uint sourceNetwork;
                    uint sourceFeeder;
                    uint sourceIED;
                    // The source network, feeder and IED are resolved with the chosen phase, so
                    // replacing the phase can also change the source.
                    GetSourceNetworkFeeder(network, feeder, source, phase, group, out sourceNetwork, out sourceFeeder, out sourceIED);
                    var calcBase = networkMsr.CalcultionBase;

                    var avaType = networkMsr.AvgType;

                    // The reference's own quantity is discarded and quantityEnum is used, along
                    // with the reference sync interval.
                    if (!networkMsr.HarmonicNum.HasValue)
                    {
                        updatedMsrPrm = new NetworkFeederMeasurementParameter(sourceNetwork, sourceFeeder, sourceIED,
                        phase, group, syncIntervalOfRef, calcBase, quantityEnum, avaType, harmonicNum: default(int?));
                    }
                    else
                    {
                        updatedMsrPrm = new NetworkFeederMeasurementParameter(sourceNetwork, sourceFeeder, sourceIED,
                        phase, group, syncIntervalOfRef, calcBase, quantityEnum, avaType, networkMsr.HarmonicNum);
                    }
                }
                else if (msrPrmRef is ChannelMeasurementParameter)
                {
                    var channelMsr = (ChannelMeasurementParameter)msrPrmRef;


                    if (channelMsr.HarmonicNum.HasValue == false)
                    {
                        updatedMsrPrm = (ChannelMeasurementParameter)updatedMsrPrm.Clone();
                    }
                    else
                    {
                        updatedMsrPrm = (ChannelMeasurementParameter)updatedMsrPrm.CloneWithDiffrentHarmonic(channelMsr.HarmonicNum);
                    }
                }



                var measurementListRef = new List<MeasurementParameterBase> { updatedMsrPrm };

                var timeZoneId = comp.GetComponentTimeZoneID();


                // The calculation type is always EnergyStudy and whishedPoints is 0, unlike the
                // main method, where both depend on the caller and the flags.
                var getBaseDataRecord = new GetBaseDataRecord(objectID: comp.CompGuid, startTime: startTimeTicks, endTime: endTimeTicks,
                                                              parameters: measurementListRef, calculationType: CalculationTypeEnum.EnergyStudy,
                                                              whishedPoints: 0, utcOffset: long.MinValue,
                                                              timeZoneID: timeZoneId,
                                                              isMaxNumOfPoints: false, isMondayStartOfWeek: false, flaggingApproach: FlaggingApproachEnum.ByUser, supportGroupFilter: true);


                var record = DataComposerManager.Instance.GetDataAsync(getBaseDataRecord, doUseHistoricalScheduler: true,
                    isTimeShiftRelevant: true, isStatisticRequest: false, isAllowDevideOfEnergy: false).Result.Item1;

                // There is no null check on the record here. A null record throws, and the catch
                // turns it into CalcFailed instead of NoData.
                var measurmentParam = record.MeasurementContainer.GetAllMeasurementsParameterAndValues();

                var param = measurmentParam.First();
                var secValue = syncIntervalOfRef.TimeIntervalInSec;

                var baseValueList = param.MeasurementValues;
                if (baseValueList != null)
                {
                    for (int index = 0; index < baseValueList.Count; index++)
                    {
                        var value = baseValueList[index];

                        // This stays float.MinValue and is still appended when the value type is
                        // neither REAL4 nor REAL8.
                        float j2FloatVal = float.MinValue;

                        if (value.Type == FENROBEXType.REAL4)
                        {
                            var dataValue = value as BaseDataValue<float>;
                            // NoData or NaN values are skipped, so the two output lists can be
                            // shorter than the returned series but stay aligned with each other.
                            if (dataValue.Status == DataValueStatus.NoData || double.IsNaN(dataValue.Value))
                            {
                                continue;
                            }

                            j2FloatVal = dataValue.Value;

                        }
                        else if (value.Type == FENROBEXType.REAL8)
                        {
                            var dataValue = value as BaseDataValue<double>;
                            if (dataValue.Status == DataValueStatus.NoData || double.IsNaN(dataValue.Value))
                            {
                                continue;
                            }
                            j2FloatVal = Convert.ToSingle(dataValue.Value);
                        }

                        // Only the start tick is kept; any interval end is left to the caller.
                        startTimeList.Add(record.DataTimeStamps[index].TicksTelroLor);
                        historicalDataList.Add(j2FloatVal);
                    }


                }
            }
            catch (Exception ex)
            {

                return ComplianceResultEnum.CalcFailed;
            }
            return ComplianceResultEnum.CompleteWithoutViolation;
        }

        /// <summary>
        /// Returns the average of msrPrm over numOfMinToCalcAvg minutes ending at startTimeTicks,
        /// or -1 when no value is available. For a 10:00 start with 15 minutes, the window is 09:45
        /// to 10:00. There is no try/catch here, so exceptions reach the caller.
        /// </summary>
        private static float GetAvgDataBeforeStartTime(long startTimeTicks, int numOfMinToCalcAvg, MeasurementParameterBase msrPrm)
        {
            // A new parameter is generated from the code built from msrPrm and forced to REAL4. It
            // is then set to QAVG with a dynamic sync interval, so the caller's msrPrm is not
            // modified.
            var avgMsrPrm = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(msrPrm.BuidCodeFromParameter(), FENROBEXType.REAL4, null, true);
            avgMsrPrm.Quantity = QuantityEnum.QAVG;
            avgMsrPrm.SyncInterval = new SyncInterval(IntervalSynchronized.Dynamic); //take synce from summary
            var measurmentsParam = new List<MeasurementParameterBase>() { avgMsrPrm };

            // The minute count is converted to ticks and subtracted, so the averaging window ends
            // exactly at the caller's start time.
            var minuteTicks = PQZTimeSpan.FromMinutes(numOfMinToCalcAvg).TicksTelroLor;
            var startTimeTicksForAvg = startTimeTicks - minuteTicks;

            // Unlike the other requests, objectID and timeZoneID are null here. whishedPoints is
            // 1, so a single averaged point is requested.
            var getBaseDataRecordForAvg = new GetBaseDataRecord(objectID: null, startTime: startTimeTicksForAvg,
                                                            endTime: startTimeTicks, parameters: measurmentsParam,
                                                            calculationType: CalculationTypeEnum.EnergyStudy, whishedPoints: 1,
                                                            utcOffset: long.MinValue, timeZoneID: null, isMaxNumOfPoints: false, isMondayStartOfWeek: false,
                                                            flaggingApproach: FlaggingApproachEnum.ByUser, supportGroupFilter: true);

            var record = DataComposerManager.Instance.GetDataAsync(getBaseDataRecordForAvg, doUseHistoricalScheduler: true,
                    isTimeShiftRelevant: true, isStatisticRequest: false, isAllowDevideOfEnergy: false).Result.Item1;

            var measurmentParam = record.MeasurementContainer.GetAllMeasurementsParameterAndValues();

            var param = measurmentParam.First();

            var baseValueList = param.MeasurementValues;
            // -1 is returned when the value list is null, the first value is NoData, or its type
            // is neither REAL4 nor REAL8. A real average of -1 is indistinguishable from these
            // cases.
            var avg = -1f;
            if (baseValueList != null)
            {
                // Only the first value is read. An empty list makes First throw, and the exception
                // goes to the caller.
                var value = baseValueList.First();

                if (value.Type == FENROBEXType.REAL4)
                {
                    var dataValue = value as BaseDataValue<float>;
                    if (dataValue.Status != DataValueStatus.NoData)
                    {
                        avg = dataValue.Value;
                    }
                }
                else if (value.Type == FENROBEXType.REAL8)
                {
                    var dataValue = value as BaseDataValue<double>;
                    if (dataValue.Status != DataValueStatus.NoData)
                    {
                        avg = Convert.ToSingle(dataValue.Value);
                    }
                }
            }
            return avg;
        }
    }
}

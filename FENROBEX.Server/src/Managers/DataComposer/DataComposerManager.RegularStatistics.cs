/*
 * Computes regular statistics for one measurement parameter over a time window: minimum, maximum,
 * average, standard deviation, percentiles and a histogram. Helpers alongside map angle parameters
 * to calculation bases and amplitude parameters, turn sin/cos data into angles, and unpack digital
 * bytes into bits. The statistics path starts in GetRegularParameterStatisticDataAsync, which uses
 * PrepareParameterForRequest and IsParameterValid to choose sync interval, quantity and
 * calculation type, then fetches data through GetDataAsync. It builds a start/end window per
 * returned timestamp and passes values and windows to BuildStatisticParameterFromData. That method
 * filters samples by status and flagged-event overlap, sorts the kept values and bins them with
 * GetRangeData and GetDataIndex, whose forward-only scan relies on that sort.
 */
using Polly;
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.Device;
using FENROBEX.Data.Synchronize;
using FENROBEX.G4.Json;
using FENROBEX.PowerQuality;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Components;
using FENROBEX.Service;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using FENROBEX.PQZIP;
using FENROBEX.PQZBinary;
using FENROBEX.CommonTask;
using MathNet.Numerics.Statistics;
using TelroLor;
using System.Threading.Tasks;
using System.Net.Http;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEXService
    {

        /// <summary>
        /// Sets the calculation base on the given parameter from its group: the P1 current-angle
        /// groups get Base16, while the voltage-to-voltage angle, harmonic angle, waveform and
        /// angle-vs-trigger groups get Base128. Any other group, including the P2 and P3
        /// current-angle groups, keeps the base it already has, because the switch has no default
        /// branch.
        /// </summary>
        private void UpdateCalcBase(ref FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter angleParam)
        {

            switch (angleParam.Group)
            {
                case FENROBEX.Data.Measurements.Enums.Group.CurrentAngleP1:
                case FENROBEX.Data.Measurements.Enums.Group.CurrentAngleP1200mSec:
                    {
                        angleParam.CalcultionBase = FENROBEX.Data.Measurements.Enums.CalculationBase.Base16;
                        break;
                    }
                case FENROBEX.Data.Measurements.Enums.Group.VoltageToVoltageAngle200mSec:
                case FENROBEX.Data.Measurements.Enums.Group.VoltageToVoltageAngle150_12Cycles:
                    {
                        angleParam.CalcultionBase = FENROBEX.Data.Measurements.Enums.CalculationBase.Base128;
                        break;
                    }
                case FENROBEX.Data.Measurements.Enums.Group.VoltageToVoltageHarmAngleP1:
                case FENROBEX.Data.Measurements.Enums.Group.VoltageToVoltageHarmAngleP1200mSec:
                    {
                        angleParam.CalcultionBase = FENROBEX.Data.Measurements.Enums.CalculationBase.Base128;
                        break;
                    }
                case FENROBEX.Data.Measurements.Enums.Group.WaveformVoltageCurrent:
                case FENROBEX.Data.Measurements.Enums.Group.WaveformCurrents:
                case FENROBEX.Data.Measurements.Enums.Group.WaveformVoltageToVoltage:
                case FENROBEX.Data.Measurements.Enums.Group.AngleVsTrigger200mSec:
                case FENROBEX.Data.Measurements.Enums.Group.WaveformVoltages:
                case FENROBEX.Data.Measurements.Enums.Group.WaveformVoltageCurrent256:
                case FENROBEX.Data.Measurements.Enums.Group.WaveformCurrents256:
                case FENROBEX.Data.Measurements.Enums.Group.WaveformVoltageToVoltage256:
                case FENROBEX.Data.Measurements.Enums.Group.AngleVsTrigger256_200mSec:
                case FENROBEX.Data.Measurements.Enums.Group.WaveformVoltages256:

                    {
                        angleParam.CalcultionBase = FENROBEX.Data.Measurements.Enums.CalculationBase.Base128;
                        break;
                    }

            }
        }


        /// <summary>
        /// Converts each sin/cos value into an angle through a SyncValue. The three lists are
        /// parallel: entry i of the start and end time lists gives the span for entry i of the data
        /// list, so both time lists need at least as many entries as the data list. The result has
        /// one entry per input, and each entry keeps the status that SyncValue reports.
        /// </summary>
        private static List<FENROBEX.Data.Common.Values.BaseValue> GetFinalValuesForAngleParamFromSinAndCosData(FENROBEX.Data.Measurements.Enums.Group group, List<long> currAngleStartTimeList, List<long> currAngleEndTimeList, List<FENROBEX.Data.Common.Values.BaseValue> currAngleDataListSinCos)
        {
            List<FENROBEX.Data.Common.Values.BaseValue> retVal = new List<FENROBEX.Data.Common.Values.BaseValue>();
            // Waveform voltage groups yield a list of angles per entry rather than a single angle.
            // Only the first two elements are kept and stored as a VREAL4 float list.
            if (group == FENROBEX.Data.Measurements.Enums.Group.WaveformVoltages ||
                 group == FENROBEX.Data.Measurements.Enums.Group.WaveformVoltages256)
            {
                for (int i = 0; i < currAngleDataListSinCos.Count; i++)
                {
                    // The span from start to end, in seconds, is passed to SyncValue as both of
                    // its duration arguments.
                    double duration = new PQZTimeSpan(currAngleEndTimeList[i] - currAngleStartTimeList[i]).TotalSeconds;

                    FENROBEX.Data.Common.Values.BaseDataValue<FENROBEX.Data.Common.Values.ListValuesContainer<double>> finVal =
                        new FENROBEX.Data.Synchronize.SyncValue(new List<FENROBEX.Data.Synchronize.SyncAction> { FENROBEX.Data.Synchronize.SyncAction.MakeAngleListFromSinAndCos }, currAngleDataListSinCos[i], duration, duration).FinalValue(FENROBEX.Data.Synchronize.SyncAction.MakeAngleListFromSinAndCos) as FENROBEX.Data.Common.Values.BaseDataValue<FENROBEX.Data.Common.Values.ListValuesContainer<double>>;
                    // Reads indexes 0 and 1 of the result, so the list produced by
                    // MakeAngleListFromSinAndCos must hold at least two values.
                    List<float> floats = new List<float>()
                    {
                        (float)finVal.Value[0],
                        (float)finVal.Value[1]
                    };
                    retVal.Add(new FENROBEX.Data.Common.Values.BaseDataValue<FENROBEX.Data.Common.Values.ListValuesContainer<float>>(new FENROBEX.Data.Common.Values.ListValuesContainer<float>(floats), FENROBEX.Data.Configurations.Enums.FENROBEXType.VREAL4, finVal.Status));
                }
            }
            else
            {
                // Every group other than the waveform voltage ones yields a single REAL4 angle.
                // The voltage-current waveform groups use the double-angle variant of the sin/cos
                // action, and all remaining groups use the plain one.
                FENROBEX.Data.Synchronize.SyncAction action = FENROBEX.Data.Synchronize.SyncAction.MakeAngleFromSinAndCos;
                if (group == FENROBEX.Data.Measurements.Enums.Group.WaveformVoltageCurrent ||
                    group == FENROBEX.Data.Measurements.Enums.Group.WaveformVoltageCurrent256)
                {
                    action = FENROBEX.Data.Synchronize.SyncAction.MakeAngleFromSinAndCosDoubleAngle;
                }

                for (int i = 0; i < currAngleDataListSinCos.Count; i++)
                {
                    double duration = new PQZTimeSpan(currAngleEndTimeList[i] - currAngleStartTimeList[i]).TotalSeconds;
                    FENROBEX.Data.Common.Values.BaseDataValue<double> finVal = new FENROBEX.Data.Synchronize.SyncValue(new List<FENROBEX.Data.Synchronize.SyncAction> { action }, currAngleDataListSinCos[i], duration, duration).FinalValue(action) as FENROBEX.Data.Common.Values.BaseDataValue<double>;
                    retVal.Add(new FENROBEX.Data.Common.Values.BaseDataValue<float>((float)finVal.Value, FENROBEX.Data.Configurations.Enums.FENROBEXType.REAL4, finVal.Status));
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds the amplitude parameter that goes with an angle parameter. The input must be a
        /// StandardMeasurementParameter. It is cloned, so the caller's object is not changed, and
        /// the clone's group, average type and, for some groups, calculation base and harmonic
        /// settings are rewritten. For example, any P1, P2 or P3 current-angle group maps to
        /// CurrentRMSP1200mSec with arithmetic averaging. The angle-vs-trigger groups map to the
        /// voltage-current waveform groups with median averaging.
        /// </summary>
        private FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter GetAmplitudeParamForAngleAvgParam(FENROBEX.Data.Measurements.MeasurementParameterBase angleParam)
        {
            FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter realAngleParam = angleParam as FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter;
            FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter ampParam = realAngleParam.Clone() as FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter;

            switch (realAngleParam.Group)
            {
                case FENROBEX.Data.Measurements.Enums.Group.CurrentAngleP1:
                case FENROBEX.Data.Measurements.Enums.Group.CurrentAngleP2:
                case FENROBEX.Data.Measurements.Enums.Group.CurrentAngleP3:
                case FENROBEX.Data.Measurements.Enums.Group.CurrentAngleP1200mSec:
                case FENROBEX.Data.Measurements.Enums.Group.CurrentAngleP2200mSec:
                case FENROBEX.Data.Measurements.Enums.Group.CurrentAngleP3200mSec:
                    {
                        ampParam.Group = FENROBEX.Data.Measurements.Enums.Group.CurrentRMSP1200mSec;
                        ampParam.AvgType = FENROBEX.Data.Measurements.Enums.AvgCalculationType.Arithmetic;
                        break;
                    }
                case FENROBEX.Data.Measurements.Enums.Group.VoltageToVoltageAngle200mSec:
                case FENROBEX.Data.Measurements.Enums.Group.VoltageToVoltageAngle3Sec:
                case FENROBEX.Data.Measurements.Enums.Group.VoltageToVoltageAngle10Sec:
                case FENROBEX.Data.Measurements.Enums.Group.VoltageToVoltageAngle150_12Cycles:
                case FENROBEX.Data.Measurements.Enums.Group.VoltageToVoltageAngle3Seconds:
                case FENROBEX.Data.Measurements.Enums.Group.VoltageToVoltageAngle:
                    {
                        ampParam.Group = FENROBEX.Data.Measurements.Enums.Group.Voltage_RMS;
                        ampParam.AvgType = FENROBEX.Data.Measurements.Enums.AvgCalculationType.Arithmetic;
                        break;
                    }
                // Harmonic angle groups pair with the first-harmonic voltage RMS, so the clone is
                // marked as a harmonic parameter with harmonic number 1 and Base256.
                case FENROBEX.Data.Measurements.Enums.Group.VoltageToVoltageHarmAngleP1:
                case FENROBEX.Data.Measurements.Enums.Group.VoltageToVoltageHarmAngleP2:
                case FENROBEX.Data.Measurements.Enums.Group.VoltageToVoltageHarmAngleP3:
                    {
                        ampParam.Group = FENROBEX.Data.Measurements.Enums.Group.Voltage_RMS;
                        ampParam.HarmonicNum = 1;
                        ampParam.IsHarmonicParameter = true;
                        ampParam.CalcultionBase = FENROBEX.Data.Measurements.Enums.CalculationBase.Base256;
                        ampParam.AvgType = FENROBEX.Data.Measurements.Enums.AvgCalculationType.Arithmetic;
                        break;
                    }
                case FENROBEX.Data.Measurements.Enums.Group.AngleVsTrigger200mSec:
                case FENROBEX.Data.Measurements.Enums.Group.AngleVsTrigger3Sec:
                case FENROBEX.Data.Measurements.Enums.Group.AngleVsTrigger10Sec:
                    {
                        ampParam.Group = FENROBEX.Data.Measurements.Enums.Group.WaveformVoltageCurrent;
                        ampParam.CalcultionBase = FENROBEX.Data.Measurements.Enums.CalculationBase.Base128;
                        ampParam.AvgType = FENROBEX.Data.Measurements.Enums.AvgCalculationType.Median;
                        break;
                    }
                case FENROBEX.Data.Measurements.Enums.Group.AngleVsTrigger256_200mSec:
                case FENROBEX.Data.Measurements.Enums.Group.AngleVsTrigger256_3Sec:
                case FENROBEX.Data.Measurements.Enums.Group.AngleVsTrigger256_10Sec:
                    {
                        ampParam.Group = FENROBEX.Data.Measurements.Enums.Group.WaveformVoltageCurrent256;
                        ampParam.CalcultionBase = FENROBEX.Data.Measurements.Enums.CalculationBase.Base128;
                        ampParam.AvgType = FENROBEX.Data.Measurements.Enums.AvgCalculationType.Median;
                        break;
                    }
                // Any group without an amplitude pairing stops the calculation with
                // NotSupportedException instead of returning an unchanged clone.
                default:
                    {
                        throw new NotSupportedException(realAngleParam.Group.ToString() + " not supported in avg calculation");

                    }
            }


            return ampParam;
        }

        /// <summary>
        /// Static fields are shared by every instance of the class. Marking the reference volatile
        /// keeps threads from reading a stale cached copy of it.
        /// </summary>
        private static volatile DataComposerManager _Instance = null;
        private static readonly object _Lock = new object();

        #region Regular Statistics

        /// <summary>
        /// Produces the statistics for one parameter over startTime to endTime. When
        /// statisticParamForData is given, it is used as-is, and the caller's doReturnParmToQsmaple
        /// value is kept. Otherwise the request parameter is cloned and adjusted by
        /// PrepareParameterForRequest, which can also change calculationType. When no values come
        /// back for the parameter, the result carries Bad_NotFound instead of statistics.
        /// </summary>
        private async Task<FENROBEX.Data.Measurements.Statistics.RegularStatisticParameterValue> GetRegularParameterStatisticDataAsync(Guid objectID, long startTime, long endTime, FENROBEX.Data.Measurements.MeasurementParameterBase statisticParamFromRequest, FENROBEX.Data.Configurations.Enums.CalculationTypeEnum calculationType, uint numOfRanges, float lowRange, float highRange, float lowPercentage, float highPercentage, bool findRangeAutomatic, bool includeFlagData, List<System.Tuple<PQZDateTime, PQZDateTime>> eventsStartAndEndTime, Dictionary<FENROBEX.Data.Measurements.MeasurementParameterBase, FENROBEX.Data.Measurements.SyncInterval> requestParameterToSyncExistsInDB, FENROBEX.Data.Measurements.MeasurementParameterBase statisticParamForData = null, bool doReturnParmToQsmaple = false)
        {


            FENROBEX.Data.Measurements.MeasurementParameterBase measurementParam;
            if (statisticParamForData == null)
            {
                PrepareParameterForRequest(startTime,endTime,statisticParamFromRequest,ref calculationType,out measurementParam,out doReturnParmToQsmaple);
            }
            else
            {
                measurementParam = statisticParamForData;
            }

            FENROBEX.Data.Measurements.SyncInterval calculatationSyncInterval = measurementParam.SyncInterval;

            FENROBEX.Data.Measurements.SyncInterval realSyncInterval = null;
            if (requestParameterToSyncExistsInDB.TryGetValue(measurementParam, out realSyncInterval))
            {

                // Takes the interval stored in the database only when both it and the computed
                // interval are fixed intervals, not BasedOnCalculationType, and the stored one is
                // longer. For example, a stored 600 s interval replaces a computed 60 s one. This
                // assignment changes measurementParam in place, which is the caller's object when
                // statisticParamForData was supplied.
                if (realSyncInterval.SyncIntervalEnum != FENROBEX.Data.Measurements.Enums.IntervalSynchronized.BasedOnCalculationType)
                {
                    if (calculatationSyncInterval.SyncIntervalEnum != FENROBEX.Data.Measurements.Enums.IntervalSynchronized.BasedOnCalculationType)
                    {
                        if (realSyncInterval.TimeIntervalInSec > calculatationSyncInterval.TimeIntervalInSec) //The parameter exists, and stored in greater time for the requested time so we need to return the data synced by this times
                        {
                            measurementParam.SyncInterval = realSyncInterval;
                        }
                    }
                }
            }


            List<FENROBEX.Data.Measurements.MeasurementParameterBase> paramsVector = new List<FENROBEX.Data.Measurements.MeasurementParameterBase>() { measurementParam };
            FENROBEX.Data.RecordsContainer.Records.GetBaseDataRecord requestRecord = new FENROBEX.Data.RecordsContainer.Records.GetBaseDataRecord(objectID, startTime, endTime, paramsVector, calculationType, 0, Int64.MinValue, null, false, null, false, false, FENROBEX.Data.RecordsContainer.FlaggingApproachEnum.None,true);
 
            FENROBEX.Data.RecordsContainer.Records.BaseDataRecord dataRecordRet = (await GetDataAsync(requestRecord, false, false)).Item1;
            List<System.Tuple<PQZDateTime, PQZDateTime>> dataTimeStartEndVector = new List<System.Tuple<PQZDateTime, PQZDateTime>>();

            // Each timestamp becomes a window of timestamp to timestamp plus one interval. A fixed
            // sync interval gives the length in seconds, and otherwise GetDurationFromCalcBase
            // derives it from the calculation base. These windows are what
            // BuildStatisticParameterFromData tests against the flagged events.
            if (dataRecordRet.DataTimeStamps.Count > 0)
            {
                long duration;
                if (measurementParam.SyncInterval.SyncIntervalEnum != FENROBEX.Data.Measurements.Enums.IntervalSynchronized.BasedOnCalculationType)
                {
                    duration = PQZTimeSpan.FromSeconds(measurementParam.SyncInterval.TimeIntervalInSec).TicksTelroLor;
                }
                else
                {
                    duration = GetDurationFromCalcBase(measurementParam.CalcultionBase);
                }
                for (int i = 0; i < dataRecordRet.DataTimeStamps.Count; i++)
                {
                    Int64 tmpTs = dataRecordRet.DataTimeStamps[i].TicksTelroLor;
                    dataTimeStartEndVector.Add(new System.Tuple<PQZDateTime, PQZDateTime>(dataRecordRet.DataTimeStamps[i], new PQZDateTime(tmpTs + duration)));
                }

            }
            FENROBEX.Data.Measurements.MeasurementParameterAndValues dataResponse;
            FENROBEX.Data.Measurements.Statistics.RegularStatisticParameterValue retVal;
            // Looks up the values with the same parameter object that went into the request, so it
            // must still match the key that GetDataAsync put in the container.
            if (dataRecordRet.MeasurementContainer.TryGetValue(measurementParam, out dataResponse))
            {
                retVal = BuildStatisticParameterFromData(dataResponse, dataTimeStartEndVector, numOfRanges, lowRange, highRange, lowPercentage, highPercentage, findRangeAutomatic, includeFlagData, eventsStartAndEndTime);
            }
            else
            {
                retVal = new FENROBEX.Data.Measurements.Statistics.RegularStatisticParameterValue(measurementParam, PQZStatus.Bad_NotFound);
            }

            // A request-time sync was sent to the data layer as BasedOnCalculationType, so the
            // returned parameter is labelled that way as well.
            if (statisticParamFromRequest.SyncInterval.SyncIntervalEnum == FENROBEX.Data.Measurements.Enums.IntervalSynchronized.RequestTime)
            {
                retVal.Parameter.SyncInterval = new FENROBEX.Data.Measurements.SyncInterval(FENROBEX.Data.Measurements.Enums.IntervalSynchronized.BasedOnCalculationType);
            }

            // When preparation switched the quantity away from QSamples to fetch the data, the
            // returned parameter is set back to QSamples.
            if (doReturnParmToQsmaple)
            {
                retVal.Parameter.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.QSamples;
            }
            return retVal;
       }


        /// <summary>
        /// Clones the request parameter and chooses how to fetch it. A request-time sync becomes
        /// BasedOnCalculationType, and the quantity starts as QSamples. doReturnParmToQsmaple is
        /// set to true whenever a later step changes the quantity or the way the data is read, so
        /// the caller can restore QSamples on the result.
        /// </summary>
        private void PrepareParameterForRequest(long startTimeRequest,long endTimeRequest,FENROBEX.Data.Measurements.MeasurementParameterBase prm,ref FENROBEX.Data.Configurations.Enums.CalculationTypeEnum calculationType,out FENROBEX.Data.Measurements.MeasurementParameterBase measurementParam, out bool doReturnParmToQsmaple)
        {
            measurementParam = prm.Clone() as FENROBEX.Data.Measurements.MeasurementParameterBase;
            if (measurementParam.SyncInterval.SyncIntervalEnum == FENROBEX.Data.Measurements.Enums.IntervalSynchronized.RequestTime)
            {
                measurementParam.SyncInterval = new FENROBEX.Data.Measurements.SyncInterval(FENROBEX.Data.Measurements.Enums.IntervalSynchronized.BasedOnCalculationType);
            }
            measurementParam.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.QSamples;
            doReturnParmToQsmaple = false;
            // When the window would produce too many points under the statistics limit, the sync
            // interval is replaced by one derived from the window length, and the default quantity
            // is requested.
            if (IsParameterValid(measurementParam, endTimeRequest - startTimeRequest,true) != PQZStatus.OK)
            {
                GetNewSyncForStatisticsParam(ref measurementParam, endTimeRequest - startTimeRequest);
                measurementParam.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.Default;
                doReturnParmToQsmaple = true;
            }

            // Raw requests longer than BINARY_MAXIMUM_DURATION are downgraded to Indirect. In that
            // case the RMS and voltage RMS groups, and any non-standard parameter, use the default
            // quantity, and all other standard groups use QSamples. Because this runs after the
            // point-limit check, it can override the quantity that check chose.
            if (calculationType == FENROBEX.Data.Configurations.Enums.CalculationTypeEnum.Raw)
            {
                long duration = endTimeRequest - startTimeRequest;
                if (duration > FENROBEX.Data.Configurations.GlobalConfigurations.BINARY_MAXIMUM_DURATION.TicksTelroLor)
                {
                    calculationType = FENROBEX.Data.Configurations.Enums.CalculationTypeEnum.Indirect;
                    FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter stdMeasurementParam = measurementParam as FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter;
                    if (stdMeasurementParam != null)
                    {
                        if( (stdMeasurementParam.Group == FENROBEX.Data.Measurements.Enums.Group.RMS)||
                            (stdMeasurementParam.Group == FENROBEX.Data.Measurements.Enums.Group.RMSWave) || 
                            (stdMeasurementParam.Group == FENROBEX.Data.Measurements.Enums.Group.RMSHalfCycle) ||
                            (stdMeasurementParam.Group == FENROBEX.Data.Measurements.Enums.Group.Voltage_RMS) ||
                            (stdMeasurementParam.Group == FENROBEX.Data.Measurements.Enums.Group.VoltageRMSWave) ||
                            (stdMeasurementParam.Group == FENROBEX.Data.Measurements.Enums.Group.VoltageRMSHalfCycle))
                        {
                            measurementParam.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.Default;
                        }
                        else
                        {
                            measurementParam.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.QSamples;
                        }

                    }
                    else
                    {
                        measurementParam.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.Default;
                    }
                    doReturnParmToQsmaple = true;
                }
                else
                {
                    FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter stdMeasurementParam = measurementParam as FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter;
                    // A short raw request for MagPhaseNeg is still fetched as QSamples, and it is
                    // flagged so the result parameter is set to QSamples again.
                    if (stdMeasurementParam!=null && stdMeasurementParam.Group==FENROBEX.Data.Measurements.Enums.Group.MagPhaseNeg)
                    {
                        measurementParam.Quantity = FENROBEX.Data.Measurements.Enums.QuantityEnum.QSamples;
                        doReturnParmToQsmaple = true;
                    }
                }
            }


        }

        /// <summary>
        /// Replaces the sync interval with one built from the request length. The tick count is
        /// divided by 1000000 with integer division before the conversion to seconds, so a
        /// remainder is dropped: for example, 2,500,000 becomes 2.
        /// </summary>
        private void GetNewSyncForStatisticsParam(ref FENROBEX.Data.Measurements.MeasurementParameterBase measurementParam, long duration)
        {
            double duration1 = new PQZTimeSpan(duration / 1000000).TotalSeconds;
            measurementParam.SyncInterval = new FENROBEX.Data.Measurements.SyncInterval(duration1);
        }
        /// <summary>
        /// Accumulates the overall statistics and the statistics inside the lowRange to highRange
        /// range, then builds the histogram. Samples with status Bad are ignored entirely. NaN
        /// values are neither counted nor averaged, and because comparisons with NaN are false they
        /// never change the minimum or maximum. dataTimeStartEndVector must have an entry for every
        /// value, at the same index.
        /// </summary>
        private FENROBEX.Data.Measurements.Statistics.RegularStatisticParameterValue BuildStatisticParameterFromData(FENROBEX.Data.Measurements.MeasurementParameterAndValues parameterAndValue, List<System.Tuple<PQZDateTime, PQZDateTime>> dataTimeStartEndVector, uint numOfRanges, float lowRange, float highRange,float lowPercentage,float highPercentage, bool findRangeAutomatic, bool includeFlagData, System.Collections.Generic.List<System.Tuple<TelroLor.PQZDateTime, TelroLor.PQZDateTime>> eventsStartAndEndTime)
        {
            // A failed data status is passed through unchanged, without statistics or histogram.
            if (parameterAndValue.Status != FENROBEX.Data.Common.PQZStatus.OK)
            {
                return new FENROBEX.Data.Measurements.Statistics.RegularStatisticParameterValue(parameterAndValue.MeasurementParameter, parameterAndValue.Status);
            }

            FENROBEX.Data.Measurements.Statistics.StatisticsMeasurementInfo statistics = new FENROBEX.Data.Measurements.Statistics.StatisticsMeasurementInfo();
            FENROBEX.Data.Measurements.Statistics.StatisticsMeasurementInfo rangeStatistics = new FENROBEX.Data.Measurements.Statistics.StatisticsMeasurementInfo();
            List<double> totalStatisticData = new List<double>();
            List<double> rangedStatisticData = new List<double>();

            FENROBEX.Data.Measurements.Enums.Group group;
            // Parameters that are not StandardMeasurementParameter are treated as group Other. The
            // group's type decides whether the values are read as byte (BOOL) or float.
            FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter booleenParam = parameterAndValue.MeasurementParameter as FENROBEX.Data.Measurements.StandardParameter.StandardMeasurementParameter;
            if (booleenParam != null)
            {
                group = booleenParam.Group;
            }
            else
            {
                group = FENROBEX.Data.Measurements.Enums.Group.Other;
            }
            var resultType = FENROBEX.Data.Measurements.MeasurementParameterFactory.GetTypeFromGroup(group);
            // flagsEventIndex only moves forward and is never reset per sample. This is correct
            // only if both the samples and the events are in ascending time order.
            int flagsEventIndex = 0;
            for (int i = 0; i < parameterAndValue.MeasurementValues.Count; i++)
            {
                bool dataInFlagEvent = false;

                while (flagsEventIndex < eventsStartAndEndTime.Count)
                {
                    // Events that end at or before the sample's start can no longer touch this
                    // sample or any later one, so they are skipped for good. A sample that starts
                    // exactly when an event ends is therefore not flagged.
                    if (eventsStartAndEndTime[flagsEventIndex].Item2 <= dataTimeStartEndVector[i].Item1)
                    {
                        flagsEventIndex++;
                    }
                    else
                    {
                        // Both bounds are inclusive, so a sample that ends exactly when an event
                        // starts counts as flagged. If the sample ends before the event starts,
                        // the search stops and the event is kept for later samples. Given the
                        // check above, one of these branches always applies, so the loop cannot
                        // spin without moving forward.
                        if (dataTimeStartEndVector[i].Item2 >= eventsStartAndEndTime[flagsEventIndex].Item1 &&
                            dataTimeStartEndVector[i].Item1 <= eventsStartAndEndTime[flagsEventIndex].Item2)
                        {
                            dataInFlagEvent = true;
                            break;
                        }
                        else if (dataTimeStartEndVector[i].Item2 < eventsStartAndEndTime[flagsEventIndex].Item1)
                        {
                            break;
                        }
                    }
                }

                float val;
                FENROBEX.Data.Common.Values.DataValueStatus status;
                if (resultType == FENROBEX.Data.Configurations.Enums.FENROBEXType.BOOL)
                {
                    FENROBEX.Data.Common.Values.BaseDataValue<byte> tmpVal = parameterAndValue.MeasurementValues[i] as FENROBEX.Data.Common.Values.BaseDataValue<byte>;
                    val = tmpVal.Value;
                    status = tmpVal.Status;
                }
                else
                {
                    FENROBEX.Data.Common.Values.BaseDataValue<float> tmpVal = parameterAndValue.MeasurementValues[i] as FENROBEX.Data.Common.Values.BaseDataValue<float>;
                    val = tmpVal.Value;
                    status = tmpVal.Status;
                }

                if (status != FENROBEX.Data.Common.Values.DataValueStatus.Bad)
                {
                    // CountFlagged counts every non-bad flagged sample, including those that
                    // includeFlagData leaves out of min, max and average.
                    if (dataInFlagEvent)
                    {
                        statistics.CountFlagged++;
                    }

                    // Flagged samples reach the minimum, maximum and average only when
                    // includeFlagData is set. Unflagged samples always do.
                    if (!dataInFlagEvent || includeFlagData)
                    {
                        if (val < statistics.MinValue)
                        {
                            statistics.MinValue = val;
                        }
                        if (val > statistics.MaxValue)
                        {
                            statistics.MaxValue = val;
                        }
                        if (!float.IsNaN((float)val))
                        {
                            // AvgValue holds a running sum here. It is divided by Count only after
                            // the loop.
                            statistics.AvgValue += val;
                            totalStatisticData.Add(val);
                            statistics.Count++;
                        }
                    }
                    // A manual range collects a second set of statistics over values from lowRange
                    // to highRange, both ends included. Values below lowRange that are not
                    // excluded for being flagged are counted in CountPreviousValues. Values above
                    // highRange are not counted anywhere in the range statistics.
                    if (!findRangeAutomatic)
                    {
                        if (val >= lowRange && val <= highRange)
                        {
                            if (dataInFlagEvent)
                            {
                                rangeStatistics.CountFlagged++;
                            }

                            if (!dataInFlagEvent || includeFlagData)
                            {
                                if (val < rangeStatistics.MinValue)
                                {
                                    rangeStatistics.MinValue = val;
                                }
                                if (val > rangeStatistics.MaxValue)
                                {
                                    rangeStatistics.MaxValue = val;
                                }
                                if (!float.IsNaN((float)val))
                                {
                                    rangeStatistics.AvgValue += val;
                                    rangedStatisticData.Add(val);
                                    rangeStatistics.Count++;
                                }


                               
                            }
                        }
                        else if (val < lowRange)
                        {
                            if (!dataInFlagEvent || includeFlagData)
                            {
                                rangeStatistics.CountPreviousValues++;
                            }
                        }
                    }
                }


            }

            // Both lists are sorted because GetRangeData scans its bins forward only and expects
            // ascending values.
            totalStatisticData.Sort();
            rangedStatisticData.Sort();
            //Calculate std & avg
            if (findRangeAutomatic)
            {
                // In automatic mode the histogram spans the observed minimum to maximum of the
                // included values.
                lowRange = statistics.MinValue;
                highRange = statistics.MaxValue;
            }

            List<double> data = null;
            // Overall statistics are finished only when at least one value was kept. In that case
            // the histogram uses the overall data, unless range data replaces it below.
            if (totalStatisticData.Count > 0)
            {
                statistics.AvgValue /=  statistics.Count;
                statistics.StdDeviation = (float)FENROBEX.Data.MathProcessor.CalculationUtils.CalculateStdDev(totalStatisticData);
                statistics.PercentageLowValue = (float)FENROBEX.Data.MathProcessor.CalculationUtils.Percentile(totalStatisticData, lowPercentage, true);
                statistics.PercentageHighValue = (float)FENROBEX.Data.MathProcessor.CalculationUtils.Percentile(totalStatisticData, highPercentage, true);
                data = totalStatisticData;
            }

            // If the range is automatic, or a manual range captured no values, the range
            // statistics become the same object as the overall statistics. Counts gathered only
            // for the range, such as CountPreviousValues, are then dropped. In the second case the
            // histogram still uses the overall data with the manual bounds.
            if (!findRangeAutomatic && rangedStatisticData.Count>0)
            {
                rangeStatistics.AvgValue /= rangeStatistics.Count;
                rangeStatistics.StdDeviation = (float)FENROBEX.Data.MathProcessor.CalculationUtils.CalculateStdDev(rangedStatisticData);
                rangeStatistics.PercentageLowValue = (float)FENROBEX.Data.MathProcessor.CalculationUtils.Percentile(rangedStatisticData, lowPercentage, true);
                rangeStatistics.PercentageHighValue = (float)FENROBEX.Data.MathProcessor.CalculationUtils.Percentile(rangedStatisticData, highPercentage, true);
                data = rangedStatisticData;
            }
            else
            {
                rangeStatistics = statistics;
            }

            //Calculate histogram
            List<uint> histogram = null;
            FENROBEX.Data.Measurements.Statistics.RegularStatisticParameterValue retVal;
            // With no usable values at all, the result carries Bad_ValueOutOfRange_PartOfData and
            // a null histogram, while still returning the statistics objects and the range bounds.
            if (data != null)
            {
                histogram = GetRangeData(numOfRanges, lowRange, highRange, data).ToList();
                retVal = new FENROBEX.Data.Measurements.Statistics.RegularStatisticParameterValue(parameterAndValue.MeasurementParameter, FENROBEX.Data.Common.PQZStatus.OK, histogram, lowRange, highRange, statistics, rangeStatistics);
            }
            else
            {
                retVal = new FENROBEX.Data.Measurements.Statistics.RegularStatisticParameterValue(parameterAndValue.MeasurementParameter, FENROBEX.Data.Common.PQZStatus.Bad_ValueOutOfRange_PartOfData, histogram, lowRange, highRange, statistics, rangeStatistics);
            }


            
            
            return retVal;
        }

        /// <summary>
        /// Reports Bad_NumberOfDataValues_ExceedsTheLimit when the point count for this parameter
        /// over the duration reaches the limit. Statistics requests use
        /// MAX_NUMBER_OF_POINTS_FOR_STATISTIC_REQUEST, and other requests use the configured
        /// MaxNumberOfPoints.
        /// </summary>
        private PQZStatus IsParameterValid(FENROBEX.Data.Measurements.MeasurementParameterBase param, long duration,bool isStatisticRequest)
        {
            PQZTimeSpan durationSpan = new PQZTimeSpan(duration);


            Int64 tmpSamplesCount = GetRequestedNumOfPointsInResponseTimeLine(param, duration, 0, 1);
            int maxPoints = FENROBEX.Server.Common.GlobalConfigurations.FENROBEXGlobalConfigurations.Instance.MaxNumberOfPoints;

            if (isStatisticRequest)
            {
                maxPoints = MAX_NUMBER_OF_POINTS_FOR_STATISTIC_REQUEST;
            }

            // The comparison is at-or-above, so a count equal to the limit is already rejected.
            if (tmpSamplesCount >= maxPoints)
            {
                return FENROBEX.Data.Common.PQZStatus.Bad_NumberOfDataValues_ExceedsTheLimit;
            }

            return FENROBEX.Data.Common.PQZStatus.OK;

        }

        /// <summary>
        /// Counts the sorted values into numOfRange equal-width bins between minValue and maxValue.
        /// For example, with bounds 0 to 8 and 4 bins, each bin is 2 wide, and the values 0, 1, 2
        /// and 8 give counts 3, 0, 0 and 1. Values above maxValue get index -1 and are not counted.
        /// Values below minValue land in bin 0. If minValue equals maxValue, the width is 0 and
        /// every value at that bound goes to bin 0.
        /// </summary>
        private uint[] GetRangeData(uint numOfRange, double minValue, double maxValue, List<double> data)
        {
            uint[] histo = new uint[numOfRange];
            double rangeValue = (maxValue - minValue) / numOfRange;
            int lastIndex = 1; //As the data sorted we don't need to start the search from the begining of the range, start at index 1 because we need to take 0 only if the value it's the minValue
            foreach (double item in data)
            {
                int index = GetDataIndex(item, minValue, rangeValue, (int)numOfRange, lastIndex);
                if (index != -1)
                {
                    histo[index]++;
                    // The next search resumes from the bin just found. This works only because the
                    // data arrive sorted.
                    lastIndex = index;
                }
            }

            return histo;
        }


        /// <summary>
        /// Moves lastIndex up until the bin's upper edge, minValue + lastIndex * rangeValue,
        /// reaches dataVal or the last edge is passed, then returns the bin below that edge. Upper
        /// edges are inclusive: with edges every 2 from 0, the value 2 goes to bin 0, not bin 1.
        /// Starting from lastIndex 0, the value 0 stays in bin 0, because the loop never moves and
        /// the lastIndex 0 case falls through to the second branch.
        /// </summary>
        private int GetDataIndex(double dataVal, double minValue, double rangeValue, int numOfRanges, int lastIndex)
        {
            for (; dataVal > minValue + (lastIndex * rangeValue) && lastIndex < numOfRanges; lastIndex++) ;
            if (minValue + (lastIndex * rangeValue) >= dataVal && lastIndex != 0)
            {
                return lastIndex - 1;
            }
            else if (lastIndex < numOfRanges)
            {
                return lastIndex;
            }

            // Reached only when the scan has run past the last bin and dataVal is still above
            // maxValue.
            return -1;
        }
        #endregion

        /// <summary>
        /// Expands each input byte into eight output bytes of 0 or 1, most significant bit first.
        /// For example, an input byte of 0xA0 becomes 1, 0, 1, 0, 0, 0, 0, 0. Output index i*8+j
        /// must exist, so NUMBER_OF_DIGITAL_SAMPLES_PER_CYCLE needs to be at least eight times
        /// ANALOG_16_FACTOR.
        /// </summary>
        private byte[] ConvertDigitalData(byte[] data)
        {
            // Only input of exactly ANALOG_16_FACTOR bytes is accepted. Any other length throws
            // ArgumentException.
            if (data.Length != ANALOG_16_FACTOR)
            {
                throw new ArgumentException("Digital can convert only " + ANALOG_16_FACTOR + " bytes data");
            }

            byte[] ret = new byte[NUMBER_OF_DIGITAL_SAMPLES_PER_CYCLE];

            for (int i = 0; i < data.Length; i++)
            {
                UInt32 tmpMast = 128;
                for (int j = 0; j < 8; j++)
                {
                    // Masking with 128 keeps only the top bit, giving 128 or 0, and shifting right
                    // by 7 turns that into 1 or 0.
                    ret[i * 8 + j] = (byte)(data[i] & tmpMast);
                    ret[i * 8 + j] = (byte)(ret[i * 8 + j] >> 7);
                    // Shifting the input byte left brings the next bit to the top. This writes
                    // into the caller's array, so after eight shifts every input byte is 0.
                    data[i] <<= 1;
                }
            }
            return ret;
        }

    }
}

/*
 * Computes one load current value for each requested parameter, first resolving channel parameters
 * to their associated feeder. Per feeder configuration, the value is a fixed configured current, a
 * value taken from compliance data, or the mean of currents read at the maximum demand of each of
 * the last twelve months. For each month, the historical path checks data completeness, finds the
 * peak demand interval with one GetDataAsync request and FindTimeOfMaxDemandValue, then reads
 * quantities inside that interval with a second request reduced by CalcAvgRMSValue. If no month
 * yields a value, the same lookup runs for the start month, clipped to the recorded history.
 */
using Common.Logging;
using Polly;
using FENROBEX.CommonTask;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using TelroLor;
using FENROBEX.G4.Json;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEX.Service.FENROBEXService
    {

        /// <summary>
        /// Calculates the load current of each parameter's feeder, from a fixed configured value,
        /// a compliance value or the currents at the monthly maximum demand intervals
        /// </summary>
        private async Task<MeasurementParameterAndValuesContainer> CreateDataForILParameters(long startTimeOriginal,
            long endTimeOriginal, long startTimeAfterShift, long endTimeAfterShift, long timeShift, 
            List<StandardMeasurementParameter> ILParameters, List<long> finalStartTimeList,
            List<long> finalEndTimeList, bool noSyncNeeded, int wishNumOfPoints, FENROBEXLocalComponent ILCompObject, 
            long clientUTCOffset, bool isMondayStartOfWeek, bool isNeededCycleTypeSync, PQZTimeSpan syncDuration, 
            MeasurementParameterAndValuesContainer parmatersContainer, 
            Dictionary<PhaseMeasurementEnum, double> ILValueFromCompliance, TimeZoneInfo timeZoneInfo = null)
        {

            // Passed by ref to GetLastTopology for the whole loop and keyed by feeder number, so
            // any entries it stores persist from one parameter to the next.
            Dictionary<uint, TopologyEnum> feederTopologyWaveFormCache = new Dictionary<uint, TopologyEnum>();
            foreach (var il in ILParameters)
            {
                // Every calculation below works per feeder. A channel parameter is replaced by an
                // equivalent feeder parameter, while il itself stays the key under which results
                // are added.
                NetworkFeederMeasurementParameter feederParam = il as NetworkFeederMeasurementParameter;
                if (feederParam == null)
                {
                    // Precondition: each parameter is either a feeder or a channel parameter,
                    // because chParam is dereferenced on the next line without a null check.
                    ChannelMeasurementParameter chParam = il as ChannelMeasurementParameter;
                    // The channel's feeder comes from the last configuration record within the
                    // original, unshifted range, so a channel reassigned during the range resolves
                    // to its latest feeder.
                    var chLastRecord = ILCompObject.GetChannelConfigurationByTime(chParam.ChannelNumber,
                                                                                  StandardConfigurationEnum.ASSOCIATED_FEEDER_NO,
                                                                                  FENROBEXType.UINT4,
                                                                                  startTimeOriginal,
                                                                                  endTimeOriginal).GetLastItem();
                    uint afeederNum = (chLastRecord.Value as FENROBEXValue<uint>).Value;

                    // The channel's phase on that feeder is read the same way, from the last
                    // record in the range.
                    var phVal = ILCompObject.GetChannelConfigurationByTime(chParam.ChannelNumber,
                                                                    StandardConfigurationEnum.ASSOCIATED_FEEDER_PHASE,
                                                                    FENROBEXType.UINT4,
                                                                    startTimeOriginal,
                                                                    endTimeOriginal).GetLastItem();

                    // The stored UINT4 value is narrowed to a byte and treated as a tag before
                    // TagPhaseUtils maps it to a phase.
                    PhaseMeasurementEnum phase = TagPhaseUtils.ConvertTagToPhase(
                        (TagConfigEnum)(byte)(phVal.Value as FENROBEXValue<uint>).Value);
                    // Only the feeder number and phase come from configuration; sync interval,
                    // calculation base, quantity and averaging type are copied from the channel
                    // parameter.
                    feederParam = new NetworkFeederMeasurementParameter(0, 0, afeederNum, phase, Group.RMSAndLL_Avg, il.SyncInterval, il.CalcultionBase, il.Quantity, il.AvgType);
                }

                // Default when the feeder has no MG_IL_CALC_TYPE configuration; it is also the
                // only mode that picks the quantities to read by wiring topology below.
                ILCalcTypeEnum calcType = ILCalcTypeEnum.ConvertPowerDataToCurrent;

                NetworkFeederConfiguration ilCalcTypeConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.MG_IL_CALC_TYPE,
                                                                                             FENROBEXType.UINT1,
                                                                                             feederParam.FeederNumber, false);

                // The configured byte is cast straight to the enum, so any stored value overrides
                // the default.
                if (ILCompObject.TryGetLastConfiguration(ilCalcTypeConfig, out byte ilCalcTypeSBte))
                    calcType = (ILCalcTypeEnum)ilCalcTypeSBte;

                // Fixed rated current mode reads no measurements. The configured value is reported
                // with OK status, or NonDetermine with no values when the feeder has none
                // configured. Either way the loop moves on to the next parameter.
                if (calcType == ILCalcTypeEnum.FixedRatedCurrent)
                {
                    NetworkFeederConfiguration fixedILConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.MG_FIXED_CURRENT_VALUE,
                                                                                              FENROBEXType.REAL4,
                                                                                              feederParam.FeederNumber, false);

                    if (ILCompObject.TryGetLastConfiguration(fixedILConfig, out float ilFixedFLT))
                        parmatersContainer.Add(il,
                                               new List<BaseValue>()
                                               {
                                                      new BaseDataValue<float>(ilFixedFLT, FENROBEXType.REAL4, DataValueStatus.Valid)
                                               },
                                               PQZStatus.OK);
                    else
                        parmatersContainer.Add(il,
                                               null,
                                               PQZStatus.NonDetermine);
                    continue;
                }

                else if (ILValueFromCompliance != null)
                {
                    // Only a compliance value for the feeder parameter's phase is used. When the
                    // dictionary lacks that phase, control falls through to the historical
                    // calculation.
                    if (ILValueFromCompliance.TryGetValue(feederParam.Phase, out double compVal))
                    {
                        var listComp = new List<BaseValue>()
                        {
                                   new BaseDataValue<float>((float)compVal, FENROBEXType.REAL4, DataValueStatus.Valid)
                        };
                        parmatersContainer.Add(il,
                                               listComp,
                                               PQZStatus.OK);

                        // Returns at once with the container as filled so far, so later parameters
                        // in the list and the time-list handling at the end of the method are not
                        // reached.
                        return parmatersContainer;
                    }
                }

                // Built from endTimeOriginal, so the search is anchored to the month in which the
                // requested range ends.
                PQZDateTime startTimeOriginalDt = new PQZDateTime(endTimeOriginal);
                PQZDateTime monthLnDt = new PQZDateTime(startTimeOriginalDt.Year, startTimeOriginalDt.Month, 1);
                PQZDateTime firstMonthToCheckDt = new PQZDateTime(monthLnDt.TicksTelroLor);
                // Stepping back a year from the first day of that month gives the start of twelve
                // month-long windows. If the range ends in month M, the loop examines months M-12
                // through M-1 and leaves the partial month M out.
                firstMonthToCheckDt = firstMonthToCheckDt.AddYears(-1);
                PQZDateTime firstMonthToCheckInitDt = new PQZDateTime(firstMonthToCheckDt.TicksTelroLor);

                // The energy interval setting is handed to both ConvertDemandParamToEnergyParam
                // and FindTimeOfMaxDemandValue; whether the lookup succeeded is not checked.
                StandardConfiguration ilEnergyIntervalConfig = new StandardConfiguration(StandardConfigurationEnum.MG_ENERGY_INTERVAL,
                                                                                         FENROBEXType.UINT1);
                ILCompObject.TryGetLastConfiguration(ilEnergyIntervalConfig, out byte energyIntervalSBte);
                EnergyIntervalEnum energyIntervalVal = (EnergyIntervalEnum)energyIntervalSBte;

                // Peak demand locator: the absolute QSUM of the feeder's average phase over 15
                // minute maximum intervals, whose month of data FindTimeOfMaxDemandValue searches.
                NetworkFeederMeasurementParameter sumAvgPrm;
                sumAvgPrm = feederParam.Clone() as NetworkFeederMeasurementParameter;
                sumAvgPrm.Group = Group.ValueA;
                sumAvgPrm.Phase = PhaseMeasurementEnum.Avg;
                sumAvgPrm.SyncInterval = new SyncInterval(IntervalSynchronized.MAX15MIN);
                sumAvgPrm.Quantity = QuantityEnum.QSUM;
                sumAvgPrm.CalcultionBase = CalculationBase.Absolute;
                var sumAvgList = new List<MeasurementParameterBase>();
                sumAvgList.Add(sumAvgPrm);


                var ilParamListForAlgo = new List<MeasurementParameterBase>();

                // In power-conversion mode, the quantities read at the demand peak depend on the
                // feeder's wiring topology, looked up for the shifted range.
                if (calcType == ILCalcTypeEnum.ConvertPowerDataToCurrent)
                {
                    var topology = this.GetLastTopology(feederParam.FeederNumber,
                                                        ILCompObject,
                                                        startTimeAfterShift,
                                                        endTimeAfterShift,
                                                        ref feederTopologyWaveFormCache);
                    // 2W5 and 2W4 read L1 alone, 3W4 reads U12 alone, 4W5 reads U12, U23 and U31,
                    // and any other topology reads L1, L2 and L3, all as 15 minute RMS averages.
                    switch (topology)
                    {
                        case TopologyEnum._2W5:
                        case TopologyEnum._2W4:
                            NetworkFeederMeasurementParameter l1Val = feederParam.Clone() as NetworkFeederMeasurementParameter;
                            l1Val.Group = Group.RMS;
                            l1Val.SyncInterval = new SyncInterval(IntervalSynchronized.MAX15MIN);
                            l1Val.Quantity = QuantityEnum.STD;
                            l1Val.AvgType = AvgCalculationType.Avg15MIN;
                            l1Val.Phase = PhaseMeasurementEnum.L1;
                            ilParamListForAlgo.Add(l1Val);
                            break;
                        case TopologyEnum._3W4:
                            NetworkFeederMeasurementParameter l12Val = feederParam.Clone() as NetworkFeederMeasurementParameter;
                            l12Val.Group = Group.RMS;
                            l12Val.SyncInterval = new SyncInterval(IntervalSynchronized.MAX15MIN);
                            l12Val.Quantity = QuantityEnum.STD;
                            l12Val.AvgType = AvgCalculationType.Avg15MIN;
                            l12Val.Phase = PhaseMeasurementEnum.U12;
                            ilParamListForAlgo.Add(l12Val);
                            break;
                        case TopologyEnum._4W5:
                            NetworkFeederMeasurementParameter u12Val = feederParam.Clone() as NetworkFeederMeasurementParameter;
                            u12Val.Group = Group.RMS;
                            u12Val.SyncInterval = new SyncInterval(IntervalSynchronized.MAX15MIN);
                            u12Val.Quantity = QuantityEnum.STD;
                            u12Val.AvgType = AvgCalculationType.Avg15MIN;
                            u12Val.Phase = PhaseMeasurementEnum.U12;

                            // Cloned from the already configured U12 parameter, so only the phase
                            // differs.
                            NetworkFeederMeasurementParameter u23Val = u12Val.Clone() as NetworkFeederMeasurementParameter;
                            u23Val.Phase = PhaseMeasurementEnum.U23;

                            NetworkFeederMeasurementParameter u31Val = u12Val.Clone() as NetworkFeederMeasurementParameter;
                            u31Val.Phase = PhaseMeasurementEnum.U31;

                            ilParamListForAlgo.Add(u12Val);
                            ilParamListForAlgo.Add(u23Val);
                            ilParamListForAlgo.Add(u31Val);
                            break;
                        default:
                            NetworkFeederMeasurementParameter u1Val = feederParam.Clone() as NetworkFeederMeasurementParameter;
                            u1Val.Group = Group.RMS;
                            // Unlike the other cases, this branch also forces an absolute
                            // calculation base, which the L2 and L3 clones inherit.
                            u1Val.CalcultionBase = CalculationBase.Absolute;
                            u1Val.SyncInterval = new SyncInterval(IntervalSynchronized.MAX15MIN);
                            u1Val.Quantity = QuantityEnum.STD;
                            u1Val.AvgType = AvgCalculationType.Avg15MIN;
                            u1Val.Phase = PhaseMeasurementEnum.L1;

                            NetworkFeederMeasurementParameter u2Val = u1Val.Clone() as NetworkFeederMeasurementParameter;
                            u2Val.Phase = PhaseMeasurementEnum.L2;

                            NetworkFeederMeasurementParameter u3Val = u1Val.Clone() as NetworkFeederMeasurementParameter;
                            u3Val.Phase = PhaseMeasurementEnum.L3;

                            ilParamListForAlgo.Add(u1Val);
                            ilParamListForAlgo.Add(u2Val);
                            ilParamListForAlgo.Add(u3Val);
                            break;
                    }
                }
                else
                {
                    // Other calculation modes read a single 15 minute RMS value on the feeder
                    // parameter's own phase, with no topology lookup.
                    NetworkFeederMeasurementParameter u12Val = feederParam.Clone() as NetworkFeederMeasurementParameter;
                    u12Val.Group = Group.RMS;
                    u12Val.SyncInterval = new SyncInterval(IntervalSynchronized.MAX15MIN);
                    u12Val.Quantity = QuantityEnum.STD;
                    u12Val.AvgType = AvgCalculationType.Avg15MIN;
                    ilParamListForAlgo.Add(u12Val);
                }

                // Holds one value per month that passed the completeness check and yielded both a
                // peak and a reduced value. Months failing any step are skipped.
                var rmsValsList = new List<double>();
                for (int monthIndex = 0; monthIndex < 12; monthIndex++)
                {
                    // End of the current month window. Every branch below moves
                    // firstMonthToCheckDt to this value, so the next iteration examines the
                    // following month.
                    PQZDateTime monthUpDt = new PQZDateTime(firstMonthToCheckDt.TicksTelroLor);
                    monthUpDt = monthUpDt.AddMonths(1);
                    // Rebuilt from sumAvgPrm each month, because the fallback below mutates the
                    // energy parameter in place.
                    var hourlyParams = this.ConvertDemandParamToEnergyParam(sumAvgPrm,
                                                                            true,
                                                                            energyIntervalVal);
                    hourlyParams.Quantity = QuantityEnum.QSUM;
                    var hourlyParamsList = new List<MeasurementParameterBase>()
                    {
                        hourlyParams
                    };

                    // The percentage result is keyed by the parameter object, so the same
                    // hourlyParams instance serves for both the query and the lookup.
                    var dataPercentageResult = ILCompObject.GetHistoricalPrmDataPercentage(firstMonthToCheckDt.TicksTelroLor,
                                                                                           monthUpDt.TicksTelroLor,
                                                                                            hourlyParamsList);
                    var percentage = dataPercentageResult[hourlyParams];

                    // NaN or anything below 100 percent counts as incomplete. The retry changes
                    // hourlyParams in place, and since hourlyParamsList holds that same instance,
                    // the second query asks for the 30 day QAVG form. The month is skipped only if
                    // that is incomplete too.
                    if (double.IsNaN(percentage) || percentage < 100.0)
                    {
                        hourlyParams.SyncInterval = new SyncInterval(IntervalSynchronized.MAX30DAY);
                        hourlyParams.Quantity = QuantityEnum.QAVG;

                        dataPercentageResult = ILCompObject.GetHistoricalPrmDataPercentage(firstMonthToCheckDt.TicksTelroLor,
                                                                                           monthUpDt.TicksTelroLor,
                                                                                           hourlyParamsList);
                        percentage = dataPercentageResult[hourlyParams];

                        if (double.IsNaN(percentage) || percentage < 100.0)
                        {
                            firstMonthToCheckDt = new PQZDateTime(monthUpDt.TicksTelroLor);
                            continue;
                        }
                    }

                    // First request: the whole month of the demand locator, from which
                    // FindTimeOfMaxDemandValue returns the peak time and the end of its interval.
                    GetBaseDataRecord getBaseDataRc = new GetBaseDataRecord(ILCompObject.CompGuid,
                                                                            firstMonthToCheckDt.TicksTelroLor,
                                                                            monthUpDt.TicksTelroLor,
                                                                            sumAvgList, CalculationTypeEnum.BaseRequest);
                    var currentRcCrm = await GetDataAsync(getBaseDataRc, false, false);
                    var currentRc = currentRcCrm.Item1;
                    if (currentRc == null || !FindTimeOfMaxDemandValue(currentRc, energyIntervalVal, out PQZDateTime maxTime, out PQZDateTime lastInterval))
                    {
                        firstMonthToCheckDt = new PQZDateTime(monthUpDt.TicksTelroLor);
                        continue;
                    }

                    // Second request: narrows to the peak interval, from maxTime to lastInterval,
                    // and reads the quantities chosen above for this feeder.
                    GetBaseDataRecord getBaseDataRc2 = new GetBaseDataRecord(ILCompObject.CompGuid,
                                                                             maxTime.TicksTelroLor,
                                                                             lastInterval.TicksTelroLor,
                                                                             ilParamListForAlgo, CalculationTypeEnum.BaseRequest);
                    var currentRc2Crm = await GetDataAsync(getBaseDataRc2, false, false);
                    var currentRc2 = currentRc2Crm.Item1;
                    // CalcAvgRMSValue reduces those readings to one value according to calcType. A
                    // month where it fails still advances to the next window but adds nothing.
                    if (this.CalcAvgRMSValue(currentRc2, calcType, out double rmsVal))
                    {
                        rmsValsList.Add(rmsVal);
                        firstMonthToCheckDt = new PQZDateTime(monthUpDt.TicksTelroLor);
                        monthUpDt = new PQZDateTime();
                        currentRc = null;
                    }
                    else
                    {
                        firstMonthToCheckDt = new PQZDateTime(monthUpDt.TicksTelroLor);
                    }
                }
                // Fallback when none of the twelve months gave a value: the month containing the
                // start of the original range is used instead, with its bounds clipped to the
                // recorded history start and end.
                if (rmsValsList.Count == 0)
                {
                    ILCompObject.TryGetLastConfiguration(StandardConfigurationEnum.HIST_START_TIME, out PQZDateTime firstHist);
                    ILCompObject.TryGetLastConfiguration(StandardConfigurationEnum.HIST_END_TIME, out PQZDateTime lastHist);

                    PQZDateTime startTimeOriginalDta = new PQZDateTime(startTimeOriginal);
                    PQZDateTime monthStartDt = new PQZDateTime(startTimeOriginalDta.Year, startTimeOriginalDta.Month, 1);
                    PQZDateTime monthEndDt = monthStartDt.AddMonths(1);
                    long startMonthTicks = monthStartDt.TicksTelroLor;
                    // For example, if history begins partway through that month, the request
                    // starts at the history start rather than on the first day.
                    if (monthStartDt < firstHist)
                        startMonthTicks = firstHist.TicksTelroLor;

                    long endMonthTicks = monthEndDt.TicksTelroLor;
                    if (monthEndDt > lastHist)
                        endMonthTicks = lastHist.TicksTelroLor;

                    // When the month and the history range do not overlap there is nothing to
                    // read, so the parameter is marked NonDetermine.
                    if (lastHist.TicksTelroLor < startMonthTicks ||
                        firstHist.TicksTelroLor > endMonthTicks)
                    {
                        parmatersContainer.Add(il,
                                               null,
                                               PQZStatus.NonDetermine);
                        continue;
                    }
                    // Same two-step lookup as in the monthly loop: find the peak demand interval,
                    // then reduce the chosen quantities inside it.
                    GetBaseDataRecord getBaseDataRc = new GetBaseDataRecord(ILCompObject.CompGuid,
                                                                            startMonthTicks,
                                                                            endMonthTicks,
                                                                            sumAvgList, CalculationTypeEnum.BaseRequest);
                    var currentRcCrm = await GetDataAsync(getBaseDataRc, false, false);
                    var currentRc = currentRcCrm.Item1;
                    if (currentRc == null || !FindTimeOfMaxDemandValue(currentRc, energyIntervalVal, out PQZDateTime maxTime, out PQZDateTime lastInterval))
                    {
                        parmatersContainer.Add(il,
                                               null,
                                               PQZStatus.NonDetermine);
                        continue;
                    }

                    GetBaseDataRecord getBaseDataRc2 = new GetBaseDataRecord(ILCompObject.CompGuid,
                                                                             maxTime.TicksTelroLor,
                                                                             lastInterval.TicksTelroLor,
                                                                             ilParamListForAlgo, CalculationTypeEnum.BaseRequest);
                    var currentRc2Crm = await GetDataAsync(getBaseDataRc2, false, false);
                    var currentRc2 = currentRc2Crm.Item1;
                    // A value is reported with OK status; any failure in this fallback marks the
                    // parameter NonDetermine with no values.
                    if (CalcAvgRMSValue(currentRc2, calcType, out double rmsVal))
                    {
                        var rmsValsLst = new List<BaseValue>()
                        {
                            new BaseDataValue<float>((float)rmsVal, FENROBEXType.REAL4, DataValueStatus.Valid)
                        };
                        parmatersContainer.Add(il,
                                               rmsValsLst,
                                               PQZStatus.OK);
                        continue;
                    }
                    else
                    {
                        parmatersContainer.Add(il,
                                               null,
                                               PQZStatus.NonDetermine);
                        continue;
                    }
                }
                else
                {
                    // Plain mean with equal weight per month. For example, three usable months of
                    // 100, 110 and 120 give 110, stored as a float.
                    double rmsVal = rmsValsList.Average();
                    var rmsValsLst = new List<BaseValue>()
                        {
                            new BaseDataValue<float>((float)rmsVal, FENROBEXType.REAL4, DataValueStatus.Valid)
                        };
                    parmatersContainer.Add(il,
                                           rmsValsLst,
                                           PQZStatus.OK);
                    continue;
                }
            }

            // Only finalStartTimeList is checked for null, so finalEndTimeList must be non-null
            // whenever it is. New lists assigned here replace only the local references; entries
            // added to lists the caller passed in stay visible to it.
            if (finalStartTimeList == null)
            {
                finalStartTimeList = new List<long>();
                finalEndTimeList = new List<long>();
            }
            // When no time slots were supplied, the shifted range becomes the single slot,
            // provided at least one parameter was requested.
            if (finalStartTimeList.Count == 0 && ILParameters.Count > 0)
            {
                finalStartTimeList.Add(startTimeAfterShift);
                finalEndTimeList.Add(endTimeAfterShift);
            }

            // The same container instance the caller passed in, now with one Add call made for
            // each parameter in ILParameters.
            return parmatersContainer;
        }
    }
}

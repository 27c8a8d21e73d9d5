/*
 * Turns a user's selection of measurement parameters into the parameter lists and time windows
 * that historical recalculation needs at each resolution. UpdateParametersForRes1Calc walks the
 * original parameters and lets ArrangeParameters rewrite groups and calculation bases in place and
 * add companion parameters. ArrangeParameters consults CheckIfNeedCalcRMSForIL through three
 * dictionaries that act as caches for one call. CalculateResolution2 recalculates the hourly
 * resolution and queues the day ranges it touched for RESOLUTION_3 in the calc table;
 * CalculateResolution3 then consumes those ranges once they are InCalc. Both map stored names
 * through ReplaceParameters and finish by removing their own InCalc records, while the 10-minute
 * and 1-hour range builders snap computed blocks onto fixed windows for a following resolution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ConfigurationValues;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Service;
using TelroLor;

namespace FENROBEX.Server.Managers.HistoryCalc
{
    public partial class FENROBEXHistoryCalcManager : FENROBEXService
    {
        /// <summary>
        /// Builds the resolution-1 recalculation list and returns it in three concatenated parts:
        /// parameters re-expressed at RES1_INTERVAL_1Min, then those re-expressed at
        /// RES1_INTERVAL_10Min, then extraParams unchanged. Each parameter in originalParamList is
        /// modified in place by ArrangeParameters and may have its Quantity set to TDD, so the
        /// caller's objects change. A V-quantity parameter that is not UserDefined and fails the
        /// first test (calculation base MAX_MIN_CycHarm, or sync differing from calculation base)
        /// matches neither branch and does not appear in the result.
        /// </summary>
        private List<MeasurementParameterBase> UpdateParametersForRes1Calc(HashSet<StandardMeasurementParameter> originalParamList, ConfigSelectedForRecalc<string> prmSelectedForRecalc, FENROBEXLocalComponent comp)
        {
            // Parameters destined for the 1-minute resolution, filled in the loop and by the
            // group-converted clones made after it.
            List<MeasurementParameterBase> userSelectedParamsToRecalc_res1 = new List<MeasurementParameterBase>();
            // Parameters whose calculation base is MAX_MIN_CycHarm; they are converted to the
            // 10-minute resolution instead of the 1-minute one.
            HashSet<MeasurementParameterBase> userSelectedParamsWithSamplingRateEqualTo10Min = new HashSet<MeasurementParameterBase>();
            // These four sets collect parameters that need a statistics counterpart; after the
            // loop each member is cloned, the clone gets a new group and is added to the 1-minute
            // list.
            HashSet<StandardMeasurementParameter> extraTHCParams = new HashSet<StandardMeasurementParameter>();
            HashSet<StandardMeasurementParameter> extraFlickerParams = new HashSet<StandardMeasurementParameter>();
            HashSet<StandardMeasurementParameter> extraUnbalanceParams = new HashSet<StandardMeasurementParameter>();
            HashSet<StandardMeasurementParameter> extraWnpParams = new HashSet<StandardMeasurementParameter>();
            // Parameters whose sync interval already matches their calculation base; appended to
            // the result without any resolution conversion.
            List<MeasurementParameterBase> extraParams = new List<MeasurementParameterBase>();
            //For sub-interval 1S the needed extra parameter depend if calculation RMS from IL is needed for specific feeder
            //in the different channel
            Dictionary<UInt32, bool> feederToIsCalcRMSForIL = new Dictionary<UInt32, bool>();
            // Together with feederToIsCalcRMSForIL these are created once per call and passed
            // down, so the feeder lookup for a channel and the IL_TYPE lookup for a feeder each
            // run at most once per call.
            Dictionary<UInt32, HashSet<UInt32>> channelToFeeders = new Dictionary<UInt32, HashSet<UInt32>>();
            Dictionary<UInt32, bool> channelToIsCalcRMSForIL = new Dictionary<UInt32, bool>();

            // Check if parameter is delta and the select sync interval and calcBase are equal
            // If it isn't different - don't need to split it to sub-intervals.
            foreach (StandardMeasurementParameter smp in originalParamList)
            {
                // A fresh list per parameter, filled by ArrangeParameters with the Group0
                // companions of this parameter only.
                List<StandardMeasurementParameter> neededExtraParams = new List<StandardMeasurementParameter>();
                // Voltage parameters whose sync interval already equals their calculation base
                // need no sub-interval split: they and their companions go straight to extraParams
                // and skip the rest of the loop body.
                if (smp.Quantity == QuantityEnum.V && smp.CalcultionBase != CalculationBase.MAX_MIN_CycHarm && GetEqualSyncAndCalcBase.IsSyncEqualToCalcBase(smp))
                {
                    ArrangeParameters(comp, feederToIsCalcRMSForIL, channelToFeeders, channelToIsCalcRMSForIL, smp, neededExtraParams);

                    extraParams.Add(smp);
                    if (neededExtraParams.Count > 0)
                    {
                        foreach (var param in neededExtraParams)
                        {
                            extraParams.Add(param);
                        }
                    }
                    continue;
                }

                // Every non-voltage parameter and every user-defined one, voltage included, is
                // routed by calculation base below; the group tests that follow see the group as
                // ArrangeParameters left it.
                if (smp.Quantity != QuantityEnum.V || smp.Group == Group.UserDefined)
                {

                    ArrangeParameters(comp, feederToIsCalcRMSForIL, channelToFeeders, channelToIsCalcRMSForIL, smp, neededExtraParams);

                    //Statistic TIF - TIF are calculate in IS16SEC. In order to calculate the TIF is IS1Min these parameters are needed
                    if (smp.Group == Group.StatisticTIF || smp.Group == Group.StatisticTIF_CYC)
                    {
                        // The same object also stays in the 1-minute or 10-minute list; only the
                        // clone made after the loop carries the StatisticTHC group.
                        extraTHCParams.Add(smp);
                    }
                    //Statistic Flicker - flicker are calculate in IS2HOUR. In order to calculate the flicker in IS1Min and IS1HOUR theses parameters are needed
                    else if (smp.Group == Group.StatisticTD)
                    {
                        extraFlickerParams.Add(smp);
                    }
                    //Statistic Unbalance Factor - UF are calculate in IS3SEC. In order to calculate the UF in IS1Min theses parameters are needed
                    else if (smp.Group == Group.StatisticHDD)
                    {
                        extraUnbalanceParams.Add(smp);
                    }
                    else if (smp.Group == Group.HARMONIC_POWER)
                    {
                        extraWnpParams.Add(smp);
                    }

                    //some of the user selected params has a different sampling rate(10Min) and a different calculation base then the user selected sampling rate(Min) and calc base(NormAggDeltaPeriodic),
                    //so we need to divide the user selected parameters in to two groups
                    //those with 10Min sampling rate in its original calculation base  => these parameters handled at the IS10MIN resolution
                    //and those with Min sampling rate and calculation base NormAggDeltaPeriodic    = > these parameter to be handled at the IS1MIN resolution
                    if (smp.CalcultionBase == CalculationBase.MAX_MIN_CycHarm)
                    {
                        // Quantity is set to TDD on the parameter object itself, so the change is
                        // also visible through originalParamList.
                        smp.Quantity = QuantityEnum.TDD;
                        userSelectedParamsWithSamplingRateEqualTo10Min.Add(smp);

                        //the same is true also for the auto-generated parameters...
                        if (neededExtraParams.Count > 0)
                        {
                            foreach (var param in neededExtraParams)
                            {
                                param.Quantity = QuantityEnum.TDD;
                                userSelectedParamsWithSamplingRateEqualTo10Min.Add(param);
                            }
                        }
                    }
                    else
                    {
                        userSelectedParamsToRecalc_res1.Add(smp);

                        //auto-generated parameters
                        if (neededExtraParams.Count > 0)
                        {
                            foreach (var param in neededExtraParams)
                            {
                                userSelectedParamsToRecalc_res1.Add(param);
                            }
                        }
                    }
                }
            }
            // The next parameters states coming from measurements, so need to convert their groups to statistics parameters
            foreach (var param in extraTHCParams)
            {
                // Cloning means the result holds both the measured-group parameter added in the
                // loop and this statistics-group copy.
                var newTHCParam = param.Clone() as StandardMeasurementParameter;
                newTHCParam.Group = Group.StatisticTHC;
                userSelectedParamsToRecalc_res1.Add(newTHCParam);
            }
            foreach (var param in extraUnbalanceParams)
            {
                var newUnbalanceParam = param.Clone() as StandardMeasurementParameter;
                newUnbalanceParam.Group = Group.StatisticHDD_AGG;
                userSelectedParamsToRecalc_res1.Add(newUnbalanceParam);
            }
            foreach (var param in extraFlickerParams)
            {
                var newFlickerParam = param.Clone() as StandardMeasurementParameter;
                newFlickerParam.Group = Group.StatisticTD_AGG;
                userSelectedParamsToRecalc_res1.Add(newFlickerParam);
            }
            foreach (var param in extraWnpParams)
            {
                var newWnpParam = param.Clone() as StandardMeasurementParameter;
                newWnpParam.Group = Group.INTER_HARMONIC_POWER;
                userSelectedParamsToRecalc_res1.Add(newWnpParam);
            }
            
            // Re-expresses each name at the 1-minute interval; the returned list is then extended
            // in place with the 10-minute conversions and the unconverted extraParams, in that
            // order.
            var userSelectedParamsToRecalc_res1_IS1min = MeasurementParamName.GetParamInAnotherResolution(RES1_INTERVAL_1Min, userSelectedParamsToRecalc_res1);

            var userSelectedParamsToRecalc_res1_IS10min = MeasurementParamName.GetParamInAnotherResolution(RES1_INTERVAL_10Min, userSelectedParamsWithSamplingRateEqualTo10Min.ToList());
            userSelectedParamsToRecalc_res1_IS1min.AddRange(userSelectedParamsToRecalc_res1_IS10min);
            userSelectedParamsToRecalc_res1_IS1min.AddRange(extraParams);

            return userSelectedParamsToRecalc_res1_IS1min;
        }

        /// <summary>
        /// Rewrites smp in place and appends the companions it needs to neededExtraParams: a Group0
        /// copy for most harmonic parameters, for InCyclDD, and for INSTANT_CURRT when RMS from IL
        /// must be calculated. The dictionaries are only passed through to CheckIfNeedCalcRMSForIL.
        /// InCyclDD returns early, so the IL, average and StatisticTD checks below never apply to
        /// it, and a harmonic InCyclDD parameter receives two Group0 companions, one from each
        /// block.
        /// </summary>
        private static void ArrangeParameters(FENROBEXLocalComponent comp, Dictionary<UInt32, bool> feederToIsCalcRMSForIL, Dictionary<UInt32, HashSet<UInt32>> channelToFeeders, Dictionary<UInt32, bool> channelToIsCalcRMSForIL, StandardMeasurementParameter smp, List<StandardMeasurementParameter> neededExtraParams)
        {
            //First check if measurement that count on harmonics all harmonics.
            if (smp.IsHarmonicParameter)
            {
                // An explicit harmonic range collapses to HarmonicNum -1 with no bounds, so the
                // whole range is handled as all harmonics; a parameter with only one bound set
                // keeps it.
                if (smp.MinimumHarmonicNum != null && smp.MaximumHarmonicNum != null)
                {
                    smp.HarmonicNum = -1;
                    smp.MinimumHarmonicNum = null;
                    smp.MaximumHarmonicNum = null;
                }

                // Create new parameter only with Group0
                if (smp.Group != Group.HARMONIC_POWER && smp.Group != Group.INTER_HARMONIC_POWER && smp.Group != Group.HARMONIC_P_AMOUNT && smp.Group != Group.INTER_HARMONIC_P_AMOUNT && smp.Group != Group.QUARTER_SAMPLE_HARMONIC_POWER_PARAM)
                {
                    // The Group0 companion drops every harmonic field, so it names the
                    // non-harmonic form of the same parameter; the five power-type groups in the
                    // test above get no companion.
                    StandardMeasurementParameter extraParam = smp.Clone() as StandardMeasurementParameter;
                    extraParam.Group = Group.Group0;
                    extraParam.HarmonicNum = null;
                    extraParam.MinimumHarmonicNum = null;
                    extraParam.MaximumHarmonicNum = null;
                    extraParam.IsHarmonicParameter = false;
                    neededExtraParams.Add(extraParam);
                }
            }

            // Cyc
            if (smp.Group == Group.InCyclDD)
            {
                // Cloned before smp is changed, so the companion keeps the InCyclDD fields apart
                // from its Group0 group.
                StandardMeasurementParameter extraParam = smp.Clone() as StandardMeasurementParameter;
                extraParam.Group = Group.Group0;
                neededExtraParams.Add(extraParam);

                // NormAggDelta and NormApDelta map to StandardAggNorm and every other calculation
                // base maps to StandardAggHarmonic; AVGInstant below uses the same mapping.
                if(smp.CalcultionBase == CalculationBase.NormAggDelta || smp.CalcultionBase == CalculationBase.NormApDelta)
                    smp.Group = Group.StandardAggNorm;
                else
                    smp.Group = Group.StandardAggHarmonic;

                smp.HarmonicNum = -1;
                smp.MinimumHarmonicNum = null;
                smp.MaximumHarmonicNum = null;

                // Returns before the IL, average and StatisticTD branches, which therefore never
                // touch InCyclDD parameters.
                return;
            }
            //IL calc 
            if (smp.Group == Group.INSTANT_CURRT)
            {
                // The group becomes Group2 before cloning, so the optional Group0 companion is
                // copied from the Group2 form.
                smp.Group = Group.Group2;
                if (CheckIfNeedCalcRMSForIL(comp, feederToIsCalcRMSForIL, channelToFeeders, channelToIsCalcRMSForIL, smp))
                {
                    StandardMeasurementParameter extraParam = smp.Clone() as StandardMeasurementParameter;
                    extraParam.Group = Group.Group0;
                    neededExtraParams.Add(extraParam);
                }
            }
            //Average - explained in other sections
            else if (smp.Group == Group.AVGInstant)
            {
                if (smp.CalcultionBase == CalculationBase.NormAggDelta || smp.CalcultionBase == CalculationBase.NormApDelta)
                {
                    smp.Group = Group.StandardAggNorm;
                }
                else
                {
                    smp.Group = Group.StandardAggHarmonic;
                }
            }
            else if (smp.Group == Group.StatisticTD_SAG ||
                     smp.Group == Group.StatisticTD_SAGSWL ||
                     smp.Group == Group.StatisticTD_SWL ||
                     smp.Group == Group.StatisticTD_SWL2 ||
                     smp.Group == Group.StatisticTD_UPSWL)
            {
                // These StatisticTD subgroups keep their group and only switch their calculation
                // base to NormAggDelta.
                smp.CalcultionBase = CalculationBase.NormAggDelta;
            }
        }

        /// <summary>
        /// Answers whether any feeder behind the parameter has an IL type other than SelfCalc.
        /// Channel parameters resolve their feeders from the STD_FEEDER channel configuration over
        /// the whole time range 0 to long.MaxValue and OR the per-feeder results, so a channel with
        /// no feeders gives false. Other parameters are cast to NetworkFeederMeasurementParameter
        /// and checked for their own feeder. Results are written back to the caches, so later
        /// parameters on the same channel or feeder reuse them.
        /// </summary>
        private static bool CheckIfNeedCalcRMSForIL(FENROBEXLocalComponent comp, Dictionary<UInt32, bool> feederToIsCalcRMSForIL, Dictionary<UInt32, HashSet<UInt32>> channelToFeeders, Dictionary<UInt32, bool> channelToIsCalcRMSForIL, StandardMeasurementParameter smp)
        {
            bool ans;
            ChannelMeasurementParameter chnPrm = smp as ChannelMeasurementParameter;
            if (chnPrm != null)
            {
                //Use channel cache, to prevent user from running this test if it has already 
                //been done due to other parameters in the same channel.
                if (!channelToIsCalcRMSForIL.TryGetValue(chnPrm.ChannelNumber, out ans))
                {
                    HashSet<UInt32> feederNumbers;
                    // The feeder set is cached apart from the answer and is filled only on the
                    // first miss for this channel.
                    if (!channelToFeeders.TryGetValue(chnPrm.ChannelNumber, out feederNumbers))
                    {
                        feederNumbers = new HashSet<UInt32>();
                        channelToFeeders[chnPrm.ChannelNumber] = feederNumbers;
                        //Get the feeders that are related to the channel - they use the 
                        //I - IL type decide whether to calc RMS or not. 
                        var res = comp.GetChannelConfigurationByTime(chnPrm.ChannelNumber,
                            StandardConfigurationEnum.STD_FEEDER, FENROBEXType.UINT4, 0, long.MaxValue);
                        // Values that are not FENROBEXValue<UInt32> are skipped, and a feeder
                        // number seen in several configurations is stored once by the HashSet.
                        foreach (var configRes in res.ConfigurationsList)
                        {
                            FENROBEXValue<UInt32> feederNumObj = configRes.Value as FENROBEXValue<UInt32>;
                            if (feederNumObj != null)
                                feederNumbers.Add(feederNumObj.Value);
                        }
                    }

                    ans = false;

                    //Check each feeder of the channel
                    foreach (UInt32 feederNumber in feederNumbers)
                    {
                        bool feederResult;
                        if (!feederToIsCalcRMSForIL.TryGetValue(feederNumber, out feederResult))
                        {
                            ILCalcTypeEnum ilCalcTypeEnum = ILCalcTypeEnum.NotNeedCalc;
                            // IL_TYPE is read as a UINT8 feeder configuration and the stored byte
                            // is cast to ILCalcTypeEnum.
                            NetworkFeederConfiguration netConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.IL_TYPE, FENROBEXType.UINT8, feederNumber, false);
                            byte val;
                            if (comp.TryGetLastConfiguration(netConfig, out val))
                                ilCalcTypeEnum = (ILCalcTypeEnum)val;
                            // When no IL_TYPE is stored the default NotNeedCalc is kept, and since
                            // it differs from SelfCalc such a feeder counts as needing RMS
                            // calculation; only SelfCalc yields false.
                            feederResult = ilCalcTypeEnum != ILCalcTypeEnum.SelfCalc;
                            feederToIsCalcRMSForIL[feederNumber] = feederResult;
                        }
                        // One feeder needing RMS makes the whole channel need it: feeders typed
                        // SelfCalc and unset together give true.
                        ans |= feederResult;
                    }

                    channelToIsCalcRMSForIL[chnPrm.ChannelNumber] = ans;

                }
            }
            else
            {
                //It isn't channel dependent, so we use the feedercache, which
                //helps in preventing running need calc smp several times.
                NetworkFeederMeasurementParameter netPrm = smp as NetworkFeederMeasurementParameter;
                bool netResult;
                // Shares the feeder cache with the channel path, so a feeder already checked
                // through a channel parameter is not looked up again.
                if (!feederToIsCalcRMSForIL.TryGetValue(netPrm.FeederNumber, out netResult))
                {
                    ILCalcTypeEnum ilCalcTypeEnum = ILCalcTypeEnum.NotNeedCalc;
                    NetworkFeederConfiguration netConfig = new NetworkFeederConfiguration(StandardConfigurationEnum.IL_TYPE, FENROBEXType.UINT8, netPrm.FeederNumber, false);
                    byte val;
                    if (comp.TryGetLastConfiguration(netConfig, out val))
                        ilCalcTypeEnum = (ILCalcTypeEnum) val;
                    netResult = ilCalcTypeEnum != ILCalcTypeEnum.SelfCalc;
                    feederToIsCalcRMSForIL[netPrm.FeederNumber] = netResult;
                }
                ans = netResult;
            }
            return ans;
        }

        /// <summary>
        /// Calculate resolution of 1hour.
        /// </summary>
        /// <param name="comp">Object of the component that stores the db.</param>
        /// <param name="numOfRowsToRecalc">Each time will the system query this number of rows from db.</param>
        /// <param name="recalcGroupNum">The number that correspond to the current recalc group.</param>
        /// <param name="timeRangeContainer">The time ranges to calc in resolution of 1hour.</param>
        /// <param name="configSelectedForRecalcPrms">The config parameters that the user selected in the client.</param>
        private void CalculateResolution2(FENROBEXLocalComponent comp, int numOfRowsToRecalc, int recalcGroupNum, TimeRangeContainer timeRangeContainer, ConfigSelectedForRecalc<string> configSelectedForRecalcPrms)
        {
            // With no pending ranges the method returns before RemoveRecalcRecords, so no records
            // are cleared; the null return below behaves the same way.
            if (timeRangeContainer.StartTimeList.Count == 0)
            {
                return;
            }

            // The parameter query uses the first start and the last end as one overall window for
            // all ranges.
            ICollection<string> prmGivenByUser = comp.GetParametersForRecalc(RESOLUTION_2, timeRangeContainer.StartTimeList.First(),
                timeRangeContainer.EndTimeList.Last(), configSelectedForRecalcPrms, IntervalSynchronized.IS1HOUR);

            if (prmGivenByUser == null)
            {
                return;
            }

            // Stored names are mapped to the names actually recalculated, so one requested name
            // can become two entries.
            var userSelectedParamsToRecalc_res1m = ReplaceParameters(prmGivenByUser);

            if (userSelectedParamsToRecalc_res1m.Count > 0)
            {
                comp.IsComponentCalcHistorical = true;
                List<List<long>> startTimesPerParamsList;
                List<List<long>> endTimesPerParamsList;
                IntervalSynchronized intervalSyncRandomTimeSt;
                // RES2_INTERVAL must parse to an IntervalSynchronized member; its length in
                // seconds goes to the recalculation, with NaN in the slot that
                // CalculateResolution3 fills with the hourly length.
                if (!Enum.TryParse(RES2_INTERVAL, out intervalSyncRandomTimeSt))
                    throw new Exception("IS1HOUR interval doesn't exist");
                var intervalInfo = new SyncInterval(intervalSyncRandomTimeSt);
                // Returns, per parameter, the start and end ticks of the blocks it recalculated;
                // these drive the day ranges queued below.
                comp.RecalcHistoricalDataAndReturnTimeRange((int)RESOLUTION_2, NUMBER_OF_ROWS_TO_RECALC_TOGETHER, numOfRowsToRecalc, intervalInfo.TimeIntervalInSec, Double.NaN, RES2_INTERVAL, timeRangeContainer, userSelectedParamsToRecalc_res1m, configSelectedForRecalcPrms, out startTimesPerParamsList, out endTimesPerParamsList);

                //Insert information to the calcTable about the next resolution (IS1DAY).
                if (startTimesPerParamsList != null && startTimesPerParamsList.Count > 0)
                {
                    List<long> startTimeListOfNextResolution = new List<long>();
                    List<long> endTimeListOfNextResolution = new List<long>();
                    // Keyed by day-start ticks, so a day touched by several blocks or parameters
                    // is queued only once.
                    HashSet<long> set = new HashSet<long>();
                    
                    //Build time range for params that need calculation in IS1Day resolution
                    for (int index = 0; index < startTimesPerParamsList.Count; index++)
                    {
                        // Start and end lists at the same index belong to the same parameter and
                        // are read as pairs.
                        List<long> listStartTimes = startTimesPerParamsList[index];
                        List<long> listEndTimes = endTimesPerParamsList[index];

                        int sizeOfCalculatedDistance = listStartTimes.Count;

                        // For each params
                        for (int i = 0; i < sizeOfCalculatedDistance; i++)
                        {
                            long time;
                            PQZDateTime startTime = new PQZDateTime(listStartTimes[i]);
                            PQZDateTime endTime = new PQZDateTime(listEndTimes[i]);

                            // Truncates the block start to midnight of its day, giving the one-day
                            // range from D to D plus one day.
                            PQZDateTime startTimeForCalcDay = (new PQZDateTime(startTime.Year, startTime.Month, startTime.Day));
                            time = startTimeForCalcDay.TicksTelroLor;
                            PQZDateTime nextResolutionEndTimeForCalcDay;
                            if (!set.Contains(time))
                            {
                                nextResolutionEndTimeForCalcDay = startTimeForCalcDay.AddDays(1);
                                startTimeListOfNextResolution.Add(startTimeForCalcDay.TicksTelroLor);
                                endTimeListOfNextResolution.Add(nextResolutionEndTimeForCalcDay.TicksTelroLor);
                                set.Add(time);
                            }

                            //check if start range and end range of calculated block the same day
                            PQZDateTime endTimeAtZero = new PQZDateTime(endTime.Year, endTime.Month, endTime.Day, 0, 0, 0);

                            // A block that crosses midnight and ends after it also queues the next
                            // day: 23:00 on day D to 01:00 on D+1 yields D and D+1, while a block
                            // ending exactly at 00:00 on D+1 yields only D. At most two days are
                            // queued per block, and only day-of-month values are compared.
                            if (startTime.Day != endTime.Day && endTime > endTimeAtZero)
                            {
                                startTimeForCalcDay = startTimeForCalcDay.AddDays(1);

                                time = startTimeForCalcDay.TicksTelroLor;
                                if (!set.Contains(time))
                                {
                                    nextResolutionEndTimeForCalcDay = startTimeForCalcDay.AddDays(1);
                                    startTimeListOfNextResolution.Add(startTimeForCalcDay.TicksTelroLor);
                                    endTimeListOfNextResolution.Add(nextResolutionEndTimeForCalcDay.TicksTelroLor);
                                    set.Add(time);
                                }
                            }
                        }
                    }

                    //Insert the time range to DB
                    comp.InsertCalcTable(RESOLUTION_3, startTimeListOfNextResolution, endTimeListOfNextResolution, configSelectedForRecalcPrms.RecalcGroupNum, CalcEnum.NeedToCalc, configSelectedForRecalcPrms.SelectedConfigStr);
                }
            }

            // Clears this recalc group's InCalc records for RESOLUTION_2; it also runs when no
            // parameters remained after mapping.
            comp.RemoveRecalcRecords(RESOLUTION_2, configSelectedForRecalcPrms.RecalcGroupNum, CalcEnum.InCalc);
        }

        /// <summary>
        /// Recalculates the daily resolution over the RESOLUTION_3 ranges marked InCalc, which
        /// CalculateResolution2 queued as NeedToCalc. Parameters are looked up with the hourly
        /// interval from RES2_INTERVAL, and the recalculation receives the one-day length first and
        /// the hourly length second. No later resolution is queued from the returned ranges, and
        /// the InCalc records are removed at the end unless the parameter query returned null.
        /// </summary>
        private void CalculateResolution3(FENROBEXLocalComponent comp, int numOfRowsToRecalc, int recalcGroupNum, ConfigSelectedForRecalc<string> configSelectedForRecalcPrms)
        {
            // The ranges are read from the component rather than passed in; First and Last below
            // need at least one range to be present.
            TimeRangeContainer timeRangeContainer = comp.GetCalcTimeRange(RESOLUTION_3, recalcGroupNum, CalcEnum.InCalc);
            IntervalSynchronized intervalSyncRandomTimeSt;
            if (!Enum.TryParse(RES2_INTERVAL, out intervalSyncRandomTimeSt))
                throw new Exception("IS1HOUR interval doesn't exist");
            ICollection<string> prmGivenByUser = comp.GetParametersForRecalc(RESOLUTION_3, timeRangeContainer.StartTimeList.First(),
                timeRangeContainer.EndTimeList.Last(), configSelectedForRecalcPrms, intervalSyncRandomTimeSt);

            if (prmGivenByUser == null)
            {
                return; // We think this condition needed because GetParametersForRecalc(..) query DB
            }

            var userSelectedParamsToRecalc_res1m = ReplaceParameters(prmGivenByUser);

            if (userSelectedParamsToRecalc_res1m.Count > 0)
            {
                comp.IsComponentCalcHistorical = true;
                List<List<long>> startTimesPerParamsList;
                List<List<long>> endTimesPerParamsList;
                var intervalInfo = new SyncInterval(intervalSyncRandomTimeSt);
                IntervalSynchronized intervalSyncRandomTimeSt2;
                if (!Enum.TryParse(RES3_INTERVAL, out intervalSyncRandomTimeSt2))
                    throw new Exception("IS1DAY interval doesn't exist");
                var intervalInfo1Day = new SyncInterval(intervalSyncRandomTimeSt2);
                comp.RecalcHistoricalDataAndReturnTimeRange((int)RESOLUTION_3, NUMBER_OF_ROWS_TO_RECALC_TOGETHER, numOfRowsToRecalc, intervalInfo1Day.TimeIntervalInSec, intervalInfo.TimeIntervalInSec, RES3_INTERVAL, timeRangeContainer, userSelectedParamsToRecalc_res1m, configSelectedForRecalcPrms, out startTimesPerParamsList, out endTimesPerParamsList);
            }

            comp.RemoveRecalcRecords(RESOLUTION_3, configSelectedForRecalcPrms.RecalcGroupNum, CalcEnum.InCalc);
        }

        /// <summary>
        /// Replace parameters - this function handles those parameters that because of the way that they are build should be converted.
        /// For example: StatisticTif is an overage of rms so we replace this parameter with STD_RMS.
        /// </summary>
        /// <param name="userSelectedParamCollection"></param>
        /// <returns></returns>
        private static List<string> ReplaceParameters(ICollection<string> userSelectedParamCollection)
        {
            List<string> newParams = new List<string>();
            foreach (string param in userSelectedParamCollection)
            {
                // Checks run in the order TDD, HDD, TIF, so a name containing several markers
                // takes the first matching branch. For A_STD_TDD_B the output gains
                // A_STD_RMSNONFUND_B and then A_STD_RMS_B.
                if (param.Contains("STD_TDD_"))
                {
                    string prm = param.Replace("STD_TDD_", "STD_RMSNONFUND_");
                    string prm1 = param.Replace("STD_TDD_", "STD_RMS_");
                    newParams.Add(prm);
                    newParams.Add(prm1);
                }
                else if (param.Contains("STD_HDD_"))
                {
                    // Cycle-based variants (_BCYC_ or _BHCYC_) map to the in-cycle harmonic RMS
                    // name; because Replace targets MULTI_STD_HDD_, a name containing STD_HDD_
                    // without the MULTI_ prefix is added unchanged.
                    if (param.Contains("_BCYC_") || param.Contains("_BHCYC_"))
                    {
                        string prm = param.Replace("MULTI_STD_HDD_", "MULTI_STD_HRMSINCYC_");
                        newParams.Add(prm);
                        continue;
                    }

                    string prm2 = param.Replace("MULTI_STD_HDD_", "MULTI_STD_HRMS_");
                    newParams.Add(prm2);
                }
                else if (param.Contains("STD_TIF_"))
                {
                    // A TIF name always yields two entries, the RMS name and then an all-harmonics
                    // name with -1 inserted: A_STD_TIF_B gives A_STD_RMS_B and
                    // A_MULTI_STD_HRMS_-1_B.
                    string prm = param.Replace("STD_TIF_", "STD_RMS_");
                    newParams.Add(prm);

                    if (param.Contains("_BCYC_") || param.Contains("_BHCYC_"))
                    {
                        string prm3 = param.Replace("STD_TIF_", "MULTI_STD_HRMSINCYC_-1_");
                        newParams.Add(prm3);
                        continue;
                    }

                    string prm1 = param.Replace("STD_TIF_", "MULTI_STD_HRMS_-1_");
                    newParams.Add(prm1);
                }
                else
                {
                    // Other names pass through unchanged; duplicates produced by different inputs
                    // are kept.
                    newParams.Add(param);
                }
            }
            return newParams;
        }

        /// <summary>
        /// Maps each computed block to the 10-minute windows it touches and returns them as
        /// parallel start and end tick lists, deduplicated by window start. A block contributes the
        /// window containing its start and, when its end lies past a 10-minute boundary in a
        /// different window, the window immediately after that one.
        /// </summary>
        private static void Build10MinSyncTimeRange(List<long> startTimeList, List<long> endTimeList, out List<long> startTimeListOfNextResolution, out List<long> endTimeListOfNextResolution)
        {
            startTimeListOfNextResolution = new List<long>();
            endTimeListOfNextResolution = new List<long>();

            int sizeOfCalculatedDistance = startTimeList.Count;  

            HashSet<long> set = new HashSet<long>();

            int timeIntervalInMinute = 10;

            for (int i = 0; i < sizeOfCalculatedDistance; i++)
            {
                long time;
                PQZDateTime startTime = new PQZDateTime(startTimeList[i]);
                PQZDateTime endTime = new PQZDateTime(endTimeList[i]);

                int startMin = startTime.Minute;
                // Integer division floors the minute: 37 gives 3, so the window starts at minute
                // 30, and seconds are dropped.
                int startTimeMin = startMin / timeIntervalInMinute;
                int newStartTimeMin = startTimeMin * timeIntervalInMinute;

                PQZDateTime startTimeForCalc10Min = (new PQZDateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, newStartTimeMin, 0));
                int endMin = endTime.Minute;
                int endTimeMin = endMin / timeIntervalInMinute;
                time = startTimeForCalc10Min.TicksTelroLor;
                PQZDateTime nextResolutionEndTimeForCalc10Min;
                // The set stops a window from being added twice when several blocks fall within
                // the same 10 minutes.
                if (!set.Contains(time))
                {
                    nextResolutionEndTimeForCalc10Min = startTimeForCalc10Min.AddMinutes(timeIntervalInMinute);
                    startTimeListOfNextResolution.Add(startTimeForCalc10Min.TicksTelroLor);
                    endTimeListOfNextResolution.Add(nextResolutionEndTimeForCalc10Min.TicksTelroLor);
                    set.Add(time);
                }

                //check if start range and end range of calculated block the same 10 minutes sliding window
                int newEndTimeMin = endTimeMin * timeIntervalInMinute;
                // End time truncated to its own 10-minute boundary, used only to tell whether the
                // block ends exactly on a boundary.
                PQZDateTime endTimeForEndTimeMin = new PQZDateTime(endTime.Year, endTime.Month, endTime.Day, endTime.Hour, newEndTimeMin, 0);

                // Example: 12:07 to 12:13 gives tens 0 and 1 and an end after 12:10, so 12:10 to
                // 12:20 is added besides 12:00 to 12:10; 12:07 to 12:10 ends exactly on the
                // boundary and adds nothing. Only the tens of the minute are compared, and one
                // extra window at most is added per block.
                if (startTimeMin != endTimeMin && endTime > endTimeForEndTimeMin)
                {
                    startTimeForCalc10Min = startTimeForCalc10Min.AddMinutes(timeIntervalInMinute);

                    time = startTimeForCalc10Min.TicksTelroLor;
                    if (!set.Contains(time))
                    {
                        nextResolutionEndTimeForCalc10Min = startTimeForCalc10Min.AddMinutes(timeIntervalInMinute);
                        startTimeListOfNextResolution.Add(startTimeForCalc10Min.TicksTelroLor);
                        endTimeListOfNextResolution.Add(nextResolutionEndTimeForCalc10Min.TicksTelroLor);
                        set.Add(time);
                    }
                }
            }
        }

        /// <summary>
        /// Hourly form of the 10-minute builder: each block yields the hour containing its start
        /// and, if it ends in a different hour and not exactly on the hour, the following hour.
        /// Results are parallel start and end tick lists, deduplicated by hour start.
        /// </summary>
        public static void Build1HourSyncTimeRange(List<long> startTimeList, List<long> endTimeList, out List<long> startTimeListOfNextResolution, out List<long> endTimeListOfNextResolution)
        {
            startTimeListOfNextResolution = new List<long>();
            endTimeListOfNextResolution = new List<long>();

            int sizeOfCalculatedDistance = startTimeList.Count;

            HashSet<long> set = new HashSet<long>();

            for (int i = 0; i < sizeOfCalculatedDistance; i++)
            {
                long time;
                PQZDateTime startTime = new PQZDateTime(startTimeList[i]);
                PQZDateTime endTime = new PQZDateTime(endTimeList[i]);

                // Minutes and seconds are cut, so a block starting at 10:30 gives the window 10:00
                // to 11:00.
                PQZDateTime startTimeForCalc1Hour = (new PQZDateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, 0, 0));
                // startMin and endMin hold hour values, not minutes.
                int startMin = startTime.Hour;
                int endMin = endTime.Hour;
                time = startTimeForCalc1Hour.TicksTelroLor;

                PQZDateTime nextResolutionEndTimeForCalc1Hour;
                if (!set.Contains(time))
                {
                    nextResolutionEndTimeForCalc1Hour = startTimeForCalc1Hour.AddHours(1);
                    startTimeListOfNextResolution.Add(startTimeForCalc1Hour.TicksTelroLor);
                    endTimeListOfNextResolution.Add(nextResolutionEndTimeForCalc1Hour.TicksTelroLor);
                    set.Add(time);
                }

                //check if start range and end range of calculated block the same hour
                PQZDateTime endTimeAtZero = new PQZDateTime(endTime.Year, endTime.Month, endTime.Day, endTime.Hour, 0, 0);

                // Example: 10:30 to 11:15 adds 11:00 to 12:00 as well, while 10:30 to 11:00 equals
                // its own hour start and adds nothing. This builder tests with Equals where the
                // day and 10-minute versions use a greater-than comparison, and only hour fields
                // are compared.
                if (startMin != endMin && !endTime.Equals(endTimeAtZero))
                {
                    startTimeForCalc1Hour = startTimeForCalc1Hour.AddHours(1);

                    time = startTimeForCalc1Hour.TicksTelroLor;
                    if (!set.Contains(time))
                    {
                        nextResolutionEndTimeForCalc1Hour = startTimeForCalc1Hour.AddHours(1);
                        startTimeListOfNextResolution.Add(startTimeForCalc1Hour.TicksTelroLor);
                        endTimeListOfNextResolution.Add(nextResolutionEndTimeForCalc1Hour.TicksTelroLor);
                        set.Add(time);
                    }
                }
            }
        }
    }
}

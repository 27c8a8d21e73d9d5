/*
 * Decides which calculation group a component handles next, checks whether stored historical
 * measurements cover enough of a time span, and turns a recalculation group's comma-separated
 * configuration into a typed list. Parameter names are built by appending channel numbers to a
 * prefix and turned into REAL4 measurement parameters. The component reports a data percentage for
 * each parameter, and these methods compare it against fixed thresholds. The event check picks up
 * to four phase or frequency channels, adds them to the caller's set, then runs the
 * data-percentage check through Instance. Group selection sorts the component's pending groups and
 * handles groups 1, 250 and 251 specially: 250 is returned only after the component confirms a
 * long enough fetched span and updates its records.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Synchronize;
using FENROBEX.Server.Components;
using FENROBEX.Server.DataBase.Data;
using FENROBEX.Service;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Server.Managers.HistoryCalc
{
    public partial class FENROBEXHistoryCalcManager : FENROBEXService
    {
        #region Instance variables...

        /// <summary>
        /// Static and volatile, so a write from one thread is seen by reads on other threads
        /// without a lock; the methods here reach the shared manager through Instance rather than
        /// through this field directly.
        /// </summary>
        private static volatile FENROBEXHistoryCalcManager instance = null;
        /// <summary>
        /// One generator shared by every instance; F draws from it.
        /// </summary>
        private static Random _r = new Random();

        #endregion

        #region Prm functions

        /// <summary>
        /// Builds one parameter name per channel by appending the channel number to prmWithoutCh.
        /// Channels come from chSet when it has any entries, otherwise from defaultChs, never from
        /// both.
        /// </summary>
        public List<string> PreparePrmsToCheckDataExistance(HashSet<uint> chSet, string prmWithoutCh, params byte[] defaultChs)
        {
            List<string> ret = new List<string>();
            // A null or empty set counts as "no channels given", so the defaults are used; with no
            // defaults either, the result is an empty list.
            if (chSet != null && 0 < chSet.Count)
            {
                //we got some channels as param
                foreach (uint ch in chSet)
                {
                    // For example, prefix "P_" with channels {2, 7} yields "P_2" and "P_7", in the
                    // set's enumeration order.
                    ret.Add(prmWithoutCh + ch.ToString());
                }
            }
            else
            {
                //we use default channels
                foreach (byte ch in defaultChs)
                {
                    ret.Add(prmWithoutCh + ch.ToString());
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns true as soon as one parameter's data percentage over the span is below 60. When
        /// that percentage is also above zero, prmSummaryTimeRangeList receives the time ranges the
        /// component holds for that parameter.
        /// </summary>
        public bool FilterToTimeWithData(FENROBEXLocalComponent comp, long startTimeInTicks, long endTimeInTicks, List<string> msrPrmListToCheck, out List<Tuple<long, long>> prmSummaryTimeRangeList)
        {
            byte minRequireValPerc = 60;
            // Stays null whenever false is returned, or when the parameter that triggered true has
            // no data at all.
            prmSummaryTimeRangeList = null;
            MeasurementParameterBase dynamicParam;
            List<MeasurementParameterBase> msrPrmListToCheck2 = new List<MeasurementParameterBase>();
            foreach (String prm in msrPrmListToCheck)
            {
                // Each name becomes a REAL4 parameter so the component can look it up in its
                // historical store.
                dynamicParam = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(prm, FENROBEXType.REAL4);
                msrPrmListToCheck2.Add(dynamicParam);
            }

            // One percentage per requested parameter over the whole start-to-end span.
            var prmToValPerc = comp.GetHistoricalPrmDataPercentage(startTimeInTicks, endTimeInTicks, msrPrmListToCheck2);
            foreach (var pair in prmToValPerc)
            {
                // Only the first qualifying entry in the result's enumeration order is used; the
                // loop returns on it. For example, {a: 80, b: 30} stops at b, and {a: 0} also
                // stops there.
                if (minRequireValPerc > pair.Value)
                {
                    // A percentage of exactly zero skips the range lookup, since there are no
                    // stored times to summarise, but the method still returns true.
                    if (0 < pair.Value)
                    { 
                        //for each prm calculate it's time summary.
                        prmSummaryTimeRangeList = comp.GetHistoricalParametersTime(startTimeInTicks, endTimeInTicks, pair.Key);
                    }
                    // True here means "some parameter is under the threshold", whether or not
                    // ranges were fetched.
                    return true;
                }
            }
            // Reached only when every parameter is at or above 60, or the component returned no
            // entries.
            return false;
        }

        /// <summary>
        /// Returns the subset of the input ranges in which at least one parameter has more than 40
        /// percent data. Each range is checked separately, and kept ranges stay in their input
        /// order.
        /// </summary>
        public TimeRangeContainer FilterToTimeWithData(FENROBEXLocalComponent comp, TimeRangeContainer timeRangeContainer, List<string> msrPrmListToCheck)
        {
            byte minRequireValPerc = 40;
            TimeRangeContainer trc = new TimeRangeContainer();
            MeasurementParameterBase dynamicParam;
            List<MeasurementParameterBase> msrPrmListToCheck2 = new List<MeasurementParameterBase>();
            foreach (String prm in msrPrmListToCheck)
            {
                dynamicParam = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(prm, FENROBEXType.REAL4);
                msrPrmListToCheck2.Add(dynamicParam);
            }

            // StartTimeList and EndTimeList are read by the same index, so EndTimeList must hold
            // at least as many entries as StartTimeList.
            for (int i = 0; i < timeRangeContainer.StartTimeList.Count; i++)
            {
                var prmToValPerc = comp.GetHistoricalPrmDataPercentage(timeRangeContainer.StartTimeList[i], timeRangeContainer.EndTimeList[i], msrPrmListToCheck2);
                foreach (var pair in prmToValPerc)
                {
                    // Strictly greater: a range whose best parameter has exactly 40 percent is
                    // dropped. For example, percentages {30, 45} keep the range, while {40, 10} do
                    // not.
                    if (minRequireValPerc < pair.Value)
                    {
                        trc.AddTimeRange(timeRangeContainer.StartTimeList[i], timeRangeContainer.EndTimeList[i]);
                        // Stops after the first qualifying parameter so the same range is not
                        // added once per parameter.
                        break;
                    }
                }
            }
            return trc;
        }

        /// <summary>
        /// Chooses up to four electrical channels of phase or frequency type, merges them into the
        /// caller's chSet, and then checks data coverage for a fixed per-channel parameter over the
        /// span.
        /// </summary>
        public bool FilterToTimeWithSummaryForEvents(FENROBEXLocalComponent comp, long startTimeInTicks, long endTimeInTicks, Dictionary<uint, ChannelTypeEnum> electricalChannels, 
            ref HashSet<uint> chSet, out List<Tuple<long, long>> prmSummaryTimeRangeList)
        {
            int i = 0;
            // Caps the chosen channels at four, counted in the dictionary's enumeration order;
            // channels of other types are ignored and don't count toward the cap.
            int loopCnt = 4; //by phase + freq
            HashSet<uint> chSet2 = new HashSet<uint>();
            foreach (var pair in electricalChannels)
            {
                ChannelTypeEnum chType = pair.Value;
                if (chType == ChannelTypeEnum.TriPhase || chType == ChannelTypeEnum.SinglePhase || chType == ChannelTypeEnum.Freq)
                {
                    // Checked before adding, so exactly four channels are taken once four
                    // qualifying ones have been seen.
                    if (loopCnt == i) break;
                    chSet2.Add(pair.Key);
                    i++;
                }
            }
            // chSet must be non-null, since it is extended in place; later calculations read the
            // chosen channels from it. When no channel qualifies, chSet is left unchanged.
            chSet.UnionWith(chSet2); //for use it in further calcs

            //check data existance and timing
            var msrPrmListToCheck = Instance.PreparePrmsToCheckDataExistance(chSet2, "STD_RMS_IS1MIN_BHCYC_QMAX_CH_", 1, 5, 12);
            // With no qualifying channels, the name builder falls back to channels 1, 5 and 12.
            // The return value and out list come straight from the 60 percent check.
            return Instance.FilterToTimeWithData(comp, startTimeInTicks, endTimeInTicks, msrPrmListToCheck, out prmSummaryTimeRangeList);
        }

        #endregion

        /// <summary>
        /// Reads the recalculation group's configuration as a comma-separated string and returns it
        /// split into a list of T. Only string, int and uint are handled; any other T gives null.
        /// </summary>
        internal ConfigSelectedForRecalc<T> GetSelectedGroupRecalcConfigurations<T>(FENROBEXLocalComponent comp, int recalcGroupNum, int resolutionNum)
        {
            ConfigSelectedForRecalc<T> ret = null;

            // Asks only for configurations marked as in calculation for this group and resolution.
            string configuratioForRecalcGroupStr = comp.GetConfiguratioForRecalcGroup(recalcGroupNum, resolutionNum, CalcEnum.InCalc);
            if (typeof(T) == typeof(string))
            {
                List<string> configuratioForRecalcGroupList = null;
                // A null or empty string leaves the list null, but a result object is still built
                // and carries the raw string.
                if (!string.IsNullOrEmpty(configuratioForRecalcGroupStr))
                {
                    configuratioForRecalcGroupList = configuratioForRecalcGroupStr.Split(',').ToList();
                }

                // Each branch builds a concrete ConfigSelectedForRecalc and casts through object,
                // because a closed generic type can't be cast to one using T directly; the typeof
                // check guarantees the cast succeeds.
                ret = (ConfigSelectedForRecalc<T>)(object)new ConfigSelectedForRecalc<string>(recalcGroupNum, configuratioForRecalcGroupList, configuratioForRecalcGroupStr, 1);
            }
            else if (typeof(T) == typeof(int))
            {
                List<int> configuratioForRecalcGroupList = null;
                if (!string.IsNullOrEmpty(configuratioForRecalcGroupStr))
                {
                    configuratioForRecalcGroupList = new List<int>();
                    string[] elements = configuratioForRecalcGroupStr.Split(',');
                    foreach (var element in elements)
                    {
                        // int.Parse accepts surrounding spaces, so "3, 7" gives [3, 7]; an empty
                        // element such as in "3,,7" throws a FormatException that is not caught
                        // here.
                        configuratioForRecalcGroupList.Add(int.Parse(element));
                    }
                }
                ret = (ConfigSelectedForRecalc<T>)(object)new ConfigSelectedForRecalc<int>(recalcGroupNum, configuratioForRecalcGroupList, configuratioForRecalcGroupStr, 1);
            }
            else if (typeof(T) == typeof(uint))
            {
                List<uint> configuratioForRecalcGroupList = null;
                if (!string.IsNullOrEmpty(configuratioForRecalcGroupStr))
                {
                    configuratioForRecalcGroupList = new List<uint>();
                    string[] elements = configuratioForRecalcGroupStr.Split(',');
                    foreach (var element in elements)
                    {
                        // As with int, but a negative element such as "-1" throws an
                        // OverflowException.
                        configuratioForRecalcGroupList.Add(uint.Parse(element));
                    }
                }
                ret = (ConfigSelectedForRecalc<T>)(object)new ConfigSelectedForRecalc<uint>(recalcGroupNum, configuratioForRecalcGroupList, configuratioForRecalcGroupStr, 1);
            }
            // Null when T is none of the three handled types.
            return ret;
        }

        #region Assisting methods...

        /// <summary>
        /// Return group to handle by next
        /// 1- always the smallest group (max sec). except:
        /// 2- group 250 (should not skip to 251).
        /// 3- if group fetching is too new and has graps, don't calculc it.
        /// </summary>
        /// <param name="comp"></param>
        /// <returns>Return group to handle by next.If no newh group to handle return -1.</returns>
        private int GetNextGroupForCalculate(FENROBEXLocalComponent comp, bool isHistoricalFetchDataExist)
        {
            // Pending groups come from the component. Null is not expected here, since Count is
            // read at once.
            List<int> fetchingGroups = comp.GetNumberOfCalcGroups(true);

            if (0 < fetchingGroups.Count)
            {
                // Ascending order makes index 0 the smallest group number and index 1 the next
                // one, which the index-based rules below rely on.
                fetchingGroups.Sort();
                if (isHistoricalFetchDataExist)
                {
                    //there are historical files to sort...
                    if (fetchingGroups.Contains(250))
                    {
                        // Group 1 is the smallest possible entry, so it can only appear at index
                        // 0.
                        if (fetchingGroups[0] == 1)
                        {
                            // With 1, 250 and at least one other group present, 251 wins if
                            // present; otherwise the group after 1 is taken, so 250 is not reached
                            // here while a lower group is pending.
                            if (2 < fetchingGroups.Count)
                            {
                                if (fetchingGroups.Contains(251))
                                    return 251; //recalc by time sync and avg.

                                return fetchingGroups[1];
                            }

                            // Here the groups are exactly {1, 250}. Group 250 is taken only if its
                            // earliest record starts far enough before group 1's earliest record,
                            // or before now when group 1 has none.
                            Tuple<long, long> firstHistRecord = comp.GetFirstRecordForCalculation(250);
                            if (firstHistRecord != null)
                            {
                                long histStartTime = firstHistRecord.Item1;
                                Tuple<long, long> firstRecord = comp.GetFirstRecordForCalculation(1);
                                if (firstRecord != null)
                                {
                                    long firstStartTime = firstRecord.Item1;
                                    // Only a historical start earlier than group 1's start is
                                    // considered; an equal or later start falls through to group
                                    // 1.
                                    if (histStartTime < firstStartTime)
                                    {
                                        PQZTimeSpan fetchDuration = new PQZTimeSpan(firstStartTime - histStartTime);
                                        // The update runs only after the duration test passes,
                                        // because && short-circuits. Its count must be positive
                                        // for 250 to be returned, so the records are updated
                                        // before the caller sees 250. For example, if 250 starts
                                        // at T and group 1 at T plus a span longer than the
                                        // minimum, the range up to group 1's start is updated.
                                        if (MIN_FETCH_DURATION_TO_START_CALC < fetchDuration &&
                                            0 < comp.UpdateRecordResolutionInTimeRange(RESOLUTION_OF_FETCH_PRMS_READY_TO_HISTORICAL_CALC, 1, 250, firstStartTime, false, false))
                                        {
                                            return 250;
                                        }
                                    }
                                }
                                else
                                {
                                    // Without any group 1 record, the current time bounds the
                                    // fetched span instead.
                                    long now = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                                    if (histStartTime < now)
                                    {
                                        PQZTimeSpan fetchDuration = new PQZTimeSpan(now - histStartTime);
                                        if (MIN_FETCH_DURATION_TO_START_CALC < fetchDuration &&
                                            0 < comp.UpdateRecordResolutionInTimeRange(RESOLUTION_OF_FETCH_PRMS_READY_TO_HISTORICAL_CALC, 1, 250, now, false, false))
                                        {
                                            return 250;
                                        }
                                    }
                                    // Nothing is ready yet: the span is too short, nothing was
                                    // updated, or the start lies in the future. Group 1 is
                                    // deliberately not returned in this case.
                                    return -1;
                                }
                            }
                            // Also reached when group 250 has no first record at all.
                            return fetchingGroups[0];
                        }

                        // Group 250 is present and the smallest group is not 1. If 250 is not
                        // alone, 251 has priority, and otherwise the smallest group is taken.
                        if (1 < fetchingGroups.Count)
                        {
                            if (fetchingGroups.Contains(251))
                                return 251; //recalc by time sync and avg.

                            return fetchingGroups[0];
                        }

                        // Only group 250 is pending, so it must pass the same duration-and-update
                        // test against the current time.
                        Tuple<long, long> histRecord = comp.GetFirstRecordForCalculation(250);
                        if (histRecord != null)
                        {
                            long startTime = histRecord.Item1;
                            long nowTime = PQZDateTime.UtcNowTelroLor.TicksTelroLor;
                            if (startTime < nowTime)
                            {
                                PQZTimeSpan duration = new PQZTimeSpan(nowTime - startTime);
                                if (MIN_FETCH_DURATION_TO_START_CALC < duration &&
                                    0 < comp.UpdateRecordResolutionInTimeRange(RESOLUTION_OF_FETCH_PRMS_READY_TO_HISTORICAL_CALC, 1, 250, nowTime, false, false))
                                {
                                    return 250;
                                }
                            }
                        }
                        // -1 tells the caller there is nothing to calculate now.
                        return -1;
                    }

                    // Without 250 but with historical data, 251 is chosen before any other group.
                    if (fetchingGroups.Contains(251))
                        return 251; //recalc by time sync and avg.

                    // For example, {1, 3, 9} gives 3; {1} alone gives 1.
                    if (fetchingGroups[0] == 1 && 1 < fetchingGroups.Count)
                        return fetchingGroups[1]; //3 seconds synchronize and average calculator first

                    return fetchingGroups[0];
                }
                else
                {
                    // Same rule without historical data: skip past group 1 when another group is
                    // pending, and group 251 gets no priority.
                    if (fetchingGroups[0] == 1 && 1 < fetchingGroups.Count)
                        return fetchingGroups[1]; //3 seconds synchronize and average calculator first

                    return fetchingGroups[0];
                }
            }
            else
            {
                //there are no new groups to handle
                return -1;
            }
        }

        /// <summary>
        /// Random integer from minVal up to but not including maxVal, widened to float; minVal
        /// greater than maxVal throws ArgumentOutOfRangeException.
        /// </summary>
        private static float F(int minVal, int maxVal)
        {
            return _r.Next(minVal, maxVal);
        }

        #endregion

        #region TESTS

        private static void TestTimeConsume(FENROBEXPhysicalComponent comp, out List<long> startTimeList, out List<long> endTimeList)
        {
            startTimeList = null;
            endTimeList = null;
        }

        /// <summary>
        /// Seeds the component with fixed historical values in four batches, reads part of them
        /// back, and adds one calculation-table entry. The six ranges of the first batch are
        /// returned through the out lists.
        /// </summary>
        private static void TestCorrectness(FENROBEXPhysicalComponent comp, out List<long> startTimeList, out List<long> endTimeList)
        {

            MeasurementParameterBase dynamicParam_QMAX1 = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_RMS_IS1MIN_QMAX_CH_1", FENROBEXType.REAL4);
            MeasurementParameterBase dynamicParam_QMIN1 = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_RMS_IS1MIN_QMIN_CH_1", FENROBEXType.REAL4);
            MeasurementParameterBase dynamicParam_QAVG1 = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_RMS_IS1MIN_QAVG_CH_1", FENROBEXType.REAL4);
            MeasurementParameterBase dynamicParam_QAVG2 = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_RMS_IS1MIN_QAVG_CH_2", FENROBEXType.REAL4);

            MeasurementParameterBase dynamicParam_QMAX1_tHD = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_THD_IS1MIN_QMAX_CH_1", FENROBEXType.REAL4);
            MeasurementParameterBase dynamicParam_QAVG2_tHD = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_THD_IS1MIN_QAVG_CH_2", FENROBEXType.REAL4);

            MeasurementParameterBase dynamicParam_QMAX1_tHD_PST = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_THD_IS2HOUR_QMAX_CH_1", FENROBEXType.REAL4);
            MeasurementParameterBase dynamicParam_QAVG2_tHD_PST = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_THD_IS2HOUR_QAVG_CH_2", FENROBEXType.REAL4);

            MeasurementParameterBase dynamicParam_Flg1 = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("STD_THD_IS1DAY_QAVG_CH_2", FENROBEXType.REAL4);

            MeasurementParameterBase dynamicParam_QMAX1_HRMS = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("MULTI_STD_HRMS_1_IS10MIN_B10MIN_QMAX_CH_1", FENROBEXType.REAL4);
            MeasurementParameterBase dynamicParam_QMAX1_HRMS_4 = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("MULTI_STD_HRMS_4_IS10MIN_B10MIN_QMAX_CH_1", FENROBEXType.REAL4);
            MeasurementParameterBase dynamicParam_QMAX1_HRMS_2 = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("MULTI_STD_HRMS_2_IS10MIN_B10MIN_QMAX_CH_1", FENROBEXType.REAL4);
            MeasurementParameterBase dynamicParam_QMAX1_HRMS_8 = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("MULTI_STD_HRMS_8_IS10MIN_B10MIN_QMAX_CH_1", FENROBEXType.REAL4);
            MeasurementParameterBase dynamicParam_QAVG2_HRMS = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("MULTI_STD_HRMS_2_IS10MIN_B10MIN_QAVG_CH_1", FENROBEXType.REAL4);
            MeasurementParameterBase dynamicParam_QAVG2_HRMS_6 = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit("MULTI_STD_HRMS_6_IS10MIN_B10MIN_QAVG_CH_1", FENROBEXType.REAL4);
            // The first batch uses six one-minute parameters, the second uses two two-hour ones,
            // the third uses one daily one, and the fourth uses six ten-minute harmonic ones.
            List<MeasurementParameterBase> prmSeqDynamicParamListCalc1 = new List<MeasurementParameterBase>();
            prmSeqDynamicParamListCalc1.Add(dynamicParam_QMAX1);
            prmSeqDynamicParamListCalc1.Add(dynamicParam_QMIN1);
            prmSeqDynamicParamListCalc1.Add(dynamicParam_QAVG1);
            prmSeqDynamicParamListCalc1.Add(dynamicParam_QAVG2);
            prmSeqDynamicParamListCalc1.Add(dynamicParam_QMAX1_tHD);
            prmSeqDynamicParamListCalc1.Add(dynamicParam_QAVG2_tHD);

            List<MeasurementParameterBase> prmSeqDynamicParamListCalc1_2 = new List<MeasurementParameterBase>();
            prmSeqDynamicParamListCalc1_2.Add(dynamicParam_QMAX1_tHD_PST);
            prmSeqDynamicParamListCalc1_2.Add(dynamicParam_QAVG2_tHD_PST);

            List<MeasurementParameterBase> prmSeqDynamicParamListCalc1_3 = new List<MeasurementParameterBase>();
            prmSeqDynamicParamListCalc1_3.Add(dynamicParam_Flg1);

            List<MeasurementParameterBase> prmSeqDynamicParamListCalc2 = new List<MeasurementParameterBase>();
            prmSeqDynamicParamListCalc2.Add(dynamicParam_QMAX1_HRMS);
            prmSeqDynamicParamListCalc2.Add(dynamicParam_QMAX1_HRMS_4);
            prmSeqDynamicParamListCalc2.Add(dynamicParam_QMAX1_HRMS_2);
            prmSeqDynamicParamListCalc2.Add(dynamicParam_QMAX1_HRMS_8);
            prmSeqDynamicParamListCalc2.Add(dynamicParam_QAVG2_HRMS);
            prmSeqDynamicParamListCalc2.Add(dynamicParam_QAVG2_HRMS_6);

            //Part 1___1
            PQZDateTime startTime_1 = new PQZDateTime(2000, 1, 2, 0, 0, 0);
            PQZDateTime endTime_1 = new PQZDateTime(2000, 1, 2, 0, 1, 0);

            PQZDateTime startTime_2 = new PQZDateTime(2000, 1, 2, 0, 1, 0);
            PQZDateTime endTime_2 = new PQZDateTime(2000, 1, 2, 0, 2, 0);

            PQZDateTime startTime_3 = new PQZDateTime(2000, 1, 2, 0, 14, 0);
            PQZDateTime endTime_3 = new PQZDateTime(2000, 1, 2, 0, 15, 0);

            PQZDateTime startTime_4 = new PQZDateTime(2000, 1, 2, 0, 19, 0);
            PQZDateTime endTime_4 = new PQZDateTime(2000, 1, 2, 0, 20, 0);

            PQZDateTime startTime_5 = new PQZDateTime(2000, 1, 2, 2, 40, 0);
            PQZDateTime endTime_5 = new PQZDateTime(2000, 1, 2, 2, 41, 0);

            PQZDateTime startTime_6 = new PQZDateTime(2000, 1, 2, 2, 47, 0);
            PQZDateTime endTime_6 = new PQZDateTime(2000, 1, 2, 2, 48, 0);

            // Six one-minute ranges starting at minutes 0, 1, 14, 19, 160 and 167 from a common
            // start. The first two are back to back, and the others leave gaps between ranges.
            startTimeList = new List<long>();
            startTimeList.Add(startTime_1.TicksTelroLor);
            startTimeList.Add(startTime_2.TicksTelroLor);
            startTimeList.Add(startTime_3.TicksTelroLor);
            startTimeList.Add(startTime_4.TicksTelroLor);
            startTimeList.Add(startTime_5.TicksTelroLor);
            startTimeList.Add(startTime_6.TicksTelroLor);

            endTimeList = new List<long>();
            endTimeList.Add(endTime_1.TicksTelroLor);
            endTimeList.Add(endTime_2.TicksTelroLor);
            endTimeList.Add(endTime_3.TicksTelroLor);
            endTimeList.Add(endTime_4.TicksTelroLor);
            endTimeList.Add(endTime_5.TicksTelroLor);
            endTimeList.Add(endTime_6.TicksTelroLor);

            // Six lists of six values each, matching the six parameters and six ranges. NaN
            // entries are mixed in among the values.
            List<List<float>> valueListForInsert = new List<List<float>>();
            List<float> valueList01 = new List<float>();
            valueList01.Add(1);
            valueList01.Add(float.NaN);
            valueList01.Add(3);
            valueList01.Add(4);
            valueList01.Add(5);
            valueList01.Add(6);
            List<float> valueList02 = new List<float>();
            valueList02.Add(PROGRESS_FOR_CALCULATE_COMPLIANCE);
            valueList02.Add(20);
            valueList02.Add(30);
            valueList02.Add(40);
            valueList02.Add(50);
            valueList02.Add(PROGRESS_FOR_CALCULATE_RESULTION_1);
            List<float> valueList03 = new List<float>();
            valueList03.Add(100);
            valueList03.Add(200);
            valueList03.Add(300);
            valueList03.Add(400);
            valueList03.Add(500);
            valueList03.Add(600);
            List<float> valueList04 = new List<float>();
            valueList04.Add(1000);
            valueList04.Add(2000);
            valueList04.Add(3000);
            valueList04.Add(4000);
            valueList04.Add(5000);
            valueList04.Add(6000);
            List<float> valueList05 = new List<float>();
            valueList05.Add(10000);
            valueList05.Add(20000);
            valueList05.Add(30000);
            valueList05.Add(40000);
            valueList05.Add(50000);
            valueList05.Add(60000);
            List<float> valueList06 = new List<float>();
            valueList06.Add(50);
            valueList06.Add(float.NaN);
            valueList06.Add(float.NaN);
            valueList06.Add(PROGRESS_FOR_CALCULATE_RESULTION_1);
            valueList06.Add(40);
            valueList06.Add(100);
            valueListForInsert.Add(valueList01);
            valueListForInsert.Add(valueList02);
            valueListForInsert.Add(valueList03);
            valueListForInsert.Add(valueList04);
            valueListForInsert.Add(valueList05);
            valueListForInsert.Add(valueList06);
            //insert values
            comp.InsertHistoricalData(prmSeqDynamicParamListCalc1, startTimeList, endTimeList, valueListForInsert);

            //Part 2___2
            startTime_1 = new PQZDateTime(2000, 1, 2, 0, 0, 0);
            // A single one-hour range is used for the second batch.
            endTime_1 = new PQZDateTime(2000, 1, 2, 1, 0, 0);

             // Fresh lists are created instead of clearing the old ones, so the lists given to the
             // earlier insert keep their contents; only the outer list is cleared.
             valueList01 = new List<float>();
            valueList01.Add(1);
            valueList02 = new List<float>();
            valueList02.Add(PROGRESS_FOR_CALCULATE_COMPLIANCE);
            valueListForInsert.Clear();
            valueListForInsert.Add(valueList01);
            valueListForInsert.Add(valueList02);

            List<long> startTimeList1 = new List<long>();
            List<long> endTimeList1 = new List<long>();
            startTimeList1.Add(startTime_1.TicksTelroLor);
            endTimeList1.Add(endTime_1.TicksTelroLor);
            //insert values
            comp.InsertHistoricalData(prmSeqDynamicParamListCalc1_2, startTimeList1, endTimeList1, valueListForInsert);

            //Part 3___3
            startTime_1 = new PQZDateTime(2000, 1, 2, 0, 0, 0);
            // A single one-day range is used for the third batch.
            endTime_1 = new PQZDateTime(2000, 1, 3, 0, 0, 0);

            valueList01 = new List<float>();
            valueList01.Add(1);
            valueListForInsert.Clear();
            valueListForInsert.Add(valueList01);

            List<long> startTimeList2 = new List<long>();
            List<long> endTimeList2 = new List<long>();
            startTimeList2.Add(startTime_1.TicksTelroLor);
            endTimeList2.Add(endTime_1.TicksTelroLor);
            //insert values
            comp.InsertHistoricalData(prmSeqDynamicParamListCalc1_3, startTimeList2, endTimeList2, valueListForInsert);


            //Part 4___
            startTime_1 = new PQZDateTime(2000, 1, 2, 0, 0, 0);
            // The fourth batch inserts over the six one-minute ranges from the first batch, kept
            // in startTimeList and endTimeList. Some lists are mostly or entirely NaN.
            endTime_1 = new PQZDateTime(2000, 1, 2, 1, 0, 0);

            valueList01 = new List<float>();
            valueList01.Add(1);
            valueList01.Add(8);
            valueList01.Add(float.NaN);
            valueList01.Add(6);
            valueList01.Add(4);
            valueList01.Add(float.NaN);
            valueList02 = new List<float>();
            valueList02.Add(float.NaN);
            valueList02.Add(PROGRESS_FOR_CALCULATE_COMPLIANCE);
            valueList02.Add(4);
            valueList02.Add(float.NaN);
            valueList02.Add(2);
            valueList02.Add(4);
            valueList03 = new List<float>();
            valueList03.Add(float.NaN);
            valueList03.Add(float.NaN);
            valueList03.Add(float.NaN);
            valueList03.Add(float.NaN);
            valueList03.Add(float.NaN);
            valueList03.Add(4);
            valueList04 = new List<float>();
            valueList04.Add(float.NaN);
            valueList04.Add(float.NaN);
            valueList04.Add(float.NaN);
            valueList04.Add(float.NaN);
            valueList04.Add(float.NaN);
            valueList04.Add(float.NaN);
            valueList05 = new List<float>();
            valueList05.Add(PROGRESS_FOR_CALCULATE_COMPLIANCE);
            valueList05.Add(40);
            valueList05.Add(float.NaN);
            valueList05.Add(20);
            valueList05.Add(float.NaN);
            valueList05.Add(float.NaN);
            valueList06 = new List<float>();
            valueList06.Add(float.NaN);
            valueList06.Add(PROGRESS_FOR_CALCULATE_COMPLIANCE);
            valueList06.Add(20);
            valueList06.Add(float.NaN);
            valueList06.Add(6);
            valueList06.Add(PROGRESS_FOR_CALCULATE_COMPLIANCE);
            valueListForInsert.Clear();
            valueListForInsert.Add(valueList01);
            valueListForInsert.Add(valueList02);
            valueListForInsert.Add(valueList03);
            valueListForInsert.Add(valueList04);
            valueListForInsert.Add(valueList05);
            valueListForInsert.Add(valueList06);

            // The harmonic parameters are written against the same range lists as the first batch.
            comp.InsertHistoricalData(prmSeqDynamicParamListCalc2, startTimeList, endTimeList, valueListForInsert);

            //get values
            var resListFromDatabase = comp.GetHistoricalData<float>(startTimeList.First(), endTimeList.Last(), prmSeqDynamicParamListCalc2);

            byte nPassCycle = 2;
            // Registers the one-day range from the third batch with 3 as the first argument, a
            // pass-cycle count of 2, and the NeedToCalc state.
            comp.InsertCalcTable(3, startTimeList2, endTimeList2, nPassCycle, CalcEnum.NeedToCalc, null);
        }

        #endregion
    }
}

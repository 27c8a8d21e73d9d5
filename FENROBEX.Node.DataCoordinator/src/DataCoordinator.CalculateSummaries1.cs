/*
 * Recomputes Summary1 records for a list of pending recalc periods. It pulls stored binary blocks
 * through the DAL, feeds them one by one to a MathProcessor and writes the resulting summary
 * values back. When statistics are enabled, blocks lying before the first pending period are first
 * pushed through the same processor, and the pending list may be cut short. The main loop then
 * takes the pending list window by window; each window starts on a ten-minute boundary, lasts at
 * most ten minutes and is widened by a margin on both sides, and each block in it is either turned
 * into SummaryRecords or only fed to the processor. Each window's results, together with Summary2
 * and Summary3 recalc requests covering the same blocks, are gathered in one shared Package and
 * inserted, after which the handled recalc entries are removed from storage and the package is
 * cleared for the next window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using FENROBEX.Server.Common.Threading;
using System.Threading;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data;

using FENROBEX.Node.DAL;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Node.Common.Data.ToStorage;
using FENROBEX.Node.MathTools;
using FENROBEX.PQZIP;
using FENROBEX.DAL;
using FENROBEX.Node.DAL.Request;
using FENROBEX.Server.Common.Node;


namespace FENROBEX.Node.DataCoordinator
{
    public partial class DataCoordinator : BackgroundServiceHandler
    {
        /// <summary>
        /// Computes the Summary1 records for the given recalc records.
        /// </summary>
        /// <param name="RecalcRecords"></param>
        void DoCalculateSummaries1(List<RecalcRecord> RecalcRecords)
        {
            #region Preperation

            // Sum of the spans of every input recalc record, filled just below and added to
            // _Performance in the finally block at the end of the method.
            TimeSpan BlockDuration = TimeSpan.Zero;

            #region Stopwatch
            // Times the whole method, and its elapsed time is added to _Performance in the closing
            // finally block. That block does not run for the early return after a failed
            // statistics fetch, because that return lies before the try.
            var sw = new Stopwatch();
            sw.Start();
            #endregion

            //Get the steps to compute
            StatisticsSteps statisticsSteps = _DAL.GetStatisticsSteps();

            // Spans are tick differences, so a record from 10:00 to 10:10 adds 6,000,000,000
            // ticks, which is ten minutes.
            RecalcRecords.ForEach(a => BlockDuration += TimeSpan.FromTicks(a.EndTime - a.StartTime));

            //Setting the status to binary fetching.
            _DataCoordinatorCurrentStatus = Server.Common.Node.DataCoordinator.DataCoordinatorStatus.RecalcSummaries_GetBinaryData;

            // Shared collector for a whole window: every block's result package is added here
            // under a lock, the lot is inserted once per window and then emptied with
            // ClearRecords.
            FENROBEX.Server.Common.Data.Package summaryPackage = new Package();
            //Create math processor
            MathProcessor MathP = new MathProcessor(_Logger, FENROBEX.Server.Common.FENROBEXGlobal.SummaryProcessingScheduler, null);


            // Working copy of the pending records, so the caller's list is left as passed in. The
            // statistics step may truncate this copy, and the main loop removes records from it as
            // they are handled.
            List<RecalcRecord> tempRecalcRecords = new List<RecalcRecord>(RecalcRecords);
            // Every Summary1 record computed during this call, across all windows. A binary block
            // whose record is already here is skipped completely, so a block fetched again through
            // overlapping margins is not fed to the processor twice.
            List<RecalcRecord> allCalculatedRecalcRecords = new List<RecalcRecord>();

            #region ComputationConfiguration
            // Maps each computation switch of this instance onto the configuration that decides
            // which Summary1 parameter codes are produced. Some switches feed more than one
            // setting; ComputeClassAHarmonics, for example, sets both the harmonic group and
            // subgroup flags.
            ParametersCollectionConfiguration configuration = new ParametersCollectionConfiguration();
            configuration.IsCycleByCycleNeeded = this.ComputeCycleByCycle;
            configuration.IsClassANeeded = this.ComputeClassA;
            configuration.IssCycleByCycleRMSHarmonicNeeded = this.ComputeCycleByCycleHarmonicsRMS;
            configuration.IsCycleByCycleHarmonicPowerNeeded = this.ComputeCycleByCycleHarmonicsPower;
            configuration.IsHarmonicGroupNeeded = this.ComputeClassAHarmonics;
            configuration.IsHarmonicSubGroupNeeded = this.ComputeClassAHarmonics;
            configuration.IsInterHarmonicNeeded = this.ComputeClassAInterHarmonicsAmplitude;
            configuration.IsInterHarmonicGroupNeeded = this.ComputeClassAInterHarmonicsAmplitude;
            configuration.IsInterHarmonicSubGroupNeeded = this.ComputeClassAInterHarmonicsAmplitude;
            configuration.IsNoneSupportedClassAParameters = this.ComputeClassANoneStandardParameters;
            configuration.IsWaveformAndCrestFatorNeeded = this.ComputeCycleByCycleWaveform;
            configuration.IsClassACurrentNeeded = this.ComputeClassACurrent;
            configuration.Is3SecAggregationNeeded = this.ComputeClassA3SecondsAggregation;
            configuration.Is10MinAggregationNeeded = this.ComputeClassA10MinutesAggregation;
            configuration.IsStatisticNeeded = this.EnableStatistics;
            configuration.IsFrequencyCycleByCycleStatisticsNeeded = this.ComputeFrequencyCycleByCycleStatistics;
            configuration.IsFrequencyWithFFTFilterNeeded = this.ComputeCycleByCycleFrequency;
            configuration.IsCycleByCyclePowerNeeded = this.ComputeCycleByCyclePower;
            configuration.IsCycleByCyclePowerFundamentalNeeded = this.ComputeCycleByCyclePowerFundamental;
            configuration.IsCycleByCyclePowerHarmonicsNeeded = this.ComputeCycleByCyclePowerHarmonics;
            configuration.IsClassAPowerNeeded = this.ComputeClassAPower;
            configuration.IsClassAPowerHarmonicsNeeded = this.ComputeClassAPowerHarmonics;
            configuration.IsClassAPowerFundamentalNeeded = this.ComputeClassAPowerFundamental;
            configuration.IsInterHarmonicAngleNeeded = this.ComputeClassAInterHarmonicsAngle;


            #endregion

            // The codes to compute are the union of the Avg, Min and Max Summary1 codes for this
            // configuration; the HashSet keeps a code that appears in more than one list only
            // once.
            HashSet<ParameterCode> param = new HashSet<ParameterCode>();
            param.UnionWith(DataCoordinatorParameterCollection.GetSummaryOneParametersCode(CodesAttribute.Avg, configuration));
            param.UnionWith(DataCoordinatorParameterCollection.GetSummaryOneParametersCode(CodesAttribute.Min, configuration));
            param.UnionWith(DataCoordinatorParameterCollection.GetSummaryOneParametersCode(CodesAttribute.Max, configuration));


            // Statistics warm-up: blocks lying before the first pending record are passed through
            // the same processor that computes the windows, before any window is computed, and the
            // pending list may be shortened.
            if (EnableStatistics)
            {
                // Reads element 0, so with statistics enabled the pending list must contain at
                // least one record.
                long startBlockMarginTemp = tempRecalcRecords[0].StartTime;
                // The warm-up range runs from the value GetSynchronizeTwoHours gives for that
                // start up to the start itself; endStatistics is that synchronized value plus two
                // hours.
                long synchStartBlockMarginTemp = GetSynchronizeTwoHours(startBlockMarginTemp);
                long endStatistics = synchStartBlockMarginTemp + TWO_HOURS_IN_TICKS;

                // Copy of the full code set with every code that is not a StatisticsCode removed,
                // so the warm-up only asks for statistics parameters.
                HashSet<ParameterCode> statisticsParam = new HashSet<ParameterCode>(param);
                statisticsParam.RemoveWhere(p => !(p is StatisticsCode));



                // The range ends at the first pending start, not after it. Unlike the main
                // request, this one does not set FetchFactor.
                BinaryRequest request = new BinaryRequest()
                {
                    StartTime = new DateTime(synchStartBlockMarginTemp),
                    EndTime = new DateTime(startBlockMarginTemp),
                };
                request.AddParameter(BinaryParameter.Frequency);
                request.AddParameter(BinaryParameter.V1);
                request.AddParameter(BinaryParameter.V2);
                request.AddParameter(BinaryParameter.V3);
                request.AddParameter(BinaryParameter.IOAnalogInput);
                request.AddParameter(BinaryParameter.V5);
                request.AddParameter(BinaryParameter.I1);
                request.AddParameter(BinaryParameter.VN);
                request.AddParameter(BinaryParameter.IORelay);
                request.AddParameter(BinaryParameter.IODigitalInput);
                request.AddParameter(BinaryParameter.IODigitalOutput);
                request.AddParameter(BinaryParameter.I2);
                request.AddParameter(BinaryParameter.I3);
                request.AddParameter(BinaryParameter.UserValues);
                request.AddParameter(BinaryParameter.IN);
                request.AddParameter(BinaryParameter.I5);
                request.AddParameter(BinaryParameter.IOAnalogOutput);

                // Multipliers, nominal values and network topology come with the blocks;
                // tolerances and digital IO descriptors are not fetched.
                request.FetchMultiplier = true;
                request.FetchNominal = true;
                request.FetchTolerance = false;
                request.FetchDigitalIODescriptors = false;
                request.FetchNetworkTopology = true;


                List<PQBinaryRecord> binaryRecordsAfterSynch = null;

                try
                {
                    // dalErrors is not examined here; only a GetBinaryException stops the method.
                    binaryRecordsAfterSynch = _DAL.Binaries.GetBinary(request, out DALErrors dalErrors);
                }
                catch (FENROBEX.Node.DAL.Database.Binaries.GetBinaryException ex)
                {
                    _Logger.Report(LogType.Error, "Could not retrieve binary information for recalc",
                        SolsaVelLog.TagList(
                        LogTag.Database,
                        LogTag.DataCoordinator), ex,
                        "system");

                    // This return comes before the main try, so the finally block that records
                    // timing to _Performance is not reached on this path.
                    return;
                }

                // If the last fetched block starts at or after the first pending start, it is
                // dropped so that it is not used for warm-up. Only the last block is checked.
                if (binaryRecordsAfterSynch.Count > 0)
                {
                    PQBinaryRecord lastPQBinaryRecord = binaryRecordsAfterSynch[binaryRecordsAfterSynch.Count - 1];
                    if (lastPQBinaryRecord.StartTime.Ticks >= tempRecalcRecords[0].StartTime)
                        binaryRecordsAfterSynch.Remove(lastPQBinaryRecord);
                }
                // With at least 100 warm-up blocks, the pending list is cut short after the first
                // record that reaches endStatistics, either by its start or by its end.
                if (binaryRecordsAfterSynch.Count >= 100)
                {
                    bool flag = false;
                    int i = 0;
                    // The increment runs once more after flag is set, so when the loop stops on a
                    // match at index k, i equals k + 1.
                    for (; !flag && i < tempRecalcRecords.Count; i++)
                    {
                        if (tempRecalcRecords[i].EndTime >= endStatistics || tempRecalcRecords[i].StartTime >= endStatistics)
                        {
                            flag = true;
                        }
                    }

                    // Keeps indices 0 to i. With ten records and a match at index 3, i is 4 and
                    // RemoveRange(5, 5) drops indices 5 to 9, keeping the match and the record
                    // after it. A match on the last index makes i equal to Count, so nothing is
                    // removed. Dropped records are neither computed nor removed from the recalc
                    // table in this call.
                    if (flag && i < tempRecalcRecords.Count)
                        tempRecalcRecords.RemoveRange(i + 1, tempRecalcRecords.Count - (i + 1));
                }

                // Each warm-up block goes through Write and then Read on the same MathP that
                // computes the windows later, so anything the processor keeps between calls
                // carries over. The result of Read is discarded.
                for (int i = 0; i < binaryRecordsAfterSynch.Count; i++)
                {

                    PQBinaryRecord rec = binaryRecordsAfterSynch[i];
                    // Each block is uncompressed before it is wrapped, as in the main loop.
                    rec.UnCompress(true);

                    // Built with the statistics-only code set and the steps read from the DAL at
                    // the start; the warm-up and main passes use the same statistics-waveform
                    // sample count.
                    MathProcessorDataObject pod = new MathProcessorDataObject(statisticsParam, rec, false, false, statisticsSteps);
                    pod.NumberOfSamplesForStatisticsWaveform = DEFAULT_NUMBER_OF_SAMPLES_FOR_STATISTICWAVE;
                    MathP.Write(pod);
                    MathP.Read(true);
                }
            }
            #endregion
            #region Compute the summaries for the given period.
            // The finally block attached here records timing even when the loop returns early on a
            // fetch failure or a service stop, or when an exception escapes.
            try
            {
                // Each pass handles one window that starts at the first pending record. The pass
                // ends by removing the handled records, so the list shrinks until it is empty.
                while (tempRecalcRecords.Count > 0)
                {
                    RecalcRecord firstRecalcRecord = tempRecalcRecords[0];
                    RecalcRecord lastRecalcRecord = tempRecalcRecords[tempRecalcRecords.Count - 1];
                    // Records handled in this pass only; their recalc entries are removed from
                    // storage once the pass is done.
                    HashSet<RecalcRecord> alreadyCalculatedRecalcRecords = new HashSet<RecalcRecord>();
                    #region Get the records that should be calculated
                    long start;
                    long end;


                    // The window first spans from the first pending start to the last pending end,
                    // and is narrowed below.
                    start = firstRecalcRecord.StartTime;
                    end = lastRecalcRecord.EndTime;

                    DateTime temp = new DateTime(start);
                    // Integer division floors the minute to a multiple of ten: 14:37:12 gives 37 /
                    // 10 = 3, then 30, so the window starts at 14:30:00 and would end at 14:40:00.
                    // Seconds and smaller units are dropped.
                    int min = temp.Minute / 10;
                    min = min * 10;
                    //synch on 10 minutes interval
                    DateTime dt = new DateTime(temp.Year, temp.Month, temp.Day, temp.Hour, min, 0);
                    long sync = dt.Ticks;
                    long syncEnd = sync + TEN_MINUTES_IN_TICKS;
                    // If the pending records end before the next ten-minute mark, the window stops
                    // at their end instead; a last end of 14:35 gives a window from 14:30 to
                    // 14:35.
                    if (syncEnd > end)
                        syncEnd = end;
                    // start and end stay in use for the whole pass. After the widening below, they
                    // also bound the cleanup of the pending list at the end of the pass and fill
                    // the insert error message.
                    start = sync;
                    end = syncEnd;
                    #endregion
                    #region Fetching Binary Blocks for calculation
                    // Widening both edges by BINARY_RQUEST_MARGIN brings in blocks just outside
                    // the window. Those that match no pending record are only fed to the
                    // processor, not summarized.
                    start -= BINARY_RQUEST_MARGIN;
                    end += BINARY_RQUEST_MARGIN;
                    BinaryRequest request = new BinaryRequest()
                    {
                        StartTime = new DateTime(start),
                        EndTime = new DateTime(end),
                    };
                    //Adding the parameter that will be calculated
                    request.AddParameter(BinaryParameter.Frequency);
                    request.AddParameter(BinaryParameter.V1);
                    request.AddParameter(BinaryParameter.V2);
                    request.AddParameter(BinaryParameter.V3);
                    request.AddParameter(BinaryParameter.IOAnalogInput);
                    request.AddParameter(BinaryParameter.V5);
                    request.AddParameter(BinaryParameter.I1);
                    request.AddParameter(BinaryParameter.VN);
                    request.AddParameter(BinaryParameter.IORelay);
                    request.AddParameter(BinaryParameter.IODigitalInput);
                    request.AddParameter(BinaryParameter.IODigitalOutput);
                    request.AddParameter(BinaryParameter.I2);
                    request.AddParameter(BinaryParameter.I3);
                    request.AddParameter(BinaryParameter.UserValues);
                    request.AddParameter(BinaryParameter.IN);
                    request.AddParameter(BinaryParameter.I5);
                    request.AddParameter(BinaryParameter.IOAnalogOutput);


                    // Same channel list and flags as the warm-up request, plus FetchFactor.
                    request.FetchMultiplier = true;
                    request.FetchNominal = true;
                    request.FetchTolerance = false;
                    request.FetchDigitalIODescriptors = false;
                    request.FetchNetworkTopology = true;
                    request.FetchFactor = true;


                    List<PQBinaryRecord> binaryRecords = null;

                    try
                    {
                        binaryRecords = _DAL.Binaries.GetBinary(request, out DALErrors dalErrors);
                    }
                    catch (FENROBEX.Node.DAL.Database.Binaries.GetBinaryException ex)
                    {
                        _Logger.Report(LogType.Error, "Could not retrieve binary information for recalc",
                            SolsaVelLog.TagList(
                            LogTag.Database,
                            LogTag.DataCoordinator), ex,
                            "system");

                        // Abandons all remaining windows. Earlier windows have already been
                        // inserted, and the finally block still records timing.
                        return;
                    }
                    #endregion
                    // totalTimeSpan sums the data time of the blocks fed to the processor in this
                    // pass, for the performance ratio below.
                    int j = 0;
                    TimeSpan totalTimeSpan = TimeSpan.Zero;

                    #region Time how much it takes to run this batch
                    // Measures only this pass, from before the block loop to after the insert,
                    // separately from sw.
                    Stopwatch watch = new Stopwatch();
                    watch.Start();
                    #endregion

                    #region Process the fetched binary records
                    for (; j < binaryRecords.Count; j++)
                    {
                        #region Variables
                        // A fresh dictionary and fresh time and status lists are made for every
                        // block, so each SummaryRecord here describes just one block; 1200 is only
                        // the starting capacity.
                        var targetTables = new Dictionary<ParameterCode, SummaryRecord>(1200);

                        // startTimes and endTimes receive the block's own times, while the
                        // numbered aggregation lists receive times and statuses read from computed
                        // signals. The same list instances are assigned to many SummaryRecords of
                        // the block.
                        var startTimes = new List<long>();
                        var endTimes = new List<long>();

                        var statusesAggregation1 = new List<SummaryStatus>();
                        var statusesAggregation4 = new List<SummaryStatus>();
                        var startTimesAggregation5 = new List<long>();
                        var endTimesAggregation5 = new List<long>();
                        var statusesAggregation5 = new List<SummaryStatus>();
                        var startTimesAggregation2 = new List<long>();
                        var endTimesAggregation2 = new List<long>();
                        var statusesAggregation2 = new List<SummaryStatus>();


                        // Holds this block's SummaryRecords and its follow-up Summary2 and
                        // Summary3 recalc records until they move into summaryPackage.
                        Package resultPackage = new Package();
                        // Stays null when the block is not summarized or its computation fails.
                        Dictionary<ParameterCode, IComputedSignal> signals = null;
                        #endregion

                        #region Exit the method if the service has stopped.
                        // Checked before each block, so a stop or pause takes effect between
                        // blocks. On this path, results already gathered in summaryPackage for the
                        // current window are not inserted.
                        if (base.ServiceStatus != BackgroundServiceStatus.Running)
                        {
                            _Logger.Report(LogType.Debug, "Canceling summary calculation due to service stop\\pasue.", SolsaVelLog.TagList(LogTag.Database, LogTag.DataCoordinator), "system");
                            return;//this will exit out of every thing
                        }
                        #endregion
                        #region Get Binary record and computer.


                        var binaryRecord = binaryRecords[j];
                        binaryRecord.UnCompress(true);

                        // Key for this block with Summary1 resolution. It is compared against the
                        // pending and done lists through Contains, so RecalcRecord's equality
                        // decides whether it matches.
                        RecalcRecord recalcRecord = new RecalcRecord(binaryRecord.StartTimeTicks, binaryRecord.EndTimeTicks, SummaryResolution.Summary1);
                        // A block already computed in an earlier window, as can happen when
                        // margins overlap, is skipped entirely and adds nothing to totalTimeSpan.
                        if (!allCalculatedRecalcRecords.Contains(recalcRecord))
                        {
                            // Counted for every block not done before, whether it is pending or
                            // only a margin block, so the ratio covers all data fed to the
                            // processor in this pass.
                            totalTimeSpan += TimeSpan.FromTicks(recalcRecord.EndTime - recalcRecord.StartTime);
                            // Only blocks matching a pending record are summarized; the others go
                            // to the else branch.
                            if (tempRecalcRecords.Contains(recalcRecord))
                            {
                                // The record moves from pending to done before computing, so a
                                // block whose computation fails still counts as handled and its
                                // recalc entry is removed later.
                                allCalculatedRecalcRecords.Add(recalcRecord);
                                tempRecalcRecords.Remove(recalcRecord);
                                alreadyCalculatedRecalcRecords.Add(recalcRecord);

                                MathProcessorDataObject pod;
                                try
                                {
                                    pod = new MathProcessorDataObject(param, binaryRecord, false, false, statisticsSteps);


                                    // DoFlush is set only on the block that empties the pending
                                    // list, which marks the last pending block of the whole call.
                                    if (tempRecalcRecords.Count == 0)
                                    {
                                        pod.DoFlush = true;
                                    }

                                    pod.NumberOfSamplesForStatisticsWaveform = DEFAULT_NUMBER_OF_SAMPLES_FOR_STATISTICWAVE;
                                    // Write then Read(true): the object returned by Read replaces
                                    // pod and carries ComputedSignals.
                                    MathP.Write(pod);
                                    pod = MathP.Read(true);

                                    signals = pod.ComputedSignals;
                                }
                                catch (Exception ex)
                                {
                                    // Any exception from building or computing is logged together
                                    // with the code set and leaves signals null; the block is
                                    // still packaged below.
                                    _Logger.Report(LogType.Error, "Exception while computing "
                                        + param + ". Skipping parameter.", SolsaVelLog.TagList(LogTag.Database, LogTag.DataCoordinator), ex, "system");
                                    signals = null;
                                }


                                // Both helpers take signals by ref, so they can reassign it, and
                                // they run even when computing failed and signals is null.
                                ComputeIO(ref signals, binaryRecord);
                                ComputeUserValues(ref signals, binaryRecord);


                                // With signals still null, no SummaryRecord is made, but the empty
                                // dictionary and the follow-up recalc records are still packaged.
                                if (signals != null)
                                {
                                    #region Adding Signals to the summary table
                                    // One flag per aggregation group makes the group's time and
                                    // status come from the first signal of that group only, so
                                    // each list gains one entry per block however many codes share
                                    // it.
                                    bool addedAggregation1 = false;
                                    bool addedAggregation4 = false;
                                    bool addedAggregation5 = false;
                                    bool addedAggregation2 = false;

                                    // The block's own start and end are added once; Base,
                                    // BaseClassA, TenSeconds and ThreeSeconds records point to
                                    // these lists.
                                    startTimes.Add(binaryRecords[j].StartTimeTicks);
                                    endTimes.Add(binaryRecords[j].EndTimeTicks);

                                    //Fill the summaries dictionary
                                    foreach (var inf in signals)
                                    {
                                        // targetTables is new for each block and signals has
                                        // unique keys, so a new Summary1 SummaryRecord is created
                                        // here for every code.
                                        if (!targetTables.ContainsKey(inf.Key))
                                        {
                                            SummaryRecord record = new SummaryRecord(SummaryResolution.Summary1, inf.Key);
                                            targetTables.Add(inf.Key, record);
                                        }
                                        targetTables[inf.Key].AddSummaryValue(inf.Value.Value);
                                        // Statistics codes take their times and status from the
                                        // computed signal; all other codes are routed by the
                                        // record's aggregation type.
                                        if (inf.Key is StatisticsCode)
                                        {
                                            if (!addedAggregation5)
                                            {
                                                // The signal is cast to SummaryComputedSignal to
                                                // reach its own start, end and status.
                                                long startStatisticsTimes = ((SummaryComputedSignal)inf.Value).StartTime;
                                                long endStatisticsTimes = ((SummaryComputedSignal)inf.Value).EndTime;
                                                SummaryStatus statusStatisticsAggregation4 = ((SummaryComputedSignal)inf.Value).Status;

                                                startTimesAggregation5.Add(startStatisticsTimes);
                                                endTimesAggregation5.Add(endStatisticsTimes);
                                                statusesAggregation5.Add(statusStatisticsAggregation4);
                                                addedAggregation5 = true;
                                            }
                                            targetTables[inf.Key].StartTime = startTimesAggregation5;
                                            targetTables[inf.Key].EndTime = endTimesAggregation5;
                                            targetTables[inf.Key].Status = statusesAggregation5;
                                        }
                                        else
                                        {

                                            // Aggregation comes from the SummaryRecord built for
                                            // the code and decides which time and status lists the
                                            // record points to.
                                            switch (targetTables[inf.Key].Aggregation)
                                            {
                                                // Base records get the block's times and no status
                                                // list.
                                                case CodesAggregationType.Base:
                                                    {
                                                        targetTables[inf.Key].StartTime = startTimes;
                                                        targetTables[inf.Key].EndTime = endTimes;
                                                        break;
                                                    }
                                                // BaseClassA and TenSeconds share
                                                // statusesAggregation1, which holds the status of
                                                // the first such signal, and use the block's own
                                                // times.
                                                case CodesAggregationType.BaseClassA:
                                                case CodesAggregationType.TenSeconds:
                                                    {
                                                        if (!addedAggregation1)
                                                        {

                                                            SummaryStatus statusAggregation1 = ((SummaryComputedSignal)inf.Value).Status;

                                                            statusesAggregation1.Add(statusAggregation1);
                                                            addedAggregation1 = true;
                                                        }
                                                        targetTables[inf.Key].StartTime = startTimes;
                                                        targetTables[inf.Key].EndTime = endTimes;
                                                        targetTables[inf.Key].Status = statusesAggregation1;
                                                        break;
                                                    }
                                                // ThreeSeconds keeps its own status list, again
                                                // taken from its first signal, and uses the block's
                                                // times.
                                                case CodesAggregationType.ThreeSeconds:
                                                    {
                                                        if (!addedAggregation4)
                                                        {
                                                            SummaryStatus statusAggregation4 = ((SummaryComputedSignal)inf.Value).Status;

                                                            statusesAggregation4.Add(statusAggregation4);
                                                            addedAggregation4 = true;
                                                        }
                                                        targetTables[inf.Key].StartTime = startTimes;
                                                        targetTables[inf.Key].EndTime = endTimes;
                                                        targetTables[inf.Key].Status = statusesAggregation4;
                                                        break;
                                                    }
                                                // TenMinutes records take start, end and status from
                                                // the first such signal rather than from the block.
                                                case CodesAggregationType.TenMinutes:
                                                    {
                                                        if (!addedAggregation2)
                                                        {
                                                            long startTime = ((SummaryComputedSignal)inf.Value).StartTime;
                                                            long endTime = ((SummaryComputedSignal)inf.Value).EndTime;
                                                            SummaryStatus statusAggregation2 = ((SummaryComputedSignal)inf.Value).Status;

                                                            startTimesAggregation2.Add(startTime);
                                                            endTimesAggregation2.Add(endTime);
                                                            statusesAggregation2.Add(statusAggregation2);
                                                            addedAggregation2 = true;
                                                        }
                                                        targetTables[inf.Key].StartTime = startTimesAggregation2;
                                                        targetTables[inf.Key].EndTime = endTimesAggregation2;
                                                        targetTables[inf.Key].Status = statusesAggregation2;
                                                        break;
                                                    }
                                                // An unknown aggregation type throws out of the
                                                // method. Nothing from the current window is
                                                // inserted, but the finally block still records
                                                // timing.
                                                default:
                                                    throw new NotSupportedException("Not supported aggregation type.");
                                            }
                                        }

                                    }

                                    #endregion
                                }
                                #region Fill in the Result Package
                                // Added whether or not signals was computed.
                                resultPackage.Add(targetTables);

                                #region adding all summary2 and summary3 bins for the current period
                                // GetSummaryBins lists the Summary2 and Summary3 bins that this
                                // block's span touches; the sets collapse duplicate bins.
                                HashSet<SummaryBin> summary2Bins = new HashSet<SummaryBin>();
                                HashSet<SummaryBin> summary3Bins = new HashSet<SummaryBin>();

                                List<SummaryBin> auxSummary2Bins = SummaryRecordCollectionHelper.GetSummaryBins(binaryRecords[j].StartTimeTicks, binaryRecords[j].EndTimeTicks, SummaryResolution.Summary2);
                                List<SummaryBin> auxSummary3Bins = SummaryRecordCollectionHelper.GetSummaryBins(binaryRecords[j].StartTimeTicks, binaryRecords[j].EndTimeTicks, SummaryResolution.Summary3);

                                summary2Bins.UnionWith(auxSummary2Bins);
                                summary3Bins.UnionWith(auxSummary3Bins);



                                // Each bin becomes a recalc record flagged with
                                // RECALC_ALL_PARAMETERS. Recomputing this block's Summary1 values
                                // therefore queues every parameter of the covering coarser bins
                                // for recomputation.
                                foreach (var item in summary2Bins)
                                {
                                    var recalcSummary2Record = new RecalcRecord()
                                    {
                                        StartTime = item.StartTime,
                                        EndTime = item.EndTime,
                                        Resolution = SummaryResolution.Summary2
                                    };

                                    recalcSummary2Record.Codes.Add(RECALC_ALL_PARAMETERS);

                                    resultPackage.Add(recalcSummary2Record);
                                }

                                foreach (var item in summary3Bins)
                                {
                                    var recalcSummary3Record = new RecalcRecord()
                                    {
                                        StartTime = item.StartTime,
                                        EndTime = item.EndTime,
                                        Resolution = SummaryResolution.Summary3
                                    };

                                    recalcSummary3Record.Codes.Add(RECALC_ALL_PARAMETERS);

                                    resultPackage.Add(recalcSummary3Record);
                                }
                                #endregion

                                // taken tells the finally block whether Monitor.Enter actually
                                // acquired the lock, so Exit is only called after a successful
                                // Enter.
                                bool taken = false;
                                try
                                {
                                    Monitor.Enter(summaryPackage, ref taken);

                                    // Moves this block's content into the window package, and
                                    // resultPackage's items are cleared afterwards.
                                    summaryPackage.Add(resultPackage);
                                    resultPackage.Items.Clear();
                                    // continue goes on to the next block; the finally block still
                                    // runs first and releases the lock.
                                    continue; //when added. skip the try\catch
                                }
                                finally
                                {
                                    if (taken)
                                        Monitor.Exit(summaryPackage);
                                }

                                #endregion
                            }
                            else
                            {
                                // Blocks that match no pending record, such as margin blocks, are
                                // still computed, with the third constructor argument set to true.
                                // The result is discarded and nothing is packaged for them.
                                try
                                {
                                    MathProcessorDataObject rcPod = new MathProcessorDataObject(param, binaryRecord, true, false, statisticsSteps);
                                    rcPod.NumberOfSamplesForStatisticsWaveform = DEFAULT_NUMBER_OF_SAMPLES_FOR_STATISTICWAVE;
                                    MathP.Write(rcPod);
                                    rcPod = MathP.Read(true);
                                }
                                catch (Exception ex)
                                {
                                    _Logger.Report(LogType.Error, "Exception while computing "
                                        + param + ". Skipping parameter.", SolsaVelLog.TagList(LogTag.Database, LogTag.DataCoordinator), ex, "system");
                                    signals = null;
                                }
                            }
                        }
                        #endregion
                    }
                    #endregion

                    // All blocks of the window are processed, and the package now holds every
                    // summarized block's records and follow-up recalc records.
                    _DataCoordinatorCurrentStatus = Server.Common.Node.DataCoordinator.DataCoordinatorStatus.RecalcSummaries_WriteDataToDatabase;

                    // The insert is skipped when no block added anything.
                    if (summaryPackage.Items.Count != 0)
                    {
                        try
                        {
                            // One insert per window; dalErrors is not inspected.
                            _DAL.InsertData(summaryPackage, new InsertDataArgs(), out DALErrors dalErrors);
                        }
                        catch (FENROBEX.Node.DAL.Database.DbNodeDAL.InsertDataException ex)
                        {

                            // The failure is only logged, and the handled records are still
                            // removed from the recalc table below. The time text stays empty
                            // unless this window took at least one record from the pending list,
                            // and it uses the widened start and end.
                            string startText = "";
                            string endText = "";
                            if (alreadyCalculatedRecalcRecords.Count > 0)
                            {
                                long startLong = start;
                                long endLong = end;
                                startText = DateTime.FromFileTime(startLong).ToLongTimeString();
                                endText = DateTime.FromFileTime(endLong).ToLongTimeString();
                            }

                            _Logger.Report(LogType.Error, "Failed to inserting recalculated summary data to the database. StartTime : " + startText + " , EndTime : " + endText, SolsaVelLog.TagList(LogTag.Database, LogTag.DataCoordinator, LogTag.SummariesProcess), ex, "system");
                        }
                    }
                    // Stopped after the insert, so the measured time includes the database write
                    // but not the removal of recalc entries.
                    watch.Stop();

                    // Ratio of data time to wall-clock time for this pass: 600 seconds of blocks
                    // computed in 2 seconds gives 300. Because this is double division, a zero
                    // elapsed time gives infinity or NaN rather than an exception.
                    double mainTimeForRecalc = totalTimeSpan.TotalSeconds;
                    double realComputingTimeForRecalc = watch.Elapsed.TotalSeconds;
                    double performance = mainTimeForRecalc / realComputingTimeForRecalc;
                    _Performance.AddRecalculatePerformanceRatioDataSummary1(performance);

                    // The record count includes margin blocks and skipped blocks, not only the
                    // summarized ones.
                    _Logger.Report(LogType.Debug, "Computing Summary1 took " + watch.Elapsed.TotalMilliseconds.ToString() +
                        " ms for " + binaryRecords.Count + " records (Performance : " + performance + ")",
                        SolsaVelLog.TagList(
                        LogTag.Database,
                        LogTag.DataCoordinator), "system");

                    //Update setting
                    while (tempRecalcRecords.Count > 0)
                    {
                        // Pops leading pending records that end before the widened window end and
                        // counts them as handled, so records inside this window without a matching
                        // block do not start the next window again. The first record ending at or
                        // after end stops the loop.
                        if (tempRecalcRecords[0].EndTime >= end)
                            break;
                        alreadyCalculatedRecalcRecords.Add(tempRecalcRecords[0]);
                        tempRecalcRecords.RemoveAt(0);
                    }
                    _DataCoordinatorCurrentStatus = Server.Common.Node.DataCoordinator.DataCoordinatorStatus.RecalcSummaries_RemoveRecalcRecord;
                    #region Update the DB about what was recalculated
                    // Each handled record's recalc entry is removed on its own; a failure is
                    // logged and the remaining removals still run.
                    foreach (var currentRecalcRecord in alreadyCalculatedRecalcRecords)
                    {
                        try
                        {
                            _DAL.Summaries.RemoveRecalc(SummaryResolution.Summary1, currentRecalcRecord.StartTime, currentRecalcRecord.EndTime);
                        }
                        catch (Exception ex)
                        {
                            _Logger.Report(LogType.Error, "Could not remove recalc information", SolsaVelLog.TagList(LogTag.Database, LogTag.DataCoordinator, LogTag.SummariesProcess), ex, "system");
                        }
                    }
                    #endregion
                    // Empties the shared package so the next window starts from nothing.
                    summaryPackage.ClearRecords();
                }
            }
            #endregion
            finally
            {
                // Runs on normal completion, on early returns inside the main try and on escaping
                // exceptions alike.
                sw.Stop();
                // BlockDuration covers every input record, including any dropped by the statistics
                // step or never reached because of an early return.
                this._Performance.TotalBinaryBlocksDuration += BlockDuration;
                this._Performance.TotalRecalculationComputingDuration += sw.Elapsed;
            }
        }
    }
}

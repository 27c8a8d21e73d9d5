/*
 * Holds the signal groups of a measurement and drives their calculation and the summing of their
 * results into calculated-data collections and aggregations. Groups arrive either one at a time
 * into a current/next pair (the many-harmonics path) or in bulk into a list (the one-harmonic
 * path). On either path each group is calculated, has its sample intervals freed, and is then
 * summed into the collections in _calculatedSignals and the aggregations in
 * _calculatedAggregationsSignals. Those two dictionaries are filled only by the Initiate methods,
 * which turn a cycle count into a group count using the cycles-per-group value for the frequency.
 * A group closes the current summary window when the group after it starts at or after that
 * window's end time, with windows taken from a caller-supplied timestamp list. Groups are added,
 * calculated, summed, and then dropped through ResetGroups or Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using FENROBEX.Data;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.Utils;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Server.MathProcessor.CalculatedData.Collections;
using FENROBEX.Server.MathProcessor.CycleCollections;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.CalculatedData;
using FENROBEX.Data.Events.Enums;



namespace FENROBEX.Node.MathTools.ClassACalculation.Collections
{
    /// <summary>
    /// One instance serves both the current/next pair filled by AddManyHarmonicsCase and the
    /// _collectionData list filled by Add, while the Initiate and reset members work on state that
    /// both paths share. None of the list or dictionary accesses are locked. Only the Calculate
    /// methods spread work across threads.
    /// </summary>
    public class SignalGroupsCollection
    {

        /// <summary>
        /// Batch size used by SplitCollection. Each parallel task or Parallel.ForEach iteration
        /// receives up to 20 consecutive groups instead of one group per task, so 45 groups become
        /// batches of 20, 20 and 5.
        /// </summary>
        private const int NUMBER_OF_10_12_IN_GROUP = 20;

        /// <summary>
        /// Sticky flag. It is set the first time any added group reports IsStartAt10Min and is then
        /// copied onto every later group through Is10MinSyncFound. Neither Clear nor ResetGroups
        /// sets it back to false.
        /// </summary>
        private bool _is10MinSyncFound;
        /// <summary>
        /// Stays true until the many-harmonics pair receives a group after construction, Clear or
        /// ResetGroups. It is not set back when CalulateAndSummupBinaries shifts an empty next slot
        /// into the current slot, so it means "nothing added yet", not "current slot empty".
        /// CheckForOpenAggregationsWhenThereIsNoGroup depends on this.
        /// </summary>
        private bool _isNoGruopExists = true;
        private BaseFrequencyEnum _frequency;
        /// <summary>
        /// Cycles per group for the current frequency: 10 at 50 Hz and 12 at 60 Hz, set by
        /// updateNumberOfCyclesInGroup. Every Initiate method that takes a cycle count divides it
        /// by this value.
        /// </summary>
        private int _numberOfCyclesInGroup;
        /// <summary>
        /// Scheduler on which CalculateAsync and CalculateAsyncAndWait run the group calculations.
        /// Calculate and the summing methods do not use it.
        /// </summary>
        private TaskScheduler _scheduler;
        /// <summary>
        /// Index of the current summary window in the caller's timestamp list.
        /// CalculateAndSummupSummaries keeps it across calls, so consecutive groups advance through
        /// the same list. SummUpSummaries restarts it at 0 on each call. Clear and ResetSummaries
        /// set it to zero, but ResetGroups does not.
        /// </summary>
        private int _summaryCounter;
        /// <summary>
        /// Many-harmonics pipeline: the group to be calculated next. The first AddManyHarmonicsCase
        /// fills it, and it is refilled from the next slot each time a group is consumed.
        /// </summary>
        private SignalsGroup _currSignalsGroupManyHarmonicsCase;
        /// <summary>
        /// The most recently added group, waiting behind the current one. Its StartTime decides
        /// whether the current group ends a summary window.
        /// </summary>
        private SignalsGroup _nextSignalsGroupManyHarmonicsCase;
        /// <summary>
        /// One-harmonic path: groups in arrival order. The summing methods replace processed
        /// entries with null without shrinking the list, so Count keeps including those slots until
        /// ResetGroups or Clear.
        /// </summary>
        private List<SignalsGroup> _collectionData;
        /// <summary>
        /// Per-signal calculated-data collections, created on demand by the non-aggregation
        /// Initiate methods. SumUpData feeds each group to every entry here.
        /// </summary>
        private Dictionary<SignalIdentifier, CalculatedBaseSignalCollection> _calculatedSignals;
        /// <summary>
        /// Per-signal aggregations, created on demand by the InitiateAggregation methods.
        /// CalculateAggregations, CloseAggregationsWithoutGeoup and SummUpInSuppressMode feed them.
        /// </summary>
        private Dictionary<SignalIdentifier, SignalAggregation> _calculatedAggregationsSignals;

        /// <summary>
        /// Optional log sink. CalculateAsync reports exceptions from per-group calculation through
        /// it with Critical severity.
        /// </summary>
        public Action<EventClass, EventSeverity, string> Log { get; set; }
        public void WriteLog(EventClass eventClass, EventSeverity sevirity, string message)
        {
            // With no Log handler attached, the entry is dropped silently.
            Log?.Invoke(eventClass, sevirity, message);
        }


        public SignalGroupsCollection(TaskScheduler scheduler, BaseFrequencyEnum frequency)
        {
            // The scheduler is stored as given and is used only when the parallel calculation
            // methods start work.
            _scheduler = scheduler;
            _frequency = frequency;
            // Starts false, so no group is marked as synchronized until one that starts on a
            // 10-minute boundary has been added.
            _is10MinSyncFound = false;
            _calculatedSignals = new Dictionary<SignalIdentifier, CalculatedBaseSignalCollection>();
            _calculatedAggregationsSignals = new Dictionary<SignalIdentifier, SignalAggregation>();
            _collectionData = new List<SignalsGroup>();

            // Both slots start empty, so IsReadyToCalculateGroup is false until two groups have
            // been added.
            _currSignalsGroupManyHarmonicsCase = null;
            _nextSignalsGroupManyHarmonicsCase = null;

            // Derives cycles per group from the frequency. An unsupported frequency throws
            // NotSupportedException here, so construction fails.
            updateNumberOfCyclesInGroup();
        }

        public void AddManyHarmonicsCase(SignalsGroup newGroup)
        {
            // Once any group starts on a 10-minute boundary the instance remembers it. The flag is
            // then stamped on this group and every later one, including groups added through Add.
            if (newGroup.IsStartAt10Min)
            {
                _is10MinSyncFound = true;
            }

            newGroup.Is10MinSyncFound = _is10MinSyncFound;

            // The first group after construction, Clear or ResetGroups becomes the current group,
            // and every later call writes the next slot. If two groups arrive before
            // CalulateAndSummupBinaries or CalculateAndSummupSummaries consumes the pair, the
            // second overwrites the first in the next slot.
            if (_isNoGruopExists == true)
            {
                _currSignalsGroupManyHarmonicsCase = newGroup;
                _isNoGruopExists = false;
            }
            else
            {
                _nextSignalsGroupManyHarmonicsCase = newGroup;
            }

        }

        /// <summary>
        /// One-harmonic path: groups are only stored here. Nothing is calculated until Calculate,
        /// CalculateAsync or CalculateAsyncAndWait runs.
        /// </summary>
        public void Add(SignalsGroup newGroup)
        {
            if (newGroup.IsStartAt10Min)
            {
                _is10MinSyncFound = true;
            }

            newGroup.Is10MinSyncFound = _is10MinSyncFound;

            // Insertion order matters, because the summing methods read the StartTime of the
            // following list entry to place summary boundaries.
            _collectionData.Add(newGroup);
        }

        /// <summary>
        /// Full reset of groups, calculated collections, aggregations and the summary index.
        /// Frequency, scheduler, Log and the 10-minute sync flag survive, and the Initiate methods
        /// must be called again before any results are produced.
        /// </summary>
        public void Clear()
        {
            _collectionData.Clear();
            // Clearing _calculatedSignals drops every configuration made by the non-aggregation
            // Initiate methods, not only their accumulated values.
            _calculatedSignals.Clear();
            _calculatedAggregationsSignals.Clear();
            _currSignalsGroupManyHarmonicsCase = null;
            _nextSignalsGroupManyHarmonicsCase = null;
            _isNoGruopExists = true;
            _summaryCounter = 0;
        }

        /// <summary>
        /// Drops the groups and the calculated collections but keeps the aggregations and
        /// _summaryCounter. Aggregation state therefore carries across this reset, while the
        /// non-aggregation results must be initiated again.
        /// </summary>
        public void ResetGroups()
        {
            _collectionData.Clear();
            _calculatedSignals.Clear();

            _currSignalsGroupManyHarmonicsCase = null;
            _nextSignalsGroupManyHarmonicsCase = null;
            _isNoGruopExists = true;
        }

        /// <summary>
        /// Clears the calculated collections and rewinds the summary index, leaving stored groups
        /// and aggregations in place.
        /// </summary>
        public void ResetSummaries()
        {
            _calculatedSignals.Clear();
            _summaryCounter = 0;
        }

        #region ManyHarmonics
        /// <summary>
        /// Many-harmonics step without summary boundaries. It calculates the current group, frees
        /// its samples and sums it with the summary left open, then moves the next group into the
        /// current slot. Aggregations are not touched. The current slot must hold a group;
        /// IsReadyToCalculateGroup tells the caller when both slots are filled.
        /// </summary>
        public void CalulateAndSummupBinaries()
        {
            _currSignalsGroupManyHarmonicsCase.Calculate();
            // In every calculation path of this class, FreeAllSamplesInterval runs immediately
            // after Calculate and before any summing.
            _currSignalsGroupManyHarmonicsCase.FreeAllSamplesInterval();
            SumUpData(_currSignalsGroupManyHarmonicsCase, false);

            // The waiting group becomes current and the next slot is emptied, so
            // IsReadyToCalculateGroup is false until another group arrives.
            _currSignalsGroupManyHarmonicsCase = _nextSignalsGroupManyHarmonicsCase;
            _nextSignalsGroupManyHarmonicsCase = null;
        }

        /// <summary>
        /// Used when no many-harmonics group has been added since the last reset: the aggregations
        /// are closed on their own, without a group to feed. Once any group has been added this
        /// does nothing, even if both slots have since become empty.
        /// </summary>
        public void CheckForOpenAggregationsWhenThereIsNoGroup(bool flush, bool isResetValuesNeeded)
        {
            if (_isNoGruopExists)
            {
                CloseAggregationsWithoutGeoup(flush, isResetValuesNeeded);
            }
        }

        /// <summary>
        /// Many-harmonics step with summary boundaries. The current group ends a summary in two
        /// cases: there is no next group yet, in which case aggregations also close only when flush
        /// is true, or the next group's StartTime is at or after the current window's EndTime. The
        /// window index lives in _summaryCounter and persists between calls.
        /// </summary>
        public void CalculateAndSummupSummaries(List<CalculatedDataTimeStamp> summariesTimeStamp, bool flush)
        {
            bool doCloseAggregations = false;
            long nextCycleTimeStamp = 0;
            // This read happens before the null check on the current group. The list must
            // therefore be non-empty and _summaryCounter in range even when there is nothing to
            // process.
            CalculatedDataTimeStamp timeStamp = summariesTimeStamp[_summaryCounter];

            // Calculate and summup current signalsGroup
            if (_currSignalsGroupManyHarmonicsCase != null)
            {

                _currSignalsGroupManyHarmonicsCase.Calculate();
                _currSignalsGroupManyHarmonicsCase.FreeAllSamplesInterval();
                bool isSummaryEnd = false;
                // For a window ending at 200, a next group starting at 150 leaves the summary
                // open. One starting at 200 closes the summary and advances the index to the next
                // window.
                if (_nextSignalsGroupManyHarmonicsCase != null)
                {
                    nextCycleTimeStamp = _nextSignalsGroupManyHarmonicsCase.StartTime;
                }
                else
                {
                    // With no following group, the current one is treated as the last of its
                    // summary, and aggregations are flushed only when the caller asks.
                    doCloseAggregations = flush;
                    isSummaryEnd = true;
                }

                // When the next slot is empty, nextCycleTimeStamp stays 0, so this branch is taken
                // only if the window's EndTime is 0 or less.
                if (nextCycleTimeStamp >= timeStamp.EndTime)
                {
                    isSummaryEnd = true;

                    _summaryCounter++;
                    // When the index moves past the last window, timeStamp keeps the old window.
                    // The caller must then rewind the index through Clear or ResetSummaries, or
                    // pass a longer list, before the next call.
                    if (_summaryCounter < summariesTimeStamp.Count)
                    {
                        timeStamp = summariesTimeStamp[_summaryCounter];
                    }
                }

                // Calculated collections are summed before aggregations, both with the same
                // end-of-summary flag. doCloseAggregations is true only when no next group exists
                // and flush was requested.
                SumUpData(_currSignalsGroupManyHarmonicsCase, isSummaryEnd);
                CalculateAggregations(doCloseAggregations, _currSignalsGroupManyHarmonicsCase, isSummaryEnd);
                // After processing, the pair shifts as in CalulateAndSummupBinaries.
                _currSignalsGroupManyHarmonicsCase = _nextSignalsGroupManyHarmonicsCase;
                _nextSignalsGroupManyHarmonicsCase = null;
            }
        }
        #endregion ManyHarmonics

        /// <summary>
        /// Calculates all stored groups in parallel on _scheduler. With the flag set, groups go out
        /// in batches of 20 per task, and a failure propagates out of the await. Without it, each
        /// group gets its own task, and failures are captured and logged so the method completes
        /// normally. In both modes each group is calculated and then has its samples freed.
        /// </summary>
        public async Task CalculateAsync(bool _create1012Groups)
        {

            if (_create1012Groups)
            {
                // Batching limits the number of tasks; 45 stored groups produce three tasks of 20,
                // 20 and 5 groups. An empty list still yields one empty batch, which starts a task
                // that does nothing.
                List<List<SignalsGroup>> _10_12_Groups = SplitCollection(_collectionData);
                List<Task> taskList = new List<Task>(_10_12_Groups.Count);

                foreach (List<SignalsGroup> itemList in _10_12_Groups)
                {
                    // A TaskFactory bound to _scheduler makes StartNew queue the work on that
                    // scheduler.
                    TaskFactory currFactory = new TaskFactory(_scheduler);
                    // The batch is handed over through StartNew's state argument and cast back
                    // inside the task.
                    Task calcTask = currFactory.StartNew((object groupsObj) =>
                    {
                        List<SignalsGroup> groups = groupsObj as List<SignalsGroup>;
                        foreach (SignalsGroup item in groups)
                        {
                            // Groups within a batch run one after another, so an exception stops
                            // the rest of that batch but not the other batches.
                            item.Calculate();
                            item.FreeAllSamplesInterval();
                        }

                    }, itemList);

                    taskList.Add(calcTask);
                }

                // Waits for every batch. If any batch threw, awaiting WhenAll rethrows one of the
                // exceptions to the caller, after all tasks have finished.
                await Task
                    .WhenAll(taskList.ToArray())
                    .ConfigureAwait(false);

            }
            else
            {
                // Per-group mode keeps two lists with matching indexes: the started tasks, and one
                // TaskCompletionSource per task that exists only to carry an exception out of the
                // task body.
                List<Task> baseTasks = new List<Task>(_collectionData.Count);
                List<TaskCompletionSource<Task>> taskCompletionSourceList = new List<TaskCompletionSource<Task>>();

                foreach (SignalsGroup item in _collectionData)
                {
                    TaskFactory currFactory = new TaskFactory(_scheduler);
                    var taskCompletionSource = new TaskCompletionSource<Task>();
                    taskCompletionSourceList.Add(taskCompletionSource);

                    Task calcTask = currFactory.StartNew((object groupsObj) =>
                    {
                        // The try inside the task turns a thrown exception into a faulted
                        // TaskCompletionSource, so the exception is reported by the loop below
                        // rather than by the task. Samples are freed only if Calculate succeeded.
                        try
                        {
                            SignalsGroup group = groupsObj as SignalsGroup;
                            group.Calculate();
                            group.FreeAllSamplesInterval();
                        }
                        catch (Exception ex)
                        {
                            // Only failures complete the source. A successful group leaves its
                            // source pending, and the check below treats a pending source the same
                            // as success.
                            taskCompletionSource.TrySetException(ex);
                        }
                    }, item);


                    baseTasks.Add(calcTask);
                    
                }

                // Here the task scheduler doss not handle exception. In order to avoid app crush, when the one or more tasks reach an exception,
                // the exceptions are handled on caller side, by await for a task, or reading the task exception
                for (int i = 0; i < baseTasks.Count; i++)
                {
                    // Each task is awaited in order. The empty catch keeps a faulted task from
                    // stopping the loop before the remaining tasks have been awaited and checked.
                    try
                    {
                        await baseTasks[i];
                    }
                    catch
                    {
                        // if skip on caller side, do nothing
                    }

                    // A faulted source holds an AggregateException whose InnerException is what
                    // Calculate or FreeAllSamplesInterval threw, and only its message is logged.
                    // The other groups keep their results.
                    if (taskCompletionSourceList[i] != null && taskCompletionSourceList[i].Task.IsFaulted)
                    {
                        WriteLog(EventClass.CalculationProcessor, EventSeverity.Critical, taskCompletionSourceList[i].Task.Exception.InnerException.Message);

                    }
                }

            }
        }

        /// <summary>
        /// Blocking variant. It calculates every stored group in batches of 20 through
        /// Parallel.ForEach on _scheduler and returns only when all batches are done. An exception
        /// from any batch reaches the caller as an AggregateException from Task.WaitAll.
        /// </summary>
        public void CalculateAsyncAndWait()
        {
            ParallelOptions options = new ParallelOptions();
            options.TaskScheduler = _scheduler;

            List<List<SignalsGroup>> _10_12_Groups = SplitCollection(_collectionData);
            // The outer task comes from a TaskFactory with no scheduler of its own; only the
            // ForEach iterations are bound to _scheduler through the options.
            TaskFactory waitForTask1Factory = new TaskFactory();
            Task task1 = waitForTask1Factory.StartNew(() =>
            {
                Parallel.ForEach(_10_12_Groups, options,
                item =>
                {
                    foreach (SignalsGroup itemSignalGroup in item)
                    {
                        // Inside a batch, groups are processed sequentially, as in CalculateAsync.
                        itemSignalGroup.Calculate();
                        itemSignalGroup.FreeAllSamplesInterval();
                    }
                }
                 );
            });


            // Blocks the calling thread until the outer task, and with it the whole
            // Parallel.ForEach, has finished.
            Task.WaitAll(new List<Task>() { task1 }.ToArray());
        }

        /// <summary>
        /// Sequential calculation of the stored groups on the calling thread, in list order.
        /// Entries set to null by an earlier summing pass must be removed with ResetGroups or Clear
        /// first.
        /// </summary>
        public void Calculate()
        {
            for (int counter = 0; counter < _collectionData.Count; counter++)
            {
                _collectionData[counter].Calculate();
                _collectionData[counter].FreeAllSamplesInterval();
            }
        }

        #region OneHarmonicCase
        /// <summary>
        /// One-harmonic summing without summary boundaries or aggregations. Each calculated group
        /// is summed into every collection with the summary left open, then its list slot is set to
        /// null so the list no longer references the group.
        /// </summary>
        public void SummUpBinaries()
        {

            for (int counter = 0; counter < _collectionData.Count; counter++)
            {
                SignalsGroup currGroup = _collectionData[counter];
                SumUpData(currGroup, false);
                // Setting the slot to null keeps Count and indexes unchanged, and
                // UpdateNumOfGroupsInCalculations still counts these slots.
                _collectionData[counter] = null;
            }

        }

        /// <summary>
        /// One-harmonic summing with summary boundaries and aggregations. It walks the list in
        /// order and restarts at the first window on each call. Take windows ending at 100 and 200
        /// and groups starting at 0, 50, 100 and 150: the group at 50 closes the first summary
        /// because the next one starts at 100, and the group at 150 closes the second because it is
        /// last.
        /// </summary>
        public void SummUpSummaries(List<CalculatedDataTimeStamp> summariesTimeStamp, bool flush)
        {
            bool doCloseAggregations = false;

            _summaryCounter = 0;
            long nextCycleTimeStamp = 0;
            int nextCycleIndex = 1;
            // This indexing happens before the empty check, so summariesTimeStamp needs at least
            // one entry even when there are no groups.
            CalculatedDataTimeStamp timeStamp = summariesTimeStamp[_summaryCounter];

            // With no groups, the aggregations are still driven through CalculateNoNextGroup and
            // SummUp, with IsResetValuesNeeded set to true.
            if (_collectionData.Count == 0)
            {
                CloseAggregationsWithoutGeoup(flush, true);
                return;
            }

            for (int counter = 0; counter < _collectionData.Count; counter++)
            {
                SignalsGroup currGroup = _collectionData[counter];

                bool isSummaryEnd = false;

                // nextCycleIndex always equals counter + 1, so this reads the StartTime of the
                // following group.
                if (nextCycleIndex < _collectionData.Count)
                {
                    nextCycleTimeStamp = _collectionData[nextCycleIndex].StartTime;
                }
                else
                {
                    // For the last group the summary always closes, and aggregations are flushed
                    // only when flush is true. nextCycleTimeStamp still holds the previous group's
                    // StartTime, or 0 when there is only one group, so the window test below can
                    // also fire.
                    doCloseAggregations = flush;
                    isSummaryEnd = true;
                }

                if (nextCycleTimeStamp >= timeStamp.EndTime)
                {
                    isSummaryEnd = true;

                    // The window index moves on, but past the end of the list timeStamp stays on
                    // the last window, so later groups are compared against that window's EndTime.
                    _summaryCounter++;
                    if (_summaryCounter < summariesTimeStamp.Count)
                    {
                        timeStamp = summariesTimeStamp[_summaryCounter];
                    }
                }

                SumUpData(currGroup, isSummaryEnd);
                CalculateAggregations(doCloseAggregations, currGroup, isSummaryEnd);
                // Processed slots are set to null as in SummUpBinaries, so another pass over this
                // list requires new groups.
                _collectionData[counter] = null;
                nextCycleIndex++;
            }
        }

        /// <summary>
        /// Suppress-mode pass that advances only the aggregations, through CalculateInSuppressMode
        /// and SummUpInSuppressMode. The calculated collections in _calculatedSignals are not
        /// summed. Window tracking uses a local index and leaves _summaryCounter untouched, and the
        /// flush flag takes effect only on the last group.
        /// </summary>
        public void SummUpInSuppressMode(List<CalculatedDataTimeStamp> summariesTimeStamp, bool flush)
        {
            bool doCloseAggregations = false;

            int summaringIndex = 0;
            int nextCycleIndex = 1;
            long nextCycleTimeStamp = 0;
            CalculatedDataTimeStamp timeStamp = summariesTimeStamp[summaringIndex];

            for (int counter = 0; counter < _collectionData.Count; counter++)
            {
                SignalsGroup currGroup = _collectionData[counter];

                if (nextCycleIndex < _collectionData.Count)
                {
                    nextCycleTimeStamp = _collectionData[nextCycleIndex].StartTime;
                }
                else
                {
                    doCloseAggregations = flush;
                }

                // Here the window test only advances summaringIndex and timeStamp. No
                // end-of-summary flag reaches the aggregations; they receive only the flush flag.
                if (nextCycleTimeStamp >= timeStamp.EndTime)
                {
                    summaringIndex++;
                    if (summaringIndex < summariesTimeStamp.Count)
                    {
                        timeStamp = summariesTimeStamp[summaringIndex];
                    }

                }

                // Exceptions from an aggregation are not caught in this loop. One failure stops
                // the pass and leaves the remaining list entries in place.
                foreach (KeyValuePair<SignalIdentifier, SignalAggregation> keyValStatisticPair in _calculatedAggregationsSignals)
                {
                    ICycleSignal currCycle = currGroup.GetCycleSignal(keyValStatisticPair.Key);
                    keyValStatisticPair.Value.DoFlush = doCloseAggregations;
                    double norminal = currGroup.GetSignalNominal(keyValStatisticPair.Key);
                    keyValStatisticPair.Value.NextGroup(currCycle, currGroup.IsStartAt10Min, norminal, currGroup.StartTime, currGroup.EndTime);
                    keyValStatisticPair.Value.CalculateInSuppressMode();
                    keyValStatisticPair.Value.SummUpInSuppressMode();
                }
                _collectionData[counter] = null;
                nextCycleIndex++;
            }
        }

        /// <summary>
        /// Performs the same summing as SummUpSummaries but also returns one value per closed
        /// summary. Each value is the StartTime of the first synchronized group in that window
        /// starting at or after the window's StartTime, or 0 when there was none. List entries are
        /// left in place and _summaryCounter is not touched.
        /// </summary>
        public List<long> SummUpSummariesAndGetSyncTime(List<CalculatedDataTimeStamp> summariesTimeStamp, bool flush)
        {
            bool doCloseAggregations = false;

            int summaryCounter = 0;
            int nextCycleIndex = 1;
            long nextCycleTimeStamp = 0;
            CalculatedDataTimeStamp timeStamp = summariesTimeStamp[summaryCounter];

            // The initial capacity is only a hint. Entries are added once per closed summary, not
            // once per window.
            List<long> s10MinSyncTimesList = new List<long>(summariesTimeStamp.Count);

            long last10MinSyncInInterval = 0;

            for (int counter = 0; counter < _collectionData.Count; counter++)
            {
                SignalsGroup currGroup = _collectionData[counter];

                // Captures only the first qualifying group per window. Once the value is non-zero
                // it is kept until the window closes and the value is added to the result.
                if (last10MinSyncInInterval == 0 && currGroup.IsSynchronize && currGroup.StartTime >= timeStamp.StartTime)
                {
                    last10MinSyncInInterval = currGroup.StartTime;
                }

                // here we are summupping data AND everything else
                bool isSummaryEnd = false;

                if (nextCycleIndex < _collectionData.Count)
                {
                    nextCycleTimeStamp = _collectionData[nextCycleIndex].StartTime;
                }
                else
                {
                    // Closing on the last group records the window's sync time. If the window test
                    // below also fires for the same group, a second entry is added, and that entry
                    // is 0 because the value was just reset.
                    doCloseAggregations = flush;
                    isSummaryEnd = true;

                    s10MinSyncTimesList.Add(last10MinSyncInInterval);
                    last10MinSyncInInterval = 0;
                }

                // Consider a window from 0 to 100 with a synchronized group starting at 30 and a
                // later group starting at 100. The group just before the one at 100 closes the
                // summary, adds 30 to the result, and the search starts afresh in the next window.
                if (nextCycleTimeStamp >= timeStamp.EndTime)
                {
                    isSummaryEnd = true;

                    summaryCounter++;
                    if (summaryCounter < summariesTimeStamp.Count)
                    {
                        timeStamp = summariesTimeStamp[summaryCounter];
                    }

                    // Records whatever sync time was found in the closing window, 0 if none, and
                    // resets the search for the next window.
                    s10MinSyncTimesList.Add(last10MinSyncInInterval);
                    last10MinSyncInInterval = 0;
                }

                SumUpData(currGroup, isSummaryEnd);
                CalculateAggregations(doCloseAggregations, currGroup, isSummaryEnd);

                nextCycleIndex++;
            }

            return s10MinSyncTimesList;
        }
        #endregion OneHarmonicCase
        /// <summary>
        /// True only when both many-harmonics slots hold a group, that is, when the current group
        /// has a successor whose StartTime can decide its summary boundary.
        /// </summary>
        public bool IsReadyToCalculateGroup
        {
            get
            {
                return _currSignalsGroupManyHarmonicsCase != null && _nextSignalsGroupManyHarmonicsCase != null;
            }
        }



        /// <summary>
        /// Changing the frequency recomputes cycles per group but does not rescale lengths already
        /// passed to Initiate methods. An unsupported value throws NotSupportedException after
        /// _frequency has already been assigned.
        /// </summary>
        public BaseFrequencyEnum Frequency
        {
            get { return _frequency; }
            set
            {
                _frequency = value;
                updateNumberOfCyclesInGroup();
            }
        }

        /// <summary>
        /// Passes the number of stored list slots, including slots already set to null by summing,
        /// to every calculated collection.
        /// </summary>
        public void UpdateNumOfGroupsInCalculations()
        {
            int numOfGroups = _collectionData.Count;

            foreach (CalculatedBaseSignalCollection tempCollection in _calculatedSignals.Values)
            {
                tempCollection.UpdateNumOfCycles(numOfGroups);
            }
        }

        #region BatchAggregations

        /// <summary>
        /// Reinitializes the time vectors of every aggregation. The aggregations stay registered
        /// with their configuration.
        /// </summary>
        public void ResetAggregationsTimeVectors()
        {
            foreach (SignalAggregation aggregation in _calculatedAggregationsSignals.Values)
            {
                aggregation.InitializeTimeVectors();
            }

        }

        #endregion

        /// <summary>
        /// Number of list slots on the one-harmonic path, including slots set to null; the
        /// many-harmonics pair is not counted.
        /// </summary>
        public int Count
        {
            get { return _collectionData.Count; }
        }
        #region Initiate RMS
        /// <summary>
        /// Each Initiate method of this kind fetches or creates the collection for signalID and
        /// configures one result type on it, sized in groups. numberOfCycles is divided by cycles
        /// per group with integer division, so 150 cycles at 50 Hz give 15 groups and 155 give 15
        /// as well. Several Initiate calls for one signal configure the same collection, which is
        /// returned so the caller can read results from it.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalculatedDataRMS(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateRMSCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataRMSNonFundamental(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateRMSNonFundamentalCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataRMSFundamental(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateRMSFundamentalCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }
        #endregion

        #region Initiate THD RMS
        /// <summary>
        /// At 60 Hz the divisor is 12, so 180 cycles become 15 groups, and any count below the
        /// divisor gives 0 groups.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalculatedDataTHD(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateTHDCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataTHDOdd(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateTHDOddCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataTHDEven(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateTHDEvenCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataTHDI(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateTHDICalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataKFactor(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateKFactorCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }
        public CalculatedBaseSignalCollection InitiateCalculatedDataCrestFactor(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateCrestFactorCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }
        #endregion

        #region Initiate Scalar
        /// <summary>
        /// Deviation results use the same group sizing; only the result type configured on the
        /// collection differs.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalculatedDataUnderDeviation(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateUnderDeviationCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataOverDeviation(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateOverDeviationCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }
        #endregion

        #region Initiate Phasor

        /// <summary>
        /// The sequence and unbalance methods pass the same four arguments through unchanged. One
        /// collection per signalID can carry several of these results at once.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalculatedDataPositiveSequence(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiatePositiveSequenceCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataNegativeSequence(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateNegativeSequenceCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataZeroSequence(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateZeroSequenceCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataUnbalance(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateUnbalanceCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataZeroUnbalance(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateZeroUnbalanceCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        #endregion

        #region Initiate Peak

        /// <summary>
        /// Peak uses InitiatePeakVectorData rather than a CalculatedData initializer, with the same
        /// group sizing.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalculatedDataPeak(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiatePeakVectorData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }
        #endregion

        #region Initiate HRMS

        /// <summary>
        /// The harmonic methods add a harmonicNumber that is passed through unchanged. The SubGroup
        /// and Group variants call different initializers on the same per-signal collection.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalculatedDataSingleHRMS_SubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateSingleHRMSSubGroupCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, harmonicNumber, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataAllHRMS_SubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateAllHRMSSubGroupCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataSingleHRMSPercentageSubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateSingleHRMSPercentageSubGroupCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, harmonicNumber, avgType);
            
            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateAllHRMSPercentageSubGroupCalculatedData(SignalIdentifier signalID, int numberOfCycles,
            QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateAllRMSPercentageHarmonicsSubGroupCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataSingleHRMS_Group(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateCalculatedDataSingleHRMS_Group(numberOfCycles / _numberOfCyclesInGroup, quantity, harmonicNumber, avgType);
            
            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataAllHRMS_Group(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateCalculatedDataAllHRMS_Group(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataSingleRMSPercentageHarmonicGroup(SignalIdentifier signalID,
            int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateSingaleRMSPercentageHarmonicGroupCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, harmonicNumber, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataAllRMSPercentageHarmonicsGroup(SignalIdentifier signalID, int numberOfCycles, 
            QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateCalculatedDataAllRMSPercentageHarmonicsGroup(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        #endregion

        #region Initiate HRMS - Suppress Mode

        /// <summary>
        /// The active and reactive power harmonic results live in _calculatedSignals like every
        /// other calculated result. SummUpInSuppressMode does not sum them; the other summing
        /// methods do.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalculatedDataSingleActivePowerHarmonic(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateSingleHarmonicsActivePowerCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, harmonicNumber, avgType);
         
            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateAllActivePowerHarmonicsCalculatedData(SignalIdentifier signalID, int numberOfCycles, 
            QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateAllHarmonicsActivePowerCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);
           
            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataSingleReactivePowerHarmonic(SignalIdentifier signalID, int numberOfCycles, 
            QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateSingleHarmonicsReactivePowerCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, harmonicNumber, avgType);
            
            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateAllReactivePowerHarmonicsCalculatedData(
            SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);
            tempCollection.InitiateAllHarmonicsReactivePowerCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);
            
            return tempCollection;
        }
        #endregion

        #region Initiate Interharmonics - Group
        public CalculatedBaseSignalCollection InitiateCalculatedDataSingleInterHarmonicAmplitude(SignalIdentifier signalID, 
            int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);

            tempCollection.InitiateCalculatedDataSingleInterHarmonicAmplitude(numberOfCycles / _numberOfCyclesInGroup, quantity, harmonicNumber, avgType);

            return tempCollection;
        }

        /// <summary>
        /// The all-interharmonics amplitude and angle setups also take a frequency argument from
        /// the caller, independent of this instance's Frequency property.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateAllInterHarmonicsAmplitudeCalculatedData(SignalIdentifier signalID, 
            int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType, BaseFrequencyEnum freq)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);

            tempCollection.InitiateAllInterHarmonicsAmplitudeCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType, freq);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataSingleInterHarmonicAngle(SignalIdentifier signalID, 
            int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);

            tempCollection.InitiateSingleInterHarmonicAngleCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, harmonicNumber, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateAllInterHarmonicsAngleCalculatedData(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, 
            AvgCalculationType avgType, BaseFrequencyEnum freq)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);

            tempCollection.InitiateAllInterHarmonicsAngleCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType, freq);

            return tempCollection;
        }

        #endregion

        #region Initiate Interharmonics - SubGroup

        public CalculatedBaseSignalCollection InitiateCalculatedDataSingleInterHarmonicSubGroup(SignalIdentifier signalID, 
            int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);

            tempCollection.InitiateSingaleInterHarmonicSubGroupCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, harmonicNumber, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateAllInterHarmonicsSubGroupCalculatedData(SignalIdentifier signalID, 
            int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);

            tempCollection.InitiateAllInterHarmonicsSubGroupCalculatedData(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataSingleInterHarmonicGroup(SignalIdentifier signalID, 
            int numberOfCycles, QuantityEnum quantity, int harmonicNumber, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);

            tempCollection.InitiateCalculatedDataSingleInterHarmonicGroup(numberOfCycles / _numberOfCyclesInGroup, quantity, harmonicNumber, avgType);

            return tempCollection;
        }

        public CalculatedBaseSignalCollection InitiateCalculatedDataAllInterHarmonicsGroup(SignalIdentifier signalID, 
            int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);

            tempCollection.InitiateCalculatedDataAllInterHarmonicsGroup(numberOfCycles / _numberOfCyclesInGroup, quantity, avgType);

            return tempCollection;
        }


        #endregion

        #region Initiate Aggregation Per 3 Seconds

        /// <summary>
        /// Each 3-second aggregation method fetches or creates the aggregation for signalID,
        /// converts cycles to groups by integer division, and initializes one result. For current
        /// quantities, the RMS, non-fundamental RMS, THD and harmonic subgroup variants also set
        /// IsSave3SecTimeIntervals. The other variants leave it as it is, and none of them sets it
        /// back to false.
        /// </summary>
        public SignalAggregation InitiateAggregation3SecRMS(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);

            if (quantity == QuantityEnum.Current)
                currAggregation.IsSave3SecTimeIntervals = true;

            currAggregation.InitializeCalculatedDataRMS3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecRMSNonFundamental(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);

            if (quantity == QuantityEnum.Current)
                currAggregation.IsSave3SecTimeIntervals = true;

            currAggregation.InitializeCalculatedDataRMSNonFundamental3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);
            return currAggregation;
        }

        /// <summary>
        /// Fundamental RMS leaves IsSave3SecTimeIntervals unchanged, even for current.
        /// </summary>
        public SignalAggregation InitiateAggregation3SecRMSFundamental(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataRMSFundamental3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);
            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecTHD(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);

            if (quantity == QuantityEnum.Current)
                currAggregation.IsSave3SecTimeIntervals = true;

            currAggregation.InitializeCalculatedDataTHD3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);
            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecTHDOdd(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataTHDOdd3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecTHDEven(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataTHDEven3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecTHDI(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataTHDI3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecCrestFactor(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataCrestFactor3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecKFactor(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataKFactor3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecOverDeviation(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataOverDeviation3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecUnderDeviation(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataUnderDeviation3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        /// <summary>
        /// All aggregations for one signalID share a single SignalAggregation, so several 3-second
        /// and 10-minute initializers for the same signal configure one object.
        /// </summary>
        public SignalAggregation InitiateAggregation3SecPositiveSequence(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataPositiveSequence3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecNegativeSequence(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataNegativeSequence3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecZeroSequence(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataZeroSequence3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }
       
        public SignalAggregation InitiateAggregation3SecUnbalance(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataUnbalance3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecZeroUnbalance(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataZeroUnbalance3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        /// <summary>
        /// The harmonic 3-second variants pass harmonicsNumber first, ahead of quantity, and then
        /// the group count.
        /// </summary>
        public SignalAggregation InitiateAggregation3SecHRMSSingleSubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, int harmonicsNumber, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);

            if (quantity == QuantityEnum.Current)
                currAggregation.IsSave3SecTimeIntervals = true;

            currAggregation.InitializeCalculatedDataSubGroupHRMS3SecAggregation(harmonicsNumber, quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecHRMSAllSubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);

            if (quantity == QuantityEnum.Current)
                currAggregation.IsSave3SecTimeIntervals = true;

            currAggregation.InitializeCalculatedDataSubGroupAllHRMS3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecSingleHRMSPercentageSubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, int harmonicsNumber, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);

            if (quantity == QuantityEnum.Current)
                currAggregation.IsSave3SecTimeIntervals = true;

            currAggregation.InitializeCalculatedDataSubGroupHRMSPercentage3SecAggregation(harmonicsNumber, quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecAllHRMPercentageSSubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);

            if (quantity == QuantityEnum.Current)
                currAggregation.IsSave3SecTimeIntervals = true;

            currAggregation.InitializeCalculatedDataSubGroupAllHRMSPercentage3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        /// <summary>
        /// The interharmonic 3-second variants do not set IsSave3SecTimeIntervals for any quantity.
        /// </summary>
        public SignalAggregation InitiateAggregation3SecSingleInterHarmonic(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, int harmonicsNumber, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataInterHarmonic3SecAggregation(harmonicsNumber, quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecAllInterHarmonics(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataInterHarmonicAll3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecSingleInterHarmonicSubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, int harmonicsNumber, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataInterHarmonicSubGroup3SecAggregation(harmonicsNumber, quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation3SecAllInterHarmonicsSubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataInterHarmonicSubGroupAll3SecAggregation(quantity, numberOfCycles / _numberOfCyclesInGroup, avgType);

            return currAggregation;
        }

        #endregion

        #region Initiate Aggregation Per 10 minute
        /// <summary>
        /// 10-minute aggregations ignore numberOfCycles and always pass 0 as the length argument,
        /// so they do not depend on the frequency. The aggregation is looked up or created by
        /// signalID in the same way as for 3-second aggregations.
        /// </summary>
        public SignalAggregation InitiateAggregation10MinRMS(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);

            currAggregation.InitializeCalculatedDataRMS10MinAggregation(quantity, 0, avgType);
            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinRMSNonFundamental(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataRMSNonFundamental10MinAggregation(quantity, 0, avgType);
            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinRMSFundamental(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataRMSFundamental10MinAggregation(quantity, 0, avgType);
            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinTHD(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataTHD10MinAggregation(quantity, 0, avgType);
            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinTHDOdd(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataTHDOdd10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinTHDEven(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataTHDEven10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinTHDI(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataTHDI10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinCrestFactor(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataCrestFactor10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinKFactor(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataKFactor10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinOverDeviation(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataOverDeviation10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinUnderDeviation(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataUnderDeviation10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinPositiveSequence(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataPositiveSequence10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinNegativeSequence(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataNegativeSequence10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinZeroSequence(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataZeroSequence10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinUnbalance(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataUnbalance10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinZeroUnbalance(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataZeroUnbalance10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        /// <summary>
        /// The harmonic and interharmonic 10-minute variants also pass 0 for the length, with the
        /// harmonic number placed before quantity.
        /// </summary>
        public SignalAggregation InitiateAggregation10MinHRMSSingleSubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, int harmonicsNumber, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataSubGroupHRMS10MinAggregation(harmonicsNumber, quantity, 0, avgType);

            return currAggregation;

        }

        public SignalAggregation InitiateAggregation10MinHRMSAllSubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataSubGroupAllHRMS10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinHRMSPercentageSingleSubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, int harmonicsNumber, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataSubGroupHRMSPercentage10MinAggregation(harmonicsNumber, quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinHRMPercentageAllSubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataSubGroupAllHRMSPercentage10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinSingleInterHarmonic(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, int harmonicsNumber, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataInterHarmonic10MinAggregation(harmonicsNumber, quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinAllInterHarmonics(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataInterHarmonicAll10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinSingleInterHarmonicSubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, int harmonicsNumber, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataInterHarmonicSubGroup10MinAggregation(harmonicsNumber, quantity, 0, avgType);

            return currAggregation;
        }

        public SignalAggregation InitiateAggregation10MinAllInterHarmonicsSubGroup(SignalIdentifier signalID, int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            SignalAggregation currAggregation = GetAggreagtionSignalByConfig(signalID);
            currAggregation.InitializeCalculatedDataInterHarmonicSubGroupAll10MinAggregation(quantity, 0, avgType);

            return currAggregation;
        }
        #endregion

        #region Initiate Time
        /// <summary>
        /// Time results take no cycle count, so this setup does not depend on the frequency.
        /// </summary>
        public CalculatedBaseSignalCollection InitiateCalculatedDataTime(SignalIdentifier signalID)
        {
            CalculatedBaseSignalCollection tempCollection = GetCalculatedBaseSignalCollectionBySignalID(signalID);

            tempCollection.InitiateTimeCalculatedData();

            return tempCollection;

        }
        #endregion

        #region

        /// <summary>
        /// Feeds one group to every aggregation, skipping signals whose cycle signal the group does
        /// not have. For each aggregation, the flush flag is assigned first. NextGroup then
        /// receives the cycle signal, the 10-minute start flag, the nominal value and the group's
        /// time span. Calculate and SummUp run after that.
        /// </summary>
        private void CalculateAggregations(bool doFlush, SignalsGroup group, bool doCloseSummary)
        {
            foreach (KeyValuePair<SignalIdentifier, SignalAggregation> keyValStatisticPair in _calculatedAggregationsSignals)
            {

                // An exception from one aggregation is swallowed and the loop continues with the
                // next one, so one failing signal does not stop the others. Nothing is logged.
                try
                {
                    ICycleSignal currCycle = group.GetCycleSignal(keyValStatisticPair.Key);

                    if (currCycle == null)
                        continue;

                    keyValStatisticPair.Value.DoFlush = doFlush;
                    double norminal = group.GetSignalNominal(keyValStatisticPair.Key);
                    keyValStatisticPair.Value.NextGroup(currCycle, group.IsStartAt10Min, norminal, group.StartTime, group.EndTime);
                    keyValStatisticPair.Value.Calculate();
                    keyValStatisticPair.Value.SummUp(doCloseSummary);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Closes every aggregation without a group to feed. The flush and reset flags are set and
        /// CalculateNoNextGroup runs. SummUp receives doFlush as its close flag, so a summary is
        /// closed here only when flushing.
        /// </summary>
        private void CloseAggregationsWithoutGeoup(bool doFlush, bool isResetValuesNeeded)
        {
            foreach (KeyValuePair<SignalIdentifier, SignalAggregation> keyValStatisticPair in _calculatedAggregationsSignals)
            {
                keyValStatisticPair.Value.DoFlush = doFlush;
                keyValStatisticPair.Value.IsResetValuesNeeded = isResetValuesNeeded;
                keyValStatisticPair.Value.CalculateNoNextGroup();
                keyValStatisticPair.Value.SummUp(doFlush);
            }
        }

        /// <summary>
        /// Sums one group into every calculated collection, passing the cycle signal as returned by
        /// the group, the group's duration in seconds and the close flag. No exception is caught
        /// here, so one failure ends the whole summing call.
        /// </summary>
        private void SumUpData(SignalsGroup cycleSig, bool doCloseSummary)
        {
            foreach (SignalIdentifier sigID in _calculatedSignals.Keys)
            {
                ICycleSignal currCycle = cycleSig.GetCycleSignal(sigID);

                _calculatedSignals[sigID].SummUpCycleSignal(currCycle, cycleSig.DurationInSeconds, doCloseSummary, 0);
            }
        }

        #endregion 


        /// <summary>
        /// Get-or-create: the first Initiate call for a signal adds a new empty collection, and
        /// later calls return that same instance.
        /// </summary>
        private CalculatedBaseSignalCollection GetCalculatedBaseSignalCollectionBySignalID(SignalIdentifier signalID)
        {
            CalculatedBaseSignalCollection tempCollection;

            if (!(_calculatedSignals.TryGetValue(signalID, out tempCollection)))
            {
                tempCollection = new CalculatedBaseSignalCollection();
                _calculatedSignals.Add(signalID, tempCollection);
            }

            return tempCollection;
        }

        /// <summary>
        /// Same get-or-create pattern for aggregations. A new SignalAggregation is constructed with
        /// the identifier it belongs to.
        /// </summary>
        private SignalAggregation GetAggreagtionSignalByConfig(SignalIdentifier config)
        {
            SignalAggregation tempAggregationSignal;

            if (!(_calculatedAggregationsSignals.TryGetValue(config, out tempAggregationSignal)))
            {
                tempAggregationSignal = new SignalAggregation(config);
                _calculatedAggregationsSignals.Add(config, tempAggregationSignal);
            }

            return tempAggregationSignal;
        }

        /// <summary>
        /// Maps the base frequency to cycles per group: 50 Hz gives 10 and 60 Hz gives 12. The 400
        /// Hz value leaves the previous count unchanged, and any other value throws
        /// NotSupportedException.
        /// </summary>
        private void updateNumberOfCyclesInGroup()
        {
            switch (_frequency)
            {
                case BaseFrequencyEnum.Base50Freq:
                    _numberOfCyclesInGroup = 10; break;
                case BaseFrequencyEnum.Base60Freq:
                    _numberOfCyclesInGroup = 12; break;
                case BaseFrequencyEnum.Base400Ferq:
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Splits the list into consecutive batches of at most 20, keeping order. The first batch
        /// is created before the loop, so the result always has at least one batch, which is empty
        /// when the input is empty. With 21 groups, items 0 to 19 fill the first batch, and item 20
        /// takes the else branch, starts a second batch and resets the counter to 1.
        /// </summary>
        private List<List<SignalsGroup>> SplitCollection(List<SignalsGroup> collection)
        {
            List<List<SignalsGroup>> groupsList = new List<List<SignalsGroup>>();

            int groupCounter = 0;
            int i = 0;
            List<SignalsGroup> subGroup = new List<SignalsGroup>();
            groupsList.Add(subGroup);

            for (; i < collection.Count; i++)
            {
                if (groupCounter < NUMBER_OF_10_12_IN_GROUP)
                {
                    subGroup.Add(collection[i]); groupCounter++;
                }
                else
                {
                    subGroup = new List<SignalsGroup>();
                    subGroup.Add(collection[i]);
                    groupsList.Add(subGroup);
                    // Set to 1, not 0, because the new batch already holds the item that started
                    // it.
                    groupCounter = 1;
                }
            }

            return groupsList;
        }
    }
}

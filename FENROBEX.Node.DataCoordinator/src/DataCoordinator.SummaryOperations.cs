/*
 * Runs three one-shot maintenance jobs and the summary recalculation step for the data
 * coordinator, along with two helpers that prepare binary records. Each maintenance job (phase
 * switching, null-row deletion, factor value update) runs only while its _IsSet flag is raised. It
 * records its status, passes its stored parameters to the data layer, logs the outcome, and clears
 * the flag whether or not the call threw. Summary calculation first checks that the database
 * accepts inserts and is within its size and age limits. It then fetches a batch of pending recalc
 * records in ascending order, dispatches it by the first record's resolution, and after a handled
 * batch calls Run with CalculateSummaries again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Threading;
using FENROBEX.Server.Common.Node.DataCoordinator;
using FENROBEX.Node.DAL;
using FENROBEX.Node.Common.Data;
using FENROBEX.Logger;
using FENROBEX.Node.Common.Data.ToStorage;
using FENROBEX.Node.Common;
using FENROBEX.DAL;
using FENROBEX.Node.MathTools;
using System.Globalization;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.DataCoordinator
{
    public partial class DataCoordinator : BackgroundServiceHandler
    {
        /* Params for operations */

        #region SwitchPhases
        private static List<PQBinaryRecord> SortRecordsAndOnlyPQBinaries(List<Object> list)
        {
            // Keeps only PQBinaryRecord entries; nulls and other types are dropped because the is
            // test fails for them, and an empty input gives an empty list.
            List<PQBinaryRecord> records = new List<PQBinaryRecord>();

            foreach (Object record in list)
            {
                if (record is PQBinaryRecord)
                {
                    records.Add(record as PQBinaryRecord);
                }
            }

            // List.Sort is not stable, so records with equal StartTime may end up in any order
            // relative to each other.
            records.Sort(delegate(PQBinaryRecord record1, PQBinaryRecord record2)
            {
                return record1.StartTime.CompareTo(record2.StartTime);
            });

            return records;
        }

        private static List<PQBinaryRecord> MergeLessThenOneMinutesPQBinaries(List<PQBinaryRecord> list)
        {
            // Works on a copy so the caller's list is never changed; an empty or single-record
            // list skips the loop and comes back as an equal copy.
            List<PQBinaryRecord> newList = new List<PQBinaryRecord>(list);

            // Reads and edits both go to newList, so indexes stay aligned after a merge. With
            // A,B,C,D and A+B merged at i=0, newList becomes AB,C,D and i=1 then compares C and D.
            for (int i = 0; i < newList.Count - 1; i++ )
            {
                PQBinaryRecord currentRecord = newList[i];
                Double currentRecordDurationInSeconds = currentRecord.Duration.TotalSeconds;
                PQBinaryRecord nextRecord = newList[i + 1];
                Double nextRecordDurationInSeconds = nextRecord.Duration.TotalSeconds;

                // Neighbours merge when the next record starts less than 250 ticks after the
                // current one ends, with overlaps giving a negative gap that also passes, and when
                // their summed durations stay within MAX_SECONDS_FOR_TWO_MERGED_PQBINARIES.
                // Example: durations of 20 s and 30 s merge only if that limit is at least 50.
                if (nextRecord.StartTimeTicks - currentRecord.EndTimeTicks < 250L &&
                    currentRecordDurationInSeconds + nextRecordDurationInSeconds <= MAX_SECONDS_FOR_TWO_MERGED_PQBINARIES)
                {                    
                    PQBinaryRecord record = currentRecord.Join(nextRecord);
                    // Both removals use index i because the first shifts the next record into slot
                    // i; the joined record then takes that slot, so the list shrinks by one and
                    // the bound, re-read each pass, keeps i + 1 in range.
                    newList.RemoveAt(i);
                    newList.RemoveAt(i);
                    newList.Insert(i, record);
                }
            }

            return newList;
        }

        private void DoSwitchPhases()
        {
            // The flag is cleared in finally, so each request runs at most once; a failed switch
            // is logged and not retried until the flag is set again.
            if (_SwitchPhases_IsSet)
            {
                try
                {
                    _DataCoordinatorCurrentStatus = DataCoordinatorStatus.SwitchPhases;
                    _Logger.Report(LogType.Info, "Starting switching phases between " + _SourceParam.ToString() + " to " + _DestParam.ToString() + " from " + _SwitchPhases_Start.ToString(CultureInfo.InvariantCulture) + " to " + _SwitchPhases_End.ToString(CultureInfo.InvariantCulture), SolsaVelLog.TagList(new[] { LogTag.SummariesProcess }), "system");
                    // Any exception from the data layer lands in the bare catch, whose log line
                    // carries the parameters but not the exception itself.
                    _DAL.Binaries.SwitchPhase(_SwitchPhases_Start, _SwitchPhases_End, _SourceParam, _DestParam);
                    _Logger.Report(LogType.Info, "Finished switching phases between " + _SourceParam.ToString() + " to " + _DestParam.ToString() + " from " + _SwitchPhases_Start.ToString(CultureInfo.InvariantCulture) + " to " + _SwitchPhases_End.ToString(CultureInfo.InvariantCulture), SolsaVelLog.TagList(new[] { LogTag.SummariesProcess }), "system");
                }
                catch
                {
                    _Logger.Report(LogType.Error, "Error switching phases between " + _SourceParam.ToString() + " to " + _DestParam.ToString() + " from " + _SwitchPhases_Start.ToString(CultureInfo.InvariantCulture) + " to " + _SwitchPhases_End.ToString(CultureInfo.InvariantCulture), SolsaVelLog.TagList(new[] { LogTag.SummariesProcess }), "system");
                }
                finally
                {
                    _SwitchPhases_IsSet = false;
                }
            }
        }
        #endregion SwitchPhases

        #region DeleteNullRows
        private void DoDeleteNullRows()
        {
            // Same one-shot pattern as phase switching: the stored table list goes to the data
            // layer as is, and the flag drops in finally even when the delete throws.
            if (_DeleteNullRows_IsSet)
            {
                try
                {
                    _DataCoordinatorCurrentStatus = DataCoordinatorStatus.DeleteNullRows;
                    _Logger.Report(LogType.Info, "Starting Deleting Null Rows ", SolsaVelLog.TagList(new[] { LogTag.SummariesProcess }), "system");
                    _DAL.DeleteNullRows(_DeleteNullRows_TableList);
                    _Logger.Report(LogType.Info, "Finished Deleting Null Rows ", SolsaVelLog.TagList(new[] { LogTag.SummariesProcess }), "system");
                }
                catch (Exception)
                {
                    // The caught exception is discarded, so only this fixed message reaches the
                    // log.
                    _Logger.Report(LogType.Error, "Error Deleting Null Rows from Database", SolsaVelLog.TagList(new[] { LogTag.SummariesProcess }), "system");
                }
                finally
                {
                    _DeleteNullRows_IsSet = false;
                }
            }
        }
        #endregion DeleteNullRows

        #region UpdateFactorValues

        private void DoUpdateFactorValues()
        {
            // Same one-shot pattern again; the flag is cleared whether the update succeeds or
            // throws.
            if (_UpdateFactorValues_IsSet)
            {
                try
                {
                    _DataCoordinatorCurrentStatus = DataCoordinatorStatus.UpdateFactorValues;
                    _Logger.Report(LogType.Info, "Starting updating Factor Values", SolsaVelLog.TagList(new[] { LogTag.SummariesProcess }), "system");
                    // Start, end and parameter are read from fields here, so they must already
                    // hold the wanted values when the flag is found set.
                    _DAL.Binaries.UpdateFactorValues(_UpdateFactorValues_Start, _UpdateFactorValues_End, _UpdateFactorValuesParam);
                    _Logger.Report(LogType.Info, "Finished updating Factor Values", SolsaVelLog.TagList(new[] { LogTag.SummariesProcess }), "system");
                }
                catch (Exception)
                {
                    _Logger.Report(LogType.Error, "Error updating Factor Values", SolsaVelLog.TagList(new[] { LogTag.SummariesProcess }), "system");
                }
                finally
                {
                    _UpdateFactorValues_IsSet = false;
                }
            }
        }

        #endregion UpdateFactorValues

        private void DoCalculateSummaries()
        {
            // The insert check gates everything: a database error or low disk space records
            // _LastError and stops, and only NoProblemo goes on to the size, age and recalc steps.
            CanInsertStatus canInsertStatus = _DAL.CheckCanInsert();
            switch (canInsertStatus)
            {
                case CanInsertStatus.ErrorCheckingCanInsert:
                    _LastError = LastError.DatabaseError;
                    _Logger.Report(LogType.Error, "Can't process summaries as there is a database error", SolsaVelLog.TagList(new[] { LogTag.SummariesProcess, LogTag.Database }), "system");
                    return;

                case CanInsertStatus.NotEnoughDiskSpace:
                    _LastError = LastError.NotEnoughDatabseFreeDiskSpace;
                    _Logger.Report(LogType.Warning, "Can't process summaries as there is not enouch free database disk space", SolsaVelLog.TagList(new[] { LogTag.SummariesProcess, LogTag.Database }), "system");
                    return;

                // Although default sits before the NoProblemo case, C# matches case labels
                // regardless of order, so this throw only catches statuses not listed here.
                default:
                    throw new NotSupportedException();

                case CanInsertStatus.NoProblemo:
                    #region Can insert? is there enouch free space?
                    // The size limit is checked before the age limit; whichever trips first sets
                    // Databasefull and returns, so no summaries are calculated in this call even
                    // when truncation is requested.
                    if (LimitDataSizeInDatabase && _DAL.DataSizeInDatabase > MaxDataSizeInDatabase)
                    {
                        if (IsTruncateDataAutomatically)
                        {
                            // DeleteData is requested before TruncateData; the summary work itself
                            // waits for a later call.
                            this.Run(DataCoordinatorOperation.DeleteData);
                            this.Run(DataCoordinatorOperation.TruncateData);
                        }
                        else
                        {
                            _Logger.Report(LogType.Warning, "Can't process summaries as there is not enouch free database space (Size)", SolsaVelLog.TagList(new[] { LogTag.SummariesProcess, LogTag.Database }), "system");
                        }

                        _LastError = LastError.Databasefull;
                        return;
                    }
                    else if (LimitDataTimeInDatabase && _DAL.DataTimeInDatabase > MaxDataTimeInDatabase + DATA_TIME_THRESHOLD_TO_TRUNCATE)
                    {                        
                        // The age check allows DATA_TIME_THRESHOLD_TO_TRUNCATE beyond
                        // MaxDataTimeInDatabase before reacting, so data only slightly past the
                        // maximum does not block summaries.
                        if (IsTruncateDataAutomatically)
                        {
                            this.Run(DataCoordinatorOperation.DeleteData);
                            this.Run(DataCoordinatorOperation.TruncateData);
                        }
                        else
                        {
                            _Logger.Report(LogType.Warning, "Can't process summaries as there is not enouch free database space (Time)", SolsaVelLog.TagList(new[] { LogTag.SummariesProcess, LogTag.Database }), "system");
                        }

                        _LastError = LastError.Databasefull;
                        return;
                    }
                    #endregion

                    try
                    {
                        _DataCoordinatorCurrentStatus = DataCoordinatorStatus.RecalcSummaries_CheckingNextRecordToRecalc;
                        List<RecalcRecord> lstRecalcRecords;
                        // Fetches up to NUMBER_OF_RECORDS_TO_RECALC_AT_ONCE pending records; a
                        // false result or an empty list both end the call in the else branch
                        // without calling Run again.
                        if (_DAL.Summaries.GetNextRecalc(RecalcDirection.Ascending, NUMBER_OF_RECORDS_TO_RECALC_AT_ONCE, out lstRecalcRecords) && lstRecalcRecords.Count > 0)
                        {
                            // Only the first record's resolution is checked, so every record in
                            // the batch is handled as that resolution.
                            switch (lstRecalcRecords[0].Resolution)
                            {
                                case SummaryResolution.Binary:
                                    // Binary work goes record by record, recompressing each
                                    // record's own StartTime to EndTime range.
                                    foreach (RecalcRecord recalcRecord in lstRecalcRecords)
                                    {
                                        DoRecompressBinaries(recalcRecord.StartTime, recalcRecord.EndTime);
                                    }

                                    break;

                                case SummaryResolution.Summary1:
                                    // Summary1 is the only resolution that receives the whole
                                    // batch in one call.
                                    DoCalculateSummaries1(lstRecalcRecords);
                                    break;

                                case SummaryResolution.Summary2:
                                case SummaryResolution.Summary3:
                                    // For Summary2 and Summary3, only the first record's range and
                                    // resolution are used and null is passed as the third
                                    // argument; the rest of the batch is not touched in this call.
                                    RecalcRecord firstRecalcRecord = lstRecalcRecords[0];
                                    DoCalculateSummaries23(firstRecalcRecord.StartTime, firstRecalcRecord.EndTime, null, firstRecalcRecord.Resolution);
                                    break;
                                default:
                                    // An unsupported resolution is logged at Info level and
                                    // returns, so Run is not called for it.
                                    _Logger.Report(LogType.Info, "Resultion " + lstRecalcRecords[0].Resolution + " not supported", SolsaVelLog.TagList(new[] { LogTag.SummariesProcess, LogTag.Database }), "system");
                                    return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure anywhere in fetching or dispatching is logged with its
                        // exception and returns; Run below is reached only after a batch was
                        // dispatched without throwing.
                        _Logger.Report(LogType.Error, "Error while processing summaries", SolsaVelLog.TagList(new[] { LogTag.SummariesProcess, LogTag.Database }), e, "system");
                        return;
                    }                    

                    // Clear the status before finishing
                    Run(DataCoordinatorOperation.CalculateSummaries);
                    break;
            }
        }
    }
}

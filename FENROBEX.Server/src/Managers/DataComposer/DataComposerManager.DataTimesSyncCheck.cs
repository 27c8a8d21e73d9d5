/*
 * Checks whether the data times stored for a component line up with the time grid expected for its
 * configured sampling rate over a requested window. The sampling rate setting picks both a sync
 * interval and a branch. The request window is first shifted into local millisecond bounds, and
 * those bounds drive the query of stored times. For the 5-second cycle types, the stored times are
 * compared against a one-minute final time grid. The result is two parallel lists: a flag and a
 * message for each grid time.
 */
using Common.Logging;
using Npgsql;
using FENROBEX.Data;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Data.Synchronize;
using FENROBEX.Data.Tasks;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.DataComposer.ParametersComposer;
using FENROBEX.Server.Managers.DataComposer.RequestProgress;
using FENROBEX.Service;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using FENROBEX.Data.RecordsContainer.Records;
using System.ServiceProcess;
using FENROBEX.Server.MathProcessor.Data;
using Polly;
using Polly.Timeout;
using MathNet.Numerics.Interpolation;
using FENROBEX.Security;
using FENROBEX.PQZIP;
using FENROBEX.Data.Events;
using System.Threading.Tasks;
using FENROBEX.Data.RecordsContainer;
using System.Security.Cryptography;

namespace FENROBEX.Server.Managers.DataComposer
{
    public partial class DataComposerManager : FENROBEXService
    {
        /// <summary>
        /// Returns (flags, messages), index-aligned per final grid time; both lists stay empty when
        /// no SamplingRate value is configured or the calculation type matches neither branch.
        /// </summary>
        private async Task<Tuple<List<bool>, List<string>>> CheckDataTimesSync(FENROBEXLocalComponent localComp, 
        ConfigurationParameterAndValueContainer container, long startTime, long endTime)
        {
            List<string> validationErrors = new List<string>();
            List<bool> responseValidationErrors = new List<bool>();
            string stringCalcType;
            // Without a SamplingRate value nothing is queried and the two empty lists are
            // returned.
            if (container.TryGetConfigurationValue<string>(StandardConfigurationEnum.SamplingRate, out stringCalcType))
            {
                CalculationBase calcType;
                // The parse result is not checked, so on failure calcType holds the enum's default
                // value, which then drives GetSync and the branch choice below.
                Enum.TryParse(stringCalcType, out calcType);
                SyncInterval syncInterval = GetEqualSyncAndCalcBase.GetSync(calcType);

                long responseShiftQueryByMillisecond, requestStartLocalTimeMilliseconds, requestEndLocalTimeMilliseconds, responseShiftForAggregationFunctions;
                long doPostponeAggregationFunctions;
                // Produces local start and end milliseconds plus a response shift, which are
                // passed to the time-list query in each branch.
                DataComposerManager.InitShiftTimeOfRequest(localComp, startTime, endTime, true, out responseShiftQueryByMillisecond,
                                                              out requestStartLocalTimeMilliseconds, out requestEndLocalTimeMilliseconds,
                                                              out responseShiftForAggregationFunctions, out doPostponeAggregationFunctions);

                // Only these four 5-second, points-per-sine-wave types get the one-minute grid
                // comparison.
                if(calcType == CalculationBase.Sec5_50pointsPerSinWave || 
                   calcType == CalculationBase.Sec5_60pointsPerSinWave ||
                   calcType == CalculationBase.Sec5_64pointsPerSinWave ||
                   calcType == CalculationBase.Sec5_80pointsPerSinWave) 
                {
                    var tTimesAndReturnedTimesList = await InitCycleTypeTimeList(localComp, requestStartLocalTimeMilliseconds, requestEndLocalTimeMilliseconds, 0,
                                                            syncInterval, false, true, responseShiftQueryByMillisecond);

                    PQZTimeSpan step = PQZTimeSpan.FromMinutes(1);
                    // The grid is built from the original startTime and endTime, not the shifted
                    // local bounds, with a one-minute step.
                    List<long> tFinalTimes = SynchronizeUtils.BuildFinalTimeListForISX(startTime, endTime, step, out var tTimes, out var timeShiftRelevantToRequest);
                    
                    // Pre-fills one false flag and an "OK" message per grid time, so the check can
                    // update entries by index through ref.
                    for (int i = 0; i < tFinalTimes.Count; i++)
                    {
                        responseValidationErrors.Add(false);
                        validationErrors.Add("OK");
                    }
                    
                    SynchronizeUtils.CheckSyncForDebugDataTimesFor1MinSummariesCaluclations(tTimesAndReturnedTimesList.Item1,
                        tTimesAndReturnedTimesList.Item2,
                        step,
                        tFinalTimes,
                        tTimes, 
                        calcType,
                        ref responseValidationErrors, 
                        ref validationErrors);
                }
                else if (calcType == CalculationBase.CyclicRms3SIn12Cycles) 
                {
                    // Overrides the interval from GetSync with a fixed 12-cycle interval for this
                    // type before querying times.
                    syncInterval = new SyncInterval(IntervalSynchronized.Cycl12_864_768_1024);
                    var tTimesAndTimesListForReturning = await InitCycleTypeTimeList(localComp, requestStartLocalTimeMilliseconds, requestEndLocalTimeMilliseconds, 0,
                                                            syncInterval, false, true, responseShiftQueryByMillisecond);                 
                }
            }
            // Flags come first in the tuple, then messages, matching by index.
            return new Tuple<List<bool>, List<string>>(responseValidationErrors, validationErrors);
        }
    }
}

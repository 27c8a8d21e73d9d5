/*
 * Builds every graph and statistics table for a graph request from binary records and adds them to
 * _Response. The requested codes are filtered and turned into flags that decide which binary
 * parameters to fetch. When averaged voltage/current codes are present, the time window is widened
 * so they get data before and after the request range. The window is split into blocks, each
 * fetched from the DAL together with a nominal record. Each record is uncompressed, checked for
 * duplicates and passed to the math processor; the computed signals, plus IO and user-value
 * channels read straight from the record, are retimed onto the linear time vector and merged into
 * one GraphBuilder across all records and blocks. Codes that never got data are filled with NaN,
 * averages are finalized, cycle-based graphs are resampled when needed, and everything is written
 * to _Response.
 */
#region Using directives

using FENROBEX.Logger;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.MathTools;
using FENROBEX.Node.MathTools.CycleByCycle;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FENROBEX.Node.DAL.Request;
using FENROBEX.DAL.Request;

#endregion //Using directives

namespace FENROBEX.Node.DataComposers.GraphComposer
{
    public sealed partial class GraphComposerHandler
    {
        #region Private Methods

        /// <summary>
        /// Runs the whole binary graph composition in one pass and returns nothing; all output goes
        /// to _Response through AddGraph. It reads _GraphCodeCollection, _Request, _DAL,
        /// _Interpolator and _NewMathProcessor, and its retiming and resampling steps read
        /// _LinearStartTime, _LinearEndTime and _LinearTimeSamples. Math processor failures are
        /// logged and rethrown as InvalidOperationException. An unsupported attribute, average
        /// type, IO type, computation type or nominal frequency in the paths that need them throws
        /// NotSupportedException, which stops the whole request.
        /// </summary>
        private void ComposeParameterGraphsBinary()
        {
            // Local alias for the requested codes. Every later set of voltage/current, IO and
            // user-value codes is taken from this collection through GetCodes.
            FENROBEX.Server.Common.Data.Codes.ParameterCodeCollection graphCodes = _GraphCodeCollection;
            // With no requested codes the method returns before any DAL request, math processor
            // call or response change, so _Response gets no graphs from this path.
            if (graphCodes.Count == 0)
            {
                return;
            }

            #region Filter Graph Codes

            // Only voltage/current codes go through the math processor. The RemoveWhere calls
            // below edit this set in place before anything iterates it, so every later loop sees
            // only the codes that survive.
            HashSet<VoltageCurrentCode> volCurCodes
                = graphCodes.GetCodes<VoltageCurrentCode>();

            #region Filter Aggregation

            // Codes with Sum or TenMinutes aggregation are dropped. They never enter
            // newBinaryCodes, so they also get no NaN-filled graph at the end; they are simply
            // absent from the response.
            volCurCodes.RemoveWhere(p => p.AggregationType == CodesAggregationType.Sum);
            volCurCodes.RemoveWhere(p => p.AggregationType == CodesAggregationType.TenMinutes);

            #endregion //Filter Aggregation

            #region Filter Channel Transfers

            // AverageRMSChannelTransfers and BatteryOfCapacitors groups are removed the same way
            // and are likewise left out of the NaN fill.
            volCurCodes.RemoveWhere(p => p.Group == CodesGroup.AverageRMSChannelTransfers);
            volCurCodes.RemoveWhere(p => p.Group == CodesGroup.BatteryOfCapacitors);

            #endregion //Filter Channel Transfers

            #region Filter Data Existence

            // The removal is by runtime type: any DataExistenceCode instance goes, whatever its
            // group or aggregation.
            volCurCodes.RemoveWhere(p => p is DataExistenceCode);

            #endregion //DataExistenceCode

            #region Filter \ Split Codes

            // IO and user-value codes are not filtered and never go through the math processor.
            // They are read directly from each binary record's signals in the per-record loop.
            HashSet<IOCode> ioCodes = graphCodes.GetCodes<IOCode>();
            HashSet<UserValueCode> userValCodes = graphCodes.GetCodes<UserValueCode>();

            // newBinaryCodes is the working set sent to the math processor, holding wave codes
            // replaced by peak codes when that conversion is on. waveAsPeakCode collects every
            // code that produced a computed signal in any record. statCode keeps the statistics
            // codes, which are taken out of newBinaryCodes and put back on every graphed record.
            HashSet<ParameterCode> newBinaryCodes = new HashSet<ParameterCode>();
            HashSet<ParameterCode> waveAsPeakCode = new HashSet<ParameterCode>();
            HashSet<ParameterCode> statCode = new HashSet<ParameterCode>();

            // IO and user-value codes that found their signal in at least one record are collected
            // here. They are subtracted from ioCodes and userValCodes before the NaN fill, so only
            // codes that never had data get NaN graphs.
            HashSet<IOCode> ioCodesToRemove = new HashSet<IOCode>();
            HashSet<UserValueCode> userValCodesToRemove = new HashSet<UserValueCode>();

            #endregion //Filter \ Split Codes

            #endregion //Filter Graph Codes


            //this code here optimizes the request so that only required parameter
            //are requested from the MathProccessor from the FileReader
            int nOfGraphPoints = _Request.NumberOfPoints;
            // The duration and the point count together give the cycles-per-point ratio. That
            // ratio drives three choices below: the wave-to-peak conversion, the graph-curving
            // choice and the per-cycle wave sample count.
            TimeSpan requestDuration = _Request.Duration;

            // First figure out the required extra parameter needed for the requested parameter
            // For example if wave is require the voltage rms fundamental is needed if not
            // requested, to Normalized
            bool isOneAvgVolCurCode = false;
            // These flags are set in the loop that runs after the IO flags are built. They decide
            // how far dalEndTime is pushed past the request end.
            bool isOne10MinParticipating = false;
            bool isOne3SecParticipating = false;

            // Stays true only when no requested voltage/current code is RMS, Unb or Polyphase, and
            // none is in the Flicker group or has the Flicker computation type. While it is true,
            // each record is trimmed to the exact request window and no record is treated as
            // lead-in.
            bool dontIgnoreNomial = true;

            // Fill GraphsBuilder With Statistics
            Dictionary<StatisticsCode, StatisticData> outputOfStatistics = new Dictionary<StatisticsCode, StatisticData>();


            // Sum of Duration over every record read from the DAL in all blocks, including lead-in
            // and padding records. It is used at the end for the coverage percentage on statistics
            // graphs.
            double existingDurationInSeconds = 0;



            // Must run before the block loop: every DataOfDifferentTimeVector call and the
            // round-table resampling use _LinearStartTime, _LinearEndTime or _LinearTimeSamples.
            ComposeLinearTime();



            // When true, each Wave code is replaced by its peak conversion. The graph is then
            // drawn from per-cycle MaxVectorFloat and MinVectorFloat instead of full waveform
            // samples.
            bool converseWaveToPeak = false;

            // Setting _IgnoreWaveAsPeakOptimization keeps full waves however many cycles fall on
            // one graph point.
            if (_IgnoreWaveAsPeakOptimization == false)
            {
                // The duration in milliseconds is divided by 1000/75 ms, so one second counts as
                // 75 waves. A 60 s request over 1000 points gives 4500 waves and 4.5 cycles per
                // point, which is compared with
                // THRESHOLD_FOR_WAVE_AS_PEAK_OPTIMIZATION_CYCLE_PER_POINT. The division is in
                // double, so zero points gives infinity rather than an exception.
                double wavesInRequest = (requestDuration.TotalMilliseconds / (1000 / 75.0));
                double cyclePerPoint = wavesInRequest / nOfGraphPoints;
                if (cyclePerPoint > THRESHOLD_FOR_WAVE_AS_PEAK_OPTIMIZATION_CYCLE_PER_POINT)
                {
                    converseWaveToPeak = true;
                }
            }


            // Every surviving voltage/current code enters newBinaryCodes exactly once, either
            // unchanged or as its peak conversion. From here on, the converted code is the one
            // that is computed, marked as having data and, if it never gets any, filled with NaN.
            foreach (VoltageCurrentCode volCurPara in volCurCodes)
            {
                if (converseWaveToPeak && volCurPara.ComputationType == CodesComputationType.Wave)
                {
                    VoltageCurrentCode convertedWaveToPeak = ConvertWaveCodeToPeakCode(volCurPara);
                    newBinaryCodes.Add(convertedWaveToPeak);
                }
                else
                {
                    newBinaryCodes.Add(volCurPara);
                }

                // Statistics codes stay in newBinaryCodes so the first record computes them, and
                // are also remembered in statCode. Each graphed record removes them from
                // newBinaryCodes before copying graphs, and the statistics pass puts them back.
                if (volCurPara is StatisticsCode)
                {
                    statCode.Add(volCurPara);
                }
            }



            // Ends up true only when the request's SuppressCycleBasedGraphCurving is false and
            // cycles per point fall below THRESHOLD_FOR_CURVED_GRAPH_CYCLE_PER_POINT. When true,
            // RMSAvg and CP95 codes are appended raw instead of retimed, then resampled in the
            // round-table step at the end.
            bool suppresCycleBasedGrapthCurving = false;

            if (_Request.SuppressCycleBasedGraphCurving == false)
            {
                // Same ratio as for the wave-to-peak choice. For example, a 2 s request over 1000
                // points gives 150 waves and 0.15 cycles per point.
                double wavesInRequest = (requestDuration.TotalMilliseconds / (1000 / 75.0));
                double cyclePerPoint = wavesInRequest / nOfGraphPoints;
                if (cyclePerPoint < THRESHOLD_FOR_CURVED_GRAPH_CYCLE_PER_POINT)
                {
                    suppresCycleBasedGrapthCurving = true;
                }
            }
            // A request that sets SuppressCycleBasedGraphCurving always leaves the local flag
            // false, whatever the ratio.
            if (_Request.SuppressCycleBasedGraphCurving == true)
            {
                suppresCycleBasedGrapthCurving = false;
            }


            // Default per-cycle sample count. It stays 1024 only when waves are converted to peak;
            // otherwise it is recomputed and clamped below. With conversion on, this value is
            // never sent to the math processor.
            int numberOfWaveSamples = 1024;


            if (converseWaveToPeak == false)
            {
                // lets try to optimize the number of wave samples needed for the current request
                // the optimization only applies when the wave is not converted to peak.
                // as an optimization we try to compute the number of wave samples needed for each wave
                // this is computed by finding how many samples per wave needed and then 
                // multipling by the approch

                //step 1: find how many waves will be used for this request

                double wavesInRequest = (requestDuration.TotalMilliseconds / (1000 / 75.0));

                //step 2: get the number of samples per wave

                double samplesPerWaveFloat = (double)nOfGraphPoints / wavesInRequest;


                //step 3: get the approx to the optimization
                numberOfWaveSamples =
                     (int)Math.Pow(
                         2,
                         Math.Ceiling((Math.Log((samplesPerWaveFloat * GraphComposerHandler.THRESHOLD_FOR_WAVE_AS_PEAK_OPTIMIZATION_CYCLE_PER_POINT), 2))));


                // The result is clamped to the per-cycle range. For example, if samples per wave
                // times the threshold is 40, log2 gives about 5.32, the ceiling is 6 and the count
                // is 64. That count is then raised to MINIMUM_SAMPELS_FOR_WAVE_PER_CYCLE or
                // lowered to MAXIMUM_SAMPELS_FOR_WAVE_PER_CYCLE if it falls outside them.
                if (numberOfWaveSamples < GraphComposerHandler.MINIMUM_SAMPELS_FOR_WAVE_PER_CYCLE)
                {
                    numberOfWaveSamples = GraphComposerHandler.MINIMUM_SAMPELS_FOR_WAVE_PER_CYCLE;
                }

                if (numberOfWaveSamples > GraphComposerHandler.MAXIMUM_SAMPELS_FOR_WAVE_PER_CYCLE)
                {
                    numberOfWaveSamples = GraphComposerHandler.MAXIMUM_SAMPELS_FOR_WAVE_PER_CYCLE;
                }

            }


            // Flags for the binary parameters to fetch. In the first array, slot 0 is Frequency, 1
            // ActivePower, 2 ReactivePower and 3 ApperantPower. In the second array, slot 0 is
            // Sample and slots 1 to 4 are IODigital1 to IODigital4, as mapped when each
            // BinaryRequest is built.
            bool[] binaryVoltageCurrentCodesToPreform = new bool[4];
            bool[] binaryIOCodesToPreform = new bool[5];


            // Holds the distinct BinaryBasedBasicCodes of all voltage/current codes. Because it is
            // a set, each basic type is mapped to flags once however many codes share it.
            HashSet<BinaryBasedBasicCodesType> currentBasicCodes
                 = new HashSet<BinaryBasedBasicCodesType>();

            foreach (VoltageCurrentCode volPara in volCurCodes)
            {
                currentBasicCodes.Add(volPara.BinaryBasedBasicCodes);

                // Three- and four-analog-input indication codes also need Ap and Aq, so slots 1
                // and 2 of the voltage/current flags are set for them whatever their own basic
                // type.
                if (volPara.Group == CodesGroup.ThreeAnalogInputIndication ||
                    volPara.Group == CodesGroup.FourAnalogInputIndication)
                {
                    currentBasicCodes.Add(BinaryBasedBasicCodesType.Ap);
                    currentBasicCodes.Add(BinaryBasedBasicCodesType.Aq);
                }
            }

            // Each basic type turns on one or more slots. For example, Pq sets slots 1 and 2 so
            // ActivePower and ReactivePower are fetched, and AsApPhase sets slots 3 and 1 in both
            // arrays. Basic types not listed set nothing. The IO array is filled only from
            // voltage/current codes here, never from IO codes.
            foreach (BinaryBasedBasicCodesType code in currentBasicCodes)
            {
                switch (code)
                {
                    case BinaryBasedBasicCodesType.Ap: binaryVoltageCurrentCodesToPreform[1] = true; break;
                    case BinaryBasedBasicCodesType.Aq: binaryVoltageCurrentCodesToPreform[2] = true; break;
                    case BinaryBasedBasicCodesType.As: binaryVoltageCurrentCodesToPreform[3] = true; break;
                    case BinaryBasedBasicCodesType.Freq: binaryVoltageCurrentCodesToPreform[0] = true; break;
                    case BinaryBasedBasicCodesType.Pq: binaryVoltageCurrentCodesToPreform[1] = true; binaryVoltageCurrentCodesToPreform[2] = true; break;
                    case BinaryBasedBasicCodesType.Qs: binaryVoltageCurrentCodesToPreform[2] = true; binaryVoltageCurrentCodesToPreform[3] = true; break;
                    case BinaryBasedBasicCodesType.Sp: binaryVoltageCurrentCodesToPreform[3] = true; binaryVoltageCurrentCodesToPreform[1] = true; break;
                    case BinaryBasedBasicCodesType.Wave: binaryVoltageCurrentCodesToPreform[1] = true; binaryVoltageCurrentCodesToPreform[2] = true; binaryVoltageCurrentCodesToPreform[3] = true; break;
                    case BinaryBasedBasicCodesType.PP: binaryIOCodesToPreform[1] = true; break;
                    case BinaryBasedBasicCodesType.PQ: binaryIOCodesToPreform[2] = true; break;
                    case BinaryBasedBasicCodesType.PS: binaryIOCodesToPreform[3] = true; break;
                    case BinaryBasedBasicCodesType.FlickerWave: binaryIOCodesToPreform[0] = true; break;
                    case BinaryBasedBasicCodesType.Volume: binaryIOCodesToPreform[4] = true; break;
                    case BinaryBasedBasicCodesType.Q: binaryIOCodesToPreform[1] = true; binaryIOCodesToPreform[2] = true; break;
                    case BinaryBasedBasicCodesType.S: binaryIOCodesToPreform[2] = true; binaryIOCodesToPreform[3] = true; break;
                    case BinaryBasedBasicCodesType.P: binaryIOCodesToPreform[3] = true; binaryIOCodesToPreform[1] = true; break;
                    case BinaryBasedBasicCodesType.SPQ: binaryIOCodesToPreform[1] = true; binaryIOCodesToPreform[2] = true; binaryIOCodesToPreform[3] = true; break;
                    case BinaryBasedBasicCodesType.ApPhase: binaryVoltageCurrentCodesToPreform[1] = true; binaryIOCodesToPreform[1] = true; break;
                    case BinaryBasedBasicCodesType.AqPhase: binaryVoltageCurrentCodesToPreform[2] = true; binaryIOCodesToPreform[2] = true; break;
                    case BinaryBasedBasicCodesType.AsPhase: binaryVoltageCurrentCodesToPreform[3] = true; binaryIOCodesToPreform[3] = true; break;
                    case BinaryBasedBasicCodesType.AphaseQs: binaryVoltageCurrentCodesToPreform[1] = true; binaryVoltageCurrentCodesToPreform[2] = true; binaryIOCodesToPreform[1] = true; binaryIOCodesToPreform[2] = true; break;
                    case BinaryBasedBasicCodesType.AqAsPhase: binaryVoltageCurrentCodesToPreform[2] = true; binaryVoltageCurrentCodesToPreform[3] = true; binaryIOCodesToPreform[2] = true; binaryIOCodesToPreform[3] = true; break;
                    case BinaryBasedBasicCodesType.AsApPhase: binaryVoltageCurrentCodesToPreform[3] = true; binaryVoltageCurrentCodesToPreform[1] = true; binaryIOCodesToPreform[3] = true; binaryIOCodesToPreform[1] = true; break;
                    case BinaryBasedBasicCodesType.AaqAsPhase: binaryVoltageCurrentCodesToPreform[1] = true; binaryVoltageCurrentCodesToPreform[2] = true; binaryVoltageCurrentCodesToPreform[3] = true; binaryIOCodesToPreform[1] = true; binaryIOCodesToPreform[2] = true; binaryIOCodesToPreform[3] = true; break;
                    case BinaryBasedBasicCodesType.Frequency: binaryVoltageCurrentCodesToPreform[0] = true; binaryIOCodesToPreform[0] = true; break;
                }
            }


            // One flag per IO-based parameter. Each flag that is set adds one more BinaryParameter
            // to every block request.
            bool isDemandIntervalInRequest
                = false;

            bool isSubIntervalInRequest
                = false;

            bool isPQPmLimitingValueInRequest
                = false;




            bool isFlickerFilerInRequest
                = false;

            bool isFlickerShortInRequest
                = false;

            bool isFlickerLongInRequest
               = false;


            // The set is reused for the IO codes' basic types. It must be cleared first, or the
            // voltage/current types would be checked again against the IO switch.
            currentBasicCodes.Clear();

            foreach (IOCode IOCode in ioCodes)
            {
                currentBasicCodes.Add(IOCode.BinaryBasedBasicCodes);
            }

            // Maps IO basic types to the flags above: DemandIntervalEnergyIndication leads to
            // SlidingWindowCounter, SubInterval to SlidingSubWindowCounter,
            // PQPMLimitingValueIndication to PqPmOperatingMode, and the three flicker codes to
            // their flicker records. Other types request nothing extra.
            foreach (BinaryBasedBasicCodesType code in currentBasicCodes)
            {
                switch (code)
                {
                    case BinaryBasedBasicCodesType.DemandIntervalEnergyIndication:
                        isDemandIntervalInRequest = true;
                        break;
                    case BinaryBasedBasicCodesType.SubInterval:
                        isSubIntervalInRequest = true;
                        break;
                    case BinaryBasedBasicCodesType.PQPMLimitingValueIndication:
                        isPQPmLimitingValueInRequest = true;
                        break;
                    case BinaryBasedBasicCodesType.FlickerFilterCode:
                        isFlickerFilerInRequest = true;
                        break;
                    case BinaryBasedBasicCodesType.FlickerShortCode:
                        isFlickerShortInRequest = true;
                        break;
                    case BinaryBasedBasicCodesType.FlickerLongCode:
                        isFlickerLongInRequest = true;
                        break;
                }
            }




            //End Optimization


            foreach (VoltageCurrentCode graphCode in volCurCodes)
            {
                // RMS, Unb and Polyphase codes widen the DAL window and switch off trimming, so
                // records before the request start can serve as lead-in for them.
                if (graphCode.ComputationType == CodesComputationType.RMS ||
                        graphCode.ComputationType == CodesComputationType.Unb ||
                        graphCode.ComputationType == CodesComputationType.Polyphase)
                {
                    isOneAvgVolCurCode = true;
                    dontIgnoreNomial = false;

                    if (graphCode.AggregationType == CodesAggregationType.TenMinutes)
                    {
                        isOne10MinParticipating = true;
                    }
                    else if (graphCode.AggregationType == CodesAggregationType.ThreeSeconds)
                    {
                        // A three-second aggregation among these codes extends the fetch end by 3
                        // s instead of the default 300 ms.
                        isOne3SecParticipating = true;
                    }
                }
                else if (
                    (graphCode.Group == CodesGroup.Flicker) ||
                    (graphCode.ComputationType == CodesComputationType.Flicker))
                {
                    // Flicker codes also switch off trimming. They do not widen the window,
                    // because they leave isOneAvgVolCurCode unchanged.
                    dontIgnoreNomial = false;
                }
            }//end select all needed nominal values

            // Without averaged codes, the DAL window equals the request window and
            // originalStartTime equals the request start.
            DateTime dalStartTime = _Request.StartTime;
            DateTime dalEndTime = _Request.EndTime;
            DateTime originalStartTime = _Request.StartTime;

            if (isOneAvgVolCurCode)
            {
                // The start is moved by GetNeededStartTimeForSynchronazation and the end is
                // padded, so averaged values near the window edges have data around them. Records
                // ending before originalStartTime are only fed to the math processor; their graphs
                // are not copied.
                dalStartTime = GetNeededStartTimeForSynchronazation(_Request.StartTime);
                if (isOne10MinParticipating)
                {
                    dalEndTime = GetNeededEndTimeFor10MinAggregation(_Request.EndTime);
                }
                else if (isOne3SecParticipating)
                {
                    dalEndTime = _Request.EndTime + TimeSpan.FromSeconds(3);
                }
                else
                {
                    dalEndTime = _Request.EndTime + TimeSpan.FromMilliseconds(300);
                }

                // Lead-in boundary, 300 ms before the request start. For a request start T, a
                // record ending at T minus 0.5 s is lead-in only, while one ending at T plus 0.1 s
                // is graphed.
                originalStartTime = _Request.StartTime - TimeSpan.FromMilliseconds(300);
            }



            // Fetched once and passed to every MathProcessorDataObject in every block.
            StatisticsSteps statSteps = _DAL.GetStatisticsSteps();



            #region Optimaization For Binary Retrieve

            List<DateTime> startTimes = null;
            List<DateTime> endTimes = null;


            // Splits the widened window into parallel lists of block start and end times. The
            // block loop indexes both lists with the same i, so they must have equal length.
            GetBinaryTimeSplit(dalStartTime, dalEndTime, out startTimes, out endTimes);


            // One builder gathers every graph across all blocks and records. Each step fetches the
            // existing vector, merges new data into it and sets it back.
            GraphBuilder GraphsBuilder = new GraphBuilder();


            // Holds the last NominalRecord received in any block. It drives the 50/60 choice in
            // the current and later blocks and is attached to every output graph, statistics
            // graphs included.
            FENROBEX.Server.Common.RequestResponse.Node.Graph.NominalRecord NominalValues = null;

            // Start ticks of the last processed record. It is shared across blocks so a record
            // delivered at the end of one block and again at the start of the next is skipped. It
            // starts at 0.
            long lastSampleInTicks = 0;

            for (int i = 0; i < startTimes.Count; i++)
            {



                // Nominals, network topology and factors are fetched with every block; tolerance
                // and multipliers are not.
                BinaryRequest binReq = new BinaryRequest();
                binReq.StartTime = startTimes[i];
                binReq.EndTime = endTimes[i];
                binReq.FetchNominal = true;
                binReq.FetchTolerance = false;
                binReq.FetchMultiplier = false;
                binReq.FetchNetworkTopology = true;
                binReq.FetchFactor = true;

                // Each set flag adds its parameter once. A block with no flags set still asks for
                // Time, which is always added at the end.
                if (binaryVoltageCurrentCodesToPreform[0] == true)
                {
                    binReq.AddParameter(BinaryParameter.Frequency);
                }

                if (binaryVoltageCurrentCodesToPreform[1] == true)
                {
                    binReq.AddParameter(BinaryParameter.ActivePower);
                }

                if (binaryVoltageCurrentCodesToPreform[2] == true)
                {
                    binReq.AddParameter(BinaryParameter.ReactivePower);
                }

                if (binaryVoltageCurrentCodesToPreform[3] == true)
                {
                    binReq.AddParameter(BinaryParameter.ApperantPower);
                }

                // FlickerLongRecord is added from the IO flag here, ahead of the IO digital
                // parameters. The filter and short flicker records follow further down.
                if (isFlickerLongInRequest == true)
                {
                    binReq.AddParameter(BinaryParameter.FlickerLongRecord);
                }

                if (binaryIOCodesToPreform[0] == true)
                {
                    binReq.AddParameter(BinaryParameter.Sample);
                }

                if (binaryIOCodesToPreform[1] == true)
                {
                    binReq.AddParameter(BinaryParameter.IODigital1);
                }

                if (binaryIOCodesToPreform[2] == true)
                {
                    binReq.AddParameter(BinaryParameter.IODigital2);
                }

                if (binaryIOCodesToPreform[3] == true)
                {
                    binReq.AddParameter(BinaryParameter.IODigital3);
                }

                if (binaryIOCodesToPreform[4] == true)
                {
                    binReq.AddParameter(BinaryParameter.IODigital4);
                }

                // RelayCycles is fetched whenever any user-value code exists, because every
                // user-value channel is read from that one signal.
                if (userValCodes.Count > 0)
                {
                    binReq.AddParameter(BinaryParameter.RelayCycles);
                }

                if (isDemandIntervalInRequest == true)
                {
                    binReq.AddParameter(BinaryParameter.SlidingWindowCounter);
                }

                if (isSubIntervalInRequest == true)
                {
                    binReq.AddParameter(BinaryParameter.SlidingSubWindowCounter);
                }

                if (isPQPmLimitingValueInRequest == true)
                {
                    binReq.AddParameter(BinaryParameter.PqPmOperatingMode);
                }

                if (isFlickerFilerInRequest == true)
                {
                    binReq.AddParameter(BinaryParameter.FlickerFilterRecord);
                }

                if (isFlickerShortInRequest == true)
                {
                    binReq.AddParameter(BinaryParameter.FlickerShortRecord);
                }

                // Time is always requested because its BinaryFrequencySignal provides the cycle
                // and wave timelines for the IO and user-value codes of each record.
                binReq.AddParameter(BinaryParameter.Time);

                NominalRequest nominalRequest = new NominalRequest();
                // Every block asks for all nominals at the widened end time, not at its own end.
                nominalRequest.Time = dalEndTime.Ticks;
                nominalRequest.AllNominals = true;

                DALRequestPackage dalPackage = new DALRequestPackage();
                dalPackage.AddRequest(binReq);
                dalPackage.AddRequest(nominalRequest);


                // One DAL round trip per block. The binary records and the nominal record come
                // back together in one package.
                FENROBEX.Server.Common.Data.Package dataPackage = _DAL.RequestData(dalPackage);

                // An empty package for a split block is skipped and the next block is read.
                // Codes never found in any block still get the no-data fill.
                if (dataPackage.Items.Count == 0)
                {
                    // no data for this block
                    continue;
                }


                // Items are sorted by type. If a package carries several NominalRecord items, the
                // last one wins.
                List<PQBinaryRecord> allBinaryRecordOfRequestedTimes = new List<PQBinaryRecord>();

                for (int j = 0; j < dataPackage.Items.Count; j++)
                {
                    if (dataPackage.Items[j] is PQBinaryRecord)
                    {
                        allBinaryRecordOfRequestedTimes.Add(dataPackage.Items[j] as PQBinaryRecord);
                    }

                    if (dataPackage.Items[j] is FENROBEX.Server.Common.RequestResponse.Node.Graph.NominalRecord)
                    {
                        NominalValues = dataPackage.Items[j] as FENROBEX.Server.Common.RequestResponse.Node.Graph.NominalRecord;
                    }//end if(dataPackage.Items[i] is DALRequest)
                }//end for each item in package

                #region For Each Record

                int currentRecordIndex = 0;
                bool thisBinaryIsBeforeTrueTime = false;

                // Extra amplitude codes computed alongside angle codes. The set is rebuilt for
                // each block because it depends on the nominal frequency seen so far.
                HashSet<ParameterCode> mathCodesFiltered = new HashSet<ParameterCode>();

                foreach (ParameterCode mathCode in newBinaryCodes)
                {
                    // Avg and MaxInCycle codes in analogue-input groups get an amplitude code
                    // computed next to them: NominalFrequency 50 uses multiplier 10 and 60 uses
                    // 12. Any other frequency skips the code here through continue. The same case
                    // throws NotSupportedException later if that code's graph is copied.
                    if (mathCode.ParameterAttribute == CodesAttribute.Avg ||
                        mathCode.ParameterAttribute == CodesAttribute.MaxInCycle)
                    {
                        if (mathCode.Group == CodesGroup.AnalogueInput ||
                            mathCode.Group == CodesGroup.ThreeAnalogInputIndication ||
                            mathCode.Group == CodesGroup.FourAnalogInputIndication)
                        {

                            int nominalMultipalier = 0;
                            if (NominalValues.NominalFrequency == 50)
                            {
                                nominalMultipalier = 10;
                            }
                            else if (NominalValues.NominalFrequency == 60)
                            {
                                nominalMultipalier = 12;
                            }
                            else
                            {
                                continue;
                            }

                            VoltageCurrentCode convertedCode = ConvertAngleCodeToAmplitudeCode(
                                    (VoltageCurrentCode)mathCode,
                                    nominalMultipalier); //ang v1 rms fund
                            mathCodesFiltered.Add(convertedCode);
                        }
                    }
                }//end ftor each span code




                // Times each math processor call. It is started and stopped around every call in
                // this block.
                Stopwatch waveTimer = new Stopwatch();

                // Records are handled in the order the DAL returned them. The duplicate check and
                // DoFlush on the last record depend on that order.
                while (currentRecordIndex < allBinaryRecordOfRequestedTimes.Count)
                {
                    MathProcessorDataObject mathObject = null;
                    MathProcessorDataObject mathObjectResults = null;

                    // True marks a lead-in record: it still goes through the math processor, but
                    // no graph, statistic, IO or user value is copied from it.
                    bool isPartOfBlockLinear = false;

                    List<long> startVectorOfBinary = null;
                    List<long> endVectorOfBinary = null;

                    bool isRecordAlreadyProcessed = false;


                    #region InitializeValues

                    PQBinaryRecord binaryData = allBinaryRecordOfRequestedTimes[currentRecordIndex];
                    // UnCompress must come before reading times, signals or harmonics from the
                    // record.
                    binaryData.UnCompress(true);

                    long binaryPacketStartTime = binaryData.StartTimeTicks;
                    long binaryPacketEndTime = binaryData.EndTimeTicks;

                    // The duration is added before the duplicate check, so a skipped repeat still
                    // counts toward the coverage percentage.
                    existingDurationInSeconds = existingDurationInSeconds + binaryData.Duration.TotalSeconds;


                    // Only back-to-back duplicates are caught: the start is compared with the
                    // previously processed record alone. For example, one record delivered at both
                    // edges of two blocks is processed once.
                    if (lastSampleInTicks == binaryPacketStartTime)
                    {
                        isRecordAlreadyProcessed = true;
                    }
                    else
                    {
                        lastSampleInTicks = binaryPacketStartTime;
                    }

                    if (isRecordAlreadyProcessed == true)
                    {
                        currentRecordIndex++;
                        continue;
                    }


                    //here we apply trimming when no nominal based parameter is calculated
                    if (dontIgnoreNomial == true)
                    {
                        // With no nominal-based codes, the record is cut to the exact request
                        // range, so no data outside it reaches the graphs.
                        binaryData = binaryData.TrimByTime(_Request.StartTime.Ticks, _Request.EndTime.Ticks);
                        isPartOfBlockLinear = false;
                    }
                    else if (isOneAvgVolCurCode == true)
                    {
                        // A record ending at or after originalStartTime is graphed; one ending
                        // earlier is lead-in only. Records of flicker-only requests skip both
                        // branches and are always graphed, untrimmed.
                        if (originalStartTime.Ticks <= binaryPacketEndTime || thisBinaryIsBeforeTrueTime == true)
                        {
                            isPartOfBlockLinear = false;
                        }
                        else
                        {
                            isPartOfBlockLinear = true;
                        }
                    }

                    #endregion //InitializeValues

                    // Per-record copy, so a record with high harmonics raises the sample count for
                    // itself only.
                    int localNumberOfWaveforms = numberOfWaveSamples;

                    #region Decide Number Of Harmonics for Unleveled Wave by comparing
                    // to max harmonic in the unleveled waves. in case we will calculate
                    // more harmonics then the current calculated above
                    // (if not at unleveling decision we don't need to worry)

                    if (converseWaveToPeak == false)
                    {
                        foreach (BinarySignal sig in binaryData.BinaryData.Values)
                        {

                            if (sig is BinaryCurrentVoltageSignal)
                            {
                                // If a signal's MaxHarmonic exceeds half the sample count, the
                                // count is raised. For example, with 64 samples and MaxHarmonic
                                // 50: 50 is more than 32, log2(50) is about 5.64, the ceiling is
                                // 6, and adding 1 gives 2^7 = 128. The count only ever grows here.
                                if (((BinaryCurrentVoltageSignal)sig).MaxHarmonic
                                    > localNumberOfWaveforms / 2)
                                {
                                    localNumberOfWaveforms =
                                        (int)Math.Pow(2,
                                                        Math.Ceiling(
                                                                Math.Log(((BinaryCurrentVoltageSignal)sig).MaxHarmonic, 2)
                                                            ) + 1);
                                }
                            }
                        }
                    }


                    // there can be a request with unleveled wave
                    // which is just being converted to peak slices
                    // in this case there is no need to compute the wave
                    // from this point onward, so we set it to the minimum.
                    if (localNumberOfWaveforms < MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE)
                    {
                        // The floor applies whether or not the count was raised by a harmonic.
                        localNumberOfWaveforms = MINIMUM_NUMBER_OF_SAMPLES_FOR_WAVE;
                    }

                    #endregion //Decide Number Of Harmonics for Unleveled Wave

                    #region Compute The Waves Using Math Proccessor

                    // With no codes for the math processor, mathObjectResults stays null. In that
                    // case statCode is empty too, since every statistics code is kept in
                    // newBinaryCodes, so nothing below reads the results.
                    if (newBinaryCodes.Count > 0)
                    {



                        try
                        {

                            // The processor is initialized before each record's Write and Read.
                            InitializeMathProcessor();
                            waveTimer.Start();


                            // A fresh set joins the requested codes with this block's amplitude
                            // codes, so newBinaryCodes itself is left unchanged.
                            HashSet<ParameterCode> codesToCompute = new HashSet<ParameterCode>(newBinaryCodes);
                            codesToCompute.UnionWith(mathCodesFiltered);



                            mathObject =
                                new MathProcessorDataObject(
                                    codesToCompute,
                                    binaryData,
                                    isPartOfBlockLinear,
                                    true,
                                    statSteps);

                            // DoFlush is set only on the last record of each block; earlier
                            // records leave it at its default.
                            if (currentRecordIndex
                                ==
                                allBinaryRecordOfRequestedTimes.Count - 1)
                            {
                                mathObject.DoFlush = true;
                            }

                            // The per-cycle count is sent only when full waves are kept; with
                            // conversion on, the object keeps its default.
                            if (converseWaveToPeak == false)
                            {
                                mathObject.NumberOfSamplesForWavePerCycle = localNumberOfWaveforms;
                            }


                            mathObject.NumberOfSamplesForStatisticsWaveform = DEFAULT_NUMBER_OF_SAMPLES_FOR_STATISTICWAVE;



                            _NewMathProcessor.Write(mathObject);
                            // Write is followed by Read(true) for the same record. The returned
                            // object is what every copy step below queries.
                            mathObjectResults = _NewMathProcessor.Read(true);

                        }
                        catch (Exception ex)
                        {
                            // Any failure is logged with the requesting user's name and rethrown.
                            // One bad record therefore ends the whole composition, and no response
                            // graphs are added.
                            string exMessage = "Error Calculating: " + ex.Message;
                            _Logger.Report(LogType.Error, exMessage, SolsaVelLog.TagList(), _Request.UserName);
                            throw new InvalidOperationException(exMessage, ex);
                        }
                        finally
                        {
                            waveTimer.Stop();
                        }

                    }//end if (newBinaryCodes.Count > 0)

                    #endregion //Compute The Waves Using Math Proccessor


                    #region Copy GraphCodes and Statistics

                    // The Time signal, requested in every block, builds the cycle and wave
                    // timelines for the IO and user-value codes of this record.
                    BinaryFrequencySignal mainBinFrequency
                       = binaryData.BinaryData[BinaryParameter.Time] as BinaryFrequencySignal;



                    // Lead-in records skip everything below. They only feed the math processor and
                    // existingDurationInSeconds.
                    if (isPartOfBlockLinear == false)
                    {
                        //cleanup statistic codes since they are only taken from the last
                        //sample
                        newBinaryCodes.RemoveWhere(p => p is StatisticsCode);

                        foreach (VoltageCurrentCode primCode in newBinaryCodes)
                        {
                            // Graphs are stored under the code for all attributes, so the Max, Min
                            // and Avg of one parameter share one graph entry with separate
                            // vectors.
                            ParameterCode noAttCode = CodeFactory.GetParameterForAllAttributes(primCode);
                            if (mathObjectResults.IsComputedSignalExist(primCode))
                            {
                                // Marks the code as having data at least once, which keeps it out
                                // of the NaN fill at the end, even if its vector later turns out
                                // to be empty.
                                waveAsPeakCode.Add(primCode);

                                switch (primCode.ComputationType)
                                {
                                    case CodesComputationType.Raw:
                                    case CodesComputationType.RMS:
                                    case CodesComputationType.FFT:
                                    case CodesComputationType.Ang:
                                    case CodesComputationType.Unb:
                                        CodesAttribute codeAttribute = primCode.ParameterAttribute;

                                        Interpolator.ReTimingType avgType =
                                            Interpolator.ReTimingType.AverageArithmetic;
                                        // Any AvgType other than Arithmetic or RMS throws
                                        // NotSupportedException here for every attribute of the
                                        // code, not only Avg.
                                        switch (primCode.AvgType)
                                        {
                                            case AvgCalculationType.Arithmetic:
                                                avgType = Interpolator.ReTimingType.AverageArithmetic;
                                                break;
                                            case AvgCalculationType.RMS:
                                                avgType = Interpolator.ReTimingType.AverageRMS;
                                                break;
                                            default:
                                                throw new NotSupportedException();
                                        }
                                        IComputedSignal sig =
                                            mathObjectResults.GetComputedSignal(primCode);
                                        BinaryComputedSignal binarySig = sig as BinaryComputedSignal;
                                        // A computed signal that is not a BinaryComputedSignal is
                                        // treated as a failure and ends the request.
                                        if (binarySig == null)
                                        {

                                            throw new Exception("Error computing " + primCode.ToString());
                                        }

                                        // These are the actual timestamps of the calculated parameter
                                        List<long> timestampStartArray =
                                            binarySig.AttributeStartTime;
                                        // Attribute start and end times from the math processor
                                        // are the source time vector that each retiming call maps
                                        // onto the linear time vector.
                                        List<long> timesstampEndArray =
                                            binarySig.AttributeEndTime;

                                        bool isAngleAmplitute = false;
                                        BinaryComputedSignal nominalSignal = null;

                                        // Avg or MaxInCycle codes of analogue-input groups are
                                        // drawn as angle graphs. Each such graph pairs this signal
                                        // with its amplitude code, which was computed because the
                                        // same condition placed it in mathCodesFiltered. A
                                        // NominalFrequency other than 50 or 60 throws here.
                                        if ((codeAttribute == CodesAttribute.Avg
                                            ||
                                            codeAttribute == CodesAttribute.MaxInCycle)
                                            &&
                                            (primCode.Group == CodesGroup.AnalogueInput ||
                                             primCode.Group == CodesGroup.ThreeAnalogInputIndication ||
                                             primCode.Group == CodesGroup.FourAnalogInputIndication))
                                        {
                                            int nominalMultipalier = 0;
                                            if (NominalValues.NominalFrequency == 50)
                                            {
                                                nominalMultipalier = 10;
                                            }
                                            else if (NominalValues.NominalFrequency == 60)
                                            {
                                                nominalMultipalier = 12;
                                            }
                                            else
                                            {
                                                throw new NotSupportedException();
                                            }

                                            isAngleAmplitute = true;
                                            VoltageCurrentCode convertedCode = ConvertAngleCodeToAmplitudeCode(
                                                    primCode,
                                                    nominalMultipalier); //ang v1 rms fund
                                            IComputedSignal nominalConvertedSig =
                                                mathObjectResults.GetComputedSignal(convertedCode);
                                            nominalSignal = nominalConvertedSig as BinaryComputedSignal;

                                        }

                                        // An empty attribute vector adds nothing to the graph for
                                        // this record, yet the code is already marked as having
                                        // data.
                                        if (binarySig.AttributeVectorsFloat.Length > 0)
                                        {
                                            if (suppresCycleBasedGrapthCurving == true)
                                            {
                                                // Only RMSAvg and CP95 codes take this path. Their
                                                // vectors and times are appended as they are, and
                                                // the round-table step at the end resamples them
                                                // onto _LinearTimeSamples.
                                                if (primCode.AggregationType == CodesAggregationType.RMSAvg ||
                                                    primCode.AggregationType == CodesAggregationType.CP95)
                                                {
                                                    #region Single Attribute
                                                    switch (codeAttribute)
                                                    {
                                                        case CodesAttribute.Max:
                                                            List<float> attributeMax =
                               new List<float>(binarySig.AttributeVectorsFloat);

                                                            GraphsBuilder.AppendGraph(noAttCode,
                                                                                      codeAttribute, attributeMax);
                                                            break;
                                                        case CodesAttribute.Min:
                                                            List<float> attributeMin =
                               new List<float>(binarySig.AttributeVectorsFloat);
                                                            GraphsBuilder.AppendGraph(noAttCode,
                                                                                      codeAttribute, attributeMin);
                                                            break;
                                                        case CodesAttribute.Avg:
                                                            List<float> attributeAvg =
                               new List<float>(binarySig.AttributeVectorsFloat);

                                                            switch (avgType)
                                                            {
                                                                case Interpolator.ReTimingType.AverageArithmetic:
                                                                case Interpolator.ReTimingType.AverageAngle:
                                                                    GraphsBuilder.AppendGraph(
                                                                                        noAttCode,
                                                                                        codeAttribute,
                                                                                        attributeAvg);
                                                                    break;
                                                                case Interpolator.ReTimingType.AverageRMS:
                                                                    // RMS-averaged values go through
                                                                    // AppendGraphAndPowerValueBy2 instead of
                                                                    // AppendGraph.
                                                                    GraphsBuilder.AppendGraphAndPowerValueBy2(
                                                                                        noAttCode,
                                                                                        codeAttribute,
                                                                                        attributeAvg);
                                                                    break;
                                                                default: throw new NotSupportedException();
                                                            }
                                                            break;
                                                        default:
                                                            throw new NotSupportedException("Attribute " +
                                                                                            codeAttribute +
                                                                                            " is not supported");

                                                    }//end select attribute
                                                    #endregion //Single Attribute
                                                    // Times are appended to match the appended values.
                                                    // The break leaves the computation-type switch, so
                                                    // the retime below is skipped for this code.
                                                    GraphsBuilder.AppendTime(noAttCode, codeAttribute,
                                         binarySig.AttributeStartTime, binarySig.AttributeEndTime);
                                                    break;
                                                }
                                            }


                                            #region Extract and Retime the Attributes
                                            // volumeInTicks stays null for Max and Min, which need
                                            // no volume counter.
                                            List<float> attributeData = null;
                                            List<long> volumeInTicks = null;

                                            switch (codeAttribute)
                                            {
                                                case CodesAttribute.Max:
                                                    {
                                                        // Get the data that are already in the graph builder
                                                        // in order to compare it to the extracted real data
                                                        List<float> mainMax =
                                                            GraphsBuilder.GetGraph(noAttCode, codeAttribute);

                                                        // in case this is the first retime we create the base data to start with
                                                        if (mainMax == null)
                                                        {
                                                            // Seeded with float.MinValue so any real value wins
                                                            // the first Maximum merge at each point.
                                                            mainMax = new List<float>(nOfGraphPoints);
                                                            for (int j = 0; j < nOfGraphPoints; j++)
                                                            {
                                                                mainMax.Add(float.MinValue);
                                                            }
                                                        }

                                                        // Get the sample values from the file reader
                                                        List<float> attributeMax =
                                                            new List<float>(binarySig.AttributeVectorsFloat);

                                                        // Since the retime should created a new graphing baseline accodring to
                                                        // only this file reader data it gets the two vectors of start and end times
                                                        // of the 7 secons aray, and retimes them according to the linear time
                                                        // _LinearStartTime and _LinearEndTime. Attributes are recived along this vector.
                                                        // Attributes that are smaller then mainMax are discarded and bigger attributes override
                                                        // previous attributes

                                                        attributeData =
                                                            _Interpolator.DataOfDifferentTimeVector(
                                                                                timestampStartArray, timesstampEndArray,
                                                                                attributeMax,

                                                                                _LinearStartTime, _LinearEndTime,
                                                                                mainMax,
                                                                                Interpolator.ReTimingType.Maximum);

                                                        // set these sample that where accepted into the main graph
                                                        GraphsBuilder.SetGraph(noAttCode, codeAttribute, attributeData);
                                                        break;
                                                    }
                                                case CodesAttribute.Min:
                                                    {
                                                        // Get the data that are already in the graph builder
                                                        // in order to compare it to the extracted real data
                                                        List<float> mainMin
                                                            = GraphsBuilder.GetGraph(noAttCode, codeAttribute);

                                                        // in case this is the first retime we create the base data to start with
                                                        if (mainMin == null)
                                                        {
                                                            // Seeded with float.MaxValue so any real value wins
                                                            // the first Minimum merge at each point.
                                                            mainMin = new List<float>(nOfGraphPoints);
                                                            for (int j = 0; j < nOfGraphPoints; j++)
                                                            {
                                                                mainMin.Add(float.MaxValue);
                                                            }
                                                        }

                                                        // Get the sample values from the file reader
                                                        List<float> attributeMin =
                                                            new List<float>(binarySig.AttributeVectorsFloat);

                                                        // Since the retime should created a new graphing baseline accodring to
                                                        // only this file reader data it gets the two vectors of start and end times
                                                        // of the 7 secons aray, and retimes them according to the linear time
                                                        // _LinearStartTime and _LinearEndTime. Attributes are recived along this vector.
                                                        // Attributes that are bigger then MainMin are discarded and lower attributes override
                                                        // previous attributes

                                                        attributeData =
                                                            _Interpolator.DataOfDifferentTimeVector(
                                                                                    timestampStartArray,
                                                                                    timesstampEndArray,
                                                                                    attributeMin,

                                                                                    _LinearStartTime, _LinearEndTime,
                                                                                    mainMin,
                                                                                    Interpolator.ReTimingType.Minimum);

                                                        // set these sample that where accepted into the main graph
                                                        GraphsBuilder.SetGraph(noAttCode, codeAttribute, attributeData);
                                                        break;
                                                    }
                                                case CodesAttribute.Avg:
                                                    {
                                                        // In Average things are a bit different.
                                                        // Average is in Volume so we need also a volume array to maintain 
                                                        if (isAngleAmplitute == false)
                                                        {
                                                            // Get the data that are already in the graph builder
                                                            // in order to compare it to the extracted real data
                                                            List<float> mainAvg =
                                                                GraphsBuilder.GetGraph(noAttCode, codeAttribute);

                                                            // in case this is the first retime we create the base data to start with
                                                            if (mainAvg == null)
                                                            {
                                                                // Average seed: float.NegativeInfinity values and
                                                                // zero volume for each point. Both lists are created
                                                                // together so their lengths match nOfGraphPoints.
                                                                mainAvg = new List<float>(nOfGraphPoints);
                                                                volumeInTicks = new List<long>(nOfGraphPoints);
                                                                for (int j = 0; j < nOfGraphPoints; j++)
                                                                {
                                                                    mainAvg.Add(float.NegativeInfinity);
                                                                    volumeInTicks.Add(0L);

                                                                }
                                                            }
                                                            else
                                                            {
                                                                // On later records, the running volume is taken from
                                                                // the builder so averages carry on across records
                                                                // and blocks.
                                                                volumeInTicks = GraphsBuilder.GetVolumeInTicks(primCode);
                                                            }


                                                            // Get the sample values from the file reader
                                                            List<float> attributeAvg =
                                                                new List<float>(binarySig.AttributeVectorsFloat);

                                                            // Since the retime should created a new graphing baseline accodring to
                                                            // only this file reader data it gets the two vectors of start and end times
                                                            // of the 7 secons aray, and retimes them according to the linear time
                                                            // _LinearStartTime and _LinearEndTime. Attributes are recived along this vector.
                                                            // avg types keeps track of volume baseline

                                                            _Interpolator.VolumeCounter = volumeInTicks;

                                                            // VolumeCounter on the shared interpolator is set
                                                            // just before this call. It must be set again for
                                                            // every averaged code, and the same list object is
                                                            // then stored with the graph.
                                                            attributeData =
                                                                _Interpolator.DataOfDifferentTimeVector(
                                                                        timestampStartArray,
                                                                        timesstampEndArray,
                                                                        attributeAvg,

                                                                        _LinearStartTime, _LinearEndTime,
                                                                        mainAvg, avgType);


                                                            // set these sample that where accepted into the main graph
                                                            GraphsBuilder.SetGraph(noAttCode, codeAttribute, attributeData);

                                                            // Storing the volume list with the graph lets the
                                                            // next record continue the average from it.
                                                            GraphsBuilder.SetVolumeInTicks(noAttCode, volumeInTicks);

                                                        } // if (isAngleAmplitute == false)
                                                        else
                                                        {
                                                            #region for isAngleAmplitute
                                                            // Get the data that are already in the graph builder
                                                            // in order to compare it to the extracted real data
                                                            List<VectorValues> mainAvgAngle =
                                                                GraphsBuilder.GetAngleGraph(noAttCode, codeAttribute);

                                                            // in case this is the first retime we create the base data to start with
                                                            if (mainAvgAngle == null)
                                                            {
                                                                // Angle graphs are seeded with null entries instead
                                                                // of values, with zero volume for each point.
                                                                mainAvgAngle = new List<VectorValues>(nOfGraphPoints);
                                                                volumeInTicks = new List<long>(nOfGraphPoints);
                                                                for (int j = 0; j < nOfGraphPoints; j++)
                                                                {
                                                                    mainAvgAngle.Add(null);
                                                                    volumeInTicks.Add(0L);

                                                                }
                                                            }
                                                            else
                                                            {
                                                                volumeInTicks = GraphsBuilder.GetVolumeInTicks(primCode);
                                                            }


                                                            // Get the sample values from the file reader
                                                            List<float> angleMagnitudeData =
                                                                new List<float>(nominalSignal.AttributeVectorsFloat);

                                                            // Magnitudes come from the amplitude code's signal
                                                            // and angles from this code's signal. Both go into
                                                            // one AverageAngle retime against the same time
                                                            // vectors.
                                                            List<float> angleData =
                                                                new List<float>(binarySig.AttributeVectorsFloat);

                                                            // Since the retime should created a new graphing baseline accodring to
                                                            // only this file reader data it gets the two vectors of start and end times
                                                            // of the 7 secons aray, and retimes them according to the linear time
                                                            // _LinearStartTime and _LinearEndTime. Attributes are recived along this vector.
                                                            // avg types keeps track of volume baseline

                                                            _Interpolator.VolumeCounter = volumeInTicks;

                                                            List<VectorValues> angledGraph =
                                                                _Interpolator.DataOfDifferentTimeVectorForAngleGraphs(
                                                                        timestampStartArray,
                                                                        timesstampEndArray,
                                                                        angleMagnitudeData,
                                                                        angleData,

                                                                        _LinearStartTime, _LinearEndTime,
                                                                        mainAvgAngle,
                                                                        Interpolator.ReTimingType.AverageAngle
                                                                        );


                                                            // set these sample that where accepted into the main graph
                                                            GraphsBuilder.SetAngleGraph(noAttCode, codeAttribute, angledGraph);

                                                            GraphsBuilder.SetVolumeInTicks(noAttCode, volumeInTicks);

                                                            #endregion //for isAngleAmplitute
                                                        }
                                                        break;
                                                    }
                                                // Any attribute besides Max, Min and Avg, including
                                                // MaxInCycle, throws here when the vector is not
                                                // empty.
                                                default:
                                                    {
                                                        throw new NotSupportedException("Attribute " +
                                                                             codeAttribute +
                                                                             " is not supported");
                                                    }
                                            }//end select attribute

                                            #endregion //Extract and Retime the Attributes
                                        }//end if (binarySig.AttributeVectorsFloat.Length > 0)

                                        break;

                                    // Wave, Polyphase and Flicker codes support only Max and Min;
                                    // an Avg attribute throws below.
                                    case CodesComputationType.Wave:
                                    case CodesComputationType.Polyphase:
                                    case CodesComputationType.Flicker:
                                        #region Extract Wave and Peak Codes

                                        #region For one Attribute
                                        codeAttribute = primCode.ParameterAttribute;

                                        BinaryComputedSignal waveFormOneAtt = null;

                                        string mathCodeName = primCode.ToString();

                                        try
                                        {
                                            // With conversion on, a code still of Wave type is
                                            // looked up through its peak conversion.
                                            if (converseWaveToPeak == true
                                                &&
                                                primCode.ComputationType == CodesComputationType.Wave)
                                            {
                                                VoltageCurrentCode convertedWaveCode =
                                                    ConvertWaveCodeToPeakCode(primCode);
                                                sig =
                                                    mathObjectResults.GetComputedSignal(convertedWaveCode);
                                                waveFormOneAtt = sig as BinaryComputedSignal;
                                            }
                                            else
                                            {
                                                sig =
                                                    mathObjectResults.GetComputedSignal(primCode);
                                                waveFormOneAtt = sig as BinaryComputedSignal;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // The code name is taken before the lookup, so the
                                            // message names the code that failed.
                                            string exMessage = "Error Calculating: " + mathCodeName
                                                + " " + ex.Message;

                                            _Logger.Report(LogType.Error, exMessage,
                                                SolsaVelLog.TagList(),
                                                ex, _Request.UserName);

                                            throw new InvalidOperationException(exMessage, ex);
                                        }


                                        List<long> waveformTimesstampStartArray = null;
                                        List<long> waveformTimesstampEndArray = null;

                                        // Three timestamp sources: the peak signal's own attribute
                                        // times, a timeline rebuilt from waveform time stamps for
                                        // full waves, or the attribute times for Polyphase and
                                        // Flicker.
                                        if (converseWaveToPeak == true &&
                                                primCode.ComputationType == CodesComputationType.Wave)
                                        {
                                            waveformTimesstampStartArray = waveFormOneAtt.AttributeStartTime;
                                            waveformTimesstampEndArray = waveFormOneAtt.AttributeEndTime;
                                        }
                                        else if (primCode.ComputationType == CodesComputationType.Wave)
                                        {
                                            int index = 0;

                                            waveformTimesstampStartArray = new List<long>();
                                            waveformTimesstampEndArray = new List<long>();

                                            // Each time stamp's vector is added to the starts,
                                            // while the ends are the same points shifted by one,
                                            // with the last end being the final start plus
                                            // Duration. For stamps [a0,a1,a2] and [b0,b1] with
                                            // last duration d, the starts are a0,a1,a2,b0,b1 and
                                            // the ends are a1,a2,b0,b1,b1+d, so both lists have
                                            // equal length.
                                            foreach (WaveformTimeStamp waveformTime in waveFormOneAtt.WaveformAttributeTimeStamp)
                                            {
                                                List<long> timeVector = new List<long>(waveformTime.GetWaveformTimeVector());
                                                waveformTimesstampStartArray.AddRange(timeVector);

                                                if (index == 0)
                                                {
                                                    // Dropping the first point of the first vector is
                                                    // what shifts the end list by one sample.
                                                    timeVector.RemoveAt(0);
                                                }
                                                waveformTimesstampEndArray.AddRange(timeVector);

                                                // Only the last time stamp adds the closing end
                                                // point; its Duration closes the final sample.
                                                if ((index) == (waveFormOneAtt.WaveformAttributeTimeStamp.Count - 1))
                                                {
                                                    long duration = waveformTime.Duration;
                                                    long lastEndTime = timeVector[timeVector.Count - 1] + duration;
                                                    waveformTimesstampEndArray.Add(lastEndTime);
                                                }

                                                index++;
                                            }

                                        }
                                        else
                                        {
                                            waveformTimesstampStartArray = waveFormOneAtt.AttributeStartTime;
                                            waveformTimesstampEndArray = waveFormOneAtt.AttributeEndTime;
                                        }
                                        //end if(converseWaveToPeak == true && primCode.ComputationType == CodesComputationType.Wave)


                                        List<float> waveFormAttributeDataOne = null;



                                        switch (codeAttribute)
                                        {
                                            case CodesAttribute.Max:
                                                {
                                                    // Get the data that are already in the graph builder
                                                    // in order to compare it to the extracted real data
                                                    List<float> mainMax =
                                                        GraphsBuilder.GetGraph(noAttCode, codeAttribute);

                                                    // in case this is the first retime we create the base data to start with
                                                    if (mainMax == null)
                                                    {
                                                        mainMax = new List<float>(nOfGraphPoints);
                                                        for (int j = 0; j < nOfGraphPoints; j++)
                                                        {
                                                            mainMax.Add(float.MinValue);
                                                        }
                                                    }

                                                    // Get the sample values from the file reader
                                                    List<float> attributeMax = null;

                                                    // Peak signals supply separate MaxVectorFloat and
                                                    // MinVectorFloat. Full waves and other types use the
                                                    // single WaveformOneAttributeVector for both Max and
                                                    // Min.
                                                    if (converseWaveToPeak == true &&
                                                        primCode.ComputationType == CodesComputationType.Wave)
                                                    {
                                                        attributeMax
                                                            = new List<float>(waveFormOneAtt.MaxVectorFloat);
                                                    }
                                                    else
                                                    {
                                                        attributeMax
                                                           = new List<float>(
                                                                waveFormOneAtt.WaveformOneAttributeVector);
                                                    }

                                                    // Since the retime should created a new graphing baseline accodring to
                                                    // only this file reader data it gets the two vectors of start and end times
                                                    // of the 7 secons aray, and retimes them according to the linear time
                                                    // _LinearStartTime and _LinearEndTime. Attributes are recived along this vector.
                                                    // Attributes that are smaller then mainMax are discarded and bigger attributes override
                                                    // previous attributes

                                                    waveFormAttributeDataOne =
                                                            _Interpolator.DataOfDifferentTimeVector(
                                                                    waveformTimesstampStartArray,
                                                                    waveformTimesstampEndArray,
                                                                    attributeMax,

                                                                    _LinearStartTime, _LinearEndTime,
                                                                    mainMax,
                                                                    Interpolator.ReTimingType.Maximum);

                                                    // set these sample that where accepted into the main graph
                                                    GraphsBuilder.SetGraph(noAttCode,
                                                                           codeAttribute, waveFormAttributeDataOne);
                                                    break;
                                                }
                                            case CodesAttribute.Min:
                                                {
                                                    // Get the data that are already in the graph builder
                                                    // in order to compare it to the extracted real data
                                                    List<float> mainMin =
                                                        GraphsBuilder.GetGraph(noAttCode, codeAttribute);

                                                    // in case this is the first retime we create the base data to start with
                                                    if (mainMin == null)
                                                    {
                                                        mainMin = new List<float>(nOfGraphPoints);
                                                        for (int j = 0; j < nOfGraphPoints; j++)
                                                        {
                                                            mainMin.Add(float.MaxValue);
                                                        }
                                                    }

                                                    // Get the sample values from the file reader

                                                    List<float> attributeMin = null;

                                                    if (converseWaveToPeak == true &&
                                                        primCode.ComputationType == CodesComputationType.Wave)
                                                    {

                                                        attributeMin
                                                            = new
                                                                List<float>(waveFormOneAtt.MinVectorFloat);
                                                    }
                                                    else
                                                    {
                                                        attributeMin
                                                            = new
                                                              List<float>(
                                                                    waveFormOneAtt.WaveformOneAttributeVector);
                                                    }

                                                    // Since the retime should created a new graphing baseline accodring to
                                                    // only this file reader data it gets the two vectors of start and end times
                                                    // of the 7 secons aray, and retimes them according to the linear time
                                                    // _LinearStartTime and _LinearEndTime. Attributes are recived along this vector.
                                                    // Attributes that are bigger then MainMin are discarded and lower attributes override
                                                    // previous attributes

                                                    waveFormAttributeDataOne =
                                                            _Interpolator.DataOfDifferentTimeVector(
                                                                    waveformTimesstampStartArray,
                                                                    waveformTimesstampEndArray,
                                                                    attributeMin,

                                                                    _LinearStartTime, _LinearEndTime,
                                                                    mainMin,
                                                                    Interpolator.ReTimingType.Minimum);

                                                    // set these sample that where accepted into the main graph
                                                    GraphsBuilder.SetGraph(noAttCode,
                                                                           codeAttribute, waveFormAttributeDataOne);
                                                    break;
                                                }
                                            default:
                                                {
                                                    throw new NotSupportedException("Attribute " +
                                                                         codeAttribute +
                                                                         " is not supported");
                                                }
                                        }//end select attribute


                                        #endregion //For one Attribute

                                        break;
                                    //End Of Extract Wave Codes
                                    #endregion //Extract Wave and Peak Codes

                                    default:
                                        // A computation type outside the listed cases throws and
                                        // ends the request.
                                        throw new NotSupportedException("Computation type not supported: " + primCode.ComputationType.ToString());



                                }// end select computation type



                            }// end if mathObjectResults.IsComputedSignalExist(primCode)

                        }//end foreach needed code



                        // Each statistics code is put back into newBinaryCodes for the next record
                        // whether or not it produced output this time.
                        foreach (StatisticsCode statCodes in statCode)
                        {
                            newBinaryCodes.Add(statCodes);

                            if (mathObjectResults.IsComputedSignalExist(statCodes))
                            {
                                waveAsPeakCode.Add(statCodes);
                                newBinaryCodes.Add(statCodes);

                                IComputedSignal sig =
                                            mathObjectResults.GetComputedSignal(statCodes);
                                BinaryComputedSignal binarySig = sig as BinaryComputedSignal;

                                if (binarySig != null)
                                {
                                    // Merge rule: a Raw statistic whose matrix starts at a new
                                    // TrueStartTime is combined with Add, any other repeat
                                    // replaces the stored matrix, and a first result is inserted.
                                    // For example, Raw matrices starting at T1 and then T2 are
                                    // combined, while a non-Raw code keeps only the latest
                                    // record's matrix.
                                    if (outputOfStatistics.ContainsKey(statCodes))
                                    {
                                        if (statCodes.ComputationType == CodesComputationType.Raw &&
                                            outputOfStatistics[statCodes].TrueStartTime !=
                                            binarySig.Matrix.TrueStartTime)
                                        {
                                            outputOfStatistics[statCodes].Add(binarySig.Matrix);
                                        }
                                        else
                                        {
                                            outputOfStatistics[statCodes] = binarySig.Matrix;
                                        }
                                    }
                                    else
                                    {
                                        outputOfStatistics.Add(statCodes, binarySig.Matrix);
                                    }
                                }
                            }
                        }// end adding statistics

                        // Timelines are built lazily, at most once per record, and shared by all
                        // IO codes of that record.
                        List<long> timestampWaveformMathStartArray = null;
                        List<long> timestampWaveformMathEndArray = null;

                        List<long> timestampCycleMathStartArray = null;
                        List<long> timestampCycleMathEndArray = null;


                        foreach (IOCode ioCode in ioCodes)
                        {
                            List<float> dataFetched = null;
                            // IO graphs are stored under the all-attributes code, like the
                            // voltage/current graphs.
                            ParameterCode allAttributesGraphCode = (IOCode)CodeFactory.GetParameterForAllAttributes(ioCode);

                            int channel = ioCode.Channel;
                            BinarySignal mainBinSignal = null;

                            BinaryIODigitalSignal binIOSig = null;

                            bool isSignaluAvailable = false;
                            bool isInWaveformSignal = false;

                            // IO1, IO2 and IO3 read digital channels from the counter and
                            // operating-mode signals and use the wave timeline. FKT, ISH and ILT
                            // read flicker records and use the cycle timeline. Any other IOType
                            // throws, even when its signal was never requested.
                            switch (ioCode.IOType)
                            {
                                case CodeIOType.IO1:
                                    {
                                        if (binaryData.BinaryData.TryGetValue(
                                                BinaryParameter.SlidingWindowCounter,
                                                out mainBinSignal))
                                        {
                                            binIOSig =
                                                                                       mainBinSignal as
                                                                                       BinaryIODigitalSignal;

                                            isSignaluAvailable = true;
                                            isInWaveformSignal = true;
                                        }
                                    }
                                    break;

                                case CodeIOType.IO2:
                                    {
                                        if (binaryData.BinaryData.TryGetValue(
                                                BinaryParameter.SlidingSubWindowCounter,
                                                out mainBinSignal))
                                        {
                                            binIOSig =
                                                                                       mainBinSignal as
                                                                                       BinaryIODigitalSignal;

                                            isSignaluAvailable = true;
                                            isInWaveformSignal = true;
                                        }
                                    }
                                    break;

                                case CodeIOType.IO3:
                                    {
                                        if (binaryData.BinaryData.TryGetValue(
                                                BinaryParameter.PqPmOperatingMode,
                                                out mainBinSignal))
                                        {
                                            binIOSig =
                                                                                       mainBinSignal as
                                                                                       BinaryIODigitalSignal;

                                            isSignaluAvailable = true;
                                            isInWaveformSignal = true;
                                        }
                                    }
                                    break;


                                case CodeIOType.FKT:
                                    {
                                        if (binaryData.BinaryData.TryGetValue(
                                                BinaryParameter.FlickerFilterRecord,
                                                out mainBinSignal))
                                        {
                                            BinarySimpleParameterSignal binSimpleSignal =
                                                mainBinSignal as BinarySimpleParameterSignal;

                                            // The code's Channel selects one channel's values from
                                            // the multi-channel flicker record.
                                            dataFetched = GetDataValuesFromMultiChannelsPerChannel(binSimpleSignal,
                                                channel).ToList();

                                            isSignaluAvailable = true;
                                        }
                                        break;
                                    }

                                case CodeIOType.ISH:
                                    {
                                        if (binaryData.BinaryData.TryGetValue(
                                                BinaryParameter.FlickerShortRecord,
                                                out mainBinSignal))
                                        {
                                            BinarySimpleParameterSignal binSimpleSignal =
                                                mainBinSignal as BinarySimpleParameterSignal;

                                            dataFetched = GetDataValuesFromMultiChannelsPerChannel(binSimpleSignal,
                                                channel).ToList();

                                            isSignaluAvailable = true;
                                        }
                                        break;
                                    }

                                case CodeIOType.ILT:
                                    {
                                        if (binaryData.BinaryData.TryGetValue(
                                                BinaryParameter.FlickerLongRecord,
                                                out mainBinSignal))
                                        {
                                            BinarySimpleParameterSignal binSimpleSignal =
                                                mainBinSignal as BinarySimpleParameterSignal;

                                            // ILT always reads channel 0, whatever the code's
                                            // Channel.
                                            dataFetched = GetDataValuesFromMultiChannelsPerChannel(binSimpleSignal,
                                                0).ToList();

                                            isSignaluAvailable = true;
                                        }
                                        break;
                                    }

                                default:
                                    {
                                        throw new NotSupportedException();
                                    }
                            }//end select IO type


                            if (isSignaluAvailable == true)
                            {

                                // Marked as having data, so the NaN fill at the end skips it even
                                // if no attribute is retimed below.
                                ioCodesToRemove.Add(ioCode);

                                CodesAttribute codeAttribute = ioCode.ParameterAttribute;

                                if (isInWaveformSignal == true)
                                {
                                    if (timestampWaveformMathStartArray == null
                                        || timestampWaveformMathEndArray == null)
                                    {
                                        // The wave timeline uses
                                        // MINIMUM_SAMPELS_FOR_WAVE_PER_CYCLE samples per cycle,
                                        // counted from the record start.
                                        mainBinFrequency
                                          .GetTimeLineForWave(
                                                          binaryData.StartTimeTicks,
                                                          GraphComposerHandler.MINIMUM_SAMPELS_FOR_WAVE_PER_CYCLE,
                                                          out timestampWaveformMathStartArray,
                                                          out timestampWaveformMathEndArray);
                                    }

                                    # region if requested codes work on a binary IO digital channel

                                    List<bool> binIOArray = null;

                                    if (binIOSig.ChannelExists(ioCode.Channel))
                                    {
                                        binIOArray = binIOSig.GetDataSections(ioCode.Channel);
                                    }

                                    // A missing channel yields NaN values: NumberOfCycles times
                                    // the same per-cycle constant used for the timeline. For
                                    // example, 10 cycles at N samples each gives 10N NaNs.
                                    if (binIOArray != null)
                                    {
                                        dataFetched =
                                            ConvertBoolListToFloatList(binIOArray);
                                    }
                                    else
                                    {
                                        dataFetched =
                                            new List<float>(
                                                binIOSig.NumberOfCycles *
                                                GraphComposerHandler.MINIMUM_SAMPELS_FOR_WAVE_PER_CYCLE);
                                        for (int j = 0; j < binIOSig.NumberOfCycles *
                                                                GraphComposerHandler.MINIMUM_SAMPELS_FOR_WAVE_PER_CYCLE;
                                                                j++)
                                        {
                                            dataFetched.Add(float.NaN);
                                        }
                                    }

                                    #endregion //if requested codes work on a binary IO digital channel

                                }
                                else
                                {
                                    if (timestampCycleMathStartArray == null
                                        || timestampCycleMathEndArray == null)
                                    {
                                        // The cycle timeline is built from the Time signal at the
                                        // record start and shared by all flicker IO codes of this
                                        // record.
                                        mainBinFrequency
                                            .GetTimeLineCycleStartEnd(
                                                        binaryData.StartTimeTicks,
                                                        out timestampCycleMathStartArray,
                                                        out timestampCycleMathEndArray);

                                    }



                                }//end Getting Time Line

                                List<float> tmpDataArray = null;

                                // Null on the first record with this code; each attribute case
                                // seeds it with its own extreme value.
                                List<float> attributeDataCode = GraphsBuilder.GetGraph(allAttributesGraphCode, codeAttribute);



                                // Only Max and Min are retimed for IO codes. Other attributes
                                // leave the graph unchanged for this record.
                                switch (codeAttribute)
                                {
                                    case CodesAttribute.Max:
                                        {
                                            if (attributeDataCode == null)
                                            {
                                                attributeDataCode = new List<float>(nOfGraphPoints);
                                                for (int j = 0; j < nOfGraphPoints; j++)
                                                {
                                                    attributeDataCode.Add(float.MinValue);
                                                }
                                            }

                                            if (isInWaveformSignal == true)
                                            {
                                                tmpDataArray =
                                                    _Interpolator.DataOfDifferentTimeVector(
                                                        timestampWaveformMathStartArray,
                                                        timestampWaveformMathEndArray,
                                                        dataFetched,

                                                        _LinearStartTime, _LinearEndTime,
                                                        attributeDataCode,
                                                        Interpolator.ReTimingType.Maximum);
                                            }
                                            else
                                            {
                                                tmpDataArray =
                                                    _Interpolator.DataOfDifferentTimeVector(
                                                        timestampCycleMathStartArray,
                                                        timestampCycleMathEndArray,
                                                        dataFetched,

                                                        _LinearStartTime, _LinearEndTime,
                                                        attributeDataCode,
                                                        Interpolator.ReTimingType.Maximum);
                                            }
                                            GraphsBuilder.SetGraph(allAttributesGraphCode, codeAttribute,
                                                                    tmpDataArray);


                                            break;
                                        }
                                    case CodesAttribute.Min:
                                        {
                                            if (attributeDataCode == null)
                                            {
                                                attributeDataCode = new List<float>(nOfGraphPoints);
                                                for (int j = 0; j < nOfGraphPoints; j++)
                                                {
                                                    attributeDataCode.Add(float.MaxValue);
                                                }
                                            }

                                            if (isInWaveformSignal == true)
                                            {
                                                tmpDataArray =
                                                    _Interpolator.DataOfDifferentTimeVector(
                                                        timestampWaveformMathStartArray,
                                                        timestampWaveformMathEndArray,
                                                        dataFetched,

                                                        _LinearStartTime, _LinearEndTime,
                                                        attributeDataCode,
                                                        Interpolator.ReTimingType.Minimum);
                                            }
                                            else
                                            {
                                                tmpDataArray =
                                                    _Interpolator.DataOfDifferentTimeVector(
                                                        timestampCycleMathStartArray,
                                                        timestampCycleMathEndArray,
                                                        dataFetched,

                                                        _LinearStartTime, _LinearEndTime,
                                                        attributeDataCode,
                                                        Interpolator.ReTimingType.Minimum);
                                            }

                                            GraphsBuilder.SetGraph(allAttributesGraphCode, codeAttribute, tmpDataArray);

                                            break;
                                        }
                                    default:
                                        break;
                                }//end select attribute
                            }//end if (isSignaluAvailable == true)

                        }//if we have ioCodes to calculate

                        // Every user-value code reads its channel from the single RelayCycles
                        // signal, with its Channel value as the channel index.
                        foreach (UserValueCode userValCode in userValCodes)
                        {
                            BinarySignal mainBinSignal = null;
                            BinarySimpleParameterSignal userValSig = null;

                            bool isSignalAvalible = false;

                            if (binaryData.BinaryData.TryGetValue(
                                    BinaryParameter.RelayCycles,
                                    out mainBinSignal))
                            {
                                userValSig = mainBinSignal as BinarySimpleParameterSignal;
                                isSignalAvalible = true;
                            }

                            if (isSignalAvalible == true)
                            {
                                // Marked as having data so it is kept out of the NaN fill.
                                userValCodesToRemove.Add(userValCode);
                                UserValueCode allAttributesGraphCode = (UserValueCode)CodeFactory.GetParameterForAllAttributes(userValCode);

                                CodesAttribute codeAttribute = userValCode.ParameterAttribute;
                                int channelMulipalier = userValCode.Channel;


                                // The cycle timeline is built at most once per record and shared
                                // by all user-value codes.
                                if (startVectorOfBinary == null || endVectorOfBinary == null)
                                {
                                    mainBinFrequency
                                        .GetTimeLineCycleStartEnd(
                                                    binaryData.StartTimeTicks,
                                                    out startVectorOfBinary,
                                                    out endVectorOfBinary);
                                }



                                float[] dataArray = GetDataValuesFromMultiChannelsPerChannel(userValSig,
                                    channelMulipalier);

                                List<float> tmpDataArray = null;

                                List<float> attributeData = GraphsBuilder.GetGraph(allAttributesGraphCode, codeAttribute);

                                List<long> volumeInTicks = null;

                                switch (codeAttribute)
                                {
                                    case CodesAttribute.Max:
                                        {
                                            if (attributeData == null)
                                            {
                                                attributeData = new List<float>(nOfGraphPoints);
                                                for (int j = 0; j < nOfGraphPoints; j++)
                                                {
                                                    attributeData.Add(float.MinValue);
                                                }
                                            }

                                            List<float> attributeDataCode = new List<float>(dataArray);

                                            tmpDataArray =
                                                _Interpolator.DataOfDifferentTimeVector(
                                                    startVectorOfBinary,
                                                    endVectorOfBinary,
                                                    attributeDataCode,

                                                    _LinearStartTime, _LinearEndTime,
                                                    attributeData,
                                                    Interpolator.ReTimingType.Maximum);
                                            GraphsBuilder.SetGraph(allAttributesGraphCode, codeAttribute,
                                                                    tmpDataArray);


                                            break;
                                        }
                                    case CodesAttribute.Min:
                                        {
                                            if (attributeData == null)
                                            {
                                                attributeData = new List<float>(nOfGraphPoints);
                                                for (int j = 0; j < nOfGraphPoints; j++)
                                                {
                                                    attributeData.Add(float.MaxValue);
                                                }
                                            }

                                            List<float> attributeDataCode = new List<float>(dataArray);

                                            tmpDataArray =
                                                _Interpolator.DataOfDifferentTimeVector(
                                                    startVectorOfBinary,
                                                    endVectorOfBinary,
                                                    attributeDataCode,

                                                    _LinearStartTime, _LinearEndTime,
                                                    attributeData,
                                                    Interpolator.ReTimingType.Minimum);
                                            GraphsBuilder.SetGraph(allAttributesGraphCode, codeAttribute, tmpDataArray);

                                            break;
                                        }
                                    case CodesAttribute.Avg:
                                        {
                                            // User-value averages are seeded with 0, not
                                            // NegativeInfinity, with zero volume. They always use
                                            // arithmetic averaging.
                                            if (attributeData == null)
                                            {
                                                attributeData = new List<float>(nOfGraphPoints);
                                                volumeInTicks = new List<long>(nOfGraphPoints);
                                                for (int j = 0; j < nOfGraphPoints; j++)
                                                {
                                                    attributeData.Add(0);
                                                    volumeInTicks.Add(0);

                                                }
                                            }
                                            else
                                            {
                                                // Later records continue from the volume stored with
                                                // the graph.
                                                volumeInTicks = GraphsBuilder.GetVolumeInTicks(userValCode);
                                            }//end if average

                                            List<float> attributeDataCode = new List<float>(dataArray);

                                            // The shared interpolator's VolumeCounter is set right
                                            // before the averaging call, as for voltage/current
                                            // averages.
                                            _Interpolator.VolumeCounter = volumeInTicks;

                                            tmpDataArray =
                                                    _Interpolator.DataOfDifferentTimeVector(
                                                        startVectorOfBinary,
                                                        endVectorOfBinary,
                                                        attributeDataCode,

                                                        _LinearStartTime, _LinearEndTime,
                                                        attributeData,
                                                        Interpolator.ReTimingType.AverageArithmetic);

                                            GraphsBuilder.SetGraph(allAttributesGraphCode, codeAttribute, tmpDataArray);
                                            GraphsBuilder.SetVolumeInTicks(allAttributesGraphCode, volumeInTicks);

                                            break;
                                        }
                                    default:
                                        // Any attribute besides Max, Min and Avg throws.
                                        throw new NotSupportedException("Attribute " + codeAttribute + " is not supported");

                                }//end select attribute

                            }//end if (isSignalAvalible == true)

                        }//end foreach user val
                    }//end if (isPartOfBlockLinear == false)

                    #endregion //Copy GraphCodes and Statistics

                    #endregion //For Each Record

                    // Duplicate records skip this increment here because they advance and continue
                    // earlier in the loop.
                    currentRecordIndex++;
                }//end while (currentRecordIndex < allBinaryRecordOfRequestedTimes.Count)

                // Since all graphs are created, we need to perform a "Round table" call
                // that ensures that all graphs hold the data in the right time interval,
                // And when there are only bad values since this block there is a 0 data
                //
                // this is done by holding a common linear timestamp vector that indicates
                // what should be graphs time vector, and calling retime with each graph and returning
                // it back


            }//end each required dal request

            #endregion //Optimaization For Binary Retrieve


            #region Fill With No Data

            // Codes that got data in any record are removed; whatever is left never had a result
            // anywhere in the window.
            newBinaryCodes.ExceptWith(waveAsPeakCode);
            ioCodes.ExceptWith(ioCodesToRemove);
            userValCodes.ExceptWith(userValCodesToRemove);

            //Here we deal with that fact that some code might be requeseted and 
            //no file exist containing the results in any time on the requested
            //interval

            if (newBinaryCodes.Count > 0 || ioCodes.Count > 0 || userValCodes.Count > 0)
            {
                // One list of _Request.NumberOfPoints NaN values is passed to every AppendGraph
                // call below.
                List<float> tmpDataArray = new List<float>(_Request.NumberOfPoints);

                for (int i = 0; i < _Request.NumberOfPoints; i++)
                {
                    tmpDataArray.Add(float.NaN);
                }

                // Each code without data gets a NaN vector under its attribute, keyed by the
                // all-attributes code, so the response still lists it.
                foreach (ParameterCode graphCode in newBinaryCodes)
                {
                    ParameterCode allAttributesGraphCode = CodeFactory.GetParameterForAllAttributes(graphCode);
                    GraphsBuilder.AppendGraph(allAttributesGraphCode, graphCode.ParameterAttribute, tmpDataArray);
                }

                foreach (IOCode ioCode in ioCodes)
                {
                    ParameterCode allAttributesGraphCode = CodeFactory.GetParameterForAllAttributes(ioCode);
                    GraphsBuilder.AppendGraph(allAttributesGraphCode, ioCode.ParameterAttribute, tmpDataArray);
                }

                foreach (UserValueCode userGraphCode in userValCodes)
                {
                    ParameterCode allAttributesGraphCode = CodeFactory.GetParameterForAllAttributes(userGraphCode);
                    GraphsBuilder.AppendGraph(allAttributesGraphCode, userGraphCode.ParameterAttribute, tmpDataArray);
                }

            }

            #endregion //Fill With No Data

            #region Finalize Data

            // Runs after all records and the NaN fill are merged, and before the round-table step.
            GraphsBuilder.FinalizeAverageParmeters();


            // Round Table Logic

            // the round table logic is done here since we need to know what is the start and end
            // time the extracted graphcodes and the format of the vectors.
            // the round table requires that we take the start and end time vector from the first
            // graph code and the use that vector to retime all the sampled data
            // in order to achive this we need that vectors to be symetric in the first place.


            List<SingleVectorGraphSignal> currentGraphs = null;

            // The round table applies only when cycle-based graphs were appended raw instead of
            // retimed.
            if (suppresCycleBasedGrapthCurving)
            {
                currentGraphs = GraphsBuilder.GetGraphsList();

                List<long> StartTime = null;
                List<long> EndTime = null;
                List<long> ShiftedTimeSamples = null;

                currentGraphs.ForEach(
                    Sig =>
                    {
                        ParameterCode code = Sig.GraphCode as ParameterCode;

                        // Any graph whose code is not a BinaryBaseCode throws.
                        if (!(code is BinaryBaseCode))
                        {
                            throw new Exception("Wrong Code " + code);
                        }

                        CodesComputationType computationType = (code as BinaryBaseCode).ComputationType;

                        bool isNotRightAgg = false;


                        // Only VoltageCurrentCode graphs with RMSAvg or CP95 aggregation are
                        // resampled, matching the codes appended raw earlier. Other graphs pass
                        // through unchanged.
                        if (code is VoltageCurrentCode)
                        {
                            switch ((code as VoltageCurrentCode).AggregationType)
                            {
                                case CodesAggregationType.RMSAvg:
                                case CodesAggregationType.CP95:
                                    break;
                                default:
                                    isNotRightAgg = true;
                                    break;

                            }
                        }
                        else
                        {
                            isNotRightAgg = true;
                        }


                        if (isNotRightAgg == false)
                        {
                            switch (computationType)
                            {
                                case CodesComputationType.Raw:
                                case CodesComputationType.FFT:
                                case CodesComputationType.RMS:
                                case CodesComputationType.Unb:
                                case CodesComputationType.Ang:
                                    {
                                        // The first attribute's start and end times are the time
                                        // base for all attributes of this graph; a graph with no
                                        // attributes throws.
                                        List<CodesAttribute> attributes = GraphsBuilder.GetGraphAttributes(Sig.GraphCode);


                                        CodesAttribute noramlAttribute;
                                        if (attributes.Count > 0)
                                        {
                                            noramlAttribute = attributes[0];
                                        }
                                        else
                                        {
                                            throw new ArgumentException("No Attributes are in this graph " +
                                                Sig.GraphCode);
                                        }


                                        StartTime = GraphsBuilder.StartTime(Sig.GraphCode, noramlAttribute);
                                        EndTime = GraphsBuilder.EndTime(Sig.GraphCode, noramlAttribute);

                                        // The shifted sample vector is computed once per graph
                                        // from that time base and _LinearTimeSamples. Then every
                                        // attribute vector is replaced by its resampled version.
                                        ShiftedTimeSamples = Interpolator.GetShiftedSampleVector(StartTime,
                                                                                                        EndTime,
                                                                                                        _LinearTimeSamples);

                                        List<CodesAttribute> attributesList = new List<CodesAttribute>(Sig.GetAttributes());
                                        for (int i = 0; i < attributesList.Count; i++)
                                        {
                                            Sig[attributesList[i]] = Interpolator.SampleData(Sig[attributesList[i]],
                                             StartTime,
                                             EndTime,
                                             ShiftedTimeSamples,
                                             _LinearTimeSamples);
                                        }//end for
                                        break;
                                    }
                                default:
                                    break;
                            }//end computation type switch
                        }//end isNotRightVolCur check
                    });


            }//end if(suppresCycleBasedGrapthCurving)
            else
            {
                // Without the round table, the builder's graphs are used as merged.
                currentGraphs = GraphsBuilder.GetGraphsList();

            }//end else

            // Each graph becomes a response Graph with one Single vector per attribute, named by
            // the attribute's string.
            currentGraphs.ForEach(
                Signal =>
                {
                    ParameterCode graphCode = Signal.GraphCode;

                    FENROBEX.Server.Common.RequestResponse.Node.Graph.Graph graph =
                        new FENROBEX.Server.Common.RequestResponse.Node.Graph.Graph(graphCode);


                    foreach (CodesAttribute attribute in Signal.GetAttributes())
                    {
                        graph.AddVector<Single>(attribute.ToString(), Signal[attribute]);
                    }

                    // All graphs share the last nominal record received, or null if none arrived.
                    graph.NominalValues = NominalValues;

                    // With GenerateTimeVector, each graph gets its own copies of the linear start
                    // and end vectors. The response TimeVector is reset to a copy of the start
                    // vector once for each graph.
                    if (_Request.GenerateTimeVector)
                    {
                        graph.StartTimeVector = new List<long>(_LinearStartTime);
                        graph.EndTimeVector = new List<long>(_LinearEndTime);

                        _Response.TimeVector = new List<long>(_LinearStartTime);
                    }


                    _Response.AddGraph(graph);
                }
                );

            // Statistics go out as StatisticGraph entries after the ordinary graphs, one per
            // statistics code that produced a matrix.
            foreach (KeyValuePair<StatisticsCode, StatisticData> val in outputOfStatistics)
            {
                FENROBEX.Server.Common.RequestResponse.Node.Graph.StatisticGraph statGraph =
                    new StatisticGraph(val.Key);
                StatisticData statData = val.Value;

                statGraph.StatisticsValueStepEnum = statData.StatisticsValueStepEnum;
                statGraph.RowUnits = statData.RowUnits;
                statGraph.ColumnUnits = statData.ColumnUnits;
                statGraph.SumDuration = statData.SumDuration;
                statGraph.DataMap = statData.DataMap;
                // Coverage percentage. For example, 45 s of record duration over a 60 s request
                // gives 75. Lead-in and padding records count too, and a zero request duration
                // gives infinity or NaN rather than an exception.
                statGraph.ExistingDurationInPercentFromRequestDuraion =
                    (existingDurationInSeconds / _Request.Duration.TotalSeconds) * 100.0;
                statGraph.NominalValues = NominalValues;
                _Response.AddGraph(statGraph);
            }

            #endregion //Finalize Data

        }
        #endregion //Private Methods
    }
}

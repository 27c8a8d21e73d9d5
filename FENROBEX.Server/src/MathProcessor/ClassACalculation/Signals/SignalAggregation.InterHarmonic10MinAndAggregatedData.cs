/*
 * Builds and closes ten-minute interharmonic aggregations in three parallel families (per
 * interharmonic, group RMS and subgroup RMS), plus a ten-second frequency average, and exposes the
 * aggregated result holders through getters. Each family pairs a dictionary of RMS accumulators
 * keyed by number with either one CalculatedDataAggregationHarmonic per number or one
 * CalculatedDataAggregationAllHarmonic for all numbers. An Initialize call must precede its
 * SummUp, which indexes the dictionaries without checking for the key. SummUp stores a value only
 * when the ten-minute window is full and suppress mode is off, filters it through
 * CheckPercentageFromNominal, and clears the accumulators for the next window.
 */
using System.Collections.Generic;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.Utils;
using FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public partial class SignalAggregation
    {
        #region CalculatedDataInterHarmonic10MinAggregation section
        /// <summary>
        /// Sets up the per-number ten-minute holder for one interharmonic. The first call of any
        /// kind creates the result dictionary and raises both flags. The accumulator dictionary is
        /// kept if the all-number initializer already made it, so the per-number and all-number
        /// paths read the same accumulators, and each SummUp clears what it reads.
        /// </summary>
        public void InitializeCalculatedDataInterHarmonic10MinAggregation(int interNumber, QuantityEnum quantity,
            int numberOfGroups, AvgCalculationType avgType)
        {
            if (!_isInterHarmonic10MinAggregationNeeded)
            {
                _isInterHarmonic10MinAggregationNeeded = true;
                _isSummUpInterHarmonic10MinAggregation = true;
                _calculatedDataInterHarmonic10MinAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
                if (_interHarmonic10MinAggregation == null)
                {
                    _interHarmonic10MinAggregation = new Dictionary<int, AggregationData>();
                }
            }
            // A repeat call for the same number clears and reuses its holder and accumulator. For
            // a new number, Add throws ArgumentException if the accumulator key already exists.
            // That happens after InitializeCalculatedDataInterHarmonicAll10MinAggregation has
            // pre-created keys 0 to MAX_NUMBER_OF_INTER_HARMONICS - 1, so per-number setup must
            // run before the all-number setup.
            if (_calculatedDataInterHarmonic10MinAggregation.ContainsKey(interNumber))
            {
                _calculatedDataInterHarmonic10MinAggregation[interNumber].Clear();
            }
            else
            {
                AggregationData aggDataInterHarmonic = new RMSAggregationData(true);
                CalculatedDataAggregationHarmonic uaCalcInterHarmonic = new CalculatedDataAggregationHarmonic(numberOfGroups, avgType);
                _interHarmonic10MinAggregation.Add(interNumber, aggDataInterHarmonic);
                _calculatedDataInterHarmonic10MinAggregation.Add(interNumber, uaCalcInterHarmonic);
            }
            _calculatedDataInterHarmonic10MinAggregation[interNumber].AddQuantity(quantity);
            // Interval bounds and time lists are read from the shared ten-minute fields at
            // initialization, the same fields every ten-minute holder in this file is given.
            _calculatedDataInterHarmonic10MinAggregation[interNumber].StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataInterHarmonic10MinAggregation[interNumber].EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataInterHarmonic10MinAggregation[interNumber].StartTimeList = _tenMinStartTimeList;
            _calculatedDataInterHarmonic10MinAggregation[interNumber].EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Closes one ten-minute window for interharmonic InterNumber, and both dictionaries must
        /// already hold that key or the indexers throw KeyNotFoundException. Example: with the
        /// window full and suppress mode off, the accumulator is aggregated with _tenMinCounter,
        /// the value is checked against _currentMinimumNominalPercentage, it is summed into the
        /// holder with _tenMinDurationInSec, and the accumulator is cleared. With the window not
        /// full, the holder is closed only when doCloseCalculatedData is true, and the accumulator
        /// keeps its samples.
        /// </summary>
        public void SummUpInterHarmonic10MinAggregation(int InterNumber, bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    // Status is set before SummUp, so the value is summed under this window's
                    // status.
                    _calculatedDataInterHarmonic10MinAggregation[InterNumber].Status = _tenMinStatus;
                    _interHarmonic10MinAggregation[InterNumber].Aggregate(_tenMinCounter);
                    double val = _interHarmonic10MinAggregation[InterNumber].AggregationValue;
                    val = CheckPercentageFromNominal(val, _currentMinimumNominalPercentage);
                    // The third argument is always true here, and doCloseCalculatedData plays no
                    // part once the window is full.
                    _calculatedDataInterHarmonic10MinAggregation[InterNumber].SummUp(val, _tenMinDurationInSec, true);
                }
                // Clearing sits outside the suppress check, so samples from a suppressed full
                // window are dropped rather than rolled into the next window.
                _interHarmonic10MinAggregation[InterNumber].Clear();
            }
            else
            {
                if (doCloseCalculatedData)
                {
                    _calculatedDataInterHarmonic10MinAggregation[InterNumber].CloseCalculatedData();
                }
            }
        }

        /// <summary>
        /// Sets up one holder covering all interharmonics. The null check makes creation,
        /// accumulator pre-filling and delegate registration happen once. Later calls only clear
        /// the holder, add the quantity and refresh the interval fields.
        /// </summary>
        public void InitializeCalculatedDataInterHarmonicAll10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (_calculatedDataInterHarmonicAll10MinAggregation == null)
            {
                // This raises _isInterHarmonic10MinAggregationNeeded without creating the
                // per-number result dictionary. A per-number initializer called afterwards then
                // skips its own creation block, which is another reason per-number setup goes
                // first.
                _isInterHarmonic10MinAggregationNeeded = true;
                _calculatedDataInterHarmonicAll10MinAggregation = new CalculatedDataAggregationAllHarmonic(50, numberOfGroups, AvgType);
                if (_interHarmonic10MinAggregation == null)
                {
                    _interHarmonic10MinAggregation = new Dictionary<int, AggregationData>();
                }
                // Pre-creates an accumulator for each number from 0 to
                // MAX_NUMBER_OF_INTER_HARMONICS - 1. It skips numbers a per-number initializer
                // already added, so the all-number SummUp iterates a full set of keys.
                for (int j = 0; j < MAX_NUMBER_OF_INTER_HARMONICS; j++)
                {
                    if (!_interHarmonic10MinAggregation.ContainsKey(j))
                    {
                        AggregationData aggDataInterHarmonic = new RMSAggregationData(true);
                        _interHarmonic10MinAggregation.Add(j, aggDataInterHarmonic);
                    }
                }
                // The same delegate type is built from
                // SummUpInterHarmonicGroupAll10MinAggregation(bool), so this binds the single-bool
                // overload below, not the per-number one.
                delegate_SummUpAggregationParameters current = new delegate_SummUpAggregationParameters(SummUpInterHarmonic10MinAggregation);
                _aggregationDelegetas.Add(current);
            }
            // Clear runs on every call, including the first, before the quantity is added.
            _calculatedDataInterHarmonicAll10MinAggregation.Clear();
            _calculatedDataInterHarmonicAll10MinAggregation.AddQuantity(quantity);
            _calculatedDataInterHarmonicAll10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataInterHarmonicAll10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataInterHarmonicAll10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataInterHarmonicAll10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Closes one ten-minute window for all interharmonics. Each accumulator in the dictionary,
        /// including any added by the per-number initializer, is aggregated, read, cleared and
        /// filtered. Its value is then summed into the slot for its key.
        /// </summary>
        public void SummUpInterHarmonic10MinAggregation(bool doCloseCalculatedData)
        {
            // isAggregationSet prevents a second close in one call. Example: full window, suppress
            // off, close requested gives one close, inside the aggregation branch. Full window,
            // suppress on, close requested clears the accumulators and closes once below. Window
            // not full, no close requested does nothing at all.
            bool isAggregationSet = false;
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataInterHarmonicAll10MinAggregation.Status = _tenMinStatus;
                    foreach (KeyValuePair<int, AggregationData> pair in _interHarmonic10MinAggregation)
                    {
                        pair.Value.Aggregate(_tenMinCounter);
                        double val = pair.Value.AggregationValue;
                        // The value is already read into a local, so Clear cannot change it, and
                        // each accumulator starts the next window empty.
                        pair.Value.Clear();
                        val = CheckPercentageFromNominal(val, _currentMinimumNominalPercentage);
                        _calculatedDataInterHarmonicAll10MinAggregation.SummUp(pair.Key, val, _tenMinDurationInSec);
                    }
                    // Duration is added once for the whole window after the loop, besides the
                    // duration passed with each per-key SummUp.
                    _calculatedDataInterHarmonicAll10MinAggregation.AddDuration(_tenMinDurationInSec);
                    // This close happens whatever doCloseCalculatedData says.
                    _calculatedDataInterHarmonicAll10MinAggregation.CloseCalculatedData();
                    isAggregationSet = true;
                }
                else
                {
                    // In suppress mode every accumulator's samples are discarded and nothing is
                    // stored.
                    foreach (AggregationData current in _interHarmonic10MinAggregation.Values)
                    {
                        current.Clear();
                    }
                }
            }
            if (doCloseCalculatedData && !isAggregationSet)
            {
                _calculatedDataInterHarmonicAll10MinAggregation.CloseCalculatedData();
            }
        }
        #endregion 

        #region CalculatedDataInterHarmonicGroupRMS10MinAggregation section
        /// <summary>
        /// Group RMS counterpart of the per-number interharmonic initializer. Its creation block
        /// runs only while _isInterHarmonicGroupRMS10MinAggregationNeeded is false. The group
        /// all-number initializer also raises that flag without creating the per-number result
        /// dictionary, so this initializer must run first.
        /// </summary>
        public void InitializeCalculatedDataInterHarmonicGroup10MinAggregation(int interHarmonicNumber,
            QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            if (!_isInterHarmonicGroupRMS10MinAggregationNeeded)
            {
                _isInterHarmonicGroupRMS10MinAggregationNeeded = true;
                _isSummUpInterHarmonicGroupRMS10MinAggregation = true;
                _interHarmonicGroup10MinAggregation = new Dictionary<int, AggregationData>();
                _calculatedDataInterHarmonicGroupRMS10MinAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
            }

            // A repeat call clears and reuses the existing holder and accumulator, then adds the
            // new quantity to it.
            if (_calculatedDataInterHarmonicGroupRMS10MinAggregation.ContainsKey(interHarmonicNumber))
            {
                _calculatedDataInterHarmonicGroupRMS10MinAggregation[interHarmonicNumber].Clear();
            }
            else
            {
                AggregationData aggDataInterHarmonicGroup = new RMSAggregationData(true);
                CalculatedDataAggregationHarmonic uaCalcInterHarmonicGroupRMS = new CalculatedDataAggregationHarmonic(numberOfGroups, avgType);
                _interHarmonicGroup10MinAggregation.Add(interHarmonicNumber, aggDataInterHarmonicGroup);
                _calculatedDataInterHarmonicGroupRMS10MinAggregation.Add(interHarmonicNumber, uaCalcInterHarmonicGroupRMS);
            }
            _calculatedDataInterHarmonicGroupRMS10MinAggregation[interHarmonicNumber].AddQuantity(quantity);
            _calculatedDataInterHarmonicGroupRMS10MinAggregation[interHarmonicNumber].StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataInterHarmonicGroupRMS10MinAggregation[interHarmonicNumber].EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataInterHarmonicGroupRMS10MinAggregation[interHarmonicNumber].StartTimeList = _tenMinStartTimeList;
            _calculatedDataInterHarmonicGroupRMS10MinAggregation[interHarmonicNumber].EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Follows the per-number interharmonic SummUp over the group dictionaries. It aggregates
        /// and stores only for a full, unsuppressed window, and always clears the accumulator when
        /// the window is full. When the window is not full, it closes the holder on request only.
        /// </summary>
        public void SummUpInterHarmonicGroup10MinAggregation(int interHarmonicNumber, bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    // This path sets the status from _tenMinStatus, like the interharmonic path.
                    _calculatedDataInterHarmonicGroupRMS10MinAggregation[interHarmonicNumber].Status = _tenMinStatus;
                    _interHarmonicGroup10MinAggregation[interHarmonicNumber].Aggregate(_tenMinCounter);
                    double val = _interHarmonicGroup10MinAggregation[interHarmonicNumber].AggregationValue;
                    val = CheckPercentageFromNominal(val, _currentMinimumNominalPercentage);
                    _calculatedDataInterHarmonicGroupRMS10MinAggregation[interHarmonicNumber].SummUp(val, _tenMinDurationInSec, true);
                }
                _interHarmonicGroup10MinAggregation[interHarmonicNumber].Clear();
            }
            else
            {
                if (doCloseCalculatedData)
                {
                    _calculatedDataInterHarmonicGroupRMS10MinAggregation[interHarmonicNumber].CloseCalculatedData();
                }
            }
        }

        /// <summary>
        /// Unlike the interharmonic and subgroup all-number initializers, this one pre-creates no
        /// accumulators. The group all-number SummUp therefore covers only the numbers already in
        /// the accumulator dictionary, which is reused when the per-number group initializer has
        /// created it.
        /// </summary>
        public void InitializeCalculatedDataInterHarmonicGroupAll10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (_calculatedDataInterHarmonicGroupAllRMS10MinAggregation == null)
            {
                _isInterHarmonicGroupRMS10MinAggregationNeeded = true;
                _calculatedDataInterHarmonicGroupAllRMS10MinAggregation = new CalculatedDataAggregationAllHarmonic(50, numberOfGroups, AvgType);
                if (_interHarmonicGroup10MinAggregation == null)
                {
                    _interHarmonicGroup10MinAggregation = new Dictionary<int, AggregationData>();
                }
                // Registered once, under the same null check that guards holder creation.
                delegate_SummUpAggregationParameters current = new delegate_SummUpAggregationParameters(SummUpInterHarmonicGroupAll10MinAggregation);
                _aggregationDelegetas.Add(current);
            }
            _calculatedDataInterHarmonicGroupAllRMS10MinAggregation.Clear();
            _calculatedDataInterHarmonicGroupAllRMS10MinAggregation.AddQuantity(quantity);
            _calculatedDataInterHarmonicGroupAllRMS10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataInterHarmonicGroupAllRMS10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataInterHarmonicGroupAllRMS10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataInterHarmonicGroupAllRMS10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Closes one ten-minute window for every group number in the accumulator dictionary. The
        /// close request is acted on only when the window is not full. A full window in suppress
        /// mode clears the accumulators and leaves the holder open, and a full unsuppressed window
        /// always closes after summing.
        /// </summary>
        public void SummUpInterHarmonicGroupAll10MinAggregation(bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataInterHarmonicGroupAllRMS10MinAggregation.Status = _tenMinStatus;
                    foreach (KeyValuePair<int, AggregationData> pair in _interHarmonicGroup10MinAggregation)
                    {
                        pair.Value.Aggregate(_tenMinCounter);
                        double val = pair.Value.AggregationValue;
                        pair.Value.Clear();
                        val = CheckPercentageFromNominal(val, _currentMinimumNominalPercentage);
                        // Each key writes its own slot of the all-number holder. The window
                        // duration is added once after the loop.
                        _calculatedDataInterHarmonicGroupAllRMS10MinAggregation.SummUp(pair.Key, val, _tenMinDurationInSec);
                    }
                    _calculatedDataInterHarmonicGroupAllRMS10MinAggregation.AddDuration(_tenMinDurationInSec);
                    _calculatedDataInterHarmonicGroupAllRMS10MinAggregation.CloseCalculatedData();
                }
                else
                {
                    foreach (AggregationData current in _interHarmonicGroup10MinAggregation.Values)
                    {
                        current.Clear();
                    }
                }
            }
            else
            {
                if (doCloseCalculatedData)
                {
                    _calculatedDataInterHarmonicGroupAllRMS10MinAggregation.CloseCalculatedData();
                }
            }
        }
        #endregion

        #region CalculatedDataInterHarmonicSubGroupRMS10MinAggregation section
        /// <summary>
        /// Subgroup RMS counterpart. Its creation block runs only while
        /// _isInterHarmonicSubGroupRMS10MinAggregationNeeded is false. The subgroup all-number
        /// initializer also raises that flag without creating the per-number result dictionary, so
        /// this per-number setup must come first.
        /// </summary>
        public void InitializeCalculatedDataInterHarmonicSubGroup10MinAggregation(int interHarmonicNumber,
            QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            if (!_isInterHarmonicSubGroupRMS10MinAggregationNeeded)
            {
                _isInterHarmonicSubGroupRMS10MinAggregationNeeded = true;
                _isSummUpInterHarmonicSubGroupRMS10MinAggregation = true;
                _interHarmonicSubGroup10MinAggregation = new Dictionary<int, AggregationData>();
                _calculatedDataInterHarmonicSubGroupRMS10MinAggregation = new Dictionary<int, CalculatedDataAggregationHarmonic>();
            }

            // A repeat call for the same number clears the holder and keeps its accumulator. A new
            // number gets a fresh RMS accumulator and holder, and Add throws if the accumulator
            // key already exists.
            if (_calculatedDataInterHarmonicSubGroupRMS10MinAggregation.ContainsKey(interHarmonicNumber))
            {
                _calculatedDataInterHarmonicSubGroupRMS10MinAggregation[interHarmonicNumber].Clear();
            }
            else
            {
                AggregationData aggDataInterHarmonicSubGroup = new RMSAggregationData(true);
                CalculatedDataAggregationHarmonic uaCalcInterHarmonicSubRMSGroup = new CalculatedDataAggregationHarmonic(numberOfGroups, avgType);
                _interHarmonicSubGroup10MinAggregation.Add(interHarmonicNumber, aggDataInterHarmonicSubGroup);
                _calculatedDataInterHarmonicSubGroupRMS10MinAggregation.Add(interHarmonicNumber, uaCalcInterHarmonicSubRMSGroup);
            }
            _calculatedDataInterHarmonicSubGroupRMS10MinAggregation[interHarmonicNumber].AddQuantity(quantity);
            _calculatedDataInterHarmonicSubGroupRMS10MinAggregation[interHarmonicNumber].StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataInterHarmonicSubGroupRMS10MinAggregation[interHarmonicNumber].EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataInterHarmonicSubGroupRMS10MinAggregation[interHarmonicNumber].StartTimeList = _tenMinStartTimeList;
            _calculatedDataInterHarmonicSubGroupRMS10MinAggregation[interHarmonicNumber].EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Per-number subgroup close, with the same rules as the interharmonic and group versions.
        /// Both dictionaries must already contain InterHarmonicNumber.
        /// </summary>
        public void SummUpInterHarmonicSubGroup10MinAggregation(int InterHarmonicNumber, bool doCloseCalculatedData)
        {
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataInterHarmonicSubGroupRMS10MinAggregation[InterHarmonicNumber].Status = _tenMinStatus;
                    _interHarmonicSubGroup10MinAggregation[InterHarmonicNumber].Aggregate(_tenMinCounter);
                    double val = _interHarmonicSubGroup10MinAggregation[InterHarmonicNumber].AggregationValue;
                    val = CheckPercentageFromNominal(val, _currentMinimumNominalPercentage);
                    _calculatedDataInterHarmonicSubGroupRMS10MinAggregation[InterHarmonicNumber].SummUp(val, _tenMinDurationInSec, true);
                }
                // Cleared whenever the window is full, whether stored or suppressed, so nothing
                // carries over.
                _interHarmonicSubGroup10MinAggregation[InterHarmonicNumber].Clear();
            }
            else
            {
                if (doCloseCalculatedData)
                {
                    _calculatedDataInterHarmonicSubGroupRMS10MinAggregation[InterHarmonicNumber].CloseCalculatedData();
                }
            }
        }

        /// <summary>
        /// Subgroup all-number setup. On its first call it creates the holder, reuses or creates
        /// the accumulator dictionary, pre-creates keys and registers its SummUp once. Every call
        /// clears the holder and refreshes quantity and interval fields.
        /// </summary>
        public void InitializeCalculatedDataInterHarmonicSubGroupAll10MinAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (_calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation == null)
            {
                _isInterHarmonicSubGroupRMS10MinAggregationNeeded = true;
                _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation = new CalculatedDataAggregationAllHarmonic(50, numberOfGroups, AvgType);
                if (_interHarmonicSubGroup10MinAggregation == null)
                {
                    _interHarmonicSubGroup10MinAggregation = new Dictionary<int, AggregationData>();
                }
                // Keys 0 to 49 are filled here, with a literal bound where the interharmonic
                // version uses MAX_NUMBER_OF_INTER_HARMONICS. A per-number subgroup initializer
                // called later with a number in that range would throw on Add, so per-number setup
                // must precede this.
                for (int j = 0; j < 50; j++)
                {
                    if (!_interHarmonicSubGroup10MinAggregation.ContainsKey(j))
                    {
                        AggregationData aggDataInterHarmonicSubGroup = new RMSAggregationData(true);
                        _interHarmonicSubGroup10MinAggregation.Add(j, aggDataInterHarmonicSubGroup);
                    }
                }
                delegate_SummUpAggregationParameters current = new delegate_SummUpAggregationParameters(SummUpInterHarmonicSubGroupAll10MinAggregation);
                _aggregationDelegetas.Add(current);
            }
            _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation.Clear();
            _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation.AddQuantity(quantity);
            _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation.StartTimeInterval = _tenMinStartTimeInterval;
            _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation.EndTimeInterval = _tenMinEndTimeInterval;
            _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation.StartTimeList = _tenMinStartTimeList;
            _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation.EndTimeList = _tenMinEndTimeList;
        }

        /// <summary>
        /// Uses the same close logic as the interharmonic all-number SummUp. isAggregationSet stops
        /// a second close after the full-window branch has already closed the holder, and suppress
        /// mode only clears the accumulators.
        /// </summary>
        public void SummUpInterHarmonicSubGroupAll10MinAggregation(bool doCloseCalculatedData)
        {
            bool isAggregationSet = false;
            if (_isTenMinFull)
            {
                if (!_isSuppressMode)
                {
                    _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation.Status = _tenMinStatus;
                    foreach (KeyValuePair<int, AggregationData> pair in _interHarmonicSubGroup10MinAggregation)
                    {
                        pair.Value.Aggregate(_tenMinCounter);
                        double val = pair.Value.AggregationValue;
                        pair.Value.Clear();
                        val = CheckPercentageFromNominal(val, _currentMinimumNominalPercentage);
                        // Aggregate runs before the value is read and Clear right after, so each
                        // accumulator starts the next window empty and each key fills its own
                        // slot.
                        _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation.SummUp(pair.Key, val, _tenMinDurationInSec);
                    }
                    _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation.AddDuration(_tenMinDurationInSec);
                    _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation.CloseCalculatedData();
                    isAggregationSet = true;
                }
                else
                {
                    foreach (AggregationData current in _interHarmonicSubGroup10MinAggregation.Values)
                    {
                        current.Clear();
                    }
                }
            }
            if (doCloseCalculatedData && !isAggregationSet)
            {
                _calculatedDataInterHarmonicSubGroupAllRMS10MinAggregation.CloseCalculatedData();
            }
        }
        #endregion 

        #region Calculated Frequency 10 Sec Avg section

        /// <summary>
        /// Sets up the ten-second frequency average. The first call creates an arithmetic
        /// accumulator, not an RMS one, plus the result holder, and raises both flags; later calls
        /// reuse them. The holder is cleared only when IsResetValuesNeeded is true, whereas the
        /// ten-minute initializers clear on every call.
        /// </summary>
        public void InitializeCalculatedDataFrequency10SecAvg(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            if (!_isFrequency10SecAvgNeedd)
            {
                _calculatedDataFrequency10SecAvg = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _frequency10SecAvg = new ArithmeticAggregationData(false);
                _isFrequency10SecAvgNeedd = true;
                _isSummUpFrequency10SecAvgNeeded = true;
            }
            if (IsResetValuesNeeded)
            {
                _calculatedDataFrequency10SecAvg.Clear();
            }
            _calculatedDataFrequency10SecAvg.AddQuantity(quantity);
            // Only the frequency quantity turns on saving ten-second time intervals, and no call
            // here turns it off again.
            if (quantity == QuantityEnum.QuantityEnum_FREQ)
            {
                IsSave10SecTimeIntervals = true;
            }
            // Interval bounds and lists come from the ten-second fields, not the ten-minute ones.
            _calculatedDataFrequency10SecAvg.StartTimeInterval = _tenSecondsStartTimeInterval;
            _calculatedDataFrequency10SecAvg.EndTimeInterval = _tenSecondsEndTimeInterval;
            _calculatedDataFrequency10SecAvg.StartTimeList = _tenSecondsStartTimeList;
            _calculatedDataFrequency10SecAvg.EndTimeList = _tenSecondsEndTimeList;
        }

        /// <summary>
        /// Aggregates only when the ten-second window is full and _tenSecCounter is above 1.
        /// Example: a full window with a counter of 1 takes the else branch. Nothing is stored, the
        /// accumulator is not cleared, and the holder closes only if doCloseCalculatedData is true.
        /// Unlike the ten-minute paths, there is no suppress check and no
        /// CheckPercentageFromNominal step.
        /// </summary>
        private void SummUpFrequency10SecAvg(bool doCloseCalculatedData)
        {
            if (_isTenSecFull && (_tenSecCounter > 1))
            {
                _calculatedDataFrequency10SecAvg.Status = _tenSecStatus;
                _frequency10SecAvg.Aggregate(_tenSecCounter);
                double val = _frequency10SecAvg.AggregationValue;
                _frequency10SecAvg.Clear();
                // doCloseCalculatedData is passed on as SummUp's third argument, where the
                // ten-minute per-number paths always pass true.
                _calculatedDataFrequency10SecAvg.SummUp(val, _tenSecondsDurationInSeconds, doCloseCalculatedData);
            }
            else
            {
                if (doCloseCalculatedData)
                {
                    _calculatedDataFrequency10SecAvg.CloseCalculatedData();
                }
            }
        }
        #endregion 

        public bool IsSave3SecTimeIntervals { get; set; }
        public bool IsSave10SecTimeIntervals { get; set; }

        #region Calculated Aggregated Data

        /// <summary>
        /// Each getter returns its backing field directly, with no creation, null check or
        /// computation.
        /// </summary>
        public CalculatedDataAggregation CalculatedDataRMS3SecAggregation
        {
            get
            {
                return _calculatedDataRMS3SecAggregation;
            }
        }

        /// <summary>
        /// The backing field here is _calculatedDataDataRMS1MinAggregation, with a doubled Data,
        /// unlike its 3-second and 10-minute neighbours.
        /// </summary>
        public CalculatedDataAggregation CalculatedDataRMS1MinAggregation
        {
            get
            {
                return _calculatedDataDataRMS1MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataRMS10MinAggregation
        {
            get
            {
                return _calculatedDataRMS10MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataRMSNonFundamental3SecAggregation
        {
            get
            {
                return _calculatedDataRMSNonFundamental3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataRMSNonFundamental1MinAggregation
        {
            get
            {
                return _calculatedDataRMSNonFundamental1MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataRMSNonFundamental10MinAggregation
        {
            get
            {
                return _calculatedDataRMSNonFundamental10MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataRMSFundamental3SecAggregation
        {
            get
            {
                return _calculatedDataRMSFundamental3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataRMSFundamental10MinAggregation
        {
            get
            {
                return _calculatedDataRMSFundamental10MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataTHD3SecAggregation
        {
            get
            {
                return _calculatedDataTHD3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataTHDOdd3SecAggregation
        {
            get
            {
                return _calculatedDataTHDOdd3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataTHDEven3SecAggregation
        {
            get
            {
                return _calculatedDataTHDEven3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataTHDI3SecAggregation
        {
            get
            {
                return _calculatedDataTHDI3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataTHD10MinAggregation
        {
            get
            {
                return _calculatedDataTHD10MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataTHDOdd10MinAggregation
        {
            get
            {
                return _calculatedDataTHDOdd10MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataTHDEven10MinAggregation
        {
            get
            {
                return _calculatedDataTHDEven10MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataTHDI10MinAggregation
        {
            get
            {
                return _calculatedDataTHDI10MinAggregation;
            }
        }

        /// <summary>
        /// The backing field here is _calculatedDataDataTHD1MinAggregation, with the same doubled
        /// Data as the RMS one-minute field.
        /// </summary>
        public CalculatedDataAggregation CalculatedDataTHD1MinAggregation
        {
            get
            {
                return _calculatedDataDataTHD1MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataKFactor3SecAggregation
        {
            get
            {
                return _calculatedDataKFactor3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataKFactor10MinAggregation
        {
            get
            {
                return _calculatedDataKFactor10MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataCrestFactor3SecAggregation
        {
            get
            {
                return _calculatedDataCrestFactor3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataCrestFactor10MinAggregation
        {
            get
            {
                return _calculatedDataCrestFactor10MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataUnderDeviation3SecAggregation
        {
            get
            {
                return _calculatedDataUnderDeviation3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataUnderDeviation10MinAggregation
        {
            get
            {
                return _calculatedDataUnderDeviation10MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataOverDeviation3SecAggregation
        {
            get
            {
                return _calculatedDataOverDeviation3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataOverDeviation10MinAggregation
        {
            get
            {
                return _calculatedDataOverDeviation10MinAggregation;
            }
        }

        /// <summary>
        /// The holder returned here is created in this file, by the first call to
        /// InitializeCalculatedDataFrequency10SecAvg.
        /// </summary>
        public CalculatedDataAggregation CalculatedDataFrequency10SecAvg
        {
            get
            {
                return _calculatedDataFrequency10SecAvg;
            }
        }

        public CalculatedDataAggregation CalculatedDataPositiveSequence3SecAggregation
        {
            get
            {
                return _calculatedDataPositiveSequence3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataPositiveSequence10MinAggregation
        {
            get
            {
                return _calculatedDataPositiveSequence10MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataNegativeSequence3SecAggregation
        {
            get
            {
                return _calculatedDataNegativeSequence3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataNegativeSequence10MinAggregation
        {
            get
            {
                return _calculatedDataNegativeSequence10MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataZeroSequence3SecAggregation
        {
            get
            {
                return _calculatedDataZeroSequence3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataZeroSequence10MinAggregation
        {
            get
            {
                return _calculatedDataZeroSequence10MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataUnbalance3SecAggregation
        {
            get
            {
                return _calculatedDataUnbalance3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataUnbalance10MinAggregation
        {
            get
            {
                return _calculatedDataUnbalance10MinAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataZeroUnbalance3SecAggregation
        {
            get
            {
                return _calculatedDataZeroUnbalance3SecAggregation;
            }
        }

        public CalculatedDataAggregation CalculatedDataZeroUnbalance10MinAggregation
        {
            get
            {
                return _calculatedDataZeroUnbalance10MinAggregation;
            }
        }
        #endregion 
    }
}

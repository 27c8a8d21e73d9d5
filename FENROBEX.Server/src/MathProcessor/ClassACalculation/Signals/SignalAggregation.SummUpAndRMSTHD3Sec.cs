using System.Linq;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.ClassACalculation.Aggregation;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.Signals
{
    public partial class SignalAggregation
    {
        // Last 10-second interval index already used by a close while 10-second intervals are saved.
        private int _lastTenSecondsIndexBeforeClose = -1;
        /// <summary>
        /// aggregate data - method is called on every tick so check needs to be made if end of aggregation interval reached
        /// </summary>
        public void SummUp(bool doCloseCalculatedData)
        {
            // Marks this tick as a full tick. SummUpInSuppressMode sets the flag to true, so every
            // delegate called below sees it as false.
            _isSuppressMode = false;
            
            //iterate through all aggregations, RMS, Limit ...
            foreach (delegate_SummUpAggregationParameters summUpFunction in _aggregationDelegetas)
                summUpFunction(doCloseCalculatedData);

            // harmonic aggregations
            if (_isSummUpHarmonicGroupRMS3SecAggregation)
                foreach (int gIndex in _calculatedDataGroupHRMS3SecAggregation.Keys)
                    SummUpHarmonicGroupRMS3SecAggregation(gIndex, doCloseCalculatedData);
            if (_isSummUpHarmonicGroupRMS10MinAggregation)
                foreach (int gIndex in _calculatedDataGroupHRMS10MinAggregation.Keys)
                    SummUpHarmonicGroupRMS10MinAggregation(gIndex, doCloseCalculatedData);
            if (_isSummUpSubGroupHRMS3SecAggregation)
                foreach (int sgIndex in _calculatedDataSubGroupHRMS3SecAggregation.Keys)
                    SummUpSubGroupHRMS3SecAggregation(sgIndex, doCloseCalculatedData);
            if (_isSummUpSubGroupHRMS10MinAggregation)
                foreach (int sgIndex in _calculatedDataSubGroupHRMS10MinAggregation.Keys)
                    SummUpSubGroupHRMS10MinAggregation(sgIndex, doCloseCalculatedData);

            // harmonic percentage group and subgrup aggregations
            if (_isSummUpHarmonicGroupRMSPercentage3SecAggregation)
                foreach (int gIndex in _calculatedDataHarmonicGroupRMSPercentage3SecAggregation.Keys)
                    SummUpHarmonicGroupRMSPercentage3SecAggregation(gIndex, doCloseCalculatedData);

            if (_isSummUpHarmonicGroupRMSPercentage10MinAggregation)
                foreach (int gIndex in _calculatedDataHarmonicGroupRMSPercentage10MinAggregation.Keys)
                    SummUpHarmonicGroupRMSPercentage10MinAggregation(gIndex, doCloseCalculatedData);

            if (_isSummUpHarmonicSubGroupRMSPercentage3SecAggregation)
                foreach (int sgIndex in _calculatedDataHarmonicSubGroupRMSPercentage3SecAggregation.Keys)
                    SummUpSubGroupHRMSPercentage3SecAggregation(sgIndex, doCloseCalculatedData);

            if (_isSummUpHarmonicSubGroupRMSPercentage10MinAggregation)
                foreach (int sgIndex in _calculatedDataSubGroupHRMSPercentage10MinAggregation.Keys)
                    SummUpHarmonicSubGroupRMSPercentage10MinAggregation(sgIndex, doCloseCalculatedData);
            
            //interharmonic aggregations
            if (_isSummUpInterHarmonic3SecAggregation)
                foreach (int gIndex in _calculatedDataInterHarmonic3SecAggregation.Keys)
                    SummUpInterHarmonic3SecAggregation(gIndex, doCloseCalculatedData);
            if (_isSummUpInterHarmonic10MinAggregation)
                foreach (int gIndex in _calculatedDataInterHarmonic10MinAggregation.Keys)
                    SummUpInterHarmonic10MinAggregation(gIndex, doCloseCalculatedData);
            if (_isSummUpInterHarmonicGroupRMS3SecAggregation)
                foreach (int gIndex in _calculatedDataInterHarmonicGroupRMS3SecAggregation.Keys)
                    SummUpInterHarmonicGroup3SecAggregation(gIndex, doCloseCalculatedData);
            if (_isSummUpInterHarmonicGroupRMS10MinAggregation)
                foreach (int gIndex in _calculatedDataInterHarmonicGroupRMS10MinAggregation.Keys)
                    SummUpInterHarmonicGroup10MinAggregation(gIndex, doCloseCalculatedData);
            if (_isSummUpInterHarmonicSubGroupRMS3SecAggregation)
                foreach (int sgIndex in _calculatedDataInterHarmonicSubGroupRMS3SecAggregation.Keys)
                    SummUpInterHarmonicSubGroup3SecAggregation(sgIndex, doCloseCalculatedData);
            if (_isSummUpInterHarmonicSubGroupRMS10MinAggregation)
                foreach (int sgIndex in _calculatedDataInterHarmonicSubGroupRMS10MinAggregation.Keys)
                    SummUpInterHarmonicSubGroup10MinAggregation(sgIndex, doCloseCalculatedData);

            //frequency 10 sec average
            if (_isSummUpFrequency10SecAvgNeeded)
                SummUpFrequency10SecAvg(doCloseCalculatedData);

            // Time lists are only extended on a close, after all aggregations have summed up for
            // this tick.
            if (doCloseCalculatedData)
            {
                // 3 sec and 10 sec intervals
                if (IsSave3SecTimeIntervals)
                {
                    // When 3-second intervals are kept, the interval lists are never cleared here.
                    // lastTimeIntervalIndexBeforeClose marks the last entry already used by an
                    // earlier close. For example, with 5 entries and the marker at 1, the start
                    // comes from index 2, the end from index 4 (the newest), and the marker moves
                    // to 4.
                    if (_threeSecondsStartTimeInterval.Count > lastTimeIntervalIndexBeforeClose + 1)
                    {
                        _treeSecondsStartTimeList.Add(_threeSecondsStartTimeInterval[lastTimeIntervalIndexBeforeClose+1]);
                        // The end is always the newest end entry, not the entry paired with the
                        // chosen start. So the recorded span covers every 3-second interval since
                        // the previous close.
                        _threeSecondsEndTimeList.Add(_threeSecondsEndTimeInterval[(int)_threeSecondsEndTimeInterval.Count - 1]);
                        lastTimeIntervalIndexBeforeClose = (int)_threeSecondsStartTimeInterval.Count - 1;
                    }
                    else
                    {
                        // When no new interval arrived since the last close, zeros are added so
                        // that each close still adds exactly one start and one end entry. This
                        // keeps the lists aligned with the closed records.
                        _treeSecondsStartTimeList.Add(0);
                        _threeSecondsEndTimeList.Add(0);
                    }

                    // The duration is reset on both branches, so the next interval starts counting
                    // from zero even though the interval lists are kept.
                    _threeSecondsDurationInSeconds = 0;
                }
                else
                {
                    // Without saving, the first start and the newest end bound everything gathered
                    // since the last close. The lists are then emptied, so the next close sees
                    // only new intervals.
                    if (_threeSecondsStartTimeInterval.Count > 0)
                    {
                        _treeSecondsStartTimeList.Add(_threeSecondsStartTimeInterval[0]);

                        _threeSecondsEndTimeList.Add(_threeSecondsEndTimeInterval[(int)_threeSecondsEndTimeInterval.Count - 1]);

                        _threeSecondsStartTimeInterval.Clear();
                        _threeSecondsEndTimeInterval.Clear();
                    }
                    else
                    {
                        // Zero placeholder for a close with no 3-second interval, which keeps the
                        // start and end lists the same length.
                        _treeSecondsStartTimeList.Add(0);
                        _threeSecondsEndTimeList.Add(0);
                    }
                    _threeSecondsDurationInSeconds = 0;
                }


                // Both 10-minute interval lists are cleared once they are copied. Entries that
                // were not copied are dropped.
                if (_tenMinStartTimeInterval.Count > 0)
                {
                   // In flush mode every pending 10-minute interval is moved over as a start/end
                   // pair. Index i is read from the end list too, so the end list must hold at
                   // least as many entries as the start list.
                   if(_doFlush)
                   {
                        for(int i=0; i < _tenMinStartTimeInterval.Count;i++)
                        {
                            _tenMinStartTimeList.Add(_tenMinStartTimeInterval[i]);
                            _tenMinEndTimeList.Add(_tenMinEndTimeInterval[i]);
                        }
                   }
                   else
                   {
                        // Outside flush mode only the first pending pair is recorded. Any later
                        // pending pairs are discarded by the Clear below.
                        _tenMinStartTimeList.Add(_tenMinStartTimeInterval[0]);
                            _tenMinEndTimeList.Add(_tenMinEndTimeInterval[0]);
                    }
                    _tenMinStartTimeInterval.Clear();
                    _tenMinEndTimeInterval.Clear();
                    _tenMinDurationInSec = 0;
                }
                else
                {
                    // Zeros keep one 10-minute entry per close even when no 10-minute interval was
                    // pending. The duration is reset in either case.
                    _tenMinStartTimeList.Add(0);
                    _tenMinEndTimeList.Add(0);
                    _tenMinDurationInSec = 0;
                }
                // intervals for 10 sec frequency 
                int tenSecondsStartIndex = IsSave10SecTimeIntervals ? _lastTenSecondsIndexBeforeClose + 1 : 0;
                if (_tenSecondsStartTimeInterval.Count > tenSecondsStartIndex)
                {
                    // The 10-second span runs from the first start not yet used by a close to the
                    // newest end of the pending intervals.
                    _tenSecondsStartTimeList.Add(_tenSecondsStartTimeInterval[tenSecondsStartIndex]);

                    _tenSecondsEndTimeList.Add(_tenSecondsEndTimeInterval[(int)_tenSecondsEndTimeInterval.Count - 1]);

                    // When 10-second intervals are saved, the lists are kept and the marker moves
                    // to the newest entry, so a later close starts after it.
                    if (!IsSave10SecTimeIntervals)
                    {
                        _tenSecondsStartTimeInterval.Clear();
                        _tenSecondsEndTimeInterval.Clear();
                    }
                    else
                    {
                        _lastTenSecondsIndexBeforeClose = _tenSecondsStartTimeInterval.Count - 1;
                    }
                    _tenSecondsDurationInSeconds = 0;
                }
                else
                {
                    // Zero placeholder for a close with no 10-second interval.
                    _tenSecondsStartTimeList.Add(0);
                    _tenSecondsEndTimeList.Add(0);
                    _tenSecondsDurationInSeconds = 0;
                }
            }
        }

        /// <summary>
        /// SummUp method for 10 min calculation without 3s and limit calculation included
        /// </summary> 
        public void SummUpInSuppressMode()
        {
            
            // Marks the suppress-mode tick. The flag stays true until the next SummUp call resets
            // it.
            _isSuppressMode = true;
            //iterate through all aggregations, RMS, Limit ...
            foreach (delegate_SummUpAggregationParameters summUpFunction in _aggregationDelegetas)
                summUpFunction(false);

            // harmonic aggregations
            if (_isSummUpHarmonicGroupRMS10MinAggregation)
                foreach (int gIndex in _calculatedDataGroupHRMS10MinAggregation.Keys)
                    SummUpHarmonicGroupRMS10MinAggregation(gIndex, false);
            if (_isSummUpSubGroupHRMS10MinAggregation)
                foreach (int sgIndex in _calculatedDataSubGroupHRMS10MinAggregation.Keys)
                    SummUpSubGroupHRMS10MinAggregation(sgIndex, false);

            // harmonic percentage group and subgrup aggregations
            if (_isSummUpHarmonicGroupRMSPercentage10MinAggregation)
                foreach (int gIndex in _calculatedDataHarmonicGroupRMSPercentage10MinAggregation.Keys)
                    SummUpHarmonicGroupRMSPercentage10MinAggregation(gIndex, false);
            if (_isSummUpHarmonicSubGroupRMSPercentage10MinAggregation)
                foreach (int sgIndex in _calculatedDataSubGroupHRMSPercentage10MinAggregation.Keys)
                    SummUpHarmonicSubGroupRMSPercentage10MinAggregation(sgIndex, false);

            //interharmonic aggregations
            if (_isSummUpInterHarmonic10MinAggregation)
                foreach (int gIndex in _calculatedDataInterHarmonic10MinAggregation.Keys)
                    SummUpInterHarmonic10MinAggregation(gIndex, false);
            if (_isSummUpInterHarmonicGroupRMS10MinAggregation)
                foreach (int gIndex in _calculatedDataInterHarmonicGroupRMS10MinAggregation.Keys)
                    SummUpInterHarmonicGroup10MinAggregation(gIndex, false);
            if (_isSummUpInterHarmonicSubGroupRMS10MinAggregation)
                foreach (int sgIndex in _calculatedDataInterHarmonicSubGroupRMS10MinAggregation.Keys)
                    SummUpInterHarmonicSubGroup10MinAggregation(sgIndex, false);
        }


        #region RMS
        /// <summary>
        /// Init Calcualted Data RMS 3Sec Aggregation
        /// </summary> 
        public void InitializeCalculatedDataRMS3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            // The first call creates the aggregation objects and registers the sum-up delegate.
            // Later calls only add a quantity, so the delegate is never registered twice.
            if (!_isRMS3SecAggregationNeeded)
            {
                _calculatedDataRMS3SecAggregation = new CalculatedDataAggregation(numberOfGroups, avgType);
                _RMS3SecAggregation = new RMSAggregationData(false);
                // No 10-minute-start seed is pending right after creation.
                _RMS3SecAggregation10MinStart = null;
                _isRMS3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters sumAggregation = SummUpRMS3SecAggregation;
                _aggregationDelegetas.Add(sumAggregation);
            }

            // Clears accumulated values before the quantity is added, so a reset does not discard
            // the quantity being added now.
            if (IsResetValuesNeeded)
            {
                _calculatedDataRMS3SecAggregation.Clear();
            }
            // Adds this call's quantity to the aggregation.
            _calculatedDataRMS3SecAggregation.AddQuantity(quantity);
            // Hands the aggregation the class's shared 3-second interval and time-list fields. The
            // Clear calls in SummUp act on these same lists.
            _calculatedDataRMS3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataRMS3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataRMS3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataRMS3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }


        /// <summary>
        /// Runs once per tick through the delegate list. Nothing is summed until a full 3-second
        /// block is ready. On a close tick without a full block, the aggregation is still closed so
        /// the close is not skipped.
        /// </summary>
        public void SummUpRMS3SecAggregation(bool doCloseCalculatedData)
        {
            if (_isThreeSecondsFull)
            {
                _calculatedDataRMS3SecAggregation.Status = _threeSecondsStatus;

                // The block value is read before the aggregator is reseeded or cleared. Reversing
                // these steps would report the next block's data instead.
                _RMS3SecAggregation.Aggregate(_threeSecondsCounter);
                var threeSecondsAggregateValue = _RMS3SecAggregation.AggregationValue;

                // A pending 10-minute-start value seeds the next block instead of an empty
                // aggregator. It is used once and then set back to null.
                if (_RMS3SecAggregation10MinStart != null)
                {
                    _RMS3SecAggregation.UpdateNewData(_RMS3SecAggregation10MinStart);
                    _RMS3SecAggregation10MinStart = null;
                }
                else
                {
                    _RMS3SecAggregation.Clear();
                }

                // The status was set above, before SummUp, so the value is summed with the status
                // of the block it belongs to.
                _calculatedDataRMS3SecAggregation.SummUp(threeSecondsAggregateValue, _threeSecondsDurationInSeconds,
                    doCloseCalculatedData,0);
            }
            else if (doCloseCalculatedData)
            {
                // This tick has no full block, so the data is closed with whatever was already
                // summed.
                _calculatedDataRMS3SecAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Init Calcualted Data RMS Non Fundamental 3Sec Aggregation
        /// </summary> 
        public void InitializeCalculatedDataRMSNonFundamental3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            // Same one-time creation and delegate registration as the RMS 3-second aggregation.
            if (!_isRMSNonFundamental3SecAggregationNeeded)
            {
                _calculatedDataRMSNonFundamental3SecAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _RMSNonFundamental3SecAggregation = new RMSAggregationData(false);
                _RMSNonFundamental3SecAggregation10MinStart = null;
                _isRMSNonFundamental3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters sumAggregation =
                    SummUpRMSNonFundamental3SecAggregation;
                _aggregationDelegetas.Add(sumAggregation);
            }

            // The reset happens before this call's quantity is added.
            if (IsResetValuesNeeded)
            {
                _calculatedDataRMSNonFundamental3SecAggregation.Clear();
            }
            _calculatedDataRMSNonFundamental3SecAggregation.AddQuantity(quantity);
            _calculatedDataRMSNonFundamental3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataRMSNonFundamental3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataRMSNonFundamental3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataRMSNonFundamental3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }

        /// <summary>
        /// Summ up RMS Non Fundamental 3Sec Aggregation
        /// </summary> 
        public void SummUpRMSNonFundamental3SecAggregation(bool doCloseCalculatedData)
        {
            // Only a full 3-second block is summed. A close without one still closes the data.
            if (_isThreeSecondsFull)
            {
                _calculatedDataRMSNonFundamental3SecAggregation.Status = _threeSecondsStatus;

                // The value is read before the aggregator is reseeded or cleared.
                _RMSNonFundamental3SecAggregation.Aggregate(_threeSecondsCounter);
                var threeSecondsAggregateValue = _RMSNonFundamental3SecAggregation.AggregationValue;

                // A pending 10-minute-start value seeds the next block and is used only once.
                if (_RMSNonFundamental3SecAggregation10MinStart != null)
                {
                    _RMSNonFundamental3SecAggregation.UpdateNewData(_RMSNonFundamental3SecAggregation10MinStart);
                    _RMSNonFundamental3SecAggregation10MinStart = null;
                }
                else
                {
                    _RMSNonFundamental3SecAggregation.Clear();
                }

                _calculatedDataRMSNonFundamental3SecAggregation.SummUp(threeSecondsAggregateValue,
                    _threeSecondsDurationInSeconds, doCloseCalculatedData,0);
            }
            else if (doCloseCalculatedData)
            {
                // This tick has no full block, so the data is closed with what was already summed.
                _calculatedDataRMSNonFundamental3SecAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Init Calcualted Data RMS Fundamental 3Sec Aggregation
        /// </summary> 
        public void InitializeCalculatedDataRMSFundamental3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            // The first call creates the aggregation and registers its delegate once.
            if (!_isRMSFundamental3SecAggregationNeeded)
            {
                _calculatedDataRMSFundamental3SecAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _RMSFundamental3SecAggregation = new RMSAggregationData(false);
                _RMSFundamental3SecAggregation10MinStart = null;
                _isRMSFundamental3SecAggregationNeeded = true;
                delegate_SummUpAggregationParameters sumAggregation =
                    SummUpRMSFundamental3SecAggregation;
                _aggregationDelegetas.Add(sumAggregation);
            }

            if (IsResetValuesNeeded)
            {
                _calculatedDataRMSFundamental3SecAggregation.Clear();
            }
            _calculatedDataRMSFundamental3SecAggregation.AddQuantity(quantity);
            _calculatedDataRMSFundamental3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataRMSFundamental3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataRMSFundamental3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataRMSFundamental3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }

        /// <summary>
        /// Summ up RMS Fundamental 3Sec Aggregation
        /// </summary> 
        public void SummUpRMSFundamental3SecAggregation(bool doCloseCalculatedData)
        {
            // Only a full 3-second block is summed. A close without one still closes the data.
            if (_isThreeSecondsFull)
            {
                _calculatedDataRMSFundamental3SecAggregation.Status = _threeSecondsStatus;
                // The value is read before the aggregator is reseeded or cleared.
                _RMSFundamental3SecAggregation.Aggregate(_threeSecondsCounter);
                var threeSecondsAggregateValue = _RMSFundamental3SecAggregation.AggregationValue;

                // A pending 10-minute-start value seeds the next block and is used only once.
                if (_RMSFundamental3SecAggregation10MinStart != null)
                {
                    _RMSFundamental3SecAggregation.UpdateNewData(_RMSFundamental3SecAggregation10MinStart);
                    _RMSFundamental3SecAggregation10MinStart = null;
                }
                else
                {
                    _RMSFundamental3SecAggregation.Clear();
                }

                _calculatedDataRMSFundamental3SecAggregation.SummUp(threeSecondsAggregateValue,
                    _threeSecondsDurationInSeconds, doCloseCalculatedData,0);
            }
            else if (doCloseCalculatedData)
            {
                _calculatedDataRMSFundamental3SecAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Init Calcualted Data THD 3Sec Aggregation
        /// </summary> 
        public void InitializeCalculatedDataTHD3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            // The first call creates the aggregation and registers its delegate once.
            if (!_isTHD3SecAggregationNeeded)
            {
                _calculatedDataTHD3SecAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _THD3SecAggregation = new RMSAggregationData(false);
                _THD3SecAggregation10MinStart = null;
                _isTHD3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters sumAggregation = SummUpTHD3SecAggregation;
                _aggregationDelegetas.Add(sumAggregation);
            }

            if (IsResetValuesNeeded)
            {
                _calculatedDataTHD3SecAggregation.Clear();
            }

            _calculatedDataTHD3SecAggregation.AddQuantity(quantity);
            _calculatedDataTHD3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataTHD3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataTHD3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataTHD3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }

        /// <summary>
        /// Summ up THD 3Sec Aggregation
        /// </summary> 
        public void SummUpTHD3SecAggregation(bool doCloseCalculatedData)
        {
            // Only a full 3-second block is summed. A close without one still closes the data.
            if (_isThreeSecondsFull)
            {
                _calculatedDataTHD3SecAggregation.Status = _threeSecondsStatus;

                // The value is read before the aggregator is reseeded or cleared.
                _THD3SecAggregation.Aggregate(_threeSecondsCounter);
                var threeSecondsAggregateValue = _THD3SecAggregation.AggregationValue;

                // A pending 10-minute-start value seeds the next block and is used only once.
                if (_THD3SecAggregation10MinStart != null)
                {
                    _THD3SecAggregation.UpdateNewData(_THD3SecAggregation10MinStart);
                    _THD3SecAggregation10MinStart = null;
                }
                else
                {
                    _THD3SecAggregation.Clear();
                }

                _calculatedDataTHD3SecAggregation.SummUp(threeSecondsAggregateValue, _threeSecondsDurationInSeconds,
                    doCloseCalculatedData,0);
            }
            else if (doCloseCalculatedData)
            {
                _calculatedDataTHD3SecAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Init Calcualted Data THD Odd 3Sec Aggregation
        /// </summary> 
        public void InitializeCalculatedDataTHDOdd3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            // The first call creates the aggregation and registers its delegate once.
            if (!_isTHDOdd3SecAggregationNeeded)
            {
                _calculatedDataTHDOdd3SecAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _THDOdd3SecAggregation = new RMSAggregationData(false);
                _THDOdd3SecAggregation10MinStart = null;
                _isTHDOdd3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters sumAggregation =
                    SummUpTHDOdd3SecAggregation;
                _aggregationDelegetas.Add(sumAggregation);
            }
            if (IsResetValuesNeeded)
            {
                _calculatedDataTHDOdd3SecAggregation.Clear();
            }

            _calculatedDataTHDOdd3SecAggregation.AddQuantity(quantity);
            _calculatedDataTHDOdd3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataTHDOdd3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataTHDOdd3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataTHDOdd3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }

        /// <summary>
        /// Summ up 3Sec aggreation for THD Odd
        /// </summary>
        /// <param name="doCloseCalculatedData"></param>
        public void SummUpTHDOdd3SecAggregation(bool doCloseCalculatedData)
        {
            // Only a full 3-second block is summed. A close without one still closes the data.
            if (_isThreeSecondsFull)
            {
                _calculatedDataTHDOdd3SecAggregation.Status = _threeSecondsStatus;

                // The value is read before the aggregator is reseeded or cleared.
                _THDOdd3SecAggregation.Aggregate(_threeSecondsCounter);
                var aggValue = _THDOdd3SecAggregation.AggregationValue;

                // A pending 10-minute-start value seeds the next block and is used only once.
                if (_THDOdd3SecAggregation10MinStart != null)
                {
                    _THDOdd3SecAggregation.UpdateNewData(_THDOdd3SecAggregation10MinStart);
                    _THDOdd3SecAggregation10MinStart = null;
                }
                else
                {
                    _THDOdd3SecAggregation.Clear();
                }

                _calculatedDataTHDOdd3SecAggregation.SummUp(aggValue, _threeSecondsDurationInSeconds,
                    doCloseCalculatedData,0);
            }
            else if (doCloseCalculatedData)
            {
                _calculatedDataTHDOdd3SecAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Init Calcualted Data THD Even 3Sec Aggregation
        /// </summary> 
        public void InitializeCalculatedDataTHDEven3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            // The first call creates the aggregation and registers its delegate once.
            if (!_isTHDEven3SecAggregationNeeded)
            {
                _calculatedDataTHDEven3SecAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _THDEven3SecAggregation = new RMSAggregationData(false);
                _THDEven3SecAggregation10MinStart = null;
                _isTHDEven3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters sumAggregation =
                    SummUpTHDEven3SecAggregation;
                _aggregationDelegetas.Add(sumAggregation);
            }
            if (IsResetValuesNeeded)
            {
                _calculatedDataTHDEven3SecAggregation.Clear();
            }

            _calculatedDataTHDEven3SecAggregation.AddQuantity(quantity);
            _calculatedDataTHDEven3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataTHDEven3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataTHDEven3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataTHDEven3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }

        /// <summary>
        /// Summ up 3Sec aggreation for THD Even
        /// </summary>
        /// <param name="doCloseCalculatedData"></param>
        public void SummUpTHDEven3SecAggregation(bool doCloseCalculatedData)
        {
            // Only a full 3-second block is summed. A close without one still closes the data.
            if (_isThreeSecondsFull)
            {
                _calculatedDataTHDEven3SecAggregation.Status = _threeSecondsStatus;

                // The value is read before the aggregator is reseeded or cleared.
                _THDEven3SecAggregation.Aggregate(_threeSecondsCounter);
                var aggValue = _THDEven3SecAggregation.AggregationValue;

                // A pending 10-minute-start value seeds the next block and is used only once.
                if (_THDEven3SecAggregation10MinStart != null)
                {
                    _THDEven3SecAggregation.UpdateNewData(_THDEven3SecAggregation10MinStart);
                    _THDEven3SecAggregation10MinStart = null;
                }
                else
                {
                    _THDEven3SecAggregation.Clear();
                }

                _calculatedDataTHDEven3SecAggregation.SummUp(aggValue, _threeSecondsDurationInSeconds,
                    doCloseCalculatedData,0);
            }
            else if (doCloseCalculatedData)
            {
                _calculatedDataTHDEven3SecAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Init Calcualted Data THDI 3Sec Aggregation
        /// </summary> 
        public void InitializeCalculatedDataTHDI3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType avgType)
        {
            // The first call creates the aggregation and registers its delegate once.
            if (!_isTHDI3SecAggregationNeeded)
            {
                _calculatedDataTHDI3SecAggregation = new CalculatedDataAggregation(numberOfGroups, avgType);
                _THDI3SecAggregation = new RMSAggregationData(false);
                _THDI3SecAggregation10MinStart = null;
                _isTHDI3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters sumAggregation = SummUpTHDI3SecAggregation;
                _aggregationDelegetas.Add(sumAggregation);
            }

            if (IsResetValuesNeeded)
            {
                _calculatedDataTHDI3SecAggregation.Clear();
            }

            _calculatedDataTHDI3SecAggregation.AddQuantity(quantity);
            _calculatedDataTHDI3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataTHDI3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataTHDI3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataTHDI3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }

        /// <summary>
        /// Summ up 3Sec aggreation for THDI
        /// </summary>
        /// <param name="doCloseCalculatedData"></param>
        public void SummUpTHDI3SecAggregation(bool doCloseCalculatedData)
        {
            // Only a full 3-second block is summed. A close without one still closes the data.
            if (_isThreeSecondsFull)
            {
                _calculatedDataTHDI3SecAggregation.Status = _threeSecondsStatus;

                // The value is read before the aggregator is reseeded or cleared.
                _THDI3SecAggregation.Aggregate(_threeSecondsCounter);
                var aggValue = _THDI3SecAggregation.AggregationValue;

                // A pending 10-minute-start value seeds the next block and is used only once.
                if (_THDI3SecAggregation10MinStart != null)
                {
                    _THDI3SecAggregation.UpdateNewData(_THDI3SecAggregation10MinStart);
                    _THDI3SecAggregation10MinStart = null;
                }
                else
                {
                    _THDI3SecAggregation.Clear();
                }

                _calculatedDataTHDI3SecAggregation.SummUp(aggValue, _threeSecondsDurationInSeconds,
                    doCloseCalculatedData,0);
            }
            else if (doCloseCalculatedData)
            {
                _calculatedDataTHDI3SecAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Init Calcualted Data KFactor 3Sec Aggregation
        /// </summary> 
        public void InitializeCalculatedDataKFactor3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            // The first call creates the aggregation and registers its delegate once.
            if (!_isKFactor3SecAggregationNeeded)
            {
                _calculatedDataKFactor3SecAggregation = new CalculatedDataAggregation(numberOfGroups, AvgType);
                _kFactor3SecAggregation = new RMSAggregationData(false);
                _kFactor3SecAggregation10MinStart = null;
                _isKFactor3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters sumAggregation =
                    SummUpKFactor3SecAggregation;
                _aggregationDelegetas.Add(sumAggregation);
            }

            if (IsResetValuesNeeded)
            {
                _calculatedDataKFactor3SecAggregation.Clear();
            }

            _calculatedDataKFactor3SecAggregation.AddQuantity(quantity);
            _calculatedDataKFactor3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataKFactor3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataKFactor3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataKFactor3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }

        /// <summary>
        /// Summ up 3Sec aggreation for kf
        /// </summary>
        /// <param name="doCloseCalculatedData"></param>
        public void SummUpKFactor3SecAggregation(bool doCloseCalculatedData)
        {
            // Only a full 3-second block is summed. A close without one still closes the data.
            if (_isThreeSecondsFull)
            {
                _calculatedDataKFactor3SecAggregation.Status = _threeSecondsStatus;

                // The value is read before the aggregator is reseeded or cleared.
                _kFactor3SecAggregation.Aggregate(_threeSecondsCounter);
                var aggValue = _kFactor3SecAggregation.AggregationValue;

                // A pending 10-minute-start value seeds the next block and is used only once.
                if (_kFactor3SecAggregation10MinStart != null)
                {
                    _kFactor3SecAggregation.UpdateNewData(_kFactor3SecAggregation10MinStart);
                    _kFactor3SecAggregation10MinStart = null;
                }
                else
                {
                    _kFactor3SecAggregation.Clear();
                }

                _calculatedDataKFactor3SecAggregation.SummUp(aggValue, _threeSecondsDurationInSeconds,
                    doCloseCalculatedData,0);
            }
            else if (doCloseCalculatedData)
            {
                _calculatedDataKFactor3SecAggregation.CloseCalculatedData();
            }
        }

        /// <summary>
        /// Init Calcualted Data Crest Factor 3Sec Aggregation
        /// </summary> 
        public void InitializeCalculatedDataCrestFactor3SecAggregation(QuantityEnum quantity, int numberOfGroups, AvgCalculationType AvgType)
        {
            // The first call creates the aggregation and registers its delegate once. The
            // registration sits on the same line as the delegate assignment.
            if (!_isCrestFactor3SecAggregationNeeded)
            {
                _calculatedDataCrestFactor3SecAggregation = new CalculatedDataAggregation(numberOfGroups,AvgType);
                _crestFactor3SecAggregation = new RMSAggregationData(false);
                _crestFactor3SecAggregation10MinStart = null;
                _isCrestFactor3SecAggregationNeeded = true;

                delegate_SummUpAggregationParameters sumAggregation =
                    SummUpCrestFactor3SecAggregation; _aggregationDelegetas.Add(sumAggregation);
            }

            // The reset happens before this call's quantity is added.
            if (IsResetValuesNeeded)
            {
                _calculatedDataCrestFactor3SecAggregation.Clear();
            }

            _calculatedDataCrestFactor3SecAggregation.AddQuantity(quantity);
            _calculatedDataCrestFactor3SecAggregation.StartTimeInterval = _threeSecondsStartTimeInterval;
            _calculatedDataCrestFactor3SecAggregation.EndTimeInterval = _threeSecondsEndTimeInterval;
            _calculatedDataCrestFactor3SecAggregation.StartTimeList = _treeSecondsStartTimeList;
            _calculatedDataCrestFactor3SecAggregation.EndTimeList = _threeSecondsEndTimeList;
        }

        #endregion
    }
}

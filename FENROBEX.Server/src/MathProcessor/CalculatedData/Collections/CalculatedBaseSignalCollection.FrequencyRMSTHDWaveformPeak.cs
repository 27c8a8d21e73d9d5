//******************************************************************
//           Base  Signal  Calculation Data  Collection             *
//******************************************************************
using System;
using System.Linq;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.ClassACalculation.Signals;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Server.MathProcessor.CalculatedData.Collections
{
    public partial class CalculatedBaseSignalCollection
    {
        #region  -------------- Harmonics

        /// <summary>
        /// Gathers per-cycle power-quality values into one accumulator per measured parameter and
        /// passes cycle-count changes on to those accumulators. Each Initiate method creates its
        /// accumulator on the first call and registers that parameter's summing handler, and for
        /// most parameters a cycle-count handler, in two shared delegate lists; it then adds the
        /// requested quantity on every call. SummUpCycleSignal and UpdateNumOfCycles walk those
        /// lists in registration order, so a cycle reaches only parameters that were initiated.
        /// Flicker and waveform cycle statistics are not registered and are fed by direct calls.
        /// Most handlers cast the cycle directly to the signal type they read, so a cycle of
        /// another type throws InvalidCastException.
        /// </summary>
        public CalculatedDataHarmonic SingleRMSPercentageHarmonicsSubGroupCalculation(int interHarmonicNumber)
        {
            // The inter-harmonic number is used as an index with no range check here, so the
            // caller must pass a number valid for the backing collection.
            return (_calculatedDataSingleHRMSPercentageSubGroup[interHarmonicNumber]); 
        }

        /// <summary>
        /// Returns the stored all-harmonics subgroup accumulator as it is; nothing in this section
        /// creates or replaces it.
        /// </summary>
        public CalculatedDataAllHarmonic CalculatedDataAllHRMSPercentageSubGroup => _calculatedDataAllHRMSPercentageSubGroup;



        /// <summary>
        /// Looks up the per-harmonic group accumulator by harmonic number, again with no range
        /// check before the index is applied.
        /// </summary>
        public CalculatedDataHarmonic SingleRMSPercentageHarmonicsGroupCalculation(int harmonicNumber)
        {
            return (_calculatedDataSingleHRMSPercentageGroup[harmonicNumber]); 
        }

        /// <summary>
        /// Exposes the group counterpart of CalculatedDataAllHRMSPercentageSubGroup, returning the
        /// field directly.
        /// </summary>
        public CalculatedDataAllHarmonic CalculatedDataRMSPercentageHarmonicsGroupAll => _calculatedDataAllHRMSPercentageGroup;
        #endregion

        #region  --------------FrequencyPhase ----------------

        /// <summary>
        /// This is the accumulator that InitiateFrequencyPhaseCalculatedData creates and
        /// FrequencyByPhaseSummUp feeds, so it stays unset until that initiation has run.
        /// </summary>
        public BaseCalculatedData CalculatedDataFrequencyPhase => _calculatedDataFrequencyPhase;

        #endregion

        #region Summary
        /// <summary>
        /// Sends one cycle to every registered summing handler, in the order their Initiate methods
        /// first ran; with nothing registered it does nothing. binaryIndex is forwarded, but every
        /// handler in this section passes 0 to its accumulator. An exception in one handler stops
        /// the later handlers for this cycle.
        /// </summary>
        public void SummUpCycleSignal(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex = 0)
        {
            foreach (delegate_SummUpParameters summUpParameters in _summUpParameterList)
            {
                summUpParameters(cycle, duration, doCloseSummary, binaryIndex);
            }
        }

        /// <summary>
        /// Broadcasts a new cycle count only to accumulators that registered a cycle-count handler.
        /// The waveform sections never register one, and flicker and cycle statistics are in
        /// neither list, so none of those see the change.
        /// </summary>
        public void UpdateNumOfCycles(int numOfCycles)
        {
            foreach (delegate_UpdateNumOfCycles updateNumOfCycles in _updateNumOfCyclesList)
            {
                updateNumOfCycles(numOfCycles);
            }
        }

        #endregion

        #region --------------Flicker ----------------

        /// <summary>
        /// Creates the flicker accumulator once and reuses it afterwards. DoPST can only be
        /// switched on here: a later call with doPST false leaves an earlier true in place. The
        /// nominal voltage and frequency are applied again on every call, so the values from the
        /// last call win.
        /// </summary>
        public void InitiateFlickerCalculatedData(QuantityEnum quantity, bool doPST, BaseFrequencyEnum freqNominal, double voltageNominal)
        {
            if (_flickerCalculation == null)
            {
                _flickerCalculation = new FlickerCalculatedData();
            }
            if (doPST)
            {
                _flickerCalculation.DoPST = true;
            }
            _flickerCalculation.InitNominals(voltageNominal, freqNominal);
        }

        /// <summary>
        /// Not in the delegate list, so the caller must invoke it directly, and only after
        /// InitiateFlickerCalculatedData, because the accumulator is used without a null check. The
        /// cycle must be a SignalCycleVirtualChannel; its flicker waveform is passed with start and
        /// end times instead of a duration.
        /// </summary>
        public void FlickersSummUp(ICycleSignal cycle, long startTime, long endTime, bool doCloseSummary)
        {
            _flickerCalculation.AddCycleWaveform(((SignalCycleVirtualChannel)cycle).WaveformFlicker, startTime, endTime, doCloseSummary);
        }

        #endregion --------------Flicker ----------------

        #region  --------------Frequency  ----------------


        /// <summary>
        /// Sets the pattern used by every parameter section below. The null check makes the
        /// accumulator and its two handlers exist once, so initiating several quantities adds them
        /// to one accumulator without SummUpCycleSignal summing the same cycle twice.
        /// numberOfCycles and avgType take effect only on the first call.
        /// </summary>
        public void InitiateFrequencyCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_frequencyCalculation == null)
            {
                _frequencyCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                // The handler is bound to this instance's method, so it reads whatever accumulator
                // the field holds when the list is walked.
                delegate_SummUpParameters _delegateSummUpFrequency = new delegate_SummUpParameters(FrequencySummUp);
                _summUpParameterList.Add(_delegateSummUpFrequency);
                delegate_UpdateNumOfCycles _frequencyUpdateNumOfCycles = new delegate_UpdateNumOfCycles(FrequencyUpdtaeNumOfCycles);
                _updateNumOfCyclesList.Add(_frequencyUpdateNumOfCycles);
            }
            // Runs on every call, including the first, so each requested quantity reaches the
            // shared accumulator; how a repeated quantity is treated is decided by
            // BaseCalculatedData.
            _frequencyCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Requires a SignalCycleFrequency. Its frequency value is summed with the cycle duration,
        /// and 0 replaces the incoming binaryIndex.
        /// </summary>
        public void FrequencySummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            _frequencyCalculation.SummUp(((SignalCycleFrequency)cycle).FrequencyValue, duration, doCloseSummary, 0);
        }

        public void FrequencyUpdtaeNumOfCycles(int numOfCycles)
        {
            _frequencyCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion Frequency----------------

        #region  --------------FrequencyByPhase----------------

        /// <summary>
        /// Same create-once-and-register scheme as the plain frequency section, but it fills the
        /// accumulator exposed through CalculatedDataFrequencyPhase and uses the half-cycle handler
        /// below.
        /// </summary>
        public void InitiateFrequencyPhaseCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            if (_calculatedDataFrequencyPhase == null)
            {
                _calculatedDataFrequencyPhase = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters _delegateSummUpFrequencyPhase = new delegate_SummUpParameters(FrequencyByPhaseSummUp);
                _summUpParameterList.Add(_delegateSummUpFrequencyPhase);
                delegate_UpdateNumOfCycles _frequencyUpdateNumOfCycles = new delegate_UpdateNumOfCycles(FrequencyByPhaseUpdtaeNumOfCycles);
                _updateNumOfCyclesList.Add(_frequencyUpdateNumOfCycles);
            }
            _calculatedDataFrequencyPhase.AddQuantity(quantity);
        }
        /// <summary>
        /// Casts with as, and does so before the flag check, so the skipped call never reads the
        /// cycle. While _isFirstCycleInNewDOAfterPrevDO is set, the flag is cleared and the method
        /// returns, so exactly one cycle is dropped: nothing is summed and the stored neighbour
        /// values are left as they were.
        /// </summary>
        public void FrequencyByPhaseSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalHalfCycle signalHalfCycle = cycle as SignalHalfCycle;
            if (_isFirstCycleInNewDOAfterPrevDO)
            {
                _isFirstCycleInNewDOAfterPrevDO = false;
                return;
            }
            // Only the first signal's frequency is summed. Both neighbour values go into fields
            // that every summed cycle overwrites; this method writes them but never reads them.
            double freqValue = signalHalfCycle.FreqByPhaseValueOfFirstSignal;
            _prevValueFreqByPhase = signalHalfCycle.FreqByPhaseValueOfFirstSignal;
            _nextValueFreqByPhase = signalHalfCycle.FreqByPhaseValueOfFollowSignal;
            _calculatedDataFrequencyPhase.SummUp(freqValue, duration, doCloseSummary, 0);
        }

        public void FrequencyByPhaseUpdtaeNumOfCycles(int numOfCycles)
        {
            _calculatedDataFrequencyPhase.UpdateNumOfCycles(numOfCycles);
        }
        #endregion

        #region --------------RMS  ----------------

        /// <summary>
        /// RMS here is the cycle value including DC; the next two sections keep the fundamental and
        /// non-fundamental parts in their own accumulators, each initiated on its own.
        /// </summary>
        public void InitiateRMSCalculatedData(int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_RMSCalculation == null)
            {
                _RMSCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters _delegateSummUpRMS = new delegate_SummUpParameters(RMSSummUp);
                _summUpParameterList.Add(_delegateSummUpRMS);
                delegate_UpdateNumOfCycles _RMSUpdateNumOfCycles = new delegate_UpdateNumOfCycles(RMSUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_RMSUpdateNumOfCycles);
            }
            _RMSCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Any ICycleBase is accepted; the value is weighted by duration, and binaryIndex is
        /// replaced by 0.
        /// </summary>
        public void RMSSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            _RMSCalculation.SummUp(((ICycleBase)cycle).RMSValueWithDC, duration, doCloseSummary, 0);
        }

        public void RMSUpdateNumOfCycles(int numOfCycles)
        {
            _RMSCalculation.UpdateNumOfCycles(numOfCycles);
        }


        #endregion --------------RMS----------------

        #region --------------RMSNonFundamental    ----------------

        /// <summary>
        /// Same scheme as the RMS section, for the non-fundamental RMS part; it has its own
        /// accumulator and handler pair.
        /// </summary>
        public void InitiateRMSNonFundamentalCalculatedData(int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_RMSNonFundamentalCalculation == null)
            {
                _RMSNonFundamentalCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters _delegateSummUpRMSNonFundamental = new delegate_SummUpParameters(RMSNonFundamentalSummUp);
                _summUpParameterList.Add(_delegateSummUpRMSNonFundamental);
                delegate_UpdateNumOfCycles _RMSUpdateNumOfCycles = new delegate_UpdateNumOfCycles(RMSNonFundamentalUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_RMSUpdateNumOfCycles);
            }
            _RMSNonFundamentalCalculation.AddQuantity(quantity);
        }
        public void RMSNonFundamentalSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            // Reads RMSNonFundamentalValue from the same ICycleBase cast that the RMS handler
            // uses.
            _RMSNonFundamentalCalculation.SummUp(((ICycleBase)cycle).RMSNonFundamentalValue, duration, doCloseSummary, 0);
        }

        public void RMSNonFundamentalUpdateNumOfCycles(int numOfCycles)
        {
            _RMSNonFundamentalCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion RMSNonFundamental    ----------------


        #region --------------RMSFundamental    ----------------

        /// <summary>
        /// Same scheme again, for the fundamental RMS part, with a separate accumulator.
        /// </summary>
        public void InitiateRMSFundamentalCalculatedData(int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_RMSFundamentalCalculation == null)
            {
                _RMSFundamentalCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters _delegateSummUpRMSFundamental = new delegate_SummUpParameters(RMSFundamentalSummUp);
                _summUpParameterList.Add(_delegateSummUpRMSFundamental);
                delegate_UpdateNumOfCycles _RMSUpdateNumOfCycles = new delegate_UpdateNumOfCycles(RMSFundamentalUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_RMSUpdateNumOfCycles);
            }
            _RMSFundamentalCalculation.AddQuantity(quantity);
        }

        public void RMSFundamentalSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            // Reads RMSFundamentalValue, so each of the three RMS accumulators gets its own
            // property from the same cycle.
            _RMSFundamentalCalculation.SummUp(((ICycleBase)cycle).RMSFundamentalValue, duration, doCloseSummary, 0);
        }

        public void RMSFundamentalUpdateNumOfCycles(int numOfCycles)
        {
            _RMSFundamentalCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion RMSFundamental    ----------------


        #region --------------THDMain    ----------------

        /// <summary>
        /// The overall, odd and even THD sections share this structure and each reads a different
        /// ICycleBase property, so any of them can be initiated without the others.
        /// </summary>
        public void InitiateTHDCalculatedData(int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_THDCalculation == null)
            {
                _THDCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters _delegateSummUpTHD = new delegate_SummUpParameters(THDSummUp);
                _summUpParameterList.Add(_delegateSummUpTHD);
                delegate_UpdateNumOfCycles _THDUpdateNumOfCycles = new delegate_UpdateNumOfCycles(THDUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_THDUpdateNumOfCycles);
            }
            _THDCalculation.AddQuantity(quantity);
        }

        public void THDSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            // Sums the cycle's THDValue weighted by duration; binaryIndex is replaced by 0 as in
            // the other handlers.
            _THDCalculation.SummUp(((ICycleBase)cycle).THDValue, duration, doCloseSummary, 0);
        }

        public void THDUpdateNumOfCycles(int numOfCycles)
        {
            _THDCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion THDMain    ----------------


        #region --------------THDOdd    ----------------

        /// <summary>
        /// Odd-order THD section; its own accumulator and handler pair are registered once.
        /// </summary>
        public void InitiateTHDOddCalculatedData(int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_THDOddCalculation == null)
            {
                _THDOddCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters _delegateSummUpTHDOdd = new delegate_SummUpParameters(THDOddSummUp);
                _summUpParameterList.Add(_delegateSummUpTHDOdd);
                delegate_UpdateNumOfCycles _THDOddUpdateNumOfCycles = new delegate_UpdateNumOfCycles(THDOddUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_THDOddUpdateNumOfCycles);
            }
            _THDOddCalculation.AddQuantity(quantity);
        }

        public void THDOddSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            // Reads THDOddValue from an ICycleBase cast.
            _THDOddCalculation.SummUp(((ICycleBase)cycle).THDOddValue, duration, doCloseSummary, 0);
        }

        public void THDOddUpdateNumOfCycles(int numOfCycles)
        {
            _THDOddCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion THDOdd    ----------------


        #region --------------THDEven   ----------------

        /// <summary>
        /// Even-order THD section, built the same way as the odd one.
        /// </summary>
        public void InitiateTHDEvenCalculatedData(int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_THDEvenCalculation == null)
            {
                _THDEvenCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters _delegateSummUpTHDEven = new delegate_SummUpParameters(THDEvenSummUp);
                _summUpParameterList.Add(_delegateSummUpTHDEven);
                delegate_UpdateNumOfCycles _THDEvenUpdateNumOfCycles = new delegate_UpdateNumOfCycles(THDEvenUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_THDEvenUpdateNumOfCycles);
            }
            _THDEvenCalculation.AddQuantity(quantity);
        }

        public void THDEvenSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            // Reads THDEvenValue from an ICycleBase cast.
            _THDEvenCalculation.SummUp(((ICycleBase)cycle).THDEvenValue, duration, doCloseSummary, 0);
        }

        public void THDEvenUpdateNumOfCycles(int numOfCycles)
        {
            _THDEvenCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion THDEven  ----------------


        #region --------------THDI    ----------------

        /// <summary>
        /// Registration follows the THD sections, but the handler below needs a different signal
        /// type.
        /// </summary>
        public void InitiateTHDICalculatedData(int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_THDICalculation == null)
            {
                _THDICalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters _delegateSummUpTHDI = new delegate_SummUpParameters(THDISummUp);
                _summUpParameterList.Add(_delegateSummUpTHDI);
                delegate_UpdateNumOfCycles _THDIUpdateNumOfCycles = new delegate_UpdateNumOfCycles(THDIUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_THDIUpdateNumOfCycles);
            }
            _THDICalculation.AddQuantity(quantity);
        }

        public void THDISummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            // Casts to SignalClassABase instead of ICycleBase, so a collection with THDI initiated
            // must be fed only cycles of that type, or every SummUpCycleSignal call throws here.
            _THDICalculation.SummUp(((SignalClassABase)cycle).THDIValue, duration, doCloseSummary, 0);
        }

        public void THDIUpdateNumOfCycles(int numOfCycles)
        {
            _THDICalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion THDI    ----------------


        #region --------------KFactor    ----------------

        /// <summary>
        /// The cycle-count handler for this section is KFUpdateNumOfCycles; it is registered
        /// alongside the summing handler exactly like the others.
        /// </summary>
        public void InitiateKFactorCalculatedData(int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_kFactorCalculation == null)
            {
                _kFactorCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters _delegateSummUpKFactor = new delegate_SummUpParameters(KFactorSummUp);
                _summUpParameterList.Add(_delegateSummUpKFactor);
                delegate_UpdateNumOfCycles _kFactorUpdateNumOfCycles = new delegate_UpdateNumOfCycles(KFUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_kFactorUpdateNumOfCycles);
            }
            _kFactorCalculation.AddQuantity(quantity);
        }

        public void KFactorSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            // Reads KFactorValue from an ICycleBase cast, weighted by duration.
            _kFactorCalculation.SummUp(((ICycleBase)cycle).KFactorValue, duration, doCloseSummary, 0);
        }

        public void KFUpdateNumOfCycles(int numOfCycles)
        {
            _kFactorCalculation.UpdateNumOfCycles(numOfCycles);
        }
        #endregion KFactor----------------

        #region --------------CrestFactor   ----------------

        /// <summary>
        /// Crest factor follows the same create-once scheme with a single-value accumulator.
        /// </summary>
        public void InitiateCrestFactorCalculatedData(int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_crestFactorCalculation == null)
            {
                _crestFactorCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters _delegateSummUpCrestFactor = new delegate_SummUpParameters(CrestFactorSummUp);
                _summUpParameterList.Add(_delegateSummUpCrestFactor);
                delegate_UpdateNumOfCycles _CrestFactorUpdateNumOfCycles = new delegate_UpdateNumOfCycles(CrestFactorUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_CrestFactorUpdateNumOfCycles);
            }
            _crestFactorCalculation.AddQuantity(quantity);
        }

        public void CrestFactorSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            // Reads CrestFactorValue from an ICycleBase cast; the capitalised parameter names do
            // not change how the delegate list calls it.
            _crestFactorCalculation.SummUp(((ICycleBase)Cycle).CrestFactorValue, duration, DoCloseSummary, 0);
        }

        public void CrestFactorUpdateNumOfCycles(int numOfCycles)
        {
            _crestFactorCalculation.UpdateNumOfCycles(numOfCycles);
        }
        #endregion CrestFactor----------------


        #region --------------UnderDeviation   ----------------

        /// <summary>
        /// Att is the quantity to add. As elsewhere, it is added on every call, while the
        /// accumulator and both handlers are created only on the first.
        /// </summary>
        public void InitiateUnderDeviationCalculatedData(int NumberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum Att, FENROBEX.Data.Measurements.Enums.AvgCalculationType AvgType)
        {
            if (_underDeviationCalculation == null)
            {
                _underDeviationCalculation = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters _delegateSummUpUnderDev = new delegate_SummUpParameters(UnderDeviationSummUp);
                _summUpParameterList.Add(_delegateSummUpUnderDev);
                delegate_UpdateNumOfCycles _underDevUpdateNumOfCycles = new delegate_UpdateNumOfCycles(UnderDeviationUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_underDevUpdateNumOfCycles);
            }
            _underDeviationCalculation.AddQuantity(Att);
        }

        public void UnderDeviationSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            // Like THDI, this needs a SignalClassABase cycle, not just an ICycleBase.
            _underDeviationCalculation.SummUp(((SignalClassABase)Cycle).UnderDeviationValue, duration, DoCloseSummary, 0);
        }

        public void UnderDeviationUpdateNumOfCycles(int numOfCycles)
        {
            _underDeviationCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion UnderDeviation   ----------------


        #region --------------OverDeviation   ----------------

        /// <summary>
        /// Over-deviation mirrors the under-deviation section, with its own accumulator.
        /// </summary>
        public void InitiateOverDeviationCalculatedData(int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_overDeviationCalculation == null)
            {
                _overDeviationCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters _delegateSummUpOverDev = new delegate_SummUpParameters(OverDeviationSummUp);
                _summUpParameterList.Add(_delegateSummUpOverDev);
                delegate_UpdateNumOfCycles _overDevUpdateNumOfCycles = new delegate_UpdateNumOfCycles(OverDeviationUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_overDevUpdateNumOfCycles);
            }
            _overDeviationCalculation.AddQuantity(quantity);
        }

        public void OverDeviationSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            // Also casts to SignalClassABase, so it has the same signal-type requirement as the
            // under-deviation and THDI handlers.
            _overDeviationCalculation.SummUp(((SignalClassABase)Cycle).OverDeviationValue, duration, DoCloseSummary, 0);
        }

        public void OverDeviationUpdateNumOfCycles(int numOfCycles)
        {
            _overDeviationCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion OverDeviation   ----------------

        #region --------------Waveform   ----------------

        /// <summary>
        /// Waveform accumulators take no cycle count, averaging type or quantity, and register only
        /// a summing handler, so UpdateNumOfCycles never reaches them.
        /// </summary>
        public void InitiateWaveformCalculatedData()
        {
            if (_waveformCalculation == null)
            {
                _waveformCalculation = new CalculatedDataWaveform();
                delegate_SummUpParameters _delegateWaveform = new delegate_SummUpParameters(WaveformSummUp);
                _summUpParameterList.Add(_delegateWaveform);
            }
        }

        public void WaveformSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            // Appends the cycle's waveform. duration, the close-summary flag and binaryIndex are
            // all ignored, so closing a summary through SummUpCycleSignal does not change this
            // accumulator.
            _waveformCalculation.AddWaveform(((SignalCycleVirtualChannel)Cycle).WaveformValue);
        }
        #endregion 

        #region --------------WaveformFundamental ----------------

        /// <summary>
        /// Same single-handler scheme as the raw waveform section, kept in a separate
        /// CalculatedDataWaveform.
        /// </summary>
        public void InitiateWaveformFundamentalCalculatedData()
        {
            if (_waveformFundamentalCalculation == null)
            {
                _waveformFundamentalCalculation = new CalculatedDataWaveform();
                delegate_SummUpParameters _delegateWaveformFundamental = new delegate_SummUpParameters(WaveformFundamentalSummUp);
                _summUpParameterList.Add(_delegateWaveformFundamental);
            }
        }

        public void WaveformFundamentalSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            // Appends the fundamental waveform of a SignalCycleVirtualChannel; the other arguments
            // are ignored.
            _waveformFundamentalCalculation.AddWaveform(((SignalCycleVirtualChannel)Cycle).WaveformFundamentalValue);
        }

        #endregion --------------WaveformFundamental ----------------

        #region --------------WaveformHarmonics ----------------

        /// <summary>
        /// Same single-handler scheme, for the harmonics waveform.
        /// </summary>
        public void InitiateWaveformHarmonicsCalculatedData()
        {
            if (_waveformHarmonicsCalculation == null)
            {
                _waveformHarmonicsCalculation = new CalculatedDataWaveform();
                delegate_SummUpParameters _delegateWaveformHarmonics = new delegate_SummUpParameters(WaveformHarmonicsSummUp);
                _summUpParameterList.Add(_delegateWaveformHarmonics);
            }
        }

        public void WaveformHarmonicsSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            // Appends the harmonics waveform of a SignalCycleVirtualChannel; the other arguments
            // are ignored.
            _waveformHarmonicsCalculation.AddWaveform(((SignalCycleVirtualChannel)Cycle).WaveformHarmonicsValue);
        }

        #endregion --------------WaveformHarmonics----------------

        #region --------------WaveformCycleStatistics ----------------

        /// <summary>
        /// Created once with the first nominal passed; later calls, even with a different nominal,
        /// leave it as it is. It is not registered in either delegate list, so it is fed only
        /// through the two methods below.
        /// </summary>
        public void InitiateWaveformCycleStatisticsCalculatedData(double nominal)
        {
            if (_waveformCycleStatisticsCalculation == null)
            {
                _waveformCycleStatisticsCalculation = new CalculatedDataAggregationWaveCycStat(nominal);
            }
        }

        /// <summary>
        /// Does nothing until InitiateWaveformCycleStatisticsCalculatedData has run, unlike
        /// FlickersSummUp, which needs its accumulator to exist. The raw waveform goes in with its
        /// time span and duration; binaryIndex is ignored.
        /// </summary>
        public void WaveformCycleStatisticsBinarySummUp(ICycleSignal cycle, long startTime, long endTime, double duration, int binaryIndex = 0)
        {
            if (_waveformCycleStatisticsCalculation != null)
            {
                _waveformCycleStatisticsCalculation.AddBinaryWaveformCycle(((SignalCycleVirtualChannel)cycle).WaveformValue, startTime, endTime, duration);
            }
        }
        /// <summary>
        /// Same guard, but it feeds the summary side of the same accumulator and passes doflash
        /// through.
        /// </summary>
        public void WaveformCycleStatisticsSummarySummUp(ICycleSignal cycle, long startTime, long endTime, double duration, bool doflash, int binaryIndex = 0)
        {
            if (_waveformCycleStatisticsCalculation != null)
            {
                _waveformCycleStatisticsCalculation.AddSummaryWaveformCycle(((SignalCycleVirtualChannel)cycle).WaveformValue, startTime, endTime, duration, doflash);
            }
        }
        #endregion --------------WaveformCycleStatisticsValue----------------


        #region --------------PeakCalculation   ----------------

        /// <summary>
        /// Peak data is kept in a CalculatedDataPeak built from the cycle count only, which holds a
        /// minimum and a maximum where the BaseCalculatedData sections hold a single value.
        /// </summary>
        public void InitiatePeakCalculatedData(int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_peakCalculation == null)
            {
                _peakCalculation = new CalculatedDataPeak(numberOfCycles);
                delegate_SummUpParameters _delegateSummUpPeak = new delegate_SummUpParameters(PeakSummUp);
                _summUpParameterList.Add(_delegateSummUpPeak);
                delegate_UpdateNumOfCycles _peakUpdateNumOfCycles = new delegate_UpdateNumOfCycles(PeakUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_peakUpdateNumOfCycles);
            }
            _peakCalculation.AddQuantity(quantity);
        }

        public void PeakSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            // Passes the minimum and maximum peaks with the close flag but no duration, so peaks
            // are not weighted by time here.
            _peakCalculation.SummUp(((SignalCycleVirtualChannel)cycle).MinPeak, ((SignalCycleVirtualChannel)cycle).MaxPeak, doCloseSummary);
        }

        public void PeakUpdateNumOfCycles(int numOfCycles)
        {
            _peakCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion 

        #region --------------PeakVector   ----------------
        /// <summary>
        /// Unlike the peak section above, the peak vector uses a BaseCalculatedData with the
        /// averaging type, because its handler reduces each cycle to one number.
        /// </summary>
        public void InitiatePeakVectorData(int NumberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum Att, FENROBEX.Data.Measurements.Enums.AvgCalculationType AvgType)
        {
            if (_peakVectorCalculation == null)
            {
                _peakVectorCalculation = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters _delegateSummUpPeakVector = new delegate_SummUpParameters(PeakVectorSummUp);
                _summUpParameterList.Add(_delegateSummUpPeakVector);
                delegate_UpdateNumOfCycles _peakVectorUpdateNumOfCycles = new delegate_UpdateNumOfCycles(PeakVectorUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_peakVectorUpdateNumOfCycles);
            }
            _peakVectorCalculation.AddQuantity(Att);
        }

        public void PeakVectorSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            // Keeps the larger absolute value of the two peaks: MinPeak -320 and MaxPeak 310 give
            // 320, which is then summed with the duration like any single value.
            double value = Math.Max(Math.Abs(((ICycleBase)Cycle).MinPeak), Math.Abs(((ICycleBase)Cycle).MaxPeak));
            _peakVectorCalculation.SummUp(value, duration, DoCloseSummary, 0);
        }

        public void PeakVectorUpdateNumOfCycles(int numOfCycles)
        {
            _peakVectorCalculation.UpdateNumOfCycles(numOfCycles);
        }
        #endregion


        #region --------------PeakFundamentalCalculation   ----------------

        /// <summary>
        /// Fundamental peaks follow the min/max peak scheme with a separate CalculatedDataPeak.
        /// </summary>
        public void InitiatePeakFundamentalCalculatedData(int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_peakFundamentalCalculation == null)
            {
                _peakFundamentalCalculation = new CalculatedDataPeak(numberOfCycles);
                delegate_SummUpParameters _delegateSummUpPeakFundamental = new delegate_SummUpParameters(PeakFundamentalSummUp);
                _summUpParameterList.Add(_delegateSummUpPeakFundamental);
                delegate_UpdateNumOfCycles _peakFundamentalUpdateNumOfCycles = new delegate_UpdateNumOfCycles(PeakFundamentalUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_peakFundamentalUpdateNumOfCycles);
            }
            _peakFundamentalCalculation.AddQuantity(quantity);
        }

        public void PeakFundamentalSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            // Reads the fundamental minimum and maximum from a SignalCycleVirtualChannel, again
            // without a duration.
            _peakFundamentalCalculation.SummUp(((SignalCycleVirtualChannel)cycle).MinPeakFundamental, ((SignalCycleVirtualChannel)cycle).MaxPeakFundamental, doCloseSummary);
        }
        public void PeakFundamentalUpdateNumOfCycles(int numOfCycles)
        {
            _peakFundamentalCalculation.UpdateNumOfCycles(numOfCycles);
        }

        #endregion --------------PeakFundamentalCalculation ----------------

        #region --------------PeakHarmonicsCalculation   ----------------

        /// <summary>
        /// Harmonic peaks use the same min/max scheme, registering PeakHarmonicsSummUp and
        /// PeakHarmonicsUpdateNumOfCycles once with a CalculatedDataPeak built from the cycle
        /// count.
        /// </summary>
        public void InitiatePeakHarmonicsCalculatedData(int numberOfCycles, FENROBEX.Data.Measurements.Enums.QuantityEnum quantity, FENROBEX.Data.Measurements.Enums.AvgCalculationType avgType)
        {
            if (_peakHarmonicsCalculation == null)
            {
                _peakHarmonicsCalculation = new CalculatedDataPeak(numberOfCycles);
                delegate_SummUpParameters _delegateSummUpPeakHarmonics = new delegate_SummUpParameters(PeakHarmonicsSummUp);
                _summUpParameterList.Add(_delegateSummUpPeakHarmonics);
                delegate_UpdateNumOfCycles _peakHarmonicsUpdateNumOfCycles = new delegate_UpdateNumOfCycles(PeakHarmonicsUpdateNumOfCycles);
                _updateNumOfCyclesList.Add(_peakHarmonicsUpdateNumOfCycles);
            }
            _peakHarmonicsCalculation.AddQuantity(quantity);
        }
        #endregion
    }
}

/*
 * Produces half-cycle sequence and unbalance results for a three-phase cycle by pairing it with
 * the cycle that follows. Calculate reads the requested measures from the stored
 * CalculateParameters and picks one of three paths. If there is no follow cycle, or it equals the
 * current one, only the current SignalCycleTriple is used. If HalfCycleUtils says any phase needs
 * it, a half-cycle waveform is built and measured. Otherwise the two cycles' values are combined
 * by a weighted helper that also takes their L1 frequencies. Per-measure valid flags let each
 * result be computed once and skipped until ResetClaculationsOfFollowSignal clears them.
 * CheckParameters must run before Calculate.
 */
using System;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.CycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;
using FENROBEX.Server.MathProcessor.Data;
using FENROBEX.Server.MathProcessor.Utils;

namespace FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.HalfCycleSignals
{
    /// <summary>
    /// Each result is exposed as an array whose length tells which path filled it: one element when
    /// only the current cycle was used, two when a follow cycle took part.
    /// </summary>
    public class SignalHalfCycleTriple : ICycleSignal
    {
        /// <summary>
        /// Current cycle; every calculation path reads it, and the first constructor is the only
        /// one that sets it.
        /// </summary>
        SignalCycleTriple _signal;
        /// <summary>
        /// Cycle after the current one, set by SetNextSignale; null means the single-cycle path is
        /// taken.
        /// </summary>
        SignalCycleTriple _followSignal;
        /// <summary>
        /// Cached triple built from the current and follow waveforms; BuildHalfCycleSignal fills it
        /// only while it is null.
        /// </summary>
        SignalCycleTriple _halfCycleSignal;
        /// <summary>
        /// Passed to HalfCycleUtils so it can demand the waveform path regardless of what the
        /// channel data would decide.
        /// </summary>
        bool _isForceHalfCycleWaveformCalc;

        /// <summary>
        /// Set by the caller through SetNextSignale; when true the follow cycle is ignored, as if
        /// it were absent.
        /// </summary>
        bool _isEqualSignals;
        /// <summary>
        /// Each measure has a valid flag and a result array. A true flag makes
        /// CheckParametersToCalc skip that measure, so the array keeps its earlier content.
        /// </summary>
        bool _isHalfCyclePositiveSequenceValid;
        double[] _halfCyclePositiveSequenceValue;

        bool _isHalfCycleNegativeSequenceValid;
        double[] _halfCycleNegativeSequenceValue;

        bool _isHalfCycleZeroSequenceValid;
        double[] _halfCycleZeroSequenceValue;


        bool _isHalfCycleUnbalanceValid;
        double[] _halfCycleUnbalanceValue;

        bool _isHalfCycleZeroUnbalanceValid;
        double[] _halfCycleZeroUnbalanceValue;

        bool _isDeltaTopology;
        /// <summary>
        /// The _calc flags hold the pending work for the current Calculate call. Each path clears a
        /// flag once its measure is stored, and the flags are passed to CalulateUnbalance so it is
        /// asked only for pending measures.
        /// </summary>
        bool _calcPositiveSequence;
        bool _calcNegativeSequence;
        bool _calcZeroSequence;
        bool _calcUnbalance;
        bool _calcZeroUnbalance;
        /// <summary>
        /// False only in the parameterless constructor, where Calculate returns at once.
        /// </summary>
        bool _doCalculation;
        /// <summary>
        /// Required by CheckParametersToCalc and by the waveform check; Calculate dereferences it,
        /// so CheckParameters must be called first.
        /// </summary>
        CalculateParameters _params;
        /// <summary>
        /// The result arrays are left unassigned, so every window property returns null until a
        /// Calculate call fills it.
        /// </summary>
        public SignalHalfCycleTriple(SignalCycleTriple signal, bool forceHalfCycleWaveformCalc,bool isDeltaTopology)
        {
            _signal = signal;
            _followSignal = null;
            _halfCycleSignal = null;

            _isHalfCyclePositiveSequenceValid = false;
            
            _isHalfCycleNegativeSequenceValid = false;
            
            _isHalfCycleZeroSequenceValid = false;
            
            
            _isHalfCycleUnbalanceValid = false;

            _isHalfCycleZeroUnbalanceValid = false;
            _isDeltaTopology = isDeltaTopology;
            _calcPositiveSequence = false;
            _calcNegativeSequence = false;
            _calcZeroSequence = false;
            _calcUnbalance = false;
            _calcZeroUnbalance = false;
            _doCalculation = true;

            _isForceHalfCycleWaveformCalc = forceHalfCycleWaveformCalc;
        }


        /// <summary>
        /// Builds an inert instance: there is no current cycle, every window is a two-element array
        /// of zeros, and every measure is marked valid. Calculate therefore does nothing, and these
        /// zeros are what callers read.
        /// </summary>
        public SignalHalfCycleTriple()
        {
            _followSignal = null;
            _halfCycleSignal = null;

   
            
            _calcPositiveSequence = false;
            _calcNegativeSequence = false;
            _calcZeroSequence = false;
            _calcUnbalance = false;
            _calcZeroUnbalance = false;
            _isDeltaTopology = false;
            _doCalculation = false;

            _halfCyclePositiveSequenceValue = new double[2];

            _halfCycleNegativeSequenceValue = new double[2];

            _halfCycleZeroSequenceValue = new double[2];


            _halfCycleUnbalanceValue = new double[2];


            _halfCycleZeroUnbalanceValue = new double[2];

            _isHalfCyclePositiveSequenceValid = true;

            _isHalfCycleNegativeSequenceValid = true;

            _isHalfCycleZeroSequenceValid = true;

            _isHalfCycleUnbalanceValid = true;

            _isHalfCycleZeroUnbalanceValid = true;

        }
        public bool IsEqualSignals
        {
            get { return _isEqualSignals; }
        }

        public double[] HalfCyclePositiveSequenceWindow
        {
            get { return _halfCyclePositiveSequenceValue; }
        }

        public double[] HalfCycleNegativeSequenceWindow
        {
            get { return _halfCycleNegativeSequenceValue; }
        }

        public double[] HalfCycleZeroSequenceWindow
        {
            get { return _halfCycleZeroSequenceValue; }
        }

        public double[] HalfCycleUnbalanceWindow
        {
            get { return _halfCycleUnbalanceValue; }
        }

        public double[] HalfCycleZeroUnbalanceWindow
        {
            get { return _halfCycleZeroUnbalanceValue; }
        }


        public bool IsCalcFlicker
        {
            get { return false;}
        }

        /// <summary>
        /// This explicit implementation has its own storage and is separate from the public
        /// property above, which always returns false. What a caller sees depends on whether it
        /// goes through ICycleSignal.
        /// </summary>
        bool ICycleSignal.IsCalcFlicker
        {
            get;set;
        }

        /// <summary>
        /// Replaces the follow cycle without touching the valid flags. Results already computed
        /// stay in place until ResetClaculationsOfFollowSignal runs, so a new follow cycle only
        /// changes the output after a reset.
        /// </summary>
        public void SetNextSignale(SignalCycleTriple followSignal, bool isNewSignalEqualToPrevCycle)
        {

            _followSignal = followSignal;
            _isEqualSignals = isNewSignalEqualToPrevCycle;
        }


        public void CheckParameters(CalculateParameters parameterss)
        {
            _params = parameterss;
        }
        public void InitTimes(long startTime, long endTime)
        {
            
        }

        /// <summary>
        /// Dispatches to one calculation path per call. The order of the checks matters: the
        /// single-cycle case must come before CheckIfNeedToCalculateHalfCycleWaveForm, which
        /// dereferences _followSignal.
        /// </summary>
        public void Calculate()
        {
            if (!_doCalculation)
            {
                return;
            }
			 
            // Returns early when every requested measure is already valid or none is requested.
            // For example, with only positive sequence enabled, the first call computes it and the
            // second call finds it valid and returns here.
            if (!CheckParametersToCalc())
            {
                return;
            }
            // An equal follow cycle adds nothing, so it is handled like a missing one and each
            // result gets one element.
            if (_followSignal == null || _isEqualSignals)
            {
                CalculateBasedOnFirstSignalOnly();
                return;
            }
			
           // The waveform path needs a built half-cycle signal before its values can be read,
           // hence this build-then-calculate order.
           if (CheckIfNeedToCalculateHalfCycleWaveForm())
           {
               BuildHalfCycleSignal();
               CalculateWithWaveForm();
               return;

           }
           CalculateWithAVG_NotLastCycle();
        }

        /// <summary>
        /// Clears every result and the cached half-cycle signal, so the next Calculate recomputes
        /// each requested measure and rebuilds the waveform if needed. Windows return null until
        /// then. The follow cycle and the equality flag are kept.
        /// </summary>
        public void ResetClaculationsOfFollowSignal()
        {
            _isHalfCyclePositiveSequenceValid = false;

            _isHalfCycleNegativeSequenceValid = false;

            _isHalfCycleZeroSequenceValid = false;

            _isHalfCycleUnbalanceValid = false;
            _isHalfCycleZeroUnbalanceValid = false;

            _halfCyclePositiveSequenceValue = null;

            _halfCycleNegativeSequenceValue = null;

            _halfCycleZeroSequenceValue = null;

            _halfCycleUnbalanceValue = null;
            _halfCycleZeroUnbalanceValue = null;
            _halfCycleSignal = null;
        }

        /// <summary>
        /// Sets a _calc flag only for measures that are enabled in the parameters and not yet
        /// valid. It returns true if at least one measure is pending.
        /// </summary>
        bool CheckParametersToCalc()
        {
            _calcPositiveSequence = _params.DoPosistiveSequenceHalfCycle && !_isHalfCyclePositiveSequenceValid;
            _calcNegativeSequence = _params.DoNegativeSequenceHalfCycle && !_isHalfCycleNegativeSequenceValid;
            _calcZeroSequence = _params.DoZeroSequenceHalfCycle && !_isHalfCycleZeroSequenceValid;
            _calcUnbalance = _params.DoUnbalanceHalfCycle && !_isHalfCycleUnbalanceValid;
            _calcZeroUnbalance = _params.DoZeroUnbalanceHalfCycle && !_isHalfCycleZeroUnbalanceValid;

            return _calcPositiveSequence || _calcNegativeSequence || _calcZeroSequence || _calcUnbalance ||
                   _calcZeroUnbalance;
        }

        /// <summary>
        /// Runs the HalfCycleUtils check on each phase's current and follow channels, passing the
        /// force flag and the DC-in-RMS setting. One phase answering true is enough to take the
        /// waveform path for all three phases.
        /// </summary>
        bool CheckIfNeedToCalculateHalfCycleWaveForm()
        {
           var c1= HalfCycleUtils.CheckIfNeedToBuildHalfCycleWaveForm(_signal.L1.SignalCycleVirtualChannel,
                _followSignal.L1.SignalCycleVirtualChannel,_isForceHalfCycleWaveformCalc,_params.IncludeDCInRMS);
           var c2 = HalfCycleUtils.CheckIfNeedToBuildHalfCycleWaveForm(_signal.L2.SignalCycleVirtualChannel,
                _followSignal.L2.SignalCycleVirtualChannel, _isForceHalfCycleWaveformCalc, _params.IncludeDCInRMS);
           var c3 = HalfCycleUtils.CheckIfNeedToBuildHalfCycleWaveForm(_signal.L3.SignalCycleVirtualChannel,
                _followSignal.L3.SignalCycleVirtualChannel, _isForceHalfCycleWaveformCalc, _params.IncludeDCInRMS);

            return c1 | c2 | c3;
        }

        void BuildHalfCycleSignal()
        {
            // The built signal is cached. After ResetClaculationsOfFollowSignal the waveform is
            // built again from the current follow signal.
            if (_halfCycleSignal == null)
            {
               
                // Each phase's half-cycle channel comes from that phase's current and follow
                // channels only, so the phases stay independent until they are joined in one
                // triple.
                var vch1 = HalfCycleUtils.BuildHalfCycleSignal(_signal.L1.SignalCycleVirtualChannel, _followSignal.L1.SignalCycleVirtualChannel);
                var vch2 = HalfCycleUtils.BuildHalfCycleSignal(_signal.L2.SignalCycleVirtualChannel, _followSignal.L2.SignalCycleVirtualChannel);
                var vch3 = HalfCycleUtils.BuildHalfCycleSignal(_signal.L3.SignalCycleVirtualChannel, _followSignal.L3.SignalCycleVirtualChannel);

                var vch1_freq = new CycleCalculations.OneCycleSignals.BaseSignals.SignalCycleVirtualChannelWithFreq(vch1, 0);
                var vch2_freq = new CycleCalculations.OneCycleSignals.BaseSignals.SignalCycleVirtualChannelWithFreq(vch2, 0);
                var vch3_freq = new CycleCalculations.OneCycleSignals.BaseSignals.SignalCycleVirtualChannelWithFreq(vch3, 0);

                // The built triple uses the same delta or wye topology as this object and receives
                // the same parameters before it is measured.
                _halfCycleSignal = new SignalCycleTriple(vch1_freq, vch2_freq, vch3_freq,_isDeltaTopology);
                _halfCycleSignal.CheckParameters(_params);
            }
        }

        /// <summary>
        /// Used when a follow cycle is present, it differs from the current one, and no phase needs
        /// a waveform.
        /// </summary>
        void CalculateWithAVG_NotLastCycle()
        {
            double val;
            double half_val = double.NaN;
            double followFreq = double.NaN;
            // L1 frequencies of both cycles are the frequency inputs to every weighted value
            // below, whichever measure is being combined.
            var p1 = _signal.L1.Frequency;
            var p2 = _followSignal.L1.Frequency;

           

            // Both cycles are asked for the same pending measures before any value is read, so
            // each property below reads a result from this call's request.
            _signal.CalulateUnbalance(_calcPositiveSequence, _calcNegativeSequence, _calcZeroSequence, _calcUnbalance, _calcZeroUnbalance);
            _followSignal.CalulateUnbalance(_calcPositiveSequence, _calcNegativeSequence, _calcZeroSequence, _calcUnbalance, _calcZeroUnbalance);

            if (_calcPositiveSequence)
            {
                val = _signal.PositiveSequenceValue;
                half_val = _followSignal.PositiveSequenceValue;

                
                // Combines the current and follow values with their frequencies through
                // HalfCycleUtils. Element 0 keeps the current cycle's own value, and element 1
                // holds the combined one.
                followFreq = HalfCycleUtils.CalcWightedHalfCycleValue(val, half_val, p1, p2);

               
                // A fresh array is allocated rather than written in place, so an array a caller
                // got earlier from the window property is left unchanged.
                _halfCyclePositiveSequenceValue = new double[2];

                _halfCyclePositiveSequenceValue[0] = val;
                _halfCyclePositiveSequenceValue[1] = followFreq;

                _isHalfCyclePositiveSequenceValid = true;

                // Clearing the flag together with setting the valid flag keeps this measure out of
                // later calls until a reset. The other four blocks follow the same pattern.
                _calcPositiveSequence = false;
            }

            if (_calcNegativeSequence)
            {
                val = _signal.NegativeSequenceValue;
                half_val = _followSignal.NegativeSequenceValue;

               
                followFreq = HalfCycleUtils.CalcWightedHalfCycleValue(val, half_val, p1, p2);


                _halfCycleNegativeSequenceValue = new double[2];
                _halfCycleNegativeSequenceValue[0] = val;
                _halfCycleNegativeSequenceValue[1] = followFreq;

                _isHalfCycleNegativeSequenceValid = true;

                _calcNegativeSequence = false;
            }

            if (_calcZeroSequence)
            {
                val = _signal.ZeroSequenceValue;
                half_val = _followSignal.ZeroSequenceValue;


                
                followFreq = HalfCycleUtils.CalcWightedHalfCycleValue(val, half_val, p1, p2);

                _halfCycleZeroSequenceValue = new double[2];
                _halfCycleZeroSequenceValue[0] = val;
                _halfCycleZeroSequenceValue[1] = followFreq;

                _isHalfCycleZeroSequenceValid = true;

                _calcZeroSequence = false;
            }


            if (_calcUnbalance)
            {
                val = _signal.UnbalanceValue;
                half_val = _followSignal.UnbalanceValue;

               
                followFreq = HalfCycleUtils.CalcWightedHalfCycleValue(val, half_val, p1, p2);


                
                _halfCycleUnbalanceValue = new double[2];

                _halfCycleUnbalanceValue[0] = val;
                _halfCycleUnbalanceValue[1] = followFreq;

                _isHalfCycleUnbalanceValid = true;

                _calcUnbalance = false;
            }


            if (_calcZeroUnbalance)
            {
                val = _signal.ZeroUnbalanceValue;
                half_val = _followSignal.ZeroUnbalanceValue;

              
                followFreq = HalfCycleUtils.CalcWightedHalfCycleValue(val, half_val, p1, p2);


                _halfCycleZeroUnbalanceValue = new double[2];

                _halfCycleZeroUnbalanceValue[0] = val;
                _halfCycleZeroUnbalanceValue[1] = followFreq;

                _isHalfCycleZeroUnbalanceValid = true;

                _calcZeroUnbalance = false;
            }
        }

        /// <summary>
        /// Reads each pending measure from both the current cycle and the built half-cycle signal.
        /// Element 0 is the current cycle's value and element 1 is the half-cycle signal's value,
        /// with no weighting.
        /// </summary>
        void CalculateWithWaveForm()
        {
            _signal.CalulateUnbalance(_calcPositiveSequence, _calcNegativeSequence, _calcZeroSequence, _calcUnbalance, _calcZeroUnbalance);
            // This requires BuildHalfCycleSignal to have run first; Calculate keeps that order.
            _halfCycleSignal.CalulateUnbalance(_calcPositiveSequence, _calcNegativeSequence, _calcZeroSequence, _calcUnbalance, _calcZeroUnbalance);
            if (_calcPositiveSequence)
            {
                _halfCyclePositiveSequenceValue = new double[2];
                _halfCyclePositiveSequenceValue[0] = _signal.PositiveSequenceValue;
                _halfCyclePositiveSequenceValue[1] = _halfCycleSignal.PositiveSequenceValue;
                _isHalfCyclePositiveSequenceValid = true;
                _calcPositiveSequence = false;
            }


            if (_calcNegativeSequence)
            {
                _halfCycleNegativeSequenceValue = new double[2];
                _halfCycleNegativeSequenceValue[0] = _signal.NegativeSequenceValue;
                _halfCycleNegativeSequenceValue[1] = _halfCycleSignal.NegativeSequenceValue;
                _isHalfCycleNegativeSequenceValid = true;
                _calcNegativeSequence = false;
            }


            if (_calcZeroSequence)
            {
                _halfCycleZeroSequenceValue = new double[2];
                _halfCycleZeroSequenceValue[0] = _signal.ZeroSequenceValue;
                _halfCycleZeroSequenceValue[1] = _halfCycleSignal.ZeroSequenceValue;
                _isHalfCycleZeroSequenceValid = true;
                _calcZeroSequence = false;
            }


            if (_calcUnbalance)
            {
                _halfCycleUnbalanceValue = new double[2];
                _halfCycleUnbalanceValue[0] = _signal.UnbalanceValue;
                _halfCycleUnbalanceValue[1] = _halfCycleSignal.UnbalanceValue;
                _isHalfCycleUnbalanceValid = true;
                _calcUnbalance = false;
            }

            if (_calcZeroUnbalance)
            {
                _halfCycleZeroUnbalanceValue = new double[2];
                _halfCycleZeroUnbalanceValue[0] = _signal.ZeroUnbalanceValue;
                _halfCycleZeroUnbalanceValue[1] = _halfCycleSignal.ZeroUnbalanceValue;
                _isHalfCycleZeroUnbalanceValid = true;
                _calcZeroUnbalance = false;
            }


           
        }

        /// <summary>
        /// Used when there is no distinct follow cycle. Each pending measure becomes a one-element
        /// array holding the current cycle's value, so callers must check the array length before
        /// reading element 1.
        /// </summary>
        void CalculateBasedOnFirstSignalOnly()
        {
            // The frequency is read but not used by any of the blocks below.
            var p1 = _signal.L1.Frequency;
            double val;
            _signal.CalulateUnbalance(_calcPositiveSequence, _calcNegativeSequence, _calcZeroSequence, _calcUnbalance, _calcZeroUnbalance);
            if (_calcPositiveSequence)
            {
                val = _signal.PositiveSequenceValue;

                // A single element marks that no half-cycle partner was available for this
                // measure.
                _halfCyclePositiveSequenceValue = new double[1];
                _halfCyclePositiveSequenceValue[0] = val;

                _isHalfCyclePositiveSequenceValid = true;

                _calcPositiveSequence = false;
            }


            if (_calcNegativeSequence)
            {
                val = _signal.NegativeSequenceValue;

                _halfCycleNegativeSequenceValue = new double[1];
                _halfCycleNegativeSequenceValue[0] = val;

                _isHalfCycleNegativeSequenceValid = true;

                _calcNegativeSequence = false;
            }


            if (_calcZeroSequence)
            {
                val = _signal.ZeroSequenceValue;

                _halfCycleZeroSequenceValue = new double[1];
                _halfCycleZeroSequenceValue[0] = val;


                _isHalfCycleZeroSequenceValid = true;

                _calcZeroSequence = false;
            }


            // Unbalance and zero unbalance follow the same rule as the sequence values: one
            // element taken from the current cycle, then the measure is marked valid.
            if (_calcUnbalance)
            {
                val = _signal.UnbalanceValue;


                _halfCycleUnbalanceValue = new double[1];

                _halfCycleUnbalanceValue[0] = val;
                

                _isHalfCycleUnbalanceValid = true;

                _calcUnbalance = false;

            }

            if (_calcZeroUnbalance)
            {
                val = _signal.ZeroUnbalanceValue;

                _halfCycleZeroUnbalanceValue = new double[1];

                _halfCycleZeroUnbalanceValue[0] = val;
                

                _isHalfCycleZeroUnbalanceValid = true;

                _calcZeroUnbalance = false;
            }
        }

        public void InitFlagsCycleInfo(bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isBinary)
        {
            throw new NotImplementedException();
        }
    }
}

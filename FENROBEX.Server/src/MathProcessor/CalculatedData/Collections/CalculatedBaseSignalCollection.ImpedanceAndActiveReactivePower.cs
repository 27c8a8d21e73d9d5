/*
 * Feeds per-cycle impedance, admittance, resistance, active power and reactive power values, plus
 * peak harmonics, into calculation objects that accumulate them over a number of cycles. Each
 * Initiate method creates its calculation object on first use and adds a SummUp handler and an
 * UpdateNumOfCycles handler to the shared _summUpParameterList and _updateNumOfCyclesList. It then
 * records the quantity it was asked for, and later calls for the same measure only add quantities.
 * The SummUp handlers take one value or one pair from each incoming cycle and pass it on with the
 * close-summary flag, and the UpdateNumOfCycles handlers forward a new cycle count. A measure's
 * Initiate call must come before its handlers run, because they dereference the field it sets.
 */
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.HalfCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.Interfaces;

namespace FENROBEX.Server.MathProcessor.CalculatedData.Collections
{
    public partial class CalculatedBaseSignalCollection
    {
        #region Public Functions
        /// <summary>
        /// Casts the cycle to SignalCycleVirtualChannel, so any other cycle type throws
        /// InvalidCastException, and passes its minimum and maximum peak harmonics together with
        /// the close flag. It has the same parameter list as the SummUp handlers below but does not
        /// use duration or binaryIndex. No method in this file assigns _peakHarmonicsCalculation,
        /// so it must be set before this runs.
        /// </summary>
        public void PeakHarmonicsSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            SignalCycleVirtualChannel cp = (SignalCycleVirtualChannel)cycle;
            _peakHarmonicsCalculation.SummUp(cp.MinPeakHarmonics, cp.MaxPeakHarmonics, doCloseSummary);
            return;
        }
        /// <summary>
        /// Forwards the new cycle count to the peak-harmonics calculation and needs that field to
        /// be assigned, just as PeakHarmonicsSummUp does.
        /// </summary>
        public void PeakHarmonicsUpdateNumOfCycles(int numOfCycles)
        {
            _peakHarmonicsCalculation.UpdateNumOfCycles(numOfCycles);
        }
        #region Impedance

        /// <summary>
        /// Only the first call constructs the CalculatedDataAngle and registers both handlers.
        /// Later calls skip that block, so the handlers are never registered twice and their
        /// numberOfCycles is not applied. avgType is not passed to CalculatedDataAngle, unlike the
        /// BaseCalculatedData setups further down.
        /// </summary>
        public void InitiateImpedanceAngleAndAmpCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            //Is This QuantityChannel Exist? 
            if (_impedanceAngleAndAmpCalculation == null)
            {
                // The first call's numberOfCycles is the one the object is built with; later
                // changes reach it only through ImpedanceAngleAndAmpUpdateNumOfCycles via
                // _updateNumOfCyclesList.
                _impedanceAngleAndAmpCalculation = new CalculatedDataAngle(numberOfCycles);
                // The handler is registered when the field is created, so a pass over
                // _summUpParameterList reaches this measure only after it has been initiated and
                // never hits a null field.
                delegate_SummUpParameters delSumUp = new delegate_SummUpParameters(ImpedanceAngleAndAmpSummUp);
                this._summUpParameterList.Add(delSumUp);

                delegate_UpdateNumOfCycles del = new delegate_UpdateNumOfCycles(ImpedanceAngleAndAmpUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(del);
            }

            // This sits outside the null check, so every call adds its quantity, including repeat
            // calls after the object already exists.
            _impedanceAngleAndAmpCalculation.AddQuantity(quantity);
        }
        /// <summary>
        /// Passes angle and amplitude as a pair with 0 in place of binaryIndex, and without
        /// duration. The cast requires an ICyclePower cycle; any other ICycleSignal throws
        /// InvalidCastException.
        /// </summary>
        public void ImpedanceAngleAndAmpSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            ICyclePower cycleParams = (ICyclePower)cycle;
            _impedanceAngleAndAmpCalculation.SummUp(cycleParams.ImpedanceAngValue, cycleParams.ImpedanceAmpValue, doCloseSummary, 0);
        }
        /// <summary>
        /// Runs from _updateNumOfCyclesList only once the angle calculation exists, since
        /// registration happens in the same block that creates it.
        /// </summary>
        public void ImpedanceAngleAndAmpUpdateNumOfCycles(int numOfCycles)
        {
            _impedanceAngleAndAmpCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Follows the same create, register, add steps as the angle setup, but builds a
        /// BaseCalculatedData that also receives avgType. Only the first call's numberOfCycles and
        /// avgType take effect.
        /// </summary>
        public void InitiateImpedanceRealCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            //Is This QuantityChannel Exist? 

            if (_impedanceRealCalculation == null)
            {
                _impedanceRealCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters del = new delegate_SummUpParameters(ImpedanceRealSummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(ImpedanceRealUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _impedanceRealCalculation.AddQuantity(quantity);
        }
        /// <summary>
        /// Has its own field and handlers, separate from the real part, so real and imaginary
        /// values are accumulated independently and either can be initiated without the other.
        /// </summary>
        public void InitiateImpedanceImaginaryCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            //Is This QuantityChannel Exist? 

            if (_impedanceImaginaryCalculation == null)
            {
                _impedanceImaginaryCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters del = new delegate_SummUpParameters(ImpedanceImaginarySummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(ImpedanceImaginaryUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _impedanceImaginaryCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Unlike the angle/amplitude and resistance handlers, the real and imaginary handlers pass
        /// both duration and binaryIndex through unchanged.
        /// </summary>
        public void ImpedanceRealSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            ICyclePower cycleParams = (ICyclePower)cycle;
            _impedanceRealCalculation.SummUp(cycleParams.ImpedanceRealValue, duration, doCloseSummary, binaryIndex);
        }
        /// <summary>
        /// Reached only through the delegate registered by InitiateImpedanceRealCalculatedData, or
        /// by a direct caller after that setup has run.
        /// </summary>
        public void ImpedanceRealUpdateNumOfCycles(int numOfCycles)
        {
            _impedanceRealCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Reads ImpedanceImaginaryValue and passes duration and binaryIndex as they arrive, like
        /// the real-part handler; a cycle that is not ICyclePower fails at the cast.
        /// </summary>
        public void ImpedanceImaginarySummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            ICyclePower cycleParams = (ICyclePower)cycle;
            _impedanceImaginaryCalculation.SummUp(cycleParams.ImpedanceImaginaryValue, duration, doCloseSummary, binaryIndex);
        }
        /// <summary>
        /// Forwards the cycle count to the imaginary-part calculation only.
        /// </summary>
        public void ImpedanceImaginaryUpdateNumOfCycles(int numOfCycles)
        {
            _impedanceImaginaryCalculation.UpdateNumOfCycles(numOfCycles);
        }
        #endregion

        #region Admittance

        /// <summary>
        /// Builds one CalculatedDataAngle for the admittance angle and amplitude on the first call.
        /// avgType is not used, every call adds its quantity, and the handlers are registered only
        /// once.
        /// </summary>
        public void InitiateAdmittanceAngleAndAmpCalculatedData(int numOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            //Is This QuantityChannel Exist? 

            if (_admittanceAngleAndAmpCalculation == null)
            {
                // The cycle count given to the first call fixes the initial span; later calls with
                // a different numOfCycles do not rebuild the object.
                _admittanceAngleAndAmpCalculation = new CalculatedDataAngle(numOfCycles);
                delegate_SummUpParameters del = new delegate_SummUpParameters(AdmittanceAngleAndAmpSummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(AdmittanceAngleAndAmpUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _admittanceAngleAndAmpCalculation.AddQuantity(quantity);
        }
        /// <summary>
        /// Passes admittance angle then amplitude, in the same argument order as the impedance
        /// pair, with 0 for the last argument. Cycles that are not ICyclePower throw at the cast.
        /// </summary>
        public void AdmittanceAngleAndAmpSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            ICyclePower cycleParams = (ICyclePower)cycle;
            _admittanceAngleAndAmpCalculation.SummUp(cycleParams.AdmittanceAngValue, cycleParams.AdmittanceAmpValue, doCloseSummary, 0);
        }
        /// <summary>
        /// Forwards the cycle count only to the admittance angle/amplitude calculation.
        /// </summary>
        public void AdmittanceAngleAndAmpUpdateNumOfCycles(int numOfCycles)
        {
            _admittanceAngleAndAmpCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// The first call creates the admittance real-part calculation with that call's
        /// numberOfCycles and avgType and registers its handlers; every call adds the quantity.
        /// </summary>
        public void InitiateAdmittanceRealCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            //Is This QuantityChannel Exist? 

            if (_admittanceRealCalculation == null)
            {
                _admittanceRealCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters del = new delegate_SummUpParameters(AdmittanceRealSummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(AdmittanceRealUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _admittanceRealCalculation.AddQuantity(quantity);
        }
        /// <summary>
        /// This is the same lazy setup as the admittance real part but with its own field, so the
        /// two parts can be enabled separately.
        /// </summary>
        public void InitiateAdmittanceImaginaryCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            //Is This QuantityChannel Exist? 

            if (_admittanceImaginaryCalculation == null)
            {
                _admittanceImaginaryCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters del = new delegate_SummUpParameters(AdmittanceImaginarySummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(AdmittanceImaginaryUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _admittanceImaginaryCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Forwards duration and binaryIndex unchanged, like the impedance real and imaginary
        /// handlers.
        /// </summary>
        public void AdmittanceRealSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            ICyclePower cycleParams = (ICyclePower)cycle;
            _admittanceRealCalculation.SummUp(cycleParams.AdmittanceRealValue, duration, doCloseSummary, binaryIndex);
        }
        public void AdmittanceRealUpdateNumOfCycles(int numOfCycles)
        {
            _admittanceRealCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// Reads AdmittanceImaginaryValue; the cast fails for cycle types that are not ICyclePower.
        /// </summary>
        public void AdmittanceImaginarySummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            ICyclePower cycleParams = (ICyclePower)cycle;
            _admittanceImaginaryCalculation.SummUp(cycleParams.AdmittanceImaginaryValue, duration, doCloseSummary, binaryIndex);
        }
        public void AdmittanceImaginaryUpdateNumOfCycles(int numOfCycles)
        {
            _admittanceImaginaryCalculation.UpdateNumOfCycles(numOfCycles);
        }
        #endregion

        #region Resistance
        /// <summary>
        /// The first call builds the resistance BaseCalculatedData and registers its two handlers;
        /// each call, first or later, adds its quantity.
        /// </summary>
        public void InitiateResistanceCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            //Is This QuantityChannel Exist? 

            if (_resistanceCalculation == null)
            {
                _resistanceCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters del = new delegate_SummUpParameters(ResistanceSummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(ResistanceUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _resistanceCalculation.AddQuantity(quantity);
        }

        /// <summary>
        /// Forwards duration but always passes 0 where the real and imaginary handlers pass
        /// binaryIndex, so binaryIndex has no effect on resistance accumulation.
        /// </summary>
        public void ResistanceSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            ICyclePower cycleParams = (ICyclePower)cycle;
            _resistanceCalculation.SummUp(cycleParams.ResistanceValue, duration, doCloseSummary, 0);
        }
        public void ResistanceUpdateNumOfCycles(int numOfCycles)
        {
            _resistanceCalculation.UpdateNumOfCycles(numOfCycles);
        }
        /// <summary>
        /// This is the same lazy setup for the harmonics part of resistance, kept in its own field
        /// and handler pair.
        /// </summary>
        public void InitiateResistanceHarmonicsCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            //Is This QuantityChannel Exist? 

            if (_resistanceHarmonicsCalculation == null)
            {
                _resistanceHarmonicsCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters del = new delegate_SummUpParameters(ResistanceHarmonicsSummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(ResistanceHarmonicsUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _resistanceHarmonicsCalculation.AddQuantity(quantity);
        }
        /// <summary>
        /// Passes 0 for the last argument regardless of BinaryIndex, like ResistanceSummUp.
        /// </summary>
        public void ResistanceHarmonicsSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            ICyclePower cycleParams = (ICyclePower)Cycle;
            _resistanceHarmonicsCalculation.SummUp(cycleParams.ResistanceHarmonicsValue, duration, DoCloseSummary, 0);
        }
        public void ResistanceHarmonicsUpdateNumOfCycles(int numOfCycles)
        {
            _resistanceHarmonicsCalculation.UpdateNumOfCycles(numOfCycles);
        }
        /// <summary>
        /// This is the same lazy setup for the fundamental part of resistance; repeat calls only
        /// add quantities.
        /// </summary>
        public void InitiateResistanceFundamentalCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            //Is This QuantityChannel Exist? 

            if (_resistanceFundamentalCalculation == null)
            {
                _resistanceFundamentalCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters del = new delegate_SummUpParameters(ResistanceFundamentalSummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(ResistanceFundamentalUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _resistanceFundamentalCalculation.AddQuantity(quantity);
        }
        /// <summary>
        /// Reads ResistanceFundamentalValue and passes 0 for the last argument; the cast requires
        /// an ICyclePower cycle.
        /// </summary>
        public void ResistanceFundamentalSummUp(ICycleSignal Cycle, double duration, bool DoCloseSummary, int BinaryIndex)
        {
            ICyclePower cycleParams = (ICyclePower)Cycle;
            _resistanceFundamentalCalculation.SummUp(cycleParams.ResistanceFundamentalValue, duration, DoCloseSummary, 0);
        }

        /// <summary>
        /// This is the last resistance handler; it only forwards the cycle count.
        /// </summary>
        public void ResistanceFundamentalUpdateNumOfCycles(int numOfCycles)
        {
            _resistanceFundamentalCalculation.UpdateNumOfCycles(numOfCycles);
        }
        #endregion

        #region Active Power
        /// <summary>
        /// The first call creates the active power calculation with that call's numberOfCycles and
        /// avgType and registers the handlers that accept both full and half-cycle inputs.
        /// </summary>
        public void InitiateActivePowerCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            //Is This QuantityChannel Exist? 

            if (_activePowerCalculation == null)
            {
                _activePowerCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters del = new delegate_SummUpParameters(ActivePowerSummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(ActivePowerUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _activePowerCalculation.AddQuantity(quantity);
        }
        /// <summary>
        /// Accepts either an ICyclePower, which gives one value, or a SignalHalfCyclePower, which
        /// gives an array of values. The ICyclePower test comes first, so an object matching both
        /// takes the single-value path. A cycle of neither type adds nothing and raises no
        /// exception, unlike the impedance handlers, which cast directly.
        /// </summary>
        public void ActivePowerSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int binaryIndex)
        {
            if (cycle is ICyclePower)
            {
                _activePowerCalculation.SummUp(((ICyclePower)cycle).ActivePowerValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                SignalHalfCyclePower cycleParams = (SignalHalfCyclePower)cycle;
                double[] values = cycleParams.ActivePowerValue;
                // With IsEqualSignals set, only values[0] is read and it is summed twice. The
                // first call passes false, so the summary can close only on the second entry.
                if (cycleParams.IsEqualSignals)
                {
                    _activePowerCalculation.SummUp(values[0], duration, false, 0);
                    _activePowerCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    // Every element but the last is summed with false, so a summary can close only
                    // on the final element, and all elements reuse the same duration. For example,
                    // values {a, b, c} with doCloseSummary true give SummUp(a,false),
                    // SummUp(b,false), SummUp(c,true). The array needs at least one element,
                    // because the last one is read even when the loop runs zero times.
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _activePowerCalculation.SummUp(values[i], duration, false, 0);
                    }
                    _activePowerCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }
        /// <summary>
        /// Forwards the cycle count to the active power calculation.
        /// </summary>
        public void ActivePowerUpdateNumOfCycles(int numOfCycles)
        {
            _activePowerCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// This is the same lazy setup for active power harmonics; only the first call's
        /// numberOfCycles and avgType are used.
        /// </summary>
        public void InitiateActivePowerHarmonicsCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            //Is This QuantityChannel Exist? 

            if (_activePowerHarmonicsCalculation == null)
            {
                _activePowerHarmonicsCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters del = new delegate_SummUpParameters(ActivePowerHarmonicsSummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(ActivePowerHarmonicsUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _activePowerHarmonicsCalculation.AddQuantity(quantity);
        }
        /// <summary>
        /// Uses the same two-shape handling as ActivePowerSummUp but reads
        /// ActivePowerHarmonicsValue. Cycles of neither type are skipped.
        /// </summary>
        public void ActivePowerHarmonicsSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {
            if (cycle is ICyclePower)
            {
                _activePowerHarmonicsCalculation.SummUp(((ICyclePower)cycle).ActivePowerHarmonicsValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                SignalHalfCyclePower cycleParams = (SignalHalfCyclePower)cycle;
                double[] values = cycleParams.ActivePowerHarmonicsValue;
                // The repeated values[0] gives two entries, and only the second carries
                // doCloseSummary.
                if (cycleParams.IsEqualSignals)
                {
                    _activePowerHarmonicsCalculation.SummUp(values[0], duration, false, 0);
                    _activePowerHarmonicsCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    // All but the last harmonics value are summed with the close flag off; the
                    // array must not be empty.
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _activePowerHarmonicsCalculation.SummUp(values[i], duration, false, 0);
                    }
                    _activePowerHarmonicsCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }
        public void ActivePowerHarmonicsUpdateNumOfCycles(int numOfCycles)
        {
            _activePowerHarmonicsCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// This is the same lazy setup for active power fundamental values.
        /// </summary>
        public void InitiateActivePowerFundamentalCalculatedData(int numberOfCycles, QuantityEnum quantity, AvgCalculationType avgType)
        {
            //Is This QuantityChannel Exist? 

            if (_activePowerFundamentalCalculation == null)
            {
                _activePowerFundamentalCalculation = new BaseCalculatedData(numberOfCycles, avgType);
                delegate_SummUpParameters del = new delegate_SummUpParameters(ActivePowerFundamentalSummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(ActivePowerFundamentalUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _activePowerFundamentalCalculation.AddQuantity(quantity);
        }
        /// <summary>
        /// Reads ActivePowerFundamentalValue from whichever cycle type arrives, with the same
        /// single-value and half-cycle paths as ActivePowerSummUp.
        /// </summary>
        public void ActivePowerFundamentalSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {
            if (cycle is ICyclePower)
            {
                _activePowerFundamentalCalculation.SummUp(((ICyclePower)cycle).ActivePowerFundamentalValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                SignalHalfCyclePower cycleParams = (SignalHalfCyclePower)cycle;
                double[] values = cycleParams.ActivePowerFundamentalValue;
                // Equal signals give two entries of values[0], and the summary can close only on
                // the second.
                if (cycleParams.IsEqualSignals)
                {
                    _activePowerFundamentalCalculation.SummUp(values[0], duration, false, 0);
                    _activePowerFundamentalCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    // Only the final element carries doCloseSummary, as in the other half-cycle
                    // handlers.
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _activePowerFundamentalCalculation.SummUp(values[i], duration, false, 0);
                    }
                    _activePowerFundamentalCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }
        public void ActivePowerFundamentalUpdateNumOfCycles(int numOfCycles)
        {
            _activePowerFundamentalCalculation.UpdateNumOfCycles(numOfCycles);
        }
        #endregion

        #region Reactive Power
        /// <summary>
        /// The first call creates the reactive power calculation and registers its handlers. Att is
        /// added on every call, and NumberOfCycles and AvgType matter only on the first.
        /// </summary>
        public void InitiateReactivePowerCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            //Is This QuantityChannel Exist? 

            if (_reactivePowerCalculation == null)
            {
                _reactivePowerCalculation = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters del = new delegate_SummUpParameters(ReactivePowerSummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(ReactivePowerUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _reactivePowerCalculation.AddQuantity(Att);
        }
        /// <summary>
        /// Uses the same handling as ActivePowerSummUp but with ReactivePowerValue: one value from
        /// an ICyclePower, an array from a SignalHalfCyclePower, and nothing for any other type.
        /// </summary>
        public void ReactivePowerSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {
            if (cycle is ICyclePower)
            {
                _reactivePowerCalculation.SummUp(((ICyclePower)cycle).ReactivePowerValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                SignalHalfCyclePower cycleParams = (SignalHalfCyclePower)cycle;
                double[] values = cycleParams.ReactivePowerValue;
                // With IsEqualSignals, values[0] is summed twice and the summary can close only on
                // the second entry.
                if (cycleParams.IsEqualSignals)
                {
                    _reactivePowerCalculation.SummUp(values[0], duration, false, 0);
                    _reactivePowerCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    // All but the last value are summed with false, so a three-element array
                    // yields two open entries and one that may close the summary.
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _reactivePowerCalculation.SummUp(values[i], duration, false, 0);
                    }
                    _reactivePowerCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }
        public void ReactivePowerUpdateNumOfCycles(int numOfCycles)
        {
            _reactivePowerCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// This is the same lazy setup for reactive power harmonics; repeat calls only add Att.
        /// </summary>
        public void InitiateReactivePowerHarmonicsCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            //Is This QuantityChannel Exist? 

            if (_reactivePowerHarmonicsCalculation == null)
            {
                _reactivePowerHarmonicsCalculation = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters del = new delegate_SummUpParameters(ReactivePowerHarmonicsSummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(ReactivePowerHarmonicsUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _reactivePowerHarmonicsCalculation.AddQuantity(Att);
        }
        /// <summary>
        /// Reads ReactivePowerHarmonicsValue; half-cycle arrays close the summary only on their
        /// last or repeated entry.
        /// </summary>
        public void ReactivePowerHarmonicsSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {
            if (cycle is ICyclePower)
            {
                _reactivePowerHarmonicsCalculation.SummUp(((ICyclePower)cycle).ReactivePowerHarmonicsValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                SignalHalfCyclePower cycleParams = (SignalHalfCyclePower)cycle;
                double[] values = cycleParams.ReactivePowerHarmonicsValue;
                if (cycleParams.IsEqualSignals)
                {
                    _reactivePowerHarmonicsCalculation.SummUp(values[0], duration, false, 0);
                    _reactivePowerHarmonicsCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _reactivePowerHarmonicsCalculation.SummUp(values[i], duration, false, 0);
                    }
                    _reactivePowerHarmonicsCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }
        public void ReactivePowerHarmonicsUpdateNumOfCycles(int numOfCycles)
        {
            _reactivePowerHarmonicsCalculation.UpdateNumOfCycles(numOfCycles);
        }

        /// <summary>
        /// This is the same lazy setup for reactive power fundamental values; the handlers are
        /// registered once per collection.
        /// </summary>
        public void InitiateReactivePowerFundamentalCalculatedData(int NumberOfCycles, QuantityEnum Att, AvgCalculationType AvgType)
        {
            //Is This QuantityChannel Exist? 
            if (_reactivePowerFundamentalCalculation == null)
            {
                _reactivePowerFundamentalCalculation = new BaseCalculatedData(NumberOfCycles, AvgType);
                delegate_SummUpParameters del = new delegate_SummUpParameters(ReactivePowerFundamentalSummUp);
                this._summUpParameterList.Add(del);

                delegate_UpdateNumOfCycles delNumCycle = new delegate_UpdateNumOfCycles(ReactivePowerFundamentalUpdateNumOfCycles);
                this._updateNumOfCyclesList.Add(delNumCycle);
            }

            _reactivePowerFundamentalCalculation.AddQuantity(Att);
        }
        /// <summary>
        /// This is the last power handler and has the same branching: the single ICyclePower value
        /// goes first, then the half-cycle array, and other cycle types are ignored.
        /// </summary>
        public void ReactivePowerFundamentalSummUp(ICycleSignal cycle, double duration, bool doCloseSummary, int BinaryIndex)
        {
            if (cycle is ICyclePower)
            {
                _reactivePowerFundamentalCalculation.SummUp(((ICyclePower)cycle).ReactivePowerFundamentalValue, duration, doCloseSummary, 0);
            }
            else if (cycle is SignalHalfCyclePower)
            {
                SignalHalfCyclePower cycleParams = (SignalHalfCyclePower)cycle;
                double[] values = cycleParams.ReactivePowerFundamentalValue;
                if (cycleParams.IsEqualSignals)
                {
                    _reactivePowerFundamentalCalculation.SummUp(values[0], duration, false, 0);
                    _reactivePowerFundamentalCalculation.SummUp(values[0], duration, doCloseSummary, 0);
                }
                else
                {
                    // Every element except the last is summed with doCloseSummary false; the last
                    // element is read unconditionally, so the array must hold at least one value.
                    for (int i = 0; i < values.Length - 1; i++)
                    {
                        _reactivePowerFundamentalCalculation.SummUp(values[i], duration, false, 0);
                    }
                    _reactivePowerFundamentalCalculation.SummUp(values[values.Length - 1], duration, doCloseSummary, 0);
                }
            }
        }
        /// <summary>
        /// Forwards the cycle count to the reactive power fundamental calculation.
        /// </summary>
        public void ReactivePowerFundamentalUpdateNumOfCycles(int numOfCycles)
        {
            _reactivePowerFundamentalCalculation.UpdateNumOfCycles(numOfCycles);
        }
        #endregion

        #endregion
    }

}
